/*
 * Draws dynamic shapes, markers, line strips and linked image lists on a Direct3D 11 device
 * context (FC9). DrawRectShape is the core path: it picks vertex, geometry and pixel shaders,
 * refreshes constant buffers through the ReadyBuffer helpers, draws, then puts back the temporary
 * depth, cull and pixel shader state. UpdateMarkerShape and DrawLineStrip build DynamicShape
 * vertex data, and DrawImages walks image lists in a fill pass and then a wireframe pass. The
 * m_current* fields cache what is bound on FC9, and redundant Set calls are skipped by comparing
 * against them, so any code that binds shaders directly must update them too.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using ElvaRo.RenderingDefinitions;

using SharpDX;
using SharpDX.Direct3D11;
using SharpDX.Direct3D;
using MapFlags = SharpDX.Direct3D11.MapFlags;
using MapMode = SharpDX.Direct3D11.MapMode;
using BindFlags = SharpDX.Direct3D11.BindFlags;
using CpuAccessFlags = SharpDX.Direct3D11.CpuAccessFlags;
using Buffer = SharpDX.Direct3D11.Buffer;
using FillMode = SharpDX.Direct3D11.FillMode;
using ResourceOptionFlags = SharpDX.Direct3D11.ResourceOptionFlags;
using Resource = SharpDX.Direct3D11.Resource;
using Rectangle = ElvaRo.RenderingDefinitions.Rectangle;

namespace ElvaRo.RenderingEngine
{
    partial class RenderingEngineD3D : RenderingEngineBase, ILanneRenComponentInstancePrivate
    {
		/// <summary>
		/// Draws one DynamicShape with only the depth-stencil view bound; input that is not a
		/// DynamicShape is ignored without error.
		/// </summary>
		public override void DrawRectShape(tawbn Shape)
		{

			if (Shape == null)
				return;

            DynamicShape sd = Shape as DynamicShape;
            if (sd == null)
                return;

			// Calls rbgbg when FD3 is missing or its width or height no longer matches
			// m_RenderDesc, so later steps see the current size.
			if (FD3 == null || this.m_RenderDesc.Description.Width != FD3.Description.Width || this.m_RenderDesc.Description.Height != FD3.Description.Height)
			{
				this.rbgbg();
			}

			// When no depth state exists yet, the default description is used; in every case the
			// write mask is then forced to All before the read-only variant is built from it.
			DepthStencilStateDescription currDSDesc = new DepthStencilStateDescription();

			if (roi_DS_3D_write_read_nReference != null)
				currDSDesc = roi_DS_3D_write_read_nReference.Description;

			if (currDSDesc.DepthWriteMask != DepthWriteMask.All)
				currDSDesc.DepthWriteMask = DepthWriteMask.All;

			// The previous state object is released through rbhzt before being replaced, so each
			// call leaves exactly one live state in this field.
			RenderingEngineBase.rbhzt(ref this.roi_DS_3D_write_read_nReference );
			this.roi_DS_3D_write_read_nReference = this.getDepthStencilState(CreationDSstate.DS_readOnly, currDSDesc);

			// The input layout is rebuilt through rbgap when it was never made or has been
			// disposed, for example after a device reset.
			if (sd.m_InputLayout == null || sd.m_InputLayout.IsDisposed)
			{
				rbgap(ref sd);
			}
            

			if (this.FW_enableDirtyBuffer)
				CheckUpdate();

			// Topology and input layout are set only when they differ from the cached values,
			// which keeps m_currentPrimitiveTopology and m_currentInputLayout in step with FC9.
			if (this.m_currentPrimitiveTopology != sd.m_primitiveTopology)
			{
				this.FC9.InputAssembler.PrimitiveTopology = sd.m_primitiveTopology;
				this.m_currentPrimitiveTopology = sd.m_primitiveTopology;
			}


			if (this.m_currentInputLayout != sd.m_InputLayout)
			{
				this.FC9.InputAssembler.InputLayout = sd.m_InputLayout;
				this.m_currentInputLayout = sd.m_InputLayout;
			}


            // Both branches below capture the current DynPrimPixShader; it is unbound for the draw
            // and reinstated afterwards or on the early exits.
            PixelShader pixelShaderToApply = null;
			PointFloat DotCenter;

			// Only line topologies use LineCenterForDot; every other topology passes the origin
			// (0,0) into the constant buffer.
			if (sd.m_primitiveTopology == PrimitiveTopology.LineStrip || sd.m_primitiveTopology == PrimitiveTopology.LineList)
			{
				DotCenter = this.LineCenterForDot;
			}
			else
				DotCenter = new PointFloat();

			float DotSize = 1;

			// A non-negative rbeke selects m_DynShader and reads the dot size from primitive entry
			// rbeke; a negative one uses m_hlShader and keeps the size at 1.
			if (sd.rbeke >=0)
			{
				if (this.m_DynShader == null)
					throw new Exception(tawgm.rbqwg(3211));


				if (this.m_currentVertexShader != this.m_DynShader)
				{
					this.FC9.VertexShader.Set(this.m_DynShader);
					this.m_currentVertexShader = this.m_DynShader;
				}
				
				DotSize = (this.rbhoj.rbhzr(sd.rbeke) as LVertexPrimitiveD3DData).sz;
				pixelShaderToApply = this.DynPrimPixShader;
			}
			else
			{
				
				if ( this.m_hlShader == null )
					throw new Exception(tawgm.rbqwg(3211));

				
				if (this.m_currentVertexShader != this.m_hlShader)
				{
					this.FC9.VertexShader.Set(this.m_hlShader);
					this.m_currentVertexShader = this.m_hlShader;
				}

				pixelShaderToApply = this.DynPrimPixShader;
			}

			// Setting the pixel shader to null here means the draw below runs with no pixel shader
			// bound.
			this.FC9.PixelShader.Set(null);
			this.DynPrimPixShader = null;
			
			rbery(ref sd, true);

			// An empty shape is not an error: the saved pixel shader and depth state are restored
			// and nothing is drawn. Rasterizer and render targets have not been touched yet, so
			// they need no restore.
			if (sd.m_IndiceCount == 0)
			{
				RestoreDynShapeState(pixelShaderToApply);
				return;
			}

			// A zero stride (rbfkm) or zero rbfjn is treated as invalid; state is restored before
			// the throw so FC9 is not left without its pixel shader.
			if (sd.rbfkm == 0 || (int)sd.rbfjn == 0)
			{
				RestoreDynShapeState(pixelShaderToApply);
				throw new Exception(tawgm.rbqwg(3151));
			}

			this.rbfyj(sd, true);

			// Culling is switched off for this draw by rebuilding the rasterizer state from
			// m_RasterizerDesc; OrigCullMode lets the same rebuild put it back after the draw.
			CullMode OrigCullMode = this.m_RasterizerDesc.CullMode;

			if (OrigCullMode != CullMode.None)
			{
				this.m_RasterizerDesc.CullMode = CullMode.None;
				RenderingEngineBase.rbhzt(ref this.m_rasterizerState);
				this.m_rasterizerState = new RasterizerState(this.m_d3dDevice, this.m_RasterizerDesc);
				FC9.Rasterizer.State = this.m_rasterizerState;
			}

			// Binds FB3 as the depth-stencil view with an empty render target array, so only depth
			// and stencil are written until FB1 is rebound below.
			this.FC9.OutputMerger.SetRenderTargets(this.FB3, Array.Empty<RenderTargetView>());
			// Stencil reference value 1 is used for this draw and again for the restored state.
			this.FC9.OutputMerger.SetDepthStencilState(this.roi_DS_3D_write_read_nReference, 1);

			bool writeEnabled = false;

			// Only adjacency line lists thicker than 1 with vertex data take the geometry shader
			// path; all other shapes unbind any geometry shader and pass a thickness of 1.
			if (sd.m_primitiveTopology == PrimitiveTopology.LineListWithAdjacency  && sd.m_lineThickness > 1 && sd.m_primitives != null && sd.m_primitives.Length>0)
			{
				bool writedLight = false;
 
				_2DShapeModify(sd, ref writeEnabled, ref writedLight); 

				// The line thickness goes into the drawAlpha parameter, so for a thickness of 3
				// the constant buffer's lightData becomes 1.5.
				ReadyBufferDyn(DotSize, DotCenter, writeEnabled, sd.m_IndiceCount, sd.m_lineThickness, true, 0);
			}
			else
			{
				if (this.m_geometryShader != null)
				{
					FC9.GeometryShader.Set(null);
					this.m_geometryShader = null;
				}
				ReadyBufferDyn(DotSize, DotCenter, false, sd.m_IndiceCount, 1, true, 0);
			}


			// With an index buffer, rbeki 32-bit indices are drawn from offset 0; without one,
			// m_IndiceCount vertices are drawn in order.
			if (sd.m_indexBuffer != null)
			{
				FC9.InputAssembler.SetIndexBuffer(sd.m_indexBuffer, SharpDX.DXGI.Format.R32_UInt, 0);	
				FC9.DrawIndexed(sd.rbeki, 0, 0);
			}
			else
			{
				FC9.Draw(sd.m_IndiceCount, 0);
			}
	

			// The description is read back from the current read-only state, so a write-on state
			// is rebuilt from the same settings and then bound again.
			currDSDesc = roi_DS_3D_write_read_nReference.Description;
			RenderingEngineBase.rbhzt(ref roi_DS_3D_write_read_nReference);
			this.roi_DS_3D_write_read_nReference = this.getDepthStencilState(CreationDSstate.DS_writeOn, currDSDesc);
			this.FC9.OutputMerger.SetDepthStencilState(this.roi_DS_3D_write_read_nReference, 1);

			// Reattaches FB1 as the render target, which undoes the depth-only binding made before
			// the draw.
			this.FC9.OutputMerger.SetRenderTargets(this.FB3, this.FB1);

			if (OrigCullMode != CullMode.None)
			{
				this.m_RasterizerDesc.CullMode = OrigCullMode;
				RenderingEngineBase.rbhzt(ref this.m_rasterizerState);
				this.m_rasterizerState = new RasterizerState(this.m_d3dDevice, this.m_RasterizerDesc);
				FC9.Rasterizer.State = this.m_rasterizerState;
			}
			this.FC9.PixelShader.Set(pixelShaderToApply);
			this.DynPrimPixShader = pixelShaderToApply;

			// A geometry shader bound by _2DShapeModify is removed only when that path set
			// writeEnabled, so later draws do not inherit it.
			if (writeEnabled && this.m_geometryShader != null)
			{
				FC9.GeometryShader.Set(null);
				this.m_geometryShader = null;
			}
		}

		/// <summary>
		/// Restore used on early exits. It resets the pixel shader and swaps the depth state back
		/// to the write-on variant, but does not bind that state, because the read-only one was
		/// never bound at those points.
		/// </summary>
		private void RestoreDynShapeState(PixelShader pixelShader)
		{
			this.FC9.PixelShader.Set(pixelShader);
			this.DynPrimPixShader = pixelShader;
			DepthStencilStateDescription desc = this.roi_DS_3D_write_read_nReference.Description;
			RenderingEngineBase.rbhzt(ref this.roi_DS_3D_write_read_nReference);
			this.roi_DS_3D_write_read_nReference = this.getDepthStencilState(CreationDSstate.DS_writeOn, desc);
		}

		/// <summary>
		/// Binds geometry and vertex shaders for the two shape types that use them. Any other
		/// m_shapeType leaves both flags false and binds nothing.
		/// </summary>
		private void _2DShapeModify (DynamicShape sd, ref bool WriteEnabled, ref bool writedLight )
		{
			// For rbgtu shapes, m_GShaderNew and rbfcm are used, and no line-thickness buffer is
			// prepared.
			if (sd.m_shapeType == tavwd.rbgtu)
			{			
				WriteEnabled = true;
				writedLight = true;
				if (this.m_geometryShader != this.m_GShaderNew)
				{
					this.FC9.GeometryShader.Set(this.m_GShaderNew);
					this.m_geometryShader = this.m_GShaderNew;
				}
				if (this.m_currentVertexShader != this.rbfcm)
				{
					this.FC9.VertexShader.Set(this.rbfcm);
					this.m_currentVertexShader = this.rbfcm;
				}
			}
			else if (sd.m_shapeType == tavwd.rbgtt)
			{
				WriteEnabled = true;
				writedLight = true;
				// For rbgtt shapes, the slot-12 circle buffer is rebuilt when the thickness
				// differs from bf_lineThickness; otherwise the existing hardblock15 is only
				// rebound.
				if (sd.m_lineThickness > 0)
				{
					if (this.bf_lineThickness != sd.m_lineThickness)
						ReadyBufferBlock15(sd.m_lineThickness,false);
					else
						this.FC9.GeometryShader.SetConstantBuffer(12, this.hardblock15); 
				}



				// m_bGeometryShaderDot chooses between m_GShaderDot and m_GShaderDotNew; either
				// way the cached m_geometryShader is updated along with FC9.
				if (this.m_bGeometryShaderDot)
				{
					if (this.m_geometryShader != this.m_GShaderDot)
					{
						this.FC9.GeometryShader.Set(this.m_GShaderDot);
						this.m_geometryShader = this.m_GShaderDot;
					}
				}
				else if (this.m_geometryShader != this.m_GShaderDotNew)	
				{
					this.FC9.GeometryShader.Set(this.m_GShaderDotNew);
					this.m_geometryShader = this.m_GShaderDotNew;
				}
				if (this.m_currentVertexShader != this.rbfcm)
				{
					this.FC9.VertexShader.Set(this.rbfcm);
					this.m_currentVertexShader = this.rbfcm;
				}
			}
		}

		/// <summary>
		/// Fills constant buffer slot 0 for the vertex and pixel shaders. The buffer is created on
		/// first use or after disposal.
		/// </summary>
		private void __ReadyBlock01()
		{
            if (this.m_ConstBuff_WorldViewProj == null || ((SharpDX.DisposeBase)this.m_ConstBuff_WorldViewProj).IsDisposed)
                this.__ReadyBlock01Init ();

			GWorldViewProj_ConstantBuffer data2 = new GWorldViewProj_ConstantBuffer();
			data2.rbegp = this.rbics;
			data2.rbegr = this.rbicv;
			// rbegq is the product rbfts * rbics, computed on the CPU once per update.
			data2.rbegq = this.rbfts * this.rbics;
			// Reciprocal back-buffer size: a 1920x1080 back buffer gives about (0.000521,
			// 0.000926).
			data2.rbegt = new SharpDX.Vector2 (1f / this.m_iBackBufferW, 1f / this.m_iBackBufferH);

			// The buffer has Default usage without CPU access, so it is filled through
			// UpdateSubresource instead of Map.
			this.FC9.UpdateSubresource<GWorldViewProj_ConstantBuffer>(ref data2, this.m_ConstBuff_WorldViewProj);

			this.FC9.VertexShader.SetConstantBuffer(0, this.m_ConstBuff_WorldViewProj);
			this.FC9.PixelShader.SetConstantBuffer(0, this.m_ConstBuff_WorldViewProj);
			
			// Slot 0 is bound to the geometry stage only while DynPrimGShader or rbfqr exists.
			if (this.DynPrimGShader != null || this.rbfqr != null)
			{
				this.FC9.GeometryShader.SetConstantBuffer(0, this.m_ConstBuff_WorldViewProj);
			}

		}

	    /// <summary>
	    /// The setter only stores the flag; nothing in this method acts on it.
	    /// </summary>
	    public override bool ZoomRectEnabled
        {
            set
            {
                m_ZoomRectEnabled = value;
            }
        }

		/// <summary>
		/// Keeps XBlock14 as a CPU copy of constant buffer slot 1 and uploads it only when a field
		/// changes. When nothing changes, the binding from an earlier call stays in effect.
		/// </summary>
		private void ReadyBufferDyn(float FG_Size, ElvaRo.RenderingDefinitions.PointFloat lineCenterForDot, bool geomBoard, int necessaryIndices, float drawAlpha = 1, bool zResRough = true, int drawPass = 0)
		{
			if (this.m_ConstBuff_LineThickness == null || ((SharpDX.DisposeBase)this.m_ConstBuff_LineThickness).IsDisposed)
			{
				this.__ReadyBlock14Init();
			}

			// Without the geometry path, lightData is always 0.5 whatever value the caller passed.
			if(!geomBoard)
			{
				drawAlpha = 1;
			}

			// Every field is compared with the value that would be written, so an unchanged call
			// makes no device calls at all.
			if (this.XBlock14.vertexes != FG_Size || 
				this.XBlock14.lightData != drawAlpha /2f || 
				this.XBlock14.rbgeu != lineCenterForDot.X || 
				this.XBlock14.rbgev != lineCenterForDot.Y || 
				this.XBlock14.Z_ROUGH != (zResRough ? 1 : 0) ||
				this.XBlock14.necessaryIndices != necessaryIndices ||
				this.XBlock14.drawPass != drawPass)
			{
				this.XBlock14.vertexes = FG_Size;
				this.XBlock14.lightData = drawAlpha/2f;

				this.XBlock14.rbgeu = lineCenterForDot.X;
				this.XBlock14.rbgev = lineCenterForDot.Y;
				this.XBlock14.Z_ROUGH = zResRough ? 1: 0;
				this.XBlock14.necessaryIndices = necessaryIndices;
				this.XBlock14.drawPass = drawPass;

				// After the upload, slot 1 is rebound for the pixel and vertex stages; the
				// geometry stage gets it only when geomBoard is true.
				this.FC9.UpdateSubresource<AntialiasData>(ref this.XBlock14, this.m_ConstBuff_LineThickness);
				this.FC9.PixelShader.SetConstantBuffer(1, this.m_ConstBuff_LineThickness);
				this.FC9.VertexShader.SetConstantBuffer(1, this.m_ConstBuff_LineThickness);

				if (geomBoard)
				{
					this.FC9.GeometryShader.SetConstantBuffer(1, this.m_ConstBuff_LineThickness);
				}
			}
		}

		/// <summary>
		/// Builds constant buffer slot 12: a vertex count, a fixed Vector3, then points around a
		/// circle. It returns false and does nothing when the thickness is unchanged and the buffer
		/// exists.
		/// </summary>
		private bool ReadyBufferBlock15(float FG_Size, bool shader = false)
		{
			if (this.bf_lineThickness == FG_Size && this.hardblock15 != null)
			{
				return false;
			}

			this.bf_lineThickness = FG_Size;
	
			float DotSizeHalfed = FG_Size / 2.0f;
			// Point count is 4 + 2*floor(sqrt(2*size)). Size 2 gives 8, size 8 gives 12, and any
			// size from 98 upward reaches the cap of 32.
			int verteci = 4 + 2 * (int)Math.Sqrt(FG_Size + FG_Size);
			if (verteci > 32)
				verteci = 32;

			// With shader set, the points lie on a radius of 1; otherwise the radius is half the
			// line thickness.
			if (shader)
				DotSizeHalfed = 1;

			Vector2 valVec = new Vector2(1, 0);

			Matrix RotMat = Matrix.Scaling(DotSizeHalfed, DotSizeHalfed, 0.0f);
			Matrix rotator = Matrix.Identity;
			/* create n points on 1.0-radius circle */
			Vector2[] patterns = new Vector2[verteci];
			// Point i is (1,0) rotated by i*2π/n and then scaled. The rotator is updated after
			// use, so point 0 is (radius, 0).
			for (int i = 0; i < verteci; i++)
			{
				patterns[i] = valVec;
				patterns[i] = Vector2.TransformCoordinate(patterns[i], rotator * RotMat);
				rotator = Matrix.RotationZ((i + 1) * 2.0f * (float)Math.PI / verteci);
			}

			GeometryBlockRoi holdTemp = new GeometryBlockRoi();
			holdTemp.rbejk = patterns;
			holdTemp.rbeji = verteci;
			holdTemp.rbejj = new SharpDX.Vector3(1, 2, 3);

			// Byte size: 8 per Vector2 point, plus 4 for the int count and 12 for the Vector3. For
			// 12 points that is 112.
			int iSil = 8 * verteci + 4 + 12;

			// rbgad receives the size by reference and may change it; the adjusted value is what
			// the buffer is sized and compared against.
			this.rbgad(ref iSil);

			// The dynamic buffer is recreated only when the adjusted size changes; otherwise it is
			// reused and its contents replaced by WriteDiscard.
			if (this.hardblock15 == null || this.hardblock15.Description.SizeInBytes != iSil)
			{
				RenderingEngineBase.rbhzt(ref this.hardblock15);

				this.hardblock15 = new Buffer(this.m_d3dDevice
					, iSil
					, ResourceUsage.Dynamic     //Usage
					, BindFlags.ConstantBuffer    //BindFlags
					, CpuAccessFlags.Write //CpuAccessFlags
					, ResourceOptionFlags.None    //OptionFlags
					, iSil      //structure-size
					);
			}

			DataStream dataStram;
			// Map, write and unmap run under a lock on FC9, so they are serialized against other
			// code that locks the context. The write order (int, Vector3, points) must match the
			// size formula.
			lock (this.FC9)
			{
				this.FC9.MapSubresource(this.hardblock15, 0, MapMode.WriteDiscard, MapFlags.None, out dataStram);

				dataStram.Write<int>(holdTemp.rbeji);
				dataStram.Write<SharpDX.Vector3>(holdTemp.rbejj);
				dataStram.WriteRange<Vector2>(holdTemp.rbejk);

				this.FC9.UnmapSubresource(this.hardblock15, 0);

				// Slot 12 on the geometry stage is bound here only while DynPrimGShader exists;
				// _2DShapeModify rebinds it on the unchanged-thickness path.
				if (this.DynPrimGShader != null)
				{
					this.FC9.GeometryShader.SetConstantBuffer(12, this.hardblock15);
				}
			}

			dataStram.Dispose();

			return true;
		}

		/// <summary>
		/// Creates the slot 0 buffer with Default usage and no CPU access, sized from the struct
		/// and adjusted by rbgad. Any old buffer is released first.
		/// </summary>
		private void __ReadyBlock01Init()
		{
            int dg1 = SharpDX.Utilities.SizeOf<GWorldViewProj_ConstantBuffer>();
			this.rbgad (ref dg1);
			RenderingEngineBase.rbhzt(ref this.m_ConstBuff_WorldViewProj);
			this.m_ConstBuff_WorldViewProj = new Buffer(this.m_d3dDevice
				, dg1
				, ResourceUsage.Default     //Usage
				, BindFlags.ConstantBuffer    //BindFlags
				, CpuAccessFlags.None //CpuAccessFlags
				, ResourceOptionFlags.None    //OptionFlags
				, dg1      //structure-size
				);
		}
		private void __ReadyBlock14Init()
		{
            // This buffer is sized with Marshal.SizeOf, while the slot 0 buffer uses
            // SharpDX.Utilities.SizeOf; both sizes pass through rbgad.
            int dg1 = Marshal.SizeOf(typeof(AntialiasData));
			this.rbgad (ref dg1);
			RenderingEngineBase.rbhzt(ref this.m_ConstBuff_LineThickness);
			this.m_ConstBuff_LineThickness = new Buffer(this.m_d3dDevice
				, dg1
				, ResourceUsage.Default     //Usage
				, BindFlags.ConstantBuffer    //BindFlags
				, CpuAccessFlags.None //CpuAccessFlags
				, ResourceOptionFlags.None    //OptionFlags
				, dg1      //structure-size
				);

		}

		/// <summary>
		/// A tawbs item is drawn as both fill and wireframe from the same list, with blend rbfla,
		/// alpha rbgpe and an empty color. Anything else goes directly to rbhme.
		/// </summary>
		public override void DrawItem(object item)
		{
			if (item is tawbs)
			{
				DrawImages(item as tawbs, item as tawbs, true, true, tavvb.rbfla, tavva.rbgpe, ColorRD.Empty);
				return;
			}
			this.rbhme(item);
		}

		/// <summary>
		/// Fill pass first, then wireframe pass; each pass sets its own render flags through rbhnr
		/// and clears them again at its end.
		/// </summary>
		public override void DrawImages(tawbs fillImages, tawbs wireImages, bool drawFill, bool drawWireframe, tavvb blendMode, tavva alphaMode, ColorRD color)
		{
			bool hasDeferred = false;
			// A non-zero rbfox.rbejb turns on stereo, which wraps every single draw in
			// rbred(rbfwn, true) and rbreh.
			bool stereo = this.rbfox.rbejb != 0f;

			// Fill pass: rbglw depends on whether alphaMode differs from rbgpd, blend comes from
			// the caller, and both sampler address modes are set to rbgpl.
			if (drawFill)
			{
				this.rbhnr(tavuz.rbglw, alphaMode != tavva.rbgpd);
				this.rbhnr<tavvb>(tavuz.rbglp, blendMode);
				this.rbhnr(tavuz.rbglh, true);
				this.rbqxo(0, ElvaRo.RenderingDefinitions.SamplerState.AddressU, tavvd.rbgpl);
				this.rbqxo(0, ElvaRo.RenderingDefinitions.SamplerState.AddressV, tavvd.rbgpl);

				if (this.FW_enableDirtyBuffer)
					CheckUpdate();

				// Images are linked through rbibk. Those with rbibl set are held back and drawn
				// after all other fill images.
				List<tawbs> deferred = new List<tawbs>();
				for (tawbs image = fillImages; image != null; image = image.rbibk)
				{
					DynamicShape shape = image.rbgjc as DynamicShape;
					// A shape whose rbeke is still negative gets one from rbesd when the image has
					// rbiba; the index then persists on the shape for later calls.
					if (image.rbibe.rbiba != null && shape.rbeke < 0)
						shape.rbeke = this.rbesd(image.rbibe.rbiba, 255);

					// Non-deferred images are drawn without calling rbqyl, so they use whatever
					// slot 0 binding is current.
					if (image.rbibl)
					{
						hasDeferred = true;
						deferred.Add(image);
					}
					else
					{
						image.rbibe.rbiay.rbihq = color;
						this.rbmko(image.rbibe.rbiay);
						if (stereo)
							this.rbred(this.rbfwn, true);
						this.rbhme(image.rbgjc);
						if (stereo)
							this.rbreh();
					}
				}

				// Deferred images bind their own rbeke to slot 0 before drawing.
				foreach (tawbs image in deferred)
				{
					image.rbibe.rbiay.rbihq = color;
					this.rbmko(image.rbibe.rbiay);
					DynamicShape shape = image.rbgjc as DynamicShape;
					this.rbqyl(0, shape.rbeke);
					if (stereo)
						this.rbred(this.rbfwn, true);
					this.rbhme(image.rbgjc);
					if (stereo)
						this.rbreh();
				}

				// After the fill pass, blend returns to rbfla, slot 0 gets -1, and both flags are
				// cleared before the wireframe pass sets its own.
				this.rbhnr<tavvb>(tavuz.rbglp, tavvb.rbfla);
				this.rbqyl(0, -1);
				this.rbhnr(tavuz.rbglw, false);
				this.rbhnr(tavuz.rbglh, false);

				if (this.FW_enableDirtyBuffer)
					CheckUpdate();
			}

			// Wireframe pass: fill mode is switched to Wireframe and back to Solid at the end of
			// the loop.
			if (drawWireframe)
			{
				this.rbhnr(tavuz.rbglw, false);
				this.rbhnr(tavuz.rbglh, true);
				this.rbhnr<FillMode>(tavuz.rbgli, FillMode.Wireframe);

				// With no fill pass, or when deferred images were drawn, blend is rbfla and rbglh
				// is true only without deferred images. After a plain fill pass the caller's blend
				// mode is kept.
				if (!drawFill || hasDeferred)
				{
					this.rbhnr<tavvb>(tavuz.rbglp, tavvb.rbfla);
					this.rbhnr(tavuz.rbglh, !hasDeferred);
				}
				else
				{
					this.rbhnr<tavvb>(tavuz.rbglp, blendMode);
				}

				if (this.FW_enableDirtyBuffer)
					CheckUpdate();

				tawbs image = wireImages;
				// Every wireframe image uses its own rbeke.
				for (; image != null; image = image.rbibk)
				{
					image.rbibe.rbiay.rbihq = color;
					this.rbmko(image.rbibe.rbiay);
					this.rbqyl(0, (image.rbgjc as DynamicShape).rbeke);
					if (stereo)
						this.rbred(this.rbfwn, true);
					this.rbhme(image.rbgjc);
					if (stereo)
						this.rbreh();
				}

				// Unlike the fill pass, this pass leaves the last image's rbeke bound in slot 0.
				this.rbhnr<FillMode>(tavuz.rbgli, FillMode.Solid);
				this.rbhnr(tavuz.rbglh, false);
				this.rbhnr(tavuz.rbglw, false);

				if (this.FW_enableDirtyBuffer)
					CheckUpdate();
			}
		}

		/// <summary>
		/// Rebuilds or moves a marker shape in place through the ref parameter; shape may be
		/// replaced, disposed or left as it was.
		/// </summary>
		public override void UpdateMarkerShape(ref tawbn shape, int x, int y, tavxn markerDesc)
		{
			// With rbhbe set, an existing DynamicShape is only moved: x=100 with rbhax.X=10 shifts
			// it to 90, and no vertices are rebuilt.
			if (shape is DynamicShape && markerDesc.rbhbe)
			{
				this.rberr(shape as DynamicShape, x - markerDesc.rbhax.X, y - markerDesc.rbhax.Y);
				return;
			}

			tavvw markerType = markerDesc.rbhan;
			int primitiveIndex = markerDesc.rbhao;
			bool flagValue = markerDesc.rbhap;
			float width = markerDesc.rbewf;
			float height = markerDesc.rbhaq;
			int color1 = markerDesc.color1;
			int color2 = markerDesc.color2;
			int color3 = markerDesc.color3;
			tavvv fillStyle = markerDesc.rbhar;
			tavvs gradientStyle = markerDesc.rbhas;
			float borderWidth = markerDesc.borderWidth;
			int borderColor = markerDesc.rbhat;
			float angle = markerDesc.rbhau;
			int sides = markerDesc.rbhav;
			float ratio = markerDesc.rbhaw;
			LVertexPrimitiveD3DData primitive = this.rbhoj.rbhzr(primitiveIndex) as LVertexPrimitiveD3DData;
			PointFloat center = new PointFloat(x, y);

			// rbgte markers need a primitive index; a negative index releases the shape through
			// rbiae and returns with nothing built.
			if (markerType == tavvw.rbgte)
			{
				if (primitiveIndex < 0)
				{
					tawbn.rbiae(ref shape);
					return;
				}

				tavsk[] bitmapVertices = this.rbeuj(center, width, height, borderWidth, angle, sides);

				DynamicShape bitmapShape = shape as DynamicShape;
				if (bitmapShape != null)
					bitmapShape.Dispose();

				// The old shape is disposed and a new one built each time. Its vertices go in
				// rbfjp with a 24-byte stride, and rbhzq is called with the index and 1.
				bitmapShape = new DynamicShape(this);
				bitmapShape.rbeke = primitiveIndex;
				this.rbhoj.rbhzq(primitiveIndex, 1);

				bitmapShape.m_primitiveTopology = PrimitiveTopology.TriangleList;
				bitmapShape.rbfjp = bitmapVertices;
				bitmapShape.m_primitives = null;
				bitmapShape.m_IndiceCount = bitmapVertices.Length;
				bitmapShape.rbfkm = 24;
				bitmapShape.rbfjn = DynamicShape.ppejf.rbfjp;
				bitmapShape.rbrfh();
				shape = bitmapShape;
				return;
			}

			tavsh[] vertices = null;
			// Border sizes grow both sides: width 10 with border 2 gives an outer width of 14.
			float outerWidth = width + 2f * borderWidth;
			float outerHeight = height + 2f * borderWidth;

			// An existing DynamicShape is reused as the target, and rbibq is called on it first
			// when it has a primitive index.
			DynamicShape target = shape as DynamicShape;
			if (target != null && target.rbeke >= 0)
				target.rbibq();

			uint[] indices = null;

			switch (markerType)
			{
				case tavvw.rbgrb:
					if (borderWidth > 0f)
					{
						Vector2[] outline;
						tavwy[] border = RenderingEngineBase.rberg(center, primitive, flagValue, outerWidth, outerHeight, borderWidth, angle, out outline, borderColor);
						// Three fill vertices per outline point: 20 outline points give 60, and
						// the border vertices follow them in the same array.
						int fillCount = outline.Length * 3;

						// The shape's existing vertex array is reused when its length already
						// matches, which avoids a new allocation per update. Only position and
						// color fields are overwritten.
						if (target != null && target.m_primitives != null && target.m_primitives.Length == fillCount + border.Length)
							vertices = target.m_primitives;
						else
							vertices = new tavsh[fillCount + border.Length];

						RenderingEngineBase.rberh<tavsh>(center, (tawca)primitive, flagValue, width, height, borderWidth, angle, outline, ref vertices, color1, color2, fillStyle);

						for (int i = 0; i < border.Length; i++)
						{
							vertices[fillCount + i].rbejo = border[i].rbejo;
							vertices[fillCount + i].rbejp = border[i].rbejp;
							vertices[fillCount + i].Color = border[i].Color;
						}
					}
					else
					{
						vertices = this.rberh(center, primitive, flagValue, width, height, borderWidth, angle, color1, color2, fillStyle);
					}
					break;

				case tavvw.rbgsy:
					if (borderWidth > 0f)
					{
						Vector2[] outline;
						tavsh[] border = this.rbera(center, markerType, primitive, flagValue, outerWidth, outerHeight, borderWidth, angle, out outline, borderColor);
						tavsh[] fill = this.rbere(center, markerType, (tawca)primitive, flagValue, width, height, borderWidth, angle, outline, color1, color2, fillStyle, gradientStyle);
						int fillCount = fill.Length;

						if (target != null && target.m_primitives != null && target.m_primitives.Length == fillCount + border.Length)
							vertices = target.m_primitives;
						else
							vertices = new tavsh[fillCount + border.Length];

						for (int i = 0; i < fillCount; i++)
						{
							vertices[i].rbejo = fill[i].rbejo;
							vertices[i].rbejp = fill[i].rbejp;
							vertices[i].Color = fill[i].Color;
						}
						for (int i = 0; i < border.Length; i++)
						{
							vertices[fillCount + i].rbejo = border[i].rbejo;
							vertices[fillCount + i].rbejp = border[i].rbejp;
							vertices[fillCount + i].Color = border[i].Color;
						}
					}
					else
					{
						vertices = this.rberb(center, primitive, flagValue, width, height, borderWidth, angle, color1, color2, fillStyle, gradientStyle);
					}
					break;

				case tavvw.rbgsz:
					if (borderWidth > 0f)
					{
						Vector2[] outline;
						tavsh[] border = this.rberc(center, markerType, (tawca)primitive, flagValue, outerWidth, outerHeight, borderWidth, angle, out outline, borderColor);
						tavsh[] fill = this.rberd(center, markerType, primitive, flagValue, width, height, borderWidth, angle, outline, color1, color2, fillStyle, gradientStyle);
						int fillCount = fill.Length;

						if (target != null && target.m_primitives != null && target.m_primitives.Length == fillCount + border.Length)
							vertices = target.m_primitives;
						else
							vertices = new tavsh[fillCount + border.Length];

						for (int i = 0; i < fillCount; i++)
						{
							vertices[i].rbejo = fill[i].rbejo;
							vertices[i].rbejp = fill[i].rbejp;
							vertices[i].Color = fill[i].Color;
						}
						for (int i = 0; i < border.Length; i++)
						{
							vertices[fillCount + i].rbejo = border[i].rbejo;
							vertices[fillCount + i].rbejp = border[i].rbejp;
							vertices[fillCount + i].Color = border[i].Color;
						}
					}
					else
					{
						vertices = this.rberc(center, markerType, (tawca)primitive, flagValue, width, height, borderWidth, angle, color1, color2, fillStyle, gradientStyle);
					}
					break;

				// Here, and in the cases below that convert tavwy results, only rbejo, rbejp and
				// Color are copied into each tavsh.
				case tavvw.rbgtc:
					{
						tavwy[] generated = RenderingEngineBase.rberi(center, width, height, angle, borderWidth, markerType, fillStyle, color1, color2, color3, borderColor, ratio);
						int count = generated.Length;

						if (target != null && target.m_primitives != null && target.m_primitives.Length == count)
							vertices = target.m_primitives;
						else
							vertices = new tavsh[count];

						for (int i = 0; i < count; i++)
						{
							vertices[i].rbejo = generated[i].rbejo;
							vertices[i].rbejp = generated[i].rbejp;
							vertices[i].Color = generated[i].Color;
						}
						break;
					}

				case tavvw.rbgtd:
					vertices = this.rberf(center, markerType, flagValue, width, height, borderWidth, borderColor, angle, color1, color2, fillStyle);
					break;

				case tavvw.rbgta:
				case tavvw.rbgtb:
					{
						tavwy[] generated = RenderingEngineBase.rbidp(center, markerType, width, height, borderWidth, angle, (tavuv)color1, (tavuv)color2, (tavuv)color3, (tavuv)borderColor, ratio);

						if (target != null && target.m_primitives != null && target.m_primitives.Length == generated.Length)
							vertices = target.m_primitives;
						else
							vertices = new tavsh[generated.Length];

						for (int i = 0; i < generated.Length; i++)
						{
							vertices[i].rbejo = generated[i].rbejo;
							vertices[i].rbejp = generated[i].rbejp;
							vertices[i].Color = generated[i].Color;
						}
						break;
					}

				case tavvw.rbgsr:
					vertices = this.rbevf(center, markerType, width, height, angle, color1);
					break;

				case tavvw.rbgss:
					vertices = this.rbevc(center, markerType, width, height, angle, color1);
					break;

				case tavvw.rbgsw:
					vertices = this.rbeve(center, markerType, width, height, angle, color1);
					break;

				case tavvw.rbgsx:
					vertices = this.rbevd(center, markerType, width, height, angle, color1);
					break;

				case tavvw.rbgst:
					vertices = this.rbevg(center, markerType, width, height, angle, color1);
					break;

				case tavvw.rbgsu:
					vertices = this.rbevh(center, markerType, width, height, angle, color1);
					break;

				case tavvw.rbgsv:
					vertices = this.rbevi(center, markerType, width, height, angle, color1);
					break;

				case tavvw.rbgtf:
					vertices = this.rbeqz(center, width, height, angle, (ColorRD)color1, (ColorRD)color2, borderWidth, (ColorRD)borderColor, fillStyle, gradientStyle, out indices);
					break;
			}

			// When no vertices are produced, for example for a marker type not listed above, shape
			// is returned unchanged.
			if (vertices != null && vertices.Length != 0)
			{
				if (target == null)
					target = new DynamicShape(this);

				// Old indices and the index buffer are cleared first, so only rbgtf markers, which
				// set rbfka again, keep an index list.
				target.rbfka = null;
				RenderingEngineBase.rbhzt(ref target.m_indexBuffer);

				// Enum values 0 to 6 are drawn as line lists, rbgtf as a triangle strip, and all
				// others as triangle lists.
				if ((int)markerType >= 0 && (int)markerType <= 6)
				{
					target.m_primitiveTopology = PrimitiveTopology.LineList;
				}
				else if (markerType == tavvw.rbgtf)
				{
					target.rbfka = indices;
					target.m_primitiveTopology = PrimitiveTopology.TriangleStrip;
				}
				else
				{
					target.m_primitiveTopology = PrimitiveTopology.TriangleList;
				}

				target.rbiah = true;
				target.rbfjp = null;
				target.m_primitives = vertices;
				target.m_IndiceCount = vertices.Length;
				// Stride 12 with layout rbfjr; rbgap then rebuilds the input layout for the new
				// data before the shape is handed back.
				target.rbfkm = 12;
				target.rbfjn = DynamicShape.ppejf.rbfjr;
				target.rbrfh();
				this.rbgap(ref target);
				shape = target;
			}
		}

		/// <summary>
		/// Builds a temporary shape from the points in the given color, draws it once as a line
		/// strip, then releases it through tawbn.rbgkz.
		/// </summary>
		public override void DrawLineStrip(PointFloat[] points, float lineWidth, tavvz lineStyle, int patternIndex, tavwa lineMode, int color, tavwd shapeType)
		{
			tavsh[] vertices = new tavsh[points.Length];
			for (int i = 0; i < points.Length; i++)
			{
				vertices[i].rbejo = points[i].X;
				vertices[i].rbejp = points[i].Y;
				vertices[i].Color = color;
			}

			DynamicShape shape = new DynamicShape(this);
			shape.m_primitives = vertices;
			shape.m_IndiceCount = vertices.Length;
			shape.rbfkm = 12;
			shape.rbfjn = DynamicShape.ppejf.rbfjr;
			shape.m_primitiveTopology = PrimitiveTopology.LineStrip;

			// rbery is called with false here, while DrawRectShape passes true.
			rbery(ref shape, false);
			this.rbhme(shape);
			tawbn.rbgkz(shape);
		}
    }
}

/*
 * Draws XY-chart rectangles, sorts the triangles of 3D draw data, and runs a weighted
 * order-independent transparency (OIT) pass on the Direct3D 11 context. RenderRectangles maps each
 * series' rectangles into device space using per-series coefficients and writes six vertices per
 * rectangle into one reusable dynamic buffer. It can mask each series with a stencil, then draws
 * it. PrepareRenderWithBlendOIT builds three offscreen targets (accumulation, revealage, depth)
 * and sets additive blending so that later 3D draws collect into them. RenderWithBlendOIT
 * composites those textures onto the main render view as one textured quad, and
 * RestoreFromBlendOITRendering resets the blend, depth and sampler state; the prepare and
 * composite steps share m_blendStateDescBeforeOIT for saving and restoring the blend description.
 */
#define DEBUG
#define QA_CHECKS

using System;
using System.Collections.Generic;
using ElvaRo.RenderingDefinitions;


using SharpDX;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using ElvaRo.RenderingDefinitions.DirectX11;
using SharpDX.Mathematics.Interop;

using SampleDescription = SharpDX.DXGI.SampleDescription;
using Format = SharpDX.DXGI.Format;
using Color = System.Drawing.Color;
using Resource = SharpDX.Direct3D11.Resource;
using Rectangle = SharpDX.Rectangle;
using SamplerState = ElvaRo.RenderingDefinitions.SamplerState;
using ElvaRo.RenderingEngine;

namespace ElvaRo.RenderingEngine11
{
	partial class RenderingEngine11 : RenderingEngineBase, IDebugRE
	{
		#region ------ Render XYChart -------

		#region ----- RENDER RECTANGLES ----
	
		#region --- Render Rectangles New ---

		
		// renders the drawdata structure
		// rectangles come already transformed in device space
		public override unsafe void RenderRectangles(List<double[,]> rectangles, List<ColorRD> colors, List<double[]> factorCoeff, List<RectType[]> rectTypes, List<RectangleRD> clipRects, List<DrawData> clipAreas, ColorRD stencilClearColor, DrawData ddFill, ref DrawData drawData, int seriesIndex)
		{
			// A null or empty list returns before drawData is touched, so the caller's previous
			// draw data is kept.
			if (rectangles == null || rectangles.Count < 1) return;
			
			// A DrawDataSimple from an earlier call is reused; any other DrawData is disposed and
			// replaced, and the new object goes back through the ref parameter so the caller keeps
			// its buffer.
			var ddS = drawData as DrawDataSimple;
			if(ddS == null)
			{
				if (drawData != null) drawData.Dispose();
				ddS = new DrawDataSimple(this);
				drawData = ddS;
			}

			// By default every series is drawn; a non-negative seriesIndex narrows the loop to
			// that series alone, e.g. seriesIndex 2 gives iMin = iMax = 2.
			int iMin = 0;
			int iMax = rectangles.Count - 1;
			if(seriesIndex >= 0)
			{
				iMax = iMin = seriesIndex;
			}

			for (var ri=iMin; ri<=iMax;ri++)
			{
				var rect = rectangles[ri];
				// Each row of the array holds left, top, right, bottom in columns 0 to 3.
				int iCount = rect.GetLength(0);
				
				// color
				var color = colors[ri];
				// Per-series coefficients as the code uses them: x' = (x - [0]) * [1] + [2], y' =
				// [5] + (y - [3]) * [4], [6] is the first row, [7] the row count and [8] a bar
				// thickness in device units.
				var factorLeft = factorCoeff[ri][0];
				var factorRight = factorCoeff[ri][1];
				var viewLeft = factorCoeff[ri][2];
				var viewBottom = factorCoeff[ri][3];
				var factorTop = factorCoeff[ri][4];
				var factorBottom = factorCoeff[ri][5];
				var halfColWidth = (float)factorCoeff[ri][8];


				// Each vertex is 12 bytes: two floats for x and y, then one int holding the packed
				// color, matching the pointer writes below.
				int iSizeOfV = 12;// sizeof(float) * 3;
				// Six vertices per rectangle form two triangles, drawn without an index buffer.
				int iSizeOfI = 6;

				// The capacity comes from the full row count, not from the window count, so any
				// window fits; e.g. 100 rows need 600 vertices, or 7200 bytes.
				int iVertexCount = iCount * iSizeOfI;
				
				// vertex buffer

				if (ddS.VertexBuffer == null || ddS.VertexBuffer.AvailableSize < iVertexCount * iSizeOfV)
				{
					// The buffer is replaced only when it is missing or too small; otherwise it is
					// reused, and WriteDiscard below replaces its contents.
					if(ddS.VertexBuffer!=null) ddS.VertexBuffer.Dispose();
					
					var bs = new BufferSettings() { Binding = BindFlags.VertexBuffer, CpuAccess = CpuAccessFlags.Write, ResourceOptions = ResourceOptionFlags.None, ResourceUsage = ResourceUsage.Dynamic };
					// The buffer is dynamic and CPU-writable so it can be mapped again for every
					// series within one call.
					ddS.VertexBuffer = m_Buffers.GetFreeBuffer(bs, iVertexCount * iSizeOfV, iSizeOfV, false);
					ddS.m_bRefreshRequired = true;
				}

				DataBox vertexData;
				// Map and unmap are locked on the shared immediate context. WriteDiscard gives
				// fresh memory, so the next series can refill the buffer after the previous Draw.
				lock (m_context)
					vertexData = m_context.MapSubresource(ddS.VertexBuffer.Buffer, 0, MapMode.WriteDiscard, MapFlags.None);

			

				// startI and count pick a circular window of rows; e.g. with iCount 10, startI 8
				// and count 4, the rows are 8, 9, 0 and 1.
				int startI=(int)factorCoeff[ri][6];
				int count=(int)factorCoeff[ri][7];
				float* ptrFloat = (float*)vertexData.DataPointer.ToPointer();
				int* ptrColor = (int*)ptrFloat;
				for (int i = 0; i < count; i++)
				{
					int iRect = i + startI;
					// One subtraction handles one wrap only, so startI + count is expected to stay
					// below 2 * iCount.
					if (iRect >= iCount) iRect -= iCount;
					var left = rect[iRect, 0];
					var top = rect[iRect, 1];
					var right = rect[iRect, 2];
					var bottom = rect[iRect, 3];
					var type = rectTypes[ri][iRect];


					float left2, right2, top2, bottom2;

					// Low and High make a bar of fixed thickness anchored at one mapped edge. The
					// default case spans the mapped top and bottom, and only uses the fixed
					// thickness as a width when left equals right.
					switch (type)
					{
						// With a positive y scale, the mapped top becomes the lower edge and the
						// bar grows upward; e.g. factorBottom 0, viewBottom 0, factorTop 2 and top
						// 5 give bottom2 10, and with thickness 4 give top2 14. With a negative
						// scale, the mapped bottom is the anchor instead.
						case RectType.Low:
							left2 = (float)((left - factorLeft) * factorRight + viewLeft);
							right2 = (float)((right - factorLeft) * factorRight + viewLeft);
							if (0 < factorTop)
							{
								bottom2 = (float)(factorBottom + (top - viewBottom) * factorTop);
								top2 = bottom2 + halfColWidth;
							}
							else
							{

								top2 = (float)(factorBottom + (bottom - viewBottom) * factorTop);
								bottom2 = top2 - halfColWidth;
							}

							break;
						// High mirrors Low: with a positive scale it anchors at the mapped bottom
						// and extends downward by the thickness.
						case RectType.High:
							left2 = (float)((left - factorLeft) * factorRight + viewLeft);
							right2 = (float)((right - factorLeft) * factorRight + viewLeft);
							if (0 < factorTop)
							{
								top2 = (float)(factorBottom + (bottom - viewBottom) * factorTop);
								bottom2 = top2 - halfColWidth;
							}
							else
							{
								bottom2 = (float)(factorBottom + (top - viewBottom) * factorTop);
								top2 = bottom2 + halfColWidth;
							}

							break;
						default:

							// The mapped data top is stored in bottom2 and the mapped data bottom
							// in top2.
							bottom2 = (float)(factorBottom + (top - viewBottom) * factorTop);
							top2 = (float)(factorBottom + (bottom - viewBottom) * factorTop);
							left2 = (float)((left - factorLeft) * factorRight + viewLeft);
							// A zero-width rectangle is centred on its x; e.g. left2 50 with
							// thickness 6 spans 47 to 53.
							if (left == right)
							{
								left2 -= halfColWidth / 2f;
								right2 = left2 + halfColWidth;
							}
							else
							{
								left2 = (float)((left - factorLeft) * factorRight + viewLeft);
								right2 = (float)((right - factorLeft) * factorRight + viewLeft);
							}
							break;
					}

					*ptrFloat++ = left2;
					*ptrFloat++ = top2;
					ptrColor = (int*)ptrFloat;
					*ptrColor++ = color.Color;
					ptrFloat = (float*)ptrColor;
					*ptrFloat++ = left2;
					*ptrFloat++ = bottom2;
					ptrColor = (int*)ptrFloat;
					*ptrColor++ = color.Color;
					ptrFloat = (float*)ptrColor;
					*ptrFloat++ = right2;
					*ptrFloat++ = top2;
					ptrColor = (int*)ptrFloat;
					*ptrColor++ = color.Color;
					ptrFloat = (float*)ptrColor;
					*ptrFloat++ = right2;
					*ptrFloat++ = top2;
					ptrColor = (int*)ptrFloat;
					*ptrColor++ = color.Color;
					ptrFloat = (float*)ptrColor;
					*ptrFloat++ = left2;
					*ptrFloat++ = bottom2;
					ptrColor = (int*)ptrFloat;
					*ptrColor++ = color.Color;
					ptrFloat = (float*)ptrColor;
					*ptrFloat++ = right2;
					*ptrFloat++ = bottom2;
					ptrColor = (int*)ptrFloat;
					*ptrColor++ = color.Color;
					ptrFloat = (float*)ptrColor;
				}
				// Unmapping must come before the Draw below and before the next series maps the
				// same buffer.
				lock (m_context)
					m_context.UnmapSubresource(ddS.VertexBuffer.Buffer, 0);
				
				

				// clipping
				
				var clipRect = clipRects[ri];
				// The scissor rectangle is set per series, so each series can have its own clip.
				SetClipRect(clipRect);


				// stencil buffer /////////////////////////////////////
				if (m_bRasterizerStateChanged)
					UpdateRasterizeState();


				// When a clip area exists, the stencil is cleared, filled from ddFill and then
				// edited with the clip area. The clip area is disposed here, so callers must not
				// reuse it.
				bool bStencilSet = false;
				if (clipAreas[ri] != null)
				{
					bStencilSet = true;
					var clipArea11 = clipAreas[ri] as DrawData11;
					ClearStencil(stencilClearColor, 0);
					DrawDataAsStencil(ddFill);
					ClearDataFromStencil(clipArea11);
					clipArea11.Dispose();
					// The cached m_lastPixelShader avoids a redundant Set when the pass-through 2D
					// shader is already bound.
					if(m_lastPixelShader != m_pixelShaderPassThrough2D)
					{
						m_lastPixelShader = m_pixelShaderPassThrough2D;
						m_context.PixelShader.Set(m_lastPixelShader);
					}
				}

				// draw
				m_context.InputAssembler.SetVertexBuffers(0, new VertexBufferBinding(ddS.VertexBuffer.Buffer, iSizeOfV, 0));
				// count * 6 vertices from offset 0 match exactly what the loop wrote.
				m_context.Draw(count*iSizeOfI, 0);

				// The stencil is turned off after each masked series, so a later series without a
				// clip area draws unmasked.
				if(bStencilSet)
					DisableStencil();
			}
		}
		#endregion // Render Rectangles New

		#endregion

		#region --------- 3D TRIANGLES and sub methods -------------

		/// <summary>
		/// Only DrawData11 is handled. The first non-null vertex container in the order V3CI,
		/// V3NCI, V3NV, V3V, TV3 is sorted against the camera position, and the index array is
		/// passed along.
		/// </summary>
		public override void Order3DTriangles(DrawData dd, SharpDX.Vector3 cameraLocation)
		{
			var dd11 = dd as DrawData11;
			if (dd11 == null)
				return;

			if (dd11.V3CI != null)
				Order3DTrianglesInContainer_orig(ref dd11.V3CI, ref dd11.Index, cameraLocation);
			else if (dd11.V3NCI != null)
				Order3DTrianglesInContainer_orig(ref dd11.V3NCI, ref dd11.Index, cameraLocation);
			else if (dd11.V3NV != null)
				Order3DTrianglesInContainer_orig(ref dd11.V3NV, ref dd11.Index, cameraLocation);
			else if (dd11.V3V != null)
				Order3DTrianglesInContainer_orig(ref dd11.V3V, ref dd11.Index, cameraLocation);
			else if (dd11.TV3 != null)
				Order3DTrianglesInContainer_orig(ref dd11.TV3, ref dd11.Index, cameraLocation);

			// With no index array, the vertex data itself must be uploaded again; otherwise only
			// the index buffer is marked for refresh.
			if (dd11.Index == null)
				dd11.MarkVertexDataDirty();
			else
				dd11.IndexDataDirty = true;
		}
		#endregion

		#endregion
		//================================================


		#region ---------- A oth 3D  ---------------

		#region -------- Render Blend OIT ------------

		Texture2D CreateTexture(int width, int height, Format format)
		{
			// The texture has one mip level and no multisampling, and binds as both render target
			// and shader resource, so an OIT target can be written and later sampled.
			var t2d = new Texture2DDescription();
			t2d.ArraySize = 1;
			t2d.BindFlags = BindFlags.RenderTarget | BindFlags.ShaderResource;
			t2d.CpuAccessFlags = CpuAccessFlags.None;
			t2d.Format = format;
			t2d.MipLevels = 1;
			// The shared option is used only for a hardware device inside a WPF control.
			if (m_bHardwareDevice && m_bIsWPFControl)
				t2d.OptionFlags = ResourceOptionFlags.Shared; // Must be set for D3DImage on WPF!
			else
				t2d.OptionFlags = ResourceOptionFlags.None;
			t2d.SampleDescription = new SampleDescription(1, 0);
			t2d.Usage = ResourceUsage.Default;
			t2d.Width = width;
			t2d.Height = height;
			var newTexture = new Texture2D(m_device, t2d);
			// The counter is incremented on every call, so each texture gets a distinct debug
			// name.
			UpdateTextureDebugName(newTexture, "tex2D_" + m_iCreateBufferIndex.ToString() + "@CreateTexture()@RenderingEngine11.cs");
			m_iCreateBufferIndex += 1;
			return newTexture;
		}

		public override void PrepareRenderWithBlendOIT(RectangleRD rect, bool enableOIT)
		{
			// OITFactor in the per-object constant buffer is 1 while OIT is on and 0 otherwise.
			m_bufferPerObject3D.OITFactor = (enableOIT ? 1 : 0);
			
			m_rectOIT = rect;

			// With OIT off, only the main depth-stencil and render views are bound again; the
			// blend state stays as it is.
			if (!enableOIT)
			{
				m_context.OutputMerger.SetRenderTargets(m_stencilView, m_renderView);
			}
			else
			{
				// save blend state desc
				m_blendStateDescBeforeOIT = m_blendStateDescription;

				// init OIT's textures if their sizes are invalid or not yet initialized

				if ((m_t2AccumTexture == null) || (m_t2AccumTexture.Description.Width != rect.Width) || (m_t2AccumTexture.Description.Height != rect.Height))
				{

					// Only the accumulation texture's size is checked, so all three textures and
					// their views are rebuilt together to keep their sizes equal.
					if (m_t2AccumTexture != null)
						m_t2AccumTexture.Dispose();

					// The accumulation target uses 16-bit float RGBA, so summed weighted colors
					// can go above 1.
					m_t2AccumTexture = CreateTexture((int)rect.Width, (int)rect.Height, Format.R16G16B16A16_Float);

					if (m_rtvAccum != null)
						m_rtvAccum.Dispose();

					m_rtvAccum = new RenderTargetView(m_device, m_t2AccumTexture);

					if (m_viewForAccumTexture != null)
						m_viewForAccumTexture.Dispose();

					ShaderResourceViewDescription shaderResouceViewDesc = new ShaderResourceViewDescription();

					shaderResouceViewDesc.Buffer.ElementCount = 1;
					shaderResouceViewDesc.Buffer.ElementOffset = 0;
					shaderResouceViewDesc.Buffer.ElementWidth = 16;
					shaderResouceViewDesc.Dimension = SharpDX.Direct3D.ShaderResourceViewDimension.Texture2D;
					shaderResouceViewDesc.Format = m_t2AccumTexture.Description.Format;
					shaderResouceViewDesc.Texture2D.MipLevels = 1;
					shaderResouceViewDesc.Texture2D.MostDetailedMip = 0;

					m_viewForAccumTexture = new ShaderResourceView(m_device, m_t2AccumTexture, shaderResouceViewDesc);

					if (m_t2RevealageTexture != null)
						m_t2RevealageTexture.Dispose();

					// Revealage needs a single 8-bit normalized channel.
					m_t2RevealageTexture = CreateTexture((int)rect.Width, (int)rect.Height, Format.R8_UNorm);
					

					if (m_rtvRevealage != null)
						m_rtvRevealage.Dispose();

					m_rtvRevealage = new RenderTargetView(m_device, m_t2RevealageTexture);

					if (m_viewForRevealageTexture != null)
						m_viewForRevealageTexture.Dispose();

					shaderResouceViewDesc.Buffer.ElementWidth = 4;
					shaderResouceViewDesc.Format = m_t2RevealageTexture.Description.Format;
					shaderResouceViewDesc.Texture2D.MipLevels = 1;
					shaderResouceViewDesc.Texture2D.MostDetailedMip = 0;

					m_viewForRevealageTexture = new ShaderResourceView(m_device, m_t2RevealageTexture, shaderResouceViewDesc);

					// m_t2DepthTexture has same size
					if (m_t2DepthTexture != null)
						m_t2DepthTexture.Dispose();

					// The depth target uses one 16-bit float channel.
					m_t2DepthTexture = CreateTexture((int)rect.Width, (int)rect.Height, Format.R16_Float);

					if (m_rtvDepth != null)
						m_rtvDepth.Dispose();

					m_rtvDepth = new RenderTargetView(m_device, m_t2DepthTexture);

					if (m_viewForDepthTexture != null)
						m_viewForDepthTexture.Dispose();

					shaderResouceViewDesc.Buffer.ElementWidth = 4;
					shaderResouceViewDesc.Format = m_t2DepthTexture.Description.Format;
					shaderResouceViewDesc.Texture2D.MipLevels = 1;
					shaderResouceViewDesc.Texture2D.MostDetailedMip = 0;

					m_viewForDepthTexture = new ShaderResourceView(m_device, m_t2DepthTexture, shaderResouceViewDesc);
				}

				// init textures if needed
				if (m_bOITInit)
				{
					// make accum alpha 0
					m_context.ClearRenderTargetView(m_rtvAccum, new RawColor4(0.0f, 0.0f, 0.0f, 0.0f));
					// make revealage 1
					m_context.ClearRenderTargetView(m_rtvRevealage, new RawColor4(1.0f, 1.0f, 1.0f, 1.0f));
					// make depth 0
					m_context.ClearRenderTargetView(m_rtvDepth, new RawColor4(0.0f, 0.0f, 0.0f, 0.0f));
					// The clears run only while m_bOITInit is true. They set accumulation to 0,
					// revealage to 1 and depth to 0, so later Prepare calls keep adding to the
					// same targets.
					m_bOITInit = false;
				}

				// set render states before OIT
				SetRenderState(RenderState.ZWriteEnable, false);
				// Depth is tested but not written, so transparent surfaces are hidden behind
				// opaque depth but do not hide each other.
				SetRenderState(RenderState.ZEnable, true);
				SetSamplerState(0, SamplerState.AddressU, TextureAddress.Wrap);
				SetSamplerState(0, SamplerState.AddressV, TextureAddress.Wrap);

				// override current blend state
				m_blendStateDescription = CheckBlendState(m_blendStateDescription);

				// set additive blending
				m_blendStateDescription.IndependentBlendEnable = true;
				// - accumulation O.me & O.rgb
				m_blendStateDescription.RenderTarget[0].IsBlendEnabled = true;
				// Target 0 adds One * source to One * destination for both color and alpha,
				// summing every fragment's contribution.
				m_blendStateDescription.RenderTarget[0].AlphaBlendOperation = BlendOperation.Add;
				m_blendStateDescription.RenderTarget[0].BlendOperation = BlendOperation.Add;
				m_blendStateDescription.RenderTarget[0].SourceAlphaBlend = BlendOption.One;
				m_blendStateDescription.RenderTarget[0].SourceBlend = BlendOption.One;
				m_blendStateDescription.RenderTarget[0].DestinationAlphaBlend = BlendOption.One;
				m_blendStateDescription.RenderTarget[0].DestinationBlend = BlendOption.One;
				m_blendStateDescription.RenderTarget[0].RenderTargetWriteMask = ColorWriteMaskFlags.All;
				// - revealage
				m_blendStateDescription.RenderTarget[1].IsBlendEnabled = true;
				m_blendStateDescription.RenderTarget[1].AlphaBlendOperation = BlendOperation.Add;
				m_blendStateDescription.RenderTarget[1].BlendOperation = BlendOperation.Add;
				// Target 1 keeps destination * (1 - source) with a zero source factor, a running
				// product; e.g. two fragments at 0.5 leave 1 * 0.5 * 0.5 = 0.25.
				m_blendStateDescription.RenderTarget[1].SourceAlphaBlend = BlendOption.Zero;
				m_blendStateDescription.RenderTarget[1].SourceBlend = BlendOption.Zero;
				m_blendStateDescription.RenderTarget[1].DestinationAlphaBlend = BlendOption.InverseSourceAlpha;
				m_blendStateDescription.RenderTarget[1].DestinationBlend = BlendOption.InverseSourceColor;
				m_blendStateDescription.RenderTarget[1].RenderTargetWriteMask = ColorWriteMaskFlags.All;
				// - depth
				m_blendStateDescription.RenderTarget[2].IsBlendEnabled = true;
				// Target 2 uses Maximum, which keeps the largest value written to each pixel.
				m_blendStateDescription.RenderTarget[2].AlphaBlendOperation = BlendOperation.Maximum;
				m_blendStateDescription.RenderTarget[2].BlendOperation = BlendOperation.Maximum;
				m_blendStateDescription.RenderTarget[2].SourceAlphaBlend = BlendOption.One;
				m_blendStateDescription.RenderTarget[2].SourceBlend = BlendOption.One;
				m_blendStateDescription.RenderTarget[2].DestinationAlphaBlend = BlendOption.One;
				m_blendStateDescription.RenderTarget[2].DestinationBlend = BlendOption.One;
				m_blendStateDescription.RenderTarget[2].RenderTargetWriteMask = ColorWriteMaskFlags.All;

				// set blend state
				m_bBlendStateChanged = true;


				// unset OIT meterial textures
				m_context.PixelShader.SetShaderResource(4, null);
				// RenderWithBlendOIT binds the three OIT textures to slots 4 to 6; unbinding them
				// lets the same textures serve as render targets here.
				m_context.PixelShader.SetShaderResource(5, null);
				m_context.PixelShader.SetShaderResource(6, null);

				// create sampler for OIT blend
				if ((m_sampler == null) || m_sampler.IsDisposed)
					CreateSampler(false);

				// set sampler for OIT
				if (m_lastSamplerState != m_sampler)
				{
					// The sampler is bound only when it changed, tracked through
					// m_lastSamplerState.
					m_context.PixelShader.SetSampler(0, m_sampler);
					m_lastSamplerState = m_sampler;
				}

				// set render targets
				m_context.OutputMerger.SetRenderTargets(null, new RenderTargetView[] { m_rtvAccum, m_rtvRevealage, m_rtvDepth });
			}
		}

		// called when OIT rendering is completed
		public override void RestoreFromBlendOITRendering()
		{
			// Zeroing OITFactor returns the shaders to normal output.
			m_bufferPerObject3D.OITFactor = 0.0f;

			// restore blend state
			m_blendStateDescription = m_blendStateDescBeforeOIT;
			// The saved description is restored, then targets 1 and 2 are turned off and target 0
			// is forced to One / InverseSourceAlpha blending, whatever the saved state held.
			m_blendStateDescription.RenderTarget[1].IsBlendEnabled = false;
			m_blendStateDescription.RenderTarget[2].IsBlendEnabled = false;
			m_bBlendStateChanged = true;
			m_blendStateDescription.IndependentBlendEnable = false;
			m_blendStateDescription.RenderTarget[0].IsBlendEnabled = true;
			SetRenderState(RenderState.BlendOperation, BlendOperation.Add);
			SetRenderState(RenderState.BlendOperationAlpha, BlendOperation.Add);
			SetRenderState(RenderState.SourceBlendAlpha, BlendOption.One);
			SetRenderState(RenderState.SourceBlend, BlendOption.One);
			SetRenderState(RenderState.DestinationBlendAlpha, BlendOption.InverseSourceAlpha);
			SetRenderState(RenderState.DestinationBlend, BlendOption.InverseSourceAlpha);

			// Depth testing and writing are both on again for normal opaque drawing.
			SetRenderState(RenderState.ZEnable, true);
			SetRenderState(RenderState.ZWriteEnable, true);

			// restore sampler for next render
			if (m_lastSamplerState != null)
			{
				// The sampler is unbound and the cache nulled, so the next user of the sampler
				// binds it again.
				m_context.PixelShader.SetSampler(0, null);
				m_lastSamplerState = null;
			}

			// restore render targets
			m_context.OutputMerger.SetRenderTargets(m_renderView);
		}

		/// <summary>
		/// Triangle i of the output takes the three indices that start at offset
		/// aTriangleSortData[i].Index; e.g. sort data {3, 0} on [a,b,c,d,e,f] gives [d,e,f,a,b,c].
		/// The sorted array then replaces the caller's array.
		/// </summary>
		private void UpdateIndex(ref uint[] index, SortData[] aTriangleSortData)
		{
			uint[] aIndexSorted = new uint[index.Length];
			// A lambda cannot capture a ref parameter, hence the local copy; each iteration writes
			// only its own three slots, so parallel writes do not overlap.
			uint[] refIndex = index;
			System.Threading.Tasks.Parallel.For(0, index.Length / 3, i =>
			{
				var iIndexWrite = i * 3;
				var iIndexRead = aTriangleSortData[i].Index;
				aIndexSorted[iIndexWrite++] = refIndex[iIndexRead];
				aIndexSorted[iIndexWrite++] = refIndex[iIndexRead + 1];
				aIndexSorted[iIndexWrite++] = refIndex[iIndexRead + 2];
			});
			index = aIndexSorted;
		}


		/// <summary>
		/// Composites the three OIT textures onto the main render view with a blend shader, drawn
		/// as one quad over rect.
		/// </summary>
		public override void RenderWithBlendOIT(RectangleRD rect)
		{
			InitializeXYDraw();

			// change blend state
			m_blendStateDescBeforeOIT = m_blendStateDescription;
			// Standard SourceAlpha / InverseSourceAlpha blending on target 0 lays the composite
			// over what is already drawn.
			m_blendStateDescription = CheckBlendState(m_blendStateDescription);
			m_blendStateDescription.IndependentBlendEnable = false;
			m_blendStateDescription.RenderTarget[0].IsBlendEnabled = true;
			m_blendStateDescription.RenderTarget[0].BlendOperation = BlendOperation.Add;
			m_blendStateDescription.RenderTarget[0].AlphaBlendOperation = BlendOperation.Add;
			m_blendStateDescription.RenderTarget[0].SourceBlend = BlendOption.SourceAlpha;
			m_blendStateDescription.RenderTarget[0].SourceAlphaBlend = BlendOption.SourceAlpha;
			m_blendStateDescription.RenderTarget[0].DestinationBlend = BlendOption.InverseSourceAlpha;
			m_blendStateDescription.RenderTarget[0].DestinationAlphaBlend = BlendOption.InverseSourceAlpha;
			m_blendStateDescription.RenderTarget[0].RenderTargetWriteMask = ColorWriteMaskFlags.All;
			m_blendStateDescription.RenderTarget[1].IsBlendEnabled = false;
			m_blendStateDescription.RenderTarget[2].IsBlendEnabled = false;

			if (m_blendState != null)
				m_blendState.Dispose();

			// The blend state is built and bound at once, and the change flag is cleared so it is
			// not rebuilt lazily.
			m_blendState = new BlendState(m_device, m_blendStateDescription);
			RE11_Extensions.AssertDifferentDevices(m_blendState, m_context);
			m_context.OutputMerger.SetBlendState(m_blendState, null, -1);
			m_lastBlendState = m_blendState;
			m_bBlendStateChanged = false;

			SetRenderState(RenderState.ZEnable, true);
			SetRenderState(RenderState.CullMode, Cull.None);

			SetClipRect(rect);

			// set depth stencil state as stencil
			var depthStencilDesc = new DepthStencilStateDescription();
			if (m_stencilState != null)
			{
				var desc = m_stencilState.Description;
				depthStencilDesc.BackFace = desc.BackFace;
				depthStencilDesc.FrontFace = desc.FrontFace;
				depthStencilDesc.IsStencilEnabled = desc.IsStencilEnabled;
				depthStencilDesc.StencilReadMask = desc.StencilReadMask;
				depthStencilDesc.StencilWriteMask = desc.StencilWriteMask;
				DisposeItem(ref m_stencilState);
			}

			// Depth uses LessEqual with writes enabled, and the stencil is off for the composite.
			depthStencilDesc.DepthComparison = Comparison.LessEqual;
			depthStencilDesc.DepthWriteMask = DepthWriteMask.All;
			depthStencilDesc.IsDepthEnabled = true;
			depthStencilDesc.IsStencilEnabled = false;
			DisposeItem(ref m_stencilState);
			m_stencilState = new DepthStencilState(m_device, depthStencilDesc);
			m_context.OutputMerger.SetDepthStencilState(m_stencilState, 1);
			// The main views are bound again so the quad lands on the real render target.
			m_context.OutputMerger.SetRenderTargets(m_stencilView, m_renderView);

			// set SamplerState
			if ((m_sampler == null) || m_sampler.IsDisposed)
				CreateSampler(false);

			SetSamplerState(0, SamplerState.AddressU, TextureAddress.Wrap);
			SetSamplerState(0, SamplerState.AddressV, TextureAddress.Wrap);
			SetSamplerState(0, SamplerState.MinFilter, TextureFilter.Linear);
			SetSamplerState(0, SamplerState.MagFilter, TextureFilter.Linear);

			if (m_lastSamplerState != m_sampler)
			{
				m_context.PixelShader.SetSampler(0, m_sampler);
				m_lastSamplerState = m_sampler;
			}


			// The quad is four vertices in a triangle strip.
			if (m_lastPrimitiveTopology != SharpDX.Direct3D.PrimitiveTopology.TriangleStrip)
			{
				m_lastPrimitiveTopology = SharpDX.Direct3D.PrimitiveTopology.TriangleStrip;
				m_context.InputAssembler.PrimitiveTopology = m_lastPrimitiveTopology;
			}


			if (m_lastInputLayout != m_inputLayoutVSTexture)
			{
				m_lastInputLayout = m_inputLayoutVSTexture;
				m_context.InputAssembler.InputLayout = m_lastInputLayout;
			}

			if (m_lastVertexShader != m_vertexShaderTexture2D)
			{
				m_lastVertexShader = m_vertexShaderTexture2D;
				m_context.VertexShader.Set(m_lastVertexShader);
			}


			// The blend shader has an anti-aliased variant, chosen from the current antialias
			// state.
			if (m_AntiAliasState == AntialiasState.Enabled)
			{
				if (m_lastPixelShader != m_pixelShaderBlendOutputAA)
				{
					m_lastPixelShader = m_pixelShaderBlendOutputAA;
					m_context.PixelShader.Set(m_lastPixelShader);
				}
			}
			else
			{
				if (m_lastPixelShader != m_pixelShaderBlendOutput)
				{
					m_lastPixelShader = m_pixelShaderBlendOutput;
					m_context.PixelShader.Set(m_lastPixelShader);
				}
			}

			// The blend pixel shader reads the accumulation, revealage and depth textures from
			// slots 4 to 6.
			m_context.PixelShader.SetShaderResource(4, m_viewForAccumTexture);
			m_context.PixelShader.SetShaderResource(5, m_viewForRevealageTexture);
			m_context.PixelShader.SetShaderResource(6, m_viewForDepthTexture);

			int argb = ColorRD.White.ToArgb();
			// draw quad
			TextureVector2[] texV2 = new TextureVector2[4];

			var right = 1.0f;
			var bottom = 1.0f;
			var texleft = 0.0f;
			var textop = 0.0f;
			var left = rect.Left;
			var width = rect.Width;
			var height = rect.Height;
			var top = rect.Top;

			
			// The strip order is bottom-left, top-left, bottom-right, top-right, with texture
			// coordinates 0 to 1 covering the whole texture; e.g. Left 10, Top 20, Width 100 and
			// Height 50 give (10,70), (10,20), (110,70), (110,20).
			texV2[0] = new TextureVector2(left, top + height, 0f, 1f, argb, texleft, bottom);
			texV2[1] = new TextureVector2(left, top, 0f, 1f, argb, texleft, textop);
			texV2[2] = new TextureVector2(left + width, top + height, 0f, 1f, argb, right, bottom);
			texV2[3] = new TextureVector2(left + width, top, 0f, 1f, argb, right, textop);

			// create drawdata object
			var dd = new DrawData11(this);
			dd.TV2 = texV2;
			dd.PrimitiveTopology = PrimitiveTopology.TriangleStrip;
			dd.Index = new uint[] { 0, 1, 2, 3 };

			// Vertex and index buffers are built for this temporary object only and released by
			// the Dispose below.
			UpdateVertexBuffer(ref dd, false);
			DeliverVertexBuffer(dd, true);

			// index buffer
			if (dd.Index != null && dd.Index.Length > 0 && (dd.IndexDataDirty || dd.IndexBuffer == null))
				UpdateIndexBuffer(ref dd);

			// The indexed path draws IndexCount indices; without an index buffer, the vertices are
			// drawn directly.
			if (dd.IndexBuffer != null)
			{
				RE11_Extensions.AssertDifferentDevices(m_context, dd.IndexBuffer);
				m_context.InputAssembler.SetIndexBuffer(dd.IndexBuffer, Format.R32_UInt, 0);
				m_context.DrawIndexed(dd.IndexCount, 0, 0);
			}
			else
			{
				m_context.Draw(dd.VertexCount, 0);
			}
			// dispose created object (vertices etc.)
			dd.Dispose();

			/////////////////////////////////////////////////////


			// restore blend state
			m_blendStateDescription = m_blendStateDescBeforeOIT;
			// The saved blend description comes back, and the flag rebuilds it before the next
			// draw.
			m_bBlendStateChanged = true;

			// Unbinding slots 4 to 6 lets the next OIT pass use these textures as render targets
			// again.
			m_context.PixelShader.SetShaderResource(4, null);
			m_context.PixelShader.SetShaderResource(5, null);
			m_context.PixelShader.SetShaderResource(6, null);

			SetRenderState(RenderState.ZEnable, false);
			SetRenderState(RenderState.ZWriteEnable, false);

			// Scissoring is turned off and the rasterizer state is applied at once rather than
			// lazily.
			m_rsDesc.IsScissorEnabled = false;
			m_bRasterizerStateChanged = true;
			UpdateRasterizeState();
		}
		#endregion

		#endregion
	}
}

/*
 * Uploads contour palette data, per-object 3D state and clip planes into Direct3D 11 constant
 * buffers, issues draws through the shared DrawWithDrawData path, and finishes each frame. Palette
 * end values and colors go to slots 5 and 6, the per-object buffer to slot 4 and clip planes to
 * slot 11. The palette entry count is only written into m_bufferPerObject3D, so it reaches the GPU
 * when Update3DConstantBuffers next uploads that struct. EndDrawingFrame copies the frame to an
 * aux or save surface, presents, checks for device removal, advances the frame counters that drive
 * buffer and text cleanup, and maps the outcome to an EnumEndDrawingFrameResult.
 */
using System;
using System.Windows.Forms;
using SharpDX;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using SharpDX.DXGI;
using SharpDX.Mathematics.Interop;
using System.Windows;
using System.Windows.Interop;
using System.Drawing.Imaging;
using Buffer = SharpDX.Direct3D11.Buffer;
using Device = SharpDX.Direct3D11.Device;

using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.Common;
using ElvaRo.Shaders11;
using SamplerState = SharpDX.Direct3D11.SamplerState;

namespace ElvaRo.RenderingEngine11
{
	internal partial class RenderingEngine11 : RenderingEngineBase, IDebugRE
	{
		/// <summary>
		/// Each end value fills the X component of a 16-byte vector, so three values need 48 bytes.
		/// The buffer is recreated only when missing or too small, so it never shrinks. The values
		/// and color arrays are sized independently.
		/// </summary>
		public override void UpdatePaletteBuffers(float[] values, int[] color)
		{
			RawVector4[] endValues = new RawVector4[values.Length];
			
			for(int i=0; i<values.Length;i++) endValues[i].X = values[i];
				
			// The size is passed through IncSizeToMod16 before it is compared with the existing
			// buffer.
			int bufferEndSize = 16 * values.Length;
			IncSizeToMod16(ref bufferEndSize);
			
			if(m_bufferContourPaletteEntryEndValue == null ||
			   m_bufferContourPaletteEntryEndValue.Description.SizeInBytes < bufferEndSize)
			{
				DisposeItem(ref m_bufferContourPaletteEntryEndValue);
				m_bufferContourPaletteEntryEndValue = new Buffer(m_device, bufferEndSize,
				                                                 ResourceUsage.Dynamic,
				                                                 BindFlags.ConstantBuffer, SharpDX.Direct3D11.CpuAccessFlags.Write,
				                                                 ResourceOptionFlags.None, bufferEndSize);
			}
			
			// The colors are uploaded and bound before the entry count changes.
			UpdateContourPalette(color);
			
			// The count follows the palette just uploaded, so after a shorter palette the shader
			// only reads the new entries.
			if(values.Length != currentContourPaletteEntryCount){
				currentContourPaletteEntryCount = values.Length;
			}
			
			// The count is only stored here and goes to the GPU on the next
			// Update3DConstantBuffers call.
			m_bufferPerObject3D.ContourPaletteEntryCount = currentContourPaletteEntryCount;

			// The upload and both binds share one lock on m_context so they happen as a unit.
			lock(m_context)
			{
				this.UpdateCpuWritableBuffer(m_bufferContourPaletteEntryEndValue, endValues);
				m_context.VertexShader.SetConstantBuffer(5, m_bufferContourPaletteEntryEndValue);
				m_context.PixelShader.SetConstantBuffer(5, m_bufferContourPaletteEntryEndValue);
			}
		}		
		
		/// <summary>
		/// Writes one 16-byte float4 per color into a dynamic constant buffer and binds it to slot
		/// 6 for both shaders. It grows the buffer the same way as the end-value buffer. A size of
		/// 16 times the count is already a multiple of 16, so no rounding step is applied.
		/// </summary>
		private void UpdateContourPalette(int[] color)
		{
			int bufferEndSize = 16 * color.Length;
			if(m_bufferContourPaletteEntryColor == null ||
			   m_bufferContourPaletteEntryColor.Description.SizeInBytes < bufferEndSize)
			{
				DisposeItem(ref m_bufferContourPaletteEntryColor);
				m_bufferContourPaletteEntryColor = new Buffer(m_device, bufferEndSize,
				                                                 ResourceUsage.Dynamic,
				                                                 BindFlags.ConstantBuffer, SharpDX.Direct3D11.CpuAccessFlags.Write,
				                                                 ResourceOptionFlags.None, bufferEndSize);
			}
			
			RawVector4[] colors = new RawVector4[color.Length];
			
			for(int i = 0; i<color.Length; i++)
			{
				var arr = new SharpDX.Color4(color[i]).ToArray();
				// Components 0 and 2 of the Color4 are swapped. A color whose Color4 reads (r, g,
				// b, a) is therefore stored as (b, g, r, a).
				colors[i] = new RawVector4(arr[2], arr[1], arr[0], arr[3]);
			}
			
			lock(m_context)
			{
				this.UpdateCpuWritableBuffer(m_bufferContourPaletteEntryColor, colors);
				m_context.VertexShader.SetConstantBuffer(6, m_bufferContourPaletteEntryColor);
				m_context.PixelShader.SetConstantBuffer(6, m_bufferContourPaletteEntryColor);
			}
		}
		
		/// <summary>
		/// Builds the clip-plane and per-object constant buffers on first use, fills them from the
		/// current fields and binds them. Both use Default usage and are written with
		/// UpdateSubresource rather than mapped.
		/// </summary>
		private void Update3DConstantBuffers(bool updateGS = false)
		{
			// The clip-plane buffer is created only when at least one plane is enabled.
			if(m_i3DClipPlaneMask != 0)
			{
				if(m_constantBufferClipPlanes == null) 
				{
					int bufferSize = SharpDX.Utilities.SizeOf<ClipPlanes_buffer>();
					IncSizeToMod16(ref bufferSize);	
					m_constantBufferClipPlanes = new Buffer(m_device, bufferSize, ResourceUsage.Default, BindFlags.ConstantBuffer, 
			                                                              SharpDX.Direct3D11.CpuAccessFlags.None, ResourceOptionFlags.None, bufferSize);
				}
			}

			if(m_constantBufferPerObject3D == null) 
			{
				int bufferSize = SharpDX.Utilities.SizeOf<ConstantBufferPer3DObject_buffer>();
				IncSizeToMod16(ref bufferSize);	
				m_constantBufferPerObject3D = new Buffer(m_device, bufferSize, ResourceUsage.Default, BindFlags.ConstantBuffer, 
			                                                              SharpDX.Direct3D11.CpuAccessFlags.None, ResourceOptionFlags.None, bufferSize);
			}
				
			if(m_i3DClipPlaneMask != 0)
			{
				var clipPlaneBuffer = new ClipPlanes_buffer();
				
				// Bit n of the mask enables plane n+1, so a mask of 5 copies CP1 and CP3. Planes
				// that are not enabled keep their default values in the new struct.
				if((m_i3DClipPlaneMask & 1) != 0) clipPlaneBuffer.CP1 = m_bufferClipPlanes.CP1;
				if((m_i3DClipPlaneMask & 2) != 0) clipPlaneBuffer.CP2 = m_bufferClipPlanes.CP2;
				if((m_i3DClipPlaneMask & 4) != 0) clipPlaneBuffer.CP3 = m_bufferClipPlanes.CP3;
				if((m_i3DClipPlaneMask & 8) != 0) clipPlaneBuffer.CP4 = m_bufferClipPlanes.CP4;
				if((m_i3DClipPlaneMask & 16) != 0) clipPlaneBuffer.CP5 = m_bufferClipPlanes.CP5;
				if((m_i3DClipPlaneMask & 32) != 0) clipPlaneBuffer.CP6 = m_bufferClipPlanes.CP6;

				m_bufferPerObject3D.ClipEnable = 1;
				// These minimums read CP1, CP5 and CP3 whatever the mask bits say, multiplying one
				// axis component by W.
				m_bufferPerObject3D.XMin = m_bufferClipPlanes.CP1.X * m_bufferClipPlanes.CP1.W;
				m_bufferPerObject3D.YMin = m_bufferClipPlanes.CP5.Y * m_bufferClipPlanes.CP5.W;
				m_bufferPerObject3D.ZMin = m_bufferClipPlanes.CP3.Z * m_bufferClipPlanes.CP3.W;
				
				m_context.UpdateSubresource(ref clipPlaneBuffer, m_constantBufferClipPlanes);
				m_context.PixelShader.SetConstantBuffer(11, m_constantBufferClipPlanes);
			}
			else
			{
				m_bufferPerObject3D.ClipEnable = 0;
				// Unbinding slot 11 clears any clip planes left from an earlier draw.
				m_context.PixelShader.SetConstantBuffer(11, null); 
			}
			
			m_bufferPerObject3D.WorldProjection = m_worldMatrix;
			
			if(m_bMaterialEnabled)
			{
				// The 0–255 byte channels are scaled to 0–1 floats. For example, 128 becomes about
				// 0.502.
				m_bufferPerObject3D.DiffuseColor = new RawColor4(m_materialLast.m_diffuseColor.R / 255.0f, m_materialLast.m_diffuseColor.G / 255.0f, m_materialLast.m_diffuseColor.B / 255.0f, m_materialLast.m_diffuseColor.A / 255.0f);
				m_bufferPerObject3D.SpecularColor = new RawColor4(m_materialLast.m_specularColor.R / 255.0f, m_materialLast.m_specularColor.G / 255.0f, m_materialLast.m_specularColor.B / 255.0f, m_materialLast.m_specularColor.A / 255.0f);
				m_bufferPerObject3D.EmissiveColor = new RawColor4(m_materialLast.m_emissiveColor.R / 255.0f, m_materialLast.m_emissiveColor.G / 255.0f, m_materialLast.m_emissiveColor.B / 255.0f, m_materialLast.m_emissiveColor.A / 255.0f);
			}
			else if(m_currentEffect == null)//Use default when there is no effect 
			{
				m_bufferPerObject3D.EmissiveColor = new RawColor4(0, 0, 0, 1.0f);
			}

			m_context.UpdateSubresource(ref m_bufferPerObject3D, m_constantBufferPerObject3D);
			m_context.VertexShader.SetConstantBuffer(4, m_constantBufferPerObject3D);
			m_context.PixelShader.SetConstantBuffer(4, m_constantBufferPerObject3D); 
			
			// The geometry shader gets the same buffer only when a particle geometry shader
			// exists.
			if(m_geometryShaderParticle != null)
			{
				m_context.GeometryShader.SetConstantBuffer(4, m_constantBufferPerObject3D);
			}
		}
		
		/// <summary>
		/// Rebuilds m_sampler, starting from the old sampler's description when there is one.
		/// Calling with false keeps the old filter, so it does not go back to point filtering once
		/// a sampler exists.
		/// </summary>
		private void CreateSampler(bool bUseAnisotropic)
		{
			SamplerStateDescription sampDesc = new SamplerStateDescription();
			
			if(m_sampler != null)
			{
				UpdateSamplerStateFromSampler(ref sampDesc);
				DisposeItem(ref m_sampler);
			}
			else
				sampDesc.Filter = Filter.MinMagMipPoint;

			// Zero is not a valid TextureAddressMode, because Wrap starts at 1. This replaces the
			// unset modes of a fresh description with Clamp.
			if(sampDesc.AddressU == 0) sampDesc.AddressU = TextureAddressMode.Clamp;
			if(sampDesc.AddressV == 0) sampDesc.AddressV = TextureAddressMode.Clamp;
			if(sampDesc.AddressW == 0) sampDesc.AddressW = TextureAddressMode.Clamp;
			
			if(bUseAnisotropic)
				sampDesc.Filter = Filter.Anisotropic;
			
			m_sampler = new SamplerState(m_device, sampDesc);
		}

		#region Render methods
		/// <summary>
		/// Draws from raw buffers with one reused DrawData11 marked PureBuffers. The vertex buffer
		/// may be passed as a BufferWrapper or a Buffer, but the index buffer must be a Buffer. The
		/// method returns false when either buffer is missing or disposed.
		/// </summary>
		public override bool DrawWithVertexAndIndexBufferData(object vb, object ib, int type, int vertexStrideSize)
		{
			
			Buffer vertexBuffer = vb as Buffer;
			Buffer indexBuffer = ib as Buffer;
			if (vb is BufferWrapper) vertexBuffer = (vb as BufferWrapper).Buffer;
			else if (vb is Buffer) vertexBuffer = vb as Buffer;
      
			if (vertexBuffer != null && indexBuffer != null && !vertexBuffer.IsDisposed && !indexBuffer.IsDisposed)
			{
				if(m_ddVertexAndIndexBuffer == null) 
				{
					m_ddVertexAndIndexBuffer = new DrawData11(this);
					m_ddVertexAndIndexBuffer.PureBuffers = true;
				}
				
              
				m_ddVertexAndIndexBuffer.VertexBuffer = (BufferWrapper)vertexBuffer;
				m_ddVertexAndIndexBuffer.IndexBuffer = indexBuffer;
				m_ddVertexAndIndexBuffer.IndexDataDirty = true;
				m_ddVertexAndIndexBuffer.VertexStride = vertexStrideSize;	

				// The last topology is cached so the input assembler is set only when it changes.
				// The type value is cast directly to the topology enum.
				if(m_lastPrimitiveTopology != (PrimitiveTopology)type)
				{
					m_context.InputAssembler.PrimitiveTopology = (SharpDX.Direct3D.PrimitiveTopology)type;
					m_lastPrimitiveTopology = (PrimitiveTopology)type;
				}
				
			 	// The stride picks the input layout: 20 for texture, 36 for 3D position with color
			 	// and texture, 12 for position with color, and 28 for 3D position with normal and
			 	// color. Any other stride keeps the layout from the previous call.
			 	if(vertexStrideSize	== 20)	m_ddVertexAndIndexBuffer.InputLayout = m_inputLayoutVSTexture;
				else if(vertexStrideSize == 36)	m_ddVertexAndIndexBuffer.InputLayout = m_inputLayoutVSPos3DColorTexture;
					else if(vertexStrideSize == 12) m_ddVertexAndIndexBuffer.InputLayout = m_inputLayoutVSPosColor;
						else if(vertexStrideSize == 28) m_ddVertexAndIndexBuffer.InputLayout = m_inputLayoutVSPos3DWithNormalColor;
							else if(vertexStrideSize == 12) m_ddVertexAndIndexBuffer.InputLayout = m_inputLayoutVSHairline;
				
				// The count assumes 32-bit indices, so a 600-byte index buffer gives 150 indices.
				m_ddVertexAndIndexBuffer.IndexCount = m_ddVertexAndIndexBuffer.IndexBuffer.Description.SizeInBytes / 4;//32 bit indices
				m_ddVertexAndIndexBuffer.VertexCount = 0;

				DrawWithDrawData(m_ddVertexAndIndexBuffer);
				// The references are cleared after the draw so the reused object does not hold the
				// caller's buffers between calls.
				m_ddVertexAndIndexBuffer.VertexBuffer = null;
				m_ddVertexAndIndexBuffer.IndexBuffer = null;
				return true;
			}
			else return false;
		}
		
		
		/// <summary>
		/// Picks the input layout from the draw data's vector source, derives the counts from the
		/// buffer sizes and draws. A source not listed keeps its current layout. The topology is
		/// not set here, so whatever is already current is used.
		/// </summary>
		public override bool DrawWithVertexAndIndexBufferData3D(DrawData drawData)
		{
			var dd = drawData as DrawData11;
			if (dd != null && dd.VertexBuffer != null && dd.IndexBuffer != null)
			{
				switch(dd.CurrentVectorSource)
				{
					case DrawData11.VectorSource.TV2: dd.InputLayout = m_inputLayoutVSTexture; break;
					case DrawData11.VectorSource.TV3: dd.InputLayout = m_inputLayoutVSPos3DColorTexture; break;
					case DrawData11.VectorSource.V2CI: dd.InputLayout = m_inputLayoutVSPosColor; break;
					case DrawData11.VectorSource.V2V: dd.InputLayout = m_inputLayoutVSPosValue; break;
					case DrawData11.VectorSource.V3CI: dd.InputLayout = m_inputLayoutPositionColor; break;
					case DrawData11.VectorSource.V3NCI: dd.InputLayout = m_inputLayoutVSPos3DWithNormalColor; break;
					case DrawData11.VectorSource.V3NV: dd.InputLayout = m_inputLayoutVSPos3DWithNormalValue; break;
					case DrawData11.VectorSource.V3V: dd.InputLayout = m_inputLayoutVSPos3DWithValue; break;
					case DrawData11.VectorSource.Hairline: dd.InputLayout = m_inputLayoutVSHairline; break;
				}
				dd.IndexCount = dd.IndexBuffer.Description.SizeInBytes / 4;
				// For example, a 2800-byte vertex buffer with a stride of 28 gives 100 vertices.
				dd.VertexCount = dd.VertexBuffer.Description.SizeInBytes / dd.VertexStride;
				DrawWithDrawData(dd);
				return true;
			}
			else return false;
		}
		
		/// <summary>
		/// Refreshes the draw data's vertex buffer through UpdateVertexBuffer and draws it. It
		/// returns false if the draw data is not a DrawData11.
		/// </summary>
		public override bool DrawWithVertexBufferData(object vertexBuffer, DrawData drawDataContainingType, int vertexStrideSize)
		{
			DrawData11 dxdd = drawDataContainingType as DrawData11;
			if(dxdd != null)
			{
				UpdateVertexBuffer(ref dxdd, false);
				DrawWithDrawData(dxdd);
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Creates a temporary DrawData11 for each call. The stride is 36 for textured triangle
		/// lists and 28 for everything else, and the topology is forced to TriangleList.
		/// </summary>
		public override bool DrawWithVertexBufferData3D(object vb, DrawDataType3D type)
		{
			var vertexBuffer = vb as Buffer;
			if (vertexBuffer != null && !vertexBuffer.IsDisposed)
			{
				//Uses strides same as in rendering engine
				DrawData11 dd = new DrawData11(this);
				dd.VertexBuffer = (BufferWrapper)vertexBuffer;
				int vertexStrideSize = 0;
				if(type == DrawDataType3D.TexturedTriangleListPrimitives)
				{
					vertexStrideSize = 36;
				}
				else 
				{
					vertexStrideSize = 28;
				}
				
				dd.VertexStride = vertexStrideSize;
				if(m_lastPrimitiveTopology != PrimitiveTopology.TriangleList)
				{
					m_context.InputAssembler.PrimitiveTopology = PrimitiveTopology.TriangleList;
					m_lastPrimitiveTopology = PrimitiveTopology.TriangleList;
				}
				
				// The input layout matches the vertex stride and is set on every new draw data.
				dd.InputLayout = vertexStrideSize == 36 ? m_inputLayoutVSPos3DColorTexture : m_inputLayoutVSPos3DWithNormalColor;
				
				//Same as for drawing data
				dd.VertexCount = dd.VertexBuffer.Description.SizeInBytes / vertexStrideSize;
				DrawWithDrawData(dd);
				// The caller's buffer is detached before the temporary draw data is disposed.
				dd.VertexBuffer = null;
				dd.DisposeNullSafe();				
				return true;
			}
			else
				return false;
		}
		#endregion

		
		/// <summary>
		/// Only updates the rasterizer description and raises m_bRasterizerStateChanged, leaving
		/// the state rebuild to whatever reads that flag. NeedsToBeSet forces the update even when
		/// the requested state already matches.
		/// </summary>
		public override void EnableAntiAlias(bool enable)
		{
			bool oldState = m_AntiAliasState == AntialiasState.Enabled;
			//Change only if enabled is not already on the state
			if(enable != oldState ||
				 (m_AntiAliasState == AntialiasState.NeedsToBeSet))
			{
				m_bRasterizerStateChanged = true;
				m_AntiAliasState = enable ? AntialiasState.Enabled : AntialiasState.Disabled;
				// m_bQLAA chooses the method. When it is off, line antialiasing is used; when it
				// is on, multisampling is used, but only with a factor above 1. Enabling with
				// m_bQLAA set and a factor of 4 gives multisample on and line AA off.
				m_rsDesc.IsAntialiasedLineEnabled = enable && !m_bQLAA;
				m_rsDesc.IsMultisampleEnabled = enable && m_bQLAA && m_uiAntiAliasFactor > 1;
			}
		}

		public override void EnableAuxDepthStencilSurface()
		{
		}
		public override void EndDraw()
		{
		}
		
		public override EnumEndDrawingFrameResult EndDrawingFrame(bool skipPresent, bool errorState = false)
		{
			// In the non-WPF case the finished render view is copied into the aux surface, or into
			// the save surface when no aux surface is in use.
			if (!m_bIsWPFControl)
			{
				if(m_bUseAuxSurface)
				{
					m_context.CopySubresourceRegion(m_renderViewAux.Resource, 0, null,
                                                    m_renderView.Resource, 0);
				}
				else if(m_bUseSaveSurface)
				{
					m_context.CopySubresourceRegion(m_renderViewSave.Resource, 0, null,
                                                    m_renderView.Resource, 0);
				}
			}
			
			Result resDevLost = new Result(0);
			
			//Do final result call
			try{
				//The DevRemoved Reason causes an exception in many cases. The standard behaviour of the result
				//must be discovered from the Present call. From then on, the Device.DeviceRemovedReason can be used
				//to avoid exceptions.
				if(!skipPresent && !errorState && !m_bHeadless)
				{
					if (m_swapChain != null)
					{
						// A sync interval of 1 waits for vertical blank, and 0 presents
						// immediately.
						if (m_bVSync)
							m_swapChain.Present(1, PresentFlags.None);
						else
							m_swapChain.Present(0, PresentFlags.None);
					}
				}
				else if (skipPresent && !m_bIsWPFControl)
				{
					m_context.Flush(); // Threading issue: IntelliTrace ghost command buffer data.
				}
				
				//This doesn't throw exception
				if(m_device.DeviceRemovedReason.Failure)
				{
					//Reset fps tracker
					m_fpsTracker.FrameFinish();
					
					//Do memory cleanup
					m_Buffers?.CleanupUnnecessaryBuffers();
					// A removed device returns here, before the frame counters advance and before
					// MarkFrameEnd is called.
					return ParseDeviceError(m_device.DeviceRemovedReason);
				}
			}
			catch (SharpDX.SharpDXException e)
			{
				// A failed Present is recorded as a result code and parsed at the end like any
				// other result, and the failed-frame count goes up.
				resDevLost = e.ResultCode;
				m_lFrameCountFailed++;
			}
			
			m_Buffers?.MarkFrameEnd(m_uiFrameCount);
			
			m_uiFrameCount++;
			m_lFrameCountForTextCleanup++;
			
			// Text buffers are cleaned once the counter passes the lifetime. With a lifetime of
			// 100, that happens when the counter reaches 101, and the counter then resets to 0.
			if(m_TextCacheLifetime < m_lFrameCountForTextCleanup)
			{
				m_lFrameCountForTextCleanup = 0;
				CleanupTextBuffers(false);
			}
			
			m_TextureUVContainer.m_uiFrame = m_uiFrameCount;
						
			//Kept for backward compatibility
			m_FpsCounter.AddFrame();

			m_fpsTracker.FrameFinish();
			//Do memory cleanup
			m_Buffers?.CleanupUnnecessaryBuffers();
			return ParseDeviceError(resDevLost);
		}
		
		/// <summary>
		/// Maps a DXGI result to a frame outcome. Only DeviceRemoved becomes DeviceLost.
		/// DeviceHung, InvalidCall and every other failure become OtherError.
		/// </summary>
		private static EnumEndDrawingFrameResult ParseDeviceError(Result resDevLost)
		{
			if(resDevLost.Success)
			{
				return EnumEndDrawingFrameResult.OK;
			}
			else if(resDevLost == SharpDX.DXGI.ResultCode.DeviceHung || resDevLost == SharpDX.DXGI.ResultCode.InvalidCall)
			{
				return EnumEndDrawingFrameResult.OtherError;
			}
			else if(resDevLost == SharpDX.DXGI.ResultCode.DeviceRemoved)
			{
				return EnumEndDrawingFrameResult.DeviceLost;
			}
			else
			{
				return EnumEndDrawingFrameResult.OtherError;
			}
		}
    		
		/// <summary>
		/// True once a writable bitmap exists.
		/// </summary>
		public override Boolean HasRenderedImage
		{
			get
			{
				return (m_writableBitmap != null);
			}
		}
		
		#region DXGI - D3D9 surface conversions
		/// <summary>
		/// Returns the Direct3D 9 format matching a DXGI format, or Unknown when there is no
		/// mapping. Both BGRA and RGBA 8-bit formats map to A8R8G8B8, and both R8 formats map to
		/// L8.
		/// </summary>
		public SharpDX.Direct3D9.Format ToD3D9(SharpDX.DXGI.Format dxgiformat)
		{
			switch (dxgiformat)
			{
				case SharpDX.DXGI.Format.R10G10B10A2_UNorm: return SharpDX.Direct3D9.Format.A2B10G10R10;
				case SharpDX.DXGI.Format.B8G8R8A8_UNorm: return SharpDX.Direct3D9.Format.A8R8G8B8;
				case SharpDX.DXGI.Format.R16G16B16A16_Float: return SharpDX.Direct3D9.Format.A16B16G16R16F;
				case SharpDX.DXGI.Format.R32G32B32A32_Float: return SharpDX.Direct3D9.Format.A32B32G32R32F;
				case SharpDX.DXGI.Format.R16G16B16A16_UNorm: return SharpDX.Direct3D9.Format.A16B16G16R16;
				case SharpDX.DXGI.Format.R32G32_Float: return SharpDX.Direct3D9.Format.G32R32F;
				case SharpDX.DXGI.Format.R8G8B8A8_UNorm: return SharpDX.Direct3D9.Format.A8R8G8B8;
				case SharpDX.DXGI.Format.R16G16_UNorm: return SharpDX.Direct3D9.Format.G16R16;
				case SharpDX.DXGI.Format.R16G16_Float: return SharpDX.Direct3D9.Format.G16R16F;
				case SharpDX.DXGI.Format.R32_Float: return SharpDX.Direct3D9.Format.R32F;
				case SharpDX.DXGI.Format.R16_Float: return SharpDX.Direct3D9.Format.R16F;
				case SharpDX.DXGI.Format.A8_UNorm: return SharpDX.Direct3D9.Format.A8;
				case SharpDX.DXGI.Format.R8_UNorm: return SharpDX.Direct3D9.Format.L8;
				case SharpDX.DXGI.Format.R8_UInt: return SharpDX.Direct3D9.Format.L8;
				case SharpDX.DXGI.Format.BC1_UNorm: return SharpDX.Direct3D9.Format.Dxt1;
				case SharpDX.DXGI.Format.BC2_UNorm: return SharpDX.Direct3D9.Format.Dxt3;
				case SharpDX.DXGI.Format.BC3_UNorm: return SharpDX.Direct3D9.Format.Dxt5;
				default: return SharpDX.Direct3D9.Format.Unknown;
			}
		}
		#endregion		

		#region Events and Callbacks.
		/// <summary>
		/// Points the WPF D3DImage at the shared D3D9 surface between Lock and Unlock, then marks
		/// the dirty rectangle. A missing or disposed surface sets the back buffer to IntPtr.Zero.
		/// The base handler runs after the image has been updated.
		/// </summary>
		protected override void OnWpfImageChange()
		{
			if(m_d3dImageWPF != null)
			{
				m_d3dImageWPF.Lock();
				// Exit crash in OnWpfImageChanged: server execution failed!
				if(m_surfaceD9Wpf != null && !m_surfaceD9Wpf.IsDisposed)
				{
					m_d3dImageWPF.SetBackBuffer(System.Windows.Interop.D3DResourceType.IDirect3DSurface9, m_surfaceD9Wpf.NativePointer);
					m_d3dImageWPF.AddDirtyRect(m_rectDirtyWPF);
				}
				else
				{
					m_d3dImageWPF.SetBackBuffer(System.Windows.Interop.D3DResourceType.IDirect3DSurface9, IntPtr.Zero);
				}

				m_d3dImageWPF.Unlock();
			}
			
			base.OnWpfImageChange();			
		}
		#endregion
	}
}

/*
 * Uploads per-draw shader constants, issues draw calls and finishes frames for the Direct3D 11
 * renderer, as one part of a partial class. The palette methods fill constant buffer slots 5 and 6
 * and store the entry count in the per-object struct, but that struct reaches the GPU only when
 * Update3DConstantBuffers uploads it to slot 4, next to the clip planes in slot 11. The draw
 * methods resolve vertex and index buffers, pick an input layout from a stride or a vector source,
 * compute counts from buffer sizes and hand off to DrawWithDrawData. EndDrawingFrame copies the
 * render target to a side surface, presents or flushes, checks for device removal, advances frame
 * counters and maps the outcome through ParseDeviceError; OnWpfImageChange rebinds the Direct3D 9
 * surface shown by the WPF image.
 */
#region Using directives

using ElvaRo.Common;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.Shaders11;
using System;
using System.Windows.Interop;
using SharpDX;
using SharpDX.DXGI;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using SharpDX.Mathematics.Interop;
using Color4 = SharpDX.Color4;
using Buffer = SharpDX.Direct3D11.Buffer;

#endregion

namespace ElvaRo.RenderingEngine11
{
    internal partial class RenderingEngine11 : RenderingEngineBase, IDebugRE
    {
        public override void UpdatePaletteBuffers(float[] values, int[] color)
        {
            // Each end value takes a whole 16-byte RawVector4 and fills only X, so element i of
            // the shader-side array lines up with values[i] at a 16-byte stride.
            RawVector4[] values2 = new RawVector4[values.Length];
            for (int i = 0; i < values.Length; i++)
            {
                values2[i].X = values[i];
            }

            // Bytes needed are 16 per entry, passed through IncSizeToMod16 as the struct sizes
            // below are; for example, 5 entries need 80 bytes.
            int length = 16 * values.Length;
            IncSizeToMod16(ref length);
            // The buffer is recreated only when it is missing or too small, so a buffer sized
            // earlier for 10 entries (160 bytes) is reused for the 5-entry case.
            if (m_bufferContourPaletteEntryEndValue == null
                || m_bufferContourPaletteEntryEndValue.Description.SizeInBytes < length)
            {
                DisposeItem(ref m_bufferContourPaletteEntryEndValue);
                m_bufferContourPaletteEntryEndValue = new Buffer(this.m_device,
                        length,
                        ResourceUsage.Dynamic,
                        BindFlags.ConstantBuffer,
                        CpuAccessFlags.Write,
                        ResourceOptionFlags.None, length);
            }
            // Colours are uploaded before the count and the end values, into their own buffer on
            // slot 6.
            UpdateContourPalette(color);

            // The count follows the palette just uploaded, so after a shorter palette the shader
            // only reads the new entries.
            if (values.Length != currentContourPaletteEntryCount)
            {
                currentContourPaletteEntryCount = values.Length;
            }
            // This only changes the CPU-side struct; the count reaches the shader when
            // Update3DConstantBuffers next uploads m_bufferPerObject3D.
            m_bufferPerObject3D.ContourPaletteEntryCount = currentContourPaletteEntryCount;
            // Uploads and bindings go inside a lock on m_context, so they do not interleave with
            // other code that locks the same context.
            lock (m_context)
            {
                this.UpdateCpuWritableBuffer(m_bufferContourPaletteEntryEndValue, values2);
                m_context.VertexShader.SetConstantBuffer(5, m_bufferContourPaletteEntryEndValue);
                m_context.PixelShader.SetConstantBuffer(5, m_bufferContourPaletteEntryEndValue);
            }
        }

        private void UpdateContourPalette(int[] color)
        {
            // The size here is 16 bytes per colour and is not passed through IncSizeToMod16; a
            // larger existing buffer is kept, as for the end values.
            int length = 16 * color.Length;
            if (m_bufferContourPaletteEntryColor == null
                || m_bufferContourPaletteEntryColor.Description.SizeInBytes < length)
            {
                DisposeItem(ref m_bufferContourPaletteEntryColor);
                m_bufferContourPaletteEntryColor = new Buffer(this.m_device,
                        length,
                        ResourceUsage.Dynamic,
                        BindFlags.ConstantBuffer,
                        CpuAccessFlags.Write,
                        ResourceOptionFlags.None, length);
            }

            RawVector4[] color2 = new RawVector4[color.Length];
            for (int i = 0; i < color.Length; i++)
            {
                // The packed int is unpacked into four float components, and the first and third
                // are swapped while the second and the alpha stay put: unpacked (0.2, 0.4, 0.6,
                // 1.0) is stored as (0.6, 0.4, 0.2, 1.0).
                float[] f4 = new Color4(color[i]).ToArray();
                color2[i] = new RawVector4(f4[2], f4[1], f4[0], f4[3]);
            }
            lock (m_context)
            {
                this.UpdateCpuWritableBuffer(m_bufferContourPaletteEntryColor, color2);
                m_context.VertexShader.SetConstantBuffer(6, m_bufferContourPaletteEntryColor);
                m_context.PixelShader.SetConstantBuffer(6, m_bufferContourPaletteEntryColor);
            }
        }

        /// <summary>
        /// Update Direct3D using per-object constant buffers.
        /// </summary>
        private void Update3DConstantBuffers(bool updateGS = false)
        {
            // The clip-plane buffer is created the first time any plane bit is set and is kept
            // after that, even once the mask returns to zero.
            if (m_i3DClipPlaneMask != 0 && m_constantBufferClipPlanes == null)
            {
                int iSize;
                iSize = SharpDX.Utilities.SizeOf<ElvaRo.RenderingEngine11.ClipPlanes_buffer>();
                IncSizeToMod16(ref iSize);

                m_constantBufferClipPlanes = new Buffer(m_device, iSize,
                        ResourceUsage.Default, BindFlags.ConstantBuffer, 0, ResourceOptionFlags.None, iSize);
            }

            if (m_constantBufferPerObject3D == null)
            {
                int iSize_perObject3D = SharpDX.Utilities.SizeOf<ConstantBufferPer3DObject_buffer>();
                IncSizeToMod16(ref iSize_perObject3D);
                this.m_constantBufferPerObject3D = new Buffer(this.m_device, iSize_perObject3D,
                        ResourceUsage.Default, BindFlags.ConstantBuffer, CpuAccessFlags.None, ResourceOptionFlags.None, iSize_perObject3D);
            }



            // Each of the six mask bits (1 through 32) copies one stored plane into a fresh
            // struct; planes whose bit is clear stay zero in the uploaded buffer.
            if (m_i3DClipPlaneMask != 0)
            {
                // Update the per-object constant
                ClipPlanes_buffer clipPlanes; clipPlanes = new ClipPlanes_buffer();
                if ((m_i3DClipPlaneMask & 1) != 0)
                    clipPlanes.CP1 = m_bufferClipPlanes.CP1;
                if ((m_i3DClipPlaneMask & 2) != 0)
                    clipPlanes.CP2 = m_bufferClipPlanes.CP2;
                if ((m_i3DClipPlaneMask & 4) != 0)
                    clipPlanes.CP3 = m_bufferClipPlanes.CP3;
                if ((m_i3DClipPlaneMask & 8) != 0)
                    clipPlanes.CP4 = m_bufferClipPlanes.CP4;
                if ((m_i3DClipPlaneMask & 16) != 0)
                    clipPlanes.CP5 = m_bufferClipPlanes.CP5;
                if ((m_i3DClipPlaneMask & 32) != 0)
                    clipPlanes.CP6 = m_bufferClipPlanes.CP6;
                m_bufferPerObject3D.ClipEnable = 1;
                // The minimum bounds are read from planes 1, 5 and 3 whatever their mask bits are;
                // for example, CP1 = (1, 0, 0, -2) gives XMin = -2.
                m_bufferPerObject3D.XMin = m_bufferClipPlanes.CP1.X * m_bufferClipPlanes.CP1.W;
                m_bufferPerObject3D.YMin = m_bufferClipPlanes.CP5.Y * m_bufferClipPlanes.CP5.W;
                m_bufferPerObject3D.ZMin = m_bufferClipPlanes.CP3.Z * m_bufferClipPlanes.CP3.W;
                m_context.UpdateSubresource(ref clipPlanes, m_constantBufferClipPlanes);
                m_context.PixelShader.SetConstantBuffer(11, m_constantBufferClipPlanes);
            }
            else
            {
                // With no active planes the shader flag is cleared and slot 11 is unbound, so the
                // pixel shader does not read planes left over from an earlier draw.
                m_bufferPerObject3D.ClipEnable = 0;
                m_context.PixelShader.SetConstantBuffer(11, null);
            }

            m_bufferPerObject3D.WorldProjection = m_worldMatrix;

            // Material colours are stored as bytes and scaled to 0..1 for the shader, so a red of
            // 128 becomes about 0.502.
            if (m_bMaterialEnabled)
            {
                m_bufferPerObject3D.DiffuseColor = new RawColor4(
                    (float)m_materialLast.m_diffuseColor.R / 255f,
                    (float)m_materialLast.m_diffuseColor.G / 255f,
                    (float)m_materialLast.m_diffuseColor.B / 255f,
                    (float)m_materialLast.m_diffuseColor.A / 255f);
                m_bufferPerObject3D.SpecularColor = new RawColor4(
                    (float)m_materialLast.m_specularColor.R / 255f,
                    (float)m_materialLast.m_specularColor.G / 255f,
                    (float)m_materialLast.m_specularColor.B / 255f,
                    (float)m_materialLast.m_specularColor.A / 255f);
                m_bufferPerObject3D.EmissiveColor = new RawColor4(
                    (float)m_materialLast.m_emissiveColor.R / 255f,
                    (float)m_materialLast.m_emissiveColor.G / 255f,
                    (float)m_materialLast.m_emissiveColor.B / 255f,
                    (float)m_materialLast.m_emissiveColor.A / 255f);
            }
            else
            {
                // With no material and no current effect, emissive is forced to opaque black; when
                // an effect is set, the previous emissive value is left as it was.
                if (m_currentEffect == null)
                    m_bufferPerObject3D.EmissiveColor = new RawColor4(0f,
                    0f,
                    0f,
                    1f);
            }

            // The whole struct goes up in one call, including the palette count written by
            // UpdatePaletteBuffers and the clip flags set above.
            m_context.UpdateSubresource(ref m_bufferPerObject3D, m_constantBufferPerObject3D);

            m_context.VertexShader.SetConstantBuffer(4, m_constantBufferPerObject3D);
            m_context.PixelShader.SetConstantBuffer(4, m_constantBufferPerObject3D);
            // Slot 4 is bound to the geometry stage only when a particle geometry shader exists.
            if (m_geometryShaderParticle != null)
                m_context.GeometryShader.SetConstantBuffer(4, m_constantBufferPerObject3D);
        }

        /// <summary>
        /// Create a sampler using the current sampling mode.
        /// </summary>
        private void CreateSampler(bool bUseAnisotropic)
        {
            SamplerStateDescription samplerDesc = new SamplerStateDescription();

            // An existing sampler is first read back into the description and then disposed, so
            // the rebuilt sampler keeps its filter and address modes; a first-time sampler starts
            // with point filtering.
            if (m_sampler != null)
            {
                UpdateSamplerStateFromSampler(ref samplerDesc);
                DisposeItem(ref m_sampler);
            }
            else
                samplerDesc.Filter = Filter.MinMagMipPoint;

            // Zero is not a valid TextureAddressMode value (Wrap is 1), so any axis left unset
            // defaults to Clamp.
            if (samplerDesc.AddressU == 0)
                samplerDesc.AddressU = TextureAddressMode.Clamp;
            if (samplerDesc.AddressV == 0)
                samplerDesc.AddressV = TextureAddressMode.Clamp;
            if (samplerDesc.AddressW == 0)
                samplerDesc.AddressW = TextureAddressMode.Clamp;

            // Anisotropic overrides the filter; a false flag leaves whatever filter was copied or
            // defaulted above.
            if (bUseAnisotropic)
                samplerDesc.Filter = Filter.Anisotropic;
            m_sampler = new SamplerState(m_device, samplerDesc);
        }

        public override bool DrawWithVertexAndIndexBufferData(object vb, object ib, int type, int vertexStrideSize)
        {
            SharpDX.Direct3D11.Buffer vertexBuffer;
            // A plain Buffer is taken as is, and a BufferWrapper is unwrapped to its inner Buffer;
            // the index buffer must be a plain Buffer.
            vertexBuffer = vb as SharpDX.Direct3D11.Buffer;
            SharpDX.Direct3D11.Buffer indexBuffer;
            indexBuffer = ib as SharpDX.Direct3D11.Buffer;
            if (vb is BufferWrapper)
                vertexBuffer = (vb as BufferWrapper).Buffer;
            else if (vb is SharpDX.Direct3D11.Buffer)
                vertexBuffer = vb as SharpDX.Direct3D11.Buffer;
            // Missing or disposed buffers make the method return false without drawing or changing
            // any state.
            if (vertexBuffer != null && indexBuffer != null && !vertexBuffer.IsDisposed && !indexBuffer.IsDisposed)
            {
                // One DrawData11 marked PureBuffers is reused for every call through this method
                // instead of being allocated per draw.
                if (m_ddVertexAndIndexBuffer == null)
                {
                    m_ddVertexAndIndexBuffer = new DrawData11(this);
                    m_ddVertexAndIndexBuffer.PureBuffers = true;
                }
                m_ddVertexAndIndexBuffer.VertexBuffer = (BufferWrapper)vertexBuffer;
                m_ddVertexAndIndexBuffer.IndexBuffer = indexBuffer;

                m_ddVertexAndIndexBuffer.VertexStride = vertexStrideSize;
                // The int type is cast straight to PrimitiveTopology, and the context is only
                // touched when it differs from the cached topology, to avoid redundant state
                // changes.
                if (m_lastPrimitiveTopology != (PrimitiveTopology)type)
                {
                    m_context.InputAssembler.PrimitiveTopology = (SharpDX.Direct3D.PrimitiveTopology)type;
                    m_lastPrimitiveTopology = (SharpDX.Direct3D.PrimitiveTopology)type;
                }

                // The vertex stride selects the input layout: 24, 36, 12 and 28 bytes each map to
                // one layout, and any other stride keeps the layout left from the previous call.
                if (vertexStrideSize == 24)
                {
                    m_ddVertexAndIndexBuffer.InputLayout = m_inputLayoutVSTexture;
                }
                else if (vertexStrideSize == 36)
                {
                    m_ddVertexAndIndexBuffer.InputLayout = m_inputLayoutVSPos3DColorTexture;
                }
                else if (vertexStrideSize == 12)
                {
                    m_ddVertexAndIndexBuffer.InputLayout = m_inputLayoutVSPosColor;
                }
                else if (vertexStrideSize == 28)
                {
                    m_ddVertexAndIndexBuffer.InputLayout = m_inputLayoutVSPos3DWithNormalColor;
                }
                // Indices are counted as 4 bytes each, so a 1200-byte index buffer gives 300
                // indices; the vertex count is left at 0.
                m_ddVertexAndIndexBuffer.IndexCount = m_ddVertexAndIndexBuffer.IndexBuffer.Description.SizeInBytes / 4;
                m_ddVertexAndIndexBuffer.VertexCount = 0;
                DrawWithDrawData(m_ddVertexAndIndexBuffer);
                // Both references are cleared after drawing so the shared draw data does not keep
                // the caller's buffers between calls.
                m_ddVertexAndIndexBuffer.VertexBuffer = null;
                m_ddVertexAndIndexBuffer.IndexBuffer = null;
                return true;
            }
            return false;
        }

        public override bool DrawWithVertexAndIndexBufferData3D(RenderingEngine.DrawData drawData)
        {
            DrawData11 drawData11 = drawData as DrawData11;
            if (drawData11 != null && drawData11.VertexBuffer != null && (drawData11.IndexBuffer != null))
            {
                // The vector source picks the input layout; an unlisted source keeps whatever
                // layout the draw data already has.
                switch (drawData11.CurrentVectorSource)
                {
                    case DrawData11.VectorSource.TV2:
                        drawData11.InputLayout = this.m_inputLayoutVSTexture;
                        break;
                    case DrawData11.VectorSource.TV3:
                        drawData11.InputLayout = this.m_inputLayoutVSPos3DColorTexture;
                        break;
                    case DrawData11.VectorSource.V2CI:
                        drawData11.InputLayout = this.m_inputLayoutVSPosColor;
                        break;
                    case DrawData11.VectorSource.V2V:
                        drawData11.InputLayout = this.m_inputLayoutVSPosValue;
                        break;
                    case DrawData11.VectorSource.V3CI:
                        drawData11.InputLayout = this.m_inputLayoutPositionColor;
                        break;
                    case DrawData11.VectorSource.V3NCI:
                        drawData11.InputLayout = this.m_inputLayoutVSPos3DWithNormalColor;
                        break;
                    case DrawData11.VectorSource.V3NV:
                        drawData11.InputLayout = this.m_inputLayoutVSPos3DWithNormalValue;
                        break;
                    case DrawData11.VectorSource.V3V:
                        drawData11.InputLayout = this.m_inputLayoutVSPos3DWithValue;
                        break;
                    case DrawData11.VectorSource.Hairline:
                        drawData11.InputLayout = this.m_inputLayoutVSHairline;
                        break;
                    default:
                        break;
                }
                // Both counts come from buffer sizes: 4-byte indices, and vertices as bytes
                // divided by VertexStride, so 2800 bytes at stride 28 gives 100 vertices.
                drawData11.IndexCount = drawData11.IndexBuffer.Description.SizeInBytes / 4;
                drawData11.VertexCount = drawData11.VertexBuffer.Description.SizeInBytes / drawData11.VertexStride;
                DrawWithDrawData(drawData11);
                return true;
            }
            return false;
        }

        public override bool DrawWithVertexBufferData(object vertexBuffer, RenderingEngine.DrawData drawDataContainingType, int vertexStrideSize)
        {
            DrawData11 drawData11 = drawDataContainingType as DrawData11;
            if (drawData11 != null)
            {
                // UpdateVertexBuffer takes the draw data by reference, and the reference it leaves
                // is the one that is drawn.
                UpdateVertexBuffer(ref drawData11, false);
                DrawWithDrawData(drawData11);
                return true;
            }
            return false;
        }

        public override bool DrawWithVertexBufferData3D(object vb, DrawDataType3D type)
        {

            SharpDX.Direct3D11.Buffer vertexBuffer;
            vertexBuffer = vb as SharpDX.Direct3D11.Buffer;
            if (vertexBuffer != null && !vertexBuffer.IsDisposed)
            {
                // A new DrawData11 is built for each call and disposed at the end, unlike the
                // shared one used for indexed 2D draws.
                DrawData11 drawData11 = new DrawData11(this);
                drawData11.VertexBuffer = (BufferWrapper)vertexBuffer;

                int vertexStrideSize = 0;
                // Textured triangle lists use a 36-byte vertex and every other type uses 28 bytes,
                // which also selects the layout below.
                if (type == DrawDataType3D.TexturedTriangleListPrimitives)
                    vertexStrideSize = 36;
                else
                    vertexStrideSize = 28;

                drawData11.VertexStride = (int)vertexStrideSize;
                // Only triangle lists are drawn here, and the topology is set only when the cached
                // value differs.
                if (m_lastPrimitiveTopology != PrimitiveTopology.TriangleList)
                {
                    m_context.InputAssembler.PrimitiveTopology = PrimitiveTopology.TriangleList;
                    m_lastPrimitiveTopology = PrimitiveTopology.TriangleList;
                }
                // The input layout is chosen to match the vertex stride and is set on every new
                // draw data.
                drawData11.InputLayout = vertexStrideSize == 36
                    ? this.m_inputLayoutVSPos3DColorTexture
                    : this.m_inputLayoutVSPos3DWithNormalColor;
                // For example, 3600 bytes at stride 36 gives 100 vertices.
                drawData11.VertexCount = drawData11.VertexBuffer.Description.SizeInBytes / (int)vertexStrideSize;
                DrawWithDrawData(drawData11);
                // The buffer reference is cleared before disposal, so the draw data no longer
                // holds the caller's buffer when it is disposed.
                drawData11.VertexBuffer = null;
                drawData11.DisposeNullSafe();
                return true;
            }

            return false;

        }

        public override void EnableAntiAlias(bool enable)
        {
            bool isTurnedOn = (m_AntiAliasState == AntialiasState.Enabled) ? true : false;

            // Work is done only when the requested state changes or has never been set, and the
            // rasterizer description is flagged so it is rebuilt.
            if (enable != isTurnedOn || m_AntiAliasState == AntialiasState.NotSet)
            {
                this.m_bRasterizerStateChanged = true;
                m_AntiAliasState = (enable == true) ? AntialiasState.Enabled : AntialiasState.Disabled;
                // Line antialiasing and multisampling are exclusive: with QLAA on, factor 4 and
                // enable true, multisampling is on and antialiased lines are off; with QLAA off
                // only line antialiasing is used.
                m_rsDesc.IsAntialiasedLineEnabled = enable && !m_bQLAA;
                m_rsDesc.IsMultisampleEnabled = m_uiAntiAliasFactor > 1 && enable && m_bQLAA;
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
            // Outside a WPF control the finished render target is copied into the auxiliary
            // surface, or into the save surface when the auxiliary one is not in use.
            if (!m_bIsWPFControl)
            {
                if (m_bUseAuxSurface)
                {
                    m_context.CopySubresourceRegion(m_renderViewAux.Resource, 0, null, m_renderView.Resource,
                                                                       0);
                }
                else if (m_bUseSaveSurface)
                {
                    m_context.CopySubresourceRegion(m_renderViewSave.Resource, 0, null, m_renderView.Resource,
                                                                       0);
                }
            }

            //Here we go for swapping the buffer and getting the output on screen
            SharpDX.Result result = new SharpDX.Result();
            // result keeps its default code 0, which counts as success, unless an exception below
            // replaces it.
            try
            {
                if (skipPresent == false && errorState == false && !m_bHeadless) //Successful presenting is the last insurance of success
                {
                    if (m_swapChain != null)
                    {
                        // With VSync a sync interval of 1 waits for one vertical blank; 0 presents
                        // at once.
                        if (m_bVSync)
                            m_swapChain.Present(1, PresentFlags.None);
                        else
                            m_swapChain.Present(0, PresentFlags.None);
                    }
                }
                else if (skipPresent && !m_bIsWPFControl)
                {
                    // When presenting is skipped outside WPF, queued commands are still flushed to
                    // the GPU.
                    m_context.Flush();
                }

                // Device removal is checked after presenting; on failure the method returns early,
                // skipping the frame counters, the buffer frame marking and the text cleanup
                // below.
                Result resDevLost = m_device.DeviceRemovedReason;
                if (resDevLost.Failure)
                {
                    System.Diagnostics.Debug.WriteLine("DX11 Device was lost at present stage with code: " + resDevLost.Code.ToString());
                    m_fpsTracker.FrameFinish();

                    if (m_Buffers != null)
                        m_Buffers.CleanupUnnecessaryBuffers();
                    return ParseDeviceError(m_device.DeviceRemovedReason);
                }
            }
            catch (SharpDXException e)
            {
                // A SharpDX exception is not rethrown; its code is kept for ParseDeviceError and
                // the failed-frame count is raised.
                result = e.ResultCode;
                m_lFrameCountFailed++;
            }

            if (m_Buffers != null)
            {
                // Buffers are marked with the count of the frame just ended, before the counter is
                // advanced.
                m_Buffers.MarkFrameEnd(m_uiFrameCount);
            }

            m_uiFrameCount++;
            m_lFrameCountForTextCleanup++;

            // Text buffers are cleared once the counter passes the lifetime; with a lifetime of
            // 100 this happens on the 101st frame and the counter restarts at 0.
            if (m_TextCacheLifetime < m_lFrameCountForTextCleanup)
            {
                m_lFrameCountForTextCleanup = 0;
                this.CleanupTextBuffers(false);
            }

            m_TextureUVContainer.m_uiFrame = this.m_uiFrameCount;
            m_FpsCounter.AddFrame();
            m_fpsTracker.FrameFinish();

            if (m_Buffers != null)
                m_Buffers.CleanupUnnecessaryBuffers();

            return ParseDeviceError(result);
        }


        /// <summary>
        /// Only DeviceRemoved maps to DeviceLost; DeviceHung, InvalidCall and every other failure
        /// code map to OtherError, and any success code maps to OK.
        /// </summary>
        private static EnumEndDrawingFrameResult ParseDeviceError(SharpDX.Result resDevLost)
        {
            if (resDevLost.Success)
                return EnumEndDrawingFrameResult.OK;
            else
                if (resDevLost == SharpDX.DXGI.ResultCode.DeviceHung || resDevLost == SharpDX.DXGI.ResultCode.InvalidCall)
                {
                    return EnumEndDrawingFrameResult.OtherError;
                }
                else if (resDevLost == SharpDX.DXGI.ResultCode.DeviceRemoved)
                {
                    return EnumEndDrawingFrameResult.DeviceLost;
                }
                else
                {
                    return EnumEndDrawingFrameResult.OtherError;
                }
        }

        public override bool HasRenderedImage
        {
            // True once a writable bitmap exists, whether or not anything has been drawn into it
            // yet.
            get { return m_writableBitmap != null; }
        }


        /// <summary>
        /// Maps a DXGI format to its Direct3D 9 counterpart; both RGBA and BGRA 8-bit map to
        /// A8R8G8B8, both 8-bit red formats map to L8, BC1 to BC3 map to DXT1, DXT3 and DXT5, and
        /// anything unlisted gives Unknown.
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
            }
            return SharpDX.Direct3D9.Format.Unknown;
        }

        protected override void OnWpfImageChange()
        {
            if (m_d3dImageWPF != null)
            {
                // The D3DImage must be locked while its back buffer is changed and its dirty
                // region is marked, and it is unlocked before the base handler runs.
                m_d3dImageWPF.Lock();

                if (m_surfaceD9Wpf != null && !m_surfaceD9Wpf.IsDisposed)
                {

                    // A live Direct3D 9 surface is attached through its native pointer and the
                    // stored rectangle is marked dirty so WPF redraws it; otherwise a zero pointer
                    // detaches the back buffer.
                    m_d3dImageWPF.SetBackBuffer(D3DResourceType.IDirect3DSurface9, m_surfaceD9Wpf.NativePointer);
                    m_d3dImageWPF.AddDirtyRect(m_rectDirtyWPF);
                }
                else
                    m_d3dImageWPF.SetBackBuffer(D3DResourceType.IDirect3DSurface9, IntPtr.Zero);

                m_d3dImageWPF.Unlock();
            }
            
            base.OnWpfImageChange();
        }
    }
}

/*
 * Drives the Direct3D 11 side of the chart rendering engine: it uploads shader constants, sets up
 * sampler and rasterizer state, issues indexed draws, presents frames and hands finished frames to
 * WPF. Each draw entry point fills a DrawState with a vertex buffer, an index buffer, a stride and
 * a hull constant buffer, then passes it to RenderingEngine_DB_RenderIndexedVertices.
 * PresentBackBuffer ends each frame: it presents or flushes, advances the frame counters and
 * restarts Direct3D when the device fails. PrepareForeignFrame_gpu then resolves the chosen source
 * texture to a single-sampled copy. It shows that copy either through a Direct3D 9 surface opened
 * on a shared handle inside a D3DImage, or by reading it back through a staging texture into a
 * WriteableBitmap.
 */
#define QA_CHECKS

namespace ElvaRo.RenderingEngine
{
    using MySharp_DirectX;
    using SharpDX;
    using SharpDX.Direct3D;
    using SharpDX.Direct3D11;
    using SharpDX.Mathematics.Interop;
    using System;
    using System.Windows.Controls;
    using System.Windows.Interop;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using Forms = System.Windows.Forms;
    using System.Threading;
    using SharpDX.Direct3D9;

    internal partial class RenderingEngineUsingDirect3D11 : RenderingEngineBase, RenderingEngineBase.IGDICompatibility
    {
        #region --- Variable Updates ---

        /// <summary>
        /// Rebuilds and binds the constant buffers from the buffered variables. Both buffers are
        /// created lazily on first need and reused afterwards. The per-vertex buffer is bound to
        /// pixel shader slot 11 only while some variable is dirty; otherwise that slot is unbound
        /// and alpha texturing is switched off. The shared buffer goes to slot 4 of the vertex and
        /// pixel stages on every call, so it must run after any change to the colours or the dirty
        /// mask.
        /// </summary>
        private void CalculateDependantVariables(bool primitiveTopologyChanged = false)
        {
            if (m_DirtyVariables != 0 && m_ConstantsBufferVertexPS == null)
            {
                // The size is passed by reference to the helper before the buffer is created with
                // it. Direct3D 11 requires constant buffer sizes in multiples of 16 bytes.
                int iStructureSize = Utilities.SizeOf<ConstantBufferVertexPS>();
                EnsureStructureSizeMultipleOf16(ref iStructureSize);

                m_ConstantsBufferVertexPS = new SharpDX.Direct3D11.Buffer(m_Device11, iStructureSize, SharpDX.Direct3D11.ResourceUsage.Default, BindFlags.ConstantBuffer, 0, 0, iStructureSize);
            }

            if (m_ConstantsBufferPShared == null)
            {
                int iStructureSize = Utilities.SizeOf<ConstantBufferPShared>();
                EnsureStructureSizeMultipleOf16(ref iStructureSize);

                m_ConstantsBufferPShared = new SharpDX.Direct3D11.Buffer(m_Device11, iStructureSize, SharpDX.Direct3D11.ResourceUsage.Default, BindFlags.ConstantBuffer, 0, 0, iStructureSize);
            }

            if (m_DirtyVariables != 0)
            {
                // A fresh struct starts with all fields at zero, and only the flagged fields are
                // copied. For example, m_DirtyVariables = 5 (bits 1 and 4) copies AxisXScale and
                // ChartArea, while the other four fields are uploaded as zero.
                ConstantBufferVertexPS Variables = new ConstantBufferVertexPS();

                if ((m_DirtyVariables & 1) != 0)
                    Variables.AxisXScale = m_BufferedVariables.AxisXScale;
                if ((m_DirtyVariables & 2) != 0)
                    Variables.AxisYScale = m_BufferedVariables.AxisYScale;
                if ((m_DirtyVariables & 4) != 0)
                    Variables.ChartArea = m_BufferedVariables.ChartArea;
                if ((m_DirtyVariables & 8) != 0)
                    Variables.AxisOffsetRel = m_BufferedVariables.AxisOffsetRel;
                if ((m_DirtyVariables & 16) != 0)
                    Variables.AxisXYScaleRel = m_BufferedVariables.AxisXYScaleRel;
                if ((m_DirtyVariables & 32) != 0)
                    Variables.ViewPortSizeInPixels = m_BufferedVariables.ViewPortSizeInPixels;

                // The three alpha values are read from the buffered variables whether or not their
                // dirty bits are set. Each is the product of two components of one vector, for
                // example AxisXScale.X times AxisXScale.W.
                m_ConstantBufferP.UseAlphaTexture = 1;
                m_ConstantBufferP.alphaValue1 = m_BufferedVariables.AxisXScale.X * m_BufferedVariables.AxisXScale.W;
                m_ConstantBufferP.alphaValue2 = m_BufferedVariables.AxisXYScaleRel.Y * m_BufferedVariables.AxisXYScaleRel.W;
                m_ConstantBufferP.alphaValue3 = m_BufferedVariables.ChartArea.Z * m_BufferedVariables.ChartArea.W;
                // UpdateSubresource writes the whole struct into the default-usage buffer; the
                // buffer is then bound so the pixel shader sees the new values.
                m_Device11Context.UpdateSubresource(ref Variables, m_ConstantsBufferVertexPS);
                m_Device11Context.PixelShader.SetConstantBuffer(11, m_ConstantsBufferVertexPS);
            }
            else
            {
                m_ConstantBufferP.UseAlphaTexture = 0;
                m_Device11Context.PixelShader.SetConstantBuffer(11, null);
            }
            // Update shared shader values.
            m_ConstantBufferP.ColorMask = m_DBTexture;
            if (m_DBWhole)
            {
                m_ConstantBufferP.TextColor = new RawColor4(m_ColorManager.ColorTransparent.R / 255f, m_ColorManager.ColorTransparent.G / 255f, m_ColorManager.ColorTransparent.B / 255f, m_ColorManager.ColorTransparent.A / 255f);
                m_ConstantBufferP.SplineColor = new RawColor4(m_ColorManager.AxisOriginColor.R / 255f, m_ColorManager.AxisOriginColor.G / 255f, m_ColorManager.AxisOriginColor.B / 255f, m_ColorManager.AxisOriginColor.A / 255f);
                m_ConstantBufferP.BackGroundColor = new RawColor4(m_ColorManager.StrokeColor.R / 255f, m_ColorManager.StrokeColor.G / 255f, m_ColorManager.StrokeColor.B / 255f, m_ColorManager.StrokeColor.A / 255f);
            }
            else if (m_RenderTarget == null)
            {
                m_ConstantBufferP.BackGroundColor = new RawColor4(0, 0, 0, 1);
            }

            // The shared constants are uploaded on every call, even when nothing above changed
            // them.
            m_Device11Context.UpdateSubresource(ref m_ConstantBufferP, m_ConstantsBufferPShared);
            m_Device11Context.VertexShader.SetConstantBuffer(4, m_ConstantsBufferPShared);
            m_Device11Context.PixelShader.SetConstantBuffer(4, m_ConstantsBufferPShared);

            if (m_HullShader != null)
                m_Device11Context.GeometryShader.SetConstantBuffer(4, m_ConstantsBufferPShared);
        }

        #endregion

        #region  --- Sampler States ---

        /// <summary>
        /// Replaces the texture sampler. When a sampler already exists, its description comes from
        /// InitSamplerStateDesc and the old object is disposed first. The first sampler starts from
        /// point filtering instead.
        /// </summary>
        private void CreateSamplerState(bool bCreateForSplines)
        {
            SamplerStateDescription SamplerDesc = new SamplerStateDescription();

            if (m_TextureSampler != null)
            {
                InitSamplerStateDesc(ref SamplerDesc);
                DisposeObject<SharpDX.Direct3D11.SamplerState>(ref m_TextureSampler);
            }
            else
                SamplerDesc.Filter = SharpDX.Direct3D11.Filter.MinMagMipPoint;

            // Zero is not a valid Direct3D 11 address mode (Wrap starts at 1), so any coordinate
            // left unset falls back to Clamp.
            if (SamplerDesc.AddressU == default(SharpDX.Direct3D11.TextureAddressMode))
                SamplerDesc.AddressU = SharpDX.Direct3D11.TextureAddressMode.Clamp;
            if (SamplerDesc.AddressV == default(SharpDX.Direct3D11.TextureAddressMode))
                SamplerDesc.AddressV = SharpDX.Direct3D11.TextureAddressMode.Clamp;
            if (SamplerDesc.AddressW == default(SharpDX.Direct3D11.TextureAddressMode))
                SamplerDesc.AddressW = SharpDX.Direct3D11.TextureAddressMode.Clamp;

            // Splines always get anisotropic filtering, overriding whatever filter was chosen
            // above.
            if (bCreateForSplines)
                SamplerDesc.Filter = SharpDX.Direct3D11.Filter.Anisotropic;

            m_TextureSampler = new SharpDX.Direct3D11.SamplerState(m_Device11, SamplerDesc);
        }
        #endregion

        #region --- Rendering Primitives ---

        /// <summary>
        /// Draws a complete indexed buffer pair in one call. The reusable m_DrawState is created on
        /// first use, then filled, drawn and emptied again. Returns false without drawing when
        /// either buffer is missing or disposed.
        /// </summary>
        public override bool InitializeGraphics(object vertexBuffer, object indexBuffer, int topology, int strideSize)
        {
            SharpDX.Direct3D11.Buffer vBuffer = vertexBuffer as SharpDX.Direct3D11.Buffer;
            SharpDX.Direct3D11.Buffer iBuffer = indexBuffer as SharpDX.Direct3D11.Buffer;

            if (vertexBuffer is DynamicVertexBuffer)
                vBuffer = (vertexBuffer as DynamicVertexBuffer).m_vertexBuffer;
            else if (vertexBuffer is SharpDX.Direct3D11.Buffer)
                vBuffer = vertexBuffer as SharpDX.Direct3D11.Buffer;

            if (vBuffer != null && iBuffer != null & (!vBuffer.IsDisposed) && (!iBuffer.IsDisposed))
            {
                if (m_DrawState == null)
                {
                    m_DrawState = new DrawState(this);
                    m_DrawState.IsInitialized = true;
                }

                m_DrawState.m_VertexBuffer = (DynamicVertexBuffer)vBuffer;
                m_DrawState.m_IndexBuffer = iBuffer;
                m_DrawState.m_StrideSize = strideSize;

                // The input assembler topology is changed only when it differs from the cached
                // value, and the cache m_PrimitiveTopology is kept in step with the device.
                if ((int)m_PrimitiveTopology != topology)
                {
                    m_Device11Context.InputAssembler.PrimitiveTopology = (PrimitiveTopology)topology;
                    m_PrimitiveTopology = (PrimitiveTopology)topology;
                }

                // The stride picks the hull constant buffer: 24 for lines, 36 for triangles, 12
                // for textured markers and 28 for coloured markers. Any other stride leaves
                // whatever hull buffer the draw state already held.
                if (strideSize == 24)
                    m_DrawState.m_ConstantBufferHull = m_ConstantBufferHull_Enabled_Lines;
                else if (strideSize == 36)
                    m_DrawState.m_ConstantBufferHull = m_ConstantBufferHull_Enabled_Triangles;
                else if (strideSize == 12)
                    m_DrawState.m_ConstantBufferHull = m_ConstantBufferHull_Enabled_TexturedMarkers;
                else if (strideSize == 28)
                    m_DrawState.m_ConstantBufferHull = m_ConstantBufferHull_Enabled_ColoredMarkers;

                // Indices are counted as 4 bytes each, so a 4800-byte index buffer gives 1200
                // indices drawn from the start.
                m_DrawState.m_IndexCount = m_DrawState.m_IndexBuffer.Description.SizeInBytes / 4;
                m_DrawState.m_IndexOffset = 0;
                RenderingEngine_DB_RenderIndexedVertices(m_DrawState);
                // The buffer references are cleared after the draw so the long-lived draw state
                // does not keep them between calls.
                m_DrawState.m_VertexBuffer = null;
                m_DrawState.m_IndexBuffer = null;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Draws a prepared DrawState without validating its buffers beyond null checks. The hull
        /// constant buffer is chosen from m_StateLines; a state not listed in the switch keeps its
        /// current hull buffer.
        /// </summary>
        public override bool SetActiveBuffersNoCheck(DrawStateBase drawState)
        {
            DrawState Draw = drawState as DrawState;

            if (Draw != null && Draw.m_VertexBuffer != null && Draw.m_IndexBuffer != null)
            {
                switch (Draw.m_StateLines)
                {
                    case DrawState.States.EnabledLines:
                        Draw.m_ConstantBufferHull = m_ConstantBufferHull_Enabled_Lines;
                        break;
                    case DrawState.States.EnabledTriangles:
                        Draw.m_ConstantBufferHull = m_ConstantBufferHull_Enabled_Triangles;
                        break;
                    case DrawState.States.EnabledTexturedMarkers:
                        Draw.m_ConstantBufferHull = m_ConstantBufferHull_Enabled_TexturedMarkers;
                        break;
                    case DrawState.States.EnabledLineStrip:
                        Draw.m_ConstantBufferHull = m_ConstantBufferHull_Enabled_LineStrip;
                        break;
                    case DrawState.States.EnabledTriangleStrip:
                        Draw.m_ConstantBufferHull = m_ConstantBufferHull_Enabled_TriangleStrip;
                        break;
                    case DrawState.States.EnabledColoredMarkers:
                        Draw.m_ConstantBufferHull = m_ConstantBufferHull_Enabled_ColoredMarkers;
                        break;
                    case DrawState.States.EnabledPoints:
                        Draw.m_ConstantBufferHull = m_ConstantBufferHull_Enabled_Points;
                        break;
                    case DrawState.States.EnabledTexturedPoints:
                        Draw.m_ConstantBufferHull = m_ConstantBufferHull_Enabled_TexturedPoints;
                        break;
                    case DrawState.States.EnabledTrianglesPoint:
                        Draw.m_ConstantBufferHull = m_ConstantBufferHull_Enabled_TrianglesPoint;
                        break;
                }

                Draw.m_IndexCount = Draw.m_IndexBuffer.Description.SizeInBytes / 4;
                // The offset is the vertex buffer size divided by the stride. For example, 7200
                // bytes at a 36-byte stride gives 200.
                Draw.m_IndexOffset = Draw.m_VertexBuffer.Buffer.SizeInBytes / Draw.m_StrideSize;

                RenderingEngine_DB_RenderIndexedVertices(Draw);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Lets ModifyDrawStateWithIndices adjust the supplied draw state, then draws it. Returns
        /// false only when the argument is not a DrawState.
        /// </summary>
        public override bool BeginRenderingNoCheck(object vertexBuffer, DrawStateBase drawState, int vertexCount)
        {
            DrawState Draw = drawState as DrawState;

            if (Draw != null)
            {
                ModifyDrawStateWithIndices(ref Draw, false);
                RenderingEngine_DB_RenderIndexedVertices(Draw);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Draws a marker vertex buffer with a temporary DrawState. Bitmapped markers use a 36-byte
        /// stride and all other marker types 28. The topology is forced to triangle lists before
        /// drawing.
        /// </summary>
        public override bool EndRenderingMarkers(object vertexBuffer, MarkerType markerType)
        {
            SharpDX.Direct3D11.Buffer Draw = vertexBuffer as SharpDX.Direct3D11.Buffer;

            if (Draw != null && !Draw.IsDisposed)
            {
                DrawState Draw2 = new DrawState(this);
                Draw2.m_VertexBuffer = (DynamicVertexBuffer)Draw;
                int mSize = 0;
                if (markerType == MarkerType.Bitmapped)
                {
                    mSize = 36;
                }
                else
                {
                    mSize = 28;
                }
                Draw2.m_StrideSize = mSize;

                if (m_PrimitiveTopology != PrimitiveTopology.TriangleList)
                {
                    m_Device11Context.InputAssembler.PrimitiveTopology = PrimitiveTopology.TriangleList;
                    m_PrimitiveTopology = PrimitiveTopology.TriangleList;
                }

                // The lines hull buffer is assigned to the temporary state only when it is not
                // already recorded as active; otherwise the state keeps the hull buffer it was
                // created with.
                if (m_DrawStateActive != m_ConstantBufferHull_Enabled_Lines)
                {
                    Draw2.m_ConstantBufferHull = m_ConstantBufferHull_Enabled_Lines;
                    m_DrawStateActive = m_ConstantBufferHull_Enabled_Lines;
                }
                // As with the other draw paths, the offset is the buffer size in bytes divided by
                // the stride, for example 2800 / 28 = 100.
                Draw2.m_IndexOffset = Draw2.m_VertexBuffer.Buffer.SizeInBytes / mSize;
                RenderingEngine_DB_RenderIndexedVertices(Draw2);
                Draw2.m_VertexBuffer = null;
                // The vertex buffer reference is cleared before the state is handed to
                // UtilsRender.ReturnDrawState.
                UtilsRender.ReturnDrawState(Draw2);

                return true;
            }
            return false;
        }

        #endregion
        #region --- Helper Methods ---

        /// <summary>
        /// Applies an anti-alias change only when the requested mode differs from the current one,
        /// or on the very first call while the state is still Initial. Repeated calls with the same
        /// value cost nothing.
        /// </summary>
        public override void SetAntiAliasMode(bool bEnabled)
        {
            bool bPreviousState = m_AntiAliasState == ManagedState.ManagedState_Enabled;
            if (bEnabled != bPreviousState || m_AntiAliasState == ManagedState.ManagedState_Initial)
            {
                // Textures laid out for the old aliasing mode are flagged to be cleared.
                m_bLayoutClearTexturesForAliasingChange = true;

                m_AntiAliasState = bEnabled ? ManagedState.ManagedState_Enabled : ManagedState.ManagedState_Disabled;
                // Line anti-aliasing is used only when shader level 4 is unavailable.
                // Multisampling needs that level and a factor above 1. For example, with factor 4
                // and level 4 supported, enabling turns multisampling on and line anti-aliasing
                // off.
                m_RasterStateFilled.IsAntialiasedLineEnabled = (bEnabled && m_bShaderLevel4Supported == false);
                m_RasterStateFilled.IsMultisampleEnabled = (m_uiAntiAliasFactor > 1 && bEnabled && m_bShaderLevel4Supported);
            }
        }

        public override void ReleaseForeignFrame()
        {
        }

        public override void EndFrame()
        {
        }

        #endregion
        #region --- Present Backbuffer ---

        /// <summary>
        /// Finishes a frame and returns an EngineResult. Failures are not thrown: a SharpDX
        /// exception is caught, counted in m_lFrameCountFailed and converted, and both failure
        /// paths restart Direct3D and clear the GDI items.
        /// </summary>
        public override EngineResult PresentBackBuffer(bool foreignRender, bool suppressPresent = false)
        {
            // Copy back buffer.
            if (!m_bIsWPFControl)
            {
                // For window hosting, the auxiliary or save texture is copied whole (null region)
                // into the intermediate texture before presenting, with the auxiliary texture
                // taking precedence.
                if (m_bUseAuxSurface)
                {
                    m_Device11Context.CopySubresourceRegion(m_AuxTextureView.Resource, 0, null, m_TextureIntermediateView.Resource, 0, 0, 0, 0);
                }
                else if (m_bUseSaveSurface)
                {
                    m_Device11Context.CopySubresourceRegion(m_TextureSaveView.Resource, 0, null, m_TextureIntermediateView.Resource, 0, 0, 0, 0);
                }
            }
            Result Result = new Result(0);

            try
            {
                if (!foreignRender && !suppressPresent && !m_bHeadless)
                {

                    if (m_SwapChain != null)
                    {
                        // Present properly.
                        if (m_bVSync)
                        {
                            m_SwapChain.Present(1, SharpDX.DXGI.PresentFlags.None);
                        }
                        else
                        {
                            m_SwapChain.Present(0, SharpDX.DXGI.PresentFlags.None);
                        }
                    }
                }
                else if (foreignRender && !m_bIsWPFControl)
                {
                    // When another component owns presentation, queued commands are still flushed
                    // to the GPU for window hosting.
                    m_Device11Context.Flush();
                }
                // A removed device returns at once with its removal reason, so the frame counters
                // below are not advanced on this path.
                if (m_Device11.DeviceRemovedReason.Failure)
                {
                    // Need to restart.
                    m_DeviceChecks.RestartDirect3D();
                    if (m_GDIItems != null)
                        m_GDIItems.InvalidateAndClear();

                    return ConvertFailedPresentationResultsToEngineResults(m_Device11.DeviceRemovedReason);
                }
            }
            catch (SharpDX.SharpDXException Ex)
            {
                Result = Ex.ResultCode;
                m_lFrameCountFailed++;
            }
            if (m_GDIItems != null)
                m_GDIItems.SetPaintedFrame(m_uiFrameCount);
            // The frame counter advances even after a caught exception, so counted frames include
            // failed ones.
            m_uiFrameCount++;

            m_lFrameCountForTextCleanup++;
            // Text cleanup runs once the counter exceeds the maximum. With a maximum of 100, it
            // fires on the 101st frame and the count restarts at 0.
            if (m_MaxFrameCountForTextCleanup < m_lFrameCountForTextCleanup)
            {
                m_lFrameCountForTextCleanup = 0;
                TextCleanUp(false);
            }

            m_RefferenceInstants.m_FrameNumber = m_uiFrameCount;
            m_EndInstants.Update();
            if (Result.Failure)
            {
                m_DeviceChecks.RestartDirect3D();
                if (m_GDIItems != null)
                    m_GDIItems.InvalidateAndClear();
            }

            return ConvertFailedPresentationResultsToEngineResults(Result);
        }

        /// <summary>
        /// Maps a presentation result to an EngineResult. Success gives Available and DeviceRemoved
        /// gives FatalIssue; DeviceHung, InvalidCall and every other failure give FatalMisuse.
        /// </summary>
        private static EngineResult ConvertFailedPresentationResultsToEngineResults(Result resultValue)
        {
            if (resultValue.Success)
                return EngineResult.Available;
            if (resultValue == SharpDX.DXGI.ResultCode.DeviceHung || resultValue == SharpDX.DXGI.ResultCode.InvalidCall)
                return EngineResult.FatalMisuse;
            else if (resultValue == SharpDX.DXGI.ResultCode.DeviceRemoved)
                return EngineResult.FatalIssue;
            else
                return EngineResult.FatalMisuse;
        }
        #endregion

        #region --- IGDICompatibility ---

        /// <summary>
        /// True once the read-back path has produced a WriteableBitmap.
        /// </summary>
        public override bool HasRenderedImage => m_WPFBitmap != null;

        /// <summary>
        /// Maps a DXGI format to the Direct3D 9 format used when the shared texture is opened on
        /// the Direct3D 9 device. Some sources share a target: both 8-bit RGBA orders give A8R8G8B8
        /// and both single-channel 8-bit formats give L8. Unlisted formats return Unknown.
        /// </summary>
        public Format ConvertToGDIDXFormat(SharpDX.DXGI.Format dxgiFormat)
        {
            switch (dxgiFormat)
            {
                case SharpDX.DXGI.Format.R10G10B10A2_UNorm:
                    return SharpDX.Direct3D9.Format.A2B10G10R10;
                case SharpDX.DXGI.Format.B8G8R8A8_UNorm:
                    return SharpDX.Direct3D9.Format.A8R8G8B8;
                case SharpDX.DXGI.Format.R16G16B16A16_Float:
                    return SharpDX.Direct3D9.Format.A16B16G16R16F;
                case SharpDX.DXGI.Format.R32G32B32A32_Float:
                    return SharpDX.Direct3D9.Format.A32B32G32R32F;
                case SharpDX.DXGI.Format.R16G16B16A16_UNorm:
                    return SharpDX.Direct3D9.Format.A16B16G16R16;
                case SharpDX.DXGI.Format.R32G32_Float:
                    return SharpDX.Direct3D9.Format.G32R32F;
                case SharpDX.DXGI.Format.R8G8B8A8_UNorm:
                    return SharpDX.Direct3D9.Format.A8R8G8B8;
                case SharpDX.DXGI.Format.R16G16_UNorm:
                    return SharpDX.Direct3D9.Format.G16R16;
                case SharpDX.DXGI.Format.R16G16_Float:
                    return SharpDX.Direct3D9.Format.G16R16F;
                case SharpDX.DXGI.Format.R32_Float:
                    return SharpDX.Direct3D9.Format.R32F;

                case SharpDX.DXGI.Format.R16_Float:
                    return SharpDX.Direct3D9.Format.R16F;
                case SharpDX.DXGI.Format.A8_UNorm:
                    return SharpDX.Direct3D9.Format.A8;
                case SharpDX.DXGI.Format.R8_UNorm:
                    return SharpDX.Direct3D9.Format.L8;
                case SharpDX.DXGI.Format.R8_UInt:
                    return SharpDX.Direct3D9.Format.L8;

                case SharpDX.DXGI.Format.BC1_UNorm:
                    return SharpDX.Direct3D9.Format.Dxt1;
                case SharpDX.DXGI.Format.BC2_UNorm:
                    return SharpDX.Direct3D9.Format.Dxt3;
                case SharpDX.DXGI.Format.BC3_UNorm:
                    return SharpDX.Direct3D9.Format.Dxt5;
            }
            return SharpDX.Direct3D9.Format.Unknown;
        }

        /// <summary>
        /// Rebinds the D3DImage back buffer. D3DImage must be locked around SetBackBuffer and
        /// AddDirtyRect. A missing or disposed surface binds a null pointer, so the image stops
        /// referencing it.
        /// </summary>
        protected override void RefreshForeignSurface()
        {
            if (m_D3DImage != null)
            {
                m_D3DImage.Lock();
                if (m_SurfaceD9 != null && !m_SurfaceD9.IsDisposed)
                {
                    m_D3DImage.SetBackBuffer(D3DResourceType.IDirect3DSurface9, m_SurfaceD9.NativePointer);
                    m_D3DImage.AddDirtyRect(m_WPFDirtyForeignRender);
                }
                else
                {
                    m_D3DImage.SetBackBuffer(D3DResourceType.IDirect3DSurface9, IntPtr.Zero);
                }
                m_D3DImage.Unlock();
            }

            base.RefreshForeignSurface();
        }

        #region SharedResource transfer implementation
        /// <summary>
        /// Hands the latest frame to WPF and returns the summed timings. Each timing is elapsed
        /// stopwatch ticks divided by 10000. It first resolves the source texture to a
        /// single-sampled copy. It then tries the shared-surface path, signalled by an event query,
        /// and falls back to a CPU read-back into a WriteableBitmap when that path does not
        /// complete.
        /// </summary>
        public override double PrepareForeignFrame_gpu(out double resolveTime, out double signalTime, out double copyTime)
        {
            resolveTime = 0;
            signalTime = 0;
            copyTime = 0;
            m_StopWatch.Restart();
            // recreate is true when the requested invalidation flag changed since the last call;
            // it forces the shared Direct3D 9 surface to be rebuilt below.
            bool recreate = !(m_InvalidateForeignSurface == m_InvalidateForeignSurfaceRequested);
            m_InvalidateForeignSurface = m_InvalidateForeignSurfaceRequested;
            // Without a Direct3D 11 device, the D3DImage is only detached from its surface and the
            // method returns 0.
            if (m_InvalidateForeignSurface && this.m_Device11 == null)
            {
                if (m_D3DImage != null)
                {
                    m_D3DImage.Lock();
                    m_D3DImage.SetBackBuffer(D3DResourceType.IDirect3DSurface9, IntPtr.Zero);
                    m_D3DImage.Unlock();
                }
                copyTime = m_StopWatch.ElapsedTicks / 10000d;
                return 0.0;
            }
            Texture2D srcTexture = null;
            // The source follows the same priority as PresentBackBuffer: auxiliary texture, then
            // save texture, then the intermediate texture.
            if (m_bUseAuxSurface)
                srcTexture = m_AuxTexture;
            else if (m_bUseSaveSurface)
                srcTexture = m_TextureSave;
            else
                srcTexture = m_TextureIntermediate;

            if (srcTexture != null && !srcTexture.IsDisposed)
            {
                var originalDescription = srcTexture.Description;

                //Compare sizes
                if (m_MultiSampledTextureCopyTarget != null && !m_MultiSampledTextureCopyTarget.IsDisposed)
                {
                    // A size change invalidates both the resolve target and the Direct3D 9 surface
                    // opened on its shared handle.
                    if (m_MultiSampledTextureCopyTarget.Description.Width != originalDescription.Width || m_MultiSampledTextureCopyTarget.Description.Height != originalDescription.Height)
                    {
                        DisposeObject(ref m_MultiSampledTextureCopyTarget);
                        DisposeObject(ref m_SurfaceD9);
                    }
                }

                //Single sampled backbuffer , as we resolve multisampled back buffer to single sampled
                if (originalDescription.SampleDescription.Count > 1)
                {
                    // A new resolve target carries a new shared handle, so the old Direct3D 9
                    // surface is disposed and rebuilt later.
                    if (CreateMultiSampledTextureCopyTarget(srcTexture, ref m_MultiSampledTextureCopyTarget, true))
                    {
                        DisposeObject(ref m_SurfaceD9);
                    }
                }
                else
                {
                    // A single-sampled source needs no resolve and is used directly as the copy
                    // target.
                    m_MultiSampledTextureCopyTarget = srcTexture;
                }

                resolveTime = m_StopWatch.ElapsedTicks / 10000d;
            }

            m_StopWatch.Restart();
            srcTexture = null;
            bool reRegister = false;

            if (m_MultiSampledTextureCopyTarget != null)
            {

                SharpDX.Direct3D11.Query q1 = null;

                // Remote sessions are detected by vendor id or by the terminal-server flag; they
                // never take the shared-surface path.
                bool isRemoteSession =
                    m_iVendorId == m_iRemoteDeskTopVendorId || Forms.SystemInformation.TerminalServerSession;
                bool QueryResult = false;

                // The shared-surface path also needs an invalidation request, GPU scan-out
                // support, D3DImage support and a non-headless engine.
                if (m_InvalidateForeignSurface && m_bGPU_ScanOutSupported && m_bD3DImageSupported && !isRemoteSession && !m_bHeadless)
                {
                    //Let's get Query... this might be blocking, we can wait when the frame is actually shown
                    QueryResult = GetExternalQuery_pv(out q1);
                }

                if (QueryResult)
                {
                    //This will query end when the command actually goes thru GPU
                    m_Device11Context.End(q1);

                    //This same command buffer should get executed in non caching order so flush isn't needed here necessarily. flush means may block waiting free buffer so avoid it!
                    m_QueryNotYetReady = true;
                    int start = Environment.TickCount;
                    bool q1_ok = false;
                    // Spins with Thread.Yield until the event query reports Started as non-zero.
                    // The timeout compares Environment.TickCount milliseconds with
                    // m_MaxRenderTime; on timeout the request is cleared and a recoverable
                    // ImagePresentationTimeout message is raised.
                    while (m_QueryNotYetReady)
                    {
                        if (m_Device11Context.GetData(q1, out m_QueryStarted))
                        {
                            m_QueryNotYetReady = m_QueryStarted.Started == 0;
                        }
                        if (m_QueryNotYetReady)
                        {
                            Thread.Yield();
                        }
                        if (Environment.TickCount - start > m_MaxRenderTime)
                        {
                            m_InvalidateForeignSurface = false;
                            RaiseMessage(ElvaRo.WPF.Charting.MessageSeverity.RecoverableError, ElvaRo.WPF.Charting.EngineMessageType.ImagePresentationTimeout, SRID.Status_ImagePresentationTimeout, SRID.Status_ImagePresentationTimeoutDetail, this, this, DateTime.Now);
                            break;
                        }
                        q1_ok = true;
                    }
                    signalTime = m_StopWatch.ElapsedTicks / 10000d;
                    m_StopWatch.Restart();
                    if (q1_ok)
                    {
                        // The dirty rectangle always covers the whole back buffer.
                        m_WPFDirtyForeignRender.Width = m_iBackBufferW;
                        m_WPFDirtyForeignRender.Height = m_iBackBufferH;

                        // The surface is rebuilt when forced by recreate, when it is missing or
                        // disposed, or when its size no longer matches the back buffer.
                        if (recreate ||
                            m_SurfaceD9 == null || m_SurfaceD9.IsDisposed || m_SurfaceD9.Description.Width != m_iBackBufferW || m_SurfaceD9.Description.Height != m_iBackBufferH)

                        {
                            //We need to recreate shared surface
                            if (m_SurfaceD9 != null)
                            {

                                DisposeObject(ref m_SurfaceD9);
                            }
                            // The Direct3D 9 texture is created with the shared handle of the
                            // Direct3D 11 resolve target, so both devices address the same memory.
                            // The format comes from the swap chain.
                            Format format = ConvertToGDIDXFormat(m_SwapChain.Description.ModeDescription.Format);
                            SharpDX.DXGI.Resource tempResource3d = m_MultiSampledTextureCopyTarget.QueryInterface<SharpDX.DXGI.Resource>();
                            IntPtr sharedHandle = tempResource3d.SharedHandle;
                            Texture tempForCoping = new Texture(m_Device9, m_iBackBufferW, m_iBackBufferH, 1, SharpDX.Direct3D9.Usage.RenderTarget, format, Pool.Default, ref sharedHandle);
                            tempResource3d.Dispose();
                            // The level-0 surface holds its own COM reference, so the texture
                            // wrapper can be disposed right after.
                            m_SurfaceD9 = tempForCoping.GetSurfaceLevel(0);
                            tempForCoping.Dispose();
                        }

                        m_D3DImage.Lock();
                        m_D3DImage.SetBackBuffer(D3DResourceType.IDirect3DSurface9, m_SurfaceD9.NativePointer);
                        m_D3DImage.AddDirtyRect(m_WPFDirtyForeignRender);
                        m_D3DImage.Unlock();
                        // reRegister marks that the shared surface was presented, which skips the
                        // CPU read-back below.
                        m_WPFPreAllocatedSizeIsEmpty = true;
                        reRegister = true;
                    }
                }

                copyTime = m_StopWatch.ElapsedTicks / 10000d;
                m_StopWatch.Restart();
                //Duplicate path
                if (!reRegister)
                {
                    // CPU path: a staging texture, readable by the CPU and single-sampled, matches
                    // the source size and is recreated only when that size changes.
                    var srcDescription = m_MultiSampledTextureCopyTarget.Description;
                    if (m_WPFStagingTextureCopyBuffer == null || m_WPFStagingTextureCopyBuffer.Description.Width != srcDescription.Width || m_WPFStagingTextureCopyBuffer.Description.Height != srcDescription.Height)
                    {
                        var stagingTextureDescription = new Texture2DDescription
                        {
                            ArraySize = srcDescription.ArraySize,
                            CpuAccessFlags = CpuAccessFlags.Read,
                            BindFlags = BindFlags.None,
                            Format = srcDescription.Format,
                            Height = srcDescription.Height,
                            MipLevels = 1,
                            OptionFlags = ResourceOptionFlags.None,
                            SampleDescription = { Count = 1, Quality = 0 },
                            Usage = ResourceUsage.Staging,
                            Width = srcDescription.Width
                        };
                        if (m_WPFStagingTextureCopyBuffer != null)
                        {
                            DisposeObject(ref m_WPFStagingTextureCopyBuffer);
                        }
                        m_WPFStagingTextureCopyBuffer = new Texture2D(m_Device11, stagingTextureDescription);
                    }

                    m_Device11Context.CopyResource(m_MultiSampledTextureCopyTarget, m_WPFStagingTextureCopyBuffer);
                    DataStream datastream = null;
                    // Mapping for read waits until the copy above has finished on the GPU.
                    DataBox databox = m_Device11Context.MapSubresource(m_WPFStagingTextureCopyBuffer, 0, 0, MapMode.Read, SharpDX.Direct3D11.MapFlags.None, out datastream);

                    bool resetSource = false;
                    if (m_WPFImage == null)
                    {
                        m_WPFImage = new System.Windows.Controls.Image
                        {
                            Tag = "STimageframe",
                            Stretch = Stretch.None
                        };
                        resetSource = true;
                    }
                    if (this.m_WPFStagingTextureCopyBuffer != null)
                    {
                        int width = m_WPFStagingTextureCopyBuffer.Description.Width;
                        int height = m_WPFStagingTextureCopyBuffer.Description.Height;
                        // The bitmap is rebuilt on a size or DPI change, using 96 times the DPI
                        // factor. Rebuilding it means the image source must be reassigned.
                        if (m_WPFBitmap == null || m_WPFBitmap.PixelWidth != width || m_WPFBitmap.PixelHeight != height || m_bDPIChanged)
                        {
                            m_WPFBitmap = new WriteableBitmap(width, height, m_sizeDpiFactor.Width * 96, m_sizeDpiFactor.Height * 96, System.Windows.Media.PixelFormats.Bgra32, null);
                            resetSource = true;
                            m_bDPIChanged = false;
                        }
                        System.Windows.Int32Rect rect = new System.Windows.Int32Rect(0, 0, width, height);
                        try
                        {
                            // The mapped rows are copied with the driver's RowPitch as the stride
                            // and SlicePitch as the buffer size, because rows may be padded beyond
                            // width times 4 bytes.
                            m_WPFBitmap.WritePixels(rect, databox.DataPointer, databox.SlicePitch, databox.RowPitch);
                        }
                        catch(Exception corruptedBitmap)
                        {
                            // On a write failure the texture is unmapped and a warning raised,
                            // then the method returns early. The invalidation request stays set,
                            // so a later call repeats the copy.
                            m_Device11Context.UnmapSubresource(this.m_WPFStagingTextureCopyBuffer, 0);
                            datastream.Dispose();
                            RaiseMessage(ElvaRo.WPF.Charting.MessageSeverity.Warning, ElvaRo.WPF.Charting.EngineMessageType.ResourceHandlingError,
                                SRID.Status_CorruptedBitmap,
                                string.Format(SRID.Status_CorruptedBitmapDetail, corruptedBitmap.ToString()).ToString(), this, this,
                                    DateTime.Now);
                            return resolveTime + signalTime + copyTime + m_StopWatch.ElapsedTicks / 10000d;
                        }
                        if (resetSource)
                            m_WPFImage.Source = m_WPFBitmap;
                    }
                    // The image is hosted in a Canvas as the parent's content. An existing Canvas
                    // is cleared before the image is added; any other content is replaced by a new
                    // Canvas.
                    object c = this.PassiveParent.Content;
                    if (c is System.Windows.Controls.Canvas)
                    {
                        System.Windows.Controls.Canvas canvas = c as System.Windows.Controls.Canvas;

                        if (!canvas.Children.Contains(this.m_WPFImage))
                        {
                            canvas.Children.Clear();

                            canvas.Children.Add(this.m_WPFImage);
                            canvas.SnapsToDevicePixels = true;
                        }
                    }
                    else
                    {
                        System.Windows.Controls.Canvas canvas = new System.Windows.Controls.Canvas();
                        canvas.Children.Add(this.m_WPFImage);
                        canvas.SnapsToDevicePixels = true;
                        this.PassiveParent.Content = canvas;
                    }
                    m_WPFImage.Stretch = Stretch.None;
                    m_Device11Context.UnmapSubresource(this.m_WPFStagingTextureCopyBuffer, 0);
                    datastream.Dispose();
                    this.m_WPFPreAllocatedSizeIsEmpty = false;
                    // Clearing the request ends the read-back cycle until another invalidation is
                    // requested.
                    this.m_InvalidateForeignSurfaceRequested = false;
                }
            }

            return resolveTime + signalTime + copyTime + m_StopWatch.ElapsedTicks / 10000d;
        }

        /// <summary>
        /// Returns the event query, creating it once on first use. For WPF with scan-out,
        /// EnsureExternalSurface must succeed first. When it fails, false is returned and the query
        /// stays null, so the next call tries again.
        /// </summary>
        private bool GetExternalQuery_pv(out SharpDX.Direct3D11.Query query)
        {
            bool progress = true;

            if (this.m_QueryN == null)
            {
                if (this.m_bGPU_ScanOutSupported && this.m_bIsWPFControl)
                {
                    progress = EnsureExternalSurface();
                }
                if (progress)
                {
                    var desc = new SharpDX.Direct3D11.QueryDescription
                    {
                        Flags = SharpDX.Direct3D11.QueryFlags.None,
                        Type = SharpDX.Direct3D11.QueryType.Event
                    };
                    m_QueryN = new SharpDX.Direct3D11.Query(m_Device11, desc);
                }
            }

            query = m_QueryN;

            return progress;
        }

        /// <summary>
        /// Returns a new staging texture that the CPU can read, holding a copy of src; the caller
        /// owns it. A multisampled source is first resolved into a temporary texture, because
        /// CopyResource needs matching sample counts.
        /// </summary>
        private Texture2D CopyWithingMultiSamplingBehaviour(Texture2D src)
        {
            var srcDescription = src.Description;

            var _dstTexture2DDescription = srcDescription;
            _dstTexture2DDescription.SampleDescription.Count = 1;
            _dstTexture2DDescription.SampleDescription.Quality = 0;
            _dstTexture2DDescription.BindFlags = BindFlags.None;
            _dstTexture2DDescription.OptionFlags = ResourceOptionFlags.None;
            _dstTexture2DDescription.CpuAccessFlags = CpuAccessFlags.Read;
            _dstTexture2DDescription.Usage = ResourceUsage.Staging;
            Texture2D retTex = new Texture2D(m_Device11, _dstTexture2DDescription);

            if (srcDescription.SampleDescription.Count > 1)
            {
                Texture2D targetCopy = null;
                CreateMultiSampledTextureCopyTarget(src, ref targetCopy, false);
                // The texture is unbound from the pipeline before being used as a copy source.
                UtilsRender.UnbindTextures(targetCopy, m_Device11Context);

                m_Device11Context.CopyResource(targetCopy, retTex);
                targetCopy.Dispose();
            }
            else
            {
                UtilsRender.UnbindTextures(src, m_Device11Context);
                m_Device11Context.CopyResource(src, retTex);
            }
            return retTex;
        }

        /// <summary>
        /// Resolves the source into a single-sampled target, creating or recreating that target
        /// when it is missing or differs in size, and resolves again on every call. Returns true
        /// when a new target was created, telling callers that views or shared surfaces on the old
        /// one are stale. A null source disposes the target and also returns true. The ref
        /// parameter shadows the field of the same name.
        /// </summary>
        private bool CreateMultiSampledTextureCopyTarget(Texture2D a_SrcBackBufferTexture, ref Texture2D m_MultiSampledTextureCopyTarget,
            bool createForSharedResource = false)
        {
            if (a_SrcBackBufferTexture == null)
            {
                DisposeObject(ref m_MultiSampledTextureCopyTarget);
                return true;
            }
            bool dirty = false;

            Texture2DDescription originalDescription = a_SrcBackBufferTexture.Description;

            //This texture will be created on the fly, when needed
            if (m_MultiSampledTextureCopyTarget != null && !m_MultiSampledTextureCopyTarget.IsDisposed)
            {
                //Invalidate if sizes don't agree
                if (m_MultiSampledTextureCopyTarget.Description.Width != originalDescription.Width || m_MultiSampledTextureCopyTarget.Description.Height != originalDescription.Height)
                {
                    DisposeObject(ref m_MultiSampledTextureCopyTarget);
                }
            }
            if (m_MultiSampledTextureCopyTarget == null || m_MultiSampledTextureCopyTarget.IsDisposed)
            {
                Texture2DDescription description = originalDescription;
                description.CpuAccessFlags = 0;
                // A target for a shared resource also needs render-target and shader-resource
                // binding.
                if (createForSharedResource)
                    description.BindFlags = BindFlags.RenderTarget | BindFlags.ShaderResource;
                description.MipLevels = 1;
                description.SampleDescription.Count = 1;
                description.SampleDescription.Quality = 0;
                description.Usage = ResourceUsage.Default;
                // The Shared option flag, which exposes a handle for Direct3D 9, is added only for
                // WPF hosting with scan-out support.
                if (m_bGPU_ScanOutSupported && m_bIsWPFControl && createForSharedResource)
                    description.OptionFlags |= ResourceOptionFlags.Shared;
                m_MultiSampledTextureCopyTarget = new Texture2D(m_Device11, description);
                dirty = true;
            }

            UtilsRender.UnbindTextures(a_SrcBackBufferTexture, m_Device11Context);
            m_Device11Context.ResolveSubresource(a_SrcBackBufferTexture, 0, m_MultiSampledTextureCopyTarget, 0, originalDescription.Format);

            return dirty;
        }

        /// <summary>
        /// Replaces a multisampled texture with a resolved single-sampled copy and disposes the
        /// original. Null textures and sample counts below 2 are left untouched.
        /// </summary>
        internal void CreateMultiSampledTextureCopyTarget(ref Texture2D srcTexture2D)
        {
            if (srcTexture2D == null || srcTexture2D.Description.SampleDescription.Count < 2)
                return;

            Texture2D target = null;
            CreateMultiSampledTextureCopyTarget(srcTexture2D, ref target, false);
            srcTexture2D.Dispose();
            srcTexture2D = target;

            target = null;
        }

        #endregion
        #endregion
    }
}

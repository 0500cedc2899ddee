using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using SharpDX;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using SharpDX.Mathematics.Interop;
using SamplerState = ElvaRo.RenderingDefinitions.SamplerState;

namespace ElvaRo.RenderingEngine
{
    internal partial class DeviceRenderingEngine : RenderingEngineBase, IDeviceRenderEngine
    {

        /// <summary>
        /// With UseMasterTexture false, only the flag and the clipping rectangle are stored and the
        /// back buffer with its depth-stencil view is bound. Otherwise the pass renders into three
        /// offscreen textures whose size follows the clipping rectangle, so that
        /// DrawFilledRectangle can later draw them onto the back buffer. EndCanvasRendering3D
        /// undoes the blend and target changes made here, and the blend description saved here is
        /// overwritten on every master-texture call.
        /// </summary>
        public override void BeginCanvasRendering3D(RectangleRD ClippingRectangle, bool UseMasterTexture)
        {
            // Store flag
            m_PixelShaderConstants.RenderingToMasterTexture = UseMasterTexture ? 1 : 0;


            // Store clipping rectangle
            m_ClippingRectangle = ClippingRectangle;

            // Normal drawing to back buffer
            if (UseMasterTexture == false)
            {
                // This path binds the depth-stencil view, unlike the master-texture path below,
                // which binds no depth view at all.
                m_D3DDevice.OutputMerger.SetRenderTargets(m_DepthsStencilView, m_RenderTargetBackBuffer);
                return;
            }
            // Save current blend state description
            m_SavedBlendStateDescription = m_BlendStateDescription;
            // All three textures and their six views are rebuilt together whenever the plain
            // texture is missing or its size differs from the clipping rectangle. For example,
            // going from 800x600 to 1024x600 recreates everything. The rectangle size is truncated
            // to Int32.
            if (m_RenderMasterTexturePlain == null || m_RenderMasterTexturePlain.Description.Width != ClippingRectangle.Width || m_RenderMasterTexturePlain.Description.Height != ClippingRectangle.Height)
            {
                if (m_RenderMasterTexturePlain != null)
                {
                    m_RenderMasterTexturePlain.Dispose();
                }
                // This is the plain color target: four 16-bit float channels, so the additive
                // blend of target 0 below can go past 1.0 without being clamped.
                m_RenderMasterTexturePlain = CreateRenderTexture((Int32)ClippingRectangle.Width, (Int32)ClippingRectangle.Height, SharpDX.DXGI.Format.R16G16B16A16_Float);
                if (m_RenderMasterTextureRTVPlain != null)
                {
                    m_RenderMasterTextureRTVPlain.Dispose();
                }
                m_RenderMasterTextureRTVPlain = new SharpDX.Direct3D11.RenderTargetView(m_Device, m_RenderMasterTexturePlain);
                if (m_RenderMasterTextureSRVPlain != null)
                {
                    m_RenderMasterTextureSRVPlain.Dispose();
                }
                // One description serves all three shader resource views; only Format and the
                // Texture2D block change between them, and each view exposes the single mip level.
                SharpDX.Direct3D11.ShaderResourceViewDescription s = new SharpDX.Direct3D11.ShaderResourceViewDescription()
                {
                    Format = m_RenderMasterTexturePlain.Description.Format,
                    Dimension = SharpDX.Direct3D.ShaderResourceViewDimension.Texture2D,
                    Texture2D = new SharpDX.Direct3D11.ShaderResourceViewDescription.Texture2DResource()
                    {
                        MipLevels = 1,
                        MostDetailedMip = 0,
                    },
                };
                m_RenderMasterTextureSRVPlain = new ShaderResourceView(m_Device, m_RenderMasterTexturePlain, s);
                if (m_RenderMasterTextureFinal != null)
                {
                    m_RenderMasterTextureFinal.Dispose();
                }
                // This is the visibility target: one 8-bit normalized channel, holding values from
                // 0 to 1.
                m_RenderMasterTextureFinal = CreateRenderTexture((Int32)ClippingRectangle.Width, (Int32)ClippingRectangle.Height, SharpDX.DXGI.Format.R8_UNorm);
                if (m_RenderMasterTextureRTVFinal != null)
                {
                    m_RenderMasterTextureRTVFinal.Dispose();
                }
                m_RenderMasterTextureRTVFinal = new SharpDX.Direct3D11.RenderTargetView(m_Device, m_RenderMasterTextureFinal);
                if (m_RenderMasterTextureSRVFinal != null)
                {
                    m_RenderMasterTextureSRVFinal.Dispose();
                }
                s.Format = m_RenderMasterTextureFinal.Description.Format;
                s.Dimension = SharpDX.Direct3D.ShaderResourceViewDimension.Texture2D;
                s.Texture2D = new SharpDX.Direct3D11.ShaderResourceViewDescription.Texture2DResource()
                {
                    MipLevels = 1,
                    MostDetailedMip = 0,
                };
                m_RenderMasterTextureSRVFinal = new ShaderResourceView(m_Device, m_RenderMasterTextureFinal, s);
                if (m_RenderMasterTextureDepth != null)
                {
                    m_RenderMasterTextureDepth.Dispose();
                }
                // This is the depth target: one 16-bit float channel, written as an ordinary color
                // target rather than through a depth-stencil view.
                m_RenderMasterTextureDepth = CreateRenderTexture((Int32)ClippingRectangle.Width, (Int32)ClippingRectangle.Height, SharpDX.DXGI.Format.R16_Float);
                if (m_RenderMasterTextureRTVDepth != null)
                {
                    m_RenderMasterTextureRTVDepth.Dispose();
                }
                m_RenderMasterTextureRTVDepth = new SharpDX.Direct3D11.RenderTargetView(m_Device, m_RenderMasterTextureDepth);
                if (m_RenderMasterTextureSRVDepth != null)
                {
                    m_RenderMasterTextureSRVDepth.Dispose();
                }
                s.Buffer = new SharpDX.Direct3D11.ShaderResourceViewDescription.BufferResource()
                {
                    ElementCount = 1,
                    ElementOffset = 0,
                    ElementWidth = 4
                };
                s.Format = m_RenderMasterTextureDepth.Description.Format;
                s.Dimension = SharpDX.Direct3D.ShaderResourceViewDimension.Texture2D;
                s.Texture2D = new SharpDX.Direct3D11.ShaderResourceViewDescription.Texture2DResource()
                {
                    MipLevels = 1,
                    MostDetailedMip = 0,
                };
                m_RenderMasterTextureSRVDepth = new ShaderResourceView(m_Device, m_RenderMasterTextureDepth, s);
            }
            // Clear contents on first call
            if (m_MasterRenderTextureFirstClear == true)
            {
                // Clearing happens only while m_MasterRenderTextureFirstClear is set, and this
                // method only ever resets it. Visibility starts at 1 so the multiplying blend of
                // target 1 has full visibility to reduce from; color and depth start at 0 so the
                // additive and maximum blends start from nothing.
                m_D3DDevice.ClearRenderTargetView(m_RenderMasterTextureRTVPlain, new SharpDX.Mathematics.Interop.RawColor4(0, 0, 0, 0));
                m_D3DDevice.ClearRenderTargetView(m_RenderMasterTextureRTVFinal, new SharpDX.Mathematics.Interop.RawColor4(1, 1, 1, 1));
                m_D3DDevice.ClearRenderTargetView(m_RenderMasterTextureRTVDepth, new SharpDX.Mathematics.Interop.RawColor4(0, 0, 0, 0));
                m_MasterRenderTextureFirstClear = false;
            }
            // Scissor stays off for the offscreen pass; EndCanvasRendering3D turns it back on.
            SetHardwareState(HardwareStateType.ScissorTest, false);
            SetHardwareState(HardwareStateType.CullFace, true);
            // Wrapping
            SetSampler(0, SamplerState.AddressU, AddressRepeat.ClampToEdge);
            // Clamping in both directions keeps samples at the edges from wrapping around to the
            // opposite side.
            SetSampler(0, SamplerState.AddressV, AddressRepeat.ClampToEdge);
            // IndependentBlendEnable must be true. Otherwise Direct3D applies the RenderTarget[0]
            // settings to every bound target, and the three different setups below would be
            // ignored.
            m_BlendStateDescription = SetBlendBlockDefault(m_BlendStateDescription);
            m_BlendStateDescription.IndependentBlendEnable = true;
            // target 0
            {
                // Target 0 adds contributions: result = src + dst for both color and alpha, e.g.
                // 0.25 + 0.5 = 0.75.
                m_BlendStateDescription.RenderTarget[0].IsBlendEnabled = true;
                m_BlendStateDescription.RenderTarget[0].AlphaBlendOperation = SharpDX.Direct3D11.BlendOperation.Add;// COLOR FORMAT
                m_BlendStateDescription.RenderTarget[0].BlendOperation = SharpDX.Direct3D11.BlendOperation.Add;
                m_BlendStateDescription.RenderTarget[0].SourceAlphaBlend = SharpDX.Direct3D11.BlendOption.One;
                m_BlendStateDescription.RenderTarget[0].SourceBlend = SharpDX.Direct3D11.BlendOption.One;
                m_BlendStateDescription.RenderTarget[0].DestinationAlphaBlend = SharpDX.Direct3D11.BlendOption.One;
                m_BlendStateDescription.RenderTarget[0].DestinationBlend = SharpDX.Direct3D11.BlendOption.One;
                m_BlendStateDescription.RenderTarget[0].RenderTargetWriteMask = ColorWriteMaskFlags.All;
            }
            // target 1
            {
                // With a source factor of zero, target 1 multiplies what is stored by one minus
                // the incoming value: dst * (1 - srcColor) for color and dst * (1 - srcAlpha) for
                // alpha. Starting from the cleared 1, two layers of 0.5 give 0.5 and then 0.25.
                m_BlendStateDescription.RenderTarget[1].IsBlendEnabled = true;
                m_BlendStateDescription.RenderTarget[1].AlphaBlendOperation = SharpDX.Direct3D11.BlendOperation.Add;// VISIBILITY FORMAT
                m_BlendStateDescription.RenderTarget[1].BlendOperation = SharpDX.Direct3D11.BlendOperation.Add;
                m_BlendStateDescription.RenderTarget[1].SourceAlphaBlend = SharpDX.Direct3D11.BlendOption.Zero;
                m_BlendStateDescription.RenderTarget[1].SourceBlend = SharpDX.Direct3D11.BlendOption.Zero;
                m_BlendStateDescription.RenderTarget[1].DestinationAlphaBlend = SharpDX.Direct3D11.BlendOption.InverseSourceAlpha;
                m_BlendStateDescription.RenderTarget[1].DestinationBlend = SharpDX.Direct3D11.BlendOption.InverseSourceColor;
                m_BlendStateDescription.RenderTarget[1].RenderTargetWriteMask = ColorWriteMaskFlags.All;
            }
            // target 2
            {
                // Target 2 keeps the larger of the stored and incoming values. With the Maximum
                // operation Direct3D ignores the blend factors, so the One settings have no
                // effect. E.g. stored 0.3 and incoming 0.7 give 0.7.
                m_BlendStateDescription.RenderTarget[2].IsBlendEnabled = true;
                m_BlendStateDescription.RenderTarget[2].AlphaBlendOperation = BlendOperation.Maximum;
                m_BlendStateDescription.RenderTarget[2].BlendOperation = BlendOperation.Maximum;
                m_BlendStateDescription.RenderTarget[2].SourceAlphaBlend = BlendOption.One;
                m_BlendStateDescription.RenderTarget[2].SourceBlend = BlendOption.One;
                m_BlendStateDescription.RenderTarget[2].DestinationAlphaBlend = BlendOption.One;
                m_BlendStateDescription.RenderTarget[2].DestinationBlend = BlendOption.One;
                m_BlendStateDescription.RenderTarget[2].RenderTargetWriteMask = ColorWriteMaskFlags.All;
            }
            // Set blend block to required values
            m_BlendStateChanged = true;
            // Unbind textures
            m_D3DDevice.PixelShader.SetShaderResource(4, null);
            // Slots 4, 5 and 6 are where DrawFilledRectangle binds these same textures for
            // reading. They are cleared before the textures become render targets, because
            // Direct3D does not let one resource be bound as input and output at the same time.
            m_D3DDevice.PixelShader.SetShaderResource(5, null);
            m_D3DDevice.PixelShader.SetShaderResource(6, null);
            // The sampler is rebuilt through UpdateSamplerStates if it was never made or has been
            // disposed. m_SamplerStateCurrent records what slot 0 holds, so an identical rebind is
            // skipped.
            if (m_SamplerState0 == null || m_SamplerState0.IsDisposed)
                UpdateSamplerStates(false);
            if(m_SamplerStateCurrent != m_SamplerState0)
            {
                m_D3DDevice.PixelShader.SetSampler(0, m_SamplerState0);
                m_SamplerStateCurrent = m_SamplerState0;
            }
            // No depth view is bound, so this pass runs no depth test against a depth buffer; the
            // depth texture only keeps the largest value through the Maximum blend of target 2.
            // The array order makes output slots 0, 1 and 2 the color, visibility and depth
            // textures.
            m_D3DDevice.OutputMerger.SetRenderTargets(null, new RenderTargetView[] { m_RenderMasterTextureRTVPlain, m_RenderMasterTextureRTVFinal, m_RenderMasterTextureRTVDepth });
        }

        /// <summary>
        /// Reverses BeginCanvasRendering3D. It restores the blend description saved there, turns
        /// blending off on targets 1 and 2, and asks SetHardwareState for One / InverseSourceAlpha
        /// blending on target 0. It then turns culling and scissor on, clears sampler slot 0 and
        /// binds only the back buffer.
        /// </summary>
        public override void EndCanvasRendering3D()
        {
            m_PixelShaderConstants.RenderingToMasterTexture = 0;
            // Restore saved blend state description
            m_BlendStateDescription = m_SavedBlendStateDescription;
            // The restored description is whatever was current before the pass; these two lines
            // make sure it leaves targets 1 and 2 unblended, whatever it held.
            m_BlendStateDescription.RenderTarget[1].IsBlendEnabled = false;
            m_BlendStateDescription.RenderTarget[2].IsBlendEnabled = false;
            // Set blend block to required values
            m_BlendStateChanged = true;
            // Restore blend state blend block to default values
            m_BlendStateDescription.IndependentBlendEnable = false;
            // target 0
            {
                m_BlendStateDescription.RenderTarget[0].IsBlendEnabled = true;
                // These calls come after the restore, so the restore cannot overwrite them. One /
                // InverseSourceAlpha gives result = src + dst * (1 - srcAlpha); e.g. src 0.4 with
                // alpha 0.4 over dst 1.0 gives 0.4 + 0.6 = 1.0.
                SetHardwareState(HardwareStateType.AlphaBlendOperation, BlendOperation.Add);
                SetHardwareState(HardwareStateType.BlendOperation, BlendOperation.Add);
                SetHardwareState(HardwareStateType.SourceBlend, BlendOption.One);
                SetHardwareState(HardwareStateType.SourceAlphaBlend, BlendOption.One);
                SetHardwareState(HardwareStateType.DestinationBlend, BlendOption.InverseSourceAlpha);
                SetHardwareState(HardwareStateType.DestinationAlphaBlend, BlendOption.InverseSourceAlpha);
            }
            SetHardwareState(HardwareStateType.CullFace, true);
            SetHardwareState(HardwareStateType.ScissorTest, true);
            // Unbind master texture
            if (m_SamplerStateCurrent != null)
            {
                // Both slot 0 and the cache are cleared, so the next comparison against
                // m_SamplerStateCurrent sees a mismatch and binds its sampler again.
                m_D3DDevice.PixelShader.SetSampler(0, null);
                m_SamplerStateCurrent = null;
            }
            // Only the back buffer is bound here, with no depth-stencil view, unlike the
            // UseMasterTexture false path of BeginCanvasRendering3D.
            m_D3DDevice.OutputMerger.SetRenderTargets(m_RenderTargetBackBuffer);
        }

        /// <summary>
        /// Draws the master textures from BeginCanvasRendering3D onto the back buffer as one
        /// textured quad covering rectangle, which also becomes the viewport. Blend, depth-stencil,
        /// sampler, shader and input state are set up directly here. Afterwards the blend
        /// description, the shader-resource slots, culling and scissor are restored or reset.
        /// </summary>
        public override void DrawFilledRectangle(RectangleRD rectangle)
        {
            RestoreFromRenderCanvas();
            // Save current blend state description
            m_SavedBlendStateDescription = m_BlendStateDescription;
            m_BlendStateDescription = SetBlendBlockDefault(m_BlendStateDescription);
            m_BlendStateDescription.IndependentBlendEnable = false;
            m_BlendStateDescription.RenderTarget[0].IsBlendEnabled = true;
            m_BlendStateDescription.RenderTarget[0].BlendOperation = BlendOperation.Add;
            m_BlendStateDescription.RenderTarget[0].AlphaBlendOperation = BlendOperation.Add;
            // This is standard alpha-over blending: result = src * srcAlpha + dst * (1 -
            // srcAlpha). E.g. src 1.0 with alpha 0.25 over dst 0.0 gives 0.25.
            m_BlendStateDescription.RenderTarget[0].SourceBlend = BlendOption.SourceAlpha;
            m_BlendStateDescription.RenderTarget[0].SourceAlphaBlend = BlendOption.SourceAlpha;
            m_BlendStateDescription.RenderTarget[0].DestinationBlend = BlendOption.InverseSourceAlpha;
            m_BlendStateDescription.RenderTarget[0].DestinationAlphaBlend = BlendOption.InverseSourceAlpha;
            m_BlendStateDescription.RenderTarget[0].RenderTargetWriteMask = SharpDX.Direct3D11.ColorWriteMaskFlags.All;
            m_BlendStateDescription.RenderTarget[1].IsBlendEnabled = false;
            m_BlendStateDescription.RenderTarget[2].IsBlendEnabled = false;
            // The blend state object is built from the description and bound at once, and
            // m_BlendStateChanged is then cleared. The previous custom state is disposed first, so
            // only one is held at a time.
            if (m_BlendStateCustom != null)
                m_BlendStateCustom.Dispose();
            m_BlendStateCustom = new BlendState(m_Device, m_BlendStateDescription);
            ResourceProvider.SetDebugName(m_BlendStateCustom, m_D3DDevice);
            m_D3DDevice.OutputMerger.SetBlendState(m_BlendStateCustom);
            m_CurrentBlendState = m_BlendStateCustom;
            m_BlendStateChanged = false;
            SetHardwareState(HardwareStateType.CullFace, true);
            SetHardwareState(HardwareStateType.BackgroundRenderState, BackgroundRenderState.Background);
            SetViewport(rectangle);
            // Depth test without stencil
            DepthStencilStateDescription depthStencilDescription = new DepthStencilStateDescription();
            // The stencil faces and masks are carried over from the current state before it is
            // disposed; the depth fields are then overwritten with a LessEqual test and full depth
            // writes.
            if (m_DepthStencilState != null)
            {
                DepthStencilStateDescription currentDescription = m_DepthStencilState.Description;
                depthStencilDescription.BackFace = currentDescription.BackFace;
                depthStencilDescription.FrontFace = currentDescription.FrontFace;
                depthStencilDescription.IsStencilEnabled = currentDescription.IsStencilEnabled;
                depthStencilDescription.StencilReadMask = currentDescription.StencilReadMask;
                depthStencilDescription.StencilWriteMask = currentDescription.StencilWriteMask;
                SafeDispose(ref m_DepthStencilState);
            }
            depthStencilDescription.DepthComparison = Comparison.LessEqual;
            depthStencilDescription.DepthWriteMask = DepthWriteMask.All;
            depthStencilDescription.IsDepthEnabled = true;
            depthStencilDescription.IsStencilEnabled = false;
            SafeDispose(ref m_DepthStencilState);
            m_DepthStencilState = new DepthStencilState(m_Device, depthStencilDescription);
            // A stencil reference of 1 is passed; with stencil disabled, it has no effect on the
            // test.
            m_D3DDevice.OutputMerger.SetDepthStencilState(m_DepthStencilState, 1);
            // The back buffer replaces the master textures as the render target here, before the
            // same textures are bound below as shader inputs.
            m_D3DDevice.OutputMerger.SetRenderTargets(m_DepthsStencilView, m_RenderTargetBackBuffer);
            if (m_SamplerState0 == null || m_SamplerState0.IsDisposed)
                UpdateSamplerStates(false);
            SetSampler(0, SamplerState.AddressU, AddressRepeat.ClampToEdge);
            SetSampler(0, SamplerState.AddressV, AddressRepeat.ClampToEdge);
            SetSampler(0, SamplerState.MinFilter, TextureFilter.Linear);
            SetSampler(0, SamplerState.MagFilter, TextureFilter.Linear);
            if(m_SamplerStateCurrent != m_SamplerState0)
            {
                m_D3DDevice.PixelShader.SetSampler(0, m_SamplerState0);
                m_SamplerStateCurrent = m_SamplerState0;
            }
            if (m_PrimitiveTopology != PrimitiveTopology.TriangleStrip)
            {
                m_PrimitiveTopology = PrimitiveTopology.TriangleStrip;
                m_D3DDevice.InputAssembler.PrimitiveTopology = m_PrimitiveTopology;
            }
            if(m_InputLayout != m_InputLayoutNoShadowCoordArray)
            {
                m_InputLayout = m_InputLayoutNoShadowCoordArray;
                m_D3DDevice.InputAssembler.InputLayout = m_InputLayout;
            }
            if(m_VertexShader != m_VertexShaderNoShadowCoordArray)
            {
                m_VertexShader = m_VertexShaderNoShadowCoordArray;
                m_D3DDevice.VertexShader.Set(m_VertexShader);
            }
            // The smooth pixel shader variant is used for any anti-alias state other than off.
            if (m_AntiAliasState == AntiAliasState.AntiAliasOff)
            {
                if (m_PixelShader != m_PixelShader_NoShadowCoordArray)
                {
                    m_PixelShader = m_PixelShader_NoShadowCoordArray;
                    m_D3DDevice.PixelShader.Set(m_PixelShader);
                }
            }
            else
            {
                if (m_PixelShader != m_PixelShader_NoShadowCoordArray_Smooth)
                {
                    m_PixelShader = m_PixelShader_NoShadowCoordArray_Smooth;
                    m_D3DDevice.PixelShader.Set(m_PixelShader);
                }
            }
            // Slots 4, 5 and 6 receive the color, visibility and depth textures that
            // BeginCanvasRendering3D rendered into.
            m_D3DDevice.PixelShader.SetShaderResource(4, m_RenderMasterTextureSRVPlain);// SRV COLOR
            m_D3DDevice.PixelShader.SetShaderResource(5, m_RenderMasterTextureSRVFinal);// SRV VISIBILITY
            m_D3DDevice.PixelShader.SetShaderResource(6, m_RenderMasterTextureSRVDepth);// SRV DEPTH
            Int32 color = ColorRD.White.GetARBG();
            const float leftTexture = 0;
            const float topTexture = 0;
            const float rightTexture = 1;
            const float bottomTexture = 1;
            // For Left 10, Top 20, Width 100 and Height 50, the corners are bottom left (10,70),
            // top left (10,20), bottom right (110,70) and top right (110,20). Texture v is 0 at
            // the top and 1 at the bottom.
            float leftVertex = rectangle.Left;
            float width = rectangle.Width;
            float height = rectangle.Height;
            float topVertex = rectangle.Top;
            //  Fixed points are: top left corner and width and height.
            FloatVAV[] cubeVavArray = new FloatVAV[]
            {
                new FloatVAV(leftVertex, topVertex + height,  0.0f, 1.0f, color, leftTexture, bottomTexture),          // Bottom left. 
			    new FloatVAV(leftVertex, topVertex,           0.0f, 1.0f, color, leftTexture, topTexture),             // Top left. 
			    new FloatVAV(leftVertex + width, topVertex + height,  0.0f, 1.0f, color, rightTexture, bottomTexture), // Bottom right. 
			    new FloatVAV(leftVertex + width, topVertex,           0.0f, 1.0f, color, rightTexture, topTexture)	  // Top right 
            };
            DrawEntity drawEntity = new DrawEntity(this);
            drawEntity.FloatVAVArray = cubeVavArray;
            drawEntity.Topology = PrimitiveTopology.TriangleStrip;
            // Under TriangleStrip, indices 0,1,2,3 form the triangles (0,1,2) and (1,2,3): bottom
            // left, top left, bottom right, then top left, bottom right, top right. Together they
            // cover the rectangle.
            drawEntity.Indices = new uint[] { 0, 1, 2, 3 };
            SetNewArrayFlag(ref drawEntity, false);
            BindVertexBuffer(drawEntity, true);
            // An index buffer is made only when the entity has indices and either marks them as
            // new or has no buffer yet. Without a buffer, the non-indexed draw below is used.
            if (drawEntity.Indices != null && drawEntity.Indices.Length != 0)
            {
                if (drawEntity.NewIndexArray || drawEntity.iBufferChart == null)
                    CreateIndexBuffer(ref drawEntity);
            }
            if (drawEntity.iBufferChart != null)
            {
                ResourceProvider.SetDebugName(m_D3DDevice, drawEntity.iBufferChart);
                m_D3DDevice.InputAssembler.SetIndexBuffer(drawEntity.iBufferChart, SharpDX.DXGI.Format.R32_UInt, 0);
                m_D3DDevice.DrawIndexed(drawEntity.ElementsInIndexBuffer, 0, 0);
            }
            else
            {
                //Draw without indexbuffer. Rarely used. 
                m_D3DDevice.Draw(drawEntity.ElementsInDrawArray, 0);
            }
            // The entity is created on each call and disposed right after its single draw.
            drawEntity.Dispose();
            // Restore saved blend state description
            m_BlendStateDescription = m_SavedBlendStateDescription;
            m_BlendStateChanged = true;
            // The master textures are removed from slots 4 to 6 so the next BeginCanvasRendering3D
            // can bind them again as render targets.
            m_D3DDevice.PixelShader.SetShaderResource(4, null);
            m_D3DDevice.PixelShader.SetShaderResource(5, null);
            m_D3DDevice.PixelShader.SetShaderResource(6, null);
            SetHardwareState(HardwareStateType.CullFace, false);
            SetHardwareState(HardwareStateType.ScissorTest, false);
            // Scissor is turned off both through SetHardwareState and directly in the rasterizer
            // description, with its changed flag set. Only then does SetScissorFromClippingRect_3D
            // apply the stored clipping rectangle.
            m_RasterizerStateDescription.IsScissorEnabled = false;
            m_RasterizerStateChanged = true;
            SetScissorFromClippingRect_3D();
        }

        /// <summary>
        /// Builds a new index array in which CopySortedTriangleIndices fills triangle i from
        /// sortedTriangles, with triangles handled in parallel; index is then replaced rather than
        /// changed in place. A ref parameter cannot be captured by a lambda, so the arrays are
        /// passed through locals. Only index.Length / 3 triangles are handled, e.g. 10 indices give
        /// 3.
        /// </summary>
        private void ReorderTriangleIndices(ref uint[] index, TriangleSortData[] sortedTriangles)
        {
            uint[] sourceIndices = index;
            uint[] sortedIndices = new uint[index.Length];
            Parallel.For(0, index.Length / 3, i => CopySortedTriangleIndices(sortedTriangles, sourceIndices, sortedIndices, i));
            index = sortedIndices;
        }

        /// <summary>
        /// Merges sorted runs of m_TriangleSortData into m_TriangleSortDataMerged by repeatedly
        /// taking the run whose current head has the greatest Depth. Run r covers positions
        /// runPositions[r] through runEnds[r], inclusive, and runPositions is advanced in place as
        /// entries are taken. The output is in descending depth order only if each run is already
        /// descending. capacity only sets the starting size of the tie list.
        /// </summary>
        private void MergeSortedTriangleRuns(int[] runPositions, int[] runEnds, int capacity)
        {
            List<int> equalRuns = new List<int>(capacity);
            int mergedCount = 0;
            // Each round emits the best head plus every head tied with it, so one round can emit
            // several entries. The loop stops once the merged array is full, or after as many
            // rounds as there are entries.
            for (int round = 0; round < m_TriangleSortData.Length; round++)
            {
                int bestRun = 0;
                float bestDepth = float.MinValue;
                int firstRun = 0;
                // Finds the first run that still has entries, so the scan below starts there.
                for (int run = 0; run < runPositions.Length; run++)
                {
                    if (runPositions[run] <= runEnds[run])
                    {
                        firstRun = run;
                        break;
                    }
                }
                for (int run = firstRun; run < runPositions.Length; run++)
                {
                    int position = runPositions[run];
                    if (position <= runEnds[run])
                    {
                        // A strictly deeper head replaces the best and drops earlier ties, while
                        // an equal one is queued. E.g. with heads 5, 7, 7 in runs 0, 1, 2, run 0
                        // and then run 1 become best, and run 2 ties, so this round emits run 1's
                        // entry and then run 2's.
                        if (bestDepth < m_TriangleSortData[position].Depth)
                        {
                            bestRun = run;
                            bestDepth = m_TriangleSortData[position].Depth;
                            equalRuns.Clear();
                        }
                        else if (m_TriangleSortData[position].Depth == bestDepth)
                        {
                            equalRuns.Add(run);
                        }
                    }
                }
                if (0 <= bestRun)
                {
                    m_TriangleSortDataMerged[mergedCount++] = m_TriangleSortData[runPositions[bestRun]];
                    runPositions[bestRun]++;
                }
                for (int k = 0; k < equalRuns.Count; k++)
                {
                    int run = equalRuns[k];
                    m_TriangleSortDataMerged[mergedCount++] = m_TriangleSortData[runPositions[run]];
                    runPositions[run]++;
                }
                if (m_TriangleSortDataMerged.Length == mergedCount)
                    break;
                equalRuns.Clear();
            }
        }

        /// <summary>
        /// Orders triangles by the depth that CalculateTriangleDepth computes against
        /// cameraPosition, using TriangleSortData's own comparison in Array.Sort. For indexed
        /// geometry, only indices is replaced, with a reordered copy. For non-indexed geometry,
        /// vertices is replaced with a reordered copy and indices stays null.
        /// </summary>
        private void SortTrianglesByDepth<T>(ref T[] vertices, ref uint[] indices, Vector3 cameraPosition) where T : IVertexPosition
        {
            // The triangle count comes from the index count when indices exist, and otherwise from
            // the vertex count; e.g. 30 indices give 10 triangles, whatever the vertex count. With
            // both null the count is 0, and vertices ends up as an empty array rather than null.
            int count = indices != null ? indices.Length : vertices != null ? vertices.Length : 0;
            int triangleCount = count / 3;
            // The sort and merge buffers live in fields and are reallocated only when the triangle
            // count changes. Repeated sorts of same-sized meshes therefore reuse them, and every
            // call on this object shares these arrays.
            if (m_TriangleSortData == null || m_TriangleSortData.Length != triangleCount)
            {
                m_TriangleSortData = new TriangleSortData[triangleCount];
                m_TriangleSortDataMerged = new TriangleSortData[triangleCount];
            }
            // Locals stand in for the ref parameters, which the lambdas cannot capture.
            TriangleSortData[] sortData = m_TriangleSortData;
            T[] sourceVertices = vertices;
            uint[] sourceIndices = indices;
            Parallel.For(0, triangleCount, i => CalculateTriangleDepth(sortData, sourceVertices, sourceIndices, cameraPosition, i));
            Array.Sort(sortData, 0, sortData.Length);
            if (indices != null)
            {
                ReorderTriangleIndices(ref indices, sortData);
                return;
            }
            T[] sortedVertices = new T[count];
            Parallel.For(0, triangleCount, i => CopySortedTriangleVertices(sortData, sourceVertices, sortedVertices, i));
            vertices = sortedVertices;
        }

        /// <summary>
        /// Sets up the device to draw vbuffer as a line strip, with the surface-scatter pixel
        /// shader and the color palette texture in vertex-shader slot 3. A null vbuffer leaves all
        /// state untouched. Each stage is set only when its cached field differs, so those fields
        /// must keep matching the device.
        /// </summary>
        private void BindNormalsLineStrip(VBuffer vbuffer, bool unIndexedNormals, float edgeWidth)
        {
            if (vbuffer == null)
                return;
            if (m_PrimitiveTopology != PrimitiveTopology.LineStrip)
            {
                m_PrimitiveTopology = PrimitiveTopology.LineStrip;
                m_D3DDevice.InputAssembler.PrimitiveTopology = m_PrimitiveTopology;
            }
            // Unindexed data uses a 4-byte stride per vertex. It uses the V4 geometry shader only
            // when edgeWidth is above 1, and V3 otherwise; e.g. edgeWidth 1.0 picks V3 and 1.5
            // picks V4.
            if (unIndexedNormals)
            {
                if (m_InputLayout != m_InputLayoutUnIndexedNormalsTexturePos)
                {
                    m_InputLayout = m_InputLayoutUnIndexedNormalsTexturePos;
                    m_D3DDevice.InputAssembler.InputLayout = m_InputLayout;
                }
                if (m_VertexShader != m_VertexShaderUnIndexedNormalsTexturePos)
                {
                    m_VertexShader = m_VertexShaderUnIndexedNormalsTexturePos;
                    m_D3DDevice.VertexShader.Set(m_VertexShader);
                }
                if (1.0f < edgeWidth)
                {
                    if (m_GeometryShader != m_GeometryShaderWireframeVaV4)
                    {
                        m_GeometryShader = m_GeometryShaderWireframeVaV4;
                        m_D3DDevice.GeometryShader.Set(m_GeometryShader);
                    }
                }
                else if (m_GeometryShader != m_GeometryShaderWireframeVaV3)
                {
                    m_GeometryShader = m_GeometryShaderWireframeVaV3;
                    m_D3DDevice.GeometryShader.Set(m_GeometryShader);
                }
                m_D3DDevice.InputAssembler.SetVertexBuffers(0, new VertexBufferBinding(vbuffer.Buffer, 4, 0));
            }
            else
            {
                // Indexed data uses an 8-byte stride and always the V4 geometry shader, whatever
                // edgeWidth is.
                if (m_InputLayout != m_InputLayoutIndexedNormalsTexturePos)
                {
                    m_InputLayout = m_InputLayoutIndexedNormalsTexturePos;
                    m_D3DDevice.InputAssembler.InputLayout = m_InputLayout;
                }
                if (m_VertexShader != m_VertexShaderIndexedNormalsTexturePos)
                {
                    m_VertexShader = m_VertexShaderIndexedNormalsTexturePos;
                    m_D3DDevice.VertexShader.Set(m_VertexShader);
                }
                if (m_GeometryShader != m_GeometryShaderWireframeVaV4)
                {
                    m_GeometryShader = m_GeometryShaderWireframeVaV4;
                    m_D3DDevice.GeometryShader.Set(m_GeometryShader);
                }
                m_D3DDevice.InputAssembler.SetVertexBuffers(0, new VertexBufferBinding(vbuffer.Buffer, 8, 0));
            }
            if (m_PixelShader != m_SurfaceScatterPixelShader3D)
            {
                m_PixelShader = m_SurfaceScatterPixelShader3D;
                m_D3DDevice.PixelShader.Set(m_PixelShader);
            }
            m_D3DDevice.VertexShader.SetShaderResource(3, m_ColorPaletteTextureResourceView);
        }

        /// <summary>
        /// Writes the series of a chart into grid's vertex buffer in one map, with series count
        /// descriptor.Color.Length. The buffer is mapped with WriteDiscard, so its earlier contents
        /// are not kept, and series i is written from float offset descriptor.vertexOffset[i]. Its
        /// source is the first non-null of doubleArrays[i], floatArrays[i] and
        /// doubleArrayArrays[i]; a series with all three null is skipped. Both pending flags are
        /// cleared and hasTexturePositionDatas is set before unmapping.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal unsafe void UpdateVBufChartWithPrecalculatedValues(GridType grid, double[][,] doubleArrays, float[][][] floatArrays, double[][][,] doubleArrayArrays, DrawEntity.Descriptor descriptor)
        {
            DataBox dataBox;
            // Map and unmap each lock on the device object, so they do not interleave with other
            // code that locks it; the writes in between run outside the lock.
            lock(m_D3DDevice) dataBox = m_D3DDevice.MapSubresource(grid.vbufChart.Buffer, 0, MapMode.WriteDiscard, MapFlags.None);
            grid.pendingUpdate = false;
            descriptor.pendingUpdate = false;
            // Pointer arithmetic counts floats, so a vertexOffset of 10 starts a series 40 bytes
            // into the buffer.
            float* destination = (float*)dataBox.DataPointer.ToPointer();
            int count = descriptor.Color.Length;
            // Series are written in parallel only when useParallel is set and there are at least
            // two. This relies on the vertexOffset regions of different series not overlapping.
            if (descriptor.useParallel && 1 < count)
            {
                Parallel.For(0, count, delegate (int i)
                {
                    if (doubleArrays[i] != null)
                        UpdateVBufChartWithPrecalculatedValues(doubleArrays[i], descriptor, i, destination + descriptor.vertexOffset[i]);
                    else if (floatArrays[i] != null)
                        UpdateVBufChartWithPrecalculatedValues(floatArrays[i], descriptor, i, destination + descriptor.vertexOffset[i]);
                    else if (doubleArrayArrays[i] != null)
                        UpdateVBufChartWithPrecalculatedValues(doubleArrayArrays[i], descriptor, i, destination + descriptor.vertexOffset[i]);
                });
            }
            else
            {
                for (int i = 0; i < count; i++)
                {
                    if (doubleArrays[i] != null)
                        UpdateVBufChartWithPrecalculatedValues(doubleArrays[i], descriptor, i, destination + descriptor.vertexOffset[i]);
                    else if (floatArrays[i] != null)
                        UpdateVBufChartWithPrecalculatedValues(floatArrays[i], descriptor, i, destination + descriptor.vertexOffset[i]);
                    else if (doubleArrayArrays[i] != null)
                        UpdateVBufChartWithPrecalculatedValues(doubleArrayArrays[i], descriptor, i, destination + descriptor.vertexOffset[i]);
                }
            }
            grid.hasTexturePositionDatas = true;
            lock(m_D3DDevice) m_D3DDevice.UnmapSubresource(grid.vbufChart.Buffer, 0);
        }

        /// <summary>
        /// Copies one series from a ring of rows, each holding two x,y pairs in columns 0 to 3,
        /// starting at row startIndex and wrapping to row 0 after the last row. x values are
        /// shifted by the first row's x and scaled by amplitude[series,0]; y values are shifted by
        /// offset[series,1] and scaled by amplitude[series,1]. Nothing is written when itemCount or
        /// pointCount is below 1.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static unsafe void UpdateVBufChartWithPrecalculatedValues(double[,] data, DrawEntity.Descriptor descriptor, int series, float* destination)
        {
            if (data == null || descriptor.itemCount[series] < 1 || descriptor.pointCount[series] < 1)
                return;
            int length = data.GetLength(0);
            int row = descriptor.startIndex[series];
            _ = descriptor.endIndex[series];
            // E.g. with firstX 100, amplitude 0.5, offset 10 and amplitude2 2, the row (104, 13,
            // 106, 12) becomes 2, 6, 3, 4.
            double firstX = data[row, 0];
            double amplitude = descriptor.amplitude[series, 0];
            double offset = descriptor.offset[series, 1];
            double amplitude2 = descriptor.amplitude[series, 1];
            *(destination++) = (float)((data[row, 0] - firstX) * amplitude);
            *(destination++) = (float)((data[row, 1] - offset) * amplitude2);
            *(destination++) = (float)((data[row, 2] - firstX) * amplitude);
            *(destination++) = (float)((data[row, 3] - offset) * amplitude2);
            // After the first row, pointCount / 2 more rows follow, so 1 + pointCount / 2 rows of
            // four floats are written. E.g. pointCount 6 with 10 rows, starting at row 8, writes
            // rows 8, 9, 0 and 1.
            int remaining = descriptor.pointCount[series] / 2;
            while (0 < remaining--)
            {
                row++;
                if (row == length)
                    row = 0;
                *(destination++) = (float)((data[row, 0] - firstX) * amplitude);
                *(destination++) = (float)((data[row, 1] - offset) * amplitude2);
                *(destination++) = (float)((data[row, 2] - firstX) * amplitude);
                *(destination++) = (float)((data[row, 3] - offset) * amplitude2);
            }
        }

        /// <summary>
        /// Copies one series spread over a ring of two-column chunks, beginning at chunk
        /// startIndex, row startLoc, and wrapping to chunk 0 after the last chunk. Every x value is
        /// measured from the x at the starting row of the first chunk, using the same scaling as
        /// the single-array overload.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static unsafe void UpdateVBufChartWithPrecalculatedValues(double[][,] data, DrawEntity.Descriptor descriptor, int series, float* destination)
        {
            if (data == null || descriptor.itemCount[series] < 1 || descriptor.pointCount[series] < 1)
                return;
            int arrayIndex = descriptor.startIndex[series];
            _ = descriptor.endIndex[series];
            int startLoc = descriptor.startLoc[series];
            int pointCount = descriptor.pointCount[series];
            double[,] array = data[arrayIndex];
            int length = array.GetLength(0);
            bool done = false;
            // With useNewArr, when the whole series fits in the first chunk, exactly pointCount
            // rows are written and the method returns after them.
            if (descriptor.useNewArr[series] && startLoc + pointCount <= length)
            {
                length = startLoc + pointCount;
                done = true;
            }
            double firstX = array[startLoc, 0];
            double amplitude = descriptor.amplitude[series, 0];
            double offset = descriptor.offset[series, 1];
            double amplitude2 = descriptor.amplitude[series, 1];
            for (int i = startLoc; i < length; i++)
            {
                *(destination++) = (float)((array[i, 0] - firstX) * amplitude);
                *(destination++) = (float)((array[i, 1] - offset) * amplitude2);
            }
            if (done)
                return;
            // Further chunks are appended whole until at least pointCount rows are written, and
            // only with useNewArr is the final chunk cut so the total equals pointCount. E.g. with
            // chunks of 100, startLoc 90, pointCount 25 and useNewArr: 10 rows come from the first
            // chunk, written becomes 110, and the next chunk is cut by 85 to 15 rows, for 25 in
            // total. Without useNewArr the same input writes 110 rows.
            int written = length - startLoc;
            int arrayCount = data.GetLength(0);
            while (!done)
            {
                if (pointCount <= written)
                    break;
                arrayIndex++;
                if (arrayIndex == arrayCount)
                    arrayIndex = 0;
                array = data[arrayIndex];
                length = array.GetLength(0);
                written += length;
                if (descriptor.useNewArr[series] && pointCount < written)
                {
                    length -= written - pointCount;
                    done = true;
                }
                for (int j = 0; j < length; j++)
                {
                    *(destination++) = (float)((array[j, 0] - firstX) * amplitude);
                    *(destination++) = (float)((array[j, 1] - offset) * amplitude2);
                }
            }
        }

        /// <summary>
        /// Copies raw floats for one series, with no scaling, from a ring of float chunks. It
        /// starts at chunk startIndex, position startLoc, and stops after chunk endIndex or once
        /// pointCount values are written; here pointCount counts single floats.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static unsafe void UpdateVBufChartWithPrecalculatedValues(float[][] data, DrawEntity.Descriptor descriptor, int series, float* destination)
        {
            int pointCount = descriptor.pointCount[series];
            if (data == null || descriptor.itemCount[series] < 1 || pointCount < 1)
                return;
            int arrayIndex = descriptor.startIndex[series];
            int lastArrayIndex = descriptor.endIndex[series];
            int startLoc = descriptor.startLoc[series];
            int end = data[arrayIndex].Length;
            // With useNewArr and pointCount below the first chunk's length, the first copy ends at
            // startLoc + pointCount, clamped to the chunk. If that fits, lastArrayIndex is set to
            // this chunk, so no later chunk is read. Without useNewArr, the first chunk is copied
            // from startLoc to its end regardless of pointCount.
            if (descriptor.useNewArr[series] && pointCount < end)
            {
                end = startLoc + pointCount;
                if (data[arrayIndex].Length < end)
                    end = data[arrayIndex].Length;
                else
                    lastArrayIndex = arrayIndex;
            }
            for (int i = startLoc; i < end; i++)
                *(destination++) = data[arrayIndex][i];
            int written = end - startLoc;
            int arrayCount = data.GetLength(0);
            // The post-increment compares the chunk just finished with lastArrayIndex before
            // moving on. E.g. with chunks of 8, startIndex 2, startLoc 6, endIndex 3 and
            // pointCount 5: 2 floats come from chunk 2 and 3 from chunk 3. Chunk 3 then equals
            // lastArrayIndex, and the loop ends.
            while (arrayIndex++ != lastArrayIndex && written < pointCount)
            {
                if (arrayIndex == arrayCount)
                    arrayIndex = 0;
                end = data[arrayIndex].Length;
                int j = 0;
                while (j < end && written++ < pointCount)
                {
                    *(destination++) = data[arrayIndex][j];
                    j++;
                }
            }
        }
    }
}

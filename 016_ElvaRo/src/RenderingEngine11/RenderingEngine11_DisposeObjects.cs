/*
 * Releases the Direct3D 11 engine's GPU, Direct2D and WPF interop resources in a fixed order, and
 * copies sampler settings into a caller's description. DisposeObjects works from the outside in.
 * It releases the Direct2D layer, effects, buffers, shaders, input layouts, views and textures
 * first. The Direct3D 9 bridge for WPF comes next, then state objects, adapter, factory and swap
 * chain, and the immediate context and device last. Cached "last bound" state references are
 * cleared so nothing keeps pointing at released objects. UpdateSamplerStateFromSampler reads the
 * live sampler's description and leaves the destination untouched when no sampler exists.
 */
using System;
using System.Linq;
using ElvaRo.RenderingEngine;
using SharpDX.Direct3D11;
using SharpDX.Direct3D9;
using SharpDX.DXGI;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.RenderingEngine11
{
    partial class RenderingEngine11 : RenderingEngineBase, IDebugRE
    {
        #region Dispose

        /// <summary>
        /// Must leave every field in a released or null state so a later initialisation can rebuild
        /// from scratch. Most fields go through DisposeItem by reference. The rest are only
        /// dereferenced, because other code or the texture container owns them.
        /// </summary>
        private void DisposeObjects()
        {
            // Direct2D is torn down first, before any of the Direct3D 11 objects below are
            // released.
            DeInitD2D();
            DisposeItem(ref m_BufferBlendStateForText);

            // The named effect fields are only cleared when the list exists and has entries. If
            // the list is null or empty, those fields keep whatever they held.
            if (null != m_listShaderEffects && 0 < m_listShaderEffects.Count)
            {
                foreach (Shaders11.ShaderEffectBase effect in m_listShaderEffects)
                {
                    effect.Dispose();
                }
                m_effectBasic = null;
                m_effectBasicSolidColor = null;
                m_effectBlurEdgeDetect = null;
                m_effectBlurMultiplyAlpha = null;
                m_effectIntensity = null;
                m_effectMultiColorLine = null;
                m_effectPersistenceIntensityDecode = null;
                m_effectPersistenceIntensityEncode = null;
            }

            // A negative index means no render target slot is held in the texture container, so
            // there is nothing to hand back.
            if (m_iRenderTarget >= 0)
            {
                m_TextureUVContainer.DisposeItem(ref m_iRenderTarget);
            }
            // These references are dropped, not disposed; this method does not release their
            // lifetime.
            m_renderTarget = null;
            m_writableBitmap = null;
            m_imageNew = null;

            m_lastBlendState = null;

            DisposeItem(ref m_blendState);

            // DisposeNullSafe tolerates a null field, and the explicit null assignment afterwards
            // stops a second call from disposing the same object twice.
            m_drawDataDrawRotatedBorder.DisposeNullSafe();
            m_drawDataDrawRotatedBorder = null;
            m_ddDrawCheckBox.DisposeNullSafe();
            m_ddDrawCheckBox = null;
            m_ddDrawMapTexture.DisposeNullSafe();
            m_ddDrawMapTexture = null;
            m_ddDrawTexture1.DisposeNullSafe();
            m_ddDrawTexture1 = null;
            m_ddDrawTextureMirror.DisposeNullSafe();
            m_ddDrawTextureMirror = null;
            m_ddVertexAndIndexBuffer.DisposeNullSafe();
            m_ddVertexAndIndexBuffer = null;
            DisposeItem(ref m_bufferVertex_DrawRect);
            DisposeItem(ref m_bufferIndex_DrawRect);
            // This buffer is replaced with a fresh instance instead of being disposed, so later
            // code never finds it null.
            m_bufferPerObject3D = new ConstantBufferPer3DObject_buffer();

            DisposeItem(ref m_ddDrawRotatedTexturedRect);

            DisposeItem(ref m_crGeometryShaderParticle);
            DisposeItem(ref m_crGeometryShaderLineList);
            DisposeItem(ref m_crGeometryShaderLineListRounded);
            DisposeItem(ref m_crGeometryShaderLineListBeginRounded);
            DisposeItem(ref m_crGeometryShaderLineListValue);
            DisposeItem(ref m_crGeometryShaderLineListRoundedValue);
            DisposeItem(ref m_crGeometryShader3DPointToRect2D);
            DisposeItem(ref m_crGeometryShaderValue);

            DisposeItem(ref m_crPixelShader_PS);
            DisposeItem(ref m_crPixelShader_PSTexture);
            DisposeItem(ref m_crPixelShader_PSTexturePaletted);

            DisposeItem(ref m_crPixelShader3D_PS);
            DisposeItem(ref m_crPixelShader3D_PS_Material);
            DisposeItem(ref m_crPixelShader3D_PS_MaterialTex);
            DisposeItem(ref m_crPixelShader3DClipAndColor);

            DisposeItem(ref m_crPixelShaderValue_PS);

            DisposeItem(ref m_crVertexShader_VS);
            DisposeItem(ref m_crVertexShader_VSGSLine);
            DisposeItem(ref m_crVertexShader_VSInstanced);
            DisposeItem(ref m_crVertexShader_VSInstanced3D);
            DisposeItem(ref m_crVertexShader_VSInstanced3DFor2DShapes);
            DisposeItem(ref m_crVertexShader_VSTexture);
            DisposeItem(ref m_crVertexShader_VSTextureInstanced);

            DisposeItem(ref m_crVertexShader_VSPosColor3DPasstrough);       // used in cube legend

            DisposeItem(ref m_crVertexShader3D_VS);
            DisposeItem(ref m_crVertexShader3D_VS_Material);
            DisposeItem(ref m_crVertexShader3D_VS_MaterialTex);
            DisposeItem(ref m_crVertexShader3D_VS_Volume);
            DisposeItem(ref m_crVertexShader3DHairline_VS);
            DisposeItem(ref m_crVertexShader3DPosColor_VS);
            DisposeItem(ref m_crVertexShaderValue_VS);

            DisposeItem(ref m_vertexShaderMultiSector);

            DisposeItem(ref m_crPixelShaderFloatArray);
            DisposeItem(ref m_crVertexShaderFloatArray);
            DisposeItem(ref m_vertexShaderVSFloatArray);
            DisposeItem(ref m_pixelShaderPSFloatArray);

            DisposeItem(ref m_crPixelShaderBlendOutput);
            DisposeItem(ref m_crPixelShaderBlendOutputAA);
            DisposeItem(ref m_pixelShaderBlendOutput);
            DisposeItem(ref m_pixelShaderBlendOutputAA);

            // For OutlinedBeltSeries etc.
            DisposeItem(ref m_crVertexShaderOFXY);
            DisposeItem(ref m_vertexShaderOFXY);

            DisposeItem(ref m_vertexShaderMaterial3D);
            DisposeItem(ref m_vertexShaderVolume);
            DisposeItem(ref m_vertexShaderMaterial3DTex);

            DisposeItem(ref m_pixelShaderMaterial3D);
            DisposeItem(ref m_pixelShaderMaterial3DTex);
            DisposeItem(ref m_pixelShaderVolumeFirstPass);
            // The three second-pass volume shaders are disposed element by element. The array
            // itself must therefore be non-null and hold at least three entries here.
            DisposeItem(ref m_pixelShaderVolumeSecondPass[0]);
            DisposeItem(ref m_pixelShaderVolumeSecondPass[1]);
            DisposeItem(ref m_pixelShaderVolumeSecondPass[2]);
            DisposeItem(ref m_pixelShaderPassThrough2D);
            DisposeItem(ref m_pixelShaderPassThrough2DValue);
            DisposeItem(ref m_pixelShaderPassThrough3D);
            DisposeItem(ref m_pixelShaderTexture2D);
            DisposeItem(ref m_pixelShaderTexture2DPaletted);
            DisposeItem(ref m_pixelShaderTexture3D);
            DisposeItem(ref m_pixelShaderClipAndColor3D);

            DisposeItem(ref m_geometryShaderParticle);
            DisposeItem(ref m_geometryShaderLineList);
            DisposeItem(ref m_geometryShaderLineListRounded);
            DisposeItem(ref m_geometryShaderLineListBeginRounded);
            DisposeItem(ref m_geometryShaderLineListValue);
            DisposeItem(ref m_geometryShaderLineListRoundedValue);
            DisposeItem(ref m_geometryShaderValue);
            DisposeItem(ref m_geometryShader3DPointToRect2D);
            DisposeItem(ref m_geometryShaderLineListFloatArray);
            DisposeItem(ref m_crGeometryShaderLineListFloatArray);
            DisposeItem(ref m_geometryShaderLineListClamped);

            DisposeItem(ref m_vertexShaderGSLine);
            DisposeItem(ref m_vertexShaderHairline);

            DisposeItem(ref m_vertexShaderMaterial3D);
            DisposeItem(ref m_vertexShaderMaterial3DTex);

            DisposeItem(ref m_vertexShaderPassThrough2D);
            DisposeItem(ref m_vertexShaderPassThrough2DInstanced);
            DisposeItem(ref m_vertexShaderPassThrough2DValue);
            DisposeItem(ref m_vertexShaderBasicSolidColorWithNormals);
            DisposeItem(ref m_vertexShaderPassThrough3DHairline);
            DisposeItem(ref m_vertexShader3DInstancedPosNormalInsColorPosSize);
            DisposeItem(ref m_vertexShader3DFor2DShapesInstanced);
            DisposeItem(ref m_vertexShaderPassThrough3DPosColor);

            DisposeItem(ref m_vertexShaderTexture2D);
            DisposeItem(ref m_vertexShaderTexture2DInstanced);

            DisposeItem(ref m_vertexShaderVSPosColor3DPasstrough);          // used in cube legend

            DisposeItem(ref m_constantBufferPerRender);
            DisposeItem(ref m_bufferDirectionalLights);
            DisposeItem(ref m_bufferPointLights);
            DisposeItem(ref m_materialBuffer);
            DisposeItem(ref m_constantBufferPerObject);
            DisposeItem(ref m_constantBufferPerObject3D);
            DisposeItem(ref m_constantBufferClipPlanes);

            DisposeItem(ref m_constantBufferRoundedLine);
            DisposeItem(ref m_inputLayoutPositionColor);
            DisposeItem(ref m_inputLayoutVSHairline);
            DisposeItem(ref m_inputLayoutVSPos3DColor);
            DisposeItem(ref m_inputLayoutVSPos3DColorTexture);

            DisposeItem(ref m_inputLayoutVSPos3DWithNormalColor);
            DisposeItem(ref m_inputLayoutVSPos3DWithNormalValue);
            DisposeItem(ref m_inputLayoutVSPos3DWithValue);
            DisposeItem(ref m_inputLayoutVSPosColor);

            DisposeItem(ref m_inputLayoutVSPosColorInstanced);
            DisposeItem(ref m_inputLayoutVSPosNormalColorTexInstanced3D);
            DisposeItem(ref m_inputLayoutVSPosColorInstanced3DFor2DShapes);

            DisposeItem(ref m_inputLayoutVSPosValue);
            DisposeItem(ref m_inputLayoutVSTexture);
            DisposeItem(ref m_inputLayoutVSTextureInstanced);

            DisposeItem(ref m_inputLayoutVSVolume);
            DisposeItem(ref m_inputLayoutFloat);
            DisposeItem(ref m_inputLayoutFloatPoint);

            // Render targets are unbound from the output merger before the views and textures
            // below are disposed, so the context is no longer bound to them while they are
            // released.
            if (m_context != null)
            {
                m_context.OutputMerger.SetRenderTargets(null, (RenderTargetView)null);        // Clear render targets
            }

            DisposeItem(ref m_renderView);
            DisposeItem(ref m_sampler);

            DisposeItem(ref m_textureShaderView);

            DisposeItem(ref m_backBuffer);
            DisposeItem(ref m_auxBuffer);
            DisposeItem(ref m_saveBuffer);

            DisposeItem(ref m_t2AccumTexture);
            DisposeItem(ref m_rtvAccum);
            DisposeItem(ref m_viewForAccumTexture);

            DisposeItem(ref m_t2RevealageTexture);
            DisposeItem(ref m_rtvRevealage);
            DisposeItem(ref m_viewForRevealageTexture);

            DisposeItem(ref m_t2DepthTexture);
            DisposeItem(ref m_rtvDepth);
            DisposeItem(ref m_viewForDepthTexture);

            DisposeItem(ref m_renderViewAux);
            DisposeItem(ref m_renderViewSave);

            DisposeItem(ref m_surfaceD9Wpf);            //Obtained from m_tex2DHWNoMSWpf so use !!BEFORE!! that one when disposing
            DisposeItem(ref m_tex2DHWNoMSWpf);          //If Hardware could not be used, m_auxBuffer was used in stead so we need to handle this one too

            DisposeItem(ref m_tex2DWarpNoMSWpf);        //If Warp or other software solutions are used, exporting to WPF goes via this buffer

            DisposeItem(ref m_queryGPURendering);

            // The Direct3D 9 device is reset to a tiny windowed back buffer before it is disposed,
            // releasing its presentation surfaces first. It is skipped when the device is null or
            // already disposed.
            if (m_d9Device != null && !m_d9Device.IsDisposed)
            {
                // A 1 x 1 windowed back buffer with Discard swap effect is the smallest valid
                // setup. It uses the WPF window handle, which is why that window is disposed only
                // after this reset.
                SharpDX.Direct3D9.PresentParameters presentparams = new SharpDX.Direct3D9.PresentParameters();
                presentparams.Windowed = true;
                presentparams.SwapEffect = SharpDX.Direct3D9.SwapEffect.Discard;
                presentparams.DeviceWindowHandle = m_hWindowWPF.Handle;
                presentparams.BackBufferHeight = 1;
                presentparams.BackBufferWidth = 1;
                presentparams.PresentationInterval = PresentInterval.Default;
                try
                {
                    // A failing reset does not stop teardown. Both catch branches report the same
                    // warning through EmitEngineMessage and then fall through to disposal.
                    m_d9Device.Reset(new SharpDX.Direct3D9.PresentParameters[] { presentparams });
                }
                catch (SharpDX.SharpDXException ex)
                {
                    EmitEngineMessage(WPF.BindableCharting.MessageSeverity.Warning, WPF.BindableCharting.EngineMessageType.ResourceHandlingError, "Engine warning", "Failed to properly reset D9 device on D11 engine. This might result in unexpected behavior and/or memory leaks. Some details:\n" + ex.Message, this, this, DateTime.Now);
                }
                catch (Exception ex)
                {
                    EmitEngineMessage(WPF.BindableCharting.MessageSeverity.Warning, WPF.BindableCharting.EngineMessageType.ResourceHandlingError, "Engine warning", "Failed to properly reset D9 device on D11 engine. This might result in unexpected behavior and/or memory leaks. Some details:\n" + ex.Message, this, this, DateTime.Now);
                }
            }
            // The device is disposed before the Direct3D9Ex object it was created through.
            DisposeItem(ref m_d9Device);
            DisposeItem(ref m_d9DEx);

            // The window is released only now, because the device reset above still read its
            // handle.
            DisposeItem(ref m_hWindowWPF);

            // FreeTextures runs after the devices are gone. It releases whatever texture set that
            // helper tracks.
            FreeTextures();

            // These fields remember the last bound pipeline objects. They are cleared because
            // every object they could point to has just been released.
            m_lastInputLayout = null;
            m_lastBlendState = null;
            m_lastGS = null;
            m_lastPixelShader = null;
            m_lastVertexShader = null;

            DisposeItem(ref m_texture2DForFloatArrayOffsetsFactorsAndColors);
            DisposeItem(ref m_viewFor2DArrayForFloatArrayData);

            m_parentHandle = IntPtr.Zero;       // Owned elsewhere.

            DisposeItem(ref m_rasterizerState);

            DisposeItem(ref m_stencilTexture);
            DisposeItem(ref m_stencilState);
            DisposeItem(ref m_stencilView);
            DisposeItem(ref m_volumeSamplerState);

            // The adapter and DXGI factory are released before the swap chain and device.
            DisposeItem(ref m_adapterCurrent);
            DisposeItem(ref m_factory);

            // The buffers obtained for the swap chain are released before the swap chain itself.
            DisposeItem(ref m_Buffers);
            DisposeItem(ref m_swapChain);

            // ClearState unbinds every pipeline stage and Flush submits queued commands, so
            // deferred releases are pushed to the driver before the context goes. Both are skipped
            // if the context is missing or already disposed.
            if (m_context != null && !m_context.IsDisposed)
            {
                m_context.ClearState();
                m_context.Flush();
                DisposeItem(ref m_context);
            }
            // Device disposal is attempted at most twice. A failure on the second try is swallowed
            // so teardown never throws from here.
            try
            {
                DisposeItem(ref m_device);
            }
            catch (Exception)
            {
                try
                {
                    DisposeItem(ref m_device);
                }
                catch
                {
                    // 'try once again' then nothing is done with memory
                }
            }

            // The field is nulled whatever the outcome above, so later code sees no device even if
            // disposal failed twice.
            m_device = null;
        }


        /// <summary>
        /// Copies ten addressing, border, comparison, filter, anisotropy and level-of-detail fields
        /// from the current sampler into the caller's struct. The struct is passed by reference, so
        /// the caller's own copy is changed. For example, a sampler with Clamp on U and a
        /// MaximumLod of 4 gives the destination Clamp and 4. With no sampler, the destination
        /// keeps its values.
        /// </summary>
        private void UpdateSamplerStateFromSampler(ref SamplerStateDescription descriptionDst)
        {
            if (null != m_sampler)
            {
                // The description is read once into a local copy, and the assignments below read
                // from that snapshot.
                SamplerStateDescription descSrc = m_sampler.Description;

                descriptionDst.AddressU = descSrc.AddressU;
                descriptionDst.AddressV = descSrc.AddressV;
                descriptionDst.AddressW = descSrc.AddressW;
                descriptionDst.BorderColor = descSrc.BorderColor;
                descriptionDst.ComparisonFunction = descSrc.ComparisonFunction;
                descriptionDst.Filter = descSrc.Filter;
                descriptionDst.MaximumAnisotropy = descSrc.MaximumAnisotropy;
                descriptionDst.MaximumLod = descSrc.MaximumLod;
                descriptionDst.MinimumLod = descSrc.MinimumLod;
                descriptionDst.MipLodBias = descSrc.MipLodBias;
            }
        }

        #endregion //Dispose
    }
}

#define DEBUG_VERIFY_RENDERTARGET_VALIDITY

using System;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.Runtime.CompilerServices;
using ElvaRo;
using ElvaRo.RenderingDefinitions;
using ElvaRo.BaseObjects;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingRoutines;
using ElvaRo.MathBase;
using ElvaRo.Shaders11;
using ElvaRo.ValueConversions;
using SharpDX;
using SharpDX.Direct3D;
using SharpDX.Direct3D9;
using SharpDX.Direct3D11;
using SharpDX.DXGI;
using SharpDX.Mathematics.Interop;
using SharpDX.D3DCompiler;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Interop;
using ElvaRo.SaveImageFormat;
using ElvaRo.Controls.Map;
using ElvaRo.Computings;



namespace ElvaRo.RenderingEngine11
{
    partial class RenderingEngine11 : RenderingEngineBase, IDebugRE
    {
        #region Partial methods and all disposing

        void DisposeObjects()
        {
            // Deinitialize all related to direct2d
            DeInitD2D();

            DisposeItem(ref m_BufferBlendStateForText);

            // First all effect, so that they will remove their render states
            if (m_listShaderEffects != null && 0 < m_listShaderEffects.Count)
            {
                foreach (ShaderEffectBase sEffect in m_listShaderEffects)
                {
                    sEffect.Dispose();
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

            if (!(m_iRenderTarget < 0))
            {
                m_TextureUVContainer.DisposeItem(ref m_iRenderTarget);
            }
            m_renderTarget = null;

            m_writableBitmap = null;
            m_imageNew = null;
            m_lastBlendState = null;

            DisposeItem(ref m_blendState);

            #region DrawData11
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

            m_bufferPerObject3D = new ConstantBufferPer3DObject_buffer();

            DisposeItem(ref m_ddDrawRotatedTexturedRect);

            #endregion

            #region Compiled Shaders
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
            DisposeItem(ref m_crVertexShader_VSPosColor3DPasstrough);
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

            DisposeItem(ref m_crVertexShaderOFXY);
            DisposeItem(ref m_vertexShaderOFXY);

            DisposeItem(ref m_crVertexShaderPatternedLine);
            DisposeItem(ref m_vertexShaderPatternedLine);

            DisposeItem(ref m_crPixelShaderPatternedLine);
            DisposeItem(ref m_pixelShaderPatternedLine);
            #endregion

            #region Shaders
            DisposeItem(ref m_vertexShaderMaterial3D);
            DisposeItem(ref m_vertexShaderVolume);
            DisposeItem(ref m_vertexShaderMaterial3DTex);
            DisposeItem(ref m_pixelShaderMaterial3D);
            DisposeItem(ref m_pixelShaderMaterial3DTex);
            DisposeItem(ref m_pixelShaderVolumeFirstPass);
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
            DisposeItem(ref m_vertexShaderVSPosColor3DPasstrough);
            #endregion

            #region Input Layouts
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
            DisposeItem(ref m_inputLayoutPatternedLine);
            #endregion

            #region RenderView
            /* You may not delete your RenderTarget Resource while it is bound
             * You need to unbind your RendrTarget like this (by binding null);         */
            if (m_context != null)
            {
                m_context.OutputMerger.SetRenderTargets((DepthStencilView)null, (RenderTargetView)null);
            }

            DisposeItem(ref m_renderView);
            DisposeItem(ref m_sampler);
            DisposeItem(ref m_textureShaderView);
            #endregion

            #region Buffers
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

            #if DEBUG_VERIFY_RENDERTARGET_VALIDITY
                CheckRenderTargetValidity();
            #endif

            DisposeItem(ref m_renderViewAux);
            DisposeItem(ref m_renderViewSave);

            #endregion

            DisposeItem(ref m_surfaceD9Wpf);
            DisposeItem(ref m_tex2DHWNoMSWpf);
            DisposeItem(ref m_tex2DWarpNoMSWpf);

            DisposeItem(ref m_queryGPURendering);

            DisposeItem(ref m_d9Device);
            DisposeItem(ref m_d9DEx);

            DisposeItem(ref m_hWindowWPF);


            FreeTextures();

            m_lastInputLayout = null;
            m_lastBlendState = null;
            m_lastGS = null;
            m_lastPixelShader = null;
            m_lastVertexShader = null;

            DisposeItem(ref m_texture2DForFloatArrayOffsetsFactorsAndColors);
            DisposeItem(ref m_viewFor2DArrayForFloatArrayData);



            m_parentHandle = IntPtr.Zero;



            DisposeItem(ref m_rasterizerState);
            DisposeItem(ref m_stencilTexture);
            DisposeItem(ref m_stencilState);
            DisposeItem(ref m_stencilView);

            DisposeItem(ref m_volumeSamplerState);

            DisposeItem(ref m_adapterCurrent);
            DisposeItem(ref m_factory);
            DisposeItem(ref m_Buffers);
            DisposeItem(ref m_swapChain);



            #region Direct3D11

            if (m_context != null && !m_context.IsDisposed)
            {
                m_context.ClearState();
                m_context.Flush();

                DisposeItem(ref m_context);
            }

            try
            {
                if (m_device != null && !m_device.IsDisposed && (m_device.CreationFlags & DeviceCreationFlags.Debug) == DeviceCreationFlags.Debug)
                {
                    using (DeviceDebug dbg = new DeviceDebug(m_device))
                        dbg.ReportLiveDeviceObjects(ReportingLevel.Detail);
                }

                DisposeItem(ref m_device);
            }
            catch (Exception)
            {
                // An exception is a known issue of Direct3D. This is caused by the part that outputs the log.
                try
                {
                    DisposeItem(ref m_device);
                }
                catch
                {
                }
            }

            m_device = null;
            #endregion Direct3D11
        }

        /// <summary>
        /// Sets sampler state.
        ///  Description is only structure that is after SetAntialiasLevel call valid.
        /// </summary>
        /// <param name="descriptionDst">Current valid target states description. Source values are copied from sampler.  </param>
        private void UpdateSamplerStateFromSampler(ref SamplerStateDescription descriptionDst)
        {
            if (m_sampler != null)
            {
                SamplerStateDescription actualDescription = m_sampler.Description;

                descriptionDst.AddressU = actualDescription.AddressU;
                descriptionDst.AddressV = actualDescription.AddressV;
                descriptionDst.AddressW = actualDescription.AddressW;

                descriptionDst.BorderColor = actualDescription.BorderColor;
                descriptionDst.ComparisonFunction = actualDescription.ComparisonFunction;
                descriptionDst.Filter = actualDescription.Filter;

                descriptionDst.MaximumAnisotropy = actualDescription.MaximumAnisotropy;
                descriptionDst.MaximumLod = actualDescription.MaximumLod;
                descriptionDst.MinimumLod = actualDescription.MinimumLod;
                descriptionDst.MipLodBias = actualDescription.MipLodBias;
            }
        }

        #endregion

    }
}

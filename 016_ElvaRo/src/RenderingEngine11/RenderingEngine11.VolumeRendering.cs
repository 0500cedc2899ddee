using System;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using ElvaRo.Common;
using ElvaRo.WPF.BindableCharting;

#if USE_DX_9
using SharpDX.Direct3D9;
using SharpDX;
using SharpDX.Windows;
#else
using SharpDX;
using SharpDX.DXGI;
using SharpDX.Direct3D11;
using SharpDX.Direct3D;
using SharpDX.D3DCompiler;
using SharpDX.Mathematics;
using SharpDX.Mathematics.Interop;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using System.Linq;
using System.IO;
using Buffer = SharpDX.Direct3D11.Buffer;
#endif

namespace ElvaRo.RenderingEngine11
{
    ///------------------------------------------------------------------------------------                        
    /// <summary>2D and 3D rendering. Rendering with directx is thread-safe. </summary>
    ///------------------------------------------------------------------------------------
    internal partial class RenderingEngine11 : RenderingEngineBase, IDebugRE
    {
        #region Private Functions
        /// <summary>
        /// The following functions are for volume 
        /// The first pass 
        /// </summary>
        /// <param name="data"></param>
        private void PreDrawVolume(VolumeData11 data)
        {
            SetRenderState(RenderState.CullMode, CullMode.Front);
            if (data.m_backFace == null || data.m_backBufferRenderTargetView == null)
            {
                CreateBackFace(data);
            }
            else if (data.m_backFace.Description.Width != m_iBackBufferW || data.m_backFace.Description.Height != m_iBackBufferH)
            {
                data.m_backFace.Dispose();
                data.m_backFace = null;
                data.m_backBufferRenderTargetView.Dispose();
                data.m_backBufferRenderTargetView = null;
                CreateBackFace(data);
            }
            m_context.OutputMerger.SetRenderTargets(data.m_backBufferRenderTargetView);
            if (m_lastPixelShader != m_pixelShaderVolumeFirstPass)
            {
                m_context.PixelShader.Set(m_pixelShaderVolumeFirstPass);
                m_lastPixelShader = m_pixelShaderVolumeFirstPass;
            }
            if (m_lastGS != null)
            {
                m_context.GeometryShader.Set(null);
                m_lastGS = null;
            }
            if (m_lastPrimitiveTopology != PrimitiveTopology.TriangleList)
            {
                m_context.InputAssembler.PrimitiveTopology = SharpDX.Direct3D.PrimitiveTopology.TriangleList;
                m_lastPrimitiveTopology = SharpDX.Direct3D.PrimitiveTopology.TriangleList;
            }
            if (m_bRasterizerStateChanged)
            {
                UpdateRasterizeState();
            }
            if (m_bBlendStateChanged)
            {
                if (m_blendState != null)
                {
                    m_blendState.Dispose();
                }
                m_blendState = new BlendState(m_device, m_blendStateDescription);
                m_blendState.AssertDifferentDevices(m_context);
                m_context.OutputMerger.SetBlendState(m_blendState);
                m_lastBlendState = m_blendState;
                m_bBlendStateChanged = false;
            }
            m_context.DrawIndexed(data.m_index.Length, 0, 0);
        }

        /// <summary>
        /// This function create the backface.
        /// </summary>
        /// <param name="inputData"></param>
        private void CreateBackFace(VolumeData11 inputData)
        {
            m_volumeBackBufferDesc.Width = m_iBackBufferW;
            m_volumeBackBufferDesc.Height = m_iBackBufferH;
            if (inputData.m_backFace != null)
            {
                inputData.m_backFace.Dispose();
            }
            inputData.m_backFace = new Texture2D(m_device, m_volumeBackBufferDesc);
            if (inputData.m_backFaceResource != null)
            {
                inputData.m_backFaceResource.Dispose();
            }
            inputData.m_backFaceResource = new ShaderResourceView(m_device, inputData.m_backFace, m_textureViewDescription);
            if (inputData.m_backBufferRenderTargetView != null)
            {
                inputData.m_backBufferRenderTargetView.Dispose();
            }


            inputData.m_backBufferRenderTargetView = new RenderTargetView(m_device, inputData.m_backFace);
        }

        /// <summary>
        /// This virtual function should be called internally in case there is a draw update in back buffer, 
        /// after the back face has already been rendered in the texture
        /// </summary>
        /// <param name="inputData">data for volume</param>
        public override void DrawVolume(VolumeData inputData, bool backFaceRerender)
        {
            bool oitPrepared = false;
            try
            {

                VolumeData11 dd = inputData as VolumeData11;
                m_bufferPerObject3D.OITFactor = inputData.m_bUseOITRendering == true ? 1 : 0;
                if (m_lastInputLayout != m_inputLayoutVSVolume)
                {
                    m_context.InputAssembler.InputLayout = m_inputLayoutVSVolume;
                    m_lastInputLayout = m_inputLayoutVSVolume;
                }
                if (m_lastVertexShader != m_vertexShaderVolume)
                {
                    m_context.VertexShader.Set(m_vertexShaderVolume);
                    m_lastVertexShader = m_vertexShaderVolume;
                }
                if (dd.m_vertexBuffer == null || dd.m_vertexBuffer.IsDisposed || dd.m_indexBuffer == null || dd.m_indexBuffer.IsDisposed)
                {
                    DisposeItem(ref dd.m_vertexBuffer);
                    DisposeItem(ref dd.m_indexBuffer);
                    dd.m_vertexBuffer = Buffer.Create(m_device, BindFlags.VertexBuffer, dd.m_boundaries, dd.m_vertexCount *
                        dd.m_vertexStride, ResourceUsage.Dynamic, CpuAccessFlags.Write, ResourceOptionFlags.None,0);
                    dd.m_indexBuffer = Buffer.Create(m_device, BindFlags.IndexBuffer, dd.m_index, dd.m_index.Length * 4, ResourceUsage.Dynamic, CpuAccessFlags.Write, ResourceOptionFlags.None,0);
                    dd.m_vertexBufferBinding = new VertexBufferBinding(dd.m_vertexBuffer, dd.m_vertexStride, 0);
                }
                m_context.InputAssembler.SetVertexBuffers(0, dd.m_vertexBufferBinding);
                m_context.InputAssembler.SetIndexBuffer(dd.m_indexBuffer, Format.R32_UInt, 0);
                bool didOITRedering = inputData.m_bUseOITRendering;
                if (backFaceRerender || dd.m_backFace == null)
                {
                    UpdateConstantBufferPerRender();
                    UpdateConstantVolumeBuffers(dd);
                    Update3DConstantBuffers(false);
                    DisposeItem(ref dd.m_backFace);
                    PreDrawVolume(dd);
                }
                if (m_lastPrimitiveTopology != PrimitiveTopology.TriangleList)
                {
                    m_context.InputAssembler.PrimitiveTopology = SharpDX.Direct3D.PrimitiveTopology.TriangleList;
                    m_lastPrimitiveTopology = SharpDX.Direct3D.PrimitiveTopology.TriangleList;
                }

                if (m_lastPixelShader != m_pixelShaderVolumeSecondPass[(int)dd.m_rayFunction])
                {
                    m_context.PixelShader.Set(m_pixelShaderVolumeSecondPass[(int)dd.m_rayFunction]);
                    m_lastPixelShader = m_pixelShaderVolumeSecondPass[(int)dd.m_rayFunction];
                }
                SetRenderState(RenderState.ZEnable, true);
                SetRenderState(RenderState.CullMode, CullMode.Back);
                if (m_lastSamplerState != m_volumeSamplerState)
                {
                    m_context.PixelShader.SetSampler(1, m_volumeSamplerState);
                    m_lastSamplerState = m_volumeSamplerState;
                }
                if (m_bRasterizerStateChanged)
                {
                    UpdateRasterizeState();
                }
                m_context.PixelShader.SetShaderResources(0, dd.m_shaderResourceViewTexture);
                m_context.PixelShader.SetShaderResource(1, dd.m_backFaceResource);
                if (m_lastGS != null)
                {
                    m_context.GeometryShader.Set(null);
                    m_lastGS = null;
                }
                if (didOITRedering)
                {
                    PrepareRenderWithBlendOIT(m_rectOIT, true);
                    oitPrepared = true;
                    if (m_bBlendStateChanged)
                    {
                        if (m_blendState != null)
                        {
                            m_blendState.Dispose();
                        }
                        m_blendState = new BlendState(m_device, m_blendStateDescription);
                        m_blendState.AssertDifferentDevices(m_context);
                        m_context.OutputMerger.SetBlendState(m_blendState);
                        m_lastBlendState = m_blendState;
                        m_bBlendStateChanged = false;
                    }
                }
                else
                {
                    PrepareRenderWithBlendOIT(m_rectOIT, false);
                    m_context.OutputMerger.SetRenderTargets(m_renderView);
                }
                UpdateConstantBufferPerRender();
                UpdateConstantVolumeBuffers(dd);
                Update3DConstantBuffers(false);
                m_context.InputAssembler.SetVertexBuffers(0, dd.m_vertexBufferBinding);
                m_context.InputAssembler.SetIndexBuffer(dd.m_indexBuffer, Format.R32_UInt, 0);
                m_context.DrawIndexed(dd.m_index.Length, 0, 0);
                if (didOITRedering)
                {
                    RestoreFromBlendOITRendering();
                }
                oitPrepared = false;
                Update3DConstantBuffers(false);
            }
            catch (Exception)
            {
                // The OIT targets and blend state set up above are put back before the plain
                // render view is bound.
                if (oitPrepared)
                {
                    RestoreFromBlendOITRendering();
                }
                m_context.OutputMerger.SetRenderTargets(m_renderView);
            }
        }

        public override int MaxTextureSize()
        {
            char[] temp = new char[] { '_' };
            string[] splited = m_device.FeatureLevel.ToString().Split(temp);
            if (splited[1].Contains('9'))
            {
                if (splited[2].Contains('2'))
                {
                    return 2048;
                }
                if (splited[2].Contains('3'))
                {
                    return 4096;
                }
            }
            else if (splited[1].Contains("10"))
            {
                return 8192;
            }
            return MaximumTextureSize;
        }

        public override void UpdateVolume(VolumeData volume, byte[] bytes, int width, int height, int AmountOfSlices)
        {
            VolumeData11 vd = volume as VolumeData11;
            if (vd != null)
            {
                if (0 <= vd.m_textureIndex)
                {
                    DisposeTexture(vd.m_textureIndex);
                }
                if (vd.m_shaderResourceViewTexture != null)
                {
                    vd.m_shaderResourceViewTexture.Dispose();
                }
                ShaderResourceViewDescription TextureViewDescription = new ShaderResourceViewDescription();
                TextureViewDescription.Buffer.ElementCount = 1;
                TextureViewDescription.Dimension = SharpDX.Direct3D.ShaderResourceViewDimension.Texture2D;


                vd.m_textureIndex = CreateTexture(bytes, width, height, 255);
                Texture2D texture = (m_TextureUVContainer.GetItem(vd.m_textureIndex) as TextureUV).m_texture;

                // again, for Volume we need to replace the ShaderResourceViewDescription
                vd.m_shaderResourceViewTexture = new ShaderResourceView(m_device, texture, TextureViewDescription);
                vd.m_mapSize = AmountOfSlices;
            }
        }

        public override void UpdateVolumeSmoothness(VolumeData volume, float s)
        {
            if (volume != null)
            {
                volume.m_smoothness = s;
            }
        }

        public override void UpdateVolumeEmptySpaceSkippingSamplingRate(VolumeData volume, int s)
        {
            if (volume != null)
            {
                volume.m_emptySpaceSkippingSamplingRate = s;
            }
        }

        public override void UpdateVolumeBrtightness(VolumeData volume, float R, float G, float B)
        {
            if (volume != null)
            {
                volume.m_brtightness = new Vector4(R, G, B, 1.0f);
            }
        }

        public override void UpdateVolumeDarkness(VolumeData volume, float R, float G, float B)
        {
            if (volume != null)
            {
                volume.m_darkness = new Vector4(R, G, B, 0);
            }
        }

        public override void UpdateVolumeSliceRange(VolumeData volume, float xMin, float yMin, float zMin, float xMax, float yMax, float zMax)
        {
            if (volume != null)
            {
                volume.m_sliceRangeMin = new Vector4(1.0f - xMin * 2.0f, 1.0f - yMin * 2.0f, 1.0f - zMin * 2.0f, 1.0f);
                volume.m_sliceRangeMax = new Vector4(xMax * 2.0f - 1.0f, yMax * 2.0f - 1.0f, zMax * 2.0f - 1.0f, 1.0f);
            }
        }

        public override void UpdateVolumeThreashold(VolumeData volume, float xMin, float yMin, float zMin, float xMax, float yMax, float zMax)
        {
            if (volume != null)
            {
                volume.m_tresholdsMin = new Vector4(xMin, yMin, zMin, 1);
                volume.m_tresholdsMax = new Vector4(xMax, yMax, zMax, 1);
            }
        }

        public override void UpdateColorToClip(VolumeData volume, float rmin, float gmin, float bmin, float rmax, float gmax, float bmax, bool skip)
        {
            if (volume != null)
            {
                volume.m_ClipColorRange = skip;
                volume.m_ClipColorMin = new Vector4(rmin, gmin, bmin, 1);
                volume.m_ClipColorMax = new Vector4(rmax, gmax, bmax, 1);
            }
        }

        public override void UpdateVolumeSamplingRateOptions(VolumeData volume, bool enabled, int manualSamplingRate, int targetFPS, int samplingRateMin, int samplingRateMax, int inerthness)
        {
            if (volume != null)
            {
                volume.m_samplingRateManager.m_enabled = enabled;
                volume.m_samplingRateManager.m_manualSamplingRate = manualSamplingRate;
                volume.m_samplingRateManager.m_targetFPS = targetFPS;
                volume.m_samplingRateManager.m_samplingRateRangeMin = samplingRateMin;
                volume.m_samplingRateManager.m_samplingRateRangeMax = samplingRateMax;
                volume.m_samplingRateManager.m_inerthness = inerthness;
                volume.m_samplingRateManager.calculateInerthness();
            }
        }

        public override void UpdateVolumeRayFunction(VolumeData volume, RayFunction rayF)
        {
            if (volume != null)
            {
                volume.m_rayFunction = rayF;
            }
        }

        public override void UpdateVolumeOpacity(VolumeData volume, float opacity)
        {
            if (volume != null)
            {
                volume.m_opacity = opacity;
            }
        }

        private void UpdateConstantVolumeBuffers(VolumeData11 vd)
        {
            int iSize = Utilities.SizeOf<ConstantVolumeBufferParam>();
            IncSizeToMod16(ref iSize);
            if (vd.m_bufferVolumeParam == null)
            {
                vd.m_bufferVolumeParam = new Buffer(m_device, iSize,
                    ResourceUsage.Default, BindFlags.ConstantBuffer, CpuAccessFlags.None, ResourceOptionFlags.None, iSize);
            }
            ConstantVolumeBufferParam cvbp = new ConstantVolumeBufferParam();
            cvbp.Brtightness = vd.m_brtightness;
            cvbp.Darkness = vd.m_darkness;
            cvbp.SliceRangeMax = vd.m_sliceRangeMax;
            cvbp.SliceRangeMin = vd.m_sliceRangeMin;
            cvbp.TresholdsMax = vd.m_tresholdsMax;
            cvbp.TresholdsMin = vd.m_tresholdsMin;
            cvbp.ClipColorMin = vd.m_ClipColorMin;
            cvbp.ClipColorMax = vd.m_ClipColorMax;
            cvbp.ClipColorRange = vd.m_ClipColorRange;
            cvbp.Opacity = vd.m_opacity;
            cvbp.Steps = vd.m_samplingRateManager.m_enabled ? vd.m_samplingRateManager.OptimazeSamplingRate(m_fpsTracker.FPS) : vd.m_samplingRateManager.m_manualSamplingRate;
            cvbp.Smoothenss = vd.m_smoothness;
            cvbp.EmptySpaceSkippingSteps = vd.m_emptySpaceSkippingSamplingRate;
            m_context.UpdateSubresource(ref cvbp, vd.m_bufferVolumeParam);
            m_context.VertexShader.SetConstantBuffer(1, vd.m_bufferVolumeParam);
            m_context.PixelShader.SetConstantBuffer(1, vd.m_bufferVolumeParam);

            iSize = Utilities.SizeOf<ConstantVolumeBufferSettings>();
            IncSizeToMod16(ref iSize);
            if (vd.m_bufferVolumeSettings == null)
            {
                vd.m_bufferVolumeSettings = new Buffer(m_device, iSize,
                    ResourceUsage.Default, BindFlags.ConstantBuffer, CpuAccessFlags.None, ResourceOptionFlags.None, iSize);
            }
            ConstantVolumeBufferSettings cvbs = new ConstantVolumeBufferSettings();
            cvbs.SlicesPreSide = (int)Math.Ceiling(Math.Sqrt(vd.m_mapSize));
            cvbs.MapSize = vd.m_mapSize - 1;
            cvbs.ChartSize.X = m_iBackBufferW;
            cvbs.ChartSize.Y = m_iBackBufferH;
            m_context.UpdateSubresource(ref cvbs, vd.m_bufferVolumeSettings);
            m_context.VertexShader.SetConstantBuffer(2, vd.m_bufferVolumeSettings);
            m_context.PixelShader.SetConstantBuffer(2, vd.m_bufferVolumeSettings);
        }

        public override void DrawWith3DDrawData(DrawData dd)
        {
            DrawWithDrawData(dd);
        }

        private bool CheckIfDDValid(object ddRef, bool showNullDDUsage = true)
        {
            DrawData11 dd = ddRef as DrawData11;
            return dd != null && !dd.Disposed;
        }
        private void UpdateRasterizeState()
        {
            if (!m_bRasterizerStateChanged)
            {
                return;
            }
            DisposeItem(ref m_rasterizerState);
            m_rasterizerState = new RasterizerState(m_device, m_rsDesc);
            m_context.Rasterizer.State = m_rasterizerState;
            m_bRasterizerStateChanged = false;
        }

        /// <summary>
        /// Updates blend and rasterizer states and sets input layout and primitive topology into context.
        /// </summary>
        /// <param name="dd">valid DrawData11-object</param>
        private bool PrepareContextForRendering(DrawData11 dd)
        {
            try
            {
                if (m_bBlendStateChanged || m_lastBlendState != m_blendState)
                {
                    if (m_bBlendStateChanged)
                    {
                        if (m_blendState != null)
                        {
                            m_blendState.Dispose();
                        }
                        m_blendState = new BlendState(m_device, m_blendStateDescription);
                    }
                    m_blendState.AssertDifferentDevices(m_context);
                    m_context.OutputMerger.SetBlendState(m_blendState);
                    m_lastBlendState = m_blendState;
                    m_bBlendStateChanged = false;
                }
                if (m_bRasterizerStateChanged)
                {
                    UpdateRasterizeState();
                }
                if (dd.InputLayout == null || dd.InputLayout.IsDisposed)
                {
                    UpdateInputLayoutAndVectorSource(ref dd);
                }
                if (dd.InputLayout == null)
                {
                    return false;
                }
                if (m_lastPrimitiveTopology != dd.PrimitiveTopology)
                {
                    m_context.InputAssembler.PrimitiveTopology = dd.PrimitiveTopology;
                    m_lastPrimitiveTopology = dd.PrimitiveTopology;
                }
                if (m_lastInputLayout != dd.InputLayout)
                {
                    m_context.InputAssembler.InputLayout = dd.InputLayout;
                    m_lastInputLayout = dd.InputLayout;
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private DrawData11 CheckDrawDataValidity(DrawData drawData)
        {
            if (drawData == null)
            {
                return null;
            }
            return drawData as DrawData11;
        }

        private bool PrepareVertexAndIndexBuffersAndRenderDrawData(DrawData11 dd, out bool drawInstances)
        {
            if (dd.VertexDataDirty || dd.VertexBuffer == null)
            {
                UpdateVertexBuffer(ref dd);
            }
            if (dd.VertexBuffer == null)
            {
                drawInstances = false;
                return false;
            }
            if (0 < dd.InstanceCount && dd.InstanceDataDirty)
            {
                UpdateInstanceBuffer(dd);
            }
            drawInstances = dd.InstancePosBuffer != null;
            DeliverVertexBuffer(dd);
            if (dd.Index != null && dd.Index.Length > 0)
            {
                UpdateIndexBuffer(ref dd);
            }
            return true;
        }

        private void DrawDrawData(DrawData11 dd, bool drawInstances)
        {
            if (dd.IndexBuffer != null)
            {
                m_context.AssertDifferentDevices(dd.IndexBuffer);
                m_context.InputAssembler.SetIndexBuffer(dd.IndexBuffer, Format.R32_UInt, 0);
                if (drawInstances)
                {
                    m_context.DrawIndexedInstanced(dd.IndexCount, dd.InstanceCount, 0, 0, 0);
                    return;
                }
                m_context.DrawIndexed(dd.IndexCount, 0, 0);
                return;
            }
            if (drawInstances)
            {
                m_context.DrawInstanced(dd.VertexCount, dd.InstanceCount, 0, 0);
                return;
            }
            m_context.Draw(dd.VertexCount, 0);
        }
        #endregion
    }

}

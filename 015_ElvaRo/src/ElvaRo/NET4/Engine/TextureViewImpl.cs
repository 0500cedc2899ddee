using System;
using System.Linq;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Drawings;
using ElvaRo.DirectX;
using ElvaRo.DirectX.SeriesRD;
using ElvaRo.DirectX.Series;
using ElvaRo.WPF.Charting.LogResults;
using SharpDX.WIC;
using SharpDX.Direct2D1;
using SharpDX;
using SharpDX.Multimedia;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using SharpDX.DCommon;
using SharpDX.DXGI;
using SharpDX.Mathematics.Interop;
using System.IO;
using System.Windows;
using Buffer = SharpDX.Direct3D11.Buffer;
using System.Runtime.CompilerServices;
using ElvaRo.WPF.Charting.Groups;
using DataStructureDXDefinitions;
using InitNet;
#if QA_CHECKS
using QA_check;
#endif


namespace ElvaRo.NET4.Engine
{
    /// <summary>
    /// Direct3D11 DLL.
    /// </summary>
    internal partial class TextureViewImpl : RenderingEngineBase, ITextureView
    {
        public override void DrawViewTexture(IViewTexture iOGLTextureGroup, bool complete_iteration)
        {
            try
            {
                ViewTextureWrapper viewTextureWrapper =
                    iOGLTextureGroup as ViewTextureWrapper;
                
                rbfox.isIndependent = iOGLTextureGroup.isIndependent ? 1 : 0;
                if (rbfvc != rbftc)
                {
                    rbfnz.InputAssembler.InputLayout = rbftc;
                    rbfvc = rbftc;
                }

                if (rbfvf != rbfqk)
                {
                    rbfnz.VertexShader.Set(rbfqk);
                    rbfvf = rbfqk;
                }

                if (viewTextureWrapper.m_VertexBuffer == null || viewTextureWrapper.m_VertexBuffer.IsDisposed ||
                    viewTextureWrapper.m_IndexBuffer == null || viewTextureWrapper.m_IndexBuffer.IsDisposed)
                {
                    RenderingEngineBase.ClearComObject(ref viewTextureWrapper.m_VertexBuffer);
                    RenderingEngineBase.ClearComObject(ref viewTextureWrapper.m_IndexBuffer); 
                    viewTextureWrapper.m_VertexBuffer = Buffer.Create(rbfoz, BindFlags.VertexBuffer, viewTextureWrapper.m_Vertex, viewTextureWrapper.m_vertexCount * viewTextureWrapper.m_sizeInBytes, ResourceUsage.Dynamic, CpuAccessFlags.Write, ResourceOptionFlags.None, 0);
                    viewTextureWrapper.m_IndexBuffer = Buffer.Create(rbfoz, BindFlags.IndexBuffer, viewTextureWrapper.m_index, viewTextureWrapper.m_index.Length * sizeof(uint), ResourceUsage.Dynamic, CpuAccessFlags.Write, ResourceOptionFlags.None, 0);
                    viewTextureWrapper.m_VertexBufferBinding = new VertexBufferBinding(viewTextureWrapper.m_VertexBuffer, viewTextureWrapper.m_sizeInBytes, 0);
                }                

                rbfnz.InputAssembler.SetVertexBuffers(0, viewTextureWrapper.m_VertexBufferBinding);

                rbfnz.InputAssembler.SetIndexBuffer(viewTextureWrapper.m_IndexBuffer, Format.R32_UInt, 0);                

                bool isIndependent = iOGLTextureGroup.isIndependent;
                if (complete_iteration || viewTextureWrapper.ViewTexture == null)
                {
                    InputAssemblerAndRTSetup();
                    UpdateViewTextureBuffers(viewTextureWrapper);
                    BufferUpdaterCalls(false);
                    RenderingEngineBase.ClearComObject(ref viewTextureWrapper.ViewTexture);
                    Texture2DStagingRegenerator(viewTextureWrapper);
                }

                if (rbfvb != PrimitiveTopology.TriangleList)
                {
                    rbfnz.InputAssembler.PrimitiveTopology = PrimitiveTopology.TriangleList;
                    rbfvb = PrimitiveTopology.TriangleList;
                }
                if (rbfvg != rbfqj[(int)viewTextureWrapper.textureSplitsMode])
                {
                    rbfnz.PixelShader.Set(rbfqj[(int)viewTextureWrapper.textureSplitsMode]);
                    rbfvg = rbfqj[(int)viewTextureWrapper.textureSplitsMode];
                }

                SetRenderState(RenderStateKey.SamplerState, true);
                SetRenderState(RenderStateKey.CullMode, CullMode.Back);
                
                if (rbfvi != rbfns)
                {
                    rbfnz.PixelShader.SetSampler(1, rbfns);
                    rbfvi = rbfns;
                }

                RasterizerStateSetter();

                if (rbfpz)
                {
                    if (rbfpy != null)
                    {
                        rbfpy.Dispose();
                    }
                    rbfpy = new BlendState(rbfoz, rbfpx);
                    D3DStateHelper.Init10x_level(rbfpy, rbfnz);
                    rbfnz.OutputMerger.SetBlendState(rbfpy);
                    rbfvj = rbfpy;
                    rbfpz = false;
                }


                rbfnz.PixelShader.SetShaderResources(0, viewTextureWrapper.m_textureArrayResourceRV);
                rbfnz.PixelShader.SetShaderResource(1, viewTextureWrapper.m_colorsTextureArrayRV);

                if (rbfvh != null)
                {
                    rbfnz.GeometryShader.Set(null);
                    rbfvh = null;
                }

                #region textures to targets

                if (isIndependent)
                {
                    DrawSceneToPresent(rbfwn, true);

                    if (rbfpz)
                    {
                        if (rbfpy != null)
                        {
                            rbfpy.Dispose();
                        }
                        rbfpy = new BlendState(rbfoz, rbfpx);
                        D3DStateHelper.Init10x_level(rbfpy, rbfnz);
                        rbfnz.OutputMerger.SetBlendState(rbfpy);
                        rbfvj = rbfpy;
                        rbfpz = false;
                    }
                }
                else
                { 
                    DrawSceneToPresent(rbfwn, false);
                    rbfnz.OutputMerger.SetRenderTargets(rbfth, rbfoa);                    
                }
                #endregion
                InputAssemblerAndRTSetup();

                #region Buffers
                UpdateViewTextureBuffers(viewTextureWrapper);
                BufferUpdaterCalls(false);
                #endregion

                rbfnz.InputAssembler.SetVertexBuffers(0, viewTextureWrapper.m_VertexBufferBinding);
                rbfnz.InputAssembler.SetIndexBuffer(viewTextureWrapper.m_IndexBuffer, Format.R32_UInt, 0);
                rbfnz.DrawIndexed(viewTextureWrapper.m_index.Length, 0, 0);

                if (isIndependent)
                {
                    FilterDLLChildCreation();
                }

                BufferUpdaterCalls(false);
            }
            catch (Exception)
            {
                rbfnz.OutputMerger.SetRenderTargets(rbfoa);
            }
        }
        public override int GetMaxTextureDimension()
        {
            char[] separatingChars = { '_' };
            string[] featureLevel = rbfoz.FeatureLevel.ToString().Split(separatingChars);

            if (featureLevel[1].Contains('9'))
            {
                if (featureLevel[2].Contains('2'))
                {
                    return 2048;
                }
                else if (featureLevel[2].Contains('3'))
                {
                    return 4096;
                }
            }
            else if (featureLevel[1].Contains("10"))
            {
                return 8192;
            }
            return rbfnx;
        }
        public override void DrawTexture(IViewTexture iOGLTextureGroup, byte[] texture, int width, int height, int textureY_offset)
        {
            ViewTextureWrapper viewTextureWrapper = iOGLTextureGroup as ViewTextureWrapper;
            if (viewTextureWrapper != null)
            {
                if (0 <= viewTextureWrapper.byteArrayIndex) { removeTextureCall(viewTextureWrapper.byteArrayIndex); }
                if (viewTextureWrapper.m_textureArrayResourceRV != null) { viewTextureWrapper.m_textureArrayResourceRV.Dispose(); }
                
                viewTextureWrapper.byteArrayIndex = TextureCollectorNoMips(texture, width, height, 255, null);
                ShaderResourceViewDescription description = new ShaderResourceViewDescription();
                description.Buffer.ElementCount = 1;
                description.Dimension = ShaderResourceViewDimension.Texture2D;
                Texture2D tex = ((D3D11TexturePointerWrapperTexture2D)textureArrayProvider.GetTextureRef(viewTextureWrapper.byteArrayIndex)).TexturePtrRef;
                viewTextureWrapper.m_textureArrayResourceRV = new ShaderResourceView(rbfoz, tex, description);
                viewTextureWrapper.allShapeTexturesGridIndex = textureY_offset;
            }
        }
        public override void FillNonVariatingZRotationMatrix(IViewTexture iOGLTextureGroup, float value)
        {
            if (iOGLTextureGroup != null)
            {
                iOGLTextureGroup.m_NonVariatingZRotationMatrix = value;
            }
        }
        public override void FillElementCount(IViewTexture iOGLTextureGroup, int value)
        {
            if (iOGLTextureGroup != null)
            {
                iOGLTextureGroup.allEnvironmentElementCount = value;
            }
        }
        public override void FillRayDirection(IViewTexture iOGLTextureGroup, float x, float y, float z)
        {
            if (iOGLTextureGroup != null)
            {
                iOGLTextureGroup.ray_direction = new Vector4(x, y, z, 1f);
            }
        }
        public override void FillRayDirectionInv(IViewTexture iOGLTextureGroup, float x, float y, float z)
        {
            if (iOGLTextureGroup != null)
            {
                iOGLTextureGroup.ray_direction_inv = new Vector4(x, y, z, 0f);
            }
        }
        public override void FillColorAndDowel(IViewTexture iOGLTextureGroup, float colorX, float colorY, float colorZ, float dowelX, float dowelY, float dowelZ)
        {
            if (iOGLTextureGroup != null)
            {
                iOGLTextureGroup.color = new Vector4(1f - colorX * 2f, 1f - colorY * 2f, 1f - colorZ * 2f, 1f);
                iOGLTextureGroup.dowel = new Vector4(dowelX * 2f - 1f, dowelY * 2f - 1f, dowelZ * 2f - 1f, 1f);
            }
        }
        public override void FillPlane(IViewTexture iOGLTextureGroup, float originX, float originY, float originZ, float normalX, float normalY, float normalZ)
        {
            if (iOGLTextureGroup != null)
            {
                iOGLTextureGroup.plane_origin = new Vector4(originX, originY, originZ, 1f);
                iOGLTextureGroup.viewport_normal = new Vector4(normalX, normalY, normalZ, 1f);
            }
        }
        public override void FillDepth(IViewTexture iOGLTextureGroup, float nearX, float nearY, float nearZ, float farX, float farY, float farZ, bool clip)
        {
            if (iOGLTextureGroup != null)
            {
                iOGLTextureGroup.depth_clip = clip;
                iOGLTextureGroup.depth = new Vector4(nearX, nearY, nearZ, 1f);
                iOGLTextureGroup.depth_far = new Vector4(farX, farY, farZ, 1f);
            }
        }
        public override void FillTextureYAnimation(IViewTexture iOGLTextureGroup, bool animated, int staticIndex, int firstIndex, int lastIndex, int step, int interval)
        {
            if (iOGLTextureGroup != null)
            {
                iOGLTextureGroup.textureYAnimation.IsAnimated = animated;
                iOGLTextureGroup.textureYAnimation.StaticIndex = staticIndex;
                iOGLTextureGroup.textureYAnimation.FirstIndex = firstIndex;
                iOGLTextureGroup.textureYAnimation.LastIndex = lastIndex;
                iOGLTextureGroup.textureYAnimation.Step = step;
                iOGLTextureGroup.textureYAnimation.Interval = interval;
                iOGLTextureGroup.textureYAnimation.Update();
            }
        }
        public override void FillRayFunction(IViewTexture iOGLTextureGroup, RayFunction value)
        {
            if (iOGLTextureGroup != null)
            {
                iOGLTextureGroup.textureSplitsMode = value;
            }
        }
        public override void FillFunctionParam(IViewTexture iOGLTextureGroup, float value)
        {
            if (iOGLTextureGroup != null)
            {
                iOGLTextureGroup.InputAdjustmentFactor = value;
            }
        }
        #region VIEW SPECIFIC BUFFER FILLING

        private void UpdateViewTextureBuffers(ViewTextureWrapper value)
        {
            //Creating array environment buffer

            int tracked_size = Utilities.SizeOf<BonusTextureEnvironment>(); ResourceRoundingUp(ref tracked_size);

            if (value.cbBonusEnvironment == null)
            {
                value.cbBonusEnvironment = new Buffer(rbfoz, tracked_size, ResourceUsage.Default,
                    BindFlags.ConstantBuffer, CpuAccessFlags.None, ResourceOptionFlags.None, tracked_size);
            }
            BonusTextureEnvironment environmentSend = new BonusTextureEnvironment();
            environmentSend.ray_direction = value.ray_direction;
            environmentSend.ray_direction_inv = value.ray_direction_inv;
            environmentSend.dowel = value.dowel;
            environmentSend.color = value.color;
            environmentSend.viewport_normal = value.viewport_normal;
            environmentSend.plane_origin = value.plane_origin;
            environmentSend.depth = value.depth;
            environmentSend.depth_far = value.depth_far;
            environmentSend.depth_clip = value.depth_clip;
            environmentSend.functionParameter = value.InputAdjustmentFactor;
            environmentSend.textureY = value.textureYAnimation.IsAnimated
                ? value.textureYAnimation.GetIndex(rbfqb.ElapsedTime)
                : value.textureYAnimation.StaticIndex;
            environmentSend.zRotation = value.m_NonVariatingZRotationMatrix;
            environmentSend.elementCount = value.allEnvironmentElementCount;
            
            rbfnz.UpdateSubresource(ref environmentSend, value.cbBonusEnvironment);
            rbfnz.VertexShader.SetConstantBuffer(1, value.cbBonusEnvironment);
            rbfnz.PixelShader.SetConstantBuffer(1, value.cbBonusEnvironment);

            //Creating dimension buffer
            tracked_size = Utilities.SizeOf<BonusEnvironmmentTexturing>(); ResourceRoundingUp(ref tracked_size);

            if (value.cbBonusEnvironmentTexturing == null)
            {
                value.cbBonusEnvironmentTexturing = new Buffer(rbfoz, tracked_size, ResourceUsage.Default,
                    BindFlags.ConstantBuffer, CpuAccessFlags.None, ResourceOptionFlags.None, tracked_size);
            }
            
            BonusEnvironmmentTexturing environmentSend2 = new BonusEnvironmmentTexturing();
            environmentSend2.Texture2D_arrayRange = (int)Math.Ceiling(Math.Sqrt(value.allShapeTexturesGridIndex));
            environmentSend2.byteArrayIndexLast = value.allShapeTexturesGridIndex - 1;
            environmentSend2.renderTargetSize.X = m_iBackBufferW;
            environmentSend2.renderTargetSize.Y = m_iBackBufferH;
            
            rbfnz.UpdateSubresource(ref environmentSend2, value.cbBonusEnvironmentTexturing);
            rbfnz.VertexShader.SetConstantBuffer(2, value.cbBonusEnvironmentTexturing);
            rbfnz.PixelShader.SetConstantBuffer(2, value.cbBonusEnvironmentTexturing);
        }

        public override void PreprcessTexture(ITextureProcessing iTexProc)
        {
            TextureBlendProc(iTexProc);
        }

        #endregion
        #region RASTERISE & SAMPLER STATES

        bool IsActiveSender(object sender, bool droppingSupported = true)
        {
            TextureProcessingWrapper item = sender as TextureProcessingWrapper;
            return item != null && !item.isDropped;
        }
        void RasterizerStateSetter()
        {
            if (!rbfqa)
            {
                return;
            }
            RenderingEngineBase.ClearComObject(ref rbfoo);
            rbfoo = new RasterizerState(rbfoz, rbfop);
            rbfnz.Rasterizer.State = rbfoo;
            rbfqa = false;
        }
        bool BlendStateApplicator(TextureProcessingWrapper value)
        {
            try
            {
                if (rbfpz || rbfvj != rbfpy)
                {
                    if (rbfpz)
                    {
                        if (rbfpy != null)
                        {
                            rbfpy.Dispose();
                        }
                        rbfpy = new BlendState(rbfoz, rbfpx);
                    }
                    D3DStateHelper.Init10x_level(rbfpy, rbfnz);
                    rbfnz.OutputMerger.SetBlendState(rbfpy);
                    rbfvj = rbfpy;
                    rbfpz = false;
                }

                if (rbfqa)
                {
                    RasterizerStateSetter();
                }

                if (value.m_inputLayout == null || value.m_inputLayout.IsDisposed)
                {
                    CreateInputLayout(ref value);
                }
                if (value.m_inputLayout == null)
                {
                    return false;
                }

                if (rbfvb != value.m_topology)
                {
                    rbfnz.InputAssembler.PrimitiveTopology = value.m_topology;
                    rbfvb = value.m_topology;
                }
                if (rbfvc != value.m_inputLayout)
                {
                    rbfnz.InputAssembler.InputLayout = value.m_inputLayout;
                    rbfvc = value.m_inputLayout;
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        
        #endregion

        private TextureProcessingWrapper AsProcessingWrapper(ITextureProcessing value)
        {
            if (value == null)
            {
                return null;
            }
            return value as TextureProcessingWrapper;
        }

        private bool PrepareBuffers(TextureProcessingWrapper value, out bool instanced)
        {
            if (value.m_vertexDataChanged || value.m_vertexBuffer == null)
            {
                CreateProcessingBuffers(ref value, true);
            }
            if (value.m_vertexBuffer == null)
            {
                instanced = false;
                return false;
            }
            if (0 < value.m_instanceCount && value.m_instanceDataChanged)
            {
                UpdateInstanceBuffer(value);
            }
            instanced = value.m_instanceBuffer != null;
            VertexBufferSetter(value, true);
            if (value.m_textures != null && value.m_textures.Length != 0 && value.m_texturesChanged)
            {
                UpdateProcessingTextures(ref value);
            }
            return true;
        }

        private void DrawProcessing(TextureProcessingWrapper value, bool instanced)
        {
            if (value.m_indexBuffer != null)
            {
                D3DStateHelper.Init10x_level(rbfnz, value.m_indexBuffer);
                rbfnz.InputAssembler.SetIndexBuffer(value.m_indexBuffer, Format.R32_UInt, 0);
                if (instanced)
                {
                    rbfnz.DrawIndexedInstanced(value.m_indexCount, value.m_instanceCount, 0, 0, 0);
                    return;
                }
                rbfnz.DrawIndexed(value.m_indexCount, 0, 0);
                return;
            }
            if (instanced)
            {
                rbfnz.DrawInstanced(value.m_vertexCount, value.m_instanceCount, 0, 0);
                return;
            }
            rbfnz.Draw(value.m_vertexCount, 0);
        }
    }
}

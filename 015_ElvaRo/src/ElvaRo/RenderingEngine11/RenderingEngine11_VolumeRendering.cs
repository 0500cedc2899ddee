/*
 * Draws textured quads and ray-marched volumes with Direct3D 11, and keeps each volume's render
 * settings. The quad methods build four triangle-strip vertices, store them in a cached DrawData11
 * that holds a reference on its texture, then upload and draw it. Volume drawing takes two passes:
 * PreDrawVolume renders the back faces into an off-screen texture at back-buffer size, and
 * DrawVolume then renders the front faces with a ray-function pixel shader that reads both the
 * volume texture and that back-face texture. The UpdateVolume* setters only store values on the
 * VolumeData; UpdateConstantVolumeBuffers copies them into constant buffers 1 and 2 on each draw.
 */
using System;
using System.Linq;
using SharpDX;
using SharpDX.D3DCompiler;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using RELib = ElvaRo.RenderingEngine;
using RDLib = ElvaRo.RenderingDefinitions;
using SharpDX.DXGI;
using Buffer = SharpDX.Direct3D11.Buffer;

namespace ElvaRo.RenderingEngine11
{
    internal partial class RenderingEngine11
    {
        public override void DrawTexture(int textureID, int left, int top, int width, int height)
        {
            // Negative IDs are rejected before any lookup or reference counting.
            if (textureID < 0) return;
            var tex = m_TextureUVContainer.GetItem(textureID) as TextureUV;
            if (IsTextureDisposed(tex) || this.m_device == null) return;
            Int32 white = RDLib.ColorRD.White.ToArgb();

            var vert = new TextureVector2[4];
            // m_fU and m_fV act as the far texture coordinates of the quad, so a texture larger
            // than its image is sampled only over the used part.
            float u1 = tex.m_fU;
            float v2 = tex.m_fV;
            float textureOffsetU = 0;
            float textureOffsetV = 0;
            // When only part of the texture is used, the near edge starts a small step inside it
            // instead of at zero. For example, u1 = 0.5 and width = 99 give textureOffsetU = 0.5 /
            // 100 = 0.005.
            if (u1 != 1f)
                textureOffsetU= u1 / (width + 1);
            if (v2 != 1f)
                textureOffsetV = v2 / (height + 1);
            // Strip order is bottom-left, top-left, bottom-right, top-right. The bottom edge gets
            // v2 and the top edge gets the offset, so the image keeps its orientation.
            vert[0] = new TextureVector2(left, top + height, 0, 1, white, textureOffsetU, v2);
            vert[1] = new TextureVector2(left, top, 0, 1, white, textureOffsetU, textureOffsetV);
            vert[2] = new TextureVector2(left + width, top + height, 0, 1, white, u1, v2);
            vert[3] = new TextureVector2(left + width, top, 0, 1, white, u1, textureOffsetV);

            // The DrawData is built once and reused across calls. It holds one container reference
            // on its texture so the texture stays alive while the cached quad still points at it.
            if (m_ddDrawTexture1 == null || m_ddDrawTexture1.Disposed)
            {
                m_ddDrawTexture1 = new DrawData11(this);
                m_ddDrawTexture1.PrimitiveTopology = PrimitiveTopology.TriangleStrip;
                m_ddDrawTexture1.VertexStride = 24;
                m_ddDrawTexture1.CurrentVectorSource = DrawData11.VectorSource.TV2;
                m_ddDrawTexture1.VertexCount = 4;
                m_ddDrawTexture1.TextureID = textureID;
                if (0 <= textureID)
                    m_TextureUVContainer.AddRef(textureID, 1);
            }
            else if (m_ddDrawTexture1.TextureID != textureID)
            {
                if (0 <= m_ddDrawTexture1.TextureID)
                    m_TextureUVContainer.DisposeItem(m_ddDrawTexture1.TextureID);
                m_ddDrawTexture1.TextureID = textureID;
                if (0 <= textureID)
                    m_TextureUVContainer.AddRef(textureID, 1);
            }
            m_ddDrawTexture1.TV2 = vert;
            // Marking the vertices dirty makes UpdateVertexBuffer upload the new corners even
            // though the buffer object is reused.
            m_ddDrawTexture1.MarkVertexDataDirty();

            UpdateVertexBuffer(ref m_ddDrawTexture1);
            DrawWithDrawData(m_ddDrawTexture1);
        }
        public override void DrawTexture(int tex, int left, int top, int width, int height, bool mirrorX, bool mirrorY)
        {
            var texUV = this.m_TextureUVContainer.GetItem(tex) as TextureUV;
            // Unlike the first overload, this one checks HasTexture on the lookup result instead
            // of calling IsTextureDisposed.
            if (texUV == null || !texUV.HasTexture) return;
            if (this.m_device == null) return;

            var vert = new TextureVector2[4];
            Int32 white = RDLib.ColorRD.White.ToArgb();


            float u1 = texUV.m_fU;
            float v2 = texUV.m_fV;
            float textureOffsetU = 0;
            float textureOffsetV = 0;
            if (u1 != 1f)
                textureOffsetU = u1 / (width + 1);
            if (v2 != 1f)
                textureOffsetV = v2 / (height + 1);

            float u0 = textureOffsetU;
            float u2 = u1;
            float v0 = textureOffsetV;
            float v1 = v2;

            // Mirroring swaps the start and end coordinates of an axis. For example, with u0 =
            // 0.005 and u2 = 0.5, mirrorX puts 0.5 on the left edge and 0.005 on the right.
            if (mirrorX)
            {
                float tmp = u2;
                u2 = u0;
                u0 = tmp;
            }
            if (mirrorY)
            {
                float tmp = v0;
                v0 = v1;
                v1 = tmp;
            }

            // Here the strip order is top-left, top-right, bottom-left, bottom-right. Mirroring
            // swaps which edge gets the start coordinate and which gets the end, and this path
            // samples only the used region of the texture.
            vert[0] = new TextureVector2(left, top, 0, 1, white, u0, v0);
            vert[2] = new TextureVector2(left, top + height, 0, 1, white, u0, v1);
            vert[1] = new TextureVector2(left + width, top, 0, 1, white, u2, v0);
            vert[3] = new TextureVector2(left + width, top + height, 0, 1, white, u2, v1);

            if (m_ddDrawTextureMirror == null || m_ddDrawTextureMirror.Disposed)
            {
                m_ddDrawTextureMirror = new DrawData11(this);
                m_ddDrawTextureMirror.PrimitiveTopology = PrimitiveTopology.TriangleStrip;
                m_ddDrawTextureMirror.VertexStride = 24;
                m_ddDrawTextureMirror.CurrentVectorSource = DrawData11.VectorSource.TV2;
                m_ddDrawTextureMirror.VertexCount = 4;
            }
            // On a texture change the old reference is released and one is taken on the new
            // texture; the ID is then written on every call.
            if (m_ddDrawTextureMirror.TextureID != tex)
            {
                m_TextureUVContainer.DisposeItem(m_ddDrawTextureMirror.TextureID);
                m_TextureUVContainer.AddRef(tex, 1);
            }
            m_ddDrawTextureMirror.TextureID = tex;
            m_ddDrawTextureMirror.TV2 = vert;
            m_ddDrawTextureMirror.MarkVertexDataDirty();

            UpdateVertexBuffer(ref m_ddDrawTextureMirror);
            DrawWithDrawData(m_ddDrawTextureMirror);
        }


        /// <summary>
        /// Copies the part of a texture given by rectCopy. Returns false without drawing when the
        /// texture is disposed, and true after drawing.
        /// </summary>
        public override bool DrawMapTexture(int textureID, int left, int top, int width, int height, ref RDLib.RectangleRD rectCopy)
        {
            var tex = m_TextureUVContainer.GetItem(textureID) as TextureUV;
            if (IsTextureDisposed(tex))
                return false;

            var vert = new TextureVector2[4];
            // Texture coordinates are rectCopy scaled by width and height. For example,
            // rectCopy.Left = 50 with width = 200 gives u0 = 0.25.
            var u0 = (float)rectCopy.Left / width;
            var v0 = (float)rectCopy.Top / height;
            var u1 = (float)rectCopy.Right / width;
            var v1 = (float)rectCopy.Bottom / height;
            int color = RDLib.ColorRD.White.ToArgb();
            // Vertex positions come straight from rectCopy, so the copied region is drawn at the
            // same pixel position it has in the source.
            vert[0].X = rectCopy.Left;
            vert[0].Y = rectCopy.Top;
            vert[0].tex.X = u0;
            vert[0].tex.Y = v0;
            vert[0].Color = color;
            vert[1].X = rectCopy.Right;
            vert[1].Y = rectCopy.Top;
            vert[1].tex.X = u1;
            vert[1].tex.Y = v0;
            vert[1].Color = color;
            vert[2].X = rectCopy.Left;
            vert[2].Y = rectCopy.Bottom;
            vert[2].tex.X = u0;
            vert[2].tex.Y = v1;
            vert[2].Color = color;
            vert[3].X = rectCopy.Right;
            vert[3].Y = rectCopy.Bottom;
            vert[3].tex.X = u1;
            vert[3].tex.Y = v1;
            vert[3].Color = color;

            if (m_ddDrawMapTexture == null || m_ddDrawMapTexture.Disposed)
            {
                // The vertex buffer of a disposed DrawData is released explicitly before the
                // object is replaced, so the GPU buffer does not outlive it.
                if (m_ddDrawMapTexture != null && m_ddDrawMapTexture.VertexBuffer != null)
                {
                    IDisposable vbToDispose = m_ddDrawMapTexture.VertexBuffer;
                    m_ddDrawMapTexture.VertexBuffer = null;
                    vbToDispose.Dispose();
                }

                m_ddDrawMapTexture = new DrawData11(this);
                m_ddDrawMapTexture.PrimitiveTopology = PrimitiveTopology.TriangleStrip;
                m_ddDrawMapTexture.VertexStride = 24;
                m_ddDrawMapTexture.CurrentVectorSource = DrawData11.VectorSource.TV2;
                m_ddDrawMapTexture.VertexCount = 4;
            }

            // Resolve the multi-sample(s) into a single sample 2d texture, and use the single sample texture for rendering.
            if (tex.m_texture.Description.SampleDescription.Count > 1)
            {
                var origDesc = tex.m_texture.Description;
                var singleSampleDesc = new Texture2DDescription() 
                {
                    ArraySize = 1,
                    BindFlags = origDesc.BindFlags,
                    CpuAccessFlags = origDesc.CpuAccessFlags,
                    Format = origDesc.Format,
                    Height = origDesc.Height,
                    MipLevels = origDesc.MipLevels,
                    OptionFlags = origDesc.OptionFlags,
                    SampleDescription = new SampleDescription() {Count = 1, Quality = 0},
                    Usage = origDesc.Usage,
                    Width = origDesc.Width
                };

                // ResolveSubresource needs a destination with one sample, so a copy of the
                // description is made with Count = 1. Because the resolved texture replaces
                // tex.m_texture, later calls skip this step.
                var singleSampleTexture = new Texture2D(this.m_device, singleSampleDesc);
                this.m_context.ResolveSubresource(tex.m_texture, 0, singleSampleTexture, 0, origDesc.Format);

                // The multi-sampled original is released only after the resolve has read from it.
                DisposeItem(ref tex.m_texture);
                tex.m_texture = singleSampleTexture;
            }

            if (m_ddDrawMapTexture.TextureID != textureID)
            {
                m_TextureUVContainer.DisposeItem(m_ddDrawMapTexture.TextureID);
                m_TextureUVContainer.AddRef(textureID, 1);
                m_ddDrawMapTexture.TextureID = textureID;
            }
            m_ddDrawMapTexture.TV2 = vert;
            m_ddDrawMapTexture.MarkVertexDataDirty();

            UpdateVertexBuffer(ref m_ddDrawMapTexture);

            DrawWithDrawData(m_ddDrawMapTexture);

            return true;
        }


        /// <summary>
        /// First pass of volume rendering. It rasterizes the volume's back faces into m_backFace,
        /// which DrawVolume later binds as shader resource slot 1.
        /// </summary>
        private void PreDrawVolume(VolumeData11 data)
        {
            // Culling front faces leaves only the far surface of the bounding geometry in this
            // pass.
            SetRenderState(RDLib.RenderState.CullMode, CullMode.Front);
            if (data.m_backFace == null || data.m_backBufferRenderTargetView == null)
                CreateBackFace(data);
            else
            {
                // The back-face target must match the back buffer so that the second pass can look
                // up the same pixel. A resize therefore rebuilds it.
                if (data.m_backFace.Description.Width!=m_iBackBufferW || data.m_backFace.Description.Height!=m_iBackBufferH)
                {
                    data.m_backFace.Dispose(); data.m_backFace = null;
                    data.m_backBufferRenderTargetView.Dispose(); data.m_backBufferRenderTargetView = null;
                    CreateBackFace(data);
                }
            }

            // From here on, draws go to the off-screen target. DrawVolume must bind the main
            // targets again before its second draw.
            m_context.OutputMerger.SetRenderTargets(data.m_backBufferRenderTargetView);

            if (m_lastPixelShader != m_pixelShaderVolumeFirstPass)
            {
                m_context.PixelShader.Set(m_pixelShaderVolumeFirstPass);
                m_lastPixelShader = m_pixelShaderVolumeFirstPass;
            }


            // No geometry shader is used for volumes, so any one left bound by an earlier draw is
            // cleared.
            if (m_lastGS != null)
            {
                m_context.GeometryShader.Set(null);
                m_lastGS = null;
            }

            if (m_lastPrimitiveTopology != PrimitiveTopology.TriangleList)
            {
                m_context.InputAssembler.PrimitiveTopology = PrimitiveTopology.TriangleList;
                m_lastPrimitiveTopology = PrimitiveTopology.TriangleList;
            }

            // Cull mode and other pending rasterizer and blend changes only reach the device when
            // these states are rebuilt here, just before the draw.
            if (m_bRasterizerStateChanged)
                UpdateRasterizeState();

            if (m_bBlendStateChanged)
            {
                if (m_blendState != null)
                    m_blendState.Dispose();
                m_blendState = new BlendState(m_device, m_blendStateDescription);
                m_blendState.AssertDifferentDevices(m_context);
                m_context.OutputMerger.SetBlendState(m_blendState, null, -1);
                m_lastBlendState = m_blendState;
                m_bBlendStateChanged = false;
            }

            // Uses the vertex and index buffers that DrawVolume bound before calling this method.
            m_context.DrawIndexed(data.m_index.Length, 0, 0);

        }
        /// <summary>
        /// Sizes the shared back-buffer description to the current back buffer, then creates the
        /// texture, its shader resource view and its render target view. The older views are
        /// released first because they point at the old texture.
        /// </summary>
        private void CreateBackFace(VolumeData11 inputData)
        {
            m_volumeBackBufferDesc.Width = m_iBackBufferW;
            m_volumeBackBufferDesc.Height = m_iBackBufferH;
            if (inputData.m_backFace != null)
                inputData.m_backFace.Dispose();
            inputData.m_backFace = new Texture2D(m_device, m_volumeBackBufferDesc);
            if (inputData.m_backFaceResource != null)
                inputData.m_backFaceResource.Dispose();
            inputData.m_backFaceResource = new ShaderResourceView(m_device, inputData.m_backFace, m_textureViewDescription);

            if (inputData.m_backBufferRenderTargetView != null)
                inputData.m_backBufferRenderTargetView.Dispose();
            inputData.m_backBufferRenderTargetView = new RenderTargetView(m_device, inputData.m_backFace);
        }
        /// <summary>
        /// Second pass of volume rendering, run after the back-face pass when needed. Any exception
        /// is logged and swallowed; the OIT state and the main render targets are put back so that
        /// later draws are not left on the back-face target.
        /// </summary>
        public override void DrawVolume(RELib.VolumeData inputData, bool backFaceRerender)
        {
            var oitPrepared = false;
            try
            {
                var vd = inputData as VolumeData11;
                // The OIT factor is written into the per-object buffer before any constant buffer
                // update, so both passes see it.
                m_bufferPerObject3D.OITFactor = inputData.m_bUseOITRendering ? 1 : 0;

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

                // GPU buffers are created lazily from m_boundaries and m_index, and created again
                // when either one has been disposed. The index size is length × 4 because indices
                // are read as R32_UInt.
                if (vd.m_vertexBuffer == null || vd.m_vertexBuffer.IsDisposed || vd.m_indexBuffer == null || vd.m_indexBuffer.IsDisposed)
                {
                    DisposeItem(ref vd.m_vertexBuffer);
                    DisposeItem(ref vd.m_indexBuffer);
                    vd.m_vertexBuffer = Buffer.Create(m_device, BindFlags.VertexBuffer, vd.m_boundaries, vd.m_vertexCount * vd.m_vertexStride, ResourceUsage.Dynamic, CpuAccessFlags.Write, ResourceOptionFlags.None, 0);
                    vd.m_indexBuffer = Buffer.Create(m_device, BindFlags.IndexBuffer, vd.m_index, vd.m_index.Length * 4, ResourceUsage.Dynamic, CpuAccessFlags.Write, ResourceOptionFlags.None, 0);
                    vd.m_vertexBufferBinding = new VertexBufferBinding(vd.m_vertexBuffer, vd.m_vertexStride, 0);
                }

                m_context.InputAssembler.SetVertexBuffers(0, vd.m_vertexBufferBinding);
                m_context.InputAssembler.SetIndexBuffer(vd.m_indexBuffer, Format.R32_UInt, 0);

                var backUpUseOITValue = inputData.m_bUseOITRendering;

                // The back-face pass runs when the caller asks for it or when no back face exists
                // yet. Disposing m_backFace first forces PreDrawVolume to go through
                // CreateBackFace and rebuild all three back-face resources.
                if (backFaceRerender || vd.m_backFace == null)
                {
                    // The constants are updated before the first pass because PreDrawVolume draws
                    // with the volume shaders, which read these buffers.
                    UpdateConstantBufferPerRender();
                    UpdateConstantVolumeBuffers(vd);
                    Update3DConstantBuffers(false);
                    DisposeItem(ref vd.m_backFace);
                    PreDrawVolume(vd);
                }

                if (m_lastPrimitiveTopology != PrimitiveTopology.TriangleList)
                {
                    m_context.InputAssembler.PrimitiveTopology = PrimitiveTopology.TriangleList;
                    m_lastPrimitiveTopology = PrimitiveTopology.TriangleList;
                }

                // The pixel shader array is indexed by the ray function's integer value, so each
                // RayFunction value needs a shader at that index.
                if (m_lastPixelShader != m_pixelShaderVolumeSecondPass[(int)vd.m_rayFunction])
                {
                    m_context.PixelShader.Set(m_pixelShaderVolumeSecondPass[(int)vd.m_rayFunction]);
                    m_lastPixelShader = m_pixelShaderVolumeSecondPass[(int)vd.m_rayFunction];
                }

                // The second pass tests depth and culls back faces, which is the reverse of the
                // first pass, so each pixel gets the ray's entry point from the front face.
                this.SetRenderState(RDLib.RenderState.ZEnable, true);
                this.SetRenderState(RDLib.RenderState.CullMode, CullMode.Back);

                if (m_lastSamplerState != m_volumeSamplerState)
                {
                    m_context.PixelShader.SetSampler(1, m_volumeSamplerState);
                    m_lastSamplerState = m_volumeSamplerState;
                }

                if (m_bRasterizerStateChanged)
                    UpdateRasterizeState();
                if (m_bBlendStateChanged)
                {
                    if (m_blendState != null)
                        m_blendState.Dispose();
                    m_blendState = new BlendState(m_device, m_blendStateDescription);
                    m_blendState.AssertDifferentDevices(m_context);
                    m_context.OutputMerger.SetBlendState(m_blendState, null, -1);
                    m_lastBlendState = m_blendState;
                    m_bBlendStateChanged = false;
                }

                // Slot 0 holds the volume texture and slot 1 holds the back faces drawn in the
                // first pass.
                m_context.PixelShader.SetShaderResources(0, new[] {vd.m_shaderResourceViewTexture});
                m_context.PixelShader.SetShaderResource(1, vd.m_backFaceResource);
                
                if (m_lastGS != null)
                {
                    this.m_context.GeometryShader.Set(null);
                    m_lastGS = null;
                }

                // oitPrepared records that OIT blending is active, so the catch block can undo it
                // if the draw throws.
                if (backUpUseOITValue)
                {
                    PrepareRenderWithBlendOIT(m_rectOIT, true);
                    oitPrepared = true;

                    if (m_bBlendStateChanged)
                    {
                        if (m_blendState != null)
                            m_blendState.Dispose();
                        m_blendState = new BlendState(m_device, m_blendStateDescription);
                        m_blendState.AssertDifferentDevices(m_context);
                        m_context.OutputMerger.SetBlendState(m_blendState, null, -1);
                        m_lastBlendState = m_blendState;
                        m_bBlendStateChanged = false;
                    }
                }
                else
                {
                    PrepareRenderWithBlendOIT(m_rectOIT, false);
                    // In the non-OIT path the main depth and color targets are bound again,
                    // replacing the back-face target that the first pass left bound.
                    m_context.OutputMerger.SetRenderTargets(m_stencilView, m_renderView);
                }

                // The constants are refreshed again because the sampling step count can depend on
                // the current FPS, and the chart size on the back buffer.
                UpdateConstantBufferPerRender();
                UpdateConstantVolumeBuffers(vd);
                Update3DConstantBuffers(false);

                // The buffers are bound again before the final indexed draw over all indices.
                m_context.InputAssembler.SetVertexBuffers(0, vd.m_vertexBufferBinding);
                m_context.InputAssembler.SetIndexBuffer(vd.m_indexBuffer, Format.R32_UInt, 0);

                this.m_context.DrawIndexed(vd.m_index.Length, 0, 0);

                if (backUpUseOITValue)
                    RestoreFromBlendOITRendering();
                oitPrepared = false;

                Update3DConstantBuffers(false);


            }
            catch (System.Exception ex)
            {
                System.Diagnostics.Debug.WriteLine("DrawVolume failed: " + ex);
                if (oitPrepared)
                    RestoreFromBlendOITRendering();
                m_context.OutputMerger.SetRenderTargets(m_stencilView, m_renderView);
            }
        }
        /// <summary>
        /// Parses the FeatureLevel name. For example, "Level_10_1" splits into "Level", "10" and
        /// "1", which gives 8192. Level_9_1 and levels from 11 up match no branch and return
        /// MaximumTextureSize.
        /// </summary>
        public override int MaxTextureSize()
        {
            char[] splitSymbol = new[] { '_' };
            string[] splitedFeature = m_device.FeatureLevel.ToString().Split(splitSymbol);
            // feturre level _10_0, _10_1, _9_1, _9_2, _9_3
            if (splitedFeature[1].Contains('9'))
            {
                // feturre level _9_1 /  _9_2/ _9_3
                if (splitedFeature[2].Contains('2'))
                    return 2048;
                else if (splitedFeature[2].Contains('3'))
                    return 4096;
            }
            else if (splitedFeature[1].Contains("10"))
            {
                // feturre level _10_0 / _10_1
                return 8192;
            }

            return MaximumTextureSize;
        }
        /// <summary>
        /// Replaces the volume's texture with the given bytes. The old texture and its view are
        /// released first. AmountOfSlices is stored as m_mapSize, and later sets the slice layout
        /// constants.
        /// </summary>
        public override void UpdateVolume(ElvaRo.RenderingEngine.VolumeData volume, byte[] bytes, int width, int height, int AmountOfSlices)
        {
            VolumeData11 vd = volume as VolumeData11;
            if (vd != null)
            {
                if (0 <= vd.m_textureIndex)
                    this.DisposeTexture(vd.m_textureIndex);
                if (vd.m_shaderResourceViewTexture != null)
                    vd.m_shaderResourceViewTexture.Dispose();

                var srvd = new ShaderResourceViewDescription();
                srvd.Buffer.ElementCount = 1;
                srvd.Dimension = ShaderResourceViewDimension.Texture2D;
                vd.m_textureIndex = CreateTexture(bytes, width, height, 255, null);
                // The shader resource view is created on the Texture2D that CreateTexture stored
                // in the container under the new index.
                var inResource = ((TextureUV)m_TextureUVContainer.GetItem(vd.m_textureIndex)).m_texture;
                vd.m_shaderResourceViewTexture = new ShaderResourceView(m_device, inResource, srvd);
                vd.m_mapSize = AmountOfSlices;
            }
        }
        public override void UpdateVolumeSmoothness(ElvaRo.RenderingEngine.VolumeData volume,  float s)
        {
            if (volume != null)
                volume.m_smoothness = s;
        }
        public override void UpdateVolumeEmptySpaceSkippingSamplingRate(ElvaRo.RenderingEngine.VolumeData volume, int s)
        {
            if (volume != null)
                volume.m_emptySpaceSkippingSamplingRate = s;
        }
        public override void UpdateVolumeBrightness(ElvaRo.RenderingEngine.VolumeData volume, float R, float G, float B)
        {
            // Brightness is stored with alpha 1 and darkness with alpha 0.
            if (volume != null)
                volume.m_brightness = new Vector4(R, G, B, 1);
        }
        public override void UpdateVolumeDarkness(ElvaRo.RenderingEngine.VolumeData volume, float R, float G, float B)
        {
            if (volume != null)
                volume.m_darkness = new Vector4(R, G, B, 0);
        }
        /// <summary>
        /// Maps the 0..1 slice bounds into the -1..1 range. The minimum is stored negated: xMin =
        /// 0.25 gives 0.5 and xMax = 0.75 gives 0.5, and the full range 0..1 gives 1 for both.
        /// </summary>
        public override void UpdateVolumeSliceRange(ElvaRo.RenderingEngine.VolumeData volume, float xMin, float yMin, float zMin, float xMax, float yMax, float zMax)
        {
            if (volume != null)
            {
                volume.m_sliceRangeMin = new Vector4(1 - xMin * 2, 1 - yMin * 2, 1 - zMin * 2, 1);
                volume.m_sliceRangeMax = new Vector4(xMax * 2 - 1, yMax * 2 - 1, zMax * 2 - 1, 1);
            }
        }
        public override void UpdateVolumeThreashold(ElvaRo.RenderingEngine.VolumeData volume, float xMin, float yMin, float zMin, float xMax, float yMax, float zMax)
        {
            if (volume != null)
            {
                volume.m_tresholdsMin = new Vector4(xMin, yMin, zMin, 1);
                volume.m_tresholdsMax = new Vector4(xMax, yMax, zMax, 1);
            }
        }
        public override void UpdateColorToClip(ElvaRo.RenderingEngine.VolumeData volume, float rmin, float gmin, float bmin, float rmax, float gmax, float bmax, bool skip)
        {
            if (volume != null)
            {
                volume.m_ClipColorRange = skip;
                volume.m_ClipColorMin = new Vector4(rmin, gmin, bmin, 1);
                volume.m_ClipColorMax = new Vector4(rmax, gmax, bmax, 1);
            }
        }
        /// <summary>
        /// calculateInerthness runs only after every field is set, so it sees the new values.
        /// </summary>
        public override void UpdateVolumeSamplingRateOptions(ElvaRo.RenderingEngine.VolumeData volume, bool enabled, int manualSamplingRate, int targetFPS, int samplingRateMin, int samplingRateMax, int inerthness)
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
        public override void UpdateVolumeRayFunction(ElvaRo.RenderingEngine.VolumeData volume, WPF.Charting.RayFunction rayF)
        {
            if (volume != null)
                volume.m_rayFunction = rayF;
        }
        public override void UpdateVolumeOpacity(ElvaRo.RenderingEngine.VolumeData volume, float opacity)
        {
            if (volume != null)
                volume.m_opacity = opacity;
        }
        /// <summary>
        /// Refreshes constant buffers 1 and 2 for both shader stages. Each buffer is created once
        /// per volume at its struct size, rounded by IncSizeToMod16 because Direct3D 11 constant
        /// buffer sizes must be multiples of 16, and is then overwritten on each call.
        /// </summary>
        private void UpdateConstantVolumeBuffers(VolumeData11 vd)
        {
            var size = SharpDX.Utilities.SizeOf<ConstantVolumeBufferParam>();
            IncSizeToMod16(ref size);
            if (vd.m_bufferVolumeParam == null)
                vd.m_bufferVolumeParam = new Buffer(m_device, size, ResourceUsage.Default, BindFlags.ConstantBuffer, CpuAccessFlags.None, ResourceOptionFlags.None, size);
            var colorBuffer = new ConstantVolumeBufferParam
                   {
                       Brightness = vd.m_brightness,
                       Darkness = vd.m_darkness,
                       SliceRangeMax = vd.m_sliceRangeMax,
                       SliceRangeMin = vd.m_sliceRangeMin,
                       TresholdsMax = vd.m_tresholdsMax,
                       TresholdsMin = vd.m_tresholdsMin,
                       ClipColorMin = vd.m_ClipColorMin,
                       ClipColorMax = vd.m_ClipColorMax,
                       ClipColorRange = vd.m_ClipColorRange,
                       Opacity = vd.m_opacity,
                       Steps = vd.m_samplingRateManager.m_enabled ? vd.m_samplingRateManager.OptimazeSamplingRate(m_fpsTracker.FPS) : vd.m_samplingRateManager.m_manualSamplingRate,
                       Smoothenss = vd.m_smoothness,
                       EmptySpaceSkippingSteps = vd.m_emptySpaceSkippingSamplingRate
                   };
            m_context.UpdateSubresource(ref colorBuffer, vd.m_bufferVolumeParam);

            m_context.VertexShader.SetConstantBuffer(1, vd.m_bufferVolumeParam);
            m_context.PixelShader.SetConstantBuffer(1, vd.m_bufferVolumeParam);

            size = SharpDX.Utilities.SizeOf<ConstantVolumeBufferSettings>();
            IncSizeToMod16(ref size);
            if (vd.m_bufferVolumeSettings == null)
                vd.m_bufferVolumeSettings = new Buffer(m_device, size, ResourceUsage.Default, BindFlags.ConstantBuffer, CpuAccessFlags.None, ResourceOptionFlags.None, size);
            ConstantVolumeBufferSettings colorBufferSettings = new ConstantVolumeBufferSettings
            {
                SlicesPreSide = (int)Math.Ceiling(Math.Sqrt(vd.m_mapSize)),
                MapSize = vd.m_mapSize-1,
                ChartSize = { X = m_iBackBufferW, Y = m_iBackBufferH }
            };
            m_context.UpdateSubresource(ref colorBufferSettings, vd.m_bufferVolumeSettings);

            m_context.VertexShader.SetConstantBuffer(2, vd.m_bufferVolumeSettings);
            m_context.PixelShader.SetConstantBuffer(2, vd.m_bufferVolumeSettings);

        }
        public override void DrawWith3DDrawData(ElvaRo.RenderingEngine.DrawData dd)
        {
            DrawWithDrawData(dd);
        }

        /// <summary>
        /// Returns true only for a DrawData11 that has not been disposed. Other inputs are logged
        /// with the caller's stack trace and return false.
        /// </summary>
        private bool CheckIfDDValid(object ddRef, bool showNullDDUsage = true)
        {
            var dd = ddRef as DrawData11;
            if (dd == null) 
            {
                if (ddRef != null)
                {
                    var dd2 = ddRef as RELib.DrawData;
                    // A DrawData from another engine is logged, breaks into the debugger and is
                    // disposed. DrawDataFloatArrayOnePixelColumn is excluded from this path.
                    if (dd2 != null && !(ddRef is DrawDataFloatArrayOnePixelColumn))
                    {
                        System.Diagnostics.Debug.WriteLine("Using other engine DrawData: " + dd2.Name + "\n" + new System.Diagnostics.StackTrace(1, true).ToString());
                        System.Diagnostics.Debugger.Break();
                        dd2.Dispose();
                    }
                    else
                    {
                        if (ddRef is RELib.EngineMesh)
                        {
                            // For a mesh, its inner DrawData is checked instead, and a null inner
                            // DrawData is not logged.
                            return CheckIfDDValid((ddRef as RELib.EngineMesh).DrawData, false);
                        }
                        System.Diagnostics.Debug.WriteLine("Using some weird drawdata: " + ddRef.ToString() + "\n" + new System.Diagnostics.StackTrace(1, true).ToString());
                    }
                }
                else if (showNullDDUsage)
                    System.Diagnostics.Debug.WriteLine("Using null DrawData \n" + new System.Diagnostics.StackTrace(1, true).ToString());
            }
            else if (dd.Disposed)
            {
                var stackTrace = "Using disposed DrawData \n" + new System.Diagnostics.StackTrace(1, true).ToString();
                System.Diagnostics.Debug.WriteLine(stackTrace);
            }

            return dd != null && !dd.Disposed;
        }

        /// <summary>
        /// Rebuilds the rasterizer state from m_rsDesc only when a change is pending, then clears
        /// the flag so later calls do nothing until the next change.
        /// </summary>
        private void UpdateRasterizeState()
        {
            if (!m_bRasterizerStateChanged) return;
            DisposeItem(ref m_rasterizerState);
            m_rasterizerState = new RasterizerState(m_device, m_rsDesc);
            this.m_context.Rasterizer.State = m_rasterizerState;
            m_bRasterizerStateChanged = false;
        }

    }
}

/*
 * Sets up the Direct3D 11 pipeline for one draw request and then issues the draw. DrawWithDrawData
 * checks the request and prepares the context. It then picks a texture and chooses the geometry,
 * vertex and pixel shaders, input layout, sampler and constant buffers. These choices depend on
 * the topology, which vertex array is filled, instancing, and the material and specular flags.
 * Each shader, layout and sampler bind is skipped when the matching m_last* field already holds
 * that object, so those fields must always mirror what is bound on m_context. After the buffers
 * are prepared, DrawDrawData draws, and the finally block unbinds texture slots and drops the
 * texture reference.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows;

using SharpDX;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using SharpDX.DXGI;
using SharpDX.Mathematics.Interop;

using ElvaRo;
using ElvaRo.RenderingDefinitions;

using Buffer =SharpDX.Direct3D11.Buffer;
using Color =System.Drawing.Color;
using DirectWriteFactoryType = SharpDX.DirectWrite.FactoryType;

namespace ElvaRo.RenderingEngine11
{
    internal partial class RenderingEngine11 : RenderingEngine.RenderingEngineBase, IDebugRE
    {
        #region DrawWithDrawData

        ///<summary> DrawWithDrawData </summary>
        public override void DrawWithDrawData(RenderingEngine.DrawData drawData)
        {
            // CheckDrawDataValidity yields the engine-specific DrawData11 or null; on null the
            // call ends before any pipeline state is touched, so nothing needs undoing.
            DrawData11 drawData11 = CheckDrawDataValidity(drawData);
            if (drawData11 == null)
                return;

            // Returning here happens before a texture is picked, so the finally block below has
            // nothing to release for this path.
            if (!PrepareContextForRendering(drawData11))
                return;

            // textureToRender_ is the texture for this call and bSwapTextureBack records that the
            // finally block must drop it together with m_textureToRender.
            TextureUV textureToRender_ = null;
            bool bSwapTextureBack = false;
            // A TextureID of zero or more wins over any pending m_textureToRender; for example,
            // TextureID 3 uses container item 3 even when m_textureToRender is set, while
            // TextureID -1 falls back to m_textureToRender.
            if (!(0 > drawData11.TextureID))
            {
                // The 'as' cast yields null for an item that is not a TextureUV; the texture path
                // is then skipped, but the swap flag is still set.
                textureToRender_ = m_TextureUVContainer.GetItem(drawData11.TextureID) as TextureUV;
                bSwapTextureBack = true;
            }
            else if (m_textureToRender != null)
            {
                textureToRender_ = m_textureToRender;
                bSwapTextureBack = true;
            }

            // Set to true only when the textured branch is entered; the finally block uses it to
            // unbind the texture slots and the sampler bound in that branch.
            bool bTextureSupport = false;
            try
            {
                // bShouldRenderParticle decides whether a geometry shader stays bound after shader
                // selection and is passed to the constant buffer updates. bEnableGeometryShader
                // stops the plain 2D branch near the end from replacing a vertex shader chosen for
                // a geometry shader path.
                var bShouldRenderParticle = false;
                var bEnableGeometryShader = false;
                if (m_currentEffect != null)
                {
                    float ps = 0f;
                    // Particle mode needs a positive ParticleSize in the current effect and a
                    // vertex shader whose DebugName is one of the two particle names. If the
                    // effect has no such variable or there is no effect, the flag stays false.
                    if (m_currentEffect.GetVariableValue("ParticleSize", ref ps))
                        bShouldRenderParticle = 0 < ps && m_vertexShaderBasicSolidColorWithNormals != null
                            && (m_vertexShaderBasicSolidColorWithNormals.DebugName == "VSParticle"
                                || m_vertexShaderBasicSolidColorWithNormals.DebugName == "VSParticleValue");
                }

                // These instance flags are stored as 1 or 0 ints in the per-object buffer; they
                // only reach the GPU when a later Update3DConstantBuffers call uploads
                // m_bufferPerObject3D.
                m_bufferPerObject3D.EnableInstanceSize = drawData11.HasInstanceSizeData ? 1 : 0;
                m_bufferPerObject3D.EnableInstanceColor = drawData11.HasInstanceColorData ? 1 : 0;

                // Point dimensions are copied on every call, so a draw never inherits sizes left
                // over from the previous draw data.
                m_bufferPerObject3D.PointWidth = drawData11.PointWidth;   // default with pts, lines (size doesn't matter)
                m_bufferPerObject3D.PointHeight = drawData11.PointHeight;
                m_bufferPerObject3D.PointDepth = drawData11.PointDepth;

                // This first pass binds only geometry shaders and sets the two flags. The vertex
                // array that is present decides which width condition applies to adjacency line
                // lists: V2CI here, V2V in the else branch.
                if (drawData11.V2CI != null)
                {
                    // For point lists with an effect, the particle geometry shader is bound in
                    // particle mode, and otherwise any geometry shader is removed so points are
                    // rasterized directly. Without an effect the flag stays false, and the unbind
                    // near the end clears any geometry shader.
                    if (drawData11.PrimitiveTopology == PrimitiveTopology.PointList)
                    {
                        if (null != m_currentEffect)
                        {
                            if (bShouldRenderParticle)
                            {
                                if (!ReferenceEquals(m_lastGS, m_geometryShaderParticle))
                                {
                                    m_context.GeometryShader.Set(m_geometryShaderParticle);
                                    m_lastGS = m_geometryShaderParticle;
                                }
                            }
                            else
                            {
                                if (null != m_lastGS)
                                {
                                    m_context.GeometryShader.Set(null);
                                    m_lastGS = null;
                                }
                            }
                        }
                    }
                    else if (drawData11.PrimitiveTopology == PrimitiveTopology.LineListWithAdjacency &&
                        (1.0f < drawData11.LineWidth && drawData11.V2CI != null && drawData11.V2CI.Length > 0)) // for line graphics line width can only be set with the 3D-renderer.
                    {
                        // SetupGSForDrawData gets both flags by ref, so it can switch this draw
                        // onto a geometry shader path just as the V2V branch below does.
                        SetupGSForDrawData(drawData11, ref bShouldRenderParticle, ref bEnableGeometryShader);
                    }
                }
                else
                {
                    // This branch matches the V2CI point-list handling above, applied when V2CI is
                    // null.
                    if (drawData11.PrimitiveTopology == PrimitiveTopology.PointList)
                    {
                        if (null != m_currentEffect)
                        {
                            if (bShouldRenderParticle)
                            {
                                if (!ReferenceEquals(m_lastGS, m_geometryShaderParticle))
                                {
                                    m_context.GeometryShader.Set(m_geometryShaderParticle);
                                    m_lastGS = m_geometryShaderParticle;
                                }
                            }
                            else
                            {
                                if (null != m_lastGS)
                                {
                                    m_context.GeometryShader.Set(null);
                                    m_lastGS = null;
                                }
                            }
                        }
                    }
                    else if (drawData11.PrimitiveTopology == PrimitiveTopology.LineListWithAdjacency &&
                        (1.0f < drawData11.LineWidth && drawData11.V2V != null && drawData11.V2V.Length > 0)) // for line graphics line width can only be set with the 3D-renderer.
                    {
                        // Mitered joints use the value geometry shader to widen each adjacent
                        // segment. Both flags are set so that the unbind near the end and the 2D
                        // vertex shader choice in the untextured branch leave this shader pair
                        // alone.
                        if (drawData11.LineJointMitering == LineJointMitering.Mitered)
                        {
                            // Use aliased line
                            bShouldRenderParticle = true; // We use the geometry shader
                            bEnableGeometryShader = true;
                            if (!ReferenceEquals(m_lastGS, m_geometryShaderValue))
                            {
                                m_context.GeometryShader.Set(m_geometryShaderValue);
                                m_lastGS = m_geometryShaderValue;
                            }
                            if (!ReferenceEquals(m_lastVertexShader, m_vertexShaderPassThrough2DValue))
                            {
                                m_context.VertexShader.Set(m_vertexShaderPassThrough2DValue);
                                m_lastVertexShader = m_vertexShaderPassThrough2DValue;
                            }
                        }
                        else if (drawData11.LineJointMitering == LineJointMitering.Rounded)
                        {
                            bShouldRenderParticle = true;
                            bEnableGeometryShader = true;

                            // LineWidth already exceeds 1 in this branch. The rounded-line
                            // constant buffer (GS slot 12) is rebuilt only when the width differs
                            // from m_fLastRoundedLineLineWidth; otherwise the existing buffer is
                            // just rebound. For example, widths 3, 3, 5 rebuild, rebind, then
                            // rebuild.
                            if (0f < drawData11.LineWidth)
                            {
                                if (m_fLastRoundedLineLineWidth != drawData11.LineWidth)
                                    UpdateConstantBufferRoundedLine(drawData11.LineWidth);
                                else
                                    m_context.GeometryShader.SetConstantBuffer(12, m_constantBufferRoundedLine);
                            }

                            // m_bForceLineBeginJoint selects the geometry shader variant that also
                            // produces a rounded joint at the start of the line list.
                            if (m_bForceLineBeginJoint)
                            {
                                if (!ReferenceEquals(m_lastGS, m_geometryShaderLineListBeginRounded))
                                {
                                    m_context.GeometryShader.Set(m_geometryShaderLineListBeginRounded);
                                    m_lastGS = m_geometryShaderLineListBeginRounded;
                                }
                            }
                            else
                            {
                                if (!ReferenceEquals(m_lastGS, m_geometryShaderLineListRounded))
                                {
                                    m_context.GeometryShader.Set(m_geometryShaderLineListRounded);
                                    m_lastGS = m_geometryShaderLineListRounded;
                                }
                            }

                            if (!ReferenceEquals(m_lastVertexShader, m_vertexShaderPassThrough2DValue))
                            {
                                m_context.VertexShader.Set(m_vertexShaderPassThrough2DValue);
                                m_lastVertexShader = m_vertexShaderPassThrough2DValue;
                            }
                        }
                    }
                }

                // A texture that exists but has been disposed takes the untextured branch instead,
                // where the debugger break below flags it.
                if (textureToRender_ != null && !IsTextureDisposed(textureToRender_))
                {
                    bTextureSupport = true;

                    // Is it a 3D Texture billboard rendering request?  
                    bool use3DBillboarding = false;
                    // Do we need to apply palette color conversion?
                    bool fPalettedRendering = textureToRender_.Palette != null;

                    // TV3 data means textured 3D billboards. Instanced data with PointDepth 0 uses
                    // the instanced flat-shape layout and vertex shader; every other case uses the
                    // material textured vertex shader.
                    if (drawData11.CurrentVectorSource == DrawData11.VectorSource.TV3)
                    {
                        use3DBillboarding = true;
                        if (0 < drawData11.InstanceCount && 0 == drawData11.PointDepth)
                        {
                            if (!ReferenceEquals(m_lastInputLayout, m_inputLayoutVSPosColorInstanced3DFor2DShapes))
                            {
                                m_context.InputAssembler.InputLayout = m_inputLayoutVSPosColorInstanced3DFor2DShapes;
                                m_lastInputLayout = m_inputLayoutVSPosColorInstanced3DFor2DShapes;
                            }

                            // no material for instanced rendering, ensure its visible
                            m_bufferPerObject3D.DiffuseColor = new RawColor4(1.0f, 1.0f, 1.0f, 1.0f);
                            // The buffer is uploaded here with white diffuse and uploaded again
                            // further down after the palette count and texture alpha are set, so
                            // the later upload is the one the draw sees.
                            Update3DConstantBuffers(bShouldRenderParticle);

                            if (!ReferenceEquals(m_lastVertexShader, m_vertexShader3DFor2DShapesInstanced))
                            {
                                m_context.VertexShader.Set(m_vertexShader3DFor2DShapesInstanced);
                                m_lastVertexShader = m_vertexShader3DFor2DShapesInstanced;
                            }
                        }
                        else
                        {
                            if (!ReferenceEquals(m_lastVertexShader, m_vertexShaderMaterial3DTex))
                            {
                                m_context.VertexShader.Set(m_vertexShaderMaterial3DTex);
                                m_lastVertexShader = m_vertexShaderMaterial3DTex;
                            }
                        }

                        if (!ReferenceEquals(m_lastPixelShader, m_pixelShaderMaterial3DTex))
                        {
                            m_context.PixelShader.Set(m_pixelShaderMaterial3DTex);
                            m_lastPixelShader = m_pixelShaderMaterial3DTex;
                        }

                        // Palette entry count is 0 when no palette is attached, which tells the
                        // shader there is nothing to look up.
                        m_bufferPerObject3D.ContourPaletteEntryCount = textureToRender_.Palette != null ? textureToRender_.Palette.Length : 0;
                        m_bufferPerObject3D.TextureAlpha = textureToRender_.m_alpha;

                        // no material for tex rendering, ensure its visible
                        m_bufferPerObject3D.DiffuseColor = new RawColor4(1.0f, 1.0f, 1.0f, 1.0f);
                        Update3DConstantBuffers(bShouldRenderParticle);

                        // The material buffer goes to slot 10 of both stages only when material is
                        // enabled; otherwise slot 10 keeps whatever was bound earlier.
                        if (m_bMaterialEnabled)
                        {
                            m_context.VertexShader.SetConstantBuffer(10, m_materialBuffer);
                            m_context.PixelShader.SetConstantBuffer(10, m_materialBuffer);
                        }
                    }
                    else
                    {
                        // Instanced 2D textures use the instanced textured vertex shader. The
                        // non-instanced path sets the texture input layout only when its vertex
                        // shader actually changes, so an already-bound shader is assumed to still
                        // have its layout.
                        if (0 < drawData11.InstanceCount)
                        {
                            if (!ReferenceEquals(m_lastVertexShader, m_vertexShaderTexture2DInstanced))
                            {
                                m_context.VertexShader.Set(m_vertexShaderTexture2DInstanced);
                                m_lastVertexShader = m_vertexShaderTexture2DInstanced;
                            }
                        }
                        else
                        {
                            if (!ReferenceEquals(m_lastVertexShader, m_vertexShaderTexture2D))
                            {
                                m_context.VertexShader.Set(m_vertexShaderTexture2D);
                                m_lastVertexShader = m_vertexShaderTexture2D;

                                if (!ReferenceEquals(m_lastInputLayout, m_inputLayoutVSTexture))
                                {
                                    m_context.InputAssembler.InputLayout = m_inputLayoutVSTexture;
                                    m_lastInputLayout = m_inputLayoutVSTexture;
                                }
                            }
                        }

                        // The paletted pixel shader resolves indices through the palette; the
                        // plain one samples color directly.
                        if (fPalettedRendering)
                        {
                            if (!ReferenceEquals(m_lastPixelShader, m_pixelShaderTexture2DPaletted))
                            {
                                m_context.PixelShader.Set(m_pixelShaderTexture2DPaletted);
                                m_lastPixelShader = m_pixelShaderTexture2DPaletted;
                            }
                        }
                        else
                        {
                            if (!ReferenceEquals(m_lastPixelShader, m_pixelShaderTexture2D))
                            {
                                m_context.PixelShader.Set(m_pixelShaderTexture2D);
                                m_lastPixelShader = m_pixelShaderTexture2D;
                            }
                        }
                    }

                    // always dispose and rebuild, we need idexed non-multisample texture resources.
                    DisposeItem(ref m_textureShaderView);

                    var Support = m_device.CheckFormatSupport(textureToRender_.m_texture.Description.Format);
                    // create resource view
                    ShaderResourceViewDescription srvDesc = new ShaderResourceViewDescription();
                    // ElementWidth follows the later Format choice, with 1 for paletted index data
                    // and 4 otherwise.
                    srvDesc.Buffer.ElementCount = 1;
                    srvDesc.Buffer.ElementOffset = 0;
                    srvDesc.Buffer.ElementWidth = fPalettedRendering ? 1 : 4; /* see: srvDesc.Format below */
                    srvDesc.Buffer.FirstElement = 0;

                    Texture2D texture_ = textureToRender_.m_texture;
                    // Multisampled textures are replaced through the ref argument by a
                    // non-multisampled copy, which is stored back on the TextureUV. Both branches
                    // end up with a Texture2D dimension.
                    if (1 < texture_.Description.SampleDescription.Count)
                    {
                        // can't set shader resource for multisample texture, it MUST be non multisample.
                        // http://msdn.microsoft.com/en-us/library/windows/desktop/ff476901(v=vs.85).aspx

                        ConvertMultiSampleToNonMS(ref texture_);
                        srvDesc.Dimension = ShaderResourceViewDimension.Texture2D; // always Texture2D
                        textureToRender_.m_texture = texture_; // keep this just for a safety, nothing should ever need it since TextureList.Clear() is called at rendering end.
                    }
                    else
                        srvDesc.Dimension = ShaderResourceViewDimension.Texture2D;

                    // The view format is taken from texture_ after any conversion, and the view
                    // covers mip 0 only.
                    srvDesc.Format = texture_.Description.Format;
                    srvDesc.Texture2D.MipLevels = 1;
                    srvDesc.Texture2D.MostDetailedMip = 0;

                    // A new view is created on every textured draw after the previous one is
                    // disposed. The finally block unbinds it, but the object stays in
                    // m_textureShaderView until the next textured draw disposes it.
                    m_textureShaderView = new ShaderResourceView(m_device, texture_, srvDesc);

                    // Slot 7 receives palette index textures and slot 0 receives direct color
                    // textures; the finally block clears both slots.
                    int textureShaderStage = fPalettedRendering ? 7 : 0;  // palette index or direct color
                    m_context.PixelShader.SetShaderResource(textureShaderStage, m_textureShaderView);

                    // The sampler is rebuilt when it is missing, disposed or has the wrong filter:
                    // anisotropic for billboards, MinMagMipLinear otherwise. Alternating billboard
                    // and 2D textured draws therefore recreate it on each switch.
                    if (null == m_sampler || m_sampler.IsDisposed || m_sampler.Description.Filter != (use3DBillboarding ? Filter.Anisotropic : Filter.MinMagMipLinear))
                    {
                        CreateSampler(use3DBillboarding);
                    }

                    // Because the finally block resets m_lastSamplerState to null, the next
                    // textured draw always rebinds the sampler here.
                    if (!ReferenceEquals(m_lastSamplerState, m_sampler))
                    {
                        m_context.PixelShader.SetSampler(0, m_sampler);
                        m_lastSamplerState = m_sampler;
                    }

                    // Paletted rendering passes the texture width and height in the per-object
                    // data at pixel shader slot 1; non-paletted rendering uploads zeros. Both
                    // upload and bind the buffer so the shader never reads sizes from an earlier
                    // draw.
                    if (textureToRender_.Palette != null)
                    {
                        UpdateContourPalette(textureToRender_.Palette);

                        m_lastConstantBufferPerObjectData.TextureWidth = textureToRender_.Width;
                        m_lastConstantBufferPerObjectData.TextureHeight = textureToRender_.Height;
                        m_context.UpdateSubresource(ref m_lastConstantBufferPerObjectData, m_constantBufferPerObject);
                        m_context.PixelShader.SetConstantBuffer(1, m_constantBufferPerObject);
                    }
                    else
                    {
                        m_lastConstantBufferPerObjectData.TextureWidth = 0;
                        m_lastConstantBufferPerObjectData.TextureHeight = 0;
                        m_context.UpdateSubresource(ref m_lastConstantBufferPerObjectData, m_constantBufferPerObject);
                        m_context.PixelShader.SetConstantBuffer(1, m_constantBufferPerObject);
                    }

                    // Texture alpha, a zero offset and a line width of 1.0 go into the per-object
                    // constants for textured draws.
                    UpdateConstantBufferPerObject(textureToRender_.m_alpha, new PointFloat(), bShouldRenderParticle, drawData11.VertexCount, 1.0f, m_bSpecularEnabled);
                }
                else
                {
                    // A texture was selected but already disposed; with a debugger attached
                    // execution breaks here, and otherwise drawing continues untextured.
                    if (null != textureToRender_ && IsTextureDisposed(textureToRender_))
                    {
                        Debugger.Break();
                    }

                    // Check data for V3NCI
                    if (null != drawData11.V3NCI && drawData11.V3NCI.Length > 0)
                    {
                        // For V3NCI data, instanced draws reset diffuse to white and emissive to
                        // zero before the upload, so per-instance colors show unchanged.
                        if (0 < drawData11.InstanceCount)
                        {
                            m_bufferPerObject3D.DiffuseColor             = new RawColor4(1.0f, 1.0f, 1.0f, 1.0f);
                            m_bufferPerObject3D.EmissiveColor            = new RawColor4(0.0f, 0.0f, 0.0f, 0.0f);

                            Update3DConstantBuffers(bShouldRenderParticle);

                            if (!ReferenceEquals(m_lastVertexShader, m_vertexShader3DInstancedPosNormalInsColorPosSize))
                            {
                                m_context.VertexShader.Set(m_vertexShader3DInstancedPosNormalInsColorPosSize);
                                m_lastVertexShader = m_vertexShader3DInstancedPosNormalInsColorPosSize;
                            }
                            // With material enabled the material pixel shader and slot 10 material
                            // buffer are used; without it the pass-through pixel shader is used.
                            if (m_bMaterialEnabled)
                            {
                                if (!ReferenceEquals(m_lastPixelShader, m_pixelShaderMaterial3D))
                                {
                                    m_context.PixelShader.Set(m_pixelShaderMaterial3D);
                                    m_lastPixelShader = m_pixelShaderMaterial3D;
                                }
                                m_context.VertexShader.SetConstantBuffer(10, m_materialBuffer);
                                m_context.PixelShader.SetConstantBuffer(10, m_materialBuffer);
                            }
                            else
                            {
                                if (!ReferenceEquals(m_lastPixelShader, m_pixelShaderPassThrough3D))
                                {
                                    m_context.PixelShader.Set(m_pixelShaderPassThrough3D);
                                    m_lastPixelShader = m_pixelShaderPassThrough3D;
                                }
                            }
                        }
                        else
                        {
                            // In the non-instanced V3NCI case with material but no specular, the
                            // basic solid-color vertex shader and pass-through pixel shader are
                            // used while the material buffer is still bound to slot 10. Specular
                            // switches to the material shader pair.
                            Update3DConstantBuffers(bShouldRenderParticle);

                            if (m_bMaterialEnabled)
                            {
                                if (!m_bSpecularEnabled)
                                {
                                    if (!ReferenceEquals(m_lastVertexShader, m_vertexShaderBasicSolidColorWithNormals))
                                    {
                                        m_context.VertexShader.Set(m_vertexShaderBasicSolidColorWithNormals);
                                        m_lastVertexShader = m_vertexShaderBasicSolidColorWithNormals;
                                    }
                                    if (!ReferenceEquals(m_lastPixelShader, m_pixelShaderPassThrough3D))
                                    {
                                        m_context.PixelShader.Set(m_pixelShaderPassThrough3D);
                                        m_lastPixelShader = m_pixelShaderPassThrough3D;
                                    }
                                }
                                else
                                {
                                    if (!ReferenceEquals(m_lastVertexShader, m_vertexShaderMaterial3D))
                                    {
                                        m_context.VertexShader.Set(m_vertexShaderMaterial3D);
                                        m_lastVertexShader = m_vertexShaderMaterial3D;
                                    }
                                    if (!ReferenceEquals(m_lastPixelShader, m_pixelShaderMaterial3D))
                                    {
                                        m_context.PixelShader.Set(m_pixelShaderMaterial3D);
                                        m_lastPixelShader = m_pixelShaderMaterial3D;
                                    }
                                }
                                
                                m_context.VertexShader.SetConstantBuffer( 10, m_materialBuffer);
                                m_context.PixelShader.SetConstantBuffer(  10, m_materialBuffer);
                            }
                            else
                            {
                                if (!ReferenceEquals(m_lastVertexShader, m_vertexShaderBasicSolidColorWithNormals))
                                {
                                    m_context.VertexShader.Set(m_vertexShaderBasicSolidColorWithNormals);
                                    m_lastVertexShader = m_vertexShaderBasicSolidColorWithNormals;
                                }
                                if (!ReferenceEquals(m_lastPixelShader, m_pixelShaderPassThrough3D))
                                {
                                    m_context.PixelShader.Set(m_pixelShaderPassThrough3D);
                                    m_lastPixelShader = m_pixelShaderPassThrough3D;
                                }
                            }
                        }
                    }
                    else if (null != drawData11.V3NV && drawData11.V3NV.Length > 0)
                    {
                        // V3NV data follows the same material or basic choice as V3NCI, without an
                        // instanced variant.
                        Update3DConstantBuffers(bShouldRenderParticle);

                        if (m_bMaterialEnabled)
                        {
                            // Best lighting for 3D lines
                            if (!ReferenceEquals(m_lastVertexShader, m_vertexShaderMaterial3D))
                            {
                                m_context.VertexShader.Set(m_vertexShaderMaterial3D);
                                m_lastVertexShader = m_vertexShaderMaterial3D;
                            }

                            if (!ReferenceEquals(m_lastPixelShader, m_pixelShaderMaterial3D))
                            {
                                m_context.PixelShader.Set(m_pixelShaderMaterial3D);
                                m_lastPixelShader = m_pixelShaderMaterial3D;
                            }

                            m_context.VertexShader.SetConstantBuffer(10, m_materialBuffer);
                            m_context.PixelShader.SetConstantBuffer(10, m_materialBuffer);
                        }
                        else
                        {
                            if (!ReferenceEquals(m_lastVertexShader, m_vertexShaderBasicSolidColorWithNormals))
                            {
                                m_context.VertexShader.Set(m_vertexShaderBasicSolidColorWithNormals);
                                m_lastVertexShader = m_vertexShaderBasicSolidColorWithNormals;
                            }
                            if (!ReferenceEquals(m_lastPixelShader, m_pixelShaderPassThrough3D))
                            {
                                m_context.PixelShader.Set(m_pixelShaderPassThrough3D);
                                m_lastPixelShader = m_pixelShaderPassThrough3D;
                            }
                        }
                    }
                    else if (null != drawData11.V3V && drawData11.V3V.Length > 0)
                    {
                        // V3V data binds the value geometry shader in particle mode and clears any
                        // geometry shader otherwise.
                        Update3DConstantBuffers(bShouldRenderParticle);

                        if (bShouldRenderParticle)
                        {
                            if (!ReferenceEquals(m_lastGS, m_geometryShaderValue))
                            {
                                m_context.GeometryShader.Set(m_geometryShaderValue);
                                m_lastGS = m_geometryShaderValue;
                            }
                        }
                        else
                        {
                            if (null != m_lastGS)
                            {
                                m_context.GeometryShader.Set(null);
                                m_lastGS = null;
                            }
                        }

                        if (!ReferenceEquals(m_lastVertexShader, m_vertexShaderBasicSolidColorWithNormals))
                        {
                            m_context.VertexShader.Set(m_vertexShaderBasicSolidColorWithNormals);
                            m_lastVertexShader = m_vertexShaderBasicSolidColorWithNormals;
                        }
                        if (!ReferenceEquals(m_lastPixelShader, m_pixelShaderPassThrough3D))
                        {
                            m_context.PixelShader.Set(m_pixelShaderPassThrough3D);
                            m_lastPixelShader = m_pixelShaderPassThrough3D;
                        }
                    }
                    else if (null != drawData11.V3CI && drawData11.V3CI.Length > 0 && drawData11.Hairline == null)
                    {
                        // With UseGSForRectangle, the geometry shader expands 3D points into 2D
                        // rectangles. bShouldRenderParticle is forced on so the shader survives
                        // the unbind near the end, and the per-object 3D buffer is also bound to
                        // geometry shader slot 4.
                        if (drawData11.UseGSForRectangle)
                        {
                            if (!ReferenceEquals(m_lastGS, m_geometryShader3DPointToRect2D))
                            {
                                m_context.GeometryShader.Set(m_geometryShader3DPointToRect2D);
                                m_lastGS = m_geometryShader3DPointToRect2D;
                            }

                            if (!ReferenceEquals(m_lastVertexShader, m_vertexShaderVSPosColor3DPasstrough))
                            {
                                m_context.VertexShader.Set(m_vertexShaderVSPosColor3DPasstrough);
                                m_lastVertexShader = m_vertexShaderVSPosColor3DPasstrough;
                            }

                            if (!ReferenceEquals(m_lastPixelShader, m_pixelShaderClipAndColor3D))
                            {
                                m_context.PixelShader.Set(m_pixelShaderClipAndColor3D);
                                m_lastPixelShader = m_pixelShaderClipAndColor3D;
                            }

                            // Material emissive bytes are scaled to the 0 to 1 range; for example
                            // 255 gives 1.0 and 128 gives about 0.502. Without material, emissive
                            // is all zero.
                            if (m_bMaterialEnabled)
                                m_bufferPerObject3D.EmissiveColor      = new RawColor4(m_materialLast.m_emissiveColor.R / 255.0f, m_materialLast.m_emissiveColor.G / 255.0f, m_materialLast.m_emissiveColor.B / 255.0f, m_materialLast.m_emissiveColor.A / 255.0f);
                            else
                                m_bufferPerObject3D.EmissiveColor = new RawColor4();

                            bShouldRenderParticle = true;
                            Update3DConstantBuffers(bShouldRenderParticle);

                            if (null != m_lastGS)
                                m_context.GeometryShader.SetConstantBuffer(4, m_constantBufferPerObject3D);
                        }
                        else
                        {
                            // Default constant buffer update only
                            Update3DConstantBuffers(bShouldRenderParticle);

                            // Instanced V3CI uses the flat-shape layout and vertex shader when
                            // PointDepth is 0, and the position-normal instanced shader for shapes
                            // with depth.
                            if (0 < drawData11.InstanceCount)
                            {
                                if (drawData11.PointDepth  == 0)
                                {
                                    if (!ReferenceEquals(m_lastInputLayout, m_inputLayoutVSPosColorInstanced3DFor2DShapes))
                                    {
                                        m_context.InputAssembler.InputLayout = m_inputLayoutVSPosColorInstanced3DFor2DShapes;
                                        m_lastInputLayout = m_inputLayoutVSPosColorInstanced3DFor2DShapes;
                                    }
                                    if (!ReferenceEquals(m_lastVertexShader, m_vertexShader3DFor2DShapesInstanced))
                                    {
                                        m_context.VertexShader.Set(m_vertexShader3DFor2DShapesInstanced);
                                        m_lastVertexShader = m_vertexShader3DFor2DShapesInstanced;
                                    }
                                }
                                else
                                {
                                    if (!ReferenceEquals(m_lastVertexShader, m_vertexShader3DInstancedPosNormalInsColorPosSize))
                                    {
                                        m_context.VertexShader.Set(m_vertexShader3DInstancedPosNormalInsColorPosSize);
                                        m_lastVertexShader = m_vertexShader3DInstancedPosNormalInsColorPosSize;
                                    }
                                }
                            }
                            else
                            {
                                // Non-instanced V3CI uses the basic solid-color vertex shader in
                                // particle mode and the 3D position-color pass-through otherwise.
                                if (bShouldRenderParticle)
                                {
                                    if (!ReferenceEquals(m_lastVertexShader, m_vertexShaderBasicSolidColorWithNormals))
                                    {
                                        m_context.VertexShader.Set(m_vertexShaderBasicSolidColorWithNormals);
                                        m_lastVertexShader = m_vertexShaderBasicSolidColorWithNormals;
                                    }
                                }
                                else
                                {
                                    if (!ReferenceEquals(m_lastVertexShader, m_vertexShaderPassThrough3DPosColor))
                                    {
                                        m_context.VertexShader.Set(m_vertexShaderPassThrough3DPosColor);
                                        m_lastVertexShader = m_vertexShaderPassThrough3DPosColor;
                                    }
                                }
                            }

                            if (!ReferenceEquals(m_lastPixelShader, m_pixelShaderPassThrough3D))
                            {
                                m_context.PixelShader.Set(m_pixelShaderPassThrough3D);
                                m_lastPixelShader = m_pixelShaderPassThrough3D;
                            }
                        }
                    }
                    else if (null != drawData11.Hairline && drawData11.Hairline.Length > 0)
                    {
                        // Special render for V3CI with hairline
                        m_bufferPerObject3D.DiffuseColor = RenderingEngine.RenderingEngineBase.RawColor4FromInt(drawData11.HairlineColor);

                        SetRenderState(RenderState.AlphaBlendEnable, true);
                        SetRenderState(RenderState.SeparateAlphaBlendEnable, true);

                        Update3DConstantBuffers(bShouldRenderParticle);

                        if (!ReferenceEquals(m_lastVertexShader, m_vertexShaderPassThrough3DHairline))
                        {
                            m_context.VertexShader.Set(m_vertexShaderPassThrough3DHairline);
                            m_lastVertexShader = m_vertexShaderPassThrough3DHairline;
                        }
                        if (!ReferenceEquals(m_lastPixelShader, m_pixelShaderPassThrough3D))
                        {
                            m_context.PixelShader.Set(m_pixelShaderPassThrough3D);
                            m_lastPixelShader = m_pixelShaderPassThrough3D;
                        }
                        m_bufferPerObject3D.DiffuseColor = new RawColor4(1.0f, 1.0f, 1.0f, 1.0f); // reset after hairline use
                    }
                    else if (0 < drawData11.InstanceCount && drawData11.CurrentVectorSource == DrawData11.VectorSource.TV3   )
                    {
                        // Instanced TV3 data without a usable texture still uses the instanced
                        // flat-shape layout, but with the clip-and-color pixel shader.
                        Update3DConstantBuffers(bShouldRenderParticle);

                        if (!ReferenceEquals(m_lastInputLayout, m_inputLayoutVSPosColorInstanced3DFor2DShapes))
                        {
                            m_context.InputAssembler.InputLayout = m_inputLayoutVSPosColorInstanced3DFor2DShapes;
                            m_lastInputLayout = m_inputLayoutVSPosColorInstanced3DFor2DShapes;
                        }

                        if (!ReferenceEquals(m_lastVertexShader, m_vertexShader3DFor2DShapesInstanced))
                        {
                            m_context.VertexShader.Set(m_vertexShader3DFor2DShapesInstanced);
                            m_lastVertexShader = m_vertexShader3DFor2DShapesInstanced;
                        }

                        if (!ReferenceEquals(m_lastPixelShader, m_pixelShaderClipAndColor3D))
                        {
                            m_context.PixelShader.Set(m_pixelShaderClipAndColor3D);
                            m_lastPixelShader = m_pixelShaderClipAndColor3D;
                        }
                    }
                    else if (0 < drawData11.InstanceCount &&
                                drawData11.CurrentVectorSource != DrawData11.VectorSource.TV2 &&
                                drawData11.CurrentVectorSource != DrawData11.VectorSource.V2CI &&
                                drawData11.CurrentVectorSource != DrawData11.VectorSource.V2V
                    ) // 2D with instance data and gradient
                    {
                        // Instanced data from any source other than TV2, V2CI or V2V is drawn with
                        // the position-normal instanced vertex shader and the clip-and-color pixel
                        // shader.
                        Update3DConstantBuffers(bShouldRenderParticle);

                        if (!ReferenceEquals(m_lastVertexShader, m_vertexShader3DInstancedPosNormalInsColorPosSize))
                        {
                            m_context.VertexShader.Set(m_vertexShader3DInstancedPosNormalInsColorPosSize);
                            m_lastVertexShader = m_vertexShader3DInstancedPosNormalInsColorPosSize;
                        }

                        if (!ReferenceEquals(m_lastPixelShader, m_pixelShaderClipAndColor3D))
                        {
                            m_context.PixelShader.Set(m_pixelShaderClipAndColor3D);
                            m_lastPixelShader = m_pixelShaderClipAndColor3D;
                        }
                    }
                    else
                    {
                        // V2V data clears any geometry shader and uses the value pass-through
                        // pair. Only this 2D case uploads the 3D constant buffers.
                        if (drawData11.V2V != null)
                        {
                            if (null != m_lastGS)
                            {
                                m_context.GeometryShader.Set(null);
                                m_lastGS = null;
                            }

                            if (!ReferenceEquals(m_lastVertexShader, m_vertexShaderPassThrough2DValue))
                            {
                                m_context.VertexShader.Set(m_vertexShaderPassThrough2DValue);
                                m_lastVertexShader = m_vertexShaderPassThrough2DValue;
                            }

                            if (!ReferenceEquals(m_lastPixelShader, m_pixelShaderPassThrough2D))
                            {
                                m_context.PixelShader.Set(m_pixelShaderPassThrough2D);
                                m_lastPixelShader = m_pixelShaderPassThrough2D;
                            }

                            Update3DConstantBuffers(bShouldRenderParticle);
                        }
                        else if (0 != drawData11.LinePatternScale)
                        {
                            // A non-zero LinePatternScale selects the patterned-line shaders; the
                            // scale itself reaches the shader through the per-object update below.
                            if (!ReferenceEquals(m_lastVertexShader, m_vertexShaderPatternedLine))
                            {
                                m_context.VertexShader.Set(m_vertexShaderPatternedLine);
                                m_lastVertexShader = m_vertexShaderPatternedLine;
                            }

                            if (!ReferenceEquals(m_lastPixelShader, m_pixelShaderPatternedLine))
                            {
                                m_context.PixelShader.Set(m_pixelShaderPatternedLine);
                                m_lastPixelShader = m_pixelShaderPatternedLine;
                            }
                        }
                        else
                        {
                            // When a geometry shader path was set up earlier, the vertex shader
                            // chosen there is kept, and only the pixel shader is set here.
                            if (!bEnableGeometryShader)
                            {
                                if (0 < drawData11.InstanceCount)
                                {
                                    if (!ReferenceEquals(m_lastVertexShader, m_vertexShaderPassThrough2DInstanced))
                                    {
                                        m_context.VertexShader.Set(m_vertexShaderPassThrough2DInstanced);
                                        m_lastVertexShader = m_vertexShaderPassThrough2DInstanced;
                                    }
                                }
                                else
                                {
                                    if (!ReferenceEquals(m_lastVertexShader, m_vertexShaderPassThrough2D))
                                    {
                                        m_context.VertexShader.Set(m_vertexShaderPassThrough2D);
                                        m_lastVertexShader = m_vertexShaderPassThrough2D;
                                    }
                                }
                            }
                            if (!ReferenceEquals(m_lastPixelShader, m_pixelShaderPassThrough2D))
                            {
                                m_context.PixelShader.Set(m_pixelShaderPassThrough2D);
                                m_lastPixelShader = m_pixelShaderPassThrough2D;
                            }
                        }
                    }

                    // Only LineStrip and LineList topologies get m_pfLineOffset; every other
                    // topology is drawn at a zero offset.
                    var pfOffset = (drawData11.PrimitiveTopology == PrimitiveTopology.LineStrip ||
                        drawData11.PrimitiveTopology == PrimitiveTopology.LineList)
                        ? m_pfLineOffset : new PointFloat();

                    // On a non-hardware device with antialiased lines, the offset is forced to
                    // zero.
                    if (!m_bHardwareDevice)
                    {
                        if (m_rasterizerState.Description.IsAntialiasedLineEnabled)
                        {
                            // note: alpha anti aliased lines get mixed with multisampling samples.
                            // so it is better to disable multisample when alpha blending
                            pfOffset.X = 0.0f;
                            pfOffset.Y = 0.0f;
                        }
                    }

                    // Untextured draws use an alpha of 1.0 and pass the line width and pattern
                    // scale taken from the draw data.
                    UpdateConstantBufferPerObject(1.0f, pfOffset, bShouldRenderParticle, drawData11.VertexCount, drawData11.LineWidth, m_bSpecularEnabled, drawData11.LinePatternScale);
                }

                // Unless a path above asked for a geometry shader, any geometry shader left bound
                // from an earlier draw is removed.
                if (!bShouldRenderParticle)
                {
                    if (null != m_lastGS)
                    {
                        m_context.GeometryShader.Set(null);
                        m_lastGS = null;
                    }
                }

                // With a zero vertex count or stride, the call returns without drawing when any of
                // V2CI, TV2, V3NCI, V3CI, Hairline, V3NV or V3V is set. When none of them is set,
                // for example with only V2V, execution continues to buffer preparation.
                if (0 == drawData11.VertexCount || 0 == drawData11.VertexStride)
                {
                    if (!(null == drawData11.V2CI && null == drawData11.TV2 && null == drawData11.V3NCI && null == drawData11.V3CI 
                        && null == drawData11.Hairline && null == drawData11.V3NV) || null != drawData11.V3V)
                    {
                        if (bSwapTextureBack)
                        textureToRender_ = null;
                        m_textureToRender = null;
                        return;
                    }
                }

                // A textured draw stops here when V3V, V3NCI, Hairline or V3NV is set, or when
                // V2CI is set without instances. For example, a non-instanced textured V2CI draw
                // returns here, while the same draw with instances continues.
                if (bTextureSupport)
                {
                    if (!((0 != drawData11.InstanceCount || null == drawData11.V2CI) && null == drawData11.V3NCI && null == drawData11.Hairline
                        && null == drawData11.V3NV) || null != drawData11.V3V)
                    {
                        if (bSwapTextureBack)
                            textureToRender_ = null;
                        m_textureToRender = null;

                        // The texture size fields in the cached per-object data are cleared
                        // without an upload; the finally block clears them again.
                        m_lastConstantBufferPerObjectData.TextureWidth = 0;
                        m_lastConstantBufferPerObjectData.TextureHeight = 0;
                        return;
                    }
                }

                // PrepareVertexAndIndexBuffersAndRenderDrawData reports through its out argument
                // whether the line is double buffered, and DrawDrawData needs that value; a false
                // result ends the call without drawing.
                if (!PrepareVertexAndIndexBuffersAndRenderDrawData(drawData11, out bool doubleBufferedLine))
                {
                    return;
                }

                DrawDrawData(drawData11, doubleBufferedLine);
            }
            catch (System.Exception ex)
            {
                // On any exception the vertex data is marked dirty and the vertex buffer is
                // disposed and cleared, so the next call rebuilds it. The error goes only to debug
                // output and is not rethrown.
                drawData.MarkVertexDataDirty();
                drawData11.VertexBuffer.DisposeNullSafe();
                drawData11.VertexBuffer = null;

                System.Diagnostics
                    .Debug
                    .WriteLine("{0} DrawWithDrawData()WritePixels failed:\n{1}\n{2}",
                            DateTime.Now.ToString()
                            , ex.Message
                            , ex.StackTrace);
            }
            finally
            {
                // Texture slots 0 and 7, vertex shader slot 0 and sampler 0 are unbound so no view
                // stays attached after a textured draw, even one that threw or returned early. The
                // cached sampler is also forgotten, which forces a rebind next time.
                if (bTextureSupport) // trim off our positional texture resource
                {
                    m_context.VertexShader.SetShaderResource(0, null);
                    m_context.PixelShader.SetSampler(0, null);
                    m_lastSamplerState = null;
                    m_context.PixelShader.SetShaderResource(0, null);
                    m_context.PixelShader.SetShaderResource(7, null); // used for data point palette based color 
                    m_lastConstantBufferPerObjectData.TextureWidth = 0;
                    m_lastConstantBufferPerObjectData.TextureHeight = 0;
                }

                // Both references are dropped, so a pending m_textureToRender is used by one draw
                // only.
                if (bSwapTextureBack)
                { // Release the extra reference
                    textureToRender_ = null;
                    m_textureToRender = null;
                }
            }

            // These resets run only when the try block completes or the catch block runs; the
            // early returns inside the try skip them.
            m_bufferPerObject3D.TextureAlpha = 1.0f; // reset after alpha use, texture used most always
            m_bufferPerObject3D.DiffuseColor = new RawColor4(1.0f, 1.0f, 1.0f, 1.0f); // reset after hairline use
        }
        #endregion
    }
}

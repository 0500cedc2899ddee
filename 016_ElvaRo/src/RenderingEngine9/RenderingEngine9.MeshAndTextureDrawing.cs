/*
 * Draws meshes and textured screen quads on a Direct3D 9 device through SharpDX. Mesh drawing
 * walks linked chains of EngineMesh parts through Next, creates each part's texture on first use,
 * and draws opaque parts first while collecting transparent parts in a list drawn afterwards.
 * Texture drawing looks up a TextureUV by integer ID in m_TextureUVContainer and emits a
 * four-vertex triangle strip; palette textures go through the current effect with a one-row
 * palette texture rebuilt from the palette entries. DrawMapTexture copies a rectangle of a
 * texture's surface onto the render target when the sizes match.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using SharpDX;
using SharpDX.Direct3D9;
using Cull = ElvaRo.RenderingDefinitions.Cull;
using RenderState = ElvaRo.RenderingDefinitions.RenderState;
using ShadeMode = ElvaRo.RenderingDefinitions.ShadeMode;
using TextureFilter = SharpDX.Direct3D9.TextureFilter;

namespace ElvaRo.RenderingEngine9
{
    partial class RenderingEngine9 : RenderingEngineBase
    {
        #region Overrides

        /// <summary>
        /// Accepts either an EngineMesh chain or a single DrawData3DDirectX; any other type, or
        /// null, draws nothing. NormalizeNormals is switched on for the draw and off again before
        /// returning.
        /// </summary>
        public override void DrawMesh(object m)
        {
            if(m == null)
                return;
            if(m is EngineMesh)
            {
                // Parts found to be transparent are held here and drawn only after every opaque
                // part in the chain, so opaque geometry is already in place when they are drawn.
                List<EngineMesh> blendedParts = new List<EngineMesh>();
                EngineMesh em = m as EngineMesh;
                m_dxDevice.SetRenderState(SharpDX.Direct3D9.RenderState.NormalizeNormals, true);
                while(em != null)
                {
                    SetMaterial(em.Material.material);
                    DrawData3DDirectX ddd = em.DrawData as DrawData3DDirectX;
                    // A negative TextureID marks a texture that is not created yet; the new ID is
                    // stored on the draw data, so later calls reuse it instead of creating it
                    // again.
                    if(em.Material.texture != null && ddd.TextureID < 0)
                        ddd.TextureID = CreateTexture(em.Material.texture, 255);
                    SetTexture(0, ddd.TextureID);
                    bool blended = false;
                    if(ddd != null &&
                        ddd.PrimitiveVerticesWithNormals != null &&
                        ddd.PrimitiveVerticesWithNormals.Length > 0)
                    {
                        // Transparency is judged from the first vertex's color shifted right by 24
                        // and from the material's diffuse alpha; no other vertex is inspected.
                        if(ddd.PrimitiveVerticesWithNormals[0].Color >> 24 < 255 ||
                            em.Material.material.m_diffuseColor.A < 255)
                        {
                            blended = true;
                            blendedParts.Add(em);
                        }
                    }
                    if(!blended)
                        DrawWith3DDrawData(em.DrawData);
                    em = em.Next;
                }
                // Second pass over the deferred transparent parts, reusing the texture IDs
                // assigned in the first loop.
                foreach(EngineMesh tem in blendedParts)
                {
                    SetMaterial(tem.Material.material);
                    DrawData3DDirectX ddd = tem.DrawData as DrawData3DDirectX;
                    SetTexture(0, ddd.TextureID);
                    DrawWithDrawData(tem.DrawData);
                }
                m_dxDevice.SetRenderState(SharpDX.Direct3D9.RenderState.NormalizeNormals, false);
                // Stage 0 is set to ID -1, the same value used above to mark a draw data with no
                // texture yet.
                SetTexture(0, -1);
                return;
            }
            // A bare draw data is drawn on its own, with no material or texture change.
            DrawData3DDirectX d = m as DrawData3DDirectX;
            if(d != null)
            {
                m_dxDevice.SetRenderState(SharpDX.Direct3D9.RenderState.NormalizeNormals, true);
                DrawWith3DDrawData(d);
                m_dxDevice.SetRenderState(SharpDX.Direct3D9.RenderState.NormalizeNormals, false);
            }
        }

        /// <summary>
        /// Draws an optional filled pass and then an optional wireframe pass over two separate part
        /// chains. Every drawn part's material gets HighlightColor as its emissive color, and when
        /// an effect is active each draw is wrapped in its own commit, begin, pass and end calls.
        /// The method finishes by setting cull, shade, fill, Z and lighting states to fixed values
        /// rather than the ones in place before the call.
        /// </summary>
        public override void DrawEngineMesh(EngineMesh meshFill, EngineMesh meshWireframe, bool drawFill,
                                                    bool drawWireframe, Cull cull, ShadeMode shadeMode, ColorRD HighlightColor)
        {

            // Set when any fill part is transparent; the wireframe pass reads it to decide culling
            // and depth testing.
            bool blended = false;

            m_dxDevice.SetRenderState(SharpDX.Direct3D9.RenderState.NormalizeNormals, true);
            SetRenderState(RenderState.ZEnable, true);
            if(drawFill)
            {
                // Flat mode turns off lighting and specular; any other mode uses Gouraud shading
                // with both on.
                if(shadeMode == ShadeMode.Flat)
                {

                    SetRenderState(RenderState.SpecularEnable, false);
                    SetRenderState(RenderState.ShadeMode, SharpDX.Direct3D9.ShadeMode.Flat);
                    SetRenderState(RenderState.Lighting, false);
                }
                else
                {
                    SetRenderState(RenderState.SpecularEnable, true);
                    SetRenderState(RenderState.ShadeMode, SharpDX.Direct3D9.ShadeMode.Gouraud);
                    SetRenderState(RenderState.Lighting, true);
                }
                //first render non-transparent parts
                List<EngineMesh> blendedParts = new List<EngineMesh>();
                EngineMesh em = meshFill;
                // One cull mode applies to the whole fill pass, transparent parts included.
                this.SetRenderState(RenderState.CullMode, cull);
                while(em != null)
                {
                    DrawData3DDirectX ddd = em.DrawData as DrawData3DDirectX;
                    if(em.Material.texture != null && ddd.TextureID < 0)
                        ddd.TextureID = CreateTexture(em.Material.texture, 255);

                    // Here deferral depends on HasTransparentColors rather than the vertex and
                    // diffuse alpha test used in DrawMesh.
                    if(em.HasTransparentColors)
                    {
                        blended = true;
                        blendedParts.Add(em);
                    }
                    else
                    {
                        // Writing into the part's material changes the stored value, so the
                        // highlight stays on the material after this call returns.
                        em.Material.material.m_emissiveColor = HighlightColor;
                        SetMaterial(em.Material.material);
                        SetTexture(0, ddd.TextureID);
                        // Each opaque part gets its own begin, pass and end cycle when an effect
                        // is set, after pending changes are committed.
                        if(m_currentEffect != null)
                        {
                            CurrentEffectCommitChanges();
                            CurrentEffectBegin();
                            CurrentEffectBeginPass(0);
                        }
                        DrawWith3DDrawData(em.DrawData);
                        if(m_currentEffect != null)
                        {
                            CurrentEffectEndPass();
                            CurrentEffectEnd();
                        }
                    }
                    em = em.Next;
                }
                // Transparent parts are drawn after all opaque ones, with the same highlight and
                // effect handling.
                foreach(EngineMesh tem in blendedParts)
                {
                    tem.Material.material.m_emissiveColor = HighlightColor;
                    SetMaterial(tem.Material.material);
                    DrawData3DDirectX ddd = tem.DrawData as DrawData3DDirectX;
                    SetTexture(0, ddd.TextureID);
                    if(m_currentEffect != null)
                    {
                        CurrentEffectCommitChanges();
                        CurrentEffectBegin();
                        CurrentEffectBeginPass(0);
                    }
                    DrawWith3DDrawData(ddd);
                    if(m_currentEffect != null)
                    {
                        CurrentEffectEndPass();
                        CurrentEffectEnd();
                    }
                }
                SetTexture(0, -1);
            }
            if(drawWireframe)
            {
                // Fill mode is set on the device directly; it is put back to solid at the end of
                // the method.
                m_dxDevice.SetRenderState(SharpDX.Direct3D9.RenderState.FillMode, SharpDX.Direct3D9.FillMode.Wireframe);
                // Cases: wireframe only gives no culling with Z on; fill with transparent parts
                // gives no culling with Z off, so wires show through; opaque fill keeps the
                // caller's cull mode and the Z state enabled earlier.
                if(!drawFill | blended)
                {
                    this.SetRenderState(RenderState.CullMode, Cull.None);
                    SetRenderState(RenderState.ZEnable, !blended);
                }
                else
                {
                    this.SetRenderState(RenderState.CullMode, cull);
                }
                // Wires are drawn unlit, whatever shade mode the fill pass used.
                SetRenderState(RenderState.Lighting, false);
                EngineMesh em = meshWireframe;
                while(em != null)
                {
                    // Each wire part is drawn with its own texture ID.
                    DrawData3DDirectX ddd = em.DrawData as DrawData3DDirectX;
                    em.Material.material.m_emissiveColor = HighlightColor;
                    SetMaterial(em.Material.material);
                    // No texture is created in this loop; a wire part uses whatever TextureID its
                    // draw data already holds.
                    SetTexture(0, ddd.TextureID);

                    DrawWith3DDrawData(em.DrawData);
                    em = em.Next;
                }
            }

            // Closing states are fixed values: clockwise culling, Gouraud, solid fill, Z off and
            // lighting on.
            SetRenderState(RenderState.CullMode, SharpDX.Direct3D9.Cull.Clockwise);
            m_dxDevice.SetRenderState(SharpDX.Direct3D9.RenderState.ShadeMode, SharpDX.Direct3D9.ShadeMode.Gouraud);
            m_dxDevice.SetRenderState(SharpDX.Direct3D9.RenderState.FillMode, SharpDX.Direct3D9.FillMode.Solid);
            SetRenderState(RenderState.ZEnable, false);
            SetRenderState(RenderState.Lighting, true);
        }

        /// <summary>
        /// Resolves the ID through the container; a missing item or one that is not a TextureUV
        /// becomes null, which the private overload ignores.
        /// </summary>
        public override void DrawTexture(int tex, int left, int top, int width, int height)
        {
            TextureUV tuv = m_TextureUVContainer.GetItem(tex) as TextureUV;
            DrawTexture(tuv, left, top, width, height);
        }

        /// <summary>
        /// Draws given texture 
        /// </summary>
        /// <param name="texture">Texture object.</param>
        /// <param name="left">x position of upper left corner</param>
        /// <param name="top">y position of upper left corner.</param>
        /// <param name="width">Width of the drawn area.</param>
        /// <param name="height">Height of the drawn area.</param>
        private void DrawTexture(TextureUV texture, int left, int top, int width, int height)
        {
            // Returns without drawing when there is nothing to bind or no device.
            if(texture == null || texture.m_texture == null || m_dxDevice == null)
                return;
            float texU = texture.m_fU;
            float texV = texture.m_fV;
            float paletteXOffset = 0;
            float paletteYOffset = 0;
            // When the stored U extent is not 1, the quad's start coordinate becomes texU / (width
            // + 1); for texU 0.5 and width 99 that is 0.005, and U runs from 0.005 to 0.5. V is
            // derived the same way from height.
            if(texU != 1.0f)
                paletteXOffset = texU / (float)(width + 1);
            if(texV != 1.0f)
                paletteYOffset = texV / (float)(height + 1);

            // Palette textures are drawn through the current effect with the palette and the base
            // texture bound as effect textures, using untransformed Position vertices; the other
            // path uses pre-transformed screen vertices.
            if(texture.Palette != null)
            {
                SetPaletteFromTexture(texture);
                CurrentEffectSetTexture("PaletteColorTexture", m_paletteTexture);
                CurrentEffectSetTexture("BasicTexture", texture.m_texture);
                CurrentEffectCommitChanges();
                CurrentEffectBeginPass(0);
                PositionTextured[] QuadVertices = new PositionTextured[4];
                // Vertices 0 to 3 are top-left, top-right, bottom-left and bottom-right, the order
                // a triangle strip needs to make two triangles covering the rectangle.
                QuadVertices[0] = new PositionTextured(left, top, 0.0f, paletteXOffset, paletteYOffset);
                QuadVertices[2] = new PositionTextured(left, top + height, 0.0f, paletteXOffset, texV);
                QuadVertices[1] = new PositionTextured(left + width, top, 0.0f, texU, paletteYOffset);
                QuadVertices[3] = new PositionTextured(left + width, top + height, 0.0f, texU, texV);
                m_dxDevice.VertexFormat = SharpDX.Direct3D9.VertexFormat.Position | SharpDX.Direct3D9.VertexFormat.Texture1;
                m_dxDevice.DrawUserPrimitives(SharpDX.Direct3D9.PrimitiveType.TriangleStrip, 2, QuadVertices);
                CurrentEffectEndPass();

                return;
            }
            // Non-palette path binds the texture to stage 0 directly and unbinds it after drawing.
            m_dxDevice.SetTexture(0, texture.m_texture);
            TransformedColoredTextured[] quad = new TransformedColoredTextured[4];
            int color = ColorRD.White.ToArgb();
            // Pre-transformed vertices with z 0 and rhw 1 are placed at the given pixel positions,
            // each with a white vertex color.
            quad[0] = new TransformedColoredTextured(left, top, 0f, 1f, color, paletteXOffset, paletteYOffset);
            quad[2] = new TransformedColoredTextured(left, top + height, 0f, 1f, color, paletteXOffset, texV);
            quad[1] = new TransformedColoredTextured(left + width, top, 0, 1f, color, texU, paletteYOffset);
            quad[3] = new TransformedColoredTextured(left + width, top + height, 0, 1f, color, texU, texV);

            m_dxDevice.VertexFormat = SharpDX.Direct3D9.VertexFormat.PositionRhw | SharpDX.Direct3D9.VertexFormat.Diffuse | SharpDX.Direct3D9.VertexFormat.Texture1;
            m_dxDevice.DrawUserPrimitives(SharpDX.Direct3D9.PrimitiveType.TriangleStrip, 2, quad);
            m_dxDevice.SetTexture(0, null);
        }

        /// <summary>
        /// Keeps a width by 1 A8R8G8B8 texture with one texel per palette entry. The texture is
        /// recreated only when none exists or the palette length changed; otherwise it is reused
        /// and its texels are rewritten on every call. A WPF control gets a dynamic texture in the
        /// default pool, any other gets a managed one.
        /// </summary>
        private void SetPaletteFromTexture(TextureUV texture)
        {
            int width = texture.Palette.Length;
            if(m_paletteTexture == null || m_iPaletteTextureWidth != width)
            {
                DisposeItem(ref m_paletteTexture);
                m_iPaletteTextureWidth = width;
                if(m_bIsWPFControl)
                {
                    m_paletteTexture = new Texture(m_dxDevice, width, 1, 0, SharpDX.Direct3D9.Usage.Dynamic, SharpDX.Direct3D9.Format.A8R8G8B8, Pool.Default);
                }
                else
                {
                    m_paletteTexture = new Texture(m_dxDevice, width, 1, 0, SharpDX.Direct3D9.Usage.None, SharpDX.Direct3D9.Format.A8R8G8B8, Pool.Managed);
                }
            }
            // Four bytes per entry, entry i at offset i * 4; a 256-entry palette fills 1024 bytes.
            byte[] data = new byte[width * 4];
            for(int i = 0; i < width; i++)
            {
                ColorRD c = ColorRD.FromArgb(texture.Palette[i]);
                c.WriteToByteArray(data, i * 4);
            }
            SetTextureBytes(m_paletteTexture, data, width, 1, null);

        }


        /// <summary>
        /// Draws given texture 
        /// </summary>
        /// <param name="texture">Texture ID.</param>
        /// <param name="left">x position of upper left corner</param>
        /// <param name="top">y position of upper left corner.</param>
        /// <param name="width">Width of the drawn area.</param>
        /// <param name="height">Height of the drawn area.</param>
        /// <param name="mirrorX">Mirrors texture by x axis</param>
        /// <param name="mirrorY">Mirrors texture by y axis</param>
        public override void DrawTexture(int tex, int left, int top, int width, int height, bool mirrorX, bool mirrorY)
        {
            TextureUV texture = m_TextureUVContainer.GetItem(tex) as TextureUV;
            if(texture == null || texture.m_texture == null || m_dxDevice == null)
                return;
            m_dxDevice.SetTexture(0, texture.m_texture);
            int color = ColorRD.White.ToArgb();
            int vertexCount = 4;
            // Passed as the primitive count: a four-vertex strip holds two triangles.
            const int baseQuadVertexCount = 2;
            TransformedColoredTextured[] quad = new TransformedColoredTextured[vertexCount];
            float texLeft = 0.0f;
            float texRight = 1.0f;
            float texTop = 0.0f;
            float texBottom = 1.0f;
            if(mirrorX)
            {
                float tmp = texRight;
                texRight = texLeft;
                texLeft = tmp;
            }
            if(mirrorY)
            {
                float tmp = texTop;
                texTop = texBottom;
                texBottom = tmp;
            }
            quad[0] = new TransformedColoredTextured(left, top, 0f, 1f, color, texLeft, texTop);
            quad[2] = new TransformedColoredTextured(left, top + height, 0f, 1f, color, texLeft, texBottom);
            quad[1] = new TransformedColoredTextured(left + width, top, 0f, 1f, color, texRight, texTop);
            quad[3] = new TransformedColoredTextured(left + width, top + height, 0f, 1f, color, texRight, texBottom);

            m_dxDevice.VertexFormat = SharpDX.Direct3D9.VertexFormat.PositionRhw | SharpDX.Direct3D9.VertexFormat.Diffuse | SharpDX.Direct3D9.VertexFormat.Texture1;
            m_dxDevice.DrawUserPrimitives(SharpDX.Direct3D9.PrimitiveType.TriangleStrip, baseQuadVertexCount, quad);
            m_dxDevice.SetTexture(0, null);
        }

        public override void DrawVolume(VolumeData inputData, bool backFaceRerender)
        {
        }


        /// <summary>
        /// Returns false when the ID holds no TextureUV or the source surface size differs from
        /// width by height; otherwise copies rectCopy and returns true.
        /// </summary>
        public override bool DrawMapTexture(int texture, int left, int top, int width, int height,
                                                            ref RectangleRD rectCopy)
        {
            TextureUV textureObj = m_TextureUVContainer.GetItem(texture) as TextureUV;
            if(textureObj == null)
                return false;
            // The TextureUV is refreshed before its surface is read.
            textureObj.UpdateFromObject();
            Surface surf = textureObj.m_surface;
            // Without a stored surface, level 0 of the texture is used and kept in
            // m_surfaceFromTexture.
            if(surf == null)
                surf = textureObj.m_surfaceFromTexture = textureObj.m_texture.GetSurfaceLevel(0);
            SurfaceDescription surfDesc = surf.Description;
            if(surfDesc.Width == width && surfDesc.Height == height)
            {
                int copyTarget = GetRenderTarget();
                Surface copyTargetSurface = (m_TextureUVContainer.GetItem(copyTarget) as TextureUV).m_surface;
                // rectCopy is truncated to integers, and the same rectangle is used as source and
                // destination, so the region lands at the same position on the render target with
                // no filtering.
                SharpDX.Mathematics.Interop.RawRectangle sourceRectangle = new SharpDX.Mathematics.Interop.RawRectangle((int)rectCopy.Left, (int)rectCopy.Top, (int)rectCopy.Right, (int)rectCopy.Bottom);
                m_dxDevice.StretchRectangle(surf, sourceRectangle, copyTargetSurface, sourceRectangle, TextureFilter.None);
                // Unless an auxiliary or save surface is in use, the container item for the render
                // target ID is disposed after the copy, provided the ID is not negative.
                if(!(m_bUseAuxSurface || m_bUseSaveSurface) && copyTarget >= 0)
                    m_TextureUVContainer.DisposeItem(copyTarget);
                return true;
            }
            return false;
        }
        #endregion

    }
}

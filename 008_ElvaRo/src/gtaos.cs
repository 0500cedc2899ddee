/*
 * Draws mesh lists and textured screen quads through the Direct3D9 device in fcvze, as one part of
 * a partial rendering engine class. The mesh paths walk linked lists of gtaoa items through sclna.
 * They draw opaque items at once and collect transparent ones into a list that is drawn afterward,
 * and they save and restore sampler address modes and render states around the pass. RenderMeshes
 * passes each surface item to RenderMeshFaces, which can draw a second face set with the opposite
 * cull, and both of them draw through RenderMeshWithEffect. The quad methods build four vertices
 * drawn as a two-triangle strip; a palette-backed texture first goes through UpdatePaletteTexture
 * and an effect pass. The public overrides xwzcu and xwzde run their work inside an ilmol scope.
 */
using System.Collections.Generic;

using SharpDX.Direct3D9;
using SharpDX.Mathematics.Interop;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
// ReSharper disable UnusedMember.Local
// ReSharper disable InconsistentNaming

internal partial class gtaos : RenderingEngineBase {

    /// <summary>
    /// Accepts either the head of a gtaoa list or a single gtaoo. For a null argument, or an object
    /// of any other type, it draws nothing.
    /// </summary>
    private void RenderPrimitives(object primitives) {
        if(primitives == null) {
            return;
        }
        gtaoo mesh;
        if(primitives is gtaoa firstItem) {
            List<gtaoa> transparentItems = new List<gtaoa>();

            gtaoa item = firstItem;
            fcvze.SetRenderState(RenderState.NormalizeNormals, true);

            // The current address modes of stage 0 are read before the loop, so they can be put
            // back at the end if any textured item switched them to Wrap.
            TextureAddress oldAddressU = xwyuw(0, SamplerState.AddressU);
            TextureAddress oldAddressV = xwyuw(0, SamplerState.AddressV);
            bool addressChanged = false;

            while(item != null) {
                xwzih(item.sclmt.iljyg);
                gtaoo itemMesh = item.sclmz as gtaoo;

                // A negative apfkh marks a mesh whose value from xwzbp has not been fetched yet.
                // The result is cached on the mesh, so later passes skip the call.
                if(item.sclmt.iljyi != null && itemMesh.apfkh < 0)
                    itemMesh.apfkh = xwzbp(item.sclmt.iljyi, 255);

                xwzis(0, itemMesh.apfkh);

                bool isTransparent = false;
                // The high byte of the first vertex's reouo is compared as an alpha value. For
                // example, 0x80FFFFFF shifts to 0x80 = 128, which is below 255, so the item is
                // transparent. A material color with A below 255 also counts as transparent, and
                // only vertex 0 is checked.
                if(itemMesh != null && itemMesh.apfkk != null && itemMesh.apfkk.Length > 0 &&
                    ((uint)(itemMesh.apfkk[0].reouo >> 24) < 255u || item.sclmt.iljyg.cwyhl.A < 255)) {
                    isTransparent = true;
                }
                if(isTransparent)
                    transparentItems.Add(item);
                else {
                    // Wrap addressing is applied only to items whose apfkh is non-negative. The
                    // flag records that the saved modes must be restored.
                    if(0 <= itemMesh.apfkh) {
                        addressChanged = true;
                        xwyux(0, SamplerState.AddressU, TextureAddress.Wrap);
                        xwyux(0, SamplerState.AddressV, TextureAddress.Wrap);
                    }
                    xwzdj(item.sclmz);
                }
                item = item.sclna;
            }

            // Transparent items are drawn after every opaque item, in list order, and through
            // xwzdk instead of xwzdj.
            foreach(gtaoa transparentItem in transparentItems) {
                xwzih(transparentItem.sclmt.iljyg);
                gtaoo itemMesh = transparentItem.sclmz as gtaoo;

                xwzis(0, itemMesh.apfkh);
                if(0 <= itemMesh.apfkh) {
                    addressChanged = true;
                    xwyux(0, SamplerState.AddressU, TextureAddress.Wrap);
                    xwyux(0, SamplerState.AddressV, TextureAddress.Wrap);
                }
                xwzdk(transparentItem.sclmz);
            }

            // Resets the per-item state: normal normalization goes off, xwzis gets -1, and the
            // saved address modes return only if they were changed.
            fcvze.SetRenderState(RenderState.NormalizeNormals, false);
            xwzis(0, -1);
            if(addressChanged) {
                xwyux(0, SamplerState.AddressU, oldAddressU);
                xwyux(0, SamplerState.AddressV, oldAddressV);
            }
        }
        else if((mesh = primitives as gtaoo) != null) {
            fcvze.SetRenderState(RenderState.NormalizeNormals, true);
            xwzdj(mesh);
            fcvze.SetRenderState(RenderState.NormalizeNormals, false);
        }
    }


    /// <summary>
    /// Draws one item's mesh. When the material flag iljyk is set and the mesh carries alternate
    /// arrays, it also draws those alternates as a second pass with the opposite cull.
    /// </summary>
    private void RenderMeshFaces(gtaoa item, bool reverseCulling, gtarb cullMode) {
        gtaoo mesh = item.sclmz as gtaoo;
        if(mesh == null)
            return;

        gtapf[] vertices = mesh.apfkk;
        gtaph[] indices = mesh.apfko;

        // Needs iljyk and at least one of apfkl or apfkp. If only one is set, the other array is
        // swapped in as null for the second pass.
        bool hasBackFaces = item.sclmt.iljyk && (mesh.apfkl != null || mesh.apfkp != null);
        try {
            if(item.sclnd) {
                // Alpha test with reference 5 and Greater keeps only pixels whose alpha is above
                // 5, so nearly transparent texels are discarded.
                fcvze.SetRenderState(RenderState.AlphaTestEnable, true);
                fcvze.SetRenderState(RenderState.AlphaRef, 5);
                fcvze.SetRenderState(RenderState.AlphaFunc, Compare.Greater);
            }

            if(hasBackFaces)
                xwzim(gtaqz.kexvw, reverseCulling ? gtarb.dlhnl : gtarb.dlhnk);

            RenderMeshWithEffect(mesh);
            if(hasBackFaces) {
                // The alternate arrays are written straight into the mesh fields, because
                // RenderMeshWithEffect draws whatever the mesh currently holds.
                mesh.apfkk = mesh.apfkl;
                mesh.apfko = mesh.apfkp;

                xwzim(gtaqz.kexvw, reverseCulling ? gtarb.dlhnk : gtarb.dlhnl);
                RenderMeshWithEffect(mesh);
            }
        }
        finally {
            // Always puts back the original arrays, the caller's cull mode and the alpha test,
            // even if a draw throws. Without this the mesh would keep the alternate geometry.
            mesh.apfkk = vertices;
            mesh.apfko = indices;
            if(hasBackFaces)
                xwzim(gtaqz.kexvw, cullMode);

            if(item.sclnd) {
                fcvze.SetRenderState(RenderState.AlphaTestEnable, false);
            }
        }
    }

    /// <summary>
    /// Without an effect in fcvxz the mesh is drawn directly. Otherwise the draw is wrapped as
    /// xwzbs, xwzbq, xwzbr(0), then xwzbu and xwzbt, and the nested finally blocks undo these calls
    /// in reverse order even when drawing fails.
    /// </summary>
    private void RenderMeshWithEffect(gtaoo mesh) {
        if(fcvxz == null)
            xwzdj(mesh);
        else {
            xwzbs();
            xwzbq();
            try {
                xwzbr(0);
                try {
                    xwzdj(mesh);
                }
                finally {
                    xwzbu();
                }
            }
            finally {
                xwzbt();
            }
        }
    }

    public override void xwzcu(gtaoa meshes, gtaoa wireframeMeshes, bool drawSurface, bool drawWireframe, gtarb cullMode, gtara shading, ColorRD ambientColor) {
        // The ilmol scope is disposed when RenderMeshes returns or throws.
        using(ilmol renderScope = new ilmol(this))
            RenderMeshes(meshes, wireframeMeshes, drawSurface, drawWireframe, cullMode, shading, ambientColor);
    }

    /// <summary>
    /// Draws the surface list, then an optional wireframe overlay. It resets cull, shade mode, fill
    /// mode, kexvo and kexxc to fixed values at the end, not to the values they had before.
    /// </summary>
    private void RenderMeshes(gtaoa meshes, gtaoa wireframeMeshes, bool drawSurface, bool drawWireframe, gtarb cullMode, gtara shading, ColorRD ambientColor) {
        bool hasTransparent = false;

        fcvze.SetRenderState(RenderState.NormalizeNormals, true);
        TextureAddress oldAddressU = xwyuw(0, SamplerState.AddressU);
        TextureAddress oldAddressV = xwyuw(0, SamplerState.AddressV);
        bool addressChanged = false;

        xwzim(gtaqz.kexvo, true);
        if(drawSurface) {
            // The gtara.fobke shading selects flat shading and turns kexwd and kexxc off. Any
            // other value uses Gouraud shading with both turned on.
            if(shading == gtara.fobke) {
                xwzim(gtaqz.kexwd, false);
                xwzim(gtaqz.kexvq, ShadeMode.Flat);
                xwzim(gtaqz.kexxc, false);
            }
            else {
                xwzim(gtaqz.kexwd, true);
                xwzim(gtaqz.kexvq, ShadeMode.Gouraud);
                xwzim(gtaqz.kexxc, true);
            }

            List<gtaoa> transparentItems = new List<gtaoa>();
            gtaoa item = meshes;
            xwzim(gtaqz.kexvw, cullMode);
                {
                    while(item != null) {
                        gtaoo itemMesh = item.sclmz as gtaoo;

                        // Reads itemMesh without a null check, so each surface item is expected to
                        // hold a gtaoo.
                        if(item.sclmt.iljyi != null && itemMesh.apfkh < 0)
                            itemMesh.apfkh = xwzbp(item.sclmt.iljyi, 255);

                        // Here transparency comes from the item's sclnc flag, not from vertex
                        // alpha as in RenderPrimitives.
                        if(item.sclnc) {
                            hasTransparent = true;
                            transparentItems.Add(item);
                        }
                        else {
                            // Writes ambientColor into the shared material before binding it, so
                            // the material keeps this color after the call returns.
                            item.sclmt.iljyg.cwyhm = ambientColor;
                            xwzih(item.sclmt.iljyg);
                            xwzis(0, itemMesh.apfkh);
                            if(0 <= itemMesh.apfkh) {
                                addressChanged = true;
                                xwyux(0, SamplerState.AddressU, TextureAddress.Wrap);
                                xwyux(0, SamplerState.AddressV, TextureAddress.Wrap);
                            }
                            // The reverse-culling choice is taken from the head item's sclnb and
                            // applied to every item in the list.
                            RenderMeshFaces(item, meshes.sclnb, cullMode);
                        }
                        item = item.sclna;
                    }

                    foreach(gtaoa transparentItem in transparentItems) {
                        transparentItem.sclmt.iljyg.cwyhm = ambientColor;
                        xwzih(transparentItem.sclmt.iljyg);
                        gtaoo itemMesh = transparentItem.sclmz as gtaoo;

                        xwzis(0, itemMesh.apfkh);
                        if(0 <= itemMesh.apfkh) {
                            addressChanged = true;
                            xwyux(0, SamplerState.AddressU, TextureAddress.Wrap);
                            xwyux(0, SamplerState.AddressV, TextureAddress.Wrap);
                        }
                        RenderMeshFaces(transparentItem, meshes.sclnb, cullMode);
                    }
                    xwzis(0, -1);
                    if(addressChanged) {
                        xwyux(0, SamplerState.AddressU, oldAddressU);
                        xwyux(0, SamplerState.AddressV, oldAddressV);
                    }
                }
            // Alpha test is switched off once after the whole surface pass, whatever
            // RenderMeshFaces left set.
            fcvze.SetRenderState(RenderState.AlphaTestEnable, false);
        }

        if(drawWireframe) {
            fcvze.SetRenderState(RenderState.FillMode, FillMode.Wireframe);
            // With no surface drawn, or with transparent items present, the wireframe uses dlhnm
            // cull, and kexvo is turned off only when transparent items exist. Otherwise the
            // wireframe uses the same cull as the surface.
            if(!drawSurface || hasTransparent) {
                xwzim(gtaqz.kexvw, gtarb.dlhnm);
                xwzim(gtaqz.kexvo, !hasTransparent);
            }
            else {
                xwzim(gtaqz.kexvw, cullMode);
            }
            xwzim(gtaqz.kexxc, false);
            gtaoa wireframeItem = wireframeMeshes;
            while(wireframeItem != null) {
                wireframeItem.sclmt.iljyg.cwyhm = ambientColor;
                xwzih(wireframeItem.sclmt.iljyg);
                // Wireframe items are always drawn with -1 passed to xwzis, whatever the mesh's
                // apfkh holds.
                xwzis(0, -1);
                xwzdj(wireframeItem.sclmz);
                wireframeItem = wireframeItem.sclna;
            }
        }

        xwzim(gtaqz.kexvw, Cull.None);
        fcvze.SetRenderState(RenderState.ShadeMode, ShadeMode.Gouraud);
        fcvze.SetRenderState(RenderState.FillMode, FillMode.Solid);
        xwzim(gtaqz.kexvo, false);
        xwzim(gtaqz.kexxc, true);
    }



    /// <summary>
    /// Looks up the texture by id through fcvvv.dujux. The draw is skipped when the lookup yields
    /// no gtapa.
    /// </summary>
    public override void xwzdh(int textureId, int x, int y, int width, int height) {
        gtapa texture = fcvvv.dujux(textureId) as gtapa;
        DrawTexture(texture, x, y, width, height);
    }

    private void DrawTexture(gtapa texture, int x, int y, int width, int height) {
        if(texture == null || texture.krveq == null || fcvze == null)
            return;

        float maxU = texture.krvej;
        float maxV = texture.krvek;
        float minU = 0f;
        float minV = 0f;

        // When maxU is not 1 the minimum is moved inward. For example, maxU 0.5 and width 63 give
        // minU = 0.5 / 64 ≈ 0.0078. The V bound uses height the same way.
        if(maxU != 1f)
            minU = maxU / (width + 1);

        if(maxV != 1f)
            minV = maxV / (height + 1);

        // A negative width is turned into a positive one with x moved left. For example, x 100 and
        // width -10 become x 90 and width 10, and the U bounds go by ref to gtaoj.euyjw.
        if(width < 0) {
            width = -width;
            x -= width;
            gtaoj.euyjw(ref minU, ref maxU);
        }

        if(height < 0) {
            height = -height;
            y -= height;
            gtaoj.euyjw(ref minV, ref maxV);
        }

        // A texture with a krven array is drawn through the palette path: the palette texture is
        // refreshed, both textures are handed to xwyva, and the quad is drawn inside an effect
        // pass.
        if(texture.krven != null) {
            UpdatePaletteTexture(texture);
            xwyva(gtbbp.ljpln(56894), fcvzy);
            xwyva(gtbbp.ljpln(56839), texture.krveq);

            xwzbs();
            xwzbr(0);

            gtapl[] vertices = new gtapl[4];
            // The strip order is top-left, top-right, bottom-left, bottom-right, which with
            // vertices.Length - 2 = 2 primitives covers the rectangle with two triangles.
            vertices[0] = new gtapl(x, y, 0, minU, minV);
            vertices[2] = new gtapl(x, y + height, 0, minU, maxV);

            vertices[1] = new gtapl(x + width, y, 0, maxU, minV);
            vertices[3] = new gtapl(x + width, y + height, 0, maxU, maxV);

            fcvze.VertexFormat = VertexFormat.Position | VertexFormat.Texture1;
            fcvze.DrawUserPrimitives(PrimitiveType.TriangleStrip, vertices.Length - 2, vertices);

            xwzbu();
        }
        else {
            fcvze.SetTexture(0, texture.krveq);

            gtapo[] vertices = new gtapo[4];
            int color = ColorRD.White.ivhfw();
            vertices[0] = new gtapo(x, y, 0, 1, color, minU, minV);
            vertices[2] = new gtapo(x, y + height, 0, 1, color, minU, maxV);

            vertices[1] = new gtapo(x + width, y, 0, 1, color, maxU, minV);
            vertices[3] = new gtapo(x + width, y + height, 0, 1, color, maxU, maxV);

            // PositionRhw vertices are already in screen space, so x and y are pixel coordinates.
            fcvze.VertexFormat = VertexFormat.PositionRhw | VertexFormat.Diffuse | VertexFormat.Texture1;
            fcvze.DrawUserPrimitives(PrimitiveType.TriangleStrip, vertices.Length - 2, vertices);

            fcvze.SetTexture(0, null);
        }
    }



    /// <summary>
    /// Rebuilds the palette texture as length × 1 A8R8G8B8 texels, one per krven entry. The texture
    /// is recreated only when it is missing or the entry count has changed.
    /// </summary>
    private void UpdatePaletteTexture(gtapa texture) {
        int length = texture.krven.Length;
        if(fcvzy == null || fcvzx != length) {
            RenderingEngineBase.hnqcv(ref fcvzy);
            fcvzx = length;
            // Under a WPF control the texture goes in the Default pool with Dynamic usage;
            // otherwise it goes in the Managed pool, which Direct3D restores by itself after a
            // device reset.
            if(m_bIsWPFControl)
                fcvzy = new Texture(fcvze, length, 1, 0, Usage.Dynamic, Format.A8R8G8B8, Pool.Default);
            else
                fcvzy = new Texture(fcvze, length, 1, 0, Usage.None, Format.A8R8G8B8, Pool.Managed);
        }

        // Four bytes per entry. Each ARGB int is written at offset i * 4 by ivhfu.
        byte[] pixels = new byte[length * 4];
        for(int i = 0; i < length; i++) {
            int argb = texture.krven[i];
            ColorRD color = ColorRD.FromArgb(argb);
            color.ivhfu(pixels, i * 4);
        }

        xwyzw(fcvzy, pixels, length, 1, null);
    }



    /// <summary>
    /// Draws the whole texture, with UVs 0 to 1, and flips by swapping the U or V pair instead of
    /// moving the rectangle.
    /// </summary>
    public override void xwzdh(int textureId, int x, int y, int width, int height, bool flipX, bool flipY) {
        gtapa texture = fcvvv.dujux(textureId) as gtapa;
        if(texture == null || texture.krveq == null || fcvze == null)
            return;

        fcvze.SetTexture(0, texture.krveq);

        int    color          = ColorRD.White.ivhfw();
        int    primitiveCount = 2;

        gtapo[] vertices = new gtapo[4];

        float leftU = 0.0f;
        float rightU = 1.0f;

        float topV = 0.0f;
        float bottomV = 1.0f;

        if(flipX) {
            float temp = rightU;
            rightU     = leftU;
            leftU      = temp;
        }
        if(flipY) {
            float temp = bottomV;
            bottomV    = topV;
            topV       = temp;
        }

        vertices[0] = new gtapo(x, y, 0, 1, color, leftU, topV);
        vertices[2] = new gtapo(x, y + height, 0, 1, color, leftU, bottomV);

        vertices[1] = new gtapo(x + width, y, 0, 1, color, rightU, topV);
        vertices[3] = new gtapo(x + width, y + height, 0, 1, color, rightU, bottomV);

        fcvze.VertexFormat = VertexFormat.PositionRhw | VertexFormat.Diffuse | VertexFormat.Texture1;
        fcvze.DrawUserPrimitives(PrimitiveType.TriangleStrip, primitiveCount, vertices);
        fcvze.SetTexture(0, null);
    }



    public override void xwzdm(gtaok item, bool flag) { }

    /// <summary>
    /// Copies the rectangle rect from the texture's surface to the surface of the texture returned
    /// by xwzei, at the same coordinates and with no filtering. It returns true only when the
    /// source size exactly matches width and height.
    /// </summary>
    public override bool xwzdi(int textureId, int x, int y, int width, int height, ref RectangleRD rect) {
        gtapa texture = fcvvv.dujux(textureId) as gtapa;

        if(texture == null)
            return false;

        texture.ndker();
        Surface sourceSurface = texture.krver;
        // The level-0 surface is fetched once and cached in krves.
        if(sourceSurface == null)
            sourceSurface = texture.krves = texture.krveq.GetSurfaceLevel(0);

        SurfaceDescription description = sourceSurface.Description;
        if(description.Width == width && description.Height == height) {
            int          targetId      = xwzei();
            Surface      targetSurface = (fcvvv.dujux(targetId) as gtapa).krver;
            // The float rectangle edges are truncated to int.
            RawRectangle area          = new RawRectangle((int)rect.Left, (int)rect.Top, (int)(rect.Right), (int)(rect.Bottom));
            fcvze.StretchRectangle(sourceSurface, area, targetSurface, area, TextureFilter.None);
            // The target id is passed to dujva only when neither auxiliary nor save surface is in
            // use and the id is non-negative.
            if(!m_bUseAuxSurface && !m_bUseSaveSurface && 0 <= targetId)
                fcvvv.dujva(targetId);
            return true;
        }
        return false;
    }



    public override bool xwzde(PointFloat position, PointFloat origin, SizeFloat size, int count, gtasc style, int first, int second, ColorRD color, double angle, float scale) {
        // Returns the result of xwywb, and the ilmol scope is disposed on the way out.
        using(ilmol renderScope = new ilmol(this))
            return xwywb(position, origin, size, count, style, first, second, color, angle, scale);
    }
}

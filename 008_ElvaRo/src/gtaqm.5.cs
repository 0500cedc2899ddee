/*
 * Draws textured quads through Direct3D11 for the rendering engine. The main xwzde builds a vertex
 * array for one of four modes chosen by the gtasc value, rotates it about a pivot with a SharpDX
 * matrix, and stores it in a gtaqf draw object that is passed to ceieh and then to xwzdk. The
 * rectangle overload of xwzde converts a screen rectangle into a centre and a size, trimming whole
 * tiles in crop mode. The xwzdh methods draw a whole texture with optional flips, and xwzdi draws
 * a source rectangle; both reuse a cached gtaqf and call fcvvv.dujva and dujuw when the texture
 * index changes. RenderToTargetTexture binds a per-object render target, recreating it through
 * CreateRenderTargetTexture whenever the back buffer size changes.
 */
using System;
using SharpDX;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using ElvaRo;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;

/// <summary>
/// RenderingEngine based on Direct3D11.
/// </summary>
internal partial class gtaqm : ElvaRo.RenderingEngine.RenderingEngineBase, gtast
{
    /// <summary>
    /// Draws image (texture, backbuffer or rendertarget).
    /// </summary>
    public override bool xwzde(PointFloat aPos_ranges, PointFloat aCentrePos, SizeFloat aSize, int aTextureIndex, gtasc aRotatePoint, int aHorizontalPartLength, int aVerticalPartLength, ElvaRo.RenderingDefinitions.ColorRD aColor, double aAngleDegree, float aRadius)
    {
        // Returns false before anything is drawn if the index is negative or the device fcwbx is
        // null. From here on the result stays true unless a texture lookup or the crop tile count
        // fails, so a gtasc value that matches no case draws nothing and still returns true.
        bool success = false;
        if (aTextureIndex < 0 || fcwbx == null)
            return success;
        success = true;
        gtaqr texture = fcvvv.dujux(aTextureIndex) as gtaqr;
        if (texture == null)
            return false;
        float width = aSize.Width;
        float height = aSize.Height;
        // Converts degrees to radians and negates the result, so 90 degrees becomes -π/2 for
        // Matrix.RotationZ.
        float angle = -(float)(Math.PI * aAngleDegree / 180f);
        SharpDX.Vector2 centrePos = new SharpDX.Vector2(aCentrePos.X, aCentrePos.Y);
        gtank[] vertices = null;
        float hor_part = aHorizontalPartLength;
        float ver_part = aVerticalPartLength;
        int drawCallSize = 0;
        // The packed colour from ivhfw is copied unchanged into every vertex of every mode.
        int colorData = aColor.ivhfw();
        // negative radius is treated as zero
        if (aRadius < 0)
            aRadius = 0;
        switch (aRotatePoint)
        {
            #region RotatePoint.Corner
            case gtasc.eachn:
                {
                    // Corner mode clamps the quad to the part lengths and insets each edge by the
                    // radius. aPos_ranges is the pivot as a fraction of the quad. With a pivot of
                    // 0.5, a clamped width of 100 and a radius of 10, x runs from -50+10 = -40 to
                    // 50-10 = 40.
                    float m_hor_part = Math.Min(hor_part, width);
                    float m_ver_part = Math.Min(ver_part, height);

                    SharpDX.Vector2[] points = new SharpDX.Vector2[4];
                    points[0].X = -aPos_ranges.X * m_hor_part + aRadius;
                    points[0].Y = -aPos_ranges.Y * m_ver_part + aRadius;
                    points[1].X = (1 - aPos_ranges.X) * m_hor_part - aRadius;
                    points[1].Y = -aPos_ranges.Y * m_ver_part + aRadius;
                    points[2].X = (1 - aPos_ranges.X) * m_hor_part - aRadius;
                    points[2].Y = (1 - aPos_ranges.Y) * m_ver_part - aRadius;
                    points[3].X = -aPos_ranges.X * m_hor_part + aRadius;
                    points[3].Y = (1 - aPos_ranges.Y) * m_ver_part - aRadius;

                    // SharpDX multiplies row vectors, so R*T rotates each point about the pivot at
                    // the origin first and then moves it to centrePos.
                    SharpDX.Matrix m1 = SharpDX.Matrix.RotationZ(angle) * SharpDX.Matrix.Translation(centrePos.X, centrePos.Y, 0);
                    SharpDX.Vector2.TransformCoordinate(points, ref m1, points);
                    //calculate texture coordinates
                    float mleft = 0;
                    float mright = texture.krvej;
                    float mtop = 0;
                    float mbottom = texture.krvek;
                    // If the texture's right extent krvej is not exactly 1, mleft is set to
                    // krvej/(hor_part+1). For example, krvej 0.5 and hor_part 99 give 0.005. The
                    // same rule applies to mtop below.
                    if (mright != 1)
                    {
                        mleft = mright / (hor_part + 1);

                    }
                    if (mbottom != 1)
                    {
                        mtop = mbottom / (ver_part + 1);

                    }
                    // When the quad is narrower than the part, this overrides mleft and centres
                    // the u range. With krvej 1, hor_part 100 and width 60, mleft = 40/200 = 0.2
                    // and mright = 0.8.
                    if (width < hor_part)
                    {
                        mleft = (texture.krvej * (hor_part - width)) / (2 * hor_part);
                        mright = texture.krvej - mleft;
                    }
                    if (height < ver_part)
                    {
                        mtop = (texture.krvek * (ver_part - height)) / (2 * ver_part);
                        mbottom = texture.krvek - mtop;
                    }
                    // fcwkj is kept between corner draws. It is created once with four vertices.
                    // Later calls replace its array only if the array is missing or the wrong
                    // size, and they call nsotu before the array is refilled.
                    if (fcwkj == null)
                    {
                        fcwkj = new gtaqf(this);
                        fcwkj.apfmk = new gtank[4];
                    }
                    else
                    {
                        if (fcwkj.apfmk == null || fcwkj.apfmk.Length != 4)
                            fcwkj.apfmk = new gtank[4];
                        fcwkj.nsotu();
                    }
                    fcwkj.apfkh = aTextureIndex;
                    // In this mode the dujuw call is balanced by fcvvv.dujva on the same index
                    // once xwzdk has run.
                    fcvvv.dujuw(aTextureIndex, 1);
                    drawCallSize = 2;

                    vertices = fcwkj.apfmk;
                    // The points are stored clockwise, but the strip needs top-left, top-right,
                    // bottom-left, bottom-right. That is why points 3 and 2 are taken in swapped
                    // order. Every four-vertex strip in this file uses the same order.
                    vertices[0] = new gtank(points[0].X, points[0].Y, 0, 1, colorData, mleft, mtop);
                    vertices[1] = new gtank(points[1].X, points[1].Y, 0, 1, colorData, mright, mtop);
                    vertices[2] = new gtank(points[3].X, points[3].Y, 0, 1, colorData, mleft, mbottom);
                    vertices[3] = new gtank(points[2].X, points[2].Y, 0, 1, colorData, mright, mbottom);

                    fcwkj.apflr = PrimitiveTopology.TriangleStrip;
                    fcwkj.apflo = vertices.Length;

                    fcwkj.apflp = 24;
                    fcwkj.apfmj = gtaqf.okowx.yffdm;

                    // Every draw path calls ceieh before xwzdk on the same gtaqf, after its
                    // vertices, texture index and topology have been set.
                    ceieh(fcwkj, false);
                    xwzdk(fcwkj);

                    fcvvv.dujva(aTextureIndex);
                    break;
                }
            #endregion RotatePoint.Corner
            #region RotatePoint.Custom
            case gtasc.eacho:
                {
                    // Custom and scale modes build the full width-by-height quad around the pivot,
                    // with no radius inset and no clamping to the part lengths.
                    SharpDX.Vector2[] points = new SharpDX.Vector2[4];
                    points[0].X = -aPos_ranges.X * width;
                    points[0].Y = -aPos_ranges.Y * height;
                    points[1].X = (1 - aPos_ranges.X) * width;
                    points[1].Y = -aPos_ranges.Y * height;
                    points[2].X = (1 - aPos_ranges.X) * width;
                    points[2].Y = (1 - aPos_ranges.Y) * height;
                    points[3].X = -aPos_ranges.X * width;
                    points[3].Y = (1 - aPos_ranges.Y) * height;

                    float mleft = 0;
                    float mtop = 0;
                    float mright = texture.krvej;
                    float mbottom = texture.krvek;

                    //special case when texture is drawed as backround
                    if (angle == 0 && points[0].X < -m_iBackBufferW && points[2].X > m_iBackBufferW * 2 && points[0].Y < -m_iBackBufferH && points[2].Y > (m_iBackBufferH * 2))
                    {
                        // The quad is replaced only when it is unrotated and, before translation,
                        // reaches more than one back-buffer size past every edge (for an 800-wide
                        // buffer, left < -800 and right > 1600). It is then swapped for the
                        // margin-inset screen rectangle, and u and v map those screen edges into
                        // the image. With width 3000, centre x 400, zero margins and W 800, x =
                        // -1100, so mleft ≈ 0.367 and mright ≈ 0.633. Here u and v are plain 0..1
                        // fractions and are not scaled by krvej.
                        float x = aCentrePos.X - (width / 2);
                        float y = aCentrePos.Y - (height / 2);
                        points[0].X = m_iMarginLeft;
                        points[0].Y = m_iMarginTop;
                        points[1].X = m_iBackBufferW - m_iMarginRight;
                        points[1].Y = m_iMarginTop;
                        points[2].X = m_iBackBufferW - m_iMarginRight;
                        points[2].Y = m_iBackBufferH - m_iMarginBottom;
                        points[3].X = m_iMarginLeft;
                        points[3].Y = m_iBackBufferH - m_iMarginBottom;
                        mleft = (m_iMarginLeft - x) / width;
                        mtop = (m_iMarginTop - y) / height;
                        mright = mleft + ((m_iBackBufferW - (m_iMarginLeft + m_iMarginRight))) / width;
                        mbottom = mtop + (m_iBackBufferH - (m_iMarginTop + m_iMarginBottom)) / height;
                        // The screen corners are already absolute, so a zero translation leaves
                        // the RotationZ(0) transform below as identity. In this branch the
                        // sampler's U and V addressing is switched to uoavy.
                        centrePos = new SharpDX.Vector2(0, 0);

                        xwzip(0, ElvaRo.RenderingDefinitions.SamplerState.AddressU, gtard.uoavy);
                        xwzip(0, ElvaRo.RenderingDefinitions.SamplerState.AddressV, gtard.uoavy);

                    }

                    SharpDX.Matrix m1 = SharpDX.Matrix.RotationZ(angle) * SharpDX.Matrix.Translation(centrePos.X, centrePos.Y, 0);
                    SharpDX.Vector2.TransformCoordinate(points, ref m1, points);

                    drawCallSize = 2;
                    vertices = new gtank[4];
                    vertices[0] = new gtank(points[0].X, points[0].Y, 0, 1, colorData, mleft, mtop);
                    vertices[1] = new gtank(points[1].X, points[1].Y, 0, 1, colorData, mright, mtop);
                    vertices[2] = new gtank(points[3].X, points[3].Y, 0, 1, colorData, mleft, mbottom);
                    vertices[3] = new gtank(points[2].X, points[2].Y, 0, 1, colorData, mright, mbottom);


                    // Custom, crop and scale modes build a fresh gtaqf on every call. After
                    // drawing, each hands it to gtanv.cfduk.
                    gtaqf customImageGTA = new gtaqf(this);
                    customImageGTA.apfmk = vertices;
                    customImageGTA.apfkh = aTextureIndex;
                    fcvvv.dujuw(aTextureIndex, 1);


                    customImageGTA.apflr = PrimitiveTopology.TriangleStrip;
                    customImageGTA.apflo = vertices.Length;
                    customImageGTA.apflp = 24;
                    customImageGTA.apfmj = gtaqf.okowx.yffdm;

                    ceieh(customImageGTA, false);
                    xwzdk(customImageGTA);

                    gtanv.cfduk(customImageGTA);


                    break;
                }
            #endregion
            #region RotatePoint.Crop
            case gtasc.eachp:
                {

                    // Tile counts round up: width 250 with part 100 gives 3 columns. A part length
                    // of 0 or less means one tile. Each tile takes two triangles and four corners
                    // in vert.
                    int hParts = 1;
                    if (aHorizontalPartLength > 0)
                        hParts = (int)(Math.Ceiling((double)width / aHorizontalPartLength));
                    int vParts = 1;
                    if (aVerticalPartLength > 0)
                        vParts = (int)(Math.Ceiling((double)height / aVerticalPartLength));
                    drawCallSize = vParts * hParts * 2;
                    int vertex_count = hParts * vParts;
                    SharpDX.Vector2[] vert = new SharpDX.Vector2[vertex_count * 4];


                    int vert_cnt = 0;
                    // A zero width or height gives zero tiles (Math.Ceiling(0) = 0), so the method
                    // returns false here. This return also skips the blend reset and the
                    // shader-slot clearing at the end of the method.
                    if (drawCallSize < 1)
                        return false;
                    // The half-pixel offset is applied to the top-left origin of the tiled area
                    // before any rotation.
                    float left_top_x = -aPos_ranges.X * width + 0.5f;
                    float left_top_y = -aPos_ranges.Y * height + 0.5f;
                    // Rotated cornering or non-rotated.
                    if (aAngleDegree != 0)
                    {
                        // In rotated crop mode each tile becomes six triangle-list vertices. The
                        // last column and row are trimmed, and their far texture coordinate is
                        // scaled to match. With width 250 and part 100, the last tile spans 50
                        // pixels, so mright = 0.5 × krvej.
                        vertices = new gtank[drawCallSize * 3];
                        int index = 0;
                        //calculate texture coordinates
                        float mleft = 0;
                        float mright = texture.krvej;
                        float mtop = 0;
                        float mbottom = texture.krvek;
                        if (mright != 1)
                        {
                            mleft = mright / (hor_part + 1);

                        }
                        if (mbottom != 1)
                        {
                            mtop = mbottom / (ver_part + 1);

                        }

                        // iRow steps across x through hParts and iColumn steps down y through
                        // vParts. Each tile advances by the part length.
                        for (int iRow = 0; iRow < hParts; ++iRow)
                        {
                            for (int iColumn = 0; iColumn < vParts; ++iColumn)
                            {
                                float x1 = left_top_x + aHorizontalPartLength * iRow;
                                float y1 = left_top_y + aVerticalPartLength * iColumn;
                                float x2, y2;
                                if (iRow == hParts - 1)
                                {
                                    x2 = left_top_x + width;
                                    mright = texture.krvej * (x2 - x1) / hor_part;
                                }
                                else
                                {
                                    x2 = x1 + hor_part;
                                    mright = texture.krvej;
                                }
                                if (iColumn == vParts - 1)
                                {
                                    y2 = left_top_y + height;
                                    mbottom = texture.krvek * (y2 - y1) / ver_part;
                                }
                                else
                                {
                                    y2 = y1 + ver_part;
                                    mbottom = texture.krvek;
                                }


                                // corners of this part
                                float left;
                                float top;
                                float right;
                                float bottom;
                                // left, right, top and bottom hold y1, y2, x1 and x2, so the four
                                // corners written are (x1,y1), (x2,y1), (x2,y2) and (x1,y2). Each
                                // is truncated to a whole pixel before rotation.
                                left = y1;
                                right = y2;
                                top = x1;
                                bottom = x2;

                                vert[vert_cnt].X = (int)x1; vert[vert_cnt++].Y = (int)y1; // left_top
                                vert[vert_cnt].X = (int)x2; vert[vert_cnt++].Y = (int)left; // right_top
                                vert[vert_cnt].X = (int)bottom; vert[vert_cnt++].Y = (int)right; // right_buttom
                                vert[vert_cnt].X = (int)top; vert[vert_cnt++].Y = (int)y2; // left_buttom



                                // These six vertices take only colour and texture coordinates from
                                // here. Their position fields are overwritten by the loop after
                                // the corners are rotated. The two triangles follow the order
                                // top-left, top-right, bottom-left and then bottom-left,
                                // top-right, bottom-right.
                                vertices[index++] = new gtank(-1, -1, 0, 1, colorData, mleft, mtop);
                                vertices[index++] = new gtank(-1, -1, 0, 1, colorData, mright, mtop);
                                vertices[index++] = new gtank(-1, -1, 0, 1, colorData, mleft, mbottom);
                                vertices[index++] = new gtank(-1, -1, 0, 1, colorData, mleft, mbottom);
                                vertices[index++] = new gtank(-1, -1, 0, 1, colorData, mright, mtop);
                                vertices[index++] = new gtank(-1, -1, 0, 1, colorData, mright, mbottom);

                            }
                        }
                        // All tile corners are transformed in one call with the same
                        // rotate-then-translate matrix as the other modes.
                        SharpDX.Matrix rot = SharpDX.Matrix.RotationZ(angle) * SharpDX.Matrix.Translation(centrePos.X, centrePos.Y, 0);
                        SharpDX.Vector2.TransformCoordinate(vert, ref rot, vert);
                        index = 0;
                        // Corners are copied as 0,1,3 then 3,1,2. This matches the
                        // texture-coordinate order of the six vertices set above, tile by tile.
                        for (int kk = 0; kk < vertex_count; kk++)
                        {
                            vertices[index].iyhni = vert[kk * 4].X;
                            vertices[index++].iyhnj = vert[kk * 4].Y;

                            vertices[index].iyhni = vert[kk * 4 + 1].X;
                            vertices[index++].iyhnj = vert[kk * 4 + 1].Y;

                            vertices[index].iyhni = vert[kk * 4 + 3].X;
                            vertices[index++].iyhnj = vert[kk * 4 + 3].Y;

                            vertices[index].iyhni = vert[kk * 4 + 3].X;
                            vertices[index++].iyhnj = vert[kk * 4 + 3].Y;

                            vertices[index].iyhni = vert[kk * 4 + 1].X;
                            vertices[index++].iyhnj = vert[kk * 4 + 1].Y;

                            vertices[index].iyhni = vert[kk * 4 + 2].X;
                            vertices[index++].iyhnj = vert[kk * 4 + 2].Y;
                        }

                        gtaqf cropGTA = new gtaqf(this);
                        cropGTA.apfmk = vertices;
                        cropGTA.apfkh = aTextureIndex;
                        fcvvv.dujuw(aTextureIndex, 1);

                        // A triangle list is used because separate tiles cannot share one strip.
                        cropGTA.apflr = PrimitiveTopology.TriangleList;
                        cropGTA.apflo = vertices.Length;
                        cropGTA.apflp = 24;
                        cropGTA.apfmj = gtaqf.okowx.yffdm;
                        ceieh(cropGTA, false);
                        xwzdk(cropGTA);
                        gtanv.cfduk(cropGTA);

                    }
                    else
                    {
                        // Unrotated crop draws one quad and clips it with a scissor. The scissor
                        // is the quad's screen rectangle, shifted one pixel up and left and
                        // combined with any active scissor through cqfdg. If the result is empty,
                        // nothing is drawn and the method still returns true.
                        RectangleRD scissorRect = xwzea();
                        RectangleRD screenRect = new RectangleRD((int)(left_top_x + centrePos.X - 1), (int)(left_top_y + centrePos.Y - 1), (int)aSize.Width, (int)aSize.Height);
                        if (scissorRect != RectangleRD.Empty)
                            screenRect.cqfdg(scissorRect);
                        if (screenRect != RectangleRD.Empty)
                        {
                            xwzic(screenRect);
                            vertices = new gtank[4];
                            float x = (int)(left_top_x + centrePos.X);
                            float y = (int)(left_top_y + centrePos.Y);
                            // u and v run from 0 to the tile count so that, with uoavv addressing,
                            // the image repeats once per tile; the scissor then cuts off the
                            // overhang. With width 250 and part 100 the quad is 300 wide with uMax
                            // 3. A width of 60 instead gives uMax 0.6 and a 60-pixel quad.
                            float x2 = x + hParts * aHorizontalPartLength;
                            float y2 = y + vParts * aVerticalPartLength;
                            float uMax = hParts;
                            float vMax = vParts;
                            if (aSize.Width < aHorizontalPartLength)
                            {
                                uMax = (aSize.Width / aHorizontalPartLength);
                                x2 = x + aSize.Width;
                            }
                            if (aSize.Height < aVerticalPartLength)
                            {
                                vMax = (aSize.Height / aVerticalPartLength);
                                y2 = y + aSize.Height;
                            }

                            vertices[0].iyhni = x;
                            vertices[0].iyhnj = y;
                            vertices[0].iyhnl.X = 0;
                            vertices[0].iyhnl.Y = 0;
                            vertices[0].iyhnk = colorData;

                            vertices[1].iyhni = x2;
                            vertices[1].iyhnj = y;
                            vertices[1].iyhnl.X = uMax;
                            vertices[1].iyhnl.Y = 0;
                            vertices[1].iyhnk = colorData;

                            vertices[2].iyhni = x;
                            vertices[2].iyhnj = y2;
                            vertices[2].iyhnl.X = 0;
                            vertices[2].iyhnl.Y = vMax;
                            vertices[2].iyhnk = colorData;

                            vertices[3].iyhni = x2;
                            vertices[3].iyhnj = y2;
                            vertices[3].iyhnl.X = uMax;
                            vertices[3].iyhnl.Y = vMax;
                            vertices[3].iyhnk = colorData;

                            xwzip(0, ElvaRo.RenderingDefinitions.SamplerState.AddressU, gtard.uoavv);
                            xwzip(0, ElvaRo.RenderingDefinitions.SamplerState.AddressV, gtard.uoavv);
                            gtaqf cropGTA = new gtaqf(this);
                            cropGTA.apfmk = vertices;
                            cropGTA.apfkh = aTextureIndex;
                            fcvvv.dujuw(aTextureIndex, 1);
                            cropGTA.apflr = PrimitiveTopology.TriangleStrip;
                            cropGTA.apflo = vertices.Length;
                            cropGTA.apflp = 24;
                            cropGTA.apfmj = gtaqf.okowx.yffdm;
                            ceieh(cropGTA, false);
                            xwzdk(cropGTA);
                            gtanv.cfduk(cropGTA);
                            // Restores the scissor rectangle that was active before this draw.
                            xwzic(scissorRect);
                        }

                    }


                    break;
                }
            #endregion RotatePoint.Crop
            #region RotatePoint.Scale
            case gtasc.eachq:
                {
                    SharpDX.Vector2[] points = new SharpDX.Vector2[4];
                    points[0].X = -aPos_ranges.X * width;
                    points[0].Y = -aPos_ranges.Y * height;
                    points[1].X = (1 - aPos_ranges.X) * width;
                    points[1].Y = -aPos_ranges.Y * height;
                    points[2].X = (1 - aPos_ranges.X) * width;
                    points[2].Y = (1 - aPos_ranges.Y) * height;
                    points[3].X = -aPos_ranges.X * width;
                    points[3].Y = (1 - aPos_ranges.Y) * height;


                    //calculate texture coordinates
                    float mleft = 0;
                    float mright = texture.krvej;
                    float mtop = 0;
                    float mbottom = texture.krvek;
                    // hnqfh receives the quad size and the texture's krvel and krvem values and
                    // may rewrite all four texture bounds by reference. The sampler is set to
                    // uoavx for this mode.
                    RenderingEngineBase.hnqfh(width, height, ref mleft, ref mtop, ref mright, ref mbottom, texture.krvel, texture.krvem);

                    SharpDX.Matrix m1 = SharpDX.Matrix.RotationZ(angle) * SharpDX.Matrix.Translation(centrePos.X, centrePos.Y, 0);
                    SharpDX.Vector2.TransformCoordinate(points, ref m1, points);

                    drawCallSize = 2;
                    vertices = new gtank[4];
                    vertices[0] = new gtank(points[0].X, points[0].Y, 0, 1, colorData, mleft, mtop);
                    vertices[1] = new gtank(points[1].X, points[1].Y, 0, 1, colorData, mright, mtop);
                    vertices[2] = new gtank(points[3].X, points[3].Y, 0, 1, colorData, mleft, mbottom);
                    vertices[3] = new gtank(points[2].X, points[2].Y, 0, 1, colorData, mright, mbottom);

                    xwzip(0, ElvaRo.RenderingDefinitions.SamplerState.AddressU, gtard.uoavx);
                    xwzip(0, ElvaRo.RenderingDefinitions.SamplerState.AddressV, gtard.uoavx);

                    gtaqf scaleGTA = new gtaqf(this);
                    scaleGTA.apfmk = vertices;
                    scaleGTA.apfkh = aTextureIndex;
                    fcvvv.dujuw(aTextureIndex, 1);

                    scaleGTA.apflr = PrimitiveTopology.TriangleStrip;
                    scaleGTA.apflo = vertices.Length;
                    scaleGTA.apflp = 24;
                    scaleGTA.apfmj = gtaqf.okowx.yffdm;
                    ceieh(scaleGTA, false);
                    xwzdk(scaleGTA);
                    gtanv.cfduk(scaleGTA);
                    break;
                }
            #endregion RotatePoint.Scale
        }

        //Unset blendState
        ceigd(SharpDX.Direct3D11.BlendOperation.Add, eavdv.fpxla, eavdv.fpxlb);
        // Clears pixel shader slot 0 so the drawn texture is not left bound as a shader input. In
        // Direct3D11 a resource bound as input conflicts with binding it as a render target.
        fcwax.PixelShader.SetShaderResource(0, null);
        return success;
    }

    /// <summary>
    /// Scales each 0..255 channel of ColorRD into 0..1: 255 becomes 1.0 and 128 becomes about
    /// 0.502.
    /// </summary>
    internal static SharpDX.Vector4 ColorToVector4(int aColor)
    {
        RenderingDefinitions.ColorRD c = new RenderingDefinitions.ColorRD(aColor);
        return new SharpDX.Vector4((float)c.R / 255, (float)c.G / 255, (float)c.B / 255, (float)c.A / 255);
    }


    #region Overloads

    public override bool xwzde(RenderingDefinitions.RectangleRD aPos_ranges, RenderingDefinitions.RectangleRD aScreenRect, int aTextureIndex, gtasc aRotatePoint, int aHorizontalPartLength, int aVerticalPartLength, RenderingDefinitions.ColorRD aColor, double aAngleDegree, float aRadius)
    {
        // The pivot (0.5, 0.5) centres the quad on the middle of the screen rectangle.
        PointFloat centrePos = new PointFloat(0.5f, 0.5f);
        PointFloat aCentrePos = new PointFloat(aScreenRect.X + aScreenRect.Width / 2, aScreenRect.Y + aScreenRect.Height / 2);
        SizeFloat aSize = new SizeFloat(aScreenRect.Width, aScreenRect.Height);


        // In crop mode aPos_ranges acts as the visible bounds. If the screen rectangle overhangs
        // them by more than a part length, whole tiles are cut from the overhang so the pattern
        // stays aligned. With bounds left 0, left -350 and part 100, three tiles are removed and
        // left becomes -50.
        if (aRotatePoint == gtasc.eachp)
        {
            RectangleRD testRect = aPos_ranges;
            if (
                aScreenRect.Left < -aHorizontalPartLength ||
                aScreenRect.Top < -aVerticalPartLength ||
                testRect.Right < aScreenRect.Right - aHorizontalPartLength ||
                testRect.Bottom < aScreenRect.Bottom - aVerticalPartLength
                )
            {
                // Convert the screen rect to a new "aCentrePos" and "aSize"
                float left = aScreenRect.Left;
                float top = aScreenRect.Top;
                float right = aScreenRect.Right;
                float bottom = aScreenRect.Bottom;
                if (left < testRect.Left - aHorizontalPartLength)
                {
                    left += aHorizontalPartLength * (int)((testRect.Left - left) / aHorizontalPartLength);
                }

                if (top < testRect.Top - aVerticalPartLength)
                {
                    top += aVerticalPartLength * (int)((testRect.Top - top) / aVerticalPartLength);
                }
                if (testRect.Right < right + aHorizontalPartLength)
                {
                    // The right and bottom edges lose whole parts beyond the bounds. With right
                    // 1000, a bounds right of 800 and part 100, right becomes 800. With right 850
                    // the quotient is 0, so nothing changes.
                    right -= aHorizontalPartLength * (int)((right - testRect.Right) / aHorizontalPartLength);
                }
                if (testRect.Bottom < bottom + aVerticalPartLength)
                {
                    bottom -= aVerticalPartLength * (int)((bottom - testRect.Bottom) / aVerticalPartLength);
                }

                aCentrePos = new PointFloat(left + (right - left) / 2, top + (bottom - top) / 2);
                aSize = new SizeFloat((right - left), (bottom - top));
            }
        }

        return xwzde(centrePos, aCentrePos, aSize, aTextureIndex, aRotatePoint, aHorizontalPartLength, aVerticalPartLength, aColor, aAngleDegree, aRadius);
    }


    /// <summary>
    /// Draws the specified texture. Negative width or height flips the image.
    /// </summary>
    /// <param name="aTextureIndex">index of drawable texture.</param>
    /// <param name="aX">horizontal position.</param>
    /// <param name="aY">vertical position.</param>
    public override void xwzdh(int aTextureIndex, int aX, int aY, int aRenderingAreaWidth, int aRenderingAreaHeight)
    {
        // A negative size moves the origin back and asks for a flip. For example, aX 100 with
        // width -50 draws at 50, 50 wide, flipped in x.
        if (aTextureIndex < 0)
            return;
        if (aRenderingAreaWidth < 0)
            aX += aRenderingAreaWidth;
        if (aRenderingAreaHeight < 0)
            aY += aRenderingAreaHeight;
        xwzdh(aTextureIndex, aX, aY, Math.Abs(aRenderingAreaWidth), Math.Abs(aRenderingAreaHeight), aRenderingAreaWidth < 0, aRenderingAreaHeight < 0);
    }

    /// <summary>
    /// Draws the specified texture.
    /// </summary>
    /// <param name="aTextureIndex">index of drawable texture.</param>
    /// <param name="aX">horizontal position.</param>
    /// <param name="aY">vertical position.</param>
    public override void xwzdh(int aTextureIndex, int aX, int aY, int aRenderingAreaWidth, int aRenderingAreaHeight, bool aFlipFromX, bool aFlipFromY)
    {
        // Returns silently if the texture is not a gtaqr, pconi is false, or there is no device.
        gtaqr tex = fcvvv.dujux(aTextureIndex) as gtaqr;
        if (tex == null || tex.pconi == false || fcwbx == null)
            return;
        int colorData = RenderingDefinitions.ColorRD.White.ivhfw();

        // Rectangle to be drawed
        gtank[] vertices = new gtank[4];

        // Full-image texture coordinates. A flip swaps the two bounds on that axis, so u runs from
        // 1 down to 0.
        float left = 0;
        float right = 1;
        float top = 0;
        float bottom = 1;

        if (aFlipFromX)
        {
            float temp = right;
            right = left;
            left = temp;
        }
        if (aFlipFromY)
        {
            float temp = bottom;
            bottom = top;
            top = temp;
        }

        // The assignment order does not matter: indices 0 to 3 are top-left, top-right,
        // bottom-left and bottom-right, matching the strip order used elsewhere.
        vertices[0] = new gtank(aX, aY, 0, 1, colorData, left, top);
        vertices[2] = new gtank(aX, aY + aRenderingAreaHeight, 0, 1, colorData, left, bottom);
        vertices[1] = new gtank(aX + aRenderingAreaWidth, aY, 0, 1, colorData, right, top);
        vertices[3] = new gtank(aX + aRenderingAreaWidth, aY + aRenderingAreaHeight, 0, 1, colorData, right, bottom);


        // fcwis is reused and rebuilt only when it is missing or its wscai flag is set.
        if (fcwis == null || fcwis.wscai)
        {
            fcwis = new gtaqf(this);
            fcwis.apflr = PrimitiveTopology.TriangleStrip;
            fcwis.apflp = 24;
            fcwis.apfmj = gtaqf.okowx.yffdm;
            fcwis.apflo = 4;
        }
        // When the index changes, dujva is called on the old index and dujuw on the new one.
        // Redrawing the same index calls neither.
        if (fcwis.apfkh != aTextureIndex)
        {
            fcvvv.dujva(fcwis.apfkh);
            fcvvv.dujuw(aTextureIndex, 1);
        }
        fcwis.apfkh = aTextureIndex;
        fcwis.apfmk = vertices;
        // nsotu is called after the new vertex array is attached and before ceieh, as in the
        // corner path.
        fcwis.nsotu();
        ceieh(fcwis, false);
        xwzdk(fcwis);

    }


    /// <summary>
    /// Draws the specified source rectangle of a texture.
    /// </summary>
    /// <param name="aTextureIndex">index of drawable texture.</param>
    /// <param name="aSourceRect">rectangle to draw.</param>
    /// <returns>false if the texture can't be drawn.</returns>
    public override bool xwzdi(int aTextureIndex, int aX, int aY, int aRenderingAreaWidth, int aRenderingAreaHeight, ref RenderingDefinitions.RectangleRD aSourceRect)
    {
        gtaqr tex = fcvvv.dujux(aTextureIndex) as gtaqr;
        // Returns false when ceicw reports that the texture cannot be used.
        if (ceicw(tex))
            return false;

        // Texture coordinates are the source rectangle divided by the rendering area: Left 64 of
        // width 256 gives 0.25. Vertex positions are the source rectangle's own coordinates.
        float left = (float)aSourceRect.Left / aRenderingAreaWidth;
        float top = (float)aSourceRect.Top / aRenderingAreaHeight;
        float right = (float)aSourceRect.Right / aRenderingAreaWidth;
        float bottom = (float)aSourceRect.Bottom / aRenderingAreaHeight;

        gtank[] vertices = new gtank[4];
        int colorData = RenderingDefinitions.ColorRD.White.ivhfw();

        vertices[0].iyhni = aSourceRect.Left;
        vertices[0].iyhnj = aSourceRect.Top;
        vertices[0].iyhnl.X = left;
        vertices[0].iyhnl.Y = top;
        vertices[0].iyhnk = colorData;

        vertices[1].iyhni = aSourceRect.Right;
        vertices[1].iyhnj = aSourceRect.Top;
        vertices[1].iyhnl.X = right;
        vertices[1].iyhnl.Y = top;
        vertices[1].iyhnk = colorData;

        vertices[2].iyhni = aSourceRect.Left;
        vertices[2].iyhnj = aSourceRect.Bottom;
        vertices[2].iyhnl.X = left;
        vertices[2].iyhnl.Y = bottom;
        vertices[2].iyhnk = colorData;

        vertices[3].iyhni = aSourceRect.Right;
        vertices[3].iyhnj = aSourceRect.Bottom;
        vertices[3].iyhnl.X = right;
        vertices[3].iyhnl.Y = bottom;
        vertices[3].iyhnk = colorData;

        if (fcwiq == null || fcwiq.wscai)
        {
            // Before fcwiq is rebuilt, its buffer apfln is detached and disposed.
            if (fcwiq != null && fcwiq.apfln != null)
            {
                gtaqb aBuffer = fcwiq.apfln;
                fcwiq.apfln = null;
                ((IDisposable)aBuffer).Dispose();
            }
            fcwiq = new gtaqf(this);
            fcwiq.apflr = PrimitiveTopology.TriangleStrip;

            fcwiq.apflp = 24;
            fcwiq.apfmj = gtaqf.okowx.yffdm;
            fcwiq.apflo = 4;
        }
        // A multisampled texture cannot be sampled as a plain Texture2D. It is therefore resolved
        // into a single-sample copy with the same description, and the copy replaces krveq after
        // hnqcv releases the original. Later calls find a sample count of 1 and skip this step.
        if (1 < tex.krveq.Description.SampleDescription.Count)
        {
            Texture2DDescription tempTexDesc = tex.krveq.Description;
            Texture2DDescription texDesc;
            texDesc = new Texture2DDescription();
            texDesc.ArraySize = 1;
            texDesc.BindFlags = tempTexDesc.BindFlags;
            texDesc.CpuAccessFlags = tempTexDesc.CpuAccessFlags;
            texDesc.Format = tempTexDesc.Format;
            texDesc.Height = tempTexDesc.Height;
            texDesc.MipLevels = tempTexDesc.MipLevels;
            texDesc.OptionFlags = tempTexDesc.OptionFlags;
            texDesc.SampleDescription.Count = 1;
            texDesc.SampleDescription.Quality = 0;
            texDesc.Usage = tempTexDesc.Usage;
            texDesc.Width = tempTexDesc.Width;
            Texture2D rtt2 = new Texture2D(fcwbx, texDesc);
            fcwax.ResolveSubresource(tex.krveq, 0, rtt2, 0, tempTexDesc.Format);

            RenderingEngineBase.hnqcv(ref tex.krveq);
            tex.krveq = rtt2;
        }
        // On a texture change, the old index is released with dujva, the new one is taken with
        // dujuw, and the index is stored only here.
        if (fcwiq.apfkh != aTextureIndex)
        {
            fcvvv.dujva(fcwiq.apfkh);
            fcvvv.dujuw(aTextureIndex, 1);
            fcwiq.apfkh = aTextureIndex;
        }

        fcwiq.apfmk = vertices;
        fcwiq.nsotu();
        ceieh(fcwiq, false);
        xwzdk(fcwiq);
        return true;
    }
    #endregion Overloads

    #region Internal functionality
    /// <summary>
    /// Draws the indexed geometry of the given object into its render target texture.
    /// </summary>
    private void RenderToTargetTexture(gtaqk aTarget)
    {
        // Sets the culling entry keyed by gtaqz.kexvw to front-face culling before the target is
        // drawn.
        xwzim<CullMode>(gtaqz.kexvw, CullMode.Front);

        // Check if backbuffer texture object needs update.
        if (aTarget.rfyfo == null || aTarget.rfyfp == null)
            CreateRenderTargetTexture(aTarget);
        else if (aTarget.rfyfo.Description.Width != m_iBackBufferW || aTarget.rfyfo.Description.Height != m_iBackBufferH)
        {
            // The target must match the back buffer size. On a mismatch the texture and
            // render-target view are disposed and rebuilt; the shader view is replaced inside
            // CreateRenderTargetTexture.
            aTarget.rfyfo.Dispose();
            aTarget.rfyfo = null;
            aTarget.rfyfp.Dispose();
            aTarget.rfyfp = null;
            CreateRenderTargetTexture(aTarget);
        }

        // All following output goes to this object's render-target view instead of the back
        // buffer.
        fcwax.OutputMerger.SetRenderTargets(aTarget.rfyfp);

        // fcwjk, fcwjl and fcwjf mirror the device state so that unchanged settings skip the
        // Direct3D call. Any code that changes the pixel shader, geometry shader or topology must
        // update these fields too, or later checks will skip needed calls.
        if (fcwjk != fcwdz)
        {
            fcwax.PixelShader.Set(fcwdz);
            fcwjk = fcwdz;
        }
        if (fcwjl != null)
        {
            fcwax.GeometryShader.Set(null);
            fcwjl = null;
        }
        if (fcwjf != SharpDX.Direct3D.PrimitiveTopology.TriangleList)
        {
            fcwax.InputAssembler.PrimitiveTopology = SharpDX.Direct3D.PrimitiveTopology.TriangleList;
            fcwjf = SharpDX.Direct3D.PrimitiveTopology.TriangleList;
        }

        // When fcwcx is set, ceibn runs before the blend state is checked.
        if (fcwcx)
            ceibn();

        // fcwcw marks the blend description fcwcu as changed. The old state is disposed, a new one
        // is created and bound with a sample mask of -1 (all bits set), fcwjn is updated, and the
        // flag is cleared.
        if (fcwcw)
        {
            if (fcwcv != null)
                fcwcv.Dispose();
            fcwcv = new BlendState(fcwbx, fcwcu);
            gtaql.dhdbn(fcwcv, fcwax);
            fcwax.OutputMerger.SetBlendState(fcwcv, null, -1);
            fcwjn = fcwcv;
            fcwcw = false;
        }
        // Draws as many indices as rfyen holds, starting at index 0 with base vertex 0, into the
        // bound target.
        fcwax.DrawIndexed(aTarget.rfyen.Length, 0, 0);
    }
    /// <summary>
    /// Rebuilds the target's texture, shader view and render-target view at back buffer size,
    /// disposing each old object before replacing it. The texture is created first because both
    /// views are made from it.
    /// </summary>
    private void CreateRenderTargetTexture(gtaqk aTarget)
    {
        // Create normal texture data.
        fcwap.Width = m_iBackBufferW;
        // fcwap is a shared description; only its width and height are rewritten here, so its
        // other settings apply to every target.
        fcwap.Height = m_iBackBufferH;
        if (aTarget.rfyfo != null)
            aTarget.rfyfo.Dispose();
        aTarget.rfyfo = new Texture2D(fcwbx, fcwap);

        // Rendering Target texture need also ShaderResourceView.
        if (aTarget.rfyfn != null)
            aTarget.rfyfn.Dispose();
        // fcwao is the view description used for every target's shader resource view.
        aTarget.rfyfn = new ShaderResourceView(fcwbx, aTarget.rfyfo, fcwao);

        // Create also RenderTargetView
        if (aTarget.rfyfp != null)
            aTarget.rfyfp.Dispose();
        aTarget.rfyfp = new RenderTargetView(fcwbx, aTarget.rfyfo);
    }

    #endregion Internal functionality

}

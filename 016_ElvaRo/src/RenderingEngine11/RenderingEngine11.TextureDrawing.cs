/*
 * Draws textured quads through Direct3D 11 with SharpDX: a target area filled with a texture in
 * one of four layouts (centered, stretched, tiled or fitted) and rotated about an anchor, plus
 * plain, mirrored and map-region texture draws. Each method looks up a TextureUV in
 * m_TextureUVContainer and builds TextureVector2 vertices carrying position, tint colour and
 * texture coordinates. It then fills a DrawData11 with topology, stride and vertex count, calls
 * UpdateVertexBuffer, and hands it to DrawWithDrawData. Some paths reuse a DrawData11 cached in a
 * field and move the texture reference count when the texture changes; others build a temporary
 * one and dispose it after the draw. The rectangle overload only converts its rectangles to a
 * centre anchor, a location and a size, then forwards to the anchor overload.
 */
using System;
using System.Drawing;

using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;

using SharpDX;
using SharpDX.DXGI;
using SharpDX.Direct3D11;

namespace ElvaRo.RenderingEngine11
{
    using SharpDX.Direct3D;
    using PrimitiveTopologies= SharpDX.Direct3D.PrimitiveTopology;
    using SharpDX = global::SharpDX;
    using SamplerState = ElvaRo.RenderingDefinitions.SamplerState;
    using BlendOperation = SharpDX.Direct3D11.BlendOperation;

    internal partial class RenderingEngine11 : RenderingEngine.RenderingEngineBase, IDebugRE
    {
        /// <summary>
        /// Draws image with given source image layout. Does not draw outside the visible area.
        /// </summary>
        /// <param name="anchor">the anchor that remains unmoved after transformations. From 0.0f to 1.0f. Point (0,0) corresponds to left-top corner and Point (1,1) corresponds to the right-bottom corner.</param>
        /// <param name="location">the Location of the anchor in pixels.</param>
        /// <param name="size">Size of target image in pixels.</param>
        /// <param name="textureID">texture ID</param>
        /// <param name="layout">Layout of the source image.</param>
        /// <param name="srcImageWidth">Source image's width.</param>
        /// <param name="srcImageHeight">Source image's height.</param>
        /// <param name="bitmapTintColor">Tint color for source image.</param>
        /// <param name="angle">Drawing angle in degrees.</param>
        /// <param name="borderInset">Inset of the buffer check.</param>
        public override bool DrawRotatedTexturedRect(PointFloat anchor, PointFloat location, SizeFloat size, int textureID, BitmapFillLayout layout, int srcImageWidth, int srcImageHeight, ColorRD bitmapTintColor, double angle, float borderInset)
        {
            // Starts false so the early return reports nothing drawn; after the guard it becomes
            // true, but a missing texture or an empty tile grid still return false further down.
            bool drawn = false;
            if (textureID < 0 || m_device == null) { return drawn; }
            drawn = true;
            float width = size.Width;
            float height = size.Height;
            // Degrees to radians, negated: angle 90 gives alpha ≈ -1.5708, so the rotation runs
            // opposite to Matrix.RotationZ for the same sign.
            float alpha = (float)(-(Math.PI / 180) * angle);
            // Corner points are built relative to the anchor, rotated about the origin, and then
            // moved so the anchor lands on this pivot.
            Vector2 pivot = new Vector2(location.X, location.Y);
            // The as cast gives null for anything that is not a TextureUV, and the next line
            // returns false in that case.
            TextureUV tex = (m_TextureUVContainer.GetItem(textureID)) as TextureUV;

            if (tex == null) { return false; }

            TextureVector2[] arr = null;
            float srcWidth = srcImageWidth;
            float srcHeight = srcImageHeight;

            // Number of triangles: 2 for a single quad, or rows * cols * 2 in the Tile layout,
            // where it also sizes the triangle list at 3 vertices per triangle.
            int size1 = 0;
            // The tint is packed once and written into every vertex's colour.
            int argb = bitmapTintColor.ToArgb();

            // A negative inset is clamped so that in the Center layout the inset can only shrink
            // the quad, never grow it.
            if (borderInset < 0) { borderInset = 0; }
            switch (layout)
            {
                case BitmapFillLayout.Center:
                    {
                        // The Center quad is no larger than the source image and is cut down to
                        // the target where the target is smaller; for example, a source of 200x100
                        // with a size of 150x150 gives 150x100.
                        float realsrcWidth = Math.Min(srcWidth, width);
                        float realsrcHeight = Math.Min(srcHeight, height);
                        Vector2[] points = new Vector2[4];
                        // Corners in the order top-left, top-right, bottom-right, bottom-left,
                        // each pulled inward by borderInset; with anchor 0.5, realsrcWidth 150 and
                        // inset 2, X runs from -73 to 73.
                        points[0].X = -anchor.X * realsrcWidth + borderInset;
                        points[0].Y = -anchor.Y * realsrcHeight + borderInset;

                        points[1].X = (1.0f - anchor.X) * realsrcWidth - borderInset;
                        points[1].Y = -anchor.Y * realsrcHeight + borderInset;

                        points[2].X = (1.0f - anchor.X) * realsrcWidth - borderInset;
                        points[2].Y = (1.0f - anchor.Y) * realsrcHeight - borderInset;

                        points[3].X = -anchor.X * realsrcWidth + borderInset;
                        points[3].Y = (1.0f - anchor.Y) * realsrcHeight - borderInset;

                        // Rotation comes first and translation second in this product; the array
                        // overload of TransformCoordinate writes the results back into points.
                        Matrix rotPosition = Matrix.RotationZ(alpha) * Matrix.Translation(pivot.X, pivot.Y, 0.0f);
                        Vector2.TransformCoordinate(points, ref rotPosition, points);

                        // The oneHalfTexel values are the starting U and V, and x1 and y1 are the
                        // ending ones, where m_fU and m_fV mark how far the image reaches in the
                        // texture.
                        float oneHalfTexelW = 0;
                        float x1 = tex.m_fU;
                        float oneHalfTexelH = 0;
                        float y1 = tex.m_fV;

                        // When the image does not fill the texture, the start is nudged inward:
                        // m_fU 0.5 with a source width of 99 gives 0.5 / 100 = 0.005.
                        if (x1 != 1) { oneHalfTexelW = x1 / (srcImageWidth + 1); }
                        if (y1 != 1) { oneHalfTexelH = y1 / (srcImageHeight + 1); }
                        // A target narrower than the source crops both sides equally and replaces
                        // the nudge above: m_fU 1, source 200 and width 150 give a start of 0.125
                        // and an end of 0.875, which are the middle 150 pixels.
                        if (width < srcWidth)
                        {
                            oneHalfTexelW = (tex.m_fU * (srcWidth - width)) / (2 * srcWidth);
                            x1 = tex.m_fU - oneHalfTexelW;
                        }

                        if (height < srcHeight)
                        {
                            oneHalfTexelH = (tex.m_fV * (srcHeight - height)) / (2 * srcHeight);
                            y1 = tex.m_fV - oneHalfTexelH;
                        }
                        // The cached draw data is created with a four-vertex array on the first
                        // call; later calls make sure the array still has four entries and mark
                        // the vertex data dirty so the new corners are uploaded.
                        if (m_ddDrawRotatedTexturedRect == null)
                        {
                            m_ddDrawRotatedTexturedRect = new DrawData11(this);
                            m_ddDrawRotatedTexturedRect.TV2 = new TextureVector2[4];
                        }
                        else
                        {
                            if (m_ddDrawRotatedTexturedRect.TV2 == null || m_ddDrawRotatedTexturedRect.TV2.Length != 4)
                            { m_ddDrawRotatedTexturedRect.TV2 = new TextureVector2[4]; }
                            m_ddDrawRotatedTexturedRect.MarkVertexDataDirty();
                        }
                        m_ddDrawRotatedTexturedRect.TextureID = textureID;
                        // The reference taken here is released again by DisposeItem right after
                        // the draw at the end of this case.
                        m_TextureUVContainer.AddRef(textureID, 1);
                        size1 = 2;
                        arr = m_ddDrawRotatedTexturedRect.TV2;
                        // Strip order is top-left, top-right, bottom-left, bottom-right (points[3]
                        // comes before points[2]), so the two strip triangles cover the quad
                        // without crossing.
                        arr[0] = new TextureVector2(points[0].X, points[0].Y, 0, 1, argb, oneHalfTexelW, oneHalfTexelH);
                        arr[1] = new TextureVector2(points[1].X, points[1].Y, 0, 1, argb, x1, oneHalfTexelH);
                        arr[2] = new TextureVector2(points[3].X, points[3].Y, 0, 1, argb, oneHalfTexelW, y1);
                        arr[3] = new TextureVector2(points[2].X, points[2].Y, 0, 1, argb, x1, y1);
                        m_ddDrawRotatedTexturedRect.PrimitiveTopology = PrimitiveTopologies.TriangleStrip;
                        m_ddDrawRotatedTexturedRect.VertexCount = arr.Length;
                        // Every draw in these methods uses a stride of 20 bytes for TextureVector2
                        // vertices.
                        m_ddDrawRotatedTexturedRect.VertexStride = 20;
                        m_ddDrawRotatedTexturedRect.CurrentVectorSource = DrawData11.VectorSource.TV2;
                        // Vertices must be uploaded before DrawWithDrawData issues the draw.
                        UpdateVertexBuffer(ref m_ddDrawRotatedTexturedRect, false);

                        DrawWithDrawData(m_ddDrawRotatedTexturedRect);
                        m_TextureUVContainer.DisposeItem(textureID);
                    }
                    break;
                case BitmapFillLayout.Stretch:
                    {
                        Vector2[] points = new Vector2[4];
                        // Stretch maps the texture range from 0 to m_fU and from 0 to m_fV across
                        // the full target size.
                        points[0].X = -anchor.X * width;
                        points[0].Y = -anchor.Y * height;

                        points[1].X = (1.0f - anchor.X) * width;
                        points[1].Y = -anchor.Y * height;

                        points[2].X = (1.0f - anchor.X) * width;
                        points[2].Y = (1.0f - anchor.Y) * height;

                        points[3].X = -anchor.X * width;
                        points[3].Y = (1.0f - anchor.Y) * height;

                        float oneHalfTexelW = 0;
                        float oneHalfTexelH = 0;
                        float x1 = tex.m_fU;
                        float y1 = tex.m_fV;

                        // This runs only when there is no rotation and the anchor-relative quad
                        // reaches more than one back buffer beyond every side. With anchor 0.5 and
                        // a back buffer 800 wide, that needs width greater than 3200. The quad is
                        // then replaced by the back buffer inside the margins, with texture
                        // coordinates for just that part.
                        if (alpha == 0 && points[0].X < -m_iBackBufferW && points[2].X > m_iBackBufferW * 2 &&
                            points[0].Y < -m_iBackBufferH && points[2].Y > m_iBackBufferH * 2)
                        {
                            float width_half = width / 2.0f;
                            float height_half = height / 2.0f;
                            // The left and top edge are computed as if the anchor were the centre
                            // of the target.
                            float xmin = location.X - width_half;
                            float ymin = location.Y - height_half;

                            points[0].X = m_iMarginLeft;
                            points[0].Y = m_iMarginTop;
                            points[1].X = m_iBackBufferW - m_iMarginRight;
                            points[1].Y = m_iMarginTop;
                            points[2].X = m_iBackBufferW - m_iMarginRight;
                            points[2].Y = m_iBackBufferH - m_iMarginBottom;
                            points[3].X = m_iMarginLeft;
                            points[3].Y = m_iBackBufferH - m_iMarginBottom;

                            // The start fraction is the distance from the image edge to the
                            // margin: location.X 400, width 4000 and margin 0 give xmin -1600 and
                            // U 0.4, then x1 = 0.4 + 800/4000 = 0.6.
                            oneHalfTexelW = (m_iMarginLeft - xmin) / width;
                            oneHalfTexelH = (m_iMarginTop - ymin) / height;

                            x1 = oneHalfTexelW + (m_iBackBufferW - (m_iMarginLeft + m_iMarginRight)) / width;
                            y1 = oneHalfTexelH + (m_iBackBufferH - (m_iMarginTop + m_iMarginBottom)) / height;

                            // The points are already in back buffer coordinates and alpha is zero,
                            // so a zero pivot leaves them unchanged by the transform below.
                            pivot = new Vector2(0, 0);

                            // Border addressing is set only in this branch, and it stays set for
                            // draws after this call.
                            SetSamplerState(0, SamplerState.AddressU, TextureAddress.Border);
                            SetSamplerState(0, SamplerState.AddressV, TextureAddress.Border);
                        }

                        Matrix rotPosition = Matrix.RotationZ(alpha) * Matrix.Translation(pivot.X, pivot.Y, 0.0f);
                        Vector2.TransformCoordinate(points, ref rotPosition, points);

                        size1 = 2;
                        // Stretch uses a fresh array and a temporary DrawData11, which is released
                        // by DrawData.Dispose after the draw.
                        arr = new TextureVector2[4];

                        arr[0] = new TextureVector2(points[0].X, points[0].Y, 0, 1, argb, oneHalfTexelW, oneHalfTexelH);
                        arr[1] = new TextureVector2(points[1].X, points[1].Y, 0, 1, argb, x1, oneHalfTexelH);
                        arr[2] = new TextureVector2(points[3].X, points[3].Y, 0, 1, argb, oneHalfTexelW, y1);

                        arr[3] = new TextureVector2(points[2].X, points[2].Y, 0, 1, argb, x1, y1);

                        DrawData11 rd = new DrawData11(this);
                        rd.TV2 = arr;
                        rd.TextureID = textureID;
                        m_TextureUVContainer.AddRef(textureID, 1);
                        rd.PrimitiveTopology = PrimitiveTopologies.TriangleStrip;
                        rd.VertexCount = arr.Length;
                        rd.VertexStride = 20;
                        rd.CurrentVectorSource = DrawData11.VectorSource.TV2;
                        UpdateVertexBuffer(ref rd, false);
                        DrawWithDrawData(rd);
                        DrawData.Dispose(rd);
                    }
                    break;
                case BitmapFillLayout.Tile:
                    {
                        // Columns and rows are the target size divided by the source size, rounded
                        // up, with the last ones partial: width 250 and a source of 100 give 3
                        // columns. A non-positive source size leaves the count at 1.
                        int cols = 1;
                        if (srcImageWidth > 0)
                        { cols = (int)Math.Ceiling((double)width / srcImageWidth); }
                        int rows = 1;
                        if (srcImageHeight > 0)
                        { rows = (int)Math.Ceiling((double)height / srcImageHeight); }
                        size1 = rows * cols * 2;
                        int tileCount = cols * rows;
                        // Math.Max keeps the allocation from going negative; the size1 check right
                        // after returns false for an empty grid before anything is drawn.
                        Vector2[] points = new Vector2[4 * Math.Max(tileCount, 0)];
                        int it = 0;
                        if (size1 < 1)
                        { return false; }
                        // The anchor-relative top-left of the tile grid, with a half-pixel offset
                        // added.
                        float offX = -anchor.X * width + 0.5f;
                        float offY = -anchor.Y * height + 0.5f;

                        if (angle != 0.0)
                        {
                            // The rotated tiles are drawn as a triangle list with 6 vertices per
                            // tile (size1 * 3), so each tile is a separate quad with its own
                            // texture coordinates.
                            arr = new TextureVector2[size1 * 3];
                            int ict = 0;

                            float x0 = offX;
                            float y0 = offY;
                            float x1 = 0, y1 = 0;
                            float x2, y2, x3, y3;
                            float oneHalfTexelW = 0;
                            x1 = tex.m_fU;
                            float oneHalfTexelH = 0;
                            y1 = tex.m_fV;

                            // The same start nudge as in the Center layout, applied to every tile.
                            if (x1 != 1) { oneHalfTexelW = x1 / (srcImageWidth + 1); }
                            if (y1 != 1) { oneHalfTexelH = y1 / (srcImageHeight + 1); }


                            for (int i = 0; i < cols; i++)
                            {
                                for (int j = 0; j < rows; j++)
                                {
                                    x0 = offX + srcWidth * i;
                                    y0 = offY + srcHeight * j;
                                    // The last column ends at the target edge, and its end U is
                                    // scaled by the part it covers: width 250, source 100 and m_fU
                                    // 1 give a last tile from 200 to 250 with x1 = 0.5.
                                    if (i == cols - 1)
                                    {
                                        x2 = offX + width;
                                        x1 = tex.m_fU * (x2 - x0) / srcWidth;
                                    }
                                    else
                                    {
                                        x2 = x0 + srcWidth;
                                        x1 = tex.m_fU;
                                    }
                                    // The last row is trimmed the same way, using the target
                                    // height.
                                    if (j == rows - 1)
                                    {
                                        y2 = offY + height;
                                        y1 = tex.m_fV * (y2 - y0) / srcHeight;
                                    }
                                    else
                                    {
                                        y2 = y0 + srcHeight;
                                        y1 = tex.m_fV;
                                    }
                                    x3 = x2;
                                    y3 = y2;
                                    // Tile corners are cut to whole pixels before rotation and
                                    // stored as top-left, top-right, bottom-right, bottom-left,
                                    // four per tile.
                                    points[it].X = (int)(x0);
                                    points[it++].Y = (int)(y0);
                                    points[it].X = (int)(x2);
                                    points[it++].Y = (int)(y0);
                                    points[it].X = (int)(x3);
                                    points[it++].Y = (int)(y3);
                                    points[it].X = (int)(x0);
                                    points[it++].Y = (int)(y3);
                                    // Positions are placeholders filled after rotation; the
                                    // texture coordinates follow the corners top-left, top-right,
                                    // bottom-left, then bottom-left, top-right, bottom-right.
                                    arr[ict++] = new TextureVector2(-1, -1, 0, 1, argb, oneHalfTexelW, oneHalfTexelH);
                                    arr[ict++] = new TextureVector2(-1, -1, 0, 1, argb, x1, oneHalfTexelH);
                                    arr[ict++] = new TextureVector2(-1, -1, 0, 1, argb, oneHalfTexelW, y1);
                                    arr[ict++] = new TextureVector2(-1, -1, 0, 1, argb, oneHalfTexelW, y1);
                                    arr[ict++] = new TextureVector2(-1, -1, 0, 1, argb, x1, oneHalfTexelH);
                                    arr[ict++] = new TextureVector2(-1, -1, 0, 1, argb, x1, y1);
                                }
                            }

                            // All tile corners are rotated about the origin at once and moved to
                            // pivot, which keeps the grid together as one rigid shape.
                            Matrix rotPosition = Matrix.RotationZ(alpha) *
                                                 Matrix.Translation(pivot.X, pivot.Y, 0.0f);
                            Vector2.TransformCoordinate(points, ref rotPosition, points);


                            ict = 0;

                            // The rotated corners are copied into the placeholders in the same
                            // corner order as the texture coordinates written above.
                            for (int i = 0; i < tileCount; i++)
                            {
                                arr[ict].X = points[(i) * 4].X;
                                arr[ict++].Y = points[(i) * 4].Y;
                                arr[ict].X = points[(i) * 4 + 1].X;
                                arr[ict++].Y = points[(i) * 4 + 1].Y;
                                arr[ict].X = points[(i) * 4 + 3].X;
                                arr[ict++].Y = points[(i) * 4 + 3].Y;

                                arr[ict].X = points[(i) * 4 + 3].X;
                                arr[ict++].Y = points[(i) * 4 + 3].Y;
                                arr[ict].X = points[(i) * 4 + 1].X;
                                arr[ict++].Y = points[(i) * 4 + 1].Y;
                                arr[ict].X = points[(i) * 4 + 2].X;
                                arr[ict++].Y = points[(i) * 4 + 2].Y;

                            }

                            DrawData11 rd = new DrawData11(this);
                            rd.TV2 = arr;
                            rd.TextureID = textureID;
                            m_TextureUVContainer.AddRef(textureID, 1);
                            rd.PrimitiveTopology = PrimitiveTopologies.TriangleList;
                            rd.VertexCount = arr.Length;
                            rd.VertexStride = 20;
                            rd.CurrentVectorSource = DrawData11.VectorSource.TV2;
                            UpdateVertexBuffer(ref rd, false);
                            DrawWithDrawData(rd);
                            DrawData.Dispose(rd);
                        }
                        else
                        {
                            // Without rotation, one quad covers every tile, and texture
                            // coordinates running up to cols and rows repeat the image under Wrap
                            // addressing. A clip rectangle trims the quad to the target.
                            RectangleRD rectOld = GetClipRect();
                            // The clip rectangle starts one pixel left of and above the truncated
                            // quad origin.
                            RectangleRD rect = new RectangleRD((int)(offX + location.X - 1), (int)(offY + location.Y - 1), (int)(width), (int)(height));
                            // An empty current clip is treated as no clip; otherwise the new clip
                            // is limited to the old one.
                            if (rectOld != RectangleRD.Empty)
                                rect.Intersect(rectOld);
                            // If the intersection is empty, nothing is drawn and the clip is left
                            // as it was, yet the method still returns true.
                            if (rect != RectangleRD.Empty)
                            {
                                SetClipRect(rect);
                                arr = new TextureVector2[4];
                                float x00 = (int)(offX + location.X);
                                float y00 = (int)(offY + location.Y);
                                // The quad spans whole tiles and can overshoot the target: width
                                // 250 and a source of 100 give x11 = x00 + 300 with U up to 3, and
                                // the clip cuts it at 250.
                                float x11 = x00 + cols * srcImageWidth;
                                float y11 = y00 + rows * srcImageHeight;
                                float i_left = cols;
                                float i_top = rows;
                                // A target smaller than one tile shrinks the quad to the target,
                                // with the end U as a fraction: width 50 and a source of 100 give
                                // 0.5.
                                if (width < srcWidth) { i_left = width / srcWidth; x11 = x00 + width; }
                                if (height < srcHeight) { i_top = height / srcHeight; y11 = y00 + height; }
                                arr[0].X = x00; arr[0].Y = y00;
                                arr[0].tex.X = 0; arr[0].tex.Y = 0;
                                arr[0].Color = argb;
                                arr[1].X = x11; arr[1].Y = y00;
                                arr[1].tex.X = i_left; arr[1].tex.Y = 0;
                                arr[1].Color = argb;
                                arr[2].X = x00; arr[2].Y = y11;
                                arr[2].tex.X = 0; arr[2].tex.Y = i_top;
                                arr[2].Color = argb;
                                arr[3].X = x11; arr[3].Y = y11;
                                arr[3].tex.X = i_left; arr[3].tex.Y = i_top;
                                arr[3].Color = argb;
                                SetSamplerState(0, SamplerState.AddressU, TextureAddress.Wrap);
                                SetSamplerState(0, SamplerState.AddressV, TextureAddress.Wrap);

                                DrawData11 rd = new DrawData11(this);
                                rd.TV2 = arr;
                                rd.TextureID = textureID;
                                m_TextureUVContainer.AddRef(textureID, 1);
                                rd.PrimitiveTopology = PrimitiveTopologies.TriangleStrip;
                                rd.VertexCount = arr.Length;
                                rd.VertexStride = 20;
                                rd.CurrentVectorSource = DrawData11.VectorSource.TV2;
                                UpdateVertexBuffer(ref rd, false);
                                DrawWithDrawData(rd);
                                DrawData.Dispose(rd);

                                // Restores the caller's clip rectangle after the tiled draw.
                                SetClipRect(rectOld);
                            }
                        }
                    }
                    break;
                case BitmapFillLayout.Fit:
                    {
                        // Fit uses the same quad as Stretch, but the texture coordinates are
                        // adjusted from the texture's own m_iWidth and m_iHeight, not from the
                        // source-size arguments.
                        Vector2[] points = new Vector2[4];
                        points[0].X = -anchor.X * width;
                        points[0].Y = -anchor.Y * height;

                        points[1].X = (1.0f - anchor.X) * width;
                        points[1].Y = -anchor.Y * height;

                        points[2].X = (1.0f - anchor.X) * width;
                        points[2].Y = (1.0f - anchor.Y) * height;

                        points[3].X = -anchor.X * width;
                        points[3].Y = (1.0f - anchor.Y) * height;

                        float x0 = 0;
                        float y0 = 0;
                        float x1 = tex.m_fU;
                        float y1 = tex.m_fV;

                        // All four coordinates are passed by ref and adjusted in place before they
                        // are written into the vertices.
                        UpdateTextureCoordinatesForFit(width, height, ref x0, ref y0, ref x1, ref y1, tex.m_iWidth, tex.m_iHeight);

                        Matrix rotPosition = Matrix.RotationZ(alpha) * Matrix.Translation(pivot.X, pivot.Y, 0.0f);
                        Vector2.TransformCoordinate(points, ref rotPosition, points);
                        size1 = 2;
                        // size1 * 2 gives the four strip vertices.
                        arr = new TextureVector2[size1 * 2];
                        arr[0] = new TextureVector2(points[0].X, points[0].Y, 0, 1, argb, x0, y0);
                        arr[1] = new TextureVector2(points[1].X, points[1].Y, 0, 1, argb, x1, y0);
                        arr[2] = new TextureVector2(points[3].X, points[3].Y, 0, 1, argb, x0, y1);
                        arr[3] = new TextureVector2(points[2].X, points[2].Y, 0, 1, argb, x1, y1);

                        // Clamp addressing stays set after this call.
                        SetSamplerState(0, SamplerState.AddressU, TextureAddress.Clamp);
                        SetSamplerState(0, SamplerState.AddressV, TextureAddress.Clamp);

                        DrawData11 rd = new DrawData11(this);
                        rd.TV2 = arr;
                        rd.TextureID = textureID;
                        m_TextureUVContainer.AddRef(textureID, 1);
                        rd.PrimitiveTopology = PrimitiveTopologies.TriangleStrip;
                        rd.VertexCount = arr.Length;
                        rd.VertexStride = 20;
                        rd.CurrentVectorSource = DrawData11.VectorSource.TV2;
                        UpdateVertexBuffer(ref rd, false);
                        DrawWithDrawData(rd);
                        DrawData.Dispose(rd);
                    }
                    break;
            }

            // Reset blendings since there can be ambiguousness with blendings that have alpha diminished
            SetAlphaBlend(BlendOperation.Add, Blend.SourceAlpha, Blend.InverseSourceAlpha);
            // Only paths that do not return early reach this point, so the blend reset and the
            // unbinding of texture slot 0 are skipped when the method returns false.
            m_context.PixelShader.SetShaderResource(0, null);
            return drawn;
        }

        /// <summary>
        /// Unpacks an int colour through ColorRD into components from 0 to 1: a component of 255
        /// becomes 1.0, and 128 becomes about 0.502.
        /// </summary>
        internal static Vector4 Vector4FromInt(int iVertexColor)
        {
            ColorRD col = new ColorRD(iVertexColor);
            return new Vector4(col.R / 255.0f, col.G / 255.0f, col.B / 255.0f, col.A / 255.0f);
        }

        /// <summary>
        /// Draws image with given source image layout. Does not draw outside the visible area.
        /// </summary>
        /// <param name="rectVisible">Visible rectangle, doesn't draw the outside.</param>
        /// <param name="rectTarget">Target rect for images. x and y are not used.</param>
        /// <param name="texture">Texture ID.</param>
        /// <param name="layout">Layout of the source image.</param>
        /// <param name="srcImageWidth">source image's width</param>
        /// <param name="srcImageHeight">source image's width</param>
        /// <param name="bitmapTintColor">Tint color.</param>
        /// <param name="angle">Rotation angle in degrees.</param>
        /// <param name="borderInset">Inset of the buffer check.</param>
        public override bool DrawRotatedTexturedRect(RectangleRD rectVisible, RectangleRD rectTarget, int texture, BitmapFillLayout layout, int srcImageWidth, int srcImageHeight, ColorRD bitmapTintColor, double angle, float borderInset)
        {
            // A centre anchor at the centre of the target rectangle: X 10 with width 100 puts the
            // anchor at 60.
            PointFloat anchor = new PointFloat(0.5f, 0.5f);
            PointFloat point = new PointFloat(rectTarget.X + rectTarget.Width / 2.0f, rectTarget.Y + rectTarget.Height / 2.0f);
            SizeFloat size = new SizeFloat(rectTarget.Width, rectTarget.Height);

            // Wrapping edges when needed. This is needed mostly for simple 1 rectangle background map. We're using tile when needed to have no seam in texture.
            if (layout == BitmapFillLayout.Tile && angle == 0)
            {
                // Runs when the target reaches more than one tile past the origin on the left or
                // top, or more than one tile past the visible right or bottom edge; each such edge
                // is moved inward by whole tiles only, so the tile pattern does not shift.
                if (rectTarget.Left < -srcImageWidth || rectTarget.Top < -srcImageHeight || rectVisible.Right < (rectTarget.Right - srcImageWidth) || rectVisible.Bottom < (rectTarget.Bottom - srcImageHeight))
                {
                    float left = rectTarget.Left;
                    float top = rectTarget.Top;
                    float right = rectTarget.Right;
                    float bottom = rectTarget.Bottom;

                    // For example, left -1050, visible left 0 and a tile of 100 give 1050 / 100
                    // truncated to 10, so left becomes -50.
                    if (left < rectVisible.Left - srcImageWidth)
                        left += srcImageWidth * (int)((rectVisible.Left - left) / srcImageWidth);
                    if (top < rectVisible.Top - srcImageHeight)
                        top += srcImageHeight * (int)((rectVisible.Top - top) / srcImageHeight);
                    // For example, right 2030, visible right 800 and a tile of 100 give 1230 / 100
                    // truncated to 12, so right becomes 830.
                    if (rectVisible.Right < right + srcImageWidth)
                        right -= srcImageWidth * (int)((right - rectVisible.Right) / srcImageWidth);
                    if (rectVisible.Bottom < bottom + srcImageHeight)
                        bottom -= srcImageHeight * (int)((bottom - rectVisible.Bottom) / srcImageHeight);
                    // The trimmed edges give the new centre and size that are passed on.
                    point = new PointFloat(left + (right - left) / 2, top + (bottom - top) / 2);
                    size = new SizeFloat(right - left, bottom - top);
                }
            }

            return DrawRotatedTexturedRect(anchor, point, size, texture, layout, srcImageWidth, srcImageHeight, bitmapTintColor, angle, borderInset);
        }

        /// <summary>
        /// Draws texture at given area. Won't draw outside the clipping area.
        /// </summary>
        /// <param name="textureID">Texture ID to draw.</param>
        /// <param name="left">x-location of the left side in pixels.</param>
        /// <param name="top">y-location of the top side in pixels.</param>
        /// <param name="width">Width of the image in pixels.</param>
        /// <param name="height">Height of the image in pixels.</param>
        public override void DrawTexture(int textureID, int left, int top, int width, int height)
        {
            if (textureID < 0)
            { return; }

            TextureUV tex = (m_TextureUVContainer.GetItem(textureID)) as TextureUV;
            // Nothing is drawn for a disposed texture or a missing device.
            if (IsTextureDisposed(tex) == true || m_device == null) { return; }

            // White, so the texture is drawn without tint.
            int iStableColor = ColorRD.White.ToArgb();
            TextureVector2[] arr = new TextureVector2[4];

            float x1 = tex.m_fU;
            float y1 = tex.m_fV;

            float oneHalfTexelW = 0;

            float oneHalfTexelH = 0;

            // Unlike the rotated path, the start nudge divides by the draw size: m_fU 0.5 with
            // width 99 gives 0.005.
            if (x1 != 1) { oneHalfTexelW = x1 / (width + 1); }
            if (y1 != 1) { oneHalfTexelH = y1 / (height + 1); }

            // Vertex order is bottom-left, top-left, bottom-right, top-right, which still gives
            // two triangles that cover the quad as a strip.
            arr[0] = new TextureVector2(left, top + height, 0, 1, iStableColor, oneHalfTexelW, y1);
            arr[1] = new TextureVector2(left, top, 0, 1, iStableColor, oneHalfTexelW, oneHalfTexelH);
            arr[2] = new TextureVector2(left + width, top + height, 0, 1, iStableColor, x1, y1);
            arr[3] = new TextureVector2(left + width, top, 0, 1, iStableColor, x1, oneHalfTexelH);

            // The cached draw data keeps a reference on its texture between calls. On creation it
            // takes a reference on the new ID; when the ID changes, it releases the old ID and
            // takes a reference on the new one.
            if (m_ddDrawTexture1 == null || m_ddDrawTexture1.Disposed)
            {
                m_ddDrawTexture1 = new DrawData11(this);
                m_ddDrawTexture1.PrimitiveTopology = PrimitiveTopologies.TriangleStrip;
                m_ddDrawTexture1.VertexStride = 20;
                m_ddDrawTexture1.CurrentVectorSource = DrawData11.VectorSource.TV2;
                m_ddDrawTexture1.VertexCount = 4;

                m_ddDrawTexture1.TextureID = textureID;
                if (0 <= textureID)
                {
                    m_TextureUVContainer.AddRef(textureID, 1);
                }
            }
            else if (m_ddDrawTexture1.TextureID != textureID)
            {
                if (0 <= m_ddDrawTexture1.TextureID)
                { m_TextureUVContainer.DisposeItem(m_ddDrawTexture1.TextureID); }
                m_ddDrawTexture1.TextureID = textureID;
                if (0 <= textureID)
                {
                    m_TextureUVContainer.AddRef(textureID, 1);
                }
            }

            // The array is replaced on every call and marked dirty, so the new corners are
            // uploaded even when the texture is unchanged.
            m_ddDrawTexture1.TV2 = arr;
            m_ddDrawTexture1.MarkVertexDataDirty();
            UpdateVertexBuffer(ref m_ddDrawTexture1, false);

            DrawWithDrawData(m_ddDrawTexture1);
        }

        public override void DrawTexture(int tex, int left, int top, int width, int height, bool mirrorX, bool mirrorY)
        {
            TextureUV tex1 = (m_TextureUVContainer.GetItem(tex)) as TextureUV;
            if (tex1 == null || tex1.HasTexture == false || m_device == null) { return; }

            int iStableColor = ColorRD.White.ToArgb();
            TextureVector2[] arr = new TextureVector2[4];
            // The mirrored draw uses the full 0 to 1 texture range, not m_fU and m_fV; mirroring
            // swaps the start and end, so mirrorX samples the right side of the texture at the
            // left edge.
            float x0 = 0, x2 = 1, y0 = 0, y2 = 1;
            if (mirrorX)
            {
                float t = x2;
                x2 = x0;
                x0 = t;
            }
            if (mirrorY)
            {
                float t = y0;
                y0 = y2;
                y2 = t;
            }
            // Filled out of order, so the final array is top-left, top-right, bottom-left,
            // bottom-right for the strip.
            arr[0] = new TextureVector2(left, top, 0, 1, iStableColor, x0, y0);
            arr[2] = new TextureVector2(left, top + height, 0, 1, iStableColor, x0, y2);
            arr[1] = new TextureVector2(left + width, top, 0, 1, iStableColor, x2, y0);
            arr[3] = new TextureVector2(left + width, top + height, 0, 1, iStableColor, x2, y2);
            if (m_ddDrawTextureMirror == null || m_ddDrawTextureMirror.Disposed)
            {
                m_ddDrawTextureMirror = new DrawData11(this);
                m_ddDrawTextureMirror.PrimitiveTopology = PrimitiveTopologies.TriangleStrip;
                m_ddDrawTextureMirror.VertexStride = 20;
                m_ddDrawTextureMirror.CurrentVectorSource = DrawData11.VectorSource.TV2;
                m_ddDrawTextureMirror.VertexCount = 4;
            }

            // When the ID changes, the reference on whatever ID the cached object held is released
            // and a reference on the new one is taken.
            if (m_ddDrawTextureMirror.TextureID != tex)
            {
                m_TextureUVContainer.DisposeItem(m_ddDrawTextureMirror.TextureID);
                m_TextureUVContainer.AddRef(tex, 1);
            }
            m_ddDrawTextureMirror.TextureID = tex;
            m_ddDrawTextureMirror.TV2 = arr;
            m_ddDrawTextureMirror.MarkVertexDataDirty();
            UpdateVertexBuffer(ref m_ddDrawTextureMirror, false);

            DrawWithDrawData(m_ddDrawTextureMirror);
        }

        /// <summary>
        /// Draw texture to location given in the first four arguments. Clipping occurs around the given clipping rectangle. Texture coordinates are given in clipping rectangle to the corners of given texture. It hasn't been tested if maps with source images can be used with this.
        /// </summary>
        /// <param name="textureID">Map's texture ID.</param>
        /// <param name="left">x-location of the left edge.</param>
        /// <param name="top">y-location of the row.</param>
        /// <param name="width">Map's width in pixels.</param>
        /// <param name="height">Map's height in pixels.</param>
        /// <param name="rectCopy">Rectangle used for clipping locations and texture coordinates.</param>
        /// <remarks>Affects vertex shader as texture coordinates offset may effect other DrawData objects. Affects vertex buffer as it updates vertex buffer.</remarks>
        public override bool DrawMapTexture(int textureID, int left, int top, int width, int height, ref RectangleRD rectCopy)
        {
            TextureUV tex = (m_TextureUVContainer.GetItem(textureID)) as TextureUV;
            if (IsTextureDisposed(tex)) return false;

            // The vertices sit at rectCopy, and the map is sampled over the same region: Left 100
            // and Right 300 with width 400 give U from 0.25 to 0.75. A zero width or height gives
            // infinite or NaN coordinates, because float division does not throw.
            float tu1 = (float)rectCopy.Left / width;
            float tv1 = (float)rectCopy.Top / height;
            float tu2 = (float)rectCopy.Right / width;
            float tv2 = (float)rectCopy.Bottom / height;

            TextureVector2[] arr = new TextureVector2[4];
            int iStableColor = ColorRD.White.ToArgb();

            arr[0].X = rectCopy.Left; arr[0].Y = rectCopy.Top;
            arr[0].tex.X = tu1; arr[0].tex.Y = tv1;
            arr[0].Color = iStableColor;

            arr[1].X = rectCopy.Right; arr[1].Y = rectCopy.Top;
            arr[1].tex.X = tu2; arr[1].tex.Y = tv1;
            arr[1].Color = iStableColor;

            arr[2].X = rectCopy.Left; arr[2].Y = rectCopy.Bottom;
            arr[2].tex.X = tu1; arr[2].tex.Y = tv2;
            arr[2].Color = iStableColor;

            arr[3].X = rectCopy.Right; arr[3].Y = rectCopy.Bottom;
            arr[3].tex.X = tu2; arr[3].tex.Y = tv2;
            arr[3].Color = iStableColor;

            // Before a replacement draw data is made, a disposed object's vertex buffer is
            // detached and disposed.
            if (m_ddDrawMapTexture == null || m_ddDrawMapTexture.Disposed)
            {
                if (m_ddDrawMapTexture != null && m_ddDrawMapTexture.VertexBuffer != null)
                {
                    BufferWrapper vb = m_ddDrawMapTexture.VertexBuffer;
                    m_ddDrawMapTexture.VertexBuffer = null;
                    ((IDisposable)vb).Dispose();
                }
                m_ddDrawMapTexture = new DrawData11(this);
                m_ddDrawMapTexture.PrimitiveTopology = PrimitiveTopologies.TriangleStrip;
                m_ddDrawMapTexture.VertexStride = 20;
                m_ddDrawMapTexture.CurrentVectorSource = DrawData11.VectorSource.TV2;
                m_ddDrawMapTexture.VertexCount = 4;
            }

            // SampleCount larger than 1 - we'll need to resolve to non-multi sample texture since map texture won't have AA to use in shaders and draw-method later.
            if (1 < tex.m_texture.Description.SampleDescription.Count)
            {
                // A multisampled texture is resolved into a single-sample copy with the same size,
                // format, flags and mip levels. The old texture is then disposed and replaced
                // inside the TextureUV, so later draws use the copy and this step does not repeat
                // for that texture.
                Texture2DDescription desc = tex.m_texture.Description;
                Texture2DDescription dest = new Texture2DDescription();
                dest.ArraySize = 1;
                dest.BindFlags = desc.BindFlags;
                dest.CpuAccessFlags = desc.CpuAccessFlags;
                dest.Format = desc.Format;
                dest.Height = desc.Height;
                dest.MipLevels = desc.MipLevels;
                dest.OptionFlags = desc.OptionFlags;
                dest.SampleDescription.Count = 1;
                dest.SampleDescription.Quality = 0;
                dest.Usage = desc.Usage;
                dest.Width = desc.Width;
                Texture2D texDest = new Texture2D(m_device, dest);
                m_context.ResolveSubresource(tex.m_texture, 0, texDest, 0, desc.Format);
                DisposeItem<Texture2D>(ref tex.m_texture);
                tex.m_texture = texDest;
            }

            // Moves the reference count to the new ID only when the map texture changes.
            if (m_ddDrawMapTexture.TextureID != textureID)
            {
                m_TextureUVContainer.DisposeItem(m_ddDrawMapTexture.TextureID);
                m_TextureUVContainer.AddRef(textureID, 1);
                m_ddDrawMapTexture.TextureID = textureID;
            }

            // New vertices are uploaded and drawn on every call; the method then reports true.
            m_ddDrawMapTexture.TV2 = arr;
            m_ddDrawMapTexture.MarkVertexDataDirty();
            UpdateVertexBuffer(ref m_ddDrawMapTexture, false);
            DrawWithDrawData(m_ddDrawMapTexture);

            return true;
        }
    }
}

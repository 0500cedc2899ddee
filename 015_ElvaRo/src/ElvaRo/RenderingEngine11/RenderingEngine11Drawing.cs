/*
 * Draws rotated rectangles for the Direct3D 11 renderer. Each drawing method first builds the
 * rectangle's corners around a pivot, then rotates them about Z and moves them to a screen
 * location with one matrix. It writes the vertices into a DrawData11, fills its vertex buffer with
 * UpdateVertexBuffer and draws it with DrawWithDrawData. The solid version makes a gradient-filled
 * triangle list with an optional border ring and returns the fill's screen bounds. The textured
 * version picks UVs, sampler address modes and sometimes a clip rect by layout. The rectangle
 * overload turns a target rect into a centre-anchored call, first trimming far-reaching unrotated
 * tiles.
 */
using System;
using System.Drawing;


using RED = ElvaRo.RenderingDefinitions;

using ElvaRo.RenderingEngine;

using SharpDX;
using SharpDX.DXGI;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;

namespace ElvaRo.RenderingEngine11
{
    internal partial class RenderingEngine11 : ElvaRo.RenderingEngine.RenderingEngineBase, ElvaRo.RenderingDefinitions.IDebugRE
    {
        /// <summary>
        /// Returns RectangleRD.Empty when the device is gone; otherwise it returns the axis-aligned
        /// bounds of the rotated fill quad. For an Inner border that is the shrunken inner quad.
        /// Example: anchor (0.5,0.5), size 100x40, location (200,100), angle 0 gives corners
        /// (-50,-20)..(50,20). After the move they span (150,80)..(250,120), so the result is
        /// (150,80,100,40).
        /// </summary>
        public override RED.RectangleRD DrawRotatedRectBordered(RED.PointFloat anchor, RED.PointFloat location, RED.SizeFloat size, RED.ColorRD colorStart, RED.ColorRD colorStop, RED.Direction fillDirection, Double angle, RED.BorderType borderStyle, float borderW, RED.ColorRD colorBorderStart, RED.ColorRD colorBorderStop)
        {
            RED.RectangleRD rectResult = RED.RectangleRD.Empty;

            // check if device has been disposed
            if (m_device == null)
                return rectResult;

            // get quad dimensions
            float quadWidth = size.Width;
            float quadHeight = size.Height;

            // convert double angle to float angle
            float dAngleRadians = -(float)(0.017453292519943295 * angle);

            // v2Anchor holds the screen location that the quad pivots around and is moved to. The
            // anchor parameter is different: it is a fraction of the size.
            SharpDX.Vector2 v2Anchor = new SharpDX.Vector2(location.X, location.Y);

            // create quads

            // Quad
            int nQuad = 4;

            // Corners are relative to the pivot. Anchor (0,0) puts the pivot at the upper left
            // corner and (0.5,0.5) at the centre. The order upper left, upper right, lower right,
            // lower left is indexed directly by the triangle and border code below.
            SharpDX.Vector2[] vectorQuad = new SharpDX.Vector2[nQuad];
            // upper left
            vectorQuad[0].X = -anchor.X * quadWidth;
            vectorQuad[0].Y = -anchor.Y * quadHeight;
            // upper right
            vectorQuad[1].X = (1 - anchor.X) * quadWidth;
            vectorQuad[1].Y = -anchor.Y * quadHeight;
            // lower right
            vectorQuad[2].X = (1 - anchor.X) * quadWidth;
            vectorQuad[2].Y = (1 - anchor.Y) * quadHeight;
            // lower left
            vectorQuad[3].X = -anchor.X * quadWidth;
            vectorQuad[3].Y = (1 - anchor.Y) * quadHeight;

            // Outer quad (border outside line)
            SharpDX.Vector2[] vectorOuter = null;
            // The outer quad grows by borderW on every side before rotation. Because it is then
            // rotated with the same matrix, the border keeps an even width at any angle.
            if (borderStyle == RED.BorderType.Outer && borderW > 0)
            {
                vectorOuter = new SharpDX.Vector2[nQuad];
                // upper left
                vectorOuter[0].X = vectorQuad[0].X - borderW;
                vectorOuter[0].Y = vectorQuad[0].Y - borderW;
                // upper right
                vectorOuter[1].X = vectorQuad[1].X + borderW;
                vectorOuter[1].Y = vectorQuad[1].Y - borderW;
                // lower right
                vectorOuter[2].X = vectorQuad[2].X + borderW;
                vectorOuter[2].Y = vectorQuad[2].Y + borderW;
                // lower left
                vectorOuter[3].X = vectorQuad[3].X - borderW;
                vectorOuter[3].Y = vectorQuad[3].Y + borderW;
            }

            // Inner quad (border inside line)
            SharpDX.Vector2[] vectorInner = null;
            // The inner quad shrinks by borderW on every side. With this style the fill is drawn
            // inside it, so the overall footprint stays the same size.
            if (borderStyle == RED.BorderType.Inner && borderW > 0)
            {
                vectorInner = new SharpDX.Vector2[nQuad];
                // upper left
                vectorInner[0].X = vectorQuad[0].X + borderW;
                vectorInner[0].Y = vectorQuad[0].Y + borderW;
                // upper right
                vectorInner[1].X = vectorQuad[1].X - borderW;
                vectorInner[1].Y = vectorQuad[1].Y + borderW;
                // lower right
                vectorInner[2].X = vectorQuad[2].X - borderW;
                vectorInner[2].Y = vectorQuad[2].Y - borderW;
                // lower left
                vectorInner[3].X = vectorQuad[3].X + borderW;
                vectorInner[3].Y = vectorQuad[3].Y - borderW;
            }

            // rotate and translate
            SharpDX.Matrix matrixrotateTranslate 
                = SharpDX.Matrix.RotationZ(dAngleRadians) * SharpDX.Matrix.Translation(v2Anchor.X, v2Anchor.Y, 0);

            // All three arrays are transformed in place with one matrix, so matching corners stay
            // aligned. In SharpDX's row-vector convention, RotationZ * Translation rotates about
            // the pivot first and then moves to the location.
            SharpDX.Vector2.TransformCoordinate(vectorQuad, ref matrixrotateTranslate, vectorQuad);
            if (vectorOuter != null)
                SharpDX.Vector2.TransformCoordinate(vectorOuter, ref matrixrotateTranslate, vectorOuter);
            if (vectorInner != null)
                SharpDX.Vector2.TransformCoordinate(vectorInner, ref matrixrotateTranslate, vectorInner);

            // Compute amount of triangles
            int nTriangles = 2;	// the quad consists of 2 triangles

            // the border consists of 8 triangles
            if (vectorOuter != null)
                nTriangles += 8;
            // borderStyle has only one value, so at most one of the two border arrays exists. That
            // gives 2 or 10 triangles, which is 6 or 30 vertices, and exactly fills vAll.
            if (vectorInner != null)
                nTriangles += 8;

            // total vertices count
            int nVerts = nTriangles * 3;  // three vertices per triangle
            Vector2ColorInt[] vAll = new Vector2ColorInt[nVerts];

            // source colours
            int icStart = colorStart.ToArgb();
            // Both colours are packed as ARGB ints, the colour format each Vector2ColorInt vertex
            // stores.
            int icStop = colorStop.ToArgb();
            // if the fill direction is none, then use the same colour for start and end
            if (fillDirection == RED.Direction.None)
                icStop = icStart;

            // colors for vertices
            int iUL = icStart;
            // These defaults match Down: start colour on the top corners, stop colour on the
            // bottom ones. They stay in place for None, where both colours are equal, and for any
            // direction value not tested below.
            int iLR = icStop;
            int iLL = icStop;
            int iUR = icStart;

            // Colours are tied to corner indices before rotation, so the gradient turns with the
            // quad. Down and Vertical run top to bottom; Up reverses that. Right and Horizontal
            // run left to right; Left reverses that.
            if (fillDirection == RED.Direction.Down || fillDirection == RED.Direction.Vertical)
            {
                iUL = icStart;
                iLR = icStop;
                iLL = icStop;
                iUR = icStart;
            }
            else if (fillDirection == RED.Direction.Up)
            {
                iUL = icStop;
                iLR = icStart;
                iLL = icStart;
                iUR = icStop;
            }
            else if (fillDirection == RED.Direction.Right || fillDirection == RED.Direction.Horizontal)
            {
                iUL = icStart;
                iLR = icStop;
                iLL = icStart;
                iUR = icStop;
            }
            else if (fillDirection == RED.Direction.Left)
            {
                iUL = icStop;
                iLR = icStart;
                iLL = icStop;
                iUR = icStart;
            }


            int iv = 0;
            SharpDX.Vector2[] vectorMain = null;
            SharpDX.Vector2[] vectorBorder = null;

            // Inner: the fill is the inner quad and the border ring lies between it and the quad's
            // own edge. Outer: the fill is the quad and the ring lies outside it. The Outer test
            // does not check borderW, but for borderW <= 0 vectorOuter is null, so vectorBorder
            // stays null and no ring is drawn.
            if (borderStyle == RED.BorderType.Inner && borderW > 0)
            {
                vectorMain = vectorInner;
                vectorBorder = vectorQuad;
            }
            else if (borderStyle == RED.BorderType.Outer)
            {
                vectorMain = vectorQuad;
                vectorBorder = vectorOuter;
            }
            else
            {
                vectorMain = vectorQuad;
            }

            // Rect
            float xRectMin = Single.MaxValue;
            float xRectMax = Single.MinValue;
            float yRectMin = Single.MaxValue;
            float yRectMax = Single.MinValue;
            for (int k = 0; k < nQuad; k++)
            {
                if (vectorMain[k].X < xRectMin)
                    xRectMin = vectorMain[k].X;
                if (vectorMain[k].X > xRectMax)
                    xRectMax = vectorMain[k].X;
                if (vectorMain[k].Y < yRectMin)
                    yRectMin = vectorMain[k].Y;
                if (vectorMain[k].Y > yRectMax)
                    yRectMax = vectorMain[k].Y;
            }
            rectResult = new RED.RectangleRD(xRectMin, yRectMin, xRectMax - xRectMin, yRectMax - yRectMin);

            // main quad as two triangles
            vAll[iv].Color = iUL;
            vAll[iv].X = vectorMain[0].X;
            vAll[iv++].Y = vectorMain[0].Y;

            vAll[iv].Color = iUR;
            vAll[iv].X = vectorMain[1].X;
            vAll[iv++].Y = vectorMain[1].Y;

            vAll[iv].Color = iLR;
            vAll[iv].X = vectorMain[2].X;
            vAll[iv++].Y = vectorMain[2].Y;

            vAll[iv].Color = iLR;
            vAll[iv].X = vectorMain[2].X;
            vAll[iv++].Y = vectorMain[2].Y;

            vAll[iv].Color = iLL;
            vAll[iv].X = vectorMain[3].X;
            vAll[iv++].Y = vectorMain[3].Y;

            vAll[iv].Color = iUL;
            vAll[iv].X = vectorMain[0].X;
            vAll[iv++].Y = vectorMain[0].Y;

            if (vectorBorder != null)
            {
                // vectorBorder is always the outer edge of the ring and vectorMain its inner edge.
                // The ring is four strips of two triangles each, in order top, right, bottom,
                // left. Each vertex gets one of the two border colours exactly as written here, so
                // changing an entry changes the border's gradient.
                int icOut = colorBorderStart.ToArgb();
                int icIn = colorBorderStop.ToArgb();

                // upper triangle
                vAll[iv].Color = icOut;
                vAll[iv].X = vectorBorder[0].X;
                vAll[iv++].Y = vectorBorder[0].Y;

                vAll[iv].Color = icIn;
                vAll[iv].X = vectorMain[1].X;
                vAll[iv++].Y = vectorMain[1].Y;

                vAll[iv].Color = icIn;
                vAll[iv].X = vectorMain[0].X;
                vAll[iv++].Y = vectorMain[0].Y;

                vAll[iv].Color = icOut;
                vAll[iv].X = vectorBorder[0].X;
                vAll[iv++].Y = vectorBorder[0].Y;

                vAll[iv].Color = icOut;
                vAll[iv].X = vectorBorder[1].X;
                vAll[iv++].Y = vectorBorder[1].Y;

                vAll[iv].Color = icIn;
                vAll[iv].X = vectorMain[1].X;
                vAll[iv++].Y = vectorMain[1].Y;

                vAll[iv].Color = icOut;
                vAll[iv].X = vectorMain[1].X;
                vAll[iv++].Y = vectorMain[1].Y;

                vAll[iv].Color = icIn;
                vAll[iv].X = vectorBorder[1].X;
                vAll[iv++].Y = vectorBorder[1].Y;

                vAll[iv].Color = icOut;
                vAll[iv].X = vectorMain[2].X;
                vAll[iv++].Y = vectorMain[2].Y;

                vAll[iv].Color = icIn;
                vAll[iv].X = vectorBorder[1].X;
                vAll[iv++].Y = vectorBorder[1].Y;

                vAll[iv].Color = icIn;
                vAll[iv].X = vectorBorder[2].X;
                vAll[iv++].Y = vectorBorder[2].Y;

                vAll[iv].Color = icOut;
                vAll[iv].X = vectorMain[2].X;
                vAll[iv++].Y = vectorMain[2].Y;

                vAll[iv].Color = icIn;
                vAll[iv].X = vectorBorder[2].X;
                vAll[iv++].Y = vectorBorder[2].Y;

                vAll[iv].Color = icOut;
                vAll[iv].X = vectorMain[3].X;
                vAll[iv++].Y = vectorMain[3].Y;

                vAll[iv].Color = icOut;
                vAll[iv].X = vectorMain[2].X;
                vAll[iv++].Y = vectorMain[2].Y;

                vAll[iv].Color = icIn;
                vAll[iv].X = vectorBorder[2].X;
                vAll[iv++].Y = vectorBorder[2].Y;

                vAll[iv].Color = icIn;
                vAll[iv].X = vectorBorder[3].X;
                vAll[iv++].Y = vectorBorder[3].Y;

                vAll[iv].Color = icOut;
                vAll[iv].X = vectorMain[3].X;
                vAll[iv++].Y = vectorMain[3].Y;

                vAll[iv].Color = icOut;
                vAll[iv].X = vectorBorder[0].X;
                vAll[iv++].Y = vectorBorder[0].Y;

                vAll[iv].Color = icIn;
                vAll[iv].X = vectorMain[0].X;
                vAll[iv++].Y = vectorMain[0].Y;

                vAll[iv].Color = icOut;
                vAll[iv].X = vectorBorder[3].X;
                vAll[iv++].Y = vectorBorder[3].Y;

                vAll[iv].Color = icIn;
                vAll[iv].X = vectorMain[0].X;
                vAll[iv++].Y = vectorMain[0].Y;

                vAll[iv].Color = icIn;
                vAll[iv].X = vectorMain[3].X;
                vAll[iv++].Y = vectorMain[3].Y;

                vAll[iv].Color = icOut;
                vAll[iv].X = vectorBorder[3].X;
                vAll[iv++].Y = vectorBorder[3].Y;
            }


            // create single drawdata from the vertices of all quads
            bool bAALaststate = m_AntiAliasState == RenderingEngineBase.AntialiasState.Enabled;
            if (angle % 90 != 0)
                EnableAntiAlias(true);

            // A fresh DrawData11 is used for every call and disposed after the draw, so nothing
            // from this call is kept.
            DrawData11 dd = new DrawData11(this);
            dd.PrimitiveTopology = PrimitiveTopology.TriangleList;
            dd.V2CI = vAll;
            dd.VertexCount = vAll.Length;
            // A stride of 12 fits two floats and one int colour per vertex, the fields written
            // into vAll above.
            dd.VertexStride = 12;
            dd.CurrentVectorSource = DrawData11.VectorSource.V2CI;

            // The vertex buffer must be filled from dd before DrawWithDrawData is called, since
            // the draw reads dd.
            UpdateVertexBuffer(ref dd, false);

            // draw whole rot rect
            DrawWithDrawData(dd);

            // cleanup
            DrawData.Dispose(dd);
            if (angle % 90 != 0)
                EnableAntiAlias(bAALaststate);

            return rectResult;
        }

        /// <summary>
        /// Returns false for a negative texture ID, a null device, an ID with no TextureUV entry,
        /// or a tile layout with no vertices. These early returns skip the alpha blend and shader
        /// resource reset at the end. Every other path returns true, including an unknown layout,
        /// which draws nothing.
        /// </summary>
        public override bool DrawRotatedTexturedRect(RED.PointFloat anchor, RED.PointFloat location, RED.SizeFloat size, int textureID, RED.BitmapFillLayout layout, int srcImageWidth, int srcImageHeight, RED.ColorRD bitmapTintColor, Double angle, float borderInset)
        {
            bool bResult = false;

            // check if this is an invalid texture or if the device has been disposed of
            if ((textureID < 0) || (m_device == null))
                return bResult;
            
            bResult = true;

            // Draw a textured quad
            float quadWidth = size.Width;
            float quadHeight = size.Height;

            // convert double angle to float angle
            float angleRadians = -(float)(0.017453292519943295 * angle);
            // xnaPosition is the pivot's screen location; the Stretch layout may set it to (0,0)
            // when it already works in screen coordinates.
            SharpDX.Vector2 xnaPosition = new SharpDX.Vector2(location.X, location.Y);

            // m_fU and m_fV are used as the right and bottom texture coordinates of the image
            // inside its texture, so a value below 1 means the image fills only part of it.
            TextureUV texUV = m_TextureUVContainer.GetItem(textureID) as TextureUV;
            if (texUV == null) return false;

            // texture vectors are computed differently for different layouts
            TextureVector2[] texV2 = null;
            float textureWidth = srcImageWidth;
            float textureHeight = srcImageHeight;
            int vertexCount = 0;
            int color = bitmapTintColor.ToArgb();

            // Check insets
            if (borderInset < 0) borderInset = 0;

            switch (layout)
            {
                case RED.BitmapFillLayout.Center:
                    {

                        // Center draws the image at its own size but never larger than the quad,
                        // so a bigger image is cropped. Example: a 64x64 image in a 100x40 quad
                        // gives a 64x40 area, or corners x ±32 and y ±20 about a centre anchor,
                        // before the inset moves each edge inward.
                        float relWidth = Math.Min(textureWidth, quadWidth);
                        float relHeight = Math.Min(textureHeight, quadHeight);

                        int nQuad = 4;
                        SharpDX.Vector2[] vectorQuad = new SharpDX.Vector2[nQuad];
                        // upper left
                        vectorQuad[0].X = -anchor.X * relWidth + borderInset;
                        vectorQuad[0].Y = -anchor.Y * relHeight + borderInset;
                        // upper right
                        vectorQuad[1].X = (1 - anchor.X) * relWidth - borderInset;
                        vectorQuad[1].Y = -anchor.Y * relHeight + borderInset;
                        // lower right
                        vectorQuad[2].X = (1 - anchor.X) * relWidth - borderInset;
                        vectorQuad[2].Y = (1 - anchor.Y) * relHeight - borderInset;
                        // lower left
                        vectorQuad[3].X = -anchor.X * relWidth + borderInset;
                        vectorQuad[3].Y = (1 - anchor.Y) * relHeight - borderInset;

                        SharpDX.Matrix matrixrotateTranslate = SharpDX.Matrix.RotationZ(angleRadians) * SharpDX.Matrix.Translation(xnaPosition.X, xnaPosition.Y, 0);

                        SharpDX.Vector2.TransformCoordinate(vectorQuad, ref matrixrotateTranslate, vectorQuad);

                        // Set texture vector coordinates
                        float uTexUL = 0;  // left U
                        float uTexUR = texUV.m_fU;  // right U
                        float uTexLL = 0;  // top V
                        float uTexLR = texUV.m_fV;  // bottom V

                        // When the image does not reach the texture's right or bottom edge, the
                        // start coordinate is offset by the end value over the image size plus
                        // one. For example, 0.5 with a width of 63 gives 0.5/64, about 0.0078.
                        if (uTexUR != 1)
                            uTexUL = uTexUR / (srcImageWidth + 1);

                        if (uTexLR != 1)
                            uTexLL = uTexLR / (srcImageHeight + 1);

                        // When the quad is narrower or shorter than the image, the UV window is
                        // centred instead, overriding the offset above. Example: image 64, quad
                        // 40, m_fU 1 gives start 24/128 = 0.1875 and end 0.8125, the middle 40/64
                        // of the image.
                        if (quadWidth < textureWidth)
                        {
                            uTexUL = texUV.m_fU * (textureWidth - quadWidth) / (2.0f * textureWidth);
                            uTexUR = texUV.m_fU - uTexUL;
                        }
                        if (quadHeight < textureHeight)
                        {
                            uTexLL = texUV.m_fV * (textureHeight - quadHeight) / (2.0f * textureHeight);
                            uTexLR = texUV.m_fV - uTexLL;
                        }

                        // create DrawData if it does not exist
                        if (m_ddDrawRotatedTexturedRect == null)
                        {
                            m_ddDrawRotatedTexturedRect = new DrawData11(this);
                            m_ddDrawRotatedTexturedRect.TV2 = new TextureVector2[4];
                        }
                        else
                        {
                            // this condition should never be TRUE
                            if (m_ddDrawRotatedTexturedRect.TV2 == null || !(m_ddDrawRotatedTexturedRect.TV2.Length == 4))
                                m_ddDrawRotatedTexturedRect.TV2 = new TextureVector2[4];

                            m_ddDrawRotatedTexturedRect.MarkVertexDataDirty();
                        }

                        m_ddDrawRotatedTexturedRect.TextureID = textureID;
                        // On every Center call the texture is AddRef'd before the draw and
                        // DisposeItem is called for it after the draw.
                        m_TextureUVContainer.AddRef(textureID, 1);

                        // Populate the triangle strips
                        vertexCount = 2 * 2;

                        texV2 = m_ddDrawRotatedTexturedRect.TV2;

                        // Triangle-strip order is upper left, upper right, lower left, lower
                        // right. The strip then forms the triangles (UL,UR,LL) and (UR,LL,LR); the
                        // list order used by the solid fill would not work here.
                        texV2[0] = new TextureVector2(vectorQuad[0].X, vectorQuad[0].Y, 0f, 1f, color, uTexUL, uTexLL);
                        texV2[1] = new TextureVector2(vectorQuad[1].X, vectorQuad[1].Y, 0f, 1f, color, uTexUR, uTexLL);
                        texV2[2] = new TextureVector2(vectorQuad[3].X, vectorQuad[3].Y, 0f, 1f, color, uTexUL, uTexLR);
                        texV2[3] = new TextureVector2(vectorQuad[2].X, vectorQuad[2].Y, 0f, 1f, color, uTexUR, uTexLR);

                        m_ddDrawRotatedTexturedRect.PrimitiveTopology = PrimitiveTopology.TriangleStrip;
                        m_ddDrawRotatedTexturedRect.VertexCount = texV2.Length;
                        m_ddDrawRotatedTexturedRect.VertexStride = 24;
                        m_ddDrawRotatedTexturedRect.CurrentVectorSource = DrawData11.VectorSource.TV2;

                        UpdateVertexBuffer(ref m_ddDrawRotatedTexturedRect, false);
                        DrawWithDrawData(m_ddDrawRotatedTexturedRect);

                        m_TextureUVContainer.DisposeItem(textureID);
                        break;
                    }

                // Stretch maps the image's whole used UV range, 0 to m_fU and 0 to m_fV, onto the
                // quad whatever its size.
                case RED.BitmapFillLayout.Stretch:
                    {
                        int nQuad = 4;


                        SharpDX.Vector2[] vectorQuad = new SharpDX.Vector2[nQuad];
                        // upper left
                        vectorQuad[0].X = -anchor.X * quadWidth;
                        vectorQuad[0].Y = -anchor.Y * quadHeight;
                        // upper right
                        vectorQuad[1].X = (1.0f - anchor.X) * quadWidth;
                        vectorQuad[1].Y = -anchor.Y * quadHeight;
                        // lower right
                        vectorQuad[2].X = (1.0f - anchor.X) * quadWidth;
                        vectorQuad[2].Y = (1.0f - anchor.Y) * quadHeight;
                        // lower left
                        vectorQuad[3].X = -anchor.X * quadWidth;
                        vectorQuad[3].Y = (1.0f - anchor.Y) * quadHeight;

                        float uTexUL = 0;  // upper left U
                        float vTexUL = 0;  // upper left V

                        float uTexLR = texUV.m_fU;  // lower right U
                        float vTexLR = texUV.m_fV;  // lower right V

                        // quad is much larger than the back buffer: draw only the visible part
                        if (angleRadians == 0 &&
                            vectorQuad[0].X < -m_iBackBufferW &&
                            vectorQuad[2].X > m_iBackBufferW * 2 &&
                            vectorQuad[0].Y < -m_iBackBufferH &&
                            vectorQuad[2].Y > m_iBackBufferH * 2)
                        {
                            // The image's upper left is taken as the location minus half the size,
                            // which holds for a centre anchor. Example: quadWidth 10000,
                            // location.X 400, no margins and a back buffer 800 wide gives -4600.
                            // Then uTexUL is 4600/10000 = 0.46 and uTexLR is 0.46 + 800/10000 =
                            // 0.54.
                            float xBitmapUL = location.X - quadWidth / 2.0f;
                            float yBitmapUL = location.Y - quadHeight / 2.0f;

                            vectorQuad[0].X = m_iMarginLeft;
                            vectorQuad[0].Y = m_iMarginTop;
                            vectorQuad[1].X = m_iBackBufferW - m_iMarginRight;
                            vectorQuad[1].Y = m_iMarginTop;
                            vectorQuad[2].X = m_iBackBufferW - m_iMarginRight;
                            vectorQuad[2].Y = m_iBackBufferH - m_iMarginBottom;
                            vectorQuad[3].X = m_iMarginLeft;
                            vectorQuad[3].Y = m_iBackBufferH - m_iMarginBottom;

                            uTexUL = (m_iMarginLeft - xBitmapUL) / quadWidth;
                            vTexUL = (m_iMarginTop - yBitmapUL) / quadHeight;

                            uTexLR = uTexUL + (m_iBackBufferW - (m_iMarginLeft + m_iMarginRight)) / quadWidth;
                            vTexLR = vTexUL + (m_iBackBufferH - (m_iMarginTop + m_iMarginBottom)) / quadHeight;

                            // The replacement corners are already in screen coordinates, so the
                            // translation is set to zero.
                            xnaPosition = new SharpDX.Vector2(0, 0);

                            // Border addressing applies to texture slot 0 and is not reset before
                            // this method returns.
                            SetSamplerState(0, RED.SamplerState.AddressU, RED.TextureAddress.Border);
                            SetSamplerState(0, RED.SamplerState.AddressV, RED.TextureAddress.Border);
                        }

                        SharpDX.Matrix matrixrotateTranslate = SharpDX.Matrix.RotationZ(angleRadians) * SharpDX.Matrix.Translation(xnaPosition.X, xnaPosition.Y, 0);

                        SharpDX.Vector2.TransformCoordinate(vectorQuad, ref matrixrotateTranslate, vectorQuad);

                        // create drawdata for obj
                        vertexCount = 2 * 2;

                        // Unlike Center, Stretch builds a new vertex array and DrawData11 on each
                        // call and disposes the DrawData11 after drawing.
                        texV2 = new TextureVector2[4];
                        texV2[0] = new TextureVector2(vectorQuad[0].X, vectorQuad[0].Y, 0.0f, 1, color, uTexUL, vTexUL);
                        texV2[1] = new TextureVector2(vectorQuad[1].X, vectorQuad[1].Y, 0.0f, 1, color, uTexLR, vTexUL);
                        texV2[2] = new TextureVector2(vectorQuad[3].X, vectorQuad[3].Y, 0.0f, 1, color, uTexUL, vTexLR);
                        texV2[3] = new TextureVector2(vectorQuad[2].X, vectorQuad[2].Y, 0.0f, 1, color, uTexLR, vTexLR);

                        DrawData11 dd = new DrawData11(this);
                        dd.TV2 = texV2;
                        dd.TextureID = textureID;
                        m_TextureUVContainer.AddRef(textureID, 1);

                        dd.PrimitiveTopology = PrimitiveTopology.TriangleStrip;
                        dd.VertexCount = texV2.Length;
                        dd.VertexStride = 24;
                        dd.CurrentVectorSource = DrawData11.VectorSource.TV2;

                        UpdateVertexBuffer(ref dd, false);

                        // Draw whole texture
                        DrawWithDrawData(dd);

                        // cleanup
                        DrawData.Dispose(dd);

                        break;
                    }
                case RED.BitmapFillLayout.Tile:
                    {
                        // Tile counts round up, so a 250-wide quad with 100-wide images needs 3
                        // columns. A zero image size leaves one tile on that axis.
                        int nTilesX = 1;
                        if (srcImageWidth > 0)
                            nTilesX = (int)Math.Ceiling((double)quadWidth / (double)srcImageWidth);

                        int nTilesY = 1;
                        if (srcImageHeight > 0)
                            nTilesY = (int)Math.Ceiling((double)quadHeight / (double)srcImageHeight);

                        // since this is a tiled fill, the same number of vertices are required
                        // for each tile, so they all can be stored in a single triangle list
                        vertexCount = nTilesY * nTilesX * 2;
                        int nQuad = nTilesX * nTilesY;

                        SharpDX.Vector2[] vectorQuad = new SharpDX.Vector2[4 * Math.Max(nQuad, 0)];
                        int iQuad = 0;

                        // check vertex count, if invalid, this is an error
                        if (vertexCount < 1)
                        {
                            return false;
                        }

                        // image top
                        float fImageT = -anchor.Y * quadHeight + 0.5f;
                        // image left
                        float fImageL = -anchor.X * quadWidth + 0.5f;

                        // With rotation, each tile becomes its own pair of triangles. Tile corners
                        // are built unrotated, all rotated by one matrix, and then copied into the
                        // list in the order upper left, upper right, lower left, lower left, upper
                        // right, lower right. That order matches the texture coordinates written
                        // in the loop.
                        if (angle != 0)
                        {
                            // Set texture vector coordinates
                            float uTexUL = 0;  // upper left U
                            float vTexUL = 0;  // upper left V

                            float uTexLR = texUV.m_fU;  // lower right U
                            float vTexLR = texUV.m_fV;  // lower right V

                            texV2 = new TextureVector2[vertexCount * 3];
                            int iVertexOffset = 0;

                            // The same start offset used by Center is computed once here, and
                            // every tile uses it.
                            if (uTexLR != 1)
                                uTexUL = uTexLR / (srcImageWidth + 1f);
                            if (vTexLR != 1)
                                vTexUL = vTexLR / (srcImageHeight + 1f);

                            // populate texture & vertex vectors in the same order

                            float fth = 0, ftw = 0, fBh = 0, fBw = 0, fvu = 0, fvl = 0, fsu = 0, fsl = 0;

                            // each tile is drawn as two triangles
                            for (int nx = 0; nx < nTilesX; nx++)
                            {
                                // Columns form the outer loop and rows the inner one in both the
                                // corner pass and the copy pass below, so tile nQ's four corners
                                // line up with its six list vertices.
                                for (int ny = 0; ny < nTilesY; ny++)
                                {
                                    // fth holds the tile's left x and ftw its top y. Inner tiles
                                    // span a whole image and use the full m_fU and m_fV.
                                    fth = fImageL + textureWidth * nx;
                                    ftw = fImageT + textureHeight * ny;

                                    // The last column ends at the quad's right edge, and its right
                                    // U is scaled by the part of the image shown. Example:
                                    // quadWidth 250, image 100, m_fU 1 puts the third column at
                                    // 200..250 with uTexLR 0.5.
                                    if (nx == nTilesX - 1)
                                    {
                                        fBw = fImageL + quadWidth;
                                        uTexLR = texUV.m_fU * (fBw - fth) / textureWidth;
                                    }
                                    else
                                    {
                                        fBw = fth + textureWidth;
                                        uTexLR = texUV.m_fU;
                                    }

                                    if (ny == nTilesY - 1)
                                    {
                                        fBh = fImageT + quadHeight;
                                        vTexLR = texUV.m_fV * (fBh - ftw) / textureHeight;
                                    }
                                    else
                                    {
                                        fBh = ftw + textureHeight;
                                        vTexLR = texUV.m_fV;
                                    }

                                    fvl = ftw;
                                    fvu = fth;
                                    fsl = fBw;
                                    fsu = fBh;

                                    // Positions are cut to whole pixels by the int casts before
                                    // rotation. The four corners of each tile go in the order
                                    // upper left, upper right, lower right, lower left.
                                    vectorQuad[iVertexOffset].X = (int)fth;
                                    vectorQuad[iVertexOffset++].Y = (int)ftw;
                                    vectorQuad[iVertexOffset].X = (int)fBw;
                                    vectorQuad[iVertexOffset++].Y = (int)fvl;
                                    vectorQuad[iVertexOffset].X = (int)fsl;
                                    vectorQuad[iVertexOffset++].Y = (int)fsu;
                                    vectorQuad[iVertexOffset].X = (int)fvu;
                                    vectorQuad[iVertexOffset++].Y = (int)fBh;

                                    // Positions start as -1 and are replaced after the rotation
                                    // pass; this pass sets only colour and texture coordinates.
                                    texV2[iQuad++] = new TextureVector2(-1, -1, 0.0f, 1, color, uTexUL, vTexUL);  // upper left
                                    texV2[iQuad++] = new TextureVector2(-1, -1, 0.0f, 1, color, uTexLR, vTexUL);  // upper right
                                    texV2[iQuad++] = new TextureVector2(-1, -1, 0.0f, 1, color, uTexUL, vTexLR);
                                    texV2[iQuad++] = new TextureVector2(-1, -1, 0.0f, 1, color, uTexUL, vTexLR);
                                    texV2[iQuad++] = new TextureVector2(-1, -1, 0.0f, 1, color, uTexLR, vTexUL);
                                    texV2[iQuad++] = new TextureVector2(-1, -1, 0.0f, 1, color, uTexLR, vTexLR);
                                }
                            }

                            // Apply rotation
                            SharpDX.Matrix matrixrotateTranslate = SharpDX.Matrix.RotationZ(angleRadians) * SharpDX.Matrix.Translation(xnaPosition.X, xnaPosition.Y, 0);

                            SharpDX.Vector2.TransformCoordinate(vectorQuad, ref matrixrotateTranslate, vectorQuad);

                            iQuad = 0;
                            // we need to modify vertex positions only, not texture coordinates
                            for (int nQ = 0; nQ < nQuad; nQ++)
                            {
                                // Corners 0, 1 and 3 make the first triangle and 3, 1 and 2 the
                                // second, so the two triangles share the upper right to lower left
                                // diagonal.
                                texV2[iQuad].X = vectorQuad[nQ * 4 + 0].X;
                                texV2[iQuad++].Y = vectorQuad[nQ * 4 + 0].Y;

                                texV2[iQuad].X = vectorQuad[nQ * 4 + 1].X;
                                texV2[iQuad++].Y = vectorQuad[nQ * 4 + 1].Y;

                                texV2[iQuad].X = vectorQuad[nQ * 4 + 3].X;
                                texV2[iQuad++].Y = vectorQuad[nQ * 4 + 3].Y;

                                texV2[iQuad].X = vectorQuad[nQ * 4 + 3].X;
                                texV2[iQuad++].Y = vectorQuad[nQ * 4 + 3].Y;

                                texV2[iQuad].X = vectorQuad[nQ * 4 + 1].X;
                                texV2[iQuad++].Y = vectorQuad[nQ * 4 + 1].Y;

                                texV2[iQuad].X = vectorQuad[nQ * 4 + 2].X;
                                texV2[iQuad++].Y = vectorQuad[nQ * 4 + 2].Y;
                            }

                            {
                                DrawData11 dd = new DrawData11(this);
                                dd.TV2 = texV2;
                                dd.TextureID = textureID;
                                m_TextureUVContainer.AddRef(textureID, 1);

                                dd.PrimitiveTopology = PrimitiveTopology.TriangleList;
                                dd.VertexCount = texV2.Length;
                                dd.VertexStride = 24;
                                dd.CurrentVectorSource = DrawData11.VectorSource.TV2;

                                UpdateVertexBuffer(ref dd, false);

                                DrawWithDrawData(dd);
                                DrawData.Dispose(dd);
                            }
                        }
                        else
                        {
                            // no rotation, special optimised solution is available
                            // since this supports tiling

                            // set clip rect
                            RED.RectangleRD bmpClipRect = GetClipRect();
                            // Without rotation a single quad with wrap addressing repeats the
                            // image, so the tile count only sets the UV range. An Empty clip rect
                            // is treated as no clip, and the image rect is used as it is.
                            RED.RectangleRD imageRect = new RED.RectangleRD((int)(fImageL + location.X - 1), (int)(fImageT + location.Y - 1), (int)size.Width, (int)size.Height);
                            if (bmpClipRect != RED.RectangleRD.Empty)
                                imageRect.Intersect(bmpClipRect);

                            // If the image rect equals Empty, nothing is drawn, the clip rect is
                            // left alone, and the method still returns true.
                            if (imageRect != RED.RectangleRD.Empty)
                            {
                                // The clip rect cuts off the part of the last tile that overhangs
                                // the target. The previous clip rect is put back after the draw.
                                SetClipRect(imageRect);

                                texV2 = new TextureVector2[4];

                                // convert to int
                                float xi = (int)(fImageL + location.X);
                                float yi = (int)(fImageT + location.Y);
                                // Example: width 250 with 100-wide images gives 3 tiles, so the
                                // quad is 300 wide with U running 0..3; the clip rect trims the
                                // last 50 pixels.
                                float wi = xi + nTilesX * srcImageWidth;
                                float hi = yi + nTilesY * srcImageHeight;

                                float uVR = nTilesX;
                                float vVR = nTilesY;

                                // Tiled image is smaller than a single tile, fill the whole image rect (e.g. bmp AxisStyleBox.Fill)
                                if (size.Width < srcImageWidth)
                                {
                                    uVR = size.Width / srcImageWidth;
                                    wi = xi + size.Width;
                                }
                                if (size.Height < srcImageHeight)
                                {
                                    vVR = size.Height / srcImageHeight;
                                    hi = yi + size.Height;
                                }

                                texV2[0].X = xi;
                                texV2[0].Y = yi;
                                texV2[0].tex.X = 0;
                                texV2[0].tex.Y = 0;
                                texV2[0].Color = color;

                                texV2[1].X = wi;
                                texV2[1].Y = yi;
                                texV2[1].tex.X = uVR;
                                texV2[1].tex.Y = 0;
                                texV2[1].Color = color;

                                texV2[2].X = xi;
                                texV2[2].Y = hi;
                                texV2[2].tex.X = 0;
                                texV2[2].tex.Y = vVR;
                                texV2[2].Color = color;

                                texV2[3].X = wi;
                                texV2[3].Y = hi;
                                texV2[3].tex.X = uVR;
                                texV2[3].tex.Y = vVR;
                                texV2[3].Color = color;

                                // Wrap addressing makes UVs beyond 1 repeat the texture. It stays
                                // set on slot 0 after this method returns.
                                SetSamplerState(0, RED.SamplerState.AddressU, RED.TextureAddress.Wrap);
                                SetSamplerState(0, RED.SamplerState.AddressV, RED.TextureAddress.Wrap);

                                DrawData11 dd = new DrawData11(this);
                                dd.TV2 = texV2;
                                dd.TextureID = textureID;
                                m_TextureUVContainer.AddRef(textureID, 1);

                                dd.PrimitiveTopology = PrimitiveTopology.TriangleStrip;
                                dd.VertexCount = texV2.Length;
                                dd.VertexStride = 24;
                                dd.CurrentVectorSource = DrawData11.VectorSource.TV2;

                                UpdateVertexBuffer(ref dd, false);

                                // Draw whole texture
                                DrawWithDrawData(dd);

                                // cleanup
                                DrawData.Dispose(dd);

                                SetClipRect(bmpClipRect);
                            }
                        }
                        break;
                    }
                case RED.BitmapFillLayout.Fit:
                    {
                        int nQuad = 4;

                        SharpDX.Vector2[] vectorQuad = new SharpDX.Vector2[nQuad];
                        // upper left
                        vectorQuad[0].X = -anchor.X * quadWidth;
                        vectorQuad[0].Y = -anchor.Y * quadHeight;
                        // upper right
                        vectorQuad[1].X = (1.0f - anchor.X) * quadWidth;
                        vectorQuad[1].Y = -anchor.Y * quadHeight;
                        // lower right
                        vectorQuad[2].X = (1.0f - anchor.X) * quadWidth;
                        vectorQuad[2].Y = (1.0f - anchor.Y) * quadHeight;
                        // lower left
                        vectorQuad[3].X = -anchor.X * quadWidth;
                        vectorQuad[3].Y = (1.0f - anchor.Y) * quadHeight;

                        // Set texture vector coordinates
                        float uTexUL = 0;  // upper left U
                        float vTexUL = 0;  // upper left V
                        float uTexLR = texUV.m_fU;  // lower right U
                        float vTexLR = texUV.m_fV;  // lower right V

                        // UpdateTextureCoordinatesForFit receives the quad size and the texture's
                        // m_iWidth and m_iHeight. It adjusts all four UV bounds by reference
                        // before they go into the vertices.
                        UpdateTextureCoordinatesForFit(quadWidth, quadHeight, ref uTexUL, ref vTexUL, ref uTexLR, ref vTexLR, texUV.m_iWidth, texUV.m_iHeight);

                        // Apply rotation
                        SharpDX.Matrix matrixrotateTranslate 
                           = SharpDX.Matrix.RotationZ(angleRadians) * SharpDX.Matrix.Translation(xnaPosition.X, xnaPosition.Y, 0);

                        SharpDX.Vector2.TransformCoordinate(vectorQuad, ref matrixrotateTranslate, vectorQuad);

                        // Create draw data for image
                        vertexCount = 2 * 2;

                        texV2 = new TextureVector2[4];
                        texV2[0] = new TextureVector2(vectorQuad[0].X, vectorQuad[0].Y, 0.0f, 1, color, uTexUL, vTexUL);
                        texV2[1] = new TextureVector2(vectorQuad[1].X, vectorQuad[1].Y, 0.0f, 1, color, uTexLR, vTexUL);
                        texV2[2] = new TextureVector2(vectorQuad[3].X, vectorQuad[3].Y, 0.0f, 1, color, uTexUL, vTexLR);
                        texV2[3] = new TextureVector2(vectorQuad[2].X, vectorQuad[2].Y, 0.0f, 1, color, uTexLR, vTexLR);

                        // Clamp addressing makes any UV outside the texture's range take the edge
                        // texel instead of repeating it; it stays set on slot 0 afterwards.
                        SetSamplerState(0, RED.SamplerState.AddressU, RED.TextureAddress.Clamp);
                        SetSamplerState(0, RED.SamplerState.AddressV, RED.TextureAddress.Clamp);

                        DrawData11 dd = new DrawData11(this);
                        dd.TV2 = texV2;
                        dd.TextureID = textureID;
                        m_TextureUVContainer.AddRef(textureID, 1);

                        dd.PrimitiveTopology = PrimitiveTopology.TriangleStrip;
                        dd.VertexCount = texV2.Length;
                        dd.VertexStride = 24;
                        dd.CurrentVectorSource = DrawData11.VectorSource.TV2;

                        UpdateVertexBuffer(ref dd, false);

                        // Draw whole texture
                        DrawWithDrawData(dd);

                        // cleanup
                        DrawData.Dispose(dd);

                        break;
                    }
                default:
                    {
                        // invalid layout
                        break;
                    }
            }
            // Set the alpha blend back to the default.
            SetAlphaBlend(SharpDX.Direct3D11.BlendOperation.Add, RenderingEngine11.Blend.SourceAlpha, RenderingEngine11.Blend.InverseSourceAlpha);

            m_context.PixelShader.SetShaderResource(0, null);

            return bResult;
        }
        internal static Vector4 Vector4FromInt(int iVertexColor)
        {
            // The ARGB int is unpacked through ColorRD and each channel is scaled to 0..1. For
            // example, a channel of 255 becomes 1.0 and 128 becomes about 0.502. The result is in
            // R, G, B, A order.
            RED.ColorRD color = new RED.ColorRD(iVertexColor);
            Vector4 v4 = new Vector4(color.R / 255.0f, color.G / 255.0f, color.B / 255.0f, color.A / 255.0f);
            return v4;
        }

        /// <summary>
        /// Overload that draws into rectTarget about its centre. For unrotated tiled fills whose
        /// target reaches well past the visible area, it first trims the target by whole tiles.
        /// </summary>
        public override bool DrawRotatedTexturedRect(RED.RectangleRD rectVisible, RED.RectangleRD rectTarget, int texture, RED.BitmapFillLayout layout, int srcImageWidth, int srcImageHeight, RED.ColorRD bitmapTintColor, Double angle, float borderInset)
        {
            // create rect anchor, rect location & rect size
            RED.PointFloat rectAnchor = new RED.PointFloat(0.5f, 0.5f);
            // The pivot is the target's centre with anchor (0.5,0.5). The textured method turns
            // this back into the target's edges, so the drawn quad covers rectTarget exactly.
            RED.PointFloat rectLocation = new RED.PointFloat(rectTarget.X + rectTarget.Width / 2.0f, rectTarget.Y + rectTarget.Height / 2.0f);
            RED.SizeFloat rectSize = new RED.SizeFloat(rectTarget.Width, rectTarget.Height);

            // hotfix for tiled bmp
            if (layout == RED.BitmapFillLayout.Tile && angle == 0
                &&
                (rectTarget.Left < -srcImageWidth
                || rectTarget.Top < -srcImageHeight
                || rectVisible.Right < rectTarget.Right - srcImageWidth
                || rectVisible.Bottom < rectTarget.Bottom - srcImageHeight))
            {
                // Each edge moves by a whole number of images, so the tiles keep their alignment
                // with the original target. Example: left -1050, visible left 0, image 100 gives x
                // += 100 * (int)10.5, so x becomes -50.
                float x = rectTarget.Left;
                float y = rectTarget.Top;

                float x2 = rectTarget.Right;
                float y2 = rectTarget.Bottom;

                if (x < rectVisible.Left - srcImageWidth)
                {
                    x += (float)srcImageWidth * (int)((rectVisible.Left - x) / srcImageWidth);
                }

                if (y < rectVisible.Top - srcImageHeight)
                {
                    y += (float)srcImageHeight * (int)((rectVisible.Top - y) / srcImageHeight);
                }

                // Example: right edge 2000, visible right 800, image 100 gives x2 -= 100 *
                // (int)12, so x2 becomes 800.
                if (rectVisible.Right < x2 + srcImageWidth)
                {
                    x2 -= (float)srcImageWidth * (int)((x2 - rectVisible.Right) / srcImageWidth);
                }

                if (rectVisible.Bottom < y2 + srcImageHeight)
                {
                    y2 -= (float)srcImageHeight * (int)((y2 - rectVisible.Bottom) / srcImageHeight);
                }

                // The trimmed edges are turned back into a centre and size, so the call below
                // still uses the centre anchor.
                rectLocation = new RED.PointFloat(x + (x2 - x) / 2.0f, y + (y2 - y) / 2.0f);
                rectSize = new RED.SizeFloat(x2 - x, y2 - y);
            }

            // All overloads end up in the anchor-based method above, which does the drawing and
            // gives the return value.
            return DrawRotatedTexturedRect(
                rectAnchor,
                rectLocation,
                rectSize,
                texture,
                layout,
                srcImageWidth,
                srcImageHeight,
                bitmapTintColor,
                angle,
                borderInset);
        }
    }

}

/*
 * Builds the vertex data that the DirectX 9 engine draws for lines. It covers 2D line segments as
 * textured rectangles clipped to the plot margins, pixel-wide or thick segment lists, stock-series
 * rectangles, grid, axis and frame buffers, and 3D polylines drawn either as line primitives or as
 * meshes merged from per-segment tubes. The rbems flag chooses the storage: when set, 2D vertices
 * stay in VertexDataTC; otherwise they go to a buffer made by CreateVertextBuffer. GetLine and
 * GetGridChartFrameGraphicsBuffers only allocate vertex arrays; the UpdateVertexDataLine overloads
 * fill them later, moving a caller-held buffIndex forward.
 */
using ElvaRo.DirectXDraw;
using ElvaRo.EvaluateAttributes;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using SharpDX;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;

namespace ElvaRo
{
    internal partial class DirectX9RenderingEngine : RenderingEngineBase
    {
        #region Lines
        #region Draw Line Segment from a point to another point with width
        /// <summary>
        /// Builds one textured rectangle as six vertices (two triangles) between X1..X2 and Y1..Y2.
        /// The texture size comes from the line geometry registered for LineColor. GB is reused
        /// when it is already a DirectX9GraphicsBuffers; otherwise a new buffer is created and
        /// written back through the ref.
        /// </summary>
        public override GraphicsBuffers drawLineSegmentFromPointToPoint(ref GraphicsBuffers GB, int LineColor, float LineWidth, float X1, float X2, float Y1, float Y2, bool BgIsLeft, bool BgIsBottom, bool evaluateWithAxis = false)
        {
            #region Calculations for line

            // The geometry is looked up by color, and its TextureWidth and TextureHeight set the
            // full texture coordinate range used below.
            LineGeometry lineGeometry = GeometryDrawManager.GetGeometry(LineColor) as LineGeometry;

            DirectX9GraphicsBuffers GbDX = GB as DirectX9GraphicsBuffers;

            // A new buffer takes one user count on the color's geometry, which ties the geometry's
            // lifetime in GeometryDrawManager to this buffer.
            if (GbDX == null)
            {
                GbDX = new DirectX9GraphicsBuffers(this);
                GB = GbDX;
                if (lineGeometry != null)
                {
                    GeometryDrawManager.IncreaseUsers(LineColor, 1);
                }
                GbDX.geometryGreadyColor = LineColor;
                GbDX.geometryGreadyData = lineGeometry;
                GbDX.geometryGreadyData.Color = LineColor;
            }
            else if (GbDX.geometryGreadyData != null && GbDX.geometryGreadyColor != LineColor)
            {
                // On a color change, the count on the previous color is released before the new
                // one is taken, so the buffer holds a count only for the color it currently
                // caches.
                GeometryDrawManager.DecreaseUsers(GbDX.geometryGreadyColor);
                if (lineGeometry != null)
                {
                    GeometryDrawManager.IncreaseUsers(LineColor, 1);
                }
                GbDX.geometryGreadyColor = LineColor;
                GbDX.geometryGreadyData = lineGeometry;
            }
            GbDX.graphicsType = DirectX9PriGraphicsType.TexturedTriangleList;
            DirectX9Vertex[] dvs = new DirectX9Vertex[6];

            int Color = ColorRD.White.GetARGB();
            float h = 0;
            float v = 0;
            // h and v are the starting texture coordinates and hTC and vTC the ending ones. They
            // start at zero and the full texture size, and the margin clipping below may narrow
            // them.
            float hTC = lineGeometry.TextureWidth;
            float vTC = lineGeometry.TextureHeight;
            float textureWidth = hTC;
            float textureHeight = vTC;
            // Sorted bounds make the rectangle independent of the order of its endpoints. width
            // and height turn a clipped pixel distance into a texture distance.
            float width = Math.Abs(X2 - X1);
            float height = Math.Abs(Y2 - Y1);
            float tempX1 = Math.Min(X1, X2);
            float tempX2 = Math.Max(X1, X2);
            float tempY1 = Math.Min(Y1, Y2);
            float tempY2 = Math.Max(Y1, Y2);

            // These are the right and bottom limits of the drawable area: the back buffer size
            // minus the right and bottom margins.
            float rbW = m_iBackBufferW - m_iMarginRight;
            float rbH = m_iBackBufferH - m_iMarginBottom;

            // In this mode rectForRotatedPlot adjusts the corners and supplies a texture
            // coordinate for each of the four corners, and no margin clipping is applied.
            if (evaluateWithAxis == true)
            {
                //without margin 
                float X1_val = 0;
                // These starting values are overwritten, because rectForRotatedPlot assigns all
                // eight as out parameters.
                float Y1_val = 0;
                float X2_val = 1;
                float Y2_val = 0;
                float X3_val = 0;
                float Y3_val = 1;
                float X4_val = 1;
                float Y4_val = 1;
                rectForRotatedPlot(ref X1, ref X2, ref Y1, ref Y2,
                                    BgIsLeft, BgIsBottom, hTC, vTC, h, v,
                                    tempX1, tempX2, tempY1, tempY2,
                                    out X1_val, out Y1_val, out X2_val, out Y2_val, out X3_val, out Y3_val, out X4_val, out Y4_val);

                // The triangles are (X1,Y1),(X2,Y1),(X2,Y2) and (X1,Y1),(X2,Y2),(X1,Y2). They use
                // the corner texture pairs 1, 2, 4 and 1, 4, 3, so each corner keeps its own
                // coordinate.
                dvs[0] = new DirectX9Vertex(X1, Y1, 0f, 1f, Color, X1_val, Y1_val);
                dvs[1] = new DirectX9Vertex(X2, Y1, 0f, 1f, Color, X2_val, Y2_val);
                dvs[2] = new DirectX9Vertex(X2, Y2, 0f, 1f, Color, X4_val, Y4_val);
                dvs[3] = new DirectX9Vertex(X1, Y1, 0f, 1f, Color, X1_val, Y1_val);
                dvs[4] = new DirectX9Vertex(X2, Y2, 0f, 1f, Color, X4_val, Y4_val);
                dvs[5] = new DirectX9Vertex(X1, Y2, 0f, 1f, Color, X3_val, Y3_val);
            }
            else
            {
                // Adjust heights
                if (tempX1 < m_iMarginLeft)
                {
                    // Part of the rectangle hidden by the left margin is cut off, and the texture
                    // start moves by the same fraction. Example: tempX1 = 10, margin 30, width 80,
                    // texture width 64 gives h = (20/80)*64 = 16, and X1 becomes 30.
                    h = (((float)m_iMarginLeft - tempX1) / width) * textureWidth;
                    X1 = m_iMarginLeft;
                }
                else
                {
                    h = 0;
                    X1 = tempX1;
                }
                if (tempY1 < m_iMarginTop)
                {
                    // The top edge is clipped the same way: the hidden fraction of the height
                    // scales the texture height into v.
                    v = (((float)m_iMarginTop - tempY1) / height) * textureHeight;
                    Y1 = m_iMarginTop;
                }
                else
                {
                    v = 0;
                    Y1 = tempY1;
                }

                // Adjust widths
                if (tempX2 < rbW)
                {
                    // If the right edge lies inside the drawable area, the texture runs to its
                    // full width.
                    hTC = textureWidth;
                    X2 = tempX2;
                }
                else
                {
                    // This fraction is measured from the unclipped left edge tempX1, matching h.
                    // Example: tempX1 = 10, width 80, rbW = 70, texture 64 gives hTC = (60/80)*64
                    // = 48.
                    hTC = (((float)rbW - tempX1) / width) * textureWidth;
                    X2 = rbW;
                }
                if (tempY2 < rbH)
                {
                    vTC = textureHeight;
                    Y2 = tempY2;
                }
                else
                {
                    // The bottom edge is clipped like the right edge, measured from the unclipped
                    // top edge tempY1.
                    vTC = (((float)rbH - tempY1) / height) * textureHeight;
                    Y2 = rbH;
                }

                // BgIsLeft mirrors the horizontal texture range, so coordinates count from the
                // opposite edge. Example: h = 16 and hTC = 48 with texture 64 become 48 and 16.
                if (BgIsLeft)
                {
                    h = textureWidth - h;
                    hTC = textureWidth - hTC;
                }
                // The vertical texture range is mirrored unless BgIsBottom is set.
                if (BgIsBottom == false)
                {
                    v = textureHeight - v;
                    vTC = textureHeight - vTC;
                }
                // X2 falls below X1 when the rectangle lies left of the left margin. Example:
                // tempX1 = 0, tempX2 = 20, margin 30 gives X1 = 30 and X2 = 20. The positions are
                // swapped, and h and hTC change places so each texture column stays with its
                // original edge.
                if (X2 < X1)
                {
                    float tX1 = X2;
                    X2 = X1;
                    X1 = tX1;
                    dvs[0] = new DirectX9Vertex(X1, Y1, 0f, 1f, Color, hTC, v);
                    dvs[1] = new DirectX9Vertex(X2, Y1, 0f, 1f, Color, h, v);
                    dvs[2] = new DirectX9Vertex(X2, Y2, 0f, 1f, Color, h, vTC);
                    dvs[3] = new DirectX9Vertex(X1, Y1, 0f, 1f, Color, hTC, v);
                    dvs[4] = new DirectX9Vertex(X2, Y2, 0f, 1f, Color, h, vTC);
                    dvs[5] = new DirectX9Vertex(X1, Y2, 0f, 1f, Color, hTC, vTC);
                }
                else
                {
                    dvs[0] = new DirectX9Vertex(X1, Y1, 0f, 1f, Color, h, v);
                    dvs[1] = new DirectX9Vertex(X2, Y1, 0f, 1f, Color, hTC, v);
                    dvs[2] = new DirectX9Vertex(X2, Y2, 0f, 1f, Color, hTC, vTC);
                    dvs[3] = new DirectX9Vertex(X1, Y1, 0f, 1f, Color, h, v);
                    dvs[4] = new DirectX9Vertex(X2, Y2, 0f, 1f, Color, hTC, vTC);
                    dvs[5] = new DirectX9Vertex(X1, Y2, 0f, 1f, Color, h, vTC);
                }
            }
            // The same buffer instance reaches the caller both through GB and as the return value.
            GbDX.VertexData = dvs;
            return GbDX;
            #endregion
        }
        #endregion
        #region draw lines from points with width
        /// <summary>
        /// Null or empty points dispose the caller's buffer and set it to null. Butt caps are built
        /// here: a width of exactly 1 gives a line list, and other widths give a triangle list of
        /// rotated rectangles. Other cap types go to drawLineSegmentsFromPoints.
        /// </summary>
        public override void DrawLineSegmentFromPointsWithWidth(ref GraphicsBuffers graphicsBuffers, PointFloat[] startPoints, float[] angles, float lineWidth, CapsType capsType, int count, LineJoinType lineJoinType, int color)
        {
            if (startPoints == null || startPoints.Length < 1)
            {
                if (graphicsBuffers != null)
                {
                    graphicsBuffers.Dispose();
                    graphicsBuffers = null;
                }
                return;
            }
            if (capsType == CapsType.Butt)
            {
                // The new buffer is complete before the old one is disposed and replaced.
                DirectX9GraphicsBuffers gb = new DirectX9GraphicsBuffers(this);
                if (lineWidth == 1)
                {
                    gb.graphicsType = DirectX9PriGraphicsType.LineList;
                    // Each pair of points becomes one line-list segment. A single point yields
                    // null vertex data.
                    DirectX9VertexTC[] vertexData = getVertexDate(startPoints, color);
                    // When rbems is set, the array itself is kept. Otherwise it is passed to
                    // CreateVertextBuffer and the result is stored as the vertex buffer.
                    if (rbems)
                        gb.VertexDataTC = vertexData;
                    else
                        gb.VertexBuffer = CreateVertextBuffer(vertexData);
                }
                else
                {
                    gb.graphicsType = DirectX9PriGraphicsType.TriangleList;
                    // No per-point colors are passed, so every vertex gets the single color.
                    DirectX9VertexTC[] vertexData = getVertexDate(startPoints, angles, lineWidth, capsType, count, lineJoinType, color, null);
                    if (rbems)
                        gb.VertexDataTC = vertexData;
                    else
                        gb.VertexBuffer = CreateVertextBuffer(vertexData);
                }
                if (graphicsBuffers != null)
                    graphicsBuffers.Dispose();
                graphicsBuffers = gb;
            }
            else
            {
                // Any cap type other than Butt is drawn through drawLineSegmentsFromPoints in
                // Segments mode.
                drawLineSegmentsFromPoints(LineDrawMode.Segments, ref graphicsBuffers, startPoints, true, lineWidth, capsType, count, lineJoinType, color, LineScaleStyle.Scale, false, false, true);
            }
        }
        #region Private core methods lines
        /// <summary>
        /// Copies each point into a colored vertex, one per point. Pairs (0,1), (2,3) and so on
        /// form line-list segments. Fewer than two points return null.
        /// </summary>
        DirectX9VertexTC[] getVertexDate(PointFloat[] startPoints, int color)
        {
            if (startPoints == null || startPoints.Length < 2)
                return null;

            int count = startPoints.Length;
            DirectX9VertexTC[] vertexData = new DirectX9VertexTC[count];
            vertexData[0].X = startPoints[0].X;
            vertexData[0].Y = startPoints[0].Y;
            vertexData[0].Color = color;
            for (int i = 1; i < count; i++)
            {
                // A segment whose end (odd index) equals its start gets its end moved one unit
                // right, so the pair is not zero length. Example: (5,5),(5,5) becomes (5,5),(6,5).
                if (startPoints[i] == startPoints[i - 1] && i % 2 == 1)
                {
                    vertexData[i].X = startPoints[i].X + 1;
                    vertexData[i].Y = startPoints[i].Y;
                }
                else
                {
                    vertexData[i].X = startPoints[i].X;
                    vertexData[i].Y = startPoints[i].Y;
                }
                vertexData[i].Color = color;
            }
            return vertexData;
        }

        /// <summary>
        /// Pairs (2j, 2j+1) each become a rectangle of half the line width around the segment,
        /// rotated by angles[j], and emitted as two triangles. angles needs at least one entry per
        /// pair. An odd last point is ignored, and fewer than two points return null.
        /// </summary>
        DirectX9VertexTC[] getVertexDate(PointFloat[] startPoints, float[] angles, float lineWidth, CapsType capsType, int count, LineJoinType lineJoinType, int color, int[] color_colorToUse)
        {
            #region getVertexData

            int pointCount = startPoints.Length;
            // A missing per-point color array, or one whose length differs from the point count,
            // is replaced by one filled with the single color.
            if (color_colorToUse == null || color_colorToUse.Length != startPoints.Length)
            {
                color_colorToUse = new int[pointCount];
                for (int i = 0; i < pointCount; i++)
                {
                    color_colorToUse[i] = color;
                }
            }

            float halfLineWidth = lineWidth / 2f;

            if (pointCount < 2)
                return null;

            // pointCount/2 because the points are given in pairs, each pair defining one line
            int lineCount = pointCount / 2;

            // Each pair needs six vertices. Example: 6 points give 3 lines and 18 vertices.
            DirectX9VertexTC[] vertexData = new DirectX9VertexTC[lineCount * 6];
            PointFloat p, q, r, s; // p, q, r, s are transformed position of points
            int color1 = 0;
            int color2 = 0;
            int j1 = 0, j2 = 0;

            int quadVertexN = 0;
            for (int j = 0; j < lineCount; j++)
            {
                j1 = j * 2;
                j2 = j1 + 1;

                color1 = color_colorToUse[j1];
                color2 = color_colorToUse[j2];

                // p and q get the start color and r and s get the end color, so a color difference
                // between the pair's points becomes a gradient along the segment.
                RenderingEngineBase.CalcRotatedRectCoordinates(angles[j], halfLineWidth, startPoints[j1], startPoints[j2], out p, out q, out r, out s);
                #region for line to be precisely like DX8, modify coordinates when horizontal/vertical
                // For angles exactly equal to 0 or 3.1415927f (the horizontal case), with miter
                // joins, r and s move one unit left unless r is already exactly one unit right of
                // p. The comparisons use exact float equality, so nearby angles are left
                // unchanged.
                if (angles[j] != cfPI_Per2 && angles[j] != -1.5707964f)
                {
                    if (angles[j] == 3.1415927f || angles[j] == 0)
                    {
                        if (lineJoinType == LineJoinType.Miter)
                        {
                            if (r.X - 1 != p.X)
                            {
                                r.X -= 1;
                                s.X -= 1;
                            }
                        }
                    }
                }
                #endregion
                // The first triangle is p, s, q.
                vertexData[quadVertexN].X = p.X;
                vertexData[quadVertexN].Y = p.Y;
                vertexData[quadVertexN].Color = color1;
                quadVertexN++;
                vertexData[quadVertexN].X = s.X;
                vertexData[quadVertexN].Y = s.Y;
                vertexData[quadVertexN].Color = color2;
                quadVertexN++;
                vertexData[quadVertexN].X = q.X;
                vertexData[quadVertexN].Y = q.Y;
                vertexData[quadVertexN].Color = color1;
                quadVertexN++;

                // The second triangle is p, r, s, and together with the first it covers the
                // rectangle.
                vertexData[quadVertexN].X = p.X;
                vertexData[quadVertexN].Y = p.Y;
                vertexData[quadVertexN].Color = color1;
                quadVertexN++;
                vertexData[quadVertexN].X = r.X;
                vertexData[quadVertexN].Y = r.Y;
                vertexData[quadVertexN].Color = color2;
                quadVertexN++;
                vertexData[quadVertexN].X = s.X;
                vertexData[quadVertexN].Y = s.Y;
                vertexData[quadVertexN].Color = color2;
                quadVertexN++;
            }

            return vertexData;
            #endregion
        }
        #endregion
        #endregion
        #region colored rectangle for stock series
        /// <summary>
        /// Draw a colored rectangle for the stock series
        /// </summary>
        public override GraphicsBuffers drawStockLine(StockSeriesPointCoordinates[] pointCoords,
                                            ElvaRo.RenderingDefinitions.ColorRD colorP, ElvaRo.RenderingDefinitions.ColorRD colorN,
                                            ElvaRo.RenderingDefinitions.ColorRD wickColorP, ElvaRo.RenderingDefinitions.ColorRD wickColorN,
                                            StockSeriesStyle colorHollowness, StockSeriesStyle wickColorHollowness)
        {
            // Each point's Range becomes one rectangle of six triangle-list vertices. The fixed
            // style fields (bevel join, black line color, butt caps, one cap segment, size 1) are
            // stored with the buffer.
            DirectX9GraphicsBuffers gb = new DirectX9GraphicsBuffers(this);
            gb.lineJoinType = LineJoinType.Bevel;
            gb.LineColor = System.Drawing.Color.Black;
            gb.capsType = CapsType.Butt;
            gb.capSegmentCount = 1;
            gb.styleSize = 1f;
            gb.graphicsType = DirectX9PriGraphicsType.TriangleList;

            int pointCount = pointCoords.Length;
            // Six vertices per point: two triangles of three.
            DirectX9VertexTC[] dvs = new DirectX9VertexTC[pointCount * 2 * 3];
            int dvsIndex = 0;

            int color = 0;
            int color2 = 0;
            int clrP = colorP.GetARGB();
            int clrN = colorN.GetARGB();
            int wclrP = wickColorP.GetARGB();
            int wclrN = wickColorN.GetARGB();

            float x = 0;
            float y = 0;
            float width = 0;
            float height = 0;

            for (int i = 0; i < pointCount; i++)
            {
                StockSeriesPointCoordinates point = pointCoords[i];

                // Rising points use the positive colors and falling points the negative ones.
                // color goes on the left edge (x) and color2 on the right edge (x + width), so a
                // wick color different from the body color shades across the rectangle. The Solid
                // style makes color2 equal color for a uniform fill.
                if (point.CloseAboveOpen)
                {
                    color = clrP;
                    color2 = wclrP;
                    // For rising points, colorHollowness decides whether the fill is uniform.
                    if (colorHollowness == StockSeriesStyle.Solid) { color2 = color; }
                }
                else
                {
                    color = clrN;
                    color2 = wclrN;
                    // For falling points, wickColorHollowness decides whether the fill is uniform.
                    if (wickColorHollowness == StockSeriesStyle.Solid) { color2 = color; }
                }

                RectangleRD range = point.Range;
                x = range.X;
                y = range.Y;
                width = range.Width;
                height = range.Height;


                // The triangles are (x,y),(x+w,y),(x,y+h) and (x+w,y),(x+w,y+h),(x,y+h). Example:
                // a range of (10,20,4,30) gives corners at x 10 and 14 and y 20 and 50.
                dvs[dvsIndex].X = x;
                dvs[dvsIndex].Y = y;
                dvs[dvsIndex].Color = color;
                dvsIndex += 1;
                dvs[dvsIndex].X = x + width;
                dvs[dvsIndex].Y = y;
                dvs[dvsIndex].Color = color2;
                dvsIndex += 1;
                dvs[dvsIndex].X = x;
                dvs[dvsIndex].Y = y + height;
                dvs[dvsIndex].Color = color;
                dvsIndex += 1;

                dvs[dvsIndex].X = x + width;
                dvs[dvsIndex].Y = y;
                dvs[dvsIndex].Color = color2;
                dvsIndex += 1;
                dvs[dvsIndex].X = x + width;
                dvs[dvsIndex].Y = y + height;
                dvs[dvsIndex].Color = color2;
                dvsIndex += 1;
                dvs[dvsIndex].X = x;
                dvs[dvsIndex].Y = y + height;
                dvs[dvsIndex].Color = color;
                dvsIndex += 1;
            }
            // The same rbems rule as for segment lists decides between keeping the array and
            // creating a vertex buffer.
            if (rbems)
                gb.VertexDataTC = dvs;
            else
                gb.VertexBuffer = CreateVertextBuffer(dvs);
            return gb;
        }
        #endregion

        #region Grid lines
        /// <summary>
        /// Allocates three 3D triangle-list buffers of lineCount vertices each and sets only their
        /// colors. The positions are written later by UpdateVertexDataLine, six per call, so
        /// lineCount counts vertices, not lines.
        /// </summary>
        public override void GetGridChartFrameGraphicsBuffers(int gridColor, int axisColor, int frameColor, int lineCount, bool swapAxisColors, out GraphicsBuffers gridBuffers, out GraphicsBuffers axisBuffers, out GraphicsBuffers frameBuffers)
        {
            DirectX9GraphicsBuffers3D verticalBuffers = new DirectX9GraphicsBuffers3D(this);
            DirectX9GraphicsBuffers3D horizontalBuffers = new DirectX9GraphicsBuffers3D(this);
            DirectX9GraphicsBuffers3D gridFrameBuffers = new DirectX9GraphicsBuffers3D(this);

            verticalBuffers.graphicsType = DirectX9PrimitiveType.TriangleList;
            horizontalBuffers.graphicsType = DirectX9PrimitiveType.TriangleList;
            gridFrameBuffers.graphicsType = DirectX9PrimitiveType.TriangleList;

            verticalBuffers.VertexDataPNC = new DirectX9VertexPNC[lineCount];
            horizontalBuffers.VertexDataPNC = new DirectX9VertexPNC[lineCount];
            gridFrameBuffers.VertexDataPNC = new DirectX9VertexPNC[lineCount];

            for (int i = 0; i < lineCount; i++)
            {
                verticalBuffers.VertexDataPNC[i].Color = gridColor;
                // swapAxisColors exchanges the axis and frame colors between the second and third
                // buffers. The grid buffer always gets gridColor.
                if (swapAxisColors)
                {
                    horizontalBuffers.VertexDataPNC[i].Color = frameColor;
                    gridFrameBuffers.VertexDataPNC[i].Color = axisColor;
                }
                else
                {
                    horizontalBuffers.VertexDataPNC[i].Color = axisColor;
                    gridFrameBuffers.VertexDataPNC[i].Color = frameColor;
                }
            }
            gridBuffers = verticalBuffers;
            axisBuffers = horizontalBuffers;
            frameBuffers = gridFrameBuffers;
        }

        /// <summary>
        /// Allocates lineCount position-and-color vertices with the given primitive type. The
        /// previous buffer is disposed and replaced through the ref. UpdateVertexDataLine with Pos
        /// and color then fills one vertex per call.
        /// </summary>
        public override void GetLine(int lineCount, DirectX9PrimitiveType primitiveType, ref GraphicsBuffers graphicsBuffers)
        {
            DirectX9GraphicsBuffers3D lineBuffers = new DirectX9GraphicsBuffers3D(this);
            lineBuffers.VertexDataPC = new DirectX9VertexPC[lineCount];
            lineBuffers.graphicsType = primitiveType;
            if (graphicsBuffers != null)
            {
                GraphicsBuffers.DisposeBuffers(graphicsBuffers);
            }
            graphicsBuffers = lineBuffers;
        }

        /// <summary>
        /// Writes a quad as triangles (P1,P2,P4) and (P4,P3,P1), which share the P1–P4 edge, and
        /// advances buffIndex by six. buffIndex plus six must stay within the array allocated by
        /// GetGridChartFrameGraphicsBuffers.
        /// </summary>
        public override void UpdateVertexDataLine(ref GraphicsBuffers Gb, ref int buffIndex, ref Vector3 P1, ref Vector3 P2, ref Vector3 P3, ref Vector3 P4, ref Vector3 P5, bool ordered)
        {
            DirectX9GraphicsBuffers3D gb = Gb as DirectX9GraphicsBuffers3D;
            gb.VertexDataPNC[buffIndex++].Position = P1;
            gb.VertexDataPNC[buffIndex++].Position = P2;
            gb.VertexDataPNC[buffIndex++].Position = P4;
            gb.VertexDataPNC[buffIndex++].Position = P4;
            gb.VertexDataPNC[buffIndex++].Position = P3;
            gb.VertexDataPNC[buffIndex++].Position = P1;
            //order coordinate data because windows default drawing direction is clockwise
            orderVertexDataTCForBBxPloys(gb.VertexDataPNC, ordered);
            // The whole array is reversed when the GetDanglingAngle of the first vertex's normal
            // and the offset from P5 to that vertex is below PI_Per2Double. The test reads element
            // 0, not the vertices just written.
            if (RenderingEngineBase.GetDanglingAngle(gb.VertexDataPNC[0].Normal, gb.VertexDataPNC[0].Position - P5) < PI_Per2Double)
                reverseDataOrder(gb.VertexDataPNC);
        }

        /// <summary>
        /// Same as UpdateVertexDataLine, except the quad is split along the P2–P4 edge: (P1,P4,P2)
        /// and (P2,P4,P3).
        /// </summary>
        public override void UpdateVertexDataLineAlternate(ref GraphicsBuffers Gb, ref int buffIndex, ref Vector3 P1, ref Vector3 P2, ref Vector3 P3, ref Vector3 P4, ref Vector3 P5, bool ordered)
        {
            DirectX9GraphicsBuffers3D gb = Gb as DirectX9GraphicsBuffers3D;
            gb.VertexDataPNC[buffIndex++].Position = P1;
            gb.VertexDataPNC[buffIndex++].Position = P4;
            gb.VertexDataPNC[buffIndex++].Position = P2;
            gb.VertexDataPNC[buffIndex++].Position = P2;
            gb.VertexDataPNC[buffIndex++].Position = P4;
            gb.VertexDataPNC[buffIndex++].Position = P3;
            //order coordinate data because windows default drawing direction is clockwise
            orderVertexDataTCForBBxPloys(gb.VertexDataPNC, ordered);
            if (RenderingEngineBase.GetDanglingAngle(gb.VertexDataPNC[0].Normal, gb.VertexDataPNC[0].Position - P5) < PI_Per2Double)
                reverseDataOrder(gb.VertexDataPNC);
        }

        /// <summary>
        /// Sets the position and color of one vertex. buffIndex advances only on the second
        /// assignment, so both writes hit the same slot.
        /// </summary>
        public override void UpdateVertexDataLine(ref GraphicsBuffers Gb, ref int buffIndex, ref Vector3 Pos, int color)
        {
            DirectX9GraphicsBuffers3D gb = Gb as DirectX9GraphicsBuffers3D;
            gb.VertexDataPC[buffIndex].Position = Pos;
            gb.VertexDataPC[buffIndex++].Color = color;
        }

        /// <summary>
        /// Wraps the ref overload in a fresh 3D buffer and returns whatever buffer that overload
        /// leaves in place.
        /// </summary>
        public override GraphicsBuffers DrawPolyLine(Vector3[] positions, bool isLineList, float lineWidth, DirectXLineType lineType, CapsType capsType, int capSegmentCount, LineJoinType lineJoinType, ColorRD color, LineScaleStyle scaleStyle) {
            GraphicsBuffers graphicsBuffers = new DirectX9GraphicsBuffers3D(this);
            DrawPolyLine(ref graphicsBuffers, positions, isLineList, lineWidth, lineType, capsType, capSegmentCount, lineJoinType, color, scaleStyle);
            return graphicsBuffers;
        }

        /// <summary>
        /// Normal line types become wide-line primitives and the others become tube meshes. Null or
        /// empty positions return before the ref is assigned, so the caller's buffer is left
        /// unchanged.
        /// </summary>
        public override void DrawPolyLine(ref GraphicsBuffers graphicsBuffers, Vector3[] positions, bool isLineList, float lineWidth, DirectXLineType lineType, CapsType capsType, int capSegmentCount, LineJoinType lineJoinType, ColorRD color, LineScaleStyle scaleStyle) {
            DirectX9GraphicsBuffers3D _graphicsBuffers = graphicsBuffers as DirectX9GraphicsBuffers3D;
            if (_graphicsBuffers == null) {
                _graphicsBuffers = new DirectX9GraphicsBuffers3D(this);
            }
            DirectX9PrimitiveType primitiveType = DirectX9PrimitiveType.LineStrip;
            if (positions == null || positions.Length < 1) {
                return;
            }
            if (isLineList) {
                if (lineType == DirectXLineType.Normal) {
                    primitiveType = DirectX9PrimitiveType.WideLineList;
                }
                else {
                    primitiveType = DirectX9PrimitiveType.LineList;
                }
            }
            else if (lineType == DirectXLineType.Normal) {
                primitiveType = DirectX9PrimitiveType.WideLineStrip;
            }
            else {
                primitiveType = DirectX9PrimitiveType.LineStrip;
            }
            int lineColor = color.GetARGB();
            _graphicsBuffers.lineJoinType = lineJoinType;
            _graphicsBuffers.LineColor = System.Drawing.Color.FromArgb(lineColor);
            _graphicsBuffers.VertexDataPC = null;
            _graphicsBuffers.Positions = null;

            int count = positions.Length;

            // With a positive width, the raw positions and the width are stored for wide-line
            // drawing. Otherwise plain lines are built from copied positions with one color, and
            // styleSize holds the negated width (-2 stores 2).
            if (primitiveType == DirectX9PrimitiveType.WideLineList || primitiveType == DirectX9PrimitiveType.WideLineStrip) {
                _graphicsBuffers.capsType = capsType;
                _graphicsBuffers.capSegmentCount = capSegmentCount;
                if (0f < lineWidth) {
                    _graphicsBuffers.styleSize = lineWidth;
                    _graphicsBuffers.Positions = positions;
                    if (isLineList) {
                        _graphicsBuffers.graphicsType = DirectX9PrimitiveType.WideLineList;
                    }
                    else {
                        _graphicsBuffers.graphicsType = DirectX9PrimitiveType.WideLineStrip;
                    }
                }
                else {
                    if (isLineList) {
                        _graphicsBuffers.graphicsType = DirectX9PrimitiveType.LineList;
                    }
                    else {
                        _graphicsBuffers.graphicsType = DirectX9PrimitiveType.LineStrip;
                    }
                    _graphicsBuffers.styleSize = -lineWidth;
                    _graphicsBuffers.VertexDataPC = new DirectX9VertexPC[count];
                    for (int i = 0; i < count; i++) {
                        _graphicsBuffers.VertexDataPC[i].X = positions[i].X;
                        _graphicsBuffers.VertexDataPC[i].Y = positions[i].Y;
                        _graphicsBuffers.VertexDataPC[i].Z = positions[i].Z;
                        _graphicsBuffers.VertexDataPC[i].Color = lineColor;
                    }
                }
            }
            else if (primitiveType == DirectX9PrimitiveType.LineStrip) {
                _graphicsBuffers.graphicsType = DirectX9PrimitiveType.TriangleList;
                // The tube segment count scales with the width, with a minimum of 3. Example:
                // width 0.5 gives 10, and width 0.1 gives 2, raised to 3.
                int segmentCount = (int)(20f * lineWidth);
                if (segmentCount < 3) {
                    segmentCount = 3;
                }
                if (capsType == CapsType.Butt) {
                    DirectX9GraphicsBuffers3D[] segments = new DirectX9GraphicsBuffers3D[count - 1];
                    // One tube per consecutive point pair, built in parallel, each into its own
                    // array slot. One point gives an empty array.
                    Parallel.For(0, count - 1, ParallelSettings.Options, index => BuildStripTubeSegment(index, positions, lineWidth, segmentCount, lineColor, segments));
                    _graphicsBuffers.Dispose();
                    // The unused shell is disposed and replaced by a single buffer merged from all
                    // segments.
                    _graphicsBuffers = (DirectX9GraphicsBuffers3D)MergeGraphicsBuffers(new List<DirectX9GraphicsBuffers3D>(segments));
                }
                else {
                    // Caps are first expanded into LineVertex data by CreateLineVertices, and
                    // tubes are built from those vertices.
                    LineVertex[] vertices = base.CreateLineVertices(positions, null, isLineList, capsType, capSegmentCount, lineColor);
                    count = vertices.Length;
                    DirectX9GraphicsBuffers3D[] segments = new DirectX9GraphicsBuffers3D[Math.Max(count - 1, 0)];
                    Parallel.For(0, count / 2, ParallelSettings.Options, index => BuildStripTubeSegmentFromVertices(index, vertices, lineWidth, segmentCount, segments));
                    _graphicsBuffers.Dispose();
                    _graphicsBuffers = (DirectX9GraphicsBuffers3D)MergeGraphicsBuffers(new List<DirectX9GraphicsBuffers3D>(segments));
                }
            }
            else if (primitiveType == DirectX9PrimitiveType.LineList) {
                _graphicsBuffers.graphicsType = DirectX9PrimitiveType.TriangleList;
                int segmentCount = (int)(20f * lineWidth);
                if (segmentCount < 3) {
                    segmentCount = 3;
                }
                if (capsType == CapsType.Butt) {
                    // In list mode points pair up, so count/2 tubes are built and an odd last
                    // point gets no slot.
                    DirectX9GraphicsBuffers3D[] segments = new DirectX9GraphicsBuffers3D[count / 2];
                    Parallel.For(0, count / 2, ParallelSettings.Options, index => BuildListTubeSegment(index, positions, lineWidth, segmentCount, lineColor, segments));
                    _graphicsBuffers.Dispose();
                    _graphicsBuffers = (DirectX9GraphicsBuffers3D)MergeGraphicsBuffers(new List<DirectX9GraphicsBuffers3D>(segments));
                }
                else {
                    LineVertex[] vertices = base.CreateLineVertices(positions, null, isLineList, capsType, capSegmentCount, lineColor);
                    count = vertices.Length;
                    // If cap expansion yields no vertices, the buffer is kept with a triangle-list
                    // type and no vertex data.
                    if (0 < count) {
                        DirectX9GraphicsBuffers3D[] segments = new DirectX9GraphicsBuffers3D[count - 1];
                        Parallel.For(0, count / 2, ParallelSettings.Options, index => BuildListTubeSegmentFromVertices(index, vertices, lineWidth, segmentCount, segments));
                        _graphicsBuffers.Dispose();
                        _graphicsBuffers = (DirectX9GraphicsBuffers3D)MergeGraphicsBuffers(new List<DirectX9GraphicsBuffers3D>(segments));
                    }
                }
            }
            // The ref receives either the reused buffer or the merged mesh.
            graphicsBuffers = _graphicsBuffers;
        }

        /// <summary>
        /// Has no body; calling it changes nothing.
        /// </summary>
        public override void ResetPolyLineState() {
        }

        /// <summary>
        /// Per-vertex color variant that returns a new buffer, or null for empty positions. Normal
        /// line types give plain line lists or strips, and other types give tube meshes. colors
        /// must be non-empty, because colors[0] sets LineColor.
        /// </summary>
        public override GraphicsBuffers DrawPolyLine(Vector3[] positions, bool isLineList, float lineWidth, DirectXLineType lineType, CapsType capsType, int capSegmentCount, LineJoinType lineJoinType, ColorRD[] colors, LineScaleStyle scaleStyle) {
            if (positions == null || positions.Length < 1) {
                return null;
            }
            DirectX9PrimitiveType primitiveType = DirectX9PrimitiveType.LineStrip;
            if (isLineList) {
                if (lineType == DirectXLineType.Normal) {
                    primitiveType = DirectX9PrimitiveType.LineList;
                }
                else {
                    primitiveType = DirectX9PrimitiveType.WideLineList;
                }
            }
            else if (lineType == DirectXLineType.Normal) {
                primitiveType = DirectX9PrimitiveType.LineStrip;
            }
            else {
                primitiveType = DirectX9PrimitiveType.WideLineStrip;
            }
            DirectX9GraphicsBuffers3D lineBuffers = new DirectX9GraphicsBuffers3D(this);
            lineBuffers.lineJoinType = lineJoinType;
            lineBuffers.LineColor = System.Drawing.Color.FromArgb(colors[0].GetARGB());
            lineBuffers.capsType = capsType;
            lineBuffers.capSegmentCount = capSegmentCount;
            lineBuffers.styleSize = lineWidth;
            lineBuffers.graphicsType = primitiveType;
            lineBuffers.VertexDataPC = null;
            lineBuffers.Positions = null;

            if (primitiveType == DirectX9PrimitiveType.LineList || primitiveType == DirectX9PrimitiveType.LineStrip) {
                if (positions != null) {
                    if (capsType == CapsType.Butt) {
                        int pointCount = positions.Length;
                        DirectX9VertexPC[] vertexData = new DirectX9VertexPC[pointCount];
                        // With butt caps, each position gets a colored vertex, built in parallel
                        // into its own index.
                        Parallel.For(0, pointCount, ParallelSettings.Options, index => BuildColoredVertex(index, positions, colors, vertexData));
                        lineBuffers.VertexDataPC = vertexData;
                    }
                    else {
                        int colorCount = colors.Length;
                        int[] argbColors = new int[colorCount];
                        for (int i = 0; i < colorCount; i++) {
                            argbColors[i] = colors[i].GetARGB();
                        }
                        // Other caps convert every color to ARGB and build vertices through
                        // BuildLineVertexData. The type is then forced to LineList.
                        BuildLineVertexData(ref lineBuffers, ref positions, argbColors, capsType, capSegmentCount, isLineList);
                        lineBuffers.graphicsType = DirectX9PrimitiveType.LineList;
                    }
                }
                else {
                    lineBuffers.VertexDataPC = null;
                }
            }
            else if (primitiveType == DirectX9PrimitiveType.WideLineStrip) {
                lineBuffers.graphicsType = DirectX9PrimitiveType.TriangleList;
                int segmentCount = (int)(20f * lineWidth);
                if (segmentCount < 3) {
                    segmentCount = 3;
                }
                int pointCount = positions.Length;
                if (capsType == CapsType.Butt) {
                    DirectX9GraphicsBuffers3D[] segments = new DirectX9GraphicsBuffers3D[pointCount - 1];
                    // Each consecutive position pair becomes a tube colored from the per-position
                    // colors.
                    Parallel.For(0, pointCount - 1, ParallelSettings.Options, index => BuildStripTubeSegment(index, positions, colors, lineWidth, segmentCount, segments));
                    lineBuffers.Dispose();
                    lineBuffers = (DirectX9GraphicsBuffers3D)MergeGraphicsBuffers(new List<DirectX9GraphicsBuffers3D>(segments));
                }
                else {
                    // Cap expansion takes its color count from colors.Length, not from the number
                    // of positions.
                    pointCount = colors.Length;
                    int[] argbColors = new int[pointCount];
                    for (int i = 0; i < pointCount; i++) {
                        argbColors[i] = colors[i].GetARGB();
                    }
                    LineVertex[] vertices = CreateLineVertices(positions, null, isLineList, capsType, capSegmentCount, argbColors);
                    pointCount = vertices.Length;
                    DirectX9GraphicsBuffers3D[] segments = new DirectX9GraphicsBuffers3D[Math.Max(pointCount - 1, 0)];
                    Parallel.For(0, pointCount / 2, ParallelSettings.Options, index => BuildStripTubeSegmentFromVertices(index, vertices, lineWidth, segmentCount, segments));
                    lineBuffers.Dispose();
                    lineBuffers = (DirectX9GraphicsBuffers3D)MergeGraphicsBuffers(new List<DirectX9GraphicsBuffers3D>(segments));
                }
            }
            else if (primitiveType == DirectX9PrimitiveType.WideLineList) {
                int segmentCount = (int)(20f * lineWidth);
                if (segmentCount < 3) {
                    segmentCount = 3;
                }
                int pointCount = positions.Length;
                // The tubes are collected in order and merged once after the loop.
                List<DirectX9GraphicsBuffers3D> tubes = new List<DirectX9GraphicsBuffers3D>(pointCount);
                if (capsType != CapsType.Butt) {
                    pointCount = colors.Length;
                    int[] argbColors = new int[pointCount];
                    for (int i = 0; i < pointCount; i++) {
                        argbColors[i] = colors[i].GetARGB();
                    }
                    LineVertex[] vertices = CreateLineVertices(positions, null, isLineList, capsType, capSegmentCount, argbColors);
                    // Vertices are taken in pairs (i, i+1); an odd last vertex is skipped.
                    for (int i = 0; i < vertices.Length - 1; i += 2) {
                        Vector3 start = vertices[i].Position;
                        Vector3 direction = vertices[i + 1].Position - start;
                        // The cylinder's length equals the segment length. The two colors go to
                        // its two ends.
                        DirectX9GraphicsBuffers3D tube = (DirectX9GraphicsBuffers3D)CreateCylinder(lineWidth, lineWidth, direction.Length(), segmentCount, 1, vertices[i].Color, vertices[i + 1].Color);
                        // The translation moves the cylinder's center to the segment midpoint.
                        Matrix translation = Matrix.Translation(start + direction / 2f);
                        start += direction;
                        direction.Normalize();
                        // yaw and pitch come from the normalized direction: yaw = atan2(dx, dz),
                        // and pitch comes from acos(dy) offset by PI_Per2Double. Example:
                        // direction (1,0,0) gives yaw = atan2(1,0), a quarter turn. The rotation
                        // and translation are then applied together.
                        float yaw = (float)Math.Atan2(direction.X, direction.Z);
                        float pitch = (float)(Math.Acos(direction.Y) + PI_Per2Double);
                        Matrix rotation = Matrix.RotationYawPitchRoll(yaw, pitch, 0f);
                        TransformGraphicsBuffers(ref tube, ref rotation, ref translation);
                        tubes.Add(tube);
                    }
                }
                else {
                    // Butt caps pair the raw positions directly and color each tube from colors[i]
                    // and colors[i+1].
                    for (int i = 0; i < pointCount - 1; i += 2) {
                        Vector3 start = positions[i];
                        Vector3 direction = positions[i + 1] - start;
                        DirectX9GraphicsBuffers3D tube = (DirectX9GraphicsBuffers3D)CreateCylinder(lineWidth, lineWidth, direction.Length(), segmentCount, 1, colors[i].GetARGB(), colors[i + 1].GetARGB());
                        Matrix translation = Matrix.Translation(start + direction / 2f);
                        start += direction;
                        direction.Normalize();
                        float yaw = (float)Math.Atan2(direction.X, direction.Z);
                        float pitch = (float)(Math.Acos(direction.Y) + PI_Per2Double);
                        Matrix rotation = Matrix.RotationYawPitchRoll(yaw, pitch, 0f);
                        TransformGraphicsBuffers(ref tube, ref rotation, ref translation);
                        tubes.Add(tube);
                    }
                }
                // The empty shell is disposed and replaced by the merged tubes.
                lineBuffers.Dispose();
                lineBuffers = (DirectX9GraphicsBuffers3D)MergeGraphicsBuffers(tubes);
            }
            return lineBuffers;
        }
        #endregion
        #endregion
    }
}

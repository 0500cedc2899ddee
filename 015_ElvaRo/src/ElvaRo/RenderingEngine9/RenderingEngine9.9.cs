/*
 * Builds triangle-list vertex arrays for batches of crosses and rectangles placed at many center
 * points. It also turns polylines into line draw data, creates and releases textures, and expands
 * indexed triangle lists into plain ones. The two shape triangulators compute one set of corner
 * offsets up front, then run Parallel.For over the center points. Each point writes only its own
 * fixed-size slice of the output, so the iterations need no locking. Line draw data picks one of
 * three polyline triangulators by pattern and width, then stores either fast paletted vertices or
 * converted ones depending on m_bFastVerticesSupported. Texture methods work through integer
 * handles looked up in m_TextureUVContainer, where a negative handle means no texture.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Threading.Tasks;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.RenderingEngine9
{
    internal partial class RenderingEngine9 : ElvaRo.RenderingEngine.RenderingEngineBase
    {
        /// <summary>
        /// Builds a filled plus-shaped cross at every center point and rotates it by angle degrees.
        /// The arms have a fixed half-thickness of 1.5; the vertical arm reaches height/2 and the
        /// horizontal arm reaches width/2 from the center. Each point gets 12 fan triangles,
        /// preceded by 24 border triangles when borderWidth &gt; 0, so its slice holds 36 or 108
        /// vertices. Colors are read per point from the color arrays at the point's index.
        /// </summary>
        internal static FastColored2DVertexDirectX[] TriangulateCrossList(
            ElvaRo.RenderingDefinitions.PointFloat[] centerPoints,
            float width,
            float height,
            float borderWidth,
            float angle,
            ElvaRo.RenderingDefinitions.ArgbColorArray color1,
            ElvaRo.RenderingDefinitions.ArgbColorArray color2,
            ElvaRo.RenderingDefinitions.ArgbColorArray colorBorder,
            ElvaRo.RenderingDefinitions.GradientFillPoint gradientFillPoint)
        {
            // Arm half-thickness is fixed at 1.5 units whatever width and height are; those two
            // only set how far the arms reach.
            float fCrossWidthHalf = 1.5f;
            float fCrossHeightHalf = height / 2.0f;
            float fHalfWidth = width / 2.0f;
            ElvaRo.RenderingDefinitions.ArgbColorArray aiColorCenter = color1;
            ElvaRo.RenderingDefinitions.ArgbColorArray aiColorEdge = color2;
            // With a solid fill the outline vertices reuse the center color, so the fan
            // interpolates a single color; any other mode blends from color1 at the center to
            // color2 at the outline.
            if (gradientFillPoint == ElvaRo.RenderingDefinitions.GradientFillPoint.Solid)
                aiColorEdge = aiColorCenter;

            // A border is drawn only for a strictly positive width; zero or a negative value skips
            // the border ring and its 72 vertices per point.
            bool bDrawBorder = borderWidth > 0;
            ElvaRo.RenderingDefinitions.ArgbColorArray aiBorderColor = colorBorder;
            float fBorderWidth = borderWidth;

            int iMaxCenterPoints = centerPoints.Length;
            FastColored2DVertexDirectX[] aPrimitiveVertices = null;

            // The 12 outline corners run around the cross in order: the -Y arm, then the +X arm,
            // the +Y arm and the -X arm. The order matters because fan and border triangles join
            // consecutive corners. For example, width 20 and height 10 put the arm tips at x = ±10
            // and y = ±5, with arms 3 units thick.
            int iCrossCorners = 12;
            SharpDX.Vector2[] aVectors = new SharpDX.Vector2[iCrossCorners];
            aVectors[0].X = -fCrossWidthHalf; aVectors[0].Y = -fCrossWidthHalf;
            aVectors[1].X = -fCrossWidthHalf; aVectors[1].Y = -fCrossHeightHalf;
            aVectors[2].X = fCrossWidthHalf; aVectors[2].Y = -fCrossHeightHalf;
            aVectors[3].X = fCrossWidthHalf; aVectors[3].Y = -fCrossWidthHalf;
            aVectors[4].X = fHalfWidth; aVectors[4].Y = -fCrossWidthHalf;

            aVectors[5].X = fHalfWidth; aVectors[5].Y = fCrossWidthHalf;
            aVectors[6].X = fCrossWidthHalf; aVectors[6].Y = fCrossWidthHalf;
            aVectors[7].X = fCrossWidthHalf; aVectors[7].Y = fCrossHeightHalf;
            aVectors[8].X = -fCrossWidthHalf; aVectors[8].Y = fCrossHeightHalf;
            aVectors[9].X = -fCrossWidthHalf; aVectors[9].Y = fCrossWidthHalf;
            aVectors[10].X = -fHalfWidth; aVectors[10].Y = fCrossWidthHalf;
            aVectors[11].X = -fHalfWidth; aVectors[11].Y = -fCrossWidthHalf;
            // Degrees are negated and converted to radians with π/180. The same matrix rotates
            // both the fill outline and the border outline, so the two stay aligned.
            var matRotateZ = SharpDX.Matrix.RotationZ((-angle) * 3.1415927F / 180F);
            int iMaxJ;
            for (int j = 0; j < iCrossCorners; j++)
            {
                // Rotation is applied once to the shared offsets before the parallel loop; each
                // point then only adds its center, so every cross in the batch has the same
                // orientation.
                aVectors[j] = SharpDX.Vector2.TransformCoordinate(aVectors[j], matRotateZ);
            }
            
            // Stays null without a border; it is read only inside the bDrawBorder branch of the
            // loop.
            SharpDX.Vector2[] aBorderVectors = null;
            iMaxJ = iCrossCorners;
            if (bDrawBorder)
            {
                // Each outer extent grows by borderWidth, so a concave corner such as (-1.5,-1.5)
                // moves diagonally to (-1.5-b,-1.5-b) and each arm tip moves out along its axis.
                // With width 20, height 10 and border 2, the outer half-thickness is 3.5 and the
                // outer tips sit at ±12 and ±7.
                float fCrossWidthHalfOut = fCrossWidthHalf + fBorderWidth;
                float fHalfWidthOut = fHalfWidth + fBorderWidth;
                float fCrossHeightHalfOut = fCrossHeightHalf + fBorderWidth;

                // Outer corners use the same index order as the inner ones, so corner k of both
                // arrays bounds the same stretch of the ring.
                aBorderVectors = new SharpDX.Vector2[iMaxJ];
                aBorderVectors[0].X = -fCrossWidthHalfOut; aBorderVectors[0].Y = -fCrossWidthHalfOut;
                aBorderVectors[1].X = -fCrossWidthHalfOut; aBorderVectors[1].Y = -fCrossHeightHalfOut;
                aBorderVectors[2].X = fCrossWidthHalfOut; aBorderVectors[2].Y = -fCrossHeightHalfOut;
                aBorderVectors[3].X = fCrossWidthHalfOut; aBorderVectors[3].Y = -fCrossWidthHalfOut;
                aBorderVectors[4].X = fHalfWidthOut; aBorderVectors[4].Y = -fCrossWidthHalfOut;

                aBorderVectors[5].X = fHalfWidthOut; aBorderVectors[5].Y = fCrossWidthHalfOut;
                aBorderVectors[6].X = fCrossWidthHalfOut; aBorderVectors[6].Y = fCrossWidthHalfOut;
                aBorderVectors[7].X = fCrossWidthHalfOut; aBorderVectors[7].Y = fCrossHeightHalfOut;
                aBorderVectors[8].X = -fCrossWidthHalfOut; aBorderVectors[8].Y = fCrossHeightHalfOut;
                aBorderVectors[9].X = -fCrossWidthHalfOut; aBorderVectors[9].Y = fCrossWidthHalfOut;
                aBorderVectors[10].X = -fHalfWidthOut; aBorderVectors[10].Y = fCrossWidthHalfOut;
                aBorderVectors[11].X = -fHalfWidthOut; aBorderVectors[11].Y = -fCrossWidthHalfOut;
                for (int j = 0; j < iMaxJ; j++)
                {
                    aBorderVectors[j] = SharpDX.Vector2.TransformCoordinate(aBorderVectors[j], matRotateZ);
                }
            }

            // One fan triangle per outline corner. The border ring adds 12 quads of two triangles
            // each, written as 4 * 6 = 24.
            int iCrossTriangleCount = iCrossCorners;
            int iBorderTriangleCount = 0;
            if (bDrawBorder)
                iBorderTriangleCount = 4 * 6;
            // Size is points times (12 + 24, or 12 + 0) triangles times 3 vertices; for example,
            // 10 points with a border need 10 * 36 * 3 = 1080 vertices.
            aPrimitiveVertices = new FastColored2DVertexDirectX[iMaxCenterPoints * (iCrossTriangleCount + iBorderTriangleCount) * 3];

            // Equals iBorderTriangleCount * 3 and the length of the border triangle table below;
            // if these disagreed, neighbouring points' slices would overlap.
            int iBorderVertexCountPerPoint = 6 * 3 * 4;
            // Each iteration starts at its own point's offset and writes only that slice, so all
            // shared data is only read.
            Parallel.For(0, iMaxCenterPoints, SM.DefaultParallelOptions, iCenterPoint =>
            {
                // For example, with a border, point 2 starts at 2 * 36 * 3 = 216.
                int iVertexPos = iCenterPoint * (iCrossTriangleCount + iBorderTriangleCount) * 3;
                if (bDrawBorder)
                {
                    // Twelve quads, each split into two triangles, join inner corners k and k+1 to
                    // outer corners k and k+1. The last quad wraps from corner 0 back to corner 1,
                    // covering the whole ring between the outline and its offset. The table holds
                    // the same offsets for every point; only the center added below differs.
                    SharpDX.Vector2[] aBorderVectorsTris = new SharpDX.Vector2[] {
                      aBorderVectors[1], aBorderVectors[2], aVectors[2],
                      aBorderVectors[1], aVectors[2], aVectors[1],

                      aBorderVectors[2], aBorderVectors[3], aVectors[2],
                      aVectors[2], aBorderVectors[3], aVectors[3],

                      aBorderVectors[3], aBorderVectors[4], aVectors[4],
                      aBorderVectors[3], aVectors[4], aVectors[3],

                      aBorderVectors[4], aBorderVectors[5], aVectors[4],
                      aVectors[4], aBorderVectors[5], aVectors[5],
                      
                      aVectors[5], aBorderVectors[5], aBorderVectors[6],
                      aVectors[6], aVectors[5], aBorderVectors[6],
                      
                      aBorderVectors[6], aBorderVectors[7], aVectors[7],
                      aVectors[6], aBorderVectors[6], aVectors[7],

                      aVectors[8], aBorderVectors[7], aBorderVectors[8],
                      aVectors[8], aVectors[7], aBorderVectors[7],

                      aBorderVectors[9], aVectors[8], aBorderVectors[8],
                      aVectors[9], aVectors[8], aBorderVectors[9],

                      aVectors[10], aBorderVectors[9], aBorderVectors[10],
                      aVectors[10], aVectors[9], aBorderVectors[9],
                      
                      aBorderVectors[11], aVectors[10], aBorderVectors[10],
                      aBorderVectors[11], aVectors[11], aVectors[10],

                      aBorderVectors[11], aBorderVectors[0], aVectors[11],
                      aBorderVectors[0], aVectors[0], aVectors[11],

                      aBorderVectors[1], aVectors[1], aBorderVectors[0],
                      aVectors[1], aVectors[0], aBorderVectors[0]};

                    // Border vertices all take the per-point border color, so the ring is
                    // flat-shaded whatever the gradient setting.
                    for (int j = 0; j < iBorderVertexCountPerPoint; j++)
                    {
                        aPrimitiveVertices[iVertexPos].X = centerPoints[iCenterPoint].X + aBorderVectorsTris[j].X;
                        aPrimitiveVertices[iVertexPos].Y = centerPoints[iCenterPoint].Y + aBorderVectorsTris[j].Y;
                        aPrimitiveVertices[iVertexPos].Color = aiBorderColor[iCenterPoint];
                        iVertexPos++;
                    }
                }

                // Fan around the center: triangle j joins the center to corners j and j+1. A fan
                // covers the whole cross because every outline corner can be reached in a straight
                // line from the center without leaving the shape.
                for (int j = 0; j < iCrossTriangleCount; j++)
                {
                    aPrimitiveVertices[iVertexPos].X = centerPoints[iCenterPoint].X;
                    aPrimitiveVertices[iVertexPos].Y = centerPoints[iCenterPoint].Y;
                    // Only the center vertex carries color1; the two outline vertices carry the
                    // edge color, which gives the blend from middle to outline.
                    aPrimitiveVertices[iVertexPos].Color = aiColorCenter[iCenterPoint];
                    iVertexPos++;
                    aPrimitiveVertices[iVertexPos].X = centerPoints[iCenterPoint].X + aVectors[j].X;
                    aPrimitiveVertices[iVertexPos].Y = centerPoints[iCenterPoint].Y + aVectors[j].Y;
                    aPrimitiveVertices[iVertexPos].Color = aiColorEdge[iCenterPoint];
                    iVertexPos++;
                    int j2 = j + 1;
                    // For example, j = 11 pairs corner 11 with corner 0, which closes the outline.
                    if (j == iCrossCorners - 1)
                        j2 = 0;
                    aPrimitiveVertices[iVertexPos].X = centerPoints[iCenterPoint].X + aVectors[j2].X;
                    aPrimitiveVertices[iVertexPos].Y = centerPoints[iCenterPoint].Y + aVectors[j2].Y;
                    aPrimitiveVertices[iVertexPos].Color = aiColorEdge[iCenterPoint];
                    iVertexPos++;
                }
            });
            return aPrimitiveVertices;
        }

        /// <summary>
        /// Fills a quad at each center point using four corner offsets from the caller in
        /// aSectorVectors, which must hold at least four entries. Returns null for a null or empty
        /// point list. Linear, solid or equal-color input becomes two triangles with a color per
        /// corner. Any other fill becomes a four-triangle fan from the center, with color1 in the
        /// middle and color2 on the corners.
        /// </summary>
        private static FastColored2DVertexDirectX[] TriangulateRectListInner(
      ElvaRo.RenderingDefinitions.PointFloat[] centerPoints,
      ElvaRo.RenderingDefinitions.ArgbColorArray color1,
      ElvaRo.RenderingDefinitions.ArgbColorArray color2,
      ElvaRo.RenderingDefinitions.GradientFillPoint gradientFill,
      ElvaRo.RenderingDefinitions.Direction gradientDirection,
      SharpDX.Vector2[] aSectorVectors)
        {
            if (centerPoints == null || centerPoints.Length < 1)
                return null;
            ElvaRo.RenderingDefinitions.ArgbColorArray aiColorCenter = color1;
            ElvaRo.RenderingDefinitions.ArgbColorArray aiColorEdge = color2;

            int iMaxCenterPoints = centerPoints.Length;
            int iSectorCount = 4;
            FastColored2DVertexDirectX[] aPrimitiveVertices = null;

            // A linear gradient toward Center and a solid fill both collapse to one color by
            // making the edge color equal the center color.
            if (gradientFill == ElvaRo.RenderingDefinitions.GradientFillPoint.Linear && gradientDirection == ElvaRo.RenderingDefinitions.Direction.Center
                || gradientFill == ElvaRo.RenderingDefinitions.GradientFillPoint.Solid)
            {
                aiColorEdge = aiColorCenter;
            }

            // These cases need no distinct color at the middle, so two triangles per rect suffice;
            // every other combination takes the fan branch below.
            if (gradientFill == ElvaRo.RenderingDefinitions.GradientFillPoint.Linear
                || gradientFill == ElvaRo.RenderingDefinitions.GradientFillPoint.Solid
                || color1 == color2)
            {
                // Defaults match Down/Vertical, with color1 on the top corners and color2 on the
                // bottom. A direction not tested below, such as Center, keeps this mapping.
                ElvaRo.RenderingDefinitions.ArgbColorArray aiColorTL = aiColorCenter;
                ElvaRo.RenderingDefinitions.ArgbColorArray aiColorBL = aiColorEdge;
                ElvaRo.RenderingDefinitions.ArgbColorArray aiColorTR = aiColorCenter;
                ElvaRo.RenderingDefinitions.ArgbColorArray aiColorBR = aiColorEdge;
                if (gradientDirection == ElvaRo.RenderingDefinitions.Direction.Down ||
                    gradientDirection == ElvaRo.RenderingDefinitions.Direction.Vertical)
                {
                    aiColorTL = aiColorCenter;
                    aiColorBL = aiColorEdge;
                    aiColorTR = aiColorCenter;
                    aiColorBR = aiColorEdge;
                }
                else if (gradientDirection == ElvaRo.RenderingDefinitions.Direction.Up)
                {
                    // Up swaps top and bottom, so the blend runs from color2 at the top to color1
                    // at the bottom.
                    aiColorTL = aiColorEdge;
                    aiColorBL = aiColorCenter;
                    aiColorTR = aiColorEdge;
                    aiColorBR = aiColorCenter;
                }
                else if (gradientDirection == ElvaRo.RenderingDefinitions.Direction.Right ||
                    gradientDirection == ElvaRo.RenderingDefinitions.Direction.Horizontal)
                {
                    // Right and Horizontal put color1 on the left corners and color2 on the right;
                    // Left below swaps them.
                    aiColorTL = aiColorCenter;
                    aiColorBL = aiColorCenter;
                    aiColorTR = aiColorEdge;
                    aiColorBR = aiColorEdge;
                }
                else if (gradientDirection == ElvaRo.RenderingDefinitions.Direction.Left)
                {
                    aiColorTL = aiColorEdge;
                    aiColorBL = aiColorEdge;
                    aiColorTR = aiColorCenter;
                    aiColorBR = aiColorCenter;
                }
                // Offsets 3, 0 and 2 form the first triangle and 0, 1 and 2 the second, sharing
                // the 0–2 diagonal. With the colors assigned below, offsets 3, 0, 1 and 2 receive
                // the TL, TR, BR and BL colors, so callers must supply the corners in that order.
                float fTr1DeltaX1 = aSectorVectors[3].X;
                float fTr1DeltaX2 = aSectorVectors[0].X;
                float fTr1DeltaX3 = aSectorVectors[2].X;
                float fTr1DeltaY1 = aSectorVectors[3].Y;
                float fTr1DeltaY2 = aSectorVectors[0].Y;
                float fTr1DeltaY3 = aSectorVectors[2].Y;
                float fTr2DeltaX1 = aSectorVectors[0].X;
                float fTr2DeltaX2 = aSectorVectors[1].X;
                float fTr2DeltaX3 = aSectorVectors[2].X;
                float fTr2DeltaY1 = aSectorVectors[0].Y;
                float fTr2DeltaY2 = aSectorVectors[1].Y;
                float fTr2DeltaY3 = aSectorVectors[2].Y;
                int iTrianglesPerRect = 2;
                int iCornersPerTriangle = 3;
                // Six vertices per point; for example, 3 points give 18 vertices and point 2
                // starts at index 12.
                int iMaxPrimitiveVertices = centerPoints.Length * iTrianglesPerRect * iCornersPerTriangle;

                aPrimitiveVertices = new FastColored2DVertexDirectX[iMaxPrimitiveVertices];
                // The division cannot be by zero because an empty list returned earlier; the
                // result is 6 here and 12 in the fan branch.
                int iVertexCountPerPoint = iMaxPrimitiveVertices / iMaxCenterPoints;
                Parallel.For(0, iMaxCenterPoints, SM.DefaultParallelOptions, iCenterPoint =>
                {
                    int iVertexPos = iCenterPoint * iVertexCountPerPoint;
                    aPrimitiveVertices[iVertexPos].X = centerPoints[iCenterPoint].X + fTr1DeltaX1;
                    aPrimitiveVertices[iVertexPos].Y = centerPoints[iCenterPoint].Y + fTr1DeltaY1;
                    aPrimitiveVertices[iVertexPos].Color = aiColorTL[iCenterPoint];
                    iVertexPos++;

                    aPrimitiveVertices[iVertexPos].X = centerPoints[iCenterPoint].X + fTr1DeltaX2;
                    aPrimitiveVertices[iVertexPos].Y = centerPoints[iCenterPoint].Y + fTr1DeltaY2;
                    aPrimitiveVertices[iVertexPos].Color = aiColorTR[iCenterPoint];
                    iVertexPos++;

                    aPrimitiveVertices[iVertexPos].X = centerPoints[iCenterPoint].X + fTr1DeltaX3;
                    aPrimitiveVertices[iVertexPos].Y = centerPoints[iCenterPoint].Y + fTr1DeltaY3;
                    aPrimitiveVertices[iVertexPos].Color = aiColorBL[iCenterPoint];
                    iVertexPos++;

                    aPrimitiveVertices[iVertexPos].X = centerPoints[iCenterPoint].X + fTr2DeltaX1;
                    aPrimitiveVertices[iVertexPos].Y = centerPoints[iCenterPoint].Y + fTr2DeltaY1;
                    aPrimitiveVertices[iVertexPos].Color = aiColorTR[iCenterPoint];
                    iVertexPos++;

                    aPrimitiveVertices[iVertexPos].X = centerPoints[iCenterPoint].X + fTr2DeltaX2;
                    aPrimitiveVertices[iVertexPos].Y = centerPoints[iCenterPoint].Y + fTr2DeltaY2;
                    aPrimitiveVertices[iVertexPos].Color = aiColorBR[iCenterPoint];
                    iVertexPos++;

                    aPrimitiveVertices[iVertexPos].X = centerPoints[iCenterPoint].X + fTr2DeltaX3;
                    aPrimitiveVertices[iVertexPos].Y = centerPoints[iCenterPoint].Y + fTr2DeltaY3;
                    aPrimitiveVertices[iVertexPos].Color = aiColorBL[iCenterPoint];
                    iVertexPos++;
                });
            }
            else
            {
                // Four fan triangles of three vertices each gives 12 vertices per point; for
                // example, 3 points need 36.
                int iMaxPrimitiveVertices = iMaxCenterPoints * iSectorCount * 3; 
                aPrimitiveVertices = new FastColored2DVertexDirectX[iMaxPrimitiveVertices];
                int iVertexCountPerPoint = iMaxPrimitiveVertices / iMaxCenterPoints;
                Parallel.For(0, iMaxCenterPoints, SM.DefaultParallelOptions, iCenterPoint =>
                {
                    int iVertexPos = iCenterPoint * iVertexCountPerPoint;
                    // Triangle j joins the center to offsets j and j+1, and the last one wraps to
                    // offset 0. This covers all four sides of the quad, with color1 at the center
                    // blending out to color2 at every corner.
                    for (int j = 0; j < iSectorCount; j++)
                    {
                        aPrimitiveVertices[iVertexPos].X = centerPoints[iCenterPoint].X;
                        aPrimitiveVertices[iVertexPos].Y = centerPoints[iCenterPoint].Y;
                        aPrimitiveVertices[iVertexPos].Color = aiColorCenter[iCenterPoint];
                        iVertexPos++;
                        aPrimitiveVertices[iVertexPos].X = centerPoints[iCenterPoint].X + aSectorVectors[j].X;
                        aPrimitiveVertices[iVertexPos].Y = centerPoints[iCenterPoint].Y + aSectorVectors[j].Y;
                        aPrimitiveVertices[iVertexPos].Color = aiColorEdge[iCenterPoint];
                        iVertexPos++;
                        int j2 = j + 1;
                        if (j == iSectorCount - 1)
                            j2 = 0;
                        aPrimitiveVertices[iVertexPos].X = centerPoints[iCenterPoint].X + aSectorVectors[j2].X;
                        aPrimitiveVertices[iVertexPos].Y = centerPoints[iCenterPoint].Y + aSectorVectors[j2].Y;
                        aPrimitiveVertices[iVertexPos].Color = aiColorEdge[iCenterPoint];
                        iVertexPos++;
                    }
                });
            }

            return aPrimitiveVertices;
        }

        /// <summary>
        /// Returns null for null or single-point input. Otherwise it delegates to the overload that
        /// takes a LineDrawDataType and a ref DrawData, starting from null, and returns whatever
        /// that call stored.
        /// </summary>
        public override ElvaRo.RenderingEngine.DrawData MakeLineDrawData(ElvaRo.RenderingDefinitions.PointFloat[] points,
  bool separateLines, float width, ElvaRo.RenderingDefinitions.LinePattern linePattern, int patternScale,
          ElvaRo.RenderingDefinitions.LineAntialias aa, int lineColor,
          ElvaRo.RenderingDefinitions.LineJointMitering lineJointMetering,
          bool allowEndJoint, bool forceBeginJoint, bool allowUseOfShaderPattern = false)
        {
            if (points == null || points.Length < 2)
                return null;
            ElvaRo.RenderingEngine.DrawData drawData = null;
            MakeLineDrawData(LineDrawDataType.Undefined, ref drawData, points,
              separateLines, width, linePattern, patternScale, aa, lineColor, lineJointMetering, allowEndJoint, forceBeginJoint, allowUseOfShaderPattern);
            return drawData;
        }

        /// <summary>
        /// Fills ddRef with triangle-list vertices for the polyline. An existing DrawDataDirectX is
        /// reused in place; any other value, including null, is replaced by a new one. A null point
        /// list returns at once and leaves ddRef unchanged.
        /// </summary>
        public override void MakeLineDrawData(
            ref ElvaRo.RenderingEngine.DrawData ddRef,
            ElvaRo.RenderingDefinitions.PointFloat[] points,
           bool separateLines, float width, ElvaRo.RenderingDefinitions.LinePattern linePattern, int patternScale,
          ElvaRo.RenderingDefinitions.LineAntialias aa, int lineColor,
          ElvaRo.RenderingDefinitions.LineJointMitering lineJointMetering,
          bool allowEndJoint, bool forceBeginJoint,
          float[] values)
        {
            if (points == null)
                return;
            DrawDataDirectX drawData = null;
            if (ddRef is DrawDataDirectX)
                drawData = (DrawDataDirectX)ddRef;
            else
                drawData = new DrawDataDirectX(this);
            drawData.LineWidth = width;
            drawData.LinePattern = linePattern;
            drawData.LinePatternScale = patternScale;
            drawData.LineColor = System.Drawing.Color.FromArgb(lineColor);
            drawData.Type = DrawDataType.TriangleListPrimitives;
            drawData.LineAntiAliasing = aa;
            // Written back before triangulating, so the caller holds the filled object even when a
            // new one was created here.
            ddRef = drawData;

            FastPaletted2DVertexDirectX[] aStart = null;
            FastPaletted2DVertexDirectX[] aMain = null;
            drawData.Type = DrawDataType.TriangleListPrimitives;
            // Solid lines of width exactly 1.0 take the thin triangulator. Any other width, even
            // 0.99 or 1.01, takes the rounded one, which also receives the end and begin joint
            // flags. Non-solid patterns take the patterned path, which is not given the mitering
            // or joint flags.
            if (linePattern == ElvaRo.RenderingDefinitions.LinePattern.Solid)
            {
                if (width == 1.0f)
                    aMain = TriangulatePolyLineThin(points, width,
                    linePattern, patternScale, aa, lineJointMetering, values);
                else
                    aMain = TriangulatePolyLineRounded(points, width,
                    linePattern, patternScale, aa, lineJointMetering, allowEndJoint, forceBeginJoint, values);
            }
            else
                aMain = TriangulatePolyLinePatterned(points, false, width, linePattern, patternScale, aa, values);
            if (aStart != null)
            {
                if (m_bFastVerticesSupported)
                {
                    drawData.FastPalettedPrimitiveVertices = new FastPaletted2DVertexDirectX[aStart.Length + aMain.Length];
                    aStart.CopyTo(drawData.FastPalettedPrimitiveVertices, 0);
                    aMain.CopyTo(drawData.FastPalettedPrimitiveVertices, aStart.Length);
                }
                else
                {
                    drawData.PrimitiveVertices = new Colored2DVertexDirectX[aStart.Length + aMain.Length];
                    ConvertFastVerticesToVertices(aStart).CopyTo(drawData.PrimitiveVertices, 0);
                    ConvertFastVerticesToVertices(aMain).CopyTo(drawData.PrimitiveVertices, aStart.Length);
                }
            }
            else
            {
                // The fast paletted vertices are stored as produced when m_bFastVerticesSupported
                // is set. Otherwise they are converted into PrimitiveVertices through the ref
                // overload.
                if (m_bFastVerticesSupported)
                    drawData.FastPalettedPrimitiveVertices = aMain;
                else
                    ConvertFastVerticesToVertices ( aMain,ref drawData.PrimitiveVertices);
            }
        }

        /// <summary>
        /// Creates a texture from the bitmap's pixel data, size and palette and returns its handle,
        /// or -1 when source is null. The float size is truncated to whole pixels by the int casts.
        /// An alpha level other than 255 is then applied to the new texture, found by looking its
        /// handle up in m_TextureUVContainer.
        /// </summary>
        public override int CreateTexture(ElvaRo.RenderingDefinitions.IBitmapData source, int alphaLevel)
        {
            if (source != null)
            {
                ElvaRo.RenderingDefinitions.SizeFloat size = source.GetSize();
                int iNewTextureHandle = CreateTexture(source.GetData(false), (int)size.Width, (int)size.Height, source.GetPalette());
                if (alphaLevel != 255)
                {
                    var texture = ((TextureUV)this.m_TextureUVContainer.GetItem(iNewTextureHandle)).m_texture;
                    SetTextureAlpha(texture, alphaLevel);
                }
                return iNewTextureHandle;
            }
            else
                return -1;
        }

        /// <summary>
        /// Releases the device objects held by a TextureUV and sets the caller's reference to null.
        /// The surface takes precedence: when m_surface is set, only it is disposed and the texture
        /// fields are left alone. Otherwise m_texture and any surface taken from it are disposed.
        /// Each field is set to null after its Dispose. A value that is not a TextureUV is left
        /// untouched, reference included.
        /// </summary>
        public override void DisposeTexture(ref ElvaRo.RenderingEngine.TextureUVBase texture)
        {
            TextureUV t = texture as TextureUV;
            if (t != null)
            {
                if (t.m_surface != null)
                {
                    t.m_surface.Dispose();
                    t.m_surface = null;
                }
                else if (t.m_texture != null)
                {
                    t.m_texture.Dispose();
                    t.m_texture = null;
                    if (t.m_surfaceFromTexture != null)
                    {
                        t.m_surfaceFromTexture.Dispose();
                        t.m_surfaceFromTexture = null;
                    }
                }
                texture = null;
            }
        }

        /// <summary>
        /// Reports a negative handle, an entry that is not a TextureUV, or one with neither surface
        /// nor texture as disposed. Otherwise the surface decides when present, and the texture's
        /// IsDisposed is checked only without one, matching the precedence in DisposeTexture.
        /// </summary>
        public override bool IsTextureDisposed(int texture)
        {
            if (texture < 0)
                return true;
            TextureUV t = m_TextureUVContainer.GetItem(texture) as TextureUV;
            if (t != null)
            {
                if (t.m_surface != null)
                    return t.m_surface.IsDisposed;
                else if (t.m_texture != null)
                    return t.m_texture.IsDisposed;
            }
            return true;
        }

        /// <summary>
        /// Expands an indexed 3D triangle list into a plain one by copying vertices[indices[i]]
        /// into slot i, so shared vertices are duplicated; indices {0,1,2,2,1,3} over 4 vertices
        /// give 6 vertices. Returns null when source is not a DrawData3DDirectX. Textured vertices
        /// are preferred over colored vertices with normals, and 32-bit indices over 16-bit. With
        /// no index array, the result has a type but no vertices.
        /// </summary>
        public override ElvaRo.RenderingEngine.DrawData ConvertIndexedTriangleListToNonIndexedTriangleList(ElvaRo.RenderingEngine.DrawData source)
        {
            DrawData3DDirectX sourceDDataTmp = source as DrawData3DDirectX;
            if (sourceDDataTmp == null)
                return null;
            DrawData3DDirectX newDData = new DrawData3DDirectX(this);
            newDData.Type = ElvaRo.RenderingDefinitions.DrawDataType3D.TriangleListPrimitives;

            if (sourceDDataTmp.PositionNormalTextured != null)
            {
                // Only this branch switches to the textured type; the colored branch keeps the
                // TriangleListPrimitives type set above.
                newDData.Type = ElvaRo.RenderingDefinitions.DrawDataType3D.TexturedTriangleListPrimitives;
                if (sourceDDataTmp.Indices32 != null)
                {
                    // The output has one vertex per index, so its length is the index count, not
                    // the source vertex count; each index must lie inside the source vertex array.
                    int num = sourceDDataTmp.Indices32.Length;
                    newDData.PositionNormalTextured = new PositionNormalTextured[num];
                    for (int i = 0; i < num; i++)
                    {
                        newDData.PositionNormalTextured[i] = sourceDDataTmp.PositionNormalTextured[sourceDDataTmp.Indices32[i]];
                    }
                }
                else if (sourceDDataTmp.Indices16 != null)
                {
                    int num = sourceDDataTmp.Indices16.Length;
                    newDData.PositionNormalTextured = new PositionNormalTextured[num];
                    for (int i = 0; i < num; i++)
                    {
                        newDData.PositionNormalTextured[i] = sourceDDataTmp.PositionNormalTextured[sourceDDataTmp.Indices16[i]];
                    }
                }
            }
            else if (sourceDDataTmp.PrimitiveVerticesWithNormals != null)
            {
                if (sourceDDataTmp.Indices32 != null)
                {
                    int num = sourceDDataTmp.Indices32.Length;
                    newDData.PrimitiveVerticesWithNormals = new PositionNormalColored[num];
                    for (int i = 0; i < num; i++)
                    {
                        newDData.PrimitiveVerticesWithNormals[i] = sourceDDataTmp.PrimitiveVerticesWithNormals[sourceDDataTmp.Indices32[i]];
                    }
                }
                else if (sourceDDataTmp.Indices16 != null)
                {
                    int num = sourceDDataTmp.Indices16.Length;
                    newDData.PrimitiveVerticesWithNormals = new PositionNormalColored[num];
                    for (int i = 0; i < num; i++)
                    {
                        newDData.PrimitiveVerticesWithNormals[i] = sourceDDataTmp.PrimitiveVerticesWithNormals[sourceDDataTmp.Indices16[i]];
                    }
                }
            }
            return newDData;
        }

        /// <summary>
        /// Performs the same index expansion for 2D DrawDataDirectX and returns null for any other
        /// source. fastVertexFormat chooses whether FastPrimitiveVertices or PrimitiveVertices is
        /// read and written, so the source must hold the matching array. Textured sources always
        /// use TextureVertices. Any type other than the two triangle-list types gets no vertices
        /// copied.
        /// </summary>
        public override ElvaRo.RenderingEngine.DrawData ConvertIndexedTriangleListToNonIndexedTriangleList(ElvaRo.RenderingEngine.DrawData source, bool fastVertexFormat)
        {
            DrawDataDirectX sourceDDataTmp = source as DrawDataDirectX;
            if (sourceDDataTmp == null)
                return null;
            DrawDataDirectX newDData = new DrawDataDirectX(this);
            if (sourceDDataTmp.Type == DrawDataType.TriangleListPrimitives)
            {
                newDData.Type = DrawDataType.TriangleListPrimitives;
                if (sourceDDataTmp.Indices32 != null)
                {
                    int num = sourceDDataTmp.Indices32.Length;
                    if (fastVertexFormat)
                    {
                        // On OutOfMemoryException the failure is logged, a full garbage collection
                        // is forced and the allocation is tried once more; a second failure
                        // propagates to the caller.
                        try
                        {
                            newDData.FastPrimitiveVertices = new FastColored2DVertexDirectX[num];
                        }
                        catch (OutOfMemoryException ex)
                        {
                            Debug.Print("{0}ConvertIndexedTriangleListToNonIndexedTriangleList failed: {1}", DateTime.Now.ToString(), ex.ToString());
                            GC.Collect();
                            newDData.FastPrimitiveVertices = new FastColored2DVertexDirectX[num];
                        }
                        for (int i = 0; i < num; i++)
                        {
                            newDData.FastPrimitiveVertices[i] = sourceDDataTmp.FastPrimitiveVertices[sourceDDataTmp.Indices32[i]];
                        }
                    }
                    else
                    {
                        try
                        {
                            newDData.PrimitiveVertices = new Colored2DVertexDirectX[num];
                        }
                        catch (OutOfMemoryException ex)
                        {
                            Debug.Print("{0} ConvertIndexedTriangleListToNonIndexedTriangleList failed: {1}", DateTime.Now.ToString(), ex.ToString());
                            GC.Collect();
                            newDData.PrimitiveVertices = new Colored2DVertexDirectX[num];
                        }
                        for (int i = 0; i < num; i++)
                        {
                            newDData.PrimitiveVertices[i] = sourceDDataTmp.PrimitiveVertices[sourceDDataTmp.Indices32[i]];
                        }
                    }
                }
                else if (sourceDDataTmp.Indices16 != null)
                {
                    // 16-bit indices are used only when there is no 32-bit index array.
                    int num = sourceDDataTmp.Indices16.Length;
                    if (fastVertexFormat)
                    {
                        try
                        {
                            newDData.FastPrimitiveVertices = new FastColored2DVertexDirectX[num];
                        }
                        catch (OutOfMemoryException ex)
                        {
                            Debug.Print("{0} ConvertIndexedTriangleListToNonIndexedTriangleList failed: {1}", DateTime.Now.ToString(), ex.ToString());
                            GC.Collect();
                            newDData.FastPrimitiveVertices = new FastColored2DVertexDirectX[num];
                        }
                        for (int i = 0; i < num; i++)
                        {
                            newDData.FastPrimitiveVertices[i] = sourceDDataTmp.FastPrimitiveVertices[sourceDDataTmp.Indices16[i]];
                        }
                    }
                    else
                    {
                        try
                        {
                            newDData.PrimitiveVertices = new Colored2DVertexDirectX[num];
                        }
                        catch (OutOfMemoryException ex)
                        {
                            Debug.Print("{0} ConvertIndexedTriangleListToNonIndexedTriangleList failed: {1}", DateTime.Now.ToString(), ex.ToString());
                            GC.Collect();
                            newDData.PrimitiveVertices = new Colored2DVertexDirectX[num];
                        }
                        for (int i = 0; i < num; i++)
                        {
                            newDData.PrimitiveVertices[i] = sourceDDataTmp.PrimitiveVertices[sourceDDataTmp.Indices16[i]];
                        }
                    }
                }
            }
            else if (sourceDDataTmp.Type == DrawDataType.TexturedTriangleListPrimitives)
            {
                // Textured lists copy TextureVertices whatever fastVertexFormat says.
                newDData.Type = DrawDataType.TexturedTriangleListPrimitives;
                if (sourceDDataTmp.Indices32 != null)
                {
                    int num = sourceDDataTmp.Indices32.Length;
                    try
                    {
                        newDData.TextureVertices = new TransformedColoredTextured[num];
                    }
                    catch (OutOfMemoryException ex)
                    {
                        Debug.Print("{0} ConvertIndexedTriangleListToNonIndexedTriangleList failed: {1}", DateTime.Now.ToString(), ex.ToString());
                        newDData.TextureVertices = new TransformedColoredTextured[num];
                        GC.Collect();
                    }
                    for (int i = 0; i < num; i++)
                    {
                        newDData.TextureVertices[i] = sourceDDataTmp.TextureVertices[sourceDDataTmp.Indices32[i]];
                    }
                }
                else if (sourceDDataTmp.Indices16 != null)
                {
                    int num = sourceDDataTmp.Indices16.Length;
                    try
                    {
                        newDData.TextureVertices = new TransformedColoredTextured[num];
                    }
                    catch (OutOfMemoryException ex)
                    {
                        Debug.Print("{0} ConvertIndexedTriangleListToNonIndexedTriangleList failed: {1}", DateTime.Now.ToString(), ex.ToString());
                        GC.Collect();
                        newDData.TextureVertices = new TransformedColoredTextured[num];
                    }
                    for (int i = 0; i < num; i++)
                    {
                        newDData.TextureVertices[i] = sourceDDataTmp.TextureVertices[sourceDDataTmp.Indices16[i]];
                    }
                }
            }
            return newDData;
        }
    }
}

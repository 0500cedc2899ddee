using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using SharpDX;
using SharpDX.Direct3D9;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using RenderState = SharpDX.Direct3D9.RenderState;
using System.Threading.Tasks;

namespace ElvaRo.RenderingEngine9
{
    /// <summary>
    /// Members of the Direct3D 9 engine that its callers use.
    /// What the Direct3D 9 engine has no drawing for throws NotSupportedException; those charts
    /// need the Direct3D 11 engine.
    /// </summary>
    internal partial class RenderingEngine9
    {
        /// <summary>
        /// The chart that owns the engine; effect resources are looked up in its namespace.
        /// </summary>
        internal object m_chart;

        /// <summary>
        /// Presents that returned no result, counted for the debug messages.
        /// </summary>
        internal uint m_uiCounterPresentAlwaysNull;

        public override void SetRenderState<T>(RenderingDefinitions.RenderState state, T value)
        {
            SetRenderState(state, value.ToInt32(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Draws the data into the stencil buffer with the reference value 0, which clears the area
        /// that DrawDataAsStencil marked, and leaves the stencil test on.
        /// </summary>
        public override void ClearDataFromStencil(DrawData dd)
        {
            if (dd == null)
                return;
            m_dxDevice.SetRenderState(RenderState.StencilEnable, true);
            m_dxDevice.SetRenderState(RenderState.StencilFunc, Compare.Always);
            m_dxDevice.SetRenderState(RenderState.StencilRef, 0);
            m_dxDevice.SetRenderState(RenderState.StencilPass, StencilOperation.Replace);
            m_dxDevice.SetRenderState(RenderState.ZWriteEnable, false);
            DrawWithDrawData(dd);
            m_dxDevice.SetRenderState(RenderState.ZWriteEnable, true);
        }

        public override void DisableStencil()
        {
            m_dxDevice.SetRenderState(RenderState.StencilEnable, false);
        }

        /// <summary>
        /// The 3D axis draw data is not made by this engine (Initialize3DAxisDrawData gives none),
        /// so there are no vertices to allocate.
        /// </summary>
        public override void Initialize3DVertices(int iPointCountMajor, DrawDataType3D ddType, ref DrawData drawData)
        {
            drawData = null;
        }

        public override void Update3DAxisPosition(ref DrawData ddAxis, ref int iVertex, ref Vector3 v1, ref Vector3 v2, ref Vector3 v3, ref Vector3 v4, ref Vector3 cameraLoc, bool oppositeNormals)
        {
        }

        public override void Update3DAxisNibPosition(ref DrawData ddAxis, ref int iVertex, ref Vector3 v1, ref Vector3 v2, ref Vector3 v3, ref Vector3 v4, ref Vector3 cameraLoc, bool oppositeNormals)
        {
        }

        public override void Update3DDrawDataPoint(ref DrawData drawData, ref int iPoint, ref Vector3 data, int color)
        {
        }

        /// <summary>
        /// Replaces ddRef with a new single-color line; the engine picks no special line type.
        /// </summary>
        public override LineDrawDataType MakeLineDrawData(LineDrawDataType preferredDDType, ref DrawData ddRef, PointFloat[] points, bool separateLines, float width, LinePattern linePattern, int patternScale, LineAntialias aa, int lineColor, LineJointMitering lineJointMetering, bool allowEndJoint, bool forceBeginJoint)
        {
            return MakeLineDrawData(preferredDDType, ref ddRef, points, separateLines, width, linePattern, patternScale, aa, lineColor, lineJointMetering, allowEndJoint, forceBeginJoint, null);
        }

        /// <summary>
        /// Fills ddRef with a line of colored vertices (the palette-valued form takes a value a
        /// segment, which a colored line has not): one-pixel lines thin, wider ones with rounded
        /// joins, separate segments each on their own. Each segment takes the color of its first
        /// point when colors are given, else lineColor. The engine picks no special line type.
        /// </summary>
        public override LineDrawDataType MakeLineDrawData(LineDrawDataType preferredDDType, ref DrawData ddRef, PointFloat[] points, bool separateLines, float width, LinePattern linePattern, int patternScale, LineAntialias aa, int lineColor, LineJointMitering lineJointMetering, bool allowEndJoint, bool forceBeginJoint, int[] colors)
        {
            if (points == null)
                return LineDrawDataType.Undefined;
            DrawDataDirectX drawData = ddRef as DrawDataDirectX ?? new DrawDataDirectX(this);
            drawData.LineWidth = width;
            drawData.LinePattern = linePattern;
            drawData.LinePatternScale = patternScale;
            drawData.LineColor = System.Drawing.Color.FromArgb(lineColor);
            drawData.Type = DrawDataType.TriangleListPrimitives;
            drawData.LineAntiAliasing = aa;
            ddRef = drawData;

            FastColored2DVertexDirectX[] vertices;
            if (separateLines)
                vertices = width == 1.0f ? TriangulateLineThinSeparated(points, width, linePattern, patternScale, aa, lineJointMetering, lineColor, colors)
                    : TriangulateThickLineRoundedSeparated(points, width, linePattern, patternScale, aa, lineColor, lineJointMetering, colors);
            else
                vertices = width == 1.0f ? TriangulatePolyLineThin(points, width, linePattern, patternScale, aa, lineJointMetering, lineColor, colors)
                    : TriangulatePolyLineRounded(points, width, linePattern, patternScale, aa, lineColor, lineJointMetering, allowEndJoint, forceBeginJoint, colors);
            if (m_bFastVerticesSupported)
                drawData.FastPrimitiveVertices = vertices;
            else
                ConvertFastVerticesToVertices(vertices, ref drawData.PrimitiveVertices);
            return LineDrawDataType.Undefined;
        }

        public override List<DrawData> MakeLineDrawData(DrawColumnForArea[] aCoords, bool drawMin, bool drawMax, bool dataBreaking, float widthLow, LinePattern linePatternLow, int patternScaleLow, LineAntialias aaLow, LineJointMitering joinMiteringLow, int colorLow, float widthHigh, LinePattern linePatternHigh, int patternScaleHigh, LineAntialias aaHigh, LineJointMitering joinMiteringHigh, int colorHigh, int coordsSkipCountFromBeginning)
        {
            return MakeHighLowLineDrawData(aCoords, drawMin, drawMax, dataBreaking, widthLow, linePatternLow, patternScaleLow, aaLow, joinMiteringLow, colorLow, widthHigh, linePatternHigh, patternScaleHigh, aaHigh, joinMiteringHigh, colorHigh, coordsSkipCountFromBeginning);
        }

        /// <summary>
        /// A single-color 3D line: each point gets the color.
        /// </summary>
        public override DrawData MakeLineDrawData3D(Vector3[] coordsW, bool separateLines, float width, LineOptimization lineOptimization, LinePattern linePattern, int patternScale, LineAntialias aa, ColorRD color, LineJointMitering lineJointMitering)
        {
            ColorRD[] colors = coordsW == null ? null : Enumerable.Repeat(color, coordsW.Length).ToArray();
            return MakeLineDrawData3D(coordsW, separateLines, width, lineOptimization, linePattern, patternScale, aa, colors, lineJointMitering);
        }

        public override void MakeLineSegmentsDrawData(ref DrawData dd, PointFloat[] points, float[] angles, float width, LinePattern linePattern, int patternScale, LineAntialias aa, int color)
        {
            throw new NotSupportedException("Line segments need the Direct3D 11 engine.");
        }

        public override DrawData MakePointDrawData(PointFloat[] points, ColorRD[] color)
        {
            throw new NotSupportedException("Point draw data needs the Direct3D 11 engine.");
        }

        public override DrawData MakeRectangleDrawData(StockSeriesPointCoordinates[] points, ColorRD colorFillUp, ColorRD colorFillUpG, ColorRD colorFillDown, ColorRD colorFillDownG, GradientFill gradientFillTypeUp, GradientFill gradientFillTypeDown)
        {
            throw new NotSupportedException("Stock rectangles need the Direct3D 11 engine.");
        }

        public override DrawData MakeRectangleTextureDrawData(ref DrawData drawData, int texture, float xMin, float xMax, float yMin, float yMax, bool xAxisReversed, bool yAxisReversed, bool transponedTexture = false)
        {
            throw new NotSupportedException("Textured rectangles need the Direct3D 11 engine.");
        }

        public override void UpdatePaletteBuffers(float[] values, int[] color)
        {
            throw new NotSupportedException("Palette buffers need the Direct3D 11 engine.");
        }

        /// <summary>
        /// Transformed vertices (Z 0, RHW 1) of the same positions and colors.
        /// </summary>
        internal static Colored2DVertexDirectX[] ConvertFastVerticesToVertices(FastColored2DVertexDirectX[] vertices)
        {
            if (vertices == null)
                return null;
            var result = new Colored2DVertexDirectX[vertices.Length];
            for (int i = 0; i < vertices.Length; i++)
                result[i] = new Colored2DVertexDirectX(vertices[i].X, vertices[i].Y, vertices[i].Color);
            return result;
        }

        /// <summary>
        /// Transformed vertices of the same positions, opaque white: paletted vertices carry a
        /// value, not a color.
        /// </summary>
        internal static Colored2DVertexDirectX[] ConvertFastVerticesToVertices(FastPaletted2DVertexDirectX[] vertices)
        {
            if (vertices == null)
                return null;
            var result = new Colored2DVertexDirectX[vertices.Length];
            for (int i = 0; i < vertices.Length; i++)
                result[i] = new Colored2DVertexDirectX(vertices[i].X, vertices[i].Y, -1);
            return result;
        }

        internal static void ConvertFastVerticesToVertices(FastPaletted2DVertexDirectX[] vertices, ref Colored2DVertexDirectX[] result)
        {
            result = ConvertFastVerticesToVertices(vertices);
        }

        internal static void ConvertFastVerticesToVertices(FastColored2DVertexDirectX[] vertices, ref Colored2DVertexDirectX[] result)
        {
            result = ConvertFastVerticesToVertices(vertices);
        }

        /// <summary>
        /// Turns rectangle markers into triangles using four corner offsets that the caller has
        /// already computed. Returns null for a null or empty point array.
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

            // A linear gradient toward the center, and any solid fill, both draw with one color.
            // In that case the edge color becomes the center color.
            if (gradientFill == ElvaRo.RenderingDefinitions.GradientFillPoint.Linear && gradientDirection == ElvaRo.RenderingDefinitions.Direction.Center
                || gradientFill == ElvaRo.RenderingDefinitions.GradientFillPoint.Solid)
            {
                aiColorEdge = aiColorCenter;
            }

            // When a two-triangle split can show the color (a linear or solid fill, or both color
            // arrays equal), each rectangle uses 6 vertices. Otherwise it becomes a 4-sector fan
            // of 12 vertices, so a radial gradient can meet at the middle.
            if (gradientFill == ElvaRo.RenderingDefinitions.GradientFillPoint.Linear
                || gradientFill == ElvaRo.RenderingDefinitions.GradientFillPoint.Solid
                || color1 == color2)
            {
                // These defaults apply for any direction not listed below: center color on one
                // side and edge color on the other, the same as Down.
                ElvaRo.RenderingDefinitions.ArgbColorArray aiColorTL = aiColorCenter;
                ElvaRo.RenderingDefinitions.ArgbColorArray aiColorBL = aiColorEdge;
                ElvaRo.RenderingDefinitions.ArgbColorArray aiColorTR = aiColorCenter;
                ElvaRo.RenderingDefinitions.ArgbColorArray aiColorBR = aiColorEdge;
                // Down and Vertical give the same layout, as do Right and Horizontal. Up and Left
                // are the mirrored layouts.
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
                    aiColorTL = aiColorEdge;
                    aiColorBL = aiColorCenter;
                    aiColorTR = aiColorEdge;
                    aiColorBR = aiColorCenter;
                }
                else if (gradientDirection == ElvaRo.RenderingDefinitions.Direction.Right ||
                    gradientDirection == ElvaRo.RenderingDefinitions.Direction.Horizontal)
                {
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
                // Triangle 1 uses corner offsets 3, 0, 2 and triangle 2 uses 0, 1, 2. The two
                // triangles share the diagonal from corner 0 to corner 2, so together they cover
                // the quad.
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
                int iMaxPrimitiveVertices = centerPoints.Length * iTrianglesPerRect * iCornersPerTriangle;

                aPrimitiveVertices = new FastColored2DVertexDirectX[iMaxPrimitiveVertices];
                // This is always 6 here. It is derived so the stride follows the allocation if the
                // counts change.
                int iVertexCountPerPoint = iMaxPrimitiveVertices / iMaxCenterPoints;
                Parallel.For(0, iMaxCenterPoints, SM.DefaultParallelOptions, iCenterPoint =>
                {
                    int iVertexPos = iCenterPoint * iVertexCountPerPoint;
                    // The color names assume a corner order in aSectorVectors. The caller must
                    // build the offsets in that same order, or the gradient will face the wrong
                    // way.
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
                // 4 sectors * 3 vertices = 12 vertices per rectangle. Example: 100 points give
                // 1200 vertices.
                int iMaxPrimitiveVertices = iMaxCenterPoints * iSectorCount * 3; 
                aPrimitiveVertices = new FastColored2DVertexDirectX[iMaxPrimitiveVertices];
                int iVertexCountPerPoint = iMaxPrimitiveVertices / iMaxCenterPoints;
                Parallel.For(0, iMaxCenterPoints, SM.DefaultParallelOptions, iCenterPoint =>
                {
                    int iVertexPos = iCenterPoint * iVertexCountPerPoint;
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
                        // The last sector wraps to corner 0, closing the rectangle.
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
    }
}

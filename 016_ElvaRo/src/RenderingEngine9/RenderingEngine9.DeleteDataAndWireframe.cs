/*
 * Helpers for the DirectX 9 rendering engine that work on draw data the engine has already built.
 * They pick a cell of a 3D surface under a pick ray, trim leading vertices of 2D draw data at an X
 * limit, make a colour-blended copy of triangle draw data for highlighting, and build wireframe
 * line or dot draw data from a grid of projected points. A last helper rewrites only the colour
 * field of each vertex in a locked vertex buffer. The trim methods replace arrays inside the
 * DrawData they are given, while the highlight and wireframe methods return new DrawDataDirectX
 * objects bound to this engine.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using SharpDX;
using SharpDX.Direct3D9;
using SharpDX.Mathematics.Interop;
using Color = System.Drawing.Color;
using PointF = System.Drawing.PointF;
using System.IO;

namespace ElvaRo.RenderingEngine9
{
    /// <summary>
    /// Implementation of DirectX9 rendering engine.
    /// </summary>
    partial class RenderingEngine9 : RenderingEngineBase
    {
        #region IsMouseOverSurfaceSeries3D()
        /// <summary>
        /// Chooses one index array and one vertex array from the 3D draw data and hands them, with
        /// the pick ray and the row width in indices, to DetectMouseHitCell, which produces the hit
        /// column, row and distance.
        /// </summary>
        public override void IsMouseOverSurfaceSeries3D(DrawData drawData, int x, int y, Ray pickRay, int iIndicesPerRow, out float distance, out int mouseHitColumn, out int mouseHitRow)
        {
            DrawData3DDirectX DD = drawData as DrawData3DDirectX;

            // These defaults mean no hit, and they are what the caller gets when the data is not
            // DrawData3DDirectX or when no branch below matches.
            distance = float.NaN;
            mouseHitColumn = -1;
            mouseHitRow = -1;

            if (DD == null)
                return;

            // A 32-bit index array wins over a 16-bit one, and in each case the vertex arrays are
            // tried in a fixed order: PrimitiveVerticesWithNormals, then PositionNormalTextured,
            // then PositionNormalValue, so only the first non-null one is tested.
            if (DD.Indices32 != null)
            {
                if (DD.PrimitiveVerticesWithNormals != null)
                {
                    DetectMouseHitCell(DD.PrimitiveVerticesWithNormals, DD.Indices32, pickRay, iIndicesPerRow, out mouseHitColumn, out mouseHitRow, out distance);
                }
                else if (DD.PositionNormalTextured != null)
                {
                    DetectMouseHitCell(DD.PositionNormalTextured, DD.Indices32, pickRay, iIndicesPerRow, out mouseHitColumn, out mouseHitRow, out distance);
                }
                else if (DD.PositionNormalValue != null)
                {
                    DetectMouseHitCell(DD.PositionNormalValue, DD.Indices32, pickRay, iIndicesPerRow, out mouseHitColumn, out mouseHitRow, out distance);
                }
            }
            else if (DD.Indices16 != null)
            {
                if (DD.PrimitiveVerticesWithNormals != null)
                {
                    // The 16-bit indices are widened by ConvertIndices16To32 on every call, so the
                    // same 32-bit DetectMouseHitCell overloads serve both index sizes.
                    DetectMouseHitCell(DD.PrimitiveVerticesWithNormals, ConvertIndices16To32(DD.Indices16), pickRay, iIndicesPerRow, out mouseHitColumn, out mouseHitRow, out distance);
                }
                else if (DD.PositionNormalTextured != null)
                {
                    DetectMouseHitCell(DD.PositionNormalTextured, ConvertIndices16To32(DD.Indices16), pickRay, iIndicesPerRow, out mouseHitColumn, out mouseHitRow, out distance);
                }
                else if (DD.PositionNormalValue != null)
                {
                    DetectMouseHitCell(DD.PositionNormalValue, ConvertIndices16To32(DD.Indices16), pickRay, iIndicesPerRow, out mouseHitColumn, out mouseHitRow, out distance);
                }
            }
            else if (DD.PrimitiveVerticesWithNormals != null)
            {
                // Without any index array a hit test runs only when Type matches the non-indexed
                // triangle-list kind for that vertex format, and null is passed in place of
                // indices; any other Type leaves the no-hit defaults.
                if (DD.Type == DrawDataType3D.TriangleListPrimitives)
                {
                    DetectMouseHitCell(DD.PrimitiveVerticesWithNormals, null, pickRay, iIndicesPerRow, out mouseHitColumn, out mouseHitRow, out distance);
                }
            }
            else if (DD.PositionNormalTextured != null)
            {
                if (DD.Type == DrawDataType3D.TexturedTriangleListPrimitives)
                {
                    DetectMouseHitCell(DD.PositionNormalTextured, null, pickRay, iIndicesPerRow, out mouseHitColumn, out mouseHitRow, out distance);
                }
            }
            else if (DD.PositionNormalValue != null)
            {
                // PositionNormalValue data is tested against TriangleListPrimitives, not the
                // textured type, so a textured type with only this vertex array gives no hit.
                if (DD.Type == DrawDataType3D.TriangleListPrimitives)
                {
                    DetectMouseHitCell(DD.PositionNormalValue, null, pickRay, iIndicesPerRow, out mouseHitColumn, out mouseHitRow, out distance);
                }
            }
        }

        /// <summary>
        /// Builds the plane through the three triangle vertices and intersects the pick ray with
        /// it; collisionDistance comes out as the straight-line distance from vCamera to that
        /// collisionPoint, and both are returned through out parameters.
        /// </summary>
        private static void UpdateCollisionDistance(ref Ray ray, ref Vector3 v1, ref Vector3 v2, ref Vector3 v3, ref Vector3 vCamera, out Vector3 collisionPoint, out float collisionDistance)
        {
            Plane plane = new Plane(v1, v2, v3);
            bool doesIntersect = ray.Intersects(ref plane, out collisionPoint);

            float distance1 = Vector3.Distance(vCamera, collisionPoint);
            float distance2 = Vector3.Distance(vCamera, collisionPoint);
            float distance3 = Vector3.Distance(vCamera, collisionPoint);
            collisionDistance = (distance1 + distance2 + distance3) / 3;
        }
        #endregion
        #region DeleteRenderingDataAfterX

        /// <summary>
        /// Removes the leading run of vertices or primitives whose X is greater than xLimit;
        /// scanning starts at index 0 and stops at the first one that fails, so points beyond the
        /// limit later in the array are kept.
        /// </summary>
        public override void DeleteRenderingDataAfterX(DrawData data, float xLimit)
        {
            DrawDataDirectX dd = data as DrawDataDirectX;

            if (dd == null) return;

            // Only these point and line-list types and the triangle and DxLine types below are
            // trimmed; draw data of any other type is returned unchanged.
            if (dd.Type == DrawDataType.Dots ||
                dd.Type == DrawDataType.LineListPrimitives ||
                dd.Type == DrawDataType.LineStripPrimitives)
            {
                // If both vertex arrays are set, only FastPrimitiveVertices is trimmed.
                if (dd.FastPrimitiveVertices != null)
                {
                    var fastPrimitiveVertices = dd.FastPrimitiveVertices;
                    int iArrayLength = fastPrimitiveVertices.Length;
                    int i = 0;

                    // Example: X values 5, 4, 3, 2 with xLimit 3.5 stop at i = 2, so 5 and 4 are
                    // dropped and 3, 2 remain; the negated test also stops on a NaN X.
                    for (i = 0; i < iArrayLength; i++)
                    {
                        if (!(fastPrimitiveVertices[i].X > xLimit)) break;
                    }

                    // Line lists are vertex pairs, so an odd cut point is moved back one; with X
                    // values 5, 4, 3, 2 and xLimit 4.5 the scan gives i = 1, which becomes 0, and
                    // nothing is removed.
                    if (dd.Type == DrawDataType.LineListPrimitives)
                    {
                        //needs to remain an even number
                        if (i % 2 != 0) i--;
                    }

                    // The remainder is copied into a new array that replaces the old reference, so
                    // anyone holding the old array still sees the untrimmed data; if every vertex
                    // qualifies the result is an empty array.
                    int iNewArrayLength = iArrayLength - i;
                    dd.FastPrimitiveVertices = new FastColored2DVertexDirectX[iNewArrayLength];
                    Array.Copy(fastPrimitiveVertices, i, dd.FastPrimitiveVertices, 0, iNewArrayLength);
                }
                else if (dd.PrimitiveVertices != null)
                {
                    var primitiveVertices = dd.PrimitiveVertices;
                    int iArrayLength = primitiveVertices.Length;
                    int i = 0;

                    for (i = 0; i < iArrayLength; i++)
                    {
                        if (!(primitiveVertices[i].X > xLimit)) break;
                    }

                    if (dd.Type == DrawDataType.LineListPrimitives)
                    {
                        //needs to remain an even number
                        if (i % 2 != 0) i--;
                    }

                    int iNewArrayLength = iArrayLength - i;
                    dd.PrimitiveVertices = new Colored2DVertexDirectX[iNewArrayLength];
                    Array.Copy(primitiveVertices, i, dd.PrimitiveVertices, 0, iNewArrayLength);
                }
            }
            else if (dd.Type == DrawDataType.TriangleListPrimitives)
            {
                // Triangles are dropped only as whole units: all three vertices must have X above
                // xLimit; a triangle with one vertex at or below the limit ends the scan.
                if (dd.FastPrimitiveVertices != null)
                {
                    var fastPrimitiveVertices = dd.FastPrimitiveVertices;
                    int iArrayLength = fastPrimitiveVertices.Length;
                    int iTriangleCount = iArrayLength / 3;
                    int i = 0;

                    for (i = 0; i < iTriangleCount; i++)
                    {
                        if (!(fastPrimitiveVertices[i * 3 + 0].X > xLimit)
                            || !(fastPrimitiveVertices[i * 3 + 1].X > xLimit)
                            || !(fastPrimitiveVertices[i * 3 + 2].X > xLimit))
                            break;
                    }

                    // Example: 10 vertices give 3 whole triangles; if the first 2 qualify, 6
                    // vertices go and 4 remain, including the trailing vertex that belongs to no
                    // full triangle.
                    int iNewArrayLength = iArrayLength - (i * 3);
                    dd.FastPrimitiveVertices = new FastColored2DVertexDirectX[iNewArrayLength];
                    Array.Copy(fastPrimitiveVertices, i * 3, dd.FastPrimitiveVertices, 0, iNewArrayLength);
                }
                else if (dd.PrimitiveVertices != null)
                {
                    var primitiveVertices = dd.PrimitiveVertices;
                    int iArrayLength = primitiveVertices.Length;
                    int iTriangleCount = iArrayLength / 3;
                    int i = 0;

                    for (i = 0; i < iTriangleCount; i++)
                    {
                        if (!(primitiveVertices[i * 3 + 0].X > xLimit)
                            || !(primitiveVertices[i * 3 + 1].X > xLimit)
                            || !(primitiveVertices[i * 3 + 2].X > xLimit))
                            break;
                    }

                    int iNewArrayLength = iArrayLength - (i * 3);
                    dd.PrimitiveVertices = new Colored2DVertexDirectX[iNewArrayLength];
                    Array.Copy(primitiveVertices, i * 3, dd.PrimitiveVertices, 0, iNewArrayLength);
                }
            }
            else if (dd.Type == DrawDataType.LineStripDxLine)
            {
                // For the DxLine types DxLineVertices is read without a null check, so it must be
                // set whenever Type is LineStripDxLine or LinesDxLine.
                var dxLinePoints = dd.DxLineVertices;
                int iArrayLength = dxLinePoints.Length;
                int i = 0;

                for (i = 0; i < iArrayLength; i++)
                {
                    if (!(dxLinePoints[i].X > xLimit)) break;
                }

                int iNewArrayLength = iArrayLength - i;
                dd.DxLineVertices = new RawVector2[iNewArrayLength];
                Array.Copy(dxLinePoints, i, dd.DxLineVertices, 0, iNewArrayLength);
            }
            else if (dd.Type == DrawDataType.LinesDxLine)
            {
                var dxLinePoints = dd.DxLineVertices;
                int iArrayLength = dxLinePoints.Length;
                // LinesDxLine stores separate segments as point pairs, so the scan runs per
                // segment and both ends must be above xLimit for it to be removed.
                int iLineCount = iArrayLength / 2;
                int i = 0;

                for (i = 0; i < iLineCount; i++)
                {
                    if (!(dxLinePoints[i * 2 + 0].X > xLimit)
                        || !(dxLinePoints[i * 2 + 1].X > xLimit))
                        break;
                }

                // Example: 6 points make 3 segments; if only the first segment qualifies, i = 1
                // and 2 points are dropped, leaving 4.
                int iNewArrayLength = iArrayLength - (i * 2);
                dd.DxLineVertices = new RawVector2[iNewArrayLength];
                Array.Copy(dxLinePoints, i * 2, dd.DxLineVertices, 0, iNewArrayLength);
            }
        }
        #endregion
        #region DeleteRenderingDataBeforeX

        /// <summary>
        /// Mirror of DeleteRenderingDataAfterX: removes the leading run whose X is less than
        /// xLimit, with the same per-type grouping, pairing rule, array replacement and precedence
        /// of FastPrimitiveVertices.
        /// </summary>
        public override void DeleteRenderingDataBeforeX(DrawData data, float xLimit)
        {
            DrawDataDirectX dd = data as DrawDataDirectX;

            if (dd == null) return;

            if (dd.Type == DrawDataType.Dots ||
                dd.Type == DrawDataType.LineListPrimitives ||
                dd.Type == DrawDataType.LineStripPrimitives)
            {
                if (dd.FastPrimitiveVertices != null)
                {
                    var fastPrimitiveVertices = dd.FastPrimitiveVertices;
                    int iArrayLength = fastPrimitiveVertices.Length;
                    int i = 0;

                    for (i = 0; i < iArrayLength; i++)
                    {
                        // Example: X values 1, 2, 3, 4 with xLimit 2.5 stop at i = 2, leaving 3,
                        // 4; a vertex exactly at xLimit stops the scan and is kept.
                        if (!(fastPrimitiveVertices[i].X < xLimit))
                            break;
                    }

                    // Keeping the cut even stops a line list from starting mid-pair; with X values
                    // 1, 2, 3, 4 and xLimit 1.5, i = 1 becomes 0 and nothing is removed.
                    if (dd.Type == DrawDataType.LineListPrimitives)
                    {
                        //needs to remain an even number
                        if (i % 2 != 0) i--;
                    }

                    int iNewArrayLength = iArrayLength - i;
                    dd.FastPrimitiveVertices = new FastColored2DVertexDirectX[iNewArrayLength];
                    Array.Copy(fastPrimitiveVertices, i, dd.FastPrimitiveVertices, 0, iNewArrayLength);
                }
                else if (dd.PrimitiveVertices != null)
                {
                    var primitiveVertices = dd.PrimitiveVertices;
                    int iArrayLength = primitiveVertices.Length;
                    int i = 0;

                    for (i = 0; i < iArrayLength; i++)
                    {
                        if (!(primitiveVertices[i].X < xLimit))
                            break;
                    }

                    if (dd.Type == DrawDataType.LineListPrimitives)
                    {
                        //needs to remain an even number
                        if (i % 2 != 0) i--;
                    }

                    int iNewArrayLength = iArrayLength - i;
                    dd.PrimitiveVertices = new Colored2DVertexDirectX[iNewArrayLength];
                    Array.Copy(primitiveVertices, i, dd.PrimitiveVertices, 0, iNewArrayLength);
                }
            }
            else if (dd.Type == DrawDataType.TriangleListPrimitives)
            {
                if (dd.FastPrimitiveVertices != null)
                {
                    var fastPrimitiveVertices = dd.FastPrimitiveVertices;
                    int iArrayLength = fastPrimitiveVertices.Length;
                    int iTriangleCount = iArrayLength / 3;
                    int i = 0;

                    for (i = 0; i < iTriangleCount; i++)
                    {
                        // All three vertices must lie below xLimit for a triangle to be removed;
                        // the first triangle touching or crossing the limit is kept along with
                        // everything after it.
                        if (!(fastPrimitiveVertices[i * 3 + 0].X < xLimit)
                            || !(fastPrimitiveVertices[i * 3 + 1].X < xLimit)
                            || !(fastPrimitiveVertices[i * 3 + 2].X < xLimit))
                            break;
                    }

                    int iNewArrayLength = iArrayLength - (i * 3);
                    dd.FastPrimitiveVertices = new FastColored2DVertexDirectX[iNewArrayLength];
                    Array.Copy(fastPrimitiveVertices, i * 3, dd.FastPrimitiveVertices, 0, iNewArrayLength);
                }
                else if (dd.PrimitiveVertices != null)
                {
                    var primitiveVertices = dd.PrimitiveVertices;
                    int iArrayLength = primitiveVertices.Length;
                    int iTriangleCount = iArrayLength / 3;
                    int i = 0;

                    for (i = 0; i < iTriangleCount; i++)
                    {
                        if (!(primitiveVertices[i * 3 + 0].X < xLimit)
                            || !(primitiveVertices[i * 3 + 1].X < xLimit)
                            || !(primitiveVertices[i * 3 + 2].X < xLimit))
                            break;
                    }

                    int iNewArrayLength = iArrayLength - (i * 3);
                    dd.PrimitiveVertices = new Colored2DVertexDirectX[iNewArrayLength];
                    Array.Copy(primitiveVertices, i * 3, dd.PrimitiveVertices, 0, iNewArrayLength);
                }
            }
            else if (dd.Type == DrawDataType.LineStripDxLine)
            {
                var dxLinePoints = dd.DxLineVertices;
                int iArrayLength = dxLinePoints.Length;
                int i = 0;

                for (i = 0; i < iArrayLength; i++)
                {
                    // DxLine strip points are trimmed one by one, since every point in a strip
                    // joins its neighbours.
                    if (!(dxLinePoints[i].X < xLimit))
                        break;
                }

                int iNewArrayLength = iArrayLength - i;
                dd.DxLineVertices = new RawVector2[iNewArrayLength];
                Array.Copy(dxLinePoints, i, dd.DxLineVertices, 0, iNewArrayLength);
            }
            else if (dd.Type == DrawDataType.LinesDxLine)
            {
                var dxLinePoints = dd.DxLineVertices;
                int iArrayLength = dxLinePoints.Length;
                int iLineCount = iArrayLength / 2;
                int i = 0;

                for (i = 0; i < iLineCount; i++)
                {
                    // Both ends of a segment must be below xLimit for the pair to be removed.
                    if (!(dxLinePoints[i * 2 + 0].X < xLimit)
                        || !(dxLinePoints[i * 2 + 1].X < xLimit))
                        break;
                }

                int iNewArrayLength = iArrayLength - (i * 2);
                dd.DxLineVertices = new RawVector2[iNewArrayLength];
                Array.Copy(dxLinePoints, i * 2, dd.DxLineVertices, 0, iNewArrayLength);
            }
        }

        #endregion
        #region MakeHighlightedTriangleDrawData

        /// <summary>
        /// Returns a new draw data whose triangles sit at the same positions as the source but
        /// whose colours are blended toward colorHighlight by CalcGradient with
        /// dGradientPositionPercents; the source data is only read.
        /// </summary>
        public override DrawData MakeHighlightedTriangleDrawData(DrawData data, ColorRD colorHighlight, double dGradientPositionPercents)
        {
            DrawDataDirectX ddSource = data as DrawDataDirectX;

            if (ddSource == null) return null;
            // Null is returned for anything that is not a DrawDataDirectX of
            // TriangleListPrimitives, so callers must handle a null result.
            if (ddSource.Type != DrawDataType.TriangleListPrimitives) return null;

            DrawDataDirectX dd = new DrawDataDirectX(this);
            dd.Type = ddSource.Type;

            // The highlight colour is turned into ARGB once, outside the parallel loops, and
            // shared by every vertex.
            int iHighlightColor = colorHighlight.ToArgb();

            if (ddSource.FastPrimitiveVertices != null)
            {
                var length = ddSource.FastPrimitiveVertices.Length;
                dd.FastPrimitiveVertices = new FastColored2DVertexDirectX[length];
                // Each iteration writes only slot i of the new array and reads only slot i of the
                // source, so the parallel loop needs no locking.
                Parallel.For(0, length, SM.DefaultParallelOptions, delegate (int i)
                {
                    dd.FastPrimitiveVertices[i].X = ddSource.FastPrimitiveVertices[i].X;
                    dd.FastPrimitiveVertices[i].Y = ddSource.FastPrimitiveVertices[i].Y;
                    dd.FastPrimitiveVertices[i].Color = CalcGradient(ddSource.FastPrimitiveVertices[i].Color, iHighlightColor, dGradientPositionPercents);
                });
            }

            // This is a separate if, not an else: when the source has both arrays, both are copied
            // and blended.
            if (ddSource.PrimitiveVertices != null)
            {
                var length = ddSource.PrimitiveVertices.Length;
                dd.PrimitiveVertices = new Colored2DVertexDirectX[length];
                Parallel.For(0, length, SM.DefaultParallelOptions, delegate (int i)
                {
                    dd.PrimitiveVertices[i].X = ddSource.PrimitiveVertices[i].X;
                    dd.PrimitiveVertices[i].Y = ddSource.PrimitiveVertices[i].Y;
                    // Full vertices also carry Z and RHW, which are copied unchanged so the
                    // highlighted copy draws at the same depth as the source.
                    dd.PrimitiveVertices[i].Z = ddSource.PrimitiveVertices[i].Z;
                    dd.PrimitiveVertices[i].RHW = ddSource.PrimitiveVertices[i].RHW;
                    dd.PrimitiveVertices[i].Color = CalcGradient(ddSource.PrimitiveVertices[i].Color, iHighlightColor, dGradientPositionPercents);
                });
            }

            return dd;
        }

        #endregion
        #region RebuildWireframeInner

        /// <summary>
        /// Builds draw data for a surface wireframe or dot cloud from a grid of projected points
        /// indexed as renderingPoints[column][row], choosing the draw data type from wireframeType,
        /// line width and line pattern; any other wireframeType gives null.
        /// </summary>
        public override DrawData RebuildWireframeInner(IntensityRenderingPoint[][] renderingPoints, int iVertexCols, int iVertexRows,
            SurfaceWireframeType wireframeType, ColorRD lineColor, float width, LinePattern linePattern,
           int linePatternScale, LineAntialias lineAA)
        {
            // Source-point colouring uses each point's own Color instead of lineColor, and it is
            // honoured on the thin solid line path and the plain dot path.
            bool bSourcePointColored = wireframeType == SurfaceWireframeType.WireframeSourcePointColored ||
                                       wireframeType == SurfaceWireframeType.DotsSourcePointColored;
            DrawDataDirectX drawData = null;
            int ColorArgb = lineColor.ToArgb();

            // The three wireframe types share the segment layout: first every horizontal segment
            // along each row, then every vertical segment down each column.
            if (wireframeType == SurfaceWireframeType.Wireframe || wireframeType == SurfaceWireframeType.WireframePalettedByValue ||wireframeType == SurfaceWireframeType.WireframeSourcePointColored)
            {
                // Wide or patterned lines take the DxLine path, which draws every segment with the
                // one LineColor, so per-point colours and values are not used here even for the
                // paletted and source-coloured wireframe types.
                if (width > 1 || linePattern != LinePattern.Solid)
                {
                    drawData = new DrawDataDirectX(this);
                    drawData.Type = DrawDataType.LinesDxLine;
                    drawData.LineWidth = width;
                    drawData.LineColor = Color.FromArgb(ColorArgb);
                    drawData.LinePattern = linePattern;
                    drawData.LinePatternScale = linePatternScale;
                    drawData.LineAntiAliasing = lineAA;

                    // Segment count is rows times (cols - 1) horizontal plus cols times (rows - 1)
                    // vertical; for 3 columns and 2 rows that is 2·2 + 3·1 = 7 segments, stored as
                    // 14 points.
                    int iLineCount = iVertexRows * (iVertexCols - 1) + iVertexCols * (iVertexRows - 1);
                    drawData.DxLineVertices = new RawVector2[iLineCount * 2];
                    int iCount = 0;

                    // Horizontal segments: for each row, point (col - 1, row) joins point (col,
                    // row), so a row of n points gives n - 1 segments.
                    for (int rowIndex = 0; rowIndex < iVertexRows; rowIndex++)
                    {
                        for (int colIndex = 1; colIndex < iVertexCols; colIndex++)
                        {
                            drawData.DxLineVertices[iCount + 0].X = renderingPoints[colIndex - 1][rowIndex].X;
                            drawData.DxLineVertices[iCount + 0].Y = renderingPoints[colIndex - 1][rowIndex].Y;
                            drawData.DxLineVertices[iCount + 1].X = renderingPoints[colIndex][rowIndex].X;
                            drawData.DxLineVertices[iCount + 1].Y = renderingPoints[colIndex][rowIndex].Y;
                            iCount += 2;
                        }
                    }
                    // Vertical segments follow all horizontal ones in the array: for each column,
                    // point (col, row - 1) joins point (col, row).
                    for (int colIndex = 0; colIndex < iVertexCols; colIndex++)
                    {
                        for (int rowIndex = 1; rowIndex < iVertexRows; rowIndex++)
                        {
                            drawData.DxLineVertices[iCount + 0].X = renderingPoints[colIndex][rowIndex - 1].X;
                            drawData.DxLineVertices[iCount + 0].Y = renderingPoints[colIndex][rowIndex - 1].Y;
                            drawData.DxLineVertices[iCount + 1].X = renderingPoints[colIndex][rowIndex].X;
                            drawData.DxLineVertices[iCount + 1].Y = renderingPoints[colIndex][rowIndex].Y;
                            iCount += 2;
                        }
                    }
                }
                else if (wireframeType == SurfaceWireframeType.WireframePalettedByValue)
                {
                    drawData = new DrawDataDirectX(this);
                    drawData.Type = DrawDataType.LineListPrimitives;

                    TransformedColoredTextured[] aSurfaceVertices =
                     new TransformedColoredTextured[(iVertexRows * (iVertexCols - 1) +
                     iVertexCols * (iVertexRows - 1)) * 2];
                    int iArrayCount = 0;

                    for (int rowIndex = 0; rowIndex < iVertexRows; rowIndex++)
                    {
                        for (int colIndex = 1; colIndex < iVertexCols; colIndex++)
                        {
                            aSurfaceVertices[iArrayCount].X = renderingPoints[colIndex - 1][rowIndex].X;
                            aSurfaceVertices[iArrayCount].Y = renderingPoints[colIndex - 1][rowIndex].Y;
                            // Rhw is set to 1 on every vertex, and Tv receives the point's Value
                            // rather than a colour.
                            aSurfaceVertices[iArrayCount].Rhw = 1;
                            aSurfaceVertices[iArrayCount].Tv = renderingPoints[colIndex - 1][rowIndex].Value;

                            aSurfaceVertices[iArrayCount + 1].X = renderingPoints[colIndex][rowIndex].X;
                            aSurfaceVertices[iArrayCount + 1].Y = renderingPoints[colIndex][rowIndex].Y;
                            aSurfaceVertices[iArrayCount + 1].Rhw = 1;
                            aSurfaceVertices[iArrayCount + 1].Tv = renderingPoints[colIndex][rowIndex].Value;

                            iArrayCount += 2;
                        }
                    }

                    for (int colIndex = 0; colIndex < iVertexCols; colIndex++)
                    {
                        for (int rowIndex = 1; rowIndex < iVertexRows; rowIndex++)
                        {
                            aSurfaceVertices[iArrayCount].X = renderingPoints[colIndex][rowIndex - 1].X;
                            aSurfaceVertices[iArrayCount].Y = renderingPoints[colIndex][rowIndex - 1].Y;
                            aSurfaceVertices[iArrayCount].Rhw = 1;
                            aSurfaceVertices[iArrayCount].Tv = renderingPoints[colIndex][rowIndex - 1].Value;

                            aSurfaceVertices[iArrayCount + 1].X = renderingPoints[colIndex][rowIndex].X;
                            aSurfaceVertices[iArrayCount + 1].Y = renderingPoints[colIndex][rowIndex].Y;
                            aSurfaceVertices[iArrayCount + 1].Rhw = 1;
                            aSurfaceVertices[iArrayCount + 1].Tv = renderingPoints[colIndex][rowIndex].Value;

                            iArrayCount += 2;
                        }
                    }
                    drawData.TextureVertices = aSurfaceVertices;
                }
                else
                {
                    // Remaining thin solid wireframes, plain or source-coloured, are turned into
                    // paired positions with a colour per position and handed to MakeLineDrawData
                    // as width 1, solid, unaliased separate segments.
                    int iNewArrayLength = iVertexRows * (iVertexCols - 1) + iVertexCols * (iVertexRows - 1);
                    PointFloat[] positions = new PointFloat[iNewArrayLength * 2];
                    int[] colors = new int[iNewArrayLength * 2];
                    int iCount = 0;

                    for (int rowIndex = 0; rowIndex < iVertexRows; rowIndex++)
                    {
                        for (int colIndex = 1; colIndex < iVertexCols; colIndex++)
                        {
                            positions[iCount + 0].X = renderingPoints[colIndex - 1][rowIndex].X;
                            positions[iCount + 0].Y = renderingPoints[colIndex - 1][rowIndex].Y;
                            if (bSourcePointColored)
                                colors[iCount + 0] = renderingPoints[colIndex - 1][rowIndex].Color;
                            else
                                colors[iCount + 0] = ColorArgb;

                            positions[iCount + 1].X = renderingPoints[colIndex][rowIndex].X;
                            positions[iCount + 1].Y = renderingPoints[colIndex][rowIndex].Y;
                            if (bSourcePointColored)
                                colors[iCount + 1] = renderingPoints[colIndex][rowIndex].Color;
                            else
                                colors[iCount + 1] = ColorArgb;
                            iCount += 2;
                        }
                    }

                    for (int colIndex = 0; colIndex < iVertexCols; colIndex++)
                    {
                        for (int rowIndex = 1; rowIndex < iVertexRows; rowIndex++)
                        {
                            positions[iCount + 0].X = renderingPoints[colIndex][rowIndex - 1].X;
                            positions[iCount + 0].Y = renderingPoints[colIndex][rowIndex - 1].Y;
                            if (bSourcePointColored)
                                colors[iCount + 0] = renderingPoints[colIndex][rowIndex - 1].Color;
                            else
                                colors[iCount + 0] = ColorArgb;

                            positions[iCount + 1].X = renderingPoints[colIndex][rowIndex].X;
                            positions[iCount + 1].Y = renderingPoints[colIndex][rowIndex].Y;
                            if (bSourcePointColored)
                                colors[iCount + 1] = renderingPoints[colIndex][rowIndex].Color;
                            else
                                colors[iCount + 1] = ColorArgb;
                            iCount += 2;
                        }
                    }

                    // drawData is still null here, so dds is passed in null by reference; the line
                    // data MakeLineDrawData leaves in dds is read back and cast to
                    // DrawDataDirectX.
                    DrawData dds = drawData;
                    MakeLineDrawData(LineDrawDataType.Undefined, ref dds, positions, true, 1f, LinePattern.Solid, 1,
                        LineAntialias.None, ColorArgb, LineJointMitering.Mitered, true, false, colors);
                    drawData = dds as DrawDataDirectX;
                }
            }

            // Dot types produce one vertex per grid point instead of segments.
            if (wireframeType == SurfaceWireframeType.Dots ||wireframeType == SurfaceWireframeType.DotsPaletted || wireframeType == SurfaceWireframeType.DotsSourcePointColored)
            {
                if (wireframeType == SurfaceWireframeType.DotsPaletted)
                {
                    drawData = new DrawDataDirectX(this);
                    drawData.Type = DrawDataType.Dots;

                    // Dots are laid out row by row, so point (col, row) lands at index row·cols +
                    // col; with 4 columns, point (2, 1) is vertex 6.
                    TransformedColoredTextured[] aSurfaceVertices = new TransformedColoredTextured[iVertexRows * iVertexCols];
                    int iArrayCount = 0;

                    for (int rowIndex = 0; rowIndex < iVertexRows; rowIndex++)
                    {
                        for (int colIndex = 0; colIndex < iVertexCols; colIndex++)
                        {
                            aSurfaceVertices[iArrayCount].X = renderingPoints[colIndex][rowIndex].X;
                            aSurfaceVertices[iArrayCount].Y = renderingPoints[colIndex][rowIndex].Y;
                            aSurfaceVertices[iArrayCount].Rhw = 1;
                            aSurfaceVertices[iArrayCount].Tv = renderingPoints[colIndex][rowIndex].Value;
                            iArrayCount++;
                        }
                    }
                    drawData.TextureVertices = aSurfaceVertices;
                }
                else
                {
                    // Plain and source-coloured dots both use this branch; only the colour source
                    // differs.
                    int drawColor = ColorArgb;
                    drawData = new DrawDataDirectX(this);
                    drawData.Type = DrawDataType.Dots;

                    FastColored2DVertexDirectX[] aSurfaceVertices = new FastColored2DVertexDirectX[iVertexRows * iVertexCols];
                    int iArrayCount = 0;

                    for (int rowIndex = 0; rowIndex < iVertexRows; rowIndex++)
                    {
                        for (int colIndex = 0; colIndex < iVertexCols; colIndex++)
                        {
                            aSurfaceVertices[iArrayCount].X = renderingPoints[colIndex][rowIndex].X;
                            aSurfaceVertices[iArrayCount].Y = renderingPoints[colIndex][rowIndex].Y;
                            if (bSourcePointColored)
                                aSurfaceVertices[iArrayCount].Color = renderingPoints[colIndex][rowIndex].Color;
                            else
                                aSurfaceVertices[iArrayCount].Color = drawColor;
                            iArrayCount++;
                        }
                    }

                    // m_bFastVerticesSupported picks the compact vertex array when the engine
                    // supports it; otherwise the same points are converted to full vertices, and
                    // only one of the two arrays is set.
                    if (m_bFastVerticesSupported)
                    {
                        drawData.FastPrimitiveVertices = aSurfaceVertices;
                    }
                    else
                    {
                        drawData.PrimitiveVertices = ConvertFastVerticesToVertices(aSurfaceVertices);
                    }
                }
            }
            // Null comes back for wireframe types matched by neither block.
            return drawData;
        }

        #endregion
        /// <summary>
        /// Highly optimized function for changing color fields into vertex buffer.
        /// </summary>
        public override void UpdateColorFieldsInVertexBuffer(object data, int[][] aData, int sizeX, int sizeY,
            bool bColumsFirst, int[,] color)
        {
            // The buffer's Tag must be BufferExtInfo with room for at least sizeX·sizeY vertices;
            // otherwise the method returns without writing anything.
            VertexBufferExt buffer = data as VertexBufferExt;
            if( buffer == null || ((BufferExtInfo)buffer.Tag).Count < sizeX * sizeY) return;
            //size in bytes of the vertex buffer
            int bufferSize = ((BufferExtInfo)buffer.Tag).SizeInBytes;

            DataStream dataStream;
            // The whole buffer is locked so any vertex can be reached by seeking within one
            // stream.
            using (dataStream = buffer.Lock(0, bufferSize, LockFlags.None))
            {
                int iVertexSize = TransformedColoredTextured.StrideSize;

                // Holds the 32-bit colour written for the current vertex.
                int dataValue;
                //offset to the Color field (initially inside the first vertex)
                int iColorOffset = 16;

                // Vertices are visited row by row, so cell (i, j) is written to vertex j·sizeX +
                // i; with sizeX 4, cell (1, 2) is vertex 9 and its colour starts at 16 + 9 ×
                // stride bytes.
                for (int j = 0; j < sizeY; j++)
                {
                    for (int i = 0; i < sizeX; i++)
                    {
                        // aData takes precedence over color whenever it is not null; bColumsFirst
                        // chooses between aData[i][j] and aData[j][i], while color is always
                        // indexed [i, j].
                        if (aData != null)
                        {
                            if (bColumsFirst) dataValue = aData[i][j];
                            else dataValue = aData[j][i];
                        }
                        else
                        {
                            dataValue = color[i, j];
                        }

                        // Seeking to the colour field and writing a single int changes just those
                        // four bytes, leaving position and texture fields of the vertex as they
                        // were.
                        dataStream.Seek(iColorOffset, SeekOrigin.Begin);
                        dataStream.Write(dataValue);

                        // Adding the vertex stride keeps the offset on the colour field of the
                        // next vertex.
                        iColorOffset += iVertexSize;
                    }
                }
                // Unlock runs while the stream is still inside the using block, before it is
                // disposed.
                buffer.Unlock();
            }
        }
    }
}

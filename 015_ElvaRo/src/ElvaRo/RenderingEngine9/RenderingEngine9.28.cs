/*
 * Holds several Direct3D-engine operations on prepared draw data: picking the surface cell under a
 * pick ray, trimming 2D vertex arrays from their leading end against an X limit, building a
 * color-blended copy of a triangle list, building wireframe or dot draw data from a column-by-row
 * grid of rendering points, and rewriting per-vertex colors inside a locked vertex buffer. Each
 * public method first casts the incoming base draw data or object to its DirectX-specific type and
 * returns quietly, or returns null, when the cast fails. Draw data can carry one of several
 * alternative vertex arrays, so most methods repeat the same logic for each vertex format and use
 * the first non-null array in a fixed order. The trimming methods replace arrays with newly
 * allocated ones, and the highlight and wireframe builders return newly created draw data instead
 * of modifying their input.
 */
using ElvaRo.RenderingDefinitions;
using System;
using System.IO;
using System.Threading.Tasks;


namespace ElvaRo.RenderingEngine9
{
    internal partial class RenderingEngine9 : RenderingEngine.RenderingEngineBase
    {
        #region IsMouseOverSurfaceSeries3D
        /// <summary>
        /// Works out which vertex and index arrays the draw data holds and passes them to
        /// DetectMouseHitCell, which fills the hit column, row and distance. The outputs start as
        /// NaN, -1 and -1. They keep those values when the cast fails, when no vertex array is set,
        /// or when a non-indexed list has a non-matching Type.
        /// </summary>
        public override void IsMouseOverSurfaceSeries3D(RenderingEngine.DrawData drawData, int x, int y, SharpDX.Ray pickRay, int iIndicesPerRow, out float distance, out int mouseHitColumn, out int mouseHitRow)
        {
            DrawData3DDirectX dd = drawData as DrawData3DDirectX;
            // These defaults must be assigned before the early return below, because C# requires
            // every out parameter to be set on every path.
            distance = float.NaN;
            mouseHitColumn = -1;
            mouseHitRow = -1;
            if (dd == null) return;
            // If both index arrays are set, the 32-bit indices are used. Within each index case
            // the vertex formats are tried in the order with-normals, textured, then
            // value-carrying, and only the first non-null one is used.
            if (dd.Indices32 != null)
            {
                if (dd.PrimitiveVerticesWithNormals != null)
                {
                    DetectMouseHitCell(dd.PrimitiveVerticesWithNormals, dd.Indices32, pickRay, iIndicesPerRow, out mouseHitColumn, out mouseHitRow, out distance);
                }
                else if (dd.PositionNormalTextured != null)
                {
                    DetectMouseHitCell(dd.PositionNormalTextured, dd.Indices32, pickRay, iIndicesPerRow, out mouseHitColumn, out mouseHitRow, out distance);
                }
                else if (dd.PositionNormalValue != null)
                {
                    DetectMouseHitCell(dd.PositionNormalValue, dd.Indices32, pickRay, iIndicesPerRow, out mouseHitColumn, out mouseHitRow, out distance);
                }
            }
            else if (dd.Indices16 != null)
            {
                if (dd.PrimitiveVerticesWithNormals != null)
                {
                    // The 16-bit indices go through ConvertIndices16To32, so DetectMouseHitCell
                    // receives the same 32-bit index type as in the branch above.
                    DetectMouseHitCell(dd.PrimitiveVerticesWithNormals, ConvertIndices16To32(dd.Indices16), pickRay, iIndicesPerRow, out mouseHitColumn, out mouseHitRow, out distance);
                }
                else if (dd.PositionNormalTextured != null)
                {
                    DetectMouseHitCell(dd.PositionNormalTextured, ConvertIndices16To32(dd.Indices16), pickRay, iIndicesPerRow, out mouseHitColumn, out mouseHitRow, out distance);
                }
                else if (dd.PositionNormalValue != null)
                {
                    DetectMouseHitCell(dd.PositionNormalValue, ConvertIndices16To32(dd.Indices16), pickRay, iIndicesPerRow, out mouseHitColumn, out mouseHitRow, out distance);
                }
            }
            else
            {
                // With no index array, the vertices are treated as a plain triangle list and null
                // is passed for the indices. The hit test runs only when Type names the matching
                // triangle-list kind; any other Type leaves the miss values.
                if (dd.PrimitiveVerticesWithNormals != null)
                {
                    if (dd.Type == DrawDataType3D.TriangleListPrimitives)
                    {
                        DetectMouseHitCell(dd.PrimitiveVerticesWithNormals, null, pickRay, iIndicesPerRow, out mouseHitColumn, out mouseHitRow, out distance);
                    }
                }
                else if (dd.PositionNormalTextured != null)
                {
                    // Textured vertices require TexturedTriangleListPrimitives, while the
                    // with-normals and value-carrying formats require TriangleListPrimitives.
                    if (dd.Type == DrawDataType3D.TexturedTriangleListPrimitives)
                    {
                        DetectMouseHitCell(dd.PositionNormalTextured, null, pickRay, iIndicesPerRow, out mouseHitColumn, out mouseHitRow, out distance);
                    }
                }
                else if (dd.PositionNormalValue != null)
                {
                    if (dd.Type == DrawDataType3D.TriangleListPrimitives)
                        DetectMouseHitCell(dd.PositionNormalValue, null, pickRay, iIndicesPerRow, out mouseHitColumn, out mouseHitRow, out distance);
                }
            }
        }
        /// <summary>
        /// Builds the plane through v1, v2 and v3, intersects the ray with it, and returns the
        /// intersection point. collisionDistance ends up as the distance from vCamera to that
        /// point, because all three distances are measured between the same two points.
        /// </summary>
        private static void UpdateCollisionDistance(ref SharpDX.Ray ray, ref SharpDX.Vector3 v1, ref SharpDX.Vector3 v2, ref SharpDX.Vector3 v3, ref SharpDX.Vector3 vCamera, out SharpDX.Vector3 collisionPoint, out float collisionDistance)
        {
            // The winding order v1, v2, v3 sets the sign of the plane normal. It does not change
            // where the ray meets the plane.
            SharpDX.Plane plane = new SharpDX.Plane(v1, v2, v3);
            SharpDX.Vector3 vDirection = ray.Direction * 10;
            ray.Intersects(ref plane, out collisionPoint);
            float d1 = SharpDX.Vector3.Distance(vCamera, collisionPoint);
            float d2 = SharpDX.Vector3.Distance(vCamera, collisionPoint);
            float d3 = SharpDX.Vector3.Distance(vCamera, collisionPoint);
            collisionDistance = (d1 + d2 + d3) / 3f;
        }
        #endregion


        #region DeleteRenderingDataAfterX
        /// <summary>
        /// Removes the leading run of vertices whose X is strictly greater than xLimit. The scan
        /// stops at the first vertex that fails the test, so vertices with larger X further along
        /// the array are kept. Only the dot, line and triangle types below are handled; any other
        /// Type leaves the data unchanged. Each branch stores a newly allocated array holding the
        /// remainder, and the previous array is left as it was.
        /// </summary>
        public override void DeleteRenderingDataAfterX(RenderingEngine.DrawData data, float xLimit)
        {
            DrawDataDirectX dd = data as DrawDataDirectX;
            if (dd == null) return;

            // Dots and both primitive line kinds are trimmed vertex by vertex. When both arrays
            // are set, the fast vertex array is the one trimmed.
            if (dd.Type == DrawDataType.Dots || dd.Type == DrawDataType.LineListPrimitives || dd.Type == DrawDataType.LineStripPrimitives)
            {
                if (dd.FastPrimitiveVertices != null)
                {
                    FastColored2DVertexDirectX[] vertices = dd.FastPrimitiveVertices;
                    int length = vertices.Length;
                    int i = 0;
                    for (int j = 0; j < length; j++)
                    {
                        if (vertices[j].X > xLimit) i++;
                        else break;
                    }
                    // A line list pairs vertices two by two, so an odd count is rounded down to
                    // keep segments whole. For example, if the first five vertices lie beyond
                    // xLimit, i becomes 4, and vertex 4 stays as the start of its segment.
                    if (dd.Type == DrawDataType.LineListPrimitives)
                    {
                        if ((i % 2) != 0) i--;
                    }
                    // If every vertex passes the test, iLeft is 0 and the draw data ends up with
                    // an empty array, not null.
                    int iLeft = length - i;
                    FastColored2DVertexDirectX[] newvertices = new FastColored2DVertexDirectX[iLeft];

                    Array.Copy(vertices, i, newvertices, 0, iLeft);
                    dd.FastPrimitiveVertices = newvertices;
                }
                else if (dd.PrimitiveVertices != null)
                {
                    Colored2DVertexDirectX[] vertices = dd.PrimitiveVertices;
                    int length = vertices.Length;
                    int i = 0;
                    for (int j = 0; j < length; j++)
                    {
                        if (vertices[j].X > xLimit) i++;
                        else break;
                    }
                    if (dd.Type == DrawDataType.LineListPrimitives)
                    {
                        if ((i % 2) != 0) i--;
                    }
                    int iLeft = length - i;
                    Colored2DVertexDirectX[] newvertices = new Colored2DVertexDirectX[iLeft];

                    Array.Copy(vertices, i, newvertices, 0, iLeft);
                    dd.PrimitiveVertices = newvertices;
                }
            }
            else if (dd.Type == DrawDataType.TriangleListPrimitives)
            {
                if (dd.FastPrimitiveVertices != null)
                {
                    FastColored2DVertexDirectX[] vertices = dd.FastPrimitiveVertices;
                    int length = vertices.Length;
                    // A triangle is removed only when all three of its corners lie beyond xLimit,
                    // and the scan stops at the first triangle that does not qualify. Example:
                    // with nine vertices, where the first triangle is entirely beyond the limit
                    // and the second has one corner inside, i = 1, iLeft = 6, and copying starts
                    // at vertex 3. Vertices after the last full triangle are never tested and are
                    // always kept.
                    int iTriCount = length / 3;
                    int i = 0;
                    for (int j = 0; j < iTriCount; j++)
                    {
                        if (vertices[j * 3].X > xLimit && vertices[j * 3 + 1].X > xLimit && vertices[j * 3 + 2].X > xLimit) i++;
                        else break;
                    }
                    int iLeft = length - i * 3;
                    FastColored2DVertexDirectX[] newvertices = new FastColored2DVertexDirectX[iLeft];

                    Array.Copy(vertices, i * 3, newvertices, 0, iLeft);
                    dd.FastPrimitiveVertices = newvertices;
                }
                else if (dd.PrimitiveVertices != null)
                {
                    Colored2DVertexDirectX[] vertices = dd.PrimitiveVertices;
                    int length = vertices.Length;
                    int iTriCount = length / 3;
                    int i = 0;
                    for (int j = 0; j < iTriCount; j++)
                    {
                        if (vertices[j * 3].X > xLimit && vertices[j * 3 + 1].X > xLimit && vertices[j * 3 + 2].X > xLimit) i++;
                        else break;
                    }
                    int iLeft = length - i * 3;
                    Colored2DVertexDirectX[] newvertices = new Colored2DVertexDirectX[iLeft];

                    Array.Copy(vertices, i * 3, newvertices, 0, iLeft);
                    dd.PrimitiveVertices = newvertices;
                }
            }

            else if (dd.Type == DrawDataType.LineStripDxLine)
            {
                // A DxLine strip is trimmed one vertex at a time, just like the primitive strip
                // above, with no pairing adjustment.
                SharpDX.Mathematics.Interop.RawVector2[] vertices = dd.DxLineVertices;
                int length = vertices.Length;
                int i = 0;
                for (int j = 0; j < length; j++)
                {
                    if (vertices[j].X > xLimit) i++;
                    else break;
                }
                int iLeft = length - i;
                SharpDX.Mathematics.Interop.RawVector2[] newvertices = new SharpDX.Mathematics.Interop.RawVector2[iLeft];

                Array.Copy(vertices, i, newvertices, 0, iLeft);
                dd.DxLineVertices = newvertices;
            }

            else if (dd.Type == DrawDataType.LinesDxLine)
            {
                SharpDX.Mathematics.Interop.RawVector2[] vertices = dd.DxLineVertices;
                int length = vertices.Length;
                // Separate DxLine segments are stored as pairs, so a pair is removed only if both
                // of its ends lie beyond xLimit. A trailing unpaired vertex is never tested and is
                // kept.
                int iLines = length / 2;
                int i = 0;
                for (int j = 0; j < iLines; j++)
                {
                    if (vertices[j * 2].X > xLimit && vertices[j * 2 + 1].X > xLimit) i++;
                    else break;
                }
                int iLeft = length - i * 2;
                SharpDX.Mathematics.Interop.RawVector2[] newvertices = new SharpDX.Mathematics.Interop.RawVector2[iLeft];

                Array.Copy(vertices, i * 2, newvertices, 0, iLeft);
                dd.DxLineVertices = newvertices;
            }
        }
        #endregion


        #region DeleteRenderingDataBeforeX
        /// <summary>
        /// Counterpart of DeleteRenderingDataAfterX that drops the leading run of vertices with X
        /// strictly less than xLimit. It uses the same grouping per type: single vertices, line
        /// pairs, or whole triangles. Here the new array is stored on dd first and then filled from
        /// the local reference to the old array.
        /// </summary>
        public override void DeleteRenderingDataBeforeX(RenderingEngine.DrawData data, float xLimit)
        {
            DrawDataDirectX dd = data as DrawDataDirectX;
            if (dd == null) return;

            if (dd.Type == DrawDataType.Dots || dd.Type == DrawDataType.LineListPrimitives || dd.Type == DrawDataType.LineStripPrimitives)
            {
                if (dd.FastPrimitiveVertices != null)
                {
                    FastColored2DVertexDirectX[] vertices = dd.FastPrimitiveVertices;
                    int length = vertices.Length;
                    int i = 0;
                    for (int j = 0; j < length; j++)
                    {
                        // A vertex exactly at xLimit ends the scan, so it and every vertex after
                        // it are kept.
                        if (vertices[j].X < xLimit) i++;
                        else break;
                    }
                    // Example: vertices at X = 1, 2, 3, 7 with xLimit 5 give i = 3. For a line
                    // list this becomes 2, so the segment from X = 3 to X = 7 survives whole.
                    if (dd.Type == DrawDataType.LineListPrimitives)
                    {
                        if ((i % 2) != 0) i--;
                    }
                    int iLeft = length - i;
                    // The field now refers to the empty new array, but the local vertices still
                    // refers to the old one, so the copy below reads the original data.
                    dd.FastPrimitiveVertices = new FastColored2DVertexDirectX[iLeft];

                    Array.Copy(vertices, i, dd.FastPrimitiveVertices, 0, iLeft);
                }
                else if (dd.PrimitiveVertices != null)
                {
                    Colored2DVertexDirectX[] vertices = dd.PrimitiveVertices;
                    int length = vertices.Length;
                    int i = 0;
                    for (int j = 0; j < length; j++)
                    {
                        if (vertices[j].X < xLimit) i++;
                        else break;
                    }
                    if (dd.Type == DrawDataType.LineListPrimitives)
                    {
                        if ((i % 2) != 0) i--;
                    }
                    int iLeft = length - i;
                    dd.PrimitiveVertices = new Colored2DVertexDirectX[iLeft];

                    Array.Copy(vertices, i, dd.PrimitiveVertices, 0, iLeft);
                }
            }
            else if (dd.Type == DrawDataType.TriangleListPrimitives)
            {
                if (dd.FastPrimitiveVertices != null)
                {
                    FastColored2DVertexDirectX[] vertices = dd.FastPrimitiveVertices;
                    int length = vertices.Length;
                    // Integer division ignores a partial triangle. For example, seven vertices
                    // give two triangles to test, and the seventh vertex is always kept.
                    int iTriCount = length / 3;
                    int i = 0;
                    for (int j = 0; j < iTriCount; j++)
                    {
                        if (vertices[j * 3].X < xLimit && vertices[j * 3 + 1].X < xLimit && vertices[j * 3 + 2].X < xLimit) i++;
                        else break;
                    }
                    int iLeft = length - i * 3;
                    dd.FastPrimitiveVertices = new FastColored2DVertexDirectX[iLeft];

                    Array.Copy(vertices, i * 3, dd.FastPrimitiveVertices, 0, iLeft);
                }
                else if (dd.PrimitiveVertices != null)
                {
                    Colored2DVertexDirectX[] vertices = dd.PrimitiveVertices;
                    int length = vertices.Length;
                    int iTriCount = length / 3;
                    int i = 0;
                    for (int j = 0; j < iTriCount; j++)
                    {
                        if (vertices[j * 3].X < xLimit && vertices[j * 3 + 1].X < xLimit && vertices[j * 3 + 2].X < xLimit) i++;
                        else break;
                    }
                    int iLeft = length - i * 3;
                    dd.PrimitiveVertices = new Colored2DVertexDirectX[iLeft];

                    Array.Copy(vertices, i * 3, dd.PrimitiveVertices, 0, iLeft);
                }
            }
            else if (dd.Type == DrawDataType.LineStripDxLine)
            {
                SharpDX.Mathematics.Interop.RawVector2[] vertices = dd.DxLineVertices;
                int length = vertices.Length;
                int i = 0;
                for (int j = 0; j < length; j++)
                {
                    if (vertices[j].X < xLimit) i++;
                    else break;
                }
                int iLeft = length - i;
                dd.DxLineVertices = new SharpDX.Mathematics.Interop.RawVector2[iLeft];

                Array.Copy(vertices, i, dd.DxLineVertices, 0, iLeft);
            }
            else if (dd.Type == DrawDataType.LinesDxLine)
            {
                SharpDX.Mathematics.Interop.RawVector2[] vertices = dd.DxLineVertices;
                int length = vertices.Length;
                // A pair is removed only when both of its ends lie left of xLimit. The scan stops
                // at the first pair that straddles or passes the limit.
                int iLines = length / 2;
                int i = 0;
                for (int j = 0; j < iLines; j++)
                {
                    if (vertices[j * 2].X < xLimit && vertices[j * 2 + 1].X < xLimit) i++;
                    else break;
                }
                int iLeft = length - i * 2;
                dd.DxLineVertices = new SharpDX.Mathematics.Interop.RawVector2[iLeft];

                Array.Copy(vertices, i * 2, dd.DxLineVertices, 0, iLeft);
            }
        }
        #endregion


        #region MakeHighlightedTriangleDrawData
        /// <summary>
        /// Returns a recolored copy of a 2D triangle list, or null when the data is not DirectX
        /// draw data or its Type is not TriangleListPrimitives. Positions are copied unchanged,
        /// including Z and RHW for the regular vertex format. Each color is the CalcGradient blend
        /// of the source color with colorHighlight at dGradientPositionPercents. The source draw
        /// data is not modified.
        /// </summary>
        public override RenderingEngine.DrawData MakeHighlightedTriangleDrawData(RenderingEngine.DrawData data, ColorRD colorHighlight, double dGradientPositionPercents)
        {
            DrawDataDirectX ddSource = data as DrawDataDirectX;
            if (ddSource == null) return null;
            if (ddSource.Type != DrawDataType.TriangleListPrimitives) return null;

            // Only Type and the vertex arrays are set on the copy here; other settings of the
            // source draw data are not copied.
            DrawDataDirectX dd = new DrawDataDirectX(this);
            dd.Type = ddSource.Type;
            // The highlight color is packed to its ARGB int once, outside the parallel loops.
            int iHighlightColor = colorHighlight.ToArgb();

            // The two vertex arrays are checked independently rather than with else, so if both
            // are set the copy gets both, each recolored.
            if (ddSource.FastPrimitiveVertices != null)
            {
                int length = ddSource.FastPrimitiveVertices.Length;
                dd.FastPrimitiveVertices = new FastColored2DVertexDirectX[length];

                // Each iteration writes only element i of the new array and only reads the source,
                // so iterations share no writable data and may run in any order.
                System.Threading.Tasks.Parallel.For(0, length, SM.DefaultParallelOptions, (i) =>
                {
                    dd.FastPrimitiveVertices[i].X = ddSource.FastPrimitiveVertices[i].X; //X
                    dd.FastPrimitiveVertices[i].Y = ddSource.FastPrimitiveVertices[i].Y; //Y
                    dd.FastPrimitiveVertices[i].Color = CalcGradient(ddSource.FastPrimitiveVertices[i].Color, iHighlightColor, dGradientPositionPercents); //Color
                });
            }

            if (ddSource.PrimitiveVertices != null)
            {
                int length = ddSource.PrimitiveVertices.Length;
                dd.PrimitiveVertices = new Colored2DVertexDirectX[length];

                System.Threading.Tasks.Parallel.For(0, length, SM.DefaultParallelOptions, (i) =>
                {
                    dd.PrimitiveVertices[i].X = ddSource.PrimitiveVertices[i].X; //X
                    dd.PrimitiveVertices[i].Y = ddSource.PrimitiveVertices[i].Y; //Y
                    dd.PrimitiveVertices[i].Z = ddSource.PrimitiveVertices[i].Z; //Z
                    dd.PrimitiveVertices[i].RHW = ddSource.PrimitiveVertices[i].RHW; //RHW
                    dd.PrimitiveVertices[i].Color = CalcGradient(ddSource.PrimitiveVertices[i].Color, iHighlightColor, dGradientPositionPercents); //Color
                });
            }
            return dd;
        }
        #endregion MakeHighlightedTriangleDrawData


        #region RebuildWireframeInner
        /// <summary>
        /// Builds 2D wireframe or dot draw data from a grid of rendering points indexed
        /// [column][row]. Line types produce one segment between every pair of horizontally or
        /// vertically adjacent points. Dot types produce one vertex per point. The result is null
        /// when wireframeType is none of the six line or dot kinds handled here.
        /// </summary>
        public override RenderingEngine.DrawData RebuildWireframeInner(IntensityRenderingPoint[][] renderingPoints, int iVertexCols, int iVertexRows, SurfaceWireframeType wireframeType, ColorRD lineColor, float width, LinePattern linePattern, int linePatternScale, LineAntialias lineAA)
        {
            // Source-point coloring applies to both the wireframe and the dot variant. The other
            // variants use lineColor or palette values.
            bool bWFarray_sourcecolored = (wireframeType == SurfaceWireframeType.WireframeSourcePointColored || wireframeType == SurfaceWireframeType.DotsSourcePointColored);

            DrawDataDirectX ddWire = null;
            int iLineColor = lineColor.ToArgb();

            // The line type set here and the dot type set below share no member, so at most one of
            // the two blocks assigns ddWire.
            if (wireframeType == SurfaceWireframeType.Wireframe || wireframeType == SurfaceWireframeType.WireframePalettedByValue ||
                   (wireframeType == SurfaceWireframeType.WireframeSourcePointColored))
            {
                // Lines thicker than 1 or with a pattern take the DxLine path, which stores width,
                // pattern, scale and antialiasing on the draw data. On this path every segment
                // gets lineColor; per-point colors and values are not used.
                if (width > 1 || linePattern != LinePattern.Solid)
                {
                    ddWire = new DrawDataDirectX(this);
                    ddWire.Type = DrawDataType.LinesDxLine;
                    ddWire.LineWidth = width;
                    ddWire.LineColor = System.Drawing.Color.FromArgb(iLineColor);
                    ddWire.LinePattern = linePattern;
                    ddWire.LinePatternScale = linePatternScale;
                    ddWire.LineAntiAliasing = lineAA;

                    //left/right lines
                    int ic = iVertexRows * (iVertexCols - 1) + iVertexCols * (iVertexRows - 1);
                    // Segment count: each row has cols-1 horizontal segments, and each column has
                    // rows-1 vertical segments. Example: 3 columns by 2 rows give 2*2 + 3*1 = 7
                    // segments and 14 vertices. A grid with a single row gets only horizontal
                    // segments.
                    ddWire.DxLineVertices = new SharpDX.Mathematics.Interop.RawVector2[ic * 2];
                    // iVertex continues across both loops, so all vertical segments are stored
                    // after the horizontal ones. When both loops finish it equals ic * 2.
                    int iVertex = 0;
                    for (int iRow = 0; iRow < iVertexRows; iRow++)
                    {
                        for (int iCol = 1; iCol < iVertexCols; iCol++)
                        {
                            // Each horizontal segment joins the point at column iCol-1 to the
                            // point at column iCol in the same row.
                            ddWire.DxLineVertices[iVertex].X = renderingPoints[iCol - 1][iRow].X;
                            ddWire.DxLineVertices[iVertex].Y = renderingPoints[iCol - 1][iRow].Y;
                            ddWire.DxLineVertices[iVertex + 1].X = renderingPoints[iCol][iRow].X;
                            ddWire.DxLineVertices[iVertex + 1].Y = renderingPoints[iCol][iRow].Y;
                            iVertex += 2;
                        }
                    }
                    //up/down lines
                    for (int iCol = 0; iCol < iVertexCols; iCol++)
                    {
                        for (int iRow = 1; iRow < iVertexRows; iRow++)
                        {
                            // Each vertical segment joins row iRow-1 to row iRow within the same
                            // column.
                            ddWire.DxLineVertices[iVertex].X = renderingPoints[iCol][iRow - 1].X;
                            ddWire.DxLineVertices[iVertex].Y = renderingPoints[iCol][iRow - 1].Y;
                            ddWire.DxLineVertices[iVertex + 1].X = renderingPoints[iCol][iRow].X;
                            ddWire.DxLineVertices[iVertex + 1].Y = renderingPoints[iCol][iRow].Y;
                            iVertex += 2;
                        }
                    }

                }
                else
                {
                    // Thin paletted wireframes carry no vertex color. Each vertex stores its
                    // point's Value in Tv, with Rhw fixed at 1, in a LineListPrimitives list held
                    // in TextureVertices.
                    if (wireframeType == SurfaceWireframeType.WireframePalettedByValue)
                    {
                        ddWire = new DrawDataDirectX(this);
                        ddWire.Type = DrawDataType.LineListPrimitives;
                        TransformedColoredTextured[] wireVert;
                        //left/right lines
                        int ic = iVertexRows * (iVertexCols - 1) + iVertexCols * (iVertexRows - 1);
                        wireVert = new TransformedColoredTextured[ic * 2];
                        int iVertex = 0;

                        for (int iRow = 0; iRow < iVertexRows; iRow++)
                        {
                            for (int iCol = 1; iCol < iVertexCols; iCol++)
                            {
                                wireVert[iVertex].X = renderingPoints[iCol - 1][iRow].X;
                                wireVert[iVertex].Y = renderingPoints[iCol - 1][iRow].Y;
                                wireVert[iVertex].Rhw = 1;
                                wireVert[iVertex].Tv = renderingPoints[iCol - 1][iRow].Value;

                                wireVert[iVertex + 1].X = renderingPoints[iCol][iRow].X;
                                wireVert[iVertex + 1].Y = renderingPoints[iCol][iRow].Y;
                                wireVert[iVertex + 1].Rhw = 1;
                                wireVert[iVertex + 1].Tv = renderingPoints[iCol][iRow].Value;
                                iVertex += 2;
                            }
                        }

                        //up/down lines
                        for (int iCol = 0; iCol < iVertexCols; iCol++)
                        {
                            for (int iRow = 1; iRow < iVertexRows; iRow++)
                            {
                                wireVert[iVertex].X = renderingPoints[iCol][iRow - 1].X;
                                wireVert[iVertex].Y = renderingPoints[iCol][iRow - 1].Y;
                                wireVert[iVertex].Rhw = 1;
                                wireVert[iVertex].Tv = renderingPoints[iCol][iRow - 1].Value;

                                wireVert[iVertex + 1].X = renderingPoints[iCol][iRow].X;
                                wireVert[iVertex + 1].Y = renderingPoints[iCol][iRow].Y;
                                wireVert[iVertex + 1].Rhw = 1;
                                wireVert[iVertex + 1].Tv = renderingPoints[iCol][iRow].Value;
                                iVertex += 2;
                            }
                        }

                        ddWire.TextureVertices = wireVert;
                    }
                    else
                    {
                        //left/right vertical lines
                        int ic = iVertexRows * (iVertexCols - 1) + iVertexCols * (iVertexRows - 1);
                        // Thin plain and source-colored wireframes collect positions and a
                        // parallel per-vertex color array, in the same segment order as above.
                        // Both arrays are then passed to MakeLineDrawData.
                        PointFloat[] pfa = new RenderingDefinitions.PointFloat[ic * 2];
                        int[] cola = new int[ic * 2];

                        int iVertex = 0;
                        for (int iRow = 0; iRow < iVertexRows; iRow++)
                        {
                            for (int iCol = 1; iCol < iVertexCols; iCol++)
                            {
                                pfa[iVertex].X = renderingPoints[iCol - 1][iRow].X;
                                pfa[iVertex].Y = renderingPoints[iCol - 1][iRow].Y;
                                // Source-colored types give each segment end the Color of its own
                                // point. Otherwise both ends get lineColor.
                                if (bWFarray_sourcecolored)
                                {
                                    cola[iVertex] = renderingPoints[iCol - 1][iRow].Color;
                                }
                                else cola[iVertex] = iLineColor;

                                pfa[iVertex + 1].X = renderingPoints[iCol][iRow].X;
                                pfa[iVertex + 1].Y = renderingPoints[iCol][iRow].Y;
                                if (bWFarray_sourcecolored) cola[iVertex + 1] = renderingPoints[iCol][iRow].Color;
                                else cola[iVertex + 1] = iLineColor;
                                iVertex += 2;
                            }
                        }
                        // up/down perpendicular lines
                        for (int iCol = 0; iCol < iVertexCols; iCol++)
                        {
                            for (int iRow = 1; iRow < iVertexRows; iRow++)
                            {
                                pfa[iVertex].X = renderingPoints[iCol][iRow - 1].X;
                                pfa[iVertex].Y = renderingPoints[iCol][iRow - 1].Y;
                                if (bWFarray_sourcecolored) cola[iVertex] = renderingPoints[iCol][iRow - 1].Color;
                                else cola[iVertex] = iLineColor;

                                pfa[iVertex + 1].X = renderingPoints[iCol][iRow].X;
                                pfa[iVertex + 1].Y = renderingPoints[iCol][iRow].Y;
                                if (bWFarray_sourcecolored) cola[iVertex + 1] = renderingPoints[iCol][iRow].Color;
                                else cola[iVertex + 1] = iLineColor;
                                iVertex += 2;
                            }
                        }

                        // ddWire is still null here and is passed by reference. Whatever
                        // MakeLineDrawData stores back is cast with as, so a result of another
                        // type would make this method return null.
                        RenderingEngine.DrawData ddLine = ddWire;
                        // Width 1 and a solid pattern match this branch's condition. lineAA is not
                        // forwarded; LineAntialias.None is passed instead, with the color array
                        // supplying the per-vertex colors.
                        MakeLineDrawData(LineDrawDataType.Undefined, ref ddLine, pfa, true, 1, LinePattern.Solid, 1, LineAntialias.None, iLineColor, LineJointMitering.Mitered, true, false, cola, false);
                        ddWire = ddLine as DrawDataDirectX;

                    }
                }
            }

            if (wireframeType == SurfaceWireframeType.Dots || wireframeType == SurfaceWireframeType.DotsPaletted ||
             (wireframeType == SurfaceWireframeType.DotsSourcePointColored))
            {
                // Paletted dots store Value in Tv with Rhw 1, as the paletted wireframe does. They
                // are laid out row-major, so the vertex index is iRow * iVertexCols + iCol.
                if (wireframeType == SurfaceWireframeType.DotsPaletted)
                {
                    int iOurColor = iLineColor;
                    ddWire = new DrawDataDirectX(this);
                    ddWire.Type = DrawDataType.Dots;
                    int icverticles = iVertexRows * iVertexCols;
                    TransformedColoredTextured[] dotVert;
                    dotVert = new TransformedColoredTextured[icverticles];
                    for (int iv = 0, iRow = 0; iRow < iVertexRows; iRow++)
                    {
                        for (int iCol = 0; iCol < iVertexCols; iCol++)
                        {
                            dotVert[iv].X = renderingPoints[iCol][iRow].X;
                            dotVert[iv].Y = renderingPoints[iCol][iRow].Y;
                            dotVert[iv].Rhw = 1.0f;
                            dotVert[iv].Tv = renderingPoints[iCol][iRow].Value;
                            iv++;
                        }
                    }
                    ddWire.TextureVertices = dotVert;
                }
                else
                {
                    int iOurColor = iLineColor;
                    ddWire = new DrawDataDirectX(this);
                    ddWire.Type = DrawDataType.Dots;
                    int icverticles = iVertexRows * iVertexCols;
                    FastColored2DVertexDirectX[] dotVert;
                    dotVert = new FastColored2DVertexDirectX[icverticles];
                    // Dots are written row by row, so a 3 by 2 grid yields six vertices in the
                    // order (c0,r0), (c1,r0), (c2,r0), (c0,r1), and so on.
                    int iv = 0;
                    for (int iRow = 0; iRow < iVertexRows; iRow++)
                    {
                        for (int iCol = 0; iCol < iVertexCols; iCol++)
                        {
                            dotVert[iv].X = renderingPoints[iCol][iRow].X;
                            dotVert[iv].Y = renderingPoints[iCol][iRow].Y;
                            if (bWFarray_sourcecolored)
                            {
                                dotVert[iv].Color = renderingPoints[iCol][iRow].Color;
                            }
                            else dotVert[iv].Color = iOurColor;
                            iv++;
                        }
                    }

                    // The fast format is stored only when m_bFastVerticesSupported is set.
                    // Otherwise the same dots are passed through ConvertFastVerticesToVertices and
                    // stored as regular vertices.
                    if (m_bFastVerticesSupported) ddWire.FastPrimitiveVertices = dotVert;
                    else ddWire.PrimitiveVertices = ConvertFastVerticesToVertices(dotVert);

                }
            }

            return ddWire;
        }


        /// <summary>
        /// Overwrites one 32-bit value per vertex inside an existing vertex buffer and leaves the
        /// other bytes of each vertex alone. The buffer's BufferExtInfo tag must report at least
        /// sizeX * sizeY vertices, or nothing is written. Values are written with y in the outer
        /// loop and x in the inner loop, so vertex k receives the value for x = k % sizeX, y = k /
        /// sizeX.
        /// </summary>
        public override void UpdateColorFieldsInVertexBuffer(object data, int[][] aData, int sizeX, int sizeY, bool bColumsFirst, int[,] color)
        {
            VertexBufferExt vb = data as VertexBufferExt;
            // The Tag is cast directly to BufferExtInfo, so a buffer whose Tag is non-null and of
            // another type throws InvalidCastException.
            if (vb == null || ((BufferExtInfo)vb.Tag).Count < (sizeX * sizeY)) return;
            int SizeInBytes = ((BufferExtInfo)vb.Tag).SizeInBytes;

            // The whole buffer is locked for the update. Unlock is called inside the using block,
            // before the stream is disposed.
            using (var stream = vb.Lock(0, SizeInBytes, 0))
            {
                int iStride = TransformedColoredTextured.StrideSize;

                int col;
                // Writes start 16 bytes into the first vertex and advance by one vertex stride.
                // With a stride of S, vertex k's value is written at byte 16 + k*S.
                int offsetInBytes = 16;
                for (int y = 0; y < sizeY; y++)
                {
                    for (int x = 0; x < sizeX; x++)
                    {

                        if (aData != null)
                        {
                            // bColumsFirst chooses whether aData is read as [x][y] or [y][x].
                            if (bColumsFirst) col = aData[x][y];
                            else col = aData[y][x];
                        }
                        else
                        {
                            // When aData is null, the value comes from color, which is always read
                            // as [x, y] and must cover sizeX by sizeY entries.
                            col = color[x, y];
                        }

                        // Seeking to an absolute offset before each write keeps the position
                        // correct, since each write advances the stream only by the size of one
                        // int.
                        stream.Seek(offsetInBytes, System.IO.SeekOrigin.Begin);
                        stream.Write(col);
                        offsetInBytes += iStride;

                    }
                }

                vb.Unlock();
            }



        }


        #endregion
    }
}

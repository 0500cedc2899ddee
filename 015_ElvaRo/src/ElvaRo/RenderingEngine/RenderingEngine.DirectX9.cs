/*
 * Part of a Direct3D 9 rendering engine class that turns grids of plot points into vertex and
 * index arrays, trims and copies that geometry, rewrites vertex colors inside a locked vertex
 * buffer, and hit-tests meshes with a ray. Grid input arrives as IPlotXYZ[][] indexed [x][y], and
 * the builders flatten it row by row with x running fastest, so vertex k is y*plotCountX + x. The
 * index builders, CaptureScreenshot and UpdateStackedColumnHeights all rely on that layout. Each
 * built result is a PlotBuilderData or MeshBuilderData whose drawMethod decides which arrays are
 * filled and how later calls such as CutBackGeometryFirst/Last, BuildPlotThinning and SetRay read
 * them. Index data is kept either as 32-bit or as narrowed 16-bit arrays, chosen by rbeqg, and
 * BuildTileGeometry can either return its mesh or push it into one of two caller-owned buffer
 * sets.
 */
using System;
using System.Drawing;
using System.Windows;
using SharpDX;
using SharpDX.Direct3D9;
using ElvaRo.WPF.Charting.Views._3D;
using ElvaRo.WPF.Charting.Views;
using ElvaRo.WPF.Charting.Axes;
using SharpDX.Mathematics.Interop;
using ElvaRo.WPF.Charting;
using System.Threading.Tasks;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.RenderingEngine
{
    internal partial class RenderingEngine_DirectX9 : RenderingEngineBase
    {
        #region Methods

        /// <summary>
        /// Chooses a hit-test path from how the mesh stores its indices and vertices. The order of
        /// preference is 32-bit indices, then 16-bit indices, then no indices at all, and the last
        /// case is tested only when drawMethod is RenderAsStripsOfQuads. Within each case
        /// VerticesStorage is preferred over VerticesStorageF, which is preferred over
        /// VerticesStorageFPC. If pdb is not a MeshBuilderData, or no branch matches, the "no hit"
        /// defaults below are what the caller gets.
        /// </summary>
        public override void SetRay(IPlotBuilderData pdb,
            int plotXCount, int plotYCount,
            Ray ray, int xAxisDimension,
            out float intersectionDistance, out int iFirstIntersectedX, out int iFirstIntersectedY)
        {
            MeshBuilderData pData = pdb as MeshBuilderData;
            // The defaults are set before the early return because C# requires every out parameter
            // to be assigned on each path; NaN distance and -1 indices are the result whenever
            // HitTestVertices is not reached.
            intersectionDistance = float.NaN;
            iFirstIntersectedX = -1;
            iFirstIntersectedY = -1;
            if (pData == null)
            {
                return;
            }
            if (pData.indData != null)
            {
                if (pData.VerticesStorage != null)
                {
                    HitTestVertices(pData.VerticesStorage, pData.indData, ray, xAxisDimension, out iFirstIntersectedX, out iFirstIntersectedY, out intersectionDistance);
                }
                else if (pData.VerticesStorageF != null)
                {
                    HitTestVertices(pData.VerticesStorageF, pData.indData, ray, xAxisDimension, out iFirstIntersectedX, out iFirstIntersectedY, out intersectionDistance);
                }
                else if (pData.VerticesStorageFPC != null)
                {
                    HitTestVertices(pData.VerticesStorageFPC, pData.indData, ray, xAxisDimension, out iFirstIntersectedX, out iFirstIntersectedY, out intersectionDistance);
                }
            }
            else if (pData.indBackShortData != null)
            {
                if (pData.VerticesStorage != null)
                {
                    // The 16-bit index array is turned into the uint[] form by indexShort2Int on
                    // every call, so this path does extra work in proportion to the index count
                    // each time a ray is tested.
                    HitTestVertices(pData.VerticesStorage, indexShort2Int(pData.indBackShortData), ray, xAxisDimension, out iFirstIntersectedX, out iFirstIntersectedY, out intersectionDistance);
                }
                else if (pData.VerticesStorageF != null)
                {
                    HitTestVertices(pData.VerticesStorageF, indexShort2Int(pData.indBackShortData), ray, xAxisDimension, out iFirstIntersectedX, out iFirstIntersectedY, out intersectionDistance);
                }
                else if (pData.VerticesStorageFPC != null)
                {
                    HitTestVertices(pData.VerticesStorageFPC, indexShort2Int(pData.indBackShortData), ray, xAxisDimension, out iFirstIntersectedX, out iFirstIntersectedY, out intersectionDistance);
                }
            }
            else if (pData.VerticesStorage != null)
            {
                if (pData.drawMethod == MeshDrawMethod.RenderAsStripsOfQuads)
                {
                    // The cast to uint[] selects the index-array overload of HitTestVertices;
                    // passing null means the call works from the vertex array alone, which this
                    // code only does for strips of quads.
                    HitTestVertices(pData.VerticesStorage, (uint[])null, ray, xAxisDimension, out iFirstIntersectedX, out iFirstIntersectedY, out intersectionDistance);
                }
            }
            else if (pData.VerticesStorageF != null)
            {
                if (pData.drawMethod == MeshDrawMethod.RenderAsStripsOfQuads)
                {
                    HitTestVertices(pData.VerticesStorageF, (uint[])null, ray, xAxisDimension, out iFirstIntersectedX, out iFirstIntersectedY, out intersectionDistance);
                }
            }
            else if (pData.VerticesStorageFPC != null && pData.drawMethod == MeshDrawMethod.RenderAsStripsOfQuads)
            {
                HitTestVertices(pData.VerticesStorageFPC, (uint[])null, ray, xAxisDimension, out iFirstIntersectedX, out iFirstIntersectedY, out intersectionDistance);
            }
        }

        /// <summary>
        /// Builds the plane through v1, v2 and v3, intersects the ray with that plane, and reports
        /// in minDist the average of three distances measured from v4 to the intersection point.
        /// The bool returned by Intersects is not read, so intersection holds whatever the library
        /// leaves there when the ray is parallel to the plane.
        /// </summary>
        static void Hittest(ref Ray ray, ref Vector3 v1, ref Vector3 v2, ref Vector3 v3, ref Vector3 v4, out Vector3 intersection, out float minDist)
        {
            Plane pp = new Plane(v1, v2, v3);

            ray.Intersects(ref pp, out intersection);
            float dist1 = Vector3.Distance(v4, intersection);
            float dist2 = Vector3.Distance(v4, intersection);
            float dist3 = Vector3.Distance(v4, intersection);
            minDist = (dist1 + dist2 + dist3) / 3.0f;
        }

        /// <summary>
        /// Trims the start of the vertex array by dropping the leading run of vertices whose X is
        /// greater than maxValueX, then replaces the array with a shorter copy. Scanning stops at
        /// the first vertex that is not past the limit, so vertices past it that come later are
        /// kept. How many vertices count as one unit depends on drawMethod: one vertex, a pair, or
        /// a triangle of three.
        /// </summary>
        public override void CutBackGeometryFirst(IPlotBuilderData pdb, float maxValueX)
        {
            PlotBuilderData pData = pdb as PlotBuilderData;
            if (pData == null)
            {
                return;
            }
            // For these draw methods the trim works one vertex at a time. IndexVerticesBack is
            // only trimmed when IndexVertices is null, so a PlotBuilderData holding both arrays
            // keeps its short array untouched.
            if (pData.drawMethod == PlotDrawMethod.RenderAsShortIndexOfSameVertex | pData.drawMethod == PlotDrawMethod.RenderAsLongIndexOfSameVertex || pData.drawMethod == PlotDrawMethod.RenderAsStripsOfSlicedFan)
            {
                if (pData.IndexVertices != null)
                {
                    VertexTextured[] vertices = pData.IndexVertices;
                    var maxCounter = vertices.Length;
                    var counter = 0;
                    for (int i = 0; i < maxCounter; i++)
                    {
                        // The negated test also stops the scan on NaN, since every comparison with
                        // NaN is false; a NaN X is therefore treated as inside the range.
                        if (!(vertices[i].X > maxValueX))
                        {
                            break;
                        }
                        counter += 1;
                    }
                    // An odd count is rounded down so that whole pairs are removed: 5 leading
                    // vertices past the limit remove only 4, and the fifth becomes the first kept
                    // vertex.
                    if (pData.drawMethod == PlotDrawMethod.RenderAsLongIndexOfSameVertex && counter % 2 != 0)
                    {
                        counter -= 1;
                    }
                    // counter never exceeds maxCounter, so newSize is never negative; if every
                    // vertex is past the limit the result is an empty array (or one vertex in the
                    // odd-length pair case).
                    int newSize = maxCounter - counter;
                    VertexTextured[] m_shrinkedVertices = new VertexTextured[newSize];
                    System.Array.Copy(vertices, counter, m_shrinkedVertices, 0, newSize);
                    pData.IndexVertices = m_shrinkedVertices;
                }
                else if (pData.IndexVerticesBack != null)
                {
                    VertexTexturedShort[] vertices = pData.IndexVerticesBack;
                    var maxCounter = vertices.Length;
                    var counter = 0;
                    for (int i = 0; i < maxCounter; i++)
                    {
                        if (!(vertices[i].X > maxValueX))
                        {
                            break;
                        }
                        counter += 1;
                    }
                    if (pData.drawMethod == PlotDrawMethod.RenderAsLongIndexOfSameVertex && counter % 2 != 0)
                    {
                        counter -= 1;
                    }
                    int newSize = maxCounter - counter;
                    VertexTexturedShort[] m_shrinkedVertices = new VertexTexturedShort[newSize];
                    System.Array.Copy(vertices, counter, m_shrinkedVertices, 0, newSize);
                    pData.IndexVerticesBack = m_shrinkedVertices;
                }
            }
            else if (pData.drawMethod == PlotDrawMethod.RenderAsStripsOfQuads)
            {
                if (pData.IndexVertices != null)
                {
                    VertexTextured[] vertices = pData.IndexVertices;
                    var maxCounter = vertices.Length;
                    // Quads are stored as triangles of three vertices here; a triangle is removed
                    // only if all three of its vertices are past the limit. With 10 vertices, 3
                    // triangles are examined and the tenth vertex is always kept.
                    var vertexCounter = maxCounter / 3;
                    int counter = 0;
                    for (int i = 0; i < vertexCounter; i++)
                    {
                        // The non-short-circuit & evaluates all three comparisons; the result is
                        // the same as && because the operands have no side effects.
                        if (!(vertices[i * 3].X > maxValueX & vertices[i * 3 + 1].X > maxValueX & vertices[i * 3 + 2].X > maxValueX))
                        {
                            break;
                        }
                        counter += 1;
                    }
                    int newSize = maxCounter - counter * 3;
                    VertexTextured[] m_shrinkedVertices = new VertexTextured[newSize];
                    System.Array.Copy(vertices, counter * 3, m_shrinkedVertices, 0, newSize);
                    pData.IndexVertices = m_shrinkedVertices;
                }
                else if (pData.IndexVerticesBack != null)
                {
                    VertexTexturedShort[] vertices = pData.IndexVerticesBack;
                    var maxCounter = vertices.Length;
                    var vertexCounter = maxCounter / 3;
                    int counter = 0;
                    for (int i = 0; i < vertexCounter; i++)
                    {
                        if (!(vertices[i * 3].X > maxValueX & vertices[i * 3 + 1].X > maxValueX & vertices[i * 3 + 2].X > maxValueX))
                        {
                            break;
                        }
                        counter += 1;
                    }
                    int newSize = maxCounter - counter * 3;
                    VertexTexturedShort[] m_shrinkedVertices = new VertexTexturedShort[newSize];
                    System.Array.Copy(vertices, counter * 3, m_shrinkedVertices, 0, newSize);
                    pData.IndexVerticesBack = m_shrinkedVertices;
                }
            }
            else if (pData.drawMethod == PlotDrawMethod.RenderAsShortLines)
            {
                // Short lines are trimmed point by point, like the indexed case above but without
                // pair rounding.
                RawVector2[] vertices = pData.IndexVerticesPointLine;
                var maxCounter = vertices.Length;
                var counter = 0;
                for (int i = 0; i < maxCounter; i++)
                {
                    if (!(vertices[i].X > maxValueX))
                    {
                        break;
                    }
                    counter += 1;
                }
                int newSize = maxCounter - counter;
                RawVector2[] m_shrinkedVertices = new RawVector2[newSize];
                System.Array.Copy(vertices, counter, m_shrinkedVertices, 0, newSize);
                pData.IndexVerticesPointLine = m_shrinkedVertices;
            }
            else if (pData.drawMethod == PlotDrawMethod.RenderAsLongLines)
            {
                RawVector2[] vertices = pData.IndexVerticesPointLine;
                var maxCounter = vertices.Length;
                // Long lines are independent segments of two endpoints, the layout BuildPlot
                // writes for RenderAsLongLines, so a segment goes only when both endpoints are
                // past the limit. With 7 points, 3 segments are examined and the last point is
                // always kept.
                var vertexCounter = maxCounter / 2;
                int counter = 0;
                for (int i = 0; i < vertexCounter; i++)
                {
                    if (!(vertices[i * 2].X > maxValueX & vertices[i * 2 + 1].X > maxValueX))
                    {
                        break;
                    }
                    counter += 1;
                }
                int newSize = maxCounter - counter * 2;
                RawVector2[] m_shrinkedVertices = new RawVector2[newSize];
                System.Array.Copy(vertices, counter * 2, m_shrinkedVertices, 0, newSize);
                pData.IndexVerticesPointLine = m_shrinkedVertices;
            }
        }
        /// <summary>
        /// Mirrors CutBackGeometryFirst with the opposite test: it drops the leading run of
        /// vertices whose X is less than minValueX. It also trims from the start of the array, with
        /// the same pair rounding and per-triangle and per-segment grouping.
        /// </summary>
        public override void CutBackGeometryLast(IPlotBuilderData pdb, float minValueX)
        {
            PlotBuilderData pData = pdb as PlotBuilderData;
            if (pData == null)
            {
                return;
            }
            if (pData.drawMethod == PlotDrawMethod.RenderAsShortIndexOfSameVertex | pData.drawMethod == PlotDrawMethod.RenderAsLongIndexOfSameVertex || pData.drawMethod == PlotDrawMethod.RenderAsStripsOfSlicedFan)
            {
                if (pData.IndexVertices != null)
                {
                    VertexTextured[] vertices = pData.IndexVertices;
                    var maxCounter = vertices.Length;
                    var counter = 0;
                    for (int i = 0; i < maxCounter; i++)
                    {
                        // As in the max test, a NaN X ends the scan because the comparison is
                        // false.
                        if (!(vertices[i].X < minValueX))
                        {
                            break;
                        }
                        counter += 1;
                    }
                    if (pData.drawMethod == PlotDrawMethod.RenderAsLongIndexOfSameVertex && counter % 2 != 0)
                    {
                        counter -= 1;
                    }
                    int newSize = maxCounter - counter;
                    // The shorter array is stored on pData before it is filled; the local vertices
                    // keeps the old array alive as the copy source.
                    pData.IndexVertices = new VertexTextured[newSize];
                    System.Array.Copy(vertices, counter, pData.IndexVertices, 0, newSize);
                }
                else if (pData.IndexVerticesBack != null)
                {
                    VertexTexturedShort[] vertices = pData.IndexVerticesBack;
                    var maxCounter = vertices.Length;
                    var counter = 0;
                    for (int i = 0; i < maxCounter; i++)
                    {
                        if (!(vertices[i].X < minValueX))
                        {
                            break;
                        }
                        counter += 1;
                    }
                    if (pData.drawMethod == PlotDrawMethod.RenderAsLongIndexOfSameVertex && counter % 2 != 0)
                    {
                        counter -= 1;
                    }
                    int newSize = maxCounter - counter;
                    pData.IndexVerticesBack = new VertexTexturedShort[newSize];
                    System.Array.Copy(vertices, counter, pData.IndexVerticesBack, 0, newSize);
                }
            }
            else if (pData.drawMethod == PlotDrawMethod.RenderAsStripsOfQuads)
            {
                if (pData.IndexVertices != null)
                {
                    VertexTextured[] vertices = pData.IndexVertices;
                    var maxCounter = vertices.Length;
                    var vertexCounter = maxCounter / 3;
                    int counter = 0;
                    for (int i = 0; i < vertexCounter; i++)
                    {
                        if (!(vertices[i * 3].X < minValueX & vertices[i * 3 + 1].X < minValueX & vertices[i * 3 + 2].X < minValueX))
                        {
                            break;
                        }
                        counter += 1;
                    }
                    // Whole triangles are removed in steps of three; if the length is not a
                    // multiple of 3, the leftover vertices at the end are never examined and are
                    // always kept.
                    int newSize = maxCounter - counter * 3;
                    pData.IndexVertices = new VertexTextured[newSize];
                    System.Array.Copy(vertices, counter * 3, pData.IndexVertices, 0, newSize);
                }
                else if (pData.IndexVerticesBack != null)
                {
                    VertexTexturedShort[] vertices = pData.IndexVerticesBack;
                    var maxCounter = vertices.Length;
                    var vertexCounter = maxCounter / 3;
                    int counter = 0;
                    for (int i = 0; i < vertexCounter; i++)
                    {
                        if (!(vertices[i * 3].X < minValueX & vertices[i * 3 + 1].X < minValueX & vertices[i * 3 + 2].X < minValueX))
                        {
                            break;
                        }
                        counter += 1;
                    }
                    int newSize = maxCounter - counter * 3;
                    pData.IndexVerticesBack = new VertexTexturedShort[newSize];
                    System.Array.Copy(vertices, counter * 3, pData.IndexVerticesBack, 0, newSize);
                }
            }
            else if (pData.drawMethod == PlotDrawMethod.RenderAsShortLines)
            {
                RawVector2[] vertices = pData.IndexVerticesPointLine;
                var maxCounter = vertices.Length;
                var counter = 0;
                for (int i = 0; i < maxCounter; i++)
                {
                    if (!(vertices[i].X < minValueX))
                    {
                        break;
                    }
                    counter += 1;
                }
                int newSize = maxCounter - counter;
                pData.IndexVerticesPointLine = new RawVector2[newSize];
                System.Array.Copy(vertices, counter, pData.IndexVerticesPointLine, 0, newSize);
            }
            else if (pData.drawMethod == PlotDrawMethod.RenderAsLongLines)
            {
                RawVector2[] vertices = pData.IndexVerticesPointLine;
                var maxCounter = vertices.Length;
                // Segments are judged in pairs, and a trailing odd point, if any, is kept.
                var vertexCounter = maxCounter / 2;
                int counter = 0;
                for (int i = 0; i < vertexCounter; i++)
                {
                    if (!(vertices[i * 2].X < minValueX & vertices[i * 2 + 1].X < minValueX))
                    {
                        break;
                    }
                    counter += 1;
                }
                int newSize = maxCounter - counter * 2;
                pData.IndexVerticesPointLine = new RawVector2[newSize];
                System.Array.Copy(vertices, counter * 2, pData.IndexVerticesPointLine, 0, newSize);
            }
        }

        /// <summary>
        /// Returns an independent copy of strips-of-quads geometry, and null for any other draw
        /// method or when pdb is not a PlotBuilderData. Unlike the trim methods, both IndexVertices
        /// and IndexVerticesBack are copied when present. Only drawMethod and the two arrays are
        /// carried over to the new object.
        /// </summary>
        public override IPlotBuilderData BuildPlotThinning(IPlotBuilderData pdb, ColorRD lineColor, double lineScale)
        {
            var pData = pdb as PlotBuilderData;
            if (pData == null)
                return null;
            if (pData.drawMethod != PlotDrawMethod.RenderAsStripsOfQuads)
                return null;
            var returnPdb = new PlotBuilderData(this);
            returnPdb.drawMethod = pData.drawMethod;
            if (pData.IndexVertices != null)
            {
                var length = pData.IndexVertices.Length;
                returnPdb.IndexVertices = new VertexTextured[length];
                // Each iteration writes a distinct element of the new array, so the parallel copy
                // needs no locking; the elements are value types, so the new array does not share
                // entries with the source.
                System.Threading.Tasks.Parallel.For(0, length, ParallelSettings.Options,
                    (i) =>
                    {
                        returnPdb.IndexVertices[i] = pData.IndexVertices[i];
                    });
            }
            if (pData.IndexVerticesBack != null)
            {
                var length = pData.IndexVerticesBack.Length;
                returnPdb.IndexVerticesBack = new VertexTexturedShort[length];
                System.Threading.Tasks.Parallel.For(0, length, ParallelSettings.Options,
                    (i) =>
                    {
                        returnPdb.IndexVerticesBack[i] = pData.IndexVerticesBack[i];
                    });
            }
            return returnPdb;
        }

        /// <summary>
        /// Flattens the [x][y] grid into line or dot geometry. The three wireframe types give
        /// segments joining neighbouring grid points, and the three dot types give one vertex per
        /// point. Any other wireframeType leaves pdbResult null. bColorFromPoints switches
        /// per-vertex color from the single color argument to each point's own Color.
        /// </summary>
        public override IPlotBuilderData BuildPlot(IPlotXYZ[][] plotXYZ, int plotXCount, int plotYCount, WireframeType wireframeType,
            ColorRD color, float lineScale, LinePattern linePattern, int patternScale, LineRenderMode lineRenderMode)
        {
            bool bColorFromPoints = wireframeType == WireframeType.WireframeSourcePointColored
                                    || wireframeType == WireframeType.DotsSourcePointColored;
            PlotBuilderData pdbResult = null;
            int colorValue = color.ToArgb();
            if (wireframeType == WireframeType.Wireframe || wireframeType == WireframeType.WireframePaletted
                || wireframeType == WireframeType.WireframeSourcePointColored)
            {
                // Thick or patterned lines take this branch for every wireframe type, paletted and
                // point-colored ones included. It keeps only 2D endpoints plus one LineColor, so
                // per-point colors and data values are not carried into this form.
                if (lineScale > 1f || linePattern != LinePattern.Solid)
                {
                    pdbResult = new PlotBuilderData(this);
                    pdbResult.drawMethod = PlotDrawMethod.RenderAsLongLines;
                    pdbResult.lineWidth = lineScale;
                    pdbResult.LineColor = System.Drawing.Color.FromArgb(colorValue);
                    pdbResult.linePattern = linePattern;
                    pdbResult.patternScale = patternScale;
                    pdbResult.lineRenderMode = lineRenderMode;
                    // Each row has plotXCount-1 horizontal segments and each column has
                    // plotYCount-1 vertical ones. For a 3x2 grid that is 2*2 + 3*1 = 7 segments,
                    // stored as 14 endpoints.
                    int lineCount = plotYCount * (plotXCount - 1) + plotXCount * (plotYCount - 1);
                    pdbResult.IndexVerticesPointLine = new RawVector2[lineCount * 2];
                    int index = 0;
                    // Horizontal segments are written first, row by row, joining (x-1,y) to (x,y).
                    // Segment s occupies endpoints 2s and 2s+1.
                    for (int y = 0; y < plotYCount; y++)
                    {
                        for (int x = 1; x < plotXCount; x++)
                        {
                            pdbResult.IndexVerticesPointLine[index].X = plotXYZ[x - 1][y].X;
                            pdbResult.IndexVerticesPointLine[index].Y = plotXYZ[x - 1][y].Y;
                            pdbResult.IndexVerticesPointLine[index + 1].X = plotXYZ[x][y].X;
                            pdbResult.IndexVerticesPointLine[index + 1].Y = plotXYZ[x][y].Y;
                            index += 2;
                        }
                    }
                    // Vertical segments follow, column by column, joining (x,y-1) to (x,y);
                    // together with the row loop this fills exactly lineCount*2 entries.
                    for (int x = 0; x < plotXCount; x++)
                    {
                        for (int y = 1; y < plotYCount; y++)
                        {
                            pdbResult.IndexVerticesPointLine[index].X = plotXYZ[x][y - 1].X;
                            pdbResult.IndexVerticesPointLine[index].Y = plotXYZ[x][y - 1].Y;
                            pdbResult.IndexVerticesPointLine[index + 1].X = plotXYZ[x][y].X;
                            pdbResult.IndexVerticesPointLine[index + 1].Y = plotXYZ[x][y].Y;
                            index += 2;
                        }
                    }
                }
                else if (wireframeType == WireframeType.WireframePaletted)
                {
                    pdbResult = new PlotBuilderData(this);
                    pdbResult.drawMethod = PlotDrawMethod.RenderAsLongIndexOfSameVertex;
                    // The segment layout is the same as above. Z is fixed at 1 and DataValue
                    // carries each endpoint's value, which the palette uses to color the vertex.
                    VertexPaletted[] vertices = new VertexPaletted[(plotYCount * (plotXCount - 1) + plotXCount * (plotYCount - 1)) * 2];
                    int index = 0;
                    for (int y = 0; y < plotYCount; y++)
                    {
                        for (int x = 1; x < plotXCount; x++)
                        {
                            vertices[index].X = plotXYZ[x - 1][y].X;
                            vertices[index].Y = plotXYZ[x - 1][y].Y;
                            vertices[index].Z = 1f;
                            vertices[index].DataValue = plotXYZ[x - 1][y].Value;
                            vertices[index + 1].X = plotXYZ[x][y].X;
                            vertices[index + 1].Y = plotXYZ[x][y].Y;
                            vertices[index + 1].Z = 1f;
                            vertices[index + 1].DataValue = plotXYZ[x][y].Value;
                            index += 2;
                        }
                    }
                    for (int x = 0; x < plotXCount; x++)
                    {
                        for (int y = 1; y < plotYCount; y++)
                        {
                            vertices[index].X = plotXYZ[x][y - 1].X;
                            vertices[index].Y = plotXYZ[x][y - 1].Y;
                            vertices[index].Z = 1f;
                            vertices[index].DataValue = plotXYZ[x][y - 1].Value;
                            vertices[index + 1].X = plotXYZ[x][y].X;
                            vertices[index + 1].Y = plotXYZ[x][y].Y;
                            vertices[index + 1].Z = 1f;
                            vertices[index + 1].DataValue = plotXYZ[x][y].Value;
                            index += 2;
                        }
                    }
                    pdbResult.VerticesPaletted = vertices;
                }
                else
                {
                    // This branch is reached only by Wireframe and WireframeSourcePointColored
                    // with thin solid lines. It builds parallel point and color arrays and hands
                    // them to RenderPointLine.
                    int lineCount = plotYCount * (plotXCount - 1) + plotXCount * (plotYCount - 1);
                    PointFloat[] points = new PointFloat[lineCount * 2];
                    int[] colors = new int[lineCount * 2];
                    int index = 0;
                    IPlotBuilderData renderData;
                    for (int y = 0; y < plotYCount; y++)
                    {
                        for (int x = 1; x < plotXCount; x++)
                        {
                            points[index].X = plotXYZ[x - 1][y].X;
                            points[index].Y = plotXYZ[x - 1][y].Y;
                            if (bColorFromPoints)
                            {
                                colors[index] = plotXYZ[x - 1][y].Color;
                            }
                            else
                            {
                                colors[index] = colorValue;
                            }
                            points[index + 1].X = plotXYZ[x][y].X;
                            points[index + 1].Y = plotXYZ[x][y].Y;
                            if (bColorFromPoints)
                            {
                                colors[index + 1] = plotXYZ[x][y].Color;
                            }
                            else
                            {
                                colors[index + 1] = colorValue;
                            }
                            index += 2;
                        }
                    }
                    for (int x = 0; x < plotXCount; x++)
                    {
                        for (int y = 1; y < plotYCount; y++)
                        {
                            points[index].X = plotXYZ[x][y - 1].X;
                            points[index].Y = plotXYZ[x][y - 1].Y;
                            if (bColorFromPoints)
                            {
                                colors[index] = plotXYZ[x][y - 1].Color;
                            }
                            else
                            {
                                colors[index] = colorValue;
                            }
                            points[index + 1].X = plotXYZ[x][y].X;
                            points[index + 1].Y = plotXYZ[x][y].Y;
                            if (bColorFromPoints)
                            {
                                colors[index + 1] = plotXYZ[x][y].Color;
                            }
                            else
                            {
                                colors[index + 1] = colorValue;
                            }
                            index += 2;
                        }
                    }
                    // pdbResult is still null here. RenderPointLine receives it by ref and may
                    // replace it, and the cast back gives null if the object it produces is not a
                    // PlotBuilderData.
                    renderData = pdbResult;
                    RenderPointLine(LineTopology.LineList, ref renderData, points, true, 1f, LinePattern.Solid, 1, LineRenderMode.Normal, colorValue, LineBuildMode.Default, true, false, colors, true);
                    pdbResult = renderData as PlotBuilderData;
                }
            }
            if (wireframeType == WireframeType.Dots || wireframeType == WireframeType.DotsPaletted
                || wireframeType == WireframeType.DotsSourcePointColored)
            {
                // Dots use one vertex per grid point in row-major order with x fastest, so a 3x2
                // grid gives 6 vertices and vertex 4 is (x=1, y=1).
                if (wireframeType == WireframeType.DotsPaletted)
                {
                    pdbResult = new PlotBuilderData(this);
                    pdbResult.drawMethod = PlotDrawMethod.RenderAsShortIndexOfSameVertex;
                    VertexPaletted[] vertices = new VertexPaletted[plotYCount * plotXCount];
                    int index = 0;
                    for (int y = 0; y < plotYCount; y++)
                    {
                        for (int x = 0; x < plotXCount; x++)
                        {
                            vertices[index].X = plotXYZ[x][y].X;
                            vertices[index].Y = plotXYZ[x][y].Y;
                            vertices[index].Z = 1f;
                            vertices[index].DataValue = plotXYZ[x][y].Value;
                            index++;
                        }
                    }
                    pdbResult.VerticesPaletted = vertices;
                }
                else
                {
                    pdbResult = new PlotBuilderData(this);
                    pdbResult.drawMethod = PlotDrawMethod.RenderAsShortIndexOfSameVertex;
                    VertexTextured[] vertices = new VertexTextured[plotYCount * plotXCount];
                    int index = 0;
                    for (int y = 0; y < plotYCount; y++)
                    {
                        for (int x = 0; x < plotXCount; x++)
                        {
                            vertices[index].X = plotXYZ[x][y].X;
                            vertices[index].Y = plotXYZ[x][y].Y;
                            if (bColorFromPoints)
                            {
                                vertices[index].Color = plotXYZ[x][y].Color;
                            }
                            else
                            {
                                vertices[index].Color = colorValue;
                            }
                            index++;
                        }
                    }
                    // rbems decides whether the full VertexTextured array is stored or a converted
                    // short form produced by ConvertToShortVertices.
                    if (rbems)
                    {
                        pdbResult.IndexVertices = vertices;
                    }
                    else
                    {
                        pdbResult.IndexVerticesBack = ConvertToShortVertices(vertices);
                    }
                }
            }
            return pdbResult;
        }

        /// <summary>
        /// Rewrites only the color of each vertex already in a vertex buffer, leaving positions
        /// untouched. Colors come from VertexColors when it is given, otherwise from the color
        /// matrix. Vertices are visited in the row-major order BuildTileGeometry uses.
        /// </summary>
        public override void CaptureScreenshot(object resourceHolder, int[][] VertexColors, int xDim, int yDim, bool xIsBeginning, int[,] color)
        {
            var vertexBuffer = resourceHolder as TaggedVertexBuffer;
            // A resource that is not a TaggedVertexBuffer, or a buffer holding fewer vertices than
            // the xDim*yDim grid, is skipped without any message.
            if (vertexBuffer == null || ((VertexBufferInfo)vertexBuffer.Tag).VertexCount < xDim * yDim)
                return;
            int size = ((VertexBufferInfo)vertexBuffer.Tag).SizeInBytes;
            // The whole buffer is locked, from offset 0 to its recorded size in bytes, with no
            // lock flags.
            using (DataStream textureData = vertexBuffer.Lock(0, size, LockFlags.None))
            {
                int sz = VertexPaletted.Size;
                // Vertex k = yi*xDim + xi gets its color at byte 16 + k*VertexPaletted.Size; for
                // example, vertex 2 is written at 16 + 2*Size.
                int shift = 16; // shift by 4 floats
                int curColor;
                for (int yi = 0; yi < yDim; yi++)
                {
                    for (int xi = 0; xi < xDim; xi++)
                    {
                        if (VertexColors != null)
                        {
                            // xIsBeginning selects [xi][yi] indexing, which is the same
                            // orientation as plotXYZ, versus [yi][xi]; the color matrix is always
                            // read as [xi, yi].
                            if (xIsBeginning)
                                curColor = VertexColors[xi][yi];
                            else curColor = VertexColors[yi][xi];
                        }
                        else curColor = color[xi, yi];
                        // The seek sets an absolute offset for each vertex, so writing the 4-byte
                        // int does not disturb the position of the next vertex.
                        textureData.Seek(shift, System.IO.SeekOrigin.Begin);
                        textureData.Write(curColor);
                        shift += sz;
                    }
                }
                // Unlock is called inside the using block, before the DataStream is disposed.
                vertexBuffer.Unlock();
            }
        }

        /// <summary>
        /// Builds an indexed triangle mesh for one tile from the grid, plus an optional mesh that
        /// splits each cell along the other diagonal and an optional point-marker set. With buffer
        /// caching on, the mesh is written into the first or second caller-owned buffer set and pdb
        /// comes back null. Buffer and memory failures are caught and reported through
        /// bufferCreationFailed instead of being thrown.
        /// </summary>
        public override void BuildTileGeometry(double xStart, double yStart, bool reverseWinding, int bufferSet, float tileSizeX, float tileSizeY, int plotCountX, int plotCountY,
            out IPlotBuilderData pdb, out IPlotBuilderData pdbAlternate, out IPlotBuilderData pdbPoints, int vertexCount, int triangleCount, out int bufferIndex,
            bool disableCaching, GeometryBufferMode bufferMode, SurfaceFill fill, ContourLineType contourLineType, WireframeType wireframeType,
            bool isWaterfall, bool buildAlternateMesh, bool renderPoints, int drawColor, IPlotXYZ[][] plotXYZ,
            ref object vertexBufferFirst, ref object indexBufferFirst, ref object vertexBufferSecond, ref object indexBufferSecond,
            ref object alternateIndexBufferFirst, ref object alternateIndexBufferSecond,
            ref int IndexBufferFormat, ref bool bufferCreationFailed)
        {
            pdbPoints = null;
            pdbAlternate = null;
            pdb = null;
            bufferIndex = -1;
            // These are cell counts per direction: a 3x2 grid has 2x1 cells, giving 2 triangles.
            int max_X = plotCountX - 1;
            int max_Z = plotCountY - 1;
            bool fitsInBuffer = FitsInBuffer(plotCountX, plotCountY);
            // Caching needs a static or dynamic buffer mode and a grid that fits; disableCaching
            // overrides both.
            bool useBufferCache = (bufferMode == GeometryBufferMode.StaticBuffer || bufferMode == GeometryBufferMode.DynamicBuffer) & fitsInBuffer;
            if (disableCaching)
            {
                useBufferCache = false;
            }
            bool bDoContourMesh = contourLineType == ContourLineType.FastColorZones || contourLineType == ContourLineType.FastPalettedZones;
            // With no fill, no fast contour zones and caching enabled, nothing is built and every
            // out value keeps the null/-1 set above.
            if (fill != SurfaceFill.None | bDoContourMesh | disableCaching)
            {
                PlotBuilderData pdbMesh = new PlotBuilderData(this);
                pdbMesh.VerticesPaletted = new VertexPaletted[vertexCount];
                pdbMesh.drawMethod = PlotDrawMethod.RenderAsIndexedTriangles;
                // This is the base color; FromSurfacePoints overwrites it per vertex below, and
                // any other fill leaves Color at its default of 0.
                if (fill == SurfaceFill.None || fill == SurfaceFill.Toned)
                {
                    for (int i = 0; i < vertexCount; i++)
                    {
                        pdbMesh.VerticesPaletted[i].Color = drawColor;
                    }
                }
                bool bColorFromPoints = fill == SurfaceFill.FromSurfacePoints;
                int vertex = 0;
                // Vertex k = y*plotCountX + x, so vertexCount must be at least
                // plotCountX*plotCountY or the write goes out of range.
                for (int y = 0; y < plotCountY; y++)
                {
                    for (int x = 0; x < plotCountX; x++)
                    {
                        pdbMesh.VerticesPaletted[vertex].X = plotXYZ[x][y].X;
                        pdbMesh.VerticesPaletted[vertex].Y = plotXYZ[x][y].Y;
                        pdbMesh.VerticesPaletted[vertex].Z = 1f;
                        pdbMesh.VerticesPaletted[vertex].DataValue = (float)plotXYZ[x][y].Value;
                        if (bColorFromPoints)
                        {
                            pdbMesh.VerticesPaletted[vertex].Color = plotXYZ[x][y].Color;
                        }
                        vertex++;
                    }
                }
                int index = 0;
                // The loops below write 6*max_X*max_Z indices, so triangleCount must be at least
                // 2*(plotCountX-1)*(plotCountY-1); any extra entries stay 0.
                int indexCount = triangleCount * 3;
                try
                {
                    uint[] indices = new uint[indexCount];
                    uint[] alternateIndices = null;
                    if (bufferMode == GeometryBufferMode.StaticBuffer || bufferMode == GeometryBufferMode.DynamicBuffer)
                    {
                        // Exceeding rbeqh in a buffered mode only produces a performance warning;
                        // the build continues.
                        if (indexCount > rbeqh)
                        {
                            ReportMessage(MessageSeverity.Warning, EngineMessageType.PerformanceWarning, string.Format(StringResources.Get(30775), indexCount, rbeqh), StringResources.Get(30699), this, this, DateTime.Now);
                        }
                    }
                    VertexPaletted[] meshVertices;
                    for (int z = 0; z < max_Z; z++)
                    {
                        for (int x = 0; x < max_X; x++)
                        {
                            // Each cell gets two triangles. For plotCountX = 3 and cell (x=0,
                            // z=0), normal winding gives (0,1,3) and (3,1,4), and reverseWinding
                            // gives (0,3,1) and (3,4,1), the same triangles facing the other way.
                            indices[index] = (uint)(z * plotCountX + x);
                            indices[index + 3] = (uint)((z + 1) * plotCountX + x);
                            if (reverseWinding)
                            {
                                indices[index + 2] = (uint)(z * plotCountX + x + 1);
                                indices[index + 1] = (uint)((z + 1) * plotCountX + x);
                                indices[index + 5] = (uint)(z * plotCountX + x + 1);
                                indices[index + 4] = (uint)((z + 1) * plotCountX + x + 1);
                            }
                            else
                            {
                                indices[index + 1] = (uint)(z * plotCountX + x + 1);
                                indices[index + 2] = (uint)((z + 1) * plotCountX + x);
                                indices[index + 4] = (uint)(z * plotCountX + x + 1);
                                indices[index + 5] = (uint)((z + 1) * plotCountX + x + 1);
                            }
                            index += 6;
                        }
                    }
                    // index is reset so the alternate array is filled from its start with the same
                    // cell order.
                    index = 0;
                    // The alternate mesh cuts each cell along the opposite diagonal. For
                    // plotCountX = 3 and cell (0,0), normal winding gives (0,1,4) and (0,4,3), and
                    // reverse gives (0,4,1) and (0,3,4).
                    if (buildAlternateMesh)
                    {
                        alternateIndices = new uint[indexCount];
                        for (int z = 0; z < max_Z; z++)
                        {
                            for (int x = 0; x < max_X; x++)
                            {
                                alternateIndices[index] = (uint)(z * plotCountX + x);
                                alternateIndices[index + 3] = (uint)(z * plotCountX + x);
                                if (reverseWinding)
                                {
                                    alternateIndices[index + 2] = (uint)(z * plotCountX + x + 1);
                                    alternateIndices[index + 1] = (uint)((z + 1) * plotCountX + x + 1);
                                    alternateIndices[index + 5] = (uint)((z + 1) * plotCountX + x + 1);
                                    alternateIndices[index + 4] = (uint)((z + 1) * plotCountX + x);
                                }
                                else
                                {
                                    alternateIndices[index + 1] = (uint)(z * plotCountX + x + 1);
                                    alternateIndices[index + 2] = (uint)((z + 1) * plotCountX + x + 1);
                                    alternateIndices[index + 4] = (uint)((z + 1) * plotCountX + x + 1);
                                    alternateIndices[index + 5] = (uint)((z + 1) * plotCountX + x);
                                }
                                index += 6;
                            }
                        }
                    }
                    // rbeqg sets the index width. The 16-bit form comes from indexInt2Short, which
                    // keeps only the low 16 bits of each index.
                    if (rbeqg == IndexFormat.Index32)
                    {
                        pdbMesh.indData = indices;
                    }
                    else
                    {
                        pdbMesh.indBackShortData = indexInt2Short(indices);
                    }
                    // The vertex array is taken before PrepareGeometry runs, so the alternate mesh
                    // shares the original vertex array rather than whatever PrepareGeometry
                    // returns.
                    meshVertices = pdbMesh.VerticesPaletted;
                    // Grids that do not fit the buffer pass through PrepareGeometry; the cast
                    // yields null if it returns some other IPlotBuilderData type.
                    if (!fitsInBuffer)
                    {
                        pdbMesh = PrepareGeometry(pdbMesh, false) as PlotBuilderData;
                    }
                    if (buildAlternateMesh)
                    {
                        PlotBuilderData pdbAlternateMesh = new PlotBuilderData(this);
                        pdbAlternateMesh.VerticesPaletted = meshVertices;
                        pdbAlternateMesh.drawMethod = PlotDrawMethod.RenderAsIndexedTriangles;
                        if (rbeqg == IndexFormat.Index32)
                        {
                            pdbAlternateMesh.indData = alternateIndices;
                        }
                        else
                        {
                            pdbAlternateMesh.indBackShortData = indexInt2Short(alternateIndices);
                        }
                        if (!fitsInBuffer)
                        {
                            pdbAlternateMesh = PrepareGeometry(pdbAlternateMesh, false) as PlotBuilderData;
                        }
                        pdbAlternate = pdbAlternateMesh;
                    }
                    // bufferSet 0 updates the first buffer trio and any other value updates the
                    // second. bufferIndex comes from the vertex buffer update, and each alternate
                    // index buffer is fed from pdbAlternate while its vertices live in the shared
                    // vertex buffer.
                    if (useBufferCache)
                    {
                        if (bufferSet == 0)
                        {
                            vertexBufferFirst = UpdateVertexBuffer(vertexBufferFirst, pdbMesh, false, out bufferIndex);
                            indexBufferFirst = UpdateIndexBuffer(indexBufferFirst, pdbMesh, false);
                            if (buildAlternateMesh)
                            {
                                alternateIndexBufferFirst = UpdateIndexBuffer(alternateIndexBufferFirst, pdbAlternate, false);
                            }
                        }
                        else
                        {
                            vertexBufferSecond = UpdateVertexBuffer(vertexBufferSecond, pdbMesh, false, out bufferIndex);
                            indexBufferSecond = UpdateIndexBuffer(indexBufferSecond, pdbMesh, false);
                            if (buildAlternateMesh)
                            {
                                alternateIndexBufferSecond = UpdateIndexBuffer(alternateIndexBufferSecond, pdbAlternate, false);
                            }
                        }
                        IndexBufferFormat = 8;
                        // Once cached, the mesh lives only in the buffers, so pdb is returned as
                        // null.
                        pdbMesh = null;
                    }
                    // Markers reuse the grid order and always take each point's own Color,
                    // whatever the fill; shape, size and style are fixed arguments here.
                    if (renderPoints)
                    {
                        PointFloat[] points = new PointFloat[vertexCount];
                        int[] colors = new int[vertexCount];
                        int pointIndex = 0;
                        for (int y = 0; y < plotCountY; y++)
                        {
                            for (int x = 0; x < plotCountX; x++)
                            {
                                points[pointIndex].X = plotXYZ[x][y].X;
                                points[pointIndex].Y = plotXYZ[x][y].Y;
                                colors[pointIndex] = plotXYZ[x][y].Color;
                                pointIndex++;
                            }
                        }
                        pdbPoints = RenderPoints(points, 5f, 5f, 0f, 45f, PointShape.Rectangle, PointFillStyle.Solid, GradientFillStyle.None, ColorRD.White, ColorRD.Black, ColorRD.Gray, ColorRD.Black, colors);
                    }
                    // pdb is assigned last, so after a caught exception it stays null while
                    // pdbAlternate or pdbPoints may already be set.
                    pdb = pdbMesh;
                }
                catch (OutOfMemoryException ex)
                {
                    bufferCreationFailed = true;
                    ReportMessage(MessageSeverity.RecoverableError, EngineMessageType.SharpDXBufferCreationError, EnumDescriptions.GetDescription<EngineMessageType>(EngineMessageType.SharpDXBufferCreationError), StringResources.Get(30655) + ex.ToString(), this, null, DateTime.Now);
                }
                catch (SharpDXException ex)
                {
                    bufferCreationFailed = true;
                    ReportMessage(MessageSeverity.RecoverableError, EngineMessageType.SharpDXBufferCreationError, EnumDescriptions.GetDescription<EngineMessageType>(EngineMessageType.SharpDXBufferCreationError), StringResources.Get(30526) + ex.ToString(), this, null, DateTime.Now);
                }
            }
        }

        /// <summary>
        /// Registers the plot's texture resource and returns its handle only when the resource is
        /// alive, its Direct3D texture is undisposed, and its top-level surface has exactly the
        /// requested size; in every other case textureHandle is -1.
        /// </summary>
        public override void GetTextureHandle(IPlotBuilderData pdb, out int textureHandle, int width, int height)
        {
            PlotBuilderData pData = pdb as PlotBuilderData;
            textureHandle = -1;
            if (pData != null && pData.textureResource != null && !pData.textureResource.IsReleased)
            {
                // Refresh runs before Texture is read so the size check sees the resource's
                // current texture.
                pData.textureResource.Refresh();
                SharpDX.Direct3D9.Texture texture = (pData.textureResource as TextureResource).Texture;
                if (texture != null && !texture.IsDisposed)
                {
                    SharpDX.Direct3D9.SurfaceDescription levelDescription = texture.GetLevelDescription(0);
                    if (levelDescription.Width == width && levelDescription.Height == height)
                    {
                        // The same handle is stored on both the resource and the plot data, so
                        // either can be used to find it later.
                        textureHandle = TextureHandleRegistry.Register(pData.textureResource);
                        pData.textureResource.Handle = textureHandle;
                        pData.textureHandle = textureHandle;
                    }
                }
            }
        }

        /// <summary>
        /// Moves every vertex height in a MeshBuilderData down one grid row and writes fresh
        /// heights from foot into the last row, then flips triangles for negative stacks. Only Y
        /// changes; X and Z stay put.
        /// </summary>
        public override void UpdateStackedColumnHeights(IPlotBuilderData pdb, int plotCountX, int plotCountY, int columnCount, bool isPositive, bool isStepY, ref float[] foot)
        {
            MeshBuilderData pData = pdb as MeshBuilderData;
            if (pData == null)
            {
                return;
            }
            int nCurVertex = 0;
            int nPrevVertex = 0;
            // Rows are processed in ascending order, so row y-1 receives row y before row y is
            // itself overwritten and each value moves exactly one row. With plotCountX = 2 and
            // plotCountY = 3: 0←2, 1←3, 2←4, 3←5; row 0's old heights are lost.
            for (int y = 1; y < plotCountY; y++)
            {
                for (int x = 0; x < plotCountX; x++)
                {
                    nCurVertex = y * plotCountX + x;
                    nPrevVertex = (y - 1) * plotCountX + x;
                    pData.VerticesStorage[nPrevVertex].Position.Y = pData.VerticesStorage[nCurVertex].Position.Y;
                }
            }
            // Only the first columnCount vertices of the last row are set, so foot needs at least
            // columnCount entries and columnCount must not exceed plotCountX.
            for (int j = 0; j < columnCount; j++)
            {
                nPrevVertex = (plotCountY - 1) * plotCountX + j;
                pData.VerticesStorage[nPrevVertex].Position.Y = foot[j];
            }
            // indData is used unless 16-bit indices exist, in which case they are widened; the
            // indices are only needed when ReverseTriangles runs.
            var ind = pData.indData;
            if (pData.indBackShortData != null)
            {
                ind = indexShort2Int(pData.indBackShortData);
            }
            if (!isPositive)
                ReverseTriangles(pData.VerticesStorage, ind, isStepY);
        }

        /// <summary>
        /// Works on per-cell geometry of six vertices, with cell (x,y) starting at vertex
        /// (y*(plotCountX-1) + x)*6. It shifts cell heights down one row and then rebuilds row
        /// 'row' from foot and top.
        /// </summary>
        public override void UpdateStackedBarHeights(IPlotBuilderData pdb, int plotCountX, int plotCountY, int columnCount, bool isPositive, bool isStepY, int row, float[] foot, ref float[] top)
        {
            MeshBuilderData pData = pdb as MeshBuilderData;
            if (pData == null)
            {
                return;
            }
            int nCurVertex = 0;
            int nPrevVertex = 0;
            // The loop stops at plotCountY-2, so cell rows 1..plotCountY-2 move into rows
            // 0..plotCountY-3, and the top row is left holding its previous heights.
            for (int y = 1; y < plotCountY - 1; y++)
            {
                for (int x = 0; x < plotCountX - 1; x++)
                {
                    nCurVertex = (y * (plotCountX - 1) + x) * 6;
                    nPrevVertex = ((y - 1) * (plotCountX - 1) + x) * 6;
                    for (int k = 0; k < 6; k++)
                    {
                        pData.VerticesStorage[nPrevVertex + k].Position.Y = pData.VerticesStorage[nCurVertex + k].Position.Y;
                    }
                }
            }
            // For each cell j the six heights are foot[j], foot[j+1], top[j], top[j], foot[j+1],
            // top[j+1], so foot and top both need at least plotCountX entries.
            for (int j = 0; j < plotCountX - 1; j++)
            {
                nPrevVertex = (row * (plotCountX - 1) + j) * 6;
                pData.VerticesStorage[nPrevVertex].Position.Y = foot[j];
                pData.VerticesStorage[nPrevVertex + 1].Position.Y = foot[j + 1];
                pData.VerticesStorage[nPrevVertex + 2].Position.Y = top[j];
                pData.VerticesStorage[nPrevVertex + 3].Position.Y = top[j];
                // Vertex 4 copies vertex 1, which was set two lines earlier, so it ends up at
                // foot[j+1]; this line depends on vertex 1 being written first.
                pData.VerticesStorage[nPrevVertex + 4].Position.Y = pData.VerticesStorage[nPrevVertex + 1].Position.Y;
                pData.VerticesStorage[nPrevVertex + 5].Position.Y = top[j + 1];
            }
            // This overload takes no index array, because this geometry is addressed through its
            // six-vertex cell layout.
            if (!isPositive)
                ReverseTriangles(pData.VerticesStorage, isStepY);
        }

        /// <summary>
        /// Narrows each 32-bit index with an unchecked cast that keeps the low 16 bits, so 70000
        /// becomes 4464. An empty input gives an empty output, and the output always has the same
        /// length as the input.
        /// </summary>
        internal static UInt16[] indexInt2Short(UInt32[] indices)
        {
            int count = indices.Length;
            UInt16[] retVal = new UInt16[count];
            for (int i = 0; i < count; i++)
            {
                retVal[i] = (UInt16)indices[i];
            }
            return retVal;
        }

        #endregion

    }
}

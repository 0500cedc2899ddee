/*
 * Builds and updates Direct3D 9 draw data for intensity grids and 3D surfaces, and tests whether a
 * mouse position hits 2D draw data. MakeIntensityDrawData lays out grid vertices row by row and
 * builds indexed triangle lists, optionally with a second set cut along the other diagonal and
 * with node markers. It narrows indices through ConvertIndices32To16, or expands the lists into
 * non-indexed form when the GPU size check fails, and hands results out through out parameters or
 * stores them in one of two static buffer slots. IsMouseOverDrawData reads those textured lists
 * through GetTexturedVertexIndex, so it works on both indexed and expanded lists. The two
 * InsertRowBack methods scroll surface heights back by one row, write a new row and recompute
 * normals, while UpdateIntensityGridPixelTexture refreshes a texture and registers its ID only
 * when its size matches the grid.
 */
using System;
using System.Drawing;
using SharpDX;
using SharpDX.Direct3D9;
using DX9 = SharpDX.Direct3D9;
using SD = System.Drawing;
using RC = ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Internal.ChartView;
using ElvaRo.WPF.Charting.Legends;
using ElvaRo.WPF.Charting.SeriesXY.Modifications;
using ElvaRo.WPF.Charting.UnitChecker;
using ElvaRo.WPF.Charting.Views;
using ElvaRo.WPF.Charting.Views._2D;
using LC = ElvaRo;
using ElvaRo.WPF.Charting.Base;
using ElvaRo.WPF.Charting.SeriesXY.IntensityGrid.IntensityCrossBase;
using ElvaRo.WPF.Charting.SeriesXY.IntensityGrid.IntensityMeshBase;
using ElvaRo.WPF.Charting.Views._3D;
using ElvaRo.WPF.Charting.Compatibility;
using ElvaRo.WPF.Charting.MouseActions;
using ElvaRo.WPF.Charting.FittingLib;
using ElvaRo.WPF.Charting.Data;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.Borders;
using ElvaRo.WPF.Charting.DevProperties;
using ElvaRo.WPF.Charting.Legacy;
using ElvaRo.WPF.Charting.SeriesXY.Surface;
using ElvaRo.RenderingEngine;
using RD = ElvaRo.RenderingDefinitions;

namespace ElvaRo.RenderingEngine9
{
    /// <summary>
    /// Rendering Engine 9 Implementation class
    /// </summary>
    internal partial class RenderingEngine9: RenderingEngineBase
    {
        /// <summary>
        /// Fills three draw data objects for a grid of iVertexCols × iVertexRows vertices:
        /// ddIntensity with the filled triangles, ddCross with the same grid cut along the other
        /// diagonal, and ddNodes with one marker per vertex. renderingPoints is read as
        /// [column][row], so it must hold at least iVertexCols arrays of at least iVertexRows
        /// points each. When there is no fill, no fast contour zone and no mouse interaction, every
        /// output stays null. Allocation and buffer failures are caught and reported through
        /// intensityGridIsTooBig instead of being thrown.
        /// </summary>
        public override void MakeIntensityDrawData(double xAxisMin, double xAxisMax, bool xAxisReversed, int sweepPageIndex,
            float graphSegmentTop, float graphSegmentHeight,
            int iVertexCols, int iVertexRows,
            out DrawData ddIntensity, out DrawData ddCross, out DrawData ddNodes,
            int iVertexCount, int iTriangleCount, out int vertexStrideSize, bool mouseInteraction,
            RD.IntensitySeriesOptimization optimization, RD.IntensityFillStyle fillStyle,
            RD.ContourLineTypeXY contourLineType,
            RD.SurfaceWireframeType wireframeType,
            bool columnFirst, bool useCrossTriangulating, bool showNodes,
            int toneColor,
            RD.IntensityRenderingPoint[][] renderingPoints,
            ref object vbStaticSurface0, ref object ibStaticSurface0,
            ref object vbStaticSurface1, ref object ibStaticSurface1,
            ref object ibStaticSurfaceCross0, ref object ibStaticSurfaceCross1,
            ref int staticSurfaceDrawDataType,
            ref bool intensityGridIsTooBig)
        {
            // Outputs are cleared first so every path, including the caught failures, leaves them
            // defined; vertexStrideSize changes from -1 only when vertices are stored in a static
            // buffer.
            ddNodes = null;
            ddCross = null;
            ddIntensity = null;
            vertexStrideSize = -1;

            // A grid of n vertex columns has n - 1 cells across; for example 4 × 3 vertices give 3
            // × 2 cells, 12 triangles and 36 indices.
            int iRectanglesPerRow = iVertexCols - 1;
            int iRectanglesPerColumn = iVertexRows - 1;

            // When this check fails, the index arrays stay 32-bit, both triangle lists are
            // expanded further down, and nothing is written to the static buffers.
            bool useGPU = CheckSurfaceSizeForGPU(iVertexCols, iVertexRows);

            // STATIC SURFACE

            bool useStaticBuffer = (optimization == RD.IntensitySeriesOptimization.StaticData || optimization == RD.IntensitySeriesOptimization.DynamicValuesData) && useGPU;
            // Storing to static buffers sets ddIntensity to null, so with mouse interaction the
            // vertices are kept in the returned draw data instead, where IsMouseOverDrawData can
            // read them.
            if (mouseInteraction)
                useStaticBuffer = false;

            // OTHER ROUTINES

            bool fast = contourLineType == RD.ContourLineTypeXY.FastColorZones || contourLineType == RD.ContourLineTypeXY.FastPalettedZones;

            // The mesh is built only when something will draw or test it: a fill, a fast contour
            // zone type, or mouse interaction.
            bool normalRoutine = fillStyle != RD.IntensityFillStyle.None || fast || mouseInteraction;

            if (normalRoutine)
            {
                // The vertex array has one entry per grid vertex; iVertexCount must be at least
                // iVertexCols × iVertexRows for the fill loop below.
                DrawDataDirectX ddd = new DrawDataDirectX(this);
                ddd.TextureVertices = new TransformedColoredTextured[iVertexCount];
                ddd.Type = DrawDataType.TexturedTriangleListPrimitives;

                // With no fill or a toned fill every vertex gets the single toneColor;
                // FromSurfacePoints sets colors per vertex below, and any other fill style leaves
                // them at zero.
                if (fillStyle == RD.IntensityFillStyle.None || fillStyle == RD.IntensityFillStyle.Toned)
                {
                    for (int i = 0; i < iVertexCount; i++)
                    {
                        ddd.TextureVertices[i].Color = toneColor;
                    }
                }

                bool c = (fillStyle == RD.IntensityFillStyle.FromSurfacePoints);
                // Vertices are stored row by row: column i of row j lands at j × iVertexCols + i,
                // so column 2 of row 1 in a 4-column grid is vertex 6. The index loops and the
                // node markers depend on this order.
                int i2 = 0;
                for (int j = 0; j < iVertexRows; j++)
                {
                    for (int i = 0; i < iVertexCols; i++)
                    {
                        ddd.TextureVertices[i2].X = renderingPoints[i][j].X;
                        ddd.TextureVertices[i2].Y = renderingPoints[i][j].Y;
                        ddd.TextureVertices[i2].Rhw = 1;
                        // The data value travels in the Tv texture coordinate, and Rhw = 1 goes
                        // with positions already given in screen coordinates.
                        ddd.TextureVertices[i2].Tv = (float)renderingPoints[i][j].Value;
                        if (c)
                            ddd.TextureVertices[i2].Color = renderingPoints[i][j].Color;
                        i2++;
                    }
                }
                int index = 0;
                // Three indices per triangle; the loops below write six per cell, so
                // iTriangleCount must be at least twice the cell count or the writes run past the
                // array.
                int iIndexCount = iTriangleCount * 3;

                try
                {
                    uint[] vIndices32 = new uint[iIndexCount];
                    uint[] vIndicesCross32 = null;

                    // calculate indices
                    if (iIndexCount > m_iIndexBufferMaxSize && (optimization == RD.IntensitySeriesOptimization.StaticData || optimization == RD.IntensitySeriesOptimization.DynamicValuesData))
                    {
                        // Exceeding the device's index buffer limit only emits a performance
                        // warning; the arrays are still built in full.
                        EmitEngineMessage(MessageSeverity.Warning, EngineMessageType.PerformanceWarning, string.Format("Surface needs index buffer size of {0}. Your GPU supports only index buffer size of {1}.", iIndexCount, m_iIndexBufferMaxSize), "Use smaller surface for better performance.", this, this, DateTime.Now);
                    }
                    // Each cell (row, col) gives two triangles: (row, col), (row, col+1), (row+1,
                    // col) and (row+1, col), (row, col+1), (row+1, col+1). With 3 columns, cell
                    // (0,0) gives 0,1,3 and 3,1,4. With the X axis reversed, the second and third
                    // index of each triangle are swapped, which reverses the winding so it matches
                    // again once the grid is mirrored on screen.
                    if (xAxisReversed)
                    {
                        for (int row = 0; row < iRectanglesPerColumn; row++) // per row
                        {
                            for (int col = 0; col < iRectanglesPerRow; col++) // per column
                            {
                                vIndices32[index] = (uint)(row * iVertexCols + col);
                                vIndices32[index + 3] = (uint)((row + 1) * iVertexCols + col);
                                vIndices32[index + 2] = (uint)(row * iVertexCols + col + 1);
                                vIndices32[index + 1] = (uint)((row + 1) * iVertexCols + col);
                                vIndices32[index + 5] = (uint)(row * iVertexCols + col + 1);
                                vIndices32[index + 4] = (uint)((row + 1) * iVertexCols + col + 1);
                                index += 6;
                            }
                        }
                    }
                    else
                    {
                        for (int row = 0; row < iRectanglesPerColumn; row++) // per row
                        {
                            for (int col = 0; col < iRectanglesPerRow; col++) // per column
                            {
                                vIndices32[index] = (uint)(row * iVertexCols + col);
                                vIndices32[index + 3] = (uint)((row + 1) * iVertexCols + col);
                                vIndices32[index + 1] = (uint)(row * iVertexCols + col + 1);
                                vIndices32[index + 2] = (uint)((row + 1) * iVertexCols + col);
                                vIndices32[index + 4] = (uint)(row * iVertexCols + col + 1);
                                vIndices32[index + 5] = (uint)((row + 1) * iVertexCols + col + 1);
                                index += 6;
                            }
                        }
                    }
                    // index restarts at 0 because the cross list is a separate array of the same
                    // length.
                    index = 0;
                    // The cross list cuts each cell along the diagonal from (row, col) to (row+1,
                    // col+1) instead; with 3 columns, cell (0,0) gives 0,1,4 and 0,4,3. Reversal
                    // again swaps the last two indices of each triangle, giving 0,4,1 and 0,3,4.
                    if (useCrossTriangulating)
                    {
                        vIndicesCross32 = new uint[iIndexCount];
                        for (int row = 0; row < iRectanglesPerColumn; row++) // per row
                        {
                            for (int col = 0; col < iRectanglesPerRow; col++) // per column
                            {
                                vIndicesCross32[index] = (uint)(row * iVertexCols + col);
                                vIndicesCross32[index + 3] = (uint)(row * iVertexCols + col);
                                if (xAxisReversed)
                                {
                                    vIndicesCross32[index + 2] = (uint)(row * iVertexCols + col + 1);
                                    vIndicesCross32[index + 1] = (uint)((row + 1) * iVertexCols + col + 1);
                                    vIndicesCross32[index + 5] = (uint)((row + 1) * iVertexCols + col + 1);
                                    vIndicesCross32[index + 4] = (uint)((row + 1) * iVertexCols + col);
                                }
                                else
                                {
                                    vIndicesCross32[index + 1] = (uint)(row * iVertexCols + col + 1);
                                    vIndicesCross32[index + 2] = (uint)((row + 1) * iVertexCols + col + 1);
                                    vIndicesCross32[index + 4] = (uint)((row + 1) * iVertexCols + col + 1);
                                    vIndicesCross32[index + 5] = (uint)((row + 1) * iVertexCols + col);
                                }
                                index += 6;
                            }
                        }
                    }

                    // Only one index array is filled, matching the device index format. The 16-bit
                    // path requires every index to stay within 0..65535, so a surface too large for
                    // the GPU keeps 32-bit indices; it is expanded below.
                    if (m_indexBufferFormat == IndexBufferFormat.Format32 || !useGPU)
                        ddd.Indices32 = vIndices32;
                    else
                        ddd.Indices16 = ConvertIndices32To16(vIndices32);
                    // The shared grid vertices are saved before conversion because converting
                    // replaces ddd with a new object, while the cross list must be built from the
                    // indexed vertices with its own index array.
                    TransformedColoredTextured[] originalVertices = ddd.TextureVertices;
                    if (!useGPU)
                    {
                        // Only the path without GPU support expands the list; on the GPU path the
                        // shared vertices and their index array are returned as they are.
                        ddd = ConvertIndexedTriangleListToNonIndexedTriangleList(ddd, false) as DrawDataDirectX;
                    }

                    if (useCrossTriangulating)
                    {
                        // The cross data points at the same vertex array as the main grid, so the
                        // two share vertex contents unless one of them is expanded.
                        DrawDataDirectX cddd = new DrawDataDirectX(this);
                        cddd.TextureVertices = originalVertices;
                        cddd.Type = DrawDataType.TexturedTriangleListPrimitives;
                        // Uses the same index width choice as the main list, so both lists always
                        // have matching formats.
                        if (m_indexBufferFormat == IndexBufferFormat.Format32 || !useGPU)
                            cddd.Indices32 = vIndicesCross32;
                        else
                            cddd.Indices16 = ConvertIndices32To16(vIndicesCross32);
                        if (!useGPU)
                        {
                            cddd = ConvertIndexedTriangleListToNonIndexedTriangleList(cddd, false) as DrawDataDirectX;
                        }
                        ddCross = cddd;
                    }
                    // Two static slots exist, chosen by sweepPageIndex: page 0 writes the slot 0
                    // buffers and any other page writes slot 1. Each store call receives the
                    // previous buffer object, and its result replaces that object through the ref
                    // parameter.
                    if (useStaticBuffer) // store static data
                    {
                        if (sweepPageIndex == 0)
                        {
                            vbStaticSurface0 = StoreVertexBufferDataFromVertices(vbStaticSurface0, ddd, false, out vertexStrideSize);
                            ibStaticSurface0 = StoreIndexBufferDataFromIndices(ibStaticSurface0, ddd, false);
                            if (useCrossTriangulating)
                            {
                                ibStaticSurfaceCross0 = StoreIndexBufferDataFromIndices(ibStaticSurfaceCross0, ddCross, false);
                            }
                        }
                        else
                        {
                            vbStaticSurface1 = StoreVertexBufferDataFromVertices(vbStaticSurface1, ddd, false, out vertexStrideSize);
                            ibStaticSurface1 = StoreIndexBufferDataFromIndices(ibStaticSurface1, ddd, false);
                            if (useCrossTriangulating)
                            {
                                ibStaticSurfaceCross1 = StoreIndexBufferDataFromIndices(ibStaticSurfaceCross1, ddCross, false);
                            }
                        }
                        // After storing, ddd is cleared, so on this path ddIntensity comes back
                        // null and drawing relies on the stored buffers.
                        staticSurfaceDrawDataType = 8;
                        ddd = null; // no need to store pseudo indexed triangle list
                    }

                    // Node markers are built whether or not static buffers were used, one per
                    // vertex in the same row-by-row order as the mesh vertices.
                    if (showNodes)
                    {
                        // do the node drawing routine
                        PointFloat[] pointsMarker = new PointFloat[iVertexCount];
                        int[] nodeColors = new int[iVertexCount];
                        int iPointIndex = 0;
                        for (int j = 0; j < iVertexRows; j++)
                        {
                            for (int i = 0; i < iVertexCols; i++)
                            {
                                pointsMarker[iPointIndex].X = renderingPoints[i][j].X;
                                pointsMarker[iPointIndex].Y = renderingPoints[i][j].Y;
                                nodeColors[iPointIndex] = renderingPoints[i][j].Color;
                                iPointIndex++;
                            }
                        }
                        // Each marker takes its color from nodeColors at the same position as its
                        // point in pointsMarker.
                        ddNodes = MakeMultiColorRectListDrawData(pointsMarker, 5f, 5f, 0.0f, 45.0f,
                                RD.Shape.Rectangle, RD.GradientFillPoint.Edge, RD.Direction.Down, RD.ColorRD.White, RD.ColorRD.Black, RD.ColorRD.Gray, RD.ColorRD.Black, nodeColors);
                    }
                    // Reached only when nothing above threw; on the static-buffer path ddd is null
                    // here.
                    ddIntensity = ddd;
                }
                catch (OutOfMemoryException e)
                {
                    // Either failure marks the grid as too big and reports a recoverable error
                    // instead of rethrowing; outputs assigned before the throw, such as ddCross,
                    // keep their values while ddIntensity stays null.
                    intensityGridIsTooBig = true;
                    EmitEngineMessage(MessageSeverity.RecoverableError, EngineMessageType.SharpDXBufferCreationError,
                        SharedExtensions.ToString<EngineMessageType>(EngineMessageType.SharpDXBufferCreationError), "Cannot allocate enough space for an array. The InetsityGridSeries is disabled. It can be caused by 32-bit project preference. " + e.ToString(), this, null, DateTime.Now);
                }
                catch (SharpDX.SharpDXException e)
                {
                    // Handled the same way as running out of memory, for a buffer creation error
                    // raised by SharpDX.
                    intensityGridIsTooBig = true;
                    EmitEngineMessage(MessageSeverity.RecoverableError, EngineMessageType.SharpDXBufferCreationError,
                        SharedExtensions.ToString<EngineMessageType>(EngineMessageType.SharpDXBufferCreationError), "Cannot create SharpDX.Direct3D11.Buffer. The InetsityGridSeries is disabled. It can be caused by 32-bit project preference. " + e.ToString(), this, null, DateTime.Now);
                }
            }
        }


        /// <summary>
        /// Refreshes an intensity grid texture and returns its ID only when the Direct3D texture's
        /// top level is exactly cols wide and rows high. A missing or disposed texture, or a size
        /// mismatch, yields -1 and leaves the IDs stored on the draw data unchanged.
        /// </summary>
        public override void UpdateIntensityGridPixelTexture(DrawData drawData, out int texture, int cols, int rows)
        {
            DrawDataDirectX ddd = drawData as DrawDataDirectX;
            texture = -1;
            if (ddd != null && ddd.Texture != null && !ddd.Texture.IsDisposed)
            {
                // The refresh runs before the size check, so the texture contents are updated even
                // when the method then returns -1.
                ddd.Texture.UpdateFromObject();
                SharpDX.Direct3D9.Texture dx = (ddd.Texture as TextureUV).m_texture;
                if (dx != null && !dx.IsDisposed)
                {
                    SharpDX.Direct3D9.SurfaceDescription desc = dx.GetLevelDescription(0);
                    if (desc.Width == cols && desc.Height == rows)
                    {
                        // The container ID is written to both the texture and the draw data, so
                        // lookups through either one agree.
                        texture = m_TextureUVContainer.GetID(ddd.Texture);
                        ddd.Texture.ID = texture;
                        ddd.TextureID = texture;
                    }
                }
            }
        }

        /// <summary>
        /// Scrolls an indexed 3D surface by one row. Each vertex keeps its X and Z but takes the
        /// height (Y) of the vertex one row further on, row 0's heights are dropped, and the last
        /// row receives new heights. Vertices are read row by row with colCount per row, so the
        /// array needs at least colCount × rowCount entries. Other draw data classes are left
        /// untouched.
        /// </summary>
        public override void InsertRowBackAndScrollToSurfaceGrid3DIndexedDrawData(DrawData drawData, int colCount, int rowCount, int newDataCopyCount, bool suppressLighting, bool oppositeNormals, ref float[] coordsWY)
        {
            DrawData3DDirectX d3ddx = drawData as DrawData3DDirectX;
            if (d3ddx == null)
                return;
            int indexSrc = 0, indexTrg = 0;
            // Rows are copied in increasing order, so each source row is read before anything
            // overwrites it. With 2 columns and 3 rows, vertices 2,3 go to 0,1 and vertices 4,5 go
            // to 2,3.
            for (int row = 1; row < rowCount; row++)
            {
                for (int col = 0; col < colCount; col++)
                {
                    indexSrc = row * colCount + col;
                    indexTrg = (row - 1) * colCount + col;

                    d3ddx.PrimitiveVerticesWithNormals[indexTrg].Position.Y = d3ddx.PrimitiveVerticesWithNormals[indexSrc].Position.Y;
                }
            }
            // Only the first newDataCopyCount columns of the last row take values from coordsWY;
            // the other columns keep the heights the last row had before the shift.
            for (int col = 0; col < newDataCopyCount; col++)
            {
                indexTrg = (rowCount - 1) * colCount + col;
                d3ddx.PrimitiveVerticesWithNormals[indexTrg].Position.Y = coordsWY[col];
            }

            // Normal averaging takes 32-bit indices, so a 16-bit list is widened into a temporary
            // copy and the stored indices stay as they are.
            uint[] vIndices32 = d3ddx.Indices32;
            if (d3ddx.Indices16 != null)
                vIndices32 = ConvertIndices16To32(d3ddx.Indices16);
            if (!suppressLighting)
            {
                // Normals depend on the new heights, so they are recalculated only after all Y
                // values are written; with lighting suppressed they keep their old values.
                CalculateAvgNormalsForIndexedTriangleList(d3ddx.PrimitiveVerticesWithNormals, vIndices32, oppositeNormals);
            }
        }
        /// <summary>
        /// Scrolls a non-indexed 3D surface by one row of cells. Each cell owns six consecutive
        /// vertices (two triangles), and each cell row holds colCount - 1 cells, so cell (row, col)
        /// starts at (row × (colCount - 1) + col) × 6. With 3 columns, cell row 1, column 0 starts
        /// at vertex 12.
        /// </summary>
        public override void InsertRowBackAndScrollToSurfaceGrid3DTriangleDrawData(DrawData drawData, int colCount, int rowCount, int newDataCopyCount, bool suppressLighting, bool oppositeNormals, int cellRow, float[] coordsAtRow, ref float[] coordsWY)
        {
            DrawData3DDirectX d3ddx = drawData as DrawData3DDirectX;
            if (d3ddx == null)
                return;
            int indexSrc = 0, indexTrg = 0;
            // Cell rows 1 through rowCount - 2 move down by one, filling rows 0 through rowCount -
            // 3; the last cell row is not a target and is left for the rewrite below.
            for (int row = 1; row < rowCount - 1; row++)
            {
                for (int col = 0; col < colCount - 1; col++)
                {
                    indexSrc = (row * (colCount - 1) + col) * 6;
                    indexTrg = ((row - 1) * (colCount - 1) + col) * 6;
                    for (int i = 0; i < 6; i++)
                    {
                        d3ddx.PrimitiveVerticesWithNormals[indexTrg + i].Position.Y = d3ddx.PrimitiveVerticesWithNormals[indexSrc + i].Position.Y;
                    }
                }
            }
            // Cell row cellRow is rebuilt from two vertex rows of heights, coordsAtRow and then
            // coordsWY. Vertices 0 to 2 are (coordsAtRow at col, coordsAtRow at col+1, coordsWY at
            // col), and vertices 3 to 5 are (coordsWY at col, coordsAtRow at col+1, coordsWY at
            // col+1), the same corner order as the non-reversed indexed grid. Both arrays need
            // colCount entries, since col + 1 reaches colCount - 1.
            for (int col = 0; col < colCount - 1; col++)
            {
                indexTrg = (cellRow * (colCount - 1) + col) * 6;
                d3ddx.PrimitiveVerticesWithNormals[indexTrg].Position.Y = coordsAtRow[col];
                d3ddx.PrimitiveVerticesWithNormals[indexTrg + 1].Position.Y = coordsAtRow[col + 1];
                d3ddx.PrimitiveVerticesWithNormals[indexTrg + 2].Position.Y = coordsWY[col];
                d3ddx.PrimitiveVerticesWithNormals[indexTrg + 3].Position.Y = coordsWY[col];
                // Vertex 4 copies vertex 1's height, which was just set to coordsAtRow[col + 1].
                d3ddx.PrimitiveVerticesWithNormals[indexTrg + 4].Position.Y = d3ddx.PrimitiveVerticesWithNormals[indexTrg + 1].Position.Y;
                d3ddx.PrimitiveVerticesWithNormals[indexTrg + 5].Position.Y = coordsWY[col + 1];
            }
            if (!suppressLighting)
            {
                // Runs after every height in the list is final; with lighting suppressed the
                // normals are left as they were.
                CalculateNormalsForNonIndexedTriangleList(d3ddx.PrimitiveVerticesWithNormals, oppositeNormals);
            }
        }

        /// <summary>
        /// Narrows each index to 16 bits with a plain cast, which keeps only the low 16 bits in an
        /// unchecked context, so 65536 becomes 0; callers must keep every index at or below 65535.
        /// The result has the same length and order as the input.
        /// </summary>
        internal static ushort[] ConvertIndices32To16(uint[] indices)
        {
            int len = indices.Length;
            ushort[] ret = new ushort[len];
            for (int i = 0; i < len; i++)
            {
                ret[i] = (ushort)indices[i];
            }
            return ret;
        }

        /// <summary>
        /// Maps position i of a textured triangle list to a vertex number: through Indices32 if
        /// set, else through Indices16, else i itself for a non-indexed list. Indices32 wins when
        /// both arrays are set.
        /// </summary>
        private static int GetTexturedVertexIndex(DrawDataDirectX ddd, int i)
        {
            if (ddd.Indices32 != null)
                return (int)ddd.Indices32[i];
            if (ddd.Indices16 != null)
                return ddd.Indices16[i];
            return i;
        }
        /// <summary>
        /// Tests whether (x, y) hits the geometry of 2D draw data. Line types are checked against a
        /// rectangle around each segment, and triangle types with point-in-triangle tests. A NaN x,
        /// a draw data of another class, an unhandled type or too few vertices gives false. Within
        /// a type, only the first vertex array that is non-null and large enough is tested.
        /// </summary>
        public override bool IsMouseOverDrawData(DrawData data, float x, float y)
        {
            if (Single.IsNaN(x))
                return false;
            DrawDataDirectX ddd = data as DrawDataDirectX;
            if (ddd != null)
            {
                switch (ddd.Type)
                {
                    // A line list treats each pair of vertices as a separate segment; with an odd
                    // count the last vertex is ignored, since the loop stops at iPairs × 2.
                    case DrawDataType.LineListPrimitives:
                        if (ddd.PrimitiveVertices != null && ddd.PrimitiveVertices.Length > 1)
                        {
                            Colored2DVertexDirectX[] v = ddd.PrimitiveVertices;
                            int iPairs = v.Length / 2;
                            Vector2 v2Line, v2End, v2Line2MouseLocation;
                            float fRotateRadians;
                            float fWidthHalf = ddd.LineWidth / 2.0f;
                            for (int i = 0; i < iPairs * 2; i += 2)
                            {
                                v2Line.X = v[i].X;
                                v2Line.Y = v[i].Y;
                                v2End.X = v[i + 1].X;
                                v2End.Y = v[i + 1].Y;
                                v2Line2MouseLocation.X = x;
                                v2Line2MouseLocation.Y = y;

                                // The mouse point is shifted so the segment starts at the origin,
                                // then rotated by minus the angle CalcAngleOfLineVectorFloat
                                // returns for the segment; the check below treats the segment as
                                // running along X from 0 to its length.
                                fRotateRadians = CalcAngleOfLineVectorFloat(
                                        v2Line.X, v2Line.Y, v2End.X, v2End.Y);

                                v2End.X = v2End.X - v2Line.X;
                                v2End.Y = v2End.Y - v2Line.Y;

                                /// Check that click is within lines width.
                                v2Line2MouseLocation.X = v2Line2MouseLocation.X - v2Line.X;
                                v2Line2MouseLocation.Y = v2Line2MouseLocation.Y - v2Line.Y;
                                v2Line2MouseLocation = Vector2.TransformCoordinate(
                                        v2Line2MouseLocation,
                                        Matrix.RotationZ(-fRotateRadians));

                                // A hit lies at most one unit past either end and within half the
                                // line width plus one unit on either side. With length 10 and
                                // width 4, the rotated point (5, 2.5) hits since 2.5 ≤ 3, while
                                // (11.5, 0) misses since 11.5 > 11.
                                if (v2Line2MouseLocation.X >= -1 &&
                                    v2Line2MouseLocation.X <= v2End.Length() + 1 &&
                                    v2Line2MouseLocation.Y >= -fWidthHalf - 1 &&
                                    v2Line2MouseLocation.Y <= fWidthHalf + 1)
                                {
                                    return true;
                                }

                            }
                        }
                        else if (ddd.FastPrimitiveVertices != null && ddd.FastPrimitiveVertices.Length > 1)
                        {
                            FastColored2DVertexDirectX[] v = ddd.FastPrimitiveVertices;
                            int iPairs = v.Length / 2;
                            Vector2 v2Line, v2End, v2Line2MouseLocation;
                            float fRotateRadians;
                            float fWidthHalf = ddd.LineWidth / 2.0f;
                            for (int i = 0; i < iPairs * 2; i += 2)
                            {
                                v2Line.X = v[i].X;
                                v2Line.Y = v[i].Y;
                                v2End.X = v[i + 1].X;
                                v2End.Y = v[i + 1].Y;
                                v2Line2MouseLocation.X = x;
                                v2Line2MouseLocation.Y = y;

                                fRotateRadians = CalcAngleOfLineVectorFloat(
                                        v2Line.X, v2Line.Y, v2End.X, v2End.Y);

                                v2End.X = v2End.X - v2Line.X;
                                v2End.Y = v2End.Y - v2Line.Y;

                                /// Check that click is within lines width.
                                v2Line2MouseLocation.X = v2Line2MouseLocation.X - v2Line.X;
                                v2Line2MouseLocation.Y = v2Line2MouseLocation.Y - v2Line.Y;
                                v2Line2MouseLocation = Vector2.TransformCoordinate(
                                        v2Line2MouseLocation,
                                        Matrix.RotationZ(-fRotateRadians));

                                if (v2Line2MouseLocation.X >= -1 &&
                                    v2Line2MouseLocation.X <= v2End.Length() + 1 &&
                                    v2Line2MouseLocation.Y >= -fWidthHalf - 1 &&
                                    v2Line2MouseLocation.Y <= fWidthHalf + 1)
                                {
                                    return true;
                                }

                            }
                        }
                        break;
                    // A line strip joins each vertex to the next, so n vertices give n - 1
                    // segments, each tested with the same rectangle rule.
                    case DrawDataType.LineStripPrimitives:
                        if (ddd.PrimitiveVertices != null && ddd.PrimitiveVertices.Length > 1)
                        {
                            Colored2DVertexDirectX[] v = ddd.PrimitiveVertices;
                            int iLength = v.Length;
                            Vector2 v2Line, v2End, v2Line2MouseLocation;
                            float fRotateRadians;
                            float fWidthHalf = ddd.LineWidth / 2.0f;
                            for (int i = 1; i < iLength; i++)
                            {
                                v2Line.X = v[i - 1].X;
                                v2Line.Y = v[i - 1].Y;
                                v2End.X = v[i].X;
                                v2End.Y = v[i].Y;
                                v2Line2MouseLocation.X = x;
                                v2Line2MouseLocation.Y = y;

                                fRotateRadians = CalcAngleOfLineVectorFloat(
                                        v2Line.X, v2Line.Y, v2End.X, v2End.Y);

                                v2End.X = v2End.X - v2Line.X;
                                v2End.Y = v2End.Y - v2Line.Y;

                                /// Check that click is within lines width.
                                v2Line2MouseLocation.X = v2Line2MouseLocation.X - v2Line.X;
                                v2Line2MouseLocation.Y = v2Line2MouseLocation.Y - v2Line.Y;
                                v2Line2MouseLocation = Vector2.TransformCoordinate(
                                        v2Line2MouseLocation,
                                        Matrix.RotationZ(-fRotateRadians));

                                if (v2Line2MouseLocation.X >= -1 &&
                                    v2Line2MouseLocation.X <= v2End.Length() + 1 &&
                                    v2Line2MouseLocation.Y >= -fWidthHalf - 1 &&
                                    v2Line2MouseLocation.Y <= fWidthHalf + 1)
                                {
                                    return true;
                                }

                            }
                        }
                        else if (ddd.FastPrimitiveVertices != null && ddd.FastPrimitiveVertices.Length > 1)
                        {
                            FastColored2DVertexDirectX[] v = ddd.FastPrimitiveVertices;
                            int iLength = v.Length;
                            Vector2 v2Line, v2End, v2Line2MouseLocation;
                            float fRotateRadians;
                            float fWidthHalf = ddd.LineWidth / 2.0f;
                            for (int i = 1; i < iLength; i++)
                            {
                                v2Line.X = v[i - 1].X;
                                v2Line.Y = v[i - 1].Y;
                                v2End.X = v[i].X;
                                v2End.Y = v[i].Y;
                                v2Line2MouseLocation.X = x;
                                v2Line2MouseLocation.Y = y;

                                fRotateRadians = CalcAngleOfLineVectorFloat(
                                        v2Line.X, v2Line.Y, v2End.X, v2End.Y);

                                v2End.X = v2End.X - v2Line.X;
                                v2End.Y = v2End.Y - v2Line.Y;

                                /// Check that click is within lines width.
                                v2Line2MouseLocation.X = v2Line2MouseLocation.X - v2Line.X;
                                v2Line2MouseLocation.Y = v2Line2MouseLocation.Y - v2Line.Y;
                                v2Line2MouseLocation = Vector2.TransformCoordinate(
                                        v2Line2MouseLocation,
                                        Matrix.RotationZ(-fRotateRadians));

                                if (v2Line2MouseLocation.X >= -1 &&
                                    v2Line2MouseLocation.X <= v2End.Length() + 1 &&
                                    v2Line2MouseLocation.Y >= -fWidthHalf - 1 &&
                                    v2Line2MouseLocation.Y <= fWidthHalf + 1)
                                {
                                    return true;
                                }

                            }
                        }
                        else if (ddd.FastPalettedPrimitiveVertices != null && ddd.FastPalettedPrimitiveVertices.Length > 1)
                        {
                            FastPaletted2DVertexDirectX[] v = ddd.FastPalettedPrimitiveVertices;
                            int iLength = v.Length;
                            Vector2 v2Line, v2End, v2Line2MouseLocation;
                            float fRotateRadians;
                            float fWidthHalf = ddd.LineWidth / 2.0f;
                            for (int i = 1; i < iLength; i++)
                            {
                                v2Line.X = v[i - 1].X;
                                v2Line.Y = v[i - 1].Y;
                                v2End.X = v[i].X;
                                v2End.Y = v[i].Y;
                                v2Line2MouseLocation.X = x;
                                v2Line2MouseLocation.Y = y;

                                fRotateRadians = CalcAngleOfLineVectorFloat(
                                        v2Line.X, v2Line.Y, v2End.X, v2End.Y);

                                v2End.X = v2End.X - v2Line.X;
                                v2End.Y = v2End.Y - v2Line.Y;

                                /// Check that click is within lines width.
                                v2Line2MouseLocation.X = v2Line2MouseLocation.X - v2Line.X;
                                v2Line2MouseLocation.Y = v2Line2MouseLocation.Y - v2Line.Y;
                                v2Line2MouseLocation = Vector2.TransformCoordinate(
                                        v2Line2MouseLocation,
                                        Matrix.RotationZ(-fRotateRadians));

                                if (v2Line2MouseLocation.X >= -1 &&
                                    v2Line2MouseLocation.X <= v2End.Length() + 1 &&
                                    v2Line2MouseLocation.Y >= -fWidthHalf - 1 &&
                                    v2Line2MouseLocation.Y <= fWidthHalf + 1)
                                {
                                    return true;
                                }

                            }
                        }
                        break;
                    // DxLine vertices are raw vectors converted to Vector2 and taken in pairs as
                    // in a line list; an odd last vertex is ignored.
                    case DrawDataType.LinesDxLine:
                        if (ddd.DxLineVertices != null && ddd.DxLineVertices.Length > 1)
                        {
                            SharpDX.Mathematics.Interop.RawVector2[] v = ddd.DxLineVertices;
                            int iPairs = v.Length / 2;
                            Vector2 v2Line, v2End, v2Line2MouseLocation;
                            float fRotateRadians;
                            float fWidthHalf = ddd.LineWidth / 2.0f;
                            for (int i = 0; i < iPairs * 2; i += 2)
                            {
                                v2Line = (Vector2)v[i];
                                v2End = (Vector2)v[i + 1];
                                v2Line2MouseLocation.X = x;
                                v2Line2MouseLocation.Y = y;

                                fRotateRadians = CalcAngleOfLineVectorFloat(
                                        v2Line.X, v2Line.Y, v2End.X, v2End.Y);

                                v2End.X = v2End.X - v2Line.X;
                                v2End.Y = v2End.Y - v2Line.Y;

                                /// Check that click is within lines width.
                                v2Line2MouseLocation.X = v2Line2MouseLocation.X - v2Line.X;
                                v2Line2MouseLocation.Y = v2Line2MouseLocation.Y - v2Line.Y;
                                v2Line2MouseLocation = Vector2.TransformCoordinate(
                                        v2Line2MouseLocation,
                                        Matrix.RotationZ(-fRotateRadians));

                                if (v2Line2MouseLocation.X >= -1 &&
                                    v2Line2MouseLocation.X <= v2End.Length() + 1 &&
                                    v2Line2MouseLocation.Y >= -fWidthHalf - 1 &&
                                    v2Line2MouseLocation.Y <= fWidthHalf + 1)
                                {
                                    return true;
                                }

                            }
                        }
                        break;
                    // Strip form of the DxLine case: n raw vertices give n - 1 joined segments.
                    case DrawDataType.LineStripDxLine:
                        if (ddd.DxLineVertices != null && ddd.DxLineVertices.Length > 1)
                        {
                            SharpDX.Mathematics.Interop.RawVector2[] v = ddd.DxLineVertices;
                            int iLength = v.Length;
                            Vector2 v2Line, v2End, v2Line2MouseLocation;
                            float fRotateRadians;
                            float fWidthHalf = ddd.LineWidth / 2.0f;
                            for (int i = 1; i < iLength; i++)
                            {
                                v2Line = (Vector2)v[i - 1];
                                v2End = (Vector2)v[i];
                                v2Line2MouseLocation.X = x;
                                v2Line2MouseLocation.Y = y;

                                fRotateRadians = CalcAngleOfLineVectorFloat(
                                        v2Line.X, v2Line.Y, v2End.X, v2End.Y);

                                v2End.X = v2End.X - v2Line.X;
                                v2End.Y = v2End.Y - v2Line.Y;

                                /// Check that click is within lines width.
                                v2Line2MouseLocation.X = v2Line2MouseLocation.X - v2Line.X;
                                v2Line2MouseLocation.Y = v2Line2MouseLocation.Y - v2Line.Y;
                                v2Line2MouseLocation = Vector2.TransformCoordinate(
                                        v2Line2MouseLocation,
                                        Matrix.RotationZ(-fRotateRadians));

                                if (v2Line2MouseLocation.X >= -1 &&
                                    v2Line2MouseLocation.X <= v2End.Length() + 1 &&
                                    v2Line2MouseLocation.Y >= -fWidthHalf - 1 &&
                                    v2Line2MouseLocation.Y <= fWidthHalf + 1)
                                {
                                    return true;
                                }

                            }
                        }
                        break;
                    // Plain and fast colored triangle lists test the exact point, with a tolerance
                    // of 1.0 passed to CheckIfPointIsInsideTriangle; each run of three vertices is
                    // one triangle.
                    case DrawDataType.TriangleListPrimitives:
                        if (ddd.PrimitiveVertices != null && ddd.PrimitiveVertices.Length >= 3)
                        {
                            Colored2DVertexDirectX[] c;
                            Vector3 v0, v1, v2, p0, p1, p2, p3, p;
                            v0.Z = 0;
                            v1.Z = 0;
                            v2.Z = 0;
                            p0 = new Vector3(x - 1, y - 1, 0);
                            p1 = new Vector3(x + 1, y - 1, 0);
                            p2 = new Vector3(x + 1, y + 1, 0);
                            p3 = new Vector3(x - 1, y + 1, 0);
                            p = new Vector3(x, y, 0);
                            c = ddd.PrimitiveVertices;
                            int iLength = c.Length;
                            for (int i = 0; i < iLength; i += 3)
                            {
                                v0.X = c[i].X;
                                v0.Y = c[i].Y;
                                v1.X = c[i + 1].X;
                                v1.Y = c[i + 1].Y;
                                v2.X = c[i + 2].X;
                                v2.Y = c[i + 2].Y;
                                if (CheckIfPointIsInsideTriangle(v0, v1, v2, p, 1.0f))
                                    return true;
                            }
                        }
                        else if (ddd.FastPrimitiveVertices != null && ddd.FastPrimitiveVertices.Length >= 3)
                        {
                            FastColored2DVertexDirectX[] c;
                            Vector3 v0, v1, v2, p0, p1, p2, p3, p;
                            v0.Z = 0;
                            v1.Z = 0;
                            v2.Z = 0;
                            p0 = new Vector3(x - 1, y - 1, 0);
                            p1 = new Vector3(x + 1, y - 1, 0);
                            p2 = new Vector3(x + 1, y + 1, 0);
                            p3 = new Vector3(x - 1, y + 1, 0);
                            p = new Vector3(x, y, 0);
                            c = ddd.FastPrimitiveVertices;
                            int iLength = c.Length;
                            for (int i = 0; i < iLength; i += 3)
                            {
                                v0.X = c[i].X;
                                v0.Y = c[i].Y;
                                v1.X = c[i + 1].X;
                                v1.Y = c[i + 1].Y;
                                v2.X = c[i + 2].X;
                                v2.Y = c[i + 2].Y;
                                if (CheckIfPointIsInsideTriangle(v0, v1, v2, p, 1.0f))
                                    return true;
                            }
                        }
                        else if (ddd.FastPalettedPrimitiveVertices != null && ddd.FastPalettedPrimitiveVertices.Length >= 3)
                        {
                            // The paletted list instead tests the four corners of a 2 × 2 box
                            // centred on the point and counts a hit if any corner falls inside the
                            // triangle.
                            FastPaletted2DVertexDirectX[] c;
                            Vector3 v0, v1, v2, p0, p1, p2, p3;
                            v0.Z = 0;
                            v1.Z = 0;
                            v2.Z = 0;
                            p0 = new Vector3(x - 1, y - 1, 0);
                            p1 = new Vector3(x + 1, y - 1, 0);
                            p2 = new Vector3(x + 1, y + 1, 0);
                            p3 = new Vector3(x - 1, y + 1, 0);
                            c = ddd.FastPalettedPrimitiveVertices;
                            int iLength = c.Length;
                            for (int i = 0; i < iLength; i += 3)
                            {
                                v0.X = c[i].X;
                                v0.Y = c[i].Y;
                                v1.X = c[i + 1].X;
                                v1.Y = c[i + 1].Y;
                                v2.X = c[i + 2].X;
                                v2.Y = c[i + 2].Y;
                                if (CheckIfPointIsInsideTriangle(v0, v1, v2, p0) ||
                                    CheckIfPointIsInsideTriangle(v0, v1, v2, p1) ||
                                    CheckIfPointIsInsideTriangle(v0, v1, v2, p2) ||
                                    CheckIfPointIsInsideTriangle(v0, v1, v2, p3))
                                    return true;
                            }
                        }
                        break;
                    case DrawDataType.TexturedTriangleListPrimitives:
                        // After a non-GPU conversion these vertices form a plain triangle list,
                        // which is what this test expects. An indexed grid that still shares
                        // vertices is read through its index list, three indices per triangle.
                        if (ddd.TextureVertices != null && ddd.TextureVertices.Length >= 3)
                        {
                            TransformedColoredTextured[] c;
                            Vector3 v0, v1, v2, p0, p1, p2, p3;
                            v0.Z = 0;
                            v1.Z = 0;
                            v2.Z = 0;
                            p0 = new Vector3(x - 1, y - 1, 0);
                            p1 = new Vector3(x + 1, y - 1, 0);
                            p2 = new Vector3(x + 1, y + 1, 0);
                            p3 = new Vector3(x - 1, y + 1, 0);
                            c = ddd.TextureVertices;
                            // The loop bound is the index count for an indexed grid and the vertex
                            // count otherwise, so i steps through triangles in either layout.
                            int iLength = ddd.Indices32 != null ? ddd.Indices32.Length : (ddd.Indices16 != null ? ddd.Indices16.Length : c.Length);
                            for (int i = 0; i < iLength; i += 3)
                            {
                                int k0 = GetTexturedVertexIndex(ddd, i);
                                int k1 = GetTexturedVertexIndex(ddd, i + 1);
                                int k2 = GetTexturedVertexIndex(ddd, i + 2);
                                v0.X = c[k0].X;
                                v0.Y = c[k0].Y;
                                v1.X = c[k1].X;
                                v1.Y = c[k1].Y;
                                v2.X = c[k2].X;
                                v2.Y = c[k2].Y;
                                if (CheckIfPointIsInsideTriangle(v0, v1, v2, p0) ||
                                    CheckIfPointIsInsideTriangle(v0, v1, v2, p1) ||
                                    CheckIfPointIsInsideTriangle(v0, v1, v2, p2) ||
                                    CheckIfPointIsInsideTriangle(v0, v1, v2, p3))
                                    return true;
                            }
                        }
                        break;
                }
            }
            // Reached when no segment or triangle matched, or when nothing was tested.
            return false;
        }
    }
}

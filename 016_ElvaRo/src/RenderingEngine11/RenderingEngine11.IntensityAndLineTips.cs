/*
 * Builds Direct3D 11 draw data for two kinds of chart geometry: a colored intensity surface
 * triangulated from a grid of rendering points, and polylines with optional tips at each end. The
 * surface path fills one shared vertex array and two-triangles-per-cell index arrays in parallel,
 * one task per column. It then creates dynamic index buffers and, for the static optimization
 * modes, stores vertex and index buffers in caller-owned slots chosen by sweep page before
 * uploading the vertices; allocation or SharpDX failures become a warning and a flag instead of an
 * exception. The tip path builds each tip first, because arrow and caliper tips move the
 * polyline's end points inward, and only then triangulates the shortened line body.
 * MakeLineDrawData reuses the caller's DrawData11 where it can and picks line or triangle topology
 * from width, pattern and joint style.
 */
using System;
using System.Collections.Generic;
using RD = ElvaRo.RenderingDefinitions;
using RE = ElvaRo.RenderingEngine;
using System.IO;
using RE9 = ElvaRo.RenderingEngine;
using ElvaRo.WPF.BindableCharting;
using System.Drawing;
using System.Windows.Media;
using SharpDX.Direct3D11;
using SharpDX.Direct3D;
using SharpDX.D3DCompiler;
using SharpDX.DXGI;
using SharpDX;
using SW = System.Windows;
using System.Windows.Media.Media3D;
using System.Linq;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using MessageSeverity = ElvaRo.WPF.BindableCharting.MessageSeverity;

namespace ElvaRo.RenderingEngine11
{
    /// <summary>
    /// Direct3D 11 rendering engine
    /// </summary>
    partial class RenderingEngine11 : RE.RenderingEngineBase, RD.IDebugRE
    {
        #region IntensityGrid series
        /// <summary>
        /// Creates "IntensityGridSeries" draw data where intensity value and color is interpolated between data points converting 
        /// grid of data into a surface
        /// </summary>
        public override unsafe void MakeIntensityDrawData
            (double xAxisMin, double xAxisMax, bool xAxisReversed, int sweepPageIndex, float graphSegmentTop,
             float graphSegmentHeight, int iVertexCols, int iVertexRows, out RE.DrawData ddIntensity, out RE.DrawData ddCross,
            out RE.DrawData ddNodes, int iVertexCount, int iTriangleCount, out int vertexStrideSize, bool mouseInteraction,
            RD.IntensitySeriesOptimization optimization, RD.IntensityFillStyle fillStyle, RD.ContourLineTypeXY contourLineType,
            RD.SurfaceWireframeType wireframeType, bool columnFirst, bool useCrossTriangulating, bool showNodes, int toneColor,
            RD.IntensityRenderingPoint[][] renderingPoints,
            ref object vbStaticSurface0, ref object ibStaticSurface0, ref object vbStaticSurface1, ref object ibStaticSurface1,
            ref object ibStaticSurfaceCross0, ref object ibStaticSurfaceCross1,
            ref int staticSurfaceDrawDataType, ref bool intensityGridIsTooBig)
        {
            // All three outputs start null, so when nothing is built the caller gets null draw
            // data back.
            ddNodes = null;
            ddCross = null;
            ddIntensity = null;
            // Byte size of one TextureVector2 vertex; it is reported through vertexStrideSize,
            // which StoreVertexBufferDataFromVertices may overwrite later.
            const int VERTEX_BYTE_SIZE = 20;
            vertexStrideSize = VERTEX_BYTE_SIZE;
            // A grid of N vertex columns has N-1 cell columns; for example 4×3 vertices give 3×2
            // cells, 6 cells and 12 triangles.
            int iCellCols = iVertexCols - 1;
            int iCellRows = iVertexRows - 1;
            bool bFillTriangles = true;
            // Static vertex and index buffers are kept only for the StaticData and
            // DynamicValuesData optimization modes.
            bool useIndices = (optimization == RD.IntensitySeriesOptimization.StaticData ||
                                        optimization == RD.IntensitySeriesOptimization.DynamicValuesData) &&
                                        bFillTriangles;
            // Mouse interaction always takes the non-stored path, whatever the optimization mode.
            if (mouseInteraction)
                useIndices = false;
            // The fast zone contour types need the surface mesh even with no fill, which is why
            // they appear in the condition below.
            bool bContourInterpolated = contourLineType == RD.ContourLineTypeXY.FastColorZones ||
                                        contourLineType == RD.ContourLineTypeXY.FastPalettedZones;
            bool bContourPaletted = (contourLineType == RD.ContourLineTypeXY.FastPalettedZones)
                                        || (contourLineType == RD.ContourLineTypeXY.PalettedLine);
            // Without a fill style, a fast zone contour or mouse interaction, nothing is built and
            // every output stays null.
            if ((fillStyle != RD.IntensityFillStyle.None) || bContourInterpolated || mouseInteraction)
            {
                DrawData11 ddIntensity11 = new DrawData11(this);
                // One vertex per grid point; iVertexCount must be at least iVertexCols ×
                // iVertexRows, because the index computed in the loop reaches that product minus
                // one.
                ddIntensity11.TV2 = new TextureVector2[iVertexCount];
                ddIntensity11.PrimitiveTopology = PrimitiveTopology.TriangleList; // TriangleStrip - does not work with mouse intercation
                ddIntensity11.VertexCount = iVertexCount;
                ddIntensity11.VertexStride = VERTEX_BYTE_SIZE;
                ddIntensity11.CurrentVectorSource = DrawData11.VectorSource.TV2;

                // Node arrays exist only when showNodes is set; every later use is guarded by the
                // same flag, so null is never dereferenced.
                RD.PointFloat[] aCenterPoints = showNodes ? new RD.PointFloat[iVertexCount] : null;
                Int32[] aSurfacePointColors = showNodes ? new Int32[iVertexCount] : null;
                TextureVector2[] aTV2 = ddIntensity11.TV2;
                // Three indices per triangle; iTriangleCount must be at least 2 × iCellCols ×
                // iCellRows, since each cell writes six consecutive slots.
                int iAll = iTriangleCount * 3;
                UInt32[] aIndices = new UInt32[iAll];
                // Mirroring the X axis flips the on-screen winding of every triangle, so the index
                // order inside each triangle is reversed to compensate.
                bool bReverseTriangleCoords = xAxisReversed;
                // The cross index array is allocated only when the alternative diagonal is
                // requested.
                UInt32[] aCrossIndices = useCrossTriangulating ? new UInt32[iAll] : null;

                // One task per vertex column: a column writes only its own vertices and the cells
                // whose left edge it is, so no two tasks write the same array slot.
                Parallel.For(0, iVertexCols, (iVertexCol) =>
                {
                    // renderingPoints is indexed column first, renderingPoints[col][row]; pinning
                    // lets p walk one column row by row, so each column needs at least iVertexRows
                    // entries.
                    fixed (RD.IntensityRenderingPoint* pvp = renderingPoints[iVertexCol])
                    {
                        RD.IntensityRenderingPoint* p = pvp;
                        for (int iVertexRow = 0; iVertexRow < iVertexRows; iVertexRow++)
                        {
                            // Output is row-major although input is column-major; with 3 columns,
                            // column 1, row 2 lands at 1 + 2 × 3 = 7.
                            int index = iVertexCol + iVertexRow * iVertexCols;
                            float x = p->X;
                            float y = p->Y;
                            aTV2[index].X = x;
                            aTV2[index].Y = y;
                            // The data value itself travels in the texture coordinate's Y
                            // component; X and Y hold the position.
                            aTV2[index].tex.Y = p->Value;
                            // Toned and None paint every vertex with the single tone color,
                            // FromSurfacePoints copies each point's own color, and any other style
                            // leaves Color at its default.
                            switch (fillStyle)
                            {
                                case RD.IntensityFillStyle.Toned:
                                case RD.IntensityFillStyle.None:
                                    aTV2[index].Color = toneColor;
                                    break;
                                case RD.IntensityFillStyle.FromSurfacePoints:
                                    aTV2[index].Color = p->Color;
                                    break;
                            }
                            // Node positions and colors are gathered here and turned into markers
                            // only after the loop finishes.
                            if (showNodes)
                            {
                                aCenterPoints[index].X = x;
                                aCenterPoints[index].Y = y;
                                aSurfacePointColors[index] = p->Color;
                            }
                            // A vertex owns a cell only if it has neighbors at col+1 and row+1;
                            // vertices in the last column or last row produce no triangles.
                            if ((iVertexCol < iCellCols) && (iVertexRow < iCellRows))
                            {
                                // triangle indices can be generated here
                                int iTriangleIndex = (iVertexCol + iVertexRow * iCellCols) * 6;
                                // The cell's six slots start at (col + row × cellCols) × 6, and
                                // the cell is split along the diagonal from (row, col+1) to
                                // (row+1, col). With 3 vertex columns, the cell at col 1, row 0
                                // starts at slot 6 and gets triangles 1,2,4 and 4,2,5.
                                aIndices[iTriangleIndex] = (UInt32)(iVertexRow * iVertexCols + iVertexCol);
                                aIndices[iTriangleIndex + 3] = (UInt32)((iVertexRow + 1) * iVertexCols + iVertexCol);

                                // Reversed order swaps slots 1↔2 and 4↔5: the same triangles with
                                // opposite winding, so the example cell becomes 1,4,2 and 4,5,2.
                                if (bReverseTriangleCoords)
                                {
                                    aIndices[iTriangleIndex + 2] = (UInt32)(iVertexRow * iVertexCols + iVertexCol + 1);
                                    aIndices[iTriangleIndex + 1] = (UInt32)((iVertexRow + 1) * iVertexCols + iVertexCol);
                                    aIndices[iTriangleIndex + 5] = (UInt32)(iVertexRow * iVertexCols + iVertexCol + 1);
                                    aIndices[iTriangleIndex + 4] = (UInt32)((iVertexRow + 1) * iVertexCols + iVertexCol + 1);
                                }
                                else
                                {
                                    aIndices[iTriangleIndex + 1] = (UInt32)(iVertexRow * iVertexCols + iVertexCol + 1);
                                    aIndices[iTriangleIndex + 2] = (UInt32)((iVertexRow + 1) * iVertexCols + iVertexCol);
                                    aIndices[iTriangleIndex + 4] = (UInt32)(iVertexRow * iVertexCols + iVertexCol + 1);
                                    aIndices[iTriangleIndex + 5] = (UInt32)((iVertexRow + 1) * iVertexCols + iVertexCol + 1);
                                }

                                // Cross triangulation splits the same cell along the other
                                // diagonal, (row, col) to (row+1, col+1); the example cell gives
                                // 1,2,5 and 1,5,4, or 1,5,2 and 1,4,5 when reversed.
                                if (useCrossTriangulating)
                                {
                                    aCrossIndices[iTriangleIndex] = (UInt32)(iVertexRow * iVertexCols + iVertexCol);
                                    aCrossIndices[iTriangleIndex + 3] = (UInt32)(iVertexRow * iVertexCols + iVertexCol);
                                    if (bReverseTriangleCoords)
                                    {
                                        aCrossIndices[iTriangleIndex + 2] = (UInt32)(iVertexRow * iVertexCols + iVertexCol + 1);
                                        aCrossIndices[iTriangleIndex + 1] = (UInt32)((iVertexRow + 1) * iVertexCols + iVertexCol + 1);
                                        aCrossIndices[iTriangleIndex + 5] = (UInt32)((iVertexRow + 1) * iVertexCols + iVertexCol + 1);
                                        aCrossIndices[iTriangleIndex + 4] = (UInt32)((iVertexRow + 1) * iVertexCols + iVertexCol);
                                    }
                                    else
                                    {
                                        aCrossIndices[iTriangleIndex + 1] = (UInt32)(iVertexRow * iVertexCols + iVertexCol + 1);
                                        aCrossIndices[iTriangleIndex + 2] = (UInt32)((iVertexRow + 1) * iVertexCols + iVertexCol + 1);
                                        aCrossIndices[iTriangleIndex + 4] = (UInt32)((iVertexRow + 1) * iVertexCols + iVertexCol + 1);
                                        aCrossIndices[iTriangleIndex + 5] = (UInt32)((iVertexRow + 1) * iVertexCols + iVertexCol);
                                    }
                                }
                            }
                            // Moves to the next row of the pinned column; rows of one column are
                            // contiguous in that array.
                            p++;
                        }
                    }
                });
                // Markers are built only after the parallel loop, when the position and color
                // arrays are complete; each vertex gets one marker in its own point color.
                if (showNodes)
                {
                    ddNodes = MakeMultiColorRectListDrawData
                            (aCenterPoints, 5, 5, 0, 45, RD.Shape.Rectangle, RD.GradientFillPoint.Edge, RD.Direction.Down,
                             RD.ColorRD.White, RD.ColorRD.Black, RD.ColorRD.Gray, RD.ColorRD.Black, aSurfacePointColors);
                }
                // Everything from buffer creation to vertex upload is inside the try; ddNodes is
                // already set at this point and stays set even if a failure follows.
                try
                {

                    if (ddIntensity11.IndexBuffer == null)
                    {
                        // Dynamic, CPU-writable index buffer of 4 bytes per index; 12 triangles
                        // give 36 indices and 144 bytes.
                        ddIntensity11.IndexBuffer = SharpDX.Direct3D11.Buffer.Create(m_device, BindFlags.IndexBuffer, aIndices,
                            sizeof(UInt32) * aIndices.Length, ResourceUsage.Dynamic, CpuAccessFlags.Write);
                    }
                    else
                    {
                        UpdateCpuWritableBuffer(ddIntensity11.IndexBuffer, aIndices);
                    }
                    // The draw data keeps the managed index array and its count, three times
                    // iTriangleCount, alongside the GPU buffer.
                    ddIntensity11.Index = aIndices;
                    ddIntensity11.IndexCount = aIndices.Length;
                    // Captured before any conversion so the cross draw data shares exactly the
                    // same vertex array as the intensity draw data.
                    TextureVector2[] savedTV2 = ddIntensity11.TV2;
                    if (!bFillTriangles)
                    {
                        ddIntensity11 = ConvertIndexedTriangleListToNonIndexedTriangleList(ddIntensity11, false) as DrawData11;
                        ddIntensity11.IndexDataDirty = true;
                    }
                    if (useCrossTriangulating)
                    {
                        // The cross draw data is a second object over the same vertices with its
                        // own index buffer, built from aCrossIndices.
                        DrawData11 ddCross11 = new DrawData11(this);
                        ddCross11.TV2 = savedTV2;
                        ddCross11.PrimitiveTopology = PrimitiveTopology.TriangleList; // TriangleStrip - does not work with mouse intercation
                        if (ddCross11.IndexBuffer == null)
                        {
                            // Same dynamic, CPU-writable layout as the main index buffer, sized
                            // from the cross index count.
                            ddCross11.IndexBuffer = SharpDX.Direct3D11.Buffer.Create(m_device, BindFlags.IndexBuffer, aCrossIndices,
                                sizeof(UInt32) * aCrossIndices.Length, ResourceUsage.Dynamic, CpuAccessFlags.Write);
                        }
                        else
                        {
                            UpdateCpuWritableBuffer(ddCross11.IndexBuffer, aCrossIndices);
                        }
                        if (!bFillTriangles)
                        {
                            ddCross11 = ConvertIndexedTriangleListToNonIndexedTriangleList(ddCross11, false)
                                            as DrawData11;
                            ddCross11.IndexDataDirty = true;
                        }

                        // The cross index count equals the main one, since both arrays hold six
                        // indices per cell.
                        ddCross11.IndexCount = aCrossIndices.Length;
                        ddCross11.VertexStride = VERTEX_BYTE_SIZE;
                        ddCross11.CurrentVectorSource = DrawData11.VectorSource.TV2;
                        ddCross = ddCross11;
                    }
                    // Stored buffers for sweep page 0 and for every other page go to separate ref
                    // slots, so the two pages never dispose each other's buffers.
                    if (useIndices)
                    {
                        if (sweepPageIndex == 0)
                        {
                            // Buffers left in the slot by the previous call are disposed before
                            // new ones are stored, so each slot holds at most one set at a time.
                            if (vbStaticSurface0 is IDisposable)
                                (vbStaticSurface0 as IDisposable).Dispose();
                            if (ibStaticSurface0 is IDisposable)
                                (ibStaticSurface0 as IDisposable).Dispose();
                            vbStaticSurface0 = StoreVertexBufferDataFromVertices(vbStaticSurface0, ddIntensity11, false,
                                    out vertexStrideSize);
                            vbStaticSurface0 = null; // it seems we cannot dispose here without causing problems after switching tabs                            
                            ibStaticSurface0 = StoreIndexBufferDataFromIndices(ibStaticSurface0, ddIntensity11, false);
                            ibStaticSurface0 = null; // it seems we cannot dispose here without causing problems after switching tabs                            
                            if (useCrossTriangulating)
                            {
                                // Unlike the vertex and index slots, the cross index buffer stays
                                // in its ref slot for the caller.
                                ibStaticSurfaceCross0 = StoreIndexBufferDataFromIndices(ibStaticSurfaceCross0, ddCross, false);
                            }
                        }
                        else
                        {
                            if (vbStaticSurface1 is IDisposable)
                                (vbStaticSurface1 as IDisposable).Dispose();
                            if (ibStaticSurface1 is IDisposable)
                                (ibStaticSurface1 as IDisposable).Dispose();
                            vbStaticSurface1 = StoreVertexBufferDataFromVertices(vbStaticSurface1, ddIntensity11, false,
                                                            out vertexStrideSize);
                            vbStaticSurface1 = null; // it seems we cannot dispose here without causing problems after switching tabs
                            ibStaticSurface1 = StoreIndexBufferDataFromIndices(ibStaticSurface1, ddIntensity11, false);
                            ibStaticSurface1 = null; // it seems we cannot dispose here without causing problems after switching tabs                                                        
                            if (useCrossTriangulating)
                            {
                                ibStaticSurfaceCross1 = StoreIndexBufferDataFromIndices(ibStaticSurfaceCross1, ddCross,
                                                        false);
                            }
                        }
                        // Reports the static-surface draw data type back to the caller through the
                        // ref parameter; the value is fixed on this path.
                        staticSurfaceDrawDataType = 4;
                        ddIntensity11.PureBuffers = true; // keeps re9 from disposing RawPositions array because they not pure managed
                    }
                    else
                    {
                        // On the non-stored path the draw data's buffers are not marked as pure.
                        ddIntensity11.PureBuffers = false;
                    }

                    // Uploads the TV2 vertices on both paths; the draw data is passed by ref, so
                    // the call may hand back a different object.
                    UpdateVertexBuffer(ref ddIntensity11, false);

                    // ddIntensity is assigned only after every step has succeeded; a failure above
                    // leaves it null, while ddCross and ddNodes may already be set.
                    ddIntensity = ddIntensity11;
                }
                catch (OutOfMemoryException ex)
                {
                    // An allocation failure is not rethrown; the flag tells the caller the grid
                    // was too big, and a warning carries the exception text.
                    intensityGridIsTooBig = true;
                    EmitEngineMessage(MessageSeverity.Warning, EngineMessageType.SharpDXBufferCreationError, SharedExtensions.ToString(EngineMessageType.SharpDXBufferCreationError), "Cannot allocate enough space for an array. The InetsityGridSeries is disabled. " +
                        "It can be caused by 32-bit project preference. " + ex.ToString(), this, null, DateTime.Now);
                }
                catch (SharpDX.SharpDXException ex)
                {
                    // SharpDX buffer errors are handled the same way: set the flag, emit a warning
                    // and return without intensity draw data.
                    intensityGridIsTooBig = true;
                    EmitEngineMessage(MessageSeverity.Warning, EngineMessageType.SharpDXBufferCreationError, SharedExtensions.ToString(EngineMessageType.SharpDXBufferCreationError), 
                        "Cannot create SharpDX.Direct3D11.Buffer. The InetsityGridSeries is disabled. It can be caused by 32-bit project preference. " +
                        ex.ToString(), this, null, DateTime.Now);
                    
                }
                return;
            }
        }

        /// <summary>
        /// Pixel textures are not created by this engine; returns null.
        /// </summary>
        public override RE.TextureUVBase MakeIntensityPixelTexture(int sweepPageIndex, int iCols, int iRows, RD.IntensityFillStyle fillStyle, bool columnFirst, int toneColor, ref int[][] fastColorsData, ref int[,] colorData, ref float fPixelMapMinValue, ref float fPixelMapMaxValue, out RE.TextureUVBase preserveTexture)
        {
            // Both the returned texture and preserveTexture are null; none of the ref arrays or
            // min/max values are touched.
            preserveTexture = null;
            return null;            
        }
        #endregion IntensityGrid series

        #region Primitive DrawData11
        //**********************************************************************************************
        /// <summary>
        /// Creates line with arrow tips DD.
        /// </summary>
        public override void MakeLineAndArrowTips(RD.PointFloat[] coords, float width,
                            RD.LinePattern linePattern, int patternScale,
                            RD.LineAntialias aa, RD.LineJointMitering lineJointMitering, int lineColor,
                            RD.ArrowStyle beginArrowTip, RD.ArrowStyle endArrowTip, float endArrowAspectRatio,
                            ref RE.DrawData ddLineDrawData, ref RE.DrawData ddBeginArrowTip, ref RE.DrawData ddEndArrowTip)
        {
            // With fewer than two points there is no direction for a tip, so the method returns
            // and leaves every ref draw data as it was.
            if (coords == null || coords.Length < 2)
                return;
            int iNumberOfCoords = coords.Length;
            // Line end points default to the first and last coordinates; arrow and caliper tips
            // replace them with the base of the tip, so the line body stops there instead of
            // running under the tip.
            RD.PointFloat beginLineJointPoint = coords[0];
            RD.PointFloat endLineJointPoint = coords[iNumberOfCoords - 1];
            int cOpColor = lineColor;

            //
            // Begin Arrow
            //
            if (beginArrowTip == RD.ArrowStyle.Arrow || beginArrowTip == RD.ArrowStyle.Caliper)
            {
                // The arrow is an equilateral triangle with side 3 × width, and its height is
                // sqrt(e² − (e/2)²) = e·√3/2; width 2 gives edge 6 and height √27 ≈ 5.196.
                float fArrowEsge = width * 3;
                float fArrowHeight = (float)Math.Sqrt(fArrowEsge * fArrowEsge - fArrowEsge / 2 * fArrowEsge / 2);
                RD.PointFloat newPoint;
                // The base point lies fArrowHeight from the first point toward the second; if
                // SolvePointBetweenPoints fails, no tip is built and the line start stays at
                // coords[0].
                if (SolvePointBetweenPoints(coords[0], coords[1], fArrowHeight, out newPoint))
                {
                    beginLineJointPoint = newPoint;
                    DrawData11 dd = null;
                    // An existing DrawData11 is reused; for a plain arrow any longer array is cut
                    // back to the 3 tip vertices so vertices left over from a previous caliper are
                    // dropped, and the data is flagged dirty because its coordinates are rewritten
                    // below.
                    if (ddBeginArrowTip is DrawData11)
                    {
                        dd = ddBeginArrowTip as DrawData11;
                        if (beginArrowTip != RD.ArrowStyle.Caliper) // caliper is 3 (standard) + 6 vertices
                        {
                            if (dd.V2CI.Length > 3)
                                dd.V2CI = new Vector2ColorInt[3];
                        }                        
                        dd.MarkVertexDataDirty();
                    }
                    else
                    {
                        // not disposing this generates warning in Force.Code
                        if (ddBeginArrowTip != null)
                        {
                            // Draw data of another type is disposed before it is replaced, and a
                            // recoverable-error message is emitted about it.
                            ddBeginArrowTip.Dispose();
                            EmitEngineMessage(MessageSeverity.RecoverableError, EngineMessageType.Unknown, "memory leak, Using RE9 DD and losing reference without dispose",
                                "DD has been disposed now.", this, m_renderTarget, DateTime.Now);
                        }
                        dd = new DrawData11(this);
                        dd.V2CI = new Vector2ColorInt[3];
                        dd.PrimitiveTopology = PrimitiveTopology.TriangleList;
                        dd.VertexCount = dd.V2CI.Length;
                        // 12 bytes per Vector2ColorInt vertex, matching its X, Y and Color fields.
                        dd.VertexStride = 12;
                        dd.CurrentVectorSource = DrawData11.VectorSource.V2CI;
                        ddBeginArrowTip = dd;
                    }
                    // Vertex 0 is the arrow point, placed exactly on the first coordinate.
                    dd.V2CI[0].X = coords[0].X;
                    dd.V2CI[0].Y = coords[0].Y;
                    dd.V2CI[0].Color = cOpColor;
                    // The angle from the first point toward the second drives the matrix below:
                    // rotating by fAngle minus cfPI_Per2 turns local +Y onto that direction, and
                    // the translation moves the local origin to the arrow point, so the base
                    // corners (±edge/2, height) land height units along the line on either side of
                    // it.
                    float fAngle = CalcAngleOfLineVectorFloat(coords[0].X, coords[0].Y, coords[1].X, coords[1].Y);

                    // calculation extra arrow coordinates
                    SharpDX.Matrix m = SharpDX.Matrix.RotationZ(fAngle - cfPI_Per2) * SharpDX.Matrix.Translation(dd.V2CI[0].X, dd.V2CI[0].Y, 0);
                    // Right base corner in local coordinates, before rotation and translation.
                    Vector2 v = new Vector2();
                    v.X = fArrowEsge / 2;
                    v.Y = fArrowHeight;
                    v = Vector2.TransformCoordinate(v, m);
                    dd.V2CI[1].X = v.X;
                    dd.V2CI[1].Y = v.Y;
                    dd.V2CI[1].Color = cOpColor;
                    // Left base corner, the mirror of the right one across local Y.
                    Vector2 v2 = new Vector2();
                    v2.X = -fArrowEsge / 2;
                    v2.Y = fArrowHeight;
                    v2 = Vector2.TransformCoordinate(v2, m);
                    dd.V2CI[2].X = v2.X;
                    dd.V2CI[2].Y = v2.Y;
                    dd.V2CI[2].Color = cOpColor;

                    // A caliper adds a bar of thickness 1 and length equal to the arrow edge
                    // across the line at the tip. On a first call the fresh array has 3 vertices,
                    // so length minus 3 is −3, never equal to the bar's vertex count, and the
                    // combine path builds a new draw data; on later calls a reused array of
                    // matching length gets the bar copied in place.
                    if(beginArrowTip == RD.ArrowStyle.Caliper)
                    {
                        RE.DrawData caliper = null;
                        MakeRectangle(new RD.PointFloat(0.5f, 0.5f), coords[0], 1,
                            fArrowEsge, (float)RadiansAsDegrees(-fAngle), RD.ColorRD.FromArgb(lineColor), RD.ColorRD.FromArgb(lineColor), ref caliper);
                        var ddCaliper = caliper as DrawData11;
                        if (ddCaliper != null && dd.V2CI != null)
                        {
                            if (dd.V2CI.Length - 3 == ddCaliper.V2CI.Length)
                            {
                                // Append caliper color+vertex data to existing array, no allocation needed
                                System.Array.Copy(ddCaliper.V2CI, 0, dd.V2CI, 3, ddCaliper.V2CI.Length);
                            }
                            else
                            {
                                // Create new DrawData
                                ddBeginArrowTip = CombineDrawData(new List<RE.DrawData>() { dd, caliper }, false, true);
                            }                            
                        }                        
                        // The temporary bar is disposed once its vertices have been copied or
                        // combined.
                        RE.DrawData.Dispose(caliper);
                    }
                    // Uploads dd's vertices; dd is passed by ref, so the call may replace the
                    // local reference.
                    UpdateVertexBuffer(ref dd, false);
                }
            }
            else if (beginArrowTip == RD.ArrowStyle.Circle)
            {
                // Circle tip: a solid circle of size 3 × width centered on the first point; the
                // line start is not moved, so the line runs to the circle's center.
                float fArrowEdge = width * 3;
                
                RD.PointShapeData psd = new RD.PointShapeData(RD.Shape.Circle, fArrowEdge, fArrowEdge, lineColor, lineColor, lineColor, lineColor, 0, 0, 1);
                psd.gradientDirection = RD.Direction.None;
                psd.gradientFillPoint = RD.GradientFillPoint.Solid;
                MakeShapeListDrawData(ref ddBeginArrowTip, new RD.PointFloat[] { coords[0] }, psd, true, false, null, PointColoringTarget.Off);
            }
            else if (beginArrowTip == RD.ArrowStyle.Square)
            {
                // Square tip: a solid square of size 3 × width centered on the first point, with
                // the line start unchanged.
                float fArrowEdge = width * 3;

                RD.PointShapeData psd = new RD.PointShapeData(RD.Shape.Rectangle, fArrowEdge, fArrowEdge, lineColor, lineColor, lineColor, lineColor, 0, 0, 1);
                psd.gradientDirection = RD.Direction.None;
                psd.gradientFillPoint = RD.GradientFillPoint.Solid;
                MakeShapeListDrawData(ref ddBeginArrowTip, new RD.PointFloat[] { coords[0] }, psd, true, false, null, PointColoringTarget.Off);
            }
            //
            // End Arrow
            //
            if (endArrowTip == RD.ArrowStyle.Arrow || endArrowTip == RD.ArrowStyle.Caliper)
            {                
                // The end arrow uses the same geometry scaled by endArrowAspectRatio, height
                // multiplied and edge divided; width 2 with ratio 2 turns edge 6 into 3 and height
                // ≈ 5.196 into ≈ 10.39. The begin tip ignores the ratio.
                float fArrowEsge = width * 3;
                float fArrowHeight = (float)Math.Sqrt(fArrowEsge * fArrowEsge - fArrowEsge / 2 * fArrowEsge / 2);
                fArrowHeight *= endArrowAspectRatio;
                fArrowEsge /= endArrowAspectRatio;

                RD.PointFloat newPoint;
                // Measured from the last point back toward the second-to-last, so the base point
                // lies inside the line.
                if (SolvePointBetweenPoints(coords[iNumberOfCoords - 1], coords[iNumberOfCoords - 2], fArrowHeight, out newPoint))
                {
                    endLineJointPoint = newPoint;
                    DrawData11 dd = null;
                    // Same reuse rule as the begin tip: a plain arrow is cut back to 3 vertices
                    // and the draw data is flagged dirty.
                    if (ddEndArrowTip is DrawData11)
                    {
                        dd = ddEndArrowTip as DrawData11;
                        if (endArrowTip != RD.ArrowStyle.Caliper)
                        {
                             if (dd.V2CI.Length > 3)
                                dd.V2CI = new Vector2ColorInt[3];
                        }
                        dd.MarkVertexDataDirty();
                    }
                    else
                    {
                        // A new end tip gets 3 vertices, a triangle list and the 12-byte
                        // Vector2ColorInt stride, like the begin tip.
                        dd = new DrawData11(this);
                        dd.V2CI = new Vector2ColorInt[3];
                        ddEndArrowTip = dd;
                        dd.VertexCount = dd.V2CI.Length;
                        dd.VertexStride = 12;
                        dd.PrimitiveTopology = PrimitiveTopology.TriangleList;
                        dd.CurrentVectorSource = DrawData11.VectorSource.V2CI;
                    }
                    // The arrow point sits on the last coordinate; the angle below runs from it
                    // toward the previous point, so the base lies back along the line and the
                    // arrow points outward.
                    dd.V2CI[0].X = coords[iNumberOfCoords - 1].X;
                    dd.V2CI[0].Y = coords[iNumberOfCoords - 1].Y;
                    dd.V2CI[0].Color = cOpColor;

                    // calculation extra arrow coordinates
                    float fAngle = CalcAngleOfLineVectorFloat(coords[iNumberOfCoords - 1].X, coords[iNumberOfCoords - 1].Y,
                                                                coords[iNumberOfCoords - 2].X, coords[iNumberOfCoords - 2].Y);
                    SharpDX.Matrix m = SharpDX.Matrix.RotationZ(fAngle - cfPI_Per2) * SharpDX.Matrix.Translation(dd.V2CI[0].X, dd.V2CI[0].Y, 0);
                    Vector2 v = new Vector2();
                    v.X = fArrowEsge / 2;
                    v.Y = fArrowHeight;
                    v = Vector2.TransformCoordinate(v, m);
                    dd.V2CI[1].X = v.X;
                    dd.V2CI[1].Y = v.Y;
                    dd.V2CI[1].Color = cOpColor;
                    Vector2 v2 = new Vector2();
                    v2.X = -fArrowEsge / 2;
                    v2.Y = fArrowHeight;
                    v2 = Vector2.TransformCoordinate(v2, m);
                    dd.V2CI[2].X = v2.X;
                    dd.V2CI[2].Y = v2.Y;
                    dd.V2CI[2].Color = cOpColor;

                    // The end caliper takes the same in-place-or-combine route as the begin
                    // caliper, using the scaled edge as bar length.
                    if (endArrowTip == RD.ArrowStyle.Caliper)
                    {
                        RE.DrawData caliperDD = null;
                        MakeRectangle(new RD.PointFloat(0.5f, 0.5f), coords[iNumberOfCoords - 1], 1,
                            fArrowEsge, (float)RadiansAsDegrees(-fAngle), RD.ColorRD.FromArgb(lineColor), RD.ColorRD.FromArgb(lineColor), ref caliperDD);
                        var ddCaliper = caliperDD as DrawData11;
                        if (ddCaliper != null && dd.V2CI != null)
                        {
                            if (dd.V2CI.Length - 3 == ddCaliper.V2CI.Length)
                            {
                                // Append caliper color+vertex data to existing array, no allocation needed
                                System.Array.Copy(ddCaliper.V2CI, 0, dd.V2CI, 3, ddCaliper.V2CI.Length);
                            }
                            else
                            {
                                // Create new DrawData
                                ddEndArrowTip = CombineDrawData(new List<RE.DrawData>() { dd, caliperDD }, false, true);
                            }                            
                        }                        
                        // The temporary end bar is disposed once its vertices have been used.
                        RE.DrawData.Dispose(caliperDD);
                    }

                    UpdateVertexBuffer(ref dd, false);
                }
            }
            else if (endArrowTip == RD.ArrowStyle.Circle)
            {
                // Circle end tip scaled by the aspect ratio; width 2 with ratio 1.5 gives size 9.
                float fArrowEdge = width * 3 * endArrowAspectRatio;

                RD.PointShapeData psd = new RD.PointShapeData(RD.Shape.Circle, fArrowEdge, fArrowEdge, lineColor, lineColor, lineColor, lineColor, 0, 0, 1);
                psd.gradientDirection = RD.Direction.None;
                psd.gradientFillPoint = RD.GradientFillPoint.Solid;
                MakeShapeListDrawData(ref ddEndArrowTip, new RD.PointFloat[] { coords[iNumberOfCoords - 1] }, psd, true, false, null, PointColoringTarget.Off);
            }
            else if (endArrowTip == RD.ArrowStyle.Square)
            {
                // Square end tip, also scaled by the aspect ratio.
                float fArrowEdge = width * 3 * endArrowAspectRatio;

                // The initializer sets the same colors, solid fill and body thickness as the begin
                // square, only in named form.
                RD.PointShapeData psd = new RD.PointShapeData(RD.Shape.Rectangle, fArrowEdge, fArrowEdge)
                {
                    color1 = lineColor,
                    color2 = lineColor,
                    color3 = lineColor,
                    colorBorder = lineColor,
                    gradientDirection = RD.Direction.None,
                    gradientFillPoint = RD.GradientFillPoint.Solid,
                    bodyThickness = 1,
                };
                MakeShapeListDrawData(ref ddEndArrowTip, new RD.PointFloat[] { coords[iNumberOfCoords - 1] }, psd, true, false, null, PointColoringTarget.Off);
            }
            //
            // Line body
            //
            RD.PointFloat[] newCoords = new RD.PointFloat[iNumberOfCoords];
            // The copy keeps the caller's coords array unchanged while its end points are
            // replaced.
            Array.Copy(coords, 0, newCoords, 0, iNumberOfCoords);
            newCoords[0] = beginLineJointPoint;
            newCoords[iNumberOfCoords - 1] = endLineJointPoint;
            // The line body is triangulated from the shortened points as one connected polyline,
            // with no end joint and no forced begin joint.
            MakeLineDrawData(RD.LineDrawDataType.Undefined, ref ddLineDrawData, newCoords,
                                    false, width, linePattern,
                                    patternScale, aa, lineColor, lineJointMitering, false, false);
        }

        /// <summary>
        /// Triangulates line.
        /// </summary>
        public override RD.LineDrawDataType MakeLineDrawData(RD.LineDrawDataType preferredDDType, ref RE.DrawData drawData, RD.PointFloat[] points, bool separateLines, float width, RD.LinePattern linePattern, int patternScale, RD.LineAntialias aa, int lineColor, RD.LineJointMitering lineJointMitering, bool allowEndJoint, bool forceBeginJoint, int[] colors)
        {
            // Without per-point colors, the single-color overload does all the work.
            if (colors == null)
                return MakeLineDrawData(preferredDDType, ref drawData, points, separateLines, width, linePattern,
                                        patternScale, aa, lineColor, lineJointMitering, allowEndJoint, forceBeginJoint);
            // The returned type comes from the width and pattern as passed in, before
            // preferredDDType may change them.
            RD.LineDrawDataType output = GetLineDDType(width, linePattern, separateLines);
            // A missing points array, or one whose length differs from colors, drops any existing
            // draw data and returns the type with drawData set to null.
            if (points == null || points.Length != colors.Length)
            {
                RE11_Extensions.DisposeNullSafe(drawData);
                drawData = null;
                return output;
            }
            // A DrawData11 is reused and re-pointed at this engine; anything else is disposed
            // after its DrawData11 replacement has been created.
            DrawData11 dd = drawData as DrawData11;
            if (dd == null)
            {
                dd = new DrawData11(this);
                RE11_Extensions.DisposeNullSafe(drawData);
                drawData = dd;
            }
            else
                dd.m_re = this;
            // This path builds only non-indexed Vector2ColorInt vertices, so index and TV2 data
            // left from earlier use are cleared.
            dd.Index = null;
            dd.TV2 = null;
            // preferredDDType may overwrite width and pattern before the path below is chosen.
            UpdateWidthAndLinePatternFromDDType(preferredDDType, ref width, ref linePattern);
            // Exactly 1-pixel solid lines need no triangulation: one vertex per point with its own
            // color, paired 0–1, 2–3 and so on as a LineList when separateLines is set, or chained
            // as a LineStrip otherwise.
            if (width == 1 && linePattern == RD.LinePattern.Solid)
            {
                int iPoints = points.Length;
                Vector2ColorInt[] aPrimitiveVertices = new Vector2ColorInt[iPoints];
                // Each index is written by exactly one iteration, so the parallel copy needs no
                // locking.
                Parallel.For(0, iPoints, SM.DefaultParallelOptions, i =>
                {
                    aPrimitiveVertices[i].X = points[i].X;
                    aPrimitiveVertices[i].Y = points[i].Y;
                    aPrimitiveVertices[i].Color = colors[i];
                });
                dd.V2CI = aPrimitiveVertices;
                dd.PrimitiveTopology = separateLines ? PrimitiveTopology.LineList : PrimitiveTopology.LineStrip;
            }
            else
            {
                // A triangle strip is the default for thick lines; the thin branch below overrides
                // it with a line list.
                dd.PrimitiveTopology = PrimitiveTopology.TriangleStrip;
                //
                // Triangulate
                //
                Vector2ColorInt[] aBeginJointTriangles = null;
                Vector2ColorInt[] aMainTriangles = null;
                // Reaching here with width ≤ 1 means thinner than 1 pixel, or 1 pixel with a
                // pattern; the thin solid triangulation gets only colors[0], so per-point colors
                // do not vary it.
                if (width <= 1)
                {
                    if (linePattern == RD.LinePattern.Solid)
                        aMainTriangles = TriangulatePolyLineThin(points, width, linePattern, patternScale, aa, lineJointMitering, colors[0]);
                    else
                        aMainTriangles = TriangulatePolyLinePatterned(points, separateLines, width, linePattern, patternScale, aa, 
                                                                            -1, colors);
                    dd.PrimitiveTopology = PrimitiveTopology.LineList;
                }
                else if (lineJointMitering == RD.LineJointMitering.Rounded)
                {
                    // Rounded joints on a solid line keep the per-point colors, together with the
                    // joint flags.
                    if (linePattern == RD.LinePattern.Solid)
                    {
                        aMainTriangles = TriangulatePolyLineRounded(points, separateLines, width, linePattern,
                                                                        patternScale, aa, lineColor, lineJointMitering,
                                                                        allowEndJoint, forceBeginJoint, colors);
                    }
                    else
                    {
                        aMainTriangles = TriangulatePolyLinePatterned(points, separateLines, width, linePattern, 
                                                                            patternScale, aa, -1, colors);
                    }
                }
                else
                {
                    // Other joint styles: separated segments use the colored mitered
                    // triangulation, a connected solid line uses lineColor only, and patterned
                    // lines get the per-point colors.
                    if (separateLines)
                    {
                        aMainTriangles = TriangulatePolyLineMiteredColored(points, false, width, lineColor, colors);
                    }
                    else if (linePattern == RD.LinePattern.Solid)
                    {
                        aMainTriangles = TriangulatePolyLineMitered(points, separateLines, width, lineColor);
                    }
                    else
                    {
                        aMainTriangles = TriangulatePolyLinePatterned(points, separateLines, width, linePattern, 
                                                                        patternScale, aa, -1, colors);
                    }
                }
                if (aBeginJointTriangles != null)
                {
                    dd.V2CI = new Vector2ColorInt[aBeginJointTriangles.Length + aMainTriangles.Length];
                    aBeginJointTriangles.CopyTo(dd.V2CI, 0);
                    aMainTriangles.CopyTo(dd.V2CI, aBeginJointTriangles.Length);
                }
                else
                    dd.V2CI = aMainTriangles;
            }
            // Joint styles other than rounded are triangulated as mitered, so V2CI is set here.
            dd.VertexCount = dd.V2CI.Length;
            // 12 bytes per Vector2ColorInt vertex.
            dd.VertexStride = 12;
            dd.CurrentVectorSource = DrawData11.VectorSource.V2CI;
            // The vertex data is only flagged dirty here; unlike the tip path, this method makes
            // no UpdateVertexBuffer call.
            dd.MarkVertexDataDirty();
            return output;
        }
        #endregion
    }
}

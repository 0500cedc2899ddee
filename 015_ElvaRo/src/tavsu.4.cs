/*
 * Turns chart grid data into Direct3D9 triangle meshes, updates their vertices in place, and
 * rebuilds or tears down the device surfaces behind them. rbrch fills a surface between grids of
 * upper and lower points and can build a line wireframe from its cell edges, and rbhpz later
 * shifts that surface's heights one column left and writes new values into the last column. rbrcj
 * writes grid values straight into a locked vertex buffer, and rbrcv copies meshes with their
 * vertex colors set to white. The surface helpers rebuild render targets and depth-stencils sized
 * to the back buffer. rbest and rbesw release buffers, declarations, effects, sprites and finally
 * the device, while the buffer lists rbenc and rbend are changed only under their locks rbepl and
 * rbepk.
 */
using SharpDX;
using SharpDX.Direct3D9;
using SharpDX.Mathematics.Interop;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

internal partial class tavsu : RenderingEngineBase {
    /// <summary>
    /// Walks the grid row by row and, for each of columnCount cells, joins point column with
    /// column+1. dataPoints, lowerPoints and upperPoints must therefore reach index columnCount in
    /// their first dimension and rowCount-1 in their second. mesh and secondaryMesh end up as the
    /// same tavsq, and wireframeMesh is replaced only when createWireframe is set.
    /// </summary>
    public override void rbrch(ref tawbn mesh, ref tawbn secondaryMesh, ref tawbn wireframeMesh, jjbmd fillColorMode, tavwj wireframeColorMode, bool createWireframe, bool useDataColors, int wireframeColor, float lineWidth, tavvz linePattern, int patternFactor, Vector3 offset, tavwb lineStyle, int columnCount, int rowCount, ref Vector3[][] upperPoints, ref Vector3[][] lowerPoints, ref PointDouble3DColored[,] dataPoints, double baseLevel, ColorRD fillColor, bool normalsFlag, bool skipNormals, ref object meshCache, ref object wireframeCache, ref tavvy meshType) {
        // Sized for the columnCount cells per row that the loop below writes. For example,
        // columnCount 4 gives 24 slots per row.
        int verticesPerRow = columnCount * 6;
        int vertexCount = rowCount * verticesPerRow;
        // The new surface is tagged tavvy.rbelq and gets vertexCount slots, which the loop fills
        // exactly once each, six per cell.
        tavsq surface = new tavsq(this);
        surface.rbekj = tavvy.rbelq;
        surface.rbekk = new tavth[vertexCount];
        mesh = surface;
        // secondaryMesh receives the same object, not a copy, so changes made through either
        // reference show in both.
        secondaryMesh = mesh;
        int index = 0;
        PointDouble3DColored currentPoint, nextPoint;
        PointDouble3DColored currentBase = default(PointDouble3DColored), nextBase = default(PointDouble3DColored);
        Vector3 currentUpper; currentUpper = default(Vector3);
        Vector3 nextUpper; nextUpper = default(Vector3);
        Vector3 currentLower; currentLower = default(Vector3);
        Vector3 nextLower; nextLower = default(Vector3);
        // Packed once here and used for every vertex when the fill mode isn't jjbmd.rbgrq.
        int uniformColor = fillColor.rbhbh();
        int currentColor = 0;
        int nextColor = 0;
        bool perPointFill = fillColorMode == RenderingEngineBase.jjbmd.rbgrq;
        // sourceColors keeps each vertex's data-point color regardless of the fill mode, and is
        // allocated only when wireframeColorMode is tavwj.rbgrm; the per-point wireframe colors
        // below read from it.
        bool storeSourceColors = wireframeColorMode == tavwj.rbgrm;
        int[] sourceColors = null;
        if (storeSourceColors) {
            sourceColors = new int[vertexCount];
        }
        int currentDataColor = 0;
        int nextDataColor = 0;
        for (int row = 0; row < rowCount; row++) {
            for (int column = 0; column < columnCount; column++) {
                // The first cell of a row reads its left points from the arrays, and later cells
                // reuse the right-hand values of the cell before, so each point column is read
                // once per row.
                if (column == 0) {
                    currentPoint = dataPoints[column, row];
                    currentBase.X = currentPoint.X;
                    currentBase.Z = currentPoint.Z;
                    currentBase.Y = baseLevel;
                    currentLower = lowerPoints[column][row];
                    currentUpper = upperPoints[column][row];
                    currentDataColor = currentPoint.Color;
                    if (perPointFill) {
                        currentColor = currentDataColor;
                    } else {
                        currentColor = uniformColor;
                    }
                } else {
                    currentUpper = nextUpper;
                    currentLower = nextLower;
                    currentDataColor = nextDataColor;
                    if (perPointFill) {
                        currentColor = nextColor;
                    } else {
                        currentColor = uniformColor;
                    }
                }
                // Right-hand edge of the cell, at column+1; these values carry over as the left
                // edge of the next cell.
                nextPoint = dataPoints[column + 1, row];
                nextBase.X = nextPoint.X;
                nextBase.Z = nextPoint.Z;
                nextBase.Y = baseLevel;
                nextLower = lowerPoints[column + 1][row];
                nextUpper = upperPoints[column + 1][row];
                nextDataColor = nextPoint.Color;
                if (perPointFill) {
                    nextColor = nextDataColor;
                } else {
                    nextColor = uniformColor;
                }
                // The six vertices form two triangles over the cell: (current lower, current
                // upper, next lower) and (next lower, current upper, next upper). Vertices on the
                // left edge take currentColor and those on the right take nextColor, so per-point
                // fill shows the colors of the cell's two point columns.
                surface.rbekk[index].Color = currentColor;
                if (storeSourceColors) {
                    sourceColors[index] = currentDataColor;
                }
                surface.rbekk[index++].rbejm = currentLower;
                surface.rbekk[index].Color = currentColor;
                if (storeSourceColors) {
                    sourceColors[index] = currentDataColor;
                }
                surface.rbekk[index++].rbejm = currentUpper;
                surface.rbekk[index].Color = nextColor;
                if (storeSourceColors) {
                    sourceColors[index] = nextDataColor;
                }
                surface.rbekk[index++].rbejm = nextLower;
                surface.rbekk[index].Color = nextColor;
                if (storeSourceColors) {
                    sourceColors[index] = nextDataColor;
                }
                surface.rbekk[index++].rbejm = nextLower;
                surface.rbekk[index].Color = currentColor;
                if (storeSourceColors) {
                    sourceColors[index] = currentDataColor;
                }
                surface.rbekk[index++].rbejm = currentUpper;
                surface.rbekk[index].Color = nextColor;
                if (storeSourceColors) {
                    sourceColors[index] = nextDataColor;
                }
                surface.rbekk[index++].rbejm = nextUpper;
            }
        }
        // Normals are computed over the finished vertex array by rbetz, with normalsFlag passed
        // through; skipNormals bypasses this step entirely.
        if (!skipNormals) {
            bool normalsOption = normalsFlag;
            rbetz(surface.rbekk, normalsOption);
        }
        if (createWireframe) {
            // Starts from the existing tavsq wireframe or a new one; both branches below then
            // assign wireframe from the mesh that rbers or rbqyx returns.
            tavsq wireframe = wireframeMesh as tavsq;
            if (wireframe == null) {
                wireframe = new tavsq(this);
            }
            bool perPointColors = useDataColors;
            int lineColor = wireframeColor;
            Vector3 v0, v1, v2, v3, v4, v5;
            // With a non-default line style, each cell becomes its own segment mesh from rbqyx and
            // rbers merges the list. Otherwise one point list with a color per point is built and
            // passed to rbqyx with tavwb.rbfjx.
            if (lineStyle != default(tavwb)) {
                index = 0;
                List<tawbn> segments = new List<tawbn>();
                Vector3[] segmentPoints = null;
                ColorRD segmentColor = (ColorRD)wireframeColor;
                for (int row = 0; row < rowCount; row++) {
                    // Steps through the row's cells six vertices at a time, so v0..v5 are the
                    // current lower, current upper, next lower, next lower, current upper and next
                    // upper points written by the fill loop.
                    for (int vertex = row * verticesPerRow; vertex < row * verticesPerRow + verticesPerRow; vertex += 6) {
                        v0 = surface.rbekk[vertex].rbejm;
                        v1 = surface.rbekk[vertex + 1].rbejm;
                        v2 = surface.rbekk[vertex + 2].rbejm;
                        v3 = surface.rbekk[vertex + 3].rbejm;
                        v4 = surface.rbekk[vertex + 4].rbejm;
                        v5 = surface.rbekk[vertex + 5].rbejm;
                        index = 0;
                        // Consecutive pairs of points match cell edges. The first cell of a row
                        // adds its left edge (v0,v1), then every cell adds its lower edge (v0,v2),
                        // upper edge (v4,v5) and right edge (v5,v3), so an edge shared with the
                        // previous cell is not repeated. For example, columnCount 3 gives 8+6+6 =
                        // 20 points per row.
                        if (vertex == row * verticesPerRow) {
                            segmentPoints = new Vector3[8];
                            segmentPoints[index++] = v0;
                            segmentPoints[index++] = v1;
                        } else {
                            segmentPoints = new Vector3[6];
                        }
                        segmentPoints[index++] = v0;
                        segmentPoints[index++] = v2;
                        segmentPoints[index++] = v4;
                        segmentPoints[index++] = v5;
                        segmentPoints[index++] = v5;
                        segmentPoints[index++] = v3;
                        tawbn segment;
                        // The offset is added only to these copies, so the filled surface stays
                        // unshifted and only the wireframe moves.
                        for (int k = 0; k < segmentPoints.Length; k++) {
                            segmentPoints[k] = segmentPoints[k] + offset;
                        }
                        segment = rbqyx(segmentPoints, true, lineWidth, lineStyle, linePattern, patternFactor, tavwa.rbfla, segmentColor, tavwd.rbgtu);
                        segments.Add(segment);
                    }
                }
                // rbers receives the per-cell segments of all rows in row order.
                wireframe = (tavsq)rbers(segments, false, true);
            } else {
                wireframe.rbekj = tavvy.rbelm;
                // pointsPerRow and totalPoints size the arrays, while the loop writes
                // columnCount*6+2 points per row; for example, columnCount 4 writes 26 per row.
                int pointsPerRow = verticesPerRow * 3 + 1;
                int totalPoints = rowCount * pointsPerRow;
                Vector3[] points = new Vector3[totalPoints * 2];
                ColorRD[] colors = new ColorRD[totalPoints * 2];
                index = 0;
                for (int row = 0; row < rowCount; row++) {
                    for (int vertex = row * verticesPerRow; vertex < row * verticesPerRow + verticesPerRow; vertex += 6) {
                        v0 = surface.rbekk[vertex].rbejm;
                        v1 = surface.rbekk[vertex + 1].rbejm;
                        v2 = surface.rbekk[vertex + 2].rbejm;
                        v3 = surface.rbekk[vertex + 3].rbejm;
                        v4 = surface.rbekk[vertex + 4].rbejm;
                        v5 = surface.rbekk[vertex + 5].rbejm;
                        // Same edge order as the segmented branch: the first cell of a row adds
                        // its left edge, then every cell adds its lower, upper and right edges,
                        // each point shifted by offset.
                        if (vertex == row * verticesPerRow) {
                            points[index].X = v0.X + offset.X;
                            points[index].Y = v0.Y + offset.Y;
                            points[index].Z = v0.Z + offset.Z;
                            // Per-point colors come from sourceColors at the same vertex index, so
                            // they follow the data-point colors even when the fill used a uniform
                            // color.
                            if (perPointColors) {
                                colors[index] = (ColorRD)sourceColors[vertex];
                            } else {
                                colors[index] = (ColorRD)lineColor;
                            }
                            index++;
                            points[index].X = v1.X + offset.X;
                            points[index].Y = v1.Y + offset.Y;
                            points[index].Z = v1.Z + offset.Z;
                            if (perPointColors) {
                                colors[index] = (ColorRD)sourceColors[vertex + 1];
                            } else {
                                colors[index] = (ColorRD)lineColor;
                            }
                            index++;
                        }
                        points[index].X = v0.X + offset.X;
                        points[index].Y = v0.Y + offset.Y;
                        points[index].Z = v0.Z + offset.Z;
                        if (perPointColors) {
                            colors[index] = (ColorRD)sourceColors[vertex];
                        } else {
                            colors[index] = (ColorRD)lineColor;
                        }
                        index++;
                        points[index].X = v2.X + offset.X;
                        points[index].Y = v2.Y + offset.Y;
                        points[index].Z = v2.Z + offset.Z;
                        if (perPointColors) {
                            colors[index] = (ColorRD)sourceColors[vertex + 2];
                        } else {
                            colors[index] = (ColorRD)lineColor;
                        }
                        index++;
                        points[index].X = v4.X + offset.X;
                        points[index].Y = v4.Y + offset.Y;
                        points[index].Z = v4.Z + offset.Z;
                        if (perPointColors) {
                            colors[index] = (ColorRD)sourceColors[vertex + 4];
                        } else {
                            colors[index] = (ColorRD)lineColor;
                        }
                        index++;
                        points[index].X = v5.X + offset.X;
                        points[index].Y = v5.Y + offset.Y;
                        points[index].Z = v5.Z + offset.Z;
                        if (perPointColors) {
                            colors[index] = (ColorRD)sourceColors[vertex + 5];
                        } else {
                            colors[index] = (ColorRD)lineColor;
                        }
                        index++;
                        points[index].X = v5.X + offset.X;
                        points[index].Y = v5.Y + offset.Y;
                        points[index].Z = v5.Z + offset.Z;
                        if (perPointColors) {
                            colors[index] = (ColorRD)sourceColors[vertex + 5];
                        } else {
                            colors[index] = (ColorRD)lineColor;
                        }
                        index++;
                        points[index].X = v3.X + offset.X;
                        points[index].Y = v3.Y + offset.Y;
                        points[index].Z = v3.Z + offset.Z;
                        if (perPointColors) {
                            colors[index] = (ColorRD)sourceColors[vertex + 3];
                        } else {
                            colors[index] = (ColorRD)lineColor;
                        }
                        index++;
                    }
                }
                // Passes the color array alongside the points, one entry per point.
                wireframe = (tavsq)rbqyx(points, true, lineWidth, tavwb.rbfjx, linePattern, patternFactor, tavwa.rbfla, colors, tavwd.rbgtu);
            }
            // The previous wireframe mesh goes to tawbn.rbgkz only when it is a different object
            // from the new one, and then the ref parameter is replaced.
            if (wireframeMesh != null && (object)wireframeMesh != wireframe) {
                tawbn.rbgkz(wireframeMesh);
            }
            wireframeMesh = wireframe;
        }
    }
    /// <summary>
    /// Always reports 0.
    /// </summary>
    public override int rbrci() {
        return 0;
    }
    /// <summary>
    /// Rebuilds the auxiliary render target rbepb and depth-stencil rbepc at the back-buffer size,
    /// disposing the old ones first, and makes rbepc the device's depth-stencil. With a zero width
    /// or height nothing changes.
    /// </summary>
    private void rbesn() {
        if (0 < m_iBackBufferW && 0 < m_iBackBufferH) {
            if (rbepb != null) {
                rbepb.Dispose();
                rbepb = null;
            }
            // Both surfaces share the same sample type and quality, because Direct3D9 needs a
            // depth-stencil's multisampling to match the render target it is used with.
            MultisampleType multisample = rbeso(m_uiAntiAliasFactor);
            int quality = rbeov.MultiSampleQuality;
            // The render target is 32-bit A8R8G8B8 and not lockable, and the depth-stencil below
            // is D24S8 with discard off.
            rbepb = Surface.CreateRenderTarget(rbeph, m_iBackBufferW, m_iBackBufferH, Format.A8R8G8B8, multisample, quality, false);
            if (rbepc != null) {
                rbepc.Dispose();
                rbepc = null;
            }
            rbepc = Surface.CreateDepthStencil(rbeph, m_iBackBufferW, m_iBackBufferH, Format.D24S8, multisample, quality, false);
            rbeph.DepthStencilSurface = rbepc;
        }
    }
    /// <summary>
    /// Casts the anti-alias factor straight to MultisampleType, whose values from 2 up are sample
    /// counts. 0 and 1 both become None because the value 1 is NonMaskable; for example, 4 gives
    /// FourSamples and 1 gives None.
    /// </summary>
    private MultisampleType rbeso(uint factor) {
        MultisampleType type = (MultisampleType)factor;
        if (factor <= 1) {
            type = MultisampleType.None;
        }
        return type;
    }
    /// <summary>
    /// Same rebuild as rbesn for the rbepd/rbepe pair, except that the surface the device currently
    /// reports as DepthStencilSurface is disposed, if still alive, before rbepe takes its place.
    /// </summary>
    private void rbesp() {
        if (0 < m_iBackBufferW && 0 < m_iBackBufferH) {
            if (rbepd != null) {
                rbepd.Dispose();
                rbepd = null;
            }
            MultisampleType multisample = rbeso(m_uiAntiAliasFactor);
            int quality = rbeov.MultiSampleQuality;
            rbepd = Surface.CreateRenderTarget(rbeph, m_iBackBufferW, m_iBackBufferH, Format.A8R8G8B8, multisample, quality, false);
            if (rbepe != null) {
                rbepe.Dispose();
                rbepe = null;
            }
            rbepe = Surface.CreateDepthStencil(rbeph, m_iBackBufferW, m_iBackBufferH, Format.D24S8, multisample, quality, false);
            Surface currentDepthStencil = rbeph.DepthStencilSurface;
            if (currentDepthStencil != null && !currentDepthStencil.IsDisposed) {
                currentDepthStencil.Dispose();
            }
            rbeph.DepthStencilSurface = rbepe;
        }
    }
    /// <summary>
    /// Removes a tavsn buffer from rbend and releases it with rbejx, both under rbepk. A buffer not
    /// found in the list is still released, and null is ignored.
    /// </summary>
    internal void rbesq(tavsn buffer) {
        if (buffer != null) {
            lock (rbepk) {
                int index = rbend.IndexOf(buffer);
                if (0 <= index) {
                    rbend.RemoveAt(index);
                }
                if (!buffer.IsDisposed)
                    buffer.rbejx();
            }
        }
    }
    /// <summary>
    /// Same as rbesq but for tavso buffers in rbenc under rbepl, except that rbejx runs after the
    /// lock is released.
    /// </summary>
    internal void rbesr(tavso buffer) {
        if (buffer != null) {
            lock (rbepl) {
                int index = rbenc.IndexOf(buffer);
                if (0 <= index) {
                    rbenc.RemoveAt(index);
                }
            }
            if (!buffer.IsDisposed)
                buffer.rbejx();
        }
    }
    /// <summary>
    /// Registers a tavso buffer in rbenc so that rbesr or rbest can release it later; duplicates
    /// aren't checked, and rbesr removes only the first match.
    /// </summary>
    private void rbess(tavso buffer) {
        lock (rbepl) {
            rbenc.Add(buffer);
        }
    }
    /// <summary>
    /// Writes grid values as floats into an existing tavsn vertex buffer in place. Nothing happens
    /// when the object isn't a tavsn or its tavtb tag reports fewer than columns*rows in rbfbj; the
    /// tag is cast without a check, so it must be a tavtb.
    /// </summary>
    public override void rbrcj(Object vertexBufferObject, int columns, int rows, bool transposed, ref Double[][] values, ref Single[,] valueGrid) {
        tavsn buffer = vertexBufferObject as tavsn;
        if (!(buffer == null || ((tavtb)buffer.Tag).rbfbj < columns * rows)) {
            int size = ((tavtb)buffer.Tag).rbfbi;
            // Locks rbfbi bytes from the start of the buffer; Unlock is called before the stream
            // is disposed.
            using (DataStream stream = buffer.Lock(0, size, LockFlags.None)) {
                int stride = tavtq.rbfbe;
                float value;
                // Each float goes at byte 24 of a record, and the position advances by the tavtq
                // record size rbfbe per grid point, row by row. For example, with columns 3, row 1
                // column 2 is point 5, at byte 24 + 5*rbfbe.
                int position = 24;
                for (int row = 0; row < rows; row++) {
                    for (int column = 0; column < columns; column++) {
                        // values takes precedence over valueGrid. transposed picks
                        // values[column][row] instead of values[row][column], and valueGrid is
                        // always indexed [column, row].
                        if (values != null) {
                            if (transposed) {
                                value = (float)values[column][row];
                            } else {
                                value = (float)values[row][column];
                            }
                        } else {
                            value = valueGrid[column, row];
                        }
                        stream.Seek(position, SeekOrigin.Begin);
                        stream.Write<float>(value);
                        position += stride;
                    }
                }
                buffer.Unlock();
            }
        }
    }
    /// <summary>
    /// This override and the ones after it, up to rbrcu, take their arguments and do nothing.
    /// </summary>
    public override void rbrck(tawcc target, Byte[] data, int sizeX, int sizeY, int sizeZ) {
    }
    public override void rbrcl(tawcc target, float value) {
    }
    public override void rbrcm(tawcc target, int value) {
    }
    public override void rbrcn(tawcc target, float x, float y, float z) {
    }
    public override void rbrco(tawcc target, float x, float y, float z) {
    }
    public override void rbrcp(tawcc target, float x1, float y1, float z1, float x2, float y2, float z2) {
    }
    public override void rbrcq(tawcc target, float x1, float y1, float z1, float x2, float y2, float z2) {
    }
    public override void rbrcr(tawcc target, float x1, float y1, float z1, float x2, float y2, float z2, bool enabled) {
    }
    public override void rbrcs(tawcc target, bool enabled, int value1, int value2, int value3, int value4, int value5) {
    }
    public override void rbrct(tawcc target, RayFunction function) {
    }
    public override void rbrcu(tawcc target, float value) {
    }
    /// <summary>
    /// Shifts an existing surface's heights one column toward column 0 and writes newValues into
    /// the freed last column without rebuilding the geometry. mesh must be a tavsq, and nothing
    /// happens when its vertex array is null. Indexed meshes (rbekb or rbekc set) have one vertex
    /// per grid point; others are treated as six-vertex cells, with columns-1 cells per row.
    /// </summary>
    public override void rbhpz(ref tawbn mesh, ref tawbn secondaryMesh, ref tawbn wireframeMesh, ref object meshCache, ref object wireframeCache, ref Single[] newValues, ref tavvy meshType, ref Single[,] valueGrid, int columns, int rows, int newValueCount, bool skipNormals, bool normalsFlag, bool updateCaches, bool skipWireframeCache) {
        tavsq surface = mesh as tavsq;
        tavsq secondary = secondaryMesh as tavsq;
        tavsq wireframe = wireframeMesh as tavsq;
        int index = 0;
        if (surface.rbekk != null) {
            if (surface.rbekb != null || surface.rbekc != null) {
                uint[] indices;
                // Each vertex at row*columns+column hands its Y to the one before it, going left
                // to right so no value is overwritten before it is read. For columns 5, row 2
                // covers vertices 10..14: 11 copies into 10, and so on up to 14 into 13.
                for (int row = 0; row < rows; row++) {
                    for (int column = 1; column < columns; column++) {
                        index = row * columns + column;
                        surface.rbekk[index - 1].rbejm.Y = surface.rbekk[index].rbejm.Y;
                    }
                }
                // Only the first newValueCount rows get a new value in their last vertex; for
                // example, columns 5 and k 2 writes vertex 14. Other rows keep the Y their last
                // vertex already had.
                for (int k = 0; k < newValueCount; k++) {
                    index = k * columns + columns - 1;
                    surface.rbekk[index].rbejm.Y = newValues[k];
                }
                // rbekc is used as it is, but when rbekb is present the index list comes from
                // rbeuc(rbekb) instead, and rbeue recomputes normals over those indices.
                indices = surface.rbekc;
                if (surface.rbekb != null) {
                    indices = rbeuc(surface.rbekb);
                }
                if (!skipNormals)
                    rbeue(surface.rbekk, indices, normalsFlag);
                if (secondary != null) {
                    secondary = surface;
                } else if (wireframe != null) {
                    wireframe = surface;
                }
                // With updateCaches, meshCache and, unless skipWireframeCache is set,
                // wireframeCache are rebuilt from the surface, and meshType becomes rbelt when the
                // surface carries that type and rbelq otherwise. Without it, the caches and
                // meshType stay as they were.
                if (updateCaches) {
                    meshCache = rbrbk(meshCache, surface, false);
                    if (!skipWireframeCache) {
                        wireframeCache = rbrbl(wireframeCache, surface, false);
                    }
                    if (surface.rbekj == tavvy.rbelt) {
                        meshType = tavvy.rbelt;
                        return;
                    }
                    meshType = tavvy.rbelq;
                    return;
                }
            } else {
                // Non-indexed case with rows-1 rows of cells. Each cell copies all six Ys into the
                // cell to its left; for example, columns 5, row 1, column 3 copies vertices 42..47
                // into 36..41.
                for (int row = 0; row < rows - 1; row++) {
                    for (int column = 1; column < columns - 1; column++) {
                        index = (row * (columns - 1) + column) * 6;
                        for (int k = 0; k < 6; k++) {
                            surface.rbekk[index - 6 + k].rbejm.Y = surface.rbekk[index + k].rbejm.Y;
                        }
                    }
                }
                // The last cell, at column columns-2, then gets fresh heights. Vertices 0 and 2
                // take valueGrid at that column for row and row+1, 1 and 5 take newValues[row] and
                // newValues[row+1], and 3 and 4 repeat 2 and 1 so the two triangles keep matching
                // corners. newValues needs at least rows entries.
                for (int row = 0; row < rows - 1; row++) {
                    int lastColumn = columns - 2;
                    index = (row * (columns - 1) + lastColumn) * 6;
                    surface.rbekk[index].rbejm.Y = valueGrid[lastColumn, row];
                    surface.rbekk[index + 1].rbejm.Y = newValues[row];
                    surface.rbekk[index + 2].rbejm.Y = valueGrid[lastColumn, row + 1];
                    surface.rbekk[index + 3].rbejm.Y = surface.rbekk[index + 2].rbejm.Y;
                    surface.rbekk[index + 4].rbejm.Y = surface.rbekk[index + 1].rbejm.Y;
                    surface.rbekk[index + 5].rbejm.Y = newValues[row + 1];
                }
                // Normals are recomputed with rbetz; this branch doesn't touch the caches or
                // meshType.
                if (!skipNormals) {
                    rbetz(surface.rbekk, normalsFlag);
                }
            }
        }
    }
    /// <summary>
    /// Makes a fresh tavsr copy of every source mesh in target, with vertex colors forced to white.
    /// Both arrays must hold tavsr items and target must be at least as long as source; the
    /// caller's target reference ends up pointing to a new array.
    /// </summary>
    public override void rbrcv(ref tawbn[] source, ref tawbn[] target) {
        if (source == null || target == null) {
            return;
        }
        tavsr[] sourceItems, targetItems;
        int count, white;
        sourceItems = source.Select(item => (tavsr)item).ToArray();
        targetItems = target.Select(item => (tavsr)item).ToArray();
        count = source.Length;
        white = ColorRD.White.rbhbh();
        // Only the first non-null array of rbeli, rbelf, rbekl and rbelk is copied, checked in
        // that order, so a source with none of them yields a copy holding only rbekj.
        for (int k = 0; k < count; k++) {
            targetItems[k] = new tavsr(this);
            targetItems[k].rbekj = sourceItems[k].rbekj;
            if (sourceItems[k].rbeli != null) {
                // rbeli holds 2D points with no color, so only X and Y are copied.
                RawVector2[] sourcePoints = sourceItems[k].rbeli;
                int pointCount = sourcePoints.Length;
                targetItems[k].rbeli = new RawVector2[pointCount];
                RawVector2[] targetPoints = targetItems[k].rbeli;
                for (int p = 0; p < pointCount; p++) {
                    targetPoints[p].X = sourcePoints[p].X;
                    targetPoints[p].Y = sourcePoints[p].Y;
                }
                targetItems[k].rbeli = targetPoints;
            } else if (sourceItems[k].rbelf != null) {
                tavsw[] sourceVertices = sourceItems[k].rbelf;
                int vertexCount = sourceVertices.Length;
                targetItems[k].rbelf = new tavsw[vertexCount];
                tavsw[] targetVertices = targetItems[k].rbelf;
                for (int v = 0; v < vertexCount; v++) {
                    // Every vertex gets the packed white from ColorRD.White.rbhbh(), and its other
                    // fields are copied unchanged.
                    targetVertices[v].Color = white;
                    targetVertices[v].rbejo = sourceVertices[v].rbejo;
                    targetVertices[v].rbejp = sourceVertices[v].rbejp;
                }
                targetItems[k].rbelf = targetVertices;
            } else if (sourceItems[k].rbekl != null) {
                tavsz[] sourceVertices = sourceItems[k].rbekl;
                int vertexCount = sourceVertices.Length;
                targetItems[k].rbekl = new tavsz[vertexCount];
                tavsz[] targetVertices = targetItems[k].rbekl;
                for (int v = 0; v < vertexCount; v++) {
                    targetVertices[v].Color = white;
                    targetVertices[v].rbfbh = sourceVertices[v].rbfbh;
                    targetVertices[v].rbejo = sourceVertices[v].rbejo;
                    targetVertices[v].rbejp = sourceVertices[v].rbejp;
                    targetVertices[v].rbfbg = sourceVertices[v].rbfbg;
                }
                targetItems[k].rbekl = targetVertices;
            } else if (sourceItems[k].rbelk != null) {
                tavtq[] sourceVertices = sourceItems[k].rbelk;
                int vertexCount = sourceVertices.Length;
                targetItems[k].rbelk = new tavtq[vertexCount];
                tavtq[] targetVertices = targetItems[k].rbelk;
                for (int v = 0; v < vertexCount; v++) {
                    targetVertices[v].Color = white;
                    targetVertices[v].rbfbs = sourceVertices[v].rbfbs;
                    targetVertices[v].rbfbt = sourceVertices[v].rbfbt;
                    targetVertices[v].rbejo = sourceVertices[v].rbejo;
                    targetVertices[v].rbejp = sourceVertices[v].rbejp;
                    targetVertices[v].rbfbg = sourceVertices[v].rbfbg;
                }
                targetItems[k].rbelk = targetVertices;
            }
        }
        target = targetItems;
    }
    /// <summary>
    /// Releases engine resources in a fixed order: the tracked vertex buffers, the line and sprite
    /// objects, rbemr, the vertex declarations and effects, surfaces through rbesu and rbriq, the
    /// pending tawca items, and last the texture rbeqc. Each field is passed on only when non-null,
    /// apart from rbeqc.
    /// </summary>
    private void rbest() {
        if (rbenc != null) {
            lock (rbepl) {
                // The count is read once, and rbejx runs on each live buffer before the list is
                // emptied under the same lock.
                for (int count = rbenc.Count, k = 0; k < count; k++) {
                    if (rbenc[k] != null && !rbenc[k].IsDisposed)
                        rbenc[k].rbejx();
                }
                rbenc.Clear();
            }
        }
        if (rbend != null) {
            lock (rbepk) {
                for (int count = rbend.Count, k = 0; k < count; k++) {
                    if (rbend[k] != null && !rbend[k].IsDisposed)
                        rbend[k].rbejx();
                }
                rbend.Clear();
            }
        }
        if (rbepa != null) {
            RenderingEngineBase.rbhzt<SharpDX.Direct3D9.Line>(ref rbepa);
        }
        if (rbene != null) {
            rbene.Dispose();
            rbene = null;
        }
        if (rbemy != null) {
            RenderingEngineBase.rbhzt<SharpDX.Direct3D9.Sprite>(ref rbemy);
        }
        if (rbena != null) {
            RenderingEngineBase.rbhzt<SharpDX.Direct3D9.Sprite>(ref rbena);
        }
        // rbemr gets rbeju and has its rbejv list emptied before the field is dropped.
        if (rbemr != null) {
            rbemr.rbeju();
            rbemr.rbejv.Clear();
            rbemr = null;
        }
        if (rbeof != null) {
            RenderingEngineBase.rbhzt<SharpDX.Direct3D9.VertexDeclaration>(ref rbeof);
        }
        if (rbeog != null) {
            RenderingEngineBase.rbhzt<SharpDX.Direct3D9.VertexDeclaration>(ref rbeog);
        }
        if (rbeoh != null) {
            RenderingEngineBase.rbhzt<SharpDX.Direct3D9.VertexDeclaration>(ref rbeoh);
        }
        if (rbeoi != null) {
            RenderingEngineBase.rbhzt<SharpDX.Direct3D9.VertexDeclaration>(ref rbeoi);
        }
        if (rbeoj != null) {
            RenderingEngineBase.rbhzt<SharpDX.Direct3D9.VertexDeclaration>(ref rbeoj);
        }
        if (rbeom != null) {
            RenderingEngineBase.rbhzt<SharpDX.Direct3D9.VertexDeclaration>(ref rbeom);
        }
        if (rbeon != null) {
            RenderingEngineBase.rbhzt<SharpDX.Direct3D9.VertexDeclaration>(ref rbeon);
        }
        if (rbeok != null) {
            RenderingEngineBase.rbhzt<SharpDX.Direct3D9.VertexDeclaration>(ref rbeok);
        }
        if (rbeol != null) {
            RenderingEngineBase.rbhzt<SharpDX.Direct3D9.VertexDeclaration>(ref rbeol);
        }
        if (rbeoo != null) {
            RenderingEngineBase.rbhzt<SharpDX.Direct3D9.VertexDeclaration>(ref rbeoo);
        }
        if (rbeop != null) {
            RenderingEngineBase.rbhzt<SharpDX.Direct3D9.VertexDeclaration>(ref rbeop);
        }
        if (rbeoq != null) {
            RenderingEngineBase.rbhzt<SharpDX.Direct3D9.VertexDeclaration>(ref rbeoq);
        }
        if (rbeor != null) {
            RenderingEngineBase.rbhzt<SharpDX.Direct3D9.VertexDeclaration>(ref rbeor);
        }
        if (rbeos != null) {
            RenderingEngineBase.rbhzt<SharpDX.Direct3D9.VertexDeclaration>(ref rbeos);
        }
        if (rbenh != null) {
            RenderingEngineBase.rbhzt<SharpDX.Direct3D9.Effect>(ref rbenh);
        }
        if (rbenm != null) {
            RenderingEngineBase.rbhzt<SharpDX.Direct3D9.Effect>(ref rbenm);
        }
        if (rbenk != null) {
            RenderingEngineBase.rbhzt<SharpDX.Direct3D9.Effect>(ref rbenk);
        }
        if (rbenp != null) {
            RenderingEngineBase.rbhzt<SharpDX.Direct3D9.Effect>(ref rbenp);
        }
        if (rbens != null) {
            RenderingEngineBase.rbhzt<SharpDX.Direct3D9.Effect>(ref rbens);
        }
        if (rbenv != null) {
            RenderingEngineBase.rbhzt<SharpDX.Direct3D9.Effect>(ref rbenv);
        }
        rbesu();
        rbriq();
        // Items are taken from the front one at a time under rbepj. Those not flagged rbfhb get
        // rbiip(this) and then Dispose, while flagged ones are only removed.
        if (rbenb != null && 0 < rbenb.Count) {
            lock (rbepj) {
                while (0 < rbenb.Count) {
                    tawca item = rbenb[0];
                    rbenb.RemoveAt(0);
                    if (item != null) {
                        if (!item.rbfhb) {
                            item.rbiip(this);
                            item.Dispose();
                        }
                    }
                }
                rbenb.Clear();
            }
        }
        RenderingEngineBase.rbhzt<SharpDX.Direct3D9.Texture>(ref rbeqc);
    }
    /// <summary>
    /// For a WPF control, rbetc(true) runs and a live rbeqf goes through rbhzt, with Dispose called
    /// if the field is still set afterwards. Otherwise rbetd runs before rbetc(false). rbete
    /// follows in both cases.
    /// </summary>
    private void rbesu() {
        if (m_bIsWPFControl) {
            rbetc(true);
            if (rbeqf != null && !rbeqf.IsDisposed) {
                RenderingEngineBase.rbhzt<Surface>(ref rbeqf);
                if (rbeqf != null) {
                    rbeqf.Dispose();
                }
            }
        } else {
            rbetd();
            rbetc(false);
        }
        rbete();
    }
    /// <summary>
    /// Rebuilds whichever offscreen surface pair is in use; m_bUseAuxSurface wins when both flags
    /// are set.
    /// </summary>
    private void rbesv() {
        if (m_bUseAuxSurface) {
            rbesn();
        } else if (m_bUseSaveSurface) {
            rbesp();
        }
    }
    /// <summary>
    /// Full teardown. For WPF the rbemq source is cleared first, rbest releases the tracked
    /// resources, and then the remaining disposable fields, the vertex shader, the device rbeph,
    /// the WPF-only rbepf and rbeqd pair, and finally rbeow are released, each field set to null.
    /// </summary>
    private void rbesw() {
        if (m_bIsWPFControl && rbemq != null) {
            rbemq.Source = null;
        }
        rbest();
        if (rbenj != null) {
            rbenj.Dispose();
            rbenj = null;
        }
        if (rbenl != null) {
            rbenl.Dispose();
            rbenl = null;
        }
        if (rbenn != null) {
            rbenn.Dispose();
            rbenn = null;
        }
        if (rbenq != null) {
            rbenq.Dispose();
            rbenq = null;
        }
        if (rbent != null) {
            rbent.Dispose();
            rbent = null;
        }
        if (rbenw != null) {
            rbenw.Dispose();
            rbenw = null;
        }
        // The effect fields were already passed to rbhzt in rbest; these checks dispose any that
        // are still set.
        if (rbenh != null) {
            rbenh.Dispose();
            rbenh = null;
        }
        if (rbenk != null) {
            rbenk.Dispose();
            rbenk = null;
        }
        if (rbenm != null) {
            rbenm.Dispose();
            rbenm = null;
        }
        if (rbenp != null) {
            rbenp.Dispose();
            rbenp = null;
        }
        if (rbens != null) {
            rbens.Dispose();
            rbens = null;
        }
        if (rbenv != null) {
            rbenv.Dispose();
            rbenv = null;
        }
        if (rbeoc != null) {
            if (!rbeoc.IsDisposed) {
                rbeoc.Dispose();
            }
            rbeoc = null;
        }
        RenderingEngineBase.rbhzt<VertexShader>(ref rbeqq);
        // rbqxe is raised only when a device existed and the engine is a WPF control.
        if (rbeph != null) {
            rbeph.Dispose();
            rbeph = null;
            if (m_bIsWPFControl) {
                rbqxe(EventArgs.Empty);
            }
        }
        // For WPF, rbepf is reset to IntPtr.Zero even when rbeqd is null.
        if (m_bIsWPFControl) {
            rbepf = IntPtr.Zero;
            if (rbeqd != null) {
                rbeqd.Dispose();
                rbeqd = null;
            }
        }
        if (rbeow != null) {
            rbeow.Dispose();
            rbeow = null;
        }
    }
}

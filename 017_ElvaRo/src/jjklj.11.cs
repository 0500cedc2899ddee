/*
 * Supplies mesh-related overrides for a SharpDX Direct3D 11 renderer working on jjklc meshes: a
 * setup method that binds the back buffer and viewport on the device context mtred and clears
 * cached pipeline fields, plus helpers that prepare buffers, copy meshes and transform vertex
 * positions. A grid surface stored as six vertices per cell can be scrolled by one column, either
 * by a parallel per-row job when mtrae is set or by shifting Y values left in place, after which
 * normals are recomputed. Heights can also be written straight into a mapped vertex buffer under a
 * lock on mtred. Two private helpers compute a grid point's normal as a weighted sum of adjacent
 * triangle normals scaled to a requested length.
 */
using System;
using System.Threading.Tasks;


using SharpDX;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using SharpDX.Mathematics;
using SharpDX.Mathematics.Interop;

using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;

using Buffer = SharpDX.Direct3D11.Buffer;

internal partial class jjklj : RenderingEngineBase, jjknq
{
    /// <summary>
    /// Prepares the pipeline for drawing into the back buffer: recreates or resets mtrgf, advances
    /// mtrkw with the current FrameCount, runs setup with the back-buffer size, binds render
    /// targets and viewport, and finally puts the cached pipeline fields back to sentinel values.
    /// </summary>
    public override void mudye(bool clear)
    {
        this.mtrlz = true;

        // mtrgf is built on the first call only; later calls reset it with mttin instead of
        // allocating a new one.
        if (this.mtrgf == null) {
            this.mtrgf = new jjkrg();
        } else {
            this.mtrgf.mttin();
        }

        if (this.mtrkw != null) {
            this.mtrkw.mtqxe(this.FrameCount);
            this.mtrkw.mtqwy();
        }

        this.mtrqt(this.m_iBackBufferW, this.m_iBackBufferH);

        this.mtrou();
        this.mtrov(1f, default(PointFloat), true, 0, 1f, true, 0);

        // The constant buffer mtreo goes to geometry-shader slot 0 only when at least one of mtrgu
        // or mtrgv exists.
        if (this.mtrgu != null || this.mtrgv != null)
        {
            this.mtred.GeometryShader.SetConstantBuffer(0, this.mtreo);
        }

        // When mtrol reports that mtrfh does not match the back-buffer width and height, a
        // replacement built by mtrqr is handed to mtrqk before the render targets are bound.
        if (!this.mtrol(this.mtrfh, this.m_iBackBufferW, this.m_iBackBufferH)) {
            this.mtrqk(this.mtrqr(this.m_iBackBufferW, this.m_iBackBufferH));
        }

        this.mtred.OutputMerger.SetRenderTargets(this.mtree);
        // The viewport origin comes from mtrfk while its size is the back-buffer size, so a
        // non-zero mtrfk shifts the whole drawing area.
        this.mtred.Rasterizer.SetViewport((float)this.mtrfk.X, (float)this.mtrfk.Y, (float)this.m_iBackBufferW, (float)this.m_iBackBufferH);

        this.mtrgd = true;

        // Topology, widths and bound objects are set to Undefined, -1 and null, values no real
        // draw state holds, and the geometry shader is unbound.
        this.mtrlf = PrimitiveTopology.Undefined;
        this.mtrlg = null;
        this.mtrlh.Width = -1f;
        this.mtrli.mtqaa = -1f;
        this.mtrlj = null;
        this.mtrlk = null;
        this.mtrlm = null;
        this.mtrln = null;
        this.mtrll = null;
        this.mtred.GeometryShader.Set(null);
    }

    public override bool mudzn()
    {
        return false;
    }

    /// <summary>
    /// Only jjklc geometry is handled: mtrrk works on the mesh and its mtrai field is returned,
    /// which mttha stores as the index buffer; previous and dynamic are not read, and other
    /// geometry gives null.
    /// </summary>
    public override object mudyy(object previous, jjksk geometry, bool dynamic)
    {
        var mesh = geometry as jjklc;

        if (mesh != null) {
            mtrrk(ref mesh);
            return mesh.mtrai;
        }

        return null;
    }

    /// <summary>
    /// Same as mudyt with the stride dropped; the result is always null.
    /// </summary>
    public override object mudyx(object previous, jjksk geometry, bool dynamic)
    {
        int stride;

        return mudyt(previous, geometry, dynamic, out stride);
    }

    /// <summary>
    /// Runs a jjklc mesh through muect and mtqib and reports its stride mtraq; the object result is
    /// null on both paths, so only the stride carries information, and it stays -1 for any other
    /// geometry type.
    /// </summary>
    public override object mudyt(object previous, jjksk geometry, bool dynamic, out int stride)
    {
        var mesh = geometry as jjklc;

        stride = -1;
        if (mesh != null) {
            mesh.mttrl = mesh.mtqxs == null;
            mesh.muect();
            mtqib(ref mesh, false);

            stride = mesh.mtraq;
            return null;
        }

        return null;
    }

    public override bool muduw()
    {
        return false;
    }

    public override void mueat(object buffer, int[][] indexRows, int columnCount, int rowCount, bool transposed, int[,] indexMatrix)
    {
    }

    /// <summary>
    /// Reports the mesh's texture index mtqah only when it is non-negative and mtrol accepts that
    /// texture's mtqro at width by height; otherwise textureIndex stays -1.
    /// </summary>
    public override void mueav(jjksk geometry, out int textureIndex, int width, int height)
    {
        var mesh = geometry as jjklc;

        textureIndex = -1;
        if (mesh != null && 0 <= mesh.mtqah) {
            var texture = this.mttfk.mttqx(mesh.mtqah) as jjklo;

            if (this.mtrol(texture.mtqro, width, height)) {
                textureIndex = mesh.mtqah;
            }
        }
    }

    /// <summary>
    /// Builds a new jjklc for each source and replaces the copies reference with the new array.
    /// Each copy keeps the topology and the first non-null vertex array in the order mtqzt, mtqzv,
    /// mtqzw, mtqzy; a source with none of them yields a copy holding only the topology, with no
    /// mtqib call.
    /// </summary>
    public override void mueai(ref jjksk[] sources, ref jjksk[] copies)
    {
        if (sources == null || copies == null) {
            return;
        }

        // The explicit casts throw InvalidCastException for any element that is not a jjklc, and
        // copies needs at least sources.Length elements because the loop indexes it by the source
        // count.
        var sourceMeshes = Array.ConvertAll(sources, x => (jjklc)x);
        var copyMeshes = Array.ConvertAll(copies, x => (jjklc)x);
        var count = sources.Length;
        // One white value is computed once and written into mtpzj of every copied mtqzv and mtqzy
        // vertex, so copies do not keep the source mtpzj values.
        var white = ColorRD.White.mtssf();

        for (var i = 0; i < count; i++) {
            copyMeshes[i] = new jjklc(this);
            copyMeshes[i].mtran = sourceMeshes[i].mtran;

            if (sourceMeshes[i].mtqzt != null) {
                var source = sourceMeshes[i].mtqzt;
                int length = source.Length;

                copyMeshes[i].mtqzt = new jjkjh[length];
                var target = copyMeshes[i].mtqzt;
                // Only mtpzo, mtpzp and the X and Y of mtpzs are carried over; every other field
                // of the new structs stays at its default.
                for (var k = 0; k < length; k++) {
                    target[k].mtpzo = source[k].mtpzo;
                    target[k].mtpzp = source[k].mtpzp;
                    target[k].mtpzs.X = source[k].mtpzs.X;
                    target[k].mtpzs.Y = source[k].mtpzs.Y;
                }

                copyMeshes[i].mtqzt = target;
                // mtrao holds the vertex count and mtraq the per-vertex stride that mudyt reports:
                // 24 here, 12 for mtqzv and mtqzw, 28 for mtqzy.
                copyMeshes[i].mtrao = target.Length;
                copyMeshes[i].mtraq = 24;
                copyMeshes[i].mtqzr = jjklc.qmcfl.mtqzt;
                // mtqib runs only after vertex array, count, stride and kind mtqzr are all set on
                // the copy.
                mtqib(ref copyMeshes[i], false);
            }
            else if (sourceMeshes[i].mtqzv != null) {
                var source = sourceMeshes[i].mtqzv;
                int length = source.Length;

                copyMeshes[i].mtqzv = new jjkje[length];
                var target = copyMeshes[i].mtqzv;
                for (var k = 0; k < length; k++) {
                    target[k].mtpzj = white;
                    target[k].mtpzo = source[k].mtpzo;
                    target[k].mtpzp = source[k].mtpzp;
                }

                copyMeshes[i].mtqzv = target;
                copyMeshes[i].mtrao = target.Length;
                copyMeshes[i].mtraq = 12;
                copyMeshes[i].mtqzr = jjklc.qmcfl.mtqzv;
                mtqib(ref copyMeshes[i], false);
            }
            else if (sourceMeshes[i].mtqzw != null) {
                var source = sourceMeshes[i].mtqzw;
                int length = source.Length;

                copyMeshes[i].mtqzw = new jjkjf[length];
                var target = copyMeshes[i].mtqzw;

                // Only X and Y of mtpzl are copied; Z and all other fields stay at their defaults.
                for (var k = 0; k < length; k++) {
                    target[k].mtpzl.X = source[k].mtpzl.X;
                    target[k].mtpzl.Y = source[k].mtpzl.Y;
                }

                copyMeshes[i].mtqzw = target;
                copyMeshes[i].mtrao = target.Length;
                copyMeshes[i].mtraq = 12;
                copyMeshes[i].mtqzr = jjklc.qmcfl.mtqzw;
                mtqib(ref copyMeshes[i], false);
            }
            else if (sourceMeshes[i].mtqzy != null) {
                var source = sourceMeshes[i].mtqzy;
                int length = source.Length;

                copyMeshes[i].mtqzy = new jjkjc[length];
                var target = copyMeshes[i].mtqzy;

                // Position X, Y and Z are copied together with a white mtpzj; other fields stay at
                // their defaults.
                for (var k = 0; k < length; k++) {
                    target[k].mtpzj = white;
                    target[k].mtpzl.X = source[k].mtpzl.X;
                    target[k].mtpzl.Y = source[k].mtpzl.Y;
                    target[k].mtpzl.Z = source[k].mtpzl.Z;
                }

                copyMeshes[i].mtqzy = target;
                copyMeshes[i].mtrao = target.Length;
                copyMeshes[i].mtraq = 28;
                copyMeshes[i].mtqzr = jjklc.qmcfl.mtqzy;
                mtqib(ref copyMeshes[i], false);
            }
        }

        copies = copyMeshes;
    }

    /// <summary>
    /// Writes each vertex position of a jjklc mesh, transformed by transform, into positions when
    /// the mesh has mtqzu, or into coloredPositions when it has only mtqzy, and sets the other
    /// output to null. A mesh with neither array leaves both outputs unchanged; non-jjklc geometry
    /// nulls both.
    /// </summary>
    public override void mttgz(jjksk geometry, ref Matrix transform, ref Vector3[] positions,
        ref Vector3[] coloredPositions)
    {
        var mesh = geometry as jjklc;

        if (mesh == null) {
            positions = null;
            coloredPositions = null;
            return;
        }

        if (mesh.mtqzu != null) {
            coloredPositions = null;

            var count = mesh.mtqzu.Length;
            // The caller's array is reused when its length already equals the vertex count and
            // reallocated otherwise, so repeated calls on one mesh allocate only once.
            if (positions == null || count != positions.Length) {
                positions = new Vector3[count];
            }

            var vertices = mesh.mtqzu;
            for (var i = 0; i < count; i++) {
                var point = new Vector3(vertices[i].mtpzl.X, vertices[i].mtpzl.Y, vertices[i].mtpzl.Z);
                Vector3.Transform(ref point, ref transform, out var transformed);

                positions[i].X = transformed.X;
                positions[i].Y = transformed.Y;
                positions[i].Z = transformed.Z;
            }
        }
        else if (mesh.mtqzy != null) {
            positions = null;

            var count = mesh.mtqzy.Length;
            if (coloredPositions == null || count != coloredPositions.Length) {
                coloredPositions = new Vector3[count];
            }

            var vertices = mesh.mtqzy;
            for (var i = 0; i < count; i++) {
                var point = new Vector3(vertices[i].mtpzl.X, vertices[i].mtpzl.Y, vertices[i].mtpzl.Z);
                Vector3.Transform(ref point, ref transform, out var transformed);

                coloredPositions[i].X = transformed.X;
                coloredPositions[i].Y = transformed.Y;
                coloredPositions[i].Z = transformed.Z;
            }
        }
    }

    /// <summary>
    /// Scrolls a grid surface by one column of heights. The mesh holds columnCount - 1 cells per
    /// row and rowCount - 1 cell rows, six vertices per cell, and only vertex Y values change. With
    /// mtrae set, rows are handled in parallel by the state's mtrxj job and buffers may be rebuilt;
    /// otherwise heights shift in place and the last cell column is filled from values and
    /// newColumn.
    /// </summary>
    public override void mttha(ref jjksk surface, ref jjksk wireframe, ref jjksk contour, ref object vertexBuffer, ref object indexBuffer,
        ref float[] newColumn, ref jjkmv bufferState, ref float[,] values, int columnCount, int rowCount, int startIndex, bool skipNormals,
        bool smoothNormals, bool recreateBuffers, bool keepIndexBuffer)
    {
        // lhknl carries the column count, start index, surface mesh and new column into the
        // per-row callback mtrxj.
        var state = new lhknl();

        state.mtrxg = columnCount;
        state.mtrxh = startIndex;
        state.mtqnf = surface as jjklc;

        var wireframeMesh = wireframe as jjklc;
        var contourMesh = contour as jjklc;

        // Only meshes with an mtqzy or mtqzu array are updated; any other surface leaves every
        // argument untouched.
        if (state.mtqnf.mtqzy != null || state.mtqnf.mtqzu != null) {
            if (state.mtqnf.mtrae != null) {
                state.mtrxi = newColumn;

                // Parallel.For calls mtrxj once for each row index from 0 to rowCount - 1,
                // possibly on several threads at once, and returns only after all rows finish.
                Parallel.For(0, rowCount, state.mtrxj);

                if (!skipNormals) {
                    if (state.mtqnf.mtqzy != null) {
                        // On this path normals go through mtrsa with the grid size, unlike the
                        // mtrry call on the in-place path.
                        mtrsa(state.mtqnf.mtqzy, state.mtrxg, rowCount, smoothNormals);
                    }
                    else {
                        mtrsa(state.mtqnf.mtqzu, state.mtrxg, rowCount, smoothNormals);
                    }
                }

                if (wireframeMesh != null) {
                    wireframeMesh = state.mtqnf;
                }
                else if (contourMesh != null) {
                    contourMesh = state.mtqnf;
                }

                // With recreateBuffers, mudyx runs the mesh through muect and mtqib (its null
                // result is not stored), the index buffer object is replaced unless
                // keepIndexBuffer is set, and bufferState becomes mtqbt.
                if (recreateBuffers) {
                    vertexBuffer = null;
                    mudyx(vertexBuffer, state.mtqnf, false);

                    if (!keepIndexBuffer) {
                        indexBuffer = mudyy(indexBuffer, state.mtqnf, false);
                    }

                    bufferState = jjkmv.mtqbt;
                }

                // mttrn is set after every update on this path, whether or not buffers were
                // recreated.
                state.mtqnf.mttrn = true;
            }
            else {
                // Each cell's six Y values are copied into the cell on its left for cell columns 1
                // to columnCount - 2, so heights move one cell left while X and Z stay put. With
                // columnCount 4 there are 3 cells per row; in row 1, cell column 1 starts at (3 +
                // 1) * 6 = 24, and vertices 24 to 29 are copied into 18 to 23.
                for (var row = 0; row < rowCount - 1; row++) {
                    var rowStart = row * (state.mtrxg - 1);

                    // Starting at column 1 keeps offset - 6 inside the same row.
                    for (var column = 1; column < state.mtrxg - 1; column++) {
                        var offset = (rowStart + column) * 6;

                        for (var k = 0; k < 6; k++) {
                            if (state.mtqnf.mtqzy != null) {
                                state.mtqnf.mtqzy[offset - 6 + k].mtpzl.Y = state.mtqnf.mtqzy[offset + k].mtpzl.Y;
                            }
                            else {
                                state.mtqnf.mtqzu[offset - 6 + k].mtpzl.Y = state.mtqnf.mtqzu[offset + k].mtpzl.Y;
                            }
                        }
                    }
                }

                // The rightmost cell, cell column columnCount - 2, then gets fresh heights: its
                // left edge from values at that column, its right edge from newColumn. For
                // columnCount 4 and row 0 that cell starts at (0 * 3 + 2) * 6 = 12.
                for (var row = 0; row < rowCount - 1; row++) {
                    var lastColumn = state.mtrxg - 2;
                    var offset = (row * (state.mtrxg - 1) + lastColumn) * 6;

                    if (state.mtqnf.mtqzy != null) {
                        // The six vertices form two triangles: vertices 0, 1 and 2 take left at
                        // row, right at row and left at row + 1; vertex 3 repeats 2, vertex 4
                        // repeats 1, and vertex 5 takes right at row + 1, so shared corners carry
                        // the same height.
                        state.mtqnf.mtqzy[offset].mtpzl.Y = values[lastColumn, row];
                        state.mtqnf.mtqzy[offset + 1].mtpzl.Y = newColumn[row];
                        state.mtqnf.mtqzy[offset + 2].mtpzl.Y = values[lastColumn, row + 1];
                        state.mtqnf.mtqzy[offset + 3].mtpzl.Y = state.mtqnf.mtqzy[offset + 2].mtpzl.Y;
                        state.mtqnf.mtqzy[offset + 4].mtpzl.Y = state.mtqnf.mtqzy[offset + 1].mtpzl.Y;
                        state.mtqnf.mtqzy[offset + 5].mtpzl.Y = newColumn[row + 1];
                    }
                    else {
                        state.mtqnf.mtqzu[offset].mtpzl.Y = values[lastColumn, row];
                        state.mtqnf.mtqzu[offset + 1].mtpzl.Y = newColumn[row];
                        state.mtqnf.mtqzu[offset + 2].mtpzl.Y = values[lastColumn, row + 1];
                        state.mtqnf.mtqzu[offset + 3].mtpzl.Y = state.mtqnf.mtqzu[offset + 2].mtpzl.Y;
                        state.mtqnf.mtqzu[offset + 4].mtpzl.Y = state.mtqnf.mtqzu[offset + 1].mtpzl.Y;
                        state.mtqnf.mtqzu[offset + 5].mtpzl.Y = newColumn[row + 1];
                    }
                }

                if (!skipNormals) {
                    if (state.mtqnf.mtqzy != null) {
                        // mtrry gets the smoothing flag and whether the mesh topology is
                        // TriangleList.
                        mtrry(state.mtqnf.mtqzy, smoothNormals, state.mtqnf.mtran == PrimitiveTopology.TriangleList);
                    }
                    else {
                        mtrry(state.mtqnf.mtqzu, smoothNormals, state.mtqnf.mtran == PrimitiveTopology.TriangleList);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Overwrites one float per grid value inside a filled vertex buffer, leaving the rest of each
    /// vertex as it was. Values come from the jagged double array when it is non-null, read as
    /// values[column][row] when transposed and values[row][column] otherwise, and from
    /// floatValues[column, row] only when values is null.
    /// </summary>
    public override void mudzw(object target, int columnCount, int rowCount, bool transposed, ref double[][] values, ref float[,] floatValues)
    {
        Buffer buffer = null;

        if (target is jjkla) {
            buffer = (target as jjkla).mtqzc;
        }
        else {
            buffer = target as Buffer;
        }

        // A missing or disposed buffer is skipped with no error.
        if (buffer == null || buffer.IsDisposed) {
            return;
        }

        // Map and unmap happen under a lock on the device context mtred, so other code locking the
        // same object cannot use it between the two calls.
        lock (mtred) {
            DataStream stream;

            // WriteNoOverwrite maps the buffer without discarding its contents, so the bytes not
            // written here keep their values.
            mtred.MapSubresource(buffer, MapMode.WriteNoOverwrite, MapFlags.None, out stream);
            if (stream != null) {
                // Values go one per 24-byte vertex, row by row, starting at byte 16: value k = row
                // * columnCount + column lands at 16 + 24 * k. With columnCount 3, row 1 column 0
                // is k = 3, at byte 88.
                var vertexSize = 24;
                float value;
                int position = 16;
                int written = 0;

                for (int row = 0; row < rowCount; row++) {
                    for (int column = 0; column < columnCount; column++) {
                        if (values != null) {
                            if (transposed) {
                                value = (float)values[column][row];
                            }
                            else {
                                value = (float)values[row][column];
                            }
                        }
                        else {
                            value = floatValues[column, row];
                        }

                        stream.Seek(position, System.IO.SeekOrigin.Begin);
                        stream.Write(value);

                        written += 4;
                        position += vertexSize;
                    }
                }

                // The buffer is unmapped before the stream is disposed; when mapping yields no
                // stream, nothing is written or unmapped.
                mtred.UnmapSubresource(buffer, 0);
                stream.Dispose();
            }
        }
    }

    /// <summary>
    /// Computes the normal at grid point (column, row) from the triangles around it, given points
    /// indexed [column][row] and the last valid column and row. Triangles are listed in indices as
    /// three column-row pairs, six ints each; the 36 slots fit the six triangles of the fullest
    /// interior case.
    /// </summary>
    private Vector3 mtrqo(int column, int row, Vector3[][] points, int lastColumn, int lastRow, float length)
    {
        var indices = new int[36];

        int count = 0;
        // For points before the last column and row, the triangle spanning column + 1 and row + 1
        // is always used, and triangles reaching column - 1 or row - 1 only when those indices
        // exist.
        if (column < lastColumn && row < lastRow) {
            indices[count++] = column;
            indices[count++] = row;
            indices[count++] = column + 1;
            indices[count++] = row;
            indices[count++] = column;
            indices[count++] = row + 1;

            if (0 < column) {
                indices[count++] = column - 1;
                indices[count++] = row;
                indices[count++] = column;
                indices[count++] = row;
                indices[count++] = column - 1;
                indices[count++] = row + 1;
                indices[count++] = column - 1;
                indices[count++] = row + 1;
                indices[count++] = column;
                indices[count++] = row;
                indices[count++] = column;
                indices[count++] = row + 1;
            }

            if (0 < column && 0 < row) {
                indices[count++] = column - 1;
                indices[count++] = row;
                indices[count++] = column;
                indices[count++] = row - 1;
                indices[count++] = column;
                indices[count++] = row;
            }

            if (0 < row) {
                indices[count++] = column;
                indices[count++] = row - 1;
                indices[count++] = column + 1;
                indices[count++] = row - 1;
                indices[count++] = column;
                indices[count++] = row;
                indices[count++] = column;
                indices[count++] = row;
                indices[count++] = column + 1;
                indices[count++] = row - 1;
                indices[count++] = column + 1;
                indices[count++] = row;
            }
        }
        else if (column == lastColumn) {
            if (row < lastRow) {
                indices[count++] = column - 1;
                indices[count++] = row;
                indices[count++] = column;
                indices[count++] = row;
                indices[count++] = column - 1;
                indices[count++] = row + 1;
                indices[count++] = column - 1;
                indices[count++] = row + 1;
                indices[count++] = column;
                indices[count++] = row;
                indices[count++] = column;
                indices[count++] = row + 1;

                if (0 < row) {
                    indices[count++] = column - 1;
                    indices[count++] = row;
                    indices[count++] = column;
                    indices[count++] = row - 1;
                    indices[count++] = column;
                    indices[count++] = row;
                }
            }
            else {
                indices[count++] = column - 1;
                indices[count++] = row;
                indices[count++] = column;
                indices[count++] = row - 1;
                indices[count++] = column;
                indices[count++] = row;
            }
        }
        else if (row == lastRow) {
            indices[count++] = column;
            indices[count++] = row - 1;
            indices[count++] = column + 1;
            indices[count++] = row - 1;
            indices[count++] = column;
            indices[count++] = row;
            indices[count++] = column;
            indices[count++] = row;
            indices[count++] = column + 1;
            indices[count++] = row - 1;
            indices[count++] = column + 1;
            indices[count++] = row;

            if (0 < column) {
                indices[count++] = column - 1;
                indices[count++] = row;
                indices[count++] = column;
                indices[count++] = row - 1;
                indices[count++] = column;
                indices[count++] = row;
            }
        }

        float sumX = 0;
        float sumY = 0;
        float sumZ = 0;
        for (var triangle = 0; triangle < count / 6; triangle++) {
            int firstColumn = indices[triangle * 6];
            int firstRow = indices[triangle * 6 + 1];
            int secondColumn = indices[triangle * 6 + 2];
            int secondRow = indices[triangle * 6 + 3];
            int thirdColumn = indices[triangle * 6 + 4];
            int thirdRow = indices[triangle * 6 + 5];

            var first = points[firstColumn][firstRow];
            var second = points[secondColumn][secondRow];
            var ax = second.X - first.X;
            var ay = second.Y - first.Y;
            var az = second.Z - first.Z;
            var third = points[thirdColumn][thirdRow];
            var bx = third.X - first.X;
            var by = third.Y - first.Y;
            var bz = third.Z - first.Z;

            // A triangle is left out when an edge's Y difference is negative infinity, for example
            // when the second or third point has Y at negative infinity and the first is finite.
            if (ay != float.NegativeInfinity && by != float.NegativeInfinity) {
                // Cross product
                var nx = ay * bz - az * by;
                var ny = az * bx - ax * bz;
                var nz = ax * by - ay * bx;
                var lengthSq = nx * nx + ny * ny + nz * nz;

                // Scaling the cross product n by -1 / |n|² flips it and leaves length 1 / |n|, so
                // larger triangles weigh less. With a = (1, 0, 0) and b = (0, 0, 1), n = (0, -1,
                // 0) becomes (0, 1, 0); doubling both edges gives (0, -4, 0), which becomes (0,
                // 0.25, 0). A degenerate triangle adds zero.
                if (lengthSq != 0) {
                    float scale = -1.0f / lengthSq;
                    nx *= scale;
                    ny *= scale;
                    nz *= scale;
                }

                sumX += nx;
                sumY += ny;
                sumZ += nz;
            }
        }

        // The sum is rescaled to magnitude length; a zero sum is returned as zero.
        float magnitude = (float)Math.Sqrt(sumX * sumX + sumY * sumY + sumZ * sumZ);

        if (magnitude != 0) {
            float factor = length / magnitude;
            sumX *= factor;
            sumY *= factor;
            sumZ *= factor;
        }

        return new Vector3(sumX, sumY, sumZ);
    }

    /// <summary>
    /// Same normal computation as mtrqo over a smaller set: at most four triangles, each made of
    /// the point and two of its four axis neighbors, written through a pointer into a 24-int array.
    /// The slots fit exactly the four interior triangles, so any added triangle needs a larger
    /// array first.
    /// </summary>
    private Vector3 mtrqp(int column, int row, Vector3[][] points, int lastColumn, int lastRow, float length)
    {
        var indices = new int[24];

        unsafe {
            // fixed pins indices so the garbage collector cannot move it while cursor points into
            // it.
            fixed (int* start = &indices[0]) {
                var cursor = start;

                if (column < lastColumn && row < lastRow) {
                    *(cursor++) = column;
                    *(cursor++) = row;
                    *(cursor++) = column + 1;
                    *(cursor++) = row;
                    *(cursor++) = column;
                    *(cursor++) = row + 1;

                    if (0 < column) {
                        *(cursor++) = column;
                        *(cursor++) = row;
                        *(cursor++) = column;
                        *(cursor++) = row + 1;
                        *(cursor++) = column - 1;
                        *(cursor++) = row;
                    }

                    if (0 < row) {
                        *(cursor++) = column;
                        *(cursor++) = row;
                        *(cursor++) = column;
                        *(cursor++) = row - 1;
                        *(cursor++) = column + 1;
                        *(cursor++) = row;

                        if (0 < column) {
                            *(cursor++) = column - 1;
                            *(cursor++) = row;
                            *(cursor++) = column;
                            *(cursor++) = row - 1;
                            *(cursor++) = column;
                            *(cursor++) = row;
                        }
                    }
                }
                else if (column == lastColumn) {
                    if (row < lastRow) {
                        *(cursor++) = column;
                        *(cursor++) = row;
                        *(cursor++) = column;
                        *(cursor++) = row + 1;
                        *(cursor++) = column - 1;
                        *(cursor++) = row;

                        if (0 < row) {
                            *(cursor++) = column;
                            *(cursor++) = row;
                            *(cursor++) = column - 1;
                            *(cursor++) = row;
                            *(cursor++) = column;
                            *(cursor++) = row - 1;
                        }
                    }
                    else {
                        *(cursor++) = column - 1;
                        *(cursor++) = row;
                        *(cursor++) = column;
                        *(cursor++) = row - 1;
                        *(cursor++) = column;
                        *(cursor++) = row;
                    }
                }
                else if (row == lastRow) {
                    *(cursor++) = column;
                    *(cursor++) = row;
                    *(cursor++) = column;
                    *(cursor++) = row - 1;
                    *(cursor++) = column + 1;
                    *(cursor++) = row;

                    if (0 < column) {
                        *(cursor++) = column;
                        *(cursor++) = row;
                        *(cursor++) = column - 1;
                        *(cursor++) = row;
                        *(cursor++) = column;
                        *(cursor++) = row - 1;
                    }
                }

                float sumX = 0;
                float sumY = 0;
                float sumZ = 0;
                // Pointer subtraction counts ints, not bytes, so used is the number of filled
                // slots, a multiple of 6.
                int used = (int)(cursor - start);

                for (int offset = 0; offset < used; offset += 6) {
                    // cursor is set from start for each triangle, since its earlier value only
                    // marked the end of the list.
                    cursor = start + offset;
                    int firstColumn = *cursor;
                    int firstRow = *(cursor + 1);
                    int secondColumn = *(cursor + 2);
                    int secondRow = *(cursor + 3);
                    int thirdColumn = *(cursor + 4);
                    int thirdRow = *(cursor + 5);

                    var first = points[firstColumn][firstRow];
                    var second = points[secondColumn][secondRow];
                    var ax = second.X - first.X;
                    var ay = second.Y - first.Y;
                    var az = second.Z - first.Z;
                    var third = points[thirdColumn][thirdRow];
                    var bx = third.X - first.X;
                    var by = third.Y - first.Y;
                    var bz = third.Z - first.Z;

                    // Triangles with a negative-infinity Y edge difference are skipped and the
                    // rest weighted by -1 / |n|², exactly as in mtrqo.
                    if (ay != float.NegativeInfinity && by != float.NegativeInfinity) {
                        // Cross product
                        var nx = ay * bz - az * by;
                        var ny = az * bx - ax * bz;
                        var nz = ax * by - ay * bx;
                        var lengthSq = nx * nx + ny * ny + nz * nz;

                        if (lengthSq != 0) {
                            var scale = -1.0f / lengthSq;
                            nx *= scale;
                            ny *= scale;
                            nz *= scale;
                        }

                        sumX += nx;
                        sumY += ny;
                        sumZ += nz;
                    }
                }

                var magnitude = (float)Math.Sqrt(sumX * sumX + sumY * sumY + sumZ * sumZ);

                if (magnitude != 0) {
                    float factor = length / magnitude;
                    sumX *= factor;
                    sumY *= factor;
                    sumZ *= factor;
                }

                return new Vector3(sumX, sumY, sumZ);
            }
        }
    }
}

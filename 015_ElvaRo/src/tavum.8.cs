/*
 * Builds, copies, transforms and edits mesh nodes (tavuf) for a Direct3D 11 renderer written
 * against SharpDX. Each node keeps its vertices in one of several typed arrays (rbfjp, rbfjq,
 * rbfjr, rbfjs, rbfju, rbfjv), with rbfjn naming the array in use, rbfkk holding the vertex count,
 * rbfkm a fixed per-type value, and rbfka/rbfkb holding index data. rbrce turns a column-by-row
 * grid of positions into such a node: it computes per-vertex normals through rbgak, hands
 * per-vertex or per-row work to the daofv and daofw containers, and can pass the result to
 * rbrbk/rbrbl for GPU objects. rbhpz later rewrites only the Y values of a grid node and takes its
 * parallel path when rbfka is set, which rbrce assigns. rbrcv clones nodes into new ones with a
 * reduced set of fields, rbhpy transforms node positions by a matrix into plain arrays, and rbrcj
 * writes floats into a mapped Direct3D buffer while holding a lock on the device context rbfnz.
 */
using SharpDX;
using SharpDX.Direct3D11;
using System;
using System.Threading.Tasks;

using MapMode = SharpDX.Direct3D11.MapMode;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using SharpDX.Direct3D;

using System.IO;

internal partial class tavum : RenderingEngineBase, tavwt
{
    /// <summary>
    /// Clones each node of avwyh into a fresh tavuf and hands the results back through avwyi as a
    /// new array. Only a subset of vertex fields is copied for each array type. Every clone is then
    /// passed to rbery by reference, so rbery may replace the entry.
    /// </summary>
    public override void rbrcv(ref tawbn[] avwyh, ref tawbn[] avwyi)
    {
        // If either array is null, nothing is copied and avwyi keeps its reference.
        if (avwyh == null || avwyi == null)
        {
            return;
        }
        // ConvertAll works here because a tawbn[] is also an object[] (array covariance). The cast
        // inside the lambda throws InvalidCastException as soon as an element is not a tavuf.
        tavuf[] origData = Array.ConvertAll<object, tavuf>(avwyh, (object x) => (tavuf)x);
        // The loop writes returnData[k] for every index of avwyh, so avwyi must be at least as
        // long as avwyh. The old avwyi entries are overwritten, not reused.
        tavuf[] returnData = Array.ConvertAll<object, tavuf>(avwyi, (object x) => (tavuf)x);
        int length = avwyh.Length;
        // White is packed once through rbhbh and reused as the vertex colour for the rbfjr and
        // rbfju copies.
        int color = (ColorRD.White).rbhbh();

        for (int k = 0; k < length; k++)
        {
            // Each clone is a new node bound to this engine. Apart from the topology rbfkj and the
            // chosen vertex array, it keeps whatever tavuf's constructor sets.
            returnData[k] = new tavuf(this);

            returnData[k].rbfkj = origData[k].rbfkj;

            // The branches are tried in the order rbfjp, rbfjr, rbfjs, rbfju, and only the first
            // non-null array is copied. A node with none of these four gets a clone carrying only
            // rbfkj, and rbery is not called for it.
            if (origData[k].rbfjp != null)
            {
                tavsk[] origVertexData = origData[k].rbfjp;
                int vertexLength = origVertexData.Length;
                returnData[k].rbfjp = new tavsk[vertexLength];
                tavsk[] vertexData = returnData[k].rbfjp;

                for (int i = 0; i < vertexLength; i++)
                {
                    // Only rbejo, rbejp and the X/Y of rbejq are copied. Any other fields of the
                    // new element keep their default values.
                    vertexData[i].rbejo = origVertexData[i].rbejo;
                    vertexData[i].rbejp = origVertexData[i].rbejp;

                    vertexData[i].rbejq.X = origVertexData[i].rbejq.X;
                    vertexData[i].rbejq.Y = origVertexData[i].rbejq.Y;
                }

                returnData[k].rbfjp = vertexData;
                // The count, the fixed rbfkm value and the rbfjn tag must match the array that was
                // just filled, because they are set per branch: 24 here, 12 for rbfjr and rbfjs,
                // and 28 for rbfju.
                returnData[k].rbfkk = vertexData.Length;
                returnData[k].rbfkm = 24;
                returnData[k].rbfjn = tavuf.ppejf.rbfjp;
                rbery(ref returnData[k]);
            }
            else if (origData[k].rbfjr != null)
            {
                tavsh[] origVertexData = origData[k].rbfjr;
                int vertexLength = origVertexData.Length;
                returnData[k].rbfjr = new tavsh[vertexLength];
                tavsh[] vertexData = returnData[k].rbfjr;

                for (int i = 0; i < vertexLength; i++)
                {
                    // Colour is forced to white instead of being copied from the source vertex.
                    vertexData[i].Color = color;
                    vertexData[i].rbejo = origVertexData[i].rbejo;
                    vertexData[i].rbejp = origVertexData[i].rbejp;                       
                }

                returnData[k].rbfjr = vertexData;
                returnData[k].rbfkk = vertexData.Length;
                returnData[k].rbfkm = 12;
                returnData[k].rbfjn = tavuf.ppejf.rbfjr;
                rbery(ref returnData[k]);
            }
            else if (origData[k].rbfjs != null)
            {
                tavsi[] origVertexData = origData[k].rbfjs;
                int vertexLength = origVertexData.Length;
                returnData[k].rbfjs = new tavsi[vertexLength];
                tavsi[] vertexData = returnData[k].rbfjs;

                for (int i = 0; i < vertexLength; i++)
                {                
                    // Only X and Y of rbejm are copied. Z and any other fields stay at their
                    // defaults.
                    vertexData[i].rbejm.X = origVertexData[i].rbejm.X;
                    vertexData[i].rbejm.Y = origVertexData[i].rbejm.Y;                       
                }

                returnData[k].rbfjs = vertexData;
                returnData[k].rbfkk = vertexData.Length;
                returnData[k].rbfkm = 12;
                returnData[k].rbfjn = tavuf.ppejf.rbfjs;
                rbery(ref returnData[k]);
            }
            else if (origData[k].rbfju != null)
            {
                tavsf[] origVertexData = origData[k].rbfju;
                int vertexLength = origVertexData.Length;
                returnData[k].rbfju = new tavsf[vertexLength];
                tavsf[] vertexData = returnData[k].rbfju;

                for (int i = 0; i < vertexLength; i++)
                {
                    // Here X, Y and Z of rbejm are all copied, and colour is again forced to
                    // white.
                    vertexData[i].Color = color;
                    vertexData[i].rbejm.X = origVertexData[i].rbejm.X;
                    vertexData[i].rbejm.Y = origVertexData[i].rbejm.Y;
                    vertexData[i].rbejm.Z = origVertexData[i].rbejm.Z;                       
                }

                returnData[k].rbfju = vertexData;
                returnData[k].rbfkk = vertexData.Length;
                returnData[k].rbfkm = 28;
                returnData[k].rbfjn = tavuf.ppejf.rbfju;
                rbery(ref returnData[k]);
            }
        }
        // Rebinds the caller's reference to the new array, so the caller sees the clones and not
        // the array it passed in.
        avwyi = returnData;
    }

    /// <summary>
    /// Transforms every vertex position (rbejm) of one node by the matrix avwyi. Results from rbfjq
    /// go to avwyj and results from rbfju go to avwyk. The output that does not apply is set to
    /// null. If the node has neither array, both outputs are left as they were.
    /// </summary>
    public override void rbhpy(tawbn avwyh, ref Matrix avwyi, ref Vector3[] avwyj, ref Vector3[] avwyk)
    {
        tavuf origData = avwyh as tavuf;
        // A node that is not a tavuf yields null for both outputs.
        if (origData == null)
        {
            avwyj = null;
            avwyk = null;
            return;
        }

        Vector3 vectori;
        if (origData.rbfjq != null)
        {
            avwyk = null;
            // avwyj's Length is read here, so avwyj must be non-null on this path. An array of the
            // right length is reused in place; any other length gets a new array.
            int length = origData.rbfjq.Length;
            if (length != avwyj.Length)
            {
                avwyj = new Vector3[length];
            }

            tavsl[] vertexMapped = origData.rbfjq;

            for (int k = 0; k < length; k++)
            {
                // Only X, Y and Z of the transformed result are stored. Each output element is
                // updated field by field, so a reused array keeps its identity.
                Vector3 vectort = new Vector3(vertexMapped[k].rbejm.X, vertexMapped[k].rbejm.Y, vertexMapped[k].rbejm.Z);
                Vector3.Transform(ref vectort, ref avwyi, out vectori);
                avwyj[k].X = vectori.X;
                avwyj[k].Y = vectori.Y;
                avwyj[k].Z = vectori.Z;
            }
        }
        else if (origData.rbfju != null)
        {
            // Same as the branch above for rbfju vertices, with avwyk as the output and avwyj
            // cleared.
            avwyj = null;
            int length = origData.rbfju.Length;
            if (length != avwyk.Length)
            {
                avwyk = new Vector3[length];
            }

            tavsf[] vertexMapped = origData.rbfju;

            for (int k = 0; k < length; k++)
            {
                Vector3 vectort = new Vector3(vertexMapped[k].rbejm.X, vertexMapped[k].rbejm.Y, vertexMapped[k].rbejm.Z);
                Vector3.Transform(ref vectort, ref avwyi, out vectori);
                avwyk[k].X = vectori.X;
                avwyk[k].Y = vectori.Y;
                avwyk[k].Z = vectori.Z;
            }
        }
    }

    /// <summary>
    /// Rewrites only the Y values of an existing grid node built on rbfju or rbfjq. If rbfka is
    /// set, the work is delegated to rbgha on a daofu container, one row at a time in parallel.
    /// Otherwise the heights are scrolled sequentially here. Passes with avwys false then call the
    /// matching follow-up helper (rbgbv or rbgbt).
    /// </summary>
    public override void rbhpz(ref tawbn avwyh, ref tawbn avwyi, ref tawbn avwyj, ref object avwyk, ref object avwyl, ref float[] avwym, ref tavvy avwyn, ref float[,] avwyo, int avwyp, int avwyq, int avwyr,
        bool avwys, bool avwyt, bool avwyu, bool avwyv)
    {
        // daofu carries the state that rbgha reads inside Parallel.For: the column count in rbggx,
        // avwyr in rbggy, the node in rbexb and, on the indexed path, the height row avwym in
        // rbggz.
        tavum.daofu dacontainer = new tavum.daofu();
        dacontainer.rbggx = avwyp;
        dacontainer.rbggy = avwyr;
        dacontainer.rbexb = avwyh as tavuf;
        tavuf invOrigData = avwyi as tavuf;
        tavuf GPUData = avwyj as tavuf;

        // Nodes with neither rbfju nor rbfjq are left untouched.
        if (dacontainer.rbexb.rbfju != null || dacontainer.rbexb.rbfjq != null)
        {
            if (dacontainer.rbexb.rbfka != null)
            {
                dacontainer.rbggz = avwym;

                // Parallel.For returns only after all avwyq rows have run, so the calls below see
                // every row's update.
                Parallel.For(0, avwyq, dacontainer.rbgha);

                // Setting avwys skips rbgbv. rbgbv receives the same array type the node uses,
                // plus the column count, the row count and avwyt.
                if (!avwys)
                {
                    if (dacontainer.rbexb.rbfju != null)
                    {
                        rbgbv<tavsf>(dacontainer.rbexb.rbfju, dacontainer.rbggx, avwyq, avwyt);
                    }
                    else
                    {
                        rbgbv<tavsl>(dacontainer.rbexb.rbfjq, dacontainer.rbggx, avwyq, avwyt);
                    }
                }

                if (invOrigData != null)
                {
                    invOrigData = dacontainer.rbexb;
                }
                else if (GPUData != null)
                {
                    GPUData = dacontainer.rbexb;
                }
                // When avwyu is set, rbrbk is called with avwyk already set to null. avwyl is
                // replaced by rbrbl's result unless avwyv is set, and avwyn becomes tavvy.rbelq.
                if (avwyu)
                {
                    avwyk = null;
                    rbrbk(avwyk, dacontainer.rbexb);
                    if (!avwyv)
                    {
                        avwyl = rbrbl(avwyl, dacontainer.rbexb);
                    }
                    avwyn = tavvy.rbelq;              
                }
                // rbiah is set on the indexed path before returning. The sequential path below
                // does not set it.
                dacontainer.rbexb.rbiah = true;
                return;
            }
            // Without indices, each row holds rbggx-1 cells of 6 vertices. Each cell's six Y
            // values are copied into the cell to its left. Example with rbggx=4: row 1 starts at
            // cell 3; x=1 copies vertices 24..29 into 18..23, then x=2 copies 30..35 into 24..29,
            // so the row moves one cell toward lower x.
            for (int y = 0; y < avwyq - 1; y++)
            {
                int yPlaneIndex = y * (dacontainer.rbggx - 1);
                for (int x = 1; x < dacontainer.rbggx - 1; x++)
                {
                    int vertIndex = (yPlaneIndex + x) * 6;
                    for (int vert = 0; vert < 6; vert++)
                    {
                        if (dacontainer.rbexb.rbfju != null)
                            dacontainer.rbexb.rbfju[vertIndex - 6 + vert].rbejm.Y = dacontainer.rbexb.rbfju[vertIndex + vert].rbejm.Y;
                        else
                            dacontainer.rbexb.rbfjq[vertIndex - 6 + vert].rbejm.Y = dacontainer.rbexb.rbfjq[vertIndex + vert].rbejm.Y;
                    }
                }
            }
            // The rightmost cell (x = rbggx-2) is then rebuilt. Its left edge comes from avwyo at
            // column x for rows y and y+1, and its right edge comes from the new column avwym at y
            // and y+1. With rbggx=4 and y=1, this writes vertices 30..35.
            for (int y = 0; y < avwyq - 1; y++)
            {
                int x = dacontainer.rbggx - 2;
                int vertIndex = (y * (dacontainer.rbggx - 1) + x) * 6;
                if (dacontainer.rbexb.rbfju != null)
                {
                    // Vertices 0-2 and 3-5 form the cell's two triangles. Vertices 3 and 4 repeat
                    // the heights of 2 and 1, so both triangles share that diagonal.
                    dacontainer.rbexb.rbfju[vertIndex].rbejm.Y = avwyo[x, y];
                    dacontainer.rbexb.rbfju[vertIndex + 1].rbejm.Y = avwym[y];
                    dacontainer.rbexb.rbfju[vertIndex + 2].rbejm.Y = avwyo[x, y + 1];
                    dacontainer.rbexb.rbfju[vertIndex + 3].rbejm.Y = dacontainer.rbexb.rbfju[vertIndex + 2].rbejm.Y;
                    dacontainer.rbexb.rbfju[vertIndex + 4].rbejm.Y = dacontainer.rbexb.rbfju[vertIndex + 1].rbejm.Y;
                    dacontainer.rbexb.rbfju[vertIndex + 5].rbejm.Y = avwym[y + 1];
                }
                else
                {
                    dacontainer.rbexb.rbfjq[vertIndex].rbejm.Y = avwyo[x, y];
                    dacontainer.rbexb.rbfjq[vertIndex + 1].rbejm.Y = avwym[y];
                    dacontainer.rbexb.rbfjq[vertIndex + 2].rbejm.Y = avwyo[x, y + 1];
                    dacontainer.rbexb.rbfjq[vertIndex + 3].rbejm.Y = dacontainer.rbexb.rbfjq[vertIndex + 2].rbejm.Y;
                    dacontainer.rbexb.rbfjq[vertIndex + 4].rbejm.Y = dacontainer.rbexb.rbfjq[vertIndex + 1].rbejm.Y;
                    dacontainer.rbexb.rbfjq[vertIndex + 5].rbejm.Y = avwym[y + 1];
                }
            }
                           
            // Unless avwys is set, rbgbt gets the edited array, avwyt, and whether the node's
            // topology is TriangleList. The return keeps the rbfjq call from also running.
            if (!avwys)
            {
                if (dacontainer.rbexb.rbfju != null)
                {
                    rbgbt<tavsf>(dacontainer.rbexb.rbfju, avwyt, dacontainer.rbexb.rbfkj == PrimitiveTopology.TriangleList);
                    return;
                }
                rbgbt<tavsl>(dacontainer.rbexb.rbfjq, avwyt, dacontainer.rbexb.rbfkj == PrimitiveTopology.TriangleList);
            }
        }
    }

    /// <summary>
    /// Writes a grid of floats into a Direct3D buffer, one float per 24-byte record starting 16
    /// bytes in. The values come from the jagged array avwyl when it is non-null, otherwise from
    /// avwym. avwyj sets the outer count and avwyi the inner count.
    /// </summary>
    public override void rbrcj(object avwyh, int avwyi, int avwyj, bool avwyk, ref double[][] avwyl, ref float[,] avwym)
    {
        SharpDX.Direct3D11.Buffer buffer = null;
        // The buffer is either the rbfiy buffer of a tavud wrapper or avwyh itself.
        if (avwyh is tavud)
        {
            buffer = (avwyh as tavud).rbfiy;
        }
        else
        {
            buffer = avwyh as SharpDX.Direct3D11.Buffer;
        }
        // A missing or disposed buffer means nothing is written.
        if (buffer == null || buffer.IsDisposed)
        {
            return;
        }
        
        // The lock serialises map, write and unmap on the shared device context rbfnz, so
        // concurrent callers cannot interleave them.
        lock (this.rbfnz)
        {
            DataStream dataStream;
            // WriteNoOverwrite keeps the existing buffer contents visible, so the bytes between
            // the written floats keep their previous values.
            this.rbfnz.MapSubresource(buffer, MapMode.WriteNoOverwrite, MapFlags.None, out dataStream);
            if (dataStream != null)
            {
                int constbufferoffset = 24;
                float value;
                int offsetRecord = 16;
                int pos = 0;
                for (int i = 0; i < avwyj; i++)
                {
                    for (int j = 0; j < avwyi; j++)
                    {
                        if (avwyl != null)
                        {
                            // avwyk switches avwyl between [j][i] and [i][j] indexing. The avwym
                            // fallback is always read as [j,i].
                            if (avwyk)
                            {
                                value = (float)avwyl[j][i];
                            }
                            else
                            {
                                value = (float)avwyl[i][j];
                            }
                        }
                        else
                        {
                            value = avwym[j, i];
                        }
                        // The float for loop position n = i*avwyi + j lands at byte 16 + 24*n. For
                        // example, the first three writes go to bytes 16, 40 and 64.
                        dataStream.Seek(offsetRecord, SeekOrigin.Begin);
                        dataStream.Write<float>(value);
                        pos = pos + 4;
                        offsetRecord = offsetRecord + constbufferoffset;
                    }
                }
                // The subresource is unmapped before the stream is disposed, and both happen
                // inside the lock.
                this.rbfnz.UnmapSubresource(buffer, 0);
                dataStream.Dispose();
            }
        }
    } // RbRCJ
    /// <summary>
    /// Computes a normal at grid point (avwyh, avwyi) of the position grid avwyj, where avwyk and
    /// avwyl are the largest column and row indices. It sums contributions from up to six
    /// neighbouring triangles and scales the sum to length avwym. Each triangle is stored as three
    /// (column, row) pairs in indicesArray, with the first pair as the origin; 36 ints hold the six
    /// triangles of the interior case.
    /// </summary>
    private Vector3 rbgaj(int avwyh, int avwyi, Vector3[][] avwyj, int avwyk, int avwyl, float avwym)
    {
        // Consider indices per vertex first
        int[] indicesArray = new int[36];
        int indicesCounter = 0;

        // Interior points add 1 triangle, 2 more if avwyh>0, 1 more if both indices are >0, and 2
        // more if avwyi>0. The last column adds up to 3, and the last row (before the last column)
        // adds up to 3. A point past both limits adds none and returns the zero vector.
        if (avwyh < avwyk && avwyi < avwyl)
        {
            indicesArray[indicesCounter++] = avwyh;
            indicesArray[indicesCounter++] = avwyi;
            indicesArray[indicesCounter++] = avwyh + 1;
            indicesArray[indicesCounter++] = avwyi;
            indicesArray[indicesCounter++] = avwyh;
            indicesArray[indicesCounter++] = avwyi + 1;
            if (0 < avwyh)
            {
                indicesArray[indicesCounter++] = avwyh - 1;
                indicesArray[indicesCounter++] = avwyi;
                indicesArray[indicesCounter++] = avwyh;
                indicesArray[indicesCounter++] = avwyi;
                indicesArray[indicesCounter++] = avwyh - 1;
                indicesArray[indicesCounter++] = avwyi + 1;

                indicesArray[indicesCounter++] = avwyh - 1;
                indicesArray[indicesCounter++] = avwyi + 1;
                indicesArray[indicesCounter++] = avwyh;
                indicesArray[indicesCounter++] = avwyi;
                indicesArray[indicesCounter++] = avwyh;
                indicesArray[indicesCounter++] = avwyi + 1;
            }
            if (0 < avwyh && 0 < avwyi)
            {
                indicesArray[indicesCounter++] = avwyh - 1;
                indicesArray[indicesCounter++] = avwyi;
                indicesArray[indicesCounter++] = avwyh;
                indicesArray[indicesCounter++] = avwyi - 1;
                indicesArray[indicesCounter++] = avwyh;
                indicesArray[indicesCounter++] = avwyi;
            }
            if (0 < avwyi)
            {
                indicesArray[indicesCounter++] = avwyh;
                indicesArray[indicesCounter++] = avwyi - 1;
                indicesArray[indicesCounter++] = avwyh + 1;
                indicesArray[indicesCounter++] = avwyi - 1;
                indicesArray[indicesCounter++] = avwyh;
                indicesArray[indicesCounter++] = avwyi;
                indicesArray[indicesCounter++] = avwyh;
                indicesArray[indicesCounter++] = avwyi;
                indicesArray[indicesCounter++] = avwyh + 1;
                indicesArray[indicesCounter++] = avwyi - 1;
                indicesArray[indicesCounter++] = avwyh + 1;
                indicesArray[indicesCounter++] = avwyi;
            }
        }
        else if (avwyh == avwyk)
        {
            if (avwyi < avwyl)
            {
                indicesArray[indicesCounter++] = avwyh - 1;
                indicesArray[indicesCounter++] = avwyi;
                indicesArray[indicesCounter++] = avwyh;
                indicesArray[indicesCounter++] = avwyi;
                indicesArray[indicesCounter++] = avwyh - 1;
                indicesArray[indicesCounter++] = avwyi + 1;

                indicesArray[indicesCounter++] = avwyh - 1;
                indicesArray[indicesCounter++] = avwyi + 1;
                indicesArray[indicesCounter++] = avwyh;
                indicesArray[indicesCounter++] = avwyi;
                indicesArray[indicesCounter++] = avwyh;
                indicesArray[indicesCounter++] = avwyi + 1;

                if (0 < avwyi)
                {
                    indicesArray[indicesCounter++] = avwyh - 1;
                    indicesArray[indicesCounter++] = avwyi;
                    indicesArray[indicesCounter++] = avwyh;
                    indicesArray[indicesCounter++] = avwyi - 1;
                    indicesArray[indicesCounter++] = avwyh;
                    indicesArray[indicesCounter++] = avwyi;
                }
            }
            else
            {
                // The corner (avwyk, avwyl) uses a single triangle formed from its left and lower
                // neighbours.
                indicesArray[indicesCounter++] = avwyh - 1;
                indicesArray[indicesCounter++] = avwyi;
                indicesArray[indicesCounter++] = avwyh;
                indicesArray[indicesCounter++] = avwyi - 1;
                indicesArray[indicesCounter++] = avwyh;
                indicesArray[indicesCounter++] = avwyi;
            }
        }
        else if (avwyi == avwyl)
        {
            indicesArray[indicesCounter++] = avwyh;
            indicesArray[indicesCounter++] = avwyi - 1;
            indicesArray[indicesCounter++] = avwyh + 1;
            indicesArray[indicesCounter++] = avwyi - 1;
            indicesArray[indicesCounter++] = avwyh;
            indicesArray[indicesCounter++] = avwyi;

            indicesArray[indicesCounter++] = avwyh;
            indicesArray[indicesCounter++] = avwyi;
            indicesArray[indicesCounter++] = avwyh + 1;
            indicesArray[indicesCounter++] = avwyi - 1;
            indicesArray[indicesCounter++] = avwyh + 1;
            indicesArray[indicesCounter++] = avwyi;

            if (0 < avwyh)
            {
                indicesArray[indicesCounter++] = avwyh - 1;
                indicesArray[indicesCounter++] = avwyi;
                indicesArray[indicesCounter++] = avwyh;
                indicesArray[indicesCounter++] = avwyi - 1;
                indicesArray[indicesCounter++] = avwyh;
                indicesArray[indicesCounter++] = avwyi;
            }
        }
        float xSum = 0;
        float ySum = 0;
        float zSum = 0;

        // Each triangle takes six ints, so the triangle count is indicesCounter / 6.
        int nTriangles = indicesCounter / 6;
        for (int i = 0; i < nTriangles; i++)
        {
            int xCoord = indicesArray[i * 6];
            int yCoord = indicesArray[i * 6 + 1];
            int xCoord2 = indicesArray[i * 6 + 2];
            int yCoord2 = indicesArray[i * 6 + 3];
            int xCoord3 = indicesArray[i * 6 + 4];
            int yCoord3 = indicesArray[i * 6 + 5];
            // The edges run from the origin to the second and third vertices. A triangle is
            // skipped when either edge's Y difference is negative infinity, which happens when
            // that target's Y is negative infinity and the origin's Y is finite.
            Vector3 originalVector = avwyj[xCoord][yCoord];
            Vector3 firstTarget = avwyj[xCoord2][yCoord2];
            float firstTargetX = firstTarget.X - originalVector.X;
            float firstTargetY = firstTarget.Y - originalVector.Y;
            float firstTargetZ = firstTarget.Z - originalVector.Z;
            Vector3 secondTarget = avwyj[xCoord3][yCoord3];
            float secondTargetX = secondTarget.X - originalVector.X;
            float secondTargetY = secondTarget.Y - originalVector.Y;
            float secondTargetZ = secondTarget.Z - originalVector.Z;

            // Missing triangle case
            if (firstTargetY != float.NegativeInfinity && secondTargetY != float.NegativeInfinity)
            {
                // Cross product formula: U x V
                float firstCrossProductValue = firstTargetY * secondTargetZ - firstTargetZ * secondTargetY;
                float secondCrossProductValue = firstTargetZ * secondTargetX - firstTargetX * secondTargetZ;
                float thirdCrossProductValue = firstTargetX * secondTargetY - firstTargetY * secondTargetX;
                // This is the squared length of the cross product, not the length itself.
                float magnitude = (firstCrossProductValue * firstCrossProductValue + secondCrossProductValue * secondCrossProductValue + thirdCrossProductValue * thirdCrossProductValue);

                if (magnitude != 0)
                {
                    // Multiplying by -1/|c|² reverses the cross product and leaves it with length
                    // 1/|c|, so smaller triangles weigh more. Example: c = (0,2,0) gives magnitude
                    // 4 and a contribution of (0,-0.5,0). A zero cross product is added as zero.
                    float inverseMagnitude = -1.0f / magnitude;
                    firstCrossProductValue *= inverseMagnitude;
                    secondCrossProductValue *= inverseMagnitude;
                    thirdCrossProductValue *= inverseMagnitude;
                }
                xSum += firstCrossProductValue;
                ySum += secondCrossProductValue;
                zSum += thirdCrossProductValue;
            }
        }
        // The sum is rescaled to length avwym, so a negative avwym flips the normal. Example: a
        // sum of (0,-3,0) with avwym=1 becomes (0,1,0)... more precisely, (0,-3,0) is scaled by
        // 1/3 to (0,-1,0), and avwym=-1 turns it into (0,1,0). A zero sum is returned unchanged.
        float result = (float)Math.Sqrt(xSum * xSum + ySum * ySum + zSum * zSum);
        if (result != 0)
        {
            float normalization = avwym / result;
            xSum *= normalization;
            ySum *= normalization;
            zSum *= normalization;
        }
        Vector3 returnable = new Vector3(xSum, ySum, zSum);
        return returnable;
    } // RbGAJ

    /// <summary>
    /// A lighter form of rbgaj that rbrce uses. It sums at most four triangles (24 ints): interior
    /// points add 1, plus 1 if avwyh&gt;0, plus 1 if avwyi&gt;0, plus 1 if both are &gt;0. Most
    /// triangles use (avwyh, avwyi) itself as the origin. Per-triangle weighting and the final
    /// scaling to length avwym are the same as in rbgaj.
    /// </summary>
    private unsafe Vector3 rbgak(int avwyh, int avwyi, Vector3[][] avwyj, int avwyk, int avwyl, float avwym)
    {
        // Consider indices per vertex first
        int[] indicesArray = new int[24];
        int indicesCounter = 0;

        // fixed pins indicesArray so the pointer writes stay valid. aarray advances one int per
        // write, and its distance from tabix later gives the number of ints written.
        fixed (int* tabix = indicesArray)
        {
            int* aarray = tabix;
            if (avwyh < avwyk && avwyi < avwyl)
            {
                *aarray++ = avwyh;
                *aarray++ = avwyi;
                *aarray++ = avwyh + 1;
                *aarray++ = avwyi;
                *aarray++ = avwyh;
                *aarray++ = avwyi + 1;
                if (0 < avwyh)
                {
                    *aarray++ = avwyh;
                    *aarray++ = avwyi;
                    *aarray++ = avwyh;
                    *aarray++ = avwyi + 1;
                    *aarray++ = avwyh - 1;
                    *aarray++ = avwyi;
                }
                if (0 < avwyi)
                {
                    *aarray++ = avwyh;
                    *aarray++ = avwyi;
                    *aarray++ = avwyh;
                    *aarray++ = avwyi - 1;
                    *aarray++ = avwyh + 1;
                    *aarray++ = avwyi;

                    if (0 < avwyh)
                    {
                        *aarray++ = avwyh - 1;
                        *aarray++ = avwyi;
                        *aarray++ = avwyh;
                        *aarray++ = avwyi - 1;
                        *aarray++ = avwyh;
                        *aarray++ = avwyi;
                    }
                }
            }
            else if (avwyh == avwyk)
            {
                // On the last column, the point uses its upper and left neighbours while rows
                // remain, plus one triangle toward the row below when avwyi>0. The corner falls to
                // the single-triangle else case.
                if (avwyi < avwyl)
                {
                    *aarray++ = avwyh;
                    *aarray++ = avwyi;
                    *aarray++ = avwyh;
                    *aarray++ = avwyi + 1;
                    *aarray++ = avwyh - 1;
                    *aarray++ = avwyi;

                    if (0 < avwyi)
                    {
                        *aarray++ = avwyh;
                        *aarray++ = avwyi;
                        *aarray++ = avwyh - 1;
                        *aarray++ = avwyi;
                        *aarray++ = avwyh;
                        *aarray++ = avwyi - 1;
                    }
                }
                else
                {
                    *aarray++ = avwyh - 1;
                    *aarray++ = avwyi;
                    *aarray++ = avwyh;
                    *aarray++ = avwyi - 1;
                    *aarray++ = avwyh;
                    *aarray++ = avwyi;
                }
            }
            else if (avwyi == avwyl)
            {
                *aarray++ = avwyh;
                *aarray++ = avwyi;
                *aarray++ = avwyh;
                *aarray++ = avwyi - 1;
                *aarray++ = avwyh + 1;
                *aarray++ = avwyi;

                if (0 < avwyh)
                {
                    *aarray++ = avwyh;
                    *aarray++ = avwyi;
                    *aarray++ = avwyh - 1;
                    *aarray++ = avwyi;
                    *aarray++ = avwyh;
                    *aarray++ = avwyi - 1;
                }
            }
            float xSum = 0;
            float ySum = 0;
            float zSum = 0;

            // Pointer subtraction counts ints, not bytes. Two triangles give 12.
            indicesCounter = (int)(aarray - tabix);

            for (int i = 0; i < indicesCounter; i += 6)
            {
                // aarray is rebased to the start of each six-int triangle, so indexed reads stay
                // within that triangle.
                aarray = (tabix + i);
                int xCoord = *aarray;
                int yCoord = aarray[1];
                int xCoord2 = aarray[2];
                int yCoord2 = aarray[3];
                int xCoord3 = aarray[4];
                int yCoord3 = aarray[5];
                Vector3 originalVector = avwyj[xCoord][yCoord];
                Vector3 firstTarget = avwyj[xCoord2][yCoord2];
                float firstTargetX = firstTarget.X - originalVector.X;
                float firstTargetY = firstTarget.Y - originalVector.Y;
                float firstTargetZ = firstTarget.Z - originalVector.Z;
                Vector3 secondTarget = avwyj[xCoord3][yCoord3];
                float secondTargetX = secondTarget.X - originalVector.X;
                float secondTargetY = secondTarget.Y - originalVector.Y;
                float secondTargetZ = secondTarget.Z - originalVector.Z;

                // Missing triangle case
                if (firstTargetY != float.NegativeInfinity && secondTargetY != float.NegativeInfinity)
                {
                    // Cross product formula: U x V
                    float firstCrossProductValue = firstTargetY * secondTargetZ - firstTargetZ * secondTargetY;
                    float secondCrossProductValue = firstTargetZ * secondTargetX - firstTargetX * secondTargetZ;
                    float thirdCrossProductValue = firstTargetX * secondTargetY - firstTargetY * secondTargetX;
                    // Negative infinity in an edge's Y difference skips the triangle, exactly as
                    // in rbgaj. The contribution is again -c/|c|².
                    float magnitude = (firstCrossProductValue * firstCrossProductValue + secondCrossProductValue * secondCrossProductValue + thirdCrossProductValue * thirdCrossProductValue);

                    if (magnitude != 0)
                    {
                        float inverseMagnitude = -1.0f / magnitude;
                        firstCrossProductValue *= inverseMagnitude;
                        secondCrossProductValue *= inverseMagnitude;
                        thirdCrossProductValue *= inverseMagnitude;
                    }
                    xSum += firstCrossProductValue;
                    ySum += secondCrossProductValue;
                    zSum += thirdCrossProductValue;
                }
            }
            // The sum is scaled to length avwym; a zero sum gives the zero vector.
            float result = (float)Math.Sqrt(xSum * xSum + ySum * ySum + zSum * zSum);
            if (result != 0)
            {
                float normalization = avwym / result;
                xSum *= normalization;
                ySum *= normalization;
                zSum *= normalization;
            }

            Vector3 returnable = new Vector3(xSum, ySum, zSum);
            return returnable;
        }
    } // RbGAK
    /// <summary>
    /// Builds or refreshes the mesh node in avwyh from the position grid avwys. avwyq gives the
    /// columns and avwyr the rows. The vertex array is chosen by mode avwyj; texture coordinates
    /// come from avwyu or an even spacing, and normals come from rbgak unless avwzd is set. Index
    /// arrays are rebuilt unless the previous ones can be kept. Afterwards avwyi and avwyh refer to
    /// the same node, and when avwyw is set, GPU objects are produced through rbrbk/rbrbl.
    /// </summary>
    public override void rbrce(ref tawbn avwyh, ref tawbn avwyi, jjbmd avwyj, int avwyk, ColorRD avwyl, tavws avwym, int avwyn,
        bool avwyo, bool avwyp, int avwyq, int avwyr, ref Vector3[][] avwys, ref int[] avwyt, Vector2[][] avwyu, int avwyv, bool avwyw,
        ref int avwyx, ref int avwyy, ref int avwyz, ref int avwza, bool avwzb, bool avwzc, bool avwzd, bool avwze, bool avwzf, bool avwzg,
        ref object avwzh, ref object avwzi, ref tavvy avwzj, float[,] avwzk)
    {
        // daofv holds the state shared with its delegates rbghi, rbghj and, through daofw, rbghl:
        // the column count, the strip flag, avwzk, the engine and the target node.
        tavum.daofv dacontainer = new tavum.daofv();
        dacontainer.rbghc = avwyq;
        dacontainer.rbghd = avwzg;
        dacontainer.rbggs = avwzk;
        dacontainer.rbewe = this;

        dacontainer.rbexb = null;
        // An existing tavuf is refilled in place. Otherwise a new node is created with
        // TriangleStrip or TriangleList topology, depending on avwzg, and written back to the
        // caller.
        if (avwyh is tavuf)
        {
            dacontainer.rbexb = avwyh as tavuf;
        }
        else
        {
            dacontainer.rbexb = new tavuf(this);
            dacontainer.rbexb.rbfkj = dacontainer.rbghd ? PrimitiveTopology.TriangleStrip : PrimitiveTopology.TriangleList;
            avwyh = dacontainer.rbexb;
        }

        // These are the largest row and column indices, which rbgak uses to detect the last row
        // and the last column.
        dacontainer.rbggi = avwyr - 1;
        dacontainer.rbggh = dacontainer.rbghc - 1;

        bool useVertexBuffer4 = false;

        dacontainer.rbghh = avwyj == jjbmd.rbgrq;

        uint[] prevIndices = null;

        tavuf MgnData2 = null;
        // prevIndices comes from the previous node when it is a tavuf, otherwise from the target
        // itself. It is reattached when the index data is reused.
        if (avwyi is tavuf)
        {
            MgnData2 = avwyi as tavuf;
        }
        else
        {
            MgnData2 = dacontainer.rbexb;
        }

        if (MgnData2 != null)
        {
            prevIndices = MgnData2.rbfka;
        }

        // The vertex count avwyk is taken as given. The array below is reallocated only when its
        // length differs, so an array of the right length keeps its old contents until it is
        // overwritten.
        dacontainer.rbexb.rbfkk = avwyk;
        // Mode rbgte uses rbfjq vertices, drops rbfju and rbfkb, and switches the grid fill below
        // to the useVertexBuffer4 path.
        if (avwyj == jjbmd.rbgte)
        {
            dacontainer.rbexb.rbfju = null;
            if (dacontainer.rbexb.rbfjq == null || dacontainer.rbexb.rbfjq.Length != avwyk)
            {
                dacontainer.rbexb.rbfjq = new tavsl[avwyk];
            }

            dacontainer.rbexb.rbfkm = 36;
            dacontainer.rbexb.rbfjn = tavuf.ppejf.rbfjq;
            dacontainer.rbexb.rbfkb = null;

            useVertexBuffer4 = true;
        }
        else if ((avwyj == jjbmd.rbihf || avwyj == jjbmd.rbgth || avwyj == jjbmd.rbgrr) || dacontainer.rbghh)
        {
            // These modes, and rbgrq (recorded in rbghh), use rbfju vertices and drop rbfjq and
            // rbfkb.
            dacontainer.rbexb.rbfjq = null;
            if (dacontainer.rbexb.rbfju == null || dacontainer.rbexb.rbfju.Length != avwyk)
            {
                dacontainer.rbexb.rbfju = new tavsf[avwyk];
            }

            dacontainer.rbexb.rbfkm = 28;
            dacontainer.rbexb.rbfjn = tavuf.ppejf.rbfju;
            dacontainer.rbexb.rbfkb = null;
            if (!useVertexBuffer4)
            {
                // Every rbfju vertex starts with the packed colour avwyl.
                int abOriColor = avwyl.rbhbh();
                for (int k = 0; k < avwyk; k++)
                {
                    dacontainer.rbexb.rbfju[k].Color = abOriColor;
                }
            }
        }

        SharpDX.Direct3D11.Buffer GPUData2 = avwzi as SharpDX.Direct3D11.Buffer;

        // The existing indices are kept only when avwyx equals avwyz, avwyy equals avwza, the
        // buffer in avwzi is live, and avwze is set. In that case no index arrays are allocated
        // and rbghi is not called.
        dacontainer.rbghg = (MgnData2 != null && avwyx == avwyz && avwyy == avwza && GPUData2 != null && !GPUData2.IsDisposed) && avwze;
        dacontainer.rbggo = null;
        dacontainer.rbghb = null;
        if (!dacontainer.rbghg)
        {
            // Decide size of buffer using generic formula
            int resizingValue = (avwyr - 2) * (dacontainer.rbghc + 1) + (avwyr) * (dacontainer.rbghc) + avwyr - 2;
            // The strip index array gets (rows-2)*(cols+1) + rows*cols + rows - 2 entries. For
            // example, rows=3 and cols=4 give 1*5 + 12 + 1 = 18. The other array rbghb holds
            // avwyv*3 entries whatever the topology.
            if (dacontainer.rbghd)
            {
                dacontainer.rbggo = new uint[resizingValue];
            }

            // Actual index locations!
            dacontainer.rbghb = new uint[avwyv * 3];
        }

        // rbghf turns normal computation on unless avwzd is set.
        dacontainer.rbghf = !avwzd;
        bool revert = !avwzb;
        if (avwzc)
        {
            revert = !revert;
        }
        // revert ends up true exactly when avwzb equals avwzc, and it then makes rbfan -1. rbfan
        // is the length passed to rbgak, so it decides the direction of the normals.
        dacontainer.rbfan = revert ? -1.0f : 1.0f;
        dacontainer.rbghe = avwys;
        
        #region TRIANGLESTRIP and Non-conic Vertex Filling

        // The grid is laid out row by row at index column + row*cols. The four cases below differ
        // in whether the U and V texture coordinates are mirrored, chosen by avwyo and avwyp.
        if (useVertexBuffer4)
        {
            float xSize = 1.0f;
            float ySize = 1.0f;
            // Without avwyu, texture coordinates step evenly from 0 to 1. For example, cols=5
            // gives a U step of 0.25. One column or one row would divide by zero.
            float xActual = xSize / (dacontainer.rbghc - 1);
            float yActual = ySize / (avwyr - 1);
            bool lbFrontClockwiseVisible = avwyo;
            bool lbCullFace = avwyp;

            if (lbFrontClockwiseVisible && lbCullFace)
            {
                for (int y = 0; y < avwyr; y++)
                {
                    for (int x = 0; x < dacontainer.rbghc; x++)
                    {
                        // Example: with 4 columns, column 2 of row 1 is vertex 6.
                        int vertIndex = x + y * dacontainer.rbghc;
                        dacontainer.rbexb.rbfjq[vertIndex].rbejm = avwys[x][y];
                        if (avwyu != null)
                        {
                            // With both flags set, U is mirrored (1-u) and V is kept.
                            dacontainer.rbexb.rbfjq[vertIndex].rbejt.X = 1.0f - avwyu[x][y].X;
                            dacontainer.rbexb.rbfjq[vertIndex].rbejt.Y = avwyu[x][y].Y;
                        }
                        else
                        {
                            dacontainer.rbexb.rbfjq[vertIndex].rbejt.X = xSize - x * xActual;
                            dacontainer.rbexb.rbfjq[vertIndex].rbejt.Y = y * yActual;
                        }
                        if (dacontainer.rbghf)
                        {
                            // rbgak always receives the column index first and reads the shared
                            // grid rbghe.
                            dacontainer.rbexb.rbfjq[vertIndex].rbejn = rbgak(x, y, dacontainer.rbghe, dacontainer.rbggh, dacontainer.rbggi, dacontainer.rbfan);
                        }

                        if (!dacontainer.rbghg)
                        {
                            // rbghi runs once per vertex, but only while index data is being
                            // rebuilt.
                            dacontainer.rbghi(x, y);
                        }
                    }
                }
            }
            else if (lbFrontClockwiseVisible && !lbCullFace)
            {
                // Here the outer loop runs over rows and the inner loop over columns, named x and
                // y in reverse. The vertex index is the same column + row*cols, and both U and V
                // are mirrored.
                for (int x = 0; x < avwyr; x++)
                {
                    for (int y = 0; y < dacontainer.rbghc; y++)
                    {
                        int vertIndex = y + x * dacontainer.rbghc;
                        dacontainer.rbexb.rbfjq[vertIndex].rbejm = avwys[y][x];
                        if (avwyu != null)
                        {
                            dacontainer.rbexb.rbfjq[vertIndex].rbejt.X = 1.0f - avwyu[y][x].X;
                            dacontainer.rbexb.rbfjq[vertIndex].rbejt.Y = 1.0f - avwyu[y][x].Y;
                        }
                        else
                        {
                            dacontainer.rbexb.rbfjq[vertIndex].rbejt.X = xSize - y * xActual;
                            dacontainer.rbexb.rbfjq[vertIndex].rbejt.Y = ySize - x * yActual;
                        }
                        if (dacontainer.rbghf)
                        {
                            dacontainer.rbexb.rbfjq[vertIndex].rbejn = rbgak(y, x, dacontainer.rbghe, dacontainer.rbggh, dacontainer.rbggi, dacontainer.rbfan);
                        }

                        if (!dacontainer.rbghg)
                        {
                            dacontainer.rbghi(y, x);
                        }
                    }
                }
            }
            else if (!lbFrontClockwiseVisible && lbCullFace)
            {
                for (int y = 0; y < avwyr; y++)
                {
                    for (int x = 0; x < dacontainer.rbghc; x++)
                    {
                        int vertIndex = x + y * dacontainer.rbghc;
                        dacontainer.rbexb.rbfjq[vertIndex].rbejm = avwys[x][y];
                        if (avwyu != null)
                        {
                            // With avwyp set and avwyo clear, texture coordinates are used
                            // unmirrored.
                            dacontainer.rbexb.rbfjq[vertIndex].rbejt.X = avwyu[x][y].X;
                            dacontainer.rbexb.rbfjq[vertIndex].rbejt.Y = avwyu[x][y].Y;
                        }
                        else
                        {
                            dacontainer.rbexb.rbfjq[vertIndex].rbejt.X = x * xActual;
                            dacontainer.rbexb.rbfjq[vertIndex].rbejt.Y = y * yActual;
                        }
                        if (dacontainer.rbghf)
                        {
                            dacontainer.rbexb.rbfjq[vertIndex].rbejn = rbgak(x, y, dacontainer.rbghe, dacontainer.rbggh, dacontainer.rbggi, dacontainer.rbfan);
                        }

                        if (!dacontainer.rbghg)
                        {
                            dacontainer.rbghi(x, y);
                        }
                    }
                }
            }
            else
            {
                for (int y = 0; y < avwyr; y++)
                {
                    for (int x = 0; x < dacontainer.rbghc; x++)
                    {
                        int vertIndex = x + y * dacontainer.rbghc;
                        dacontainer.rbexb.rbfjq[vertIndex].rbejm = avwys[x][y];
                        if (avwyu != null)
                        {
                            dacontainer.rbexb.rbfjq[vertIndex].rbejt.X = avwyu[x][y].X;
                            // With neither flag, V is mirrored. This is the only case that sets
                            // each vertex's colour to avwyl.
                            dacontainer.rbexb.rbfjq[vertIndex].rbejt.Y = 1.0f - avwyu[x][y].Y;
                        }
                        else
                        {
                            dacontainer.rbexb.rbfjq[vertIndex].rbejt.X = x * xActual;
                            dacontainer.rbexb.rbfjq[vertIndex].rbejt.Y = ySize - y * yActual;
                        }
                        if (dacontainer.rbghf)
                        {
                            dacontainer.rbexb.rbfjq[vertIndex].rbejn = rbgak(x, y, dacontainer.rbghe, dacontainer.rbggh, dacontainer.rbggi, dacontainer.rbfan);
                        }
                        dacontainer.rbexb.rbfjq[vertIndex].Color = avwyl.rbhbh();
                        if (!dacontainer.rbghg)
                        {
                            dacontainer.rbghi(x, y);
                        }
                    }
                }
            }
        }
        else if (avwyj == jjbmd.rbihg)
        {
            // Mode rbihg clears every other vertex and index array, keeps rbfjv sized to avwyk,
            // and fills it through rbghj, one call per row in parallel.
            dacontainer.rbexb.rbfjr = null;
            dacontainer.rbexb.rbfjs = null;
            dacontainer.rbexb.rbfjt = null;
            dacontainer.rbexb.rbfju = null;
            dacontainer.rbexb.rbfjp = null;
            dacontainer.rbexb.rbfjq = null;
            dacontainer.rbexb.rbfkb = null;
            if (dacontainer.rbexb.rbfjv == null || dacontainer.rbexb.rbfjv.Length != avwyk)
            {
                dacontainer.rbexb.rbfjv = new tavsg[avwyk];
            }
            dacontainer.rbexb.rbfkm = 28;
            dacontainer.rbexb.rbfjn = tavuf.ppejf.rbfjv;
            Parallel.For(0, avwyr, dacontainer.rbghj);
        }
        else
        {
            // Every other mode fills rbfju through daofw.rbghl, one call per row in parallel, with
            // avwyt supplied as rbghk.
            tavum.daofw dacontainer2 = new tavum.daofw();
            dacontainer2.rbewi = dacontainer;
            dacontainer2.rbewi.rbexb.rbfjn = tavuf.ppejf.rbfju;

            dacontainer2.rbghk = avwyt;
            Parallel.For(0, avwyr, dacontainer2.rbghl);
        }

        #endregion

        if (!dacontainer.rbghg)
        {
            if (dacontainer.rbghd)
            {
                // Strip meshes use the strip array as rbfka and keep rbghb in rbfkb. List meshes
                // use rbghb as rbfka and store what tavul.rbfnn derives from it in rbfkb.
                dacontainer.rbexb.rbfka = dacontainer.rbggo;
                dacontainer.rbexb.rbfkb = dacontainer.rbghb;
            }
            else
            {
                dacontainer.rbexb.rbfka = dacontainer.rbghb;
                dacontainer.rbexb.rbfkb = tavul.rbfnn(dacontainer.rbghb);
            }
            // Recording the current sizes lets the next call compare avwyx/avwyy with avwyz/avwza
            // and reuse the indices.
            avwyx = avwyz;
            avwyy = avwza;
        }
        else
        {
            // Reused indices come from the previous node. rbfkb stays as the branch above left it.
            dacontainer.rbexb.rbfka = prevIndices;
        }

        // When avwze is clear, the node is passed through rbqzo and the result becomes the target.
        // The old node is first handed to tavul.rbfni. Because rbghg requires avwze, indices on
        // this path were always rebuilt.
        if (!avwze)
        {
            tawbn newNode = (tavuf)(object)rbqzo((tawbn)dacontainer.rbexb);
            tavul.rbfni(dacontainer.rbexb);
            avwyh = dacontainer.rbexb = (tavuf)(object)newNode;

            // Unless avwzd is set, the vertices are post-processed with the same revert flag used
            // for the normals: rbeva for rbfjq, rbgbt for rbfju.
            if (!avwzd)
            {
                if (useVertexBuffer4)
                {
                    rbeva(dacontainer.rbexb.rbfjq, revert, true);
                }
                else
                {
                    rbgbt<tavsf>(dacontainer.rbexb.rbfju, revert, dacontainer.rbexb.rbfkj == PrimitiveTopology.TriangleList);
                }
            }
        }

        // The previous node is passed to tawbn.rbgkz only when it differs from the result, and
        // avwyi then points to the same node as avwyh.
        if (!object.ReferenceEquals(avwyi, avwyh))
        {
            tawbn.rbgkz(avwyi);
        }
        avwyi = avwyh;

        dacontainer.rbexb.rbiah = true;

        // avwzh is handed to rbrbk with the node. A new buffer from rbrbl is stored both in avwzi
        // and in rbfke when the indices were rebuilt or the old buffer was disposed.
        if (avwyw)
        {
            rbrbk(avwzh, avwyh);
            if (!dacontainer.rbghg || (GPUData2 != null && GPUData2.IsDisposed))
            {
                dacontainer.rbexb.rbfke = (avwzi = rbrbl(GPUData2, avwyh)) as SharpDX.Direct3D11.Buffer;
            }
            // avwzj reports the kind of result: rbelt for rbfjq meshes, rbels for rebuilt strips,
            // and rbelq otherwise. The & evaluates both flags, with the same outcome as &&.
            if (useVertexBuffer4)
            {
                avwzj = tavvy.rbelt;
            }
            else if (!dacontainer.rbghg & dacontainer.rbghd)
            {
                avwzj = tavvy.rbels;
            }
            else
            {
                avwzj = tavvy.rbelq;
            }
        }
    }
} // EOF CLS

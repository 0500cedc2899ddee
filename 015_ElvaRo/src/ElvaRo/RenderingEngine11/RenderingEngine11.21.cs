/*
 * Builds and scrolls the Direct3D 11 vertex and index data for a 3D surface grid, and patches
 * per-vertex values inside an existing GPU vertex buffer. MakeSurfaceSeriesDrawData3D fills a
 * DrawData11 with one vertex per grid point in row-major order (vertex = column + row * columns).
 * It computes per-vertex normals from neighbouring triangles, builds or reuses the index array,
 * can expand it to a non-indexed list, and uploads the result to buffers.
 * UpdateSurfaceGridSeries3DDrawData later scrolls that layout one column toward column 0 and
 * writes incoming heights into the last column. UpdateValueFieldsInVertexBuffer rewrites only the
 * value float of each 28-byte vertex, which matches the PalettedByValue layout.
 */
using System;
using System.Collections.Concurrent;
using ElvaRo.RenderingEngine;
using System.Drawing;
using SharpDX;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using SharpDX.DXGI;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Runtime.InteropServices;


namespace ElvaRo.RenderingEngine11
{
    internal partial class RenderingEngine11 : RenderingEngineBase, ElvaRo.RenderingDefinitions.IDebugRE
    {
        #region Grid methods


          /// <summary>
        /// Update the high velocity data parts . This includes updating the vertex buffers and normals.
        /// </summary>
        public override void UpdateSurfaceGridSeries3DDrawData(ref DrawData sourceData, ref DrawData surface, ref DrawData surfaceCache, ref object vbStaticSurface, ref object ibStaticSurface, ref float[] aCoordsWY, ref ElvaRo.RenderingDefinitions.DrawDataType3D drawDataType, ref float[,] aSurfaceData, int iColCount, int iRowCount, int iNewDataCopyCount, bool suppressLighting, bool bOppositeNormals, bool bUseVertexBuffers, bool bUseExistingIndexBuffers)
        {
            // The vertex arrays of sourceData are edited in place through its DrawData11 form, so
            // every holder of that object sees the scroll; surface and surfaceCache are cast the
            // same way.
            DrawData11 dd = sourceData as DrawData11;
            DrawData11 ddSurface = surface as DrawData11;
            DrawData11 ddSurfaceCache = surfaceCache as DrawData11;
            {
                // Only V3NCI (coloured) or TV3 (textured) vertices are scrolled, and when both are
                // null nothing happens. Wherever both are tested below, V3NCI is checked first and
                // wins.
                if (dd.V3NCI != null || dd.TV3 != null)
                {
                    // A non-null Index means one vertex per grid point laid out as column + row *
                    // iColCount, so scrolling is a move inside each row. Without it, vertices come
                    // six per cell and whole cells are shifted.
                    if (dd.Index != null)
                    {
                       /******************************Parallel***************************************/
                        float[] aCoordsWYNonRef = aCoordsWY;
                        // aCoordsWY is a ref parameter, which a lambda may not capture, so the
                        // delegate reads the local copy of the reference made just above.
                        Parallel.For(0, iRowCount, delegate(int iVertexRow)
                        {
                            // Each row touches only its own iColCount vertices, so rows running in
                            // parallel write disjoint ranges.
                            int iBaseVertexPointer = iVertexRow * (iColCount);
                            // Moves height and normal one column down: column c takes column c +
                            // 1's values, while X and Z stay, so the grid is fixed and the heights
                            // scroll toward column 0. With iColCount = 4, row 2 copies index 9 to
                            // 8, 10 to 9, and 11 to 10.
                            for (int i = 1; i < iColCount; i++)
                            {
                                int idx = iBaseVertexPointer + i;
                                if (dd.V3NCI != null)
                                {
                                    dd.V3NCI[idx - 1].Position.Y = dd.V3NCI[idx].Position.Y;
                                    dd.V3NCI[idx - 1].Normal = dd.V3NCI[idx].Normal;
                                }
                                else
                                {
                                    dd.TV3[idx - 1].Position.Y = dd.TV3[idx].Position.Y;
                                    dd.TV3[idx - 1].Normal = dd.TV3[idx].Normal;
                                }
                            }
                            // Only the first iNewDataCopyCount rows get a new last-column height
                            // from aCoordsWY, which holds one height per row. The other rows keep
                            // their old last-column height, which after the shift also sits in the
                            // column before it.
                            if (iVertexRow < iNewDataCopyCount)
                            {
                                int pos = iBaseVertexPointer + iColCount - 1;
                                if (dd.V3NCI != null)
                                    dd.V3NCI[pos].Position.Y = aCoordsWYNonRef[iVertexRow];
                                else
                                    dd.TV3[pos].Position.Y = aCoordsWYNonRef[iVertexRow];
                            }
                        });

                        /******************************Parallel***************************************/

                        if (!suppressLighting)
                        {
                            // The shift leaves the last column's normal untouched and moves
                            // edge-computed normals into the neighbouring columns, so the outer
                            // columns are recalculated here. Interior normals travel with their
                            // heights.
                            if (dd.V3NCI != null)
                            {
                                CalculateAvgNormalsForFirstColumnAndLastTwoColumns<Vector3Normal3ColorInt>(dd.V3NCI, iColCount, iRowCount, bOppositeNormals);
                            }
                            else
                            {
                                CalculateAvgNormalsForFirstColumnAndLastTwoColumns<TextureVector3>(dd.TV3, iColCount, iRowCount, bOppositeNormals);
                            }
                        }
                        if (ddSurface != null) ddSurface = dd; else if (ddSurfaceCache != null) ddSurfaceCache = dd;
                        // With vertex buffers, the edited vertices are re-uploaded and the index
                        // buffer is rebuilt only when the caller is not reusing one. drawDataType
                        // tells the caller whether to draw textured or plain triangle lists.
                        if (bUseVertexBuffers)
                        {
                            vbStaticSurface = null;
                            StoreVertexBufferDataFrom3DVertices(vbStaticSurface, dd, false);
                            if (!bUseExistingIndexBuffers)
                                ibStaticSurface = StoreIndexBufferDataFromIndices(ibStaticSurface, dd, false);
                            drawDataType = dd.TV3 != null ? ElvaRo.RenderingDefinitions.DrawDataType3D.TexturedTriangleListPrimitives : ElvaRo.RenderingDefinitions.DrawDataType3D.TriangleListPrimitives;
                        }
                        // Set after every indexed scroll, whether or not vertex buffers were used.
                        dd.IndexDataDirty = true;
                    }
                    else
                    {
                        // Non-indexed layout: each cell has six vertices, and cell k of cell row i
                        // starts at 6 * (i * (iColCount - 1) + k). Copying the six heights of cell
                        // k onto cell k - 1 scrolls one column. Example: with iColCount = 4 there
                        // are 3 cells per row, and in cell row 1, cell 2 (vertices 30 to 35) is
                        // copied onto cell 1 (24 to 29).
                        for (int i = 0; i < iRowCount - 1; i++)
                        {
                            int iBaseQuadPointer = i * (iColCount - 1);
                            for (int k = 1; k < iColCount - 1; k++)
                            {
                                int idxV2 = 6 * (iBaseQuadPointer + k);
                                for (int l = 0; l < 6; l++)
                                {
                                    if (dd.V3NCI != null)
                                        dd.V3NCI[idxV2 - 6 + l].Position.Y = dd.V3NCI[idxV2 + l].Position.Y;
                                    else
                                        dd.TV3[idxV2 - 6 + l].Position.Y = dd.TV3[idxV2 + l].Position.Y;
                                }
                            }
                        }
                        // Rebuilds the last cell of each cell row (v = iColCount - 2). Its
                        // triangles are (column v row i, new row i, column v row i+1) and (column
                        // v row i+1, new row i, new row i+1), with column v heights from
                        // aSurfaceData and new ones from aCoordsWY. Example: iColCount = 4 and
                        // cell row 1 give idx = (1 * 3 + 2) * 6 = 30.
                        for (int i = 0; i < iRowCount - 1; i++)
                        {
                            int v = iColCount - 2;
                            int idx = (i * (iColCount - 1) + v) * 6;
                            if (dd.V3NCI != null)
                            {
                                //last quad
                                dd.V3NCI[idx].Position.Y = aSurfaceData[v, i];
                                dd.V3NCI[idx + 1].Position.Y = aCoordsWY[i];
                                dd.V3NCI[idx + 2].Position.Y = aSurfaceData[v, i + 1];
                                // Vertices 3 and 4 repeat vertices 2 and 1 because the second
                                // triangle shares that edge with the first.
                                dd.V3NCI[idx + 3].Position.Y = dd.V3NCI[idx + 2].Position.Y;
                                dd.V3NCI[idx + 4].Position.Y = dd.V3NCI[idx + 1].Position.Y;
                                dd.V3NCI[idx + 5].Position.Y = aCoordsWY[i + 1];
                            }
                            else
                            {
                                //last quad
                                dd.TV3[idx].Position.Y = aSurfaceData[v, i];
                                dd.TV3[idx + 1].Position.Y = aCoordsWY[i];
                                dd.TV3[idx + 2].Position.Y = aSurfaceData[v, i + 1];
                                dd.TV3[idx + 3].Position.Y = dd.TV3[idx + 2].Position.Y;
                                dd.TV3[idx + 4].Position.Y = dd.TV3[idx + 1].Position.Y;
                                dd.TV3[idx + 5].Position.Y = aCoordsWY[i + 1];
                            }
                        }
                        // Only heights moved here, not normals, so with lighting on every triangle
                        // normal is recomputed from the new positions. The triangle-list flag
                        // comes from the current topology.
                        if (!suppressLighting)
                        {
                            if (dd.V3NCI != null)
                                CalculateNormalsForNonIndexedTriangles<Vector3Normal3ColorInt>(dd.V3NCI, bOppositeNormals, dd.PrimitiveTopology == SharpDX.Direct3D.PrimitiveTopology.TriangleList);
                            else
                                CalculateNormalsForNonIndexedTriangles<TextureVector3>(dd.TV3, bOppositeNormals, dd.PrimitiveTopology == SharpDX.Direct3D.PrimitiveTopology.TriangleList);
                        }
                    }

                }
            }
        }
        #endregion

        /// <summary>
        /// Overwrites only the per-vertex value float inside an existing vertex buffer and leaves
        /// positions and normals as they are. Accepts either a BufferWrapper or a raw Buffer.
        /// </summary>
        public override void UpdateValueFieldsInVertexBuffer(Object vertexBuffer, int sizeX, int sizeY, bool columnFirst, ref double[][] aFastValuesData, ref float[,] aData)
        {
            SharpDX.Direct3D11.Buffer buffer = null;
            if (vertexBuffer is BufferWrapper) buffer = (vertexBuffer as BufferWrapper).Buffer; else buffer = vertexBuffer as SharpDX.Direct3D11.Buffer;


            // A missing or disposed buffer is skipped without error.
            if (buffer == null || buffer.IsDisposed)
                return;

            // The device context is shared with other rendering calls, so mapping, writing and
            // unmapping all happen under its lock.
            lock (m_context)
            {
                DataStream stream;
                // WriteNoOverwrite keeps the buffer's current contents in the mapping, which lets
                // the loop touch only the value fields. A discard map would leave the other bytes
                // undefined.
                DataBox dataBox = m_context.MapSubresource(buffer, SharpDX.Direct3D11.MapMode.WriteNoOverwrite, SharpDX.Direct3D11.MapFlags.None, out stream);
                if (stream != null)
                {
                    // Each vertex is 28 bytes wide and the value field sits 24 bytes into it, so
                    // the k-th value written lands at byte 24 + 28*k. For example, the third
                    // vertex's value goes at 24 + 28*2 = 80.
                    int stride = 28;
                    float val;
                    int offset = 24;
                    int iRelOffset = 0;
                    // Vertices are visited row by row (j outer, i inner), so the k-th value
                    // belongs to vertex i + j * sizeX, the order MakeSurfaceSeriesDrawData3D uses.
                    // aFastValuesData takes priority over aData when given, and columnFirst picks
                    // [column][row] or [row][column] indexing.
                    for (int j = 0; j < sizeY; j++)
                    {
                        for (int i = 0; i < sizeX; i++)
                        {
                            if (aFastValuesData != null)
                            {
                                if (columnFirst)
                                    val = (float)aFastValuesData[i][j];
                                else
                                    val = (float)aFastValuesData[j][i];
                            }
                            else
                                val = aData[i, j];
                            // Each value is placed by an absolute seek, so the bytes between value
                            // fields are never written.
                            stream.Seek(offset, SeekOrigin.Begin);

                            stream.Write<float>(val);

                            iRelOffset += 4;
                            offset += stride;
                        }
                    }
                    // Unmaps subresource 0, the whole buffer, before the stream is disposed.
                    this.m_context.UnmapSubresource(buffer, 0);
                    stream.Dispose();
                }
            }
        }

        #region Surface 3D methods
        // This version of Calculate normal is more accurate, less steppy. But is heavy heavy.
        private Vector3 CalculateNormal_orig(int vertexCol, int vertexRow, Vector3[][] coords, int cellCols, int cellRows, float direction)
        {
            // Builds a vertex normal from up to six surrounding triangles. Each triangle's cross
            // product of its two edges from the first corner is divided by its squared length and
            // negated, then all are summed and scaled to length |direction|. Vertices are
            // coords[column][row]; cellCols and cellRows are cell counts, so columns run 0 to
            // cellCols. The 36 ints hold six triangles of three (column, row) pairs.
            int[] indexes = new int[6 * 6];
            int count = 0;
            // Interior vertex (before the last column and row): the triangle to the right and
            // below is always used, two more for a left column, one for up-left and two for an
            // upper row. Column 0, row 0 uses one triangle; a vertex with both neighbours uses all
            // six, filling the array.
            if (vertexCol < cellCols && vertexRow < cellRows)
            {
                indexes[count++] = vertexCol;
                indexes[count++] = vertexRow;
                indexes[count++] = vertexCol + 1;
                indexes[count++] = vertexRow;
                indexes[count++] = vertexCol;
                indexes[count++] = vertexRow + 1;

                if (0 < vertexCol) // Left
                {
                    indexes[count++] = vertexCol - 1;
                    indexes[count++] = vertexRow;
                    indexes[count++] = vertexCol;
                    indexes[count++] = vertexRow;
                    indexes[count++] = vertexCol - 1;
                    indexes[count++] = vertexRow + 1;

                    indexes[count++] = vertexCol - 1;
                    indexes[count++] = vertexRow + 1;
                    indexes[count++] = vertexCol;
                    indexes[count++] = vertexRow;
                    indexes[count++] = vertexCol;
                    indexes[count++] = vertexRow + 1;
                }
                if (0 < vertexCol && 0 < vertexRow)
                {
                    indexes[count++] = vertexCol - 1;
                    indexes[count++] = vertexRow;
                    indexes[count++] = vertexCol;
                    indexes[count++] = vertexRow - 1;
                    indexes[count++] = vertexCol;
                    indexes[count++] = vertexRow;
                }
                if (0 < vertexRow) // Up
                {
                    indexes[count++] = vertexCol;
                    indexes[count++] = vertexRow - 1;
                    indexes[count++] = vertexCol + 1;
                    indexes[count++] = vertexRow - 1;
                    indexes[count++] = vertexCol;
                    indexes[count++] = vertexRow;

                    indexes[count++] = vertexCol;
                    indexes[count++] = vertexRow;
                    indexes[count++] = vertexCol + 1;
                    indexes[count++] = vertexRow - 1;
                    indexes[count++] = vertexCol + 1;
                    indexes[count++] = vertexRow;
                }
            }
            else
            {
                // Last column: with a row below, the two triangles to the left, plus one up-left
                // triangle when a row above exists. The far corner, last row too, uses only the
                // up-left triangle.
                if (vertexCol == cellCols)
                {
                    if (vertexRow < cellRows) // Right
                    {
                        indexes[count++] = vertexCol - 1;
                        indexes[count++] = vertexRow;
                        indexes[count++] = vertexCol;
                        indexes[count++] = vertexRow;
                        indexes[count++] = vertexCol - 1;
                        indexes[count++] = vertexRow + 1;

                        indexes[count++] = vertexCol - 1;
                        indexes[count++] = vertexRow + 1;
                        indexes[count++] = vertexCol;
                        indexes[count++] = vertexRow;
                        indexes[count++] = vertexCol;
                        indexes[count++] = vertexRow + 1;

                        if (0 < vertexRow)
                        {
                            indexes[count++] = vertexCol - 1;
                            indexes[count++] = vertexRow;
                            indexes[count++] = vertexCol;
                            indexes[count++] = vertexRow - 1;
                            indexes[count++] = vertexCol;
                            indexes[count++] = vertexRow;
                        }
                    }
                    else
                    {
                        indexes[count++] = vertexCol - 1;
                        indexes[count++] = vertexRow;
                        indexes[count++] = vertexCol;
                        indexes[count++] = vertexRow - 1;
                        indexes[count++] = vertexCol;
                        indexes[count++] = vertexRow;
                    }
                }

                else if (vertexRow == cellRows) // Down
                {
                    // Last row but not last column: the two triangles above and to the right, plus
                    // one up-left triangle when a left column exists.
                    indexes[count++] = vertexCol;
                    indexes[count++] = vertexRow - 1;
                    indexes[count++] = vertexCol + 1;
                    indexes[count++] = vertexRow - 1;
                    indexes[count++] = vertexCol;
                    indexes[count++] = vertexRow;

                    indexes[count++] = vertexCol;
                    indexes[count++] = vertexRow;
                    indexes[count++] = vertexCol + 1;
                    indexes[count++] = vertexRow - 1;
                    indexes[count++] = vertexCol + 1;
                    indexes[count++] = vertexRow;


                    if (0 < vertexCol)
                    {
                        indexes[count++] = vertexCol - 1;
                        indexes[count++] = vertexRow;
                        indexes[count++] = vertexCol;
                        indexes[count++] = vertexRow - 1;
                        indexes[count++] = vertexCol;
                        indexes[count++] = vertexRow;
                    }
                }
            }

            // A vertex that matches none of the cases above leaves count at 0, and the zero vector
            // is returned.
            float nrmlX = 0, nrmlY = 0, nrmlZ = 0;
            float nrmlXNorm;
            // count / 6 is the number of collected triangles.
            for (int i = 0; i < count / 6; ++i)
            {
                int col1 = indexes[i * 6], row1 = indexes[i * 6 + 1], col2 = indexes[i * 6 + 2], row2 = indexes[i * 6 + 3], col3 = indexes[i * 6 + 4], row3 = indexes[i * 6 + 5];
                Vector3 v1 = coords[col1][row1];
                Vector3 v2 = coords[col2][row2];

                float v12X = v2.X - v1.X;
                float v12Y = v2.Y - v1.Y;
                float v12Z = v2.Z - v1.Z;
                v2 = coords[col3][row3];
                float v13X = v2.X - v1.X;
                float v13Y = v2.Y - v1.Y;
                float v13Z = v2.Z - v1.Z;

                // A triangle whose edge height difference is negative infinity is left out of the
                // sum.
                if (v12Y != float.NegativeInfinity && v13Y != float.NegativeInfinity)
                {
                    float normalX = v12Y * v13Z - v12Z * v13Y;
                    float normalY = v12Z * v13X - v12X * v13Z;
                    float normalZ = v12X * v13Y - v12Y * v13X;
                    // Dividing by the squared length gives each triangle a normal of length 1 /
                    // |cross|, so smaller triangles weigh more. Example: a cross product of (0, 2,
                    // 0) has denom 4 and becomes (0, -0.5, 0). A degenerate triangle (denom 0)
                    // adds nothing.
                    float denom = normalX * normalX + normalY * normalY + normalZ * normalZ;
                    if (denom != 0)
                    {
                        denom = -1 / denom;
                        normalX = normalX * denom;
                        normalY = normalY * denom;
                        normalZ = normalZ * denom;
                    }

                    nrmlX += normalX;
                    nrmlY += normalY;
                    nrmlZ += normalZ;
                }
            }
            // The sum is rescaled to length |direction|, so direction = -1 points the normal to
            // the other side. Example: sum (0, -3, 4) has length 5, and direction -1 gives (0,
            // 0.6, -0.8). A zero sum stays zero.
            nrmlXNorm = (float)Math.Sqrt(nrmlX * nrmlX + nrmlY * nrmlY + nrmlZ * nrmlZ);

            if (nrmlXNorm != 0)
            {
                float factor = direction / nrmlXNorm;

                nrmlX = nrmlX * factor;
                nrmlY = nrmlY * factor;
                nrmlZ = nrmlZ * factor;
            }

            Vector3 nrml = new Vector3(nrmlX, nrmlY, nrmlZ);
            return nrml;
        }

        // This is faster. Has less steps in the normals.
        private unsafe Vector3 CalculateAverageNormal(int vertexCol, int vertexRow, Vector3[][] coords, int cellCols, int cellRows, float direction)
        {
            // Same weighting as CalculateNormal_orig but with at most four triangles, one per
            // adjacent cell, so 24 ints suffice. pi advances past each (column, row) pair written,
            // and its distance from p later gives how many were written.
            int[] indexes = new int[4 * 6];
            fixed (int* p = &indexes[0])
            {
                int* pi = p;

                // Interior vertex: (v, right, below) always. A left column adds (v, below, left),
                // an upper row adds (v, above, right), and both together add (left, above, v).
                // Column 0, row 0 uses one triangle; a vertex with both neighbours uses four.
                if (vertexCol < cellCols && vertexRow < cellRows)
                {
                    *pi++ = vertexCol; *pi++ = vertexRow;
                    *pi++ = vertexCol + 1; *pi++ = vertexRow;
                    *pi++ = vertexCol; *pi++ = vertexRow + 1;

                    if (0 < vertexCol) // Left
                    {
                        *pi++ = vertexCol; *pi++ = vertexRow;
                        *pi++ = vertexCol; *pi++ = vertexRow + 1;
                        *pi++ = vertexCol - 1; *pi++ = vertexRow;
                    }
                    if (0 < vertexRow) // Up
                    {
                        *pi++ = vertexCol; *pi++ = vertexRow;
                        *pi++ = vertexCol; *pi++ = vertexRow - 1;
                        *pi++ = vertexCol + 1; *pi++ = vertexRow;
                        if (0 < vertexCol) // Left
                        {
                            *pi++ = vertexCol - 1; *pi++ = vertexRow;
                            *pi++ = vertexCol; *pi++ = vertexRow - 1;
                            *pi++ = vertexCol; *pi++ = vertexRow;
                        }
                    }
                }
                else
                {
                    // Last column: (v, below, left), plus (v, left, above) when a row above
                    // exists; the far corner uses only (left, above, v). Last row: (v, above,
                    // right), plus (v, left, above) when a left column exists.
                    if (vertexCol == cellCols)
                    {
                        if (vertexRow < cellRows) // Right
                        {
                            *pi++ = vertexCol; *pi++ = vertexRow;
                            *pi++ = vertexCol; *pi++ = vertexRow + 1;
                            *pi++ = vertexCol - 1; *pi++ = vertexRow;

                            if (0 < vertexRow)
                            {
                                *pi++ = vertexCol; *pi++ = vertexRow;
                                *pi++ = vertexCol - 1; *pi++ = vertexRow;
                                *pi++ = vertexCol; *pi++ = vertexRow - 1;
                            }
                        }
                        else
                        {
                            {
                                *pi++ = vertexCol - 1; *pi++ = vertexRow;
                                *pi++ = vertexCol; *pi++ = vertexRow - 1;
                                *pi++ = vertexCol; *pi++ = vertexRow;
                            }
                        }
                    }
                    else if (vertexRow == cellRows) // Down
                    {
                        *pi++ = vertexCol; *pi++ = vertexRow;
                        *pi++ = vertexCol; *pi++ = vertexRow - 1;
                        *pi++ = vertexCol + 1; *pi++ = vertexRow;
                        if (0 < vertexCol)
                        {
                            *pi++ = vertexCol; *pi++ = vertexRow;
                            *pi++ = vertexCol - 1; *pi++ = vertexRow;
                            *pi++ = vertexCol; *pi++ = vertexRow - 1;
                        }
                    }
                }

                float nrmlXAdd = 0, nrmlYAdd = 0, nrmlZAdd = 0;
                // iMax is the count of ints written, six per triangle. For a vertex matching no
                // case it is 0, and the zero vector is returned.
                int iMax = (int)(pi - p);

                for (int i = 0; i < iMax; i += 6)
                {
                    pi = p + i;
                    int col1 = *pi, row1 = pi[1], col2 = pi[2], row2 = pi[3], col3 = pi[4], row3 = pi[5];
                    Vector3 v1 = coords[col1][row1];
                    Vector3 v2 = coords[col2][row2];

                    float v12X = v2.X - v1.X;
                    float v12Y = v2.Y - v1.Y;
                    float v12Z = v2.Z - v1.Z;
                    v2 = coords[col3][row3];
                    float v13X = v2.X - v1.X;
                    float v13Y = v2.Y - v1.Y;
                    float v13Z = v2.Z - v1.Z;




                    // As in CalculateNormal_orig, triangles with a negative-infinity height
                    // difference are skipped.
                    if (v12Y != float.NegativeInfinity && v13Y != float.NegativeInfinity)
                    {
                        float normalX = v12Y * v13Z - v12Z * v13Y;
                        float normalY = v12Z * v13X - v12X * v13Z;
                        float normalZ = v12X * v13Y - v12Y * v13X;
                        float denom = normalX * normalX + normalY * normalY + normalZ * normalZ;
                        if (denom != 0)
                        {
                            // Scaling by -1 / squared length flips each triangle normal and
                            // weights it by the inverse of its length. Example: cross (3, 0, 4)
                            // has denom 25 and becomes (-0.12, 0, -0.16).
                            denom = -1 / denom;
                            normalX = normalX * denom;
                            normalY = normalY * denom;
                            normalZ = normalZ * denom;
                        }

                        nrmlXAdd += normalX;
                        nrmlYAdd += normalY;
                        nrmlZAdd += normalZ;



                    }
                }

                float nrmlNorm = (float)Math.Sqrt(nrmlXAdd * nrmlXAdd + nrmlYAdd * nrmlYAdd + nrmlZAdd * nrmlZAdd);

                // direction / length brings the sum to unit length on the side chosen by the sign
                // of direction.
                if (nrmlNorm != 0)
                {
                    float factor = direction / nrmlNorm;

                    nrmlXAdd *= factor;
                    nrmlYAdd *= factor;
                    nrmlZAdd *= factor;
                }

                Vector3 nrml = new Vector3(nrmlXAdd, nrmlYAdd, nrmlZAdd);

                return nrml;
            }
        }





        public override void MakeSurfaceSeriesDrawData3D(ref ElvaRo.RenderingEngine.DrawData ddSurface, ref ElvaRo.RenderingEngine.DrawData ddSurfaceCache, SurfaceFillStyle fillStyle, int vertexCount, ElvaRo.RenderingDefinitions.ColorRD baseColor, ElvaRo.RenderingDefinitions.IBitmapData image, int imageAlpha, bool bitmapFlipH, bool bitmapFlipV, int vertexCols, int vertexRows, ref Vector3[][] aGridCoordsW, ref int[] aSurfacePointColors, Vector2[][] aTextureVectors, int triangleCount, bool useVertexBuffers, ref int cacheSurfaceSizeX, ref int cacheSurfaceSizeZ, ref int sizeX, ref int sizeZ, bool primarySurfaceSideLit, bool zAxisReversed, bool suppressLighting, bool useIndexedTriangleList, bool isSmoothShading, bool bUseTriangleStrip, ref object vbStaticSurface, ref object ibStaticSurface, ref ElvaRo.RenderingDefinitions.DrawDataType3D staticSurfaceDrawDataType, float[,] values)
        {
            // ddSurface is reused when it already is a DrawData11. Only a newly created object
            // takes its topology from bUseTriangleStrip, so an existing one keeps the topology it
            // was made with.
            DrawData11 dd;
            if (ddSurface is DrawData11)
                dd = ddSurface as DrawData11;
            else
            {
                dd = new DrawData11(this);

                dd.PrimitiveTopology = (bUseTriangleStrip) ? SharpDX.Direct3D.PrimitiveTopology.TriangleStrip : SharpDX.Direct3D.PrimitiveTopology.TriangleList;
                ddSurface = dd;
            }


            // Cell counts are one less than vertex counts, and the normal routine takes cell
            // counts.
            int iCellRows = vertexRows - 1;

            int iCellCols = vertexCols - 1;

            bool bTexturedOrPhotoOrImage = false;
            bool bSourcePointColors = fillStyle == SurfaceFillStyle.FromSurfacePoints;
            uint[] indiceCache = null;
            DrawData11 ddCache = null;
            // The cache falls back to dd itself. Its Index array is held so it can be attached
            // again when the grid size hasn't changed.
            if (ddSurfaceCache is DrawData11)
                ddCache = ddSurfaceCache as DrawData11;
            else
                ddCache = dd;
            if (ddCache != null)
                indiceCache = ddCache.Index;

            dd.VertexCount = vertexCount;
            // Bitmap fill uses 36-byte TextureVector3 vertices. The array is reallocated only when
            // the vertex count changes; otherwise it is overwritten in place.
            if (fillStyle == SurfaceFillStyle.Bitmap)
            {
                dd.V3NCI = null;

                if ((dd.TV3 == null) || dd.TV3.Length != vertexCount)
                    dd.TV3 = new TextureVector3[vertexCount];
                dd.VertexStride = 36;
                dd.CurrentVectorSource = DrawData11.VectorSource.TV3;
                dd.OriginalIndex = null;
                bTexturedOrPhotoOrImage = true;
            }

            else if (fillStyle == SurfaceFillStyle.PalettedByY || fillStyle == SurfaceFillStyle.None || fillStyle == SurfaceFillStyle.Toned || bSourcePointColors)
            {
                // Colour fills use 28-byte Vector3Normal3ColorInt vertices, first painted with the
                // base colour, and FromSurfacePoints replaces that colour per vertex later.
                // bTexturedOrPhotoOrImage is still false at this point, so the painting always
                // runs.
                dd.TV3 = null;

                if ((dd.V3NCI == null) || dd.V3NCI.Length != vertexCount)
                    dd.V3NCI = new Vector3Normal3ColorInt[vertexCount];
                dd.VertexStride = 28;
                dd.CurrentVectorSource = DrawData11.VectorSource.V3NCI;
                dd.OriginalIndex = null;
                if (!bTexturedOrPhotoOrImage)
                {
                    int iBaseColor = baseColor.ToArgb();
                    for (int i = 0; i < vertexCount; ++i)
                    {
                        dd.V3NCI[i].Color = iBaseColor;
                    }
                }
            }

            SharpDX.Direct3D11.Buffer bufferInc = ibStaticSurface as SharpDX.Direct3D11.Buffer;
            // Indices are reused only when a cache exists, the size matches the cached size, the
            // cached index buffer is alive and an indexed triangle list is wanted. Otherwise new
            // arrays are sized here.
            bool bUseExistingIndexBuffers = ((ddCache != null) && (cacheSurfaceSizeX == sizeX) && (cacheSurfaceSizeZ == sizeZ) && (bufferInc != null) && !bufferInc.IsDisposed) && useIndexedTriangleList;
            uint[] aIndices = null, aIndexTriangleList = null;
            if (!bUseExistingIndexBuffers)
            {
                // Strip index count for R vertex rows and C columns is (R - 2)(C + 1) + R*C + R -
                // 2; for R = C = 3 that is 4 + 9 + 1 = 14. The triangle list always gets
                // triangleCount * 3 entries.
                int indexSizeStrip = (vertexRows - 2) * (vertexCols + 1) + vertexRows * vertexCols + vertexRows - 2;
                if (bUseTriangleStrip)
                    aIndices = new uint[indexSizeStrip];
                aIndexTriangleList = new uint[triangleCount * 3];
            }

            // The lit side flips when primarySurfaceSideLit is false and flips again when the Z
            // axis is reversed. For example, a lit primary side with reversed Z gives fDirection =
            // -1.
            bool bCalculateNormals = !suppressLighting;
            bool bReverseSurfaceSide = !primarySurfaceSideLit;
            if (zAxisReversed)
                bReverseSurfaceSide = !bReverseSurfaceSide;
            float fDirection = bReverseSurfaceSide ? -1.0f : 1.0f;

            // Local copy of the ref parameter's reference, because lambdas cannot capture ref
            // parameters.
            Vector3[][] gridCoords = aGridCoordsW;

            // Writes the indices for grid point (i, j) into a six-slot block at 6 * (i + j *
            // iCellCols). A triangle list gets (v, v + vertexCols, v + 1), and rows after the
            // first also get (v - vertexCols + 1, v + 1, v - vertexCols). Example: vertexCols = 4,
            // i = 1, j = 1 gives v = 5, slot 24, and triangles (5, 9, 6) and (2, 6, 1).
            void fillIndices(int i, int j)
            {
                int iQuadIdx = i + j * (iCellCols);
                int iIdx = bUseTriangleStrip ? iQuadIdx * 6 : 6 * iQuadIdx;
                int iTriSplitCount = 0;
                int iVertex = i + j * vertexCols;

                // Strip mode writes two entries per point, the vertex in the next row and the next
                // vertex in this row, at the start of the same six-slot block.
                if (bUseTriangleStrip)
                {
                    //Vertex split version
                    aIndices[iQuadIdx * 6 + iTriSplitCount] = (uint)(iVertex + vertexCols);
                    ++iTriSplitCount;
                    aIndices[iQuadIdx * 6 + iTriSplitCount] = (uint)(vertexCols * j + i + 1);
                    ++iTriSplitCount;
                }
                else
                {
                    aIndexTriangleList[iIdx + iTriSplitCount] = (uint)iVertex;
                    ++iTriSplitCount;
                    aIndexTriangleList[iIdx + iTriSplitCount] = (uint)(iVertex + vertexCols);
                    ++iTriSplitCount;
                    aIndexTriangleList[iIdx + iTriSplitCount] = (uint)(iVertex + 1);
                    ++iTriSplitCount;

                    if (j != 0)
                    {
                        aIndexTriangleList[iIdx + iTriSplitCount] = (uint)(iVertex - vertexCols + 1);
                        ++iTriSplitCount;
                        aIndexTriangleList[iIdx + iTriSplitCount] = (uint)(iVertex + 1);
                        ++iTriSplitCount;
                        aIndexTriangleList[iIdx + iTriSplitCount] = (uint)(iVertex - vertexCols);
                        ++iTriSplitCount;
                    }
                }
            }

            // Without aTextureVectors, coordinates are spread evenly with deltaU = 1 / (vertexCols
            // - 1): with 5 columns, column 1 gets U = 0.25, or 0.75 when flipped horizontally. V
            // is mirrored (1 - v) unless bitmapFlipV is set, and U is mirrored only when
            // bitmapFlipH is set.
            if (bTexturedOrPhotoOrImage)
            {
                float fMaxU = 1.0f;
                float fMaxV = 1.0f;
                float deltaU = fMaxU / (vertexCols - 1);
                float deltaV = fMaxV / (vertexRows - 1);

                if (bitmapFlipH && bitmapFlipV)
                {
                    // Both flips: U mirrored, V as given.
                    for (int iVertexRow = 0; iVertexRow < vertexRows; ++iVertexRow)
                    {
                        for (int iVertexCol = 0; iVertexCol < vertexCols; ++iVertexCol)
                        {
                            int iVertex = iVertexCol + iVertexRow * vertexCols;
                            dd.TV3[iVertex].Position = aGridCoordsW[iVertexCol][iVertexRow];
                            if (aTextureVectors != null)
                            {
                                dd.TV3[iVertex].Tuv.X = 1.0f - aTextureVectors[iVertexCol][iVertexRow].X;
                                dd.TV3[iVertex].Tuv.Y = aTextureVectors[iVertexCol][iVertexRow].Y;
                            }
                            else
                            {
                                dd.TV3[iVertex].Tuv.X = fMaxU - iVertexCol * deltaU;
                                dd.TV3[iVertex].Tuv.Y = iVertexRow * deltaV;
                            }
                            if (bCalculateNormals)
                                dd.TV3[iVertex].Normal = CalculateAverageNormal(iVertexCol, iVertexRow, gridCoords, iCellCols, iCellRows, fDirection);

                            // Indices are written in the same pass as the vertices, one block per
                            // grid point, and only when the cached ones are not reused.
                            if (!bUseExistingIndexBuffers)
                                fillIndices(iVertexCol, iVertexRow);
                        }
                    }
                }
                else if (bitmapFlipH && !bitmapFlipV)
                {
                    // Horizontal flip only: both U and V mirrored.
                    for (int iVertexRow = 0; iVertexRow < vertexRows; ++iVertexRow)
                    {
                        for (int iVertexCol = 0; iVertexCol < vertexCols; ++iVertexCol)
                        {
                            int iVertex = iVertexCol + iVertexRow * vertexCols;
                            dd.TV3[iVertex].Position = aGridCoordsW[iVertexCol][iVertexRow];
                            if (aTextureVectors != null)
                            {
                                dd.TV3[iVertex].Tuv.X = 1.0f - aTextureVectors[iVertexCol][iVertexRow].X;
                                dd.TV3[iVertex].Tuv.Y = 1.0f - aTextureVectors[iVertexCol][iVertexRow].Y;
                            }
                            else
                            {
                                dd.TV3[iVertex].Tuv.X = fMaxU - iVertexCol * deltaU;
                                dd.TV3[iVertex].Tuv.Y = fMaxV - iVertexRow * deltaV;
                            }
                            if (bCalculateNormals)
                                dd.TV3[iVertex].Normal = CalculateAverageNormal(iVertexCol, iVertexRow, gridCoords, iCellCols, iCellRows, fDirection);

                            if (!bUseExistingIndexBuffers)
                                fillIndices(iVertexCol, iVertexRow);
                        }
                    }
                }
				else if (!bitmapFlipH && bitmapFlipV)
                {
                    // Vertical flip only: U and V as given.
                    for (int iVertexRow = 0; iVertexRow < vertexRows; ++iVertexRow)
                    {
                        for (int iVertexCol = 0; iVertexCol < vertexCols; ++iVertexCol)
                        {
                            int iVertex = iVertexCol + iVertexRow * vertexCols;
                            dd.TV3[iVertex].Position = aGridCoordsW[iVertexCol][iVertexRow];
                            if (aTextureVectors != null)
                            {
                                dd.TV3[iVertex].Tuv.X = aTextureVectors[iVertexCol][iVertexRow].X;
                                dd.TV3[iVertex].Tuv.Y = aTextureVectors[iVertexCol][iVertexRow].Y;
                            }
                            else
                            {
                                dd.TV3[iVertex].Tuv.X = iVertexCol * deltaU;
                                dd.TV3[iVertex].Tuv.Y = iVertexRow * deltaV;
                            }
                            if (bCalculateNormals)
                                dd.TV3[iVertex].Normal = CalculateAverageNormal(iVertexCol, iVertexRow, gridCoords, iCellCols, iCellRows, fDirection);

                            if (!bUseExistingIndexBuffers)
                                fillIndices(iVertexCol, iVertexRow);
                        }
                    }
                }
                else
                {
                    // No flip: only V mirrored.
                    for (int iVertexRow = 0; iVertexRow < vertexRows; ++iVertexRow)
                    {
                        for (int iVertexCol = 0; iVertexCol < vertexCols; ++iVertexCol)
                        {
                            int iVertex = iVertexCol + iVertexRow * vertexCols;
                            dd.TV3[iVertex].Position = aGridCoordsW[iVertexCol][iVertexRow];
                            if (aTextureVectors != null)
                            {
                                dd.TV3[iVertex].Tuv.X = aTextureVectors[iVertexCol][iVertexRow].X;
                                dd.TV3[iVertex].Tuv.Y = 1.0f - aTextureVectors[iVertexCol][iVertexRow].Y;
                            }
                            else
                            {
                                dd.TV3[iVertex].Tuv.X = iVertexCol * deltaU;
                                dd.TV3[iVertex].Tuv.Y = fMaxV - iVertexRow * deltaV;
                            }
                            if (bCalculateNormals)
                                dd.TV3[iVertex].Normal = CalculateAverageNormal(iVertexCol, iVertexRow, gridCoords, iCellCols, iCellRows, fDirection);
                            // Only this unflipped branch writes the base colour into textured
                            // vertices.
                            dd.TV3[iVertex].Color = baseColor.ToArgb();
                            if (!bUseExistingIndexBuffers)
                                fillIndices(iVertexCol, iVertexRow);
                        }
                    }
                }
            }
            else
            {
                // PalettedByValue drops every other vertex array and uses 28-byte
                // Vector3Normal3Value vertices that hold values[i, j] in place of a colour;
                // UpdateValueFieldsInVertexBuffer later rewrites that scalar. With lighting off,
                // normals are not written here.
                if (fillStyle == SurfaceFillStyle.PalettedByValue)
                {
                    dd.V2CI = null;
                    dd.V2V = null;
                    dd.V3CI = null;
                    dd.V3NCI = null;
                    dd.TV2 = null;
                    dd.TV3 = null;
                    dd.OriginalIndex = null;

                    if ((dd.V3NV == null) || dd.V3NV.Length != vertexCount)
                        dd.V3NV = new Vector3Normal3Value[vertexCount];
                    dd.VertexStride = 28;
                    dd.CurrentVectorSource = DrawData11.VectorSource.V3NV;

                    //parallel
                    Parallel.For(0, vertexRows, (j) =>
                    {
                        // Each row writes only its own vertices and CalculateAverageNormal only
                        // reads gridCoords, so parallel rows don't overlap their writes.
                        for (int i = 0; i < vertexCols; ++i)
                        {
                          
                            int iVertex = i + j * vertexCols;
                            dd.V3NV[iVertex].Position = gridCoords[i][j];
                            dd.V3NV[iVertex].Value = values[i,j];

                            if (bCalculateNormals)
                                dd.V3NV[iVertex].Normal = CalculateAverageNormal(i, j, gridCoords, iCellCols, iCellRows, fDirection);
                        }




                    });




                }
                else
                {
                    dd.CurrentVectorSource = DrawData11.VectorSource.V3NCI;
                    // The reference is copied from the ref parameter so the lambda can use it.
                    // Colours are indexed by vertex, so they follow the same column + row *
                    // vertexCols layout.
                    int[] surfacePointColors = aSurfacePointColors;

                    Parallel.For(0, vertexRows, (iVertexRow) =>
                     {
                         for (int iVertexCol = 0; iVertexCol < vertexCols; ++iVertexCol)
                         {
                             int iVertex = iVertexCol + iVertexRow * vertexCols;
                             dd.V3NCI[iVertex].Position = gridCoords[iVertexCol][iVertexRow];

                             if (bSourcePointColors)
                                 dd.V3NCI[iVertex].Color = surfacePointColors[iVertex];

                             if (bCalculateNormals)
                                 dd.V3NCI[iVertex].Normal = CalculateAverageNormal(iVertexCol, iVertexRow, gridCoords, iCellCols, iCellRows, fDirection);
                             else
                                 dd.V3NCI[iVertex].Normal = new Vector3(0, 1, 0); // If the lighting is disabled, let's use some good Normal so colors are still decent. In this case the directions dont really matter.
                         }
                     });

                }
                // Indices are filled sequentially after the parallel pass, row by row.
                if (!bUseExistingIndexBuffers)
                {
                    for (int j = 0; j < vertexRows; ++j)
                        for (int i = 0; i < vertexCols; ++i)
                            fillIndices(i, j);
                }
            }
            // Strip mode keeps the strip indices for drawing and the triangle-list array as
            // OriginalIndex; list mode stores the list and a Copy of it. The cached size is
            // updated only when fresh indices were built.
            if (!bUseExistingIndexBuffers)
            {
                if (bUseTriangleStrip)
                {
                    dd.Index = aIndices;
                    dd.OriginalIndex = aIndexTriangleList;
                }
                else
                {
                    dd.Index = aIndexTriangleList;
                    dd.OriginalIndex = (uint[])aIndexTriangleList.Copy();
                }

                cacheSurfaceSizeX = sizeX;
                cacheSurfaceSizeZ = sizeZ;
            }
            else
            {
                // On reuse, the cached index array from ddCache is attached as is.
                dd.Index = indiceCache;
            }

            // Without an indexed list, the data is expanded into a non-indexed triangle list, the
            // indexed object is disposed and replaced, and normals are recomputed on the expanded
            // triangles. Reuse requires useIndexedTriangleList, so this path always starts from
            // freshly built indices.
            if (!useIndexedTriangleList)
            {
                DrawData rd = ConvertIndexedTriangleListToNonIndexedTriangleList(dd);
                dd.DisposeNullSafe();
                ddSurface = dd = (DrawData11)rd;
                if (!suppressLighting)
                {
                    if (bTexturedOrPhotoOrImage)
                        CalculateNormalsPositionNormalTextured(dd.TV3, bReverseSurfaceSide, true);
                    else
                        CalculateNormalsForNonIndexedTriangles<Vector3Normal3ColorInt>(dd.V3NCI, bReverseSurfaceSide, dd.PrimitiveTopology == SharpDX.Direct3D.PrimitiveTopology.TriangleList);
                }
            }
            // The previous cache is disposed unless it is the same object as the new surface;
            // afterwards both refs point to one DrawData.
            if (ddSurfaceCache != ddSurface)
                DrawData.Dispose(ddSurfaceCache);
            ddSurfaceCache = ddSurface;
            dd.IndexDataDirty = true;

            // Uploads the vertices and, when indices were rebuilt, stores the index buffer and
            // attaches it to dd. The draw type is a textured list for bitmaps, a strip only for
            // freshly built strip indices, and a plain triangle list otherwise.
            if (useVertexBuffers)
            {
                StoreVertexBufferDataFrom3DVertices(vbStaticSurface, ddSurface, false);

                if (!bUseExistingIndexBuffers || (bufferInc != null && bufferInc.IsDisposed))
                    dd.IndexBuffer = (ibStaticSurface = StoreIndexBufferDataFromIndices(bufferInc, ddSurface, false)) as SharpDX.Direct3D11.Buffer;
                if (bTexturedOrPhotoOrImage)
                    staticSurfaceDrawDataType = ElvaRo.RenderingDefinitions.DrawDataType3D.TexturedTriangleListPrimitives;
                else
                {
                    if (!bUseExistingIndexBuffers && bUseTriangleStrip)
                        staticSurfaceDrawDataType = ElvaRo.RenderingDefinitions.DrawDataType3D.TriangleStripPrimitives;
                    else
                        staticSurfaceDrawDataType = ElvaRo.RenderingDefinitions.DrawDataType3D.TriangleListPrimitives;
                }
            }

        }




        #endregion
    }
}

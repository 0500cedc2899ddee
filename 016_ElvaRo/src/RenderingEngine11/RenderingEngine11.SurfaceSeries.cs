/*
 * Builds and updates Direct3D 11 draw data for a 3D surface grid: vertex arrays, triangle indices,
 * per-vertex normals and, when asked, GPU vertex and index buffers. MakeSurfaceSeriesDrawData3D
 * lays out a full grid from world coordinates. It picks one of three vertex layouts by fill style
 * and reuses a cached index list when the grid size has not changed.
 * UpdateSurfaceGridSeries3DDrawData then scrolls an existing grid one column to the left, feeds
 * new heights into the right edge and recalculates normals. UpdateValueFieldsInVertexBuffer
 * rewrites only the per-vertex value float inside a mapped buffer, and the two normal helpers
 * average the face normals of the triangles around one grid vertex.
 */
using System;
using System.Linq;
using System.IO;
using System.Threading.Tasks;
using ElvaRo.RenderingDefinitions;
using System.Runtime.CompilerServices;
using ElvaRo.RenderingEngine;
using SharpDX.Direct3D11;
using SharpDX;
using SharpDX.D3DCompiler;
using System.Resources;
using SharpDX.DXGI;
using SharpDX.Mathematics.Interop;
using SharpDX.Direct3D;
using Buffer = SharpDX.Direct3D11.Buffer;

namespace ElvaRo.RenderingEngine11
{
	/// <summary>
	/// Internal class
	/// </summary>
    internal partial class RenderingEngine11 : RenderingEngineBase, IDebugRE
    {
        #region public override void UpdateSurfaceGridSeries3DDrawData(ref	dd

        /// <summary>
        /// Shifts a surface's heights one column to the left and writes new heights into the last
        /// column, working on whichever of V3NCI or TV3 the source draw data holds. With an index
        /// list the vertices form a plain iColCount by iRowCount grid. Without one, every cell owns
        /// six vertices of its own, so the same shift is done cell by cell. sourceData must be a
        /// DrawData11, because the cast yields null otherwise and the first field read throws. When
        /// neither vertex array is set, nothing happens.
        /// </summary>
        public override void UpdateSurfaceGridSeries3DDrawData(ref DrawData sourceData, ref DrawData surface,
                                                                ref DrawData surfaceCache, ref Object vbStaticSurface, ref	Object ibStaticSurface,
                                                                ref Single[] aCoordsWY, ref DrawDataType3D drawDataType, ref Single[,] aSurfaceData,
                                                                int iColCount, int iRowCount, int iNewDataCopyCount,
                                                                bool suppressLighting, bool	bOppositeNormals, bool	bUseVertexBuffers,	bool	bUseExistingIndexBuffers)
        {
            // Entry r of this array is the new height for vertex row r on the right edge; the
            // non-indexed branch reads entries r and r + 1 for the right corners of a cell.
            var	gridCoordsW = aCoordsWY;
            var dd = sourceData as DrawData11;
            var source	= surface as DrawData11;
            var cache = surfaceCache as DrawData11;

            // The indexed branch needs an index list; in it, vertex (col, row) sits at row *
            // iColCount + col.
            if ((dd.V3NCI != null || dd.TV3 != null) && dd.Index != null)
            {
                //
                //	- this	data processing	is	index buffer specific
                //	- indexed vertex position	&	normal updates	data processing
                //
                Parallel.For(0, iRowCount, iVertexRow =>
                {
                    // start	in	data processing once per vertex row
                    var firstVertexOfRowBase = iVertexRow * iColCount;
                    // Ascending order is required: step c reads vertex c before step c + 1
                    // overwrites it, so each vertex takes its right neighbour's old value. With
                    // iColCount = 5 and row 2 the base is 10, and the loop copies 11 into 10, 12
                    // into 11, 13 into 12 and 14 into 13. Each row touches only its own range,
                    // which is why rows can run in parallel.
                    for	(Int32	iIndexCol	=	1; iIndexCol < iColCount; iIndexCol++)
                    {
                        var iVertexFirstIndex	= firstVertexOfRowBase + iIndexCol;

                        //	Copy backwards previous interpolated Y-value
                        if	(dd.V3NCI != null)
                        {
                            // Only Y and the normal move; X and Z stay in place, so the grid
                            // footprint is fixed while the heights scroll across it.
                            dd.V3NCI[iVertexFirstIndex - 1].Position.Y	= dd.V3NCI[iVertexFirstIndex].Position.Y;
                            dd.V3NCI[iVertexFirstIndex - 1].Normal	= dd.V3NCI[iVertexFirstIndex].Normal;
                        }
                        else
                        {
                            dd.TV3[iVertexFirstIndex - 1].Position.Y = dd.TV3[iVertexFirstIndex].Position.Y;
                            dd.TV3[iVertexFirstIndex - 1].Normal = dd.TV3[iVertexFirstIndex].Normal;
                        }
                    }

                    // Rows at or beyond iNewDataCopyCount keep their old right-edge height, which
                    // after the copy equals the height of their left neighbour.
                    if (iVertexRow < iNewDataCopyCount)
                    {
                        //	Update	'right	valued'	Y-coordinates
                        var iRightEdgeFirstIndex = firstVertexOfRowBase + iColCount - 1;
                        if (dd.V3NCI != null)
                        {
                            // gridCoordsW is indexed by vertex row, so it needs an entry for each
                            // row below both iRowCount and iNewDataCopyCount.
                            dd.V3NCI[iRightEdgeFirstIndex].Position.Y = gridCoordsW[iVertexRow];
                        }
                        else
                        {
                            dd.TV3[iRightEdgeFirstIndex].Position.Y = gridCoordsW[iVertexRow];
                        }
                    }
                });

                //	calculate	new	normals	to	first	column	&	two	last	columns
                if (!suppressLighting)
                {
                    // Interior normals moved along with their vertices. The first column's copied
                    // normals were computed for vertices that had a left neighbour, and the last
                    // two columns border the new heights, so only these columns are recalculated.
                    if (dd.V3NCI != null)
                    {
                        CalculateAvgNormalsForFirstColumnAndLastTwoColumns(dd.V3NCI, iColCount, iRowCount, bOppositeNormals);
                    }
                    else
                    {
                        CalculateAvgNormalsForFirstColumnAndLastTwoColumns(dd.TV3, iColCount, iRowCount, bOppositeNormals);
                    }
                }

				if (source != null) source = dd;
				else if (cache != null) cache = dd;

                //	re-store	vertex	&	index	buffers	if	necessary
                if (bUseVertexBuffers)
                {
                    vbStaticSurface = null;
                    StoreVertexBufferDataFrom3DVertices(vbStaticSurface, dd, false);
                    // The shift changes vertex data only, never the index list, so an existing
                    // index buffer can stay as it is when the caller asks for that.
                    if (!bUseExistingIndexBuffers)
                    {
                        // The returned buffer replaces the caller's ibStaticSurface reference.
                        ibStaticSurface = StoreIndexBufferDataFromIndices(ibStaticSurface, dd, false);
                    }
                    // The draw type follows the vertex layout: it is textured when TV3 holds the
                    // data.
                    drawDataType = dd.TV3 != null ? DrawDataType3D.TexturedTriangleListPrimitives : DrawDataType3D.TriangleListPrimitives;
                }
                dd.IndexDataDirty = true;
            }
            else if (dd.V3NCI != null || dd.TV3 != null)
            {
                //
                //	non	indexed	vertex position	&	normal updates
                //
                #region	data processing functions
                for	(Int32 iTriangleRow	= 0;	iTriangleRow	< iRowCount	- 1;	iTriangleRow++)
                {
                    // start	in	data processing once	per	triangle row
                    var iIndexFirstIndexRow = iTriangleRow * (iColCount - 1);
                    // Here each cell of the (iColCount - 1) by (iRowCount - 1) grid owns six
                    // consecutive vertices, and cell (col, row) starts at (row * (iColCount - 1) +
                    // col) * 6. Each cell takes the heights of the cell to its right; the last
                    // cell is read here and refilled in the next block. For example, with
                    // iColCount = 4 there are 3 cells per row, and row 1, col 2 starts at (3 + 2)
                    // * 6 = 30, so vertices 30 to 35 are copied into 24 to 29.
                    for	(Int32 iIndexCol = 1; iIndexCol < iColCount - 1; iIndexCol++)
                    {
                        // start	in	data processing once	per	triangle rect
                        // 1 rect	consists	of	6 vertices
                        var iVertexFirstIndex	= (iIndexFirstIndexRow + iIndexCol) * 6;
                        for	(var iRectVx = 0; iRectVx < 6; iRectVx++)
                        {
                            //	Copy backwards	previous interpolated	Y-value
                            if	(dd.V3NCI != null)
                            {
                                // Only Y is copied, unlike the indexed branch; the normals are
                                // rebuilt for every triangle further down.
                                dd.V3NCI[iVertexFirstIndex - 6 + iRectVx].Position.Y = dd.V3NCI[iVertexFirstIndex + iRectVx].Position.Y;
                            }
                            else
                            {
                                dd.TV3[iVertexFirstIndex - 6 + iRectVx].Position.Y = dd.TV3[iVertexFirstIndex + iRectVx].Position.Y;
                            }
                        }
                    }
                }
                #endregion	data processing functions

            #region data processing functions
                for (Int32 iTriangleRow = 0; iTriangleRow < iRowCount - 1; iTriangleRow++)
                {
                    // start	in	data processing once	per	triangle row
                    var iIndexCol = iColCount - 2;
                    // The last cell of the row is col iColCount - 2; with iColCount = 4 and row 1
                    // it starts at (1 * 3 + 2) * 6 = 30.
                    var iIndexFirstIndex = (iTriangleRow * (iColCount - 1) + iIndexCol) * 6;

                    //	set	'right	valued'	Y-coordinates
                    if (dd.V3NCI != null)
                    {
                        // Vertices 0 and 2 are the cell's corners at rows r and r + 1 in column
                        // iColCount - 2, read from aSurfaceData as [column, row]. Vertices 1 and 5
                        // are the right corners and take the new heights. Vertices 3 and 4 repeat
                        // 2 and 1, so the two triangles share that diagonal.
                        dd.V3NCI[iIndexFirstIndex + 0].Position.Y = aSurfaceData[iIndexCol, iTriangleRow];
                        dd.V3NCI[iIndexFirstIndex + 1].Position.Y = gridCoordsW[iTriangleRow];
                        dd.V3NCI[iIndexFirstIndex + 2].Position.Y = aSurfaceData[iIndexCol, iTriangleRow + 1];
                        dd.V3NCI[iIndexFirstIndex + 3].Position.Y = dd.V3NCI[iIndexFirstIndex + 2].Position.Y;
                        dd.V3NCI[iIndexFirstIndex + 4].Position.Y = dd.V3NCI[iIndexFirstIndex + 1].Position.Y;
                        dd.V3NCI[iIndexFirstIndex + 5].Position.Y = gridCoordsW[iTriangleRow + 1];
                    }
                    else
                    {
                        dd.TV3[iIndexFirstIndex + 0].Position.Y = aSurfaceData[iIndexCol, iTriangleRow];
                        dd.TV3[iIndexFirstIndex + 1].Position.Y = gridCoordsW[iTriangleRow];
                        dd.TV3[iIndexFirstIndex + 2].Position.Y = aSurfaceData[iIndexCol, iTriangleRow + 1];
                        dd.TV3[iIndexFirstIndex + 3].Position.Y = dd.TV3[iIndexFirstIndex + 2].Position.Y;
                        dd.TV3[iIndexFirstIndex + 4].Position.Y = dd.TV3[iIndexFirstIndex + 1].Position.Y;
                        dd.TV3[iIndexFirstIndex + 5].Position.Y = gridCoordsW[iTriangleRow + 1];
                    }
                }
            #endregion	data processing functions

                //	calculate	normals	for	all	of	new	triangles
                if (!suppressLighting)
                {
                    // Every triangle is recalculated, not only the new cells, because the shift
                    // above moved heights without moving normals. The last argument tells the
                    // helper whether the topology is a triangle list.
                    if (dd.V3NCI != null)
                    {
                        CalculateNormalsForNonIndexedTriangles(dd.V3NCI, bOppositeNormals, dd.PrimitiveTopology == PrimitiveTopology.TriangleList);
                    }
                    else
                    {
                        CalculateNormalsForNonIndexedTriangles(dd.TV3, bOppositeNormals, dd.PrimitiveTopology == PrimitiveTopology.TriangleList);
                    }
                }
            }
        }

        #endregion	public	override	void	UpdateSurfaceGridSeries3DDrawData(ref	dd

        #region	public override void UpdateValueFieldsInVertexBuffer()

        /// <summary>
        /// Overwrites the scalar value of each vertex in an existing vertex buffer, leaving
        /// positions and normals alone. It accepts a BufferWrapper or a raw Buffer; any other
        /// object, or a disposed buffer, makes it return without writing. Vertices are taken as
        /// rows of sizeX: vertex n is iNumY * sizeX + iPos.
        /// </summary>
        public override void UpdateValueFieldsInVertexBuffer(Object vertexBuffer,
            Int32 sizeX,
            Int32 sizeY,
            bool	columnFirst,
            ref Double[][] aFastValuesData,
            ref Single[,] aData)
        {
            Buffer buffer = null;
            if (vertexBuffer is BufferWrapper)
            {
                buffer = (vertexBuffer	as BufferWrapper).Buffer;
            }
            else
            {
                buffer = vertexBuffer	as Buffer;
            }
            if (buffer == null || buffer.IsDisposed)
            {
                return;
            }

            // The device context is shared, so mapping, writing and unmapping all happen under its
            // lock.
            lock (m_context)
            {
                // setup stream
                DataStream iStream;
                // WriteNoOverwrite maps the buffer without discarding it, so bytes that are not
                // written keep their contents; this is what lets the loop touch only the value
                // floats.
                m_context.MapSubresource(buffer, MapMode.WriteNoOverwrite, 0, out iStream);
                if (iStream != null)
                {
                    // Each vertex is taken as 28 bytes with the value float at byte 24 of the
                    // vertex, so vertex n's value sits at 24 + 28 * n; for example the third
                    // vertex (n = 2) is written at byte 80.
                    Int32 iVertexStride = 28;
                    Single fValue;
                    Int32 iByteOffset = 24;
                    Int32 iStreamPos = 0;
                    // The byte offset grows by one stride for every inner step, matching the
                    // row-major vertex order: with sizeX = 3, the vertex at iNumY = 1, iPos = 2 is
                    // number 5 and is written at 24 + 28 * 5 = 164.
                    for (var iNumY = 0; iNumY < sizeY; iNumY++)
                    {
                        for (var	iPos = 0; iPos < sizeX; iPos++)
                        {
                            // aFastValuesData takes precedence when present; columnFirst says
                            // whether its outer index is the column (iPos) or the row (iNumY).
                            // aData is always read as [column, row].
                            if (aFastValuesData != null)
                            {
                                if (columnFirst)
                                {
                                    fValue	= (Single)aFastValuesData[iPos][iNumY];
                                }
                                else
                                {
                                    fValue	= (Single)aFastValuesData[iNumY][iPos];
                                }
                            }
                            else
                            {
                                fValue	= aData[iPos, iNumY];
                            }
                            // Seeking to an absolute offset for every value means the bytes
                            // between value fields are skipped, not rewritten.
                            iStream.Seek(iByteOffset, SeekOrigin.Begin);
                            iStream.Write(fValue);
                            iStreamPos	+= 4;
                            iByteOffset	+= iVertexStride;
                        }
                    }
                    // The buffer is unmapped before the stream is disposed, and both happen only
                    // when mapping produced a stream.
                    m_context.UnmapSubresource(buffer, 0);
                    iStream.Dispose();
                }
            }
        }

        #endregion	public	override	void	UpdateValueFieldsInVertexBuffer()

        #region	private Vector3 CalculateNormal

        /// <summary>
        /// Returns a normal for grid vertex (vertexCol, vertexRow) by summing weighted face normals
        /// of the surrounding triangles, then scaling the sum to length |direction|. Each triangle
        /// takes six ints: three (column, row) pairs into coords[col][row]. The 36-int array fits
        /// the most a vertex can gather, which is six triangles: one spanning col + 1 and row + 1,
        /// two more with a previous column, one with both a previous column and a previous row, and
        /// two with a previous row.
        /// </summary>
        Vector3 CalculateNormal_orig(int vertexCol, int vertexRow, Vector3[][] coords, int cellCols, int cellRows, Single	direction)
        {
            var aTriangleVertexIndexesToUse = new Int32[6 * 6];
            Int32	iNumVertexIndexesToUse = 0;

            // This case covers vertices before both the last column and the last row. The two
            // branches below handle the last column and the last row, and use only triangles that
            // stay inside the grid.
            if (vertexCol <	cellCols & vertexRow < cellRows)
            {
                aTriangleVertexIndexesToUse[iNumVertexIndexesToUse++] = vertexCol;
                aTriangleVertexIndexesToUse[iNumVertexIndexesToUse++] = vertexRow;
                aTriangleVertexIndexesToUse[iNumVertexIndexesToUse++] = vertexCol + 1;
                aTriangleVertexIndexesToUse[iNumVertexIndexesToUse++] = vertexRow;
                aTriangleVertexIndexesToUse[iNumVertexIndexesToUse++] = vertexCol;
                aTriangleVertexIndexesToUse[iNumVertexIndexesToUse++] = vertexRow + 1;
                if (0 < vertexCol)
                {
                    aTriangleVertexIndexesToUse[iNumVertexIndexesToUse++] = vertexCol - 1;
                    aTriangleVertexIndexesToUse[iNumVertexIndexesToUse++] = vertexRow;
                    aTriangleVertexIndexesToUse[iNumVertexIndexesToUse++] = vertexCol;
                    aTriangleVertexIndexesToUse[iNumVertexIndexesToUse++] = vertexRow;
                    aTriangleVertexIndexesToUse[iNumVertexIndexesToUse++] = vertexCol - 1;
                    aTriangleVertexIndexesToUse[iNumVertexIndexesToUse++] = vertexRow + 1;
                    aTriangleVertexIndexesToUse[iNumVertexIndexesToUse++] = vertexCol - 1;
                    aTriangleVertexIndexesToUse[iNumVertexIndexesToUse++] = vertexRow + 1;
                    aTriangleVertexIndexesToUse[iNumVertexIndexesToUse++] = vertexCol;
                    aTriangleVertexIndexesToUse[iNumVertexIndexesToUse++] = vertexRow;
                    aTriangleVertexIndexesToUse[iNumVertexIndexesToUse++] = vertexCol;
                    aTriangleVertexIndexesToUse[iNumVertexIndexesToUse++] = vertexRow + 1;
                }
                if (0 < vertexCol & 0 < vertexRow)
                {
                    aTriangleVertexIndexesToUse[iNumVertexIndexesToUse++] = vertexCol - 1;
                    aTriangleVertexIndexesToUse[iNumVertexIndexesToUse++] = vertexRow;
                    aTriangleVertexIndexesToUse[iNumVertexIndexesToUse++] = vertexCol;
                    aTriangleVertexIndexesToUse[iNumVertexIndexesToUse++] = vertexRow - 1;
                    aTriangleVertexIndexesToUse[iNumVertexIndexesToUse++] = vertexCol;
                    aTriangleVertexIndexesToUse[iNumVertexIndexesToUse++] = vertexRow;
                }
                if (0 < vertexRow)
                {
                    aTriangleVertexIndexesToUse[iNumVertexIndexesToUse++] = vertexCol;
                    aTriangleVertexIndexesToUse[iNumVertexIndexesToUse++] = vertexRow - 1;
                    aTriangleVertexIndexesToUse[iNumVertexIndexesToUse++] = vertexCol + 1;
                    aTriangleVertexIndexesToUse[iNumVertexIndexesToUse++] = vertexRow - 1;
                    aTriangleVertexIndexesToUse[iNumVertexIndexesToUse++] = vertexCol;
                    aTriangleVertexIndexesToUse[iNumVertexIndexesToUse++] = vertexRow;
                    aTriangleVertexIndexesToUse[iNumVertexIndexesToUse++] = vertexCol;
                    aTriangleVertexIndexesToUse[iNumVertexIndexesToUse++] = vertexRow;
                    aTriangleVertexIndexesToUse[iNumVertexIndexesToUse++] = vertexCol + 1;
                    aTriangleVertexIndexesToUse[iNumVertexIndexesToUse++] = vertexRow - 1;
                    aTriangleVertexIndexesToUse[iNumVertexIndexesToUse++] = vertexCol + 1;
                    aTriangleVertexIndexesToUse[iNumVertexIndexesToUse++] = vertexRow;
                }
            }
            else if (vertexCol == cellCols)
            {
                if (vertexRow < cellRows)
                {
                    aTriangleVertexIndexesToUse[iNumVertexIndexesToUse++] = vertexCol - 1;
                    aTriangleVertexIndexesToUse[iNumVertexIndexesToUse++] = vertexRow;
                    aTriangleVertexIndexesToUse[iNumVertexIndexesToUse++] = vertexCol;
                    aTriangleVertexIndexesToUse[iNumVertexIndexesToUse++] = vertexRow;
                    aTriangleVertexIndexesToUse[iNumVertexIndexesToUse++] = vertexCol - 1;
                    aTriangleVertexIndexesToUse[iNumVertexIndexesToUse++] = vertexRow + 1;
                    aTriangleVertexIndexesToUse[iNumVertexIndexesToUse++] = vertexCol - 1;
                    aTriangleVertexIndexesToUse[iNumVertexIndexesToUse++] = vertexRow + 1;
                    aTriangleVertexIndexesToUse[iNumVertexIndexesToUse++] = vertexCol;
                    aTriangleVertexIndexesToUse[iNumVertexIndexesToUse++] = vertexRow;
                    aTriangleVertexIndexesToUse[iNumVertexIndexesToUse++] = vertexCol;
                    aTriangleVertexIndexesToUse[iNumVertexIndexesToUse++] = vertexRow + 1;
                    if (0 < vertexRow)
                    {
                        aTriangleVertexIndexesToUse[iNumVertexIndexesToUse++] = vertexCol - 1;
                        aTriangleVertexIndexesToUse[iNumVertexIndexesToUse++] = vertexRow;
                        aTriangleVertexIndexesToUse[iNumVertexIndexesToUse++] = vertexCol;
                        aTriangleVertexIndexesToUse[iNumVertexIndexesToUse++] = vertexRow - 1;
                        aTriangleVertexIndexesToUse[iNumVertexIndexesToUse++] = vertexCol;
                        aTriangleVertexIndexesToUse[iNumVertexIndexesToUse++] = vertexRow;
                    }
                }
                else
                {
                    aTriangleVertexIndexesToUse[iNumVertexIndexesToUse++] = vertexCol - 1;
                    aTriangleVertexIndexesToUse[iNumVertexIndexesToUse++] = vertexRow;
                    aTriangleVertexIndexesToUse[iNumVertexIndexesToUse++] = vertexCol;
                    aTriangleVertexIndexesToUse[iNumVertexIndexesToUse++] = vertexRow - 1;
                    aTriangleVertexIndexesToUse[iNumVertexIndexesToUse++] = vertexCol;
                    aTriangleVertexIndexesToUse[iNumVertexIndexesToUse++] = vertexRow;
                }
            }
            else if (vertexRow == cellRows)
            {
                aTriangleVertexIndexesToUse[iNumVertexIndexesToUse++] = vertexCol;
                aTriangleVertexIndexesToUse[iNumVertexIndexesToUse++] = vertexRow - 1;
                aTriangleVertexIndexesToUse[iNumVertexIndexesToUse++] = vertexCol + 1;
                aTriangleVertexIndexesToUse[iNumVertexIndexesToUse++] = vertexRow - 1;
                aTriangleVertexIndexesToUse[iNumVertexIndexesToUse++] = vertexCol;
                aTriangleVertexIndexesToUse[iNumVertexIndexesToUse++] = vertexRow;
                aTriangleVertexIndexesToUse[iNumVertexIndexesToUse++] = vertexCol;
                aTriangleVertexIndexesToUse[iNumVertexIndexesToUse++] = vertexRow;
                aTriangleVertexIndexesToUse[iNumVertexIndexesToUse++] = vertexCol + 1;
                aTriangleVertexIndexesToUse[iNumVertexIndexesToUse++] = vertexRow - 1;
                aTriangleVertexIndexesToUse[iNumVertexIndexesToUse++] = vertexCol + 1;
                aTriangleVertexIndexesToUse[iNumVertexIndexesToUse++] = vertexRow;
                if (0 < vertexCol)
                {
                    aTriangleVertexIndexesToUse[iNumVertexIndexesToUse++] = vertexCol - 1;
                    aTriangleVertexIndexesToUse[iNumVertexIndexesToUse++] = vertexRow;
                    aTriangleVertexIndexesToUse[iNumVertexIndexesToUse++] = vertexCol;
                    aTriangleVertexIndexesToUse[iNumVertexIndexesToUse++] = vertexRow - 1;
                    aTriangleVertexIndexesToUse[iNumVertexIndexesToUse++] = vertexCol;
                    aTriangleVertexIndexesToUse[iNumVertexIndexesToUse++] = vertexRow;
                }
            }

            Single	fXTOT = 0;
            Single	fYTOT = 0;
            Single	fZTOT = 0;
            // Each triangle uses six slots, so this division gives the triangle count; for
            // example, a vertex in the first row and first column gathers one triangle.
            for	(Int32 iTriangle = 0; iTriangle < (iNumVertexIndexesToUse / 6); iTriangle++)
            {
                var iStep	= iTriangle	* 6;
                var index0 = aTriangleVertexIndexesToUse[iStep + 0];
                var	index1 = aTriangleVertexIndexesToUse[iStep + 1];
                var	index2 = aTriangleVertexIndexesToUse[iStep + 2];
                var	index3 = aTriangleVertexIndexesToUse[iStep + 3];
                var	index4 = aTriangleVertexIndexesToUse[iStep + 4];
                var	index5 = aTriangleVertexIndexesToUse[iStep + 5];

                var c	= coords[index0][index1];
                var d	= coords[index2][index3];
                var fV1_X = d.X	- c.X;// x2-x1; 
                var fV1_Y = d.Y	- c.Y;// y2-y1; 
                var fV1_Z = d.Z	- c.Z;// z2-z1; 
                var b	= coords[index4][index5];
                var fV2_X = b.X	- c.X;// x3-x1; 
                var fV2_Y = b.Y	- c.Y;// y3-y1; 
                var fV2_Z = b.Z	- c.Z;// z3-z1; 

                // A triangle whose height difference is negative infinity is left out of the sum.
                if (fV1_Y != Single.NegativeInfinity & fV2_Y != Single.NegativeInfinity)
                {
                    var fVx_X	= fV1_Y	* fV2_Z	- fV1_Z	* fV2_Y;
                    var fVx_Y	= fV1_Z	* fV2_X	- fV1_X	* fV2_Z;
                    var fVx_Z	= fV1_X	* fV2_Y	- fV1_Y	* fV2_X;

                    // fVLength is the squared length, so multiplying by -1 / fVLength gives a
                    // vector of length 1 / |cross| that points opposite the cross product. A cross
                    // of (0, 2, 0) has squared length 4 and becomes (0, -0.5, 0), so smaller
                    // triangles weigh more in the sum. A zero cross stays zero and adds nothing.
                    var fVLength = fVx_X * fVx_X + fVx_Y * fVx_Y + fVx_Z * fVx_Z;
                    if (fVLength != 0)
                    {
                        fVLength = -1 / fVLength;
                        fVx_X *= fVLength;
                        fVx_Y *= fVLength;
                        fVx_Z *= fVLength;
                    }
                    fXTOT += fVx_X;
                    fYTOT += fVx_Y;
                    fZTOT += fVx_Z;
                }
            }	// for(iTriangle=0;	...
            // The sum is scaled to length |direction|, so direction 1 or -1 gives a unit normal
            // facing one side or the other. A zero sum, as when no triangle was gathered, comes
            // back as the zero vector.
            var	fV_Length	= (Single)Math.Sqrt(fXTOT * fXTOT +	fYTOT	* fYTOT	+ fZTOT	* fZTOT);
            if (fV_Length != 0)
            {
                var	fMultiplier	= direction	/	fV_Length;
                fXTOT *= fMultiplier;
                fYTOT *= fMultiplier;
                fZTOT *= fMultiplier;
            }	// if(V_Length	!= 0)
            var	vVector	= new Vector3(fXTOT, fYTOT, fZTOT);
            return vVector;
        }
        #endregion	private	Vector3	CalculateNormal

        #region	Vector3 (2)

        /// <summary>
        /// Uses the same inverse-length weighting and final scaling as CalculateNormal_orig, but
        /// gathers at most four triangles: one per grid quadrant around the vertex. The 24-int
        /// array is pinned so triangles can be appended through a pointer and read back in steps of
        /// six. It expects 0 &lt;= vertexCol &lt;= cellCols and 0 &lt;= vertexRow &lt;= cellRows,
        /// with coords indexed [col][row].
        /// </summary>
        unsafe Vector3 CalculateAverageNormal(int vertexCol, int vertexRow, Vector3[][] coords, int cellCols, int cellRows, Single	direction)
        {
            fixed (Int32*	pInitialAlloc	= new	Int32[2	*	2	* 2	*	3])
            {
                var p	= pInitialAlloc;
                if	(vertexCol < cellCols & vertexRow < cellRows)
                {
                    * p++	= vertexCol;
                    * p++	= vertexRow;
                    * p++	= vertexCol	+	1;
                    * p++	= vertexRow;
                    * p++	= vertexCol;
                    * p++	= vertexRow	+ 1;

                    // All quadrant triangles wind the same way. Here, (c, r+1) - (c, r) crossed
                    // with (c-1, r) - (c, r) equals the column step crossed with the row step,
                    // which is the same product the first triangle gives, so their normals point
                    // to the same side.
                    if (0	< vertexCol)
                    {
                        * p++	= vertexCol;
                        * p++	= vertexRow;
                        * p++	= vertexCol;
                        * p++	= vertexRow	+ 1;
                        * p++	= vertexCol	- 1;
                        * p++	= vertexRow;
                    }
                    if (0	< vertexRow)
                    {
                        * p++	= vertexCol;
                        * p++	= vertexRow;
                        * p++	= vertexCol;
                        * p++	= vertexRow	- 1;
                        * p++	= vertexCol	+	1;
                        * p++	= vertexRow;

                        // The quadrant toward the previous column and previous row starts at (c-1,
                        // r): (e_col - e_row) crossed with e_col again equals e_col crossed with
                        // e_row, keeping the winding.
                        if (0	< vertexCol)
                        {
                            * p++	= vertexCol	- 1;
                            * p++	= vertexRow;
                            * p++	= vertexCol;
                            * p++	= vertexRow	- 1;
                            * p++	= vertexCol;
                            * p++	= vertexRow;
                        }
                    }
                }
                else if	(vertexCol == cellCols)
                {
                    // For the last column, the quadrants toward row + 1 and row - 1 are used when
                    // those rows exist; the far corner gets just one triangle.
                    if	(vertexRow < cellRows)
                    {
                        * p++	= vertexCol;
                        * p++	= vertexRow;
                        * p++	= vertexCol;
                        * p++	= vertexRow	+ 1;
                        * p++	= vertexCol	- 1;
                        * p++	= vertexRow;
                        if (0	< vertexRow)
                        {
                            * p++	= vertexCol;
                            * p++	= vertexRow;
                            * p++	= vertexCol	- 1;
                            * p++	= vertexRow;
                            * p++	= vertexCol;
                            * p++	= vertexRow	- 1;
                        }
                    }
                    else
                    {
                        * p++	= vertexCol	- 1;
                        * p++	= vertexRow;
                        * p++	= vertexCol;
                        * p++	= vertexRow	- 1;
                        * p++	= vertexCol;
                        * p++	= vertexRow;
                    }
                }
                else if	(vertexRow == cellRows)
                {//last row case
                    * p++	= vertexCol;
                    * p++	= vertexRow;
                    * p++	= vertexCol;
                    * p++	= vertexRow	- 1;
                    * p++	= vertexCol	+	1;
                    * p++	= vertexRow;
                    if (0	< vertexCol)
                    {
                        * p++	= vertexCol;
                        * p++	= vertexRow;
                        * p++	= vertexCol	- 1;
                        * p++	= vertexRow;
                        * p++	= vertexCol;
                        * p++	= vertexRow	- 1;
                    }
                }

                Single fXTOT	= 0;
                Single fYTOT	= 0;
                Single fZTOT	= 0;

                // The pointer advanced one int per write, so this is the number of ints written: 6
                // to 24 for a vertex inside the grid.
                var	length = (Int32)(p - pInitialAlloc);
                for	(Int32 iTriangle = 0; iTriangle < length; iTriangle	+= 6)
                {
                    p	=	pInitialAlloc	+	iTriangle;
                    var index0 = * p++;
                    var	index1 = * p++;
                    var	index2 = * p++;
                    var	index3 = * p++;
                    var	index4 = * p++;
                    var	index5 = * p++;

                    var	vUnity = coords[index0][index1];
                    var	va = coords[index2][index3];
                    var	vb = coords[index4][index5];
                    var	vaX = va.X - vUnity.X;
                    var	vaY = va.Y - vUnity.Y;
                    var	vaZ = va.Z - vUnity.Z;
                    var	vbX = vb.X - vUnity.X;
                    var	vbY = vb.Y - vUnity.Y;
                    var	vbZ = vb.Z - vUnity.Z;

                    // As in the other helper, a triangle whose height difference is negative
                    // infinity is skipped.
                    if (vaY != Single.NegativeInfinity && vbY != Single.NegativeInfinity)
                    {
                        var	vcX = vaY	* vbZ	- vaZ	* vbY;
                        var	vcY = vaZ	* vbX	- vaX	* vbZ;
                        var	vcZ = vaX	* vbY	- vaY	* vbX;

                        var	fVLength	=	vcX	* vcX + vcY	* vcY	+	vcZ * vcZ;
                        if (fVLength != 0)
                        {
                            fVLength = -1 / fVLength;
                            vcX *= fVLength;
                            vcY *= fVLength;
                            vcZ *= fVLength;
                        }	// if(distance	!= 0)
                        fXTOT += vcX;
                        fYTOT += vcY;
                        fZTOT += vcZ;
                    }
                }
                var V_Length	= (Single)Math.Sqrt(fXTOT	*	fXTOT	+	fYTOT	*	fYTOT	+	fZTOT	*	fZTOT);
                if (0	!= V_Length)
                {
                    var fMultiplier	= direction	/	V_Length;
                    fXTOT	*= fMultiplier;
                    fYTOT	*= fMultiplier;
                    fZTOT	*= fMultiplier;
                }
                var	vVector	= new	Vector3(fXTOT, fYTOT, fZTOT);
                return vVector;
            }	// fixed(Int32[]	pInitialAlloc	=	new	Int32[2	*	2	* 2	*	3]){.. return new	Vector3(fXTOT, fYTOT, fZTOT);
        }

        #endregion	Vector3 (2)

        #region public override void MakeSurfaceSeriesDrawData3D

        /// <summary>
        /// Builds the whole surface from grid world coordinates. It fills one vertex array chosen
        /// by fill style, creates or reuses the index list and computes normals. It can turn the
        /// indexed list into a plain triangle list, makes the result the new cache and can upload
        /// GPU buffers. ddSurface is reused when it is already a DrawData11; otherwise a new
        /// triangle-list DrawData11 replaces it. Vertex (col, row) is stored at col + row *
        /// vertexCols, so vertexCount must cover vertexCols * vertexRows.
        /// </summary>
        public override void MakeSurfaceSeriesDrawData3D(ref DrawData ddSurface, ref DrawData ddSurfaceCache,
                                                        SurfaceFillStyle fillStyle, Int32 vertexCount, ColorRD baseColor, IBitmapData image, Int32 imageAlpha,
                                                        bool bitmapFlipH, bool bitmapFlipV,
                                                        Int32	vertexCols, Int32	vertexRows, ref Vector3[][] aGridCoordsW, ref Int32[] aSurfacePointColors,
                                                        Vector2[][] aTextureVectors,
                                                        Int32 triangleCount, bool	useVertexBuffers,	ref Int32	cacheSurfaceSizeX, ref Int32	cacheSurfaceSizeZ,
                                                        ref Int32	sizeX, ref Int32 sizeZ,
                                                        bool	primarySurfaceSideLit, bool zAxisReversed,
                                                        bool	suppressLighting,
                                                        bool	useIndexedTriangleList, bool	isSmoothShading,
                                                        ref Object vbStaticSurface, ref Object ibStaticSurface, ref DrawDataType3D staticSurfaceDrawDataType,
                                                        Single[,] values)
        {
            // SurfaceBuildState carries what the per-vertex index writer and the row-parallel
            // callbacks below read: the draw data, grid, values, cell counts, normal direction and
            // index array.
            var state = new SurfaceBuildState();
            state.vertexCols = vertexCols;
            state.values = values;
            state.engine = this;

            //
            //	Initial checks
            //
            state.dd = null;
            if (ddSurface is	DrawData11)
            {
                state.dd = ddSurface as	DrawData11;
            }
            else
            {
                state.dd = new	DrawData11(this);
                state.dd.PrimitiveTopology = PrimitiveTopology.TriangleList;
                ddSurface = state.dd;
            }

            // There is one fewer cell than vertices in each direction: a 5 by 4 vertex grid has 4
            // by 3 cells. The normal helpers compare against these counts to spot the last column
            // and row.
            state.iCellRows = vertexRows - 1;
            state.iCellCols = state.vertexCols - 1;

            bool bSourceTexture = false;
            state.bSourcePointColors = (fillStyle == SurfaceFillStyle.FromSurfacePoints);

            UInt32[] cacheIndex = null;
            // This falls back to the surface's own draw data, so cacheDD is never null. Its Index
            // is captured now, before dd.Index is reassigned further down, so a reused index list
            // can be restored.
            var cacheDD = ddSurfaceCache as DrawData11 ?? state.dd;
            if (cacheDD != null) cacheIndex = cacheDD.Index;

            state.dd.VertexCount = vertexCount;

            Buffer ib;
            if (fillStyle == SurfaceFillStyle.Bitmap)
            {
                state.dd.V3NCI = null;
                // The textured array is reused when its length already matches vertexCount;
                // otherwise a new one is allocated. The 36-byte stride goes with this layout.
                if (state.dd.TV3 == null || state.dd.TV3.Length != vertexCount)
                {
                    state.dd.TV3 = new	TextureVector3[vertexCount];
                }
                state.dd.VertexStride = 36;
                state.dd.CurrentVectorSource = DrawData11.VectorSource.TV3;
                state.dd.OriginalIndex = null;
                bSourceTexture = true;
            }
            else if ((fillStyle == SurfaceFillStyle.PalettedByY || fillStyle == SurfaceFillStyle.Standard || fillStyle == SurfaceFillStyle.Toned) || state.bSourcePointColors)
            {
                state.dd.TV3 = null;
                // The coloured layout is likewise reused or reallocated by length, and it takes a
                // 28-byte stride.
                if (state.dd.V3NCI == null || state.dd.V3NCI.Length != vertexCount)
                {
                    state.dd.V3NCI = new Vector3Normal3ColorInt[vertexCount];
                }
                state.dd.VertexStride = 28;
                state.dd.CurrentVectorSource = DrawData11.VectorSource.V3NCI;
                state.dd.OriginalIndex = null;
                var iColor = baseColor.ToArgb();
                // bSourceTexture is set only in the Bitmap branch, so here the check always passes
                // and every vertex starts with the base colour.
                if (!bSourceTexture)
                {
                    for (var iRow = 0; iRow < vertexCount; iRow++)
                    {
                        state.dd.V3NCI[iRow].Color = iColor;
                    }
                }
            }

            ib = ibStaticSurface as Buffer;
            // An existing index list is reused only when the grid size matches the cached size,
            // the index buffer is still alive and an indexed list is wanted. In that case no index
            // array is built in the loops below.
            state.bUseExistingIndexBuffers = (
                                        cacheDD != null &&
                                        cacheSurfaceSizeX == sizeX &&
                                        cacheSurfaceSizeZ == sizeZ &&
                                        ib != null && !ib.IsDisposed &&
                                        useIndexedTriangleList
                                        );

            state.aIndices = null;
            if (!state.bUseExistingIndexBuffers)
            {
                // Each triangle needs three indices; for example, triangleCount 24 gives a
                // 72-entry array.
                var iNumIndices = triangleCount * 3;
                state.aIndices = new UInt32[iNumIndices];
            }
            state.bCalculateNormals = !suppressLighting;
            bool bLit = !primarySurfaceSideLit;
            if (zAxisReversed)
            {
                bLit = !bLit;
            }
            // With the primary side lit and no axis reversal, bLit is false and the direction is
            // 1. Reversing the Z axis flips bLit to true and the direction to -1, so the normals
            // turn to the other side.
            state.fDirection = bLit ? -1 : 1;

            state.gridCoords = aGridCoordsW;

            //
            //	Set surface material colours
            //
            if (bSourceTexture)
            {
                #region textured surface //
                Single	fW	= 1;
                Single	fH	= 1;
                // The U and V steps spread 0 to 1 evenly over the vertex columns and rows. With 5
                // columns the step is 0.25, so column 3 gets U = 0.75, or 0.25 when U is mirrored.
                // These steps apply only when no texture vectors are supplied.
                Single	fU_Step	= fW / (state.vertexCols - 1);
                Single	fV_Step	= fH / (vertexRows - 1);

                var	bFlipH = bitmapFlipH;
                var	bFlipV = bitmapFlipV;
                // Each flip branch mirrors U or V as 1 - value; every branch writes the base
                // colour into the vertices.
                if (bFlipH && bFlipV)
                {
                    // The no-flip layout already mirrors V, so bitmapFlipV removes that mirroring
                    // while bitmapFlipH mirrors U; the four branches are otherwise the same.
                    for (var iRow = 0; iRow < vertexRows; iRow++)
                    {
                        for (var	iCol = 0; iCol < state.vertexCols; iCol++)
                        {
                            // This row-major index must match the order the index list refers to.
                            var indexUV = iCol + iRow	*	state.vertexCols;
                            state.dd.TV3[indexUV].Position	= aGridCoordsW[iCol][iRow];
                            if (aTextureVectors != null)
                            {
                                state.dd.TV3[indexUV].Tuv.X	= 1 - aTextureVectors[iCol][iRow].X;
                                state.dd.TV3[indexUV].Tuv.Y	= aTextureVectors[iCol][iRow].Y;
                            }
                            else
                            {
                                state.dd.TV3[indexUV].Tuv.X	= fW - iCol * fU_Step;
                                state.dd.TV3[indexUV].Tuv.Y	= iRow * fV_Step;
                            }
                            if (state.bCalculateNormals)
                            {
                                // Normals come from the grid coordinates rather than from vertices
                                // already written, so vertices that are not yet filled in don't
                                // affect them.
                                state.dd.TV3[indexUV].Normal = CalculateAverageNormal(iCol, iRow, state.gridCoords, state.iCellCols, state.iCellRows, state.fDirection);
                            }
                            state.dd.TV3[indexUV].Color	= baseColor.ToArgb();
                            if (!state.bUseExistingIndexBuffers)
                            {
                                // Called once per vertex in row-major order, and only while no
                                // cached index list is being reused.
                                state.StoreIndexDataForSurface(iCol, iRow);
                            }
                        }	// for(Int32 c = 0; c < vectorColumns; c++)
                    }	// for(Int32 r = 0; r < vectorRows;	r++)
                }
                else if (bFlipH && !bFlipV)
                {
                    for (var iRow = 0; iRow < vertexRows; iRow++)
                    {
                        for (var	iCol = 0; iCol < state.vertexCols; iCol++)
                        {
                            var indexUV = iCol + iRow	*	state.vertexCols;
                            state.dd.TV3[indexUV].Position	= aGridCoordsW[iCol][iRow];
                            if (aTextureVectors != null)
                            {
                                state.dd.TV3[indexUV].Tuv.X	= 1 - aTextureVectors[iCol][iRow].X;
                                state.dd.TV3[indexUV].Tuv.Y	= 1 - aTextureVectors[iCol][iRow].Y;
                            }
                            else
                            {
                                state.dd.TV3[indexUV].Tuv.X	= fW - iCol * fU_Step;
                                state.dd.TV3[indexUV].Tuv.Y	= fH - iRow * fV_Step;
                            }
                            if (state.bCalculateNormals)
                            {
                                state.dd.TV3[indexUV].Normal = CalculateAverageNormal(iCol, iRow, state.gridCoords, state.iCellCols, state.iCellRows, state.fDirection);
                            }
                            state.dd.TV3[indexUV].Color	= baseColor.ToArgb();
                            if (!state.bUseExistingIndexBuffers)
                            {
                                state.StoreIndexDataForSurface(iCol, iRow);
                            }
                        }	// for(Int32 c = 0; c < vectorColumns; c++)
                    }	// for(Int32 r = 0; r < vectorRows;	r++)
                }
                else if (!bFlipH && bFlipV)
                {
                    for (var iRow = 0; iRow < vertexRows; iRow++)
                    {
                        for (var	iCol = 0; iCol < state.vertexCols; iCol++)
                        {
                            var indexUV = iCol + iRow	*	state.vertexCols;
                            state.dd.TV3[indexUV].Position	= aGridCoordsW[iCol][iRow];
                            if (aTextureVectors != null)
                            {
                                state.dd.TV3[indexUV].Tuv.X	= aTextureVectors[iCol][iRow].X;
                                state.dd.TV3[indexUV].Tuv.Y	= aTextureVectors[iCol][iRow].Y;
                            }
                            else
                            {
                                state.dd.TV3[indexUV].Tuv.X	= iCol * fU_Step;
                                state.dd.TV3[indexUV].Tuv.Y	= iRow * fV_Step;
                            }
                            if (state.bCalculateNormals)
                            {
                                state.dd.TV3[indexUV].Normal = CalculateAverageNormal(iCol, iRow, state.gridCoords, state.iCellCols, state.iCellRows, state.fDirection);
                            }
                            state.dd.TV3[indexUV].Color	= baseColor.ToArgb();
                            if (!state.bUseExistingIndexBuffers)
                            {
                                state.StoreIndexDataForSurface(iCol, iRow);
                            }
                        }	// for(Int32 c = 0; c < vectorColumns; c++)
                    }	// for(Int32 r = 0; r < vectorRows;	r++)
                }
                else
                {   // no flips
                    for (var iRow = 0; iRow < vertexRows; iRow++)
                    {
                        for (var	iCol = 0; iCol < state.vertexCols; iCol++)
                        {
                            var indexUV = iCol + iRow	*	state.vertexCols;
                            state.dd.TV3[indexUV].Position	= aGridCoordsW[iCol][iRow];
                            if (aTextureVectors != null)
                            {
                                state.dd.TV3[indexUV].Tuv.X	= aTextureVectors[iCol][iRow].X;
                                state.dd.TV3[indexUV].Tuv.Y	= 1 - aTextureVectors[iCol][iRow].Y;
                            }
                            else
                            {
                                state.dd.TV3[indexUV].Tuv.X	= iCol * fU_Step;
                                state.dd.TV3[indexUV].Tuv.Y	= fH - iRow *	fV_Step;
                            }
                            if (state.bCalculateNormals)
                            {
                                state.dd.TV3[indexUV].Normal = CalculateAverageNormal(iCol, iRow, state.gridCoords, state.iCellCols, state.iCellRows, state.fDirection);
                            }
                            state.dd.TV3[indexUV].Color	= baseColor.ToArgb();
                            if (!state.bUseExistingIndexBuffers)
                            {
                                state.StoreIndexDataForSurface(iCol, iRow);
                            }
                        }	// for(Int32 c = 0; c < vectorColumns; c++)
                    }	// for(Int32 r = 0; r < vectorRows;	r++)
                }	// else	// no flips
                #endregion textured surface //
            }
            else if (fillStyle == SurfaceFillStyle.PalettedByValue)
            {
                #region	surface paletted by value

                // Every other vertex layout is cleared, so V3NV is the only source left on this
                // draw data.
                state.dd.TV2 = null;
                state.dd.V2V = null;
                state.dd.V2CI = null;
                state.dd.TV3 = null;
                state.dd.V3NCI = null;
                state.dd.V3CI = null;
                state.dd.OriginalIndex = null;

                // V3NV is reused by length like the other layouts, and it also takes a 28-byte
                // stride.
                if (state.dd.V3NV == null || state.dd.V3NV.Length != vertexCount)
                {
                    state.dd.V3NV = new Vector3Normal3Value[vertexCount];
                }

                state.dd.VertexStride = 28;
                state.dd.CurrentVectorSource = DrawData11.VectorSource.V3NV;

                // Rows are filled in parallel, with one call of the state's value-based callback
                // for each vertex row.
                Parallel.For(0, vertexRows, state.CalculateSurfaceSeriesParallelForValueBased);

                #endregion
            }
            else
            {
                #region	regular non-colored surface	with	alpha	applied
                // The V3NCI styles set up above arrive here; the point-colour callback runs once
                // per vertex row in parallel and reads aSurfacePointColors through this state.
                var pointColorsState = new SurfacePointColorsState();
                pointColorsState.parent = state;
                pointColorsState.parent.dd.CurrentVectorSource = DrawData11.VectorSource.V3NCI;
                pointColorsState.surfacePointColors = aSurfacePointColors;
                Parallel.For(0, vertexRows, pointColorsState.CalculateSurfaceSeriesParallelForPointColors);
                #endregion
            }	// else // regular non-colored surface with alpha applied

            //
            //	Transfer Indices to DrawData input parameter store
            //
            if (!state.bUseExistingIndexBuffers)
            {
                // The cached sizes change only when new indices were built, so a later call with
                // the same size can reuse them.
                state.dd.Index = state.aIndices;
                cacheSurfaceSizeX	= sizeX;
                cacheSurfaceSizeZ	= sizeZ;
            }
            else
            {
                // On reuse, the index array captured at the start is put back on the draw data.
                state.dd.Index = cacheIndex;
            }

            //
            //	Clone surface index
            //
            if (state.dd.Index != null)
            {
                // OriginalIndex gets its own copy, so later changes to Index don't reach it.
                state.dd.OriginalIndex = new UInt32[state.dd.Index.Length];
                Array.Copy(state.dd.Index, state.dd.OriginalIndex,	state.dd.Index.Length);
            }

            if (!useIndexedTriangleList)
            {
                #region Index list transform to Non-Index list

                // Once the non-indexed copy exists, the indexed draw data is disposed and the copy
                // takes its place in ddSurface.
                DrawData temp = ConvertIndexedTriangleListToNonIndexedTriangleList(state.dd);
                state.dd.DisposeNullSafe();
                ddSurface = state.dd = (DrawData11)temp;
                if (!suppressLighting)
                {
                    // Normals are computed again per plain triangle after the conversion, this
                    // time with bLit as the orientation flag.
                    if (bSourceTexture)
                    {
                        CalculateNormalsPositionNormalTextured(state.dd.TV3, bLit, true);
                    }
                    else
                    {
                        CalculateNormalsForNonIndexedTriangles(state.dd.V3NCI, bLit, state.dd.PrimitiveTopology == PrimitiveTopology.TriangleList);
                    }
                }
                #endregion
            }

            // The old cache is disposed before the cache reference moves to the new surface,
            // except when both are the same object, because disposing it then would destroy the
            // surface just built.
            if (ddSurfaceCache != ddSurface)
            {//dispose only if not cache
                DrawData.Dispose(ddSurfaceCache);
            }
            ddSurfaceCache = ddSurface;
            state.dd.IndexDataDirty = true;

            if (useVertexBuffers)
            {
                #region Store vertex buffer data from -3-Dim input	vertices
                // The vertex buffer is written from ddSurface, which may be the converted
                // non-indexed data by now.
                StoreVertexBufferDataFrom3DVertices(vbStaticSurface, ddSurface, false);
                // The index buffer is rebuilt when the indices are new or the previous buffer is
                // gone. The result goes both into ibStaticSurface and onto the draw data.
                if (!state.bUseExistingIndexBuffers || (ib != null && ib.IsDisposed))
                {
                    state.dd.IndexBuffer = (ibStaticSurface = StoreIndexBufferDataFromIndices(ib, ddSurface, false)) as Buffer;
                }

                // The draw type follows the vertex layout: textured for bitmap fills, and a plain
                // triangle list for everything else.
                if (bSourceTexture)
                {
                    staticSurfaceDrawDataType = DrawDataType3D.TexturedTriangleListPrimitives;
                }
                else
                {
                    staticSurfaceDrawDataType = DrawDataType3D.TriangleListPrimitives;
                }

                #endregion Store vertex buffer data from -3-Dim	input	vertices
            }
        }
        #endregion public override void MakeSurfaceSeriesDrawData3D
    }
}

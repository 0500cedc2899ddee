using SharpDX;

namespace ElvaRo.RenderingEngine11
{
    internal partial class RenderingEngine11
    {
        /// <summary>
        /// What the surface builder shares across its parallel row loops: the grid, the draw data
        /// being filled and the triangle-list indices, six a cell.
        /// </summary>
        private sealed class SurfaceBuildState
        {
            public int iCellCols;
            public int iCellRows;
            public int vertexCols;
            public uint[] aIndices;
            public DrawData11 dd;
            public float[,] values;
            public Vector3[][] gridCoords;
            public bool bCalculateNormals;
            public RenderingEngine11 engine;
            public float fDirection;
            public bool bUseExistingIndexBuffers;
            public bool bSourcePointColors;

            /// <summary>
            /// Writes the two triangles of the cell at (cellCol, cellRow) into aIndices. The last
            /// vertex row and column have no cell and write nothing.
            /// </summary>
            internal void StoreIndexDataForSurface(int cellCol, int cellRow)
            {
                if (cellCol >= iCellCols || cellRow >= iCellRows)
                    return;
                int index = (cellCol + cellRow * iCellCols) * 6;
                aIndices[index + 0] = (uint)(cellRow * vertexCols + cellCol);
                aIndices[index + 1] = (uint)(cellRow * vertexCols + cellCol + 1);
                aIndices[index + 2] = (uint)((cellRow + 1) * vertexCols + cellCol);
                aIndices[index + 3] = aIndices[index + 2];
                aIndices[index + 4] = aIndices[index + 1];
                aIndices[index + 5] = aIndices[index + 2] + 1;
            }

            /// <summary>
            /// Fills one vertex row of the value-based surface (V3NV): value, position, normal, and
            /// the cell indices unless existing index buffers are reused.
            /// </summary>
            internal void CalculateSurfaceSeriesParallelForValueBased(int iVertexRow)
            {
                for (int i = 0; i < vertexCols; i++)
                {
                    int iVertex = i + iVertexRow * vertexCols;
                    dd.V3NV[iVertex].Value = values[i, iVertexRow];
                    dd.V3NV[iVertex].Position = gridCoords[i][iVertexRow];
                    if (bCalculateNormals)
                        dd.V3NV[iVertex].Normal = engine.CalculateAverageNormal(i, iVertexRow, gridCoords, iCellCols, iCellRows, fDirection);
                    if (!bUseExistingIndexBuffers)
                        StoreIndexDataForSurface(i, iVertexRow);
                }
            }
        }

        /// <summary>
        /// The colored surface's row loop: position, the point's own color when the surface takes
        /// its colors from the points, normal and cell indices.
        /// </summary>
        private sealed class SurfacePointColorsState
        {
            public int[] surfacePointColors;
            public SurfaceBuildState parent;

            internal void CalculateSurfaceSeriesParallelForPointColors(int iVertexRow)
            {
                for (int i = 0; i < parent.vertexCols; i++)
                {
                    int iVertex = i + iVertexRow * parent.vertexCols;
                    parent.dd.V3NCI[iVertex].Position = parent.gridCoords[i][iVertexRow];
                    if (parent.bSourcePointColors)
                        parent.dd.V3NCI[iVertex].Color = surfacePointColors[iVertex];
                    if (parent.bCalculateNormals)
                        parent.dd.V3NCI[iVertex].Normal = parent.engine.CalculateAverageNormal(i, iVertexRow, parent.gridCoords, parent.iCellCols, parent.iCellRows, parent.fDirection);
                    if (!parent.bUseExistingIndexBuffers)
                        parent.StoreIndexDataForSurface(i, iVertexRow);
                }
            }
        }

        /// <summary>
        /// Normals of a triangle strip of textured vertices.
        /// </summary>
        internal static void CalculateNormalsPositionNormalTextured(TextureVector3[] vertices, bool oppositeDirection)
        {
            CalculateNormalsPositionNormalTextured(vertices, oppositeDirection, false);
        }
    }
}

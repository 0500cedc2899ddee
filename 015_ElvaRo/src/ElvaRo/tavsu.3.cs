/*
 * Part of the tavsu rendering engine: it applies a matrix to a mesh's vertices in place, builds a
 * grid surface from a height array and later overwrites parts of it, maps a surface's kind to a
 * tavwn value, expands points into marker vertices from offset templates, and searches for a
 * multisample factor by doubling. The grid methods share one layout: rbrek fills rbelh row-major
 * at column + row * columnCount, and rbrej writes into that same layout, so the surface must be
 * sized first, as rbrek does. The rbeqg field decides whether triangle indices go to the 16-bit
 * rbekb array or the 32-bit rbekc array.
 */
using System;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;

namespace ElvaRo
{
    internal partial class tavsu : RenderingEngineBase
    {
        /// <summary>
        /// Transforms the vertices of a tavsq mesh in place by the given matrix; any other mesh
        /// type is left untouched. Only the first non-null array among rbekn, rbeko, rbekl, rbekm
        /// and rbekk, in that order, is processed, and rbele vertices of it are visited, so that
        /// array must hold at least rbele entries.
        /// </summary>
        protected override void rbrdw(tawbn mesh, ref SharpDX.Matrix transform)
        {
            tavsq meshData = mesh as tavsq;
            if (meshData != null)
            {
                for (int vertexIndex = 0; vertexIndex < meshData.rbele; vertexIndex++)
                {
                    if (meshData.rbekn != null)
                    {
                        // Two vector fields per vertex are each run through the matrix, and each
                        // result is written back over its source.
                        SharpDX.Vector3.Transform(ref meshData.rbekn[vertexIndex].rbejm, ref transform, out meshData.rbekn[vertexIndex].rbejm);
                        SharpDX.Vector3.Transform(ref meshData.rbekn[vertexIndex].rbejn, ref transform, out meshData.rbekn[vertexIndex].rbejn);
                    }
                    else if (meshData.rbeko != null)
                    {
                        SharpDX.Vector3.Transform(ref meshData.rbeko[vertexIndex].rbejm, ref transform, out meshData.rbeko[vertexIndex].rbejm);
                        SharpDX.Vector3.Transform(ref meshData.rbeko[vertexIndex].rbejn, ref transform, out meshData.rbeko[vertexIndex].rbejn);
                    }
                    else if (meshData.rbekl != null)
                    {
                        // These vertex kinds keep their coordinates as three separate floats, so
                        // they are packed into a Vector3, transformed, and unpacked back into the
                        // same fields.
                        SharpDX.Vector3 position = new SharpDX.Vector3(meshData.rbekl[vertexIndex].rbejo, meshData.rbekl[vertexIndex].rbejp, meshData.rbekl[vertexIndex].rbfbg);
                        SharpDX.Vector3.Transform(ref position, ref transform, out position);
                        meshData.rbekl[vertexIndex].rbejo = position.X;
                        meshData.rbekl[vertexIndex].rbejp = position.Y;
                        meshData.rbekl[vertexIndex].rbfbg = position.Z;
                    }
                    else if (meshData.rbekm != null)
                    {
                        SharpDX.Vector3 position = new SharpDX.Vector3(meshData.rbekm[vertexIndex].rbejo, meshData.rbekm[vertexIndex].rbejp, meshData.rbekm[vertexIndex].rbfbg);
                        SharpDX.Vector3.Transform(ref position, ref transform, out position);
                        meshData.rbekm[vertexIndex].rbejo = position.X;
                        meshData.rbekm[vertexIndex].rbejp = position.Y;
                        meshData.rbekm[vertexIndex].rbfbg = position.Z;
                    }
                    else if (meshData.rbekk != null)
                    {
                        SharpDX.Vector3.Transform(ref meshData.rbekk[vertexIndex].rbejm, ref transform, out meshData.rbekk[vertexIndex].rbejm);
                        SharpDX.Vector3.Transform(ref meshData.rbekk[vertexIndex].rbejn, ref transform, out meshData.rbekk[vertexIndex].rbejn);
                    }
                }
            }
        }

        public override void rbrdx(ColorRD[] colors, float[][] values)
        {
        }

        public override void rbrdy(ref tawbn mesh, double[][,] data, float[][][] values, double[][][,] valueGrids, tavxg settings)
        {
        }

        public override void rbrdz(tawbn mesh, tavxg settings, int index)
        {
        }

        public override void rbreb(tawbn mesh, SharpDX.Vector3 offset)
        {
        }

        public override void rbred(RectangleRD rectangle, bool value)
        {
        }

        public override void rbref(RectangleRD rectangle)
        {
        }

        public override void rbreh()
        {
        }

        /// <summary>
        /// Reports a tavwn value for a surface's kind; a mesh that is not a tavsr, or a kind not
        /// listed below, yields rbgun.
        /// </summary>
        public override tavwn rbrei(tawbn mesh)
        {
            tavsr surface = mesh as tavsr;
            if (surface != null)
            {
                switch (surface.rbekj)
                {
                    case tavss.rbelu:
                        return tavwn.rbgup;
                    case tavss.rbelm:
                        return tavwn.rbguq;
                    case tavss.rbeln:
                        return tavwn.rbgur;
                    case tavss.rbelq:
                        return tavwn.rbgus;
                    case tavss.rbels:
                        return tavwn.rbgut;
                    case tavss.rbelo:
                        return tavwn.rbguu;
                    case tavss.rbelp:
                        return tavwn.rbguv;
                    // rbelr shares rbgus with rbelq; rbrek tags each grid it builds as rbelr, so
                    // such grids report rbgus.
                    case tavss.rbelr:
                        return tavwn.rbgus;
                    default:
                        return tavwn.rbgun;
                }
            }
            return tavwn.rbgun;
        }

        /// <summary>
        /// Overwrites heights in an existing grid from a block of values, starting at (startRow,
        /// startColumn) and wrapping round the grid edges. Only the rbfbg value of each vertex
        /// changes, and rbelh must already hold rowCount * columnCount entries.
        /// </summary>
        public override void rbrej(ref tawbn mesh, double[,] heights, uint startRow, uint startColumn, uint rowCount, uint columnCount)
        {
            tavsr surface = mesh as tavsr;
            if (surface == null)
            {
                return;
            }
            uint dataRows = (uint)heights.GetLength(0);
            uint dataColumns = (uint)heights.GetLength(1);
            for (uint row = 0u; row < dataRows; row++)
            {
                for (uint column = 0u; column < dataColumns; column++)
                {
                    // The modulo wraps past the last row or column. Example: rowCount 10, startRow
                    // 8 and a 4-row block land on rows 8, 9, 0 and 1. A rowCount or columnCount of
                    // zero throws a divide-by-zero exception.
                    uint targetRow = (startRow + row) % rowCount;
                    uint targetColumn = (startColumn + column) % columnCount;
                    // Row-major index, matching the layout rbrek builds.
                    uint vertexIndex = targetRow * columnCount + targetColumn;
                    surface.rbelh[vertexIndex].rbfbg = (float)heights[row, column];
                }
            }
            // rbrfh runs once after all heights are written, not once per vertex.
            surface.rbrfh();
        }

        /// <summary>
        /// Builds a grid surface from a height array, one vertex per value and two triangles per
        /// square of four neighbouring vertices. When mesh is not a tavsr, a new surface replaces
        /// it through the ref parameter, so the caller receives it.
        /// </summary>
        public override void rbrek(ref tawbn mesh, double[,] heights)
        {
            tavsr surface = mesh as tavsr;
            if (surface == null)
            {
                surface = new tavsr(this);
                mesh = surface;
            }
            int rowCount = heights.GetLength(0);
            int columnCount = heights.GetLength(1);
            // Arrays are reused when their size already fits and reallocated only when the grid
            // dimensions change.
            if (surface.rbelh == null || surface.rbelh.Length != rowCount * columnCount)
            {
                surface.rbelh = new tavta[rowCount * columnCount];
            }
            // Six indices per square, two triangles of three. Example: a 3 x 4 grid has 2 x 3
            // squares, giving 36 indices; a grid with a single row or column gives none.
            int indexCount = (rowCount - 1) * (columnCount - 1) * 2 * 3;
            // An rbeqg of zero selects 16-bit indices in rbekb, any other value 32-bit indices in
            // rbekc; only the chosen array is sized and filled.
            if (rbeqg == 0)
            {
                if (surface.rbekb == null || surface.rbekb.Length != indexCount)
                {
                    surface.rbekb = new ushort[indexCount];
                }
            }
            else if (surface.rbekc == null || surface.rbekc.Length != indexCount)
            {
                surface.rbekc = new uint[indexCount];
            }
            int index = 0;
            // Columns are the outer loop, so the index buffer lists squares column by column even
            // though vertices are stored row-major.
            for (int column = 0; column < columnCount; column++)
            {
                for (int row = 0; row < rowCount; row++)
                {
                    int vertexIndex = column + row * columnCount;
                    surface.rbelh[vertexIndex] = new tavta(row, column, (float)heights[row, column]);
                    // The last row and column have no square below or to the right, so they add
                    // vertices only.
                    if (row < rowCount - 1 && column < columnCount - 1)
                    {
                        // Triangles are (topLeft, bottomLeft, bottomRight) and (topLeft,
                        // bottomRight, topRight). Example with columnCount 4 at row 0, column 0:
                        // corners 0, 4, 5, 1 give triangles 0, 4, 5 and 0, 5, 1.
                        uint topLeft = (uint)(column + row * columnCount);
                        uint bottomLeft = (uint)(column + (row + 1) * columnCount);
                        uint bottomRight = (uint)(column + 1 + (row + 1) * columnCount);
                        uint topRight = (uint)(column + 1 + row * columnCount);
                        if (rbeqg == 0)
                        {
                            surface.rbekb[index++] = (ushort)topLeft;
                            surface.rbekb[index++] = (ushort)bottomLeft;
                            surface.rbekb[index++] = (ushort)bottomRight;
                            surface.rbekb[index++] = (ushort)topLeft;
                            surface.rbekb[index++] = (ushort)bottomRight;
                            surface.rbekb[index++] = (ushort)topRight;
                        }
                        else
                        {
                            surface.rbekc[index++] = topLeft;
                            surface.rbekc[index++] = bottomLeft;
                            surface.rbekc[index++] = bottomRight;
                            surface.rbekc[index++] = topLeft;
                            surface.rbekc[index++] = bottomRight;
                            surface.rbekc[index++] = topRight;
                        }
                    }
                }
            }
            // After filling, rbrfh runs, the kind is set to rbelr and rbiah is raised.
            surface.rbrfh();
            surface.rbekj = tavss.rbelr;
            surface.rbiah = true;
        }

        /// <summary>
        /// When the mesh is a tavsr it is passed to rbhme; any exception thrown there is caught and
        /// dropped, so the caller sees no error.
        /// </summary>
        public override void rbrel(ref tawbn mesh, PointFloat position, float width, float height, float depth, float angle)
        {
            try
            {
                tavsr surface = mesh as tavsr;
                if (surface == null)
                {
                    return;
                }
                rbhme(surface);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Each of the seven rbev builders asks a different static base helper for a template of
        /// offsets and per-offset visibility for the given size and rotation, then hands them to
        /// rbevj to place that template at every point.
        /// </summary>
        private tavsw[] rbevc(PointFloat[] points, tavvw style, float width, float height, float rotation, int color)
        {
            SharpDX.Vector2[] offsets;
            bool[] visible;
            RenderingEngineBase.rbiep(width, height, rotation, out offsets, out visible);
            return rbevj(points, style, offsets, visible, color);
        }

        private tavsw[] rbevd(PointFloat[] points, tavvw style, float width, float height, float rotation, int color)
        {
            SharpDX.Vector2[] offsets;
            bool[] visible;
            RenderingEngineBase.rbier(width, height, rotation, out offsets, out visible);
            return rbevj(points, style, offsets, visible, color);
        }

        private tavsw[] rbeve(PointFloat[] points, tavvw style, float width, float height, float rotation, int color)
        {
            SharpDX.Vector2[] offsets;
            bool[] visible;
            RenderingEngineBase.rbies(width, height, rotation, out offsets, out visible);
            return rbevj(points, style, offsets, visible, color);
        }

        private tavsw[] rbevf(PointFloat[] points, tavvw style, float width, float height, float rotation, int color)
        {
            SharpDX.Vector2[] offsets;
            bool[] visible;
            RenderingEngineBase.rbieq(width, height, rotation, out offsets, out visible);
            return rbevj(points, style, offsets, visible, color);
        }

        private tavsw[] rbevg(PointFloat[] points, tavvw style, float width, float height, float rotation, int color)
        {
            SharpDX.Vector2[] offsets;
            bool[] visible;
            RenderingEngineBase.rbiet(width, height, rotation, out offsets, out visible);
            return rbevj(points, style, offsets, visible, color);
        }

        private tavsw[] rbevh(PointFloat[] points, tavvw style, float width, float height, float rotation, int color)
        {
            SharpDX.Vector2[] offsets;
            bool[] visible;
            RenderingEngineBase.rbiev(width, height, rotation, out offsets, out visible);
            return rbevj(points, style, offsets, visible, color);
        }

        private tavsw[] rbevi(PointFloat[] points, tavvw style, float width, float height, float rotation, int color)
        {
            SharpDX.Vector2[] offsets;
            bool[] visible;
            RenderingEngineBase.rbieu(width, height, rotation, out offsets, out visible);
            return rbevj(points, style, offsets, visible, color);
        }

        /// <summary>
        /// Places a copy of the offset template at each point: the vertex count is points times
        /// offsets, and the vertices for point p form the block starting at p * offsets.Length.
        /// Example: 2 points and 4 offsets give 8 vertices, with the second point's at 4 to 7.
        /// visible must be at least as long as offsets.
        /// </summary>
        private static tavsw[] rbevj(PointFloat[] points, tavvw style, SharpDX.Vector2[] offsets, bool[] visible, int color)
        {
            int pointCount = points.Length;
            int offsetCount = offsets.Length;
            tavsw[] vertices = new tavsw[pointCount * offsetCount];
            int vertexIndex = 0;
            for (int pointIndex = 0; pointIndex < pointCount; pointIndex++)
            {
                for (int offsetIndex = 0; offsetIndex < offsetCount; offsetIndex++)
                {
                    float x = points[pointIndex].X + offsets[offsetIndex].X;
                    float y = points[pointIndex].Y + offsets[offsetIndex].Y;
                    // Only the two coordinates and the colour are set; every other field keeps its
                    // default.
                    vertices[vertexIndex].rbejo = x;
                    vertices[vertexIndex].rbejp = y;
                    // Offsets flagged not visible still get a vertex, but coloured rbeqt instead
                    // of the requested colour, so the count per point stays fixed.
                    vertices[vertexIndex].Color = visible[offsetIndex] ? color : rbeqt;
                    vertexIndex++;
                }
            }
            return vertices;
        }

        /// <summary>
        /// Searches by doubling for a multisample factor for a D16 depth and A8R8G8B8 colour
        /// format, as judged by rbetf. The factor is cast straight to MultisampleType, whose
        /// Direct3D 9 values equal the sample count.
        /// </summary>
        private uint rbevk()
        {
            int quality;
            // A factor of zero is raised to one so that doubling makes progress.
            uint factor = Math.Max(m_uiAntiAliasFactor, 1u);
            do
            {
                // Doubling continues while rbetf returns true. Trace from 1: 2 is tried, then 4;
                // if 2 passes and 4 fails, the loop ends at 4 and returns 2. If the first try
                // fails, the start value itself is returned, although it was never tested.
                factor *= 2u;
            }
            while (rbetf(SharpDX.Direct3D9.Format.D16, SharpDX.Direct3D9.Format.A8R8G8B8, (SharpDX.Direct3D9.MultisampleType)factor, out quality, rbeow));
            return factor / 2u;
        }

        /// <summary>
        /// Holds an int, a float and a flag; the flag starts true on every new instance.
        /// </summary>
        private class xtxvy
        {
            public int rbevn;
            public float rbevp;
            public bool rbevo = true;
        }
    }
}

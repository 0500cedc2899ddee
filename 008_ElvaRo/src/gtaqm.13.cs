/*
 * Turns a grid of 3D points, held as points[column][row], into renderable geometry. xwzhd puts one
 * vertex per grid point into a gtaqf, in a layout chosen by the fill mode. It computes per-vertex
 * normals with ceidz, builds or reuses triangle indices, and can create the vertex and index
 * buffers and pick a draw mode. xwzhe turns the same grid into line segments, one to each point's
 * right neighbour and one to its lower neighbour, then sets the vertex count and stride. ceidy and
 * ceidz both estimate a point's normal from weighted cross products of the triangles around it,
 * but they pick different triangles. In xwzhd, per-point and per-row work goes through the helper
 * objects eavfq and eavfr, whose row callbacks run in parallel.
 */
using System;
using System.Buffers;
using System.Collections.Generic;
using System.Threading.Tasks;
using Buffer = SharpDX.Direct3D11.Buffer;
using ColorRD = ElvaRo.RenderingDefinitions.ColorRD;

internal partial class gtaqm : ElvaRo.RenderingEngine.RenderingEngineBase, gtast
{
    /// <summary>
    /// Returns the normal at grid point (column, row), rescaled to magnitude length, by summing one
    /// contribution per triangle that touches the point. lastColumn and lastRow are the largest
    /// valid indices. The three branches below pick the triangles by where the point sits: inside
    /// the grid, on the last column, or on the last row. A point that fits none of them gets no
    /// triangles, and the result is the zero vector.
    /// </summary>
    private SharpDX.Vector3 ceidy(int column, int row, SharpDX.Vector3[][] points, int lastColumn, int lastRow, float length)
    {
        // Each triangle takes six ints: three (column, row) pairs, with the first pair as the
        // origin of both edges. An interior point can collect six triangles, so 36 slots are
        // needed.
        int[] corners = new int[36];
        int count = 0;
        // Interior point: the triangle toward column + 1 and row + 1 is always taken. Triangles
        // reaching to column - 1 or row - 1 are added only when those indices exist, so no
        // negative index is read.
        if (column < lastColumn && row < lastRow)
        {
            corners[count++] = column;
            corners[count++] = row;
            corners[count++] = column + 1;
            corners[count++] = row;
            corners[count++] = column;
            corners[count++] = row + 1;
            // Two triangles from the cell to the left, both sharing the edge from (column, row) to
            // (column - 1, row + 1).
            if (0 < column)
            {
                corners[count++] = column - 1;
                corners[count++] = row;
                corners[count++] = column;
                corners[count++] = row;
                corners[count++] = column - 1;
                corners[count++] = row + 1;
                corners[count++] = column - 1;
                corners[count++] = row + 1;
                corners[count++] = column;
                corners[count++] = row;
                corners[count++] = column;
                corners[count++] = row + 1;
            }
            // The single triangle joining the left and upper neighbours needs both column - 1 and
            // row - 1.
            if (0 < column && 0 < row)
            {
                corners[count++] = column - 1;
                corners[count++] = row;
                corners[count++] = column;
                corners[count++] = row - 1;
                corners[count++] = column;
                corners[count++] = row;
            }
            // Two triangles from the cell above. When column and row are both above 0, all six
            // triangles are present: 6 * 6 = 36 ints, which fills corners exactly.
            if (0 < row)
            {
                corners[count++] = column;
                corners[count++] = row - 1;
                corners[count++] = column + 1;
                corners[count++] = row - 1;
                corners[count++] = column;
                corners[count++] = row;
                corners[count++] = column;
                corners[count++] = row;
                corners[count++] = column + 1;
                corners[count++] = row - 1;
                corners[count++] = column + 1;
                corners[count++] = row;
            }
        }
        else if (column == lastColumn)
        {
            // Last column: there is no column + 1, so only triangles reaching to the left are
            // used. The point gets two from the left cell, plus the diagonal one when a row above
            // exists.
            if (row < lastRow)
            {
                corners[count++] = column - 1;
                corners[count++] = row;
                corners[count++] = column;
                corners[count++] = row;
                corners[count++] = column - 1;
                corners[count++] = row + 1;
                corners[count++] = column - 1;
                corners[count++] = row + 1;
                corners[count++] = column;
                corners[count++] = row;
                corners[count++] = column;
                corners[count++] = row + 1;
                if (0 < row)
                {
                    corners[count++] = column - 1;
                    corners[count++] = row;
                    corners[count++] = column;
                    corners[count++] = row - 1;
                    corners[count++] = column;
                    corners[count++] = row;
                }
            }
            else
            {
                // Last column and no row below: only the one triangle joining the left and upper
                // neighbours.
                corners[count++] = column - 1;
                corners[count++] = row;
                corners[count++] = column;
                corners[count++] = row - 1;
                corners[count++] = column;
                corners[count++] = row;
            }
        }
        else if (row == lastRow)
        {
            // Last row but not last column: there is no row + 1, so the point gets two triangles
            // from the cell above, plus the diagonal one when column - 1 exists.
            corners[count++] = column;
            corners[count++] = row - 1;
            corners[count++] = column + 1;
            corners[count++] = row - 1;
            corners[count++] = column;
            corners[count++] = row;
            corners[count++] = column;
            corners[count++] = row;
            corners[count++] = column + 1;
            corners[count++] = row - 1;
            corners[count++] = column + 1;
            corners[count++] = row;
            if (0 < column)
            {
                corners[count++] = column - 1;
                corners[count++] = row;
                corners[count++] = column;
                corners[count++] = row - 1;
                corners[count++] = column;
                corners[count++] = row;
            }
        }
        float normalX = 0f;
        float normalY = 0f;
        float normalZ = 0f;
        // count / 6 is the number of triangles written. Each pass reads its three grid points and
        // forms two edges from the first.
        for (int triangle = 0; triangle < count / 6; triangle++)
        {
            int column0 = corners[triangle * 6];
            int row0 = corners[triangle * 6 + 1];
            int column1 = corners[triangle * 6 + 2];
            int row1 = corners[triangle * 6 + 3];
            int column2 = corners[triangle * 6 + 4];
            int row2 = corners[triangle * 6 + 5];
            SharpDX.Vector3 origin = points[column0][row0];
            SharpDX.Vector3 second = points[column1][row1];
            float edge1X = second.X - origin.X;
            float edge1Y = second.Y - origin.Y;
            float edge1Z = second.Z - origin.Z;
            SharpDX.Vector3 third = points[column2][row2];
            float edge2X = third.X - origin.X;
            float edge2Y = third.Y - origin.Y;
            float edge2Z = third.Z - origin.Z;
            // A triangle whose edge Y difference is negative infinity is left out of the sum
            // entirely.
            if (edge1Y != float.NegativeInfinity && edge2Y != float.NegativeInfinity)
            {
                // Cross product of the two edges, perpendicular to the triangle's plane.
                float crossX = edge1Y * edge2Z - edge1Z * edge2Y;
                float crossY = edge1Z * edge2X - edge1X * edge2Z;
                float crossZ = edge1X * edge2Y - edge1Y * edge2X;
                float lengthSquared = crossX * crossX + crossY * crossY + crossZ * crossZ;
                // Scaling by -1 / |c|² turns the cross product into a vector of length 1 / |c|
                // pointing the other way, so larger triangles weigh less. Example: c = (0, 2, 0)
                // gives lengthSquared 4, scale -0.25 and contribution (0, -0.5, 0). A degenerate
                // triangle has c = 0 and adds nothing.
                if (lengthSquared != 0f)
                {
                    float scale = -1f / lengthSquared;
                    crossX *= scale;
                    crossY *= scale;
                    crossZ *= scale;
                }
                normalX += crossX;
                normalY += crossY;
                normalZ += crossZ;
            }
        }
        // The sum is rescaled to magnitude |length|, and a negative length reverses it. Example:
        // sum (0, -0.5, 0) with length -1 gives normalLength 0.5, scale -2 and result (0, 1, 0). A
        // zero sum skips the division and stays the zero vector.
        float normalLength = (float)Math.Sqrt((double)(normalX * normalX + normalY * normalY + normalZ * normalZ));
        if (normalLength != 0f)
        {
            float scale = length / normalLength;
            normalX *= scale;
            normalY *= scale;
            normalZ *= scale;
        }
        return new SharpDX.Vector3(normalX, normalY, normalZ);
    }

    /// <summary>
    /// Same normal estimate as ceidy, but over at most four triangles around the point, so 24 ints
    /// on the stack are enough. This is the version xwzhd calls for each vertex. Triangles are
    /// written through a moving pointer, and their count comes from how far that pointer moved.
    /// </summary>
    private unsafe SharpDX.Vector3 ceidz(int column, int row, SharpDX.Vector3[][] points, int lastColumn, int lastRow, float length)
    {
        // stackalloc memory lives only for this call, so no heap array is made per vertex.
        int* corners = stackalloc int[24];
        int* cursor = corners;
        // Interior point: the triangle toward column + 1 and row + 1 is always present. Triangles
        // reaching to column - 1 or row - 1 are added only when those indices exist.
        if (column < lastColumn && row < lastRow)
        {
            *cursor = column;
            cursor++;
            *cursor = row;
            cursor++;
            *cursor = column + 1;
            cursor++;
            *cursor = row;
            cursor++;
            *cursor = column;
            cursor++;
            *cursor = row + 1;
            cursor++;
            // Triangle formed by the point, its lower neighbour and its left neighbour.
            if (0 < column)
            {
                *cursor = column;
                cursor++;
                *cursor = row;
                cursor++;
                *cursor = column;
                cursor++;
                *cursor = row + 1;
                cursor++;
                *cursor = column - 1;
                cursor++;
                *cursor = row;
                cursor++;
            }
            // Triangle with the upper and right neighbours. When column - 1 also exists, the
            // triangle joining left, upper and the point is added, for at most four triangles, or
            // 24 ints.
            if (0 < row)
            {
                *cursor = column;
                cursor++;
                *cursor = row;
                cursor++;
                *cursor = column;
                cursor++;
                *cursor = row - 1;
                cursor++;
                *cursor = column + 1;
                cursor++;
                *cursor = row;
                cursor++;
                // This one starts at the left neighbour rather than at the point, so its edges run
                // from (column - 1, row).
                if (0 < column)
                {
                    *cursor = column - 1;
                    cursor++;
                    *cursor = row;
                    cursor++;
                    *cursor = column;
                    cursor++;
                    *cursor = row - 1;
                    cursor++;
                    *cursor = column;
                    cursor++;
                    *cursor = row;
                    cursor++;
                }
            }
        }
        else if (column == lastColumn)
        {
            // Last column: the point gets the triangle with its lower and left neighbours, plus
            // one with its left and upper neighbours when row - 1 exists. With no row below
            // either, only the left-upper triangle starting at column - 1 is used.
            if (row < lastRow)
            {
                *cursor = column;
                cursor++;
                *cursor = row;
                cursor++;
                *cursor = column;
                cursor++;
                *cursor = row + 1;
                cursor++;
                *cursor = column - 1;
                cursor++;
                *cursor = row;
                cursor++;
                if (0 < row)
                {
                    *cursor = column;
                    cursor++;
                    *cursor = row;
                    cursor++;
                    *cursor = column - 1;
                    cursor++;
                    *cursor = row;
                    cursor++;
                    *cursor = column;
                    cursor++;
                    *cursor = row - 1;
                    cursor++;
                }
            }
            else
            {
                *cursor = column - 1;
                cursor++;
                *cursor = row;
                cursor++;
                *cursor = column;
                cursor++;
                *cursor = row - 1;
                cursor++;
                *cursor = column;
                cursor++;
                *cursor = row;
                cursor++;
            }
        }
        else if (row == lastRow)
        {
            *cursor = column;
            cursor++;
            *cursor = row;
            cursor++;
            *cursor = column;
            cursor++;
            *cursor = row - 1;
            cursor++;
            *cursor = column + 1;
            cursor++;
            *cursor = row;
            cursor++;
            // Last row: the point always gets the triangle toward row - 1 and column + 1. This
            // branch adds the triangle with the left and upper neighbours when column - 1 exists.
            if (0 < column)
            {
                *cursor = column;
                cursor++;
                *cursor = row;
                cursor++;
                *cursor = column - 1;
                cursor++;
                *cursor = row;
                cursor++;
                *cursor = column;
                cursor++;
                *cursor = row - 1;
                cursor++;
            }
        }
        float normalX = 0f;
        float normalY = 0f;
        float normalZ = 0f;
        // The pointer difference is the number of ints written, always a multiple of 6. Zero
        // triangles give count 0, and the loop does not run.
        int count = (int)(cursor - corners);
        int offset = 0;
        while (offset < count)
        {
            // Each pass repositions cursor at the start of the next six-int triangle.
            cursor = corners + offset;
            int column0 = *cursor;
            int row0 = cursor[1];
            int column1 = cursor[2];
            int row1 = cursor[3];
            int column2 = cursor[4];
            int row2 = cursor[5];
            SharpDX.Vector3 origin = points[column0][row0];
            SharpDX.Vector3 second = points[column1][row1];
            float edge1X = second.X - origin.X;
            float edge1Y = second.Y - origin.Y;
            float edge1Z = second.Z - origin.Z;
            SharpDX.Vector3 third = points[column2][row2];
            float edge2X = third.X - origin.X;
            float edge2Y = third.Y - origin.Y;
            float edge2Z = third.Z - origin.Z;
            // The skip, the inverse weighting and the rescaling below match ceidy step for step.
            if (edge1Y != float.NegativeInfinity && edge2Y != float.NegativeInfinity)
            {
                float crossX = edge1Y * edge2Z - edge1Z * edge2Y;
                float crossY = edge1Z * edge2X - edge1X * edge2Z;
                float crossZ = edge1X * edge2Y - edge1Y * edge2X;
                float lengthSquared = crossX * crossX + crossY * crossY + crossZ * crossZ;
                if (lengthSquared != 0f)
                {
                    float scale = -1f / lengthSquared;
                    crossX *= scale;
                    crossY *= scale;
                    crossZ *= scale;
                }
                normalX += crossX;
                normalY += crossY;
                normalZ += crossZ;
            }
            offset += 6;
        }
        float normalLength = (float)Math.Sqrt((double)(normalX * normalX + normalY * normalY + normalZ * normalZ));
        if (normalLength != 0f)
        {
            float scale = length / normalLength;
            normalX *= scale;
            normalY *= scale;
            normalZ *= scale;
        }
        return new SharpDX.Vector3(normalX, normalY, normalZ);
    }

    /// <summary>
    /// Fills geometry from the grid and, if createBuffers is set, uploads it. state carries what
    /// the per-point and per-row callbacks share: gsatm the column count, gsatj and gsatk the last
    /// column and row indices, gsatn strip mode, gsatr the points, gsatu the normal sign, gsats
    /// whether normals are made, gsatv whether indices are reused, and gsato and gsatl the strip
    /// and list index arrays.
    /// </summary>
    public override void xwzhd(ref gtanv geometry, ref gtanv previousGeometry, ElvaRo.RenderingEngine.RenderingEngineBase.pogqx fillMode, int vertexCount, ColorRD color, gtass style, int styleValue, bool mirrorTextureX, bool keepTextureY, int columnCount, int rowCount, ref SharpDX.Vector3[][] points, ref int[] colors, SharpDX.Vector2[][] textureCoordinates, int triangleCount, bool createBuffers, ref int indexColumnCount, ref int indexRowCount, ref int requestedColumnCount, ref int requestedRowCount, bool invertNormals, bool flipNormals, bool skipNormals, bool reuseIndices, bool extraOption, bool useStrip, ref object vertexBuffer, ref object indexBuffer, ref gtary drawMode, float[,] values)
    {
        gtaqm.eavfq state = new gtaqm.eavfq();
        state.gsatm = columnCount;
        state.gsatn = useStrip;
        state.gsatq = values;
        state.gsatt = this;
        state.gsatp = null;
        // An existing gtaqf keeps its topology. Only a newly created one gets strip or list
        // topology from useStrip, and it replaces the caller's geometry.
        if (geometry is gtaqf)
        {
            state.gsatp = geometry as gtaqf;
        }
        else
        {
            state.gsatp = new gtaqf(this);
            state.gsatp.apflr = (state.gsatn ? SharpDX.Direct3D.PrimitiveTopology.TriangleStrip : SharpDX.Direct3D.PrimitiveTopology.TriangleList);
            geometry = state.gsatp;
        }
        // Last valid row and column indices, in the form ceidz expects for lastRow and lastColumn.
        state.gsatk = rowCount - 1;
        state.gsatj = state.gsatm - 1;
        bool textured = false;
        // gsatw is true only for fill mode webvk, which then takes the colored-vertex path below.
        state.gsatw = fillMode == ElvaRo.RenderingEngine.RenderingEngineBase.pogqx.webvk;
        uint[] previousIndices = null;
        gtaqf previous = null;
        // Old indices come from previousGeometry when it is a gtaqf, and otherwise from the
        // current geometry, which may be the new empty one.
        if (previousGeometry is gtaqf)
        {
            previous = previousGeometry as gtaqf;
        }
        else
        {
            previous = state.gsatp;
        }
        if (previous != null)
        {
            previousIndices = previous.apfmv;
        }
        state.gsatp.apflo = vertexCount;
        // webvo: textured gtanl vertices with stride value 36. The colored array is dropped, and
        // the textured one is reallocated only when its length differs from vertexCount, so
        // same-size updates reuse it.
        if (fillMode == ElvaRo.RenderingEngine.RenderingEngineBase.pogqx.webvo)
        {
            state.gsatp.apfmp = null;
            if (state.gsatp.apfml == null || state.gsatp.apfml.Length != vertexCount)
            {
                state.gsatp.apfml = new gtanl[vertexCount];
            }
            state.gsatp.apflp = 36;
            state.gsatp.apfmj = gtaqf.okowx.yffdn;
            state.gsatp.apfmw = null;
            textured = true;
        }
        else if (fillMode == ElvaRo.RenderingEngine.RenderingEngineBase.pogqx.webvm || fillMode == 0 || fillMode == ElvaRo.RenderingEngine.RenderingEngineBase.pogqx.webvl || state.gsatw)
        {
            // webvm, value 0, webvl and webvk: colored gtamz vertices with stride value 28. The
            // textured array is dropped, and the colored one is reallocated only on a size change.
            state.gsatp.apfml = null;
            if (state.gsatp.apfmp == null || state.gsatp.apfmp.Length != vertexCount)
            {
                state.gsatp.apfmp = new gtamz[vertexCount];
            }
            state.gsatp.apflp = 28;
            state.gsatp.apfmj = gtaqf.okowx.yffdr;
            state.gsatp.apfmw = null;
            // The color is converted once and its ARGB value written into every vertex.
            int argb = color.ivhfw();
            int vertex = 0;
            while (vertex < vertexCount)
            {
                state.gsatp.apfmp[vertex].npjhx = argb;
                vertex++;
            }
        }
        // Indices are reused only if all of these hold: a previous geometry exists, the stored
        // index grid size equals the requested one, the index buffer is a live Buffer, and
        // reuseIndices is set. Any failure rebuilds them.
        Buffer existingIndexBuffer = indexBuffer as Buffer;
        state.gsatv = previous != null && indexColumnCount == requestedColumnCount && indexRowCount == requestedRowCount && existingIndexBuffer != null && !existingIndexBuffer.IsDisposed && reuseIndices;
        state.gsato = null;
        state.gsatl = null;
        if (!state.gsatv)
        {
            // Strip index count. For 3 columns and 3 rows: (3 - 2) * 4 + 3 * 3 + 3 - 2 = 14. The
            // list array always gets three slots per triangle, even in strip mode, because it is
            // kept as the secondary index array.
            int stripIndexCount = (rowCount - 2) * (state.gsatm + 1) + rowCount * state.gsatm + rowCount - 2;
            if (state.gsatn)
            {
                state.gsato = new uint[stripIndexCount];
            }
            state.gsatl = new uint[triangleCount * 3];
        }
        // skipNormals only stops normals being made here and in the rebuild step below.
        state.gsats = !skipNormals;
        // invertNormals and flipNormals each toggle the sign. With neither set, flip is true and
        // gsatu is -1, which ceidz takes as its target length.
        bool flip = !invertNormals;
        if (flipNormals)
        {
            flip = !flip;
        }
        state.gsatu = flip ? -1f : 1f;
        state.gsatr = points;
        // Default texture coordinates spread evenly from 0 to 1. With 5 columns stepU is 0.25, so
        // column 1 gets U 0.25, or 0.75 when mirrored.
        if (textured)
        {
            float maxU = 1f;
            float maxV = 1f;
            float stepU = maxU / (state.gsatm - 1);
            float stepV = maxV / (rowCount - 1);
            // The four loops differ only in mirroring. mirrorTextureX maps U to 1 - U. V is kept
            // when keepTextureY is set and mapped to 1 - V otherwise, for both given and default
            // coordinates.
            if (mirrorTextureX && keepTextureY)
            {
                for (int row = 0; row < rowCount; row++)
                {
                    for (int column = 0; column < state.gsatm; column++)
                    {
                        // Vertices are stored row by row while points is indexed [column][row].
                        // With 4 columns, point [2][1] lands at vertex 2 + 1 * 4 = 6.
                        int vertexIndex = column + row * state.gsatm;
                        state.gsatp.apfml[vertexIndex].vqtel = points[column][row];
                        if (textureCoordinates != null)
                        {
                            state.gsatp.apfml[vertexIndex].vqteo.X = 1f - textureCoordinates[column][row].X;
                            state.gsatp.apfml[vertexIndex].vqteo.Y = textureCoordinates[column][row].Y;
                        }
                        else
                        {
                            state.gsatp.apfml[vertexIndex].vqteo.X = maxU - column * stepU;
                            state.gsatp.apfml[vertexIndex].vqteo.Y = row * stepV;
                        }
                        if (state.gsats)
                        {
                            // The normal comes from the neighbouring grid points, with magnitude 1
                            // and sign from gsatu.
                            state.gsatp.apfml[vertexIndex].vqtem = this.ceidz(column, row, state.gsatr, state.gsatj, state.gsatk, state.gsatu);
                        }
                        state.gsatp.apfml[vertexIndex].vqten = color.ivhfw();
                        if (!state.gsatv)
                        {
                            // Index entries for this grid point are added only when indices are
                            // being rebuilt.
                            state.cnmau(column, row);
                        }
                    }
                }
            }
            else if (mirrorTextureX && !keepTextureY)
            {
                // Mirrored U and mirrored V.
                for (int row = 0; row < rowCount; row++)
                {
                    for (int column = 0; column < state.gsatm; column++)
                    {
                        int vertexIndex = column + row * state.gsatm;
                        state.gsatp.apfml[vertexIndex].vqtel = points[column][row];
                        if (textureCoordinates != null)
                        {
                            state.gsatp.apfml[vertexIndex].vqteo.X = 1f - textureCoordinates[column][row].X;
                            state.gsatp.apfml[vertexIndex].vqteo.Y = 1f - textureCoordinates[column][row].Y;
                        }
                        else
                        {
                            state.gsatp.apfml[vertexIndex].vqteo.X = maxU - column * stepU;
                            state.gsatp.apfml[vertexIndex].vqteo.Y = maxV - row * stepV;
                        }
                        if (state.gsats)
                        {
                            state.gsatp.apfml[vertexIndex].vqtem = this.ceidz(column, row, state.gsatr, state.gsatj, state.gsatk, state.gsatu);
                        }
                        state.gsatp.apfml[vertexIndex].vqten = color.ivhfw();
                        if (!state.gsatv)
                        {
                            state.cnmau(column, row);
                        }
                    }
                }
            }
            else if (!mirrorTextureX && keepTextureY)
            {
                // U and V as given, neither mirrored.
                for (int row = 0; row < rowCount; row++)
                {
                    for (int column = 0; column < state.gsatm; column++)
                    {
                        int vertexIndex = column + row * state.gsatm;
                        state.gsatp.apfml[vertexIndex].vqtel = points[column][row];
                        if (textureCoordinates != null)
                        {
                            state.gsatp.apfml[vertexIndex].vqteo.X = textureCoordinates[column][row].X;
                            state.gsatp.apfml[vertexIndex].vqteo.Y = textureCoordinates[column][row].Y;
                        }
                        else
                        {
                            state.gsatp.apfml[vertexIndex].vqteo.X = column * stepU;
                            state.gsatp.apfml[vertexIndex].vqteo.Y = row * stepV;
                        }
                        if (state.gsats)
                        {
                            state.gsatp.apfml[vertexIndex].vqtem = this.ceidz(column, row, state.gsatr, state.gsatj, state.gsatk, state.gsatu);
                        }
                        state.gsatp.apfml[vertexIndex].vqten = color.ivhfw();
                        if (!state.gsatv)
                        {
                            state.cnmau(column, row);
                        }
                    }
                }
            }
            else
            {
                // U as given, V mirrored.
                for (int row = 0; row < rowCount; row++)
                {
                    for (int column = 0; column < state.gsatm; column++)
                    {
                        int vertexIndex = column + row * state.gsatm;
                        state.gsatp.apfml[vertexIndex].vqtel = points[column][row];
                        if (textureCoordinates != null)
                        {
                            state.gsatp.apfml[vertexIndex].vqteo.X = textureCoordinates[column][row].X;
                            state.gsatp.apfml[vertexIndex].vqteo.Y = 1f - textureCoordinates[column][row].Y;
                        }
                        else
                        {
                            state.gsatp.apfml[vertexIndex].vqteo.X = column * stepU;
                            state.gsatp.apfml[vertexIndex].vqteo.Y = maxV - row * stepV;
                        }
                        if (state.gsats)
                        {
                            state.gsatp.apfml[vertexIndex].vqtem = this.ceidz(column, row, state.gsatr, state.gsatj, state.gsatk, state.gsatu);
                        }
                        state.gsatp.apfml[vertexIndex].vqten = color.ivhfw();
                        if (!state.gsatv)
                        {
                            state.cnmau(column, row);
                        }
                    }
                }
            }
        }
        else if (fillMode == ElvaRo.RenderingEngine.RenderingEngineBase.pogqx.webvn)
        {
            // webvn: any pooled array in apfmm goes back to ArrayPool and apfmg is reset, so that
            // pool memory is not kept. The vertex arrays listed next are set to null, and only the
            // gtana array stays.
            if (state.gsatp.apfmm != null)
            {
                ArrayPool<gtanh>.Shared.Return(state.gsatp.apfmm, false);
                state.gsatp.apfmg = 0;
            }
            state.gsatp.apfmm = null;
            state.gsatp.apfmn = null;
            state.gsatp.apfmo = null;
            state.gsatp.apfmp = null;
            state.gsatp.apfmk = null;
            state.gsatp.apfml = null;
            state.gsatp.apfmw = null;
            if (state.gsatp.apfmq == null || state.gsatp.apfmq.Length != vertexCount)
            {
                // The gtana array is reallocated only when its length differs from vertexCount.
                state.gsatp.apfmq = new gtana[vertexCount];
            }
            state.gsatp.apflp = 28;
            state.gsatp.apfmj = gtaqf.okowx.yffds;
            // Rows are filled concurrently, with one state.cnmav call for each row index from 0 to
            // rowCount - 1. Anything these calls reach through state is touched from several
            // threads at once.
            Parallel.For(0, rowCount, new Action<int>(state.cnmav));
        }
        else
        {
            // Every other fill mode: colored vertices filled per row by eavfr.qgadb, which reaches
            // the shared state through bacxn and the per-point colors through bacxm.
            gtaqm.eavfr rowBuilder = new gtaqm.eavfr();
            rowBuilder.bacxn = state;
            rowBuilder.bacxn.gsatp.apfmj = gtaqf.okowx.yffdr;
            rowBuilder.bacxm = colors;
            Parallel.For(0, rowCount, new Action<int>(rowBuilder.qgadb));
        }
        // Fresh indices: in strip mode the strip array is primary and the list array secondary. In
        // list mode the list array is primary and gtaql.dhdbm derives the secondary from it. The
        // grid size is stored so that a later call can check whether reuse is possible.
        if (!state.gsatv)
        {
            if (state.gsatn)
            {
                state.gsatp.apfmv = state.gsato;
                state.gsatp.apfmw = state.gsatl;
            }
            else
            {
                state.gsatp.apfmv = state.gsatl;
                state.gsatp.apfmw = gtaql.dhdbm<uint>(state.gsatl);
            }
            indexColumnCount = requestedColumnCount;
            indexRowCount = requestedRowCount;
        }
        else
        {
            // Reuse path: the previous primary indices are kept unchanged.
            state.gsatp.apfmv = previousIndices;
        }
        // Without reuse, the geometry goes through xwzba and the old one is passed to gtaql.dhdbh.
        // The result replaces both geometry and state.gsatp, so everything below works on the
        // rebuilt object.
        if (!reuseIndices)
        {
            gtanv rebuilt = (gtaqf)this.xwzba((gtanv)state.gsatp);
            gtaql.dhdbh(state.gsatp);
            geometry = (state.gsatp = (gtaqf)rebuilt);
            if (!skipNormals)
            {
                // Normals on the rebuilt geometry are recomputed with the same flip sign used for
                // the per-vertex normals above.
                if (textured)
                {
                    this.ceihh(state.gsatp.apfml, flip, true);
                }
                else
                {
                    // ceihd is told whether the topology is a triangle list.
                    this.ceihd<gtamz>(state.gsatp.apfmp, flip, state.gsatp.apflr == SharpDX.Direct3D.PrimitiveTopology.TriangleList);
                }
            }
        }
        // previousGeometry is released through gtanv.cfduk only when it is a different object, so
        // updating the same geometry in place never releases it.
        if (!object.ReferenceEquals(previousGeometry, geometry))
        {
            gtanv.cfduk(previousGeometry);
        }
        // The caller's previousGeometry now points at the current geometry, ready for the next
        // call.
        previousGeometry = geometry;
        state.gsatp.wscah = true;
        // The vertex buffer is refreshed on every call that creates buffers. A new index buffer is
        // made when indices were rebuilt or the old buffer is disposed, and it is also stored on
        // the geometry.
        if (createBuffers)
        {
            this.xwzjb(vertexBuffer, geometry, false);
            if (!state.gsatv || existingIndexBuffer != null && existingIndexBuffer.IsDisposed)
            {
                indexBuffer = this.xwzja(existingIndexBuffer, geometry, false);
                state.gsatp.apfna = indexBuffer as Buffer;
            }
            // Textured output takes priority. The strip mode is chosen whenever strip indices
            // are in use, freshly built or reused.
            if (textured)
            {
                drawMode = gtary.epdqx;
            }
            else if (state.gsatn)
            {
                drawMode = gtary.epdqu;
            }
            else
            {
                drawMode = gtary.epdqv;
            }
        }
    }

    /// <summary>
    /// Builds line geometry for the grid: a segment from each point to its right neighbour and one
    /// to its lower neighbour. lineType 0 is handled here, and other line types go to xwzgk or
    /// ceidg. Vertices carry a color or, with useValues, a scalar from values[column, row]. colors
    /// is read row by row as colors[row * columnCount + column].
    /// </summary>
    public override void xwzhe(int columnCount, int rowCount, ref gtanv geometry, ref SharpDX.Vector3[][] points, ref int[] colors, gtasb lineType, int colorArgb, float lineWidth, gtarz pattern, int patternLength, SharpDX.Vector3 offset, bool perPointColors, bool useValues, float[,] values)
    {
        gtaqf lineGeometry = null;
        // An existing gtaqf is reused. Otherwise a new one replaces the caller's geometry.
        if (geometry is gtaqf)
        {
            lineGeometry = geometry as gtaqf;
        }
        else
        {
            lineGeometry = new gtaqf(this);
            geometry = lineGeometry;
        }
        if (lineType == 0)
        {
            int index = 0;
            // Pattern wsowa draws points, and any other pattern draws lines.
            lineGeometry.apflr = (pattern == gtarz.wsowa ? SharpDX.Direct3D.PrimitiveTopology.PointList : SharpDX.Direct3D.PrimitiveTopology.LineList);
            List<gtant> colorVertices = null;
            List<gtanu> valueVertices = null;
            // Patterns other than wsovu can split a segment into a varying number of pieces, so
            // vertices collect in growing lists. wsovu writes exactly two vertices per segment
            // into arrays sized beforehand.
            if (pattern != gtarz.wsovu)
            {
                colorVertices = new List<gtant>(500);
                valueVertices = new List<gtanu>(500);
            }
            else
            {
                // Segment count is rowCount * (columnCount - 1) horizontal plus columnCount *
                // (rowCount - 1) vertical. For 3 columns by 2 rows: 2 * 2 + 3 * 1 = 7 segments, or
                // 14 vertices. Each point is visited once and writes its right segment, then its
                // lower one, so index ends exactly at this size.
                int segmentCount = rowCount * (columnCount - 1) + columnCount * (rowCount - 1);
                if (!useValues)
                {
                    lineGeometry.apfmo = new gtant[segmentCount * 2];
                    lineGeometry.apflp = 16;
                    lineGeometry.apfmj = gtaqf.okowx.yffdq;
                }
                else
                {
                    lineGeometry.apfmr = new gtanu[segmentCount * 2];
                    lineGeometry.apflp = 16;
                    lineGeometry.apfmj = gtaqf.okowx.yffdt;
                }
            }
            for (int row = 0; row < rowCount; row++)
            {
                // Pattern phase restarts with each row and carries from segment to segment within
                // it, across both right and lower segments, through the ref arguments.
                float patternOffset = 0f;
                int patternIndex = 0;
                bool patternVisible = true;
                for (int column = 0; column < columnCount; column++)
                {
                    if (pattern == gtarz.wsovu)
                    {
                        if (useValues)
                        {
                            // The last column has no right segment and the last row has no lower
                            // one.
                            if (column < columnCount - 1)
                            {
                                lineGeometry.apfmr[index].onddh = points[column][row] + offset;
                                lineGeometry.apfmr[index++].onddi = values[column, row];
                                lineGeometry.apfmr[index].onddh = points[column + 1][row] + offset;
                                lineGeometry.apfmr[index++].onddi = values[column + 1, row];
                            }
                            if (row < rowCount - 1)
                            {
                                lineGeometry.apfmr[index].onddh = points[column][row] + offset;
                                lineGeometry.apfmr[index++].onddi = values[column, row];
                                lineGeometry.apfmr[index].onddh = points[column][row + 1] + offset;
                                lineGeometry.apfmr[index++].onddi = values[column, row + 1];
                            }
                        }
                        else
                        {
                            if (column < columnCount - 1)
                            {
                                lineGeometry.apfmo[index].ebhwd = points[column][row] + offset;
                                if (perPointColors)
                                {
                                    // Per-point colors are read row by row, while points are read
                                    // [column][row].
                                    lineGeometry.apfmo[index].ebhwe = colors[row * columnCount + column];
                                }
                                else
                                {
                                    lineGeometry.apfmo[index].ebhwe = colorArgb;
                                }
                                index++;
                                lineGeometry.apfmo[index].ebhwd = points[column + 1][row] + offset;
                                if (perPointColors)
                                {
                                    lineGeometry.apfmo[index].ebhwe = colors[row * columnCount + column + 1];
                                }
                                else
                                {
                                    lineGeometry.apfmo[index].ebhwe = colorArgb;
                                }
                                index++;
                            }
                            if (row < rowCount - 1)
                            {
                                lineGeometry.apfmo[index].ebhwd = points[column][row] + offset;
                                if (perPointColors)
                                {
                                    lineGeometry.apfmo[index].ebhwe = colors[row * columnCount + column];
                                }
                                else
                                {
                                    lineGeometry.apfmo[index].ebhwe = colorArgb;
                                }
                                index++;
                                lineGeometry.apfmo[index].ebhwd = points[column][row + 1] + offset;
                                if (perPointColors)
                                {
                                    // The lower neighbour's color is one full row further on, at
                                    // (row + 1) * columnCount + column.
                                    lineGeometry.apfmo[index].ebhwe = colors[(row + 1) * columnCount + column];
                                }
                                else
                                {
                                    lineGeometry.apfmo[index].ebhwe = colorArgb;
                                }
                                index++;
                            }
                        }
                    }
                    else if (useValues)
                    {
                        // hnqey returns the pattern pieces of the segment as value vertices and
                        // advances the shared pattern state.
                        if (column < columnCount - 1)
                        {
                            SharpDX.Vector3 start = points[column][row] + offset;
                            float startValue = values[column, row];
                            SharpDX.Vector3 end = points[column + 1][row] + offset;
                            float endValue = values[column + 1, row];
                            valueVertices.AddRange(this.hnqey(start, end, pattern, patternLength, startValue, endValue, ref patternOffset, ref patternIndex, ref patternVisible));
                        }
                        if (row < rowCount - 1)
                        {
                            SharpDX.Vector3 start = points[column][row] + offset;
                            float startValue = values[column, row];
                            SharpDX.Vector3 end = points[column][row + 1] + offset;
                            float endValue = values[column, row + 1];
                            valueVertices.AddRange(this.hnqey(start, end, pattern, patternLength, startValue, endValue, ref patternOffset, ref patternIndex, ref patternVisible));
                        }
                    }
                    else
                    {
                        if (column < columnCount - 1)
                        {
                            // The offset is added to both ends before the segment is handed to the
                            // pattern splitter.
                            SharpDX.Vector3 start = points[column][row];
                            start += offset;
                            int startColor = 0;
                            if (perPointColors)
                            {
                                startColor = colors[row * columnCount + column];
                            }
                            else
                            {
                                startColor = colorArgb;
                            }
                            SharpDX.Vector3 end = points[column + 1][row];
                            end += offset;
                            int endColor = 0;
                            if (perPointColors)
                            {
                                endColor = colors[row * columnCount + column + 1];
                            }
                            else
                            {
                                endColor = colorArgb;
                            }
                            // hnqex does the same for colored vertices, taking the colors at both
                            // ends.
                            colorVertices.AddRange(this.hnqex(start, end, pattern, patternLength, startColor, endColor, ref patternOffset, ref patternIndex, ref patternVisible));
                        }
                        if (row < rowCount - 1)
                        {
                            SharpDX.Vector3 start = points[column][row];
                            start += offset;
                            int startColor = 0;
                            if (perPointColors)
                            {
                                startColor = colors[row * columnCount + column];
                            }
                            else
                            {
                                startColor = colorArgb;
                            }
                            SharpDX.Vector3 end = points[column][row + 1];
                            end += offset;
                            int endColor = 0;
                            if (perPointColors)
                            {
                                endColor = colors[(row + 1) * columnCount + column];
                            }
                            else
                            {
                                endColor = colorArgb;
                            }
                            colorVertices.AddRange(this.hnqex(start, end, pattern, patternLength, startColor, endColor, ref patternOffset, ref patternIndex, ref patternVisible));
                        }
                    }
                }
            }
            // Collected pattern pieces become the vertex array for the chosen vertex kind.
            if (pattern != gtarz.wsovu)
            {
                if (useValues)
                {
                    lineGeometry.apfmr = valueVertices.ToArray();
                    lineGeometry.apflp = 16;
                }
                else
                {
                    lineGeometry.apfmo = colorVertices.ToArray();
                    lineGeometry.apflp = 16;
                }
            }
        }
        else
        {
            // Other line types: the same segment walk fills flat position arrays plus either
            // colors or values. The line geometry itself is then built by xwzgk or ceidg.
            int segmentCount = rowCount * (columnCount - 1) + columnCount * (rowCount - 1);
            SharpDX.Vector3[] vertices = new SharpDX.Vector3[segmentCount * 2];
            ColorRD[] lineColors = null;
            float[] lineValues = null;
            if (!useValues)
            {
                lineColors = new ColorRD[segmentCount * 2];
            }
            else
            {
                lineValues = new float[segmentCount * 2];
            }
            // Converted once and reused for every vertex when perPointColors is off.
            ColorRD defaultColor = (ColorRD)colorArgb;
            int vertexIndex = 0;
            for (int row = 0; row < rowCount; row++)
            {
                for (int column = 0; column < columnCount; column++)
                {
                    if (column < columnCount - 1)
                    {
                        vertices[vertexIndex] = points[column][row] + offset;
                        if (!useValues)
                        {
                            if (!perPointColors)
                            {
                                lineColors[vertexIndex] = defaultColor;
                            }
                            else
                            {
                                // Per-point colors are converted from ARGB for each vertex.
                                lineColors[vertexIndex] = ColorRD.FromArgb(colors[row * columnCount + column]);
                            }
                        }
                        else
                        {
                            lineValues[vertexIndex] = values[column, row];
                        }
                        vertices[vertexIndex + 1] = points[column + 1][row] + offset;
                        if (!useValues)
                        {
                            if (!perPointColors)
                            {
                                lineColors[vertexIndex + 1] = defaultColor;
                            }
                            else
                            {
                                lineColors[vertexIndex + 1] = ColorRD.FromArgb(colors[row * columnCount + column + 1]);
                            }
                        }
                        else
                        {
                            lineValues[vertexIndex + 1] = values[column + 1, row];
                        }
                        vertexIndex += 2;
                    }
                    if (row < rowCount - 1)
                    {
                        vertices[vertexIndex] = points[column][row] + offset;
                        if (!useValues)
                        {
                            if (!perPointColors)
                            {
                                lineColors[vertexIndex] = defaultColor;
                            }
                            else
                            {
                                lineColors[vertexIndex] = ColorRD.FromArgb(colors[row * columnCount + column]);
                            }
                        }
                        else
                        {
                            lineValues[vertexIndex] = values[column, row];
                        }
                        vertices[vertexIndex + 1] = points[column][row + 1] + offset;
                        if (!useValues)
                        {
                            if (!perPointColors)
                            {
                                lineColors[vertexIndex + 1] = defaultColor;
                            }
                            else
                            {
                                lineColors[vertexIndex + 1] = ColorRD.FromArgb(colors[(row + 1) * columnCount + column]);
                            }
                        }
                        else
                        {
                            lineValues[vertexIndex + 1] = values[column, row + 1];
                        }
                        vertexIndex += 2;
                    }
                }
            }
            if (!useValues)
            {
                // From here on, both geometry and lineGeometry refer to the object returned by
                // xwzgk or ceidg.
                geometry = this.xwzgk(vertices, true, lineWidth, lineType, pattern, patternLength, gtasa.bvrat, lineColors, gtasd.nkutr);
            }
            else
            {
                geometry = this.ceidg(vertices, true, lineWidth, lineType, pattern, patternLength, gtasa.bvrat, lineValues);
            }
            lineGeometry = (gtaqf)geometry;
        }
        // Vertex count and stride come from the first non-null array, in this order: value lines,
        // colored lines, colored vertices, gtana vertices. If all are null, both keep their
        // earlier values.
        if (lineGeometry.apfmr != null)
        {
            lineGeometry.apflo = lineGeometry.apfmr.Length;
            lineGeometry.apflp = 16;
        }
        else if (lineGeometry.apfmo != null)
        {
            lineGeometry.apflo = lineGeometry.apfmo.Length;
            lineGeometry.apflp = 16;
        }
        else if (lineGeometry.apfmp != null)
        {
            lineGeometry.apflo = lineGeometry.apfmp.Length;
            lineGeometry.apflp = 28;
        }
        else if (lineGeometry.apfmq != null)
        {
            lineGeometry.apflo = lineGeometry.apfmq.Length;
            lineGeometry.apflp = 28;
        }
        // nsotu is called last, after the vertex count and stride are set.
        lineGeometry.nsotu();
    }
}

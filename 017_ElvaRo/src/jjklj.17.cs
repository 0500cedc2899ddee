internal partial class jjklj : ElvaRo.RenderingEngine.RenderingEngineBase, jjknq
{
    /// <summary>
    /// Returns true as soon as the point (x, y) is within tolerance of one of the segments tested
    /// by mtrru. Vertices are read in groups of four, and only the second and third vertex of each
    /// group form the segment. For example, 8 vertices give the segments (1,2) and (5,6). Fewer
    /// than three vertices, or a null array, returns false.
    /// </summary>
    private static bool mtrrv(jjkje[] vertices, ElvaRo.RenderingDefinitions.PointFloat[] offsets, float x, float y, float tolerance)
    {
        bool result = false;
        if (vertices != null && vertices.Length >= 3)
        {
            const int step = 4;
            // A length that is not a multiple of four returns false before any test. This also
            // keeps index + 1 inside the array, because the last index visited is Length - 3.
            if ((vertices.Length % step) != 0)
            {
                return result;
            }
            SharpDX.Vector2 start, end, point;
            for (int index = 1; (index < vertices.Length); index = (index + step))
            {
                start.X = vertices[index].mtpzo;
                start.Y = vertices[index].mtpzp;
                end.X = vertices[(index + 1)].mtpzo;
                end.Y = vertices[(index + 1)].mtpzp;
                point.X = x;
                point.Y = y;
                // The loop stops at the first hit, so later groups are never examined.
                if (mtrru(1f, ref start, ref end, ref point, tolerance))
                {
                    return true;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Same test as the overload above, but each position is taken from the X and Y of mtpzl, and
    /// its Z is ignored.
    /// </summary>
    private static bool mtrrv(jjkjf[] vertices, ElvaRo.RenderingDefinitions.PointFloat[] offsets, float x, float y, float tolerance)
    {
        bool result = false;
        if (vertices != null && vertices.Length >= 3)
        {
            const int step = 4;
            if ((vertices.Length % step) != 0)
            {
                return result;
            }
            SharpDX.Vector2 start, end, point;
            for (int index = 1; (index < vertices.Length); index = (index + step))
            {
                start.X = vertices[index].mtpzl.X;
                start.Y = vertices[index].mtpzl.Y;
                end.X = vertices[(index + 1)].mtpzl.X;
                end.Y = vertices[(index + 1)].mtpzl.Y;
                point.X = x;
                point.Y = y;
                if (mtrru(1f, ref start, ref end, ref point, tolerance))
                {
                    return true;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Builds the four corners of a square of side 2 * halfSize centred on (x, y), and asks mttve
    /// whether any corner hits a triangle. For example, x = 10, y = 5, halfSize = 2 gives the
    /// corners (8,3), (12,3), (12,7) and (8,7). Without offsets the test runs here, one triangle at
    /// a time. With offsets the work is handed to state.mtrys, which runs once per offset in
    /// parallel.
    /// </summary>
    private static bool mtrrw(float x, float y, float halfSize, jjkjh[] vertices, ElvaRo.RenderingDefinitions.PointFloat[] offsets)
    {
        lhkns state = new lhkns();
        state.mtryl = offsets;
        state.mtqpx = vertices;
        state.mtryq = false;
        state.mtrym = new SharpDX.Vector3((x - halfSize), (y - halfSize), 0f);
        state.mtryn = new SharpDX.Vector3((x + halfSize), (y - halfSize), 0f);
        state.mtryo = new SharpDX.Vector3((x + halfSize), (y + halfSize), 0f);
        state.mtryp = new SharpDX.Vector3((x - halfSize), (y + halfSize), 0f);
        // Length is read before any null check, so vertices must not be null.
        state.mtryr = state.mtqpx.Length;
        if (((state.mtryl == null) || (state.mtryl.Length == 0)))
        {
            SharpDX.Vector3 corner1;
            corner1.Z = 0f;
            SharpDX.Vector3 corner2;
            corner2.Z = 0f;
            SharpDX.Vector3 corner3;
            corner3.Z = 0f;
            // Vertices are taken three at a time as triangles, so the count is expected to be a
            // multiple of three; otherwise index + 2 runs past the end.
            for (int index = 0; (index < state.mtryr); index = (index + 3))
            {
                corner1.X = state.mtqpx[index].mtpzo;
                corner1.Y = state.mtqpx[index].mtpzp;
                corner2.X = state.mtqpx[(index + 1)].mtpzo;
                corner2.Y = state.mtqpx[(index + 1)].mtpzp;
                corner3.X = state.mtqpx[(index + 2)].mtpzo;
                corner3.Y = state.mtqpx[(index + 2)].mtpzp;
                // The corners are checked in a fixed order and the method returns on the first
                // hit, so a triangle that touches several corners is reported only once.
                if (mttve(corner1, corner2, corner3, state.mtrym))
                {
                    return true;
                }
                if (mttve(corner1, corner2, corner3, state.mtryn))
                {
                    return true;
                }
                if (mttve(corner1, corner2, corner3, state.mtryo))
                {
                    return true;
                }
                if (mttve(corner1, corner2, corner3, state.mtryp))
                {
                    return true;
                }
            }
        }
        else
        {
            // The delegate runs against the shared state object, so any hit it finds comes back
            // only through state.mtryq, which is returned after Parallel.For has finished.
            System.Threading.Tasks.Parallel.For(0, state.mtryl.Length, jjkim.mtpwk, new System.Action<int, System.Threading.Tasks.ParallelLoopState>(state.mtrys));
        }
        return state.mtryq;
    }

    /// <summary>
    /// Unlike the jjkjf and jjkjh overloads, this one passes the centre point and halfSize straight
    /// to the five-argument mttve instead of building four corners. Without offsets, the triangles
    /// are scanned once; with offsets, every triangle is tested again at each offset. Large inputs
    /// go to the parallel delegates, and small ones use the sequential loops that return at the
    /// first hit.
    /// </summary>
    private bool mtrrw(float x, float y, float halfSize, jjkje[] vertices, ElvaRo.RenderingDefinitions.PointFloat[] offsets)
    {
        lhknt state = new lhknt();
        state.mtqpx = vertices;
        state.mtryu = halfSize;
        state.mtryl = offsets;
        state.mtryq = false;
        state.mtryt = new SharpDX.Vector3(x, y, 0f);
        state.mtryr = state.mtqpx.Length;
        if (((state.mtryl == null) || (state.mtryl.Length == 0)))
        {
            // Above 100000 vertices the scan is split across threads. At or below that, the
            // sequential loop is used, which can stop early.
            if ((state.mtryr > 100000))
            {
                // The parallel range counts triangles, not vertices. For example, 300000 vertices
                // give 100000 iterations of mtrys.
                System.Threading.Tasks.Parallel.For(0, (state.mtryr / 3), jjkim.mtpwk, new System.Action<int, System.Threading.Tasks.ParallelLoopState>(state.mtrys));
            }
            else
            {
                for (int index = 0; (index < state.mtryr); index = (index + 3))
                {
                    SharpDX.Vector3 corner1;
                    corner1.Z = 0f;
                    SharpDX.Vector3 corner2;
                    corner2.Z = 0f;
                    SharpDX.Vector3 corner3;
                    corner3.Z = 0f;
                    corner1.X = state.mtqpx[index].mtpzo;
                    corner1.Y = state.mtqpx[index].mtpzp;
                    corner2.X = state.mtqpx[(index + 1)].mtpzo;
                    corner2.Y = state.mtqpx[(index + 1)].mtpzp;
                    corner3.X = state.mtqpx[(index + 2)].mtpzo;
                    corner3.Y = state.mtqpx[(index + 2)].mtpzp;
                    if (mttve(corner1, corner2, corner3, state.mtryt, state.mtryu))
                    {
                        return true;
                    }
                }
            }
        }
        else
        {
            // More than 2000 offsets triggers the parallel path. Each iteration of mtryv handles
            // one offset across all triangles.
            if ((2000 < state.mtryl.Length))
            {
                System.Threading.Tasks.Parallel.For(0, state.mtryl.Length, jjkim.mtpwk, new System.Action<int, System.Threading.Tasks.ParallelLoopState>(state.mtryv));
            }
            else
            {
                for (int offsetIndex = 0; (offsetIndex < state.mtryl.Length); offsetIndex++)
                {
                    ElvaRo.RenderingDefinitions.PointFloat offset = state.mtryl[offsetIndex];
                    // Each triangle is shifted by the current offset before the test. For example,
                    // the triangle (0,0), (1,0), (0,1) with offset (5,5) is tested as (5,5),
                    // (6,5), (5,6).
                    for (int index = 0; (index < state.mtryr); index = (index + 3))
                    {
                        SharpDX.Vector3 corner1;
                        corner1.Z = 0f;
                        SharpDX.Vector3 corner2;
                        corner2.Z = 0f;
                        SharpDX.Vector3 corner3;
                        corner3.Z = 0f;
                        corner1.X = (state.mtqpx[index].mtpzo + offset.X);
                        corner1.Y = (state.mtqpx[index].mtpzp + offset.Y);
                        corner2.X = (state.mtqpx[(index + 1)].mtpzo + offset.X);
                        corner2.Y = (state.mtqpx[(index + 1)].mtpzp + offset.Y);
                        corner3.X = (state.mtqpx[(index + 2)].mtpzo + offset.X);
                        corner3.Y = (state.mtqpx[(index + 2)].mtpzp + offset.Y);
                        if (mttve(corner1, corner2, corner3, state.mtryt, state.mtryu))
                        {
                            return true;
                        }
                    }
                }
            }
        }
        return state.mtryq;
    }

    /// <summary>
    /// Uses the same four-corner square as the jjkjh overload, but always runs in parallel. Without
    /// offsets it loops over the triangle count (Length / 3) with mtrys; with offsets it loops over
    /// the offsets with mtryv. The result is read back from state.mtryq.
    /// </summary>
    private bool mtrrw(float x, float y, float halfSize, jjkjf[] vertices, ElvaRo.RenderingDefinitions.PointFloat[] offsets)
    {
        lhknu state = new lhknu();
        state.mtqpx = vertices;
        state.mtryl = offsets;
        state.mtryq = false;
        state.mtrym = new SharpDX.Vector3((x - halfSize), (y - halfSize), 0f);
        state.mtryn = new SharpDX.Vector3((x + halfSize), (y - halfSize), 0f);
        state.mtryo = new SharpDX.Vector3((x + halfSize), (y + halfSize), 0f);
        state.mtryp = new SharpDX.Vector3((x - halfSize), (y + halfSize), 0f);
        state.mtryr = state.mtqpx.Length;
        if (((state.mtryl == null) || (state.mtryl.Length == 0)))
        {
            System.Threading.Tasks.Parallel.For(0, (state.mtryr / 3), jjkim.mtpwk, new System.Action<int, System.Threading.Tasks.ParallelLoopState>(state.mtrys));
        }
        else
        {
            System.Threading.Tasks.Parallel.For(0, state.mtryl.Length, jjkim.mtpwk, new System.Action<int, System.Threading.Tasks.ParallelLoopState>(state.mtryv));
        }
        return state.mtryq;
    }

    /// <summary>
    /// Get the image pixels from container
    /// </summary>
    internal jjknp mtrrx(jjklo container, ElvaRo.WPF.ChartingMVVM.BitmapAntialiasOptions options)
    {
        // Passes the container's mtqro texture to the Texture2D overload, so a null texture there
        // yields null.
        return mtrrx(container.mtqro, options);
    }

    /// <summary>
    /// Get the image pixels from shader resource
    /// </summary>
    internal jjknp mtrrx(SharpDX.Direct3D11.Texture2D texture, ElvaRo.WPF.ChartingMVVM.BitmapAntialiasOptions options)
    {
        // Without a source texture or a device context there is nothing to copy from, so null is
        // returned.
        if (((texture == null) || (mtred == null)))
        {
            return null;
        }
        // The copy made by mtrpp is disposed when the using block exits, right after mttvn
        // returns. It exists only for the duration of that call.
        using (SharpDX.Direct3D11.Texture2D copy = mtrpp(texture))
        {
            // Only the local parameter is cleared; the caller's reference to the texture is not
            // changed.
            texture = null;
            return mttvn(new jjkkx(copy, mtred), options);
        }
    }

    /// <summary>
    ///  Direction inversion
    /// </summary>
    private void mtqkd(ref jjkjc[] vertices)
    {
        // Negates mtpzm of every element in place. Calling it twice restores the original values.
        int count = vertices.Length;
        for (int index = 0; (index < count); index++)
        {
            vertices[index].mtpzm = (vertices[index].mtpzm * -1f);
        }
    }

    /// <summary>
    /// Direction inversion
    /// </summary>
    private void mtqkd(ref jjkji[] vertices)
    {
        // Same in-place negation for jjkji elements; an empty array is left unchanged.
        int count = vertices.Length;
        for (int index = 0; (index < count); index++)
        {
            vertices[index].mtpzm = (vertices[index].mtpzm * -1f);
        }
    }

    /// <summary>
    /// Apply transformation
    /// </summary>
    private void mtqke(ref jjklc shape, ref SharpDX.Matrix rotation, ref SharpDX.Matrix translation)
    {
        // A null shape is left alone, without an exception.
        if ((shape == null))
        {
            return;
        }
        // SharpDX multiplies row vectors on the left, so rotation * translation rotates each
        // position first and then translates it.
        SharpDX.Matrix transform = (rotation * translation);
        // Only the first non-empty array among mtqzy, mtqzz and mtraa is transformed. If mtqzy has
        // data, the other two are not touched.
        if (((shape.mtqzy != null) && (shape.mtqzy.Length >= 1)))
        {
            for (int index = 0; (index < shape.mtqzy.Length); index++)
            {
                SharpDX.Vector4 position = SharpDX.Vector3.Transform(shape.mtqzy[index].mtpzl, transform);
                shape.mtqzy[index].mtpzl = new SharpDX.Vector3(position.X, position.Y, position.Z);
                // Normals are transformed by the rotation alone so the translation does not shift
                // them, then renormalised to unit length.
                SharpDX.Vector4 normal = SharpDX.Vector3.Transform(shape.mtqzy[index].mtpzm, rotation);
                shape.mtqzy[index].mtpzm = SharpDX.Vector3.Normalize(new SharpDX.Vector3(normal.X, normal.Y, normal.Z));
            }
        }
        else
        {
            if (((shape.mtqzz != null) && (shape.mtqzz.Length >= 1)))
            {
                for (int index = 0; (index < shape.mtqzz.Length); index++)
                {
                    SharpDX.Vector4 position = SharpDX.Vector3.Transform(shape.mtqzz[index].mtpzl, transform);
                    shape.mtqzz[index].mtpzl = new SharpDX.Vector3(position.X, position.Y, position.Z);
                    SharpDX.Vector4 normal = SharpDX.Vector3.Transform(shape.mtqzz[index].mtpzm, rotation);
                    shape.mtqzz[index].mtpzm = SharpDX.Vector3.Normalize(new SharpDX.Vector3(normal.X, normal.Y, normal.Z));
                }
            }
            else
            {
                // Elements of mtraa only have their positions moved; no normal is updated for
                // them.
                if (((shape.mtraa != null) && (shape.mtraa.Length >= 1)))
                {
                    for (int index = 0; (index < shape.mtraa.Length); index++)
                    {
                        SharpDX.Vector4 position = SharpDX.Vector3.Transform(shape.mtraa[index].mtpzl, transform);
                        shape.mtraa[index].mtpzl = new SharpDX.Vector3(position.X, position.Y, position.Z);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Inverse direction
    /// </summary>
    internal static void mtqld(jjkji[] vertices, bool invert, bool triangles)
    {
        // Hands each primitive to state.mtqrd in parallel. A primitive is a triangle of three
        // vertices when triangles is true, otherwise a quad of four. For example, 12 vertices give
        // 4 triangles or 3 quads.
        lhknw state = new lhknw();
        state.mtryw = triangles;
        state.mtqqq = vertices;
        int vertexCount = state.mtqqq.Length;
        int itemCount = 0;
        if (state.mtryw)
        {
            itemCount = (vertexCount / 3);
        }
        else
        {
            // Integer division drops trailing vertices, so 10 vertices as quads give 2 items and
            // the last two vertices are not processed.
            itemCount = (vertexCount / 4);
        }
        // invert becomes a factor of -1 or 1 in shared state, so the per-item delegate can apply
        // it by multiplying.
        state.mtqqr = (invert ? -1f : 1f);
        System.Threading.Tasks.Parallel.For(0, itemCount, jjkim.mtpwk, new System.Action<int>(state.mtqrd));
    }

    /// <summary>
    /// Copies the positions and colours of points into target one triangle at a time. target is
    /// reallocated only when it is null or its length differs from points, so a buffer of the right
    /// size is reused. colors must be at least as long as points.
    /// </summary>
    private static void mtrqf(ref jjkje[] target, ElvaRo.RenderingDefinitions.PointFloat[] points, ElvaRo.RenderingDefinitions.ColorRD[] colors, bool keepOrder)
    {
        int count = points.Length;
        if ((((target == null) || (target.Length != count))))
        {
            target = new jjkje[count];
        }
        // With keepOrder each triangle is copied as is. Otherwise its second and third vertices
        // are swapped, which reverses the winding: A, B, C becomes A, C, B.
        if (keepOrder)
        {
            // Only whole triangles are copied. With 7 points, the seventh target element keeps its
            // old value, or the default value in a new array.
            for (int triangle = 0; (triangle < (count / 3)); triangle++)
            {
                target[(triangle * 3)].mtpzo = points[(triangle * 3)].X;
                target[(triangle * 3)].mtpzp = points[(triangle * 3)].Y;
                target[(triangle * 3)].mtpzj = colors[(triangle * 3)].Color;
                target[((triangle * 3) + 1)].mtpzo = points[((triangle * 3) + 1)].X;
                target[((triangle * 3) + 1)].mtpzp = points[((triangle * 3) + 1)].Y;
                target[((triangle * 3) + 1)].mtpzj = colors[((triangle * 3) + 1)].Color;
                target[((triangle * 3) + 2)].mtpzo = points[((triangle * 3) + 2)].X;
                target[((triangle * 3) + 2)].mtpzp = points[((triangle * 3) + 2)].Y;
                target[((triangle * 3) + 2)].mtpzj = colors[((triangle * 3) + 2)].Color;
            }
        }
        else
        {
            for (int triangle = 0; (triangle < (count / 3)); triangle++)
            {
                target[(triangle * 3)].mtpzo = points[(triangle * 3)].X;
                target[(triangle * 3)].mtpzp = points[(triangle * 3)].Y;
                target[(triangle * 3)].mtpzj = colors[(triangle * 3)].Color;
                target[((triangle * 3) + 1)].mtpzo = points[((triangle * 3) + 2)].X;
                target[((triangle * 3) + 1)].mtpzp = points[((triangle * 3) + 2)].Y;
                target[((triangle * 3) + 1)].mtpzj = colors[((triangle * 3) + 2)].Color;
                target[((triangle * 3) + 2)].mtpzo = points[((triangle * 3) + 1)].X;
                target[((triangle * 3) + 2)].mtpzp = points[((triangle * 3) + 1)].Y;
                target[((triangle * 3) + 2)].mtpzj = colors[((triangle * 3) + 1)].Color;
            }
        }
    }

    /// <summary>
    /// Adds a face vector for every triangle in the index range [mtqlv, mtqlv + mtqlw) to the three
    /// vertices it uses, writing into range.mtqly. Each range has its own array, so parallel ranges
    /// never write to the same buffer.
    /// </summary>
    private static void mtrrz<T>(lhkmc range, uint[] indices, T[] vertices) where T : jjksh
    {
        int start = range.mtqlv;
        int end = (start + range.mtqlw);
        SharpDX.Vector3[] normals = range.mtqly;
        for (int index = start; (index < end); index = (index + 3))
        {
            uint index0 = indices[index];
            uint index1 = indices[(index + 1)];
            uint index2 = indices[(index + 2)];
            SharpDX.Vector3 point1 = vertices[((int)(index1))].muelu;
            SharpDX.Vector3 point0 = vertices[((int)(index0))].muelu;
            float edge1X = (point1.X - point0.X);
            float edge1Y = (point1.Y - point0.Y);
            float edge1Z = (point1.Z - point0.Z);
            SharpDX.Vector3 point2 = vertices[((int)(index2))].muelu;
            float edge2X = (point2.X - point0.X);
            float edge2Y = (point2.Y - point0.Y);
            float edge2Z = (point2.Z - point0.Z);
            // A triangle whose edge Y component is negative infinity contributes nothing to its
            // vertices.
            if (((edge1Y != float.NegativeInfinity) && (edge2Y != float.NegativeInfinity)))
            {
                // Cross product of edge1 and edge2, giving the face normal vector n of the
                // triangle.
                float normalX = ((edge1Y * edge2Z) - (edge1Z * edge2Y));
                float normalY = ((edge1Z * edge2X) - (edge1X * edge2Z));
                float normalZ = ((edge1X * edge2Y) - (edge1Y * edge2X));
                float lengthSquared = (((normalX * normalX) + (normalY * normalY)) + (normalZ * normalZ));
                // A degenerate triangle has a zero cross product; it is added as zero instead of
                // dividing by zero.
                if ((lengthSquared != 0f))
                {
                    // Dividing by the squared length and negating gives a vector of length 1/|n|
                    // that points opposite to n. For example, n = (0,0,2) has lengthSquared 4, a
                    // scale of -0.25, and becomes (0,0,-0.5).
                    float scale = (-1f / lengthSquared);
                    normalX = (normalX * scale);
                    normalY = (normalY * scale);
                    normalZ = (normalZ * scale);
                }
                normals[((int)(index0))].X = (normals[((int)(index0))].X + normalX);
                normals[((int)(index0))].Y = (normals[((int)(index0))].Y + normalY);
                normals[((int)(index0))].Z = (normals[((int)(index0))].Z + normalZ);
                normals[((int)(index1))].X = (normals[((int)(index1))].X + normalX);
                normals[((int)(index1))].Y = (normals[((int)(index1))].Y + normalY);
                normals[((int)(index1))].Z = (normals[((int)(index1))].Z + normalZ);
                normals[((int)(index2))].X = (normals[((int)(index2))].X + normalX);
                normals[((int)(index2))].Y = (normals[((int)(index2))].Y + normalY);
                normals[((int)(index2))].Z = (normals[((int)(index2))].Z + normalZ);
            }
        }
    }

    /// <summary>
    /// Computes normals only at three vertices in each row of a rows by columns grid: the first
    /// column, the last column, and the column just before the last. For example, with columns = 4
    /// the second row writes the vertices at 4, 7 and 6. Each normal sums mtrua contributions from
    /// pairs of neighbours, then is scaled to unit length and multiplied by the sign.
    /// </summary>
    private void mtrsa<T>(T[] vertices, int columns, int rows, bool invert)
        where T : jjksh, jjkjb
    {
        lhknx<T> state;
        state.mtqqq = vertices;
        // The last-column index and the vertex index are shifted left by one after each row's
        // edge normal, for the third normal of that row; lastColumn is restored before the next row.
        int lastColumn = (columns - 1);
        float sign = (invert ? -1f : 1f);
        for (int row = 0; (row < rows); row++)
        {
            float normalX = 0f;
            float normalY = 0f;
            float normalZ = 0f;
            // Index of the first vertex in the current row.
            int index = (row * columns);
            // The first row has no row above it, so the pair using index - columns is skipped
            // there.
            if ((0 < row))
            {
                int first = (index - columns);
                int second = (index + 1);
                mtrua(index, first, second, ref normalX, ref normalY, ref normalZ, ref state);
            }
            // The last row has no row below it, so the pair using index + columns is skipped
            // there.
            if ((row < (rows - 1)))
            {
                int first = (index + 1);
                int second = (index + columns);
                mtrua(index, first, second, ref normalX, ref normalY, ref normalZ, ref state);
            }
            // A zero sum is stored as a zero vector, so the division by length is skipped.
            float length = ((float)(System.Math.Sqrt(((double)(((normalX * normalX) + (normalY * normalY)) + (normalZ * normalZ))))));
            if ((0f != length))
            {
                // The sign is folded into the scale. For example, a sum of (3,0,4) with invert set
                // becomes (-0.6,0,-0.8).
                float scale = (sign / length);
                normalX = (normalX * scale);
                normalY = (normalY * scale);
                normalZ = (normalZ * scale);
            }
            state.mtqqq[(row * columns)].muelt = new SharpDX.Vector3(normalX, normalY, normalZ);
            // Moves to the last vertex of the same row, using the left and vertical neighbours,
            // because there is no vertex to the right.
            index = ((row * columns) + lastColumn);
            normalX = 0f;
            normalY = 0f;
            normalZ = 0f;
            if ((0 < row))
            {
                int first = (index - 1);
                int second = (index - columns);
                mtrua(index, first, second, ref normalX, ref normalY, ref normalZ, ref state);
            }
            if ((row < (rows - 1)))
            {
                int first = (index + columns);
                int second = (index - 1);
                mtrua(index, first, second, ref normalX, ref normalY, ref normalZ, ref state);
            }
            length = ((float)(System.Math.Sqrt(((double)(((normalX * normalX) + (normalY * normalY)) + (normalZ * normalZ))))));
            if ((0f != length))
            {
                float scale = (sign / length);
                normalX = (normalX * scale);
                normalY = (normalY * scale);
                normalZ = (normalZ * scale);
            }
            state.mtqqq[((row * columns) + lastColumn)].muelt = new SharpDX.Vector3(normalX, normalY, normalZ);
            lastColumn = (lastColumn - 1);
            index = (index - 1);
            normalX = 0f;
            normalY = 0f;
            normalZ = 0f;
            // For the inner vertex, the first row pairs the neighbours below and to the sides,
            // middle rows add all four pairs around the vertex, and the last row uses only the
            // pairs with the row above.
            if ((row == 0))
            {
                int first = (index + columns);
                int second = (index - 1);
                mtrua(index, first, second, ref normalX, ref normalY, ref normalZ, ref state);
                second = first;
                first = (index + 1);
                mtrua(index, first, second, ref normalX, ref normalY, ref normalZ, ref state);
            }
            else
            {
                if ((row < (rows - 1)))
                {
                    int first = (index - 1);
                    int second = (index - columns);
                    mtrua(index, first, second, ref normalX, ref normalY, ref normalZ, ref state);
                    first = (index - columns);
                    second = (index + 1);
                    mtrua(index, first, second, ref normalX, ref normalY, ref normalZ, ref state);
                    first = (index + columns);
                    second = (index - 1);
                    mtrua(index, first, second, ref normalX, ref normalY, ref normalZ, ref state);
                    first = (index + 1);
                    second = (index + columns);
                    mtrua(index, first, second, ref normalX, ref normalY, ref normalZ, ref state);
                }
                else
                {
                    int first = (index - 1);
                    int second = (index - columns);
                    mtrua(index, first, second, ref normalX, ref normalY, ref normalZ, ref state);
                    first = (index - columns);
                    second = (index + 1);
                    mtrua(index, first, second, ref normalX, ref normalY, ref normalZ, ref state);
                }
            }
            length = ((float)(System.Math.Sqrt(((double)(((normalX * normalX) + (normalY * normalY)) + (normalZ * normalZ))))));
            if ((0f != length))
            {
                float scale = (sign / length);
                normalX = (normalX * scale);
                normalY = (normalY * scale);
                normalZ = (normalZ * scale);
            }
            state.mtqqq[((row * columns) + lastColumn)].muelt = new SharpDX.Vector3(normalX, normalY, normalZ);
            lastColumn = (lastColumn + 1);
        }
    }

    /// <summary>
    /// Normal calculations
    /// </summary>
    internal static void mtqkh<T>(T[] vertices, uint[] indices, bool invert) where T : jjksh, jjkjb
    {
        // Splits the triangles (indices.Length / 3) into parts with mttuo, based on m_iCoreCount.
        // Each part gets its own range of indices and its own normals array, the size of the
        // vertex array. The first parallel pass works per part through mtqqv, and the second works
        // per vertex through mtqqw, so the per-part arrays must all be filled before the second
        // pass starts.
        lhkny<T> state = new lhkny<T>();
        state.mtqlu = indices;
        state.mtqqq = vertices;
        int vertexCount = state.mtqqq.Length;
        ElvaRo.RenderingEngine.RenderingEngineBase.xwbza[] parts = mttuo((state.mtqlu.Length / 3), m_iCoreCount);
        state.mtqqu = parts.Length;
        state.mtqqt = new lhkmc[state.mtqqu];
        // Ranges are laid end to end, starting at the first part's mttza. For example, parts of 4,
        // 3 and 3 triangles starting at 0 give the index ranges [0,12), [12,21) and [21,30).
        int start = parts[0].mttza;
        for (int partIndex = 0; (partIndex < state.mtqqu); partIndex++)
        {
            lhkmc range;
            range = default(lhkmc);
            range.mtqlv = start;
            range.mtqlw = (parts[partIndex].mtqrn * 3);
            // A separate buffer for each part means concurrent parts accumulate without sharing
            // writes, at the cost of one vertex-sized array per part.
            range.mtqly = new SharpDX.Vector3[vertexCount];
            state.mtqqt[partIndex] = range;
            start = (start + range.mtqlw);
        }
        System.Threading.Tasks.Parallel.For(0, state.mtqqu, new System.Action<int>(state.mtqqv));
        // The sign is stored in shared state before the per-vertex pass, which runs after the
        // first Parallel.For has returned.
        state.mtqqr = (invert ? -1f : 1f);
        System.Threading.Tasks.Parallel.For(0, vertexCount, jjkim.mtpwk, new System.Action<int>(state.mtqqw));
    }

    /// <summary>
    /// It calculates ray intersection with the triangles
    /// </summary>
    private void mtqkl<T>(T[] vertices, uint[] indices, SharpDX.Ray ray, int stride, out int itemIndex, out int groupIndex, out float distance) where T : jjksh
    {
        // Tests the ray against every triangle in parallel, through mtqrb when indices are given
        // and mtqrc otherwise. The delegates write the nearest distance and hit position into
        // shared state, which has a fresh SpinLock. That position is then split into a group index
        // and an item index using stride.
        lhknz<T> state = new lhknz<T>();
        state.mtqqq = vertices;
        state.mtqlu = indices;
        state.mtqqx = ray;
        itemIndex = -1;
        groupIndex = -1;
        distance = float.MaxValue;
        int count = state.mtqqq.Length;
        // With indices, the triangle count comes from the index array rather than from the vertex
        // array.
        if ((state.mtqlu != null))
        {
            count = state.mtqlu.Length;
        }
        int foundItem = -1;
        int foundGroup = -1;
        state.mtqqz = float.MaxValue;
        state.mtqra = -1;
        state.mtqqy = default(System.Threading.SpinLock);
        if ((state.mtqlu != null))
        {
            System.Threading.Tasks.Parallel.For(0, (count / 3), jjkim.mtpwk, new System.Action<int>(state.mtqrb));
        }
        else
        {
            System.Threading.Tasks.Parallel.For(0, (count / 3), jjkim.mtpwk, new System.Action<int>(state.mtqrc));
        }
        // A negative mtqra means nothing was hit, so both output indices stay -1.
        if ((0 <= state.mtqra))
        {
            // The hit position is split into a group of stride entries and an item of 6 entries
            // within that group. For example, stride 600 and mtqra 1310 give group 2 and item
            // (1310 - 1200) / 6 = 18.
            foundGroup = (state.mtqra / stride);
            foundItem = ((state.mtqra - (foundGroup * stride)) / 6);
        }
        distance = state.mtqqz;
        itemIndex = foundItem;
        groupIndex = foundGroup;
    }

    /// <summary>
    /// Builds the plane through the three points, intersects the ray with it, and returns the hit
    /// point together with its distance from origin.
    /// </summary>
    private static void mtqjy(ref SharpDX.Ray ray, ref SharpDX.Vector3 point1, ref SharpDX.Vector3 point2, ref SharpDX.Vector3 point3, ref SharpDX.Vector3 origin, out SharpDX.Vector3 intersection, out float distance)
    {
        SharpDX.Plane plane = new SharpDX.Plane(point1, point2, point3);
        ray.Intersects(ref plane, out intersection);
        float distance1 = SharpDX.Vector3.Distance(origin, intersection);
        float distance2 = SharpDX.Vector3.Distance(origin, intersection);
        float distance3 = SharpDX.Vector3.Distance(origin, intersection);
        distance = ((((distance1 + distance2) + distance3) / 3f));
    }

    /// <summary>
    /// Builds mtqzx from the positions with mttwd, without an index array, and records its length
    /// in mtrao. It sets mtraq to 16 and mtqzr to the mtqzx kind, then calls muect on the shape.
    /// </summary>
    private void mtqle(ref jjklc shape, ref SharpDX.Vector3[] positions, int segmentCount, jjkmw construction, int pointCount, bool clockWise)
    {
        shape.mtqzx = base.mttwd(positions, (uint[])null, clockWise, construction, pointCount, segmentCount);
        shape.mtrao = shape.mtqzx.Length;
        shape.mtraq = 16;
        shape.mtqzr = jjklc.qmcfl.mtqzx;
        shape.muect();
    }

    /// <summary>
    /// Same as the overload above, but with one segment count per part, and without the closing
    /// muect call.
    /// </summary>
    private void mtqle(ref jjklc shape, ref SharpDX.Vector3[] positions, int[] segmentCounts, jjkmw construction, int pointCount, bool clockWise)
    {
        shape.mtqzx = mttwd(positions, (uint[])null, clockWise, construction, pointCount, segmentCounts);
        shape.mtrao = shape.mtqzx.Length;
        shape.mtraq = 16;
        shape.mtqzr = jjklc.qmcfl.mtqzx;
    }

    /// <summary>
    /// Indexed variant: it passes the indices to mttwd, calls mttqz on mtrai, and clears mtrae
    /// after filling mtqzx.
    /// </summary>
    private void mtrsb(ref jjklc shape, ref SharpDX.Vector3[] positions, ref uint[] indices, int segmentCount, jjkmw construction, int pointCount, bool clockWise)
    {
        shape.mtqzx = mttwd(positions, indices, clockWise, construction, pointCount, segmentCount);
        shape.mtrao = shape.mtqzx.Length;
        shape.mtraq = 16;
        shape.mtqzr = jjklc.qmcfl.mtqzx;
        mttqz(ref shape.mtrai);
        shape.mtrae = null;
    }

    /// <summary>
    /// Returns null for null or empty points. Otherwise it derives a count from pointCount
    /// according to construction: unchanged for mtsiy, divided by 3 for mtska, 5 for mtsjy, 7 for
    /// mtskd and 2.4 for mtskb, and 0 for anything else. For example, 100 points with mtskb give
    /// Math.Round(41.67) = 42.
    /// </summary>
    public override jjksk mttel(int pointCount, ElvaRo.RenderingDefinitions.PointFloat[] points, bool closed, float lineWidth, jjkmw construction, jjkmx colorScheme, int samePointCount, jjkna normals, bool clockWise, bool option)
    {
        if (((points == null) || (points.Length < 1)))
        {
            return null;
        }
        // Whatever construction is passed in, mudwd always receives mtskd; the argument only
        // selects the divisor.
        jjkmw usedConstruction = jjkmw.mtskd;
        int count = 0;
        if ((construction == jjkmw.mtsiy))
        {
            count = pointCount;
        }
        else
        {
            if ((construction == jjkmw.mtska))
            {
                // Math.Round rounds halves to the nearest even number by default, so 7.5 becomes 8
                // but 2.5 becomes 2.
                count = ((int)(System.Math.Round((pointCount / 3d))));
            }
            else
            {
                if ((construction == jjkmw.mtsjy))
                {
                    count = ((int)(System.Math.Round((pointCount / 5d))));
                }
                else
                {
                    if ((construction == jjkmw.mtskd))
                    {
                        count = ((int)(System.Math.Round((pointCount / 7d))));
                    }
                    else
                    {
                        if ((construction == jjkmw.mtskb))
                        {
                            count = ((int)(System.Math.Round((pointCount / 2.4d))));
                        }
                    }
                }
            }
        }
        jjksk shape = null;
        mudwd(jjknk.mtsld, ref shape, points, closed, lineWidth, usedConstruction, count, colorScheme, samePointCount, normals, clockWise, option, true);
        return shape;
    }

    /// <summary>
    /// Returns a new empty array on every call.
    /// </summary>
    public jjkns[] mtrsc()
    {
        return new jjkns[]
        {};
    }

    /// <summary>
    /// Exposes the texture held in mtrfh and caches its native pointer in mtrmo.
    /// </summary>
    internal SharpDX.Direct3D11.Texture2D mtrud
    {
        get
        {
            return mtrfh;
        }
        set
        {
            // Assigning the same texture again does nothing, so the mtrsl/mtrsm pair is not
            // triggered.
            if ((((object)(value)) == ((object)(mtrfh))))
            {
                return;
            }
            // When mtqfj is set, mtrsl runs before the texture is replaced and mtrsm runs after,
            // so the two always bracket the swap.
            if (mtqfj)
            {
                mtrsl();
            }
            mtrfh = value;
            // NativePointer is read straight after the assignment, so the value assigned must not
            // be null.
            mtrmo = mtrfh.NativePointer;
            if (mtqfj)
            {
                mtrsm();
            }
        }
    }

    /// <summary>
    /// The FPS being measured
    /// </summary>
    public override double FPS
    {
        get
        {
            // The value is whatever mtrkv.mtthy() reports at the time it is read.
            return mtrkv.mtthy();
        }
    }

    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public jjkoi mtqxh
    {
        get
        {
            // Without mtrkw the default jjkoi value is returned instead of throwing.
            if ((mtrkw != null))
            {
                return mtrkw.mtqxh;
            }
            else
            {
                return default(jjkoi);
            }
        }
    }

    /// <summary>
    /// Builds a text report of the SharpDX objects that ObjectTracker still lists as active. It
    /// starts with their count; then, for each object, it adds the creation time, the type name and
    /// ToString text while the target is alive, and the first match of the regex in its creation
    /// stack trace.
    /// </summary>
    private string mtrsd()
    {
        System.Collections.Generic.List<SharpDX.Diagnostics.ObjectReference> activeObjects = SharpDX.Diagnostics.ObjectTracker.FindActiveObjects();
        System.Text.StringBuilder builder = new System.Text.StringBuilder();
        string pattern = jjkxj.mudtt(49649);
        builder.Append(jjkxj.mudtt(49196));
        builder.Append(activeObjects.Count);
        builder.Append(jjkxj.mudtt(49333));
        System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(pattern);
        foreach (SharpDX.Diagnostics.ObjectReference reference in activeObjects)
        {
            builder.Append(reference.CreationTime.ToString());
            builder.Append(jjkxj.mudtt(49294));
            // A collected target can no longer be inspected, so fixed text is written in place of
            // its type and value.
            builder.Append(reference.Object.IsAlive ? reference.Object.Target.GetType().Name + jjkxj.mudtt(50028) + reference.Object.Target?.ToString() : jjkxj.mudtt(49943));
            builder.Append(jjkxj.mudtt(50028));
            System.Text.RegularExpressions.Match match = regex.Match(reference.StackTrace);
            // A failed match has no captures, so fixed text is written instead of part of the
            // stack trace.
            builder.Append(match.Captures.Count < 1 ? jjkxj.mudtt(50022) : match.Captures[0].Value);
            builder.Append(jjkxj.mudtt(50550));
        }
        return builder.ToString();
    }

    /// <summary>
    /// Do a flush call to the device context
    /// </summary>
    private void mtrse()
    {
        // Without a device context there is nothing to flush, so the call does nothing.
        if (((object)(mtred)) != null)
        {
            mtred.Flush();
        }
    }

    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public jjkoi mtqxg
    {
        get
        {
            if ((mtrkw != null))
            {
                return mtrkw.mtqxg;
            }
            else
            {
                return default(jjkoi);
            }
        }
    }

    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public jjkoj mtrue
    {
        get
        {
            if ((mtrkw != null))
            {
                // Asks mtrkw.mtqwq for the value with the argument 50; with no mtrkw the default
                // jjkoi value is returned.
                return mtrkw.mtqwq(50L);
            }
            else
            {
                return default(jjkoj);
            }
        }
    }

    internal System.Windows.Threading.Dispatcher mtruf
    {
        get
        {
            return mtrld;
        }
    }

    /// <summary>
    /// Returns true only when a hardware Direct3D 11 device with BGRA support can be created with
    /// mtrjx as its feature-level argument, and that device passes mtrsn. Any exception during
    /// creation or the check yields false.
    /// </summary>
    public static bool mtqim(bool option)
    {
        bool supported = false;
        SharpDX.Direct3D11.Device device = null;
        try
        {
            SharpDX.Direct3D11.DeviceCreationFlags flags = SharpDX.Direct3D11.DeviceCreationFlags.BgraSupport;
            device = new SharpDX.Direct3D11.Device(SharpDX.Direct3D.DriverType.Hardware, flags, mtrjx);
            supported = ((object)(device)) != null;
            if ((!supported))
            {
                return false;
            }
            if ((!mtrsn(device)))
            {
                return false;
            }
        }
        catch (System.Exception)
        {
            supported = false;
        }
        finally
        {
            // The finally block runs on every path, including the early returns, so the test
            // device is always passed to mttqz.
            mttqz(ref device);
        }
        return supported;
    }

    protected override void muebh()
    {
    }

    /// <summary>
    /// Because of the Conditional attribute, calls to this method and the evaluation of their
    /// arguments are removed unless DEBUG_LOG_BB_COUNTS is defined.
    /// </summary>
    [System.Diagnostics.Conditional("DEBUG_LOG_BB_COUNTS")]
    private void mtrsf(int phase, string label)
    {
        if (((object)(mtrfh)) != null)
        {
            int count = jjkli.mtrdn(mtrfh);
            // Phase 0 records the current count from jjkli.mtrdn, phase 1 resets it to zero, and
            // any other phase leaves mtrmv unchanged.
            if ((phase == 0))
            {
                mtrmv = count;
            }
            else
            {
                if ((phase == 1))
                {
                    mtrmv = 0;
                }
            }
        }
    }

    /// <summary>
    /// The body is empty. Calls are kept only in builds where one of the three listed symbols is
    /// defined.
    /// </summary>
    [System.Diagnostics.Conditional("DEBUG_VERIFY_RENDERTARGET_VALIDITY")]
    [System.Diagnostics.Conditional("LANNEREN_DEBUG")]
    [System.Diagnostics.Conditional("DEBUG")]
    private void mtrsg()
    {
    }

    /// <summary>
    /// Service logic to get the current viewport
    /// </summary>
    private ElvaRo.RenderingDefinitions.RectangleRD mtrsh()
    {
        // Only the first bound viewport is read, so at least one viewport must be set on the
        // rasterizer.
        if (((object)(mtred) != null) && ((object)(mtred.Rasterizer) != null))
        {
            lhkmd[] viewports = mtred.Rasterizer.GetViewports<lhkmd>();
            return new ElvaRo.RenderingDefinitions.RectangleRD(viewports[0].mtrvs, viewports[0].mtrvt, viewports[0].mtrvu, viewports[0].mtrvv);
        }
        // Without a device context or rasterizer, RectangleRD.Empty is returned.
        return ElvaRo.RenderingDefinitions.RectangleRD.Empty;
    }

    /// <summary>
    /// Change viewport size
    /// </summary>
    /// <param name="viewPort"></param>
    /// <returns>old viewport</returns>
    public override ElvaRo.RenderingDefinitions.RectangleRD muebi(ElvaRo.RenderingDefinitions.RectangleRD viewPort)
    {
        // The previous viewport is captured first so it can be returned even when nothing is
        // changed.
        ElvaRo.RenderingDefinitions.RectangleRD oldViewPort = mtrsh();
        if (((((object)(mtred) != null) && ((object)(mtred.Rasterizer) != null)) && (oldViewPort != viewPort)))
        {
            // The viewport is set only when it differs from the current one, and always with a
            // depth range of 0 to 1.
            mtred.Rasterizer.SetViewport(viewPort.X, viewPort.Y, viewPort.Width, viewPort.Height, 0f, 1f);
        }
        return oldViewPort;
    }

    public void mtrsi()
    {
        // Calls mtrtb with true.
        mtrtb(true);
    }
}

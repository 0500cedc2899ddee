/*
 * Holds the CPU-side data for indexed render objects and the rules for copying, merging and
 * validating it. IndexedGeometry carries the shared state: 16- or 32-bit index arrays, material,
 * color, thickness, mode, and a texture handle whose ResourceCache reference it counts. It adds
 * one reference on copy and releases it on dispose or resource release. MeshGeometry adds
 * alternative vertex arrays and owned GPU buffers, and its Resize followed by Append merges meshes
 * into one. ScreenGeometry adds screen-space point arrays and checks that their counts suit the
 * primitive type.
 */
using System;
using SharpDX;
using SharpDX.Mathematics.Interop;

internal class IndexedGeometry : RenderObject
{
    internal GeometryMaterial Material;
    /// <summary>
    /// IndexCount, Resize and Append check Indices16 before Indices32, so when both are set the
    /// 16-bit array wins.
    /// </summary>
    internal ushort[] Indices16;
    internal uint[] Indices32;
    internal TextureResource Texture;
    internal ResourceCache Cache;

    internal int IndexCount
    {
        // Zero when neither index array exists, so non-indexed geometry reports 0.
        get
        {
            if (Indices16 != null)
            {
                return Indices16.Length;
            }
            if (Indices32 != null)
            {
                return Indices32.Length;
            }
            return 0;
        }
    }

    /// <summary>
    /// Thickness starts at 1, Mode at Default and Color at white until set.
    /// </summary>
    internal float Thickness = 1f;
    internal RenderMode Mode = RenderMode.Default;
    internal System.Drawing.Color Color = System.Drawing.Color.White;
    /// <summary>
    /// -1 means no texture reference is held; 0 or above is a handle whose reference is counted in
    /// Cache.
    /// </summary>
    internal int TextureHandle = -1;

    /// <summary>
    /// Texture references are added to and released from the cache given here.
    /// </summary>
    public IndexedGeometry(ResourceCache cache)
    {
        Cache = cache;
    }

    /// <summary>
    /// The cache reference is released only when disposing is true. On the other path the handle is
    /// just reset to -1 without calling the cache.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            ReleaseTexture();
        }
        Cache = null;
        TextureHandle = -1;
        Texture = null;
        base.Dispose(disposing);
    }

    public override void ReleaseResources()
    {
        // Releases the texture reference after the base resources. Unlike Dispose, it leaves Cache
        // set.
        base.ReleaseResources();
        ReleaseTexture();
    }

    private void ReleaseTexture()
    {
        // Releasing only for handles of 0 or above keeps repeated calls from releasing twice,
        // since the handle is reset to -1 afterwards.
        if (0 <= TextureHandle)
        {
            if (Cache != null)
            {
                Cache.ReleaseTexture(TextureHandle);
            }
            TextureHandle = -1;
        }
        Texture = null;
    }

    /// <summary>
    /// Copies indices and settings into target. Null or empty index arrays are skipped and leave
    /// the target's own arrays as they were.
    /// </summary>
    internal void CopyTo(IndexedGeometry target)
    {
        if (Indices16 != null && Indices16.Length != 0)
        {
            target.Indices16 = new ushort[Indices16.Length];
            Indices16.CopyTo(target.Indices16, 0);
        }
        if (Indices32 != null && Indices32.Length != 0)
        {
            target.Indices32 = new uint[Indices32.Length];
            Indices32.CopyTo(target.Indices32, 0);
        }
        target.Texture = Texture;
        target.TextureHandle = TextureHandle;
        // The target now shares the texture handle, so one more reference is added in this
        // object's Cache, and each object's later release drops only its own.
        if (0 <= target.TextureHandle)
        {
            Cache.AddTextureReference(target.TextureHandle, 1);
        }
        target.Thickness = Thickness;
        target.Mode = Mode;
        target.Layer = Layer;
        target.Material = Material;
        target.Color = Color;
    }
}

internal class MeshGeometry : IndexedGeometry
{
    internal MeshPrimitiveType PrimitiveType;
    internal MeshColorVertex[] ColorVertices;
    internal MeshVertex[] Vertices;
    internal MeshNormalVertex[] NormalVertices;
    internal MeshTexturedVertex[] TexturedVertices;
    internal MeshValueVertex[] ValueVertices;
    internal Vector3[] Positions;
    /// <summary>
    /// GPU buffers owned by this mesh and disposed in Dispose; Clone does not copy them.
    /// </summary>
    internal OwnedIndexBuffer IndexBuffer;
    internal OwnedVertexBuffer VertexBuffer;
    internal OwnedVertexBuffer ColorBuffer;
    internal OwnedVertexBuffer TextureBuffer;
    internal MeshTriangle[] Triangles;
    internal Vector3[] Normals;
    internal Vector2[] TexCoords;
    internal Vector3[] Tangents;
    internal Vector3[] Binormals;
    internal int[] VertexColors;
    internal float CenterX;
    internal float CenterY;
    internal float CenterZ;
    internal bool IsDirty;

    public MeshGeometry(ResourceCache cache) : base(cache)
    {
    }

    /// <summary>
    /// The GPU buffers are disposed only when disposing is true. The references are cleared on both
    /// paths before the base class runs.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (VertexBuffer != null)
            {
                VertexBuffer.Dispose();
            }
            if (IndexBuffer != null)
            {
                IndexBuffer.Dispose();
            }
            if (ColorBuffer != null)
            {
                ColorBuffer.Dispose();
            }
            if (TextureBuffer != null)
            {
                TextureBuffer.Dispose();
            }
        }
        VertexBuffer = null;
        IndexBuffer = null;
        ColorBuffer = null;
        TextureBuffer = null;
        base.Dispose(disposing);
    }

    /// <summary>
    /// Counts the first non-null vertex array, in the order color, plain, normal, textured, value;
    /// 0 when none is set.
    /// </summary>
    internal int VertexCount
    {
        get
        {
            if (ColorVertices != null)
            {
                return ColorVertices.Length;
            }
            if (Vertices != null)
            {
                return Vertices.Length;
            }
            if (NormalVertices != null)
            {
                return NormalVertices.Length;
            }
            if (TexturedVertices != null)
            {
                return TexturedVertices.Length;
            }
            if (ValueVertices != null)
            {
                return ValueVertices.Length;
            }
            return 0;
        }
    }

    /// <summary>
    /// Reads element 0 of the first non-null array, so an empty but non-null array throws. With no
    /// array at all, the result is typeof(object).
    /// </summary>
    internal Type GetVertexType()
    {
        if (ColorVertices != null)
        {
            return ColorVertices[0].GetType();
        }
        if (Vertices != null)
        {
            return Vertices[0].GetType();
        }
        if (NormalVertices != null)
        {
            return NormalVertices[0].GetType();
        }
        if (TexturedVertices != null)
        {
            return TexturedVertices[0].GetType();
        }
        if (ValueVertices != null)
        {
            return ValueVertices[0].GetType();
        }
        return new object().GetType();
    }

    /// <summary>
    /// Grows or shrinks the vertex array that matches vertexType, creating it if null, and the
    /// index array already in use; a null index array stays null. Example: merging meshes of 4 and
    /// 6 vertices calls Resize(type, 10, ...) before the Append calls.
    /// </summary>
    internal void Resize(Type vertexType, int vertexCount, int indexCount)
    {
        if (vertexType == typeof(MeshColorVertex))
        {
            Array.Resize(ref ColorVertices, vertexCount);
        }
        else if (vertexType == typeof(MeshVertex))
        {
            Array.Resize(ref Vertices, vertexCount);
        }
        else if (vertexType == typeof(MeshNormalVertex))
        {
            Array.Resize(ref NormalVertices, vertexCount);
        }
        else if (vertexType == typeof(MeshTexturedVertex))
        {
            Array.Resize(ref TexturedVertices, vertexCount);
        }
        else if (vertexType == typeof(MeshValueVertex))
        {
            Array.Resize(ref ValueVertices, vertexCount);
        }
        if (Indices16 != null)
        {
            Array.Resize(ref Indices16, indexCount);
            return;
        }
        if (Indices32 != null)
        {
            Array.Resize(ref Indices32, indexCount);
        }
    }

    /// <summary>
    /// Copies source's vertices into this mesh at vertexOffset and its indices at indexOffset,
    /// shifting each index by vertexOffset. This mesh must already be large enough. It must also
    /// use the same vertex array as source, since the array is picked from this mesh's non-null
    /// fields. Example: a source index of 2 with vertexOffset 100 is stored as 102.
    /// </summary>
    internal void Append(MeshGeometry source, int vertexOffset, int indexOffset)
    {
        if (ColorVertices != null)
        {
            // Array.Copy throws if source lacks the same array, or if this array is shorter than
            // vertexOffset plus the source length.
            Array.Copy(source.ColorVertices, 0, ColorVertices, vertexOffset, source.ColorVertices.Length);
        }
        else if (Vertices != null)
        {
            Array.Copy(source.Vertices, 0, Vertices, vertexOffset, source.Vertices.Length);
        }
        else if (NormalVertices != null)
        {
            Array.Copy(source.NormalVertices, 0, NormalVertices, vertexOffset, source.NormalVertices.Length);
        }
        else if (TexturedVertices != null)
        {
            Array.Copy(source.TexturedVertices, 0, TexturedVertices, vertexOffset, source.TexturedVertices.Length);
        }
        else if (ValueVertices != null)
        {
            Array.Copy(source.ValueVertices, 0, ValueVertices, vertexOffset, source.ValueVertices.Length);
        }
        // The index width follows source, so this mesh must have an array of the same width
        // allocated.
        if (source.Indices16 != null)
        {
            for (int i = 0; i < source.IndexCount; i++)
            {
                // The cast keeps only the low 16 bits, so with 16-bit indices every shifted index
                // must stay below 65536.
                Indices16[i + indexOffset] = (ushort)(source.Indices16[i] + vertexOffset);
            }
            return;
        }
        if (source.Indices32 != null)
        {
            for (int i = 0; i < source.IndexCount; i++)
            {
                // The same rebasing for 32-bit indices, with the sum converted to uint.
                Indices32[i + indexOffset] = (uint)(source.Indices32[i] + vertexOffset);
            }
        }
    }

    /// <summary>
    /// Vertex, triangle and index arrays are copied, but texture coordinates, normals, binormals,
    /// tangents, colors and positions are shared with the original.
    /// </summary>
    public override RenderObject Clone()
    {
        base.Clone();
        MeshGeometry copy = new MeshGeometry(Cache);
        // CopyTo brings over indices, the texture reference, thickness, mode, layer, material and
        // color. The index arrays are then copied again below, so empty ones also get an array of
        // their own.
        CopyTo(copy);
        copy.PrimitiveType = PrimitiveType;
        if (ColorVertices != null)
        {
            copy.ColorVertices = new MeshColorVertex[ColorVertices.Length];
            Array.Copy(ColorVertices, copy.ColorVertices, ColorVertices.Length);
        }
        if (Vertices != null)
        {
            copy.Vertices = new MeshVertex[Vertices.Length];
            Array.Copy(Vertices, copy.Vertices, Vertices.Length);
        }
        if (NormalVertices != null)
        {
            copy.NormalVertices = new MeshNormalVertex[NormalVertices.Length];
            Array.Copy(NormalVertices, copy.NormalVertices, NormalVertices.Length);
        }
        if (TexturedVertices != null)
        {
            copy.TexturedVertices = new MeshTexturedVertex[TexturedVertices.Length];
            Array.Copy(TexturedVertices, copy.TexturedVertices, TexturedVertices.Length);
        }
        if (ValueVertices != null)
        {
            copy.ValueVertices = new MeshValueVertex[ValueVertices.Length];
            Array.Copy(ValueVertices, copy.ValueVertices, ValueVertices.Length);
        }
        if (Triangles != null)
        {
            copy.Triangles = new MeshTriangle[Triangles.Length];
            Array.Copy(Triangles, copy.Triangles, Triangles.Length);
        }
        if (Indices16 != null)
        {
            copy.Indices16 = new ushort[Indices16.Length];
            Array.Copy(Indices16, copy.Indices16, Indices16.Length);
        }
        if (Indices32 != null)
        {
            copy.Indices32 = new uint[Indices32.Length];
            Array.Copy(Indices32, copy.Indices32, Indices32.Length);
        }
        copy.TexCoords = TexCoords;
        copy.Normals = Normals;
        copy.Binormals = Binormals;
        copy.Tangents = Tangents;
        copy.VertexColors = VertexColors;
        copy.Positions = Positions;
        // The clone has no GPU buffers and keeps default IsDirty and center values.
        return copy;
    }
}

internal class ScreenGeometry : IndexedGeometry
{
    internal ScreenPrimitiveType PrimitiveType;
    internal ScreenVertex3D[] Vertices3D;
    internal ScreenColorPoint[] ColoredPoints;
    internal ScreenTexturedPoint[] TexturedPoints;
    internal ScreenVertex3DTextured[] TexturedVertices3D;
    internal RawVector2[] Points;
    internal ColorBGRA[] Colors;
    internal ScreenNormalVertex[] NormalVertices;

    public ScreenGeometry(ResourceCache cache) : base(cache)
    {
        Cache = cache;
    }

    public override RenderObject Clone()
    {
        base.Clone();
        ScreenGeometry copy = new ScreenGeometry(Cache);
        CopyTo(copy);
        // Each array is copied only when it has elements, so a null or empty array leaves the
        // clone's field null.
        if (Points != null && Points.Length != 0)
        {
            copy.Points = new RawVector2[Points.Length];
            Points.CopyTo(copy.Points, 0);
        }
        if (TexturedPoints != null && TexturedPoints.Length != 0)
        {
            copy.TexturedPoints = new ScreenTexturedPoint[TexturedPoints.Length];
            TexturedPoints.CopyTo(copy.TexturedPoints, 0);
        }
        if (ColoredPoints != null && ColoredPoints.Length != 0)
        {
            copy.ColoredPoints = new ScreenColorPoint[ColoredPoints.Length];
            ColoredPoints.CopyTo(copy.ColoredPoints, 0);
        }
        if (Vertices3D != null && Vertices3D.Length != 0)
        {
            copy.Vertices3D = new ScreenVertex3D[Vertices3D.Length];
            Vertices3D.CopyTo(copy.Vertices3D, 0);
        }
        if (NormalVertices != null && NormalVertices.Length != 0)
        {
            copy.NormalVertices = new ScreenNormalVertex[NormalVertices.Length];
            NormalVertices.CopyTo(copy.NormalVertices, 0);
        }
        if (TexturedVertices3D != null && TexturedVertices3D.Length != 0)
        {
            copy.TexturedVertices3D = new ScreenVertex3DTextured[TexturedVertices3D.Length];
            TexturedVertices3D.CopyTo(copy.TexturedVertices3D, 0);
        }
        if (Colors != null && Colors.Length != 0)
        {
            copy.Colors = new ColorBGRA[Colors.Length];
            Colors.CopyTo(copy.Colors, 0);
        }
        copy.PrimitiveType = PrimitiveType;
        copy.IsCopy = true;
        return copy;
    }

    /// <summary>
    /// Counts the first non-null array, in the order 3D, colored, textured, plain points, normal
    /// vertices, textured 3D. Colors is never counted, and -1 means none.
    /// </summary>
    internal int ElementCount
    {
        get
        {
            if (Vertices3D != null)
            {
                return Vertices3D.Length;
            }
            if (ColoredPoints != null)
            {
                return ColoredPoints.Length;
            }
            if (TexturedPoints != null)
            {
                return TexturedPoints.Length;
            }
            if (Points != null)
            {
                return Points.Length;
            }
            if (NormalVertices != null)
            {
                return NormalVertices.Length;
            }
            if (TexturedVertices3D != null)
            {
                return TexturedVertices3D.Length;
            }
            return -1;
        }
    }

    /// <summary>
    /// Valid means at least one element, finite coordinates when checkValues is set, and counts
    /// that fit PrimitiveType. Unknown primitive types return false.
    /// </summary>
    public override bool IsValid(bool checkValues = false)
    {
        int count = ElementCount;
        if (count < 1)
        {
            return false;
        }
        // Only the array that ElementCount used is checked, because these branches follow the same
        // order.
        if (checkValues)
        {
            if (Vertices3D != null)
            {
                for (int i = 0; i < Vertices3D.Length; i++)
                {
                    if (!RenderObject.IsFiniteValue(Vertices3D[i].X) || !RenderObject.IsFiniteValue(Vertices3D[i].Y) || !RenderObject.IsFiniteValue(Vertices3D[i].Z))
                    {
                        return false;
                    }
                }
            }
            else if (ColoredPoints != null)
            {
                for (int i = 0; i < ColoredPoints.Length; i++)
                {
                    if (!RenderObject.IsFiniteValue(ColoredPoints[i].X) || !RenderObject.IsFiniteValue(ColoredPoints[i].Y))
                    {
                        return false;
                    }
                }
            }
            else if (TexturedPoints != null)
            {
                for (int i = 0; i < TexturedPoints.Length; i++)
                {
                    if (!RenderObject.IsFiniteValue(TexturedPoints[i].X) || !RenderObject.IsFiniteValue(TexturedPoints[i].Y))
                    {
                        return false;
                    }
                }
            }
            else if (Points != null)
            {
                for (int i = 0; i < Points.Length; i++)
                {
                    if (!RenderObject.IsFiniteValue(Points[i].X) || !RenderObject.IsFiniteValue(Points[i].Y))
                    {
                        return false;
                    }
                }
            }
            else if (NormalVertices != null)
            {
                for (int i = 0; i < NormalVertices.Length; i++)
                {
                    // Normal vertices also need finite normal components, while the textured 3D
                    // branch checks only position.
                    if (!RenderObject.IsFiniteValue(NormalVertices[i].X) || !RenderObject.IsFiniteValue(NormalVertices[i].Y) || !RenderObject.IsFiniteValue(NormalVertices[i].Z)
                        || !RenderObject.IsFiniteValue(NormalVertices[i].NormalX) || !RenderObject.IsFiniteValue(NormalVertices[i].NormalY) || !RenderObject.IsFiniteValue(NormalVertices[i].NormalZ))
                    {
                        return false;
                    }
                }
            }
            else if (TexturedVertices3D != null)
            {
                for (int i = 0; i < TexturedVertices3D.Length; i++)
                {
                    if (!RenderObject.IsFiniteValue(TexturedVertices3D[i].X) || !RenderObject.IsFiniteValue(TexturedVertices3D[i].Y) || !RenderObject.IsFiniteValue(TexturedVertices3D[i].Z))
                    {
                        return false;
                    }
                }
            }
        }
        // Point lists need no further shape, so any positive count passes.
        if (PrimitiveType == ScreenPrimitiveType.PointList)
        {
            return true;
        }
        // Without indices, the element count must form whole primitives. Example: 6 vertices as a
        // TriangleList pass (6 % 3 == 0) and 7 fail; a LineList of 3 fails.
        if (Indices16 == null && Indices32 == null)
        {
            if (PrimitiveType == ScreenPrimitiveType.LineList)
            {
                return count % 2 == 0;
            }
            if (PrimitiveType == ScreenPrimitiveType.AntialiasedLineList)
            {
                return count % 2 == 0;
            }
            if (PrimitiveType == ScreenPrimitiveType.AntialiasedLineStrip)
            {
                // Two vertices already form one segment, so only a single vertex is rejected.
                return 1 < count;
            }
            if (PrimitiveType == ScreenPrimitiveType.LineStrip)
            {
                return 1 < count;
            }
            if (PrimitiveType == ScreenPrimitiveType.AntialiasedTriangleList)
            {
                return 2 < count && count % 3 == 0;
            }
            if (PrimitiveType == ScreenPrimitiveType.TriangleList)
            {
                return 2 < count && count % 3 == 0;
            }
            if (PrimitiveType == ScreenPrimitiveType.TriangleStrip)
            {
                // Strips and fans need three vertices for their first triangle, with no multiple
                // required after that.
                return 2 < count;
            }
            if (PrimitiveType == ScreenPrimitiveType.TriangleFan)
            {
                return 2 < count;
            }
        }
        else
        {
            // An index array that exists but is empty gives 0 and falls through to false.
            int indexCount = IndexCount;
            if (0 < indexCount)
            {
                if (PrimitiveType == ScreenPrimitiveType.LineList)
                {
                    // Indexed lists are judged on the index count: a LineList with 4 indices
                    // passes and one with 3 fails.
                    return 1 < indexCount && indexCount % 2 == 0;
                }
                if (PrimitiveType == ScreenPrimitiveType.AntialiasedLineList)
                {
                    return 1 < indexCount && indexCount % 2 == 0;
                }
                if (PrimitiveType == ScreenPrimitiveType.AntialiasedLineStrip)
                {
                    // Strips need two indices and at least two elements for them to reference.
                    return 1 < indexCount && 1 < count;
                }
                if (PrimitiveType == ScreenPrimitiveType.LineStrip)
                {
                    return 1 < indexCount && 1 < count;
                }
                if (PrimitiveType == ScreenPrimitiveType.AntialiasedTriangleList)
                {
                    return 2 < indexCount && indexCount % 3 == 0;
                }
                if (PrimitiveType == ScreenPrimitiveType.TriangleList)
                {
                    return 2 < indexCount && indexCount % 3 == 0;
                }
                if (PrimitiveType == ScreenPrimitiveType.TriangleStrip)
                {
                    return 2 < indexCount;
                }
                if (PrimitiveType == ScreenPrimitiveType.TriangleFan)
                {
                    // Fans need three indices and three elements, while TriangleStrip checks only
                    // the index count.
                    return 2 < indexCount && 2 < count;
                }
            }
        }
        return false;
    }
}

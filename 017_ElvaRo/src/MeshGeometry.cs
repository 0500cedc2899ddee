/*
 * Holds one drawable piece of a mesh: index lists into a shared MeshData, the per-corner vertex,
 * normal and texture-coordinate lists that Build expands from them, and its material in
 * RenderOptions. Nodes link through Next into a chain, as MeshData.ParseObj builds one node per
 * material and primitive kind; Count walks that chain, and Dispose releases it from the called
 * node onward. SetMesh offers a second route, filling a fresh MeshData from caller arrays.
 * SetVertexColors, SetMesh and HasTransparency keep IsTransparent in step with the alpha of the
 * vertex colors.
 */
using ElvaRo.RenderingDefinitions;
using SharpDX;
using System.Collections.Generic;
/// <summary>
/// Lighting chart 3D geometry class
/// </summary>
internal class MeshGeometry
{
    /// <summary>
    /// Vertex vector list
    /// </summary>
    public List<Vector3> Vertices;
    /// <summary>
    /// Vector normal list
    /// </summary>
    public List<Vector3> Normals;
    /// <summary>
    /// Texture Vector list
    /// </summary>
    public List<Vector2> TextureCoordinates;
    /// <summary>
    /// Rendering rule
    /// </summary>
    public jjkso RenderOptions;
    /// <summary>
    /// Index required to configure vertex (SharpDX Object Type)
    /// </summary>
    public List<int> VertexIndices;
    /// <summary>
    /// Index required to configure normal vectors (SharpDX Object type)
    /// </summary>
    public List<int> NormalIndices;
    /// <summary>
    /// Index required to configure TEXTURE VECTORS (SharpDX Object type)
    /// </summary>
    public List<int> TextureIndices;
    /// <summary>
    /// Primitive type
    /// </summary>
    public jjksm PrimitiveType;
    /// <summary>
    /// Shared mesh data
    /// </summary>
    public MeshData Data;
    /// <summary>
    /// Update forwards to its mttsw, and Dispose releases it through jjksk.mttrk.
    /// </summary>
    public jjksk Renderer;
    /// <summary>
    /// Next node
    /// </summary>
    public MeshGeometry Next;
    /// <summary>
    /// Face winding order kept as in the file
    /// </summary>
    public bool KeepWindingOrder;
    /// <summary>
    /// Is it transparent?
    /// </summary>
    public bool IsTransparent;
    public Vector3 Size;
    /// <summary>
    /// Three Vertices
    /// </summary>
    public Vector3[] TriangleVertices;
    /// <summary>
    /// Set to -1 by the constructor.
    /// </summary>
    public int Index;
    /// <summary>
    /// Are normal indices used?
    /// </summary>
    private bool useNormals;
    /// <summary>
    /// useNormals is read only by SetMesh, where it decides whether caller normals are stored at
    /// all.
    /// </summary>
    public MeshGeometry(int capacity, jjksm primitiveType, bool useNormals = false)
    {
        this.Vertices = new List<Vector3>(capacity);
        this.Normals = new List<Vector3>(capacity);
        this.TextureCoordinates = new List<Vector2>(capacity);
        this.VertexIndices = new List<int>(capacity);
        this.NormalIndices = new List<int>(capacity);
        this.TextureIndices = new List<int>(capacity);
        // Each node gets its own RenderOptions built from mttus(); ApplyMaterial or Clone replace
        // its parts later.
        this.RenderOptions = new jjkso(ElvaRo.RenderingEngine.RenderingEngineBase.mttus(), null);
        this.PrimitiveType = primitiveType;
        this.Next = null;
        this.TriangleVertices = new Vector3[3];
        this.Index = -1;
        this.useNormals = useNormals;
    }
    public void Update()
    {
        // Does nothing until a Renderer has been assigned.
        if (this.Renderer != null)
        {
            this.Renderer.mttsw();
        }
    }
    /// <summary>
    /// Free Resource
    /// </summary>
    public void Dispose()
    {
        this.Dispose(true);
        System.GC.SuppressFinalize(this);
    }
    private void Dispose(bool disposing)
    {
        // Disposing one node disposes every node after it through Next; nodes earlier in the chain
        // are untouched.
        if (disposing)
        {
            jjksk.mttrk(ref this.Renderer);
            if (this.Next != null)
            {
                this.Next.Dispose();
            }
        }
        // Cleared on both paths, so the node no longer refers to its Renderer or to the rest of
        // the chain.
        this.Renderer = null;
        this.Next = null;
    }
    /// <summary>
    /// Is there an index?
    /// </summary>
    /// <returns></returns>
    internal bool HasIndices()
    {
        // ParseObj uses this on a material change to reuse an empty node instead of opening a new
        // one.
        return 0 < this.VertexIndices.Count;
    }
    /// <summary>
    /// Configure vertex, normal vectors, and texture vectors available for DirectX, calculated through this node.
    /// This is usually called when configuring the index of the node.
    /// </summary>
    /// <param name="data">Net object</param>
    internal void Build(MeshData data)
    {
        this.Data = data;
        // Cleared first so Build can run again, for example from Clone, without duplicating
        // entries; capacities are set after clearing, so they never fall below the count.
        this.Vertices.Clear();
        this.Normals.Clear();
        this.TextureCoordinates.Clear();
        //--------------------------------
        this.Vertices.Capacity = this.VertexIndices.Count;
        if (0 < this.NormalIndices.Count)
        {
            this.Normals.Capacity = this.NormalIndices.Count;
        }
        if (0 < this.TextureIndices.Count)
        {
            this.TextureCoordinates.Capacity = this.TextureIndices.Count;
        }
        for (int i = 0; i < this.VertexIndices.Count; i++)
        {
            int vertexIndex = this.VertexIndices[i];
            // Per-corner expansion: VertexIndices [0,1,2,0,2,3] gives six positions copied from
            // Data.Vertices, one per triangle corner.
            this.Vertices.Add(this.Data.Vertices[vertexIndex]);
            // With node normal indices the normal is looked up per corner, which needs a normal
            // index for every vertex index; without them, the normal at the vertex's own position
            // is used whenever Data has any normals.
            if (0 < this.NormalIndices.Count)
            {
                this.Normals.Add(this.Data.Normals[this.NormalIndices[i]]);
            }
            else if (this.Data.Normals != null && this.Data.Normals.Length != 0)
            {
                this.Normals.Add(this.Data.Normals[vertexIndex]);
            }
            // A texture coordinate is added only for an in-range index, so this list can end up
            // shorter than Vertices.
            if (i < this.TextureIndices.Count && 0 <= this.TextureIndices[i] && this.TextureIndices[i] < this.Data.TextureCoordinates.Length)
            {
                this.TextureCoordinates.Add(this.Data.TextureCoordinates[this.TextureIndices[i]]);
            }
        }
        //--------------------------------
        if (this.Data.UseNormals)
        {
            // With UseNormals set and no normal gathered above, the whole shared normal array is
            // appended as it is.
            if (this.Normals.Count == 0 && this.Data.Normals != null && this.Data.Normals.Length != 0)
            {
                this.Normals.AddRange(this.Data.Normals);
            }
        }
    }
    /// <summary>
    /// Number of nodes in the chain
    /// </summary>
    /// <returns></returns>
    public int Count()
    {
        // This node counts too, so a lone node returns 1; nodes before this one are not counted.
        int count = 0;
        MeshGeometry node = this;
        while (node != null)
        {
            count++;
            node = node.Next;
        }
        return count;
    }
    /// <summary>
    /// Sets the vertex colors.
    /// </summary>
    /// <param name="colors">Vertex colors</param>
    public void SetVertexColors(int[] colors)
    {
        // null clears the shared colors and the transparency flag.
        if (colors == null)
        {
            this.IsTransparent = false;
            this.Data.VertexColors = null;
            return;
        }
        // An array whose length differs from the vertex count is ignored without error.
        if (colors.Length != this.Data.Vertices.Length)
        {
            return;
        }
        // The existing array is reused when its length already fits.
        if (this.Data.VertexColors == null || this.Data.VertexColors.Length != colors.Length)
        {
            this.Data.VertexColors = new int[colors.Length];
        }
        // Data is shared by every node built from the same MeshData, so the new colors reach all
        // of them, while IsTransparent is set on this node only.
        System.Array.Copy(colors, this.Data.VertexColors, colors.Length);
        this.IsTransparent = this.HasTransparency(colors);
    }
    /// <summary>
    /// Create a copy.
    /// </summary>
    /// <returns>Copied object.</returns>
    public MeshGeometry Clone()
    {
        // The copy shares this node's MeshData object, so changes to its arrays, such as vertex
        // colors, show in both.
        MeshGeometry copy = new MeshGeometry(1, this.PrimitiveType);
        copy.Data = this.Data;
        copy.RenderOptions = new jjkso();
        copy.RenderOptions.mttse = this.RenderOptions.mttse;
        copy.RenderOptions.mttsg = this.RenderOptions.mttsg;
        copy.PrimitiveType = this.PrimitiveType;
        // Each non-empty index list is copied element by element into a new list; an empty one
        // leaves the constructor's own empty list in place.
        if (this.NormalIndices != null && 0 < this.NormalIndices.Count)
        {
            copy.NormalIndices = new List<int>(this.NormalIndices.Count);
            foreach (int index in this.NormalIndices)
            {
                copy.NormalIndices.Add(index);
            }
        }
        if (this.Normals != null && 0 < this.Normals.Count)
        {
            copy.Normals = new List<Vector3>(this.Normals.Count);
            foreach (Vector3 normal in this.Normals)
            {
                copy.Normals.Add(normal);
            }
        }
        if (this.TextureCoordinates != null && 0 < this.TextureCoordinates.Count)
        {
            copy.TextureCoordinates = new List<Vector2>(this.TextureCoordinates.Count);
            foreach (Vector2 coordinate in this.TextureCoordinates)
            {
                copy.TextureCoordinates.Add(coordinate);
            }
        }
        if (this.TextureIndices != null && 0 < this.TextureIndices.Count)
        {
            copy.TextureIndices = new List<int>(this.TextureIndices.Count);
            foreach (int index in this.TextureIndices)
            {
                copy.TextureIndices.Add(index);
            }
        }
        if (this.VertexIndices != null && 0 < this.VertexIndices.Count)
        {
            copy.VertexIndices = new List<int>(this.VertexIndices.Count);
            foreach (int index in this.VertexIndices)
            {
                copy.VertexIndices.Add(index);
            }
        }
        if (this.Vertices != null && 0 < this.Vertices.Count)
        {
            copy.Vertices = new List<Vector3>(this.Vertices.Count);
            foreach (Vector3 vertex in this.Vertices)
            {
                copy.Vertices.Add(vertex);
            }
        }
        // Build expands the copied indices against the shared Data; the copy has no Next link and
        // no Renderer.
        copy.Build(copy.Data);
        // Assigned after Build, taking this node's flag instead of recomputing it from colors.
        copy.IsTransparent = this.IsTransparent;
        return copy;
    }
    /// <summary>
    /// Mesh (vertices:array of vertices, normals:array of vertex normal vectors, colors:Vertex color array (int[] RGBA format), indices:The array of the composition(index), textureCoordinates:Texture vectors, texture:Texture)
    /// </summary>
    internal void SetMesh(Vector3[] vertices, Vector3[] normals, int[] colors, int[] indices, Vector2[] textureCoordinates, jjknp texture)
    {
        //--------------------------------
        this.Data = new MeshData(vertices.Length);
        this.Data.UseNormals = this.useNormals;
        this.Data.Vertices = new Vector3[vertices.Length];
        System.Array.Copy(vertices, this.Data.Vertices, vertices.Length);
        // Given indices, the same list serves as vertex indices, as texture indices when texture
        // is non-null, and as normal indices when normals are non-null, so every attribute is
        // addressed per vertex.
        if (indices != null)
        {
            this.Data.VertexIndices = new List<int>(indices.Length);
            this.Data.VertexIndices.AddRange(indices);
            if (texture != null)
            {
                this.Data.TextureIndices = new List<int>(indices.Length);
                this.Data.TextureIndices.AddRange(indices);
            }
            if (normals != null)
            {
                this.Data.NormalIndices = new List<int>(indices.Length);
                this.Data.NormalIndices.AddRange(indices);
            }
        }
        else
        {
            // Without indices each vertex is used once, in order: 4 vertices give 0,1,2,3.
            this.Data.VertexIndices.Clear();
            this.Data.VertexIndices.Capacity = vertices.Length;
            for (int i = 0; i < vertices.Length; i++)
            {
                this.Data.VertexIndices.Add(i);
                if (texture != null)
                {
                    this.Data.TextureIndices.Add(i);
                }
            }
        }
        // The node's lists are copied from Data; SetMesh itself does not call Build, so the
        // per-corner lists change only when Build runs.
        this.VertexIndices.Clear();
        this.VertexIndices.AddRange(this.Data.VertexIndices);
        this.TextureIndices.Clear();
        if (texture != null)
        {
            this.TextureIndices.AddRange(this.Data.TextureIndices);
        }
        this.NormalIndices.Clear();
        // When the constructor's useNormals is false, caller normals are neither stored nor
        // indexed.
        if (this.useNormals)
        {
            if (normals != null)
            {
                // Without caller indices Data.NormalIndices stays empty, so Build later picks
                // normals by vertex index.
                if (0 < this.Data.NormalIndices.Count)
                {
                    this.NormalIndices.AddRange(this.Data.NormalIndices);
                }
                this.Data.Normals = new Vector3[normals.Length];
                System.Array.Copy(normals, this.Data.Normals, normals.Length);
            }
        }
        //--------------------------------
        if (colors != null)
        {
            this.Data.VertexColors = new int[colors.Length];
            System.Array.Copy(colors, this.Data.VertexColors, colors.Length);
            // Any vertex alpha under 255 marks the node transparent; without colors the flag keeps
            // its previous value.
            this.IsTransparent = this.HasTransparency(colors);
        }
        if (textureCoordinates != null)
        {
            this.Data.TextureCoordinates = new Vector2[textureCoordinates.Length];
            System.Array.Copy(textureCoordinates, this.Data.TextureCoordinates, textureCoordinates.Length);
        }
        // mttsg is set to the given texture, or cleared when it is null.
        this.RenderOptions.mttsg = texture;
    }
    private bool HasTransparency(int[] colors)
    {
        // Reads the top byte of each packed color as alpha: 0x80FF0000 has alpha 128 and returns
        // true at once. It returns false only when every alpha is 255, including for an empty
        // array.
        int index = 0;
        while (index < colors.Length)
        {
            if (((colors[index] >> 24) & 255) < 255)
            {
                return true;
            }
            index++;
        }
        return false;
    }
}

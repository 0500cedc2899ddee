/// <summary>
/// A count, an offset and texture coordinates; nothing here ties Count to the TexCoords length.
/// </summary>
internal struct TextureVertexData
{
    public int Count;
    public SharpDX.Vector3 Offset;
    public SharpDX.Vector2[] TexCoords;
}

/// <summary>
/// Four 16-byte colors and Shininess take 68 bytes; the private Vector3 Padding rounds this to 80,
/// a multiple of 16.
/// </summary>
internal struct MaterialBuffer
{
    public SharpDX.Mathematics.Interop.RawColor4 AmbientColor;
    public SharpDX.Mathematics.Interop.RawColor4 DiffuseColor;
    public SharpDX.Mathematics.Interop.RawColor4 SpecularColor;
    public SharpDX.Mathematics.Interop.RawColor4 EmissiveColor;
    public float Shininess;
    private SharpDX.Vector3 Padding;
}

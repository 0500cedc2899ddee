/// <summary>
/// Four 16-byte fields in sequence, 64 bytes in all, for one light.
/// </summary>
internal struct LightBuffer
{
    public SharpDX.Vector4 Position;
    public SharpDX.Mathematics.Interop.RawColor4 AmbientColor;
    public SharpDX.Mathematics.Interop.RawColor4 DiffuseColor;
    public SharpDX.Vector4 Direction;
}

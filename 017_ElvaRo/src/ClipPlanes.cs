/// <summary>
/// Six Vector4 values, one per side, laid out in order for 96 bytes.
/// </summary>
internal struct ClipPlanes
{
    public SharpDX.Vector4 Left;
    public SharpDX.Vector4 Right;
    public SharpDX.Vector4 Bottom;
    public SharpDX.Vector4 Top;
    public SharpDX.Vector4 Near;
    public SharpDX.Vector4 Far;
}

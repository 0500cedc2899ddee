/// <summary>
/// Six Vector4 values for the min and max planes on each axis.
/// </summary>
internal struct PlaneSet
{
    public SharpDX.Vector4 MinX;
    public SharpDX.Vector4 MaxX;
    public SharpDX.Vector4 MinY;
    public SharpDX.Vector4 MaxY;
    public SharpDX.Vector4 MinZ;
    public SharpDX.Vector4 MaxZ;
}

/// <summary>
/// Wraps one Vector4 array; struct copies share the same array.
/// </summary>
internal struct VectorArrayData
{
    public SharpDX.Vector4[] Vectors;
}

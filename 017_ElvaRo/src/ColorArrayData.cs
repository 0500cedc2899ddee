/// <summary>
/// Wraps one color array; copying the struct copies the reference, so copies share the same array.
/// </summary>
internal struct ColorArrayData
{
    public SharpDX.Mathematics.Interop.RawColor4[] Colors;
}

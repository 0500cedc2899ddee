/// <summary>
/// Two floats with Pack = 1, so exactly 8 bytes, First then Second.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
internal struct PackedFloatPair
{
    public float First;
    public float Second;
}

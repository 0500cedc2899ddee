/// <summary>
/// Twelve four-byte fields with Pack = 1 give a fixed 48-byte record; field order is byte order, so
/// reordering changes the layout.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
internal struct PackedPointData
{
    public float Position;
    public int Index;
    public float Value1;
    public float Value2;
    public float Value3;
    public float Value4;
    public float Value5;
    public float Value6;
    public float Value7;
    public float Value8;
    public int Count;
    public int Color;
}

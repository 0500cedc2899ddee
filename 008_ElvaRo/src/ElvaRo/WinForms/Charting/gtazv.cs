// Written from its callers: declared nowhere in any part; only what they use.
using ElvaRo.WinForms.Charting.Views.ViewPie3D;

/// <summary>
/// A pie slice with the vectors its draw order is sorted by.
/// </summary>
internal class gtazv
{
    internal SharpDX.Vector3 lfyym;
    internal SharpDX.Vector3 lfyyn;
    internal PieSlice lfyyp;
}

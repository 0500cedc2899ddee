using ElvaRo.WinForms.Charting.Views.ViewPie3D;

/// <summary>
/// A pie slice with the vectors its draw order is sorted by.
/// </summary>
internal class gtazv
{
    // The fields are PieDrawData's in declaration order (lfyyk m_ddDrawData ... lfyyp m_pieSlice; ComparePieDrawData = LanneRen.LegendPieAndPolar
    // ComparePieItems).
    internal ElvaRo.RenderingEngine.DrawData lfyyk;
    internal SharpDX.Vector3 lfyym;
    internal SharpDX.Vector3 lfyyn;
    internal double lfyyo = double.MaxValue;
    internal PieSlice lfyyp;
}

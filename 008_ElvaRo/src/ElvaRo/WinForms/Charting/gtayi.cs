using System.Collections.Generic;
using ElvaRo.WinForms.Charting;

/// <summary>
/// A group of 3D bar values that share one X position (BarGroupData3D).
/// </summary>
internal class gtayi
{
    internal double vxcvk;
    internal List<BarSeriesValue3D> vxcvl = new List<BarSeriesValue3D>();
    internal double vxcvm;
    internal double vxcvn;
}

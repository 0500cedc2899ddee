// Written from its callers (BarSeriesValue3D.cs, LanneRen.13.cs): declared nowhere in any part; only what they use.
using System.Collections.Generic;
using ElvaRo.WinForms.Charting;

/// <summary>
/// A group of 3D bar values that share one X position (016 names it BarGroupData3D).
/// </summary>
internal class gtayi
{
    internal double vxcvk;
    internal List<BarSeriesValue3D> vxcvl = new List<BarSeriesValue3D>();
    internal double vxcvm;
    internal double vxcvn;
}

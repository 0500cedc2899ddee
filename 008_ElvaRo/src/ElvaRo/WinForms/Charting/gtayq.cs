// Written from its callers (LegendBoxLayoutCalculator.cs): declared nowhere in any part; only what they use.
using System.Collections.Generic;
using ElvaRo.WinForms.Charting;

/// <summary>
/// A group of legend box items laid out together.
/// </summary>
internal class gtayq
{
    internal int xvyoq;
    internal int xvyor;
    internal List<ILegendBoxItem> xvyos = new List<ILegendBoxItem>();
}

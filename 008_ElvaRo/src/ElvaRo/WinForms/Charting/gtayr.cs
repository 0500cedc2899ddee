// Written from its callers: declared nowhere in any part; only what they use.
using System;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Views;

/// <summary>
/// A legend box's layout as the layout calculator last computed it (LegendBoxBase.natnk): position,
/// size, rows and columns, and the offsets of the palette scale parts.
/// </summary>
internal class gtayr
{
    internal int cyjld;
    internal int cyjle;
    internal int cyjlf;
    internal int cyjlg;
    internal int cyjlh;
    internal int cyjli;
    internal int cyjlj;
    internal int cyjlk;
    internal int cyjll;
    internal ElvaRo.WinForms.Charting.PointInt cyjlm;
    internal ElvaRo.WinForms.Charting.PointInt cyjln;
    internal ElvaRo.WinForms.Charting.PointInt cyjlo;

    internal gtayr(LegendBoxBase legendBox, int index, LightningChart.dgjsu measureText, float fontHeight)
    {
        cyjll = (int)Math.Round(fontHeight);
    }

    /// <summary>
    /// Height of a line of text in the font.
    /// </summary>
    internal static float wrpvk(SharedFont font, LightningChart.dgjsu measureText)
    {
        return measureText("Ag", font).Height;
    }
}

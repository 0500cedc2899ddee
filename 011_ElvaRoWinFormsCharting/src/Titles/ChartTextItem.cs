// Written from its callers (LegendBoxItemTitle.cs): declared nowhere in any part; only what they use.
namespace ElvaRo.WinForms.Charting.Titles
{
    internal class ChartTextItem
    {
    }
}

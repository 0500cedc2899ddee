// Written from its callers (LegendBoxPolar.cs): declared nowhere in any part; only what they use.
namespace ElvaRo.WinForms.Charting.Views.ViewPolar
{
    internal class FontX
    {
    }
}

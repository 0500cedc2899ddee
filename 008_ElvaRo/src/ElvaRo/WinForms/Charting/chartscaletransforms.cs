// Written from its callers (LightningChart.22.cs): declared nowhere in any part; only what they use.
namespace ElvaRo.WinForms.Charting
{
    internal class chartscaletransforms
    {
        internal double xMin;
        internal double xMax;
    }
}

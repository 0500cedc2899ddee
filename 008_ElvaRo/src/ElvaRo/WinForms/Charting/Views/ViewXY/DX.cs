// Written from its callers (LegendBoxXY.cs): DX is declared nowhere in any part; only what they use.
namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
    internal static class DX
    {
        /// <summary>
        /// How the legend box groups its series.
        /// </summary>
        internal enum ChartCategorization
        {
            None
        }
    }
}

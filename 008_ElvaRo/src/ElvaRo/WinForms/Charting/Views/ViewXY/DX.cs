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

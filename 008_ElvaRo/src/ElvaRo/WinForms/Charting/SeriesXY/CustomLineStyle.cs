// Written from its callers (FreeformPointLineSeries.cs): declared nowhere in any part; only what they use.
namespace ElvaRo.WinForms.Charting.SeriesXY
{
    internal class CustomLineStyle
    {
    }
}

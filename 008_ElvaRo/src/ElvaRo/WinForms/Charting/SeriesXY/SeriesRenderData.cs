// Written from its callers (LiteFreeformLineSeries.cs): declared nowhere in any part; only what they use.
namespace ElvaRo.WinForms.Charting.SeriesXY
{
    internal class SeriesRenderData
    {
        internal int[] FirstBlockIndices;
        internal int[] Offsets;
    }
}

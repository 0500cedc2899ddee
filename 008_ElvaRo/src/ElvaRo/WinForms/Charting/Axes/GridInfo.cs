// Written from its callers (AxisSmith.cs): declared nowhere in any part; only what they use.
namespace ElvaRo.WinForms.Charting.Axes
{
    internal class GridInfo
    {
        internal double mChartedValue;
        internal string mText;
        internal bool mVisible;
    }
}

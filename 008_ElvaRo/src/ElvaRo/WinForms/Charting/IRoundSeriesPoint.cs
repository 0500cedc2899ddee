// Written from its callers (PolarSeriesPoint.cs, SmithSeriesPoint.cs): declared nowhere in any part; only what they use.
namespace ElvaRo.WinForms.Charting
{
    public interface IRoundSeriesPoint
    {
    }
}

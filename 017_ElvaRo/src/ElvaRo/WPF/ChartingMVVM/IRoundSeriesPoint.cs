// Written from its callers (VisualObjects.cs: PolarSeriesPoint, SmithSeriesPoint list it among their interfaces): declared
// nowhere in 017/018; no member of it is used (015's and 008's flavours fill the same gap the same way).
namespace ElvaRo.WPF.ChartingMVVM
{
    public interface IRoundSeriesPoint
    {
    }
}

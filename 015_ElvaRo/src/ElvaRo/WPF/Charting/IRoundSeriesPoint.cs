// PolarSeriesPoint and SmithSeriesPoint list it among their interfaces; no member of it is used.
namespace ElvaRo.WPF.Charting
{
    public interface IRoundSeriesPoint
    {
    }
}

// PolarSeriesPoint and SmithSeriesPoint (VisualObjects.cs) list this interface among theirs; no
// member of it is used.
namespace ElvaRo.WPF.ChartingMVVM
{
    public interface IRoundSeriesPoint
    {
    }
}

/*
 * Exposes a read-only PointColoringTaget property of type PointColoringTarget.
 */
namespace ElvaRo.WPF.BindableCharting.SeriesXY
{
    internal interface IPerPointColoredSeries
    {
        PointColoringTarget PointColoringTaget { get; }
    }
}

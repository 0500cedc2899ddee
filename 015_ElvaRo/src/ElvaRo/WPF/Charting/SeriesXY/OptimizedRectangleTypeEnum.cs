// OptimizedRectangleTypeEnum: DigitalLineSeries marks each optimized (merged) rectangle of its bins with the edge
// it follows.
namespace ElvaRo.WPF.Charting.SeriesXY
{
    /// <summary>
    /// Kind of an optimized rectangle of a digital line: none yet, the left edge of a run, or a run
    /// held at the low or the high level.
    /// </summary>
    internal enum OptimizedRectangleTypeEnum
    {
        None,
        LeftEdge,
        MinY,
        MaxY
    }
}

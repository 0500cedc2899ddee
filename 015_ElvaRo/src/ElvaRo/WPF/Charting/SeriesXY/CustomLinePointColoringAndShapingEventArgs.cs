// CustomLinePointColoringAndShapingEventArgs: joined from 017_ElvaRo/src/ElvaRo/WPF/ChartingMVVM/SeriesXY/CustomLinePointColoringAndShapingEventArgs.cs (the 017_ElvaRo flavour's copy); 015 and 023 hold none.

namespace ElvaRo.WPF.Charting.SeriesXY;

/// <summary>
/// Arguments for per-point custom coloring and shaping of a point line series.
/// </summary>
public class CustomLinePointColoringAndShapingEventArgs : CustomLinePointColoringAndShapingBaseEventArgs
{
	public PointLineSeriesBase Series;
}

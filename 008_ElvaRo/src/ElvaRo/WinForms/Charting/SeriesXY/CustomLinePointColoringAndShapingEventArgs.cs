namespace ElvaRo.WinForms.Charting.SeriesXY
{
/// <summary>
/// Arguments for per-point custom coloring and shaping of a point line series.
/// </summary>
public class CustomLinePointColoringAndShapingEventArgs : CustomLinePointColoringAndShapingBaseEventArgs
{
	public PointLineSeriesBase Series;
}
}

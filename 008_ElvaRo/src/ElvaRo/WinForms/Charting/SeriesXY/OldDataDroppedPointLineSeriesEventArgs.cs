namespace ElvaRo.WinForms.Charting.SeriesXY
{
/// <summary>
/// Old-data-dropped arguments for a PointLineSeries.
/// </summary>
public class OldDataDroppedPointLineSeriesEventArgs : OldDataDroppedEventArgs
{
	public PointLineSeries Series;
}
}

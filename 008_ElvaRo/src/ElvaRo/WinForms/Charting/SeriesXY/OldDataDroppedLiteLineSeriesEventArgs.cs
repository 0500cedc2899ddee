namespace ElvaRo.WinForms.Charting.SeriesXY
{
/// <summary>
/// Old-data-dropped arguments for a LiteLineSeries.
/// </summary>
public class OldDataDroppedLiteLineSeriesEventArgs : OldDataDroppedEventArgs
{
	public LiteLineSeries Series;
}
}

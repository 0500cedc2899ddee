namespace ElvaRo.WinForms.Charting.SeriesXY
{
/// <summary>
/// Old-data-dropped arguments for a BarSeries.
/// </summary>
public class OldDataDroppedBarSeriesEventArgs : OldDataDroppedEventArgs
{
	public BarSeries Series;
}
}

namespace ElvaRo.WinForms.Charting.SeriesXY
{
/// <summary>
/// Old-data-dropped arguments for a LiteFreeformLineSeries.
/// </summary>
public class OldDataDroppedLiteFreeFormLineSeriesEventArgs : OldDataDroppedEventArgs
{
	public LiteFreeformLineSeries Series;
}
}

namespace ElvaRo.WinForms.Charting.SeriesXY
{
/// <summary>
/// Old-data-dropped arguments for a HighLowSeriesBase.
/// </summary>
public class OldDataDroppedHighLowSeriesBaseEventArgs : OldDataDroppedEventArgs
{
	public HighLowSeriesBase Series;
}
}

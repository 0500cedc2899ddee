namespace ElvaRo.WinForms.Charting.SeriesXY
{
/// <summary>
/// Old-data-dropped arguments for a SampleDataSeries.
/// </summary>
public class OldDataDroppedSampleDataSeriesEventArgs : OldDataDroppedEventArgs
{
	public SampleDataSeries Series;
}
}

namespace ElvaRo.WinForms.Charting.SeriesXY
{
/// <summary>
/// Old-data-dropped arguments for a SampleDataBlockSeries.
/// </summary>
public class OldDataDroppedSampleDataBlockSeriesEventArgs : OldDataDroppedEventArgs
{
	public SampleDataBlockSeries Series;
}
}

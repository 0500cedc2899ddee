// OldDataDroppedSampleDataSeriesEventArgs: joined from 017_ElvaRo/src/ElvaRo/WPF/ChartingMVVM/SeriesXY/OldDataDroppedSampleDataSeriesEventArgs.cs (the 017_ElvaRo flavour's copy); 008 and 011 hold none.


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

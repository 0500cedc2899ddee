// OldDataDroppedSampleDataBlockSeriesEventArgs: joined from 017_ElvaRo/src/ElvaRo/WPF/ChartingMVVM/SeriesXY/OldDataDroppedSampleDataBlockSeriesEventArgs.cs (the 017_ElvaRo flavour's copy); 015 and 023 hold none.
namespace ElvaRo.WPF.Charting.SeriesXY;

/// <summary>
/// Old-data-dropped arguments for a SampleDataBlockSeries.
/// </summary>
public class OldDataDroppedSampleDataBlockSeriesEventArgs : OldDataDroppedEventArgs
{
	public SampleDataBlockSeries Series;
}

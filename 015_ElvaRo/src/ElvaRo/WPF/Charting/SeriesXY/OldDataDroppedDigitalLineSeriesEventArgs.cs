// OldDataDroppedDigitalLineSeriesEventArgs: joined from 017_ElvaRo/src/ElvaRo/WPF/ChartingMVVM/SeriesXY/OldDataDroppedDigitalLineSeriesEventArgs.cs (the 017_ElvaRo flavour's copy); 015 and 023 hold none.
namespace ElvaRo.WPF.Charting.SeriesXY;

/// <summary>
/// Old-data-dropped arguments for a DigitalLineSeries.
/// </summary>
public class OldDataDroppedDigitalLineSeriesEventArgs : OldDataDroppedEventArgs
{
	public DigitalLineSeries Series;
}

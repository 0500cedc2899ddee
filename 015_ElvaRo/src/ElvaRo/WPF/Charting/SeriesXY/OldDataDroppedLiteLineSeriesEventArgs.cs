// OldDataDroppedLiteLineSeriesEventArgs: joined from 017_ElvaRo/src/ElvaRo/WPF/ChartingMVVM/SeriesXY/OldDataDroppedLiteLineSeriesEventArgs.cs (the 017_ElvaRo flavour's copy); 015 and 023 hold none.
namespace ElvaRo.WPF.Charting.SeriesXY;

/// <summary>
/// Old-data-dropped arguments for a LiteLineSeries.
/// </summary>
public class OldDataDroppedLiteLineSeriesEventArgs : OldDataDroppedEventArgs
{
	public LiteLineSeries Series;
}

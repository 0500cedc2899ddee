// OldDataDroppedHighLowSeriesBaseEventArgs: joined from 017_ElvaRo/src/ElvaRo/WPF/ChartingMVVM/SeriesXY/OldDataDroppedHighLowSeriesBaseEventArgs.cs (the 017_ElvaRo flavour's copy); 015 and 023 hold none.
namespace ElvaRo.WPF.Charting.SeriesXY;

/// <summary>
/// Old-data-dropped arguments for a HighLowSeriesBase.
/// </summary>
public class OldDataDroppedHighLowSeriesBaseEventArgs : OldDataDroppedEventArgs
{
	public HighLowSeriesBase Series;
}

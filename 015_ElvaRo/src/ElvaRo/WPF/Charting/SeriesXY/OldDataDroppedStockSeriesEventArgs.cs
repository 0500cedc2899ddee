// OldDataDroppedStockSeriesEventArgs: joined from 017_ElvaRo/src/ElvaRo/WPF/ChartingMVVM/SeriesXY/OldDataDroppedStockSeriesEventArgs.cs (the 017_ElvaRo flavour's copy); 015 and 023 hold none.
namespace ElvaRo.WPF.Charting.SeriesXY;

/// <summary>
/// Old-data-dropped arguments for a StockSeries.
/// </summary>
public class OldDataDroppedStockSeriesEventArgs : OldDataDroppedEventArgs
{
	public StockSeries Series;
}

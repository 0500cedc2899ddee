// OldDataDroppedStockSeriesEventArgs: joined from 017_ElvaRo/src/ElvaRo/WPF/ChartingMVVM/SeriesXY/OldDataDroppedStockSeriesEventArgs.cs (the 017_ElvaRo flavour's copy); 008 and 011 hold none.


namespace ElvaRo.WinForms.Charting.SeriesXY
{
/// <summary>
/// Old-data-dropped arguments for a StockSeries.
/// </summary>
public class OldDataDroppedStockSeriesEventArgs : OldDataDroppedEventArgs
{
	public StockSeries Series;
}
}

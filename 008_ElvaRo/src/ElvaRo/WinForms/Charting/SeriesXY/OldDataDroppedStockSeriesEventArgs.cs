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

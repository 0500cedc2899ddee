/*
 * Event data carrying stock data plus per-item int color arrays and item widths.
 */
namespace ElvaRo.WPF.ChartingMVVM.SeriesXY;

public class CustomStockDataAppearanceEventArgs : ChartEventArgs
{
	public int[] BarDownColors;

	public int[] BarUpColors;

	public int[] CandleFillDownColors;

	public int[] CandleFillDownGradientColors;

	public int[] CandleFillUpColors;

	public int[] CandleFillUpGradientColors;

	public StockSeriesData[] Data;

	public int[] ItemWidths;
}

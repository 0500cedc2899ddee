/*
 * Four price chart styles, with CandleSticks as the default zero value.
 */
namespace ElvaRo.WPF.Trader
{
	public enum PriceChartType
	{
		CandleSticks,
		Bars,
		Line,
		Mountain
	}
}

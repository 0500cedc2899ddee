/*
 * The first four OhlcField names in the same order, so the values 0 to 3 match; Volume and
 * OpenInterest are left out.
 */
namespace ElvaRo.WPF.Trader
{
	public enum PriceChartOhlcField
	{
		Open,
		High,
		Low,
		Close
	}
}

/*
 * Data source choices: three named services plus UserDefined, with MarketStack as the default zero
 * value.
 */
namespace ElvaRo.WPF.Trader
{
	public enum DataProvider
	{
		MarketStack,
		WorldTradingData,
		AlphaVantage,
		UserDefined
	}
}

/*
 * Aggregation mode is either None, which is the default zero value, or Auto.
 */
namespace ElvaRo.WPF.Trader
{
	public enum DataAggregationMode
	{
		None,
		Auto
	}
}

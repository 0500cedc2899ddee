/*
 * Three axis scaling choices: price, percentage or logarithmic, with Price as the default zero
 * value.
 */
namespace ElvaRo.WPF.Trader
{
	public enum AxisType
	{
		Price,
		Percentage,
		Logarithmic
	}
}

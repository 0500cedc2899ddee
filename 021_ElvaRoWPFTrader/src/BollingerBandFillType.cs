/*
 * Bollinger band fill is either None, which is the default zero value, or Solid.
 */
namespace ElvaRo.WPF.Trader
{
	public enum BollingerBandFillType
	{
		None,
		Solid
	}
}

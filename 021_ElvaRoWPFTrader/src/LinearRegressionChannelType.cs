/*
 * Three channel styles, with StandardDeviations as the zero value and Line as the last.
 */
namespace ElvaRo.WPF.Trader
{
	public enum LinearRegressionChannelType
	{
		StandardDeviations,
		RaffChannel,
		Line
	}
}

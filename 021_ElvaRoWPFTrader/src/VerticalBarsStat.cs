/*
 * Value struct that records a first and a last X coordinate together with an integer count.
 */
namespace ElvaRo.WPF.Trader
{
	public struct VerticalBarsStat
	{
		public double FirstX;

		public double LastX;

		public int Count;
	}
}

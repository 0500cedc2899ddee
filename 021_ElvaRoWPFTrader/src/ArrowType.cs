/*
 * Four arrow directions (up, down, left and right), numbered zero to three in that order.
 */
namespace ElvaRo.WPF.Trader
{
	public enum ArrowType
	{
		UpArrow,
		DownArrow,
		LeftArrow,
		RightArrow
	}
}

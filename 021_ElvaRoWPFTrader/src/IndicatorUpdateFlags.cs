/*
 * Bit flags where Appearance is 1 and Data is 2, so OR-ing them gives 3 and asks for both.
 */
using System;

namespace ElvaRo.WPF.Trader
{
	[Flags]
	public enum IndicatorUpdateFlags
	{
		Appearance = 1,
		Data = 2
	}
}

/*
 * Bit flags where Appearance is 1 and Calculations is 2, so a value of 3 requests both updates.
 */
using System;

namespace ElvaRo.WPF.Trader
{
	[Flags]
	public enum DrawingToolsUpdateFlags
	{
		Appearance = 1,
		Calculations = 2
	}
}

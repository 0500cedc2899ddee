/*
 * Value struct that pairs a Begin and an End DateTime; nothing enforces that Begin precedes End.
 */
using System;

namespace ElvaRo.WPF.Trader
{
	public struct DateTimeRange
	{
		public DateTime Begin;

		public DateTime End;
	}
}

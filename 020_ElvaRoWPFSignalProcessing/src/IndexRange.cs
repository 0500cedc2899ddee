/*
 * Holds a pair of integer indices, Start and End, marking a range.
 */
#pragma warning disable 1591

namespace ElvaRo.WPF.SignalProcessing
{
	internal struct IndexRange
	{
		public int Start;

		public int End;
	}
}
#pragma warning restore

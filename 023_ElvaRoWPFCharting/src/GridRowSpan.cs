/*
 * Holds two mutable integers, Count and Offset, with no behaviour.
 */
namespace ElvaRo.WPF.Charting
{
	internal class GridRowSpan
	{
		internal int Count;

		internal int Offset;
	}
}

/*
 * Nine general-purpose integer counters for render statistics, hidden from editor browsing. Reset
 * sets all nine to zero.
 */
using System.ComponentModel;

namespace ElvaRo.RenderingDefinitions
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal struct RenderCounters
	{
		public int Count1;
		public int Count2;
		public int Count3;
		public int Count4;
		public int Count5;
		public int Count6;
		public int Count7;
		public int Count8;
		public int Count9;

		/// <summary>
		/// Sets all counters to zero.
		/// </summary>
		public void Reset()
		{
			Count1 = 0;
			Count2 = 0;
			Count3 = 0;
			Count4 = 0;
			Count5 = 0;
			Count6 = 0;
			Count7 = 0;
			Count9 = 0;
			Count8 = 0;
		}
	}
}

/*
 * Keeps nine integer counters together as a value type; Reset sets them all back to zero.
 */
using System.ComponentModel;
using Microsoft.Win32;

namespace LightningChart.WPF.Charting.ChartControls
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal struct RenderCounters
	{
		public int Counter1;

		public int Counter2;

		public int Counter3;

		public int Counter4;

		public int Counter5;

		public int Counter6;

		public int Counter7;

		public int Counter8;

		public int Counter9;

		/// <summary>
		/// Sets each of the nine counters to zero; the order of the assignments does not matter
		/// because the fields are independent.
		/// </summary>
		public void Reset()
		{
			Counter1 = 0;
			Counter2 = 0;
			Counter3 = 0;
			Counter4 = 0;
			Counter5 = 0;
			Counter6 = 0;
			Counter7 = 0;
			Counter9 = 0;
			Counter8 = 0;
		}
	}
}

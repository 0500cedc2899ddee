/*
 * Serializable List of AxisPolar items; it inherits everything from List<T>.
 */
using ElvaRo.WPF.ChartingMVVM.Axes;
using System.Collections.Generic;

namespace ElvaRo.WPF.ChartingMVVM
{
	[System.Serializable]
	public class AxisPolarList : List<AxisPolar>
	{
	}
}

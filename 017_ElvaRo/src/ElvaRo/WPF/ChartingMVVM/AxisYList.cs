/*
 * Serializable List of AxisY items; all behaviour comes from List<T>.
 */
using ElvaRo.WPF.ChartingMVVM.Axes;
using System.Collections.Generic;

namespace ElvaRo.WPF.ChartingMVVM
{
	[System.Serializable]
	public class AxisYList : List<AxisY>
	{
	}
}

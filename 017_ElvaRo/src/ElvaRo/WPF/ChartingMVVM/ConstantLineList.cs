/*
 * Serializable List of ConstantLine items; it inherits everything from List<T>.
 */
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using System.Collections.Generic;

namespace ElvaRo.WPF.ChartingMVVM
{
	[System.Serializable]
	public class ConstantLineList : List<ConstantLine>
	{
	}
}

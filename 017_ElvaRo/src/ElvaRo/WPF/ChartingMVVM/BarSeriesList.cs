/*
 * Serializable List of BarSeries items, adding nothing to List<T>.
 */
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using System.Collections.Generic;

namespace ElvaRo.WPF.ChartingMVVM
{
	[System.Serializable]
	public class BarSeriesList : List<BarSeries>
	{
	}
}

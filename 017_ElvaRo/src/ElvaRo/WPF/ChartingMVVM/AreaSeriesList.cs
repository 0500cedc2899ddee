/*
 * Serializable List of AreaSeries items; all behaviour comes from List<T>.
 */
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using System.Collections.Generic;

namespace ElvaRo.WPF.ChartingMVVM
{
	[System.Serializable]
	public class AreaSeriesList : List<AreaSeries>
	{
	}
}

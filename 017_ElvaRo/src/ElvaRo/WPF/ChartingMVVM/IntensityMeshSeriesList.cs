/*
 * Serializable List of IntensityMeshSeries items; it inherits everything from List<T>.
 */
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using System.Collections.Generic;

namespace ElvaRo.WPF.ChartingMVVM
{
	[System.Serializable]
	public class IntensityMeshSeriesList : List<IntensityMeshSeries>
	{
	}
}

/*
 * Serializable List of IntensityGridSeriesPolar items, with no members beyond List<T>.
 */
using ElvaRo.WPF.ChartingMVVM.SeriesPolar;
using System.Collections.Generic;

namespace ElvaRo.WPF.ChartingMVVM
{
	[System.Serializable]
	public class IntensityGridSeriesPolarList : List<IntensityGridSeriesPolar>
	{
	}
}

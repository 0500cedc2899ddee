/*
 * Serializable List of PointLineSeriesPolar items, with no members beyond List<T>.
 */
using ElvaRo.WPF.ChartingMVVM.SeriesPolar;
using System.Collections.Generic;

namespace ElvaRo.WPF.ChartingMVVM
{
	[System.Serializable]
	public class PointLineSeriesPolarList : List<PointLineSeriesPolar>
	{
	}
}

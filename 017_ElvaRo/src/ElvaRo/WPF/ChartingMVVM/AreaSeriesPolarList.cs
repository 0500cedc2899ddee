/*
 * Serializable List of AreaSeriesPolar items, with no members beyond List<T>.
 */
using ElvaRo.WPF.ChartingMVVM.SeriesPolar;
using System.Collections.Generic;

namespace ElvaRo.WPF.ChartingMVVM
{
	[System.Serializable]
	public class AreaSeriesPolarList : List<AreaSeriesPolar>
	{
	}
}

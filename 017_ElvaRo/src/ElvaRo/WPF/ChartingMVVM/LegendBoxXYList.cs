/*
 * Serializable List of LegendBoxXY items, adding nothing to List<T>.
 */
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
using System.Collections.Generic;

namespace ElvaRo.WPF.ChartingMVVM
{
	[System.Serializable]
	public class LegendBoxXYList : List<LegendBoxXY>
	{
	}
}

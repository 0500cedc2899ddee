/*
 * Serializable List of Sector items, adding nothing to List<T>.
 */
using ElvaRo.WPF.ChartingMVVM.SeriesPolar;
using System.Collections.Generic;

namespace ElvaRo.WPF.ChartingMVVM
{
	[System.Serializable]
	public class SectorList : List<Sector>
	{
	}
}

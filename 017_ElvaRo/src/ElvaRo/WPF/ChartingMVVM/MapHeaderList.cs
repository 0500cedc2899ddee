/*
 * Serializable List of MapHeader items; it inherits everything from List<T>.
 */
using ElvaRo.WPF.ChartingMVVM.Maps;
using System.Collections.Generic;

namespace ElvaRo.WPF.ChartingMVVM
{
	[System.Serializable]
	public class MapHeaderList : List<MapHeader>
	{
	}
}

/*
 * Serializable List of MapBackground items, with no members beyond List<T>.
 */
using ElvaRo.WPF.ChartingMVVM.Maps;
using System.Collections.Generic;

namespace ElvaRo.WPF.ChartingMVVM
{
	[System.Serializable]
	public class MapBackgroundList : List<MapBackground>
	{
	}
}

/*
 * Serializable List of PolarEventMarker items, adding nothing to List<T>.
 */
using ElvaRo.WPF.ChartingMVVM.EventMarkers;
using System.Collections.Generic;

namespace ElvaRo.WPF.ChartingMVVM
{
	[System.Serializable]
	public class PolarEventMarkerList : List<PolarEventMarker>
	{
	}
}

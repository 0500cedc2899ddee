/*
 * Serializable List of SmithEventMarker items, with no members beyond List<T>.
 */
using ElvaRo.WPF.ChartingMVVM.EventMarkers;
using System.Collections.Generic;

namespace ElvaRo.WPF.ChartingMVVM
{
	[System.Serializable]
	public class SmithEventMarkerList : List<SmithEventMarker>
	{
	}
}

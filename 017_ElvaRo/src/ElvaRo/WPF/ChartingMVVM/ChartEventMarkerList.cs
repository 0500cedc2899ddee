/*
 * Serializable List of ChartEventMarker items; all behaviour comes from List<T>.
 */
using ElvaRo.WPF.ChartingMVVM.EventMarkers;
using System.Collections.Generic;

namespace ElvaRo.WPF.ChartingMVVM
{
	[System.Serializable]
	public class ChartEventMarkerList : List<ChartEventMarker>
	{
	}
}

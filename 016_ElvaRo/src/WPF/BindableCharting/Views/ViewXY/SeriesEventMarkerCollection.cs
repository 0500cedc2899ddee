/*
 * A named collection of SeriesEventMarker items; all of its behavior comes from
 * ChildObjectCollection.
 */
using ElvaRo.WPF.BindableCharting.SeriesXY;
using ElvaRo.WPF.BindableCharting.EventMarkers;

namespace ElvaRo.WPF.BindableCharting.Views.ViewXY
{
	public class SeriesEventMarkerCollection : ChildObjectCollection<SeriesEventMarker>
	{
	}
}

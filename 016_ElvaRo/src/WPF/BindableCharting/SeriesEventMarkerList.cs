using ElvaRo.WPF.BindableCharting.EventMarkers;
using System.Collections.Generic;

namespace ElvaRo.WPF.BindableCharting
{
	/// <summary>
	/// List&lt;T&gt; subclasses must declare Serializable themselves, as this one does.
	/// </summary>
	[System.Serializable]
	public class SeriesEventMarkerList : List<SeriesEventMarker>
	{
	}
}

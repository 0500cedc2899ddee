using System.Collections.Generic;
using ElvaRo.WPF.Charting.EventMarkers;

namespace ElvaRo.WPF.Charting {
    /// <summary>
    /// Defines class SeriesEventMarkerList.
    /// </summary>
    [System.Serializable]
    public class SeriesEventMarkerList : List<SeriesEventMarker> {

    }
}

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
{
    using EventMarkers;

    /// <summary>
	/// Series event marker collection.
	/// </summary>
    public class SeriesEventMarkerCollection : ChildObjectCollection<SeriesEventMarker> { }    
}

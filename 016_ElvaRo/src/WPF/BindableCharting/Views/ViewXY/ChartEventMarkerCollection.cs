/*
 * Typed ChildObjectCollection of ChartEventMarker items that adds nothing beyond a parameterless
 * constructor.
 */
using ElvaRo.WPF.BindableCharting.EventMarkers;
using System.Windows;

namespace ElvaRo.WPF.BindableCharting.Views.ViewXY
{
    public class ChartEventMarkerCollection : ChildObjectCollection<ChartEventMarker>
    {
        public ChartEventMarkerCollection() { }
    }
}

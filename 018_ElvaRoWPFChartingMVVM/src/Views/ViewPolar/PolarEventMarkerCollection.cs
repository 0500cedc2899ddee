/*
 * Typed child collection holding the polar chart's PolarEventMarker objects.
 */
using ElvaRo.WPF.ChartingMVVM.EventMarkers;
namespace ElvaRo.WPF.ChartingMVVM.Views.ViewPolar
{
    public class PolarEventMarkerCollection : ChildObjectCollection<PolarEventMarker>
    {
        public PolarEventMarkerCollection()
        {
        }
    }
}

using ElvaRo.WPF.BindableCharting.EventMarkers;

namespace ElvaRo.WPF.BindableCharting.Views.ViewPolar
{
    /// <summary>
    /// Represents a collection of radial event markers owned by a view.
    /// </summary>
    public class PolarEventMarkerCollection : ChildObjectCollection<PolarEventMarker>
    {
        /// <summary>
        /// Parameterless constructor for radial event markers held by the view.
        /// </summary>
        public PolarEventMarkerCollection()
        {

        }
    }
}

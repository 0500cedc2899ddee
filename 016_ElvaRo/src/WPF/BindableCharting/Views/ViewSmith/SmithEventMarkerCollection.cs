using System.Collections;
using System.Collections.Generic;
using System.Windows.Markup;
using ElvaRo.WPF.BindableCharting.EventMarkers;

namespace ElvaRo.WPF.BindableCharting.Views.ViewSmith
{
    // use as xaml resource if you need binding
    /// <summary>
    /// Collection of SmithEventMarkers that can be configured via XAML
    /// </summary>
    public class SmithEventMarkerCollection : ChildObjectCollection<SmithEventMarker>
    {
        /// <summary>
        /// Creates a new instance of SmithEventMarkerCollection
        /// </summary>
        public SmithEventMarkerCollection() : base() { }

        /// <summary>
        /// Creates a new instance of SmithEventMarkerCollection and fill it with provided list items
        /// </summary>
        /// <param name="list">The SmithEventMarkers that should be in the collection</param>
        public SmithEventMarkerCollection(IList<SmithEventMarker> list) : base(list) { }
    }
}

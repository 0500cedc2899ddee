/*
 * Event arguments whose NewPosition getter turns a default-state Smith point into a real one,
 * derived from the marker's stored coordinates.
 */
namespace ElvaRo.WPF.ChartingMVVM.EventMarkers
{
    /// <summary>
    /// Arguments for SmithEventMarkerChanged event.
    /// </summary>
    public class SmithPositionChangedEventArgs : RoundPositionChangedEventArgs<PointSmith,SmithEventMarker>
    {

        /// <summary>
        /// Creates new instance of <see cref="SmithPositionChangedEventArgs"/>.
        /// </summary>
        public SmithPositionChangedEventArgs()
        {
           
        }

        public override PointSmith NewPosition
        {
            get
            {
                // A default-state point is replaced here by a point built from the marker, and the
                // replacement is stored in the base property.
                if (base.NewPosition.m_bDefaultState)
                {
                    double real = 0;
                    double img = 0; 
                    // Without a marker or its m_Instance, real and img stay 0, so the reported
                    // point becomes (0, 0).
                    if (Marker is not null && Marker.m_Instance is not null)
                    {
                        // Converts the marker's m_uPos coordinates into real and imaginary values
                        // and writes them back to the marker, so the marker matches the reported
                        // position.
                        Marker.m_Instance.CoordToValue(Marker.m_uPos.X, Marker.m_uPos.Y, out real, out img, false);
                        Marker.m_dReal = real;
                        Marker.m_dImg = img;
                    }
                    base.NewPosition = new PointSmith(real, img, null);
                }

                return base.NewPosition;
            }
        }
    }
}

namespace ElvaRo.WPF.Charting.EventMarkers
{
    /// <summary>
    /// Shared position event data for polar and Smith markers. Only this assembly can set
    /// NewPosition.
    /// </summary>
    public class RoundPositionChangedEventArgs<P, M> : ChartEventArgs
        where P : PointRound
        where M : RoundEventMarkerBase
    {
        public bool CancelRendering;
        public M Marker;
        private P m_newPosition;

        public virtual P NewPosition
        {
            get
            {
                return m_newPosition;
            }
            internal set
            {
                m_newPosition = value;
            }
        }
    }

    public class PolarPositionChangedEventArgs : RoundPositionChangedEventArgs<PointPolar, PolarEventMarker>
    {
    }

    public class SmithPositionChangedEventArgs : RoundPositionChangedEventArgs<PointSmith, SmithEventMarker>
    {
        public override PointSmith NewPosition
        {
            get
            {
                // While the stored point is in its default state, reading computes it from the
                // marker's pixel position through its axis. It writes the result back to the marker's
                // real and imaginary values and replaces the stored point. Without a marker or
                // axis, the point becomes (0, 0).
                if (base.NewPosition.m_bDefaultState)
                {
                    double real = 0.0;
                    double imaginary = 0.0;
                    if (Marker != null && Marker.m_axis != null)
                    {
                        Marker.m_axis.CoordToValue(Marker.m_posPixel.X, Marker.m_posPixel.Y, out real, out imaginary);
                        Marker.m_dReal = real;
                        Marker.m_dImg = imaginary;
                    }
                    base.NewPosition = new PointSmith(real, imaginary);
                }
                return base.NewPosition;
            }
        }
    }
}

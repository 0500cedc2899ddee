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
                // marker's coordinates through rbkqh. It writes the result back to the marker's
                // real and imaginary values and replaces the stored point. Without a marker or
                // rbkqh, the point becomes (0, 0).
                if (base.NewPosition.m_bDefaultState)
                {
                    double real = 0.0;
                    double imaginary = 0.0;
                    if (Marker != null && Marker.rbkqh != null)
                    {
                        Marker.rbkqh.CoordToValue(Marker.rbpir.X, Marker.rbpir.Y, out real, out imaginary);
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

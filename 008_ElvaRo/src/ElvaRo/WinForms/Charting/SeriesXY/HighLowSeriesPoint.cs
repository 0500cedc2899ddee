// HighLowSeriesPoint: a struct with plain fields, as SeriesPoint: ZoomBar and the trading chart fill new arrays in place
// (data[j].X = ...).
using Color = System.Drawing.Color; // the WinForms UI colour (IColoredPoint)

namespace ElvaRo.WinForms.Charting.SeriesXY
{
    public struct HighLowSeriesPoint : IColorPointInt, IColoredPoint
    {
        public double X;

        public double YHigh;

        public double YLow;

        public object Tag;

        /// <summary>
        /// Packed ARGB colour; 0 (transparent black) until PointColor is set.
        /// </summary>
        private int m_iColor;

        // The form the trading chart constructs.
        public HighLowSeriesPoint(double x, double yHigh, double yLow)
        {
            X = x;
            YHigh = yHigh;
            YLow = yLow;
            Tag = null;
            m_iColor = 0;
        }

        public HighLowSeriesPoint(HighLowSeriesPoint source)
        {
            // Tag is assigned, not cloned, so both points refer to the same tag object.
            this = source;
        }

        /// <summary>
        /// The area point has a single Y, which becomes YHigh. YLow comes from the low argument, 0
        /// when it is omitted.
        /// </summary>
        internal static HighLowSeriesPoint FromAreaSeriesPoint(AreaSeriesPoint point, double low = 0)
        {
            return new HighLowSeriesPoint()
            {
                X = point.X,
                YHigh = point.Y,
                YLow = low,
                Tag = point.Tag,
                PointColor = point.PointColor
            };
        }

        /// <summary>
        /// YLow has no counterpart in an area point and is dropped.
        /// </summary>
        internal static AreaSeriesPoint FromHighLowPoint(HighLowSeriesPoint point)
        {
            return new AreaSeriesPoint()
            {
                X = point.X,
                Y = point.YHigh,
                Tag = point.Tag,
                PointColor = point.PointColor                
            };
        }

        public Color PointColor
        {
            get { return Color.FromArgb(m_iColor); }
            set { m_iColor = value.ToArgb(); }
        }

        int IColorPointInt.ColorInt
        {
            get { return m_iColor; }
        }
    }
}

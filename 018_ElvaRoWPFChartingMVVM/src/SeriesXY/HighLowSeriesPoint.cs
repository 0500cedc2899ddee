using System.Windows;
using System.Windows.Media;

namespace ElvaRo.WPF.ChartingMVVM.SeriesXY
{
    public class HighLowSeriesPoint : Freezable, IColorPointInt, IColoredPoint
    {
        private int m_iColor;

        public HighLowSeriesPoint()
        {
        }

        public HighLowSeriesPoint(HighLowSeriesPoint source)
        {
            // Tag is assigned, not cloned, so both points refer to the same tag object.
            Tag = source.Tag;
            X = source.X;
            YHigh = source.YHigh;
            YLow = source.YLow;
            PointColor = source.PointColor;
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

        /// <summary>
        /// Freezable needs this to create new instances when it clones.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new HighLowSeriesPoint();
        }

        /// <summary>
        /// Caches the colour as an ARGB int so ColorInt reads a plain field instead of the
        /// dependency property. Until PointColor is first set, m_iColor stays 0.
        /// </summary>
        private static void PointColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var p = d as HighLowSeriesPoint;
            p.m_iColor = ((Color)e.NewValue).ToArgb();
        }

        #region Dependency possibilities for X, Y, tag and color
        public static readonly DependencyProperty XProperty =
DependencyProperty.Register("X", typeof(double), typeof(HighLowSeriesPoint),
  new PropertyMetadata(0.0));

        public double X
        {
            get { return (double)GetValue(XProperty); }
            set { SetValue(XProperty, value); }
        }

        public static readonly DependencyProperty YHighProperty =
DependencyProperty.Register("YHigh", typeof(double), typeof(HighLowSeriesPoint),
  new PropertyMetadata(0.0));

        public double YHigh
        {
            get { return (double)GetValue(YHighProperty); }
            set { SetValue(YHighProperty, value); }
        }

        public static readonly DependencyProperty YLowProperty =
DependencyProperty.Register("YLow", typeof(double), typeof(HighLowSeriesPoint),
  new PropertyMetadata(0.0));

        public double YLow
        {
            get { return (double)GetValue(YLowProperty); }
            set { SetValue(YLowProperty, value); }
        }

        public static readonly DependencyProperty TagProperty =
DependencyProperty.Register("Tag", typeof(object), typeof(HighLowSeriesPoint),
  new PropertyMetadata(null));

        public object Tag
        {
            get { return GetValue(TagProperty); }
            set { SetValue(TagProperty, value); }
        }

        public static readonly DependencyProperty PointColorProperty =
DependencyProperty.Register("PointColor", typeof(Color), typeof(HighLowSeriesPoint),
  new PropertyMetadata(PointColorChanged));

        public Color PointColor
        {
            get { return (Color)GetValue(PointColorProperty); }
            set { SetValue(PointColorProperty, value); }
        }
        #endregion

        int IColorPointInt.ColorInt
        {
            get { return m_iColor; }
        }
    }

    public class HighLowSeriesPointCollection : ChildObjectCollection<HighLowSeriesPoint>
    {        
        public HighLowSeriesPointCollection()
        {
            m_updateType =
                32u;
        }

        internal override void OnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            (Owner.Target as HighLowSeries).m_iPointCount = Count;
            base.OnCollectionChanged(sender, e);
        }

        public void RemoveAllBefore(double xValue)
        {
            int idxStart = -1;
            // The scan stops at the first point whose X is at or past xValue, so only the leading
            // run of points is considered. Later points with smaller X are never removed.
            for (int i = 0; i < this.Count; i++)
            {
                if (this[i].X >= xValue)
                {
                    break;
                }
                idxStart++;
            }

            if (idxStart > -1)
            {
                this.RemoveRange(0, idxStart);
            }
        }
    }        
}

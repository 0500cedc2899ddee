/*
 * Represents a bindable point on the polar plane. Angle, Amplitude, Value and Tag are dependency
 * properties with no change callbacks, so setting them triggers no work in this class. PointColor
 * has the only callback: it converts the Color to an ARGB integer and caches it, and
 * IColorPointInt.ColorInt returns that cached integer. The cache starts at 0 and is updated only
 * when PointColor's value changes.
 */
using System.Windows;
using System.Windows.Media;
using ElvaRo.WPF.BindableCharting.Titles;



namespace ElvaRo.WPF.BindableCharting.SeriesPolar
{
    /// <summary>
    /// Point / value pair on polar plane
    /// </summary>
    public class PolarSeriesPoint : RoundSeriesPoint, IPointPolar, IColorPointInt
    {
        public static readonly DependencyProperty AngleProperty =
            DependencyProperty.Register("Angle", typeof(double), typeof(PolarSeriesPoint), new PropertyMetadata(0.0));
        public double Angle
        {
            get
            {
                return (double)this.GetValue(PolarSeriesPoint.AngleProperty);
            }
            set
            {
                this.SetValue(PolarSeriesPoint.AngleProperty, value);
            }
        }

        public static readonly DependencyProperty AmplitudeProperty =
            DependencyProperty.Register("Amplitude", typeof(double), typeof(PolarSeriesPoint), new PropertyMetadata(0.0));
        public double Amplitude
        {
            get
            {
                return (double)this.GetValue(PolarSeriesPoint.AmplitudeProperty);
            }
            set
            {
                this.SetValue(PolarSeriesPoint.AmplitudeProperty, value);
            }
        }

        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(double), typeof(PolarSeriesPoint), new PropertyMetadata(0.0));
        public double Value
        {
            get
            {
                return (double)this.GetValue(PolarSeriesPoint.ValueProperty);
            }
            set
            {
                this.SetValue(PolarSeriesPoint.ValueProperty, value);
            }
        }

        public static readonly DependencyProperty TagProperty =
            DependencyProperty.Register("Tag", typeof(object), typeof(PolarSeriesPoint), new PropertyMetadata(null));
        public object Tag
        {
            get
            {
                return this.GetValue(PolarSeriesPoint.TagProperty);
            }
            set
            {
                this.SetValue(PolarSeriesPoint.TagProperty, value);
            }
        }

        /// <summary>
        /// Freezable cloning needs a new instance of this type.
        /// </summary>
        protected override System.Windows.Freezable CreateInstanceCore()
        {
            return new PolarSeriesPoint();
        }

        public PolarSeriesPoint()
            : base()
        {

        }

        private int m_iColor = 0;
        /// <summary>
        /// Stores the color as a packed ARGB integer; the cast relies on this callback being
        /// registered only on PolarSeriesPoint.PointColorProperty.
        /// </summary>
        private static void PointColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PolarSeriesPoint point = d as PolarSeriesPoint;
            point.m_iColor = ((Color)e.NewValue).ToArgb();
        }
        int IColorPointInt.ColorInt
        {
            get
            {
                return m_iColor;
            }
        }
        /// <summary>
        /// Registered with only a change callback, so its default is default(Color) and the cache
        /// is not touched until a different color is set.
        /// </summary>
        public static readonly DependencyProperty PointColorProperty =
            DependencyProperty.Register("PointColor", typeof(Color), typeof(PolarSeriesPoint), new PropertyMetadata(PointColorChanged));
        public Color PointColor
        {
            get { return ((Color)(GetValue(PointColorProperty))); }
            set { SetValue(PointColorProperty, value); }
        }
    }
}

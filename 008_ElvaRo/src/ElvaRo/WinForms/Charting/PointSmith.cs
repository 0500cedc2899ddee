using ElvaRo.WinForms.Charting.TypeConverters;
using RenderingPointFloat=ElvaRo.RenderingDefinitions.PointFloat;
using System.ComponentModel;
using System.Windows.Media.Media3D;
using System.Windows;
using System;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Complex-plane point whose real and imaginary parts live in m_X and m_Y; it can be scaled
    /// into a normalized form and back, with m_bNormalized preventing double scaling.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Smith point.")]
    public class PointSmith : PointRound, IPointSmith
    {
        internal bool m_bNormalized;
        internal bool m_bDefaultState;
        public PointSmith()
        {
            // Only the parameterless constructor leaves the point in its default state; every
            // other constructor and every write through Init or the internal setters clears this
            // flag.
            m_bDefaultState = true;
        }
        public PointSmith(IChartNode Owner = null) : this(0, 0, false, Owner) { }
        /// <summary>
        /// Normalization state and owner are not copied from an interface source; the new point
        /// always starts denormalized and without an owner.
        /// </summary>
        public PointSmith(IPointSmith src)
            : this(src.RealValue, src.ImgValue, false) { }
        /// <summary>
        /// Full copy, including the normalized flag, so a normalized point stays normalized in the
        /// copy.
        /// </summary>
        public PointSmith(PointSmith src) : this(src.m_X, src.m_Y, src.m_bNormalized, src.m_Parent as IChartNode) { }
        public PointSmith(double Real, double Img, IChartNode Owner = null) : this(Real, Img, false, Owner) { }
        internal PointSmith(double RealValue_, double ImgValue_, bool IsNormalized_, IChartNode Owner_ = null)
            : base(RealValue_, ImgValue_, Owner_)
        {
            m_bNormalized = IsNormalized_;
            m_bDefaultState = false;
        }
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
        public override void SetValues(double RealValue, double ImgValue)
        {
            // Fields are written and pushed to the dependency properties before clients are
            // notified, so listeners read the new values.
            Init(RealValue, ImgValue);
            ExecPropertyChanged(this, this, 0u, "");
        }
        internal void Init(double RealValue, double ImgValue)
        {
            m_bDefaultState = false;
            m_Y = ImgValue;
            m_X = RealValue;
            SyncDependencyProperties();
        }
        public override string ToString()
        {
            return m_X.ToString() + ";" + m_Y.ToString();
        }
        public string ToString(string Format)
        {
            return m_X.ToString(Format) + ";" + m_Y.ToString(Format);
        }
        internal double ImgValue_Internal
        {
            get { return m_Y; }
            set
            {
                m_Y = value;
                m_bDefaultState = false;
            }
        }
        internal double RealValue_Internal
        {
            get { return m_X; }
            set
            {
                m_X = value;
                m_bDefaultState = false;
            }
        }
        /// <summary>
        /// Division is guarded by the flag, so repeated calls scale only once. Example: (4, 2) with
        /// maxReciprocal 2 becomes (2, 1); a second call leaves it at (2, 1). A zero divisor yields
        /// infinities or NaN.
        /// </summary>
        internal void Normalize_Internal(double maxReciprocal)
        {
            if (!m_bNormalized)
            {
                m_X /= maxReciprocal;
                m_Y /= maxReciprocal;
                m_bNormalized = true;
            }
        }
        /// <summary>
        /// Returns a scaled copy and leaves this point unchanged.
        /// </summary>
        internal PointSmith GetNormalized_Internal(double maxReciprocal)
        {
            PointSmith ret = new PointSmith(this);
            ret.Normalize_Internal(maxReciprocal);
            return ret;
        }
        /// <summary>
        /// Inverse of Normalize_Internal only when the same factor is passed: (2, 1) with max 2
        /// returns to (4, 2). Does nothing on a point that is not normalized.
        /// </summary>
        internal void Denormalize_Internal(double max)
        {
            if (m_bNormalized)
            {
                m_X *= max;
                m_Y *= max;
                m_bNormalized = false;
            }
        }
        public static readonly DependencyProperty RealValueProperty = DependencyProperty.Register("RealValue", typeof(double), typeof(PointSmith), new PropertyMetadata(0.0, OnRealValuePropertyChanged));
        internal static void OnRealValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var pt = (PointSmith)d;
            var value = (double)e.NewValue;
            // Skipping equal values stops SyncDependencyProperties from echoing into another
            // redraw.
            if (pt.m_X == value)
            {
                return;
            }
            pt.m_X = value;
            pt.InvalidateChart(0u, null);

        }

        public static readonly DependencyProperty ImgValueProperty = DependencyProperty.Register("ImgValue", typeof(double), typeof(PointSmith), new PropertyMetadata(0.0, OnImgValuePropertyChanged));
        internal static void OnImgValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var pt = (PointSmith)d;
            var value = (double)e.NewValue;
            if (pt.m_Y == value)
            {
                return;
            }
            pt.m_Y = value;
            pt.InvalidateChart(0u, null);
        }

        /// <summary>
        /// SetCurrentValue updates the dependency property without replacing an existing binding,
        /// as SetValue would.
        /// </summary>
        internal override void SyncDependencyProperties()
        {
            SetCurrentValue(RealValueProperty, m_X);
            SetCurrentValue(ImgValueProperty, m_Y);
        }
        [Description("Gets or sets imaginary compoent. This is a dependency property.")]
        [DefaultValue(typeof(double), "0")]
        public double ImgValue
        {
            get
            {
                return (double)GetValue(ImgValueProperty);
            }
            set
            {
                SetValue(ImgValueProperty, value);
            }
        }
        [Description("Gets or sets  RealValue components. This is a dependency property.")]
        [DefaultValue(typeof(double), "0")]
        public double RealValue
        {
            get
            {
                return (double)GetValue(RealValueProperty);
            }
            set
            {
                SetValue(RealValueProperty, value);
            }
        }
    }
}

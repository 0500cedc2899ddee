/*
 * A point in polar form built on PointRound: the amplitude is kept in the base field m_X and the
 * angle in radians in m_Y. A degree copy of the angle, m_dAngleUI, backs the Angle dependency
 * property. Public setters go through the dependency properties, whose callbacks update the fields
 * and call InvalidateChart. The internal setters work the other way round: they write the fields
 * and then push the values back with SetCurrentValue.
 */
using ElvaRo;
using System.ComponentModel;
using System.Windows;

namespace ElvaRo.WPF.BindableCharting
{
    [System.Serializable]
    [System.ComponentModel.Description("Polar point.")]
    [System.ComponentModel.TypeConverter(typeof(ElvaRo.WPF.BindableCharting.TypeConverters.GeneralTypeConverter))]

    public class PointPolar : PointRound, IPointPolar
    {
        /// <summary>
        /// Degree form of the angle. It is kept in step with m_Y by AngleChanged, by the m_Angle
        /// and AngleRad setters, and by the constructor.
        /// </summary>
        internal double m_dAngleUI;
        #region Dependency properties

        /// <summary>
        /// Identifies the Angle dependency property.
        /// </summary>
        public static readonly DependencyProperty AngleProperty = DependencyProperty.Register(
        "Angle", typeof(double), typeof(PointPolar),
        new PropertyMetadata((double)0, new PropertyChangedCallback(AngleChanged)));

        /// <summary>
        /// Identifies the Amplitude dependency property.
        /// </summary>
        public static readonly DependencyProperty AmplitudeProperty = DependencyProperty.Register(
        "Amplitude", typeof(double), typeof(PointPolar),
        new PropertyMetadata((double)0, new PropertyChangedCallback(AmplitudeChanged)));

        #endregion Dependency properties

        #region Dependency property accessors

        /// <summary>
        /// Gets or sets angle value. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets angle value. This is a dependency property.")]
        public double Angle
        {
            get
            {
                // Reads the cached degree value, not the dependency property. This relies on every
                // write path keeping m_dAngleUI current.
                return m_dAngleUI;
            }
            set
            {
                this.SetValue(PointPolar.AngleProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets amplitude value. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets amplitude value. This is a dependency property.")]
        public double Amplitude
        {
            get
            {
                return (double)this.GetValue(PointPolar.AmplitudeProperty);
            }
            set
            {
                this.SetValue(PointPolar.AmplitudeProperty, value);
            }
        }

        #endregion Dependency property accessors

        #region Dependency property callbacks

        internal static void AngleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PointPolar obj = (PointPolar)d;
            double newValue = (double)e.NewValue;
            // When an internal setter has already stored the value, the echo from SetCurrentValue
            // stops here, without an invalidation.
            if (obj.m_dAngleUI == newValue)
                return;
            obj.m_dAngleUI = newValue;
            // m_Y always holds the DegreesAsRadians form of the degree angle.
            obj.m_Y = MathRoutines.DegreesAsRadians(obj.m_dAngleUI);
            obj.InvalidateChart(0, null);
        }

        internal static void AmplitudeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PointPolar obj = (PointPolar)d;
            double newValue = (double)e.NewValue;
            // Amplitude lives directly in m_X, so the cache check compares against m_X.
            if (obj.m_X == newValue)
                return;
            obj.m_X = newValue;
            obj.InvalidateChart(0, null);
        }

        #endregion Dependency property callbacks

        #region Freezable

        protected override System.Windows.Freezable CreateInstanceCore()
        {
            return new PointPolar();
        }

        #endregion Freezable
        public PointPolar()
            : this(0, 0, null)
        { }
        public PointPolar(IChartNode owner = null)
            : this(0, 0, owner)
        { }

        /// <summary>
        /// The base receives the amplitude and the angle already converted to radians. The m_Angle
        /// setter then fills the degree cache and the Angle property.
        /// </summary>
        public PointPolar(double angle, double amplitude, IChartNode owner = null)
            : base(amplitude, MathRoutines.DegreesAsRadians(angle), owner)
        {
            this.m_Angle = angle;
        }

        protected override void Dispose(bool disposing)
        {
            // Marks the degree cache as invalid. Angle returns NaN after disposal.
            m_dAngleUI = double.NaN;
            base.Dispose(disposing);
        }
        #region Val

        /// <summary>
        /// Assigns the fields first and then pushes them to the dependency properties. Both
        /// callbacks therefore find equal values and skip InvalidateChart, and the single
        /// ChildPropertyChanged call reports the change instead.
        /// </summary>
        public override void SetValues(double angleUi, double amplitude)
        {
            //When assigned the Y property will contain the angle value
            m_Angle = angleUi;
            m_X = amplitude;
            UpdateDPValues();
            ChildPropertyChanged(this, this, 0, "");
        }

        public override string ToString()
        {
            // Gives the degree angle and the amplitude separated by a semicolon, for example angle
            // 45 and amplitude 2 give "45;2".
            return m_Angle.ToString() + ";" + m_Amplitude.ToString();
        }
        public string ToString(string format)
        {
            // Applies the same numeric format string to both parts.
            return m_Angle.ToString(format) + ";" + m_Amplitude.ToString(format);
        }
        #endregion

        #region private properies

        /// <summary>
        /// An alias for m_X that gives the amplitude a readable name.
        /// </summary>
        internal double m_Amplitude
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                return m_X;
            }
            [System.Diagnostics.DebuggerStepThrough]
            set
            {
                m_X = value;
            }
        }
        /// <summary>
        /// Setting the degree angle also updates the radian field m_Y and the Angle property.
        /// </summary>
        internal double m_Angle
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return m_dAngleUI; }
            [System.Diagnostics.DebuggerStepThrough]
            set
            {
                m_dAngleUI = value;
                m_Y = MathRoutines.DegreesAsRadians(value);
                this.SetCurrentValue(AngleProperty, m_dAngleUI);
            }
        }
        /// <summary>
        /// The inverse path: a value in radians sets m_Y, and the degree cache is derived from it
        /// with RadiansAsDegrees.
        /// </summary>
        internal double AngleRad
        {
            get
            {
                return m_Y;
            }
            set
            {
                m_Y = value;
                m_dAngleUI = MathRoutines.RadiansAsDegrees(value);
                this.SetCurrentValue(AngleProperty, m_dAngleUI);
            }
        }

        /// <summary>
        /// Copies both fields into their dependency properties. The callbacks ignore the unchanged
        /// values.
        /// </summary>
        internal override void UpdateDPValues()
        {
            this.SetCurrentValue(AngleProperty, m_dAngleUI);
            this.SetCurrentValue(AmplitudeProperty, m_X);
        }
        #endregion

    }
}

using System;
using System.ComponentModel;
using System.Windows;
using System.Resources;
using ElvaRo.WPF.Charting.TypeConverters;

namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// Polar point.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Polar point.")]
    public class PointPolar : PointRound, IPointPolar
    {
        #region Property <see cref="Angle"/> implementation

        /// <summary>
        /// Gets or sets angle value.
        /// This is a dependency property.
        /// </summary>
        [DefaultValue(typeof(double), "0")]
        [Description("Gets or sets angle value. This is a dependency property.")]
        public double Angle
        {
            get 
            {
 
                // Angle reads the degree field, not the dependency property. m_dY and
                // m_RadianAngle keep the two in step.
                return m_dAngleUI; 
            }
            set
            {
                SetValue(AngleProperty, value);
            }
        }

        /// <summary>
        /// Dependency property for <see cref="Angle"/> property.
        /// </summary>
        public static readonly DependencyProperty AngleProperty =
            DependencyProperty.Register(
            "Angle"
            , typeof(double)
            , typeof(PointPolar)
            , new PropertyMetadata(0.0, new PropertyChangedCallback(onAngleChanged))
            );

        /// <summary>
        /// Invoked when <see cref="Angle"/> property is changed.
        /// </summary>
        static void onAngleChanged(DependencyObject sender, DependencyPropertyChangedEventArgs pArgs)
        {
            PointPolar point = (PointPolar)sender;

            double newValue = (double)pArgs.NewValue;
            // The comparison is against the degree field, so values pushed by updatePropertyValues
            // or the m_dY setter return here without notifying.
            if (point.m_dAngleUI == newValue)
                return;

            point.m_dAngleUI = newValue;
            // The radians in m_Y follow every degree change and are written before onChanged runs.
            point.m_Y = MathRoutines.DegreesAsRadians(point.m_dAngleUI);
            point.SetProperty(0);
        }

        internal double m_dAngleUI;
        #endregion

        #region Property <see cref="Amplitude"/> implementation

        /// <summary>
        /// Gets or sets amplitude value.
        /// This is a dependency property.
        /// </summary>
        [DefaultValue(typeof(double), "0")]
        [Description("Gets or sets amplitude value. This is a dependency property.")]
        public double Amplitude
        {
            get
            { 
                return (double)GetValue(AmplitudeProperty); 
            }
            set 
            { 
                SetValue(AmplitudeProperty, value); 
            }
        }

        /// <summary>
        /// Dependency property for <see cref="Amplitude"/> property.
        /// </summary>
        public static readonly DependencyProperty AmplitudeProperty =
            DependencyProperty.Register(
            "Amplitude"
            , typeof(double)
            , typeof(PointPolar)
            , new PropertyMetadata(0.0, new PropertyChangedCallback(onAmplitudeChanged))
            );

        /// <summary>
        /// Invoked when <see cref="Amplitude"/> property is changed.
        /// </summary>
        static void onAmplitudeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs pArgs)
        {
            PointPolar point = (PointPolar)sender;

            double newValue = (double)pArgs.NewValue;
            // Amplitude is stored in the base field m_X.
            if (point.m_X == newValue)
                return;

            point.m_X = newValue;
            point.SetProperty(0);
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public PointPolar()
            : this(0, 0, null)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner">Owner object</param>
        public PointPolar(IChartNode owner = null)
            : this(0, 0, owner)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="angle">Angle in degrees</param>
        /// <param name="amplitude">Amplitude</param>
        /// <param name="owner">Owner object</param>
        public PointPolar(double angle, double amplitude, IChartNode owner = null)
            : base(amplitude, MathRoutines.DegreesAsRadians(angle), owner)
        {
            // The base constructor stored the amplitude in m_X and the radians in m_Y. It ran
            // updatePropertyValues while m_dAngleUI was still 0. This setter records the degrees
            // and pushes them to Angle.
            m_dY = angle;
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            // After disposal, Angle reads NaN.
            m_dAngleUI = Double.NaN;
            base.Dispose(disposing);
        }

        #region Public methods

        /// <summary>
        /// Sets values of angle and amplitude in polar coordinate system.
        /// </summary>
        /// <param name="angleUi">Angle in degrees</param>
        /// <param name="amplitude">Amplitude</param>
        public override void SetValues(double angleUi, double amplitude)
        {
            // The parameter order is angle, then amplitude. This is the reverse of the base
            // constructor, where x is the amplitude and y is the angle.
            m_dAngleUI = angleUi;
            m_X = amplitude;
            m_Y = MathRoutines.DegreesAsRadians(angleUi);

            SyncDependencyProperties();

            // One notification covers angle and amplitude.
            OnPropertyChanged(this, this, 0, "");
        }
        #endregion

        public override string ToString()
        {
            // Angle comes first, then amplitude, both formatted with the current culture.
            return this.m_dAngleUI.ToString() + ", " + this.m_X.ToString();
        }

        public string ToString(string format)
        {
            return this.m_dAngleUI.ToString(format) + ", " + this.m_X.ToString(format);
        }


        internal double m_dX { get { return this.m_X; } set { this.m_X = value; } }
        /// <summary>
        /// Writing degrees also sets the radians and pushes Angle. The Angle callback finds the
        /// field already equal and raises no change.
        /// </summary>
        internal double m_dY { get { return this.m_dAngleUI; } set { this.m_dAngleUI = value; this.m_Y = MathRoutines.DegreesAsRadians(value); this.SetCurrentValue(AngleProperty, m_dAngleUI); } }

        /// <summary>
        /// This is the reverse path: radians in, degrees derived and pushed to Angle, also without
        /// raising a change.
        /// </summary>
        internal double m_RadianAngle { get { return this.m_Y; } set { this.m_Y = value; this.m_dAngleUI = MathRoutines.RadiansAsDegrees(value); this.SetCurrentValue(AngleProperty, m_dAngleUI); } }

        /// <summary>
        /// Updates dependency property values from the stored values.
        /// </summary>
        internal override void SyncDependencyProperties()
        {
            // Angle is taken from the degree field and Amplitude from m_X.
            SetCurrentValue(AngleProperty, m_dAngleUI);
            SetCurrentValue(AmplitudeProperty, m_X);
        }


        #region Freezable implementation

        /// <summary>
        /// Creates an instance.
        /// </summary>
        /// <returns>Freezable used</returns>
        protected override Freezable CreateInstanceCore()
        {
            // This must create a PointPolar so that Freezable copies keep the type.
            return new PointPolar();
        }
        #endregion
    }
}

using System;





using System.ComponentModel;

using System.ComponentModel.Design;

using System.ComponentModel.Design.Serialization;

using System.ComponentModel.Design.ObjectModel;


using System.Diagnostics;




using ElvaRo.WinForms.Definitions;

using ElvaRo.WinForms.Charting.TypeConverters;



namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// This type is used in LightningCharts property arrays.
    /// </summary>
    [TypeConverter(typeof(GeneralTypeConverter)), Description("Polar point.")]
    [Serializable()]
    public class PointPolar : PointRound, IPointPolar
    {
        /// <summary>
        /// These units shouldn't be sent towards developer's code!
        /// </summary>
        internal double m_dAngleUI;

        /// <summary>
        /// Create new point.
        /// </summary>
        public PointPolar() : this(0, 0, null) { }

        /// <summary>
        /// Create new point.
        /// </summary>
        /// <param name="owner"></param>
        public PointPolar(IChartNode owner = null) : this(0, 0, owner) { }
        
        /// <summary>
        /// Create new point.
        /// </summary>
        /// <param name="angle"></param>
        /// <param name="amplitude"></param>
        /// <param name="owner"></param>
        public PointPolar(double angle, double amplitude, IChartNode owner = null) : base(amplitude, MathRoutines.DegreesAsRadians(angle), owner)
        {
            // The base already receives the angle in radians; this assignment also fills the
            // degree field, which the base constructor does not set.
            AngleDegrees = angle;
        }

        protected override void Dispose(bool disposing)
        {
            // NaN after disposal makes any later read of the degree angle visibly invalid rather
            // than a stale number.
            m_dAngleUI = double.NaN;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Set angle and amplitude of the point.
        /// </summary>
        /// <param name="angleUi"></param>
        /// <param name="amplitude"></param>
        public override void SetValues(double angleUi, double amplitude)
        {
            // Goes through AngleDegrees so the degree and radian fields are both updated together.
            AngleDegrees = angleUi;
            // m_X holds the amplitude and m_Y the angle in radians, as the accessors below show.
            m_X = amplitude;
            SendEvent_Charting_DataChanged(this, this, 0, "");
        }

        /// <summary>
        /// Get values of point as string.
        /// </summary>
        public override string ToString()
        {
            // Unlike the other point types, this ToString reports both values, angle first.
            return AngleDegrees.ToString() + StringTable.GetString(41607) + AmplitudeValue.ToString();
        }

        public string ToString(string format)
        {
            // The same format string is applied to both the angle and the amplitude.
            return AngleDegrees.ToString(format) + StringTable.GetString(41878) + AmplitudeValue.ToString(format);
        }

        /// <summary>
        /// Amplitude.
        /// </summary>
        internal double AmplitudeValue
        {
            [DebuggerStepThrough]
            get { return m_X; }
            [DebuggerStepThrough]
            set { m_X = value; }
        }

        /// <summary>
        /// Angle in degrees.
        /// </summary>
        internal double AngleDegrees
        {
            [DebuggerStepThrough]
            get { return m_dAngleUI; }
            [DebuggerStepThrough]
            set
            {
                // The degree and radian fields must always be set together; writing m_Y alone
                // would leave the two angles disagreeing. No event is raised here, unlike Angle.
                m_dAngleUI = value;
                m_Y = MathRoutines.DegreesAsRadians(value);
            }
        }

        /// <summary>
        /// This one is physical value, in radians! 
        /// For internal use only!
        /// </summary>
        internal double AngleRadians
        {
            get { return m_Y; }
            set
            {
                // Inverse of AngleDegrees: the radian value is primary and the degree field is
                // derived from it.
                m_Y = value;
                m_dAngleUI = MathRoutines.RadiansAsDegrees(value);
            }
        }

        [Description("Angle value (degrees)."), DefaultValue(typeof(double), "0")]
        public double Angle
        {
            [DebuggerStepThrough]
            get { return m_dAngleUI; }
            [DebuggerStepThrough]
            set
            {
                // Public setter: same pair update as AngleDegrees, plus the data-changed
                // notification.
                m_dAngleUI = value;
                m_Y = MathRoutines.DegreesAsRadians(value);
                SendEvent_Charting_DataChanged(this, this, 0, "");
            }
        }        

        [Description("Amplitude value."), DefaultValue(typeof(double), "0")]
        public double Amplitude
        {
            [DebuggerStepThrough]
            get { return m_X; }
            [DebuggerStepThrough]
            set
            {
                // Amplitude has no derived field, so only m_X changes before notifying.
                m_X = value;
                SendEvent_Charting_DataChanged(this, this, 0, "");
            }
        }
    }
}

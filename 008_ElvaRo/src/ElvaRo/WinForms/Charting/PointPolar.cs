using System;
using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Polar point.
    /// </summary>
    [Serializable()]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [Description("Polar point.")]
    public class PointPolar : PointRound, IPointPolar
    {
        /// <summary>
        /// Angle in degrees as shown to the user; m_Y holds the same angle in radians, and every
        /// setter keeps the two in step.
        /// </summary>
        internal double m_dAngleUI;

        /// <summary>
        /// Amplitude value in user interface.
        /// </summary>
        internal double m_Amplitude { get { return m_X; } set { m_X = value; } }

        /// <summary>
        /// Angle value in user interface.
        /// </summary>
        internal double m_Angle
        {
            get { return m_dAngleUI; }
            set
            {
                m_dAngleUI = value;
                // Writing m_Angle must refresh the radian copy, otherwise m_Y and the degree value
                // would disagree.
                m_Y = MathRoutines.DegreesAsRadians(value);
            }
        }

        /// <summary>
        /// Angle value in radians.
        /// </summary>
        internal double m_Radian { get { return m_Y; } set { m_Y = value; m_dAngleUI = MathRoutines.RadiansAsDegrees(value); } }

        /// <summary>
        /// Angle value (degrees).
        /// </summary>
        [Description("Angle value (degrees).")]
        public double Angle
        {
            get { return m_dAngleUI; }
            set
            {
                m_dAngleUI = value;
                m_Y = MathRoutines.DegreesAsRadians(value);
                // Unlike the internal m_Angle setter, the public setter notifies the owner of the
                // change.
                ExecPropertyChanged(this, this, 0, null);
            }
        }

        /// <summary>
        /// Amplitude value.
        /// </summary>
        [Description("Amplitude value.")]
        public double Amplitude
        {
            get { return m_X; }
            set
            {
                m_X = value;
                ExecPropertyChanged(this, this, 0, null);
            }
        }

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
        public PointPolar(IChartNode owner = null)
            : this(0, 0, owner)
        {
        }
        /// <summary>
        /// Constructor.
        /// </summary>
        public PointPolar(double angle, double amplitude, IChartNode owner = null)
            : base(amplitude, MathRoutines.DegreesAsRadians(angle), owner)
        {
            // The base stored radians in m_Y; this also records the degree value, for example
            // angle 180 stores 180 in m_dAngleUI and pi in m_Y.
            m_Angle = angle;
        }

        /// <summary>
        /// Normal Dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Prevent Angle getter update for last time.
            m_dAngleUI = Double.NaN;

            // m_dAngleUI is NaN from here on, so Angle reads NaN after disposal while m_Y keeps
            // its radians.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets angle and amplitude.
        /// </summary>
        /// <param name="angleUi">Angle (degrees).</param>
        /// <param name="amplitude">Amplitude.</param>
        public override void SetValues(double angleUi, double amplitude)
        {
            // The first argument is in degrees, not X; the internal setters update both forms
            // without notifying, then one notification follows.
            m_Angle = angleUi;
            m_Amplitude = amplitude;
            ExecPropertyChanged(this, this, 0, null);
        }

        public override string ToString()
        {
            // Output is angle first, then amplitude, using the current culture's number format.
            return ((double)m_Angle).ToString() + "; " + ((double)m_Amplitude).ToString();
        }
        public string ToString(string format)
        {
            return ((double)m_Angle).ToString(format) + "; " + ((double)m_Amplitude).ToString(format);
        }
    }
}

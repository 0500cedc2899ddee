/*
 * Keeps a round-chart point as plain X and Y in the m_X and m_Y fields of PointRound, with no unit
 * conversion. The public X and Y setters and both SetValues overloads raise ExecPropertyChanged,
 * while SetValuesInternal copies values without notifying anyone. ToPF and InternalGetOrigo narrow
 * the point to a float PointFloat.
 */
using System;
using RD = ElvaRo.RenderingDefinitions;
using System.ComponentModel;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// UnitCircle coordinate point.
    /// </summary>
    [Serializable()]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [Description("UnitCircle coordinate point.")]
    public class PointUnitCircle : PointRound, IPointUnitCircle
    {
        /// <summary>
        /// A call with no arguments binds here rather than to the optional-owner overload, so the
        /// point has a null owner and 0, 0.
        /// </summary>
        public PointUnitCircle() : base()
        {
        }

        public PointUnitCircle(IChartNode owner = null) : this(0, 0, owner)
        {
        }

        public PointUnitCircle(double X, double Y, IChartNode owner = null) : base(X, Y, owner)
        {
        }

        /// <summary>
        /// Widens float coordinates to double. The point has no owner.
        /// </summary>
        internal PointUnitCircle(PointFloat coords) : this(coords.X, coords.Y)
        {
        }

        /// <summary>
        /// Normal Dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets X and Y.
        /// </summary>
        /// <param name="X">X value.</param>
        /// <param name="Y">Y value.</param>
        public override void SetValues(double X, double Y)
        {
            m_Y = Y;
            m_X = X;
            ExecPropertyChanged(this, this, 0u, null);
        }
        /// <summary>
        /// Sets X and Y.
        /// </summary>
        /// <param name="src">Source point.</param>
        public void SetValues(PointUnitCircle src)
        {
            m_Y = src.m_Y;
            m_X = src.m_X;
            ExecPropertyChanged(this, this, 0u, null);
        }
        /// <summary>
        /// Copies a point without raising ExecPropertyChanged, so listeners are not notified.
        /// </summary>
        internal void SetValuesInternal(PointUnitCircle src)
        {
            m_Y = src.m_Y;
            m_X = src.m_X;
        }

        // The round views' clip tests square it (unit circle = 1).
        internal RD.PointFloat ToPF()
        {
            // Narrowing to float drops precision. For example, 0.1 is stored as roughly
            // 0.100000001.
            return new RD.PointFloat((float)m_X, (float)m_Y);
        }

        public override string ToString()
        {
            // Writes "X; Y" using the current culture's number format, for example "0.5; -0.25".
            return ((double)m_X).ToString() + "; " + ((double)m_Y).ToString();
        }
        public string ToString(string format)
        {
            return ((double)m_X).ToString(format) + "; " + ((double)m_Y).ToString(format);
        }

        internal RD.PointFloat InternalGetOrigo()
        {
            // Gives the same result as ToPF, but reads the values through the public properties.
            return new RD.PointFloat((float)X, (float)Y);
        }

        /// <summary>
        /// Angle value (degrees).
        /// </summary>
        [Description("Angle value (degrees).")]
        public double Y
        {
            get { return m_Y; }
            set
            {
                m_Y = value;
                ExecPropertyChanged(this, this, 0u, null);
            }
        }

        /// <summary>
        /// Amplitude value.
        /// </summary>
        [Description("Amplitude value.")]
        public double X
        {
            get { return m_X; }
            set
            {
                m_X = value;
                ExecPropertyChanged(this, this, 0u, null);
            }
        }
    }

}

using System;
using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// XYZ point.
    /// </summary>
    [Serializable()]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [Description("XYZ point.")]
    public class PointDoubleXYZ : ChartNode
    {
        /// <summary>
        /// Plain coordinates, stored without checks.
        /// </summary>
        internal double m_dX;
        internal double m_dY;
        internal double m_dZ;

        /// <summary>
        /// X value
        /// </summary>
        [Description("X value")]
        public double X
        {
            // Setters each notify on their own; SetValues sends one notification for all three
            // values.
            set { m_dX = value; ExecPropertyChanged(this, this, 0, null); }
            get { return m_dX; }
        }

        /// <summary>
        /// Y value
        /// </summary>
        [Description("Y value")]
        public double Y
        {
            set { m_dY = value; ExecPropertyChanged(this, this, 0, null); }
            get { return m_dY; }
        }

        /// <summary>
        /// Z value
        /// </summary>
        [Description("Z value")]
        public double Z
        {
            set { m_dZ = value; ExecPropertyChanged(this, this, 0, null); }
            get { return m_dZ; }
        }

        /// <summary>
        /// Constructor for XYZ point.
        /// </summary>
        public PointDoubleXYZ(double x, double y, double z) : this(null, x, y, z)
        {
        }

        /// <summary>
        /// Constructor for XYZ point.
        /// </summary>
        public PointDoubleXYZ(IChartNode owner, double x, double y, double z) : base(owner)
        {
            this.m_dX = x;
            this.m_dY = y;
            this.m_dZ = z;
        }
        /// <summary>
        /// Constructor for XYZ point.
        /// </summary>
        public PointDoubleXYZ()
        {
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets point values.
        /// </summary>
        /// <param name="x">X value.</param>
        /// <param name="y">Y value.</param>
        /// <param name="z">Z value.</param>
        public void SetValues(double x, double y, double z)
        {
            // All three values are written before notifying, so the owner sees a consistent point.
            m_dX = x;
            m_dY = y;
            m_dZ = z;
            ExecPropertyChanged(this, this, 0, null);
        }

        public override string ToString()
        {
            // Empty string, so property grids show no summary.
            return "";
        }
    }
}

using System;
using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// XY point.
    /// </summary>
    [Serializable()]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [Description("XY point.")]
    public class PointDoubleXY : ChartNode
    {
        /// <summary>
        /// Coordinates are kept as plain doubles with no range checks.
        /// </summary>
        internal double m_dX;
        internal double m_dY;

        /// <summary>
        /// X value
        /// </summary>
        [Description("X value")]
        public double X
        {
            // Each setter notifies on its own, so changing X and Y one by one sends two
            // notifications; SetValues sends one.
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
        /// Constructor for XY point.
        /// </summary>
        public PointDoubleXY(IChartNode owner, double x, double y) : base(owner)
        {
            this.m_dX = x;
            this.m_dY = y;
        }

        /// <summary>
        /// Constructor for XY point.
        /// </summary>
        public PointDoubleXY(double x, double y)
        {
            this.m_dX = x;
            this.m_dY = y;
        }
        /// <summary>
        /// Constructor for XY point.
        /// </summary>
        public PointDoubleXY()
        {
            this.m_dX = 0;
            this.m_dY = 0;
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
        public void SetValues(double x, double y)
        {
            // Both values are written before the single notification.
            m_dX = x;
            m_dY = y;
            ExecPropertyChanged(this, this, 0, null);
        }

        public override string ToString()
        {
            // Empty string, so property grids show no summary.
            return "";
        }
    }
}

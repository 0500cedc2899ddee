using System;
using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// RGB point.
    /// </summary>
    [Serializable()]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [Description("RGB point.")]
    public class PointRGB : ChartNode
    {
        /// <summary>
        /// Channel values are stored unbounded; nothing here clamps them to a colour range.
        /// </summary>
        internal double m_dR;
        internal double m_dG;
        internal double m_dB;

        /// <summary>
        /// R value
        /// </summary>
        [Description("R value")]
        public double R
        {
            set { m_dR = value; ExecPropertyChanged(this, this, 0, null); }
            get { return m_dR; }
        }

        /// <summary>
        /// G value
        /// </summary>
        [Description("G value")]
        public double G
        {
            set { m_dG = value; ExecPropertyChanged(this, this, 0, null); }
            get { return m_dG; }
        }

        /// <summary>
        /// B value
        /// </summary>
        [Description("B value")]
        public double B
        {
            set { m_dB = value; ExecPropertyChanged(this, this, 0, null); }
            get { return m_dB; }
        }

        /// <summary>
        /// Constructor for RGB point.
        /// </summary>
        public PointRGB(IChartNode owner, double r, double g, double b)
            : base(owner)
        {
            // The constructors assign the fields directly, so building a point never notifies the
            // owner.
            this.m_dR = r;
            this.m_dG = g;
            this.m_dB = b;
        }

        /// <summary>
        /// Constructor for RGB point.
        /// </summary>
        public PointRGB(double r, double g, double b)
            : base(null)
        {
            this.m_dR = r;
            this.m_dG = g;
            this.m_dB = b;
        }

        /// <summary>
        /// Constructor for RGB point.
        /// </summary>
        public PointRGB()
        {
        }

        /// <summary>
        /// Adds nothing to the base disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets point values.
        /// </summary>
        /// <param name="r">R value.</param>
        /// <param name="g">G value.</param>
        /// <param name="b">B value.</param>
        public void SetValues(double r, double g, double b)
        {
            // All three channels are written before the single notification, so the owner never
            // sees a partly updated point.
            m_dR = r;
            m_dG = g;
            m_dB = b;
            ExecPropertyChanged(this, this, 0, null);
        }

        public override string ToString()
        {
            // Returns an empty string, so property grids show no summary text for the point.
            return "";
        }
    }
}

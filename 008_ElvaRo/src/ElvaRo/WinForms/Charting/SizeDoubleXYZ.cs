/*
 * Holds width, height and depth in double precision as a chart node. The constructors that take
 * values, SetValues and every setter raise negative inputs to 0. The owner-less value constructor
 * delegates to the owner constructor with a null owner. Only SetValues and the setters raise the
 * property-changed notification; the constructors stay silent.
 */
namespace ElvaRo.WinForms.Charting
{
    using System;
    using System.ComponentModel;

    /// <summary>
    /// 3D size.
    /// </summary>
    [Serializable()]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [Description("3D size.")]
    public class SizeDoubleXYZ : ChartNode
    {
        /// <summary>
        /// Assignments through this class clamp anything below 0 to 0, so these fields never become
        /// negative that way.
        /// </summary>
        internal double m_dWidth;
        internal double m_dHeight;
        internal double m_dDepth;

        #region Functions related to disposal.

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        #endregion

        public SizeDoubleXYZ(IChartNode owner, double width, double height, double depth)
          : base(owner)
        {

            // Each dimension is clamped independently, so (2, -1, 4) stores 2, 0 and 4.
            if (width < 0)
            {
                width = 0;
            }
            if (height < 0)
            {
                height = 0;
            }
            if (depth < 0)
            {
                depth = 0;
            }
            m_dWidth = width;
            m_dHeight = height;
            m_dDepth = depth;
        }

        /// <summary>
        /// Initializes a new instance of SizeDoubleXYZ.
        /// </summary>
        public SizeDoubleXYZ(double width, double height, double depth)
          : this(null, width, height, depth)
        {

        }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public SizeDoubleXYZ()
        {
            // All three dimensions start at 0, and no owner is passed to the base.
            m_dWidth = 0.0;
            m_dHeight = 0.0;
            m_dDepth = 0.0;
        }

        /// <summary>
        /// Set width, height and depth in one function call.
        /// </summary>
        /// <param name="width">Width.</param>
        /// <param name="height">Height.</param>
        /// <param name="depth">Depth.</param>
        public void SetValues(double width, double height, double depth)
        {
            // All three values are clamped and stored before a single notification, so listeners
            // see one combined change.
            if (width < 0)
            {
                width = 0;
            }
            m_dWidth = width;

            if (height < 0)
            {
                height = 0;
            }
            m_dHeight = height;

            if (depth < 0)
            {
                depth = 0;
            }
            m_dDepth = depth;

            ExecPropertyChanged(this, this, 0, "");
        }

        /// <summary>
        /// Convert to human readable string.
        /// </summary>
        /// <returns>Empty string.</returns>
        public override string ToString()
        {
            string ret = "";

            return ret;
        }

        #region Properties (PUBLIC)

        /// <summary>
        /// Width
        /// </summary>
        [Description("Width")]
        public double Width
        {
            get { return m_dWidth; }
            set
            {
                // Negative values become 0, so -0.5 stores 0. Zero itself is allowed.
                if (value < 0)
                {
                    value = 0;
                }
                m_dWidth = value;

                ExecPropertyChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Height
        /// </summary>
        [Description("Height")]
        public double Height
        {
            get { return m_dHeight; }
            set
            {
                // Clamped the same way as Width, and followed by its own notification.
                if (value < 0)
                {
                    value = 0;
                }
                m_dHeight = value;

                ExecPropertyChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Depth
        /// </summary>
        [Description("Depth")]
        public double Depth
        {
            get { return m_dDepth; }
            set
            {
                // Clamped the same way as Width, and followed by its own notification.
                if (value < 0)
                {
                    value = 0;
                }
                m_dDepth = value;

                ExecPropertyChanged(this, this, 0, "");
            }
        }
        #endregion
    }
}

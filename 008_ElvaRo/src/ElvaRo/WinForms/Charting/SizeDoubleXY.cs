/*
 * Holds a width and height in double precision as a chart node. The constructors that take values,
 * SetValues and both setters raise negative inputs to 0. Only SetValues and the setters raise the
 * property-changed notification; the constructors do not.
 */
namespace ElvaRo.WinForms.Charting
{
    using System;
    using System.ComponentModel;

    /// <summary>
    /// 2D size.
    /// </summary>
    [Serializable()]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [Description("2D size.")]
    public class SizeDoubleXY : ChartNode
    {
        /// <summary>
        /// Assignments through this class clamp anything below 0 to 0, so these fields never become
        /// negative that way.
        /// </summary>
        internal double m_dWidth;
        internal double m_dHeight;

        #region Functions related to disposal.

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        #endregion

        /// <summary>
        /// Each negative value becomes 0 on its own, so (-3, 5) stores 0 by 5.
        /// </summary>
        public SizeDoubleXY(IChartNode owner, double width, double height)
          : base(owner)
        {
            if (width < 0)
            {
                width = 0;
            }
            if (height < 0)
            {
                height = 0;
            }
            m_dWidth = width;
            m_dHeight = height;
        }

        /// <summary>
        /// Initializes a new instance of SizeDoubleXY.
        /// </summary>
        public SizeDoubleXY(double width, double height)
        {
            // Same clamping as the owner constructor, but the implicit base constructor runs with
            // no owner.
            if (width < 0)
            {
                width = 0;
            }
            if (height < 0)
            {
                height = 0;
            }
            m_dWidth = width;
            m_dHeight = height;
        }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public SizeDoubleXY()
        {
            m_dWidth = 0.0;
            m_dHeight = 0.0;
        }

        /// <summary>
        /// Set width and height in one function call.
        /// </summary>
        /// <param name="width">Width.</param>
        /// <param name="height">Height.</param>
        public void SetValues(double width, double height)
        {
            // Both values are clamped and stored before one notification, so listeners see the
            // pair change together rather than as two separate updates.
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
                // Negative values become 0, so -1 stores 0. Zero itself is allowed.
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
        #endregion
    }
}

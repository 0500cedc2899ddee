/*
 * Holds a width and height as floats in a chart node. The owner-less value constructor, SetValues
 * and both setters raise negative values to 0. Only SetValues and the setters announce a change
 * through the property-changed notification.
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
    public class SizeFloatXY : ChartNode
    {
        internal float m_fWidth;
        internal float m_fHeight;

        #region Functions related to disposal.

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        #endregion

        /// <summary>
        /// Stores width and height as given, and the base call attaches the node to the owner.
        /// </summary>
        public SizeFloatXY(IChartNode owner, float width, float height)
          : base(owner)
        {
            m_fWidth = width;
            m_fHeight = height;
        }

        /// <summary>
        /// Initializes a new instance of SizeFloatXY.
        /// </summary>
        public SizeFloatXY(float width, float height)
        {
            // Negative values become 0, so (-1.5, 4) stores 0 by 4.
            if (width < 0)
            {
                width = 0;
            }
            if (height < 0)
            {
                height = 0;
            }
            m_fWidth = width;
            m_fHeight = height;
        }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public SizeFloatXY()
        {
            m_fWidth = 0;
            m_fHeight = 0;
        }

        /// <summary>
        /// Set width and height in one function call.
        /// </summary>
        /// <param name="width">Width.</param>
        /// <param name="height">Height.</param>
        public void SetValues(float width, float height)
        {
            // Both values are clamped before either is stored, and then one notification covers
            // the pair.
            if (width < 0)
            {
                width = 0;
            }
            if (height < 0)
            {
                height = 0;
            }
            m_fWidth = width;
            m_fHeight = height;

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
        public float Width
        {
            get { return m_fWidth; }
            set
            {
                // Negative values become 0; zero is allowed.
                if (value < 0)
                {
                    value = 0;
                }
                m_fWidth = value;

                ExecPropertyChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Height
        /// </summary>
        [Description("Height")]
        public float Height
        {
            get { return m_fHeight; }
            set
            {
                // Clamped the same way as Width, and followed by its own notification.
                if (value < 0)
                {
                    value = 0;
                }
                m_fHeight = value;

                ExecPropertyChanged(this, this, 0, "");
            }
        }
        #endregion
    }
}

/*
 * Holds width, height and depth as floats in a chart node. The owner-less value constructor,
 * SetValues and every setter raise negative values to 0. Only SetValues and the setters raise the
 * property-changed notification; the constructors assign silently.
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
    public class SizeFloatXYZ : ChartNode
    {

        internal float m_fWidth;

        internal float m_fHeight;

        internal float m_fDepth;

        #region Functions related to disposal.

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        #endregion

        /// <summary>
        /// Stores all three values as given, under the owner passed to the base.
        /// </summary>
        public SizeFloatXYZ(IChartNode owner, float width, float height, float depth)
          : base(owner)
        {
            m_fWidth = width;
            m_fHeight = height;
            m_fDepth = depth;
        }

        /// <summary>
        /// Initializes a new instance of SizeFloatXYZ.
        /// </summary>
        public SizeFloatXYZ(float width, float height, float depth)
        {
            // Each dimension is clamped independently, so (3, -2, -1) stores 3, 0 and 0.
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
            m_fWidth = width;
            m_fHeight = height;
            m_fDepth = depth;
        }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public SizeFloatXYZ()
        {
            // All three dimensions start at 0, and no owner is passed to the base.
            m_fWidth = 0;
            m_fHeight = 0;
            m_fDepth = 0;
        }

        /// <summary>
        /// Set width, height and depth in one function call.
        /// </summary>
        /// <param name="width">Width.</param>
        /// <param name="height">Height.</param>
        /// <param name="depth">Depth.</param>
        public void SetValues(float width, float height, float depth)
        {
            // All three values are clamped before any is stored, and then a single notification
            // covers the whole change.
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
            m_fWidth = width;
            m_fHeight = height;
            m_fDepth = depth;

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

        /// <summary>
        /// Depth
        /// </summary>
        [Description("Depth")]
        public float Depth
        {
            get { return m_fDepth; }
            set
            {
                // Clamped the same way as Width, and followed by its own notification.
                if (value < 0)
                {
                    value = 0;
                }
                m_fDepth = value;

                ExecPropertyChanged(this, this, 0, "");
            }
        }
        #endregion
    }
}

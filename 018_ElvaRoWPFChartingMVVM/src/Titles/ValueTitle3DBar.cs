using System;
using System.ComponentModel;
using ElvaRo.WPF.ChartingMVVM.TypeConverters;

namespace ElvaRo.WPF.ChartingMVVM.Titles
{
    /// <summary>
    /// Value titles for a Bar3D chart.
    /// </summary>
    [Serializable]
    [Description("3DBar value title.")]
    [TypeConverter(typeof(GeneralTypeConverter))]
    public class ValueTitle3DBar : SeriesTitle3DBase
    {
        /// <summary>
        /// Offset, as world values.
        /// </summary>
        internal PointDoubleXYZ m_worldOffset;
        /// <summary>
        /// Gets and sets value title text.
        /// </summary>
        [Browsable(false)]
        [Description("Title text. Not applicable with value title!")]
        public new string Text
        {
            // Read-only here; new only hides the base Text, so the base setter is still reachable
            // through a TitleBase reference.
            get { return m_strTitleText; }
            // Set-property not applicable for value titles.
        }

        /// <summary>
        /// Constructor with no owner information provided.
        /// <para>Object does not workwithout owner.</para>
        /// </summary>
        public ValueTitle3DBar() : this(null) { }

        /// <summary>
        /// Constructor with owner information.
        /// </summary>
        public ValueTitle3DBar(IChartNode owner) : this(owner, FontUsage.BarSeries3DLabels) { }

        /// <summary>
        /// Constructor with owner and component font information.
        /// </summary>
        internal ValueTitle3DBar(IChartNode owner, FontUsage fontUsage) : base(owner, fontUsage)
        {
            // Runs after the base constructor, so m_worldOffset exists when construction ends.
            m_construct();
        }

        /// <summary>
        /// Constructor helper.
        /// </summary>
        private void m_construct()
        {
            m_ioCreateOffset();
        }
        #region IDisposable
        /// <summary>
        /// The offset is disposed only on an explicit Dispose; the reference is cleared on both
        /// paths.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Disposing unmanaged resources
            if (disposing)
            {
                // Managed
                if (m_worldOffset != null)
                {
                    m_worldOffset.Dispose();
                }
            }
            // Unmanaged or common - always disposed
            m_worldOffset = null;
            base.Dispose(disposing);
        }
        #endregion
        /// <summary>
        /// Creates offset object.
        /// </summary>
        private void m_ioCreateOffset()
        {
            if (m_worldOffset != null)
            {
                m_worldOffset.Dispose();
            }
            // Starts as a zero offset (0, 0, 0) owned by this title.
            m_worldOffset = new PointDoubleXYZ(this, 0, 0, 0);
        }
        /// <summary>
        /// Setter for member. Manages disposition if required.
        /// </summary>
        private void m_ioSetWorldOffset(PointDoubleXYZ newOffset)
        {
            // Re-assigning the current offset keeps it from being disposed; null is replaced by a
            // new zero offset, so WorldOffset does not return null after a set.
            if (m_worldOffset != null && m_worldOffset != newOffset)
            {
                m_worldOffset.Dispose();
            }
            m_worldOffset = newOffset;
            if (m_worldOffset != null)
            {
                m_worldOffset.SetSubNodeOwners(this);
            }
            else
            {
                m_ioCreateOffset();
            }
        }

        /// <summary>
        /// Gets and sets offset, as world units.
        /// <para>To make title move, add to its (x,y,z) vector the following: (offsetX, offsetY, barHeight + offsetZ)</para>
        /// </summary>
        [Description("Offset as world values.")]
        public PointDoubleXYZ WorldOffset
        {
            get { return m_worldOffset; }
            set { m_ioSetWorldOffset(value); InvalidateChart(0); }
        }
    }
}

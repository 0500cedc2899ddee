/*
 * Bordered, filled title for a polar sector, placed radially by a percentage (default 50) and
 * shifted by an owned offset point. Both public constructors chain to the internal one, which
 * passes a resource argument to the base and then creates a (0,0) offset. The Offset setter goes
 * through InternalSetOffset, which disposes a replaced point, re-parents the new one or
 * substitutes a fresh (0,0) point for null, before ExecPropertyChanged is raised. Re-parenting the
 * title also re-parents its offset.
 */
using System;
using System.ComponentModel;

using ElvaRo.WinForms.Charting.TypeConverters;
using ElvaRo.WinForms.Charting.SeriesPolar;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting.Titles
{
    /// <summary>
    /// Polar sector title class.
    /// </summary>
    [Description("Polar sector title.")]
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    public class PolarSectorTitle : BorderedFilledTitle
    {
        #region Constructors
        public PolarSectorTitle() : this(null) { }
        public PolarSectorTitle(IChartNode owner) : this(owner, global::gtaxp.mytnx) { }
        internal PolarSectorTitle(IChartNode owner, global::gtaxp res) : base(owner, res)
        {
            PolarSectorTitleInit();
        }
        private void PolarSectorTitleInit() { DefaultOffset(); }
        #endregion
        #region Default variables members
        internal int m_iRadialOffsetPercentage = 50;
        internal PointIntXY m_pointOffset;
        #endregion
        #region Property methods
        protected override void Dispose(bool disposing)
        {
            // The offset is disposed only on the disposing path, but the field is cleared either
            // way before the base cleanup.
            if (disposing && m_pointOffset != null)
                m_pointOffset.Dispose();
            m_pointOffset = null;

            base.Dispose(disposing); 
        }
        private void DefaultOffset()
        {
            // Disposes any current point first, so calling this when an offset already exists does
            // not leave the old one undisposed.
            if (m_pointOffset != null) m_pointOffset.Dispose();
            m_pointOffset = new PointIntXY(this, 0, 0);
        }
        private void InternalSetOffset(PointIntXY v)
        {
            // Disposal is skipped when the same instance is assigned again, which would otherwise
            // dispose the point being kept.
            if (m_pointOffset != null && m_pointOffset != v) m_pointOffset.Dispose();
            m_pointOffset = v;
            // Null falls back to a new (0,0) point, so the offset stays non-null after any
            // assignment.
            if (m_pointOffset != null)
                m_pointOffset.ChangeParentChartNode(this);
            else
                DefaultOffset();
        }
        internal override bool ChangeParentChartNode(IChartNodeInt owner)
        {
            // The result is true if either the base or the offset re-parenting returned true.
            bool b = base.ChangeParentChartNode(owner);
            if (m_pointOffset != null)
                b |= m_pointOffset.ChangeParentChartNode(this);

            return b;
        }
        #endregion
        #region property methods
        /// <summary>
        /// Offset.
        /// </summary>
        [Description("Offset.")]
        public PointIntXY Offset
        {
            get { return m_pointOffset; }
            set { InternalSetOffset(value); ExecPropertyChanged(this, this, 0u, ""); }
        }
        /// <summary>
        /// Radial offset of title as percentage. 0 = axis begin, 100 = axis end.
        /// </summary>
        [Description("Radial offset of title as percentage. 0 = axis begin, 100 = axis end.")]
        [DefaultValue(50)]
        public int RadialOffsetPercentage
        {
            get { return m_iRadialOffsetPercentage; }
            // No range check is made: values outside 0 to 100 are stored as given and still raise
            // the notification.
            set { m_iRadialOffsetPercentage = value; ExecPropertyChanged(this, this, 0u, ""); }
        }
        #endregion
    }
}

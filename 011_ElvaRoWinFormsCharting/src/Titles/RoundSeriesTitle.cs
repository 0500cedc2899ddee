/*
 * Title for a round series: a bordered, filled title that adds only an owned offset point.
 * Construction passes the round-series resource to the base and then creates a (0,0) offset.
 * InternalSetOffset and OnLinked pass this title on to the offset through OnLinked, and Dispose
 * releases the offset before base cleanup. The Offset setter assigns the value directly, links a
 * non-null point to this title or substitutes a fresh (0,0) point for null, then raises Change.
 */
using System;
using System.ComponentModel;

using ElvaRo.WinForms.Charting.TypeConverters;
using ElvaRo.WinForms.Charting.SeriesPolar;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting.Titles
{
    /// <summary>
    /// Round series title, used in PolarSeriesXY series.
    /// </summary>
    [Description("Round series title.")]
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    public class RoundSeriesTitle : BorderedFilledTitle
    {
        #region Constructors
        public RoundSeriesTitle() : this(null) { }
        /// <summary>
        /// The public constructors chain down to the internal one with the round-series resource,
        /// so all paths create the default offset.
        /// </summary>
        public RoundSeriesTitle(IChartNode owner) : this(owner, ResourcesRD.RoundSeriesTitle) { }
        internal RoundSeriesTitle(IChartNode owner, ResourcesRD res) : base(owner, res)
        {
            RoundSeriesTitleInit(); 
        }
        private void RoundSeriesTitleInit() { DefaultOffset(); }
        #endregion
        #region Default variables members
        internal PointIntXY m_pointOffset;
        #endregion
        #region Property methods
        protected override void Dispose(bool disposing)
        {
            // The offset is disposed only on the disposing path, while the field is cleared in
            // both paths.
            if (disposing && m_pointOffset != null)
                m_pointOffset.Dispose();
            m_pointOffset = null;

            base.Dispose(disposing); 
        }
        private void DefaultOffset()
        {
            // Disposes any current point before creating the new (0,0) one parented to this title.
            if (m_pointOffset != null) m_pointOffset.Dispose();
            m_pointOffset = new PointIntXY(this, 0, 0);
        }
        private void InternalSetOffset(PointIntXY v)
        {
            // Disposal is skipped when the same instance is assigned again.
            if (m_pointOffset != null && m_pointOffset != v) m_pointOffset.Dispose();
            m_pointOffset = v;
            if (m_pointOffset != null)
                m_pointOffset.OnLinked(this);
            else
                DefaultOffset();
        }
        internal override bool OnLinked(IChartNodeInt owner)
        {
            // The result is true if either the base or the offset linking returned true.
            bool b = base.OnLinked(owner);
            if (m_pointOffset != null)
                b |= m_pointOffset.OnLinked(this);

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
            set { m_pointOffset = value;
            // Null is replaced with a new (0,0) point, so the getter stays non-null after any
            // assignment.
            if (m_pointOffset != null)
                m_pointOffset.OnLinked(this);
            else
                DefaultOffset();
            Change(this, this, 0u, ""); }
        }
        #endregion
    }
}

/*
 * Holds the text style for titles drawn on overlay elements: white text at zero angle, centred
 * both ways, 2 from the edge, clipped on edges, with a drop shadow and an owned (0,0) offset
 * point. Each property setter stores its value and then raises ExecPropertyChanged on this node,
 * so listeners are told after the field has changed. The offset point is a child node: replacing
 * it disposes the old one, null is swapped for a fresh (0,0) point, and re-parenting the style
 * re-parents the offset too.
 */
using System;
using System.ComponentModel;
using System.Drawing;

using ElvaRo.WinForms.Charting.TypeConverters;
using ElvaRo.WinForms.Charting;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting.Titles
{
    /// <summary>
    /// Overlay elements title class.
    /// Used in axes overlay constant lines, bands, marker, bars and markers.
    /// </summary>
    [Serializable]
    [Description("Overlay elements title style.")]
    [TypeConverter(typeof(GeneralTypeConverter))]
    public class OverlayElementTextStyle : TitleBase
    {
        #region Constructors
        /// <summary>
        /// Chains to the owner constructor with a null owner, so a parameterless instance gets the
        /// same defaults as an owned one.
        /// </summary>
        public OverlayElementTextStyle() : this(null) { }
        public OverlayElementTextStyle(IChartNode owner) : base(owner)
        {
            // Runs after the base constructor, so the colour and angle set here replace whatever
            // the base set.
            OverlayElementTitleStyleInit();
        }
        private void OverlayElementTitleStyleInit()
        {
            m_color = ColorRD.White;
            // default Font already done in base class
            m_dAngle = 0d;

            // Creates the initial offset; from here until Dispose the offset field is kept
            // non-null.
            OverlayDefaultOffset();
        }
        #endregion
        #region Default variables members

        internal AlignmentVertical m_enumVertAlign = AlignmentVertical.Center;
        internal AlignmentHorizontal m_enumHorizAlign = AlignmentHorizontal.Center;
        internal int m_iDistance = 2;
        internal bool m_bCutOnEdges = true;
        /// <summary>
        /// Owned child node for the text shift; the constructor and the Offset setter keep it
        /// non-null, and only Dispose clears it.
        /// </summary>
        internal PointIntXY m_offset;

        #endregion
        #region property routines
        /// <summary>
        /// Children are disposed only on the disposing path, but all three references are cleared
        /// in both paths before the base cleanup runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_offset != null) m_offset.Dispose();
                if (m_fontRef != null) m_fontRef.Dispose();
            }
            m_offset = null;
            m_fontRef = null;
            m_font = null;

            base.Dispose(disposing);
        }
        protected override void CreateFont()
        {
            // The previous font reference is disposed before a new one replaces it, so repeated
            // calls do not leave an old reference undisposed.
            if (m_fontRef != null) m_fontRef.Dispose();
            m_font = global::gtaxq.uwaha(global::gtaxp.mytnx);
            // The font reference is built from m_font with this node passed in, so it has to
            // follow the assignment above.
            m_fontRef = ChartExtensions.ToFont(m_font, this);
        }
        protected override void CreateShadow()
        {
            // The base shadow is built first; only its style is then switched to a drop shadow.
            base.CreateShadow();
            m_shadow.m_style = TextShadowStyle.DropShadow;
  

        }
        private void OverlayDefaultOffset()
        {
            // Disposes any existing offset before replacing it with a new (0,0) point parented to
            // this style.
            if (m_offset != null) m_offset.Dispose();
            m_offset = new PointIntXY(this, 0, 0);
        }
        /// <summary>
        /// Vertical alignment.
        /// </summary>
        [Description("Vertical alignment.")]
        [DefaultValue(AlignmentVertical.Center)]
        public AlignmentVertical VerticalAlign
        {
            get { return m_enumVertAlign; }
            // The notification is raised even when the new value equals the old one.
            set { m_enumVertAlign = value; ExecPropertyChanged(this, this, 0u, ""); }
        }
        /// <summary>
        /// Horizontal alignment.
        /// </summary>
        [Description("Horizontal alignment.")]
        [DefaultValue(AlignmentHorizontal.Center)]
        public AlignmentHorizontal HorizAlign
        {
            get { return m_enumHorizAlign; }
            set { m_enumHorizAlign = value; ExecPropertyChanged(this, this, 0u, ""); }
        }
        /// <summary>
        /// Text shift from it's align origin.
        /// </summary>
        [Description("Text shift from it's align origin.")]
        public PointIntXY Offset
        {
            get { return m_offset; }
            set 
            { 
                // The old point is disposed only when it is a different instance, so assigning the
                // current offset again keeps it alive.
                if (m_offset != null && m_offset != value) m_offset.Dispose();
                m_offset = value;
                // A non-null point is re-parented to this style; for example, Offset = null
                // disposes the old point and installs a new (0,0) one, so the getter does not
                // return null.
                if (m_offset != null)
                    m_offset.ChangeParentChartNode(this);
                else
                    OverlayDefaultOffset();
                ExecPropertyChanged(this, this, 0u, ""); 
            }
        }
        /// <summary>
        /// Text distance from element edge, if aligned to edge.
        /// </summary>
        [Description("Text distance from element edge, if aligned to edge.")]
        [DefaultValue(2)]
        public int Distance
        {
            get { return m_iDistance; }
            set { m_iDistance = value; ExecPropertyChanged(this, this, 0u, ""); }
        }

        [Description("Is the text clipped on element edges.")]
        [DefaultValue(true)]
        public bool CutOnEdges
        {
            get { return m_bCutOnEdges; }
            set { m_bCutOnEdges = value; ExecPropertyChanged(this, this, 0u, ""); }
        }
        #endregion

        #region OverrideMethods
        /// <summary>
        /// Re-parents the base first, then the offset under this style; the result is true if
        /// either call returned true.
        /// </summary>
        internal override bool ChangeParentChartNode(IChartNodeInt owner)
        {
            bool b = base.ChangeParentChartNode(owner);
            if (m_offset != null) b |= m_offset.ChangeParentChartNode(this);

            return b;
        }
        #endregion
    }
}

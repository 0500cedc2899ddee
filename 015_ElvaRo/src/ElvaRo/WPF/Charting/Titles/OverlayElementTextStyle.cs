// OverlayElementTextStyle: the text style of OverlayLabel.m_textStyle.
using System;
using System.ComponentModel;
using System.Windows;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.TypeConverters;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.Charting.Titles
{
    /// <summary>
    /// Overlay elements text style base.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Overlay elements title style.")]
    public class OverlayElementTextStyle : TitleBase
    {
        //---------------------------------- VARIABLES

        #region --- [public MEMBER VARIABLES] ---

        public OverlayElementTextStyle() : this(null) { }
        /// <summary>
        /// Sets amvlw to white and the angle to 0, and gives the style its own (0,0) offset.
        /// </summary>
        public OverlayElementTextStyle(IChartNode owner) : base(owner)
        {
            InitializeClass();
        }
        private void InitializeClass()
        {
            // Basics
            m_color = ColorRD.White;
            m_dAngle = 0;
            CreateOfList();
        }
        
        #endregion --- [public MEMBER VARIABLES] ---

        #region --- [internal MEMBER VARIABLES] ---
        /// <summary>
        /// These initial values must match the DefaultValue attributes on the matching properties.
        /// Designers and serializers read those attributes to decide whether a value differs from
        /// the default; the attributes do not set anything.
        /// </summary>
        internal AlignmentVertical m_enumVertAlign = AlignmentVertical.Center;
        internal AlignmentHorizontal m_enumHorizAlign = AlignmentHorizontal.Center;
        internal PointIntXY m_offset;
        internal int m_iDistance = 2;
        internal bool m_bCutOnEdges = true;
        #endregion --- [internal MEMBER VARIABLES] ---

        #region --- [MISC. FUNCTIONS] ---
        /// <summary>
        /// Disposes any previous offset before creating the new one, so this style owns one offset
        /// at a time.
        /// </summary>
        private void CreateOfList()
        {
            if(m_offset != null)
                m_offset.Dispose();
            m_offset = new PointIntXY(this, 0,0);
        }
        #endregion --- [MISC. FUNCTIONS] ---

        #region --- [Dispose] ---
        /// <summary>
        /// The offset and font are disposed only when disposing is true. The references are cleared
        /// in both cases.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if(disposing)
            {
                if(m_offset != null)
                    m_offset.Dispose();
                if(m_fontRef != null)
                    m_fontRef.Dispose();
            }
            m_offset = null;
            m_fontRef = null;
            m_font = null;
            base.Dispose(disposing);
        }
        #endregion --- [Dispose] ---

        #region --- [CreateFont] ---
        /// <summary>
        /// The previous font reference is disposed before it is replaced, so calling this again
        /// does not leave the earlier instance undisposed.
        /// </summary>
        protected override void CreateFont()
        {
            if(m_fontRef != null)
                m_fontRef.Dispose();
            m_font = DefaultFonts.Create(FontUsage.Default); // FontUsage has no OverlayElementTitle; DefaultFonts gives it the default font
            m_fontRef = ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatFont(m_font, this);
        }
        #endregion --- [CreateFont] ---
        
        #region --- [CreateShadow] ---
        protected override void CreateShadow()
        {
            // The drop-shadow style is set after the base call so that it applies to whatever
            // shadow the base call leaves in m_shadow.
            base.CreateShadow();
            m_shadow.m_style = TextShadowStyle.DropShadow;
        }
        #endregion --- [CreateShadow] ---

        #region --- [Public PROPERTIES] ---
        /// <summary>
        /// Vertical alignment of text.
        /// </summary>
        [Description("Vertical alignment.")]
        [DefaultValue(AlignmentVertical.Center)]
        public AlignmentVertical VerticalAlign
        {
            get
            {
                return m_enumVertAlign;
            }
            set
            {
                m_enumVertAlign = value;
                // There is no equality check here, so assigning the current value still calls
                // angla.
                OnPropertyChanged(this, this, 0U, "");
            }
        }
        /// <summary>
        /// Horizontal alignment of text.
        /// </summary>
        [Description("Horizontal alignment.")]
        [DefaultValue(AlignmentHorizontal.Center)]
        public AlignmentHorizontal HorizAlign
        {
            get
            {
                return m_enumHorizAlign;
            }
            set
            {
                m_enumHorizAlign = value;
                OnPropertyChanged(this, this, 0U, "");
            }
        }

        /// <summary>
        /// Offset of text from its align origin.
        /// </summary>
        [Description("Text shift from it's align origin.")]
        public PointIntXY Offset
        {
            get
            {
                return m_offset;
            }
            set
            {
                // The style owns its offset. The previous one is disposed unless the same instance
                // is assigned again, which would otherwise dispose the value just stored.
                if(m_offset != null && m_offset != value)
                    m_offset.Dispose();
                m_offset = value;
                // Null is never kept: a fresh (0,0) offset takes its place, so Offset does not
                // read back as null after a set.
                if(m_offset != null)
                    m_offset.SetNewParent(this);
                else
                    CreateOfList();
                OnPropertyChanged(this, this, 0U, "");
            }
        }

        /// <summary>
        /// Distance of text from edge of element it's aligned to.
        /// i.e. if aligned to left, distance from left edge.
        /// </summary>
        [Description("Text distance from element edge, if aligned to edge.")]
        [DefaultValue(2)]
        public int Distance
        {
            get
            {
                return m_iDistance;
            }
            set
            {
                m_iDistance = value;
                OnPropertyChanged(this, this, 0U, "");
            }
        }

        /// <summary>
        /// Is the text clipped on series values area's edges.
        /// </summary>
        [Description("Is the text clipped on element edges.")]
        [DefaultValue(true)]
        public bool CutOnEdges
        {
            get
            {
                return m_bCutOnEdges;
            }
            set
            {
                m_bCutOnEdges = value;
                OnPropertyChanged(this, this, 0U, "");
            }
        }
        
                
        #endregion --- [Public PROPERTIES] ---

        #region --- [XML Load/Save] ---

        internal override bool SetNewParent(IChartNodeInt owner)
        {
            // Results are OR-ed, so a change reported by the base or by the offset makes the whole
            // call report a layout change.
            bool chartLayoutChanged = base.SetNewParent(owner);

            if (m_offset != null)
                chartLayoutChanged |= m_offset.SetNewParent(this);

            return chartLayoutChanged;
        }
        #endregion --- [XML Load/Save] ---

    }
}

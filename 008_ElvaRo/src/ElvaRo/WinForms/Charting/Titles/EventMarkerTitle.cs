/*
 * Defines the text shown beside an event marker, with horizontal and vertical alignment and a
 * distance from the marker symbol. The two short public constructors use the mytmt font preset,
 * and the internal one then rebuilds the font object and re-stores the color. Shadows start
 * switched off through CreateShadow. The full constructor builds the base with its default preset,
 * then overwrites text, alignment, font, angle, shadow, distance and color from its arguments.
 */
namespace ElvaRo.WinForms.Charting.Titles
{
    using ElvaRo.RenderingDefinitions;
    using System;
    using System.ComponentModel;
    using System.Drawing;

    [Serializable, Description("Event marker title. Shows text near an event marker."), TypeConverter(typeof(ExpandableObjectConverter))]
    public class EventMarkerTitle : BorderedFilledTitle
    {
        internal AlignmentVertical m_enumVertAlign = AlignmentVertical.Bottom;
        internal AlignmentHorizontal m_enumHorizAlign = AlignmentHorizontal.Center;
        internal int m_iDistance = 2;
        public EventMarkerTitle() : this(null, global::gtaxp.mytmt)
        {
        }

        public EventMarkerTitle(IChartNode owner) : this(owner, global::gtaxp.mytmt)
        {
        }

        internal EventMarkerTitle(IChartNode owner, global::gtaxp fontPreset) : base(owner, fontPreset)
        {
            // m_fontRef is rebuilt from m_font after the base constructor, disposing the previous
            // one first.
            if (m_fontRef != null) m_fontRef.Dispose();
            m_fontRef = ChartExtensions.ToFont(m_font, this);
            // The current m_color is passed through ToColorRD and AssignColor, so m_color and
            // m_colorUI are set together from the same value.
            ChartTools.AssignColor(ref m_color, ChartExtensions.ToColorRD(m_color), ref m_colorUI);
        }

        protected override void CreateShadow()
        {
            base.CreateShadow();
            // The base shadow is kept but switched off, so a title built by the short constructors
            // draws without a shadow unless the style is changed.
            this.m_shadow.m_style = TextShadowStyle.Off;
        }

        /// <summary>
        /// base(owner) means the base font preset is mytnx, which the font argument then replaces.
        /// </summary>
        public EventMarkerTitle(IChartNode owner, string text, AlignmentHorizontal horizAlign, AlignmentVertical vertAlign, Font font, Color color, double angle, int distance, TextShadow shadow) : base(owner)
        {
            this.m_strTitleText = text;
            this.m_enumVertAlign = vertAlign;
            this.m_enumHorizAlign = horizAlign;
            // m_font must be set before ToFont is called, because ToFont builds the font object
            // from it.
            this.m_font = ChartExtensions.ToFontInfo(font);
            if (this.m_fontRef != null) this.m_fontRef.Dispose();
            this.m_fontRef = ChartExtensions.ToFont(this.m_font, this);
            this.m_dAngle = angle;
            // The old shadow is disposed unless it is the same object. The given shadow is stored
            // as passed, including null.
            if ((this.m_shadow != null) && !ReferenceEquals(this.m_shadow, shadow))
            {
                this.m_shadow.Dispose();
            }
            this.m_shadow = shadow;
            // distance is stored without a range check, as in the Distance setter.
            this.m_iDistance = distance;
            ChartTools.AssignColor(ref this.m_color, ChartExtensions.ColorToRD(color), ref this.m_colorUI);
        }

        [Description("Vertical alignment.")]
        public AlignmentVertical VerticalAlign
        {
            get
            {
                return this.m_enumVertAlign;
            }

            set
            {
                this.m_enumVertAlign = value;
                ExecPropertyChanged(this, this, 0, "");
            }
        }

        [Description("Horizontal alignment.")]
        public AlignmentHorizontal HorizontalAlign
        {
            get
            {
                return this.m_enumHorizAlign;
            }

            set
            {
                this.m_enumHorizAlign = value;
                ExecPropertyChanged(this, this, 0, "");
            }
        }

        [Description("Text distance from symbol.")]
        public int Distance
        {
            get
            {
                return this.m_iDistance;
            }

            set
            {
                // The value is stored without a range check, so negative distances are accepted.
                this.m_iDistance = value;
                ExecPropertyChanged(this, this, 0, "");
            }
        }
    }
}

/*
 * Defines the chart's main title: a bordered, filled title placed by a ChartTitleAlignment value
 * with an owned PointIntXY shift from that placement. Construction runs the base setup, then sets
 * the default title color, a 0-degree angle and a (0, 0) offset. CreateFont and CreateShadow
 * override the base with the mytmm font preset and a one-pixel drop shadow in the default title
 * shadow color. guufi and guufj classify the alignment as top or bottom. The offset is disposed
 * when replaced or disposed, and re-attached on parent change.
 */
namespace ElvaRo.WinForms.Charting.Titles
{
    using ElvaRo.RenderingDefinitions;
    using System;
    using System.ComponentModel;

    [Serializable, Description("Chart title. Shows title text for the chart."), TypeConverter(typeof(ExpandableObjectConverter))]
    public class ChartTitle : BorderedFilledTitle
    {
        internal ChartTitleAlignment m_enumAlign = ChartTitleAlignment.TopCenter;
        internal PointIntXY m_offset;

        public ChartTitle() : this(null)
        {
        }

        public ChartTitle(IChartNode owner) : base(owner)
        {
            // Initialize runs after the base constructor chain, so its color and angle replace the
            // base defaults.
            Initialize();
        }

        private void Initialize()
        {
            ChartTools.AssignColor(ref m_color, ChartExtensions.ColorToRD(DefaultColors.Title), ref m_colorUI);
            m_dAngle = 0.0;
            // CreateOffset disposes any existing offset before making a new (0, 0) point parented
            // to this title.
            CreateOffset();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (m_offset != null))
            {
                // The offset is disposed only on explicit disposal; the reference is cleared
                // either way before the base releases fill and border.
                m_offset.Dispose();
            }
            m_offset = null;
            base.Dispose(disposing);
        }

        private void CreateOffset()
        {
            if (this.m_offset != null)
            {
                this.m_offset.Dispose();
            }
            this.m_offset = new PointIntXY(this, 0, 0);
        }

        protected override void CreateFont()
        {
            if (this.m_fontRef != null)
            {
                this.m_fontRef.Dispose();
            }
            // The previous m_fontRef is disposed first, then a new one is built from the mytmm
            // preset, so repeated calls do not leave the old font undisposed.
            m_font = global::gtaxq.uwaha(gtaxp.mytmm);
            this.m_fontRef = ChartExtensions.ToFont(m_font, this);
        }

        protected override void CreateShadow()
        {
            base.CreateShadow();
            // The base shadow is kept and recolored from DefaultColors.TitleShadow, with a drop
            // shadow offset one unit right and one down.
            ChartTools.AssignColor(ref this.m_shadow.m_color, ChartExtensions.ColorToRD(DefaultColors.TitleShadow), ref this.m_shadow.m_colorUI);
            this.m_shadow.m_style = TextShadowStyle.DropShadow;
            this.m_shadow.m_offset.m_iX = 1;
            this.m_shadow.m_offset.m_iY = 1;
        }

        /// <summary>
        /// Same rules as the border setter: the same instance is not disposed, and null is replaced
        /// only while m_bReferenceValidOpenForUse is set.
        /// </summary>
        private void SetOffset(PointIntXY offset)
        {
            if ((this.m_offset != null) && !ReferenceEquals(this.m_offset, offset))
            {
                this.m_offset.Dispose();
            }
            this.m_offset = offset;
            if (this.m_offset != null)
            {
                // This runs even when the same offset is reassigned, re-attaching it to this
                // title.
                this.m_offset.ChangeParentChartNode(this);
            }
            else if (m_bReferenceValidOpenForUse)
            {
                this.CreateOffset();
            }
        }

        internal bool guufi()
        {
            // Returns true only for TopLeft, TopCenter and TopRight. For example, BottomCenter
            // gives false here and true from guufj, and any value outside both groups makes both
            // methods return false.
            return (((this.m_enumAlign == ChartTitleAlignment.TopLeft) || (this.m_enumAlign == ChartTitleAlignment.TopCenter)) || (this.m_enumAlign == ChartTitleAlignment.TopRight));
        }

        internal bool guufj()
        {
            return (((this.m_enumAlign == ChartTitleAlignment.BottomLeft) || (this.m_enumAlign == ChartTitleAlignment.BottomCenter)) || (this.m_enumAlign == ChartTitleAlignment.BottomRight));
        }

        public override string ToString()
        {
            // The empty string means the expandable property grid row for this object shows no
            // summary text.
            return "";
        }

        internal override bool ChangeParentChartNode(IChartNodeInt parent)
        {
            // The result is true when either the base or the offset reports a change. A null
            // offset is skipped, not recreated.
            bool flag = base.ChangeParentChartNode(parent);
            if (this.m_offset != null)
            {
                flag |= this.m_offset.ChangeParentChartNode(this);
            }
            return flag;
        }

        [Description("Vertical alignment.")]
        public ChartTitleAlignment Align
        {
            get
            {
                return this.m_enumAlign;
            }

            set
            {
                // Any ChartTitleAlignment value is stored; guufi and guufj read it afterwards.
                this.m_enumAlign = value;
                ExecPropertyChanged(this, this, 0, "");
            }
        }

        [Description("Title shift from it's align origin.")]
        public PointIntXY Offset
        {
            get
            {
                return this.m_offset;
            }

            set
            {
                this.SetOffset(value);
                ExecPropertyChanged(this, this, 0, "");
            }
        }
    }
}

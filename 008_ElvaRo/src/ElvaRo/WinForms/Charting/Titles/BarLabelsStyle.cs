/*
 * Holds the style of labels drawn on bar series bars: alignment within the bar, whether text goes
 * outside, a distance from the bar edge and an owned PointIntXY offset. The base title setup runs
 * first. Initialize then sets white text at 90 degrees and creates a (0, 0) offset. The style owns
 * that offset: it is disposed when replaced or when the style is disposed, and re-attached
 * whenever the style's parent changes. Each property setter stores its value and then raises
 * ExecPropertyChanged.
 */
namespace ElvaRo.WinForms.Charting.Titles
{
    using ElvaRo.RenderingDefinitions;
    using System;
    using System.ComponentModel;

    [Serializable, Description("Bar series bars title style."), TypeConverter(typeof(ExpandableObjectConverter))]
    public class BarLabelsStyle : BorderedFilledTitle
    {
        internal BarsTitleVerticalAlign m_enumVertAlign = BarsTitleVerticalAlign.BarCenter;
        internal BarsTitleHorizontalAlign m_enumHorizAlign = BarsTitleHorizontalAlign.BarCenter;
        internal bool m_bOutside;
        internal PointIntXY m_offset;
        internal int m_iDistance = 2;

        public BarLabelsStyle() : this(null)
        {
        }

        public BarLabelsStyle(IChartNode owner) : base(owner)
        {
            // Initialize runs after the base constructor chain, which builds fill and border, so
            // its color and angle replace the base defaults.
            Initialize();
        }

        private void Initialize()
        {
            ChartTools.AssignColor(ref m_color, ColorRD.White, ref m_colorUI);
            m_dAngle = 90.0;
            // CreateOffset disposes any existing offset before making a new (0, 0) point parented
            // to this style.
            CreateOffset();
        }

        protected override void Dispose(bool disposing)
        {
            // The offset is disposed only on explicit disposal, but the reference is cleared in
            // both cases before the base releases fill, border and its own resources.
            if (disposing && (this.m_offset != null))
            {
                this.m_offset.Dispose();
            }
            this.m_offset = null;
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
            // The base font is replaced with one built from the mytni preset; the previous
            // m_fontRef is disposed first so repeated calls do not leave it undisposed.
            m_font = global::gtaxq.uwaha(gtaxp.mytni);
            this.m_fontRef = ChartExtensions.ToFont(m_font, this);
        }

        protected override void CreateShadow()
        {
            // The base shadow settings are kept, and only the style is switched to a drop shadow.
            base.CreateShadow();
            this.m_shadow.m_style = TextShadowStyle.DropShadow;
        }

        /// <summary>
        /// Disposes the old offset only when it is a different object, so assigning the same
        /// instance back keeps it alive. A non-null offset is attached to this style. A null offset
        /// is replaced by a new zero offset only while m_bReferenceValidOpenForUse is set; otherwise the field stays
        /// null.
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
                // This runs even when the same instance is reassigned, re-attaching it to this
                // style.
                this.m_offset.ChangeParentChartNode(this);
            }
            else if (m_bReferenceValidOpenForUse)
            {
                this.CreateOffset();
            }
        }

        [Description("Title text."), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string Text
        {
            get
            {
                // The property is read-only; the value lives in the base field m_strTitleText. The
                // attributes keep it out of the property browser and out of designer-generated
                // code.
                return this.m_strTitleText;
            }
        }

        internal override bool ChangeParentChartNode(IChartNodeInt parent)
        {
            // The result is true when either the base or the offset reports a change; for example,
            // base false and offset true gives true. A null offset is skipped here, not recreated.
            bool flag = base.ChangeParentChartNode(parent);
            if (this.m_offset != null)
            {
                flag |= this.m_offset.ChangeParentChartNode(this);
            }
            return flag;
        }

        [Description("Vertical alignment.")]
        public BarsTitleVerticalAlign VerticalAlign
        {
            get
            {
                return this.m_enumVertAlign;
            }

            set
            {
                // Any enum value is stored as given; no other field is touched.
                this.m_enumVertAlign = value;
                base.ExecPropertyChanged(this, this, 0, "");
            }
        }

        [Description("Horizontal alignment.")]
        public BarsTitleHorizontalAlign HorizAlign
        {
            get
            {
                return this.m_enumHorizAlign;
            }

            set
            {
                this.m_enumHorizAlign = value;
                base.ExecPropertyChanged(this, this, 0, "");
            }
        }

        [Description("Set true if you want to draw text outside the bar / graph segment.")]
        public bool Outside
        {
            get
            {
                return this.m_bOutside;
            }

            set
            {
                // The flag defaults to false and is stored without side effects beyond the change
                // notification.
                this.m_bOutside = value;
                ExecPropertyChanged(this, this, 0, "");
            }
        }

        [Description("Label shift from it's align origin.")]
        public PointIntXY Offset
        {
            get
            {
                return this.m_offset;
            }

            set
            {
                // SetOffset completes before the change notification. Assigning null leaves Offset
                // null unless m_bReferenceValidOpenForUse is set.
                this.SetOffset(value);
                ExecPropertyChanged(this, this, 0, "");
            }
        }

        [Description("Label distance from bar edge.")]
        public int Distance
        {
            get
            {
                return this.m_iDistance;
            }

            set
            {
                // The value is stored without a range check, so any int, including negatives, is
                // accepted.
                this.m_iDistance = value;
                base.ExecPropertyChanged(this, this, 0, "");
            }
        }
    }
}

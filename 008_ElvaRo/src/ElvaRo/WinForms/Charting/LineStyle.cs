/*
 * Holds the drawing settings for a line: width, pattern, pattern scale, anti-aliasing and colour.
 * Setters clamp width and pattern scale to at least 1. The colour is kept as a
 * System.Drawing.Color and mirrored by kwker into a ColorRD and its packed int. Those mirrors are
 * not serialized, so OnDeserialized rebuilds them from the stored Color. kwket makes an owner-less
 * copy of the settings.
 */
namespace ElvaRo.WinForms.Charting
{
    using ElvaRo.RenderingDefinitions;
    using ElvaRo.WinForms.Charting;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Runtime.Serialization;

    [Serializable, TypeConverter(typeof(ExpandableObjectConverter)), Description("Line drawing parameters.")]
    public class LineStyle : ChartNode, IComparable
    {
        internal LineAntialias m_enumAntiAliasing;
        internal double m_dWidth = 1.0;
        internal LinePattern m_enumPattern = LinePattern.Solid;
        internal int m_iPatternScale = 1;
        internal Color m_colorUI;
        [NonSerialized]
        internal ColorRD natja = DefaultColors.SeriesForBlackBackground[0].ColorToRD();
        [NonSerialized]
        internal int natjm;
        [NonSerialized]
        internal ElvaRo.RenderingDefinitions.LineJointMitering natjn;

        [Description("Width of line.")]
        public double Width
        {
            get
            {
                return this.m_dWidth;
            }
            set
            {
                // Widths below 1.0 are raised to 1.0, so 0.5 is stored as 1.0 while 2.5 is kept.
                if (value < 1.0)
                {
                    this.m_dWidth = 1.0;
                }
                else
                {
                    this.m_dWidth = value;
                }
                // Every setter ends with this same ExecPropertyChanged call after storing the value.
                this.ExecPropertyChanged(this, this, 48u, "");
            }
        }

        [Description("Pattern of line.")]
        public LinePattern Pattern
        {
            get
            {
                return this.m_enumPattern;
            }
            set
            {
                this.m_enumPattern = value;
                this.ExecPropertyChanged(this, this, 48u, "");
            }
        }

        [Description("Pattern scale.")]
        public int PatternScale
        {
            get
            {
                return this.m_iPatternScale;
            }
            set
            {
                // The value is stored first and then clamped, so 0 or any negative scale ends up
                // as 1.
                this.m_iPatternScale = value;
                if (this.m_iPatternScale < 1)
                {
                    this.m_iPatternScale = 1;
                }
                this.ExecPropertyChanged(this, this, 48u, "");
            }
        }

        [Description("Gets and sets anti-aliased line.")]
        public LineAntialias AntiAliasing
        {
            get
            {
                return this.m_enumAntiAliasing;
            }
            set
            {
                this.m_enumAntiAliasing = value;
                this.ExecPropertyChanged(this, this, 48u, "");
            }
        }

        [Description("Line color.")]
        public Color Color
        {
            get
            {
                return this.m_colorUI;
            }
            set
            {
                this.kwker(value);
                this.ExecPropertyChanged(this, this, 48u, "");
            }
        }

        public LineStyle() : this(null)
        {
        }

        public LineStyle(IChartNode owner) : base(owner)
        {
            this.kwker(ChartExtensions.ToColor(this.natja));
            this.kwkeq();
        }

        public int CompareTo(LineStyle other)
        {
            // Equality is by reference only: the same instance gives 0, while anything else gives
            // -1, including null or an identically configured style. The result therefore never
            // orders two styles.
            if (!ReferenceEquals(this, other))
            {
                return -1;
            }
            return 0;
        }

        public int CompareTo(object obj)
        {
            if (obj is LineStyle)
            {
                return this.CompareTo(obj as LineStyle);
            }
            return -1;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        internal void kwkeq()
        {
        }

        internal void kwker(Color color)
        {
            this.m_colorUI = color;
            this.natja = ChartExtensions.ColorToRD(this.m_colorUI);
            this.natjm = this.natja.Color;
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // natja and natjm are NonSerialized, so they are rebuilt from the serialized
            // m_colorUI. natjn is set to Rounded here, while the constructor leaves it at its
            // default value.
            this.kwker(this.m_colorUI);
            this.natjn = ElvaRo.RenderingDefinitions.LineJointMitering.Rounded;
        }

        internal LineStyle kwket()
        {
            // The copy is created without an owner, so it is not attached to this style's owner.
            // The colour goes through ChartTools.AssignColor together with m_colorUI.
            LineStyle copy = new LineStyle();
            ChartTools.AssignColor(ref copy.natja, this.natja, ref copy.m_colorUI);
            copy.natjm = this.natjm;
            copy.m_enumAntiAliasing = this.m_enumAntiAliasing;
            copy.natjn = this.natjn;
            copy.m_enumPattern = this.m_enumPattern;
            copy.m_dWidth = this.m_dWidth;
            copy.m_iPatternScale = this.m_iPatternScale;
            return copy;
        }

        public override string ToString()
        {
            return "";
        }
    }
}

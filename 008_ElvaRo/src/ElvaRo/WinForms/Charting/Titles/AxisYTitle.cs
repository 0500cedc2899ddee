/*
 * Defines the Y-axis title. After its base setup, fgjrs resets it to fixed defaults: text looked
 * up through gtbbp, a 90-degree angle, a font rebuilt from the mytng preset, a drop shadow and a
 * distance of 40 from the axis. Each alignment setter stores its value and then calls
 * ExecPropertyChanged. The horizontal setter also refreshes the parent AxisY's saved
 * originalPlacement when the title sits under an AxisY.
 */
namespace ElvaRo.WinForms.Charting.Titles
{
    using ElvaRo.RenderingDefinitions;
    using ElvaRo.WinForms.Charting.Axes;
    using System;
    using System.ComponentModel;

    [Serializable, Description("Y-axis title."), TypeConverter(typeof(ExpandableObjectConverter))]
    public class AxisYTitle : AxisTitle
    {
        internal YAxisTitleAlignmentVertical m_enumVertAlign = YAxisTitleAlignmentVertical.Center;
        internal YAxisTitleAlignmentHorizontal m_enumHorizAlign = YAxisTitleAlignmentHorizontal.Center;
        /// <summary>
        /// Both public constructors pass the mytng preset, and only the internal constructor lets a
        /// caller hand a different preset to the base.
        /// </summary>
        public AxisYTitle() : this(null, global::gtaxp.mytng)
        {
        }

        public AxisYTitle(IChartNode owner) : this(owner, global::gtaxp.mytng)
        {
        }

        internal AxisYTitle(IChartNode owner, global::gtaxp fontPreset) : base(owner, fontPreset)
        {
            // fgjrs runs after the base constructor, so its values overwrite what the base set up,
            // including the font the base built from fontPreset.
            fgjrs();
        }

        internal void fgjrs()
        {
            m_strTitleText = global::gtbbp.ljpln(9787);
            m_dAngle = 90.0;
            // The old font object is disposed before it is replaced, so calling fgjrs again does
            // not leave the earlier one undisposed.
            if (m_fontRef != null)
            {
                m_fontRef.Dispose();
            }
            m_font = global::gtaxq.uwaha(gtaxp.mytng);
            m_fontRef = ChartExtensions.ToFont(m_font, this);
            // The shadow color comes from the title color, passed with an alpha-200 black and 90.0
            // to CalculateGradient. It is converted to a System.Drawing color and stored through
            // AssignColorUI into the shadow's UI and rendering color pair.
            ChartTools.AssignColorUI(ref m_shadow.m_colorUI, ChartExtensions.ToColor(m_color.CalculateGradient(ColorRD.FromArgb(200, 0, 0, 0), 90.0)), ref m_shadow.m_color);
            m_shadow.m_style = TextShadowStyle.DropShadow;
            m_shadow.m_offset.m_iX = 1;
            m_shadow.m_offset.m_iY = 1;
            m_iDistanceFromAxis = 40;
            // This overrides the Center field initializer, so a newly built title is left-aligned
            // horizontally and centered vertically.
            m_enumHorizAlign = YAxisTitleAlignmentHorizontal.Left;
            m_enumVertAlign = YAxisTitleAlignmentVertical.Center;
        }

        private void SetHorizontalAlign(YAxisTitleAlignmentHorizontal align)
        {
            m_enumHorizAlign = align;
            // The snapshot is refreshed only when the parent is an AxisY; with no parent or
            // another parent type, only the field changes. The snapshot is taken after the new
            // value is written.
            AxisY axisY = this.m_Parent as AxisY;
            if (axisY != null)
            {
                // navdh/faozq = the saved original placement and its snapshot, as AxisY.PositionSet keeps it current.
                axisY.originalPlacement = axisY.GetCurrentPlacementAsState();
            }
        }

        [Description("Vertical alignment.")]
        public YAxisTitleAlignmentVertical VerticalAlign
        {
            get
            {
                return this.m_enumVertAlign;
            }

            set
            {
                // Unlike HorizontalAlign, this setter does not refresh the parent axis's placement
                // snapshot.
                this.m_enumVertAlign = value;
                ExecPropertyChanged(this, this, 0, "");
            }
        }

        [Description("Horizontal alignment. Value is ignored, if YAxisTitleAutoPlacement is enabled.")]
        public YAxisTitleAlignmentHorizontal HorizontalAlign
        {
            get
            {
                return this.m_enumHorizAlign;
            }

            set
            {
                this.SetHorizontalAlign(value);
                ExecPropertyChanged(this, this, 0, "");
            }
        }
    }
}

/*
 * Holds the settings of a small two-line scale marker in an XY view: visibility, color, direction,
 * which of the X and Y lines to show, line thickness, alignment, an offset, a preferred size and a
 * title style for each line. Construction builds default sub-objects through the Create* helpers:
 * two titles, a (0, 0) offset and a 60 by 60 preferred size. The Set* helpers swap in a sub-object
 * and dispose the old one only when a different instance comes in. Every public setter ends with
 * rbriz(this, this, 0u, ""). Color is kept twice, as the serialized m_colorUI and the
 * NonSerialized m_color, which is rebuilt from m_colorUI after deserialization.
 */
using System;
using System.ComponentModel;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting.Titles;

namespace ElvaRo.WPF.Charting.Views.ViewXY
{
    /// <summary>
    /// Miniscale represents a miniature axes equivalent.
    /// </summary>
    [Serializable]
    [Description("Miniscale represents a miniature axes equivalent.")]
    public class MiniScale : ChartNode
    {
        internal bool m_bVisible;
        /// <summary>
        /// Serialized color. m_color below is NonSerialized and is rebuilt from this field after
        /// deserialization, so this is the field that carries the color through a save and load.
        /// </summary>
        internal System.Windows.Media.Color m_colorUI;
        internal VerticalDirection m_enumDirection;
        internal SizeDoubleXY m_preferredSize;
        internal PointIntXY m_offset;
        internal MiniScaleTitle m_labelX;
        internal MiniScaleTitle m_labelY;

        /// <summary>
        /// Empty constructor for serialization purposes.
        /// </summary>
        public MiniScale()
            : this(null)
        {
        }

        internal bool m_bShowX = true;
        internal bool m_bShowY = true;
        /// <summary>
        /// Line thickness. The Thickness setter keeps it within 1 to 20, and the default of 4 is
        /// inside that range.
        /// </summary>
        internal int m_iThickness = 4;
        internal AlignmentVertical m_enumVertAlign = AlignmentVertical.Center;
        internal AlignmentHorizontal m_enumHorizAlign = AlignmentHorizontal.Right;
        /// <summary>
        /// Run-time color. It is not serialized, so ResetAfterDeserialization restores it from
        /// m_colorUI. The default is green with alpha 160 of 255.
        /// </summary>
        [NonSerialized]
        internal ColorRD m_color = ColorRD.FromArgb(160, ColorRD.Green);
        /// <summary>
        /// The NonSerialized fields that follow start as NaN or an empty string. Binary
        /// deserialization runs neither constructors nor field initializers, so these fields would
        /// come back as 0 and null; ResetAfterDeserialization puts the start values back.
        /// </summary>
        [NonSerialized]
        internal double rblsk = double.NaN;
        [NonSerialized]
        internal double rblsl = double.NaN;
        [NonSerialized]
        internal double rblsm = double.NaN;
        [NonSerialized]
        internal double rblsn = double.NaN;
        [NonSerialized]
        internal string rblso = "";
        [NonSerialized]
        internal string rblsp = "";
        [NonSerialized]
        internal double rblsq = double.NaN;
        [NonSerialized]
        internal double rblsr = double.NaN;

        /// <summary>
        /// Builds all sub-objects at once. The parameterless constructor also routes here with a
        /// null owner, so a MiniScale never starts without its titles, offset and preferred size.
        /// </summary>
        public MiniScale(IChartNode owner)
            : base(owner)
        {
            InitializeDefaults();
        }

        /// <summary>
        /// Field initializers have already run at this point, so m_color holds its green default
        /// when m_colorUI is set from it on the last line.
        /// </summary>
        private void InitializeDefaults()
        {
            CreateLabelX();
            CreateLabelY();
            CreateOffset();
            CreatePreferredSize();
            m_colorUI = global::tawak.rbhuy(m_color);
        }

        /// <summary>
        /// Replaces the preferred size with a new 60 by 60 SizeDoubleXY owned by this MiniScale,
        /// disposing any earlier one first.
        /// </summary>
        private void CreatePreferredSize()
        {
            if (m_preferredSize != null)
            {
                m_preferredSize.Dispose();
            }
            m_preferredSize = new SizeDoubleXY(this, 60, 60);
        }

        /// <summary>
        /// Swaps in a caller's size object. The old object is disposed only when it is a different
        /// instance, so assigning the current value again keeps it alive. A non-null value is
        /// handed this MiniScale through rbrjb, and null produces a fresh 60 by 60 default instead
        /// of an empty field.
        /// </summary>
        private void SetPreferredSize(SizeDoubleXY value)
        {
            if (m_preferredSize != null && m_preferredSize != value)
            {
                m_preferredSize.Dispose();
            }
            m_preferredSize = value;
            if (m_preferredSize != null)
            {
                m_preferredSize.rbrjb(this);
                return;
            }
            CreatePreferredSize();
        }

        /// <summary>
        /// When disposing, each existing sub-object is disposed. The fields are cleared in either
        /// case before the base class runs, so later access sees null rather than a disposed
        /// object.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_offset != null)
                {
                    m_offset.Dispose();
                }
                if (m_labelX != null)
                {
                    m_labelX.Dispose();
                }
                if (m_labelY != null)
                {
                    m_labelY.Dispose();
                }
                if (m_preferredSize != null)
                {
                    m_preferredSize.Dispose();
                }
            }
            m_offset = null;
            m_labelX = null;
            m_labelY = null;
            m_preferredSize = null;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the X title with a DarkCyan color, Far alignment and a distance of 5.
        /// ChartTools.rbimz receives both color fields by reference, so one call sets the title's
        /// m_color and m_colorUI together.
        /// </summary>
        private void CreateLabelX()
        {
            if (m_labelX != null)
            {
                m_labelX.Dispose();
            }
            m_labelX = new MiniScaleTitle(this);
            ChartTools.rbimz(ref m_labelX.m_color, ColorRD.DarkCyan, ref m_labelX.m_colorUI);
            m_labelX.m_enumAlign = Alignment.Far;
            m_labelX.m_iDistance = 5;
        }

        /// <summary>
        /// Same as CreateLabelX, except that the Y title is centered.
        /// </summary>
        private void CreateLabelY()
        {
            if (m_labelY != null)
            {
                m_labelY.Dispose();
            }
            m_labelY = new MiniScaleTitle(this);
            ChartTools.rbimz(ref m_labelY.m_color, ColorRD.DarkCyan, ref m_labelY.m_colorUI);
            m_labelY.m_enumAlign = Alignment.Center;
            m_labelY.m_iDistance = 5;
        }

        /// <summary>
        /// Resets the offset to (0, 0), so by default the scale sits exactly at the spot chosen by
        /// the two alignment settings.
        /// </summary>
        private void CreateOffset()
        {
            if (m_offset != null)
            {
                m_offset.Dispose();
            }
            m_offset = new PointIntXY(this, 0, 0);
        }

        /// <summary>
        /// Runs after binary deserialization. Because field initializers are skipped there, the
        /// cached doubles and strings are set back to NaN and empty, and the unserialized m_color
        /// is rebuilt from the saved m_colorUI.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized]
        private void ResetAfterDeserialization(System.Runtime.Serialization.StreamingContext context)
        {
            rblsk = double.NaN;
            rblsl = double.NaN;
            rblsm = double.NaN;
            rblsn = double.NaN;
            rblso = "";
            rblsp = "";
            rblsq = double.NaN;
            rblsr = double.NaN;
            m_color = global::tawak.ToColorRD(m_colorUI);
        }

        /// <summary>
        /// Follows the same pattern as SetPreferredSize: an equal instance is kept, a different old
        /// one is disposed, and null is replaced by a new (0, 0) offset.
        /// </summary>
        private void SetOffset(PointIntXY value)
        {
            if (m_offset != null && m_offset != value)
            {
                m_offset.Dispose();
            }
            m_offset = value;
            if (m_offset != null)
            {
                m_offset.rbrjb(this);
                return;
            }
            CreateOffset();
        }

        /// <summary>
        /// Unlike the offset and size helpers, this stores a null title as null. The next rbrjb
        /// call on this MiniScale then builds a default title through CreateLabelX.
        /// </summary>
        private void SetLabelX(MiniScaleTitle value)
        {
            if (m_labelX != null && m_labelX != value)
            {
                m_labelX.Dispose();
            }
            m_labelX = value;
            if (m_labelX != null)
            {
                m_labelX.rbrjb(this);
            }
        }

        /// <summary>
        /// Mirrors SetLabelX for the Y title.
        /// </summary>
        private void SetLabelY(MiniScaleTitle value)
        {
            if (m_labelY != null && m_labelY != value)
            {
                m_labelY.Dispose();
            }
            m_labelY = value;
            if (m_labelY != null)
            {
                m_labelY.rbrjb(this);
            }
        }

        /// <summary>
        /// Calls the base rbrjb, then passes this MiniScale to rbrjb on the X title, the Y title
        /// and the offset, OR-ing each result into the return value. A null X title, Y title or
        /// offset is recreated from defaults instead and adds nothing to the result.
        /// </summary>
        [Description("Set subnode owners.")]
        internal override bool rbrjb(IChartNodeInt owner)
        {
            bool changed = base.rbrjb(owner);
            if (m_labelX != null)
            {
                changed |= m_labelX.rbrjb(this);
            }
            else
            {
                CreateLabelX();
            }
            if (m_labelY != null)
            {
                changed |= m_labelY.rbrjb(this);
            }
            else
            {
                CreateLabelY();
            }
            if (m_offset != null)
            {
                changed |= m_offset.rbrjb(this);
            }
            else
            {
                CreateOffset();
            }
            return changed;
        }

        /// <summary>
        /// Returns an empty string, so the MiniScale shows no text of its own wherever it is
        /// converted to text.
        /// </summary>
        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// Is miniscale visible or not.
        /// </summary>
        [Description("Is miniscale visible or not.")]
        public bool Visible
        {
            get { return m_bVisible; }
            // Each setter below stores the value and then reports the change through rbriz, with
            // level 0 and an empty property name.
            set { m_bVisible = value; rbriz(this, this, 0u, ""); }
        }

        /// <summary>
        /// Color.
        /// </summary>
        [Description("Color.")]
        public System.Windows.Media.Color Color
        {
            get { return m_colorUI; }
            // ChartTools.SetColor receives both color fields by reference, so the serialized
            // m_colorUI and the run-time m_color are updated together.
            set { ChartTools.SetColor(ref m_colorUI, value, ref m_color); rbriz(this, this, 0u, ""); }
        }

        /// <summary>
        /// Y line direction.
        /// </summary>
        [Description("Y line direction.")]
        public VerticalDirection Direction
        {
            get { return m_enumDirection; }
            set { m_enumDirection = value; rbriz(this, this, 0u, ""); }
        }

        /// <summary>
        /// Show X dimension.
        /// </summary>
        [Description("Show X dimension.")]
        public bool ShowX
        {
            get { return m_bShowX; }
            set { m_bShowX = value; rbriz(this, this, 0u, ""); }
        }

        /// <summary>
        /// Show Y dimension.
        /// </summary>
        [Description("Show Y dimension.")]
        public bool ShowY
        {
            get { return m_bShowY; }
            set { m_bShowY = value; rbriz(this, this, 0u, ""); }
        }

        /// <summary>
        /// Preferred size.
        /// </summary>
        [Description("Preferred size.")]
        public SizeDoubleXY PreferredSize
        {
            get { return m_preferredSize; }
            // Goes through SetPreferredSize, so assigning null yields a new 60 by 60 default
            // rather than null.
            set { SetPreferredSize(value); rbriz(this, this, 0u, ""); }
        }

        /// <summary>
        /// Dimension lines thickness.
        /// </summary>
        [Description("Dimension lines thickness.")]
        public int Thickness
        {
            get { return m_iThickness; }
            set
            {
                // Out-of-range values are clamped, not rejected: 0 or -3 becomes 1, and 25 becomes
                // 20. The change is still reported.
                if (value < 1) value = 1;
                if (value > 20) value = 20;
                m_iThickness = value;
                rbriz(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Vertical alignment.
        /// </summary>
        [Description("Vertical alignment.")]
        public AlignmentVertical VerticalAlign
        {
            get { return m_enumVertAlign; }
            set { m_enumVertAlign = value; rbriz(this, this, 0u, ""); }
        }

        /// <summary>
        /// Horizontal alignment.
        /// </summary>
        [Description("Horizontal alignment.")]
        public AlignmentHorizontal HorizontalAlign
        {
            get { return m_enumHorizAlign; }
            set { m_enumHorizAlign = value; rbriz(this, this, 0u, ""); }
        }

        /// <summary>
        /// Offset from position set by HorizontalAlign and VerticalAlign.
        /// </summary>
        [Description("Offset from position set by HorizontalAlign and VerticalAlign.")]
        public PointIntXY Offset
        {
            get { return m_offset; }
            // Goes through SetOffset, so assigning null yields a new (0, 0) offset.
            set { SetOffset(value); rbriz(this, this, 0u, ""); }
        }

        /// <summary>
        /// X dimension label style.
        /// </summary>
        [Description("X dimension label style.")]
        public MiniScaleTitle LabelX
        {
            get { return m_labelX; }
            // Goes through SetLabelX, so a null title stays null until rbrjb next runs.
            set { SetLabelX(value); rbriz(this, this, 0u, ""); }
        }

        /// <summary>
        /// Y dimension label style.
        /// </summary>
        [Description("Y dimension label style.")]
        public MiniScaleTitle LabelY
        {
            get { return m_labelY; }
            set { SetLabelY(value); rbriz(this, this, 0u, ""); }
        }
    }
}

/*
 * Holds the settings of a small scale marker with X and Y dimension lines: visibility, color,
 * direction, thickness, alignment with pixel offset, preferred size and two label styles. The
 * constructor builds the child nodes (two labels, offset, preferred size) and derives the UI color
 * from the rendering color. Each setter disposes a replaced child, re-parents the new one and
 * reports the change through ExecPropertyChanged. Color is kept twice: as a System.Drawing.Color
 * that is serialized, and as a rendering color that is not. The deserialization handler therefore
 * rebuilds the rendering color and resets the cached range and viewport values.
 */
using System;
using System.Drawing;
using System.Runtime.Serialization;
namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
    /// <summary>
    /// Miniscale represents a miniature axes equivalent.
    /// </summary>
    [System.ComponentModel.TypeConverter(typeof(ElvaRo.WinForms.Charting.TypeConverters.GeneralTypeConverter))]
    [Serializable, System.ComponentModel.Description("Miniscale represents a miniature axes equivalent.")]
    public class MiniScale : ChartNode
    {
        internal bool m_bVisible = false;
        /// <summary>
        /// Serialized copy of the color. It is first derived from m_c in DoConstruct, and after
        /// deserialization m_c is rebuilt from it.
        /// </summary>
        internal System.Drawing.Color m_colorUI;
        internal VerticalDirection m_enumDirection = VerticalDirection.Up; 
        internal SizeDoubleXY m_preferredSize = null;
        internal PointIntXY m_offset = null;
        internal bool m_bShowX = true;
        internal bool m_bShowY = true;
        /// <summary>
        /// Kept within 1 to 20 by the Thickness setter; for example 0 becomes 1 and 25 becomes 20.
        /// </summary>
        internal int m_iThickness = 4;
        internal AlignmentVertical m_enumVertAlign = AlignmentVertical.Center;
        internal AlignmentHorizontal m_enumHorizAlign = AlignmentHorizontal.Right;
        internal ElvaRo.WinForms.Charting.Titles.MiniScaleTitle m_labelX = null;
        internal ElvaRo.WinForms.Charting.Titles.MiniScaleTitle m_labelY = null;
        [NonSerialized]
        internal ElvaRo.RenderingDefinitions.ColorRD m_c = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(160 /* alpha */, ElvaRo.RenderingDefinitions.ColorRD.Green);
        [NonSerialized]
        internal double m_dOldMinX = double.NaN;
        [NonSerialized]
        internal double m_dOldMaxX = double.NaN;
        [NonSerialized]
        internal double m_dOldMinY = double.NaN;
        [NonSerialized]
        internal double m_dOldMaxY = double.NaN;
        [NonSerialized]
        internal string m_strOldViewportX = "";
        [NonSerialized]
        internal string m_strOldViewportY = "";
        [NonSerialized]
        internal double m_dOldCenterPixelCoordX = double.NaN;
        [NonSerialized]
        internal double m_dOldCenterPixelCoordY = double.NaN;

        public MiniScale()
            : this(null)
        {
        }
        /// <summary>
        /// owner is null when this is reached through the parameterless constructor; the child
        /// nodes are built in either case.
        /// </summary>
        public MiniScale(IChartNode owner)
            : base(owner)
        {
            DoConstruct();
        }
        /// <summary>
        /// Each Construct method disposes an existing child before replacing it, so this sequence
        /// also works when members already exist.
        /// </summary>
        private void DoConstruct()
        {
            ConstructLabelXMember(); 
            ConstructLabelYMember();
            ConstructOffsetMember();
            ConstructPreferredSize();
            m_colorUI = ChartExtensions.ToColor(m_c);
        }

        /// <summary>
        /// The default preferred size is 60 by 60; any existing size object is disposed before it
        /// is replaced.
        /// </summary>
        private void ConstructPreferredSize()
        {
            if(m_preferredSize!=null)
            {
                m_preferredSize.Dispose();
            }
            m_preferredSize = new SizeDoubleXY(this, 60, 60);
        }

        /// <summary>
        /// Passing the current instance keeps it undisposed and only re-parents it. Passing null
        /// disposes the old size and installs a fresh 60 by 60 default, so this setter never leaves
        /// PreferredSize null.
        /// </summary>
        private void SetPreferredSize(SizeDoubleXY sizeDoubleXY)
        {
            if(m_preferredSize!=null && m_preferredSize!=sizeDoubleXY)
            {
                m_preferredSize.Dispose();
            }
            m_preferredSize = sizeDoubleXY;
            if(m_preferredSize!=null)
            {
                m_preferredSize.ChangeParentChartNode(this);
                return;
            }
            ConstructPreferredSize();
        }

        /// <summary>
        /// Children are disposed only on an explicit dispose (disposing true). The references are
        /// cleared in both cases before the base class runs.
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
        /// Automatically called by framework when object is created or deserialized.
        /// Initializes internal structures and objects.
        /// </summary>
        private void ConstructLabelXMember()
        {
            if (m_labelX != null)
            {
                m_labelX.Dispose();
            }
            // Label X gets DarkCyan, Far alignment and distance 5; label Y uses the same color and
            // distance but Center alignment.
            m_labelX = new ElvaRo.WinForms.Charting.Titles.MiniScaleTitle(this);
            // The label's rendering color and UI color are both passed by reference so they are
            // assigned together.
            ChartTools.AssignColor(ref m_labelX.m_color, ElvaRo.RenderingDefinitions.ColorRD.DarkCyan, ref m_labelX.m_colorUI);
            m_labelX.m_enumAlign = Alignment.Far;
            m_labelX.m_iDistance = 5;
        }

        /// <summary>
        /// Automatically called by framework when object is created or deserialized.
        /// Initializes internal structures and objects.
        /// </summary>
        private void ConstructLabelYMember()
        {
            if (m_labelY != null)
            {
                m_labelY.Dispose();
            }
            m_labelY = new ElvaRo.WinForms.Charting.Titles.MiniScaleTitle(this); 
            ChartTools.AssignColor(ref m_labelY.m_color, ElvaRo.RenderingDefinitions.ColorRD.DarkCyan, ref m_labelY.m_colorUI);
            m_labelY.m_enumAlign = Alignment.Center;
            m_labelY.m_iDistance = 5;
        }

        /// <summary>
        /// Automatically called by framework when object is created or deserialized.
        /// Initializes internal structures and objects.
        /// </summary>
        private void ConstructOffsetMember()
        {
            if (m_offset != null)
            {
                m_offset.Dispose();
            }
            m_offset = new PointIntXY(this, 0, 0);
        }

        /// <summary>
        /// Non-serialized fields come back with default values rather than their initializers, so
        /// the NaN and empty-text caches are restored here. m_c is recomputed from the serialized
        /// m_colorUI.
        /// </summary>
        [OnDeserialized]
        private void OnDeserializedHandler(StreamingContext context)
        {
            m_dOldMinX = double.NaN;
            m_dOldMaxX = double.NaN; 
            m_dOldMinY = double.NaN;
            m_dOldMaxY = double.NaN;
            m_strOldViewportX = "";
            m_strOldViewportY = "";
            m_dOldCenterPixelCoordX = double.NaN;
            m_dOldCenterPixelCoordY = double.NaN;
            m_c = ChartExtensions.ColorToRD(m_colorUI);
        }

        /// <summary>
        /// Same pattern as SetPreferredSize: a replaced offset is disposed, a new one is
        /// re-parented, and null gives a new offset at (0, 0).
        /// </summary>
        private void SetOffset(PointIntXY pointIntXY)
        {
            if (m_offset != null && m_offset != pointIntXY)
            {
                m_offset.Dispose();
            }
            m_offset = pointIntXY;
            if (m_offset != null)
            {
                m_offset.ChangeParentChartNode(this);
                return;
            }
            ConstructOffsetMember();
        }

        /// <summary>
        /// Unlike the offset and size setters, a null label is stored as null.
        /// ChangeParentChartNode later builds a default label in its place.
        /// </summary>
        private void SetLabelX(ElvaRo.WinForms.Charting.Titles.MiniScaleTitle miniScaleTitle)
        {
            if (m_labelX != null && m_labelX != miniScaleTitle)
            {
                m_labelX.Dispose();
            }
            m_labelX = miniScaleTitle;
            if (m_labelX != null)
            {
                m_labelX.ChangeParentChartNode(this);
            }
        }

        private void SetLabelY(ElvaRo.WinForms.Charting.Titles.MiniScaleTitle miniScaleTitle)
        {
            if (m_labelY != null && m_labelY != miniScaleTitle)
            {
                m_labelY.Dispose();
            }
            m_labelY = miniScaleTitle; 
            if (m_labelY != null)
            {
                m_labelY.ChangeParentChartNode(this);
            }
        }

        /// <summary>
        /// Method defined by IChartNodeInt interface.
        /// Automatically called by framework to give parent nodes to child nodes inside an object tree (for example legend box which has a References array).
        /// </summary>
        [System.ComponentModel.Description("Set subnode owners.")]
        internal override bool ChangeParentChartNode(IChartNodeInt parent)
        {
            // The result is true if the base or any existing child reports a change. A missing
            // label or offset is rebuilt with defaults, which does not add to the result. The
            // preferred size is not touched here.
            bool bChanged = base.ChangeParentChartNode(parent);
            if (m_labelX != null)
            {
                bChanged |= m_labelX.ChangeParentChartNode(this);
            }
            else
            {           
                ConstructLabelXMember();
            }
            if (m_labelY != null)
            {
                bChanged |= m_labelY.ChangeParentChartNode(this);
            }
            else
            {
                ConstructLabelYMember();
            }
            if (m_offset != null)
            {
                bChanged |= m_offset.ChangeParentChartNode(this);
            }
            else
            {
                ConstructOffsetMember();
            }
            return bChanged;
        }

        /// <summary>
        /// Returns an empty string rather than the type name.
        /// </summary>
        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// Is miniscale visible or not.
        /// </summary>
        [System.ComponentModel.DefaultValue(true)]
        [System.ComponentModel.Description("Is miniscale visible or not.")]
        public bool Visible { get { return m_bVisible; } set { m_bVisible = value; ExecPropertyChanged(this, this, 0, ""); } }

        /// <summary>
        /// Color.
        /// </summary>
        [System.ComponentModel.Description("Color.")]
        public System.Drawing.Color Color { get { return m_colorUI; } set { ChartTools.AssignColorUI(ref m_colorUI, value, ref m_c); ExecPropertyChanged(this, this, 0, ""); } }

        /// <summary>
        /// Y line direction.
        /// </summary>
        [System.ComponentModel.DefaultValue(VerticalDirection.Up)]
        [System.ComponentModel.Description("Y line direction.")]
        public VerticalDirection Direction { get { return m_enumDirection; } set { m_enumDirection = value; ExecPropertyChanged(this, this, 0, ""); } }

        /// <summary>
        /// Show X dimension.
        /// </summary>
        [System.ComponentModel.DefaultValue(true)]
        [System.ComponentModel.Description("Show X dimension.")]
        public bool ShowX { get { return m_bShowX; } set { m_bShowX = value; ExecPropertyChanged(this, this, 0, ""); } }

        /// <summary>
        /// Show Y dimension.
        /// </summary>
        [System.ComponentModel.DefaultValue(true)]
        [System.ComponentModel.Description("Show Y dimension.")]
        public bool ShowY { get { return m_bShowY; } set { m_bShowY = value; ExecPropertyChanged(this, this, 0, ""); } }

        /// <summary>
        /// Preferred size.
        /// </summary>
        [System.ComponentModel.Description("Preferred size.")]
        public SizeDoubleXY PreferredSize { get { return m_preferredSize; } set { SetPreferredSize(value); ExecPropertyChanged(this, this, 0, ""); } }

        /// <summary>
        /// Dimension lines thickness.
        /// </summary>
        [System.ComponentModel.DefaultValue(4)]
        [System.ComponentModel.Description("Dimension lines thickness.")]
        public int Thickness { get { return m_iThickness; } set { if (value < 1) { value = 1; } if (value > 20) { value = 20; } m_iThickness = value; ExecPropertyChanged(this, this, 0, "");} }
     
        /// <summary>
        /// Vertical alignment.
        /// </summary>
        [System.ComponentModel.DefaultValue(AlignmentVertical.Center)]
        [System.ComponentModel.Description("Vertical alignment.")]
        public AlignmentVertical VerticalAlign { get { return m_enumVertAlign; } set { m_enumVertAlign = value; ExecPropertyChanged(this, this, 0, ""); } }

        /// <summary>
        /// Horizontal alignment.
        /// </summary>
        [System.ComponentModel.DefaultValue(AlignmentHorizontal.Right)]
        [System.ComponentModel.Description("Horizontal alignment.")]
        public AlignmentHorizontal HorizontalAlign { get { return m_enumHorizAlign; } set { m_enumHorizAlign = value; ExecPropertyChanged(this, this, 0, ""); } }

        /// <summary>
        /// Offset from position set by HorizontalAlign and VerticalAlign.
        /// </summary>
        [System.ComponentModel.Description("Offset from position set by HorizontalAlign and VerticalAlign.")]
        public PointIntXY Offset { get { return m_offset; } set { SetOffset(value); ExecPropertyChanged(this, this, 0, ""); } }

        /// <summary>
        /// X dimension label style.
        /// </summary>
        [System.ComponentModel.Description("X dimension label style.")]
        public ElvaRo.WinForms.Charting.Titles.MiniScaleTitle LabelX { get { return m_labelX; } set { SetLabelX(value); ExecPropertyChanged(this, this, 0, ""); } }

        /// <summary>
        /// Y dimension label style.
        /// </summary>
        [System.ComponentModel.Description("Y dimension label style.")]
        public ElvaRo.WinForms.Charting.Titles.MiniScaleTitle LabelY { get { return m_labelY; } set { SetLabelY(value); ExecPropertyChanged(this, this, 0, "");} }
    }
}

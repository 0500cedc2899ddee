using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Maps;
using System.ComponentModel;
using System;

namespace ElvaRo.WinForms.Charting.Maps
{
    /// <summary>
    /// Region Options.
    /// </summary>
    [Serializable, Description("Region Options.")]
    public class RegionOptions : ChartNode, IDDContainer, IChartNode
    {
        
        #region Internal variables.
        /// <summary>
        /// Line style of contour line.
        /// </summary>
        internal LineStyle m_lineStyle;

        /// <summary>
        /// Fill.
        /// </summary>
        internal Fill m_fill;

        /// <summary>
        /// Item name text style.
        /// </summary>
        internal MapItemTitle m_itemNameTextStyle;

        /// <summary>
        /// Is the line visible.
        /// </summary>
        internal bool m_bShowLine = true;

        /// <summary>
        /// Is the fill visible.
        /// </summary>
        internal bool m_bFillVisible = true;

        /// <summary>
        /// Enable anti-alias.
        /// </summary>
        internal bool m_bAntialiasFill;

        #endregion

        #region Public properties.

        /// <summary>
        /// Line style.
        /// </summary>
        [Description("Line style.")]
        public LineStyle LineStyle
        {
            get
            { return m_lineStyle; }
            set
            { SetLineStyle(value); ExecPropertyChanged(this, this, 16384u, ""); }
        }

        /// <summary>
        /// Show line.
        /// </summary>
        [Description("Show line.")]
        public bool LineVisible
        {
            get
            { return m_bShowLine; }
            set
            { m_bShowLine = value; ExecPropertyChanged(this, this, 16384u, ""); }
        }

        /// <summary>
        /// Fill
        /// </summary>
        [Description("Fill")]
        public Fill Fill
        {
            get
            { return m_fill; }
            set
            { SetFill(value); ExecPropertyChanged(this, this, 16384u, ""); }
        }

        /// <summary>
        /// Label style.
        /// </summary>
        [Description("Label style.")]
        public MapItemTitle LabelStyle
        {
            get
            { return m_itemNameTextStyle; }
            set
            { SetLabelStyle(value); ExecPropertyChanged(this, this, 16384u, ""); }
        }

        /// <summary>
        /// Fill visible.
        /// </summary>
        [Description("Fill visible.")]
        public bool FillVisible
        {
            get
            { return m_bFillVisible; }
            set
            { m_bFillVisible = value; ExecPropertyChanged(this, this, 16384u, ""); }
        }

        /// <summary>
        /// Anti-alias fill.
        /// </summary>
        [Description("Anti-alias fill.")]
        public bool AntialiasFill
        {
            get
            { return m_bAntialiasFill; }
            set
            { m_bAntialiasFill = value; ExecPropertyChanged(this, this, 16384u, ""); }
        }


        #endregion  

        #region Constructors
    
        /// <summary>
        /// Constructor.
        /// </summary>
        public RegionOptions()
        {
            Construct();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner">Map instance that owns this object.</param>
        public RegionOptions(Map owner) : base(owner)
        {
            Construct();
        }

        #endregion

        #region IDD object.

        /// <summary>
        /// Release resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_fill != null) m_fill.Dispose();
                if (m_lineStyle != null) m_lineStyle.Dispose();
                if (m_itemNameTextStyle != null) m_itemNameTextStyle.Dispose();
            }

            m_fill = null;
            m_lineStyle = null;
            m_itemNameTextStyle = null;

            base.Dispose(disposing);
        }
        #endregion

        #region Private methods.
        
        /// <summary>
        /// Construct internals.
        /// </summary>
        protected virtual void Construct()
        {
            CreateLineStyle();
            CreateLabelStyle();
            CreateFill();
        }

        #endregion

        #region IDDContainer

        void IDDContainer.FreeDrawData()
        {
            rbivg();
        }

        internal void rbivg()
        {
            if (m_fill != null)
                m_fill.DisposeBrushes();
        }

        #endregion

        #region Private methods.

        void SetLineStyle(LineStyle value)
        {
            m_lineStyle = value;
            if (m_lineStyle != null)
                m_lineStyle.ChangeParentChartNode(this);
            else CreateLineStyle();
        }

        /// <summary>
        /// Unlike Region, a null value is stored as it is here and no default fill is created. The
        /// next rbrjb call recreates one.
        /// </summary>
        void SetFill(Fill value)
        {
            if (value == m_fill) return;
            if (m_fill != null) m_fill.Dispose();
            m_fill = value;
            if (m_fill != null) m_fill.ChangeParentChartNode(this);
        }

        /// <summary>
        /// Assigning the same instance returns early, so the current style is not disposed.
        /// </summary>
        void SetLabelStyle(MapItemTitle value)
        {
            if (value == m_itemNameTextStyle) return;
            if (m_itemNameTextStyle != null) m_itemNameTextStyle.Dispose();
            m_itemNameTextStyle = value;
            if (m_itemNameTextStyle != null)
                m_itemNameTextStyle.ChangeParentChartNode(this);
        }

        void CreateLineStyle()
        {
            m_lineStyle = new LineStyle(this);
        }

        void CreateLabelStyle()
        {
            m_itemNameTextStyle = new MapItemTitle(this);
        }

        void CreateFill()
        {
            if (m_fill != null) m_fill.Dispose();
            m_fill = new Fill(this);
        }
        #endregion

        public override string ToString()
        {
            // Returns an empty string, so nothing is shown for this object wherever ToString is
            // used.
            return "";
        }


        #region IChartNode members.

        internal override void ExecPropertyChanged(object sender, object node, uint flags, string propertyName)
        {
            // Changes coming from the fill always carry the redraw flag 16384.
            if (sender == m_fill) flags |= 16384u;
            base.ExecPropertyChanged(this, node, flags, propertyName);
        }

        /// <summary>
        /// Recreates any child that was set to null, then attaches all three. The | operator
        /// ensures that every child's rbrjb runs.
        /// </summary>
        internal override bool ChangeParentChartNode(IChartNodeInt owner)
        {
            bool bStyleChanged = base.ChangeParentChartNode(owner);
            if (m_lineStyle == null) m_lineStyle = new LineStyle(this);
            if (m_itemNameTextStyle == null) m_itemNameTextStyle = new MapItemTitle(this);
            if (m_fill == null) m_fill = new Fill(this);
            return bStyleChanged | m_lineStyle.ChangeParentChartNode(this)
                                  | m_itemNameTextStyle.ChangeParentChartNode(this)
                                  | m_fill.ChangeParentChartNode(this);
        }

        #endregion
    }
}

/*
 * Holds the settings of the scale shown with a surface legend: its two dimensions, border color
 * and width, grid size, title position and visibility. Each public setter stores the value and
 * raises ExecPropertyChanged, with flag 16u for layout values and 0u for the border color. The
 * border color is kept twice, as a Color for the UI and a ColorRD for rendering; only the first is
 * serialized, and the second is rebuilt after deserialization. The SizeDoubleXY grid is a child
 * node owned by this object and disposed with it. Internal helpers divide sizes by a scale factor
 * to get pixels.
 */
using ElvaRo.RenderingDefinitions;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.Serialization;

namespace ElvaRo.WinForms.Charting.Views
{
    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [Description("LegendBox shows the series names and drawing styles in a box.")]
    public class LegendBoxSurfaces : ChartNode
    {
        #region private Fields
        /// <summary>
        /// Primary and secondary scale sizes before division by the scale factor; the defaults are
        /// 200 and 40.
        /// </summary>
        internal int m_iScaleSizeDim1 = 200;
        internal int m_iScaleSizeDim2 = 40;
        internal Color m_scaleBorderColorUI;
        internal int m_iScaleBorderWidth = 1;
        internal SizeDoubleXY m_sizeGrid;
        internal bool m_bDesigning = false; // a designer flag that SetSizeGrid never tests
        internal SurfaceLegendBoxTitlePosition m_surfaceScaleTitlePosition = SurfaceLegendBoxTitlePosition.Top;
        internal bool m_bVisible = true;
        #endregion

        #region Internal Calculated Fields
        /// <summary>
        /// Rendering copy of the border color. Its initializer runs before the constructor body, so
        /// Init derives the default UI color from black.
        /// </summary>
        [NonSerialized]
        internal ColorRD m_scaleBorderColor = ColorRD.Black;
        #endregion

        #region Event Handlers

        #endregion

        #region Constructors
        public LegendBoxSurfaces() :
            this(null) { }

        public LegendBoxSurfaces(LegendBoxBase legendBox)
            : base(legendBox)
        {
            Init();
        }

        /// <summary>
        /// The order matters: the grid is created first, then the UI color is taken from the
        /// ColorRD, which is already initialized.
        /// </summary>
        private void Init()
        {
            ResetSizeGrid();
            this.m_scaleBorderColorUI = this.m_scaleBorderColor.ToColor();
        }

        /// <summary>
        /// Any existing grid is disposed before a fresh 4 by 4 grid replaces it.
        /// </summary>
        private void ResetSizeGrid()
        {
            if (this.m_sizeGrid != null)
                this.m_sizeGrid.Dispose();
            this.m_sizeGrid = new SizeDoubleXY(this, 4, 4);
        }
        #endregion

        #region Public Properties

        [Description("Scale size in pixels, primary dimension")]
        public int ScaleSizeDim1
        {
            get { return this.m_iScaleSizeDim1; }
            set
            {
                this.m_iScaleSizeDim1 = value;
                ExecPropertyChanged(this, this, 16u, "");
            }
        }

        [Description("Scale size in pixels, secondary dimension")]
        public int ScaleSizeDim2
        {
            get { return this.m_iScaleSizeDim2; }
            set
            {
                this.m_iScaleSizeDim2 = value;
                ExecPropertyChanged(this, this, 16u, "");
            }
        }

        [Description("Scale border color")]
        public Color ScaleBorderColor
        {
            get { return this.m_scaleBorderColorUI; }
            set
            {
                this.SetScaleBorderColor(value);
                ExecPropertyChanged(this, this, 0u, "");
            }
        }

        [Description("Scale border width")]
        public int ScaleBorderWidth
        {
            get { return this.m_iScaleBorderWidth; }
            set
            {
                this.m_iScaleBorderWidth = value;
                ExecPropertyChanged(this, this, 16u, "");
            }
        }

        [Description("Scale grid size in pixels.")]
        public SizeDoubleXY SizeGrid
        {
            get { return this.m_sizeGrid; }
            set
            {
                SetScaleGrid(value);
                ExecPropertyChanged(this, this, 16u, "");
            }
        }

        [Description("Scale title position.")]
        public SurfaceLegendBoxTitlePosition TitlePosition
        {
            get { return this.m_surfaceScaleTitlePosition; }
            set
            {
                this.m_surfaceScaleTitlePosition = value;
                ExecPropertyChanged(this, this, 16u, "");
            }
        }

        [Description("Show/hide scale.")]
        public bool Visible
        {
            get { return this.m_bVisible; }
            set
            {
                this.m_bVisible = value;
                ExecPropertyChanged(this, this, 16u, "");
            }
        }
        #endregion

        #region Property Setter Methods
        /// <summary>
        /// Assigning the instance already held does not dispose it. A new grid is re-parented to
        /// this node. Null leaves the field null unless m_bDesigning is set, in which case a
        /// default grid is created.
        /// </summary>
        private void SetScaleGrid(SizeDoubleXY sizeGrid)
        {
            if (this.m_sizeGrid != null && this.m_sizeGrid != sizeGrid)
                this.m_sizeGrid.Dispose();
            this.m_sizeGrid = sizeGrid;
            if (this.m_sizeGrid != null) this.m_sizeGrid.ChangeParentChartNode(this);
            else if (m_bDesigning)
                ResetSizeGrid();
        }

        private void SetScaleBorderColor(Color scaleBorderColorUI)
        {
            this.m_scaleBorderColorUI = scaleBorderColorUI;
            this.m_scaleBorderColor = this.m_scaleBorderColorUI.ToColorRD();
        }
        #endregion

        /// <summary>
        /// Widths of zero or below give 0. Positive widths are divided by fScale, rounded and kept
        /// at least 1. For example, width 3 at scale 1.5 gives 2, and width 1 at scale 4 gives 1
        /// even though 0.25 rounds to 0.
        /// </summary>
        internal int GetScaleBorderWidth(float fScale)
        {
            if (this.m_iScaleBorderWidth <= 0)
                return 0;

            return Math.Max(1, MathRoutines.RoundToInt(this.m_iScaleBorderWidth / fScale));
        }

        /// <summary>
        /// Truncates rather than rounds: 200 at scale 1.5 gives 133, and at 0.5 gives 400. The
        /// secondary dimension below works the same way.
        /// </summary>
        internal int Dim1Size_to_pixelSize(float fScale)
        {
            return (int)(this.m_iScaleSizeDim1 / fScale);
        }

        internal int Dim2Size_to_pixelSize(float fScale)
        {
            return (int)(this.m_iScaleSizeDim2 / fScale);
        }

        /// <summary>
        /// Only the UI Color is serialized, so the ColorRD copy is rebuilt from it here.
        /// </summary>
        [OnDeserialized]
        void SetValuesOnDeserialized(StreamingContext c)
        {
            this.SetScaleBorderColor(this.m_scaleBorderColorUI);
        }

        /// <summary>
        /// The grid is disposed only on explicit disposal, but the reference is dropped in both
        /// cases.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.m_sizeGrid != null)
                this.m_sizeGrid.Dispose();
            this.m_sizeGrid = null;
            base.Dispose(disposing);
        }

        #region Public methods
        /// <summary>
        /// Returns an empty string, so wherever ToString is used for display this node shows no
        /// text.
        /// </summary>
        public override string ToString()
        {
            return "";
        }
        #endregion
    }
}

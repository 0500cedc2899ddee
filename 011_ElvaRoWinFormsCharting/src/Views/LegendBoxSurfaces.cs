using System;
using System.ComponentModel;

namespace ElvaRo.WinForms.Charting.Views
{
    /// <summary>
    /// LegendBox shows the series names and drawing styles in a box.
    /// </summary>
    /// <see cref="LegendBoxObject"></see>
    [Serializable]
    [TypeConverter(typeof(ElvaRo.WinForms.Charting.TypeConverters.GeneralTypeConverter))]
    [Description("LegendBox shows the series names and drawing styles in a box.")]
    public class LegendBoxSurfaces : ChartNode
    {
        #region Public properties

        /// <summary>
        /// Scale size (primary dimension).
        /// </summary>
        [DefaultValue(200)]
        [Description("Scale size in pixels, primary dimension")]
        public int ScaleSizeDim1
        {
            get
            {
                return m_iScaleSizeDim1;
            }
            set
            {
                m_iScaleSizeDim1 = value;
                // Resizing the scale requests the heavier ExtremeDrawingDataRelatedRedraw so that
                // draw data is rebuilt; the border colour uses only NormalRedraw.
                ysris(this, this, (uint)ChartEvents.ChartEventType.ExtremeDrawingDataRelatedRedraw);
            }
        }

        /// <summary>
        /// Scale size (secondary dimension).
        /// </summary>
        [DefaultValue(40)]
        [Description("Scale size in pixels, secondary dimension")]
        public int ScaleSizeDim2
        {
            get
            {
                return m_iScaleSizeDim2;
            }
            set
            {
                m_iScaleSizeDim2 = value;
                ysris(this, this, (uint)ChartEvents.ChartEventType.ExtremeDrawingDataRelatedRedraw);
            }
        }

        /// <summary>
        /// Scale border color.
        /// </summary>
        [DefaultValue(typeof(System.Drawing.Color), "Black")]
        [Description("Scale border color")]
        public System.Drawing.Color ScaleBorderColor
        {
            get
            {
                return m_scaleBorderColorUI;
            }
            set
            {
                // The setter stores both the UI colour and the rendering colour nvjis, which keeps
                // the two in step.
                setScaleBorderColor( value );
                // A colour change needs no rebuild of draw data, so a normal redraw is enough.
                ysris(this, this, (uint)ChartEvents.ChartEventType.NormalRedraw);
            }
        }

        /// <summary>
        /// Scale border width.
        /// </summary>
        [DefaultValue(1)]
        [Description("Scale border width")]
        public int ScaleBorderWidth
        {
            get
            {
                return m_iScaleBorderWidth;
            }
            set
            {
                m_iScaleBorderWidth = value;
                ysris(this, this, (uint)ChartEvents.ChartEventType.ExtremeDrawingDataRelatedRedraw);
            }
        }

        /// <summary>
        /// Scale grid size in pixels.
        /// </summary>
        [Description("Scale grid size in pixels.")]
        public SizeDoubleXY SizeGrid
        {
            get
            {
                return m_sizeGrid;
            }
            set
            {
                // The grid is replaced or re-attached before the redraw request so that the redraw
                // sees the new grid.
                setSizeGrid(value);
                ysris(this, this, (uint)ChartEvents.ChartEventType.ExtremeDrawingDataRelatedRedraw);
            }
        }


        /// <summary>
        /// Scale title position.
        /// </summary>
        [DefaultValue(SurfaceLegendBoxTitlePosition.Top)]
        [Description("Scale title position.")]
        public SurfaceLegendBoxTitlePosition TitlePosition
        {
            get
            {
                return m_surfaceScaleTitlePosition;
            }
            set
            {
                m_surfaceScaleTitlePosition = value;
                ysris(this, this, (uint)ChartEvents.ChartEventType.ExtremeDrawingDataRelatedRedraw);
            }
        }

        /// <summary>
        /// Show/hide scale.
        /// </summary>
        [DefaultValue(true)]
        [Description("Show/hide scale.")]
        public bool Visible
        {
            get
            {
                return m_bVisible;
            }
            set
            {
                m_bVisible = value;
                ysris(this, this, (uint)ChartEvents.ChartEventType.ExtremeDrawingDataRelatedRedraw);
            }
        }
        #endregion


        #region Private properties

        /// <summary>
        /// Scale size (primary dimension).
        /// </summary>
        internal int m_iScaleSizeDim1 = 200;

        /// <summary>
        /// Scale size (secondary dimension).
        /// </summary>
        internal int m_iScaleSizeDim2 = 40;

        /// <summary>
        /// Scale border color.
        /// </summary>
        internal System.Drawing.Color m_scaleBorderColorUI;

        /// <summary>
        /// Scale border color.
        /// </summary>
        [System.NonSerialized]
        internal ElvaRo.RenderingDefinitions.ColorRD nvjis = ElvaRo.RenderingDefinitions.ColorRD.Black;

        /// <summary>
        /// Scale border width.
        /// </summary>
        internal int m_iScaleBorderWidth = 1;

        /// <summary>
        /// Scale grid size.
        /// </summary>
        internal SizeDoubleXY m_sizeGrid;

        /// <summary>
        /// Scale title position.
        /// </summary>
        internal SurfaceLegendBoxTitlePosition m_surfaceScaleTitlePosition = SurfaceLegendBoxTitlePosition.Top;

        /// <summary>
        /// Scale visible.
        /// </summary>
        internal bool m_bVisible = true;

        #endregion


        #region Constructors and initializators

        /// <summary>
        /// Initializes a new instance of the <see cref="LegendBoxSurfaces"></see> class.
        /// </summary>
        public LegendBoxSurfaces() : this(null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LegendBoxSurfaces"></see> class.
        /// </summary>
        /// <param name="legendBox">Parent object.</param>
        public LegendBoxSurfaces(LegendBoxBase legendBox) : base(legendBox)
        {
            initialize();
        }


        #region Initializators

        /// <summary>
        /// Initialize.
        /// </summary>
        private void initialize()
        {
            initializeInternal0();
            // The UI colour is taken from the default rendering colour Black, so the two fields
            // start out matching.
            m_scaleBorderColorUI = global::tcwxo.hqdsy(nvjis);
        }

        /// <summary>
        /// Internal initialized.
        /// </summary>
        private void initializeInternal0()
        {
            // A grid that is already present is disposed before a new one is created, so repeated
            // initialization does not leave an old grid undisposed.
            if (m_sizeGrid != null)
            {
                m_sizeGrid.Dispose();
            }

            // The default grid is 4 by 4 pixels and is owned by this object.
            m_sizeGrid = new SizeDoubleXY(this, 4, 4);
        }
        #endregion
        #endregion


        #region Setters and event additors
        #region Setters

        /// <summary>
        /// Set.
        /// </summary>
        private void setSizeGrid(SizeDoubleXY _value)
        {
            // The old grid is disposed only when a different instance is passed in; assigning the
            // same instance again keeps it alive.
            if (m_sizeGrid != null && m_sizeGrid != _value)
            {
                m_sizeGrid.Dispose();
            }
            m_sizeGrid = _value;

            if (m_sizeGrid != null)
            {
                // The new grid is attached to this object as its owner.
                m_sizeGrid.ysrit(this);
            }
            else
            {
                // Assigning null does not leave the grid empty; it is replaced with a fresh 4 by 4
                // default.
                initializeInternal0();
            }
        }

        /// <summary>
        /// Set.
        /// </summary>
        private void setScaleBorderColor(System.Drawing.Color _value)
        {
            m_scaleBorderColorUI = _value;
            nvjis = global::tcwxo.hqdsx(m_scaleBorderColorUI);
        }
        #endregion
        #endregion


        #region Deserializator and finalizer

        /// <summary>
        /// Deserializer.
        /// </summary>
        /// <param name="context">A <see cref="StreamingContext"></see> that indicates in which context the deserialization has been called and provides additional context information.</param>
        [System.Runtime.Serialization.OnDeserialized()]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            // After loading, nvjis is not serialized, so it is recomputed from the stored UI
            // colour; without this step it would keep its field default Black.
            setScaleBorderColor(m_scaleBorderColorUI);
        }
        #endregion


        #region Dispose

        /// <summary>
        /// Dispose.
        /// </summary>
        /// <param name="disposing">Indicates whether this is related to 'Dispose' (True) or finalizer (False).</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The grid is disposed only on an explicit Dispose, but the reference is cleared
                // in both the Dispose and the finalizer path.
                m_sizeGrid.Dispose();
            }
            m_sizeGrid = null;

            base.Dispose(disposing);
        }
        #endregion
        

        #region ToString

        /// <summary>
        /// ToString component.
        /// </summary>
        /// <returns>Empty string.</returns>
        public override string ToString()
        {
            // An empty string is returned, so this node shows no text label where ToString is
            // used.
            return "";
        }
        #endregion
    }
}

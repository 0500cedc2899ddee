// IntensitySeriesBase: the base of IntensityGridSeries and IntensityMeshSeries, with its settings
// fields and their creation.
namespace ElvaRo.WinForms.Charting.SeriesXY
{
    using ElvaRo.WinForms.Charting.Titles;
    using ElvaRo.WinForms.Charting.Views.ViewXY;
    using System;
    using System.ComponentModel;

    /// <summary>
    /// Base class of the intensity series (grid and mesh): their title and the hooks through which
    /// each reports its data range and prepares its data for a view.
    /// </summary>
    [Serializable]
    [Description("Base class of the intensity series.")]
    public abstract class IntensitySeriesBase : SeriesBaseXY
    {
        // Draw state that the chart reads under these names; the comments give the descriptive names.
        [NonSerialized] internal bool[] naucn = new bool[] { true, true }; // m_aHasPointsChangedSinceLastDrawdataUpdate
        [NonSerialized] internal System.Collections.Generic.List<gtayy> naugd = new System.Collections.Generic.List<gtayy>(); // m_ddWireframe0 (PagedDrawData = gtayy)
        [NonSerialized] internal System.Collections.Generic.List<gtayy> naugf = new System.Collections.Generic.List<gtayy>(); // m_aDDContourLines0
        [NonSerialized] internal System.Collections.Generic.List<gtayy> naugh = new System.Collections.Generic.List<gtayy>(); // m_ddNodes0
        [NonSerialized] internal ElvaRo.RenderingEngine.DrawData nauge; // m_ddWireframe1
        [NonSerialized] internal System.Collections.Generic.List<ElvaRo.RenderingDefinitions.BatchTextDrawItem> naugz; // m_aDDContourLabels0
        [NonSerialized] internal System.Collections.Generic.List<ElvaRo.RenderingEngine.DrawData> naugg; // m_aDDContourLines1
        [NonSerialized] internal System.Collections.Generic.List<ElvaRo.RenderingDefinitions.BatchTextDrawItem> nauha; // m_aDDContourLabels1
        [NonSerialized] internal ElvaRo.RenderingEngine.DrawData naugi; // m_ddNodes1
        [NonSerialized] internal int naugr; // m_iVertexStrideSize
        // The intensity fill's draw data and static surface buffers (the intensity pass reads them).
        [NonSerialized] internal System.Collections.Generic.List<gtayy> m_ddIntensity0 = new System.Collections.Generic.List<gtayy>();
        [NonSerialized] internal ElvaRo.RenderingEngine.DrawData m_ddIntensity1;
        [NonSerialized] internal System.Collections.Generic.List<gtayy> m_ddIntensityCross0 = new System.Collections.Generic.List<gtayy>();
        [NonSerialized] internal ElvaRo.RenderingEngine.DrawData m_ddIntensityCross1;
        [NonSerialized] internal object m_vbStaticSurface0;
        [NonSerialized] internal object m_vbStaticSurface1;
        [NonSerialized] internal object m_ibStaticSurface0;
        [NonSerialized] internal object m_ibStaticSurface1;
        [NonSerialized] internal object m_ibStaticSurfaceCross0;
        [NonSerialized] internal object m_ibStaticSurfaceCross1;
        internal bool m_intensityGridIsTooBig;
        internal bool m_bColorInterpolation;
        // The legend box's value labels of the palette (LegendBoxLayoutCalculator reads them).
        internal string m_strLegendBoxValuesFormat = "0.0";
        internal AxisValueType m_valueType = AxisValueType.Number;
        // IntensityGridSeries' fast value arrays and cursor/texture state.
        internal System.Collections.Generic.List<System.Collections.Generic.List<IntensityPoint>> m_aFastValuesData;
        internal int[][] m_aFastColorsData;
        internal IntensityGridValuesDataOrder m_fastDataOrder = IntensityGridValuesDataOrder.ColumnsRows;
        internal float m_fColorInterpolationOffsetX;
        internal float m_fColorInterpolationOffsetY;
        internal int m_iLastTexture = -1;
        internal bool m_bLastTransponedBitmapData;
        internal bool m_bPixelDDNeedUpdate = true;
        // Grid size and the cursor state.
        internal int m_iSizeX;
        internal int m_iSizeY;
        [NonSerialized] internal ElvaRo.RenderingDefinitions.PointFloat[][] m_renderingPoints;
        internal int m_iCursoredCol = -1;
        internal int m_iCursoredRow = -1;
        internal float m_fCursoredCellWidth;
        internal float m_fCursoredCellHeight;
        internal double m_dCursoredValue;
        internal ElvaRo.RenderingDefinitions.ColorRD m_colorCursored;
        /// <summary>
        /// Series title.
        /// </summary>
        internal SeriesTitle m_title;
        // Settings (the chart's intensity passes read them).
        internal ValueRangePalette m_palette;
        internal IntensityFillStyle m_fillStyle = IntensityFillStyle.Paletted;
        internal ElvaRo.RenderingDefinitions.ColorRD m_toneColor = ElvaRo.RenderingDefinitions.ColorRD.Green;
        internal SurfaceWireframeType m_wireframeType = SurfaceWireframeType.None;
        internal LineStyle m_lineStyleWireframe;
        internal ContourLineTypeXY m_contourLineType = ContourLineTypeXY.None;
        internal LineStyle m_contourLineStyle;
        internal ContourLineLabels m_contourLabelsOptions;
        internal double m_dFastContourZoneRange = 5;
        internal bool m_bUseCrossTriangulating;
        internal IntensitySeriesStencil m_intensitySeriesStencil;
        internal int m_staticSurfaceDrawDataType;

        /// <summary>
        /// Intensity data, indexed [x column, y row].
        /// </summary>
        internal IntensityPoint[,] m_data;

        internal bool m_bFullInterpolation;
        internal bool m_bShowNodes;
        internal ElvaRo.RenderingDefinitions.IntensitySeriesOptimization m_optimization;

        // The public data surface that ZoomBar (copies these from series to series, then calls InvalidateData) and the trader's
        // Heatmap and data cursor (SetSize, Data, ValueRangePalette, WireframeType, ContourLineType, Title, GetDataValue) use,
        // over the fields above.

        /// <summary>Value-range palette.</summary>
        [Description("Value-range palette.")]
        public ValueRangePalette ValueRangePalette
        {
            get { return m_palette; }
            set
            {
                if (m_palette == value || value == null)
                    return;
                m_palette = value;
                m_palette.ChangeParentChartNode(this);
                ExecPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>Number of data columns (X).</summary>
        [Description("Number of data columns (X).")]
        public int SizeX
        {
            get { return m_iSizeX; }
            set { m_iSizeX = value; }
        }

        /// <summary>Number of data rows (Y).</summary>
        [Description("Number of data rows (Y).")]
        public int SizeY
        {
            get { return m_iSizeY; }
            set { m_iSizeY = value; }
        }

        /// <summary>
        /// Sets the data size (columns, rows); Data is then assigned with an array of that size.
        /// </summary>
        public void SetSize(int sizeX, int sizeY)
        {
            m_iSizeX = sizeX;
            m_iSizeY = sizeY;
        }

        /// <summary>Fill style.</summary>
        [Description("Fill style.")]
        public IntensityFillStyle Fill
        {
            get { return m_fillStyle; }
            set
            {
                m_fillStyle = value;
                ExecPropertyChanged(this, this, 32u, "");
            }
        }

        /// <summary>Wireframe type.</summary>
        [Description("Wireframe type.")]
        public SurfaceWireframeType WireframeType
        {
            get { return m_wireframeType; }
            set
            {
                m_wireframeType = value;
                ExecPropertyChanged(this, this, 32u, "");
            }
        }

        /// <summary>Contour line type.</summary>
        [Description("Contour line type.")]
        public ContourLineTypeXY ContourLineType
        {
            get { return m_contourLineType; }
            set
            {
                m_contourLineType = value;
                ExecPropertyChanged(this, this, 32u, "");
            }
        }

        /// <summary>Full interpolation.</summary>
        [Description("Full interpolation.")]
        public bool FullInterpolation
        {
            get { return m_bFullInterpolation; }
            set
            {
                m_bFullInterpolation = value;
                ExecPropertyChanged(this, this, 32u, "");
            }
        }

        /// <summary>Show nodes.</summary>
        [Description("Show nodes.")]
        public bool ShowNodes
        {
            get { return m_bShowNodes; }
            set
            {
                m_bShowNodes = value;
                ExecPropertyChanged(this, this, 32u, "");
            }
        }

        /// <summary>Performance optimization (the engine's enum; only ZoomBar copies it).</summary>
        internal ElvaRo.RenderingDefinitions.IntensitySeriesOptimization Optimization
        {
            get { return m_optimization; }
            set
            {
                m_optimization = value;
                ExecPropertyChanged(this, this, 32u, "");
            }
        }

        /// <summary>
        /// The data, indexed [column (X), row (Y)]. InvalidateData makes the chart take new values.
        /// </summary>
        [Description("The data, indexed [column (X), row (Y)].")]
        public IntensityPoint[,] Data
        {
            get { return m_data; }
            set
            {
                m_data = value;
                if (value != null)
                {
                    m_iSizeX = value.GetLength(0);
                    m_iSizeY = value.GetLength(1);
                }
            }
        }

        /// <summary>
        /// Value of the data point at column (X) i, row (Y) j.
        /// </summary>
        public double GetDataValue(int i, int j)
        {
            return m_data[i, j].Value;
        }

        /// <summary>
        /// Series title (created by CreateTitle).
        /// </summary>
        [Description("Series title.")]
        public SeriesTitle Title
        {
            get { return m_title; }
        }

        internal override SeriesTitle GetSeriesTitle()
        {
            return m_title;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        protected IntensitySeriesBase()
            : base()
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner">The ViewXY object that owns the series.</param>
        protected IntensitySeriesBase(ViewXY owner)
            : base(owner)
        {
        }

        protected override void Construct()
        {
            base.Construct();
            // The title is created here as the sibling bases do (BlockSeriesBase/PointLineSeriesBase Construct): IntensityGridSeries'
            // and IntensityMeshSeries' Construct set its text right after this.
            CreateTitle();
            m_palette = new ValueRangePalette(this);
            m_lineStyleWireframe = new LineStyle(this);
            m_contourLineStyle = new LineStyle(this);
            m_contourLabelsOptions = new ContourLineLabels(this);
            m_intensitySeriesStencil = new IntensitySeriesStencil(this);
        }

        protected override void CreateTitle()
        {
            base.CreateTitle();
            if (m_title != null)
            {
                m_title.Dispose();
            }
            m_title = new SeriesTitle(this);
        }

        /// <summary>
        /// Clears the intensity data.
        /// </summary>
        public override void Clear()
        {
            m_data = null;
            FreeDrawData(false);
        }

        /// <summary>
        /// Gets the X, Y and value ranges of the data; false when the series holds no data.
        /// </summary>
        public virtual bool GetMinimumsAndMaximums(out double minX, out double maxX, out double minY, out double maxY,
            out double minValue, out double maxValue)
        {
            minX = maxX = minY = maxY = minValue = maxValue = 0;
            return false;
        }

        /// <summary>
        /// Prepares the data for the visible X range and the size of the view.
        /// </summary>
        internal virtual void anbbk(double dWindowMinX, double dWindowMaxX, int viewIndex, float fViewSizeX, float fViewSizeY)
        {
        }

        // The draw-data hooks the intensity pass calls: PagedDrawData = gtayy (Contains = jdtso), m_activeAxisRange =
        // AxisX.navbu, m_ddWireframe0/m_ddNodes0/m_aDDContourLines0 = naugd/naugh/naugf.

        /// <summary>
        /// Rebuilds the draw data of the sweep page for the X range and the Y axis segment.
        /// </summary>
        internal virtual void RebuildDrawData(double xAxisMin, double xAxisMax, int sweepPageIndex, float graphSegmentTop, float graphSegmentHeight)
        {
        }

        /// <summary>
        /// Returns the page whose axis range holds the active X range; if none does, a page is
        /// appended to every page list, so one index is valid in each.
        /// </summary>
        internal int GetAndAddActivePageIndex()
        {
            for (int i = 0; i < m_ddIntensity0.Count; ++i)
            {
                if (m_ddIntensity0[i].jdtso(m_axisX.navbu))
                    return i;
            }
            m_ddIntensity0.Add(new gtayy(m_axisX.navbu));
            m_ddIntensityCross0.Add(new gtayy(m_axisX.navbu));
            naugd.Add(new gtayy(m_axisX.navbu));
            naugh.Add(new gtayy(m_axisX.navbu));
            naugf.Add(new gtayy(m_axisX.navbu));
            return m_ddIntensity0.Count - 1;
        }

        /// <summary>
        /// A reference point may lie between the segments of stacked Y axes: limits its Y
        /// coordinate to the segment of the series' own Y axis (engine-point form).
        /// </summary>
        /// <summary> The same limit on the public point (IntensityGridSeries' cursor search). </summary>
        internal void GetGrapAreaAndLimitPosOnYStackSegmentIfNecessary(Lcal axisRange, ref ElvaRo.WinForms.Charting.PointFloat refPos)
        {
            ElvaRo.RenderingDefinitions.PointFloat pos = refPos.PointToPointRD();
            GetGrapAreaAndLimitPosOnYStackSegmentIfNecessary(axisRange, ref pos);
            refPos = pos.PointRDToPoint();
        }

        internal void GetGrapAreaAndLimitPosOnYStackSegmentIfNecessary(Lcal axisRange, ref ElvaRo.RenderingDefinitions.PointFloat refPos)
        {
            float segmentTop, segmentHeight;
            if (m_axisY == null || !m_axisY.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight))
                return;
            if (refPos.Y < segmentTop)
                refPos.Y = segmentTop;
            else if (refPos.Y > segmentTop + segmentHeight)
                refPos.Y = segmentTop + segmentHeight;
        }

        /// <summary>
        /// Rebuilds the draw data of the additive and subtractive stencil areas.
        /// </summary>
        internal void InvalidateStencil()
        {
            if (m_intensitySeriesStencil == null)
                return;
            foreach (var area in m_intensitySeriesStencil.m_listAdditiveStencilData)
                area.ProcessStencil();
            foreach (var area in m_intensitySeriesStencil.m_listSubtractiveStencilData)
                area.ProcessStencil();
        }

        /// <summary>
        /// True when the fill or the contour lines are drawn by the intensity effect: paletted or
        /// toned fill, or the fast contour zones.
        /// </summary>
        internal bool NeedsAnEffect()
        {
            return m_fillStyle == IntensityFillStyle.Paletted || m_fillStyle == IntensityFillStyle.Toned
                || m_contourLineType == ContourLineTypeXY.FastColorZones || m_contourLineType == ContourLineTypeXY.FastPalettedZones;
        }
    }
}

/*
 * Defines an XY chart view that owns its axes, all of its series collections and its helper option
 * objects, keeping each in a field and mirroring it into a dependency property through
 * SetCurrentValue. Both constructors run Init, which builds the option objects first and then
 * assigns a fresh empty collection for every series kind, both axis kinds and the legend boxes.
 * The Attach*Object methods swap an option object in: they dispose the old one only if it differs,
 * let the new one take ownership through SetSubNodeOwners, and build a default when given null.
 * The query methods copy series from several collections into a new list, treating a null
 * collection as empty, and the X-axis filters call SetSubNodeOwners on series whose m_axisX is
 * null before comparing.
 */
namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
{
    #region import

    using ElvaRo.RenderingDefinitions;
    using ElvaRo.WPF.ChartingMVVM.Axes;
    using ElvaRo.WPF.ChartingMVVM.DataCursor;
    using ElvaRo.WPF.ChartingMVVM.Maps;
    using ElvaRo.WPF.ChartingMVVM.SeriesXY;
    using ElvaRo.WPF.ChartingMVVM.TypeConverters;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Windows;

    #endregion import

    /// <summary>
    ///  XY series rendering object.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("XY graph view. Allows super-fast data visualization in XY graph.")]
    public partial class ViewXY : View2D
    {
        #region snapshot variables

        #region base variables   

        /// <summary>
        /// Per-instance id that Init takes from d_IdViewXYCount and then increments, so two views
        /// built one after the other get ids that differ by one.
        /// </summary>
        internal Int32 d_IdViewXY;
        internal PointInt m_pointMouseZoomCurrent;
        internal int m_iPreviousTimerRoundYAxisCount;
        internal int m_iPreviousTimerRoundXAxisCount;
        internal ElvaRo.WPF.ChartingMVVM.PointInt m_pointPanStart;
        #endregion base variables

        #region objects

        /// <summary>
        /// Mouse-down pixel position; NonSerialized like the other per-session mouse and drag state
        /// below, so none of it is written out with the view.
        /// </summary>
        [NonSerialized] internal int m_iMouseDownX;
        [NonSerialized] internal int m_iMouseDownY;
        [NonSerialized] private SeriesBaseXY m_cCalcVisibleSeriesNSOnly;
        [NonSerialized] private PointFloat m_pointDragStart;
        [NonSerialized] private PointFloat m_pointDragEnd;
        [NonSerialized] private PointFloat m_pointDragStartOffset;
        [NonSerialized] private PointFloat m_pointDragEndOffset;
        [NonSerialized] internal AxisY m_calcRangeOwner;
        [NonSerialized] internal AxisX m_calcRangeOwnerX;
        /// <summary>
        /// The X and Y dirty flags start false for every new instance because of these
        /// initializers.
        /// </summary>
        [NonSerialized] bool m_bAxisXDirty = false;
        [NonSerialized] bool m_bAxisYDirty = false;
        internal int m_iCountVisibleSeries;
        [NonSerialized] internal Int32 m_iAxisViewYDirty;
        /// <summary>
        /// Owned zoom and pan options, replaced only through CreateZoomPanOptions or
        /// AttachZoomPanOptionsObject, both of which dispose a differing previous instance first.
        /// </summary>
        internal ZoomPanOptions m_zoomPanOptions;
        /// <summary>
        /// Created fresh in Init, so zoom history is not carried through serialization.
        /// </summary>
        [NonSerialized] ZoomHistory m_zoomHistory;
        [NonSerialized] internal bool m_bActualMouseEnter, m_bActualMouseLeave;
        [NonSerialized] internal GraphSegmentInfo m_GraphSegmentInfo;
        [NonSerialized] internal float m_fIOChartTitleHeigth;
        [NonSerialized] internal RectangleRD m_rectEmptyAxes, m_rectEmptyAxesTemp;

        //for preprocessing: these can be calculated in any order, and not in order of lists
        [NonSerialized] internal IList<SeriesBaseXY> m_listVisibleSeriesSorted;
        // The list of all series, which Dispose (ViewXY.FreeAndDispose) clears.
        [NonSerialized] internal IList<SeriesBaseXY> m_renderDataCache;
        // Read and written only by the chart.
        [NonSerialized] internal int m_iLastYAxisCount, m_iLastXAxisCount;
        [NonSerialized]
        internal int m_iListVisibleSeriesSortedCount, m_iListVisibleSeriesSortedCountFirstAxisY;
        [NonSerialized] internal bool m_bFirstDraw;

        /// <summary>
        /// Bar options, kept in step with BarViewOptionsProperty by CreateBarViewOptions and
        /// replaced through AttachBarViewOptionsObject.
        /// </summary>
        internal BarViewOptions m_barViewOptions;
        /// <summary>
        /// Axis layout, replaced through AttachAxisLayoutObject; when that method receives null it
        /// also calls FreeAxesDrawData.
        /// </summary>
        internal AxisLayout m_axisLayout;
        internal bool m_bDropOldSeriesData;
        internal bool m_bDropOldEventMarkers;
        [NonSerialized] internal int m_iBarSeriesVisibleCount;
        [NonSerialized] internal int m_iStockSeriesCount;
        internal Map m_map;
        internal AutoLabelLocator m_autoLabelLocator;
        internal bool m_bAutoSpaceLegendBoxes;
        /// <summary>
        /// Jagged arrays indexed first by an outer slot, then by item.
        /// </summary>
        [NonSerialized] internal ElvaRo.WPF.ChartingMVVM.Maps.MapItem[][] m_aMapItems;
        [NonSerialized] internal ElvaRo.WPF.ChartingMVVM.Maps.Line[][] m_aMapLines;
        #endregion  objects

        #region event handlers

        /// <summary>
        /// Private delegate backing fields for the zoom, pan and Y-axis-gap events; NonSerialized
        /// keeps the subscribers out of the serialized view.
        /// </summary>
        [NonSerialized] private BeforeZoomingEventHandler m_eventBeforeZooming;
        [NonSerialized] private BeforePanningEventHandler m_eventBeforePanning;
        [NonSerialized] private ZoomedEventHandler m_eventZoomed;
        [NonSerialized] private PannedEventHandler m_eventPanned;
        [NonSerialized] private YAxisGapChangedEventHandler m_eventYAxisGapChanged;
        #endregion event handlers

        /// <summary>
        /// Created by CreateDataCursor during Init, before any collection is assigned.
        /// </summary>
        internal DataCursorXY m_dataCursor;
        [NonSerialized] internal int m_iMouseMoveXLast;
        [NonSerialized] internal int m_iMouseMoveYLast;

        #region indicators

        /// <summary>
        /// The capacity of 10 is only an initial allocation; the stack grows past it when more
        /// range-change lists are pushed.
        /// </summary>
        [NonSerialized]
        private Stack<List<RangeChangeInfo>> m_stackRangeInfos = new Stack<List<RangeChangeInfo>>(10);
        /// <summary>
        /// Defaults to true; EnableParallelComputationForSampleDataBlockSeries is the public
        /// setter.
        /// </summary>
        internal bool m_bUseMultithreadingForBlockSeries = true;
        #endregion

        #endregion snapshot variables


        #region variables

        //rendering thread safety
        [NonSerialized]
        internal bool m_bIsRendering = true;
        /// <summary>
        /// Starts at the origin with float.MinValue width and height rather than zero.
        /// </summary>
        [NonSerialized]
        internal RectangleRD m_rectAllSeriesRangePixelsForVerticalTitles = new RectangleRD(0f, 0f, float.MinValue, float.MinValue);

        private Random m_randomizer = new Random();

        /// <summary>
        /// Init assigns another new empty list as well, so every constructed view starts with no
        /// persistent layers.
        /// </summary>
        [NonSerialized]
        internal List<PersistentSeriesRenderingLayerBase> m_listPersistentSeriesRenderingLayers = new List<PersistentSeriesRenderingLayerBase>();
        /// <summary>
        /// A new Stopwatch is stopped and reads zero elapsed time until Start is called on it.
        /// </summary>
        [NonSerialized]
        Stopwatch m_stopWatchForFreeformPointLineUpdateDelay = new Stopwatch();
        [NonSerialized]
        internal int m_iActualMouseMoveX = int.MinValue, m_iActualMouseMoveY = int.MinValue;

        #region list objects

        internal AxisYCollection m_listYAxes;
        internal AxisXCollection m_listXAxes;
        internal AnnotationXYCollection m_listAnnotations;
        /// <summary>
        /// A few collections get an initializer here, but Init then assigns a new collection
        /// through the matching public property for every kind.
        /// </summary>
        internal PointLineSeriesCollection m_listPointLineSeries = new PointLineSeriesCollection();
        internal FreeformPointLineSeriesCollection m_listFreeformPointLineSeries;
        internal SampleDataSeriesCollection m_listSampleDataSeries;
        internal SampleDataBlockSeriesCollection m_listSampleDataBlockSeries;
        internal LiteLineSeriesCollection m_listLiteLineSeries;
        internal LiteFreeformLineSeriesCollection m_listLiteFreeformLineSeries;
        internal DigitalLineSeriesCollection m_listDigitalLineSeries;
        internal StockSeriesCollection m_listStockStickSeries = new StockSeriesCollection();
        internal LineCollectionCollection m_listLineCollections;
        internal IntensityGridSeriesCollection m_listIntensityGridSeries;
        internal IntensityMeshSeriesCollection m_listIntensityMeshSeries = new IntensityMeshSeriesCollection();
        internal HighLowSeriesCollection m_listHighLowSeries = new HighLowSeriesCollection();
        internal AreaSeriesCollection m_listAreaSeries = new AreaSeriesCollection();
        internal ConstantLineCollection m_listConstantLineSeries = new ConstantLineCollection();
        internal BandCollection m_listBands;
        internal BarSeriesCollection m_listBarSeries;
        internal PolygonSeriesCollection m_listPolygonSeries;
        internal ImageLayerCollection m_listImageLayers;
        internal bool m_bApplyZIndex;
        internal LineSeriesCursorCollection m_listCursors;
        internal ChartEventMarkerCollection m_listChartEventMarkers;
        internal LegendBoxXYCollection m_listLegendBoxes;
        #endregion list objects

        #endregion variables

        /// <summary>
        /// Initializes a new instance of ViewXY class
        /// </summary>
        public ViewXY()
            : base()
        {
            // Init runs after the base constructor, so the base View2D state exists before the
            // option objects and collections are built.
            Init();
        }

        /// <summary>
        /// Initializes a new instance of ViewXY class with parent chart
        /// </summary>
        public ViewXY(LightningChart owner)
            : base(owner)
        {
            // Same setup as the parameterless constructor; the owner goes to the base class before
            // Init runs.
            Init();
        }

        private void Init()
        {
            // Zoom history is rebuilt on every Init because the field is NonSerialized.
            m_zoomHistory = new ZoomHistory();
            d_IdViewXY = d_IdViewXYCount++;
            // On a fresh instance these option fields are still null, so each Create* method skips
            // disposal and only builds the object and publishes it to its dependency property.
            CreateZoomPanOptions();
            CreateAutoLabelLocator();
            CreateBarViewOptions();
            CreateAxisLayout();
            CreateBorder();
            CreateDataCursor();
            // Collections are assigned through their public properties rather than written
            // straight into the m_list fields.
            this.Maps = new Map();
            // Replaces the list from the field initializer with another empty one.
            m_listPersistentSeriesRenderingLayers = new List<PersistentSeriesRenderingLayerBase>();
            this.Annotations = new AnnotationXYCollection();
            this.AreaSeries = new AreaSeriesCollection();
            this.Bands = new BandCollection();
            this.BarSeries = new BarSeriesCollection();
            this.ChartEventMarkers = new ChartEventMarkerCollection();
            this.ConstantLines = new ConstantLineCollection();
            this.FreeformPointLineSeries = new FreeformPointLineSeriesCollection();
            this.HighLowSeries = new HighLowSeriesCollection();
            this.IntensityGridSeries = new IntensityGridSeriesCollection();
            this.IntensityMeshSeries = new IntensityMeshSeriesCollection();
            this.LineCollections = new LineCollectionCollection();
            this.LineSeriesCursors = new LineSeriesCursorCollection();
            this.PointLineSeries = new PointLineSeriesCollection();
            this.PolygonSeries = new PolygonSeriesCollection();
            this.SampleDataSeries = new SampleDataSeriesCollection();
            this.SampleDataBlockSeries = new SampleDataBlockSeriesCollection();
            this.LiteLineSeries = new LiteLineSeriesCollection();
            this.LiteFreeformLineSeries = new LiteFreeformLineSeriesCollection();
            this.DigitalLineSeries = new DigitalLineSeriesCollection();
            this.StockSeries = new StockSeriesCollection();
            // Axes are assigned after all series collections.
            this.XAxes = new AxisXCollection();
            this.YAxes = new AxisYCollection();
            this.LegendBoxes = new LegendBoxXYCollection();
        }


        /// <summary>
        /// Creates the borders object and resizes the inner borders.
        /// </summary>
        internal override void Initialize()
        {
            // The base class initializes first, and anapv runs only after that.
            base.Initialize();
            anapv();
        }
        /// <summary>
        /// Creates a new zoom and pan options.
        /// </summary>
        protected override void CreateZoomPanOptions()
        {
            // Disposes the previous options so that replacing them releases the old instance.
            if (m_zoomPanOptions != null)
                m_zoomPanOptions.Dispose();
            m_zoomPanOptions = new ZoomPanOptions(this);
            // SetCurrentValue changes the property's effective value without replacing its value
            // source, so an existing binding on ZoomPanOptionsProperty is not cleared.
            SetCurrentValue(ZoomPanOptionsProperty, m_zoomPanOptions);
        }

        /// <summary>
        /// Creates a new title automated placement.
        /// </summary>
        private void CreateAutoLabelLocator()
        {
            // Same dispose, create and publish pattern as CreateZoomPanOptions, applied to the
            // automatic title placement object.
            if (m_autoLabelLocator != null)
                m_autoLabelLocator.Dispose();
            m_autoLabelLocator = new AutoLabelLocator(this);
            SetCurrentValue(TitlesAutoPlacementProperty, m_autoLabelLocator);
        }

        /// <summary>
        /// Creates a new bar view options.
        /// </summary>
        private void CreateBarViewOptions()
        {
            if (m_barViewOptions != null)
                m_barViewOptions.Dispose();
            m_barViewOptions = new BarViewOptions(this);
            SetCurrentValue(BarViewOptionsProperty, m_barViewOptions);
        }
        /// <summary>
        /// The margin border is a ThinBorderXY bound to this view; any previous border is disposed
        /// first.
        /// </summary>
        private void CreateBorder()
        {
            if (m_tbMarginBorder != null)
                m_tbMarginBorder.Dispose();
            m_tbMarginBorder = new ThinBorderXY(this);
            SetCurrentValue(BorderProperty, m_tbMarginBorder as ThinBorderXY);
        }
        /// <summary>
        /// Creates a new Y-Axis.
        /// </summary>
        /// <returns></returns>
        private AxisY CreateYAxis()
        {
            // Creates and publishes the Y-axis collection only on first use; after that each call
            // appends one new AxisY bound to this view and returns it.
            if (m_listYAxes == null)
            {
                m_listYAxes = new AxisYCollection();
                SetCurrentValue(YAxesProperty, m_listYAxes);
            }
            AxisY newAxis = new AxisY(this);
            m_listYAxes.Add(newAxis);
            return newAxis;
        }
        /// <summary>
        /// Creates a new X-Axis.
        /// </summary>
        /// <returns></returns>
        private AxisX CreateXAxis()
        {
            if (m_listXAxes == null)
            {
                // Here only the dependency property receives the new collection, and the axis is
                // then added through the XAxes property rather than through m_listXAxes.
                SetCurrentValue(XAxesProperty, new AxisXCollection());
            }
            AxisX newAxis = new AxisX(this);
            XAxes.Add(newAxis);
            return newAxis;
        }

        /// <summary>
        /// Creates a new axis layout
        /// </summary>
        private void CreateAxisLayout()
        {
            // Disposes any existing layout before building a default AxisLayout bound to this
            // view.
            if (m_axisLayout != null)
                m_axisLayout.Dispose();
            m_axisLayout = new AxisLayout(this);
            SetCurrentValue(AxisLayoutProperty, m_axisLayout);
        }

        /// <summary>
        /// Disposes the current layout only when a different object arrives, so reattaching the
        /// same instance keeps it alive and just calls SetSubNodeOwners again. A non-null value is
        /// adopted as the view's layout; null falls back to a default layout.
        /// </summary>
        private void AttachAxisLayoutObject(AxisLayout value)
        {
            if (m_axisLayout != null && m_axisLayout != value)
                m_axisLayout.Dispose();
            m_axisLayout = value;
            if (m_axisLayout != null)
                m_axisLayout.SetSubNodeOwners(this);
            else
            {
                // m_axisLayout is already null at this point, so CreateAxisLayout disposes
                // nothing, and FreeAxesDrawData runs only after the replacement layout exists.
                CreateAxisLayout();
                FreeAxesDrawData();
            }
        }
        /// <summary>
        /// Same swap rule as AttachAxisLayoutObject: a differing old object is disposed, a new one
        /// is adopted, and null leads to a default BarViewOptions without freeing any axis data.
        /// </summary>
        private void AttachBarViewOptionsObject(BarViewOptions value)
        {
            if (m_barViewOptions != null && m_barViewOptions != value)
                m_barViewOptions.Dispose();
            m_barViewOptions = value;
            if (m_barViewOptions != null)
                m_barViewOptions.SetSubNodeOwners(this);
            else
            {
                CreateBarViewOptions();
            }
        }
        /// <summary>
        /// Border version of the same pattern; null falls back to CreateBorder, which builds a new
        /// ThinBorderXY.
        /// </summary>
        private void attachTBMBObject(ThinBorderXY value)
        {
            if (m_tbMarginBorder != null && m_tbMarginBorder != value)
                m_tbMarginBorder.Dispose();
            m_tbMarginBorder = value;
            if (m_tbMarginBorder != null)
                m_tbMarginBorder.SetSubNodeOwners(this);
            else
            {
                CreateBorder();
            }
        }
        /// <summary>
        /// Automatic title placement version of the pattern; null rebuilds through
        /// CreateAutoLabelLocator.
        /// </summary>
        private void AttachAutoLabelLocatorObject(AutoLabelLocator value)
        {
            if (m_autoLabelLocator != null && m_autoLabelLocator != value)
                m_autoLabelLocator.Dispose();
            m_autoLabelLocator = value;
            if (m_autoLabelLocator != null)
                m_autoLabelLocator.SetSubNodeOwners(this);
            else
                CreateAutoLabelLocator();
        }
        /// <summary>
        /// Zoom and pan version of the pattern; null rebuilds through CreateZoomPanOptions, which
        /// republishes the property.
        /// </summary>
        private void AttachZoomPanOptionsObject(ZoomPanOptions value)
        {
            if (m_zoomPanOptions != null && m_zoomPanOptions != value)
                m_zoomPanOptions.Dispose();
            m_zoomPanOptions = value;
            if (m_zoomPanOptions != null)
                m_zoomPanOptions.SetSubNodeOwners(this);
            else
                CreateZoomPanOptions();
        }

        /// <summary>
        /// Enables or disables multithreading in sample data block series rendering
        /// </summary>
        public void EnableParallelComputationForSampleDataBlockSeries(bool enable)
        {
            // Only stores the flag; nothing is recomputed or redrawn here.
            m_bUseMultithreadingForBlockSeries = enable;
        }
        #region list accessors

        /// <summary>
        /// Gets list of all series added into SampleDataSeries, PointLineSeries and FreeformPointLineSeries.
        /// </summary>
        [Description("Gets list of all series added into SampleDataSeries, PointLineSeries and FreeformPointLineSeries.")]
        public IList<PointLineSeriesBase> GetAllLineSeries()
        {
            // Builds a new list in a fixed order: sample data series, then point line series, then
            // freeform series. Null collections count as zero, so with 2 sample, 0 point and 3
            // freeform series the result has 5 entries and indexes 0 and 1 are the sample series.
            // Changing the returned list does not change the view's collections.
            List<PointLineSeriesBase> listSeries = new List<PointLineSeriesBase>();
            int iCountSM = (m_listSampleDataSeries != null ? m_listSampleDataSeries.Count : 0);
            for (int i = 0; i < iCountSM; i++)
                listSeries.Add(m_listSampleDataSeries[i]);
            int iCountP = (m_listPointLineSeries != null ? m_listPointLineSeries.Count : 0);
            for (int i = 0; i < iCountP; i++)
                listSeries.Add(m_listPointLineSeries[i]);
            int iCountF = (m_listFreeformPointLineSeries != null ? m_listFreeformPointLineSeries.Count : 0);
            for (int i = 0; i < iCountF; i++)
                listSeries.Add(m_listFreeformPointLineSeries[i]);
            return listSeries;
        }

        /// <summary>
        /// Gets list of all triggable series.
        /// </summary>
        [Description("Gets list of all triggable series.")]
        public IList<ILevelTriggable> GetAllTriggableLineSeries()
        {
            // Collects sample data, point line, sample data block and lite line series, in that
            // order. Freeform point line series are not included.
            List<ILevelTriggable> listSeries = new List<ILevelTriggable>();
            int iCountSM = (m_listSampleDataSeries != null ? m_listSampleDataSeries.Count : 0);
            for (int i = 0; i < iCountSM; i++)
                listSeries.Add(m_listSampleDataSeries[i]);
            int iCountP = (m_listPointLineSeries != null ? m_listPointLineSeries.Count : 0);
            for (int i = 0; i < iCountP; i++)
                listSeries.Add(m_listPointLineSeries[i]);
            int iCountSMB = (m_listSampleDataBlockSeries != null ? m_listSampleDataBlockSeries.Count : 0);
            for (int i = 0; i < iCountSMB; i++)
                listSeries.Add(m_listSampleDataBlockSeries[i]);
            int iCountLL = (m_listLiteLineSeries != null ? m_listLiteLineSeries.Count : 0);
            for (int i = 0; i < iCountLL; i++)
                listSeries.Add(m_listLiteLineSeries[i]);
            return listSeries;
        }
        /// <summary>
        /// Gets list of all series added into LineCollections.
        /// </summary>
        [Description("Gets list of all series added into LineCollections.")]
        public IList<LineCollection> GetAllLineCollectionSeries()
        {
            // Returns a new list of the line collections, which is empty when the collection is
            // null.
            List<LineCollection> listSeries = new List<LineCollection>();
            int iCount = (m_listLineCollections != null ? m_listLineCollections.Count : 0);
            for (int i = 0; i < iCount; i++)
                listSeries.Add(m_listLineCollections[i]);
            return listSeries;
        }
        /// <summary>
        /// Gets list of series added into SampleDataSeries, PointLineSeries and FreeformPointLineSeries, 
        /// belonging to given X axis.
        /// </summary>
        [Description("Gets list of series added into SampleDataSeries, PointLineSeries and FreeformPointLineSeries, belonging to given X axis.")]
        public IList<PointLineSeriesBase> GetLineSeriesOfAxisX(AxisX axisX)
        {
            // Null entries are skipped. A series with no m_axisX first gets SetSubNodeOwners, so
            // calling this query can bind owners as a side effect. The comparison is by reference,
            // so a series whose m_axisX is still null afterward matches only a null argument.
            List<PointLineSeriesBase> listDataSeries = new List<PointLineSeriesBase>();
            foreach (PointLineSeriesBase ps2D in GetAllLineSeries())
            {
                if (ps2D != null)
                {
                    if (ps2D.m_axisX == null)
                        ps2D.SetSubNodeOwners(this);
                    if (ps2D.m_axisX == axisX)
                        listDataSeries.Add(ps2D);
                }
            }
            return listDataSeries;
        }

        /// <summary>
        /// Gets all intensity series (grid & mesh)
        /// </summary>
        /// <returns></returns>
        public IList<IntensitySeriesBase> GetAllIntensitySeries()
        {
            // Grid series come first, then mesh series; a null collection adds nothing.
            List<IntensitySeriesBase> listDataSeries = new List<IntensitySeriesBase>();
            int iCountIGS = (m_listIntensityGridSeries != null ? m_listIntensityGridSeries.Count : 0);
            for (int i = 0; i < iCountIGS; i++)
                listDataSeries.Add(m_listIntensityGridSeries[i]);
            int iCountIMS = (m_listIntensityMeshSeries != null ? m_listIntensityMeshSeries.Count : 0);
            for (int i = 0; i < iCountIMS; i++)
                listDataSeries.Add(m_listIntensityMeshSeries[i]);
            return listDataSeries;
        }
        // all intensity grids of a legend box
        internal IList<IntensitySeriesBase> GetIntensitySeriesOfLegendBox(int iLegendBoxIndex)
        {
            // Keeps the intensity series whose m_iLegendBoxIndex equals the given index exactly.
            // For example, index 1 keeps a series with index 1 and drops one with index 0.
            List<IntensitySeriesBase> listDataSeries = new List<IntensitySeriesBase>();
            foreach (IntensitySeriesBase ps2D in GetAllIntensitySeries())
            {
                if (ps2D.m_iLegendBoxIndex == iLegendBoxIndex)
                    listDataSeries.Add(ps2D);
            }
            return listDataSeries;
        }
        /// <summary>
        /// Same owner-binding and reference comparison as GetLineSeriesOfAxisX, applied to
        /// intensity grid and mesh series.
        /// </summary>
        public IList<IntensitySeriesBase> GetIntensitySeriesOfAxisX(AxisX axisX)
        {
            List<IntensitySeriesBase> listDataSeries = new List<IntensitySeriesBase>();
            foreach (IntensitySeriesBase ps2D in GetAllIntensitySeries())
            {
                if (ps2D != null)
                {
                    if (ps2D.m_axisX == null)
                        ps2D.SetSubNodeOwners(this);
                    if (ps2D.m_axisX == axisX)
                        listDataSeries.Add(ps2D);
                }
            }
            return listDataSeries;
        }

        /// <summary>
        /// Gets list of all series added into SampleDataSeries, PointLineSeries, FreeformPointLineSeries, AreaSeries and HighLowSeries.
        /// </summary>
        [Description("Gets list of all series added into SampleDataSeries, PointLineSeries, FreeformPointLineSeries, AreaSeries and HighLowSeries.")]
        public IList<PointLineSeriesBase> Get2DDataSeries()
        {
            // Extends the GetAllLineSeries order with high-low series and then area series, so
            // both kinds are handled here as PointLineSeriesBase.
            List<PointLineSeriesBase> listSeries = new List<PointLineSeriesBase>();
            int iCountSM = (m_listSampleDataSeries != null ? m_listSampleDataSeries.Count : 0);
            for (int i = 0; i < iCountSM; i++)
                listSeries.Add(m_listSampleDataSeries[i]);
            int iCountP = (m_listPointLineSeries != null ? m_listPointLineSeries.Count : 0);
            for (int i = 0; i < iCountP; i++)
                listSeries.Add(m_listPointLineSeries[i]);
            int iCountF = (m_listFreeformPointLineSeries != null ? m_listFreeformPointLineSeries.Count : 0);
            for (int i = 0; i < iCountF; i++)
                listSeries.Add(m_listFreeformPointLineSeries[i]);
            int iCountHL = (m_listHighLowSeries != null ? m_listHighLowSeries.Count : 0);
            for (int i = 0; i < iCountHL; i++)
                listSeries.Add(m_listHighLowSeries[i]);
            int iCountA = (m_listAreaSeries != null ? m_listAreaSeries.Count : 0);
            for (int i = 0; i < iCountA; i++)
                listSeries.Add(m_listAreaSeries[i]);
            return listSeries;
        }

        /// <summary>
        /// Get list of all highlow series.
        /// </summary>
        [Description("Get list of all highlow series.")]
        public IList<HighLowSeriesBase> GetAllHighLowSeries()
        {
            // Area series are included after the high-low series, so the result also holds every
            // area series.
            List<HighLowSeriesBase> listSeries = new List<HighLowSeriesBase>();
            int iCountHL = m_listHighLowSeries != null ? m_listHighLowSeries.Count : 0;
            for (int i = 0; i < iCountHL; i++)
                listSeries.Add(m_listHighLowSeries[i]);
            int iCountA = m_listAreaSeries != null ? m_listAreaSeries.Count : 0;
            for (int i = 0; i < iCountA; i++)
                listSeries.Add(m_listAreaSeries[i]);
            return listSeries;
        }

        /// <summary>
        /// Get list of highlow series belonging to given X axis
        /// </summary>
        [Description("Get list of highlow series belonging to given X axis")]
        public IList<HighLowSeriesBase> GetHighLowSeriesOfAxisX(AxisX axisX)
        {
            List<HighLowSeriesBase> listDataSeries = new List<HighLowSeriesBase>();
            // Filters GetAllHighLowSeries, so area series on the given X axis are returned too.
            // Series without an X axis are bound through SetSubNodeOwners before the reference
            // comparison.
            foreach (HighLowSeriesBase hl2D in GetAllHighLowSeries())
            {
                if (hl2D != null)
                {
                    if (hl2D.m_axisX == null)
                        hl2D.SetSubNodeOwners(this);
                    if (hl2D.m_axisX == axisX)
                        listDataSeries.Add(hl2D);
                }
            }
            return listDataSeries;
        }
        #endregion
        /// <summary>
        /// Finds out if the given position is over graph area (input in DIPs)
        /// </summary>
        [Description("Finds out if the given position is over graph area (input in DIPs)")]
        public bool IsPositionOverGraphArea(int x, int y)
        {
            // Input comes in DIPs. With a chart, x is scaled by m_chart.amxbu and y by
            // m_chart.m_fDPIYCoeff, and the int cast truncates: y = 101 with a coefficient of 1.25
            // gives 126.25, which becomes 126. Without a chart the values are passed to
            // PositionOverGraph unscaled.
            if (m_chart != null)
            {
                x = (int)(x * m_chart.amxbu);
                y = (int)(y * m_chart.m_fDPIYCoeff);

            }
            return PositionOverGraph(new CoordXY(x, y));
        }


        #region enumerators

        /// <summary>
        /// Unlike the Get* methods, this passes the collection objects themselves to
        /// MultiListEnumerator instead of copying their items into a new list.
        /// </summary>
        public IEnumerator<SeriesBaseXY> Get2DSeriesEnumerator()
        {
            // Series are enumerated collection by collection in this fixed order, freeform point
            // line first and digital line last.
            return new MultiListEnumerator<SeriesBaseXY>(new IList[]
            {
                this.m_listFreeformPointLineSeries,
                this.m_listPointLineSeries,
                this.m_listSampleDataSeries,
                this.m_listLineCollections,
                this.m_listConstantLineSeries,
                this.m_listBarSeries,
                this.m_listBands,
                this.m_listStockStickSeries,
                this.m_listHighLowSeries,
                this.m_listAreaSeries,
                this.m_listIntensityGridSeries,
                this.m_listIntensityMeshSeries,
                this.m_listPolygonSeries,
                this.m_listSampleDataBlockSeries,
                this.m_listLiteLineSeries,
                this.m_listLiteFreeformLineSeries,
                this.m_listDigitalLineSeries
            }, false);
        }
        #endregion
    }
}

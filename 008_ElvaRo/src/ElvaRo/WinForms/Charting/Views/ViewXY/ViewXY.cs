/*
 * Holds the state of an XY chart view: its axes, a typed list for each series kind, the layout and
 * option objects bound to the view, and many fields marked NonSerialized so serialization skips
 * them. Both constructors run one setup routine. It creates the option objects, one default Y axis
 * and one default X axis, a map built on those two axes, a single legend box and an empty image
 * layer list. The Synchronize methods swap in option objects supplied from elsewhere. The Get
 * methods merge several typed series lists into one, in list order, or sorted by ZIndex within
 * each kind when the chart's ViewXY has m_bApplyZIndex set.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Printing;
using System.Drawing.Imaging;
using System.Diagnostics;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.DataCursor;
using ElvaRo.WinForms.Charting.SeriesXY;
using RD = global::ElvaRo.RenderingDefinitions;
using GraphicsData = global::ElvaRo.RenderingEngine.DrawData;
using ElvaRo.Common.InternalEnums;

namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
    /// <summary>
    /// XY graph view. Allows super-fast data visualization in XY graph.
    /// </summary>
    [Serializable()]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [Description("XY graph view. Allows super-fast data visualization in XY graph."
        )]
    public partial class ViewXY : View2D
    {

        #region Fields, enums, uninitialized

        /// <summary>
        /// Per-instance id taken from the static counter below in Constructor1; the counter is
        /// shared by every ViewXY instance.
        /// </summary>
        internal int d_IdViewXY;
        internal static int d_IdViewXYCount;

        /// <summary>
        /// The Get methods read this through m_Chart.ViewXY: while it is false they return series
        /// in list order, and while it is true each kind's list is sorted by ZIndex before being
        /// appended.
        /// </summary>
        internal bool m_bApplyZIndex = false;

        #region Series

        /// <summary>
        /// Defaults to true; EnableParallelComputationForSampleDataBlockSeries is the public setter
        /// for it.
        /// </summary>
        internal bool m_bUseMultithreadingForBlockSeries = true;
        #endregion

        internal int m_iPreviousTimerRoundYAxisCount;
        internal int m_iPreviousTimerRoundXAxisCount;

        internal PointInt m_pointMouseZoomCurrent;

        [NonSerialized]
        internal int natpy;
        [NonSerialized]
        internal int natpz;

        internal PointInt m_pointPanStart;

        internal ZoomPanOptions m_zoomPanOptions;

        [NonSerialized]
        private SeriesXY.SeriesBaseXY natqa;
        [NonSerialized]
        private RD.PointFloat natqb;
        [NonSerialized]
        private RD.PointFloat natqc;
        [NonSerialized]
        private RD.PointFloat natqd;
        [NonSerialized]
        private RD.PointFloat natqe;

        #region Cached graph info ***********************************************

        [NonSerialized]
        internal AxisY natqf;
        [NonSerialized]
        internal AxisX natqg;

        [NonSerialized]
        bool natqh = false;
        [NonSerialized]
        bool natqi = false;

        internal int m_iCountVisibleSeries = 0;

        #endregion

        [NonSerialized]
        internal int natqj;

        [NonSerialized]
        internal GraphicsData natqk;

        [NonSerialized]
        internal GraphicsData natql;

        [NonSerialized]
        internal GraphicsData natqm;

        [NonSerialized]
        internal GraphicsData natqn;

        [NonSerialized]
        internal bool natqo = true;

        [NonSerialized]
        internal bool natqp = true;

        #region DataCursor ***************************************************

        [NonSerialized]
        private DataCursorProcessor _dataCursorProcessor;

        #endregion

        /// <summary>
        /// Each of the four lists is preallocated for 50 items; the capacity only avoids early
        /// regrowth, and the lists still grow past it.
        /// </summary>
        [NonSerialized]
        internal List<RenderItem> _renderItemsLeft = new List<RenderItem>(50);
        [NonSerialized]
        internal List<RenderItem> _renderItemsRight = new List<RenderItem>(50);
        [NonSerialized]
        internal List<RenderItem> _renderItemsTop = new List<RenderItem>(50);
        [NonSerialized]
        internal List<RenderItem> _renderItemsBottom = new List<RenderItem>(50);
        // The title draw-item lists, under the names the view's and chart's code uses.
        [NonSerialized] internal List<RD.BatchTextDrawItem> m_listPolygonSeriesTitles = new List<RD.BatchTextDrawItem>(50);
        [NonSerialized] internal List<RD.BatchTextDrawItem> m_listMousedYAxisTitles = new List<RD.BatchTextDrawItem>(50);
        [NonSerialized] internal List<RD.BatchTextDrawItem> m_listMousedXAxisTitles = new List<RD.BatchTextDrawItem>(50);
        [NonSerialized] internal List<RD.BatchTextDrawItem> m_listBandTitles = new List<RD.BatchTextDrawItem>(50);

        [NonSerialized]
        internal bool natqv;

        [NonSerialized]
        internal bool natqw = true;

        #region GraphSegmentInfo ***********************************************

        [NonSerialized]
        internal bool natqx;
        [NonSerialized]
        internal GraphSegmentInfo natqy;
        [NonSerialized]
        internal float natra = 0;

        #endregion

        #region ScaleSize, Mapping***********************************************

        [NonSerialized]
        internal RD.RectangleRD natrb;
        [NonSerialized]
        internal RD.RectangleRD natrc;
        [NonSerialized]
        internal RD.RectangleRD natrd = new RD.RectangleRD(0f, 0f, -float.MaxValue, -float.MaxValue);

        #endregion

        [NonSerialized]
        internal IList<SeriesXY.SeriesBaseXY> natrf;
        // natrg..natrl (natri aside): read by LanneRen.MainRender, ViewXY.ButtonUp/ButtonDown/DeviceMoved/ParentAndMargins; the fields that follow m_listAllSeries (natrf): m_iLastYAxisCount,
        // m_iLastXAxisCount, m_bPanThresholdExceeded, m_iChartEventMarkerCount, m_iCursorCount.
        internal int natrg;
        internal int natrh;
        // natri: a bool between the X-axis count and the pan flag (natrj); FreeAxesDrawData would skip the Y axes while it is set. The
        // renderer never sets it, so ClearAllPersistencyAreas frees the Y axes.
        [NonSerialized] internal bool natri;
        internal bool natrj;
        internal int natrk;
        internal int natrl;

        [NonSerialized]
        internal List<PersistentSeriesRenderingLayerBase> natre = new List<PersistentSeriesRenderingLayerBase>();

        internal int m_iPaddingLeft;
        internal int m_iPaddingRight;
        internal int m_iPaddingTop;
        internal int m_iPaddingBottom;

        internal System.Windows.Forms.Padding m_Padding = new System.Windows.Forms.Padding(0);

        [NonSerialized]
        internal bool _updateQuadsVertical;

        private Random m_randomizer = new Random();

        #region BarsView ***************************************************


        internal BarViewOptions m_barViewOptions;

        [NonSerialized]
        internal int _barCount;

        [NonSerialized]
        internal int _barGroupCount;

        [NonSerialized]
        internal bool _layoutDirty;
        #endregion
        #region Layout ***************************************************


        internal AxisLayout m_axisLayout;

        internal bool m_bDropOldSeriesData = false;

        internal bool m_bDropOldEventMarkers = false;

        [NonSerialized]
        internal int _axisLayoutSizeX;
        [NonSerialized]
        internal int _axisLayoutSizeY;

        #endregion

        /// <summary>
        /// Initial capacity of 10 entries; the stack grows past that as needed.
        /// </summary>
        [NonSerialized]
        private Stack<List<RangeChangeInfo>> natqz = new Stack<List<RangeChangeInfo>>(10);

        #region Map ***************************************************

        internal Maps.Map m_map;
        internal AutoLabelLocator m_autoLabelLocator;

        [NonSerialized]
        internal Maps.MapItem[][] natrm;

        [NonSerialized]
        internal Maps.Line[][] natrn;
        // natrw..natsa: read and set by LanneRen.MainRender: m_iLastXAxisLabelHeightMax, m_iLastYAxisLabelWidthMax (both int.MinValue), the
        // previous frame's copies of the two, and the data cursor's visibility in the previous frame.
        [NonSerialized] internal int natrw = int.MinValue;
        [NonSerialized] internal int natrx = int.MinValue;
        [NonSerialized] internal int natry;
        [NonSerialized] internal int natrz;
        [NonSerialized] internal bool natsa;

        #endregion Map ***************************************************

        #region Events ***************************************************

        [NonSerialized]
        BeforeZoomingEventHandler _fnhBeforeZooming;
        [NonSerialized]
        BeforePanningEventHandler _fnhBeforePanning;
        [NonSerialized]
        ZoomedEventHandler _fnhZoomed;
        [NonSerialized]
        PannedEventHandler _fnhPanned;
        [NonSerialized]
        YAxisGapChangedEventHandler _fnhYAxisGapChanged;

        #endregion

        internal DataCursorXY m_dataCursor;

        [NonSerialized]
        internal int d_pointingToSeriesIndexH;
        [NonSerialized]
        internal int d_pointingToSeriesIndexV;

        #region Optimization

        [NonSerialized]
        private Stopwatch m_stopWatch = new Stopwatch();

        /// <summary>
        /// The four edges start at int.MinValue and _bFirstRender starts true, before any values
        /// have been stored here.
        /// </summary>
        [NonSerialized]
        internal int _cachedLeft = int.MinValue;
        [NonSerialized]
        internal int _cachedTop = int.MinValue;
        [NonSerialized]
        internal int _cachedRight = int.MinValue;
        [NonSerialized]
        internal int _cachedBottom = int.MinValue;
        [NonSerialized]
        internal bool _bFirstRender = true;

        #endregion

        #region Collections

        /// <summary>
        /// Each typed list starts empty; Constructor1 then adds one default axis to m_listXAxes and
        /// one to m_listYAxes, so a newly built view has at least one axis of each kind.
        /// </summary>
        internal AxisXList m_listXAxes = new AxisXList();
        internal AxisYList m_listYAxes = new AxisYList();
        internal AnnotationXYList m_listAnnotations = new AnnotationXYList();
        internal PointLineSeriesList m_listPointLineSeries = new PointLineSeriesList();
        internal FreeformPointLineSeriesList m_listFreeformPointLineSeries = new FreeformPointLineSeriesList();
        internal SampleDataSeriesList m_listSampleDataSeries = new SampleDataSeriesList();
        internal SampleDataBlockSeriesList m_listSampleDataBlockSeries = new SampleDataBlockSeriesList();
        internal LiteLineSeriesList m_listLiteLineSeries = new LiteLineSeriesList();
        internal LiteFreeformLineSeriesList m_listLiteFreeformLineSeries = new LiteFreeformLineSeriesList();
        internal DigitalLineSeriesList m_listDigitalLineSeries = new DigitalLineSeriesList();
        internal StockSeriesList m_listStockStickSeries = new StockSeriesList();
        internal LineCollectionList m_listLineCollections = new LineCollectionList();
        internal IntensityGridSeriesList m_listIntensityGridSeries = new IntensityGridSeriesList();
        internal IntensityMeshSeriesList m_listIntensityMeshSeries = new IntensityMeshSeriesList();
        internal HighLowSeriesList m_listHighLowSeries = new HighLowSeriesList();
        internal AreaSeriesList m_listAreaSeries = new AreaSeriesList();
        internal ConstantLineList m_listConstantLineSeries = new ConstantLineList();
        internal BandList m_listBands = new BandList();
        internal BarSeriesList m_listBarSeries = new BarSeriesList();
        internal PolygonSeriesList m_listPolygonSeries = new PolygonSeriesList();
        internal LineSeriesCursorList m_listCursors = new LineSeriesCursorList();
        // The line series cursor being dragged (ViewXY.ButtonClicked mouse handling), null when none.
        internal LineSeriesCursor m_oDraggedLineSeriesCursor;
        // The reason of the last FreeDrawData(reason) call, which FreeDrawData() reads (ViewXY.DrawDataAndDispose; m_freeDrawDataReason).
        [NonSerialized]
        internal FreeDrawDataReason m_rrLast;
        /// <summary>
        /// These two lists have no initializer; Constructor1 creates both, with the legend list
        /// holding one LegendBoxXY.
        /// </summary>
        internal LegendBoxXYList m_listLegendBoxes;
        internal ImageLayerList m_listImageLayers;
        internal ChartEventMarkerList m_listChartEventMarkers = new ChartEventMarkerList();

        #endregion

        #endregion Fields, enums, uninitialized

        #region Constructor

        /// <summary>
        /// Runs the same Constructor1 setup as the owner overload; the base is built through its
        /// parameterless constructor.
        /// </summary>
        public ViewXY()
        {
            Constructor1();
        }

        /// <summary>
        /// The owner is passed to View2D first, so Constructor1 runs after the base has been built
        /// with it.
        /// </summary>
        public ViewXY(LightningChart owner)
            : base(owner)
        {
            Constructor1();
        }

        /// <summary>
        /// Order matters here: the option objects come first, then the two default axes, because
        /// the map is built from exactly those axis instances; the legend box and image layers
        /// follow. Each Create helper disposes a previous instance before replacing it.
        /// </summary>
        private void Constructor1()
        {
            _dataCursorProcessor = new DataCursorProcessor();

            // Post-increment: the view takes the counter's current value and the shared counter
            // moves on, so the first view built gets 0 and the next gets 1.
            d_IdViewXY = d_IdViewXYCount++;

            CreateZoomPanOptions();

            #region Create objects

            CreateDefaultAutoLabelLocator();
            CreateDefaultBarViewOptions();
            CreateDefaultAxisLayout();
            CreateDefaultMarginBorder();
            PrepareInternals();

            //Create at least default X and Y axis
            AxisY axisY = CreateDefaultAnAxisY();
            AxisX axisX = CreateDefaultAnAxisX();

            #region Map
            // Disposes any earlier map before the new one takes its place, so only one map stays
            // held by the view.
            if (m_map != null) m_map.Dispose();

            // The map receives the default axes created just above.
            m_map = new Maps.Map(this, axisX, axisY);
            #endregion

            #region Legend

            // The legend box is constructed with this view before the list is replaced; boxes in
            // the old list are disposed and cleared, and the new list holds only this single box.
            LegendBoxXY legendBox = new LegendBoxXY(this);
            ExtensionsClass.DisposeAllAndClear<LegendBoxXY>(m_listLegendBoxes);
            m_listLegendBoxes = new LegendBoxXYList();
            m_listLegendBoxes.Add(legendBox);

            #endregion

            m_listImageLayers = new ImageLayerList();
            #endregion

            natre = new List<PersistentSeriesRenderingLayerBase>();
        }

        internal override void UpdateNodeState()
        {
            base.UpdateNodeState();
            ResetShadowEffects();
        }

        /// <summary>
        /// Disposes the current options, if any, before creating a new set bound to this view;
        /// Constructor1 calls it, and so does SynchronizeZoomPanOptions when it receives null.
        /// </summary>
        protected override void CreateZoomPanOptions()
        {
            if (m_zoomPanOptions != null) m_zoomPanOptions.Dispose();
            m_zoomPanOptions = new ZoomPanOptions(this);
        }

        /// <summary>
        /// Same dispose-then-replace step; used at construction and when
        /// SynchronizeAutoLabelLocator receives null.
        /// </summary>
        private void CreateDefaultAutoLabelLocator()
        {
            if (m_autoLabelLocator != null) m_autoLabelLocator.Dispose();
            m_autoLabelLocator = new AutoLabelLocator(this);
        }

        /// <summary>
        /// Same dispose-then-replace step; used at construction and when SynchronizeBarViewOptions
        /// receives null.
        /// </summary>
        private void CreateDefaultBarViewOptions()
        {
            if (m_barViewOptions != null) m_barViewOptions.Dispose();
            m_barViewOptions = new BarViewOptions(this);
        }

        /// <summary>
        /// Replaces m_tbMarginBorder, a field not declared in this part of the class; used at
        /// construction and when SynchronizeThinBorderXY receives null.
        /// </summary>
        private void CreateDefaultMarginBorder()
        {
            if (m_tbMarginBorder != null) m_tbMarginBorder.Dispose();
            m_tbMarginBorder = new ThinBorderXY(this);
        }

        /// <summary>
        /// Creates the list if it is null, then appends a new Y axis bound to this view and returns
        /// it so Constructor1 can hand it to the map. Existing axes are not removed, so each call
        /// adds one more.
        /// </summary>
        private AxisY CreateDefaultAnAxisY()
        {
            if (m_listYAxes == null) m_listYAxes = new AxisYList();
            AxisY axis = new AxisY(this);
            m_listYAxes.Add(axis);

            return axis;
        }

        /// <summary>
        /// Mirror of CreateDefaultAnAxisY for the X axis list, with the same append-only behaviour.
        /// </summary>
        private AxisX CreateDefaultAnAxisX()
        {
            if (m_listXAxes == null) m_listXAxes = new AxisXList();
            AxisX axis = new AxisX(this);
            m_listXAxes.Add(axis);

            return axis;
        }

        /// <summary>
        /// Same dispose-then-replace step; SynchronizeAxisLayout calls it when it receives null.
        /// </summary>
        private void CreateDefaultAxisLayout()
        {
            if (m_axisLayout != null) m_axisLayout.Dispose();
            m_axisLayout = new AxisLayout(this);
        }
        #endregion

        #region SyncMode

        /// <summary>
        /// Sync pattern used by all five Synchronize... methods. The current object is disposed only
        /// when it differs from the incoming one, because disposing a shared instance would break
        /// the view that supplied it. The incoming object is then adopted and bound to this view
        /// with ChangeParentChartNode. If null is passed, a default is created.
        /// </summary>
        private void SynchronizeAxisLayout(AxisLayout value)
        {
            // The comparison is by reference: passing the instance already held skips disposal,
            // and ChangeParentChartNode then binds it to this view again.
            if (m_axisLayout != null && m_axisLayout != value)
                m_axisLayout.Dispose();
            m_axisLayout = value;
            if (m_axisLayout != null)
                m_axisLayout.ChangeParentChartNode(this);
            else
            {
                // In this null case the default layout is created first, and then the axes' draw data is freed.
                CreateDefaultAxisLayout();
                ClearAllPersistencyAreas();
            }
        }

        /// <summary>
        /// Same pattern as SynchronizeAxisLayout, except that a null value only creates default bar
        /// options, with no persistency areas cleared.
        /// </summary>
        private void SynchronizeBarViewOptions(BarViewOptions value)
        {
            if (m_barViewOptions != null && m_barViewOptions != value)
                m_barViewOptions.Dispose();
            m_barViewOptions = value;
            if (m_barViewOptions != null)
                m_barViewOptions.ChangeParentChartNode(this);
            else
                CreateDefaultBarViewOptions();
        }

        /// <summary>
        /// Same pattern for the margin border: a null value creates a new ThinBorderXY without
        /// touching any draw data.
        /// </summary>
        private void SynchronizeThinBorderXY(ThinBorderXY value)
        {
            if (m_tbMarginBorder != null && m_tbMarginBorder != value)
                m_tbMarginBorder.Dispose();
            m_tbMarginBorder = value;
            if (m_tbMarginBorder != null)
                m_tbMarginBorder.ChangeParentChartNode(this);
            else
                CreateDefaultMarginBorder();
        }

        /// <summary>
        /// Same pattern for the label locator; a null value is replaced by a new default locator
        /// bound to this view.
        /// </summary>
        private void SynchronizeAutoLabelLocator(AutoLabelLocator value)
        {
            if (m_autoLabelLocator != null && m_autoLabelLocator != value)
                m_autoLabelLocator.Dispose();
            m_autoLabelLocator = value;
            if (m_autoLabelLocator != null)
                m_autoLabelLocator.ChangeParentChartNode(this);
            else
                CreateDefaultAutoLabelLocator();
        }

        /// <summary>
        /// Same pattern for zoom and pan options; a null value goes through CreateZoomPanOptions,
        /// the override above.
        /// </summary>
        private void SynchronizeZoomPanOptions(ZoomPanOptions value)
        {
            if (m_zoomPanOptions != null && m_zoomPanOptions != value)
                m_zoomPanOptions.Dispose();
            m_zoomPanOptions = value;
            if (m_zoomPanOptions != null)
                m_zoomPanOptions.ChangeParentChartNode(this);
            else
                CreateZoomPanOptions();
        }

        #endregion

        /// <summary>
        /// Sets whether block series perform operations, such as zooming, using multiple CPU cores.
        /// </summary>
        /// <param name="enable">True to turn on multithreading for block series.</param>
        public void EnableParallelComputationForSampleDataBlockSeries(bool enable)
        {
            // Only stores the flag, which defaults to true.
            m_bUseMultithreadingForBlockSeries = enable;
        }

        #region Methods (public), static methods are placed last

        #region Series 

        /// <summary>
        /// Gets list of all series added into SampleDataSeries, PointLineSeries and FreeformPointLineSeries.
        /// </summary>
        [Description("Gets list of all series added into SampleDataSeries, PointLineSeries and FreeformPointLineSeries.")]
        public IList<PointLineSeriesBase> GetAllLineSeries()
        {
            // Result order is all SampleDataSeries, then PointLineSeries, then
            // FreeformPointLineSeries, and sorting never mixes kinds. For example, a sample series
            // with ZIndex 5 and a point line series with ZIndex 1 still come out sample series
            // first.
            List<PointLineSeriesBase> list = new List<PointLineSeriesBase>();

            // The flag is read from the chart's ViewXY rather than from this instance's field, and
            // without a chart no sorting happens.
            if (this.m_Chart != null && this.m_Chart.ViewXY.m_bApplyZIndex)
            {
                // LINQ OrderBy is a stable sort, so series with equal ZIndex keep their list
                // order.
                foreach (SampleDataSeries series in m_listSampleDataSeries.OrderBy(x => x.ZIndex))
                {
                    list.Add(series);
                }
                foreach (PointLineSeries series in m_listPointLineSeries.OrderBy(x => x.ZIndex))
                {
                    list.Add(series);
                }
                foreach (FreeformPointLineSeries series in m_listFreeformPointLineSeries.OrderBy(x => x.ZIndex))
                {
                    list.Add(series);
                }
            }
            else
            {
                // In this branch a null list counts as zero series.
                int iCount = m_listSampleDataSeries != null ? m_listSampleDataSeries.Count : 0;
                for (int i = 0; i < iCount; i++)
                {
                    list.Add(m_listSampleDataSeries[i]);
                }
                iCount = m_listPointLineSeries != null ? m_listPointLineSeries.Count : 0;
                for (int i = 0; i < iCount; i++)
                {
                    list.Add(m_listPointLineSeries[i]);
                }
                iCount = m_listFreeformPointLineSeries != null ? m_listFreeformPointLineSeries.Count : 0;
                for (int i = 0; i < iCount; i++)
                {
                    list.Add(m_listFreeformPointLineSeries[i]);
                }
            }


            return list;
        }

        /// <summary>
        /// Gets list of all triggable series.
        /// </summary>
        [Description("Gets list of all triggable series.")]
        public IList<ILevelTriggable> GetAllTriggableLineSeries()
        {
            // Same pattern as GetAllLineSeries, over four kinds in this order: SampleDataSeries,
            // PointLineSeries, SampleDataBlockSeries, LiteLineSeries. Freeform series are not
            // included.
            List<ILevelTriggable> list = new List<ILevelTriggable>();

            if (this.m_Chart != null && this.m_Chart.ViewXY.m_bApplyZIndex)
            {
                // In the sorted branch each list is null-checked before it is sorted.
                if (m_listSampleDataSeries != null)
                {
                    foreach (SampleDataSeries series in m_listSampleDataSeries.OrderBy(x => x.ZIndex))
                    {
                        list.Add(series);
                    }
                }
                if (m_listPointLineSeries != null)
                {
                    foreach (PointLineSeries series in m_listPointLineSeries.OrderBy(x => x.ZIndex))
                    {
                        list.Add(series);
                    }
                }
                if (m_listSampleDataBlockSeries != null)
                {
                    foreach (SampleDataBlockSeries series in m_listSampleDataBlockSeries.OrderBy(x => x.ZIndex))
                    {
                        list.Add(series);
                    }
                }
                if (m_listLiteLineSeries != null)
                {
                    foreach (LiteLineSeries series in m_listLiteLineSeries.OrderBy(x => x.ZIndex))
                    {
                        list.Add(series);
                    }
                }
            }
            else
            {
                int iCount = m_listSampleDataSeries != null ? m_listSampleDataSeries.Count : 0;
                for (int i = 0; i < iCount; i++)
                {
                    list.Add(m_listSampleDataSeries[i]);
                }
                iCount = m_listPointLineSeries != null ? m_listPointLineSeries.Count : 0;
                for (int i = 0; i < iCount; i++)
                {
                    list.Add(m_listPointLineSeries[i]);
                }
                iCount = m_listSampleDataBlockSeries != null ? m_listSampleDataBlockSeries.Count : 0;
                for (int i = 0; i < iCount; i++)
                {
                    list.Add(m_listSampleDataBlockSeries[i]);
                }
                iCount = m_listLiteLineSeries != null ? m_listLiteLineSeries.Count : 0;
                for (int i = 0; i < iCount; i++)
                {
                    list.Add(m_listLiteLineSeries[i]);
                }
            }


            return list;
        }

        /// <summary>
        /// Gets list of all series added into LineCollections.
        /// </summary>
        [Description("Gets list of all series added into LineCollections.")]
        public IList<LineCollection> GetAllLineCollectionSeries()
        {
            // Copies the list first, then sorts the whole copy by ZIndex when the flag is set;
            // here the flag is read through the chart's m_viewXY field rather than the ViewXY
            // property used by the other methods.
            List<LineCollection> list = new List<LineCollection>();
            int iCount = m_listLineCollections != null ? m_listLineCollections.Count : 0;
            for (int i = 0; i < iCount; i++)
            {
                list.Add(m_listLineCollections[i]);
            }
            if (this.m_Chart != null && this.m_Chart.m_viewXY.m_bApplyZIndex)
                return list.OrderBy(x => x.ZIndex).ToList();
            else
                return list;
        }

        /// <summary>
        /// Gets list of series added into SampleDataSeries, PointLineSeries and FreeformPointLineSeries, belonging to given X axis. 
        /// </summary>
        [Description("Gets list of series added into SampleDataSeries, PointLineSeries and FreeformPointLineSeries, belonging to given X axis.")]
        public IList<PointLineSeriesBase> GetLineSeriesOfAxisX(AxisX axisX)
        {
            // Filters GetAllLineSeries by reference equality with axisX, so the result keeps that
            // method's kind-then-ZIndex order.
            List<PointLineSeriesBase> list = new List<PointLineSeriesBase>();

            foreach (PointLineSeriesBase series in GetAllLineSeries())
            {
                if (series != null)
                {
                    // A series with no X axis yet is bound to this view again through
                    // ChangeParentChartNode before the comparison, so this query can modify the
                    // series it inspects.
                    if (series.m_axisX == null)
                        series.ChangeParentChartNode(this);
                    if (series.m_axisX == axisX)
                        list.Add(series);
                }
            }
            return list;
        }

        #endregion

        #region IntensitySeries

        /// <summary>
        /// Grid series come before mesh series; when m_bApplyZIndex is set on the chart's ViewXY,
        /// each kind is sorted by ZIndex on its own.
        /// </summary>
        public IList<IntensitySeriesBase> GetAllIntensitySeries()
        {
            List<IntensitySeriesBase> list = new List<IntensitySeriesBase>();

            if (this.m_Chart != null && this.m_Chart.ViewXY.m_bApplyZIndex)
            {
                foreach (IntensityGridSeries series in m_listIntensityGridSeries.OrderBy(x => x.ZIndex))
                {
                    list.Add(series);
                }
                foreach (IntensityMeshSeries series in m_listIntensityMeshSeries.OrderBy(x => x.ZIndex))
                {
                    list.Add(series);
                }
            }
            else
            {
                // A null list counts as zero series here.
                int iCount = m_listIntensityGridSeries != null ? m_listIntensityGridSeries.Count : 0;
                for (int i = 0; i < iCount; i++)
                {
                    list.Add(m_listIntensityGridSeries[i]);
                }
                iCount = m_listIntensityMeshSeries != null ? m_listIntensityMeshSeries.Count : 0;
                for (int i = 0; i < iCount; i++)
                {
                    list.Add(m_listIntensityMeshSeries[i]);
                }
            }
            return list;
        }

        /// <summary>
        /// Selects series by exact legend box index from GetAllIntensitySeries and keeps that
        /// order; an index no series uses gives an empty list.
        /// </summary>
        internal IList<IntensitySeriesBase> GetIntensitySeriesOfLegendBoxAt(int index)
        {
            List<IntensitySeriesBase> list = new List<IntensitySeriesBase>();
            foreach (IntensitySeriesBase series in GetAllIntensitySeries())
            {
                if (series.m_iLegendBoxIndex == index) list.Add(series);
            }
            return list;
        }

        /// <summary>
        /// Same filtering and rebinding step as GetLineSeriesOfAxisX, applied to the intensity grid
        /// and mesh series.
        /// </summary>
        public IList<IntensitySeriesBase> GetIntensitySeriesOfAxisX(AxisX axisX)
        {
            List<IntensitySeriesBase> list = new List<IntensitySeriesBase>();

            foreach (IntensitySeriesBase series in GetAllIntensitySeries())
            {
                if (series != null)
                {
                    if (series.m_axisX == null)
                        series.ChangeParentChartNode(this);
                    if (series.m_axisX == axisX)
                        list.Add(series);
                }
            }
            return list;
        }

        #endregion

        #endregion
    }
}

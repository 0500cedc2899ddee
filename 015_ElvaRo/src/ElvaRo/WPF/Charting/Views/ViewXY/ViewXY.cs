/*
 * Sets up an XY chart view that owns its axes, series lists, legend boxes, image layers and helper
 * option objects, and answers queries that gather series across those lists. Construction runs
 * InitializeView, which builds each helper object, adds one default X and one default Y axis, and
 * hands both to a new Map. The Set* helpers replace an owned object, dispose the old one only when
 * a different instance arrives, and fall back to a freshly built default on null. The Get* queries
 * concatenate the per-type series lists in a fixed type order, and sort each list by ZIndex only
 * when the owner's ViewXY has m_bApplyZIndex set. Fields marked NonSerialized hold mouse, drag,
 * layout and render state that binary serialization of the Serializable class skips; the unmarked
 * fields are serialized.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml.Serialization;
using ElvaRo.DirectXPlus.Standard.EngineClasses;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting.Annotations;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.DataCursor;
using ElvaRo.WPF.Charting.Events;
using ElvaRo.WPF.Charting.ImageLayers;
using ElvaRo.WPF.Charting.Markers;
using ElvaRo.WPF.Charting.Maps;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.SeriesXY.Events;
using ElvaRo.WPF.Charting.Views.ViewGeo;
using ElvaRo.WPF.Charting.Views.ViewPie;
using Newtonsoft.Json;
using Brush = System.Windows.Media.Brush;
using Point = ElvaRo.RenderingDefinitions.PointInt;
using Rectangle = ElvaRo.RenderingDefinitions.RectangleRD;

namespace ElvaRo.WPF.Charting.Views.ViewXY
{
    /// <summary>
    /// XY graph view. Allows super-fast data visualization in XY graph.
    /// </summary>
    [Serializable]
    [Description("XY graph view. Allows super-fast data visualization in XY graph.")]
    public partial class ViewXY : View2D
    {
        /// <summary>
        /// Per-instance id taken from the shared static counter in InitializeView, so the first
        /// view created in the process gets 0 and each later one gets the next integer.
        /// </summary>
        internal int d_IdViewXY;

        /// <summary>
        /// Shared by every ViewXY instance; it is only incremented, and never reset here.
        /// </summary>
        internal static int d_IdViewXYCount = 0;

        /// <summary>
        /// Read through rbemg.ViewXY by the Get* queries; when true they sort each series list by
        /// ZIndex instead of keeping insertion order.
        /// </summary>
        internal bool m_bApplyZIndex = false;
        
        internal PointInt m_pointMouseZoomCurrent = null;
        internal int m_iPreviousTimerRoundYAxisCount;
        internal int m_iPreviousTimerRoundXAxisCount;
        /// <summary>
        /// Null until set; together with m_pointMouseZoomCurrent it starts as null rather than as a
        /// point at the origin.
        /// </summary>
        internal PointInt m_pointPanStart = null;

        /// <summary>
        /// Owned helper object, serialized with the view; replaced through CreateZoomPanOptions or
        /// SetZoomPanOptions, both of which dispose the previous instance.
        /// </summary>
        internal ZoomPanOptions m_zoomPanOptions = null;

        [NonSerialized]
        internal int       m_iMouseDownX;
        [NonSerialized]
        internal int       m_iMouseDownY;
        [NonSerialized]
        private SeriesBaseXY    m_seriesUnderMouse;
        [NonSerialized]
        private PointFloat      m_pointDragStart;
        [NonSerialized]
        private PointFloat      m_pointDragCurrent;
        [NonSerialized]
        private PointFloat      m_pointDragPrevious;
        [NonSerialized]
        private PointFloat      m_pointDragEnd;
        [NonSerialized]
        internal AxisY      m_axisYUnderMouse;
        [NonSerialized]
        internal AxisX      m_axisXUnderMouse;
        [NonSerialized]
        private bool            m_bMouseDragging;
        [NonSerialized]
        private bool            m_bMouseMoved;
        internal int       m_iCountVisibleSeries;
        [NonSerialized]
        internal int       m_iDragState;
        /// <summary>
        /// The four border fields are excluded from serialization, so after deserialization they
        /// hold their default value of null.
        /// </summary>
        [NonSerialized]
        internal tawbn     m_borderLeft;
        [NonSerialized]
        internal tawbn     m_borderTop;
        [NonSerialized]
        internal tawbn     m_borderRight;
        [NonSerialized]
        internal tawbn     m_borderBottom;        
        [NonSerialized]
        private eljfk       m_renderState;
        [NonSerialized]
        internal bool      m_bLayoutInvalid;
        [NonSerialized]
        internal bool      m_bRenderingInvalid;
        [NonSerialized]
        internal GraphSegmentInfo   m_graphSegmentInfo;
        [NonSerialized]
        internal float     m_fSegmentRatio;
        [NonSerialized]
        internal Rectangle   m_rectGraph;
        [NonSerialized]
        internal Rectangle   m_rectMargins;
        [NonSerialized]
        internal IList<SeriesBaseXY>   m_listRenderSeries;
        [NonSerialized]
        internal int   m_iGraphWidth;
        [NonSerialized]
        internal int   m_iGraphHeight;
        [NonSerialized]
        internal bool  m_bZooming;
        [NonSerialized]
        internal bool  m_bPanning;

        /// <summary>
        /// Serialized owned helpers; each has a Create* method that disposes and rebuilds it, and a
        /// Set* method that adopts an incoming instance.
        /// </summary>
        internal BarViewOptions     m_barViewOptions = null;
        internal AxisLayout m_axisLayout = null;

        /// <summary>
        /// The two drop flags carry no NonSerialized marker, so they are saved along with the view.
        /// </summary>
        internal bool m_bDropOldSeriesData;
        internal bool m_bDropOldEventMarkers;

        [NonSerialized]
        internal int       m_iZoomStartX;
        [NonSerialized]
        internal int       m_iZoomStartY;
        /// <summary>
        /// Starts null so the dispose branch in InitializeView is skipped on first construction; it
        /// is built there from the default axes.
        /// </summary>
        internal Map       m_map = null;
        internal AutoLabelLocator m_autoLabelLocator = null;

        internal bool      m_bAutoSpaceLegendBoxes;

        /// <summary>
        /// Jagged arrays with one inner array per outer slot; they are not serialized and start
        /// null.
        /// </summary>
        [NonSerialized]
        internal MapItem[][]    m_mapItems;
        [NonSerialized]
        internal Line[][]       m_mapLines;
        /// <summary>
        /// Handler fields are marked NonSerialized, so subscriptions are not saved with the view.
        /// </summary>
        [NonSerialized]
        private BeforeZoomingEventHandler     m_beforeZoomingHandler;
        [NonSerialized]
        private BeforePanningEventHandler    m_beforePanningHandler;
        [NonSerialized]
        private ZoomedEventHandler              m_zoomedHandler;
        [NonSerialized]
        private PannedEventHandler      m_pannedHandler;
        [NonSerialized]
        private YAxisGapChangedEventHandler      m_yAxisGapChangedHandler;

        /// <summary>
        /// Serialized, and null unless assigned elsewhere; nothing in this class creates it.
        /// </summary>
        internal DataCursorXY m_dataCursor = null;

        [NonSerialized]
        internal int     m_iAnimationStep;
        [NonSerialized]
        internal int     m_iAnimationStepCount;


        /// <summary>
        /// Null from the field initializer; InitializeView replaces it with a new list holding one
        /// LegendBoxXY.
        /// </summary>
        internal LegendBoxXYList m_listLegendBoxes = null;

        internal ImageLayerList m_listImageLayers = null;

        /// <summary>
        /// Parameterless constructor, which a serializer needs; it runs the same setup as the owner
        /// constructor.
        /// </summary>
        public ViewXY()
        {
            InitializeView();
        }

        /// <summary>
        /// The base constructor receives the owner before InitializeView runs, so setup code can
        /// reach the owning chart.
        /// </summary>
        public ViewXY(LightningChart owner)
            : base(owner)
        {

            InitializeView();
        }

        /// <summary>
        /// Order matters here: the default axes must exist before the Map is constructed, because
        /// the map receives them. Field initializers have already run, so the axis lists exist and
        /// the default axes are appended to them rather than replacing them.
        /// </summary>
        private void InitializeView()
        {
            m_renderState = new eljfk();
            // Post-increment: the view takes the current counter value and the counter moves on,
            // e.g. counter 3 gives this view id 3 and leaves the counter at 4.
            d_IdViewXY = d_IdViewXYCount++;
            CreateZoomPanOptions();
            CreateAutoLabelLocator();
            CreateBarViewOptions();
            CreateAxisLayout();
            // Creates the ThinBorderXY stored in m_tbMarginBorder, disposing any earlier one.
            CreateMarginBorder();
            rbrjo();
            AxisY axisY = CreateDefaultAxisY();
            AxisX axisX = CreateDefaultAxisX();
            // Any map that already exists is disposed before being replaced.
            if (m_map != null)
            {
                m_map.Dispose();
            }
            m_map = new Map(this, axisX, axisY);
            LegendBoxXY legendBox = new LegendBoxXY(this);
            // The list is cleared and then replaced by a fresh list, so the view ends with exactly
            // one legend box.
            m_listLegendBoxes.DisposeAllAndClear();
            m_listLegendBoxes = new LegendBoxXYList();
            m_listLegendBoxes.Add(legendBox);

            // Replaces the list made by the field initializer, which leaves the image layer list
            // empty.
            m_listImageLayers = new ImageLayerList();

            // Clear
            m_listPersistentLayers = new List<PersistentSeriesRenderingLayerBase>();
        }

        /// <summary>
        /// Runs the base implementation first and then rblyq, so the XY-specific step always sees
        /// the base step's result.
        /// </summary>
        internal override void rbhmd()
        {
            base.rbhmd();
            rblyq();
        }

        /// <summary>
        /// Disposes the previous options object before building a new one that is bound to this
        /// view.
        /// </summary>
        protected override void CreateZoomPanOptions()
        {
            if (m_zoomPanOptions!=null)
            {
                m_zoomPanOptions.Dispose();
            }
            m_zoomPanOptions = new ZoomPanOptions(this);
        }

        private void CreateAutoLabelLocator()
        {
            if (m_autoLabelLocator != null)
            {
                m_autoLabelLocator.Dispose();
            }
            m_autoLabelLocator = new AutoLabelLocator(this);
        }

        private void CreateBarViewOptions()
        {
            if (m_barViewOptions != null)
            {
                m_barViewOptions.Dispose();
            }
            m_barViewOptions = new BarViewOptions(this);
        }

        private void CreateMarginBorder()
        {
            if (m_tbMarginBorder != null)
            {
                m_tbMarginBorder.Dispose();
            }
            m_tbMarginBorder = new ThinBorderXY(this);
        }

        /// <summary>
        /// Creates the list only when it is null; normally the field initializer has already made
        /// it, so the new axis is appended after any existing axes.
        /// </summary>
        private AxisY CreateDefaultAxisY()
        {
            if (m_listYAxes == null)
            {
                m_listYAxes = new AxisYList();
            }
            AxisY axis = new AxisY(this);
            m_listYAxes.Add(axis);
            return axis;
        }

        /// <summary>
        /// Works like CreateDefaultAxisY: the list is created only if null, and the new axis is
        /// appended and returned.
        /// </summary>
        private AxisX CreateDefaultAxisX()
        {
            if (m_listXAxes == null)
            {
                m_listXAxes = new AxisXList();
            }
            AxisX axis = new AxisX(this);
            m_listXAxes.Add(axis);
            return axis;
        }

        private void CreateAxisLayout()
        {
            if (m_axisLayout != null)
            {
                m_axisLayout.Dispose();
            }

            m_axisLayout = new AxisLayout(this);
        }

        /// <summary>
        /// Setting the same instance again does not dispose it, because the disposal branch
        /// requires a different object. A non-null value is bound through rbrjb(this). Null is
        /// never stored for long: a new default layout is created and rbjkh is then called, a step
        /// the other Set* helpers do not take.
        /// </summary>
        private void SetAxisLayout(AxisLayout value)
        {
            if (m_axisLayout != null && m_axisLayout != value)
            {
                m_axisLayout.Dispose();
            }
            m_axisLayout = value;
            if (m_axisLayout != null)
            {
                m_axisLayout.rbrjb(this);
            }
            else
            {
                CreateAxisLayout();
                rbjkh();
            }
        }

        /// <summary>
        /// A new instance causes the old one to be disposed; null is replaced by a fresh default
        /// BarViewOptions.
        /// </summary>
        private void SetBarViewOptions(BarViewOptions value)
        {
            if (m_barViewOptions != null && m_barViewOptions != value)
            {
                m_barViewOptions.Dispose();
            }
            m_barViewOptions = value;
            if (m_barViewOptions != null)
            {
                m_barViewOptions.rbrjb(this);
            }
            else
            {
                CreateBarViewOptions();
            }
        }

        /// <summary>
        /// Works like the other Set* helpers: the old border is disposed only when a different
        /// instance arrives, and null falls back to a new ThinBorderXY.
        /// </summary>
        private void SetMarginBorder(ThinBorderXY value)
        {
            if (m_tbMarginBorder != null && m_tbMarginBorder != value)
            {
                m_tbMarginBorder.Dispose();
            }
            m_tbMarginBorder = value;
            if (m_tbMarginBorder != null)
            {
                m_tbMarginBorder.rbrjb(this);
            }
            else
            {
                CreateMarginBorder();
            }
        }

        /// <summary>
        /// Same replace, bind and default-on-null pattern applied to the auto label locator.
        /// </summary>
        private void SetAutoLabelLocator(AutoLabelLocator value)
        {
            if (m_autoLabelLocator != null && m_autoLabelLocator != value)
            {
                m_autoLabelLocator.Dispose();
            }
            m_autoLabelLocator = value;
            if (m_autoLabelLocator != null)
            {
                m_autoLabelLocator.rbrjb(this);
            }
            else
            {
                CreateAutoLabelLocator();
            }
        }


        /// <summary>
        /// Same pattern for zoom and pan options; null leads to CreateZoomPanOptions, which builds
        /// a new default.
        /// </summary>
        private void SetZoomPanOptions(ZoomPanOptions value)
        {
            if (m_zoomPanOptions != null && m_zoomPanOptions != value)
            {
                m_zoomPanOptions.Dispose();
            }
            m_zoomPanOptions = value;
            if (m_zoomPanOptions != null)
            {
                m_zoomPanOptions.rbrjb(this);
            }
            else
            {
                CreateZoomPanOptions();
            }
        }

        /// <summary>
        /// Only sets the flag; any effect comes from code that reads
        /// m_bUseMultithreadingForBlockSeries, which defaults to true.
        /// </summary>
        public void EnableParallelComputationForSampleDataBlockSeries(bool enable)
        {
            m_bUseMultithreadingForBlockSeries = enable;
        }

        internal bool m_bUseMultithreadingForBlockSeries = true;

        [NonSerialized]
        internal bool m_bUpdateXAxes = true;
        [NonSerialized]
        internal bool m_bUpdateYAxes = true;
        /// <summary>
        /// The four edge item lists are preallocated with capacity 50 and are not serialized.
        /// </summary>
        [NonSerialized]
        internal List<tavxd> m_listTopItems = new List<tavxd>(50);
        [NonSerialized]
        internal List<tavxd> m_listBottomItems = new List<tavxd>(50);
        [NonSerialized]
        internal List<tavxd> m_listLeftItems = new List<tavxd>(50);
        [NonSerialized]
        internal List<tavxd> m_listRightItems = new List<tavxd>(50);
        [NonSerialized]
        internal bool m_bFirstRender = true;
        /// <summary>
        /// Holds batches of range changes, one list per push; it is created with an initial
        /// capacity of 10.
        /// </summary>
        [NonSerialized]
        private Stack<List<RangeChangeInfo>> m_stackRangeChanges = new Stack<List<RangeChangeInfo>>(10);
        /// <summary>
        /// Starts with width and height of float.MinValue rather than a real size.
        /// </summary>
        [NonSerialized]
        internal Rectangle m_rectPreviousGraph = new Rectangle(0f, 0f, float.MinValue, float.MinValue);
        private Random m_randomizer = new Random();
        [NonSerialized]
        internal List<PersistentSeriesRenderingLayerBase> m_listPersistentLayers = new List<PersistentSeriesRenderingLayerBase>();
        [NonSerialized]
        private Stopwatch m_stopwatch = new Stopwatch();
        /// <summary>
        /// The four previous-edge fields start at int.MinValue.
        /// </summary>
        [NonSerialized]
        internal int m_iPreviousLeft = -2147483648;
        [NonSerialized]
        internal int m_iPreviousTop = -2147483648;
        [NonSerialized]
        internal int m_iPreviousRight = -2147483648;
        [NonSerialized]
        internal int m_iPreviousBottom = -2147483648;
        /// <summary>
        /// Both first-pass flags start true and are not serialized, so a deserialized view has them
        /// at false, the default for bool.
        /// </summary>
        [NonSerialized]
        internal bool m_bFirstLayout = true;
        /// <summary>
        /// Serialized collections created by field initializers, so they exist even before
        /// InitializeView runs.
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
        internal ChartEventMarkerList m_listChartEventMarkers = new ChartEventMarkerList();

        /// <summary>
        /// Gets list of all series added into SampleDataSeries, PointLineSeries and FreeformPointLineSeries.
        /// </summary>
        [Description("Gets list of all series added into SampleDataSeries, PointLineSeries and FreeformPointLineSeries.")]
        public IList<PointLineSeriesBase> GetAllLineSeries()
        {
            // The result groups the types in a fixed order: SampleDataSeries, then
            // PointLineSeries, then FreeformPointLineSeries.
            List<PointLineSeriesBase> list = new List<PointLineSeriesBase>();
            // Sorting is done within each type separately. For example, a SampleDataSeries with
            // ZIndex 5 still comes before a PointLineSeries with ZIndex 1. OrderBy is stable, so
            // equal ZIndex values keep their list order.
            if (rbemg != null && rbemg.ViewXY.m_bApplyZIndex)
            {
                foreach (SampleDataSeries item in from x in m_listSampleDataSeries orderby x.ZIndex select x)
                {
                    list.Add(item);
                }
                foreach (PointLineSeries item2 in from x in m_listPointLineSeries orderby x.ZIndex select x)
                {
                    list.Add(item2);
                }
                foreach (FreeformPointLineSeries item3 in from x in m_listFreeformPointLineSeries orderby x.ZIndex select x)
                {
                    list.Add(item3);
                }
            }
            else
            {
                // A null list counts as empty in this branch, so the loop adds nothing for it.
                int num = ((m_listSampleDataSeries != null) ? m_listSampleDataSeries.Count : 0);
                for (int i = 0; i < num; i++)
                {
                    list.Add(m_listSampleDataSeries[i]);
                }

                int num2 = ((m_listPointLineSeries != null) ? m_listPointLineSeries.Count : 0);
                for (int j = 0; j < num2; j++)
                {
                    list.Add(m_listPointLineSeries[j]);
                }

                int num3 = ((m_listFreeformPointLineSeries != null) ? m_listFreeformPointLineSeries.Count : 0);
                for (int k = 0; k < num3; k++)
                {
                    list.Add(m_listFreeformPointLineSeries[k]);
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
            // FreeformPointLineSeries is not included here; the types gathered are SampleData,
            // PointLine, SampleDataBlock and LiteLine, in that order.
            List<ILevelTriggable> list = new List<ILevelTriggable>();
            if (rbemg != null && rbemg.ViewXY.m_bApplyZIndex)
            {
                // In this branch each list is checked for null before it is sorted, so a missing
                // list is skipped.
                if (m_listSampleDataSeries != null)
                {
                    foreach (SampleDataSeries item in from x in m_listSampleDataSeries orderby x.ZIndex select x)
                    {
                        list.Add(item);
                    }
                }
                if (m_listPointLineSeries != null)
                {
                    foreach (PointLineSeries item2 in from x in m_listPointLineSeries orderby x.ZIndex select x)
                    {
                        list.Add(item2);
                    }
                }
                if (m_listSampleDataBlockSeries != null)
                {
                    foreach (SampleDataBlockSeries item3 in from x in m_listSampleDataBlockSeries orderby x.ZIndex select x)
                    {
                        list.Add(item3);
                    }
                }
                if (m_listLiteLineSeries != null)
                {
                    foreach (LiteLineSeries item4 in from x in m_listLiteLineSeries orderby x.ZIndex select x)
                    {
                        list.Add(item4);
                    }
                }
            }
            else
            {
                // Unsorted branch: each list is copied by index in its stored order, and a null
                // list contributes nothing.
                int num = ((m_listSampleDataSeries != null) ? m_listSampleDataSeries.Count : 0);
                for (int i = 0; i < num; i++)
                {
                    list.Add(m_listSampleDataSeries[i]);
                }

                int num2 = ((m_listPointLineSeries != null) ? m_listPointLineSeries.Count : 0);
                for (int j = 0; j < num2; j++)
                {
                    list.Add(m_listPointLineSeries[j]);
                }

                int num3 = ((m_listSampleDataBlockSeries != null) ? m_listSampleDataBlockSeries.Count : 0);
                for (int k = 0; k < num3; k++)
                {
                    list.Add(m_listSampleDataBlockSeries[k]);
                }

                int num5 = ((m_listLiteLineSeries != null) ? m_listLiteLineSeries.Count : 0);
                for (int m = 0; m < num5; m++)
                {
                    list.Add(m_listLiteLineSeries[m]);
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
            // The collections are copied first; when sorting is on, a new list sorted by ZIndex is
            // returned instead of the copy.
            List<LineCollection> list = new List<LineCollection>();
            int num = ((m_listLineCollections != null) ? m_listLineCollections.Count : 0);
            for (int i = 0; i < num; i++)
            {
                list.Add(m_listLineCollections[i]);
            }
            // Reads the flag through m_viewXY, whereas the other queries read it through the
            // ViewXY property.
            if (rbemg != null && rbemg.m_viewXY.m_bApplyZIndex)
            {
                return (from x in list
                        orderby x.ZIndex
                        select x).ToList();
            }
            else
            {
                return list;
            }

        }

        /// <summary>
        /// Gets list of series added into SampleDataSeries, PointLineSeries and FreeformPointLineSeries, belonging to given X axis.
        /// </summary>
        [Description("Gets list of series added into SampleDataSeries, PointLineSeries and FreeformPointLineSeries, belonging to given X axis.")]
        public IList<PointLineSeriesBase> GetLineSeriesOfAxisX(AxisX axisX)
        {
            // Order follows GetAllLineSeries, so ZIndex sorting applies here when it is enabled.
            List<PointLineSeriesBase> list = new List<PointLineSeriesBase>();
            foreach (PointLineSeriesBase item in GetAllLineSeries())
            {
                if (item != null)
                {
                    // A series with no X axis reference is first passed to rbrjb(this), so calling
                    // this query can change series state before the comparison.
                    if (item.rbkqe == null)
                    {
                        item.rbrjb(this);
                    }
                    // Compares by reference: only the exact AxisX instance passed in matches, and
                    // passing null matches nothing once rbkqe has been filled in.
                    if (item.rbkqe == axisX)
                    {
                        list.Add(item);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Grid series always come before mesh series; when sorting is on, ZIndex orders items
        /// within each type only.
        /// </summary>
        public IList<IntensitySeriesBase> GetAllIntensitySeries()
        {
            List<IntensitySeriesBase> list = new List<IntensitySeriesBase>();
            if (rbemg != null && rbemg.ViewXY.m_bApplyZIndex)
            {
                foreach (IntensityGridSeries item in from x in m_listIntensityGridSeries orderby x.ZIndex select x)
                {
                    list.Add(item);
                }
                foreach (IntensityMeshSeries item2 in from x in m_listIntensityMeshSeries orderby x.ZIndex select x)
                {
                    list.Add(item2);
                }
            }
            else
            {
                int num = ((m_listIntensityGridSeries != null) ? m_listIntensityGridSeries.Count : 0);
                for (int i = 0; i < num; i++)
                {
                    list.Add(m_listIntensityGridSeries[i]);
                }

                int num2 = ((m_listIntensityMeshSeries != null) ? m_listIntensityMeshSeries.Count : 0);
                for (int j = 0; j < num2; j++)
                {
                    list.Add(m_listIntensityMeshSeries[j]);
                }
            }
            return list;
        }

        /// <summary>
        /// Exact match on the stored legend box index; an index that no series uses gives an empty
        /// list. Items are not checked for null here.
        /// </summary>
        internal IList<IntensitySeriesBase> GetIntensitySeriesOfLegendBox(int legendBoxIndex)
        {
            List<IntensitySeriesBase> list = new List<IntensitySeriesBase>();
            foreach (IntensitySeriesBase item in GetAllIntensitySeries())
            {
                if (item.m_iLegendBoxIndex == legendBoxIndex)
                {
                    list.Add(item);
                }
            }
            return list;
        }

        /// <summary>
        /// Follows the same steps as GetLineSeriesOfAxisX for intensity series: null items are
        /// skipped, an unset X axis reference is filled through rbrjb(this), and then the axis is
        /// compared by reference.
        /// </summary>
        public IList<IntensitySeriesBase> GetIntensitySeriesOfAxisX(AxisX axisX)
        {
            List<IntensitySeriesBase> list = new List<IntensitySeriesBase>();
            foreach (IntensitySeriesBase item in GetAllIntensitySeries())
            {
                if (item != null)
                {
                    if (item.rbkqe == null)
                    {
                        item.rbrjb(this);
                    }
                    if (item.rbkqe == axisX)
                    {
                        list.Add(item);
                    }
                }
            }
            return list;
        }
    }
}

/*
 * Holds the state of an XY chart view and the methods that build it and read it. Each series type
 * has its own typed list, alongside the axis, annotation, cursor and legend box lists and scratch
 * fields for rendering and mouse interaction. The constructors run init, which creates the default
 * option objects, appends an X and a Y axis, builds a map bound to those two axes and adds one
 * legend box. The query methods copy series from the typed lists into new flat lists, some
 * filtered by X axis or legend box index. The private Set_ methods swap an owned option object,
 * disposing the old one, binding the new one to this view, or creating a default when given null.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using System.Diagnostics;
using System.ComponentModel;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;

namespace ElvaRo.WPF.Charting.Views.ViewXY
{
    /// <summary>
    /// XY graph view. Allows super-fast data visualization in XY graph.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(ElvaRo.WPF.Charting.TypeConverters.GeneralTypeConverter))] 
    [DescriptionAttribute("XY graph view. Allows super-fast data visualization in XY graph.")]
    public partial class ViewXY : View2D
    {
        #region Public properties

        #endregion Public properties

        #region Private properties

        /// <summary>
        /// Serialized, unlike most scratch fields here, so the choice survives serialization; in
        /// this code only EnableParallelComputationForSampleDataBlockSeries writes it after
        /// construction.
        /// </summary>
        internal bool m_bUseMultithreadingForBlockSeries = true;
        [NonSerialized()]
        internal List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> m_listBlockSeriesSplitValues = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>(50);
        [NonSerialized()]
        internal List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> m_listBlockSeriesSplitPixels = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>(50);
        [NonSerialized()]
        internal List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> m_listBlockSeriesSplitPixelsInteger = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>(50);
        [NonSerialized()]
        internal List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> m_listBlockSeriesSplitRectangles = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>(50);
        [NonSerialized()]
        internal bool d_bIfNotSingleJob_DisableParallel = true;
        [NonSerialized()]
        private Stack<List<RangeChangeInfo>> m_rangeChangeResultStackForEvents = new Stack<List<RangeChangeInfo>>(10);
        [NonSerialized()]
        internal RectangleRD m_lastGraphAreaRectangle = new RectangleRD(0f, 0f, float.MinValue, float.MinValue);



        #endregion Private properties



        /// <summary>
        /// Set once in init from the static counter below, so it tells views apart in the order
        /// they were constructed.
        /// </summary>
        internal int d_IdViewXY;
        /// <summary>
        /// Static, so one counter is shared by every ViewXY, and this code never resets it. It
        /// counts init calls in the process, so the first view gets 0, the second 1, and so on.
        /// </summary>
        internal static int d_IdViewXYCount;


        #region Zooming & panning memebers
        internal PointInt m_pointMouseZoomCurrent;
        internal int m_iPreviousTimerRoundYAxisCount, m_iPreviousTimerRoundXAxisCount;
        #endregion

        #region Panning memebers
        internal PointInt m_pointPanStart;
        #endregion
        
        [NonSerialized()]
        internal int m_iGraphAreaDirtyCount;
        [NonSerialized()]
        internal int m_iGraphAreaDirtyCheckCount;
        [NonSerialized()]
        private SeriesBaseXY m_lastSeriesUnderMouse;

        [NonSerialized()]
        private PointFloat m_pointfGapAmountMax, m_pointfGapAmountMin;
        [NonSerialized()]
        private PointFloat m_pointfGapAmountRight, m_pointfGapAmountTop;

        [NonSerialized()]
        internal AxisY m_axisy_UI;
        [NonSerialized()]
        internal AxisX m_axisx_UI;

        [NonSerialized()]
        private bool m_bMouseScrollGoingUpNow, m_bMouseScrollGoingDownNow;

        internal int m_iCountVisibleSeries;
        [NonSerialized()]
        internal int m_iRenderRound;

        internal ZoomPanOptions m_zoomPanOptions;


        [NonSerialized()]
        private RenderRectangleChangeTimes m_renderRectangleChangeTimes;
        [NonSerialized()]
        internal bool m_bWereAxisRangesChanged;
        [NonSerialized()]
        internal bool m_bIncludePreviousTicksToDirtyCheck;
        [NonSerialized()]
        internal GraphSegmentInfo m_graphSegmentInfo;
        [NonSerialized()]
        internal float m_fScrollSensitivity;
        [NonSerialized()]
        internal RectangleRD m_renderRectangle;
        [NonSerialized()]
        internal RectangleRD m_previousRenderRectangle;
        [NonSerialized()]
        internal System.Collections.Generic.IList<SeriesBaseXY> m_listVisibleSeries;
        [NonSerialized()]
        internal int m_iViewPortPlottingAreaWidth, m_iViewPortPlottingAreaHeight;
        [NonSerialized()]
        internal bool m_bAutomaticMouseZoomOrPanRunning;

        internal BarViewOptions m_barViewOptions;
        internal AxisLayout m_axisLayout;
        internal bool m_bDropOldSeriesData;
        internal bool m_bDropOldEventMarkers;
        [NonSerialized()]
        internal int m_iRecordCount, m_iRecordSize;
        #region AxisList
        internal AxisXList m_listXAxes = new AxisXList(); // Holds AxisX objects
        internal AxisYList m_listYAxes = new AxisYList(); // Holds AxisY objects

        #endregion
        #region AnnotationList
        internal AnnotationXYList m_listAnnotations = new AnnotationXYList(); // Holds Annotation objects
        #endregion
        #region SeriesLists
        /// <summary>
        /// Each series type has its own list, and the order of these declarations has no effect.
        /// The order used when lists are combined is set separately in Get2DSeriesEnumerator,
        /// GetAll2DSeries and the other getters below.
        /// </summary>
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
        #endregion
        #region CursorLists
        internal LineSeriesCursorList m_listCursors = new LineSeriesCursorList();
        internal ChartEventMarkerList m_listChartEventMarkers = new ChartEventMarkerList();
        #endregion
        #region Maps
        /// <summary>
        /// Rebuilt in init from the X and Y axes that init has just appended, after any previous
        /// map is disposed.
        /// </summary>
        internal ElvaRo.WPF.Charting.Maps.Map m_map;
        #endregion
        #region AutoLocator
        internal AutoLabelLocator m_autoLabelLocator;
        #endregion
        #region AutoSpaceLegendBoxes
        internal bool m_bAutoSpaceLegendBoxes;
        #endregion
        /// <summary>
        /// These jagged arrays are NonSerialized and have no initializer, so they are null until
        /// some other code assigns them.
        /// </summary>
        [NonSerialized()]
        internal ElvaRo.WPF.Charting.Maps.MapItem[][] m_mapItems;
        [NonSerialized()]
        internal ElvaRo.WPF.Charting.Maps.Line[][] m_mapLines;
        #region Events
        [NonSerialized()]
        private BeforeZoomingEventHandler m_beforeZoomingEventHandler;
        [NonSerialized()]
        private BeforePanningEventHandler m_beforePanningEventHandler;
        [NonSerialized()]
        private ZoomedEventHandler m_zoomedEventHandler;
        [NonSerialized()]
        private PannedEventHandler m_pannedEventHandler;
        [NonSerialized()]
        private YAxisGapChangedEventHandler m_yaxisGapChangedEventHandler;
        internal ElvaRo.WPF.Charting.DataCursor.DataCursorXY m_dataCursor;
        #endregion
        #region Private members
        [NonSerialized()]
        internal int m_iMouseHoldingStartX, m_iMouseHoldingStartY;
        #endregion
        private Random m_randomizer = new System.Random();
        /// <summary>
        /// Neither list has an initializer; init assigns both, so they are non-null after either
        /// constructor has run.
        /// </summary>
        internal LegendBoxXYList m_listLegendBoxes;
        internal ImageLayerList m_listImageLayers;
        [NonSerialized()]
        internal List<PersistentSeriesRenderingLayerBase> m_listPersistentRenderingLayers = new List<PersistentSeriesRenderingLayerBase>();
        [NonSerialized()]
        private System.Diagnostics.Stopwatch auto_grab_stopwatch = new System.Diagnostics.Stopwatch();
        [NonSerialized()]
        internal int m_iLastPositionX = int.MinValue;
        [NonSerialized()]
        internal int m_iLastPositionY = int.MinValue;
        #region Silly methods retained because they may be used by customer...
        /// <summary>
        /// Enables or disables multithreading for rendering BlockSeries (default enabled).
        /// </summary>
        public void EnableParallelComputationForSampleDataBlockSeries(bool enable)
        {
            // Only stores the flag. Nothing here re-renders, so the new setting applies to
            // whatever block series work reads the field later.
            this.m_bUseMultithreadingForBlockSeries = enable;
        }

        /// <summary>
        /// Gets list of all series added into SampleDataSeries, PointLineSeries and FreeformPointLineSeries.
        /// </summary>
        [Description("Gets list of all series added into SampleDataSeries, PointLineSeries and FreeformPointLineSeries.")]
        public System.Collections.Generic.IList<PointLineSeriesBase> GetAllLineSeries()
        {
            // Builds a new list on every call, so callers may add to it or remove from it without
            // touching the view's typed lists; the series objects themselves are shared. A null
            // typed list counts as zero items. The result holds sample data series first, then
            // point line series, then freeform point line series.
            List<PointLineSeriesBase> pointlineseriesList = new List<PointLineSeriesBase>();

            // Add all series...
            int siz = (m_listSampleDataSeries != null ? m_listSampleDataSeries.Count : 0);
            for (int i = 0; i < siz; i++)
                pointlineseriesList.Add(m_listSampleDataSeries[i]);

            int siz2 = (m_listPointLineSeries != null ? m_listPointLineSeries.Count : 0);
            for (int i = 0; i < siz2; i++)
                pointlineseriesList.Add(m_listPointLineSeries[i]);

            int siz3 = (m_listFreeformPointLineSeries != null ? m_listFreeformPointLineSeries.Count : 0);
            for (int i = 0; i < siz3; i++)
                pointlineseriesList.Add(m_listFreeformPointLineSeries[i]);

            return pointlineseriesList;
        }



        /// <summary>
        /// Gets list of all triggable series.
        /// </summary>
        [Description("Gets list of all triggable series.")]
        public System.Collections.Generic.IList<ILevelTriggable> GetAllTriggableLineSeries()
        {
            // Differs from GetAllLineSeries: freeform point line series are left out, and sample
            // data block series and lite line series are added. The result lists all sample data
            // series first, then point line, block and lite line series.
            List<ILevelTriggable> pointlineseriesList = new List<ILevelTriggable>();

            // Add all series...
            int siz = (m_listSampleDataSeries != null ? m_listSampleDataSeries.Count : 0);
            for (int i = 0; i < siz; i++)
                pointlineseriesList.Add(m_listSampleDataSeries[i]);

            int siz2 = (m_listPointLineSeries != null ? m_listPointLineSeries.Count : 0);
            for (int i = 0; i < siz2; i++)
                pointlineseriesList.Add(m_listPointLineSeries[i]);

            int siz3 = (m_listSampleDataBlockSeries != null ? m_listSampleDataBlockSeries.Count : 0);
            for (int i = 0; i < siz3; i++)
                pointlineseriesList.Add(m_listSampleDataBlockSeries[i]);

            int siz4 = (m_listLiteLineSeries != null ? m_listLiteLineSeries.Count : 0);
            for (int i = 0; i < siz4; i++)
                pointlineseriesList.Add(m_listLiteLineSeries[i]);

            return pointlineseriesList;
        }

        /// <summary>
        /// Gets list of all series added into LineCollections.
        /// </summary>
        [Description("Gets list of all series added into LineCollections.")]
        public System.Collections.Generic.IList<LineCollection> GetAllLineCollectionSeries()
        {
            // Copies the line collections into a new list; an empty or null collection list yields
            // an empty result.
            List<LineCollection> pointlineseriesList = new List<LineCollection>();

            // Add all series...
            int siz = (m_listLineCollections != null ? m_listLineCollections.Count : 0);
            for (int i = 0; i < siz; i++)
                pointlineseriesList.Add(m_listLineCollections[i]);

            return pointlineseriesList;
        }

        /// <summary>
        /// Gets list of series added into SampleDataSeries, PointLineSeries and FreeformPointLineSeries, belonging to given X axis.
        /// </summary>
        [Description("Gets list of series added into SampleDataSeries, PointLineSeries and FreeformPointLineSeries, belonging to given X axis.")]
        public System.Collections.Generic.IList<PointLineSeriesBase> GetLineSeriesOfAxisX(AxisX axisX)
        {
            // Filters the result of GetAllLineSeries, so it covers the same three series types in
            // the same order.
            List<PointLineSeriesBase> pointlineseriesList = new List<PointLineSeriesBase>();

            // Add all series...
            System.Collections.Generic.IList<PointLineSeriesBase> plist = GetAllLineSeries();
            foreach (PointLineSeriesBase blsobj in plist)
            {
                // Null entries in the typed lists are skipped instead of failing the loop.
                if (blsobj != null)
                {
                    // Make sure the axes are reassigned to new objects if they were created after series were created...
                    if (blsobj.m_axisX == null)
                        blsobj.SetNewParent(this);
                    // A series whose axis was still null is first given a chance by SetNewParent
                    // to pick up an axis of this view, so asking for series can change their
                    // state. Matching uses == against the given axis object.
                    if (blsobj.m_axisX == axisX)
                        pointlineseriesList.Add(blsobj);
                }
            }

            return pointlineseriesList;
        }

        /// <summary>
        /// Gets list of IntensitySeries (Grid series and Mesh Series)...
        /// </summary>
        public System.Collections.Generic.IList<IntensitySeriesBase> GetAllIntensitySeries()
        {
            // Grid series come before mesh series in the result; each call returns a new list.
            List<IntensitySeriesBase> blockseriesList = new List<IntensitySeriesBase>();

            int siz = (m_listIntensityGridSeries != null ? m_listIntensityGridSeries.Count : 0);
            for (int i = 0; i < siz; i++)
                blockseriesList.Add(m_listIntensityGridSeries[i]);

            int siz2 = (m_listIntensityMeshSeries != null ? m_listIntensityMeshSeries.Count : 0);
            for (int i = 0; i < siz2; i++)
                blockseriesList.Add(m_listIntensityMeshSeries[i]);

            return blockseriesList;
        }

        /// <summary>
        /// Keeps only intensity series whose m_iLegendBoxIndex equals the given index exactly, so
        /// the order is still grids first, then meshes. An index that no series carries returns an
        /// empty list.
        /// </summary>
        internal System.Collections.Generic.IList<IntensitySeriesBase> GetAllIntensitySeries_forLegendBox(int iLegendBoxIndex)
        {
            List<IntensitySeriesBase> blockseriesList = new List<IntensitySeriesBase>();


            System.Collections.Generic.IList<IntensitySeriesBase> iseriesList = this.GetAllIntensitySeries();

            foreach (IntensitySeriesBase iseries in iseriesList)
            {
                if (iseries.m_iLegendBoxIndex == iLegendBoxIndex)
                {
                    blockseriesList.Add(iseries);
                }

            }




            return blockseriesList;
        }


        /// <summary>
        /// Applies the same axis repair and == match as GetLineSeriesOfAxisX, but to the grid and
        /// mesh series from GetAllIntensitySeries.
        /// </summary>
        public System.Collections.Generic.IList<IntensitySeriesBase> GetIntensitySeriesOfAxisX(AxisX axisX)
        {
            List<IntensitySeriesBase> blockseriesList = new List<IntensitySeriesBase>();

            System.Collections.Generic.IList<IntensitySeriesBase> iseriesList = this.GetAllIntensitySeries();

            foreach (IntensitySeriesBase iseries in iseriesList)
            {

                // Null intensity entries are skipped before the axis check.
                if (iseries != null)
                {
                    // Make sure the axes are reassigned to new objects if they were created after series were created...
                    if (iseries.m_axisX == null)
                        iseries.SetNewParent(this);
                    if (iseries.m_axisX == axisX)
                        blockseriesList.Add(iseries);
                }
            }

            return blockseriesList;
        }

        /// <summary>
        /// Gets list of all series added into SampleDataSeries, PointLineSeries, FreeformPointLineSeries, AreaSeries and HighLowSeries.
        /// </summary>
        [DescriptionAttribute("Gets list of all series added into SampleDataSeries, PointLineSeries, FreeformPointLineSeries, AreaSeries and HighLowSeries.")]
        public System.Collections.Generic.IList<PointLineSeriesBase> Get2DDataSeries()
        {
            // Covers five types: the three line series types of GetAllLineSeries and then high-low
            // and area series, each type appended as a whole block.
            List<PointLineSeriesBase> pointlineseriesList = new List<PointLineSeriesBase>();

            // Add all series...
            // - The order here determines depth order...
            // - LINE SERIES
            int siz = (m_listSampleDataSeries != null ? m_listSampleDataSeries.Count : 0);
            for (int i = 0; i < siz; i++)
                pointlineseriesList.Add(m_listSampleDataSeries[i]);

            int siz2 = (m_listPointLineSeries != null ? m_listPointLineSeries.Count : 0);
            for (int i = 0; i < siz2; i++)
                pointlineseriesList.Add(m_listPointLineSeries[i]);

            int siz3 = (m_listFreeformPointLineSeries != null ? m_listFreeformPointLineSeries.Count : 0);
            for (int i = 0; i < siz3; i++)
                pointlineseriesList.Add(m_listFreeformPointLineSeries[i]);

            // - OTHER CHARTING 2D SERIES

            int siz5 = (m_listHighLowSeries != null ? m_listHighLowSeries.Count : 0);
            // High-low series are added before area series, so area series come last in the
            // result.
            for (int i = 0; i < siz5; i++)
                pointlineseriesList.Add(m_listHighLowSeries[i]);

            int siz6 = (m_listAreaSeries != null ? m_listAreaSeries.Count : 0);
            for (int i = 0; i < siz6; i++)
                pointlineseriesList.Add(m_listAreaSeries[i]);

            return pointlineseriesList;
        }

        /// <summary>
        /// Get list of all highlow series.
        /// </summary>
        [DescriptionAttribute("Get list of all highlow series.")]
        public System.Collections.Generic.IList<HighLowSeriesBase> GetAllHighLowSeries()
        {
            // The typed lists are read directly, without the null fallback the other getters use.
            // All high-low series come first and area series follow, so the result is not high-low
            // series alone.
            List<HighLowSeriesBase> blockseriesList = new List<HighLowSeriesBase>();

            // Add all series...
            for (int i = 0; i < this.m_listHighLowSeries.Count; i++)
                blockseriesList.Add(this.m_listHighLowSeries[i]);

            for (int i = 0; i < this.m_listAreaSeries.Count; i++)
                blockseriesList.Add(this.m_listAreaSeries[i]);

            return blockseriesList;
        }

        /// <summary>
        /// Get list of highlow series belonging to given X axis
        /// </summary>
        [DescriptionAttribute("Get list of highlow series belonging to given X axis")]
        public System.Collections.Generic.IList<HighLowSeriesBase> GetHighLowSeriesOfAxisX(AxisX axisX)
        {
            // Filters GetAllHighLowSeries, so area series on the given axis are returned too.
            // Series with no axis are bound via SetNewParent before the == match.
            List<HighLowSeriesBase> blockseriesList = new List<HighLowSeriesBase>();

            System.Collections.Generic.IList<HighLowSeriesBase> hlseriesList = this.GetAllHighLowSeries();

            foreach (HighLowSeriesBase hlseries in hlseriesList)
            {
                if (hlseries != null)
                {
                    // Make sure the axes are reassigned to new objects if they were created after series were created...
                    if (hlseries.m_axisX == null)
                        hlseries.SetNewParent(this);
                    if (hlseries.m_axisX == axisX)
                        blockseriesList.Add(hlseries);
                }
            }

            return blockseriesList;
        }

        /// <summary>
        /// Finds out if the given position is over graph area (input in DIPs)
        /// </summary>
        [DescriptionAttribute("Finds out if the given position is over graph area (input in DIPs)")]
        public bool IsPositionOverGraphArea(int x, int y)
        {
            // Without an attached chart the coordinates reach PositionOverGraph unscaled.
            if (this.m_Chart != null)
            {
                // Each coordinate is multiplied by its own chart factor, rbjaj for x and rbjak for
                // y, and the cast truncates toward zero. For example, x = 101 with a factor of 1.5
                // gives 151.5, which becomes 151.
                x = (int)(x * this.m_Chart.rbjaj);
                y = (int)(y * this.m_Chart.rbjak);
            }
            return this.PositionOverGraph(new CoordXY(x, y));
        }
        #endregion

        #region IEnumerablesOfSeries

        /// <summary>
        /// Wraps the same eighteen typed lists that GetAll2DSeries copies, in the same order,
        /// without first copying them into a new list.
        /// </summary>
        public System.Collections.Generic.IEnumerator<SeriesBaseXY> Get2DSeriesEnumerator()
        {
            // -this order affects to render order. Left ones are behind the right ones...
            return new MultiListEnumerator<SeriesBaseXY>(new System.Collections.IList[] { m_listFreeformPointLineSeries, m_listPointLineSeries, m_listSampleDataSeries, m_listLineCollections, m_listConstantLineSeries, m_listBarSeries, m_listBands, m_listStockStickSeries,
            m_listHighLowSeries, m_listAreaSeries, m_listIntensityGridSeries, m_listIntensityMeshSeries, m_listPolygonSeries, m_listSampleDataBlockSeries, m_listLiteLineSeries, m_listLiteFreeformLineSeries, m_listDigitalLineSeries, m_listImageLayers}, false);
        }
        #endregion


        /// <summary>
        /// Gets all series
        /// </summary>
        [DescriptionAttribute("Gets all series")]
        public System.Collections.Generic.IList<SeriesBaseXY> GetAll2DSeries()
        {
            // Appends eighteen typed lists in the same order as the array handed to
            // Get2DSeriesEnumerator, so list order here matches render order. A null typed list
            // adds nothing.
            List<SeriesBaseXY> plist = new List<SeriesBaseXY>();

            #region Add all series...
            int siz = (m_listFreeformPointLineSeries != null ? m_listFreeformPointLineSeries.Count : 0);
            for (int i = 0; i < siz; i++)
                plist.Add(m_listFreeformPointLineSeries[i]);

            int siz2 = (m_listPointLineSeries != null ? m_listPointLineSeries.Count : 0);
            for (int i = 0; i < siz2; i++)
                plist.Add(m_listPointLineSeries[i]);

            int siz3 = (m_listSampleDataSeries != null ? m_listSampleDataSeries.Count : 0);
            for (int i = 0; i < siz3; i++)
                plist.Add(m_listSampleDataSeries[i]);

            int siz4 = (m_listLineCollections != null ? m_listLineCollections.Count : 0);
            for (int i = 0; i < siz4; i++)
                plist.Add(m_listLineCollections[i]);

            int siz5 = (m_listConstantLineSeries != null ? m_listConstantLineSeries.Count : 0);
            for (int i = 0; i < siz5; i++)
                plist.Add(m_listConstantLineSeries[i]);

            int siz6 = (m_listBarSeries != null ? m_listBarSeries.Count : 0);
            for (int i = 0; i < siz6; i++)
                plist.Add(m_listBarSeries[i]);

            int siz7 = (m_listBands != null ? m_listBands.Count : 0);
            for (int i = 0; i < siz7; i++)
                plist.Add(m_listBands[i]);

            int siz8 = (m_listStockStickSeries != null ? m_listStockStickSeries.Count : 0);
            for (int i = 0; i < siz8; i++)
                plist.Add(m_listStockStickSeries[i]);

            int siz9 = (m_listHighLowSeries != null ? m_listHighLowSeries.Count : 0);
            for (int i = 0; i < siz9; i++)
                plist.Add(m_listHighLowSeries[i]);

            int siz10 = (m_listAreaSeries != null ? m_listAreaSeries.Count : 0);
            for (int i = 0; i < siz10; i++)
                plist.Add(m_listAreaSeries[i]);

            int siz11 = (m_listIntensityGridSeries != null ? m_listIntensityGridSeries.Count : 0);
            for (int i = 0; i < siz11; i++)
                plist.Add(m_listIntensityGridSeries[i]);

            int siz12 = (m_listIntensityMeshSeries != null ? m_listIntensityMeshSeries.Count : 0);
            for (int i = 0; i < siz12; i++)
                plist.Add(m_listIntensityMeshSeries[i]);

            int siz13 = (m_listPolygonSeries != null ? m_listPolygonSeries.Count : 0);
            for (int i = 0; i < siz13; i++)
                plist.Add(m_listPolygonSeries[i]);

            int siz14 = (m_listSampleDataBlockSeries != null ? m_listSampleDataBlockSeries.Count : 0);
            for (int i = 0; i < siz14; i++)
                plist.Add(m_listSampleDataBlockSeries[i]);

            int siz15 = (m_listLiteLineSeries != null ? m_listLiteLineSeries.Count : 0);
            for (int i = 0; i < siz15; i++)
                plist.Add(m_listLiteLineSeries[i]);

            int siz16 = (m_listLiteFreeformLineSeries != null ? m_listLiteFreeformLineSeries.Count : 0);
            for (int i = 0; i < siz16; i++)
                plist.Add(m_listLiteFreeformLineSeries[i]);



            int siz17 = (m_listDigitalLineSeries != null ? m_listDigitalLineSeries.Count : 0);
            for (int i = 0; i < siz17; i++)
                plist.Add(m_listDigitalLineSeries[i]);


            // Image layers are appended last, after digital line series, matching their final
            // place in the enumerator's list array.
            int siz18 = (m_listImageLayers != null ? m_listImageLayers.Count : 0);
            for (int i = 0; i < siz18; i++)
                plist.Add(m_listImageLayers[i]);


            #endregion

            return plist;
        }














        #region ViewXY
        /// <summary>
        /// Constructor.
        /// </summary>
        public ViewXY()
        {
            // Runs the shared init after the base parameterless constructor.
            init();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="owner">owner of this view</param>
        public ViewXY(LightningChart owner) : base(owner)
        {
            // Passes the owner to View2D first, then runs init, so init runs after the base
            // constructor has finished.
            init();
        }

        /// <summary>
        /// Initialization of class members
        /// </summary>
        private void init()
        {
            // Gets a new RenderRectangleChangeTimes on each init, with no reference to any earlier
            // one.
            this.m_renderRectangleChangeTimes = new RenderRectangleChangeTimes();

            // The post-increment gives this view the counter's old value and then raises the
            // shared counter by one.
            this.d_IdViewXY = d_IdViewXYCount++;
            // - Renew ZoomPanOption...
            this.CreateZoomPanOptions();
            // The init helpers share one pattern: dispose the existing object if there is one,
            // then create a new one bound to this view. That makes each of them repeatable without
            // leaving the old instance undisposed.
            initAutoLabel();
            initBarViewOptions();

            // - Renew Axis layout...
            initAxisLayout();

            initMarginBorder();

            // The data cursor is created before the axes and the map.
            CreateDataCursor();

            // - Renew axes
            AxisY yaxis = initAxisY();
            // initAxisY and initAxisX each append a new axis to their list, recreating the list if
            // it is null, and return it. The two axes are kept here because the map must be built
            // from this pair.
            AxisX xaxis = initAxisX();

            if (this.m_map != null)
            {
                this.m_map.Dispose();
            }
            // The map is created only after both axes exist, because it receives them in its
            // constructor.
            this.m_map = new ElvaRo.WPF.Charting.Maps.Map(this, xaxis, yaxis);

            // - Renew Legend Box
            LegendBoxXY legendXY = new LegendBoxXY(this);
            if (this.m_listLegendBoxes != null)
            {
                // An existing list has its legend boxes disposed and is cleared, then it is
                // replaced by a new list holding one fresh LegendBoxXY.
                global::ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeAllAndClear(this.m_listLegendBoxes);
            }
            this.m_listLegendBoxes = new LegendBoxXYList();
            // The single legend box added here is the one created for this view a few lines above.
            this.m_listLegendBoxes.Add(legendXY);

            // - Image rendering
            this.m_listImageLayers = new ImageLayerList();

            // - Persistent image buffers
            this.m_listPersistentRenderingLayers = new List<PersistentSeriesRenderingLayerBase>();
        }
        #endregion
        /// <summary>
        /// The base clears its objects first; only then are the draw item lists rebuilt for this
        /// view.
        /// </summary>
        internal override void ClearUserInteractiveObjects()
        {
            base.ClearUserInteractiveObjects();
            CreateDrawItemLists();
        }

        /// <summary>
        /// Creates ZoomPanOptions...
        /// </summary>
        protected override void CreateZoomPanOptions()
        {
            // Disposes the current options before replacing them, so repeated calls do not leave
            // undisposed instances behind. The new object is bound to this view through its
            // constructor argument.
            if (this.m_zoomPanOptions != null)
                this.m_zoomPanOptions.Dispose();
            this.m_zoomPanOptions = new ZoomPanOptions(this);
        }



        /// <summary>
        /// Same dispose-then-create pattern as CreateZoomPanOptions, applied to the auto label
        /// locator.
        /// </summary>
        private void initAutoLabel()
        {
            if (this.m_autoLabelLocator != null)
                this.m_autoLabelLocator.Dispose();
            this.m_autoLabelLocator = new AutoLabelLocator(this);
        }

        private void initBarViewOptions()
        {
            if (this.m_barViewOptions != null)
                this.m_barViewOptions.Dispose();
            this.m_barViewOptions = new BarViewOptions(this);
        }

        private void initMarginBorder()
        {
            if (this.m_tbMarginBorder != null)
                this.m_tbMarginBorder.Dispose();
            this.m_tbMarginBorder = new ThinBorderXY(this);
        }

        /// <summary>
        /// Adds to the axis list instead of replacing it, so each call raises the number of Y axes
        /// by one.
        /// </summary>
        private AxisY initAxisY()
        {
            if (m_listYAxes == null)
                m_listYAxes = new AxisYList();
            AxisY yaxis = new AxisY(this);
            m_listYAxes.Add(yaxis);
            return yaxis;
        }

        /// <summary>
        /// Like initAxisY, this appends, so every call adds one more X axis to the list.
        /// </summary>
        private AxisX initAxisX()
        {
            if (m_listXAxes == null)
                m_listXAxes = new AxisXList();
            AxisX xaxis = new AxisX(this);
            m_listXAxes.Add(xaxis);
            return xaxis;
        }

        private void initAxisLayout()
        {
            if (this.m_axisLayout != null)
                this.m_axisLayout.Dispose();
            this.m_axisLayout = new AxisLayout(this);
        }

        #region overriden setters for objects

        private void Set_AxisLayout(AxisLayout value)
        {
            // Before creating a new one I need to dispose the internal one otherwise
            // there would me many of them garbage following its use
            if (this.m_axisLayout != null && this.m_axisLayout != value)
                this.m_axisLayout.Dispose();
            // The old layout is disposed only when it is a different object from the incoming one.
            // Assigning the same instance again therefore keeps it alive instead of disposing the
            // layout that is being kept.
            this.m_axisLayout = value;

            if (m_axisLayout != null)
            {
                // SetNewParent binds the incoming object to this view, which matters when it was
                // created for, or deserialized from, another view.
                this.m_axisLayout.SetNewParent(this);
            }
            else
            {
                // A null value never stays: a fresh default layout is created and the
                // axis draw data of the old layout is freed.
                this.initAxisLayout();
                this.FreeAxesDrawData();
            }
        }

        /// <summary>
        /// Same replace pattern as Set_AxisLayout: dispose a different old object, store the new
        /// value, then either bind it or create a default.
        /// </summary>
        private void Set_BarViewOptions(BarViewOptions value)
        {
            // Before creating a new one I need to dispose the internal one otherwise
            // there would me many of them garbage following its use
            if (this.m_barViewOptions != null && this.m_barViewOptions != value)
                this.m_barViewOptions.Dispose();
            this.m_barViewOptions = value;
            if (m_barViewOptions != null)
            {
                this.m_barViewOptions.SetNewParent(this);
            }
            else
            {
                // The old options were already disposed above, so initBarViewOptions finds the
                // field null and just creates a new default without disposing anything a second
                // time.
                this.initBarViewOptions();
            }
        }

        /// <summary>
        /// Replaces the margin border in the same way, and null is replaced by a new ThinBorderXY
        /// for this view.
        /// </summary>
        private void Set_MarginBorder(ThinBorderXY value)
        {
            // Before creating a new one I need to dispose the internal one otherwise
            // there would me many of them garbage following its use
            if (this.m_tbMarginBorder != null && this.m_tbMarginBorder != value)
                this.m_tbMarginBorder.Dispose();
            this.m_tbMarginBorder = value;
            if (m_tbMarginBorder != null)
            {
                this.m_tbMarginBorder.SetNewParent(this);
            }
            else
            {
                this.initMarginBorder();
            }
        }

        /// <summary>
        /// For the auto label locator, null is replaced by the default that initAutoLabel creates,
        /// so the field never stays null.
        /// </summary>
        private void Set_AutoLabelLocator(AutoLabelLocator value)
        {
            // Before creating a new one I need to dispose the internal one otherwise
            // there would me many of them garbage following its use
            if (this.m_autoLabelLocator != null && this.m_autoLabelLocator != value)
                this.m_autoLabelLocator.Dispose();
            this.m_autoLabelLocator = value;
            if (m_autoLabelLocator != null)
            {
                this.m_autoLabelLocator.SetNewParent(this);
            }
            else
            {
                this.initAutoLabel();
            }
        }

        /// <summary>
        /// Passing the options object already in use leaves it undisposed, and SetNewParent binds
        /// it to this view again.
        /// </summary>
        private void Set_ZoomPanOptions(ZoomPanOptions value)
        {
            // Before creating a new one I need to dispose the internal one otherwise
            // there would me many of them garbage following its use
            if (this.m_zoomPanOptions != null && this.m_zoomPanOptions != value)
                this.m_zoomPanOptions.Dispose();
            this.m_zoomPanOptions = value;
            if (m_zoomPanOptions != null)
            {
                this.m_zoomPanOptions.SetNewParent(this);
            }
            else
            {
                // The field is null at this point, so CreateZoomPanOptions skips its Dispose call
                // and only creates new default options.
                this.CreateZoomPanOptions();
            }
        }



        #endregion overriden object setters

    }
}

/*
 * Holds the state of an XY chart view and gives callers lists of the series in its typed
 * collections. Both constructors run Construct. Construct first makes the zooming info and gives
 * the view a number taken from a running counter. It then builds the option objects and finally
 * swaps in empty series, axis and legend collections through the public properties. Each Set*
 * helper releases the option object it replaces, adopts the new one and rebinds its owners; a null
 * value brings back a fresh default. The public Get* methods copy series from several collections,
 * in a fixed order, into a new list, and some of them keep only the series bound to a given X
 * axis.
 */
namespace ElvaRo.WPF.BindableCharting.Views.ViewXY
{
    using PointInt = ElvaRo.RenderingDefinitions.PointInt;
    using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;
	#region --- Usings ---
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Diagnostics.CodeAnalysis;
	using System.Windows;
	using System.Windows.Threading;

	using System.ComponentModel;

	using ElvaRo.RenderingDefinitions;
	using ElvaRo.RenderingEngine;

	using ElvaRo.WPF.BindableCharting;
	using ElvaRo.WPF.BindableCharting.Axes;
    using ElvaRo.WPF.BindableCharting.DataCursor;
	using ElvaRo.WPF.BindableCharting.SeriesXY;
	using ElvaRo.WPF.BindableCharting.Titles;
	using ElvaRo.WPF.BindableCharting.TypeConverters;
	using ElvaRo.WPF.BindableCharting.Maps;

	#endregion

    // Visual view XY Chart 
    [Serializable]
	[TypeConverter(typeof(GeneralTypeConverter))]
    [Description("XY graph view. Allows super-fast data visualization in XY graph.")]
    public partial class ViewXY : View2D
	{
		#region --- Variables ---

		/// <summary>
		/// Construct sets this from the running counter d_IdViewXYCount and then increments the
		/// counter, so views built one after another get numbers that rise by one.
		/// </summary>
		internal int d_IdViewXY;

		#endregion

		#region --- Interim (internal) variables ---

		internal PointInt m_pointMouseZoomCurrent;
		internal int m_iPreviousTimerRoundYAxisCount;
		internal int m_iPreviousTimerRoundXAxisCount;

		internal PointInt m_pointPanStart;
		#endregion

		#region--- Private variables and properties ---

		/// <summary>
		/// Fields marked NonSerialized are skipped by the binary formatter that the Serializable
		/// attribute enables. A deserialized view has neither its constructors nor its field
		/// initializers run, so these fields hold null, zero or false until something assigns them
		/// again.
		/// </summary>
		[NonSerialized]
		internal int m_iPreviousSeriesCount;

		[NonSerialized]
		internal int m_iPreviousAnnotationCount;

		[NonSerialized]
		SeriesBaseXY m_seriesDragged;

		[NonSerialized]
		PointFloat m_pnTouchStart1AxisX, m_pnTouchStart2AxisX, m_pnTouchStart1AxisY, m_pnTouchStart2AxisY;

		[NonSerialized]
		internal AxisY m_zoomedYAxis;

		[NonSerialized]
		internal AxisX m_zoomedXAxis;

		[NonSerialized]
		bool m_bXAxisZoomInitialized, m_bYAxisZoomInitialized;
		#endregion


        #region ### Internal view collections ###
               
        /// <summary>
        /// This field is not NonSerialized, so it survives serialization. It starts as true and is
        /// changed only through EnableParallelComputationForSampleDataBlockSeries.
        /// </summary>
        internal bool m_bUseMultithreadingForBlockSeries = true;

        /// <summary>
        /// The capacity of 50 only preallocates storage. Each list still grows past 50 items if
        /// more titles are added.
        /// </summary>
        [NonSerialized] internal List<BatchTextDrawItem> m_listPolygonSeriesTitles = new List<BatchTextDrawItem>(50);
        [NonSerialized] internal List<BatchTextDrawItem> m_listMousedYAxisTitles = new List<BatchTextDrawItem>(50);
		[NonSerialized] internal List<BatchTextDrawItem> m_listMousedXAxisTitles = new List<BatchTextDrawItem>(50);
		[NonSerialized] internal List<BatchTextDrawItem> m_listBandTitles = new List<BatchTextDrawItem>(50);

		/// <summary>
		/// Starts as true. Being NonSerialized, it comes back as false after binary
		/// deserialization.
		/// </summary>
		[NonSerialized] internal bool m_bAllowRenderingAfterZoomEvent = true;

		/// <summary>
		/// A stack hands back lists last-in, first-out, so the list of range changes pushed most
		/// recently is the first one popped. The capacity of 10 is only preallocation, not a limit.
		/// </summary>
		[NonSerialized] Stack<List<RangeChangeInfo>> m_stackOfZoomAxisRanges = new Stack<List<RangeChangeInfo>>(10);
        #endregion


        /// <summary>
        /// Only some of these collections have inline initializers. Construct assigns all of them
        /// through their public properties, which is why the query methods below null-check most of
        /// these fields rather than assume a list exists.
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
        internal LineSeriesCursorCollection m_listCursors;
        internal ChartEventMarkerCollection m_listChartEventMarkers;
        internal LegendBoxXYCollection m_listLegendBoxes;
        internal ImageLayerCollection m_listImageLayers;

		#region ### Internal class declarations ###

		#region --- private variables and properties Zoom ---


		[NonSerialized]
		internal ElvaRo.RenderingDefinitions.RectangleRD m_rectSize = new ElvaRo.RenderingDefinitions.RectangleRD(0, 0, float.MinValue, float.MinValue);

		Random m_randomizer = new Random();

		[NonSerialized]
		internal List<PersistentSeriesRenderingLayerBase> m_listPersistentRenderingLayers = new List<PersistentSeriesRenderingLayerBase>();

		/// <summary>
		/// A new Stopwatch is stopped and reads zero elapsed time until Start is called on it.
		/// </summary>
		[NonSerialized]
		Stopwatch m_stopwatchMouse = new Stopwatch();

		[NonSerialized]
		internal GraphSegmentInfo m_drawRoundGsdi;
		
		[NonSerialized]
		internal float m_fTotalXAxisHeight;

		[NonSerialized]
		internal ElvaRo.RenderingDefinitions.RectangleRD m_drawRoundGraphRect;

		[NonSerialized]
		internal ElvaRo.RenderingDefinitions.RectangleRD m_drawRoundGraphRectInside;

        /// <summary>
        /// Typed as the SeriesBaseXY base class so that a single list can hold series from every
        /// typed collection above.
        /// </summary>
        [NonSerialized]
        internal IList<SeriesBaseXY> m_listAllSeries;

        [NonSerialized]
        internal int m_iLastYAxisCount;

        [NonSerialized]
        internal int m_iLastXAxisCount;

		[NonSerialized]
		internal bool m_bPanThresholdExceeded;

		#endregion

        /// <summary>
        /// These option objects are created by the Create* methods in Construct and replaced
        /// through the matching Set* methods. Each replacement releases the object it supersedes.
        /// </summary>
        internal BarViewOptions m_barViewOptions;
        internal AxisLayout m_axisLayout;
        /// <summary>
        /// Both drop flags start as false and, not being NonSerialized, keep their values through
        /// serialization.
        /// </summary>
        internal bool m_bDropOldSeriesData = false;
        internal bool m_bDropOldEventMarkers = false;

        [NonSerialized]
        internal int m_iChartEventMarkerCount;

        [NonSerialized]
        internal int m_iCursorCount;

        internal Map m_map;

        internal AutoLabelLocator m_autoLabelLocator;
        internal bool m_bAutoSpaceLegendBoxes;

        /// <summary>
        /// Jagged arrays: each inner array can have its own length, and the outer arrays are null
        /// until assigned.
        /// </summary>
        [NonSerialized]
        internal MapItem[][] m_aaDrawMapAreas;

        [NonSerialized]
        internal Line[][] m_aaLines;

        internal DataCursorXY m_dataCursor;

		/// <summary>
		/// This is extra maximization for the axis heights, as the maximization
		/// might make the graph smaller, which might make of line with a segment
		/// less -> Another maximization needed
		/// </summary>
		[NonSerialized]
		internal int m_iLastXAxisLabelHeight;

		/// <summary>
		/// see m_iLastXAxisLabelHeight = this does same for the YAxis
		/// </summary>
		[NonSerialized]
		internal int m_iLastYAxisLabelWidth;
		#endregion

		#region ### Collections ###

		internal AxisYCollection m_listYAxes;
		internal AxisXCollection m_listXAxes;
		internal AnnotationXYCollection m_listAnnotations;
		#endregion

		#region ### DrawData arrays ###

		[NonSerialized]
		internal int m_iSegmentCount;

		[NonSerialized]
		internal DrawData m_ddMultiSeriesSampleDataBlockSeries;

		[NonSerialized]
		internal DrawData m_ddMultiSeriesLiteLineSeries;

		[NonSerialized]
		internal DrawData m_ddMultiSeriesFreeformLiteLineSeries;

		[NonSerialized]
		internal DrawData m_ddLiteDigitalLineSeries;
		#endregion

		#region ### Internal collections ###

		/// <summary>
		/// int.MinValue is below any real label height or width, so each measured value is larger
		/// than this starting value.
		/// </summary>
		[NonSerialized]
		internal int m_iLastXAxisLabelHeightMax = int.MinValue;

		[NonSerialized]
		internal int m_iLastYAxisLabelWidthMax = int.MinValue;

		internal ZoomPanOptions m_zoomPanOptions;

		/// <summary>
		/// Unlike most counters in this class, this one is serialized along with the view.
		/// </summary>
		internal int m_iCountVisibleSeries = 0;

		/// <summary>
		/// Built anew in Construct, before any option object or collection, and not part of
		/// serialization.
		/// </summary>
		[NonSerialized]
		ViewXY.ZoomingInfo m_zoomingInfo;

		[NonSerialized]
		internal bool m_bCancelZooming;

		[NonSerialized]
		internal bool m_bCancelPanning;

		#endregion

		#region General members and properties

		#region Constructors copy and draw

        /// <summary>
        /// Creates graph view instance.
        /// </summary>
        public ViewXY()
        {
            // Construct holds all setup shared by the two constructors, so both build the same
            // options and empty collections.
            Construct();
        }

        /// <summary>
        /// Creates graph view instance.
        /// </summary>
        public ViewXY(LightningChart owner)
            : base(owner)
        {
            // The base constructor receives the owner and runs before Construct, so base state is
            // in place when the options below bind to this view.
            Construct();
        }

        private void Construct()
        {
            // The zooming info is created first, ahead of the option objects and collections.
            m_zoomingInfo = new ViewXY.ZoomingInfo();
            // Post-increment: if the counter is 0, this view gets id 0 and the counter becomes 1,
            // so the next view gets id 1.
            d_IdViewXY = d_IdViewXYCount++;

            // Each Create* call releases any existing object of its kind, builds a new one bound
            // to this view and publishes it with SetCurrentValue.
            CreateZoomPanOptions();
            CreateAutoLabelLocator();
            CreateBarViewOptions();
            CreateAxisLayout();
            CreatetbMarginBorder();
            CreateDataCursor();

            // The map object is created before the collections, as its own step.
            Maps = new Map();
            
            // Calculation containers need to be renewed...
            m_listPersistentRenderingLayers = new List<PersistentSeriesRenderingLayerBase>();

            // --- XY ---
            Annotations = new AnnotationXYCollection();
            // Each assignment goes through the public property rather than the field, so whatever
            // the property setter does also runs for the initial empty collection.
            AreaSeries = new AreaSeriesCollection();
            Bands = new BandCollection();
            BarSeries = new BarSeriesCollection();
            ChartEventMarkers = new ChartEventMarkerCollection();
            ConstantLines = new ConstantLineCollection();
            FreeformPointLineSeries = new FreeformPointLineSeriesCollection();
            HighLowSeries = new HighLowSeriesCollection();
            IntensityGridSeries = new IntensityGridSeriesCollection();
            IntensityMeshSeries = new IntensityMeshSeriesCollection();
            LineCollections = new LineCollectionCollection();
            LineSeriesCursors = new LineSeriesCursorCollection();
            PointLineSeries = new PointLineSeriesCollection();
            PolygonSeries = new PolygonSeriesCollection();
            SampleDataSeries = new SampleDataSeriesCollection();
            SampleDataBlockSeries = new SampleDataBlockSeriesCollection();
            LiteLineSeries = new LiteLineSeriesCollection();
            LiteFreeformLineSeries = new LiteFreeformLineSeriesCollection();
            DigitalLineSeries = new DigitalLineSeriesCollection();
            StockSeries = new StockSeriesCollection();
            XAxes = new AxisXCollection();
            YAxes = new AxisYCollection();
            LegendBoxes = new LegendBoxXYCollection();
            ImageLayers = new ImageLayerCollection();
         }

        /// <summary>
        /// Contains common initialization code.
        /// </summary>
        internal override void Initialize()
        {
            // The base initialization has to finish before the draw item lists are made.
            base.Initialize();
            CreateDrawItemLists();
        }

        /// <summary>
        /// A previous options object is released before its replacement is made. SetCurrentValue
        /// changes the dependency property's effective value without discarding a binding set on
        /// that property.
        /// </summary>
        protected override void CreateZoomPanOptions()
        {
            // On the first call from Construct the field is still null, so nothing is released.
            if (m_zoomPanOptions != null) { m_zoomPanOptions.Dispose(); }
            m_zoomPanOptions = new ZoomPanOptions(this);
            SetCurrentValue(ZoomPanOptionsProperty, m_zoomPanOptions);
        }

        /// <summary>
        /// Follows the same release, create and publish sequence as CreateZoomPanOptions, but for
        /// the title auto-placement object.
        /// </summary>
        private void CreateAutoLabelLocator()
        {
            if (m_autoLabelLocator != null) { m_autoLabelLocator.Dispose(); }
            m_autoLabelLocator = new AutoLabelLocator(this);
            SetCurrentValue(TitlesAutoPlacementProperty, m_autoLabelLocator);
        }

        private void CreateBarViewOptions()
        {
            if (m_barViewOptions != null) { m_barViewOptions.Dispose(); }
            m_barViewOptions = new BarViewOptions(this);
            SetCurrentValue(BarViewOptionsProperty, m_barViewOptions);
        }

        /// <summary>
        /// m_tbMarginBorder is typed more loosely than ThinBorderXY, so the cast narrows it back to
        /// ThinBorderXY before it is stored in BorderProperty.
        /// </summary>
        private void CreatetbMarginBorder()
        {
            if (m_tbMarginBorder != null) { m_tbMarginBorder.Dispose(); }
            m_tbMarginBorder = new ThinBorderXY(this);
            SetCurrentValue(BorderProperty, m_tbMarginBorder as ThinBorderXY);
        }

        private void CreateAxisLayout()
        {
            if (m_axisLayout != null) { m_axisLayout.Dispose(); }
            m_axisLayout = new AxisLayout(this);
            SetCurrentValue(AxisLayoutProperty, m_axisLayout);
        }

        /// <summary>
        /// Takes an axis layout assigned from outside and makes it the view's own.
        /// </summary>
        private void SetAxisLayout(AxisLayout value)
        {
            // The old layout is released only when a different object replaces it. Passing in the
            // current layout again skips Dispose and only rebinds its owners.
            if (m_axisLayout != null && m_axisLayout != value) { m_axisLayout.Dispose(); }

            m_axisLayout = value;

            if (m_axisLayout != null)
            {
                // Points the layout's child nodes at this view so they refer back to the chart
                // that now holds them.
                m_axisLayout.SetSubNodeOwners(this);
            }
            else
            {
                // A null value is not kept. A default layout is created in its place, and the
                // axes' draw data is freed as well; that second step is specific to this setter.
                CreateAxisLayout();
                FreeAxesDrawData();
            }
        }

        #endregion

        #region ### Internal methods ###

        /// <summary>
        /// Follows the same replace, rebind or recreate pattern as SetAxisLayout, without freeing
        /// any draw data.
        /// </summary>
        private void SetBarViewOptions(BarViewOptions value)
        {
            if (m_barViewOptions != null && m_barViewOptions != value) { m_barViewOptions.Dispose(); }

            m_barViewOptions = value;

            if (m_barViewOptions != null)
            {
                m_barViewOptions.SetSubNodeOwners(this);
            }
            else
            {
                CreateBarViewOptions();
            }
        }

        /// <summary>
        /// Passing the same border object again only rebinds its owners, while null makes a new
        /// default border.
        /// </summary>
        private void SettbMarginBorder(ThinBorderXY value)
        {
            if (m_tbMarginBorder != null && m_tbMarginBorder != value) { m_tbMarginBorder.Dispose(); }

            m_tbMarginBorder = value;

            if (m_tbMarginBorder != null)
            {
                m_tbMarginBorder.SetSubNodeOwners(this);
            }
            else
            {
                CreatetbMarginBorder();
            }
        }


        /// <summary>
        /// A null value brings a new default locator back rather than leaving the field empty.
        /// </summary>
        private void SetTitlesAutoPlacement(AutoLabelLocator value)
        {
            if (m_autoLabelLocator != null && m_autoLabelLocator != value) { m_autoLabelLocator.Dispose(); }

            m_autoLabelLocator = value;

            if (m_autoLabelLocator != null)
            {
                m_autoLabelLocator.SetSubNodeOwners(this);
            }
            else
            {
                CreateAutoLabelLocator();
            }
        }

        /// <summary>
        /// Applies the same rules to the zoom and pan options: a different object releases the old
        /// one, the same object is rebound, and null restores a default.
        /// </summary>
        private void SetZoomPanOptions(ZoomPanOptions value)
        {
            if (m_zoomPanOptions != null && m_zoomPanOptions != value) { m_zoomPanOptions.Dispose(); }

            m_zoomPanOptions = value;

            if (m_zoomPanOptions != null)
            {
                m_zoomPanOptions.SetSubNodeOwners(this);
            }
            else
            {
                CreateZoomPanOptions();
            }
        }

        #endregion
        #endregion

        #region ### public methods ###

        /// <summary>
        /// Only stores the flag. Nothing is redrawn or recomputed inside this method.
        /// </summary>
        public void EnableParallelComputationForSampleDataBlockSeries(bool enable)
        {
            m_bUseMultithreadingForBlockSeries = enable;
        }

        /// <summary>
        /// Returns all series of SampleDataSeries, PointLineSeries and FreeformPointLineSeries in a new list.
        /// </summary>
        /// <returns></returns>
        [Description("Gets list of all series added into SampleDataSeries, PointLineSeries and FreeformPointLineSeries.")]
        public IList<PointLineSeriesBase> GetAllLineSeries()
        {
            // The result is always a new list, so adding or removing items in it does not change
            // the view's collections. The series objects themselves are shared with those
            // collections.
            List<PointLineSeriesBase> ret = new List<PointLineSeriesBase>();
            // A null collection is skipped. With 2 sample data series, 1 point line series and a
            // null freeform collection, the result holds 3 items: the two sample series at indices
            // 0 and 1, then the point series at index 2.
            if (m_listSampleDataSeries != null)
            {
                int iSamples = m_listSampleDataSeries.Count;
                for (int i = 0; i < iSamples; i++)
                {
                    ret.Add(m_listSampleDataSeries[i]);
                }
            }

            if (m_listPointLineSeries != null)
            {
                int iIs = m_listPointLineSeries.Count;
                for (int i = 0; i < iIs; i++)
                {
                    ret.Add(m_listPointLineSeries[i]);
                }
            }

            if (m_listFreeformPointLineSeries != null)
            {
                int iIs = m_listFreeformPointLineSeries.Count;
                for (int i = 0; i < iIs; i++)
                {
                    ret.Add(m_listFreeformPointLineSeries[i]);
                }
            }

            return ret;
        }

		/// <summary>
		/// Returns all Level triggable series as a list.
		/// </summary>
		/// <returns></returns>
		[Description("Gets list of all triggable series.")]
        public IList<ILevelTriggable> GetAllTriggableLineSeries()
        {
            // Gathers sample data, point line, sample data block and lite line series in that
            // order. Freeform point line series are not included here.
            List<ILevelTriggable> ret = new List<ILevelTriggable>();
            if (m_listSampleDataSeries != null)
            {
                int iSamples = m_listSampleDataSeries.Count;
                for (int i = 0; i < iSamples; i++)
                {
                    ret.Add(m_listSampleDataSeries[i]);
                }
            }

            if (m_listPointLineSeries != null)
            {
                int iIs = m_listPointLineSeries.Count;
                for (int i = 0; i < iIs; i++)
                {
                    ret.Add(m_listPointLineSeries[i]);
                }
            }

            if (m_listSampleDataBlockSeries != null)
            {
                int iIs = m_listSampleDataBlockSeries.Count;
                for (int i = 0; i < iIs; i++)
                {
                    ret.Add(m_listSampleDataBlockSeries[i]);
                }
            }

            if (m_listLiteLineSeries != null)
            {
                int iIs = m_listLiteLineSeries.Count;
                for (int i = 0; i < iIs; i++)
                {
                    ret.Add(m_listLiteLineSeries[i]);
                }
            }
            return ret;
        }

        /// <summary>
        /// Gets all line collections as a list.
        /// </summary>
        /// <returns></returns>
		[Description("Gets list of all series added into LineCollections.")]
        public IList<LineCollection> GetAllLineCollectionSeries()
        {
            List<LineCollection> listReturn = new List<LineCollection>();
            
            // A null collection counts as 0 items, so the loop body never runs and an empty list
            // is returned.
            int iLines = m_listLineCollections != null ? m_listLineCollections.Count : 0;
            for (int i = 0; i < iLines; i++)
            {
				listReturn.Add(m_listLineCollections[i]);
            }
            return listReturn;
        }

        /// <summary>
        /// Gets all line series belonging to given axisX.
        /// </summary>
        /// <param name="axisX"></param>
        /// <returns></returns>
		[Description("Gets list of series added into SampleDataSeries, PointLineSeries and FreeformPointLineSeries, belonging to given X axis.")]
        public IList<PointLineSeriesBase> GetLineSeriesOfAxisX(AxisX axisX)
        {
            // Filters GetAllLineSeries by comparing object references to the given axis.
            List<PointLineSeriesBase> retVal = new List<PointLineSeriesBase>();
            //All line series
            IList<PointLineSeriesBase> intensitySeriesCol = GetAllLineSeries();

            foreach(PointLineSeriesBase pl in intensitySeriesCol)
            {
                if(pl!=null)
                {
                    //If axisX is not yet set, try to set them
                    if (pl.m_axisX == null)
                    {
                        pl.SetSubNodeOwners(this);
                    }
                    if (pl.m_axisX == axisX)
                    {
                        retVal.Add(pl);
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Grid series come first, then mesh series. A null collection adds nothing.
        /// </summary>
        public IList<IntensitySeriesBase> GetAllIntensitySeries()
        {
            List<IntensitySeriesBase> listReturn = new List<IntensitySeriesBase>();
            
            int iIntensityGrids = m_listIntensityGridSeries != null ? m_listIntensityGridSeries.Count : 0;
            for (int i = 0; i < iIntensityGrids; i++)
            {
                listReturn.Add(m_listIntensityGridSeries[i]);
            }

            int iIntensityMeshes = m_listIntensityMeshSeries != null ? m_listIntensityMeshSeries.Count : 0;
            for (int i = 0; i < iIntensityMeshes; i++)
            {
                listReturn.Add(m_listIntensityMeshSeries[i]);
            }
            return listReturn;
        }

        /// <summary>
        /// Keeps the order of GetAllIntensitySeries and only the series whose legend box index
        /// equals lbIndex. An index that no series uses gives an empty list.
        /// </summary>
        internal IList<IntensitySeriesBase> GetAllIntensitySeries(int lbIndex)
        {
            List<IntensitySeriesBase> listReturn = new List<IntensitySeriesBase>();
            IList<IntensitySeriesBase> listIS = GetAllIntensitySeries();
            foreach (IntensitySeriesBase ish in listIS)
            {
				if (ish.m_iLegendBoxIndex == lbIndex)
                {
                    listReturn.Add(ish);
                }
            }
            return listReturn;
        }

        /// <summary>
        /// Gets all intensity series belonging to given axisX.
        /// </summary>
        /// <param name="axisX"></param>
        /// <returns></returns>
        public IList<IntensitySeriesBase> GetIntensitySeriesOfAxisX(AxisX axisX)
        {
            // Works like GetLineSeriesOfAxisX, but over grid and mesh intensity series. A series
            // with a null axis gets its owners set before it is compared.
            List<IntensitySeriesBase> retVal = new List<IntensitySeriesBase>();
            //All intensity series
            IList<IntensitySeriesBase> intensitySeriesCol = GetAllIntensitySeries();

            foreach (IntensitySeriesBase ish in intensitySeriesCol)
            {
                if (ish != null)
                {
                    //If axisX is not yet set, try to set them
                    if (ish.m_axisX == null)
                    {
                        ish.SetSubNodeOwners(this);
                    }
                    if (ish.m_axisX == axisX)
                    {
                        retVal.Add(ish);
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Gets all line series as a list.
        /// </summary>
        /// <returns></returns>
		[Description("Gets list of all series added into SampleDataSeries, PointLineSeries, FreeformPointLineSeries, AreaSeries and HighLowSeries.")]
        public IList<PointLineSeriesBase> Get2DDataSeries()
        {
            // Returns the three line kinds of GetAllLineSeries, then high-low series, then area
            // series, all in one new list.
            List<PointLineSeriesBase> listReturn = new List<PointLineSeriesBase>();
            if (m_listSampleDataSeries != null)
            {
                int iSamples = m_listSampleDataSeries.Count;
                for (int i = 0; i < iSamples; i++)
                {
                    listReturn.Add(m_listSampleDataSeries[i]);
                }
            }
            
            if (m_listPointLineSeries != null)
            {
                int iIs = m_listPointLineSeries.Count;
                for (int i = 0; i < iIs; i++)
                {
                    listReturn.Add(m_listPointLineSeries[i]);
                }
            }

            if (m_listFreeformPointLineSeries != null)
            {
                int iIs = m_listFreeformPointLineSeries.Count;
                for (int i = 0; i < iIs; i++)
                {
                    listReturn.Add(m_listFreeformPointLineSeries[i]);
                }
            }

            if (m_listHighLowSeries != null)
            {
                int iIs = m_listHighLowSeries.Count;
                for (int i = 0; i < iIs; i++)
                {
                    listReturn.Add(m_listHighLowSeries[i]);
                }
            }

            if (m_listAreaSeries != null)
            {
                int iIs = m_listAreaSeries.Count;
                for (int i = 0; i < iIs; i++)
                {
                    listReturn.Add(m_listAreaSeries[i]);
                }
            }
            return listReturn;
        }

        /// <summary>
        /// Gets all highlow series as a list.
        /// </summary>
        /// <returns></returns>
		[Description("Get list of all highlow series.")]
        public IList<HighLowSeriesBase> GetAllHighLowSeries()
        {
            // High-low series come first and area series follow, so all the area series sit at the
            // end of the returned list.
            List<HighLowSeriesBase> listReturn = new List<HighLowSeriesBase>();
            int iLines;

            // iLines is reused: first as the high-low count, then as the area count.
            iLines = m_listHighLowSeries.Count;
            for (int i = 0; i < iLines; i++)
            {
                listReturn.Add(m_listHighLowSeries[i]);
            }

            iLines = m_listAreaSeries.Count;
            for (int i = 0; i < iLines; i++)
            {
                listReturn.Add(m_listAreaSeries[i]);
            }
            return listReturn;
        }

        /// <summary>
        /// Gets all highlow series belonging to given axisX.
        /// </summary>
        /// <param name="axisX"></param>
        /// <returns></returns>
        [Description("Get list of highlow series belonging to given X axis")]
        public IList<HighLowSeriesBase> GetHighLowSeriesOfAxisX(AxisX axisX)
        {
            // Each series is compared against axisX by reference after any null axis has been
            // resolved through SetSubNodeOwners. Series that match keep their relative order from
            // GetAllHighLowSeries.
            List<HighLowSeriesBase> retVal = new List<HighLowSeriesBase>();
            //All highlow series
            IList<HighLowSeriesBase> hlsCol = GetAllHighLowSeries();

            foreach (HighLowSeriesBase hls in hlsCol)
            {
                if (hls != null)
                {
                    //If axisX is not yet set, try to set them
                    if (hls.m_axisX == null)
                    {
                        hls.SetSubNodeOwners(this);
                    }
                    if (hls.m_axisX == axisX)
                    {
                        retVal.Add(hls);
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Determines if the given position is over graph area.
        /// - Input coordinates in DIPs.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
		[Description("Finds out if the given position is over graph area (input in DIPs)")]
        public bool IsPositionOverGraphArea(int x, int y)
        {
            // Convert DIP:s to phys pixels...
            if (m_chart != null)
            {
                // The scaled value is truncated toward zero by the cast. For example, 101 DIPs at
                // a factor of 1.25 gives 126.25, which becomes 126 pixels. Without a chart, the
                // coordinates are used unscaled.
                x = (int)(x * m_chart.m_fDPIXCoeff);
                y = (int)(y * m_chart.m_fDPIYCoeff);
            }

            // The test itself works on physical pixel coordinates, which is why the DIP values are
            // converted first.
            return PositionOverGraph(new CoordXY(x, y));
        }

		/// <summary>
		/// Returns object that enumerates all series in view. Normal 2D series for the first and then LineCollections
		/// </summary>
		/// <returns></returns>
		public System.Collections.Generic.IEnumerator<SeriesBaseXY> Get2DSeriesEnumerator()
		{
			// Enumerates the lists in the order of this array, starting with freeform point line
			// series and ending with image layers. Each list's series are enumerated as
			// SeriesBaseXY.
			return new MultiListEnumerator<SeriesBaseXY>(
				new IList[]
				{
					m_listFreeformPointLineSeries,			// --> FreeformLineSeriesXY[]
					m_listPointLineSeries,					// --> LineSeriesXY[]
					m_listSampleDataSeries,					// --> SampleDataSeriesXY[]
					m_listLineCollections,					// --> LineCollection[]
					m_listConstantLineSeries,				// --> ConstantLineSeries[]
					m_listBarSeries,						// --> BarSeriesXY[]
					m_listBands,							// --> BandXY[]
					m_listStockStickSeries,					// --> StockSeriesXY[]
					m_listHighLowSeries,					// --> HighLowSeries[]
					m_listAreaSeries,						// --> AreaSeries[]
					m_listIntensityGridSeries,				// --> IntensityGridSeries[]
					m_listIntensityMeshSeries,				// --> IntensityMeshSeries[]
					m_listPolygonSeries,					// --> PolygonSeriesXY[]
					m_listSampleDataBlockSeries,            // --> SampleDataBlockSeriesXY[]
					m_listLiteLineSeries,                   // --> LiteLineSeriesXY[]
                    m_listLiteFreeformLineSeries,           // --> LiteFreeformLineSeriesXY[]
					m_listDigitalLineSeries,				// --> DigitalLineSeries[]
					m_listImageLayers						// --> ImageLayerXY[]
				},
				false);
		}

		#endregion
    }
}

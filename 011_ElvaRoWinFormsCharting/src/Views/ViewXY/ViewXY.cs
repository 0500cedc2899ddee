/*
 * Holds the state of an XY chart view and gathers its series for callers. The state covers one
 * list per series type, the axes, the legend boxes, and the option objects for zoom/pan, bar view,
 * axis layout, margin border and label placement, plus many rendering and animation fields marked
 * NonSerialized. Both constructors run Init, which takes an instance id from a static counter,
 * creates each option object, appends one Y and one X axis, builds the Map on those two axes and
 * installs a single legend box. The private Set* methods swap an option object in: they dispose
 * the old one if it is a different instance, then bind the new one, or create a default one when
 * given null. The public Get* methods copy references from the typed lists into a new list, and
 * the axis-filtered versions first bind any series whose XAxis is null before comparing it with
 * the requested axis.
 */
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Axes;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.TypeConverters;
using ElvaRo.WinForms.Charting.EventMarkers;
using System.Diagnostics;

using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.DataCursor;
using ElvaRo.WinForms.Charting.Maps;

namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("XY graph view. Allows super-fast data visualization in XY graph.")]
    public partial class ViewXY : View2D
    {
        /// <summary>
        /// Per-instance id, set in Init from the static counter below; the first view created in
        /// the process gets 0.
        /// </summary>
        internal int d_IdViewXY = 0;
        /// <summary>
        /// Shared by all ViewXY instances. Each Init copies the current value and then increments
        /// it, so views get 0, 1, 2 and so on in creation order.
        /// </summary>
        internal static int d_IdViewXYCount = 0;
        internal PointInt m_pointMouseZoomCurrent;
        internal int m_iPreviousTimerRoundYAxisCount;
        internal int m_iPreviousTimerRoundXAxisCount;
        internal PointInt m_pointPanStart;
        [NonSerialized]
        internal int m_iDestXloop = 0;
        [NonSerialized]
        internal int m_iDestYloop = 0;

        /// <summary>
        /// Per-view random generator; it has no NonSerialized attribute, so it is kept when the
        /// view is serialized.
        /// </summary>
        private System.Random m_randomizer = new Random();
        
        [NonSerialized]
        private SeriesBaseXY m_sbxyLastSeriesDrawn;

        /// <summary>
        /// Stack of range-change lists used by the animation fields, created with an initial
        /// capacity of 10; it grows past that as needed.
        /// </summary>
        [NonSerialized]
        private System.Collections.Generic.Stack<System.Collections.Generic.List<RangeChangeInfo>> m_stackAnimationRanges = new System.Collections.Generic.Stack<System.Collections.Generic.List<RangeChangeInfo>>(10);
        /// <summary>
        /// Starts true for every new view and is not serialized.
        /// </summary>
        [NonSerialized]
        internal bool mn_bIsAnimating = true;
        [NonSerialized]
        private PointFloat m_rfFromFPSizeBegin;
        [NonSerialized]
        private PointFloat m_rfToFPSizeBegin;
        [NonSerialized]
        private PointFloat m_rfFromFPSizeEnd;
        [NonSerialized]
        private PointFloat m_rfToFPSizeEnd;

        [NonSerialized]
        internal AxisY m_axisyCurrent;
        [NonSerialized]
        internal AxisX m_axisXCurrent;
        [NonSerialized]
        private bool m_bOldLabelsAdded;
        [NonSerialized]
        private bool m_bLabelHunterCalled;
        /// <summary>
        /// Starts at 0 and, unlike most neighbouring counters, has no NonSerialized attribute.
        /// </summary>
        internal int m_iCountVisibleSeries = 0;
        [NonSerialized]
        internal int m_iParentComboBoxRangeSelector;
        [NonSerialized]
        internal ExtremesHelper m_xtremesAnimationFrom;
        [NonSerialized]
        internal ExtremesHelper m_xtremesAnimationTo1;
        [NonSerialized]
        internal ExtremesHelper m_xtremesAnimationTo2;
        [NonSerialized]
        internal ExtremesHelper m_xtremesAnimation1Ceiling;
        /// <summary>
        /// Serialized option object, replaced through CreateZoomPanOptions or SetZoomPanOptions.
        /// </summary>
        internal ZoomPanOptions m_zoomPanOptions;
        [NonSerialized]
        private RenderingState m_renderingState;
        [NonSerialized]
        internal bool m_bOverlap = false;
        [NonSerialized]
        internal bool m_bMouseIsOutside = false;
        [NonSerialized]
        internal GraphSegmentInfo m_segmentInfo;
        [NonSerialized]
        internal float m_fDeltaXAfterMouseOut = 0;
        [NonSerialized]
        internal RectangleRD m_rpixelBefore;
        [NonSerialized]
        internal RectangleRD m_rpixelAfter;
        /// <summary>
        /// Starts with width and height at float.MinValue rather than zero, so it cannot equal any
        /// rectangle with a non-negative size.
        /// </summary>
        [NonSerialized]
        internal RectangleRD m_rpixelPreviousGraph = new RectangleRD(0f, 0f, float.MinValue, float.MinValue);
        [NonSerialized]
        internal IList<SeriesBaseXY> m_lsbxy;
        /// <summary>
        /// Starts at 0, as does the companion id field below.
        /// </summary>
        [NonSerialized]
        internal int m_idLargestGridId = 0;
        [NonSerialized]
        internal int m_idLargestGrid2Id = 0;
        [NonSerialized]
        internal bool m_bSeriesIsClippedByYAxis = false;
        /// <summary>
        /// The three option fields from here to the layout are serialized and always replaced
        /// through their Create* or Set* pairs, which dispose the previous instance.
        /// </summary>
        internal BarViewOptions m_barViewOptions;
        internal AxisLayout m_axisLayout;
        /// <summary>
        /// Both drop flags are serialized and default to false.
        /// </summary>
        internal bool m_bDropOldSeriesData;
        internal bool m_bDropOldEventMarkers;
        [NonSerialized]
        internal int m_iLayoutIndex1;
        [NonSerialized]
        internal int m_iLayoutIndex2;
        /// <summary>
        /// Built in Init from the first X and Y axes; a previous map is disposed before it is
        /// replaced.
        /// </summary>
        internal Map m_map;
        internal AutoLabelLocator m_autoLabelLocator;
        internal bool m_bAutoSpaceLegendBoxes;

        /// <summary>
        /// Defaults to true; the only setter in this part is
        /// EnableParallelComputationForSampleDataBlockSeries.
        /// </summary>
        internal bool m_bUseMultithreadingForBlockSeries = true;

        /// <summary>
        /// Four NonSerialized work-item lists, each pre-sized for 50 entries to limit
        /// reallocations.
        /// </summary>
        [NonSerialized]
        internal List<BlockSeriesWorkItem> m_listRPixelsBlocks = new List<BlockSeriesWorkItem>(50);
        [NonSerialized]
        internal List<BlockSeriesWorkItem> m_listTask = new List<BlockSeriesWorkItem>(50);
        [NonSerialized]
        internal List<BlockSeriesWorkItem> m_listlistCoords = new List<BlockSeriesWorkItem>(50);
        [NonSerialized]
        internal List<BlockSeriesWorkItem> m_listlistCoordsColor = new List<BlockSeriesWorkItem>(50);
        [NonSerialized]
        internal ElvaRo.WinForms.Charting.Maps.MapItem[][] m_mapitem;
        [NonSerialized]
        internal ElvaRo.WinForms.Charting.Maps.Line[][] m_mapLine;
        /// <summary>
        /// Event handler delegates are NonSerialized, so serializing the view does not try to
        /// serialize their subscribers.
        /// </summary>
        [NonSerialized]
        private BeforeZoomingEventHandler m_beforeZoomingHandler;
        [NonSerialized]
        private BeforePanningEventHandler m_beforePanningHandler;
        [NonSerialized]
        private ZoomedEventHandler m_zoomedHandler;
        [NonSerialized]
        private PannedEventHandler m_panHandler;
        [NonSerialized]
        private YAxisGapChangedEventHandler m_YAxisGapChangedEventHandler;
        /// <summary>
        /// The data cursor is serialized; the two index fields that follow are not.
        /// </summary>
        internal DataCursorXY m_dataCursor;
        [NonSerialized]
        internal int m_iDataCursorIndex1;
        [NonSerialized]
        internal int m_iDataCursorIndex2;

        /// <summary>
        /// Runs Init without an owner; the base class is built with its default constructor.
        /// </summary>
        public ViewXY()
        {
            this.Init();
        }
        /// <summary>
        /// Passes the owner to the base class first, so the base state exists before Init creates
        /// the view components.
        /// </summary>
        public ViewXY(LanneRen owner) : base(owner)
        {
            this.Init();
        }
        void Init()
        {
            // A fresh rendering state is created for each Init call.
            m_renderingState = new RenderingState();

            // Takes the id before incrementing; with two views, the first gets 0, the second 1,
            // and the counter ends at 2.
            d_IdViewXY = d_IdViewXYCount;
            d_IdViewXYCount++;            
            // The option objects are created before the axes. The axes must exist before the Map,
            // because the Map is constructed from them.
            this.CreateZoomPanOptions();
            this.CreateAutoLabelLocator();
            this.CreateBarViewOptions();
            this.CreateAxisLayout();
            this.CreateMarginBorder();
            this.CreateViewComponents();
            // Each Init appends one Y axis and one X axis to the axis lists. Field initializers
            // have already created those lists, so after construction each list holds just these
            // axes unless the base class added others.
            AxisY axisY = this.CreateAxisY();
            AxisX axisX = this.CreateAxisX();

            // Disposes any map left by an earlier Init before a new one takes its place.
            if (m_map != null)
                m_map.Dispose();

            m_map = new Map(this, axisX, axisY);
            
            LegendBoxXY legendbox = new LegendBoxXY(this);

            // Disposes and clears whatever legend boxes the old list held; a new list containing
            // only the default box then replaces it.
            ExtensionsClass.DisposeAllAndClear(m_listLegendBoxes);

            m_listLegendBoxes = new List<LegendBoxXY>();
            m_listLegendBoxes.Add(legendbox);
            
            // Replaces the field-initialized layer list with an empty one.
            m_lprlAdditionalRenderingLayers = new List<PersistentSeriesRenderingLayerBase>();
        }
        /// <summary>
        /// Lets the base class set its ranges first, then applies the sample-data-block ranges on
        /// top of them.
        /// </summary>
        internal override void SetRanges()
        {
            base.SetRanges();

            SetRanges_SampleDataBlock();
        }
        /// <summary>
        /// Disposes the current zoom/pan options before creating a new set bound to this view
        /// through its constructor.
        /// </summary>
        protected override void CreateZoomPanOptions()
        {
            if (this.m_zoomPanOptions != null)
            {
                this.m_zoomPanOptions.Dispose();
            }
            this.m_zoomPanOptions = new ZoomPanOptions(this);
        }        
        /// <summary>
        /// Same dispose-then-recreate pattern as the other Create* helpers; the new locator
        /// receives this view in its constructor.
        /// </summary>
        private void CreateAutoLabelLocator()
        {
            if (this.m_autoLabelLocator != null)
            {
                this.m_autoLabelLocator.Dispose();
            }
            this.m_autoLabelLocator = new AutoLabelLocator(this);
        }
        private void CreateBarViewOptions()
        {
            if (this.m_barViewOptions != null)
            {
                this.m_barViewOptions.Dispose();
            }
            this.m_barViewOptions = new BarViewOptions(this);
        }
        private void CreateMarginBorder()
        {
            if (this.m_tbMarginBorder != null)
            {
                this.m_tbMarginBorder.Dispose();
            }
            this.m_tbMarginBorder = new ThinBorderXY(this);
        }
        /// <summary>
        /// Creates the list lazily if it is null, appends a new axis owned by this view and returns
        /// it so the caller can hand it to the Map.
        /// </summary>
        private AxisY CreateAxisY()
        {
            if (this.m_listYAxes == null)
            {
                this.m_listYAxes = new System.Collections.Generic.List<AxisY>();
            }
            AxisY newAxis = new AxisY(this);
            this.m_listYAxes.Add(newAxis);
            return newAxis;
        }
        /// <summary>
        /// Mirror of CreateAxisY for the X axis list.
        /// </summary>
        private AxisX CreateAxisX()
        {
            if (this.m_listXAxes == null)
            {
                this.m_listXAxes = new System.Collections.Generic.List<AxisX>();
            }
            AxisX newAxis = new AxisX(this);
            this.m_listXAxes.Add(newAxis);
            return newAxis;
        }
        private void CreateAxisLayout()
        {
            if (this.m_axisLayout != null)
            {
                this.m_axisLayout.Dispose();
            }
            this.m_axisLayout = new AxisLayout(this);
        }
        /// <summary>
        /// Passing the same instance already held skips the Dispose and only calls Bind again.
        /// Unlike the other setters, the null path also raises a graph refresh after creating the
        /// default layout.
        /// </summary>
        private void SetAxisLayout(AxisLayout axisLayout)
        {
            if (this.m_axisLayout != null && this.m_axisLayout != axisLayout)
            {
                //Release current.
                this.m_axisLayout.Dispose();
            }
            this.m_axisLayout = axisLayout;
            if (this.m_axisLayout != null)
            {
                //Attach new
                this.m_axisLayout.Bind(this);
            }
            else
            {
                //Create default
                this.CreateAxisLayout();


                //Because the settings are missing way we have to manually refresh graph.
                this.OnRefreshGraph();
            }
        }
        /// <summary>
        /// Same contract as SetAxisLayout without the refresh: dispose the old options if
        /// different, bind the new ones, or create defaults on null.
        /// </summary>
        private void SetBarViewOptions(BarViewOptions barViewOptions)
        {
            if (this.m_barViewOptions != null && this.m_barViewOptions != barViewOptions)
            {
                this.m_barViewOptions.Dispose();
            }
            this.m_barViewOptions = barViewOptions;
            if (this.m_barViewOptions != null)
            {
                this.m_barViewOptions.Bind(this);
            }
            else
            {
                this.CreateBarViewOptions();
            }
        }
        /// <summary>
        /// Replaces the margin border. A non-null border is bound to this view, and null falls back
        /// to a new ThinBorderXY.
        /// </summary>
        private void SetMarginBorder(ThinBorderXY thinBorder)
        {
            if (this.m_tbMarginBorder != null && this.m_tbMarginBorder != thinBorder)
            {
                this.m_tbMarginBorder.Dispose();
            }
            this.m_tbMarginBorder = thinBorder;
            if (this.m_tbMarginBorder != null)
            {
                this.m_tbMarginBorder.Bind(this);
            }
            else
            {
                this.CreateMarginBorder();
            }
        }
        /// <summary>
        /// Replaces the label locator. The same instance is re-bound and not disposed, and null
        /// creates a default locator.
        /// </summary>
        private void SetAutoLabelPlacement(AutoLabelLocator autoLabelLocator)
        {
            if (this.m_autoLabelLocator != null && this.m_autoLabelLocator != autoLabelLocator)
            {
                this.m_autoLabelLocator.Dispose();
            }
            this.m_autoLabelLocator = autoLabelLocator;
            if (this.m_autoLabelLocator != null)
            {
                this.m_autoLabelLocator.Bind(this);
            }
            else
            {
                this.CreateAutoLabelLocator();
            }
        }
        /// <summary>
        /// Replaces the zoom/pan options. On null it goes through CreateZoomPanOptions, which
        /// disposes nothing at that point because the field was just set to null.
        /// </summary>
        private void SetZoomPanOptions(ZoomPanOptions zoomPanOptions)
        {
            if (this.m_zoomPanOptions != null && this.m_zoomPanOptions != zoomPanOptions)
            {
                this.m_zoomPanOptions.Dispose();
            }
            this.m_zoomPanOptions = zoomPanOptions;
            if (this.m_zoomPanOptions != null)
            {
                this.m_zoomPanOptions.Bind(this);
            }
            else
            {
                this.CreateZoomPanOptions();
            }
        }
        
        /// <summary>
        /// Only stores the flag in m_bUseMultithreadingForBlockSeries; the default is true.
        /// </summary>
        public void EnableParallelComputationForSampleDataBlockSeries(bool enable)
        {
            m_bUseMultithreadingForBlockSeries = enable;
        }
        
        [DescriptionAttribute("Gets list of all series added into SampleDataSeries, PointLineSeries and FreeformPointLineSeries.")]
        public IList<PointLineSeriesBase> GetAllLineSeries()
        {
            // Builds a new list in a fixed order: sample data series, then point-line, then
            // freeform point-line. A null typed list counts as empty, and changing the returned
            // list does not change the view's lists.
            IList<PointLineSeriesBase> listLines = new System.Collections.Generic.List<PointLineSeriesBase>();
            int iCountLines = 0;
            int i = 0;
            iCountLines = this.m_listSampleDataSeries != null ? this.m_listSampleDataSeries.Count : 0;
            for (i = 0; i < iCountLines; i++)
            {
                listLines.Add(m_listSampleDataSeries[i]);
            }
            iCountLines = this.m_listPointLineSeries != null ? this.m_listPointLineSeries.Count : 0;
            for (i = 0; i < iCountLines; i++)
            {
                listLines.Add(m_listPointLineSeries[i]);
            }
            iCountLines = this.m_listFreeformPointLineSeries != null ? this.m_listFreeformPointLineSeries.Count : 0;
            for (i = 0; i < iCountLines; i++)
            {
                listLines.Add(m_listFreeformPointLineSeries[i]);
            }
            return listLines;
        }
        [DescriptionAttribute("Gets list of all triggable series.")]    
        public IList<ILevelTriggable> GetAllTriggableLineSeries()
        {
            IList<ILevelTriggable> listLines = new System.Collections.Generic.List<ILevelTriggable>();
            int iCountLines = 0;
            int i = 0;
            iCountLines = this.m_listSampleDataSeries != null ? this.m_listSampleDataSeries.Count : 0;
            for (i = 0; i < iCountLines; i++)
            {
                listLines.Add(m_listSampleDataSeries[i]);
            }
            iCountLines = this.m_listPointLineSeries != null ? this.m_listPointLineSeries.Count : 0;
            for (i = 0; i < iCountLines; i++)
            {
                listLines.Add(m_listPointLineSeries[i]);
            }
            iCountLines = this.m_listSampleDataBlockSeries != null ? this.m_listSampleDataBlockSeries.Count : 0;
            for (i = 0; i < iCountLines; i++)
            {
                listLines.Add(m_listSampleDataBlockSeries[i]);
            }
            iCountLines = this.m_listLiteLineSeries != null ? this.m_listLiteLineSeries.Count : 0;
            for (i = 0; i < iCountLines; i++)
            {
                listLines.Add(m_listLiteLineSeries[i]);
            }           
            return listLines;
        }
        /// <summary>
        /// Get all LineCollections added.
        /// </summary>
        /// <returns>all LineCollections added.</returns>
        [DescriptionAttribute("Gets list of all series added into LineCollections.")]
        public IList<LineCollection> GetAllLineCollectionSeries()
        {
            // Returns a copy of the line collection list, or an empty list if the field is null.
            var listLines = new System.Collections.Generic.List<LineCollection>();
            int iCountLines = this.m_listLineCollections != null ? this.m_listLineCollections.Count : 0;
            for (int i = 0; i < iCountLines; i++)
            {
                listLines.Add(m_listLineCollections[i]);
            }
            return listLines;
        }
        /// <summary>
        /// Gets lists of SampleDataSeries, PointLineSeries and FreeformPointLineSeries belonging to the given x axis.
        /// </summary>
        [DescriptionAttribute("Gets list of series added into SampleDataSeries, PointLineSeries and FreeformPointLineSeries, belonging to given X axis.")]    
        public IList<PointLineSeriesBase> GetLineSeriesOfAxisX(AxisX axisX)
        {
            // Null entries are skipped. A series with no X axis is bound to this view first, which
            // can assign it an axis, so this getter can change series state. Matching uses ==
            // against the given axis.
            IList<PointLineSeriesBase> listALineAxisSeries = new System.Collections.Generic.List<PointLineSeriesBase>();
            foreach (PointLineSeriesBase line in GetAllLineSeries())
            {
                if (line != null)
                {
                    if (line.XAxis == null)
                    {
                        line.Bind(this);
                    }
                    if (line.XAxis == axisX)
                    {
                        listALineAxisSeries.Add(line);
                    }
                }
            }
            return listALineAxisSeries;
        }        
        /// <summary>
        /// Intensity grid series come first, then intensity mesh series; null lists count as empty.
        /// </summary>
        public IList<IntensitySeriesBase> GetAllIntensitySeries()
        {
            System.Collections.Generic.List<IntensitySeriesBase> lintensbasebase = new System.Collections.Generic.List<IntensitySeriesBase>();
            int iCountGrids = this.m_listIntensityGridSeries != null ? this.m_listIntensityGridSeries.Count : 0;
            for (int i = 0; i < iCountGrids; i++)
            {
                lintensbasebase.Add(m_listIntensityGridSeries[i]);
            }
            iCountGrids = this.m_listIntensityMeshSeries != null ? this.m_listIntensityMeshSeries.Count : 0;
            for (int i = 0; i < iCountGrids; i++)
            {
                lintensbasebase.Add(m_listIntensityMeshSeries[i]);
            }
            
            return lintensbasebase;
        }
        internal IList<IntensitySeriesBase> GetIntensitySeriesOf(int iLegendBoxIndex)
        {
            // Filters on the series' legend box index. It assumes GetAllIntensitySeries returns no
            // null entries, because s is dereferenced without a check.
            System.Collections.Generic.List<IntensitySeriesBase> lintensbasebase = new System.Collections.Generic.List<IntensitySeriesBase>();
            foreach (IntensitySeriesBase s in GetAllIntensitySeries())
            {
                if (s.m_iLegendBoxIndex == iLegendBoxIndex)
                {
                    lintensbasebase.Add(s);
                }
            }
            return lintensbasebase;
        }
        
        public IList<IntensitySeriesBase> GetIntensitySeriesOfAxisX(AxisX axisX)
        {
            // Same bind-then-compare filtering as GetLineSeriesOfAxisX, applied to grid and mesh
            // intensity series.
            System.Collections.Generic.List<IntensitySeriesBase> lintensbasebase = new System.Collections.Generic.List<IntensitySeriesBase>();
            foreach (IntensitySeriesBase s in GetAllIntensitySeries())
            {
                if (s != null)
                {
                    if (s.XAxis == null)
                    {
                        s.Bind(this);
                    }
                    if (s.XAxis == axisX)
                    {
                        lintensbasebase.Add(s);
                    }
                }
            }
            return lintensbasebase;
        }
        /// <summary>
        /// Gets lists of all two dimentional data series.
        /// Two dimentioal data series include:
        /// PointLineSeries, FreeformPointLineSeries, SampleDataSeries, AreaSeries, HighLowSeries
        /// </summary>
        [DescriptionAttribute("Gets list of all series added into SampleDataSeries, PointLineSeries, FreeformPointLineSeries, AreaSeries and HighLowSeries.")]
        public IList<PointLineSeriesBase> Get2DDataSeries()
        {
            // Order is sample data, point-line, freeform, high-low, then area. The bare braces
            // only scope each block's iCountLines so the name can be reused.
            IList<PointLineSeriesBase> listLines = new System.Collections.Generic.List<PointLineSeriesBase>();
            {
                int iCountLines = m_listSampleDataSeries != null ? this.m_listSampleDataSeries.Count : 0;
                for (int i = 0; i < iCountLines; i++)
                {
                    listLines.Add(m_listSampleDataSeries[i]);
                }
            }
            {
                int iCountLines = m_listPointLineSeries != null ? this.m_listPointLineSeries.Count : 0;
                for (int i = 0; i < iCountLines; i++)
                {
                    listLines.Add(m_listPointLineSeries[i]);
                }
            }
            {
                int iCountLines = m_listFreeformPointLineSeries != null ? this.m_listFreeformPointLineSeries.Count : 0;
                for (int i = 0; i < iCountLines; i++)
                {
                    listLines.Add(m_listFreeformPointLineSeries[i]);
                }
            }
            {
                int iCountLines = m_listHighLowSeries != null ? this.m_listHighLowSeries.Count : 0;
                for (int i = 0; i < iCountLines; i++)
                {
                    listLines.Add(m_listHighLowSeries[i]);
                }
            }
            {
                int iCountLines = this.m_listAreaSeries != null ? this.m_listAreaSeries.Count : 0;
                for (int i = 0; i < iCountLines; i++)
                {
                    listLines.Add(m_listAreaSeries[i]);
                }
            }            
            return listLines;
        }
        /// <summary>
        /// Gets lists of all highlow (highlowdata and areadata) series.
        /// </summary>
        [DescriptionAttribute("Get list of all highlow series.")]
        public IList<HighLowSeriesBase> GetAllHighLowSeries()
        {
            // Returns high-low series followed by area series. Unlike the other getters, this one
            // reads both lists without a null check.
            IList<HighLowSeriesBase> listHighLowSeries = new System.Collections.Generic.List<HighLowSeriesBase>();
            int count = 0;
            int i = 0;
            count = m_listHighLowSeries.Count;
            for (i = 0; i < count; i++)
            {
                listHighLowSeries.Add(m_listHighLowSeries[i]);
            }

            count = m_listAreaSeries.Count;
            for (i = 0; i < count; i++)
            {
                listHighLowSeries.Add(m_listAreaSeries[i]);
            }

            return listHighLowSeries;
        }
        /// <summary>
        /// Gets lists of highlows (highlowdata and areadata) belonging to the given axis.
        /// </summary>
        [DescriptionAttribute("Get list of highlow series belonging to given X axis")]
        public IList<HighLowSeriesBase> GetHighLowSeriesOfAxisX(AxisX axisX)
        {
            // Applies the same bind-then-compare axis filter to the high-low and area series from
            // GetAllHighLowSeries.
            System.Collections.Generic.List<HighLowSeriesBase> listAHighLowAxisSeries = new System.Collections.Generic.List<HighLowSeriesBase>();
            foreach (HighLowSeriesBase series in GetAllHighLowSeries())
            {
                if (series != null)
                {
                    if (series.XAxis == null)
                    {
                        series.Bind(this);
                    }
                    if (series.XAxis == axisX)
                    {
                        listAHighLowAxisSeries.Add(series);
                    }
                }
            }
            return listAHighLowAxisSeries;
        }       
        /// <summary>
        /// Finds out if the given position is over graph area
        /// </summary>
        /// <param name="x">X-Coordinate of the screen position to be checked</param>
        /// <param name="y">Y-Coordinate of the screen position to be checked</param>
        [DescriptionAttribute("Finds out if the given position is over graph area (input in DIPs)")]
        public bool IsPositionOverGraphArea(int x, int y)
        {
            // When m_chartxp is set, DIP input is scaled to pixels with its factors and truncated
            // by the int cast. For example, x = 100 with factor 1.5 gives 150, and x = 3 with
            // factor 1.25 gives 3.75, which truncates to 3. Without m_chartxp the values pass
            // through unchanged.
            if (this.m_chartxp != null)
            {                
                x = (int)(x * this.m_chartxp.m_fFactorX);                
                y = (int)(y * this.m_chartxp.m_fFactorY);
            }
            return PositionOverGraph(new CoordXY(x, y));
        }
        /// <summary>
        /// Returns enumerator containing reference to all 2D series (sampledata, pointline, lineareas, stockstick).
        /// </summary>
        public IEnumerator<SeriesBaseXY> Get2DSeriesEnumerator()
        {
            // Wraps 16 typed lists in the order listed, so enumeration visits freeform series
            // first and lite freeform series last. The digital line series list is not among them.
            return new GenericEnumeratorXYVolatile<SeriesBaseXY>(new IList[] {
                m_listFreeformPointLineSeries, 
                m_listPointLineSeries,                 
                m_listSampleDataSeries, 
                m_listLineCollections,
                m_listConstantLineSeries,
                m_listBarSeries,
                m_listBands,
                m_listStockStickSeries,
                m_listHighLowSeries,
                m_listAreaSeries,
                m_listIntensityGridSeries,
                m_listIntensityMeshSeries,
                m_listPolygonSeries,
                m_listSampleDataBlockSeries,
                m_listLiteLineSeries,
                m_listLiteFreeformLineSeries
            }, false
            );
        }

        /// <summary>
        /// One serialized list per axis or series type. Init appends the default axes to the two
        /// axis lists.
        /// </summary>
        internal System.Collections.Generic.List<AxisX> m_listXAxes = new System.Collections.Generic.List<AxisX>();        
        internal System.Collections.Generic.List<AxisY> m_listYAxes = new System.Collections.Generic.List<AxisY>();
        internal System.Collections.Generic.List<AnnotationXY> m_listAnnotations = new System.Collections.Generic.List<AnnotationXY>();
        internal System.Collections.Generic.List<PointLineSeries> m_listPointLineSeries = new System.Collections.Generic.List<PointLineSeries>();
        internal System.Collections.Generic.List<FreeformPointLineSeries> m_listFreeformPointLineSeries = new System.Collections.Generic.List<FreeformPointLineSeries>();
        internal System.Collections.Generic.List<SampleDataSeries> m_listSampleDataSeries = new System.Collections.Generic.List<SampleDataSeries>();
        internal System.Collections.Generic.List<SampleDataBlockSeries> m_listSampleDataBlockSeries = new System.Collections.Generic.List<SampleDataBlockSeries>();
        internal System.Collections.Generic.List<LiteLineSeries> m_listLiteLineSeries = new System.Collections.Generic.List<LiteLineSeries>();
        internal System.Collections.Generic.List<LiteFreeformLineSeries> m_listLiteFreeformLineSeries = new System.Collections.Generic.List<LiteFreeformLineSeries>();
        internal System.Collections.Generic.List<DigitalLineSeries> m_listDigitalLineSeries = new System.Collections.Generic.List<DigitalLineSeries>();
        internal System.Collections.Generic.List<StockSeries> m_listStockStickSeries = new System.Collections.Generic.List<StockSeries>();
        internal System.Collections.Generic.List<LineCollection> m_listLineCollections = new System.Collections.Generic.List<LineCollection>();
        internal System.Collections.Generic.List<IntensityGridSeries> m_listIntensityGridSeries = new System.Collections.Generic.List<IntensityGridSeries>();
        internal List<IntensityMeshSeries> m_listIntensityMeshSeries = new List<IntensityMeshSeries>();
        internal System.Collections.Generic.List<HighLowSeries> m_listHighLowSeries = new System.Collections.Generic.List<HighLowSeries>();
        internal System.Collections.Generic.List<AreaSeries> m_listAreaSeries = new System.Collections.Generic.List<AreaSeries>();
        internal System.Collections.Generic.List<ConstantLine> m_listConstantLineSeries = new System.Collections.Generic.List<ConstantLine>();
        internal List<Band> m_listBands = new List<Band>();
        internal System.Collections.Generic.List<BarSeries> m_listBarSeries = new System.Collections.Generic.List<BarSeries>();
        internal System.Collections.Generic.List<PolygonSeries> m_listPolygonSeries = new System.Collections.Generic.List<PolygonSeries>();
        internal System.Collections.Generic.List<LineSeriesCursor> m_listCursors = new System.Collections.Generic.List<LineSeriesCursor>();
        internal System.Collections.Generic.List<ChartEventMarker> m_listChartEventMarkers = new System.Collections.Generic.List<ChartEventMarker>();
        #region Additional Rendering Layers
        /// <summary>
        /// Extra persistent rendering layers; NonSerialized, and replaced with an empty list in
        /// Init.
        /// </summary>
        [System.NonSerialized]
        internal List<PersistentSeriesRenderingLayerBase> m_lprlAdditionalRenderingLayers = new List<PersistentSeriesRenderingLayerBase>();
        [NonSerialized]
        private Stopwatch m_stopwatchDebug = new Stopwatch();        
        #endregion
        #region TESTs
        [NonSerialized]
        internal int m_iTestTimerIndex = Int32.MinValue;
        [NonSerialized]
        internal int m_iTestTimerRoundIndex = Int32.MinValue;
        #endregion
        /// <summary>
        /// Has no initializer; Init assigns a new list holding one LegendBoxXY for this view.
        /// </summary>
        internal System.Collections.Generic.List<LegendBoxXY> m_listLegendBoxes;
    }
}

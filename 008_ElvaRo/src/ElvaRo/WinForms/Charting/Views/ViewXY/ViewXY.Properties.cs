/*
 * Exposes the XY view's settings as designer-visible properties and keeps each assigned object
 * attached to this view. Most list setters store the incoming list, pass this view to every
 * non-null element through ChangeParentChartNode, replace a null list with a new empty one, and
 * then call ExecPropertyChanged. The axis lists work differently: a null or empty list leads to a
 * default axis being created, while a non-empty one clears the persistency areas. Option objects
 * such as bar view, zoom/pan, border, axis layout, title placement and data cursor are handed to
 * Synchronize or Set helpers instead of being stored here. AutoPadding clamps negative sides to
 * zero and fills per-side padding fields only while margins auto-adjust. A nested
 * MouseTrackingState holds the bounds, points, axes and operation of a mouse-tracked zoom
 * rectangle.
 */
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.DataCursor;
using ElvaRo.WinForms.Charting.EventMarkers;
using ElvaRo.WinForms.Charting.Maps;
using ElvaRo.WinForms.Charting.SeriesXY;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting.Views.ViewXY {
    public partial class ViewXY : View2D {
        /// <summary>
        /// When this is enabled, series ZIndex property indicates rendering order per series type
        /// </summary>
        [Category("Chart")]
        [Description("When this is enabled, series ZIndex property indicates rendering order per series type")]
        public bool ApplyZIndex {
            // Returns the stored flag directly; no other state is involved in reading it.
            get { return m_bApplyZIndex; }
            set {
                m_bApplyZIndex = value;
                // The change is reported on every assignment, even when the new value equals the
                // old one, because no comparison is made first. UseMultithreadingForBlockSeries
                // and AutoSpaceLegendBoxes report only real changes.
                ExecPropertyChanged(this, this, 0u, "");
            }
        }
        /// <summary>
        /// Bar view options
        /// </summary>
        [Category("Chart")]
        [Description("Bar view options")]
        public BarViewOptions BarViewOptions {
            get { return m_barViewOptions; }
            // The getter returns m_barViewOptions, but assignment goes entirely through SynchronizeBarViewOptions.
            // This setter makes no further call of its own.
            set { SynchronizeBarViewOptions(value); }
        }

        /// <summary>
        /// Border
        /// </summary>
        [Category("Chart")]
        [Description("Border")]
        public ThinBorderXY Border {
            // The stored border is read through an as cast, so the getter yields null whenever
            // m_tbMarginBorder holds something that is not a ThinBorderXY.
            get { return m_tbMarginBorder as ThinBorderXY; }
            set {
                // The value is not assigned here. SynchronizeThinBorderXY decides how it reaches
                // m_tbMarginBorder, and the change is reported only after that call returns.
                SynchronizeThinBorderXY(value);
                ExecPropertyChanged(this, this, 0u, "");
            }
        }
        /// <summary>
        /// List of X Axes
        /// </summary>
        [Category("Chart")]
        [Description("List of X Axes")]
        public AxisXList XAxes {
            get { return m_listXAxes; }
            set {
                // The field is replaced before any checks, so the default-axis path below runs
                // with m_listXAxes already holding the assigned list, or null.
                m_listXAxes = value;

                // Null and empty lists both take the else branch. For example, assigning a list
                // with 0 axes ends in CreateDefaultAnAxisX rather than in reparenting.
                if (m_listXAxes != null && 0 < m_listXAxes.Count) {
                    foreach (AxisX axis in m_listXAxes) {
                        // Null entries are skipped and left in the list; every other axis is
                        // handed this view as its parent.
                        if (axis != null) { axis.ChangeParentChartNode(this); }
                    }

                    // Clearing runs only after at least one axis was supplied, and only once every
                    // non-null axis has been reparented.
                    ClearAllPersistencyAreas();
                }
                else {
                    // Covers both a null assignment and an empty list.
                    CreateDefaultAnAxisX();
                }

                // Reported on both branches, after either the reparenting or the default axis
                // creation has finished.
                ExecPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Forwards the state to yweea on the current data cursor. When no cursor is set, it does
        /// nothing.
        /// </summary>
        private void UpdateDataCursorState(bool state) {
            if (m_dataCursor != null) {
                m_dataCursor.yweea(state);
            }
        }

        /// <summary>
        /// List of Y Axes
        /// </summary>
        [Category("Chart")]
        [Description("List of Y Axes")]
        public AxisYList YAxes {
            get { return m_listYAxes; }
            set {
                // Same order as XAxes: the field is stored first and then inspected.
                m_listYAxes = value;

                // A null or zero-count Y list falls through to CreateDefaultAnAxisY, just as the X
                // axis setter does.
                if (m_listYAxes != null && 0 < m_listYAxes.Count) {
                    foreach (AxisY axis in m_listYAxes) {
                        // Each non-null Y axis receives this view as its parent node; null slots
                        // are left as they are.
                        if (axis != null) { axis.ChangeParentChartNode(this); }
                    }

                    // Persistency areas are cleared only on the non-empty branch, never after a
                    // default Y axis is created.
                    ClearAllPersistencyAreas();
                }
                else {
                    CreateDefaultAnAxisY();
                }

                // Runs for every assignment, whichever branch was taken.
                ExecPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Zoom, pan and auto-fit options
        /// </summary>
        [Category("Chart")]
        [Description("Zoom, pan and auto-fit options")]
        public ZoomPanOptions ZoomPanOptions {
            get { return m_zoomPanOptions; }
            // Assignment goes entirely through SynchronizeZoomPanOptions. Unlike Border or AxisLayout, this setter
            // makes no further call.
            set { SynchronizeZoomPanOptions(value); }
        }

        /// <summary>
        /// List annotations
        /// </summary>
        [Category("Chart")]
        [Description("List annotations")]
        public AnnotationXYList Annotations {
            get {
                return m_listAnnotations;
            }
            set {
                // Unlike the axis setters, an empty list is kept as is. Only null is swapped for a
                // new empty AnnotationXYList, so after any set the field holds a list.
                m_listAnnotations = value;

                if (m_listAnnotations != null) {
                    // Each non-null annotation is given this view as parent before the change is
                    // reported.
                    foreach (AnnotationXY annotation in m_listAnnotations) {
                        if (annotation != null) { annotation.ChangeParentChartNode(this); }
                    }
                }
                else {
                    m_listAnnotations = new AnnotationXYList();
                }

                ExecPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Axis layout
        /// </summary>
        [Category("Chart")]
        [Description("Axis layout")]
        public AxisLayout AxisLayout {
            // AutoPadding does not read this field. It checks m_bAutoAdjustMargins on the layout
            // held by m_Chart.m_viewXY.
            get { return m_axisLayout; }
            set {
                // SynchronizeAxisLayout receives the value first, and the call after it runs on every set.
                SynchronizeAxisLayout(value);
                ExecPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Destroy points from PointLineSeries and SampleDataSeries that are scrolled out of X axis minimum.<para/>
        /// Also destroys out-scrolled bar series values.<para/>
        /// Improves real-time display performance and prevents memory from filling up.
        /// </summary>
        [Category("Chart")]
        [Description("Destroy points from PointLineSeries and SampleDataSeries that are scrolled out of X axis minimum.\nAlso destroys out-scrolled bar series values.\nImproves real-time display performance and prevents memory from filling up.")]
        public bool DropOldSeriesData {
            // Plain field access. Setting it neither calls ExecPropertyChanged nor touches any
            // series, so the flag takes effect only where other code reads m_bDropOldSeriesData.
            get { return m_bDropOldSeriesData; }
            set { m_bDropOldSeriesData = value; }
        }

        /// <summary>
        /// Destroy chart event markers and series event markers that are scrolled out of X axis minimum.<para/>
        /// Improves real-time display performance and prevents memory from filling up.
        /// </summary>
        [Category("Chart")]
        [Description("Destroy chart event markers and series event markers that are scrolled out of X axis minimum.\nImproves real-time display performance and prevents memory from filling up.")]
        public bool DropOldEventMarkers {
            // Like DropOldSeriesData, this is a bare store that reports no property change when
            // set.
            get { return m_bDropOldEventMarkers; }
            set { m_bDropOldEventMarkers = value; }
        }

        /// <summary>
        /// Point line series list
        /// </summary>
        [Category("ChartSeries")]
        [Description("Point line series list")]
        public PointLineSeriesList PointLineSeries {
            get {
                return m_listPointLineSeries;
            }
            set {
                // Stored first; the null check below then either reparents the series or installs
                // an empty list.
                m_listPointLineSeries = value;

                if (m_listPointLineSeries != null) {
                    foreach (PointLineSeries series in m_listPointLineSeries) {
                        // Null series entries are skipped, not removed, so the list keeps its
                        // original count.
                        if (series != null) { series.ChangeParentChartNode(this); }
                    }
                }
                else {
                    // A null assignment becomes a new empty list, so the getter does not return
                    // null after a set.
                    m_listPointLineSeries = new PointLineSeriesList();
                }

                ExecPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Freeform point line series list
        /// </summary>
        [Category("ChartSeries")]
        [Description("Freeform point line series list")]
        public FreeformPointLineSeriesList FreeformPointLineSeries {
            get {
                return m_listFreeformPointLineSeries;
            }
            set {
                // Freeform point line series follow the same store, reparent, default-empty and
                // report sequence as PointLineSeries.
                m_listFreeformPointLineSeries = value;

                if (m_listFreeformPointLineSeries != null) {
                    foreach (FreeformPointLineSeries series in m_listFreeformPointLineSeries) {
                        if (series != null) { series.ChangeParentChartNode(this); }
                    }
                }
                else {
                    m_listFreeformPointLineSeries = new FreeformPointLineSeriesList();
                }

                ExecPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Sample data series list
        /// </summary>
        [Category("ChartSeries")]
        [Description("Sample data series list")]
        public SampleDataSeriesList SampleDataSeries {
            get {
                return m_listSampleDataSeries;
            }
            set {
                // An empty SampleDataSeriesList is stored unchanged; only a null one is replaced.
                m_listSampleDataSeries = value;

                if (m_listSampleDataSeries != null) {
                    foreach (SampleDataSeries series in m_listSampleDataSeries) {
                        if (series != null) { series.ChangeParentChartNode(this); }
                    }
                }
                else {
                    m_listSampleDataSeries = new SampleDataSeriesList();
                }

                ExecPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// SampleDataBlockSeries line series list
        /// </summary>
        [Category("ChartSeries")]
        [Description("SampleDataBlockSeries line series list")]
        public SampleDataBlockSeriesList SampleDataBlockSeries {
            get {
                return m_listSampleDataBlockSeries;
            }
            set {
                // Each non-null block series is attached to this view. A null list becomes a new
                // empty SampleDataBlockSeriesList.
                m_listSampleDataBlockSeries = value;

                if (m_listSampleDataBlockSeries != null) {
                    foreach (SampleDataBlockSeries series in m_listSampleDataBlockSeries) {
                        if (series != null) { series.ChangeParentChartNode(this); }
                    }
                }
                else {
                    m_listSampleDataBlockSeries = new SampleDataBlockSeriesList();
                }

                ExecPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// LiteLineSeries line series list
        /// </summary>
        [Category("ChartSeries")]
        [Description("LiteLineSeries line series list")]
        public LiteLineSeriesList LiteLineSeries {
            get {
                return m_listLiteLineSeries;
            }
            set {
                // LiteLineSeries follow the general pattern: reparent non-null entries, else
                // install an empty list, then report.
                m_listLiteLineSeries = value;

                if (m_listLiteLineSeries != null) {
                    foreach (LiteLineSeries series in m_listLiteLineSeries) {
                        if (series != null) { series.ChangeParentChartNode(this); }
                    }
                }
                else {
                    m_listLiteLineSeries = new LiteLineSeriesList();
                }

                ExecPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// LiteFreeformLineSeries line series list
        /// </summary>
        [Category("ChartSeries")]
        [Description("LiteFreeformLineSeries line series list")]
        public LiteFreeformLineSeriesList LiteFreeformLineSeries {
            get {
                return m_listLiteFreeformLineSeries;
            }
            set {
                // Same handling for LiteFreeformLineSeries; reporting happens once, after the loop
                // or the replacement.
                m_listLiteFreeformLineSeries = value;

                if (m_listLiteFreeformLineSeries != null) {
                    foreach (LiteFreeformLineSeries series in m_listLiteFreeformLineSeries) {
                        if (series != null) { series.ChangeParentChartNode(this); }
                    }
                }
                else {
                    m_listLiteFreeformLineSeries = new LiteFreeformLineSeriesList();
                }

                ExecPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// DigitalLineSeries line series list
        /// </summary>
        [Category("ChartSeries")]
        [Description("DigitalLineSeries line series list")]
        public DigitalLineSeriesList DigitalLineSeries {
            get {
                return m_listDigitalLineSeries;
            }
            set {
                // Digital line series are attached to this view one by one. A null list becomes an
                // empty DigitalLineSeriesList.
                m_listDigitalLineSeries = value;

                if (m_listDigitalLineSeries != null) {
                    foreach (DigitalLineSeries series in m_listDigitalLineSeries) {
                        if (series != null) { series.ChangeParentChartNode(this); }
                    }
                }
                else {
                    m_listDigitalLineSeries = new DigitalLineSeriesList();
                }

                ExecPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Stock data series list
        /// </summary>
        [Category("ChartSeries")]
        [Description("Stock data series list")]
        public StockSeriesList StockSeries {
            get { return m_listStockStickSeries; }
            set {

                // The backing field for StockSeries is m_listStockStickSeries; that field is what
                // the getter returns and what this setter replaces.
                m_listStockStickSeries = value;


                if (m_listStockStickSeries != null) {
                    foreach (StockSeries series in m_listStockStickSeries) {
                        if (series != null) { series.ChangeParentChartNode(this); }
                    }
                }
                else {
                    // Replaces a null stock list with a new empty one before the change is
                    // reported.
                    m_listStockStickSeries = new StockSeriesList();
                }

                ExecPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Line segment collection list
        /// </summary>
        [Category("ChartSeries")]
        [Description("Line segment collection list")]
        public LineCollectionList LineCollections {
            get {
                return m_listLineCollections;
            }
            set {
                // Line collections are stored and reparented like series, although the loop
                // variable is typed LineCollection.
                m_listLineCollections = value;

                if (m_listLineCollections != null) {
                    foreach (LineCollection series in m_listLineCollections) {
                        if (series != null) { series.ChangeParentChartNode(this); }
                    }
                }
                else {
                    m_listLineCollections = new LineCollectionList();
                }

                ExecPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Intensity grid series list
        /// </summary>
        [Category("ChartSeries")]
        [Description("Intensity grid series list")]
        public IntensityGridSeriesList IntensityGridSeries {
            get {
                return m_listIntensityGridSeries;
            }
            set {
                // Intensity grid series: null entries are skipped, and a null list becomes an
                // empty IntensityGridSeriesList.
                m_listIntensityGridSeries = value;

                if (m_listIntensityGridSeries != null) {
                    foreach (IntensityGridSeries series in m_listIntensityGridSeries) {
                        if (series != null) { series.ChangeParentChartNode(this); }
                    }
                }
                else {
                    m_listIntensityGridSeries = new IntensityGridSeriesList();
                }

                ExecPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Intensity mesh series list
        /// </summary>
        [Category("ChartSeries")]
        [Description("Intensity mesh series list")]
        public IntensityMeshSeriesList IntensityMeshSeries {
            get {
                return m_listIntensityMeshSeries;
            }
            set {
                // Intensity mesh series get the same treatment; the change is reported after the
                // list is settled.
                m_listIntensityMeshSeries = value;

                if (m_listIntensityMeshSeries != null) {
                    foreach (IntensityMeshSeries series in m_listIntensityMeshSeries) {
                        if (series != null) { series.ChangeParentChartNode(this); }
                    }
                }
                else {
                    m_listIntensityMeshSeries = new IntensityMeshSeriesList();
                }

                ExecPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// High-low series list
        /// </summary>
        [Category("ChartSeries")]
        [Description("High-low series list")]
        public HighLowSeriesList HighLowSeries {
            get {
                return m_listHighLowSeries;
            }
            set {
                // High-low series are attached to this view; a null assignment leaves an empty
                // HighLowSeriesList behind.
                m_listHighLowSeries = value;

                if (m_listHighLowSeries != null) {
                    foreach (HighLowSeries series in m_listHighLowSeries) {
                        if (series != null) { series.ChangeParentChartNode(this); }
                    }
                }
                else {
                    m_listHighLowSeries = new HighLowSeriesList();
                }

                ExecPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Area series list
        /// </summary>
        [Category("ChartSeries")]
        [Description("Area series list")]
        public AreaSeriesList AreaSeries {
            get {
                return m_listAreaSeries;
            }
            set {
                // Area series: store, reparent each non-null entry, default to an empty list,
                // report.
                m_listAreaSeries = value;

                if (m_listAreaSeries != null) {
                    foreach (AreaSeries series in m_listAreaSeries) {
                        if (series != null) { series.ChangeParentChartNode(this); }
                    }
                }
                else {
                    m_listAreaSeries = new AreaSeriesList();
                }

                ExecPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Constant lines list
        /// </summary>
        [Category("ChartSeries")]
        [Description("Constant lines list")]
        public ConstantLineList ConstantLines {
            get {
                return m_listConstantLineSeries;
            }
            set {
                // Constant lines use the same pattern and are stored in m_listConstantLineSeries.
                m_listConstantLineSeries = value;

                if (m_listConstantLineSeries != null) {
                    foreach (ConstantLine series in m_listConstantLineSeries) {
                        if (series != null) { series.ChangeParentChartNode(this); }
                    }
                }
                else {
                    m_listConstantLineSeries = new ConstantLineList();
                }

                ExecPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Bands list
        /// </summary>
        [Category("ChartSeries")]
        [Description("Bands list")]
        public BandList Bands {
            get {
                return m_listBands;
            }
            set {
                // Bands are reparented like series; a null assignment becomes a new empty
                // BandList.
                m_listBands = value;

                if (m_listBands != null) {
                    foreach (Band series in m_listBands) {
                        if (series != null) { series.ChangeParentChartNode(this); }
                    }
                }
                else {
                    m_listBands = new BandList();
                }

                ExecPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Bar series list
        /// </summary>
        [Category("ChartSeries")]
        [Description("Bar series list")]
        public BarSeriesList BarSeries {
            get {
                return m_listBarSeries;
            }
            set {
                // Bar series are attached to this view here. BarViewOptions is set separately,
                // through SynchronizeBarViewOptions.
                m_listBarSeries = value;

                if (m_listBarSeries != null) {
                    foreach (BarSeries series in m_listBarSeries) {
                        if (series != null) { series.ChangeParentChartNode(this); }
                    }
                }
                else {
                    m_listBarSeries = new BarSeriesList();
                }

                ExecPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Polygon series list
        /// </summary>
        [Category("ChartSeries")]
        [Description("Polygon series list")]
        public PolygonSeriesList PolygonSeries {
            get {
                return m_listPolygonSeries;
            }
            set {
                // Polygon series follow the shared pattern; the getter returns whatever list is
                // stored, including an empty one.
                m_listPolygonSeries = value;

                if (m_listPolygonSeries != null) {
                    foreach (PolygonSeries series in m_listPolygonSeries) {
                        if (series != null) { series.ChangeParentChartNode(this); }
                    }
                }
                else {
                    m_listPolygonSeries = new PolygonSeriesList();
                }

                ExecPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Line series tracking cursors
        /// </summary>
        [Category("Chart")]
        [Description("Line series tracking cursors")]
        public LineSeriesCursorList LineSeriesCursors {
            get {
                return m_listCursors;
            }
            set {
                // Tracking cursors are reparented one by one; a null list becomes an empty
                // LineSeriesCursorList.
                m_listCursors = value;

                if (m_listCursors != null) {
                    foreach (LineSeriesCursor cursor in m_listCursors) {
                        if (cursor != null) { cursor.ChangeParentChartNode(this); }
                    }
                }
                else {
                    m_listCursors = new LineSeriesCursorList();
                }

                ExecPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Chart event markers
        /// </summary>
        [Category("Chart")]
        [Description("Chart event markers")]
        public ChartEventMarkerList ChartEventMarkers {
            get { return m_listChartEventMarkers; }
            set {
                // Event markers are stored and attached to this view; null is replaced by an empty
                // ChartEventMarkerList.
                m_listChartEventMarkers = value;

                if (m_listChartEventMarkers != null) {
                    foreach (ChartEventMarker marker in m_listChartEventMarkers) {
                        if (marker != null) { marker.ChangeParentChartNode(this); }
                    }
                }
                else {
                    m_listChartEventMarkers = new ChartEventMarkerList();
                }

                ExecPropertyChanged(this, this, 0u, "");
            }
        }


        /// <summary>
        /// Maps.
        /// </summary>
        [Category("Chart")]
        [Description("Maps.")]
        public Map Maps {
            get { return m_map; }
            set {
                // The old map is disposed only if it exists and differs from the new value.
                // Reassigning the same instance skips Dispose, so that map stays in use. Assigning
                // null still disposes the current map before a replacement is built below.
                if (m_map != value && m_map != null) {
                    m_map.Dispose();
                }
                m_map = value;

                // A supplied map is adopted by passing this view as its parent; nothing new is
                // created.
                if (m_map != null) {
                    m_map.ChangeParentChartNode(this);
                }
                else {
                    // Both indices start at 0 and are overridden only when zoom/pan options and
                    // their aspect ratio exist. For example, with m_iXAxisIndex 1 and
                    // m_iYAxisIndex 0, the new map is bound to m_listXAxes[1] and m_listYAxes[0].
                    int iXAxisIndex = 0;
                    int iYAxisIndex = 0;
                    if (m_zoomPanOptions != null && m_zoomPanOptions.m_aspectRatio != null) {
                        iXAxisIndex = m_zoomPanOptions.m_aspectRatio.m_iXAxisIndex;
                        iYAxisIndex = m_zoomPanOptions.m_aspectRatio.m_iYAxisIndex;
                    }
                    // The fallback map indexes both axis lists directly, so each list must hold an
                    // axis at the chosen index when null is assigned.
                    m_map = new Map(this, m_listXAxes[iXAxisIndex], m_listYAxes[iYAxisIndex]);
                }

                // Reported after the new, reparented or freshly built map is in place.
                ExecPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Automatic title placement settings.
        /// </summary>
        [Category("Chart")]
        [Description("Automatic title placement settings.")]
        public AutoLabelLocator TitlesAutoPlacement {
            // Returns m_autoLabelLocator. Assignment goes through SynchronizeAutoLabelLocator
            // below.
            get { return m_autoLabelLocator; }
            set {
                // SynchronizeAutoLabelLocator receives the value first, and the call after it runs on every set.
                SynchronizeAutoLabelLocator(value);
                ExecPropertyChanged(this, this, 0u, "");
            }

        }
        /// <summary>
        /// ViewXY LegendBoxes.
        /// </summary>
        [Category("Chart")]
        [Description("ViewXY LegendBoxes.")]
        public LegendBoxXYList LegendBoxes {
            get { return m_listLegendBoxes; }
            set {
                // Legend boxes are stored, each non-null box is reparented, and a null list
                // becomes an empty LegendBoxXYList.
                m_listLegendBoxes = value;

                if (m_listLegendBoxes != null) {
                    foreach (LegendBoxXY box in m_listLegendBoxes) {
                        if (box != null) { box.ChangeParentChartNode(this); }
                    }
                }
                else {
                    m_listLegendBoxes = new LegendBoxXYList();
                }

                ExecPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// ViewXY ImageLayers.
        /// </summary>
        [Category("Chart")]
        [Description("ViewXY ImageLayers.")]
        public ImageLayerList ImageLayers {
            get { return m_listImageLayers; }
            set {
                // Image layers follow the same pattern, even though the loop variable is named
                // box.
                m_listImageLayers = value;

                if (m_listImageLayers != null) {
                    foreach (ImageLayer box in m_listImageLayers) {
                        if (box != null) { box.ChangeParentChartNode(this); }
                    }
                }
                else {
                    m_listImageLayers = new ImageLayerList();
                }

                ExecPropertyChanged(this, this, 0u, "");
            }
        }
        /// <summary>
        /// Determine if graph margins or space between Segments is automatically calculated due LegendBoxes.
        /// </summary>
        [Category("Chart")]
        [Description("Determine if graph margins or space between Segments is automatically calculated due LegendBoxes.")]
        public bool AutoSpaceLegendBoxes {
            // This property is backed by m_bAutoSizeMargins; the names differ, but both getter and
            // setter use that one field.
            get { return m_bAutoSizeMargins; }
            set {
                // Only a real change has any effect. It then sets natqo to true and reports with
                // the 1024u argument instead of the 0u used by most setters.
                if (m_bAutoSizeMargins != value) {
                    m_bAutoSizeMargins = value;
                    natqo = true;
                    ExecPropertyChanged(this, this, 1024u, "");
                }
            }
        }
        /// <summary>
        /// Use multithreading for block series types.
        /// </summary>
        [Category("Chart")]
        [Description("Use multithreading for block series types.")]
        public bool UseMultithreadingForBlockSeries {
            get { return m_bUseMultithreadingForBlockSeries; }
            set {
                // The flag is stored and the change reported only when the value differs, so
                // repeated identical sets do nothing.
                if (value != m_bUseMultithreadingForBlockSeries) {
                    m_bUseMultithreadingForBlockSeries = value;
                    ExecPropertyChanged(this, this, 0u, "");
                }
            }
        }
        /// <summary>
        /// Data cursor shows series data value at or near mouse position.
        /// </summary> 
        [Category("Chart")]
        [Description("Data cursor shows series data value at or near mouse position.")]
        public DataCursorXY DataCursor {
            // Returns m_dataCursor, the same field UpdateDataCursorState checks before calling
            // yweea.
            get { return m_dataCursor; }
            set {
                // SetDataCursorInternal receives the value first, and the call after it runs on every set.
                SetDataCursorInternal(value);
                ExecPropertyChanged(this, this, 0u, "");
            }
        }
        /// <summary>
        /// Padding for control's edges in PXs. Outer edge or rim of the chart, which encloses ViewXY margins. Will be used when Margins are auto-adjusted.
        /// </summary>
        [Category("Chart")]
        [Description("Padding for control's edges in PXs. Outer edge or rim of the chart, which encloses ViewXY margins. Will be used when Margins are auto-adjusted.")]
        public Padding AutoPadding {
            // Returns the clamped value. This can be non-zero while the per-side padding fields
            // are zero.
            get { return m_Padding; }
            set {
                // The first comparison uses the raw value. The second, after clamping, catches
                // negatives that clamp back to the current value. For example, with stored Left 0
                // and Top 5, assigning Left -3 and Top 5 clamps Left to 0; the values then match,
                // and nothing is stored or reported.
                if (m_Padding != value) {

                    // Each side is clamped on its own, and only negatives change. A Right of 12
                    // stays 12, while a Bottom of -1 becomes 0.
                    if (value.Left < 0) { value.Left = 0; }
                    if (value.Right < 0) { value.Right = 0; }
                    if (value.Top < 0) { value.Top = 0; }
                    if (value.Bottom < 0) { value.Bottom = 0; }

                    if (m_Padding != value) {
                        m_Padding = value;
                        // The per-side padding fields take the AutoPadding values only for a
                        // XY chart (ActiveView.ViewXY) whose axis layout auto-adjusts margins. In every other case
                        // they are zero, while AutoPadding itself still keeps the clamped value.
                        if (m_Chart.m_chartType == ActiveView.ViewXY && m_Chart.m_viewXY.m_axisLayout.m_bAutoAdjustMargins) {
                            // Copies the four clamped sides into the per-side fields.
                            m_iPaddingLeft = m_Padding.Left;
                            m_iPaddingRight = m_Padding.Right;
                            m_iPaddingTop = m_Padding.Top;
                            m_iPaddingBottom = m_Padding.Bottom;
                        }
                        else {
                            m_iPaddingLeft = 0;
                            m_iPaddingRight = 0;
                            m_iPaddingTop = 0;
                            m_iPaddingBottom = 0;
                        }

                        // The per-side fields are written before ibigv, HandlePaddingChange and
                        // the 1024u change report run, in that order.
                        m_Chart.ibigv();
                        HandlePaddingChange();
                        ExecPropertyChanged(this, this, 1024u, "");
                    }
                }
            }
        }



        /// <summary>
        /// Zeroes the four bounds and sets the operation to Idle. StartPoint, EndPoint, the axes
        /// and IsActive are left as they were, unlike MouseTrackingState.Clear.
        /// </summary>
        private void ResetTrackingState() {
            m_zoomingInfo.MinX = m_zoomingInfo.MinY = m_zoomingInfo.MaxX = m_zoomingInfo.MaxY = 0;
            m_zoomingInfo.Operation = ZoomState.Idle;
        }
        /// <summary>
        /// Mutable record of one mouse-tracked rectangle: pixel bounds, start and end points, the X
        /// and Y axes involved, the zoom operation and an active flag. All fields are public and
        /// changed in place.
        /// </summary>
        internal class MouseTrackingState {
            public int MinX;
            public int MinY;
            public int MaxX;
            public int MaxY;
            /// <summary>
            /// Start and end points of the tracked gesture. Clear sets their coordinates to 0f
            /// field by field.
            /// </summary>
            public PointFloat StartPoint;
            public PointFloat EndPoint;
            /// <summary>
            /// The axes the tracked rectangle refers to. Both are null after Clear.
            /// </summary>
            public AxisY YAxis;
            public AxisX XAxis;
            public ZoomState Operation;
            public bool IsActive;
            public MouseTrackingState() {
            }
            /// <summary>
            /// Sets the bounds to an inverted, empty range, so any min/max comparison against a
            /// real point replaces both ends. For example, after a reset the smaller of MinX and 40
            /// is 40, and the larger of MaxX and 40 is also 40.
            /// </summary>
            internal void ResetBounds() {
                MinX = MinY = int.MaxValue;
                MaxX = MaxY = int.MinValue;
            }
            /// <summary>
            /// Full reset: bounds to 0, points to the origin, both axes to null, operation to Idle
            /// and IsActive to false. ResetBounds, by contrast, touches only the four bounds.
            /// </summary>
            internal void Clear() {
                MinX = 0;
                MinY = 0;
                MaxX = 0;
                MaxY = 0;
                StartPoint.X = 0f;
                StartPoint.Y = 0f;
                EndPoint.X = 0f;
                EndPoint.Y = 0f;
                YAxis = null;
                XAxis = null;
                Operation = ZoomState.Idle;
                IsActive = false;
            }
        }
    }
}

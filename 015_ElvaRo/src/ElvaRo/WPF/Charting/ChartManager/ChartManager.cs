/*
 * Coordinates a set of LightningChart instances so that a series can be dragged from one chart's
 * XY view onto an axis of another chart. It can also run a background loop that forces a garbage
 * collection every three seconds. Charts join through AddChart and leave through RemoveChart.
 * During a drag, OnSeriesDragStart records the series and raises SeriesDragStarted,
 * OnSeriesDragCursor picks the cursor as the pointer moves, and OnSeriesDragMove moves the series
 * into the target view through SupportedSeriesType before OnSeriesDrop raises SeriesDragFinished.
 * The MemoryGarbageCollecting setter starts, cancels and restarts the BackgroundWorker, and its
 * DoWork loop runs until cancellation is pending or Dispose clears the field.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
namespace ElvaRo.WPF.Charting.ChartManager
{
    // Summary:
    //     Chart manager handles charts co-operation.
    [Description("Chart manager handles charts co-operation.")]
    public sealed class ChartManager : Component
    {
        /// <summary>
        /// Series recorded by OnSeriesDragStart when a drag begins; no method of this class resets
        /// it after the drop.
        /// </summary>
        [NonSerialized]
        internal ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY m_seriesUnderDragging;
        #region Fields

        /// <summary>
        /// True while a cancel of the busy GC worker is in flight and a restart has been requested.
        /// The RunWorkerCompleted handler reads it, starts the worker again and clears it. While it
        /// is true, a second enable call does not subscribe that handler again.
        /// </summary>
        private bool m_bStartNewBackgroundWorker;
        /// <summary>
        /// Backing value of MemoryGarbageCollecting; the setter writes it before it starts or
        /// cancels the worker.
        /// </summary>
        internal bool m_bCollectGarbage;
        /// <summary>
        /// Chart that owned m_seriesUnderDragging when the drag started, recorded together with it
        /// in OnSeriesDragStart.
        /// </summary>
        private LightningChart m_seriesUnderDraggingOwnerChart;

        #endregion

        #region Delegates

        // Summary:
        //     Series dragging has started on a chart.
        [NonSerialized]
        private SeriesDragStartedHandler m_seriesDragStarted;

        // Summary:
        //     Series dragging has finished on a chart.
        [NonSerialized]
        private SeriesDragFinishedHandler m_seriesDragFinished;

        // Summary:
        //     Delegate for SeriesDragStarted event.
        //
        // Parameters:
        //   chart:
        //     Sender, the chart instance that has started series drag event.
        //
        //   series:
        //     Series under dragging.
        [Description("Delegate for SeriesDragStarted event.")]
        public delegate void SeriesDragStartedHandler(LightningChart chart, ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY series);

        // Summary:
        //     Delegate for SeriesDragFinished event.
        //
        // Parameters:
        //   series:
        //     Series under drag and drop.
        //
        //   sourceChart:
        //     Source chart before drop.
        //
        //   targetChart:
        //     Target chart on drop.
        //
        //   targetYAxis:
        //     Target chart Y axis.
        [Description("Delegate for SeriesDragFinished event.")]
        public delegate void SeriesDragFinishedHandler(ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY series, LightningChart sourceChart, LightningChart targetChart, ElvaRo.WPF.Charting.Axes.AxisY targetYAxis);

        #endregion

        /// <summary>
        /// Disposed in Dispose when not null; neither constructor here assigns it.
        /// </summary>
        System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Worker that runs the forced-collection loop. It is created in
        /// InitializeComponent_backgroundWorkerGC and set to null by Dispose, which also ends the
        /// DoWork loop because the loop tests this field.
        /// </summary>
        System.ComponentModel.BackgroundWorker backgroundWorkerGC = null;

        private string m_strName = "";


        /// <summary>
        /// Only wires the GC worker, which stays idle until MemoryGarbageCollecting is set to true.
        /// </summary>
        public ChartManager() 
        {
            InitializeComponent();
        }
        /// <summary>
        /// Registers the manager in the given container first, so the container disposes it along
        /// with its other components. A null container throws at the Add call before the worker is
        /// created.
        /// </summary>
        public ChartManager(System.ComponentModel.IContainer container)
        {
            container.Add(this);

            InitializeComponent();
        }
        /// <summary>
        /// Both constructors call this, so backgroundWorkerGC is set from construction until
        /// Dispose clears it.
        /// </summary>
        void InitializeComponent()
        {
            this.InitializeComponent_backgroundWorkerGC();
        }

        #region Properties

        /// <summary>
        /// Turning this on starts the collection loop on the worker thread. Turning it off requests
        /// cancellation, which the loop notices only after its current three-second wait.
        /// </summary>
        [Category("ChartManager")]
        [Description("Use separate thread for forced garbage collection. \nIncreases data drawing smoothness, but causes some extra CPU overhead.\nRecommended to be used with multi-core processors.")]
        public bool MemoryGarbageCollecting
        {
            get
            {
                return m_bCollectGarbage;
            }
            set
            {
                m_bCollectGarbage = value;

                // When the worker is still busy, for example shortly after disabling while it sits
                // in its wait, RunWorkerAsync cannot be called. The worker is therefore cancelled
                // and restarted from RunWorkerCompleted instead.
                if (m_bCollectGarbage)
                {
                    // If background worker is participating memory cleaning right now, it needs to be cancelled (and then restarted when the cancellation is done).
                    if ((this.backgroundWorkerGC.IsBusy) && !m_bStartNewBackgroundWorker)
                    {
                        this.backgroundWorkerGC.CancelAsync();
                        m_bStartNewBackgroundWorker = true;

                        backgroundWorkerGC.RunWorkerCompleted += backgroundWorkerGC_RunWorkerCompleted;
                    }
                    else
                    {
                        // Reached when the worker is idle, or when it is busy and a restart is
                        // already pending. In the second case RunWorkerAsync throws
                        // InvalidOperationException, the empty catch drops it, and the pending
                        // restart starts the loop later.
                        try
                        {
                            this.backgroundWorkerGC.RunWorkerAsync();
                        }
                        catch
                        {
                        }
                    }
                }
                else if (!this.backgroundWorkerGC.CancellationPending)
                {
                    // CancelAsync is called only when no cancellation is already pending; the loop
                    // exits at its next check.
                    this.backgroundWorkerGC.CancelAsync();
                }
            }
        }

        /// <summary>
        /// Subscribed only while a restart is pending. It detaches itself first so each
        /// cancel-and-restart cycle runs once, then starts a new run if the flag is still set and
        /// Dispose has not cleared the worker.
        /// </summary>
        void backgroundWorkerGC_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Can unsubscribe.
            ((BackgroundWorker)sender).RunWorkerCompleted -= backgroundWorkerGC_RunWorkerCompleted;

            if(m_bStartNewBackgroundWorker && backgroundWorkerGC != null)
            {
                // RunWorkerAsync resets CancellationPending, so the new run loops again until the
                // next cancel.
                backgroundWorkerGC.RunWorkerAsync();
                m_bStartNewBackgroundWorker = false;
            }
        }

        [Description("Name of the component.")]
        public string Name
        {
            get
            {
                return m_strName;
            }
            set
            {
                m_strName = value;
            }
        }

        /// <summary>
        /// Returns the live list, so adding to it directly bypasses the duplicate check in
        /// AddChart. Every drag method iterates this list, including the chart that started the
        /// drag.
        /// </summary>
        [Category("ChartManager")]
        [Description("List of charts to be coordinated.\nDon't add items with form designer.\nInstead, use ChartManager property for each chart to assign the manager.")]
        public List<LightningChart> Charts
        {
            get
            {
                return m_listCharts;
            }
        }
        /// <summary>
        /// Charts in registration order. The order decides which chart wins when several accept a
        /// drag, since both OnSeriesDragMove and OnSeriesDragCursor stop at the first match.
        /// </summary>
        internal List<LightningChart> m_listCharts = new List<LightningChart>();
        #endregion

        #region Events

        //
        // Summary:
        //     Series dragging has started on a chart.
        [Description("Series dragging has started on a chart.")]
        public event SeriesDragStartedHandler SeriesDragStarted
        {
            // Adds the handler without a lock. It combines the handler with a snapshot of the
            // delegate and publishes the result with CompareExchange, retrying if another thread
            // changed the field in between, so no subscription is lost.
            add
            {
                SeriesDragStartedHandler val = this.m_seriesDragStarted;
                SeriesDragStartedHandler val2;
                do
                {
                    val2 = val;
                    SeriesDragStartedHandler value2 = (SeriesDragStartedHandler)Delegate.Combine(val2, value);
                    val = Interlocked.CompareExchange(ref this.m_seriesDragStarted, value2, val2);
                }
                while (!ReferenceEquals(val, val2));
            }
            // Same retry loop as add, using Delegate.Remove; removing a handler that is not
            // subscribed leaves the delegate unchanged.
            remove
            {
                SeriesDragStartedHandler val = this.m_seriesDragStarted;
                SeriesDragStartedHandler val2;
                do
                {
                    val2 = val;
                    SeriesDragStartedHandler value2 = (SeriesDragStartedHandler)Delegate.Remove(val2, value);
                    val = Interlocked.CompareExchange(ref this.m_seriesDragStarted, value2, val2);
                }
                while (!ReferenceEquals(val, val2));
            }
        }
        //
        // Summary:
        //     Series dragging has finished on a chart.
        [Description("Series dragging has finished on a chart.")]
        public event SeriesDragFinishedHandler SeriesDragFinished
        {
            // Lock-free subscription built the same way as SeriesDragStarted, used for drop
            // notifications.
            add
            {
                SeriesDragFinishedHandler val = this.m_seriesDragFinished;
                SeriesDragFinishedHandler val2;
                do
                {
                    val2 = val;
                    SeriesDragFinishedHandler value2 = (SeriesDragFinishedHandler)Delegate.Combine(val2, value);
                    val = Interlocked.CompareExchange(ref this.m_seriesDragFinished, value2, val2);
                }
                while (!ReferenceEquals(val, val2));
            }
            remove
            {
                SeriesDragFinishedHandler val = this.m_seriesDragFinished;
                SeriesDragFinishedHandler val2;
                do
                {
                    val2 = val;
                    SeriesDragFinishedHandler value2 = (SeriesDragFinishedHandler)Delegate.Remove(val2, value);
                    val = Interlocked.CompareExchange(ref this.m_seriesDragFinished, value2, val2);
                }
                while (!ReferenceEquals(val, val2));
            }
        }
        #endregion

        #region Framework Functionalities

        #region Coupling of charts - Add / Remove Charts
        /// <summary>
        /// A chart already present is ignored, so each chart appears at most once through this
        /// path.
        /// </summary>
        internal void AddChart(LightningChart _chart)
        {
            if (!m_listCharts.Contains(_chart))
            {
                m_listCharts.Add(_chart);
            }
        }
        /// <summary>
        /// Removes the chart if it is present; removing an absent chart does nothing.
        /// </summary>
        internal void RemoveChart(LightningChart _chart)
        {
            // Remove
            if (m_listCharts.Contains(_chart))
            {
                m_listCharts.Remove(_chart);
            }
        }
        #endregion

        #region Series Drag n Drop

        #region On Series Mouse Enter
        /// <summary>
        /// Records the dragged series and its owner chart, then raises SeriesDragStarted with the
        /// same chart and series. A null chart or series records nothing and raises nothing, and
        /// the view argument is not used.
        /// </summary>
        internal void OnSeriesDragStart(LightningChart _chart, ElvaRo.WPF.Charting.Views.ViewBase _view, ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY _seriesUnderMouse)
        {
            if (_chart != null && _seriesUnderMouse != null)
            {
                m_seriesUnderDragging = _seriesUnderMouse;
                m_seriesUnderDraggingOwnerChart = _chart;
                
                // The handler is read from the field at call time; with no subscribers nothing is
                // raised.
                if (m_seriesDragStarted != null)
                    m_seriesDragStarted(_chart, _seriesUnderMouse);
            }
        }
        #endregion

        #region On Chart Mouse Move - During Drag & Drop
        /// <summary>
        /// Called as the pointer moves during a drag. It looks for the first registered chart,
        /// other than the source, with an XY axis under the pointer that allows series drag-drop,
        /// moves the series there and returns. A chart's Y axes are tested before its X axes, and
        /// charts are tested in list order. If nothing accepts, the series stays where it is.
        /// </summary>
        internal void OnSeriesDragMove(LightningChart _chart, ElvaRo.WPF.Charting.Views.ViewBase _view, ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY _seriesUnderMouse, PointFloatXY _pointOnSeries)
        {
            if (_chart == null || _seriesUnderMouse == null)
                return;

            // Converts to value scale XY point.   
            PointFloatXY mousePoint3D = _chart.PositionToScreen(_pointOnSeries);

            foreach (LightningChart otherChart in m_listCharts)
            {
                // Maps the shared screen point into this chart's own coordinates and rounds it to
                // integers, so the axis hit tests below work in otherChart's pixel space.
                PointIntXY mousePoint2 = ElvaRo.Common.InternalExtensions.InternalExtensions.ToPointInt(otherChart.PositionFromScreen(mousePoint3D));
                // Only XY source views take part; for any other view type the loop does nothing
                // for this chart.
                if (_view is ElvaRo.WPF.Charting.Views.ViewXY.ViewXY)
                {
                    ElvaRo.WPF.Charting.Views.ViewXY.ViewXY v = (ElvaRo.WPF.Charting.Views.ViewXY.ViewXY)_view;
                    ElvaRo.WPF.Charting.Views.ViewXY.ViewXY vOther = otherChart.ViewXY;

                    #region Y - Axis
                    // The axis count is taken once and a null axis list counts as zero, so a view
                    // without Y axes skips this block.
                    for (int i = 0, l = vOther.m_listYAxes != null ? vOther.m_listYAxes.Count : 0; i < l; i++)
                    {
                        ElvaRo.WPF.Charting.Axes.AxisY axis = vOther.m_listYAxes[i];
                        if (axis.m_bAllowSeriesDragDrop)
                        {
                            if (axis.IsCoordOverAxis(mousePoint2.X, mousePoint2.Y) ||
                                axis.IsPositionOverActiveArea(mousePoint2.X, mousePoint2.Y))
                            {
                                // The reference check runs first and excludes the source chart.
                                // Because of short-circuiting, SupportedSeriesType, which moves
                                // the series between the views' lists as a side effect, is reached
                                // only for another chart. A false result lets the search go on to
                                // the next axis.
                                if (otherChart != _chart && SupportedSeriesType(_seriesUnderMouse, v, vOther, AxisBinding.YAxis))
                                {
                                    // Free graphics
                                    _seriesUnderMouse.FreeDrawData(false);

                                    // Initialize coordinates.
                                    _seriesUnderMouse.SetNewParent(vOther);

                                    // The series binds to the Y axis it was dropped on, by that
                                    // axis's index in the target view.
                                    _seriesUnderMouse.AssignYAxisIndex = i;

                                    // Set AssignXAxisIndex
                                    int iSourceXAxisCount = v.m_listXAxes != null ? v.m_listXAxes.Count : 0;
                                    int iTargetXAxisCount = vOther.m_listXAxes != null ? vOther.m_listXAxes.Count : 0;
                                    // The X axis index is kept only when both views have the same
                                    // number of X axes; otherwise it falls back to the first axis.
                                    // Example: a series on X axis 1 dragged between two views with
                                    // 2 X axes each stays on 1, but moved into a view with 3 X
                                    // axes it goes to 0.
                                    if (iSourceXAxisCount == iTargetXAxisCount)
                                        _seriesUnderMouse.AssignXAxisIndex = _seriesUnderMouse.m_iAssignXAxisIndex;
                                    else
                                        _seriesUnderMouse.AssignXAxisIndex = 0;



                                    // Update charts.
                                    ((IChartNodeInt)_chart).OnPropertyChanged(this, this, 0x10, "");
                                    // The source chart is notified first, then SeriesDragFinished
                                    // is raised, and only after that is the target chart notified.
                                    OnSeriesDrop(_chart, _chart.m_viewXY, _seriesUnderMouse);

                                    ((IChartNodeInt)otherChart).OnPropertyChanged(this, this, 0x10, "");                                    
                                    // Returning after the first accepting axis means a series is
                                    // moved at most once per call.
                                    return;
                                }
                            }
                        }

                    }
                    #endregion  - Y Axis

                    #region X - Axis
                    // The X pass mirrors the Y pass and runs unless a Y axis of this chart already
                    // took the series.
                    for (int i = 0, l = vOther.m_listXAxes != null ? vOther.m_listXAxes.Count : 0; i < l; i++)
                    {
                        ElvaRo.WPF.Charting.Axes.AxisX axis = vOther.m_listXAxes[i];
                        if (axis.m_bAllowSeriesDragDrop)
                        {
                            if (axis.IsCoordOverAxis(mousePoint2.X, mousePoint2.Y) ||
                                axis.IsPositionOverActiveArea(mousePoint2.X, mousePoint2.Y))
                            {
                                if (otherChart != _chart && SupportedSeriesType(_seriesUnderMouse, v, vOther, AxisBinding.XAxis))
                                {
                                    // Free graphics.
                                    _seriesUnderMouse.FreeDrawData(false);

                                    // Initialize coordinates.
                                    _seriesUnderMouse.SetNewParent(vOther);

                                    // Binds to the X axis index under the pointer; the Y axis
                                    // index follows the same equal-count rule as the Y pass.
                                    _seriesUnderMouse.AssignXAxisIndex = i;

                                    // Set AssignYAxisIndex
                                    int iSourceYAxisCount = v.m_listYAxes != null ? v.m_listYAxes.Count : 0;
                                    int iTargetYAxisCount = vOther.m_listYAxes != null ? vOther.m_listYAxes.Count : 0;
                                    if (iSourceYAxisCount == iTargetYAxisCount)
                                        _seriesUnderMouse.AssignYAxisIndex = _seriesUnderMouse.m_iAssignYAxisIndex;
                                    else
                                        _seriesUnderMouse.AssignYAxisIndex = 0;


                                    // Update charts.
                                    ((IChartNodeInt)_chart).OnPropertyChanged(this, this, 0x10, "");
                                    OnSeriesDrop(_chart, _chart.m_viewXY, _seriesUnderMouse);

                                    ((IChartNodeInt)otherChart).OnPropertyChanged(this, this, 0x10, "");
                                    return;
                                }
                            }
                        }
                    }
                    #endregion
                }

            }
        }
        #endregion

        /// <summary>
        /// Checks the type and also performs the transfer. For a handled type it adds the series to
        /// the target view's matching list, removes it from the source view's list, and returns
        /// true. It returns false for any other type, when the target list already holds the
        /// series, or when a null-checked target list is null. Type tests run in order, and the
        /// first matching type decides even when its branch then returns false.
        /// </summary>
        private static bool SupportedSeriesType(ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY _s, ElvaRo.WPF.Charting.Views.ViewXY.ViewXY viewSource, ElvaRo.WPF.Charting.Views.ViewXY.ViewXY viewTarget, AxisBinding enumYAxisBinding)
        {

            if (_s is ElvaRo.WPF.Charting.SeriesXY.FreeformPointLineSeries)
            {
                ElvaRo.WPF.Charting.SeriesXY.FreeformPointLineSeries sFPLS = _s as ElvaRo.WPF.Charting.SeriesXY.FreeformPointLineSeries;
                if (viewTarget.m_listFreeformPointLineSeries != null && !viewTarget.m_listFreeformPointLineSeries.Contains(sFPLS))
                {
                    // Add to target list
                    viewTarget.m_listFreeformPointLineSeries.Add(sFPLS);
                    // The series is added to the target before it is removed from the source, so
                    // it is always in at least one of the two lists.
                    viewSource.m_listFreeformPointLineSeries.Remove(sFPLS);

                    return true;
                }
            }
            else if (_s is ElvaRo.WPF.Charting.SeriesXY.PointLineSeries)
            {
                ElvaRo.WPF.Charting.SeriesXY.PointLineSeries sPLS = _s as ElvaRo.WPF.Charting.SeriesXY.PointLineSeries;
                if (!viewTarget.m_listPointLineSeries.Contains(sPLS))
                {
                    // Add to target list
                    viewTarget.m_listPointLineSeries.Add(sPLS);
                    viewSource.m_listPointLineSeries.Remove(sPLS);

                    return true;
                }
            }
            else if (_s is ElvaRo.WPF.Charting.SeriesXY.SampleDataSeries)
            {
                ElvaRo.WPF.Charting.SeriesXY.SampleDataSeries sSDS = _s as ElvaRo.WPF.Charting.SeriesXY.SampleDataSeries;
                if (viewTarget.m_listSampleDataSeries != null && !viewTarget.m_listSampleDataSeries.Contains(sSDS))
                {
                    // Add to target list
                    viewTarget.m_listSampleDataSeries.Add(sSDS);
                    viewSource.m_listSampleDataSeries.Remove(sSDS);

                    return true;
                }
            }
            else if (_s is ElvaRo.WPF.Charting.SeriesXY.ConstantLine)
            {
                ElvaRo.WPF.Charting.SeriesXY.ConstantLine sCL = _s as ElvaRo.WPF.Charting.SeriesXY.ConstantLine;
                if (!viewTarget.m_listConstantLineSeries.Contains(sCL))
                {
                    // Add to target list
                    viewTarget.m_listConstantLineSeries.Add(sCL);
                    viewSource.m_listConstantLineSeries.Remove(sCL);

                    return true;
                }
            }
            else if (_s is ElvaRo.WPF.Charting.SeriesXY.BarSeries)
            {
                ElvaRo.WPF.Charting.SeriesXY.BarSeries sBS = _s as ElvaRo.WPF.Charting.SeriesXY.BarSeries;
                if (viewTarget.m_listBarSeries != null && !viewTarget.m_listBarSeries.Contains(sBS))
                {
                    // Add to target list
                    viewTarget.m_listBarSeries.Add(sBS);
                    viewSource.m_listBarSeries.Remove(sBS);

                    return true;
                }
            }
            else if (_s is ElvaRo.WPF.Charting.SeriesXY.Band)
            {
                ElvaRo.WPF.Charting.SeriesXY.Band sBand = _s as ElvaRo.WPF.Charting.SeriesXY.Band;
                // A band moves only when its binding matches the kind of axis under the pointer: a
                // Y-bound band onto a Y axis, an X-bound band onto an X axis. Example: an X-bound
                // band over a Y axis returns false here, so OnSeriesDragMove keeps searching and
                // may accept it on an X axis of the same chart.
                if (enumYAxisBinding == AxisBinding.YAxis)
                {
                    if (sBand.m_enumBinding == AxisBinding.YAxis)
                    {
                        bool bAlreadyContains = viewTarget.m_listBands != null ? viewTarget.m_listBands.Contains(sBand) : false;
                        // Bands require both the target and the source band lists to be non-null,
                        // while most other types test only the target list.
                        if (viewTarget.m_listBands != null && viewSource.m_listBands != null && !bAlreadyContains)
                        {

                            // Add to target list
                            viewTarget.m_listBands.Add(sBand);
                            viewSource.m_listBands.Remove(sBand);

                            return true;
                        }
                    }
                }
                else
                {
                    if (sBand.m_enumBinding == AxisBinding.XAxis)
                    {
                        bool bAlreadyContains = viewTarget.m_listBands != null ? viewTarget.m_listBands.Contains(sBand) : false;
                        if (viewTarget.m_listBands != null && viewSource.m_listBands != null && !bAlreadyContains)
                        {

                            // Add to target list
                            viewTarget.m_listBands.Add(sBand);
                            viewSource.m_listBands.Remove(sBand);

                            return true;
                        }
                    }
                }
                // Any band that was not moved returns false here.
                return false;
            }
            else if (_s is ElvaRo.WPF.Charting.SeriesXY.StockSeries)
            {
                ElvaRo.WPF.Charting.SeriesXY.StockSeries sDiS = _s as ElvaRo.WPF.Charting.SeriesXY.StockSeries;
                if (!viewTarget.m_listStockStickSeries.Contains(sDiS))
                {
                    // Add to target list
                    viewTarget.m_listStockStickSeries.Add(sDiS);
                    viewSource.m_listStockStickSeries.Remove(sDiS);

                    return true;
                }
            }
            else if (_s is ElvaRo.WPF.Charting.SeriesXY.AreaSeries)
            {
                ElvaRo.WPF.Charting.SeriesXY.AreaSeries sAS = (ElvaRo.WPF.Charting.SeriesXY.AreaSeries)_s;
                if (!viewTarget.m_listAreaSeries.Contains(sAS))
                {
                    // Add to target list
                    viewTarget.m_listAreaSeries.Add(sAS);
                    viewSource.m_listAreaSeries.Remove(sAS);

                    // After the move, rbnlg is called on the area series, as it is for high-low
                    // and polygon series below.
                    sAS.rbnlg();
                    return true;
                }
            }
            else if (_s is ElvaRo.WPF.Charting.SeriesXY.HighLowSeries)
            {
                ElvaRo.WPF.Charting.SeriesXY.HighLowSeries shHiLoS = (ElvaRo.WPF.Charting.SeriesXY.HighLowSeries)_s;
                if (!viewTarget.m_listHighLowSeries.Contains(shHiLoS))
                {
                    // Add to target list
                    viewTarget.m_listHighLowSeries.Add(shHiLoS);
                    viewSource.m_listHighLowSeries.Remove(shHiLoS);

                    shHiLoS.rbnlg();

                    return true;
                }
            }
            else if (_s is ElvaRo.WPF.Charting.SeriesXY.PolygonSeries)
            {
                ElvaRo.WPF.Charting.SeriesXY.PolygonSeries shHiLoS = (ElvaRo.WPF.Charting.SeriesXY.PolygonSeries)_s;
                if (viewTarget.m_listPolygonSeries != null && !viewTarget.m_listPolygonSeries.Contains(shHiLoS))
                {
                    // Add to target list
                    viewTarget.m_listPolygonSeries.Add(shHiLoS);
                    viewSource.m_listPolygonSeries.Remove(shHiLoS);

                    shHiLoS.rbnlg();

                    return true;
                }
            }
            else if (_s is ElvaRo.WPF.Charting.SeriesXY.IntensityGridSeries)
            {
                ElvaRo.WPF.Charting.SeriesXY.IntensityGridSeries shHiLoS = (ElvaRo.WPF.Charting.SeriesXY.IntensityGridSeries)_s;
                if (viewTarget.m_listIntensityGridSeries != null && !viewTarget.m_listIntensityGridSeries.Contains(shHiLoS))
                {
                    // Add to target list
                    viewTarget.m_listIntensityGridSeries.Add(shHiLoS);
                    viewSource.m_listIntensityGridSeries.Remove(shHiLoS);

                    // Intensity grid and mesh series free their legend box icon data after the
                    // move instead.
                    shHiLoS.FreeLegendBoxIconData();

                    return true;
                }
            }
            else if (_s is ElvaRo.WPF.Charting.SeriesXY.IntensityMeshSeries)
            {
                ElvaRo.WPF.Charting.SeriesXY.IntensityMeshSeries shHiLoS = (ElvaRo.WPF.Charting.SeriesXY.IntensityMeshSeries)_s;
                if (!viewTarget.m_listIntensityMeshSeries.Contains(shHiLoS))
                {
                    // Add to target list
                    viewTarget.m_listIntensityMeshSeries.Add(shHiLoS);
                    viewSource.m_listIntensityMeshSeries.Remove(shHiLoS);

                    shHiLoS.FreeLegendBoxIconData();

                    return true;
                }
            }
            // Series types not listed above fall through to false, so they are not moved to
            // another chart.
            return false;
        }
        #region On Mouse Button Up - Drop

        /// <summary>
        /// Raises SeriesDragFinished with the source chart passed in, and with the target chart and
        /// Y axis read from the series itself. In OnSeriesDragMove it runs after SetNewParent and
        /// the axis index assignment, so these values are read after the series was moved. The view
        /// argument is not used, and nothing is raised without a subscriber.
        /// </summary>
        internal void OnSeriesDrop(LightningChart _chart, ElvaRo.WPF.Charting.Views.ViewBase _view, ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY _seriesUnderMouse)
        {
            if (m_seriesDragFinished != null)
                m_seriesDragFinished(_seriesUnderMouse, _chart, _seriesUnderMouse.m_Chart, _seriesUnderMouse.m_axisY);
        }
        #endregion

        #region On Mouse Move - Change Cursor
        /// <summary>
        /// Sets the source chart's cursor while a drag is in progress. It shows DragDrop over an
        /// axis that accepts drops, No where a drop is refused, and type-specific cursors over the
        /// source chart itself. Unlike OnSeriesDragMove, it does not skip the source chart in the
        /// axis search.
        /// </summary>
        internal void OnSeriesDragCursor(LightningChart _chart, ElvaRo.WPF.Charting.Views.ViewBase _view, ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY _seriesUnderMouse, PointInt _point)
        {
            // bDateTimeChart becomes true when the pointer is over any registered chart, and
            // overChart holds the last such chart in list order. The other two flags record which
            // axis pass set the cursor, so the chart loop can stop.
            bool bYAxisHandled = false, bDateTimeChart = false, bOverXAxis = false;
            LightningChart overChart = null;

            if (_chart == null || _seriesUnderMouse == null)
                return;

            foreach (LightningChart otherChart in m_listCharts)
            {
                // Convert chart screen X,Y point to Scale absolute
                PointFloatXY mousePoint3D = _chart.PositionToScreen(new PointFloatXY(_point.X, _point.Y));    // Convert to somewhat "value scale" XY point.   

                // Convert relative to the world of "otherChart" rather than current chart where the drag&drop is initiated.
                PointIntXY pointOther = ElvaRo.Common.InternalExtensions.InternalExtensions.ToPointInt(otherChart.PositionFromScreen(mousePoint3D));
                // Hit test against the whole chart, independent of axes; its result feeds the
                // default cursor choice after the loop.
                if (otherChart.IsPositionOver(pointOther.X, pointOther.Y))
                {
                    bDateTimeChart = true;
                    overChart = otherChart;
                }

                // The _view argument is overwritten for each chart. Only charts whose active view
                // is XY get axis checks; for the others _view becomes null and the type test below
                // fails.
                _view = otherChart.m_chartType == ActiveView.ViewXY ? otherChart.m_viewXY : null;
                if (_view is ElvaRo.WPF.Charting.Views.ViewXY.ViewXY)
                {
                    ElvaRo.WPF.Charting.Views.ViewXY.ViewXY vOther = (ElvaRo.WPF.Charting.Views.ViewXY.ViewXY)_view;

                    #region Y-Axis
                    if (vOther.m_listYAxes != null)
                    {
                        foreach (ElvaRo.WPF.Charting.Axes.AxisY axis in vOther.m_listYAxes)
                        {
                            if (axis.m_bAllowSeriesDragDrop)
                            {
                                if (axis.IsCoordOverAxis(pointOther.X, pointOther.Y) ||
                                    axis.IsPositionOverActiveArea(pointOther.X, pointOther.Y))
                                {
                                    // Over a Y axis an X-bound band is refused with No; any other
                                    // series, including a Y-bound band, shows DragDrop.
                                    if (_seriesUnderMouse is ElvaRo.WPF.Charting.SeriesXY.Band)
                                    {
                                        if ((_seriesUnderMouse as ElvaRo.WPF.Charting.SeriesXY.Band).m_enumBinding == AxisBinding.XAxis)
                                            _chart.SetCursor(MouseCursors.No);
                                        else
                                            _chart.SetCursor(MouseCursors.DragDrop);
                                    }
                                    else
                                        _chart.SetCursor(MouseCursors.DragDrop);
                                    // The break leaves only the axis loop; the check that follows
                                    // also leaves the chart loop, so later charts cannot override
                                    // the cursor.
                                    bYAxisHandled = true;
                                    break;
                                }
                            }
                        }
                    }
                    if (bYAxisHandled)
                        break;
                    #endregion

                    #region X-Axis
                    if (vOther.m_listXAxes != null)
                    {
                        foreach (ElvaRo.WPF.Charting.Axes.AxisX axis in vOther.m_listXAxes)
                        {
                            if (axis.m_bAllowSeriesDragDrop)
                            {
                                if (axis.IsCoordOverAxis(pointOther.X, pointOther.Y) ||
                                    axis.IsPositionOverActiveArea(pointOther.X, pointOther.Y))
                                {
                                    // Over an X axis the band rule flips: an X-bound band shows
                                    // Hand and a Y-bound band shows No.
                                    if (_seriesUnderMouse is ElvaRo.WPF.Charting.SeriesXY.Band)
                                    {
                                        if ((_seriesUnderMouse as ElvaRo.WPF.Charting.SeriesXY.Band).m_enumBinding == AxisBinding.XAxis)
                                            _chart.SetCursor(MouseCursors.Hand);
                                        else
                                            _chart.SetCursor(MouseCursors.No);
                                    }
                                    else
                                        _chart.SetCursor(MouseCursors.DragDrop);
                                    bOverXAxis = true;
                                    break;
                                }
                            }
                        }
                    }
                    if (bOverXAxis)
                        break;
                    #endregion
                }
            }
            
            // Default cursors.
            if (!bYAxisHandled && !bOverXAxis)
            {
                // Reached only when no axis set a cursor. Over another chart every series gets No.
                // If the pointer is over no chart at all, neither branch runs and the cursor stays
                // as it was.
                if (bDateTimeChart && overChart != _chart)
                {
                    if (_seriesUnderMouse is ElvaRo.WPF.Charting.SeriesXY.ConstantLine)
                    {
                        _chart.SetCursor(MouseCursors.No);
                        return;
                    }
                    else
                        _chart.SetCursor(MouseCursors.No);
                }
                else if (bDateTimeChart && overChart == _chart)
                {
                    // Over the source chart a constant line shows ScrollNS, a band picks its own
                    // cursor through SetProperCursor, and any other series gets No.
                    if (_seriesUnderMouse is ElvaRo.WPF.Charting.SeriesXY.ConstantLine)
                    {
                        _chart.SetCursor(MouseCursors.ScrollNS);
                        return;
                    }
                    else if (_seriesUnderMouse is ElvaRo.WPF.Charting.SeriesXY.Band)
                    {
                        (_seriesUnderMouse as ElvaRo.WPF.Charting.SeriesXY.Band).SetProperCursor();
                        return;
                    }
                    else
                        _chart.SetCursor(MouseCursors.No);
                }
            }
        }

        #endregion

        #endregion

        #region ForceGarbageCollecting

        /// <summary>
        /// Creates the worker with cancellation enabled, which CancelAsync requires, and attaches
        /// the loop. It does not start the worker; only the MemoryGarbageCollecting setter and the
        /// completion handler do that.
        /// </summary>
        private void InitializeComponent_backgroundWorkerGC()
        {
            this.backgroundWorkerGC = new System.ComponentModel.BackgroundWorker();
            this.backgroundWorkerGC.WorkerSupportsCancellation = true;
            this.backgroundWorkerGC.DoWork += new DoWorkEventHandler(backgroundWorkerGC_DoWork);
        }

        /// <summary>
        /// Runs on the worker thread until cancellation is requested or Dispose clears the field.
        /// Each pass forces a collection of all generations in Optimized mode, which lets the
        /// runtime skip it when not worthwhile, then waits three seconds. A cancel is therefore
        /// noticed within about three seconds.
        /// </summary>
        void backgroundWorkerGC_DoWork(object sender, DoWorkEventArgs e)
        {
            while (this.backgroundWorkerGC != null && !this.backgroundWorkerGC.CancellationPending)
            {
                System.GC.Collect(GC.MaxGeneration, GCCollectionMode.Optimized);

                // The event is never set, so Wait simply times out after 3000 ms; a new event is
                // created and disposed on each pass.
                using (System.Threading.ManualResetEventSlim wait = new System.Threading.ManualResetEventSlim(false))
                {
                    wait.Wait(3000);
                }
            }
        }
        #endregion

        #region ToString()
        public override string ToString()
        {
            return global::tawgm.rbqwg(54866);
        }
        #endregion

        #region Dispose
        /// <summary>
        /// Disposes the container, then stops the worker in four steps: cancel it, detach the loop,
        /// dispose it, and clear the field. The loop also checks the cleared field and exits at its
        /// next pass.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }

                if (backgroundWorkerGC != null)
                {
                    this.backgroundWorkerGC.CancelAsync();
                    backgroundWorkerGC.DoWork -= backgroundWorkerGC_DoWork;
                    this.backgroundWorkerGC.Dispose();
                    this.backgroundWorkerGC = null;
                }
            }

            base.Dispose(disposing);
        }
        #endregion

        #endregion
    }
}

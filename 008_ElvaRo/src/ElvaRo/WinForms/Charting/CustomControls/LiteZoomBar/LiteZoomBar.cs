/*
 * Shows a still bitmap of a LightningChart zoomed to its full data, with a frame control on top.
 * The frame marks the chart's current first X and Y axis ranges, and moving or zooming it sets
 * those ranges. RefChart attaches the chart and starts a capture: the chart's ranges, visibility,
 * margins and enabled state are saved, the chart is covered by a still image, switched to the
 * snapshot layout from the options and zoomed to fit, and on its next render ApplySnapshot takes
 * the bitmap, locates the plot area in it and restores the saved state. Frame changes set
 * applyPending and wake a background thread, which posts ApplyFrameToChart to the UI thread and
 * then pauses about 16 ms before it can post again. Each chart render and each resize of this
 * control moves the frame back to match the chart, while a chart resize triggers a new capture 50
 * ms after the last size change, and with more than one Y axis only the X range is followed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Views.ViewXY;

namespace ElvaRo.WinForms.Charting.CustomControls.LiteZoomBar
{
    public partial class LiteZoomBar : UserControl
    {
        #region Private Fields

        /// <summary>
        /// Chart the bar mirrors; null until RefChart and again after Dispose, and most methods
        /// return early while it is null.
        /// </summary>
        private LightningChart chart;
        /// <summary>
        /// First X axis range at capture time, that is after ZoomToFit; every conversion between
        /// data values and bitmap pixels is relative to this and snapshotYRange.
        /// </summary>
        private ValueRange snapshotXRange;
        private ValueRange snapshotYRange;
        /// <summary>
        /// Plot area inside the snapshot bitmap, in bitmap pixels, as found by ApplySnapshot.
        /// </summary>
        private FrameRect snapshotDataRect;
        /// <summary>
        /// Size of the current snapshot bitmap; zero until the first capture completes, and the
        /// mouse, layout and apply paths do nothing while either value is zero or less.
        /// </summary>
        private double imageWidth;
        private double imageHeight;
        /// <summary>
        /// True from the start of a capture until ApplySnapshot finishes; a refresh or capture
        /// requested meanwhile returns without saving state, so the fitted snapshot layout is never
        /// saved as the state to restore.
        /// </summary>
        private bool capturing;
        /// <summary>
        /// While set, OnAxisRangeChanged does not resync the frame; it brackets this control's own
        /// SetRange calls.
        /// </summary>
        private bool applyingRange;
        private bool savedCursorVisible;
        private bool savedChartEnabled;
        /// <summary>
        /// Chart state saved before a capture changes it; ApplySnapshot writes it back when
        /// restorePending is set.
        /// </summary>
        private double savedXMin;
        private double savedXMax;
        private double savedYMin;
        private double savedYMax;
        private bool restorePending;

        /// <summary>
        /// Pixels the frame must move in X or Y since the last queued apply before a drag queues
        /// another chart update.
        /// </summary>
        private const int toff = 3;
        /// <summary>
        /// Render settings saved on mouse down and restored on mouse up.
        /// </summary>
        private ChartUpdateTypes savedUpdateType;
        private int savedFrameRateLimit;

        private System.ComponentModel.IContainer components;
        private Panel panel;
        private PictureBox pictureBox;
        private LiteControlPanel controlPanel;
        private bool dragging;
        /// <summary>
        /// Cursor position at mouse down, in FrameParent client coordinates.
        /// </summary>
        private Point dragStartPoint;
        /// <summary>
        /// Frame bounds at mouse down; each move offsets these rather than the current bounds, so
        /// rounding does not build up over a drag.
        /// </summary>
        private RectangleF dragStartBounds;
        /// <summary>
        /// Smallest interior width that wheel zooming gives the frame, in picture box pixels.
        /// </summary>
        private const float MinFrameWidth = 6.0f;
        private const float MinFrameHeight = 6.0f;
        /// <summary>
        /// Factor per wheel notch: one notch forward divides the frame interior by 1.2 (120 px
        /// becomes 100 px), one notch back multiplies it (120 px becomes 144 px).
        /// </summary>
        private const double ZoomStep = 1.2;
        private bool savedAutoAdjustMargins;
        private bool savedLegendVisible;
        private bool savedTitleVisible;
        private bool savedXAxisVisible;
        private bool savedYAxisVisible;
        private Padding savedViewMargins;
        private Padding savedChartMargin;
        private System.Windows.Forms.Timer repaintTimer;
        /// <summary>
        /// Set on the UI thread by drag and wheel handlers and read and cleared by the worker
        /// thread, which then posts ApplyFrameToChart; mouse up also clears it.
        /// </summary>
        private bool applyPending = false;
        private bool redrawPending = false;
        /// <summary>
        /// Background worker started in the constructor and stopped in Dispose through
        /// workerCancellation and workerSignal.
        /// </summary>
        private Thread workerThread;
        private CancellationTokenSource workerCancellation;
        private AutoResetEvent workerSignal;
        private const int TargetFps = 60;
        private const int IdleSleepMs = 10;
        private int frameCounter = 0;
        /// <summary>
        /// Integer division gives 16 ms, used both as the worker's wait timeout and as its pause
        /// after posting an apply.
        /// </summary>
        private const int FrameIntervalMs = 1000 / 60;
        /// <summary>
        /// While set, SyncFrameToChart returns without moving the frame; ApplySnapshot clears it
        /// just before its own resync.
        /// </summary>
        private bool snapshotInProgress = false;
        /// <summary>
        /// Each chart size change restarts this timer, so only its tick 50 ms after the last change
        /// recaptures the snapshot.
        /// </summary>
        private System.Windows.Forms.Timer resizeTimer;
        private const int ResizeDelayMs = 50;
        private bool zoomedFullDomain = false;
        /// <summary>
        /// Still image laid over the chart while the chart is redrawn for the snapshot;
        /// ApplySnapshot removes it at the end.
        /// </summary>
        private IDisposable chartCover;
        /// <summary>
        /// Table or flow layout parent whose layout is suspended during a capture; ApplySnapshot or
        /// Dispose resumes it and clears this field, and while it is set no second parent is
        /// suspended.
        /// </summary>
        private Control suspendedParent;

        /// <summary>
        /// Sizes seen at the last full capture; they start at -1 so the first comparison never
        /// matches.
        /// </summary>
        private double lastPanelWidth = -1;
        private double lastPanelHeight = -1;
        private double lastChartWidth = -1;
        private double lastChartHeight = -1;
        /// <summary>
        /// Frame bounds when an apply was last queued during a drag; Empty means none yet, so the
        /// first move of each drag always queues.
        /// </summary>
        private Rectangle lastQueuedBounds = Rectangle.Empty;
        internal LiteZoomBarOptions options = new LiteZoomBarOptions();
        /// <summary>
        /// OnChartAfterRendering follows the chart only while this is true.
        /// </summary>
        private bool syncOnRender = true;
        /// <summary>
        /// Per-axis and per-legend visibility recorded by SaveAxesAndLegendsVisible, in collection
        /// order, so that ApplySnapshot can restore each item by index.
        /// </summary>
        private List<bool> savedXAxesVisible = new List<bool>();
        private List<bool> savedYAxesVisible = new List<bool>();
        private List<bool> savedLegendsVisible = new List<bool>();

        #endregion Private Fields

        #region Properties

        private Panel ContainerPanel
        {
            get { return this.panel; }
        }

        private PictureBox SnapshotBox
        {
            get { return this.pictureBox; }
        }

        private LiteControlPanel Frame
        {
            get { return this.controlPanel; }
        }

        /// <summary>
        /// Control whose client coordinates the frame bounds and mouse positions use; it falls back
        /// to the picture box when the frame has no parent.
        /// </summary>
        private Control FrameParent
        {
            get { return Frame.Parent ?? this.pictureBox; }
        }

        public LiteZoomBarOptions Options
        {
            get { return this.options; }
            // Assigning a different instance moves the Changed subscription to it, replaces null
            // with a default instance, and reapplies the border settings and a full refresh;
            // assigning the same instance does nothing.
            set
            {
                if (!ReferenceEquals(this.options, value))
                {
                    if (this.options != null)
                    {
                        this.options.Changed -= this.OnOptionsChanged;
                    }
                    this.options = value ?? new LiteZoomBarOptions();
                    this.options.Changed += this.OnOptionsChanged;
                    ApplyOptionsToFrame();
                    RefreshZoomBar();
                }
            }
        }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Builds the child controls, puts the frame on top of the picture box, starts the worker
        /// thread and wires size, mouse and option events; until RefChart is called the chart is
        /// null and nothing is captured.
        /// </summary>
        public LiteZoomBar()
        {
            this.InitializeComponent();
            this.controlPanel.Parent = this.pictureBox;
            this.controlPanel.BringToFront();

            this.workerCancellation = new CancellationTokenSource();
            this.workerSignal = new AutoResetEvent(false);
            // The thread is a background thread so it does not keep the process alive, and it only
            // posts work to the UI thread.
            this.workerThread = new Thread(this.WorkerLoop) { IsBackground = true, Name = "LiteZoomBar.ChartRenderThread", Priority = ThreadPriority.BelowNormal };
            this.workerThread.Start();

            this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);

            this.SizeChanged += this.OnLayoutSizeChanged;
            this.panel.SizeChanged += this.OnLayoutSizeChanged;
            this.pictureBox.SizeChanged += this.OnLayoutSizeChanged;

            // Wheel events are handled from both the frame and this control.
            this.controlPanel.MouseWheel += this.OnFrameMouseWheel;
            this.MouseWheel += this.OnFrameMouseWheel;
            this.controlPanel.MouseDown += this.OnFrameMouseDown;
            this.controlPanel.MouseMove += this.OnFrameMouseMove;
            this.controlPanel.MouseUp += this.OnFrameMouseUp;
            this.controlPanel.MouseLeave += this.OnFrameMouseLeave;
            this.controlPanel.MouseEnter += this.OnFrameMouseEnter;

            this.options.Changed += this.OnOptionsChanged;
        }

        #endregion Constructors

        #region Event Handling

        private void OnOptionsChanged(object sender, EventArgs e)
        {
            ApplyOptionsToFrame();
            RefreshZoomBar();
        }

        /// <summary>
        /// A resize changes how the zoom-mode picture box scales the bitmap, so the frame is
        /// recomputed from the chart's ranges; nothing happens before the first snapshot.
        /// </summary>
        private void OnLayoutSizeChanged(object sender, EventArgs e)
        {
            if (this.IsDisposed || !this.IsHandleCreated || imageWidth <= 0 || imageHeight <= 0)
            {
                return;
            }
            SyncFrameToChart();

            // With several Y axes the frame is stretched to the plot area's full height; only its
            // left edge and width come from the sync.
            if (IsXOnlyMode(this.chart))
            {
                RectangleF frame0 = GetPlotAreaRect();
                Rectangle blue0 = new Rectangle(
                    Frame.Left,
                    (int)Math.Round(frame0.Top),
                    Math.Max(1, Frame.Width),
                    Math.Max(1, (int)Math.Round(frame0.Height)));
                SetFrameBounds(blue0, false);
            }
            RepaintFrame();
        }

        /// <summary>
        /// Waits for SignalWorker or a 16 ms timeout; if an apply was requested it posts
        /// ApplyFrameToChart to the UI thread and then pauses 16 ms, so applies are posted at most
        /// about 60 times a second, and with nothing pending it sleeps 10 ms.
        /// </summary>
        private void WorkerLoop()
        {
            var token = this.workerCancellation.Token;
            var sw = new Stopwatch();
            int target = Math.Max(1, FrameIntervalMs);

            while (!token.IsCancellationRequested)
            {
                this.workerSignal.WaitOne(target > 0 ? target : 15);
                if (token.IsCancellationRequested)
                    break;

                bool needApply = false;
                bool any = false;

                if (applyPending)
                {
                    needApply = true;
                    // Cleared before posting, so a request made while the posted apply runs queues
                    // another one.
                    applyPending = false;
                }

                if (redrawPending)
                {
                    redrawPending = false;
                }

                any = needApply || redrawPending;

                if (any)
                {
                    if (!this.IsDisposed && this.IsHandleCreated)
                    {
                        try
                        {
                            // Axis ranges are set on the UI thread, so the apply is posted with
                            // BeginInvoke rather than run on this thread.
                            this.BeginInvoke(new MethodInvoker(() =>
                            {
                                if (needApply)
                                    ApplyFrameToChart();
                            }));
                        }
                        catch
                        {
                            // Control was disposed meanwhile, ignore.
                        }
                    }

                    // Polls cancellation every millisecond so the pause does not hold up Dispose,
                    // which waits only 500 ms for the thread.
                    if (target > 0)
                    {
                        sw.Restart();
                        while (sw.ElapsedMilliseconds < target)
                        {
                            if (token.IsCancellationRequested) break;
                            Thread.Sleep(1);
                        }
                    }
                }
                else
                {
                    Thread.Sleep(IdleSleepMs);
                }
            }
        }

        /// <summary>
        /// Wakes the worker at once instead of after its timeout; exceptions are swallowed, and
        /// after Dispose the null field makes it do nothing.
        /// </summary>
        private void SignalWorker()
        {
            try { workerSignal?.Set(); } catch { }
        }

        /// <summary>
        /// X-only mode is chosen when the chart has more than one Y axis; the frame then spans the
        /// plot height and only the X range is applied.
        /// </summary>
        private static bool IsXOnlyMode(LightningChart chart)
        {
            return HasMultipleYAxes(chart);
        }

        #endregion Event Handling

        #region Public Methods

        /// <param name="chart">Instance of LightningChart</param>
        public LiteZoomBar(ref LightningChart chart)
            : this()
        {
            // Same as the parameterless constructor followed by RefChart.
            this.RefChart(ref chart);
        }

        /// <param name="chart">New Instance of LightningChart</param>
        public void RefChart(ref LightningChart chart)
        {
            // Throws on null; otherwise it follows the chart's renders and size changes and forces
            // a first capture, which sets the image size once the chart has rendered.
            this.chart = chart ?? throw new ArgumentNullException(nameof(chart));

            this.chart.AfterRendering += this.OnChartAfterRendering;

            this.resizeTimer = new System.Windows.Forms.Timer { Interval = ResizeDelayMs };
            this.resizeTimer.Tick += this.OnResizeTimerTick;

            this.chart.SizeChanged += this.OnChartSizeChanged;

            // Forced so the size comparison in CaptureSnapshot cannot skip the first capture.
            this.CaptureSnapshot(true);
        }

        /// <summary>
        /// One-shot: the timer is stopped before it forces a new capture.
        /// </summary>
        private void OnResizeTimerTick(object sender, EventArgs e)
        {
            this.resizeTimer.Stop();
            this.CaptureSnapshot(true);
        }

        private void OnChartSizeChanged(object sender, EventArgs e)
        {
            // Stop followed by Start restarts the interval from zero.
            if (this.resizeTimer.Enabled)
            {
                this.resizeTimer.Stop();
            }
            this.resizeTimer.Start();
        }

        /// <summary>
        /// Päivittää zoomausalueen vastaamaan chartin nykyistä näkymää.
        /// </summary>
        public void RefreshZoomBar()
        {
            // Recaptures the snapshot whatever the sizes: it saves ranges, visibility, margins and
            // enabled state, applies the snapshot options, disables the chart, zooms to fit and
            // leaves capture and restore to OnRefreshRendered.
            if (chart == null)
            {
                return;
            }

            if (capturing)
            {
                return;
            }

            this.savedXMin = chart.ViewXY.XAxes[0].m_dMinimum;
            this.savedXMax = chart.ViewXY.XAxes[0].m_dMaximum;
            this.savedYMin = chart.ViewXY.YAxes[0].m_dMinimum;
            this.savedYMax = chart.ViewXY.YAxes[0].m_dMaximum;
            restorePending = true;
            this.savedCursorVisible = chart.ViewXY.DataCursor.Visible;
            this.savedChartEnabled = chart.Enabled;

            this.savedXAxisVisible = chart.ViewXY.XAxes[0].Visible;
            this.savedYAxisVisible = chart.ViewXY.YAxes[0].Visible;
            this.savedTitleVisible = chart.Title.Visible;
            this.savedLegendVisible = chart.ViewXY.LegendBoxes[0].Visible;
            this.savedViewMargins = chart.ViewXY.Margins;
            this.savedChartMargin = chart.Margin;
            this.savedAutoAdjustMargins = chart.ViewXY.AxisLayout.AutoAdjustMargins;
            SaveAxesAndLegendsVisible();

            capturing = true;

            try
            {
                if (chartCover != null)
                {
                    chartCover.Dispose();
                    chartCover = null;
                }

                // The chart is covered with a bitmap of its current look so the fitted snapshot
                // layout is not visible while the chart redraws.
                chartCover = ChartCover.Create(chart);

                if (suspendedParent == null)
                {
                    var p = chart.Parent;
                    // Only these two layout panel types are suspended.
                    if (p is TableLayoutPanel || p is FlowLayoutPanel)
                    {
                        try
                        {
                            p.SuspendLayout();
                            suspendedParent = p;
                        }
                        catch
                        {
                            // ignore
                        }
                    }
                }
            }
            catch
            {
                // ignore
            }

            // The handler removes itself after the first render, so each refresh captures once.
            chart.AfterRendering += this.OnRefreshRendered;
            chart.BeginUpdate();
            foreach (var xa in chart.ViewXY.XAxes)
            {
                xa.Visible = options.ShowXAxisInSnapshot;
            }
            foreach (var ya in chart.ViewXY.YAxes)
            {
                ya.Visible = options.ShowYAxisInSnapshot;
            }

            chart.Title.Visible = options.ShowTitleInSnapshot;

            foreach (var lb in chart.ViewXY.LegendBoxes)
            {
                lb.Visible = options.ShowLegendInSnapshot;
            }

            chart.ViewXY.AxisLayout.AutoAdjustMargins = options.AutoAdjustMarginsInSnapshot;
            chart.ViewXY.Margins = options.ViewMarginsInSnapshot;
            chart.Margin = options.ChartMarginInSnapshot;

            chart.ViewXY.DataCursor.Visible = false;
            chart.Enabled = false;

            // ZoomToFit makes the snapshot show all data; ApplySnapshot reads the resulting ranges
            // into snapshotXRange and snapshotYRange.
            chart.ViewXY.ZoomToFit();
            chart.EndUpdate();
        }

        /// <summary>
        /// After each chart render the frame is moved to the chart's current ranges, so zooming or
        /// panning on the chart itself shows in the bar.
        /// </summary>
        private void OnChartAfterRendering(object sender, AfterRenderingEventArgs e)
        {
            if (!syncOnRender || imageWidth <= 0 || imageHeight <= 0 || this.IsDisposed || !this.IsHandleCreated)
            {
                return;
            }
            SyncFrameToChart();
            RepaintFrame();
        }

        /// <summary>
        /// One-shot handler that unsubscribes before ApplySnapshot, which restores the state saved
        /// by RefreshZoomBar because restorePending was set there.
        /// </summary>
        private void OnRefreshRendered(object sender, AfterRenderingEventArgs e)
        {
            chart.AfterRendering -= this.OnRefreshRendered;
            ApplySnapshot();
        }

        #endregion Public Methods

        #region Protected Methods

        /// <summary>
        /// Detaches from the chart and options, frees the snapshot image, stops the worker (cancel,
        /// wake, wait up to 500 ms) and removes any cover and layout suspension; failures in a step
        /// are ignored so the later steps still run.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    if (chart != null)
                    {
                        if (chart.ViewXY != null)
                        {
                            chart.ViewXY.XAxes[0].RangeChanged -= this.OnAxisRangeChanged;
                            chart.ViewXY.YAxes[0].RangeChanged -= this.OnAxisRangeChanged;
                        }

                        chart.SizeChanged -= this.OnChartSizeChangedImmediate;
                        chart.SizeChanged -= this.OnChartSizeChanged;
                        chart.AfterRendering -= this.OnSnapshotRendered;
                        chart.AfterRendering -= this.OnRefreshRendered;
                        chart.AfterRendering -= this.OnChartAfterRendering;
                    }

                    chart = null;
                }
                catch
                {
                    //ignore
                }
                if (options != null)
                {
                    options.Changed -= this.OnOptionsChanged;
                }
                if (SnapshotBox != null)
                {
                    Image img = SnapshotBox.Image;
                    SnapshotBox.Image = null;
                    if (img != null)
                    {
                        img.Dispose();
                    }
                }

                if (components != null)
                    components.Dispose();

                // Cancel comes before Set so the woken worker sees the token and leaves its loop.
                if (workerCancellation != null)
                {
                    try
                    {
                        workerCancellation.Cancel();
                        SignalWorker();
                    }
                    catch
                    {
                        //ignore
                    }
                }
                if (this.workerThread != null)
                {
                    try
                    {
                        if (!this.workerThread.Join(500))
                        {
                            try { this.workerThread.Abort(); }
                            catch { }
                        }
                    }
                    catch
                    {
                        //ignore
                    }
                }
                try { this.workerSignal?.Dispose(); }
                catch { }
                try { this.workerCancellation?.Dispose(); }
                catch { }
                try { chartCover?.Dispose(); }
                catch { }
                chartCover = null;
                try
                {
                    if (suspendedParent != null)
                    {
                        suspendedParent.ResumeLayout(false);
                    }
                }
                catch
                {
                    //ignore
                }

                suspendedParent = null;
                this.workerThread = null;
                this.workerSignal = null;
                this.workerCancellation = null;
            }

            base.Dispose(disposing);
        }

        private void OnChartSizeChangedImmediate(object sender, EventArgs e)
        {
            CaptureSnapshot(false);
        }

        /// <summary>
        /// Ignored while this control sets ranges itself or while a drag is in progress, when the
        /// frame position is the source of the ranges.
        /// </summary>
        private void OnAxisRangeChanged(object sender, RangeChangedEventArgs e)
        {
            if (this.applyingRange || this.dragging)
            {
                return;
            }
            SyncFrameToChart();
        }

        /// <summary>
        /// Values less than half a pixel apart count as equal: 600 and 600.4 match, 600 and 600.5
        /// do not.
        /// </summary>
        private static bool NearlyEqual(double a, double b)
        {
            return Math.Abs(a - b) < 0.5;
        }

        /// <summary>
        /// Recaptures only when forced or when the panel's or chart's size changed by half a pixel
        /// or more, and otherwise just resyncs the frame; a capture saves the chart state, switches
        /// to the snapshot layout from the options, zooms to fit and leaves the rest to
        /// OnSnapshotRendered.
        /// </summary>
        private void CaptureSnapshot(bool force = false)
        {
            if (chart == null || ContainerPanel == null)
            {
                return;
            }

            snapshotInProgress = true;

            Rectangle chartBounds = chart.ClientRectangle;
            double x, y;
            {
                Size size = ContainerPanel.ClientSize;
                x = size.Width;
                size = ContainerPanel.ClientSize;
                y = size.Height;
            }

            savedCursorVisible = chart.ViewXY.DataCursor.Visible;
            savedChartEnabled = chart.Enabled;
            this.savedXMin = chart.ViewXY.XAxes[0].m_dMinimum;
            this.savedXMax = chart.ViewXY.XAxes[0].m_dMaximum;
            this.savedYMin = chart.ViewXY.YAxes[0].m_dMinimum;
            this.savedYMax = chart.ViewXY.YAxes[0].m_dMaximum;

            if (!force &&
                NearlyEqual(x, lastPanelWidth) &&
                NearlyEqual(y, lastPanelHeight) &&
                NearlyEqual(chartBounds.Width, lastChartWidth) &&
                NearlyEqual(chartBounds.Height, lastChartHeight))
            {
                SyncFrameToChart();
                return;
            }

            this.lastPanelWidth = x;
            this.lastPanelHeight = y;
            this.lastChartWidth = chartBounds.Width;
            this.lastChartHeight = chartBounds.Height;

            // A capture already under way will finish; starting another would save the fitted
            // layout as the state to restore.
            if (capturing)
            {
                return;
            }

            capturing = true;

            try
            {
                if (chartCover != null)
                {
                    chartCover.Dispose();
                    chartCover = null;
                }

                chartCover = ChartCover.Create(chart);

                if (suspendedParent == null)
                {
                    Control parent = chart.Parent;
                    if (parent is TableLayoutPanel || parent is FlowLayoutPanel)
                    {
                        try
                        {
                            parent.SuspendLayout();
                            suspendedParent = parent;
                        }
                        catch
                        {
                            // ignore
                        }
                    }
                }
            }
            catch
            {
                // ignore
            }

            // Saved after the cover is in place; the restore flag is set only when the render
            // arrives, in OnSnapshotRendered.
            savedXAxisVisible = chart.ViewXY.XAxes[0].Visible;
            savedYAxisVisible = chart.ViewXY.YAxes[0].Visible;
            savedTitleVisible = chart.Title.Visible;
            savedLegendVisible = chart.ViewXY.LegendBoxes[0].Visible;
            savedViewMargins = chart.ViewXY.Margins;
            savedChartMargin = chart.Margin;
            savedAutoAdjustMargins = chart.ViewXY.AxisLayout.AutoAdjustMargins;
            SaveAxesAndLegendsVisible();
            chart.AfterRendering += this.OnSnapshotRendered;
            chart.BeginUpdate();
            foreach (var axisX in chart.ViewXY.XAxes)
            {
                axisX.Visible = options.ShowXAxisInSnapshot;
            }
            foreach (var axisY in chart.ViewXY.YAxes)
            {
                axisY.Visible = options.ShowYAxisInSnapshot;
            }
            chart.Title.Visible = options.ShowTitleInSnapshot;
            foreach (var legbox in chart.ViewXY.LegendBoxes)
            {
                legbox.Visible = options.ShowLegendInSnapshot;
            }

            chart.ViewXY.AxisLayout.AutoAdjustMargins = options.AutoAdjustMarginsInSnapshot;
            chart.ViewXY.Margins = options.ViewMarginsInSnapshot;
            chart.Margin = options.ChartMarginInSnapshot;

            chart.ViewXY.DataCursor.Visible = false;
            chart.Enabled = false;

            chart.ViewXY.ZoomToFit();
            chart.EndUpdate();
        }

        // Records each X axis', Y axis' and legend box's visibility for ApplySnapshot.
        private void SaveAxesAndLegendsVisible()
        {
            // Each list is rebuilt on every call so its indexes match the current collections.
            savedXAxesVisible.Clear();
            foreach (var axisX in chart.ViewXY.XAxes)
            {
                savedXAxesVisible.Add(axisX.Visible);
            }
            savedYAxesVisible.Clear();
            foreach (var axisY in chart.ViewXY.YAxes)
            {
                savedYAxesVisible.Add(axisY.Visible);
            }
            savedLegendsVisible.Clear();
            for (int i = 0; i < chart.ViewXY.LegendBoxes.Count; i++)
            {
                savedLegendsVisible.Add(chart.ViewXY.LegendBoxes[i].Visible);
            }
        }

        /// <summary>
        /// One-shot handler for CaptureSnapshot: it unsubscribes itself, marks the saved state for
        /// restore and processes the fitted render.
        /// </summary>
        private void OnSnapshotRendered(object sender, AfterRenderingEventArgs e)
        {
            chart.AfterRendering -= this.OnSnapshotRendered;
            restorePending = true;
            ApplySnapshot();
        }

        /// <summary>
        /// Runs after the fitted render: it records the fitted ranges, takes the bitmap, finds the
        /// plot rectangle, restores saved state if pending, clears the capture flags, places the
        /// frame, and removes the cover and layout suspension.
        /// </summary>
        private void ApplySnapshot()
        {
            snapshotXRange = new ValueRange(chart.ViewXY.XAxes[0].m_dMinimum, chart.ViewXY.XAxes[0].m_dMaximum);
            snapshotYRange = new ValueRange(chart.ViewXY.YAxes[0].m_dMinimum, chart.ViewXY.YAxes[0].m_dMaximum);

            // The old image is disposed only after the new one is assigned, so the picture box
            // never shows a disposed image.
            Bitmap image = chart.CaptureToBitmap(null);
            Image oldImage = SnapshotBox.Image;
            SnapshotBox.Image = image;
            if (oldImage != null)
            {
                oldImage.Dispose();
            }
            imageWidth = image.Width;
            imageHeight = image.Height;

            // Locate the plot area inside the captured bitmap
            Rectangle marginsRect = chart.ViewXY.GetMarginsRect(true);
            double sx = chart.m_fDPIXCoeff;
            double sy = chart.m_fDPIYCoeff;
            // The margins rectangle is read either as bitmap pixels or as DPI-scaled pixels,
            // whichever size is closer to the bitmap; e.g. margins 500×200, coefficient 1.5,
            // bitmap 750×300 give an unscaled score of 350 and a scaled score of 0, so coordinates
            // are multiplied by 1.5.
            double bboxScore = Math.Abs(marginsRect.Width - imageWidth) + Math.Abs(marginsRect.Height - imageHeight);
            double internalScore = Math.Abs(marginsRect.Width * sx - imageWidth) + Math.Abs(marginsRect.Height * sy - imageHeight);
            double colA = internalScore < bboxScore ? sx : 1.0;
            double colB = internalScore < bboxScore ? sy : 1.0;
            snapshotDataRect = new FrameRect(marginsRect.Left * colA, marginsRect.Top * colB, marginsRect.Width * colA, marginsRect.Height * colB);

            // Restore original states
            if (restorePending)
            {
                // applyingRange keeps the range-changed handler from resyncing the frame during
                // the restore.
                applyingRange = true;
                chart.BeginUpdate();
                chart.Enabled = savedChartEnabled;
                chart.ViewXY.DataCursor.Visible = savedCursorVisible;
                // Only the first X and Y axes get saved ranges written back here.
                chart.ViewXY.XAxes[0].SetRange(savedXMin, savedXMax);
                chart.ViewXY.YAxes[0].SetRange(savedYMin, savedYMax);
                int xi = 0;
                foreach (var axisX in chart.ViewXY.XAxes)
                {
                    // Each axis gets its own saved visibility; the first axis's value covers any
                    // axis without a recorded value.
                    axisX.Visible = xi < savedXAxesVisible.Count ? savedXAxesVisible[xi] : savedXAxisVisible;
                    xi++;
                }
                int yi = 0;
                foreach (var axisY in chart.ViewXY.YAxes)
                {
                    axisY.Visible = yi < savedYAxesVisible.Count ? savedYAxesVisible[yi] : savedYAxisVisible;
                    yi++;
                }
                chart.Title.Visible = savedTitleVisible;
                int li = 0;
                foreach (var legend in chart.ViewXY.LegendBoxes)
                {
                    legend.Visible = li < savedLegendsVisible.Count ? savedLegendsVisible[li] : savedLegendVisible;
                    li++;
                }
                chart.ViewXY.Margins = savedViewMargins;
                chart.Margin = savedChartMargin;
                chart.ViewXY.AxisLayout.AutoAdjustMargins = savedAutoAdjustMargins;
                chart.EndUpdate();
                applyingRange = false;
                restorePending = false;
            }

            // Flags are cleared before the sync, because SyncFrameToChart does nothing while
            // snapshotInProgress is set.
            capturing = false;

            controlPanel.BringToFront();
            snapshotInProgress = false;
            SyncFrameToChart();

            if (IsXOnlyMode(chart))
            {
                RectangleF f = GetPlotAreaRect();
                Rectangle rt = new Rectangle((int)Math.Round((double)Frame.Left),
                                                  (int)Math.Round((double)f.Top),
                                                  Math.Max(1, Frame.Width),
                                                  Math.Max(1, (int)Math.Round((double)f.Height)));
                SetFrameBounds(rt, false);
            }

            RepaintFrame();

            try
            {
                // The field is cleared before Dispose runs, so a failure there leaves no reference
                // to the cover.
                IDisposable cover = chartCover;
                chartCover = null;
                if (cover != null)
                {
                    cover.Dispose();
                }
            }
            catch
            {
                // ignore
            }

            try
            {
                if (suspendedParent != null)
                {
                    suspendedParent.ResumeLayout(false);
                    suspendedParent = null;
                }
            }
            catch
            {
                // ignore
            }
        }

        #endregion Protected Methods

        #region Structs

        /// <summary>
        /// Double-precision rectangle in snapshot bitmap pixels, used for the plot area.
        /// </summary>
        private struct FrameRect
        {
            #region Public Fields

            public double X;
            public double Y;
            public double Width;
            public double Height;

            #endregion Public Fields

            #region Public Constructors

            public FrameRect(double x, double y, double width, double height)
            {
                X = x;
                Y = y;
                Width = width;
                Height = height;
            }

            #endregion Public Constructors
        }

        #endregion Structs
    }
}

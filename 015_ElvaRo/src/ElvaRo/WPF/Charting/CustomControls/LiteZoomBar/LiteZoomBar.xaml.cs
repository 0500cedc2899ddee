/*
 * Turns a chart into a minimap. It temporarily applies the snapshot options for axes, title,
 * legends and margins, zooms the chart to fit, captures a bitmap after the next render, then
 * restores the saved chart state and paints the bitmap as the canvas background. A bordered
 * selector rectangle over that image marks the part of the fitted range the chart now shows. Axis
 * range changes move the selector, and dragging or wheel-scrolling the selector sets the chart's
 * axis ranges. With more than one Y axis only X is driven, and nothing happens until RefChart
 * attaches a chart.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.Views.ViewXY;

namespace ElvaRo.WPF.Charting.CustomControls.LiteZoomBar
{
    /// <summary>
    /// Interaction logic for LiteZoomBar.xaml
    /// </summary>
    public partial class LiteZoomBar : UserControl, IDisposable
    {
        /// <summary>
        /// Target chart for the zoom bar.
        /// </summary>
        private LightningChart _chart = null;
        /// <summary>
        /// Current visual range of the chart (might include the axis ranges).
        /// </summary>
        private ValueRange _chartView_X;
        /// <summary>
        /// Current visual range of the chart (might include the axis ranges).
        /// </summary>
        private ValueRange _chartView_Y;
        /// <summary>
        /// Contains the screen snapshot related chart geometry info.
        /// </summary>
        private ChartGeometry _zoom_snapshot;
        /// <summary>
        /// Width of the snapshot image taken in the last screen snapshot operation.<br />
        /// Will be -1 if no image has been taken before.<br />
        /// </summary>
        private double _snapshotWidth = -1;
        /// <summary>
        /// Height of the snapshot image taken in the last screen snapshot operation.<br />
        /// Will be -1 if no image has been taken before.<br />
        /// </summary>
        private double _snapshotHeight = -1;
        /// <summary>
        /// Width of the zoom bar container in the last size refresh.<br />
        /// Will be -1 if no refresh has been done before.<br />
        /// </summary>
        private double _prevZoomBarWidth = -1;
        /// <summary>
        /// Height of the zoom bar container in the last size refresh.<br />
        /// Will be -1 if no refresh has been done before.<br />
        /// </summary>
        private double _prevZoomBarHeight = -1;
        /// <summary>
        /// Width of the chart in the last size refresh.<br />
        /// Will be -1 if no refresh has been done before.<br />
        /// </summary>
        private double _prevChartRectWidth = -1;
        /// <summary>
        /// Height of the chart in the last size refresh.<br />
        /// Will be -1 if no refresh has been done before.<br />
        /// </summary>
        private double _prevChartRectHeight = -1;
        /// <summary>
        /// Makes sure that the screen snapshot etc. operations are only done once multiple procedures are called.<br />
        /// </summary>
        private bool _makingSnapShot = false;
        /// <summary>
        /// Suppresses the axis range change handling while the zoom bar sets the chart ranges.<br />
        /// </summary>
        private bool _ignoreAxisRangeChanges = false;
        /// <summary>
        /// Axis range to restore after the snapshot.<br />
        /// </summary>
        private double _Chart_Axis_oldMinX;
        /// <summary>
        /// Axis range to restore after the snapshot.<br />
        /// </summary>
        private double _Chart_Axis_oldMaxX;
        /// <summary>
        /// Axis range to restore after the snapshot.<br />
        /// </summary>
        private double _Chart_Axis_oldMinY;
        /// <summary>
        /// Axis range to restore after the snapshot.<br />
        /// </summary>
        private double _Chart_Axis_oldMaxY;
        /// <summary>
        /// Anti blurring rendering scaling.<br />
        /// </summary>
        private double _renderScalingX = 1;
        /// <summary>
        /// Anti blurring rendering scaling.<br />
        /// </summary>
        private double _renderScalingY = 1;
        /// <summary>
        /// Indicates that the control is being drag-moved.<br />
        /// </summary>
        private bool _isBeingMoved = false;
        /// <summary>
        /// _isBeingMoved, screen coordinate point when mouse button has been pressed down.<br />
        /// </summary>
        private Point _isBeingMoved_mouseDownPoint;
        /// <summary>
        /// _isBeingMoved, the custom bar size when the mouse down occurred.<br />
        /// </summary>
        private Rect _isBeingMoved_originalBounds;
        /// <summary>
        /// Chart height value, in pixels.<br />
        /// This is measured when the snapshot is taken.<br />
        /// </summary>
        private double _chart_initHeight;
        /// <summary>
        /// Chart width value, in pixels.<br />
        /// This is measured when the snapshot is taken.<br />
        /// </summary>
        private double _chart_initWidth;

        /// <summary>
        /// Smallest selector content width and height, in canvas pixels, that wheel zooming can
        /// shrink to.
        /// </summary>
        private const double _minZoomSizeX = 6;
        private const double _minZoomSizeY = 6;
        /// <summary>
        /// Zoom factor per wheel notch of 120 delta units; each notch divides or multiplies the
        /// selector size by 1.2.
        /// </summary>
        private const double _scrollZoomSpeed = 1.2;

        /// <summary>
        /// Chart state saved before the temporary snapshot layout is applied and put back once the
        /// bitmap is captured; the single flags are fallbacks for axes or legend boxes added after
        /// the arrays were filled.
        /// </summary>
        private bool _rememberXVisibility = false;
        private bool _rememberYVisibility = false;
        private bool _rememberTitleVisibility = false;
        private bool _rememberLegendVisibility = false;
        /// <summary>
        /// Start empty, so before the first snapshot every restored item would fall back to the
        /// single remembered flag.
        /// </summary>
        private bool[] _rememberXVisibilities = new bool[0];
        private bool[] _rememberYVisibilities = new bool[0];
        private bool[] _rememberLegendVisibilities = new bool[0];
        private bool _rememberAutoMargin = false;
        private Thickness _rememberViewMargins;
        private Thickness _rememberChartMargin;
        private bool _disposedValue = false;
        private bool _subscribedAtApplicationExit = false;
        /// <summary>
        /// True while the crossed-out background is shown because the chart view lies outside the
        /// snapshot; UpdateClipping uses it to skip redundant brush swaps.
        /// </summary>
        private bool _isBrushAllowed = false;
        /// <summary>
        /// The brush holds the plain snapshot image, and the ImageSource is reused to build the
        /// crossed-out variant.
        /// </summary>
        private Brush _blurredSnapshotBrush;
        private ImageSource _blurredSnapshot;
        private bool _rememberDataCursorVisibility = false;

        private bool _rebuildFinished; // "Snapshot completed - restore the remembered chart state"

        /// <summary>
        /// Both size handlers route to the same refresh, which takes a new snapshot only if a size
        /// really changed.
        /// </summary>
        private void ZoomBarCanvas_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Refresh_BR_WidthHeight(false);
        }

        private void _chart_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Refresh_BR_WidthHeight(false);
        }

        /// <summary>
        /// More than one Y axis switches the zoom bar into X-only mode: the selector always spans
        /// the full snapshot height and Y ranges are never set.
        /// </summary>
        private static bool MultiYAxesEnabled(LightningChart chart)
        {
            return chart != null && chart.ViewXY != null && chart.ViewXY.YAxes != null && chart.ViewXY.YAxes.Count > 1;
        }

        /// <summary>
        /// Thin alias for MultiYAxesEnabled, so both names always give the same answer.
        /// </summary>
        private static bool Multi_YAxesDetected_IS(LightningChart chart)
        {
            return MultiYAxesEnabled(chart);
        }

        private LiteZoomBarOptions _options = new LiteZoomBarOptions();

        public LiteZoomBarOptions Options
        {
            get { return _options; }
            set
            {
                // Assigning the same instance again does nothing; a different instance moves the
                // Changed subscription over so the old options object no longer drives this
                // control.
                if (!ReferenceEquals(_options, value))
                {
                    if (_options != null)
                    {
                        _options.Changed -= _options_Changed;
                    }

                    // Null is replaced by default options, so _options stays non-null for all
                    // later reads until Dispose.
                    _options = value ?? new LiteZoomBarOptions();
                    _options.Changed += _options_Changed;
                    ApplyOptionsToVisuals();
                    // A new options object can change what the snapshot hides and its margins, so
                    // a fresh snapshot is taken, not only a border redraw.
                    RefreshZoomBar();
                }
            }
        }

        // refreshes the rendering of the minimap slider as well as the border rendering behaviours, if border color / border thickness has been changed in the user options.
        private void _options_Changed(object sender, EventArgs e)
        {
            ApplyOptionsToVisuals();
            RefreshZoomBar();
        }
        #region Constructors etc.

        /// <summary>
        /// Wheel handling is hooked here, but drag and size handlers are hooked in Loaded, when the
        /// visual tree and usually the chart exist.
        /// </summary>
        public LiteZoomBar()
        {
            this.InitializeComponent();
            this.Loaded += LiteZoomBar_Loaded;

            this.BR.MouseWheel += BR_MouseWheel;
            // The same handler is on both the tunnelling and the bubbling wheel event; it sets
            // Handled, which keeps the bubbling event from reaching ordinary handlers after the
            // preview run.
            this.BR.PreviewMouseWheel += BR_MouseWheel;
            this.Unloaded += LiteZoomBar_Unloaded;
            _options.Changed += _options_Changed;

            try
            {
                // Application.Current is null when no WPF Application object exists, such as in
                // some hosts; then no exit hook is made and any exception from subscribing is
                // swallowed.
                if (Application.Current != null && !_subscribedAtApplicationExit)
                {
                    Application.Current.Exit += Current_Exit;
                    _subscribedAtApplicationExit = true;
                }
            }
            catch { }
        }

        /// <summary>
        /// Only disposes when the dispatcher is shutting down; an ordinary unload keeps all
        /// subscriptions.
        /// </summary>
        private void LiteZoomBar_Unloaded(object sender, RoutedEventArgs e)
        {
            if (Dispatcher.HasShutdownStarted)
                Dispose();
        }

        /// <summary>
        /// The finalizer path only drops the application exit hook and the chart reference; managed
        /// handler cleanup is left to the disposing path.
        /// </summary>
        ~LiteZoomBar()
        {
            Dispose(false);
        }

        private void Current_Exit(object sender, ExitEventArgs e)
        {
            Dispose();
        }

        /// <summary>
        /// Constructor with reference to the chart control needs to be done, before using other chart related functions.<br />
        /// Instead of calling this (like in XAML) - use RefChart function, when reusing the zoom bar control for multiple charts.
        /// </summary>
        /// <param name="chart"></param>
        public LiteZoomBar(ref LightningChart chart) : this()
        {
            // Chains to the default constructor first, so the XAML and event setup exist before
            // the chart is attached.
            RefChart(ref chart);
        }

        /// <summary>
        /// Reference to the chart control which the zoom bar container will be linked at.<br />
        /// The referenced chart value will be used in all of the zoom bar related private sub functions.
        /// </summary>
        /// <param name="chart">Reference to the chart into which the LiteZoomBar will be linked at.</param>
        public void RefChart(ref LightningChart chart)
        {
            // A null chart throws ArgumentNullException and leaves the previous chart attached.
            _chart = chart ?? throw new ArgumentNullException(global::tawgm.rbqwg(54999));

            // Only the first X and first Y axis are watched and driven; other axes move only as
            // the chart moves them.
            _chart.ViewXY.XAxes[0].RangeChanged += ChartAxis_RangeChanged;
            _chart.ViewXY.YAxes[0].RangeChanged += ChartAxis_RangeChanged;
        }

        /// <summary>
        /// Any range change on the watched axes repositions the selector, except while this control
        /// is writing the ranges itself.
        /// </summary>
        private void ChartAxis_RangeChanged(object sender, RangeChangedEventArgs e)
        {
            if (_ignoreAxisRangeChanges)
                return;

            Update_BR_Slider_Pos_ToChart();
        }
        #endregion
        #region Initialization

        /// <summary>
        /// Loaded callback.<br />
        /// The chart value should be initialized by now, if it's properly initialized.<br />
        /// This is best way to run the initial zoom bar refresh, since most properties are already initialized by now.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LiteZoomBar_Loaded(object sender, RoutedEventArgs e)
        {
            /* remove the callback afterwards to save computing resources.
             */

            this.Loaded -= LiteZoomBar_Loaded;
            // The Loaded handler unsubscribes itself first, so these subscriptions are made once
            // even if the control is loaded again.
            ZoomBarCanvas.SizeChanged += ZoomBarCanvas_SizeChanged;

            // The chart size is only watched if a chart was attached before the control loaded.
            if (_chart != null)
                _chart.SizeChanged += _chart_SizeChanged;

            BR.MouseLeftButtonDown += BR_MouseLeftButtonDown;
            BR.MouseMove += BR_MouseMove;
            BR.MouseLeftButtonUp += BR_MouseLeftButtonUp;
            // Leaving the selector ends a drag the same way as releasing the button.
            BR.MouseLeave += BR_MouseLeftButtonUp;
            ApplyOptionsToVisuals();

            // executes the initial zoombar refresh.
            Refresh_BR_WidthHeight(true);
        }

        /// <summary>
        /// Treats sizes within half a pixel as equal, so 200.3 and 200 count as unchanged and
        /// layout jitter does not trigger a new snapshot.
        /// </summary>
        private static bool NearlyEqual(double a, double b)
        {
            return Math.Abs(a - b) < 0.5;
        }

        #endregion
        #region Rendering
        /// <summary>
        /// callback - when zoom bar container width and height changed.
        /// </summary>
        /// <param name="force"></param>
        private void Refresh_BR_WidthHeight(bool force = false)
        {
            if (_chart == null || ZoomBarCanvas == null)
            {
                return;
            }

            var chartRect = new System.Windows.Size(_chart.ActualWidth, _chart.ActualHeight);

            double zbWidth = ZoomBarCanvas.ActualWidth;
            double zbHeight = ZoomBarCanvas.ActualHeight;

            // The current ranges are saved only when no snapshot is running, because during a
            // snapshot the chart is zoomed to fit and saving would overwrite the user's view.
            if (!_makingSnapShot)
            {
                _Chart_Axis_oldMinX = _chart.ViewXY.XAxes[0].m_dMinimum;
                _Chart_Axis_oldMaxX = _chart.ViewXY.XAxes[0].m_dMaximum;
                _Chart_Axis_oldMinY = _chart.ViewXY.YAxes[0].m_dMinimum;
                _Chart_Axis_oldMaxY = _chart.ViewXY.YAxes[0].m_dMaximum;
            }

            if (!force
                && NearlyEqual(zbWidth, _prevZoomBarWidth)
                && NearlyEqual(zbHeight, _prevZoomBarHeight)
                && NearlyEqual(chartRect.Width, _prevChartRectWidth)
                && NearlyEqual(chartRect.Height, _prevChartRectHeight))
            {
                // If only chart range changed, keep snapshot and just move slider.
                Update_BR_Slider_Pos_ToChart();
                return;
            }

            // The new sizes are stored before the in-progress check, so a size change that arrives
            // mid-snapshot is marked as seen and will not start a second snapshot later.
            _prevZoomBarWidth = zbWidth;
            _prevZoomBarHeight = zbHeight;
            _prevChartRectWidth = chartRect.Width;
            _prevChartRectHeight = chartRect.Height;

            if (_makingSnapShot)
            {
                return;
            }
            _makingSnapShot = true;

            _rememberXVisibility = _chart.ViewXY.XAxes[0].Visible;
            _rememberYVisibility = _chart.ViewXY.YAxes[0].Visible;
            _rememberTitleVisibility = _chart.Title.Visible;
            _rememberLegendVisibility = _chart.ViewXY.LegendBoxes[0].Visible;
            // Visibilities are copied per index, so each axis and legend box can be restored to
            // its own state after the capture.
            _rememberXVisibilities = _chart.ViewXY.XAxes.Select(axis => axis.Visible).ToArray();
            _rememberYVisibilities = _chart.ViewXY.YAxes.Select(axis => axis.Visible).ToArray();
            _rememberLegendVisibilities = _chart.ViewXY.LegendBoxes.Select(legend => legend.Visible).ToArray();

            _rememberViewMargins = _chart.ViewXY.Margins;
            _rememberChartMargin = _chart.Margin;
            _rememberAutoMargin = _chart.ViewXY.AxisLayout.AutoAdjustMargins;





            // Capture waits for AfterRendering because the hidden elements and ZoomToFit only take
            // visual effect once the chart has rendered.
            _chart.AfterRendering += _zoomBar_afterRendering;

            _chart.BeginUpdate();
            foreach (AxisX axisReach in _chart.ViewXY.XAxes)
            {
                axisReach.Visible = _options.ShowXAxisInSnapshot;
            }
            foreach (AxisY ax in _chart.ViewXY.YAxes)
            {
                ax.Visible = _options.ShowYAxisInSnapshot;
            }

            _chart.Title.Visible = _options.ShowTitleInSnapshot;
            foreach (var legend in _chart.ViewXY.LegendBoxes)
            {
                legend.Visible = _options.ShowLegendInSnapshot;
            }

            _chart.ViewXY.AxisLayout.AutoAdjustMargins = _options.AutoAdjustMarginsInSnapshot;
            _chart.ViewXY.Margins = _options.ViewMarginsInSnapshot;
            _chart.Margin = _options.ChartMarginInSnapshot;

            // Zooming to fit makes the snapshot cover the whole data extent; that extent becomes
            // the fixed value range the selector maps against.
            _chart.ViewXY.ZoomToFit();
            _chart.EndUpdate();
        }

        private void _zoomBar_afterRendering(object sender, AfterRenderingEventArgs e)
        {
            _chart.AfterRendering -= _zoomBar_afterRendering;

            _rebuildFinished = true;
            ZoomBar_Update_Snapshot();
        }

        /// <summary>
        /// Runs after the snapshot layout has rendered. It records the fitted ranges and the graph
        /// area in bitmap pixels, captures and installs the bitmap, restores the saved chart state
        /// when _rebuildFinished is set, then clears the in-progress flag and syncs the selector.
        /// </summary>
        private void ZoomBar_Update_Snapshot()
        {

            // The axes are still in the zoomed-to-fit state here, so these ranges describe the
            // entire snapshot image.
            _chartView_X = new ValueRange(_chart.ViewXY.XAxes[0].m_dMinimum, _chart.ViewXY.XAxes[0].m_dMaximum);
            _chartView_Y = new ValueRange(_chart.ViewXY.YAxes[0].m_dMinimum, _chart.ViewXY.YAxes[0].m_dMaximum);

            BitmapFrame bitmap;
            if (Options.EnableBlurring)
            {
                // The blur radius grows with the downscale from chart to zoom bar, but is at least
                // 2 and truncated to an int: a 1200 by 600 chart in a 200 by 100 bar gives
                // 1200/200/2 = 3 and 600/100/2 = 3, so BlurRadius 3.
                double scaleFactorX = Math.Max((_chart.ActualWidth) / (this.ActualWidth) / 2.0, 2);
                int scaleFactor = (int)Math.Max(scaleFactorX, Math.Max(_chart.ActualHeight / this.ActualHeight / 2.0, 2));
                BitmapAntialiasOptions opt = new BitmapAntialiasOptions
                {
                    BlurRadius = scaleFactor
                };
                bitmap = _chart.CaptureToBitmap(opt);
            }
            else
            {
                bitmap = _chart.CaptureToBitmap(null);
            }

            // Stored bitmap sizes mark that a snapshot exists and are the denominators for the
            // canvas-to-bitmap pixel scale.
            _snapshotWidth = bitmap.Width;
            _snapshotHeight = bitmap.Height;

            _blurredSnapshot = bitmap;

            _blurredSnapshotBrush = GetImageBrush(bitmap);

            // If the selector was already in crossed-out mode, the new image is shown crossed out
            // too, so the indicator survives a re-snapshot.
            if (!Multi_YAxesDetected_IS(_chart) && _isBrushAllowed && _blurredSnapshot != null)
            {
                ZoomBarCanvas.Background = GetBrushBorder(_blurredSnapshot);
            }
            else
            {
                ZoomBarCanvas.Background = _blurredSnapshotBrush;
            }

            _chart_initWidth = _chart.ActualWidth;
            _chart_initHeight = _chart.ActualHeight;

            // Multiplies the margin rectangle so _zoom_snapshot is expressed in bitmap pixels,
            // matching the captured image rather than layout units.
            _renderScalingX = _chart.rbjaj;
            _renderScalingY = _chart.rbjak;

            // The margins rectangle is the graph area inside the chart; values map linearly onto
            // this rectangle, not onto the whole bitmap.
            Rect m = _chart.ViewXY.GetMarginsRect(true);

            _zoom_snapshot = new ChartGeometry(m.Left * _renderScalingX, m.Top * _renderScalingY, m.Width * _renderScalingX, m.Height * _renderScalingY);



            if (_rebuildFinished)
            {

                _chart.BeginUpdate();
                // Each axis and legend box gets its own remembered visibility; the first one's
                // value covers any added since.
                int index = 0;
                foreach (AxisX axisReach in _chart.ViewXY.XAxes)
                {
                    axisReach.Visible = index < _rememberXVisibilities.Length ? _rememberXVisibilities[index] : _rememberXVisibility;
                    index++;
                }
                index = 0;
                foreach (AxisY ax in _chart.ViewXY.YAxes)
                {
                    ax.Visible = index < _rememberYVisibilities.Length ? _rememberYVisibilities[index] : _rememberYVisibility;
                    index++;
                }

                _chart.Title.Visible = _options.ShowTitleInSnapshot;
                _chart.Title.Visible = _rememberTitleVisibility;

                index = 0;
                foreach (var legend in _chart.ViewXY.LegendBoxes)
                {
                    legend.Visible = index < _rememberLegendVisibilities.Length ? _rememberLegendVisibilities[index] : _rememberLegendVisibility;
                    index++;
                }
                _chart.ViewXY.Margins = _rememberViewMargins;
                _chart.Margin = _rememberChartMargin;
                _chart.ViewXY.AxisLayout.AutoAdjustMargins = _rememberAutoMargin;

                // Restoring the saved ranges puts the chart back to the user's view; that view is
                // then shown as the selector's position inside the fitted snapshot.
                _chart.ViewXY.XAxes[0].SetRange(_Chart_Axis_oldMinX, _Chart_Axis_oldMaxX);
                _chart.ViewXY.YAxes[0].SetRange(_Chart_Axis_oldMinY, _Chart_Axis_oldMaxY);



                _chart.EndUpdate();
                _ignoreAxisRangeChanges = false;
                _rebuildFinished = false;


            }
            // Cleared only now, so any refresh requested while capturing is ignored rather than
            // started on top of the temporary layout.
            _makingSnapShot = false;
            Update_BR_Slider_Pos_ToChart();

        }
        /// <summary>
        /// Ratio of canvas size to bitmap size, used to go from bitmap pixels to canvas pixels: a
        /// 1000 pixel wide bitmap in a 250 wide canvas gives 0.25. Without a snapshot it returns 1
        /// for both axes.
        /// </summary>
        private (double scaleX, double scaleY) GetPixelScale()
        {
            if (_snapshotWidth <= 0 || _snapshotHeight <= 0)
            {
                return (1.0, 1.0);
            }

            double scaleX = ZoomBarCanvas.ActualWidth / _snapshotWidth;
            double scaleY = ZoomBarCanvas.ActualHeight / _snapshotHeight;
            return (scaleX, scaleY);
        }

        /// <summary>
        /// The graph area of the snapshot in canvas pixels; the selector is always kept inside this
        /// rectangle.
        /// </summary>
        private Rect GetZoomBarBoundsInUiPixels()
        {
            var (scaleX, scaleY) = GetPixelScale();
            return new Rect(
                _zoom_snapshot.left * scaleX,
                _zoom_snapshot.top * scaleY,
                _zoom_snapshot.width * scaleX,
                _zoom_snapshot.height * scaleY);
        }
        /// <summary>
        /// Places the selector over the part of the snapshot that the chart now shows. The current
        /// view is intersected with the snapshot range and mapped to bitmap pixels, then to canvas
        /// pixels. Example: snapshot X 0 to 100, graph left 50 and width 400 bitmap pixels, view 25
        /// to 75 gives 150 to 350, and with scale 0.5 gives 75 to 175 on the canvas.
        /// </summary>
        private void Update_BR_Slider_Pos_ToChart()
        {
            if (_chart == null || _snapshotWidth <= 0 || _snapshotHeight <= 0)
            {
                return;
            }

            var currentView_X = new ValueRange(_chart.ViewXY.XAxes[0].m_dMinimum, _chart.ViewXY.XAxes[0].m_dMaximum);
            var currentView_Y = new ValueRange(_chart.ViewXY.YAxes[0].m_dMinimum, _chart.ViewXY.YAxes[0].m_dMaximum);

            var xOverlap = Helper_Overlap(currentView_X, _chartView_X);
            var yOverlap = Helper_Overlap(currentView_Y, _chartView_Y);

            var zoomBarBounds = GetZoomBarBoundsInUiPixels();

            // In X-only mode only the X overlap matters and the selector takes the full graph
            // height.
            if (Multi_YAxesDetected_IS(_chart))
            {
                // No X overlap means the view lies entirely outside the snapshot, so the selector
                // covers the whole graph area; the crossed-out mode is never used here.
                if (xOverlap.min >= xOverlap.max)
                {
                    SetSelectorBounds(zoomBarBounds);
                    UpdateClipping(false);
                    return;
                }

                Point topLeft = GeometryConverter.ValueToPixel(new Point(xOverlap.min, _chartView_Y.max), _chartView_X, _chartView_Y, _zoom_snapshot);
                Point bottomRight = GeometryConverter.ValueToPixel(new Point(xOverlap.max, _chartView_Y.min), _chartView_X, _chartView_Y, _zoom_snapshot);

                var (scaleX, _) = GetPixelScale();
                var visualArea = new Rect(Math.Min(topLeft.X, bottomRight.X) * scaleX, zoomBarBounds.Top, Math.Abs(bottomRight.X - topLeft.X) * scaleX, zoomBarBounds.Height);

                // Clamp X into the zoom bar, keep Y locked to zoom bar height.

                double left = Math.Max(zoomBarBounds.Left, visualArea.Left);
                double right = Math.Min(zoomBarBounds.Right, visualArea.Right);
                // Forces at least one pixel of width so the selector stays visible and grabbable.
                if (right <= left)
                {
                    right = left + 1;
                }
                visualArea = new Rect(left, zoomBarBounds.Top, right - left, zoomBarBounds.Height);
                visualArea = Clamp_To_Zoom_Bounds(visualArea, zoomBarBounds);

                SetSelectorBounds(visualArea);
                UpdateClipping(false);
                return;
            }

            // A view completely outside the snapshot on either axis fills the selector to the
            // graph area and switches the background to the crossed-out image.
            if (xOverlap.min >= xOverlap.max || yOverlap.min >= yOverlap.max)
            {
                SetSelectorBounds(zoomBarBounds);
                UpdateClipping(true);
                return;
            }

            // The top-left uses the larger Y value because pixel Y grows downward while value Y
            // grows upward.
            Point topLeftMulti = GeometryConverter.ValueToPixel(new Point(xOverlap.min, yOverlap.max), _chartView_X, _chartView_Y, _zoom_snapshot);
            Point bottomRightMulti = GeometryConverter.ValueToPixel(new Point(xOverlap.max, yOverlap.min), _chartView_X, _chartView_Y, _zoom_snapshot);

            var (scaleXMulti, scaleYMulti) = GetPixelScale();
            var visual = new Rect(
                Math.Min(topLeftMulti.X, bottomRightMulti.X) * scaleXMulti,
                Math.Min(topLeftMulti.Y, bottomRightMulti.Y) * scaleYMulti,
                Math.Abs(bottomRightMulti.X - topLeftMulti.X) * scaleXMulti,
                Math.Abs(bottomRightMulti.Y - topLeftMulti.Y) * scaleYMulti);

            visual = Clamp_To_Zoom_Bounds(visual, zoomBarBounds);
            SetSelectorBounds(visual);
            UpdateClipping(false);
        }

        /// <summary>
        /// Updates the clipping region of the blurred snapshot brush/background during slider updates.
        /// </summary>
        /// <param name="strech">{True: the chart view is outside the snapshot, show the crossed-out snapshot without selector border}</param>
        private void UpdateClipping(bool strech)
        {
            // X-only mode never shows the crossed-out background.
            if (Multi_YAxesDetected_IS(_chart))
            {
                strech = false;
            }

            // Returns early when the mode is unchanged, so repeated slider updates do not rebuild
            // brushes or border every time.
            if (_isBrushAllowed == strech)
            {
                return;
            }

            _isBrushAllowed = strech;

            if (strech == true)
            {
                // In crossed-out mode the selector border is hidden; switching back reapplies the
                // border colour and thickness from the options.
                BR.BorderBrush = Brushes.Transparent;
                if (_blurredSnapshot != null)
                {
                    ZoomBarCanvas.Background = GetBrushBorder(_blurredSnapshot);
                }
            }
            else
            {
                ApplyOptionsToVisuals();
                if (_blurredSnapshotBrush != null)
                {
                    ZoomBarCanvas.Background = _blurredSnapshotBrush;
                }
            }
        }

        /// <summary>
        /// Creates a brush of the snapshot which is darkened and crossed out with red lines.
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        private static Brush GetBrushBorder(ImageSource source)
        {
            var borderDrawing = new DrawingGroup { Children = { new ImageDrawing(source, new Rect(0, 0, 1, 1)) } };

            var borderGeometry = new GeometryGroup();
            borderGeometry.Children.Add(new LineGeometry(new Point(0, 0), new Point(1, 1)));
            borderGeometry.Children.Add(new LineGeometry(new Point(0, 1), new Point(1, 0)));
            borderGeometry.Children.Add(new RectangleGeometry(new Rect(0, 0, 1, 1)));

            var borderPen = new Pen(Brushes.Red, .01);
            borderPen.Freeze();

            var drawing = new GeometryDrawing(new SolidColorBrush(Color.FromArgb(150, 0, 0, 0)), borderPen, borderGeometry);
            borderDrawing.Children.Add(drawing);

            var clipBrush = new DrawingBrush(borderDrawing) { Stretch = Stretch.Fill };
            // Frozen brushes are read-only and can be shared across threads and rendered without
            // change tracking.
            clipBrush.Freeze();
            return clipBrush;
        }

        /// <summary>
        /// Intersection of two ranges: 0 to 10 and 5 to 20 give 5 to 10. Disjoint ranges such as 0
        /// to 3 and 5 to 8 give min 5 above max 3, which callers read as no overlap.
        /// </summary>
        private static ValueRange Helper_Overlap(ValueRange val1, ValueRange val2)
        {
            var min = Math.Max(val1.min, val2.min);
            var max = Math.Min(val1.max, val2.max);
            return new ValueRange(min, max);
        }
        #endregion

        #region BR source (red rectangle) mouse logic

        private void BR_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Dragging is only possible once a snapshot exists, because the selector's meaning
            // depends on the snapshot geometry.
            if (_snapshotWidth <= 0 || _snapshotHeight <= 0)
            {
                return;
            }

            _isBeingMoved = true;
            // Capturing the mouse keeps move events coming while the pointer is outside the
            // selector.
            BR.CaptureMouse();
            // Start point and start bounds are kept so each move is computed from the total offset
            // since mouse down, which avoids accumulating drift.
            _isBeingMoved_mouseDownPoint = e.GetPosition(ZoomBarCanvas);
            _isBeingMoved_originalBounds = GetBRBounds();

            e.Handled = true;
        }

        private void BR_MouseMove(object sender, MouseEventArgs e)
        {
            if (!_isBeingMoved)
            {
                return;
            }

            var currentPoint = e.GetPosition(ZoomBarCanvas);
            var delta = currentPoint - _isBeingMoved_mouseDownPoint;

            var zoomBarBounds = GetZoomBarBoundsInUiPixels();

            var multiYAxes = Multi_YAxesDetected_IS(_chart);

            // In X-only mode vertical mouse movement is dropped and the selector stays pinned to
            // the graph area's top and height.
            var newBounds = multiYAxes
                ? new Rect(_isBeingMoved_originalBounds.Left + delta.X, zoomBarBounds.Top, _isBeingMoved_originalBounds.Width, zoomBarBounds.Height)
                : new Rect(_isBeingMoved_originalBounds.Left + delta.X, _isBeingMoved_originalBounds.Top + delta.Y, _isBeingMoved_originalBounds.Width, _isBeingMoved_originalBounds.Height);

            var clampedBounds = Clamp_To_Zoom_Bounds(newBounds, zoomBarBounds);
            SetSelectorBounds(clampedBounds);
            // Each move pushes the new range to the chart at once, so the chart follows the drag
            // live.
            Update_Chart_FromBR();
        }

        private void BR_MouseLeftButtonUp(object sender, MouseEventArgs e)
        {
            if (!_isBeingMoved)
            {
                return;
            }

            _isBeingMoved = false;
            BR.ReleaseMouseCapture();
        }

        /// <summary>
        /// Outer selector bounds, border included, taken from its Margin position and fixed Width
        /// and Height.
        /// </summary>
        private Rect GetBRBounds()
        {
            return new Rect(BR.Margin.Left, BR.Margin.Top, BR.Width, BR.Height);
        }

        /// <summary>
        /// The selector is positioned by the left and top of its Margin; negative sizes are clamped
        /// to zero.
        /// </summary>
        private void SetSelectorBounds(Rect bounds)
        {
            BR.Width = Math.Max(0, bounds.Width);
            BR.Height = Math.Max(0, bounds.Height);
            BR.Margin = new Thickness(bounds.Left, bounds.Top, 0, 0);
        }

        /// <summary>
        /// Shrinks the rectangle to the container if it is bigger, then slides it inside without
        /// changing its size. Example: container 0 to 100, left 90 and width 30 give left max(0,
        /// min(90, 70)) = 70.
        /// </summary>
        private static Rect Clamp_To_Zoom_Bounds(Rect bounds, Rect container)
        {
            if (bounds.Width > container.Width)
            {
                bounds = new Rect(container.Left, bounds.Top, container.Width, bounds.Height);
            }
            if (bounds.Height > container.Height)
            {
                bounds = new Rect(bounds.Left, container.Top, bounds.Width, container.Height);
            }

            double left = Math.Max(container.Left, Math.Min(bounds.Left, container.Right - bounds.Width));
            double top = Math.Max(container.Top, Math.Min(bounds.Top, container.Bottom - bounds.Height));
            return new Rect(left, top, bounds.Width, bounds.Height);
        }

        #endregion

        #region Update chart from BR

        /// <summary>
        /// Converts the selector's canvas rectangle back to axis values: canvas pixels are divided
        /// by the pixel scale to get bitmap pixels, mapped through PixelToValue, sorted so min is
        /// below max, and clamped to the snapshot's fitted range.
        /// </summary>
        private void Update_Chart_FromBR()
        {
            if (_chart == null || _snapshotWidth <= 0 || _snapshotHeight <= 0)
            {
                return;
            }

            var rectArgs = GetBRBounds();

            var (scaleX, scaleY) = GetPixelScale();

            Point topLeftPixel = new Point(rectArgs.Left / scaleX, rectArgs.Top / scaleY);
            Point bottomRightPixel = new Point((rectArgs.Left + rectArgs.Width) / scaleX, (rectArgs.Top + rectArgs.Height) / scaleY);

            Point topLeftMath = GeometryConverter.PixelToValue(topLeftPixel, _chartView_X, _chartView_Y, _zoom_snapshot);
            Point bottomRightMath = GeometryConverter.PixelToValue(bottomRightPixel, _chartView_X, _chartView_Y, _zoom_snapshot);



            // Sorting is needed because the top pixel maps to the larger Y value.
            double minX = Math.Min(topLeftMath.X, bottomRightMath.X);
            double maxX = Math.Max(topLeftMath.X, bottomRightMath.X);
            double minY = Math.Min(topLeftMath.Y, bottomRightMath.Y);
            double maxY = Math.Max(topLeftMath.Y, bottomRightMath.Y);

            minX = Math.Max(minX, _chartView_X.min);
            maxX = Math.Min(maxX, _chartView_X.max);
            minY = Math.Max(minY, _chartView_Y.min);
            maxY = Math.Min(maxY, _chartView_Y.max);

            bool multiYAxes = Multi_YAxesDetected_IS(_chart);

            // The flag stops the RangeChanged handler from moving the selector while the axes are
            // being written; the selector is synced once at the end instead.
            _ignoreAxisRangeChanges = true;
            _chart.BeginUpdate();
            _chart.ViewXY.XAxes[0].SetRange(minX, maxX);

            if (!multiYAxes)
            {
                _chart.ViewXY.YAxes[0].SetRange(minY, maxY);
            }

            _chart.EndUpdate();
            _ignoreAxisRangeChanges = false;

            Update_BR_Slider_Pos_ToChart();
        }

        private static ImageBrush GetImageBrush(BitmapFrame source)
        {
            var brush = new ImageBrush(source) { Stretch = Stretch.Fill };
            brush.Freeze();
            return brush;
        }


        /// <summary>
        /// keeps the zoom ber UI selector (red border) inside the minimap canvas and size bounds.
        /// </summary>
        /// <param name="seletor"></param>
        /// <param name="container"></param>
        /// <returns></returns>
        private Rect Confine_Selector_To_LimitedArea(Rect seletor, Rect container)
        {
            double width = Math.Min(seletor.Width, container.Width);
            double height = Math.Min(seletor.Height, container.Height);

            double left = Math.Max(container.Left, Math.Min(seletor.Left, container.Right - width));
            double top = Math.Max(container.Top, Math.Min(seletor.Top, container.Bottom - height));

            return new Rect(left, top, width, height);
        }

        /// <summary>
        /// gathers the current zoom bar selector ('red border') geometry fromthe WPF layout properties.
        /// This combines margin plus border thickness so calculations use visual tick 'edges' instead of content-only bounds.
        /// </summary>
        /// <returns></returns>
        private Rect GetBR_Brc()
        {
            double left = BR.Margin.Left + BR.BorderThickness.Left;
            double top = BR.Margin.Top + BR.BorderThickness.Top;
            double width = Math.Max(0, BR.Width - (BR.BorderThickness.Left + BR.BorderThickness.Right));
            double height = Math.Max(0, BR.Height - (BR.BorderThickness.Top + BR.BorderThickness.Bottom));
            return new Rect(left, top, width, height);
        }

        /// <summary>
        /// Sets geometry
        /// </summary>
        /// <param name="content"></param>
        private void Apply_BR_Brc_ContentGeometry(Rect content)
        {
            double width = content.Width + (BR.BorderThickness.Left + BR.BorderThickness.Right);
            double height = content.Height + (BR.BorderThickness.Top + BR.BorderThickness.Bottom);
            double left = content.Left - BR.BorderThickness.Left;
            double top = content.Top - BR.BorderThickness.Top;

            BR.Width = Math.Max(0, width);
            BR.Height = Math.Max(0, height);
            BR.Margin = new Thickness(left, top, 0, 0);
        }
        #endregion
        #region Mouse user interface
        /// <summary>
        /// mouse wheel callback.
        /// 2-way scaling, X scaling only when multiple Y axes are used.
        /// </summary>
        private void BR_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (_snapshotWidth <= 0 || _snapshotHeight <= 0)
            {
                return;
            }

            var multiYAxes = Multi_YAxesDetected_IS(_chart);

            double scale = Math.Pow(_scrollZoomSpeed, (double)e.Delta / 120);

            var bounds = GetBR_Brc();
            Point uiPointPointer = e.GetPosition(ZoomBarCanvas);

            // A zero-size selector uses its centre as the anchor instead of dividing by zero.
            double relativeX = bounds.Width > 0 ? (uiPointPointer.X - bounds.Left) / bounds.Width : .5;
            double relativeY = multiYAxes ? 0.5 : bounds.Height > 0 ? (uiPointPointer.Y - bounds.Top) / bounds.Height : .5;

            // Despite the name, these hold the new selector size after the wheel step.
            double oldWidth = bounds.Width / scale;
            double oldHeight = multiYAxes ? bounds.Height : bounds.Height / scale;

            var zoomBarBounds = GetZoomBarBoundsInUiPixels();
            // Width is kept between the 6 pixel minimum and the graph width; in X-only mode the
            // height is always the full graph height.
            oldWidth = Math.Max(_minZoomSizeX, Math.Min(oldWidth, zoomBarBounds.Width));
            if (multiYAxes)
            {
                oldHeight = zoomBarBounds.Height;
            }
            else
            {
                oldHeight = Math.Max(_minZoomSizeY, Math.Min(oldHeight, zoomBarBounds.Height));
            }

            double newLeft = uiPointPointer.X - relativeX * oldWidth;
            double newTop = multiYAxes ? zoomBarBounds.Top : uiPointPointer.Y - relativeY * oldHeight;

            var rect = Confine_Selector_To_LimitedArea(new Rect(newLeft, newTop, oldWidth, oldHeight), zoomBarBounds);
            if (multiYAxes)
            {
                rect = new Rect(rect.Left, zoomBarBounds.Top, rect.Width, zoomBarBounds.Height);
            }

            Apply_BR_Brc_ContentGeometry(rect);
            Update_Chart_FromBR();

            e.Handled = true;
        }
        #endregion
        #region API
        /// <summary>
        /// Public refresh that always retakes the snapshot, unlike the size handler. It marshals to
        /// the UI thread, ignores calls while a snapshot is running, saves ranges and visibilities
        /// including the data cursor, applies the snapshot layout and zooms to fit; capture and
        /// restore follow in _chart_AfterRendering_hx.
        /// </summary>
        public void RefreshZoomBar()
        {
            if (_chart == null)
            {
                return;
            }

            if (!Dispatcher.CheckAccess())
            {
                // Invoke blocks the calling thread until the refresh setup has run on the UI
                // thread.
                Dispatcher.Invoke(RefreshZoomBar);
                return;
            }

            if (_makingSnapShot)
            {
                return;
            }

            _rememberDataCursorVisibility = _chart.ViewXY.DataCursor.Visible;

            _Chart_Axis_oldMinX = _chart.ViewXY.XAxes[0].m_dMinimum;
            _Chart_Axis_oldMaxX = _chart.ViewXY.XAxes[0].m_dMaximum;
            _Chart_Axis_oldMinY = _chart.ViewXY.YAxes[0].m_dMinimum;
            _Chart_Axis_oldMaxY = _chart.ViewXY.YAxes[0].m_dMaximum;

            // Set up front so ZoomBar_Update_Snapshot restores the saved chart state after
            // capturing.
            _rebuildFinished = true;
            _makingSnapShot = true;

            _rememberXVisibility = _chart.ViewXY.XAxes[0].Visible;
            _rememberYVisibility = _chart.ViewXY.YAxes[0].Visible;
            _rememberTitleVisibility = _chart.Title.Visible;
            _rememberLegendVisibility = _chart.ViewXY.LegendBoxes[0].Visible;
            _rememberXVisibilities = _chart.ViewXY.XAxes.Select(axis => axis.Visible).ToArray();
            _rememberYVisibilities = _chart.ViewXY.YAxes.Select(axis => axis.Visible).ToArray();
            _rememberLegendVisibilities = _chart.ViewXY.LegendBoxes.Select(legend => legend.Visible).ToArray();

            _rememberViewMargins = _chart.ViewXY.Margins;
            _rememberChartMargin = _chart.Margin;
            _rememberAutoMargin = _chart.ViewXY.AxisLayout.AutoAdjustMargins;




            _chart.AfterRendering += _chart_AfterRendering_hx;

            _chart.BeginUpdate();
            // The data cursor is hidden here so it does not appear in the bitmap; it is restored
            // after the capture.
            _chart.ViewXY.DataCursor.Visible = false;
            foreach (AxisX axisReach in _chart.ViewXY.XAxes)
            {
                axisReach.Visible = _options.ShowXAxisInSnapshot;
            }
            foreach (AxisY ax in _chart.ViewXY.YAxes)
            {
                ax.Visible = _options.ShowYAxisInSnapshot;
            }
            _chart.Title.Visible = _options.ShowTitleInSnapshot;
            foreach (var legend in _chart.ViewXY.LegendBoxes)
            {
                legend.Visible = _options.ShowLegendInSnapshot;
            }

            _chart.ViewXY.AxisLayout.AutoAdjustMargins = _options.AutoAdjustMarginsInSnapshot;
            _chart.ViewXY.Margins = _options.ViewMarginsInSnapshot;
            _chart.Margin = _options.ChartMarginInSnapshot;

            _chart.ViewXY.ZoomToFit();
            _chart.EndUpdate();
        }

        /// <summary>
        /// Detaches itself first so only one capture happens per refresh, then captures and
        /// restores the data cursor visibility.
        /// </summary>
        private void _chart_AfterRendering_hx(object sender, AfterRenderingEventArgs e)
        {
            _chart.AfterRendering -= _chart_AfterRendering_hx;

            ZoomBar_Update_Snapshot();
            _chart.ViewXY.DataCursor.Visible = _rememberDataCursorVisibility;
        }
        #endregion
        #region Dispose
        /// <summary>
        /// Suppresses finalization because all cleanup has already run.
        /// </summary>
        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Guarded by _disposedValue, so later calls return at once. Each unsubscription has its
        /// own try block, so one failure does not skip the rest.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposedValue)
            {
                return;
            }

            try
            {
                if (Application.Current != null)
                {
                    Application.Current.Exit -= Current_Exit;
                }
            }
            catch { }
            finally
            {
                _subscribedAtApplicationExit = false;
            }

            if (disposing)
            {
                // Remove UI event handlers.
                try
                {
                    BR.MouseLeftButtonDown -= BR_MouseLeftButtonDown;
                    BR.MouseMove -= BR_MouseMove;
                    BR.MouseLeftButtonUp -= BR_MouseLeftButtonUp;
                    BR.MouseLeave -= BR_MouseLeftButtonUp;
                    BR.MouseWheel -= BR_MouseWheel;
                    BR.PreviewMouseWheel -= BR_MouseWheel;
                }
                catch { }

                // Remove container size changed event handler.
                try
                {
                    ZoomBarCanvas.SizeChanged -= ZoomBarCanvas_SizeChanged;
                }
                catch { }

                // Remove chart SizeChanged event handler.
                try
                {
                    if (_chart != null)
                    {
                        _chart.SizeChanged -= _chart_SizeChanged;
                    }
                }
                catch { }

                // Remove axis RangeChanged handlers.
                try
                {
                    if (_chart != null && _chart.ViewXY != null)
                    {
                        if (_chart.ViewXY.XAxes != null && _chart.ViewXY.XAxes.Count > 0)
                        {
                            _chart.ViewXY.XAxes[0].RangeChanged -= ChartAxis_RangeChanged;
                        }
                        if (_chart.ViewXY.YAxes != null && _chart.ViewXY.YAxes.Count > 0)
                        {
                            _chart.ViewXY.YAxes[0].RangeChanged -= ChartAxis_RangeChanged;
                        }
                    }
                }
                catch { }

                // Remove snapshot lifecycle callback.
                try
                {
                    if (_chart != null)
                    {
                        // Both deferred snapshot callbacks are removed in case a capture was still
                        // pending, which would otherwise run against a detached chart.
                        _chart.AfterRendering -= _zoomBar_afterRendering;
                    }
                }
                catch { }

                // Remove deferred render callback.
                try
                {
                    if (_chart != null)
                    {
                        _chart.AfterRendering -= _chart_AfterRendering_hx;
                    }
                }
                catch { }

                // Cleared so a snapshot interrupted by disposal does not leave the in-progress
                // flag set.
                _makingSnapShot = false;

                // Release rendering resources.
                try
                {
                    ZoomBarCanvas.Background = null;
                }
                catch { }

                // Remove Unloaded handler.
                try
                {
                    this.Unloaded -= LiteZoomBar_Unloaded;
                }
                catch { }

                // Remove Options changed subscription.
                if (_options != null)
                {
                    _options.Changed -= _options_Changed;
                    _options = null;
                }

                _chart = null;
            }
            else
            {
                _chart = null;
            }

            _disposedValue = true;
        }
        #endregion
        #region User interface
        /// <summary>
        /// Rebuilds the selector border from the options' colour and thickness; called on load, on
        /// option changes and when leaving crossed-out mode.
        /// </summary>
        private void ApplyOptionsToVisuals()
        {
            if (BR == null)
            {
                return;
            }

            var borderColor = _options.BorderColor;
            BR.BorderBrush = new SolidColorBrush(borderColor);
            BR.BorderThickness = new Thickness(_options.BorderThickness);
        }

        #endregion
        #region Structs
        /// <summary>
        /// A pair of axis values; nothing keeps min below max, and Helper_Overlap uses min at or
        /// above max to mean empty.
        /// </summary>
        struct ValueRange
        {
            public double min;

            public double max;

            public ValueRange(double min, double max)
            {
                this.min = min;
                this.max = max;
            }
        }

        /// <summary>
        /// The graph area inside the snapshot bitmap, in bitmap pixels, as built in
        /// ZoomBar_Update_Snapshot.
        /// </summary>
        struct ChartGeometry
        {
            public double left;

            public double top;

            public double width;

            public double height;

            public ChartGeometry(double left, double top, double width, double height)
            {
                this.left = left;
                this.top = top;
                this.width = width;
                this.height = height;
            }
        }
        #endregion

        #region Geometry helpers

        /// <summary>
        /// Linear mapping between axis values and bitmap pixels over the snapshot's graph area,
        /// with Y flipped. Example: X 0 to 100 over left 50 and width 400 maps 25 to 150; Y 0 to 10
        /// over top 20 and height 200 maps 10 to 20 and 0 to 220. A zero-width range or zero size
        /// yields infinity or NaN.
        /// </summary>
        private static class GeometryConverter
        {
            internal static Point ValueToPixel(Point value, ValueRange axisView_X, ValueRange axisView_Y, ChartGeometry geom)
            {
                double x = geom.left + (value.X - axisView_X.min) * geom.width / (axisView_X.max - axisView_X.min);
                double y = geom.top + (axisView_Y.max - value.Y) * geom.height / (axisView_Y.max - axisView_Y.min);
                return new Point(x, y);
            }

            /// <summary>
            /// Exact inverse of ValueToPixel, so mapping a value to a pixel and back returns the
            /// same value.
            /// </summary>
            internal static Point PixelToValue(Point value, ValueRange axisView_X, ValueRange axisView_Y, ChartGeometry geom)
            {
                double x = axisView_X.min + (value.X - geom.left) * (axisView_X.max - axisView_X.min) / geom.width;
                double y = axisView_Y.max - (value.Y - geom.top) * (axisView_Y.max - axisView_Y.min) / geom.height;
                return new Point(x, y);
            }
        }


        #endregion
    }
}

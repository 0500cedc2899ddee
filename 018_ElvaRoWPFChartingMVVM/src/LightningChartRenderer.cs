/*
 * Builds and maintains the chart control. InitializeChart hooks up events and timers, creates the
 * default background, views and title only while m_bConstructorRunning is set, selects the active
 * view and then enables drawing. The Set* helpers swap an owned sub-object (view, title, fill,
 * options, render options): they dispose the replaced instance only when a different one arrives,
 * then make the chart the new one's owner. BeginUpdateChange and EndUpdateChange keep a nesting
 * count and the enabled/disabled rendering state under m_renderingStateLock, and SetActiveView
 * wraps its work in that pair. Timer ticks drive axis scaling continuation and the blink colour
 * animation, and EnableOrDisableGDI switches m_rd between the current engine and the GDI engine,
 * parking the original in m_OrgEngine.
 */
namespace ElvaRo.WPF.ChartingMVVM
{
    using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;
    using ElvaRo.Licensing;
    using ElvaRo.RenderingEngine;
    using static ElvaRo.RenderingEngine.RenderingEngineBase;
    using HardwareRenderingEngine = ElvaRo.RenderingEngine11.RenderingEngine11;
    using ElvaRo.WPF.ChartingMVVM;
    using ElvaRo.WPF.ChartingMVVM.Axes;
    using ElvaRo.WPF.ChartingMVVM.Titles;
    using ElvaRo.WPF.ChartingMVVM.Views;
    using ElvaRo.WPF.ChartingMVVM.Views.View3D;
    using ElvaRo.WPF.ChartingMVVM.Views.ViewPie3D;
    using ElvaRo.WPF.ChartingMVVM.Views.ViewPolar;
    using ElvaRo.WPF.ChartingMVVM.Views.ViewSmith;
    using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Threading;
    using System.Collections.Generic;
    using Microsoft.Win32;
    using System.Timers;

    using ColorRD = ElvaRo.RenderingDefinitions.ColorRD;
    using System.Net;
    using System.IO;
    using System.Linq;
    using ViewBase = ElvaRo.WPF.ChartingMVVM.Views.ViewBase;


    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : System.Windows.Controls.ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, System.IDisposable, System.Windows.Markup.IComponentConnector
    {
        /// <summary>
        /// Initialize the chart.
        /// </summary>
        /// <param name="settings">Rendering settings.</param>
        private void InitializeChart(RenderingSettings settings)
        {
            // Registers the chart with the custom weak event manager; the IWeakEventListener
            // implementation on this class receives what that manager delivers.
            CustomWeakEventManager.AddListener(this);

            // A transparent brush, unlike a null Background, still makes the whole WPF element
            // hit-testable for mouse input while painting nothing visible.
            Background = new SolidColorBrush(Colors.Transparent);

            // DPI awareness of the process is read once at construction and cached for later
            // pixel/DIP conversions.
            m_bIsDPIAware = DpiHelper.CheckIsProcessDPIAware();

            OperatingSystem os = Environment.OSVersion;
            // Sets the flag only for OS version 5.1 or 5.2; every other major/minor pair leaves it
            // false.
            m_bIsXP = os.Version.Major == 5 && (os.Version.Minor == 1 || os.Version.Minor == 2);

            m_id = m_iTotalChartCount; // the chart's id (ChartInfo reads it), from the chart count
            // Worked example: with two charts already counted, this chart gets id 2 and the total
            // passed on becomes 3.
            SetTotalChartCount(m_iTotalChartCount = m_iTotalChartCount + 1, false);
            // Counts created charts separately from the total handed to SetTotalChartCount.
            m_iCreatedChartsCount++;

            // Two separate ThemeBasics instances are kept, one for the custom theme and one for
            // the dynamic theme.
            m_CustomDynamicTheme = new LightningChart.ThemeBasics();
            m_DynamicTheme = new LightningChart.ThemeBasics();

            // Render options must exist before the resize timer at the end of this method reads
            // their update interval; settings may be null here.
            CreateRenderOptions(settings);
            Options = new ChartOptions();
            // Loads the XAML-defined content through the IComponentConnector implementation.
            this.InitializeComponent();

            // A null settings object or a missing delegate simply skips the subscription.
            if (settings != null && settings.ChartMessageDelegate != null)
            {
                this.ChartMessage += settings.ChartMessageDelegate;
            }

            // CreateTimer only builds the timer; it is not started here.
            CreateTimer(ref m_timerRenderDeviceRecreater, this.timeFire_ResizeEnd, 500);

            HorizontalScrollBars = new HorizontalScrollBarCollection();
            VerticalScrollBars = new VerticalScrollBarCollection();

            // Routes Windows session changes (lock, logoff, reconnect) to OnSessionSwitch so
            // device state can follow them.
            SystemEvents.SessionSwitch += this.OnSessionSwitch;

            // This stopwatch runs for the chart's lifetime and sets the phase of the two-second
            // blink cycle in OnEffectControllerTick.
            m_effectStopWatch = new System.Diagnostics.Stopwatch();
            m_effectStopWatch.Start();

            // The title may still be null at this point; InvalidateTitleLayout handles that by
            // only clearing the cached position.
            InvalidateTitleLayout();

            // Background fill defaults are applied only during construction, so re-running this
            // method elsewhere keeps an existing fill.
            if (m_bConstructorRunning)
            {
                SetDefaultProperties8();
            }

            // The render-device clear colour is the default background colour stored as an ARGB
            // integer.
            m_iColorRenderDeviceClear = DefaultColors.Background.ToArgb();

            // Views are rebuilt in the order 3D, XY, Polar, Smith, Pie3D; each helper disposes any
            // previous instance first.
            if (m_bConstructorRunning)
            {
                SetDefaultProperties();
                SetDefaultProperties2();
                SetDefaultProperties3();
                SetDefaultProperties4();
                SetDefaultProperties5();
            }

            // Must run after the views exist so the active-view references point at real objects;
            // an unknown chart type leaves m_activeView null.
            SetActiveView(m_chartType);

            if (m_viewXY != null)
            {
                // The minimum size is the sum of the XY view's pixel margins, converted to
                // device-independent units separately for width and height.
                this.MinWidth = DpiHelper.PxToDip(m_viewXY.m_iMarginLeft + m_viewXY.m_iMarginRight, true);
                this.MinHeight = DpiHelper.PxToDip(m_viewXY.m_iMarginTop + m_viewXY.m_iMarginBottom, false);
            }

            // The default title, whose text is LC_NAME, is created only during construction.
            if (m_bConstructorRunning)
            {
                SetDefaultPropertiesTitle();
            }

            this.Loaded += this.OnChartLoaded;

            // Always runs, starting the effect controller timer whether or not the constructor
            // flag is set.
            SetDefaultProperties6();

            // Blink fills are created lazily without an owner and are forced to a solid fill type
            // on every initialisation.
            if (m_fillBlinkOnMap == null)
            {
                m_fillBlinkOnMap = new Fill(null);
            }
            m_fillBlinkOnMap.m_enumGradientFillType = GradientFill.Solid;

            if (m_fillBlinkOnPolarSector == null)
            {
                m_fillBlinkOnPolarSector = new Fill(null);
            }
            m_fillBlinkOnPolarSector.m_enumGradientFillType = GradientFill.Solid;

            MouseEnter += this.OnMouseEnter;
            MouseLeave += this.OnMouseLeave;

            // On Initialized the chart marks the render device for creation and requests a full
            // repaint.
            this.Initialized += this.OnLVCheckerTick;

            MouseWheel += this.OnMouseWheel;

            KeyDown += onKeyDown;
            KeyUp += OnKeyUp;

            // WPF raises manipulation events, including inertia, only when IsManipulationEnabled
            // is true.
            IsManipulationEnabled = true;
            ManipulationInertiaStarting += this.OnInertiaStarting;

            // Falls back to an interval of 10 when no render options exist.
            CreateTimer(ref m_timerResizeUpdate, this.OnChartResizeCompleted, m_renderOptions != null ? m_renderOptions.m_iUpdateOnResizeTimeInterval : 10);

            m_legendBoxLayoutCalculator = new LegendBoxLayoutCalculator();

            // Drawing is enabled last, under the same lock that BeginUpdateChange and
            // EndUpdateChange use, so no render is allowed before setup finishes.
            lock (m_renderingStateLock)
            {
                m_renderingState = RenderingState.DrawingEnabled;
            }

            this.PreviewKeyDown += OnChartKeyUp;
            this.PreviewLostKeyboardFocus += this.OnKeyboardFocusChanging;
            this.PreviewKeyUp += this.OnChartKeyDown;

            UpdateHintText();
            // Scaling timer with interval 35; created but not started here.
            CreateTimer(ref m_scalingTimer, this.OnScalingTimer, 35);

            // Axis segments map an integer key to a list of integers and start empty.
            m_dictAxisSegments = new Dictionary<int, List<int>>();
        }


        #region Create Timer (private)

        /// <summary>
        /// Create timer.
        /// </summary>
        /// <param name="dispatcherTimer">Timer being created.</param>
        /// <param name="handler">Event handler.</param>
        private void CreateTimer(ref DispatcherTimer dispatcherTimer, EventHandler handler, int updateTimeInterval, bool dispater = false)
        {
            // A previous timer is stopped before the reference is replaced so the old instance
            // stops ticking.
            if (dispatcherTimer != null)
            {
                dispatcherTimer.Stop();
            }
            dispatcherTimer = new DispatcherTimer(); // use DispatcherTimer to get UI updates from timers
            dispatcherTimer.Tick += handler;
            
            // TimeSpan ticks are 100 ns, so milliseconds times 10000 gives ticks; for example 35
            // becomes 350000 ticks, which is 35 ms.
            dispatcherTimer.Interval = new TimeSpan(updateTimeInterval * 10000);
           
        }
        #endregion
        /// <summary>
        /// For System.Timers.Timer the argument is multiplied by 1000 into milliseconds, so 10
        /// gives 10000 ms (10 s); Elapsed is raised on a thread-pool thread because no
        /// SynchronizingObject is set here.
        /// </summary>
        private void CreateTimer(ref System.Timers.Timer dispatcherTimer, ElapsedEventHandler handler, int updateTimeInterval, bool dispater = false)
        {
            if (dispatcherTimer != null)
            {
                dispatcherTimer.Stop();
            }
            dispatcherTimer = new System.Timers.Timer();
            dispatcherTimer.Elapsed += handler;
            dispatcherTimer.Interval = (updateTimeInterval *1000);
        }
        void OnScalingTimer(object sender, EventArgs e)
        {
            // On each tick every non-null X axis, then every Y axis, is re-owned by the XY view,
            // and only visible axes whose continuation mode is not None call ScaleContinuation.
            if (m_viewXY != null)
            {
                var _A = m_viewXY.m_listXAxes;
                // A null axis list falls back to tasph<AxisX>.amsyy instead of throwing.
                foreach (AxisX axis in _A ?? global::tasph<AxisX>.amsyy)
                {
                    if (axis != null)
                    {
                        axis.SetSubNodeOwners(m_viewXY);
                    }
                    if (axis != null && axis.m_bVisible && axis.m_scalingContinuation != AxisXYBase.ScalingContinuationEnum.None)
                    {
                        axis.ScaleContinuation();
                    }
                }
            }
            // The Y block also checks the list for null, so its fallback sequence is never
            // reached.
            if (m_viewXY != null && m_viewXY.m_listYAxes != null)
            {
                var _B = m_viewXY.m_listYAxes;
                foreach (AxisY axis in _B ?? global::tasph<AxisY>.amsyy)
                {
                    if (axis != null)
                    {
                        axis.SetSubNodeOwners(m_viewXY);
                    }
                    if (axis != null && axis.m_bVisible && axis.m_scalingContinuation != AxisXYBase.ScalingContinuationEnum.None)
                    {
                        axis.ScaleContinuation();
                    }
                }
            }
        }

        #region Set default properties 

        /// <summary>
        /// Set default values for 3D view.
        /// </summary>
        private void SetDefaultProperties()
        {
            // SetCurrentValue sets the dependency property without replacing any binding on it,
            // keeping the field and the property on the same instance.
            m_view3D?.Dispose();
            m_view3D = new View3D(this);
            SetCurrentValue(View3DProperty, m_view3D);
        }


        /// <summary>
        /// Set default values for XY view.
        /// </summary>
        private void SetDefaultProperties2()
        {
            // Same pattern as the 3D view: dispose the old XY view, create one owned by the chart,
            // publish it through the property.
            m_viewXY?.Dispose();
            m_viewXY = new ViewXY(this);
            SetCurrentValue(ViewXYProperty, m_viewXY);
        }


        /// <summary>
        /// Set default values for Polar view.
        /// </summary>
        private void SetDefaultProperties3()
        {
            // Same replace-and-publish pattern for the Polar view.
            m_viewPolar?.Dispose();
            m_viewPolar = new ViewPolar(this);
            SetCurrentValue(ViewPolarProperty, m_viewPolar);
        }


        /// <summary>
        /// Set default values for Smith view.
        /// </summary>
        private void SetDefaultProperties4()
        {
            // Same replace-and-publish pattern for the Smith view.
            m_viewSmith?.Dispose();
            m_viewSmith = new ViewSmith(this);
            SetCurrentValue(ViewSmithProperty, m_viewSmith);
        }


        /// <summary>
        /// Set default values for Pie3D view.
        /// </summary>
        private void SetDefaultProperties5()
        {
            // Same replace-and-publish pattern for the Pie3D view.
            m_viewPie3D?.Dispose();
            m_viewPie3D = new ViewPie3D(this);
            SetCurrentValue(ViewPie3DProperty, m_viewPie3D);
        }


        /// <summary>
        /// Set default values for the title.
        /// </summary>
        private void SetDefaultPropertiesTitle()
        {
            m_title?.Dispose();
            m_title = new ChartTitle(this);
            // The text is stored in the field and mirrored into TextProperty so both hold the same
            // value.
            m_title.m_strTitleText = LC_NAME;
            m_title.SetCurrentValue(TitleBase.TextProperty, m_title.m_strTitleText);
            SetCurrentValue(TitleProperty, m_title);
        }


        /// <summary>
        /// Disable presents.
        /// </summary>
        public void TweakDisablePresent()
        {
            // Only sets a flag; whatever honours it reads m_bTweakPresentsDisabled.
            m_bTweakPresentsDisabled = true;
        }


        /// <summary>
        /// Enable presents.
        /// </summary>
        public void TweakEnablePresent()
        {
            m_bTweakPresentsDisabled = false;
        }
        #endregion Set default properties


        private void SetDefaultProperties6()
        {
            // The timer is started with interval 10, and its tick handler stops it again at the
            // end of each tick.
            CreateTimer(ref m_effectControllerTimer, this.OnEffectControllerTick, 10);
            m_effectControllerTimer.Start();
        }


        #region CreateRenderOptions (private)
        private void CreateRenderOptions(RenderingSettings settings)
        {
            // Settings may be null when called from SetRenderOptions; headless mode is applied
            // before the options are published through the property.
            m_renderOptions = new RenderOptionsCommon(this, settings);
            onHeadlessModeChange(m_renderOptions.HeadlessMode);


            SetCurrentValue(ChartRenderOptionsProperty, m_renderOptions);
        }
        #endregion

        #region Set default properties ("ChartBackground")

        /// <summary>
        /// Set default values for the chart's background.
        /// </summary>
        private void SetDefaultProperties8()
        {
            m_fillBackground?.Dispose();
            m_fillBackground = new Fill(this);
            // Each call sets the WPF colour and its rendering-side ColorRD counterpart together
            // through the ref parameters.
            ChartTools.SetColorAndUpdateColorRD(ref m_fillBackground.m_colorUI, DefaultColors.Background, ref m_fillBackground.m_color);
            ChartTools.SetColorAndUpdateColorRD(ref m_fillBackground.m_colorGradientUI, DefaultColors.BackgroundGradient, ref m_fillBackground.m_colorGradient);
            // Default background is a radial stretched gradient with direction -45.
            m_fillBackground.m_dGradientDirection = -45;
            m_fillBackground.m_enumGradientFillType = GradientFill.RadialStretched;
            // Fields are mirrored into the dependency properties so bound UI sees the same
            // defaults the renderer uses.
            m_fillBackground.SetCurrentValue(Fill.ColorProperty, m_fillBackground.m_colorUI);
            m_fillBackground.SetCurrentValue(Fill.GradientColorProperty, m_fillBackground.m_colorGradientUI);
            m_fillBackground.SetCurrentValue(Fill.GradientDirectionProperty, m_fillBackground.m_dGradientDirection);
            m_fillBackground.SetCurrentValue(Fill.GradientFillProperty, m_fillBackground.m_enumGradientFillType);
            SetCurrentValue(ChartBackgroundProperty, m_fillBackground);
        }
        #endregion

        #region Event handlers to automatically stop and resume rendering

        /// <summary>
        /// Event handler for session switch event.
        /// </summary>
        /// <param name="sender">Object initiating an event.</param>
        /// <param name="e">Event parameters.</param>
        private void OnSessionSwitch(object sender, SessionSwitchEventArgs e)
        {
            // Session events are ignored entirely in headless mode.
            if (m_bHeadlessMode == false)
            {
                // Disconnect, logoff and lock mark the device unusable with an invalid session and
                // stop the device recreation timer.
                if (e.Reason == SessionSwitchReason.ConsoleDisconnect ||
                    e.Reason == SessionSwitchReason.RemoteDisconnect ||
                    e.Reason == SessionSwitchReason.SessionLogoff ||
                    e.Reason == SessionSwitchReason.SessionLock)
                {
                    m_deviceState = DeviceState.DeviceNotAvailableSessionInvalid;
                    m_timerRenderDeviceRecreater?.Stop();
                }
                else if (e.Reason == SessionSwitchReason.ConsoleConnect ||
                         e.Reason == SessionSwitchReason.RemoteConnect ||
                         e.Reason == SessionSwitchReason.SessionLogon ||
                         e.Reason == SessionSwitchReason.SessionUnlock)
                {
                    // Connect, logon and unlock mark the session valid but the device still
                    // unavailable, reset the remote desktop vendor id to 0 and start data
                    // recovery; other reasons are ignored.
                    m_deviceState = DeviceState.DeviceNotAvailableSessionValid;
                    m_rd?.SetRemoteDeskTopVendorId(0);
                    BeginDataRecovery();
                }
            }
        }

        private void UpdateIndicators()
        {
            // XY charts reset the XY view; 3D and Pie3D reset m_activeView3D; Polar and Smith
            // reset nothing.
            if (this.m_chartType == ActiveView.ViewXY && m_viewXY != null)
            {
                this.m_viewXY.ResetViewPanAndRotateState();
            }
            else if (this.m_chartType == ActiveView.View3D || this.m_chartType == ActiveView.ViewPie3D)
            {
                this.m_activeView3D?.ResetViewPanAndRotateState();
            }
        }

        /// <summary>
        /// Event handler for version check timer tick.
        /// </summary>
        /// <param name="sender">Object initating the event.</param>
        /// <param name="e">Event parameters.</param>
        private void OnLVCheckerTick(object sender, EventArgs e)
        {
            // Flags the render device for creation; FullRepaint then acts on the pending flag.
            m_bDeviceCreatePending = true;
            FullRepaint();
        }

        public string RTK(string sProvider)
        {
            // Any license state other than 0 returns an empty string without a network call.
            int _licenseState = -1;
            _CheckLicense(out _licenseState);
            if (_licenseState != 0) { return ""; }

            // The URL is StringTable entry 9270 followed by sProvider; the request times out after
            // 3500 ms.
            WebRequest req = System.Net.WebRequest.Create(StringTable.Get(9270) + sProvider);
            req.Timeout = 3500;
            try
            {
                System.Net.WebResponse resp = req.GetResponse();
                // A non-HTTP response makes this cast throw, which the catch below turns into the
                // fallback result.
                Console.WriteLine(((System.Net.HttpWebResponse)resp).StatusDescription);

                string sCommunityID = "";
                using (Stream data = resp.GetResponseStream())
                    sCommunityID = new StreamReader(data).ReadToEnd();
                resp.Close();
                return sCommunityID;

            }
            catch (Exception)

            {
            }

            // Any failure in the request or read returns StringTable entry 9341 instead.
            return StringTable.Get(9341);

        }
        #endregion

        #region Public methods


        #region SetParentWindow

        /// <summary>
        /// Set parent window.
        /// </summary>
        /// <param name="hwnd">Parent window.</param>
        public void SetParentWindow(IntPtr hwnd)
        {
            // The stored handle is returned by GetParentWindow only while the control has no
            // logical parent.
            m_parentHwnd = hwnd;
        }



        /// <summary>
        /// Get parent window.
        /// </summary>
        public IntPtr GetParentWindow()
        {
            // No parent gives the stored handle, a Window parent gives that window's HWND, and any
            // other parent gives IntPtr.Zero even if a handle was stored.
            if (Parent == null)
            {
                return m_parentHwnd;
            }
            else if (Parent is Window)
            {
                return (new System.Windows.Interop.WindowInteropHelper(Parent as System.Windows.Window)).Handle;
            }
            return IntPtr.Zero;
        }
        #endregion


        #endregion


        #region OnTick

        /// <summary>
        /// On timer tick, update some properties of the chart. Updates background of the chart.
        /// </summary>
        /// <param name="sender">Object initiating an event.</param>
        /// <param name="e">Event parameters.</param>
        private void OnEffectControllerTick(object sender, EventArgs e)
        {
            // Ticks that arrive while the chart is being disposed do nothing.
            if (m_bDisposing)
            {
                return;
            }

            // Maps the stopwatch onto 0–100 over a 2000 ms period; for example 2500 ms gives 500 %
            // 2000 = 500, then 100 * 500 / 2000 = 25.
            double dTimeInMillisecs = 100.0 * (m_effectStopWatch.ElapsedMilliseconds % 2000) / 2000;
            // First half of the cycle fades start to stop with factor 0–100; at 25 the factor is
            // 50, halfway through the fade.
            if (dTimeInMillisecs <= 50)
            {
                m_colorBlinkGradient = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.BlinkGradientStart).CalculateGradient(ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.BlinkGradientStop), dTimeInMillisecs * 2);
                m_colorFillBlinkOnMap = ColorRD.Black.CalculateGradient(ColorRD.White, dTimeInMillisecs * 2);
                m_colorFillBlinkOnHighLowSeries = ColorRD.Black.CalculateGradient(ColorRD.White, dTimeInMillisecs * 2);
                m_colorFillBlinkOnPolygonSeries = ColorRD.Black.CalculateGradient(ColorRD.White, dTimeInMillisecs * 2);
                m_colorBlinkOnSeriesXY = ColorRD.Black.CalculateGradient(ColorRD.White, dTimeInMillisecs * 2);
                m_colorFillBlinkOnPolarSector = ColorRD.Black.CalculateGradient(ColorRD.White, dTimeInMillisecs * 2);
            }
            else
            {
                // Second half fades back; at 75 the factor is (75 - 50) * 2 = 50, so the colours
                // form a triangle wave over the two seconds.
                m_colorBlinkGradient = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.BlinkGradientStop).CalculateGradient(ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.BlinkGradientStart), (dTimeInMillisecs - 50) * 2);
                m_colorFillBlinkOnMap = ColorRD.White.CalculateGradient(ColorRD.Black, (dTimeInMillisecs - 50) * 2);
                m_colorFillBlinkOnHighLowSeries = ColorRD.White.CalculateGradient(ColorRD.Black, (dTimeInMillisecs - 50) * 2);

                m_colorFillBlinkOnPolygonSeries = ColorRD.White.CalculateGradient(ColorRD.Black, (dTimeInMillisecs - 50) * 2);
                m_colorBlinkOnSeriesXY = ColorRD.White.CalculateGradient(ColorRD.Black, (dTimeInMillisecs - 50) * 2);
                m_colorFillBlinkOnPolarSector = ColorRD.White.CalculateGradient(ColorRD.Black, (dTimeInMillisecs - 50) * 2);
            }

            // Each blink colour gets its alpha from SWP_HIDEWINDOW; m_colorBlinkGradient keeps its
            // computed alpha.
            m_colorFillBlinkOnMap = ColorRD.FromArgb(SWP_HIDEWINDOW, m_colorFillBlinkOnMap);
            m_colorFillBlinkOnHighLowSeries = ColorRD.FromArgb(SWP_HIDEWINDOW, m_colorFillBlinkOnHighLowSeries);
            m_colorFillBlinkOnPolygonSeries = ColorRD.FromArgb(SWP_HIDEWINDOW, m_colorFillBlinkOnPolygonSeries);
            m_colorBlinkOnSeriesXY = ColorRD.FromArgb(SWP_HIDEWINDOW, m_colorBlinkOnSeriesXY);
            m_colorFillBlinkOnPolarSector = ColorRD.FromArgb(SWP_HIDEWINDOW, m_colorFillBlinkOnPolarSector);

            // Save cursor
            if (Cursor != MouseCursors.Default)
            {
                m_cursorStoredByEffectTimer = Cursor;
            }
            else
            {
                m_cursorStoredByEffectTimer = null;
            }
            m_effectControllerTimer.Stop();

            // A repaint is requested only while drawing is enabled, so ticks inside
            // BeginUpdate/EndUpdate pairs skip it.
            if (m_renderingState == RenderingState.DrawingEnabled)
            {
                _MessageCountDeploymentKeyUpdate();
            }
        }
        #endregion

        #region Properties



        /// <summary>
        /// Gets rendering engine associated with chart.
        /// </summary>
        internal IRenderingEngine RenderEngine
        {
            get   
            {
                // Returns whichever engine is current; EnableOrDisableGDI can switch this between
                // the original and the GDI engine.
                return m_rd;
            }
        }
        #endregion

        #region Private properties
        /// <summary>
        /// Set background of the chart.
        /// </summary>
        /// <param name="fillBackground"></param>
        private void SetFillBackground(Fill fillBackground)
        {
            // Reassigning the same instance does not dispose it; null is accepted and leaves the
            // chart without a background fill.
            if (m_fillBackground != null && m_fillBackground != fillBackground)
            {
                m_fillBackground.Dispose();
            }
            m_fillBackground = fillBackground;
            if (m_fillBackground != null)
            {
                m_fillBackground.SetSubNodeOwners(this);
            }
        }


        /// <summary>
        /// Set title of the chart.
        /// </summary>
        /// <param name="titleStyle"></param>
        private void SetTitle(ChartTitle titleStyle)
        {
            // Same dispose-if-different rule as the background; the title layout is invalidated so
            // the next render measures it again.
            if (m_title != null && m_title != titleStyle)
            {
                m_title.Dispose();
            }
            m_title = titleStyle;
            if (m_title != null)
            {
                m_title.SetSubNodeOwners(this);
            }
            InvalidateTitleLayout();
        }

        /// <summary>
        /// Set XY view.
        /// </summary>
        /// <param name="viewXY"></param>
        private void SetViewXY(ViewXY viewXY)
        {
            // Reassigning the current XY view returns at once, so it is neither disposed nor
            // initialised again.
            if (viewXY == m_viewXY)
            {
                return;
            }
            if (m_viewXY != null && m_viewXY != viewXY)
            {
                m_viewXY.Dispose();
            }
            m_viewXY = viewXY;
            if (m_viewXY != null)
            {
                // Initialisation errors are swallowed, and SetActiveView still runs afterwards; a
                // null view skips both.
                try
                {
                    m_viewXY.Initialize();
                    m_viewXY.SetSubNodeOwners(this);
                    ReleaseAssets(false);
                }
                catch
                {
                }

                SetActiveView(m_chartType);
            }
        }


        /// <summary>
        /// Set Polar view.
        /// </summary>
        /// <param name="viewPolar"></param>
        private void SetViewPolar(ViewPolar viewPolar)
        {
            // Unlike SetViewXY there is no same-instance shortcut, so passing the current Polar
            // view runs Initialize again.
            if (m_viewPolar != null && m_viewPolar != viewPolar)
            {
                m_viewPolar.Dispose();
            }
            m_viewPolar = viewPolar;
            if (m_viewPolar != null)
            {
                try
                {
                    m_viewPolar.Initialize();
                    m_viewPolar.SetSubNodeOwners(this);
                    ReleaseAssets(false);
                }
                catch (Exception)
                {
                }

                SetActiveView(m_chartType);
            }
        }


        /// <summary>
        /// Set Smith view.
        /// </summary>
        /// <param name="viewSmith"></param>
        private void SetViewSmith(ViewSmith viewSmith)
        {
            // Same swap, initialise and re-activate sequence for the Smith view.
            if (m_viewSmith != null && m_viewSmith != viewSmith)
            {
                m_viewSmith.Dispose();
            }
            m_viewSmith = viewSmith;
            if (m_viewSmith != null)
            {
                try
                {
                    m_viewSmith.Initialize();
                    m_viewSmith.SetSubNodeOwners(this);
                    ReleaseAssets(false);
                }
                catch (Exception)
                {
                }

                SetActiveView(m_chartType);
            }
        }


        /// <summary>
        /// Set 3D view.
        /// </summary>
        /// <param name="view3D"></param>
        private void SetView3D(View3D view3D)
        {
            // Same sequence for the 3D view; View3D also serves as m_activeView3D for every chart
            // type except Pie3D.
            if (m_view3D != null && m_view3D != view3D)
            {
                m_view3D.Dispose();
            }
            m_view3D = view3D;
            if (m_view3D != null)
            {
                try
                {
                    m_view3D.Initialize();
                    m_view3D.SetSubNodeOwners(this);
                    ReleaseAssets(false);
                }
                catch (Exception)
                {
                }
                SetActiveView(m_chartType);
            }
        }


        /// <summary>
        /// Set Pie3D view.
        /// </summary>
        /// <param name="viewPie3D"></param>
        private void SetViewPie3D(ViewPie3D viewPie3D)
        {
            // Same sequence for the Pie3D view, which becomes m_activeView3D only when the chart
            // type is Pie3D.
            if (m_viewPie3D != null && m_viewPie3D != viewPie3D)
            {
                m_viewPie3D.Dispose();
            }
            m_viewPie3D = viewPie3D;
            if (m_viewPie3D != null)
            {
                try
                {
                    m_viewPie3D.Initialize();
                    m_viewPie3D.SetSubNodeOwners(this);
                    ReleaseAssets(false);
                }
                catch (Exception)
                {
                }
                SetActiveView(m_chartType);
            }
        }

        /// <summary>
        /// Set active view.
        /// </summary>
        /// <param name="viewType"></param>
        private void SetActiveView(ActiveView viewType)
        {
            // The type is stored before the update bracket, so m_chartType changes even if later
            // steps fail.
            m_chartType = viewType;
            // Suspends drawing; the finally block always ends the update with a repaint, also
            // after a swallowed exception.
            BeginUpdateChange();
            try
            {
                OnLostFocus();
                switch (m_chartType)
                {
                    case ActiveView.View3D:
                        m_activeView3D = m_view3D;
                        m_activeView = m_view3D;
                        break;
                    case ActiveView.ViewPie3D:
                        m_activeView3D = m_viewPie3D;
                        m_activeView = m_viewPie3D;
                        break;
                    case ActiveView.ViewXY:
                        m_activeView3D = m_view3D;
                        m_activeView = m_viewXY;
                        break;
                    case ActiveView.ViewPolar:
                        m_activeView3D = m_view3D;
                        m_activeView = m_viewPolar;
                        break;
                    case ActiveView.ViewSmith:
                        m_activeView3D = m_view3D;
                        m_activeView = m_viewSmith;
                        break;
                    default:
                        m_activeView3D = m_view3D;
                        m_activeView = null;
                        break;
                }
                // On the hardware engine QLAA follows the 2D line anti-aliasing setting for View2D
                // views and the 3D setting otherwise.
                if (m_rd != null && m_rd is HardwareRenderingEngine)
                {
                    (m_rd as HardwareRenderingEngine).QLAA = (m_activeView is View2D ? m_renderOptions.m_LineAAType2D : m_renderOptions.m_LineAAType3D) == LineAntiAliasingType.QLAA;
                }
                UpdateHintText();
                NotifySizeChanged();
                if (m_rdGDI != null)
                {
                    // Clip optimisation in the GDI engine is turned off while a round view is
                    // active and on for every other view.
                    m_reGDI.AllowClipOptimization = !(m_activeView is ElvaRo.WPF.ChartingMVVM.Views.ViewRound.ViewRoundBase);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                ReleaseAssets(false);
                EndUpdateChange(true);
            }
        }


        /// <summary>
        /// Sets chart options. Chart options determines actions that user is allowed to perform.
        /// </summary>
        /// <param name="chartOptions"></param>
        private void SetOptions(ChartOptions chartOptions)
        {
            // A different previous options object is disposed; passing null creates fresh options
            // owned by the chart and publishes them.
            if (m_chartOptions != null && m_chartOptions != chartOptions)
            {
                m_chartOptions.Dispose();
            }
            m_chartOptions = chartOptions;
            if (m_chartOptions == null)
            {
                m_chartOptions = new ChartOptions(this);
                SetCurrentValue(OptionsProperty, m_chartOptions);
            }
            else
            {
                m_chartOptions.SetSubNodeOwners(this);
            }
        }


        /// <summary>
        /// Set render options.
        /// </summary>
        /// <param name="renderOptions"></param>
        private void SetRenderOptions(RenderOptionsCommon renderOptions)
        {
            // The same instance returns at once; otherwise the old options are disposed before the
            // new ones are taken.
            if (renderOptions == m_renderOptions)
            {
                return;
            }
            if (m_renderOptions != null)
            {
                m_renderOptions.Dispose();
            }
            m_renderOptions = renderOptions;
            if (m_renderOptions != null)
            {
                // Headless mode handling runs only when the new options change it.
                if (m_renderOptions.HeadlessMode != m_bHeadlessMode)
                {
                    onHeadlessModeChange(m_renderOptions.HeadlessMode);
                }
                // Clearing this flag makes the options apply to the render device again.
                m_renderOptions.m_bRenderOptionsAlreadySetToDevice = false;
                m_renderOptions.SetSubNodeOwners(this);
            }
            else
            {
                // A null value is replaced by default options built without settings.
                CreateRenderOptions(null);
            }
        }
        #endregion


        #region GDI ViewRound+ViewXY


        /// <summary>
        /// Enable or disable GDI mode for ViewRound ViewXY.
        /// </summary>
        private void EnableOrDisableGDI()
        {
            // GDI is used only for XY or round views, when XY render options request GDI rendering
            // or the trigger flag is set.
            m_bUseGDI = false;
            if (m_activeView is ViewXY || m_activeView is ElvaRo.WPF.ChartingMVVM.Views.ViewRound.ViewRoundBase)
            {
                if (m_renderOptions.m_renderOptionsViewXY != null)
                {
                    m_bUseGDI = m_renderOptions.m_renderOptionsViewXY.m_bGDIRendering || m_bTriggerGDIRender;
                }
            }
            // The rendering state is saved because freeing resources and releasing assets run
            // between engine changes, and it is restored afterwards.
            if (m_bUseGDI && m_rd != m_reGDI && m_rd != null)
            {
                var _state = m_renderingState;
                FreeUnmanagedResources(ElvaRo.Common.InternalEnums.FreeDrawDataReason.EngineChanged);
                ReleaseAssets(true);
                // The original engine is parked in m_OrgEngine so the switch back can restore it.
                m_OrgEngine = m_rd;
                m_rd = m_reGDI;
                setFontMeasurer(null);
                m_renderingState = _state;  // State returns back after change..
            }
            else
            {
                // Switching back happens only when GDI is off and an engine was parked earlier.
                if (!m_bUseGDI && m_OrgEngine != null)
                {
                    // A GDI engine retargeted away from the form is set back to it first; after a
                    // print pass the saved rendering properties are restored.
                    if (m_reGDI.destination != ElvaRo.Common.InternalEnums.Destination.Form)
                    {
                        if (m_reGDI.destination == ElvaRo.Common.InternalEnums.Destination.Print)
                        {
                            RestoreAfterPrint();
                        }
                        m_reGDI.destination = ElvaRo.Common.InternalEnums.Destination.Form;
                    }

                    FreeUnmanagedResources(ElvaRo.Common.InternalEnums.FreeDrawDataReason.EngineChanged);
                    ReleaseAssets(true);
                    // After the original engine is restored the parking slot is cleared, so a
                    // second call does nothing until GDI is enabled again.
                    m_rd = m_OrgEngine;
                    m_OrgEngine = null;
                    setFontMeasurer(null);
                }

            }
        }


        /// <summary>
        /// Gets the chart's version.
        /// </summary>
        [DescriptionAttribute("Version information about the product.")]
        [CategoryAttribute("Chart")]
        public string Version
        {
            get
            {
                string _sVersion, sConfig;
                ChartTools.GetAssemblyInfo(this, out _sVersion, out sConfig);
                // Combines the assembly version and configuration through format string entry
                // 9626.
                return string.Format(StringTable.Get(9626), _sVersion, sConfig);
            }
        }

        /// <summary>
        /// Gets the currently active view object.
        /// </summary>
        [DescriptionAttribute("Currently active view object.")]
        public ViewBase ActiveViewObject
        {
            get
            {
                return m_activeView;
            }
        }
        #endregion

        #region Update Handling
        /// <summary>
        /// Get number of beginupdate calls missing
        /// </summary>
        /// <returns></returns>
        public int GetBeginUpdateCount()
        {
            // Internal count, including brackets opened by the chart itself, such as in
            // SetActiveView.
            return m_iBeginEndUpdateCount;
        }

        /// <summary>
        /// Public accessor for beginupdatepublic call count
        /// </summary>
        public int GetBeginUpdateCountPublic()
        {
            return m_iBeginEndUpdateCountPublic;
        }

        /// <summary>
        /// Reset the beginupdatecount
        /// </summary>
        public void ResetBeginUpdateCount()
        {
            // Zeroes only the internal count; the public count and the rendering state are left as
            // they are.
            lock (m_renderingStateLock)
            {
                m_iBeginEndUpdateCount = 0;
            }
        }

        /// <summary>
        /// Begins update process
        /// </summary>
        public void BeginUpdate()
        {
            // A public begin raises both the internal count, through BeginUpdateChange, and the
            // public count.
            BeginUpdateChange();
            m_iBeginEndUpdateCountPublic++;
        }

        internal void BeginUpdateChange()
        {
            lock (m_renderingStateLock)
            {
                // Only an enabled state is switched off, so any other rendering state is preserved
                // through the bracket.
                if (m_renderingState == RenderingState.DrawingEnabled)
                {
                    m_renderingState = RenderingState.DrawingDisabled;
                }
                CheckBeginUpdateDuration();
                m_iBeginEndUpdateCount++;
            }
        }

        /// <summary>
        /// Marks the end of update process, peripherals may re-render and data sets may re-paint
        /// </summary>
        public void EndUpdate()
        {
            m_iBeginEndUpdateCountPublic--;
            EndUpdateChange(true);
        }

        internal void EndUpdateChange(bool repaint = true)
        {
            lock (m_renderingStateLock)
            {
                m_iBeginEndUpdateCount--;
                // Drawing is re-enabled on this call whatever the remaining count is; the count
                // does not gate it.
                if (m_renderingState == RenderingState.DrawingDisabled)
                {
                    m_renderingState = RenderingState.DrawingEnabled;
                }
            }
            CheckBeginUpdateDuration();
            // For example, an end without a begin takes the count from 0 to -1 and throws, after
            // the state has already been updated.
            if (m_iBeginEndUpdateCount < 0)
                throw new ChartException(this, MessageType.BeginUpdateEndUpdateCallCountMismatch, StringTable.Get(9488), true);
            // Repaints only when requested and no effects are active.
            if (m_iActiveEffectCount == 0 && repaint)
            {
                _MessageCountDeploymentKeyUpdate();
            }
        }

        private void CheckBeginUpdateDuration()
        {
            // The stopwatch is created on first use.
            if (this.m_swRenderingGap == null)
            {
                this.m_swRenderingGap = new System.Diagnostics.Stopwatch();
            }
            // With no open public update the gap timer restarts and the warning is re-armed.
            if (m_iBeginEndUpdateCountPublic == 0)
            {
                m_swRenderingGap.Restart();
                m_bIsRenderGapWarningEmitted = false;
            }
            else
            {
                // While public updates stay open longer than m_iMaxRenderingGap ms, one warning is
                // sent with the open count and the elapsed time, and no more until the count
                // returns to zero.
                if (!m_bIsRenderGapWarningEmitted)
                {
                    long lDurationInMSec = m_swRenderingGap.ElapsedMilliseconds;
                    if (lDurationInMSec > m_iMaxRenderingGap)
                    {
                        HandleChartMessage(MessageSeverity.Warning, MessageType.BeginUpdateEndUpdateCallCountMismatch, this, string.Format(StringTable.Get(9588), m_iBeginEndUpdateCountPublic, lDurationInMSec), null, false, null);
                        m_bIsRenderGapWarningEmitted = true;
                    }
                }
            }
        }

        #endregion


        /// <summary>
        /// Mark the title for update
        /// </summary>
        internal void InvalidateTitleLayout()
        {
            // Clearing the cached position, emptying the measured rectangle and setting the size
            // to -1 forces the title to be measured again.
            m_titlePosition = null;
            if (m_title != null)
            {
                m_title.m_rectTextMeasured = ElvaRo.RenderingDefinitions.RectangleRD.Empty;
                m_title.m_fAxisTitleSize = -1;
            }
        }
    }


}

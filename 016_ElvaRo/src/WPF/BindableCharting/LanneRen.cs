/*
 * Partial code of the chart control that builds its initial state and reacts to window, session
 * and rendering-engine events. The constructor calls Construct, which creates render options,
 * default options, the five views, title, background, timers and input handlers, and enables
 * drawing only at the end. DPI changes, session switches and engine messages update the stored
 * DPI, device state and drawn data, then either ask for a repaint or schedule recreation of the
 * rendering device. A 10 ms dispatcher timer computes the blinking effect colors from a stopwatch
 * and draws once per start. The private Set* methods dispose the replaced child, take ownership of
 * the new one and, for views, call SetActiveView to choose the active view.
 */
using System;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.BindableCharting
{
    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : System.Windows.Controls.ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        #region Public methods

        /// <summary>
        /// DPI changed event is generated when Windows OS notifies LanneRen that new value of dpi setting has been selected for the monitor (by the person or system/driver configuration).
        /// 
        /// For relevant information see MSDN documentation for "WM_DPICHANGED".
        /// </summary>
        private unsafe void HandleWMDPIChangedEvent(IntPtr hWnd, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Both old values are kept so the change test below can compare them with what
            // UpdateDPI produces.
            float oldDpi = m_fDPIXCoeff;
            float oldMonitorDpi = m_fDPIFromMonitor;

            // For WM_DPICHANGED the low word of wParam carries the new X DPI of the monitor.
            // UpdateDPI then derives the coefficient from it.
            m_fDPIFromMonitor = LoWord(wParam.ToInt32());
            UpdateDPI();

            // The resize stays off unless chart options exist and allow it.
            bool allowDpiChangeInduceWindowResize = false;
            if (m_chartOptions != null)
            {
                allowDpiChangeInduceWindowResize = m_chartOptions.m_bAllowDPIChangeInduceWindowResize;
            }
            // A change in either the raw monitor DPI or the derived coefficient counts. When both
            // match, the event handler and the resize are skipped, but draw data is still freed
            // and a render is still requested.
            bool dpiChanged = m_fDPIFromMonitor != oldMonitorDpi || oldDpi != m_fDPIXCoeff;

            // Cached draw data is freed whether or not the DPI changed, so the next frame is built
            // again at the current scale.
            FreeAllDrawData(true);
            UpdatePixelOffset();

            // Stays true unless the window is actually repositioned below. Only in that case is
            // the render request at the end skipped.
            bool dpiChangeHandled = true;
            if (dpiChanged)
            {
                if (OnDPIChanged != null)
                {
                    // The handler gets the monitor DPI as both its X and its Y DPI. It can clear
                    // allowDpiChangeInduceWindowResize to stop the resize below.
                    OnDPIChanged(this, m_fDPIFromMonitor, m_fDPIFromMonitor, ref allowDpiChangeInduceWindowResize);
                }
                // handled is set whenever the resize is allowed, even if lParam gives no
                // rectangle.
                if (allowDpiChangeInduceWindowResize)
                {
                    // For WM_DPICHANGED, lParam points to the suggested new window rectangle in
                    // screen coordinates. Width and height come from its edges: left 100 and right
                    // 900 give a width of 800.
                    RECT* newSize = (RECT*)lParam;
                    if (newSize != null)
                    {
                        SetWindowPos(hWnd, 0, newSize->left, newSize->top, newSize->right - newSize->left, newSize->bottom - newSize->top, (uint)(SWP_NOZORDER | SWP_NOACTIVATE | SWP_NOOWNERZORDER));
                        dpiChangeHandled = false;
                    }
                    handled = true;
                }

            }

            // Reached with a true value when the DPI did not change, when the resize was not
            // allowed, or when lParam was null.
            if (dpiChangeHandled)
            {
                RequestRenderingWpf();
            }

        }

        #endregion
        #region private ctor

        /// <summary>
        /// Creates the chart with the given rendering settings (null = defaults). m_bConstructorRunning is set while
        /// Construct runs, so rendering requests made during construction are skipped.
        /// </summary>
        public LightningChart(RenderingSettings renderingSettings)
        {
            // The flag stays true for the whole of Construct, and that method checks it before
            // creating the background, views and title.
            m_bConstructorRunning = true;
            Construct(renderingSettings);
            m_bConstructorRunning = false;
        }

        /// <summary> Common constructor.  </summary>
        private void Construct(RenderingSettings renderingSettings)
        {
            // The chart registers itself as a weak-event listener; the class implements
            // IWeakEventListener.
            ElvaRo.Licensing.CustomWeakEventManager.AddListener(this);

            // Set transparent background initially. This is used to avoid WPF "black flash" while control is initializing.
            Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Transparent);

            // Whether the process is DPI aware is queried once here and stored.
            m_bIsDPIAware = DpiHelper.CheckIsProcessDPIAware();

            OperatingSystem os = System.Environment.OSVersion;
            // The flag is true only for Windows version 5.1 or 5.2.
            m_bIsXP = os.Version.Major == 5 && (os.Version.Minor == 1 || os.Version.Minor == 2);

            // The ID is the count before this chart is added. If three charts exist, this one gets
            // ID 3 and the total becomes 4.
            m_iID = m_iTotalChartCount;
            UpdateTotalChartCount(m_iTotalChartCount = m_iTotalChartCount + 1, false);
            m_iCreatedChartsCount++;

            // Two separate ThemeBasics instances are created: a custom one and a dynamic one.
            m_CustomDynamicTheme = new ThemeBasics();
            m_DynamicTheme = new ThemeBasics();

            CreateRenderOptions(renderingSettings);// This must come before InitializeComponent();
            Options = new ChartOptions();
            InitializeComponent();

            
            // A message delegate from the rendering settings is attached only when both the
            // settings and the delegate are non-null.
            if (renderingSettings != null && renderingSettings.ChartMessageDelegate != null)
            {
                ChartMessage += renderingSettings.ChartMessageDelegate;
            }

            // setup timer that periodically tries to recreate rendering device if it has failed for some reason.
            SetupTimer(ref m_timerRenderDeviceRecreater, new EventHandlerDelegate(m_timerRenderDeviceRecreater_Tick), 500);

            // Both scroll bar collections start empty.
            HorizontalScrollBars = new HorizontalScrollBarCollection();
            VerticalScrollBars = new VerticalScrollBarCollection();

            // The session switch handler updates the device state when the session is locked,
            // unlocked, connected or disconnected.
            Microsoft.Win32.SystemEvents.SessionSwitch += new Microsoft.Win32.SessionSwitchEventHandler(this.SystemEvents_SessionSwitch);

            // The stopwatch runs for the chart's lifetime. The effect timer reads its elapsed
            // milliseconds to place the blink cycle.
            m_effectStopWatch = new System.Diagnostics.Stopwatch();
            m_effectStopWatch.Start();


            // The core count is lowered to the affinity count when that count is positive and
            // smaller. For example, 8 processors with an affinity count of 2 give 2, while an
            // affinity count of 0 keeps 8.
            m_iCoreCount = System.Environment.ProcessorCount;
            int processorCountFromAffinity = GetProcessorCountFromAffinity();
            if (processorCountFromAffinity > 0 && processorCountFromAffinity < m_iCoreCount)
            {
                m_iCoreCount = processorCountFromAffinity;
            }

            ResetTitlePosition();

            if (m_bConstructorRunning)
            {
                CreateFillBackground();
            }

            // The device clear color starts as the default background color in ARGB form.
            m_iColorRenderDeviceClear = DefaultColors.Background.ToArgb();

            m_fillBlinkOnPolygon = new Fill(null);

            if (m_bConstructorRunning)
            {
                CreateView3D();
                CreateViewXY();
                CreateViewPolar();
                CreateViewSmith();
                CreateViewPie3D();
            }

            // m_chartType is not set in this method, so the active view comes from its value at
            // this point.
            SetActiveView(m_chartType);

            // The minimum size is the sum of the XY view's margins, converted from pixels to
            // device-independent units, so the control cannot shrink below its margins.
            if (m_viewXY != null)
            {
                MinWidth = DpiHelper.PxToDip(m_viewXY.m_iMarginLeft + m_viewXY.m_iMarginRight, true);
                MinHeight = DpiHelper.PxToDip(m_viewXY.m_iMarginTop + m_viewXY.m_iMarginBottom, false);
            }

            if (m_bConstructorRunning)
            {
                CreateTitle();
            }

            Loaded += new System.Windows.RoutedEventHandler(this.ControlLoadedWPF);

            // This also starts the effect timer. The SetupTimer calls here only create timers and
            // do not start them.
            CreateEffectControllerTimer();

            // The draw and resize delegates are created once and kept in fields.
            m_delegateDrawChart = new DrawChartDelegate(DrawChart);
            m_onResizeDelegate = new OnResizeDelegate(DoResize);

            // Each blink fill is created only if it is missing, and is then forced to a solid
            // fill.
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

            MouseEnter += new System.Windows.Input.MouseEventHandler(this.LanneRen_MouseEnter);
            MouseLeave += new System.Windows.Input.MouseEventHandler(this.LanneRen_MouseLeave);

            Initialized += new System.EventHandler(this.LanneRen_Initialized);

            this.MouseWheel += new System.Windows.Input.MouseWheelEventHandler(this.LanneRen_MouseWheel);

            KeyDown += new System.Windows.Input.KeyEventHandler(OnKeyDown);
            KeyUp += new System.Windows.Input.KeyEventHandler(OnKeyUp);

            // Manipulation is enabled so touch gestures reach the control, and inertia is handled
            // by OnManipulationInertiaStarting.
            IsManipulationEnabled = true;
            ManipulationInertiaStarting += new System.EventHandler<System.Windows.Input.ManipulationInertiaStartingEventArgs>(OnManipulationInertiaStarting);

            // The resize update interval comes from the render options. The fallback of 10 ms
            // applies only when the options are null.
            SetupTimer(ref m_timerResizeUpdate, new EventHandlerDelegate(m_timerResizeUpdate_Tick), m_renderOptions != null ? m_renderOptions.m_iUpdateOnResizeTimeInterval : 10);

            m_legendBoxLayoutCalculator = new ElvaRo.WPF.BindableCharting.Views.LegendBoxLayoutCalculator();

            // The state is written under the rendering-state lock. DrawingEnabled is set only
            // here, near the end of setup, and the effect timer draws only in this state.
            lock (m_renderingStateLock)
            {
                m_renderingState = RenderingState.DrawingEnabled;
            }

            this.PreviewKeyDown += new System.Windows.Input.KeyEventHandler(this.LanneRen_PreviewKeyDown);
            this.PreviewLostKeyboardFocus += new System.Windows.Input.KeyboardFocusChangedEventHandler(this.LanneRen_PreviewLostKeyboardFocus);
            this.PreviewKeyUp += new System.Windows.Input.KeyEventHandler(this.LanneRen_PreviewKeyUp);

            UpdateHintText();
            // The scaling timer ticks every 35 ms once started; each tick advances axis scaling
            // continuations.
            SetupTimer(ref m_scalingTimer, new EventHandlerDelegate(this.ScalingTimerTickEventHandler), 35);

            m_listTextsDrawAnnotationsXY = new System.Collections.Generic.List<RenderingDefinitions.BatchTextDrawItem>();
            m_dictAxisSegments = new System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<int>>();
            m_touchPointContainer = new TouchPointContainer(2);
        }

        /// <summary>
        /// Creates a timer with given tick handler and interval.
        ///
        /// Important notes:
        ///  - WPF internally uses DispatcherTimer so it used here.
        /// </summary>
        private void SetupTimer(ref System.Windows.Threading.DispatcherTimer timer, EventHandlerDelegate eventHandler, int intervalInMs, bool runOnce = false)
        {
            // An existing timer is stopped before the field is replaced. The new timer is created
            // but not started, so callers must call Start. runOnce is not read.
            if (timer != null)
            {
                timer.Stop();
            }
            timer = new System.Windows.Threading.DispatcherTimer();
            timer.Tick += new EventHandler(eventHandler.Invoke);
            // The interval is built from ticks at 10,000 per millisecond, so 35 ms becomes 350,000
            // ticks.
            timer.Interval = new TimeSpan(intervalInMs * TimeSpan.TicksPerMillisecond);
        }

        /// <summary>
        /// Same pattern for System.Timers.Timer, whose Elapsed event is raised on a thread-pool
        /// thread rather than on the dispatcher. The interval is set directly in milliseconds.
        /// </summary>
        private void SetupTimer(ref System.Timers.Timer timer, System.Timers.ElapsedEventHandler eventHandler, int intervalInMs, bool runOnce = false)
        {
            if (timer != null)
            {
                timer.Stop();
            }
            timer = new System.Timers.Timer();
            timer.Elapsed += eventHandler;
            timer.Interval = intervalInMs;
        }

        /// <summary> Timer for XY scaling </summary>
        private void ScalingTimerTickEventHandler(Object sender, EventArgs e)
        {
            // Each tick first sets the XY view as owner of every axis, then calls
            // ScaleContinuation on visible axes whose continuation mode is not None. X axes are
            // processed before Y axes.
            if (m_viewXY != null)
            {
                foreach (ElvaRo.WPF.BindableCharting.Axes.AxisX axisX in m_viewXY.m_listXAxes ?? EmptyList<ElvaRo.WPF.BindableCharting.Axes.AxisX>.Value)
                {
                    if (axisX != null)
                    {
                        axisX.SetSubNodeOwners(m_viewXY);
                    }
                    if (axisX.m_bVisible && axisX.m_scalingContinuation != ElvaRo.WPF.BindableCharting.Axes.AxisXYBase.ScalingContinuationEnum.None)
                    {
                        axisX.ScaleContinuation();
                    }
                }
            }

            if (m_viewXY.m_listYAxes != null)
            {
                foreach (ElvaRo.WPF.BindableCharting.Axes.AxisY axisY in m_viewXY.m_listYAxes ?? EmptyList<ElvaRo.WPF.BindableCharting.Axes.AxisY>.Value)
                {
                    if (axisY != null)
                    {
                        axisY.SetSubNodeOwners(m_viewXY);
                    }
                    if (axisY.m_bVisible && axisY.m_scalingContinuation != ElvaRo.WPF.BindableCharting.Axes.AxisXYBase.ScalingContinuationEnum.None)
                    {
                        axisY.ScaleContinuation();
                    }
                }
            }
        }

        /// <summary>
        /// Each Create* method disposes any existing instance, builds a new one owned by this chart
        /// and publishes it with SetCurrentValue, which keeps any binding on the dependency
        /// property in place.
        /// </summary>
        private void CreateView3D()
        {
            if (m_view3D != null)
            {
                m_view3D.Dispose();
            }
            m_view3D = new Views.View3D.View3D(this);
            SetCurrentValue(View3DProperty, m_view3D);
        }

        /// <summary>
        /// Same pattern for the XY view.
        /// </summary>
        private void CreateViewXY()
        {
            if (m_viewXY != null)
            {
                m_viewXY.Dispose();
            }
            m_viewXY = new Views.ViewXY.ViewXY(this);
            SetCurrentValue(ViewXYProperty, m_viewXY);
        }

        private void CreateViewPolar()
        {
            if (m_viewPolar != null)
            {
                m_viewPolar.Dispose();
            }
            m_viewPolar = new Views.ViewPolar.ViewPolar(this);
            SetCurrentValue(ViewPolarProperty, m_viewPolar);
        }

        private void CreateViewSmith()
        {
            if (m_viewSmith != null)
            {
                m_viewSmith.Dispose();
            }
            m_viewSmith = new Views.ViewSmith.ViewSmith(this);
            SetCurrentValue(ViewSmithProperty, m_viewSmith);
        }

        private void CreateViewPie3D()
        {
            if (m_viewPie3D != null)
            {
                m_viewPie3D.Dispose();
            }
            m_viewPie3D = new Views.ViewPie3D.ViewPie3D(this);
            SetCurrentValue(ViewPie3DProperty, m_viewPie3D);
        }

        /// <summary>
        /// The title text is first set on the field and then pushed to the title's Text dependency
        /// property, so both hold the same value.
        /// </summary>
        private void CreateTitle()
        {
            if (m_title != null)
            {
                m_title.Dispose();
            }

            m_title = new Titles.ChartTitle(this);
            m_title.m_strTitleText = LC_NAME;

            m_title.SetCurrentValue(Titles.TitleBase.TextProperty, m_title.m_strTitleText);
            SetCurrentValue(TitleProperty, m_title);
        }

        /// <summary>
        /// This is not documented. Disables presenting of rendered frames.
        /// To enable presenting again, TweakEnablePresent() must be called.
        /// </summary>
        public void TweakDisablePresent() { m_bTweakPresentsDisabled = true; }

        /// <summary>
        /// This is not documented. Enables presenting of rendered frames again after TweakDisablePresent().
        /// </summary>
        public void TweakEnablePresent() { m_bTweakPresentsDisabled = false; }

        #region Effect threading timer / ThreadPool

        /// <summary>
        /// This method is used to create timer that updates blinking color effects.
        /// </summary>
        private void CreateEffectControllerTimer()
        {
            // The 10 ms effect timer is started at once. Its tick handler stops it again after one
            // redraw.
            SetupTimer(ref m_effectControllerTimer, new EventHandlerDelegate(m_effectControllerTimer_Tick), 10);

            m_effectControllerTimer.Start();
        }
        #endregion

        #region Component setup

        /// <summary>
        /// Render options are created before anything that reads them. The headless mode they hold
        /// is applied immediately, before they are published on the dependency property.
        /// </summary>
        private void CreateRenderOptions(RenderingSettings renderingSettings)
        {
            m_renderOptions = new Views.RenderOptionsCommon(this, renderingSettings);
            HeadlessModeChanged(m_renderOptions.HeadlessMode);
            SetCurrentValue(ChartRenderOptionsProperty, m_renderOptions);
        }
        /// <summary>
        /// The default background is a radial stretched gradient at -45 degrees between the default
        /// background colors. The fields are set first and then copied to the Fill dependency
        /// properties so both agree.
        /// </summary>
        private void CreateFillBackground()
        {
            if (m_fillBackground != null)
            {
                m_fillBackground.Dispose();
            }
            m_fillBackground = new Fill(this);
            ChartTools.SetColor(ref m_fillBackground.m_colorUI, DefaultColors.Background, ref m_fillBackground.m_color);
            ChartTools.SetColor(ref m_fillBackground.m_colorGradientUI, DefaultColors.BackgroundGradient, ref m_fillBackground.m_colorGradient);
            m_fillBackground.m_dGradientDirection = -45;
            m_fillBackground.m_enumGradientFillType = GradientFill.RadialStretched;

            m_fillBackground.SetCurrentValue(Fill.ColorProperty, m_fillBackground.m_colorUI);
            m_fillBackground.SetCurrentValue(Fill.GradientColorProperty, m_fillBackground.m_colorGradientUI);
            m_fillBackground.SetCurrentValue(Fill.GradientDirectionProperty, m_fillBackground.m_dGradientDirection);
            m_fillBackground.SetCurrentValue(Fill.GradientFillProperty, m_fillBackground.m_enumGradientFillType);
            SetCurrentValue(ChartBackgroundProperty, m_fillBackground);
        }
        #endregion

        #endregion
        /// <summary>
        /// In headless mode session changes are ignored. Lock, logoff and disconnect mark the
        /// session invalid and stop the device recreation timer. Unlock, logon and connect mark the
        /// device unavailable but the session valid, reset the remote desktop vendor ID to 0 and
        /// schedule recreation. Any other reason changes nothing.
        /// </summary>
        private void SystemEvents_SessionSwitch(object sender, Microsoft.Win32.SessionSwitchEventArgs e)
        {
            if (!m_bHeadlessMode)
            {
                if (e.Reason == Microsoft.Win32.SessionSwitchReason.ConsoleDisconnect ||
                    e.Reason == Microsoft.Win32.SessionSwitchReason.RemoteDisconnect ||
                    e.Reason == Microsoft.Win32.SessionSwitchReason.SessionLogoff ||
                    e.Reason == Microsoft.Win32.SessionSwitchReason.SessionLock)
                {
                    m_deviceState = DeviceState.DeviceNotAvailableSessionInvalid;
                    if (m_timerRenderDeviceRecreater != null)
                    {
                        m_timerRenderDeviceRecreater.Stop();
                    }
                }
                else if (e.Reason == Microsoft.Win32.SessionSwitchReason.ConsoleConnect ||
                    e.Reason == Microsoft.Win32.SessionSwitchReason.RemoteConnect ||
                    e.Reason == Microsoft.Win32.SessionSwitchReason.SessionLogon ||
                    e.Reason == Microsoft.Win32.SessionSwitchReason.SessionUnlock)
                {
                    m_deviceState = DeviceState.DeviceNotAvailableSessionValid;
                    if (m_rd != null)
                    {
                        m_rd.SetRemoteDeskTopVendorId(0);
                    }
                    RecreateRenderDeviceWithTimer();
                }
            }
        }





        /// <summary> Resets mouse status, such as current view spanning, scaling and mouse down drag state </summary>
        private void ResetViewPanAndRotate()
        {
            // Only the XY view, or the 3D view used by View3D and ViewPie3D, is reset. Polar and
            // Smith views are left as they are.
            if (m_chartType == ActiveView.ViewXY && m_viewXY != null)
            {
                m_viewXY.ResetViewPanAndRotateState();
            }
            else if ((m_chartType == ActiveView.View3D || m_chartType == ActiveView.ViewPie3D) && m_activeView3D != null)
            {
                m_activeView3D.ResetViewPanAndRotateState();
            }
        }

        #region License & messaging

        /// <summary>
        /// Initialize rendering device on window when it has been created.
        /// </summary>
        private void LanneRen_Initialized(Object sender, System.EventArgs e)
        {
            // Device creation is marked pending before the full repaint, so the repaint path can
            // create the rendering device.
            m_bDeviceCreatePending = true;
			FullRepaint();
        }

        /// <summary>
        /// Returns an empty string when the license check gives a nonzero error code. Otherwise it
        /// sends a web request with the provider appended to the query string unchanged and a 3.5
        /// second timeout, and returns the response body. Any exception during the request or read
        /// returns "Incorrect".
        /// </summary>
        public string RTK(string sProvider)
        {
            int errorCode = -1;
            CheckLicense(out errorCode);
            if (errorCode != 0)
            {
                return "";
            }


            System.Net.WebRequest request = System.Net.WebRequest.Create("https://token-service.example/getApiToken?provider=" + sProvider);
            request.Timeout = 3500;
            try
            {
                System.Net.WebResponse response = request.GetResponse();
                Console.WriteLine(((System.Net.HttpWebResponse)response).StatusDescription);
                string body = "";
                using (System.IO.Stream stream = response.GetResponseStream())
                {
                    body = new System.IO.StreamReader(stream).ReadToEnd();
                }
                response.Close();
                return body;
            }
            catch (Exception)
            {
                return "Incorrect";
            }
        }

        /// <summary>
        /// The stored handle is used by GetParentWindow only when the control has no WPF parent.
        /// </summary>
        public void SetParentWindow(IntPtr hwnd)
        {
            m_parentHwnd = hwnd;
        }

        /// <summary>
        /// With no parent, the handle set by SetParentWindow is returned. A Window parent returns
        /// that window's handle. Any other parent returns IntPtr.Zero.
        /// </summary>
        public IntPtr GetParentWindow()
        {
            if (Parent == null)
            {
                return m_parentHwnd;
            }
            else if (Parent is System.Windows.Window)
            {
                return new System.Windows.Interop.WindowInteropHelper(Parent as System.Windows.Window).Handle;
            }
            else
            {
                return IntPtr.Zero;
            }
        }


        #endregion

        /// <summary>
        /// Each engine message type is mapped to a chart message severity and type; unlisted types,
        /// including MultisamplingQualityLevels, become a Warning of type EngineMessage. After
        /// reporting, the engine message type decides the device action.
        /// </summary>
        internal void m_rd_OnEngineMessage(ElvaRo.RenderingEngine.RenderingEngineBase.EngineMessageInfo engineMessage)
        {
            MessageSeverity severity = MessageSeverity.Information;
            MessageType type = MessageType.Unknown;
            switch (engineMessage.MessageType)
            {
                case EngineMessageType.RenderDeviceIsLost:
                    severity = MessageSeverity.Warning;
                    type = MessageType.RenderDeviceIsLost;
                    break;
                case EngineMessageType.RenderInvalidCall:
                    severity = MessageSeverity.Warning;
                    type = MessageType.RenderInvalidCall;
                    break;
                case EngineMessageType.TextureCreateError:
                    severity = MessageSeverity.RecoverableError;
                    type = MessageType.TextureCreateError;
                    break;
                case EngineMessageType.PerformanceWarning:
                    severity = MessageSeverity.Warning;
                    type = MessageType.PerformanceWarning;
                    break;
                case EngineMessageType.FrontBufferAvailable:
                    severity = MessageSeverity.Information;
                    type = MessageType.FrontBufferAvailable;
                    break;
                case EngineMessageType.FrontBufferNotAvailable:
                    severity = MessageSeverity.Information;
                    type = MessageType.FrontBufferNotAvailable;
                    break;
                case EngineMessageType.SharpDXBufferCreationError:
                    severity = MessageSeverity.RecoverableError;
                    type = MessageType.SharpDXBufferCreationError;
                    break;
                case EngineMessageType.RequirementsNotMet:
                    severity = MessageSeverity.Warning;
                    type = MessageType.RequirementsNotMet;
                    break;
                case EngineMessageType.ResourceHandlingError:
                    severity = MessageSeverity.RecoverableError;
                    type = MessageType.ResourceHandlingError;
                    break;
                case EngineMessageType.ImagePresentationTimeout:
                    severity = MessageSeverity.RecoverableError;
                    type = MessageType.ImagePresentationTimeout;
                    break;
                case EngineMessageType.RenderingDeviceBlacklisted:
                    severity = MessageSeverity.Warning;
                    type = MessageType.RenderingDeviceBlacklisted;
                    break;
                case EngineMessageType.RenderDeviceCreateFailed:
                    severity = MessageSeverity.Warning;
                    type = MessageType.RenderDeviceCreateFailed;
                    break;
                case EngineMessageType.ShaderLoadingFailed:
                    severity = MessageSeverity.Information;
                    type = MessageType.ShaderLoadingFailed;
                    break;
                case EngineMessageType.MemoryAllocationError:
                    severity = MessageSeverity.RecoverableError;
                    type = MessageType.MemoryAllocationError;
                    break;
                case EngineMessageType.InvalidSaveFileFormat:
                    severity = MessageSeverity.Information;
                    type = MessageType.InvalidSaveFileFormat;
                    break;
                default:
                    severity = MessageSeverity.Warning;
                    type = MessageType.EngineMessage;
                    break;
            }
            // The message is reported before any device state change, so handlers see it before
            // recreation is scheduled.
            HandleChartMessage(severity, type, engineMessage.Source, engineMessage.Details);

            // When the front buffer returns, the WPF image is rebuilt. The device is marked
            // available only if the renderer reports that it is ready.
            if (engineMessage.MessageType == EngineMessageType.FrontBufferAvailable)
            {
                CreateWpfImageAndSetControlContent();
                if (m_rd.IsReadyForDrawing() == true)
                {
                    m_deviceState = DeviceState.DeviceAvailable;
                }
                InvalidateVisual();
            }
            else if (engineMessage.MessageType == EngineMessageType.FrontBufferNotAvailable)
            {
                // Only a renderer that is not ready moves the state to session-invalid and stops
                // the recreation timer.
                if (!m_rd.IsReadyForDrawing())
                {
                    m_deviceState = DeviceState.DeviceNotAvailableSessionInvalid;
                    if (m_timerRenderDeviceRecreater != null)
                    {
                        m_timerRenderDeviceRecreater.Stop();
                    }
                }
                InvalidateVisual();
            }
            else if (engineMessage.MessageType == EngineMessageType.MultisamplingQualityLevels)
            {
                InvalidateVisual();
            }
            else if (engineMessage.MessageType != EngineMessageType.ImagePresentationTimeout
                && engineMessage.MessageType != EngineMessageType.ShaderLoadingFailed)
            {
                RecreateRenderDeviceWithTimer();
            }
        }





        /// <summary>
        /// Timer event.
        /// </summary>
        private void m_effectControllerTimer_Tick(object sender, EventArgs e)
        {
            // Once disposal has started, the tick does nothing.
            if (m_bDisposing)
                return;

            // The stopwatch time becomes a position from 0 to 100 in a 2-second cycle. At 2500 ms
            // the remainder is 500, giving 25.
            double fGradientValue = (100d * ((double)m_effectStopWatch.ElapsedMilliseconds % 2000)) / 2000d;

            // The first half of the cycle blends from start to stop and the second half blends
            // back. A value of 25 gives weight 50, halfway from start to stop. A value of 75 gives
            // (75 − 50) × 2 = 50 in the reverse blend. The weight runs from 0 to 100.
            if (fGradientValue <= 50d)
            {
                m_colorBlinkGradient = DefaultColors.BlinkGradientStart.ToColorRD().CalculateGradient(DefaultColors.BlinkGradientStop.ToColorRD(), fGradientValue * 2d);

                m_colorFillBlinkOnMap = ColorRD.Black.CalculateGradient(ColorRD.White, fGradientValue * 2d);
                m_colorFillBlinkOnHighLowSeries = ColorRD.Black.CalculateGradient(ColorRD.White, fGradientValue * 2d);
                m_colorFillBlinkOnPolygonSeries = ColorRD.Black.CalculateGradient(ColorRD.White, fGradientValue * 2d);
                m_colorBlinkOnSeriesXY = ColorRD.Black.CalculateGradient(ColorRD.White, fGradientValue * 2d);
                m_colorFillBlinkOnPolarSector = ColorRD.Black.CalculateGradient(ColorRD.White, fGradientValue * 2d);
            }
            else
            {
                m_colorBlinkGradient = DefaultColors.BlinkGradientStop.ToColorRD().CalculateGradient(DefaultColors.BlinkGradientStart.ToColorRD(), (fGradientValue - 50d) * 2d);
                m_colorFillBlinkOnMap = ColorRD.White.CalculateGradient(ColorRD.Black, (fGradientValue - 50d) * 2d);
                m_colorFillBlinkOnHighLowSeries = ColorRD.White.CalculateGradient(ColorRD.Black, (fGradientValue - 50d) * 2d);
                m_colorFillBlinkOnPolygonSeries = ColorRD.White.CalculateGradient(ColorRD.Black, (fGradientValue - 50d) * 2d);
                m_colorBlinkOnSeriesXY = ColorRD.White.CalculateGradient(ColorRD.Black, (fGradientValue - 50d) * 2d);
                m_colorFillBlinkOnPolarSector = ColorRD.White.CalculateGradient(ColorRD.Black, (fGradientValue - 50d) * 2d);
            }

            // The alpha of every black-and-white blink color is set to 128 out of 255.
            // m_colorBlinkGradient keeps the alpha from its gradient.
            m_colorFillBlinkOnMap = ColorRD.FromArgb(128, m_colorFillBlinkOnMap);
            m_colorFillBlinkOnHighLowSeries = ColorRD.FromArgb(128, m_colorFillBlinkOnHighLowSeries);
            m_colorFillBlinkOnPolygonSeries = ColorRD.FromArgb(128, m_colorFillBlinkOnPolygonSeries);
            m_colorBlinkOnSeriesXY = ColorRD.FromArgb(128, m_colorBlinkOnSeriesXY);
            m_colorFillBlinkOnPolarSector = ColorRD.FromArgb(128, m_colorFillBlinkOnPolarSector);

            // A non-default cursor is stored; the default cursor stores null.
            if (Cursor != MouseCursors.Default)
            {
                m_cursorStoredByEffectTimer = Cursor;
            }
            else
            {
                m_cursorStoredByEffectTimer = null;
            }

            (sender as System.Windows.Threading.DispatcherTimer).Stop();
            // Both the sending timer and the field timer are stopped, so the effect timer does not
            // tick again until it is started again.
            m_effectControllerTimer.Stop();

            // The redraw happens only while drawing is enabled. The colors above are updated in
            // any case.
            if (m_renderingState == RenderingState.DrawingEnabled)
            {
                DoDrawChart();
            }
        }





        #region Chart related member variables



        /// <summary>
        /// Exposes the current rendering engine and may be null when no device exists.
        /// </summary>
        internal ElvaRo.RenderingEngine.IRenderingEngine RendererDevice
        {
            get
            {
                return m_rd;
            }
        }

        #region Codebehind property set methods

        /// <summary>
        /// Setting the same instance again does not dispose it. A new value is disposed of by no
        /// one here and becomes owned by this chart.
        /// </summary>
        private void SetChartBackground(Fill value)
        {
            if (m_fillBackground != null)
            {
                if (m_fillBackground != value)
                {
                    m_fillBackground.Dispose();
                }
            }
            m_fillBackground = value;
            if (m_fillBackground != null)
            {
                m_fillBackground.SetSubNodeOwners(this);
            }
        }

        private void SetTitle(Titles.ChartTitle value)
        {
            if (m_title != null)
            {
                if (m_title != value)
                {
                    m_title.Dispose();
                }
            }
            m_title = value;
            if (m_title != null)
            {
                m_title.SetSubNodeOwners(this);
            }

            // The title position is reset after every title change, including a change to null.
            ResetTitlePosition();
        }
        /// <summary>
        /// Unlike the other view setters, assigning the same XY view returns at once, so it is not
        /// initialized again. Errors from Initialize, owner setup or freeing draw data are caught
        /// and ignored, so SetActiveView still runs.
        /// </summary>
        private void SetViewXY(Views.ViewXY.ViewXY value)
        {
            if (value == m_viewXY)
            {
                return;
            }

            if (m_viewXY != null)
            {
                if (m_viewXY != value)
                {
                    m_viewXY.Dispose();
                }
            }
            m_viewXY = value;
            if (m_viewXY != null)
            {
                try
                {
                    m_viewXY.Initialize();
                    m_viewXY.SetSubNodeOwners(this);
                    FreeAllDrawData(false);
                }
                catch { }
                SetActiveView(m_chartType);
            }
        }
        /// <summary>
        /// Assigning the same polar view runs Initialize and SetActiveView again without disposing
        /// it. A null value only clears the field.
        /// </summary>
        private void SetViewPolar(Views.ViewPolar.ViewPolar value)
        {
            if (m_viewPolar != null)
            {
                if (m_viewPolar != value)
                {
                    m_viewPolar.Dispose();
                }
            }
            m_viewPolar = value;
            if (m_viewPolar != null)
            {
                try
                {
                    m_viewPolar.Initialize();
                    m_viewPolar.SetSubNodeOwners(this);
                    FreeAllDrawData(false);
                }
                catch (Exception)
                {

                }
                SetActiveView(m_chartType);
            }
        }
        /// <summary>
        /// Same pattern as the polar setter: the old view is disposed when replaced, the new one is
        /// initialized and owned, and errors are caught before SetActiveView.
        /// </summary>
        private void SetViewSmith(Views.ViewSmith.ViewSmith value)
        {
            if (m_viewSmith != null)
            {
                if (m_viewSmith != value)
                {
                    m_viewSmith.Dispose();
                }
            }
            m_viewSmith = value;
            if (m_viewSmith != null)
            {
                try
                {
                    m_viewSmith.Initialize();
                    m_viewSmith.SetSubNodeOwners(this);
                    FreeAllDrawData(false);
                }
                catch (Exception)
                {

                }
                SetActiveView(m_chartType);
            }
        }
        /// <summary>
        /// Same pattern for the 3D view. m_activeView3D is updated through SetActiveView, which
        /// points it at this view for every chart type except ViewPie3D.
        /// </summary>
        private void SetView3D(Views.View3D.View3D value)
        {
            if (m_view3D != null)
            {
                if (m_view3D != value)
                {
                    m_view3D.Dispose();
                }
            }
            m_view3D = value;
            if (m_view3D != null)
            {
                try
                {
                    m_view3D.Initialize();
                    m_view3D.SetSubNodeOwners(this);
                    FreeAllDrawData(false);
                }
                catch (Exception)
                {

                }
                SetActiveView(m_chartType);
            }
        }
        /// <summary>
        /// Same pattern for the pie view, which becomes m_activeView3D only when the chart type is
        /// ViewPie3D.
        /// </summary>
        private void SetViewPie3D(Views.ViewPie3D.ViewPie3D value)
        {
            if (m_viewPie3D != null)
            {
                if (m_viewPie3D != value)
                {
                    m_viewPie3D.Dispose();
                }
            }
            m_viewPie3D = value;
            if (m_viewPie3D != null)
            {
                try
                {
                    m_viewPie3D.Initialize();
                    m_viewPie3D.SetSubNodeOwners(this);
                    FreeAllDrawData(false);
                }
                catch (Exception)
                {

                }
                SetActiveView(m_chartType);
            }
        }
        /// <summary>
        /// The work runs inside BeginUpdateInternal and EndUpdateInternal. Mouse state is reset
        /// before switching, so no drag or scaling carries over. The finally block frees draw data
        /// and ends the update even if an exception occurs.
        /// </summary>
        private void SetActiveView(ActiveView value)
        {
            m_chartType = value;
            BeginUpdateInternal();
            try
            {
                ResetMouseState();
                switch (m_chartType)
                {
                    // m_activeView3D stays the 3D view for every type except ViewPie3D. An unknown
                    // type leaves m_activeView null.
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

                // With RenderingEngine11, QLAA is turned on when the line anti-aliasing type for
                // the view's kind is QLAA. Views derived from View2D use the 2D setting, and all
                // others use the 3D setting.
                if (m_rd != null && m_rd is ElvaRo.RenderingEngine11.RenderingEngine11)
                {
                    (m_rd as ElvaRo.RenderingEngine11.RenderingEngine11).QLAA =
                        (m_activeView is Views.View2D ? m_renderOptions.m_LineAAType2D : m_renderOptions.m_LineAAType3D)
                        == LineAntiAliasingType.QLAA;
                }

                UpdateHintText();
                SizeChangedInt();

                // With a GDI device present, clip optimization is turned off for views derived
                // from ViewRoundBase and on for the others.
                if (m_rdGDI != null)
                {
                    m_reGDI.AllowClipOptimization = !(m_activeView is Views.ViewRound.ViewRoundBase);
                }
            }
            catch (Exception)
            {

            }
            finally
            {
                FreeAllDrawData(false);
                EndUpdateInternal(true);
            }
        }
        /// <summary>
        /// A null value is replaced by new default options owned by this chart and pushed back to
        /// the dependency property, so options are never left null. The old options are disposed
        /// only if they differ from the new value.
        /// </summary>
        private void SetChartOptions(ChartOptions value)
        {
            if (m_chartOptions != null)
            {
                if (m_chartOptions != value)
                {
                    m_chartOptions.Dispose();
                }
            }

            m_chartOptions = value;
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
        /// Assigning the same options returns at once. Otherwise the old options are disposed. A
        /// new value applies its headless mode only if it differs from the current one, and is
        /// marked as not yet applied to the device. A null value is replaced by default options.
        /// </summary>
        private void SetChartRenderOptions(Views.RenderOptionsCommon value)
        {
            if (value == m_renderOptions)
            {
                return;
            }
            if (m_renderOptions != null)
            {
                m_renderOptions.Dispose();
            }
            m_renderOptions = value;
            if (m_renderOptions != null)
            {
                if (m_renderOptions.HeadlessMode != m_bHeadlessMode)
                {
                    HeadlessModeChanged(m_renderOptions.HeadlessMode);
                }
                m_renderOptions.m_bRenderOptionsAlreadySetToDevice = false;
                m_renderOptions.SetSubNodeOwners(this);
            }
            else
            {
                CreateRenderOptions(null);
            }
        }

        #endregion

        #endregion
    }
}

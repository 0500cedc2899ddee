/*
 * Implements start-up, view switching, update batching and engine messaging for a WinForms chart
 * control. InitializeChart builds everything in a fixed order: render options, then the views,
 * then SetActiveView, then the title, then the timers. SetActiveView and the other setters share
 * the active-view fields oapbh and oapbi, the engine m_rd and the update state oapem, which is
 * guarded by the lock on oapen. BeginUpdate/EndUpdate nesting controls when qbtrw runs, and engine
 * and session events adjust the device-test state oapet and the timer oapdf.
 */
namespace ElvaRo.WinForms.Charting
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.Net;
    using System.Windows.Forms;
    using ElvaRo.Licensing;

    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Counts the processors the current process may run on by counting the set bits of its
        /// affinity mask, for example a mask of 0b1011 gives 3. It returns 0 only if the mask is
        /// zero. The Process object is disposed in the finally block even if reading the mask
        /// throws.
        /// </summary>
        internal static int GetAffinityProcessorCount()
        {
            int result = 0;
            var process = Process.GetCurrentProcess();
            try
            {
                // Converting to ulong makes the right shift fill with zeros, so num reaches 0 and
                // the loop ends after at most 64 steps.
                ulong num = (ulong)process.ProcessorAffinity;
                while (num > 0)
                {
                    if ((num & 0x00000001) != 0)
                        result++;
                    num >>= 1;
                }
            }
            finally
            {
                process?.Dispose();
            }
            return result;
        }

        /// <summary>
        /// Returns currently active user interactive device.
        /// Returns null if there is no such device.
        /// </summary>
        public object GetActiveUserInteractiveDeviceOverObject()
        {
            // oapbi is the active view that SetActiveView assigns. For an unknown view type it is
            // set to null, so this returns null.
            if (oapbi != null)
                return oapbi.nvjjk;
            else
                return null;
        }

        /// <summary>
        /// These static counters are shared by all chart instances. oapgd grows by one in each
        /// InitializeChart call.
        /// </summary>
        internal static int GetChartCounter() { return oapgc; }
        internal static int GetCreatedChartCount() { return oapgd; }

        /// <summary>
        /// Stores the new total first and only then builds the event args, so handlers read the
        /// stored value. Nothing is raised when raiseEvent is false or when there are no
        /// subscribers.
        /// </summary>
        private void SetTotalChartCount(int count, bool raiseEvent)
        {
            oapge = count;
            if (raiseEvent)
            {
                if (TotalChartCountChanged != null)
                {
                    var evt = new TotalChartCountChangedEventArgs();
                    evt.Count = oapge;
                    TotalChartCountChanged.Invoke(this, evt);
                }
            }
        }

        /// <summary>
        /// The order below matters. The render options must exist before qbtyw and before the views
        /// are created, the views must exist before SetActiveView and the MinimumSize calculation,
        /// and oapca must be running before the effect timer's first tick reads it.
        /// </summary>
        private void InitializeChart(RenderingSettings settings)
        {
            qbtxa();

            oapgw = new Action<object, CustomDataEventArgs>(qbtrz);
            CustomWeakEventAggregator.Subscribe(oapgw);

            oapey = DpiHelper.ojjcs();
            // oapev is true only when the Windows major version is 5 and the minor version is 1 or
            // 2.
            oapev = (Environment.OSVersion.Version.Major == 5
                && (Environment.OSVersion.Version.Minor == 1 || Environment.OSVersion.Version.Minor == 2));

            // oapgv keeps the total from before this chart was added. With two charts already
            // counted, oapgv is 2 and the total becomes 3. No event is raised here.
            oapgv = oapge;
            SetTotalChartCount(++oapge, false);
            ++oapgd;
            this.m_CustomDynamicTheme = new ThemeBasics();
            this.m_DynamicTheme = new ThemeBasics();
            CreateRenderOptions(settings);
            this.Options = new ChartOptions();
            qbtyw();
            if (settings != null && settings.ChartMessageDelegate != null)
                this.ChartMessage += settings.ChartMessageDelegate;
            // These timers are created but not started here. oapba is started further down, and
            // oapdf is only ever stopped in the code shown.
            SetupTimer(ref oapdf, qbtxf, 500);
            SetupTimer(ref oapba, qbtxc, 1000);
            // With these styles WinForms skips its own background erase and leaves all painting of
            // the client area to the control's paint handling.
            this.SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.Opaque, true);
            // Session lock, logoff and disconnect events are routed to SystemEvents_SessionSwitch.
            // That handler pauses or resumes the device test.
            Microsoft.Win32.SystemEvents.SessionSwitch += SystemEvents_SessionSwitch;
            oapca = new Stopwatch();
            oapca.Start();
            // oapct becomes the smaller of the logical processor count and the affinity count. For
            // example, with 8 logical processors and an affinity mask of 0x0F it is 4. An affinity
            // count of 0 leaves the full ProcessorCount in place.
            oapct = Environment.ProcessorCount;
            int pc = GetAffinityProcessorCount();
            if (pc > 0 && pc < oapct)
                oapct = pc;
            ResetPrivateMembers();

            this.BackColor = DefaultColors.Background;
            this.Dock = DockStyle.None;

            CreateBackgroundFill();
            // Stores the default background as a packed ARGB integer to use as the clear colour.
            m_iColorRenderDeviceClear = DefaultColors.Background.ToArgb();

            oapcd = new Fill(null);

            // All five views are created up front, and any earlier instance is disposed.
            // SetActiveView then only picks among them by m_chartType.
            CreateView3D();
            CreateViewXY();
            CreateViewPolar();
            CreateViewSmith();
            CreateViewPie3D();
            SetActiveView(m_chartType);

            // The smallest allowed control size is the sum of the ViewXY margins, so this line
            // needs m_viewXY to have been created above.
            this.MinimumSize = new Size(m_viewXY.m_iMarginLeft + m_viewXY.m_iMarginRight, m_viewXY.m_iMarginTop + m_viewXY.m_iMarginBottom);

            CreateTitle();
            qbtww();
            oapes = false; //needed to allow first paint to occur
            if (m_rd != null)
                m_rd.mcrjl(false);
            StartEffectControllerTimer();
            oapbu = qbtrx;
            oapcw = qbtwd;
            // The fills are created only if they are still null, but either way they are forced to
            // a solid gradient type.
            if (oapcb == null)
                oapcb = new Fill(null);
            oapcb.m_enumGradientFillType = GradientFill.Solid;
            if (oapcc == null)
                oapcc = new Fill(null);
            oapcc.m_enumGradientFillType = GradientFill.Solid;

            MouseEnter += qbtvt;
            MouseLeave += qbtvr;

            this.HandleCreated += Chart_HandleCreated;
            // The resize update interval comes from the render options when they exist. Otherwise
            // the WM_ENABLE constant is used as the interval.
            SetupTimer(ref oapdg, qbtwc, m_renderOptions != null ? m_renderOptions.m_iUpdateOnResizeTimeInterval : WM_ENABLE);
            oaphl = new global::tcxas();

            // oapem is only read and written under the lock on oapen, the same lock that
            // BeginUpdateInternal and EndUpdateInternal use.
            lock (oapen)
            {
                oapem = kerwr.tqohr;
            }
            oapba.Start();
            qbtui();
            // The axis-scaling timer ticks every 35 ms once it is started. It is not started here.
            SetupTimer(ref m_scalingTimer, ScalingTimer_Tick, 35);
            oapjk = new List<global::tcwui>();
            oapjl = new Dictionary<int, System.Collections.Generic.List<int>>();
            oapgm = new global::tcxaf(2);
        }


        /// <summary>
        /// Sets up a timer.
        /// </summary>
        /// <param name="timer">Timer to set up.</param>
        /// <param name="handler">Tick handler.</param>
        /// <param name="interval">Interval in milliseconds.</param>
        /// <param name="tick">Unused.</param>
        private void SetupTimer(ref System.Windows.Forms.Timer timer, EventHandler handler, int interval, bool tick = false)
        {
            // An existing timer is stopped and disposed before it is replaced, so calling this
            // again does not leave a second timer firing the old handler. The new timer is
            // returned stopped.
            if (timer != null)
            {
                timer.Stop();
                timer.Dispose();
            }
            timer = new System.Windows.Forms.Timer();
            timer.Tick += handler;
            timer.Interval = interval;
        }


        /// <summary>
        /// Sets up a timer.
        /// </summary>
        /// <param name="timer">Timer to set up.</param>
        /// <param name="handler">Elapsed handler.</param>
        /// <param name="interval">Interval in milliseconds.</param>
        /// <param name="tick">Unused.</param>
        private void SetupTimer(ref System.Timers.Timer timer, System.Timers.ElapsedEventHandler handler, int interval, bool tick = false)
        {
            // Same replacement rule as the WinForms overload. Unlike that timer, a
            // System.Timers.Timer with no synchronizing object raises Elapsed on a thread-pool
            // thread, not on the UI thread.
            if (timer != null)
            {
                timer.Stop();
                timer.Dispose();
            }
            timer = new System.Timers.Timer();
            timer.Elapsed += handler;
            timer.Interval = interval;
        }


        /// <summary>
        /// Timer for axes scaling animation.
        /// </summary>
        private void ScalingTimer_Tick(object sender, EventArgs e)
        {
            // Animated scaling of axis range.
            if (this.m_viewXY != null)
            {
                // Each non-null X axis is first bound to the view with ysrit. Only visible axes
                // whose scaling continuation is not Default step their animation with svnfw. A
                // null axis list is treated as empty.
                IList<Axes.AxisX> xAxes = this.m_viewXY.m_listXAxes;
                foreach (Axes.AxisX axisX in xAxes ?? Array.Empty<Axes.AxisX>())
                {
                    if (axisX != null)
                        axisX.ysrit(this.m_viewXY);
                    if (axisX != null && axisX.m_bVisible && (axisX.m_scalingContinuation != AxisScaling.Default))
                        axisX.svnfw();
                }
            }
            // The Y axes go through the same two steps as the X axes. The list is null-checked
            // here as well as coalesced below.
            if (m_viewXY != null && m_viewXY.m_listYAxes != null)
            {
                IList<Axes.AxisY> yAxes = m_viewXY.m_listYAxes;
                foreach (Axes.AxisY axisY in yAxes ?? Array.Empty<Axes.AxisY>())
                {
                    if (axisY != null)
                        axisY.ysrit(this.m_viewXY);
                    if (axisY != null && axisY.m_bVisible && (axisY.m_scalingContinuation != AxisScaling.Default))
                        axisY.svnfw();
                }
            }
        }


        /// <summary>
        /// Each Create* helper disposes the previous instance before building a new one bound to
        /// this chart, so they can be called again safely.
        /// </summary>
        private void CreateView3D()
        {
            if (m_view3D != null)
                m_view3D.Dispose();
            m_view3D = new Views.View3D.View3D(this);
        }


        private void CreateViewXY()
        {
            if (m_viewXY != null)
                m_viewXY.Dispose();
            m_viewXY = new Views.ViewXY.ViewXY(this);
        }


        private void CreateViewPolar()
        {
            if (m_viewPolar != null)
                m_viewPolar.Dispose();
            m_viewPolar = new Views.ViewPolar.ViewPolar(this);
        }


        private void CreateViewSmith()
        {
            if (m_viewSmith != null)
                m_viewSmith.Dispose();
            m_viewSmith = new Views.ViewSmith.ViewSmith(this);
        }


        private void CreateViewPie3D()
        {
            if (m_viewPie3D != null)
                m_viewPie3D.Dispose();
            m_viewPie3D = new Views.ViewPie3D.ViewPie3D(this);
        }



        /// <summary>
        /// The new title replaces and disposes the old one, and its text is set to LC_NAME.
        /// </summary>
        private void CreateTitle()
        {
            if (m_title != null)
                m_title.Dispose();
            m_title = new Titles.ChartTitle(this);
            m_title.m_strTitleText = LC_NAME;
        }


        /// <summary>
        /// Disables presents.
        /// </summary>
        public void TweakDisablePresent() { m_bTweakPresentsDisabled = true; }


        /// <summary>
        /// Enables presents.
        /// </summary>
        public void TweakEnablePresent() { m_bTweakPresentsDisabled = false; }


        /// <summary>
        /// The effect timer is started right away, but its tick handler stops it, so each start
        /// gives a single tick.
        /// </summary>
        private void StartEffectControllerTimer()
        {
            SetupTimer(ref m_effectControllerTimer, EffectControllerTimer_Tick, WM_ENABLE);
            m_effectControllerTimer.Start();
        }


        #region Render Options



        /// <summary>
        /// Builds the render options from the optional settings and passes their HeadlessMode to
        /// qbtyi. SetRenderOptions compares oapfc against HeadlessMode, so oapfc holds that mode.
        /// </summary>
        private void CreateRenderOptions(RenderingSettings settings)
        {
            m_renderOptions = new Views.RenderOptionsCommon(this, settings);
            qbtyi(m_renderOptions.HeadlessMode);
        }

        #endregion


        #region Theme



        /// <summary>
        /// The background is a radial stretched gradient at -45 degrees between the default
        /// background and gradient colours. cyjff receives both the colour field and its companion
        /// field by reference.
        /// </summary>
        private void CreateBackgroundFill()
        {
            if (m_fillBackground != null)
                m_fillBackground.Dispose();
            m_fillBackground = new Fill((IChartNode)this);
            ChartTools.cyjff(ref m_fillBackground.m_colorUI, DefaultColors.Background, ref m_fillBackground.nvjes);
            ChartTools.cyjff(ref m_fillBackground.m_colorGradientUI, DefaultColors.BackgroundGradient, ref m_fillBackground.nvjew);
            m_fillBackground.m_dGradientDirection = -45;
            m_fillBackground.m_enumGradientFillType = GradientFill.RadialStretched;

        }

        #endregion

        #region Device Check


        /// <summary>
        /// Ignored while oapfc is set. Lock, logoff and disconnect set oapet to uestn and stop
        /// oapdf. Connect, unlock and logon set it to uestm and call qbttz. Any other reason leaves
        /// the state unchanged.
        /// </summary>
        private void SystemEvents_SessionSwitch(object sender, Microsoft.Win32.SessionSwitchEventArgs e)
        {
            if (!oapfc)
            {
                if (e.Reason == Microsoft.Win32.SessionSwitchReason.ConsoleDisconnect
                     || e.Reason == Microsoft.Win32.SessionSwitchReason.RemoteDisconnect
                     || e.Reason == Microsoft.Win32.SessionSwitchReason.SessionLock
                     || e.Reason == Microsoft.Win32.SessionSwitchReason.SessionLogoff)
                {
                    // Disable Device Test because this is impossible to test if pc is locked:
                    oapet = kerws.uestn;
                    if (oapdf != null) oapdf.Stop();
                }
                else if (e.Reason == Microsoft.Win32.SessionSwitchReason.ConsoleConnect
                    || e.Reason == Microsoft.Win32.SessionSwitchReason.RemoteConnect
                    || e.Reason == Microsoft.Win32.SessionSwitchReason.SessionUnlock
                    || e.Reason == Microsoft.Win32.SessionSwitchReason.SessionLogon)
                {
                    // Re-enable Device Test.
                    oapet = kerws.uestm;
                    qbttz();
                }
            }
        }


        /// <summary>
        /// ViewXY refreshes itself. For View3D and ViewPie3D the refresh goes through oapbh, which
        /// SetActiveView points at the 3D or pie view. Polar and Smith views are not refreshed
        /// here.
        /// </summary>
        private void RefreshActiveView()
        {
            if (m_chartType == Charting.ActiveView.ViewXY && m_viewXY != null)
            {
                m_viewXY.urszo();
            }
            else if (m_chartType == Charting.ActiveView.View3D || m_chartType == Charting.ActiveView.ViewPie3D)
            {
                if (oapbh != null)
                    oapbh.urszo();
            }
        }


        #endregion


        /// <summary>
        /// Sets oapes to true before FullRepaint. InitializeChart left oapes false until the window
        /// handle exists.
        /// </summary>
        private void Chart_HandleCreated(object sender, EventArgs e)
        {
            //force initial repaint
            oapes = true;
            FullRepaint();
        }


        #region Product Information & License


        /// <summary>
        /// Returns product version information.
        /// </summary>
        [Category("Chart")]
        [Description("Version information about the product.")]
        public string Version
        {
            // cyjeo fills in the two parts, which are formatted as "Version <r> <c>".
            get
            {
                string r;
                string c;
                ChartTools.cyjeo(this, out r, out c);
                return string.Format("Version {0} {1}", r, c);
            }
        }


        /// <summary>
        /// Returns a string with online license information.
        /// </summary>
        public string RTK(string sProvider)
        {
            // qbtrt must report 0, or an empty string is returned without any network access.
            // Otherwise an HTTP GET is sent with the provider appended to the query and a 3.5
            // second timeout. The status description is written to the console and the response
            // body is returned. Any exception during the request or the read gives "signature
            // error".
            int iC = -1;
            qbtrt(out iC);

            if (iC != 0)
                return "";

            WebRequest objWebRequest = WebRequest.Create("http://ws3.vendor.example/get_lc_ver.aspx?program=" + sProvider);
            objWebRequest.Timeout = 3500;

            try
            {
                WebResponse objWebResponse = objWebRequest.GetResponse();
                Console.WriteLine(((HttpWebResponse)objWebResponse).StatusDescription);

                string sA = "";
                using (Stream stream = objWebResponse.GetResponseStream())
                {
                    sA = (new StreamReader(stream)).ReadToEnd();
                }
                objWebResponse.Close();
                return sA;
            }
            catch (Exception)
            {
                return "signature error";
            }
        }


        #endregion


        #region Winforms related functions


        /// <summary>
        /// Reading this.Handle creates the window handle if it does not exist yet. The hwnd is
        /// stored so GetParentWindow can return it when there is no WinForms parent.
        /// </summary>
        public void SetParentWindow(nint hwnd)
        {
            qbtqz(this.Handle, hwnd);
            oapcx = hwnd;
        }


        /// <summary>
        /// Returns the WinForms parent's handle when there is a parent, and otherwise the last
        /// handle passed to SetParentWindow.
        /// </summary>
        public nint GetParentWindow()
        {
            if (Parent == null)
                return oapcx;
            return Parent.Handle;
        }

        #endregion




        /// <summary>
        /// Generic RenderingEngine message event handler.
        /// </summary>
        /// <param name="message">Engine message.</param>
        internal void OnRenderingEngineMessage(ElvaRo.RenderingEngine.RenderingEngineBase.mkens message)
        {
            // First maps the engine message type to a severity and public MessageType. Types
            // without a case, such as MultisamplingQualityLevels, fall into the default
            // Warning/EngineMessage category. After reporting through qbtwo, front-buffer messages
            // update oapet according to m_rd.mcrkc and repaint, a timeout or shader failure does
            // nothing more, and every other message calls qbttz.
            MessageSeverity sev = MessageSeverity.Information;
            MessageType t = MessageType.Unknown;
            switch (message.ukdpu)
            {
                case EngineMessageType.RenderDeviceIsLost:
                    sev = MessageSeverity.Warning;
                    t = MessageType.RenderDeviceIsLost;
                    break;
                case EngineMessageType.FrontBufferAvailable:
                    sev = MessageSeverity.Information;
                    t = MessageType.FrontBufferAvailable;
                    break;
                case EngineMessageType.FrontBufferNotAvailable:
                    sev = MessageSeverity.Information;
                    t = MessageType.FrontBufferNotAvailable;
                    break;
                case EngineMessageType.PerformanceWarning:
                    sev = MessageSeverity.Warning;
                    t = MessageType.PerformanceWarning;
                    break;
                case EngineMessageType.TextureCreateError:
                    sev = MessageSeverity.RecoverableError;
                    t = MessageType.TextureCreateError;
                    break;
                case EngineMessageType.SharpDXBufferCreationError:
                    sev = MessageSeverity.RecoverableError;
                    t = MessageType.SharpDXBufferCreationError;
                    break;
                case EngineMessageType.RequirementsNotMet:
                    sev = MessageSeverity.Warning;
                    t = MessageType.RequirementsNotMet;
                    break;
                case EngineMessageType.MemoryAllocationError:
                    sev = MessageSeverity.RecoverableError;
                    t = MessageType.MemoryAllocationError;
                    break;
                case EngineMessageType.ResourceHandlingError:
                    sev = MessageSeverity.RecoverableError;
                    t = MessageType.ResourceHandlingError;
                    break;
                case EngineMessageType.ImagePresentationTimeout:
                    sev = MessageSeverity.RecoverableError;
                    t = MessageType.ImagePresentationTimeout;
                    break;
                case EngineMessageType.RenderingDeviceBlacklisted:
                    sev = MessageSeverity.Warning;
                    t = MessageType.RenderingDeviceBlacklisted;
                    break;
                case EngineMessageType.RenderInvalidCall:
                    sev = MessageSeverity.Warning;
                    t = MessageType.RenderInvalidCall;
                    break;
                case EngineMessageType.RenderDeviceCreateFailed:
                    sev = MessageSeverity.Warning;
                    t = MessageType.RenderDeviceCreateFailed;
                    break;
                case EngineMessageType.ShaderLoadingFailed:
                    sev = MessageSeverity.Information;
                    t = MessageType.ShaderLoadingFailed;
                    break;
                case EngineMessageType.InvalidSaveFileFormat:
                    sev = MessageSeverity.Information;
                    t = MessageType.InvalidSaveFileFormat;
                    break;
                default: //common category
                    sev = MessageSeverity.Warning;
                    t = MessageType.EngineMessage;
                    break;
            }
            qbtwo(sev, t, message.ukdpy, message.ukdpw, "");
            if (message.ukdpu == EngineMessageType.FrontBufferAvailable)
            {
                // If mcrkc returns true, the device test state is set to uesti. A repaint follows
                // either way.
                if (m_rd.mcrkc())
                    oapet = kerws.uesti;
                FullRepaint();
            }
            else if (message.ukdpu == EngineMessageType.FrontBufferNotAvailable)
            {
                //Disable Device Test;
                if (!m_rd.mcrkc())
                {
                    oapet = kerws.uestn;
                    if (oapdf != null)
                        oapdf.Stop();
                }
                FullRepaint();
            }
            else if (message.ukdpu == EngineMessageType.MultisamplingQualityLevels)
            {
                FullRepaint();
            }
            else if (message.ukdpu == EngineMessageType.ImagePresentationTimeout ||
                message.ukdpu == EngineMessageType.ShaderLoadingFailed)
            {
                //do nothing
            }
            else
                qbttz();
        }


        /// <summary>
        /// Drives a triangle wave with a 2000 ms period from oapca. For example, at 2500 ms elapsed
        /// the phase is 500, so percent is 25 and the blend factor is 50 from start to stop. At
        /// 3500 ms percent is 75 and the factor is (75-50)*2 = 50 from stop back to start. The
        /// factor always stays between 0 and 100.
        /// </summary>
        private void EffectControllerTimer_Tick(object sender, EventArgs e)
        {
            // Periodically blends the highlight colors used when an error has occurred.
            if (m_bDisposing)
                return;

            double percent = (100 * (oapca.ElapsedMilliseconds % 2000)) / (double)2000;
            if (percent <= 50)
            {
                oapbn = global::tcwxo.hqdsx(DefaultColors.BlinkGradientStart).vhurk(global::tcwxo.hqdsx(DefaultColors.BlinkGradientStop), percent * 2);
                oapbp = ElvaRo.RenderingDefinitions.ColorRD.Black.vhurk(ElvaRo.RenderingDefinitions.ColorRD.White, percent * 2);
                oapbo = ElvaRo.RenderingDefinitions.ColorRD.Black.vhurk(ElvaRo.RenderingDefinitions.ColorRD.White, percent * 2);
                oapbr = ElvaRo.RenderingDefinitions.ColorRD.Black.vhurk(ElvaRo.RenderingDefinitions.ColorRD.White, percent * 2);
                oapbs = ElvaRo.RenderingDefinitions.ColorRD.Black.vhurk(ElvaRo.RenderingDefinitions.ColorRD.White, percent * 2);
                oapbq = ElvaRo.RenderingDefinitions.ColorRD.Black.vhurk(ElvaRo.RenderingDefinitions.ColorRD.White, percent * 2);
            }
            else
            {
                oapbn = global::tcwxo.hqdsx(DefaultColors.BlinkGradientStop).vhurk(global::tcwxo.hqdsx(DefaultColors.BlinkGradientStart), (percent - 50) * 2);
                oapbp = ElvaRo.RenderingDefinitions.ColorRD.White.vhurk(ElvaRo.RenderingDefinitions.ColorRD.Black, (percent - 50) * 2);
                oapbo = ElvaRo.RenderingDefinitions.ColorRD.White.vhurk(ElvaRo.RenderingDefinitions.ColorRD.Black, (percent - 50) * 2);
                oapbr = ElvaRo.RenderingDefinitions.ColorRD.White.vhurk(ElvaRo.RenderingDefinitions.ColorRD.Black, (percent - 50) * 2);
                oapbs = ElvaRo.RenderingDefinitions.ColorRD.White.vhurk(ElvaRo.RenderingDefinitions.ColorRD.Black, (percent - 50) * 2);
                oapbq = ElvaRo.RenderingDefinitions.ColorRD.White.vhurk(ElvaRo.RenderingDefinitions.ColorRD.Black, (percent - 50) * 2);
            }
            // The five black/white blends then get the alpha given by the SWP_HIDEWINDOW constant.
            // oapbn keeps the alpha produced by its blend.
            oapbp = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(SWP_HIDEWINDOW, oapbp);
            oapbo = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(SWP_HIDEWINDOW, oapbo);
            oapbr = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(SWP_HIDEWINDOW, oapbr);
            oapbs = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(SWP_HIDEWINDOW, oapbs);
            oapbq = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(SWP_HIDEWINDOW, oapbq);

            //back up mouse cursor
            if (Cursor != MouseCursors.Default)
            {
                oapks = Cursor;
            }
            else
            {
                oapks = null;
            }
            // The timer stops after every tick, so StartEffectControllerTimer has to be called
            // again for another tick. qbtrw runs only when oapem is tqohr, meaning no
            // BeginUpdateInternal is active.
            m_effectControllerTimer.Stop();

            if (oapem == kerwr.tqohr)
            {
                qbtrw();
            }
        }




        /// <summary>
        /// Returns the RenderingEngine.
        /// </summary>
        internal RenderingEngine.IRenderingEngine ActiveRenderingEngine
        {
            // m_rd may be the GDI engine while UpdateGdiRendering has swapped it in. The original
            // engine is then held in m_OrgEngine.
            get { return m_rd; }
        }




        /// <summary>
        /// The old fill is disposed only when a different instance replaces it, so passing the
        /// current fill again keeps it alive. A null fill is accepted and simply clears the field.
        /// </summary>
        private void SetBackgroundFill(Fill fill)
        {
            if (m_fillBackground != null && m_fillBackground != fill)
                m_fillBackground.Dispose();
            m_fillBackground = fill;
            if (m_fillBackground != null)
                m_fillBackground.ysrit(this);
        }


        /// <summary>
        /// Same replacement rule as SetBackgroundFill. ResetPrivateMembers then clears the title's
        /// cached rectangle and index.
        /// </summary>
        private void SetTitle(Titles.ChartTitle title)
        {
            if (m_title != null && m_title != title)
                m_title.Dispose();
            m_title = title;
            if (m_title != null)
                m_title.ysrit(this);
            ResetPrivateMembers();
        }


        /// <summary>
        /// Passing the current view returns at once. Any exception from sdrmh, ysrit or qbtwj is
        /// swallowed, and SetActiveView still runs. A null view clears m_viewXY without calling
        /// SetActiveView.
        /// </summary>
        private void SetViewXY(Views.ViewXY.ViewXY view)
        {
            if (view == m_viewXY)
                return;
            if (m_viewXY != null && m_viewXY != view)
                m_viewXY.Dispose();
            m_viewXY = view;
            if (m_viewXY != null)
            {
                try
                {
                    m_viewXY.sdrmh();
                    m_viewXY.ysrit(this);
                    qbtwj(false);
                }
                catch
                {
                }
                SetActiveView(m_chartType);
            }
        }
        /// <summary>
        /// Unlike SetViewXY, passing the current instance again still runs sdrmh, ysrit, qbtwj and
        /// SetActiveView. The same holds for the Smith, 3D and Pie3D setters below.
        /// </summary>
        private void SetViewPolar(Views.ViewPolar.ViewPolar view)
        {
            if (m_viewPolar != null && m_viewPolar != view)
                m_viewPolar.Dispose();
            m_viewPolar = view;
            if (m_viewPolar != null)
            {
                try
                {
                    m_viewPolar.sdrmh();
                    m_viewPolar.ysrit(this);
                    qbtwj(false);
                }
                catch (Exception)
                {
                }
                SetActiveView(m_chartType);
            }
        }
        private void SetViewSmith(Views.ViewSmith.ViewSmith view)
        {
            if (m_viewSmith != null && m_viewSmith != view)
                m_viewSmith.Dispose();
            m_viewSmith = view;
            if (m_viewSmith != null)
            {
                try
                {
                    m_viewSmith.sdrmh();
                    m_viewSmith.ysrit(this);
                    qbtwj(false);
                }
                catch (Exception)
                {
                }
                SetActiveView(m_chartType);
            }
        }
        private void SetView3D(Views.View3D.View3D view)
        {
            if (m_view3D != null && m_view3D != view)
                m_view3D.Dispose();
            m_view3D = view;
            if (m_view3D != null)
            {
                try
                {
                    m_view3D.sdrmh();
                    m_view3D.ysrit(this);
                    qbtwj(false);
                }
                catch (Exception)
                {
                }
                SetActiveView(m_chartType);
            }
        }
        private void SetViewPie3D(Views.ViewPie3D.ViewPie3D view)
        {
            if (m_viewPie3D != null && m_viewPie3D != view)
                m_viewPie3D.Dispose();
            m_viewPie3D = view;
            if (m_viewPie3D != null)
            {
                try
                {
                    m_viewPie3D.sdrmh();
                    m_viewPie3D.ysrit(this);
                    qbtwj(false);
                }
                catch (Exception)
                {
                }
                SetActiveView(m_chartType);
            }
        }





        /// <summary>
        /// m_chartType is stored before the try, so it keeps the new value even if switching fails.
        /// The work runs inside BeginUpdateInternal/EndUpdateInternal. Exceptions are swallowed,
        /// but the finally block always calls qbtwj(false) and EndUpdateInternal, which may render.
        /// </summary>
        private void SetActiveView(ActiveView view)
        {
            m_chartType = view;

            BeginUpdateInternal();
            try
            {
                qbtvq();
                switch (m_chartType)
                {
                    case Charting.ActiveView.View3D:
                        oapbh = m_view3D;
                        oapbi = m_view3D;
                        qbtpw(this.Handle);
                        break;
                    case Charting.ActiveView.ViewPie3D:
                        oapbh = m_viewPie3D;
                        oapbi = m_viewPie3D;
                        qbtpw(this.Handle);
                        break;
                    case Charting.ActiveView.ViewXY:
                        // oapbh points at m_view3D for every type except ViewPie3D. The 2D views
                        // call qbtpv with the handle and 0, while the 3D types call qbtpw.
                        oapbh = m_view3D;
                        oapbi = m_viewXY;
                        qbtpv(this.Handle, 0);
                        break;
                    case Charting.ActiveView.ViewPolar:
                        oapbh = m_view3D;
                        oapbi = m_viewPolar;
                        qbtpv(this.Handle, 0);
                        break;
                    case Charting.ActiveView.ViewSmith:
                        oapbh = m_view3D;
                        oapbi = m_viewSmith;
                        qbtpv(this.Handle, 0);
                        break;
                    default:
                        oapbh = m_view3D;
                        oapbi = null;
                        break;
                }
                // QLAA is switched on when the line anti-aliasing type chosen for this view kind
                // is QLAA. The 2D setting is used when oapbi is a View2D, and the 3D setting
                // otherwise.
                if (m_rd != null && m_rd is global::tcwrr)
                {
                    (m_rd as global::tcwrr).QLAA = (oapbi is Views.View2D ? m_renderOptions.m_LineAAType2D : m_renderOptions.m_LineAAType3D) == LineAntiAliasingType.QLAA;
                }
                qbtui();
                qbtwh();
                if (oapkn != null)
                    m_reGDI.AllowClipOptimization = !(oapbi is Views.ViewRound.ViewRoundBase);
            }
            catch (Exception)
            { }
            finally
            {
                qbtwj(false);
                EndUpdateInternal();
            }
        }

        /// <summary>
        /// Passing null creates a fresh ChartOptions bound to this chart, so m_chartOptions is
        /// never null afterwards. A different previous instance is disposed.
        /// </summary>
        private void SetChartOptions(ChartOptions options)
        {
            if (m_chartOptions != null && m_chartOptions != options)
                m_chartOptions.Dispose();
            m_chartOptions = options;
            if (m_chartOptions == null)
                m_chartOptions = new ChartOptions(this);
            else
                m_chartOptions.ysrit(this);
        }

        /// <summary>
        /// Same-instance assignment does nothing. Otherwise the old options are always disposed.
        /// qbtyi runs only if the headless mode changes, and the already-set-to-device flag is
        /// cleared. Null is replaced by fresh options through CreateRenderOptions.
        /// </summary>
        private void SetRenderOptions(Views.RenderOptionsCommon options)
        {
            if (options == m_renderOptions)
                return;
            if (m_renderOptions != null)
                m_renderOptions.Dispose();
            m_renderOptions = options;
            if (m_renderOptions != null)
            {
                if (m_renderOptions.HeadlessMode != oapfc)
                    qbtyi(m_renderOptions.HeadlessMode);
                m_renderOptions.m_bRenderOptionsAlreadySetToDevice = false;
                m_renderOptions.ysrit(this);
            }
            else
                CreateRenderOptions(null);
        }
        /// <summary>
        /// GDI rendering applies only to ViewXY and round views, and is on when the ViewXY options
        /// ask for it or m_bTriggerGDIRender is set. A non-null m_OrgEngine means the GDI engine is
        /// currently swapped in, and it is the only way back to the original engine.
        /// </summary>
        private void UpdateGdiRendering()
        {
            //GDI+ Render
            oapfg = false;
            if (oapbi is Views.ViewXY.ViewXY || oapbi is Views.ViewRound.ViewRoundBase)
            {
                if (m_renderOptions.m_renderOptionsViewXY != null)
                    oapfg = m_renderOptions.m_renderOptionsViewXY.m_bGDIRendering || m_bTriggerGDIRender;
            }

            // The current engine is saved in m_OrgEngine before m_rd is replaced. oapem is set
            // back afterwards to the value it had before qbtty and qbtwj ran.
            if (oapfg && m_rd != m_reGDI && m_rd != null)
            {
                //laitetaan gdi
                kerwr previousState = oapem;
                qbtty(global::tcwyb.ookme);
                qbtwj(true);

                m_OrgEngine = m_rd;
                m_rd = m_reGDI;
                UpdatePresentCallback();

                oapem = previousState;
            }
            else if (!oapfg && m_OrgEngine != null)
            {
                //poistetaan gdi
                if (m_reGDI.yeqqu != global::tcwxy.fofgt)
                {
                    if (m_reGDI.yeqqu == global::tcwxy.fofgu)
                        qbtsn();
                    m_reGDI.yeqqu = global::tcwxy.fofgt;
                }
                qbtty(global::tcwyb.ookme);
                qbtwj(true);
                m_rd = m_OrgEngine;
                m_OrgEngine = null;
                UpdatePresentCallback();
            }
        }
        /// <summary>
        /// The present callback is source.atqfb when a source is given, otherwise the current
        /// engine's mcrno, and null when there is neither.
        /// </summary>
        private void UpdatePresentCallback(global::tcwxj source = null)
        {
            if (source == null && m_rd != null)
            {
                oapfv = m_rd.mcrno;
            }
            else if (source != null)
            {
                oapfv = source.atqfb;
            }
            else
                oapfv = null;
        }

        /// <summary>
        /// Currently active view object.
        /// </summary>
        [Description("Currently active view object.")]
        public Views.ViewBase ActiveViewObject
        {
            get { return oapbi; }
        }

        /// <summary>
        /// oapfx counts every internal begin/end, including those from SetActiveView. oapfw counts
        /// only the public BeginUpdate/EndUpdate calls.
        /// </summary>
        public int GetBeginUpdateCount()
        {
            return oapfx;
        }
        public int GetBeginUpdateCountPublic() { return oapfw; }
        /// <summary>
        /// Resets only the internal count. The public count in oapfw and the update state in oapem
        /// are left as they are.
        /// </summary>
        public void ResetBeginUpdateCount()
        {
            lock (oapen)
            {
                oapfx = 0;
            }
        }
        /// <summary>
        /// The public count goes up after BeginUpdateInternal, so the duration check sees the old
        /// value. On a first BeginUpdate it sees 0 and restarts the stopwatch.
        /// </summary>
        public void BeginUpdate()
        {
            BeginUpdateInternal();
            oapfw++;
        }
        /// <summary>
        /// Only the tqohr state moves to tqohs, and any other state is kept. The duration check and
        /// the increment happen under the same lock.
        /// </summary>
        internal void BeginUpdateInternal()
        {
            lock (oapen)
            {
                if (oapem == kerwr.tqohr)
                {
                    oapem = kerwr.tqohs;
                }
                CheckBeginUpdateDuration();
                oapfx++;
            }
        }


        public void EndUpdate()
        {
            oapfw--;

            EndUpdateInternal(true);
        }
        /// <summary>
        /// Any EndUpdateInternal sets tqohs back to tqohr, even while oapfx is still above zero.
        /// The exception is thrown after the decrement, so an unmatched EndUpdate leaves the count
        /// at -1. Rendering then happens only when render is true and oapcf is zero.
        /// </summary>
        internal void EndUpdateInternal(bool render = true)
        {
            lock (oapen)
            {
                oapfx--;
                if (oapem == kerwr.tqohs)
                {
                    oapem = kerwr.tqohr;
                }
            }
            CheckBeginUpdateDuration();
            if (oapfx < 0)
                throw new ChartException(this, MessageType.BeginUpdateEndUpdateCallCountMismatch, "Check that every use of BeginUpdate has EndUpdate and vice versa.", true);
            if (oapcf == 0 & render)
                qbtrw();
        }

        /// <summary>
        /// The stopwatch is created lazily and restarted whenever the public count is 0. Once the
        /// public count stays above zero longer than oaphn ms, the next check sends the warning
        /// once. oapho then suppresses further warnings until the count returns to 0.
        /// </summary>
        private void CheckBeginUpdateDuration()
        {
            if (oaphp == null)
                oaphp = new Stopwatch();
            if (oapfw == 0)
            {
                //reset
                oaphp.Restart();
                oapho = false;
            }
            else
            {
                if (!oapho)
                {
                    //check hanging
                    long i = oaphp.ElapsedMilliseconds;
                    if (i > oaphn)
                    {
                        //error message: BeginUpdate is used too many times in row.
                        qbtwo(MessageSeverity.Warning, MessageType.BeginUpdateEndUpdateCallCountMismatch, this, string.Format("BeginUpdate has been used {0} times within {1} ms. The graph is not updated while BeginUpdate is active. Check that every use of BeginUpdate has EndUpdate and vice versa.", oapfw, i), null);
                        oapho = true;
                    }
                }
            }
        }

        #region Reset Private Members


        /// <summary>
        /// Called during initialisation and from SetTitle. It clears oapdi and marks the title's
        /// cached rectangle as empty and its nvjuc index as -1.
        /// </summary>
        internal void ResetPrivateMembers()
        {
            //**** RESET PRIVATE MEMBERS ****//
            oapdi = null;
            if (m_title != null)
            {
                m_title.nvjtv = ElvaRo.RenderingDefinitions.RectangleRD.Empty;
                m_title.nvjuc = -1;
            }
        }
        #endregion
    }
}

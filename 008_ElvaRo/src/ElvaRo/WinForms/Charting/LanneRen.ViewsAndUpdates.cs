/*
 * Sets up a WinForms chart control and keeps its views, render engine and update state consistent.
 * ibifn initializes the control in a fixed order: render options, timers, background fill, the
 * five views, the active-view selection, the title, and finally the render device. Each setter
 * disposes the object it replaces, reparents the new one, frees draw data and reselects the active
 * view. Update batches are shared state: ibigs and ibigt change the lmtgx counter and the lmtfk
 * state under m_renderingStateLock, and SetActiveView runs inside such a batch. DPI changes,
 * session switches and engine messages change lmtfr, free draw data, and either repaint or
 * schedule a device rebuild, while SwapGdiEngine moves m_rd between the original engine and the
 * GDI engine.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;

using Microsoft.Win32;

using ElvaRo.Licensing;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.WinForms.Charting.Views.View3D;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using ElvaRo.WinForms.Charting.Views.ViewPolar;
using ElvaRo.WinForms.Charting.Views.ViewSmith;
using ElvaRo.WinForms.Charting.Views.ViewPie3D;
using ElvaRo.WinForms.Charting.Views.ViewRound;
using EngineMessageType = ElvaRo.WPF.BindableCharting.EngineMessageType;
using MessageSeverity = ElvaRo.WPF.BindableCharting.MessageSeverity;
using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;

namespace ElvaRo.WinForms.Charting
{
	public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt
	{
        /// <summary>
        /// Returns the static lmthd, which ibifn increments once for each chart it initializes;
        /// unlike lmthe, no event reports it.
        /// </summary>
        internal static int ibifk() { return lmthd; }

        /// <summary>
        /// The count is stored whatever raiseEvent is. TotalChartCountChanged is raised only when
        /// raiseEvent is true and the event has subscribers, so the call from ibifn, which passes
        /// false, raises nothing.
        /// </summary>
        private void SetTotalChartCount(int count, bool raiseEvent)
        {
            lmthe = count;

            if (raiseEvent)
            {
                if (TotalChartCountChanged != null)
                {
                    TotalChartCountChangedEventArgs e = new TotalChartCountChangedEventArgs();
                    e.Count = lmthe;
                    TotalChartCountChanged.Invoke(this, e);
                }
            }
        }

        /// <summary>
        /// Recomputes scaling for the new DPI, then frees all draw data and rechecks pixel
        /// alignment before the control is repainted. Only when the DPI or scale actually changed
        /// do OnDPIChanged handlers get to accept the window rectangle suggested with the message.
        /// </summary>
        private unsafe void HandleDpiChanged(nint hwnd, IntPtr newDpi, nint suggestedRect, ref bool handled)
        {
            const int SWP_NOZORDER = 0x0004;
            const int SWP_NOACTIVATE = 0x0010;
            const int SWP_NOOWNERZORDER = 0x0200;

            float oldScale = lmtfy;
            float oldDpi = lmtgq; // old values

            // Only the low 16 bits are kept as the new DPI; for example, a value of 0x00900090
            // yields 0x90, which is 144.
            lmtgq = LoWord(newDpi.ToInt32());
            UpdateDPI();

            // Starts from the chart option, so handlers see the configured default and can
            // override it by reference.
            bool useNonDefaultNewWindowSize = false;
            if (m_chartOptions != null)
                useNonDefaultNewWindowSize = m_chartOptions.m_bAllowDPIChangeInduceWindowResize;

            // Compares against the values captured before UpdateDPI; writing the scale test as !(a
            // == b) also counts a NaN scale as changed.
            bool queryResize = (lmtgq != oldDpi) || !(oldScale == lmtfy);

            // Runs even when nothing changed, so every DPI message discards draw data.
            FreeAllDrawData(true);
            CheckPixelAlignment();

            bool invalidate = true;
            if (queryResize)
            {
                // Both DPI arguments passed are the current lmtgq. A handler that sets the ref
                // flag to false keeps the current window size.
                OnDPIChanged?.Invoke(this, lmtgq, lmtgq, ref useNonDefaultNewWindowSize);

                if (useNonDefaultNewWindowSize)
                {
                    RECT* pRect = (RECT*)suggestedRect;

                    if (pRect != null)
                    {
                        // Size comes from the RECT edges: left 100, top 50, right 900, bottom 650
                        // gives an 800 by 600 window at (100, 50). The flags leave Z order and
                        // activation unchanged.
                        SetWindowPos(hwnd, 0, pRect->left, pRect->top, pRect->right - pRect->left, pRect->bottom - pRect->top, SWP_NOZORDER | SWP_NOOWNERZORDER | SWP_NOACTIVATE);
                        invalidate = false; // window position change repaints the window
                    }
                    // handled becomes true even when suggestedRect is null; in that case
                    // Invalidate still runs below.
                    handled = true;
                }
            }

            if (invalidate)
                Invalidate();
        }

        // ibile (the constructor's first step) and ibilg (the tick of the constructor's 1000 ms timer lmtbl) have no body (README).
        private void ibile()
        {
        }

        private void ibilg(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The order matters. Render options exist before the resize timer reads its interval, all
        /// views exist before SetActiveView, m_viewXY exists before its margins set MinimumSize,
        /// and the device is created before anti-aliasing is configured on it.
        /// </summary>
        private void ibifn(RenderingSettings settings)
        {
            ibile();

            lmtgw = new CustomMessageOptions();
            lmtgw.ChangeParentChartNode(this);
            lmthw = OnLicenseManagerCustomDataReceived;
            CustomWeakEventAggregator.Subscribe(lmthw);

            // lmtft is true only for OS version 5.1 or 5.2; version 5.0 or 6.x gives false.
            lmtfw = DpiHelper.CheckIsProcessDPIAware();
            lmtft = (Environment.OSVersion.Version.Major == 5 && (Environment.OSVersion.Version.Minor == 1 || Environment.OSVersion.Version.Minor == 2));

            // The ID is the count before this chart is added, so the first chart gets ID 0 and the
            // count becomes 1, with no event raised.
            m_iID = lmthe;
            SetTotalChartCount(lmthe + 1, false);
            lmthd++;

            m_CustomDynamicTheme = new ThemeBasics();
            m_DynamicTheme = new ThemeBasics();

            CreateRenderOptions(settings);

            Options = new ChartOptions();

            InitializeComponent();

            if (settings != null && settings.ChartMessageDelegate != null)
                this.ChartMessage += settings.ChartMessageDelegate;

            // Both timers are created stopped; lmtbl is started near the end of this method, and
            // the recreater timer is not started here.
            SetupTimer(ref m_timerRenderDeviceRecreater, RenderDeviceRecreaterTimer_Tick, 500, false);

            SetupTimer(ref lmtbl, ibilg, 1000, false);

            // With Opaque and AllPaintingInWmPaint set, the background is not erased separately
            // and all drawing happens in the control's own paint handling.
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.Opaque | ControlStyles.AllPaintingInWmPaint, true);

            // Lock, logoff and disconnect, and their opposites, are handled in
            // SystemEvents_SessionSwitch.
            SystemEvents.SessionSwitch += SystemEvents_SessionSwitch;
            // Runs for the control's lifetime; EffectTimer_Tick derives the blink phase from its
            // elapsed time.
            lmtcl = new Stopwatch();
            lmtcl.Start();

            // A positive override lowers the processor count but never raises it: with 16
            // processors, an override of 4 gives 4, while 0 or 32 leaves 16.
            lmtdg = Environment.ProcessorCount;
            int iCPUOverride = __embed_GetLogicalProcessorCount();
            if (iCPUOverride > 0 && iCPUOverride < lmtdg)
                lmtdg = iCPUOverride;

            ibigv();

            this.BackColor = DefaultColors.Background;
            this.Dock = DockStyle.None;

            // The background color is also kept as an ARGB integer in m_iColorRenderDeviceClear.
            CreateBackgroundFill();
            m_iColorRenderDeviceClear = DefaultColors.Background.ToArgb();

            lmtco = new ElvaRo.WinForms.Charting.Fill(null);

            // Each Create method disposes any existing view before building a new one that is
            // owned by this chart.
            CreateView3D();
            CreateViewXY();
            CreateViewPolar();
            CreateViewSmith();
            CreateViewPie3D();
            // The view selection must follow the creation of all views, because SetActiveView assigns
            // lmtbs and lmtbt from those fields.
            SetActiveView(m_chartType);

            // default size
            this.MinimumSize = new Size(
                m_viewXY.m_iMarginLeft + m_viewXY.m_iMarginRight,
                m_viewXY.m_iMarginTop + m_viewXY.m_iMarginBottom);

            CreateTitle();

            // Anti-aliasing is switched off only if a device was actually created; lmtfq is
            // cleared either way.
            RecreateRenderDevice();

            lmtfq = false;
            if (m_rd != null)
                m_rd.EnableAntiAlias(false);

            StartEffectTimer();

            lmtcf = ibihh;
            lmtdj = OnResizeInner;

            // Each fill is created only when still null, but both are forced to a solid fill in
            // every case.
            if (lmtcm == null)
                lmtcm = new Fill(null);
            lmtcm.m_enumGradientFillType = GradientFill.Solid;

            if (lmtcn == null)
                lmtcn = new Fill(null);
            lmtcn.m_enumGradientFillType = GradientFill.Solid;

            MouseEnter += Chart_MouseEnter;
            MouseLeave += Chart_MouseLeave;

            this.HandleCreated += Chart_HandleCreated;

            // If render options are missing, the interval falls back to WM_ENABLE.
            SetupTimer(ref m_timerResizeUpdate, t_BufferedRendering_Tick, m_renderOptions != null ? m_renderOptions.m_iUpdateOnResizeTimeInterval : WM_ENABLE, false);

            m_legendBoxLayoutCalculator = new LegendBoxLayoutCalculator();

            // Set under the same lock that ibigs and ibigt use; exluz is the value that ibigs
            // changes to exlva and ibigt restores.
            lock (m_renderingStateLock)
                lmtfk = dgjsy.exluz;
            lmtbl.Start();

            UpdateHintAndStatisticsCollection();

            SetupTimer(ref m_scalingTimer, ScalingTimer_Tick, 35, false);

            m_listTextsDrawAnnotationsXY = new();
            lmtkn = new Dictionary<int, List<int>>();

            m_touchPointContainer = new(2);
        }

        /// <summary>
        /// The old timer is stopped and disposed before it is replaced. The new timer comes back
        /// through ref, stopped; callers start it themselves, as StartEffectTimer and ibifn do.
        /// </summary>
        void SetupTimer(ref System.Windows.Forms.Timer timer, Action<object, EventArgs> handler, int interval, bool start = false)
        {
            if (timer != null)
            {
                timer.Stop();
                timer.Tick -= handler.Invoke;
                timer.Dispose();
            }
            timer = new System.Windows.Forms.Timer();
            timer.Tick += handler.Invoke;
            timer.Interval = interval;
        }

        /// <summary>
        /// The System.Timers variant; unless a SynchronizingObject is set, its Elapsed event is
        /// raised on a thread-pool thread, not on the UI thread.
        /// </summary>
        void SetupElapsedTimer(ref System.Timers.Timer timer, System.Timers.ElapsedEventHandler handler, int interval, bool start = false)
        {
            if (timer != null)
            {
                timer.Stop();
                timer.Elapsed -= handler;
                timer.Dispose();
            }
            timer = new System.Timers.Timer();
            timer.Elapsed += handler.Invoke;
            timer.Interval = interval;
        }

        /// <summary>
        /// Runs every 35 ms while started. Every axis in both XY axis lists is reattached to the
        /// view if its parent differs. ScaleContinuation is then called only for visible axes whose
        /// continuation mode is not None.
        /// </summary>
        void ScalingTimer_Tick(object sender, EventArgs e)
        {
            if (m_viewXY == null)
                return;

            if (m_viewXY.m_listXAxes != null)
            {
                foreach (AxisX axis in m_viewXY.m_listXAxes)
                {
                    if (axis.m_Parent != m_viewXY)
                        axis.ChangeParentChartNode(m_viewXY);
                    if (axis.m_bVisible && axis.m_scalingContinuation != AxisXYBase.ScalingContinuation.None)
                        axis.ScaleContinuation();
                }
            }

            if (m_viewXY.m_listYAxes != null)
            {
                foreach (AxisY axis in m_viewXY.m_listYAxes)
                {
                    if (axis.m_Parent != m_viewXY)
                        axis.ChangeParentChartNode(m_viewXY);
                    if (axis.m_bVisible && axis.m_scalingContinuation != AxisXYBase.ScalingContinuation.None)
                        axis.ScaleContinuation();
                }
            }
        }

        void CreateView3D()
        {
            if (m_view3D != null)
                m_view3D.Dispose();
            m_view3D = new ElvaRo.WinForms.Charting.Views.View3D.View3D(this);
        }
        void CreateViewXY()
        {
            if (m_viewXY != null)
                m_viewXY.Dispose();
            m_viewXY = new ElvaRo.WinForms.Charting.Views.ViewXY.ViewXY(this);
        }
        void CreateViewPolar()
        {
            if (m_viewPolar != null)
                m_viewPolar.Dispose();
            m_viewPolar = new ElvaRo.WinForms.Charting.Views.ViewPolar.ViewPolar(this);
        }
        void CreateViewSmith()
        {
            if (m_viewSmith != null)
                m_viewSmith.Dispose();
            m_viewSmith = new ElvaRo.WinForms.Charting.Views.ViewSmith.ViewSmith(this);
        }
        void CreateViewPie3D()
        {
            if (m_viewPie3D != null)
                m_viewPie3D.Dispose();
            m_viewPie3D = new ElvaRo.WinForms.Charting.Views.ViewPie3D.ViewPie3D(this);
        }

        /// <summary>
        /// The old title is disposed first, and the new one starts with LC_NAME as its text.
        /// </summary>
        void CreateTitle()
        {
            if (m_title != null)
                m_title.Dispose();

            m_title = new ElvaRo.WinForms.Charting.Titles.ChartTitle(this);
            m_title.m_strTitleText = LC_NAME;
        }

        /// <summary>
        /// Only sets m_bTweakPresentsDisabled; TweakEnablePresent clears it again.
        /// </summary>
        public void TweakDisablePresent()
        {
            m_bTweakPresentsDisabled = true;
        }
        public void TweakEnablePresent()
        {
            m_bTweakPresentsDisabled = false;
        }

        /// <summary>
        /// Unlike the other timers, this one is started right away; EffectTimer_Tick stops it
        /// again.
        /// </summary>
        void StartEffectTimer()
        {
            SetupTimer(ref m_effectControllerTimer, EffectTimer_Tick, WM_ENABLE, false);
            m_effectControllerTimer.Start();
        }
        /// <summary>
        /// The options' headless mode is passed to ibims at once, so the engine mode matches the
        /// options from the start.
        /// </summary>
        void CreateRenderOptions(RenderingSettings settings)
        {
            m_renderOptions = new ElvaRo.WinForms.Charting.Views.RenderOptionsCommon(this, settings);
            ibims(m_renderOptions.HeadlessMode);
        }

        /// <summary>
        /// Builds a radial stretched gradient at -45 degrees. AssignColorUI sets both the UI color
        /// and the render color of each gradient end.
        /// </summary>
        void CreateBackgroundFill()
        {
            if (m_fillBackground != null)
                m_fillBackground.Dispose();

            m_fillBackground = new ElvaRo.WinForms.Charting.Fill(this);
            ChartTools.AssignColorUI(ref m_fillBackground.m_colorUI, DefaultColors.Background, ref m_fillBackground.m_color);
            ChartTools.AssignColorUI(ref m_fillBackground.m_colorGradientUI, DefaultColors.BackgroundGradient, ref m_fillBackground.m_colorGradient);
            m_fillBackground.m_dGradientDirection = -45;
            m_fillBackground.m_enumGradientFillType = GradientFill.RadialStretched;
        }

        /// <summary>
        /// Does nothing while lmtga, the flag SetRenderOptions compares with HeadlessMode, is true.
        /// Lock, logoff and disconnect set lmtfr to phltp and stop device recreation, while logon,
        /// unlock and connect set phlto and schedule a rebuild. Any other reason is ignored.
        /// </summary>
        void SystemEvents_SessionSwitch(object sender, SessionSwitchEventArgs e)
        {
            if (lmtga)
                return;

            if ((e.Reason == SessionSwitchReason.ConsoleDisconnect ||
                e.Reason == SessionSwitchReason.RemoteDisconnect ||
                e.Reason == SessionSwitchReason.SessionLogoff ||
                e.Reason == SessionSwitchReason.SessionLock))
            {
                lmtfr = dgjsz.phltp;
                m_timerRenderDeviceRecreater?.Stop();
                return;
            }

            if (e.Reason == SessionSwitchReason.ConsoleConnect ||
                e.Reason == SessionSwitchReason.RemoteConnect ||
                e.Reason == SessionSwitchReason.SessionLogon ||
                e.Reason == SessionSwitchReason.SessionUnlock)
            {
                lmtfr = dgjsz.phlto;
                RecreateRenderDeviceWithTimer();
            }
        }

        /// <summary>
        /// XY resets m_viewXY; 3D and pie reset lmtbs, which SetActiveView points at m_view3D or
        /// m_viewPie3D for those types; polar and Smith reset nothing.
        /// </summary>
        void ResetActiveViewInteraction()
        {
            if (m_chartType == ActiveView.ViewXY)
            {
                if (m_viewXY != null)
                    m_viewXY.ResetUserInteraction();
            }
            else if (m_chartType == ActiveView.View3D || m_chartType == ActiveView.ViewPie3D)
            {
                if (lmtbs != null)
                    lmtbs.ResetUserInteraction();
            }
        }

        /// <summary>
        /// lmtfq is set before FullRepaint, so the first repaint after the handle exists is a full
        /// update.
        /// </summary>
        void Chart_HandleCreated(object sender, EventArgs e)
        {
            // Force full chart update
            lmtfq = true;
            this.FullRepaint();
        }

        /// <summary>
        /// Returns an empty string unless CheckLicense reports 0. Otherwise it sends a request with
        /// a 3500 ms timeout to SL(3449) followed by sProvider and returns the whole response body.
        /// Any exception on the way returns SL(4031) instead.
        /// </summary>
        public string RTK(string sProvider)
        {
            int testBitness = -1;
            CheckLicense(out testBitness);
            if (testBitness != 0)
            {
                return "";
            }

            WebRequest request = WebRequest.Create(SL(3449) + sProvider);
            request.Timeout = 3500;
            // Get the response.
            try
            {
                WebResponse response = request.GetResponse();
                // The cast expects an HTTP response; any exception it throws is also turned into
                // the fallback by the catch below.
                Console.WriteLine(((HttpWebResponse)response).StatusDescription);
                string responseFromServer = "";
                using (System.IO.Stream dataStream = response.GetResponseStream())
                {
                    //open data stream for the response
                    StreamReader reader = new StreamReader(dataStream);
                    responseFromServer = reader.ReadToEnd();
                }
                response.Close();

                return responseFromServer;
            }
            catch (Exception)
            {
                return SL(4031);
            }
        }

        /// <summary>
        /// The native parent is changed with SetParent, and the handle is stored in lmtdk so that
        /// GetParentWindow can return it while the WinForms Parent is null.
        /// </summary>
        public void SetParentWindow(IntPtr hwnd)
        {
            SetParent(this.Handle, hwnd);
            lmtdk = hwnd;
        }
        public IntPtr GetParentWindow()
		{
            // Use handle if parent is null
            if(Parent == null)  
                return lmtdk;
            else
                return Parent.Handle;      
        }
        /// <summary>
        /// Maps each engine message to a severity and type, reports it, and then reacts. When the
        /// front buffer becomes available, lmtfr becomes phltk if the device is ready, and the
        /// chart repaints. When it becomes unavailable, lmtfr becomes phltp and recreation stops if
        /// the device is not ready, and the chart repaints. MultisamplingQualityLevels only
        /// repaints. All other types except D3DImageInitFailed, OK, ImagePresentationTimeout and
        /// ShaderLoadingFailed schedule a device rebuild; for example, TextureCreateError is
        /// reported as RecoverableError and then triggers recreation.
        /// </summary>
        internal void ibige(ElvaRo.RenderingEngine.RenderingEngineBase.EngineMessageInfo message)
		{  
			// map MessageType code to severity and type
			MessageSeverity eSeverity = MessageSeverity.Information;
			MessageType eType = MessageType.Unknown;
			switch(message.MessageType)
			{
				case EngineMessageType.RenderDeviceIsLost:
					eSeverity = MessageSeverity.Warning;
					eType = MessageType.RenderDeviceIsLost;
					break;
				case EngineMessageType.RenderInvalidCall:
					eSeverity = MessageSeverity.Warning;
					eType = MessageType.RenderInvalidCall;
					break;
				case EngineMessageType.TextureCreateError:
					eSeverity = MessageSeverity.RecoverableError;
					eType = MessageType.TextureCreateError;
                    break;
				case EngineMessageType.PerformanceWarning:
					eSeverity = MessageSeverity.Warning;
					eType = MessageType.PerformanceWarning;
					break;
				case EngineMessageType.FrontBufferAvailable:
					eSeverity = MessageSeverity.Information;
					eType = MessageType.FrontBufferAvailable;
					break;
				case EngineMessageType.FrontBufferNotAvailable:
					eSeverity = MessageSeverity.Information;
					eType = MessageType.FrontBufferNotAvailable;
					break;
				case EngineMessageType.SharpDXBufferCreationError:
					eSeverity = MessageSeverity.RecoverableError;
					eType = MessageType.SharpDXBufferCreationError;
					break;
				case EngineMessageType.RequirementsNotMet:
					eSeverity = MessageSeverity.Warning;
					eType = MessageType.RequirementsNotMet;
					break;
				case EngineMessageType.ResourceHandlingError:
					eSeverity = MessageSeverity.RecoverableError;
					eType = MessageType.ResourceHandlingError;
					break;
				case EngineMessageType.ImagePresentationTimeout:
					eSeverity = MessageSeverity.RecoverableError;
					eType = MessageType.ImagePresentationTimeout;
					break;
				case EngineMessageType.RenderingDeviceBlacklisted:
					eSeverity = MessageSeverity.Warning;
					eType = MessageType.RenderingDeviceBlacklisted;
					break;
				case EngineMessageType.RenderDeviceCreateFailed:
					eSeverity = MessageSeverity.Warning;
					eType = MessageType.RenderDeviceCreateFailed;
					break;
				case EngineMessageType.ShaderLoadingFailed:
					eSeverity = MessageSeverity.Information;
					eType = MessageType.ShaderLoadingFailed;
					break;
				case EngineMessageType.MemoryAllocationError:
					eSeverity = MessageSeverity.RecoverableError;
					eType = MessageType.MemoryAllocationError;
					break;
				case EngineMessageType.InvalidSaveFileFormat:
					eSeverity = MessageSeverity.Information;
					eType = MessageType.InvalidSaveFileFormat;
					break;
				case EngineMessageType.D3DImageInitFailed:
					eSeverity = MessageSeverity.Warning;
					eType = MessageType.D3DImageInitFailed;
					break;
				case EngineMessageType.OK:
					eSeverity = MessageSeverity.Information;
					eType = MessageType.EngineMessage;
					break;
				// Types not listed, such as MultisamplingQualityLevels, are reported as a Warning
				// of type EngineMessage.
				default:
					eSeverity = MessageSeverity.Warning;
					eType = MessageType.EngineMessage;
					break;
			}

			ReportChartMessage(eSeverity, eType, message.Source, message.Details, "", false);

            if (message.MessageType == EngineMessageType.FrontBufferAvailable)
			{
				if (m_rd.IsReadyForDrawing())
					lmtfr = dgjsz.phltk;

                this.FullRepaint();

                return;
            }
			else if (message.MessageType == EngineMessageType.FrontBufferNotAvailable)
			{
                if (!m_rd.IsReadyForDrawing())
				{
				    lmtfr = dgjsz.phltp;
				    if (m_timerRenderDeviceRecreater != null)
					    m_timerRenderDeviceRecreater.Stop();
				}
                
                this.FullRepaint();
				return;
			}
            else if (message.MessageType == EngineMessageType.MultisamplingQualityLevels)
            {
                this.FullRepaint();

                return;
            }
            else if (message.MessageType != EngineMessageType.D3DImageInitFailed &&
				message.MessageType != EngineMessageType.OK &&
				message.MessageType != EngineMessageType.ImagePresentationTimeout &&
				message.MessageType != EngineMessageType.ShaderLoadingFailed)
			{
				RecreateRenderDeviceWithTimer();
			}
		}

		/// <summary>
		/// Returns at once while disposing. The phase runs from 0 to 100 over each 2000 ms: at 2500
		/// ms elapsed, 500 ms into the cycle gives 25, so the colors sit halfway from start to
		/// stop. At 3500 ms elapsed, 1500 ms gives 75, so the colors sit halfway back from stop to
		/// start.
		/// </summary>
		void EffectTimer_Tick(object sender, EventArgs e)
		{
            if (m_bDisposing)
                    return;

			double dNormalizedBlinkTimer = 100d*(lmtcl.ElapsedMilliseconds%2000L)/2000d;

			if (dNormalizedBlinkTimer <= 50)
			{
				lmtby = (DefaultColors.BlinkGradientStart.ColorToRD()).CalculateGradient(DefaultColors.BlinkGradientStop.ColorToRD(), dNormalizedBlinkTimer*2);

				lmtca = ElvaRo.RenderingDefinitions.ColorRD.Black.CalculateGradient(ElvaRo.RenderingDefinitions.ColorRD.White, dNormalizedBlinkTimer*2);
				lmtbz = ElvaRo.RenderingDefinitions.ColorRD.Black.CalculateGradient(ElvaRo.RenderingDefinitions.ColorRD.White, dNormalizedBlinkTimer*2);
				lmtcc = ElvaRo.RenderingDefinitions.ColorRD.Black.CalculateGradient(ElvaRo.RenderingDefinitions.ColorRD.White, dNormalizedBlinkTimer*2);
				lmtcd = ElvaRo.RenderingDefinitions.ColorRD.Black.CalculateGradient(ElvaRo.RenderingDefinitions.ColorRD.White, dNormalizedBlinkTimer*2);
				lmtcb = ElvaRo.RenderingDefinitions.ColorRD.Black.CalculateGradient(ElvaRo.RenderingDefinitions.ColorRD.White, dNormalizedBlinkTimer*2);
			}
			else
			{
				lmtby = (DefaultColors.BlinkGradientStop.ColorToRD()).CalculateGradient(DefaultColors.BlinkGradientStart.ColorToRD(), (dNormalizedBlinkTimer-50)*2);

				lmtca = ElvaRo.RenderingDefinitions.ColorRD.White.CalculateGradient(ElvaRo.RenderingDefinitions.ColorRD.Black, (dNormalizedBlinkTimer-50)*2);
				lmtbz = ElvaRo.RenderingDefinitions.ColorRD.White.CalculateGradient(ElvaRo.RenderingDefinitions.ColorRD.Black, (dNormalizedBlinkTimer-50)*2);
				lmtcc = ElvaRo.RenderingDefinitions.ColorRD.White.CalculateGradient(ElvaRo.RenderingDefinitions.ColorRD.Black, (dNormalizedBlinkTimer-50)*2);
				lmtcd = ElvaRo.RenderingDefinitions.ColorRD.White.CalculateGradient(ElvaRo.RenderingDefinitions.ColorRD.Black, (dNormalizedBlinkTimer-50)*2);
				lmtcb = ElvaRo.RenderingDefinitions.ColorRD.White.CalculateGradient(ElvaRo.RenderingDefinitions.ColorRD.Black, (dNormalizedBlinkTimer-50)*2);
			}

			// The five black-and-white values are rebuilt through ColorRD.FromArgb, with
			// SWP_HIDEWINDOW as the first argument; lmtby keeps its value as computed.
			lmtca = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(SWP_HIDEWINDOW, lmtca);
			lmtbz = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(SWP_HIDEWINDOW, lmtbz);
			lmtcc = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(SWP_HIDEWINDOW, lmtcc);
			lmtcd = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(SWP_HIDEWINDOW, lmtcd);
			lmtcb = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(SWP_HIDEWINDOW, lmtcb);

			//mouse
			if (this.Cursor != MouseCursors.Default)
				lmtlv = (System.Windows.Forms.Cursor)this.Cursor;
			else
				lmtlv = null;

            (sender as System.Windows.Forms.Timer).Stop();

			m_effectControllerTimer.Stop();

			// CheckNonActivatedHandling runs only while lmtfk is still exluz, that is, while ibigs
			// has not switched it to exlva.
			if (lmtfk == dgjsy.exluz)
                CheckNonActivatedHandling();
		}

		/// <summary>
		/// Exposes the engine currently in m_rd, which SwapGdiEngine may replace with the GDI
		/// engine.
		/// </summary>
		internal ElvaRo.RenderingEngine.IRenderingEngine ufqmy { get { return m_rd; } }

		/// <summary>
		/// The old fill is disposed only when it differs from the new one, so assigning the same
		/// instance keeps it alive. Null is accepted and leaves no background fill.
		/// </summary>
		void SetBackgroundFill(ElvaRo.WinForms.Charting.Fill fill)
		{
			if (m_fillBackground != null && m_fillBackground != fill)
				m_fillBackground.Dispose();
			m_fillBackground = fill;
			if (m_fillBackground != null)
				m_fillBackground.ChangeParentChartNode(this);
		}

		/// <summary>
		/// ibigv then clears the cached title position and measurements, so the new title is
		/// measured again.
		/// </summary>
		void SetTitle(ElvaRo.WinForms.Charting.Titles.ChartTitle title)
		{
			if (m_title != null && m_title != title)
				m_title.Dispose();
			m_title = title;
			if (m_title != null)
				m_title.ChangeParentChartNode(this);
				
			ibigv();
		}

		/// <summary>
		/// Assigning the current instance returns at once. Exceptions from initialization,
		/// reparenting or freeing are swallowed, and SetActiveView still runs so the active view is
		/// reselected. With null, the old view is disposed, the field is cleared and SetActiveView
		/// is not called.
		/// </summary>
		void SetViewXY(ElvaRo.WinForms.Charting.Views.ViewXY.ViewXY view)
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
					m_viewXY.InitInteraction();
					m_viewXY.ChangeParentChartNode(this);
					FreeAllDrawData();
				}
				catch {}

				SetActiveView(m_chartType);
			}
		}

		/// <summary>
		/// Unlike SetViewXY, assigning the current instance again does not dispose it but repeats
		/// initialization, reparenting, freeing and SetActiveView; the Smith, 3D and pie setters
		/// below behave the same way.
		/// </summary>
		void SetViewPolar(ElvaRo.WinForms.Charting.Views.ViewPolar.ViewPolar view)
		{
			if (m_viewPolar != null && m_viewPolar != view)
				m_viewPolar.Dispose();
			m_viewPolar = view;
			if (m_viewPolar != null)
			{
				try
				{
					m_viewPolar.InitInteraction();
					m_viewPolar.ChangeParentChartNode(this);
					FreeAllDrawData();
				}
				catch (Exception) {}

				SetActiveView(m_chartType);
			}
		}

		void SetViewSmith(ElvaRo.WinForms.Charting.Views.ViewSmith.ViewSmith view)
		{
			if (m_viewSmith != null && m_viewSmith != view)
				m_viewSmith.Dispose();
			m_viewSmith = view;
			if (m_viewSmith != null)
			{
				try
				{
					m_viewSmith.InitInteraction();
					m_viewSmith.ChangeParentChartNode(this);
					FreeAllDrawData();
				}
				catch (Exception) {}

				SetActiveView(m_chartType);
			}
		}

		void SetView3D(ElvaRo.WinForms.Charting.Views.View3D.View3D view)
		{
			if (m_view3D != null && m_view3D != view)
				m_view3D.Dispose();
			m_view3D = view;
			if (m_view3D != null)
			{
				try
				{
					m_view3D.InitInteraction();
					m_view3D.ChangeParentChartNode(this);
					FreeAllDrawData();
				}
				catch (Exception) {}

				SetActiveView(m_chartType);
			}
		}

		void SetViewPie3D(ElvaRo.WinForms.Charting.Views.ViewPie3D.ViewPie3D view)
		{
			if (m_viewPie3D != null && m_viewPie3D != view)
				m_viewPie3D.Dispose();
			m_viewPie3D = view;
			if (m_viewPie3D != null)
			{
				try
				{
					m_viewPie3D.InitInteraction();
					m_viewPie3D.ChangeParentChartNode(this);
					FreeAllDrawData();
				}
				catch (Exception) {}

				SetActiveView(m_chartType);
			}
		}

        /// <summary>
        /// Selects the active view inside a batch. The finally block always closes it, so lmtgx
        /// stays balanced even when an exception is swallowed. XY, polar and Smith keep the 3D view
        /// in lmtbs and use TryRegisterTouchWindow; 3D and pie use TryUnregisterTouchWindow.
        /// </summary>
        void SetActiveView(ActiveView view)
		{
			// m_chartType is set before the batch opens. Interaction is cancelled before lmtbs and
			// lmtbt are switched to the new views.
			m_chartType = view;
			ibigs();
			try
			{
				CancelUserInteraction();
				switch (m_chartType)
				{
					case ActiveView.View3D:
						lmtbs = m_view3D;
						lmtbt = m_view3D;
						TryUnregisterTouchWindow(this.Handle);
					break;
					case ActiveView.ViewPie3D:
						lmtbs = m_viewPie3D;
						lmtbt = m_viewPie3D;
						TryUnregisterTouchWindow(this.Handle);
					break;
					case ActiveView.ViewXY:
						lmtbs = m_view3D;
						lmtbt = m_viewXY;
						TryRegisterTouchWindow(this.Handle, 0);
					break;
					case ActiveView.ViewPolar:
						lmtbs = m_view3D;
						lmtbt = m_viewPolar;
						TryRegisterTouchWindow(this.Handle, 0);
					break;
					case ActiveView.ViewSmith:
						lmtbs = m_view3D;
						lmtbt = m_viewSmith;
						TryRegisterTouchWindow(this.Handle, 0);
					break;
					default:
						lmtbs = m_view3D;
						lmtbt = null;
					break;
				}
                // On RenderingEngine11, QLAA follows the 2D line setting when lmtbt is a View2D
                // and the 3D setting otherwise, including when lmtbt is null.
                if (m_rd != null && m_rd is ElvaRo.RenderingEngine11.RenderingEngine11)               
                    ((ElvaRo.RenderingEngine11.RenderingEngine11)m_rd).QLAA = (lmtbt is View2D? m_renderOptions.m_LineAAType2D: m_renderOptions.m_LineAAType3D) == LineAntiAliasingType.QLAA;

                UpdateHintAndStatisticsCollection();
                // Layout is recomputed for the newly selected view inside the same batch.
                SizeChangedInt();
                // When lmtlq is set, GDI clip optimization is turned off for round views and on
                // for every other view.
                if (lmtlq != null)
                    m_reGDI.AllowClipOptimization = !(lmtbt is ElvaRo.WinForms.Charting.Views.ViewRound.ViewRoundBase);
            }
			catch (Exception)
			{

			}
			finally
			{
				FreeAllDrawData();
                ibigt();
			}

        }

		/// <summary>
		/// Assigning null installs new default options owned by this chart. A different instance is
		/// reparented, and the old one is disposed only when it differs.
		/// </summary>
		void SetChartOptions(ChartOptions options)
		{
			if (m_chartOptions != null && m_chartOptions != options)
				m_chartOptions.Dispose();
			m_chartOptions = options;
			if (m_chartOptions == null)
				m_chartOptions = new ChartOptions(this);
			else
				m_chartOptions.ChangeParentChartNode(this);
		}

		void SetRenderOptions(ElvaRo.WinForms.Charting.Views.RenderOptionsCommon options)
		{
			// Reassigning the same instance returns early, so the current options are not
			// disposed. Null rebuilds the defaults through CreateRenderOptions.
			if (options == m_renderOptions)
				return;

			if (m_renderOptions != null)
				m_renderOptions.Dispose();
			m_renderOptions = options;

			if (m_renderOptions != null)
			{
				if (m_renderOptions.HeadlessMode != lmtga) // should we switch to new system mode (engine and related things should use same mode to avoid artificial problems)
				    ibims(m_renderOptions.HeadlessMode);

				// The new options are marked as not yet applied to the device before they are
				// attached to this chart.
				m_renderOptions.m_bRenderOptionsAlreadySetToDevice = false;
				m_renderOptions.ChangeParentChartNode(this);
			}
			else
				CreateRenderOptions(null);
		}

		/// <summary>
		/// lmtge is true only for XY or round views whose XY render options request GDI rendering,
		/// or when m_bTriggerGDIRender is set. The switch to GDI needs a current engine other than
		/// the GDI one, and the switch back needs a saved m_OrgEngine. Both directions free GPU
		/// series resources and all draw data before m_rd changes, then rebind the measuring
		/// delegates.
		/// </summary>
		void SwapGdiEngine()
		{
	        lmtge = false;

			if (lmtbt is ElvaRo.WinForms.Charting.Views.ViewXY.ViewXY || lmtbt is ElvaRo.WinForms.Charting.Views.ViewRound.ViewRoundBase)
			{
				if (m_renderOptions.m_renderOptionsViewXY != null)
					lmtge = (m_renderOptions.m_renderOptionsViewXY.m_bGDIRendering || m_bTriggerGDIRender);
			}

			if (lmtge && m_rd != m_reGDI && m_rd != null)
			{
				// lmtfk is captured here and restored after the swap, so switching engines leaves
				// the batch state as it was.
				dgjsy eOldState = lmtfk;
                Dispose3DSeriesGpuResources(ElvaRo.Common.InternalEnums.FreeDrawDataReason.EngineChanged);
                FreeAllDrawData(true);

                m_OrgEngine = m_rd;
				m_rd = m_reGDI;
				CreateMeasureDelegates();

				lmtfk = eOldState;
			}
			else if (!lmtge && m_OrgEngine != null)
			{
				// Before returning to the original engine, a print target on the GDI
				// engine is restored through RestoreRenderingProperties and reset to Form.
				if (m_reGDI.destination != ElvaRo.Common.InternalEnums.Destination.Form)
				{
					if (m_reGDI.destination == ElvaRo.Common.InternalEnums.Destination.Print)
						RestoreRenderingProperties();
					m_reGDI.destination = ElvaRo.Common.InternalEnums.Destination.Form;
				}
                Dispose3DSeriesGpuResources(ElvaRo.Common.InternalEnums.FreeDrawDataReason.EngineChanged);
                FreeAllDrawData(true);

                m_rd = m_OrgEngine;
				m_OrgEngine = null;

				CreateMeasureDelegates();
			}
		}

		/// <summary>
		/// Without an argument, the delegates bind to m_rd's tight and normal measuring methods, or
		/// become null when m_rd is null. With an engine, both delegates use its dyclq.
		/// SwapGdiEngine calls this after changing m_rd, so measuring follows the new engine.
		/// </summary>
		void CreateMeasureDelegates(gtawf engine = null)
		{
			if (engine == null && m_rd != null)
			{
				lmtgt = new dgjsu(m_rd.MeasureStringTight);
				lmtgu = new dgjsu(m_rd.MeasureString);
                return;
			}
            
            if( engine != null)
            {
                lmtgt = new dgjsu(engine.dyclq);
                lmtgu = new dgjsu(engine.dyclq);
            }
            else
            {
                lmtgt = null;
                lmtgu = null;
            }
		}

		[Category("Chart")]
		[Description("Version information about the product.")]
		public string Version
		{
			get
			{
				string sRelease, sVersion;
				// Release and version come from the assembly and are formatted through SLT(3476).
				ChartTools.GetAssemblyInfo(this, out sRelease, out sVersion);
				return string.Format(SLT(3476), sRelease, sVersion);
			}
		}

		[Description("Currently active view object.")]
		public ElvaRo.WinForms.Charting.Views.ViewBase ActiveViewObject { get { return lmtbt; } }

		/// <summary>
		/// lmtgx counts internal and public batches together, while lmtgv counts only BeginUpdate
		/// calls. ResetBeginUpdateCount zeroes only lmtgx, leaving lmtgv and lmtfk untouched.
		/// </summary>
		public int GetBeginUpdateCount() { return lmtgx; }
		public int GetBeginUpdateCountPublic() { return lmtgv; }
		public void ResetBeginUpdateCount() { lock (m_renderingStateLock) { lmtgx = 0; } }
		/// <summary>
		/// The public counter lmtgv is kept apart from the internal lmtgx so that internal batches
		/// do not count toward the long-batch warning in WarnLongUpdateBatch.
		/// </summary>
		public void BeginUpdate() { ibigs(); lmtgv++; }
		/// <summary>
		/// WarnLongUpdateBatch sees lmtgv before BeginUpdate increments it. The first BeginUpdate
		/// therefore finds 0 and restarts the stopwatch, and only afterwards does lmtgv become 1.
		/// </summary>
		internal void ibigs() { lock (m_renderingStateLock) { if (lmtfk == dgjsy.exluz) { lmtfk = dgjsy.exlva; } WarnLongUpdateBatch(); lmtgx++; } }
		/// <summary>
		/// lmtgv is decremented first, so the last EndUpdate lets WarnLongUpdateBatch see 0 and
		/// reset the warning.
		/// </summary>
		public void EndUpdate() { lmtgv--; ibigt(); }
		/// <summary>
		/// lmtfk returns to exluz on every call, whatever count remains. Passing render as false,
		/// or a nonzero lmtcq, skips CheckNonActivatedHandling. One BeginUpdate followed by two
		/// EndUpdate calls leaves lmtgx at -1 and throws.
		/// </summary>
		internal void ibigt(bool render = true) 
		{ 
			lock(m_renderingStateLock)
			{
				lmtgx--;

				if (lmtfk == dgjsy.exlva)
					lmtfk = dgjsy.exluz;
			} 
			WarnLongUpdateBatch(); 
			// The counter is checked after the lock is released and after WarnLongUpdateBatch, so an unbalanced
			// call has already changed the count and the state when the exception is raised.
			if (lmtgx < 0)
			{
				throw new ChartException(this, MessageType.BeginUpdateEndUpdateCallCountMismatch, SL(4194), true);
			}
			else if (lmtcq == 0 && render)
				CheckNonActivatedHandling();
		}

		/// <summary>
		/// The warning can fire only from ibigs or ibigt, because nothing polls it. Example: a
		/// BeginUpdate at 0 ms and an internal batch at 4500 ms with lmtgv at 1 give 4500, which
		/// exceeds lmtin, so the warning is reported once with 1 and 4500. lmtio then suppresses
		/// further warnings until lmtgv returns to 0.
		/// </summary>
		void WarnLongUpdateBatch()
		{
			if (lmtip == null)
				lmtip = new Stopwatch();

			if (lmtgv == 0)
			{
				lmtip.Restart();
				lmtio = false;
			}
			else if (!lmtio)
			{
				long lETime = lmtip.ElapsedMilliseconds;
				if (lETime > lmtin)
				{
					ReportChartMessage(MessageSeverity.Warning, ElvaRo.WinForms.Charting.MessageType.BeginUpdateEndUpdateCallCountMismatch, this, string.Format(SL(4005), lmtgv, lETime), null);
					lmtio = true;
				}
			}
		}

        /// <summary>
        /// Called during construction and from SetTitle, so the title is measured again before it
        /// is next drawn.
        /// </summary>
        internal void ibigv()
        {
            m_titlePosition = null; // font, regenerated on demand
            if (m_title != null)
            {
                m_title.m_rectText = RectangleRD.Empty;  //invalidate title measure
                m_title.natzw = new ElvaRo.RenderingDefinitions.SizeFloat(-1, -1);
            }
        }

        // lmthw: the licence-data handler (OnLicenseManagerCustomDataReceived) that CustomWeakEventAggregator holds only by weak
        // reference, kept alive by this field; typed from Subscribe. lmtin: milliseconds BeginUpdate may hold rendering before the
        // mismatch warning (m_iMaxRenderingGap), 4000.
        internal System.Action<object, CustomDataEventArgs> lmthw;
        internal static readonly int lmtin = 4000;
    }
}

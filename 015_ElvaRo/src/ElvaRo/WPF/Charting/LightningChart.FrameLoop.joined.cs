// Members the frame loop (LanneRen.cs UpdateChartNow / RenderFrameLocked) calls and no 015/023 file declares, joined from 016
// BindableCharting's frame loop (LanneRen.3 DrawChartMain / FinishDrawChartMain) by its line pairs:
// GetFramesPerSecond_PostRender = 016 RefreshAutoFitTimerStatusForViewXY (LightningChart.6:80; FinishDrawChartMain's last call, LanneRen.cs:83),
// m_chartCountDownTimeRedErrorTimer / OnCountDownTimeRedErrorTimerTimerTick = 016 m_timerErrorPending / m_timerErrorPending_Tick
// (LanneRen.3:958, LightningChart.6:108), m_iOutputFrameCount = 016 m_lFrameCount (LanneRen.3:1047), m_bConstructorRunning = 016's
// flag of the same name (LanneRen.cs:88-90; read at LanneRen.cs:65 in 016 LanneRen.3:90's slot). DispatcherBarrier holds the
// end-of-frame dispatcher sync that 016 LanneRen.3:941-947 writes as a lambda over a ManualResetEvent.
// ConfigureChartDPIAfterRenderingIfNeeded = 016 CheckGDIEngine (LanneRen.2:34; called at LanneRen.3:359/1036 = LanneRen.cs:311/946) and
// GenEngineInitSettings = 016's (LanneRen.8:276).
// This flavour's names: AutoYFit.m_timerAutoFit = m_timer (023 ConstraintsViewXY.cs), HandleChartMessage = OnChartMessage, m_bUseGDI =
// m_bDrawingContextUsedInRendering (LanneRen.cs:184/302 = 016 LanneRen.3:224/352), m_activeView = rbiwd, m_renderingState = rbizv,
// FreeDeviceRecreateDirectXObjects = ReleaseDrawResources (016's FreeAllDrawData(true) after it frees the same draw data here),
// UpdateEngineDelegates = rbjid, RestoreRenderingProperties = UpdateMarginsLayout (LanneRen.2), m_bIsDPIAware = rbjah.
using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;

namespace ElvaRo.WPF.Charting
{
    public sealed partial class LightningChart
    {
        /// <summary> Set while the constructor runs: frames asked for during construction are skipped. </summary>
        internal bool m_bConstructorRunning;

        /// <summary> Number of completed frames. </summary>
        internal long m_iOutputFrameCount;

        /// <summary> One-shot timer that reports a queued error outside the frame. </summary>
        internal System.Windows.Threading.DispatcherTimer m_chartCountDownTimeRedErrorTimer;
        internal object m_objTimeredErrorSender;
        internal string m_strTimeredErrorMsg = "";
        internal bool m_bThrowTimeredError;

        /// <summary> Signals a waiting thread once the dispatcher has run every handler posted before it. </summary>
        internal sealed class DispatcherBarrier
        {
            internal System.Threading.ManualResetEvent m_mre;

            internal void Signal()
            {
                m_mre.Set();
            }
        }

        /// <summary>
        /// Keeps the ViewXY auto-fit timer in step with its Enabled flag after every frame: a running timer with auto-fit off is
        /// stopped, and auto-fit on with no running timer goes through the Enabled setter, which starts it.
        /// </summary>
        private void GetFramesPerSecond_PostRender()
        {
            if (m_chartType == ActiveView.ViewXY && m_viewXY != null
                && m_viewXY.m_zoomPanOptions != null && m_viewXY.m_zoomPanOptions.m_autoYFit != null)
            {
                bool bAutoFitEnabled = m_viewXY.m_zoomPanOptions.m_autoYFit.m_bEnabled;
                bool bTimerEnabled = ChartTools.IsTimerEnabled(m_viewXY.m_zoomPanOptions.m_autoYFit.m_timer);

                if (!bAutoFitEnabled && bTimerEnabled)
                    m_viewXY.m_zoomPanOptions.m_autoYFit.m_timer.Stop();
                else if (!bTimerEnabled && bAutoFitEnabled)
                    m_viewXY.m_zoomPanOptions.m_autoYFit.Enabled = true;
            }
        }

        /// <summary>
        /// Swaps the GDI engine in while GDI rendering is on for an XY or round view (the Direct3D engine is kept in m_OrgEngine), and
        /// back when it is off again.
        /// </summary>
        private void ConfigureChartDPIAfterRenderingIfNeeded()
        {
            m_bDrawingContextUsedInRendering = false;
            if (rbiwd is Views.ViewXY.ViewXY || rbiwd is Views.ViewRound.ViewRoundBase)
            {
                if (m_renderOptions.m_renderOptionsViewXY != null)
                    m_bDrawingContextUsedInRendering = m_renderOptions.m_renderOptionsViewXY.m_bGDIRendering || m_bTriggerGDIRender;
            }

            if (m_bDrawingContextUsedInRendering && m_rd != m_reGDI && m_rd != null)
            {
                RenderingState renderingState = rbizv;
                ReleaseDrawResources(ElvaRo.Common.InternalEnums.FreeDrawDataReason.EngineChanged);
                m_OrgEngine = m_rd;
                m_rd = m_reGDI;
                rbjid(null);
                rbizv = renderingState;
            }
            else if (!m_bDrawingContextUsedInRendering && m_OrgEngine != null)
            {
                if (m_reGDI.destination != ElvaRo.Common.InternalEnums.Destination.Form)
                {
                    if (m_reGDI.destination == ElvaRo.Common.InternalEnums.Destination.Print)
                        UpdateMarginsLayout();
                    m_reGDI.destination = ElvaRo.Common.InternalEnums.Destination.Form;
                }
                ReleaseDrawResources(ElvaRo.Common.InternalEnums.FreeDrawDataReason.EngineChanged);
                m_rd = m_OrgEngine;
                m_OrgEngine = null;
                rbjid(null);
            }
        }

        /// <summary> The engine settings from the render options, with the DPI state of the chart. </summary>
        private ElvaRo.RenderingDefinitions.EngineInitSettings GenEngineInitSettings()
        {
            if (m_renderOptions == null)
                throw new System.ArgumentException("Rendering settings not yet initialized.");
            ElvaRo.RenderingDefinitions.EngineInitSettings settings = ElvaRo.Common.InternalExtensions.InternalExtensions.ToEngineInitSettings(m_renderOptions);
            settings.DpiAware = rbjah;
            settings.wpfControl = true;
            settings.sizeDPIFactor = new ElvaRo.RenderingDefinitions.SizeFloat((float)DpiHelper.DpiXFactor, (float)DpiHelper.DpiYFactor);
            settings.designMode = IsDesignMode();
            return settings;
        }

        /// <summary>
        /// Reports the queued error once and clears it; with nothing queued the timer stops itself.
        /// </summary>
        private void OnCountDownTimeRedErrorTimerTimerTick(object sender, System.EventArgs e)
        {
            if (m_bDisposing)
                return;

            if (m_objTimeredErrorSender == null)
            {
                m_chartCountDownTimeRedErrorTimer.Stop();
                return;
            }
            OnChartMessage(MessageSeverity.Warning, MessageType.Unknown, m_objTimeredErrorSender, m_strTimeredErrorMsg, "", m_bThrowTimeredError);
            m_objTimeredErrorSender = null;
            m_strTimeredErrorMsg = "";
        }
    }
}

// Members the frame loop (LanneRen.cs UpdateChartNow / RenderFrameLocked) calls. DispatcherBarrier holds the
// end-of-frame dispatcher sync. CreateWpfImageAndSetControlContent (ResizeRenderingEngines calls it as rjqhl, the
// only size-change path): the frames reach the screen through the D3DImage m_presentationTarget in an Image on
// m_canvas, the control's Content. ConfigureChartDPIBeforeRenderingIfNeeded keeps m_swRenderingGap /
// m_bIsRenderGapWarningEmitted / m_iMaxRenderingGap; BeginUpdate raises only m_iUpdateCount. m_rd_OnEngineMessage
// is hooked where the engine is taken and unhooked by DisposeRenderingEngines. Names: rbiwd the active view, rbizv
// the rendering state, rbjid updates the engine delegates, rbjah tells whether the process is DPI aware.
using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;

namespace ElvaRo.WPF.Charting
{
    public sealed partial class LightningChart
    {
        /// <summary> Set while the constructor runs: frames asked for during construction are skipped. </summary>
        internal bool m_bConstructorRunning;

        /// <summary> Frame timing figures in stopwatch ticks, written by the frame loop (LanneRen.cs:175/683/689/799) and read nowhere. </summary>
        internal long m_iTimeToProcessEvents;
        internal long m_iComputeDrawDataTime;
        internal long m_iMeasurePresentTime;
        internal long m_iMeasureMemoryTime;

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
                FreeDrawData(true);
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
                FreeDrawData(true);
                m_rd = m_OrgEngine;
                m_OrgEngine = null;
                rbjid(null);
            }
        }

        internal System.Diagnostics.Stopwatch m_swRenderingGap;
        internal bool m_bIsRenderGapWarningEmitted;
        private static readonly int m_iMaxRenderingGap = 4000;

        /// <summary>
        /// Measures how long rendering has been blocked by open BeginUpdate calls and warns once when it exceeds m_iMaxRenderingGap ms.
        /// </summary>
        private void ConfigureChartDPIBeforeRenderingIfNeeded()
        {
            if (m_swRenderingGap == null)
                m_swRenderingGap = new System.Diagnostics.Stopwatch();
            if (m_iUpdateCount == 0)
            {
                m_swRenderingGap.Restart();
                m_bIsRenderGapWarningEmitted = false;
            }
            else if (!m_bIsRenderGapWarningEmitted)
            {
                long elapsedMS = m_swRenderingGap.ElapsedMilliseconds;
                if (elapsedMS > m_iMaxRenderingGap)
                {
                    OnChartMessage(MessageSeverity.Warning, MessageType.BeginUpdateEndUpdateCallCountMismatch, this, string.Format("Unexpectedly long time ({1} ms) from first BeginUpdate detected. This might indicate problem on BeginUpdate / EndUpdate calls. Each BeginUpdate must be closed by EndUpdate. Currently {0} BeginUpdate calls are open. This report will be sent only on first encounter after starting BeginUpdate call.", m_iUpdateCount, elapsedMS), null, false, null);
                    m_bIsRenderGapWarningEmitted = true;
                }
            }
        }

        /// <summary> Passes an engine message on as a chart message and follows the front buffer's state (lost / back). </summary>
        internal void m_rd_OnEngineMessage(ElvaRo.RenderingEngine.RenderingEngineBase.EngineMessageInfo engineMessage)
        {
            MessageSeverity severity = MessageSeverity.Information;
            MessageType type = MessageType.Unknown;
            switch (engineMessage.MessageType)
            {
                case ElvaRo.WPF.BindableCharting.EngineMessageType.RenderDeviceIsLost:
                    severity = MessageSeverity.Warning;
                    type = MessageType.RenderDeviceIsLost;
                    break;
                case ElvaRo.WPF.BindableCharting.EngineMessageType.RenderInvalidCall:
                    severity = MessageSeverity.Warning;
                    type = MessageType.RenderInvalidCall;
                    break;
                case ElvaRo.WPF.BindableCharting.EngineMessageType.TextureCreateError:
                    severity = MessageSeverity.RecoverableError;
                    type = MessageType.TextureCreateError;
                    break;
                case ElvaRo.WPF.BindableCharting.EngineMessageType.PerformanceWarning:
                    severity = MessageSeverity.Warning;
                    type = MessageType.PerformanceWarning;
                    break;
                case ElvaRo.WPF.BindableCharting.EngineMessageType.FrontBufferAvailable:
                    severity = MessageSeverity.Information;
                    type = MessageType.FrontBufferAvailable;
                    break;
                case ElvaRo.WPF.BindableCharting.EngineMessageType.FrontBufferNotAvailable:
                    severity = MessageSeverity.Information;
                    type = MessageType.FrontBufferNotAvailable;
                    break;
                case ElvaRo.WPF.BindableCharting.EngineMessageType.SharpDXBufferCreationError:
                    severity = MessageSeverity.RecoverableError;
                    type = MessageType.SharpDXBufferCreationError;
                    break;
                case ElvaRo.WPF.BindableCharting.EngineMessageType.RequirementsNotMet:
                    severity = MessageSeverity.Warning;
                    type = MessageType.RequirementsNotMet;
                    break;
                case ElvaRo.WPF.BindableCharting.EngineMessageType.ResourceHandlingError:
                    severity = MessageSeverity.RecoverableError;
                    type = MessageType.ResourceHandlingError;
                    break;
                case ElvaRo.WPF.BindableCharting.EngineMessageType.ImagePresentationTimeout:
                    severity = MessageSeverity.RecoverableError;
                    type = MessageType.ImagePresentationTimeout;
                    break;
                case ElvaRo.WPF.BindableCharting.EngineMessageType.RenderingDeviceBlacklisted:
                    severity = MessageSeverity.Warning;
                    type = MessageType.RenderingDeviceBlacklisted;
                    break;
                case ElvaRo.WPF.BindableCharting.EngineMessageType.RenderDeviceCreateFailed:
                    severity = MessageSeverity.Warning;
                    type = MessageType.RenderDeviceCreateFailed;
                    break;
                case ElvaRo.WPF.BindableCharting.EngineMessageType.ShaderLoadingFailed:
                    severity = MessageSeverity.Information;
                    type = MessageType.ShaderLoadingFailed;
                    break;
                case ElvaRo.WPF.BindableCharting.EngineMessageType.MemoryAllocationError:
                    severity = MessageSeverity.RecoverableError;
                    type = MessageType.MemoryAllocationError;
                    break;
                case ElvaRo.WPF.BindableCharting.EngineMessageType.InvalidSaveFileFormat:
                    severity = MessageSeverity.Information;
                    type = MessageType.InvalidSaveFileFormat;
                    break;
                default:
                    severity = MessageSeverity.Warning;
                    type = MessageType.EngineMessage;
                    break;
            }
            OnChartMessage(severity, type, engineMessage.Source, engineMessage.Details);

            // The front buffer is back, so the WPF image is rebuilt. The device is marked
            // available only if it is ready to draw.
            if (engineMessage.MessageType == ElvaRo.WPF.BindableCharting.EngineMessageType.FrontBufferAvailable)
            {
                CreateWpfImageAndSetControlContent();
                if (m_rd.IsReadyForDrawing() == true)
                {
                    m_status = ChartStatus.Running;
                }
                InvalidateVisual();
            }
            else if (engineMessage.MessageType == ElvaRo.WPF.BindableCharting.EngineMessageType.FrontBufferNotAvailable)
            {
                // The device is invalidated and retries are stopped only when it is not ready.
                // Otherwise the state is left as it is.
                if (!m_rd.IsReadyForDrawing())
                {
                    m_status = ChartStatus.Disposed;
                    if (m_deviceRecreateTimer != null)
                    {
                        m_deviceRecreateTimer.Stop();
                    }
                }
                InvalidateVisual();
            }
            else if (engineMessage.MessageType == ElvaRo.WPF.BindableCharting.EngineMessageType.MultisamplingQualityLevels)
            {
                InvalidateVisual();
            }
            else if (engineMessage.MessageType != ElvaRo.WPF.BindableCharting.EngineMessageType.ImagePresentationTimeout
                && engineMessage.MessageType != ElvaRo.WPF.BindableCharting.EngineMessageType.ShaderLoadingFailed)
            {
                RestoreOriginalEngine();
            }
        }

        /// <summary> The D3DImage the engine presents its frames into, and the Image showing it on the chart's canvas. </summary>
        internal System.Windows.Interop.D3DImage m_presentationTarget;
        internal System.Windows.Controls.Image m_imageWPF;

        internal void CreateWpfImageAndSetControlContent()
        {
            if (m_canvas == null)
                m_canvas = new System.Windows.Controls.Canvas();
            if (m_imageWPF != null)
            {
                m_imageWPF.Source = null;
                m_canvas.Children.Remove(m_imageWPF);
            }
            m_presentationTarget = new ElvaRo.RenderingEngine.D3DImageCopy();
            m_imageWPF = new System.Windows.Controls.Image();
            m_imageWPF.Source = m_presentationTarget;
            m_canvas.Children.Insert(0, m_imageWPF);
            if (Content != m_canvas)
                Content = m_canvas;
            if (m_rd != null)
                m_rd.SetWPFImage(m_presentationTarget);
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

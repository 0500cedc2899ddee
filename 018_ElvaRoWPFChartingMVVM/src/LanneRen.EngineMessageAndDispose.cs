// EngineMessage: the chart's handler of the engine's messages; LanneRen.InputAndLifetime's engine release unhooks it
// (`rd.EngineMessage -= this.EngineMessage`). It takes the core's message type (ElvaRo.WPF.BindableCharting.EngineMessageType,
// not the chart's enum of the same name).
// DisposeContent: the release work of the chart's Dispose(bool), which LanneRen.InputAndLifetime calls. The timer handlers it unhooks are
// the ones CreateTimer hooks; amxfz / amxgb are the annotation lists (LanneRen.EngineInfoAndEvents) and amxfy the Y grid strip list.
using System;
using ElvaRo.Licensing;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using CoreMessageType = ElvaRo.WPF.BindableCharting.EngineMessageType;

namespace ElvaRo.WPF.ChartingMVVM
{
    public sealed partial class LightningChart
    {
        internal void EngineMessage(ElvaRo.RenderingEngine.RenderingEngineBase.EngineMessageInfo engineMessage)
        {
            MessageSeverity severity = MessageSeverity.Information;
            MessageType type = MessageType.Unknown;
            switch (engineMessage.MessageType)
            {
                case CoreMessageType.RenderDeviceIsLost:
                    severity = MessageSeverity.Warning;
                    type = MessageType.RenderDeviceIsLost;
                    break;
                case CoreMessageType.RenderInvalidCall:
                    severity = MessageSeverity.Warning;
                    type = MessageType.RenderInvalidCall;
                    break;
                case CoreMessageType.TextureCreateError:
                    severity = MessageSeverity.RecoverableError;
                    type = MessageType.TextureCreateError;
                    break;
                case CoreMessageType.PerformanceWarning:
                    severity = MessageSeverity.Warning;
                    type = MessageType.PerformanceWarning;
                    break;
                case CoreMessageType.FrontBufferAvailable:
                    severity = MessageSeverity.Information;
                    type = MessageType.FrontBufferAvailable;
                    break;
                case CoreMessageType.FrontBufferNotAvailable:
                    severity = MessageSeverity.Information;
                    type = MessageType.FrontBufferNotAvailable;
                    break;
                case CoreMessageType.SharpDXBufferCreationError:
                    severity = MessageSeverity.RecoverableError;
                    type = MessageType.SharpDXBufferCreationError;
                    break;
                case CoreMessageType.RequirementsNotMet:
                    severity = MessageSeverity.Warning;
                    type = MessageType.RequirementsNotMet;
                    break;
                case CoreMessageType.ResourceHandlingError:
                    severity = MessageSeverity.RecoverableError;
                    type = MessageType.ResourceHandlingError;
                    break;
                case CoreMessageType.ImagePresentationTimeout:
                    severity = MessageSeverity.RecoverableError;
                    type = MessageType.ImagePresentationTimeout;
                    break;
                case CoreMessageType.RenderingDeviceBlacklisted:
                    severity = MessageSeverity.Warning;
                    type = MessageType.RenderingDeviceBlacklisted;
                    break;
                case CoreMessageType.RenderDeviceCreateFailed:
                    severity = MessageSeverity.Warning;
                    type = MessageType.RenderDeviceCreateFailed;
                    break;
                case CoreMessageType.ShaderLoadingFailed:
                    severity = MessageSeverity.Information;
                    type = MessageType.ShaderLoadingFailed;
                    break;
                case CoreMessageType.MemoryAllocationError:
                    severity = MessageSeverity.RecoverableError;
                    type = MessageType.MemoryAllocationError;
                    break;
                case CoreMessageType.InvalidSaveFileFormat:
                    severity = MessageSeverity.Information;
                    type = MessageType.InvalidSaveFileFormat;
                    break;
                default:
                    severity = MessageSeverity.Warning;
                    type = MessageType.EngineMessage;
                    break;
            }
            HandleChartMessage(severity, type, engineMessage.Source, engineMessage.Details);

            // The front buffer is back, so the WPF image is rebuilt. The device is marked
            // available only if it is ready to draw.
            if (engineMessage.MessageType == CoreMessageType.FrontBufferAvailable)
            {
                CreateRenderImage();
                if (m_rd.IsReadyForDrawing() == true)
                {
                    m_deviceState = DeviceState.DeviceAvailable;
                }
                InvalidateVisual();
            }
            else if (engineMessage.MessageType == CoreMessageType.FrontBufferNotAvailable)
            {
                // The device is invalidated and retries are stopped only when it is not ready.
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
            else if (engineMessage.MessageType == CoreMessageType.MultisamplingQualityLevels)
            {
                InvalidateVisual();
            }
            else if (engineMessage.MessageType != CoreMessageType.ImagePresentationTimeout
                && engineMessage.MessageType != CoreMessageType.ShaderLoadingFailed)
            {
                BeginDataRecovery();
            }
        }

        private void DisposeContent(bool Disposing)
        {
            m_stopWatchUpdateManipulationDeltaInterval = null;
            if (Disposing)
            {
                CustomWeakEventManager.RemoveListener(this);
                if (m_eventWaitForRenderToFinish != null)
                {
                    m_eventWaitForRenderToFinish.Set();
                    m_eventWaitForRenderToFinish.Dispose();
                    m_eventWaitForRenderToFinish = null;
                }
                if (m_renderingStateLock != null)
                {
                    lock (m_renderingStateLock)
                    {
                        m_renderingState = RenderingState.DrawingDisabled;
                    }
                }
                if (ShcoreDLL != IntPtr.Zero)
                {
                    RenderingEngineBase.FreeLibrary(ShcoreDLL);
                    ShcoreDLL = IntPtr.Zero;
                }
                if (_academicNag != null)
                {
                    _academicNag.Dispose();
                    _academicNag = null;
                }
                if (_trialTimeAllmostOverNag != null)
                {
                    _trialTimeAllmostOverNag.Dispose();
                    _trialTimeAllmostOverNag = null;
                }
                if (_evaluationNag != null)
                {
                    _evaluationNag.Dispose();
                    _evaluationNag = null;
                }
                if (_licensingNag != null)
                {
                    _licensingNag.Dispose();
                    _licensingNag = null;
                }
                if (_subscriptionExpiredNag != null)
                {
                    _subscriptionExpiredNag.Dispose();
                    _subscriptionExpiredNag = null;
                }
                Microsoft.Win32.SystemEvents.SessionSwitch -= OnSessionSwitch;
                if (m_hookToWndProc != null && m_hWndSource != null)
                {
                    m_hWndSource.RemoveHook(m_hookToWndProc);
                    m_hWndSource = null;
                    m_hookToWndProc = null;
                }
                if (m_listDrawedAnnotations != null)
                    m_listDrawedAnnotations.DisposeAllAndClear();
                if (amxgb != null)
                    amxgb.DisposeAllAndClear();
                if (amxfz != null)
                    amxfz.DisposeAllAndClear();
                StopWatchdogTimer(ref m_tDrawTimer, ResizeTimerTimeout);
                StopWatchdogTimer(ref m_timerRenderDeviceRecreater, timeFire_ResizeEnd);
                StopWatchdogTimer(ref m_timerResizeUpdate, OnChartResizeCompleted);
                StopWatchdogTimer(ref m_timerErrorPending, fireScreenSaverPreventionTimer);
                StopWatchdogTimer(ref m_effectControllerTimer, OnEffectControllerTick);
                StopWatchdogTimer(ref m_scalingTimer, OnScalingTimer);
                if (m_annotationMapPowered != null)
                    m_annotationMapPowered.Dispose();
                FreeUnmanagedResources(ElvaRo.Common.InternalEnums.FreeDrawDataReason.Disposing);
                ReleaseAssets(false);
                if (m_chartManager != null)
                    m_chartManager.RemoveChart(this);
                ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(this, ref m_renderTargetTextureEnhancedAA);
                if (m_effectStopWatch != null)
                    m_effectStopWatch.Stop();
                if (m_fillBackground != null)
                    m_fillBackground.Dispose();
                if (m_fillBlinkOnMap != null)
                    m_fillBlinkOnMap.Dispose();
                if (m_fillBlinkOnPolarSector != null)
                    m_fillBlinkOnPolarSector.Dispose();
                if (m_qDelegateEventsAfterDraw != null)
                {
                    lock (m_qDelegateEventsAfterDraw)
                    {
                        foreach (DelegateListEntry item in m_qDelegateEventsAfterDraw)
                        {
                            item.m_deleg = null;
                            if (item.m_aParams != null)
                            {
                                int num = item.m_aParams.Length;
                                for (int i = 0; i < num; i++)
                                {
                                    item.m_aParams[i] = null;
                                }
                            }
                        }
                        m_qDelegateEventsAfterDraw.Clear();
                    }
                }
                if (m_listHorizontalScrollBars != null)
                {
                    int count = m_listHorizontalScrollBars.Count;
                    for (int j = 0; j < count; j++)
                    {
                        m_listHorizontalScrollBars[j].Dispose();
                    }
                    m_listHorizontalScrollBars.Clear();
                }
                if (m_listVerticalScrollBars != null)
                {
                    int count = m_listVerticalScrollBars.Count;
                    for (int j = 0; j < count; j++)
                    {
                        m_listVerticalScrollBars[j].Dispose();
                    }
                    m_listVerticalScrollBars.Clear();
                }
                if (m_renderOptions != null)
                    m_renderOptions.Dispose();
                if (m_scrollBarUnderDragging != null)
                    m_scrollBarUnderDragging.Dispose();
                InvalidateTitleLayout();
                if (m_title != null)
                    m_title.Dispose();
                if (m_listVisibleXAxes != null)
                    m_listVisibleXAxes.Clear();
                if (m_listVisibleYAxes != null)
                    m_listVisibleYAxes.Clear();
                if (m_listXAxisHeight != null)
                    m_listXAxisHeight.Clear();
                if (m_listXAxisOriginalLabelPos != null)
                    m_listXAxisOriginalLabelPos.Clear();
                if (m_listXAxisOriginalMajorTickStyleAlingments != null)
                    m_listXAxisOriginalMajorTickStyleAlingments.Clear();
                if (m_listXAxisOriginalMinorTickStyleAlingments != null)
                    m_listXAxisOriginalMinorTickStyleAlingments.Clear();
                if (m_listXAxisOriginalTitleVerticalAligns != null)
                    m_listXAxisOriginalTitleVerticalAligns.Clear();
                if (m_listXAxisOriginalUnitsVerticalAligns != null)
                    m_listXAxisOriginalUnitsVerticalAligns.Clear();
                if (m_listXAxisOriginalVerticalAligns != null)
                    m_listXAxisOriginalVerticalAligns.Clear();
                if (m_listYAxisWidth != null)
                    m_listYAxisWidth.Clear();
                if (m_listMapItemNameRectangles != null)
                    m_listMapItemNameRectangles.Clear();
                if (m_listMapItemNameRectangleAngles != null)
                    m_listMapItemNameRectangleAngles.Clear();
                if (m_listMapItemNameRectangleLayers != null)
                    m_listMapItemNameRectangleLayers.Clear();
                if (amxfy != null)
                    amxfy.Clear();
                if (m_listGridFillRectsX != null)
                    m_listGridFillRectsX.Clear();
                if (m_view3D != null)
                    m_view3D.Dispose();
                if (m_viewPie3D != null)
                    m_viewPie3D.Dispose();
                if (m_viewPolar != null)
                    m_viewPolar.Dispose();
                if (m_viewSmith != null)
                    m_viewSmith.Dispose();
                if (m_viewXY != null)
                {
                    m_viewXY.Dispose();
                    this.ClearValue(ViewXYProperty);
                }
                if (Content is IDisposable)
                    (Content as IDisposable).Dispose();
                if (m_CustomDynamicTheme != null)
                    m_CustomDynamicTheme.Dispose();
                if (m_DynamicTheme != null)
                    m_DynamicTheme.Dispose();
                if (m_imageWPF != null)
                    m_imageWPF.Source = null;
                if (m_canvas != null)
                    m_canvas.Children.Clear();
                if (m_rd != null)
                    m_rd.SetWPFImage(null);
                UnloadChart(Disposing);
                Content = null;
                this.ClearValue(BackgroundProperty);
                this.ClearValue(ChartBackgroundProperty);
                if (m_chartOptions != null)
                    m_chartOptions.Dispose();
                if (m_ddFillChartStencilGDI != null)
                    m_ddFillChartStencilGDI.Dispose();
                if (m_ddFillWholeAreaGDI != null)
                    m_ddFillWholeAreaGDI.Dispose();
            }
            else
                UnloadChart(Disposing);
            m_timerResizeUpdate = null;
            m_listDrawedAnnotations = null;
            amxgb = null;
            amxfz = null;
            m_timerErrorPending = null;
            m_timerRenderDeviceRecreater = null;
            m_effectControllerTimer = null;
            m_scalingTimer = null;
            m_annotationMapPowered = null;
            m_activeView3D = null;
            m_activeView = null;
            m_chartManager = null;
            m_destinationGraphicsPrintGDI = null;
            m_renderTargetTextureEnhancedAA = -1;
            m_effectStopWatch = null;
            m_fillBackground = null;
            m_fillBlinkOnMap = null;
            m_fillBlinkOnPolarSector = null;
            m_listHorizontalScrollBars = null;
            m_listVerticalScrollBars = null;
            m_objTimeredErrorSender = null;
            m_pageSettings = null;
            m_pageSettingsForVectorPrint = null;
            m_printerSettings = null;
            m_renderOptions = null;
            m_scrollBarUnderDragging = null;
            m_title = null;
            m_listVisibleXAxes = null;
            m_listVisibleYAxes = null;
            m_listXAxisHeight = null;
            m_listXAxisOriginalLabelPos = null;
            m_listXAxisOriginalMajorTickStyleAlingments = null;
            m_listXAxisOriginalMinorTickStyleAlingments = null;
            m_listXAxisOriginalTitleVerticalAligns = null;
            m_listXAxisOriginalUnitsVerticalAligns = null;
            m_listXAxisOriginalVerticalAligns = null;
            m_listYAxisWidth = null;
            m_listMapItemNameRectangles = null;
            m_listMapItemNameRectangleAngles = null;
            m_listMapItemNameRectangleLayers = null;
            amxfy = null;
            m_listGridFillRectsX = null;
            m_qDelegateEventsAfterDraw = null;
            m_aLastZoomPoints = null;
            m_aCurrentPoints = null;
            m_aLastPoints = null;
            m_legendBoxLayoutCalculator = null;
            m_CustomDynamicTheme = null;
            m_DynamicTheme = null;
            m_view3D = null;
            m_viewPie3D = null;
            m_viewPolar = null;
            m_viewSmith = null;
            m_viewXY = null;
            m_renderingStateLock = null;
            m_ActionDrawChart = null;
            m_swRenderingGap = null;
            FreeContent(Disposing);
            m_tbEngineError = null;
            m_imageWPF = null;
            m_canvas = null;
            m_fontRenderType = null;
            m_fontHintText = null;
            m_license = null;
            m_chartOptions = null;
            m_stopWatchSaveFrameTimeLimiter = null;
            if (m_listEngineInitResults != null)
                m_listEngineInitResults.Clear();
            m_listEngineInitResults = null;
        }
    }
}

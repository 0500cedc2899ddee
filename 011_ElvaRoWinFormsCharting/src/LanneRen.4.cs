/*
 * Renders one chart frame, either through a GDI path or through a hardware render device, and then
 * runs the follow-up work for that frame. RenderFrame takes the render lock and applies pending
 * changes. It then calls RenderFrameContent, which checks the license state, paces frames against
 * the configured interval, draws the active view, presents the result and recovers the device on
 * failure. After that it dispatches queued events and finishes any pending image capture. Tick
 * arithmetic, DPI refresh and the export margin helpers keep client size, rendered size and plot
 * margins consistent across GDI export and normal rendering.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Maps;
using ElvaRo.WinForms.Charting.Views.ViewRound;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace ElvaRo.WinForms.Charting
{
    public sealed partial class LanneRen : System.Windows.Forms.UserControl, IChartNode, IChartNodeInt
    {

        #region Rendering

        /// <summary>
        /// Entry point for painting a frame. It renders content only when the lock is free, the
        /// control is not disposed, no non-rendering action or repaint is in progress, the frame is
        /// not deferred (unless forced) and no render is already running. A false result from
        /// RenderFrameContent means that method has already finished the frame itself, so the
        /// trailing cleanup here is skipped.
        /// </summary>
        private void RenderFrame()
        {
            // m_bPainting is set here and cleared only at the very end of a fully completed
            // RenderFrameContent. The deferred 3D flag is reset so that each frame starts with a
            // single-pass assumption.
            m_bPainting = true;
            m_bDeferred3DPass = false;
            // Re-entry while the lock is held does not render. If the engine is not ready, the
            // lock is released here so that a later frame can reinitialize; a NotInitialized
            // engine is reinitialized immediately.
            if (m_renderLock.IsHeld)
            {
                if (m_engineState != EngineState.Ready)
                {
                    m_renderLock.Exit();
                    if (m_engineState == EngineState.NotInitialized)
                        ReinitializeEngine();
                }
                return;
            }
            {
                // A failed TryEnter, or an exception from it, abandons the frame without touching
                // any state below.
                bool bLockObtained = false;
                try
                {
                    m_renderLock.TryEnter(ref bLockObtained);
                    if (!bLockObtained)
                        return;
                }
                catch
                {
                    return;
                }
            }
            if (m_bDisposed || m_bDisposing)
            {
                ReportMessage(MessageSeverity.Warning, MessageType.DisposedObjectAction, this, "Painting with disposed object. Should never happen.", new StackTrace().ToString(), false, null);
            }
            else
            {
                // Pending changes are applied before the render checks, so a frame always draws
                // the latest property state.
                ProcessPendingChanges();
                if (!m_bInRepaint && m_iNonRenderingActions == 0)
                {
                    if (!m_bFrameDeferred || m_bForcedFrame)
                    {
                        if (m_renderStatus != RenderStatus.Rendering)
                        {
                            // When RenderFrameContent returns false, the lock is already released
                            // and the status is already Idle, because the capture and
                            // incomplete-frame paths do that themselves.
                            if (!RenderFrameContent())
                                return;
                        }
                    }
                }
            }
            // Clearing m_bSizeChanged here means a resize request is consumed even when
            // RenderFrameContent returned true early without resizing.
            m_bSizeChanged = false;
            m_bWaitingForFrame = false;
            // Covers the early returns inside RenderFrameContent that leave the status at
            // Rendering, for example after a device reinitialization triggered by BeginScene.
            if (m_renderStatus == RenderStatus.Rendering)
                m_renderStatus = RenderStatus.Idle;
            if (m_renderLock.IsHeld)
                m_renderLock.Exit();
            if (m_chartType == ActiveView.ViewXY)
            {
                UpdateViewXYAfterFrame();
            }
        }

        /// <summary>
        /// Renders one frame. Returns false when the frame finishing steps must be skipped.
        /// </summary>
        private bool RenderFrameContent()
        {
            // Engine settings are applied on the first frame or after a settings change. A DPI
            // refresh always follows, because the device may have been recreated.
            if (m_bEngineSettingsDirty || m_engineState == EngineState.NotInitialized)
            {
                ApplyEngineSettings();
                m_bDpiRefreshPending = true;
            }
            // UpdateDpi sets m_bDpiRefreshPending again while no render device exists, so this
            // block repeats on every frame until a device is available. Setting m_bSizeChanged
            // makes the device resize to the new DPI.
            if (m_bDpiRefreshPending)
            {
                m_bDpiRefreshPending = false;
                DpiHelper.Refresh();
                UpdateDpi();
                m_bSizeChanged = true;
            }
            if (m_bLicenseCheckPending)
            {
                CheckLicense();
            }
            // GDI rendering is requested only through the XY view render options. With no options
            // it stays false.
            bool bRenderViaGDI = false;
            if (m_renderOptions != null && m_renderOptions.m_renderOptionsViewXY != null)
            {
                bRenderViaGDI = m_renderOptions.m_renderOptionsViewXY.m_bGDIRendering;
            }
            #region Assess license status
            // A failed validation starts a grace period once and records its start tick. A later
            // successful validation ends the grace period.
            int iLicenseResult;
            if (!ValidateLicense(out iLicenseResult))
            {
                if (!m_bLicenseGracePeriod)
                {
                    m_bLicenseGracePeriod = true;
                    m_iLicenseGraceStart = GetTickCount();
                }
            }
            else
                m_bLicenseGracePeriod = false;
            // A missing license info object gives status 0, which blocks the licensed drawing
            // branch further down.
            int iLicenseStatus = m_licenseInfo == null ? 0 : m_licenseInfo.Status;
            if (m_bLicenseGracePeriod)
            {
                // During the first 4000 ms of the grace period, rendering proceeds as licensed
                // (status 1, result 0). After that, the result is replaced with the WM_PAINT value
                // and a warning is reported on every frame.
                if (4000 < TickDifference(GetTickCount(), m_iLicenseGraceStart))
                {
                    lock (m_licenseLock)
                    {
                        iLicenseResult = WM_PAINT;
                        ReportMessage(MessageSeverity.Warning, MessageType.LicensingError, "Rendering not permitted", "License status=" + m_iLicenseInitError, "", false, null);
                    }
                }
                else
                {
                    iLicenseStatus = 1;
                    iLicenseResult = 0;
                }
            }
            // Even a passing validation is overridden when license initialization reported an
            // error, unless this is a trial.
            if (!m_bLicenseTrial && iLicenseResult == 0 && m_iLicenseInitError != 0)
            {
                lock (m_licenseLock)
                {
                    iLicenseResult = WM_PAINT;
                    ReportMessage(MessageSeverity.RecoverableError, MessageType.LicensingError, "Rendering not permitted", "Errors during init; License status=" + m_iLicenseInitError, "", false, null);
                }
            }
            if (m_bLicenseTrial)
            {
                // A trial license stops rendering once 4000 ms have passed since the trial start
                // tick. Before then, a result equal to FeatureNumberTraderPro is treated as a
                // pass.
                if (TickDifference(GetTickCount(), m_iLicenseTrialStart) > 4000)
                {
                    lock (m_licenseLock)
                    {
                        iLicenseResult = WM_PAINT;
                        ReportMessage(MessageSeverity.Warning, MessageType.LicensingError, "Rendering not permitted", "License status=" + m_iLicenseInitError, "", false, null);
                    }
                }
                if (iLicenseResult == FeatureNumberTraderPro && TickDifference(GetTickCount(), m_iLicenseTrialStart) < 4000)
                {
                    iLicenseResult = 0;
                }
            }
            #endregion
            // A GDI request in the render options overrides the configured output type, so the GDI
            // config and engine below receive Gdi output.
            var output = m_renderOutput;
            if (bRenderViaGDI)
                output = RenderOutputType.Gdi;
            // The clear color defaults to black and takes the background fill color when one is
            // set. It is passed to the GDI engine as ClearColor.
            m_iColorRenderDeviceClear = ColorRD.Black.ToLCColor();
            if (m_fillBackground != null)
                m_iColorRenderDeviceClear = m_fillBackground._color.ToLCColor();
            m_bGdiFrameRendered = false;
            if (bRenderViaGDI || m_bTriggerGDIRender)
            {
                // GDI render section
                if (m_licenseInfo.Status > 0 && iLicenseResult <= 2 && m_activeView != null)
                {
                    // The GDI renderer of the active view is created lazily on the first GDI frame
                    // and reused afterwards.
                    if (m_activeView._gdiRenderer == null)
                        m_activeView.CreateGdiRenderer(this);
                    // A failed resize abandons the GDI frame. Otherwise the rendered size is
                    // synced to the client size, so the next frame does not resize again.
                    if (m_bSizeChanged && !ResizeRenderDevice(m_iRenderedWidth, m_iRenderedHeight))
                        return true;
                    m_iRenderedWidth = m_iClientWidth;
                    m_iRenderedHeight = m_iClientHeight;
                    MarkFrameRendered(true);
                    if (m_chartType == ActiveView.ViewXY && m_viewXY != null)
                    {
                        // Without at least one X axis and one Y axis there is nothing to lay out.
                        // The GDI trigger and status are reset, and the frame-rendered callback
                        // still fires so that waiters are released.
                        if (m_viewXY.m_listXAxes == null || m_viewXY.m_listXAxes.Count < 1 || m_viewXY.m_listYAxes == null ||
                            m_viewXY.m_listYAxes.Count < 1)
                        {
                            m_bTriggerGDIRender = false;
                            lock (m_renderStatusLock)
                                m_renderStatus = RenderStatus.Idle;
                            m_iActiveEffects = 0;
                            if (m_bNotifyFrameRendered && m_frameRenderedCallback != null)
                                m_frameRenderedCallback.Invoke();
                            return true;
                        }
                        // For vector export, the plot area is computed from the current margins
                        // before the client size is switched to m_clientRect. RestoreExportMargins
                        // uses that saved area in the finally block to rebuild the margins.
                        if (output == RenderOutputType.Vector)
                        {
                            ComputeExportPlotArea();
                            ApplyExportClientSize();
                        }
                        // The GDI config is rebuilt only when the output type or the target file
                        // name changes, otherwise it is reused between frames.
                        if (m_gdiConfig == null || m_gdiConfig.color != output || m_gdiConfig.fileName != m_sFilenameToSaveImage)
                            m_gdiConfig = new GDIConfig(this, output, m_sFilenameToSaveImage);
                        try
                        {
                            RenderViewXYGdi(m_gdiConfig);
                        }
                        catch (System.Exception ex)
                        {
                            if (ex is ChartException)
                            {
                                // A CancelSVGRendering ChartException is the only exception
                                // absorbed here. Progress is reset to 0 and the partial file is
                                // deleted. Any other exception is rethrown after the finally block
                                // has run.
                                if ((ex as ChartException).ExceptionInfo.ChartMessageInfo.MessageType == MessageType.CancelSVGRendering)
                                {
                                    ReportProgress(this, this, 0u, "");
                                    ChartTools.DeleteFileSafely(m_sFilenameToSaveImage);
                                    lock (m_renderStatusLock)
                                        m_renderStatus = RenderStatus.Idle;
                                    m_iActiveEffects = 0;
                                    return true;
                                }
                                else
                                    throw;
                            }
                            else
                                throw;
                        }
                        finally
                        {
                            // The finally block runs on success, on cancel and on rethrow alike.
                            // It restores the on-screen size and margins after a vector export,
                            // clears the GDI trigger, fires the callback and marks the frame
                            // rendered.
                            if (output == RenderOutputType.Vector)
                                RestoreExportMargins();
                            m_bTriggerGDIRender = false;
                            if (m_bNotifyFrameRendered && m_frameRenderedCallback != null)
                                m_frameRenderedCallback.Invoke();
                            MarkFrameRendered(true);
                        }
                        m_iActiveEffects = 0;
                        return true;
                    }
                    // Round views (polar, Smith, pie) get a separate GDI engine that is kept in
                    // m_reGDI. After setup, control falls through to the device render path below
                    // instead of returning.
                    if (m_activeView is ViewRoundBase)
                    {
                        if (output == RenderOutputType.Vector)
                        {
                            ComputeExportPlotArea();
                            ApplyExportClientSize();
                        }
                        // The engine is created and initialized once. Later frames only update its
                        // file name and output type, which keeps the engine's state while a new
                        // export target can still be chosen.
                        if (m_reGDI == null)
                        {
                            m_reGDI = new ElvaRo.RenderingEngines.Gdi.RenderingEngineGDI(this, output, m_sFilenameToSaveImage);
                            var gdiOptions = GetGdiRenderOptions();
                            m_reGDI.Initialize(this, gdiOptions);
                            m_reGDI.AllowClipOptimization = !(m_activeView is ViewRoundBase);
                        }
                        else
                        {
                            m_reGDI.fileName = m_sFilenameToSaveImage;
                            m_reGDI.OutputType = output;
                        }
                        m_reGDI.ClearColor = m_iColorRenderDeviceClear;
                        m_reGDI.Origin = new PointFloat(m_clientRect.X, m_clientRect.Y);
                        // Reset is applied only when a GDI render was explicitly triggered. An
                        // unusable engine raises a ChartException that propagates out of this
                        // method.
                        if (m_bTriggerGDIRender)
                            m_reGDI.Reset();
                        if (!m_reGDI.Usable)
                            throw new ChartException(this, MessageType.RenderDeviceCreateFailed, "GDI renderer is not usable", true);
                        m_bGdiFrameRendered = true;
                    }
                    MarkFrameRendered(true);
                }
            }

            RefreshState();
            // iFrameStart becomes m_iLastFrameStart only when the frame actually reaches the
            // device. It is also the base for the frame time recorded at the end.
            int iFrameStart = GetTickCount();
            bool bRestrictedVSync = false;
            // Every status and engine-state decision from here up to marking the frame as
            // Rendering happens under m_renderStatusLock, so the checks and the transition to
            // Rendering cannot interleave with other status changes.
            lock (m_renderStatusLock)
            {
                // An occluded engine waits for WM_ENABLE milliseconds and then asks the device
                // whether it can present. A nonzero code keeps it occluded and skips the frame.
                // With no device, the state stays Occluded and rendering continues.
                if (m_engineState == EngineState.Occluded)
                {
                    ChartTools.Sleep(WM_ENABLE);
                    if (m_rd != null)
                    {
                        if (m_rd.TestCooperativeLevel().Code != 0)
                            return true;
                        m_engineState = EngineState.Ready;
                    }
                }
                // After a failed initialization, a 500 ms repeating timer retries it. The frame is
                // skipped and the failure label is shown once the failure count is over its limit.
                if (m_engineState == EngineState.InitFailed)
                {
                    if (m_initRetryTimer == null)
                        CreateTimer(ref m_initRetryTimer, new TimerTickHandler(OnInitRetryTimerTick), 500, true);
                    if (!ChartTools.IsTimerRunning(m_initRetryTimer))
                        m_initRetryTimer.Start();
                    m_iActiveEffects = 0;
                    UpdateInitFailureLabel();
                    return true;
                }
                int iVSyncTimeout = 0;
                RendererVSyncEffectControlType vsyncMode = m_vsyncMode;
                if (m_renderOptions != null)
                    iVSyncTimeout = m_renderOptions.m_iFrameInterval;
                // A status of 1 with a result of 2 switches to the restricted vsync mode and its
                // timeout, unless the license info lifts that restriction. bRestrictedVSync also
                // makes the drawing branch below accept the frame.
                if (iLicenseStatus == 1 && iLicenseResult == 2 && !m_licenseInfo.NoDebugOrDesignerRestrictionWhenDeploymentKeyAndNoDeveloperLicense)
                {
                    vsyncMode = m_vsyncModeRestricted;
                    iVSyncTimeout = m_iVSyncTimeoutRestricted;
                    bRestrictedVSync = true;
                }
                // The accumulated pacing error is how late (positive) or early (negative) this
                // frame started compared with the tick intended for it. It is skipped before any
                // frame was scheduled. For example, an intended tick of 1016 and a start at 1020
                // add 4.
                m_iLastError += m_iIndendedNextTick == 0 ? 0 : TickDifference(iFrameStart, m_iIndendedNextTick);
                // Clamping to ±500 ms keeps one long stall, such as a debugger break, from
                // distorting the pacing of many later frames.
                m_iLastError = Math.Min(m_iLastError, 500);
                m_iLastError = Math.Max(m_iLastError, -500);
                m_iIndendedNextTick = m_iLastFrameStart + iVSyncTimeout;
                // The delay is the time until the intended tick, reduced by the accumulated error.
                // Example: last start 1000, interval 16, now 1010, error 4 gives an intended tick
                // of 1016 and a delay of 16 - 10 - 4 = 2 ms.
                int iDelay = TickDifference(m_iIndendedNextTick, iFrameStart) - m_iLastError;
                m_iLastFrameTime = 0;
                // No wait happens when pacing is off (interval ≤ 0) or when the frame is already
                // late. Forced frames and delays longer than one interval also skip the wait.
                bool bNoWait = iVSyncTimeout <= 0 || iDelay <= 0;
                if (!bNoWait && !m_bForcedFrame && iDelay <= iVSyncTimeout)
                {
                    // Timer mode defers the frame: a one-shot timer is armed for the delay and
                    // this call returns without drawing. Sleep mode blocks the calling thread for
                    // the delay. Any other mode throws.
                    if (vsyncMode == RendererVSyncEffectControlType.Timer)
                    {
                        m_bFrameDeferred = true;
                        CreateTimer(ref m_vsyncTimer, new TimerTickHandler(OnVSyncTimerTick), iDelay, false);
                        m_vsyncTimer.Start();
                        UpdateInitFailureLabel();
                        return true;
                    }
                    else if (vsyncMode == RendererVSyncEffectControlType.Sleep)
                        ChartTools.Sleep(iDelay);
                    else
                        throw new NotSupportedException(EncryptedStrings.Get(25299));
                }
                // These conditions make the frame impossible or unwanted, and the frame is
                // skipped. Note that m_iNonRenderingActions > 0 covers a repaint requested from
                // inside the BeforeRendering handler.
                if (m_renderStatus == RenderStatus.Suspended || m_renderStatus == RenderStatus.Rendering || m_renderStatus == RenderStatus.Stopped ||
                    m_engineState == EngineState.Disposed || m_engineState == EngineState.ResetRequired || m_renderOptions == null ||
                    m_renderOptions.m_deviceType == RendererDeviceType.None || (m_rd != null && m_rd.IsDisposing) || 0 < m_iNonRenderingActions)
                {
                    m_iActiveEffects = 0;
                    UpdateInitFailureLabel();
                    return true;
                }
                HideInitFailureLabel();
                // From here on, every exit must return the status to Idle. The exits inside the
                // try block either do so themselves or rely on RenderFrame resetting Rendering to
                // Idle.
                m_renderStatus = RenderStatus.Rendering;
            }

            // bPresented stays true until the scene is begun and cleared. The catch block uses it
            // to decide whether an open scene must be closed with a forced Present.
            bool bPresented = true;
            bool bFrameComplete = true;
            try
            {
                // A missing or invalid device is recreated instead of drawn to. The callback still
                // fires so that callers waiting for a frame are not left hanging.
                if (m_rd == null || !m_rd.IsDeviceValid())
                {
                    ReinitializeEngine();
                    lock (m_renderStatusLock)
                    {
                        m_renderStatus = RenderStatus.Idle;
                        m_iActiveEffects = 0;
                    }
                    if (m_bNotifyFrameRendered && m_frameRenderedCallback != null)
                        m_frameRenderedCallback.Invoke();
                    return true;
                }
                // A working device means initialization has succeeded, so the retry timer is no
                // longer needed.
                if (ChartTools.IsTimerRunning(m_initRetryTimer))
                    m_initRetryTimer.Stop();
                if (m_bSizeChanged && !ResizeRenderDevice(m_iRenderedWidth, m_iRenderedHeight))
                {
                    lock (m_renderStatusLock)
                        m_renderStatus = RenderStatus.Idle;
                    return true;
                }
                // A client size of 1 pixel or less is first refreshed from the control's
                // ClientSize. If it is still that small (for example a minimized control), the
                // frame is skipped because the viewport would be degenerate.
                if (m_iClientWidth <= 1 || m_iClientHeight <= 1)
                    SetClientSize(ClientSize.Width, ClientSize.Height);
                if (m_iClientWidth <= 1 || m_iClientHeight <= 1)
                {
                    m_iActiveEffects = 0;
                    lock (m_renderStatusLock)
                        m_renderStatus = RenderStatus.Idle;
                    return true;
                }
                m_iRenderedWidth = m_iClientWidth;
                m_iRenderedHeight = m_iClientHeight;
                // Map tiles are refreshed before drawing when the map feature byte is set. For a
                // forced frame, such as a capture, the frame returns while tiles are still
                // loading. If tiles are not ready, the frame is marked incomplete so the capture
                // reports failure instead of saving a partial map.
                if (m_chartType == ActiveView.ViewXY && m_viewXY != null && m_viewXY.m_map != null && _featureNumbers != null &&
                    _featureNumbers[2] > 0 && m_viewXY.m_map.m_mapType == Map.MapType.Off)
                {
                    UpdateMapTileSources();
                    RequestMapTiles();
                    m_viewXY.m_map.TilesChanged |= MapTilesChanged();
                    bool bTilesReady = m_viewXY.m_map.UpdateTiles(m_iClientWidth, m_iClientHeight);
                    if (m_viewXY.m_map.IsLoadingTiles && m_bForcedFrame)
                        return true;
                    if (!bTilesReady && m_bForcedFrame)
                        bFrameComplete = false;
                }
                // The pacing base moves only for frames that really draw, so skipped or deferred
                // frames do not shift the next intended tick.
                m_iLastFrameStart = iFrameStart;
                // The clear quad is created once at the client size of that moment and is kept
                // after that.
                if (m_clearQuad == null)
                    m_rd.CreateGradientQuad(new RectangleRD(0f, 0f, (float)m_iClientWidth, (float)m_iClientHeight), 0d, ColorRD.White, ColorRD.White, ref m_clearQuad);
                SetupViewport(m_iClientWidth, m_iClientHeight);
                if (m_beforeRenderingHandler != null)
                {
                    BeforeRenderingEventArgs args = new BeforeRenderingEventArgs();
                    args.Chart = this;
                    // Raising m_iNonRenderingActions around the handler blocks nested renders from
                    // inside it. Exceptions from the handler are swallowed so that user code
                    // cannot abort the frame.
                    m_iNonRenderingActions++;
                    try
                    {
                        args.Height = Height;
                        args.Width = Width;
                        m_beforeRenderingHandler.Invoke(this, args);
                    }
                    catch
                    {
                    }
                    m_iNonRenderingActions--;
                }
                // A failed BeginScene is only logged. The validity check that follows decides
                // whether the device must be rebuilt.
                if (!m_rd.BeginScene())
                    RenderLog.Add(RenderLog.Entry.BeginSceneFailed);
                if (!m_rd.IsDeviceValid())
                {
                    ReinitializeEngine();
                    return true;
                }
                // Lighting is off and depth testing is on before any view draws. Each view then
                // starts from the same baseline draw state.
                m_bInvalidatePending = false;
                m_rd.ResetDrawState();
                m_rd.SetRenderState(RenderStateType.Lighting, false);
                m_bRenderingInProgress = true;
                m_rd.SetDepthTesting(true);
                bPresented = false;
                if (m_fillBackground != null)
                    m_rd.Clear(m_fillBackground._color, 1f, 0);
                else
                    m_rd.Clear(ColorRD.White, 1f, 0);
                // Views raise m_iActiveEffects while they draw. Starting from 0 means a nonzero
                // value below reflects only this frame, and it decides whether the effect timer
                // keeps running.
                m_iActiveEffects = 0;
                string sLicenseMessage = null;
                bool bLicensed = false;
                // Drawing requires a positive status, feature data and license info. If any is
                // missing, the frame is only cleared, and only the license notice is drawn over
                // the cleared frame.
                if (iLicenseStatus > 0 && _featureNumbers != null && m_licenseInfo != null)
                {
                    // Each view type is drawn only when its feature byte is nonzero. A missing
                    // feature that the content needs selects a message text, which
                    // DrawLicenseNotice shows.
                    if (iLicenseResult == 0 || bRestrictedVSync || m_licenseInfo.NoDebugOrDesignerRestrictionWhenDeploymentKeyAndNoDeveloperLicense)
                    {
                        bLicensed = true;
                        byte[] features = _featureNumbers;
                        bool bHas3DSeries = m_view3D.GetAll3DSeries().Count > 0 || m_view3D.GetAllMeshModels().Count > 0;
                        bool bHasVolumes = m_view3D.m_listVolumeModels.Count > 0;
                        if (m_chartType == ActiveView.View3D)
                        {
                            // The 3D view draws when either of feature bytes 3 and 16 is set. A
                            // message is still chosen when the content needs the byte that is
                            // zero, for example 3D series present while byte 3 is zero.
                            if (features[3] > 0 || features[16] > 0)
                            {
                                m_currentView = m_view3D;
                                Render3D();
                                m_rd.SetRenderState<RenderStateValue>(RenderStateType.ShadeMode, RenderStateConverter.FromShadeMode(ShadeMode.Gouraud));
                                if (features[3] < 1)
                                {
                                    if (bHas3DSeries)
                                        sLicenseMessage = EncryptedStrings.Get(25376);
                                }
                                else if (features[16] < 1)
                                {
                                    if (bHasVolumes)
                                        sLicenseMessage = EncryptedStrings.Get(25458);
                                }
                            }
                            else if (bHas3DSeries && bHasVolumes)
                                sLicenseMessage = EncryptedStrings.Get(25421);
                            else if (bHas3DSeries)
                                sLicenseMessage = EncryptedStrings.Get(25487);
                            else if (bHasVolumes)
                                sLicenseMessage = EncryptedStrings.Get(25458);
                        }
                        else if (m_chartType == ActiveView.ViewXY)
                        {
                            // The XY view uses feature bytes 1 and 2, which are checked against
                            // series and against maps. A map flagged with a faulty chart size is
                            // zoomed to fit before drawing.
                            bool bHasSeries = m_viewXY.GetAll2DSeries().Count > 0;
                            bool bHasMaps = m_viewXY.m_map.m_mapType != Map.MapType.Off || m_viewXY.m_map.m_listTileLayers.Count > 0;
                            if (m_viewXY.m_map.m_bChartHasFaultySize)
                                m_viewXY.ZoomToFit();
                            if (features[1] > 0 || features[2] > 0)
                            {
                                RenderViewXY();
                                m_viewXY.LicenseState = ViewLicenseState.Licensed;
                                if (features[1] < 1)
                                {
                                    if (bHasSeries)
                                        sLicenseMessage += EncryptedStrings.Get(25569);
                                }
                                else if (features[2] < 1)
                                {
                                    if (bHasMaps)
                                        sLicenseMessage += EncryptedStrings.Get(25651);
                                }
                            }
                            else if (bHasSeries && bHasMaps)
                                sLicenseMessage = EncryptedStrings.Get(25623);
                            else if (bHasSeries)
                                sLicenseMessage = EncryptedStrings.Get(25569);
                            else if (bHasMaps)
                                sLicenseMessage = EncryptedStrings.Get(25651);
                        }
                        else if (m_chartType == ActiveView.ViewPolar)
                        {
                            // Polar, Smith and Pie3D each depend on a single feature byte (6, 5
                            // and 4) and show a message instead of drawing when it is zero.
                            if (features[6] > 0)
                                RenderViewPolar();
                            else
                                sLicenseMessage = EncryptedStrings.Get(25693);
                        }
                        else if (m_chartType == ActiveView.ViewSmith)
                        {
                            if (features[5] > 0)
                                RenderViewSmith();
                            else
                                sLicenseMessage = EncryptedStrings.Get(25770);
                        }
                        else if (m_chartType == ActiveView.ViewPie3D)
                        {
                            if (features[4] > 0)
                            {
                                m_currentView = m_viewPie3D;
                                RenderViewPie3D();
                            }
                            else
                                sLicenseMessage = EncryptedStrings.Get(25731);
                        }
                        // Antialiasing is switched off after drawing, so that the flush and the
                        // license notice draw without it.
                        m_rd.SetAntialiasing(false);
                    }
                }
                // ZoomRectEnabled is saved here and restored after presenting, which keeps the
                // present calls from changing it.
                bool bZoomRectEnabled = m_rd.ZoomRectEnabled;
                // When the 3D view asked for a deferred pass, the flush and the notice wait until
                // after the offscreen target has been composed. Otherwise the notice would be
                // covered.
                if (!m_bDeferred3DPass || m_chartType != ActiveView.View3D)
                {
                    m_rd.Flush();
                    DrawLicenseNotice(bLicensed, iLicenseStatus, iLicenseResult, sLicenseMessage, bRestrictedVSync);
                }
                // The effect controller timer runs only while some view reported active effects in
                // this frame.
                if (m_iActiveEffects == 0)
                    m_effectControllerTimer.Stop();
                else
                    m_effectControllerTimer.Start();
                bPresented = true;
                // For a deferred 3D pass, the first Present receives true as its first argument.
                // When it succeeds, the offscreen image is drawn into the client rectangle minus
                // the offscreen margins, the second 3D pass and the notice are added, and the
                // result is presented again.
                PresentResult presentResult = m_rd.Present(m_bDeferred3DPass || m_bTweakPresentsDisabled, false);
                if (m_bDeferred3DPass && m_chartType == ActiveView.View3D && presentResult == PresentResult.Ok)
                {
                    m_rd.SetDepthTesting(true);
                    m_rd.SetAntialiasing(1u < m_renderOptions.m_uiAntiAliasLevel);
                    // Example: an 800×600 client with 10-pixel offscreen margins on each side
                    // gives the rectangle (10, 10, 780, 580).
                    m_rd.RenderOffscreenTarget(new RectangleRD((float)m_iOffscreenMarginLeft, (float)m_iOffscreenMarginTop,
                        (float)(m_iClientWidth - m_iOffscreenMarginLeft - m_iOffscreenMarginRight),
                        (float)(m_iClientHeight - m_iOffscreenMarginTop - m_iOffscreenMarginBottom)));
                    m_rd.SetAntialiasing(false);
                    Render3DSecondPass();
                    DrawLicenseNotice(bLicensed, iLicenseStatus, iLicenseResult, sLicenseMessage, bRestrictedVSync);
                    presentResult = m_rd.Present(m_bTweakPresentsDisabled, false);
                    m_bDeferred3DPass = false;
                }
                m_rd.ZoomRectEnabled = bZoomRectEnabled;
                // Each present failure is mapped to an engine state before reinitializing.
                // DeviceLost needs a reset, DeviceRemoved a full reinit, and Occluded only pauses
                // frames. Any result that is not covered throws.
                if (presentResult == PresentResult.DeviceLost)
                {
                    m_engineState = EngineState.ResetRequired;
                    ReinitializeEngine();
                }
                else if (presentResult == PresentResult.DeviceHung)
                    ReinitializeEngine();
                else if (presentResult == PresentResult.DriverError)
                    ReinitializeEngine();
                else if (presentResult == PresentResult.DeviceRemoved)
                {
                    m_engineState = EngineState.NotInitialized;
                    ReinitializeEngine();
                }
                else if (presentResult == PresentResult.Occluded)
                    m_engineState = EngineState.Occluded;
                else if (presentResult == PresentResult.Failed)
                {
                    // A failed present with no device falls back to full initialization, and with
                    // a device it falls back to a reset.
                    if (m_rd == null)
                        m_engineState = EngineState.NotInitialized;
                    else
                        m_engineState = EngineState.ResetRequired;
                    ReinitializeEngine();
                }
                else if (presentResult != PresentResult.Ok)
                    throw new Exception(EncryptedStrings.Get(25816));
            }
            catch (Exception ex)
            {
                // If the exception came after the scene was begun but before presenting, a forced
                // Present closes the scene so that the device is not left mid-frame.
                if (m_rd != null && !bPresented)
                    m_rd.Present(true, true);
                // A null reference is treated as a device problem only when the device is invalid.
                // Otherwise it is reported and the engine is kept.
                if (ex is NullReferenceException)
                {
                    if (m_rd != null && !m_rd.IsDeviceValid())
                        ReinitializeEngine();
                    else
                        ReportMessage(MessageSeverity.RecoverableError, MessageType.NullReference, ex.Source, ex.Message, ex.StackTrace, false, ex);
                }
                else if (ex is SharpDX.SharpDXException)
                {
                    // 0x8007000E is the standard E_OUTOFMEMORY HRESULT. Shader compilation,
                    // out-of-memory and other DirectX errors get different message types, but all
                    // three end in reinitialization.
                    const int E_OUTOFMEMORY = unchecked((int)0x8007000E);
                    SharpDX.SharpDXException dxException = ex as SharpDX.SharpDXException;
                    SharpDX.CompilationException compilationException = ex as SharpDX.CompilationException;
                    if (compilationException != null)
                        ReportMessage(MessageSeverity.RecoverableError, MessageType.ShaderLoadingFailed, compilationException.Source, compilationException.Message, ex.StackTrace, false, ex);
                    else if (dxException != null && dxException.ResultCode.Code == E_OUTOFMEMORY)
                        ReportMessage(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, dxException.Source, dxException.Message, ex.StackTrace, false, dxException);
                    else
                        ReportMessage(MessageSeverity.RecoverableError, MessageType.EngineReinitialization, ex.Source, EncryptedStrings.Get(25890) + ex.Message, ex.StackTrace, false, ex);
                    ReinitializeEngine();
                }
                else if (ex is RenderEngineException)
                {
                    ReportMessage(MessageSeverity.RecoverableError, MessageType.EngineReinitialization, ex.Source, EncryptedStrings.Get(25890) + ex.Message, ex.StackTrace, false, ex);
                    ReinitializeEngine();
                }
                else
                {
                    ReportMessage(MessageSeverity.RecoverableError, MessageType.Unknown, ex.Source, ex.Message, ex.StackTrace, false, ex);
                }
            }

            // Events queued during rendering are raised after the frame, through Control.Invoke.
            // Count is read outside the lock, and each dequeue happens inside it.
            if (m_pendingEvents != null)
            {
                while (m_pendingEvents.Count != 0)
                {
                    PendingEvent pendingEvent;
                    lock (m_pendingEvents)
                        pendingEvent = m_pendingEvents.Dequeue();
                    if (pendingEvent.Handler != null)
                    {
                        Invoke(pendingEvent.Handler, pendingEvent.Args);
                        // For LineSeriesCursor events, the second argument is cast to
                        // PositionChangedEventArgs. The cursor is moved to NewValue after the
                        // handler runs if its X value still differs.
                        if (pendingEvent.Args[0] is LineSeriesCursor)
                        {
                            PositionChangedEventArgs positionArgs = pendingEvent.Args[1] as PositionChangedEventArgs;
                            if (positionArgs.Cursor.m_dXValue != positionArgs.NewValue)
                                positionArgs.Cursor.SetValueInternal(positionArgs.NewValue);
                        }
                    }
                    else
                    {
                        ReportMessage(MessageSeverity.Warning, MessageType.EventSystemError, this, EncryptedStrings.Get(25953), "", false, null);
                    }
                }
            }
            // A pending timed error is reported through a one-shot timer after 1000 ms instead of
            // during the frame.
            if (m_bTimeredErrorPending)
            {
                m_bTimeredErrorPending = false;
                CreateTimer(ref m_errorTimer, new TimerTickHandler(OnErrorTimerTick), 1000, false);
                m_errorTimer.Start();
            }
            lock (m_renderStatusLock)
            {
                if (m_renderStatus == RenderStatus.Rendering)
                    m_renderStatus = RenderStatus.Idle;
            }
            if (m_streamOutput != null)
                WriteStreamFrame();
            // The lock is released before AfterRendering and the callbacks run, so a handler that
            // requests a new frame can take the lock.
            if (m_renderLock.IsHeld)
                m_renderLock.Exit();
            InvokeEventHandler(m_afterRenderingHandler, new object[] { this, new AfterRenderingEventArgs() { Chart = this } });
            m_bTriggerGDIRender = false;
            if (m_bNotifyFrameRendered && m_frameRenderedCallback != null)
                m_frameRenderedCallback.Invoke();
            // A pending capture finishes here: the image is saved, the pre-capture size, dock,
            // parent and bounds are restored, and completion is reported. The false return keeps
            // RenderFrame from repeating the cleanup.
            if (m_pendingCapture != null)
            {
                if (m_renderLock.IsHeld)
                    m_renderLock.Exit();
                m_bWaitingForFrame = false;
                if (m_renderStatus == RenderStatus.Rendering)
                    m_renderStatus = RenderStatus.Idle;
                bool bFileExists = true;
                // A render-target capture is saved only for DirectX output. Success is then judged
                // by whether the file exists afterwards.
                if (m_pendingCapture.SaveImage)
                {
                    if (!m_pendingCapture.UseRenderTarget)
                        m_bCaptureSaved = SaveToFile(m_pendingCapture.FileName, m_pendingCapture.ImageFormat);
                    else if (m_renderOutput == RenderOutputType.DirectX)
                        SaveRenderTarget(m_pendingCapture.FileName);
                    bFileExists = File.Exists(m_pendingCapture.FileName);
                }
                if (m_viewXY != null && m_viewXY.m_map != null)
                    m_viewXY.m_map.m_drawOptimization = m_pendingCapture.MapDrawOptimization;
                string sFileName = m_pendingCapture.FileName;
                RestoreAfterCapture(m_pendingCapture.PreviousWidth, m_pendingCapture.PreviousHeight, m_pendingCapture.PreviousDock,
                    m_pendingCapture.PreviousParent, m_pendingCapture.PreviousBounds);
                // Success requires both a complete frame and an existing file. An error text is
                // passed only when the frame was incomplete.
                m_captureCompletedHandler?.Invoke(this, new CaptureEventArgs(bFrameComplete & bFileExists, sFileName, bFrameComplete ? null : EncryptedStrings.Get(26136)));
                return false;
            }
            // Without a pending capture, an incomplete frame still reports a failed capture,
            // clears the rendered mark and resets the capture state.
            if (!bFrameComplete)
            {
                m_captureCompletedHandler?.Invoke(this, new CaptureEventArgs(bFrameComplete, null, EncryptedStrings.Get(26196)));
                MarkFrameRendered(false);
                ResetCaptureState();
                return false;
            }
            RefreshState();
            // A message deferred from an earlier point is raised once a chart message handler is
            // attached.
            if (!m_bDeferredMessageHandled && m_chartMessageHandler != null)
            {
                RaiseChartMessage(m_deferredMessageSeverity, m_deferredMessageType, m_deferredMessageType.ToString(), m_sDeferredMessage,
                    m_sDeferredMessageDetails, this, m_deferredMessageSource, m_bDeferredMessageFlag, null);
            }
            m_bRenderingInProgress = false;
            if (m_bFirstFrame)
            {
                m_bFirstFrame = false;
                // On the first frame of a software-only D11 device, with no frames rendered yet, a
                // second paint is requested unless this is suppressed.
                if (!m_bSuppressFirstFrameInvalidate && m_actualDeviceType == RendererDeviceType.SoftwareOnlyD11 && m_iFramesRendered == 0)
                    Invalidate();
            }
            HighqualityFontConflictCheck();
            // The frame time covers everything from iFrameStart, including any sleep used for
            // pacing.
            m_iLastFrameTime = TickDifference(GetTickCount(), iFrameStart);
            m_iFramesRendered++;
            m_bPainting = false;
            return true;
        }

        /// <summary>
        /// Millisecond tick count of the environment.
        /// </summary>
        private int GetTickCount()
        {
            // Environment.TickCount wraps from int.MaxValue to negative values, which is why
            // elapsed times go through TickDifference.
            return Environment.TickCount;
        }

        /// <summary>
        /// Difference between two tick counts, tolerating the wrap-around of the tick counter.
        /// </summary>
        private int TickDifference(int later, int earlier)
        {
            // With equal signs, plain subtraction cannot overflow. Mixed signs mean one value may
            // lie on the other side of the wrap point.
            if (0 <= later && 0 <= earlier || later <= 0 && earlier <= 0)
            {
                return later - earlier;
            }
            else
            {
                if (later < 0)
                {
                    // A negative later tick against a positive earlier tick is treated as a wrap.
                    // Example: earlier = int.MaxValue - 5 and later = int.MinValue + 3 give 3 + 5
                    // = 8. A positive later tick against a negative earlier tick falls through to
                    // plain subtraction, for example 10 - (-20) = 30.
                    return later - int.MinValue + (int.MaxValue - earlier);
                }
                return later - earlier;
            }
        }

        /// <summary>
        /// Computes the pacing parameters from a license result. It reads the frame interval, and
        /// for status 1 with result 2 it switches to the restricted mode, raises the timeout to at
        /// least the restricted value and sets the restricted flag.
        /// </summary>
        private void ApplyRestrictedVSync(int licenseResult, int licenseStatus, ref bool restricted, ref int vsyncTimeout, ref RendererVSyncEffectControlType vsyncMode)
        {
            if (m_renderOptions != null)
                vsyncTimeout = m_renderOptions.m_iFrameInterval;
            if (licenseStatus == 1 && licenseResult == 2)
            {
                vsyncMode = m_vsyncModeRestricted;
                if (vsyncTimeout < m_iVSyncTimeoutRestricted)
                    vsyncTimeout = m_iVSyncTimeoutRestricted;
                restricted = true;
            }
        }

        /// <summary>
        /// The failure label is shown only after the failure count has exceeded its limit. Below
        /// the limit, any existing label is removed.
        /// </summary>
        private void UpdateInitFailureLabel()
        {
            if (!(m_iInitFailCount > m_iEngineInitFailCountLimit))
            {
                HideInitFailureLabel();
                return;
            }
            // The label is created lazily with the failure message and fills the control. Left and
            // Top are set to WM_ENABLE.
            if (m_initFailLabel == null)
            {
                m_initFailLabel = new System.Windows.Forms.Label();
                m_initFailLabel.Text = m_sInitFailMessage;
                m_initFailLabel.Dock = DockStyle.Fill;
                m_initFailLabel.Left = WM_ENABLE;
                m_initFailLabel.Top = WM_ENABLE;
            }
            // Re-parenting only when needed avoids adding the label again on every skipped frame.
            if (m_initFailLabel.Parent != this)
            {
                m_initFailLabel.Parent = this;
                m_initFailLabel.Visible = true;
            }
        }

        /// <summary>
        /// The label is disposed and set to null, so the next display creates a fresh one.
        /// </summary>
        private void HideInitFailureLabel()
        {
            if (m_initFailLabel != null)
            {
                m_initFailLabel.Visible = false;
                m_initFailLabel.Parent = null;
                m_initFailLabel.Dispose();
                m_initFailLabel = null;
            }
        }

        /// <summary>
        /// Warns once when high quality fonts are used with a transparent background on Windows 11.
        /// </summary>
        public void HighqualityFontConflictCheck()
        {
            // The warning is reported once while the combination holds: high font quality, a fully
            // transparent background and Windows 11.
            if (m_renderOptions != null && m_renderOptions.m_fontsQuality == FontsRenderingQuality.High && m_fillBackground != null && m_fillBackground._color.A == 0 && m_iWindowsVersion == 11)
            {
                if (!m_bFontWarningShown)
                {
                    ReportMessage(MessageSeverity.Warning, MessageType.InvalidPropertySetting, this, "When running on Windows 11 and using a transparent chart background, font rendering should not be set to high quality - font clarity is affected negatively, because of compromises in an unmanaged DLL - https://www.microsoft.com/en-us/download/details.aspx?id=36189 - Please set instead LanneRen.Render.Options.FontsRenderingQuality = FontsRenderingQuality.Standard, see FIX 910 - https://vendor.example/changelog", "", false, null);
                    m_bFontWarningShown = true;
                }
            }
            else
            {
                // Resetting the flag when the combination no longer holds means the warning is
                // reported again if it comes back.
                m_bFontWarningShown = false;
            }
        }

        /// <summary>
        /// DPI factors are refreshed first. The sizes are then truncated to whole pixels, so for
        /// example 799.7 becomes 799.
        /// </summary>
        internal void SetClientSize(double width, double height)
        {
            UpdateDpi();
            m_iClientWidth = (int)width;
            m_iClientHeight = (int)height;
        }

        /// <summary>
        /// The helper's DPI awareness is set before Refresh, so the factors read afterwards match
        /// the control's setting.
        /// </summary>
        internal void UpdateDpi()
        {
            DpiHelper.DpiAware = m_bDpiAware;
            DpiHelper.Refresh();
            m_dDpiFactorX = DpiHelper.DpiXFactor;
            m_dDpiFactorY = DpiHelper.DpiYFactor;
            if (m_rd != null)
            {
                m_rd.SetDpiFactors(m_dDpiFactorX, m_dDpiFactorY, m_bDpiAware);
                return;
            }
            // With no device to receive the factors, the refresh is marked pending, and
            // RenderFrameContent retries it on the next frame.
            m_bDpiRefreshPending = true;
        }

        /// <summary>
        /// Switches the client size to the export rectangle. The rendered size is set to match so
        /// that the next frame does not resize the device, and the layout is then rebuilt for the
        /// new size.
        /// </summary>
        private void ApplyExportClientSize()
        {
            m_iClientWidth = (int)m_clientRect.Width;
            m_iClientHeight = (int)m_clientRect.Height;
            m_iRenderedWidth = m_iClientWidth;
            m_iRenderedHeight = m_iClientHeight;
            UpdateLayout();
        }

        /// <summary>
        /// Saves the XY plot area as the client size minus the margins. Example: an 800×600 client
        /// with margins 60, 20, 10 and 40 (left, top, right, bottom) gives (60, 20, 730, 540).
        /// </summary>
        private void ComputeExportPlotArea()
        {
            m_exportPlotArea = new RectangleRD((float)m_viewXY.m_iMarginLeft, (float)m_viewXY.m_iMarginTop, (float)(m_iClientWidth - m_viewXY.m_iMarginLeft -
                                                              m_viewXY.m_iMarginRight), (float)(m_iClientHeight -
                                                                                             m_viewXY.m_iMarginTop -
                                                                                             m_viewXY.m_iMarginBottom));
        }

        /// <summary>
        /// Undoes ApplyExportClientSize. The control's real client size is restored, and a resize
        /// is flagged if it differs from what was last rendered.
        /// </summary>
        private void RestoreExportMargins()
        {
            SetClientSize(ClientSize.Width, ClientSize.Height);
            m_bSizeChanged |= m_iRenderedWidth != m_iClientWidth || m_iRenderedHeight != m_iClientHeight;
            m_iRenderedWidth = m_iClientWidth;
            m_iRenderedHeight = m_iClientHeight;
            // The margins are rebuilt from the saved plot area against the restored size. Example:
            // a width of 800 and a saved Right of 790 give a right margin of 10.
            m_viewXY.m_iMarginLeft = (int)m_exportPlotArea.Left;
            m_viewXY.m_iMarginTop = (int)m_exportPlotArea.Top;
            m_viewXY.m_iMarginRight = m_iClientWidth - (int)m_exportPlotArea.Right;
            m_viewXY.m_iMarginBottom = m_iClientHeight - (int)m_exportPlotArea.Bottom;
            // The GDI map renderer's transform and clip area are cleared so that export-time
            // settings do not carry over into normal frames.
            if (m_gdiMapRenderer != null)
            {
                if (m_gdiMapRenderer.Graphics != null)
                    m_gdiMapRenderer.Graphics.ResetTransform();
                m_gdiMapRenderer.SetClipArea(RectangleRD.Empty);
            }
            UpdateLayout();
        }
        #endregion
    }
}

/*
 * Renders one chart frame, starting from WPF's OnRender or from a direct call. UpdateChartNow
 * takes a non-blocking render lock and does nothing if another pass holds it. It also does nothing
 * if the chart is disposed or an update batch is open; otherwise it hands the work to
 * RenderFrameLocked. That method checks status and frame pacing, can draw through a GDI device
 * context, then opens and closes a device frame and turns each end-of-frame result into a device
 * status or a recreation. Afterwards it drains queued event delegates, raises the after-render and
 * capture events and clears per-frame flags. m_viewXYRenderState changes under m_renderStateLock,
 * and Rendering makes concurrent calls skip.
 */
using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;
namespace ElvaRo.WPF.Charting
{
    using global::System;
    using global::System.Windows;
    using global::System.Windows.Controls;
    using global::System.Windows.Media;
    using global::System.Runtime.InteropServices;
    using global::System.ComponentModel;
    using global::System.Windows.Input;

    public sealed partial class LightningChart : ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, global::System.IDisposable
    {
        // RequestInvalidate's InvalidateVisual lands here: the pending request is taken and a frame rendered.
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            // The pending flag is cleared before UpdateChartNow runs, because that call can itself
            // call InvalidateVisual on its GDI and failed-frame paths.
            m_bInvalidatePending = false;
            UpdateChartNow();
        }

        /// <summary>
        /// Renders a chart frame, or schedules one when the frame interval has not yet elapsed.
        /// </summary>
        internal void UpdateChartNow()
        {
            // m_bUpdatePending is cleared only at the very end of a completed RenderFrameLocked,
            // so a skipped, deferred or failed frame leaves it set.
            m_bUpdatePending = true;
            rbixb = false;
            // A held lock means this call never waits. If the chart is not Running, the lock is
            // released here so the next call can take it, and a Null status also recreates the
            // device.
            if (m_lockRender.IsHeld)
            {
                if (m_status != LightningChart.ChartStatus.Running)
                {
                    m_lockRender.Exit();
                    if (m_status == LightningChart.ChartStatus.Null)
                        RecreateRenderDevice();
                }
                return;
            }

            // TryEnter does not block. If the lock is not taken, or TryEnter throws, the frame is
            // dropped without a message and m_bUpdatePending stays set.
            try
            {
                bool lockTaken = false;
                m_lockRender.TryEnter(ref lockTaken);
                if (!lockTaken)
                    return;
            }
            catch { return; }
            // A disposed or disposing chart only reports a warning carrying the current stack
            // trace. Control still reaches the cleanup below, which releases the lock.
            if (m_bDisposed || m_bDisposing)
            {
                OnChartMessage(MessageSeverity.Warning, MessageType.DisposedObjectAction, this, "RNDistatus", new global::System.Diagnostics.StackTrace().ToString(), false, null);
            }
            else
            {
                // DPI settings are adjusted before any device or layout work; RenderFrameLocked
                // calls the matching after-rendering step.
                ConfigureChartDPIBeforeRenderingIfNeeded();

                // Renders only when the device is usable, no rbjdm handler is
                // running, and no frame is already rendering. A timer-scheduled frame also blocks
                // this unless an immediate render was asked for.
                if (!m_bConstructorRunning && m_iUpdateCount == 0 && (!m_bRenderScheduled || m_bRenderingViaDC) && m_viewXYRenderState != LightningChart.ViewXYRenderState.Rendering)
                {
                    // False means RenderFrameLocked has already released the lock and done its own
                    // cleanup, for a capture request or a failed map frame, so the common cleanup
                    // below is skipped.
                    if (!RenderFrameLocked())
                        return;
                }
            }

            // Common cleanup for skipped frames and for frames where RenderFrameLocked returned
            // true. A frame left in Rendering, such as the early return while map tiles load, is
            // reset to Idle, and the lock is released if still held.
            m_bWaitingForFrame = false;
            if (m_viewXYRenderState == LightningChart.ViewXYRenderState.Rendering)
                m_viewXYRenderState = LightningChart.ViewXYRenderState.Idle;
            if (m_lockRender.IsHeld)
                m_lockRender.Exit();

            // Frames-per-second bookkeeping only runs for the XY view.
            if (m_chartType == ActiveView.ViewXY)
                GetFramesPerSecond_PostRender();
        }

        /// <summary>
        /// Renders a frame while the render lock is held.
        /// Returns false when the caller must return without the final cleanup.
        /// </summary>
        private bool RenderFrameLocked()
        {
            // The stopwatch is restarted at each phase boundary. The first phase covers setup and
            // license handling and ends in m_iTimeToProcessEvents.
            m_swMeasureRenderTime.Restart();
            // Changed render options or a Null status rebuild the device. Setting
            // m_bRenderOptionsChanged then forces the DPI refresh below.
            if (m_bUpdateRenderOptions || m_status == LightningChart.ChartStatus.Null)
            {
                RecreateRenderDevice();
                m_bRenderOptionsChanged = true;
            }

            // After option changes the DPI is reread from the system and m_bResized is set, so the
            // rendering engines are resized later in this frame.
            if (m_bRenderOptionsChanged)
            {
                m_bRenderOptionsChanged = false;
                DpiHelper.UpdateDpiFromSystem();
                RenewDpiStatus();
                m_bResized = true;
            }
            if (m_pixelALignmentNeedsUpdate)
                this.SetDpi();

            // The GDI flag comes from the XY render options and stays false when either options
            // object is missing.
            bool bGDIRenderingEnabled = false;
            if (m_renderOptions != null && m_renderOptions.m_renderOptionsViewXY != null)
                bGDIRenderingEnabled = m_renderOptions.m_renderOptionsViewXY.m_bGDIRendering;

            // On a successful check the warning flag is cleared. On the first failure the current
            // tick is stored so the 4000 ms window below can be measured from it.
            int iIdentifyResult;
            if (StartLicenseCheck(out iIdentifyResult))
            {
                m_hasIdentifyLicenseWarningEmitted = false;
            }
            else
            {
                if (!m_hasIdentifyLicenseWarningEmitted)
                {
                    m_hasIdentifyLicenseWarningEmitted = true;
                    m_iIdentifyLicenseWarningTimestamp = GetTickCount();
                }
            }

            // status is 0 when rbjbz is null, and a status of 0 later keeps the feature switch
            // from drawing any view.
            int status = rbjbz != null ? rbjbz.Status : 0;

            // Inside 4000 ms of the first failed check, the frame runs as if status were 1 and the
            // result 0. After that, a licensing warning is raised on every frame and the result
            // becomes WM_PAINT. Example: failure stored at tick 10000 and now 14500 gives 4500 >
            // 4000, so the warning path runs.
            if (m_hasIdentifyLicenseWarningEmitted)
            {
                if (4000 < MSOperation(GetTickCount(), m_iIdentifyLicenseWarningTimestamp))
                {
                    lock (rbiyn)
                    {
                        iIdentifyResult = WM_PAINT;
                        OnChartMessage(MessageSeverity.Warning, MessageType.LicensingError, "LC1lic", String.Format("LC1lic2 {0}", rbiym), "", false, null);
                    }
                }
                else
                {
                    status = 1;
                    iIdentifyResult = 0;
                }
            }
            // A zero result with a nonzero rbiym while rbiyo is false is reported as a recoverable
            // licensing error and also replaced with WM_PAINT.
            if (!rbiyo && iIdentifyResult == 0 && rbiym != 0)
            {
                lock (rbiyn)
                {
                    iIdentifyResult = WM_PAINT;
                    OnChartMessage(MessageSeverity.RecoverableError, MessageType.LicensingError, "LC1lic", String.Format("LC1lic3 {0}", rbiym), "", false, null);
                }
            }
            // With rbiyo set, the 4000 ms window is measured from rbiyq instead, and inside that
            // window a FeatureNumberTraderPro result is turned into 0.
            if (rbiyo)
            {
                if (MSOperation(GetTickCount(), rbiyq) > 4000)
                {
                    lock (rbiyn)
                    {
                        iIdentifyResult = WM_PAINT;
                        OnChartMessage(MessageSeverity.Warning, MessageType.LicensingError, "LC1lic", String.Format("LC1lic2 {0}", rbiym), "", false, null);
                    }
                }
                if (iIdentifyResult == FeatureNumberTraderPro && MSOperation(GetTickCount(), rbiyq) < 4000)
                {
                    iIdentifyResult = 0;
                }
            }

            // Closes the first timing phase and starts the draw-data phase.
            m_swMeasureRenderTime.Stop();
            m_iTimeToProcessEvents = m_swMeasureRenderTime.ElapsedTicks;
            m_swMeasureRenderTime.Restart();

            // GDI rendering forces the Form destination; otherwise the destination held in rbiwq
            // is used, which may be Print or a file target.
            global::ElvaRo.Common.InternalEnums.Destination eActualRenderMode = rbiwq;
            if (bGDIRenderingEnabled)
                eActualRenderMode = global::ElvaRo.Common.InternalEnums.Destination.Form;

            // The clear colour is black unless a background fill exists, and it is stored as ARGB
            // for the GDI engine.
            m_iColorRenderDeviceClear = ElvaRo.RenderingDefinitions.ColorRD.Black.ToArgb();
            if (m_fillBackground != null)
                m_iColorRenderDeviceClear = m_fillBackground.m_color.ToArgb();

            m_bDrawingContextUsedInRendering = false;

            // The GDI branch runs when GDI rendering is configured or m_bTriggerGDIRender asks for
            // a one-off GDI frame. It also needs a positive rbjbz status, a result of at most 2
            // and a view in rbiwd.
            if (bGDIRenderingEnabled || m_bTriggerGDIRender)
            {
                if (rbjbz.Status > 0 && iIdentifyResult <= 2 && rbiwd != null)
                {
                    // A view with no parent chart is attached to this chart first.
                    if (rbiwd.m_Chart == null)
                        rbiwd.SetNewParent(this);

                    if (m_bResized)
                        ResizeRenderingEngines(rbixe, rbixf);

                    FreeDrawData(true);

                    if (m_chartType == ActiveView.ViewXY && m_viewXY != null)
                    {
                        // An XY view without at least one X axis and one Y axis is not drawn. The
                        // trigger is cleared, the state set to Idle and the export callback still
                        // fired, then true is returned.
                        if (m_viewXY.m_listXAxes == null || m_viewXY.m_listXAxes.Count < 1 || m_viewXY.m_listYAxes == null || m_viewXY.m_listYAxes.Count < 1)
                        {
                            m_bTriggerGDIRender = false;
                            lock (m_renderStateLock)
                            {
                                m_viewXYRenderState = LightningChart.ViewXYRenderState.Idle;
                            }
                            rbixa = 0;
                            if (m_RenderOnceAndSaveImage && m_RenderEngineImageExported != null)
                                m_RenderEngineImageExported();
                            return true;
                        }

                        // For printing, the paint area and layout are recomputed before drawing.
                        if (eActualRenderMode == global::ElvaRo.Common.InternalEnums.Destination.Print)
                        {
                            UpdatePaintArea();
                            UpdateRenderingLayout();
                        }

                        // The device-context renderer is reused while its destination and EMF file
                        // name match; a change in either builds a new one.
                        if (m_viewXYGDIRenderer == null || m_viewXYGDIRenderer.m_destination != eActualRenderMode || m_viewXYGDIRenderer.m_filename != m_FileNameToRenderEMFToOrNull)
                            m_viewXYGDIRenderer = new global::ElvaRo.RenderingEngines.Gdi.DeviceContext(this, eActualRenderMode, m_FileNameToRenderEMFToOrNull);

                        try
                        {
                            RenderViewXY(m_viewXYGDIRenderer);
                        }
                        catch (Exception ex)
                        {
                            // Only a ChartException of type CancelSVGRendering is handled here,
                            // and any other exception is rethrown after the finally block. A
                            // cancel raises a property change, deletes the partly written file,
                            // sets Idle and returns true, with the finally block still running.
                            ChartException chartException = ex as ChartException;
                            if (chartException == null || chartException.ExceptionInfo.ChartMessageInfo.MessageType != MessageType.CancelSVGRendering)
                                throw;

                            ((IChartNodeInt)this).OnPropertyChanged(this, this, 0u, "");
                            ChartTools.DeleteFile(m_FileNameToRenderEMFToOrNull);
                            lock (m_renderStateLock)
                            {
                                m_viewXYRenderState = LightningChart.ViewXYRenderState.Idle;
                            }
                            rbixa = 0;
                            return true;
                        }
                        finally
                        {
                            // Runs on success, cancel and rethrow alike. It restores print
                            // margins, clears the one-off trigger, fires the export callback and
                            // marks the GDI frame ready. InvalidateVisual then schedules another
                            // OnRender.
                            if (eActualRenderMode == global::ElvaRo.Common.InternalEnums.Destination.Print)
                                UpdateMarginsLayout();
                            m_bTriggerGDIRender = false;
                            if (m_RenderOnceAndSaveImage && m_RenderEngineImageExported != null)
                                m_RenderEngineImageExported();
                            m_viewXY.m_bGDIFrameReady = true;
                            InvalidateVisual();
                        }
                        // rbixa is 1 only after a completed GDI XY frame; this path returns before
                        // the effect-timer check further down.
                        rbixa = 1;
                        return true;
                    }

                    // Round views prepare a separate GDI engine but do not return. They fall
                    // through to the device path with m_bDrawingContextUsedInRendering set.
                    if (rbiwd is ElvaRo.WPF.Charting.Views.ViewRound.ViewRoundBase)
                    {
                        if (eActualRenderMode == global::ElvaRo.Common.InternalEnums.Destination.Print)
                        {
                            UpdatePaintArea();
                            UpdateRenderingLayout();
                        }

                        // The engine is created once with the chart's engine settings, and later
                        // frames only update its file name and destination. Inside this branch
                        // rbiwd is always a ViewRoundBase, so AllowClipOptimization is set false.
                        if (m_reGDI == null)
                        {
                            m_reGDI = new ElvaRo.RenderingEngines.Gdi.RenderingEngineGDI(this, eActualRenderMode, m_FileNameToRenderEMFToOrNull);
                            ElvaRo.RenderingDefinitions.EngineInitSettings gc = GenEngineInitSettings();
                            m_reGDI.Initialize(this, gc);
                            m_reGDI.AllowClipOptimization = !(rbiwd is ElvaRo.WPF.Charting.Views.ViewRound.ViewRoundBase);
                        }
                        else
                        {
                            m_reGDI.fileName = m_FileNameToRenderEMFToOrNull;
                            m_reGDI.destination = eActualRenderMode;
                        }

                        m_reGDI.ClearingColor = m_iColorRenderDeviceClear;
                        // Vector print output is offset by the top-left corner of
                        // m_rectForVectorPrint.
                        m_reGDI.PrintOffset = new ElvaRo.RenderingDefinitions.PointFloat(m_rectForVectorPrint.X, m_rectForVectorPrint.Y);

                        // A requested GDI frame reinitialises the engine. If the engine is then
                        // unusable, a RenderDeviceCreateFailed ChartException leaves this method,
                        // since no try block surrounds it.
                        if (m_bTriggerGDIRender)
                            m_reGDI.ReInit();

                        if (!m_reGDI.Usable)
                            throw new ChartException(this, MessageType.RenderDeviceCreateFailed, "RD1", true);

                        m_bDrawingContextUsedInRendering = true;
                    }
                    FreeDrawData(true);
                }
            }

            // DPI post-processing runs here before pacing, and again near the end of a completed
            // frame.
            ConfigureChartDPIAfterRenderingIfNeeded();
            int iStartTick = GetTickCount();
            bool bRestrictedFrameRate = false;

            // Status, pacing and the claim on Rendering are decided under m_renderStateLock, so
            // only one pass at a time can move the state to Rendering.
            lock (m_renderStateLock)
            {
                // An occluded window leaves DeviceResetPending. Each frame then sleeps 10 ms and
                // polls the device: a nonzero state code skips the frame, and zero returns the
                // chart to Running.
                if (m_status == LightningChart.ChartStatus.DeviceResetPending)
                {
                    ChartTools.Sleep(10);
                    if (m_rd != null)
                    {
                        if (m_rd.GetDeviceState().Code != 0)
                            return true;
                        m_status = LightningChart.ChartStatus.Running;
                    }
                }
                // While recreation is pending, a 500 ms timer running OnDeviceRecreateTimerTick is
                // created once and restarted if stopped, and no frame is drawn.
                if (m_status == LightningChart.ChartStatus.RecreatePending)
                {
                    if (m_deviceRecreateTimer == null)
                        CreateTimer(ref m_deviceRecreateTimer, new NoArgumentEventHandler(OnDeviceRecreateTimerTick), 500, true);
                    if (!ChartTools.IsTimerEnabled(m_deviceRecreateTimer))
                        m_deviceRecreateTimer.Start();
                    rbixa = 0;
                    UpdateEngineErrorNotice();
                    return true;
                }

                // The frame interval comes from TimerMillisecondsBetweenFrame, and 0 or less turns
                // pacing off. A status of 1 with result 2 and no deployment exemption swaps in the
                // restricted wait mode and interval.
                int iFrameInterval = 0;
                ElvaRo.Common.InternalEnums.FRLimitTypesInt waitMode = m_frameWaitMode;
                if (m_renderOptions != null)
                    iFrameInterval = m_renderOptions.TimerMillisecondsBetweenFrame;
                if (status == 1 && iIdentifyResult == 2 && !rbjbz.NoDebugOrDesignerRestrictionWhenDeploymentKeyAndNoDeveloperLicense)
                {
                    waitMode = m_restrictedFrameWaitMode;
                    iFrameInterval = m_iRestrictedFrameInterval;
                    bRestrictedFrameRate = true;
                }

                // m_iLastError adds up how late each intended tick was reached, clamped to ±500
                // ms, and is subtracted from the wait. Example: last render at 1000, interval 16,
                // previous target 1000 reached at 1005. That gives an error of 5, a target of 1016
                // and a wait of 1016 − 1005 − 5 = 6 ms.
                m_iLastError += m_iIndendedNextTick == 0 ? 0 : MSOperation(iStartTick, m_iIndendedNextTick);
                m_iLastError = Math.Min(m_iLastError, 500);
                m_iLastError = Math.Max(m_iLastError, -500);
                m_iIndendedNextTick = m_iLastRenderTick + iFrameInterval;
                int iWait = MSOperation(m_iIndendedNextTick, iStartTick) - m_iLastError;
                m_iLastFrameTime = 0;

                // Nothing waits when pacing is off or the target has passed. Rendering via DC
                // never waits, and neither does a wait longer than one interval.
                bool bNoWait = iFrameInterval <= 0 || iWait <= 0;
                if (!bNoWait && !m_bRenderingViaDC && iWait <= iFrameInterval)
                {
                    if (waitMode == ElvaRo.Common.InternalEnums.FRLimitTypesInt.AsyncTimer)
                    {
                        // Timer mode returns and leaves the frame to DelayedDraw.
                        // m_bRenderScheduled keeps UpdateChartNow from rendering before then
                        // unless m_bRenderingViaDC is set.
                        m_bRenderScheduled = true;
                        CreateTimer(ref rbiwa, new NoArgumentEventHandler(DelayedDraw), iWait, false);
                        rbiwa.Start();
                        UpdateEngineErrorNotice();
                        return true;
                    }
                    // Sync mode blocks this thread for iWait ms while still holding
                    // m_renderStateLock, then renders at once; any other wait mode renders without
                    // delay.
                    if (waitMode == ElvaRo.Common.InternalEnums.FRLimitTypesInt.Sync)
                        ChartTools.Sleep(iWait);
                }

                // && binds tighter than ||, so the last term reads (m_rd != null &&
                // m_rd.IsDisposing) || 0 < m_iUpdateCount.
                if (m_viewXYRenderState == LightningChart.ViewXYRenderState.Stopped
                    || m_viewXYRenderState == LightningChart.ViewXYRenderState.Rendering
                    || m_viewXYRenderState == LightningChart.ViewXYRenderState.Suspended
                    || m_status == LightningChart.ChartStatus.Disposed
                    || m_status == LightningChart.ChartStatus.DeviceLost
                    || m_renderOptions == null
                    || m_renderOptions.m_deviceType == RendererDeviceType.None
                    || (m_rd != null && m_rd.IsDisposing || 0 < m_iUpdateCount))
                {
                    // Any of these states, missing render options, device type None, a disposing
                    // device or an open update batch skips the frame and refreshes the engine
                    // error notice.
                    rbixa = 0;
                    UpdateEngineErrorNotice();
                    return true;
                }

                // From here the frame holds Rendering, and concurrent callers skip until a path
                // sets Idle again.
                ResolveEngineStartUpConflict();
                m_viewXYRenderState = LightningChart.ViewXYRenderState.Rendering;
            }

            // bSceneClosed records whether a device frame is open, so the catch below can close
            // it. ok turns false only for unfinished map work during DC rendering.
            bool bSceneClosed = true;
            bool ok = true;
            try
            {
                // A missing or invalid device is recreated and this frame is skipped.
                if (m_rd == null || !m_rd.IsValidDevice())
                {
                    RecreateRenderDevice();

                    lock (m_renderStateLock)
                    {
                        m_viewXYRenderState = LightningChart.ViewXYRenderState.Idle;
                        rbixa = 0;
                    }
                    if (m_RenderOnceAndSaveImage && m_RenderEngineImageExported != null)
                        m_RenderEngineImageExported();
                    return true;
                }

                // A valid device stops the recreate timer started on the RecreatePending path.
                if (ChartTools.IsTimerEnabled(m_deviceRecreateTimer))
                    m_deviceRecreateTimer.Stop();

                // Without a presentation target, or with a device not ready for drawing, the frame
                // is skipped as Idle.
                if (m_presentationTarget == null || !m_rd.IsReadyForDrawing())
                {
                    lock (m_renderStateLock)
                    {
                        m_viewXYRenderState = LightningChart.ViewXYRenderState.Idle;
                    }
                    rbixa = 0;
                    return true;
                }

                // If a pending resize fails, the frame is skipped and m_bResized stays set, so the
                // next frame retries the resize.
                if (m_bResized && !ResizeRenderingEngines(rbixe, rbixf))
                {
                    lock (m_renderStateLock)
                    {
                        m_viewXYRenderState = LightningChart.ViewXYRenderState.Idle;
                    }
                    return true;
                }

                // rbixd and rbixc are the drawing width and height, as the background rectangle
                // shows. A value of 1 or less is recomputed from the control's actual size, and if
                // it is still too small nothing is drawn.
                if (rbixd <= 1 || rbixc <= 1)
                    DpiMake((int)ActualWidth, (int)ActualHeight);

                if (rbixd <= 1 || rbixc <= 1)
                {
                    rbixa = 0;

                    lock (m_renderStateLock)
                    {
                        m_viewXYRenderState = LightningChart.ViewXYRenderState.Idle;
                    }
                    return true;
                }

                // This frame's size is kept in rbixe and rbixf, the values that
                // ResizeRenderingEngines receives.
                rbixe = rbixd;
                rbixf = rbixc;

                // Map work runs only in the XY view with feature byte 9 set and the map type Off.
                // During DC rendering, tiles still loading return early, and unfinished tile work
                // marks the capture as failed.
                if (m_chartType == ActiveView.ViewXY && m_viewXY != null && m_viewXY.m_map != null && _featureNumbers != null && _featureNumbers[9] > 0 && m_viewXY.m_map.m_mapType == global::ElvaRo.WPF.Charting.Maps.Map.MapType.Off)
                {
                    CheckMapDDFreeingStatus();
                    RefreshMap();

                    m_viewXY.m_map.rbose |= UpdateZoomPanAspectRatio();

                    bool mapWorkDone = m_viewXY.m_map.CreateTiles(rbixd, rbixc);

                    if (m_viewXY.m_map.TileLoadingInProgress && m_bRenderingViaDC)
                        return true;

                    if (!mapWorkDone && m_bRenderingViaDC)
                        ok = false;
                }

                // The start tick becomes the last render tick, which sets the next frame's pacing
                // target.
                m_iLastRenderTick = iStartTick;

                // The full-area rectangle is built once and reused.
                if (m_ddFillWholeArea == null)
                    m_rd.MakeRectangle(new ElvaRo.RenderingDefinitions.RectangleRD(0f, 0f, rbixd, rbixc), 0d, ElvaRo.RenderingDefinitions.ColorRD.White, ElvaRo.RenderingDefinitions.ColorRD.White, ref m_ddFillWholeArea);

                DrawBackgroundRectangle(rbixd, rbixc);

                // While the before-rendering handler runs, m_iUpdateCount is raised so a nested
                // UpdateChartNow does not render. Handler exceptions are swallowed, and the count
                // is lowered either way.
                if (rbjdm != null)
                {
                    BeforeRenderingEventArgs ev = new BeforeRenderingEventArgs();
                    ev.Chart = this;
                    m_iUpdateCount++;
                    try
                    {
                        ev.Height = (int)ActualHeight;
                        ev.Width = (int)ActualWidth;
                        rbjdm(this, ev);
                    }
                    catch { }
                    m_iUpdateCount--;
                }

                // The floating-point unit is set to 53-bit mantissa precision when the device does
                // not preserve it.
                if (!m_rd.IsFpuPrecisionPreserved())
                    ElvaRo.RenderingEngine9.FPUControl.SetFPUPrecision(ElvaRo.RenderingEngine9.FPUControl.FPUPrecision.Mantissa53);

                // BeginRenderWPF is called only on a ready device; otherwise the frame is skipped
                // before any drawing.
                if (m_rd.IsReadyForDrawing())
                {
                    m_rd.BeginRenderWPF(rbixd, rbixc);
                }
                else
                {
                    lock (m_renderStateLock)
                    {
                        m_viewXYRenderState = LightningChart.ViewXYRenderState.Idle;
                    }
                    return true;
                }

                // The frame is set up with stencil and lighting off, then opened and cleared to
                // the background fill colour, or to white without one.
                m_bState = false;
                m_rd.DisableStencil();
                m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.Lighting, false);
                m_bFrameInProgress = true;
                m_rd.StartDrawingFrame(true);
                bSceneClosed = false;
                if (m_fillBackground != null)
                    m_rd.Clear(m_fillBackground.m_color, 1f, 0);
                else
                    m_rd.Clear(ElvaRo.RenderingDefinitions.ColorRD.White, 1f, 0);
                rbixa = 0;

                // a1 collects restriction text and f1 marks that the view branch ran, and both go
                // to DrawError. Views are drawn only for a positive status, present feature bytes
                // and rbjbz, and a result of 0, 2 or 3.
                String a1 = null;
                bool f1 = false;
                if (status > 0 && _featureNumbers != null && rbjbz != null)
                {
                    switch (iIdentifyResult)
                    {
                        case 0:
                        case 2:
                        case 3:
                            // Result 0, restricted pacing or the deployment exemption lets the
                            // enabled views bind their renderers. a1 names the source of the
                            // restriction, and f1 is passed on to DrawError.
                            if (iIdentifyResult == 0 || bRestrictedFrameRate || rbjbz.NoDebugOrDesignerRestrictionWhenDeploymentKeyAndNoDeveloperLicense)
                            {
                                f1 = true;
                                byte[] b1 = _featureNumbers;
                                // b21 and b31 show whether 3D series, interactive objects or
                                // volume models exist. A restriction text is set only when such
                                // content is present.
                                bool b21 = m_view3D.GetAll3DSeries().Count > 0 || m_view3D.GetUserInteractiveObject().Count > 0;
                                bool b31 = m_view3D.m_listVolumeModels.Count > 0;
                                // 3D renders when byte 10 or byte 17 is set, and when only one is
                                // set, content needing the other is named in a1. With neither set,
                                // nothing is drawn and a1 names the content present.
                                if (m_chartType == ActiveView.View3D)
                                {
                                    if (b1[10] > 0 || b1[17] > 0)
                                    {
                                        rbiwc = m_view3D;
                                        RenderView3D();
                                        m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.ShadeMode, global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToEngineShadeMode(ShadeMode.Gouraud));
                                        if (b1[10] < 1)
                                        {
                                            if (b21)
                                                a1 = "Source of restriction: surface series.";
                                        }
                                        else if (b1[17] < 1)
                                        {
                                            if (b31)
                                                a1 = "Source of restriction: surface volume model.";
                                        }
                                    }
                                    else
                                    {
                                        if (b21 && b31)
                                            a1 = "Source of restriction: 3D surface items.";
                                        else if (b21 || b31)
                                        {
                                            if (b21)
                                                a1 = "Source of restriction: 3D surface series.";
                                            else if (b31)
                                                a1 = "Source of restriction: surface volume model.";
                                        }
                                    }
                                }
                                else if (m_chartType == ActiveView.ViewXY)
                                {
                                    // b20 flags 2D series, and b30 flags an active map or tile
                                    // layers. A map marked with a faulty size is zoomed to fit
                                    // before drawing.
                                    bool b20 = m_viewXY.GetAll2DSeries().Count > 0;
                                    bool b30 = m_viewXY.m_map.m_mapType != global::ElvaRo.WPF.Charting.Maps.Map.MapType.Off || m_viewXY.m_map.m_listTileLayers.Count > 0;

                                    if (m_viewXY.m_map.m_bChartHasFaultySize)
                                        m_viewXY.ZoomToFit();

                                    // XY draws when byte 8 or byte 9 is set. The += appends to a1,
                                    // which is still null here, and concatenating null with a
                                    // string gives just that string.
                                    if (b1[8] > 0 || b1[9] > 0)
                                    {
                                        DrawXYChart();
                                        // After drawing, the free-draw-data target is reset to
                                        // None.
                                        m_viewXY.m_enumFreeDrawDataTypeTarget = ElvaRo.Common.InternalEnums.FreeDrawDataTypeTarget.None;
                                        if (b1[8] < 1)
                                        {
                                            if (b20)
                                                a1 += "Source of restriction: transformable chart items.";
                                        }
                                        else if (b1[9] < 1)
                                        {
                                            if (b30)
                                                a1 += "Source of restriction: background map.";
                                        }
                                    }
                                    else
                                    {
                                        if (b20 && b30)
                                            a1 = "Source of restriction: flat chart items.";
                                        else if (b20 || b30)
                                        {
                                            if (b20)
                                                a1 = "Source of restriction: transformable chart items.";
                                            else if (b30)
                                                a1 = "Source of restriction: background map.";
                                        }
                                    }
                                }
                                else if (m_chartType == ActiveView.ViewPolar)
                                {
                                    // Polar, Smith and Pie 3D each draw only when their feature
                                    // byte is set; otherwise a1 names the view.
                                    if (b1[13] > 0)
                                    {
                                        RenderViewPolar();
                                    }
                                    else
                                        a1 = "Source of restriction: polar charts.";
                                }
                                else if (m_chartType == ActiveView.ViewSmith)
                                {
                                    if (b1[FeatureNumberViewSmith] > 0)
                                    {
                                        RenderViewSmith();
                                    }
                                    else
                                        a1 = "Source of restriction: Smith charts.";
                                }
                                else if (m_chartType == ActiveView.ViewPie3D)
                                {
                                    if (b1[FeatureNumberViewPie3D] > 0)
                                    {
                                        rbiwc = m_viewPie3D;
                                        RenderPie3D();
                                    }
                                    else
                                        a1 = "Source of restriction: Pie 3D.";
                                }
                                // Antialiasing is turned off after the views render.
                                m_rd.EnableAntiAlias(false);
                            }
                            break;
                    }
                }

                // The zoom-rectangle flag is saved here and restored after both passes.
                bool bakZoomRectEnabled;
                bakZoomRectEnabled = m_rd.ZoomRectEnabled;
                // With rbixb set in 3D, the first pass draws nothing and the SSAA pass
                // below produces the frame.
                if (!(rbixb && m_chartType == ActiveView.View3D))
                {
                    m_rd.InitializeXYDraw();

                    DrawError(f1, status, iIdentifyResult, a1, bRestrictedFrameRate);
                }

                // The effect controller timer runs only while rbixa is nonzero after drawing.
                if (rbixa == 0)
                {
                    m_effectControllerTimer.Stop();
                }
                else
                {
                    m_effectControllerTimer.Start();
                }
                // The scene counts as closed before EndDrawingFrame, so if that call throws, the
                // catch does not close the frame a second time.
                bSceneClosed = true;
                // The draw-data phase ends here, and the present phase is measured around
                // EndDrawingFrame.
                m_swMeasureRenderTime.Stop();
                m_iComputeDrawDataTime = m_swMeasureRenderTime.ElapsedTicks;
                m_swMeasureRenderTime.Restart();

                // The first argument is true when rbixb or m_bTweakPresentsDisabled is set; the
                // second pass below passes only m_bTweakPresentsDisabled.
                ElvaRo.RenderingDefinitions.EnumEndDrawingFrameResult ereo = m_rd.EndDrawingFrame(rbixb || m_bTweakPresentsDisabled, false);
                m_swMeasureRenderTime.Stop();
                m_iMeasurePresentTime = m_swMeasureRenderTime.ElapsedTicks;
                m_swMeasureRenderTime.Restart();
                m_lMeasureSecondPresentTime = 0L;

                // Runs only if the first pass ended OK. It blends over the area inset by rbjex,
                // rbjey, rbjez and rbjfa; e.g. width 800 with rbjex 50 and rbjez 30 gives a
                // 720-wide rectangle at x 50. Antialiasing is on when m_uiAntiAliasLevel exceeds
                // 1.
                if (rbixb && m_chartType == ActiveView.View3D && ereo == ElvaRo.RenderingDefinitions.EnumEndDrawingFrameResult.OK)
                {
                    m_rd.StartDrawingFrame(true);
                    m_rd.EnableAntiAlias(1u < m_renderOptions.m_uiAntiAliasLevel);
                    m_rd.RenderWithBlendOIT(new ElvaRo.RenderingDefinitions.RectangleRD((float)rbjex, (float)rbjey, (float)(rbixd - rbjex - rbjez), (float)(rbixc - rbjey - rbjfa)));
                    m_rd.EnableAntiAlias(false);

                    RenderFinalObjectsForView3D();
                    DrawError(f1, status, iIdentifyResult, a1, bRestrictedFrameRate);
                    ereo = m_rd.EndDrawingFrame(m_bTweakPresentsDisabled, false);
                    m_swMeasureRenderTime.Stop();
                    m_lMeasureSecondPresentTime = m_swMeasureRenderTime.ElapsedTicks;
                    // Start rather than Restart resumes the stopwatch, so the memory time taken
                    // after EndRenderWPF also includes this second pass.
                    m_swMeasureRenderTime.Start();
                    rbixb = false;
                }

                m_rd.ZoomRectEnabled = bakZoomRectEnabled;

                // DeviceLost and NoDevice set DeviceLost and DeviceReset before recreating;
                // DeviceNotReset and InvalidWindowHandle only recreate. WindowOccluded waits in
                // DeviceResetPending, which the next frame polls.
                if (ereo == ElvaRo.RenderingDefinitions.EnumEndDrawingFrameResult.DeviceLost)
                {
                    m_status = LightningChart.ChartStatus.DeviceLost;
                    RecreateRenderDevice();
                }
                else if (ereo == ElvaRo.RenderingDefinitions.EnumEndDrawingFrameResult.DeviceNotReset)
                {
                    RecreateRenderDevice();
                }
                else if (ereo == ElvaRo.RenderingDefinitions.EnumEndDrawingFrameResult.InvalidWindowHandle)
                {
                    RecreateRenderDevice();
                }
                else if (ereo == ElvaRo.RenderingDefinitions.EnumEndDrawingFrameResult.NoDevice)
                {
                    m_status = LightningChart.ChartStatus.DeviceReset;
                    RecreateRenderDevice();
                }
                else if (ereo == ElvaRo.RenderingDefinitions.EnumEndDrawingFrameResult.WindowOccluded)
                {
                    m_status = LightningChart.ChartStatus.DeviceResetPending;
                }
                else if (ereo == ElvaRo.RenderingDefinitions.EnumEndDrawingFrameResult.PresentModeChanged)
                {
                    // RecreatePending is set again after ApplySize, so RecreateRenderDevice runs
                    // with that status whatever ApplySize left behind.
                    m_status = LightningChart.ChartStatus.RecreatePending;
                    ApplySize(ActualWidth, ActualHeight, true);
                    m_status = LightningChart.ChartStatus.RecreatePending;
                    RecreateRenderDevice();
                }
                else if (ereo == ElvaRo.RenderingDefinitions.EnumEndDrawingFrameResult.OtherError)
                {
                    // OtherError chooses DeviceReset when there is no device and DeviceLost
                    // otherwise.
                    if (m_rd == null)
                        m_status = LightningChart.ChartStatus.DeviceReset;
                    else
                        m_status = LightningChart.ChartStatus.DeviceLost;
                    RecreateRenderDevice();
                }
                else if (ereo != ElvaRo.RenderingDefinitions.EnumEndDrawingFrameResult.OK)
                {
                    // Any other non-OK result is thrown, and the catch below reports it as
                    // Unknown.
                    throw new Exception("ERESULT");
                }
            }
            catch (Exception ex)
            {
                // A frame left open by the exception is ended with both flags true before the
                // error is classified.
                if (m_rd != null && !bSceneClosed)
                    m_rd.EndDrawingFrame(true, true);
                // A null reference on an invalid device is treated as device loss and the device
                // recreated; on a valid device it is only reported.
                if (ex is NullReferenceException)
                {
                    if (m_rd != null && !m_rd.IsValidDevice())
                        RecreateRenderDevice();
                    else
                        OnChartMessage(MessageSeverity.RecoverableError, MessageType.NullReference, ex.Source, ex.Message, ex.StackTrace, false, ex);
                }
                else if (ex is SharpDX.SharpDXException)
                {
                    // Shader compilation errors and out-of-memory results get their own message
                    // types, and every SharpDX error then recreates the device.
                    SharpDX.SharpDXException ex2 = (ex as SharpDX.SharpDXException);
                    SharpDX.CompilationException ex3 = (ex as SharpDX.CompilationException);
                    if (ex3 != null)
                        OnChartMessage(MessageSeverity.RecoverableError, MessageType.ShaderLoadingFailed, ex3.Source, ex3.Message, ex.StackTrace, false, ex);
                    else if (ex2 != null && ex2.ResultCode == SharpDX.Result.OutOfMemory)
                        OnChartMessage(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, ex2.Source, ex2.Message, ex.StackTrace, false, ex2);
                    else
                        OnChartMessage(MessageSeverity.RecoverableError, MessageType.EngineReinitialization, ex.Source, "I co, ty nam zrobisz: " + ex.Message, ex.StackTrace, false, ex);
                    RecreateRenderDevice();
                }
                else if (ex is ElvaRo.RenderingEngine.RenderEngineException)
                {
                    // Engine exceptions are reported as reinitialisation and recreate the device.
                    // Other exceptions are only reported, and the frame goes on to its cleanup.
                    OnChartMessage(MessageSeverity.RecoverableError, MessageType.EngineReinitialization, ex.Source, "I co, ty nam zrobisz: " + ex.Message, ex.StackTrace, false, ex);
                    RecreateRenderDevice();
                }
                else
                {
                    OnChartMessage(MessageSeverity.RecoverableError, MessageType.Unknown, ex.Source, ex.Message, ex.StackTrace, false, ex);
                }
            }

            // EndRenderWPF runs whenever a device exists, and its timing is stored as
            // m_iMeasureMemoryTime.
            if (m_rd != null)
            {
                try
                {
                    m_rd.EndRenderWPF();
                    m_swMeasureRenderTime.Stop();
                    m_iMeasureMemoryTime = m_swMeasureRenderTime.ElapsedTicks;
                }
                catch (Exception ex1)
                {
                    // A failure right after a D3DImageInitFailed message only resets the last
                    // message type. Otherwise the device is recreated: always for SharpDX errors,
                    // and for other errors unless a recreate is already pending.
                    bool use1 = (m_lastMessageType == MessageType.D3DImageInitFailed);
                    OnChartMessage(MessageSeverity.RecoverableError, MessageType.Unknown, ex1.Source, ex1.Message, ex1.StackTrace, false, ex1);
                    if (use1)
                        m_lastMessageType = MessageType.Unknown;
                    else if (ex1 is SharpDX.SharpDXException)
                        RecreateRenderDevice();
                    else if (m_status != LightningChart.ChartStatus.RecreatePending)
                        RecreateRenderDevice();
                }
            }

            if (rbixr != null)
            {
                // rbixr holds queued delegate entries. Count is read without the lock, but each
                // Dequeue takes it. On the dispatcher thread each delegate is invoked at once;
                // from any other thread it is posted with BeginInvoke.
                bool useCond = rbixr.Count != 0;
                if (useCond)
                {
                    bool bAccessFlag = Dispatcher.CheckAccess();

                    while (rbixr.Count != 0)
                    {
                        ElvaRo.RenderingDefinitions.DelegateListEntry p01;
                        lock (rbixr)
                            p01 = rbixr.Dequeue();

                        if (p01.m_deleg != null)
                        {
                            if (bAccessFlag)
                            {
                                p01.m_deleg.DynamicInvoke(p01.m_aParams);
                            }
                            else
                            {
                                Dispatcher.BeginInvoke(p01.m_deleg, p01.m_aParams);
                            }

                            // For line-series cursor entries, the cursor is set to NewValue here
                            // when its value differs, even if the handler itself was only posted.
                            if (p01.m_aParams[0] is ElvaRo.WPF.Charting.Views.ViewXY.LineSeriesCursor)
                            {
                                ElvaRo.WPF.Charting.Views.ViewXY.PositionChangedEventArgs pc = p01.m_aParams[1] as ElvaRo.WPF.Charting.Views.ViewXY.PositionChangedEventArgs;
                                if (pc.Cursor.m_dXValue != pc.NewValue)
                                    pc.Cursor.UpdateValue(pc.NewValue);
                            }
                        }
                        else
                        {
                            // An entry without a delegate is reported as an event-system warning
                            // and dropped.
                            OnChartMessage(MessageSeverity.Warning, MessageType.EventSystemError, this, "LCEVD1", "", false, null);
                        }
                    }

                    // Off the dispatcher thread, a barrier is posted behind the queued handlers
                    // and awaited for up to 10000 ms. On timeout the event is disposed on the
                    // dispatcher, the frame state and lock are released, and an exception is
                    // thrown.
                    if (bAccessFlag == false)
                    {
                        LightningChart.DispatcherBarrier barrier = new LightningChart.DispatcherBarrier();
                        barrier.m_mre = new global::System.Threading.ManualResetEvent(false);
                        Dispatcher.BeginInvoke(new Action(barrier.Signal), new object[0]);
                        if (!barrier.m_mre.WaitOne(10000))
                        {
                            Dispatcher.BeginInvoke(new Action(barrier.m_mre.Dispose));
                            m_bWaitingForFrame = false;
                            lock (m_renderStateLock)
                            {
                                if (m_viewXYRenderState == LightningChart.ViewXYRenderState.Rendering)
                                    m_viewXYRenderState = LightningChart.ViewXYRenderState.Idle;
                            }
                            if (m_lockRender.IsHeld)
                                m_lockRender.Exit();
                            throw new Exception("Deadlock?");
                        }
                        barrier.m_mre.Dispose();
                    }
                }
            }

            // A pending countdown error starts a 1000 ms timer once and clears the request.
            if (m_bTimeredErrorPending)
            {
                m_bTimeredErrorPending = false;
                CreateTimer(ref m_chartCountDownTimeRedErrorTimer, new NoArgumentEventHandler(OnCountDownTimeRedErrorTimerTimerTick), 1000, false);
                m_chartCountDownTimeRedErrorTimer.Start();
            }

            // Every path that reaches this point leaves the Rendering state here.
            lock (m_renderStateLock)
            {
                if (m_viewXYRenderState == LightningChart.ViewXYRenderState.Rendering)
                {
                    m_viewXYRenderState = LightningChart.ViewXYRenderState.Idle;
                }
            }

            // When an output stream is attached, each finished frame is written to it.
            if (m_streamOutput != null)
            {
                WriteFrameToOutputStream();
            }
            if (m_lockRender.IsHeld)
                m_lockRender.Exit();
            // The after-rendering event is raised only after the render lock has been released.
            RaiseChartEvent(rbjdl, new object[] { this, new AfterRenderingEventArgs { Chart = this } });
            m_bTriggerGDIRender = false;

            if (m_RenderOnceAndSaveImage && m_RenderEngineImageExported != null)
                m_RenderEngineImageExported();

            // A capture request finishes the frame here, clearing the lock and waiting flag at
            // once. The image is saved, or its EMF bounds corrected, and success means the file
            // exists. The map draw optimization stored with the request is restored, and
            // EndRenderViaDC puts back the saved size and margins.
            if (m_saveImageDataNB != null)
            {
                if (m_lockRender.IsHeld)
                    m_lockRender.Exit();
                m_bWaitingForFrame = false;

                if (m_viewXYRenderState == LightningChart.ViewXYRenderState.Rendering)
                    m_viewXYRenderState = LightningChart.ViewXYRenderState.Idle;

                bool bReportedSuccess = true;
                if (m_saveImageDataNB.m_bSaveToFile)
                {
                    if (!m_saveImageDataNB.m_renderEMFOrSVGUsesMetafile)
                    {
                        m_bResultOfSaveToFileCommand = SaveToFile(m_saveImageDataNB.m_FileNameToRenderEMFToOrNull, m_saveImageDataNB.m_antialiasingOptions);
                    }
                    else if (global::ElvaRo.Common.InternalEnums.Destination.FileEMF == rbiwq)
                    {
                        SaveToFile_EMF_UpdateSavedFileToCorrectBounds(m_saveImageDataNB.m_FileNameToRenderEMFToOrNull);
                    }
                    bReportedSuccess = global::System.IO.File.Exists(m_saveImageDataNB.m_FileNameToRenderEMFToOrNull);
                }
                if (m_viewXY != null && m_viewXY.m_map != null)
                    m_viewXY.m_map.m_drawOptimization = m_saveImageDataNB.m_drawOptimization;
                string c;
                c = m_saveImageDataNB.m_FileNameToRenderEMFToOrNull;
                EndRenderViaDC(m_saveImageDataNB.m_savedWidth, m_saveImageDataNB.m_savedHeight, m_saveImageDataNB.m_savedMargin, m_saveImageDataNB.m_updateType, m_saveImageDataNB.m_savedHandleChangeIsRunning);

                // The capture event reports success only when both the frame and the file
                // succeeded. False is returned so UpdateChartNow skips the cleanup already done
                // here.
                rbjdp?.Invoke(this, new CaptureEventArgs(ok & bReportedSuccess, c, ok ? null : "saving of the file has failed"));
                return false;
            }
            // A frame with unfinished map work reports failure, frees draw data and invalidates
            // the visual so OnRender tries again.
            if (!ok)
            {
                rbjdp?.Invoke(this, new CaptureEventArgs(ok, null, "not ok"));
                FreeDrawData(false);
                InvalidateVisual();
                return false;
            }

            // For a completed frame, an unhandled last message is raised again if ChartMessage has
            // listeners. The frame time is measured from iStartTick, the output count increases,
            // and the pending-update and resize flags are cleared.
            ConfigureChartDPIAfterRenderingIfNeeded();
            if (!m_bLastErrorHandled && ChartMessage != null)
                RaiseChartMessage(m_messageSeverityLast, m_lastMessageType, m_lastMessageType.ToString(), m_strLastErrorDetails, m_strLastErrorStackTrace, this, m_objLastErrorSource, m_dateTimeLastError, null);
            m_bFrameInProgress = false;
            HighqualityFontConflictCheck();
            m_iLastFrameTime = MSOperation(GetTickCount(), iStartTick);
            m_iOutputFrameCount++;
            m_bUpdatePending = false;
            m_bResized = false;
            return true;
        }

        /// <summary>
        /// Environment.TickCount counts milliseconds since system start and wraps from
        /// Int32.MaxValue to Int32.MinValue after about 24.9 days.
        /// </summary>
        private int GetTickCount()
        {
            return Environment.TickCount;
        }

        private int MSOperation(int later, int earlier)
        {
            // Values of the same sign are subtracted directly, which cannot overflow.
            if (0 <= later && 0 <= earlier || later <= 0 && earlier <= 0)
                return later - earlier;
            // A negative later with a positive earlier is read as a wrap of the tick counter. The
            // result adds earlier's distance to Int32.MaxValue to later's distance from
            // Int32.MinValue.
            if (later < 0)
                return later - Int32.MinValue + (Int32.MaxValue - earlier);
            // A non-negative later with a negative earlier is subtracted directly, e.g. 10 − (−5)
            // = 15.
            return later - earlier;
        }

    }
}

/*
 * Renders one frame of the chart control. A spin lock and m_renderingState, which is changed under
 * m_renderingStateLock, turn away calls that arrive while a frame is running, while updates are
 * batched, while a delay timer is pending or while the device is missing. A frame that gets
 * through passes license and feature checks, an optional GDI path for ViewXY and round views, and
 * frame-rate pacing. It then reaches the main path, which begins a frame on m_rd, clears it, draws
 * the active view and ends the frame, turning the end result into device states and timed
 * recreation. Afterwards queued after-draw delegates are dispatched, events are raised and any
 * size-changed capture in progress is completed. Most exits go through FinishDrawChartMain to
 * reset per-frame flags and release the lock; the size-changed capture and failed map export exits
 * skip it, having released the lock and the state earlier.
 */
using FPUControl = ElvaRo.RenderingEngine9.FPUControl; // the engine's FPU precision helper (core, RenderingEngine9/FPUControl.cs)
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

using ElvaRo.Common;
using ElvaRo.Common.InternalEnums;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingEngines.Gdi;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.Views;
using ElvaRo.WPF.BindableCharting.Views.View3D;
using ElvaRo.WPF.BindableCharting.Views.ViewPie3D;
using ElvaRo.WPF.BindableCharting.Views.ViewRound;
using ElvaRo.WPF.BindableCharting.Views.ViewXY;

using ElvaRo.RenderingDefinitions;

using SharpDX;
using System.Runtime.ExceptionServices;
using System.Resources;
using System.Threading;
using SharpDX.Mathematics.Interop;
using System.Drawing.Printing;
using System.Xml.Serialization;
using System.IO;
using System.Media;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Xml.Schema;

namespace ElvaRo.WPF.BindableCharting
{
    #region LightningChart

    /// <summary>
    /// Chart control. 
    /// </summary>
    public sealed partial class LightningChart : ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Actual code for drawing chart... is split to multiple methods based on view type.
        /// </summary>
        private void DrawChartMain()
        {
            // m_bRenderingPending marks a requested frame. It is cleared only in the final branch
            // of a normally completed frame, so every early return leaves it set.
            // m_bUsedOITBlending is reset so that only drawing in this frame can ask for the
            // second OIT pass.
            m_bRenderingPending = true;
            m_bUsedOITBlending = false;
            // IsHeld reports whether any thread holds the lock, so a call made while a frame is
            // running returns here. When the device is not available, this call releases the lock
            // so the next call can take it. A device that was never created is also rebuilt
            // through the timer-based path.
            if (m_spinLockAllowRendering.IsHeld)
            {
                if (DeviceState.DeviceAvailable != m_deviceState)
                {
                    m_spinLockAllowRendering.Exit();
                    if (m_deviceState == DeviceState.DeviceNotCreated)
                        RecreateRenderDeviceWithTimer();
                }
                return;
            }
            try
            {
                bool bLockTaken = false;
                // TryEnter without a timeout returns at once. If the lock was not taken, or
                // TryEnter throws, the frame is skipped rather than waited for.
                m_spinLockAllowRendering.TryEnter(ref bLockTaken);
                if (!bLockTaken) return;
            }
            catch { return; }
            // From here on the lock is held, so each early exit goes through FinishDrawChartMain
            // to release it.
            if (m_bDisposed || m_bDisposing)
            {
                HandleChartMessage(MessageSeverity.Warning, MessageType.DisposedObjectAction, this, "Trying to render frame with disposed / disposing chart. This might happen when disposing, but there should not be many of these warnings. If the chart is unresponsive and you get this warning, make sure you have not disposed the chart.", new StackTrace().ToString());
                FinishDrawChartMain();
                return;
            }
            CheckRenderingCondition();
            // The frame is dropped in four cases: the constructor is still running, the update
            // count is non-zero, a delayed draw is pending, or another frame is drawing.
            // m_bWaitingForRefresh is set when the AsyncTimer pacing further down schedules
            // DrawChartFromDealayedSystem. Exports ignore it, so a capture is not deferred.
            if (m_bConstructorRunning)
            {
                FinishDrawChartMain();
                return;
            }
            if (m_iBeginEndUpdateCount != 0)
            {
                FinishDrawChartMain();
                return;
            }
            if (m_bWaitingForRefresh && !this.m_bExporting)
            {
                FinishDrawChartMain();
                return;
            }
            if (RenderingState.Drawing == m_renderingState)
            {
                FinishDrawChartMain();
                return;
            }
            // Recreating the device forces a DPI refresh, and a DPI refresh marks a resize as
            // pending. A new device therefore always gets its sizes recomputed before drawing.
            if (m_bDeviceCreatePending || m_deviceState == DeviceState.DeviceNotCreated)
            {
                RecreateRenderDevice();
                m_bIsDPIAwarenessHasChanged = true;
            }
            if (m_bIsDPIAwarenessHasChanged)
            {
                m_bIsDPIAwarenessHasChanged = false;
                DpiHelper.UpdateDpiFromSystem();
                UpdateDPI();
                m_bResizePending = true;
            }
            if (m_bPixelOffsetRequired) UpdatePixelOffset();
            // GDI rendering of ViewXY is read from the render options. With no options, or no XY
            // options, it stays off.
            bool bDrawToGdiView = false;
            if (m_renderOptions != null && m_renderOptions.m_renderOptionsViewXY != null) 
                bDrawToGdiView = m_renderOptions.m_renderOptionsViewXY.m_bGDIRendering;
            // A failing CheckLicense starts a grace period once, stamped with the current tick. A
            // later successful check ends it.
            int iErrorLevel;
            if (!CheckLicense(out iErrorLevel))
            {
                if (!m_bCheckLicenseDelayed)
                {
                    m_bCheckLicenseDelayed = true;
                    m_iLicenseDelayedRenderingStarted = GetTickCount();
                }
            }
            else
            {
                m_bCheckLicenseDelayed = false;
            }
            // A missing license gives status 0.
            int iLicenseStatus = m_license == null ? 0 : m_license.Status;
            // During the first 4000 ms of a failing check, the frame is drawn with status 1 and
            // error level 0. After that, the error level becomes WM_PAINT and a timeout warning is
            // sent on each frame while the check keeps failing.
            if (m_bCheckLicenseDelayed)
            {
                if (4000 < TickDifference(GetTickCount(), m_iLicenseDelayedRenderingStarted))
                {
                    lock (_alfErrorLevelLock)
                    {
                        //We will have another watermark + license is delayed card.
                        iErrorLevel = WM_PAINT;
                        //Override signal error level.
                        HandleChartMessage(MessageSeverity.Warning, MessageType.LicensingError, "License error", 
                            String.Format("Update timeout."), "", false );
                    }
                    
                }
                else
                {
                    iLicenseStatus = 1;
                    iErrorLevel = 0;
                }
            }
            // A non-zero _iAlfUpdateErrorLevel overrides the level only when no other level is set
            // and no license update is awaited. The message carries that code.
            if (!m_bWaitingForLicenseUpdate && iErrorLevel == 0 && _iAlfUpdateErrorLevel != 0)
            {
                lock (_alfErrorLevelLock) {
                    //We will have another watermark.
                    iErrorLevel = WM_PAINT;                     
                    //Override signal error level.
                    HandleChartMessage(MessageSeverity.RecoverableError, MessageType.LicensingError, "License error", 
                        String.Format("License check has failed with code {0}.", _iAlfUpdateErrorLevel), "", false );
                }
            }
            // While a license update is awaited, a wait longer than 4000 ms raises the level to
            // WM_PAINT. Within 4000 ms, a level equal to FeatureNumberTraderPro is cleared to 0.
            if (m_bWaitingForLicenseUpdate)
            {
                if (TickDifference(GetTickCount(), m_iLicenseWaitStarted) > 4000)
                {
                    //We will have another watermark + license is delayed card.
                    lock (_alfErrorLevelLock) {
                        iErrorLevel = WM_PAINT; 
                        //Override signal error level.
                        HandleChartMessage(MessageSeverity.Warning, MessageType.LicensingError, "License error", 
                            String.Format("Update timeout."), "", false );
                    }
                }
                if (iErrorLevel == FeatureNumberTraderPro && TickDifference(GetTickCount(), m_iLicenseWaitStarted) < 4000)
                {
                    iErrorLevel = 0;
                }
            }
            // The GDI destination defaults to m_destinationGDI and becomes Destination.Form when
            // ViewXY GDI rendering is on.
            Destination enumDest = m_destinationGDI;
            if (bDrawToGdiView)
            {
                enumDest = Destination.Form;
            }
            // The clear color for the GDI engine, as an ARGB int: the background fill color, or
            // black when there is none.
            m_iColorRenderDeviceClear = ColorRD.Black.ToArgb();
            if (m_fillBackground != null)
            {
                m_iColorRenderDeviceClear = m_fillBackground.m_color.ToArgb();
            }
            m_bUseGDI = false;
            // GDI drawing runs for ViewXY GDI rendering or an explicit trigger. It also needs a
            // positive license status, an error level of at most 2 and an active view.
            if (bDrawToGdiView || m_bTriggerGDIRender)
            {
                if (m_license.Status > 0 && iErrorLevel <= 2)
                {
                    //Session valid
                    if (m_activeView != null)
                    {
                        // A view whose owner link is missing gets it set before drawing. A pending
                        // resize is applied first, so the GDI output uses the new client size.
                        if (m_activeView.m_chart == null) m_activeView.SetSubNodeOwners(this);
                        if (m_bResizePending) ResizeOnDrawChartMain(m_iResizeWidth, m_iResizeHeight);
                        m_iResizeWidth = m_iClientSizeW;
                        m_iResizeHeight = m_iClientSizeH;
                        // Draw data is freed before and after GDI drawing, so the next frame
                        // rebuilds it.
                        FreeAllDrawData(true);
                        if (m_chartType == ActiveView.ViewXY && m_viewXY != null)
                        {
                            // Without at least one X axis and one Y axis, nothing is drawn. The
                            // trigger is cleared, the state returns to DrawingEnabled and capture
                            // listeners are notified before leaving.
                            if (m_viewXY.m_listXAxes == null || m_viewXY.m_listXAxes.Count < 1 || m_viewXY.m_listYAxes == null || m_viewXY.m_listYAxes.Count < 1)
                            {
                                m_bTriggerGDIRender = false;
                                lock (m_renderingStateLock) { m_renderingState = RenderingState.DrawingEnabled; }
                                m_iActiveEffectCount = 0;
                                if (m_bCaptureImage && ImageDrawnOnChart != null)
                                    ImageDrawnOnChart();
                                FinishDrawChartMain();
                                return;
                            }
                            else
                            {
                                //Print requires special print specific view dimentions.
                                if (enumDest == Destination.Print)
                                {
                                    // Printing swaps in print-specific rendering properties. The
                                    // finally block restores them even if drawing throws.
                                    SaveRenderingProperties();
                                    SetPrintRenderingProperties();
                                }
                                // The DeviceContext is reused only while its destination and file
                                // name both match. Any change builds a new one.
                                if (m_dcGDI == null || m_dcGDI.m_destination != enumDest || m_dcGDI.m_filename != m_strDestinationGDIFilename)
                                {
                                    //Destination on graphics object was changed
                                    //(After painting | DPI awareness has changed) or file name was changed
                                    m_dcGDI = new DeviceContext(this, enumDest, m_strDestinationGDIFilename);
                                }
                                try
                                {
                                    DrawXYChartGDI(m_dcGDI); //Does not adopt print range, as ViewXY can do that during zoomtofit
                                }
                                catch (System.Exception e)
                                {
                                    //If SVG rendering has stopped because of image being over 2GB, then we must wait for SVG drawing to finish its emergency restoration here, we must also swallow this exception.
                                    if (e is ChartException)
                                    {
                                        // A ChartException of type CancelSVGRendering is absorbed:
                                        // the chart is notified of a change, the destination file
                                        // is deleted and the state returns to DrawingEnabled. Any
                                        // other exception propagates after the finally block has
                                        // run.
                                        if (((ChartException)e).ExceptionInfo.ChartMessageInfo.MessageType == MessageType.CancelSVGRendering)
                                        {
                                            ChildPropertyChanged(this, this, 0, "");
                                            ChartTools.DeleteFile(m_strDestinationGDIFilename);
                                            //Return to mode, where the GDI drawing is not performed.
                                            lock (m_renderingStateLock) { m_renderingState = RenderingState.DrawingEnabled; }
                                            m_iActiveEffectCount = 0;
                                        }
                                        else
                                            throw;
                                    }
                                    else
                                        throw;
                                }
                                finally
                                {
                                    // Whether or not drawing succeeded, print properties are
                                    // restored, the trigger is cleared, ImageDrawnOnChart is
                                    // raised for captures and draw data is freed.
                                    if (enumDest == Destination.Print)
                                    {
                                        RestoreRenderingProperties();
                                    }
                                    m_bTriggerGDIRender = false;
                                    if (m_bCaptureImage && ImageDrawnOnChart != null)
                                        ImageDrawnOnChart();
                                    FreeAllDrawData(true);
                                }
                                // The ViewXY GDI path ends the frame here, so the main drawing
                                // further down does not run for it.
                                m_iActiveEffectCount = 0;
                                FinishDrawChartMain();
                                return;
                            }
                        }
                        else if (m_activeView is ViewRoundBase)
                        {
                            //Print requires special print specific view dimentions.
                            if (enumDest == Destination.Print)
                            {
                                SaveRenderingProperties();
                                SetPrintRenderingProperties();
                            }
                            // The round-view GDI engine is created once and then reused, with only
                            // its file name and destination updated. AllowClipOptimization is
                            // always false here, because this branch is entered only for
                            // ViewRoundBase views.
                            if (m_reGDI == null)
                            {
                                m_reGDI = new RenderingEngineGDI(this, enumDest, m_strDestinationGDIFilename);
                                EngineInitSettings eis = GenEngineInitSettings();
                                m_reGDI.Initialize(this, eis);
                                m_reGDI.AllowClipOptimization = !(m_activeView is ViewRoundBase);
                            }
                            else
                            {
                                m_reGDI.fileName = m_strDestinationGDIFilename;
                                m_reGDI.destination = enumDest;
                            }
                            m_reGDI.ClearingColor = m_iColorRenderDeviceClear;
                            // PrintOffset is the top-left corner of m_rectForVectorPrint.
                            m_reGDI.PrintOffset = (new PointFloat(m_rectForVectorPrint.X, m_rectForVectorPrint.Y)).ToRenderingType();
                            // With the trigger set, ReInit is called on the existing engine. An
                            // engine that is not Usable then raises RenderDeviceCreateFailed.
                            if (m_bTriggerGDIRender)
                            {
                                //In this case we only need to change the device properties instead of starting rendering it.
                                m_reGDI.ReInit();
                            }
                            if (!m_reGDI.Usable)
                            {
                                throw new ChartException(this, MessageType.RenderDeviceCreateFailed, "Invalid GDI Rendering engine. Engine not ready when starting rendering.", true);
                            }
                            // m_bUseGDI was cleared above and is set only here in this method.
                            // Unlike the ViewXY path, round views continue into the main drawing
                            // below.
                            m_bUseGDI = true;
                        }
                        FreeAllDrawData(true);
                    }
                }
            }
            CheckGDIEngine();
            // iRenderStarted is the tick used for pacing, for m_iLastFrameTick and for the
            // measured frame time.
            int iRenderStarted = GetTickCount();
            bool bWatermarkInUpperPrioritySession = false;
            // The device and state checks and the switch to Drawing happen under one lock, so two
            // frames cannot pass them together.
            lock (m_renderingStateLock)
            {
                // An occluded window is checked again after 10 ms. A non-zero code from
                // GetDeviceState skips the frame, and zero makes the device available again. With
                // m_rd null the state stays occluded.
                if (m_deviceState == DeviceState.DeviceAvailableOccluded)
                {
                    ChartTools.Sleep(10);
                    if (m_rd != null)
                    {
                        if (m_rd.GetDeviceState().Code != 0)
                        {
                            FinishDrawChartMain();
                            return;
                        }
                        else
                            m_deviceState = DeviceState.DeviceAvailable;
                    }
                }
                // While the device waits for timed recreation, the 500 ms recreate timer is
                // created if needed and started, and the frame is skipped.
                if (m_deviceState == DeviceState.DeviceNotAvailableWaitingCreationOnTimer)
                {
                    if (m_timerRenderDeviceRecreater == null)
                        SetupTimer(ref m_timerRenderDeviceRecreater, m_timerRenderDeviceRecreater_Tick, 500, true);
                    if (!ChartTools.IsTimerEnabled(m_timerRenderDeviceRecreater))
                        m_timerRenderDeviceRecreater.Start();
                    m_iActiveEffectCount = 0;
                    CheckVisualErrorReport();
                    FinishDrawChartMain();
                    return;
                }
                // A frame interval of 0, or missing render options, means no pacing. With a
                // license problem (status 1, error level 2, no deployment exemption), the
                // license-problem limit type and interval are used, and the watermark is marked as
                // taking priority.
                int frameInterval = 0;
                FRLimitTypesInt framingLimitType = m_eFpsLimitType;
                if (m_renderOptions != null)
                    frameInterval = m_renderOptions.FrameInterval;
                if (iLicenseStatus == 1 && iErrorLevel == 2 && !m_license.NoDebugOrDesignerRestrictionWhenDeploymentKeyAndNoDeveloperLicense)
                {
                    framingLimitType = m_iLicenseProblemLimitType;
                    frameInterval = m_iLicenseProblemFrameInterval;
                    bWatermarkInUpperPrioritySession = true;
                }
                // m_iLastError adds up how late each frame started against its intended tick, kept
                // within ±500 ms. It is subtracted from the next wait so lateness is paid back.
                // The first frame adds nothing, since m_iIndendedNextTick is still 0. Example:
                // interval 20, last frame at tick 1000, this call at 1010 and no error give an
                // intended tick of 1020 and a wait of 10 ms.
                m_iLastError += m_iIndendedNextTick == 0 ? 0 : TickDifference(iRenderStarted, m_iIndendedNextTick);
                m_iLastError = Math.Min(m_iLastError, 500);
                m_iLastError = Math.Max(m_iLastError, -500);
                m_iIndendedNextTick = m_iLastFrameTick + frameInterval;
                int iWaitTime = TickDifference(m_iIndendedNextTick, iRenderStarted) - m_iLastError;
                m_iLastFrameTime = 0;
                // A frame is delayed only with a positive interval and a positive wait, and never
                // while exporting. A wait longer than the interval, for example 30 ms at a 20 ms
                // interval, skips the delay and draws at once.
                bool drawingShouldNotBeDelayed = frameInterval <= 0 || !(0 < iWaitTime);
                if (!drawingShouldNotBeDelayed && !m_bExporting)
                {
                    if (iWaitTime < 0) iWaitTime = frameInterval;
                    if (iWaitTime <= frameInterval)
                    {
                        switch (framingLimitType)
                        {
                            // AsyncTimer does not block. It sets m_bWaitingForRefresh, schedules
                            // DrawChartFromDealayedSystem after the wait and drops this frame.
                            // Calls made in between return at the waiting check near the top.
                            case FRLimitTypesInt.AsyncTimer:
                                m_bWaitingForRefresh = true;
                                SetupTimer(ref m_tDrawTimer, DrawChartFromDealayedSystem, iWaitTime, false);
                                m_tDrawTimer.Start();
                                CheckVisualErrorReport();
                                FinishDrawChartMain();
                                return;
                            // Sync sleeps on the calling thread for the wait, while
                            // m_renderingStateLock is held, and then draws.
                            case FRLimitTypesInt.Sync:
                                if (drawingShouldNotBeDelayed) break;
                                ChartTools.Sleep(iWaitTime);
                                break;
                            // Off (m_eFpsLimitType's only value: nothing sets it) draws at once.
                            case FRLimitTypesInt.Off:
                                break;
                            default: throw new NotImplementedException("Unrecognized delayed rendering type encountered.");
                        }
                    }
                }
                // The frame is skipped after refreshing the visual error report in any of these
                // cases: drawing disabled or disabled by resize, a frame already drawing, an
                // unusable device state, missing options, device type None, a disposing m_rd, or
                // an open update.
                if (m_renderingState == RenderingState.DrawingDisabled || m_renderingState == RenderingState.Drawing ||
                    m_renderingState == RenderingState.DrawingDisabledByResize || m_deviceState == DeviceState.DeviceNotAvailableSessionInvalid ||
                    m_deviceState == DeviceState.DeviceNotAvailableDrawError || m_renderOptions == null ||
                    m_renderOptions.m_deviceType == RendererDeviceType.None || (null != m_rd && m_rd.IsDisposing) ||
                    0 < m_iBeginEndUpdateCount )
                {
                    m_iActiveEffectCount = 0;
                    CheckVisualErrorReport();
                    FinishDrawChartMain();
                    return;                    
                }
                HideVisualErrorReport();
                // From here, other calls see Drawing and return early. Every exit below sets the
                // state back.
                m_renderingState = RenderingState.Drawing;
            } //lock (m_renderingState)
            // bEndDrawingNotProcessed is false only while a frame is started on m_rd and not yet
            // handed to EndDrawingFrame. The catch block uses it to end a frame left open by an
            // exception. It is set back before EndDrawingFrame, so a failure there does not end
            // the frame twice.
            bool bEndDrawingNotProcessed = true;
            bool bContinueRendering = true;
            try // the finally block must not fail
            {
                // Without a valid device, the frame is abandoned and recreation is scheduled
                // through the timer.
                if (m_rd == null || !m_rd.IsValidDevice())
                {
                    RecreateRenderDeviceWithTimer();
                    lock (m_renderingStateLock)
                    {
                        m_renderingState = RenderingState.DrawingEnabled;
                        m_iActiveEffectCount = 0;
                    }
                    if (m_bCaptureImage && ImageDrawnOnChart != null) ImageDrawnOnChart();
                    FinishDrawChartMain();
                    return;
                }
                // The device is valid
                if (ChartTools.IsTimerEnabled(m_timerRenderDeviceRecreater))
                    m_timerRenderDeviceRecreater.Stop();
                // A missing m_d3dImageWPF, or a device not ready for drawing, skips the frame
                // without scheduling recreation.
                if (null == m_d3dImageWPF || !m_rd.IsReadyForDrawing()) // still or again lost but the error is not known
                {
                    lock (m_renderingStateLock)
                        m_renderingState = RenderingState.DrawingEnabled;
                    m_iActiveEffectCount = 0;
                    FinishDrawChartMain();
                    return;
                }

                // A failed resize ends the frame, and FinishDrawChartMain then clears
                // m_bResizePending.
                if (m_bResizePending)
                {
                    if (!ResizeOnDrawChartMain(m_iResizeWidth, m_iResizeHeight))
                    {
                        lock (m_renderingStateLock)
                            m_renderingState = RenderingState.DrawingEnabled;
                        FinishDrawChartMain();
                        return;
                    }
                }
                
                // Sizes of 1 pixel or less are recomputed from ActualWidth and ActualHeight. If
                // they are still that small, for example a 0 x 0 collapsed control, nothing is
                // drawn.
                if (m_iClientSizeW <= 1 || m_iClientSizeH <= 1)
                {
                    UpdateClientSizeFromDPI((int)this.ActualWidth, (int)this.ActualHeight);
                }
                if (m_iClientSizeW <= 1 || m_iClientSizeH <= 1)
                {
                    m_iActiveEffectCount = 0;
                    lock (m_renderingStateLock)
                        m_renderingState = RenderingState.DrawingEnabled;
                    FinishDrawChartMain();
                    return;
                }
                // The drawn size becomes the size used by the next pending resize.
                m_iResizeWidth = m_iClientSizeW;
                m_iResizeHeight = m_iClientSizeH;
                // Map refresh for ViewXY requires feature index 9 to be positive. During an
                // export, tiles still loading end this call without drawing. A failed tile refresh
                // clears bContinueRendering, which later reports a failed capture instead of the
                // normal frame end.
                if (m_chartType == ActiveView.ViewXY && m_viewXY != null && m_viewXY.m_map != null && _featureNumbers != null && _featureNumbers[9] > 0 && m_viewXY.m_map.m_mapType == Maps.Map.MapType.Off)
                {
                    CheckMapDDFreeingStatus();
                    RefreshMap();
                    m_viewXY.m_map.m_bRefreshDrawData |= UpdateAspectRatioAxisRanges();
                    bool bSuccess = m_viewXY.m_map.RefreshTileLayers(m_iClientSizeW, m_iClientSizeH);
                    if (m_viewXY.m_map.TileLoadingInProgress && m_bExporting)
                    {
                        FinishDrawChartMain();
                        return;
                    }
                    else if (!bSuccess && m_bExporting)
                    {
                        bContinueRendering = false;
                    }
                }

                // Set only once drawing goes ahead, so skipped frames do not move the pacing base.
                m_iLastFrameTick = iRenderStarted;

                // The whole-area rectangle is built once and kept in m_ddFillWholeArea. It is not
                // rebuilt here when the size changes.
                if (null == m_ddFillWholeArea)
                    m_rd.MakeRectangle(new RectangleRD(0, 0, m_iClientSizeW, m_iClientSizeH),
                        0, ColorRD.White, ColorRD.White, ref m_ddFillWholeArea);

                CreateChartFillStencil(m_iClientSizeW, m_iClientSizeH);

                // BeforeRendering handlers run with the update count raised, so a draw request
                // from a handler returns at the update-count checks. Handler exceptions are
                // swallowed, so the count is always restored. Width and Height are ActualWidth and
                // ActualHeight truncated to int.
                if (null != BeforeRendering)
                {
                    BeforeRenderingEventArgs args = new BeforeRenderingEventArgs();
                    args.Chart = this;
                    m_iBeginEndUpdateCount++;
                    try
                    {
                        args.Height = (int)this.ActualHeight;
                        args.Width = (int)this.ActualWidth;
                        BeforeRendering(this, args);
                    }
                    catch { }
                    m_iBeginEndUpdateCount--;
                }

                // When m_rd reports that FPU precision is not preserved, the precision is set to a
                // 53-bit mantissa before drawing.
                if (!m_rd.IsFpuPrecisionPreserved())
                {
                    FPUControl.SetFPUPrecision(FPUControl.FPUPrecision.Mantissa53);
                }
                // BeginRenderWPF takes the client size and is called only when m_rd is still
                // ready.
                if (m_rd.IsReadyForDrawing())
                {
                    m_rd.BeginRenderWPF(m_iClientSizeW, m_iClientSizeH);
                }
                else
                {
                    //this can happen when the application is exiting in the middle of rendering
                    lock (m_renderingStateLock)
                        m_renderingState = RenderingState.DrawingEnabled;
                    FinishDrawChartMain();
                    return;
                }
                // Per-frame setup: the bitmap flag is reset and stencil and Z testing are turned
                // off. m_bRenderingDX stays set until the success branch at the end clears it.
                m_bContainsBitmaps = false;
                m_rd.DisableStencil();
                m_rd.SetRenderState(RenderState.ZEnable, false);
                m_bRenderingDX = true;
                m_rd.StartDrawingFrame(true);

                // From here, an exception leaves an open frame, which the catch block ends.
                bEndDrawingNotProcessed = false;
                // Clear the render target
                if (m_fillBackground != null)
                {
                    m_rd.Clear(m_fillBackground.m_color, 1, 0);
                }
                else
                {
                    m_rd.Clear(ColorRD.White, 1, 0);
                }
                // The effect count starts at 0 for this frame. After drawing, a non-zero count
                // keeps m_effectControllerTimer running and 0 stops it.
                m_iActiveEffectCount = 0;

                // strDrawingLimit stays null unless a view's data needs a feature the license
                // lacks. It is passed, with bAllow3DFeatures, to RenderCommonFinalObjects. No view
                // is drawn when any of these fail: a positive status, feature numbers, a license,
                // and an error level that is 0 or excused.
                string strDrawingLimit = null;
                bool bAllow3DFeatures = false;
                if (iLicenseStatus > 0 && _featureNumbers != null && m_license != null && (iErrorLevel == 0 || bWatermarkInUpperPrioritySession || m_license.NoDebugOrDesignerRestrictionWhenDeploymentKeyAndNoDeveloperLicense))
                {
                    bAllow3DFeatures = true;
                    byte[] aiLicense = _featureNumbers;
                    // bData3DUsed is true when GetAll3DSeries or GetPolygonsEtc returns entries.
                    // bData3DVolumesUsed is true when volume models exist.
                    bool bData3DUsed = m_view3D.GetAll3DSeries().Count > 0 || m_view3D.GetPolygonsEtc().Count > 0;
                    bool bData3DVolumesUsed = m_view3D.m_listVolumeModels.Count > 0;
                    if (ActiveView.View3D == m_chartType)
                    {
                        // View3D draws when index 10 or index 17 is positive. The message then
                        // names the missing feature, and only if its data is present. Example:
                        // index 10 at 1 and index 17 at 0, with one volume model, draws the chart
                        // and sets the VolumeRendering message. With both at zero, nothing is
                        // drawn and the message depends on which data exists.
                        if (aiLicense[10] > 0 || aiLicense[17] > 0)
                        {
                            m_activeView3D = m_view3D;
                            Draw3DChart();
                            m_rd.SetRenderState(RenderState.ShadeMode, ElvaRo.Common.InternalExtensions
                                .InternalExtensions.ToEngineShadeMode(ElvaRo.WPF.BindableCharting.ShadeMode.Gouraud));

                            if (aiLicense[10] < 1)
                            {
                                if (bData3DUsed)
                                    strDrawingLimit = "View3D series are not allowed by the license.";
                            }
                            else if (aiLicense[17] < 1)
                            {
                                if (bData3DVolumesUsed)
                                    strDrawingLimit = "VolumeRendering is not allowed by the license.";
                            }
                        }
                        else if (bData3DUsed && bData3DVolumesUsed)
                        {
                            strDrawingLimit = "Neither View3D nor VolumeRendering is allowed by the license.";
                        }
                        else if (bData3DUsed || bData3DVolumesUsed)
                        {
                            if (bData3DUsed)
                                strDrawingLimit = "View3D is not allowed by the license.";
                            else if (bData3DVolumesUsed)
                                strDrawingLimit = "VolumeRendering is not allowed by the license.";
                        }
                    }
                    else if (ActiveView.ViewXY == m_chartType)
                    {
                        // For ViewXY, the map counts as used when its type is not Off or it has
                        // tile layers. A size fault flagged on the map triggers ZoomToFit before
                        // drawing.
                        bool bData2DUsed = m_viewXY.GetAll2DSeries().Count > 0;
                        bool bMapUsed = m_viewXY.m_map.m_mapType != Maps.Map.MapType.Off || m_viewXY.m_map.m_listTileLayers.Count > 0;
                        if (m_viewXY.m_map.m_bChartHasFaultySize)
                        {
                            //Do another adjust aspect here to possible remove faults from map drawing
                            m_viewXY.ZoomToFit();
                        }
                        
                        // Drawing needs index 8 or index 9, and afterwards the free-draw-data
                        // target is reset to None. The messages are appended with += to a string
                        // that is still null, which yields just the message.
                        if (aiLicense[8] > 0 || aiLicense[9] > 0)
                        {
                            DrawXYChart();
                            m_viewXY.m_enumFreeDrawDataTypeTarget = FreeDrawDataTypeTarget.None;
                            if (aiLicense[8] < 1)
                            {
                                if (bData2DUsed)
                                    strDrawingLimit += "ViewXY series are not allowed by the license.";
                            }
                            else if (aiLicense[9] < 1)
                            {
                                if (bMapUsed)
                                    strDrawingLimit += "Maps is not allowed by the license.";
                            }
                        }
                        else if (bData2DUsed && bMapUsed)
                        {
                            strDrawingLimit = "Neither ViewXY series nor Maps is allowed by the license.";
                        }
                        else if (bData2DUsed || bMapUsed)
                        {
                            if (bData2DUsed)
                                strDrawingLimit = "ViewXY series are not allowed by the license.";
                            else if (bMapUsed)
                                strDrawingLimit = "Maps is not allowed by the license.";
                        }
                    }
                    else if (ActiveView.ViewPolar == m_chartType)
                    {
                        // Polar, Smith and Pie3D each need a single feature. Pie3D also becomes
                        // m_activeView3D before drawing.
                        if (aiLicense[13] > 0)
                        {
                            DrawPolarChart();
                        }
                        else
                        {
                            strDrawingLimit = "ViewPolar is not allowed by the license.";
                        }
                    }
                    else if (ActiveView.ViewSmith == m_chartType)
                    {
                        if (aiLicense[FeatureNumberViewSmith] > 0)
                        {
                            DrawSmithChart();
                        }
                        else
                        {
                            strDrawingLimit = "ViewSmith is not allowed by the license.";
                        }
                    }
                    else if (ActiveView.ViewPie3D == m_chartType)
                    {
                        if (aiLicense[FeatureNumberViewPie3D] > 0)
                        {
                            m_activeView3D = m_viewPie3D;
                            DrawPieChart();
                        }
                        else
                        {
                            strDrawingLimit = "ViewPie3D is not allowed by the license.";
                        }
                    }
                    // Antialiasing is left off after view drawing. Only the OIT pass below turns
                    // it on, for its composite.
                    m_rd.EnableAntiAlias(false);
                } //Drawing allowed.
                // ZoomRectEnabled is saved here and restored after the passes.
                bool bWas2DDrawingEnabled = m_rd.ZoomRectEnabled;

                // When View3D used OIT blending in this frame, the common final objects are drawn
                // in the second pass instead, on top of the blended image. Otherwise they go into
                // this pass.
                if (!m_bUsedOITBlending || m_chartType != ActiveView.View3D)
                {
                    m_rd.InitializeXYDraw();
                    RenderCommonFinalObjects(bAllow3DFeatures, iLicenseStatus, iErrorLevel, strDrawingLimit, bWatermarkInUpperPrioritySession);
                }

                if (m_iActiveEffectCount == 0)
                    m_effectControllerTimer.Stop();
                else m_effectControllerTimer.Start();
                bEndDrawingNotProcessed = true;
                // The first argument is true when OIT blending was used or presents are disabled.
                EnumEndDrawingFrameResult enumRenderResult = m_rd.EndDrawingFrame(m_bUsedOITBlending || m_bTweakPresentsDisabled, false);
                // The second OIT pass runs only if the first frame ended OK. It composites into
                // the area inside the margins. For example, an 800 x 600 client with margins of 50
                // left, 20 top, 10 right and 30 bottom gives x 50, y 20, width 740 and height 550.
                // The View3D final objects and then the common final objects are drawn on top.
                if (m_bUsedOITBlending && m_chartType == ActiveView.View3D &&
                    enumRenderResult == EnumEndDrawingFrameResult.OK)
                {
                    m_rd.StartDrawingFrame(true);

                    m_rd.EnableAntiAlias(1 < m_renderOptions.m_uiAntiAliasLevel);
                    m_rd.RenderWithBlendOIT(new RectangleRD(
                        m_iMarginLeft,
                        m_iMarginTop,
                        m_iClientSizeW - m_iMarginLeft - m_iMarginRight,
                        m_iClientSizeH - m_iMarginTop - m_iMarginBottom));
                    m_rd.EnableAntiAlias(false);
                    RenderFinalObjectsForView3D();
                    RenderCommonFinalObjects(bAllow3DFeatures, iLicenseStatus, iErrorLevel, strDrawingLimit, bWatermarkInUpperPrioritySession);
                    enumRenderResult = m_rd.EndDrawingFrame(m_bTweakPresentsDisabled, false);
                        m_bUsedOITBlending = false;
                }

                m_rd.ZoomRectEnabled = bWas2DDrawingEnabled;
                // The end result decides device handling. DeviceLost, and OtherError with m_rd
                // present, mark a draw error. NoDevice, and OtherError with m_rd null, mark the
                // device as not created. WindowOccluded only records occlusion, which the next
                // frame polls. Every other listed result except OK schedules recreation through
                // the timer. An unlisted result throws and reaches the catch block as an Unknown
                // message.
                if (EnumEndDrawingFrameResult.DeviceLost == enumRenderResult)
                {
                    m_deviceState = DeviceState.DeviceNotAvailableDrawError;
                    RecreateRenderDeviceWithTimer();
                }
                else if (EnumEndDrawingFrameResult.DeviceNotReset == enumRenderResult)
                {
                    RecreateRenderDeviceWithTimer();
                }
                else if (EnumEndDrawingFrameResult.InvalidWindowHandle == enumRenderResult)
                {
                    RecreateRenderDeviceWithTimer();
                }
                else if (EnumEndDrawingFrameResult.NoDevice == enumRenderResult)
                {
                    m_deviceState = DeviceState.DeviceNotCreated;
                    RecreateRenderDeviceWithTimer();
                }
                else if (EnumEndDrawingFrameResult.WindowOccluded == enumRenderResult)
                {
                    m_deviceState = DeviceState.DeviceAvailableOccluded;
                }
                else if (EnumEndDrawingFrameResult.PresentModeChanged == enumRenderResult)
                {
                    // DoResize runs with the state already set to waiting. The state is set again
                    // afterwards, so recreation starts from it whatever DoResize left.
                    m_deviceState = DeviceState.DeviceNotAvailableWaitingCreationOnTimer;
                    DoResize(ActualWidth, ActualHeight, true);
                    m_deviceState = DeviceState.DeviceNotAvailableWaitingCreationOnTimer;
                    RecreateRenderDeviceWithTimer();
                }
                else if (EnumEndDrawingFrameResult.OtherError == enumRenderResult)
                {
                    //'null' means that EndDrawingFrame was called with invalid RDs. Stop now before getting screen flickering artifacts.
                    if (m_rd == null)
                    {
                        m_deviceState = DeviceState.DeviceNotCreated;
                    }
                    else
                    {
                        m_deviceState = DeviceState.DeviceNotAvailableDrawError;
                    }
                    RecreateRenderDeviceWithTimer();
                }
                else if (EnumEndDrawingFrameResult.OK != enumRenderResult)
                {
                    throw new Exception("Unknown frame drawing failure. Please contact vendor.");
                }
            }
            catch (Exception ee)
            {
                // Ends a frame still open on m_rd, passing true for both arguments.
                if (null != m_rd && !bEndDrawingNotProcessed)
                {
                    m_rd.EndDrawingFrame(true, true);
                }
                // A NullReferenceException triggers recreation only when m_rd exists and its
                // device is invalid. Otherwise, including when m_rd is null, it is only reported.
                if (ee is NullReferenceException)
                {
                    // NullReferenceException can be thrown for example if the device is no longer available.
                    // The received device state or checking the presents are known cases to cause this exception
                    if (null != m_rd && !m_rd.IsValidDevice())
                        RecreateRenderDeviceWithTimer();
                    else
                        HandleChartMessage(MessageSeverity.RecoverableError, MessageType.NullReference, ee.Source, ee.Message, ee.StackTrace, false, ee);
                }
                else if (ee is SharpDXException)
                {
                    // SharpDX failures are reported by kind (shader compilation, out of memory,
                    // other), and all of them lead to recreation.
                    SharpDXException see = ee as SharpDXException;
                    CompilationException cce = ee as CompilationException;
                    if (null != cce)
                        HandleChartMessage(MessageSeverity.RecoverableError, MessageType.ShaderLoadingFailed, cce.Source, cce.Message, ee.StackTrace, false, ee);
                    else if (null != see && see.ResultCode == SharpDX.Result.OutOfMemory)
                        HandleChartMessage(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, see.Source, see.Message, ee.StackTrace, false, see);
                    else
                        HandleChartMessage(MessageSeverity.RecoverableError, MessageType.EngineReinitialization, ee.Source,
                            "Unhandled error on frame drawing causing engine reinitialization: " + ee.Message, ee.StackTrace, false, ee);
                    RecreateRenderDeviceWithTimer();
                }
                else if (ee is ElvaRo.RenderingEngine.RenderEngineException)
                {
                    HandleChartMessage(MessageSeverity.RecoverableError, MessageType.EngineReinitialization, ee.Source,
                        "Unhandled error on frame drawing causing engine reinitialization: " + ee.Message, ee.StackTrace, false, ee);
                    RecreateRenderDeviceWithTimer();
                }
                else
                {
                    // Other exceptions are reported only, without recreation.
                    HandleChartMessage(MessageSeverity.RecoverableError, MessageType.Unknown, ee.Source, ee.Message, ee.StackTrace, false, ee);
                }
            }

            // EndRenderWPF runs for every frame that leaves the try block without returning,
            // including frames that failed inside it. A SharpDXException always schedules
            // recreation. Other exceptions do so unless recreation is already waiting on the
            // timer.
            if (null != m_rd)
            {
                try
                {
                    // EndRenderWPF may throw exceptions, for example SharpDX.SharpDXException on present when there is no device
                    m_rd.EndRenderWPF();
                }
                catch (Exception e)
                {
                    if (e is SharpDXException)
                        RecreateRenderDeviceWithTimer();
                    else if (m_deviceState != DeviceState.DeviceNotAvailableWaitingCreationOnTimer)
                        RecreateRenderDeviceWithTimer();
                }
            }

            // Delegates queued for after drawing run now. The count is read without the lock, but
            // each dequeue takes it, so entries added meanwhile are picked up in the same loop.
            if (null != m_qDelegateEventsAfterDraw)
            {
                //May not capture actions made on m_processActionQueue
                //Check if there is something on event queue
                bool bDelegatesInQueue = m_qDelegateEventsAfterDraw.Count != 0;
                int iTimes = 0;
                //Check if any notification is pending
                if (bDelegatesInQueue)
                {
                    // On the dispatcher thread, delegates run synchronously through DynamicInvoke.
                    // From another thread they are posted with BeginInvoke and may run after this
                    // method returns.
                    bool bDispatcherThreadAccess = this.Dispatcher.CheckAccess();
                    while (m_qDelegateEventsAfterDraw.Count != 0)
                    {
                        DelegateListEntry deleg;
                        lock (m_qDelegateEventsAfterDraw)
                        {
                            deleg = m_qDelegateEventsAfterDraw.Dequeue();
                        }
                        iTimes++;

                        if (deleg.m_deleg != null)
                        {
                            if (bDispatcherThreadAccess)
                                deleg.m_deleg.DynamicInvoke(deleg.m_aParams);
                            else
                                this.Dispatcher.BeginInvoke(deleg.m_deleg, deleg.m_aParams);
                            // For cursor events, the first parameter is the LineSeriesCursor and
                            // the second is read as PositionChangedEventArgs. If the cursor's X
                            // value no longer equals NewValue, it is updated to NewValue.
                            if (deleg.m_aParams[0] is LineSeriesCursor)
                            {
                                PositionChangedEventArgs pce = deleg.m_aParams[1] as PositionChangedEventArgs;
                                if(pce.Cursor.m_dXValue != pce.NewValue)
                                    pce.Cursor.UpdateValue(pce.NewValue);   //For some reason Cursor's value has been changed while D3D was rendering but before event was bubbled.
                            }
                        }

                        else
                            HandleChartMessage(MessageSeverity.Warning, MessageType.EventSystemError, this, "Sending event by delegate that is null. Skipped the event sending, meaning that some object missed information that might have been important. LC can continue to work, but something has gone wrong.", "");
                    }
                    //Do final sync to dispatcher thread to make sure events are processes (Only really required for deadlock situation where main thread is waiting for finish rendering)
                    if (!bDispatcherThreadAccess)
                    {
                        // Off the dispatcher thread, this blocks until the dispatcher has
                        // processed the posted events, for at most 10 s. A timeout releases the
                        // frame through FinishDrawChartMain and then throws out of the method.
                        System.Threading.ManualResetEvent mre = new System.Threading.ManualResetEvent(false);
                        // The dispatcher runs same-priority posts in order, so mre being set means
                        // the delegates posted earlier have run.
                        this.Dispatcher.BeginInvoke(new Action(() => { mre.Set(); }));
                        if(!mre.WaitOne(10000))
                        {
                            // After a timeout, the event is disposed by a dispatcher call posted
                            // behind the pending Set, so that Set still runs on an undisposed
                            // event.
                            this.Dispatcher.BeginInvoke(new Action(() => { mre.Dispose(); }));
                            lock (m_renderingStateLock)
                            {
                                if (m_renderingState == RenderingState.Drawing)
                                    m_renderingState = RenderingState.DrawingEnabled;
                            }
                            FinishDrawChartMain();
                            throw new Exception("Timeout on thread sync. Main thread did not respond fast enough!");
                        }
                        mre.Dispose();
                    }
                }
            }
            // An error flagged during the frame is handled through m_timerErrorPending, which is
            // set up with 1000 and started.
            if (m_bTimeredErrorPending)
            {
                m_bTimeredErrorPending = false;
                SetupTimer(ref m_timerErrorPending, m_timerErrorPending_Tick, 1000, false);
                m_timerErrorPending.Start();
            }
            // The Drawing state ends here for every path that reaches this point.
            lock (m_renderingStateLock)
            {
                if (m_renderingState == RenderingState.Drawing)
                    m_renderingState = RenderingState.DrawingEnabled;
            }
            if (m_streamOutput != null)
            {
                UpdateOutputStream();
            }
            // The spin lock is released before AfterRendering and ImageDrawnOnChart are raised, so
            // a frame requested from those handlers is not turned away by the held-lock check at
            // the top.
            if (m_spinLockAllowRendering.IsHeld)
            {
                m_spinLockAllowRendering.Exit();
            }
            RaiseEvent(AfterRendering, this, new AfterRenderingEventArgs() { Chart = this });
            m_bTriggerGDIRender = false;
            if (m_bCaptureImage && ImageDrawnOnChart != null)
                ImageDrawnOnChart();
            // A size-changed capture in progress completes here. The flags that
            // FinishDrawChartMain would reset are reset directly. The file is saved with
            // SaveToFile for non-GDI captures, or gets an EMF header correction for EMF GDI
            // output. The capture counts as failed if the file does not exist afterwards.
            if (m_changedSizeCaptureRestoreValues != null)
            {
                if (m_spinLockAllowRendering.IsHeld)
                {
                    m_spinLockAllowRendering.Exit();
                }
                m_bWaitingForFrame = false;
                if (m_renderingState == RenderingState.Drawing)
                    m_renderingState = RenderingState.DrawingEnabled;
                bool bSaveSuccessful = true;
                if (m_changedSizeCaptureRestoreValues.SavingToFile)
                {
                    if (!m_changedSizeCaptureRestoreValues.GDIRendering)
                    {
                        m_bSaveFileSuccess = SaveToFile(m_changedSizeCaptureRestoreValues.FileName, 
                            m_changedSizeCaptureRestoreValues.AntialiasOptions);
                    }
                    else if (Destination.FileEMF == m_destinationGDI)
                    {
                        FixEMFFileHeader(m_changedSizeCaptureRestoreValues.FileName);
                    }

                    if (!File.Exists(m_changedSizeCaptureRestoreValues.FileName))
                    {
                        bSaveSuccessful = false;
                    }
                }       
                // The saved map draw optimization is put back. The saved width, height, margin,
                // update type and timer flag then go to FinishChangedSizeRendering.
                if (m_viewXY != null && m_viewXY.m_map != null)
                {
                    m_viewXY.m_map.m_drawOptimization = m_changedSizeCaptureRestoreValues.RenderingOptimization;
                }
                // The file name is read before FinishChangedSizeRendering runs, for use in the
                // Captured event.
                string strFileName = m_changedSizeCaptureRestoreValues.FileName;
                FinishChangedSizeRendering(m_changedSizeCaptureRestoreValues.Width, m_changedSizeCaptureRestoreValues.Height,
                                                    m_changedSizeCaptureRestoreValues.Margin,
                                                    m_changedSizeCaptureRestoreValues.UpdateType,
                                                    m_changedSizeCaptureRestoreValues.NeedToStartDrawTimer);
                // Captured reports success only when both map tiles and file saving succeeded, and
                // gives error text only when map tile reading failed. This branch returns without
                // the frame statistics of the normal end and without FinishDrawChartMain.
                if (Captured != null)
                {
                    Captured(this, new CaptureEventArgs(bContinueRendering && bSaveSuccessful, strFileName,
                        bContinueRendering ? null : "Map tile reading failed, probably due graph area being negative due margins"));
                }
                return;
            }
            else if (!bContinueRendering)
            {
                // A failed map export without a size-changed capture reports failure through
                // Captured, frees draw data and asks WPF to redraw with InvalidateVisual.
                if (Captured != null)
                {
                    Captured(this, new CaptureEventArgs(bContinueRendering, null, "Map tile reading failed, probably due graph area being negative due margins."));
                }
                FreeAllDrawData(false);
                InvalidateVisual();
                return;
            }
            else
            {
                // Normal end: a last error not yet handled is raised again as a ChartMessage
                // event. The frame time (ticks since iRenderStarted) and the frame count are
                // updated.
                CheckGDIEngine();
                if (!m_bLastErrorHandled && ChartMessage != null)
                    ConstructChartMessageEvent(m_messageSeverityLast, m_messageTypeLast, m_messageTypeLast.ToString(), m_strLastErrorDetails,
                        m_strLastErrorStackTrace, this, m_objLastErrorSource, m_dateTimeLastError);
                m_bRenderingDX = false;
                HighqualityFontConflictCheck();
                m_iLastFrameTime = TickDifference(GetTickCount(), iRenderStarted);
                m_lFrameCount++;
                // Only here is the requested frame marked as done.
                m_bRenderingPending = false;
            }
            FinishDrawChartMain();
        }

        /// <summary>
        /// Resets the frame state flags and releases the rendering lock at the end of a frame.
        /// </summary>
        private void FinishDrawChartMain()
        {
            // Shared exit for DrawChartMain. It clears the pending-resize and frame-wait flags,
            // returns Drawing to DrawingEnabled, and releases the spin lock only when it is held,
            // so it can be called on any exit whether or not the lock was taken.
            m_bResizePending = false;
            m_bWaitingForFrame = false;
            if (m_renderingState == RenderingState.Drawing)
                m_renderingState = RenderingState.DrawingEnabled;
            if (m_spinLockAllowRendering.IsHeld)
            {
                m_spinLockAllowRendering.Exit();
            }
            // Each exit through here re-evaluates the ViewXY auto-fit timer, including exits from
            // frames that were skipped.
            if (m_chartType == ActiveView.ViewXY)
                RefreshAutoFitTimerStatusForViewXY();
        }
    }
    #endregion //LanneRen
}

/*
 * Drives one render pass of the chart control. RenderFrame takes a non-blocking spin lock and runs
 * a chain of early-exit checks inside a do/while(false) block. It then works out the license
 * status and frame pacing, and draws either through a GDI path or through m_rd between
 * StartDrawingFrame and EndDrawingFrame. Every break in that block lands on a shared tail that
 * clears m_bResizePending and m_bWaitingForFrame, puts m_renderingState back from Drawing to
 * DrawingEnabled and releases the lock. Tick values from GetTickCount and GetTickDifference feed
 * both the license grace periods and the frame limiter. After drawing, queued events go to the WPF
 * dispatcher and export results are saved and reported.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ElvaRo.WPF.ChartingMVVM
{
    using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;
    public sealed partial class LightningChart :
        System.Windows.Controls.ContentControl,
        System.Windows.IWeakEventListener,
        ElvaRo.WPF.ChartingMVVM.IChartNode,
        ElvaRo.WPF.ChartingMVVM.IChartNodeInt,
        System.IDisposable
    {
        #region Inherited Methods
        /// <summary>
        /// Renders at most one frame per call and never waits for another caller: a call that finds
        /// the render lock held returns at once. Results are reported through chart messages, the
        /// capture callback and events rather than a return value. Exceptions from the GDI path and
        /// the dispatcher timeout can still leave this method.
        /// </summary>
        private void RenderFrame()
        {
            // m_bRenderingPending is set before any check and cleared only at the end of a
            // completed pass, so a pass that stops early leaves it true.
            m_bRenderingPending = true;
            // m_bUsedOITBlending is reset on each call; it is read after the first EndDrawingFrame
            // to decide whether the order-independent transparency pass runs.
            m_bUsedOITBlending = false;
            // Another pass holds the lock, or an earlier one left it held. When the device is not
            // in DeviceAvailable state, the lock is released here so a later call can enter, and
            // an occluded device also starts data recovery; either way this call draws nothing.
            if (m_spinLockAllowRendering.IsHeld)
            {
                if (m_deviceState != DeviceState.DeviceAvailable)
                {
                    m_spinLockAllowRendering.Exit();
                    if (m_deviceState == DeviceState.DeviceAvailableOccluded)
                    {
                        BeginDataRecovery();
                    }
                }
                return;
            }

            // SpinLock.TryEnter without a timeout makes a single attempt, so contention makes this
            // call return instead of spinning. The catch covers exceptions TryEnter itself can
            // raise, such as a recursive entry when owner tracking is on; the call then returns
            // without drawing.
            try
            {
                bool lockTaken = false;
                m_spinLockAllowRendering.TryEnter(ref lockTaken);
                if (!lockTaken)
                {
                    return;
                }
            }
            catch
            {
                return;
            }

            // The do/while(false) block lets every check below leave with break and still reach
            // the cleanup after the loop. The two return statements further down skip that cleanup
            // and do their own.
            do
            {
                // A disposed or disposing chart only logs a warning carrying the current stack
                // trace, which points to the caller that asked for the draw.
                if (m_bDisposed || m_bDisposing)
                {
                    string strTrace_DispObjAct = new System.Diagnostics.StackTrace().ToString();
                    HandleChartMessage(MessageSeverity.Warning, MessageType.DisposedObjectAction, this, "", strTrace_DispObjAct, false);
                    break;
                }
                CheckBeginUpdateDuration();
                // Frames requested while the constructor runs, or while a begin/end update block
                // is open (count not 0), are dropped. No retry is scheduled here, so another
                // render request is needed afterwards.
                if (m_bConstructorRunning)
                {
                    break;
                }
                if (m_iBeginEndUpdateCount != 0)
                {
                    break;
                }
                // With AsyncTimer pacing, a frame already waits for its timer (started further
                // down), so further calls are dropped. An export skips this wait so it is not held
                // up by the timer.
                if (m_bWaitingForRefresh) //another frame is waiting for display timer event
                {
                    if (!m_bExporting)//wait until display timer tick
                    {
                        break;
                    }
                }
                // This read happens outside m_renderingStateLock; the state is checked again and
                // switched to Drawing under the lock further down.
                if (m_renderingState == RenderingState.Drawing)
                {
                    break;
                }
                // Creating the engine, whether because creation is pending or after occlusion,
                // also sets m_bIsDPIAwarenessHasChanged, so the full DPI step below follows in the
                // same pass.
                if (m_bDeviceCreatePending || m_deviceState == DeviceState.DeviceAvailableOccluded)
                {
                    engineInit();
                    m_bIsDPIAwarenessHasChanged = true;
                }

                // Reads the system DPI, calls amxku and marks a resize, so the ResetToB0 step
                // later in the pass runs with the new size.
                if (m_bIsDPIAwarenessHasChanged) //full reinitialization required
                {
                    m_bIsDPIAwarenessHasChanged = false;
                    DpiHelper.UpdateDpiFromSystem();
                    amxku();
                    m_bResizePending = true;
                }
                if (m_bPixelOffsetRequired) //Need to validate settings which are dependent from dll capabilities
                {
                    applyPixelAlignmentOffset();
                }
                // The options request GDI rendering only through
                // m_renderOptions.m_renderOptionsViewXY.m_bGDIRendering; with either options
                // object missing this stays false. m_bTriggerGDIRender can still select the GDI
                // path below.
                bool bWillUseGDIRendering = false;
                if (m_renderOptions != null)
                {
                    if (m_renderOptions.m_renderOptionsViewXY != null)
                    {
                        bWillUseGDIRendering = m_renderOptions.m_renderOptionsViewXY.m_bGDIRendering;
                    }
                }
                //Check the license in use  
                ElvaRo.Common.InternalEnums.Destination licenseToUse;
                int status;
                // _CheckLicense supplies status. A failing check starts a grace period once,
                // stamped with the current tick. A later passing check ends it, so the next
                // failure starts a fresh 4000 ms window.
                if (!_CheckLicense(out status))
                {
                    if (!m_bCheckLicenseDelayed)
                    {
                        // Mark start of counting 4s till unlicensed rendering:
                        m_bCheckLicenseDelayed = true;
                        m_iLicenseDelayedRenderingStarted = GetTickCount();
                    }
                }
                else m_bCheckLicenseDelayed = false;

                // This local takes the license object's Status, or 0 when there is no license
                // object; despite its m_ prefix it lives only for this call.
                int m_iRenderingLicensePresent = m_license != null ? m_license.Status : 0;

                // Inside the grace period the frame draws as licensed (present 1, status 0). Once
                // GetTickDifference reports more than 4000 ms, status is overwritten with WM_PAINT
                // and a warning is raised on each frame after that.
                if (m_bCheckLicenseDelayed) // Counting 4s till unlicensed rendering:
                {
                    if (GetTickDifference(GetTickCount(), m_iLicenseDelayedRenderingStarted) > 4000) // if 4s elapsed in counting of unlicensed rendering
                    {
                        lock (amxai)
                        {
                            status = WM_PAINT;
                            HandleChartMessage(MessageSeverity.Warning, MessageType.LicensingError, "LightningChart", String.Format(C_LICERR_UNLICENSED, _iAlfUpdateErrorLevel), "", false);
                        }
                    }
                    else // Render the instance with temporary evaluation license
                    {
                        m_iRenderingLicensePresent = 1;
                        status = 0;
                    }
                }

                // A status of 0 is still demoted when _iAlfUpdateErrorLevel is nonzero and no
                // license update is awaited; the level is formatted into the error text.
                if (!m_bWaitingForLicenseUpdate && status == 0 && _iAlfUpdateErrorLevel != 0)
                {
                    lock (amxai)
                    {
                        status = WM_PAINT;
                        HandleChartMessage(MessageSeverity.RecoverableError, MessageType.LicensingError, "LightningChart", String.Format(C_LICERR_UNLICENSED_DURING_EXECUTION, _iAlfUpdateErrorLevel), "", false);
                    }
                }

                // While a license update is awaited, status is replaced after 4000 ms, as above.
                // Before that, a status equal to FeatureNumberTraderPro is turned into 0 so the
                // frame draws with a temporary license. For example, 1500 ms into the wait the
                // frame draws; at 4200 ms the first test has already replaced status and the
                // second no longer matches.
                if (m_bWaitingForLicenseUpdate)
                {
                    if (GetTickDifference(GetTickCount(), m_iLicenseWaitStarted) > 4000)
                    {
                        lock (amxai)
                        {
                            status = WM_PAINT;
                            HandleChartMessage(MessageSeverity.Warning, MessageType.LicensingError, "LightningChart", String.Format(C_LICERR_UNLICENSED, _iAlfUpdateErrorLevel), "", false);
                        }
                    }
                    if (status == FeatureNumberTraderPro && GetTickDifference(GetTickCount(), m_iLicenseWaitStarted) < 4000)      // if timeout is not ready when user has trader pro license, allow to run with temp license
                    {
                        status = 0;
                    }
                }
                // The destination starts as m_destinationGDI and is forced to Form when the
                // options request GDI rendering. Print and file destinations therefore apply only
                // to a GDI pass started through m_bTriggerGDIRender.
                licenseToUse = m_destinationGDI;
                if (bWillUseGDIRendering)
                {
                    licenseToUse = ElvaRo.Common.InternalEnums.Destination.Form;
                }
                // The clear color defaults to black unless a background fill exists. It becomes
                // the GDI engine's ClearingColor, while the m_rd pass below clears with the
                // background color or white.
                m_iColorRenderDeviceClear = ElvaRo.RenderingDefinitions.ColorRD.Black.ToArgb();
                if (m_fillBackground != null) m_iColorRenderDeviceClear = m_fillBackground.m_color.ToArgb();
                // m_bUseGDI is reset on each pass and set again only when the round-view GDI
                // engine is ready.
                m_bUseGDI = false; //init

                //Can GDI-drawing be performed
                if (bWillUseGDIRendering || m_bTriggerGDIRender)
                {
                    //Test rendering is licensed
                    if (m_license.Status > 0 && status <= 2 && m_activeView != null)
                    {
                        // A view without an owning chart gets its sub-node owners set to this
                        // chart before drawing.
                        if (m_activeView.m_chart == null)
                        {
                            m_activeView.SetSubNodeOwners(this);
                        }

                        // A pending resize that ResetToB0 cannot apply ends the pass. Otherwise
                        // the stored resize size follows the client size, and assets are released
                        // before the GDI draw.
                        if (m_bResizePending && ResetToB0(m_iResizeWidth, m_iResizeHeight) == false)
                        {
                            break;
                        }
                        m_iResizeWidth = m_iClientSizeW;
                        m_iResizeHeight = m_iClientSizeH;
                        ReleaseAssets(true);

                        // This is the XY GDI branch. It always ends the pass with break, so the
                        // m_rd drawing further down does not run for it.
                        if (m_chartType == ActiveView.ViewXY && m_viewXY != null)
                        {
                            // Without at least one X axis and one Y axis nothing is drawn. The
                            // trigger, the rendering state and the effect count are still reset,
                            // and the capture callback still fires, as after a finished GDI pass.
                            if (m_viewXY.m_listXAxes == null || m_viewXY.m_listXAxes.Count < 1 || m_viewXY.m_listYAxes == null || m_viewXY.m_listYAxes.Count < 1)
                            {
                                m_bTriggerGDIRender = false;
                                lock (m_renderingStateLock)
                                {
                                    m_renderingState = RenderingState.DrawingEnabled;
                                }
                                m_iActiveEffectCount = 0;
                                if (m_bCaptureImage && amxdm != null) amxdm.Invoke();
                                break;
                            }

                            // For a Print destination the view margins are saved and the print
                            // rectangle becomes the client size; the finally block below restores
                            // them whether or not drawing throws.
                            if (licenseToUse == ElvaRo.Common.InternalEnums.Destination.Print)
                            {
                                SaveViewMarginsForPrint();
                                UsePrintRectAsClientSize();
                            }

                            // The ChartItemBinding is reused while the destination and file name
                            // are unchanged; a change in either creates a new one.
                            if (m_dcGDI == null || m_dcGDI.Item != licenseToUse || m_dcGDI.Text != m_strDestinationGDIFilename)
                            {
                                m_dcGDI = new ChartItemBinding(this, licenseToUse, m_strDestinationGDIFilename);
                            }
                            try
                            {
                                DoRenderingJobs(m_dcGDI);
                            }
                            catch (Exception ex)
                            {
                                // Only a ChartException of type CancelSVGRendering is handled
                                // here: amxpc is called, the file at m_strDestinationGDIFilename
                                // is deleted and the pass ends. Any other exception leaves
                                // RenderFrame once the finally block has run.
                                if (ex is ChartException)
                                {
                                    if ((ex as ChartException).ExceptionInfo.ChartMessageInfo.MessageType == MessageType.CancelSVGRendering)
                                    {
                                        amxpc(this, this, 0, "");
                                        ChartTools.TryDelete(m_strDestinationGDIFilename);
                                        lock (m_renderingStateLock)
                                        {
                                            m_renderingState = RenderingState.DrawingEnabled;
                                        }

                                        m_iActiveEffectCount = 0;
                                        break;
                                    }
                                    else
                                    {
                                        throw;
                                    }
                                }
                                else
                                {
                                    throw;
                                }
                            }
                            finally
                            {
                                // RestoreAfterPrint is called only on the license kind for which SaveViewMarginsForPrint and
                                // UsePrintRectAsClientSize were called above. The GDI trigger is cleared whether or
                                // not amyaf threw.
                                if (licenseToUse == ElvaRo.Common.InternalEnums.Destination.Print)
                                {
                                    RestoreAfterPrint();
                                }
                                m_bTriggerGDIRender = false;
                                // When an image capture is requested, the capture callback amxdm
                                // fires after every XY GDI attempt, including one that throws,
                                // before assets are released.
                                if (m_bCaptureImage && amxdm != null) amxdm.Invoke();
                                ReleaseAssets(true);
                            }
                            m_iActiveEffectCount = 0;
                            break;
                        }
                        else if (m_activeView is ElvaRo.WPF.ChartingMVVM.Views.ViewRound.ViewRoundBase) //View without 3D acceleration
                        {
                            // This is the round-view branch. Unlike the XY branch it does not
                            // break, so the pass goes on into the m_rd path with m_bUseGDI set.
                            // Print margins are saved here the same way as in the XY branch.
                            if (licenseToUse == ElvaRo.Common.InternalEnums.Destination.Print)
                            {
                                SaveViewMarginsForPrint();
                                UsePrintRectAsClientSize();
                            }
                            // The GDI engine is created and initialized with this frame's render
                            // parameters on first use. After that it is only pointed at the
                            // current file name and destination.
                            if (m_reGDI == null)
                            {
                                m_reGDI = new ElvaRo.RenderingEngines.Gdi.RenderingEngineGDI(this, licenseToUse, m_strDestinationGDIFilename);
                                ElvaRo.RenderingDefinitions.EngineInitSettings rendererDevice = UpdateRenderParametersForThisFrame();
                                m_reGDI.Initialize(this, rendererDevice);
                                // Inside this branch the view is always a ViewRoundBase, so clip
                                // optimization is switched off.
                                m_reGDI.AllowClipOptimization = !(m_activeView is ElvaRo.WPF.ChartingMVVM.Views.ViewRound.ViewRoundBase);
                            }
                            else
                            {
                                m_reGDI.fileName = m_strDestinationGDIFilename;
                                m_reGDI.destination = licenseToUse;
                            }
                            m_reGDI.ClearingColor = m_iColorRenderDeviceClear;
                            // PrintOffset takes the origin of m_rectForVectorPrint and is set on
                            // every pass, whatever the destination.
                            m_reGDI.PrintOffset = new ElvaRo.RenderingDefinitions.PointFloat(m_rectForVectorPrint.X, m_rectForVectorPrint.Y);
                            // A triggered GDI pass reinitializes the existing engine. If the
                            // engine then reports that it is not usable, a
                            // RenderDeviceCreateFailed ChartException is thrown out of
                            // RenderFrame.
                            if (m_bTriggerGDIRender)
                            {
                                m_reGDI.ReInit();
                            }
                            if (!m_reGDI.Usable)
                            {
                                throw new ChartException(this, MessageType.RenderDeviceCreateFailed, "LightningChart", true);
                            }
                            m_bUseGDI = true;
                        }
                        // A pass that is not licensed for GDI, or that has no active view, skips
                        // this whole block and renders through m_rd.
                        ReleaseAssets(true);
                    }
                }
                EnableOrDisableGDI();
                // This tick marks the start of the frame. It drives frame pacing, becomes
                // m_iLastFrameTick once drawing begins, and is the base for m_iLastFrameTime.
                int iRenderDeviceUpdated = GetTickCount();
                bool bEvaluationText = false;
                // The device state checks, frame pacing and the switch to Drawing run under
                // m_renderingStateLock, so no other holder of that lock sees the state between the
                // checks and the switch. A break inside the lock statement still releases the
                // lock.
                lock (m_renderingStateLock)
                {
                    // An occluded device gets 10 ms, then GetDeviceState is probed: a nonzero code
                    // ends the pass, and 0 marks the device available again. With m_rd null the
                    // state stays occluded and the pass continues.
                    if (m_deviceState == DeviceState.DeviceAvailableOccluded)
                    {
                        ChartTools.Sleep(10);
                        //If the wait elapsed while device loose state, try to create engine again.
                        if (m_rd != null)
                        {
                            if (m_rd.GetDeviceState().Code != 0)
                            {
                                break;
                            }
                            else
                            {
                                m_deviceState = DeviceState.DeviceAvailable;
                            }
                        }
                    }
                    // Device recreation is left to a 500 ms timer handled by timeFire_ResizeEnd.
                    // The timer is created once and started if it is stopped, and this pass ends
                    // after the engine error check.
                    if (m_deviceState == DeviceState.DeviceNotAvailableWaitingCreationOnTimer)
                    {
                        if (m_timerRenderDeviceRecreater == null)
                        {
                            CreateTimer(ref m_timerRenderDeviceRecreater, new EventHandler(timeFire_ResizeEnd), 500, true);
                        }
                        if (!ChartTools.IsTimerEnabled(m_timerRenderDeviceRecreater))
                        {
                            m_timerRenderDeviceRecreater.Start();
                        }
                        m_iActiveEffectCount = 0;
                        ShowEngineErrorIfNeeded();
                        break;
                    }
                    // The frame interval comes from m_iChartCheckIntervalMs and is 0 when no
                    // options exist, which turns pacing off.
                    int framelimiterChartSide = 0;

                    ElvaRo.Common.InternalEnums.FRLimitTypesInt frameWaitMethod = m_eFpsLimitType;

                    if (m_renderOptions != null)
                    {
                        framelimiterChartSide = m_renderOptions.m_iChartCheckIntervalMs;
                    }
                    //If running on evaluation, use the evaluation frame limiter:
                    if (m_iRenderingLicensePresent == 1 && status == 2 && !m_license.NoDebugOrDesignerRestrictionWhenDeploymentKeyAndNoDeveloperLicense)
                    {
                        // Evaluation pacing applies when the present value is 1 and status is 2,
                        // unless the deployment-key flag lifts debug and designer restrictions. It
                        // replaces both the wait method and the interval and turns on the
                        // evaluation text.
                        frameWaitMethod = m_iLicenseProblemLimitType;
                        framelimiterChartSide = m_iLicenseProblemFrameInterval;
                        bEvaluationText = true;
                    }
                    // Measure how long it was since last frame
                    m_iLastError += (m_iIndendedNextTick == 0 ? 0 : GetTickDifference(iRenderDeviceUpdated, m_iIndendedNextTick));
                    // m_iLastError adds up how late each frame started against its intended tick,
                    // clamped to -500..500 ms, and is subtracted from the next wait. The first
                    // pass adds nothing because m_iIndendedNextTick is still 0.
                    m_iLastError = Math.Min(m_iLastError, 500);
                    m_iLastError = Math.Max(m_iLastError, -500);
                    m_iIndendedNextTick = m_iLastFrameTick + framelimiterChartSide;
                    // Example with an interval of 33: last frame at tick 1000, now 1010 and error
                    // 0 give an intended tick of 1033 and a wait of 23 ms. If the next pass comes
                    // at 1040 against that 1033, the error becomes 7. With the last frame at 1010,
                    // the new intended tick is 1043 and the wait is 1043 - 1040 - 7 = -4, so there
                    // is no wait.
                    int iTimeToWaitBeforeNextFrameStart = GetTickDifference(m_iIndendedNextTick, iRenderDeviceUpdated) - m_iLastError;
                    m_iLastFrameTime = 0; // because if we don't wait for the next frame, our measurement becomes incorrect.

                    // Wait for the next frame to begin
                    bool bTooFrequentRenderProhibited = (framelimiterChartSide <= 0 || 0 >= iTimeToWaitBeforeNextFrameStart);
                    // No wait happens when pacing is off (interval 0 or less) or when the computed
                    // wait is not positive; exports never wait either.
                    if (!bTooFrequentRenderProhibited)
                    {
                        if (!m_bExporting)
                        {
                            if (iTimeToWaitBeforeNextFrameStart < 0)
                            {
                                iTimeToWaitBeforeNextFrameStart = framelimiterChartSide;
                            }
                            // A wait longer than one interval, which a negative error can produce,
                            // is not honoured: the frame draws at once. Example: with interval 33
                            // and error -10, 3 ms to go gives 13 and a sleep of 13 ms, while 30 ms
                            // to go gives 40 and no wait.
                            if (iTimeToWaitBeforeNextFrameStart <= framelimiterChartSide)
                            {
                                // Sync blocks this thread for the wait and then draws in the same
                                // call.
                                if (frameWaitMethod == ElvaRo.Common.InternalEnums.FRLimitTypesInt.Sync)
                                {
                                    if (!bTooFrequentRenderProhibited) ChartTools.Sleep(iTimeToWaitBeforeNextFrameStart);
                                }
                                else if (frameWaitMethod == ElvaRo.Common.InternalEnums.FRLimitTypesInt.AsyncTimer)
                                {
                                    // AsyncTimer ends this pass instead. m_bWaitingForRefresh
                                    // makes later calls stop at the check near the top, and a
                                    // timer is created with the wait as its interval and handled
                                    // by ResizeTimerTimeout.
                                    m_bWaitingForRefresh = true;
                                    CreateTimer(ref m_tDrawTimer, new EventHandler(ResizeTimerTimeout), iTimeToWaitBeforeNextFrameStart, false);
                                    m_tDrawTimer.Start();
                                    ShowEngineErrorIfNeeded();
                                    break;
                                }
                            }
                        }
                    }

                    // The pass ends and the engine error text is refreshed on any of these: a
                    // disabled or busy rendering state, a failed device or invalid session,
                    // missing options, device type None, a disposing m_rd, or an open update
                    // block. Otherwise the state becomes Drawing while the lock is still held.
                    if (m_renderingState == RenderingState.DrawingDisabled || m_renderingState == RenderingState.Drawing || m_renderingState == RenderingState.DrawingDisabledByResize || m_deviceState == DeviceState.DeviceNotAvailableSessionInvalid || m_deviceState == DeviceState.DeviceNotAvailableDrawError || m_renderOptions == null || m_renderOptions.m_deviceType == RendererDeviceType.None || (m_rd != null && m_rd.IsDisposing) || 0 < m_iBeginEndUpdateCount)
                    {
                        m_iActiveEffectCount = 0;
                        ShowEngineErrorIfNeeded();
                        break;
                    }
                    RemoveEngineErrorText();
                    m_renderingState = RenderingState.Drawing;
                }
                // bRenderDone turns false only in the map tile step during an export. bCantEdit is
                // false only while a frame opened by StartDrawingFrame is still open, which tells
                // the catch below to close it.
                bool bRenderDone = true, bCantEdit = true;

                try
                {
                    // A missing or invalid m_rd starts data recovery and ends this pass with the
                    // state back at DrawingEnabled. The capture callback still fires when a
                    // capture is requested.
                    if (m_rd == null || false == m_rd.IsValidDevice())
                    {
                        BeginDataRecovery(); // must continue rendering to ensure that device loosing will be detected, if renderer not created fully.
                        lock (m_renderingStateLock)
                        {
                            m_renderingState = RenderingState.DrawingEnabled;
                            m_iActiveEffectCount = 0;
                        }
                        if (m_bCaptureImage && amxdm != null) amxdm.Invoke();
                        break;
                    }

                    //Stop timer if it is ticking
                    if (ChartTools.IsTimerEnabled(m_timerRenderDeviceRecreater))
                    {
                        // Once the device is valid, the recreation timer started by an earlier
                        // pass is no longer needed.
                        m_timerRenderDeviceRecreater.Stop();
                    }

                    // When amxhl is null or m_rd is not ready for drawing, the pass ends without
                    // any message being reported.
                    if (amxhl == null || false == m_rd.IsReadyForDrawing())
                    {
                        lock (m_renderingStateLock)
                        {
                            m_renderingState = RenderingState.DrawingEnabled;
                        }
                        m_iActiveEffectCount = 0;
                        break;
                    }

                    // The m_rd path applies a pending resize the same way as the GDI path; a
                    // failed ResetToB0 ends the pass, and m_bResizePending is still cleared after
                    // the loop.
                    if (m_bResizePending && ResetToB0(m_iResizeWidth, m_iResizeHeight) == false)
                    {
                        lock (m_renderingStateLock)
                        {
                            m_renderingState = RenderingState.DrawingEnabled;
                        }
                        break;
                    }
                    // A client size of 1 pixel or less is recomputed from the control's
                    // ActualWidth and ActualHeight through UpdateRenderSize. If it is still that
                    // small, for example a collapsed control with width 0, the pass ends.
                    if (m_iClientSizeW <= 1 || m_iClientSizeH <= 1)
                    {
                        UpdateRenderSize((int)base.ActualWidth, (int)base.ActualHeight);
                    }
                    if (m_iClientSizeW <= 1 || m_iClientSizeH <= 1)
                    {
                        m_iActiveEffectCount = 0;
                        lock (m_renderingStateLock)
                        {
                            m_renderingState = RenderingState.DrawingEnabled;
                        }
                        break;
                    }

                    m_iResizeWidth = m_iClientSizeW;
                    m_iResizeHeight = m_iClientSizeH;

                    // *** Pre-processing for automatic map tile fetching
                    if (m_chartType == ActiveView.ViewXY)
                        if (m_viewXY != null)
                    {
                            if (m_viewXY.m_map != null)
                            {
                                if (_featureNumbers != null)
                                {
                                    // The tile step runs only when feature entry 9 is set and the
                                    // map type is Off. Map data and rendering data are updated and
                                    // axis ranges adjusted for aspect ratio, and that result is
                                    // ORed into m_bRefreshDrawData so a refresh already requested
                                    // stays set.
                                    if (_featureNumbers[9] > 0)
                                    {
                                        if (m_viewXY.m_map.m_mapType == Maps.Map.MapType.Off)
                                        {
                                            UpdateMapData();
                                            UpdateMapRenderingData();
                                            m_viewXY.m_map.m_bRefreshDrawData |= UpdateAspectRatioAxisRanges();

                                            // *** Map fetcher scans the map content: ***
                                            bool bJustStarted = m_viewXY.m_map.CreateTiles(m_iClientSizeW, m_iClientSizeH);
                                            // During an export, a tile load still in progress ends
                                            // the pass without drawing. When CreateTiles returns
                                            // false, the render is marked as not done, and that is
                                            // reported through the capture event below.
                                            if (m_viewXY.m_map.TileLoadingInProgress && m_bExporting)
                                            {
                                                break;
                                            }

                                            if (!bJustStarted && m_bExporting)
                                            {
                                                bRenderDone = false;
                                            }
                                        }
                                    }
                                }
                            }
                        }

                    // m_iLastFrameTick moves only here, so passes that ended earlier do not shift
                    // the base of frame pacing.
                    m_iLastFrameTick = iRenderDeviceUpdated;

                    // The full-area rectangle is made once, at the client size current when it is
                    // first needed, and kept for later passes.
                    if (m_ddFillWholeArea == null)
                    {
                        m_rd.MakeRectangle(new ElvaRo.RenderingDefinitions.RectangleRD(0, 0, m_iClientSizeW, m_iClientSizeH), 0.0d, ElvaRo.RenderingDefinitions.ColorRD.White, ElvaRo.RenderingDefinitions.ColorRD.White, ref m_ddFillWholeArea);
                    }

                    ResetToB0Fallback(m_iClientSizeW, m_iClientSizeH);

                    // BeforeRendering handlers (amxew) receive the control's ActualWidth and
                    // ActualHeight truncated to int, not the DPI-scaled client size. The update
                    // count is raised around the call, and any exception from a handler is
                    // swallowed so it cannot stop the frame.
                    if (amxew != null)
                    {
                        BeforeRenderingEventArgs bres = new BeforeRenderingEventArgs();
                        bres.Chart = this;
                        m_iBeginEndUpdateCount++;
                        try
                        {
                            bres.Height = (int)base.ActualHeight;
                            bres.Width = (int)base.ActualWidth;
                            amxew(this, bres);
                        }
                        catch { }
                        m_iBeginEndUpdateCount--;
                    }

                    // When m_rd reports that FPU precision is not preserved, the FPU is set back
                    // to a 53-bit mantissa, the precision that double arithmetic needs.
                    if (!m_rd.IsFpuPrecisionPreserved())
                    {
                        ElvaRo.RenderingEngine9.FPUControl.SetFPUPrecision(ElvaRo.RenderingEngine9.FPUControl.FPUPrecision.Mantissa53);
                    }

                    // BeginRenderWPF is paired with EndRenderWPF after the try block. When m_rd is
                    // no longer ready, the pass ends here and EndRenderWPF is not reached.
                    if (m_rd.IsReadyForDrawing()) //Rendering context exists for chart?
                    {
                        m_rd.BeginRenderWPF(m_iClientSizeW, m_iClientSizeH);
                    }
                    else
                    {
                        lock (m_renderingStateLock)
                        {
                            m_renderingState = RenderingState.DrawingEnabled;
                        }

                        break;
                    }
                    // Stencil and depth testing are switched off before the frame starts. amxec
                    // stays true from here until a completed pass clears it near the end.
                    m_bContainsBitmaps = false;
                    m_rd.DisableStencil();
                    m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.ZEnable, false);

                    amxec = true;

                    m_rd.StartDrawingFrame(true);
                    bCantEdit = false;  // clearing bit given: if we crash now we have the freedom to continue. 

                    // The render target is cleared to the background fill color, or to white when
                    // no fill exists.
                    if (m_fillBackground != null)
                    {
                        m_rd.Clear(m_fillBackground.m_color, 1.0f, 0);
                    }
                    else
                    {
                        m_rd.Clear(ElvaRo.RenderingDefinitions.ColorRD.White, 1.0f, 0);
                    }

                    m_iActiveEffectCount = 0; //resets these each loop and may set them

                    string strMissingLicText = null;
                    bool bDrawMissingLic = false;
                    // View content is drawn only when the present value is above 0 and feature
                    // numbers and a license object exist. On top of that, status must be 0, the
                    // evaluation text must be on, or the deployment-key flag must be set.
                    // Otherwise no view content is drawn in this block.
                    if (m_iRenderingLicensePresent > 0 && _featureNumbers != null && m_license != null)
                    {
                        if (status == 0 || bEvaluationText || m_license.NoDebugOrDesignerRestrictionWhenDeploymentKeyAndNoDeveloperLicense)
                        {
                            bDrawMissingLic = true;
                            byte[] features = _featureNumbers;
                            // These counts are taken from m_view3D for every view type, not only
                            // for the 3D view.
                            bool bHas3DSeries = (m_view3D.GetAll3DSeries().Count > 0) || m_view3D.GetAllInteractiveObjects().Count > 0;
                            bool bHasVolumes = m_view3D.m_listVolumeModels.Count > 0;
                            // The 3D view is drawn with Gouraud shading when feature entry 10 or
                            // 17 is set, and a text key names the part still missing. Example:
                            // entry 10 at 0 and entry 17 at 1 with 3D series present draws the
                            // frame and sets WPFLicErrStringSerie3D. With both entries at 0
                            // nothing is drawn, and the key depends on which of 3D series and
                            // volumes exist.
                            if (m_chartType == ActiveView.View3D)
                            {
                                if (features[10] > 0 || features[17] > 0)
                                {
                                    m_activeView3D = m_view3D;
                                    amxri();
                                    m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.ShadeMode, ElvaRo.Common.InternalExtensions.InternalExtensions.ToEngineShadeMode(ShadeMode.Gouraud));
                                    if (features[10] < 1)
                                    {
                                        if (bHas3DSeries)
                                        {
                                            strMissingLicText = "WPFLicErrStringSerie3D";
                                        }
                                    }
                                    else
                                    {
                                        if (features[17] < 1)
                                        {
                                            if (bHasVolumes)
                                            {
                                                strMissingLicText = "LICErrStringVolumesSerie";
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    if (bHas3DSeries && bHasVolumes)
                                    {
                                        strMissingLicText = "LICErrString3D_CHARTTYPE_NOT_DE";
                                    }
                                    else
                                    {
                                        if (bHas3DSeries)
                                        {
                                            strMissingLicText = "LICErrStringSeries3D";
                                        }
                                        else if (bHasVolumes)
                                        {
                                            strMissingLicText = "LICErrStringVolumesSerie";
                                        }
                                    }
                                }
                            }
                            else if (m_chartType == ActiveView.ViewXY)
                            {
                                // The XY view is drawn through amxuv when entry 8 or 9 is set. The
                                // += on a null string yields just the key, because C# treats null
                                // as empty in concatenation. With neither entry set nothing is
                                // drawn, and the key shows whether 2D series, map content or both
                                // are present.
                                bool bIs2D = (m_viewXY.GetAll2DSeries().Count > 0);
                                // Map content counts when the map type is not Off or when any tile
                                // layer exists.
                                bool bIsMap = ((m_viewXY.m_map.m_mapType != Maps.Map.MapType.Off) || (m_viewXY.m_map.m_listTileLayers.Count > 0));

                                // A map flagged with a faulty chart size is zoomed to fit before
                                // the feature test, so this happens even when the XY content is
                                // not drawn.
                                if (m_viewXY.m_map.m_bChartHasFaultySize)
                                {
                                    m_viewXY.ZoomToFit();
                                }

                                if (features[8] > 0 || features[9] > 0)
                                {
                                    amxuv();
                                    m_viewXY.m_enumFreeDrawDataTypeTarget = ElvaRo.Common.InternalEnums.FreeDrawDataTypeTarget.None;
                                    if (features[8] < 1)
                                    {
                                        if (bIs2D)
                                        {
                                            strMissingLicText += "LICErrStringSeries2D";
                                        }
                                    }
                                    else
                                    {
                                        if (features[9] < 1)
                                        {
                                            if (bIsMap)
                                            {
                                                strMissingLicText += "LICErrStringMaps";
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    if ((bIs2D) && (bIsMap))
                                    {
                                        strMissingLicText = "LICErrString2D_and_Maps";
                                    }
                                    else
                                    {
                                        if (bIs2D)
                                        {
                                            strMissingLicText = "LICErrStringSeries2D";
                                        }
                                        else if (bIsMap)
                                        {
                                            strMissingLicText = "LICErrStringMaps";
                                        }
                                    }
                                }
                            }
                            else if (m_chartType == ActiveView.ViewPolar)
                            {
                                // The Polar, Smith and Pie3D views each depend on a single feature
                                // entry. When it is set, the view is drawn through its own method;
                                // otherwise only its title key is recorded as missing. A chart
                                // type outside the five handled here draws nothing in this block.
                                if (features[13] > 0)
                                {
                                    DrawPie();
                                }
                                else
                                {
                                    strMissingLicText = "LIC_Title_viewPolar";
                                }
                            }
                            else if (m_chartType == ActiveView.ViewSmith)
                            {
                                if (features[FeatureNumberViewSmith] > 0)
                                {
                                    m_imagingThread_DoEventsRound();
                                }
                                else
                                {
                                    strMissingLicText = "LIC_Title_viewSmith";
                                }
                            }
                            else if (m_chartType == ActiveView.ViewPie3D)
                            {
                                if (features[FeatureNumberViewPie3D] > 0)
                                {
                                    m_activeView3D = m_viewPie3D;
                                    RenderViewPie3D();
                                }
                                else
                                {
                                    strMissingLicText = "LIC_Title_viewPie3D";
                                }
                            }
                            m_rd.EnableAntiAlias(false);//There shouldnt be anything to draw after this point
                        }
                    }

                    //Check chart zoomrect state
                    bool bZoomRectEnabled = m_rd.ZoomRectEnabled;
                    // In an OIT pass of the 3D view, XY drawing and the floating message are left
                    // to the second frame below; in every other pass they are drawn here.
                    if (!m_bUsedOITBlending || m_chartType != ActiveView.View3D)
                    {
                        m_rd.InitializeXYDraw();
                        ShowFloatingMessage(bDrawMissingLic, m_iRenderingLicensePresent, status, strMissingLicText, bEvaluationText);
                    }

                    // The effect timer runs only while some drawing step in this pass set m_iActiveEffectCount to
                    // a nonzero value.
                    if (m_iActiveEffectCount == 0)
                    {
                        m_effectControllerTimer.Stop();
                    }
                    else
                    {
                        m_effectControllerTimer.Start();
                    }

                    // bCantEdit goes back to true before EndDrawingFrame, so an exception while
                    // ending the frame does not make the catch end it a second time.
                    bCantEdit = true;
                    ElvaRo.RenderingDefinitions.EnumEndDrawingFrameResult eReturn = m_rd.EndDrawingFrame(m_bUsedOITBlending || m_bTweakPresentsDisabled, false);
                    // When the first frame ended OK and OIT blending was used in the 3D view, a
                    // second frame composes the OIT result inside the margin rectangle.
                    // Anti-aliasing is on for levels above 1, then RenderContent and the floating
                    // message are drawn. Example: an 800 by 600 client with margins left 50, top
                    // 20, right 30 and bottom 40 gives the rectangle (50, 20, 720, 540).
                    if (m_bUsedOITBlending && m_chartType == ActiveView.View3D && eReturn == ElvaRo.RenderingDefinitions.EnumEndDrawingFrameResult.OK)
                    {
                        m_rd.StartDrawingFrame(true);
                        m_rd.EnableAntiAlias(1 < m_renderOptions.m_uiAntiAliasLevel);
                        m_rd.RenderWithBlendOIT(
                            new ElvaRo.RenderingDefinitions.RectangleRD(
                            m_iMarginLeft,
                            m_iMarginTop,
                            m_iClientSizeW - m_iMarginLeft - m_iMarginRight,
                            m_iClientSizeH - m_iMarginTop - m_iMarginBottom));
                        m_rd.EnableAntiAlias(false);
                        m_rd.DisableStencil(); // clear to black before overlay
                        //Draw the missing licence rendering bar
                        RenderContent();
                        ShowFloatingMessage(bDrawMissingLic, m_iRenderingLicensePresent, status, strMissingLicText, bEvaluationText);
                        // The second EndDrawingFrame result replaces eReturn, so the device
                        // handling below reacts to that frame.
                        eReturn = m_rd.EndDrawingFrame(m_bTweakPresentsDisabled, false);
                        m_bUsedOITBlending = false;
                    }
                    // Restore zoomrect values
                    m_rd.ZoomRectEnabled = bZoomRectEnabled;

                    // Each end-of-frame result maps to a device state. DeviceLost, and OtherError
                    // with m_rd set, mark a draw error; NoDevice, and OtherError without m_rd,
                    // mark the device as not created. WindowOccluded marks occlusion without
                    // recovery, and every other non-OK case listed here starts data recovery.
                    if (eReturn == ElvaRo.RenderingDefinitions.EnumEndDrawingFrameResult.DeviceLost)  //There is no device-- should stop rendering  
                    {
                        m_deviceState = DeviceState.DeviceNotAvailableDrawError;
                        BeginDataRecovery();
                    }
                    else if (eReturn == ElvaRo.RenderingDefinitions.EnumEndDrawingFrameResult.DeviceNotReset)  //Device created object are lost, should be recreated and continue rendering
                    {
                        BeginDataRecovery(); // continue rendering
                    }
                    else if (eReturn == ElvaRo.RenderingDefinitions.EnumEndDrawingFrameResult.InvalidWindowHandle)  //Device transition state, task not done, no problem but should continue rendering
                    {
                        BeginDataRecovery(); // continue rendering
                    }
                    else if (eReturn == ElvaRo.RenderingDefinitions.EnumEndDrawingFrameResult.NoDevice) //DRIVER REMOVAL -- try to reinitialize the engines
                    {
                        m_deviceState = DeviceState.DeviceNotCreated;
                        BeginDataRecovery(); // continue rendering
                    }
                    else if (eReturn == ElvaRo.RenderingDefinitions.EnumEndDrawingFrameResult.WindowOccluded) //Device lost, Continue rendering
                    {
                        m_deviceState = DeviceState.DeviceAvailableOccluded;
                    }
                    else if (eReturn == ElvaRo.RenderingDefinitions.EnumEndDrawingFrameResult.PresentModeChanged)
                    {
                        // PresentModeChanged sets the waiting-on-timer state before and after
                        // OnResizeInternal, so the state stays that way whatever the resize
                        // leaves, and the timer branch near the top handles a later pass.
                        m_deviceState = DeviceState.DeviceNotAvailableWaitingCreationOnTimer;
                        OnResizeInternal(base.ActualWidth, base.ActualHeight, true);
                        m_deviceState = DeviceState.DeviceNotAvailableWaitingCreationOnTimer;
                        BeginDataRecovery(); // continue rendering
                    }
                    else if (eReturn == ElvaRo.RenderingDefinitions.EnumEndDrawingFrameResult.OtherError)     //Device lost, Continue rendering
                    {
                        if (m_rd == null)
                        {
                            m_deviceState = DeviceState.DeviceNotCreated;
                        }
                        else
                        {
                            m_deviceState = DeviceState.DeviceNotAvailableDrawError;
                        }
                        BeginDataRecovery(); // continue rendering
                    }
                    else if (eReturn != ElvaRo.RenderingDefinitions.EnumEndDrawingFrameResult.OK)
                    {
                        // Any result other than OK that is not listed above ends
                        // up here. The catch below logs it as Unknown.
                        throw new Exception("Unkown.");
                    }
                }
                catch (Exception ex)
                {
                    // A frame still open (bCantEdit false) is ended with EndDrawingFrame(true,
                    // true) before the exception is classified.
                    if (m_rd != null)
                    {
                        if (false == bCantEdit)
                        {
                            m_rd.EndDrawingFrame(true, true);
                        }
                    }
                    // A NullReferenceException with an invalid device is treated as device loss
                    // and recovered silently; with a valid device it is reported. SharpDX and
                    // RenderEngineException errors are reported and followed by recovery. Anything
                    // else is only reported, as Unknown.
                    if (ex is NullReferenceException)
                    {
                        if (m_rd != null && false == m_rd.IsValidDevice())
                        {
                            BeginDataRecovery();
                        }
                        else
                        {
                            HandleChartMessage(MessageSeverity.RecoverableError, MessageType.NullReference, ex.Source, ex.Message, ex.StackTrace, false, ex);
                        }
                    }
                    else if (ex is SharpDX.SharpDXException)
                    {
                        // A SharpDX CompilationException is reported as ShaderLoadingFailed, and a
                        // result code equal to the one tested here as MemoryAllocationError. Any
                        // other SharpDX result is reported as engine reinitialization.
                        SharpDX.SharpDXException se = ex as SharpDX.SharpDXException;
                        SharpDX.CompilationException ce = ex as SharpDX.CompilationException;
                        if (ce != null)
                        {
                            HandleChartMessage(MessageSeverity.RecoverableError, MessageType.ShaderLoadingFailed, ce.Source, ce.Message, ex.StackTrace, false, ex);
                        }
                        else if (se != null && se.ResultCode == new SharpDX.Result(0x8007000Eu))
                        {
                            HandleChartMessage(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, se.Source, se.Message, ex.StackTrace, false, se);
                        }
                        else
                        {
                            HandleChartMessage(MessageSeverity.RecoverableError, MessageType.EngineReinitialization, ex.Source, C_ERROR_REINITIALIZATION + ex.Message, ex.StackTrace, false, ex);
                        }
                        BeginDataRecovery();
                    }
                    else if (ex is ElvaRo.RenderingEngine.RenderEngineException)
                    {
                        HandleChartMessage(MessageSeverity.RecoverableError, MessageType.EngineReinitialization, ex.Source, C_ERROR_REINITIALIZATION + ex.Message, ex.StackTrace, false, ex);
                        BeginDataRecovery();
                    }
                    else
                    {
                        HandleChartMessage(MessageSeverity.RecoverableError, MessageType.Unknown, ex.Source, ex.Message, ex.StackTrace, false, ex);
                    }
                }

                // EndRenderWPF runs whenever m_rd exists after drawing, including after a caught
                // exception. A SharpDX failure there starts recovery; other failures do too,
                // unless device recreation is already waiting on the timer.
                if (m_rd != null)
                {
                    try
                    {
                        m_rd.EndRenderWPF();
                    }
                    catch (Exception ex)
                    {
                        if (ex is SharpDX.SharpDXException)
                        {
                            BeginDataRecovery();
                        }
                        else
                        {
                            if (m_deviceState != DeviceState.DeviceNotAvailableWaitingCreationOnTimer)
                            {
                                BeginDataRecovery();
                            }
                        }
                    }
                }

                #region Event handling
                if (m_qDelegateEventsAfterDraw != null) //only if loadviewint is done
                {
                    // Events queued during drawing are raised after the frame. Dispatcher access
                    // is checked once: on the dispatcher thread each delegate runs synchronously
                    // through DynamicInvoke, and on any other thread it is posted with BeginInvoke
                    // and runs later.
                    bool bQueueNotEmpty = (m_qDelegateEventsAfterDraw.Count != 0);
                    if (bQueueNotEmpty)
                    {
                        bool bDispatcherAccess = base.Dispatcher.CheckAccess();
                        while (m_qDelegateEventsAfterDraw.Count != 0)
                        {
                            ElvaRo.RenderingDefinitions.DelegateListEntry removedEvent;
                            // Each entry is dequeued under the queue's own lock and invoked after
                            // that lock is released.
                            lock (m_qDelegateEventsAfterDraw)
                            {
                                removedEvent = m_qDelegateEventsAfterDraw.Dequeue();
                            }
                            if (removedEvent.m_deleg != null)
                            {
                                if (bDispatcherAccess)
                                {
                                    // we are already in STA, send directly
                                    removedEvent.m_deleg.DynamicInvoke(removedEvent.m_aParams);
                                }
                                else
                                {
                                    base.Dispatcher.BeginInvoke(removedEvent.m_deleg, removedEvent.m_aParams);
                                }
                                //Hack for cursor value setter
                                if (removedEvent.m_aParams[0] is ElvaRo.WPF.ChartingMVVM.Views.ViewXY.LineSeriesCursor)
                                {
                                    // For a LineSeriesCursor event, the second parameter is read
                                    // as PositionChangedEventArgs. When the cursor's m_dXValue
                                    // differs from NewValue, it is set through DMXValue. After
                                    // DynamicInvoke this runs after the handler; after BeginInvoke
                                    // it runs before the posted handler.
                                    ElvaRo.WPF.ChartingMVVM.Views.ViewXY.PositionChangedEventArgs positionArgs = removedEvent.m_aParams[1] as ElvaRo.WPF.ChartingMVVM.Views.ViewXY.PositionChangedEventArgs;
                                    if (positionArgs.Cursor.m_dXValue != positionArgs.NewValue)
                                        positionArgs.Cursor.DMXValue(positionArgs.NewValue);
                                }
                            }
                            else
                            {
                                // A null delegate entry is reported as a warning and skipped, and
                                // the loop goes on with the next entry.
                                HandleChartMessage(MessageSeverity.Warning, MessageType.EventSystemError, this, "Invalid event elements in event list to raise. Check sequence in code.", "", false);
                            }
                        }
                        if (!bDispatcherAccess)
                        {
                            // Off the dispatcher thread, a marker action is posted after the
                            // events. BeginInvoke at the same priority runs in posting order, so
                            // once amykn is signalled the queued handlers have run. After 10 s
                            // the frame is released and this throws out of RenderFrame.
                            dcnem dispatcherSignal = new dcnem();
                            dispatcherSignal.amykn = new System.Threading.ManualResetEvent(false);
                            base.Dispatcher.BeginInvoke(new Action(dispatcherSignal.amyko));
                            if (!dispatcherSignal.amykn.WaitOne(10000))
                            {
                                // On timeout the wait handle is disposed on the dispatcher after
                                // the marker action. The frame flags and the lock are released
                                // before throwing, because the throw skips the cleanup after the
                                // loop.
                                base.Dispatcher.BeginInvoke(new Action(dispatcherSignal.amykn.Dispose));
                                m_bWaitingForFrame = false;
                                lock (m_renderingStateLock)
                                {
                                    if (m_renderingState == RenderingState.Drawing)
                                        m_renderingState = RenderingState.DrawingEnabled;
                                }
                                if (m_spinLockAllowRendering.IsHeld)
                                    m_spinLockAllowRendering.Exit();
                                throw new Exception("Event precessing from STA in LightningChart timed out while raising.");
                            }
                            dispatcherSignal.amykn.Dispose();
                        }
                    }
                }

                // A pending error flag starts a 1000 ms timer handled by
                // fireScreenSaverPreventionTimer. The flag is cleared, so each request leads to
                // one timer start.
                if (m_bTimeredErrorPending)
                {
                    m_bTimeredErrorPending = false;
                    CreateTimer(ref m_timerErrorPending, new EventHandler(fireScreenSaverPreventionTimer), 1000, false);
                    m_timerErrorPending.Start();
                }

                // Set/clear flags: 
                lock (m_renderingStateLock)
                {
                    if (m_renderingState == RenderingState.Drawing)
                    {
                        m_renderingState = RenderingState.DrawingEnabled;
                    }
                }
                // Stream output is written after the state returns to DrawingEnabled and before
                // the lock is released.
                if (m_streamOutput != null)
                {
                    writeStreamOutput();
                }
                // The lock is released before AfterRendering (amxev) is raised, so a handler that
                // calls RenderFrame can take the lock instead of returning at the IsHeld check.
                if (m_spinLockAllowRendering.IsHeld)
                {
                    m_spinLockAllowRendering.Exit();
                }

                RaiseEvent(amxev, new Object[] { this, new AfterRenderingEventArgs() { Chart = this } });
                // The GDI trigger is cleared and the capture callback fires only after the
                // after-render event has been raised.
                m_bTriggerGDIRender = false;
                if (m_bCaptureImage && amxdm != null)
                {
                    amxdm.Invoke();
                }
                #endregion
                #region Exports
                // This branch finishes an export. The lock and frame flags are released here
                // because the branch returns instead of reaching the cleanup after the loop.
                if (m_changedSizeCaptureRestoreValues != null) // if export
                {
                    if (m_spinLockAllowRendering.IsHeld)
                    {
                        m_spinLockAllowRendering.Exit();
                    }
                    m_bWaitingForFrame = false;

                    if (m_renderingState == RenderingState.Drawing)
                    {
                        m_renderingState = RenderingState.DrawingEnabled;
                    }
                    bool bFileFound = true;
                    // When amygs is true and amygt is false, SaveToFile writes amygu using amygv.
                    // When amygt is true and the destination is FileEMF, ApplyPixelSizeMetadata
                    // updates amygu. In both cases the file's existence is then checked.
                    if (m_changedSizeCaptureRestoreValues.amygs)
                    {
                        if (!m_changedSizeCaptureRestoreValues.amygt)
                        {
                            saveSucceeded = SaveToFile(m_changedSizeCaptureRestoreValues.amygu, m_changedSizeCaptureRestoreValues.amygv);
                        }
                        else
                        {
                            if (m_destinationGDI == ElvaRo.Common.InternalEnums.Destination.FileEMF)
                            {
                                ApplyPixelSizeMetadata(m_changedSizeCaptureRestoreValues.amygu);
                            }
                        }
                        bFileFound = System.IO.File.Exists(m_changedSizeCaptureRestoreValues.amygu);
                    }
                    // The map's draw optimization and the values changed for the export are
                    // restored before the capture event amxey is raised. Success needs both a
                    // finished render and an existing file, so with amygs false it depends only on
                    // the render.
                    if (m_viewXY != null)
                    {
                        if (m_viewXY.m_map != null)
                        {
                            m_viewXY.m_map.m_drawOptimization = m_changedSizeCaptureRestoreValues.amygo;
                        }
                    }
                    string savedFileNameForEventRaisal = m_changedSizeCaptureRestoreValues.amygu;
                    RestoreAfterExport(m_changedSizeCaptureRestoreValues.amuts, m_changedSizeCaptureRestoreValues.amutt, m_changedSizeCaptureRestoreValues.amygp, m_changedSizeCaptureRestoreValues.amygq, m_changedSizeCaptureRestoreValues.amygr);
                    if (amxey != null)
                    {
                        amxey(this, new CaptureEventArgs(bRenderDone && bFileFound, savedFileNameForEventRaisal, (bRenderDone ? null : "Chart render pass failed during export concluding.")));
                    }
                    return;
                }
                #endregion
                // Outside an export, an unfinished render is reported through amxey, assets are
                // released and InvalidateVisual asks WPF for a new render pass.
                if (!bRenderDone)
                {
                    if (amxey != null)
                    {
                        amxey(this, new CaptureEventArgs(bRenderDone, null, "Chart render pass was interrupted before actual rendering during export function concluding."));
                    }
                    ReleaseAssets(false);
                    InvalidateVisual();
                    return;
                }
                //done to prevent repeating the same frame
                EnableOrDisableGDI();
                // On each completed pass, a last error not yet handled is raised again through
                // ConstructChartMessageEvent while ChartMessage has subscribers;
                // m_bLastErrorHandled is not changed here.
                if (!m_bLastErrorHandled && ChartMessage != null)
                {
                    ConstructChartMessageEvent(m_messageSeverityLast, m_messageTypeLast, m_messageTypeLast.ToString(), m_strLastErrorDetails, m_strLastErrorStackTrace, this, m_objLastErrorSource, m_dateTimeLastError, null);
                }
                amxec = false;
                HighqualityFontConflictCheck();
                // m_iLastFrameTime is measured from the frame tick taken before pacing, so a Sync
                // wait is included. amxdn goes up by one per completed pass.
                m_iLastFrameTime = GetTickDifference(GetTickCount(), iRenderDeviceUpdated);
                amxdn++;
                m_bRenderingPending = false; //new invalidatevisual can occur
            } while (false);

            // This point is reached after every break and after a completed pass. The pending
            // resize and frame-wait flags are cleared, and a pass that stopped in Drawing is put
            // back to DrawingEnabled.
            m_bResizePending = false;
            m_bWaitingForFrame = false;

            if (m_renderingState == RenderingState.Drawing) //prevent recursion,if last render threw an exception
            {
                m_renderingState = RenderingState.DrawingEnabled;
            }

            if (m_spinLockAllowRendering.IsHeld)
            {
                m_spinLockAllowRendering.Exit();
            }

            //If xy view is rendering, run global overlay
            if (m_chartType == ActiveView.ViewXY)
            {
                fixDesignViewDocument();
            }
        }

        /// <summary>
        /// Environment.TickCount counts milliseconds since system start and wraps from
        /// Int32.MaxValue to Int32.MinValue after about 24.9 days; GetTickDifference handles that
        /// sign change.
        /// </summary>
        private int GetTickCount()
        {
            return Environment.TickCount;
        }
        /// <summary>
        /// Returns tickA minus tickB in milliseconds, and ticks with the same sign subtract
        /// directly. When tickA is negative and tickB positive, the counter is taken to have
        /// wrapped: tickB = Int32.MaxValue - 10 and tickA = Int32.MinValue + 5 give 5 + 10 = 15.
        /// When tickA is positive and tickB negative, plain subtraction is used, so 100 and -50
        /// give 150.
        /// </summary>
        private int GetTickDifference(int tickA, int tickB)
        {
            if ((tickA >= 0 && tickB >= 0) || (tickA <= 0 && tickB <= 0))
                return tickA - tickB;
            else if (tickA < 0)
                return (tickA - System.Int32.MinValue) + (System.Int32.MaxValue - tickB);
            else
                return (tickA - tickB);

        }
        /// <summary>
        /// Applies evaluation frame limiting to the values passed in. The interval starts from
        /// m_iChartCheckIntervalMs when options exist. When license is 1 and device is 2, the wait
        /// method becomes m_iLicenseProblemLimitType, the interval is raised to at least
        /// m_iLicenseProblemFrameInterval, and demo is set. Example: 16 with a problem interval of
        /// 100 becomes 100, while 200 stays 200.
        /// </summary>
        private void ApplyEvaluationFrameLimit(int device, int license, ref bool demo, ref int framelimiter, ref ElvaRo.Common.InternalEnums.FRLimitTypesInt capinterval)
        {
            if (m_renderOptions != null)
            {
                framelimiter = m_renderOptions.m_iChartCheckIntervalMs;
            }
            //If running on evaluation, use the evaluation frame limiter:
            if (license == 1 && device == 2)
            {
                capinterval = m_iLicenseProblemLimitType;
                if (framelimiter < m_iLicenseProblemFrameInterval)
                {
                    framelimiter = m_iLicenseProblemFrameInterval;
                }
                demo = true;
            }
        }
        /// <summary>
        /// The error text shows once engine initialization has failed more times than
        /// m_iEngineInitFailCountLimit. The TextBlock is created once, placed at (10, 10) on
        /// m_canvas when a canvas exists, and left in place on later calls. At or below the limit
        /// it is removed.
        /// </summary>
        private void ShowEngineErrorIfNeeded()
        {
            if (m_iEngineInitFailCount > m_iEngineInitFailCountLimit)
            {
                if (m_tbEngineError == null)
                {
                    m_tbEngineError = new TextBlock();
                    m_tbEngineError.Text = m_strEngineErrorMsg;
                    if (m_canvas != null)
                    {
                        m_canvas.Children.Add(m_tbEngineError);
                        Canvas.SetLeft(m_tbEngineError, 10);
                        Canvas.SetTop(m_tbEngineError, 10);
                    }
                    m_tbEngineError.Visibility = Visibility.Visible;
                }
            }
            else
            {
                RemoveEngineErrorText();
            }
        }
        /// <summary>
        /// Removes the error TextBlock from the canvas and drops the reference, so the next
        /// ShowEngineErrorIfNeeded call above the limit creates a fresh one.
        /// </summary>
        private void RemoveEngineErrorText()
        {
            if (null != m_tbEngineError)
            {
                if (m_canvas != null)
                {
                    m_canvas.Children.Remove(m_tbEngineError);
                }
                m_tbEngineError = null;
            }
        }
        /// <summary>
        /// Warns once when high quality fonts, a fully transparent background fill and
        /// m_iRenderEngine equal to FeatureNumberViewPie3D coincide. m_bWarningCheckCounter holds
        /// the warning back until any of these conditions stops holding, so the warning can appear
        /// again when the combination returns.
        /// </summary>
        public void HighqualityFontConflictCheck()
        {
            if (m_renderOptions != null && m_renderOptions.m_fontsQuality == FontsRenderingQuality.High && m_fillBackground != null && m_fillBackground.m_color.A == 0 && m_iRenderEngine == FeatureNumberViewPie3D)
            {
                if (!m_bWarningCheckCounter)
                {
                    HandleChartMessage(MessageSeverity.Warning, MessageType.InvalidPropertySetting, this, "Using 3D:s might cause errors with high quality font and transparent background.\r\nHigh quality font disabled automatically.", "", false);
                    m_bWarningCheckCounter = true;
                }
            }
            else
            {
                m_bWarningCheckCounter = false;
            }
        }
        /// <summary>
        /// Calls amxku first, then scales the size by amxbu horizontally and by m_fDPIYCoeff
        /// vertically, truncating toward zero. For example, width 400.7 with a factor of 1.25 gives
        /// 500.875 and is stored as 500.
        /// </summary>
        internal void UpdateRenderSize(double width, double height)
        {
            amxku();
            m_iClientSizeW = (int)((double)(width) * amxbu); // This screen metrics scaling step is what we want.
            m_iClientSizeH = (int)((double)(height) * m_fDPIYCoeff);
        }
        #endregion
    }
}

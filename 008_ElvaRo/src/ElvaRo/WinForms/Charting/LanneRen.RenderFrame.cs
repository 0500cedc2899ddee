/*
 * Runs one chart frame from request to screen. ibihh takes the frame lock lmtfm and calls
 * RenderFrameCore. RenderFrameCore checks disposal, re-entry, licensing and device state, may draw
 * through a software or vector (GDI) renderer, paces the frame rate, then draws and presents
 * through the render device m_rd and turns the present result into the device state lmtfr. After
 * drawing it dispatches queued after-draw delegates, writes the output stream, completes any
 * pending capture and raises AfterRendering. The timer ticks below share lmtfr, the progress state
 * lmtfk and the deferral flag lmtfn with it, to recreate the device, run deferred frames and show
 * delayed errors.
 */
using System;
using System.Windows.Forms;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Views.ViewPie3D;
using ElvaRo.WinForms.Charting.Views.View3D;
using ElvaRo.WinForms.Charting.Views.ViewPolar;
using ElvaRo.WinForms.Charting.Views.ViewRound;
using ElvaRo.WinForms.Charting.Views.ViewSmith;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using MessageSeverity = ElvaRo.WPF.BindableCharting.MessageSeverity;
using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Entry point for one frame. It never waits for the frame lock: when the lock is busy or
        /// cannot be taken, the frame is dropped. lmtcr is cleared before drawing, so the two-pass
        /// 3D path in RenderFrameCore runs only if something sets lmtcr again during this frame.
        /// </summary>
        internal void ibihh()
        {

            lmtfp = true;

            lmtcr = false;

            // When the lock is already held, a device in any state other than phltk releases it
            // here, and a device in state phltj also gets a timed recreation; in every case this
            // call returns without drawing.
            if (lmtfm.IsHeld)
            {
                if (lmtfr != dgjsz.phltk)
                {
                    lmtfm.Exit();
                    if (lmtfr == dgjsz.phltj)
                    {
                        RecreateRenderDeviceWithTimer();
                    }
                }
                return;
            }
            try
            {
                bool monitorLock = false;
                // TryEnter with no timeout succeeds only if the lock is free at this moment; an
                // exception from it also ends the call quietly instead of propagating.
                lmtfm.TryEnter(ref monitorLock);
                if (monitorLock == false)
                {
                    return;
                }
            }
            catch
            {
                return;
            }

            bool frameCompleted;
            try
            {
                // If drawing throws, the in-progress state exlvc is reset to exluz and the lock is
                // released before rethrowing, so later frames are not refused as still in
                // progress.
                frameCompleted = RenderFrameCore();
            }
            catch
            {
                if (lmtfk == dgjsy.exlvc)
                {
                    lmtfk = dgjsy.exluz;
                }
                if (lmtfm.IsHeld)
                {
                    lmtfm.Exit();
                }
                throw;
            }
            // false means RenderFrameCore ended in a capture result and already released the lock
            // and reset its state, so the timer and state steps below are skipped.
            if (!frameCompleted)
            {
                return;
            }

            // lmtcq is set by RenderFrameCore: 0 stops the effect controller timer, and any other
            // value (such as the 1 set after a software render) starts it.
            if (m_effectControllerTimer != null)
            {
                if (lmtcq == 0)
                {
                    m_effectControllerTimer.Stop();
                }
                else
                {
                    m_effectControllerTimer.Start();
                }
            }
            // These resets may already have happened inside RenderFrameCore; each one is
            // conditional or idempotent, so running them again changes nothing.
            m_bWaitingForFrame = false;
            if (lmtfk == dgjsy.exlvc)
            {
                lmtfk = dgjsy.exluz;
            }
            if (lmtfm.IsHeld)
            {
                lmtfm.Exit();
            }
            // Only the XY view refreshes its auto-fit timer after a completed frame.
            if (m_chartType == ActiveView.View2D)
            {
                RefreshAutoFitTimerStatusForViewXY();
            }
        }

        /// <summary>
        /// Returns true when the frame was drawn or skipped, and false only when a capture request
        /// (lmtiy) was finished or the map results could not be shown. Each phase is timed with the
        /// stopwatch lmten: lmtep holds the setup and licensing time, lmteq the drawing time, lmter
        /// the end-of-frame time and lmtes the second 3D pass.
        /// </summary>
        private bool RenderFrameCore()
        {
            // A disposed or disposing chart only reports a warning with a fresh stack trace.
            // Returning true lets ibihh treat the frame as done.
            if (m_bDisposed || m_bDisposing)
            {
                ReportChartMessage(MessageSeverity.Warning, MessageType.DisposedObjectAction, this, global::gtbbp.ljpln(43950), new System.Diagnostics.StackTrace().ToString());
                return true;
            }

            WarnLongUpdateBatch();
            // lmtgx counts active BeforeRendering handler calls, so a frame requested from inside
            // that handler returns here instead of drawing re-entrantly. A set lmtfu also
            // suppresses the frame.
            if (lmtfu == true || lmtgx != 0)
            {
                return true;
            }
            // The frame is skipped when a deferred frame is pending (lmtfn) and lmtfo does not
            // override it, or when another frame is already drawing (exlvc).
            if ((lmtfn && !lmtfo) || lmtfk == dgjsy.exlvc)
            {
                return true;
            }

            // The stopwatch restarts here, so lmtep measures only the device, DPI and licensing
            // checks that follow.
            lmten.Restart();
            // A requested reset, or a device in state phltj, rebuilds the engine through RecreateRenderDevice. It
            // then forces the DPI and size refresh that follows.
            if (lmtfq || lmtfr == dgjsz.phltj)
            {
                RecreateRenderDevice();
                lmtfx = true;
            }
            // After a device rebuild or an explicit request, the DPI is read again from the
            // system, and lmtbw is set so the resize step later re-applies the size at the new
            // DPI.
            if (lmtfx)
            {
                lmtfx = false;
                DpiHelper.UpdateDpiFromSystem();
                UpdateDPI();
                lmtbw = true;
            }
            if (lmtgb)
            {
                CheckPixelAlignment();
            }
            // This is read before anything in this frame changes m_bGDIRendering, so the renderer
            // choice follows how the previous frame was drawn.
            bool lastRenderWasGDI = false;
            if (m_renderOptions != null && m_renderOptions.m_renderOptionsViewXY != null)
            {
                lastRenderWasGDI = m_renderOptions.m_renderOptionsViewXY.m_bGDIRendering;
            }

            int state;
            // A failed licence check starts a grace period once: lmtef flags it and lmteh stores
            // its start tick. A passing check ends the grace period.
            if (CheckLicense(out state))
            {
                lmtef = false;
            }
            else
            {
                if (!lmtef)
                {
                    lmtef = true;
                    lmteh = ibihj();
                }
            }

            // dwLicensed is 0 without a licence object and otherwise its Status. During a grace
            // period shorter than 4000 ms, it is forced to 1 with state 0. After that, a licensing
            // warning is reported and state becomes WM_PAINT.
            int dwLicensed = lmthp == null ? 0 : lmthp.Status;
            if (lmtef)
            {
                if (ibihk(ibihj(), lmteh) > 4000)
                {

                    // The lock on lmted serialises licensing reports, so only one thread runs this
                    // report at a time.
                    object lockSendError = lmted;
                    bool lockTakenSendError = false;
                    try
                    {
                        System.Threading.Monitor.Enter(lockSendError, ref lockTakenSendError);

                        state = WM_PAINT;
                        ReportChartMessage(MessageSeverity.Warning, MessageType.LicensingError, global::gtbbp.ljpln(43707), string.Format(global::gtbbp.ljpln(43685), lmtec), "");

                    }
                    finally
                    {
                        if (lockTakenSendError) System.Threading.Monitor.Exit(lockSendError);
                    }
                }
                else
                {
                    dwLicensed = 1;
                    state = 0;
                }
            }
            // When lmtee is false, state 0 with a nonzero lmtec is turned into a recoverable
            // licensing error. When lmtee is true, a warning follows once 4000 ms have passed
            // since m_iLicenseWaitStarted, and within that window a FeatureNumberTraderPro state
            // is treated as 0.
            if (!lmtee)
            {

                if (state == 0 && lmtec != 0)
                {

                    object lockSendError = lmted;
                    bool lockTakenSendError = false;
                    try
                    {
                        System.Threading.Monitor.Enter(lockSendError, ref lockTakenSendError);

                        state = WM_PAINT;
                        ReportChartMessage(MessageSeverity.RecoverableError, MessageType.LicensingError, global::gtbbp.ljpln(43707), string.Format(global::gtbbp.ljpln(43669), lmtec), "");

                    }
                    finally
                    {
                        if (lockTakenSendError)
                        {
                            System.Threading.Monitor.Exit(lockSendError);
                        }
                    }
                }
            }
            else
            {
                if (ibihk(ibihj(), m_iLicenseWaitStarted) > 4000)
                {

                    object lockSendError = lmted;
                    bool lockTakenSendError = false;
                    try
                    {
                        System.Threading.Monitor.Enter(lockSendError, ref lockTakenSendError);

                        state = WM_PAINT;
                        ReportChartMessage(MessageSeverity.Warning, MessageType.LicensingError, global::gtbbp.ljpln(43707), string.Format(global::gtbbp.ljpln(43685), lmtec), "");

                    }
                    finally
                    {
                        if (lockTakenSendError)
                        {
                            System.Threading.Monitor.Exit(lockSendError);
                        }
                    }
                }

                // Example: with m_iLicenseWaitStarted at 10000 and the current tick at 12500, the
                // difference of 2500 is under 4000, so FeatureNumberTraderPro becomes 0. At 15000
                // the difference is 5000, so the warning branch above has already set state to
                // WM_PAINT.
                if (state == FeatureNumberTraderPro && ibihk(ibihj(), m_iLicenseWaitStarted) < 4000)
                {
                    state = 0;
                }
            }

            // lmtep now holds the ticks spent on setup and licensing; the restarted stopwatch
            // measures the drawing phase up to EndDrawingFrame.
            lmten.Stop();
            lmtep = lmten.ElapsedTicks;
            lmten.Restart();

            global::ElvaRo.Common.InternalEnums.Destination rendererType = lmtcg;
            // If the previous render was software (GDI), this frame is forced to Form whatever
            // lmtcg asks for.
            if (lastRenderWasGDI)
            {
                rendererType = global::ElvaRo.Common.InternalEnums.Destination.Form;
            }

            // The clear colour is stored as ARGB for the software renderer
            // (m_reGDI.ClearingColor). It is black unless a background fill exists.
            m_iColorRenderDeviceClear = ColorRD.Black.ToArgb();
            if (m_fillBackground != null)
            {
                m_iColorRenderDeviceClear = m_fillBackground.m_color.ToArgb();
            }

            // lmtge is cleared on every frame and is set only when the round-view software
            // renderer m_reGDI has been prepared below.
            lmtge = false;
            // This is the software or vector path. It runs only with a licence (lmthp, as at the
            // dwLicensed line) of positive status and a state of 2 or lower.
            if (lastRenderWasGDI || m_bTriggerGDIRender) 
            {
                // When the licence is missing, the state is above 2 or there is no active view
                // lmtbt, the software path is skipped without a message and the hardware path
                // below runs instead.
                if (lmthp != null && lmthp.Status > 0)
                {
                    if (state <= 2)
                    {
                        if (lmtbt != null)
                        {
                            if (lmtbt.m_Chart == null)
                            {
                                // A view that has no chart is attached to this chart before the
                                // software draw.
                                lmtbt.ChangeParentChartNode(this);
                            }

                            FreeAllDrawData(true);
                            if (lmtbw)
                            {
                                ResizeOnDrawChartMain(lmtcu, lmtcv);
                            }

                            if (m_chartType == ActiveView.View2D && m_viewXY != null)
                            {
                                // An XY view with no X axis or no Y axis is not drawn. The trigger
                                // and the progress state are reset, lmtcq 0 stops the effect
                                // timer, and ImageDrawnOnChart still fires when lmtbu is set.
                                if (m_viewXY.m_listXAxes == null || m_viewXY.m_listXAxes.Count < 1 || m_viewXY.m_listYAxes == null || m_viewXY.m_listYAxes.Count < 1)
                                {
                                    m_bTriggerGDIRender = false;

                                    object lockRendering = m_renderingStateLock;
                                    bool lockTakenRendering = false;
                                    try
                                    {
                                        System.Threading.Monitor.Enter(lockRendering, ref lockTakenRendering);

                                        lmtfk = dgjsy.exluz;
                                    }
                                    finally
                                    {
                                        if (lockTakenRendering)
                                        {
                                            System.Threading.Monitor.Exit(lockRendering);
                                        }
                                    }

                                    lmtcq = 0;

                                    if (lmtbu && ImageDrawnOnChart != null)
                                    {
                                        ImageDrawnOnChart.Invoke();
                                    }

                                    return true;
                                }

                                int xOriginalWidth = 0;
                                int yOriginalWidth = 0;
                                // In Print mode the pixel size is changed for the export and saved
                                // here. The finally block restores it and forces a resize, so
                                // later hardware frames use the real size.
                                if (rendererType == global::ElvaRo.Common.InternalEnums.Destination.Print)
                                {
                                    xOriginalWidth = lmtct;
                                    yOriginalWidth = lmtcs;
                                    SaveRenderingProperties();
                                    SetPrintRenderingProperties();
                                }

                                // The device context m_dcGDI is rebuilt only when its destination
                                // (botgm) or its file (botgo, compared with lmtdp) differs from
                                // this frame's, so repeated renders to the same target reuse it.
                                if (m_dcGDI == null || m_dcGDI.botgm != rendererType || m_dcGDI.botgo != lmtdp)
                                {
                                    m_dcGDI = new global::gtawb(this, rendererType, lmtdp);
                                }

                                // The DPI factors are cached here and restored in the finally
                                // block, so whatever the software draw does to them does not
                                // outlast it, even when it throws.
                                float dpiX_cachedX2 = DpiHelper.DpiXFactor;
                                float dpiY_cachedX2 = DpiHelper.DpiYFactor;
                                try
                                {
                                    SaveLegendBoxDraggingInfoBeforeOnSize();
                                    DrawXYChartGDI(m_dcGDI);
                                }
                                catch (Exception e)
                                {
                                    // Only a ChartException of type CancelSVGRendering is
                                    // absorbed. It raises a property change, deletes the file at
                                    // lmtdp, resets the state and ends the frame as done. Every
                                    // other exception is rethrown after the finally block has run.
                                    if (e is ChartException)
                                    {
                                        if ((e as ChartException).ExceptionInfo.ChartMessageInfo.MessageType == MessageType.CancelSVGRendering)
                                        {
                                            ExecPropertyChanged(this, this, 0u, "");
                                            ChartTools.DeleteFile(lmtdp);

                                            object lockRendering = m_renderingStateLock;
                                            bool lockTakenRendering = false;
                                            try
                                            {
                                                System.Threading.Monitor.Enter(lockRendering, ref lockTakenRendering);

                                                lmtfk = dgjsy.exluz;
                                            }
                                            finally
                                            {
                                                if (lockTakenRendering)
                                                {
                                                    System.Threading.Monitor.Exit(lockRendering);
                                                }
                                            }

                                            lmtcq = 0;
                                            return true;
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
                                    // The finally block runs on success, on cancel and on rethrow.
                                    // The legend drag info, DPI, print size and renderer kind are
                                    // restored in each case.
                                    UpdateLegendBoxDraggingInfoAfterOnSize();
                                    DpiHelper.DpiXFactor = dpiX_cachedX2;
                                    DpiHelper.DpiYFactor = dpiY_cachedX2;

                                    if (rendererType == global::ElvaRo.Common.InternalEnums.Destination.Print)
                                    {
                                        lmtcu = xOriginalWidth;
                                        lmtcv = yOriginalWidth;
                                        // Setting lmtbw makes the next hardware frame resize back
                                        // to the restored client size.
                                        lmtbw = true;
                                        lmtcx = lmtcw = 1;
                                        RestoreRenderingProperties();
                                    }

                                    m_bTriggerGDIRender = false;
                                    if (lmtbu && ImageDrawnOnChart != null)
                                    {
                                        ImageDrawnOnChart.Invoke();
                                    }

                                    FreeAllDrawData(true);

                                    // After a software render the renderer kind falls back to
                                    // Form, and a full repaint is queued so the screen is redrawn
                                    // normally.
                                    lmtcg = global::ElvaRo.Common.InternalEnums.Destination.Form;
                                    m_viewXY.natqo = true;
                                    FullRepaint();

                                }
                                // A value of 1 makes ibihh start the effect controller timer after
                                // a software render.
                                lmtcq = 1;
                                return true;
                            }
                            else if (lmtbt is ViewRoundBase)
                            {
                                // Round views keep a separate software renderer, m_reGDI. It is
                                // created on first use and afterwards only retargeted to lmtdp and
                                // the current destination.
                                if (rendererType == global::ElvaRo.Common.InternalEnums.Destination.Print)
                                {
                                    SaveRenderingProperties();
                                    SetPrintRenderingProperties();
                                }

                                if (m_reGDI == null)
                                {
                                    CreateGdiRenderer(rendererType);
                                }
                                else
                                {
                                    m_reGDI.fileName = lmtdp;
                                    m_reGDI.destination = rendererType;
                                }

                                m_reGDI.ClearingColor = m_iColorRenderDeviceClear;
                                // The print offset comes from the vector-print rectangle, so
                                // output is shifted to that rectangle's corner.
                                m_reGDI.PrintOffset = new ElvaRo.RenderingDefinitions.PointFloat(m_rectForVectorPrint.X, m_rectForVectorPrint.Y);
                                // ReInit runs only for an explicit trigger. An unusable renderer
                                // throws RenderDeviceCreateFailed, which propagates out of this
                                // method.
                                if (m_bTriggerGDIRender)
                                {
                                    m_reGDI.ReInit();
                                }
                                if (!m_reGDI.Usable)
                                {
                                    throw new ChartException(this, MessageType.RenderDeviceCreateFailed, global::gtbbp.ljpln(43773), true);
                                }

                                lmtge = true;
                            }
                            FreeAllDrawData(true);

                        }
                    }
                }
            }

            SwapGdiEngine();

            // This tick marks the start of the frame. It is used for pacing, becomes lmthb once
            // drawing starts, and is the base for m_iLastFrameTime.
            int llngDXFrameStart = ibihj();

            bool runCustomDirectXRendererFirst = false;
            object lockRenderingController = m_renderingStateLock;
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(lockRenderingController, ref lockTaken);

                // After an occluded present (phltl), the thread waits WM_ENABLE ms and polls the
                // device. A nonzero state code keeps the frame skipped; otherwise the device is
                // treated as available again (phltk).
                if (lmtfr == dgjsz.phltl)
                {
                    ChartTools.Sleep(WM_ENABLE);
                    if (m_rd != null)
                    {
                        if (m_rd.GetDeviceState().Code != 0)
                        {
                            return true;
                        }

                        lmtfr = dgjsz.phltk;
                    }
                }

                // In state phltn no drawing happens. A 500 ms timer (RenderDeviceRecreaterTimer_Tick) is created once and
                // started if it is not running, so recovery is polled.
                if (lmtfr == dgjsz.phltn)
                {
                    if (m_timerRenderDeviceRecreater == null)
                    {
                        SetupTimer(ref m_timerRenderDeviceRecreater, RenderDeviceRecreaterTimer_Tick, 500, true);
                    }
                    if (!ChartTools.IsTimerEnabled(m_timerRenderDeviceRecreater))
                    {
                        m_timerRenderDeviceRecreater.Start();
                    }
                    lmtcq = 0;
                    CheckVisualErrorReport();
                    return true;
                }

                int iSleep = 0;
                global::gtawn sleepType = lmtgy;
                if (m_renderOptions != null)
                {
                    // iSleep is the UI frame-rate limit interval. 0 disables pacing.
                    iSleep = m_renderOptions.m_iFrameRateLimitTimerInterval_UI;
                }

                // With dwLicensed 1 and state 2, and unless
                // NoDebugOrDesignerRestrictionWhenDeploymentKeyAndNoDeveloperLicense is set,
                // pacing switches to lmtha and lmtgz, and the custom-first flag that the licensing
                // switch reads is set.
                if (dwLicensed == 1 && state == 2 && !lmthp.NoDebugOrDesignerRestrictionWhenDeploymentKeyAndNoDeveloperLicense)
                {
                    sleepType = lmtha;
                    iSleep = lmtgz;
                    runCustomDirectXRendererFirst = true;
                }

                // m_iLastError accumulates how late each frame starts against its intended tick,
                // is clamped to ±500 ms, and is subtracted from the next wait. Example: iSleep 20,
                // last frame start lmthb 1000, intended tick 1005 and now 1010. The error becomes
                // 5, the next intended tick is 1020, and iSleepTime is 1020 − 1010 − 5 = 5 ms.
                m_iLastError += m_iIndendedNextTick == 0 ? 0 : ibihk(llngDXFrameStart, m_iIndendedNextTick);
                m_iLastError = Math.Min(m_iLastError, 500);
                m_iLastError = Math.Max(m_iLastError, -500);
                m_iIndendedNextTick = lmthb + iSleep;
                int iSleepTime = ibihk(m_iIndendedNextTick, llngDXFrameStart) - m_iLastError;
                // Early exits from here on leave m_iLastFrameTime at 0; only a fully drawn frame
                // sets it at the end.
                m_iLastFrameTime = 0;
                // The frame waits only when the limit and the remaining time are both positive and
                // lmtfo is not set. When the remaining time is longer than iSleep, there is no
                // wait and the frame is drawn at once.
                bool sleepSomeMore = iSleep > 0 && iSleepTime > 0;
                if (sleepSomeMore && !lmtfo)
                {
                    if (iSleepTime < 0) iSleepTime = iSleep;
                    if (iSleepTime <= iSleep)
                    {
                        // nhujy defers the frame with a one-shot timer (DelayedFrameTimer_Tick) and returns. lmtfn
                        // then blocks direct frames until the timer fires. nhujz blocks this
                        // thread for the remaining time instead.
                        if (sleepType == global::gtawn.nhujy)
                        {
                            lmtfn = true;
                            SetupTimer(ref lmtbp, DelayedFrameTimer_Tick, iSleepTime, false);
                            lmtbp.Start();
                            CheckVisualErrorReport();
                            return true;
                        }
                        else if (sleepType == global::gtawn.nhujz)
                        {
                            if (sleepSomeMore)
                            {
                                // A blocking wait holds m_renderingStateLock for the whole sleep,
                                // so other users of that lock wait as well.
                                ChartTools.Sleep(iSleepTime);
                            }
                        }
                        else
                        {
                            // Sleep types other than nhujy and nhujz throw. The finally block
                            // below still releases the state lock.
                            throw new NotImplementedException(global::gtbbp.ljpln(43557));
                        }
                    }
                }

                // A frame that is already drawing or in state exlva or exlvb, a device in phltp or
                // phltm, missing options or device type None, a device being disposed, or an
                // active BeforeRendering call each ends the frame here without drawing. lmtcq is
                // set to 0 and the failure label is checked.
                if (lmtfk == dgjsy.exlva || lmtfk == dgjsy.exlvc || lmtfk == dgjsy.exlvb)
                {
                    lmtcq = 0;
                    CheckVisualErrorReport();
                    return true;
                }

                if (lmtfr == dgjsz.phltp || lmtfr == dgjsz.phltm)
                {
                    lmtcq = 0;
                    CheckVisualErrorReport();
                    return true;
                }

                // Without options or with device type None there is nothing to draw to. CheckVisualErrorReport then
                // shows the failure label once the retry limit is exceeded.
                if (m_renderOptions == null || m_renderOptions.m_deviceType == RendererDeviceType.None)
                {
                    lmtcq = 0;
                    CheckVisualErrorReport();
                    return true;
                }

                if ((m_rd != null && m_rd.IsDisposing) || lmtgx > 0)
                {
                    lmtcq = 0;
                    CheckVisualErrorReport();
                    return true;
                }

                // Drawing will now be attempted, so any failure label is removed. exlvc marks the
                // frame as in progress, which makes any concurrent RenderFrameCore return early.
                RemoveEngineFailureLabel();

                lmtfk = dgjsy.exlvc;
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(lockRenderingController);
                }
            }
            bool beginSceneSucceeded = true;
            bool canShowResults = true;
            try
            {
                // A missing or invalid device gets a timed recreation. The progress state is reset
                // under the lock and the frame ends, still firing ImageDrawnOnChart when lmtbu is
                // set.
                if (m_rd == null || m_rd.IsValidDevice() == false)
                {
                    RecreateRenderDeviceWithTimer();

                    object lockRendering2 = m_renderingStateLock;
                    bool lockTakenRendering2 = false;
                    try
                    {
                        System.Threading.Monitor.Enter(lockRendering2, ref lockTakenRendering2);
                        lmtfk = dgjsy.exluz;

                        lmtcq = 0;
                    }
                    finally
                    {
                        if (lockTakenRendering2)
                        {
                            System.Threading.Monitor.Exit(lockRendering2);
                        }
                    }

                    if (lmtbu && ImageDrawnOnChart != null)
                    {
                        ImageDrawnOnChart.Invoke();
                    }

                    return true;
                }
                // A valid device stops the recreation timer that state phltn may have started.
                if (ChartTools.IsTimerEnabled(m_timerRenderDeviceRecreater))
                {
                    m_timerRenderDeviceRecreater.Stop();
                }
                // A failed resize ends the frame unless lmtfo is set. With lmtfo, the device is
                // recreated if it is null, a Print destination gets a new software renderer, the
                // engines are swapped, and drawing continues.
                if (lmtbw && !ResizeOnDrawChartMain(lmtcu, lmtcv))
                {
                    object lockRendering = m_renderingStateLock;
                    bool lockTakenRendering = false;
                    try
                    {
                        System.Threading.Monitor.Enter(lockRendering, ref lockTakenRendering);
                        lmtfk = dgjsy.exluz;
                    }
                    finally
                    {
                        if (lockTakenRendering)
                        {
                            System.Threading.Monitor.Exit(lockRendering);
                        }
                    }

                    if (!lmtfo)
                    {
                        return true;
                    }

                    if (m_rd == null)
                    {
                        RecreateRenderDevice();
                    }
                    if (rendererType == global::ElvaRo.Common.InternalEnums.Destination.Print)
                    {
                        CreateGdiRenderer(rendererType);
                    }

                    SwapGdiEngine();
                }
                // A client size of 1 pixel or less is first refreshed from ClientSize. If it is
                // still that small, nothing is drawn this frame.
                if (lmtct <= 1 || lmtcs <= 1)
                {
                    SetClientSize(ClientSize.Width, ClientSize.Height);
                }
                if (lmtct <= 1 || lmtcs <= 1)
                {
                    lmtcq = 0;

                    object lockRendering = m_renderingStateLock;
                    bool lockTakenRendering = false;
                    try
                    {
                        System.Threading.Monitor.Enter(lockRendering, ref lockTakenRendering);
                        lmtfk = dgjsy.exluz;
                    }
                    finally
                    {
                        if (lockTakenRendering)
                        {
                            System.Threading.Monitor.Exit(lockRendering);
                        }
                    }
                    return true;
                }
                // The pending resize size now matches the size this frame is drawn at.
                lmtcu = lmtct;
                lmtcv = lmtcs;

                if (m_chartType == ActiveView.View2D)
                {
                    if (m_viewXY != null)
                    {
                        if (m_viewXY.m_map != null)
                        {
                            if (_featureNumbers != null)
                            {
                                if (_featureNumbers[2] > 0)
                                {
                                    // Map data is updated only when feature byte 2 is set and the
                                    // map type is Off. With lmtfo, a map with jqqet set ends the
                                    // frame, and a map that was not re-rendered marks the results
                                    // as not showable, which later produces a failed Captured
                                    // event.
                                    if (m_viewXY.m_map.m_mapType == Maps.Map.MapType.Off)
                                    {
                                        CheckMapDDFreeingStatus();
                                        UpdateMapData();
                                        m_viewXY.m_map.naupz |= UpdateAspectRatioAxisRanges();
                                        bool mapWasRerendered = m_viewXY.m_map.sqsab(lmtct, lmtcs);
                                        if (m_viewXY.m_map.jqqet == true && lmtfo == true)
                                        {
                                            return true;
                                        }
                                        if (mapWasRerendered == false && lmtfo)
                                        {
                                            canShowResults = false;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // lmthb stores this frame's start tick; the next frame's pacing adds iSleep to it.
                lmthb = llngDXFrameStart;
                if (lmtkf == null)
                {
                    // The whole-area rectangle lmtkf is built once and then reused. MakeRectangle
                    // fills it by reference.
                    m_rd.MakeRectangle(new RectangleRD(0f, 0f, lmtct, lmtcs), 0d, ColorRD.White, ColorRD.White, ref lmtkf);
                }
                CreateChartFillStencil(lmtct, lmtcs);
                if (BeforeRendering != null)
                {
                    BeforeRenderingEventArgs beforeRenderingArgs = new BeforeRenderingEventArgs();
                    beforeRenderingArgs.Chart = this;
                    // lmtgx is raised around the handler so that frame requests made inside it
                    // return early. Exceptions from subscribers are swallowed, so the frame
                    // continues.
                    lmtgx++;
                    try
                    {
                        beforeRenderingArgs.Height = Height;
                        beforeRenderingArgs.Width = Width;
                        BeforeRendering.Invoke(this, beforeRenderingArgs);
                    }
                    catch
                    {
                    }
                    lmtgx--;
                }
                // When the device reports that it does not preserve FPU precision, 53-bit mantissa
                // precision is restored for the chart's double arithmetic.
                if (!m_rd.IsFpuPrecisionPreserved())
                {
                    ElvaRo.RenderingEngine9.FPUControl.SetFPUPrecision(ElvaRo.RenderingEngine9.FPUControl.FPUPrecision.Mantissa53);
                }
                // The device is checked again after the handler and the map work. An invalid
                // device ends the frame with a timed recreation.
                if (!m_rd.IsValidDevice())
                {
                    RecreateRenderDeviceWithTimer();
                    return true;
                }
                lmtfh = false;
                m_rd.DisableStencil();
                m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.ZEnable, false);
                lmtik = true;
                m_rd.StartDrawingFrame(true);
                // From StartDrawingFrame until drawing completes, beginSceneSucceeded is false, so
                // the catch block can close the open frame with EndDrawingFrame(true, true).
                beginSceneSucceeded = false;
                if (m_fillBackground != null)
                {
                    m_rd.Clear(m_fillBackground.m_color, 1f, 0);
                }
                else
                {
                    m_rd.Clear(ColorRD.White, 1f, 0);
                }
                // The effect timer is stopped after this frame unless a later step sets lmtcq
                // again.
                lmtcq = 0;

                string licensingLine = null;

                bool drawResultsignInRenderingLoop = false;
                // States 0, 2 and 3 draw the active view, and states 2 and 3 do so only with
                // runCustomDirectXRendererFirst or the NoDebug… flag. Any other state, a zero
                // dwLicensed, or missing feature bytes or licence object leaves only the cleared
                // background before the cached-frame step.
                if (dwLicensed > 0 && _featureNumbers != null && lmthp != null)
                {
                    switch (state)
                    {
                        case 0:
                        case 2:
                        case 3:
                            if (state != 0 && !runCustomDirectXRendererFirst && !lmthp.NoDebugOrDesignerRestrictionWhenDeploymentKeyAndNoDeveloperLicense)
                            {
                                break;
                            }
                            drawResultsignInRenderingLoop = true;
                            byte[] staticFeatureNumbers = _featureNumbers;

                            // For each view, a feature byte enables drawing. When the byte a piece
                            // of content needs is 0 and that content exists, licensingLine gets a
                            // message for UpdateCachedFrame. Example: byte 3 = 1 and byte 16 = 0
                            // with volume models present draws the 3D view and sets the volume
                            // message. With both bytes 0, nothing is drawn and the message depends
                            // on which content exists.
                            bool has3DSeries = (m_view3D.GetAll3DSeries().Count > 0 || m_view3D.GetUserInteractableObjects().Count > 0);
                            bool hasVolumeSeries = m_view3D.m_listVolumeModels.Count > 0;
                            if (m_chartType == ElvaRo.WinForms.Charting.ActiveView.View3D)
                            {
                                if (staticFeatureNumbers[3] > 0 || staticFeatureNumbers[16] > 0)
                                {
                                    lmtbs = m_view3D;
                                    RenderView3D();
                                    m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.ShadeMode, ChartExtensions.ToShading(ShadeMode.Gouraud));
                                    if (staticFeatureNumbers[3] < 1)
                                    {
                                        if (has3DSeries)
                                        {
                                            licensingLine = global::gtbbp.ljpln(43642);
                                        }
                                    }
                                    else if (staticFeatureNumbers[16] < 1)
                                    {
                                        if (hasVolumeSeries)
                                        {
                                            licensingLine = global::gtbbp.ljpln(43588);
                                        }
                                    }
                                }
                                else if (has3DSeries && hasVolumeSeries)
                                {
                                    licensingLine = global::gtbbp.ljpln(44439);
                                }
                                else if (has3DSeries || hasVolumeSeries)
                                {
                                    if (has3DSeries)
                                    {
                                        licensingLine = global::gtbbp.ljpln(44497);
                                    }
                                    else if (hasVolumeSeries)
                                    {
                                        licensingLine = global::gtbbp.ljpln(43588);
                                    }
                                }
                            }
                            else if (m_chartType == ActiveView.View2D)
                            {
                                bool hasXYSeries = m_viewXY.GetAll2DSeries().Count > 0;
                                bool hasMap = m_viewXY.m_map.m_mapType != Maps.Map.MapType.Off || m_viewXY.m_map.m_listTileLayers.Count > 0;
                                if (m_viewXY.m_map.m_bChartHasFaultySize)
                                {
                                    // A map flagged with a faulty size is zoomed to fit before the
                                    // XY view is drawn.
                                    m_viewXY.ZoomToFit();
                                }
                                if (staticFeatureNumbers[1] > 0 || staticFeatureNumbers[2] > 0)
                                {
                                    RenderViewXY();
                                    m_viewXY.m_enumFreeDrawDataTypeTarget = ElvaRo.Common.InternalEnums.FreeDrawDataTypeTarget.None;
                                    if (staticFeatureNumbers[1] < 1)
                                    {
                                        if (hasXYSeries)
                                        {
                                            // += on a null licensingLine yields just the appended
                                            // text in C#, so this works like an assignment here.
                                            licensingLine += global::gtbbp.ljpln(44347);
                                        }
                                    }
                                    else if (staticFeatureNumbers[2] < 1)
                                    {
                                        if (hasMap)
                                        {
                                            licensingLine += global::gtbbp.ljpln(44293);
                                        }
                                    }
                                }
                                else if (hasXYSeries && hasMap)
                                {
                                    licensingLine = global::gtbbp.ljpln(44393);
                                }
                                else if (hasXYSeries || hasMap)
                                {
                                    if (hasXYSeries)
                                    {
                                        licensingLine = global::gtbbp.ljpln(44347);
                                    }
                                    else if (hasMap)
                                    {
                                        licensingLine = global::gtbbp.ljpln(44293);
                                    }
                                }

                            }
                            else if (m_chartType == ElvaRo.WinForms.Charting.ActiveView.ViewPolar)
                            {
                                if (staticFeatureNumbers[6] > 0)
                                    DrawViewPolar();
                                else
                                    licensingLine = global::gtbbp.ljpln(44199);
                            }
                            else if (m_chartType == ElvaRo.WinForms.Charting.ActiveView.ViewSmith)
                            {
                                if (staticFeatureNumbers[5] > 0)
                                    DrawViewSmith();
                                else
                                    licensingLine = global::gtbbp.ljpln(44172);
                            }
                            else if (m_chartType == ElvaRo.WinForms.Charting.ActiveView.ViewPie3D)
                            {
                                if (staticFeatureNumbers[4] > 0)
                                {
                                    lmtbs = m_viewPie3D;
                                    DrawViewPie3D();
                                }
                                else
                                    licensingLine = global::gtbbp.ljpln(44245);
                            }

                            // Anti-aliasing is switched off after every drawn branch of this
                            // switch.
                            m_rd.EnableAntiAlias(false);
                            break;
                    }
                }

                // ZoomRectEnabled is saved here and restored after presenting, whatever the
                // drawing did to it.
                bool save_ZoomRectEnabled = m_rd.ZoomRectEnabled;


                // In the 3D two-pass mode (lmtcr), the XY overlay and the cached frame move to the
                // second pass. Other views always draw them in the first pass.
                if (lmtcr == false || m_chartType != ElvaRo.WinForms.Charting.ActiveView.View3D)
                {
                    m_rd.InitializeXYDraw();

                    UpdateCachedFrame(drawResultsignInRenderingLoop, dwLicensed, state, licensingLine, runCustomDirectXRendererFirst);
                }

                beginSceneSucceeded = true;

                lmten.Stop();
                lmteq = lmten.ElapsedTicks;
                lmten.Restart();
                // The first argument combines lmtcr with m_bTweakPresentsDisabled; the second pass
                // passes only m_bTweakPresentsDisabled. lmter holds the time spent in this call.
                ElvaRo.RenderingDefinitions.EnumEndDrawingFrameResult kind = m_rd.EndDrawingFrame(lmtcr || m_bTweakPresentsDisabled, false);
                lmten.Stop();
                lmter = lmten.ElapsedTicks;
                lmten.Restart();
                lmtes = 0;
                // The second pass runs only when the first end returned the enum's zero value. It
                // draws the order-independent transparency blend into the area inset by lmtkp and
                // lmtkq (left and top) and by lmtkr and lmtks (right and bottom). For example,
                // width 800 with lmtkp 50 and lmtkr 30 gives a blend rectangle 720 wide.
                if (lmtcr && m_chartType == ElvaRo.WinForms.Charting.ActiveView.View3D && kind == default(ElvaRo.RenderingDefinitions.EnumEndDrawingFrameResult))
                {
                    m_rd.StartDrawingFrame(true);
                    m_rd.EnableAntiAlias(1u < m_renderOptions.m_uiAntiAliasLevel);
                    m_rd.RenderWithBlendOIT(new RectangleRD(
                      lmtkp,
                      lmtkq,
                      lmtct - lmtkp - lmtkr,
                      lmtcs - lmtkq - lmtks));
                    m_rd.EnableAntiAlias(false);
                    RenderCachedView3D();

                    UpdateCachedFrame(drawResultsignInRenderingLoop, dwLicensed, state, licensingLine, runCustomDirectXRendererFirst);

                    kind = m_rd.EndDrawingFrame(m_bTweakPresentsDisabled, false );
                    lmten.Stop();
                    lmtes = lmten.ElapsedTicks;
                    lmten.Start();
                    // The two-pass flag is cleared once the second pass has ended.
                    lmtcr = false;
                }
                m_rd.ZoomRectEnabled = save_ZoomRectEnabled;
                // The present result sets lmtfr: a lost device becomes phltm, a missing device
                // phltj, an occluded window phltl (polled at the next frame), and OtherError
                // becomes phltj without m_rd or phltm with it. Every case except success and
                // occlusion schedules a timed recreation. An unknown value throws into the catch
                // below.
                switch (kind) 
                {
                case default(ElvaRo.RenderingDefinitions.EnumEndDrawingFrameResult):
                    break;
                case ElvaRo.RenderingDefinitions.EnumEndDrawingFrameResult.DeviceLost:
                    lmtfr = dgjsz.phltm;
                    RecreateRenderDeviceWithTimer();
                    break;
                case ElvaRo.RenderingDefinitions.EnumEndDrawingFrameResult.DeviceNotReset:
                    RecreateRenderDeviceWithTimer();
                    break;
                case ElvaRo.RenderingDefinitions.EnumEndDrawingFrameResult.InvalidWindowHandle:
                    RecreateRenderDeviceWithTimer();
                    break;
                case ElvaRo.RenderingDefinitions.EnumEndDrawingFrameResult.NoDevice:
                    lmtfr = dgjsz.phltj;
                    RecreateRenderDeviceWithTimer();
                    break;
                case ElvaRo.RenderingDefinitions.EnumEndDrawingFrameResult.WindowOccluded:
                    lmtfr = dgjsz.phltl;
                    break;
                case ElvaRo.RenderingDefinitions.EnumEndDrawingFrameResult.OtherError:
                    if (m_rd == null)
                    {
                        lmtfr = dgjsz.phltj;
                    }
                    else
                    {
                        lmtfr = dgjsz.phltm;
                    }
                    RecreateRenderDeviceWithTimer();
                    break;
                default:
                    throw new System.Exception(global::gtbbp.ljpln(44066));
                }

            }
            catch (System.Exception e)
            {
                // Drawing failures are handled here rather than rethrown, so the method still
                // dispatches events and releases the lock. An open frame is closed first when the
                // failure happened after StartDrawingFrame.
                if (m_rd != null)
                {
                    if (beginSceneSucceeded == false)
                    {
                        m_rd.EndDrawingFrame(true, true);
                    }
                }

                // A NullReferenceException with an invalid device is treated as device loss. With
                // a valid device or no device, it is reported as a recoverable error.
                if (e is System.NullReferenceException)
                {
                    if (m_rd != null && m_rd.IsValidDevice() == false)
                    {
                        RecreateRenderDeviceWithTimer();
                    }
                    else
                    {
                        ReportChartMessage(MessageSeverity.RecoverableError, MessageType.NullReference, e.Source, e.Message, e.StackTrace, false, e);
                    }
                }
                else if (e is SharpDX.SharpDXException)
                {
                    // Shader compilation errors and out-of-memory results get their own message
                    // types. Every SharpDX exception ends with a timed device recreation.
                    SharpDX.SharpDXException isSharpDX = e as SharpDX.SharpDXException;
                    global::SharpDX.CompilationException isShaderError = e as global::SharpDX.CompilationException;
                    if (isShaderError != null)
                    {
                        ReportChartMessage(MessageSeverity.RecoverableError, MessageType.ShaderLoadingFailed, isShaderError.Source, isShaderError.Message, e.StackTrace, false, e);
                    }
                    else if (isSharpDX != null && isSharpDX.ResultCode == SharpDX.Result.OutOfMemory)
                    {
                        ReportChartMessage(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, isSharpDX.Source, isSharpDX.Message, e.StackTrace, false, isSharpDX);
                    }
                    else
                    {
                        ReportChartMessage(MessageSeverity.RecoverableError, MessageType.EngineReinitialization, e.Source, global::gtbbp.ljpln(44148) + e.Message, e.StackTrace, false, e);
                    }

                    RecreateRenderDeviceWithTimer();
                }
                else if (e is ElvaRo.RenderingEngine.RenderEngineException)
                {
                    ReportChartMessage(MessageSeverity.RecoverableError, MessageType.EngineReinitialization, e.Source, global::gtbbp.ljpln(44148) + e.Message, e.StackTrace, false, e);
                    RecreateRenderDeviceWithTimer();
                }
                else
                {
                    ReportChartMessage(MessageSeverity.RecoverableError, MessageType.Unknown, e.Source, e.Message, e.StackTrace, false, e);
                }
            }

            // Queued after-draw delegates are dequeued one at a time. The queue is locked only
            // around each Dequeue, not while handlers run, and disposal stops the loop with the
            // rest left queued.
            if (m_qDelegateEventsAfterDraw != null)
            {
                bool sendImmediateEvents = m_qDelegateEventsAfterDraw.Count != 0;
                int sendMaxCount = 0;
                if (sendImmediateEvents)
                {
                    while (m_qDelegateEventsAfterDraw.Count != 0)
                    {
                        if (m_bDisposing || m_bDisposed)
                            break;
                        DelegateListEntry iae;

                        var go = m_qDelegateEventsAfterDraw;
                        // lockTaken must be false before each Monitor.Enter(ref) call, which
                        // throws when given a true flag, so it is reset on every iteration.
                        lockTaken = false;
                        try
                        {
                            System.Threading.Monitor.Enter(go, ref lockTaken);
                            iae = m_qDelegateEventsAfterDraw.Dequeue();
                        }
                        finally
                        {
                            if (lockTaken)
                            {
                                System.Threading.Monitor.Exit(go);
                            }
                        }
                        
                        sendMaxCount++;
                        if (iae.m_deleg != null)
                        {
                            // Off the UI thread, the delegate is posted with BeginInvoke and runs
                            // later; on the UI thread, DynamicInvoke runs it immediately.
                            if (InvokeRequired)
                            {
                                BeginInvoke(iae.m_deleg, iae.m_aParams);
                            }
                            else
                            {
                                iae.m_deleg.DynamicInvoke(iae.m_aParams);
                            }


                            // For a LineSeriesCursor event, the cursor is moved to NewValue when
                            // its X value still differs after dispatch. With BeginInvoke, the
                            // handler may not have run yet when this check is made.
                            if (iae.m_aParams[0] is LineSeriesCursor)
                            {
                                PositionChangedEventArgs e = (iae.m_aParams[1] as PositionChangedEventArgs);
                                if (e.Cursor.m_dXValue != e.NewValue)
                                {
                                    e.Cursor._UI_SetCursorLocation(e.NewValue);
                                }
                            }
                        }
                        else
                        {
                            // A queue entry without a delegate only produces an event-system
                            // warning.
                            ReportChartMessage(MessageSeverity.Warning, MessageType.EventSystemError, this, global::gtbbp.ljpln(44987), "");
                        }
                    }
                }
            }

            // A pending error message is shown by a one-shot 1000 ms timer (ErrorPendingTimer_Tick) rather than
            // inside the frame.
            if (m_bTimeredErrorPending)
            {
                m_bTimeredErrorPending = false;
                // The pending flag is cleared before the timer starts, so one frame schedules at
                // most one delayed report.
                SetupTimer(ref lmtdv, ErrorPendingTimer_Tick, 1000, false);
                lmtdv.Start();
            }

            // The progress state is cleared before output and events, so a frame requested from
            // AfterRendering or the capture handlers is not refused as in progress.
            object lock_fetch_finished = m_renderingStateLock;
            lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(lock_fetch_finished, ref lockTaken);
                if (lmtfk == dgjsy.exlvc)
                {
                    lmtfk = dgjsy.exluz;
                }
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(lock_fetch_finished);
                }
            }

            // The finished frame is written to m_streamOutput before the frame lock is released.
            if (m_streamOutput != null)
            {
                WriteFrameToOutputStream();
            }
            if (lmtfm.IsHeld)
            {
                lmtfm.Exit();
            }

            // AfterRendering is raised only after the frame lock and the progress state have been
            // released.
            RaiseChartEvent(AfterRendering, new object[] { this, new AfterRenderingEventArgs()
                        {
                            Chart = this
                        } });

            m_bTriggerGDIRender = false;
            if (lmtbu && ImageDrawnOnChart != null)
            {
                ImageDrawnOnChart.Invoke();
            }

            // A pending capture (lmtiy) finishes here. Cleanup is done locally, and when ydfwd is
            // set the file is saved, or its EMF header is corrected when ydfwe is set and the
            // destination is FileEMF; success then requires the file ydfwf to exist. The map draw
            // optimisation is restored from ydfvx, ibiiy receives the capture's other fields, and
            // Captured reports the outcome. Returning false tells ibihh to skip its own cleanup.
            if (lmtiy != null)
            {
                if (lmtfm.IsHeld)
                {
                    lmtfm.Exit();
                }

                m_bWaitingForFrame = false;

                if (lmtfk == dgjsy.exlvc)
                {
                    lmtfk = dgjsy.exluz;
                }

                bool save_success = true;
                if (lmtiy.ydfwd)
                {
                    if (!lmtiy.ydfwe)
                    {
                        lmtit = SaveToFile(lmtiy.ydfwf, lmtiy.ydfwg);
                    }
                    else if (lmtcg == global::ElvaRo.Common.InternalEnums.Destination.FileEMF)
                    {
                        CorrectEmfHeader(lmtiy.ydfwf);
                    }

                    save_success = System.IO.File.Exists(lmtiy.ydfwf);
                }

                if (m_viewXY != null)
                {
                    if (m_viewXY.m_map != null)
                    {
                        m_viewXY.m_map.m_drawOptimization = lmtiy.ydfvx;
                    }
                }
                String localSaveFileFullName = lmtiy.ydfwf;
                ibiiy(lmtiy.ydfvy, lmtiy.ydfvz, lmtiy.ydfwa, lmtiy.ydfwb, lmtiy.ydfwc);

                // Success needs both the shown results and the file. Example: a drawn frame whose
                // save created no file at ydfwf reports failure. Without ydfwd, save_success stays
                // true.
                Captured?.Invoke(this, new CaptureEventArgs((canShowResults && save_success), localSaveFileFullName, canShowResults ? null : global::gtbbp.ljpln(44898)));

                return false;
            }
            else if (!canShowResults)
            {
                Captured?.Invoke(this, new CaptureEventArgs(canShowResults, null, global::gtbbp.ljpln(44718)));

                FreeAllDrawData(false);

                ibjcn();

                return false;
            }
            SwapGdiEngine();

            // A stored message (lmtgf to lmtgk) is raised after the frame when lmtgl is false and
            // ChartMessage has subscribers.
            if (lmtgl == false && ChartMessage != null)
            {
                RaiseChartMessage(lmtgf, lmtgg, lmtgg.ToString(), lmtgi, lmtgj, this, lmtgh, lmtgk, null);
            }

            lmtik = false;

            // lmtbv is consumed on the first check. It causes one extra Invalidate only for a
            // SoftwareOnlyD11 device, before the first counted frame (lmtht 0), with lmtgn false.
            if (lmtbv)
            {
                lmtbv = false;
                if (lmtgn == false && m_rendererDeviceType == RendererDeviceType.SoftwareOnlyD11 && lmtht == 0)
                {
                    Invalidate();
                }
            }

            HighqualityFontConflictCheck();

            // m_iLastFrameTime is the duration of the whole frame in milliseconds, measured from
            // the tick taken before pacing, so any wait is included.
            m_iLastFrameTime = ibihk(ibihj(), llngDXFrameStart);
            lmtht++;
            // lmtfp and the resize flag lmtbw are cleared only at this normal end, so early exits
            // keep a pending resize for the next frame.
            lmtfp = false;
            lmtbw = false;
            return true;
        }

        /// <summary>
        /// Builds a new software renderer for the destination and the file lmtdp, initialises it
        /// with the engine settings, and switches clip optimisation off for round views.
        /// </summary>
        private void CreateGdiRenderer(global::ElvaRo.Common.InternalEnums.Destination rendererType)
        {
            m_reGDI = new global::gtawh(this, rendererType, lmtdp);

            ElvaRo.RenderingDefinitions.EngineInitSettings iabb = CreateEngineInitSettings();

            m_reGDI.Initialize(this, iabb);

            m_reGDI.AllowClipOptimization = !(lmtbt is ViewRoundBase);
        }

        /// <summary>
        /// Milliseconds since system start, from Environment.TickCount. The value wraps from
        /// int.MaxValue to int.MinValue about every 24.9 days, a case ibihk handles.
        /// </summary>
        private int ibihj()
        {
            return System.Environment.TickCount;
        }

        /// <summary>
        /// Elapsed milliseconds between two TickCount readings. Readings of the same sign are
        /// subtracted directly, and so is a later positive reading after an earlier negative one. A
        /// later negative reading after an earlier positive one is taken as a wrap past
        /// int.MaxValue: earlier int.MaxValue − 10 and later int.MinValue + 5 give 5 + 10 = 15.
        /// </summary>
        private int ibihk(int laterTick , int earlierTick)
        {
            if ((0 <= laterTick && 0 <= earlierTick) || (laterTick <= 0 && earlierTick <= 0))
            {
                return laterTick - earlierTick;
            }
            if (laterTick < 0)
            {
                return laterTick - int.MinValue + (int.MaxValue - earlierTick);
            }
            return laterTick - earlierTick;
        }

        /// <summary>
        /// Computes the pacing inputs from the UI frame-rate interval. When licensed is 1 and state
        /// is 2, sleep is raised to at least lmtgz, the sleep type becomes lmtha and the
        /// custom-first flag is set. Example: sleep 10 with lmtgz 40 gives 40, while sleep 60 stays
        /// 60.
        /// </summary>
        private void ibihl(int state , int licensed , ref bool runCustomRendererFirst , ref int sleep , ref global::gtawn sleepType )
        {
            if (m_renderOptions != null)
            {
                sleep = m_renderOptions.m_iFrameRateLimitTimerInterval_UI;
            }

            if (licensed == 1 && state == 2)
            {
                sleepType = lmtha;
                if (sleep < lmtgz)
                {
                    sleep = lmtgz;
                }
                runCustomRendererFirst = true;
            }
        }

        private void CheckVisualErrorReport()
        {
            // Once the engine start failure count lmtbm exceeds m_iEngineInitFailCountLimit, a
            // docked label showing lmtbn appears. The label is created once and re-parented only
            // when detached; at or below the limit it is removed and disposed.
            if (lmtbm > m_iEngineInitFailCountLimit)
            {
                if (lmtbq == null)
                {
                    lmtbq = new System.Windows.Forms.Label();
                    lmtbq.Text = lmtbn;
                    lmtbq.Dock = System.Windows.Forms.DockStyle.Fill;
                    lmtbq.Left = WM_ENABLE;
                    lmtbq.Top = WM_ENABLE;
                }

                if (lmtbq.Parent != this)
                {
                    lmtbq.Parent = this;
                    lmtbq.Visible = true;
                }
            }
            else
            {
                RemoveEngineFailureLabel();
            }
        }

        // lmtbm/lmtbn: the failed engine-start count (m_iEngineInitFailCount) and the text (m_strEngineErrorMsg) that CheckVisualErrorReport
        // (CheckVisualErrorReport) shows past the limit.
        internal int lmtbm;
        private static readonly string lmtbn = "LanneRen(tm) could not initialize any of the requested rendering devices.";

        private void RemoveEngineFailureLabel()
        {
            // The label is hidden, detached, disposed and nulled, so CheckVisualErrorReport builds
            // a fresh one next time.
            if (lmtbq != null)
            {
                lmtbq.Visible = false;
                lmtbq.Parent = null;
                lmtbq.Dispose();
                lmtbq = null;
            }
        }

        // The timer ticks that LanneRen.ViewsAndUpdates/RenderFrame hand to SetupTimer: RenderDeviceRecreaterTimer_Tick = m_timerRenderDeviceRecreater_Tick, DelayedFrameTimer_Tick = DrawChartFromDealayedSystem, ErrorPendingTimer_Tick =
        // m_timerErrorPending_Tick (with its three queued-error fields and timer lmtdv). Names: m_deviceState/DeviceState -> lmtfr/dgjsz (phltn =
        // WaitingCreationOnTimer, phlto = SessionValid, phltp = SessionInvalid), ActualWidth/Height -> ClientSize, m_bDeviceCreatePending -> lmtfq
        // (LanneRen.RenderFrame:138), DisposeDevices -> DisposeInstanciatedObjectsForRendering, m_tDrawTimer/m_bWaitingForRefresh -> lmtbp/lmtfn, DrawChartMain -> ibihh,
        // HandleChartMessage -> ReportChartMessage.
        internal System.Windows.Forms.Timer lmtdv;
        /// <summary>
        /// Sender, text and throw flag of an error that ErrorPendingTimer_Tick reports later. A
        /// null sender means nothing is pending.
        /// </summary>
        internal object m_objTimeredErrorSender;
        internal string m_strTimeredErrorMsg;
        internal bool m_bThrowTimeredError;

        /// <summary>
        /// Polls every 500 ms while recreation waits. In phltn or phlto with a non-empty client
        /// area, it stops itself, sets lmtfq and repaints, so the next RenderFrameCore calls
        /// RecreateRenderDevice. Any exception disposes the rendering objects and sets phltp, after
        /// which frames return without drawing.
        /// </summary>
        void RenderDeviceRecreaterTimer_Tick(object sender, EventArgs e)
        {
            if (m_bDisposing)
                return;
            try
            {
                if (lmtfr == dgjsz.phltn || lmtfr == dgjsz.phlto)
                {
                    if (ClientSize.Width <= 0 || ClientSize.Height <= 0)
                        return;
                    m_timerRenderDeviceRecreater.Stop();
                    lmtfq = true;
                    FullRepaint();
                }
            }
            catch
            {
                DisposeInstanciatedObjectsForRendering(true);
                lmtfr = dgjsz.phltp;
            }
        }

        /// <summary>
        /// Runs the frame that pacing deferred. The one-shot timer is stopped and lmtfn cleared
        /// first, because RenderFrameCore refuses frames while lmtfn is set without lmtfo.
        /// </summary>
        void DelayedFrameTimer_Tick(object sender, EventArgs e)
        {
            this.lmtbp.Stop();
            this.lmtfn = false;
            this.ibihh();
        }

        // RestoreRenderingProperties, the pair of SaveRenderingProperties/SetPrintRenderingProperties (in LightningChart.XYAndMapRendering.cs); called as
        // ibihu (LanneRen.ViewsAndUpdates engine swap back from GDI, LanneRen.RenderFrame print finally). Names: m_bResizePending -> lmtbw (LanneRen.RenderFrame:148),
        // m_iResizeWidth/Height -> lmtcu/lmtcv and m_iClientSizeW/H -> lmtct/lmtcs (as SetPrintRenderingProperties), m_rdGDI -> lmtlq (its
        // Graphics hjsyz, clip setter dycla).
        private void RestoreRenderingProperties()
        {
            // A resize is flagged when the working size differs from the client size. Example: a
            // print size of 2000×1500 against an 800×600 client sets lmtbw and returns lmtcu and
            // lmtcv to 800×600.
            lmtbw |= (lmtcu != lmtct || lmtcv != lmtcs);
            lmtcu = lmtct;
            lmtcv = lmtcs;

            // The XY margins are restored from m_formPadding, with its Width used as the right
            // margin and its Height as the bottom margin.
            m_viewXY.m_iMarginLeft = (int)m_formPadding.Left;
            m_viewXY.m_iMarginTop = (int)m_formPadding.Top;
            m_viewXY.m_iMarginRight = (int)m_formPadding.Width;
            m_viewXY.m_iMarginBottom = (int)m_formPadding.Height;
            // The software graphics transform and clip are reset, so later draws do not keep the
            // print offset, before SizeChangedInt runs.
            if (lmtlq != null)
            {
                if (lmtlq.hjsyz != null)
                {
                    lmtlq.hjsyz.ResetTransform();
                }

                lmtlq.dycla(RectangleRD.Empty);
            }

            SizeChangedInt();
        }

        /// <summary>
        /// Reports a queued error on the UI timer outside the frame. The report uses the queued
        /// throw flag, and the sender is then cleared, so a later tick finds nothing pending and
        /// stops the timer.
        /// </summary>
        void ErrorPendingTimer_Tick(object sender, EventArgs e)
        {
            if (m_bDisposing)
                return;
            if (m_objTimeredErrorSender == null)
            {
                lmtdv.Stop();
                return;
            }
            ReportChartMessage(MessageSeverity.Warning, MessageType.Unknown, m_objTimeredErrorSender, m_strTimeredErrorMsg, "", m_bThrowTimeredError);
            m_objTimeredErrorSender = null;
            m_strTimeredErrorMsg = "";
        }

        // CreateChartFillStencil: CreateChartFillStencil, called at the frame-start statement, after the whole-area rectangle. Names:
        // m_deviceState/DeviceAvailable/DeviceAvailableOccluded -> lmtfr/dgjsz.phltk/phltl, m_ddFillChartStencil -> lmtke
        // (LanneRen.MainRender:320).
        void CreateChartFillStencil(int iWidth, int iHeight)
        {
            RectangleRD clientAreaRect = new RectangleRD(0, 0, iWidth, iHeight);
            // The stencil rectangle lmtke is rebuilt at the given size on each drawn frame, but
            // only while the device is available or occluded (phltk, phltl).
            if (m_rd != null)
                if (lmtfr == dgjsz.phltk ||
                    lmtfr == dgjsz.phltl)
                {
                    m_rd.MakeRectangle(clientAreaRect, 0, ColorRD.White, ColorRD.White, ref lmtke);
                }
        }

        // lmtht: the frame counter (m_lFrameCount), counted at the end-of-frame statement.
        internal long lmtht;
    }
}

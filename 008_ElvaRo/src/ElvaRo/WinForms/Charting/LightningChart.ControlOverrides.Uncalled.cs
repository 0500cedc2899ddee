// First-commit bodies of LightningChart.ControlOverrides.cs, moved here verbatim (kept out of the build). They were a rewrite of the chart's
// dispose/resize/repaint chain on names no part declares (ResizeTimerState, m_resizeLock, the provider pools, m_CustomHwnd, ...);
// the methods in LightningChart.ControlOverrides.cs keep their signatures and now carry the bodies of 016's same methods (named there).
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Maps;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.WinForms.Charting.Views.View3D;
using ElvaRo.WinForms.Charting.Views.ViewPolar;
using ElvaRo.WinForms.Charting.Views.ViewXY;

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using System.Threading;
using System.Linq;
using Microsoft.Win32;
using ElvaRo.Licensing;
using MessageSeverity = ElvaRo.WPF.BindableCharting.MessageSeverity;
using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;

namespace ElvaRo.WinForms.Charting
{
    public sealed partial class LightningChart
    {

        internal void GarbageCollectFreeObjectsAfterARenderPass(bool clearAllForResize = false)
        {
            #region Statement: Clear all resources
            // Providers free only their draw data here. They stay alive for the next frame.
            if (m_gradientFillProviders != null)
                ((IDDContainer)m_gradientFillProviders).FreeDrawData();
            if (m_customTextProviders != null)
                ((IDDContainer)m_customTextProviders).FreeDrawData();
            if (m_markerTextProviders != null)
                ((IDDContainer)m_markerTextProviders).FreeDrawData();
            if (m_fontProviders != null)
                ((IDDContainer)m_fontProviders).FreeDrawData();
            if (m_tcpProviders != null)
                ((IDDContainer)m_tcpProviders).FreeDrawData();

            // clearAllForResize selects a full release for resizes and a per-frame release
            // otherwise. The same choice applies to every view.
            if (m_view3D != null)
                m_view3D.GarbageCollectFreeObjectsAfterARenderPass(clearAllForResize ? RenderState.ReleaseAll : RenderState.ReleaseFrame);
            if (m_viewXY != null)
            {
                m_viewXY.GarbageCollectFreeObjectsAfterARenderPass(clearAllForResize ? RenderState.ReleaseAll : RenderState.ReleaseFrame);
                m_viewXY.GarbageCollectFreeObjectsAfterARenderPass_perPoint();
                m_viewXY.RemoveCacheDatas();
                m_viewXY.PerformMemoryCleanup_instances();
                m_viewXY.PerformLabelHighlightRemoval();
                m_viewXY.FreeAuxiliaryDrawData();
                if (m_viewXY.m_map != null) m_viewXY.m_map.MemoryCleanup(true);
                m_bIsCollectiorTickProps = true;
                if (m_viewXY.CustomLinesTransition != null)
                    foreach (PersistentSeriesRenderingLayerBase layerXY in m_viewXY.CustomLinesTransition)
                        layerXY.ClearObjects();
                // After this cleanup, data points are recomputed on the next draw.
                m_viewXY.m_bRecalculateDataPointsOnDraw = true;
            }
            if (m_viewPolar != null)
            {
                m_viewPolar.GarbageCollectFreeObjectsAfterARenderPass(clearAllForResize ? RenderState.ReleaseAll : RenderState.ReleaseFrame);
                m_viewPolar.RemoveCacheDatas();
                m_viewPolar.PerformMemoryCleanup_instances();
            }
            if (m_viewSmith != null)
            {
                m_viewSmith.GarbageCollectFreeObjectsAfterARenderPass(clearAllForResize ? RenderState.ReleaseAll : RenderState.ReleaseFrame);
                m_viewSmith.RemoveCacheDatas();
                m_viewSmith.PerformMemoryCleanup_instances();
            }
            if (m_viewPie3D != null)
            {
                m_viewPie3D.GarbageCollectFreeObjectsAfterARenderPass(clearAllForResize ? RenderState.ReleaseAll : RenderState.ReleaseFrame);
                m_viewPie3D.RemoveCacheDatas();
                m_viewPie3D.PerformMemoryCleanup_instances();
            }

            FreeAnnotationsDrawData();
            FreeCustomLinesDrawData();
            FreeScrollBarsDrawData();
            FreeNativeResourcesForDrawData();
            if (m_title != null)
                m_title.FreeDrawData();
            // A non-negative handle is a live render handle and is released after every pass.
            if (0 <= m_iRenderHandle)
                ChartExtensions.ReleaseRendererObject(this, ref m_iRenderHandle);
            // Size-bound bitmaps are released only for a full clear. A per-frame pass keeps them.
            if (clearAllForResize)
            {
                ResourceUtils.Release(ref m_chartBitmap);
                ResourceUtils.Release(ref m_clearAreaResource);
                ResourceUtils.Release(ref m_chartBitmap2);
            }

            ResourceUtils.ReleaseAll(m_textLayoutCache);

            if (m_markerTextProviders != null && m_markerTextProviders.BackgroundShade != null && m_markerTextProviders.BackgroundShade.m_fill != null)
                m_markerTextProviders.BackgroundShade.m_fill.FreeDrawData();

            if (m_legendObject != null)
                m_legendObject.FreeDrawData(clearAllForResize ? RenderState.ReleaseAll : RenderState.ReleaseNone);

            // Engine version 11 is treated as the GDI11 engine and gets its own cleanup.
            if (m_rd != null && m_rd.GetEngineVersion() == 11)
                (m_rd as GDI11RenderingEngine).Cleanup();
            #endregion
        }

        /// <summary>
        /// Force chart repaint.
        /// </summary>
        public void FullRepaint()
        {
            double width = this.ClientSize.Width;
            double height = this.ClientSize.Height;
            // The current client size is applied first, then the XY view is prepared and resources
            // are fully freed before the core resize redraws.
            PerformBeforeAndAfterOnResize(width, height);

            if (m_viewXY != null)
            {
                m_viewXY.PrepareView_viewXY();
                m_viewXY.m_bRecalculateDataPointsOnDraw = true;
            }
            GarbageCollectFreeObjectsAfterARenderPass(true);
            FreeNativeResourcesForDrawData();
            OnResizeCore();
        }

        private void t_BufferedRendering_Tick(object sender, EventArgs e)
        {
            if (m_bDisposing) return;
            // The timer is stopped first so the tick fires once per resize burst.
            m_timerResizeUpdate.Stop();
            GarbageCollectFreeObjectsAfterARenderPass(false);
            lock (m_resizeLock)
                if (m_resizeTimerState == ResizeTimerState.Waiting || m_resizeTimerState == ResizeTimerState.Stopped)
                    m_resizeTimerState = ResizeTimerState.Ready;
            if (m_resizeTimerState == ResizeTimerState.Ready)
            {
                OnResizeInner(this.ClientSize.Width, this.ClientSize.Height, false);
                // The full repaint runs only when the stored surface size fits inside the current
                // client area in both dimensions.
                if (m_clientHeight <= this.ClientSize.Height)
                    if (m_clientWidth <= this.ClientSize.Width)
                        FullRepaint();
            }
            // The visible range set by OnResize is cleared once the deferred resize has been
            // handled.
            m_VisibleRangeRect = RectangleRD.Empty;
        }

        /// <summary>
        /// Raised when chart is resized.
        /// </summary>
        protected override void OnResize(EventArgs eventArgs)
        {
            // The visible range follows the client area on every resize, including the deferred
            // path.
            m_VisibleRangeRect = new RectangleRD(0, 0, ClientSize.Width, ClientSize.Height);
            if (m_renderOptions == null || m_renderOptions.m_bUpdateOnResize)
            {
                if (m_timerResizeUpdate != null) m_timerResizeUpdate.Stop();
                // With thread-safe updates and a created handle, the buffered render is run on the
                // UI thread through Invoke and not called inline.
                if (!DesignMode && m_renderOptions != null && m_renderOptions.m_bThreadSafeUpdates && this.Created)
                    this.Invoke(m_delBufferedRendering);
                else
                {
                    var size = ClientSize;
                    bool returnValue = OnResizeInner(size.Width, size.Height, false);
                    // A false result from the inner resize means the surface was not confirmed as
                    // rebuilt, so an update is flagged and a repaint is queued.
                    if (!returnValue) { m_bIsUpdateRenderRequired = true; RequestRepaint(); }
                }
            }
            else
            {
                // In the deferred path, every resize restarts the timer, so a drag of many resizes
                // rebuilds once after the last one. This path needs m_resizeLock and
                // m_timerResizeUpdate to be non-null.
                if (m_renderOptions != null)
                {
                    lock (m_resizeLock)
                        if (m_resizeTimerState != ResizeTimerState.Stopped)
                            m_resizeTimerState = ResizeTimerState.Waiting;
                    m_timerResizeUpdate.Stop();
                    // A configured interval of 0 is mapped to 1 ms because a Windows Forms timer
                    // interval must be positive.
                    m_timerResizeUpdate.Interval = m_renderOptions.m_iUpdateOnResizeTimeInterval == 0 ? 1 : m_renderOptions.m_iUpdateOnResizeTimeInterval;
                    m_timerResizeUpdate.Start();
                }
            }

            base.OnResize(eventArgs);
        }

        internal bool ResizeRenderTarget(int clientWidth, int clientHeight)
        {
            m_bInvalidateNeeded = 0; m_renderingRequiredChangeState = true;
            GarbageCollectFreeObjectsAfterARenderPass(false);

            // The new size is stored before the disposing and printing check, so it is recorded
            // even when the surface is not rebuilt.
            m_clientWidth = clientWidth; m_clientHeight = clientHeight;

            if (m_bDisposing || m_isInPrintProcess)
                return false;

            bool classicSuccessReturned = false;

            #region Render things

            // A zero width or height, such as a minimized window, keeps the existing bitmaps,
            // handle and engine surface untouched.
            if (clientWidth != 0 && clientHeight != 0)
            {
                // The cached bitmap, clear-area resource and render handle depend on the old size.
                // They are released before the engine is resized.
                ReusableQueueMapper();
                
                ResourceUtils.Release(ref m_chartBitmap);
                ResourceUtils.Release(ref m_clearAreaResource);
                ChartExtensions.ReleaseRendererObject(this, ref m_iRenderHandle);

                if (m_rd != null)
                {
                    NotifyRenderState(RenderState.Resizing);
                    try
                    {
                        // A false result means the engine could not rebuild its surface at the new
                        // size. All rendering objects are released and m_bRecreateRT is set, so
                        // creation is attempted again later instead of drawing on a stale target.
                        if (!m_rd.OnClientBoundsChanged(clientWidth, clientHeight, m_bBufferedRendering))
                        {
                            // Retry render-target creation after a size change.
                            DisposeInstanciatedObjectsForRendering(true);
                            m_bRecreateRT = true;
                        }
                        else
                            ResetInitiatedShortCutState();
                    }
                    catch(SharpDX.SharpDXException sdxe) 
                    {
                        // The standard COM out-of-memory code is reported as a recoverable memory
                        // error before falling back. Any other SharpDX failure falls back
                        // silently.
                        if(sdxe.ResultCode.Code == E_OUTOFMEMORY)
                        {
                            FireErrorRaised(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, sdxe.Source, sdxe.Message, sdxe.StackTrace, false, sdxe);
                        }
                        // Every failure path tears down the Direct2D objects and switches to GDI.
                        // classicSuccessReturned then makes this method return false and leaves an
                        // update pending.
                        DisposeInstanciatedObjectsForRendering(true);
                        SetDirect3DToGDI();
                        classicSuccessReturned = true;
                    }
                    catch
                    {
                        DisposeInstanciatedObjectsForRendering(true);
                        SetDirect3DToGDI();
                        classicSuccessReturned = true;
                    }
                }
                
                if (m_reGDI != null)
                    m_reGDI.OnClientBoundsChanged(clientWidth, clientHeight, m_bBufferedRendering);
                if (m_viewXY != null)
                {
                    m_bIsUpdateForced = true;
                    m_viewXY.PerformMapping_validation();
                }
                ManageDataPointHasDrawn();
            }
            // This overwrites the true set by ManageDataPointHasDrawn, so after this line an
            // update is required only when the fallback path ran.
            m_bIsUpdateRenderRequired = classicSuccessReturned;
            #endregion
            // True only when no fallback happened and the chart is still in plain Direct2D state.
            // The cached Direct2D state or GDI also gives false.
            return !classicSuccessReturned && m_renderState == ChartRenderState.RenderDirect2D;
        }

        private void ManageDataPointHasDrawn()
        {
            m_bIsUpdateRenderRequired = true;

            if (m_eyeTrackingData != null)
                m_eyeTrackingData.OnChartResized(m_lClientWidth, m_lClientHeight);
        }

        private void ClearAreaForRendering(int width, int height)
        {
            var rect = new RectangleRD(0, 0, (float)width, height);
            // The clear only applies in the Direct2D states. GDI rendering does not use this
            // resource.
            if (m_rd != null && (m_renderState == ChartRenderState.RenderDirect2D || m_renderState == ChartRenderState.RenderDirect2DCached))
                m_rd.FillRectangleWithColor(rect, 0, ColorRD.White, ColorRD.White, ref m_clearAreaResource); // Background
        }

        internal bool OnResizeInner(double width, double height, bool helperFlag1 = false)
        {
            if (ChartResizing != null)
                ChartResizing(this, new EventArgs());

            // ChartResizing is raised before this check, so handlers still see a resize attempt on
            // a disposed chart before the exception.
            if (m_bDisposed)
                throw new ChartException(this, MessageType.DisposedObjectAction, StringResources.GetString(48542), true);

            ResetInitiatedShortCutState();
            m_bIsUpdateForced = true;
            GarbageCollectFreeObjectsAfterARenderPass(false);
            // An unchanged size ends the resize here with true. OnResize then neither marks an
            // update nor requests a repaint.
            if (BeforeTransformAnnotationPointCoordinates(width,height,helperFlag1)) return true;
            bool isReturningClassic = false;

            // True when the last surface size is larger than the new one in either dimension. For
            // example, a 1000-wide surface resized to 800 is true.
            bool requireGDIRefresh = m_clientHeight > m_lClientHeight || m_clientWidth > m_lClientWidth;
            // Nothing in this block runs when skipping is enabled and no render is pending or
            // logged for later.
            if (!m_bUpdateRenderSkipIfInprogress || m_bIsRenderPending || m_bIsUpdateRenderLoggedForLater)
                if (requireGDIRefresh || m_bIsRenderPending)
                {
                    if (m_bIsRenderPending)
                    {
                        // With thread-safe updates the resize is marshalled to the UI thread
                        // through Invoke. Otherwise only a repaint is requested, and only once the
                        // handle exists.
                        if (m_renderOptions.m_bThreadSafeUpdates && this.Created)
                            this.Invoke(m_delegateInnerOnResize);
                        else if (this.Created)
                            RequestRepaint();
                    }
                    else
                        OnResizeCore();

                    isReturningClassic = true;
                }
                else if (m_bIsUpdateRenderLoggedForLater)
                {
                    OnResizeCore();
                    isReturningClassic = true;
                }
            // This runs on every path past the unchanged-size check, including after a branch
            // above has already called it.
            OnResizeCore();
            return isReturningClassic;
        }

        internal void DisposeTextResources(bool dispose)
        {
            if (dispose)
            {
                if (m_listTextItems != null)
                {
                    foreach (RenderItem item in m_listTextItems)
                    {
                        if (item != null)
                        {
                            // Items are disposed and then their owner, geometry and brush links
                            // are cut so the list holds no graph of live objects.
                            item.Dispose();
                            item.Owner = null;
                            item.Geometry = null;
                            item.Brush = null;
                        }
                    }
                    m_listTextItems.Clear();
                }
                if (m_listTextShadows != null)
                {
                    foreach (TextShadow shadow in m_listTextShadows)
                        shadow.Dispose();
                }
                if (m_listTextShadows != null) m_listTextShadows.Clear();
                ResourceUtils.ReleaseAll(m_textLayoutCache);
                if (m_listMapItemTitles != null)
                {
                    foreach (MapItemTitle title in m_listMapItemTitles)
                        title.Dispose();
                }
                if (m_listMapItemTitles != null) m_listMapItemTitles.Clear();
            }
            m_listTextItems = null;
            m_listTextShadows = null;
            m_textLayoutCache = null;
            m_listMapItemTitles = null;
        }

        private void PerformDisposeInstanciatedObjects(bool performClear)
        {
            m_pointerView = null;
            if (performClear)
            {
                #region Reparenting
                // The parent is checked again inside the try, and any removal exception is
                // swallowed so disposal continues.
                if (this.Parent != null)
                {
                    try
                    {
                        if (this.Parent != null) this.Parent.Controls.Remove(this);
                    }
                    catch { }
                }
                #endregion

                #region Watermark events unsubscribe
                CustomWeakEventAggregator.Unsubscribe(customWatermarkEventHandler);
                customWatermarkEventHandler = null;
                #endregion

                #region Render tasks
                if (m_rtMemoryOOCheck != null)
                {
                    // The event is set before disposal so that any waiter is released rather than
                    // left blocked on a disposed handle.
                    m_rtMemoryOOCheck.Set();
                    m_rtMemoryOOCheck.Dispose();
                    m_rtMemoryOOCheck = null;
                }
                if (m_resizeLock != null)
                {
                    // The resize state is forced to stopped under the same lock the tick uses.
                    lock (m_resizeLock)
                        m_resizeTimerState = ResizeTimerState.Stopped;
                }
                #endregion

                #region Purge content from memory
                if (m_CustomHwnd != IntPtr.Zero) { DestroyCustomWindow(m_CustomHwnd); m_CustomHwnd = IntPtr.Zero; }
                if (m_customTextProviders != null) { m_customTextProviders.Dispose(); m_customTextProviders = null; }
                if (m_tcpProviders != null) { m_tcpProviders.Dispose(); m_tcpProviders = null; }
                if (m_markerTextProviders != null) { m_markerTextProviders.Dispose(); m_markerTextProviders = null; }
                if (m_gradientFillProviders != null) { m_gradientFillProviders.Dispose(); m_gradientFillProviders = null; }
                if (m_fontProviders != null) { m_fontProviders.Dispose(); m_fontProviders = null; }

                // The static SessionSwitch event is unhooked so that the chart is no longer
                // referenced from the system event list.
                SystemEvents.SessionSwitch -= SystemEvents_SessionSwitch;
                if ( m_listTmpAnnotations != null) m_listTmpAnnotations.DisposeAllAndClear();
                if (m_listAutoDispose != null) m_listAutoDispose.DisposeAllAndClear();
                if (m_listFreeAfterScalingAnnotations != null) m_listFreeAfterScalingAnnotations.DisposeAllAndClear();
                // Each timer is stopped and unhooked before disposal, so no tick reaches a
                // half-disposed chart.
                DeleteTimer(ref m_tmrDelayedUpdate, tmrDelayedUpdate_Tick, true);
                DeleteTimer(ref m_tmrInteraction, tmrInteraction_Tick, true);
                DeleteTimer(ref m_tmrAnimation, tmrAnimation_Tick, true);
                DeleteTimer(ref m_timerResizeUpdate, t_BufferedRendering_Tick, true);
                DeleteTimer(ref m_tmrDeferredRender, tmrDeferredRender_Tick, true);
                DeleteTimer(ref m_effectControllerTimer, EffectControllerTimer_Tick, true);
                DeleteTimer(ref m_scalingTimer, ScalingTimer_Tick, true);
                DeleteTimer(ref m_SetChartMessageAsCustomMessageTimer, tmrSetChartMessageAsCustomMessage_Tick, true);

                if (m_legendObject != null) m_legendObject.Dispose();
                #endregion

                #region Rendering
                // Listeners are told about disposal before per-frame data is freed and the chart
                // is unregistered from the manager.
                NotifyRenderState(RenderState.Disposing);
                GarbageCollectFreeObjectsAfterARenderPass(false);
                if (m_chartManager != null) m_chartManager.UnRegisterChart(this);

                ChartExtensions.ReleaseRendererObject(this, ref m_iRenderHandle);

                if (m_renderStopwatch != null) m_renderStopwatch.Stop();
                #endregion

                #region Fill
                if (m_fillBackground != null) m_fillBackground.Dispose();
                if (m_fillBackgroundColor != null) m_fillBackgroundColor.Dispose();
                if (m_fillEffectColor != null) m_fillEffectColor.Dispose();
                if (m_fillPanelBackColor != null) m_fillPanelBackColor.Dispose();
                if (m_listWeakItems != null)
                {
                    lock (m_listWeakItems)
                    {
                        // Weak items and their clone arrays are cleared under the list's lock, so
                        // holders cannot reach the items after disposal.
                        foreach (WeakPropertyCounter wr in m_listWeakItems)
                        {
                            wr.Item = null;
                            if (wr.CloneArray != null)
                                for (int iCount = wr.CloneArray.Length, i = 0; i < iCount; i++) wr.CloneArray[i] = null;
                        }

                        m_listWeakItems.Clear();
                    }
                }
                if (m_listHorizontalScrollBars != null) ChartExtensions.DisposeAndClear(m_listHorizontalScrollBars);
                if (m_listVerticalScrollBars != null) ChartExtensions.DisposeAndClear(m_listVerticalScrollBars);
                #endregion
                if (m_renderOptions != null) m_renderOptions.Dispose();
                if (m_tmrGDIOptionsChanged != null) m_tmrGDIOptionsChanged.Dispose();
                FreeNativeResourcesForDrawData();

                if (m_title != null) m_title.Dispose();
                #region object references remove
                if (m_listAnnotations != null) m_listAnnotations.Clear();
                if (m_listAnnotationsChartEnd != null) m_listAnnotationsChartEnd.Clear();
                if (m_listAnnotationsChartTop != null) m_listAnnotationsChartTop.Clear();
                if (m_listTitles != null) m_listTitles.Clear();
                if (m_listCustomLines != null) m_listCustomLines.Clear();
                if (m_listCustomLinesChartEnd != null) m_listCustomLinesChartEnd.Clear();
                if (m_listCustomLinesChartTop != null) m_listCustomLinesChartTop.Clear();
                if (m_listSeriesIndicators != null) m_listSeriesIndicators.Clear();
                if (m_listIndicatorAnnotations != null) m_listIndicatorAnnotations.Clear();
                if (m_listCustomDataLabels != null) m_listCustomDataLabels.Clear();
                if (m_listAxisLabel != null) m_listAxisLabel.Clear();
                if (m_listIndicators != null) m_listIndicators.DisposeAllAndClear();
                if (m_listIndicatorLines != null) m_listIndicatorLines.DisposeAllAndClear();
                if (m_listComputedSeries != null) m_listComputedSeries.Clear();
                if (m_listComputedCustomLines != null) m_listComputedCustomLines.Clear();
                if (m_listComputedCustomLinesLabels != null) m_listComputedCustomLinesLabels.Clear();
                if (m_listComputedCustomLinesMarkerLabels != null) m_listComputedCustomLinesMarkerLabels.Clear();
                #endregion

                #region 3D and XY views, finally also chart options disposed
                // The views are disposed before the rendering objects and chart options, since
                // they are built from those.
                if (m_view3D != null) m_view3D.Dispose();
                if (m_viewPie3D != null) m_viewPie3D.Dispose();
                if (m_viewPolar != null) m_viewPolar.Dispose();
                if (m_viewSmith != null) m_viewSmith.Dispose();
                if (m_viewXY != null) m_viewXY.Dispose();

                DisposeInstanciatedObjectsForRendering(performClear);
                if (m_chartOptions != null) m_chartOptions.Dispose();
                if (m_watchdogTimer != null) m_watchdogTimer.Dispose();
                if (m_watchdogTimer2 != null) m_watchdogTimer2.Dispose();
                if (m_watchdogTimer3 != null) m_watchdogTimer3.Dispose();
                #endregion
            }
            else
            {
                // Without performClear, only the rendering references are dropped. Nothing is
                // disposed here.
                DisposeInstanciatedObjectsForRendering(performClear);
            }

            // The nulling below runs on both paths, so every field is null afterwards whether or
            // not it was disposed.
            m_timerResizeUpdate = null;
            m_listTmpAnnotations = null;
            m_listAutoDispose = null;
            m_listFreeAfterScalingAnnotations = null;
            m_tmrDelayedUpdate = null;
            m_tmrDeferredRender = null;
            m_tmrAnimation = null;
            m_effectControllerTimer = null;
            m_scalingTimer = null;
            m_legendObject = null;
            m_mouseTracker = null;
            m_eyeTrackingData = null;
            m_chartManager = null;
            m_delegateInnerOnResize = null;
            m_iRenderHandle = -1;
            m_renderStopwatch = null;
            m_fillBackground = null;
            m_fillBackgroundColor = null;
            m_fillEffectColor = null;
            m_fillPanelBackColor = null;
            m_listHorizontalScrollBars = null;
            m_listVerticalScrollBars = null;
            m_delInvalidate = null;
            m_delBufferedRendering = null;
            m_delUpdate = null;
            m_delRepaint = null;
            m_delRecreate = null;
            m_cacheStorage = null;
            m_renderOptions = null;
            m_tmrGDIOptionsChanged = null;
            m_title = null;
            m_listAnnotations = null;
            m_listAnnotationsChartEnd = null;
            m_listAnnotationsChartTop = null;
            m_listTitles = null;
            m_listCustomLines = null;
            m_listCustomLinesChartEnd = null;
            m_listCustomLinesChartTop = null;
            m_listSeriesIndicators = null;
            m_listIndicatorAnnotations = null;
            m_listCustomDataLabels = null;
            m_listAxisLabel = null;
            m_listIndicators = null;
            m_listIndicatorLines = null;
            m_listComputedSeries = null;
            m_listComputedCustomLines = null;
            m_listComputedCustomLinesLabels = null;
            m_listComputedCustomLinesMarkerLabels = null;
            m_listWeakItems = null;
            m_boundingBoxes = null;
            m_listErrorRegistry = null;
            m_listScrollBar = null;
            m_listMapLabels = null;
            m_CustomDynamicTheme = null;
            m_DynamicTheme = null;
            m_view3D = null;
            m_viewPie3D = null;
            m_viewPolar = null;
            m_viewSmith = null;
            m_viewXY = null;
            m_resizeLock = null;
            m_hitTestCache = null;
            m_renderStatistics = null;
            // Text resources are disposed only with performClear and are nulled either way.
            DisposeTextResources(performClear);
            m_watchdogTimer = null;
            m_mouseDownTarget = null;
            m_mouseOverTarget = null;
            m_uxRecorder = null;
            m_chartOptions = null;
            m_watchdogTimer2 = null;
            m_watchdogTimer3 = null;
            m_weakPreStyleChangedHandler = null;
            if (m_listRuntimePropList != null)
                m_listRuntimePropList.Clear();
            m_listRuntimePropList = null;
        }

        private void DisposeInstanciatedObjectsForRendering(bool dispose = true)
        {
            m_renderState = ChartRenderState.None;
            if (dispose)
            {
                // The engines are captured before the fields are nulled, so they can still be
                // disposed and unhooked below.
                IRenderingEngine engine = m_rd;
                IRenderingEngine orgEngine = m_OrgEngine;
                // When an original engine exists, per-frame data is freed and listeners are
                // notified before it is restored, then notified again for the active engine.
                if (m_OrgEngine != null)
                {
                    GarbageCollectFreeObjectsAfterARenderPass(false);
                    NotifyRenderState(RenderState.EngineReleased);
                    m_rd = m_OrgEngine;
                }
                NotifyRenderState(RenderState.EngineReleased);
                // Full release, including size-bound bitmaps, runs before the bitmap fields are
                // released.
                GarbageCollectFreeObjectsAfterARenderPass(true);
                ResourceUtils.Release(ref m_clearAreaResource);
                ResourceUtils.Release(ref m_chartBitmap);
                ResourceUtils.Release(ref m_chartBitmap2);
                ResourceUtils.Release(ref m_overlayBitmap);
                m_renderTarget = null;
                m_renderTargetBackup = null;
                m_rd = m_OrgEngine = null;
                if (m_reGDI != null) m_reGDI.Dispose();
                if (engine != null)
                {
                    // DeviceLost is detached before disposal so that a late device-lost callback
                    // cannot re-enter a torn-down chart.
                    engine.DeviceLost -= RenderingEngine_DeviceLost;
                    engine.Dispose();
                }
                if (orgEngine != null)
                {
                    orgEngine.DeviceLost -= RenderingEngine_DeviceLost;
                    orgEngine.Dispose();
                }
            }
            // With dispose false, these fields are just dropped, and a render target id of -1
            // marks no target.
            m_iRenderTargetId = -1;
            m_renderTarget = null;
            m_renderTargetBackup = null;
            m_OrgEngine = null;
            m_reGDI = null;
            m_rd = null;
            m_clearAreaResource = null;
            m_chartBitmap = null;
            m_chartBitmap2 = null;
            m_overlayBitmap = null;
            m_renderDevice = null;
        }
    }
}

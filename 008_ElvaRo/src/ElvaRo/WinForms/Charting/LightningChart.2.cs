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
    public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt
    {
        #region Event handling

        private const int E_OUTOFMEMORY = unchecked((int)0x8007000E);

        /// <summary>
        /// Mouse move event. Raised when mouse cursor is moved over the chart.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs eventArgs)
        {
            // Input that arrives during or after disposal is dropped without calling the base
            // handler.
            if (m_bDisposed) return;
            Action performBaseAndCapture = delegate 
                { 
                    base.OnMouseMove(eventArgs); 
                };

            // When device interaction is off, only the base event and capture run. Pointer
            // positions are not tracked.
            if (!m_chartOptions.m_bAllowUserInteractionWithInteractionDevice)
            {
                performBaseAndCapture();
                return;
            }

            var se = ChartExtensions.ToDeviceEventArgs(eventArgs, this, UserInteractiveDeviceEventType.Moved);
            // While a context menu is just opening, the move is not fed to the interaction logic.
            if (m_bContextMenuJustOpeningAfter) { performBaseAndCapture(); return; }

            // This stores the position in lmtfd, not the down point.
            ConvertToMinPointData(se, false);
            // A move to the same position, such as a repeated message, skips interaction
            // processing. Base events and capture still run.
            if (lmtfd == lmtdl)
            {
                performBaseAndCapture();
                return;
            }

            // The position is recorded before processing, so re-entrant moves compare against the
            // new point.
            lmtdl = lmtfd;
      
            ibijw(se);

            performBaseAndCapture();
        }

        private bool ContainsClick(ElvaRo.RenderingDefinitions.PointFloat currentMousePosition, uint firstTaskIdIndex)
        {
            ElvaRo.RenderingDefinitions.PointFloat returnValue = new ElvaRo.RenderingDefinitions.PointFloat();
            // True only when a stored mouse-down position exists for that task index and equals
            // the current position exactly.
            return ( m_touchPointContainer.TryGetPosition(firstTaskIdIndex, ref returnValue)) && returnValue == currentMousePosition;             
        }

        /// <summary>
        /// Mouse down event. Raised when mouse down is over the chart.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs eventArgs)
        {
            if (m_bDisposed) return;
            // Focus is taken even when interaction is disabled, so keyboard input goes to the
            // chart after a click.
            this.Focus();
            Action performBaseAndCapture = delegate
            {
                base.OnMouseDown(eventArgs);
            };
            
            if (!m_chartOptions.m_bAllowUserInteractionWithInteractionDevice)
            {
                performBaseAndCapture();
                return;
            }
            
            LastMouseDown = eventArgs;
            UserInteractiveDeviceEventArgs se = ChartExtensions.ToDeviceEventArgs(eventArgs, this, UserInteractiveDeviceEventType.ButtonDown);
            // The down point goes to m_currentMouseDownPosition and leaves the current position
            // used for move comparison unchanged.
            ConvertToMinPointData(se, true);
            ibijw(se);
            
            performBaseAndCapture();
        }

        /// <summary>
        /// Mouse up event. Raised when mouse up is over the chart.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs eventArgs)
        {
            if (m_bDisposed) return;
            
            if (m_viewXY.m_listXAxes != null)
            {
                foreach (AxisX axis in m_viewXY.m_listXAxes)
                {
                    // Releasing the button ends any in-progress scaling. Axes that were continuing
                    // switch to fit, including when interaction is disabled.
                    if (axis.m_scalingContinuation != AxisXYBase.ScalingContinuation.None)
                    {
                        axis.m_scalingContinuation = AxisXYBase.ScalingContinuation.Fit;
                        axis.m_enumMouseActionState = AxisXYBase.AxisAction.Idle;
                    }
                }
            }
            if (m_viewXY.m_listYAxes != null)
            {
                foreach (AxisY axis in m_viewXY.m_listYAxes)
                {
                    if (axis.m_scalingContinuation != AxisXYBase.ScalingContinuation.None)
                    {
                        axis.m_scalingContinuation = AxisXYBase.ScalingContinuation.Fit;
                        axis.m_enumMouseActionState = AxisXYBase.AxisAction.Idle;
                    }
                }
            }
            LastMouseUp = eventArgs;
            var se = ChartExtensions.ToDeviceEventArgs(eventArgs, this, UserInteractiveDeviceEventType.ButtonUp);
            Action performBaseAndCapture = delegate { base.OnMouseUp(eventArgs); };
            if (!m_chartOptions.m_bAllowUserInteractionWithInteractionDevice)
            {
                performBaseAndCapture();
                return;
            }

            ConvertToMinPointData(se, false);
            ibijw(se);

            performBaseAndCapture();
        }

        /// <summary>
        /// Mouse click event. Raised when mouse is clicked over the chart.
        /// </summary>
        protected override void OnMouseClick(MouseEventArgs args)
        {
            if (m_bDisposed) return;
            Action performBaseAndCapture = delegate
                { 
                    base.OnMouseClick(args); 
                };

            UserInteractiveDeviceEventArgs metaEvent = null;
            if (!m_chartOptions.m_bAllowUserInteractionWithInteractionDevice)
            {
                performBaseAndCapture(); 
                return;
            }

            metaEvent = ChartExtensions.ToDeviceEventArgs(args, this, UserInteractiveDeviceEventType.ButtonClicked);

            ibijw(metaEvent);

            performBaseAndCapture();
        }

        /// <summary>
        /// Mouse double click event.
        /// </summary>
        protected override void OnMouseDoubleClick(MouseEventArgs eventArgs)
        {
            if (m_bDisposed) return;
            Action func = () => { base.OnMouseDoubleClick(eventArgs); };
            if (!m_chartOptions.m_bAllowUserInteractionWithInteractionDevice)
            {
                func();
                return;
            }

            var se = ChartExtensions.ToDeviceEventArgs(eventArgs, this, UserInteractiveDeviceEventType.ButtonDoubleClicked);
            ibijw(se);

            func();
        }

        internal Double2 ConvertToMinPointData(UserInteractiveDeviceEventArgs mEvent, bool saveDownPoint = false)
        {
            double px = mEvent.Position.X;
            if (saveDownPoint)
                m_currentMouseDownPosition = new Double2(px, mEvent.Position.Y);
            else
                lmtfd = new Double2(px, mEvent.Position.Y);

            return new Double2(px, mEvent.Position.Y);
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

        private void DeleteTimer(ref System.Windows.Forms.Timer timer, EventHandler tickHandler, bool dispose = true)
        {
            if (timer != null)
            {
                // The timer is stopped and its handler detached first. With dispose set to false
                // the stopped instance is kept for reuse.
                timer.Stop();
                timer.Tick -= tickHandler;
                if (dispose)
                {
                    timer.Dispose();
                    timer = null;
                }
            }
        }

        private void DeleteTimer(ref System.Timers.Timer timer, System.Timers.ElapsedEventHandler elapsedHandler)
        {
            if (timer != null)
            {
                timer.Stop();
                timer.Elapsed -= elapsedHandler;
                timer.Dispose();
                timer = null;
            }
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

        // Body: 016 LightningChart.5.cs DisposeMapData(bool) (same slot in the dispose path), on 008's map-label lists
        // (lmtjw/lmtjz/lmtkb, LightningChart.Fields.cs); the first-commit body is in LightningChart.2.Uncalled.cs.
        internal void DisposeTextResources(bool dispose)
        {
            // Owned map texts, shadows, shape data and titles are disposed only when disposing
            // explicitly; the references are always dropped so later code sees null lists.
            if (dispose)
            {
                //delete all data and empty lists
                if (lmtjw != null)
                {
                    foreach (var drawItem in lmtjw)
                    {
                        if (drawItem != null)
                        {
                            drawItem.Dispose();
                            // Font and related objects are cleared after disposal so the item
                            // keeps no references that would hold them alive.
                            drawItem.m_font = null;
                            drawItem.m_objectRelated = null;
                            drawItem.m_titleRelated = null;
                        }
                    }
                    lmtjw.Clear();
                }
                if (lmtjz != null)
                {
                    foreach (var shadow in lmtjz)
                    {
                        shadow.Dispose();
                    }
                }
                if (lmtjz != null)
                {
                    lmtjz.Clear();
                }
                ElvaRo.RenderingEngine.DrawData.Dispose(lmtkb);
                if (m_listMapItemTitles != null)
                {
                    foreach (var itemTitle in m_listMapItemTitles)
                    {
                        itemTitle.Dispose();
                        itemTitle.Font = null;
                    }
                }
                if (m_listMapItemTitles != null)
                {
                    m_listMapItemTitles.Clear();
                }
            }
            lmtjw = null;
            lmtjz = null;
            lmtkb = null;
            m_listMapItemTitles = null;
        }

        /// <summary>
        /// Free's contained resources.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Re-entry during disposal and repeated calls are ignored.
            if (m_bDisposing || m_bDisposed) return;
            #region Statement: Indicate Disposing

            m_bDisposing = true;

            if (disposing)
            {
                MouseEnter -= ibijv;
                MouseLeave -= ibijt;
                // The old parent is laid out again when it differs from the stored keeper, so it
                // closes the gap left by the chart.
                if (this.Parent != m_parentKeeper)
                {
                    if (m_parentKeeper != null) m_parentKeeper.PerformLayout();
                    m_parentKeeper = null;
                }
                this.Parent = null;
                m_IsReparentedCustomChart++;
            }
            #endregion

            m_parentKeeper = null;
            m_mouseReferenceControl = null;
            m_VisibleRangeRect = RectangleRD.Empty;

            PerformDisposeInstanciatedObjects(disposing);         
            
            if (disposing && (components != null))
                components.Dispose();
            m_isStartDispose = 0;

            // The total chart count is decremented before base disposal, while the chart is
            // still marked not disposed (016 Dispose: UpdateTotalChartCount(m_iTotalChartCount -= 1, Disposing) = ibifl/lmthe).
            if (!m_bDisposed)
                ibifl(lmthe -= 1, disposing);
            base.Dispose(disposing);
            // The flag is set last. Input handlers use it to ignore events after this point.
            m_bDisposed = true;
        }

        /// <summary>
        /// Raised when parent has changed.
        /// </summary>
        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);

            Control parentNow = Parent;

            #region Statement: Custom chart reparenting
            // When the parent changes, the previous parent is laid out again before the new one is
            // stored.
            if (parentNow != m_parentKeeper)
            {
                if (m_parentKeeper != null)
                    m_parentKeeper.PerformLayout();

                m_parentKeeper = parentNow;
            }
            #endregion
        }

        /// <summary>
        /// Raised when chart is resized.
        /// </summary>
        protected override void OnResize(EventArgs eventArgs)
        {
            // Body of 016 LightningChart.5.cs HandleRenderSizeChanged(width, height) with the client size in pixels, then base.OnResize
            // (016 → 008 as in t_BufferedRendering_Tick; BeginUpdateInternal → ibigs, DoResize → OnResizeInner, DrawChart → CheckNonActivatedHandling,
            // InvalidateVisual → Invalidate; 016's DeviceState test has no 008 twin). First-commit body: LightningChart.2.Uncalled.cs.
            double width = this.ClientSize.Width;
            double height = this.ClientSize.Height;
            if (!m_bDisposing)
            {
                if (m_renderOptions != null && m_renderOptions.m_bUpdateOnResize)
                {
                    DpiHelper.UpdateDpiFromSystem();
                    FreeAllDrawData();
                    OnResizeInner(width, height, false);
                    CheckNonActivatedHandling();
                    this.Invalidate();
                }
                else
                {
                    lock (m_renderingStateLock)
                    {
                        if (m_bEnableBeginUpdateCountOnResizeTimer)
                        {
                            m_bEnableBeginUpdateCountOnResizeTimer = false;
                            ibigs();
                        }
                        if (lmtfk != dgjsy.exlva)
                        {
                            lmtfk = dgjsy.exlvb;
                        }
                    }
                    m_VisibleRangeRect = new RectangleRD(0, 0, (float)width, (float)height);

                    if (m_timerResizeUpdate == null)
                    {
                        m_timerResizeUpdate = new System.Windows.Forms.Timer();
                        m_timerResizeUpdate.Tick += t_BufferedRendering_Tick;
                    }
                    m_timerResizeUpdate.Stop();
                    if (m_renderOptions != null)
                    {
                        m_timerResizeUpdate.Interval = m_renderOptions.m_iUpdateOnResizeTimeInterval;
                    }
                    else
                    {
                        m_timerResizeUpdate.Interval = 1000;
                    }
                    m_timerResizeUpdate.Start();
                }
            }

            base.OnResize(eventArgs);
        }

        private void t_BufferedRendering_Tick(object sender, EventArgs e)
        {
            // Body of 016 LightningChart.5.cs m_timerResizeUpdate_Tick (016 → 008: m_renderingState → lmtfk, RenderingState → dgjsy
            // (DrawingEnabled exluz, DrawingDisabled exlva, DrawingDisabledByResize exlvb), m_iBeginEndUpdateCount → lmtgx,
            // DoResize(ActualWidth, ActualHeight) → OnResizeInner(ClientSize, pixels), m_resizeEventArgs → m_VisibleRangeRect).
            // First-commit body: LightningChart.2.Uncalled.cs.
            if (m_bDisposing)
            {
                return;
            }
            m_timerResizeUpdate.Stop();
            FreeAllDrawData();
            this.m_bEnableBeginUpdateCountOnResizeTimer = true;
            lock (m_renderingStateLock)
            {
                lmtgx--;
                if (lmtfk == dgjsy.exlvb || lmtfk == dgjsy.exlva)
                {
                    lmtfk = dgjsy.exluz;
                }
            }
            if (lmtfk == dgjsy.exluz)
            {
                OnResizeInner(this.ClientSize.Width, this.ClientSize.Height, false);
                FullRepaint();
            }
            m_VisibleRangeRect = RectangleRD.Empty;
        }

        // from 016 LightningChart.Fields.cs (m_bEnableBeginUpdateCountOnResizeTimer): one BeginUpdate per burst of resizes.
        internal bool m_bEnableBeginUpdateCountOnResizeTimer;

        /// <summary>
        /// Stores the client size in pixels after refreshing the DPI factors (joined from 011 LanneRen.4.cs, SetClientSize;
        /// the frame entry in LanneRen.3.cs calls it when the stored size is 1 or less). Fractions are truncated.
        /// </summary>
        internal void SetClientSize(double width, double height)
        {
            UpdateDPI();
            lmtct = (int)width;
            lmtcs = (int)height;
        }

        internal void OnResizeInner()
        {
            OnResizeInner(this.ClientSize.Width, this.ClientSize.Height, false);
        }

        internal bool OnResizeInner(double width, double height, bool helperFlag1 = false)
        {
            // Body of 016 LightningChart.5.cs DoResize(newWidth, newHeight, paramsInDips) (016 → 008: InitializeResize →
            // BeforeTransformAnnotationPointCoordinates (same test and stores), m_iResizeWidth/Height → m_lClientWidth/Height,
            // m_bRenderingPending → m_bIsRenderPending, m_bHeadlessMode → m_renderOptions.HeadlessMode, DoDrawChart →
            // CheckNonActivatedHandling; 016's CreateWpfImageAndSetControlContent (the WPF image) and m_bCaptureImage have no
            // WinForms twin). First-commit body: LightningChart.2.Uncalled.cs.
            if (m_bDisposed)
            {
                throw new ChartException(this, MessageType.DisposedObjectAction, "Resizing disposed chart.", true);
            }

            UpdateDPI();

            if (BeforeTransformAnnotationPointCoordinates(width, height, helperFlag1))
            {
                return true;
            }

            if (helperFlag1)
            {
                width = DpiHelper.DipToPx(width, false);
                height = DpiHelper.DipToPx(height, true);
            }

            m_lClientWidth = (int)width;
            m_lClientHeight = (int)height;
            bool bResizePossibleInDrawChartMain = false;
            bool headless = m_renderOptions != null && m_renderOptions.HeadlessMode;

            if (!m_bIsRenderPending || headless)
            {
                if (headless && !bResizePossibleInDrawChartMain)
                {
                    CheckNonActivatedHandling();
                    bResizePossibleInDrawChartMain = true;
                }
            }

            return bResizePossibleInDrawChartMain;
        }

        private bool BeforeTransformAnnotationPointCoordinates(double width, double height, bool helperFlag1 = false)
        {
            // A repeated call with the same size and no DIP conversion only refreshes the integer
            // client size and returns true. The caller then skips the whole resize. For example,
            // two calls with 800 x 600 do the work once.
            if (!helperFlag1 && m_dV_width == width && m_dV_height == height)
            {
                m_lClientWidth = (int)width; m_lClientHeight = (int)height;
                // The flag is only ever raised here, never cleared, so an earlier pending update
                // survives an unchanged size.
                m_bIsUpdateRenderRequired |= (m_clientWidth != m_lClientWidth) || (m_clientHeight != m_lClientHeight);
                return true;
            }
            // The values are cached before DIP conversion, so the next comparison is against the
            // caller's units and not the converted pixels.
            m_dV_width = width; m_dV_height = height;
            // When helperFlag1 is set, width and height are in device-independent units and are
            // converted to pixels per axis before truncation to int.
            if (helperFlag1)
            {
                width = DpiHelper.DipToPx(width, false);
                height = DpiHelper.DipToPx(height, true);
            }
            m_lClientWidth = (int)width; m_lClientHeight = (int)height;
            m_bIsUpdateRenderRequired |= (m_clientWidth != m_lClientWidth) || (m_clientHeight != m_lClientHeight);
            
            return false;
        }

        internal void GarbageCollectFreeObjectsAfterARenderPass(bool clearAllForResize = false)
        {
            // Body of 016 LightningChart.5.cs FreeAllDrawData (joined in LightningChart.Joined.cs): the same per-pass/full release,
            // clearAllForResize = its engineChanging (016 FullRepaint passes true where 008's passes true). First-commit body: LightningChart.2.Uncalled.cs.
            FreeAllDrawData(clearAllForResize);
        }

        /// <summary>
        /// Force chart repaint.
        /// </summary>
        public void FullRepaint()
        {
            // Body of 016 LightningChart.5.cs FullRepaint (016 → 008: ActualWidth/Height → ClientSize, UpdateClientSizeFromDPI → SetClientSize,
            // ViewXY.UpdateDrawRoundGraphSegmentInfo → UpdateGraphSegmentInfo, ResetTitlePosition → ibigv, DoDrawChart → CheckNonActivatedHandling).
            // First-commit body: LightningChart.2.Uncalled.cs.
            double newWidth = this.ClientSize.Width;
            double newHeight = this.ClientSize.Height;
            SetClientSize(newWidth, newHeight);
            if (m_viewXY != null)
            {
                m_viewXY.UpdateGraphSegmentInfo();
            }
            FreeAllDrawData(engineChanging: true);
            ibigv();
            CheckNonActivatedHandling();
        }
        #endregion
    }
}

/*
 * Handles mouse input, resizing, reparenting and teardown for the WinForms chart control. Each
 * mouse override returns at once after disposal. Otherwise it hands the pointer event to the
 * active view when user interaction is allowed, then calls the base handler last so subscribers of
 * the Control events still run. Resizes are handled in one of two ways: they rebuild immediately,
 * or a restartable timer defers them and its tick lowers lmtgx and restores lmtfk under
 * m_renderingStateLock. Dispose blocks re-entry, detaches the control from its parent, then
 * releases timers, views, themes, engines and text lists before base disposal.
 */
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

        /// <summary>
        /// HRESULT for out-of-memory; unchecked is needed because 0x8007000E is above int.MaxValue
        /// and only fits an int as a negative value.
        /// </summary>
        private const int E_OUTOFMEMORY = unchecked((int)0x8007000E);

        /// <summary>
        /// Mouse move event. Raised when mouse cursor is moved over the chart.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs eventArgs)
        {
            // Once disposed, not even the base handler runs, so MouseMove subscribers get nothing
            // after disposal.
            if (m_bDisposed) return;
            // Wrapping the base call lets every exit path below raise the Control event, and
            // always after the chart has done its own handling.
            Action performBaseAndCapture = delegate 
                { 
                    base.OnMouseMove(eventArgs); 
                };

            // With interaction switched off, only the base handler runs: user code still receives
            // moves, but no view sees them.
            if (!m_chartOptions.m_bAllowUserInteractionWithInteractionDevice)
            {
                performBaseAndCapture();
                return;
            }

            var se = ChartExtensions.ToDeviceEventArgs(eventArgs, this, UserInteractiveDeviceEventType.Moved);
            // While m_bContextMenuJustOpeningAfter is set, moves skip position tracking and the
            // views entirely.
            if (m_bContextMenuJustOpeningAfter) { performBaseAndCapture(); return; }

            // This stores the position in lmtfd, not the down point.
            ConvertToMinPointData(se, false);
            // lmtdl holds the last forwarded move position, so a move event whose converted
            // position equals it is not forwarded to the views again.
            if (lmtfd == lmtdl)
            {
                performBaseAndCapture();
                return;
            }

            // Recorded before forwarding, so the next move is compared against this one even if
            // the view handling throws.
            lmtdl = lmtfd;
      
            ForwardDeviceEventToView(se);

            performBaseAndCapture();
        }

        /// <summary>
        /// True only when m_touchPointContainer has a stored position for firstTaskIdIndex and that
        /// position equals currentMousePosition exactly; when no entry is found, the result is
        /// false whatever the current position is.
        /// </summary>
        private bool ContainsClick(ElvaRo.RenderingDefinitions.PointFloat currentMousePosition, uint firstTaskIdIndex)
        {
            ElvaRo.RenderingDefinitions.PointFloat returnValue = new ElvaRo.RenderingDefinitions.PointFloat();
            return ( m_touchPointContainer.TryGetPosition(firstTaskIdIndex, ref returnValue)) && returnValue == currentMousePosition;             
        }

        /// <summary>
        /// Mouse down event. Raised when mouse down is over the chart.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs eventArgs)
        {
            if (m_bDisposed) return;
            // Focus is taken before the interaction check, so a click gives the chart keyboard
            // focus even when interaction is disabled.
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
            
            // LastMouseDown is only updated when interaction is allowed, unlike LastMouseUp in
            // OnMouseUp.
            LastMouseDown = eventArgs;
            UserInteractiveDeviceEventArgs se = ChartExtensions.ToDeviceEventArgs(eventArgs, this, UserInteractiveDeviceEventType.ButtonDown);
            // Passing true stores the press in m_currentMouseDownPosition and leaves lmtfd, the
            // last move position, untouched.
            ConvertToMinPointData(se, true);
            ForwardDeviceEventToView(se);
            
            performBaseAndCapture();
        }

        /// <summary>
        /// Mouse up event. Raised when mouse up is over the chart.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs eventArgs)
        {
            if (m_bDisposed) return;
            
            // This runs before the interaction check. Any X or Y axis with a scaling continuation
            // other than None is switched to Fit and its mouse action set back to Idle, so a
            // button release ends axis drag-scaling even when interaction is turned off. A null
            // axis list is skipped.
            if (m_viewXY.m_listXAxes != null)
            {
                foreach (AxisX axis in m_viewXY.m_listXAxes)
                {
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
            // Stored on every release, whether or not interaction is allowed.
            LastMouseUp = eventArgs;
            var se = ChartExtensions.ToDeviceEventArgs(eventArgs, this, UserInteractiveDeviceEventType.ButtonUp);
            Action performBaseAndCapture = delegate { base.OnMouseUp(eventArgs); };
            if (!m_chartOptions.m_bAllowUserInteractionWithInteractionDevice)
            {
                performBaseAndCapture();
                return;
            }

            // The release position goes into lmtfd like a move, but lmtdl is not updated, so the
            // next move is still compared with the last forwarded move.
            ConvertToMinPointData(se, false);
            ForwardDeviceEventToView(se);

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

            // Clicks are forwarded without position conversion; the event carries its own
            // position.
            metaEvent = ChartExtensions.ToDeviceEventArgs(args, this, UserInteractiveDeviceEventType.ButtonClicked);

            ForwardDeviceEventToView(metaEvent);

            performBaseAndCapture();
        }

        /// <summary>
        /// Mouse double click event.
        /// </summary>
        protected override void OnMouseDoubleClick(MouseEventArgs eventArgs)
        {
            if (m_bDisposed) return;
            // Follows the same pattern as the other handlers: forward to the views when allowed,
            // then raise the base event.
            Action func = () => { base.OnMouseDoubleClick(eventArgs); };
            if (!m_chartOptions.m_bAllowUserInteractionWithInteractionDevice)
            {
                func();
                return;
            }

            var se = ChartExtensions.ToDeviceEventArgs(eventArgs, this, UserInteractiveDeviceEventType.ButtonDoubleClicked);
            ForwardDeviceEventToView(se);

            func();
        }

        /// <summary>
        /// Copies the event position into a Double2. A press (saveDownPoint true) goes to
        /// m_currentMouseDownPosition, any other event to lmtfd. The same coordinates are returned
        /// as a new value, which the handlers here ignore.
        /// </summary>
        internal Double2 ConvertToMinPointData(UserInteractiveDeviceEventArgs mEvent, bool saveDownPoint = false)
        {
            double px = mEvent.Position.X;
            if (saveDownPoint)
                m_currentMouseDownPosition = new Double2(px, mEvent.Position.Y);
            else
                lmtfd = new Double2(px, mEvent.Position.Y);

            return new Double2(px, mEvent.Position.Y);
        }

        // The dispose steps on this control's fields: the constructor's 1000 ms timer lmtbl/ibilg, the frame-delay timer lmtbp/DelayedFrameTimer_Tick and the device-recreate tick RenderDeviceRecreaterTimer_Tick (set up
        // by the constructor's SetupTimer calls); the effect/rendering-gap/frame-limiter stopwatches lmtcl/lmtip/lmtiq, the map/polar-sector/polygon blink fills lmtcm/lmtcn/lmtco,
        // the enhanced-AA target lmtds, the visible X axes lmtkt and the map-name rectangle lists lmtjx/lmtjy/lmtka. The legend-box layout calculator keeps no view reference, so
        // the field is just nulled.
        private void PerformDisposeInstanciatedObjects(bool performClear)
        {
            // With performClear true, every owned object is disposed in the order below. With
            // false, only the rendering objects are handled by
            // DisposeInstanciatedObjectsForRendering. The nulling block after the branch runs in
            // both cases, so the chart keeps no references either way.
            if (performClear)
            {
                // The licence-change handler is held by the aggregator through a weak reference (LanneRen.ViewsAndUpdates subscribes it).
                if (lmtir != null)
                {
                    // lmtir is signalled with Set before it is disposed, so whatever waits on it
                    // is released first.
                    lmtir.Set();
                    lmtir.Dispose();
                    lmtir = null;
                }
                if (m_renderingStateLock != null)
                {
                    lock (m_renderingStateLock)
                    {
                        // lmtfk is set under m_renderingStateLock, the lock OnResize and the
                        // resize tick also use. OnResize never replaces exlva, and the tick
                        // returns early while m_bDisposing is set, so this value holds for the
                        // rest of disposal.
                        lmtfk = dgjsy.exlva;
                    }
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
                // A static event keeps a reference to its subscriber, so the handler is removed to
                // stop the disposed chart from staying reachable and receiving session switches.
                SystemEvents.SessionSwitch -= SystemEvents_SessionSwitch;
                if (m_listDrawedAnnotations != null)
                {
                    m_listDrawedAnnotations.DisposeAllAndClear();
                }
                // Each DeleteTimer call stops the timer, unhooks its tick, disposes it and nulls
                // the field through ref, so no tick can run against state being torn down below; a
                // null field is skipped.
                DeleteTimer(ref lmtbp, DelayedFrameTimer_Tick);
                DeleteTimer(ref m_timerRenderDeviceRecreater, RenderDeviceRecreaterTimer_Tick);
                DeleteTimer(ref m_timerResizeUpdate, t_BufferedRendering_Tick);
                DeleteTimer(ref lmtbl, ibilg);
                DeleteTimer(ref m_effectControllerTimer, EffectTimer_Tick);
                DeleteTimer(ref m_scalingTimer, ScalingTimer_Tick);
                if (m_annotationMapPowered != null)
                {
                    m_annotationMapPowered.Dispose();
                }
                // 3D series GPU resources are released with the Disposing reason before
                // FreeAllDrawData, and before any view is disposed.
                Dispose3DSeriesGpuResources(ElvaRo.Common.InternalEnums.FreeDrawDataReason.Disposing);
                FreeAllDrawData(engineChanging: false);
                if (m_chartManager != null)
                {
                    m_chartManager.RemoveChart(this);
                }
                // lmtds is released through ref here and set to -1 in the nulling block further
                // down.
                ChartExtensions.ReleaseRendererObject(this, ref lmtds);
                if (lmtcl != null)
                {
                    lmtcl.Stop();
                }
                if (m_fillBackground != null)
                {
                    m_fillBackground.Dispose();
                }
                if (lmtcm != null)
                {
                    lmtcm.Dispose();
                }
                if (lmtcn != null)
                {
                    lmtcn.Dispose();
                }
                if (lmtco != null)
                {
                    lmtco.Dispose();
                }
                if (m_qDelegateEventsAfterDraw != null)
                {
                    // The queue is locked while each entry's delegate and parameter slots are
                    // cleared, so any entry still referenced elsewhere no longer holds the
                    // callback or its arguments; the queue is then emptied.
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
                    // Scroll bars are disposed by index and the list is then cleared;
                    // m_currentlyInteractingScrollBar is disposed on its own further down.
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
                {
                    m_renderOptions.Dispose();
                }
                if (m_currentlyInteractingScrollBar != null)
                {
                    m_currentlyInteractingScrollBar.Dispose();
                }
                ibigv();
                if (m_title != null)
                {
                    m_title.Dispose();
                }
                if (lmtkt != null)
                {
                    lmtkt.Clear();
                }
                if (lmtjx != null)
                {
                    lmtjx.Clear();
                }
                if (lmtjy != null)
                {
                    lmtjy.Clear();
                }
                if (lmtka != null)
                {
                    lmtka.Clear();
                }
                if (m_listGridFillRectsX != null)
                {
                    m_listGridFillRectsX.Clear();
                }
                // The views, then the themes, are disposed before the rendering engines;
                // m_chartOptions and the GDI stencil fill follow the engine teardown.
                if (m_view3D != null)
                {
                    m_view3D.Dispose();
                }
                if (m_viewPie3D != null)
                {
                    m_viewPie3D.Dispose();
                }
                if (m_viewPolar != null)
                {
                    m_viewPolar.Dispose();
                }
                if (m_viewSmith != null)
                {
                    m_viewSmith.Dispose();
                }
                if (m_viewXY != null)
                {
                    m_viewXY.Dispose();
                }
                if (m_CustomDynamicTheme != null)
                {
                    m_CustomDynamicTheme.Dispose();
                }
                if (m_DynamicTheme != null)
                {
                    m_DynamicTheme.Dispose();
                }
                // The engine teardown is passed performClear, which is true in this branch, so
                // engines and chart-wide draw data are disposed rather than only dropped.
                DisposeInstanciatedObjectsForRendering(performClear);
                if (m_chartOptions != null)
                {
                    m_chartOptions.Dispose();
                }
                if (m_ddFillChartStencilGDI != null)
                {
                    m_ddFillChartStencilGDI.Dispose();
                }
            }
            else
            {
                // On the non-clearing path, the rendering teardown receives false and only resets
                // lmtfr and clears its fields without calling Dispose.
                DisposeInstanciatedObjectsForRendering(performClear);
            }
            // This block runs for both performClear values. On the finalizer path (performClear
            // false), managed objects are let go without their Dispose being called, following the
            // Dispose(bool) pattern.
            m_timerResizeUpdate = null;
            m_listDrawedAnnotations = null;
            lmtbl = null;
            m_timerRenderDeviceRecreater = null;
            m_effectControllerTimer = null;
            m_scalingTimer = null;
            m_annotationMapPowered = null;
            lmtbs = null;
            lmtbt = null;
            m_chartManager = null;
            lmtch = null;
            // lmtds is a numeric handle rather than a reference, so it is reset to -1 instead of
            // null.
            lmtds = -1;
            lmtcl = null;
            m_fillBackground = null;
            lmtcm = null;
            lmtcn = null;
            lmtco = null;
            m_listHorizontalScrollBars = null;
            m_listVerticalScrollBars = null;
            lmtgh = null;
            m_renderOptions = null;
            m_currentlyInteractingScrollBar = null;
            m_title = null;
            lmtkt = null;
            lmtjx = null;
            lmtjy = null;
            lmtka = null;
            m_listGridFillRectsX = null;
            m_qDelegateEventsAfterDraw = null;
            m_legendBoxLayoutCalculator = null;
            m_CustomDynamicTheme = null;
            m_DynamicTheme = null;
            m_view3D = null;
            m_viewPie3D = null;
            m_viewPolar = null;
            m_viewSmith = null;
            m_viewXY = null;
            lmtip = null;
            // The text lists are disposed only when performClear is true; otherwise
            // DisposeTextResources just nulls them.
            DisposeTextResources(performClear);
            lmtbq = null;
            lmthp = null;
            m_chartOptions = null;
            lmtiq = null;
        }

        /// <summary>
        /// Stops the timer before detaching its handler, so no further tick is raised. With dispose
        /// false, the stopped, unhooked timer stays in the field for reuse; with true, the caller's
        /// field is nulled through ref. A null timer is ignored.
        /// </summary>
        private void DeleteTimer(ref System.Windows.Forms.Timer timer, EventHandler tickHandler, bool dispose = true)
        {
            if (timer != null)
            {
                timer.Stop();
                timer.Tick -= tickHandler;
                if (dispose)
                {
                    timer.Dispose();
                    timer = null;
                }
            }
        }

        /// <summary>
        /// Overload for System.Timers.Timer fields, chosen by field type; unlike the WinForms
        /// overload, it always disposes and nulls.
        /// </summary>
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

        // Device state lmtfr (dgjsz: SystemEvents_SessionSwitch sets phltp/phlto for SessionInvalid/SessionValid), chart stencil lmtke and whole-area fill lmtkf (made at
        // the MakeRectangle statements), measure delegate lmtgt (set from m_rd's MeasureString), engine message handler ibige.
        private void DisposeInstanciatedObjectsForRendering(bool dispose = true)
        {
            // lmtfr is reset to dgjsz.phltj on both paths, before any engine is touched.
            lmtfr = dgjsz.phltj;
            if (dispose)
            {
                // Both the current engine and m_OrgEngine are captured before the fields are
                // cleared, so each can still be unhooked and disposed after the draw data built
                // with them is freed.
                IRenderingEngine iRenderingEngine = m_rd;
                IRenderingEngine oldEng = m_OrgEngine;
                // When m_OrgEngine is set, the draw data is freed first, and m_rd is then pointed
                // back at m_OrgEngine before the second round of frees.
                if (m_OrgEngine != null)
                {
                    FreeAllDrawData(engineChanging: false);
                    Dispose3DSeriesGpuResources(ElvaRo.Common.InternalEnums.FreeDrawDataReason.EngineChanged);
                    m_rd = m_OrgEngine;
                }
                // The 3D GPU resources and draw data are freed again, this time with
                // engineChanging true, before the stencil and fill objects are released.
                Dispose3DSeriesGpuResources(ElvaRo.Common.InternalEnums.FreeDrawDataReason.EngineChanged);
                FreeAllDrawData(engineChanging: true);
                DrawData.DisposeAndNull(ref lmtke);
                DrawData.DisposeAndNull(ref lmtkf);
                lmtgt = null;
                m_rd = (m_OrgEngine = null);
                if (m_reGDI != null)
                {
                    m_reGDI.Dispose();
                }
                if (iRenderingEngine != null)
                {
                    // The engine message handler is removed before Dispose, so messages the engine
                    // raises while disposing do not reach ibige.
                    iRenderingEngine.EngineMessage -= ibige;
                    iRenderingEngine.Dispose();
                }
                if (oldEng != null)
                {
                    oldEng.EngineMessage -= ibige;
                    oldEng.Dispose();
                }
            }
            // These fields are cleared on both paths; with dispose false, none of the objects
            // above were disposed.
            lmtgt = null;
            m_OrgEngine = null;
            m_reGDI = null;
            m_rd = null;
            lmtke = null;
            lmtkf = null;
        }

        // Frees the map-label lists (lmtjw/lmtjz/lmtkb, LightningChart.Fields.cs).
        internal void DisposeTextResources(bool dispose)
        {
            // Each list item is disposed, and its font and related-object references are cleared,
            // before the lists are emptied.
            if (dispose)
            {
                //delete all data and empty lists
                if (lmtjw != null)
                {
                    foreach (var drawItem in lmtjw)
                    {
                        // Null entries are skipped in lmtjw.
                        if (drawItem != null)
                        {
                            drawItem.Dispose();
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
                // lmtkb is released through the static DrawData.Dispose rather than per item.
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
            // Nulled on both paths, so with dispose false the lists are dropped without being
            // disposed.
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
            // m_bDisposing is set before any teardown, so nested Dispose calls return here;
            // OnResize and the resize tick also check it and stop doing work.
            if (m_bDisposing || m_bDisposed) return;
            #region Statement: Indicate Disposing

            m_bDisposing = true;

            if (disposing)
            {
                MouseEnter -= Chart_MouseEnter;
                MouseLeave -= Chart_MouseLeave;
                // If the tracked parent is no longer the actual one, that old parent is re-laid
                // out and forgotten. Setting Parent to null then raises OnParentChanged: when
                // m_parentKeeper was still the current parent, that handler calls its
                // PerformLayout and clears it, so either way the last parent gets one layout pass
                // without the chart.
                if (this.Parent != m_parentKeeper)
                {
                    if (m_parentKeeper != null) m_parentKeeper.PerformLayout();
                    m_parentKeeper = null;
                }
                this.Parent = null;
                m_IsReparentedCustomChart++;
            }
            #endregion

            // Cleared on both paths, including the finalizer path, where the parent was not
            // detached.
            m_parentKeeper = null;
            lmtlv = null;
            m_VisibleRangeRect = RectangleRD.Empty;

            // The disposing flag becomes performClear, so only an explicit Dispose disposes the
            // owned objects.
            PerformDisposeInstanciatedObjects(disposing);         
            
            if (disposing && (components != null))
                components.Dispose();
            m_isStartDispose = 0;

            // The total chart count is decremented before base disposal, while the chart is still marked not disposed
            // (UpdateTotalChartCount = SetTotalChartCount/lmthe).
            if (!m_bDisposed)
                SetTotalChartCount(lmthe -= 1, disposing);
            // m_bDisposed is set only after base.Dispose returns, so the mouse handlers keep
            // reading m_bDisposed as false until base disposal has completed.
            base.Dispose(disposing);
            m_bDisposed = true;
        }

        /// <summary>
        /// Raised when parent has changed.
        /// </summary>
        protected override void OnParentChanged(EventArgs e)
        {
            // The base runs first so ParentChanged subscribers see the new parent. The previous
            // parent, if any, is then re-laid out so it arranges its remaining children without
            // the chart. m_parentKeeper keeps the parent seen last, so the next change can find
            // the old one.
            base.OnParentChanged(e);

            Control parentNow = Parent;

            #region Statement: Custom chart reparenting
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
            // Handles the render size change with the client size in pixels, then base.OnResize (BeginUpdateInternal -> ibigs, DoResize ->
            // OnResizeInner, DrawChart -> CheckNonActivatedHandling, InvalidateVisual -> Invalidate).
            double width = this.ClientSize.Width;
            double height = this.ClientSize.Height;
            // While disposing, only base.OnResize runs.
            if (!m_bDisposing)
            {
                // The immediate path: DPI factors are refreshed, draw data freed, the chart
                // resized to the current client size and a repaint requested, all within this
                // event.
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
                    // The deferred path. Take three resizes 10 ms apart with an interval of 200:
                    // the first clears the flag and calls ibigs, and the other two skip it. The
                    // timer is restarted each time, so the tick fires once, 200 ms after the last
                    // resize. It performs a single lmtgx decrement and sets the flag again.
                    lock (m_renderingStateLock)
                    {
                        if (m_bEnableBeginUpdateCountOnResizeTimer)
                        {
                            m_bEnableBeginUpdateCountOnResizeTimer = false;
                            ibigs();
                        }
                        // lmtfk becomes exlvb unless it is exlva, so the value written during
                        // disposal is never replaced.
                        if (lmtfk != dgjsy.exlva)
                        {
                            lmtfk = dgjsy.exlvb;
                        }
                    }
                    // Holds the pending size until the tick resets it to Empty.
                    m_VisibleRangeRect = new RectangleRD(0, 0, (float)width, (float)height);

                    // The timer is created lazily on the first deferred resize. Stopping before
                    // starting restarts the countdown, so only the last resize of a burst leads to
                    // a tick.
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
                        // With no render options, the deferred resize waits 1000 ms.
                        m_timerResizeUpdate.Interval = 1000;
                    }
                    m_timerResizeUpdate.Start();
                }
            }

            // Runs on every path, including during disposal, so Resize subscribers are always
            // notified.
            base.OnResize(eventArgs);
        }

        private void t_BufferedRendering_Tick(object sender, EventArgs e)
        {
            // The resize timer tick. Names: m_renderingState -> lmtfk, RenderingState -> dgjsy (DrawingEnabled exluz,
            // DrawingDisabled exlva, DrawingDisabledByResize exlvb), m_iBeginEndUpdateCount -> lmtgx, DoResize(ActualWidth,
            // ActualHeight) -> OnResizeInner(ClientSize, pixels), m_resizeEventArgs -> m_VisibleRangeRect.
            if (m_bDisposing)
            {
                return;
            }
            // Stopped at once, so each burst of resizes produces a single tick.
            m_timerResizeUpdate.Stop();
            FreeAllDrawData();
            this.m_bEnableBeginUpdateCountOnResizeTimer = true;
            lock (m_renderingStateLock)
            {
                // The decrement and the state change share the lock with OnResize. Both exlvb and
                // exlva become exluz here, which is why the dispose path blocks this method
                // through m_bDisposing.
                lmtgx--;
                if (lmtfk == dgjsy.exlvb || lmtfk == dgjsy.exlva)
                {
                    lmtfk = dgjsy.exluz;
                }
            }
            // lmtfk is read outside the lock. When it is exluz, the chart is resized to the
            // current ClientSize, not the size recorded at the first resize, and fully repainted.
            if (lmtfk == dgjsy.exluz)
            {
                OnResizeInner(this.ClientSize.Width, this.ClientSize.Height, false);
                FullRepaint();
            }
            m_VisibleRangeRect = RectangleRD.Empty;
        }

        // One BeginUpdate per burst of resizes.
        internal bool m_bEnableBeginUpdateCountOnResizeTimer;

        /// <summary>
        /// Stores the client size in pixels after refreshing the DPI factors (the frame entry in LanneRen.RenderFrame.cs
        /// calls it when the stored size is 1 or less). Fractions are truncated.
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
            // DoResize(newWidth, newHeight, paramsInDips). Names: InitializeResize ->
            // BeforeTransformAnnotationPointCoordinates (same test and stores), m_iResizeWidth/Height ->
            // m_lClientWidth/Height, m_bRenderingPending -> m_bIsRenderPending, m_bHeadlessMode ->
            // m_renderOptions.HeadlessMode, DoDrawChart -> CheckNonActivatedHandling. A WinForms control needs no WPF image to
            // be created here.
            if (m_bDisposed)
            {
                // Resizing after disposal throws a ChartException.
                throw new ChartException(this, MessageType.DisposedObjectAction, "Resizing disposed chart.", true);
            }

            UpdateDPI();

            // An unchanged size, given in pixels, ends here with true. For example, two calls with
            // 800×600 return true on the second without reaching CheckNonActivatedHandling.
            if (BeforeTransformAnnotationPointCoordinates(width, height, helperFlag1))
            {
                return true;
            }

            // BeforeTransformAnnotationPointCoordinates converted only its own copies of the
            // parameters, so DIP input is converted again here before being stored.
            if (helperFlag1)
            {
                width = DpiHelper.DipToPx(width, false);
                height = DpiHelper.DipToPx(height, true);
            }

            m_lClientWidth = (int)width;
            m_lClientHeight = (int)height;
            // Starts false, and only the headless branch sets it, so a windowed chart returns
            // false from every call that gets past the unchanged-size check.
            bool bResizePossibleInDrawChartMain = false;
            bool headless = m_renderOptions != null && m_renderOptions.HeadlessMode;

            // The inner test reduces to headless: a pending render alone never triggers
            // CheckNonActivatedHandling here.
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
            // m_dV_width and m_dV_height keep the last requested size in the caller's units. A
            // repeat request in pixels only refreshes the client fields. m_bIsUpdateRenderRequired
            // is ORed, so this method never clears it; for instance, m_clientWidth 800 against a
            // new width of 1024 sets it.
            if (!helperFlag1 && m_dV_width == width && m_dV_height == height)
            {
                m_lClientWidth = (int)width; m_lClientHeight = (int)height;
                m_bIsUpdateRenderRequired |= (m_clientWidth != m_lClientWidth) || (m_clientHeight != m_lClientHeight);
                return true;
            }
            // The size is stored before conversion, so with helperFlag1 the next comparison uses
            // DIP values; the comparison above is skipped whenever helperFlag1 is true.
            m_dV_width = width; m_dV_height = height;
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
            // FreeAllDrawData (in LightningChart.XYAndMapRendering.cs): the per-pass/full release, clearAllForResize = its engineChanging.
            FreeAllDrawData(clearAllForResize);
        }

        /// <summary>
        /// Force chart repaint.
        /// </summary>
        public void FullRepaint()
        {
            // FullRepaint. Names: ActualWidth/Height -> ClientSize, UpdateClientSizeFromDPI -> SetClientSize, ViewXY.UpdateDrawRoundGraphSegmentInfo
            // -> UpdateGraphSegmentInfo, ResetTitlePosition -> ibigv, DoDrawChart -> CheckNonActivatedHandling.
            double newWidth = this.ClientSize.Width;
            double newHeight = this.ClientSize.Height;
            // SetClientSize refreshes the DPI factors and stores the truncated size before graph
            // segments are updated. Draw data is then freed with engineChanging true, as in the
            // engine teardown, while the resize paths use FreeAllDrawData's default.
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

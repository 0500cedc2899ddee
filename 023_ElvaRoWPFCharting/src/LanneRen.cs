/*
 * Handles the chart control's mouse input, resizing and teardown. The mouse overrides turn WPF
 * mouse events into UserInteractiveDeviceEventArgs with ToUserDeviceEventArgs and record the
 * pointer position through UpdateMousePosition, which mirrors x under right-to-left flow. They
 * manage mouse capture and click detection between button down and up, then hand each event to the
 * view that m_chartType selects. A size change is either applied and redrawn at once, when the
 * render options ask for update on resize, or deferred through a DispatcherTimer whose tick
 * applies the control's actual size, with the shared resize flags changed under m_updateLock.
 * ApplySize and UpdateStoredSize record the requested size in pixels, ResizeRenderingEngines
 * resets the engines to a pixel size and rebuilds size-dependent resources, and Dispose unhooks
 * events, frees draw data and engines, and keeps the static chart counters consistent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.Views.ViewRound;
using ElvaRo.WPF.Charting.Views.ViewXY;
using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;

namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : System.Windows.Controls.ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        // Fields that this class reads and writes and that none of its files declared.
        internal global::ElvaRo.RenderingDefinitions.Double2 rjpcu;
        /// <summary>
        /// When set, OnMouseUp calls OnMouseLeave after it has handled the release, then clears the
        /// flag.
        /// </summary>
        internal bool m_bFireMouseLeaveEvent;
        /// <summary>
        /// Raised around CaptureMouse and ReleaseMouseCapture so that a mouse move arriving while
        /// capture changes is marked handled in OnMouseMove, which also clears it.
        /// </summary>
        internal bool m_bMouseCaptureChanging;
        /// <summary>
        /// Set true by ResizeRenderingEngines each time it runs.
        /// </summary>
        internal bool rjpbg;
        internal bool rjpbh;
        /// <summary>
        /// Set true when ResizeRenderingEngines starts a resize of the XY view.
        /// </summary>
        internal bool rjpbi;
        internal int rjpcf;
        internal int rjpcg;
        /// <summary>
        /// Width and height last passed to UpdateStoredSize, kept before any DIP-to-pixel
        /// conversion so an unconverted repeat call can be detected.
        /// </summary>
        internal double rjpcl;
        internal double rjpcm;
        /// <summary>
        /// Set by the resize timer tick; the next deferred HandleSizeChange clears it and calls
        /// BeginUpdateInternal once.
        /// </summary>
        internal bool rjpdb;
        /// <summary>
        /// Resize timer, created on first deferred resize and restarted on each one, so only the
        /// last size change within the interval leads to a tick.
        /// </summary>
        internal global::System.Windows.Threading.DispatcherTimer rjpdd;
        /// <summary>
        /// Pending size from the deferred resize path; reset to Empty after the timer tick and on
        /// dispose. The parameterless ApplySize reads it.
        /// </summary>
        internal global::ElvaRo.RenderingDefinitions.RectangleRD rjpdr;
        /// <summary>
        /// Pointer position at the last button down, written when UpdateMousePosition gets
        /// isButtonDown true.
        /// </summary>
        internal global::ElvaRo.RenderingDefinitions.Double2 rjpec;
        /// <summary>
        /// Pointer position of the latest other device event; OnMouseMove compares it with rjpcu to
        /// skip moves that did not change position.
        /// </summary>
        internal global::ElvaRo.RenderingDefinitions.Double2 rjped;
        /// <summary>
        /// Last mouse-down arguments, stored by OnMouseDown when interaction is allowed.
        /// </summary>
        internal global::System.Windows.Input.MouseButtonEventArgs rjpee;
        /// <summary>
        /// Last mouse-up arguments, stored by OnMouseUp before the interaction check.
        /// </summary>
        internal global::System.Windows.Input.MouseButtonEventArgs rjpef;
        /// <summary>
        /// Set when the engine's ResetDevice reports failure during a resize.
        /// </summary>
        internal bool rjpeq;
        /// <summary>
        /// Set each time FreeDrawData frees the XY view's draw data.
        /// </summary>
        internal bool rjpiq;
        /// <summary>
        /// Set by OnMouseDoubleClick; the next OnMouseLeftButtonClicked clears it and runs its exit
        /// action one extra time.
        /// </summary>
        internal bool rjpkw;
        /// <summary>
        /// While this or rjpkt is set, the next OnMouseMove is logged, both flags are cleared and
        /// the move is dropped without reaching the base class.
        /// </summary>
        internal bool rjpks;
        internal bool rjpkt;
        /// <summary>
        /// Armed by a single-click button down (ClickCount 1); OnMouseUp then raises the click and
        /// clears it. A double click's second press has ClickCount 2 and does not arm it.
        /// </summary>
        internal bool rjpkv;

        // The deferred resize's state (a resize sets UpdateOnUiThreadWaitFlush, the resize timer WidthAndHeightUpdate,
        // which applies the size) and the rendering thread's state.
        internal enum ResizeUpdateState { None, WidthAndHeightUpdate, RefreshRequestWaitFlush, UpdateOnUiThreadWaitFlush }
        internal enum RenderingUpdateThreadState { Idle, ResizeEventConsumptionRedepiction, InitialResizeEventConsumptionRedepiction }
        /// <summary>
        /// Written under m_updateLock by HandleSizeChange and OnResizeTimerTick.
        /// </summary>
        internal ResizeUpdateState m_resizeState;
        internal RenderingUpdateThreadState m_renUpdateThreadState;

        #region Overriden, - mouse input handling overrides

        /// <summary>
        /// Routes a device event to the active view. Values of m_chartType with no case here are
        /// ignored, though the pointer position is still updated. UpdateMousePosition is called
        /// without isButtonDown, so rjped is overwritten for every event type, button downs
        /// included.
        /// </summary>
        private void DispatchInteractiveDeviceEvent(UserInteractiveDeviceEventArgs eventArgs)
        {
            this.UpdateMousePosition(eventArgs);

            switch (m_chartType)
            {
                case ActiveView.ViewXY:
                    m_viewXY.HandleDeviceEvent(eventArgs, eventArgs.EventType, this);
                    break;

                case ActiveView.ViewPolar:
                    m_viewPolar.HandleDeviceEvent(eventArgs, eventArgs.EventType, this);
                    break;

                case ActiveView.ViewSmith:
                    m_viewSmith.HandleDeviceEvent(eventArgs, eventArgs.EventType, this);
                    break;
                
                case ActiveView.View3D:
                    m_view3D.HandleDeviceEvent(eventArgs, eventArgs.EventType, this);
                    break;

                case ActiveView.ViewPie3D:
                    m_viewPie3D.HandleDeviceEvent(eventArgs, eventArgs.EventType, this);
                    break;
                    
            }
        }


        protected override void OnMouseMove(MouseEventArgs eventArgs)
        {
            // After disposal, moves are ignored entirely, and the base class is not called either.
            if (m_bDisposed)
                return;

            // A mouse move caused by a capture change is marked handled
            if (this.m_bMouseCaptureChanging)
            {
                this.m_bMouseCaptureChanging = false;
                eventArgs.Handled = true;
            }

            // Example: with rjpks set, a move logs the current time, clears both flags and returns
            // without calling base.OnMouseMove.
            if (rjpkt || rjpks)
            {
                global::ElvaRo.WPF.Charting.Diag.DbgOut.LogFormat(global::xtpes.rjwxm(58417), new object[] {
                    DateTime.Now.ToString()
                });

                rjpkt = false;
                rjpks = false;
                return;
            }

            // Wrapping the base call lets every exit path below call it exactly once, after the
            // chart's own handling.
            Action action = () => base.OnMouseMove(eventArgs);

            // With device interaction disabled the chart does nothing with the move but still lets
            // the base class see it.
            if (!m_chartOptions.m_bAllowUserInteractionWithInteractionDevice)
            {
                action();
                return;
            }

            var userInteractiveDeviceEventArgs = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToUserDeviceEventArgs(eventArgs, this, UserInteractiveDeviceEventType.Moved);

            this.UpdateMousePosition(userInteractiveDeviceEventArgs);


            // If the position has not changed, don't bother with the event
            if (this.rjped == this.rjpcu)
            {
                action();
                return;
            }

            // Remembering the dispatched position means a second move reported at the same point,
            // say (10, 20) twice, reaches only the base class.
            this.rjpcu = this.rjped;

            this.DispatchInteractiveDeviceEvent(userInteractiveDeviceEventArgs);

            action();
        }



        // The engine's maximum antialias level, dropped with the engine; the device info reads the engine's
        // MaxAntiAliasLevel() directly.
        internal System.Lazy<uint> rjpfs;

        protected override void OnMouseDown(MouseButtonEventArgs eventArgs)
        {
            if (m_bDisposed)
            {
                return;
            }

            // The last-event marker, the MouseDown event and Handled are all set before the
            // interaction check, so they happen even when device interaction is disabled.
            this.m_eLastMouseEvent = global::ElvaRo.Common.InternalEnums.EnumLastMouseEvent.Down;
            this.RaiseMouseDownEvent(eventArgs);
           
            eventArgs.Handled = true;
           
            // Taking focus lets the key handlers hooked on the control receive keyboard input
            // after a click.
            this.Focus();

            Action action = () => base.OnMouseDown(eventArgs);

            if (!m_chartOptions.m_bAllowUserInteractionWithInteractionDevice)
            {
                action();
                return;
            }

            this.rjpee = eventArgs;

            var userInteractiveDeviceEventArgs = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToUserDeviceEventArgs(eventArgs, this, UserInteractiveDeviceEventType.ButtonDown);

            // isButtonDown true stores this position in rjpec as the press point, separate from
            // the move position.
            this.UpdateMousePosition(userInteractiveDeviceEventArgs, true);


            // Capturing the mouse keeps move and up events coming to the chart when the pointer
            // leaves it during a drag; the flag makes the move caused by the capture change count
            // as handled.
            if (!this.IsMouseCaptured)
            {
                this.m_bMouseCaptureChanging = true;
                this.CaptureMouse();
                this.m_bMouseCaptureChanging = false;
            }

            rjpkv = eventArgs.ClickCount == 1;

            this.DispatchInteractiveDeviceEvent(userInteractiveDeviceEventArgs);

            action();
        }

        /// <summary>
        /// The axis reset, the stored arguments and the capture release run before the interaction
        /// check, so they happen even when device interaction is disabled.
        /// </summary>
        protected override void OnMouseUp(MouseButtonEventArgs eventArgs)
        {
            if (m_bDisposed)
                return;
            
            this.m_eLastMouseEvent = global::ElvaRo.Common.InternalEnums.EnumLastMouseEvent.Up;
            
            // First reset auto zooming thingies
            if (this.m_viewXY.m_listXAxes != null)
            {
                // An axis that was still continuing a zoom or scale from the press is returned to
                // Idle when the button is released; axes not in a continuation are left as they
                // are.
                foreach (AxisX axisX in this.m_viewXY.m_listXAxes)
                {
                    if (axisX.m_scalingContinuation != AxisXYBase.ScalingContinuationEnum.None)
                    {
                        axisX.m_scalingContinuation = AxisXYBase.ScalingContinuationEnum.None;
                        axisX.m_enumMouseActionState = AxisXYBase.AxisAction.Idle;
                    }
                }
            }

            if (this.m_viewXY.m_listYAxes != null)
            {
                foreach (AxisY axisY in this.m_viewXY.m_listYAxes)
                {
                    if (axisY.m_scalingContinuation != AxisXYBase.ScalingContinuationEnum.None)
                    {
                        axisY.m_scalingContinuation = AxisXYBase.ScalingContinuationEnum.None;
                        axisY.m_enumMouseActionState = AxisXYBase.AxisAction.Idle;
                    }
                }
            }

            // Stored before the interaction check, so the latest up event is kept even when
            // interaction is disabled.
            this.rjpef = eventArgs;

            UserInteractiveDeviceEventArgs userInteractiveDeviceEventArgs = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToUserDeviceEventArgs(eventArgs, this, UserInteractiveDeviceEventType.ButtonUp);

            // Capture is kept while AnyButtonPressed reports true for the release. Otherwise it is released,
            // with the flag guarding the resulting move.
            if (this.IsMouseCaptured && !userInteractiveDeviceEventArgs.AnyButtonPressed())
            {
                this.m_bMouseCaptureChanging = true;
                this.ReleaseMouseCapture();
                this.m_bMouseCaptureChanging = false;
            }

            Action action = () => base.OnMouseUp(eventArgs);

            // When interaction is disabled, the click, MouseUp event, dispatch, context menu and
            // deferred mouse leave below are all skipped.
            if (!m_chartOptions.m_bAllowUserInteractionWithInteractionDevice)
            {
                action();
                return;
            }

            this.UpdateMousePosition(userInteractiveDeviceEventArgs);

            // Here the base handler runs before the click and mouse-up events are raised, while
            // the other overrides call it last.
            action();


            if (this.rjpkv)
            {
                this.OnMouseLeftButtonClicked(this, eventArgs);

                // Send the event to a library client if the user
                // has not yet handled it
                if (!eventArgs.Handled)
                {
                    // The chart event rbjdo gets the chart and the original mouse arguments, and
                    // only if OnMouseLeftButtonClicked left them unhandled.
                    this.RaiseChartEvent(this.rbjdo, new object[] { this, eventArgs });
                }

                this.rjpkv = false;
            }

            // The MouseUp event is raised after the click handling, and Handled is set afterwards
            // whatever the handlers did.
            this.RaiseMouseUpEvent(eventArgs);
            eventArgs.Handled = true;

            this.DispatchInteractiveDeviceEvent(userInteractiveDeviceEventArgs);

            // Fires the context menu now
            if (userInteractiveDeviceEventArgs.AreButtons(UserInteractiveDeviceButton.Secondary))
            {
                this.OpenContextMenu();
            }

            // A mouse leave that was held back during the press is delivered now that the button
            // is released.
            if (this.m_bFireMouseLeaveEvent)
            {
                this.OnMouseLeave();
                this.m_bFireMouseLeaveEvent = false;
            }
        }


        /// <summary>
        /// Does nothing when no context menu is assigned; setting PlacementTarget makes the menu
        /// position itself relative to this chart.
        /// </summary>
        private void OpenContextMenu()
        {
            if (base.ContextMenu != null)
            {
                base.ContextMenu.PlacementTarget = this;
                base.ContextMenu.IsOpen = true;
            }
        }

        private void OnMouseLeftButtonClicked(object sender, MouseButtonEventArgs eventArgs)
        {
            if (m_bDisposed)
                return;

            // Define the action to execute
            Action action = () => PerformanceCounters.rjxpn();
            UserInteractiveDeviceEventArgs userInteractiveDeviceEventArgs = null;

            if (rbiyt != null)
            {
                // A null rbjbz counts as status 0. The hit test below runs only when rbiyt exists
                // and the status is 2.
                if ((this.rbjbz != null ? (int)this.rbjbz.Status : 0) == 2)
                {
                    // The arguments built for the hit test are kept and reused for the dispatch
                    // below instead of being built again.
                    userInteractiveDeviceEventArgs = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToUserDeviceEventArgs(eventArgs, this, UserInteractiveDeviceEventType.ButtonClicked);

                    // rbiyw is tested with the pointer position narrowed to float.
                    if ((this.rbiyw).Contains((float)userInteractiveDeviceEventArgs.Position.X, (float)userInteractiveDeviceEventArgs.Position.Y))
                    {
                        // rbiyv selects which of two messages goes to TryStartUrlBrowser.
                        if (rbiyv <= 5)
                        {
                            TryStartUrlBrowser(global::xtpes.rjwxm(58478));
                        }
                        else
                        {
                            TryStartUrlBrowser(global::xtpes.rjwxm(58558));
                        }
                    }
                }
            }

            // Pass the mouse event to an interactive device
            if (!m_chartOptions.m_bAllowUserInteractionWithInteractionDevice)
            {
                action();
                return;
            }

            // After a double click, the next click runs the exit action one extra time and clears
            // the flag.
            if (this.rjpkw)
            {
                this.rjpkw = false;
                action();
            }

            // Built here only when the hit-test branch above did not already create it.
            if (userInteractiveDeviceEventArgs == null)
            {
                userInteractiveDeviceEventArgs = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToUserDeviceEventArgs(eventArgs, this, UserInteractiveDeviceEventType.ButtonClicked);
            }

            this.DispatchInteractiveDeviceEvent(userInteractiveDeviceEventArgs);
            action();
        }

        /// <summary>
        /// OnMouseDoubleClick OVERRIDE
        /// </summary>
        /// <param name="eventArgs"></param>
        protected override void OnMouseDoubleClick(MouseButtonEventArgs eventArgs)
        {
            if (m_bDisposed)
                return;

            Action action = () => base.OnMouseDoubleClick(eventArgs);

            // Pass the mouse event to an interactive device
            if (!m_chartOptions.m_bAllowUserInteractionWithInteractionDevice)
            {
                action();
                return;
            }

            // Marks that a double click happened, for the next OnMouseLeftButtonClicked to
            // consume.
            this.rjpkw = true;

            var userInteractiveDeviceEventArgs = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToUserDeviceEventArgs(eventArgs, this, UserInteractiveDeviceEventType.ButtonDoubleClicked);

            this.DispatchInteractiveDeviceEvent(userInteractiveDeviceEventArgs);
            action();
        }

        /// <summary>
        /// Example: with right-to-left flow and a stored pixel width rbixd of 800, a position x of
        /// 100 becomes 700, while y is left as it is. The result is returned in every case, but
        /// only one of rjpec and rjped is updated, chosen by isButtonDown.
        /// </summary>
        internal Double2 UpdateMousePosition(UserInteractiveDeviceEventArgs eventArgs, bool isButtonDown = false) // Mouse pointer position relative to the chart
        {
            // Calculate in pixels, as flow might be RTL, thus needing mapping
            double x;
            if (base.FlowDirection == FlowDirection.RightToLeft)
            {
                x = (double)(this.rbixd) - eventArgs.Position.X;
            }
            else
            {
                x = eventArgs.Position.X;
            }

            if (isButtonDown)
            {
                this.rjpec = new Double2(x, eventArgs.Position.Y);
            }
            else
            {
                this.rjped = new Double2(x, eventArgs.Position.Y);
            }

            return new Double2(x, eventArgs.Position.Y);
        }


        #endregion

        /// <summary>
        /// Null-safe: stops the timer, unhooks the handler and clears the caller's field through
        /// ref, so a later call with the same field does nothing.
        /// </summary>
        private void StopTimer(ref DispatcherTimer timer, EventHandler handler)
        {
            if (timer != null)
            {
                timer.Stop();
                timer.Tick -= handler;
                timer = null;
            }
        }

        /// <summary>
        /// Same as the DispatcherTimer overload, but this timer is also disposed before the field
        /// is cleared.
        /// </summary>
        private void StopTimer(ref System.Timers.Timer timer, System.Timers.ElapsedEventHandler handler)
        {
            if (timer != null)
            {
                timer.Stop();
                timer.Elapsed -= handler;

                timer.Dispose();
                timer = null;
            }
        }

        private void DisposeRenderingEngines(bool dispose = true)
        {
            // m_status is set to Null (no device) even when dispose is false.
            this.m_status = LightningChart.ChartStatus.Null;
            if (dispose)
            {
                // Both engines are copied to locals before the fields are cleared below, so their
                // EngineMessage handlers can still be removed and the engines disposed.
                IRenderingEngine renderingEngine = this.m_rd;
                IRenderingEngine orgEngine = this.m_OrgEngine;
                // With an original engine kept, the current engine's draw data and resources are
                // freed first, then m_rd is switched back to the original so the release below
                // runs against it as well.
                if (this.m_OrgEngine != null)
                {
                    this.FreeDrawData(false);
                    this.ReleaseDrawResources(global::ElvaRo.Common.InternalEnums.FreeDrawDataReason.EngineChanged);
                    this.m_rd = this.m_OrgEngine;
                }
                this.ReleaseDrawResources(global::ElvaRo.Common.InternalEnums.FreeDrawDataReason.EngineChanged);
                // freeAll true also disposes the whole-area fill draw data together with the rest.
                this.FreeDrawData(true);
                ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref this.rbjem);
                ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref this.m_ddFillWholeArea);
                ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref this.rbiwo);
                ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref this.rbjdx);
                this.rbjbe = null;
                this.m_rd = (this.m_OrgEngine = null);
                // Clearing the image source drops the WPF image's reference to the rendered
                // surface before the engines are disposed.
                if (this.m_imageWPF != null)
                {
                    this.m_imageWPF.Source = null;
                }
                if (this.m_reGDI != null)
                {
                    this.m_reGDI.Dispose();
                }
                // Both engines are unhooked from m_rd_OnEngineMessage before disposal, so no
                // engine message reaches this chart afterwards.
                if (renderingEngine != null)
                {
                    renderingEngine.EngineMessage -= this.m_rd_OnEngineMessage;
                    renderingEngine.Dispose();
                }
                if (orgEngine != null)
                {
                    orgEngine.EngineMessage -= this.m_rd_OnEngineMessage;
                    orgEngine.Dispose();
                }
            }
            // This runs whether or not dispose is set. With dispose false, every reference is
            // dropped without disposing, and m_iRenderEngine is reset to -1.
            this.m_iRenderEngine = -1;
            this.rbjbe = null;
            this.m_OrgEngine = null;
            this.m_reGDI = null;
            this.m_rd = null;
            this.rbjem = null;
            this.m_ddFillWholeArea = null;
            this.rbiwo = null;
            this.rbjdx = null;
            // Dropping the lazy antialias value means it is evaluated again against the next
            // engine.
            this.rjpfs = null;
        }

        /// <summary>
        /// With disposing true, each batch text item, text shadow and map item title is disposed
        /// and its list cleared. With false, the references are only dropped. In both cases all
        /// four fields end null.
        /// </summary>
        internal void DisposeTextResources(bool disposing)
        {
            if (disposing)
            {
                if (this.rbjee != null)
                {
                    foreach (global::ElvaRo.RenderingDefinitions.BatchTextDrawItem item in this.rbjee)
                    {
                        if (item != null)
                        {
                            item.Dispose();
                            // The item's font and related object and title references are cleared
                            // after Dispose, so the item no longer holds them.
                            item.m_font = (null);
                            item.m_objectRelated = (null);
                            item.m_titleRelated = (null);
                        }
                    }
                    this.rbjee.Clear();
                }
                if (this.rbjeh != null)
                {
                    IList<TextShadow> list = this.rbjeh;
                    // The null fallback only guards the foreach; the check above already excludes
                    // null.
                    foreach (TextShadow textShadow in list ?? System.Linq.Enumerable.Empty<TextShadow>())
                    {
                        textShadow.Dispose();
                    }
                }
                if (this.rbjeh != null)
                {
                    this.rbjeh.Clear();
                }
                ElvaRo.RenderingEngine.DrawData.Dispose(this.rbjej);
                if (this.rbjek != null)
                {
                    IList<ElvaRo.WPF.Charting.Maps.MapItemTitle> list2 = this.rbjek;
                    foreach (ElvaRo.WPF.Charting.Maps.MapItemTitle mapItemTitle in list2 ?? System.Linq.Enumerable.Empty<ElvaRo.WPF.Charting.Maps.MapItemTitle>())
                    {
                        mapItemTitle.Dispose();
                    }
                }
                if (this.rbjek != null)
                {
                    this.rbjek.Clear();
                }
            }
            this.rbjee = null;
            this.rbjeh = null;
            this.rbjej = null;
            this.rbjek = null;
        }

        private void OnDispatcherShutdownStarted(object sender, EventArgs e)
        {
            // When the dispatcher shuts down, the chart disposes itself; Dispose removes this
            // handler again.
            this.Dispose();
        }

        public void Dispose()
        {
            // The finalizer is suppressed before cleanup, so the object is never finalized after
            // this call, even if cleanup throws.
            GC.SuppressFinalize(this);
            this.Dispose(true);
        }

        private void Dispose(bool disposing)
        {
            // Set first so HandleSizeChange and OnResizeTimerTick return at once while teardown is
            // in progress.
            this.m_bDisposing = true;
            if (disposing)
            {
                // Clearing DataContext and resetting both transforms to Identity detaches bindings
                // and transforms before the handlers are unhooked.
                this.DataContext = null;
                base.Loaded -= this.ControlLoadedWPF;
                base.KeyDown -= this.OnKeyDown;
                base.KeyUp -= this.OnKeyUp;
                this.LayoutTransform = Transform.Identity;
                this.RenderTransform = Transform.Identity;
                this.Dispatcher.ShutdownStarted -= this.OnDispatcherShutdownStarted;
                base.Initialized -= this.LanneRen_Initialized;
                base.MouseWheel -= this.LanneRen_MouseWheel;
                base.MouseEnter -= this.LanneRen_MouseEnter;
                base.MouseLeave -= this.LanneRen_MouseLeave;

                base.PreviewKeyDown -= LanneRen_PreviewKeyDown;

                // m_iDisposedChartsCount is incremented on every disposing call, including repeated ones.
                LightningChart.m_iDisposedChartsCount++;
            }
            // These fields are cleared on both the disposing and the non-disposing path.
            this.m_cursorStoredByEffectTimer = null;
            this.rjpdr = RectangleRD.Empty;
            this.DisposeCommon(disposing);
            // The m_bDisposed check makes m_iTotalChartCount drop only once per instance, even if Dispose is
            // called more than once.
            if (!this.m_bDisposed)
            {
                LightningChart.UpdateTotalChartCount(--LightningChart.m_iTotalChartCount, disposing);
            }
            this.m_bDisposed = true;
        }

        private void HandleSizeChange(double width, double height)
        {
            // No resize is handled once disposal has started.
            if (this.m_bDisposing)
            {
                return;
            }
            if (this.m_renderOptions != null && this.m_renderOptions.m_bUpdateOnResize)
            {
                // The DPI is reread before the size is applied, so the DIP-to-pixel conversion in
                // ApplySize uses the current system value.
                DpiHelper.UpdateDpiFromSystem();
                // Only a partial free here; whole-area draw data is kept.
                this.FreeDrawData(false);
                this.ApplySize(width, height, true);
                // The repaint and invalidate happen only when m_status is Running or DeviceResetPending. In any
                // other state, the size is applied and nothing is redrawn.
                if (this.m_status == LightningChart.ChartStatus.Running || this.m_status == LightningChart.ChartStatus.DeviceResetPending)
                {
                    this.UpdateChartNow();
                    base.InvalidateVisual();
                    return;
                }
            }
            else
            {
                // m_updateLock is also locked by OnResizeTimerTick, so the flags rjpdb and m_resizeState are
                // changed consistently between the resize path and the timer.
                lock (this.m_updateLock)
                {
                    if (this.rjpdb)
                    {
                        this.rjpdb = false;
                        global::ElvaRo.Common.InternalExtensions.InternalExtensions.BeginUpdateInternal(this);
                    }
                    // RefreshRequestWaitFlush is left as it is. Any other state becomes UpdateOnUiThreadWaitFlush while a resize is
                    // pending.
                    if (this.m_resizeState != LightningChart.ResizeUpdateState.RefreshRequestWaitFlush)
                    {
                        this.m_resizeState = LightningChart.ResizeUpdateState.UpdateOnUiThreadWaitFlush;
                    }
                }

                // Stored for the parameterless ApplySize; the timer tick itself uses the control's
                // actual size.
                this.rjpdr = new RectangleRD(0f, 0f, (float)width, (float)height);
                if (this.rjpdd == null)
                {
                    this.rjpdd = new DispatcherTimer();
                    this.rjpdd.Tick += this.OnResizeTimerTick;
                }
                // Stopping before starting restarts the interval, e.g. with 1000 ms, resizes at 0
                // ms and 600 ms lead to a single tick near 1600 ms.
                this.rjpdd.Stop();
                if (this.m_renderOptions != null)
                {
                    // The interval is m_iUpdateOnResizeTimeInterval in milliseconds, or 1000 ms
                    // when there are no render options.
                    this.rjpdd.Interval = new TimeSpan(0, 0, 0, 0, this.m_renderOptions.m_iUpdateOnResizeTimeInterval);
                }
                else
                {
                    this.rjpdd.Interval = new TimeSpan(0, 0, 0, 0, 1000);
                }
                this.rjpdd.Start();
            }
        }

        /// <summary>
        /// Returns at once once disposal has started.
        /// </summary>
        private void OnResizeTimerTick(object sender, EventArgs e)
        {
            if (this.m_bDisposing)
            {
                return;
            }
            // Stopped first so a burst of resizes produces one tick.
            this.rjpdd.Stop();
            this.FreeDrawData(false);
            // Lets the next deferred HandleSizeChange call BeginUpdateInternal again.
            this.rjpdb = true;
            lock (this.m_updateLock)
            {
                // m_iUpdateCount is decremented under the same lock that guards the resize state.
                this.m_iUpdateCount--;
                // Both pending states, UpdateOnUiThreadWaitFlush and RefreshRequestWaitFlush, become WidthAndHeightUpdate under the lock.
                if (this.m_resizeState == LightningChart.ResizeUpdateState.UpdateOnUiThreadWaitFlush || this.m_resizeState == LightningChart.ResizeUpdateState.RefreshRequestWaitFlush)
                {
                    this.m_resizeState = LightningChart.ResizeUpdateState.WidthAndHeightUpdate;
                }
            }
            // This test runs outside the lock. Size is applied and the chart repainted only when
            // the state is WidthAndHeightUpdate.
            if (this.m_resizeState == LightningChart.ResizeUpdateState.WidthAndHeightUpdate)
            {
                // The control's current ActualWidth and ActualHeight are used here, not rjpdr, so
                // the latest layout size wins.
                this.ApplySize(base.ActualWidth, base.ActualHeight, true);
                this.FullRepaint();
            }

            // Clears the pending size after the tick, whether or not it was applied.
            this.rjpdr = RectangleRD.Empty;
        }

        internal void ApplySize()
        {
            // Applies the pending deferred size as DIPs, converting it to pixels.
            RectangleRD rectangleRD = this.rjpdr;
            this.ApplySize((double)rectangleRD.Width, (double)rectangleRD.Height, true);
        }

        internal bool ApplySize(double width, double height, bool convertToPixels = true)
        {
            if (this.m_bDisposed)
            {
                // Any size change on a disposed chart throws ChartException.
                throw new ChartException(this, MessageType.DisposedObjectAction, global::xtpes.rjwxm(58505), true);
            }
            this.RenewDpiStatus();
            // A true result means the size was unchanged with no conversion. CreateWpfImageAndSetControlContent runs and the
            // method returns true without the rest.
            if (this.UpdateStoredSize(width, height, convertToPixels))
            {
                this.CreateWpfImageAndSetControlContent();
                return true;
            }
            // The conversion repeats the one in UpdateStoredSize, so rbixe and rbixf end with the
            // same values.
            if (convertToPixels)
            {
                double num = DpiHelper.DipToPx(width, false);
                height = DpiHelper.DipToPx(height, true);
                width = num;
            }
            this.rbixe = (int)width;
            this.rbixf = (int)height;
            bool result = false;

            // The result is true only in headless mode, where RestrictView runs; in every other
            // case it is false. In headless mode the outer test always passes because
            // m_bHeadlessMode is one of its alternatives.
            if (!this.m_bUpdatePending || this.m_RenderOnceAndSaveImage || this.m_bHeadlessMode)
            {
                if (this.m_bHeadlessMode && !result)
                {
                    this.RestrictView();
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns true only for an unconverted call that repeats the last width and height, e.g.
        /// (400, 300, false) twice. Any call with convertToPixels true stores the size and returns
        /// false.
        /// </summary>
        private bool UpdateStoredSize(double width, double height, bool convertToPixels)
        {
            if (!convertToPixels && (this.rjpcl == width && this.rjpcm == height))
            {
                return true;
            }
            this.rjpcl = width;
            this.rjpcm = height;
            if (convertToPixels)
            {
                double num = DpiHelper.DipToPx(width, false);
                height = DpiHelper.DipToPx(height, true);
                width = num;
            }
            this.rbixe = (int)width;
            // rbixe and rbixf hold the requested pixel size, truncated to int.
            this.rbixf = (int)height;
            // m_bResized is only ever set here, never cleared. It turns true when the new pixel size
            // differs from the size last used by ResizeRenderingEngines.
            this.m_bResized |= (this.rbixd != this.rbixe || this.rbixc != this.rbixf);
            return false;
        }

        internal bool ResizeRenderingEngines(int width, int height)
        {
            // ChartSizeChanging ("raises before new Size is drawn", LightningChart.EventsAndThemeColors) is raised here, where the frame loop
            // takes the new size before drawing it.
            this.RaiseChartEvent(this.rbjdn, this, System.EventArgs.Empty);
            // The draw data is freed and the stored engine size updated before anything else, so
            // later size checks compare against this width and height.
            this.rjpbg = true;
            this.FreeDrawData(false);
            this.rbixd = width;
            this.rbixc = height;
            // The WPF image is recreated even when the method returns early for a disposing chart
            // or a running constructor.
            this.CreateWpfImageAndSetControlContent();
            if (this.m_bDisposing || this.m_bConstructorRunning)
            {
                return false;
            }
            bool result = false;
            // A zero width or height skips every engine rebuild. m_bResized then ends false.
            if (width != 0 && height != 0)
            {
                this.ResetTextures();
                ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref this.m_ddFillWholeArea);
                ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref this.rbjem);
                global::ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(this, ref this.rbiyb);
                if (this.m_rd != null)
                {
                    this.ReleaseDrawResources(global::ElvaRo.Common.InternalEnums.FreeDrawDataReason.Resize);
                    try
                    {
                        // A failed reset disposes the engines and sets rjpeq; result stays false,
                        // so the chart is not marked as failed by exception.
                        if (!this.m_rd.ResetDevice(width, height, this.m_bIsXP))
                        {
                            this.DisposeRenderingEngines(true);
                            this.rjpeq = true;
                        }
                        else
                        {
                            // The second null check matters because ResetDevice may change m_rd;
                            // the engine is told its size changed and the DPI is reread.
                            if (m_rd != null)
                                this.m_rd.SetSizeChanged(true);

                            RenewDpiStatus();
                        }
                    }
                    catch (SharpDX.SharpDXException exSharpDX)
                    {
                        // E_OUTOFMEMORY
                        if (exSharpDX.ResultCode == new SharpDX.Result(unchecked((int)0x8007000E)))
                        {
                            this.OnChartMessage(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, exSharpDX.Source, exSharpDX.Message, exSharpDX.StackTrace, false, exSharpDX);
                        }

                        // After any exception the engines are disposed, the original engine is
                        // restored and result becomes true.
                        this.DisposeRenderingEngines(true);
                        this.RestoreOriginalEngine();
                        result = true;
                    }
                    catch
                    {
                        this.DisposeRenderingEngines(true);
                        this.RestoreOriginalEngine();
                        result = true;
                    }
                }

                // The GDI engine is reset to the same size regardless of what happened to m_rd.
                if (this.m_reGDI != null)
                {
                    this.m_reGDI.ResetDevice(width, height, this.m_bIsXP);
                }

                // The title position is reset so it is worked out again for the new size.
                this.ResetTitlePosition();

                if (this.m_viewXY != null)
                {
                    this.rjpbi = true;
                    this.m_viewXY.BeginResize();
                }

                this.NotifyActiveViewResized();
            }
            // This overwrites the true set by NotifyActiveViewResized, so m_bResized ends true
            // only when resetting m_rd threw.
            this.m_bResized = result;
            // This is true only when nothing threw and m_status is Running.
            return !result && this.m_status == LightningChart.ChartStatus.Running;
        }

        /// <summary>
        /// Passes the stored requested size rbixe by rbixf to rbiwd, not a width and height taken
        /// as arguments.
        /// </summary>
        private void NotifyActiveViewResized()
        {
            this.m_bResized = true;
            if (this.rbiwd != null)
            {
                this.rbiwd.SetViewSize(this.rbixe, this.rbixf);
            }
        }

        private void DrawBackgroundRectangle(int width, int height)
        {
            // The rectangle spans from the origin to the given width and height in pixels.
            RectangleRD rectanglRD = new RectangleRD(0f, 0f, width, height);
            // Nothing is drawn without an engine, or outside the two states ResizeEventConsumptionRedepiction and InitialResizeEventConsumptionRedepiction.
            if (this.m_rd != null && (this.m_status == LightningChart.ChartStatus.Running || this.m_status == LightningChart.ChartStatus.DeviceResetPending))
            {
                // Draws a rectangle filled white and outlined white, with a border width of 0,
                // into rbjem, which is passed by ref so the engine can create or reuse it.
                this.m_rd.MakeRectangle(rectanglRD, 0d, ColorRD.White, ColorRD.White, ref this.rbjem);
            }
        }

        /// <summary>
        /// Frees cached draw data in every title, view, scroll bar and fill so it is rebuilt on the
        /// next draw. freeAll only adds the disposal of three whole-area draw data objects and
        /// changes the reason passed to the map annotation.
        /// </summary>
        internal void FreeDrawData(bool freeAll = false)
        {
            if (this.rbiyk != null)
            {
                ((IDDContainer)this.rbiyk).FreeDrawData();
            }
            if (this.rbiyi != null)
            {
                ((IDDContainer)this.rbiyi).FreeDrawData();
            }
            if (this.rbiyh != null)
            {
                ((IDDContainer)this.rbiyh).FreeDrawData();
            }
            if (this.rbiyj != null)
            {
                ((IDDContainer)this.rbiyj).FreeDrawData();
            }
            if (this.rbiyt != null)
            {
                ((IDDContainer)this.rbiyt).FreeDrawData();
            }
            if (this.m_view3D != null)
            {
                // The views free all their draw data whatever the reason (their FreeDrawData takes none).
                this.m_view3D.FreeDrawData();
            }
            if (this.m_viewXY != null)
            {
                this.m_viewXY.FreeDrawData();
                this.m_viewXY.FreeStaticXGridDrawData();
                this.m_viewXY.FreeAllLegendBoxIconData();
                this.m_viewXY.PendingFreeLegendBoxIconData();
                this.m_viewXY.FreeAxesDrawData();
                this.m_viewXY.FreeAllBitmapFillTextures();
                if (this.m_viewXY.m_map != null)
                {
                    // The map is asked to recreate itself instead of having its data freed.
                    this.m_viewXY.m_map.RequestRecreate(true);
                }
                // Set each time XY draw data is freed here.
                this.rjpiq = true;
                if (this.m_viewXY.m_listPersistentRenderingLayers != null)
                {
                    IList<PersistentSeriesRenderingLayerBase> list = this.m_viewXY.m_listPersistentRenderingLayers;
                    foreach (PersistentSeriesRenderingLayerBase persistentSeriesRenderingLayerBase in list ?? System.Linq.Enumerable.Empty<PersistentSeriesRenderingLayerBase>())
                    {
                        // Persistent rendering layers are disposed but stay in the view's list.
                        persistentSeriesRenderingLayerBase.DisposeWithoutRemoving();
                    }
                }
            }
            if (this.m_viewPolar != null)
            {
                ((ViewRoundBase)this.m_viewPolar).FreeDrawData();
                this.m_viewPolar.FreeAllLegendBoxIconData();
                this.m_viewPolar.PendingFreeLegendBoxIconData();
            }
            if (this.m_viewSmith != null)
            {
                this.m_viewSmith.FreeDrawData();
                this.m_viewSmith.FreeAllLegendBoxIconData();
                this.m_viewSmith.PendingFreeLegendBoxIconData();
            }
            if (m_viewPie3D != null)
            {
                this.m_viewPie3D.FreeDrawData();
                this.m_viewPie3D.FreeAllLegendBoxIconData();
                this.m_viewPie3D.PendingFreeLegendBoxIconData();
            }
            this.FreeViewsDrawData();
            this.FreeScrollBarDrawData();
            this.FreeAllFillDrawData();
            this.ResetTitlePosition();
            if (this.m_title != null)
            {
                this.m_title.FreeDrawData();
            }
            // This runs only when rbiyb is zero or more.
            if (0 <= this.rbiyb)
            {
                // The texture is disposed only when rbiyb is zero or more.
                global::ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(this, ref this.rbiyb);
            }
            if (freeAll)
            {
                ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref this.m_ddFillWholeArea);
                ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref this.rbjem);
                ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref this.rbiwo);
            }
            // rbjej is disposed in every call, with freeAll or without it.
            ElvaRo.RenderingEngine.DrawData.Dispose(this.rbjej);
            if (this.rbiyh != null && this.rbiyh._label != null && this.rbiyh._label.m_fill != null)
            {
                this.rbiyh._label.m_fill.FreeDrawData();
            }
            if (this.m_annotationMapPowered != null)
            {
                // A partial free passes None as the reason.
                this.m_annotationMapPowered.FreeDrawData(freeAll ? ElvaRo.Common.InternalEnums.FreeDrawDataReason.EngineChanged : ElvaRo.Common.InternalEnums.FreeDrawDataReason.None);
            }
            // The engine is cast to RenderingEngine11 when GetDirectX returns
            // FeatureNumberViewPie3D, and its text buffers are cleared.
            if (this.m_rd != null && this.m_rd.GetDirectX() == FeatureNumberViewPie3D)
            {
                (this.m_rd as global::ElvaRo.RenderingEngine11.RenderingEngine11).ClearAllTextBuffers();
            }
        }

        /// <summary>
        /// Runs the current actual size through HandleSizeChange, then frees all draw data, resets
        /// the title position and calls RestrictView so that everything is rebuilt on the next
        /// draw.
        /// </summary>
        public void FullRepaint()
        {
            double actualWidth = base.ActualWidth;
            double actualHeight = base.ActualHeight;
            this.HandleSizeChange(actualWidth, actualHeight);
            if (this.m_viewXY != null)
            {
                // The XY view's round graph segment info is updated before the draw data is freed.
                this.m_viewXY.UpdateDrawRoundGraphSegmentInfo();
            }
            this.FreeDrawData(true);
            this.ResetTitlePosition();
            this.RestrictView();
        }
    }

    /// <summary>
    /// The click handler's exit action (OnMouseLeftButtonClicked): it does nothing.
    /// </summary>
    internal static class PerformanceCounters
    {
        /// <summary>
        /// Has an empty body; it is the click handler's exit action.
        /// </summary>
        internal static void rjxpn()
        {
        }
    }
}

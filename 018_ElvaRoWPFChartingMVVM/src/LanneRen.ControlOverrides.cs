/*
 * Connects WPF control callbacks to the chart's render device and views. Layout overrides send
 * each size change either to an immediate device resize or to a resize timer that restarts on
 * every change. OnRender uses the device state to choose between drawing, asking for device
 * creation and starting data recovery. OnChartLoaded marks the control loaded, installs the window
 * hook and prepares device creation. Key handlers set a keep-focus flag that the next focus change
 * consumes. Touch overrides reset per-gesture state, turn manipulators into chart coordinates and
 * set up inertia. Property callbacks pass new option objects to the chart's setters.
 */
#pragma warning disable 1591 // Ignore "Missing XML Comment" warning

using ElvaRo.RenderingEngine;
using ElvaRo.WPF.ChartingMVVM.Titles;
using ElvaRo.WPF.ChartingMVVM.Views;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
using ElvaRo.WPF.ChartingMVVM.Views.ViewPolar;
using ElvaRo.WPF.ChartingMVVM.Views.ViewPie3D;
using ElvaRo.WPF.ChartingMVVM.Views.View3D;
using ElvaRo.WPF.ChartingMVVM.Views.ViewSmith;
using ElvaRo;
using ElvaRo.RenderingDefinitions;

using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections.Generic;
using System.IO;
using System.Windows.Threading;
using System.Windows.Markup;
using ElvaRo.Common.InternalEnums;

namespace ElvaRo.WPF.ChartingMVVM
{
    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : ContentControl, IChartNode, IChartNodeInt, IDisposable, IWeakEventListener, IComponentConnector
    {
        #region Events
        #region BT

        /// <summary>
        /// Declares a MouseDown event on the chart whose accessors attach to the routed
        /// MouseDownEvent. It hides the inherited member of the same name, so handlers added
        /// through it receive events raised by RaiseMouseDown.
        /// </summary>
        public event MouseButtonEventHandler MouseDown
        {
            add { AddHandler(MouseDownEvent, value); }
            remove { RemoveHandler(MouseDownEvent, value); }
        }

        void RaiseMouseDown(MouseButtonEventArgs e)
        {
            // A fresh args object is built instead of reusing e. The re-raised event therefore
            // starts unhandled with this control as its source, and only device, timestamp, button
            // and stylus are copied.
            var args = new MouseButtonEventArgs(e.MouseDevice, e.Timestamp, e.ChangedButton, e.StylusDevice);

            // Set the Routed Event property
            args.RoutedEvent = MouseDownEvent;

            RaiseEvent(args);
        }

        /// <summary>
        /// Same pattern as MouseDown, bound to the routed MouseUpEvent.
        /// </summary>
        public event MouseButtonEventHandler MouseUp
        {
            add { AddHandler(MouseUpEvent, value); }
            remove { RemoveHandler(MouseUpEvent, value); }
        }

        void RaiseMouseUp(MouseButtonEventArgs e)
        {
            // Copies the incoming event's device, timestamp, button and stylus so the event can be
            // raised again as MouseUpEvent from this control.
            var args = new MouseButtonEventArgs(e.MouseDevice, e.Timestamp, e.ChangedButton, e.StylusDevice);

            // Set the Routed Event property
            args.RoutedEvent = MouseUpEvent;

            RaiseEvent(args);
        }

        #endregion
        #endregion

        // Control-layer state that the handlers below read: amxeu = the redraw request that requestUpdate sets and OnRender
        // clears, m_bControlLoaded = set by OnChartLoaded, amxho = the keep-focus flag of the key handlers, amxhl = the image
        // the engine presents into, amxhq = inertia started for this gesture (LightningChart.ManipulationAndThemes reads it),
        // isRunningRender3D_lockedState = the first-pan flag of a gesture (LanneRen.BarsAndTouch multiTouchPanView), amxdc/amxdd = the
        // gesture centre (UpdateGestureCenter, read by LanneRen.BarsAndTouch and ViewXY SetPanStartReference).
        internal bool amxeu;
        internal bool m_bControlLoaded;
        internal bool amxho;
        internal global::ElvaRo.RenderingEngine.D3DImageCopy amxhl;
        internal bool amxhq;
        internal bool isRunningRender3D_lockedState;
        internal float amxdc, amxdd;
        /// <summary>
        /// HwndSource for the chart's Handle. InitializeWndProcHook fills it lazily and leaves it
        /// null while no window handle exists.
        /// </summary>
        internal System.Windows.Interop.HwndSource m_hWndSource;
        /// <summary>
        /// Keeps the hook delegate referenced while it is attached. It is also the marker that
        /// stops InitializeWndProcHook from adding the hook a second time.
        /// </summary>
        internal System.Windows.Interop.HwndSourceHook m_hookToWndProc;

        // OnChartLoaded calls this; it installs the chart's window hook (LightningChart.ManipulationAndThemes WndProcHook).
        private void InitializeWndProcHook()
        {
            // The source is looked up only once. With a zero Handle the method returns without a
            // hook, so a later call can try again once a window exists.
            if (m_hWndSource == null)
            {
                if (Handle != System.IntPtr.Zero)
                {
                    m_hWndSource = System.Windows.Interop.HwndSource.FromHwnd(Handle);
                }
                else
                {
                    m_hWndSource = null;
                    return;
                }
            }
            // Keeps a single hook instance, preventing double registration.
            if (m_hookToWndProc != null)
                return;
            // The delegate is stored before registration, so the null check above blocks every
            // later call.
            m_hookToWndProc = WndProcHook;
            m_hWndSource.AddHook(m_hookToWndProc);
        }

        #region Event Handlers

        #region BT: Layout events

        /// <summary>
        /// Provides the behavior for the Measure pass of layout.
        /// </summary>
        /// <param name="availableSize"></param>
        /// <returns></returns>
        protected override Size MeasureOverride(Size availableSize)
        {
            // While an image capture runs, the desired size is pinned to the stored client size
            // whatever space the parent offers. For example, a 1920x1080 capture reports 1920x1080
            // even inside a 400x300 slot.
            if (this.m_bCaptureImage)
            {
                return new Size((double)this.m_iClientSizeW, (double)this.m_iClientSizeH);
            }
            return base.MeasureOverride(availableSize);
        }

        /// <summary>
        /// Provides the behavior for the Arrange pass of layout.
        /// </summary>
        /// <param name="availableSize"></param>
        /// <returns></returns>
        protected override Size ArrangeOverride(Size availableSize)
        {
            // Arrange is left to ContentControl unchanged; only the measure pass is overridden.
            return base.ArrangeOverride(availableSize);
        }

        /// <summary>
        /// Called when the size of rendering chart control is changed.
        /// </summary>
        /// <param name="sizeInfo"></param>
        protected override void OnRenderSizeChanged(
            SizeChangedInfo sizeInfo)
        {
            // OnUpdateOnResize gets the new size before the disposing check, so it runs even while
            // the chart is being disposed.
            this.OnUpdateOnResize(sizeInfo.NewSize.Width, sizeInfo.NewSize.Height);
            if (this.m_bDisposing)
            {
                return;
            }
            // Two strategies. With m_bUpdateOnResize, assets are released and the device is
            // resized at once. Otherwise drawing is suspended and the resize is handled later by a
            // timer, so a drag-resize leads to one rebuild instead of one per step.
            if (this.m_renderOptions != null
                && this.m_renderOptions.m_bUpdateOnResize)
            {
                this.ReleaseAssets(false);
                bool afl = this.OnResizeInternal(sizeInfo.NewSize.Width, sizeInfo.NewSize.Height, true);
                // If the resize left the device waiting for recreation, the recreater timer is
                // started only when idle, so repeated size events don't reset it.
                if (this.m_deviceState == LightningChart.DeviceState.DeviceNotAvailableWaitingCreationOnTimer)
                {
                    if (!this.m_timerRenderDeviceRecreater.IsEnabled)
                    {
                        this.m_timerRenderDeviceRecreater.Start();
                    }
                }
                else
                {
                    if (this.m_deviceState == LightningChart.DeviceState.DeviceAvailable || this.m_deviceState == LightningChart.DeviceState.DeviceAvailableOccluded)
                    {
                        // With a usable device, InvalidateVisual is requested only when
                        // OnResizeInternal returned false.
                        if (!afl)
                        {
                            base.InvalidateVisual();
                        }
                    }
                }
            }
            else
            {
                // The lock guards m_renderingState and the begin-update bookkeeping, which other
                // handlers on the chart also change.
                lock (this.m_renderingStateLock)
                {
                    // The flag is cleared as it is consumed, so further size events in the same
                    // burst don't call BeginUpdateChange again until something sets it back.
                    if (this.m_bEnableBeginUpdateCountOnResizeTimer)
                    {
                        this.m_bEnableBeginUpdateCountOnResizeTimer = false;
                        this.BeginUpdateChange();
                    }
                    // An explicit DrawingDisabled state is kept as it is. Any other state becomes
                    // DrawingDisabledByResize, so a resize never overrides drawing that was
                    // switched off on purpose.
                    if (this.m_renderingState != LightningChart.RenderingState.DrawingDisabled)
                    {
                        this.m_renderingState = LightningChart.RenderingState.DrawingDisabledByResize;
                    }
                }
                // The new size is stored as a rectangle at the origin for the timer handler
                // OnChartResizeCompleted.
                this.m_resizeEventArgs = new RectangleRD(new global::ElvaRo.RenderingDefinitions.PointFloat(), new global::ElvaRo.RenderingDefinitions.SizeFloat((float)sizeInfo.NewSize.Width, (float)sizeInfo.NewSize.Height));
                // The timer is created lazily and its Tick handler is attached only at creation,
                // so OnChartResizeCompleted is never subscribed twice.
                if (this.m_timerResizeUpdate == null)
                {
                    this.m_timerResizeUpdate = new DispatcherTimer();
                    this.m_timerResizeUpdate.Tick += (OnChartResizeCompleted);
                }
                // Stopping before starting restarts the countdown on every size change. The
                // handler therefore fires only after the size has been still for a full interval:
                // with 1000 ms, changes at 0 ms and 600 ms fire once, at 1600 ms.
                this.m_timerResizeUpdate.Stop();
                if (this.m_renderOptions != null)
                {
                    // The five-argument TimeSpan constructor takes days, hours, minutes, seconds
                    // and milliseconds, so the option value is read as milliseconds. Without
                    // render options the fallback is one second.
                    this.m_timerResizeUpdate.Interval = new TimeSpan(0, 0, 0, 0, this.m_renderOptions.m_iUpdateOnResizeTimeInterval);
                }
                else
                {
                    this.m_timerResizeUpdate.Interval = new TimeSpan(0, 0, 0, 0, 1000);
                }
                this.m_timerResizeUpdate.Start();
            }
            base.OnRenderSizeChanged(sizeInfo);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            // Size metrics and the pixel alignment offset are refreshed before any branch, so
            // every path below works with the current dimensions.
            UpdateControlSizeMetricsIfChanged(base.ActualWidth, base.ActualHeight, true);

            this.applyPixelAlignmentOffset();

            // With no device, or an invalid one, any pending recreater timer is stopped. The state
            // is reset to not created, the create-pending flag is set and RenderFrame is called.
            // The early return skips the final clear because amxeu has already been cleared here.
            if (this.m_rd == null
                || !this.m_rd.IsValidDevice())
            {
                if (this.m_deviceState == LightningChart.DeviceState.DeviceNotAvailableWaitingCreationOnTimer)
                {
                    this.m_timerRenderDeviceRecreater.Stop();
                }
                this.m_deviceState = LightningChart.DeviceState.DeviceNotCreated;
                this.amxeu = false;
                this.m_bDeviceCreatePending = true;
                this.RenderFrame();
                return;
            }
            else
            {
                // A valid device that is ready gets marked available and draws. A valid device
                // that is not ready only starts data recovery, and only once the control has
                // loaded; before that, nothing happens.
                if (this.m_rd.IsReadyForDrawing())
                {
                    if (this.m_deviceState == LightningChart.DeviceState.DeviceNotAvailableWaitingCreationOnTimer)
                    {
                        this.m_timerRenderDeviceRecreater.Stop();
                    }
                    this.m_deviceState = LightningChart.DeviceState.DeviceAvailable;
                    this.RenderFrame();
                }
                else
                {
                    if (this.m_bControlLoaded)
                    {
                        this.BeginDataRecovery();
                    }
                }
            }
            // Clearing the redraw request after either branch lets a later requestUpdate queue
            // another render.
            this.amxeu = false;
        }

        void OnRefreshRequested(object sender, RoutedEventArgs e)
        {
            // Alignment is refreshed first so the requested update uses the current offset.
            this.applyPixelAlignmentOffset();
            this.requestUpdate();
        }

        protected override void OnVisualParentChanged(DependencyObject oldParent)
        {
            base.OnVisualParentChanged(oldParent);
            // Only full disposal is checked here. Reparenting a live chart starts data recovery,
            // because moving to a new visual parent can leave the render target needing a rebuild.
            if (this.m_bDisposed)
            {
                return;
            }
            this.BeginDataRecovery();
        }

        /// <summary>
        /// On .NET Framework this attribute lets the catch block below receive corrupted-state
        /// exceptions, such as access violations, raised within this method.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        void OnChartLoaded(object sender, RoutedEventArgs e)
        {
            // Set first so OnRender can start data recovery even when the rest of this method
            // returns early.
            this.m_bControlLoaded = true;
            // A chart with no area yet only requests an update. Hook installation and device setup
            // wait for a later load with a real size.
            if (this.ActualWidth <= 0 || this.ActualHeight <= 0)
            {
                this.requestUpdate();
                return;
            }
            this.InitializeWndProcHook();
            // Device setup runs when no device exists or when creation is waiting on the recreater
            // timer. That timer is stopped here because creation is now requested directly.
            if (this.m_rd == null
                || this.m_deviceState == LightningChart.DeviceState.DeviceNotAvailableWaitingCreationOnTimer)
            {
                try
                {
                    if (this.m_deviceState == LightningChart.DeviceState.DeviceNotAvailableWaitingCreationOnTimer)
                    {
                        this.m_timerRenderDeviceRecreater.Stop();
                    }
                    if (this.ActualWidth <= 0 || this.ActualHeight <= 0)
                    {
                        return;
                    }
                    // Only the pending flag is set here; the device itself is created later on the
                    // render path.
                    this.m_bDeviceCreatePending = true;
                }
                catch (Exception exception)
                {
                    // Failure handling: if a device exists and has init exceptions, the error is
                    // rethrown wrapped. If it exists without them, it is reported as a recoverable
                    // memory-allocation error and the content is freed. With no device, it is
                    // reported as a device-creation failure.
                    if (this.m_rd != null)
                    {
                        List<Exception> errors = this.m_rd.GetInitException();
                        bool noErrors = true;
                        // The loop only tests whether the list holds at least one item; it exits
                        // on the first one.
                        foreach (Exception error in errors)
                        {
                            noErrors = false;
                            break;
                        }
                        if (!noErrors)
                        {
                            throw new WorkAroundWarpException("amugpvlmfopmke", exception);
                        }
                        this.HandleChartMessage(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this.m_rd, "(1748) amugpvnlenvbx: ", exception.StackTrace, false, exception);
                        this.FreeContent(true);
                    }
                    else
                    {
                        this.HandleChartMessage(MessageSeverity.RecoverableError, MessageType.RenderDeviceCreateFailed, this, exception.Message, exception.StackTrace, false, exception);
                    }
                }
            }
            // A present device is switched to non-antialiased drawing and marked available.
            // Without one, the state stays not created and an update is requested so a later
            // render can create it.
            if (this.m_rd != null)
            {
                this.m_rd.EnableAntiAlias(false);
                this.m_deviceState = LightningChart.DeviceState.DeviceAvailable;
            }
            else
            {
                this.m_deviceState = LightningChart.DeviceState.DeviceNotCreated;
                this.requestUpdate();
            }
            // The XY view caches its graph segment info and graph rectangle here, so these values
            // match the now-loaded control before the first draw.
            if (this.m_viewXY != null)
            {
                this.m_viewXY.m_drawRoundGsdi =
                    this.m_viewXY.GetGraphSegmentInfo();
                this.m_viewXY.m_drawRoundGraphRect =
                    this.m_viewXY.anabg();
            }

            // The chart draws right away only when no redraw request is pending. If one was set,
            // for example by requestUpdate above, drawing is left to OnRender.
            if (!this.amxeu)
            {
                this._DrawImmediatelyFromLicensingThread();
            }
        }

        #endregion BT: Layout events

        #region BT: Input events

        /// <summary>
        /// Keyboard focus changed event
        /// </summary>
        void OnKeyboardFocusChanging(
            object sender,
            KeyboardFocusChangedEventArgs e)
        {
            // A key press inside the chart swallows the next focus change once; the flag is then
            // reset, so at most one change is blocked per press.
            e.Handled = this.amxho;
            this.amxho = false;
        }

        void OnChartKeyUp(
            object sender,
            KeyEventArgs e)
        {
            // Releasing any key ends the focus hold, so focus can move normally afterwards.
            this.amxho = false;
        }

        void OnChartKeyDown(
            object sender,
            KeyEventArgs e)
        {
            // Tab and System keys never set the hold, so Tab navigation and Alt combinations can
            // still move focus away from the chart.
            if (e.Key == Key.Tab || e.Key == Key.System)
            {
                this.amxho = false;
            }
            else
            {
                this.amxho = true;
            }
        }

        bool IsKeyActive(
            KeyEventArgs e,
            CommonKey key)
        {
            // Alt, Control and Shift are read from the global Keyboard.Modifiers rather than from
            // e. They count as active while held, whichever key raised the event.
            switch (key)
            {
                case CommonKey.Alt:
                    {
                        return (((Enum)Keyboard.Modifiers).HasFlag(ModifierKeys.Alt));
                    }
                case CommonKey.Control:
                    {
                        return (((Enum)Keyboard.Modifiers).HasFlag(ModifierKeys.Control));
                    }
                case CommonKey.Shift:
                    {
                        return (((Enum)Keyboard.Modifiers).HasFlag(ModifierKeys.Shift));
                    }
                default:
                    {
                        // Any other key matches only when it is the key that raised this event,
                        // after conversion to CommonKey.
                        return key == ElvaRo.Common.InternalExtensions.InternalExtensions.ToCommonKey(e.Key);
                    }
            }
        }

        internal void CreateRenderImage()
        {
            // Without a render device there is nothing to present into, so no image or canvas is
            // built.
            if (this.m_rd == null)
            {
                return;
            }
            // The Image is created once and reused. Top-left alignment and Stretch.None show the
            // rendered bitmap at its pixel size without scaling.
            if (this.m_imageWPF == null)
            {
                this.m_imageWPF =
                    new Image();
                this.m_imageWPF.MinWidth = this.MinWidth;
                this.m_imageWPF.MinHeight = this.MinHeight;
                this.m_imageWPF.HorizontalAlignment = HorizontalAlignment.Left;
                this.m_imageWPF.VerticalAlignment = VerticalAlignment.Top;
                this.m_imageWPF.Stretch = Stretch.None;
            }
            // The old surface is detached from both the device and the Image before a new one
            // replaces it.
            if (this.amxhl != null)
            {
                this.m_rd.SetWPFImage(null);
                this.m_imageWPF.Source = null;
            }
            // The DPI passed in is each coefficient times 96. For example, a Y coefficient of 1.5
            // gives 144 DPI, and 1.0 gives the standard 96.
            this.amxhl =
                new global::ElvaRo.RenderingEngine.D3DImageCopy(this.amxbu * 96f, this.m_fDPIYCoeff * 96f);
            this.m_imageWPF.Source =
                this.amxhl;
            this.m_rd.SetWPFImage(
                this.amxhl);
            // An existing canvas is reused. The presenting Image is taken out first so the Add
            // below doesn't place it twice.
            if (this.m_canvas != null)
            {
                if (this.m_canvas.Children.Contains(this.m_imageWPF))
                {
                    this.m_canvas.Children.Remove(this.m_imageWPF);
                }
                if (this.m_canvas.Children != null)
                {
                    Image image1 = null;
                    foreach (object obj1 in this.m_canvas.Children)
                    {
                        // image1 survives the loop only when an Image carries the
                        // "_tmp_export_canvas_" tag; non-matching Images reset it to null. At most
                        // the first tagged Image is removed.
                        if (obj1 is Image)
                        {
                            image1 = (Image)obj1;
                            if ((string)image1.Tag == "_tmp_export_canvas_")
                            {
                                break;
                            }
                            image1 = null;
                        }
                    }
                    if (image1 != null)
                    {
                        this.m_canvas.Children.Remove(image1);
                    }
                }
            }
            else
            {
                this.m_canvas = new Canvas();
            }
            // The control's Background is copied to the canvas only when it differs, avoiding a
            // needless property change.
            if (this.m_canvas.Background != this.Background)
            {
                this.m_canvas.Background = this.Background;
            }
            // Added last, the render image sits above any other canvas children.
            this.m_canvas.Children.Add(this.m_imageWPF);

            // The canvas becomes the control's content each time, even when it was already set.
            this.Content = this.m_canvas;
        }


        /// <summary>
        /// Each tick marks the device available unconditionally; this handler checks nothing.
        /// </summary>
        void OnRenderStateTimerTick(
            object sender,
            EventArgs e)
        {
            this.m_deviceState = LightningChart.DeviceState.DeviceAvailable;
        }

        /// <summary>
        /// Both overloads pass their manipulator enumerator to the shared converter below.
        /// </summary>
        PointFloat[] GetTouchPoints(ManipulationStartedEventArgs e)
        {
            return GetTouchPoints(e.Manipulators.GetEnumerator());
        }
        PointFloat[] GetTouchPoints(ManipulationDeltaEventArgs e)
        {
            return GetTouchPoints(e.Manipulators.GetEnumerator());
        }
        PointFloat[] GetTouchPoints(IEnumerator<IManipulator> enumerator)
        {
            List<IManipulator> manipulators =
                new List<IManipulator>(2);
            // The enumerator is reset before copying, so the full manipulator set is read even if
            // it was partly walked.
            enumerator.Reset();
            while (enumerator.MoveNext())
            {
                manipulators.Add(enumerator.Current);
            }
            List<PointFloat> afl = new List<PointFloat>(2);
            int tas4 = manipulators.Count;
            if (0 < tas4)
            {
                foreach (var twa in manipulators)
                {
                    // Each manipulator is read as a TouchDevice at its point relative to this
                    // control, then converted to chart coordinates and narrowed to float. No
                    // manipulators yield an empty array.
                    TouchPoint tpt = ((TouchDevice)twa).GetTouchPoint(this);
                    PointDouble pt = getLocationAxisDataFromMousePoint(tpt);
                    afl.Add(new PointFloat((float)pt.X, (float)pt.Y));
                }
            }
            return afl.ToArray();
        }

        double GetTouchRotationAngle(ManipulationDeltaEventArgs e)
        {
            IEnumerator<IManipulator> enm = e.Manipulators.GetEnumerator();
            List<IManipulator> mans = new List<IManipulator>(2);
            enm.Reset();
            while (enm.MoveNext())
            {
                mans.Add(enm.Current);
            }
            // NaN stands for "no angle" and is returned whenever fewer than two touches exist.
            double twd = double.NaN;

            int count = mans.Count;
            if (0 < count)
            {
                // Only the first two manipulators are used. With three fingers, the third is
                // ignored.
                if (2 <= count)
                {
                    count = 2;
                }
                for (int i = 0; i < count; i++)
                {
                    TouchPoint tp = ((TouchDevice)mans[i]).GetTouchPoint(this);
                    PointDouble pd = getLocationAxisDataFromMousePoint(tp);
                    // The converted points are written into the shared m_aCurrentPoints array, so
                    // even a single touch updates its first entry.
                    m_aCurrentPoints[i].X =
                        (float)pd.X;
                    m_aCurrentPoints[i].Y =
                        (float)pd.Y;
                }
                // The angle of the vector from the first touch to the second, converted from
                // radians to degrees.
                if (2 == count)
                {
                    twd = MathRoutines.RadiansAsDegrees(
                        MathRoutines.CalcAngleOfLineVectorDouble(
                        m_aCurrentPoints[0], m_aCurrentPoints[1]));

                }
            }
            return twd;
        }

        /// <summary>
        /// Sets this chart as the manipulation container when touch input starts.
        /// </summary>
        /// <param name="e">Event.</param>
        protected override void OnManipulationStarting(ManipulationStartingEventArgs e)
        {
            DebugStats.LogTime("OnManipulationStarting ({0})", new object[] { DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss:ffffff") });
            // Making the chart the container gives manipulation positions and deltas in the
            // chart's own coordinates.
            e.ManipulationContainer = this;
            base.OnManipulationStarting(e);
        }

        /// <summary>
        /// Resets the gesture state when a manipulation starts.
        /// </summary>
        protected override void OnManipulationStarted(ManipulationStartedEventArgs e)
        {
            base.OnManipulationStarted(e);
            DebugStats.LogTime("OnManipulationStarted ({0})", new object[] { DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss:ffffff") });
            // Per-gesture state is reset. Scale product 1,1 and translation sum 0,0 are the
            // neutral starting values that later deltas build on, and the first-zoom round starts
            // from distance 0 and scale 1.
            this.isRunningRender3D_lockedState =
                true;
            this.m_bFirstZoomOnManipulationViewRound =
                true;
            this.m_fFirstZoomOnManipulationViewRoundDistance =
                0f;
            this.m_fFirstZoomOnManipulationViewRoundScale =
                1f;
            this.m_bManipulationHandled =
                false;
            this.amxhq =
                false;
            // The delta interval stopwatch starts timing from this gesture's start.
            m_stopWatchUpdateManipulationDeltaInterval.Restart();
            m_scaleProduct.X = 1;
            m_scaleProduct.Y = 1;
            this.m_translationSum.X = 0f;
            this.m_translationSum.Y = 0f;
            // Touch points are converted here only so they can be logged.
            PointFloat[] touch = GetTouchPoints(e);
            for (int i = 0; i < touch.Length; i++)
            {
                DebugStats.LogTime("OnMStarted {0} [{1}] ({2})", new object[] { DateTime.Now.ToString(), i, touch[i] });
            }
            this.m_bManipulationRunning = false;
            // In the XY view, starting a gesture clears any current selection.
            if (this.m_chartType == ActiveView.ViewXY)
            {
                this.m_viewXY.ResetSelection();
            }
        }

        /// <summary>
        /// Calculates the gesture center.
        /// </summary>
        void UpdateGestureCenter(PointFloat[] touch)
        {
            // The gesture centre is the mean of the touch points, truncated to whole units. For
            // example, (10,20) and (15,31) sum to (25,51) and average (12.5,25.5), which is stored
            // as (12,25).
            float xsum = 0f;
            float ysum = 0f;
            for (int i = 0; i < touch.Length; i++)
            {
                xsum += touch[i].X;
                ysum += touch[i].Y;
            }
            this.amxdc =
                (int)(xsum / touch.Length);
            this.amxdd = (int)(ysum / touch.Length);
        }



        /// <summary>
        /// Check if gesture is considered finished.
        /// </summary>
        protected override void OnManipulationCompleted(ManipulationCompletedEventArgs e)
        {
            DebugStats.LogTime("OnManipulationCompleted {0}", new object[] { DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss:ffffff") });
            // Indicators are refreshed whether or not the gesture is cancelled below.
            UpdateIndicators();
            // A gesture that no delta marked as handled is cancelled instead of being passed to
            // the base completion handler.
            if (!this.m_bManipulationHandled)
            {
                DebugStats.LogTime("OnManipulationCompleted (CANCELLED) {0}", new object[] { DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss:ffffff") });
                e.Cancel();
            }
            else
            {
                DebugStats.LogTime("OnManipulationCompleted (NOT CANCELLED) {0}", new object[] { DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss:ffffff") });
                base.OnManipulationCompleted(e);
            }
            // amxpc is called with source 0 and an empty string after either branch.
            amxpc(this, this, 0, "");
        }

        void OnInertiaStarting(object sender, ManipulationInertiaStartingEventArgs e)
        {
            DebugStats.LogTime("OnManipulationInertiaStarting {0}", new object[] { DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss") });

            // Without a handled gesture, inertia is cancelled, so no coasting follows an unused
            // touch.
            if (
                !this.m_bManipulationHandled)
            {
                e.Cancel();
                return;
            }

            // Translation and rotation keep their release velocities and slow down at the same
            // cdDIT rate, so pan and spin coast together.
            e.TranslationBehavior =
                new InertiaTranslationBehavior { InitialVelocity = e.InitialVelocities.LinearVelocity, DesiredDeceleration = cdDIT };

            e.RotationBehavior =
                new InertiaRotationBehavior
                    {
                        InitialVelocity = e.InitialVelocities.AngularVelocity,
                        DesiredDeceleration = cdDIT
                    };


            // Expansion starts with zero velocity and aims for zero expansion, so a pinch does not
            // keep zooming after the fingers lift.
            e.ExpansionBehavior = new InertiaExpansionBehavior
            {
                InitialRadius = 1,
                InitialVelocity = new Vector(0, 0),
                DesiredDeceleration = 0,
                DesiredExpansion = new Vector(0, 0)
            };

            // Set only when inertia is accepted.
            amxhq = true;

        }

        #endregion BT: Input events

        #endregion Event Handlers

        #region Properties
        /// <summary>
        /// The CLR wrappers below only forward to GetValue and SetValue. Any reaction to a change
        /// lives in the registered callbacks, such as the ones shown for render options, options
        /// and output stream.
        /// </summary>
        [Category("Chart")]
        [Description("Gets or sets the color theme of this chart. This is a dependency property.")]
        [DefaultValue(ColorTheme.Dark)]
        public ColorTheme ColorTheme
        {
            get { return (ColorTheme)base.GetValue(ColorThemeProperty); }
            set { base.SetValue(ColorThemeProperty, value); }
        }
        [Category("Chart")]
        [Description("Gets or sets name of the chart. This is a dependency property.")]
        public string ChartName
        {
            get { return (string)base.GetValue(ChartNameProperty); }
            set { base.SetValue(ChartNameProperty, value); }
        }
        #region DP: Background

        [Category("Chart")]
        [Description("Background brush")]
        public Brush Background
        {
            get { return (Brush)base.GetValue(BackgroundProperty); }
            set { base.SetValue(BackgroundProperty, value); }
        }

        #endregion

        #region DP: HorizontalScrollBars

        [Category("Chart")]
        [Description("Scroll bars")]
        public HorizontalScrollBarCollection HorizontalScrollBars
        {
            // The as-cast returns null when the stored value is not a
            // HorizontalScrollBarCollection, whereas the direct casts used elsewhere would throw.
            get { return base.GetValue(HorizontalScrollBarsProperty) as HorizontalScrollBarCollection; }
            set { base.SetValue(HorizontalScrollBarsProperty, value); }
        }

        #endregion

        #region DP: VerticalScrollBars

        [Category("Chart")]
        [Description("Scroll bars")]
        public VerticalScrollBarCollection VerticalScrollBars
        {
            get { return base.GetValue(VerticalScrollBarsProperty) as VerticalScrollBarCollection; }
            set { base.SetValue(VerticalScrollBarsProperty, value); }
        }

        #endregion

        #region DP: ChartManager

        [Category("Chart")]
        [Description("Manages charts cooperation and memory freeing")]
        public ChartManager.ChartManager ChartManager
        {
            get { return (ChartManager.ChartManager)base.GetValue(ChartManagerProperty); }
            set { base.SetValue(ChartManagerProperty, value); }
        }

        #endregion

        #region DP: ChartBackground

        [Category("Chart")]
        [Description("Background fill")]
        public Fill ChartBackground
        {
            get { return (Fill)base.GetValue(ChartBackgroundProperty); }
            set { base.SetValue(ChartBackgroundProperty, value); }
        }

        #endregion

        #region DP: Title

        [Category("Chart")]
        [Description("Title of the chart")]
        public ChartTitle Title
        {
            get { return (ChartTitle)base.GetValue(TitleProperty); }
            set { base.SetValue(TitleProperty, value); }
        }

        #endregion

        #region DP: View3D

        [Category("Chart")]
        [Description("3D chart view")]
        public View3D View3D
        {
            get { return (View3D)base.GetValue(View3DProperty); }
            set { base.SetValue(View3DProperty, value); }
        }

        #endregion

        #region DP: ViewXY

        [Category("Chart")]
        [Description("XY graph view")]
        public ViewXY ViewXY
        {
            get { return (ViewXY)base.GetValue(ViewXYProperty); }
            set { base.SetValue(ViewXYProperty, value); }
        }

        #endregion

        #region DP: ViewPolar

        [Category("Chart")]
        [Description("Polar chart view")]
        public ViewPolar ViewPolar
        {
            get { return base.GetValue(ViewPolarProperty) as ViewPolar; }
            set { base.SetValue(ViewPolarProperty, value); }
        }

        #endregion

        #region DP: ViewSmith

        [Category("Chart")]
        [Description("Smith chart view")]
        public ViewSmith ViewSmith
        {
            get { return base.GetValue(ViewSmithProperty) as ViewSmith; }
            set { base.SetValue(ViewSmithProperty, value); }
        }

        #endregion

        #region DP: ViewPie3D

        [Category("Chart")]
        [Description("3D pie chart view")]
        public ViewPie3D ViewPie3D
        {
            get { return (ViewPie3D)base.GetValue(ViewPie3DProperty); }
            set { base.SetValue(ViewPie3DProperty, value); }
        }

        #endregion

        #region DP: ActiveView

        [Category("Chart")]
        [Description("The active view selection")]
        [DefaultValue(ActiveView.ViewXY)]
        public ActiveView ActiveView
        {
            get { return (ActiveView)base.GetValue(ActiveViewProperty); }
            set { base.SetValue(ActiveViewProperty, value); }
        }

        #endregion

        #region DP: EffectAnimator

        [Category("Chart")]
        [Description("Effect animation controller")]
        public DispatcherTimer EffectAnimator
        {
            get { return (DispatcherTimer)base.GetValue(EffectAnimatorProperty); }
            set { base.SetValue(EffectAnimatorProperty, value); }
        }

        #endregion

        #region DP: ChartRenderOptions

        [Category("Chart")]
        public RenderOptionsCommon ChartRenderOptions
        {
            get { return (RenderOptionsCommon)base.GetValue(ChartRenderOptionsProperty); }
            set { base.SetValue(ChartRenderOptionsProperty, value); }
        }

        internal static void OnChartRenderOptionsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue)
            {
                return;
            }
            LightningChart chart =
              (LightningChart)d;
            var tat = (RenderOptionsCommon)e.NewValue;
            // The same non-null render options object already held by the chart is not applied
            // again. A null value still goes to SetRenderOptions whenever it replaces a non-null
            // one.
            if (chart.m_renderOptions == tat && tat != null)
            {
                return;
            }
            // After the options are applied, amxpc is called with the chart as both arguments and
            // source 0.
            chart.SetRenderOptions(tat);
            chart.amxpc(chart, chart, 0, "");
        }
        #endregion

        #region DP: Options

        [Category("Chart")]
        public ChartOptions Options
        {
            get { return (ChartOptions)base.GetValue(OptionsProperty); }
            set { base.SetValue(OptionsProperty, value); }
        }

        internal static void OnOptionsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue)
            {
                return;
            }
            LightningChart chart =
                (LightningChart)d;
            var tat = (ChartOptions)e.NewValue;
            // Same guard as for render options: reassigning the held ChartOptions instance is
            // ignored, while null is still passed to SetOptions.
            if (chart.m_chartOptions == tat && tat != null)
            {
                return;
            }
            chart.SetOptions(tat);
            chart.amxpc(chart,chart, 0, "");
        }

        #endregion

        #region DP: OutputStream

        /// <summary>
        /// Gets or sets the stream where chart rendering result will be written to.
        /// </summary>
        [Category("Chart")]
        [Description("Stream to write the rendered frame bitmaps to.")]
        public Stream OutputStream
        {
            // The getter returns the m_streamOutput field, not the dependency property. It
            // reflects the last SetStreamOutput call made from the change callback.
            get
            {
                return (m_streamOutput);
            }
            set
            {
                this.SetValue(OutputStreamProperty, value);
            }
        }
        internal static void OnOutputStreamPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue)
            {
                return;
            }
            LightningChart chart =
            (LightningChart)d;
            // A value that is not a Stream becomes null through the as-cast and is passed on as
            // null. Unlike the other callbacks, no amxpc call follows.
            var tat = e.NewValue as Stream;
            if (chart.m_streamOutput == tat && tat != null)
            {
                return;
            }
            chart.SetStreamOutput(tat);
        }
        #endregion
        #endregion

        #region Methods

        #region Internal

        /// <summary>
        /// Invalidates the chart while the refresh counter is raised.
        /// </summary>
        /// <param name="source"></param>
        internal void InvalidateWithRefreshCount(uint source)
        {
            // Nothing happens once disposal has started or finished.
            if (m_bDisposing
             || m_bDisposed)
                return;
            // The begin/end update count is raised only around the amxpc call and lowered right
            // after, each time under the rendering-state lock.
            lock (m_renderingStateLock)
            {
                m_iBeginEndUpdateCount++;
            }
            amxpc(this, this, source, null);
            lock (m_renderingStateLock)
            {
                m_iBeginEndUpdateCount--;
            }
            // The redraw is requested after the count has dropped back, so it is not made while
            // the count is still raised.
            requestUpdate();
        }
        #endregion
        #endregion
    }
    #pragma warning restore 1591 // Ignore "Missing XML Comment" warning
}

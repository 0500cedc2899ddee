// The chart's control lifecycle handlers: LanneRen_Initialized, ControlLoadedWPF, OnKeyDown/OnKeyUp,
// LanneRen_MouseWheel, the preview keyboard handlers and the chart counters (Dispose calls the count update
// through the type, so it is static here, as TotalChartCountChanged is). Dispose(bool) unhooks the same handlers.
// Names: m_bUpdateRenderOptions the device-create-pending flag, rblum/rbluo the round graph rectangles,
// GetMarginsRectangle (LanneRen.ViewXYRendering:234, LightningChart.SmithAndViewXY:386), ScrollBarBase.HandleKey (key, event type, modifiers).
using System;
using System.Windows;
using System.Windows.Input;
using ElvaRo.Common.InternalEnums;
using ElvaRo.Common.InternalExtensions;

namespace ElvaRo.WPF.Charting
{
    public sealed partial class LightningChart
    {
        // The last mouse event the chart took (OnMouseDown/OnMouseUp set it).
        internal global::ElvaRo.Common.InternalEnums.EnumLastMouseEvent m_eLastMouseEvent;

        // The cursor the blink timer kept (Dispose clears it).
        internal System.Windows.Input.Cursor m_cursorStoredByEffectTimer;

        private static int m_iDisposedChartsCount = 0;
        private static int m_iCreatedChartsCount = 0;
        private static int m_iTotalChartCount = 0;

        /// <summary>
        /// Returns the stored total; it is set only through UpdateTotalChartCount.
        /// </summary>
        public static int GetTotalChartCount()
        {
            return m_iTotalChartCount;
        }

        internal static int GetCreatedChartCount()
        {
            return m_iCreatedChartsCount;
        }

        internal static int GetDisposedChartCount()
        {
            return m_iDisposedChartsCount;
        }

        /// <summary>
        /// Stores the count before raising the event, so a handler that calls GetTotalChartCount sees the new value.
        /// </summary>
        private static void UpdateTotalChartCount(int count, bool raiseEvent)
        {
            m_iTotalChartCount = count;
            if (raiseEvent && TotalChartCountChanged != null)
            {
                TotalChartCountChangedEventArgs args = new TotalChartCountChangedEventArgs();
                args.Count = m_iTotalChartCount;
                TotalChartCountChanged(null, args);
            }
        }

        // The chart's number: the total count when it was created (ExceptionInfo reports it as chart.id).
        internal int id;

        // The constructor's part: the count and the handler subscriptions.
        private void SubscribeLifecycleHandlers()
        {
            id = m_iTotalChartCount;
            UpdateTotalChartCount(m_iTotalChartCount = m_iTotalChartCount + 1, false);
            m_iCreatedChartsCount++;

            Loaded += new System.Windows.RoutedEventHandler(this.ControlLoadedWPF);
            Initialized += new System.EventHandler(this.LanneRen_Initialized);
            MouseEnter += new System.Windows.Input.MouseEventHandler(this.LanneRen_MouseEnter);
            MouseLeave += new System.Windows.Input.MouseEventHandler(this.LanneRen_MouseLeave);
            this.MouseWheel += new System.Windows.Input.MouseWheelEventHandler(this.LanneRen_MouseWheel);
            KeyDown += new System.Windows.Input.KeyEventHandler(OnKeyDown);
            KeyUp += new System.Windows.Input.KeyEventHandler(OnKeyUp);
            SubscribeManipulationHandlers();
            this.PreviewKeyDown += new System.Windows.Input.KeyEventHandler(this.LanneRen_PreviewKeyDown);
            this.PreviewLostKeyboardFocus += new System.Windows.Input.KeyboardFocusChangedEventHandler(this.LanneRen_PreviewLostKeyboardFocus);
            this.PreviewKeyUp += new System.Windows.Input.KeyEventHandler(this.LanneRen_PreviewKeyUp);
        }

        // The device recreation timer: the frame loop starts it while the status is RecreatePending.
        internal System.Windows.Threading.DispatcherTimer m_deviceRecreateTimer;

        /// <summary>
        /// The device recreation timer's tick: the recreation itself runs on the UI thread here. The device states are
        /// ChartStatus values (LanneRen.cs:34-38/329/391-392): RecreatePending waits for the timer, Disposed means the
        /// session is invalid.
        /// </summary>
        private void OnDeviceRecreateTimerTick(object sender, System.EventArgs e)
        {
            if (m_bDisposing)
                return;
            try
            {
                if (m_status == LightningChart.ChartStatus.RecreatePending)
                {
                    // A zero-sized control cannot host a device, so the tick leaves the timer
                    // running and retries later until the chart has a real size.
                    if (ActualWidth <= 0 || ActualHeight <= 0)
                        return;

                    // The timer is stopped before the repaint so that a slow device creation
                    // cannot be re-entered by another tick.
                    m_deviceRecreateTimer.Stop();
                    m_bUpdateRenderOptions = true;
                    FullRepaint();
                }
            }
            catch
            {
                // Any failure during recreation tears the devices down and leaves the retry state,
                // so later ticks do nothing.
                DisposeRenderingEngines(true);
                m_status = LightningChart.ChartStatus.Disposed;
            }
        }

        // FreeScrollBarDrawData / FreeAllFillDrawData (FreeDrawData calls them as rjprx/rjpry after rjpox = FreeViewsDrawData):
        // the chart's scroll bars' draw data (ScrollBarBase.ReleaseRenderResources) and the chart-held fills' (m_fillBackground
        // and the blink fills rbiww/rbiwx/rbiwy of maps, polar sectors and polygons).
        internal void FreeScrollBarDrawData()
        {
            if (m_listHorizontalScrollBars != null)
            {
                foreach (HorizontalScrollBar s in m_listHorizontalScrollBars)
                {
                    s.ReleaseRenderResources();
                }
            }
            if (m_listVerticalScrollBars != null)
            {
                foreach (VerticalScrollBar s in m_listVerticalScrollBars)
                {
                    s.ReleaseRenderResources();
                }
            }
        }

        internal void FreeAllFillDrawData()
        {
            Fill[] fills = { m_fillBackground, rbiww, rbiwx, rbiwy };
            foreach (Fill fill in fills)
            {
                if (fill != null)
                {
                    fill.FreeDrawData();
                }
            }
        }

        // SizeChangedInt: the pending-resize flag and the active view's size. LanneRen.LayoutAndGradients:133 UpdateRenderingLayout and
        // LanneRen.NET4's WPF_RenderEngineResizeInternal call it as rbjnb. Names: m_bResized the pending-resize flag,
        // rbixe/rbixf the resize width/height, rbiwd the active view.
        private void rbjnb()
        {
            m_bResized = true;
            if (rbiwd != null)
                rbiwd.SetViewSize(rbixe, rbixf);
        }

        /// <summary>
        /// Initialize rendering device on window when it has been created.
        /// </summary>
        private void LanneRen_Initialized(Object sender, System.EventArgs e)
        {
            m_bUpdateRenderOptions = true;
            FullRepaint();
        }

        /// <summary>
        /// Loaded handler: with a size, the engine is created if there is none, and the XY view's graph area is taken.
        /// </summary>
        private void ControlLoadedWPF(object sender, RoutedEventArgs e)
        {
            // With no area only a redraw is requested.
            if (this.ActualWidth <= 0 || this.ActualHeight <= 0)
            {
                RequestInvalidate();
                return;
            }

            if (this.m_rd == null)
            {
                RecreateRenderDevice();
            }

            if (this.m_rd != null)
            {
                this.m_rd.EnableAntiAlias(false);
            }
            else
            {
                RequestInvalidate();
            }

            if (this.m_viewXY != null)
            {
                this.m_viewXY.rblum = m_viewXY.GetGraphSegmentInfo();
                this.m_viewXY.rbluo = m_viewXY.GetMarginsRectangle();
            }
        }

        private void OnKeyDown(object sender, System.Windows.Input.KeyEventArgs eventArgs)
        {
            // Keys are routed to the active view only, but always to every scroll bar.
            CommonKey commonKey = eventArgs.Key.ToCommonKey();
            if (m_bDisposed)
                return;

            ModKeys modifier = GetModifierKeys();
            if (m_chartType == ActiveView.ViewXY)
            {
                m_viewXY.KeyStateChanged(commonKey, modifier, KeyEventType.Down);
            }
            else if (m_chartType == ActiveView.View3D)
            {
                m_view3D.KeyStateChanged(commonKey, modifier, KeyEventType.Down);
            }
            else if (m_chartType == ActiveView.ViewPie3D)
            {
                m_viewPie3D.KeyStateChanged(commonKey, modifier, KeyEventType.Down);
            }
            {
                foreach (HorizontalScrollBar hsb in m_listHorizontalScrollBars)
                {
                    hsb.HandleKey(commonKey, KeyEventType.Down, modifier);
                }
            }
            foreach (VerticalScrollBar vsb in m_listVerticalScrollBars)
            {
                vsb.HandleKey(commonKey, KeyEventType.Down, modifier);
            }
        }

        private void OnKeyUp(object sender, System.Windows.Input.KeyEventArgs eventArgs)
        {
            CommonKey commonKey = eventArgs.Key.ToCommonKey();
            if (m_bDisposed)
                return;

            ModKeys modifier = GetModifierKeys();
            if (m_chartType == ActiveView.ViewXY)
            {
                m_viewXY.KeyStateChanged(commonKey, modifier, KeyEventType.Up);
            }
            else if (m_chartType == ActiveView.View3D)
            {
                m_view3D.KeyStateChanged(commonKey, modifier, KeyEventType.Up);
            }
            else if (m_chartType == ActiveView.ViewPie3D)
            {
                m_viewPie3D.KeyStateChanged(commonKey, modifier, KeyEventType.Up);
            }
            if (m_listHorizontalScrollBars != null)
            {
                foreach (HorizontalScrollBar hsb in m_listHorizontalScrollBars)
                {
                    hsb.HandleKey(commonKey, KeyEventType.Up, modifier);
                }
            }
            if (m_listVerticalScrollBars != null)
            {
                foreach (VerticalScrollBar vsb in m_listVerticalScrollBars)
                {
                    vsb.HandleKey(commonKey, KeyEventType.Up, modifier);
                }
            }
        }

        private void LanneRen_MouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs eventArgs)
        {
            if (m_bDisposed)
            {
                return;
            }
            // Wheel input is ignored unless interaction is allowed, and when the options require
            // focus it is also ignored until the control is focused.
            if (!m_chartOptions.m_bAllowUserInteractionWithInteractionDevice || (m_chartOptions.m_bWheelRequiresFocus && !this.IsFocused))
            {
                return;
            }
            UserInteractiveDeviceEventArgs userDeviceEventArgs = eventArgs.ToUserDeviceEventArgs(this, UserInteractiveDeviceEventType.WheelScrolled);
            // The wheel is marked handled before dispatch so a parent ScrollViewer never scrolls
            // as well.
            eventArgs.Handled = true;
            foreach (HorizontalScrollBar m_listHorizontalScrollBar in m_listHorizontalScrollBars)
            {
                m_listHorizontalScrollBar.InteractiveDeviceStateChanged(userDeviceEventArgs, UserInteractiveDeviceEventType.WheelScrolled, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, false, false, false);
                // Only a bar that took the wheel reports a change (0x200) so the chart can update
                // what it scrolls.
                if (m_listHorizontalScrollBar.m_changedByUser == ScrollBarBase.ChangedByUser.wheelScrolled)
                {
                    ((IChartNodeInt)this).OnPropertyChanged(this, m_listHorizontalScrollBar, 0x200, "");
                }
            }
            foreach (VerticalScrollBar m_listVerticalScrollBar in m_listVerticalScrollBars)
            {
                m_listVerticalScrollBar.InteractiveDeviceStateChanged(userDeviceEventArgs, UserInteractiveDeviceEventType.WheelScrolled, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, false, false, false);
                if (m_listVerticalScrollBar.m_changedByUser == ScrollBarBase.ChangedByUser.wheelScrolled)
                {
                    ((IChartNodeInt)this).OnPropertyChanged(this, m_listVerticalScrollBar, 0x200, "");
                }
            }
            bool flag = false;
            switch (m_chartType)
            {
            case ActiveView.View3D:
                flag = m_view3D.WheelScrolled(userDeviceEventArgs, this);
                break;
            case ActiveView.ViewPie3D:
                flag = m_viewPie3D.WheelScrolled(userDeviceEventArgs, this);
                break;
            case ActiveView.ViewXY:
                flag = m_viewXY.WheelScrolled(userDeviceEventArgs, this);
                break;
            case ActiveView.ViewPolar:
                flag = m_viewPolar.WheelScrolled(userDeviceEventArgs, this);
                break;
            case ActiveView.ViewSmith:
                flag = m_viewSmith.WheelScrolled(userDeviceEventArgs, this);
                break;
            }
            // The view reports whether the wheel changed anything, and redraw happens only then.
            if (flag)
            {
                this.InvalidateVisual();
            }
        }

        // Whether the pointer left the chart since it last entered, and the button states then (the latter is recorded in
        // OnMouseLeave).
        internal bool m_mouseEventArgsAtLeave;
        internal ElvaRo.WPF.Charting.Views.DeviceButtonStates m_mouseStateAtLeave;

        // ResetMouseState, LanneRen_MouseLeave, OnMouseLeave, LanneRen_MouseEnter. Names: rjpkv/rjpkw/rjpcu the mouse-down and
        // double-click flags and the last move position (OnMouseDown/OnMouseDoubleClick/OnMouseMove), rbiwd the active view,
        // rbjdj the mouse-over flag.
        private void ResetMouseState()
        {
            rjpkv = false;
            rjpkw = false;
            // Setting the last move position to this far-off value makes the next real move always
            // differ from it, so that move is handed to the active view again.
            rjpcu = new ElvaRo.RenderingDefinitions.Double2(-2.147483648E+09, -2.147483648E+09);
            if (rbiwd != null)
            {
                rbiwd.ResetUserInteraction();
            }
            UpdateChartNow();
        }

        private void LanneRen_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // The leave is deferred while capture is changing, because the pointer has not really
            // left the control.
            if (m_bMouseCaptureChanging)
            {
                m_bFireMouseLeaveEvent = true;
            }
            else
            {
                this.OnMouseLeave();
            }
        }

        private void OnMouseLeave()
        {
            rbjdj = false;
            m_mouseEventArgsAtLeave = true;
            m_mouseStateAtLeave = new ElvaRo.WPF.Charting.Views.DeviceButtonStates(new System.Windows.Input.MouseEventArgs(Mouse.PrimaryDevice, Environment.TickCount).ToUserDeviceEventArgs(this, UserInteractiveDeviceEventType.Moved));
            // The reset is skipped while a button is held at leave, so a drag that goes outside
            // and comes back can continue.
            if (!m_mouseStateAtLeave.IsAnyButtonPressed())
            {
                this.ResetMouseState();
            }
        }

        private void LanneRen_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            ElvaRo.WPF.Charting.Views.DeviceButtonStates interactiveDeviceButtonState = new ElvaRo.WPF.Charting.Views.DeviceButtonStates(e.ToUserDeviceEventArgs(this, UserInteractiveDeviceEventType.Moved));
            rbjdj = true;
            // Buttons are compared only when the pointer left earlier. If they changed while it
            // was outside, the interaction is abandoned and state is reset.
            if (!m_mouseEventArgsAtLeave)
            {
                return;
            }
            m_mouseEventArgsAtLeave = false;
            if (m_mouseStateAtLeave == interactiveDeviceButtonState)
            {
                if (!interactiveDeviceButtonState.IsAnyButtonPressed())
                {
                    this.ResetMouseState();
                }
            }
            else
            {
                this.ResetMouseState();
                ElvaRo.WPF.Charting.Diag.DbgOut.Log("MouseEnter: mouse state unequal");
            }
        }

        /// <summary>
        /// Set by a key-up other than Tab or Alt; the next focus loss is then marked handled.
        /// </summary>
        private bool m_bKeepFocusAfterKeyUp;

        private void LanneRen_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Affects at most one focus change: the flag is cleared here.
            e.Handled = m_bKeepFocusAfterKeyUp;
            m_bKeepFocusAfterKeyUp = false;
        }

        private void LanneRen_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            m_bKeepFocusAfterKeyUp = false;
        }

        private void LanneRen_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Alt combinations arrive as Key.System; with Tab they leave focus changes unhandled.
            m_bKeepFocusAfterKeyUp = !(e.Key == Key.Tab || e.Key == Key.System);
        }
    }
}

/*
 * Handles the chart control's WinForms paint, print, keyboard, mouse, parent-change, resize and
 * teardown paths. Key, wheel and mouse input is converted by tcwxo into device-independent event
 * arguments and routed by m_chartType to the active view object; key and wheel input also goes to
 * every horizontal and vertical scroll bar, and most mouse handlers end with RepaintChart. A
 * resize either reaches QueueUpdate at once or is delayed through the oapdg timer and
 * ResizeEvent_Tick. QueueUpdate compares the requested size in oapcj/oapck with the applied size
 * in oapci/oapch, which ResizeChart writes. Dispose detaches the mouse handlers, leaves the parent
 * and calls ReleaseUnmanagedResources, which disposes the rendering engines and clears their
 * fields.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;

namespace ElvaRo.WinForms.Charting
{
    public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt, IDisposable
    {
        #region Overridden event handlers

        /// <summary>
        /// Overridden OnPaint event handler.
        /// </summary>
        /// <param name="eventArgs">PaintEventArgs</param>
        protected override void OnPaint(PaintEventArgs eventArgs)
        {
            // The result of DpiHelper.ojjcs is compared with the value cached in oapey from an
            // earlier paint; when they differ, this paint is abandoned and the reinitialization
            // branch runs instead of any drawing.
            bool bDpiEnablingChangedInSystemSettings = DpiHelper.ojjcs();
            if (bDpiEnablingChangedInSystemSettings != oapey)
            {
                // The new value is cached before anything else so the next paint does not take
                // this branch again; oapez is set, a warning is logged through qbtwo and qbttz is
                // called, and the method returns without calling base.OnPaint.
                oapey               = bDpiEnablingChangedInSystemSettings;
                oapez               = true;
                qbtwo(MessageSeverity.Warning, MessageType.EngineReinitialization, this, "Display scaling (DPI) settings changed in Windows - reinitializing LightningChart rendering engine...", null, false, null);
                qbttz();
                return;
            }

            // qbtrw runs before base.OnPaint, which raises the Paint event for any subscribers.
            qbtrw();
            
            base.OnPaint(eventArgs);
        }

        /// <summary>
        /// Overridden OnPrint event handler.
        /// </summary>
        /// <param name="e">PaintEventArgs</param>
        protected override void OnPrint(PaintEventArgs e)
        {
            // Render the current chart surface to a bitmap and print that.
            if (m_rd != null)
            {
                // The result of m_rd.mcrgd(-1) is turned into a Bitmap by tcwow.ahnxt, scaled into
                // the clip rectangle of the print Graphics, and disposed when the using block
                // ends; with m_rd null nothing is drawn and only base.OnPrint runs.
                using (Bitmap tempBmp = tcwow.ahnxt(m_rd.mcrgd(-1)))
                {
                    e.Graphics.DrawImage(tempBmp, e.ClipRectangle);
                }
            }
            
            base.OnPrint(e);
        }

        #region Properties editor
        
        /// <summary>
        /// Shows properties editor.
        /// </summary>
        public void ShowPropertiesEditor()
        {
            // Opens a non-modal, always-on-top tool window 300 pixels wide and as tall as the
            // primary screen's working area, with a PropertyGrid filling it and bound to this
            // control, so edits in the grid change the chart's properties directly. Each call
            // creates a new window; it is not kept in any field.
            Form frmTemp            = new Form();
            frmTemp.Size            = new System.Drawing.Size(300, System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height);
            frmTemp.StartPosition   = FormStartPosition.WindowsDefaultLocation;
            frmTemp.FormBorderStyle = FormBorderStyle.SizableToolWindow;
            frmTemp.TopMost         = true;
            PropertyGrid pgTemp     = new PropertyGrid();
            pgTemp.Parent           = frmTemp;
            pgTemp.Dock             = DockStyle.Fill;
            pgTemp.SelectedObject   = this;
            frmTemp.Show();
        }

        /// <summary>
        /// Shows properties editor.
        /// </summary>
        /// <param name="x">Form X coordinate.</param>
        /// <param name="y">Form Y coordinate.</param>
        public void ShowPropertiesEditor(int x, int y)
        {
            // Builds the same window as the parameterless overload, but assigns the passed screen
            // coordinates to Location instead of setting StartPosition.
            Form frmTemp             = new Form();
            frmTemp.Size             = new System.Drawing.Size(300, System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height);
            frmTemp.Location         = new Point(x, y);
            frmTemp.FormBorderStyle  = FormBorderStyle.SizableToolWindow;
            frmTemp.TopMost          = true;
            PropertyGrid pgTemp      = new PropertyGrid();
            pgTemp.Parent            = frmTemp;
            pgTemp.Dock              = DockStyle.Fill;
            pgTemp.SelectedObject    = this;
            frmTemp.Show();
        }

        #endregion
        
        /// <summary>
        /// Overridden OnKeyDown event handler.
        /// </summary>
        /// <param name="eventArgs">KeyEventArgs</param>
        protected override void OnKeyDown(KeyEventArgs eventArgs)
        {
            base.OnKeyDown(eventArgs);
            // The WinForms key code is mapped to a device-independent key before the disposed
            // check; the modifier state then comes from qbtxg rather than from eventArgs.
            UserInteractiveDeviceKey key        = tcwxo.hqdsw(eventArgs.KeyCode);
            if (m_bDisposed) {
                return;
            }
            UserInteractiveDeviceModifierKeys modifierKeys = qbtxg();
            // Only the XY, 3D and pie 3D views receive key presses; when the polar or Smith view
            // is active, the key reaches only the scroll bars below.
            if (m_chartType == ActiveView.ViewXY) {
                m_viewXY.rovmt(key, modifierKeys, UserInteractiveDeviceKeyState.Pressed);
            } else if (m_chartType == ActiveView.View3D) {
                m_view3D.kispc(key, modifierKeys, UserInteractiveDeviceKeyState.Pressed);
            } else if (m_chartType == ActiveView.ViewPie3D) {
                m_viewPie3D.kispc(key, modifierKeys, UserInteractiveDeviceKeyState.Pressed);
            }

            // Every scroll bar gets the press regardless of which view is active.
            foreach (HorizontalScrollBar hs in m_listHorizontalScrollBars) {
                hs.enlvv(key, modifierKeys, UserInteractiveDeviceKeyState.Pressed);
            }
            foreach (VerticalScrollBar vs in m_listVerticalScrollBars) {
                vs.enlvv(key, modifierKeys, UserInteractiveDeviceKeyState.Pressed);
            }
        }

        /// <summary>
        /// Overridden OnPreviewKeyDown event handler.
        /// </summary>
        /// <param name="eventArgs">PreviewKeyDownEventArgs</param>
        protected override void OnPreviewKeyDown(PreviewKeyDownEventArgs eventArgs)
        {
            // Views are not notified here, only scroll bars, and the modifiers come from
            // eventArgs.Modifiers through tcwxo.hqdsv instead of from qbtxg as in OnKeyDown.
            base.OnPreviewKeyDown(eventArgs);
            // Needed for scrollbars to trigger even when Up, Down, Left or Right keys are pressed.
            if (eventArgs.KeyCode == Keys.Right || eventArgs.KeyCode == Keys.Left || 
                    eventArgs.KeyCode == Keys.Up || eventArgs.KeyCode == Keys.Down) {
                foreach (HorizontalScrollBar hs in m_listHorizontalScrollBars) {
                    hs.enlvv(tcwxo.hqdsw(eventArgs.KeyCode), tcwxo.hqdsv(eventArgs.Modifiers), UserInteractiveDeviceKeyState.Pressed);
                }
                foreach (VerticalScrollBar vs in m_listVerticalScrollBars) {
                    vs.enlvv(tcwxo.hqdsw(eventArgs.KeyCode), tcwxo.hqdsv(eventArgs.Modifiers), UserInteractiveDeviceKeyState.Pressed);
                }
            }
        }
        
        /// <summary>
        /// Converts key to number.
        /// </summary>
        /// <param name="key">Key</param>
        /// <returns>Number of key</returns>
        private int ToNumber(UserInteractiveDeviceKey key)
        {
            // Maps Number1 through Number12 to 1 to 12, so Number7 gives 7; every other key,
            // including non-number keys, gives 0, which keeps 0 free to mean that no number key
            // was pressed.
            switch (key)
            {
            case UserInteractiveDeviceKey.Number1:
                return 1;

            case UserInteractiveDeviceKey.Number2:
                return 2;

            case UserInteractiveDeviceKey.Number3:
                return 3;

            case UserInteractiveDeviceKey.Number4:
                return 4;

            case UserInteractiveDeviceKey.Number5:
                return 5;

            case UserInteractiveDeviceKey.Number6:
                return 6;

            case UserInteractiveDeviceKey.Number7:
                return 7;

            case UserInteractiveDeviceKey.Number8:
                return 8;

            case UserInteractiveDeviceKey.Number9:
                return 9;

            case UserInteractiveDeviceKey.Number10:
                return 10;

            case UserInteractiveDeviceKey.Number11:
                return 11;

            case UserInteractiveDeviceKey.Number12:
                return 12;

            default:
                return 0;
            }
        }

        /// <summary>
        /// Overridden OnKeyUp event handler.
        /// </summary>
        /// <param name="eventArgs">KeyEventArgs</param>
        protected override void OnKeyUp(System.Windows.Forms.KeyEventArgs eventArgs)
        {
            base.OnKeyUp(eventArgs);
            // Mirrors OnKeyDown with the Released state and the same view selection; here the
            // scroll-bar lists are null-checked before they are iterated.
            UserInteractiveDeviceKey key             = tcwxo.hqdsw(eventArgs.KeyCode);
            if (m_bDisposed) {
                return;
            }
            UserInteractiveDeviceModifierKeys modifierKeys = qbtxg();
            if (m_chartType == ActiveView.ViewXY) {
                m_viewXY.rovmt(key, modifierKeys, UserInteractiveDeviceKeyState.Released);
            } else if (m_chartType == ActiveView.View3D) {
                m_view3D.kispc(key, modifierKeys, UserInteractiveDeviceKeyState.Released);
            } else if (m_chartType == ActiveView.ViewPie3D) {
                m_viewPie3D.kispc(key, modifierKeys, UserInteractiveDeviceKeyState.Released);
            }

            if (m_listHorizontalScrollBars != null) {
                foreach (HorizontalScrollBar hs in m_listHorizontalScrollBars) {
                    hs.enlvv(key, modifierKeys, UserInteractiveDeviceKeyState.Released);
                }
            }
            if (m_listVerticalScrollBars != null) {
                foreach (VerticalScrollBar vs in m_listVerticalScrollBars) {
                    vs.enlvv(key, modifierKeys, UserInteractiveDeviceKeyState.Released);
                }
            }
        }
        
        #region Mouse events
        
        /// <summary>
        /// Converts client screen point to screen point coordinate.
        /// </summary>
        /// <param name="p">Point to convert.</param>
        /// <returns>Converted point</returns>
        internal PointFloatXY ClientToScreen(PointFloatXY p)
        {
            // The int casts truncate the coordinates before conversion, so a point at (10.7, 20.9)
            // is converted as (10, 20) and the fractional part is lost in the result.
            Point point     = this.PointToScreen(new Point((int)p.X, (int)p.Y));
            return new PointFloatXY(point.X, point.Y);
        }

        /// <summary>
        /// Converts screen point to client point.
        /// </summary>
        /// <param name="p">Point to convert.</param>
        /// <returns>Converted point</returns>
        internal PointFloatXY ScreenToClient(PointFloatXY p)
        {
            // Truncates the same way as ClientToScreen: (10.7, 20.9) is converted as (10, 20)
            // before PointToClient is called.
            Point point     = this.PointToClient(new Point((int)p.X, (int)p.Y));
            return new PointFloatXY(point.X, point.Y);
        }

        /// <summary>
        /// Changes the cursor.
        /// </summary>
        /// <param name="cursor">New cursor.</param>
        internal void ChangeCursor(Cursor cursor)
        {
            // The cursor is assigned only when it differs, so repeated requests for the same
            // cursor leave the Cursor property untouched.
            if (this.Cursor != cursor) {
                this.Cursor = cursor;
            }
        }

        /// <summary>
        /// Overridden OnMouseWheel event handler.
        /// </summary>
        /// <param name="eventArgs">MouseEventArgs</param>
        protected override void OnMouseWheel(MouseEventArgs eventArgs)
        {
            if (m_bDisposed) {
                return;
            }
            // When device interaction is disabled, or the options require focus for wheel input
            // and ylcyx is false, the wheel event goes only to the base handler and no scroll bar
            // or view sees it.
            if (m_chartOptions.m_bAllowUserInteractionWithInteractionDevice == false ||
                    (m_chartOptions.m_bWheelRequiresFocus && !ylcyx)) {
                base.OnMouseWheel(eventArgs);
                return;
            }

            // The event is converted once, and that one object is shared by every scroll bar and
            // the active view.
            UserInteractiveDeviceEventArgs devicePos    = tcwxo.hqdsp(eventArgs, this, UserInteractiveDeviceEventType.WheelScrolled);

            foreach (HorizontalScrollBar hs in m_listHorizontalScrollBars) {
                // Scroll bars receive the wheel as a Middle-button event with the fixed flag
                // arguments true, false and false.
                hs.ycjuo(devicePos, UserInteractiveDeviceEventType.WheelScrolled, UserInteractiveDeviceButton.Middle, true, false, false);
            }
            foreach (VerticalScrollBar vs in m_listVerticalScrollBars) {
                vs.ycjuo(devicePos, UserInteractiveDeviceEventType.WheelScrolled, UserInteractiveDeviceButton.Middle, true, false, false);
            }

            // Only the active view's WheelScrolled result decides whether qbuml runs; the
            // scroll-bar calls do not affect it, and an ActiveView value missing from the switch
            // leaves the result false.
            bool bProperResult  = false;
            switch (m_chartType) {
                case ActiveView.View3D:
                    bProperResult   = m_view3D.WheelScrolled(devicePos, this);
                    break;
                case ActiveView.ViewPie3D:
                    bProperResult   = m_viewPie3D.WheelScrolled(devicePos, this);
                    break;
                case ActiveView.ViewXY:
                    bProperResult   = m_viewXY.WheelScrolled(devicePos, this);
                break;
                case ActiveView.ViewPolar:
                    bProperResult   = m_viewPolar.WheelScrolled(devicePos, this);
                    break;
                case ActiveView.ViewSmith:
                    bProperResult   = m_viewSmith.WheelScrolled(devicePos, this);
                    break;
            }

            // base.OnMouseWheel still runs afterwards, so the MouseWheel event is raised whether
            // or not the view handled the wheel.
            if (bProperResult) {
                qbuml();
            }

            base.OnMouseWheel(eventArgs);
        }

        /// <summary>
        /// Resets the mouse position.
        /// </summary>
        private void ResetMouseMoveStatus()
        {
            // int.MinValue in both coordinates marks the last dispatched move position as unset,
            // so the next OnMouseMove with a real position does not match it and is dispatched.
            oapcy                  = new Double2(int.MinValue, int.MinValue);
            if (oapbi != null) {
                oapbi.sdrmm();
            }
            qbtrx();
        }

        /// <summary>
        /// Called when the mouse hovers over the User Control.
        /// </summary>
        /// <param name="sender">Caller of this event.</param>
        /// <param name="eventArgs">Event arguments.</param>
        private void LightningChart_MouseEnter(System.Object sender, System.EventArgs eventArgs)
        {
            // The value from tcwzy.scfto at enter is kept in oaphz so MouseLeave can compare its
            // own scfto result against it.
            oaphz                                   = tcwzy.scfto();
            EnableMouseRepaint();
        }

        /// <summary>
        /// Enables the mouse repaint.
        /// </summary>
        private void EnableMouseRepaint()
        {
            // oapib is cleared and oapia set, so the next MouseLeave does its work; the move state
            // is reset only when oaphz.scftp() returns false.
            oapib    = false;
            oapia = true;
            if (!oaphz.scftp())
            {
                ResetMouseMoveStatus();
            }
        }

        /// <summary>
        /// Called when mouse leaves the areas of the User Control.
        /// </summary>
        /// <param name="sender">Caller of this method.</param>
        /// <param name="eventArgs">Event arguments.</param>
        private void LightningChart_MouseLeave(System.Object sender, System.EventArgs eventArgs)
        {
            // Only the first leave after an enter acts, because oapia is cleared here and set
            // again only by EnableMouseRepaint; oapib is set on every leave.
            tcwzy newThread         = tcwzy.scfto();
            oapib                 = true;
            if (oapia)
            {
                oapia = false;
                // When the scfto result matches the one stored at enter, the reset depends on
                // scftp as in EnableMouseRepaint; when they differ, the state is reset
                // unconditionally and tcxap.scmuj is called with a message.
                if (oaphz == newThread)
                {
                    if (!newThread.scftp()) {
                        ResetMouseMoveStatus();
                    }
                }
                else
                {
                    ResetMouseMoveStatus();
                    tcxap.scmuj("Mouse enter and mouse leave thread differ - should be the same.");
                }
            }
        }

        /// <summary>
        /// Processes device event.
        /// </summary>
        /// <param name="eventArgs">UserInteractiveDeviceEventArgs</param>
        private void ProcessDeviceEvent(UserInteractiveDeviceEventArgs eventArgs)
        {
            // The position is stored in oapef, the move position, before dispatch, so every event
            // type passing through here updates it. Only the active view receives the event;
            // scroll bars are not included, and a view value missing from the switch drops it.
            SetMousePosition(eventArgs);
            switch (m_chartType) {
            case ActiveView.ViewXY:
                m_viewXY.ycjuo(eventArgs, eventArgs.EventType, this);
                break;
            case ActiveView.ViewPolar:
                m_viewPolar.ycjuo(eventArgs, eventArgs.EventType, this);
                break;
            case ActiveView.ViewSmith:
                m_viewSmith.ycjuo(eventArgs, eventArgs.EventType, this);
                break;
            case ActiveView.View3D:
                m_view3D.ycjuo(eventArgs, eventArgs.EventType, this);
                break;
            case ActiveView.ViewPie3D:
                m_viewPie3D.ycjuo(eventArgs, eventArgs.EventType, this);
                break;
            }
        }

        /// <summary>
        /// Determines whether point is in mouse move tolerance.
        /// </summary>
        /// <param name="pPoint">Point to determine.</param>
        /// <param name="uCurrentTime">Current time.</param>
        /// <returns>True if it is, false otherwise.</returns>
        private bool _IsPointInMouseMoveTolerance(PointFloat pPoint, uint uCurrentTime)
        {
            // Returns true only when oapgm.ymftm succeeds for the given time and the point it
            // writes back is exactly equal to pPoint; a default point is the initial ref value.
            PointFloat tempPoint = default(PointFloat);
            return oapgm.ymftm(uCurrentTime, ref tempPoint) && tempPoint == pPoint;
        }

        /// <summary>
        /// Overridden OnMouseMove event handler.
        /// </summary>
        /// <param name="eventArgs">MouseEventArgs</param>
        protected override void OnMouseMove(MouseEventArgs eventArgs)
        {
            if (m_bDisposed) {
                return;
            }
            // This action logs and repaints, and it runs on every exit after the disposed check,
            // including after a successful dispatch, so each handled move ends in RepaintChart.
            Action onError = () => {
                Utils.LogDebug(eventArgs, "OnMouseMove - ERROR");
                RepaintChart();
            };

            if (m_chartOptions.m_bAllowUserInteractionWithInteractionDevice == false) {
                onError();
                return;
            }
            UserInteractiveDeviceEventArgs device       = tcwxo.hqdsp(eventArgs, this, UserInteractiveDeviceEventType.Moved);
            // When oapha is set, the move is converted but neither stored nor dispatched; the
            // chart is still repainted.
            if (oapha) {
                onError();
                return;
            }
            // oapef receives the new position, and if it equals oapcy, the last dispatched
            // position, the move is only repainted. For example, two moves in a row at (120, 45)
            // are dispatched once.
            SetMousePosition(device);
            if (oapef == oapcy) {
                onError();
                return;
            }
            // The position is remembered before dispatch so that the next identical move is
            // filtered out.
            oapcy                = oapef;
            ProcessDeviceEvent(device);
            onError();
        }

        /// <summary>
        /// Overridden OnMouseDown event handler.
        /// </summary>
        /// <param name="eventArgs">MouseEventArgs</param>
        protected override void OnMouseDown(MouseEventArgs eventArgs)
        {
            if (m_bDisposed) {
                return;
            }
            // The redraw reason is recorded first, even when interaction is disabled.
            oapei                              = ChartRedrawReasonEnum.MouseDown;
            // Focus is taken on every press of a non-disposed control, also with interaction
            // disabled, so later key events come to this control.
            Focus();

            Action requestGlobalRedraw = () => {
                RepaintChart();
            };

            if (m_chartOptions.m_bAllowUserInteractionWithInteractionDevice == false) {
                requestGlobalRedraw();
                return;
            }
            // The raw WinForms arguments of the press are kept in oapeg; OnMouseUp keeps those of
            // the release in oapeh.
            oapeg                           = eventArgs;
            UserInteractiveDeviceEventArgs device       = tcwxo.hqdsp(eventArgs, this, UserInteractiveDeviceEventType.ButtonDown);

            // With true, the position goes to oapee; ProcessDeviceEvent then writes it to oapef as
            // well, so a press updates both stored positions.
            SetMousePosition(device, true);
            ProcessDeviceEvent(device);
            requestGlobalRedraw();
        }

        /// <summary>
        /// Overridden OnMouseUp event handler.
        /// </summary>
        /// <param name="eventArgs">MouseEventArgs</param>
        protected override void OnMouseUp(MouseEventArgs eventArgs)
        {
            if (m_bDisposed) {
                return;
            }
            oapei                               = ChartRedrawReasonEnum.MouseUp;

            // On every release, each X and Y axis whose m_scalingContinuation is not
            // SoftSetRangeOnly is switched to SoftSetRangeOnly with nvkqy set to SetRangeDirect,
            // while axes already in that mode keep their nvkqy. This runs before the interaction
            // check, so it happens even when device interaction is disabled.
            if (m_viewXY.m_listXAxes != null) {
                foreach (var iXAxis in m_viewXY.m_listXAxes ?? Enumerable.Empty<ElvaRo.WinForms.Charting.Axes.AxisX>()) {
                    if (iXAxis.m_scalingContinuation != ElvaRo.WinForms.Charting.Axes.AxisXYBase.ScalingContinuationEnum.SoftSetRangeOnly) {
                        iXAxis.m_scalingContinuation                    = ElvaRo.WinForms.Charting.Axes.AxisXYBase.ScalingContinuationEnum.SoftSetRangeOnly;
                        iXAxis.nvkqy                                    = ElvaRo.WinForms.Charting.Axes.AxisXYBase.ScalingContinuationRangeMethodEnum.SetRangeDirect;
                    }
                }
            }
            
            if (m_viewXY.m_listYAxes != null) {
                 foreach (var iYAxis in m_viewXY.m_listYAxes ?? Enumerable.Empty<ElvaRo.WinForms.Charting.Axes.AxisY>()) {
                    if (iYAxis.m_scalingContinuation != ElvaRo.WinForms.Charting.Axes.AxisXYBase.ScalingContinuationEnum.SoftSetRangeOnly) {
                        iYAxis.m_scalingContinuation                    = ElvaRo.WinForms.Charting.Axes.AxisXYBase.ScalingContinuationEnum.SoftSetRangeOnly;
                        iYAxis.nvkqy                                    = ElvaRo.WinForms.Charting.Axes.AxisXYBase.ScalingContinuationRangeMethodEnum.SetRangeDirect;
                    }
                }
            }

            // oapeh is stored and the ButtonUp event converted before the interaction check, but
            // the converted event is dispatched only when interaction is allowed.
            oapeh                              = eventArgs;
            UserInteractiveDeviceEventArgs device       = tcwxo.hqdsp(eventArgs, this, UserInteractiveDeviceEventType.ButtonUp);

            Action onError = () => {
                Utils.LogDebug(eventArgs, "OnMouseUp - ERROR");
                RepaintChart();
            };

            if (m_chartOptions.m_bAllowUserInteractionWithInteractionDevice == false) {
                onError();
                return;
            }
            SetMousePosition(device);
            ProcessDeviceEvent(device);
            onError();
        }

        /// <summary>
        /// Overridden OnMouseClick event handler.
        /// </summary>
        /// <param name="args">MouseEventArgs</param>
        protected override void OnMouseClick(MouseEventArgs args)
        {
            if (m_bDisposed) {
                return;
            }
            Action onError = () => {
                Utils.LogDebug(args, "OnMouseClick - ERROR");
                RepaintChart();
            };
            
            #region License info click handling

            // The click is converted here only when oapdv and oapgp are non-null and oapgp's
            // Status is Valid; a hit inside oapdy passes one of two fixed strings to qbudj, the
            // first when oapdx exceeds 5 (6 picks it) and the second otherwise (5 picks it). This
            // runs even when interaction is disabled.
            UserInteractiveDeviceEventArgs args2d    = null;            
            if (oapdv != null &&
                oapgp != null && oapgp.Status == LicenseStatus.Valid) {
                args2d                = tcwxo.hqdsp(args, this, UserInteractiveDeviceEventType.ButtonClicked);
                if (oapdy.jowil((float)args2d.Position.X, (float)args2d.Position.Y)) {
                    if (oapdx > 5) {
                        qbudj("https://www.chartvendor.example/license-renewal/?digest=<DIGEST>&licensee=<LICENSEE>&buildtype=<BUILD_TYPE>");
                    } else {
                        qbudj("https://www.chartvendor.example/");
                    }
                }
            }

            #endregion

            if (m_chartOptions.m_bAllowUserInteractionWithInteractionDevice == false) {
                onError();
                return;
            }
            // The converted arguments from that branch are reused, so hqdsp runs at most once per
            // click.
            if (args2d == null) {
                args2d = tcwxo.hqdsp(args, this, UserInteractiveDeviceEventType.ButtonClicked);
            }
            ProcessDeviceEvent(args2d);
            onError();
        }

        /// <summary>
        /// Overridden OnMouseDoubleClick event handler.
        /// </summary>
        /// <param name="eventArgs">MouseEventArgs</param>
        protected override void OnMouseDoubleClick(MouseEventArgs eventArgs)
        {
            if (m_bDisposed) {
                return;
            }
            Action onError = () => {
                Utils.LogDebug(eventArgs, "OnMouseDoubleClick - ERROR");
                RepaintChart();
            };
            if (m_chartOptions.m_bAllowUserInteractionWithInteractionDevice == false) {
                onError();
                return;
            }
            // No position is stored here directly, but ProcessDeviceEvent still writes the
            // double-click position into oapef.
            UserInteractiveDeviceEventArgs device = tcwxo.hqdsp(eventArgs, this, UserInteractiveDeviceEventType.ButtonDoubleClicked);
            ProcessDeviceEvent(device);
            onError();
        }

        /// <summary>
        /// Sets mouse position.
        /// </summary>
        /// <param name="eventArgs">UserInteractiveDeviceEventArgs</param>
        /// <param name="bSetButtonPosition">Determines whether mouse button position should be set.</param>
        /// <returns>Mouse position as Double2</returns>
        internal Double2 SetMousePosition(UserInteractiveDeviceEventArgs eventArgs, bool bSetButtonPosition=false)
        {
            // The flag only chooses which field stores the position, oapee for a button press and
            // oapef otherwise; the same X and Y come back as a Double2 either way, without any
            // truncation.
            double dMouseX                      = (eventArgs.Position.X);
            if (bSetButtonPosition) {
                oapee                     = new Double2(dMouseX, eventArgs.Position.Y);
            } else {
                oapef                     = new Double2(dMouseX, eventArgs.Position.Y);
            }
            return new Double2(dMouseX, eventArgs.Position.Y);
        }
        #endregion
        #endregion

        #region Internal functions

        /// <summary>
        /// Frees a timer.
        /// </summary>
        /// <param name="timer">Timer to free.</param>
        /// <param name="eventHandler">Event handler.</param>
        private void FreeTimer(ref System.Windows.Forms.Timer timer, System.EventHandler eventHandler)
        {
            // The timer is stopped before its Tick handler is detached and it is disposed, and the
            // caller's field is nulled through ref, so a second call with the same field does
            // nothing.
            if (timer != null) {
                timer.Stop();
                timer.Tick              -= eventHandler;
                timer.Dispose();
                timer                   = null;
            }
        }

        /// <summary>
        /// Frees a timer.
        /// </summary>
        /// <param name="timer">Timer to free.</param>
        /// <param name="eventHandler">Event handler.</param>
        private void FreeTimer(ref System.Timers.Timer timer, System.Timers.ElapsedEventHandler eventHandler)
        {
            // Same sequence for System.Timers.Timer, detaching from Elapsed instead of Tick.
            if (timer != null) {
                timer.Stop();
                timer.Elapsed           -= eventHandler;
                timer.Dispose();
                timer                   = null;
            }
        }

        /// <summary>
        /// Releases unmanaged resources.
        /// </summary>
        private void ReleaseUnmanagedResources(bool cleanDX = true)
        {
            // oapet is set to ReleaseNow first; ResizeChart's return value and InitD3DTestSurface
            // both read it afterwards.
            oapet                                 = UnmanagedResourcesReleaveEnum.ReleaseNow;
            if (cleanDX)
            {
                // Both engine references are captured before their fields are cleared, so they can
                // still be detached and disposed at the end.
                IRenderingEngine oldEngine  = m_rd;
                IRenderingEngine oldOrgEngine = m_OrgEngine;
                // When an m_OrgEngine exists, qbtwj(false) and the Normal drawing state run and
                // m_rd is switched back to that engine, so the following teardown runs against it.
                if (m_OrgEngine != null)
                {
                    qbtwj(false);
                    qbtty(DrawingState.Normal);
                    m_rd              = m_OrgEngine;
                }
                qbtty(DrawingState.Normal);
                qbtwj(true);
                // tcwpc.fdmrr receives each field by ref; these four fields are set to null again
                // below whatever cleanDX is.
                tcwpc.fdmrr(ref oapjc);
                tcwpc.fdmrr(ref oapjd);
                tcwpc.fdmrr(ref oapbt);
                tcwpc.fdmrr(ref oapin);
                oapfv                   = null;
                // Both engine fields are cleared before the captured engines are disposed.
                m_rd                    = m_OrgEngine = null;
                if (m_reGDI != null)
                {
                    m_reGDI.Dispose();
                }
                // Unregister the event handlers and dispose the engines
                if (oldEngine != null)
                {
                    // qbtra is removed from each engine's tggls event before Dispose, so the
                    // engine no longer holds a delegate to this control through that event.
                    oldEngine.tggls -= qbtra;
                    oldEngine.Dispose();
                }
                if (oldOrgEngine != null) {
                    oldOrgEngine.tggls -= qbtra;
                    oldOrgEngine.Dispose();
                }
            }            
            // These resets run even when cleanDX is false, so the control ends without any engine
            // reference either way, and oapfq is set to -1.
            oapfq               = -1;
            oapfv                 = null;
            m_OrgEngine           = null;
            m_reGDI               = null;
            m_rd                  = null;
            oapjc = null;
            oapjd = null;
            oapbt = null;
            oapin = null;
            oapfu = null;
        }
        #region Draw list disposal

        /// <summary>
        /// Disposes draw lists.
        /// </summary>
        /// <param name="disposing">Determines whether disposing.</param>
        internal void DisposeDrawLists(bool disposing)
        {
            // With disposing false nothing is disposed or cleared; the four lists are only dropped
            // by setting them to null at the end.
            if (disposing) {
                if (oapiu != null) {
                    foreach (var titleBackground in oapiu) {
                        if (titleBackground != null) {
                            titleBackground.Dispose();
                            // After each title background is disposed, its fppvr, fppvx and fppvy
                            // references are set to null; null entries in the list are skipped.
                            titleBackground.fppvr  = null;
                            titleBackground.fppvx  = null;
                            titleBackground.fppvy  = null;
                        }
                    }
                    oapiu.Clear();
                }
                if (oapix != null) {
                    foreach (var shadow in oapix ?? Enumerable.Empty<TextShadow>()) {
                        shadow.Dispose();
                    }
                }
                if (oapix != null) {
                    oapix.Clear();
                }

                // oapiz is passed to tcwpc.fdmrp here and set to null at the end.
                tcwpc.fdmrp(oapiz);

                if (oapja != null) {
                    foreach (var text in oapja ?? Enumerable.Empty<ElvaRo.WinForms.Charting.Maps.MapItemTitle>()) {
                        text.Dispose();
                    }
                }
                if (oapja != null) {
                    oapja.Clear();
                }
            }
            oapiu            = null;
            oapix        = null;
            oapiz        = null;
            oapja = null;
        }
        #endregion

        #region Dispose

        /// <summary>
        /// Disposes LightningChart object.
        /// </summary>
        /// <param name="disposing">Determines whether to dispose the object.</param>
        protected override void Dispose(bool disposing)
        {
            // m_bDisposing is set first because ResizeEvent_Tick and ResizeChart check it and stop
            // early; m_bDisposed is set only after base.Dispose.
            m_bDisposing = true;
            if (disposing) {
                // Make sure that handlers are removed and nothing else tries
                // to access the user control after it has been disposed.
                MouseEnter              -= new System.EventHandler(LightningChart_MouseEnter);
                MouseLeave              -= new System.EventHandler(LightningChart_MouseLeave);

                // Same bookkeeping as OnParentChanged: a stored previous parent that differs from
                // the current one is asked to PerformLayout before the reference is dropped.
                if (Parent != oapic) {
                    if (oapic != null) {
                        // As soon as the user control is removed from parent, there is no possibility to
                        // force its parent to perform layout. We need to call oapic.PerformLayout to inform it about the change.
                        oapic.PerformLayout();
                    }
                    oapic = null;
                }
                // Setting Parent raises OnParentChanged, so if Parent still equalled oapic, that
                // handler calls PerformLayout on the old parent and clears oapic; oapgc grows only
                // on this disposing path.
                Parent                  = null; // remove from parent
                oapgc++;
            }

            oapic      = null;
            oapks            = null;

            // The client bounds stored by OnResize are cleared, as ResizeEvent_Tick also does.
            oapdu     = RectangleRD.Empty;

            // Disposes of renderengine, timers and charts in this LightningChart control.
            ReleaseUnmanagedResources();

            if (disposing && (components != null)) {
                components.Dispose();
            }

            oapbb = 0;

            // The guard keeps oapge from being decremented a second time when Dispose runs again
            // on an already disposed control; the decremented value is what
            // Utils.InformAboutLCActivity receives.
            if (!m_bDisposed)
                Utils.InformAboutLCActivity(oapge = oapge - 1, disposing);
            base.Dispose(disposing);
            // Set only after base.Dispose, so code reached during base disposal still sees
            // m_bDisposed as false.
            m_bDisposed             = true;
        }

        #endregion
        #endregion
#region Overridden event handlers

        /// <summary>
        /// Overridden OnParentChanged event handler.
        /// </summary>
        /// <param name="e">EventArgs</param>
        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e); 

            // Check the parent.
            var newParent                   = Parent;

            // Nothing happens when the parent is unchanged; otherwise oapic ends as the new
            // parent, which may be null when the control is removed.
            if (newParent != oapic) {
                if (oapic != null) {
                    // As soon as the user control is removed from parent, there is no possibility to
                    // force its parent to perform layout. We need to call oapic.PerformLayout to inform it about the change.
                    oapic.PerformLayout();
                }

                oapic                  = newParent;
            }
        }
        /// <summary>
        /// Overridden OnResize event handler.
        /// </summary>
        /// <param name="eventArgs">EventArgs</param>
        protected override void OnResize(System.EventArgs eventArgs)
        {
            // Store the current client bounds
            oapdu                                 = new RectangleRD(0, 0, ClientSize.Width, ClientSize.Height);
            // Refresh the rendering target
            if (m_renderOptions == null || m_renderOptions.m_bUpdateOnResize) {
                // Immediate path, taken when no render options exist or updates on resize are
                // enabled: any pending delayed resize in oapdg is stopped so it cannot fire after
                // this update.
                if (oapdg != null) {
                    oapdg.Stop();
                }
                // Outside design mode, in thread-safe mode and once the handle exists, the work
                // runs through Invoke with the oapcw delegate; otherwise QueueUpdate gets the
                // client size directly.
                if (!base.DesignMode && 
                    m_renderOptions != null && m_renderOptions.m_bThreadSafeUpdates && Created) {
                    this.Invoke(oapcw);
                } else {
                    // Just update the target size since the device is ready and resizing is allowed
                    Size size    = ClientSize;
                    if (!QueueUpdate(size.Width, size.Height))
                    {
                        // Current update was not satisfactory - redraw will request a new update. Need to mark that resize cannot be completed.
                        oapbl = true;
                        qbtsd();
                    }
                }
            } else if (m_renderOptions != null) {
                // Delayed path: under the oapen lock, ChartResizeOccurred is recorded unless
                // ChartFirstRenderOccurred is already set, and the timer is restarted, so a burst
                // of resizes yields a single tick after the last one.
                lock (oapen) {
                    if (oapem != ChartRendersOccurredEnum.ChartFirstRenderOccurred) {
                        oapem = ChartRendersOccurredEnum.ChartResizeOccurred;
                    }
                }
                oapdg.Stop();
                // A WinForms Timer does not accept an interval of 0, so 0 becomes 1 ms; for
                // example, 200 stays 200.
                oapdg.Interval            = m_renderOptions.m_iUpdateOnResizeTimeInterval == 0 ? 1 : m_renderOptions.m_iUpdateOnResizeTimeInterval;
                oapdg.Start();
            }
            base.OnResize(eventArgs);
        }

        /// <summary>
        /// Called when the delayed resize timer ticks.
        /// </summary>
        /// <param name="sender">Caller of this method.</param> 
        /// <param name="eventArgs">Event arguments.</param> 
        private void ResizeEvent_Tick(System.Object sender, System.EventArgs eventArgs)
        {
            // A tick arriving during disposal does nothing.
            if (m_bDisposing) {
                return;
            }

            // The timer stops itself before doing the work, so each delayed resize is handled
            // once.
            oapdg.Stop();
            qbtwj(false);
            lock (oapen) {
                // Both resize states collapse to ResizeHandled here, and the check below then
                // queues the update for them.
                if (oapem == ChartRendersOccurredEnum.ChartResizeOccurred || oapem == ChartRendersOccurredEnum.ChartFirstRenderOccurred) {
                    oapem = ChartRendersOccurredEnum.ResizeHandled;
                }
            }
            // An update is queued only for NoErrors or ResizeHandled, and FullRepaint follows only
            // when the applied size oapci by oapch fits in the client area; for example, an
            // applied 800x600 in a 1024x768 client repaints, but 1200x600 does not.
            if (oapem == ChartRendersOccurredEnum.NoErrors || oapem == ChartRendersOccurredEnum.ResizeHandled) {
                QueueUpdate(ClientSize.Width, ClientSize.Height);
                if (oapch <= ClientSize.Height && oapci <= ClientSize.Width) {
                    FullRepaint();
                }
            }
            // Stored client bounds are cleared once the delayed resize has been handled.
            oapdu     = RectangleRD.Empty;
        }

        /// <summary>
        /// Queues the update.
        /// </summary>
        internal void QueueUpdate()
        {
            // Uses the client size in pixels, so no DPI conversion applies.
            QueueUpdate(ClientSize.Width, ClientSize.Height);
        }

        /// <summary>
        /// Queues the update.
        /// </summary>
        /// <param name="dWidth">Width to update.</param>
        /// <param name="dHeight">Height to update.</param>
        /// <param name="bWidthHeightRelativeToDPI">Whether width and height are relative to DPI.</param>
        /// <returns>True if completed, false otherwise.</returns>
        internal bool QueueUpdate(double dWidth, double dHeight, bool bWidthHeightRelativeToDPI=false)
        {
            // A disposed control throws a ChartException here instead of returning false.
            if (m_bDisposed) {
                throw new ChartException(this, MessageType.DisposedObjectAction, "A disposed Lightning Chart control was attempted to update.", true);
            }
            qbtsk();
            // _SetNewUpdateSizes returns true when the same pixel size as the previous request
            // arrives again, and the call then reports success without doing more; two calls with
            // 800 and 600 and the DPI flag false return true at once the second time.
            if (_SetNewUpdateSizes(dWidth, dHeight, bWidthHeightRelativeToDPI)) {
                return true;
            }
            // The DIP conversion is repeated on these parameters because _SetNewUpdateSizes
            // converted only its own copies.
            if (bWidthHeightRelativeToDPI) {
                dWidth      = DpiHelper.DipToPx(dWidth, false);
                dHeight     = DpiHelper.DipToPx(dHeight, true);
            }
            oapcj          = (int)dWidth;
            oapck          = (int)dHeight;

            bool bResizing  = false;

            // True when the stored chart size differs from the request, in either
            // dimension. For example, with 800x600 stored, requests for 640x600 and
            // 1024x600 both count.
            bool bChartSizeChanged  = oapch != oapck || oapci != oapcj;
            // Immediate path, taken when oaper is false or when oapbj or oapfc is set.
            if (!oaper || oapbj || oapfc) {
                if (bChartSizeChanged || oapbj) {
                    // With oapbj set, thread-safe mode runs the oapbu delegate through Invoke on
                    // the UI thread, and otherwise qbtsd is called if the handle exists; a size
                    // change without oapbj calls qbtrw instead.
                    if (oapbj) {
                        if (m_renderOptions.m_bThreadSafeUpdates && Created) {
                            this.Invoke(oapbu);
                        } else {
                            if (Created)
                                qbtsd();
                        }
                    } else {
                        qbtrw();
                    }
                    bResizing       = true;
                }
                // oapfc alone also calls qbtrw when neither a size change nor oapbj triggered work
                // above.
                if (oapfc && !bResizing) {
                    qbtrw();
                    bResizing       = true;
                }
            }
            // Deferred path: a size change not handled above starts a 1 ms timer with qbtsa as its
            // handler, created once and then reused; when qbtxi() returns true the timer is not
            // started and false is returned.
            if (!bResizing && bChartSizeChanged) {
                if (oapbe == null) { // One millisecond timer that kicks off the drawing
                    oapbe               = new System.Windows.Forms.Timer();
                    oapbe.Tick         += new System.EventHandler(qbtsa);
                }
                if (!qbtxi()) {
                    // Disabling the timer before setting the interval and starting it restarts a
                    // timer that may already be running, so repeated requests give one tick.
                    oapbe.Enabled       = false;
                    oapbe.Interval      = 1;
                    oapbe.Start();
                    return true;
                }
            }
            return bResizing;
        }

        /// <summary>
        /// Sets new update sizes.
        /// </summary>
        private bool _SetNewUpdateSizes(double dWidth, double dHeight, bool bWidthHeightRelativeToDPI) {
            // Only an exact repeat of the stored width and height without the DPI flag counts as
            // already handled; oapcp and oapcq keep the values as passed, before any DIP
            // conversion.
            if (bWidthHeightRelativeToDPI == false && oapcp == dWidth && oapcq == dHeight)
                return true;
            oapcp          = dWidth;
            oapcq          = dHeight;
            if (bWidthHeightRelativeToDPI) {
                dWidth      = DpiHelper.DipToPx(dWidth, false);
                dHeight     = DpiHelper.DipToPx(dHeight, true);
            }
            oapcj          = (int)dWidth;
            oapck          = (int)dHeight;
            // oapbl only accumulates here: it is set when the new pixel size differs from the
            // applied size and is never cleared by this method, so an applied 800x600 with a
            // request for 800x601 sets it.
            oapbl         |= oapci != oapcj || oapch != oapck;
            return false;
        }

        /// <summary>
        /// Resizes the chart to the specified dimensions.
        /// </summary>
        /// <param name="iNewWidth">New width.</param>
        /// <param name="iNewHeight">New height.</param>
        /// <returns>True if success, false otherwise.</returns>
        internal bool ResizeChart(int iNewWidth, int iNewHeight)
        {
            // The constant is compared with the SharpDXException result code below to pick the
            // memory-error report.
            const int E_OUTOFMEMORY = unchecked((int)0x8007000E);

            // The applied size is written before the disposal check, so QueueUpdate's size
            // comparison sees the new value even when this method returns early.
            oapgt                 = 0;
            oapbk                = true;
            qbtwj(false);
            oapci              = iNewWidth;
            oapch              = iNewHeight;

            // If we are already being disposed, return false
            if (m_bDisposing || oapew)
                return false;

            bool rendering      = false;
            // A zero width or height skips all resource work; the size is still recorded, oapbl
            // ends false, and the result depends only on oapet.
            if (iNewWidth != 0 && iNewHeight != 0)  //safeguard!
            {
                qbugk();
                // oapjd and oapjc are passed to tcwpc.fdmrr before m_rd is resized.
                tcwpc.fdmrr(ref oapjd);
                tcwpc.fdmrr(ref oapjc);
                tcwxo.hqdqd(this, ref oapde);

                if (m_rd != null) {
                    qbtty(DrawingState.Resizing);
                    try {
                        // When mcrnx returns false, all engines are released and oapes is set; the
                        // release leaves oapet at ReleaseNow, so the method then returns false.
                        if (!m_rd.mcrnx(iNewWidth, iNewHeight, oapev)) {
                            ReleaseUnmanagedResources(true);
                            oapes       = true;
                        } else {
                            qbtsk();
                        }
                    } catch (SharpDX.SharpDXException se) {
                        if (se.ResultCode.Code == E_OUTOFMEMORY) {
                            qbtwo(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, se.Source, se.Message, se.StackTrace, false, se);
                        }
                        ReleaseUnmanagedResources(true);
                        qbttz();
                        rendering       = true;
                    } catch {
                        ReleaseUnmanagedResources(true);
                        qbttz();
                        rendering       = true;
                    }
                }
                // When the branch above released the engines, m_reGDI is null by now and this
                // resize is skipped.
                if (m_reGDI != null) {
                    m_reGDI.mcrnx(iNewWidth, iNewHeight, oapev);
                }
                
                // oapbm is set before m_viewXY.rovqe runs.
                if (m_viewXY != null) {
                    oapbm        = true;
                    m_viewXY.rovqe();
                }
                // Let's do this only after we have resized the rendering target !
                UpdateMouseCoordinatesDrawArea();
            }
            // This overwrites the true set by UpdateMouseCoordinatesDrawArea, so oapbl ends true
            // only after an exception.
            oapbl    = rendering;
            // Success needs both no exception and no release queued or done; a false mcrnx, for
            // example, leaves oapet at ReleaseNow and yields false.
            return (!rendering && oapet == UnmanagedResourcesReleaveEnum.NoReleaseQueued);
        }

        private void UpdateMouseCoordinatesDrawArea() {
            // oapbi receives the requested size oapcj by oapck, not the width and height that were
            // passed to ResizeChart.
            oapbl    = true;
            if (oapbi != null) {
                oapbi.urszt(oapcj, oapck);
            }
        }

        /// <summary>
        /// Initialized Direct3D test surface.
        /// </summary>
        /// <param name="iNewWidth">New area width.</param>
        /// <param name="iNewHeight">New area height.</param>
        private void InitD3DTestSurface(int iNewWidth, int iNewHeight)
        {
            // The rectangle starts at the origin and spans the given size; mcrmu runs only while
            // oapet is NoReleaseQueued or ReleaseQueued, with zero and white for both colors,
            // writing into oapjc by ref.
            RectangleRD rc    = new RectangleRD(0, 0, iNewWidth, iNewHeight);
            if (m_rd != null) {
                if (oapet == UnmanagedResourcesReleaveEnum.NoReleaseQueued || oapet == UnmanagedResourcesReleaveEnum.ReleaseQueued) {
                    m_rd.mcrmu(rc, 0d, ColorRD.White, ColorRD.White, ref oapjc);
                }
            }
        }
#endregion
    }
}

/*
 * Handles pointer interaction for the XY view: per-axis mouse-move updates that pick the cursor
 * while a series is dragged, wheel handling that pans or zooms single axes or zooms the whole
 * view, a programmatic pan, and hit testing of map lines and regions under the pointer. The
 * handlers read the pointer position stored in m_chart.m_d2UserInteractiveDeviceEventCoord, which
 * WheelScrolled rounds and writes back itself, and they report what they picked through
 * m_mousedObject.Item. Axis ranges are changed only through each axis's SetRange, apart from the
 * log-scale pan clamp, which writes the minimum directly. Panning and wheel zooming step
 * ZoomPanState away from Idle and back, and IsViewActive reads that state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.SeriesXY;
using ElvaRo.WPF.BindableCharting.Maps;
using ElvaRo.RenderingDefinitions;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.Common.InternalEnums;
using static ElvaRo.WPF.BindableCharting.UserInteractiveObject; // nested InteractionState

namespace ElvaRo.WPF.BindableCharting.Views.ViewXY
{
    /// <summary>
    /// XY graph view.
    /// Allows super-fast data visualization in XY graph.
    /// </summary>
    public partial class ViewXY : View2D
    {
        #region Implementation of abstract UserInteractiveObject methods

        /// <summary>
        /// Lets every Y axis update its own interaction state for the current event, then picks a
        /// cursor. An axis is skipped only when it was the previously moused object and is now
        /// inactive. Returns true when an axis became active or a dragged series found an axis to
        /// drop on. With several active axes, the last one in m_listYAxes ends up in
        /// m_mousedObject.Item.
        /// </summary>
        private bool CheckMouseMoveYAxis(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea)
        {
            if (m_chart == null)
                return false;
            bool bInteractionChanged = false;
            // bSeriesDragging is set when at least one axis would accept the dragged series, and
            // bNotSeriesDragging when some axis would not. If both become true, the Hand cursor
            // branch wins.
            bool bSeriesDragging = false;
            bool bNotSeriesDragging = false;
            IList<AxisY> yaxes = m_listYAxes;
            if (yaxes != null)
            {
                foreach (var axis in yaxes)
                {
                    if (m_prevMousedObject != axis || axis.m_interactionState != InteractionState.Inactive)
                    {
                        // The checks below read the axis's m_interactionState and m_eOverlapState
                        // after this call, so it has to come first.
                        axis.InteractiveDeviceStateChanged(eventArguments, eventType, 
                            PositionOverStatus.Unknown, true, bIsOutsideGraphArea, false /*bDrillResult*/);
                        if (m_mousedObject.Item is SeriesBaseXY)
                        {
                            SeriesBaseXY series = m_mousedObject.Item as SeriesBaseXY;
                            if (series.m_interactionState == InteractionState.Drag)
                            {
                                // An axis accepts a dropped series only if it allows series
                                // drag-drop, is in the RectLine overlap state and is not the
                                // series' current Y axis. Passing over the series' own axis
                                // therefore counts as not a target.
                                if (axis.m_bAllowSeriesDragDrop && axis.m_eOverlapState == AxisXYBase.OverlapState.RectLine &&
                                    axis != series.m_axisY)
                                    bSeriesDragging = true;
                                else
                                    bNotSeriesDragging = true;
                            }
                        }
                        if (axis.m_interactionState != InteractionState.Inactive)
                        {
                            // Later active axes overwrite this assignment, which can replace a
                            // series that was being dragged.
                            m_mousedObject.Item = axis;    
                            bInteractionChanged = true;
                            // While an axis is running a mouse action or is being dragged, the
                            // map's draw data is flagged for refresh.
                            if (axis.m_enumMouseActionState != AxisXYBase.AxisAction.None || 
                                axis.m_interactionState == InteractionState.Drag)
                            {
                                if (m_map != null)
                                    m_map.m_bRefreshDrawData = true;
                            }
                        }
                    }
                }
            }
            // The Hand cursor signals a possible drop. This counts as an interaction change even
            // when no axis became active.
            if (bSeriesDragging)
            {
                SetChartCursor(MouseCursors.Hand);
                bInteractionChanged = true;
            }
            else if (bNotSeriesDragging)
            {
                // The stored pointer position is truncated to whole pixels for IsPositionOver, so
                // 120.7 becomes 120.
                Double2 pos = m_chart.m_d2UserInteractiveDeviceEventCoord;
                int iCoordX = (int)pos.X;
                int iCoordY = (int)pos.Y;
                // The cursor depends on the type of the current moused item, which the loop above
                // may already have replaced with an active axis.
                if (m_mousedObject.Item is ConstantLine)
                {
                    if (m_chart.IsPositionOver(iCoordX, iCoordY))
                        SetChartCursor(MouseCursors.HSplit);
                }
                else if (m_mousedObject.Item is Band)
                {
                    if (m_chart.IsPositionOver(iCoordX, iCoordY))
                    {
                        Band band = m_mousedObject.Item as Band;
                        band.SetProperCursor();
                    }
                }
                else 
                {
                    UserInteractiveObject uo = m_mousedObject.Item as UserInteractiveObject;
                    // The No cursor marks a drag that has no drop target. A dragged series gets it
                    // only when its dragging is disabled, and any other dragged object always gets
                    // it. The branch is skipped when the cursor already is No.
                    if (uo != null && uo.m_interactionState == UserInteractiveObject.InteractionState.Drag 
                        && m_chart.Cursor != MouseCursors.No)
                    {
                        if (uo is SeriesBaseXY)
                        {
                            if ((uo as SeriesBaseXY).m_bDisableDragging)
                            {
                                SetChartCursor(MouseCursors.No);
                            }
                        }
                        else
                        {
                            SetChartCursor(MouseCursors.No);
                        }
                    }
                }
            }
            return bInteractionChanged;
        }
        
        /// <summary>
        /// Same pass as CheckMouseMoveYAxis, run over m_listXAxes, with the series' X axis used to
        /// exclude the axis the series already belongs to.
        /// </summary>
        private bool CheckMouseMoveXAxis(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea)
        {
            if (m_chart == null)
                return false;
            bool bInteractionChanged = false;
            bool bSeriesDragging = false;
            bool bNotSeriesDragging = false;
            IList<AxisX> xaxes = m_listXAxes;
            if (xaxes != null)
            {
                foreach (var axis in xaxes)
                {
                    if (m_prevMousedObject != axis || axis.m_interactionState != InteractionState.Inactive)
                    {
                        axis.InteractiveDeviceStateChanged(eventArguments, eventType,
                            PositionOverStatus.Unknown, true, bIsOutsideGraphArea, false /*bDrillResult*/);
                        if (m_mousedObject.Item is SeriesBaseXY)
                        {
                            SeriesBaseXY series = m_mousedObject.Item as SeriesBaseXY;
                            if (series.m_interactionState == InteractionState.Drag)
                            {
                                // The drop-target rule is the same as for Y axes: drag-drop must
                                // be allowed, the overlap state must be RectLine, and the axis
                                // must not be series.m_axisX.
                                if (axis.m_bAllowSeriesDragDrop && axis.m_eOverlapState == AxisXYBase.OverlapState.RectLine &&
                                    axis != series.m_axisX)
                                    bSeriesDragging = true;
                                else
                                    bNotSeriesDragging = true;
                            }
                        }
                        if (axis.m_interactionState != InteractionState.Inactive)
                        {
                            // As in the Y pass, the last active X axis in list order is kept as
                            // the moused object.
                            m_mousedObject.Item = axis;
                            bInteractionChanged = true;
                            if (axis.m_enumMouseActionState != AxisXYBase.AxisAction.None ||
                                axis.m_interactionState == InteractionState.Drag)
                            {
                                // Flags the map's draw data for refresh while this axis has a
                                // mouse action or drag in progress.
                                if (m_map != null)
                                    m_map.m_bRefreshDrawData = true;
                            }
                        }
                    }
                }
            }
            if (bSeriesDragging)
            {
                SetChartCursor(MouseCursors.Hand);
                bInteractionChanged = true;
            }
            else if (bNotSeriesDragging)
            {
                // Truncates the pointer coordinates to int pixels for IsPositionOver.
                Double2 pos = m_chart.m_d2UserInteractiveDeviceEventCoord;
                int iCoordX = (int)pos.X;
                int iCoordY = (int)pos.Y;
                if (m_mousedObject.Item is ConstantLine)
                {
                    if (m_chart.IsPositionOver(iCoordX, iCoordY))
                        SetChartCursor(MouseCursors.HSplit);
                }
                else if (m_mousedObject.Item is Band)
                {
                    if (m_chart.IsPositionOver(iCoordX, iCoordY))
                    {
                        Band band = m_mousedObject.Item as Band;
                        band.SetProperCursor();
                    }
                }
                else
                {
                    UserInteractiveObject uo = m_mousedObject.Item as UserInteractiveObject;
                    // This fallback has no test on the current cursor, so No is set on every move
                    // while such a drag lasts.
                    if (uo != null && uo.m_interactionState == UserInteractiveObject.InteractionState.Drag)
                    {
                        if (uo is SeriesBaseXY)
                        {
                            if ((uo as SeriesBaseXY).m_bDisableDragging)
                            {
                                SetChartCursor(MouseCursors.No);
                            }
                        }
                        else
                        {
                            SetChartCursor(MouseCursors.No);
                        }
                    }
                }
            }
            return bInteractionChanged;
        }

        #endregion

        #region Implementation of abstract View2D methods

        /// <summary>
        /// Gives the axes the first chance at the wheel. With Pan or Zoom, only the axis under the
        /// pointer reacts and the method returns true at once. With PanAll or ZoomAll, every
        /// enabled axis of one direction reacts when the pointer is over any axis of that
        /// direction, and processing carries on. After that the base handler runs and, if wheel
        /// zooming is on, the whole view zooms around the pointer. The return value says whether
        /// rendering should follow.
        /// </summary>
        public override bool WheelScrolled(UserInteractiveDeviceEventArgs eventArguments, LightningChart chart)
        {
            if (m_chart == null || m_zoomPanOptions == null)
                return false;
            // The pointer is snapped to integer pixels and written back to the chart, so the axis
            // tests and the later view zoom use the same rounded coordinate.
            Double2 coord = m_chart.SetUserInteractiveDevicePosition(eventArguments, false);
            PointInt pt = coord.ToPointInt(RoundingType.Direct);
            m_chart.m_d2UserInteractiveDeviceEventCoord = new Double2(pt.X, pt.Y);
            if (m_zoomPanOptions.m_mouseWheelAction != AxisWheelAction.None)
            {
                // bPan and bZoom select single-axis mode. bPanAny also covers PanAll, and bZoomAny
                // also covers ZoomAll.
                bool bPan = m_zoomPanOptions.m_mouseWheelAction == AxisWheelAction.Pan;
                bool bZoom = m_zoomPanOptions.m_mouseWheelAction == AxisWheelAction.Zoom;
                bool bPanAny = m_zoomPanOptions.m_mouseWheelAction == AxisWheelAction.Pan || m_zoomPanOptions.m_mouseWheelAction == AxisWheelAction.PanAll;
                bool bZoomAny = m_zoomPanOptions.m_mouseWheelAction == AxisWheelAction.Zoom || m_zoomPanOptions.m_mouseWheelAction == AxisWheelAction.ZoomAll;
                int mouseX = pt.X;
                int mouseY = pt.Y;
                // A positive delta means zoom in, and it also fixes the pan direction in
                // MouseWheelPanOnAxis.
                bool bZoomIn = 0 < eventArguments.Delta;
                // bAnyPan is true when the pointer is over the active area of any visible,
                // interactive Y axis. PanAll and ZoomAll both use it, whatever its name says.
                bool bAnyPan = false;
                IList<AxisY> yAxes = m_listYAxes;
                if (yAxes != null)
                {   
                    foreach (var axis in yAxes)
                    {
                        if (axis.m_bVisible && axis.m_bUserInteraction)
                        {
                            if (axis.IsPositionOverActiveArea(mouseX, mouseY))
                            {
                                bAnyPan = true;
                                break;
                            }
                        }
                    }
                    foreach (var axis in yAxes)
                    {
                        if (axis.m_bVisible && axis.m_bUserInteraction)
                        {
                            if (bPanAny && axis.m_bPanningEnabled)
                            {
                                // Pan needs this axis under the pointer. PanAll needs the pointer
                                // over any Y axis, and then every pan-enabled Y axis moves.
                                if ((bPan && axis.IsPositionOverActiveArea(mouseX, mouseY)) || (bPan == false && bAnyPan == true))
                                {
                                    MouseWheelPanOnAxis(bZoomIn, axis);
                                    m_mousedObject.Item = axis;
                                    // A single-axis pan consumes the event, so X axes and the view
                                    // zoom are skipped.
                                    if (bPan)
                                        return true;
                                }
                            }
                            else if (bZoomAny && axis.m_bZoomingEnabled)
                            {
                                if ((bZoom && axis.IsPositionOverActiveArea(mouseX, mouseY)) || (bZoom == false && bAnyPan == true))
                                {
                                    float top, height;
                                    // The value under the pointer and the split of the new range
                                    // above and below it are both measured within this axis's own
                                    // graph segment.
                                    axis.GetGraphSegmentTopAndHeight(out top, out height);
                                    double value = axis.CoordToValue(mouseY, top, height);
                                    MouseWheelZoomOnAxisY(bZoomIn, axis, mouseY, value, top, height);
                                    m_mousedObject.Item = axis;
                                    if (bZoom)
                                        return true;
                                }
                            }
                        }
                    }
                }

                // X axes use their own flag. PanAll or ZoomAll over a Y axis leaves the X axes
                // alone unless the pointer is also over an X axis.
                bool bAnyPanX = false;
                IList<AxisX> xAxes = m_listXAxes;
                if (xAxes != null)
                {
                    foreach (var axis in xAxes)
                    {
                        if (axis.m_bVisible && axis.m_bUserInteraction)
                        {
                            if (axis.IsPositionOverActiveArea(mouseX, mouseY))
                            {
                                bAnyPanX = true;
                                break;
                            }
                        }
                    }
                    foreach (var axis in xAxes)
                    {
                        if (axis.m_bVisible && axis.m_bUserInteraction)
                        {
                            if (bPanAny && axis.m_bPanningEnabled)
                            {
                                // Same rule as for Y axes: Pan needs this X axis under the
                                // pointer, and PanAll needs the pointer over any X axis.
                                if ((bPan && axis.IsPositionOverActiveArea(mouseX, mouseY)) || (bPan == false && bAnyPanX == true))
                                {
                                    MouseWheelPanOnAxis(bZoomIn, axis);
                                    m_mousedObject.Item = axis;
                                    if (bPan)
                                        return true;
                                }
                            }
                            else if (bZoomAny && axis.m_bZoomingEnabled)
                            {
                                if ((bZoom && axis.IsPositionOverActiveArea(mouseX, mouseY)) || (bZoom == false && bAnyPanX == true))
                                {
                                    // Only the pixel is passed; MouseWheelZoomOnAxisX converts it
                                    // to a value itself.
                                    MouseWheelZoomOnAxisX(bZoomIn, axis, mouseX);
                                    m_mousedObject.Item = axis;
                                    if (bZoom)
                                        return true;
                                }
                            }
                        }
                    }
                }
            }
            // Reached when the action is None, when no single-axis action took the event, and
            // after PanAll or ZoomAll have run.
            base.WheelScrolled(eventArguments, chart);
            ModKeys modKeysNew = m_chart.GetModifierKeys();
            UpdateZoomKeyCursor(modKeysNew);

            bool bSquareAspectRatioMode = m_zoomPanOptions.m_aspectRatio.m_aspectRatio != ViewAspectRatio.Off;
            // Shift limits zooming to horizontal and Ctrl to vertical, each only when enabled in
            // the options. Pressing both or neither keeps the directions set in
            // m_mouseWheelZooming.
            bool bZoomingHorizontal = m_zoomPanOptions.m_bShiftEnabled && (m_chart.GetModifierKeys() & ModKeys.Shift) != 0;
            bool bZoomingVertical = m_zoomPanOptions.m_bCtrlEnabled && (m_chart.GetModifierKeys() & ModKeys.Control) != 0;
            // The view zoom is skipped while a scroll bar is being dragged and when the delta is
            // zero.
            if (m_zoomPanOptions.m_mouseWheelZooming != WheelZooming.Off && m_chart.m_scrollBarUnderDragging == null && eventArguments.Delta != 0)
            {
                bool bZoomHorizontal = !bSquareAspectRatioMode &&
                    (m_zoomPanOptions.m_mouseWheelZooming == WheelZooming.Horizontal ||
                    m_zoomPanOptions.m_mouseWheelZooming == WheelZooming.HorizontalAndVertical);
                if (bZoomingVertical && !bZoomingHorizontal)
                    bZoomHorizontal = false;

                bool bZoomVertical = !bSquareAspectRatioMode &&
                    (m_zoomPanOptions.m_mouseWheelZooming == WheelZooming.Vertical ||
                    m_zoomPanOptions.m_mouseWheelZooming == WheelZooming.HorizontalAndVertical);
                if (!bZoomingVertical && bZoomingHorizontal)
                    bZoomVertical = false;

                PointInt mousePos = m_chart.m_d2UserInteractiveDeviceEventCoord.ToPointInt(RoundingType.Direct);
                // With an aspect ratio set, both directions were computed as false above and are
                // now forced on, regardless of modifier keys.
                if (bSquareAspectRatioMode)
                {
                    bZoomHorizontal = bZoomVertical = true;
                }
                // If no axis has zooming enabled, nothing is zoomed and the method returns false.
                if (ZoomingEnabledOnAnyAxis())
                {
                    if (eventArguments.Delta > 0)
                    {
                        // The factor grows linearly with the delta. m_dZoomFactor 2 and Delta 120
                        // give 1 + 2*120/1000 = 1.24. Large deltas are capped at 8.
                        double dZoomFactor = 1.0 + m_zoomPanOptions.m_dZoomFactor * eventArguments.Delta / 1000;
                        if (dZoomFactor > 8)
                            dZoomFactor = 8;
                        DoZoomByFactor(mousePos, dZoomFactor, bZoomHorizontal, bZoomVertical, false, true);
                        // The state goes back to Idle right after the zoom, so IsViewActive
                        // reports the view as inactive again.
                        ZoomPanState = ZoomPanState2D.Idle;
                        // The result is m_bAllowRenderingAfterZoomEvent rather than a fixed true.
                        return m_bAllowRenderingAfterZoomEvent;
                    }
                    else if (eventArguments.Delta < 0)
                    {
                        // This mirrors the zoom-in case: Delta -120 with m_dZoomFactor 2 gives
                        // 0.76. Delta -1000 would give -1, which is clamped to 0.125, so the
                        // factor always stays positive.
                        double dZoomFactor = 1.0 - m_zoomPanOptions.m_dZoomFactor * -eventArguments.Delta / 1000;
                        if (dZoomFactor < 0.125)
                            dZoomFactor = 0.125;
                        DoZoomByFactor(mousePos, dZoomFactor, bZoomHorizontal, bZoomVertical, false, true);
                        ZoomPanState = ZoomPanState2D.Idle;
                        return m_bAllowRenderingAfterZoomEvent;
                    }
                }
            }
            // Reached when wheel zooming is off, a scroll bar is being dragged, the delta is zero,
            // or no axis allows zooming.
            return false;
        }

        /// <summary>
        /// Returns true at the first X or Y axis that has zooming enabled. Null lists are skipped,
        /// and with no axes the result is false.
        /// </summary>
        private bool ZoomingEnabledOnAnyAxis()
        {
            if (m_listXAxes != null)
            {
                foreach (var axis in m_listXAxes)
                {
                    if (axis.m_bZoomingEnabled)
                        return true;
                }
            }
            if (m_listYAxes != null)
            {
                foreach (var axis in m_listYAxes)
                {
                    if (axis.m_bZoomingEnabled)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Shifts an axis range by one wheel step. Zoom-in direction uses factor -1, which moves
        /// toward lower values, and a reversed axis flips the sign. Both linear paths keep the
        /// span. CheckAndRestoreAxisRangeOnPan receives the range from before the shift.
        /// </summary>
        private void MouseWheelPanOnAxis(bool zoomIn, AxisBase axis)
        {
            int factor = zoomIn ? -1 : 1;
            if (axis is AxisXYBase && (axis as AxisXYBase).m_bReversed)
                factor = -factor;
            if (axis.m_scaleType == ScaleType.Linear)
            {
                double segmentRange = axis.m_dMaximum - axis.m_dMinimum;
                double oldMin = axis.m_dMinimum;
                double oldMax = axis.m_dMaximum;
                AxisX axisX = axis as AxisX;
                if (axisX != null && axisX.HasEnabledScaleBreaks())
                {
                    // w is 1% of the plot width in pixels, and integer division truncates toward
                    // zero. A 1000 px client with 50 px margins gives 898 px, so w is -8 or 8. The
                    // plot's pixel window, moved by w, is converted back to values through the
                    // scale breaks.
                    int w = factor * (m_chart.m_iClientSizeW - m_iMarginLeft - m_iMarginRight - 2) / 100;
                    double xMin = axisX.CoordToValueWithScaleBreaks(m_iMarginLeft + w);
                    double xMax = axisX.CoordToValueWithScaleBreaks(m_chart.m_iClientSizeW - m_iMarginRight + w);
                    axis.SetRange(xMin, xMax);
                }
                else
                {
                    // Without scale breaks, the range moves by 1% of its span. For example, 0..100
                    // with factor -1 becomes -1..99.
                    double min = axis.m_dMinimum + factor * segmentRange / 100;
                    double max = min + segmentRange;
                    axis.SetRange(min, max);
                }
                axis.CheckAndRestoreAxisRangeOnPan(oldMin, oldMax);
            }
            else
            {
                // On a log axis both ends are multiplied by m_dLogBase raised to ±2. With base 10
                // and factor -1 the offset is 0.01, so 10..1000 becomes 0.1..10 and the span in
                // decades stays the same.
                double offset = Math.Pow(axis.m_dLogBase, (double)factor * 2);
                double oldMin = axis.m_dMinimum;
                double oldMax = axis.m_dMaximum;
                double min = axis.m_dMinimum * offset;
                double max = axis.m_dMaximum * offset;
                // If the shifted minimum falls below m_dZeroLogClamp, only m_dMinimum is set to
                // the clamp and the method returns. The maximum is left unchanged, and SetRange
                // and the restore check are skipped.
                if (min < axis.m_dZeroLogClamp)
                {
                    axis.m_dMinimum = axis.m_dZeroLogClamp;
                    return;
                }
                // If either end overflows to infinity, the range is left unchanged.
                if (double.IsInfinity(min) || double.IsInfinity(max))
                    return;
                axis.SetRange(min, max);
                axis.CheckAndRestoreAxisRangeOnPan(oldMin, oldMax);
            }
        }

        /// <summary>
        /// Zooms an X axis around pixel centerCoord so the value under the pointer stays at that
        /// pixel. Zooming in divides the span by m_dZoomFactor, and zooming out multiplies it. A
        /// NaN value at the pointer leaves the axis unchanged in both scale types.
        /// </summary>
        private void MouseWheelZoomOnAxisX(bool zoomIn, AxisX axisX, int centerCoord)
        {
            double dZoomFactor = m_zoomPanOptions.m_dZoomFactor;
            double value = 0;
            axisX.CoordToValue(centerCoord, out value, true, false);
            if (axisX.m_scaleType == ScaleType.Linear)
            {
                if (!double.IsNaN(value))
                {
                    // width is the plot width. left and right are the pointer's pixel distances
                    // from the plot's left and right edges, and they set how the new span is split
                    // around the value.
                    int width = m_chart.m_iClientSizeW - m_iMarginRight - m_iMarginLeft;
                    int left = centerCoord - m_iMarginLeft;
                    int right = m_chart.m_iClientSizeW - m_iMarginRight - centerCoord;

                    // With overlapping scale breaks, the new end pixels are computed first and
                    // then converted to values. For width 800, left 200, right 600 and factor 2
                    // when zooming in, dFactor is 400, giving center-100 and center+300. The
                    // values are sorted before SetRange.
                    if (axisX.HasOverlappingEnabledScaleBreaks(0))
                    {
                        double dFactor = zoomIn ? (1 / dZoomFactor) * width : dZoomFactor * width;
                        int iCoordMin = (int)(centerCoord - dFactor * left / width);
                        int iCoordMax = (int)(centerCoord + dFactor * right / width);
                        double xMin, xMax;
                        axisX.CoordToValue(iCoordMin, out xMin, true, false);
                        axisX.CoordToValue(iCoordMax, out xMax, true, false);

                        if (!double.IsNaN(xMin) && !double.IsNaN(xMax))
                        {
                            if (xMin < xMax)
                                axisX.SetRange(xMin, xMax);
                            else
                                axisX.SetRange(xMax, xMin);
                        }
                    }
                    else
                    {
                        double segmentRange = axisX.m_dMaximum - axisX.m_dMinimum;
                        // Without overlapping breaks: for 0..100, width 800, left 200, right 600,
                        // value 25 and factor 2 when zooming in, length is 50. The new range is
                        // 25-12.5 to 25+37.5, that is 12.5..62.5, and 25 stays at the same pixel.
                        double length = zoomIn ? (1 / dZoomFactor) * segmentRange : dZoomFactor * segmentRange;
                        if (!axisX.m_bReversed)
                        {
                            axisX.SetRange(value - length * left / width, value + length * right / width);
                        }
                        else
                        {
                            // On a reversed axis lower values lie to the right, so the left and
                            // right distances swap roles.
                            axisX.SetRange(value - length * right / width, value + length * left / width);
                        }
                    }
                }
            }
            else
            {
                if (!double.IsNaN(value))
                {
                    // A log axis is zoomed in pixel space: the distances to the edges are scaled
                    // and converted back to values. The variable max holds the value at the left
                    // pixel and min the value at the right pixel. On a non-reversed axis the left
                    // value is passed to SetRange first.
                    int left = centerCoord - m_iMarginLeft;
                    int right = m_chart.m_iClientSizeW - m_iMarginRight - centerCoord;
                    double factor = zoomIn ? (1 / dZoomFactor) : dZoomFactor;
                    double l = factor * left;
                    double r = factor * right;
                    double max;
                    axisX.CoordToValue(centerCoord - (int)l, out max, false, false); 
                    double min;
                    axisX.CoordToValue(centerCoord + (int)r, out min, false, false); 
                    if (!axisX.m_bReversed)
                    {
                        axisX.SetRange(max, min);
                    }
                    else
                    {
                        axisX.SetRange(min, max);
                    }
                }
            }
        }

        /// <summary>
        /// Y counterpart of the X zoom, working inside one graph segment. Screen y grows downward,
        /// so on a non-reversed axis dTop sets how far the new maximum lies above centerValue and
        /// dBottom how far the new minimum lies below it.
        /// </summary>
        private void MouseWheelZoomOnAxisY(bool zoomIn, AxisY axis, float centerCoord, double centerValue, float segmentTop, float segmentHeight)
        {
            double dZoomFactor = m_zoomPanOptions.m_dZoomFactor;
            double dTop = centerCoord - segmentTop;
            double dBottom = (segmentTop + segmentHeight) - centerCoord;
            if (axis.m_scaleType == ScaleType.Linear)
            {
                double segmentRange = axis.m_dMaximum - axis.m_dMinimum;
                double length = zoomIn ? (1 / dZoomFactor) * segmentRange : dZoomFactor * segmentRange;
                if (!axis.m_bReversed)
                {
                    // Example: top 0, height 400, centerCoord 100, range 0..100 so centerValue 75,
                    // factor 2 when zooming in. length is 50, dTop 100 and dBottom 300, giving
                    // 37.5..87.5, and y=100 still maps to 75.
                    axis.SetRange(
                        centerValue - length * dBottom / segmentHeight,
                        centerValue + length * dTop / segmentHeight);
                }
                else
                {
                    // On a reversed axis values grow downward, so dTop and dBottom swap roles.
                    axis.SetRange(
                        centerValue - length * dTop / segmentHeight,
                        centerValue + length * dBottom / segmentHeight);
                }
            }
            else
            {
                double factor = zoomIn ? (1 / dZoomFactor) : dZoomFactor;
                double t = factor * dTop;
                double b = factor * dBottom;
                // The pixel above the center gives the value named max and the pixel below it
                // gives min. They are passed in swapped order when the axis is reversed.
                double max = axis.CoordToValue((float)(centerCoord - t), segmentTop, segmentHeight);
                double min = axis.CoordToValue((float)(centerCoord + b), segmentTop, segmentHeight);
                if (!axis.m_bReversed)
                {
                    axis.SetRange(min, max);
                }
                else
                {
                    axis.SetRange(max, min);
                }
            }
        }

        #endregion

        /// <summary>
        /// Pan the view.
        /// </summary>
        [Description("Pan the view.")]
        public void Pan(int deltaX, int deltaY)
        {
            // Zero movement in both directions returns before any state change or event.
            if (deltaX == 0 && deltaY == 0)
                return;
            var xAxes = new List<AxisX>(1);
            var yAxes = new List<AxisY>(1);
            // PreparePan fills these lists. DoPan and the post-pan range update then use the same
            // lists.
            PreparePan(xAxes, yAxes, false /*bFromInside*/, 0, 0);
            this.ZoomPanState = ZoomPanState2D.BeforePan;
            // The start ranges are recorded while the state is BeforePan, before DoPan moves any
            // axis.
            UpdatePanStartAxisMinMax();
            this.ZoomPanState = ZoomPanState2D.Panning;
            DoPan(deltaX, deltaY, xAxes, yAxes, false /*bCalledFromHotKeys*/);
            // The before-panning event fires after DoPan has run. m_bCancelPanning is read
            // afterwards and decides whether the final ranges are committed and the panned event
            // is raised.
            FireBeforePanningEvent();
            if (!m_bCancelPanning)
            {
                // The callee receives new lists holding the same axes.
                SetAxisMinMaxAfterSuccessfullPan(new List<AxisX>(xAxes), new List<AxisY>(yAxes));
                this.ZoomPanState = ZoomPanState2D.Panned;
                FirePannedEvent();
            }
            // The state returns to Idle whether or not the pan was cancelled.
            this.ZoomPanState = ZoomPanState2D.Idle;
        }

        #region Internal methods

        internal override bool IsViewActive()
        {
            // The view counts as active in every zoom or pan state except Idle.
            return ZoomPanState != ZoomPanState2D.Idle;
        }

        /// <summary>
        /// Hit-tests the map under the pointer. It returns true when a line or region is hit, or
        /// when the hovered map item differs from the previous one, which includes leaving an item.
        /// A hit also stores the layer and its fill and line visibility on the map.
        /// </summary>
        private bool GetItemUnderMouse(UserInteractiveDeviceEventArgs eventArguments)
        {   
            if (m_chart == null || m_map == null)
                return false;
            MapItem prevMouseOverMapItem = m_map.m_mouseOverMapItem;
            // The hovered item is cleared before the early exits. So with map interaction off or
            // the pointer outside the plot, the item stays null and the method returns false even
            // though the item changed.
            m_map.m_mouseOverMapItem = null;
            Double2 pos = m_chart.m_d2UserInteractiveDeviceEventCoord;
            int mouseX = (int)pos.X;
            int mouseY = (int)pos.Y;
            if (!m_map.m_bMouseInteraction)
                return false;
            // The plot bounds are inclusive: with a left margin of 50, x = 50 is inside and 49 is
            // outside.
            if (mouseX < m_iMarginLeft || m_chart.m_iClientSizeW - m_iMarginRight < mouseX || mouseY < m_iMarginTop || m_chart.m_iClientSizeH - m_iMarginBottom < mouseY)
                return false;
            // With no map (Off) nothing is hit-tested here. Lines and areas share the layer
            // index i, so m_aaLines is indexed alongside m_aaDrawMapAreas.
            if (m_map.m_mapType != Map.MapType.Off && this.m_aaDrawMapAreas != null)
            {
                float floatX = mouseX;
                float floatY = mouseY;
                // Layers are scanned from index 0 upward, and within each layer lines are tested
                // before areas. The first hit returns, so a lower layer index takes priority.
                for (int i = 0; i < this.m_aaDrawMapAreas.Length; i++)
                {
                    if (this.m_aaDrawMapAreas[i] != null || this.m_aaLines[i] != null)
                    {
                        if (this.m_aaLines[i] != null)
                        {
                            for (int m = this.m_aaLines[i].Length, j = 0; j < m; j++)
                            {
                                if (this.m_aaLines[i][j] != null)
                                {
                                    Line line = this.m_aaLines[i][j];
                                    if (line.m_ddDrawData != null)
                                    {
                                        for (int n = line.m_ddDrawData.Length, k = 0; k < n; k++)
                                        {
                                            // A line hit counts only if layer i exists in
                                            // m_map.m_aLayers.
                                            if (this.m_chart.m_rd.IsMouseOverDrawData(line.m_ddDrawData[k], floatX, floatY) && this.m_map.m_aLayers[i] != null)
                                            {
                                                this.m_map.m_mouseOverMapItem = this.m_aaLines[i][j];
                                                this.m_map.m_iMouseOverMapItemLayer = i;
                                                this.m_map.SetCurrentValue(Map.UserInteractiveDeviceOverMapItemLayerProperty, i);
                                                this.m_map.m_mouseOverLayer = this.m_map.m_aLayers[i];
                                                bool bShowArea = false;
                                                bool bShowLine = false;
                                                // Lake, Land and Other take their fill and line
                                                // flags from their option objects. River and Road
                                                // show only a line, and only when its draw style is
                                                // not Off.
                                                switch (this.m_map.m_mouseOverLayer.m_layerType)
                                                {
                                                case MapLayer.LayerType.Lake:
                                                    bShowArea = this.m_map.m_lakeOptions.m_bFillVisible;
                                                    bShowLine = this.m_map.m_lakeOptions.m_bShowLine;
                                                    break;
                                                case MapLayer.LayerType.Land:
                                                    bShowArea = this.m_map.m_landOptions.m_bFillVisible;
                                                    bShowLine = this.m_map.m_landOptions.m_bShowLine;
                                                    break;
                                                case MapLayer.LayerType.River:
                                                    bShowLine = (this.m_map.m_mouseOverLayer as LineLayer).m_lineDrawStyle != Map.DrawStyle.Off;
                                                    break;
                                                case MapLayer.LayerType.Road:
                                                    bShowLine = (this.m_map.m_mouseOverLayer as LineLayer).m_lineDrawStyle != Map.DrawStyle.Off;
                                                    break;
                                                case MapLayer.LayerType.Other:
                                                    bShowArea = this.m_map.m_otherOptions.m_bFillVisible;
                                                    bShowLine = this.m_map.m_otherOptions.m_bShowLine;
                                                    break;
                                                }
                                                // The Individual draw style forces the line to show,
                                                // whatever the layer's options say.
                                                if (this.m_map.m_mouseOverLayer is RegionLayer)
                                                {
                                                    if ((this.m_map.m_mouseOverLayer as RegionLayer).m_lineDrawStyle == Map.DrawStyle.Individual)
                                                    {
                                                        bShowLine = true;
                                                    }
                                                }
                                                else if (this.m_map.m_mouseOverLayer is LineLayer && (this.m_map.m_mouseOverLayer as LineLayer).m_lineDrawStyle == Map.DrawStyle.Individual)
                                                {
                                                    bShowLine = true;
                                                }
                                                this.m_map.m_bLayerFillVisible = bShowArea;
                                                this.m_map.m_bLayerLineVisible = bShowLine;
                                                // The hit line becomes the moused object so the view
                                                // treats it like any other interactive item.
                                                this.m_mousedObject.Item = line;
                                                return true;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        if (this.m_aaDrawMapAreas[i] != null)
                        {
                            for (int m = this.m_aaDrawMapAreas[i].Length, j = 0; j < m; j++)
                            {
                                if (this.m_aaDrawMapAreas[i][j] is Region)
                                {
                                    Region region = this.m_aaDrawMapAreas[i][j] as Region;
                                    // The region test runs in three steps: the overall draw
                                    // bounds, then each visual bounding rectangle, then the exact
                                    // combined area draw data. The cheaper tests come first.
                                    if (region.DrawMinX <= floatX && floatX <= region.DrawMaxX && region.DrawMinY <= floatY && floatY <= region.DrawMaxY
                                        && region.m_rectVisualBoundingBox != null)
                                    {
                                        for (int f = 0; f < region.m_rectVisualBoundingBox.Length; f++)
                                        {
                                            RectangleRD rect = region.m_rectVisualBoundingBox[f];
                                            if (rect.Left <= floatX && floatX <= rect.Right && rect.Top <= floatY && floatY <= rect.Bottom)
                                            {
                                               if (m_chart.m_rd.IsMouseOverDrawData(region.m_ddDrawDataAreaCombined, floatX, floatY) && m_map.m_aLayers[i] != null)
                                                {
                                                    m_map.m_mouseOverMapItem = this.m_aaDrawMapAreas[i][j];
                                                    m_map.m_iMouseOverMapItemLayer = i;
                                                    m_map.SetCurrentValue(Map.UserInteractiveDeviceOverMapItemLayerProperty, i);
                                                    m_map.m_mouseOverLayer = m_map.m_aLayers[i];
                                                    bool bShowArea = false;
                                                    bool bShowLine = false;
                                                    // This switch has no River or Road case, so for
                                                    // those layers both flags stay false unless the
                                                    // Individual style turns the line on.
                                                    switch (m_map.m_mouseOverLayer.m_layerType)
                                                    {
                                                        case MapLayer.LayerType.Lake:
                                                            bShowArea = m_map.m_lakeOptions.m_bFillVisible;
                                                            bShowLine = m_map.m_lakeOptions.m_bShowLine;
                                                            break;
                                                        case MapLayer.LayerType.Land:
                                                            bShowArea = m_map.m_landOptions.m_bFillVisible;
                                                            bShowLine = m_map.m_landOptions.m_bShowLine;
                                                            break;
                                                        case MapLayer.LayerType.Other:
                                                            bShowArea = m_map.m_otherOptions.m_bFillVisible;
                                                            bShowLine = m_map.m_otherOptions.m_bShowLine;
                                                            break;
                                                        default:
                                                            break;
                                                    }
                                                    if (m_map.m_mouseOverLayer is RegionLayer)
                                                    {
                                                        if ((m_map.m_mouseOverLayer as RegionLayer).m_lineDrawStyle == Map.DrawStyle.Individual)
                                                        {
                                                            bShowLine = true;
                                                        }
                                                    }
                                                    else if (m_map.m_mouseOverLayer is LineLayer && (m_map.m_mouseOverLayer as LineLayer).m_lineDrawStyle == Map.DrawStyle.Individual)
                                                    {
                                                        bShowLine = true;
                                                    }
                                                    m_map.m_bLayerFillVisible = bShowArea;
                                                    m_map.m_bLayerLineVisible = bShowLine;
                                                    // The hit region becomes the moused object, and the
                                                    // search ends at the first match.
                                                    this.m_mousedObject.Item = region;
                                                    return true;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // With no hit, the hovered item is null here. Leaving a region therefore returns true
            // once with a null moused object, and later moves over empty map return false.
            if (prevMouseOverMapItem != m_map.m_mouseOverMapItem)
            {
                m_mousedObject.Item = m_map.m_mouseOverMapItem;
                return true;
            }
            return false;
        }

        #endregion
    }
}

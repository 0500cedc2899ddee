/*
 * Handles mouse-wheel, pan and hover input for the XY view. WheelScrolled reads the pointer
 * position once and stores it on the chart as m_d2UserInteractiveDeviceEventCoord. It then applies
 * the axis wheel action: pan or zoom on Y axes first, then X axes, through PanAxisByWheel,
 * ZoomYAxisByWheel and ZoomXAxisByWheel. Otherwise it falls through to the base handler and to
 * modifier-aware zooming of the whole view. HandleMapMouseMove and HandleXAxesMouseInteraction
 * later read the stored position to hit-test map items and X axes. Pan and PanByTouch move the
 * axes collected by StoreAxesIntervals or passed in, and step ZoomPanState through BeforePan,
 * Panning and Panned before ending at Idle, the value IsViewActive checks.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Maps;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;
namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
{
    public partial class ViewXY : View2D
    {
        /// <summary>
        /// Occurs when the mouse wheel is rotated.
        /// Event handling done if event given by chart rendering view contol.
        /// </summary>
        /// <returns>
        /// If there is need to re-render all, returns true, otherwise false.
        /// </returns>
        public override bool WheelScrolled(UserInteractiveDeviceEventArgs eventArguments, LightningChart chart)
        {
            // Without a chart or zoom/pan options no wheel handling can happen, so no re-render is
            // requested.
            if (m_chart == null || m_zoomPanOptions == null)
            {
                return false;
            }
            // The event is converted to a chart point and rounded to integer pixels. Storing it on
            // the chart lets the zoom centre below and the later map and axis handlers reuse the
            // exact same position.
            PointInt position = ElvaRo.Common.InternalExtensions.InternalExtensions.ToPointInt(m_chart.PrepareForChartInteraction(eventArguments, false), ElvaRo.Common.InternalEnums.RoundingType.Direct);
            m_chart.m_d2UserInteractiveDeviceEventCoord = new Double2(position.X, position.Y);
            // Wheel action over axes.
            if (m_zoomPanOptions.m_mouseWheelAction != AxisWheelAction.None)
            {
                // Pan and Zoom act only on the axis under the pointer and return as soon as it is
                // handled. PanAll and ZoomAll act on every eligible axis of the hovered
                // orientation and keep looping. pan and zoom are true for both variants of each
                // mode, while panOnly and zoomOnly pick out the single-axis ones.
                bool panOnly = m_zoomPanOptions.m_mouseWheelAction == AxisWheelAction.Pan;
                bool zoomOnly = m_zoomPanOptions.m_mouseWheelAction == AxisWheelAction.Zoom;
                bool pan = m_zoomPanOptions.m_mouseWheelAction == AxisWheelAction.Pan | m_zoomPanOptions.m_mouseWheelAction == AxisWheelAction.PanAll;
                bool zoom = m_zoomPanOptions.m_mouseWheelAction == AxisWheelAction.Zoom | m_zoomPanOptions.m_mouseWheelAction == AxisWheelAction.ZoomAll;
                int x = position.X;
                int y = position.Y;
                // Wheel direction.
                bool deltaPositive = 0d < eventArguments.Delta;
                // Axes vertical.
                bool overYAxis = false;
                // First pass: only records whether the pointer is over any visible,
                // user-interactive Y axis. The All modes need this answer before the second pass
                // decides which axes to move.
                IList<AxisY> yAxes = m_listYAxes;
                foreach (AxisY axisY in yAxes ?? Array.Empty<AxisY>())
                {
                    if (axisY.m_bVisible && axisY.m_bUserInteraction && axisY.IsPositionOver(x, y))
                    {
                        overYAxis = true;
                        break;
                    }
                }
                // Second pass: applies the action to qualifying Y axes. Axes that are hidden or
                // have user interaction off are never touched.
                yAxes = m_listYAxes;
                foreach (AxisY axisY in yAxes ?? Array.Empty<AxisY>())
                {
                    if (axisY.m_bVisible && axisY.m_bUserInteraction)
                    {
                        if (pan && axisY.m_bPanningEnabled)
                        {
                            // The axis proceeds in two cases: in Pan mode when this axis is itself
                            // under the pointer, or in PanAll mode when the pointer is over any Y
                            // axis. Every other case skips the axis. An axis with panning enabled
                            // never reaches the zoom branch below.
                            if ((!panOnly || !axisY.IsPositionOver(x, y)) && !(!panOnly && overYAxis))
                            {
                                continue;
                            }
                            PanAxisByWheel(deltaPositive, axisY);
                            // Each handled axis overwrites the moused object, so after a PanAll
                            // step the last panned axis is the one reported.
                            m_mousedObject.Item = axisY;
                            // PanAll continues so every pannable Y axis moves one step. Pan
                            // returns true right after the single hovered axis.
                            if (!panOnly)
                            {
                                continue;
                            }
                            return true;
                        }
                        if (zoom && axisY.m_bZoomingEnabled)
                        {
                            // Same selection rule as panning: Zoom needs this axis under the
                            // pointer, while ZoomAll needs the pointer over any Y axis.
                            if (zoomOnly && axisY.IsPositionOver(x, y) || !zoomOnly && overYAxis)
                            {
                                // The segment's top and height convert the pointer's y into an
                                // axis value. They are passed on so ZoomYAxisByWheel can keep that
                                // value under the pointer.
                                axisY.GetGraphSegmentTopAndHeight(out float segmentTop, out float segmentHeight);
                                double value = axisY.CoordToValueInternal(y, segmentTop, segmentHeight);
                                ZoomYAxisByWheel(deltaPositive, axisY, y, value, segmentTop, segmentHeight);
                                m_mousedObject.Item = axisY;
                                if (zoomOnly)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
                // X axes follow the same two-pass rules, and they are only reached when no Y-axis
                // action returned.
                bool overXAxis = false;
                // Axes horizontal.
                IList<AxisX> xAxes = m_listXAxes;
                foreach (AxisX axisX in xAxes ?? Array.Empty<AxisX>())
                {
                    if (axisX.m_bVisible && axisX.m_bUserInteraction && axisX.IsPositionOver(x, y))
                    {
                        overXAxis = true;
                        break;
                    }
                }
                xAxes = m_listXAxes;
                foreach (AxisX axisX in xAxes ?? Array.Empty<AxisX>())
                {
                    if (axisX.m_bVisible && axisX.m_bUserInteraction)
                    {
                        if (pan && axisX.m_bPanningEnabled)
                        {
                            // Continues unless the mode is Pan with this axis under the pointer,
                            // or PanAll with the pointer over any X axis.
                            if ((!panOnly || !axisX.IsPositionOver(x, y)) && !(!panOnly && overXAxis))
                            {
                                continue;
                            }
                            PanAxisByWheel(deltaPositive, axisX);
                            m_mousedObject.Item = axisX;
                            if (!panOnly)
                            {
                                continue;
                            }
                            return true;
                        }
                        if (zoom && axisX.m_bZoomingEnabled)
                        {
                            // Zoom needs this X axis under the pointer; ZoomAll zooms every
                            // zoomable X axis while the pointer is over any of them.
                            if (zoomOnly && axisX.IsPositionOver(x, y) || !zoomOnly && overXAxis)
                            {
                                // Only the x pixel is passed; ZoomXAxisByWheel measures distances
                                // against the chart margins, not an axis segment.
                                ZoomXAxisByWheel(deltaPositive, axisX, x);
                                m_mousedObject.Item = axisX;
                                if (zoomOnly)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            // Rest handled by base class:
            base.WheelScrolled(eventArguments, chart);
            // Zoom shift/ctrl.
            ElvaRo.Common.InternalEnums.ModKeys modifierKeys = m_chart.getKeyboardModifiers();
            // Reached whenever no single-axis action returned, which includes every PanAll and
            // ZoomAll wheel step. The base handler's result is not used, and the zoom cursor is
            // refreshed from the current modifier keys.
            UpdateZoomCursor(modifierKeys);
            // A locked aspect ratio first disables both zoom directions below, but they are later
            // forced back on together.
            bool aspectRatioLocked = m_zoomPanOptions.m_aspectRatio.m_aspectRatio != ViewAspectRatio.Off;
            // Modifier keys pressed with mouse wheel.
            bool shiftPressed = m_zoomPanOptions.m_bShiftEnabled && (m_chart.getKeyboardModifiers() & ElvaRo.Common.InternalEnums.ModKeys.Shift) != 0;
            bool ctrlPressed = m_zoomPanOptions.m_bCtrlEnabled && (m_chart.getKeyboardModifiers() & ElvaRo.Common.InternalEnums.ModKeys.Control) != 0;
            // Any wheel zooming enabled.
            if (m_zoomPanOptions.m_mouseWheelZooming != WheelZooming.Off && m_chart.m_scrollBarUnderDragging == null && eventArguments.Delta != 0)
            {
                // Horizontal zoom is on for Horizontal and HorizontalAndVertical modes. Ctrl alone
                // then turns it off; Ctrl together with Shift leaves it as configured.
                bool zoomHorizontal = !aspectRatioLocked && (m_zoomPanOptions.m_mouseWheelZooming == WheelZooming.Horizontal || m_zoomPanOptions.m_mouseWheelZooming == WheelZooming.HorizontalAndVertical);
                // Ctrl-wheel zooms vertically only.
                if (ctrlPressed && !shiftPressed)
                {
                    zoomHorizontal = false;
                }
                // Vertical zoom mirrors the horizontal rule, and Shift alone turns it off.
                bool zoomVertical = !aspectRatioLocked && (m_zoomPanOptions.m_mouseWheelZooming == WheelZooming.Vertical || m_zoomPanOptions.m_mouseWheelZooming == WheelZooming.HorizontalAndVertical);
                // Shift-wheel zooms horizontally only.
                if (!ctrlPressed && shiftPressed)
                {
                    zoomVertical = false;
                }
                // The zoom centre is the same rounded pixel stored at the start of the method.
                PointInt zoomCenter = ElvaRo.Common.InternalExtensions.InternalExtensions.ToPointInt(m_chart.m_d2UserInteractiveDeviceEventCoord, ElvaRo.Common.InternalEnums.RoundingType.Direct);
                // With the aspect ratio locked, both directions zoom together regardless of
                // modifier keys or the configured direction. This keeps the ratio intact.
                if (aspectRatioLocked)
                {
                    zoomHorizontal = zoomVertical = true;
                }
                // Any axis has zooming enabled.
                if (IsAnyAxisZoomingEnabled())
                {
                    // Nothing happens unless some axis allows zooming. The zoom amount scales with
                    // the wheel delta.
                    if (eventArguments.Delta > 0)
                    {
                        // Example: with m_dZoomFactor 2 and Delta 120, zoomIn = 1 + 2*120/1000 =
                        // 1.24. Very large deltas are capped at 8.
                        double zoomIn = 1d + m_zoomPanOptions.m_dZoomFactor * eventArguments.Delta / 1000d;
                        if (zoomIn > 8d)
                        {
                            zoomIn = 8d;
                        }
                        anapb(zoomCenter, zoomIn, zoomHorizontal, zoomVertical, false, true);
                        // Setting ZoomPanState to amwmd makes angmd report the view as unlocked.
                        ZoomPanState = ZoomPanState2D.Idle;
                        // The view returns to Idle after the step, and the caller re-renders only
                        // if m_bAllowRenderingAfterZoomEvent allows it.
                        return m_bAllowRenderingAfterZoomEvent;
                    }
                    if (eventArguments.Delta < 0)
                    {
                        // Example: with m_dZoomFactor 2 and Delta -120, zoomOut = 1 - 0.24 = 0.76.
                        // With factor 10 the result would be -0.2, which the floor below lifts to
                        // 0.125.
                        double zoomOut = 1d - m_zoomPanOptions.m_dZoomFactor * (double)-eventArguments.Delta / 1000d;
                        if (zoomOut < 0.125d)
                        {
                            zoomOut = 0.125d;
                        }
                        anapb(zoomCenter, zoomOut, zoomHorizontal, zoomVertical, false, true);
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
        /// Checks if any of the AxisX or AxisY objects is set to be zoomed with mouse wheel. 
        /// </summary>
        /// <returns>
        /// True if any of the axes has zooming enabled. Otherwise returns false.
        /// </returns>
        private bool IsAnyAxisZoomingEnabled()
        {
            // Visibility and user-interaction flags are ignored here; one X or Y axis with zooming
            // enabled is enough. Null or empty axis lists give false.
            IList<AxisX> xAxes = m_listXAxes;
            foreach (AxisX axisX in xAxes ?? Array.Empty<AxisX>())
            {
                if (axisX.m_bZoomingEnabled == true)
                {
                    return true;
                }
            }
            IList<AxisY> yAxes = m_listYAxes;
            foreach (AxisY axisY in yAxes ?? Array.Empty<AxisY>())
            {
                if (axisY.m_bZoomingEnabled == true)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Pans given axis according to mouse wheel rotation.
        /// </summary>
        /// <param name="deltaPositive">True if wheel delta is positive.</param>
        /// <param name="axis">Axis to pan.</param>
        private void PanAxisByWheel(bool deltaPositive, AxisBase axis)
        {
            // A positive wheel delta pans toward lower values, and a reversed axis flips the
            // direction.
            int direction = deltaPositive ? -1 : 1;
            if (axis is AxisXYBase)
            {
                if ((axis as AxisXYBase).m_bReversed)
                {
                    direction = -direction;
                }
            }
            // Linear axes shift by one percent of the visible span; other scale types are
            // multiplied by a power of the log base.
            if (axis.m_scaleType == ScaleType.Linear)
            {
                // Number axis.
                double range = axis.m_dMaximum - axis.m_dMinimum;
                double oldMinimum = axis.m_dMinimum;
                double oldMaximum = axis.m_dMaximum;
                AxisX axisX = axis as AxisX;
                // Only an AxisX for which muddt() is true takes the pixel-based path; every other
                // linear axis shifts by value.
                if (axisX != null && axisX.muddt())
                {
                    // Horizontal axis.
                    int shift = (direction * (m_chart.m_iClientSizeW - m_iMarginLeft - m_iMarginRight - 2) / 100);
                    // The shift is one percent of the graph width in whole pixels, using integer
                    // division. Example: client width 1000 with margins 50 and 50 gives 898/100 =
                    // 8 pixels. The new limits are what axisX.muden returns for the graph edges
                    // moved by that shift.
                    double minimum = axisX.muden(m_iMarginLeft + shift);
                    double maximum = axisX.muden(m_chart.m_iClientSizeW - m_iMarginRight + shift);
                    axis.SetRange(minimum, maximum);
                }
                else
                {
                    // Vertical axis.
                    double minimum = axis.m_dMinimum + direction * range / 100d;
                    // Example: range 0..100 with direction 1 gives minimum 1 and maximum 101. The
                    // span is preserved exactly.
                    double maximum = minimum + range;
                    axis.SetRange(minimum, maximum);
                }
                // The range from before SetRange is handed to CheckAndRestoreAxisRangeOnPan along
                // with the new range already applied.
                axis.CheckAndRestoreAxisRangeOnPan(oldMinimum, oldMaximum);
            }
            else
            {
                // Logarithmic axis.
                double factor = System.Math.Pow(axis.m_dLogBase, direction * 2d);
                // The range is multiplied by logBase squared, or divided by it. Example: base 10,
                // direction 1 gives factor 100, so 1..1000 becomes 100..100000.
                double newMinimum = axis.m_dMinimum * factor;
                double newMaximum = axis.m_dMaximum * factor;
                // Clamp logarithmic axis.
                if (newMinimum < axis.m_dZeroLogClamp)
                {
                    // If the new minimum would fall below m_dZeroLogClamp, only the minimum is set
                    // to the clamp. The maximum stays where it was, and the method returns without
                    // SetRange.
                    axis.m_dMinimum = axis.m_dZeroLogClamp;
                    return;
                }
                // An infinite result leaves the axis range unchanged.
                if (double.IsInfinity(newMinimum) || double.IsInfinity(newMaximum))
                {
                    // Infinity.
                    return;
                }
                double oldMinimum = axis.m_dMinimum;
                double oldMaximum = axis.m_dMaximum;
                axis.SetRange(newMinimum, newMaximum);
                axis.CheckAndRestoreAxisRangeOnPan(oldMinimum, oldMaximum);
            }
        }
        /// <summary>
        /// Zooms given X axis to mouse position of mouse wheel derived event.
        /// </summary>
        /// <param name="deltaPositive">True if wheel delta is positive.</param>
        /// <param name="axis">Axis to zoom.</param>
        /// <param name="position">Mouse position to keep fixed in graph coordinates while zooming.</param>
        private void ZoomXAxisByWheel(bool deltaPositive, AxisX axis, int position)
        {
            // The zoom factor divides the span on a positive delta and multiplies it on a negative
            // one, so the two directions undo each other.
            double zoomFactor = m_zoomPanOptions.m_dZoomFactor;
            double value = 0d;
            // The value under the pointer anchors the zoom. If it is NaN, neither scale branch
            // changes the axis.
            axis.CoordToValue(position, out value, true, false);
            if (axis.m_scaleType == ScaleType.Linear)
            {
                // Number axis.
                if (!double.IsNaN(value))
                {
                    // Distances from the pointer to the left and right graph edges fix the
                    // fraction of the new span that stays on each side.
                    int width = m_chart.m_iClientSizeW - m_iMarginRight - m_iMarginLeft;
                    int leftDistance = position - m_iMarginLeft;
                    int rightDistance = m_chart.m_iClientSizeW - m_iMarginRight - position;
                    // When mudds(0) is true, the new pixel edges are computed and then converted
                    // back to values.
                    if (axis.mudds(0))
                    {
                        // Horizontal.
                        double newWidth = deltaPositive ? 1d / zoomFactor * width : zoomFactor * width;
                        // Example: width 800, factor 2, pointer 200 px from the left edge. zooming
                        // in gives newWidth 400, so left is pointer-100 and right is pointer+300.
                        // The pointer stays a quarter of the way across.
                        int left = (int)(position - newWidth * leftDistance / width);
                        int right = (int)(position + newWidth * rightDistance / width);
                        double minimum, maximum;
                        axis.CoordToValue(left, out minimum, true, false);
                        axis.CoordToValue(right, out maximum, true, false);
                        // Both edge values must be valid. They are stored in ascending order,
                        // whichever pixel edge maps to the larger value.
                        if (!double.IsNaN(minimum) && !double.IsNaN(maximum))
                        {
                            if (minimum < maximum)
                            {
                                axis.SetRange(minimum, maximum);
                            }
                            else
                            {
                                axis.SetRange(maximum, minimum);
                            }
                        }
                    }
                    else
                    {
                        // Vertical.
                        double range = axis.m_dMaximum - axis.m_dMinimum;
                        // Otherwise the value span is scaled directly around the pointer value,
                        // with the horizontal distances as proportions.
                        double newRange = deltaPositive ? 1d / zoomFactor * range : zoomFactor * range;
                        // Set range.
                        if (!axis.m_bReversed)
                        {
                            // On a reversed axis the left and right distances swap, so the pointer
                            // value keeps its screen position.
                            axis.SetRange(value - (newRange * leftDistance / width), value + (newRange * rightDistance / width));
                        }
                        else
                        {
                            axis.SetRange(value - (newRange * rightDistance / width), value + (newRange * leftDistance / width));
                        }
                    }
                }
            }
            else if (!double.IsNaN(value))
            {
                // Log axis.
                int leftDistance = position - m_iMarginLeft;
                // Log X axes are scaled in pixel space, and the resulting edge pixels are
                // converted to values.
                int rightDistance = m_chart.m_iClientSizeW - m_iMarginRight - position;
                double factor = deltaPositive ? 1d / zoomFactor : zoomFactor;
                // Example: factor 0.5 (zoom in with factor 2) and a left distance of 200 gives a
                // new left edge 100 pixels left of the pointer.
                double left = factor * leftDistance;
                double right = factor * rightDistance;
                double minimum, maximum;
                axis.CoordToValue(position - (int)left, out minimum, false, false);
                axis.CoordToValue(position + (int)right, out maximum, false, false);
                // Larger pixels map to smaller values on a reversed axis, so the converted pair is
                // swapped before SetRange.
                if (!axis.m_bReversed)
                {
                    axis.SetRange(minimum, maximum);
                }
                else
                {
                    axis.SetRange(maximum, minimum);
                }
            }
        }
        /// <summary>
        /// Zooms given y-axis to mouse position of mouse wheel derived event.
        /// </summary>
        /// <param name="deltaPositive">True if wheel delta is positive.</param>
        /// <param name="axis">Axis to zoom.</param>
        /// <param name="position">Mouse position to keep fixed in graph coordinates while zooming.</param>
        /// <param name="positionValue">Value coord on axis.</param>
        /// <param name="coordTop">Coordinate of axis line bottom or left end, whichever is greater.</param>
        /// <param name="coordDistAxisLine">Axis line position (length) measured from coordTop to either positive or negative direction.</param>
        private void ZoomYAxisByWheel(bool deltaPositive, AxisY axis, float position, double positionValue, float coordTop, float coordDistAxisLine)
        {
            double zoomFactor = m_zoomPanOptions.m_dZoomFactor;
            // topDistance runs from the segment top to the pointer, and bottomDistance from the
            // pointer to the segment's far end. Their sum is the segment height.
            double topDistance = position - coordTop;
            double bottomDistance = coordTop + coordDistAxisLine - position;
            if (axis.m_scaleType == ScaleType.Linear)
            {
                // Number axis.
                double range = axis.m_dMaximum - axis.m_dMinimum;
                // Example: range 0..100, segment height 400, pointer 100 px from the top at value
                // 75, factor 2. Zooming in gives newRange 50, minimum 75-50*300/400 = 37.5 and
                // maximum 75+50*100/400 = 87.5. The pointer stays a quarter from the top.
                double newRange = deltaPositive ? 1d / zoomFactor * range : zoomFactor * range;
                // Set range.
                if (!axis.m_bReversed)
                {
                    axis.SetRange(positionValue - (newRange * bottomDistance / coordDistAxisLine), positionValue + (newRange * topDistance / coordDistAxisLine));
                }
                else
                {
                    // Reversed axes swap which distance sets the lower and upper limit.
                    axis.SetRange(positionValue - (newRange * topDistance / coordDistAxisLine), positionValue + (newRange * bottomDistance / coordDistAxisLine));
                }
            }
            else
            {
                // Logarithmic axis.
                double factor = deltaPositive ? 1d / zoomFactor : zoomFactor;
                // Pixels from position towards the top.
                double top = factor * topDistance;
                // Pixels from position towards the bottom.
                double bottom = factor * bottomDistance;
                // Log axes scale pixel distances and convert the resulting pixels back. The top
                // pixel gives the maximum on a normal axis.
                double topValue = axis.CoordToValueInternal((float)(position - top), coordTop, coordDistAxisLine);
                double bottomValue = axis.CoordToValueInternal((float)(position + bottom), coordTop, coordDistAxisLine);
                if (!axis.m_bReversed)
                {
                    axis.SetRange(bottomValue, topValue);
                }
                else
                {
                    axis.SetRange(topValue, bottomValue);
                }
            }
        }
        // The map hover test the views call as anaoe. anamh/anami are the map areas and map lines.
        /// <summary>
        /// Calls MouseMove on map items if mouse is over them.
        /// </summary>
        /// <returns>
        /// If any redrawing needed true is returned.
        /// </returns>
        private bool HandleMapMouseMove(UserInteractiveDeviceEventArgs eventArguments)
        {
            // Without a chart or a map there is nothing to hit-test and no redraw is requested.
            if (m_chart == null || m_map == null)
            {
                return false;
            }
            // The previous hover item is kept so that leaving an item can still request a redraw.
            // The current one is cleared before testing.
            MapItem previousItem = m_map.m_mouseOverItem;
            m_map.m_mouseOverItem = null;
            // Get position.
            Double2 position = m_chart.m_d2UserInteractiveDeviceEventCoord;
            int x = (int)position.X;
            int y = (int)position.Y;
            // Map mouse interaction.
            if (!m_map.m_bMouseInteraction)
            {
                // With map interaction off, or the pointer outside the graph area, the hover item
                // stays cleared. The method returns false without updating the moused object.
                return false;
            }
            // Check if position is over the whole graph area.
            if (x < m_iMarginLeft ||
                x > m_chart.m_iClientSizeW - m_iMarginRight ||
                y < m_iMarginTop ||
                y > m_chart.m_iClientSizeH - m_iMarginBottom)
            {
                // The edges of the graph area count as inside, since the comparisons are strict.
                return false;
            }
            // Check lines and regions.
            if (m_map.m_mapType != Map.MapType.Off && m_aaDrawMapAreas != null)
            {
                // IsMouseOverDrawData takes float coordinates, so the integer position is
                // converted once for all tests.
                float fx = x;
                float fy = y;
                // Iterate through map layers.
                for (int layer = 0; layer < m_aaDrawMapAreas.Length; layer++)
                {
                    // m_aMapLines is indexed within the bounds of m_aaDrawMapAreas, so it must be at least as long.
                    // Lower layers win, and within a layer lines are tested before regions. The
                    // first hit ends the search.
                    if (m_aaDrawMapAreas[layer] != null || m_aMapLines[layer] != null)
                    {
                        if (m_aMapLines[layer] != null)
                        {
                            // Null line entries and lines without draw data are skipped.
                            for (int lineCount = m_aMapLines[layer].Length, lineIndex = 0; lineIndex < lineCount; lineIndex++)
                            {
                                if (m_aMapLines[layer][lineIndex] != null)
                                {
                                    Line line = m_aMapLines[layer][lineIndex];
                                    // Make sure there are parts of polyline.
                                    if (line.m_drawData != null)
                                    {
                                        // Iterate through line segments.
                                        for (int segmentCount = line.m_drawData.Length, segment = 0; segment < segmentCount; segment++)
                                        {
                                            // Check for each line segment individually because segments can be overlapping.
                                            if (m_chart.m_rd.IsMouseOverDrawData(line.m_drawData[segment], fx, fy))
                                            {
                                                // A hit only counts when the map has a layer object
                                                // at this index; otherwise the search continues with
                                                // later segments and lines.
                                                if (m_map.m_aLayers[layer] != null)
                                                {
                                                    m_map.m_mouseOverItem = line;
                                                    m_map.m_iMouseOverMapItemLayer = layer;
                                                    // The hovered layer is recorded in the field and
                                                    // also pushed to the dependency property.
                                                    // SetCurrentValue updates the property without
                                                    // replacing a binding.
                                                    m_map.SetCurrentValue(Map.UserInteractiveDeviceOverMapItemLayerProperty, layer);
                                                    // Refresh last mouse over draw data.
                                                    m_map.m_mouseOverLayer = m_map.m_aLayers[layer];
                                                    // Fill and line visibility for the hovered item come
                                                    // from the options of the layer type. River and Road
                                                    // layers only show a line when their draw style is
                                                    // not Off.
                                                    bool fillVisible = false; bool showLine = false;
                                                    switch (m_map.m_mouseOverLayer.m_layerType)
                                                    {
                                                        case MapLayer.LayerType.Lake:
                                                            fillVisible = m_map.m_lakeOptions.m_bFillVisible;
                                                            showLine = m_map.m_lakeOptions.m_bShowLine; break;
                                                        case MapLayer.LayerType.Land:
                                                            fillVisible = m_map.m_landOptions.m_bFillVisible;
                                                            showLine = m_map.m_landOptions.m_bShowLine; break;
                                                        case MapLayer.LayerType.River:
                                                            showLine = (m_map.m_mouseOverLayer as LineLayer).m_lineDrawStyle != Map.DrawStyle.Off; break;
                                                        case MapLayer.LayerType.Road:
                                                            showLine = (m_map.m_mouseOverLayer as LineLayer).m_lineDrawStyle != Map.DrawStyle.Off; break;
                                                        case MapLayer.LayerType.Other:
                                                            fillVisible = m_map.m_otherOptions.m_bFillVisible;
                                                            showLine = m_map.m_otherOptions.m_bShowLine; break;
                                                    }
                                                    // An Individual line draw style always shows the
                                                    // hovered item's outline, whatever the type options
                                                    // say.
                                                    if (m_map.m_mouseOverLayer is RegionLayer)
                                                    {
                                                        if (((m_map.m_mouseOverLayer as RegionLayer).m_lineDrawStyle == Map.DrawStyle.Individual))
                                                        {
                                                            showLine = true;
                                                        }
                                                    }
                                                    else if (m_map.m_mouseOverLayer is LineLayer && ((m_map.m_mouseOverLayer as LineLayer).m_lineDrawStyle == Map.DrawStyle.Individual))
                                                    {
                                                        showLine = true;
                                                    }
                                                    // These flags are what the map uses to draw the
                                                    // hovered item.
                                                    m_map.m_bLayerFillVisible = fillVisible;
                                                    m_map.m_bLayerLineVisible = showLine;
                                                    // Return which ever object in map is currently under mouse.
                                                    m_mousedObject.Item = line;
                                                    // Map segment hit return true for redraw.
                                                    return true;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // Regions are tested only after all lines of the same layer have missed.
                        if (m_aaDrawMapAreas[layer] != null)
                        {
                            for (int regionCount = m_aaDrawMapAreas[layer].Length, regionIndex = 0; regionIndex < regionCount; regionIndex++)
                            {
                                Region region = m_aaDrawMapAreas[layer][regionIndex] as Region;
                                if (region != null)
                                {
                                    // Check if mouse was over region's bounding box first
                                    if (region.DrawMinX <= fx && fx <= region.DrawMaxX && region.DrawMinY <= fy && fy <= region.DrawMaxY)
                                    {
                                        // Check for each RectangleF and optionally Region.
                                        if (region.m_rectVisualBoundingBox != null)
                                        {
                                            // After the cheap bounding-box check, the point must
                                            // fall in one of the visual rectangles before the
                                            // exact draw-data test runs. A region without visual
                                            // rectangles is never hit.
                                            for (int rectIndex = 0; rectIndex < region.m_rectVisualBoundingBox.Length; rectIndex++)
                                            {
                                                RectangleRD rect = region.m_rectVisualBoundingBox[rectIndex];
                                                if (rect.Left <= fx && fx <= rect.Right && rect.Top <= fy && fy <= rect.Bottom)
                                                {
                                                    if (m_chart.m_rd.IsMouseOverDrawData(region.m_ddDrawDataAreaCombined, fx, fy))
                                                    {
                                                        // As with lines, the hit only counts when the layer
                                                        // object exists at this index.
                                                        if (m_map.m_aLayers[layer] != null)
                                                        {
                                                            m_map.m_mouseOverItem = region;
                                                            m_map.m_iMouseOverMapItemLayer = layer;
                                                            m_map.SetCurrentValue(Map.UserInteractiveDeviceOverMapItemLayerProperty, layer);
                                                            // Refresh last mouse over draw data.
                                                            m_map.m_mouseOverLayer = m_map.m_aLayers[layer];
                                                            // This switch has no River or Road cases, so those
                                                            // layers keep both flags false unless the draw style
                                                            // is Individual.
                                                            bool fillVisible = false; bool showLine = false;
                                                            switch (m_map.m_mouseOverLayer.m_layerType)
                                                            {
                                                                case MapLayer.LayerType.Lake:
                                                                    fillVisible = m_map.m_lakeOptions.m_bFillVisible;
                                                                    showLine = m_map.m_lakeOptions.m_bShowLine; break;
                                                                case MapLayer.LayerType.Land:
                                                                    fillVisible = m_map.m_landOptions.m_bFillVisible;
                                                                    showLine = m_map.m_landOptions.m_bShowLine; break;
                                                                case MapLayer.LayerType.Other:
                                                                    fillVisible = m_map.m_otherOptions.m_bFillVisible;
                                                                    showLine = m_map.m_otherOptions.m_bShowLine; break;
                                                            }
                                                            if (m_map.m_mouseOverLayer is RegionLayer)
                                                            {
                                                                if (((m_map.m_mouseOverLayer as RegionLayer).m_lineDrawStyle == Map.DrawStyle.Individual))
                                                                {
                                                                    showLine = true;
                                                                }
                                                            }
                                                            else if (m_map.m_mouseOverLayer is LineLayer && ((m_map.m_mouseOverLayer as LineLayer).m_lineDrawStyle == Map.DrawStyle.Individual))
                                                            {
                                                                showLine = true;
                                                            }
                                                            m_map.m_bLayerFillVisible = fillVisible;
                                                            m_map.m_bLayerLineVisible = showLine;
                                                            // Return which ever object in map is currently under mouse.
                                                            m_mousedObject.Item = region;
                                                            // Map segment hit return true for redraw.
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
                }
            }
            // Reached only without a hit, so the hover item is null here. A change from the
            // previous item still asks for a redraw so the old highlight is removed.
            if (previousItem != m_map.m_mouseOverItem)
            {
                // Return which ever object in map is currently under mouse.
                m_mousedObject.Item = m_map.m_mouseOverItem;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Returns true if ViewXY is in any way locked and requires legit InitializeAxes... call.
        /// </summary>
        /// <remarks>
        /// Some instance variables are initialized only in InitializeAxes... but those variables
        /// should be considered null-valid and never trusted until API user has called InitializeAxes... method.
        /// </remarks>
        internal override bool IsViewActive()
        {
            // Any ZoomPanState value other than amwmd counts as locked. Pan, PanByTouch and a zooming
            // wheel step all end by setting amwmd.
            return ZoomPanState != ZoomPanState2D.Idle;
        }
        /// <summary>
        /// Pans the view by given amounts of pixels.
        /// </summary>
        [Description("Pan the view.")]
        public void Pan(int deltaX, int deltaY)
        {
            // A zero delta on both axes leaves the state untouched and fires no events.
            if (deltaX == 0 && deltaY == 0)
            {
                return;
            }
            // Fresh lists are filled by StoreAxesIntervals. With storeStart false it only collects
            // axes and records no start values.
            List<AxisX> lax = new List<AxisX>(1);
            List<AxisY> lay = new List<AxisY>(1);
            StoreAxesIntervals(lax, lay, false);
            // StoreAxisRanges runs while the state is BeforePan, and the pixel pan runs while it
            // is Panning.
            ZoomPanState = ZoomPanState2D.BeforePan;
            StoreAxisRanges();
            ZoomPanState = ZoomPanState2D.Panning;
            PanAxesByPixels(deltaX, deltaY, lax, lay, false);
            // The pixel pan has already been applied when the before-panning event fires.
            FireBeforePanning();
            // If m_bCancelPanning is set after the event, RestoreDefaultRanges, the Panned state
            // and FirePanned are all skipped.
            if (!m_bCancelPanning)
            {
                // Copies of the lists are handed over, so RestoreDefaultRanges cannot change lax
                // or lay.
                RestoreDefaultRanges(new List<AxisX>(lax), new List<AxisY>(lay));
                ZoomPanState = ZoomPanState2D.Panned;
                FirePanned();
            }
            // The state always returns to Idle, so IsViewActive reports false after every pan that
            // got this far.
            ZoomPanState = ZoomPanState2D.Idle;
        }
        /// <summary>
        /// Pans view by touch using given touchmove distances.
        /// </summary>
        [Description("Pan the view by touch.")]
        internal void PanByTouch(int x, int y, int deltaX, int deltaY, bool touch, List<AxisX> xAxes, List<AxisY> yAxes)
        {
            if (deltaX == 0 && deltaY == 0)
            {
                return;
            }
            // The touch position is divided by m_chart.amxbu before the graph-area test. Touches
            // outside the graph area do not pan.
            if (!IsPositionOverGraphArea((int)(x / m_chart.amxbu), (int)(y / m_chart.amxbu)))
            {
                return;
            }
            // Unlike Pan, no axis ranges are stored in the BeforePan step; the state moves
            // straight on to Panning.
            ZoomPanState = ZoomPanState2D.BeforePan;
            ZoomPanState = ZoomPanState2D.Panning;
            // The caller supplies the axis lists, and the final argument marks this pan as
            // touch-driven.
            PanAxesByPixels(deltaX, deltaY, xAxes, yAxes, true);
            FireBeforePanning();
            if (!m_bCancelPanning)
            {
                // Cancellation through m_bCancelPanning skips the restore step and the Panned
                // event, exactly as in Pan.
                RestoreDefaultRanges(new List<AxisX>(xAxes), new List<AxisY>(yAxes));
                ZoomPanState = ZoomPanState2D.Panned;
                FirePanned();
            }
            ZoomPanState = ZoomPanState2D.Idle;
        }
        /// <summary>
        /// Store current axes intervals.
        /// </summary>
        internal void StoreAxesIntervals(List<AxisX> xAxes, List<AxisY> yAxes, bool storeStart = false, int x = 0, int y = 0)
        {
            // With storeStart set, the pan start reference and each axis's starting range and
            // press coordinates are recorded. Later drag steps can then work from the start.
            if (storeStart)
            {
                SetPanStartReference(x, y, storeStart);
            }
            // When m_zoomedXAxis or m_zoomedYAxis is set, only those axes are collected, regardless of
            // m_bPanningEnabled. aneyb and aneyc are not stored for them.
            if (m_zoomedXAxis != null || m_zoomedYAxis != null)
            {
                // A zoomed X or Y axis replaces the normal collection: only that axis is added,
                // and its before-pan values are not recorded.
                if (m_zoomedXAxis != null)
                {
                    if (storeStart)
                    {
                        m_zoomedXAxis.m_dPanStartMin = m_zoomedXAxis.m_dMinimum;
                        m_zoomedXAxis.m_dPanStartMax = m_zoomedXAxis.m_dMaximum;
                        m_zoomedXAxis.m_iMouseDownX = x;
                        m_zoomedXAxis.m_iMouseDownY = y;
                    }
                    // Items are appended to the caller's lists, which are never cleared here.
                    xAxes.Add(m_zoomedXAxis);
                }
                if (m_zoomedYAxis != null)
                {
                    if (storeStart)
                    {
                        m_zoomedYAxis.m_dPanStartMin = m_zoomedYAxis.m_dMinimum;
                        m_zoomedYAxis.m_dPanStartMax = m_zoomedYAxis.m_dMaximum;
                        m_zoomedYAxis.m_iMouseDownX = x;
                        m_zoomedYAxis.m_iMouseDownY = y;
                    }
                    yAxes.Add(m_zoomedYAxis);
                }
                // Returns early so that no other axis is collected while a zoomed axis is set.
                return;
            }
            // Primary and secondary X axes.
            IList<AxisX> listXAxes = m_listXAxes;
            foreach (AxisX axisX in listXAxes ?? Array.Empty<AxisX>())
            {
                // Start values are recorded for every axis, including axes that are not added to
                // the pan list.
                if (storeStart)
                {
                    axisX.m_dPanStartMin = axisX.m_dMinimum;
                    axisX.m_dPanStartMax = axisX.m_dMaximum;
                    axisX.m_dBeforePanMin = axisX.m_dMinimum;
                    axisX.m_dBeforePanMax = axisX.m_dMaximum;
                    axisX.m_iMouseDownX = x;
                    axisX.m_iMouseDownY = y;
                }
                // Only axes with panning enabled are handed back for panning.
                if (axisX.m_bPanningEnabled)
                {
                    xAxes.Add(axisX);
                }
            }
            IList<AxisY> listYAxes = m_listYAxes;
            foreach (AxisY axisY in listYAxes ?? Array.Empty<AxisY>())
            {
                if (storeStart)
                {
                    axisY.m_dPanStartMin = axisY.m_dMinimum;
                    axisY.m_dPanStartMax = axisY.m_dMaximum;
                    axisY.m_dBeforePanMin = axisY.m_dMinimum;
                    axisY.m_dBeforePanMax = axisY.m_dMaximum;
                    axisY.m_iMouseDownX = x;
                    axisY.m_iMouseDownY = y;
                }
                if (axisY.m_bPanningEnabled)
                {
                    yAxes.Add(axisY);
                }
            }
        }

        /// <summary>
        /// Calls MouseMove on X axes and figures out if mouse is over them.
        /// If MouseMove of any of the axes requested redraw, returns true.
        /// </summary>
        private bool HandleXAxesMouseInteraction(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool interactionEnabled)
        {
            // Without a chart no axis can be updated, so no redraw is requested.
            if (m_chart == null)
            {
                return false;
            }
            bool redraw = false;
            bool dropAllowed = false;
            bool dropDenied = false;
            // Primary and secondary X axes.
            IList<AxisX> xAxes = m_listXAxes;
            foreach (AxisX axisX in xAxes ?? Array.Empty<AxisX>())
            {
                // An axis is processed unless it was the previously moused object and is now idle.
                // An axis that stays idle under the pointer is not re-notified.
                if (m_prevMousedObject != axisX || axisX.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                {
                    // Each processed axis works out its own hover and drag state from the event.
                    axisX.InteractiveDeviceStateChanged(eventArguments, eventType, global::ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, true, interactionEnabled, false);
                    // Dragging series around.
                    if (m_mousedObject.Item is SeriesBaseXY)
                    {
                        SeriesBaseXY series = m_mousedObject.Item as SeriesBaseXY;
                        if (series.m_interactionState == UserInteractiveObject.InteractionState.Drag)
                        {
                            // A dragged series may only be dropped on an axis that allows it,
                            // overlaps in the RectLine state and is not already the series' X
                            // axis. Any other processed axis marks the drop as denied.
                            if (axisX.m_bAllowSeriesDragDrop && axisX.m_eOverlapState == AxisXYBase.OverlapState.RectLine && axisX != series.m_axisX)
                            {
                                dropAllowed = true;
                            }
                            else
                            {
                                dropDenied = true;
                            }
                        }
                    }
                    // Any axis left non-idle becomes the moused object and causes a redraw. If
                    // several axes qualify, the last one wins.
                    if (axisX.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                    {
                        m_mousedObject.Item = axisX;
                        redraw = true;
                        // An active axis action or an axis drag flags the map's draw data for
                        // refresh, because the visible range may change.
                        if (axisX.m_enumMouseActionState != AxisXYBase.AxisAction.None || axisX.m_interactionState == UserInteractiveObject.InteractionState.Drag)
                        {
                            // Map needs redraw.
                            if (m_map != null)
                            {
                                m_map.m_bRefreshDrawData = true;
                            }
                        }
                    }
                }
            }
            // An allowed drop on any axis takes priority over a denied one and shows the hand
            // cursor.
            if (dropAllowed)
            {
                SetChartCursor(MouseCursors.Hand);
                redraw = true;
            }
            else if (dropDenied)
            {
                // The cursor is chosen from the current moused object, which the loop above may
                // already have replaced with an axis.
                Double2 position = m_chart.m_d2UserInteractiveDeviceEventCoord;
                int x = (int)position.X;
                int y = (int)position.Y;
                if (m_mousedObject.Item is ConstantLine)
                {
                    if (m_chart.IsPositionOver(x, y))
                    {
                        SetChartCursor(MouseCursors.HSplit);
                    }
                }
                else if (m_mousedObject.Item is Band)
                {
                    if (m_chart.IsPositionOver(x, y))
                    {
                        ((m_mousedObject.Item as Band)).SetProperCursor();
                    }
                }
                else
                {
                    // Any other object in a drag gets the No cursor. A dragged series only gets it
                    // when its dragging is disabled.
                    UserInteractiveObject interactiveObject = m_mousedObject.Item as UserInteractiveObject;
                    if (interactiveObject != null && interactiveObject.m_interactionState == UserInteractiveObject.InteractionState.Drag)
                    {
                        if (interactiveObject is SeriesBaseXY)
                        {
                            if ((interactiveObject as SeriesBaseXY).m_bDisableDragging)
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
            // True when any axis became non-idle or a drop target was found.
            return redraw;
        }
    }
}

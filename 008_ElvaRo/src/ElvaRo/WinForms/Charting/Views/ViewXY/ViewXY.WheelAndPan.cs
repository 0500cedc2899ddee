/*
 * Handles mouse wheel, pan and hover input for an XY view. WheelScrolled first offers each wheel
 * step to the Y axes and then the X axes, through ScrollPan and the two ScrollZoom overloads. When
 * no axis returns, it falls through to a view-wide Zoom around the pointer position it stored in
 * m_Chart.lmtfd. Pan and PanTouch collect axes with GetPanAxes, step anabi through its phases, and
 * raise the cancellable and final panning events around ApplyPanX. HandleXAxesInteraction and
 * HitTestMapItems read the same lmtfd point and record what they find as the highlighted item on
 * m_mibMouseButtonDownMovedOrButtonClickedOverGraph.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Maps;
using ElvaRo.WinForms.Charting.SeriesXY;

namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
    public partial class ViewXY : View2D
    {
        #region WHEEL SCROLLED
        // ***************************************************************************************************************************************************************************************************
        // WHEEL SCROLLED
        // 
        // ***************************************************************************************************************************************************************************************************

        /// <summary>
        /// Zooms in (or out) when mouse wheel is scrolled up (or down).
        /// </summary>
        /// <param name="eventArguments">Event arguments.</param>
        /// <param name="chart">The chart.</param>
        public override bool WheelScrolled(UserInteractiveDeviceEventArgs eventArguments, LightningChart chart)
        {
            // Without a chart or zoom/pan options there is nothing to convert the position with or
            // read settings from, so the wheel step is reported as unhandled.
            if (m_Chart == null)
                return false;

            if (m_zoomPanOptions == null)
                return false;

            // The event position is converted and stored in lmtfd before any branch runs. The
            // view-wide zoom further down and the hit tests in HandleXAxesInteraction and
            // HitTestMapItems all read lmtfd.
            PointInt mousePoint = ChartExtensions.ToPointInt(m_Chart.ConvertToMinPointData(eventArguments, false), global::gtaww.rcjfg);
            m_Chart.lmtfd = new Double2(mousePoint.X, mousePoint.Y);

            if (m_zoomPanOptions.m_mouseWheelAction != AxisWheelAction.None)
            {
                // Pan and Zoom act only on an axis whose active area is under the pointer, and the
                // handler ends at the first such axis. PanAll and ZoomAll act on every eligible
                // axis of one orientation once the pointer is over any of them. They do not
                // return, so the view-wide zoom below can still run.
                bool panAxisUnderMouse = (m_zoomPanOptions.m_mouseWheelAction == AxisWheelAction.Pan);
                bool zoomAxisUnderMouse = (m_zoomPanOptions.m_mouseWheelAction == AxisWheelAction.Zoom);
                bool panning = (m_zoomPanOptions.m_mouseWheelAction == AxisWheelAction.Pan) || (m_zoomPanOptions.m_mouseWheelAction == AxisWheelAction.PanAll);
                bool zooming = (m_zoomPanOptions.m_mouseWheelAction == AxisWheelAction.Zoom) || (m_zoomPanOptions.m_mouseWheelAction == AxisWheelAction.ZoomAll);

                int x = mousePoint.X;
                int y = mousePoint.Y;

                // Only a positive Delta counts as scrolling up. A zero Delta is treated as
                // scrolling down by the axis actions, while the view-wide zoom below skips it.
                bool scrollUp = (eventArguments.Delta > 0);

                // This first pass only records whether the pointer is over any visible,
                // interactive Y axis. The All modes of the second pass need that answer before
                // they touch the first axis.
                bool overYAxis = false;

                if (m_listYAxes != null)
                {
                    foreach (AxisY axis in m_listYAxes)
                    {
                        if ((axis.m_bVisible)&&(axis.m_bUserInteraction))
                        {
                            if (axis.IsPositionOverActiveArea(x, y))
                            {
                                overYAxis = true;
                                break;
                            }
                        }
                    }
                }

                if (m_listYAxes != null)
                {
                    foreach (AxisY axis in m_listYAxes)
                    {
                        if ((axis.m_bVisible) && (axis.m_bUserInteraction))
                        {
                            // Panning is tried first. The else branch is reached when panning is
                            // false or this axis has panning disabled. In the second case zooming
                            // is also false, because only one wheel action is set.
                            if ((panning) && (axis.m_bPanningEnabled))
                            {
                                if (((panAxisUnderMouse) && (axis.IsPositionOverActiveArea(x, y))) || ((!panAxisUnderMouse) && (overYAxis)))
                                {
                                    ScrollPan(scrollUp, axis);

                                    // The axis acted on becomes the highlighted item. In the All
                                    // modes each later axis overwrites it, so the last axis
                                    // processed stays highlighted.
                                    m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = axis;

                                    if (panAxisUnderMouse)
                                        return true;
                                }
                            }
                            else if ((zooming) && (axis.m_bZoomingEnabled))
                            {
                                   if ((zoomAxisUnderMouse && axis.IsPositionOverActiveArea(x, y)) || ((!zoomAxisUnderMouse) && (overYAxis)))
                                   {
                                       float segmentTop;
                                       float segmentHeight;
                                       // The segment's top and height, in pixels, anchor the
                                       // conversion of the pointer's y into the value that
                                       // ScrollZoom keeps fixed under the pointer.
                                       axis.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);

                                       double value = axis.GetCoordinatesToValueConversionResult(y, segmentTop, segmentHeight);

                                       ScrollZoom(scrollUp, axis, y, value, segmentTop, segmentHeight);

                                       m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = axis;

                                       if (zoomAxisUnderMouse)
                                           return true;
                                   }
                            }
                        }
                    }
                }

                // The X axes get the same two passes. They run only when the Y pass did not
                // return, so in Pan or Zoom mode a Y axis under the pointer takes precedence over
                // an X axis.
                bool overXAxis = false;
                if (m_listXAxes != null)
                {
                    foreach (AxisX axis in m_listXAxes)
                    {
                        if ((axis.m_bVisible) && (axis.m_bUserInteraction))
                        {
                            if (axis.IsPositionOverActiveArea(x, y))
                            {
                                overXAxis = true;
                                break;
                            }
                        }
                    }
                }

                if (m_listXAxes != null)
                {
                    foreach (AxisX axis in m_listXAxes)
                    {
                        if ((axis.m_bVisible) && (axis.m_bUserInteraction))
                        {
                            if ((panning) && (axis.m_bPanningEnabled))
                            {
                                if (((panAxisUnderMouse) && (axis.IsPositionOverActiveArea(x, y))) || ((!panAxisUnderMouse) && (overXAxis)))
                                {
                                    ScrollPan(scrollUp, axis);

                                    m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = axis;

                                    if (panAxisUnderMouse)
                                        return true;
                                }
                            }
                            else if ((zooming) && (axis.m_bZoomingEnabled))
                            {
                                if ((zoomAxisUnderMouse && axis.IsPositionOverActiveArea(x, y)) || ((!zoomAxisUnderMouse) && (overXAxis)))
                                {
                                    // Unlike the Y overload, the X overload receives only the
                                    // pixel x and converts it to a value itself.
                                    ScrollZoom(scrollUp, axis, x);

                                    m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = axis;

                                    if (zoomAxisUnderMouse)
                                        return true;
                                }
                            }
                        }
                    }
                }
            }

            // No axis handled the wheel => default action: zooming
            base.WheelScrolled(eventArguments, chart);

            // ZoomingIntent is handed the modifier keys first. The flags below then read the
            // modifier state again, once each.
            ElvaRo.Common.InternalEnums.ModKeys modifiers = m_Chart.GetModifierKeys();
            ZoomingIntent(modifiers);
            // Any ViewAspectRatio other than Off counts as locked. Shift counts only when
            // m_bShiftEnabled is set, and Control only when m_bCtrlEnabled is set.
            bool aspect_ratio_locked = m_zoomPanOptions.m_aspectRatio.m_aspectRatio != ViewAspectRatio.Off;
            bool constrained_modifier_pressed = (m_zoomPanOptions.m_bShiftEnabled) && ((m_Chart.GetModifierKeys() & ElvaRo.Common.InternalEnums.ModKeys.Shift) != 0);
            bool unconstrained_modifier_pressed = (m_zoomPanOptions.m_bCtrlEnabled) && ((m_Chart.GetModifierKeys() & ElvaRo.Common.InternalEnums.ModKeys.Control) != 0);

            // The view-wide wheel zoom runs only when no scroll bar is dragged and Delta is non-zero.
            if ((m_zoomPanOptions.m_mouseWheelZooming != WheelZooming.Off) &&
                    (m_Chart.m_currentlyInteractingScrollBar == null) &&
                    (eventArguments.Delta != 0))
            {
                // Worked cases for HorizontalAndVertical without an aspect lock: no modifier zooms
                // both axes, Control alone drops X, and Shift alone drops Y. Control with Shift
                // keeps both, because each override requires the other key to be up.
                bool wheel_zooming_xaxis = (aspect_ratio_locked == false) && ((m_zoomPanOptions.m_mouseWheelZooming == WheelZooming.Horizontal) ||
                    (m_zoomPanOptions.m_mouseWheelZooming == WheelZooming.HorizontalAndVertical));
                if ((unconstrained_modifier_pressed) && (constrained_modifier_pressed == false))
                {
                    wheel_zooming_xaxis = false;
                }

                bool wheel_zooming_yaxis = (aspect_ratio_locked == false) && ((m_zoomPanOptions.m_mouseWheelZooming == WheelZooming.Vertical) ||
                    (m_zoomPanOptions.m_mouseWheelZooming == WheelZooming.HorizontalAndVertical));
                if ((unconstrained_modifier_pressed == false) && (constrained_modifier_pressed))
                {
                    wheel_zooming_yaxis = false;
                }

                // The stored lmtfd point is converted back to integers for Zoom. It is the same
                // position taken at the start of the handler.
                PointInt mouse_point = ChartExtensions.ToPointInt(m_Chart.lmtfd, global::gtaww.rcjfg);

                // A locked aspect ratio overrides both the wheel mode and the modifier results
                // above, so both directions always zoom together.
                if (aspect_ratio_locked)
                {
                    wheel_zooming_xaxis = true;
                    wheel_zooming_yaxis = true;
                }

                // The view-wide zoom runs only when at least one X or Y axis has zooming enabled.
                // Otherwise the method falls through to the final false.
                if (NotAllAxesDisablingZoom())
                {
                    if (eventArguments.Delta > 0)
                    {
                        // The factor grows with Delta and is capped at 8. With m_dZoomFactor 2 and
                        // Delta 120, 1 + 240 / 1000 gives 1.24.
                        double zoomFactor = (1 + ((m_zoomPanOptions.m_dZoomFactor * eventArguments.Delta) / 1000d));
                        if (zoomFactor > 8)
                            zoomFactor = 8;
                        Zoom(mouse_point, zoomFactor, wheel_zooming_xaxis, wheel_zooming_yaxis, false, true);
                        // After a wheel zoom anabi is set to amwmd, the value Pan also ends with,
                        // and natqw is returned instead of a literal.
                        anabi = View2D.trkou.amwmd;
                        return natqw;
                    }
                    else if (eventArguments.Delta < 0)
                    {
                        // This mirrors the branch above for a negative Delta, with a floor of
                        // 0.125. With m_dZoomFactor 2 and Delta -120, 1 - 240 / 1000 gives 0.76. A
                        // large step such as Delta -1200 gives -1.4, which the floor raises to
                        // 0.125, so the factor stays positive.
                        double zoomFactor = 1 - ((m_zoomPanOptions.m_dZoomFactor * (-eventArguments.Delta)) / 1000d);
                        if (zoomFactor < 0.125)
                            zoomFactor = 0.125;
                        Zoom(mouse_point, zoomFactor, wheel_zooming_xaxis, wheel_zooming_yaxis, false, true);
                        anabi = View2D.trkou.amwmd;
                        return natqw;
                    }
                }
            }

            // Reached when wheel zooming is Off, a scroll bar is being dragged, Delta is zero, or
            // no axis allows zooming. It is also reached after a PanAll or ZoomAll step changed
            // axes and the view-wide zoom then did not run.
            return false;
        }

        /// <summary>
        /// Returns true as soon as one X or Y axis has zooming enabled. Null lists are skipped, and
        /// with no axes at all the result is false.
        /// </summary>
        private bool NotAllAxesDisablingZoom()
        {
            if (m_listXAxes != null)
            {
                foreach (AxisX axisX in m_listXAxes)
                {
                    if (axisX.m_bZoomingEnabled)
                        return true;
                }
            }

            if (m_listYAxes != null)
            {
                foreach (AxisY axisY in m_listYAxes)
                {
                    if (axisY.m_bZoomingEnabled)
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Shifts one axis per wheel step while keeping its span on a linear scale. sgn is -1 for
        /// scroll up, so values move down, and a reversed axis flips the sign.
        /// </summary>
        private void ScrollPan(bool scrollUp, AxisBase axis)
        {
            int sgn = (scrollUp) ? -1 : +1;
            if ((axis is AxisXYBase) && (((AxisXYBase)axis).m_bReversed))
                sgn = -sgn;

            if (axis.m_scaleType == ScaleType.Linear)
            {
                double range = axis.m_dMaximum - axis.m_dMinimum;

                // The old range is captured before SetRange so that CheckAndRestoreAxisRangeOnPan can receive it
                // afterwards.
                double oldMin = axis.m_dMinimum;
                double oldMax = axis.m_dMaximum;

                AxisX myaxis = axis as AxisX;
                if ((myaxis != null) && (myaxis.HasScales()))
                {
                    // For an X axis with scales the shift is measured in pixels. With lmtct 800
                    // and 50-pixel margins, (800 - 50 - 50 - 2) is 698, and sgn * 698 / 100 gives
                    // 6 or -6 after integer truncation. The values at both plot edges, moved by
                    // that offset, become the new range.
                    int offset = sgn * (m_Chart.lmtct - m_iMarginLeft - m_iMarginRight - 2) / 100;
                    myaxis.CoordToValue(m_iMarginLeft + offset, out double newMin, false, false);
                    myaxis.CoordToValue(m_Chart.lmtct - m_iMarginRight + offset, out double newMax, false, false);

                    axis.SetRange(newMin, newMax);
                    axis.CheckAndRestoreAxisRangeOnPan(oldMin, oldMax);
                }
                else
                {
                    // Otherwise the range moves by 1 percent of its span and the span is kept. For
                    // example, minimum 0 and maximum 200, scrolled down, give 2 to 202.
                    double newMin = axis.m_dMinimum + sgn * range / 100;
                    double newMax = newMin + range;

                    axis.SetRange(newMin, newMax);
                    axis.CheckAndRestoreAxisRangeOnPan(oldMin, oldMax);
                }
            }
            else
            {
                // On a log scale both bounds are multiplied by the log base raised to plus or
                // minus 2. With base 10, scrolling down turns 1..100 into 100..10000, and
                // scrolling up turns it into 0.01..1.
                double multiplier = Math.Pow(axis.m_dLogBase, sgn * 2d);
                double newMin = axis.m_dMinimum * multiplier;
                double newMax = axis.m_dMaximum * multiplier;

                // Below the clamp, only the minimum is set to the clamp, without SetRange or
                // CheckAndRestoreAxisRangeOnPan, and the maximum stays. An infinite new bound leaves the range unchanged.
                if (newMin < axis.m_dZeroLogClamp)
                {
                    axis.m_dMinimum = axis.m_dZeroLogClamp;
                }
                else if ((double.IsInfinity(newMin)) || (double.IsInfinity(newMax)))
                {
                }
                else
                {
                    double oldMin = axis.m_dMinimum;
                    double oldMax = axis.m_dMaximum;
                    
                    axis.SetRange(newMin, newMax);
                    axis.CheckAndRestoreAxisRangeOnPan(oldMin, oldMax);
                }
            }
        }

        private void ScrollZoom(bool scrollUp, AxisX axis, int x)
        {
            // m_dZoomFactor is used directly as the span multiplier here, unlike the view-wide
            // zoom, which scales it by Delta / 1000.
            double zoomPercent = m_zoomPanOptions.m_dZoomFactor;

            double valueAtMouse;
            // Zooms about the pointer so that the value at x stays at x. A NaN value at the
            // pointer leaves the axis unchanged on both scale types.
            axis.CoordToValue(x, out valueAtMouse, true, false);

            if (axis.m_scaleType == ScaleType.Linear)
            {
                if (double.IsNaN(valueAtMouse) == false)
                {
                    // pixels_from_left and pixels_from_right split the plot width at the pointer,
                    // so each side of the new span keeps its share.
                    int graph_size_pixels = m_Chart.lmtct - m_iMarginRight - m_iMarginLeft;
                    int pixels_from_left = x - m_iMarginLeft;
                    int pixels_from_right = m_Chart.lmtct - m_iMarginRight - x;

                    if (axis.IsBrokenScale(0))
                    {
                        // For a broken scale the new edges are found in pixels and then converted
                        // back to values. On scroll up, zoom_factor * pixels_from_left /
                        // graph_size_pixels reduces to pixels_from_left / zoomPercent. So with
                        // zoomPercent 2 and the pointer 100 px from the left edge, the new left
                        // edge is 50 px left of x.
                        double zoom_factor = (scrollUp) ? (1 / zoomPercent * graph_size_pixels) : (zoomPercent * graph_size_pixels);
                        int first_pos_px = (int)(x - zoom_factor * pixels_from_left / graph_size_pixels);
                        int end_pos_px = (int)(x + zoom_factor * pixels_from_right / graph_size_pixels);

                        double first_pos;
                        axis.CoordToValue(first_pos_px, out first_pos, true, false);
                        double end_pos;
                        axis.CoordToValue(end_pos_px, out end_pos, true, false);
                        
                        // Both ends must convert to real values. The pair is then ordered so
                        // SetRange always receives the smaller value first.
                        if ((double.IsNaN(first_pos) == false) && (double.IsNaN(end_pos) == false))
                        {
                            if (first_pos < end_pos)
                                axis.SetRange(first_pos, end_pos);
                            else
                                axis.SetRange(end_pos, first_pos);
                        }
                    }
                    else
                    {
                        double range = axis.m_dMaximum - axis.m_dMinimum;
                        // Worked case: range 100, zoomPercent 2 and scroll up give newrange 50.
                        // With a 400-pixel plot and the pointer 100 px from the left at value 30,
                        // the new range is 30 - 12.5 = 17.5 to 30 + 37.5 = 67.5. A reversed axis
                        // swaps which side gets which share.
                        double newrange = (scrollUp) ? (1 / zoomPercent * range) : (zoomPercent * range);
                        if (axis.m_bReversed == false)
                            axis.SetRange(valueAtMouse - newrange * pixels_from_left / graph_size_pixels, valueAtMouse + newrange * pixels_from_right / graph_size_pixels);
                        else
                            axis.SetRange(valueAtMouse - newrange * pixels_from_right / graph_size_pixels, valueAtMouse + newrange * pixels_from_left / graph_size_pixels);
                    }
                }
            }
            else
            {
                if (double.IsNaN(valueAtMouse) == false)
                {
                    int pixels_from_left = x - m_iMarginLeft;
                    int pixels_from_right = m_Chart.lmtct - m_iMarginRight - x;

                    // On a log X axis the pixel distances to each edge are scaled, then the new
                    // edge positions are converted with CoordToValue. The casts truncate the
                    // scaled distances to whole pixels.
                    double depth_multiplier = (scrollUp) ? (1 / zoomPercent) : (zoomPercent);
                    double pixels_from_left_mult = depth_multiplier * pixels_from_left;
                    double pixels_from_right_mult = depth_multiplier * pixels_from_right;

                    double first_pos;
                    axis.CoordToValue(x - (int)pixels_from_left_mult, out first_pos, false, false);

                    double end_pos;
                    axis.CoordToValue(x + (int)pixels_from_right_mult, out end_pos, false, false);

                    if (axis.m_bReversed == false)
                        axis.SetRange(first_pos, end_pos);
                    else
                        axis.SetRange(end_pos, first_pos);
                }
            }
        }

        /// <summary>
        /// Zooms one Y axis about a value the caller has already converted from y within the given
        /// segment. Distances come from the segment's edges, not the chart margins.
        /// </summary>
        private void ScrollZoom(
            bool scrollUp,
            AxisY axis,
            float y,
            double value,
            float segmentTop,
            float segmentHeight)
        {
            double zoomPercent = m_zoomPanOptions.m_dZoomFactor;

            // With a segment top of 0 and a height of 200, y = 50 gives 50 pixels from the top and
            // 150 from the bottom.
            double pixelsFromTop = y - segmentTop;
            double pixelsFromBottom = (segmentTop + segmentHeight) - y;

            if (axis.m_scaleType == ScaleType.Linear)
            {
                double range = axis.m_dMaximum - axis.m_dMinimum;
                double newrange = (scrollUp) ? (1 / zoomPercent * range) : (zoomPercent * range);
                // Pixel y grows downward, so on a non-reversed axis the part below the pointer
                // sets the minimum. Top 0, height 200, y 50, value 10 and newrange 40 give 10 - 40
                // * 150 / 200 = -20 to 10 + 40 * 50 / 200 = 20.
                if (axis.m_bReversed == false)
                    axis.SetRange(value - newrange * pixelsFromBottom / segmentHeight, value + newrange * pixelsFromTop / segmentHeight);
                else
                    axis.SetRange(value - newrange * pixelsFromTop / segmentHeight, value + newrange * pixelsFromBottom / segmentHeight);
            }
            else
            {
                // Proper pixel values for first and end positions
                double depthMultiplier = (scrollUp) ? 1 / zoomPercent : zoomPercent;
                double pixelsFromTopMult = depthMultiplier * pixelsFromTop;
                double pixelsFromBottomMult = depthMultiplier * pixelsFromBottom;

                // Convert pixel coordinates to axis values
                double topValue = axis.GetCoordinatesToValueConversionResult((float)(y - pixelsFromTopMult), segmentTop, segmentHeight);
                double bottomValue = axis.GetCoordinatesToValueConversionResult((float)(y + pixelsFromBottomMult), segmentTop, segmentHeight);

                // On a non-reversed axis the value above the pointer is the maximum, so
                // bottomValue is passed first.
                if (axis.m_bReversed == false)
                    axis.SetRange(bottomValue, topValue);
                else
                    axis.SetRange(topValue, bottomValue);
            }
        }
        #endregion

        #region THREAD SAFE ACCESS

        /// <summary>
        /// True whenever anabi differs from its default value.
        /// </summary>
        internal override bool UpdateObjectsOnDeviceMovedAllowed()
        {
            // Pan and PanTouch assign piket, anabo and anabp while they run and amwmd at the end,
            // as WheelScrolled does after a view zoom. This check reads whichever value was set
            // last.
            return (anabi != default(View2D.trkou));
        }

        #endregion
        
        #region CHART VIEW

        #region PAN
        // ***************************************************************************************************************************************************************************************************
        // PAN : PanBy
        // ***************************************************************************************************************************************************************************************************

        /// <summary>
        /// Pan the view.
        /// </summary>
        /// <param name="deltaX">Pixels</param>
        /// <param name="deltaY">Pixels</param>
        [Description("Pan the view.")]
        public void Pan(int deltaX, int deltaY)
        {
            // A zero move returns before anabi changes.
            if ((deltaX == 0) && (deltaY == 0))
                return;

            // Fresh lists are filled because GetPanAxes only appends. storeStart stays false here,
            // so no start ranges or click points are recorded.
            List<AxisX> axes = new List<AxisX>(1);
            List<AxisY> ayes = new List<AxisY>(1);
            GetPanAxes(axes, ayes);    // Get axes to pan

            // anabi is set to each phase before its step runs and returns to amwmd at the end.
            anabi = View2D.trkou.piket;
            SetMinMaxForPan();
            anabi = View2D.trkou.anabo;
            // The final false marks a non-touch pan. PanTouch passes true for the same step.
            PanViewInroll(deltaX, deltaY, axes, ayes, false);
                    
            RaisePanningCancellableEvent();

            // natqx is read right after the cancellable event is raised. Only when it is false are
            // the new ranges applied and the final panning event raised.
            if (natqx == false)
            {
                // ApplyPanX receives copies, so the axes and ayes lists are not shared with it.
                ApplyPanX(new List<AxisX>(axes), new List<AxisY>(ayes));

                anabi = View2D.trkou.anabp;
                RaisePanningEvent();
            }

            anabi = View2D.trkou.amwmd;
        }
        
        /// <summary>
        /// Pan the view by touch.
        /// </summary>
        [Description("Pan the view by touch.")]
        internal void PanTouch(int x, int y, int deltaX, int deltaY, bool touch, List<AxisX> axes, List<AxisY> ayes)
        {
            // The position is divided by natiy.lmtfy before the graph-area test, while the deltas
            // go to PanViewInroll unscaled.
            if ((deltaX == 0) && (deltaY == 0))
                return;

            // Check if within graph area
            if (IsPositionOverGraphArea((int)(x / m_Chart.lmtfy), (int)(y / m_Chart.lmtfy)) == false)
                return;
            
            // Unlike Pan, touch panning skips SetMinMaxForPan, so piket is set and replaced at once. The
            // caller supplies the axes.
            anabi = View2D.trkou.piket;
            anabi = View2D.trkou.anabo;
            PanViewInroll(deltaX, deltaY, axes, ayes, true);

            RaisePanningCancellableEvent();

            if (natqx == false)
            {
                ApplyPanX(new List<AxisX>(axes), new List<AxisY>(ayes));

                anabi = View2D.trkou.anabp;
                RaisePanningEvent();
            }

            anabi = View2D.trkou.amwmd;
        }

        /// <summary>
        /// When storeStart is set, SetPanStartCoordinates runs first and each axis records its current range and the
        /// start point x, y.
        /// </summary>
        internal void GetPanAxes(List<AxisX> axes, List<AxisY> ayes, bool storeStart = false, int x = 0, int y = 0)
		{
            if (storeStart)
            {
                SetPanStartCoordinates(x, y, storeStart);
            }

            // When natqg or natqf is set, only those two are used and their m_bPanningEnabled
            // flags are not checked. A null one adds nothing to its list, so natqg alone, for
            // example, pans no Y axis.
            if (natqg != null || natqf != null)
            {
                // User explicitly set the axes to pan
                if (natqg != null)
                {
                    if (storeStart)
                    {
                        natqg.m_dPanStartMin = natqg.m_dMinimum;
                        natqg.m_dPanStartMax = natqg.m_dMaximum;
                        natqg.m_iMouseXClick = x;
                        natqg.m_iMouseYClick = y;
                    }

                    axes.Add(natqg);
                }

                if (natqf != null)
                {
                    if (storeStart)
                    {
                        natqf.m_dPanStartMin = natqf.m_dMinimum;
                        natqf.m_dPanStartMax = natqf.m_dMaximum;
                        natqf.m_iMouseXClick = x;
                        natqf.m_iMouseYClick = y;
                    }

                    ayes.Add(natqf);
                }
            }
            else
            {
                // Use all axes
                if (m_listXAxes != null)
                {
                    foreach (AxisX axisX in m_listXAxes)
                    {
                        // In the all-axes case the start range is stored on every axis, including
                        // those with panning disabled. m_dBeforePanMin and m_dBeforePanMax are stored too, unlike in
                        // the explicit case.
                        if (storeStart)
                        {
                            axisX.m_dPanStartMin = axisX.m_dMinimum;
                            axisX.m_dPanStartMax = axisX.m_dMaximum;
                            axisX.m_dBeforePanMin = axisX.m_dMinimum;
                            axisX.m_dBeforePanMax = axisX.m_dMaximum;
                            axisX.m_iMouseXClick = x;
                            axisX.m_iMouseYClick = y;
                        }

                        // Only axes with panning enabled are collected, although every axis had
                        // its start values stored above.
                        if (axisX.m_bPanningEnabled)
                            axes.Add(axisX);
                    }
                }

                if (m_listYAxes != null)
                {
                    foreach (AxisY axisY in m_listYAxes)
                    {
                        if (storeStart)
                        {
                            axisY.m_dPanStartMin = axisY.m_dMinimum;
                            axisY.m_dPanStartMax = axisY.m_dMaximum;
                            axisY.m_dBeforePanMin = axisY.m_dMinimum;
                            axisY.m_dBeforePanMax = axisY.m_dMaximum;
                            axisY.m_iMouseXClick = x;
                            axisY.m_iMouseYClick = y;
                        }

                        if (axisY.m_bPanningEnabled)
                            ayes.Add(axisY);
                    }
                }
            }
		}

        #endregion
        #endregion
        // ViewXY.DeviceMoved calls it.
        private bool HandleXAxesInteraction(UserInteractiveDeviceEventArgs eventArgs, UserInteractiveDeviceEventType eventType, bool flag)
        {
            if (m_Chart == null)
                return false;

            // Returns true when any X axis has left the Idle state or a dragged series may drop
            // on an X axis.
            bool handled = false;
            bool dropAllowed = false;
            bool dropDenied = false;
            if (m_listXAxes != null)
            {
                foreach (AxisX axis in m_listXAxes)
                {
                    // The previously moused axis is skipped unless it is already out of the Idle state.
                    if ((axis != m_mouseOverUserInteractiveObject_LastTime)||(axis.m_eInteraction != UserInteractiveObject.InteractionState.Idle))
                    {
                        // Every axis receives the event with position status Unknown, and flag is
                        // passed through unchanged.
                        axis.ProcessUserInteraction(eventArgs, eventType, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, true, flag, false);
                        // The highlighted item is checked after each axis processes the event.
                        // Once an axis has replaced the highlight at the step below, later axes no
                        // longer see the series here.
                        if (m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem is SeriesBaseXY)
                        {
                            SeriesBaseXY series = (SeriesBaseXY)m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem;
                            if (series.m_eInteraction == UserInteractiveObject.InteractionState.Drag)
                            {
                                // A drop is allowed on an axis that permits series drag-drop, has
                                // m_eOverlapState equal to RectLine and is not the series' own natkp axis. One
                                // allowing axis outweighs any number of denying ones.
                                if (((axis.m_bAllowSeriesDragDrop) && (axis.m_eOverlapState == AxisXYBase.OverlapState.RectLine))&&((axis != series.natkp)))
                                    dropAllowed = true;
                                else
                                    dropDenied = true;
                            }
                        }
                        // Any axis that has left Idle becomes the highlight and makes the call
                        // report handled. With several such axes, the last one wins.
                        if (axis.m_eInteraction != UserInteractiveObject.InteractionState.Idle)
                        {
                            m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = axis;
                            handled = true;
                            // A non-zero nauxu or a dragged axis sets naupz on the map, when a map
                            // exists.
                            if ((axis.nauxu != 0) || (axis.m_eInteraction == UserInteractiveObject.InteractionState.Drag))
                            {
                                if (m_map != null)
                                    m_map.naupz = true;
                            }
                        }
                    }
                }
            }

            // dropAllowed takes precedence over dropDenied. It also makes the call report handled
            // even when every axis stayed Idle.
            if (dropAllowed)
            {
                this.SetChartCursor(MouseCursors.Hand);
                handled = true;
            }
            else if (dropDenied)
            {
                // With no allowing axis, the cursor depends on what the highlight holds after the
                // loop. A ConstantLine gets HSplit and a Band chooses its own cursor, each only
                // while the lmtfd point is over the chart. Any other dragged object gets No,
                // except a series, which gets No only when its dragging is disabled.
                Double2 position = m_Chart.lmtfd;
                int x = (int)position.X;
                int y = (int)position.Y;

                if (m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem is ConstantLine)
                {
                    if (m_Chart.IsPositionOver(x, y))
                        this.SetChartCursor(MouseCursors.HSplit);
                }
                else if (m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem is Band)
                {
                    if (m_Chart.IsPositionOver(x, y))
                        ((Band)m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem).SetProperCursor();
                }
                else
                {
                    UserInteractiveObject draggedObject = m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem as UserInteractiveObject;
                    if ((draggedObject != null) && (draggedObject.m_eInteraction == UserInteractiveObject.InteractionState.Drag))
                    {
                        if (draggedObject is SeriesBaseXY)
                        {
                            if (((SeriesBaseXY)draggedObject).m_bDisableDragging)
                                this.SetChartCursor(MouseCursors.No);
                        }
                        else
                            this.SetChartCursor(MouseCursors.No);
                    }
                }
            }

            return handled;
        }

        // ViewXY.ButtonClicked, ButtonDown and DeviceMoved call it.
        /// <summary>
        /// Records the map line or region under natiy.lmtfd on m_map. Returns true on any hit, or
        /// when the cursor has just left an item.
        /// </summary>
        private bool HitTestMapItems(UserInteractiveDeviceEventArgs eventArgs)
        {
            if ((m_Chart == null) || (m_map == null))
                return false;

            // The previous item is kept so that leaving an item can be reported. nvkjn is cleared
            // before any check, so the early returns below leave it null and return false without
            // touching the highlight.
            MapItem previousItem = m_map.nvkjn;
            m_map.nvkjn = null;

            // The point tested is lmtfd truncated to integers.
            Double2 position = m_Chart.lmtfd;
            int x = (int)position.X;
            int y = (int)position.Y;

            if (m_map.m_bMouseInteraction == false)
                return false;

            // The point must lie within the margins, edges included. Anything outside the plot
            // area is not tested.
            if ((x < m_iMarginLeft) || (x > m_Chart.lmtct - m_iMarginRight))
                return false;
            if ((y < m_iMarginTop) || (y > m_Chart.lmtcs - m_iMarginBottom))
                return false;

            if ((m_map.m_mapType != Map.MapType.Off) && (natrm != null))
            {
                float fx = (float)(x);
                float fy = (float)(y);

                // The length of natrm bounds the layers, and natrn is indexed by the same layer.
                // Within a layer, lines are tested before regions, and the first hit in either
                // ends the method.
                for (int layer = 0; layer < natrm.Length; ++layer)
                {
                    if ((natrm[layer] != null) || (natrn[layer] != null))
                    {
                        if (natrn[layer] != null)
                        {
                            for (int lineCount = natrn[layer].Length, lineIndex = 0; lineIndex < lineCount; ++lineIndex)
                            {
                                if (natrn[layer][lineIndex] != null)
                                {
                                    Line line = natrn[layer][lineIndex];

                                    if (line.naupl != null)
                                    {
                                        for (int partCount = line.naupl.Length, partIndex = 0; partIndex < partCount; ++partIndex)
                                        {
                                            // A line part counts as a hit only when its layer also
                                            // has an entry in naupq. That entry becomes nvkjo and
                                            // decides the visibility flags.
                                            if ((m_Chart.m_rd.IsMouseOverDrawData(line.naupl[partIndex], fx, fy)) && (m_map.naupq[layer] != null))
                                            {
                                                m_map.nvkjn = line;
                                                m_map.m_iMouseOverMapItemLayer = layer;
                                                m_map.nvkjo = m_map.naupq[layer];

                                                bool fillVisible = false;
                                                bool lineVisible = false;
                                                // Lake, Land and Other read fill and line visibility
                                                // from their option sets. River and Road show a line
                                                // only when their draw style is not Off. Any other
                                                // layer type leaves both flags false until the
                                                // override below.
                                                switch (m_map.nvkjo.m_layerType)
                                                {
                                                    case MapLayer.LayerType.Lake: 
                                                        fillVisible = m_map.m_lakeOptions.m_bFillVisible;
                                                        lineVisible = m_map.m_lakeOptions.m_bShowLine;
                                                        break;
                                                    case MapLayer.LayerType.Land:
                                                        fillVisible = m_map.m_landOptions.m_bFillVisible;
                                                        lineVisible = m_map.m_landOptions.m_bShowLine;
                                                        break;
                                                    case MapLayer.LayerType.River:
                                                        lineVisible = ((LineLayer)m_map.nvkjo).m_lineDrawStyle != Map.DrawStyle.Off;
                                                        break;
                                                    case MapLayer.LayerType.Road:
                                                        lineVisible = ((LineLayer)m_map.nvkjo).m_lineDrawStyle != Map.DrawStyle.Off;
                                                        break;
                                                    case MapLayer.LayerType.Other:
                                                        fillVisible = m_map.m_otherOptions.m_bFillVisible;
                                                        lineVisible = m_map.m_otherOptions.m_bShowLine;
                                                        break;
                                                }
                                                // The Individual draw style forces the line flag on
                                                // for either layer kind, whatever the option sets
                                                // said.
                                                if (m_map.nvkjo is RegionLayer)
                                                {
                                                    if (((RegionLayer)m_map.nvkjo).m_lineDrawStyle == Map.DrawStyle.Individual)
                                                        lineVisible = true;
                                                }
                                                else if (m_map.nvkjo is LineLayer)
                                                {
                                                    if (((LineLayer)m_map.nvkjo).m_lineDrawStyle == Map.DrawStyle.Individual)
                                                        lineVisible = true;
                                                }
                                                // nvkjp and nvkjq carry the fill and line flags
                                                // chosen above, alongside the hit item.
                                                m_map.nvkjp = fillVisible;
                                                m_map.nvkjq = lineVisible;

                                                m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = line;

                                                return true;
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Check region hit test
                        if (natrm[layer] != null)
                        {
                            for (int regionCount = natrm[layer].Length, regionIndex = 0; regionIndex < regionCount; ++regionIndex)
                            {
                                Region region = natrm[layer][regionIndex] as Region;

                                if (region != null)
                                {
                                    // The bounding box and the visual bounding rectangles reject points
                                    // cheaply before the exact xwzfa test on naurm.
                                    if ((region.DrawMinX <= fx) && (fx <= region.DrawMaxX) &&
                                        (region.DrawMinY <= fy) && (fy <= region.DrawMaxY))
                                    {
                                        if (region.m_rectVisualBoundingBox != null)
                                        {
                                            for (int rectIndex = 0; rectIndex < region.m_rectVisualBoundingBox.Length; ++rectIndex)
                                            {
                                                RectangleRD rect = region.m_rectVisualBoundingBox[rectIndex];
                                                if ((rect.Left <= fx) && (fx <= rect.Right) &&
                                                    (rect.Top <= fy) && (fy <= rect.Bottom))
                                                {
                                                    // The exact test runs only for points inside one of
                                                    // the visual bounding rectangles. A region whose
                                                    // m_rectVisualBoundingBox is null is never reported
                                                    // as hit.
                                                    if ((m_Chart.m_rd.IsMouseOverDrawData(region.m_ddDrawDataAreaCombined, fx, fy)) && (m_map.naupq[layer] != null))
                                                    {
                                                        m_map.nvkjn = region;
                                                        m_map.m_iMouseOverMapItemLayer = layer;
                                                        m_map.nvkjo = m_map.naupq[layer];

                                                        bool fillVisible = false;
                                                        bool lineVisible = false;
                                                        // This switch covers only Lake, Land and Other.
                                                        // Regions in other layer types keep both flags false
                                                        // unless the Individual style below sets the line
                                                        // flag.
                                                        switch (m_map.nvkjo.m_layerType)
                                                        {
                                                            case MapLayer.LayerType.Lake:
                                                                fillVisible = m_map.m_lakeOptions.m_bFillVisible;
                                                                lineVisible = m_map.m_lakeOptions.m_bShowLine;
                                                                break;
                                                            case MapLayer.LayerType.Land:
                                                                fillVisible = m_map.m_landOptions.m_bFillVisible;
                                                                lineVisible = m_map.m_landOptions.m_bShowLine;
                                                                break;
                                                            case MapLayer.LayerType.Other:
                                                                fillVisible = m_map.m_otherOptions.m_bFillVisible;
                                                                lineVisible = m_map.m_otherOptions.m_bShowLine;
                                                                break;
                                                        }
                                                        if (m_map.nvkjo is RegionLayer)
                                                        {
                                                            if (((RegionLayer)m_map.nvkjo).m_lineDrawStyle == Map.DrawStyle.Individual)
                                                                lineVisible = true;
                                                        }
                                                        else if (m_map.nvkjo is LineLayer)
                                                        {
                                                            if (((LineLayer)m_map.nvkjo).m_lineDrawStyle == Map.DrawStyle.Individual)
                                                                lineVisible = true;
                                                        }
                                                        m_map.nvkjp = fillVisible;
                                                        m_map.nvkjq = lineVisible;

                                                        m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = region;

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

            // Empty space => no selection
            if (previousItem != m_map.nvkjn)
            {
                // m_map.nvkjn is always null here, so this clears natom.asmbq. It returns true
                // only when the cursor has just left an item.
                m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = m_map.nvkjn;
                return true;
            }

            // Also reached when the cursor stays on empty space and nothing was highlighted by the
            // map before.
            return false;
        }

}
}

/*
 * Handles pointer input for the XY view. It finds which X axis a drag is bound to, turns mouse
 * wheel steps into panning or zooming of axes around the pointer, hit-tests map lines and regions
 * under the pointer, and pans the view by a pixel delta from code or touch. The object found by
 * hit-testing is written to m_iaSeriesXY.m_eIntState, and FindBoundDraggableObject later reads it
 * back to choose a cursor. WheelScrolled stores the pointer position in
 * m_nullPointXY.m_nullPointValue, and the map and cursor code reads that stored hot point. Panning
 * moves m_eViewPanning from PreProcess to Process, then Post when events are raised, and finally
 * back to None, so IsViewPanning reports true only during that sequence.
 */
using LanneRen = ElvaRo.WinForms.Charting.LanneRen;
using MapRegion = ElvaRo.WinForms.Charting.Maps.Region;
using ElvaRo.RenderingDefinitions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Maps;

namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
    /// <summary>
    /// XY graph view, supporting multiple series of XY, multiple X axes and multiple Y axes.
    /// </summary>
    public partial class ViewXY : View2D
    {
        /// <summary>
        /// Asks every X axis to look for a draggable part of itself under the pointer. The last
        /// axis whose state becomes non-Null is stored as the active object. The method returns
        /// true if any axis became active, or if a series being dragged can be dropped onto some
        /// axis. The focused axis is skipped only while its state is Null.
        /// </summary>
        bool FindBoundDraggableObject(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType dragTypeToFind, bool tryChangeCursor)
        {
            // The hot point of m_nullPointXY is needed for the cursor tests below, so nothing can
            // be found without it.
            if (m_nullPointXY == null)
                return false;

            bool newFound = false;

            // These flags build up across all axes. If any axis accepts the dragged series, the
            // Hand cursor wins, even when other axes refuse the drop.
            bool showNoCursor = false;
            bool showMouseInInner = false;
            if (m_listXAxes != null)
            {
                foreach (AxisX a in m_listXAxes)
                {
                    if (m_focusedObject != a || a.m_eIntState != UserInteractiveObject.InteractionState.Null)
                    {
                        a.FindBoundDraggableObject(eventArguments, dragTypeToFind, DragSearchScope.All, true, tryChangeCursor, false);
                        // While a series is being dragged, each axis is checked as a drop target.
                        // The axis must allow series drag-drop, use the Index scale arrangement,
                        // and not already be the axis the series is dragged from.
                        if (m_iaSeriesXY.m_eIntState is SeriesBaseXY)
                        {
                            var series = m_iaSeriesXY.m_eIntState as SeriesBaseXY;
                            if (series.m_eIntState == UserInteractiveObject.InteractionState.Drag)
                            {
                                if (a.m_bAllowSeriesDragDrop && a.m_eScaleArrangement == AxisXYBase.ScaleArrangement.Index && a != series.m_axisXForDragging)
                                    showMouseInInner = true; //Can drop into this axis
                                else
                                    showNoCursor = true; //Can't drop here
                            }
                        }

                        // Axes are checked in list order, so with two active axes the later one
                        // overwrites the earlier in m_iaSeriesXY.m_eIntState.
                        if (a.m_eIntState != UserInteractiveObject.InteractionState.Null)
                        {
                            m_iaSeriesXY.m_eIntState = a;
                            newFound = true;

                            // While an axis is zooming or being dragged, the map is asked to draw
                            // its outline.
                            if (a.m_eXZoomState != AxisX.XZoomState.Null || a.m_eIntState == UserInteractiveObject.InteractionState.Drag)
                            {
                                if (m_map != null)
                                    m_map.m_bRenderMapOutline = true;
                            }
                        }
                    }
                }
            }

            if (showMouseInInner)
            {
                SetChartCursor(MouseCursors.Hand);
                newFound = true;
            }
            else if (showNoCursor)
            {
                // The cursor tests use the stored hot point, with fractions dropped by the int
                // casts.
                Double2 hotPointRelative = m_nullPointXY.m_nullPointValue;
                int hotX = (int)hotPointRelative.X;
                int hotY = (int)hotPointRelative.Y;

                // The drop-refused cursor depends on the object stored before or during the axis
                // loop. Constant lines and bands get their own cursor when the hot point is over
                // m_nullPointXY. Any other object that is being dragged gets the No cursor, except
                // a series that still allows dragging.
                if (m_iaSeriesXY.m_eIntState is ConstantLine)
                {
                    if (m_nullPointXY.IsPositionOver(hotX, hotY))
                        SetChartCursor(MouseCursors.HSplit);
                }
                else if (m_iaSeriesXY.m_eIntState is Band)
                {
                    if (m_nullPointXY.IsPositionOver(hotX, hotY))
                        (m_iaSeriesXY.m_eIntState as Band).SetProperCursor();
                }
                else if (m_iaSeriesXY.m_eIntState is UserInteractiveObject && (m_iaSeriesXY.m_eIntState as UserInteractiveObject).m_eIntState == UserInteractiveObject.InteractionState.Drag)
                {
                    if (m_iaSeriesXY.m_eIntState is SeriesBaseXY)
                    {
                        if ((m_iaSeriesXY.m_eIntState as SeriesBaseXY).m_bDisableDragging)
                            SetChartCursor(MouseCursors.No);
                    }
                    else
                        SetChartCursor(MouseCursors.No);
                }
            }

            return newFound;
        }

        /// <summary>
        /// Handles a wheel step in three stages. First comes axis-specific pan or zoom set by
        /// m_mouseWheelAction. Then the base handler runs. Last comes general wheel zooming around
        /// the pointer, set by m_mouseWheelZooming and the modifier keys. Pan and Zoom modes return
        /// as soon as the axis under the pointer has been handled.
        /// </summary>
        public override bool WheelScrolled(UserInteractiveDeviceEventArgs eventArguments, LanneRen chart)
        {
            if (m_zoomPanOptions == null || m_nullPointXY == null)
                return false;

            // The pointer position is rounded to whole pixels and stored as the hot point, so the
            // general zooming below and MapTestMouseOver work from this same position.
            PointInt viewPoint = PointIntConverter.FromViewPoint(m_nullPointXY.GetEventRelativeViewPoint(eventArguments, false), PointRounding.Default);
            m_nullPointXY.m_nullPointValue = new Double2(viewPoint.X, viewPoint.Y);

            if (m_zoomPanOptions.m_mouseWheelAction != AxisWheelAction.None)
            {
                // Pan sets both pan and allAxes, and PanAll sets only allAxes. In the same way,
                // Zoom sets zoom and allAxesZoom, and ZoomAll sets only allAxesZoom. The
                // single-axis modes act only on the axis under the pointer. The All modes act on
                // every eligible axis once the pointer is over any of them.
                bool pan = (m_zoomPanOptions.m_mouseWheelAction == AxisWheelAction.Pan);
                bool zoom = (m_zoomPanOptions.m_mouseWheelAction == AxisWheelAction.Zoom);
                bool allAxes = (m_zoomPanOptions.m_mouseWheelAction == AxisWheelAction.Pan || m_zoomPanOptions.m_mouseWheelAction == AxisWheelAction.PanAll);
                bool allAxesZoom = (m_zoomPanOptions.m_mouseWheelAction == AxisWheelAction.Zoom || m_zoomPanOptions.m_mouseWheelAction == AxisWheelAction.ZoomAll);

                int x = viewPoint.X;
                int y = viewPoint.Y;
                bool deltaPositive = (eventArguments.Delta > 0);
                bool mouseOverYAxis = false;
                // This first pass only decides whether the pointer is over any visible,
                // interactive Y axis, which the PanAll and ZoomAll cases need.
                foreach (AxisY yAxis in m_listYAxes ?? Enumerable.Empty<AxisY>())
                {
                    if (yAxis.m_bVisible && yAxis.m_bUserInteraction && yAxis.IsPositionOver(x, y))
                    {
                        mouseOverYAxis = true;
                        break;
                    }
                }

                foreach (AxisY yAxis in m_listYAxes ?? Enumerable.Empty<AxisY>())
                {
                    if (yAxis.m_bVisible && yAxis.m_bUserInteraction)
                    {
                        // Panning is tested before zooming, so in a pan mode a Y axis is never
                        // zoomed here.
                        if (allAxes && yAxis.m_bPanningEnabled)
                        {
                            if ((pan && yAxis.IsPositionOver(x, y)) || (!pan && mouseOverYAxis))
                            {
                                // The same one-step panning routine serves Y axes, because it
                                // accepts any AxisBase.
                                DoHorizontalAxisPanning(deltaPositive, yAxis);
                                m_iaSeriesXY.m_eIntState = yAxis;
                                if (pan)
                                    return true;
                            }
                        }
                        else if (allAxesZoom && yAxis.m_bZoomingEnabled)
                        {
                            if ((zoom && yAxis.IsPositionOver(x, y)) || (!zoom && mouseOverYAxis))
                            {
                                // The data value under the pointer is found from the axis's own
                                // graph segment. Zooming keeps that value at the same pixel.
                                float top, height;
                                yAxis.GetGraphSegmentTopAndHeight(out top, out height);

                                double zoomY = yAxis.CoordToValue(y, top, height);
                                DoVerticalZooming(deltaPositive, yAxis, y, zoomY, top, height);
                                m_iaSeriesXY.m_eIntState = yAxis;
                                if (zoom)
                                    return true;
                            }
                        }
                    }
                }

                // X axes get the same two passes. mouseOverXAxis is computed separately, so in
                // PanAll or ZoomAll mode a pointer over a Y axis changes all Y axes but not the X
                // axes. Also, the All modes do not return, so control continues to the base
                // handler.
                bool mouseOverXAxis = false;
                {
                    foreach (AxisX xAxis in m_listXAxes ?? Enumerable.Empty<AxisX>())
                    {
                        if (xAxis.m_bVisible && xAxis.m_bUserInteraction && xAxis.IsPositionOver(x, y))
                        {
                            mouseOverXAxis = true;
                            break;
                        }
                    }

                    foreach (AxisX xAxis in m_listXAxes ?? Enumerable.Empty<AxisX>())
                    {
                        if (xAxis.m_bVisible && xAxis.m_bUserInteraction)
                        {
                            if (allAxes && xAxis.m_bPanningEnabled)
                            {
                                if ((pan && xAxis.IsPositionOver(x, y)) || (!pan && mouseOverXAxis))
                                {
                                    DoHorizontalAxisPanning(deltaPositive, xAxis);
                                    m_iaSeriesXY.m_eIntState = xAxis;
                                    if (pan)
                                        return true;
                                }
                            }
                            else if (allAxesZoom && xAxis.m_bZoomingEnabled)
                            {
                                if ((zoom && xAxis.IsPositionOver(x, y)) || (!zoom && mouseOverXAxis))
                                {
                                    // Only the pointer's x pixel matters here, because horizontal
                                    // zooming measures the distances to the left and right plot
                                    // margins.
                                    DoHorizontalZooming(deltaPositive, xAxis, x);
                                    m_iaSeriesXY.m_eIntState = xAxis;
                                    if (zoom)
                                        return true;
                                }
                            }
                        }
                    }
                }
            }

            // Base class implementation
            base.WheelScrolled(eventArguments, chart);

            // The current modifier keys are handed to the view before the general wheel zoom reads
            // Shift and Control.
            ModifierKeys modifierKeys = m_nullPointXY.GetCurrentModifierKeys();
            SetViewXYModifierKeys(modifierKeys);
            AspectRatioPreservationMode aspectMode = this.m_zoomPanOptions.m_aspectRatio.m_aspectRatio;
            // Any aspect-ratio preservation mode other than None forces both directions to zoom
            // together further down, whatever the modifiers are.
            bool keepAspectRatio = aspectMode != AspectRatioPreservationMode.None;
            // Shift and Control only count when the zoom-pan options enable them.
            bool shiftZooming = m_zoomPanOptions.m_bShiftEnabled && 0 != (m_nullPointXY.GetCurrentModifierKeys() & ModifierKeys.Shift);
            bool ctrlZooming = m_zoomPanOptions.m_bCtrlEnabled && 0 != (m_nullPointXY.GetCurrentModifierKeys() & ModifierKeys.Control);
            // General zooming runs only when wheel zooming is configured, m_nullPointXY reports no
            // active interaction object, and the step is not zero.
            if (WheelZooming.None != m_zoomPanOptions.m_mouseWheelZooming &&
                null == m_nullPointXY.m_eIntState &&
                0 != eventArguments.Delta)
            {
                bool zoomX = !keepAspectRatio && (WheelZooming.Horizontal == m_zoomPanOptions.m_mouseWheelZooming ||
                   WheelZooming.HorizontalAndVertical == m_zoomPanOptions.m_mouseWheelZooming);

                // Control alone turns off X zoom, so only Y zooms. Shift alone turns off Y zoom.
                // With both keys or neither, the configured directions stay. For example,
                // HorizontalAndVertical plus Shift zooms X only.
                if (ctrlZooming && !shiftZooming)
                    zoomX = false;

                bool zoomY = !keepAspectRatio && (WheelZooming.Vertical == m_zoomPanOptions.m_mouseWheelZooming ||
                    WheelZooming.HorizontalAndVertical == m_zoomPanOptions.m_mouseWheelZooming);

                if (!ctrlZooming && shiftZooming)
                    zoomY = false;

                Double2 hotPointRD = m_nullPointXY.m_nullPointValue;
                PointInt hotPoint = PointIntConverter.FromViewPoint(hotPointRD, PointRounding.Default);

                if (keepAspectRatio)
                {
                    zoomX = true;
                    zoomY = true;
                }

                // Wheel zoom is skipped when no axis at all has zooming enabled.
                bool isPositionValid = HasZoomableXOrYAxis();

                if (isPositionValid)
                {
                    if (0.0 < eventArguments.Delta)
                    {
                        // The zoom factor grows with the wheel delta. For example, with
                        // m_dZoomFactor 2 and Delta 120 it is 1 + 2 × 120 / 1000 = 1.24. It is
                        // capped at 8.
                        double zoomFactor = 1.0 + m_zoomPanOptions.m_dZoomFactor * (double)eventArguments.Delta / 1000.0;
                        if (8 < zoomFactor)
                            zoomFactor = 8;

                        DoAxisWheelZooming(hotPoint, zoomFactor, zoomX, zoomY, false,
                            true);

                        // Zooming ends any panning state before the method returns.
                        m_eViewPanning = ViewPanning.None;
                        return nvjlt;
                    }
                    else if (0.0 > eventArguments.Delta)
                    {
                        // This is the mirror case for a negative delta. With m_dZoomFactor 2 and
                        // Delta -120 the factor is 0.76. With Delta -600 the formula gives -0.2,
                        // which the floor raises to 1/8.
                        double zoomFactor = 1.0 - m_zoomPanOptions.m_dZoomFactor * (double)(-eventArguments.Delta) / 1000.0;
                        if (zoomFactor < 1.0 / 8)
                            zoomFactor = 1.0 / 8;

                        DoAxisWheelZooming(hotPoint, zoomFactor, zoomX, zoomY, false,
                            true);

                        m_eViewPanning = ViewPanning.None;
                        return nvjlt;
                    }
                }
            }
            // This is reached when neither axis handling nor general zooming consumed the wheel
            // step.
            return false;
        }

        /// <summary>
        /// Checks whether any X or Y axis has zooming enabled, ignoring visibility. A null axis
        /// list counts as empty.
        /// </summary>
        private bool HasZoomableXOrYAxis()
        {
            foreach (AxisX pXAxis in m_listXAxes ?? Enumerable.Empty<AxisX>())
            {
                if (pXAxis.m_bZoomingEnabled)
                    return true;
            }
            foreach (AxisY pYAxis in m_listYAxes ?? Enumerable.Empty<AxisY>())
            {
                if (pYAxis.m_bZoomingEnabled)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Pans the given axis by one wheel step.
        /// </summary>
        private void DoHorizontalAxisPanning(bool isDeltaPositive, AxisBase a)
        {
            // A positive wheel step gives sign -1, which moves the range toward smaller values. A
            // reversed axis flips the direction so that it looks the same on screen.
            int sign = isDeltaPositive ? -1 : 1;
            if (a is AxisXYBase && (a as AxisXYBase).m_bReversed)
                sign *= -1;

            double oldMinimum;
            double oldMaximum;

            if (ScaleType.Linear == a.m_scaleType)
            {
                // The variable holds the full span, maximum minus minimum. The old range is saved
                // for SyncRange after the new range is set.
                double semispan = a.m_dMaximum - a.m_dMinimum;
                (oldMinimum, oldMaximum) = (a.m_dMinimum, a.m_dMaximum);
                double newMinimum;
                double newMaximum;
                if (a is AxisX flt && flt.IsKeepSideSpacingsEnabled())
                {
                    // With side spacings kept, the shift is 1% of the plot width in whole pixels.
                    // For example, width 1000 with 50-pixel margins gives 898, and -898 / 100
                    // truncates to -8. The new range is the value at the margins moved by that
                    // many pixels.
                    int k = sign * (m_nullPointXY.m_iWidth - m_iMarginLeft - m_iMarginRight - 2) / 100; //2 means 1 pixel from -Left and 1 from +Right
                    newMinimum = flt.MarginalCoordinateToValue(m_iMarginLeft + k);
                    newMaximum = flt.MarginalCoordinateToValue(m_nullPointXY.m_iWidth - m_iMarginRight + k);
                }
                else
                {
                    // Without side spacings, the range moves by 1% of its span. For example,
                    // 0..100 with sign -1 becomes -1..99.
                    double onePercentValue = a.m_dMinimum + sign * semispan / 100.0;
                    newMinimum = onePercentValue;
                    newMaximum = onePercentValue + semispan;
                }
                // SetRange applies the new range first, then SyncRange receives the range from
                // before the pan.
                a.SetRange(newMinimum, newMaximum);
                a.SyncRange(oldMinimum, oldMaximum);
            }
            else
            {
                // On a logarithmic scale both ends are multiplied by the log base to the power ±2.
                // For example, base 10 with sign -1 multiplies by 0.01, so 1..1000 becomes
                // 0.01..10.
                double power = Math.Pow(a.m_dLogBase, sign * 2.0);
                double newMin = a.m_dMinimum * power;
                double newMax = a.m_dMaximum * power;
                // If the new minimum would drop below m_dZeroLogClamp, only the minimum is set to
                // that clamp, and the method returns without calling SetRange or SyncRange.
                if (newMin < a.m_dZeroLogClamp)
                {
                    a.m_dMinimum = a.m_dZeroLogClamp;
                    return;
                }
                // The pan is dropped if multiplying overflowed to infinity.
                if (double.IsInfinity(newMin) || double.IsInfinity(newMax))
                    return;
                oldMinimum = a.m_dMinimum;
                oldMaximum = a.m_dMaximum;
                a.SetRange(newMin, newMax);
                a.SyncRange(oldMinimum, oldMaximum);
            }
        }

        /// <summary>
        /// Zooms an X axis around the pixel hotX so that the value under the pointer stays at the
        /// same pixel. A positive step divides the span by the zoom factor, and a negative step
        /// multiplies it. Nothing changes when the pointer's value is NaN.
        /// </summary>
        private void DoHorizontalZooming(bool isDeltaPositive, AxisX horizontalAxis, int hotX)
        {
            double zoomFactor = m_zoomPanOptions.m_dZoomFactor;
            double mouseXValue = 0.0;
            horizontalAxis.CoordToValue(hotX, out mouseXValue, true, false);

            if (ScaleType.Linear == horizontalAxis.m_scaleType)
            {
                if (!double.IsNaN(mouseXValue))
                {
                    // W is the plot width in pixels, W1 the distance from the left margin to the
                    // pointer, and W2 the distance from the pointer to the right margin.
                    int W = m_nullPointXY.m_iWidth - m_iMarginRight - m_iMarginLeft;
                    int W1 = hotX - m_iMarginLeft;
                    int W2 = m_nullPointXY.m_iWidth - m_iMarginRight - hotX;
                    if (horizontalAxis.IsKeepSideSpacingsEnabled(0))
                    {
                        // With side spacings kept, the work is done in pixels. The new width A is
                        // split in the ratio W1:W2 around the pointer, and both ends are converted
                        // back to values.
                        double A = isDeltaPositive ? 1.0 / zoomFactor * W : zoomFactor * W;
                        int oldMinimumX = (int)(hotX - A * W1 / W);
                        int oldMaximumX = (int)(hotX + A * W2 / W);
                        double minimumX;
                        double maximumX;
                        horizontalAxis.CoordToValue(oldMinimumX, out minimumX, true, false);
                        horizontalAxis.CoordToValue(oldMaximumX, out maximumX, true, false);
                        if (!double.IsNaN(minimumX) && !double.IsNaN(maximumX))
                        {
                            // The two converted ends may come out in either order, so the smaller
                            // one is passed as the minimum.
                            if (minimumX < maximumX)
                                horizontalAxis.SetRange(minimumX, maximumX);
                            else
                                horizontalAxis.SetRange(maximumX, minimumX);
                        }
                    }
                    else
                    {
                        double semispan = horizontalAxis.m_dMaximum - horizontalAxis.m_dMinimum;
                        // C is the new span. For example, 0..100 with the pointer value at 25, W
                        // 800, W1 200, W2 600 and factor 2 gives C 50 and a new range of
                        // 12.5..62.5. The value 25 stays a quarter of the way from the left.
                        double C = isDeltaPositive ? 1.0 / zoomFactor * semispan : zoomFactor * semispan;
                        // On a reversed axis the pointer's pixel distances swap sides, so W2 sets
                        // the part below the pointer value.
                        if (horizontalAxis.m_bReversed)
                            horizontalAxis.SetRange(mouseXValue - C * W2 / W, mouseXValue + C * W1 / W);
                        else
                            horizontalAxis.SetRange(mouseXValue - C * W1 / W, mouseXValue + C * W2 / W);
                    }
                }
            }
            else
            {
                if (!double.IsNaN(mouseXValue))
                {
                    int W1 = hotX - m_iMarginLeft;
                    int W2 = m_nullPointXY.m_iWidth - m_iMarginRight - hotX;

                    // On a log scale the scaled pixel distances are converted to values through
                    // the axis, so the zoom is even on screen rather than in value.
                    double A = isDeltaPositive ? 1.0 / zoomFactor : zoomFactor;
                    double B = A * W1;
                    double G = A * W2;
                    double oldMinimumX;
                    double oldMaximumX;

                    horizontalAxis.CoordToValue(hotX - (int)B, out oldMinimumX, false, false);
                    horizontalAxis.CoordToValue(hotX + (int)G, out oldMaximumX, false, false);

                    // A reversed axis returns the ends in the opposite order, so they are swapped
                    // to keep the minimum first.
                    if (!horizontalAxis.m_bReversed)
                        horizontalAxis.SetRange(oldMinimumX, oldMaximumX);
                    else
                        horizontalAxis.SetRange(oldMaximumX, oldMinimumX);
                }
            }
        }

        /// <summary>
        /// Zooms a Y axis around the pointer's y coordinate so that the value under it stays at the
        /// same height within the segment. A positive step divides the span by the zoom factor, and
        /// a negative step multiplies it.
        /// </summary>
        private void DoVerticalZooming(bool isDeltaPositive, AxisY verticalAxis, float mouseYCoordinate, double mouseYValue, float top, float height)
        {
            double zoomFactor = m_zoomPanOptions.m_dZoomFactor;
            // These are the distances from the top of the segment down to the pointer, and from
            // the pointer down to the bottom of the segment.
            double topMinusAxisPoint = mouseYCoordinate - top;
            double bottomMinusAxisPoint = top + height - mouseYCoordinate;
            if (ScaleType.Linear == verticalAxis.m_scaleType)
            {
                double semispan = verticalAxis.m_dMaximum - verticalAxis.m_dMinimum;
                // For a non-reversed axis, larger values are higher, so the distance to the bottom
                // sets the part of the span below the pointer. For example, 0..100 with height
                // 400, the pointer 100 pixels from the top at value 75, and factor 2 gives E 50
                // and a new range of 37.5..87.5.
                double E = isDeltaPositive ? 1.0 / zoomFactor * semispan : zoomFactor * semispan;

                if (!verticalAxis.m_bReversed)
                    verticalAxis.SetRange(mouseYValue - E * bottomMinusAxisPoint / height, mouseYValue + E * topMinusAxisPoint / height);
                else
                    verticalAxis.SetRange(mouseYValue - E * topMinusAxisPoint / height, mouseYValue + E * bottomMinusAxisPoint / height);
            }
            else
            {
                // On a log scale the scaled pixel offsets above and below the pointer are
                // converted through the axis, as in the horizontal case.
                double F = isDeltaPositive ? 1.0 / zoomFactor : zoomFactor;
                double G = F * topMinusAxisPoint;
                double H = F * bottomMinusAxisPoint;
                double oldMinimum, oldMaximum;

                oldMinimum = verticalAxis.CoordToValue((float)(mouseYCoordinate - G), top, height);
                oldMaximum = verticalAxis.CoordToValue((float)(mouseYCoordinate + H), top, height);

                // For a non-reversed axis, the coordinate above the pointer (oldMinimum) holds the
                // larger value, so the arguments are swapped to pass the smaller value first.
                if (!verticalAxis.m_bReversed)
                    verticalAxis.SetRange(oldMaximum, oldMinimum);
                else
                    verticalAxis.SetRange(oldMinimum, oldMaximum);
            }
        }

        /// <summary>
        /// Hit-tests the map at the stored hot point. It returns true when a map line or region is
        /// found, or when the hovered item has changed since the last call, so the caller knows to
        /// update. The found item, its layer and the fill and line visibility for the hover are
        /// written to the map.
        /// </summary>
        bool MapTestMouseOver(UserInteractiveDeviceEventArgs eventArguments)
        {
            if (m_nullPointXY == null || m_map == null)
                return false;
            MapItem pMouseOverItem = m_map.m_mouseOverMapItem;
            // The previous hover item is kept for comparison, then cleared before any early
            // return.
            m_map.m_mouseOverMapItem = null;
            Double2 hotPointRelative = m_nullPointXY.m_nullPointValue;
            int hotX = (int)hotPointRelative.X;
            int hotY = (int)hotPointRelative.Y;
            if (!m_map.m_bMouseInteraction)
                return false;
            // Points outside the plot area inside the margins never hit the map.
            if (hotX < m_iMarginLeft || hotX > m_nullPointXY.m_iWidth - m_iMarginRight ||
                hotY < m_iMarginTop || hotY > m_nullPointXY.m_iHeight - m_iMarginBottom)
                return false;
            if (m_map.m_mapType != Map.MapTypes.None)
            {
                if (nvjmi != null)
                {
                    float tx = hotX;
                    float ty = hotY;

                    // nvjmi and nvjmj are indexed in parallel by layer number mli. The code reads
                    // nvjmj entries as line arrays and nvjmi entries as region arrays. Within each
                    // layer, lines are tested before regions, and the first hit in layer order
                    // wins.
                    for (int mli = 0; mli < nvjmi.Length; ++mli)
                    {
                        if (nvjmi[mli] != null || nvjmj[mli] != null)
                        {
                            if (nvjmj[mli] != null)
                            {
                                for (int lineIndex = 0, linesLength = nvjmj[mli].Length; lineIndex < linesLength; ++lineIndex)
                                {
                                    if (nvjmj[mli][lineIndex] != null)
                                    {
                                        Line line = nvjmj[mli][lineIndex];
                                        if (line.m_points != null)
                                            for (int i = 0, l = line.m_points.Length; i < l; ++i)
                                            {
                                                // A line is hit when any of its point arrays passes
                                                // the exact point test. An item whose layer slot is
                                                // null is skipped.
                                                if (m_nullPointXY.m_rd.IsPointJustOnThis(line.m_points[i], tx, ty))
                                                    if (m_map.m_layers[mli] != null)
                                                    {
                                                        m_map.m_mouseOverMapItem = line;
                                                        m_map.m_iMouseOverMapItemLayer = mli;
                                                        m_map.m_mouseOverMapLayer = m_map.m_layers[mli];
                                                        bool fillVisible = false;
                                                        bool lineVisible = false;
                                                        // Lakes, land and other layers take fill and line
                                                        // visibility from their option sets. Rivers and
                                                        // roads never report a fill, and show a line when
                                                        // their draw style is not the default.
                                                        switch (m_map.m_mouseOverMapLayer.m_layerType)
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
                                                                lineVisible = (m_map.m_mouseOverMapLayer as LineLayer).m_lineDrawStyle != default(Map.DrawStyle);
                                                                break;
                                                            case MapLayer.LayerType.Road:
                                                                lineVisible = ((m_map.m_mouseOverMapLayer as LineLayer).m_lineDrawStyle != default(Map.DrawStyle));
                                                                break;
                                                            case MapLayer.LayerType.Other:
                                                                fillVisible = m_map.m_otherOptions.m_bFillVisible;
                                                                lineVisible = m_map.m_otherOptions.m_bShowLine;
                                                                break;
                                                        }
                                                        // An Individual draw style always makes the line
                                                        // visible, whatever the layer-type options say.
                                                        if (m_map.m_mouseOverMapLayer is RegionLayer)
                                                        {
                                                            if (((RegionLayer)m_map.m_mouseOverMapLayer).m_lineDrawStyle == Map.DrawStyle.Individual)
                                                                lineVisible = true;
                                                        }
                                                        else if (m_map.m_mouseOverMapLayer is LineLayer)
                                                        {
                                                            if (((LineLayer)m_map.m_mouseOverMapLayer).m_lineDrawStyle == Map.DrawStyle.Individual)
                                                                lineVisible = true;
                                                        }
                                                        m_map.m_mouseOverItemFillVisible = fillVisible;
                                                        m_map.m_mouseOverItemLineVisible = lineVisible;
                                                        m_iaSeriesXY.m_eIntState = line;
                                                        return true;
                                                    }
                                            }
                                    }
                                }
                            }

                            if (nvjmi[mli] != null)
                            {
                                for (int regionIndex = 0, regionsLengthL = nvjmi[mli].Length; regionIndex < regionsLengthL; ++regionIndex)
                                {
                                    MapRegion region = nvjmi[mli][regionIndex] as MapRegion;
                                    if (region != null)
                                    {
                                        // The region's overall draw bounds give a cheap first
                                        // rejection. Each bounds rectangle is then checked before
                                        // the more costly exact point test on the region outline.
                                        if (region.DrawMinX <= tx && tx <= region.DrawMaxX && region.DrawMinY <= ty && ty <= region.DrawMaxY && region.m_boundsArray != null)
                                        {
                                            for (int b = 0; b < region.m_boundsArray.Length; ++b)
                                            {
                                                RectangleRD bounds = region.m_boundsArray[b];
                                                if (bounds.Left <= tx && tx <= bounds.Right && bounds.Top <= ty && ty <= bounds.Bottom)
                                                {
                                                    if (m_nullPointXY.m_rd.IsPointJustOnThis(region.m_points, tx, ty))
                                                        if (m_map.m_layers[mli] != null)
                                                        {
                                                            m_map.m_mouseOverMapItem = region;
                                                            m_map.m_iMouseOverMapItemLayer = mli;
                                                            m_map.m_mouseOverMapLayer = m_map.m_layers[mli];
                                                            bool fillVisible = false;
                                                            bool lineVisible = false;
                                                            // Region hits set fill and line visibility the same
                                                            // way as line hits, except that river and road types
                                                            // are not listed here, so both flags start false for
                                                            // them.
                                                            switch (m_map.m_mouseOverMapLayer.m_layerType)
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
                                                            if (m_map.m_mouseOverMapLayer is RegionLayer)
                                                            {
                                                                if (((RegionLayer)m_map.m_mouseOverMapLayer).m_lineDrawStyle == Map.DrawStyle.Individual)
                                                                    lineVisible = true;
                                                            }
                                                            else if (m_map.m_mouseOverMapLayer is LineLayer)
                                                            {
                                                                if (((LineLayer)m_map.m_mouseOverMapLayer).m_lineDrawStyle == Map.DrawStyle.Individual)
                                                                    lineVisible = true;
                                                            }
                                                            m_map.m_mouseOverItemFillVisible = fillVisible;
                                                            m_map.m_mouseOverItemLineVisible = lineVisible;
                                                            m_iaSeriesXY.m_eIntState = region;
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
            // When nothing was hit but something was hovered before, null is stored as the active
            // object and true is returned, so the earlier hover can be cleared.
            if (pMouseOverItem != m_map.m_mouseOverMapItem)
            {
                m_iaSeriesXY.m_eIntState = m_map.m_mouseOverMapItem;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Reports true from the moment Pan or PanByTouch sets PreProcess until they reset the
        /// state to None.
        /// </summary>
        override internal bool IsViewPanning()
        {
            return ViewPanning.None != m_eViewPanning;
        }

        /// <summary>
        /// Pan the view with given deltaX and deltaY.
        /// </summary>
        [Description("Pan the view.")]
        public void Pan(int deltaX, int deltaY)
        {
            // A zero delta in both directions returns at once and raises no events.
            if (0 == deltaX && 0 == deltaY)
                return;

            List<AxisX> listXAxisForPanning = new List<AxisX>(1);
            List<AxisY> listYAxisForPanning = new List<AxisY>(1);

            // PanningStart fills the two lists with the axes to move. PrepareAxisForRange runs
            // during the PreProcess phase, before DragForPanning changes the ranges.
            PanningStart(listXAxisForPanning, listYAxisForPanning);
            m_eViewPanning = ViewPanning.PreProcess;
            PrepareAxisForRange();
            m_eViewPanning = ViewPanning.Process;

            // Change XY boundaries.
            DragForPanning(deltaX, deltaY, listXAxisForPanning, listYAxisForPanning, false);
            // SimulateViewChanged runs after the ranges change, whether or not the layout events
            // below are raised.
            SimulateViewChanged();

            // Call event handlers to tell that the layout parameters have changed.
            if (!nvjlu)
            {
                // The handlers receive copies of the axis lists. While nvjlu is set, neither
                // LayoutChanged nor ZoomPanFinished is raised.
                LayoutChanged(new List<AxisX>(listXAxisForPanning), new List<AxisY>(listYAxisForPanning));
                m_eViewPanning = ViewPanning.Post;
                ZoomPanFinished();
            }
            // The panning state always ends at None, even when events were skipped.
            m_eViewPanning = ViewPanning.None;

        }

        /// <summary>
        /// Pan the view by touch.
        /// </summary>
        [Description("Pan the view by touch.")]
        internal void PanByTouch(int deltaSceneSpaceBegin, int deltaSceneSpaceEnd, int deltaX, int deltaY, bool isChartScaled,
            List<AxisX> listXAxis, List<AxisY> listYAxis)
        {
            // Touch panning with axis lists from the caller. Unlike Pan, it calls neither
            // PanningStart nor PrepareAxisForRange.
            if (0 == deltaX && 0 == deltaY)
                return;

            // The scene-space positions are divided by the DPI scale to get view pixels, and the
            // gesture is ignored unless they lie over the graph area.
            if (!IsPositionOverGraphArea((int)(deltaSceneSpaceBegin / m_nullPointXY.m_dDpiScale), (int)(deltaSceneSpaceEnd / m_nullPointXY.m_dDpiScale)))
                return;

            m_eViewPanning = ViewPanning.PreProcess;
            m_eViewPanning = ViewPanning.Process;

            // Change XY boundaries.
            DragForPanning(deltaX, deltaY, listXAxis, listYAxis, true);
            SimulateViewChanged();

            // Call event handlers to tell that the layout parameters have changed.
            if (!nvjlu)
            {
                // Events follow the same rules as in Pan: copies of the lists are passed, and
                // nvjlu suppresses them.
                LayoutChanged(new List<AxisX>(listXAxis), new List<AxisY>(listYAxis));
                m_eViewPanning = ViewPanning.Post;
                ZoomPanFinished();
            }
            m_eViewPanning = ViewPanning.None;
        }

        /// <summary>
        /// Appends the axes to pan to the given lists, which it never clears, so callers pass empty
        /// lists. If nvjlf or nvjle is set, only those axes are added, whatever their panning
        /// flags. Otherwise every axis with panning enabled is added.
        /// </summary>
        internal void PanningStart(List<AxisX> listXAxisForPanning, List<AxisY> listYAxisForPanning, bool isTouch = false,
            int deltaSceneSpaceBeginForTouch = 0, int deltaSceneSpaceEndForTouch = 0)
        {
            if (isTouch)
            {
                // For touch, the begin and end scene positions are recorded before any axis is
                // collected.
                SetTouchPanningSceneSpace(deltaSceneSpaceBeginForTouch, deltaSceneSpaceEndForTouch, isTouch);
            }

            if (null != nvjlf || null != nvjle)
            {
                if (null != nvjlf)
                {
                    if (isTouch)
                    {
                        // The touch snapshot stores the current range and the touch positions, so
                        // later touch panning can work from the state at the start.
                        nvjlf.m_dRenderMinimumOld = nvjlf.m_dMinimum;
                        nvjlf.m_dRenderMaximumOld = nvjlf.m_dMaximum;
                        nvjlf.m_iRenderMarginPixelLeftOld = deltaSceneSpaceBeginForTouch;
                        nvjlf.m_iRenderMarginPixelRightOld = deltaSceneSpaceEndForTouch;
                    }

                    listXAxisForPanning.Add(nvjlf);
                }

                if (null != nvjle)
                {
                    if (isTouch)
                    {
                        nvjle.m_dRenderMinimumOld = nvjle.m_dMinimum;
                        nvjle.m_dRenderMaximumOld = nvjle.m_dMaximum;
                        nvjle.m_iRenderMarginPixelLeftOld = deltaSceneSpaceBeginForTouch;
                        nvjle.m_iRenderMarginPixelRightOld = deltaSceneSpaceEndForTouch;
                    }

                    listYAxisForPanning.Add(nvjle);
                }
            }
            else
            {
                // In this branch the touch snapshot is taken for every axis, including those with
                // panning disabled, and it also sets the scroll minimum and maximum to the current
                // range.
                foreach (AxisX xA in m_listXAxes ?? Enumerable.Empty<AxisX>())
                {
                    if (isTouch)
                    {
                        xA.m_dRenderMinimumOld = xA.m_dMinimum;
                        xA.m_dRenderMaximumOld = xA.m_dMaximum;
                        xA.m_dScrollMinimum = xA.m_dMinimum;
                        xA.m_dScrollMaximum = xA.m_dMaximum;
                        xA.m_iRenderMarginPixelLeftOld = deltaSceneSpaceBeginForTouch;
                        xA.m_iRenderMarginPixelRightOld = deltaSceneSpaceEndForTouch;
                    }

                    if (xA.m_bPanningEnabled)
                        listXAxisForPanning.Add(xA);
                }

                foreach (AxisY yA in m_listYAxes ?? Enumerable.Empty<AxisY>())
                {
                    if (isTouch)
                    {
                        yA.m_dRenderMinimumOld = yA.m_dMinimum;
                        yA.m_dRenderMaximumOld = yA.m_dMaximum;
                        yA.m_dScrollMinimum = yA.m_dMinimum;
                        yA.m_dScrollMaximum = yA.m_dMaximum;
                        yA.m_iRenderMarginPixelLeftOld = deltaSceneSpaceBeginForTouch;
                        yA.m_iRenderMarginPixelRightOld = deltaSceneSpaceEndForTouch;
                    }

                    if (yA.m_bPanningEnabled)
                        listYAxisForPanning.Add(yA);
                }
            }
        }
    }//Class
}//Namespace

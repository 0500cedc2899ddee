/*
 * Computes the on-screen zoom rectangle while the user drags, and handles Y axis pointer
 * interaction and band activation. UpdateZoomRectangle picks the zoom axes once per drag and sorts
 * the drag into zooming in, zooming out or idle. It then bounds the rectangle by rectangle zoom
 * mode, limit option and aspect ratio, and writes the bounds into m_zoomingInfo. Helper methods
 * clamp to a Y axis segment or the graph margins, or mirror the pointer about an axis zoom origin.
 * A second path turns start and stop device locations into min/max coordinates with its own origin
 * helpers and axis lookup. HandleYAxesInteraction passes device events to each Y axis and sets the
 * chart cursor during a series drag-drop.
 */
using ElvaRo.Common.InternalEnums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting.Axes;

namespace ElvaRo.WPF.Charting.Views.ViewXY
{
    /// <summary>
    /// XY graph view. Allows super-fast data visualization in XY graph.
    /// </summary>
    public partial class ViewXY : View2D
    {
        #region interactivity
        /// <summary>
        /// Returns nothing: the result is m_zoomingInfo's ZoomState, ZoomCurrent and MinX..MaxY.
        /// startX/startY is the press point and currentX/currentY the pointer. On a cancel path,
        /// ResetDragRectangle runs and the bounds keep the unclamped values.
        /// </summary>
        private void UpdateZoomRectangle(int startX, int startY, int currentX, int currentY)
        {
            // Defaults used when m_zoomPanOptions is null: both directions, no aspect ratio, no
            // limiting to the graph area.
            RectangleZoomMode zoomMode = RectangleZoomMode.HorizontalAndVertical;
            ViewAspectRatio aspectRatio = ViewAspectRatio.Off;
            bool limitInsideGraph = false;
            if (m_zoomPanOptions != null)
            {
                zoomMode = m_zoomPanOptions.m_rectangleZoomMode;
                if (m_zoomPanOptions.m_aspectRatio != null)
                {
                    aspectRatio = m_zoomPanOptions.m_aspectRatio.m_aspectRatio;
                }
                limitInsideGraph = m_zoomPanOptions.m_bRectangleZoomLimitInsideGraph;
            }
            // This block runs only while m_zoomingInfo.StartPositionSet is false, and it sets the flag. The start
            // point and the zoom axes are therefore chosen once and reused by later calls until
            // the flag is cleared.
            if (m_listXAxes != null && m_listYAxes != null && !m_zoomingInfo.StartPositionSet)
            {
				// The flag is set after Reset, so it ends up true whatever Reset does to it; later
				// calls skip this block and reuse the axes chosen here.
				m_zoomingInfo.Reset(); m_zoomingInfo.StartPositionSet = true;
                AxisY zoomYAxis = null;
                // In Layered layout the first zoom-enabled Y axis wins outright. Otherwise the
                // first zoom-enabled axis whose segment contains currentY wins; both segment ends
                // count. With segments 0–100 and 100–200 and currentY 100, the first axis is
                // chosen. If none matches, zoomYAxis stays null.
                for (int axisIndex = 0; axisIndex < m_listYAxes.Count; axisIndex++)
                {
                    if (m_listYAxes[axisIndex].m_bZoomingEnabled)
                    {
                        zoomYAxis = m_listYAxes[axisIndex];
                        if (m_axisLayout != null && m_axisLayout.m_YAxesLayout == YAxesLayout.Layered)
                        {
                            break;
                        }
                        float segmentTop, segmentHeight;
                        zoomYAxis.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
                        if (segmentTop <= currentY && currentY <= segmentTop + segmentHeight)
                        {
                            break;
                        }
                        // Cleared so an axis whose segment missed the pointer is not kept when the
                        // loop ends without a match.
                        zoomYAxis=null;
                    }
                }
                // GetZoomingXAxis prefers a visible zoom-enabled X axis and otherwise takes the
                // first zoom-enabled one; it can return null.
                AxisX zoomXAxis = GetZoomingXAxis();
				m_zoomingInfo.ZoomStart.X=startX; m_zoomingInfo.ZoomStart.Y=startY; m_zoomingInfo.XAxis=zoomXAxis; m_zoomingInfo.StartingYAxis=zoomYAxis;
            }
			// Cleared before the state and bounds below are recomputed from this call's points.
			m_zoomingInfo.ClearMinMaxValues();
            // Compares only X against the X axis zoom origin's pixel. With the origin at 300 and
            // the start at 250, a current X of 350 crosses the origin and zooms in, while 280
            // stays on the same side and zooms out. With a null XAxis this branch is skipped, the
            // X-direction rule at the end applies, and the mode check below then cancels.
            if (zoomMode == RectangleZoomMode.AboutXYZoomOrigin && m_zoomingInfo.XAxis != null)
            {
                if (startX == currentX && startY == currentY)
                {
					m_zoomingInfo.ZoomState=ZoomState.Idle;
                }
                else
                {
                    AxisX originXAxis = m_zoomingInfo.XAxis;
                    float originCoord = originXAxis.ValueToCoordPx(originXAxis.m_dZoomOrigin, false, null);
                    bool startBeforeOrigin = m_zoomingInfo.ZoomStart.X < originCoord;
                    // m_zoomingInfo.ZoomCurrent is set to the current point only after the state is
                    // chosen, so the current point itself is tested here.
                    bool endBeforeOrigin = currentX < originCoord;
                    if (startBeforeOrigin != endBeforeOrigin)
                    {
						m_zoomingInfo.ZoomState=ZoomState.ZoomingIn;
                    }
                    else
                    {
						m_zoomingInfo.ZoomState=ZoomState.ZoomingOut;
                    }
                }
            }
            else if (zoomMode == RectangleZoomMode.Vertical)
            {
                // Only Y decides here. A larger currentY than startY zooms in, a smaller one zooms
                // out, and equal Y is idle even if X moved.
                if (startY < currentY)
                {
					m_zoomingInfo.ZoomState=ZoomState.ZoomingIn;
                }
                else if (currentY < startY)
                {
					m_zoomingInfo.ZoomState=ZoomState.ZoomingOut;
                }
                else
                {
					m_zoomingInfo.ZoomState=ZoomState.Idle;
                }
            }
            else if (zoomMode == RectangleZoomMode.AboutYAxisZoomOrigin)
            {
                if (startX == currentX && startY == currentY)
                {
					m_zoomingInfo.ZoomState=ZoomState.Idle;
                }
                else
                {
                    // Falls back to the start row when no Y axis was chosen at the start of the
                    // drag.
                    int originY = startY;
                    AxisY originYAxis = m_zoomingInfo.StartingYAxis;
                    if (originYAxis != null)
                    {
                        originY = (int)originYAxis.ValueToCoordNonDPI(originYAxis.m_dZoomOrigin);
                    }
                    // Zooms in only when the pointer moved left and sits below the origin's pixel
                    // row. Start (400,200), origin row 150 and current (380,220) zoom in; any
                    // rightward move zooms out.
                    if (currentX < startX && originY < currentY)
                    {
						m_zoomingInfo.ZoomState=ZoomState.ZoomingIn;
                    }
                    else
                    {
						m_zoomingInfo.ZoomState=ZoomState.ZoomingOut;
                    }
                }
            }
            else if (startX < currentX)
            {
				m_zoomingInfo.ZoomState=ZoomState.ZoomingIn;
            }
            else if (currentX < startX)
            {
				m_zoomingInfo.ZoomState=ZoomState.ZoomingOut;
            }
            else
            {
				m_zoomingInfo.ZoomState=ZoomState.Idle;
            }
            // The sorted raw corners are stored first. The locals copied below are then narrowed
            // per mode and written back at the end.
            ChartTools.GetMinAndMaxFromValues(startX, currentX, out m_zoomingInfo.MinX, out m_zoomingInfo.MaxX);
            ChartTools.GetMinAndMaxFromValues(startY, currentY, out m_zoomingInfo.MinY, out m_zoomingInfo.MaxY);
            int minX = m_zoomingInfo.MinX;
            int maxX = m_zoomingInfo.MaxX;
            int minY = m_zoomingInfo.MinY;
            int maxY = m_zoomingInfo.MaxY;
			m_zoomingInfo.ZoomCurrent.X=currentX;
			m_zoomingInfo.ZoomCurrent.Y=currentY;
            // Every cancel path returns before the final store, so the m_zoomingInfo bounds keep the raw
            // values written just above rather than clamped ones.
            Action cancelZoom = ResetDragRectangle;
            // Each mode needs its axes: the two-axis modes need both an X and a Y axis, Horizontal
            // needs only X, Vertical needs only Y, and any other mode cancels at once.
            switch (zoomMode)
            {
                case RectangleZoomMode.HorizontalAndVertical:
                case RectangleZoomMode.AboutXAxisZoomOrigin:
                case RectangleZoomMode.AboutYAxisZoomOrigin:
                case RectangleZoomMode.AboutXYZoomOrigin:
                    if (m_zoomingInfo.XAxis == null || m_zoomingInfo.StartingYAxis == null)
                    {
                        cancelZoom.Invoke();
                        return;
                    }
                    break;
                case RectangleZoomMode.Horizontal:
                    if (m_zoomingInfo.XAxis == null)
                    {
                        cancelZoom.Invoke();
                        return;
                    }
                    break;
                case RectangleZoomMode.Vertical:
                    if (m_zoomingInfo.StartingYAxis == null)
                    {
                        cancelZoom.Invoke();
                        return;
                    }
                    break;
                default:
                    cancelZoom.Invoke();
                    return;
            }
            // Without an aspect ratio each mode bounds the rectangle separately. With one, the
            // branch further down replaces the rectangle instead.
            if (aspectRatio == ViewAspectRatio.Off)
            {
                switch (zoomMode)
                {
                    case RectangleZoomMode.HorizontalAndVertical:
                        if (limitInsideGraph)
                        {
                            // On an upward drag with limiting on, the rectangle keeps its bottom
                            // edge at startY and its current height.
                            if (currentY < startY)
                            {
                                int height = maxY - minY;
                                maxY = startY;
                                minY = maxY - height;
                            }
                            // X is limited to m_iMarginLeft - 1 through m_Chart.rbixd -
                            // m_iMarginRight - 1. Horizontal and AboutYAxisZoomOrigin use the same
                            // limits.
                            ChartTools.LimitMinAndMaxToValues(m_iMarginLeft - 1, m_Chart.rbixd - m_iMarginRight - 1, ref minX, ref maxX);
                        }
                        // Outside Layered layout the vertical clamp to the zoom axis segment runs
                        // even when limiting is off.
                        ClampZoomRectangleVertically(limitInsideGraph, ref minY, ref maxY);
                        break;
                    case RectangleZoomMode.AboutXYZoomOrigin:
                        // The || stops early, so the Y range is not computed once the X range
                        // fails; either failure cancels the zoom.
                        if (!CalculateZoomOriginRangeX(currentX, limitInsideGraph, out minX, out maxX) || !CalculateZoomOriginRangeY(currentY, limitInsideGraph, out minY, out maxY))
                        {
                            cancelZoom.Invoke();
                            return;
                        }
                        break;
                    case RectangleZoomMode.AboutXAxisZoomOrigin:
                        // X is mirrored about the X zoom origin, while Y follows the pointer
                        // within the Y axis segment.
                        if (!CalculateZoomOriginRangeX(currentX, limitInsideGraph, out minX, out maxX))
                        {
                            cancelZoom.Invoke();
                            return;
                        }
                        ClampZoomRectangleVertically(limitInsideGraph, ref minY, ref maxY);
                        break;
                    case RectangleZoomMode.AboutYAxisZoomOrigin:
                        // Y is mirrored about the Y zoom origin; X follows the pointer and is
                        // limited only when the option is on.
                        if (!CalculateZoomOriginRangeY(currentY, limitInsideGraph, out minY, out maxY))
                        {
                            cancelZoom.Invoke();
                            return;
                        }
                        if (limitInsideGraph)
                        {
                            ChartTools.LimitMinAndMaxToValues(m_iMarginLeft - 1, m_Chart.rbixd - m_iMarginRight - 1, ref minX, ref maxX);
                        }
                        break;
                    case RectangleZoomMode.Horizontal:
                        // Horizontal mode always spans the full graph height inside the top and
                        // bottom margins, so only X follows the pointer.
                        minY = m_iMarginTop + 1;
                        maxY = m_Chart.rbixc - m_iMarginBottom - 1;
                        if (limitInsideGraph)
                        {
                            ChartTools.LimitMinAndMaxToValues(m_iMarginLeft - 1, m_Chart.rbixd - m_iMarginRight - 1, ref minX, ref maxX);
                        }
                        break;
                    case RectangleZoomMode.Vertical:
                        // Vertical mode always spans the full width between the left and right
                        // margin limits, so only Y follows the pointer.
                        minX = m_iMarginLeft - 1;
                        maxX = m_Chart.rbixd - m_iMarginRight - 1;
                        ClampZoomRectangleVertically(limitInsideGraph, ref minY, ref maxY);
                        break;
                    default:
                        cancelZoom.Invoke();
                        return;
                }
            }
            else
            {
                // Reached only when an aspect ratio was read, so m_zoomPanOptions and its
                // m_aspectRatio are non-null. If either configured axis index is outside its list,
                // the raw sorted corners are stored unchanged.
                int xAxisCount = (m_listXAxes != null ? m_listXAxes.Count : 0);
                int xAxisLimit = xAxisCount;
                if ((m_zoomPanOptions.m_aspectRatio.m_iXAxisIndex < xAxisLimit && m_zoomPanOptions.m_aspectRatio.m_iXAxisIndex >= 0))
                {
                    int yAxisCount = (m_listYAxes != null ? m_listYAxes.Count : 0);
                    int yAxisLimit = yAxisCount;
                    if ((m_zoomPanOptions.m_aspectRatio.m_iYAxisIndex < yAxisLimit && m_zoomPanOptions.m_aspectRatio.m_iYAxisIndex >= 0))
                    {
                        double dataX1, dataX2, dataY2, dataY1;
                        AxisX xAxis = null;
                        AxisY yAxis = null;
                        // The pixel bounds yield the data values dataX1..dataY2 and the axes xAxis
                        // and yAxis. Each corner is then mapped back to pixels through rjsie,
                        // which takes the Y value before the X value.
                        handleRectangleZoom(minX, minY, maxX, maxY, out dataX1, out dataX2, out dataY1, out dataY2, false, out xAxis, out yAxis);
                        // Default segment is the full graph height inside the margins, replaced by
                        // the Y axis's own segment when one was returned.
                        float segmentTop = m_iMarginTop + 1;
                        float segmentHeight = m_Chart.rbixc - m_iMarginBottom - m_iMarginTop - 2;
                        if (yAxis != null)
                        {
                            yAxis.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
                        }
                        PointFloat startPoint = rjsie(dataY1, dataX1, segmentTop, segmentHeight, xAxis, yAxis);
                        PointFloat endPoint = rjsie(dataY2, dataX2, segmentTop, segmentHeight, xAxis, yAxis);
                        // The float points are truncated toward zero into the integer bounds.
                        minX = (int)startPoint.X;
                        minY = (int)startPoint.Y;
                        maxX = (int)endPoint.X;
                        maxY = (int)endPoint.Y;
                    }
                }
            }
			// Stored only on paths that did not cancel.
			m_zoomingInfo.MinX=minX; m_zoomingInfo.MinY=minY; m_zoomingInfo.MaxX=maxX; m_zoomingInfo.MaxY=maxY;
        }
        /// <summary>
        /// In the Layered layout, the rectangle is clamped to the full graph height only when
        /// limiting is on. In other layouts it is always clamped to the zoom Y axis segment,
        /// whatever the limit option. m_zoomingInfo.StartingYAxis is non-null here because every mode that calls
        /// this cancels without a Y axis.
        /// </summary>
        private void ClampZoomRectangleVertically(bool limitInsideGraph, ref int top, ref int bottom)
        {
            if (m_axisLayout != null && m_axisLayout.m_YAxesLayout == YAxesLayout.Layered)
            {
                if (limitInsideGraph)
                {
                    ChartTools.LimitMinAndMaxToValues(m_iMarginTop + 1, m_Chart.rbixc - m_iMarginBottom - 1, ref top, ref bottom);
                }
                return;
            }
            float segmentTop, segmentHeight;
            m_zoomingInfo.StartingYAxis.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
            // The segment bottom is summed in float and truncated once, so a segment at 10.6 with
            // height 50.7 limits to 10..61.
            ChartTools.LimitMinAndMaxToValues((int)segmentTop, (int)(segmentTop + segmentHeight), ref top, ref bottom);
        }
        /// <summary>
        /// Mirrors the pointer about the X axis zoom origin in data space, with halfSpan = |value −
        /// origin|. Origin 50 and pointer value 80 give 20..80. With limiting, minimum 30 shrinks
        /// halfSpan to 20 (30..70); a maximum of 60 then shrinks it to 10 (40..60). Returns false
        /// with zero bounds when the axis is null, or when limiting is on and the origin lies
        /// outside the axis range.
        /// </summary>
        private bool CalculateZoomOriginRangeX(int x, bool limitInsideGraph, out int left, out int right)
        {
            AxisX axis = m_zoomingInfo.XAxis;
            if (axis == null)
            {
                left = right = 0;
                return false;
            }
            double value;
            axis.CoordToValuePx(x, out value, false);

            double halfSpan = Math.Abs(value - axis.m_dZoomOrigin);
            if (limitInsideGraph)
            {
                if (axis.m_dZoomOrigin < axis.m_dMinimum || axis.m_dMaximum < axis.m_dZoomOrigin)
                {
                    left = right = 0;
                    return false;
                }
                if (axis.m_dZoomOrigin - halfSpan < axis.m_dMinimum)
                {
                    halfSpan = axis.m_dZoomOrigin - axis.m_dMinimum;
                }
                if (axis.m_dMaximum < axis.m_dZoomOrigin + halfSpan)
                {
                    halfSpan = axis.m_dMaximum - axis.m_dZoomOrigin;
                }
            }
            // The two data edges are converted to pixels and sorted, so left ≤ right whichever way
            // the axis runs.
            left = (int)axis.ValueToCoordPx(axis.m_dZoomOrigin - halfSpan, false, null);
            right = (int)axis.ValueToCoordPx(axis.m_dZoomOrigin + halfSpan, false, null);
            ChartTools.GetMinAndMaxFromValues(left, right, out left, out right);
            return true;
        }
        /// <summary>
        /// There is no null check here. Callers reach it only in modes that have already cancelled
        /// when m_zoomingInfo.StartingYAxis is null.
        /// </summary>
        private bool CalculateZoomOriginRangeY(int y, bool limitInsideGraph, out int top, out int bottom)
        {
            AxisY axis = m_zoomingInfo.StartingYAxis;
            double value;
            axis.CoordToValueNonDPI(y, out value);
            double halfSpan = value - axis.m_dZoomOrigin;
            if (halfSpan < 0)
            {
                halfSpan = -halfSpan;
            }
            double rangeMin = axis.m_dMinimum;
            double rangeMax = axis.m_dMaximum;
            // Clamping happens when the layout is not Layered, or is Layered with limiting on. A
            // null m_axisLayout goes to the else branch and is not clamped.
            if ((m_axisLayout != null && m_axisLayout.m_YAxesLayout == YAxesLayout.Layered && limitInsideGraph) || (m_axisLayout != null && m_axisLayout.m_YAxesLayout != YAxesLayout.Layered))
            {
                if (axis.m_dZoomOrigin < axis.m_dMinimum || axis.m_dMaximum < axis.m_dZoomOrigin)
                {
                    top = bottom = 0;
                    return false;
                }
                halfSpan = axis.m_dZoomOrigin - value;
                if (halfSpan < 0)
                {
                    halfSpan = -halfSpan;
                }
                // Origin 50, range 30..60 and value 80 give halfSpan 30. The low edge 20 is below
                // 30, so the range becomes 30..70 (mirrored from the minimum). 70 exceeds 60, so
                // it is narrowed to 40..60, keeping the origin centred.
                if (axis.m_dZoomOrigin - halfSpan < axis.m_dMinimum)
                {
                    rangeMin = axis.m_dMinimum;
                    rangeMax = axis.m_dZoomOrigin + (axis.m_dZoomOrigin - axis.m_dMinimum);
                }
                else
                {
                    rangeMin = axis.m_dZoomOrigin - halfSpan;
                    rangeMax = axis.m_dZoomOrigin + halfSpan;
                }
                if (axis.m_dMaximum < rangeMax)
                {
                    halfSpan = rangeMax - axis.m_dMaximum;
                    rangeMax = axis.m_dMaximum;
                    rangeMin = axis.m_dZoomOrigin - (rangeMax - axis.m_dZoomOrigin);
                }
            }
            else
            {
                rangeMin = axis.m_dZoomOrigin - halfSpan;
                rangeMax = axis.m_dZoomOrigin + halfSpan;
            }
            // Sorting after conversion makes top the smaller pixel whichever way the axis maps
            // values.
            top = (int)axis.ValueToCoordNonDPI(rangeMin);
            bottom = (int)axis.ValueToCoordNonDPI(rangeMax);
            ChartTools.GetMinAndMaxFromValues(top, bottom, out top, out bottom);
            return true;
        }
        /// <summary>
        /// Resizes the rectangle so width/height equals the graph area's width/height, by growing
        /// the shorter side. A 800×400 graph gives ratio 2: a 100×100 rectangle becomes 200×100,
        /// and 300×100 becomes 300×150. Returns at once when no aspect ratio is set or it is Off.
        /// </summary>
        private void ApplyAspectRatioToZoomRectangle(int startX, int startY, int endX, int endY, ref int minX, ref int maxX, ref int minY, ref int maxY)
        {
            if (m_zoomPanOptions == null || m_zoomPanOptions.m_aspectRatio == null || m_zoomPanOptions.m_aspectRatio.m_aspectRatio == ViewAspectRatio.Off)
            {
                return;
            }
            double graphWidth = m_Chart.rbixd - m_iMarginLeft - m_iMarginRight - 2;
            double graphHeight = m_Chart.rbixc - m_iMarginTop - m_iMarginBottom - 2;
            _ = m_listXAxes[m_zoomPanOptions.m_aspectRatio.m_iXAxisIndex];
            _ = m_listYAxes[m_zoomPanOptions.m_aspectRatio.m_iYAxisIndex];
            // Double division, so a zero graph height gives an infinite ratio rather than an
            // exception.
            double ratio = graphWidth / graphHeight;
            double width = maxX - minX;
            double height = maxY - minY;
            if (width < height * ratio)
            {
                width = height * ratio;
            }
            else
            {
                height = width / ratio;
            }
            // With limiting on, a rectangle larger than the graph is scaled down on both sides by
            // the same factor: first to fit the width, then to fit the height.
            if (m_zoomPanOptions.m_bRectangleZoomLimitInsideGraph)
            {
                if (graphWidth < width)
                {
                    double widthScale = graphWidth / width;
                    width = graphWidth;
                    height *= widthScale;
                }
                if (graphHeight < height)
                {
                    double heightScale = graphHeight / height;
                    height = graphHeight;
                    width *= heightScale;
                }
            }
            // About-origin places the rectangle centred on the start point. Otherwise its corner
            // stays at the start and it extends toward the end point on each axis.
            if (m_zoomPanOptions.m_bRectangleZoomAboutOrigin)
            {
                minX = startX - (int)(width / 2);
                // maxX is built from minX plus the truncated width, so the width is kept even when
                // width/2 was rounded down.
                maxX = minX + (int)width;
                minY = startY - (int)(height / 2);
                maxY = minY + (int)height;
            }
            else
            {
                if (startX < endX)
                {
                    minX = startX;
                    maxX = minX + (int)width;
                }
                else
                {
                    minX = startX - (int)width;
                    maxX = startX;
                }
                if (startY < endY)
                {
                    minY = startY;
                    maxY = minY + (int)height;
                }
                else
                {
                    maxY = startY;
                    minY = maxY - (int)height;
                }
            }
            if (m_zoomPanOptions.m_bRectangleZoomLimitInsideGraph)
            {
                // Each edge that passes its margin limit is pinned, and the rectangle is rebuilt
                // symmetric around the start with the other side from the ratio. The checks run
                // left, right, top, bottom, and a later one can overwrite an earlier one. Left
                // limit 9, startX 50 and ratio 2 give X 9..91 and Y startY ± 20.
                if (ZoomPanOptions.m_bRectangleZoomAboutOrigin)
                {
                    if (minX < m_iMarginLeft - 1)
                    {
                        minX = m_iMarginLeft - 1;
                        int leftSpan = startX - minX;
                        maxX = startX + leftSpan;
                        int leftVerticalSpan = (int)(leftSpan / ratio);
                        minY = startY - leftVerticalSpan;
                        maxY = startY + leftVerticalSpan;
                    }
                    if (m_Chart.rbixd - m_iMarginRight - 1 < maxX)
                    {
                        maxX = m_Chart.rbixd - m_iMarginRight - 1;
                        int rightSpan = maxX - startX;
                        minX = startX - rightSpan;
                        int rightVerticalSpan = (int)(rightSpan / ratio);
                        minY = startY - rightVerticalSpan;
                        maxY = startY + rightVerticalSpan;
                    }
                    if (minY < m_iMarginTop + 1)
                    {
                        minY = m_iMarginTop + 1;
                        int topSpan = startY - minY;
                        maxY = startY + topSpan;
                        int topHorizontalSpan = (int)(topSpan * ratio);
                        minX = startX - topHorizontalSpan;
                        maxX = startX + topHorizontalSpan;
                    }
                    if (m_Chart.rbixc - m_iMarginBottom - 1 < maxY)
                    {
                        maxY = m_Chart.rbixc - m_iMarginBottom - 1;
                        int bottomSpan = maxY - startY;
                        minY = startY - bottomSpan;
                        int bottomHorizontalSpan = (int)(bottomSpan * ratio);
                        minX = startX - bottomHorizontalSpan;
                        maxX = startX + bottomHorizontalSpan;
                    }
                }
                else
                {
                    // Anchored placement: the crossed edge is pinned, the start stays the opposite
                    // corner, and the other dimension is recomputed from the ratio in the
                    // direction of the end point. The checks run left, top, right, bottom.
                    if (minX < m_iMarginLeft - 1)
                    {
                        minX = m_iMarginLeft - 1;
                        maxX = startX;
                        width = maxX - minX;
                        if (endY < startY)
                        {
                            maxY = startY;
                            minY = maxY - (int)(width / ratio);
                            height = maxY - minY;
                        }
                        else
                        {
                            minY = startY;
                            maxY = minY + (int)(width / ratio);
                            height = maxY - minY;
                        }
                    }
                    if (minY < m_iMarginTop + 1)
                    {
                        minY = m_iMarginTop + 1;
                        if (endY < startY)
                        {
                            maxY = startY;
                        }
                        else
                        {
                            // On a downward drag that crossed the top limit, the bottom edge is
                            // taken from endY rather than startY.
                            maxY = endY;
                        }
                        height = maxY - minY;
                        if (endX < startX)
                        {
                            maxX = startX;
                            minX = maxX - (int)(height * ratio);
                            width = maxX - minX;
                        }
                        else
                        {
                            minX = startX;
                            maxX = minX + (int)(height * ratio);
                            width = maxX - minX;
                        }
                    }
                    if (m_Chart.rbixd - m_iMarginRight - 1 < maxX)
                    {
                        maxX = m_Chart.rbixd - m_iMarginRight - 1;
                        minX = startX;
                        width = maxX - minX;
                        if (endY < startY)
                        {
                            maxY = startY;
                            minY = (int)(maxY - width / ratio);
                        }
                        else
                        {
                            minY = startY;
                            maxY = (int)(minY + width / ratio);
                        }
                        height = maxY - minY;
                    }
                    if (m_Chart.rbixc - m_iMarginBottom - 1 < maxY)
                    {
                        maxY = m_Chart.rbixc - m_iMarginBottom - 1;
                        if (startY < endY)
                        {
                            minY = startY;
                        }
                        else
                        {
                            minY = endY;
                        }
                        height = maxY - minY;
                        if (startX < endX)
                        {
                            minX = startX;
                            maxX = (int)(minX + height * ratio);
                        }
                        else
                        {
                            maxX = startX;
                            minX = (int)(maxX - height * ratio);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Calculates the minimum and maximum coordinates of the zoom rectangle from the user interactive device locations.
        /// </summary>
        /// <returns>True if stop X is at or left of start X.</returns>
        protected bool CalculateMinMaxCoordinatesFromUserInteractiveDeviceLocation(int startX, int stopX, int startY, int stopY, out int minX, out int maxX, out int minY, out int maxY)
        {
            bool reversed = false;
            // Graph bounds sit one pixel inside each margin. They apply only when
            // m_bRectangleZoomLimitInsideGraph is set.
            int graphTop = m_iMarginTop + 1;
            int graphBottom = m_Chart.rbixc - m_iMarginBottom - 1;
            int graphLeft = m_iMarginLeft + 1;
            int graphRight = m_Chart.rbixd - m_iMarginRight - 1;
            AxisY yAxis = null;
            // reversed is set only in HorizontalAndVertical and Horizontal modes; every other mode
            // returns false.
            if (m_zoomPanOptions.m_rectangleZoomMode == RectangleZoomMode.HorizontalAndVertical)
            {
                ChartTools.GetMinAndMaxFromValues(startX, stopX, out minX, out maxX);
                reversed = (stopX <= startX);
                ChartTools.GetMinAndMaxFromValues(startY, stopY, out minY, out maxY);
                // The Y axis is looked up at startY and is used only for the segment clamp below.
                yAxis = GetZoomingYAxis(startY);
            }
            else if (m_zoomPanOptions.m_rectangleZoomMode == RectangleZoomMode.Horizontal)
            {
                ChartTools.GetMinAndMaxFromValues(startX, stopX, out minX, out maxX);
                reversed = (stopX <= startX);
                // Horizontal mode spans the full height, starting at m_iMarginTop.
                minY = m_iMarginTop;
                maxY = m_Chart.rbixc - m_iMarginBottom - 1;
            }
            else if (m_zoomPanOptions.m_rectangleZoomMode == RectangleZoomMode.Vertical)
            {
                ChartTools.GetMinAndMaxFromValues(startY, stopY, out minY, out maxY);
                yAxis = GetZoomingYAxis(startY);
                if (yAxis == null)
                {
                    // With no zoom axis at startY the rectangle collapses to zero height at minY.
                    maxY = minY;
                }
                minX = m_iMarginLeft;
                maxX = m_Chart.rbixd - m_iMarginRight - 1;
            }
            else if (m_zoomPanOptions.m_rectangleZoomMode == RectangleZoomMode.AboutXYZoomOrigin)
            {
                // Both mirrors use stopX/stopY against the axis origins; startX/startY matter only
                // when no axis is found.
                CalculateXZoomOriginRange(startX, stopX, out minX, out maxX);
                CalculateYZoomOriginRange(startY, stopY, out minY, out maxY, out yAxis);
            }
            else if (m_zoomPanOptions.m_rectangleZoomMode == RectangleZoomMode.AboutXAxisZoomOrigin)
            {
                CalculateXZoomOriginRange(startX, stopX, out minX, out maxX);
                ChartTools.GetMinAndMaxFromValues(startY, stopY, out minY, out maxY);
            }
            else if (m_zoomPanOptions.m_rectangleZoomMode == RectangleZoomMode.AboutYAxisZoomOrigin)
            {
                CalculateYZoomOriginRange(startY, stopY, out minY, out maxY, out yAxis);
                ChartTools.GetMinAndMaxFromValues(startX, stopX, out minX, out maxX);
            }
            else // Horizontal etc.
            {
                ChartTools.GetMinAndMaxFromValues(startX, stopX, out minX, out maxX);
                ChartTools.GetMinAndMaxFromValues(startY, stopY, out minY, out maxY);
            }
            // Outside Layered layout, Y is clamped to the segment of the axis found at startY.
            // Horizontal, AboutXAxisZoomOrigin and the fallback modes leave yAxis null and skip
            // this.
            if (m_axisLayout.m_YAxesLayout != YAxesLayout.Layered && yAxis != null)
            {
                float segmentTop, segmentHeight;
                yAxis.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
                if (minY < segmentTop)
                {
                    minY = (int)segmentTop;
                }
                if (segmentTop + segmentHeight < maxY)
                {
                    maxY = (int)(segmentTop + segmentHeight);
                }
            }
            // Limiting clamps every side to one pixel inside the margins.
            if (m_zoomPanOptions.m_bRectangleZoomLimitInsideGraph)
            {
                if (minX < graphLeft)
                {
                    minX = graphLeft;
                }
                if (graphRight < maxX)
                {
                    maxX = graphRight;
                }
                if (minY < graphTop)
                {
                    minY = graphTop;
                }
                if (graphBottom < maxY)
                {
                    maxY = graphBottom;
                }
            }
            return reversed;
        }
        /// <summary>
        /// Reflects stopX across the origin pixel. With the origin at 300, stopX 250 gives span 50
        /// and 250..350. stopX 340 gives span −40 and maxX 260, which is swapped to 260..340.
        /// Without a zoomable X axis it returns the sorted start and stop.
        /// </summary>
        private void CalculateXZoomOriginRange(int startX, int stopX, out int minX, out int maxX)
        {
            AxisX axis = GetZoomingXAxis();
            if (axis != null)
            {
                int originCoord = (int)axis.ValueToCoord(axis.m_dZoomOrigin, false);
                minX = stopX;
                int span = originCoord - minX;
                maxX = originCoord + span;
                if (maxX < minX)
                {
                    int swap = maxX;
                    maxX = minX;
                    minX = swap;
                }
            }
            else
            {
                ChartTools.GetMinAndMaxFromValues(startX, stopX, out minX, out maxX);
            }
        }
        /// <summary>
        /// Same reflection in Y, using the axis GetZoomingYAxis finds at startY; that axis is also
        /// returned to the caller, or null.
        /// </summary>
        private void CalculateYZoomOriginRange(int startY, int stopY, out int minY, out int maxY, out AxisY axis)
        {
            axis = GetZoomingYAxis(startY);
            if (axis != null)
            {
                int originCoord = (int)axis.ValueToCoordNonDPI(axis.m_dZoomOrigin);
                minY = stopY;
                int span = originCoord - minY;
                maxY = originCoord + span;
                if (maxY < minY)
                {
                    int swap = maxY;
                    maxY = minY;
                    minY = swap;
                }
            }
            else
            {
                ChartTools.GetMinAndMaxFromValues(startY, stopY, out minY, out maxY);
            }
        }
        /// <summary>
        /// Returns the first zoom-enabled visible X axis. Failing that, the first zoom-enabled one;
        /// null when there is none or the list is null.
        /// </summary>
        private AxisX GetZoomingXAxis()
        {
            AxisX firstZoomable = null;
            foreach (AxisX axis in m_listXAxes ?? Enumerable.Empty<AxisX>())
            {
                if (axis.m_bZoomingEnabled)
                {
                    if (axis.m_bVisible)
                    {
                        return axis;
                    }
                    if (firstZoomable == null)
                    {
                        firstZoomable = axis;
                    }
                }
            }
            return firstZoomable;
        }
        /// <summary>
        /// In Layered layout, chooses like GetZoomingXAxis. Otherwise returns the first
        /// zoom-enabled axis whose segment contains y, both ends inclusive. firstZoomable is set
        /// only in the Layered branch, so non-Layered has no fallback and returns null when no
        /// segment contains y.
        /// </summary>
        private AxisY GetZoomingYAxis(int y)
        {
            AxisY firstZoomable = null;
            foreach (AxisY axis in m_listYAxes ?? Enumerable.Empty<AxisY>())
            {
                if (axis.m_bZoomingEnabled)
                {
                    if (m_axisLayout.m_YAxesLayout == YAxesLayout.Layered)
                    {
                        if (axis.m_bVisible)
                        {
                            return axis;
                        }
                        if (firstZoomable == null)
                        {
                            firstZoomable = axis;
                        }
                    }
                    else
                    {
                        float segmentTop, segmentHeight;
                        axis.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
                        if (segmentTop <= y && y <= segmentTop + segmentHeight)
                        {
                            return axis;
                        }
                    }
                }
            }
            return firstZoomable;
        }
        /// <summary>
        /// Forwards the mouse-over state to the legend box at the series' m_iLegendBoxIndex; the
        /// index is used as the series holds it.
        /// </summary>
        private void UpdateLegendBoxSeriesState(bool state, ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY series)
        {
            if (series != null && m_listLegendBoxes != null && 0 < m_listLegendBoxes.Count)
            {
                m_listLegendBoxes[series.m_iLegendBoxIndex].RaiseSeriesTitleMouseMoveOver(state, series);
            }
        }
        /// <summary>
        /// Clamps x to m_iMarginLeft + 1 .. m_Chart.rbixd - m_iMarginRight - 1, and y likewise with
        /// the top and bottom margins. Each flag tells which edge applied; with left margin 10, x =
        /// 5 becomes 11 and sets clampedLeft. The right and bottom checks run after the left and
        /// top ones, so if the range is empty they win and both flags of the pair can be true.
        /// </summary>
        private void ClampToGraphArea(ref int x, ref int y, out bool clampedLeft, out bool clampedRight, out bool clampedTop, out bool clampedBottom)
        {
            clampedLeft = false;
            clampedRight = false;
            clampedTop = false;
            clampedBottom = false;
            if (x < m_iMarginLeft + 1)
            {
                x = m_iMarginLeft + 1;
                clampedLeft = true;
            }
            if (y < m_iMarginTop + 1)
            {
                y = m_iMarginTop + 1;
                clampedTop = true;
            }
            int right = m_Chart.rbixd - m_iMarginRight;
            int bottom = m_Chart.rbixc - m_iMarginBottom;
            if (right - 1 < x)
            {
                x = right - 1;
                clampedRight = true;
            }
            if (bottom - 1 < y)
            {
                y = bottom - 1;
                clampedBottom = true;
            }
        }
        /// <summary>
        /// The band becomes the active object when none is active, the band is resizing, or its
        /// m_bMouseOverHorizEnd flag is set. A previously active series other than the band is added to the
        /// caller's seriesToIdle list.
        /// </summary>
        private void SetBandActive(List<ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY> seriesToIdle, ElvaRo.WPF.Charting.SeriesXY.Band band, ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY series, UserInteractiveObject.InteractionState state)
        {
            if (mibMouseOn.Item == null || band.m_interactionState == UserInteractiveObject.InteractionState.Resize || band.m_bMouseOverHorizEnd)
            {
                // Only a series is queued for idling; an axis or other active object is replaced
                // without being idled here.
                if (mibMouseOn.Item != band && mibMouseOn.Item is ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY && !seriesToIdle.Contains(mibMouseOn.Item as ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY))
                {
                    seriesToIdle.Add(mibMouseOn.Item as ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY);
                }
                mibMouseOn.Item = band;
            }
            // m_mibMouseOnPrevious is never idled here, and idled bands also get m_bMouseOverHorizEnd cleared.
            foreach (ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY idleSeries in seriesToIdle)
            {
                if (idleSeries != m_mibMouseOnPrevious)
                {
                    // Each queued series is put to idle; bands also lose their horizontal-end
                    // hover flag.
                    SetInteractiveObjectToIdle(idleSeries);
                    if (idleSeries is ElvaRo.WPF.Charting.SeriesXY.Band)
                    {
                        (idleSeries as ElvaRo.WPF.Charting.SeriesXY.Band).m_bMouseOverHorizEnd = false;
                    }
                }
            }
            // The given series is idled unless it is the band or m_mibMouseOnPrevious. Its rjrdb gets state only
            // when it was not Normal.
            if (series != band && series != m_mibMouseOnPrevious)
            {
                SetInteractiveObjectToIdle(series);
                if (series.m_enumPrevState != UserInteractiveObject.InteractionState.Idle)
                {
                    series.m_enumPrevState = state;
                }
            }
        }
        /// <summary>
        /// Passes the device event to the Y axes and returns true when an axis became non-idle or a
        /// series drop is allowed. Returns false without touching the axes when m_Chart is null.
        /// Axes are visited in list order, so the last non-idle axis ends up in mibMouseOn.Item.
        /// </summary>
        private bool HandleYAxesInteraction(UserInteractiveDeviceEventArgs args, UserInteractiveDeviceEventType eventType, bool flag)
        {
            if (m_Chart == null)
            {
                return false;
            }
            bool handled = false;
            bool dropAllowed = false;
            bool dropNotAllowed = false;
            foreach (AxisY axis in m_listYAxes ?? Enumerable.Empty<AxisY>())
            {
                // An axis is skipped only when it is m_mibMouseOnPrevious and still in Normal state.
                if (!object.ReferenceEquals(m_mibMouseOnPrevious, axis) || axis.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                {
                    // Each visited axis gets PositionOverStatus.Unknown and the caller's flag; the
                    // axis resolves its own state.
                    axis.InteractiveDeviceStateChanged(args, eventType, PositionOverStatus.Unknown, true, flag, false);
                    
                    //XY graph custom cursors
                    if (mibMouseOn.Item is ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY)
                    {
                        var series = mibMouseOn.Item as ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY;
                        if (series.m_interactionState == UserInteractiveObject.InteractionState.Drag)
                        {
                            // During a series drag, each visited axis sets one of the two flags.
                            // It accepts the drop only when drag-drop is allowed, a series is over
                            // it, and it is not the series' own Y axis.
                            if (axis.m_bAllowSeriesDragDrop && axis.m_eDragDropState == AxisXYBase.DragDropState.SeriesOver && !object.ReferenceEquals(axis, series.m_axisY))
                            {
                                dropAllowed = true;
                            }
                            else
                            {
                                dropNotAllowed = true;
                            }
                        }
                    }
                    
                    if (axis.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                    {
                        // A non-idle axis takes over mibMouseOn.Item and makes the event count as
                        // handled.
                        mibMouseOn.Item = axis;
                        handled = true;
                        // m_map.rbose (the map's draw-data refresh flag) is set when the axis has grid lines or is being dragged.
                        if (axis.m_enumMouseActionState != AxisXYBase.AxisAction.Idle || axis.m_interactionState == UserInteractiveObject.InteractionState.Drag)
                        {                   
                            if (m_map != null)
                            {
                                m_map.rbose = true;
                            }
                        }
                    }
                }
            }
                
            // dropAllowed wins over dropNotAllowed: one accepting axis gives the Hand cursor even
            // if others refused.
            if (dropAllowed)
            {
                SetChartCursor(ElvaRo.WPF.Charting.MouseCursors.Hand);
                handled = true;
            }
            else if (dropNotAllowed)
            {
                // The cursor checks read mibMouseOn.Item after the loop, so an axis that became active
                // there is tested instead of the dragged series.
                Double2 position = m_Chart.rjped;
                // The stored pointer position is truncated to integer pixels for the hit tests
                // below.
                int x = (int)position.X;
                int y = (int)position.Y;
                //Support custom cursors
                if (mibMouseOn.Item is ElvaRo.WPF.Charting.SeriesXY.ConstantLine)
                {
                    if (m_Chart.IsPositionOver(x, y))
                    {
                        SetChartCursor(MouseCursors.HSplit);
                    }
                }
                else if (mibMouseOn.Item is ElvaRo.WPF.Charting.SeriesXY.Band)
                {
                    if (m_Chart.IsPositionOver(x, y))
                    {
                        (mibMouseOn.Item as ElvaRo.WPF.Charting.SeriesXY.Band).SetProperCursor();
                    }
                }
                else if (mibMouseOn.Item is UserInteractiveObject && (mibMouseOn.Item as UserInteractiveObject).m_interactionState == UserInteractiveObject.InteractionState.Drag && m_Chart.Cursor != MouseCursors.No)
                {
                    // A dragged series with dragging disabled, or any other dragged object, gets
                    // the No cursor. The whole check is skipped when the cursor is already No.
                    if(mibMouseOn.Item is ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY)
                    {
                        if ((mibMouseOn.Item as ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY).m_bDisableDragging)
                            SetChartCursor(MouseCursors.No);
                    }
                    else
                        SetChartCursor(MouseCursors.No);
                }
            }
            return handled;
        }
        #endregion
    }
}

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
{
    using System;
    using System.Collections.Generic;
    using SeriesXY;
    using Axes;
    using RenderingDefinitions;

    /// <summary>
    /// ViewXY XY graph
    /// </summary>
    public partial class ViewXY : View2D
    {

        /// <summary>
        /// Calculates the zoom rectangle from the user interactive location, following zoom mode, zoom origin and aspect ratio.
        /// </summary>
        /// <param name="startX">Rectangle start X coordinate</param>
        /// <param name="startY">Rectangle start Y coordinate</param>
        /// <param name="stopX">Rectangle stop X coordinate</param>
        /// <param name="stopY">Rectangle stop Y coordinate</param>
        private void CalculateZoomRectangle(int startX, int startY, int stopX, int stopY)
        {
            // Defaults used when m_zoomPanOptions is null: zoom in both directions, no aspect
            // ratio and no limiting to the graph. The aspect ratio stays Off unless both the
            // options and their aspect-ratio object exist, so reaching the aspect-ratio branch
            // further down implies both are non-null.
            RectangleZoomMode rectangleZoomMode = RectangleZoomMode.HorizontalAndVertical;
            ViewAspectRatio aspectRatio = ViewAspectRatio.Off;
            bool bRectangleZoomLimitInsideGraph = false;
            if (m_zoomPanOptions != null)
            {
                rectangleZoomMode = m_zoomPanOptions.m_rectangleZoomMode;
                // The aspect-ratio object may be null on its own; the ratio then stays Off while
                // the zoom mode and limit flag are still read.
                if (m_zoomPanOptions.m_aspectRatio != null)
                {
                    aspectRatio = m_zoomPanOptions.m_aspectRatio.m_aspectRatio;
                }
                bRectangleZoomLimitInsideGraph = m_zoomPanOptions.m_bRectangleZoomLimitInsideGraph;
            }

            // Declared without values; they first receive the ordered drag corners below and are
            // then overwritten per mode.
            int minX;
            int minY;
            int maxX;
            int maxY;

            // Axis selection runs only while analn.anary is false. Setting it right after
            // analn.anasa() makes the block run once per drag, so later calls keep the axes and
            // start point chosen here even if the pointer moves over another segment. If either
            // axis list is null the block is skipped and analn keeps whatever axes it already
            // held.
            if (m_listXAxes != null && m_listYAxes != null && !analn.anary)
            {
                analn.anasa();
                analn.anary = true;
                AxisY foundYAxis = null;
                // Takes the first Y axis with zooming enabled. In Layered layout the first such
                // axis wins at once; otherwise the axis is kept only if its graph segment contains
                // stopY, inclusive at both ends. Example: segments at top 10 height 100 and top
                // 120 height 100 with stopY 150 skip the first (150 > 110) and keep the second.
                for (int i = 0; i < m_listYAxes.Count; i++)
                {
                    if (m_listYAxes[i].m_bZoomingEnabled)
                    {
                        foundYAxis = m_listYAxes[i];
                        if (m_axisLayout != null && m_axisLayout.m_YAxesLayout == YAxesLayout.Layered) break;
                        float top, height;
                        foundYAxis.GetGraphSegmentTopAndHeight(out top, out height);
                        if (top <= stopY && stopY <= top + height)
                        {
                            break;
                        }
                        // Clearing the candidate lets the loop move on, and leaves foundYAxis null
                        // when no segment contains stopY. That null later makes the mode check
                        // reset the zoom for modes that need a Y axis.
                        foundYAxis = null;
                    }
                }
                // The X axis does not depend on pointer position: it is the first zoom-enabled
                // visible axis, or failing that the first zoom-enabled hidden one.
                AxisX xAxis = GetFirstValidXAxisFromUserInteractiveWork();
                // The mouse-down point is stored here and read back when the direction is decided
                // in AboutXYZoomOrigin mode.
                analn.anaru.X = startX;
                analn.anaru.Y = startY;
                analn.amysn = xAxis;
                analn.anarw = foundYAxis;
            }
            // Called on every pass, whether or not the axes were just chosen.
            analn.anarz();

            // Sets analn.anarx to one of luxvq.anarq, luxvq.anarr or luxvq.amwmd. In the plain
            // horizontal test at the end of this chain, anarq means stopX is right of startX,
            // anarr means it is left, and amwmd means there was no horizontal movement. The other
            // modes choose among the same three values by their own rules.
            if (rectangleZoomMode == RectangleZoomMode.AboutXYZoomOrigin && analn.amysn != null)
            {
                // A drag that has not moved at all gets amwmd regardless of the origin.
                if (startX == stopX && startY == stopY)
                {
                    analn.anarx = luxvq.amwmd;
                }
                else
                {
                    AxisX xAxis1 = analn.amysn;
                    // The X zoom origin's position is found with mtyav on the axis chosen at
                    // mouse-down, so the comparison below uses that axis even if the pointer is
                    // now elsewhere.
                    float zeroCoord = xAxis1.mtyav(xAxis1.m_dZoomOrigin, false); // relative to the graph
                    bool bDownIsBeforeOrigin = analn.anaru.X < zeroCoord;
                    // m_ZoomMouseUpLocation is overwritten with stopX only further down, so stopX
                    // itself is tested. The rectangle is marked right only when it and the
                    // mouse-down point lie on opposite sides of the X zoom origin's coordinate.
                    bool bUpIsBeforeOrigin = stopX < zeroCoord;
                    analn.anarx = bDownIsBeforeOrigin != bUpIsBeforeOrigin ? luxvq.anarr : luxvq.anarq;
                }
            }
            else if (rectangleZoomMode == RectangleZoomMode.Vertical)
            {
                // Vertical mode looks only at Y: a larger stopY gives anarq, a smaller one gives
                // anarr and an equal one gives amwmd, whatever X does.
                if (startY < stopY)
                {
                    analn.anarx = luxvq.anarq;
                }
                else if (stopY < startY)
                {
                    analn.anarx = luxvq.anarr;
                }
                else
                {
                    analn.anarx = luxvq.amwmd;
                }
            }
            else if (rectangleZoomMode == RectangleZoomMode.AboutYAxisZoomOrigin)
            {
                if (startX == stopX && startY == stopY)
                {
                    analn.anarx = luxvq.amwmd;
                }
                else
                {
                    // Without a Y axis the origin coordinate falls back to startY. anarr is chosen
                    // only for a leftward drag whose stop point lies below the Y origin's pixel.
                    // Example: startX 200, stopX 150, origin pixel 300 and stopY 350 give anarr,
                    // while stopY 250 gives anarq.
                    int zeroCoord = startY;
                    AxisY yAxis = analn.anarw;
                    if (yAxis != null) zeroCoord = (int)yAxis.ValueToCoordNonDPI(yAxis.m_dZoomOrigin);
                    analn.anarx = (stopX < startX && zeroCoord < stopY) ? luxvq.anarr : luxvq.anarq;
                }
            }
            else if (startX < stopX)
            {
                // Every remaining mode, and AboutXYZoomOrigin when no X axis was found, decides by
                // horizontal direction alone.
                analn.anarx = luxvq.anarq;
            }
            else if (stopX < startX)
            {
                analn.anarx = luxvq.anarr;
            }
            else
            {
                analn.anarx = luxvq.amwmd;
            }
            // The ordered corners are kept in analn and copied into the locals, so a mode that
            // does not replace an axis's bounds keeps the plain drag extent on that axis.
            ChartTools.SortPair(startX, stopX, out analn.amzjq, out analn.amzjr);
            ChartTools.SortPair(startY, stopY, out analn.anars, out analn.anart);

            minX = analn.amzjq;
            maxX = analn.amzjr;
            minY = analn.anars;
            maxY = analn.anart;

            // The current stop point is stored on every call, unlike the start point, which is
            // stored only when the axes are chosen.
            analn.anarv.X = stopX;
            analn.anarv.Y = stopY;

            // Each mode needs the axes it zooms. Returning early here lets the code below use
            // analn.amysn and analn.anarw without null checks, for example inside
            // LimitVerticalZoomRange.
            switch (rectangleZoomMode)
            {
                case RectangleZoomMode.HorizontalAndVertical:
                case RectangleZoomMode.AboutXAxisZoomOrigin:
                case RectangleZoomMode.AboutYAxisZoomOrigin:
                case RectangleZoomMode.AboutXYZoomOrigin:
                    if (analn.amysn == null || analn.anarw == null)
                    {
                        ResetZoomingState();
                        return;
                    }
                    break;
                case RectangleZoomMode.Horizontal:
                    if (analn.amysn == null)
                    {
                        ResetZoomingState();
                        return;
                    }
                    break;
                case RectangleZoomMode.Vertical:
                    if (analn.anarw == null)
                    {
                        ResetZoomingState();
                        return;
                    }
                    break;
                default:
                    ResetZoomingState();
                    return;
            }

            // With no aspect ratio, each mode rebuilds its bounds here. With an aspect ratio, the
            // bounds are instead mapped through the configured axes; if their indexes are out of
            // range, the ordered drag corners are kept unchanged.
            if (aspectRatio == ViewAspectRatio.Off)
            {
                switch (rectangleZoomMode)
                {
                    case RectangleZoomMode.AboutXYZoomOrigin:
                        // Both mirrors must succeed. Because of short-circuit evaluation, the Y
                        // mirror is not computed when the X mirror fails, and either failure
                        // abandons the zoom.
                        if (!CalculateStartAndStopCoordinatesDependingOnZoomOrigin(stopX, bRectangleZoomLimitInsideGraph, out minX, out maxX)
                            || !CalculateStartAndStopCoordinatesDependingOnYZoomOrigin(stopY, bRectangleZoomLimitInsideGraph, out minY, out maxY))
                        {
                            ResetZoomingState();
                            return;
                        }
                        break;
                    case RectangleZoomMode.AboutXAxisZoomOrigin:
                        if (!CalculateStartAndStopCoordinatesDependingOnZoomOrigin(stopX, bRectangleZoomLimitInsideGraph, out minX, out maxX))
                        {
                            ResetZoomingState();
                            return;
                        }
                        // X mirrors around the X origin while Y keeps the dragged extent, narrowed
                        // by LimitVerticalZoomRange.
                        LimitVerticalZoomRange(bRectangleZoomLimitInsideGraph, ref minY, ref maxY);
                        break;
                    case RectangleZoomMode.AboutYAxisZoomOrigin:
                        if (!CalculateStartAndStopCoordinatesDependingOnYZoomOrigin(stopY, bRectangleZoomLimitInsideGraph, out minY, out maxY))
                        {
                            ResetZoomingState();
                            return;
                        }
                        // Y comes from the mirror around the Y origin, while X keeps the dragged
                        // extent and is narrowed to the horizontal graph span only when limiting
                        // is on.
                        if (bRectangleZoomLimitInsideGraph)
                        {
                            ChartTools.NarrowRange(m_iMarginLeft - 1, m_chart.m_iClientSizeW - m_iMarginRight - 1, ref minX, ref maxX);
                        }
                        break;
                    case RectangleZoomMode.Horizontal:
                        // Horizontal mode ignores the dragged Y and spans the whole graph height.
                        // Example: client height 400, top margin 20 and bottom margin 30 give Y
                        // from 21 to 369.
                        minY = m_iMarginTop + 1;
                        maxY = m_chart.m_iClientSizeH - m_iMarginBottom - 1;
                        if (bRectangleZoomLimitInsideGraph)
                        {
                            ChartTools.NarrowRange(m_iMarginLeft - 1, m_chart.m_iClientSizeW - m_iMarginRight - 1, ref minX, ref maxX);
                        }
                        break;
                    case RectangleZoomMode.Vertical:
                        // Vertical mode ignores the dragged X and spans from one pixel left of the
                        // left margin to one pixel left of the right margin.
                        minX = m_iMarginLeft - 1;
                        maxX = m_chart.m_iClientSizeW - m_iMarginRight - 1;
                        LimitVerticalZoomRange(bRectangleZoomLimitInsideGraph, ref minY, ref maxY);
                        break;
                    case RectangleZoomMode.HorizontalAndVertical:
                        if (bRectangleZoomLimitInsideGraph)
                        {
                            // For an upward drag with limiting on, the box keeps its height diff
                            // and puts its lower edge at startY, the point where the drag began.
                            if (stopY < startY)
                            {
                                int diff = maxY - minY;
                                maxY = startY;
                                minY = maxY - diff;
                            }
                            ChartTools.NarrowRange(m_iMarginLeft - 1, m_chart.m_iClientSizeW - m_iMarginRight - 1, ref minX, ref maxX);
                        }
                        // Called even when limiting is off, because in a non-layered layout
                        // LimitVerticalZoomRange always narrows Y to the chosen axis's segment.
                        LimitVerticalZoomRange(bRectangleZoomLimitInsideGraph, ref minY, ref maxY);
                        break;
                    default:
                        ResetZoomingState();
                        return;
                }
            }
            else if (m_zoomPanOptions.m_aspectRatio.m_iXAxisIndex < (m_listXAxes != null ? m_listXAxes.Count : 0) && m_zoomPanOptions.m_aspectRatio.m_iXAxisIndex >= 0)
            {
                if (m_zoomPanOptions.m_aspectRatio.m_iYAxisIndex < (m_listYAxes != null ? m_listYAxes.Count : 0) && m_zoomPanOptions.m_aspectRatio.m_iYAxisIndex >= 0)
                {
                    double minYOnSecondYAxis, maxYOnSecondYAxis, minXOnSecondXAxis, maxXOnSecondXAxis;
                    AxisX mainAxisScaleX = null;
                    AxisY mainAxisScaleY = null;
                    // GetMinMaxValuesForAllAxes receives the current pixel bounds and supplies the
                    // four axis values, plus the main X and Y axes used to convert them back.
                    GetMinMaxValuesForAllAxes(minX, minY, maxX, maxY, out minXOnSecondXAxis, out minYOnSecondYAxis, out maxYOnSecondYAxis, out maxXOnSecondXAxis, false, out mainAxisScaleX, out mainAxisScaleY);

                    // Fallback area when no main Y axis is returned: the graph inside the margins
                    // with a one-pixel inset. Example: client height 400 and margins 20 and 30
                    // give top 21 and height 348.
                    float graphTop = m_iMarginTop + 1;
                    float graphHeight = m_chart.m_iClientSizeH - m_iMarginBottom - m_iMarginTop - 2;
                    if (mainAxisScaleY != null)
                    {
                        mainAxisScaleY.GetGraphSegmentTopAndHeight(out graphTop, out graphHeight);
                    }

                    // p2 pairs the maximum Y value with the minimum X value and supplies minX and
                    // minY. p4 pairs the maximum X value with the minimum Y value and supplies
                    // maxX and maxY. The float results are truncated to whole pixels.
                    var p2 = ValueToCoordNonDPI(maxYOnSecondYAxis, minXOnSecondXAxis, graphTop, graphHeight, mainAxisScaleX, mainAxisScaleY);
                    var p4 = ValueToCoordNonDPI(maxXOnSecondXAxis, minYOnSecondYAxis, graphTop, graphHeight, mainAxisScaleX, mainAxisScaleY);

                    minX = (int)p2.X;
                    minY = (int)p2.Y;
                    maxX = (int)p4.X;
                    maxY = (int)p4.Y;
                }
            }

            // Every path that did not return early ends here, so the analn bounds hold the result
            // of a completed calculation.
            analn.amzjq = minX;
            analn.anars = minY;
            analn.amzjr = maxX;
            analn.anart = maxY;
        }

        /// <summary>
        /// Calculates start and stop X-coordinates symmetrically around the zoom origin of the found X axis.
        /// </summary>
        /// <param name="stopX">Rectangle zoom coordinate in device space (not client space).</param>
        /// <param name="bRectangleZoomLimitInsideGraph">Keep the range inside the axis minimum and maximum.</param>
        /// <param name="minX">Minimum X which rectangle zooming will use to zoom in.</param>
        /// <param name="maxX">Maximum X which rectangle zooming will use to zoom in.</param>
        /// <returns>True if coordinates were calculated; false if no X axis was found or the zoom origin is outside the axis range.</returns>
        /// <summary>
        /// Limits the vertical zoom range to the graph or to the graph segment of the found Y axis.
        /// </summary>
        private void LimitVerticalZoomRange(bool bRectangleZoomLimitInsideGraph, ref int minY, ref int maxY)
        {
            // In Layered layout, the Y range is narrowed to the full graph height only when
            // limiting is on. In every other case, including a null m_axisLayout, it is always
            // narrowed to the segment of analn.anarw, which the caller's mode check has made
            // non-null. The segment's float top and bottom are truncated to whole pixels.
            if ((m_axisLayout != null) && (m_axisLayout.m_YAxesLayout == YAxesLayout.Layered))
            {
                if (bRectangleZoomLimitInsideGraph)
                {
                    ChartTools.NarrowRange(m_iMarginTop + 1, m_chart.m_iClientSizeH - m_iMarginBottom - 1, ref minY, ref maxY);
                }
            }
            else
            {
                float top, height;
                analn.anarw.GetGraphSegmentTopAndHeight(out top, out height);
                ChartTools.NarrowRange((int)top, (int)(top + height), ref minY, ref maxY);
            }
        }

        /// <summary>
        /// Mirrors the stop point around the X zoom origin. stopX becomes an axis value, its
        /// distance from the origin becomes diff, and the range origin ± diff is converted back to
        /// pixels with mtyav and put in order. With limiting on, the zoom fails when the origin
        /// lies outside the axis minimum and maximum, and diff shrinks so neither end crosses them.
        /// Example: minimum 0, maximum 100, origin 20 and stop value 50 give diff 30, which is cut
        /// to 20, so the range is 0 to 40.
        /// </summary>
        private bool CalculateStartAndStopCoordinatesDependingOnZoomOrigin(int stopX, bool bRectangleZoomLimitInsideGraph, out int minX, out int maxX)
        {
            AxisX axisX = analn.amysn;

            // Without an X axis the outputs are zeroed and false is returned, which makes the
            // caller reset the zoom.
            if (axisX == null)
            {
                minX = maxX = 0;
                return false;
            }

            double posFresh;
            axisX.CoordToValue(stopX, out posFresh, false, false);
            double diff = Math.Abs(posFresh - axisX.m_dZoomOrigin);

            if (bRectangleZoomLimitInsideGraph)
            {
                if (axisX.m_dZoomOrigin < axisX.m_dMinimum || axisX.m_dMaximum < axisX.m_dZoomOrigin)
                {
                    minX = maxX = 0;
                    return false;
                }

                // The lower bound is checked first and the upper bound second. Each check only
                // lowers diff, so after both the range fits inside the axis on both sides.
                if (axisX.m_dZoomOrigin - diff < axisX.m_dMinimum)
                {
                    diff = axisX.m_dZoomOrigin - axisX.m_dMinimum;
                }
                if (axisX.m_dMaximum < axisX.m_dZoomOrigin + diff)
                {
                    diff = axisX.m_dMaximum - axisX.m_dZoomOrigin;
                }
            }

            minX = (int)axisX.mtyav(axisX.m_dZoomOrigin - diff, false);
            maxX = (int)axisX.mtyav(axisX.m_dZoomOrigin + diff, false);

            // Puts the two converted ends in the same order as the other bounds, whichever value
            // converted to the smaller pixel.
            ChartTools.SortPair(minX, maxX, out minX, out maxX);

            return true;
        }
        /// <summary>
        /// Calculates start and stop Y-coordinates symmetrically around the zoom origin of the found Y axis.
        /// </summary>
        /// <param name="stopY">Rectangle zoom coordinate in device space (not client space).</param>
        /// <param name="bRectangleZoomLimitInsideGraph">Keep the range inside the axis minimum and maximum.</param>
        /// <param name="minY">Minimum Y which rectangle zooming will use to zoom in.</param>
        /// <param name="maxY">Maximum Y which rectangle zooming will use to zoom in.</param>
        /// <returns>True if coordinates were calculated; false if the zoom origin is outside the axis range.</returns>
        private bool CalculateStartAndStopCoordinatesDependingOnYZoomOrigin(int stopY, bool bRectangleZoomLimitInsideGraph, out int minY, out int maxY)
        {
            // Precondition: analn.anarw is non-null. No check is made here, and the
            // caller's mode check guarantees it.
            AxisY axisY = analn.anarw;

            double posFresh;
            axisY.CoordToValue(stopY, out posFresh, false); // the mouse pixlocation in the system from the axis
            
            // Absolute distance, in axis units, between the stop point and the Y zoom origin.
            double preDiff = posFresh - axisY.m_dZoomOrigin;
            
            if (preDiff < 0) preDiff = -preDiff;
           
            double axisMin = axisY.m_dMinimum;
            double axisMax = axisY.m_dMaximum;
 
            // The range is clamped to the axis when the layout is non-layered, or layered with
            // limiting on. With a null m_axisLayout, or layered without limiting, the else branch
            // mirrors freely and the zoom can reach past the axis minimum or maximum.
            if (
            (m_axisLayout != null && m_axisLayout.m_YAxesLayout == YAxesLayout.Layered && bRectangleZoomLimitInsideGraph)
                ||
            (m_axisLayout != null && m_axisLayout.m_YAxesLayout != YAxesLayout.Layered)
            )
            {
                // An origin outside the axis range cannot be mirrored within it, so the zoom fails
                // and the caller resets it.
                if (axisY.m_dZoomOrigin < axisY.m_dMinimum || axisY.m_dMaximum < axisY.m_dZoomOrigin)
                {
                    minY = maxY = 0;
                    return false;
                }
                
                preDiff = axisY.m_dZoomOrigin - posFresh;
                
                if (preDiff < 0) preDiff = -preDiff;
            
                // If the lower end would drop below the minimum, it is pinned there and the upper
                // end is mirrored to keep the range symmetric. Example: minimum 0, origin 10 and
                // distance 30 give 0 to 20.
                if (axisY.m_dZoomOrigin - preDiff < axisY.m_dMinimum)
                {
                    axisMin = axisY.m_dMinimum;
                    axisMax = axisY.m_dZoomOrigin + (axisY.m_dZoomOrigin - axisY.m_dMinimum);
                }
                else
                {
                    axisMin = axisY.m_dZoomOrigin - preDiff;
                    axisMax = axisY.m_dZoomOrigin + preDiff;
                }
                
                // Then, if the upper end passes the maximum, it is pinned and the lower end is
                // mirrored down. Example: maximum 100, origin 80 and distance 30 first give 50 to
                // 110, then 60 to 100.
                if (axisY.m_dMaximum < axisMax)
                {
                    preDiff = axisMax - axisY.m_dMaximum;
                    axisMax = axisY.m_dMaximum;
                    axisMin = axisY.m_dZoomOrigin - (axisMax - axisY.m_dZoomOrigin);
                }
            }
            else
            {
                axisMin = axisY.m_dZoomOrigin - preDiff;
                axisMax = axisY.m_dZoomOrigin + preDiff;
            }

            // The value range is converted to pixels, truncated and put in order.
            minY = (int)(axisY.ValueToCoordNonDPI(axisMin));
            maxY = (int)(axisY.ValueToCoordNonDPI(axisMax));
            ChartTools.SortPair(minY, maxY, out minY, out maxY);
          
            return true;
        }



        /// <summary>
        /// Adjusts zoom rectangle aspect ratio to match exactly the aspect ratio defined in zoom and pan options. 
        /// Follows values set in zoom and pan options aspect ratio.
        /// </summary>
        /// <param name="startX">Xaxis in rectangle start X</param>
        /// <param name="startY">Yaxis in rectangle start Y</param>
        /// <param name="stopX">Xaxis in rectangle start stop X</param>
        /// <param name="stopY">Yaxis in rectangle start stop Y</param>
        /// <remarks>While this function tries to calculate values which match exactly rectangle aspect ratio it isn't always possible and user might see very small differences on rectangle of desired aspect ratio.</remarks>
        private void CalculateCoordinatesAccordingToAspectRatio(int startX, int startY, int stopX, int stopY, ref int firstStartForX, ref int nextStopForX, ref int startyForNextStopX, ref int stopyForNextStopX)
        {
            // Does nothing unless the options, their aspect-ratio object and a ratio other than
            // Off are all present; otherwise the four ref bounds come back unchanged.
            if (m_zoomPanOptions != null)
            {
                if (m_zoomPanOptions.m_aspectRatio != null)
                {
                    if (m_zoomPanOptions.m_aspectRatio.m_aspectRatio != ViewAspectRatio.Off)
                    {
                        // Graph width and height inside the margins, each minus a two-pixel inset;
                        // their quotient is the ratio the box must match.
                        double fRequiredDimension = m_chart.m_iClientSizeW - m_iMarginLeft - m_iMarginRight - 2;
                        double fProvidedDimension = m_chart.m_iClientSizeH - m_iMarginTop - m_iMarginBottom - 2;
                        
                        AxisX axisX = m_listXAxes[m_zoomPanOptions.m_aspectRatio.m_iXAxisIndex];
                        AxisY axisY = m_listYAxes[m_zoomPanOptions.m_aspectRatio.m_iYAxisIndex];

                        // Example: width 600 and height 300 give aspectRatio 2, so a matching box
                        // is twice as wide as it is tall.
                        double aspectRatio = fRequiredDimension / fProvidedDimension;

                        // Size of the box as passed in through the ref bounds, not taken from the
                        // raw start and stop points.
                        double preFinalX = nextStopForX - firstStartForX;
                        double preFinalY = stopyForNextStopX - startyForNextStopX;
                        // The shorter side grows to match the ratio, so the box never shrinks at
                        // this step. Example with ratio 2: 100 by 80 becomes 160 by 80, and 200 by
                        // 50 becomes 200 by 100.
                        if (preFinalX < (preFinalY * aspectRatio))
                        {
                            preFinalX = preFinalY * aspectRatio;
                        }
                        else
                        {
                            preFinalY = preFinalX / aspectRatio;
                        }

                        // With limiting on, an oversized box is scaled down proportionally, first
                        // to fit the width and then the height. Example: a width limit of 600 and
                        // a box of 800 by 400 give factor 0.75 and a box of 600 by 300.
                        if (m_zoomPanOptions.m_bRectangleZoomLimitInsideGraph)
                        {
                            if (fRequiredDimension < preFinalX)
                            {
                                double tmp = fRequiredDimension / preFinalX;
                                preFinalX = fRequiredDimension;
                                preFinalY = preFinalY * tmp;
                            }
                            if (fProvidedDimension < preFinalY)
                            {
                                double tmp = fProvidedDimension / preFinalY;
                                preFinalY = fProvidedDimension;
                                preFinalX = preFinalX * tmp;
                            }
                        }

                        // In the about-origin case the box is centred on the start point. Example:
                        // startX 300 and width 160 give 220 to 380. Halves are truncated, so the
                        // two sides can differ by a pixel.
                        if (m_zoomPanOptions.m_bRectangleZoomAboutOrigin)
                        {
                            firstStartForX = startX - (int)(preFinalX / 2);
                            nextStopForX = firstStartForX + (int)(preFinalX);
                            startyForNextStopX = startY - (int)(preFinalY / 2);
                            stopyForNextStopX = startyForNextStopX + (int)(preFinalY);
                        }
                        else
                        {
                            // Otherwise the box is anchored at the start point and extends toward
                            // the stop point on each axis separately.
                            if (startX < stopX)
                            {
                                firstStartForX = startX;
                                nextStopForX = firstStartForX + (int)(preFinalX);
                            }
                            else
                            {
                                firstStartForX = startX - (int)(preFinalX);
                                nextStopForX = startX;
                            }
                            if (startY < stopY)
                            {
                                startyForNextStopX = startY;
                                stopyForNextStopX = startyForNextStopX + (int)(preFinalY);
                            }
                            else
                            {
                                stopyForNextStopX = startY;
                                startyForNextStopX = stopyForNextStopX - (int)(preFinalY);
                            }
                        }

                        // Edge fixes follow. Each one recomputes the box from the edge it hit, so
                        // a later fix can override an earlier one.
                        if (m_zoomPanOptions.m_bRectangleZoomLimitInsideGraph)
                        {
                            if (this.ZoomPanOptions.m_bRectangleZoomAboutOrigin)
                            {
                                // Centred case: hitting the left edge pins it, mirrors the right
                                // side around startX and derives the half-height from the
                                // half-width. Example: left margin 50 pins the edge at 49; startX
                                // 100 then gives half-width 51 and right edge 151, and ratio 2
                                // gives a half-height of 25 around startY.
                                if (firstStartForX < m_iMarginLeft - 1)
                                {
                                    firstStartForX = m_iMarginLeft - 1;
                                    int wayLeft = startX - firstStartForX;
                                    nextStopForX = startX + wayLeft;
                                    int yWayFrom_StartX = (int)(wayLeft / aspectRatio);
                                    startyForNextStopX = startY - yWayFrom_StartX;
                                    stopyForNextStopX = startY + yWayFrom_StartX;                    
                                }
                                // Right edge: same as the left edge, with the half-width measured
                                // from startX to the right limit.
                                if (m_chart.m_iClientSizeW - m_iMarginRight - 1 < nextStopForX)
                                {
                                    nextStopForX = m_chart.m_iClientSizeW - m_iMarginRight - 1;
                                    int wayRigth = nextStopForX - startX;
                                    firstStartForX = startX - wayRigth;
                                    int yWayFrom_StartX = (int)(wayRigth / aspectRatio);
                                    startyForNextStopX = startY - yWayFrom_StartX;
                                    stopyForNextStopX = startY + yWayFrom_StartX;
                                }

                                // Top edge: the half-height from startY to the top limit sets the
                                // bottom, and the half-width is that height times the ratio.
                                if (startyForNextStopX < m_iMarginTop + 1)
                                {
                                    startyForNextStopX = m_iMarginTop + 1;
                                    int wayStartY = startY - startyForNextStopX;
                                    stopyForNextStopX = startY + wayStartY;
                                    int xWayFrom_StartY = (int)(wayStartY * aspectRatio);
                                    firstStartForX = startX - xWayFrom_StartY;
                                    nextStopForX = startX + xWayFrom_StartY;
                                }
                                // Bottom edge: this is the last check, so its result is final; the
                                // return only ends the method early.
                                if (m_chart.m_iClientSizeH - m_iMarginBottom - 1 < stopyForNextStopX)
                                {
                                    stopyForNextStopX = m_chart.m_iClientSizeH - m_iMarginBottom - 1;
                                    int wayBottom = stopyForNextStopX - startY;
                                    startyForNextStopX = startY - wayBottom;
                                    int xWayFrom_StartY = (int)(wayBottom * aspectRatio);
                                    firstStartForX = startX - xWayFrom_StartY;
                                    nextStopForX = startX + xWayFrom_StartY;
                                    return;
                                }
                            }
                            else
                            {
                                // Anchored case with the left edge hit: the box runs from the left
                                // limit to startX. Its height is that width divided by the ratio,
                                // laid off from startY toward stopY.
                                if (firstStartForX < m_iMarginLeft - 1)
                                {
                                    firstStartForX = m_iMarginLeft - 1;
                                    nextStopForX = startX;
                                    preFinalX = nextStopForX - firstStartForX;
                                    if (stopY < startY)
                                    {
                                        stopyForNextStopX = startY;
                                        startyForNextStopX = stopyForNextStopX - (int)(preFinalX / aspectRatio);
                                        preFinalY = stopyForNextStopX - startyForNextStopX;
                                    }
                                    else
                                    {
                                        startyForNextStopX = startY;
                                        stopyForNextStopX = startyForNextStopX + (int)(preFinalX / aspectRatio);
                                        preFinalY = stopyForNextStopX - startyForNextStopX;
                                    }
                                }
                                // Top edge hit: the top is pinned and the bottom is startY for an
                                // upward drag or stopY otherwise. The width is the height times
                                // the ratio, laid off from startX toward stopX.
                                if (startyForNextStopX < m_iMarginTop + 1)
                                {
                                    startyForNextStopX = m_iMarginTop + 1;
                                    if (stopY < startY)
                                    {
                                        stopyForNextStopX = startY;
                                    }
                                    else
                                    {
                                        stopyForNextStopX = stopY;
                                    }
                                    preFinalY = stopyForNextStopX - startyForNextStopX;
                                    if (stopX < startX)
                                    {
                                        nextStopForX = startX;
                                        firstStartForX = nextStopForX - (int)(preFinalY * aspectRatio);
                                        preFinalX = nextStopForX - firstStartForX;
                                    }
                                    else
                                    {
                                        firstStartForX = startX;
                                        nextStopForX = firstStartForX + (int)(preFinalY * aspectRatio);
                                        preFinalX = nextStopForX - firstStartForX;
                                    }
                                }
                                // Right edge hit: the box runs from startX to the right limit, and
                                // the height derived from that width is laid off from startY
                                // toward stopY.
                                if (m_chart.m_iClientSizeW - m_iMarginRight - 1 < nextStopForX)
                                {
                                    nextStopForX = m_chart.m_iClientSizeW - m_iMarginRight - 1;
                                    firstStartForX = startX;
                                    preFinalX = nextStopForX - firstStartForX;
                                    if (stopY < startY)
                                    {
                                        stopyForNextStopX = startY;
                                        int ez = (int)(stopyForNextStopX - preFinalX / aspectRatio);
                                        startyForNextStopX = ez;
                                    }
                                    else
                                    {
                                        startyForNextStopX = startY;
                                        stopyForNextStopX = (int)(startyForNextStopX + preFinalX / aspectRatio);
                                    }
                                    preFinalY = stopyForNextStopX - startyForNextStopX;
                                }
                                // Bottom edge hit: the bottom is pinned and the top is the smaller
                                // of startY and stopY. The width is the height times the ratio,
                                // laid off from startX toward stopX, and both branches end the
                                // method.
                                if (m_chart.m_iClientSizeH - m_iMarginBottom - 1 < stopyForNextStopX)
                                {
                                    stopyForNextStopX = m_chart.m_iClientSizeH - m_iMarginBottom - 1;
                                    if (startY < stopY)
                                    {
                                        startyForNextStopX = startY;
                                    }
                                    else
                                    {
                                        startyForNextStopX = stopY;
                                    }
                                    preFinalY = stopyForNextStopX - startyForNextStopX;
                                    if (startX < stopX)
                                    {
                                        firstStartForX = startX;
                                        nextStopForX = (int)(firstStartForX + preFinalY * aspectRatio);
                                        return;
                                    }
                                    else
                                    {
                                        nextStopForX = startX;
                                        firstStartForX = (int)(nextStopForX - preFinalY * aspectRatio);
                                        return;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Normalizes and modifies minX, maxX, minY and maxY coordinates based on zoom options.
        /// </summary>
        /// <param name="startX">Rectangle zoom coordinate in device space (not client space).</param>
        /// <param name="stopX">Rectangle zoom coordinate in device space (not client space).</param>
        /// <param name="startY">Rectangle zoom coordinate in device space (not client space).</param>
        /// <param name="stopY">Rectangle zoom coordinate in device space (not client space).</param>
        /// <returns>True if the stop X coordinate is not right of the start X coordinate in horizontal zoom modes.</returns>
        protected bool CalculateMinMaxCoordinatesFromUserInteractiveDeviceLocation(int startX, int stopX, int startY, int stopY, out int minX, out int maxX, out int minY, out int maxY)
        {
            // Uses m_zoomPanOptions and m_axisLayout without null checks, so both must be set. The
            // returned flag is set only in HorizontalAndVertical and Horizontal modes, and it is
            // also true when stopX equals startX.
            bool bStopBeforeStart = false;
            // Inclusive graph bounds, one pixel inside each margin, used only when limiting is on.
            int graphTop = m_iMarginTop + 1;
            int graphBottom = m_chart.m_iClientSizeH - m_iMarginBottom - 1;
            int graphLeft = m_iMarginLeft + 1;
            int graphRight = m_chart.m_iClientSizeW - m_iMarginRight - 1;
            AxisY foundYAxis = null;

            if (m_zoomPanOptions.m_rectangleZoomMode == RectangleZoomMode.HorizontalAndVertical)
            {
                ChartTools.SortPair(startX, stopX, out minX, out maxX);
                bStopBeforeStart = stopX <= startX;
                ChartTools.SortPair(startY, stopY, out minY, out maxY);
                // The Y axis is looked up at startY and can be used below to keep Y inside its
                // segment.
                foundYAxis = GetFirstValidYAxisFromUserInteractiveWork(startY);
            }
            else if (m_zoomPanOptions.m_rectangleZoomMode == RectangleZoomMode.Horizontal)
            {
                ChartTools.SortPair(startX, stopX, out minX, out maxX);
                bStopBeforeStart = stopX <= startX;
                // Horizontal mode spans Y from the top margin itself to one pixel above the bottom
                // margin. No Y axis is looked up, so no segment clamp follows.
                minY = m_iMarginTop;
                maxY = m_chart.m_iClientSizeH - m_iMarginBottom - 1;
            }
            else if (m_zoomPanOptions.m_rectangleZoomMode == RectangleZoomMode.Vertical)
            {
                ChartTools.SortPair(startY, stopY, out minY, out maxY);
                foundYAxis = GetFirstValidYAxisFromUserInteractiveWork(startY);
                // With no Y axis under startY, the vertical extent collapses to zero height.
                if (foundYAxis == null)
                {
                    maxY = minY;
                }
                minX = m_iMarginLeft;
                maxX = m_chart.m_iClientSizeW - m_iMarginRight - 1;
            }
            else if (m_zoomPanOptions.m_rectangleZoomMode == RectangleZoomMode.AboutXYZoomOrigin)
            {
                // Each coordinate is mirrored around its own axis's zoom origin; the Y mirror also
                // returns the Y axis used for the segment clamp.
                MirrorAroundZoomOrigin(startX, stopX, out minX, out maxX);
                MirrorAroundZoomOrigin(startY, stopY, out minY, out maxY, out foundYAxis);
            }
            else if (m_zoomPanOptions.m_rectangleZoomMode == RectangleZoomMode.AboutXAxisZoomOrigin)
            {
                MirrorAroundZoomOrigin(startX, stopX, out minX, out maxX);
                ChartTools.SortPair(startY, stopY, out minY, out maxY);
            }
            else if (m_zoomPanOptions.m_rectangleZoomMode == RectangleZoomMode.AboutYAxisZoomOrigin)
            {
                MirrorAroundZoomOrigin(startY, stopY, out minY, out maxY, out foundYAxis);
                ChartTools.SortPair(startX, stopX, out minX, out maxX);
            }
            else
            {
                // Modes not listed keep the plain ordered drag corners.
                ChartTools.SortPair(startX, stopX, out minX, out maxX);
                ChartTools.SortPair(startY, stopY, out minY, out maxY);
            }

            // In a non-layered layout, Y is kept inside the found axis's segment, with the float
            // edges truncated. Example: a segment with top 100 and height 200 turns Y 80 to 350
            // into 100 to 300.
            if (m_axisLayout.m_YAxesLayout != YAxesLayout.Layered && foundYAxis != null)
            {
                float top, height;
                foundYAxis.GetGraphSegmentTopAndHeight(out top, out height);
                if (minY < top) minY = (int)top;
                if (top + height < maxY) maxY = (int)(top + height);
            }

            // Limiting clamps each bound on its own against the matching graph edge.
            if (m_zoomPanOptions.m_bRectangleZoomLimitInsideGraph)
            {
                if (minX < graphLeft) minX = graphLeft;
                if (graphRight < maxX) maxX = graphRight;
                if (minY < graphTop) minY = graphTop;
                if (graphBottom < maxY) maxY = graphBottom;
            }

            return bStopBeforeStart;
        }

        /// <summary>
        /// Only stopValue is mirrored: its distance to the X origin's pixel is laid off on the
        /// other side. startValue is used only when no X axis exists. Example: origin pixel 300 and
        /// stop 250 give 250 to 350; stop 380 gives 220, which is swapped into 220 to 380. This
        /// version uses ValueToCoord, while the Y version uses ValueToCoordNonDPI.
        /// </summary>
        private void MirrorAroundZoomOrigin(int startValue, int stopValue, out int firstStartValue, out int nextStopValue)
        {
            AxisX axisX = GetFirstValidXAxisFromUserInteractiveWork();
            if (axisX != null)
            {
                int AroundValue = (int)axisX.ValueToCoord(axisX.m_dZoomOrigin, false);

                firstStartValue = stopValue;
                int diff = AroundValue - firstStartValue;
                nextStopValue = AroundValue + diff;
           
                if (nextStopValue < firstStartValue)
                {
                    int temp = nextStopValue;
                    nextStopValue = firstStartValue;
                    firstStartValue = temp;
                }
            }
            else
            {
                ChartTools.SortPair(startValue, stopValue, out firstStartValue, out nextStopValue);
            }
        }

        /// <summary>
        /// Y twin of the mirror: the Y axis is chosen at startValue and returned to the caller, the
        /// origin's pixel comes from ValueToCoordNonDPI, and stopValue is mirrored across it. With
        /// no axis, the plain ordered pair is returned.
        /// </summary>
        private void MirrorAroundZoomOrigin(int startValue, int stopValue, out int firstStartValue, out int nextStopValue, out AxisY yAxisPreRendering)
        {
            yAxisPreRendering = GetFirstValidYAxisFromUserInteractiveWork(startValue);
            if (yAxisPreRendering != null)
            {
                int nAroundValue = (int)yAxisPreRendering.ValueToCoordNonDPI(yAxisPreRendering.m_dZoomOrigin);

                firstStartValue = stopValue;
                int diff = nAroundValue - firstStartValue;
                nextStopValue = nAroundValue + diff;

                if (nextStopValue < firstStartValue)
                {
                    int temp = nextStopValue;
                    nextStopValue = firstStartValue;
                    firstStartValue = temp;
                }
            }
            else
            {
                ChartTools.SortPair(startValue, stopValue, out firstStartValue, out nextStopValue);
            }
        }

        /// <summary>
        /// Gets registered X axes and returns reference to first valid one or null.
        /// </summary>
        /// <returns>First found valid X axis or null if currently there are no axes available.</returns>
        private AxisX GetFirstValidXAxisFromUserInteractiveWork()
        {
            // Visibility is preferred but not required: a hidden zoom-enabled axis is returned
            // only if no visible one exists. A null list is treated as empty, which gives null.
            AxisX xAxisToReturnIfVisibleIsNotFound = null;
            IList<AxisX> xAxes = m_listXAxes;
            foreach (AxisX xAxis in xAxes ?? Array.Empty<AxisX>())
            {
                if (xAxis.m_bZoomingEnabled)
                {
                    if (xAxis.m_bVisible)
                    {
                        return xAxis;
                    }
                    else
                    {
                        if (xAxisToReturnIfVisibleIsNotFound == null)
                        {
                            xAxisToReturnIfVisibleIsNotFound = xAxis;
                        }
                    }
                }
            }
            return xAxisToReturnIfVisibleIsNotFound;
        }

        /// <summary>
        /// In Layered layout the choice follows visibility, as in the X version. Otherwise only
        /// position matters: the first zoom-enabled axis whose segment contains Yplace, inclusive,
        /// is returned and visibility is ignored. In that layout the fallback is never filled, so
        /// no match gives null. m_axisLayout is read for each zoom-enabled axis and must be set.
        /// </summary>
        private AxisY GetFirstValidYAxisFromUserInteractiveWork(int Yplace)
        {
            AxisY yAxisToReturnIfVisibleIsNotFound = null;
            IList<AxisY> yAxes = m_listYAxes;
            foreach (AxisY yAxis in yAxes ?? Array.Empty<AxisY>())
            {
                if (yAxis.m_bZoomingEnabled)
                {
                    if (m_axisLayout.m_YAxesLayout == YAxesLayout.Layered)
                    {
                        if (yAxis.m_bVisible)
                        {
                            return yAxis;
                        }
                        else
                        {
                            if (yAxisToReturnIfVisibleIsNotFound == null)
                            {
                                yAxisToReturnIfVisibleIsNotFound = yAxis;
                            }
                        }
                    }
                    else
                    {
                        float top, height;

                        yAxis.GetGraphSegmentTopAndHeight(out top, out height);

                        if (top <= Yplace && Yplace <= top + height)
                        {
                            return yAxis;
                        }
                    }
                }
            }
            return yAxisToReturnIfVisibleIsNotFound;
        }

        private void ShowAxisValuesAtLegendBox(bool bMouseDown, SeriesBaseXY refSeriesForLegend)
        {
            // Forwards the pointer state to the legend box at the series' m_iLegendBoxIndex. Only
            // a null or empty list is screened out, so that index must lie within the list.
            if (refSeriesForLegend != null)
            {
                if (m_listLegendBoxes != null && 0 < m_listLegendBoxes.Count)
                {
                    m_listLegendBoxes[refSeriesForLegend.m_iLegendBoxIndex].HandleSeriesTitleMouseMoveOver(bMouseDown, refSeriesForLegend);
                }
            }
        }

        /// <summary>
        /// Restricts a point to the draw area inside the margins.
        /// </summary>
        /// <param name="x">X coordinate, this value will be modified according to marginal restrictions.</param>
        /// <param name="y">Y coordinate, this value will be modified according to marginal restrictions.</param>
        /// <param name="OutLeft">True if the point was left of the draw area.</param>
        /// <param name="OutRight">True if the point was right of the draw area.</param>
        /// <param name="OutTop">True if the point was above the draw area.</param>
        /// <param name="OutBottom">True if the point was below the draw area.</param>
        private void SetupDrawAreaRestrictions(ref int x, ref int y, out Boolean OutLeft, out Boolean OutRight, out Boolean OutTop, out Boolean OutBottom)
        {
            // The flags are cleared first so they report only this call. The allowed range is
            // inclusive, one pixel inside each margin. Example: left margin 40 and x 10 give x 41
            // with OutLeft true; client width 800, right margin 20 and x 790 give x 779 with
            // OutRight true.
            OutLeft = OutRight = OutTop = OutBottom = false;
            if (x < m_iMarginLeft + 1)
            {
                x = m_iMarginLeft + 1;
                OutLeft = true;
            }

            if (y < m_iMarginTop + 1)
            {
                y = m_iMarginTop + 1;
                OutTop = true;
            }

            int drawWidth = m_chart.m_iClientSizeW - m_iMarginRight;
            int drawHeight = m_chart.m_iClientSizeH - m_iMarginBottom;
            if (drawWidth - 1 < x)
            {
                x = drawWidth - 1;
                OutRight = true;
            }

            if (drawHeight - 1 < y)
            {
                y = drawHeight - 1;
                OutBottom = true;
            }
        }

        // ViewXY_Events_5 calls this as HandleDeviceMoveActionForBand.
        /// <summary>
        /// Sets series to idle and makes the given band the user interacted object.
        /// </summary>
        /// <param name="seriesList"></param>
        /// <param name="bandToBeSelected"></param>
        /// <param name="seriesToBeSelected"></param>
        /// <param name="SelectedStateForSeries"></param>
        private void SetUserInteractiveSeriesToIdle(List<SeriesBaseXY> seriesList, Band bandToBeSelected, SeriesBaseXY seriesToBeSelected, UserInteractiveObject.InteractionState SelectedStateForSeries)
        {
            // The band becomes the moused item when nothing is moused, when the band is resizing,
            // or when the pointer is over its resize edge. A series that was moused before is
            // added to seriesList so the loop below idles it; the caller's list is changed in
            // place.
            if (m_mousedObject.Item == null ||
                bandToBeSelected.m_interactionState == UserInteractiveObject.InteractionState.Resize ||
                bandToBeSelected.m_bMouseOverResizeEdge)
            {
                if (m_mousedObject.Item != bandToBeSelected)
                {
                    if (m_mousedObject.Item is SeriesBaseXY && !seriesList.Contains(m_mousedObject.Item as SeriesBaseXY))
                        seriesList.Add(m_mousedObject.Item as SeriesBaseXY);
                }
                m_mousedObject.Item = bandToBeSelected;
            }

            // Every listed series except m_prevMousedObject is set idle, and bands also have their
            // resize-edge flag cleared.
            foreach (SeriesBaseXY series in seriesList)
            {
                if (series != m_prevMousedObject)
                {
                    ViewBase.SetInteractiveObjectToIdle(series);
                    if (series is Band)
                    {
                        (series as Band).m_bMouseOverResizeEdge = false;
                    }
                }
            }

            // The series to be selected is idled unless it is the band or the previously moused
            // object. If its previous state is then not Idle, that state is replaced with
            // SelectedStateForSeries.
            if (seriesToBeSelected != bandToBeSelected && seriesToBeSelected != m_prevMousedObject)
            {
                ViewBase.SetInteractiveObjectToIdle(seriesToBeSelected);
                if (seriesToBeSelected.m_enumPrevState != UserInteractiveObject.InteractionState.Idle)
                    seriesToBeSelected.m_enumPrevState = SelectedStateForSeries;
            }
        }
        // ViewXY_Events_5 calls this as HandleDeviceMoveActionForAxisScroll; it is the Y twin of HandleXAxesMouseInteraction
        // (ViewXY.WheelAndPan).
        private bool ProcessAxesUserInteraction(UserInteractiveDeviceEventArgs args, UserInteractiveDeviceEventType mouseInteraction, bool setInteractiveObject)
        {
            // Without a chart nothing is processed and the result is false.
            if (m_chart == null)
            {
                return false;
            }

            bool retVal = false;
            bool isSeriesDragging = false;
            bool newIsChartDragging = false;

            IList<AxisY> yAxes = m_listYAxes;
            // An axis is skipped only when it is the previously moused object and idle; every
            // other axis receives the event.
            foreach (AxisY axisForGraphSegment in yAxes ?? Array.Empty<AxisY>())
            {
                if ((m_prevMousedObject != axisForGraphSegment || axisForGraphSegment.m_interactionState != UserInteractiveObject.InteractionState.Idle))
                {
                    axisForGraphSegment.InteractiveDeviceStateChanged(args, mouseInteraction, global::ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, true, setInteractiveObject, false);

                    // While a series is being dragged, each visited axis votes. An axis that
                    // accepts drops, has RectLine overlap and is not the series' own Y axis marks
                    // a series drag; any other axis marks a chart drag. Once an axis becomes the
                    // moused item, later axes no longer see the series.
                    if (m_mousedObject.Item is SeriesBaseXY)
                    {
                        SeriesBaseXY baseXY = m_mousedObject.Item as SeriesBaseXY;

                        if (baseXY.m_interactionState == UserInteractiveObject.InteractionState.Drag)
                        {
                            if (axisForGraphSegment.m_bAllowSeriesDragDrop && axisForGraphSegment.m_eOverlapState == AxisXYBase.OverlapState.RectLine && axisForGraphSegment != baseXY.m_axisY)
                            {
                                isSeriesDragging = true;
                            }
                            else
                            {
                                newIsChartDragging = true;
                            }
                        }
                    }

                    // A non-idle axis takes over as the moused item and makes the result true; if
                    // several are non-idle, the last one in the list wins. The map is asked to
                    // refresh its draw data when the axis has an action or is being dragged.
                    if (axisForGraphSegment.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                    {
                        m_mousedObject.Item = axisForGraphSegment;

                        retVal = true;

                        if (axisForGraphSegment.m_enumMouseActionState != AxisXYBase.AxisAction.None || axisForGraphSegment.m_interactionState == UserInteractiveObject.InteractionState.Drag)
                        {
                            if (m_map != null)
                            {
                                m_map.m_bRefreshDrawData = true;
                            }
                        }
                    }
                }
            }

            // A series drag onto another axis outranks a chart drag: the hand cursor is shown and
            // the result is true.
            if (isSeriesDragging)
            {
                SetChartCursor(MouseCursors.Hand);
                retVal = true;
            }
            else
            {
                if (newIsChartDragging)
                {
                    // Pointer coordinates are truncated to whole pixels for the hit test.
                    Double2 loc = m_chart.m_d2UserInteractiveDeviceEventCoord;

                    int userInteractivename = (int)loc.X;
                    int UserInteractiveValue = (int)loc.Y;

                    // Constant lines get the horizontal split cursor and bands their own cursor,
                    // but only while the pointer is over the chart.
                    if (m_mousedObject.Item is ConstantLine)
                    {
                        if (m_chart.IsPositionOver(userInteractivename, UserInteractiveValue))
                        {
                            SetChartCursor(MouseCursors.HSplit);
                        }
                    }
                    else if (m_mousedObject.Item is Band)
                    {
                        if (m_chart.IsPositionOver(userInteractivename, UserInteractiveValue))
                            (m_mousedObject.Item as Band).SetProperCursor();
                    }
                    else
                    {
                        UserInteractiveObject userInetractive = m_mousedObject.Item as UserInteractiveObject;

                        // Any other dragged object gets the No cursor unless it already has it.
                        // The exception is a series that allows dragging, which keeps its current
                        // cursor.
                        if (userInetractive != null && userInetractive.m_interactionState == UserInteractiveObject.InteractionState.Drag &&
                            m_chart.Cursor != MouseCursors.No)
                        {
                            if (userInetractive is SeriesBaseXY)
                            {
                                if ((userInetractive as SeriesBaseXY).m_bDisableDragging)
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
            }
            // True when any axis left the idle state or a series drag onto another axis was
            // detected.
            return retVal;
        }


    }
}

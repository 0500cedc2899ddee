// Out of the build: first-commit members of ViewXY.4.cs, kept verbatim. Uncalled (no caller in 015-018 under this or any name found); written on members declared nowhere.


namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
{
	public partial class ViewXY
	{
        /// <summary>
        /// Sets series to idle and makes the given band the user interacted object.
        /// </summary>
        /// <param name="seriesList"></param>
        /// <param name="bandToBeSelected"></param>
        /// <param name="seriesToBeSelected"></param>
        /// <param name="SelectedStateForSeries"></param>
        private void SetUserInteractiveSeriesToIdle(List<SeriesBaseXY> seriesList, Band bandToBeSelected, SeriesBaseXY seriesToBeSelected, UserInteractiveObject.InteractionState SelectedStateForSeries)
        {
            // The band becomes the interacted object when nothing is interacted with yet, or when
            // the band is resizing or selected. In the second and third cases bandToBeSelected
            // must be non-null.
            if (m_userInteraction.m_UserInteractedObject == null ||
                bandToBeSelected.m_eInteractionState == UserInteractiveObject.InteractionState.Resize ||
                bandToBeSelected.bBandSelected)
            {
                if (m_userInteraction.m_UserInteractedObject != bandToBeSelected)
                {
                    // A previously interacted series is added to seriesList, which belongs to the
                    // caller, so the loop below idles it too.
                    if (m_userInteraction.m_UserInteractedObject is SeriesBaseXY && !seriesList.Contains(m_userInteraction.m_UserInteractedObject as SeriesBaseXY))
                        seriesList.Add(m_userInteraction.m_UserInteractedObject as SeriesBaseXY);
                }
                m_userInteraction.m_UserInteractedObject = bandToBeSelected;
            }

            foreach (SeriesBaseXY series in seriesList)
            {
                // The object being chart-dragged is left alone so its drag state survives.
                if (series != m_UserInteractiveObjectForChartDrag)
                {
                    ViewBase.SetInteractiveObjectToIdle(series);
                    if (series is Band)
                    {
                        (series as Band).bBandSelected = false;
                    }
                }
            }

            // Precondition: seriesToBeSelected is non-null whenever it differs from the band and
            // from the drag object. The selection state is overwritten only if it is still not
            // Idle after the reset.
            if (seriesToBeSelected != bandToBeSelected && seriesToBeSelected != m_UserInteractiveObjectForChartDrag)
            {
                ViewBase.SetInteractiveObjectToIdle(seriesToBeSelected);
                if (seriesToBeSelected.m_eSelectionState != UserInteractiveObject.InteractionState.Idle)
                    seriesToBeSelected.m_eSelectionState = SelectedStateForSeries;
            }
        }
        private bool ProcessAxesUserInteraction(UserInteractiveDeviceEventArgs args, UserInteractiveDeviceEventType mouseInteraction, bool setInteractiveObject)
        {
            // Without a graphics panel no axis can be hit-tested, so the event is reported as not
            // handled.
            if (m_chart == null)
            {
                return false;
            }

            bool retVal = false;
            bool isSeriesDragging = false;
            bool newIsChartDragging = false;

            IList<AxisY> yAxes = m_listYAxes;
            foreach (AxisY axisForGraphSegment in yAxes ?? Array.Empty<AxisY>())
            {
                // An axis that is the current chart-drag object is skipped unless it is already in
                // an active state.
                if ((m_UserInteractiveObjectForChartDrag != axisForGraphSegment || axisForGraphSegment.m_eInteractionState != UserInteractiveObject.InteractionState.Idle))
                {
                    axisForGraphSegment.ProcessAxisUserInteraction(args, mouseInteraction, AxisInteractionContext.Default, true, setInteractiveObject, false);

                    if (m_userInteraction.m_UserInteractedObject is SeriesBaseXY)
                    {
                        SeriesBaseXY baseXY = m_userInteraction.m_UserInteractedObject as SeriesBaseXY;

                        if (baseXY.m_eInteractionState == UserInteractiveObject.InteractionState.Drag)
                        {
                            // A series drag counts only over a left-positioned axis that allows
                            // drag and drop and is not already the series' destination. Any other
                            // drag is treated as a chart drag.
                            if (axisForGraphSegment.m_bAllowSeriesDragDrop && axisForGraphSegment.m_ePositionInViewXY == AxisXYBase.AxisPosition.Left && axisForGraphSegment != baseXY.m_destinationAxis)
                            {
                                isSeriesDragging = true;
                            }
                            else
                            {
                                newIsChartDragging = true;
                            }
                        }
                    }

                    if (axisForGraphSegment.m_eInteractionState != UserInteractiveObject.InteractionState.Idle)
                    {
                        // Every non-idle axis becomes the interacted object, so the last non-idle
                        // axis in the list wins.
                        m_userInteraction.m_UserInteractedObject = axisForGraphSegment;

                        retVal = true;

                        // The map is asked to re-render when the axis is mapped or being dragged.
                        if (axisForGraphSegment.m_eMap != FormXYMap.No || axisForGraphSegment.m_eInteractionState == UserInteractiveObject.InteractionState.Drag)
                        {
                            if (m_map != null)
                            {
                                m_map.bMapWillRender = true;
                            }
                        }
                    }
                }
            }

            // Series dragging takes priority over chart-drag cursors and always reports the event
            // as handled.
            if (isSeriesDragging)
            {
                SetChartCursor(MouseCursors.Hand);
                retVal = true;
            }
            else
            {
                if (newIsChartDragging)
                {
                    Double2 loc = pnlGraphics.LocationOnUIComponent;

                    int userInteractivename = (int)loc.X;
                    int UserInteractiveValue = (int)loc.Y;

                    if (m_userInteraction.m_UserInteractedObject is ConstantLine)
                    {
                        if (pnlGraphics.IsPositionOver(userInteractivename, UserInteractiveValue))
                        {
                            SetChartCursor(MouseCursors.HSplit);
                        }
                    }
                    else if (m_userInteraction.m_UserInteractedObject is Band)
                    {
                        if (pnlGraphics.IsPositionOver(userInteractivename, UserInteractiveValue))
                            (m_userInteraction.m_UserInteractedObject as Band).SetProperCursor();
                    }
                    else
                    {
                        UserInteractiveObject userInetractive = m_userInteraction.m_UserInteractedObject as UserInteractiveObject;

                        // A No cursor that is already set is left in place. Non-series objects and
                        // series with dragging disabled get the No cursor.
                        if (userInetractive != null && userInetractive.m_eInteractionState == UserInteractiveObject.InteractionState.Drag &&
                            pnlGraphics.Cursor != MouseCursors.No)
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
            return retVal;
        }
	
        /// <summary>
        /// Calculates the zoom rectangle from the user interactive location, following zoom mode, zoom origin and aspect ratio.
        /// </summary>
        /// <param name="startX">Rectangle start X coordinate</param>
        /// <param name="startY">Rectangle start Y coordinate</param>
        /// <param name="stopX">Rectangle stop X coordinate</param>
        /// <param name="stopY">Rectangle stop Y coordinate</param>
        private void getAxisMinMaxValues(int startX, int startY, int stopX, int stopY)
        {
            RectangleZoomMode rectangleZoomMode = RectangleZoomMode.HorizontalAndVertical;
            ViewAspectRatio aspectRatio = ViewAspectRatio.Off;
            bool bRectangleZoomLimitInsideGraph = false;
            if (m_zoomPanOptions != null)
            {
                rectangleZoomMode = m_zoomPanOptions.m_rectangleZoomMode;
                if (m_zoomPanOptions.m_aspectRatio != null)
                {
                    aspectRatio = m_zoomPanOptions.m_aspectRatio.m_aspectRatio;
                }
                bRectangleZoomLimitInsideGraph = m_zoomPanOptions.m_bRectangleZoomLimitInsideGraph;
            }

            int minX;
            int minY;
            int maxX;
            int maxY;

            // The axis lookup runs once per drag. Setting m_bMouseDownAxesFound records the
            // mouse-down point and the chosen axes, and later calls in the same drag reuse them
            // even if the pointer moves into another Y segment.
            if (m_listXAxes != null && m_listYAxes != null && !analn.anary)
            {
                analn.anasa();
                analn.anary = true;
                AxisY foundYAxis = null;
                for (int i = 0; i < m_listYAxes.Count; i++)
                {
                    if (m_listYAxes[i].m_bZoomingEnabled)
                    {
                        foundYAxis = m_listYAxes[i];
                        // In a layered layout all Y axes share the whole graph, so the first
                        // zooming-enabled axis is taken without a position test. Otherwise the
                        // axis must own the segment that contains stopY, with both edges
                        // inclusive.
                        if (m_axisLayout != null && m_axisLayout.m_YAxesLayout == YAxesLayout.Layered) break;
                        float top, height;
                        foundYAxis.GetGraphSegmentTopAndHeight(out top, out height);
                        if (top <= stopY && stopY <= top + height)
                        {
                            break;
                        }
                        // Cleared so that if no segment contains stopY, foundYAxis stays null and
                        // the mode check below clears the rectangle.
                        foundYAxis = null;
                    }
                }
                AxisX xAxis = GetFirstValidXAxisFromUserInteractiveWork();
                analn.anaru.X = startX;
                analn.anaru.Y = startY;
                analn.amysn = xAxis;
                analn.anarw = foundYAxis;
            }
            analn.anarz();

            if (rectangleZoomMode == RectangleZoomMode.AboutXYZoomOrigin && analn.amysn != null)
            {
                // A zero-size drag has no side, so the choice stays undetermined.
                if (startX == stopX && startY == stopY)
                {
                    analn.anarx = luxvq.amwmd;
                }
                else
                {
                    AxisX xAxis1 = analn.amysn;
                    float zeroCoord = xAxis1.mtyav(xAxis1.m_dZoomOrigin, false); // relative to the graph
                    bool bDownIsBeforeOrigin = analn.anaru.X < zeroCoord;
                    // m_ZoomMouseUpLocation is overwritten with stopX further down, so here it
                    // still holds the stop point from the previous call. The rectangle is marked
                    // right only when that point and the mouse-down point lie on opposite sides of
                    // the X zoom origin's coordinate.
                    bool bUpIsBeforeOrigin = analn.anarv.X < zeroCoord;
                    analn.anarx = bDownIsBeforeOrigin != bUpIsBeforeOrigin ? luxvq.anarr : luxvq.anarq;
                }
            }
            else if (rectangleZoomMode == RectangleZoomMode.Vertical)
            {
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
                    int zeroCoord = startY;
                    AxisY yAxis = analn.anarw;
                    if (yAxis != null) zeroCoord = (int)yAxis.ValueToCoordNonDPI(yAxis.m_dZoomOrigin);
                    // The rectangle is marked right only for a leftward drag whose stop point lies
                    // past the Y zoom origin's coordinate. Without a Y axis, startY is used as the
                    // origin.
                    analn.anarx = (stopX < startX && zeroCoord < stopY) ? luxvq.anarr : luxvq.anarq;
                }
            }
            else if (startX < stopX)
            {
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
            // Sorting makes start <= stop in both axes whatever the drag direction. Example: start
            // 300 and stop 120 give 120..300.
            ChartTools.SortPair(startX, stopX, out analn.amzjq, out analn.amzjr);
            ChartTools.SortPair(startY, stopY, out analn.anars, out analn.anart);

            minX = analn.amzjq;
            maxX = analn.amzjr;
            minY = analn.anars;
            maxY = analn.anart;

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
                        anarp();
                        return;
                    }
                    break;
                case RectangleZoomMode.Horizontal:
                    if (analn.amysn == null)
                    {
                        anarp();
                        return;
                    }
                    break;
                case RectangleZoomMode.Vertical:
                    if (analn.anarw == null)
                    {
                        anarp();
                        return;
                    }
                    break;
                default:
                    anarp();
                    return;
            }

            if (aspectRatio == ViewAspectRatio.Off)
            {
                switch (rectangleZoomMode)
                {
                    case RectangleZoomMode.AboutXYZoomOrigin:
                        // Short-circuit: the Y origin is computed only when the X origin
                        // succeeded, and failure of either clears the rectangle.
                        if (!CalculateStartAndStopCoordinatesDependingOnZoomOrigin(stopX, bRectangleZoomLimitInsideGraph, out minX, out maxX)
                            || !CalculateStartAndStopCoordinatesDependingOnYZoomOrigin(stopY, bRectangleZoomLimitInsideGraph, out minY, out maxY))
                        {
                            anarp();
                            return;
                        }
                        break;
                    case RectangleZoomMode.AboutXAxisZoomOrigin:
                        if (!CalculateStartAndStopCoordinatesDependingOnZoomOrigin(stopX, bRectangleZoomLimitInsideGraph, out minX, out maxX))
                        {
                            anarp();
                            return;
                        }
                        LimitVerticalZoomRange(bRectangleZoomLimitInsideGraph, ref minY, ref maxY);
                        break;
                    case RectangleZoomMode.AboutYAxisZoomOrigin:
                        if (!CalculateStartAndStopCoordinatesDependingOnYZoomOrigin(stopY, bRectangleZoomLimitInsideGraph, out minY, out maxY))
                        {
                            anarp();
                            return;
                        }
                        if (bRectangleZoomLimitInsideGraph)
                        {
                            // When the limit flag is set, X is confined between the left margin -
                            // 1 and the panel width - right margin - 1.
                            ChartTools.NarrowRange(m_iMarginLeft - 1, m_chart.m_iClientSizeW - m_iMarginRight - 1, ref minX, ref maxX);
                        }
                        break;
                    case RectangleZoomMode.Horizontal:
                        // Horizontal zoom always spans the full graph height, so only X comes from
                        // the drag.
                        minY = m_iMarginTop + 1;
                        maxY = m_chart.m_iClientSizeH - m_iMarginBottom - 1;
                        if (bRectangleZoomLimitInsideGraph)
                        {
                            ChartTools.NarrowRange(m_iMarginLeft - 1, m_chart.m_iClientSizeW - m_iMarginRight - 1, ref minX, ref maxX);
                        }
                        break;
                    case RectangleZoomMode.Vertical:
                        // Vertical zoom always spans the full graph width, so only Y comes from
                        // the drag.
                        minX = m_iMarginLeft - 1;
                        maxX = m_chart.m_iClientSizeW - m_iMarginRight - 1;
                        LimitVerticalZoomRange(bRectangleZoomLimitInsideGraph, ref minY, ref maxY);
                        break;
                    case RectangleZoomMode.HorizontalAndVertical:
                        if (bRectangleZoomLimitInsideGraph)
                        {
                            if (stopY < startY)
                            {
                                int diff = maxY - minY;
                                maxY = startY;
                                minY = maxY - diff;
                            }
                            ChartTools.NarrowRange(m_iMarginLeft - 1, m_chart.m_iClientSizeW - m_iMarginRight - 1, ref minX, ref maxX);
                        }
                        LimitVerticalZoomRange(bRectangleZoomLimitInsideGraph, ref minY, ref maxY);
                        break;
                    default:
                        anarp();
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
                    GetMinMaxValuesForAllAxes(minX, minY, maxX, maxY, out minXOnSecondXAxis, out minYOnSecondYAxis, out maxYOnSecondYAxis, out maxXOnSecondXAxis, false, out mainAxisScaleX, out mainAxisScaleY);

                    // These defaults cover the inner graph area and are replaced by the main Y
                    // axis's segment when there is one. Example: PixelHeight 400 and margins 20
                    // and 30 give top 21 and height 348.
                    float graphTop = m_iMarginTop + 1;
                    float graphHeight = m_chart.m_iClientSizeH - m_iMarginBottom - m_iMarginTop - 2;
                    if (mainAxisScaleY != null)
                    {
                        mainAxisScaleY.GetGraphSegmentTopAndHeight(out graphTop, out graphHeight);
                    }

                    // Opposite corners: the first pairs the X minimum with the Y maximum value,
                    // and the second pairs the X maximum with the Y minimum value.
                    PointFloat p2 = calcActualAspectRatio(maxYOnSecondYAxis, minXOnSecondXAxis, graphTop, graphHeight, mainAxisScaleX, mainAxisScaleY);
                    PointFloat p4 = calcActualAspectRatio(maxXOnSecondXAxis, minYOnSecondYAxis, graphTop, graphHeight, mainAxisScaleX, mainAxisScaleY);

                    minX = (int)p2.X;
                    minY = (int)p2.Y;
                    maxX = (int)p4.X;
                    maxY = (int)p4.Y;
                }
            }

            // The result is stored on analn, and callers read the rectangle from those fields.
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
        private bool CalculateStartAndStopCoordinatesDependingOnZoomOrigin(int stopX, bool bRectangleZoomLimitInsideGraph, out int minX, out int maxX)
        {
            AxisX axisX = analn.amysn;

            if (axisX == null)
            {
                minX = maxX = 0;
                return false;
            }

            double posFresh;
            axisX.GetCoordAsDouble(stopX, out posFresh, false);
            // The distance is in axis values, and the rectangle spans zoom origin ± diff. Example:
            // origin 0 and pointer at 30 give -30..30.
            double diff = Math.Abs(posFresh - axisX.m_dZoomOrigin);

            if (bRectangleZoomLimitInsideGraph)
            {
                // When the zoom origin lies outside minimum..maximum, no symmetric range can fit,
                // so the method fails and the caller clears the rectangle.
                if (axisX.m_dZoomOrigin < axisX.m_dMinimum || axisX.m_dMaximum < axisX.m_dZoomOrigin)
                {
                    minX = maxX = 0;
                    return false;
                }

                // diff is shrunk to the nearer axis bound so both sides stay inside. Example: min
                // 0, max 100, origin 20, pointer 70 give diff 50, which becomes 20, for the range
                // 0..40.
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

            // Sorting keeps minX <= maxX in pixels whatever direction GetCoord maps values.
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
            axisY.GetCoordAsDouble(stopY, out posFresh); // the mouse pixlocation in the system from the axis
            
            double preDiff = posFresh - axisY.m_dZoomOrigin;
            
            if (preDiff < 0) preDiff = -preDiff;
           
            double axisMin = axisY.m_dMinimum;
            double axisMax = axisY.m_dMaximum;
 
            // Limiting applies when layered with the limit flag set, or in any non-layered layout.
            // When m_axisLayout is null, the range is never limited.
            if (
            (m_axisLayout != null && m_axisLayout.m_YAxesLayout == YAxesLayout.Layered && bRectangleZoomLimitInsideGraph)
                ||
            (m_axisLayout != null && m_axisLayout.m_YAxesLayout != YAxesLayout.Layered)
            )
            {
                if (axisY.m_dZoomOrigin < axisY.m_dMinimum || axisY.m_dMaximum < axisY.m_dZoomOrigin)
                {
                    minY = maxY = 0;
                    return false;
                }
                
                preDiff = axisY.m_dZoomOrigin - posFresh;
                
                if (preDiff < 0) preDiff = -preDiff;
            
                // Hitting the lower bound pins the span to minimum..origin+(origin-minimum).
                // Example: min 0, origin 20, distance 30 give 0..40.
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
                
                // Hitting the upper bound mirrors about the maximum. Example: max 100, origin 80,
                // distance 30 give 110, which is capped to 100, with the lower end at 60.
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

            minY = (int)(axisY.ValueToCoordNonDPI(axisMin));
            maxY = (int)(axisY.ValueToCoordNonDPI(axisMax));
            // Pixel order is made independent of the direction in which GetCoord maps values.
            ChartTools.SortPair(minY, maxY, out minY, out maxY);
          
            return true;
        }
}
}

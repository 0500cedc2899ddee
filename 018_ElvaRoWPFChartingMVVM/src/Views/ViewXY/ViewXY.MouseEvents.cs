/*
 * Routes a pointer button press in the XY view to the first interactive element that claims it,
 * and starts a zoom or pan when nothing claims it. DeviceButtonDown runs hit tests in a fixed
 * sequence: chart title, scroll bars, legend boxes, front annotations, view-drawn titles, axis
 * titles and units, mid-layer annotations, front cursors, event markers, axes, series, back
 * cursors, back annotations. Inside most groups it walks the list from last to first, so the
 * element drawn on top wins. Every test goes through HandleDeviceButtonDownAction, and the method
 * returns true at the first hit. SetPanStartReference records the press point and tells every axis
 * to start panning, while StoreAxisRanges copies each axis's current range into its pan-start
 * fields.
 */
using System;
using System.Collections.Generic;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.EventMarkers;
using ElvaRo.WPF.ChartingMVVM.Maps;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.Titles;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
{
    ///////////////////////////////////////////////////////////////////////////////////////////////////
    // Device button down
    ///////////////////////////////////////////////////////////////////////////////////////////////////
    #region DeviceButtonDown
    partial class ViewXY
    {
        /// <summary>
        /// Returns true when some element, a zoom or a pan takes the press. Returns false when
        /// there is no chart, or when nothing claims the press and no zoom or pan starts.
        /// </summary>
        protected override bool DeviceButtonDown(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, 
            LightningChart chart)
        {
            // Every later step reads chart state such as the title, coordinates, annotations and
            // client size, so without a chart the press is left unhandled.
            if (m_chart == null)
                return false;

            // The base handler runs first and its result is ignored, so the XY-specific hit tests
            // below run whatever it returns.
            base.DeviceButtonDown(eventArguments, eventType, chart);

            // True when the pointer is not over the graph area. The same value is passed to every
            // HandleDeviceButtonDownAction call below.
            bool bUnderInDeviceControl = (m_bUserInteractiveDeviceIsOverGraph == false);
            // Cleared on each new press so that a threshold reached during an earlier drag does
            // not carry over into this one.
            this.m_bPanThresholdExceeded = false;
            analn.anary = false;

            #region Title ///////////////////////////////////////////////////
            // handle title click
            if (m_chart.m_title != null && m_chart.m_title.m_bVisible
                && m_chart.m_title.m_bUserInteraction)
            {
                // The chart title is tested before anything else, so a press on it never reaches
                // the scroll bars, legend boxes or series.
                if (HandleDeviceButtonDownAction(eventArguments, bUnderInDeviceControl,
                    m_chart.m_title))
                    return true;
            }
            #endregion

            // handle horizontal-scroll-bar's up and down arrows device down
            bool bHitScrollBarButtons = HandleHorizontalScrollBarsDeviceButtonDown(eventArguments, eventType,
                bUnderInDeviceControl);

            // handle vertical-scroll-bar's up and down arrows device down
            bool bHitScrollBarButtons2 = HandleVerticalScrollBarsDeviceButtonDown(eventArguments, eventType,
                bUnderInDeviceControl);

            // if hitting any scroll buttons ==> set flag
            if (bHitScrollBarButtons | bHitScrollBarButtons2)
                return true;

            // device location
            Double2 devicePoint = m_chart.m_d2UserInteractiveDeviceEventCoord;
            // Truncates toward zero, so 12.7 becomes 12, for the integer comparisons against
            // legend-box borders and view margins below.
            int devicePointX = (int)devicePoint.X;
            int devicePointY = (int)devicePoint.Y;

            #region LegendBoxes ///////////////////////////////////////////
            // device button down on legend-box and its objects (items)
            if (m_listLegendBoxes != null && 0 < m_listLegendBoxes.Count)
            {
                // handled down on checkboxes
                for (int i = m_listLegendBoxes.Count - 1; 0 <= i; i--)
                {
                    // legend box
                    LegendBoxXY legendBox = m_listLegendBoxes[i];

                    // legend box is visible
                    if (legendBox != null && legendBox.m_bVisible && legendBox.m_bUserInteraction)
                    {
                        #region Checkboxes
                        // legend-box location
                        if (devicePointX >= legendBox.m_borderRect.X &&
                            devicePointX <= legendBox.m_borderRect.Right &&
                            devicePointY >= legendBox.m_borderRect.Y &&
                            devicePointY <= legendBox.m_borderRect.Bottom)
                        {
                            // get all series
                            IList<SeriesBaseXY> listSeries = GetAll2DSeries();

                            legendBox.mtxgb = null;
                            legendBox.mtxgc = null;

                            // handle checkbox of the legend box items
                            if (legendBox.m_bShowCheckboxes)
                            {
                                // With checkboxes shown, each series tests the press against its
                                // own legend entry, and the first series that accepts it ends the
                                // whole method.
                                foreach (SeriesBaseXY chartSeries in listSeries)
                                {
                                    if (((LegendBoxObject)chartSeries).HandleDeviceButtonClickedOnLegendBox(devicePointX, devicePointY,
                                        legendBox, this))
                                        return true;
                                }
                            }
                            else // otherwise, we accept device button down on entire item (except check-box)
                            {
                                // Without checkboxes, the press is accepted anywhere on an item's
                                // row instead of only on a checkbox.
                                foreach (SeriesBaseXY chartSeries in listSeries)
                                {
                                    if (((LegendBoxObject)chartSeries).HandleDeviceButtonClickedOnLegendBoxNoCheckBox(devicePointX, devicePointY,
                                        legendBox, this))
                                        return true;
                                }
                            }
                        }
                        #endregion

                        // handle scroll bars common in a legend box
                        if (HandleDeviceButtonDownOnLegendBoxScrollBars(legendBox, eventArguments, eventType,
                            bUnderInDeviceControl))
                            return true;

                        // hand device-button-down on the legend box itself
                        if (HandleDeviceButtonDownAction(eventArguments, bUnderInDeviceControl, legendBox))
                            return true;
                    }
                }
            }
            #endregion // LegendBoxes

            // annotations on top
            int annotationsInBackCount = m_chart.m_listDrawedAnnotations.Count;
            // While a zoom is in progress no annotation is tested, here or in the two later
            // annotation passes. This first pass takes only annotations with neither behind flag
            // set, which are drawn above everything else.
            if (ZoomPanState != ZoomPanState2D.Zooming &&
                annotationsInBackCount > 0)
            {
                // Walks from the last drawn annotation to the first, so the one painted on top
                // gets the press.
                for (int i2 = annotationsInBackCount - 1; 0 <= i2; i2--)
                {
                    AnnotationXY annotationXY = m_chart.m_listDrawedAnnotations[i2];
                    if (annotationXY.Visible && !annotationXY.m_bBehind && !annotationXY.m_bRenderBehindAxes &&
                        HandleDeviceButtonDownAction(eventArguments, bUnderInDeviceControl, annotationXY))
                        return true;
                }
            }

            #region ViewXY drawn titles (and quadrants) /////////////////////
            // handle view-drawn titles
            int iTitlesCount = m_listSeriesTitles.Count;
            // Series-related titles come first, then polygon-series titles, then band titles, each
            // list walked from last to first.
            if (0 < iTitlesCount)
            {
                // handle bottom-to-top
                for (int i = iTitlesCount - 1; 0 <= i; i--)
                {
                    // Entries with no related title are skipped.
                    if (m_listSeriesTitles[i].m_titleRelated != null)
                    {
                        // cast to title-base
                        TitleBase titleBase = (m_listSeriesTitles[i].m_titleRelated as TitleBase);

                        if (HandleDeviceButtonDownAction(eventArguments, bUnderInDeviceControl,
                            titleBase))
                            return true;
                    }
                }
            }

            // handle top-viewdrawn-titles
            int iTitlesTopCount = m_listPolygonSeriesTitles.Count;
            // Same last-to-first walk for titles tied to polygon series.
            if (0 < iTitlesTopCount)
            {
                // handle bottom-to-top
                for (int i = iTitlesTopCount - 1; 0 <= i; i--)
                {
                    if (m_listPolygonSeriesTitles[i].m_titleRelated != null)
                    {
                        // cast to title-base
                        TitleBase titleBase = (m_listPolygonSeriesTitles[i].m_titleRelated as TitleBase);

                        if (HandleDeviceButtonDownAction(eventArguments, bUnderInDeviceControl,
                            titleBase))
                            return true;
                    }
                }
            }

            // handle last-viewdrawn-titles
            int iTitlesLastCount = m_listBandTitles.Count;
            // Same last-to-first walk for titles tied to bands.
            if (0 < iTitlesLastCount)
            {
                // handle bottom-to-top
                for (int i = iTitlesLastCount - 1; 0 <= i; i--)
                {
                    if (m_listBandTitles[i].m_titleRelated != null)
                    {
                        // cast to title-base
                        TitleBase titleBase = (m_listBandTitles[i].m_titleRelated as TitleBase);

                        if (HandleDeviceButtonDownAction(eventArguments, bUnderInDeviceControl,
                            titleBase))
                            return true;
                    }
                }
            }

            #endregion

            // get y-axis count
            int iAxisYCount = (m_listYAxes != null) ? m_listYAxes.Count : 0;

            // handle y-axis
            #region Y-Axis //////////////////////////////////////////////////
            if (iAxisYCount > 0)
            {
                // first put attention on title and unit
                for (int i = iAxisYCount - 1; i >= 0; i--)
                {
                    // Every visible Y axis's title is tested before any units label, so an
                    // overlapping title takes priority over a unit.
                    if (m_listYAxes[i] != null && m_listYAxes[i].m_bVisible &&
                        m_listYAxes[i].m_title != null)
                    {
                        // axis title
                        TitleBase titleTemp = m_listYAxes[i].m_title;

                        // Both visibility and user interaction must be on before the title is even
                        // offered the press.
                        if (titleTemp.m_bVisible && titleTemp.m_bUserInteraction &&
                            HandleDeviceButtonDownAction(eventArguments,
                                                         bUnderInDeviceControl, titleTemp))
                            return true;
                    }
                }
                // Second pass: units labels of the visible Y axes, again walked from last to
                // first.
                for (int i = iAxisYCount - 1; i >= 0; i--)
                {
                    if (m_listYAxes[i] != null && m_listYAxes[i].m_bVisible && 
                        m_listYAxes[i].m_units != null)
                    {
                        TitleBase units = m_listYAxes[i].m_units;

                        if (units.m_bVisible && units.m_bUserInteraction &&
                            HandleDeviceButtonDownAction(eventArguments,
                            bUnderInDeviceControl, units))
                            return true;
                    }
                }
            }
            #endregion // Y-Axis

            // get x-axis count
            int iAxisXCount = (m_listXAxes != null) ? m_listXAxes.Count : 0;

            // handle x-axis
            #region X-Axis //////////////////////////////////////////////////
            if (iAxisXCount > 0)
            {
                // first put attention on title and unit
                for (int i = iAxisXCount - 1; i >= 0; i--)
                {
                    // Same title-then-units order as for Y, done after all Y-axis titles and
                    // units, so a Y label wins over an overlapping X label.
                    if (m_listXAxes[i] != null && m_listXAxes[i].m_bVisible &&
                        m_listXAxes[i].m_title != null)
                    {
                        // axis title
                        TitleBase titleTemp = m_listXAxes[i].m_title;

                        if (titleTemp.m_bVisible && titleTemp.m_bUserInteraction &&
                            HandleDeviceButtonDownAction(eventArguments,
                                                         bUnderInDeviceControl, titleTemp))
                            return true;
                    }
                }
                // Second pass over the X axes, for units labels only.
                for (int i = iAxisXCount - 1; i >= 0; i--)
                {
                    if (m_listXAxes[i] != null && m_listXAxes[i].m_bVisible &&
                        m_listXAxes[i].m_units != null)
                    {
                        TitleBase units = m_listXAxes[i].m_units;

                        if (units.m_bVisible && units.m_bUserInteraction &&
                            HandleDeviceButtonDownAction(eventArguments,
                            bUnderInDeviceControl, units))
                            return true;
                    }
                }
            }
            #endregion // X-Axis

            #region Annotations ///////////////////////////////////////////
            // handle annotations that are either behind or behind axes, but not both
            if (ZoomPanState != ZoomPanState2D.Zooming &&
                annotationsInBackCount > 0)
            {
                // handle down-to-up
                for (int i = annotationsInBackCount - 1; 0 <= i; i--)
                {
                    AnnotationXY annotation = m_chart.m_listDrawedAnnotations[i];
                    // The XOR picks annotations with exactly one of the two flags set. Behind true
                    // and behind-axes false is tested here. Both true waits for the final pass
                    // after the series. Both false was already tested in the front pass.
                    if (annotation.Visible && annotation.m_bBehind ^ annotation.m_bRenderBehindAxes &&
                        HandleDeviceButtonDownAction(eventArguments, bUnderInDeviceControl,
                            annotation))
                            return true;
                }
            }
            #endregion

            // get cursor count
            int cursorCount = (m_listCursors != null) ? m_listCursors.Count : 0;

            #region Cursors in front //////////////////////////////////////

            // now, attention on item that is renderd in a standard sequence
            for (int i = 0; i < cursorCount; i++)
            {
                // Cursors are walked from first to last, unlike the other groups. Only cursors not
                // drawn behind are tested here. The rest come after the series.
                if (!m_listCursors[i].m_bBehind)
                    if (HandleDeviceButtonDownAction(eventArguments, bUnderInDeviceControl,
                        m_listCursors[i]))
                        return true;
            }
            #endregion // Cursors

            // chart event markers
            int chartEventMarkerCount = (m_listChartEventMarkers != null) ? m_listChartEventMarkers.Count : 0;
            // For each chart event marker, the marker itself is tested before its label, and the
            // label only when it exists and is visible.
            for (int i = chartEventMarkerCount - 1; i >= 0; i--)
            {
                // handle
                if (HandleDeviceButtonDownAction(eventArguments, bUnderInDeviceControl, 
                    m_listChartEventMarkers[i]) == true)
                    return true;

                // handle label
                if (m_listChartEventMarkers[i].m_label != null && m_listChartEventMarkers[i].m_label.m_bVisible)
                {
                    if (this.HandleDeviceButtonDownAction(eventArguments, bUnderInDeviceControl, 
                        m_listChartEventMarkers[i].m_label) == true)
                        return true;
                }
            }

            // The draw order built here is used both for the series event markers and for the
            // series hit test further down.
            IList<SeriesBaseXY> seriesVisible = this.BuildSeriesDrawOrder();

            // series event markers
            foreach (SeriesBaseXY seriesBaseXY in seriesVisible)
            {
                // Only block, point-line, stock and high-low series have marker lists. Any other
                // series type leaves this null and is skipped.
                IList<SeriesEventMarker> listSeriesEventMarkers = null;

                if (seriesBaseXY is BlockSeriesBase)
                {
                    listSeriesEventMarkers = ((seriesBaseXY as BlockSeriesBase).m_listSeriesEventMarkers);

                }
                else if (seriesBaseXY is PointLineSeriesBase)
                {
                    listSeriesEventMarkers = ((seriesBaseXY as PointLineSeriesBase).m_listSeriesEventMarkers);

                }
                else if (seriesBaseXY is StockSeries)
                {
                    listSeriesEventMarkers = ((seriesBaseXY as StockSeries).m_listSeriesEventMarkers);

                }
                else if (seriesBaseXY is HighLowSeriesBase)
                {
                    listSeriesEventMarkers = ((seriesBaseXY as HighLowSeriesBase).m_listSeriesEventMarkers);

                }

                if (listSeriesEventMarkers != null)
                {
                    // Markers of one series are walked from last to first, marker before label,
                    // the same as the chart-level markers.
                    for (int i = listSeriesEventMarkers.Count - 1; 0 <= i; i--)
                    {
                        // handle
                        if (HandleDeviceButtonDownAction(eventArguments, bUnderInDeviceControl, 
                            listSeriesEventMarkers[i]) == true)
                            return true;

                        // handle label
                        if (listSeriesEventMarkers[i].m_label != null && listSeriesEventMarkers[i].m_label.m_bVisible)
                        {
                            if (this.HandleDeviceButtonDownAction(eventArguments, bUnderInDeviceControl, 
                                listSeriesEventMarkers[i].m_label) == true)
                                return true;
                        }
                    }
                }
            }

            IList<AxisY> listYAxes = m_listYAxes;

            foreach (AxisY axisY in listYAxes ?? Array.Empty<AxisY>())
            {
                // Each axis reached here has m_iLastValidDiff reset to 0 before its own test. Axes
                // after the one that claims the press are not reached and keep their old value.
                axisY.m_iLastValidDiff = 0;
                // The axis body is tested only after every title, unit, annotation, cursor and
                // marker, so those overlay items win over the axis they sit on.
                if (HandleDeviceButtonDownAction(eventArguments, bUnderInDeviceControl, axisY))
                    return true;
            }

            IList<AxisX> listXAxes = m_listXAxes;

            foreach (AxisX axisX in listXAxes ?? Array.Empty<AxisX>())
            {
                axisX.m_iLastValidDiff = 0;
                if (HandleDeviceButtonDownAction(eventArguments, bUnderInDeviceControl,
                    axisX))
                    return true;
            }

            #region Series //////////////////////////////////////////////////
            // handel series
            {
                // Becomes true as soon as any series accepts the press.
                bool bSeriesFound = false;

                // series handled besides the first one
                List<SeriesBaseXY> recheckedSeriesList = new List<SeriesBaseXY>(seriesVisible.Count);

                // handle bands
                Band handledBand = null;

                SeriesBaseXY handledSeries = null;

                #region Find out first item with focus
                // Unlike the other groups, this loop does not stop at the first hit. Every series
                // in draw order is offered the press, so several may change interaction state. It
                // breaks early only for a band being resized.
                foreach (SeriesBaseXY series in seriesVisible)
                {
                    if (HandleDeviceButtonDownAction(eventArguments, bUnderInDeviceControl, series))
                    {
                        // A series found here also triggers the chart manager's drag-started
                        // notification if it is in the Selecting state. It is added to the
                        // rechecked list when it is neither the handled series nor the handled
                        // band.
                        bSeriesFound = true;

                        // Only a band whose resize edge is under the pointer and whose state is no
                        // longer Idle takes this path. Any other hit band is treated like an
                        // ordinary series.
                        if (handledBand == null &&
                            series is Band && ((series as Band).m_bMouseOverResizeEdge) && series.m_interactionState !=
                            UserInteractiveObject.InteractionState.Idle)
                        {
                            // A resizing band outranks a series handled earlier in the loop.
                            // Breaking here means later series are never offered the press.
                            handledBand = series as Band;
                            break; // done
                        }
                        else if (handledSeries == null)
                            handledSeries = series;

                        // if handled series is in special state "Selecting" ==> set it selected internally
                        if (series.m_interactionState == UserInteractiveObject.InteractionState.Selecting &&
                            m_chart.m_chartManager != null)
                            m_chart.m_chartManager.ChartManager_OnSeriesDragStarted(m_chart, this, series);

                        // register it
                        if (series != handledSeries && series != handledBand)
                            recheckedSeriesList.Add(series);
                    }
                }
                #endregion

                // When a band resize has started, every other series is forced back to idle,
                // including one that claimed the press earlier in the loop.
                if (handledBand != null)
                {
                    // set all other idle
                    foreach (SeriesBaseXY series in seriesVisible)
                    {
                        // The band itself keeps the state that HandleDeviceButtonDownAction gave
                        // it.
                        if (series != handledBand)
                            ViewBase.SetInteractiveObjectToIdle(series);
                    }

                    return true;
                }

                // Otherwise the first series in draw order that accepted the press keeps its
                // state, and all others, including later series that also accepted it, are set
                // idle.
                if (handledSeries != null)
                {
                    // set all other idle
                    foreach (SeriesBaseXY series in seriesVisible)
                    {
                        if (series != handledSeries)
                            ViewBase.SetInteractiveObjectToIdle(series);
                    }

                    return true;
                }

                if (bSeriesFound)
                    return true;
            }
            #endregion
            // If the series under the pointer is still recorded as the moused object even though
            // no series accepted the press, the press is consumed, so back cursors, back
            // annotations, zoom and pan never act on it.
            if (m_mousedObject.Item is SeriesBaseXY)
            {
                return true;
            }
            #region Cursor ///////////////////////////////////////////////
            // attention on cursors rendered behind
            for (int i = 0; i < cursorCount; i++)
            {
                // Cursors flagged as behind are tested only after all series, so a series drawn
                // over them wins.
                if (m_listCursors[i].m_bBehind)
                    if (HandleDeviceButtonDownAction(eventArguments, bUnderInDeviceControl,
                        m_listCursors[i]))
                        return true;
            }
            #endregion // Cursor

            #region Annotations /////////////////////////////////////////////
            // attention on annotations rendered behind and behind axes
            if (ZoomPanState != ZoomPanState2D.Zooming && annotationsInBackCount > 0)
            {
                // handle down-to-up
                for (int i = annotationsInBackCount - 1; 0 <= i; i--)
                {
                    AnnotationXY annotationXY = m_chart.m_listDrawedAnnotations[i];
                    // Last annotation pass: only annotations with both behind flags set, which are
                    // drawn lowest of all.
                    if (annotationXY.Visible && annotationXY.m_bBehind && annotationXY.m_bRenderBehindAxes &&
                        HandleDeviceButtonDownAction(eventArguments, 
                            bUnderInDeviceControl, annotationXY))
                        return true;
                }
            }
            #endregion

            #region User interaction logic //////////////////////////////////
            // aspect ratio in use
            bool bUseAspectRatio = (m_zoomPanOptions.m_aspectRatio.m_aspectRatio != 0);
            // Left, middle and right in the zoom/pan options map to Primary, Tertiary and
            // Secondary here. A non-zero aspect ratio in the options makes any modifier zoom below
            // act on both axes.
            bool bLeftDown = eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Primary);
            bool bMiddleDown = eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Tertiary);
            bool bRightDown = eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Secondary);
            // shift button down is legal and shift button down
            bool bShift = m_zoomPanOptions.m_bShiftEnabled &&
                (m_chart.getKeyboardModifiers() &
                 ElvaRo.Common.InternalEnums.ModKeys.Shift) != 0;
            // ctrl button down is legal and ctrl button down
            bool bControl = m_zoomPanOptions.m_bCtrlEnabled &&
                (m_chart.getKeyboardModifiers() & ElvaRo.Common.InternalEnums.ModKeys.Control) != 0;

            // Runs before the map check below, which reads the map's mouse-over item and layer.
            HandleMapMouseMove(eventArguments);

            // first, attend map
            if (m_map != null && m_map.m_mouseOverItem != null && bLeftDown)
            {
                // A left press on a map item is reported to the map, but the method does not
                // return, so a zoom or pan can still start from the same press.
                m_map.OnButtonDownOnMapItem(m_map.m_mouseOverItem, m_map.m_iMouseOverMapItemLayer);
            }

            // first attention on cursor zoom combination with ctrl and/or shift keys
            if ((bRightDown || bLeftDown) && (bShift || bControl))
            {
                // clear mouse-over object without further checks
                m_mousedObject.Item = null;

                #region Shift zoom / ctrl zoom / both//////////////////////////////////////////////
                // Strict bounds on all four sides. With width 800, left margin 50 and right margin
                // 30, only x from 51 to 769 qualifies. A modifier press outside this area falls
                // through to the button-action checks.
                if (devicePointX > m_iMarginLeft &&
                    devicePointX < m_chart.m_iClientSizeW - m_iMarginRight &&
                    devicePointY > m_iMarginTop &&
                    devicePointY < m_chart.m_iClientSizeH - m_iMarginBottom)
                {
                    bool bZoomAxisX = false;
                    bool bZoomAxisY = false;
                    // A non-zero aspect ratio makes any modifier zoom act on both axes, so the
                    // ratio is kept even when only Shift or only Ctrl is held.
                    if (bUseAspectRatio)
                    {
                        bZoomAxisX = true;
                        bZoomAxisY = true;
                    }

                    // Shift selects the X axes and Ctrl the Y axes. Holding both zooms both.
                    if (bShift)
                        bZoomAxisX = true;
                    if (bControl)
                        bZoomAxisY = true;

                    // do it
                    if (bZoomAxisX || bZoomAxisY)
                    {
                        ZoomPanState = ZoomPanState2D.Zooming;

                        // The zoom is applied at once around the stored press point. The left
                        // button uses the configured factor and the right uses its reciprocal, so
                        // a factor of 2 gives 2 for a left press and 0.5 for a right press.
                        anapb(m_pnMouseDownCoord,
                            (bLeftDown) ? m_zoomPanOptions.m_dZoomFactor : 1.0 / m_zoomPanOptions.m_dZoomFactor, 
                            bZoomAxisX, bZoomAxisY, false, false);
                        anabb = RectangleRD.Empty;
                        anabc = RectangleRD.Empty;

                        // A modifier zoom consumes the press, so the zoom and pan button actions
                        // below are not checked.
                        return true;
                    }
                }
                #endregion
            }

            // button-down action: zoom
            if ((m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction.Zoom && bLeftDown) ||
                (m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction.Zoom && bMiddleDown) ||
                (m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction.Zoom && bRightDown))
            {
                // clear mouse-over object without further checks
                m_mousedObject.Item = null;

                #region Zoom/////////////////////////////////////////////
                // should do zoom (within view area)
                if (devicePointX >= m_iMarginLeft &&
                    devicePointX < m_chart.m_iClientSizeW - m_iMarginRight &&
                    devicePointY >= m_iMarginTop &&
                    devicePointY < m_chart.m_iClientSizeH - m_iMarginBottom)
                {
                    // go ahead with zoom unless the annotation takes the action (initially, flag is true)
                    bool doDefaultZoom = true;

                    // if mouse over annotation, issue default operation about it
                    if (m_chart.m_annotationMapPowered != null)
                    {
                        // Interaction is switched on only for this one test. Afterwards it is
                        // switched off again and the annotation is reset to Idle with keep-state
                        // cleared, whether or not it took the press.
                        AnnotationXY annotation = m_chart.m_annotationMapPowered;
                        annotation.m_bUserInteraction = true;

                        if (HandleDeviceButtonDownAction(eventArguments, bUnderInDeviceControl, annotation))
                            doDefaultZoom = false;

                        // restore it
                        annotation.m_bUserInteraction = false;
                        annotation.m_bKeepCurrentState = false;
                        annotation.m_eSelectedState = AnnotationBase.SelectedState.Idle;
                    }
                    // The rectangle zoom starts only when that annotation did not take the press.
                    // Either way the press is consumed.
                    if (doDefaultZoom)
                    {
                        // The cross cursor shows that a zoom rectangle is being dragged.
                        SetChartCursor(MouseCursors.Cross);
                        ZoomPanState = ZoomPanState2D.Zooming;
                    }
                    // Reached for every press inside the zoom area. Unlike the other checks, left
                    // and top bounds here are inclusive, so a press exactly on the left margin
                    // still zooms.
                    anabb = RectangleRD.Empty;
                    anabc = RectangleRD.Empty;

                    return true;
                }
                #endregion
            }
            // button-down action: pan
            if ((m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction.Pan && bLeftDown) ||
                (m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction.Pan && bMiddleDown) ||
                (m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction.Pan && bRightDown))
            {
                // clear mouse-over object without further checks
                m_mousedObject.Item = null;

                #region Pan//////////////////////////////////////////////
                // is pan request within drawing (view) area
                if (devicePointX > m_iMarginLeft && devicePointX < m_chart.m_iClientSizeW - m_iMarginRight &&
                    devicePointY > m_iMarginTop && devicePointY < m_chart.m_iClientSizeH - m_iMarginBottom)
                {
                    // pan button pressed
                    m_pointPanStart = new PointInt(devicePointX, devicePointY);

                    // axis range : set pan start reference
                    SetPanStartReference(devicePointX, devicePointY, false);

                    // now in panning state
                    ZoomPanState = ZoomPanState2D.Panning;

                    // The map gets the same start point, so it pans together with the axes.
                    if (m_map != null)
                        m_map.SetPanningStart(m_pointPanStart);

                    // The pan starts only when the press is strictly inside the margins. A pan
                    // button pressed outside falls through and returns false.
                    return true;
                }
                #endregion
            }
            #endregion
            // Nothing claimed the press and no zoom or pan started, so the caller gets false.
            return false;
        }

        /// <summary>
        /// Records the press point as the pan origin and calls StartPanning on every X and then
        /// every Y axis with the same integer point. The axes are started even when the chart is
        /// null, in which case no point is stored.
        /// </summary>
        internal void SetPanStartReference(int iX, int iY, bool bStoreSeparately = false)
        {
            if (m_chart != null)
            {
                // With bStoreSeparately true the point goes into two separate chart fields, and
                // the usual down-event coordinate is left unchanged.
                if (bStoreSeparately)
                {
                    m_chart.amxdc = iX;
                    m_chart.amxdd = iY;
                }
                else
                {
                    // Overwrites the down-event coordinate with the integer point, dropping any
                    // fractional part of the original press position.
                    m_chart.m_d2UserInteractiveDeviceDownEventCoord = new Double2(iX, iY);
                }
            }

            // A null axis list is treated as empty, so no axis is started and no exception is
            // thrown.
            foreach (AxisX axisX in ((System.Collections.Generic.IList<AxisX>)this.m_listXAxes) ?? Array.Empty<AxisX>())
            {
                axisX.StartPanning(this, iX, iY);
            }
            foreach (AxisY axisY in ((System.Collections.Generic.IList<AxisY>)this.m_listYAxes) ?? Array.Empty<AxisY>())
            {
                axisY.StartPanning(this, iX, iY);
            }
        }

        /// <summary>
        /// Copies each axis's current minimum and maximum into its pan-start fields without
        /// touching any press coordinate or calling StartPanning. With a range of 10 to 50, both
        /// pan-start fields become 10 and 50. Null axis lists are treated as empty.
        /// </summary>
        internal void StoreAxisRanges()
        {
            foreach (AxisX axisX in ((System.Collections.Generic.IList<AxisX>)this.m_listXAxes) ?? Array.Empty<AxisX>())
            {
                axisX.m_dPanStartMin = axisX.m_dMinimum;
                axisX.m_dPanStartMax = axisX.m_dMaximum;
            }
            foreach (AxisY axisY in ((System.Collections.Generic.IList<AxisY>)this.m_listYAxes) ?? Array.Empty<AxisY>())
            {
                axisY.m_dPanStartMin = axisY.m_dMinimum;
                axisY.m_dPanStartMax = axisY.m_dMaximum;
            }
        }
    }
    #endregion // DeviceButtonDown
}

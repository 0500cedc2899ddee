/*
 * Routes pointer-wheel and button events of an XY chart view to its interactive parts and decides
 * which part becomes the shared active object in m_mouseButtonStatus. DeviceButtonClicked offers a
 * click to parts in a fixed priority order: the current active object, the graph title, scroll
 * bars, legend boxes, front annotations, the interactive annotation, the title lists, axis titles
 * and units, standard annotations, front cursors, event markers, axes, series, behind cursors and
 * annotations behind axes. It returns true when a stage claims the event. The field
 * m_interactiveObjectMouseButtonStatusIsActiveAnotherInteractiveObjectDominates carries a dragging
 * cursor across these stages and into HandleDeviceButtonClickedSeriesesOnChartNormal, which
 * settles conflicts among series. The wheel and drag helpers set zoom and pan cursors from
 * modifier keys and zoom-pan options.
 */
using System;
using System.Collections.Generic;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Annotations;
using ElvaRo.WPF.Charting.EventMarkers;
using ElvaRo.WPF.Charting.Titles;

namespace ElvaRo.WPF.Charting.Views.ViewXY
{
    /// <summary>
    /// XY graph view. Allows super-fast data visualization in XY graph.
    /// </summary>
    public partial class ViewXY : View2D
    {
        // Gets list of series showing on specific legend box
        internal IList<SeriesBaseXY> GetSeriesFromLegendBox(int legendBoxIndex)
        {
            // A fresh list is built on every call, so a caller can change it without touching the
            // series collections. For example, if three series have legend box indices 0, 1 and 1,
            // a request for index 1 returns the last two in their original order. Null entries are
            // skipped.
            var listSeries = new List<SeriesBaseXY>();
            foreach (var series in GetAll2DSeries())
            {
                if (series != null && series.m_iLegendBoxIndex == legendBoxIndex)
                {
                    listSeries.Add(series);
                }
            }
            return listSeries;
        }

        //
        //// UserInteractiveDevice events

        internal bool TryHandleMouseWheelZooming(UserInteractiveModifierKeys interactionState)
        {
            // Any aspect ratio type other than NotFixed turns off both modifier zooms, so with a
            // fixed ratio Shift and Ctrl never produce the X-only or Y-only zoom cursors.
            bool aspectRatioFixed = (m_zoomPanOptions.m_aspectRatio.m_aspectRatio != AspectRatioType.NotFixed);
            // Each modifier zoom needs its option flag and its key bit. For example, with both
            // options on and Shift|Control held, both flags are true and the first branch below
            // picks ZoomXY.
            bool shiftZoomingOn = !aspectRatioFixed && m_zoomPanOptions.m_bShiftEnabled && ((interactionState & UserInteractiveModifierKeys.Shift) != 0);
            bool ctrlZoomingOn = !aspectRatioFixed && m_zoomPanOptions.m_bCtrlEnabled && ((interactionState & UserInteractiveModifierKeys.Control) != 0);
            // Records whether one of the three zoom cursors was set in this call. Resetting to the
            // default cursor does not count.
            bool bZoomingCursorChanged = false;
            // Both modifiers must be tested together first; otherwise the Shift-only branch would
            // catch the combined case and show ZoomX instead of ZoomXY.
            if (shiftZoomingOn && ctrlZoomingOn)
            {
                SetChartCursor(MouseCursors.ZoomXY);
                bZoomingCursorChanged = true;
            }
            else if (shiftZoomingOn)
            {
                SetChartCursor(MouseCursors.ZoomX);
                bZoomingCursorChanged = true;
            }
            else if (ctrlZoomingOn)
            {
                SetChartCursor(MouseCursors.ZoomY);
                bZoomingCursorChanged = true;
            }
            // Check and set zooming mouse cursor.
            else if (General.IsPositionOverGraph(m_graph, false))
            {
                // If previous cursor was some drawing mode, toggle it to default.
                if ((m_graph.Cursor == MouseCursors.ZoomX) ||
                    (m_graph.Cursor == MouseCursors.ZoomY) ||
                    (m_graph.Cursor == MouseCursors.ZoomXY))
                {
                    SetChartCursor(MouseCursors.Default);
                }
            }
            // Reports true either when a zoom cursor was just set or when the view is already in
            // zooming drawing mode, so an ongoing zoom counts as handled even without modifiers.
            return (bZoomingCursorChanged || (m_xDrawingMode == XDrawingMode.Zooming));
        }

        internal bool TryHandleGraphMouseDragging(UserInteractiveModifierKeys interactionState)
        {
            // Picks the pan cursor that matches the allowed pan direction. Any other PanDirection
            // value leaves the cursor unchanged. The result reports only whether panning mode is
            // active, whatever cursor was set.
            if (m_zoomPanOptions.m_panDirection == PanDirection.Both)
                SetChartCursor(MouseCursors.Pan);
            else if (m_zoomPanOptions.m_panDirection == PanDirection.Horizontal)
                SetChartCursor(MouseCursors.PanX);
            else if (m_zoomPanOptions.m_panDirection == PanDirection.Vertical)
                SetChartCursor(MouseCursors.PanY);
            return (m_xDrawingMode == XDrawingMode.Panning);
        }


        internal void DeviceMouseWheelMove(UserInteractiveDeviceWheelEventArgs eventArguments, UserInteractiveModifierKeys interactionState, MouseWheelMoveType moveType)
        {
            // Wheel zoom is considered only when a chart panel exists and no object already holds
            // the pointer, so an object being dragged keeps control during wheel movement.
            if (m_chartPanel != null)
            {
                // Assigning Zoom to any one of the three buttons is enough to enable the wheel
                // zoom cursor handling, even when MouseWheelPolicy is Off.
                bool buttonActionZoomSet = m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction.Zoom || m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction.Zoom || m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction.Zoom;
                if (m_mouseButtonStatus.m_activeObject == null)
                {
                    // Only forward and backward wheel movement reaches the zoom helper. Its
                    // boolean result is not used here, so only its cursor side effect matters.
                    if (moveType == MouseWheelMoveType.Backwards || moveType == MouseWheelMoveType.Forwards)
                    {
                        if (buttonActionZoomSet || m_zoomPanOptions.m_mouseWheelZooming != MouseWheelPolicy.Off)
                        {
                            TryHandleMouseWheelZooming(interactionState);
                        }
                    }
                }
            }
        }


        //
        //// UserInteractiveDeviceEvent handling
        protected override bool PositionOverGraph(CoordXY coord)
        {
            // Without a graph, no position counts as over it.
            if (m_graph == null) return false;
            // The bounds are inclusive on all four sides. For example, with a width of 800, a left
            // margin of 50 and a right margin of 30, X from 50 through 770 is inside.
            return ((coord.X >= m_iMarginLeft) && (coord.X <= m_graph.Width - m_iMarginRight) && (coord.Y >= m_iMarginTop) && (coord.Y <= m_graph.Height - m_iMarginBottom));
        }

        protected override bool DeviceButtonClicked(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            if (m_graph == null) return false;
            // The base view handles the click before any of this view's own objects see it.
            base.DeviceButtonClicked(eventArguments, eventType, chart);
            bool sethandled = false;
            bool bIOIsOverGraph = (!m_bUserInteractiveDeviceIsOverGraph);
            // The casts truncate toward zero, so a hit position of 12.7 becomes 12 for the legend
            // rectangle tests below.
            Int32 iMouseCoordX = (Int32)m_graph.m_deviceMouseHittingPosition.X;
            Int32 iMouseCoordY = (Int32)m_graph.m_deviceMouseHittingPosition.Y;

            // currently active object first.
            if (m_mouseButtonStatus.m_activeObject != null)
            {
                // An active object that is not a UserInteractiveObject is skipped here and the
                // normal order runs.
                UserInteractiveObject activeObject = m_mouseButtonStatus.m_activeObject as UserInteractiveObject;
                if (activeObject != null)
                {
                    activeObject.HandleDeviceButtonClicked(eventArguments,
                                                           eventType,
                                                           UserInteractiveDragTarget.DraggedOrigin,
                                                           false,
                                                           bIOIsOverGraph,
                                                           false);
                    if (activeObject.m_interactionStateInteractive != UserInteractiveObject.InteractionState.Default)
                        return true;
                }
            }

            // graph title.
            if (m_graph.m_title != null && m_graph.m_title.m_bVisible && m_graph.m_title.m_bUserInteraction)
            {
                m_graph.m_title.HandleDeviceButtonClicked(eventArguments,
                                                          eventType,
                                                          UserInteractiveDragTarget.DraggedOrigin,
                                                          true,
                                                          bIOIsOverGraph,
                                                          false);
                if (m_graph.m_title.m_interactionStateInteractive != UserInteractiveObject.InteractionState.Default)
                {
                    m_mouseButtonStatus.m_activeObject = m_graph.m_title;
                    return true;
                }
            }

            // scroll bars.
            bool horizontalScrollBarHandled = HandleHorizontalScrollBarsDeviceButtonClicked(eventArguments, eventType, bIOIsOverGraph);
            bool verticalScrollBarHandled = HandleVerticalScrollBarsDeviceButtonClicked(eventArguments, eventType, bIOIsOverGraph);
            if (horizontalScrollBarHandled || verticalScrollBarHandled)
                return true;

            // standard legendbox interactivity.
            if ((m_listLegendBoxes != null) && (m_listLegendBoxes.Count > 0))
            {
                // Legend boxes are tested from the end of the list backwards, so a box added later
                // gets the click before earlier ones.
                for (int ci = m_listLegendBoxes.Count - 1; ci >= 0; ci--)
                {
                    LegendBoxXY legend = m_listLegendBoxes[ci];
                    if ((legend != null) && (legend.m_bVisible) && (legend.m_bUserInteraction))
                    {
                        // The hit test uses the truncated pointer position against the inclusive
                        // placement rectangle. Checkbox and entry clicks are tried only inside
                        // that rectangle.
                        if (iMouseCoordX >= legend.m_rectPlacement.X && iMouseCoordX <= legend.m_rectPlacement.Right && iMouseCoordY >= legend.m_rectPlacement.Y && iMouseCoordY <= legend.m_rectPlacement.Bottom)
                        {
                            IList<SeriesBaseXY> listSeries = GetAll2DSeries();
                            // Hover memory for entries and checkboxes is cleared before the click
                            // is handled.
                            legend.m_oldSeriesLegendEntryMouseHovered = null;
                            legend.m_oldSeriesCheckBoxMouseHovered = null;

                            // When checkboxes are shown, clicks go to series checkboxes. Entry
                            // clicks are handled only without checkboxes and when
                            // m_bMoveFromSeriesTitle is false. Each series is cast to
                            // LegendBoxObject, so a series that cannot be cast throws
                            // InvalidCastException.
                            if (legend.m_bShowCheckboxes)
                            {
                                foreach (SeriesBaseXY series in listSeries)
                                {
                                    if (((LegendBoxObject)series).HandleLegendBoxCheckBoxClick(iMouseCoordX, iMouseCoordY, legend, this))
                                    {
                                        return true;
                                    }
                                }
                            }
                            else
                            {
                                if (!legend.m_bMoveFromSeriesTitle)
                                {
                                    foreach (SeriesBaseXY series in listSeries)
                                    {
                                        if (((LegendBoxObject)series).HandleLegendBoxEntryClick(iMouseCoordX, iMouseCoordY, legend, this))
                                        {
                                            return true;
                                        }
                                    }
                                }
                            }
                        }
                        // Legend scroll bars and the legend body are checked even when the pointer
                        // is outside the placement rectangle, since they are not gated by the hit
                        // test above.
                        if (HandleDeviceButtonClickedOnLegendBoxScrollBars(legend, eventArguments, eventType, bIOIsOverGraph))
                            return true;

                        legend.HandleDeviceButtonClicked(eventArguments,
                                                          eventType,
                                                          UserInteractiveDragTarget.DraggedOrigin,
                                                          true,
                                                          bIOIsOverGraph,
                                                          false);
                        // A legend that leaves the Default state becomes the active object, so it
                        // receives the following move and release events first.
                        if (legend.m_interactionStateInteractive != UserInteractiveObject.InteractionState.Default)
                        {
                            m_mouseButtonStatus.m_activeObject = legend;
                            return true;
                        }
                    }
                }
            }

            // annotations in front.
            Int32 iCountDynamicalAnnotations = m_graph.m_listAnnotations.Count;
            // Front annotations are skipped entirely while zooming. Their interaction states are
            // not tested, so they never end this method or take the active slot here.
            if ((m_xDrawingMode != XDrawingMode.Zooming) && (iCountDynamicalAnnotations > 0))
            {
                Annotations.AnnotationXY annotationXY;
                for (int ci = iCountDynamicalAnnotations - 1; ci >= 0; ci--)
                {
                    annotationXY = m_graph.m_listAnnotations[ci];
                    if ((annotationXY.m_bVisible) && (!annotationXY.m_bBehind) && (!annotationXY.m_bRenderBehindAxes))
                    {
                        annotationXY.HandleDeviceButtonClicked(eventArguments,
                                                                eventType,
                                                                UserInteractiveDragTarget.DraggedOrigin,
                                                                false,
                                                                false,
                                                                false);
                    }
                }
            }
            // interactive annotation.
            if ((m_xDrawingMode != XDrawingMode.Zooming) && (m_graph.m_annotationXYInteractive != null))
            {
                // The interactive annotation is made interactive just for this call. If it leaves
                // Default, it is handed to the graph through SetInteractiveObject. Afterwards it
                // is reset to non-interactive, out of free mode and to AxesOrigo placement, and
                // handling continues with the titles.
                AnnotationXY annotationTemp = m_graph.m_annotationXYInteractive;
                annotationTemp.m_bUserInteraction = true;
                annotationTemp.HandleDeviceButtonClicked(eventArguments,
                                                          eventType,
                                                          UserInteractiveDragTarget.DraggedOrigin,
                                                          true,
                                                          bIOIsOverGraph,
                                                          false);
                if (annotationTemp.m_interactionStateInteractive != UserInteractiveObject.InteractionState.Default)
                {
                    m_graph.SetInteractiveObject(annotationTemp, eventArguments);
                }
                annotationTemp.m_bUserInteraction = false;
                annotationTemp.m_bAnnotationInFreemode = false;
                annotationTemp.m_interactionMode = AnnotationBase.PlacementMode.AxesOrigo;
            }

            // titles.
            Int32 iCountTitles = m_listTitles.Count;
            // Each title list is walked backwards, and the first title that leaves Default becomes
            // active and ends the method.
            if (iCountTitles > 0)
            {
                for (int ci = iCountTitles - 1; ci >= 0; ci--)
                {
                    if (m_listTitles[ci].titleBase != null)
                    {
                        // The entry must hold a TitleBase. With the as cast, any other type gives
                        // null and the following call throws NullReferenceException.
                        Titles.TitleBase titleBase = m_listTitles[ci].titleBase as Titles.TitleBase;
                        titleBase.HandleDeviceButtonClicked(eventArguments,
                                                            eventType,
                                                            UserInteractiveDragTarget.DraggedOrigin,
                                                            false,
                                                            bIOIsOverGraph,
                                                            false);
                        if (titleBase.m_interactionStateInteractive != UserInteractiveObject.InteractionState.Default)
                        {
                            m_mouseButtonStatus.m_activeObject = titleBase;
                            return true;
                        }
                    }
                }
            }
            // The rbluf entries follow the same pattern as the titles above, using their titleBase
            // and the same stop rule.
            Int32 iCountTitlesAboveYAxes = rbluf.Count;
            if (iCountTitlesAboveYAxes > 0)
            {
                for (int ci = iCountTitlesAboveYAxes - 1; ci >= 0; ci--)
                {
                    if (rbluf[ci].titleBase != null)
                    {
                        Titles.TitleBase titleBase = rbluf[ci].titleBase as Titles.TitleBase;
                        titleBase.HandleDeviceButtonClicked(eventArguments,
                                                            eventType,
                                                            UserInteractiveDragTarget.DraggedOrigin,
                                                            false,
                                                            bIOIsOverGraph,
                                                            false);
                        if (titleBase.m_interactionStateInteractive != UserInteractiveObject.InteractionState.Default)
                        {
                            m_mouseButtonStatus.m_activeObject = titleBase;
                            return true;
                        }
                    }
                }
            }
            // The rblui entries are handled the same way, after rbluf.
            Int32 iCountTitlesBelowYAxes = rblui.Count;
            if (iCountTitlesBelowYAxes > 0)
            {
                for (int ci = iCountTitlesBelowYAxes - 1; ci >= 0; ci--)
                {
                    if (rblui[ci].titleBase != null)
                    {
                        Titles.TitleBase titleBase = rblui[ci].titleBase as Titles.TitleBase;
                        titleBase.HandleDeviceButtonClicked(eventArguments,
                                                            eventType,
                                                            UserInteractiveDragTarget.DraggedOrigin,
                                                            false,
                                                            bIOIsOverGraph,
                                                            false);
                        if (titleBase.m_interactionStateInteractive != UserInteractiveObject.InteractionState.Default)
                        {
                            m_mouseButtonStatus.m_activeObject = titleBase;
                            return true;
                        }
                    }
                }
            }

            #region YAxis
            // Every Y axis title is tried before any Y axis units text, each pass running from the
            // last axis to the first. A visible axis with a visible, interactive title is
            // required.
            if (m_listYAxes != null && m_listYAxes.Count > 0)
            {
                for (int ci = m_listYAxes.Count - 1; ci >= 0; ci--)
                {
                    if (m_listYAxes[ci] != null && m_listYAxes[ci].m_bVisible && m_listYAxes[ci].m_title != null)
                    {
                        Titles.TitleBase titleAxis = m_listYAxes[ci].m_title;
                        if (titleAxis.m_bVisible && titleAxis.m_bUserInteraction)
                        {
                            titleAxis.HandleDeviceButtonClicked(eventArguments,
                                                                eventType,
                                                                UserInteractiveDragTarget.DraggedOrigin,
                                                                false,
                                                                bIOIsOverGraph,
                                                                false);
                            if (titleAxis.m_interactionStateInteractive != UserInteractiveObject.InteractionState.Default)
                            {
                                m_mouseButtonStatus.m_activeObject = titleAxis;
                                return true;
                            }
                        }
                    }
                }
                // The second pass offers the click to the units text of each visible Y axis under
                // the same visibility and interaction rules.
                for (int ci = m_listYAxes.Count - 1; ci >= 0; ci--)
                {
                    if (m_listYAxes[ci] != null && m_listYAxes[ci].m_bVisible && m_listYAxes[ci].m_units != null)
                    {
                        Titles.TitleBase titleAxis = m_listYAxes[ci].m_units;
                        if (titleAxis.m_bVisible && titleAxis.m_bUserInteraction)
                        {
                            titleAxis.HandleDeviceButtonClicked(eventArguments,
                                                                eventType,
                                                                UserInteractiveDragTarget.DraggedOrigin,
                                                                false,
                                                                bIOIsOverGraph,
                                                                false);
                            if (titleAxis.m_interactionStateInteractive != UserInteractiveObject.InteractionState.Default)
                            {
                                m_mouseButtonStatus.m_activeObject = titleAxis;
                                return true;
                            }
                        }
                    }
                }
            }
            #endregion
            #region XAxis
            // X axis titles and units follow the Y axes and use the same two-pass order.
            if (m_listXAxes != null && m_listXAxes.Count > 0)
            {
                for (int ci = m_listXAxes.Count - 1; ci >= 0; ci--)
                {
                    if (m_listXAxes[ci] != null && m_listXAxes[ci].m_bVisible && m_listXAxes[ci].m_title != null)
                    {
                        Titles.TitleBase titleAxis = m_listXAxes[ci].m_title;
                        if (titleAxis.m_bVisible && titleAxis.m_bUserInteraction)
                        {
                            titleAxis.HandleDeviceButtonClicked(eventArguments,
                                                                eventType,
                                                                UserInteractiveDragTarget.DraggedOrigin,
                                                                false,
                                                                bIOIsOverGraph,
                                                                false);
                            if (titleAxis.m_interactionStateInteractive != UserInteractiveObject.InteractionState.Default)
                            {
                                m_mouseButtonStatus.m_activeObject = titleAxis;
                                return true;
                            }
                        }
                    }
                }
                for (int ci = m_listXAxes.Count - 1; ci >= 0; ci--)
                {
                    if (m_listXAxes[ci] != null && m_listXAxes[ci].m_bVisible && m_listXAxes[ci].m_units != null)
                    {
                        Titles.TitleBase titleAxis = m_listXAxes[ci].m_units;
                        if (titleAxis.m_bVisible && titleAxis.m_bUserInteraction)
                        {
                            titleAxis.HandleDeviceButtonClicked(eventArguments,
                                                                eventType,
                                                                UserInteractiveDragTarget.DraggedOrigin,
                                                                false,
                                                                bIOIsOverGraph,
                                                                false);
                            if (titleAxis.m_interactionStateInteractive != UserInteractiveObject.InteractionState.Default)
                            {
                                m_mouseButtonStatus.m_activeObject = titleAxis;
                                return true;
                            }
                        }
                    }
                }
            }
            #endregion
            // standard annotations and chart background.
            #region Annotations
            for (int ci = iCountDynamicalAnnotations - 1; ci >= 0; ci--)
            {
                Annotations.AnnotationXY annotationXY = m_graph.m_listAnnotations[ci];
                if ((annotationXY.m_bVisible) && (annotationXY.m_bBehind ^ annotationXY.m_bRenderBehindAxes))
                {
                    annotationXY.HandleDeviceButtonClicked(eventArguments,
                                                            eventType,
                                                            UserInteractiveDragTarget.DraggedOrigin,
                                                            false,
                                                            bIOIsOverGraph,
                                                            false);
                    if (annotationXY.m_interactionStateInteractive != UserInteractiveObject.InteractionState.Default)
                    {
                        m_mouseButtonStatus.m_activeObject = annotationXY;
                        // When the claimed annotation is in free mode, every other annotation in
                        // m_listAnnotations that is also in free mode is switched out and its draw
                        // data freed. At most one chart update is raised, and only if something
                        // changed.
                        if(annotationXY.m_bAnnotationInFreemode)
                        {
                            bool UpdatePlot = false;
                            if (m_listAnnotations != null)
                            {
                                foreach (Annotations.AnnotationXY item in m_listAnnotations)
                                {
                                    if (item != annotationXY)
                                        if (item.m_bAnnotationInFreemode)
                                        {
                                            item.m_bAnnotationInFreemode = false;
                                            UpdatePlot = true;
                                            item.FreeDrawData(GraphicsContext.Current);

                                        }
                                }
                                if (UpdatePlot)
                                    OnUpdateChart(this, this, 0, "");
                            }
                        }
                        return true;
                    }
                }
            }
            #endregion
            #region ChartEventMarker and SeriesEventMarker
            // A missing cursor list counts as zero cursors, so both cursor loops are skipped.
            Int32 iCountCursors = m_listCursors != null ? m_listCursors.Count : 0;
            int iCursorIndex = 0;
            LineSeriesCursor cursorIsDragging = null;
            // Every front cursor gets the event in forward order; there is no early exit.
            // cursorIsDragging holds the first cursor found already dragging or, failing that, the
            // first to claim. The last cursor to claim becomes the active object.
            for (; iCursorIndex < iCountCursors; iCursorIndex++)
            {
                LineSeriesCursor tempCursor = m_listCursors[iCursorIndex];
                if (!tempCursor.m_bBehind)
                {
                    if (tempCursor.m_interactionStateInteractive == UserInteractiveObject.InteractionState.Drag)
                    {
                        cursorIsDragging = tempCursor;
                    }
                    tempCursor.HandleDeviceButtonClicked(eventArguments, eventType, UserInteractiveDragTarget.DraggedOrigin, false, bIOIsOverGraph, false);
                    if (tempCursor.m_interactionStateInteractive != UserInteractiveObject.InteractionState.Default)
                    {
                        m_mouseButtonStatus.m_activeObject = tempCursor;
                        if (cursorIsDragging == null)
                        {
                            cursorIsDragging = tempCursor;
                        }
                        sethandled = true;
                    }
                }
            }
            // If a cursor was dragging but another object ended up active, the dragging cursor is
            // recorded as dominating so the series stage can later idle or restore it.
            if (cursorIsDragging != null && cursorIsDragging != m_mouseButtonStatus.m_activeObject)
            {
                m_interactiveObjectMouseButtonStatusIsActiveAnotherInteractiveObjectDominates = cursorIsDragging;
            }
            List<ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY> listSerieses = this.GetAllSeriesXY();

            // ChartEventMarker
            Int32 iCountChartEventMarker = m_listChartEventMarkers != null ? m_listChartEventMarkers.Count : 0;
            // Chart event markers are walked backwards. Once a marker claims the event, this
            // method returns true. A marker that is not in front is returned to idle. A front
            // marker gives way to a front dragging cursor and otherwise becomes active.
            for (int i = iCountChartEventMarker - 1; i >= 0; i--)
            {
                ChartEventMarker eventMarker = m_listChartEventMarkers[i];
                sethandled |= eventMarker.HandleDeviceButtonClicked(eventArguments, eventType, UserInteractiveDragTarget.DraggedOrigin, false, bIOIsOverGraph, false);
                if (eventMarker.m_interactionStateInteractive != UserInteractiveObject.InteractionState.Default)
                {
                    if (!eventMarker.m_bInFront)
                    {
                        SetInteractiveObjectToIdle(eventMarker);
                    }
                    else
                    {
                        if (cursorIsDragging != null && cursorIsDragging.m_bInFront)
                        {
                            m_mouseButtonStatus.m_activeObject = cursorIsDragging;
                            SetInteractiveObjectToIdle(eventMarker);
                            return true;
                        }
                        else
                        {

                            m_mouseButtonStatus.m_activeObject = eventMarker;
                        }
                    }
                    return true;
                }
                else if (eventMarker.m_label != null && eventMarker.m_label.m_bVisible)
                {
                    eventMarker.m_label.HandleDeviceButtonClicked(eventArguments, eventType, UserInteractiveDragTarget.DraggedOrigin, false, bIOIsOverGraph, false);
                    if (eventMarker.m_label.m_interactionStateInteractive != UserInteractiveObject.InteractionState.Default)
                    {
                        if (!eventMarker.m_label.m_bInFront)
                        {
                            SetInteractiveObjectToIdle(eventMarker.m_label);
                        }
                        else
                        {
                            m_mouseButtonStatus.m_activeObject = eventMarker.m_label;
                            sethandled = true;
                        }
                    }
                }
            }

            // SeriesEventMarker
            foreach (var series in listSerieses)
            {
                IList<ElvaRo.WPF.Charting.EventMarkers.SeriesEventMarker> list = null;
                if (series is ElvaRo.WPF.Charting.SeriesXY.BlockSeriesBase)
                {
                    list = (series as ElvaRo.WPF.Charting.SeriesXY.BlockSeriesBase).m_listSeriesEventMarkers;
                }
                else if (series is ElvaRo.WPF.Charting.SeriesXY.PointLineSeriesBase)
                {
                    list = (series as ElvaRo.WPF.Charting.SeriesXY.PointLineSeriesBase).m_listSeriesEventMarkers;
                }
                else if (series is ElvaRo.WPF.Charting.SeriesXY.StockSeries)
                {
                    list = (series as ElvaRo.WPF.Charting.SeriesXY.StockSeries).m_listSeriesEventMarkers;
                }
                else if (series is ElvaRo.WPF.Charting.SeriesXY.HighLowSeriesBase)
                {
                    list = (series as ElvaRo.WPF.Charting.SeriesXY.HighLowSeriesBase).m_listSeriesEventMarkers;
                }

                if (list != null)
                {
                    for (int i = list.Count - 1; 0 <= i; i--)
                    {
                        ElvaRo.WPF.Charting.EventMarkers.SeriesEventMarker eventMarker = list[i];
                        // Series event markers must be visible to take part. Unlike chart event
                        // markers, a claimed series marker does not end the method unless a front
                        // dragging cursor wins, so scanning continues across markers and series.
                        if (eventMarker.m_bVisible)
                        {
                            eventMarker.HandleDeviceButtonClicked(eventArguments, eventType, UserInteractiveDragTarget.DraggedOrigin, false, bIOIsOverGraph, false);
                            if (eventMarker.m_interactionStateInteractive != UserInteractiveObject.InteractionState.Default)
                            {
                                if (!eventMarker.m_bInFront)
                                {
                                    SetInteractiveObjectToIdle(eventMarker);
                                }
                                else
                                {
                                    if (cursorIsDragging != null && cursorIsDragging.m_bInFront)
                                    {
                                        m_mouseButtonStatus.m_activeObject = cursorIsDragging;
                                        SetInteractiveObjectToIdle(eventMarker);
                                        return true;
                                    }
                                    m_mouseButtonStatus.m_activeObject = eventMarker;
                                }
                                sethandled = true;
                            }
                            else if (eventMarker.m_label != null && eventMarker.m_label.m_bVisible)
                            {
                                eventMarker.m_label.HandleDeviceButtonClicked(eventArguments, eventType, UserInteractiveDragTarget.DraggedOrigin, false, bIOIsOverGraph, false);
                                if (eventMarker.m_label.m_interactionStateInteractive != UserInteractiveObject.InteractionState.Default)
                                {
                                    if (!eventMarker.m_label.m_bInFront)
                                    {
                                        SetInteractiveObjectToIdle(eventMarker.m_label);
                                    }
                                    else
                                    {
                                        m_mouseButtonStatus.m_activeObject = eventMarker.m_label;
                                        sethandled = true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            #endregion
            // Any claim by a front cursor, event marker or label ends handling here, before axes
            // and series are considered.
            if (sethandled)
                return true;
            // Axes
            List<AxisXYBase> axes = new List<AxisXYBase>(m_listYAxes.Count + m_listXAxes.Count);
            axes.AddRange(m_listYAxes);
            axes.AddRange(m_listXAxes);
            for (int i = 0; i < axes.Count; i++)
            {
                AxisXYBase axis = axes[i];
                if ((axis != null) && (axis.m_bVisible))
                {
                    axis.HandleDeviceButtonClicked(eventArguments, eventType, UserInteractiveDragTarget.DraggedOrigin, true, bIOIsOverGraph, false);
                    if (axis.m_interactionStateTickDragging != UserInteractiveObject.InteractionState.Default)
                    {
                        sethandled = true;
                        m_mouseButtonStatus.m_activeObject = axis;
                    }
                }
            }
            // True means the active slot is free, so the series helper may assign its winner
            // directly. The helper sets it to false once it does so.
            bool mouseOverSeriesChecked = m_mouseButtonStatus.m_activeObject == null;
            sethandled |= HandleDeviceButtonClickedSeriesesOnChartNormal(eventArguments,
                                                                eventType,
                                                                bIOIsOverGraph,
                                                                ref mouseOverSeriesChecked,
                                                                listSerieses);
            if (sethandled)
                return true;
            // cursors after series
            for (int iCursorIndexRe = 0; iCursorIndexRe < iCountCursors; iCursorIndexRe++)
            {
                LineSeriesCursor cursor = m_listCursors[iCursorIndexRe];
                if (cursor.m_bBehind)
                {
                    if (cursor.m_interactionStateInteractive == UserInteractiveObject.InteractionState.Drag)
                    {
                        cursorIsDragging = cursor;
                    }
                    cursor.HandleDeviceButtonClicked(eventArguments, eventType, UserInteractiveDragTarget.DraggedOrigin, false, bIOIsOverGraph, false);
                    if (cursor.m_interactionStateInteractive != UserInteractiveObject.InteractionState.Default)
                    {
                        m_mouseButtonStatus.m_activeObject = cursor;
                        if (cursorIsDragging == null)
                        {
                            cursorIsDragging = cursor;
                        }
                        sethandled = true;
                    }
                }
            }
            if (cursorIsDragging != null && cursorIsDragging != m_mouseButtonStatus.m_activeObject)
            {
                m_interactiveObjectMouseButtonStatusIsActiveAnotherInteractiveObjectDominates = cursorIsDragging;
            }

            if (sethandled)
                return true;

            #region Annotations behind axes
            // The annotation count is read again, and only annotations with both m_bBehind and
            // m_bRenderBehindAxes set are tried, giving them the lowest priority among the chart's
            // objects.
            Int32 iCountAnnotationXY = m_graph.m_listAnnotations.Count;
            for (int ci = iCountAnnotationXY - 1; ci >= 0; ci--)
            {
                Annotations.AnnotationXY annotationXY = m_graph.m_listAnnotations[ci];
                if ((annotationXY.m_bVisible) && (annotationXY.m_bBehind) && (annotationXY.m_bRenderBehindAxes))
                {
                    annotationXY.HandleDeviceButtonClicked(eventArguments,
                                                           eventType,
                                                           UserInteractiveDragTarget.DraggedOrigin,
                                                           false,
                                                           bIOIsOverGraph,
                                                           false);
                    if (annotationXY.m_interactionStateInteractive != UserInteractiveObject.InteractionState.Default)
                    {
                        m_mouseButtonStatus.m_activeObject = annotationXY;
                        if (annotationXY.m_bAnnotationInFreemode)
                        {
                            bool UpdatePlot = false;
                            if (m_listAnnotations != null)
                            {
                                foreach (Annotations.AnnotationXY item in m_listAnnotations)
                                {
                                    if (item != annotationXY)
                                        if (item.m_bAnnotationInFreemode)
                                        {
                                            item.m_bAnnotationInFreemode = false;
                                            UpdatePlot = true;
                                            item.FreeDrawData(GraphicsContext.Current);

                                        }
                                }
                                if (UpdatePlot)
                                    OnUpdateChart(this, this, 0, "");
                            }
                        }
                        return true;
                    }
                }
            }
            #endregion
            // When nothing has claimed the click, the general click response runs. Then, on a
            // primary button, a map selection is raised for the current polygon and the map item
            // layer under the pointer.
            responseToMouseClick(eventArguments);
            //map polygon and line selection
            if (m_map != null && m_map.m_polygon != null && eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Primary))
            {
                m_map.OnMapItemsSelected(m_map.m_polygon, m_map.m_iMouseOverMapItemLayer);
            }

            // Falling through to here reports the click as unhandled, even when a map selection
            // was raised.
            return false;
        }

        /// <summary>
        /// Offers the click to every series in forward order and sorts claimants into three groups:
        /// the first Band with m_bOldBandRightInterActive set, which stops the scan; the first
        /// other series that claims; and later claimants, which are returned to idle. For example,
        /// if A claims, then B claims, then such a Band C claims, then single is A, the checked
        /// list is [B] and C wins, so A and B are idled. Returns true when any series claimed.
        /// </summary>
        private bool HandleDeviceButtonClickedSeriesesOnChartNormal(UserInteractiveDeviceEventArgs eventArguments,
                                                                    UserInteractiveDeviceEventType eventType,
                                                                    bool bIOIsOverGraph,
                                                                    ref bool mouseOverSeriesChecked,
                                                                    List<ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY> listSerieses)
        {
            // Capacity is set to the series count, which is the most the checked list can hold.
            List<ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY> listSeriesChecked = new List<ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY>(listSerieses.Count);
            Band bandInteractive = null;
            SeriesBaseXY singlePointerOverSeries = null;
            bool eventHandled = false;
            for (int ci = 0; ci < listSerieses.Count; ci++)
            {
                SeriesBaseXY series = listSerieses[ci];
                series.HandleDeviceButtonClicked(eventArguments,
                                                 eventType,
                                                 UserInteractiveDragTarget.DraggedOrigin,
                                                 true,
                                                 bIOIsOverGraph,
                                                 false);
                if (series.m_interactionStateInteractive != UserInteractiveObject.InteractionState.Default)
                {
                    eventHandled = true;
                    if (bandInteractive == null && series is Band && (series as Band).m_bOldBandRightInterActive)
                    {
                        bandInteractive = series as Band;
                        break;
                    }
                    else if (singlePointerOverSeries == null)
                    {
                        singlePointerOverSeries = series;
                    }
                    else if (series.m_interactionStateInteractive != UserInteractiveObject.InteractionState.Default)
                    {
                        listSeriesChecked.Add(series);
                    }
                }
            }
            // A flagged band outranks the other series. It takes a free active slot, replaces an
            // active series (which is idled), or is itself idled when a non-series object holds
            // the slot.
            if (bandInteractive != null)
            {
                if (mouseOverSeriesChecked)
                {
                    m_mouseButtonStatus.m_activeObject = bandInteractive;
                    mouseOverSeriesChecked = false;
                }
                else if (m_mouseButtonStatus.m_activeObject != bandInteractive)
                {
                    if (m_mouseButtonStatus.m_activeObject is SeriesBaseXY)
                    {
                        SetInteractiveObjectToIdle(m_mouseButtonStatus.m_activeObject as SeriesBaseXY);
                        m_mouseButtonStatus.m_activeObject = bandInteractive;
                    }
                    else
                    {
                        SetInteractiveObjectToIdle(bandInteractive);
                    }
                }
                foreach (SeriesBaseXY series in listSeriesChecked)
                {
                    SetInteractiveObjectToIdle(series);
                }
                if (singlePointerOverSeries != null)
                {
                    SetInteractiveObjectToIdle(singlePointerOverSeries);
                }
            }
            else if (singlePointerOverSeries != null)
            {
                if (mouseOverSeriesChecked)
                {
                    m_mouseButtonStatus.m_activeObject = singlePointerOverSeries;
                    mouseOverSeriesChecked = false;
                }
                else if (m_mouseButtonStatus.m_activeObject != singlePointerOverSeries)
                {
                    if (m_mouseButtonStatus.m_activeObject is SeriesBaseXY)
                    {
                        SetInteractiveObjectToIdle(m_mouseButtonStatus.m_activeObject as SeriesBaseXY);
                        m_mouseButtonStatus.m_activeObject = singlePointerOverSeries;
                    }
                    else if (m_mouseButtonStatus.m_activeObject is UserInteractiveObject)
                    {
                        UserInteractiveObject interactiveObject = m_mouseButtonStatus.m_activeObject as UserInteractiveObject;
                        if (interactiveObject.m_interactionStateInteractive == UserInteractiveObject.InteractionState.Default)
                        {
                            if (eventType == UserInteractiveDeviceEventType.ButtonUp)
                            {
                                m_interactiveObjectMouseButtonStatusIsActiveAnotherInteractiveObjectDominates = null;
                            }
                            m_mouseButtonStatus.m_activeObject = singlePointerOverSeries;
                        }
                        else if (interactiveObject.m_interactionStateInteractive == UserInteractiveObject.InteractionState.Drag)
                        {
                            if (!interactiveObject.m_bInFront)
                            {
                                SetInteractiveObjectToIdle(interactiveObject);
                                m_mouseButtonStatus.m_activeObject = singlePointerOverSeries;
                            }
                            else
                            {
                                SetInteractiveObjectToIdle(singlePointerOverSeries);
                            }
                        }
                        else
                        {
                            SetInteractiveObjectToIdle(singlePointerOverSeries);
                        }
                    }
                    else
                    {
                        SetInteractiveObjectToIdle(singlePointerOverSeries);
                    }
                }
                foreach (SeriesBaseXY series in listSeriesChecked)
                {
                    SetInteractiveObjectToIdle(series);
                }
            }
            else
            {
                // When no series claimed, only cleanup is done. ButtonUp over an idle active
                // object clears the dominating record. A dragging active object is idled when
                // behind; when in front and not itself the dominating object, the recorded
                // dominating object is idled instead.
                UserInteractiveObject interactiveObject = m_mouseButtonStatus.m_activeObject as UserInteractiveObject;
                if (interactiveObject != null)
                {
                    if (interactiveObject.m_interactionStateInteractive == UserInteractiveObject.InteractionState.Default)
                    {
                        if (eventType == UserInteractiveDeviceEventType.ButtonUp)
                        {
                            m_interactiveObjectMouseButtonStatusIsActiveAnotherInteractiveObjectDominates = null;
                        }
                    }
                    else if (interactiveObject.m_interactionStateInteractive == UserInteractiveObject.InteractionState.Drag)
                    {
                        if (!interactiveObject.m_bInFront)
                        {
                            SetInteractiveObjectToIdle(interactiveObject);
                        }
                        else if (interactiveObject != m_interactiveObjectMouseButtonStatusIsActiveAnotherInteractiveObjectDominates)
                        {
                            SetInteractiveObjectToIdle(m_interactiveObjectMouseButtonStatusIsActiveAnotherInteractiveObjectDominates as UserInteractiveObject);
                        }
                    }
                    else if (interactiveObject != m_interactiveObjectMouseButtonStatusIsActiveAnotherInteractiveObjectDominates)
                    {
                        SetInteractiveObjectToIdle(m_interactiveObjectMouseButtonStatusIsActiveAnotherInteractiveObjectDominates as UserInteractiveObject);
                    }
                }
            }
            // The result reflects whether any series claimed the event, even if that series was
            // idled afterwards.
            return eventHandled;
        }

    }
}

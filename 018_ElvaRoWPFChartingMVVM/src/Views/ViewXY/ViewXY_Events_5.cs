/*
 * Routes one pointer move over the XY view through a fixed priority chain of hit tests and returns
 * true as soon as a stage takes the move. In the Idle zoom-pan state it first continues the
 * interaction already held in m_mousedObject. It then tests, in order, front annotations, the
 * chart title, scroll bars, legend boxes, the m_annotationMapPowered annotation, axes, annotations
 * with exactly one "behind" flag, series, polygon and band titles, axis titles and units, front
 * cursors, and event markers. In the Zooming state it rebuilds the zoom rectangle draw data, and
 * in the Panning state it pans the axes once a pixel threshold is crossed. Moves that are still
 * unhandled go on to series in draw order, then behind cursors, then annotations with both
 * "behind" flags, and finally map items. subjectInteractiveObject records the object already
 * engaged, so later stages skip it and do not handle it a second time.
 */
using System;
using System.Collections.Generic;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Maps;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.Titles;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
{
    using LinePattern = ElvaRo.RenderingDefinitions.LinePattern;
    using LineAntialias = ElvaRo.RenderingDefinitions.LineAntialias;
    using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;
    public partial class ViewXY : View2D
    {
        /// <summary>
        /// OnPropertyChanged-method is called by the OnMouseMove-method. OnMouseMove-method detects the change in the physical position of the user interactive device
        /// that produces the cursor (mouse cursor or touch screen cursor) either in a graph view or on a chart whole surface.
        /// This method finds whether any interactive surface or add-on object has to be moved and moves them with the location change of the cursor.
        /// </summary>
        /// <param name="eventArguments">Instance of UserInteractiveDeviceEventArgs class including the information of the mouse/touch presses occurred.</param>
        /// <param name="eventType">Type of device move event.</param>
        /// <param name="chart">LightningChart.</param>
        protected override bool UserInteractiveDeviceMoved(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            // Without the chart or its renderer (m_rd) nothing can be hit-tested or drawn, so the
            // move is reported as unhandled before any state is touched.
            if (m_chart == null || m_chart.m_rd == null)
            {
                return false;
            }
            // The View2D handling runs first, whatever this override later decides, and its return
            // value is ignored.
            base.UserInteractiveDeviceMoved(eventArguments, eventType, chart);

            // The position comes from the coordinate the chart stored for this event, not from
            // eventArguments. The casts truncate toward zero, so 120.8 becomes pixel 120.
            RenderingDefinitions.Double2 dmhd = m_chart.m_d2UserInteractiveDeviceEventCoord;
            int iMouseX = (int)dmhd.X;
            int iMouseY = (int)dmhd.Y;
            // A move that MoveOnSameCoordinate reports as a repeat of the same pixel is dropped
            // with false, so no highlight, drag or pan state changes.
            if (this.MoveOnSameCoordinate(iMouseX, iMouseY))
            {
                return false;
            }

            // This is the inverse of the "over graph" flag. It is passed to most
            // HandleDeviceMoveAction calls below, but the annotation loops near the start pass
            // false instead.
            bool bMouseOverView = !m_bUserInteractiveDeviceIsOverGraph;
            // Stays null unless the held object is mid-interaction or a series is hit later. Every
            // stage after that compares against it, so the engaged object is not run through a
            // second handler during the same move.
            UserInteractiveObject subjectInteractiveObject = null;
            // Captured once and shared by all three annotation loops. Each loop walks the list
            // from the end to the start, so an annotation drawn later (on top) gets the move
            // before those beneath it.
            int iNumberOfZoomPanOperationVisual = m_chart.m_listDrawedAnnotations.Count;
            // Only the Idle state runs the object hit tests. Zooming and panning skip them and go
            // straight to their own branches below.
            if (ZoomPanState == ZoomPanState2D.Idle)
            {
                // When nothing is held, a series that the ChartManager reports as being dragged is
                // adopted as the moused object, but only while the primary button is down.
                if (m_mousedObject.Item == null && m_chart.ChartManager != null)
                {
                    SeriesBaseXY interactiveSeries = m_chart.ChartManager.seriesUnderDragging;
                    if (eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Primary) && interactiveSeries != null)
                    {
                        m_mousedObject.Item = interactiveSeries;
                    }
                }

                // A held object that is mid-interaction gets the move first, ahead of every hit
                // test, so a drag keeps going even when the pointer leaves the object.
                if (m_mousedObject.Item is UserInteractiveObject)
                {
                    UserInteractiveObject iobj = m_mousedObject.Item as UserInteractiveObject;
                    // Any state other than IdleOver, Idle or Release counts as an active
                    // interaction.
                    if (iobj.m_interactionState != UserInteractiveObject.InteractionState.IdleOver &&
                        iobj.m_interactionState != UserInteractiveObject.InteractionState.Idle &&
                        iobj.m_interactionState != UserInteractiveObject.InteractionState.Release)
                    {
                        subjectInteractiveObject = iobj;

                        // If the held object still accepts the move, the move ends here with true.
                        // If it refuses, it is released further down so the hit tests that follow
                        // can pick a new target.
                        if (HandleDeviceMoveAction(eventArguments, bMouseOverView, iobj))
                        {
                            if (m_mousedObject.Item is SeriesBaseXY)
                            {
                                SeriesBaseXY series = m_mousedObject.Item as SeriesBaseXY;
                                // m_seriesDragged is set only while the series is actually in the
                                // Drag state, and cleared for any other active state.
                                if (series.m_interactionState == UserInteractiveObject.InteractionState.Drag)
                                {
                                    m_seriesDragged = series;
                                }
                                else
                                {
                                    m_seriesDragged = null;
                                }

                                if (m_chart.m_chartManager != null && m_seriesDragged != null)
                                {
                                    // A dragged series hands the current pixel to the chart
                                    // manager and ends the move. The axis handling in the else
                                    // branch is reached only when no drag is in progress.
                                    m_chart.m_chartManager.ChartManager_OnAppropriateDragPositionAssigned(m_chart, this, series, new PointInt(iMouseX, iMouseY));
                                    return true;
                                }
                                else if (!ProcessAxesUserInteraction(eventArguments, eventType, bMouseOverView))
                                {
                                    HandleXAxesMouseInteraction(eventArguments, eventType, bMouseOverView);
                                }
                            }
                            else if (m_mousedObject.Item is AxisXYBase)
                            {
                                AxisXYBase ax = m_mousedObject.Item as AxisXYBase;
                                // Dragging the whole axis marks the map's draw data for refresh.
                                // m_bDontUpdateOnPan is cleared for linear scales. For other
                                // scales it is set when the minimum is at or below
                                // m_dZeroLogClamp; for example, a minimum of 0.001 against a clamp
                                // of 0.01 sets it to true.
                                if (ax.m_enumMouseActionState == AxisXYBase.AxisAction.DraggingAxis)
                                {
                                    if (m_map != null)
                                    {
                                        m_map.m_bRefreshDrawData = true;
                                    }

                                    if (ax.m_scaleType == ScaleType.Linear)
                                    {
                                        ax.m_bDontUpdateOnPan = false;
                                    }
                                    else
                                    {
                                        ax.m_bDontUpdateOnPan = ax.m_dMinimum <= ax.m_dZeroLogClamp;
                                    }
                                }
                                else if (ax.m_enumMouseActionState == AxisXYBase.AxisAction.DraggingMinNib || ax.m_enumMouseActionState == AxisXYBase.AxisAction.DraggingMaxNib)
                                {
                                    if (m_map != null)
                                    {
                                        m_map.m_bRefreshDrawData = true;
                                    }
                                    m_autoLabelLocator.FullRecalculatePositions();
                                }
                            }
                            // Reached for every held object type that accepted the move, including
                            // types with no branch above.
                            return true;
                        }
                        else
                        {
                            // The held object refused the move, so it is dropped and the hit tests
                            // below choose the next target.
                            m_mousedObject.Item = null;
                        }
                    }
                    else if (iobj.m_interactionState == UserInteractiveObject.InteractionState.Idle)
                    {
                        // An object that has gone fully Idle is released. IdleOver and Release
                        // states keep their hold.
                        m_mousedObject.Item = null;
                    }
                }

                for (int iZoomPanOperationVisual = iNumberOfZoomPanOperationVisual - 1; 0 <= iZoomPanOperationVisual; iZoomPanOperationVisual--)
                {
                    AnnotationXY uivo = m_chart.m_listDrawedAnnotations[iZoomPanOperationVisual];
                    // Only visible annotations with neither "behind" flag are tested here. The
                    // held object is tested whatever its flags are.
                    if ((uivo.Visible && !uivo.m_bBehind && !uivo.m_bRenderBehindAxes) || (uivo == m_mousedObject.Item))
                    {
                        if (this.HandleDeviceMoveAction(eventArguments, false, uivo))
                        {
                            return true;
                        }
                    }
                }

                // The chart title is tested only when it is visible, interactive and not already
                // the engaged object.
                if (m_chart.m_title != null && m_chart.m_title.m_bVisible && m_chart.m_title.m_bUserInteraction &&
                    subjectInteractiveObject != m_chart.m_title && HandleDeviceMoveAction(eventArguments, bMouseOverView, m_chart.m_title))
                {
                    // Detected movement on view title.
                    return true;
                }

                // Both scroll bar handlers run on every pass, because their results are stored
                // before being combined. A change in the first does not skip the second.
                bool scrollbarChanged = HandleHorizontalScrollBarsDeviceMove(eventArguments, bMouseOverView, subjectInteractiveObject);
                bool xScrollbarChanged = HandleVerticalScrollBarsDeviceMove(eventArguments, bMouseOverView, subjectInteractiveObject);

                if (scrollbarChanged || xScrollbarChanged)
                {
                    return true;
                }

                // Legend box events
                if (m_listLegendBoxes != null && 0 < m_listLegendBoxes.Count)
                {
                    // Legend boxes are tested from last to first. Null entries are skipped.
                    for (int iLegendBox = m_listLegendBoxes.Count - 1;
                        0 <= iLegendBox;
                        iLegendBox--)
                    {
                        LegendBoxXY lb = m_listLegendBoxes[iLegendBox];
                        if (lb != null)
                        {
                            // These two fields are cleared on every move for each non-null legend
                            // box, before any visibility or interaction test.
                            lb.mtxgb = null;
                            lb.mtxgc = null;

                            if (lb.m_bVisible && lb.m_bUserInteraction && subjectInteractiveObject != lb)
                            {
                                bool bLBreDraw = false;
                                // When enabled, each series' legend item is tested directly
                                // against the pointer instead of going through
                                // HandleDeviceMoveAction for the box.
                                if (lb.LegendBoxTitleStateUpdateEnabled())
                                {
                                    //Checking LB-items bypassing HandleDeviceMoveAction:
                                    IList<SeriesBaseXY> allSeries = GetAll2DSeries();
                                    bool bItemHighlighted = false;
                                    // The chart's begin-end update counter is saved and set to -1
                                    // while highlights are switched, then restored right after the
                                    // loop. Any early exit added inside the loop must restore it
                                    // as well.
                                    int iChartSeries = m_chart.m_iBeginEndUpdateCount;
                                    m_chart.m_iBeginEndUpdateCount = -1;
                                    lb.mtxgn = false;
                                    // Only the first item under the pointer is highlighted, and
                                    // every other item is released. For example, if the pointer
                                    // overlaps items 2 and 3, item 2 lights up and item 3 is
                                    // switched off.
                                    foreach (SeriesBaseXY series in allSeries)
                                    {
                                        LegendBoxObject lbo = (LegendBoxObject)series;
                                        bool bEngaged = false;
                                        bool bEngagedNew = false;
                                        SeriesBaseXY lboSeries = lbo.m_obj as SeriesBaseXY;
                                        if (lboSeries != null)
                                        {
                                            bEngaged = lboSeries.m_bMoveOverTitle;
                                            if (!bItemHighlighted && lbo.IsOverOnMove(iMouseX, iMouseY, lb, this))
                                            {
                                                // Highlight the LB item:
                                                ((IHighlightingItemInt)lboSeries).SetLegendBoxPermanentHighlight(true);
                                                bLBreDraw = true;
                                                bItemHighlighted = true;
                                            }
                                            else
                                            {
                                                // Release the LB item if previously highlighted:
                                                ((IHighlightingItemInt)lboSeries).SetLegendBoxPermanentHighlight(false);
                                                // A release forces a redraw only if it actually
                                                // changed the item's m_bMoveOverTitle flag.
                                                if (bEngaged != lboSeries.m_bMoveOverTitle)
                                                {
                                                    bLBreDraw = true;
                                                }
                                            }
                                            bEngagedNew = lboSeries.m_bMoveOverTitle;
                                        }
                                        // Axis values at the legend box are shown or hidden only
                                        // when m_bMoveOverTitle flips. When the object is not a
                                        // series, both flags stay false and nothing is called.
                                        if (bEngaged != bEngagedNew)
                                        {
                                            ShowAxisValuesAtLegendBox(bEngagedNew, lboSeries);
                                        }
                                    }
                                    m_chart.m_iBeginEndUpdateCount = iChartSeries;

                                    // A highlighted item ends the move right away. The box's
                                    // scroll bars and its own HandleDeviceMoveAction are skipped,
                                    // and m_bRefreshDraw is not set on this path.
                                    if (bItemHighlighted)
                                    {
                                        lb.m_enumPrevState = lb.m_interactionState;
                                        lb.mtxgn = true;
                                        // The box becomes the moused object only if nothing else
                                        // is already held.
                                        if (m_mousedObject.Item == null)
                                        {
                                            m_mousedObject.Item = lb;
                                        }
                                        return true;
                                    }
                                }

                                // A box that had a highlighted item and is now Idle clears the
                                // permanent highlight on every series' legend item and resets its
                                // mtxgn flag.
                                if (lb.mtxgn && lb.m_interactionState == UserInteractiveObject.InteractionState.Idle)
                                {
                                    foreach (SeriesBaseXY series in this.GetAll2DSeries())
                                    {
                                        SeriesBaseXY lboSeries = ((LegendBoxObject)series).m_obj as SeriesBaseXY;
                                        if (lboSeries != null)
                                        {
                                            ((IHighlightingItemInt)lboSeries).SetLegendBoxPermanentHighlight(false);
                                        }
                                    }
                                    lb.mtxgn = false;
                                }

                                // The box's scroll bars are tried before the box itself. In both
                                // cases the box redraw is requested only if an item's highlight
                                // state changed on this move.
                                if (HandleDeviceMoveOnLegendBoxScrollBars(lb, eventArguments, bMouseOverView))
                                {
                                    if (bLBreDraw)
                                    {
                                        lb.m_bRefreshDraw = true;
                                    }
                                    return true;
                                }
                                else if (HandleDeviceMoveAction(eventArguments, bMouseOverView, lb))
                                {
                                    if (bLBreDraw)
                                    {
                                        lb.m_bRefreshDraw = true;
                                    }
                                    // Device move detected on legend box or any of its items:
                                    return true;
                                }

                                // A highlight change alone still consumes the move, even when
                                // neither the scroll bars nor the box took it.
                                if (bLBreDraw)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }

                if (m_chart.m_annotationMapPowered != null)
                {
                    AnnotationXY chartStatisticsTable = m_chart.m_annotationMapPowered;
                    // User interaction is switched on only for this one hit test. Both exit paths
                    // switch it back off and clear m_bKeepCurrentState, and a miss also forces the
                    // annotation back to Idle.
                    chartStatisticsTable.m_bUserInteraction = true;
                    if (HandleDeviceMoveAction(eventArguments, bMouseOverView, chartStatisticsTable))
                    {
                        chartStatisticsTable.m_bUserInteraction = false;
                        chartStatisticsTable.m_bKeepCurrentState = false;
                        return true;
                    }
                    chartStatisticsTable.m_bUserInteraction = false;
                    chartStatisticsTable.m_bKeepCurrentState = false;
                    chartStatisticsTable.m_interactionState = UserInteractiveObject.InteractionState.Idle;
                }

                // Check the axes:
                List<AxisXYBase> checkAxes = new List<AxisXYBase>(20);
                checkAxes.AddRange(m_listYAxes);
                checkAxes.AddRange(m_listXAxes);
                for (int iAxis = 0; iAxis < checkAxes.Count; iAxis++)
                {
                    AxisXYBase ax = checkAxes[iAxis];
                    if (ax != null && ax.m_bVisible && ax != subjectInteractiveObject &&
                        HandleDeviceMoveAction(eventArguments, bMouseOverView, ax))
                    {
                        // The map's draw data is refreshed only when the accepting axis has
                        // entered a non-idle action, such as a drag.
                        if (ax.m_enumMouseActionState != AxisXYBase.AxisAction.Idle)
                        {
                            if (m_map != null)
                            {
                                m_map.m_bRefreshDrawData = true;
                            }
                        }
                        return true;
                    }
                }

                for (int iZoomPanOperationVisual = iNumberOfZoomPanOperationVisual - 1; 0 <= iZoomPanOperationVisual; iZoomPanOperationVisual--)
                {
                    AnnotationXY uivo = m_chart.m_listDrawedAnnotations[iZoomPanOperationVisual];
                    // The XOR picks annotations with exactly one of the two "behind" flags. Those
                    // with neither flag were tested in the first annotation loop, and those with
                    // both are tested only after the series.
                    if (uivo.Visible && (uivo.m_bBehind ^ uivo.m_bRenderBehindAxes) && uivo != subjectInteractiveObject &&
                        HandleDeviceMoveAction(eventArguments, false, uivo))
                    {
                        return true;
                        // Device move detected on annotation.
                    }
                }

                for (int iTitle = m_listSeriesTitles.Count - 1; 0 <= iTitle; iTitle--)
                {
                    // Titles tied to series, polygon series and bands are each tested from last to
                    // first, using the title object stored in m_titleRelated.
                    if (m_listSeriesTitles[iTitle].m_titleRelated != null)
                    {
                        TitleBase title = m_listSeriesTitles[iTitle].m_titleRelated as TitleBase;
                        if (title.m_bVisible && title != subjectInteractiveObject &&
                            HandleDeviceMoveAction(eventArguments, bMouseOverView, title))
                        {
                            return true;
                        }
                    }
                }

                for (int iTitle = m_listPolygonSeriesTitles.Count - 1; 0 <= iTitle; iTitle--)
                {
                    if (m_listPolygonSeriesTitles[iTitle].m_titleRelated != null)
                    {
                        TitleBase title = m_listPolygonSeriesTitles[iTitle].m_titleRelated as TitleBase;
                        if (title.m_bVisible && title != subjectInteractiveObject &&
                            HandleDeviceMoveAction(eventArguments, bMouseOverView, title))
                        {
                            return true;
                        }
                    }
                }

                for (int iTitle = m_listBandTitles.Count - 1; 0 <= iTitle; iTitle--)
                {
                    if (m_listBandTitles[iTitle].m_titleRelated != null)
                    {
                        TitleBase title = m_listBandTitles[iTitle].m_titleRelated as TitleBase;
                        if (title.m_bVisible && title != subjectInteractiveObject &&
                            HandleDeviceMoveAction(eventArguments, bMouseOverView, title))
                        {
                            return true;
                        }
                    }
                }

                int iNumberOfAxes;

                // Additional Y axis title state changes
                iNumberOfAxes = (m_listYAxes != null) ? m_listYAxes.Count : 0;
                for (int i = iNumberOfAxes - 1; i >= 0; i--)
                {
                    if (m_listYAxes[i] != null &&
                        m_listYAxes[i].m_bVisible &&
                        m_listYAxes[i].m_title != null)
                    {
                        TitleBase titleAxis = m_listYAxes[i].m_title;
                        if (titleAxis.m_bVisible && titleAxis.m_bUserInteraction &&
                            titleAxis != subjectInteractiveObject &&
                            HandleDeviceMoveAction(eventArguments, bMouseOverView, titleAxis))
                        {
                            // Additional Y axis title detected.
                            return true;
                        }
                    }
                }

                // Additional Y axis units state changes
                for (int i = iNumberOfAxes - 1; i >= 0; i--)
                {
                    if (m_listYAxes[i] != null && m_listYAxes[i].m_bVisible && m_listYAxes[i].m_units != null)
                    {
                        TitleBase units = m_listYAxes[i].m_units;
                        if (units.m_bVisible && units.m_bUserInteraction &&
                            units != subjectInteractiveObject &&
                            HandleDeviceMoveAction(eventArguments, bMouseOverView, units))
                        {
                            // Additional Y axis units title detected.
                            return true;
                        }
                    }
                }

                iNumberOfAxes = (m_listXAxes != null) ? m_listXAxes.Count : 0;
                // Additional X axis title state changes
                for (int i = iNumberOfAxes - 1; i >= 0; i--)
                {
                    if (m_listXAxes[i] != null &&
                        m_listXAxes[i].m_bVisible &&
                        m_listXAxes[i].m_title != null)
                    {
                        TitleBase titleAxis = m_listXAxes[i].m_title;
                        if (titleAxis.m_bVisible && titleAxis.m_bUserInteraction &&
                            titleAxis != subjectInteractiveObject &&
                            HandleDeviceMoveAction(eventArguments, bMouseOverView, titleAxis))
                        {
                            // Additional X axis title detected.
                            return true;
                        }
                    }
                }

                // Additional X axis units state changes
                for (int i = iNumberOfAxes - 1; i >= 0; i--)
                {
                    if (m_listXAxes[i] != null && m_listXAxes[i].m_bVisible && m_listXAxes[i].m_units != null)
                    {
                        TitleBase units = m_listXAxes[i].m_units;
                        if (units.m_bVisible && units.m_bUserInteraction &&
                            units != subjectInteractiveObject &&
                            HandleDeviceMoveAction(eventArguments, bMouseOverView, units))
                        {
                            // Additional X axis units title detected.
                            return true;
                        }
                    }
                }

                // While a cursor is held, only that cursor is tested in this pass, so it wins
                // where cursors overlap. Cursors flagged as behind wait until after the series.
                if (m_mousedObject.Item is LineSeriesCursor)
                {
                    // Check first the engaged cursor in case of overlapping:
                    LineSeriesCursor cursor = m_mousedObject.Item as LineSeriesCursor;
                    if (cursor.m_bVisible && cursor != subjectInteractiveObject &&
                        !cursor.m_bBehind && HandleDeviceMoveAction(eventArguments, bMouseOverView, cursor))
                    {
                        // Device move detected on cursor.
                        return true;
                    }
                }
                else
                {
                    int iNumberOfCursors = (m_listCursors != null) ? m_listCursors.Count : 0;
                    for (int i = 0; i < iNumberOfCursors; ++i) // Keep in forwards order so that the cursor in front (appears first) detects mouse event first.
                    {
                        LineSeriesCursor cursor = m_listCursors[i];
                        if (cursor.m_bVisible && cursor != subjectInteractiveObject &&
                            !cursor.m_bBehind && HandleDeviceMoveAction(eventArguments, bMouseOverView, cursor))
                        {
                            // Device move detected on cursor.
                            return true;
                        }
                    }
                }

                // ChartEventMarkers (on Chart)
                int numberOfChartEventMarkers = (m_listChartEventMarkers != null) ? m_listChartEventMarkers.Count : 0;
                // Chart event markers are tested from last to first. A marker's label is tried
                // only when the marker itself misses.
                for (int iMarker = numberOfChartEventMarkers - 1; 0 <= iMarker; iMarker--)
                {
                    if (m_listChartEventMarkers[iMarker].m_bVisible && m_listChartEventMarkers[iMarker] != subjectInteractiveObject)
                    {
                        if (HandleDeviceMoveAction(eventArguments, bMouseOverView, m_listChartEventMarkers[iMarker]))
                        {
                            // Device Move Detected on Chart Event Markers
                            return true;
                        }
                        else //Check chart event marker's label
                        {
                            if (m_listChartEventMarkers[iMarker].m_label != null && m_listChartEventMarkers[iMarker].m_label.m_bVisible &&
                                HandleDeviceMoveAction(eventArguments, bMouseOverView, m_listChartEventMarkers[iMarker].m_label))
                            {
                                // Device Move Detected on Line Event Marker's Label
                                return true;
                            }
                        }
                    }
                }

                // LineSeriesEventMarkers for Digital line series
                foreach (DigitalLineSeries ser in m_listDigitalLineSeries)
                {
                    // Each series type gets the same marker-then-label scan: digital, freeform,
                    // lite line, sample data block, all point line series, stock and high-low
                    // series.
                    numberOfChartEventMarkers = (ser.m_listSeriesEventMarkers != null) ? ser.m_listSeriesEventMarkers.Count : 0;
                    for (int iMarker = numberOfChartEventMarkers - 1; 0 <= iMarker; iMarker--)
                    {
                        if (ser.m_listSeriesEventMarkers[iMarker].m_bVisible && ser.m_listSeriesEventMarkers[iMarker] != subjectInteractiveObject)
                        {
                            if (HandleDeviceMoveAction(eventArguments, bMouseOverView, ser.m_listSeriesEventMarkers[iMarker]))
                            {
                                // Device Move Detected on Chart Event Markers
                                return true;
                            }
                            else //Check chart event marker's label
                            {
                                if (ser.m_listSeriesEventMarkers[iMarker].m_label != null && ser.m_listSeriesEventMarkers[iMarker].m_label.m_bVisible &&
                                    HandleDeviceMoveAction(eventArguments, bMouseOverView, ser.m_listSeriesEventMarkers[iMarker].m_label))
                                {
                                    // Device Move Detected on Line Event Marker's Label
                                    return true;
                                }
                            }
                        }
                    }
                }
                // LineSeriesEventMarkers for freeform line series
                foreach (LiteFreeformLineSeries ser in m_listLiteFreeformLineSeries)
                {
                    numberOfChartEventMarkers = (ser.m_listSeriesEventMarkers != null) ? ser.m_listSeriesEventMarkers.Count : 0;
                    for (int iMarker = numberOfChartEventMarkers - 1; 0 <= iMarker; iMarker--)
                    {
                        if (ser.m_listSeriesEventMarkers[iMarker].m_bVisible && ser.m_listSeriesEventMarkers[iMarker] != subjectInteractiveObject)
                        {
                            if (HandleDeviceMoveAction(eventArguments, bMouseOverView, ser.m_listSeriesEventMarkers[iMarker]))
                            {
                                // Device Move Detected on Chart Event Markers
                                return true;
                            }
                            else //Check chart event marker's label
                            {
                                if (ser.m_listSeriesEventMarkers[iMarker].m_label != null && ser.m_listSeriesEventMarkers[iMarker].m_label.m_bVisible &&
                                    HandleDeviceMoveAction(eventArguments, bMouseOverView, ser.m_listSeriesEventMarkers[iMarker].m_label))
                                {
                                    // Device Move Detected on Line Event Marker's Label
                                    return true;
                                }
                            }
                        }
                    }
                }
                // LineSeriesEventMarkers for line series
                foreach (LiteLineSeries ser in m_listLiteLineSeries)
                {
                    numberOfChartEventMarkers = (ser.m_listSeriesEventMarkers != null) ? ser.m_listSeriesEventMarkers.Count : 0;
                    for (int iMarker = numberOfChartEventMarkers - 1; 0 <= iMarker; iMarker--)
                    {
                        if (ser.m_listSeriesEventMarkers[iMarker].m_bVisible && ser.m_listSeriesEventMarkers[iMarker] != subjectInteractiveObject)
                        {
                            if (HandleDeviceMoveAction(eventArguments, bMouseOverView, ser.m_listSeriesEventMarkers[iMarker]))
                            {
                                // Device Move Detected on Chart Event Markers
                                return true;
                            }
                            else //Check chart event marker's label
                            {
                                if (ser.m_listSeriesEventMarkers[iMarker].m_label != null && ser.m_listSeriesEventMarkers[iMarker].m_label.m_bVisible &&
                                    HandleDeviceMoveAction(eventArguments, bMouseOverView, ser.m_listSeriesEventMarkers[iMarker].m_label))
                                {
                                    // Device Move Detected on Line Event Marker's Label
                                    return true;
                                }
                            }
                        }
                    }
                }
                // LineSeriesEventMarkers for SampleDataBlock
                foreach (SampleDataBlockSeries ser in m_listSampleDataBlockSeries)
                {
                    numberOfChartEventMarkers = (ser.m_listSeriesEventMarkers != null) ? ser.m_listSeriesEventMarkers.Count : 0;
                    for (int iMarker = numberOfChartEventMarkers - 1; 0 <= iMarker; iMarker--)
                    {
                        if (ser.m_listSeriesEventMarkers[iMarker].m_bVisible && ser.m_listSeriesEventMarkers[iMarker] != subjectInteractiveObject)
                        {
                            if (HandleDeviceMoveAction(eventArguments, bMouseOverView, ser.m_listSeriesEventMarkers[iMarker]))
                            {
                                // Device Move Detected on Chart Event Markers
                                return true;
                            }
                            else //Check chart event marker's label
                            {
                                if (ser.m_listSeriesEventMarkers[iMarker].m_label != null && ser.m_listSeriesEventMarkers[iMarker].m_label.m_bVisible &&
                                    HandleDeviceMoveAction(eventArguments, bMouseOverView, ser.m_listSeriesEventMarkers[iMarker].m_label))
                                {
                                    // Device Move Detected on Line Event Marker's Label
                                    return true;
                                }
                            }
                        }
                    }
                }
                // LineSeriesEventMarkers for NotLimitedLineSeries
                foreach (PointLineSeriesBase ser in GetAllLineSeries())
                {
                    numberOfChartEventMarkers = (ser.m_listSeriesEventMarkers != null) ? ser.m_listSeriesEventMarkers.Count : 0;
                    for (int iMarker = numberOfChartEventMarkers - 1; 0 <= iMarker; iMarker--)
                    {
                        if (ser.m_listSeriesEventMarkers[iMarker].m_bVisible && ser.m_listSeriesEventMarkers[iMarker] != subjectInteractiveObject)
                        {
                            if (HandleDeviceMoveAction(eventArguments, bMouseOverView, ser.m_listSeriesEventMarkers[iMarker]))
                            {
                                // Device Move Detected on Chart Event Markers
                                return true;
                            }
                            else //Check chart event marker's label
                            {
                                if (ser.m_listSeriesEventMarkers[iMarker].m_label != null && ser.m_listSeriesEventMarkers[iMarker].m_label.m_bVisible &&
                                    HandleDeviceMoveAction(eventArguments, bMouseOverView, ser.m_listSeriesEventMarkers[iMarker].m_label))
                                {
                                    // Device Move Detected on Line Event Marker's Label
                                    return true;
                                }
                            }
                        }
                    }
                }

                foreach (StockSeries ser in m_listStockStickSeries)
                {
                    numberOfChartEventMarkers = ser.m_listSeriesEventMarkers.Count;
                    for (int iMarker = numberOfChartEventMarkers - 1; 0 <= iMarker; iMarker--)
                    {
                        if (ser.m_listSeriesEventMarkers[iMarker].m_bVisible && ser.m_listSeriesEventMarkers[iMarker] != subjectInteractiveObject)
                        {
                            if (this.HandleDeviceMoveAction(eventArguments, bMouseOverView, ser.m_listSeriesEventMarkers[iMarker]))
                            {
                                return true;
                            }
                            else //Check chart event marker's label
                            {
                                if (ser.m_listSeriesEventMarkers[iMarker].m_label != null && this.HandleDeviceMoveAction(eventArguments, bMouseOverView, ser.m_listSeriesEventMarkers[iMarker].m_label))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
                // LineSeriesEventMarkers for HighLowSeriesBase
                foreach (HighLowSeriesBase ser in GetAllHighLowSeries())
                {
                    numberOfChartEventMarkers = (ser.m_listSeriesEventMarkers != null) ? ser.m_listSeriesEventMarkers.Count : 0;
                    for (int iMarker = numberOfChartEventMarkers - 1; 0 <= iMarker; iMarker--)
                    {
                        if (ser.m_listSeriesEventMarkers[iMarker].m_bVisible && ser.m_listSeriesEventMarkers[iMarker] != subjectInteractiveObject)
                        {
                            if (HandleDeviceMoveAction(eventArguments, bMouseOverView, ser.m_listSeriesEventMarkers[iMarker]))
                            {
                                // Device Move Detected on Chart Event Markers
                                return true;
                            }
                            else //Check chart event marker's label
                            {
                                if (ser.m_listSeriesEventMarkers[iMarker].m_label != null &&
                                    HandleDeviceMoveAction(eventArguments, bMouseOverView, ser.m_listSeriesEventMarkers[iMarker].m_label))
                                {
                                    // Device Move Detected on Line Event Marker's Label
                                    return true;
                                }
                            }
                        }
                    }
                }
            }

            // In Zooming state every path returns true, so the move never reaches series or map
            // handling. analn.anarx is set before the rectangle is calculated, and the calculation
            // may change it.
            if (ZoomPanState == ZoomPanState2D.Zooming)
            {
                analn.anarx = luxvq.anarq;
                switch (m_zoomPanOptions.m_rectangleZoomMode)
                {
                    case RectangleZoomMode.HorizontalAndVertical:
                        // Until the pointer has moved at least the threshold away from the press
                        // point, nothing is drawn. With a 5x5 threshold, a press at (100,100) and
                        // the pointer at (103,140), dx = 3 < 5, so the move is consumed silently.
                        // Zoom modes other than these three skip the check.
                        if (System.Math.Abs(m_pnMouseDownCoord.X - iMouseX) < m_zoomPanOptions.m_rectangleZoomingThreshold.m_iX
                            || System.Math.Abs(m_pnMouseDownCoord.Y - iMouseY) < m_zoomPanOptions.m_rectangleZoomingThreshold.m_iY)
                        {
                            return true;
                        }
                        break;
                    case RectangleZoomMode.Horizontal:
                        if (System.Math.Abs(m_pnMouseDownCoord.X - iMouseX) < m_zoomPanOptions.m_rectangleZoomingThreshold.m_iX)
                        {
                            return true;
                        }
                        break;
                    case RectangleZoomMode.Vertical:
                        if (System.Math.Abs(m_pnMouseDownCoord.Y - iMouseY) < m_zoomPanOptions.m_rectangleZoomingThreshold.m_iY)
                        {
                            return true;
                        }
                        break;
                }

                // CalculateZoomRectangle fills the corners read below. If analn.anarx ends up
                // equal to luxvq.amwmd, the move is consumed without building draw data.
                this.CalculateZoomRectangle(m_pnMouseDownCoord.X, m_pnMouseDownCoord.Y, iMouseX, iMouseY);
                if (analn.anarx == luxvq.amwmd)
                {
                    return true;
                }

                int x1 = analn.amzjq;
                int x2 = analn.amzjr;
                int y1 = analn.anars;
                int y2 = analn.anart;

                // The current pointer position is stored for the zoom that completes on release.
                m_pointMouseZoomCurrent.X = iMouseX;
                m_pointMouseZoomCurrent.Y = iMouseY;
                // The zoom-out graphics use m_zoomOutRectLine and are built only when the
                // right-to-left action is not RectangleZoomIn and the calculation set analn.anarx
                // to luxvq.anarr.
                if (m_zoomPanOptions.m_rightToLeftZoomAction != RightToLeftZoomActionXY.RectangleZoomIn &&
                    analn.anarx == luxvq.anarr)
                {
                    // The first point pair spans one diagonal of the rectangle and the second pair
                    // the other. The outline repeats its first corner so the five points close the
                    // loop.
                    PointFloat[] pnPointBackLeft = new PointFloat[] {new PointFloat(x1,y1), new PointFloat(x2,y2),
                        new PointFloat(x1, y2), new PointFloat(x2, y1)};
                    PointFloat[] pnPoint = new PointFloat[] { new PointFloat(x1, y1), new PointFloat(x2, y1),
                        new PointFloat(x2, y2), new PointFloat(x1, y2), new PointFloat(x1, y1)};
                    m_chart.m_rd.MakeLineDrawData(LineDrawDataType.Undefined, ref anabe, pnPointBackLeft, true,
                        (float)m_zoomPanOptions.m_zoomOutRectLine.m_dWidth,
                        (LinePattern)m_zoomPanOptions.m_zoomOutRectLine.m_enumPattern,
                        m_zoomPanOptions.m_zoomOutRectLine.m_iPatternScale,
                        (LineAntialias)m_zoomPanOptions.m_zoomOutRectLine.m_enumAntiAliasing,
                        m_zoomPanOptions.m_zoomOutRectLine.m_color.ToArgb(),
                        m_zoomPanOptions.m_zoomOutRectLine.m_enumJointMitering
                        , true, false);
                    m_chart.m_rd.MakeLineDrawData(LineDrawDataType.Undefined, ref anabd, pnPoint, false,
                        (float)m_zoomPanOptions.m_zoomOutRectLine.m_dWidth,
                        (LinePattern)m_zoomPanOptions.m_zoomOutRectLine.m_enumPattern,
                        m_zoomPanOptions.m_zoomOutRectLine.m_iPatternScale,
                        (LineAntialias)m_zoomPanOptions.m_zoomOutRectLine.m_enumAntiAliasing,
                        m_zoomPanOptions.m_zoomOutRectLine.m_color.ToArgb(),
                        m_zoomPanOptions.m_zoomOutRectLine.m_enumJointMitering
                        , true, false);
                    anabb = RectangleRD.Empty;
                    // anabc gets the rectangle's bounds from the first two points, using the
                    // smaller Y and the absolute height. For example, (10,50) and (90,20) give X
                    // 10, Y 20, width 80, height 30.
                    anabc = new RectangleRD(pnPointBackLeft[0].X, Math.Min(pnPointBackLeft[0].Y, pnPointBackLeft[1].Y), pnPointBackLeft[1].X - pnPointBackLeft[0].X, Math.Abs(pnPointBackLeft[1].Y - pnPointBackLeft[0].Y));
                }
                else
                {
                    // Zoom-in path: the zoom-out bounds are cleared. A flat rectangle (y1 == y2)
                    // outside the Layered Y-axes layout clears both rectangles and returns without
                    // notifying the chart.
                    anabc = RectangleRD.Empty;
                    if (y1 == y2 && m_axisLayout.m_YAxesLayout != YAxesLayout.Layered)
                    {
                        anabc = anabb = RectangleRD.Empty;
                        return true;
                    }
                    anabb = new RectangleRD(x1, y1, x2 - x1, y2 - y1);
                    // The previous border draw data is disposed before it is replaced, so the
                    // drawing object from the last move does not linger.
                    if (anabd != null)
                    {
                        anabd.Dispose();
                    }

                    anabd = m_chart.m_rd.MakeBorderRectDrawData(anabb,
                        false,
                        (float)m_zoomPanOptions.m_zoomRectLine.m_dWidth,
                        (LinePattern)m_zoomPanOptions.m_zoomRectLine.m_enumPattern,
                        m_zoomPanOptions.m_zoomRectLine.m_iPatternScale,
                        (LineAntialias)m_zoomPanOptions.m_zoomRectLine.m_enumAntiAliasing,
                        m_zoomPanOptions.m_zoomRectLine.m_color.ToArgb(),
                        m_zoomPanOptions.m_zoomRectLine.m_enumJointMitering);
                }
                (m_chart as IChartNodeInt).OnChartObjectPropertyChanged(this, this, 0, "");
                return true;
            }

            if (ZoomPanState == ZoomPanState2D.Panning)
            {
                // X is start minus current, while Y is current minus start. For a start at
                // (200,100) and the pointer at (180,130), nDifferenceX = 20 and nDifferenceY = 30.
                int nDifferenceX = m_pointPanStart.X - iMouseX;
                int nDifferenceY = iMouseY - m_pointPanStart.Y;
                int nDifferenceAbsX = nDifferenceX;
                if (nDifferenceX < 0)
                {
                    nDifferenceAbsX = -nDifferenceX;
                }
                int nDifferenceAbsY = nDifferenceY;
                if (nDifferenceY < 0)
                {
                    nDifferenceAbsY = -nDifferenceY;
                }

                // Once either distance reaches the threshold, the flag sticks for the rest of the
                // pan, so later small moves pan at once. Before that, for example a 2-pixel move
                // with a threshold of 3, the move falls through to series hit testing.
                if (m_bPanThresholdExceeded ||
                    nDifferenceAbsX >= m_zoomPanOptions.m_iMousePanThreshold ||
                    nDifferenceAbsY >= m_zoomPanOptions.m_iMousePanThreshold)
                {
                    m_bPanThresholdExceeded = true;

                    // The pan receives copies of the axis lists, not the view's own lists.
                    List<AxisX> panAx = (m_listXAxes != null) ? new List<AxisX>(m_listXAxes) : null;
                    List<AxisY> panAy = (m_listYAxes != null) ? new List<AxisY>(m_listYAxes) : null;
                    // The axes are panned before the before-panning event fires. A cancel from
                    // that event stops only the range restore and the Panned event below.
                    this.PanAxesByPixels(nDifferenceX, nDifferenceY, panAx, panAy, false);

                    // The direction flags only tell the map which coordinates to follow. The axes
                    // themselves were already panned by pixels above.
                    bool bPanX = m_zoomPanOptions.m_panDirection == PanDirection.Both || m_zoomPanOptions.m_panDirection == PanDirection.Horizontal;
                    bool bPanY = m_zoomPanOptions.m_panDirection == PanDirection.Both || m_zoomPanOptions.m_panDirection == PanDirection.Vertical;
                    if (m_map != null)
                    {
                        m_map.CountPanning(iMouseX, bPanX, iMouseY, bPanY);
                    }

                    FireBeforePanning();
                    // A cancel from a before-panning handler skips setting the axis ranges from the
                    // pan and the Panned event.
                    if (!m_bCancelPanning)
                    {
                        RestoreDefaultRanges();
                        FirePanned();
                    }
                    if (m_map != null)
                    {
                        // The map item under the pointer is cleared after a pan, so no stale hover
                        // stays on it.
                        m_map.m_mouseOverItem = null;
                    }
                    return true;
                }
            }

            // Series, Band is a little "special" as it can detect mouse events on it's fill-area as well as only either upper or lower "line", therefore the detect process is kept separate
            List<SeriesBaseXY> seriesList = BuildSeriesDrawOrder();
            bool bSeriesDeviceMoveDetected = false;
            List<SeriesBaseXY> seriesInactive = new List<SeriesBaseXY>(seriesList.Count);
            Band bandToBeActivated = null;
            SeriesBaseXY firstSeries = null;
            for (int i = 0; i < seriesList.Count; i++)
            {
                SeriesBaseXY s = seriesList[i];
                if (s.m_bVisible)
                {
                    if (s == subjectInteractiveObject || HandleDeviceMoveAction(eventArguments, bMouseOverView, s))
                    {
                        bSeriesDeviceMoveDetected = true;
                        // The first series hit becomes firstSeries and, if nothing is engaged yet,
                        // also the subject.
                        if (firstSeries == null)
                        {
                            firstSeries = s;
                            if (subjectInteractiveObject == null)
                            {
                                subjectInteractiveObject = s;
                            }
                        }
                        // The first band hit on its resize edge is kept apart, because it takes
                        // precedence over firstSeries.
                        if (bandToBeActivated == null && s is Band && (s as Band).m_bMouseOverResizeEdge)
                        {
                            bandToBeActivated = s as Band;
                            if (subjectInteractiveObject == null)
                            {
                                subjectInteractiveObject = s;
                            }
                        }
                        // Mark non active series to get idle state in case they are detecting mouse events, but are not used (band)
                        if (s != firstSeries && s != bandToBeActivated && s.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                        {
                            seriesInactive.Add(s);
                        }
                    }
                }
            }

            // A band takes precedence over the first series hit. Idling the other series is left
            // to SetUserInteractiveSeriesToIdle with IdleOver.
            if (bandToBeActivated != null)
            {
                SetUserInteractiveSeriesToIdle(seriesInactive, bandToBeActivated, firstSeries, UserInteractiveObject.InteractionState.IdleOver);
                return true;
            }

            if (firstSeries != null)
            {
                // The first series hit becomes the moused object only if nothing is already held.
                if (m_mousedObject.Item == null)
                {
                    m_mousedObject.Item = firstSeries;
                }

                foreach (SeriesBaseXY s in seriesInactive)
                {
                    // The previously moused object is left alone while the other collected series
                    // are set to idle.
                    if (s != m_prevMousedObject)
                    {
                        ViewBase.SetInteractiveObjectToIdle(s);
                    }
                }
                // If a different object is held, for example a legend box adopted earlier, the
                // series hit is forced straight to Idle instead of taking over.
                if (firstSeries != m_mousedObject.Item)
                {
                    firstSeries.m_interactionState = UserInteractiveObject.InteractionState.Idle;
                }
                return true;
            }
            else if (bSeriesDeviceMoveDetected)
            {
                // Needed to return true if cursor event respond to dragging points, but Point Removal values are set to false.
                return true;
            }

            // Engaged cursor second in case it is on top of anything else and is not previously detected by MouseDown: (as the device move typically detected on mouse down by cursors and cursor cursor tests, depending on what supported in the cursor)
            if (m_mousedObject.Item is LineSeriesCursor)
            {
                LineSeriesCursor cursor = m_mousedObject.Item as LineSeriesCursor;
                if (cursor.m_bVisible && cursor != subjectInteractiveObject &&
                    cursor.m_bBehind && HandleDeviceMoveAction(eventArguments, bMouseOverView, cursor))
                {
                    // Device move detected on cursor.
                    return true;
                }
            }
            else
            {
                int iNumberOfCursors = (m_listCursors != null) ? m_listCursors.Count : 0;
                for (int i = 0; i < iNumberOfCursors; ++i)
                {
                    LineSeriesCursor cursor = m_listCursors[i];
                    if (cursor.m_bVisible && cursor != subjectInteractiveObject &&
                        cursor.m_bBehind && HandleDeviceMoveAction(eventArguments, bMouseOverView, cursor))
                    {
                        // Device move detected on cursor.
                        return true;
                    }
                }
            }

            // Check call-backs to annotations behind the series:
            for (int iZoomPanOperationVisual = iNumberOfZoomPanOperationVisual - 1; 0 <= iZoomPanOperationVisual; iZoomPanOperationVisual--)
            {
                AnnotationXY uivo = m_chart.m_listDrawedAnnotations[iZoomPanOperationVisual];
                // Annotations with both "behind" flags are tested last, after the series and
                // cursors.
                if (uivo.Visible && uivo.m_bBehind && uivo.m_bRenderBehindAxes && uivo != subjectInteractiveObject &&
                    HandleDeviceMoveAction(eventArguments, bMouseOverView, uivo))
                {
                    return true;
                    // Device move detected on annotation.
                }
            }

            // Check for map events
            MapItem prevMapItem = (m_map != null) ? m_map.m_mouseOverItem : null;
            bool bNonMapResult = HandleMapMouseMove(eventArguments);
            if (m_map != null)
            {
                // Check for map data mouse events
                if (m_map.m_mouseOverItem != null)
                {
                    // Hover moved from one item to another: the old item gets its "over off" call
                    // before the new item gets its "over on" call.
                    if (prevMapItem != null && prevMapItem != m_map.m_mouseOverItem)
                    {
                        // Handle remove mouse move event from previous item, and then mouse move for new item
                        m_map.OnOverOffMapItem(prevMapItem, m_map.m_iMouseOverMapItemLayer);
                        m_map.OnOverOnMapItem(m_map.m_mouseOverItem, m_map.m_iMouseOverMapItemLayer);
                        // Non map result not returned as map has preference
                        return bNonMapResult;
                    }
                    else if (prevMapItem == null)
                    {
                        m_map.OnOverOnMapItem(m_map.m_mouseOverItem, m_map.m_iMouseOverMapItemLayer);
                        // Non map result not returned as map has preference
                        return bNonMapResult;
                    }
                }
                else if (prevMapItem != null)
                {
                    m_map.OnOverOffMapItem(prevMapItem, m_map.m_iMouseOverMapItemLayer);
                }
            }
            // Return non map result
            return bNonMapResult;
        }
    }
}

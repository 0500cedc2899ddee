/*
 * Routes a pointer move over an XY view to one chart element by trying candidates in a fixed
 * priority order and stopping at the first that takes the move. When anabi equals
 * View2D.trkou.amwmd, the order is: the element already under manipulation, front annotations, the
 * chart title, scroll bars, legend boxes, the map-powered annotation, axes, middle annotations,
 * several title lists, front cursors and event markers. When anabi equals anabk the zoom rectangle
 * is resized and redrawn, and when it equals anabo the view is panned once the drag passes a
 * threshold. Moves that none of these consume fall through to series hit testing, behind cursors,
 * back annotations and finally map item hover tracking. objectToDiscard carries the element
 * already served so that later loops skip it.
 */
using System;
using System.Collections.Generic;

namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
    public partial class ViewXY : View2D
    {
        /// <summary>
        /// Returns true when some element consumed the move, and otherwise the result of
        /// HitTestMapItems at the end. An early false means the chart or its m_rd is missing, or
        /// the pointer did not change position. Every return true hides the move from all later
        /// candidates, so the order of the blocks below is the priority order. Moving a block
        /// changes which element wins when several overlap under the pointer.
        /// </summary>
        protected override bool UserInteractiveDeviceMoved(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            // Later steps call into both m_Chart and its m_rd, so without them nothing is handled
            // and the base handler is not called either.
            if (m_Chart == null || m_Chart.m_rd == null) return false;
            // The base class handler runs first on every real move. Its return value is ignored,
            // so it cannot stop the dispatch in this method.
            base.UserInteractiveDeviceMoved(eventArguments, eventType, chart);

            // Negation of m_bUserInteractiveDeviceIsOverGraph at entry. Most
            // HandleDeviceMoveAction calls below receive this value, but the front and middle
            // annotation loops pass false instead.
            bool bCursorIsOverPreviousObject = !m_bUserInteractiveDeviceIsOverGraph;

            // The position is read from m_Chart.lmtfd as doubles and truncated toward zero by the
            // int casts, so 12.7 becomes 12 and -0.4 becomes 0. All threshold and rectangle math
            // below works on these whole pixels.
            RenderingDefinitions.Double2 pnActualCoord = m_Chart.lmtfd;
            int iMouseX = (int) pnActualCoord.X;
            int iMouseY = (int) pnActualCoord.Y;

            // When MoveOnSameCoordinate reports no change of position, false is returned before
            // any state is touched, so repeated events at one pixel do no hit testing.
            if (MoveOnSameCoordinate (iMouseX, iMouseY)) return false;

            // Holds the element that already received this move; later loops compare each
            // candidate against it so the same element is not handled twice. In the series loop, a
            // series equal to it counts as hit without another HandleDeviceMoveAction call.
            UserInteractiveObject objectToDiscard = null;

            // The count is taken once and reused by all three annotation passes (front, middle and
            // back), so each pass walks the same index range.
            int iAnnoList = m_Chart.m_listDrawedAnnotations.Count;

            // The overlay hit-test chain runs only in this anabi state. The zoom and pan blocks
            // below are keyed on anabk and anabo. If none of the three blocks returns, control
            // reaches the series hit test further down.
            if (anabi == View2D.trkou.amwmd)
            {
                // The item remembered from an earlier event gets the first chance, so an ongoing
                // manipulation keeps going even when the pointer crosses other elements.
                if (m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem is UserInteractiveObject)
                {
                    UserInteractiveObject userObject = m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem as UserInteractiveObject;

                    // Only an item in an active state is served here. IdleOver and Release leave
                    // the highlight as it is, and Idle clears it below. For example, a series in
                    // Drag state passes this test and becomes objectToDiscard.
                    if (userObject.m_eInteraction != UserInteractiveObject.InteractionState.IdleOver &&
                        userObject.m_eInteraction != UserInteractiveObject.InteractionState.Idle &&
                        userObject.m_eInteraction != UserInteractiveObject.InteractionState.Release)
                    {
                        // Set before the call so that, even if the action is declined, the later
                        // loops still skip this item for the rest of this move.
                        objectToDiscard = userObject;

                        // When HandleDeviceMoveAction accepts the move, type-specific follow-up
                        // runs and true is returned. When it declines, the highlight is dropped
                        // and the normal candidate chain continues.
                        if (HandleDeviceMoveAction(eventArguments, bCursorIsOverPreviousObject, userObject))
                        {
                            if (m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem is ElvaRo.WinForms.Charting.SeriesXY.SeriesBaseXY)
                            {
                                ElvaRo.WinForms.Charting.SeriesXY.SeriesBaseXY series = m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem as ElvaRo.WinForms.Charting.SeriesXY.SeriesBaseXY;
                                // natqa points at the series only while its state is Drag and is
                                // reset to null for any other state, so a value from a finished
                                // drag does not remain.
                                if (series.m_eInteraction == UserInteractiveObject.InteractionState.Drag)
                                {
                                    natqa = series;
                                }
                                else
                                {
                                    natqa = null;
                                }

                                // With a chart manager present and a drag in progress, the pointer
                                // shape is set for the series and the move ends here, skipping the
                                // axis handlers below.
                                if (m_Chart.m_chartManager != null && natqa != null)
                                {
                                    m_Chart.m_chartManager.SetCorrectMouseCursor (m_Chart, this, series, new PointInt (iMouseX, iMouseY));
                                    return true;
                                }

                                // The X-axis handler runs only when the Y-axis handler does not take the
                                // move (CheckMouseMoveYAxis / CheckMouseMoveXAxis).
                                if (!HandleYAxesUserInteraction (eventArguments, eventType, bCursorIsOverPreviousObject))
                                {
                                    HandleXAxesInteraction (eventArguments, eventType, bCursorIsOverPreviousObject);
                                }
                            }
                            else if (m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem is ElvaRo.WinForms.Charting.Axes.AxisXYBase)
                            {
                                // The follow-up depends on m_enumMouseActionState. Whole-axis
                                // drags and min/max nib drags both set m_map.naupz when a map
                                // exists; any other state only returns true.
                                ElvaRo.WinForms.Charting.Axes.AxisXYBase axisXY = m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem as ElvaRo.WinForms.Charting.Axes.AxisXYBase;

                                if (axisXY.m_enumMouseActionState == ElvaRo.WinForms.Charting.Axes.AxisXYBase.AxisAction.DraggingAxis)
                                {
                                    if (m_map != null)
                                    {
                                        m_map.naupz = true;
                                    }

                                    // For a linear scale m_bDontUpdateOnPan is always cleared. For
                                    // other scales it is set while m_dMinimum is at or below
                                    // m_dZeroLogClamp: a minimum of 0.0005 with a clamp of 0.001
                                    // sets it, and a minimum of 1 clears it.
                                    if (axisXY.m_scaleType == ScaleType.Linear)
                                    {
                                        axisXY.m_bDontUpdateOnPan = false;
                                    }
                                    else
                                    {
                                        axisXY.m_bDontUpdateOnPan = axisXY.m_dMinimum <= axisXY.m_dZeroLogClamp;
                                    }
                                }
                                else if (axisXY.m_enumMouseActionState == ElvaRo.WinForms.Charting.Axes.AxisXYBase.AxisAction.DraggingMinNib || axisXY.m_enumMouseActionState == ElvaRo.WinForms.Charting.Axes.AxisXYBase.AxisAction.DraggingMaxNib)
                                {
                                    if (m_map != null)
                                    {
                                        m_map.naupz = true;
                                    }

                                    // A nib drag moves an end of the axis range, so
                                    // AddGlobalSeriesTitles on m_autoLabelLocator is called on
                                    // each such move.
                                    m_autoLabelLocator.AddGlobalSeriesTitles();
                                }
                            }

                            // Reached for any highlighted type once the action was accepted,
                            // including types that have no follow-up above.
                            return true;
                        }
                        else
                        {
                            // The highlighted item declined the move, so it is forgotten and the
                            // chain below decides what the pointer is over.
                            m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = null;
                        }
                    }
                    else if (userObject.m_eInteraction == UserInteractiveObject.InteractionState.Idle)
                    {
                        // An Idle highlighted item is dropped without its handler being called.
                        m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = null;
                    }
                }

                for (int i = iAnnoList - 1; 0 <= i; i--)  // reverse list order, latest added are in front
                {
                    ElvaRo.WinForms.Charting.Annotations.AnnotationXY annotationXY = m_Chart.m_listDrawedAnnotations[i];

                    // The operators group as (visible and neither m_bBehind nor
                    // m_bRenderBehindAxes) or equal to the highlighted item. The highlighted
                    // annotation is therefore tested here whatever its visibility and layer flags.
                    // Annotations with exactly one of the two flags are tried after the axes, and
                    // those with both flags after the series.
                    if (annotationXY.m_bVisible && !annotationXY.m_bBehind && !annotationXY.m_bRenderBehindAxes || annotationXY == m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem)
                    {
                        // Annotations in this pass and in the middle pass receive false instead of
                        // bCursorIsOverPreviousObject.
                        if (HandleDeviceMoveAction(eventArguments, false, annotationXY)) return true;
                    }
                }

                // The chart title is tried only when it is visible, has user interaction enabled,
                // and was not already served as the highlighted item.
                if(m_Chart.m_title != null && m_Chart.m_title.m_bVisible && m_Chart.m_title.m_bUserInteraction && objectToDiscard != m_Chart.m_title)
                { 
                    if( HandleDeviceMoveAction(eventArguments, bCursorIsOverPreviousObject, m_Chart.m_title) )                
                        return true;                            
                }                                

                // Both scroll bar handlers run on every move that reaches this point, because each
                // result is stored before the test. The vertical handler is not skipped when the
                // horizontal one takes the move.
                bool bCanScrollHorizontally = HandleHorizontalScrollBarsDeviceMove(eventArguments, bCursorIsOverPreviousObject, objectToDiscard);
                bool bCanScrollVertically = HandleVerticalScrollBarsDeviceMove(eventArguments, bCursorIsOverPreviousObject, objectToDiscard);
                if (bCanScrollHorizontally || bCanScrollVertically)
                {
                    return true;
                }

                // Legend boxes are tried last-to-first, so a box later in m_listLegendBoxes wins
                // over an earlier one at the same spot.
                if (m_listLegendBoxes != null && 0 < m_listLegendBoxes.Count)
                {
                    for (int i = m_listLegendBoxes.Count - 1; 0 <= i; i--)
                    {
                        LegendBoxXY legendBox = m_listLegendBoxes[i];

                        // A new list of legend entries is built from GetAll2DSeries for each box,
                        // and a new enumerator is passed, so each box walks the series from the
                        // start.
                        IList<LegendBoxObject> legendBoxObjects = ChartExtensions.ToLegendBoxObjects<ElvaRo.WinForms.Charting.SeriesXY.SeriesBaseXY>(GetAll2DSeries());

                        if (HandleMouseMovedOnLegendBox(iMouseX, iMouseY, legendBox, objectToDiscard, legendBoxObjects.GetEnumerator(), eventArguments, eventType, bCursorIsOverPreviousObject))
                        {
                            return true;
                        }
                    }
                }

                // m_annotationMapPowered is made interactive only for the duration of this test.
                // Whatever the result, m_bUserInteraction and m_bSelected end up false. On a miss
                // its state is also forced to Idle, so it never keeps a hover or selection from
                // one move to the next.
                if (m_Chart.m_annotationMapPowered != null)
                {
                    ElvaRo.WinForms.Charting.Annotations.AnnotationXY extraAnno = m_Chart.m_annotationMapPowered;

                    extraAnno.m_bUserInteraction = true;

                    if (HandleDeviceMoveAction(eventArguments, bCursorIsOverPreviousObject, extraAnno))
                    {
                        extraAnno.m_bUserInteraction = false;
                        extraAnno.m_bSelected = false;

                        return true;
                    }

                    extraAnno.m_bUserInteraction = false;
                    extraAnno.m_bSelected = false;
                    extraAnno.m_eInteraction = UserInteractiveObject.InteractionState.Idle;
                }

                // Y axes are placed before X axes, so where they overlap the Y axis is tried
                // first. The value 20 is only the starting capacity. The null check in the loop
                // tolerates null entries from either list.
                List<ElvaRo.WinForms.Charting.Axes.AxisXYBase> axyList = new List<ElvaRo.WinForms.Charting.Axes.AxisXYBase>(20);

                axyList.AddRange(m_listYAxes);
                axyList.AddRange(m_listXAxes);

                for (int i = 0; i < axyList.Count; i++)
                {
                    ElvaRo.WinForms.Charting.Axes.AxisXYBase axy = axyList[i];
                    if (axy != null && axy.m_bVisible && axy != objectToDiscard)
                    {
                        if (HandleDeviceMoveAction(eventArguments, bCursorIsOverPreviousObject, axy))
                        {
                            // An axis that took the move with a mouse action other than None sets
                            // m_map.naupz, matching the drag handling for the highlighted axis
                            // above.
                            if (axy.m_enumMouseActionState != ElvaRo.WinForms.Charting.Axes.AxisXYBase.AxisAction.None)
                            {
                                if (m_map != null)
                                {
                                    m_map.naupz = true;
                                }
                            }

                            return true;
                        }
                    }
                }

                // Middle annotations are visible ones with exactly one of m_bBehind and
                // m_bRenderBehindAxes set, tried after the axes and before the titles. The
                // exclusive-or leaves an annotation with both flags set for the back pass after
                // the series.
                for (int i = iAnnoList - 1; 0 <= i; i--)  // reverse list order, latest added are in front
                {
                    ElvaRo.WinForms.Charting.Annotations.AnnotationXY annotationXY = m_Chart.m_listDrawedAnnotations[i];

                    if (annotationXY.m_bVisible && (annotationXY.m_bBehind ^ annotationXY.m_bRenderBehindAxes))
                    {
                        if (annotationXY != objectToDiscard)
                        {
                            if (HandleDeviceMoveAction(eventArguments, false, annotationXY)) return true;
                        }
                    }
                }

                // Axis titles
                for (int i = m_listSeriesTitles.Count - 1; 0 <= i; i--)
                {
                    // Entries without m_titleRelated are skipped. Like the other lists here, this
                    // list is walked last-to-first, so newer entries win.
                    if (m_listSeriesTitles[i].m_titleRelated != null)
                    {
                        Titles.TitleBase title = m_listSeriesTitles[i].m_titleRelated as Titles.TitleBase;

                        if (title.m_bVisible && title != objectToDiscard)
                        {
                            if (HandleDeviceMoveAction(eventArguments, bCursorIsOverPreviousObject, title))
                            {
                                return true;
                            }
                        }
                    }
                }

                // Axis Secondary titles
                for (int i = m_listPolygonSeriesTitles.Count - 1; 0 <= i; i--)
                {
                    // Same rules as the previous list, applied to m_listPolygonSeriesTitles.
                    if (m_listPolygonSeriesTitles[i].m_titleRelated != null)
                    {
                        Titles.TitleBase title = m_listPolygonSeriesTitles[i].m_titleRelated as Titles.TitleBase;

                        if (title.m_bVisible && title != objectToDiscard)
                        {
                            if (HandleDeviceMoveAction(eventArguments, bCursorIsOverPreviousObject, title))
                            {
                                return true;
                            }
                        }
                    }
                }

                // Axis Unit Labels
                for (int i = m_listBandTitles.Count - 1; 0 <= i; i--)
                {
                    // Same rules again, applied to m_listBandTitles.
                    if (m_listBandTitles[i].m_titleRelated != null)
                    {
                        Titles.TitleBase title = m_listBandTitles[i].m_titleRelated as Titles.TitleBase;

                        if (title.m_bVisible && title != objectToDiscard)
                        {
                            if (HandleDeviceMoveAction(eventArguments, bCursorIsOverPreviousObject, title))
                            {
                                return true;
                            }
                        }
                    }
                }

                // Y axis titles and units
                int iYAxisCount = m_listYAxes != null ? m_listYAxes.Count : 0;

                // Titles are tried for all Y axes before any axis units, and Y axes before X axes.
                // Unlike the list-based titles above, these also require a visible axis and
                // m_bUserInteraction on the title itself.
                for (int i = iYAxisCount - 1; i >= 0; i--)
                {
                    if (m_listYAxes[i] != null && m_listYAxes[i].m_bVisible && m_listYAxes[i].m_title != null)
                    {
                        Titles.TitleBase title = m_listYAxes[i].m_title;

                        if (title.m_bVisible && title.m_bUserInteraction && title != objectToDiscard)
                        {
                            if (HandleDeviceMoveAction(eventArguments, bCursorIsOverPreviousObject, title))
                            {
                                return true;
                            }
                        }
                    }
                }

                // Units pass for the Y axes, with the same conditions as the titles pass but
                // reading m_units.
                for (int i = iYAxisCount - 1; i >= 0; i--)
                {
                    if (m_listYAxes[i] != null && m_listYAxes[i].m_bVisible && m_listYAxes[i].m_units != null)
                    {
                        Titles.TitleBase units = m_listYAxes[i].m_units;

                        if (units.m_bVisible && units.m_bUserInteraction && units != objectToDiscard)
                        {
                            if (HandleDeviceMoveAction(eventArguments, bCursorIsOverPreviousObject, units))
                            {
                                return true;
                            }
                        }
                    }
                }

                // X axis titles and units
                int iXAxisCount = m_listXAxes != null ? m_listXAxes.Count : 0;

                // X axis titles, following the same rules as the Y axis titles.
                for (int i = iXAxisCount - 1; i >= 0; i--)
                {
                    if (m_listXAxes[i] != null && m_listXAxes[i].m_bVisible && m_listXAxes[i].m_title != null)
                    {
                        Titles.TitleBase title = m_listXAxes[i].m_title;

                        if (title.m_bVisible && title.m_bUserInteraction && title != objectToDiscard)
                        {
                            if (HandleDeviceMoveAction(eventArguments, bCursorIsOverPreviousObject, title))
                            {
                                return true;
                            }
                        }
                    }
                }

                // X axis units, tried last among the axis texts.
                for (int i = iXAxisCount - 1; i >= 0; i--)
                {
                    if (m_listXAxes[i] != null && m_listXAxes[i].m_bVisible && m_listXAxes[i].m_units != null)
                    {
                        Titles.TitleBase units = m_listXAxes[i].m_units;

                        if (units.m_bVisible && units.m_bUserInteraction && units != objectToDiscard)
                        {
                            if (HandleDeviceMoveAction(eventArguments, bCursorIsOverPreviousObject, units))
                            {
                                return true;
                            }
                        }
                    }
                }

                // Front cursors are those with m_bBehind false. If the highlighted item is a
                // cursor, only that cursor is tested and the others are skipped on this move.
                // Otherwise every cursor in m_listCursors is tried first-to-last.
                if (m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem is LineSeriesCursor)
                {
                    LineSeriesCursor cursor = m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem as LineSeriesCursor;

                    if (cursor.m_bVisible && cursor != objectToDiscard && !cursor.m_bBehind)
                    {
                        if (HandleDeviceMoveAction(eventArguments, bCursorIsOverPreviousObject, cursor))
                        {
                            return true;
                        }
                    }
                }
                else
                {
                    int iListCursorsCount = m_listCursors != null ? m_listCursors.Count : 0;

                    for (int i = 0; i < iListCursorsCount; i++)
                    {
                        LineSeriesCursor cursor = m_listCursors[i];
                        if (cursor.m_bVisible && cursor != objectToDiscard && !cursor.m_bBehind)
                        {
                            if (HandleDeviceMoveAction(eventArguments, bCursorIsOverPreviousObject, cursor))
                            {
                                return true;
                            }
                        }
                    }
                }

                // Chart event markers
                int Count = m_listChartEventMarkers != null ? m_listChartEventMarkers.Count : 0;
                // For each visible marker not already served, the marker itself is tried first.
                // Its label is tried only when the marker declines, because the else binds to the
                // inner HandleDeviceMoveAction test. An invisible marker is skipped together with
                // its label.
                for (int i = Count - 1; 0 <= i; i--) // reverse list order, latest added are in front
                {
                    if (m_listChartEventMarkers[i].m_bVisible) // so that Marker label is not in action with invisible marker
                        if (m_listChartEventMarkers[i] != objectToDiscard)
                            if (HandleDeviceMoveAction(eventArguments, bCursorIsOverPreviousObject, m_listChartEventMarkers[i]))
                                return true;
                            else    // separate evaluation for the Marker label 
                                if (m_listChartEventMarkers[i].m_label != null && m_listChartEventMarkers[i].m_label.m_bVisible)
                                {
                                    if (HandleDeviceMoveAction(eventArguments, bCursorIsOverPreviousObject, m_listChartEventMarkers[i].m_label))
                                        return true;
                                }
                }

                // Internal event markers for DigitalLine

                foreach (ElvaRo.WinForms.Charting.SeriesXY.DigitalLineSeries dlSeries in m_listDigitalLineSeries)
                {
                    // Count is reused across the series kinds. A null marker list gives zero, so
                    // that series is skipped.
                    Count = dlSeries.m_listSeriesEventMarkers != null ? dlSeries.m_listSeriesEventMarkers.Count : 0;
                    for (int i = Count - 1; 0 <= i; i--) // reverse list order, latest added are in front
                    {
                        if (dlSeries.m_listSeriesEventMarkers[i].m_bVisible) // so that Marker label is not in action with invisible marker
                            if (dlSeries.m_listSeriesEventMarkers[i] != objectToDiscard)
                                if (HandleDeviceMoveAction(eventArguments, bCursorIsOverPreviousObject, dlSeries.m_listSeriesEventMarkers[i]))
                                    return true;
                                else    // separate evaluation for the Marker label 
                                    if (dlSeries.m_listSeriesEventMarkers[i].m_label != null && dlSeries.m_listSeriesEventMarkers[i].m_label.m_bVisible)
                                    {
                                        if (HandleDeviceMoveAction(eventArguments, bCursorIsOverPreviousObject, dlSeries.m_listSeriesEventMarkers[i].m_label))
                                            return true;
                                    }
                    }
                }

                // Internal event markers for LiteFreeformLine

                foreach (ElvaRo.WinForms.Charting.SeriesXY.LiteFreeformLineSeries llSeries in m_listLiteFreeformLineSeries)
                {
                    Count = llSeries.m_listSeriesEventMarkers != null ? llSeries.m_listSeriesEventMarkers.Count : 0;
                    for (int i = Count - 1; 0 <= i; i--) // reverse list order, latest added are in front
                    {
                        if (llSeries.m_listSeriesEventMarkers[i].m_bVisible) // so that Marker label is not in action with invisible marker
                            if (llSeries.m_listSeriesEventMarkers[i] != objectToDiscard)
                                if (HandleDeviceMoveAction(eventArguments, bCursorIsOverPreviousObject, llSeries.m_listSeriesEventMarkers[i]))
                                    return true;
                                else    // separate evaluation for the Marker label 
                                    if (llSeries.m_listSeriesEventMarkers[i].m_label != null && llSeries.m_listSeriesEventMarkers[i].m_label.m_bVisible)
                                    {
                                        if (HandleDeviceMoveAction(eventArguments, bCursorIsOverPreviousObject, llSeries.m_listSeriesEventMarkers[i].m_label))
                                            return true;
                                    }
                    }
                }

                // Internal event markers for LiteLine

                foreach (ElvaRo.WinForms.Charting.SeriesXY.LiteLineSeries lSeries in m_listLiteLineSeries)
                {
                    Count = lSeries.m_listSeriesEventMarkers != null ? lSeries.m_listSeriesEventMarkers.Count : 0;
                    for (int i = Count - 1; 0 <= i; i--) // reverse list order, latest added are in front
                    {
                        if (lSeries.m_listSeriesEventMarkers[i].m_bVisible) // so that Marker label is not in action with invisible marker
                            if (lSeries.m_listSeriesEventMarkers[i] != objectToDiscard)
                                if (HandleDeviceMoveAction(eventArguments, bCursorIsOverPreviousObject, lSeries.m_listSeriesEventMarkers[i]))
                                    return true;
                                else    // separate evaluation for the Marker label 
                                    if (lSeries.m_listSeriesEventMarkers[i].m_label != null && lSeries.m_listSeriesEventMarkers[i].m_label.m_bVisible)
                                    {
                                        if (HandleDeviceMoveAction(eventArguments, bCursorIsOverPreviousObject, lSeries.m_listSeriesEventMarkers[i].m_label))
                                            return true;
                                    }
                    }
                }

                // Internal event markers for SampleDataBlock

                foreach (ElvaRo.WinForms.Charting.SeriesXY.SampleDataBlockSeries ssblock in m_listSampleDataBlockSeries)
                {
                    // Sample data block markers follow the same marker-then-label order as the
                    // line series kinds above.
                    Count = ssblock.m_listSeriesEventMarkers != null ? ssblock.m_listSeriesEventMarkers.Count : 0;
                    for (int i = Count - 1; 0 <= i; i--) // reverse list order, latest added are in front
                    {
                        if (ssblock.m_listSeriesEventMarkers[i].m_bVisible) // so that Marker label is not in action with invisible marker
                            if (ssblock.m_listSeriesEventMarkers[i] != objectToDiscard)
                                if (HandleDeviceMoveAction(eventArguments, bCursorIsOverPreviousObject, ssblock.m_listSeriesEventMarkers[i]))
                                    return true;
                                else    // separate evaluation for the Marker label 
                                    if (ssblock.m_listSeriesEventMarkers[i].m_label != null && ssblock.m_listSeriesEventMarkers[i].m_label.m_bVisible)
                                    {
                                        if (HandleDeviceMoveAction(eventArguments, bCursorIsOverPreviousObject, ssblock.m_listSeriesEventMarkers[i].m_label))
                                            return true;
                                    }
                    }
                }

                // Internal event markers for PointLineSeries

                foreach (ElvaRo.WinForms.Charting.SeriesXY.PointLineSeriesBase plSeries in GetAllLineSeries())
                {
                    // Here the series come from GetAllLineSeries rather than from a stored list as
                    // in the loops above.
                    Count = plSeries.m_listSeriesEventMarkers != null ? plSeries.m_listSeriesEventMarkers.Count : 0;
                    for (int i = Count - 1; 0 <= i; i--) // reverse list order, latest added are in front
                    {
                        if (plSeries.m_listSeriesEventMarkers[i].m_bVisible) // so that Marker label is not in action with invisible marker
                            if (plSeries.m_listSeriesEventMarkers[i] != objectToDiscard)
                                if (HandleDeviceMoveAction(eventArguments, bCursorIsOverPreviousObject, plSeries.m_listSeriesEventMarkers[i]))
                                    return true;
                                else    // separate evaluation for the Marker label 
                                    if (plSeries.m_listSeriesEventMarkers[i].m_label != null && plSeries.m_listSeriesEventMarkers[i].m_label.m_bVisible)
                                    {
                                        if (HandleDeviceMoveAction(eventArguments, bCursorIsOverPreviousObject, plSeries.m_listSeriesEventMarkers[i].m_label))
                                            return true;
                                    }
                    }
                }

                // Internal event markers for Stock

                foreach (ElvaRo.WinForms.Charting.SeriesXY.StockSeries ss in m_listStockStickSeries)
                {
                    // Stock markers follow the same order, but the label is passed to
                    // HandleDeviceMoveAction whenever it is non-null; its m_bVisible is not
                    // consulted.
                    for (int i = ss.m_listSeriesEventMarkers.Count - 1; 0 <= i; i--) // reverse list order, latest added are in front
                    {
                        if (ss.m_listSeriesEventMarkers[i].m_bVisible) // so that Marker label is not in action with invisible marker
                            if (ss.m_listSeriesEventMarkers[i] != objectToDiscard)
                                if (HandleDeviceMoveAction(eventArguments, bCursorIsOverPreviousObject, ss.m_listSeriesEventMarkers[i]))
                                    return true;
                                else    // separate evaluation for the Marker label 
                                    if (ss.m_listSeriesEventMarkers[i].m_label != null && HandleDeviceMoveAction(eventArguments, bCursorIsOverPreviousObject, ss.m_listSeriesEventMarkers[i].m_label))
                                        return true;
                    }
                }

                // Internal event markers for HighLow

                foreach (ElvaRo.WinForms.Charting.SeriesXY.HighLowSeriesBase hls in GetAllHighLowSeries())
                {
                    // High-low series come from GetAllHighLowSeries and use the same label rule as
                    // the stock markers.
                    Count = hls.m_listSeriesEventMarkers != null ? hls.m_listSeriesEventMarkers.Count : 0;
                    for (int i = Count - 1; 0 <= i; i--) // reverse list order, latest added are in front
                    {
                        if (hls.m_listSeriesEventMarkers[i].m_bVisible) // so that Marker label is not in action with invisible marker
                            if (hls.m_listSeriesEventMarkers[i] != objectToDiscard)
                                if (HandleDeviceMoveAction(eventArguments, bCursorIsOverPreviousObject, hls.m_listSeriesEventMarkers[i]))
                                    return true;
                                else    // separate evaluation for the Marker label 
                                    if (hls.m_listSeriesEventMarkers[i].m_label != null && HandleDeviceMoveAction(eventArguments, bCursorIsOverPreviousObject, hls.m_listSeriesEventMarkers[i].m_label))
                                        return true;
                    }
                }
            }

            // Rectangle clamping action start...

            if (anabi == View2D.trkou.anabk)
            {
                // The operation is preset before UpdateZoomRectangle, and that
                // call may change it. The value is read again for None and ZoomRightToLeft below.
                m_zoomingInfo.Operation = ZoomState.ZoomingIn;

                // Records whether the pointer has moved far enough from m_pnMouseDownCoord to
                // count as a zoom drag, judged per axis according to the rectangle zoom mode.
                bool bZoomThresholdExceeded;

                switch (m_zoomPanOptions.m_rectangleZoomMode)
                {
                    case RectangleZoomMode.HorizontalAndVertical:

                        // Both distances must reach their thresholds. Example: with thresholds 4
                        // and 4, a press at (100,50) and the pointer at (103,60), the X distance
                        // of 3 is below 4, so nothing is drawn yet even though Y moved 10.
                        bZoomThresholdExceeded = Math.Abs(m_pnMouseDownCoord.X - iMouseX) >= m_zoomPanOptions.m_rectangleZoomingThreshold.m_iX && System.Math.Abs(m_pnMouseDownCoord.Y - iMouseY) >= m_zoomPanOptions.m_rectangleZoomingThreshold.m_iY;

                        break;

                    case RectangleZoomMode.Horizontal:

                        // Only the horizontal distance counts. With the same example, 3 < 4 still
                        // blocks the zoom.
                        bZoomThresholdExceeded = Math.Abs(m_pnMouseDownCoord.X - iMouseX) >= m_zoomPanOptions.m_rectangleZoomingThreshold.m_iX;

                        break;

                    case RectangleZoomMode.Vertical:

                        // Only the vertical distance counts. With the same example, 10 ≥ 4 lets
                        // the zoom proceed.
                        bZoomThresholdExceeded = Math.Abs(m_pnMouseDownCoord.Y - iMouseY) >= m_zoomPanOptions.m_rectangleZoomingThreshold.m_iY;

                        break;

                    default:

                        // Any other mode has no threshold, so the first move already draws.
                        bZoomThresholdExceeded = true;

                        break;
                }

                // Below the threshold the move is still reported as handled, which keeps series
                // and map hit testing from reacting during a short press-and-drag.
                if (!bZoomThresholdExceeded)
                {
                    return true;
                }

                // UpdateZoomRectangle turns the press point and the pointer into m_zoomingInfo,
                // whose MinX, MaxX, MinY, MaxY and Operation are read below.
                UpdateZoomRectangle(m_pnMouseDownCoord.X, m_pnMouseDownCoord.Y, iMouseX, iMouseY);

                // An Idle operation draws nothing, yet the move still counts as handled.
                if (m_zoomingInfo.Operation == ZoomState.Idle)
                    return true;

                // Corner coordinates of the zoom box as computed by UpdateZoomRectangle. Both
                // drawing branches build their geometry from these four values.
                int iX1 = m_zoomingInfo.MinX;
                int iX2 = m_zoomingInfo.MaxX;
                int iY1 = m_zoomingInfo.MinY;
                int iY2 = m_zoomingInfo.MaxY;

                // The current pointer position is kept in m_pointMouseZoomCurrent alongside the
                // press point.
                m_pointMouseZoomCurrent.X = iMouseX;
                m_pointMouseZoomCurrent.Y = iMouseY;

                // A zoom-out gesture is drawn differently only when the right-to-left action is
                // not RectangleZoomIn. In that case the box uses the zoom-out line style and is
                // drawn as crossed diagonals plus a closed outline.
                if (m_zoomPanOptions.m_rightToLeftZoomAction != RightToLeftZoomActionXY.RectangleZoomIn && m_zoomingInfo.Operation == ZoomState.ZoomingOut)
                {
                    // line1 holds two segments: (iX1,iY1) to (iX2,iY2) and (iX1,iY2) to (iX2,iY1),
                    // which form the crossed diagonals.
                    RenderingDefinitions.PointFloat[] line1 = new RenderingDefinitions.PointFloat[] {
                        new RenderingDefinitions.PointFloat(iX1, iY1), new RenderingDefinitions.PointFloat(iX2, iY2),
                        new RenderingDefinitions.PointFloat(iX1, iY2), new RenderingDefinitions.PointFloat(iX2, iY1) };
                    // line2 is the outline as a closed path of five points, the last repeating the
                    // first.
                    RenderingDefinitions.PointFloat[] line2 = new RenderingDefinitions.PointFloat[] {
                        new RenderingDefinitions.PointFloat(iX1, iY1), new RenderingDefinitions.PointFloat(iX2, iY1),
                        new RenderingDefinitions.PointFloat(iX2, iY2), new RenderingDefinitions.PointFloat(iX1, iY2),
                        new RenderingDefinitions.PointFloat(iX1, iY1) };

                    // The diagonals are stored in anabe and the outline in anabd. Both take width,
                    // dash, antialiasing and color from m_zoomOutRectLine, and they differ in the
                    // second argument (true for line1, false for line2).
                    anabe = m_Chart.m_rd.MakeLineDrawData(line1, true, (float)m_zoomPanOptions.m_zoomOutRectLine.m_dWidth,
                                    ChartExtensions.ToLineDash(m_zoomPanOptions.m_zoomOutRectLine.m_enumPattern), m_zoomPanOptions.m_zoomOutRectLine.m_iPatternScale,
                                    (ElvaRo.RenderingDefinitions.LineAntialias)m_zoomPanOptions.m_zoomOutRectLine.m_enumAntiAliasing, m_zoomPanOptions.m_zoomOutRectLine.natja.ToArgb(),
                                    m_zoomPanOptions.m_zoomOutRectLine.natjn, true, false, true);

                    anabd = m_Chart.m_rd.MakeLineDrawData(line2, false, (float)m_zoomPanOptions.m_zoomOutRectLine.m_dWidth,
                                    ChartExtensions.ToLineDash(m_zoomPanOptions.m_zoomOutRectLine.m_enumPattern), m_zoomPanOptions.m_zoomOutRectLine.m_iPatternScale,
                                    (ElvaRo.RenderingDefinitions.LineAntialias)m_zoomPanOptions.m_zoomOutRectLine.m_enumAntiAliasing, m_zoomPanOptions.m_zoomOutRectLine.natja.ToArgb(),
                                    m_zoomPanOptions.m_zoomOutRectLine.natjn, true, false, true);

                    // The trackers swap roles in this branch. m_rctZoomRectangle is emptied and the box
                    // is kept in m_rctCanvasSelectRect.
                    m_rctZoomRectangle = RenderingDefinitions.RectangleRD.Empty;
                    // The width is line1[1].X - line1[0].X, the height is the absolute Y
                    // difference, and the top is the smaller Y. Example: corners (10,20) and
                    // (50,60) give a box at (10,20) that is 40 by 40.
                    m_rctCanvasSelectRect = new RenderingDefinitions.RectangleRD(line2[0].X, Math.Min(line1[0].Y, line1[1].Y), line1[1].X - line1[0].X, Math.Abs(line1[1].Y - line1[0].Y));
                }
                else
                {
                    // In the zoom-in branch the selection box is cleared first, so only
                    // m_rctZoomRectangle describes the current rectangle.
                    m_rctCanvasSelectRect = RenderingDefinitions.RectangleRD.Empty;

                    // A zero-height box is not drawn unless the Y axes use the Layered layout. In
                    // that case both rectangles are emptied and true is returned without the
                    // ExecPropertyChanged notification at the end.
                    if (iY1 == iY2 && m_axisLayout.m_YAxesLayout != YAxesLayout.Layered)
                    {
                        m_rctZoomRectangle = RenderingDefinitions.RectangleRD.Empty;
                        m_rctCanvasSelectRect = RenderingDefinitions.RectangleRD.Empty;
                        return true;
                    }

                    // Unlike the zoom-out box, the width and height here are the plain differences
                    // iX2 - iX1 and iY2 - iY1, with no absolute value.
                    m_rctZoomRectangle = new RenderingDefinitions.RectangleRD(iX1, iY1, iX2 - iX1, iY2 - iY1);

                    // The previous line object is released before a new one replaces it, since
                    // MakeBorderRectDrawData builds a new object on every move.
                    if (anabd != null)
                    {
                        anabd.Dispose();
                    }

                    // The border takes its style from m_zoomRectLine, whereas the zoom-out branch
                    // uses m_zoomOutRectLine.
                    anabd = m_Chart.m_rd.MakeBorderRectDrawData(m_rctZoomRectangle, false, (float)m_zoomPanOptions.m_zoomRectLine.m_dWidth,
                                    ChartExtensions.ToLineDash(m_zoomPanOptions.m_zoomRectLine.m_enumPattern),
                                    m_zoomPanOptions.m_zoomRectLine.m_iPatternScale, (ElvaRo.RenderingDefinitions.LineAntialias)m_zoomPanOptions.m_zoomRectLine.m_enumAntiAliasing,
                                    m_zoomPanOptions.m_zoomRectLine.natja.ToArgb(), m_zoomPanOptions.m_zoomRectLine.natjn);
                }

                ((IChartNodeInt)m_Chart).ExecPropertyChanged(this, this, 0u, "");
                // After the chart is notified through ExecPropertyChanged, true ends the move, so
                // nothing else is hit-tested while the zoom box is being drawn.
                return true;
            }

            // Rectangle clamping action end...

            if (anabi == View2D.trkou.anabo)
            {
                // The two offsets from m_pointPanStart use opposite sign conventions: X is start
                // minus pointer, and Y is pointer minus start. Example: start (200,100) with the
                // pointer at (190,107) gives iPanX 10 and iPanY 7.
                int iPanX = m_pointPanStart.X - iMouseX;
                int iPanY = iMouseY - m_pointPanStart.Y;

                // Absolute values are used for the threshold test only. PanViewInroll receives the
                // signed offsets.
                int iAbsPanX = iPanX;
                if (iPanX < 0)
                {
                    iAbsPanX = -iPanX;
                }

                int iAbsPanY = iPanY;
                if (iPanY < 0)
                {
                    iAbsPanY = -iPanY;
                }

                // natrj latches: once either offset reaches m_iMousePanThreshold it is set true,
                // and every later move pans even when back within the threshold. With a threshold
                // of 8, the example above pans because 10 ≥ 8.
                if (natrj || iAbsPanX >= m_zoomPanOptions.m_iMousePanThreshold || iAbsPanY >= m_zoomPanOptions.m_iMousePanThreshold)
                {
                    natrj = true;

                    // The pan offset is measured from the pan start, not from the previous event,
                    // and it is applied to all X and Y axes.
                    PanViewInroll(iPanX, iPanY, m_listXAxes, m_listYAxes, false);

                    // These flags, derived from m_panDirection, tell m_map.sqrzs which directions
                    // to follow; Both enables both.
                    bool bHorizontalPan = m_zoomPanOptions.m_panDirection == PanDirection.Both || m_zoomPanOptions.m_panDirection == PanDirection.Horizontal;
                    bool bVerticalPan = m_zoomPanOptions.m_panDirection == PanDirection.Both || m_zoomPanOptions.m_panDirection == PanDirection.Vertical;

                    if (m_map != null)
                    {
                        m_map.sqrzs(iMouseX, bHorizontalPan, iMouseY, bVerticalPan);
                    }

                    // The cancellable event is raised before the new ranges are applied, and its
                    // outcome is read from natqx.
                    RaisePanningCancellableEvent();

                    // The new ranges are applied and Panned is raised only when BeforePanning did not cancel (natqx).
                    if (!natqx)
                    {
                        ApplyPanX();
                        RaisePanningEvent();
                    }

                    if (m_map != null)
                    {
                        // m_map.nvkjn is cleared after each pan move, so no map item stays hovered
                        // during the drag.
                        m_map.nvkjn = null;
                    }

                    // A pan move always ends here. A move below the threshold skips this block and
                    // falls through to the series hit test.
                    return true;
                }
            }

            // Reached when no earlier block consumed the move, in any anabi state. Series are
            // tested in drawing order, and every one is visited rather than stopping at the first
            // hit, so close-by series can be reset afterwards.
            List<ElvaRo.WinForms.Charting.SeriesXY.SeriesBaseXY> seriesList = GetSeriesInDrawingOrder();

            bool bAnyObjectChanged = false;
            List<ElvaRo.WinForms.Charting.SeriesXY.SeriesBaseXY> listSeriesCloseBy = new List<ElvaRo.WinForms.Charting.SeriesXY.SeriesBaseXY>(seriesList.Count);

            ElvaRo.WinForms.Charting.SeriesXY.Band band = null;
            ElvaRo.WinForms.Charting.SeriesXY.SeriesBaseXY hitSeries = null;

            for (int i = 0; i < seriesList.Count; i++)
            {
                ElvaRo.WinForms.Charting.SeriesXY.SeriesBaseXY series = seriesList[i];
                if (series.m_bVisible)
                {
                    // Because of short-circuit evaluation, a series equal to objectToDiscard
                    // counts as hit without HandleDeviceMoveAction being called again.
                    if (series == objectToDiscard || (HandleDeviceMoveAction(eventArguments, bCursorIsOverPreviousObject, series)))
                    {
                        bAnyObjectChanged = true;

                        // The first hit in drawing order becomes hitSeries. It also fills
                        // objectToDiscard, but only when nothing was served earlier.
                        if (hitSeries == null)
                        {
                            hitSeries = series;

                            if (objectToDiscard == null)
                            {
                                objectToDiscard = series;
                            }
                        }

                        // The first hit Band with its resize edge under the pointer takes precedence over
                        // hitSeries below.
                        if (band == null && series is ElvaRo.WinForms.Charting.SeriesXY.Band && (series as ElvaRo.WinForms.Charting.SeriesXY.Band).m_bIsOverBorder)
                        {
                            // band can differ from hitSeries: a series earlier in drawing order
                            // may be hitSeries while a later Band is the one whose border is under
                            // the pointer.
                            band = series as ElvaRo.WinForms.Charting.SeriesXY.Band;

                            if (objectToDiscard == null)
                            {
                                objectToDiscard = series;
                            }
                        }

                        // don't waste time discarding the first or highest priority one (found above)
                        if ((object)series != (object)hitSeries)
                        {
                            if ((object)series != (object)band)
                            {
                                // Any other hit series that is not Idle is collected so it can be
                                // reset once the winner is known.
                                if (series.m_eInteraction != UserInteractiveObject.InteractionState.Idle)
                                {
                                    listSeriesCloseBy.Add(series);
                                }
                            }
                        }
                    }
                }
            }

            // A band border hit wins. ActivateBandInteraction receives the collected series, the
            // band, hitSeries and the IdleOver state, and the move ends.
            if (band != null)
            {
                ActivateBandInteraction(listSeriesCloseBy, band, hitSeries, UserInteractiveObject.InteractionState.IdleOver);

                return true;
            }

            if (hitSeries != null)
            {
                // hitSeries becomes the highlighted item only when nothing is highlighted, so a
                // hover never replaces an existing highlight.
                if (m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem == null)
                {
                    m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = hitSeries;
                }

                // The collected series are reset through ViewBase.SetInteractiveObjectToIdle, so
                // at most the winner and the previously moused object stay in a non-idle state.
                foreach (ElvaRo.WinForms.Charting.SeriesXY.SeriesBaseXY series in listSeriesCloseBy)
                {
                    // The previously moused object (m_mouseOverUserInteractiveObject_LastTime) is left out of the reset.
                    if ((object)series != m_mouseOverUserInteractiveObject_LastTime)
                    {
                        // other series are resetted to idle.
                        ViewBase.SetInteractiveObjectToIdle(series);
                    }
                }

                // If another item remains highlighted, hitSeries is set back to Idle, so a hover
                // does not mark it while the highlight belongs elsewhere.
                if ((object)hitSeries != (object)m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem)
                {
                    hitSeries.m_eInteraction = UserInteractiveObject.InteractionState.Idle;
                }

                return true;
            }

            if (bAnyObjectChanged)
            {
                return true;
            }

            // Behind cursors (m_bBehind true) are tried after the series, so a series under the
            // pointer wins over them. The highlighted-cursor rule is the same as in the front
            // pass.
            if (m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem is LineSeriesCursor)
            {
                LineSeriesCursor cursor = m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem as LineSeriesCursor;

                if (cursor.m_bVisible && cursor != objectToDiscard && cursor.m_bBehind)
                {
                    if (HandleDeviceMoveAction(eventArguments, bCursorIsOverPreviousObject, cursor))
                    {
                        return true;
                    }
                }
            }
            else
            {
                int iListCursorsCount = m_listCursors != null ? m_listCursors.Count : 0;

                for (int i = 0; i < iListCursorsCount; i++)
                {
                    LineSeriesCursor cursor = m_listCursors[i];
                    if (cursor.m_bVisible && cursor != objectToDiscard && cursor.m_bBehind)
                    {
                        if (HandleDeviceMoveAction(eventArguments, bCursorIsOverPreviousObject, cursor))
                        {
                            return true;
                        }
                    }
                }
            }                                   

            // Back annotations are those with both m_bBehind and m_bRenderBehindAxes set. They are
            // the last chart elements tried, newest first, and they receive
            // bCursorIsOverPreviousObject rather than false.
            for (int i = iAnnoList - 1; 0 <= i; i--)  // reverse list order, latest added are in front
            {
                ElvaRo.WinForms.Charting.Annotations.AnnotationXY annotationXY = m_Chart.m_listDrawedAnnotations[i];

                if (annotationXY.m_bVisible && (annotationXY.m_bBehind && annotationXY.m_bRenderBehindAxes))
                {
                    if (annotationXY != objectToDiscard)
                    {
                        if (HandleDeviceMoveAction(eventArguments, bCursorIsOverPreviousObject, annotationXY)) return true;
                    }
                }
            }

            // The previous hovered item is captured before HandleMouseMoveMap, which may replace
            // nvkjn (the hovered item). If the item changed, the old one is set not-over and the new one
            // over. If there was no old item, the new one is set over. If the pointer left all
            // items, the old one is set not-over. If the item stayed the same, nothing changes.
            ElvaRo.WinForms.Charting.Maps.MapItem mapToDiscard = m_map != null ? m_map.nvkjn : null;
            // HitTestMapItems supplies the value returned on every path from here, whether or not
            // a map exists.
            bool mustReRender = HitTestMapItems(eventArguments);
            if (m_map != null)
            {
                if (m_map.nvkjn != null)
                {
                    if (mapToDiscard != null && mapToDiscard != m_map.nvkjn)
                    {
                        // The order is leave-old then enter-new, and both calls use
                        // m_iMouseOverMapItemLayer.
                        m_map.sqrza(mapToDiscard, m_map.m_iMouseOverMapItemLayer);
                        m_map.sqryz(m_map.nvkjn, m_map.m_iMouseOverMapItemLayer);
                        return mustReRender;
                    }
                    if (mapToDiscard == null)
                    {
                        m_map.sqryz(m_map.nvkjn, m_map.m_iMouseOverMapItemLayer);
                        return mustReRender;
                    }
                }
                else
                {
                    if (mapToDiscard != null)
                    {
                        m_map.sqrza(mapToDiscard, m_map.m_iMouseOverMapItemLayer);
                    }
                }
            }
            return mustReRender;
        }
    }
}

/*
 * Handles a pointer-device button release on an XY view by passing the event, in a fixed order, to
 * each interactive element that may be under the pointer. DeviceButtonUp passes two flags, bAllow
 * and bHandled, by reference through every helper. As the axis loop shows, an element that reacts
 * clears bAllow, and any later element that also reacts is set idle instead of being highlighted.
 * bHandled builds up and becomes the return value unless a step returns earlier. The state field
 * anabi chooses the route. The amwmd route covers titles, legends, annotations, cursors, axes,
 * event markers and series. The anabk route finishes a zoom rectangle, and the anabo route ends a
 * map pan. When natqa is set, the release instead tries to drop it onto an axis.
 */
using System;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.EventMarkers;
using ElvaRo.WinForms.Charting.Maps;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Titles;
using System.Collections;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Linq;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
    public partial class ViewXY: View2D
    {
        /// <summary>
        /// Returns true at once when a legend box, an axis drop, an axis with an active mouse
        /// action, or a handled element on the amwmd route consumes the release. Otherwise it
        /// returns the bHandled value built up along the way.
        /// </summary>
        protected override bool DeviceButtonUp(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            // Without an owning chart there is no title, pointer position or annotation list to
            // consult, so the release is reported as not handled.
            if (m_Chart == null)
            {
                return false;
            }

            // Read once so that every handler called in this method receives the same over-graph
            // value.
            bool bNotOverGraph = !m_bUserInteractiveDeviceIsOverGraph;

            // bAllow starts true and is cleared when an element reacts, so later reacting elements
            // are set idle instead of being highlighted.
            bool bAllow = true;
            // bHandled records whether any element reacted and is the final return value when no
            // branch returns earlier.
            bool bHandled = false;

            // main title
            if (anabi != View2D.trkou.anabk && m_Chart.m_title != null && m_Chart.m_title.m_bVisible && m_Chart.m_title.m_bUserInteraction)
            {
                // The main title comes first, and only when the view is not in the anabk state and
                // the title is visible and takes user interaction.
                HandleDeviceButtonUpAction(eventArguments, eventType, bNotOverGraph, ref bAllow, ref bHandled, m_Chart.m_title);
            }

            // Scroll bar device button up
            HandleHorizontalScrollBarsDeviceButtonUp(eventArguments, eventType, bNotOverGraph, ref bAllow, ref bHandled);

            // vertical scroll bars
            HandleVerticalScrollBarsDeviceButtonUp(eventArguments, eventType, bNotOverGraph, ref bAllow, ref bHandled);
            
            // The chart's lmtfd position is truncated to whole pixels for the legend hit test, the
            // zoom rectangle and the drag message. For example, X = 120.9 becomes 120 and X = 0.4
            // becomes 0.
            Double2 v2d_MousePosition = m_Chart.lmtfd;
            int iMouseX = (int)v2d_MousePosition.X;
            int iMouseY = (int)v2d_MousePosition.Y;

            #region legend

            if (anabi != View2D.trkou.anabk)
            {
                // legend boxs
                if (m_listLegendBoxes != null && 0 < m_listLegendBoxes.Count)
                {
                    // Legend boxes are walked from the last list entry to the first, so a later
                    // box is tested before an earlier one. A fresh series enumerator is built for
                    // each box.
                    for (int i = m_listLegendBoxes.Count - 1; 0 <= i; i--)
                    {
                        LegendBoxXY legendBox = m_listLegendBoxes[i];
                        if (legendBox != null)
                        {
                            if (HandleLegendMouseButtonUp(iMouseX, iMouseY, legendBox, ChartExtensions.ToLegendBoxObjects<SeriesBaseXY>(GetAll2DSeries()).GetEnumerator(), eventArguments, eventType, bNotOverGraph, ref bAllow, ref bHandled))
                            {
                                // A legend box that consumes the release ends the method at once,
                                // skipping annotations, titles, axes and series.
                                return true;
                            }
                        }
                    }
                }
            }

            #endregion

            #region annotations

            // Read once and reused by all three annotation passes, which index
            // m_listDrawedAnnotations from this count down to zero.
            int iNoChartsAnnotations = m_Chart.m_listDrawedAnnotations.Count;
            if (anabi == View2D.trkou.amwmd)
            {
                if (iNoChartsAnnotations > 0)
                {
                    // First annotation pass, covering only annotations with both m_bBehind and
                    // m_bRenderBehindAxes false. These are reached before any title or axis.
                    HandleDeviceButtonUpAnnotations(eventArguments, eventType, bNotOverGraph, ref bAllow, ref bHandled, iNoChartsAnnotations, false, false);
                }
            }
            #endregion

            #region view titles

            // Series titles, polygon series titles and band titles are each walked in reverse.
            // Only entries whose m_titleRelated is set are passed on, cast to TitleBase.
            if (anabi != View2D.trkou.anabk)
            {
                if (0 < m_listSeriesTitles.Count)
                {
                    for (int i = m_listSeriesTitles.Count - 1; 0 <= i; i--)
                    {
                        if (m_listSeriesTitles[i].m_titleRelated != null)
                        {
                            // Unlike axis titles, these related titles go to
                            // HandleDeviceButtonUpAction without a check on visibility or
                            // m_bUserInteraction here.
                            HandleDeviceButtonUpAction(eventArguments, eventType, bNotOverGraph, ref bAllow, ref bHandled, m_listSeriesTitles[i].m_titleRelated as TitleBase);
                        }
                    }
                }
            }
            if (anabi != View2D.trkou.anabk)
            {
                if (0 < m_listPolygonSeriesTitles.Count)
                {
                    for (int i = m_listPolygonSeriesTitles.Count - 1; 0 <= i; i--)
                    {
                        if (m_listPolygonSeriesTitles[i].m_titleRelated != null)
                        {
                            HandleDeviceButtonUpAction(eventArguments, eventType, bNotOverGraph, ref bAllow, ref bHandled, m_listPolygonSeriesTitles[i].m_titleRelated as TitleBase);
                        }
                    }
                }
            }
            if (anabi != View2D.trkou.anabk)
            {
                if (0 < m_listBandTitles.Count)
                {
                    for (int i = m_listBandTitles.Count - 1; 0 <= i; i--)
                    {
                        if (m_listBandTitles[i].m_titleRelated != null)
                        {
                            HandleDeviceButtonUpAction(eventArguments, eventType, bNotOverGraph, ref bAllow, ref bHandled, m_listBandTitles[i].m_titleRelated as TitleBase);
                        }
                    }
                }
            }

            #endregion

            #region Y Axis titles

            // A null Y axis list counts as zero axes. Titles are handled in one reverse loop and
            // units labels in a second, so the titles of all Y axes come before any units label.
            int iYAxisCount = (m_listYAxes == null) ? 0 : m_listYAxes.Count;
            if (anabi != View2D.trkou.anabk)
            {
                if (0 < iYAxisCount)
                {
                    for (int si = iYAxisCount - 1; si >= 0; si--)
                    {
                        if (m_listYAxes[si] != null && m_listYAxes[si].m_bVisible && m_listYAxes[si].m_title != null)
                        {
                            TitleBase title = m_listYAxes[si].m_title;
                            if (title.m_bVisible && title.m_bUserInteraction)
                            {
                                HandleDeviceButtonUpAction(eventArguments, eventType, bNotOverGraph, ref bAllow, ref bHandled, title);
                            }
                        }
                    }
                    // Second pass over the same visible Y axes, this time for their units labels,
                    // with the same visibility and interaction checks.
                    for (int si = iYAxisCount - 1; si >= 0; si--)
                    {
                        if (m_listYAxes[si] != null && m_listYAxes[si].m_bVisible && m_listYAxes[si].m_units != null)
                        {
                            TitleBase title = m_listYAxes[si].m_units;
                            if (title.m_bVisible && title.m_bUserInteraction)
                            {
                                HandleDeviceButtonUpAction(eventArguments, eventType, bNotOverGraph, ref bAllow, ref bHandled, title);
                            }
                        }
                    }
                }
            }

            #endregion

            #region X Axis titles

            // Same scheme as for Y axes: a null list counts as zero, and all X axis titles are
            // visited in reverse before any X axis units label.
            int iXAxisCount = (m_listXAxes == null) ? 0 : m_listXAxes.Count;
            if (anabi != View2D.trkou.anabk)
            {
                if (0 < iXAxisCount)
                {
                    for (int i = iXAxisCount - 1; 0 <= i; i--)
                    {
                        if (m_listXAxes[i] != null && m_listXAxes[i].m_bVisible && m_listXAxes[i].m_title != null)
                        {
                            TitleBase title = m_listXAxes[i].m_title;
                            if (title.m_bVisible && title.m_bUserInteraction)
                            {
                                HandleDeviceButtonUpAction(eventArguments, eventType, bNotOverGraph, ref bAllow, ref bHandled, title);
                            }
                        }
                    }
                    for (int i = iXAxisCount - 1; 0 <= i; i--)
                    {
                        if (m_listXAxes[i] != null && m_listXAxes[i].m_bVisible && m_listXAxes[i].m_units != null)
                        {
                            TitleBase title = m_listXAxes[i].m_units;
                            if (title.m_bVisible && title.m_bUserInteraction)
                            {
                                HandleDeviceButtonUpAction(eventArguments, eventType, bNotOverGraph, ref bAllow, ref bHandled, title);
                            }
                        }
                    }
                }
            }

            #endregion

            #region charts
            // From here on the route runs only in the amwmd state: annotations, cursors, axes,
            // event markers and series, with behind cursors and behind annotations last.
            if (anabi == View2D.trkou.amwmd)
            {
                // Second annotation pass, covering annotations that are not behind but are
                // rendered behind axes. It runs after all titles and before the cursors.
                HandleDeviceButtonUpAnnotations(eventArguments, eventType, bNotOverGraph, ref bAllow, ref bHandled, iNoChartsAnnotations, false, true);

                // A null cursor list counts as zero cursors. The same count is reused for the
                // behind-cursor loops further down.
                int iCursorCount = m_listCursors != null ? m_listCursors.Count : 0;

                #region cursors
                if (iCursorCount > 0)
                {
                    for (int i = 0; i < iCursorCount; i++)
                    {
                        // Only cursors not marked m_bBehind are offered here, in forward order.
                        // Behind cursors wait until axes, event markers and series have been
                        // offered the release.
                        if (m_listCursors[i].m_bBehind == false)
                        {
                            HandleDeviceButtonUpAction(eventArguments, eventType, bNotOverGraph, ref bAllow, ref bHandled, m_listCursors[i]);
                        }
                    }
                }
                #endregion

                // If natqa has dragging disabled it is cleared here, so the release takes the
                // normal axis path instead of the drop branch below.
                if (natqa != null && natqa.m_bDisableDragging)
                {
                    natqa = null;
                }

                // Series in drawing order. Used for series event markers and for series click
                // handling in both branches.
                List<SeriesBaseXY> arrSeries = GetSeriesInDrawingOrder();

                // Y axes are added before X axes, so an index i below m_listYAxes.Count is also
                // that axis's Y axis index. The drop branch relies on this to set
                // AssignYAxisIndex.
                List<AxisXYBase> listAxes = new List<AxisXYBase>(20);

                listAxes.AddRange(m_listYAxes);
                listAxes.AddRange(m_listXAxes);
                
                if (natqa == null)
                {
                    // process axes
                    for (int i = 0; i < listAxes.Count; i++)
                    {
                        AxisXYBase axis = listAxes[i];
                        if (axis != null && axis.m_bVisible)
                        {
                            // just check if current object equals to this one, if so, we know that this will also responsible for processing the object as well
                            // we wont miss anything then, because this code is executed once per device action like click, press, release, ...
                            bHandled |= m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem == axis; 
                            // Each visible axis processes the release, and a true result means it
                            // reacted. A reacting axis becomes the highlighted item only while
                            // bAllow is still true; otherwise it is returned to idle. Either way,
                            // bAllow is then cleared and bHandled set.
                            if (axis.ProcessUserInteraction(eventArguments, eventType, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, true, bNotOverGraph, false))
                            {
                                if (!bAllow)
                                {
                                    ViewBase.SetInteractiveObjectToIdle(axis);
                                }
                                else
                                {
                                    m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = axis;
                                }

                                bAllow = false;
                                bHandled = true;
                            }
                            // Set on every visible axis that was visited, whether or not it
                            // reacted.
                            axis.m_bDontUpdateOnPan = true;
                        }
                    }

                    // Chart event markers come after the axes, then the event markers and labels
                    // of each series in drawing order.
                    HandleDeviceButtonUpEventMarkers(eventArguments, eventType, bNotOverGraph, ref bAllow, ref bHandled);

                    HandleDeviceButtonUpSeries(eventArguments, eventType, arrSeries, bNotOverGraph, ref bAllow, ref bHandled);

                    // When anything reacted, the third annotation pass (behind and rendered behind
                    // axes) still runs before returning true, so those annotations see the release
                    // too.
                    if (bHandled)
                    {
                        HandleDeviceButtonUpAnnotations(eventArguments, eventType, bNotOverGraph, ref bAllow, ref bHandled, iNoChartsAnnotations, true, true);
                        return true;
                    }
                }
                else
                {
                    // drag drop the series ... 
                    for (int i = 0; i < listAxes.Count; i++)
                    {
                        // In the drop branch every non-null axis is processed, including hidden
                        // ones, and its result is ignored. The overlap state and action state
                        // checked next decide the outcome.
                        AxisXYBase axis = listAxes[i];
                        if (axis != null)
                        {
                            axis.ProcessUserInteraction(eventArguments, eventType, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, true, bNotOverGraph, false);
                            // An axis in the RectLine overlap state that allows series drag-drop
                            // accepts the drop and ends the method after the last annotation pass.
                            if (axis.m_eOverlapState == AxisXYBase.OverlapState.RectLine && axis.m_bAllowSeriesDragDrop)
                            {
                                // assign the y axis
                                if (i < m_listYAxes.Count && natqa.m_iAssignYAxisIndex != i)
                                {
                                    // Only a Y axis whose index differs from natqa's current
                                    // m_iAssignYAxisIndex triggers reassignment. For example, with
                                    // 2 Y axes and 1 X axis, i = 2 is the X axis and skips this
                                    // block. Legend icon data is freed and a property change is
                                    // raised for natqa.
                                    natqa.AssignYAxisIndex = i;
                                    FreeAllLegendBoxIconData();
                                    natqa.m_eInteraction = UserInteractiveObject.InteractionState.Idle;
                                    (m_Chart as IChartNodeInt).ExecPropertyChanged(this, natqa, 1u, string.Empty);
                                }
                                // The chart manager, when present, is told the drag finished.
                                // natqa is then set idle, its draw data is freed and the field is
                                // cleared.
                                if (m_Chart.m_chartManager != null)
                                {
                                    m_Chart.m_chartManager.OnSeriesDragFinished(m_Chart, this, natqa);
                                }
                                natqa.m_eInteraction = UserInteractiveObject.InteractionState.Idle;
                                natqa.FreeDrawData(false);
                                natqa = null;

                                // The receiving axis becomes the highlighted item.
                                m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = axis;

                                HandleDeviceButtonUpAnnotations(eventArguments, eventType, bNotOverGraph, ref bAllow, ref bHandled, iNoChartsAnnotations, true, true);

                                return true;
                            }
                            else if (axis.m_enumMouseActionState != AxisXYBase.AxisAction.None)
                            {
                                // An axis with an active mouse action also ends the method after
                                // the last annotation pass. natqa is left as it is in this case.
                                HandleDeviceButtonUpAnnotations(eventArguments, eventType, bNotOverGraph, ref bAllow, ref bHandled, iNoChartsAnnotations, true, true);

                                return true;
                            }
                        }
                    }

                    // send a message about dis-assigning the y axis
                    if (m_Chart.m_chartManager != null)
                    {
                        // No axis took the drop. When a chart manager exists, it receives
                        // OnSeriesDragging with the truncated release position, and natqa is
                        // cleared.
                        m_Chart.m_chartManager.OnSeriesDragging(m_Chart, this, natqa, new PointFloatXY(iMouseX, iMouseY));
                        natqa = null;
                    }

                    // Event markers and series event markers are offered the release in the same
                    // order as in the axis path.
                    HandleDeviceButtonUpEventMarkers(eventArguments, eventType, bNotOverGraph, ref bAllow, ref bHandled);

                    HandleDeviceButtonUpSeries(eventArguments, eventType, arrSeries, bNotOverGraph, ref bAllow, ref bHandled);

                    if (bHandled)
                    {
                        #region behind

                        // Behind cursors are handled only after series, and only outside the anabk
                        // state.
                        if (anabi != View2D.trkou.anabk && 0 < iCursorCount)
                        {
                            for (int i = 0; i < iCursorCount; i++)
                            {
                                if (m_listCursors[i].m_bBehind)
                                {
                                    HandleDeviceButtonUpAction(eventArguments, eventType, bNotOverGraph, ref bAllow, ref bHandled, m_listCursors[i]);
                                }
                            }
                        }

                        #endregion

                        if (natqa != null)
                        {
                            // If natqa is still set, it is offered the release. When another item
                            // is highlighted, that item is made idle and natqa is moved from
                            // Selected to Release. In every case natqa becomes the highlighted
                            // item.
                            HandleDeviceButtonUpAction(eventArguments, eventType, bNotOverGraph, ref bAllow, ref bHandled, natqa);
                            if (m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem != null && m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem != natqa)
                            {
                                ViewBase.SetInteractiveObjectToIdle(m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem as UserInteractiveObject);
                                natqa.m_eInteractionPrev = UserInteractiveObject.InteractionState.Selected;
                                natqa.m_eInteraction = UserInteractiveObject.InteractionState.Release;
                            }
                            m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = natqa;
                        }
                        else
                        {
                            // With no natqa left, the series click handler gets the release. Its
                            // result is not added to bHandled here, because this block already
                            // returns true.
                            HandleSeriesXYDeviceButtonClicked(eventArguments, eventType, bNotOverGraph, ref bAllow, arrSeries);
                        }

                        // Third annotation pass before returning.
                        HandleDeviceButtonUpAnnotations(eventArguments, eventType, bNotOverGraph, ref bAllow, ref bHandled, iNoChartsAnnotations, true, true);

                        return true;
                    }
                }

                // if here, nothing processed
                bHandled |= HandleSeriesXYDeviceButtonClicked(eventArguments, eventType, bNotOverGraph, ref bAllow, arrSeries);

                #region behind
                // Reached when neither branch returned. The series click handler has already run
                // and added to bHandled; behind cursors follow, then the last annotation pass, and
                // only then does bHandled decide the early return.
                if (anabi != View2D.trkou.anabk && 0 < iCursorCount)
                {
                    for (int i = 0; i < iCursorCount; i++)
                    {
                        if (m_listCursors[i].m_bBehind)
                        {
                            HandleDeviceButtonUpAction(eventArguments, eventType, bNotOverGraph, ref bAllow, ref bHandled, m_listCursors[i]);
                        }
                    }
                }
                #endregion

                // Third annotation pass, covering annotations that are both behind and rendered
                // behind axes. These are the last elements offered the release.
                HandleDeviceButtonUpAnnotations(eventArguments, eventType, bNotOverGraph, ref bAllow, ref bHandled, iNoChartsAnnotations, true, true);

                if (bHandled)
                {
                    return true;
                }
            }
            #endregion

            #region zoom or pan
            else if (anabi == View2D.trkou.anabk)
            {
                // A zoom rectangle is applied only when at least one of the left, middle or right
                // buttons is set to Zoom. The rectangle runs from m_pnMouseDownCoord to the
                // release point.
                if (m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction.Zoom
                 || m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction.Zoom
                 || m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction.Zoom)
                {
                    bool bLeftClamp = false;
                    bool bRightClamp = false;
                    bool bTopClamp = false;
                    bool bBottomClamp = false;
                    // With m_bRectangleZoomLimitInsideGraph, the release point is clamped to the
                    // graph area, and the four flags record which edges it was clamped to.
                    if (m_zoomPanOptions.m_bRectangleZoomLimitInsideGraph)
                    {
                        ClampToGraphArea(ref iMouseX, ref iMouseY, out bLeftClamp, out bRightClamp, out bTopClamp, out bBottomClamp);
                    }

                    ZoomInrollIfNotCancelled(m_pnMouseDownCoord.X, m_pnMouseDownCoord.Y, iMouseX, iMouseY, bLeftClamp, bRightClamp, bTopClamp, bBottomClamp);
                    // The highlighted item is returned to idle once the zoom has been applied or
                    // skipped.
                    ViewBase.SetInteractiveObjectToIdle(m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem as UserInteractiveObject);
                    bHandled = true;
                }
                // The zoom and selection rectangles, the zooming info and the state are reset
                // whether or not a zoom ran, so the next press starts clean.
                m_rctZoomRectangle = RectangleRD.Empty;
                m_rctCanvasSelectRect = RectangleRD.Empty;
                anabi = View2D.trkou.amwmd;
                m_zoomingInfo.Clear();
            }
            else if (anabi == View2D.trkou.anabo)
            {
                // Any release ends the pan; the map's pending drag deltas are cleared.
                if (m_map != null)
                {
                    m_map.sqrzu();
                }
                // The state returns to amwmd on any release. If natrj was set, it is cleared and
                // the release is reported as handled.
                anabi = View2D.trkou.amwmd;
                if (natrj)
                {
                    natrj = false;
                    return true;
                }
            }
            #endregion

            // Reached on the amwmd route when nothing claimed the release, and on the zoom and pan
            // routes that did not return earlier.
            return bHandled;
        }

        /// <summary>
        /// Offers the release to each visible chart event marker from last to first, and right
        /// after each marker to its label when that label exists and is visible. A null marker list
        /// makes the start index -1, so the loop body never runs.
        /// </summary>
        private void HandleDeviceButtonUpEventMarkers(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bNotOverGraph, ref bool bAllow, ref bool bHandled)
        {
            for (int i = (m_listChartEventMarkers != null ? m_listChartEventMarkers.Count : 0) - 1; 0 <= i; i--)
            {
                if (m_listChartEventMarkers[i].m_bVisible)
                {
                    HandleDeviceButtonUpAction(eventArguments, eventType, bNotOverGraph, ref bAllow, ref bHandled, m_listChartEventMarkers[i]);
                    if (m_listChartEventMarkers[i].m_label != null && m_listChartEventMarkers[i].m_label.m_bVisible)
                    {
                        HandleDeviceButtonUpAction(eventArguments, eventType, bNotOverGraph, ref bAllow, ref bHandled, m_listChartEventMarkers[i].m_label);
                    }
                }
            }
        }

        /// <summary>
        /// Visits the chart's drawn annotations from index iNoChartsAnnotations - 1 down to 0,
        /// passing on only visible ones whose m_bBehind and m_bRenderBehindAxes match the two
        /// flags. DeviceButtonUp uses (false, false), (false, true) and (true, true), so each pass
        /// covers its own layer. A count of zero or less skips the method.
        /// </summary>
        private void HandleDeviceButtonUpAnnotations(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bNotOverGraph, ref bool bAllow, ref bool bHandled, int iNoChartsAnnotations, bool bBehind, bool bRenderBehindAxes)
        {
            if (iNoChartsAnnotations > 0)
            {
                for (int i = iNoChartsAnnotations - 1; 0 <= i; i--)
                {
                    AnnotationXY annotationXY = m_Chart.m_listDrawedAnnotations[i];
                    if (annotationXY.m_bVisible && annotationXY.m_bBehind == bBehind && annotationXY.m_bRenderBehindAxes == bRenderBehindAxes)
                    {
                        HandleDeviceButtonUpAction(eventArguments, eventType, bNotOverGraph, ref bAllow, ref bHandled, annotationXY);
                    }
                }
            }
        }

        /// <summary>
        /// For each series in the given order, finds its event marker list by testing four series
        /// base types. Series of any other type contribute no markers here.
        /// </summary>
        private void HandleDeviceButtonUpSeries(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, List<SeriesBaseXY> arrSeries, bool bNotOverGraph, ref bool bAllow, ref bool bHandled)
        {
            #region 2D Series

            if (0 < arrSeries.Count)
            {
                foreach (SeriesBaseXY sb in arrSeries)
                {
                    #region series event markers

                    IEnumerable<SeriesEventMarker> arrEventMarkers = null;

                    if (sb is BlockSeriesBase)
                    {
                        arrEventMarkers = (sb as BlockSeriesBase).m_listSeriesEventMarkers;
                    }
                    else if (sb is PointLineSeriesBase)
                    {
                        arrEventMarkers = (sb as PointLineSeriesBase).m_listSeriesEventMarkers;
                    }
                    else if (sb is StockSeries)
                    {
                        arrEventMarkers = (sb as StockSeries).m_listSeriesEventMarkers;
                    }
                    else if (sb is HighLowSeriesBase)
                    { 
                        arrEventMarkers = (sb as HighLowSeriesBase).m_listSeriesEventMarkers;
                    }

                    if (arrEventMarkers != null)
                    {
                        // Markers are visited from the last index down. Count and ElementAt come
                        // from LINQ on the IEnumerable.
                        for (int j = arrEventMarkers.Count() - 1; 0 <= j; j--)
                        {
                            if (arrEventMarkers.ElementAt(j).m_bVisible)
                            {
                                HandleDeviceButtonUpAction(eventArguments, eventType, bNotOverGraph, ref bAllow, ref bHandled, arrEventMarkers.ElementAt(j));
                            }
                            // A marker's label is offered the release on its own visibility,
                            // whether or not the marker itself is visible.
                            if (arrEventMarkers.ElementAt(j).m_label != null && arrEventMarkers.ElementAt(j).m_label.m_bVisible)
                            {
                                HandleDeviceButtonUpAction(eventArguments, eventType, bNotOverGraph, ref bAllow, ref bHandled, arrEventMarkers.ElementAt(j).m_label);
                            }
                        }
                    }
                    #endregion
                }
            }

            #endregion
        }
    }
}

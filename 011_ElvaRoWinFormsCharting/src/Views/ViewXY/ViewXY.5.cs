/*
 * Routes each pointer move over the XY view to the one object that should react to it, and returns
 * true when some object or mode handled the move. With no mouse operation running, it offers the
 * move to candidates in a fixed priority order: the object the chart manager already holds in an
 * active state, annotations in front of axes, the chart title, scroll bars, legend boxes, the
 * region annotation, axes, the remaining annotations, dashboard and axis titles, front cursors and
 * event markers. The first candidate whose HandleDeviceMoveAction accepts the move ends the call.
 * Rectangle zooming and panning are handled next, and after them the series under the pointer,
 * cursors drawn behind, annotations behind the axes and finally map items. The chart manager's
 * mouseOverItem carries the hovered or dragged object from one call to the next, and
 * m_mouseOperation together with the press coordinates stored elsewhere decides which branch runs.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.CustomControls.LegendBoxControl;
using ElvaRo.WinForms.Charting.CustomControls.LegendBoxControl.CombinedLegendBoxControl;
using ElvaRo.WinForms.Charting.CustomControls.LegendBoxControl.SeriesLegendBoxControl;
using ElvaRo.WinForms.Charting.CustomControls.LegendBoxControl.SeriesLegendBoxControl.XY;
using ElvaRo.WinForms.Charting.CustomControls.ScrollBarControl;
using ElvaRo.WinForms.Charting.Exceptions;
using ElvaRo.WinForms.Charting.Extensions;
using ElvaRo.WinForms.Charting.Maps;
using ElvaRo.WinForms.Charting.PointLines;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Themes;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Charting.TypeConverters;
using ElvaRo.WinForms.Charting.UserInteraction;
using System;
using System.Collections.Generic;

namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
    public partial class ViewXY : View2D
    {
        #region Private Methods

        /// <summary>
        /// Returns true when the move was consumed. It returns false when the chart or its m_rd is
        /// missing, when the pointer has not moved, or when the map handler at the end does not
        /// claim the move.
        /// </summary>
        protected override bool UserInteractiveDeviceMoved(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LanneRen chart)
        {
            // Nothing below can hit-test or draw without the chart and its m_rd, so the move is
            // reported as unhandled.
            if (m_chart == null || m_chart.m_rd == null) { return false; }
            // The base class sees the move first. The over-graph flag is read only after this
            // call, so mouseWasOut reflects whatever state the base call leaves behind.
            base.UserInteractiveDeviceMoved(eventArguments, eventType, chart);
            // True when the pointer was not over the graph before this move. Most handlers receive
            // it so they can treat the move as an entry into the graph.
            bool mouseWasOut = !m_bUserInteractiveDeviceIsOverGraph;
            // The chart's stored pointer position is truncated to whole pixels. For example,
            // (120.7, 45.2) becomes (120, 45), and every hit test below uses these integers.
            Double2 pos = m_chart.m_pointMouse;
            int iMouseX = (int)pos.X;
            int iMouseY = (int)pos.Y;
            // A move that lands on the same integer coordinate as the previous one is ignored and
            // reported as unhandled.
            if (MoveOnSameCoordinate(iMouseX, iMouseY)) return false;

            // Holds the object that already owns the interaction, so later stages can skip it
            // instead of offering it the same move twice.
            UserInteractiveObject activeObject = null;
            // The annotation count is read once and used by all three annotation passes: in front
            // of axes, between axes and dashboard objects, and behind axes.
            int annotationCount = m_chart.m_chartObjects.Count;

            // Hit-testing of overlay objects happens only while no zoom or pan is in progress.
            // During zooming or panning this whole block is skipped.
            if (m_mouseOperation == MouseOperation.None)
            {
                #region Higher Layer objects at device position
                // An object already held by the chart manager gets the move before anything else,
                // so a drag that started on it keeps going even if the pointer passes over other
                // objects.
                if (m_chartManager.mouseOverItem is UserInteractiveObject)
                {
                    UserInteractiveObject uio = m_chartManager.mouseOverItem as UserInteractiveObject;
                    // Only states other than Idle, IdleOver and Release count as an ongoing
                    // interaction, for example a drag.
                    if (uio.m_interactionState != UserInteractiveObject.InteractionState.IdleOver && uio.m_interactionState != UserInteractiveObject.InteractionState.Idle
                        && uio.m_interactionState != UserInteractiveObject.InteractionState.Release)
                    {
                        // The object is remembered as active even if it declines the move below.
                        // Later stages compare against it and will not offer it the move again.
                        activeObject = uio;
                        // If the held object accepts the move, its type decides the follow-up work
                        // and the move is consumed.
                        if (HandleDeviceMoveAction(eventArguments, mouseWasOut, uio))
                        {
                            // For a series, its current state decides whether it is the dragged
                            // series. A series that is no longer in Drag clears draggedSeries.
                            if (m_chartManager.mouseOverItem is SeriesBaseXY)
                            {

                                var series = m_chartManager.mouseOverItem as SeriesBaseXY;
                                // Only the Drag state marks the series as being dragged. Any other
                                // active state resets draggedSeries to null.
                                if (series.m_interactionState == UserInteractiveObject.InteractionState.Drag)
                                {
                                    draggedSeries = series;
                                }
                                else
                                {
                                    draggedSeries = null;
                                }
                                // Docking is attempted only while a series is being dragged and a
                                // chart manager is attached. In that case the legend box handling
                                // below is skipped.
                                if (m_chart.m_chartManager != null && draggedSeries != null)
                                {
                                    // The chart manager receives the chart, this view, the series
                                    // and the integer pointer position to place the dragged
                                    // series.
                                    m_chart.m_chartManager.MakeDockingForSeries(m_chart, this, series, new PointInt(iMouseX, iMouseY));
                                    return true;
                                }
                                // When the legend box reports no change from the series, the
                                // legend box mouse-wheel handler gets the same event.
                                if (!HandleChangesOnLegendBoxFromSeriesInView(eventArguments, eventType, mouseWasOut))
                                {
                                    HandleLegendBoxMouseWheel(eventArguments, eventType, mouseWasOut);
                                }
                            }
                            else if (m_chartManager.mouseOverItem is AxisXYBase)
                            {
                                // An axis that accepted the move needs extra updates depending on
                                // its scroll mode.
                                AxisXYBase axis = m_chartManager.mouseOverItem as AxisXYBase;
                                // With no axis scrolling, the map, if any, is told to keep its
                                // items while they are being placed, and the log clamp flag is
                                // recomputed.
                                if (axis.m_axisScroll == AxisXYBase.AxisScroll.None)
                                {
                                    if (m_map != null)
                                    {
                                        m_map.m_updateMapKeepingWhilePutting = true;
                                    }
                                    // A linear axis never clamps. A log axis clamps when its
                                    // minimum is at or below m_dZeroLogClamp; for example, a
                                    // minimum of 0 and a clamp of 0.001 set renderingClampLogAxis
                                    // to true.
                                    if (axis.m_scaleType == ScaleType.Linear)
                                    {
                                        axis.renderingClampLogAxis = false;
                                    }
                                    else
                                    {
                                        axis.renderingClampLogAxis = axis.m_dMinimum <= axis.m_dZeroLogClamp;
                                    }
                                }
                                else if (axis.m_axisScroll == AxisXYBase.AxisScroll.ViewScroll || axis.m_axisScroll == AxisXYBase.AxisScroll.DataScroll)
                                {
                                    // In ViewScroll or DataScroll mode, the map flag is set and
                                    // the automatic label locator is told that the view changed.
                                    if (m_map != null)
                                    {
                                        m_map.m_updateMapKeepingWhilePutting = true;
                                    }
                                    m_autoLabelLocator.OnViewChanged();
                                }
                            }
                            // Every accepted move on the held object ends the call here, whatever
                            // its type.
                            return true;
                        }
                        else
                        {
                            // The held object declined the move, so the manager's hover slot is
                            // freed for the stages below.
                            m_chartManager.mouseOverItem = null;
                        }
                    }
                    else if (uio.m_interactionState == UserInteractiveObject.InteractionState.Idle)
                    {
                        // An object that went back to Idle no longer owns the pointer, so the
                        // manager's hover slot is cleared.
                        m_chartManager.mouseOverItem = null;
                    }
                }
                #endregion

                #region Objects in front of axes
                // Annotations are walked from the last list entry to the first, so later entries
                // are asked first and the first one that accepts wins.
                for (int i = annotationCount - 1; 0 <= i; i--)
                {
                    AnnotationXY chartObject = m_chart.m_chartObjects[i];
                    // Candidates are visible annotations that are neither behind nor rendered
                    // behind axes. The annotation the manager currently hovers is also tried,
                    // whatever its flags. These calls always pass false for mouseWasOut.
                    if ((chartObject.m_bVisible && !chartObject.m_bBehind && !chartObject.m_bRenderBehindAxes) || ReferenceEquals(chartObject, m_chartManager.mouseOverItem))
                    {
                        if (HandleDeviceMoveAction(eventArguments, false, chartObject))
                        {
                            return true;
                        }
                    }
                }
                #endregion

                #region Titles
                // The chart title is tried only when it is visible, allows user interaction and
                // was not already handled as the active object.
                if (m_chart.m_title != null && m_chart.m_title.m_bVisible && m_chart.m_title.m_bUserInteraction && activeObject != m_chart.m_title)
                {
                    if (HandleDeviceMoveAction(eventArguments, mouseWasOut, m_chart.m_title))
                    {
                        return true;
                    }
                }
                #endregion

                #region Scroll Bars
                // Both scroll-bar handlers are called before their results are combined, so
                // vertical bars still see the move even when the horizontal ones consumed it.
                bool scrollBarHorizontalState = HandleHorizontalScrollBarsDeviceMove(eventArguments, mouseWasOut, activeObject);
                bool scrollBarVerticalState = HandleVerticalScrollBarsDeviceMove(eventArguments, mouseWasOut, activeObject);
                if (scrollBarHorizontalState || scrollBarVerticalState)
                {
                    return true;
                }
                #endregion

                #region Legend Boxes
                // Legend boxes are tried from the last to the first. Null entries are skipped.
                if (m_listLegendBoxes != null && 0 < m_listLegendBoxes.Count)
                {
                    for (int iLegendBoxIndex = m_listLegendBoxes.Count - 1; 0 <= iLegendBoxIndex; iLegendBoxIndex--)
                    {
                        LegendBoxXY legendBox = m_listLegendBoxes[iLegendBoxIndex];
                        if (legendBox == null) { continue; }
                        // The hovered title icon and item icon are reset on every move. Handlers
                        // further down set them again when the pointer is over one.
                        legendBox.m_titleIconHoveredOver = null;
                        legendBox.m_iconHoveredOver = null;
                        // A legend box that is hidden, does not allow interaction, or is already
                        // the active object is skipped. Its hover icons are still cleared above.
                        if (legendBox.m_bVisible && legendBox.m_bUserInteraction && activeObject != legendBox)
                        {
                            // Set when any series changes its colorize-on-hover state during this
                            // move. That alone makes the move count as handled.
                            bool hoverChanges = false;
                            // When the legend box title state update is enabled, every 2D series
                            // is checked for whether its legend entry is under the pointer, and
                            // hover highlighting is applied accordingly.
                            if (legendBox.LegendBoxTitleStateUpdateEnabled() == true)
                            {
                                //Checks to see if series can be colorized upon mouse hover,
                                //and if the item under the cursor should be given focus instead of the legend.
                                var bigSeries = GetAll2DSeries();
                                // Set once a touched entry is found. After that, every other
                                // series gets hover turned off, so at most one series is
                                // highlighted per move.
                                bool colorizedState = false;

                                // The chart's current object index is saved and set to -1 while
                                // the series are probed, then restored once the loop ends.
                                var legendBoxId = m_chart.m_currentChartObjectIndex;
                                m_chart.m_currentChartObjectIndex = -1;
                                // The item-hover flag is recomputed from scratch on each pass and
                                // set again only if an entry is touched.
                                legendBox.m_bItemHovered = false;
                                foreach (SeriesBaseXY temp in bigSeries)
                                {
                                    // Each series is cast to LegendBoxObject to reach IsTouched
                                    // and its m_seriesXY reference.
                                    LegendBoxObject legendBoxObject = (LegendBoxObject)temp;
                                    // oldState and newState stay false when m_seriesXY is not a
                                    // SeriesBaseXY, so such entries never raise the state-changed
                                    // event.
                                    bool oldState = false;
                                    bool newState = false;
                                    SeriesBaseXY series = legendBoxObject.m_seriesXY as SeriesBaseXY;
                                    if (series != null)
                                    {
                                        // The colorize flag is captured before OnMouseHover runs,
                                        // so the change can be detected afterwards.
                                        oldState = series.m_bColorizeUponMouseHover;
                                        // Only the first entry touched at the pointer, tested
                                        // against this legend box and view, switches hover on.
                                        if (colorizedState == false && legendBoxObject.IsTouched(iMouseX, iMouseY, legendBox, this))
                                        {
                                            ((IHighlightingItemInt)series).OnMouseHover(true);
                                            // Switching a series on always counts as a change,
                                            // even if it was already colorized.
                                            hoverChanges = true;
                                            colorizedState = true;
                                        }
                                        else
                                        {
                                            ((IHighlightingItemInt)series).OnMouseHover(false);
                                            // Switching hover off counts as a change only if it
                                            // actually cleared the colorize flag.
                                            if (oldState != series.m_bColorizeUponMouseHover)
                                            {
                                                hoverChanges = true;
                                            }

                                        }
                                        newState = series.m_bColorizeUponMouseHover;
                                    }
                                    // The state-changed event fires only for series whose colorize
                                    // flag differs before and after this move.
                                    if (oldState != newState)
                                        TriggerLegendBoxSeriesStateChanged(newState, series);
                                }
                                // Restores the index saved before the loop.
                                m_chart.m_currentChartObjectIndex = legendBoxId;

                                // A touched entry consumes the move. The legend box stores its
                                // previous interaction state, marks an item as hovered, and takes
                                // the manager's hover slot only if that slot is free.
                                if (colorizedState == true)
                                {
                                    legendBox.m_previousInteractionState = legendBox.m_interactionState;
                                    legendBox.m_bItemHovered = true;
                                    if (m_chartManager.mouseOverItem == null) m_chartManager.mouseOverItem = legendBox;
                                    return true;
                                }
                            }
                            // When the pointer leaves the entries of a legend box that is Idle and
                            // still marked as item-hovered, hover is switched off on every series
                            // and the mark is cleared.
                            if (legendBox.m_bItemHovered == true && legendBox.m_interactionState == UserInteractiveObject.InteractionState.Idle)
                            {
                                //iterate all series and set mouse hover
                                foreach (SeriesBaseXY temp in GetAll2DSeries())
                                {
                                    LegendBoxObject legendBoxObject = (LegendBoxObject)temp;
                                    SeriesBaseXY series = legendBoxObject.m_seriesXY as SeriesBaseXY;
                                    if (series != null)
                                        ((IHighlightingItemInt)series).OnMouseHover(false);
                                }
                                legendBox.m_bItemHovered = false;
                            }
                            // The legend box scroll bars get the move before the box body. Either
                            // one accepting it ends the call and passes any pending hover change
                            // on through m_bMouseHoverChanges.
                            if (HandleDeviceMoveOnLegendBoxScrollBars(legendBox, eventArguments, mouseWasOut))
                            {
                                if (hoverChanges)
                                    legendBox.m_bMouseHoverChanges = true;
                                return true;
                            }
                            if (HandleDeviceMoveAction(eventArguments, mouseWasOut, legendBox))
                            {
                                if (hoverChanges)
                                    legendBox.m_bMouseHoverChanges = true;
                                return true;
                            }
                            else if (hoverChanges)
                            {
                                // Even when neither the scroll bars nor the box accept the move, a
                                // change in series highlighting still ends the call.
                                return true;
                            }

                        }
                    }
                }
                #endregion

                #region Region
                // The region annotation is made interactive only for this one test, and
                // m_bUserInteraction is reset to false on both outcomes.
                if (m_chart.m_regionAnnotation != null)
                {
                    AnnotationXY regionAnnotation = m_chart.m_regionAnnotation;
                    regionAnnotation.m_bUserInteraction = true;
                    // If the region annotation accepts the move, its out-of-range flag is cleared
                    // and the move is consumed.
                    if (HandleDeviceMoveAction(eventArguments, mouseWasOut, regionAnnotation))
                    {
                        regionAnnotation.m_bUserInteraction = false;
                        regionAnnotation.m_bIsInteractionStateOut = false;
                        return true;
                    }
                    regionAnnotation.m_bUserInteraction = false;
                    regionAnnotation.m_bIsInteractionStateOut = false;
                    // If the move is not accepted, the region annotation is also forced back to
                    // Idle so that it keeps no leftover hover state.
                    regionAnnotation.m_interactionState = UserInteractiveObject.InteractionState.Idle;
                }
                #endregion

                #region X and Y Axes

                // Y axes are tried before X axes. The capacity of 20 only sizes the list up front
                // and sets no limit.
                List<AxisXYBase> axisList = new List<AxisXYBase>(20);
                axisList.AddRange(m_listYAxes);
                axisList.AddRange(m_listXAxes);
                for (int axisIndex = 0; axisIndex < axisList.Count; axisIndex++)
                {
                    AxisXYBase axis = axisList[axisIndex];
                    // Null, hidden and already-active axes are skipped. The first axis that
                    // accepts the move ends the call.
                    if (axis != null && axis.m_bVisible && !ReferenceEquals(axis, activeObject) && HandleDeviceMoveAction(eventArguments, mouseWasOut, axis))
                    {
                        // If the accepting axis scrolls, the map is asked to keep its items while
                        // they are being placed.
                        if (axis.m_axisScroll != AxisXYBase.AxisScroll.None && m_map != null)
                        {
                            m_map.m_updateMapKeepingWhilePutting = true;
                        }
                        return true;
                    }
                }
                #endregion


                #region Objects between axes and dashboard legend boxes
                // The second pass over annotations picks those with exactly one of m_bBehind and
                // m_bRenderBehindAxes set. In C#, ^ binds tighter than &&, so the condition reads
                // visible && (behind XOR renderBehindAxes) && not active && accepted.
                for (int i = annotationCount - 1; 0 <= i; i--)
                {
                    AnnotationXY chartObject = m_chart.m_chartObjects[i];
                    if (chartObject.m_bVisible && chartObject.m_bBehind ^ chartObject.m_bRenderBehindAxes && activeObject != chartObject && HandleDeviceMoveAction(eventArguments, false, chartObject))
                    {
                        return true;
                    }
                }
                #endregion

                #region Titles
                // Dashboard titles come next, tried from the last to the first in the top-centre,
                // bottom-centre and centre-left lists, in that order. Entries without a dashboard
                // object are skipped.
                for (int i = m_listTitlesTopCenter.Count - 1; 0 <= i; i--)
                {
                    if (m_listTitlesTopCenter[i].DashboardLegendBoxObject != null)
                    {
                        TitleBase title = m_listTitlesTopCenter[i].DashboardLegendBoxObject as TitleBase;
                        if (title.m_bVisible && !ReferenceEquals(title, activeObject) && HandleDeviceMoveAction(eventArguments, mouseWasOut, title))
                        {
                            return true;
                        }
                    }
                }

                for (int i = m_listTitlesBottomCenter.Count - 1; 0 <= i; i--)
                {
                    if (m_listTitlesBottomCenter[i].DashboardLegendBoxObject != null)
                    {
                        TitleBase title = m_listTitlesBottomCenter[i].DashboardLegendBoxObject as TitleBase;
                        if (title.m_bVisible && !ReferenceEquals(title, activeObject) && HandleDeviceMoveAction(eventArguments, mouseWasOut, title))
                        {
                            return true;
                        }
                    }
                }

                for (int i = m_listTitlesCenterLeft.Count - 1; 0 <= i; i--)
                {
                    if (m_listTitlesCenterLeft[i].DashboardLegendBoxObject != null)
                    {
                        TitleBase title = m_listTitlesCenterLeft[i].DashboardLegendBoxObject as TitleBase;
                        if (title.m_bVisible && !ReferenceEquals(title, activeObject) && HandleDeviceMoveAction(eventArguments, mouseWasOut, title))
                        {
                            return true;
                        }
                    }
                }

                int yAxisCount;
                // A null Y axis list is treated as empty, so the title and units loops below
                // simply do not run.
                yAxisCount = (null != m_listYAxes) ? m_listYAxes.Count : 0;
                // Axis titles are tried before axis units, Y axes before X axes, and each list
                // from the last to the first. A title must be visible and allow user interaction.
                for (int i = yAxisCount - 1; 0 <= i; i--)
                {
                    if (m_listYAxes[i] != null && m_listYAxes[i].m_bVisible && m_listYAxes[i].m_title != null)
                    {
                        TitleBase title = m_listYAxes[i].m_title as TitleBase;
                        if (title.m_bVisible && title.m_bUserInteraction && !ReferenceEquals(title, activeObject) && HandleDeviceMoveAction(eventArguments, mouseWasOut, title))
                        {
                            return true;
                        }
                    }
                }

                // Units labels of visible Y axes are tried after all Y axis titles, under the same
                // visibility and interaction rules.
                for (int i = yAxisCount - 1; 0 <= i; i--)
                {
                    if (m_listYAxes[i] != null && m_listYAxes[i].m_bVisible && m_listYAxes[i].m_units != null)
                    {
                        TitleBase title = m_listYAxes[i].m_units as TitleBase;
                        if (title.m_bVisible && title.m_bUserInteraction && !ReferenceEquals(title, activeObject) && HandleDeviceMoveAction(eventArguments, mouseWasOut, title))
                        {
                            return true;
                        }
                    }
                }

                // X axes repeat the Y axis passes. A null list again counts as zero axes.
                int xAxisCount = m_listXAxes != null ? m_listXAxes.Count : 0;
                for (int i = xAxisCount - 1; 0 <= i; i--)
                {
                    if (m_listXAxes[i] != null && m_listXAxes[i].m_bVisible && m_listXAxes[i].m_title != null)
                    {
                        TitleBase title = m_listXAxes[i].m_title as TitleBase;
                        if (title.m_bVisible && title.m_bUserInteraction && !ReferenceEquals(title, activeObject) && HandleDeviceMoveAction(eventArguments, mouseWasOut, title))
                        {
                            return true;
                        }
                    }
                }

                for (int i = xAxisCount - 1; 0 <= i; i--)
                {
                    if (m_listXAxes[i] != null && m_listXAxes[i].m_bVisible && m_listXAxes[i].m_units != null)
                    {
                        TitleBase title = m_listXAxes[i].m_units as TitleBase;
                        if (title.m_bVisible && title.m_bUserInteraction && !ReferenceEquals(title, activeObject) && HandleDeviceMoveAction(eventArguments, mouseWasOut, title))
                        {
                            return true;
                        }
                    }
                }
                #endregion


                #region Cursors
                // Only cursors drawn in front, with m_bBehind false, are tried here. If the
                // manager already hovers a cursor, only that cursor is tried. Cursors drawn behind
                // are tried later, after the series.
                if (m_chartManager.mouseOverItem is LineSeriesCursor)
                {
                    LineSeriesCursor cursor = m_chartManager.mouseOverItem as LineSeriesCursor;
                    if (cursor.m_bVisible && activeObject != cursor && !cursor.m_bBehind && HandleDeviceMoveAction(eventArguments, mouseWasOut, cursor))
                    {
                        return true;
                    }
                }
                else
                {
                    // With no cursor held, cursors are tried in ascending list order, unlike most
                    // other stages here, which walk their lists backwards.
                    int cursorCount = m_listCursors != null ? m_listCursors.Count : 0;
                    for (int i = 0; i < cursorCount; i++)
                    {
                        LineSeriesCursor cursor = m_listCursors[i];
                        if (cursor.m_bVisible && activeObject != cursor && !cursor.m_bBehind && HandleDeviceMoveAction(eventArguments, mouseWasOut, cursor))
                        {
                            return true;
                        }
                    }
                }
                #endregion


                #region Event Markers
                // Chart-level event markers are walked from the last to the first. A null list
                // yields a start index of -1, so the loop does not run.
                for (int a = (m_listChartEventMarkers != null ? m_listChartEventMarkers.Count : 0) - 1; 0 <= a; a--)
                {
                    if (m_listChartEventMarkers[a].m_bVisible && activeObject != m_listChartEventMarkers[a])
                    {
                        if (HandleDeviceMoveAction(eventArguments, mouseWasOut, m_listChartEventMarkers[a]))
                        {
                            return true;
                        }
                        // If the marker itself declines the move, its label is tried, provided the
                        // label exists and is visible.
                        if (m_listChartEventMarkers[a].m_label != null && m_listChartEventMarkers[a].m_label.m_bVisible && HandleDeviceMoveAction(eventArguments, mouseWasOut, m_listChartEventMarkers[a].m_label))
                        {
                            return true;
                        }
                    }
                }

                // Series event markers are then tried per series family: digital line, lite
                // freeform line, lite line, sample data block, line, stock stick and high-low.
                // Within each series they are walked from the last to the first.
                foreach (DigitalLineSeries series in m_listDigitalLineSeries)
                {
                    for (int a = (series.m_listSeriesEventMarkers != null ? series.m_listSeriesEventMarkers.Count : 0) - 1; 0 <= a; a--)
                    {
                        var marker = series.m_listSeriesEventMarkers[a];
                        if (marker.m_bVisible && activeObject != marker)
                        {
                            if (HandleDeviceMoveAction(eventArguments, mouseWasOut, marker))
                            {
                                return true;
                            }
                            if (marker.m_label != null && marker.m_label.m_bVisible && HandleDeviceMoveAction(eventArguments, mouseWasOut, marker.m_label))
                            {
                                return true;
                            }
                        }
                    }
                }

                // Same marker-then-label check as above, for lite freeform line series.
                foreach (var series in m_listLiteFreeformLineSeries)
                {
                    for (int a = (series.m_listSeriesEventMarkers != null ? series.m_listSeriesEventMarkers.Count : 0) - 1; 0 <= a; a--)
                    {
                        var marker = series.m_listSeriesEventMarkers[a];
                        if (marker.m_bVisible && activeObject != marker)
                        {
                            if (HandleDeviceMoveAction(eventArguments, mouseWasOut, marker))
                            {
                                return true;
                            }
                            if (marker.m_label != null && marker.m_label.m_bVisible && HandleDeviceMoveAction(eventArguments, mouseWasOut, marker.m_label))
                            {
                                return true;
                            }
                        }
                    }
                }

                // Same marker-then-label check, for lite line series.
                foreach (var series in m_listLiteLineSeries)
                {
                    for (int a = (series.m_listSeriesEventMarkers != null ? series.m_listSeriesEventMarkers.Count : 0) - 1; 0 <= a; a--)
                    {
                        var marker = series.m_listSeriesEventMarkers[a];
                        if (marker.m_bVisible && activeObject != marker)
                        {
                            if (HandleDeviceMoveAction(eventArguments, mouseWasOut, marker))
                            {
                                return true;
                            }
                            if (marker.m_label != null && marker.m_label.m_bVisible && HandleDeviceMoveAction(eventArguments, mouseWasOut, marker.m_label))
                            {
                                return true;
                            }
                        }
                    }
                }

                // Same marker-then-label check, for sample data block series.
                foreach (var series in m_listSampleDataBlockSeries)
                {
                    for (int a = (series.m_listSeriesEventMarkers != null ? series.m_listSeriesEventMarkers.Count : 0) - 1; 0 <= a; a--)
                    {
                        var marker = series.m_listSeriesEventMarkers[a];
                        if (marker.m_bVisible && activeObject != marker)
                        {
                            if (HandleDeviceMoveAction(eventArguments, mouseWasOut, marker))
                            {
                                return true;
                            }
                            if (marker.m_label != null && marker.m_label.m_bVisible && HandleDeviceMoveAction(eventArguments, mouseWasOut, marker.m_label))
                            {
                                return true;
                            }
                        }
                    }
                }

                // Same marker-then-label check, for every series returned by GetAllLineSeries.
                foreach (var series in GetAllLineSeries())
                {
                    for (int a = (series.m_listSeriesEventMarkers != null ? series.m_listSeriesEventMarkers.Count : 0) - 1; 0 <= a; a--)
                    {
                        var marker = series.m_listSeriesEventMarkers[a];
                        if (marker.m_bVisible && activeObject != marker)
                        {
                            if (HandleDeviceMoveAction(eventArguments, mouseWasOut, marker))
                            {
                                return true;
                            }
                            if (marker.m_label != null && marker.m_label.m_bVisible && HandleDeviceMoveAction(eventArguments, mouseWasOut, marker.m_label))
                            {
                                return true;
                            }
                        }
                    }
                }

                // For stock stick series the label is tried whenever it exists, without its own
                // visibility check.
                foreach (var series in m_listStockStickSeries)
                {
                    for (int a = series.m_listSeriesEventMarkers.Count - 1; 0 <= a; a--)
                    {
                        if (series.m_listSeriesEventMarkers[a].m_bVisible && activeObject != series.m_listSeriesEventMarkers[a])
                        {
                            if (HandleDeviceMoveAction(eventArguments, mouseWasOut, series.m_listSeriesEventMarkers[a]))
                            {
                                return true;
                            }
                            if (series.m_listSeriesEventMarkers[a].m_label != null && HandleDeviceMoveAction(eventArguments, mouseWasOut, series.m_listSeriesEventMarkers[a].m_label))
                            {
                                return true;
                            }
                        }
                    }
                }

                // High-low series also try the label whenever it exists.
                foreach (var series in GetAllHighLowSeries())
                {
                    for (int a = (series.m_listSeriesEventMarkers != null ? series.m_listSeriesEventMarkers.Count : 0) - 1; 0 <= a; a--)
                    {
                        var marker = series.m_listSeriesEventMarkers[a];
                        if (marker.m_bVisible && activeObject != marker)
                        {
                            if (HandleDeviceMoveAction(eventArguments, mouseWasOut, marker))
                            {
                                return true;
                            }
                            if (marker.m_label != null && HandleDeviceMoveAction(eventArguments, mouseWasOut, marker.m_label))
                            {
                                return true;
                            }
                        }
                    }
                }
                #endregion

            }

            #region Zooming
            // While a rectangle zoom is being dragged, every move is consumed, whether or not the
            // rectangle has grown past the threshold yet.
            if (m_mouseOperation == MouseOperation.RectangleZooming)
            {
                // The state is set to ZoomingIn before the rectangle is computed.
                // CalculateMouseZoomingRectValues may then change it to ZoomingOut or Hidden.
                m_zoomingRectangle.state = ZoomRectangleState.ZoomingIn;
                // The zoom mode decides which axes must pass the threshold. For example, with
                // thresholds of 4 and 4, a press at (100,100) and the pointer at (103,120),
                // HorizontalAndVertical and Horizontal fail because dx is 3, while Vertical passes
                // because dy is 20.
                var mode = m_zoomPanOptions.m_rectangleZoomMode;
                bool thresholdExceeded;
                switch (mode)
                {
                    case RectangleZoomMode.HorizontalAndVertical:
                        // In this mode both distances must reach their thresholds.
                        thresholdExceeded = Math.Abs(m_pnMouseDownCoord.X - iMouseX) >= m_zoomPanOptions.m_rectangleZoomingThreshold.m_iX
                            && Math.Abs(m_pnMouseDownCoord.Y - iMouseY) >= m_zoomPanOptions.m_rectangleZoomingThreshold.m_iY;
                        break;
                    case RectangleZoomMode.Horizontal:
                        thresholdExceeded = Math.Abs(m_pnMouseDownCoord.X - iMouseX) >= m_zoomPanOptions.m_rectangleZoomingThreshold.m_iX;
                        break;
                    case RectangleZoomMode.Vertical:
                        thresholdExceeded = Math.Abs(m_pnMouseDownCoord.Y - iMouseY) >= m_zoomPanOptions.m_rectangleZoomingThreshold.m_iY;
                        break;
                    case RectangleZoomMode.AboutXYZoomOrigin:
                    default:
                        // AboutXYZoomOrigin, and any mode not listed, skips the threshold test.
                        thresholdExceeded = true;
                        break;
                }
                // Below the threshold nothing is drawn, but the move is still consumed so no other
                // object reacts during the drag.
                if (!thresholdExceeded)
                    return true;

                // Computes the rectangle edges from the press point and the current pointer, and
                // updates the rectangle state.
                CalculateMouseZoomingRectValues(m_pnMouseDownCoord.X, m_pnMouseDownCoord.Y, iMouseX, iMouseY);
                // A hidden rectangle means nothing should be drawn for this move.
                if (m_zoomingRectangle.state == ZoomRectangleState.Hidden) return true;
                int iLeft = m_zoomingRectangle.left;
                int iRight = m_zoomingRectangle.right;
                int iBottom = m_zoomingRectangle.bottom;
                int iTop = m_zoomingRectangle.top;
                // The current pointer is stored as the zoom end point for the zoom step that
                // follows the drag.
                m_pointMouseZoomCurrent.X = iMouseX;
                m_pointMouseZoomCurrent.Y = iMouseY;
                // When right-to-left dragging is not mapped to RectangleZoomIn and the rectangle
                // is in ZoomingOut state, the zoom-out figure is drawn on the Overlay layer using
                // the zoom-out line settings.
                if (m_zoomPanOptions.m_rightToLeftZoomAction != RightToLeftZoomActionXY.RectangleZoomIn && m_zoomingRectangle.state == ZoomRectangleState.ZoomingOut)
                {
                    // Four corners taken as two diagonal pairs: bottom-left to top-right, then
                    // top-left to bottom-right.
                    PointFloat[] pnfBig = new PointFloat[]
                    {
                new PointFloat(iLeft, iBottom),
                new PointFloat(iRight, iTop),
                new PointFloat(iLeft, iTop),
                new PointFloat(iRight, iBottom)
                    };
                    // A closed outline: the start point repeats at the end to close it.
                    PointFloat[] pnfSmall = new PointFloat[]
                    {
                new PointFloat(iLeft, iBottom),
                new PointFloat(iRight, iBottom),
                new PointFloat(iRight, iTop),
                new PointFloat(iLeft, iTop),
                new PointFloat(iLeft, iBottom)
                    };
                    // Both drawing calls use ref, so the existing overlay objects are updated or
                    // replaced in place.
                    m_chart.m_rd.LineDrawPoints3D(RenderLayer.Overlay, ref m_objZoomRectSmall, pnfBig, true, (float)m_zoomPanOptions.m_zoomOutRectLine.m_dWidth, (RenderLinePattern)m_zoomPanOptions.m_zoomOutRectLine.m_enumPattern, m_zoomPanOptions.m_zoomOutRectLine.m_iPatternScale, (RenderAntiAliasing)m_zoomPanOptions.m_zoomOutRectLine.m_enumAntiAliasing, m_zoomPanOptions.m_zoomOutRectLine.InternalZoomRectColor.ToGDIPColor(), m_zoomPanOptions.m_zoomOutRectLine.InternalZoomRectLineType, true, false);
                    m_chart.m_rd.LineDrawPoints3D(RenderLayer.Overlay, ref m_objZoomRectBig, pnfSmall, false, (float)m_zoomPanOptions.m_zoomOutRectLine.m_dWidth, (RenderLinePattern)m_zoomPanOptions.m_zoomOutRectLine.m_enumPattern, m_zoomPanOptions.m_zoomOutRectLine.m_iPatternScale, (RenderAntiAliasing)m_zoomPanOptions.m_zoomOutRectLine.m_enumAntiAliasing, m_zoomPanOptions.m_zoomOutRectLine.InternalZoomRectColor.ToGDIPColor(), m_zoomPanOptions.m_zoomOutRectLine.InternalZoomRectLineType, true, false);
#pragma warning disable S927
                    m_rectMouseZoomingNew = RectangleRD.Empty;
#pragma warning restore S927
                    // The zoom-out area spans from iLeft with the smaller Y as its top. For
                    // example, left 10, right 60, top 20 and bottom 80 give (10, 20, 50, 60).
                    m_rectMouseZoomingNewSmall = new RectangleRD(pnfSmall[0].X, MathF.Min(pnfBig[0].Y, pnfBig[1].Y), pnfBig[1].X - pnfBig[0].X, MathF.Abs(pnfBig[1].Y - pnfBig[0].Y));
                }
                else
                {
                    // In the zoom-in path the zoom-out area is cleared, so only
                    // m_rectMouseZoomingNew describes the selection.
                    m_rectMouseZoomingNewSmall = RectangleRD.Empty;
                    // A zero-height rectangle is dropped unless the Y axes are layered. With
                    // layered Y axes, a flat rectangle is still kept.
                    if (iTop == iBottom && m_axisLayout.m_YAxesLayout != YAxesLayout.Layered)
                    {
                        m_rectMouseZoomingNew = RectangleRD.Empty;
                        m_rectMouseZoomingNewSmall = RectangleRD.Empty;
                        return true;
                    }
                    // Rectangle from the top-left corner with positive size. For example, left 10,
                    // right 60, top 20 and bottom 80 give (10, 20, 50, 60).
                    m_rectMouseZoomingNew = new RectangleRD(iLeft, iTop, iRight - iLeft, iBottom - iTop);
                    // The previous rectangle object is disposed before a new one is added, so only
                    // one zoom rectangle stays on the overlay.
                    if (m_objZoomRectBig != null)
                    {
                        m_objZoomRectBig.Dispose();
                    }
                    m_objZoomRectBig = m_chart.m_rd.InternAddRectangleFill(m_rectMouseZoomingNew, false, (float)m_zoomPanOptions.m_zoomRectLine.m_dWidth, (RenderLinePattern)m_zoomPanOptions.m_zoomRectLine.m_enumPattern, m_zoomPanOptions.m_zoomRectLine.m_iPatternScale, (RenderAntiAliasing)m_zoomPanOptions.m_zoomRectLine.m_enumAntiAliasing, m_zoomPanOptions.m_zoomRectLine.InternalZoomRectColor.ToGDIPColor(), m_zoomPanOptions.m_zoomRectLine.InternalZoomRectLineType);
                }
                ((IChartNodeInt)m_chart).ChartModified(this, this, 0u, "");
                // After the zoom rectangle update the chart is notified through ChartModified and
                // the move is consumed.
                return true;
            }
            #endregion

            #region View scrolling
            // Panning moves the view once the pointer has travelled far enough from the point
            // where the pan started.
            if (m_mouseOperation == MouseOperation.Panning)
            {
                // X is measured as start minus current and Y as current minus start. For example,
                // start (200,150) and pointer (190,160) give deltas of 10 and 10.
                int iPanDeltaX = m_pointPanStart.X - iMouseX;
                int iPanDeltaY = (iMouseY - m_pointPanStart.Y);
                int iPanDeltaXAbsValue = iPanDeltaX;
                if (iPanDeltaX < 0) { iPanDeltaXAbsValue = -iPanDeltaX; }
                int iPanDeltaYAbsValue = iPanDeltaY;
                if (iPanDeltaY < 0) { iPanDeltaYAbsValue = -iPanDeltaY; }
                // Once either absolute delta reaches m_iMousePanThreshold, m_nForcePan is set, and
                // every later move keeps panning even when it is smaller than the threshold. If
                // the threshold is not reached, the move falls through to the series stage.
                if (m_nForcePan ||
                    iPanDeltaXAbsValue >= m_zoomPanOptions.m_iMousePanThreshold ||
                    iPanDeltaYAbsValue >= m_zoomPanOptions.m_iMousePanThreshold)
                {
                    m_nForcePan = true;
                    // The same deltas are applied to all X and Y axes.
                    ChartPan(iPanDeltaX, iPanDeltaY, m_listXAxes, m_listYAxes, false);
                    // The pan direction option decides which directions the map, if present,
                    // follows.
                    bool movHori = m_zoomPanOptions.m_panDirection == PanDirection.Both || m_zoomPanOptions.m_panDirection == PanDirection.Horizontal;
                    bool movVert = m_zoomPanOptions.m_panDirection == PanDirection.Both || m_zoomPanOptions.m_panDirection == PanDirection.Vertical;
                    if (m_map != null)
                    {
                        m_map.mapPanUpdateAfterMouseMove(iMouseX, movHori, iMouseY, movVert);
                    }

                    // The visible data points changed, so dependent state is refreshed. Dashboard
                    // objects are relocated only when
                    // m_quicklyUpdatingMapOmitRelocatingAxesObjects is false.
                    DataPointsVisibleChanged();
                    if (!m_quicklyUpdatingMapOmitRelocatingAxesObjects)
                    {
                        RelocateDashboardLegendBoxObjects();
                        PlaceDashboardObjects();
                    }

                    // The map item under the pointer is cleared, because the map moved beneath it.
                    if (m_map != null) m_map.m_mapItemUnderCurrentMouse = null;

                    return true;
                }
            }
            #endregion

            #region Series
            // Series under the current pointer position are offered the move in list order.
            List<SeriesBaseXY> interactiveSeries = GetSeriesUnderCurrentMousePosition();
            bool overSeries = false;
            
            // Collects further series that accepted the move and are not Idle, other than the
            // first series and the first band. These are reset to idle below.
            List <SeriesBaseXY> overKulu = new List<SeriesBaseXY>(interactiveSeries.Count);
            Band tempOverBand = null;
            SeriesBaseXY tempOverSomething = null;
            for (int i = 0; i < interactiveSeries.Count; i++)
            {
                var series = interactiveSeries[i];
                if (series.m_bVisible)
                {
                    // A series that already owns the interaction counts as accepted without
                    // calling HandleDeviceMoveAction again.
                    if (ReferenceEquals(series, activeObject) || HandleDeviceMoveAction(eventArguments, mouseWasOut, series))
                    {
                        overSeries = true;

                        // The first accepting series becomes the primary hit and, if nothing is
                        // active yet, the active object.
                        if (tempOverSomething == null)
                        {
                            tempOverSomething = series;
                            if (activeObject == null)
                            {
                                activeObject = series;
                            }
                        }
                        // Separately, the first accepting Band whose polygon is under the pointer
                        // is recorded. It may be the same series as the primary hit.
                        if (tempOverBand == null && series is Band && ((Band)series).bandPolyOver)
                        {
                            tempOverBand = series as Band;
                            if (activeObject == null)
                            {
                                activeObject = series;
                            }
                        }
                        // Any other accepting series that left Idle is queued so that only the
                        // primary hit and the band keep their hover.
                        if (!ReferenceEquals(series, tempOverSomething) && !ReferenceEquals(series, tempOverBand) && series.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                        {
                            overKulu.Add(series);
                        }
                    }                   
                }
            }

            // A hovered band takes priority. SetOverForBandStuff receives the queued series, the
            // band and the primary hit with the IdleOver state, and the move is consumed.
            if (tempOverBand != null)
            {
                SetOverForBandStuff(overKulu, tempOverBand, tempOverSomething, UserInteractiveObject.InteractionState.IdleOver);
                return true;
            }
            else if (tempOverSomething != null)
            {
                // Without a band, the primary hit takes the manager's hover slot only if that slot
                // is free.
                if (m_chartManager.mouseOverItem == null)
                {
                    m_chartManager.mouseOverItem = tempOverSomething;
                }

                // Queued series other than overedSeries are reset to idle.
                foreach (var kuluSeries in overKulu)
                {
                    if (!ReferenceEquals(kuluSeries, overedSeries))
                    {
                        ViewBase.SetInteractiveObjectToIdle(kuluSeries);
                    }                        
                }

                // If the manager's slot belongs to another object, the primary hit is set back to
                // Idle, so that only the slot owner shows hover.
                if (!ReferenceEquals(tempOverSomething, m_chartManager.mouseOverItem))
                {
                    tempOverSomething.m_interactionState = UserInteractiveObject.InteractionState.Idle;
                }
                return true;
            }


            if (overSeries)
            {
                return true;
            }
            #endregion

            #region Cursors

            // Cursors drawn behind the series, with m_bBehind true, are tried only after no series
            // claimed the move. The held cursor is tried alone, otherwise all cursors in ascending
            // order.
            if (m_chartManager.mouseOverItem is LineSeriesCursor)
            {
                LineSeriesCursor cursor = (m_chartManager.mouseOverItem as LineSeriesCursor);
                if (cursor.m_bVisible && activeObject != cursor && cursor.m_bBehind && HandleDeviceMoveAction(eventArguments, mouseWasOut, cursor))
                {
                    return true;
                }
            }
            else
            {

                int cursorCount = (m_listCursors != null) ? m_listCursors.Count : 0;
                for (int j = 0; j < cursorCount; j++)
                {
                    LineSeriesCursor cursor = m_listCursors[j];
                    if (cursor.m_bVisible && activeObject != cursor && cursor.m_bBehind && HandleDeviceMoveAction(eventArguments, mouseWasOut, cursor))
                    {
                        return true;
                    }
                }
            }

            #endregion


            #region Objects behind axes
            // The last annotation pass takes those that are both behind and rendered behind axes,
            // again from the last to the first.
            for (int i = annotationCount - 1; 0 <= i; i--)
            {
                var chartObject = m_chart.m_chartObjects[i];
                if (chartObject.m_bVisible && chartObject.m_bBehind && chartObject.m_bRenderBehindAxes && !ReferenceEquals(chartObject, activeObject) && HandleDeviceMoveAction(eventArguments, mouseWasOut, chartObject))
                {
                    return true;
                }
            }
            #endregion

            #region Map stuff

            // The previously hovered map item is captured before the map handler runs, so it can
            // be compared with the new one.
            MapItem oldMapItem = (m_map != null) ? m_map.m_mapItemUnderCurrentMouse : null;
            // The map handler's result becomes the return value of the whole method.
            bool retVal = HandleUserInteractiveDeviceMoveOnMapItem(eventArguments);
            if (m_map != null)
            {
                // When the hovered map item changes from one item to another, the old item's
                // normal appearance is restored before the new item gets its hover look. Both use
                // the mouse-over layer.
                if (m_map.m_mapItemUnderCurrentMouse != null)
                {
                    if (oldMapItem != null)
                    {
                        // If the same item is still hovered, both appearances are left untouched.
                        if (!ReferenceEquals(oldMapItem, m_map.m_mapItemUnderCurrentMouse))
                        {
                            m_map.UpdateMapItemAppearance(oldMapItem, m_map.m_iMouseOverMapItemLayer);
                            m_map.UpdateMapItemMouseOverAppearance(m_map.m_mapItemUnderCurrentMouse, m_map.m_iMouseOverMapItemLayer);
                        }
                    }
                    else
                    {
                        // When no item was hovered before, the new item only gets its hover
                        // appearance.
                        m_map.UpdateMapItemMouseOverAppearance(m_map.m_mapItemUnderCurrentMouse, m_map.m_iMouseOverMapItemLayer);
                    }
                }
                else
                {
                    // When the pointer leaves all map items, the last hovered item returns to its
                    // normal appearance.
                    if (oldMapItem != null)
                        m_map.UpdateMapItemAppearance(oldMapItem, m_map.m_iMouseOverMapItemLayer);
                }
            }
            // This point is reached only when no earlier stage consumed the move, so the map
            // handler alone decides whether the move counts as handled.
            return retVal;
            #endregion
        }
        #endregion
    }
}

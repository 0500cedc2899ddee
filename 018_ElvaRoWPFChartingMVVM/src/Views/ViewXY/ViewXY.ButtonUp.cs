/*
 * Handles a pointer button release on an XY view. The release is offered to the chart's
 * interactive elements in a fixed order: the chart title, scroll bars, legend boxes, front
 * annotations, series, view and footer titles, axis titles and units, then cursors, axes, event
 * markers and series. Every handler shares bStateNeverUsed and bInteractiveSomething by ref, so
 * the first element that claims the release becomes m_mousedObject.Item and any later claimant is
 * set back to idle. When the zoom-pan state is Zooming, the release finishes a rectangle zoom.
 * When it is Panning, the release ends a map pan. A series being dragged and dropped on an axis
 * that accepts drops is moved to that Y axis. The boolean result tells the caller whether anything
 * reacted to the release.
 */
using System.Windows;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.EventMarkers;
using ElvaRo.WPF.ChartingMVVM.Maps;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.Titles;
using ElvaRo.WPF.ChartingMVVM.TypeConverters;
using ElvaRo.WPF.ChartingMVVM.Views;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
using System;
using System.Collections.Generic;
using System.Linq;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
{
    public partial class ViewXY : View2D
    {
        /// <summary>
        /// Notifies each series in listSeriesOver in list order and elects one to hold
        /// m_mousedObject.Item. A band whose resize edge is under the pointer wins; otherwise the
        /// first series that is no longer Idle after being notified wins. The other non-idle series
        /// are set back to idle, so at most one series stays active. If bStateNeverUsed is still
        /// true, the winner takes the slot outright and clears the flag for later handlers. Returns
        /// true when any notified series ended up in a state other than Idle.
        /// </summary>
        private bool DeviceButtonUpOverSeries(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bButtonUpOverGraph, ref bool bStateNeverUsed, List<SeriesBaseXY> listSeriesOver)
        {
            // Collects non-idle series found after firstSerie; they lose out and are set idle once
            // the winner is known.
            List<SeriesBaseXY> listUnfocusedSeries = new List<SeriesBaseXY>(listSeriesOver.Count);
            Band bandItemWithHiglightContent = null;
            SeriesBaseXY firstSerie = null;
            bool anySeriesOver = false;

            for (int i = 0; i < listSeriesOver.Count; i++)
            {
                SeriesBaseXY seriesItem = listSeriesOver[i];
                // The series updates its own interaction state from the event here, so
                // m_interactionState must be read only after this call.
                seriesItem.InteractiveDeviceStateChanged(eventArguments, eventType, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, true, bButtonUpOverGraph, false);

                if (seriesItem.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                {
                    anySeriesOver = true;

                    // A band with its resize edge under the pointer takes precedence over
                    // everything else. The break ends the loop, so series later in listSeriesOver
                    // are not notified of this release at all.
                    if (bandItemWithHiglightContent == null && seriesItem is Band && (seriesItem as Band).m_bMouseOverResizeEdge)
                    {
                        bandItemWithHiglightContent = seriesItem as Band;
                        break;
                    }
                    else if (firstSerie == null)
                    {
                        firstSerie = seriesItem;
                    }
                    else if (seriesItem.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                    {
                        listUnfocusedSeries.Add(seriesItem);
                    }
                }
            }

            // Band branch: once the band's claim is settled, firstSerie (found before the band)
            // and every collected series are idled.
            if (bandItemWithHiglightContent != null)
            {
                if (bStateNeverUsed)
                {
                    m_mousedObject.Item = bandItemWithHiglightContent;
                    bStateNeverUsed = false;
                }
                else
                {
                    // Another object already holds the slot. A series holder is idled and the band
                    // takes over. A non-series holder keeps the slot and the band itself is idled
                    // instead.
                    if (m_mousedObject.Item != bandItemWithHiglightContent)
                    {
                        if (m_mousedObject.Item is SeriesBaseXY)
                        {
                            SetInteractiveObjectToIdle(m_mousedObject.Item as SeriesBaseXY);
                            m_mousedObject.Item = bandItemWithHiglightContent;
                        }
                        else
                        {
                            SetInteractiveObjectToIdle(bandItemWithHiglightContent);
                        }
                    }
                }
                foreach (SeriesBaseXY serieUnfocused in listUnfocusedSeries)
                {
                    SetInteractiveObjectToIdle(serieUnfocused);
                }
                if (firstSerie != null)
                {
                    SetInteractiveObjectToIdle(firstSerie);
                }
            }
            else if (firstSerie != null)
            {
                if (bStateNeverUsed)
                {
                    m_mousedObject.Item = firstSerie;
                    bStateNeverUsed = false;
                }
                else
                {
                    // Non-band branch, with the slot already claimed by something other than
                    // firstSerie. The outcome depends on the current holder's type and state.
                    if (m_mousedObject.Item != firstSerie)
                    {
                        // A different series holding the slot always loses to the newly hit
                        // series.
                        if (m_mousedObject.Item is SeriesBaseXY)
                        {
                            SetInteractiveObjectToIdle(m_mousedObject.Item as SeriesBaseXY);
                            m_mousedObject.Item = firstSerie;
                        }
                        else
                        {
                            // A non-series interactive holder is judged by its state. If Idle, it
                            // yields to the series. If dragging while still under the pointer, it
                            // keeps the slot. If dragging after the pointer left it, it is idled
                            // and yields. In any other state it keeps the slot. When the holder
                            // keeps the slot, the series is idled.
                            if (m_mousedObject.Item is UserInteractiveObject)
                            {
                                UserInteractiveObject objectLastState = m_mousedObject.Item as UserInteractiveObject;
                                if (objectLastState.m_interactionState == UserInteractiveObject.InteractionState.Idle)
                                {
                                    // On a real ButtonUp with an idle holder, the previous-hover
                                    // reference is dropped along with the handover.
                                    if (eventType == UserInteractiveDeviceEventType.ButtonUp)
                                    {
                                        m_prevMousedObject = null;
                                    }
                                    m_mousedObject.Item = firstSerie;
                                }
                                else if (objectLastState.m_interactionState == UserInteractiveObject.InteractionState.Drag)
                                {
                                    if (objectLastState.m_bMouseIsOver)
                                    {
                                        SetInteractiveObjectToIdle(firstSerie);
                                    }
                                    else
                                    {
                                        SetInteractiveObjectToIdle(objectLastState);
                                        m_mousedObject.Item = firstSerie;
                                    }
                                }
                                else
                                {
                                    SetInteractiveObjectToIdle(firstSerie);
                                }
                            }
                            else
                            {
                                // The holder is not an interactive object (for example null), so
                                // nothing is handed over and the series is idled.
                                SetInteractiveObjectToIdle(firstSerie);
                            }
                        }
                    }
                }
                foreach (SeriesBaseXY serieUnfocused in listUnfocusedSeries)
                {
                    SetInteractiveObjectToIdle(serieUnfocused);
                }
            }
            else
            {
                // No series reacted, so only the current holder is tidied up. On a ButtonUp an
                // idle holder clears m_prevMousedObject. A dragging holder no longer under the
                // pointer is idled. Otherwise, when the holder differs from m_prevMousedObject,
                // that previous object is idled.
                if (m_mousedObject.Item is UserInteractiveObject)
                {
                    UserInteractiveObject objectLastState = m_mousedObject.Item as UserInteractiveObject;
                    if (objectLastState.m_interactionState == UserInteractiveObject.InteractionState.Idle)
                    {
                        if (eventType == UserInteractiveDeviceEventType.ButtonUp)
                        {
                            m_prevMousedObject = null;
                        }
                    }
                    else if (objectLastState.m_interactionState == UserInteractiveObject.InteractionState.Drag)
                    {
                        if (!objectLastState.m_bMouseIsOver)
                        {
                            SetInteractiveObjectToIdle(objectLastState);
                        }
                        else if (objectLastState != m_prevMousedObject)
                        {
                            SetInteractiveObjectToIdle(m_prevMousedObject as UserInteractiveObject);
                        }
                    }
                    else if (objectLastState != m_prevMousedObject)
                    {
                        SetInteractiveObjectToIdle(m_prevMousedObject as UserInteractiveObject);
                    }
                }
            }
            // This result reflects only whether a series left Idle; it does not say whether the
            // series got the slot.
            return anySeriesOver;
        }

        /// <summary>
        /// Entry point for a button release on this view. It returns false at once when no chart is
        /// attached. Otherwise it returns true as soon as an element consumes the release, or at
        /// the end returns whether any handler reacted.
        /// </summary>
        protected override bool DeviceButtonUp(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            if (m_chart == null)
            {
                return false;
            }

            bool bButtonUpOverGraph = !m_bUserInteractiveDeviceIsOverGraph;
            // Stays true until the first handler claims m_mousedObject.Item. It is passed
            // by ref through every handler, so only the first object that reacts records itself as
            // holder and later ones are set back to idle.
            bool bStateNeverUsed = true;
            // Set by any handler that reacts. It gates the early returns below and becomes the
            // final result.
            bool bInteractiveSomething = false;
            // The chart title takes part only when it is visible, allows user interaction and no
            // rectangle zoom is in progress.
            if (ZoomPanState != ZoomPanState2D.Zooming)
            {
                if (m_chart.m_title != null && m_chart.m_title.m_bVisible && m_chart.m_title.m_bUserInteraction)
                {
                    HandleDeviceButtonUpAction(eventArguments, eventType, bButtonUpOverGraph,
                            ref bStateNeverUsed, ref bInteractiveSomething, m_chart.m_title);
                }
            }

            // Check if horizontal scrollbars was hit and if they were, do the needed after-action for the axis if needed
            HandleHorizontalScrollBarsDeviceButtonUp(eventArguments, eventType, bButtonUpOverGraph,
                    ref bStateNeverUsed, ref bInteractiveSomething);

            // Check if vertical scrollbars was hit and if they were, do the needed after-action for the axis if needed
            HandleVerticalScrollBarsDeviceButtonUp(eventArguments, eventType, bButtonUpOverGraph,
                    ref bStateNeverUsed, ref bInteractiveSomething);

            // The event coordinate is truncated to whole pixels (12.7 becomes 12). It is used for
            // legend box hit tests and as the zoom rectangle's end corner.
            Double2 chartDim = m_chart.m_d2UserInteractiveDeviceEventCoord;
            int iX = (int)chartDim.X;
            int iY = (int)chartDim.Y;
            if (ZoomPanState != ZoomPanState2D.Zooming)
            {
                if (m_listLegendBoxes != null)
                {
                    if (0 < m_listLegendBoxes.Count)
                    {
                        // Legend boxes are walked from last to first, so boxes later in the list
                        // get the first chance at the release.
                        for (int i = m_listLegendBoxes.Count - 1; 0 <= i; i--)
                        {
                            LegendBoxXY itemLegendBox = m_listLegendBoxes[i];
                            if (itemLegendBox != null && itemLegendBox.m_bVisible)
                            {
                                if (itemLegendBox.m_bUserInteraction)
                                {
                                    // Both bounds are inclusive: a point exactly on Right or
                                    // Bottom counts as inside the border.
                                    if (iX >= itemLegendBox.m_borderRect.X && iX <= itemLegendBox.m_borderRect.Right &&
                                        iY >= itemLegendBox.m_borderRect.Y && iY <= itemLegendBox.m_borderRect.Bottom)
                                    {
                                        // checkbox, premarker and label clicks
                                        IList<SeriesBaseXY> tempSeriesList = GetAll2DSeries();

                                        // premarker stuff needs to be reset and possibly set again on which series are behind.
                                        itemLegendBox.mtxgc = null;
                                        itemLegendBox.mtxgb = null;

                                        if (itemLegendBox.m_bShowCheckboxes)
                                        {
                                            foreach (SeriesBaseXY seriesXY in tempSeriesList)
                                            {
                                                // The first series whose legend entry reports a hit
                                                // ends the whole release handling with true.
                                                // Annotations, titles, axes, cursors and series are
                                                // then not offered this release.
                                                if (((LegendBoxObject)seriesXY).HandleDeviceButtonUpOnLegendBox(iX, iY, itemLegendBox, this))
                                                {
                                                    // Visibility is toggled only when the click left
                                                    // mtxgb set. The field is
                                                    // written back through SetCurrentValue so the
                                                    // dependency property matches it.
                                                    if (itemLegendBox.mtxgb != null)
                                                    {
                                                        seriesXY.m_bVisible = !seriesXY.m_bVisible;

                                                        seriesXY.SetCurrentValue(SeriesBaseXY.VisibleProperty, seriesXY.m_bVisible);
                                                    }

                                                    // Bar series also drop the view's shared bar draw
                                                    // data before the series drops its own.
                                                    if (seriesXY is SeriesXY.BarSeries)
                                                    {
                                                        FreeBarSeriesDrawData();
                                                    }
                                                    seriesXY.FreeDrawData(false);
                                                    return true;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Without checkboxes, entry clicks are passed on only
                                            // when m_bMoveFromSeriesTitle is false. The first
                                            // series whose entry handles the click ends the
                                            // release handling with true.
                                            if (!itemLegendBox.m_bMoveFromSeriesTitle)
                                            {
                                                foreach (SeriesBaseXY seriesXY in tempSeriesList)
                                                {
                                                    if (((LegendBoxObject)seriesXY).HandleDeviceButtonUpOnLegendBoxNoCheckboxes(iX, iY, itemLegendBox, this))
                                                    {
                                                        return true;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    // Reached when the pointer was outside the border or no entry
                                    // consumed the click. The box's scroll bars and then the box
                                    // itself get the release through the shared flags.
                                    HandleDeviceButtonUpOnLegendBoxScrollBars(itemLegendBox, eventArguments, eventType, bButtonUpOverGraph, ref bStateNeverUsed, ref bInteractiveSomething);
                                    HandleDeviceButtonUpAction(eventArguments, eventType, bButtonUpOverGraph,
                                            ref bStateNeverUsed, ref bInteractiveSomething, itemLegendBox);
                                }
                            }
                        }
                    }
                }
            }
            //annotation
            int iNbAnnotations = m_chart.m_listDrawedAnnotations.Count;
            // Only annotations with both bBehind and bRenderBehindAxes false are handled here, and
            // only in the Idle state, ahead of titles and axes. Annotations rendered behind axes
            // and those behind series get their turns later.
            if (ZoomPanState == ZoomPanState2D.Idle && iNbAnnotations > 0)
            {
                ExecuteDeviceButtonUpAnnotations(eventArguments, eventType, bButtonUpOverGraph, ref bStateNeverUsed,
                        ref bInteractiveSomething, iNbAnnotations, false, false);
            }

            // chart titles
            int iNbTitles = m_listSeriesTitles.Count;
            // Series titles, view titles and footer titles are each walked from last to first;
            // entries without a related title are skipped.
            if (ZoomPanState != ZoomPanState2D.Zooming && 0 < iNbTitles)
            {
                for (int i = iNbTitles - 1; 0 <= i; i--)
                {
                    if (m_listSeriesTitles[i].m_titleRelated != null)
                    {
                        HandleDeviceButtonUpAction(eventArguments, eventType, bButtonUpOverGraph,
                                ref bStateNeverUsed, ref bInteractiveSomething, m_listSeriesTitles[i].m_titleRelated as TitleBase);
                    }
                }
            }

            // view titles
            int iNbViewTitles = m_listPolygonSeriesTitles.Count;
            if (ZoomPanState != ZoomPanState2D.Zooming && 0 < iNbViewTitles)
            {
                for (int i = iNbViewTitles - 1; 0 <= i; i--)
                {
                    if (m_listPolygonSeriesTitles[i].m_titleRelated != null)
                    {
                        HandleDeviceButtonUpAction(eventArguments, eventType, bButtonUpOverGraph,
                                ref bStateNeverUsed, ref bInteractiveSomething, m_listPolygonSeriesTitles[i].m_titleRelated as TitleBase);
                    }
                }
            }

            // view footer titles
            int iNbViewFooterTitles = m_listBandTitles.Count;
            if (ZoomPanState != ZoomPanState2D.Zooming && 0 < iNbViewFooterTitles)
            {
                for (int i = iNbViewFooterTitles - 1; 0 <= i; i--)
                {
                    if (m_listBandTitles[i].m_titleRelated != null)
                    {
                        HandleDeviceButtonUpAction(eventArguments, eventType, bButtonUpOverGraph,
                                ref bStateNeverUsed, ref bInteractiveSomething, m_listBandTitles[i].m_titleRelated as TitleBase);
                    }
                }
            }

            // Check action on axes
            int iNbYAxes = m_listYAxes != null ? m_listYAxes.Count : 0;
            // Titles and units use two separate passes, so every visible Y axis title is offered
            // the release before any Y axis units. The same holds for the X axes below.
            if (ZoomPanState != ZoomPanState2D.Zooming && 0 < iNbYAxes)
            {
                for (int i = iNbYAxes - 1; i >= 0; i--)
                {
                    if (m_listYAxes[i] != null && m_listYAxes[i].m_bVisible)
                    {
                        if (m_listYAxes[i].m_title != null)
                        {
                            TitleBase axisTitle = m_listYAxes[i].m_title;
                            if (axisTitle.m_bVisible && axisTitle.m_bUserInteraction)
                            {
                                HandleDeviceButtonUpAction(eventArguments, eventType, bButtonUpOverGraph,
                                        ref bStateNeverUsed, ref bInteractiveSomething, axisTitle);
                            }
                        }
                    }
                }
                for (int i = iNbYAxes - 1; i >= 0; i--)
                {
                    if (m_listYAxes[i] != null && m_listYAxes[i].m_bVisible)
                    {
                        if (m_listYAxes[i].m_units != null)
                        {
                            TitleBase axisUnits = m_listYAxes[i].m_units;
                            if (axisUnits.m_bVisible && axisUnits.m_bUserInteraction)
                            {
                                HandleDeviceButtonUpAction(eventArguments, eventType, bButtonUpOverGraph,
                                            ref bStateNeverUsed, ref bInteractiveSomething, axisUnits);
                            }
                        }
                    }
                }
            }
            int iNbXAxes = m_listXAxes != null ? m_listXAxes.Count : 0;
            if (ZoomPanState != ZoomPanState2D.Zooming && 0 < iNbXAxes)
            {
                for (int i = iNbXAxes - 1; 0 <= i; i--)
                {
                    if (m_listXAxes[i] != null && m_listXAxes[i].m_bVisible)
                    {
                        if (m_listXAxes[i].m_title != null)
                        {
                            TitleBase axisTitle = m_listXAxes[i].m_title;
                            if (axisTitle.m_bVisible && axisTitle.m_bUserInteraction)
                            {
                                HandleDeviceButtonUpAction(eventArguments, eventType, bButtonUpOverGraph,
                                        ref bStateNeverUsed, ref bInteractiveSomething, axisTitle);
                            }
                        }
                    }
                }
                for (int i = iNbXAxes - 1; 0 <= i; i--)
                {
                    if (m_listXAxes[i] != null && m_listXAxes[i].m_bVisible)
                    {
                        if (m_listXAxes[i].m_units != null)
                        {
                            TitleBase axisUnits = m_listXAxes[i].m_units;
                            if (axisUnits.m_bVisible && axisUnits.m_bUserInteraction)
                            {
                                HandleDeviceButtonUpAction(eventArguments, eventType, bButtonUpOverGraph,
                                            ref bStateNeverUsed, ref bInteractiveSomething, axisUnits);
                            }
                        }
                    }
                }
            }

            // Check if it is over any series or cursor or axes
            if (ZoomPanState == ZoomPanState2D.Idle)
            {
                // annotations render behind axis
                ExecuteDeviceButtonUpAnnotations(eventArguments, eventType, bButtonUpOverGraph, ref bStateNeverUsed,
                        ref bInteractiveSomething, iNbAnnotations, false, true);
                // The cursor count is captured once and reused by both the front and the behind
                // cursor passes.
                int iNbCursors = m_listCursors != null ? m_listCursors.Count : 0;
                // cursors in front of series
                if (iNbCursors > 0)
                {
                    for (int i = 0; i < iNbCursors; i++)
                    {
                        // Only cursors not marked behind are handled here, before axes and series;
                        // the others are handled after the series.
                        if (!m_listCursors[i].m_bBehind)
                        {
                            HandleDeviceButtonUpAction(eventArguments, eventType, bButtonUpOverGraph,
                                    ref bStateNeverUsed, ref bInteractiveSomething, m_listCursors[i]);
                        }
                    }
                }

                // A dragged series whose dragging has been disabled is forgotten, so the normal
                // non-drag path below runs instead.
                if (m_seriesDragged != null && m_seriesDragged.m_bDisableDragging)
                {
                    m_seriesDragged = null;
                }

                // The series list is built once and shared by the marker handler and the series
                // handlers below.
                var listSeriesOver = BuildSeriesDrawOrder();

                // Y axes come first, then X axes, so an index below m_listYAxes.Count is also that
                // axis's Y axis index, which the drop code relies on. The capacity of 20 is only
                // an initial size.
                List<AxisXYBase> listAxes = new List<AxisXYBase>(20);
                listAxes.AddRange(m_listYAxes);
                listAxes.AddRange(m_listXAxes);

                if (m_seriesDragged == null)
                {
                    for (int i = 0; i < listAxes.Count; i++)
                    {
                        AxisXYBase axisItem = listAxes[i];
                        if (axisItem != null && axisItem.m_bVisible)
                        {
                            // An axis already holding the slot counts as interaction even if it
                            // does not claim this release.
                            if (m_mousedObject.Item == axisItem)
                            {
                                bInteractiveSomething = true;
                            }
                            if (axisItem.InteractiveDeviceStateChanged(eventArguments, eventType, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, true, bButtonUpOverGraph, false))
                            {
                                // The first claimant takes the slot. An axis claiming after
                                // another object already holds it is idled immediately.
                                if (bStateNeverUsed == false)
                                    SetInteractiveObjectToIdle(axisItem);
                                else
                                    m_mousedObject.Item = axisItem;

                                bStateNeverUsed = false;
                                bInteractiveSomething = true;
                            }
                            // Set on every visible axis, whether or not it claimed the release.
                            axisItem.m_bDontUpdateOnPan = true;
                        }
                    }

                    HandleDeviceButtonUpOnPointLineChartEventMarkers(eventArguments, eventType, bButtonUpOverGraph, ref bStateNeverUsed,
                            ref bInteractiveSomething);
                    handleDeviceButtonUpSeriesRelated(eventArguments, eventType, bButtonUpOverGraph, ref bStateNeverUsed,
                            ref bInteractiveSomething, listSeriesOver);

                    // Anything having reacted ends handling here, after the behind annotations.
                    // DeviceButtonUpOverSeries and the behind cursors are then skipped for this
                    // release.
                    if (bInteractiveSomething == true)
                    {
                        ExecuteDeviceButtonUpAnnotations(eventArguments, eventType, bButtonUpOverGraph, ref bStateNeverUsed,
                            ref bInteractiveSomething, iNbAnnotations, true, true);
                        return true;
                    }
                }
                else
                {
                    // Series drag in progress: every non-null axis is notified, visible or not,
                    // and the first one that accepts the drop or is busy with its own action
                    // consumes the release.
                    for (int i = 0; i < listAxes.Count; i++)
                    {
                        AxisXYBase axisItem = listAxes[i];
                        if (axisItem != null)
                        {
                            axisItem.InteractiveDeviceStateChanged(eventArguments, eventType, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, true, bButtonUpOverGraph, false);
                            if (axisItem.m_eOverlapState == AxisXYBase.OverlapState.RectLine && axisItem.m_bAllowSeriesDragDrop)
                            {
                                // Reassignment happens only for Y axes whose index differs from
                                // the current one. For example, with two Y axes and one X axis, i
                                // = 2 is the X axis: the drag still finishes there, but the Y axis
                                // stays unchanged.
                                if (i < m_listYAxes.Count && m_seriesDragged.m_iAssignYAxisIndex != i)
                                {
                                    m_seriesDragged.AssignYAxisIndex = i;
                                    FreeAllLegendBoxIconData();
                                    m_seriesDragged.m_interactionState = UserInteractiveObject.InteractionState.Idle;
                                    ((IChartNodeInt)m_chart).OnChartObjectPropertyChanged(this, m_seriesDragged, 1, "");
                                }

                                // After the optional reassignment, the manager is told the drag
                                // finished. The series is then set idle, its draw data is dropped,
                                // the drag reference is cleared and the axis takes the slot.
                                if (m_chart.m_chartManager != null)
                                {
                                    m_chart.m_chartManager.ChartManager_OnSeriesDragFinished(m_chart, this, m_seriesDragged);
                                }

                                m_seriesDragged.m_interactionState = UserInteractiveObject.InteractionState.Idle;
                                m_seriesDragged.FreeDrawData(false);
                                m_seriesDragged = null;
                                m_mousedObject.Item = axisItem;
                                ExecuteDeviceButtonUpAnnotations(eventArguments, eventType, bButtonUpOverGraph, ref bStateNeverUsed,
                                        ref bInteractiveSomething, iNbAnnotations, true, true);
                                return true;
                            }
                            else if (axisItem.m_enumMouseActionState != AxisXYBase.AxisAction.Idle)
                            {
                                ExecuteDeviceButtonUpAnnotations(eventArguments, eventType, bButtonUpOverGraph, ref bStateNeverUsed,
                                        ref bInteractiveSomething, iNbAnnotations, true, true);
                                return true;
                            }
                        }
                    }
                    // No axis accepted the drop. When a chart manager exists, it receives the drop
                    // point and the drag reference is cleared; without one, the dragged series is
                    // still set and is handled below.
                    if (m_chart.m_chartManager != null)
                    {
                        m_chart.m_chartManager.ChartManager_OnSeriesDragFinished(m_chart, this, m_seriesDragged as SeriesBaseXY, new PointFloatXY(iX, iY));
                        m_seriesDragged = null;
                    }

                    HandleDeviceButtonUpOnPointLineChartEventMarkers(eventArguments, eventType, bButtonUpOverGraph, ref bStateNeverUsed,
                            ref bInteractiveSomething);
                    handleDeviceButtonUpSeriesRelated(eventArguments, eventType, bButtonUpOverGraph, ref bStateNeverUsed,
                            ref bInteractiveSomething, listSeriesOver);

                    if (bInteractiveSomething == true)
                    {
                        // cursors behind series
                        if (ZoomPanState != ZoomPanState2D.Zooming && 0 < iNbCursors)
                        {
                            for (int i = 0; i < iNbCursors; i++)
                            {
                                if (m_listCursors[i].m_bBehind)
                                {
                                    HandleDeviceButtonUpAction(eventArguments, eventType, bButtonUpOverGraph,
                                            ref bStateNeverUsed, ref bInteractiveSomething, m_listCursors[i]);
                                }
                            }
                        }

                        // The dragged series is still set, so it gets its own release handling and
                        // then always takes the slot. Any other holder is idled, and the series is
                        // moved to Release with Selected recorded as its previous state.
                        if (m_seriesDragged != null)
                        {
                            HandleDeviceButtonUpAction(eventArguments, eventType, bButtonUpOverGraph,
                                    ref bStateNeverUsed, ref bInteractiveSomething, m_seriesDragged);

                            if (m_mousedObject.Item != null && m_mousedObject.Item != m_seriesDragged)
                            {
                                SetInteractiveObjectToIdle(m_mousedObject.Item as UserInteractiveObject);
                                m_seriesDragged.m_enumPrevState = UserInteractiveObject.InteractionState.Selected;
                                m_seriesDragged.m_interactionState = UserInteractiveObject.InteractionState.Release;
                            }
                            m_mousedObject.Item = m_seriesDragged;

                        }
                        else
                        {
                            DeviceButtonUpOverSeries(eventArguments, eventType, bButtonUpOverGraph, ref bStateNeverUsed, listSeriesOver);
                        }
                        ExecuteDeviceButtonUpAnnotations(eventArguments, eventType, bButtonUpOverGraph, ref bStateNeverUsed,
                                ref bInteractiveSomething, iNbAnnotations, true, true);
                        return true;
                    }
                }
                // Reached when nothing consumed the release earlier. Series are resolved first,
                // then cursors behind series, then behind annotations, and the result includes
                // whatever any of them did.
                bool bSeriesInteractiveSomething = DeviceButtonUpOverSeries(eventArguments, eventType, bButtonUpOverGraph, ref bStateNeverUsed, listSeriesOver);
                bInteractiveSomething |= bSeriesInteractiveSomething;
                // cursors behind series
                if (ZoomPanState != ZoomPanState2D.Zooming && 0 < iNbCursors)
                {
                    for (int i = 0; i < iNbCursors; i++)
                    {
                        if (m_listCursors[i].m_bBehind)
                        {
                            HandleDeviceButtonUpAction(eventArguments, eventType, bButtonUpOverGraph,
                                    ref bStateNeverUsed, ref bInteractiveSomething, m_listCursors[i]);
                        }
                    }
                }
                ExecuteDeviceButtonUpAnnotations(eventArguments, eventType, bButtonUpOverGraph, ref bStateNeverUsed,
                        ref bInteractiveSomething, iNbAnnotations, true, true);

                if (bInteractiveSomething == true)
                {
                    return true;
                }
            }
            else if (ZoomPanState == ZoomPanState2D.Zooming)
            {
                // Finishing a zoom applies only when some mouse button is mapped to Zoom. The
                // rectangle runs from the button-down point to the release point.
                if (m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction.Zoom ||
                    m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction.Zoom ||
                    m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction.Zoom)
                {
                    // Default to no limiting
                    bool bLimitedX = false, bIsLimitedX1 = false, bLimitedY = false, bIsLimitedY1 = false;
                    // With limiting on, SetupDrawAreaRestrictions may move iX and iY through ref
                    // and reports through the flags which sides were limited. Without it, all four
                    // flags stay false.
                    if (m_zoomPanOptions.m_bRectangleZoomLimitInsideGraph)
                    {
                        // limit outside the graph
                        SetupDrawAreaRestrictions(ref iX, ref iY,
                                out bLimitedX, out bIsLimitedX1, out bLimitedY, out bIsLimitedY1);
                    }

                    ZoomByMouse(m_pnMouseDownCoord.X, m_pnMouseDownCoord.Y, iX, iY,
                            bLimitedX, bIsLimitedX1, bLimitedY, bIsLimitedY1);

                    // The current holder, if it is an interactive object, is idled once the zoom
                    // has been applied.
                    SetInteractiveObjectToIdle(m_mousedObject.Item as UserInteractiveObject);

                    bInteractiveSomething = true;
                }

                // Whether or not a zoom was applied, the two rectangle fields are emptied and the
                // state returns to Idle.
                anabb = RectangleRD.Empty;
                anabc = RectangleRD.Empty;

                ZoomPanState = ZoomPanState2D.Idle;
                analn.anasa();
            }
            else if (ZoomPanState == ZoomPanState2D.Panning) // map drag pan
            {
                // Ending a map pan resets the map's panning and returns the state to Idle.
                if (m_map != null)
                {
                    m_map.ResetPanning();
                }

                ZoomPanState = ZoomPanState2D.Idle;
                // The release counts as consumed only if the pan passed its threshold. The flag is
                // cleared so the next pan starts fresh; otherwise the result comes from the
                // earlier title and legend handlers.
                if (m_bPanThresholdExceeded)
                {
                    m_bPanThresholdExceeded = false;
                    return true;
                }

            }

            return bInteractiveSomething;
        }

        /// <summary>
        /// Walks the chart-level event markers from last to first. Each visible marker is offered
        /// the release, then its label if the label is visible. A null list gives a start index of
        /// -1, so nothing runs.
        /// </summary>
        private void HandleDeviceButtonUpOnPointLineChartEventMarkers(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bButtonUpOverGraph, ref bool bStateNeverUsed, ref bool bInteractiveSomething)
        {
            for (int i = (m_listChartEventMarkers != null ? m_listChartEventMarkers.Count : 0) - 1; i >= 0; i--)
            {
                if (m_listChartEventMarkers[i].m_bVisible)
                {
                    HandleDeviceButtonUpAction(eventArguments, eventType, bButtonUpOverGraph,
                            ref bStateNeverUsed, ref bInteractiveSomething, m_listChartEventMarkers[i]);
                    if (m_listChartEventMarkers[i].m_label != null && m_listChartEventMarkers[i].m_label.m_bVisible)
                    {
                        HandleDeviceButtonUpAction(eventArguments, eventType, bButtonUpOverGraph,
                                ref bStateNeverUsed, ref bInteractiveSomething, m_listChartEventMarkers[i].m_label);
                    }
                }
            }
        }

        /// <summary>
        /// Offers the release to visible drawn annotations whose bBehind and bRenderBehindAxes both
        /// match the arguments, walking from last to first. iNbAnnotations is the count captured at
        /// the start of DeviceButtonUp.
        /// </summary>
        private void ExecuteDeviceButtonUpAnnotations(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bButtonUpOverGraph, ref bool bStateNeverUsed, ref bool bInteractiveSomething, int iNbAnnotations, bool bBehind, bool bRenderBehindAxes)
        {
            if (iNbAnnotations > 0)
            {
                for (int i = iNbAnnotations - 1; 0 <= i; i--)
                {
                    AnnotationXY annotation = m_chart.m_listDrawedAnnotations[i];
                    if (annotation.Visible)
                    {
                        if (annotation.m_bBehind == bBehind && annotation.m_bRenderBehindAxes == bRenderBehindAxes)
                        {
                            HandleDeviceButtonUpAction(eventArguments, eventType, bButtonUpOverGraph,
                                    ref bStateNeverUsed, ref bInteractiveSomething, annotation);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Offers the release to the event markers of each series in listSeriesOver. Only block,
        /// point-line, stock and high-low series carry markers here; other series types are
        /// skipped.
        /// </summary>
        private void handleDeviceButtonUpSeriesRelated(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bButtonUpOverGraph, ref bool bStateNeverUsed, ref bool bInteractiveSomething, List<SeriesBaseXY> listSeriesOver)
        {
            if (0 < listSeriesOver.Count)
            {
                foreach (SeriesBaseXY serieItem in listSeriesOver)
                {
                    IList<SeriesEventMarker> listEventMarkers = null;
                    if (serieItem is BlockSeriesBase)
                    {
                        listEventMarkers = (serieItem as BlockSeriesBase)
                                .m_listSeriesEventMarkers;
                    }
                    else if (serieItem is PointLineSeriesBase)
                    {
                        listEventMarkers = (serieItem as PointLineSeriesBase)
                                .m_listSeriesEventMarkers;
                    }
                    else if (serieItem is SeriesXY.StockSeries)
                    {
                        listEventMarkers = (serieItem as SeriesXY.StockSeries)
                                .m_listSeriesEventMarkers;
                    }
                    else if (serieItem is HighLowSeriesBase)
                    {
                        listEventMarkers = (serieItem as HighLowSeriesBase)
                                .m_listSeriesEventMarkers;
                    }
                    if (listEventMarkers != null)
                    {
                        // Markers are walked from last to first. A marker's label is checked on
                        // its own visibility, so a visible label is offered the release even when
                        // its marker is hidden.
                        for (int i = listEventMarkers.Count - 1; 0 <= i; i--)
                        {
                            // Marker
                            if (listEventMarkers[i].m_bVisible)
                            {
                                HandleDeviceButtonUpAction(eventArguments, eventType,
                                        bButtonUpOverGraph, ref bStateNeverUsed,
                                        ref bInteractiveSomething, listEventMarkers[i]);
                            }
                            // Marker label if exists
                            if (listEventMarkers[i].m_label != null && listEventMarkers[i].m_label.m_bVisible)
                            {
                                HandleDeviceButtonUpAction(eventArguments, eventType,
                                        bButtonUpOverGraph, ref bStateNeverUsed,
                                        ref bInteractiveSomething, listEventMarkers[i].m_label);
                            }
                        }
                    }
                }
            }
        }
    }
}

/*
 * Handles a pointing-device button release in the XY view by offering the event to chart elements
 * in a fixed priority order. The order is chart title, scroll bars, legend boxes, front
 * annotations, series, polygon and band titles, axis titles and units, and then, when idle,
 * cursors, axes, event markers, series and back annotations. Two flags passed by reference through
 * every handler carry the state: bMousedObjectFirst stays true until some element claims
 * m_mousedObject, and bExit records that something handled the release. Series dragging, rectangle
 * zoom and panning are finished here as well, using the shared m_seriesDragged, m_mousedObject,
 * m_prevMousedObject and ZoomPanState fields.
 */
using System;
using ElvaRo.WPF.BindableCharting.SeriesXY;
using ElvaRo.WPF.BindableCharting.Titles;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.Annotations;
using ElvaRo.WPF.BindableCharting.TypeConverters;
using ElvaRo.WPF.BindableCharting.Maps;
using System.Windows;
using InternalEnums = ElvaRo.Common.InternalEnums;

namespace ElvaRo.WPF.BindableCharting.Views.ViewXY
{
    #region ViewXY
    /// <summary>
    /// 2D XY-graph  
    /// </summary>
    public partial class ViewXY : View2D
    {

        #region Private Methods

        /// <summary>
        /// Offers the release to each hit-tested series and settles which single series keeps
        /// m_mousedObject; every other series left non-idle is forced back to Idle. A band whose
        /// resize edge is under the pointer wins outright and stops the scan. Otherwise the first
        /// non-idle series is the candidate. Example: for the list [A hovered, B band on resize
        /// edge], A becomes pSeriesNonBand, the loop breaks at B, B is the winner and A is idled.
        /// Returns true if any series was non-idle after its state update, even if it is idled
        /// afterwards.
        /// </summary>
        private bool HandleSeriesBaseMouseEventClicksAndUp(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, ref bool bMousedObjectFirst, System.Collections.Generic.List<SeriesBaseXY> listAllSeriesMouseHitTestOrder)
        {
            // Holds the non-idle series after the first one, so they can be idled once the winner
            // is known; the capacity is the most entries it can receive.
            System.Collections.Generic.List<SeriesBaseXY> seriesNonBand = new System.Collections.Generic.List<SeriesBaseXY>(listAllSeriesMouseHitTestOrder.Count);

            Band pBand = null;
            SeriesBaseXY pSeriesNonBand = null;

            bool bReturn = false;
            for (int i = 0; i < listAllSeriesMouseHitTestOrder.Count; i++)
            {
                SeriesBaseXY pSeries = listAllSeriesMouseHitTestOrder[i];

                // Each series updates its own interaction state from the event before the state is
                // read on the next line.
                pSeries.InteractiveDeviceStateChanged(eventArguments, eventType, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, true, bIsOutsideGraphArea, false);
                if (pSeries.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                {
                    bReturn = true;
                    // Only the first band on its resize edge is taken, and the break means series
                    // after it are never offered this event.
                    if (pBand == null && pSeries is Band && (pSeries as Band).m_bMouseOverResizeEdge)
                    {
                        pBand = pSeries as Band;
                        break;
                    }

                    // The first non-idle non-band series becomes the candidate; later non-idle
                    // ones are collected for idling.
                    if (pSeriesNonBand == null)
                    {
                        pSeriesNonBand = pSeries;
                    }
                    else if (pSeries.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                    {
                        seriesNonBand.Add(pSeries);
                    }
                }

            }

            // A band that claims the event: it takes m_mousedObject if no earlier element claimed
            // it, or replaces a different series holder; if a non-series object already holds it,
            // the band itself is idled so that object keeps priority.
            if (pBand != null)
            {
                if (bMousedObjectFirst)
                {
                    m_mousedObject.Item = pBand;
                    bMousedObjectFirst = false;
                }
                else if (m_mousedObject.Item != pBand)
                {
                    if (m_mousedObject.Item is SeriesBaseXY)
                    {
                        SetInteractiveObjectToIdle(m_mousedObject.Item as SeriesBaseXY);
                        m_mousedObject.Item = pBand;
                    }
                    else
                    {
                        SetInteractiveObjectToIdle(pBand);
                    }
                }

                // All losing series, including the non-band candidate, are idled so only the band
                // remains active.
                foreach (SeriesBaseXY series in seriesNonBand)
                {
                    SetInteractiveObjectToIdle(series);
                }
                if (pSeriesNonBand != null)
                {
                    SetInteractiveObjectToIdle(pSeriesNonBand);
                }
            }
            else if (pSeriesNonBand != null)
            {
                if (bMousedObjectFirst)
                {
                    m_mousedObject.Item = pSeriesNonBand;
                    bMousedObjectFirst = false;
                }
                else if (m_mousedObject.Item != pSeriesNonBand)
                {
                    // A different series holder is idled and replaced by the candidate.
                    if (m_mousedObject.Item is SeriesBaseXY)
                    {
                        SetInteractiveObjectToIdle(m_mousedObject.Item as SeriesBaseXY);
                        m_mousedObject.Item = pSeriesNonBand;
                    }
                    else if (m_mousedObject.Item is UserInteractiveObject)
                    {
                        UserInteractiveObject mousedObject = (UserInteractiveObject)m_mousedObject.Item;
                        // An idle holder simply gives way to the candidate; on a button release
                        // the previous moused object is cleared as well.
                        if (mousedObject.m_interactionState == UserInteractiveObject.InteractionState.Idle)
                        {
                            // Assign new mouse operated object
                            if (eventType == UserInteractiveDeviceEventType.ButtonUp)
                            {
                                // Reset prev mouse object since mouse button is released
                                m_prevMousedObject = null;
                            }

                            m_mousedObject.Item = pSeriesNonBand;
                        }
                        else if (mousedObject.m_interactionState == UserInteractiveObject.InteractionState.Drag)
                        {
                            // A dragging holder keeps the pointer only while the pointer is still
                            // over it; otherwise it is idled and the candidate takes over.
                            if (!mousedObject.m_bMouseOver)
                            {
                                // Series state is Drag but mouse doesn't hit series. Drag means the object uses captured mouse.
                                // In contrast Hover state means hover state selection needs to be removed when mouse moves away from series.
                                SetInteractiveObjectToIdle(mousedObject);
                                m_mousedObject.Item = pSeriesNonBand;
                            }
                            else
                            {
                                SetInteractiveObjectToIdle(pSeriesNonBand);
                            }
                        }
                        else
                        {
                            // Don't set m_prevMousedObject series as in idle state. 
                            // If pBand is InteractionState.Hover state and m_mousedObject is InteractionState.Selected
                            // then previous selected series will become idle again.
                            SetInteractiveObjectToIdle(pSeriesNonBand);
                        }
                    }
                    else
                    {
                        // Holder is not a UserInteractiveObject (for example null when not first):
                        // the candidate is idled.
                        SetInteractiveObjectToIdle(pSeriesNonBand);
                    }

                }
                // Remaining non-idle series are idled in both non-band outcomes so at most one
                // series stays active.
                foreach (SeriesBaseXY series in seriesNonBand)
                {
                    SetInteractiveObjectToIdle(series);
                }
            }
            else
            {

                // No series claimed the event: only the current holder and m_prevMousedObject are
                // tidied.
                if (m_mousedObject.Item is UserInteractiveObject)
                {
                    // This is tricky code to cover up cases when series is in Drag mode, but mouse is not hit that particular series.
                    UserInteractiveObject mousedObject = (UserInteractiveObject)m_mousedObject.Item;
                    if (mousedObject.m_interactionState == UserInteractiveObject.InteractionState.Idle)
                    {
                        // Assign new mouse operated object
                        if (eventType == UserInteractiveDeviceEventType.ButtonUp)
                        {
                            // Reset prev mouse object since mouse button is released
                            m_prevMousedObject = null;
                        }
                    }
                    else if (mousedObject.m_interactionState == UserInteractiveObject.InteractionState.Drag)
                    {
                        // A dragging holder that the pointer has left is released; if it is still
                        // under the pointer, the separate previous object is idled instead.
                        if (!mousedObject.m_bMouseOver)
                        {
                            // Series state is Drag but mouse doesn't hit series. Drag means the object uses captured mouse.
                            // In contrast Hover state means hover state selection needs to be removed when mouse moves away from series.
                            SetInteractiveObjectToIdle(mousedObject);
                        }
                        else if (mousedObject != m_prevMousedObject)
                        {
                            SetInteractiveObjectToIdle(m_prevMousedObject as UserInteractiveObject);
                        }
                    }
                    else if (mousedObject != m_prevMousedObject)
                    {
                        SetInteractiveObjectToIdle(m_prevMousedObject as UserInteractiveObject);
                    }
                }
            }

            return bReturn;
        }

        /// <summary>
        /// Device button up event handler.
        /// </summary>
        /// <param name="eventArguments"></param>
        protected override bool DeviceButtonUp(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            // Without a chart nothing can be hit-tested, so the release is reported as unhandled.
            if (null == m_chart)
            {
                return false;
            }

            // Elements use this flag to tell a release over the graph from one outside it.
            bool bIsOutsideGraphArea = !m_bUserInteractiveDeviceIsOverGraph;
            // bMousedObjectFirst turns false once some element takes m_mousedObject; bExit
            // accumulates whether any element handled the release and becomes the return value.
            bool bMousedObjectFirst = true;
            bool bExit = false;

            #region Check chart title - save state
            // The chart title is skipped while a zoom rectangle is in progress and when it is
            // hidden or non-interactive.
            if (ZoomPanState != ZoomPanState2D.Zooming && m_chart.m_title != null && m_chart.m_title.m_bVisible && m_chart.m_title.m_bUserInteraction == true)
            {
                HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, m_chart.m_title);
            }
            #endregion Chart title


            #region Horizontal ScrollBars
            HandleHorizontalScrollBarsDeviceButtonUp(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit);
            #endregion Horizontal ScrollBars

            #region Vertical ScrollBars
            HandleVerticalScrollBarsDeviceButtonUp(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit);
            #endregion Vertical ScrollBars	


            // The event coordinate is truncated to integers for rectangle hit tests, for example
            // (120.8, 45.3) becomes (120, 45).
            Double2 uidCoords = m_chart.m_d2UserInteractiveDeviceEventCoord;
            int iX = (int)uidCoords.X;
            int iY = (int)uidCoords.Y;

            #region Mouse Over Legend Boxes
            // Legend boxes are skipped during zooming and are scanned from the last list entry to
            // the first.
            if (ZoomPanState != ZoomPanState2D.Zooming && m_listLegendBoxes != null && 0 < m_listLegendBoxes.Count)
            {
                for (int i = m_listLegendBoxes.Count - 1; 0 <= i; i--)
                {
                    // Must handle all legend boxes, not break when MouseOver found - when another LegendBoxXY item has reference to another LegendBoxXY item and the other item is located above it over unheared region
                    var pLegendBoxXY = m_listLegendBoxes[i];

                    if (pLegendBoxXY != null && pLegendBoxXY.m_bVisible && pLegendBoxXY.m_bUserInteraction)
                    {
                        // The bounds test is inclusive on all four edges: a box at X 100 with
                        // Right 150 accepts iX from 100 to 150.
                        if (iX >= pLegendBoxXY.m_borderRect.X && iX <= pLegendBoxXY.m_borderRect.Right
                            && iY >= pLegendBoxXY.m_borderRect.Y && iY <= pLegendBoxXY.m_borderRect.Bottom)
                        {
                            // The two change fields are cleared first so that afterwards they
                            // reflect only what this release did.
                            var listSeries = GetAll2DSeries();

                            // Reset
                            pLegendBoxXY.m_seriesTitleMouseStateChanged = null;
                            pLegendBoxXY.m_seriesVisibleStateChanged = null;

                            // Check checbox & series title
                            if (pLegendBoxXY.m_bShowCheckboxes)
                            {
                                foreach (var series in listSeries)
                                {
                                    // The first series whose checkbox or title is under the
                                    // pointer consumes the release and ends the whole method with
                                    // true. If the hit set m_seriesVisibleStateChanged, the series
                                    // visibility is flipped and pushed to the dependency property
                                    // with SetCurrentValue, which leaves any binding on it in
                                    // place.
                                    if (((LegendBoxObject)series).HandleButtonUpCheckBoxAndTitle(iX, iY, pLegendBoxXY, this))
                                    {
                                        if (pLegendBoxXY.m_seriesVisibleStateChanged != null)
                                        {
                                            // Change visible state.
                                            series.m_bVisible = !series.m_bVisible;
                                            series.SetCurrentValue(SeriesBaseXY.VisibleProperty, series.m_bVisible);
                                        }

                                        // For a bar series the draw data of all bar series is
                                        // freed, not only this one; the toggled series always has
                                        // its own draw data freed too.
                                        if (series is BarSeries)
                                        {
                                            FreeAllBarSeriesDrawData();
                                        }
                                        series.FreeDrawData(false);
                                        return true;
                                    }
                                }
                            }
                            else if (!pLegendBoxXY.m_bMoveFromSeriesTitle)
                            {
                                // Check series title mouse state even no checkboxes.
                                foreach (var series in listSeries)
                                {
                                    // Without checkboxes, titles are tested only when
                                    // m_bMoveFromSeriesTitle is false, and a title hit returns
                                    // immediately.
                                    if (((LegendBoxObject)series).HandleButtonUpTitle(iX, iY, pLegendBoxXY, this))
                                    {
                                        return true;
                                    }
                                }
                            }
                        }

                        // These two calls sit outside the rectangle test, so every visible
                        // interactive legend box gets its scroll bars and its own state updated
                        // even when the pointer is elsewhere.
                        HandleDeviceButtonUpOnLegendBoxScrollBars(pLegendBoxXY, eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit);
                        HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, pLegendBoxXY);
                    }
                }
            }
            #endregion Mouse Over Legend Boxes


            #region Check drawed text annotations in front of series
            // The annotation count is read once and reused by every annotation pass below.
            int nAnnotationCount = m_chart.m_listDrawedAnnotations.Count;
            // Front annotations, those neither behind the series nor behind the axes, are handled
            // only when no zoom or pan is active.
            if (ZoomPanState == ZoomPanState2D.Idle)
            {
                if (0 < nAnnotationCount)
                {
                    HandleMouseUpForAnnotations(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, nAnnotationCount, false, false);
                }
            }
            #endregion Check drawed text annotations in front of series

            #region Series titles
            // Series, polygon series and band titles are each scanned from the last entry to the
            // first and only when a related title exists.
            int nSeriesTitleCount = m_listSeriesTitles.Count;
            if (ZoomPanState != ZoomPanState2D.Zooming && 0 < nSeriesTitleCount)
            {
                for (int i = nSeriesTitleCount - 1; 0 <= i; i--)
                {
                    if (m_listSeriesTitles[i].m_titleRelated != null)
                    {
                        HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, m_listSeriesTitles[i].m_titleRelated as TitleBase);
                    }
                }
            }

            int nPolygonSeriesTitleCount = m_listPolygonSeriesTitles.Count;
            if (ZoomPanState != ZoomPanState2D.Zooming && 0 < nPolygonSeriesTitleCount)
            {
                for (int i = nPolygonSeriesTitleCount - 1; 0 <= i; i--)
                {
                    if (m_listPolygonSeriesTitles[i].m_titleRelated != null)
                    {
                        HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, m_listPolygonSeriesTitles[i].m_titleRelated as TitleBase);
                    }
                }
            }

            int nBandTitleCount = m_listBandTitles.Count;
            if (ZoomPanState != ZoomPanState2D.Zooming && 0 < nBandTitleCount)
            {
                for (int i = nBandTitleCount - 1; 0 <= i; i--)
                {
                    if (m_listBandTitles[i].m_titleRelated != null)
                    {
                        HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, m_listBandTitles[i].m_titleRelated as TitleBase);
                    }
                }
            }
            #endregion Series titles

            #region Axis titles

            #region YAxes titles
            // A null axis list counts as zero axes, so the loops are skipped.
            int nYAxisCount = null != m_listYAxes ? m_listYAxes.Count : 0;
            if (ZoomPanState != ZoomPanState2D.Zooming && 0 < nYAxisCount)
            {
                for (int i = nYAxisCount - 1; 0 <= i; i--)
                {
                    // All Y axis titles are offered the event before any Y axis units label, in
                    // two separate passes; the same scheme follows for X axes.
                    if (m_listYAxes[i] != null && m_listYAxes[i].m_bVisible && m_listYAxes[i].m_title != null)
                    {
                        TitleBase pTitle = m_listYAxes[i].m_title as TitleBase;
                        if (pTitle.m_bVisible && pTitle.m_bUserInteraction)
                        {
                            HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, pTitle);
                        }
                    }
                }//]for( i )
                for (int i = nYAxisCount - 1; 0 <= i; i--)
                {
                    if (m_listYAxes[i] != null && m_listYAxes[i].m_bVisible && m_listYAxes[i].m_units != null)
                    {
                        TitleBase pTitle = m_listYAxes[i].m_units as TitleBase;
                        if (pTitle.m_bVisible && pTitle.m_bUserInteraction)
                        {
                            HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, pTitle);
                        }
                    }
                }//]for( i )
            }//]if( nYAxisCount ...
            #endregion YAxes titles

            #region XAxes titles
            int nXAxisCount = null != m_listXAxes ? m_listXAxes.Count : 0;
            if (ZoomPanState != ZoomPanState2D.Zooming && 0 < nXAxisCount)
            {
                for (int i = nXAxisCount - 1; 0 <= i; i--)
                {
                    if (m_listXAxes[i] != null && m_listXAxes[i].m_bVisible && m_listXAxes[i].m_title != null)
                    {
                        TitleBase pTitle = m_listXAxes[i].m_title as TitleBase;
                        if (pTitle.m_bVisible && pTitle.m_bUserInteraction)
                        {
                            HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, pTitle);
                        }
                    }
                }//]for( i )
                for (int i = nXAxisCount - 1; 0 <= i; i--)
                {
                    if (m_listXAxes[i] != null && m_listXAxes[i].m_bVisible && m_listXAxes[i].m_units != null)
                    {
                        TitleBase pTitle = m_listXAxes[i].m_units as TitleBase;
                        if (pTitle.m_bVisible && pTitle.m_bUserInteraction)
                        {
                            HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, pTitle);
                        }
                    }
                }//]for( i )
            }//]if( nXAxisCount ...
            #endregion XAxes titles

            #endregion Axis titles

            #region Zoom & Pan states

            // Idle state: annotations drawn behind the axes but in front of the series go first,
            // then cursors, axes, event markers, series and back annotations.
            if (ZoomPanState == ZoomPanState2D.Idle)
            {

                #region Chart event markers & labels & series event markers & labels and then series
                #region Here we check Chart event markers & labels & series event markers & labels and then series if they are over Axis - this because Axis must be on top comparing to other graph elements
                HandleMouseUpForAnnotations(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, nAnnotationCount, false, true);

                // Cursors that are not behind the series are handled here in list order; behind
                // cursors come after the series.
                int nCount = null != m_listCursors ? m_listCursors.Count : 0;

                if (0 < nCount)
                {
                    for (int i = 0; i < nCount; i++)
                    {
                        if (!m_listCursors[i].m_bBehind)
                        {

                            HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, m_listCursors[i]);
                        }
                    }
                }

                // A dragged series whose dragging has since been disabled is dropped, so the
                // non-drag path is taken.
                if (null != m_seriesDragged && m_seriesDragged.m_bDisableDragging)
                {
                    m_seriesDragged = null;
                }

                // This hit-test list is shared by the series event marker pass and the series
                // pass.
                System.Collections.Generic.List<SeriesBaseXY> listSeriesMouseDown = GetHitTestSeries();

                // Y axes are added before X axes, so an index below m_listYAxes.Count is also that
                // axis's index within m_listYAxes; the initial capacity is only a starting size.
                System.Collections.Generic.List<AxisXYBase> listAxes = new System.Collections.Generic.List<AxisXYBase>(20); // Getting max count axes
                listAxes.AddRange(m_listYAxes);
                listAxes.AddRange(m_listXAxes);

                if (null == m_seriesDragged)
                {
                    for (int i = 0; i < listAxes.Count; i++)
                    {
                        var pAxisXYBase = listAxes[i];
                        if (null != pAxisXYBase && pAxisXYBase.m_bVisible)
                        {
                            // bExit is set if this axis already holds m_mousedObject, even if it
                            // does not react to this event.
                            bExit |= (m_mousedObject.Item == pAxisXYBase);

                            // The first axis that reacts takes m_mousedObject; any later reacting
                            // axis is idled because an earlier element already claimed it.
                            if (pAxisXYBase.InteractiveDeviceStateChanged(eventArguments, eventType, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, true, bIsOutsideGraphArea, false))
                            {
                                if (!bMousedObjectFirst)
                                {
                                    SetInteractiveObjectToIdle(pAxisXYBase);
                                }
                                else
                                {
                                    m_mousedObject.Item = pAxisXYBase;
                                }
                                bMousedObjectFirst = false;
                                bExit = true;
                            }
                            // This flag is set on every visible axis after the release, whether or
                            // not it was hit.
                            pAxisXYBase.m_bDontUpdateOnPan = true;
                        }
                    }

                    // Handle Mouse Up on Chart Event Markers
                    HandleMouseUpOnChartEventMarkers(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit);

                    // Handle Mouse Up on Series Event Markers
                    HandleMouseUpOnSeriesEventMarkersAndLabel(eventArguments, eventType, listSeriesMouseDown, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit);

                    // When an axis, event marker or earlier element handled the release, only the
                    // back annotations are processed and series are skipped.
                    if (bExit)
                    {
                        HandleMouseUpForAnnotations(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, nAnnotationCount, true, true);
                        return true;
                    }
                }
                else // Dragging series
                {
                    // Dragging a series: every non-null axis, visible or not, gets the event so it
                    // can report whether the series is being dropped on it.
                    for (int i = 0; i < (int)listAxes.Count; i++)
                    {
                        var pAxisXYBase = listAxes[i];
                        if (null != pAxisXYBase)
                        {
                            pAxisXYBase.InteractiveDeviceStateChanged(eventArguments, eventType, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, true, bIsOutsideGraphArea, false);

                            // A drop is accepted only when the axis overlap state is RectLine and
                            // the axis allows series drops.
                            if (pAxisXYBase.m_eOverlapState == AxisXYBase.OverlapState.RectLine && pAxisXYBase.m_bAllowSeriesDragDrop)
                            {
                                // Only a drop on a different Y axis reassigns the series. Example:
                                // with Y axes [Y0, Y1] and X axis [X0], listAxes is [Y0, Y1, X0],
                                // and a drop on X0 at index 2 reassigns nothing but still finishes
                                // the drag.
                                if (i < m_listYAxes.Count && m_seriesDragged.m_iAssignYAxisIndex != i)
                                {
                                    m_seriesDragged.AssignYAxisIndex = i;
                                    // Legend icon data is freed so the icon redraws with the new
                                    // axis, and the chart is notified of the changed series.
                                    FreeAllLegendBoxIconData(); // Refresh needed. Otherwise line icon doesn't update.
                                    m_seriesDragged.m_interactionState = UserInteractiveObject.InteractionState.Idle;
                                    ((IChartNodeInt)m_chart).ChildPropertyChanged(this, m_seriesDragged, 1u, "");
                                }

                                if (m_chart.m_chartManager != null)
                                {
                                    // The drag-finished event is raised for any accepted drop,
                                    // including one that did not change the axis.
                                    m_chart.m_chartManager.RaiseSeriesDragFinishedEvent(m_chart, this, m_seriesDragged);
                                }

                                // The accepted drop ends the drag: the series goes idle, is
                                // redrawn, and the axis becomes the moused object before
                                // returning.
                                m_seriesDragged.m_interactionState = UserInteractiveObject.InteractionState.Idle;
                                m_seriesDragged.FreeDrawData(false);
                                m_seriesDragged = null;
                                m_mousedObject.Item = pAxisXYBase; // Set as mouse operated object
                                HandleMouseUpForAnnotations(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, nAnnotationCount, true, true);
                                return true;
                            }
                            else
                            {
                                // An axis busy with its own mouse action consumes the release
                                // without finishing the series drag.
                                if (pAxisXYBase.m_enumMouseActionState != AxisXYBase.AxisAction.None)
                                {
                                    HandleMouseUpForAnnotations(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, nAnnotationCount, true, true);
                                    return true;
                                }
                            }
                        }
                    }//]for( with axes ... 

                    // No axis accepted the drop: the manager stops the drag at the release point,
                    // and m_seriesDragged is cleared only when a manager exists.
                    if (m_chart.m_chartManager != null)
                    {
                        m_chart.m_chartManager.StopSeriesDrag(m_chart, this, m_seriesDragged, new PointFloatXY(iX, iY));
                        m_seriesDragged = null;
                    }

                    // Handle Mouse Up on Chart Event Markers
                    HandleMouseUpOnChartEventMarkers(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit);

                    // Handle Mouse Up on Series Event Markers
                    HandleMouseUpOnSeriesEventMarkersAndLabel(eventArguments, eventType, listSeriesMouseDown, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit);

                    // After the drag, if something already handled the release, the behind cursors
                    // and series are resolved here and the method returns.
                    if (bExit)
                    {
                        #region Vertical & horizontal cursors in background

                        if (ZoomPanState != ZoomPanState2D.Zooming && 0 < nCount)
                        {
                            for (int i = 0; i < nCount; i++)
                            {
                                if (m_listCursors[i].m_bBehind)
                                {
                                    HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, m_listCursors[i]);
                                }
                            }
                        }
                        #endregion Event Markers & vertical & horizontal cursors				
                        #region Series
                        // m_seriesDragged is still set only when no chart manager was present to
                        // stop the drag above.
                        if (m_seriesDragged != null)
                        {
                            HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, m_seriesDragged);

                            if (m_mousedObject.Item != null && m_mousedObject.Item != m_seriesDragged)
                            {
                                // Mouse moved away from pLegendBox. 
                                SetInteractiveObjectToIdle(m_mousedObject.Item as UserInteractiveObject);
                                // Setting Release with Selected as the previous state leaves the
                                // dropped series selected once the pointer has moved onto another
                                // element.
                                m_seriesDragged.m_enumPrevState = UserInteractiveObject.InteractionState.Selected;
                                m_seriesDragged.m_interactionState = UserInteractiveObject.InteractionState.Release; // This will make series selected state and still gets InternalPropChanged( SeriesBaseXY." event.
                            }

                            m_mousedObject.Item = m_seriesDragged;
                        }
                        else
                        {
                            HandleSeriesBaseMouseEventClicksAndUp(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, listSeriesMouseDown);
                        }
                        #endregion Series


                        HandleMouseUpForAnnotations(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, nAnnotationCount, true, true);
                        return true;
                    }
                }

                #region Priority for data series
                // Series are offered the release before cursors drawn behind them, and any
                // non-idle series marks the release as handled.
                bExit |= HandleSeriesBaseMouseEventClicksAndUp(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, listSeriesMouseDown);
                #endregion Priority for data series


                if (ZoomPanState != ZoomPanState2D.Zooming && 0 < nCount)
                {
                    for (int i = 0; i < nCount; i++)
                    {
                        if (m_listCursors[i].m_bBehind)
                        {
                            HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, m_listCursors[i]);
                        }
                    }
                }


                // Annotations behind the series are offered the release last, after the series and
                // behind cursors.
                HandleMouseUpForAnnotations(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, nAnnotationCount, true, true);

                #endregion Here we check Chart event markers & labels & series event markers & labels and then series if they are over Axis - this because Axis must be on top comparing to other graph elements
                if (bExit)
                {
                    return true;
                }
                #endregion Chart event markers & labels & series event markers & labels and then series					
            }
            #endregion Zoom & Pan
            else if (ZoomPanState == ZoomPanState2D.Zooming)
            {

                // A zoom is applied only if some mouse button is mapped to Zoom; the zoom state is
                // cleared afterwards in every case.
                if (m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction.Zoom ||
                     m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction.Zoom ||
                     m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction.Zoom)
                {
                    bool bInsideLeft = false;
                    bool bInsideRight = false;
                    bool bInsideTop = false;
                    bool bInsideBottom = false;

                    // With the limit option on, the end point is first clamped into the graph and
                    // the flags say which edges were crossed.
                    if (m_zoomPanOptions.m_bRectangleZoomLimitInsideGraph)
                    {
                        AdjustMouseCoordinatesInsideGraph(ref iX, ref iY, out bInsideLeft, out bInsideRight, out bInsideTop, out bInsideBottom);
                    }

                    // The zoom rectangle runs from the stored button-down point to the release
                    // point.
                    ZoomNoRefresh(m_pnMouseDownCoord.X, m_pnMouseDownCoord.Y, iX, iY, bInsideLeft, bInsideRight, bInsideTop, bInsideBottom);

                    // Set rectangle zoom as object mouse is operating if not already set. Must call this since ViewBase.DeviceButtonUp() doesn't call if HandleDeviceEvents is true.
                    ViewBase.SetInteractiveObjectToIdle(m_mousedObject.Item as UserInteractiveObject);
                    bExit = true;
                }

                // Both rectangles are emptied and the zoom info is reset so the next drag starts a
                // new rectangle.
                m_rectZoom = RectangleRD.Empty;
                m_rectZoomOut = RectangleRD.Empty;

                ZoomPanState = ZoomPanState2D.Idle;
                m_zoomingInfo.Reset();
            }
            else if (ZoomPanState == ZoomPanState2D.Panning)
            {
                #region Maps
                // A map, when present, is told that panning ended before the view returns to Idle.
                if (m_map != null)
                {
                    m_map.EndPan();
                }
                #endregion Maps
                ZoomPanState = ZoomPanState2D.Idle;


                // Pan threshold
                if (m_bPanThresholdExceeded)
                {
                    // A pan that went past its threshold consumes the release so it is not treated
                    // as a click; the flag is cleared for the next pan.
                    m_bPanThresholdExceeded = false;
                    return true;
                }
            }
            // For zooming this is true only if a zoom was applied; for a short pan it is false.
            return bExit;
        }

        /// <summary>
        /// Chart event markers are scanned from the last to the first. A marker label is tested
        /// only when its marker is visible, with the marker offered the event before its label.
        /// </summary>
        private void HandleMouseUpOnChartEventMarkers(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool isOutSideGraphArea, ref bool bMousedObjectFirst, ref bool bExit)
        {
            for (int i = (null != m_listChartEventMarkers ? m_listChartEventMarkers.Count : 0) - 1; 0 <= i; i--)
            {
                if (m_listChartEventMarkers[i].m_bVisible)
                {
                    HandleDeviceButtonUpAction(eventArguments, eventType, isOutSideGraphArea, ref bMousedObjectFirst, ref bExit, m_listChartEventMarkers[i]);
                    if (m_listChartEventMarkers[i].m_label != null && m_listChartEventMarkers[i].m_label.m_bVisible)
                    {
                        HandleDeviceButtonUpAction(eventArguments, eventType, isOutSideGraphArea, ref bMousedObjectFirst, ref bExit, m_listChartEventMarkers[i].m_label);
                    }
                }
            }
        }

        /// <summary>
        /// Offers the release, from the last annotation to the first, to visible annotations whose
        /// behind and behind-axes flags both equal the arguments. This method passes (false, false)
        /// for front annotations, (false, true) for those behind the axes and (true, true) for
        /// those behind the series.
        /// </summary>
        private void HandleMouseUpForAnnotations(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, ref bool bMousedObjectFirst, ref bool bExit, int iAnnotationCount, bool behind, bool behindAxes)
        {
            if (iAnnotationCount > 0)
            {
                for (int i = iAnnotationCount - 1; 0 <= i; i--)
                {
                    // The drawn-annotations list must hold at least iAnnotationCount entries,
                    // because the count is taken from it once, before the other handlers run.
                    AnnotationXY annot = m_chart.m_listDrawedAnnotations[i];

                    if (annot.m_bVisible && annot.m_bBehind == behind && annot.m_bRenderBehindAxes == behindAxes)
                    {
                        HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, annot);
                    }
                }
            }
        }

        /// <summary>
        /// Collects the event marker list from the series base types that carry one; series of
        /// other types contribute nothing.
        /// </summary>
        private void HandleMouseUpOnSeriesEventMarkersAndLabel(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, System.Collections.Generic.List<SeriesBaseXY> listAllSeriesMouseHitTestOrder, bool bIsOutsideGraphArea, ref bool bMousedObjectFirst, ref bool bExit)
        {
            if (0 < listAllSeriesMouseHitTestOrder.Count)
            {
                foreach (SeriesBaseXY pSeries in listAllSeriesMouseHitTestOrder)
                {
                    System.Collections.Generic.IList<EventMarkers.SeriesEventMarker> listEvents = null;
                    if (pSeries is BlockSeriesBase)
                    {
                        listEvents = (pSeries as BlockSeriesBase).m_listSeriesEventMarkers;
                    }
                    else if (pSeries is PointLineSeriesBase)
                    {
                        listEvents = (pSeries as PointLineSeriesBase).m_listSeriesEventMarkers;
                    }
                    else if (pSeries is StockSeries)
                    {
                        listEvents = (pSeries as StockSeries).m_listSeriesEventMarkers;
                    }
                    else if (pSeries is HighLowSeriesBase)
                    {
                        listEvents = (pSeries as HighLowSeriesBase).m_listSeriesEventMarkers;
                    }

                    if (listEvents != null)
                    {
                        // Markers are scanned from the last to the first. Unlike chart event
                        // markers, a visible label is offered the event even when its marker is
                        // hidden.
                        for (int i = listEvents.Count - 1; 0 <= i; i--)
                        {
                            if (listEvents[i].m_bVisible)
                            {
                                HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, listEvents[i]);
                            }
                            if (listEvents[i].m_label != null && listEvents[i].m_label.m_bVisible)
                            {
                                HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, listEvents[i].m_label);
                            }
                        }
                    }
                }//]for( lstSeriesMouseDown )
            }//]if( 0 < nCount )
        }

        #endregion Private Methods

    }//]class ViewXY
    #endregion ViewXY
}

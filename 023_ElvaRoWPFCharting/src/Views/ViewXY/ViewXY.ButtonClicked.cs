/*
 * Routes pointer button presses and releases in an XY view to an interactive element that claims
 * them, and keeps the mouse cursor in step with the zoom and pan settings. DeviceButtonClicked
 * offers the event in a fixed priority order: the object already in mibMouseOn.Item, the chart
 * title, scroll bars, legend boxes, annotations, titles, cursors, event markers, axes, series and
 * finally the map. Most steps stop at the first element that leaves Idle and store it in
 * mibMouseOn.Item. HandleSeriesDeviceButtonClicked settles which hit series keeps that slot, and
 * m_mibMouseOnPrevious remembers a line cursor that lost it. SetZoomCursor and SetPanCursor choose
 * cursor shapes from m_zoomPanOptions, and KeyStateChanged reruns the zoom choice when modifier
 * keys change.
 */
using ElvaRo.Common.InternalEnums;
using System;
using System.Collections.Generic;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting.Annotations;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.EventMarkers;
using ElvaRo.WPF.Charting.SeriesXY;

namespace ElvaRo.WPF.Charting.Views.ViewXY
{
    public partial class ViewXY : View2D
    {
        #region internal methods
        /// <summary>
        /// Builds a new list on each call from the non-null series of GetAll2DSeries whose
        /// m_iLegendBoxIndex equals legendBoxIndex, keeping their order. The result is empty, never
        /// null, when no series matches, and callers may change it freely.
        /// </summary>
        internal System.Collections.Generic.IList<Charting.SeriesXY.SeriesBaseXY> GetSeriesInLegendBox(int legendBoxIndex)
        {
            System.Collections.Generic.List<Charting.SeriesXY.SeriesBaseXY> a = new System.Collections.Generic.List<Charting.SeriesXY.SeriesBaseXY>();

            foreach (Charting.SeriesXY.SeriesBaseXY b in GetAll2DSeries())
            {
                if (b != null && b.m_iLegendBoxIndex == legendBoxIndex)
                {
                    a.Add(b);
                }
            }

            return a;
        }

        /// <summary>
        /// Set cursor to ZoomXY if zooming enabled.
        /// </summary>
        /// <param name="modifiers">Modifier keys state</param>
        /// <returns>True, if action specific cursor was set.</returns>
        internal bool SetZoomCursor(ModKeys modifiers)
        {
            // Modifier-based zoom cursors apply only with the aspect ratio off.
            bool c = m_zoomPanOptions.m_aspectRatio.m_aspectRatio != ViewAspectRatio.Off;
            // Each modifier counts only when its own option is enabled. Both together give ZoomXY,
            // Shift alone gives ZoomX and Control alone gives ZoomY.
            bool q = !c && m_zoomPanOptions.m_bShiftEnabled && (modifiers & ModKeys.Shift) != 0;
            bool w = !c && m_zoomPanOptions.m_bCtrlEnabled && (modifiers & ModKeys.Control) != 0;

            bool e = false;
            if (q && w)
            {
                SetChartCursor(MouseCursors.ZoomXY);
                e = true;
            }
            else if (q)
            {
                SetChartCursor(MouseCursors.ZoomX);
                e = true;
            }
            else if (w)
            {
                SetChartCursor(MouseCursors.ZoomY);
                e = true;
            }
            else
            {
                // No enabled modifier applies. A zoom cursor left over from an earlier key state
                // is set back to Default, and any other cursor shape is left as it is.
                if (global::ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false))
                {
                    if (m_Chart.Cursor == MouseCursors.ZoomX ||
                        m_Chart.Cursor == MouseCursors.ZoomY ||
                        m_Chart.Cursor == MouseCursors.ZoomXY)
                    {
                        SetChartCursor(MouseCursors.Default);
                    }
                }
            }

            // Returns true while a rectangle zoom is in progress even when no zoom cursor was
            // chosen. Example: no modifiers during RectangleZooming gives false || true, so true.
            return e || ZoomPanStateInternal == ZoomPanState.RectangleZooming;
        }

        /// <summary>
        /// Set cursor to Pan if panning is enabled.
        /// </summary>
        /// <param name="modifiers">Modifier keys state</param>
        /// <returns>True, if action specific cursor was set.</returns>
        internal bool SetPanCursor(ModKeys modifiers)
        {
            // Each PanDirection value maps to its own cursor, and any other value leaves the
            // cursor unchanged. The result depends only on whether panning is in progress, not on
            // which cursor was set.
            if (m_zoomPanOptions.m_panDirection == PanDirection.Both)
            {
                SetChartCursor(MouseCursors.Pan);
            }
            else if (m_zoomPanOptions.m_panDirection == PanDirection.Horizontal)
            {
                SetChartCursor(MouseCursors.PanX);
            }
            else if (m_zoomPanOptions.m_panDirection == PanDirection.Vertical)
            {
                SetChartCursor(MouseCursors.PanY);
            }

            return ZoomPanStateInternal == ZoomPanState.Panning;
        }

        /// <summary>
        /// Updates the zoom cursor on a key release or press, if zooming is enabled (the chart's key handler calls it).
        /// </summary>
        /// <param name="keyCode">Key.</param>
        /// <param name="modifiers">Modifier keys state.</param>
        /// <param name="eventType">Key event type.</param>
        internal void KeyStateChanged(global::ElvaRo.Common.InternalEnums.CommonKey keyCode, ModKeys modifiers, global::ElvaRo.Common.InternalEnums.KeyEventType eventType)
        {
            if (m_Parent == null)   // Safety
            {
                // Do nothing
                return;
            }

            // True when any of the three mouse buttons has the Zoom action. Together with wheel
            // zooming, this decides whether modifier keys can change the cursor at all.
            bool anyAxisVerticalLimitActionZoom = m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction.Zoom
                                                  || m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction.Zoom
                                                  || m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction.Zoom;

            // The cursor is updated only while no object is stored in mibMouseOn.Item.
            if (mibMouseOn.Item == null)
            {
                // Only Up and Press events update the cursor, and every other event type is
                // ignored. Example: releasing Shift while the left button is set to Zoom calls
                // SetZoomCursor without Shift, which puts a ZoomX cursor back to Default.
                if (eventType == global::ElvaRo.Common.InternalEnums.KeyEventType.Up || eventType == global::ElvaRo.Common.InternalEnums.KeyEventType.Press)
                    if (anyAxisVerticalLimitActionZoom || m_zoomPanOptions.m_mouseWheelZooming != 0)
                        SetZoomCursor(modifiers);
            }
        }
        #endregion

        #region Overridden Methods
        /// <summary>
        /// Returns true if position is over chart area.
        /// </summary>
        /// <param name="coord"></param>
        /// <returns></returns>
        protected override bool PositionOverGraph(CoordXY coord)
        {
            if (m_Chart == null)   // Safety
                return false;

            // The bounds are inclusive on all four sides, and the right and bottom limits are
            // m_Chart.rbixd and m_Chart.rbixc less the right and bottom margins. Example: with
            // m_iMarginLeft 40, rbixd 800 and m_iMarginRight 20, X from 40 through 780 passes.
            return (coord.X >= m_iMarginLeft && coord.X <= m_Chart.rbixd - m_iMarginRight &&
                coord.Y >= m_iMarginTop && coord.Y <= m_Chart.rbixc - m_iMarginBottom);
        }


        /// <summary>
        /// Device button has been clicked
        /// </summary>
        /// <param name="eventArguments">Arguments.</param>
        /// <param name="eventType">Press/Release.</param>
        protected override bool DeviceButtonClicked(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            if (m_Chart == null)   // Safety
                return false;

            // The base handler runs first for every event and its return value is discarded. The
            // value returned here only reports whether an element of this view claimed the event.
            base.DeviceButtonClicked(eventArguments, eventType, chart);

            // bHandled gathers claims from the steps that do not stop at the first hit (cursors,
            // event markers, axes) and is tested only at a few checkpoints.
            bool bHandled = false;

            // The event counts as a first interaction when the device was not already over the
            // graph. Most elements below receive this flag, but the first annotation pass always
            // receives false.
            bool bFirstInteraction = !m_bUserInteractiveDeviceIsOverGraph;

            // The pointer position is truncated toward zero for the legend box hit tests. For
            // example, 120.9 becomes 120.
            Double2 ptPos = m_Chart.rjped;
            int iX = (int)ptPos.X;
            int iY = (int)ptPos.Y;

            // 1. Handle fullscreen
            if (mibMouseOn.Item != null)
            {
                // The current holder of mibMouseOn.Item gets the event before anything else and
                // keeps it as long as it stays out of Idle, so a drag continues even when the
                // pointer crosses other elements. A holder that is not a UserInteractiveObject is
                // skipped here.
                UserInteractiveObject uiO = mibMouseOn.Item as UserInteractiveObject;
                if (uiO != null)
                {
                    uiO.InteractiveDeviceStateChanged(eventArguments, eventType, PositionOverStatus.Unknown, false, bFirstInteraction, false);
                    if (uiO.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                    {
                        return true;
                    }
                }
            }

            // 2. Handle title click
            if (m_Chart.m_title != null && m_Chart.m_title.m_bVisible && m_Chart.m_title.m_bUserInteraction)
            {
                // The chart title is asked only when it is visible and interactive. If it leaves
                // Idle, it becomes the active object.
                m_Chart.m_title.InteractiveDeviceStateChanged(eventArguments, eventType, PositionOverStatus.Unknown, true, bFirstInteraction, false);
                if (m_Chart.m_title.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                {
                    mibMouseOn.Item = m_Chart.m_title;
                    return true;
                }
            }
            // 3. Handle scrollbars
            bool bHandledX = HandleHorizontalScrollBarsDeviceButtonClicked(eventArguments, eventType, bFirstInteraction);
            bool bHandledY = HandleVerticalScrollBarsDeviceButtonClicked(eventArguments, eventType, bFirstInteraction);
            if (bHandledX || bHandledY)
            {
                return true;
            }

            // 1. LegendBoxes - XY
            if (m_listLegendBoxes != null && m_listLegendBoxes.Count > 0)
            {
                // Legend boxes are tried from the last to the first, so a box later in
                // m_listLegendBoxes gets the event first where boxes overlap.
                for (int ilbi = m_listLegendBoxes.Count - 1; 0 <= ilbi; ilbi--)
                {
                    LegendBoxXY ls = m_listLegendBoxes[ilbi];

                    // The hit test is inclusive on every edge of m_rectLegendBox and uses the
                    // truncated pointer position.
                    if (iX >= ls.m_rectLegendBox.X && iX <= ls.m_rectLegendBox.Right && iY >= ls.m_rectLegendBox.Y && iY <= ls.m_rectLegendBox.Bottom)
                    {
                        System.Collections.Generic.IList<Charting.SeriesXY.SeriesBaseXY> a = GetAll2DSeries();

                        // Both references are cleared on every hit, before any series entry is
                        // asked, so values from an earlier click do not remain.
                        ls.m_seriesVisibleStateChanged = null;
                        ls.m_seriesTitleMouseStateChanged = null;

                        // With checkboxes, a series entry may claim the click through its checkbox
                        // or its title. Without checkboxes only the title text counts, and when
                        // m_bMoveFromSeriesTitle is set no entry is asked, so the click goes to
                        // the box itself. Each series must implement ILegendBoxObjectContainer for
                        // the cast to succeed.
                        if (ls.m_bShowCheckboxes)
                        {
                            foreach (Charting.SeriesXY.SeriesBaseXY b in a)
                            {
                                if (((ILegendBoxObjectContainer)b).getLegendBoxObject().HandleButtonDownOrClickCheckBoxAndTitle(iX, iY, ls, this))
                                {
                                    return true;
                                }
                            }
                        }
                        else if (!ls.m_bMoveFromSeriesTitle)
                        {
                            foreach (Charting.SeriesXY.SeriesBaseXY b in a)
                            {
                                if (((ILegendBoxObjectContainer)b).getLegendBoxObject().HandleButtonDownOrClickTitleText(iX, iY, ls, this))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                    // The scroll bars of every box are checked whether or not the pointer lies
                    // inside m_rectLegendBox.
                    if (HandleDeviceButtonClickedOnLegendBoxScrollBars(ls, eventArguments, eventType, bFirstInteraction))
                    {
                        return true;
                    }

                    // The box itself is asked last. When it leaves Idle it becomes the active
                    // object, and the remaining boxes are not visited.
                    ls.InteractiveDeviceStateChanged(eventArguments, eventType, PositionOverStatus.Unknown, true, bFirstInteraction, false);
                    if (ls.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                    {
                        mibMouseOn.Item = ls;
                        return true;
                    }
                }
            }

            // 2. Annotations
            // 2.1 Annotations (behind series and grid)
            int iAnnotationCount = m_Chart.m_listDrawedAnnotations.Count;
            // This pass is skipped during rectangle zooming. Only visible annotations with neither
            // m_bBehind nor m_bRenderBehindAxes set get the event, always with firstInteraction
            // false, and their state is never checked, so none of them can claim the click here.
            // iAnnotationCount is reused by the pass over series and grid.
            if (ZoomPanStateInternal != ZoomPanState.RectangleZooming)
            {
                if (0 < iAnnotationCount)
                {
                    for (int ia = iAnnotationCount - 1; 0 <= ia; ia--)
                    {
                        AnnotationXY ac = m_Chart.m_listDrawedAnnotations[ia];
                        if (ac.m_bVisible && !ac.m_bBehind && !ac.m_bRenderBehindAxes)
                        {
                            ac.InteractiveDeviceStateChanged(eventArguments, eventType, PositionOverStatus.Unknown, false, false, false);
                        }
                    }
                }
            }

            // 2.2 Highlight annotation
            if (ZoomPanStateInternal != ZoomPanState.RectangleZooming)
            {
                // m_annotationMapPowered is enabled for interaction only for this call. Afterwards
                // it is switched off, deselected and set back to the Idle selection state, so it
                // never remains active. A non-Idle result is passed on to
                // footerLinkAnnotation_onUserInteraction, and handling continues without
                // returning.
                if (m_Chart.m_annotationMapPowered != null)
                {
                    AnnotationXY acH = m_Chart.m_annotationMapPowered;
                    acH.m_bUserInteraction = true;
                    acH.InteractiveDeviceStateChanged(eventArguments, eventType, PositionOverStatus.Unknown, true, bFirstInteraction, false);
                    if (acH.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                    {
                        m_Chart.footerLinkAnnotation_onUserInteraction(acH, eventArguments);
                    }
                    acH.m_bUserInteraction = false;
                    acH.m_bSelected = false;
                    acH.m_eSelectedState = AnnotationBase.SelectedState.Idle;
                }
            }

            // 3. Titles
            // 3.1 Titles 
            int iTitleCount = m_listGraphSurfaces.Count;
            if (iTitleCount > 0)
            {
                // Related titles of the graph surfaces are tried from the last to the first, and
                // the first one that leaves Idle becomes active. Entries without a related title
                // are skipped.
                for (int ti = iTitleCount - 1; 0 <= ti; ti--)
                {
                    if (m_listGraphSurfaces[ti].m_titleRelated != null)
                    {
                        Charting.Titles.TitleBase ut = m_listGraphSurfaces[ti].m_titleRelated as Charting.Titles.TitleBase;
                        ut.InteractiveDeviceStateChanged(eventArguments, eventType, PositionOverStatus.Unknown, false, bFirstInteraction, false);
                        if (ut.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                        {
                            mibMouseOn.Item = ut;
                            return true;
                        }
                    }
                }
            }

            // 3.2 Titles - TOP
            int iTitleTopCount = m_listPolygonSeriesTitles.Count;
            // Same pattern for the related titles of m_listPolygonSeriesTitles, tried from last to
            // first.
            if (iTitleTopCount > 0)
            {
                for (int ti = iTitleTopCount - 1; 0 <= ti; ti--)
                {
                    if (m_listPolygonSeriesTitles[ti].m_titleRelated != null)
                    {
                        Charting.Titles.TitleBase ut = m_listPolygonSeriesTitles[ti].m_titleRelated as Charting.Titles.TitleBase;
                        ut.InteractiveDeviceStateChanged(eventArguments, eventType, PositionOverStatus.Unknown, false, bFirstInteraction, false);
                        if (ut.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                        {
                            mibMouseOn.Item = ut;
                            return true;
                        }
                    }
                }
            }

            // 3.3 Titles - BOTTOM
            int iTitleBottomCount = m_listBandTitles.Count;
            // Same pattern for the related titles of m_listBandTitles.
            if (iTitleBottomCount > 0)
            {
                for (int ti = iTitleBottomCount - 1; 0 <= ti; ti--)
                {
                    if (m_listBandTitles[ti].m_titleRelated != null)
                    {
                        Charting.Titles.TitleBase ut = m_listBandTitles[ti].m_titleRelated as Charting.Titles.TitleBase;
                        ut.InteractiveDeviceStateChanged(eventArguments, eventType, PositionOverStatus.Unknown, false, bFirstInteraction, false);
                        if (ut.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                        {
                            mibMouseOn.Item = ut;
                            return true;
                        }
                    }
                }
            }

            // 3.4 Axis Y - Titles and units
            int iAxisYcount = m_listYAxes != null ? m_listYAxes.Count : 0;
            // Every Y axis title is tried before any Y axis units, so a title on any axis takes
            // the event ahead of units. A null m_listYAxes gives a count of zero, which skips both
            // loops.
            for (int ai = iAxisYcount - 1; ai >= 0; ai--)
            {
                if (m_listYAxes[ai] != null && m_listYAxes[ai].m_bVisible && m_listYAxes[ai].m_title != null)
                {
                    Charting.Titles.TitleBase axisTitle = m_listYAxes[ai].m_title;
                    if (axisTitle.m_bVisible && axisTitle.m_bUserInteraction)
                    {
                        axisTitle.InteractiveDeviceStateChanged(eventArguments, eventType, PositionOverStatus.Unknown, false, bFirstInteraction, false);
                        if (axisTitle.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                        {
                            mibMouseOn.Item = axisTitle;
                            return true;
                        }
                    }
                }
            }
            for (int ai = iAxisYcount - 1; ai >= 0; ai--)
            {
                if (m_listYAxes[ai] != null && m_listYAxes[ai].m_bVisible && m_listYAxes[ai].m_units != null)
                {
                    Charting.Titles.TitleBase axisUnits = m_listYAxes[ai].m_units;
                    if (axisUnits.m_bVisible && axisUnits.m_bUserInteraction)
                    {
                        axisUnits.InteractiveDeviceStateChanged(eventArguments, eventType, PositionOverStatus.Unknown, false, bFirstInteraction, false);
                        if (axisUnits.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                        {
                            mibMouseOn.Item = axisUnits;
                            return true;
                        }
                    }
                }
            }

            // 3.5 Axis X - Titles and units
            int iAxisXcount = m_listXAxes != null ? m_listXAxes.Count : 0;
            // X axes follow the same order, titles first and then units, and only after all Y axis
            // titles and units have declined.
            if (iAxisXcount > 0)
            {
                for (int ai = iAxisXcount - 1; ai >= 0; ai--)
                {
                    if (m_listXAxes[ai] != null && m_listXAxes[ai].m_bVisible && m_listXAxes[ai].m_title != null)
                    {
                        Charting.Titles.TitleBase axisTitle = m_listXAxes[ai].m_title;
                        if (axisTitle.m_bVisible && axisTitle.m_bUserInteraction)
                        {
                            axisTitle.InteractiveDeviceStateChanged(eventArguments, eventType, PositionOverStatus.Unknown, false, bFirstInteraction, false);
                            if (axisTitle.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                            {
                                mibMouseOn.Item = axisTitle;
                                return true;
                            }
                        }
                    }
                }
                for (int ai = iAxisXcount - 1; ai >= 0; ai--)
                {
                    if (m_listXAxes[ai] != null && m_listXAxes[ai].m_bVisible && m_listXAxes[ai].m_units != null)
                    {
                        Charting.Titles.TitleBase axisUnits = m_listXAxes[ai].m_units;
                        if (axisUnits.m_bVisible && axisUnits.m_bUserInteraction)
                        {
                            axisUnits.InteractiveDeviceStateChanged(eventArguments, eventType, PositionOverStatus.Unknown, false, bFirstInteraction, false);
                            if (axisUnits.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                            {
                                mibMouseOn.Item = axisUnits;
                                return true;
                            }
                        }
                    }
                }
            }

            // 3.6 Annotations (over series and grid)
            for (int ia = iAnnotationCount - 1; ia >= 0; ia--)
            {
                AnnotationXY ac = m_Chart.m_listDrawedAnnotations[ia];
                // The XOR selects visible annotations with exactly one of m_bBehind and
                // m_bRenderBehindAxes set. Example: m_bBehind true and m_bRenderBehindAxes false
                // passes. Both flags true are handled in step 7, and both false were only notified
                // earlier. Unlike 2.1, this loop also runs during rectangle zooming.
                if (ac.m_bVisible && ac.m_bBehind ^ ac.m_bRenderBehindAxes)
                {
                    ac.InteractiveDeviceStateChanged(eventArguments, eventType, PositionOverStatus.Unknown, false, bFirstInteraction, false);
                    if (ac.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                    {
                        mibMouseOn.Item = ac;
                        // Reset other highlight if required
                        if (ac.m_bSelected)
                        {
                            bool hasChanged = false;
                            foreach (AnnotationXY anno in m_listAnnotations ?? System.Linq.Enumerable.Empty<AnnotationXY>())
                            {
                                if (anno != ac)
                                {
                                    if (anno.m_bSelected)
                                    {
                                        anno.m_bSelected = false;
                                        anno.FreeDrawData(ElvaRo.Common.InternalEnums.FreeDrawDataReason.MouseEvent);
                                        hasChanged = true;
                                    }
                                }
                            }
                            // One notification covers all the deselections and is raised only when
                            // at least one annotation actually changed.
                            if (hasChanged)
                            {
                                // re-render highlight
                                OnPropertyChanged(this, this, 0u, "");
                            }
                        }
                        return true;
                    }

                }
            }

            // 4. Cursors 
            int iCursorCount = m_listCursors != null ? m_listCursors.Count : 0;
            // csrH ends as the cursor to prefer. That is the last cursor that was already dragging
            // before this event, or else the first one that left Idle during it.
            LineSeriesCursor csrH = null;

            // 4.1 Behind series & grid
            for (int si = 0; si < iCursorCount; si++)
            {
                LineSeriesCursor cs = m_listCursors[si];
                // Every cursor receives the event with no early return, so several can turn
                // non-Idle and mibMouseOn.Item ends as the last of them. Cursors with m_bBehind set
                // are handled later in 6.1, after series.
                if (cs.m_bBehind == false)
                {
                    // The Drag test reads the state from before the event is delivered to this
                    // cursor.
                    if (cs.m_interactionState == UserInteractiveObject.InteractionState.Drag)
                    {
                        csrH = cs;
                    }
                    cs.InteractiveDeviceStateChanged(eventArguments, eventType, PositionOverStatus.Unknown, false, bFirstInteraction, false);
                    if (cs.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                    {
                        mibMouseOn.Item = cs;
                        if (csrH == null)
                        {
                            csrH = cs;
                        }
                        bHandled = true;
                    }
                }
            }

            // When the preferred cursor is not the stored active object, it is kept in m_mibMouseOnPrevious.
            if (csrH != null && csrH != mibMouseOn.Item)
            {
                // Example: cursor A was dragging and cursor B leaves Idle later in the loop.
                // mibMouseOn.Item ends as B and csrH as A, so A is stored here.
                m_mibMouseOnPrevious = csrH;
            }

            // 5. Series
            System.Collections.Generic.List<Charting.SeriesXY.SeriesBaseXY> enumerable = GetSeriesTopmostFirst();

            // 5.1 Event markers 
            int iEventMarkerCount = m_listChartEventMarkers != null ? m_listChartEventMarkers.Count : 0;
            // Chart event markers are tried from last to first, including hidden ones. A claiming
            // marker ends the search and true is returned. A marker not clipped inside the graph
            // is forced back to Idle first. A clipped marker gives way to the preferred line
            // cursor when the pointer is over that cursor, and otherwise becomes active.
            for (int bi = iEventMarkerCount - 1; bi >= 0; bi--)
            {
                ChartEventMarker em = m_listChartEventMarkers[bi];
                bHandled |= em.InteractiveDeviceStateChanged(eventArguments, eventType, PositionOverStatus.Unknown, false, bFirstInteraction, false);
                if (em.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                {
                    if (!em.m_bClipInsideGraph)
                    {
                        ViewBase.SetInteractiveObjectToIdle(em);
                    }
                    else
                    {
                        if (csrH != null && csrH.m_bMouseIsOver)
                        {
                            mibMouseOn.Item = csrH;
                            ViewBase.SetInteractiveObjectToIdle(em);
                            return true;
                        }
                        else
                        {
                            mibMouseOn.Item = em;
                        }
                    }
                    return true;
                }

                // The label is reached only when its marker stayed Idle. A label that left Idle
                // without the pointer over it is reset. Otherwise it becomes active and the loop
                // goes on to the remaining markers.
                if (em.m_label != null && em.m_label.m_bVisible)
                {
                    em.m_label.InteractiveDeviceStateChanged(eventArguments, eventType, PositionOverStatus.Unknown, false, bFirstInteraction, false);
                    if (em.m_label.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                    {
                        if (!em.m_label.m_bMouseIsOver)
                        {
                            ViewBase.SetInteractiveObjectToIdle(em.m_label);
                        }
                        else
                        {
                            mibMouseOn.Item = em.m_label;
                            bHandled = true;
                        }
                    }
                }
            }

            // 5.2 Series event markers
            foreach (Charting.SeriesXY.SeriesBaseXY sr in enumerable)
            {
                // Only block, point-line, stock and high-low series carry marker lists, and other
                // series types are passed over. The series come from GetSeriesTopmostFirst, so
                // markers of the topmost series are asked first.
                System.Collections.Generic.IList<Charting.EventMarkers.SeriesEventMarker> listSEM = null;

                if (sr is Charting.SeriesXY.BlockSeriesBase)
                {
                    listSEM = (sr as Charting.SeriesXY.BlockSeriesBase).m_listSeriesEventMarkers;
                }
                else if (sr is Charting.SeriesXY.PointLineSeriesBase)
                {
                    listSEM = (sr as Charting.SeriesXY.PointLineSeriesBase).m_listSeriesEventMarkers;
                }
                else if (sr is Charting.SeriesXY.StockSeries)
                {
                    listSEM = (sr as Charting.SeriesXY.StockSeries).m_listSeriesEventMarkers;
                }
                else if (sr is Charting.SeriesXY.HighLowSeriesBase)
                {
                    listSEM = (sr as Charting.SeriesXY.HighLowSeriesBase).m_listSeriesEventMarkers;
                }

                if (listSEM != null)
                {
                    // Unlike chart markers, a claiming series marker does not end the loop. Later
                    // markers and series are still asked, and the last claimant stays in
                    // mibMouseOn.Item. The exception is a clipped marker under the preferred
                    // cursor, which returns at once with the cursor active. An unclipped marker is
                    // idled but still sets bHandled.
                    for (int bi = listSEM.Count - 1; 0 <= bi; bi--)
                    {
                        SeriesEventMarker em = listSEM[bi];
                        if (em.m_bVisible)
                        {
                            em.InteractiveDeviceStateChanged(eventArguments, eventType, PositionOverStatus.Unknown, false, bFirstInteraction, false);
                            if (em.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                            {
                                if (!em.m_bClipInsideGraph)
                                {
                                    ViewBase.SetInteractiveObjectToIdle(em);
                                }
                                else
                                {
                                    if (csrH != null && csrH.m_bMouseIsOver)
                                    {
                                        mibMouseOn.Item = csrH;
                                        ViewBase.SetInteractiveObjectToIdle(em);
                                        return true;
                                    }
                                    else
                                    {
                                        mibMouseOn.Item = em;
                                    }
                                }
                                bHandled = true;
                            }
                            else if (em.m_label != null && em.m_label.m_bVisible)
                            {
                                // The label is tried only when its marker stayed Idle in this
                                // event.
                                em.m_label.InteractiveDeviceStateChanged(eventArguments, eventType, PositionOverStatus.Unknown, false, bFirstInteraction, false);
                                if (em.m_label.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                                {
                                    if (!em.m_label.m_bMouseIsOver)
                                    {
                                        ViewBase.SetInteractiveObjectToIdle(em.m_label);
                                    }
                                    else
                                    {
                                        mibMouseOn.Item = em.m_label;
                                        bHandled = true;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Any claim from the cursors in 4.1 or from event markers ends handling here, before
            // axes and series are asked.
            if (bHandled)
            {
                return true;
            }

            // 5.3 Axes
            List<AxisXYBase> axes = new List<AxisXYBase>(20);
            // Y axes come before X axes, and every visible axis gets the event with no early exit.
            // The last axis whose m_eOverlapState is not NotOver becomes active, because the
            // overlap state decides the claim rather than the interaction state.
            axes.AddRange(m_listYAxes);
            axes.AddRange(m_listXAxes);
            for (int ai = 0; ai < axes.Count; ai++)
            {
                AxisXYBase ax = axes[ai];
                if (ax != null && ax.m_bVisible)
                {
                    ax.InteractiveDeviceStateChanged(eventArguments, eventType, PositionOverStatus.Unknown, true, bFirstInteraction, false);
                    if (ax.m_eOverlapState != AxisXYBase.OverlapState.NotOver)
                    {
                        bHandled = true;
                        mibMouseOn.Item = ax;
                    }
                }
            }

            // 5.4 Series
            bool bNoFullScreen = mibMouseOn.Item == null;
            // bNoFullScreen is true only when nothing is stored in mibMouseOn.Item, from an axis
            // just now or from an earlier event, and it lets the series helper take the slot
            // outright. An axis claim already set bHandled, so the method returns here even when
            // no series is hit.
            bHandled |= HandleSeriesDeviceButtonClicked(eventArguments, eventType, bFirstInteraction, ref bNoFullScreen, enumerable);
            if (bHandled)
            {
                return true;
            }


            // 6. Cursors 
            // 6.1 Cursors - infront of series & grid
            for (int si = 0; si < iCursorCount; si++)
            {
                // Cursors with m_bBehind set get the event only after the series. csrH carries
                // over from 4.1, so a cursor dragging in either pass remains the preferred one.
                LineSeriesCursor cs = m_listCursors[si];
                if (cs.m_bBehind == true)
                {
                    if (cs.m_interactionState == UserInteractiveObject.InteractionState.Drag)
                    {
                        csrH = cs;
                    }
                    cs.InteractiveDeviceStateChanged(eventArguments, eventType, PositionOverStatus.Unknown, false, bFirstInteraction, false);
                    if (cs.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                    {
                        mibMouseOn.Item = cs;
                        if (csrH == null)
                        {
                            csrH = cs;
                        }
                        bHandled = true;
                    }
                }
            }

            // Same bookkeeping as after 4.1: the preferred cursor that lost the slot is remembered
            // in m_mibMouseOnPrevious.
            if (csrH != null && csrH != mibMouseOn.Item)
            {
                m_mibMouseOnPrevious = csrH;
            }
            if (bHandled)
            {
                return true;
            }

            // 7. Annotations (infront of series & grid & axes)
            iAnnotationCount = m_Chart.m_listDrawedAnnotations.Count;
            // The count is read again here. Only visible annotations with both m_bBehind and
            // m_bRenderBehindAxes set are asked, after the series and cursors, and selection
            // clean-up works as in 3.6.
            for (int ia = iAnnotationCount - 1; ia >= 0; ia--)
            {
                AnnotationXY ac = m_Chart.m_listDrawedAnnotations[ia];
                if (ac.m_bVisible && ac.m_bBehind && ac.m_bRenderBehindAxes)
                {
                    ac.InteractiveDeviceStateChanged(eventArguments, eventType, PositionOverStatus.Unknown, false, bFirstInteraction, false);
                    if (ac.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                    {
                        mibMouseOn.Item = ac;
                        // Reset other highlight if required
                        if (ac.m_bSelected)
                        {
                            bool hasChanged = false;
                            foreach (AnnotationXY anno in m_listAnnotations ?? System.Linq.Enumerable.Empty<AnnotationXY>())
                            {
                                if (anno != ac)
                                {
                                    if (anno.m_bSelected)
                                    {
                                        anno.m_bSelected = false;
                                        anno.FreeDrawData(ElvaRo.Common.InternalEnums.FreeDrawDataReason.MouseEvent);
                                        hasChanged = true;
                                    }
                                }
                            }
                            if (hasChanged)
                            {
                                // re-render highlight
                                OnPropertyChanged(this, this, 0u, "");
                            }
                        }
                        return true;
                    }

                }
            }

            // 8. Map
            MouseOverForMap(eventArguments);
            // The map is asked only after every other element has declined, and MouseOverForMap
            // runs first so that m_map.m_mouseOverItem can be read. A primary-button press on an
            // item reports it with m_iMouseOverMapItemLayer, yet the method still returns false.
            if (m_map != null && m_map.m_mouseOverItem != null) // If map is set and it is visible
            {
                if (eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Primary))
                {
                    m_map.OnButtonDownOnMapItem(m_map.m_mouseOverItem, m_map.m_iMouseOverMapItemLayer);//Map shape was clicked/pressed with a mouse button.
                }
            }

            return false;
        }

        /// <summary>
        /// Offers the event to every series in list order and picks one winner. The first non-Idle
        /// Band with m_bMouseOverHorizEnd set beats everything; otherwise the first non-Idle series wins. Every
        /// other series that turned non-Idle is forced back to Idle. Returns true if any series
        /// left Idle. noActiveObject is cleared when the winner is stored in mibMouseOn.Item.
        /// </summary>
        private bool HandleSeriesDeviceButtonClicked(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool firstInteraction, ref bool noActiveObject, List<SeriesBaseXY> seriesList)
        {
            // list gathers the further series that also claimed the event, so they can be forced
            // back to Idle once a winner is chosen.
            List<SeriesBaseXY> list = new List<SeriesBaseXY>(seriesList.Count);
            Band band = null;
            SeriesBaseXY seriesBaseXY = null;
            bool result = false;

            for (int i = 0; i < seriesList.Count; i++)
            {
                SeriesBaseXY seriesBaseXY2 = seriesList[i];
                seriesBaseXY2.InteractiveDeviceStateChanged(eventArguments, eventType, PositionOverStatus.Unknown, true, firstInteraction, false);
                // A state different from zero counts as a claim, and result records that at least
                // one series claimed.
                if (seriesBaseXY2.m_interactionState != 0)
                {
                    result = true;
                    // A Band with m_bMouseOverHorizEnd set stops the loop at once, so series after
                    // it in seriesList are never offered the event. Series met before it stay in
                    // seriesBaseXY and list, and both are idled below.
                    if (band == null && seriesBaseXY2 is Band && (seriesBaseXY2 as Band).m_bMouseOverHorizEnd)
                    {
                        band = seriesBaseXY2 as Band;
                        break;
                    }

                    if (seriesBaseXY == null)
                    {
                        seriesBaseXY = seriesBaseXY2;
                    }
                    else if (seriesBaseXY2.m_interactionState != 0)
                    {
                        list.Add(seriesBaseXY2);
                    }
                }
            }

            // When another series holds mibMouseOn.Item, that series is idled and the band
            // replaces it. A holder that is not a series keeps the slot, and the band itself is
            // idled instead.
            if (band != null)
            {
                if (noActiveObject)
                {
                    mibMouseOn.Item = band;
                    noActiveObject = false;
                }
                else if (mibMouseOn.Item != band)
                {
                    if (mibMouseOn.Item is SeriesBaseXY)
                    {
                        SetInteractiveObjectToIdle(mibMouseOn.Item as SeriesBaseXY);
                        mibMouseOn.Item = band;
                    }
                    else
                    {
                        SetInteractiveObjectToIdle(band);
                    }
                }

                foreach (SeriesBaseXY item in list)
                {
                    SetInteractiveObjectToIdle(item);
                }

                if (seriesBaseXY != null)
                {
                    SetInteractiveObjectToIdle(seriesBaseXY);
                }

                return result;
            }

            // The first claiming series goes through the same slot decision. With an empty slot it
            // takes the slot. When the slot holds another series, that series is idled and
            // replaced.
            if (seriesBaseXY != null)
            {
                if (noActiveObject)
                {
                    mibMouseOn.Item = seriesBaseXY;
                    noActiveObject = false;
                }
                else if (mibMouseOn.Item != seriesBaseXY)
                {
                    if (mibMouseOn.Item is SeriesBaseXY)
                    {
                        SetInteractiveObjectToIdle(mibMouseOn.Item as SeriesBaseXY);
                        mibMouseOn.Item = seriesBaseXY;
                    }
                    else if (mibMouseOn.Item is UserInteractiveObject)
                    {
                        // A non-series holder is judged by its state. An Idle holder is replaced,
                        // and on ButtonUp m_mibMouseOnPrevious is also cleared. A dragging holder
                        // the pointer has left is idled and replaced. A dragging holder still
                        // under the pointer, or one in any other state, keeps the slot while the
                        // series is idled.
                        UserInteractiveObject userInteractiveObject = mibMouseOn.Item as UserInteractiveObject;
                        if (userInteractiveObject.m_interactionState == UserInteractiveObject.InteractionState.Idle)
                        {
                            if (eventType == UserInteractiveDeviceEventType.ButtonUp)
                            {
                                m_mibMouseOnPrevious = null;
                            }

                            mibMouseOn.Item = seriesBaseXY;
                        }
                        else if (userInteractiveObject.m_interactionState == UserInteractiveObject.InteractionState.Drag)
                        {
                            if (!userInteractiveObject.m_bMouseIsOver)
                            {
                                SetInteractiveObjectToIdle(userInteractiveObject);
                                mibMouseOn.Item = seriesBaseXY;
                            }
                            else
                            {
                                SetInteractiveObjectToIdle(seriesBaseXY);
                            }
                        }
                        else
                        {
                            SetInteractiveObjectToIdle(seriesBaseXY);
                        }
                    }
                    else
                    {
                        // A holder that is neither a series nor a UserInteractiveObject keeps the
                        // slot, and the series is idled.
                        SetInteractiveObjectToIdle(seriesBaseXY);
                    }
                }

                foreach (SeriesBaseXY item2 in list)
                {
                    SetInteractiveObjectToIdle(item2);
                }

                return result;
            }

            // No series claimed the event, so only the current holder is tidied. On ButtonUp an
            // Idle holder clears m_mibMouseOnPrevious. A dragging holder the pointer has left is
            // idled. Otherwise a different remembered cursor in m_mibMouseOnPrevious is idled, and
            // the current holder stays in charge.
            if (mibMouseOn.Item is UserInteractiveObject)
            {
                UserInteractiveObject userInteractiveObject2 = mibMouseOn.Item as UserInteractiveObject;
                if (userInteractiveObject2.m_interactionState == UserInteractiveObject.InteractionState.Idle)
                {
                    if (eventType == UserInteractiveDeviceEventType.ButtonUp)
                    {
                        m_mibMouseOnPrevious = null;
                    }
                }
                else if (userInteractiveObject2.m_interactionState == UserInteractiveObject.InteractionState.Drag)
                {
                    if (!userInteractiveObject2.m_bMouseIsOver)
                    {
                        SetInteractiveObjectToIdle(userInteractiveObject2);
                    }
                    else if (userInteractiveObject2 != m_mibMouseOnPrevious)
                    {
                        SetInteractiveObjectToIdle(m_mibMouseOnPrevious as UserInteractiveObject);
                    }
                }
                else if (userInteractiveObject2 != m_mibMouseOnPrevious)
                {
                    SetInteractiveObjectToIdle(m_mibMouseOnPrevious as UserInteractiveObject);
                }
            }

            return result;
        }

        #endregion
    }
}

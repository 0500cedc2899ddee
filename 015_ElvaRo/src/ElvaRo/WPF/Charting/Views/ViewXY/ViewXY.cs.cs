/*
 * Routes one pointer-move event in an XY chart view to the single element that should react to it,
 * and reports whether anything consumed the move. When no zoom or pan mode is active, an object
 * already grabbed in m_deviceState continues its action first. Otherwise the candidates are tried
 * in a fixed priority order: front annotations, chart title, scroll bars, legend boxes, the speed
 * line of interest, axes, remaining annotations, titles, axis titles and units, front cursors, and
 * event markers. Rectangle-zoom mode redraws the zoom rectangle, and panning mode shifts the axes.
 * After that, series and bands, rear cursors and rear annotations are tried, then empty space and
 * map item enter/leave. The local handled and the shared grabbed object stop one element being
 * serviced twice in one move, and most probes end the pass as soon as a handler accepts.
 */
using System;
using System.Collections.Generic;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting.Annotations;
using ElvaRo.WPF.Charting.Maps;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Titles;
using LanneRenAccurate = ElvaRo.WPF.Charting.LightningChart;
namespace ElvaRo.WPF.Charting.Views.ViewXY
{
    public partial class ViewXY : View2D
    {
        /// <summary>
        /// Returns false when there is no chart or rendering device, or when MoveOnSameCoordinate
        /// matches the pixel. Otherwise it returns true when an element took the move, or the
        /// result of HandleEmptySpaceMouseOver when none did. The chart parameter is passed to the
        /// base only; everything else here reads this.m_chart.
        /// </summary>
        protected override bool UserInteractiveDeviceMoved(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LanneRenAccurate chart)
        {
            // With no chart or rendering device nothing can be hit-tested or drawn, so the move is
            // reported unhandled before the base handler runs.
            if (this.m_chart == null || this.m_chart.m_rd == null)
            {
                return false;
            }
            // The base View2D handler runs before this view reads any pointer state. Its return
            // value is not used.
            base.UserInteractiveDeviceMoved(eventArguments, eventType, chart);
            // isMouseAgain is true when the pointer was not over the graph before this move. It is
            // passed to most handlers so they can treat a re-entering pointer differently.
            bool isMouseAgain = !this.m_bUserInteractiveDeviceIsOverGraph;
            Double2 moveCoord = this.m_chart.CurrentMouseLocation;
            // The pointer position is truncated to whole pixels, so 12.7 becomes 12. All later hit
            // tests and thresholds use these integer values.
            int X = (int)moveCoord.X;
            int Y = (int)moveCoord.Y;
            // When MoveOnSameCoordinate matches these pixel coordinates, the event ends with no
            // probing at all.
            if (this.MoveOnSameCoordinate(X, Y))
            {
                return false;
            }
            // handled holds the grabbed object once its action has been continued, so the later
            // passes skip it rather than feeding it the same move twice.
            UserInteractiveObject handled = null;
            // The annotation count is read once and shared by all three annotation passes below.
            int nAnnotationCount = this.m_chart.IListAnnotationsMV.Count;
            // Element-by-element probing happens only when neither rectangle zooming nor panning
            // is active.
            if (this.m_view2DMode == View2D.MouseInteractionMode.None)
            {
                // With nothing grabbed, a primary-button press over the series that the chart
                // manager reports under the pointer makes that series the grabbed object.
                if (this.m_deviceState.m_grabbedObject == null && this.m_chart.ChartManager != null)
                {
                    SeriesBaseXY series = this.m_chart.ChartManager.IMouseOverSeriesBaseXYMV;
                    if (eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Primary) && series != null)
                    {
                        this.m_deviceState.m_grabbedObject = series;
                    }
                }
                // Only grabbed objects that are UserInteractiveObject get their action continued.
                // Other grabbed values stay as they are and probing proceeds.
                if (this.m_deviceState.m_grabbedObject is UserInteractiveObject)
                {
                    UserInteractiveObject objMOverGrabbed = this.m_deviceState.m_grabbedObject as UserInteractiveObject;
                    // The grab is continued only while the object is in an active state, meaning
                    // not Idle, IdleOver or Release.
                    if (objMOverGrabbed.m_interactionState != UserInteractiveObject.InteractionState.Idle && !(objMOverGrabbed.m_interactionState == UserInteractiveObject.InteractionState.IdleOver) && !(objMOverGrabbed.m_interactionState == UserInteractiveObject.InteractionState.Release))
                    {
                        handled = objMOverGrabbed;
                        // If the grabbed object's handler accepts the move, the follow-up work
                        // depends on its type. If the handler rejects it, the grab is dropped and
                        // the normal probing order takes over.
                        if (this.HandleDeviceMoveAction(eventArguments, isMouseAgain, objMOverGrabbed))
                        {
                            if (this.m_deviceState.m_grabbedObject is SeriesBaseXY)
                            {
                                SeriesBaseXY sMouseOverGrabbed = this.m_deviceState.m_grabbedObject as SeriesBaseXY;
                                // Only a series in Drag state is remembered as the drag-drop
                                // source. Any other state clears the remembered series.
                                if (sMouseOverGrabbed.m_interactionState == UserInteractiveObject.InteractionState.Drag)
                                {
                                    this.m_IDragDropMOverSeries = sMouseOverGrabbed;
                                }
                                else
                                {
                                    this.m_IDragDropMOverSeries = null;
                                }
                                // A dragged series is passed, with the pixel point, to the chart
                                // manager's HandleDragDropMove, and the pass ends there.
                                if (this.m_chart.m_chartManager != null && this.m_IDragDropMOverSeries != null)
                                {
                                    this.m_chart.m_chartManager.HandleDragDropMove(this.m_chart, this, sMouseOverGrabbed, new PointInt(X, Y));
                                    return true;
                                }
                                // A grabbed series that is not being dropped first gets
                                // MouseMovedDrawer. Only when that returns false is the sight hair
                                // drawn. The move counts as handled either way.
                                if (!this.MouseMovedDrawer(eventArguments, eventType, isMouseAgain))
                                {
                                    this.MouseMovedDrawSightHair(eventArguments, eventType, isMouseAgain);
                                    return true;
                                }
                                return true;
                            }
                            if (this.m_deviceState.m_grabbedObject is AxisXYBase)
                            {
                                AxisXYBase axisGrabbed = this.m_deviceState.m_grabbedObject as AxisXYBase;
                                // A scaling axis marks the map projection as changed. On a linear
                                // scale it clears m_bIsZero. On other scales m_bIsZero is set when
                                // the minimum is at or below m_dZeroLogClamp, so a minimum of
                                // 0.001 with a clamp of 0.01 sets it to true.
                                if (axisGrabbed.m_mouseDragAction == AxisXYBase.MouseDragAction.Scaling)
                                {
                                    if (this.m_map != null)
                                    {
                                        this.m_map.m_bProjectionChanged = true;
                                    }
                                    if (axisGrabbed.m_scaleType == ScaleType.Linear)
                                    {
                                        axisGrabbed.m_bIsZero = false;
                                    }
                                    else
                                    {
                                        axisGrabbed.m_bIsZero = axisGrabbed.m_dMinimum <= axisGrabbed.m_dZeroLogClamp;
                                    }
                                }
                                else if (axisGrabbed.m_mouseDragAction == AxisXYBase.MouseDragAction.Panning || axisGrabbed.m_mouseDragAction == AxisXYBase.MouseDragAction.Zooming)
                                {
                                    // Panning or zooming an axis also invalidates the map
                                    // projection and re-initializes the automatic label locator
                                    // for the new range.
                                    if (this.m_map != null)
                                    {
                                        this.m_map.m_bProjectionChanged = true;
                                    }
                                    this.m_autoLabelLocator.InitializeAutoLabelLocator();
                                }
                            }
                            return true;
                        }
                        else
                        {
                            // The handler refused the move, so the grab is released and later
                            // probes may choose a new target.
                            this.m_deviceState.m_grabbedObject = null;
                        }
                    }
                    else if (objMOverGrabbed.m_interactionState == UserInteractiveObject.InteractionState.Idle)
                    {
                        // An object that has already returned to Idle is released. Objects in
                        // IdleOver or Release stay grabbed but are not driven.
                        this.m_deviceState.m_grabbedObject = null;
                    }
                }
                // First annotation pass, tried from the highest index down. Because && binds
                // tighter than ||, an annotation qualifies if it is visible, not behind and not
                // rendered behind axes, or if it is the grabbed object whatever its flags.
                // isMouseAgain is always passed as false here.
                for (int i = nAnnotationCount - 1; 0 <= i; --i)
                {
                    AnnotationXY annotation = this.m_chart.IListAnnotationsMV[i];
                    if (annotation.m_bVisible && !annotation.m_bBehind && !annotation.m_bRenderBehindAxes || annotation == this.m_deviceState.m_grabbedObject)
                    {
                        if (this.HandleDeviceMoveAction(eventArguments, false, annotation))
                        {
                            return true;
                        }
                    }
                }
                // The chart title is tried only when it is visible, accepts user interaction, and
                // was not already serviced as the grabbed object.
                if (this.m_chart.m_title != null && this.m_chart.m_title.m_bVisible && this.m_chart.m_title.m_bUserInteraction && this.m_chart.m_title != handled)
                {
                    if (this.HandleDeviceMoveAction(eventArguments, isMouseAgain, this.m_chart.m_title))
                    {
                        return true;
                    }
                }
                // Both scroll-bar handlers are called before their results are combined, so a hit
                // on the horizontal bars still lets the vertical bars update for this move.
                bool bMOverHorizontalScrollBars = this.HandleHorizontalScrollBarsDeviceMove(eventArguments, isMouseAgain, handled);
                bool bMOverVerticalScrollBars = this.HandleVerticalScrollBarsDeviceMove(eventArguments, isMouseAgain, handled);
                if (bMOverHorizontalScrollBars || bMOverVerticalScrollBars)
                {
                    return true;
                }
                // Legend boxes are tried from the last to the first. Each box's mouse-over object
                // and sub-object are cleared at the start, so they reflect only this move.
                if (this.m_listLegendBoxes != null && 0 < this.m_listLegendBoxes.Count)
                {
                    for (int i = this.m_listLegendBoxes.Count - 1; 0 <= i; --i)
                    {
                        LegendBoxXY lbxy = this.m_listLegendBoxes[i];
                        if (lbxy != null)
                        {
                            lbxy.m_mouseOverObject = null;
                            lbxy.m_mouseOverSubObject = null;
                            if (lbxy.m_bVisible && lbxy.m_bUserInteraction && lbxy != handled)
                            {
                                bool sStateIsChanged = false;
                                // With title state updates enabled, every 2D series is treated as
                                // a legend entry. The series that owns the entry under the pointer
                                // is marked, and every other owner series is unmarked.
                                if (lbxy.LegendBoxTitleStateUpdateEnabled())
                                {
                                    IList<SeriesBaseXY> iList = this.GetAll2DSeries();
                                    bool stateReseted = false;
                                    // The chart's mouse-over legend box index is set to -1 during
                                    // the entry tests and put back afterwards, so the tests here
                                    // do not see the stored index.
                                    int outsideLegendBoxesIndexMouseOver = this.m_chart.m_iMouseOverLegendBoxIndex;
                                    this.m_chart.m_iMouseOverLegendBoxIndex = -1;
                                    lbxy.m_bSeriesHighlighted = false;
                                    foreach (SeriesBaseXY i2 in iList)
                                    {
                                        LegendBoxObject legendBoxItem = (LegendBoxObject)i2;
                                        bool stateOriginal = false;
                                        bool stateAfter = false;
                                        var seriesAsBaseXcY = legendBoxItem.m_ownerObject as SeriesBaseXY;
                                        if (seriesAsBaseXcY != null)
                                        {
                                            stateOriginal = seriesAsBaseXcY.m_bIsMarkedByLegendBoxMouseOver;
                                            // stateReseted lets only the first entry under the
                                            // pointer be marked. Later entries are unmarked even
                                            // if they also pass GetActiveIsMouseOver.
                                            if (!stateReseted && legendBoxItem.GetActiveIsMouseOver(X, Y, lbxy, this))
                                            {
                                                ((IHighlightingItemInt)seriesAsBaseXcY).SetMouseOverMarkerState(true);
                                                sStateIsChanged = true;
                                                stateReseted = true;
                                            }
                                            else
                                            {
                                                ((IHighlightingItemInt)seriesAsBaseXcY).SetMouseOverMarkerState(false);
                                                // For an entry that was not hit, a change is counted
                                                // only if unmarking actually flipped its flag. An
                                                // entry that was already unmarked changes nothing.
                                                if (stateOriginal != seriesAsBaseXcY.m_bIsMarkedByLegendBoxMouseOver)
                                                {
                                                    sStateIsChanged = true;
                                                }
                                            }
                                            stateAfter = seriesAsBaseXcY.m_bIsMarkedByLegendBoxMouseOver;
                                        }
                                        // Any flip of the marked flag is passed to
                                        // HandleMarkedLegendBoxDoubleStateTransfer. An owner that
                                        // is not a SeriesBaseXY leaves both flags false, so it
                                        // never triggers this.
                                        if (stateOriginal != stateAfter)
                                        {
                                            this.HandleMarkedLegendBoxDoubleStateTransfer(stateAfter, seriesAsBaseXcY);
                                        }
                                    }
                                    this.m_chart.m_iMouseOverLegendBoxIndex = outsideLegendBoxesIndexMouseOver;
                                    // An entry was hit. The box stores its previous interaction
                                    // state, flags itself as highlighting, becomes the grabbed
                                    // object if nothing else is, and the move ends.
                                    if (stateReseted)
                                    {
                                        lbxy.m_previousInteractionState = lbxy.m_interactionState;
                                        lbxy.m_bSeriesHighlighted = true;
                                        if (this.m_deviceState.m_grabbedObject == null)
                                        {
                                            this.m_deviceState.m_grabbedObject = lbxy;
                                        }
                                        return true;
                                    }
                                }
                                // A box that highlighted series on an earlier move but is now Idle
                                // clears the mouse-over marker on every series, then drops its
                                // highlight flag.
                                if (lbxy.m_bSeriesHighlighted && lbxy.m_interactionState == UserInteractiveObject.InteractionState.Idle)
                                {
                                    foreach (SeriesBaseXY i2 in this.GetAll2DSeries())
                                    {
                                        SeriesBaseXY sBaseXY = ((LegendBoxObject)i2).m_ownerObject as SeriesBaseXY;
                                        if (sBaseXY != null)
                                        {
                                            ((IHighlightingItemInt)sBaseXY).SetMouseOverMarkerState(false);
                                        }
                                    }
                                    lbxy.m_bSeriesHighlighted = false;
                                }
                                // The box's scroll bars are tried before the box body. If either
                                // accepts, m_bStateChanged is set on the box when this move
                                // changed any series marking.
                                if (this.HandleDeviceMoveOnLegendBoxScrollBars(lbxy, eventArguments, isMouseAgain))
                                {
                                    if (sStateIsChanged)
                                    {
                                        lbxy.m_bStateChanged = true;
                                    }
                                    return true;
                                }
                                else if (this.HandleDeviceMoveAction(eventArguments, isMouseAgain, lbxy))
                                {
                                    if (sStateIsChanged)
                                    {
                                        lbxy.m_bStateChanged = true;
                                    }
                                    return true;
                                }
                                // Marks that changed still consume the move, even when neither the
                                // scroll bars nor the box body handled it.
                                if (sStateIsChanged)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
                // The speed line of interest is made interactive only for this probe. Interaction
                // and its change flag are switched off again whether or not it hit, and a miss
                // also forces it back to Idle.
                if (this.m_chart.m_speedLineOfInterest != null)
                {
                    AnnotationXY speedLineOfInterest = this.m_chart.m_speedLineOfInterest;
                    speedLineOfInterest.m_bUserInteraction = true;
                    if (this.HandleDeviceMoveAction(eventArguments, isMouseAgain, speedLineOfInterest))
                    {
                        speedLineOfInterest.m_bUserInteraction = false;
                        speedLineOfInterest.m_bInteractionChanged = false;
                        return true;
                    }
                    speedLineOfInterest.m_bUserInteraction = false;
                    speedLineOfInterest.m_bInteractionChanged = false;
                    speedLineOfInterest.m_interactionState = UserInteractiveObject.InteractionState.Idle;
                }
                // Y axes are added before X axes, so where they overlap a Y axis gets the move
                // first. The capacity of 20 is only the list's starting size.
                List<AxisXYBase> listAxes = new List<AxisXYBase>(20);
                listAxes.AddRange(this.m_listYAxes);
                listAxes.AddRange(this.m_listXAxes);
                for (int i = 0; i < listAxes.Count; i++)
                {
                    AxisXYBase axis = listAxes[i];
                    if (axis != null && axis.m_bVisible && axis != handled)
                    {
                        if (this.HandleDeviceMoveAction(eventArguments, isMouseAgain, axis))
                        {
                            // Any axis that starts a drag action invalidates the map projection,
                            // because the visible coordinate range is about to change.
                            if (axis.m_mouseDragAction != AxisXYBase.MouseDragAction.None && this.m_map != null)
                            {
                                this.m_map.m_bProjectionChanged = true;
                            }
                            return true;
                        }
                    }
                }
                // Second annotation pass: exactly one of m_bBehind and m_bRenderBehindAxes must be
                // set (XOR). Annotations with both flags set wait until after the series, and
                // those with neither were covered in the first pass.
                for (int i = nAnnotationCount - 1; 0 <= i; --i)
                {
                    AnnotationXY annotation = this.m_chart.IListAnnotationsMV[i];
                    if (annotation.m_bVisible && annotation.m_bBehind ^ annotation.m_bRenderBehindAxes && annotation != handled)
                    {
                        if (this.HandleDeviceMoveAction(eventArguments, false, annotation))
                        {
                            return true;
                        }
                    }
                }
                // Chart titles are tried from the last to the first. Each entry's
                // IUserInteractiveObjectMV is used as a TitleBase, and entries without one are
                // skipped.
                for (int t = this.listTitleChart.Count - 1; 0 <= t; t--)
                {
                    if (this.listTitleChart[t].IUserInteractiveObjectMV != null)
                    {
                        TitleBase title = this.listTitleChart[t].IUserInteractiveObjectMV as TitleBase;
                        if (title.m_bVisible && title != handled)
                        {
                            if (this.HandleDeviceMoveAction(eventArguments, isMouseAgain, title))
                            {
                                return true;
                            }
                        }
                    }
                }
                // Titles of the top axis are tried in the same reverse order as the chart titles.
                for (int t = this.listTitleTopAxis.Count - 1; 0 <= t; t--)
                {
                    if (this.listTitleTopAxis[t].IUserInteractiveObjectMV != null)
                    {
                        TitleBase title = this.listTitleTopAxis[t].IUserInteractiveObjectMV as TitleBase;
                        if (title.m_bVisible && title != handled)
                        {
                            if (this.HandleDeviceMoveAction(eventArguments, isMouseAgain, title))
                            {
                                return true;
                            }
                        }
                    }
                }
                // Titles of the bottom axis come last among the title lists.
                for (int t = this.listTitleBottomAxis.Count - 1; 0 <= t; t--)
                {
                    if (this.listTitleBottomAxis[t].IUserInteractiveObjectMV != null)
                    {
                        TitleBase title = this.listTitleBottomAxis[t]
                            .IUserInteractiveObjectMV as TitleBase;
                        if (title.m_bVisible && title != handled)
                        {
                            if (this.HandleDeviceMoveAction(eventArguments, isMouseAgain, title))
                            {
                                return true;
                            }
                        }
                    }
                }
                // Axis labels are tried in this order: Y-axis titles, Y-axis units, X-axis titles,
                // X-axis units, each from the last axis down. A hidden axis skips both its title
                // and its units, even if those are visible.
                int nCountAxesY = this.m_listYAxes != null ? this.m_listYAxes.Count : 0;
                for (int i = nCountAxesY - 1; i >= 0; i--)
                {
                    if (this.m_listYAxes[i] != null && this.m_listYAxes[i].m_bVisible)
                    {
                        if (this.m_listYAxes[i].m_title != null)
                        {
                            TitleBase title = this.m_listYAxes[i].m_title;
                            if (title.m_bVisible && title.m_bUserInteraction && title != handled)
                            {
                                if (this.HandleDeviceMoveAction(eventArguments, isMouseAgain, title))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
                // Second sweep over the Y axes, this time for their unit labels, with the same
                // visibility and interaction checks as the titles.
                for (int i = nCountAxesY - 1; i >= 0; i--)
                {
                    if (this.m_listYAxes[i] != null && this.m_listYAxes[i].m_bVisible)
                    {
                        if (this.m_listYAxes[i].m_units != null)
                        {
                            TitleBase units = this.m_listYAxes[i].m_units;
                            if (units.m_bVisible && units.m_bUserInteraction && units != handled)
                            {
                                if (this.HandleDeviceMoveAction(eventArguments, isMouseAgain, units))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
                // The X-axis count falls back to 0 when the list is null, so both X loops then do
                // nothing.
                int nCountAxesX = this.m_listXAxes != null ? this.m_listXAxes.Count : 0;
                for (int i = nCountAxesX - 1; i >= 0; i--)
                {
                    if (this.m_listXAxes[i] != null && this.m_listXAxes[i].m_bVisible)
                    {
                        if (this.m_listXAxes[i].m_title != null)
                        {
                            TitleBase title = this.m_listXAxes[i].m_title;
                            if (title.m_bVisible && title.m_bUserInteraction && title != handled)
                            {
                                if (this.HandleDeviceMoveAction(eventArguments, isMouseAgain, title))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
                // X-axis unit labels are the last axis-related targets before the cursors.
                for (int i = nCountAxesX - 1; i >= 0; i--)
                {
                    if (this.m_listXAxes[i] != null && this.m_listXAxes[i].m_bVisible)
                    {
                        if (this.m_listXAxes[i].m_units != null)
                        {
                            TitleBase units = this.m_listXAxes[i].m_units;
                            if (units.m_bVisible && units.m_bUserInteraction && units != handled)
                            {
                                if (this.HandleDeviceMoveAction(eventArguments, isMouseAgain, units))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
                // Front cursors, meaning those without m_bBehind. While a cursor is grabbed only
                // that one is tried. Otherwise every cursor is tried from the first to the last.
                if (this.m_deviceState.m_grabbedObject is LineSeriesCursor)
                {
                    LineSeriesCursor c = this.m_deviceState.m_grabbedObject as LineSeriesCursor;
                    if (c.m_bVisible && c != handled && !c.m_bBehind)
                    {
                        if (this.HandleDeviceMoveAction(eventArguments, isMouseAgain, c))
                        {
                            return true;
                        }
                    }
                }
                else
                {
                    int nSeriesCursor = this.m_listCursors != null ? this.m_listCursors.Count : 0;
                    for (int i = 0; i < nSeriesCursor; i++)
                    {
                        LineSeriesCursor c = this.m_listCursors[i];
                        if (c.m_bVisible && c != handled && !c.m_bBehind)
                        {
                            if (this.HandleDeviceMoveAction(eventArguments, isMouseAgain, c))
                            {
                                return true;
                            }
                        }
                    }
                }
                // Chart-level event markers are tried from the last to the first. A visible marker
                // is tried before its visible label, so the marker wins where the two overlap.
                for (int i = (this.m_listChartEventMarkers != null ? this.m_listChartEventMarkers.Count : 0) - 1; i >= 0; --i)
                {
                    if (this.m_listChartEventMarkers[i].m_bVisible && this.m_listChartEventMarkers[i] != handled)
                    {
                        if (this.HandleDeviceMoveAction(eventArguments, isMouseAgain, this.m_listChartEventMarkers[i]))
                        {
                            return true;
                        }
                        if (this.m_listChartEventMarkers[i].m_label != null && this.m_listChartEventMarkers[i].m_label.m_bVisible)
                        {
                            if (this.HandleDeviceMoveAction(eventArguments, isMouseAgain, this.m_listChartEventMarkers[i].m_label))
                            {
                                return true;
                            }
                        }
                    }
                }
                // Event markers on digital line series follow the same marker-then-label order,
                // series by series.
                foreach (DigitalLineSeries dlS in this.m_listDigitalLineSeries)
                {
                    for (int i = (dlS.m_listSeriesEventMarkers != null ? dlS.m_listSeriesEventMarkers.Count : 0) - 1; i >= 0; --i)
                    {
                        if (dlS.m_listSeriesEventMarkers[i].m_bVisible && dlS.m_listSeriesEventMarkers[i] != handled)
                        {
                            if (this.HandleDeviceMoveAction(eventArguments, isMouseAgain, dlS.m_listSeriesEventMarkers[i]))
                            {
                                return true;
                            }
                            if (dlS.m_listSeriesEventMarkers[i].m_label != null && dlS.m_listSeriesEventMarkers[i].m_label.m_bVisible)
                            {
                                if (this.HandleDeviceMoveAction(eventArguments, isMouseAgain, dlS.m_listSeriesEventMarkers[i].m_label))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
                // Event markers on lite freeform line series, with the same marker-then-label
                // order.
                foreach (LiteFreeformLineSeries fLiteS in this.m_listLiteFreeformLineSeries)
                {
                    for (int i = (fLiteS.m_listSeriesEventMarkers != null ? fLiteS.m_listSeriesEventMarkers.Count : 0) - 1; i >= 0; --i)
                    {
                        if (fLiteS.m_listSeriesEventMarkers[i].m_bVisible && fLiteS.m_listSeriesEventMarkers[i] != handled)
                        {
                            if (this.HandleDeviceMoveAction(eventArguments, isMouseAgain, fLiteS.m_listSeriesEventMarkers[i]))
                            {
                                return true;
                            }
                            if (fLiteS.m_listSeriesEventMarkers[i].m_label != null && fLiteS.m_listSeriesEventMarkers[i].m_label.m_bVisible)
                            {
                                if (this.HandleDeviceMoveAction(eventArguments, isMouseAgain, fLiteS.m_listSeriesEventMarkers[i].m_label))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
                // Event markers on lite line series, with the same marker-then-label order.
                foreach (LiteLineSeries liteLineSeries in this.m_listLiteLineSeries)
                {
                    for (int i = (liteLineSeries.m_listSeriesEventMarkers != null ? liteLineSeries.m_listSeriesEventMarkers.Count : 0) - 1; i >= 0; --i)
                    {
                        if (liteLineSeries.m_listSeriesEventMarkers[i].m_bVisible && liteLineSeries.m_listSeriesEventMarkers[i] != handled)
                        {
                            if (this.HandleDeviceMoveAction(eventArguments, isMouseAgain, liteLineSeries.m_listSeriesEventMarkers[i]))
                            {
                                return true;
                            }
                            if (liteLineSeries.m_listSeriesEventMarkers[i].m_label != null && liteLineSeries.m_listSeriesEventMarkers[i].m_label.m_bVisible)
                            {
                                if (this.HandleDeviceMoveAction(eventArguments, isMouseAgain, liteLineSeries.m_listSeriesEventMarkers[i].m_label))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
                // Event markers on sample data block series, with the same marker-then-label
                // order.
                foreach (SampleDataBlockSeries sampleDataBlockSeries in this.m_listSampleDataBlockSeries)
                {
                    for (int i = (sampleDataBlockSeries.m_listSeriesEventMarkers != null ? sampleDataBlockSeries.m_listSeriesEventMarkers.Count : 0) - 1; i >= 0; --i)
                    {
                        if (sampleDataBlockSeries.m_listSeriesEventMarkers[i].m_bVisible && sampleDataBlockSeries.m_listSeriesEventMarkers[i] != handled)
                        {
                            if (this.HandleDeviceMoveAction(eventArguments, isMouseAgain, sampleDataBlockSeries.m_listSeriesEventMarkers[i]))
                            {
                                return true;
                            }
                            if (sampleDataBlockSeries.m_listSeriesEventMarkers[i].m_label != null && sampleDataBlockSeries.m_listSeriesEventMarkers[i].m_label.m_bVisible)
                            {
                                if (this.HandleDeviceMoveAction(eventArguments, isMouseAgain, sampleDataBlockSeries.m_listSeriesEventMarkers[i].m_label))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
                // Event markers on every line series returned by GetAllLineSeries, with the same
                // marker-then-label order.
                foreach (PointLineSeriesBase s in this.GetAllLineSeries())
                {
                    for (int i = (s.m_listSeriesEventMarkers != null ? s.m_listSeriesEventMarkers.Count : 0) - 1; i >= 0; --i)
                    {
                        if (s.m_listSeriesEventMarkers[i].m_bVisible && s.m_listSeriesEventMarkers[i] != handled)
                        {
                            if (this.HandleDeviceMoveAction(eventArguments, isMouseAgain, s.m_listSeriesEventMarkers[i]))
                            {
                                return true;
                            }
                            if (s.m_listSeriesEventMarkers[i].m_label != null && s.m_listSeriesEventMarkers[i].m_label.m_bVisible)
                            {
                                if (this.HandleDeviceMoveAction(eventArguments, isMouseAgain, s.m_listSeriesEventMarkers[i].m_label))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
                // Event markers on stock stick series, tried from the last to the first, each
                // marker before its label.
                foreach (StockSeries liteStickStockSeries in this.m_listStockStickSeries)
                {
                    for (int i = liteStickStockSeries.m_listSeriesEventMarkers.Count - 1; 0 <= i; --i)
                    {
                        if (liteStickStockSeries.m_listSeriesEventMarkers[i].m_bVisible && liteStickStockSeries.m_listSeriesEventMarkers[i] != handled)
                        {
                            if (this.HandleDeviceMoveAction(eventArguments, isMouseAgain, liteStickStockSeries.m_listSeriesEventMarkers[i]))
                            {
                                return true;
                            }
                            if (liteStickStockSeries.m_listSeriesEventMarkers[i].m_label != null)
                            {
                                if (this.HandleDeviceMoveAction(eventArguments, isMouseAgain, liteStickStockSeries.m_listSeriesEventMarkers[i].m_label))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
                // Event markers on high-low series come last; after them, probing moves on to the
                // series themselves.
                foreach (HighLowSeriesBase hls in this.GetAllHighLowSeries())
                {
                    for (int i = (hls.m_listSeriesEventMarkers != null ? hls.m_listSeriesEventMarkers.Count : 0) - 1; i >= 0; --i)
                    {
                        if (hls.m_listSeriesEventMarkers[i].m_bVisible && hls.m_listSeriesEventMarkers[i] != handled)
                        {
                            if (this.HandleDeviceMoveAction(eventArguments, isMouseAgain, hls.m_listSeriesEventMarkers[i]))
                            {
                                return true;
                            }
                            if (hls.m_listSeriesEventMarkers[i].m_label != null)
                            {
                                if (this.HandleDeviceMoveAction(eventArguments, isMouseAgain, hls.m_listSeriesEventMarkers[i].m_label))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            // In rectangle-zoom mode the zoom type is reset each move. Until the drag from the
            // press point reaches the threshold on the axes the mode needs, the move is consumed
            // and nothing is drawn. With an X threshold of 5, a press at x=100 and a pointer at
            // x=103 give 3, which is below 5.
            if (this.m_view2DMode == View2D.MouseInteractionMode.RectangleZooming)
            {
                this.m_rectZoom.m_rectangleZoomType = ViewXY.RectangleZoomType.Undefined;
                switch (this.m_zoomPanOptions.m_rectangleZoomMode)
                {
                    // The combined mode needs both distances to reach their thresholds. A drag
                    // that is short on either axis draws nothing yet.
                    case RectangleZoomMode.HorizontalAndVertical:
                        if (Math.Abs(this.m_pnMouseDownCoord.X - X) < this.m_zoomPanOptions.m_rectangleZoomingThreshold.m_iX || Math.Abs(this.m_pnMouseDownCoord.Y - Y) < this.m_zoomPanOptions.m_rectangleZoomingThreshold.m_iY)
                        {
                            return true;
                        }
                        break;
                    case RectangleZoomMode.Horizontal:
                        if (Math.Abs(this.m_pnMouseDownCoord.X - X) < this.m_zoomPanOptions.m_rectangleZoomingThreshold.m_iX)
                        {
                            return true;
                        }
                        break;
                    case RectangleZoomMode.Vertical:
                        if (Math.Abs(this.m_pnMouseDownCoord.Y - Y) < this.m_zoomPanOptions.m_rectangleZoomingThreshold.m_iY)
                        {
                            return true;
                        }
                        break;
                }
                // VerifyAndSetZoomRectangleDimensions sets the rectangle corners and classifies
                // the zoom type from the press point and the current point. A Failed
                // classification ends the move without drawing.
                this.VerifyAndSetZoomRectangleDimensions(this.m_pnMouseDownCoord.X, this.m_pnMouseDownCoord.Y, X, Y);
                if (this.m_rectZoom.m_rectangleZoomType == ViewXY.RectangleZoomType.Failed)
                {
                    return true;
                }
                int X1 = this.m_rectZoom.m_iX1;
                int X2 = this.m_rectZoom.m_iX2;
                int Y1 = this.m_rectZoom.m_iY1;
                int Y2 = this.m_rectZoom.m_iY2;
                this.m_pointMouseZoomCurrent.X = X;
                this.m_pointMouseZoomCurrent.Y = Y;
                // A zoom-out rectangle is drawn only when the right-to-left action is not
                // RectangleZoomIn. pointsInside holds the corners in diagonal pairs. pointsOutside
                // walks the outline and repeats the first corner to close it.
                if (this.m_zoomPanOptions.m_rightToLeftZoomAction != RightToLeftZoomActionXY.RectangleZoomIn && this.m_rectZoom.m_rectangleZoomType == ViewXY.RectangleZoomType.ZoomOut)
                {
                    PointFloat[] pointsInside = new PointFloat[] { new PointFloat(X1, Y1), new PointFloat(X2, Y2), new PointFloat(X1, Y2), new PointFloat(X2, Y1) };
                    PointFloat[] pointsOutside = new PointFloat[] { new PointFloat(X1, Y1), new PointFloat(X2, Y1), new PointFloat(X2, Y2), new PointFloat(X1, Y2), new PointFloat(X1, Y1) };
                    this.m_chart.m_rd.DrawLine(RenderingLayer.ForeGround, ref this.m_pLinesOut, pointsInside, true, (float)this.m_zoomPanOptions.m_zoomOutRectLine.m_dWidth, CommonRenderingDefinitions.ConvertToLineRenderingMode(this.m_zoomPanOptions.m_zoomOutRectLine.m_enumPattern), this.m_zoomPanOptions.m_zoomOutRectLine.m_iPatternScale, (AntiAliasing)this.m_zoomPanOptions.m_zoomOutRectLine.m_enumAntiAliasing, this.m_zoomPanOptions.m_zoomOutRectLine.m_color.ToRenderingColor(), this.m_zoomPanOptions.m_zoomOutRectLine.DownSampling, true, false, true);
                    this.m_chart.m_rd.DrawLine(RenderingLayer.ForeGround, ref this.m_pLinesIn, pointsOutside, false, (float)this.m_zoomPanOptions.m_zoomOutRectLine.m_dWidth, CommonRenderingDefinitions.ConvertToLineRenderingMode(this.m_zoomPanOptions.m_zoomOutRectLine.m_enumPattern), this.m_zoomPanOptions.m_zoomOutRectLine.m_iPatternScale, (AntiAliasing)this.m_zoomPanOptions.m_zoomOutRectLine.m_enumAntiAliasing, this.m_zoomPanOptions.m_zoomOutRectLine.m_color.ToRenderingColor(), this.m_zoomPanOptions.m_zoomOutRectLine.DownSampling, true, false, true);
                    this.m_rectangleZoomOutsideRectangle = RectangleRD.Empty;
                    // The inside rectangle starts at X1 and the smaller of Y1 and Y2, with width
                    // X2−X1 and height |Y2−Y1|. For X1=10, Y1=40, X2=60, Y2=20 that gives (10, 20,
                    // 50, 20). The outside rectangle is cleared.
                    this.m_rectangleZoomInsideRectangle = new RectangleRD(pointsOutside[0].X, Math.Min(pointsInside[0].Y, pointsInside[1].Y), pointsInside[1].X - pointsInside[0].X, Math.Abs(pointsInside[1].Y - pointsInside[0].Y));
                }
                else
                {
                    this.m_rectangleZoomInsideRectangle = RectangleRD.Empty;
                    // A rectangle with no height is dropped unless the Y axes are layered. Both
                    // stored rectangles are cleared and nothing is drawn.
                    if (Y1 == Y2 && this.m_axisLayout.m_YAxesLayout != YAxesLayout.Layered)
                    {
                        this.m_rectangleZoomOutsideRectangle = RectangleRD.Empty;
                        this.m_rectangleZoomInsideRectangle = RectangleRD.Empty;
                        return true;
                    }
                    // Before the new outline is drawn, the previous m_pLinesIn object is disposed,
                    // because DrawRectangles returns a replacement that is stored in its place.
                    this.m_rectangleZoomOutsideRectangle = new RectangleRD(X1, Y1, X2 - X1, Y2 - Y1);
                    if (this.m_pLinesIn != null)
                    {
                        this.m_pLinesIn.Dispose();
                    }
                    this.m_pLinesIn = this.m_chart.m_rd.DrawRectangles(this.m_rectangleZoomOutsideRectangle, false, (float)this.m_zoomPanOptions.m_zoomRectLine.m_dWidth, CommonRenderingDefinitions.ConvertToLineRenderingMode(this.m_zoomPanOptions.m_zoomRectLine.m_enumPattern), this.m_zoomPanOptions.m_zoomRectLine.m_iPatternScale, (AntiAliasing)this.m_zoomPanOptions.m_zoomRectLine.m_enumAntiAliasing, this.m_zoomPanOptions.m_zoomRectLine.m_color.ToRenderingColor(), this.m_zoomPanOptions.m_zoomRectLine.DownSampling);
                }
                ((IChartNodeInt)this.m_chart).SetUnbuiltChanges(this, this, 0u, "");
                return true;
            }
            // The pan offsets use opposite sign conventions: X is start minus current, Y is
            // current minus start. A start at (100,100) and a pointer at (90,110) give X_move=10
            // and Y_move=10.
            if (this.m_view2DMode == View2D.MouseInteractionMode.Panning)
            {
                int X_move = this.m_pointPanStart.X - X;
                int Y_move = Y - this.m_pointPanStart.Y;
                int moveX = X_move;
                if (X_move < 0)
                {
                    moveX = -X_move;
                }
                int moveY = Y_move;
                if (Y_move < 0)
                {
                    moveY = -Y_move;
                }
                // Panning begins once either absolute offset reaches m_iMousePanThreshold. After
                // that, m_bMousePanInProgress keeps it going even for small moves. A move below
                // the threshold falls through to the series probing below.
                if (this.m_bMousePanInProgress || moveX >= this.m_zoomPanOptions.m_iMousePanThreshold || moveY >= this.m_zoomPanOptions.m_iMousePanThreshold)
                {
                    this.m_bMousePanInProgress = true;
                    this.MouseMovedPanView(X_move, Y_move, this.m_listXAxes, this.m_listYAxes, false);
                    // The pan direction options decide which map axes follow the pan; a map is
                    // told about the current pixel in both directions.
                    bool panHorizontally = this.m_zoomPanOptions.m_panDirection == PanDirection.Both || this.m_zoomPanOptions.m_panDirection == PanDirection.Horizontal;
                    bool panVertically = this.m_zoomPanOptions.m_panDirection == PanDirection.Both || this.m_zoomPanOptions.m_panDirection == PanDirection.Vertical;
                    if (this.m_map != null)
                    {
                        this.m_map.MapViewChanged(X, panHorizontally, Y, panVertically);
                    }
                    this.PanView();
                    // Axis updates and the vertical scroll-bar check are skipped while the view
                    // scroller's mouse button is held down.
                    if (!this.m_bViewScrollerMouseDownInProgress)
                    {
                        this.CallAllAxisE();
                        this.CheckAndUpdateVerticalScrollBars();
                    }
                    if (this.m_map != null)
                    {
                        // The map's mouse-over item is cleared, because panning moves the map
                        // under the pointer.
                        this.m_map.m_mouseOverMapItem = null;
                    }
                    return true;
                }
            }
            // Series probing runs in None mode and when panning has not passed its threshold.
            // Every visible series is tried without stopping early, and the grabbed series in
            // handled counts as hit without its handler being called again.
            List<SeriesBaseXY> iListSeriesBase = this.GetVisibleSeriesBaseXY();
            bool isMouseOverSeriesBase = false;
            List<SeriesBaseXY> listSeriesBaseWithoutMouseOverStateSeriesBaseAndBand = new List<SeriesBaseXY>(iListSeriesBase.Count);
            Band bMouseOverStateNotByBand = null;
            SeriesBaseXY seriesBaseMouseOverStateNotByBand = null;
            for (int i = 0; i < iListSeriesBase.Count; i++)
            {
                SeriesBaseXY s = iListSeriesBase[i];
                if (s.m_bVisible)
                {
                    if (s == handled || this.HandleDeviceMoveAction(eventArguments, isMouseAgain, s))
                    {
                        isMouseOverSeriesBase = true;
                        // The first series hit is recorded, and so is the first Band hit through
                        // its virtual area. Either one becomes handled if nothing was handled yet.
                        if (seriesBaseMouseOverStateNotByBand == null)
                        {
                            seriesBaseMouseOverStateNotByBand = s;
                            if (handled == null)
                            {
                                handled = s;
                            }
                        }
                        if (bMouseOverStateNotByBand == null && s is Band && (s as Band).m_bIsMouseOverByVirtualArea)
                        {
                            bMouseOverStateNotByBand = s as Band;
                            if (handled == null)
                            {
                                handled = s;
                            }
                        }
                        // Any other hit series that is not Idle is collected, so it can be put
                        // back to rest or passed on below.
                        if (s != seriesBaseMouseOverStateNotByBand && s != bMouseOverStateNotByBand && s.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                        {
                            listSeriesBaseWithoutMouseOverStateSeriesBaseAndBand.Add(s);
                        }
                    }
                }
            }
            // A band hit through its virtual area takes priority. The collected series, the band
            // and the first-hit series go to MouseMovedHandleSeriesGrabbed with IdleOver as the
            // target state.
            if (bMouseOverStateNotByBand != null)
            {
                this.MouseMovedHandleSeriesGrabbed(listSeriesBaseWithoutMouseOverStateSeriesBaseAndBand, bMouseOverStateNotByBand, seriesBaseMouseOverStateNotByBand, UserInteractiveObject.InteractionState.IdleOver);
                return true;
            }
            // The first series hit becomes the grabbed object if nothing else is grabbed. The
            // other collected series are set idle, except the object the view already treats as
            // under the pointer.
            if (seriesBaseMouseOverStateNotByBand != null)
            {
                if (this.m_deviceState.m_grabbedObject == null)
                {
                    this.m_deviceState.m_grabbedObject = seriesBaseMouseOverStateNotByBand;
                }
                foreach (SeriesBaseXY seriesBaseXY in listSeriesBaseWithoutMouseOverStateSeriesBaseAndBand)
                {
                    if (seriesBaseXY != this.m_mouseInteractiveDeviceIsOverObject)
                    {
                        ViewBase.SetInteractiveObjectToIdle(seriesBaseXY);
                    }
                }
                // If another object is still grabbed, the first-hit series is forced back to Idle,
                // so it does not show as active beside the grabbed object.
                if (seriesBaseMouseOverStateNotByBand != this.m_deviceState.m_grabbedObject)
                {
                    seriesBaseMouseOverStateNotByBand.m_interactionState = UserInteractiveObject.InteractionState.Idle;
                    return true;
                }
                return true;
            }
            else if (isMouseOverSeriesBase)
            {
                return true;
            }
            // Rear cursors, meaning those with m_bBehind, are tried only after the series, using
            // the same grabbed-first rule as the front cursors.
            if (this.m_deviceState.m_grabbedObject is LineSeriesCursor)
            {
                LineSeriesCursor c = this.m_deviceState.m_grabbedObject as LineSeriesCursor;
                if (c.m_bVisible && c != handled && c.m_bBehind)
                {
                    if (this.HandleDeviceMoveAction(eventArguments, isMouseAgain, c))
                    {
                        return true;
                    }
                }
            }
            else
            {
                int nSeriesCursor = this.m_listCursors != null ? this.m_listCursors.Count : 0;
                for (int i = 0; i < nSeriesCursor; i++)
                {
                    LineSeriesCursor c = this.m_listCursors[i];
                    if (c.m_bVisible && c != handled && c.m_bBehind)
                    {
                        if (this.HandleDeviceMoveAction(eventArguments, isMouseAgain, c))
                        {
                            return true;
                        }
                    }
                }
            }
            // Last annotation pass: annotations that are both behind and rendered behind axes.
            // Unlike the earlier passes, this one passes the real isMouseAgain value.
            for (int i = nAnnotationCount - 1; 0 <= i; --i)
            {
                AnnotationXY annotation = this.m_chart.IListAnnotationsMV[i];
                if (annotation.m_bVisible && annotation.m_bBehind && annotation.m_bRenderBehindAxes && annotation != handled)
                {
                    if (this.HandleDeviceMoveAction(eventArguments, isMouseAgain, annotation))
                    {
                        return true;
                    }
                }
            }
            // The map's previous mouse-over item is saved first, because HandleEmptySpaceMouseOver
            // may replace it.
            MapItem mOldMouseOverMapItem = this.m_map != null ? this.m_map.m_mouseOverMapItem : null;
            // The empty-space result becomes the return value on every path from here on.
            bool b = this.HandleEmptySpaceMouseOver(eventArguments);
            if (this.m_map != null)
            {
                if (this.m_map.m_mouseOverMapItem != null)
                {
                    // A switch between two items raises leave for the old item, then over for the
                    // new one. Arriving from no item raises only over, and leaving to no item
                    // raises only leave. Staying on the same item raises nothing.
                    if (mOldMouseOverMapItem != null && mOldMouseOverMapItem != this.m_map.m_mouseOverMapItem)
                    {
                        this.m_map.MouseLeftMapItem(mOldMouseOverMapItem, this.m_map.m_iMouseOverMapItemLayer);
                        this.m_map.MouseOverMapItem(this.m_map.m_mouseOverMapItem, this.m_map.m_iMouseOverMapItemLayer);
                        return b;
                    }
                    else if (mOldMouseOverMapItem == null)
                    {
                        this.m_map.MouseOverMapItem(this.m_map.m_mouseOverMapItem, this.m_map.m_iMouseOverMapItemLayer);
                        return b;
                    }
                }
                else if (mOldMouseOverMapItem != null)
                {
                    this.m_map.MouseLeftMapItem(mOldMouseOverMapItem, this.m_map.m_iMouseOverMapItemLayer);
                }
            }
            return b;
        }
    }
}

/*
 * Routes one pointer-move event through an XY chart view's interactive objects in a fixed priority
 * order and returns true as soon as one of them takes the move. When no zoom or pan is in
 * progress, an object already in an active state gets the first chance. Foreground annotations,
 * the chart title, scroll bars, legend boxes, the map legend annotation, axes, titles, front
 * cursors and event markers follow in that order. A rectangle zoom then updates its drawn
 * rectangle, and a mouse pan shifts the axes and the map once its threshold is passed. Any move
 * still unclaimed goes to series hit-testing, behind-series cursors, background annotations and
 * map item hover. The pass shares m_mousedObject.Item, the local mouseDesignatedObject and
 * ZoomPanState, and each loop skips the designated object so it is not handled twice.
 */
using AxisScaleType = ElvaRo.WPF.BindableCharting.ScaleType; // m_scaleType's enum under another name
using AnnotationMapPowered = ElvaRo.WPF.BindableCharting.Annotations.AnnotationXY; // the chart's m_annotationMapPowered is an AnnotationXY (ViewXY.ClickAndKeys/.3 declare it so)
using System;
using System.Collections.Generic;
using System.Linq;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.BindableCharting.Annotations;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.Maps;
using ElvaRo.WPF.BindableCharting.SeriesXY;
using ElvaRo.WPF.BindableCharting.Titles;
using ElvaRo.WPF.BindableCharting.TypeConverters;

namespace ElvaRo.WPF.BindableCharting.Views.ViewXY
{
    using LinePattern = ElvaRo.RenderingDefinitions.LinePattern;
    using LineAntialias = ElvaRo.RenderingDefinitions.LineAntialias;
    using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;
    public partial class ViewXY : View2D
    {
        #region UserInteraction

        /// <summary>
        /// Returns true when some object, zoom step or pan consumed the move and false when nothing
        /// did. The result of the last stage, the map item lookup, is passed through as is. Each
        /// stage ends the method with true on success, so objects checked earlier shadow every
        /// object checked later.
        /// </summary>
        protected override bool UserInteractiveDeviceMoved(UserInteractiveDeviceEventArgs eventArguments,
            UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            // Without a chart or its render device nothing can be hit-tested or drawn, so the move
            // is reported as unhandled before the base class sees it.
            if (m_chart == null || m_chart.m_rd == null) return false;
            // The base result is discarded; only the logic below decides what this override
            // returns.
            base.UserInteractiveDeviceMoved(eventArguments, eventType, chart);

            // Taken from the over-graph flag as it reads at this point. It is passed to most
            // handlers; foreground and behind-axes annotations get false instead.
            bool bUserInteractionStart = !m_bUserInteractiveDeviceIsOverGraph;
            // Converting with an int cast truncates toward zero, so 12.7 becomes 12 and -0.4
            // becomes 0. Every later comparison, threshold and rectangle works in these whole
            // pixels.
            Double2 d2MouseLocation = m_chart.m_d2UserInteractiveDeviceEventCoord;
            PointInt pnMouseLocation = new PointInt((int) d2MouseLocation.X, (int) d2MouseLocation.Y);

            #region Ignore same mouse move event
            // When this check reports the same coordinate, the method exits as unhandled and skips
            // all state changes below.
            if (MoveOnSameCoordinate(pnMouseLocation.X, pnMouseLocation.Y))
                return false;
            #endregion
            #region Cache mouse designated object, annotation count
            // Holds an object already in an active interaction state. The later loops compare
            // against it so the same object is not handed a second move in one pass.
            UserInteractiveObject mouseDesignatedObject = null;
            //XY-annotation
            int nAnnotationCount = m_chart.m_listDrawedAnnotations.Count;
            #endregion
            #region Mouse over actions in mouse wheel zooming OFF viewing mode
            // Check mouse moves only when mouse wheel zooming is not active (e.g. user is not holding mouse wheel pressed for zooming)
            if (ZoomPanState == ZoomPanState2D.None)
            {
                // ***** Highlighting logic *****
                // Previous series
                if (m_mousedObject.Item == null && m_chart.ChartManager != null)
                {
                    // With nothing recorded as moused and the primary button down, the series the
                    // chart manager reports as under dragging is adopted. Its drag then continues
                    // through the active-object branch below.
                    SeriesBaseXY seriesDraggedCandidate = m_chart.ChartManager.m_seriesUnderDragging;
                    if (eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Primary)
                        && seriesDraggedCandidate != null)
                    {
                        m_mousedObject.Item = seriesDraggedCandidate;
                    }
                }
                #region Custom items retreived from mousedObject

                // An object counts as active here only when its state is none of IdleOver, Idle or
                // Release, for example Drag. Such an object is offered the move before anything
                // else.
                if (m_mousedObject.Item is UserInteractiveObject)
                {
                    UserInteractiveObject uio = m_mousedObject.Item as UserInteractiveObject;
                    if (uio.m_interactionState != UserInteractiveObject.InteractionState.IdleOver
                        && uio.m_interactionState != UserInteractiveObject.InteractionState.Idle
                        && uio.m_interactionState != UserInteractiveObject.InteractionState.Release)
                    {
                        mouseDesignatedObject = uio;
                        // If the active object accepts the move, follow-up work runs by type and
                        // the method returns true. If it declines, it is dropped as moused object
                        // but stays designated, so the later loops still skip it.
                        if (HandleDeviceMoveAction(eventArguments, bUserInteractionStart, uio))
                        {
                            if (m_mousedObject.Item is SeriesBaseXY)
                            {
                                SeriesBaseXY seriesDraggedCandidate = m_mousedObject.Item as SeriesBaseXY;
                                // m_seriesDragged keeps the series only while its state is Drag
                                // and is set to null otherwise, so an earlier drag target does not
                                // remain referenced.
                                m_seriesDragged = seriesDraggedCandidate.m_interactionState
                                                                         == UserInteractiveObject.InteractionState.Drag
                                                      ? seriesDraggedCandidate
                                                      : null;
                                if (m_chart.m_chartManager != null && m_seriesDragged != null)
                                {
                                    // The chart manager gets the series, this view and a new point
                                    // built from the truncated coordinates.
                                    m_chart.m_chartManager.SeriesDragMouseMove(m_chart, this, seriesDraggedCandidate, new PointInt(pnMouseLocation.X, pnMouseLocation.Y));
                                }
                                else if (CheckMouseMoveYAxis(eventArguments, eventType, bUserInteractionStart) == false)
                                {
                                    // With no series drag, the Y-axis check runs first. The X-axis
                                    // check runs only when the Y-axis check returns false, so at
                                    // most one of them acts.
                                    CheckMouseMoveXAxis(eventArguments, eventType, bUserInteractionStart);
                                }
                            }
                            else if (m_mousedObject.Item is AxisXYBase)
                            {
                                AxisXYBase axeXYIBCandidate = (m_mousedObject.Item as AxisXYBase);
                                // While an axis is dragged, the map is told to refresh its draw
                                // data. A linear axis keeps updating on pan. On any other scale,
                                // updates stop once the minimum reaches the zero clamp: a minimum
                                // of 0.001 with a clamp of 0.01 gives true, and a minimum of 1
                                // gives false.
                                if (axeXYIBCandidate.m_enumMouseActionState == AxisXYBase.AxisAction.DraggingAxis)
                                {
                                    if (m_map != null)
                                        m_map.m_bRefreshDrawData = true;
                                    if (axeXYIBCandidate.m_scaleType == AxisScaleType.Linear)
                                        axeXYIBCandidate.m_bDontUpdateOnPan = false;
                                    else
                                        axeXYIBCandidate.m_bDontUpdateOnPan = axeXYIBCandidate.m_dMinimum <= axeXYIBCandidate.m_dZeroLogClamp;
                                }
                                else if (axeXYIBCandidate.m_enumMouseActionState == AxisXYBase.AxisAction.DraggingMinNib || axeXYIBCandidate.m_enumMouseActionState == AxisXYBase.AxisAction.DraggingMaxNib)
                                {
                                    if (m_map != null)
                                        m_map.m_bRefreshDrawData = true;
                                    // Dragging a min or max nib changes the axis range, so label
                                    // positions are recalculated in full, not incrementally.
                                    m_autoLabelLocator.FullRecalculatePositions();
                                }
                            }
                            // Reached for every accepted active object, whatever its type, so no
                            // other object sees this move.
                            return true;
                        }
                        else
                        {
                            // Clearing the moused object lets the idle-series adoption above run
                            // again on the next move.
                            m_mousedObject.Item = null;
                        }
                    }
                    else if (uio.m_interactionState == UserInteractiveObject.InteractionState.Idle)
                    {
                        // An Idle object is simply released. IdleOver and Release objects keep
                        // their moused slot but are not designated, so the loops below may still
                        // offer them the move.
                        m_mousedObject.Item = null;
                    }
                }

                #endregion
                #region XY-annotation
                // Mouse over actions for ViewXY Annotations
                for (int i = nAnnotationCount - 1; 0 <= i; --i)
                {
                    // Walked from last to first so that the topmost annotation wins, the same rule
                    // the event-marker loop states below.
                    AnnotationXY annotationXY = m_chart.m_listDrawedAnnotations[i];

                    // Only visible annotations with neither behind flag take part in this front
                    // pass. The current moused annotation is offered the move even when hidden or
                    // behind, so an interaction in progress is not lost.
                    if ((annotationXY.m_bVisible && !annotationXY.m_bBehind && !annotationXY.m_bRenderBehindAxes) || annotationXY == m_mousedObject.Item)
                    {
                        if (HandleDeviceMoveAction(eventArguments, false, annotationXY))
                            return true;
                    }
                }
                #endregion
                #region Title
                // The chart title needs to be visible and to allow interaction, and must not be
                // the designated object. The handler runs only after all of these checks pass.
                if (m_chart.m_title != null && m_chart.m_title.Visible && m_chart.m_title.m_bUserInteraction && (m_chart.m_title != mouseDesignatedObject) && HandleDeviceMoveAction(eventArguments, bUserInteractionStart, m_chart.m_title))
                    return true;
                // Check also that chart title(s) are taken into account
                #endregion

                #region LegendBoxXY
                var bScrollRelated = HandleHorizontalScrollBarsDeviceMove(eventArguments, bUserInteractionStart, mouseDesignatedObject);
                // Both scroll bar handlers are called before their results are combined, so the
                // vertical one runs even when the horizontal one already claimed the move.
                bool bScrollBarRelated = HandleVerticalScrollBarsDeviceMove(eventArguments, bUserInteractionStart, mouseDesignatedObject);
                if (bScrollRelated || bScrollBarRelated)
                    return true;

                // Legend boxes are checked from last to first, so later boxes take priority where
                // boxes overlap.
                if (m_listLegendBoxes != null && 0 < m_listLegendBoxes.Count)
                {
                    for (int i = m_listLegendBoxes.Count - 1;
                         0 <= i;
                         --i)
                    {
                        LegendBoxXY legendBox = m_listLegendBoxes[i];
                        if (legendBox != null)
                        {
                            // These two fields are cleared on every move for every box, including
                            // hidden ones, before the box is looked at further.
                            legendBox.m_seriesVisibleStateChanged = null;
                            legendBox.m_seriesTitleMouseStateChanged = null;
                            if (legendBox.m_bVisible
                                && legendBox.m_bUserInteraction
                                && (legendBox != mouseDesignatedObject))
                            {
                                var bChanged = false;
                                // Title highlighting walks every series and gives title hover
                                // precedence over the box's own handling.
                                if (legendBox.LegendBoxTitleStateUpdateEnabled())
                                {
                                    IList<SeriesBaseXY> listSeries = GetAll2DSeries();
                                    var bIsAnyTitleHighlighted = false;
                                    // The chart's update counter is set to -1 while highlights are
                                    // toggled and restored right after the loop. The value that
                                    // was in place before this pass is kept unchanged.
                                    var oldBeginEndCount = m_chart.m_iBeginEndUpdateCount;
                                    m_chart.m_iBeginEndUpdateCount = -1;
                                    legendBox.m_bHasInternallyHighlightedTitle = false;
                                    foreach (var so in listSeries)
                                    {
                                        // Each series is read through its LegendBoxObject view,
                                        // and only series whose m_lbmoOwner is a SeriesBaseXY take
                                        // part.
                                        var so2 = (LegendBoxObject) so;
                                        bool prevMover = false, newMover = false;
                                        var owner = so2.m_lbmoOwner as SeriesBaseXY;
                                        if (owner != null)
                                        {
                                            prevMover = owner.m_bMoveOverTitle;
                                            // At most one title is highlighted per box. Once a hit
                                            // is found, every remaining series is set
                                            // unhighlighted. With three series and the pointer on
                                            // the second, the first and third end up off and the
                                            // second on.
                                            if (!bIsAnyTitleHighlighted && so2.HandlePositionMoveTitle(pnMouseLocation.X, pnMouseLocation.Y, legendBox, this))
                                            {
                                                ((IHighlightingItemInt) owner).SetInternalHL(true);
                                                bChanged = true;
                                                bIsAnyTitleHighlighted = true;
                                            }
                                            else
                                            {
                                                ((IHighlightingItemInt) owner).SetInternalHL(false);
                                                // An unhighlighted series still marks the box as
                                                // changed when its hover flag moved, so a title the
                                                // pointer just left gets redrawn.
                                                if (prevMover != owner.m_bMoveOverTitle)
                                                    bChanged = true;
                                            }
                                            newMover = owner.m_bMoveOverTitle;
                                        }
                                        // The event fires only on a change of the hover flag. For
                                        // a series without a SeriesBaseXY owner both flags stay
                                        // false, so no event is raised for it.
                                        if (prevMover != newMover)
                                            RaiseSeriesTitleMouseOverOnOffEvent(newMover, owner);
                                    }
                                    m_chart.m_iBeginEndUpdateCount = oldBeginEndCount;
                                    if (bIsAnyTitleHighlighted)
                                    {
                                        //Remember old one
                                        legendBox.m_enumPrevState = legendBox.m_interactionState;
                                        legendBox.m_bHasInternallyHighlightedTitle = true;

                                        // The box becomes the moused object only if nothing else
                                        // holds that slot.
                                        if (m_mousedObject.Item == null)
                                        {
                                            m_mousedObject.Item = legendBox;
                                        }
                                        // A highlighted title ends the pass at once, so this box's
                                        // scroll bars and its own move handler are not consulted
                                        // on this move.
                                        return true;
                                    }
                                }
                                else if (legendBox.m_bHasInternallyHighlightedTitle
                                         && legendBox.m_interactionState == UserInteractiveObject.InteractionState.Idle)
                                {
                                    // Clearing Title HL
                                    foreach (var sc2 in GetAll2DSeries())
                                    {
                                        // With updates off and a title still marked as highlighted
                                        // on an idle box, every series highlight is cleared once
                                        // and the mark is reset. This does not repeat on later
                                        // moves.
                                        var sc = (LegendBoxObject) sc2;
                                        var owner = sc.m_lbmoOwner as SeriesBaseXY;
                                        if (owner != null)
                                        {
                                            ((IHighlightingItemInt) owner).SetInternalHL(false);
                                        }
                                    }
                                    legendBox.m_bHasInternallyHighlightedTitle = false;
                                }

                                // The box's scroll bars are tried before the box itself. Either
                                // success requests a redraw when a title changed. A title change
                                // with no other hit still counts as handled so that change gets
                                // drawn.
                                if (HandleDeviceMoveOnLegendBoxScrollBars(legendBox, eventArguments, bUserInteractionStart))
                                {
                                    if (bChanged) legendBox.m_bRefreshDraw = true;
                                    return true;
                                }
                                else if (HandleDeviceMoveAction(eventArguments, bUserInteractionStart, legendBox))
                                {
                                    if (bChanged) legendBox.m_bRefreshDraw = true;
                                    return true;
                                }
                                else if (bChanged)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
                #endregion

                #region Mouse over action for Map
                #region Map legend
                // The map legend annotation is made interactive only for the length of this call.
                // It is then made non-interactive and deselected again, and forced to Idle when it
                // declined the move.
                if (m_chart.m_annotationMapPowered != null) {
                    AnnotationMapPowered annotationMapPowered = m_chart.m_annotationMapPowered;
                    annotationMapPowered.m_bUserInteraction = true;
                    if (HandleDeviceMoveAction(eventArguments, bUserInteractionStart, annotationMapPowered))
                    {
                        annotationMapPowered.m_bUserInteraction = false;
                        annotationMapPowered.m_bSelected = false;
                        return true;
                    }
                    else
                    {
                        annotationMapPowered.m_bUserInteraction = false;
                        annotationMapPowered.m_bSelected = false;
                        annotationMapPowered.m_interactionState = UserInteractiveObject.InteractionState.Idle;
                    }
                }
                #endregion
                #endregion

                #region AxisXYBase
                // Y axes are tried before X axes, each in list order. The capacity of 20 only
                // presizes the list; more axes are still added.
                List<AxisXYBase> axesXYIB_candidates = new List<AxisXYBase>(20);
                axesXYIB_candidates.AddRange(m_listYAxes);
                axesXYIB_candidates.AddRange(m_listXAxes);

                for (int i = 0; i < axesXYIB_candidates.Count; i++)
                {
                    AxisXYBase axisXYBase = axesXYIB_candidates[i];
                    if (axisXYBase != null && axisXYBase.m_bVisible)
                    {
                        if (axisXYBase != mouseDesignatedObject
                            && HandleDeviceMoveAction(eventArguments, bUserInteractionStart, axisXYBase))
                        {
                            // A handled axis asks the map to refresh only when the axis reports an
                            // action in progress.
                            if (axisXYBase.m_enumMouseActionState != AxisXYBase.AxisAction.None && m_map != null)
                                m_map.m_bRefreshDrawData = true;
                            return true;
                        }
                    }
                }
                #endregion

                #region RenderBehindAxes annotations
                for (int i = nAnnotationCount - 1;
                     0 <= i;
                     --i)
                {
                    var annotationXY = m_chart.m_listDrawedAnnotations[i];
                    // This pass takes visible annotations with exactly one of the two behind flags
                    // set. Those with neither flag were handled in the front pass, and those with
                    // both wait for the background pass near the end.
                    if (annotationXY.m_bVisible && (annotationXY.m_bBehind != annotationXY.m_bRenderBehindAxes))
                    {
                        if (annotationXY != mouseDesignatedObject
                            && HandleDeviceMoveAction(eventArguments, false, annotationXY))
                            return true;
                    }
                }
                #endregion
                #region SeriesTitle
                // Series titles, then polygon series titles, then band titles are each walked from
                // last to first. Only entries with a related title take part, and the designated
                // object is skipped.
                var nCountSeriesTitles = m_listSeriesTitles.Count;
                for (int i = nCountSeriesTitles - 1;
                     0 <= i;
                     i--)
                {
                    if (m_listSeriesTitles[i].m_titleRelated != null)
                    {
                        var title = m_listSeriesTitles[i].m_titleRelated as TitleBase;
                        if (title.Visible
                            && title != mouseDesignatedObject
                            && HandleDeviceMoveAction(eventArguments, bUserInteractionStart, title))
                        {
                            return true;
                        }
                    }
                }
                #endregion

                #region SeriesPolygonTitles
                // Polygon series titles follow the same back-to-front rule as series titles.
                var nCountPolygonSeriesTitles = m_listPolygonSeriesTitles.Count;
                for (int i = nCountPolygonSeriesTitles - 1;
                     0 <= i;
                     i--)
                {
                    if (m_listPolygonSeriesTitles[i].m_titleRelated != null)
                    {
                        var title = m_listPolygonSeriesTitles[i].m_titleRelated as TitleBase;
                        if (title.Visible
                            && title != mouseDesignatedObject
                            && HandleDeviceMoveAction(eventArguments, bUserInteractionStart, title))
                        {
                            return true;
                        }
                    }
                }
                #endregion

                #region BandTitle
                // Band titles are last of the three title lists.
                var nBandTitlesCount = m_listBandTitles.Count;
                for (int i = nBandTitlesCount - 1;
                     0 <= i;
                     i--)
                {
                    if (m_listBandTitles[i].m_titleRelated != null)
                    {
                        var title = m_listBandTitles[i].m_titleRelated as TitleBase;
                        if (title.Visible
                            && title != mouseDesignatedObject
                            && HandleDeviceMoveAction(eventArguments, bUserInteractionStart, title))
                        {
                            return true;
                        }
                    }
                }
                #endregion

                #region YAxis Title and Units

                // A null Y-axis list gives a count of 0, so both loops below are skipped. Titles
                // of all axes are tried before any units.
                var yAxisCount = (m_listYAxes != null ? m_listYAxes.Count : 0);
                for (int i = yAxisCount - 1;
                     i >= 0;
                     --i)
                {
                    if (m_listYAxes[i] != null)
                    {
                        if (m_listYAxes[i].m_bVisible && m_listYAxes[i].m_title != null)
                        {
                            // An axis title must be visible and allow interaction, and its axis
                            // must be visible.
                            var title = m_listYAxes[i].m_title;
                            if (title.Visible && title.m_bUserInteraction
                                && title != mouseDesignatedObject
                                && HandleDeviceMoveAction(eventArguments, bUserInteractionStart, title))
                                return true;
                        }
                    }
                }

                // The units loop repeats the title checks, reading m_units instead of m_title.
                for (int i = yAxisCount - 1;
                     i >= 0;
                     --i)
                {
                    if (m_listYAxes[i] != null)
                    {
                        if (m_listYAxes[i].m_bVisible && m_listYAxes[i].m_units != null)
                        {
                            var title = m_listYAxes[i].m_units;
                            if (title.Visible && title.m_bUserInteraction
                                && title != mouseDesignatedObject
                                && HandleDeviceMoveAction(eventArguments, bUserInteractionStart, title))
                                return true;
                        }
                    }
                }

                #endregion
                #region XAxis Title and Units

                // X-axis titles and units follow the same pattern as the Y axes, after them, with
                // a null list again giving zero passes.
                int nXAxisCount = (m_listXAxes != null ? m_listXAxes.Count : 0);
                for (int i = nXAxisCount - 1;
                     i >= 0;
                     --i)
                {
                    if (m_listXAxes[i] != null)
                    {
                        if (m_listXAxes[i].m_bVisible && m_listXAxes[i].m_title != null)
                        {
                            var title = m_listXAxes[i].m_title;
                            if (title.Visible && title.m_bUserInteraction
                                && title != mouseDesignatedObject
                                && HandleDeviceMoveAction(eventArguments, bUserInteractionStart, title))
                                return true;
                        }
                    }
                }

                for (int i = nXAxisCount - 1;
                     i >= 0;
                     --i)
                {
                    if (m_listXAxes[i] != null)
                    {
                        if (m_listXAxes[i].m_bVisible && m_listXAxes[i].m_units != null)
                        {
                            var title = m_listXAxes[i].m_units;
                            if (title.Visible && title.m_bUserInteraction
                                && title != mouseDesignatedObject
                                && HandleDeviceMoveAction(eventArguments, bUserInteractionStart, title))
                                return true;
                        }
                    }
                }

                #endregion

                #region LineSeriesCursor
                // Front cursors have m_bBehind false. If the moused object is a cursor, only that
                // cursor is tried. Otherwise every front cursor is tried from first to last,
                // unlike the reverse order used elsewhere.
                if (m_mousedObject.Item is LineSeriesCursor)
                {
                    LineSeriesCursor lsc = m_mousedObject.Item as LineSeriesCursor;
                    if (lsc.Visible && lsc != mouseDesignatedObject
                        && lsc.m_bBehind == false
                        && HandleDeviceMoveAction(eventArguments, bUserInteractionStart, lsc)
                        )
                    {
                        return true;
                    }
                }
                else
                {
                    var listCursors = m_listCursors;
                    var count = listCursors != null ? listCursors.Count : 0;
                    for (var i = 0; i < count; i++)
                    {
                        // A null cursor list gives a count of 0, so the loop body never runs.
                        var cursor = m_listCursors[i];
                        if (cursor.Visible && cursor != mouseDesignatedObject
                            && cursor.m_bBehind == false
                            && HandleDeviceMoveAction(eventArguments, bUserInteractionStart, cursor))
                        {
                            return true;
                        }
                    }
                }
                #endregion

                #region Event Markers

                // Iterate backwards, so that topmost object has priority
                for (int i = m_listChartEventMarkers != null ? m_listChartEventMarkers.Count - 1 : -1; i >= 0; --i)
                {
                    // Chart-level markers are tried before any series marker. For each marker, the
                    // marker itself is offered the move before its label, and the label only when
                    // it exists and is visible.
                    if (m_listChartEventMarkers[i].Visible && m_listChartEventMarkers[i] != mouseDesignatedObject)
                    {
                        if (HandleDeviceMoveAction(eventArguments, bUserInteractionStart, m_listChartEventMarkers[i]))
                            return true;
                        if (m_listChartEventMarkers[i].m_label != null && m_listChartEventMarkers[i].m_label.Visible && HandleDeviceMoveAction(eventArguments, bUserInteractionStart, m_listChartEventMarkers[i].m_label))
                            return true;
                    }
                }

                // Series markers are scanned by series kind in a fixed order: digital line, lite
                // freeform, lite line, sample data block, line, stock stick and high-low series. A
                // null marker list yields -1 as start index, so no iteration occurs.
                foreach (var digitalLineSeries in m_listDigitalLineSeries)
                {
                    for (int i = digitalLineSeries.m_listSeriesEventMarkers != null ? digitalLineSeries.m_listSeriesEventMarkers.Count - 1 : -1; i >= 0; --i)
                    {
                        if (digitalLineSeries.m_listSeriesEventMarkers[i].Visible && digitalLineSeries.m_listSeriesEventMarkers[i] != mouseDesignatedObject)
                        {
                            if (HandleDeviceMoveAction(eventArguments, bUserInteractionStart, digitalLineSeries.m_listSeriesEventMarkers[i]))
                                return true;
                            if (digitalLineSeries.m_listSeriesEventMarkers[i].m_label != null && digitalLineSeries.m_listSeriesEventMarkers[i].m_label.Visible && HandleDeviceMoveAction(eventArguments, bUserInteractionStart, digitalLineSeries.m_listSeriesEventMarkers[i].m_label))
                                return true;
                        }
                    }
                }

                // Lite freeform line series use the same marker-then-label rule.
                foreach (var liteFreeformLineSeries in m_listLiteFreeformLineSeries)
                {
                    for (int i = liteFreeformLineSeries.m_listSeriesEventMarkers != null ? liteFreeformLineSeries.m_listSeriesEventMarkers.Count - 1 : -1; i >= 0; --i)
                    {
                        if (liteFreeformLineSeries.m_listSeriesEventMarkers[i].Visible && liteFreeformLineSeries.m_listSeriesEventMarkers[i] != mouseDesignatedObject)
                        {
                            if (HandleDeviceMoveAction(eventArguments, bUserInteractionStart, liteFreeformLineSeries.m_listSeriesEventMarkers[i]))
                                return true;
                            if (liteFreeformLineSeries.m_listSeriesEventMarkers[i].m_label != null && liteFreeformLineSeries.m_listSeriesEventMarkers[i].m_label.Visible && HandleDeviceMoveAction(eventArguments, bUserInteractionStart, liteFreeformLineSeries.m_listSeriesEventMarkers[i].m_label))
                                return true;
                        }
                    }
                }

                // The loop variable here is each lite line series, even though it reuses a
                // field-style name.
                foreach (var m_listLiteLineSeries in m_listLiteLineSeries)
                {
                    for (int i = m_listLiteLineSeries.m_listSeriesEventMarkers != null ? m_listLiteLineSeries.m_listSeriesEventMarkers.Count - 1 : -1; i >= 0; --i)
                    {
                        if (m_listLiteLineSeries.m_listSeriesEventMarkers[i].Visible && m_listLiteLineSeries.m_listSeriesEventMarkers[i] != mouseDesignatedObject)
                        {
                            if (HandleDeviceMoveAction(eventArguments, bUserInteractionStart, m_listLiteLineSeries.m_listSeriesEventMarkers[i]))
                                return true;
                            if (m_listLiteLineSeries.m_listSeriesEventMarkers[i].m_label != null && m_listLiteLineSeries.m_listSeriesEventMarkers[i].m_label.Visible && HandleDeviceMoveAction(eventArguments, bUserInteractionStart, m_listLiteLineSeries.m_listSeriesEventMarkers[i].m_label))
                                return true;
                        }
                    }
                }

                // Sample data block series markers follow the same back-to-front rule.
                foreach (var sampleDataBlockSeries in m_listSampleDataBlockSeries)
                {
                    for (int i = sampleDataBlockSeries.m_listSeriesEventMarkers != null ? sampleDataBlockSeries.m_listSeriesEventMarkers.Count - 1 : -1; i >= 0; --i)
                    {
                        if (sampleDataBlockSeries.m_listSeriesEventMarkers[i].Visible && sampleDataBlockSeries.m_listSeriesEventMarkers[i] != mouseDesignatedObject)
                        {
                            if (HandleDeviceMoveAction(eventArguments, bUserInteractionStart, sampleDataBlockSeries.m_listSeriesEventMarkers[i]))
                                return true;
                            if (sampleDataBlockSeries.m_listSeriesEventMarkers[i].m_label != null && sampleDataBlockSeries.m_listSeriesEventMarkers[i].m_label.Visible && HandleDeviceMoveAction(eventArguments, bUserInteractionStart, sampleDataBlockSeries.m_listSeriesEventMarkers[i].m_label))
                                return true;
                        }
                    }
                }
                // Markers of series from GetAllLineSeries are tried next, in the same way.
                foreach (var pointLineSeriesBase in GetAllLineSeries())
                {
                    for (int i = pointLineSeriesBase.m_listSeriesEventMarkers != null ? pointLineSeriesBase.m_listSeriesEventMarkers.Count - 1 : -1; i >= 0; --i)
                    {
                        if (pointLineSeriesBase.m_listSeriesEventMarkers[i].Visible && pointLineSeriesBase.m_listSeriesEventMarkers[i] != mouseDesignatedObject)
                        {
                            if (HandleDeviceMoveAction(eventArguments, bUserInteractionStart, pointLineSeriesBase.m_listSeriesEventMarkers[i]))
                                return true;
                            if (pointLineSeriesBase.m_listSeriesEventMarkers[i].m_label != null && pointLineSeriesBase.m_listSeriesEventMarkers[i].m_label.Visible && HandleDeviceMoveAction(eventArguments, bUserInteractionStart, pointLineSeriesBase.m_listSeriesEventMarkers[i].m_label))
                                return true;
                        }
                    }
                }

                // Stock stick series read their marker list without a null fallback, and the label
                // is offered whenever it exists, without testing its Visible flag.
                foreach (var stockSeries in m_listStockStickSeries)
                {
                    for (int i = stockSeries.m_listSeriesEventMarkers.Count - 1;
                         0 <= i;
                         --i)
                    {
                        if (stockSeries.m_listSeriesEventMarkers[i].Visible && stockSeries.m_listSeriesEventMarkers[i] != mouseDesignatedObject)
                        {
                            if (HandleDeviceMoveAction(eventArguments, bUserInteractionStart, stockSeries.m_listSeriesEventMarkers[i]))
                                return true;
                            if ((stockSeries.m_listSeriesEventMarkers[i].m_label != null) && HandleDeviceMoveAction(eventArguments, bUserInteractionStart, stockSeries.m_listSeriesEventMarkers[i].m_label))
                                return true;
                        }
                    }
                }

                // High-low series from GetAllHighLowSeries are the last marker source.
                foreach (var highLowSeriesBase in GetAllHighLowSeries())
                {
                    for (int i = highLowSeriesBase.m_listSeriesEventMarkers != null ? highLowSeriesBase.m_listSeriesEventMarkers.Count - 1 : -1; i >= 0; --i)
                    {
                        if (highLowSeriesBase.m_listSeriesEventMarkers[i].Visible && highLowSeriesBase.m_listSeriesEventMarkers[i] != mouseDesignatedObject)
                        {
                            if (HandleDeviceMoveAction(eventArguments, bUserInteractionStart, highLowSeriesBase.m_listSeriesEventMarkers[i]))
                                return true;
                            if (highLowSeriesBase.m_listSeriesEventMarkers[i].m_label != null && HandleDeviceMoveAction(eventArguments, bUserInteractionStart, highLowSeriesBase.m_listSeriesEventMarkers[i].m_label))
                                return true;
                        }
                    }
                }

                #endregion
            }
            #endregion

            #region Mouse over actions during mouse wheel zooming of view has been activated.

            // During a rectangle zoom the zoom state is reset to Idle first, so only the
            // computation below can set it again. Every path in this block returns true.
            if (ZoomPanState == ZoomPanState2D.Zooming)
            {
                m_zoomingInfo.ZoomState = ViewXY.ZoomState.Idle;
                switch (m_zoomPanOptions.m_rectangleZoomMode)
                {
                    // Both axes must pass their thresholds. With an X threshold of 10, a press at
                    // X 100 and the pointer now at X 105, the difference 5 is below 10, so nothing
                    // is drawn yet.
                    case RectangleZoomMode.HorizontalAndVertical:
                        //in case mouse has moved less than threshold value to the left we don't zoom
                        if (Math.Abs(m_pnMouseDownCoord.X - pnMouseLocation.X) < m_zoomPanOptions.m_rectangleZoomingThreshold.m_iX
                            //in case mouse has moved less than threshold value to the top we don't zoom either
                            || Math.Abs(m_pnMouseDownCoord.Y - pnMouseLocation.Y) < m_zoomPanOptions.m_rectangleZoomingThreshold.m_iY)
                            return true;
                        else goto default;

                    // Only horizontal travel is tested; vertical travel has no effect on starting
                    // a horizontal zoom.
                    case RectangleZoomMode.Horizontal:
                        if (Math.Abs(m_pnMouseDownCoord.X - pnMouseLocation.X) < m_zoomPanOptions.m_rectangleZoomingThreshold.m_iX)
                            return true;
                        else goto default;

                    // Only vertical travel is tested for a vertical zoom.
                    case RectangleZoomMode.Vertical:
                        if (Math.Abs(m_pnMouseDownCoord.Y - pnMouseLocation.Y) < m_zoomPanOptions.m_rectangleZoomingThreshold.m_iY)
                            return true;
                        else goto default;

                    case RectangleZoomMode.AboutXYZoomOrigin:
                    default:
                        // The corners are derived from the press point and the current point. If
                        // the state is still Idle afterwards, no rectangle is produced for this
                        // move.
                        CalculateZoomingInformation(m_pnMouseDownCoord.X, m_pnMouseDownCoord.Y, pnMouseLocation.X, pnMouseLocation.Y);
                        if (m_zoomingInfo.ZoomState == ViewXY.ZoomState.Idle)
                            return true;
                        //get the latest method feedback values
                        int nMinX = m_zoomingInfo.MinX;
                        int nMaxX = m_zoomingInfo.MaxX;
                        int nMinY = m_zoomingInfo.MinY;
                        int nMaxY = m_zoomingInfo.MaxY;

                        // The latest pointer position is kept for the zoom that follows on
                        // release.
                        m_pointMouseZoomCurrent.X = pnMouseLocation.X;
                        m_pointMouseZoomCurrent.Y = pnMouseLocation.Y;

                        //Zooming out
                        if ((m_zoomPanOptions.m_rightToLeftZoomAction != RightToLeftZoomActionXY.RectangleZoomIn)
                            && m_zoomingInfo.ZoomState == ViewXY.ZoomState.ZoomingOut)
                        {
                            PointFloat[] pntCross = new PointFloat[]
                            {
                                new PointFloat(nMinX, nMinY),
                                new PointFloat(nMaxX, nMaxY),
                                new PointFloat(nMinX, nMaxY),
                                new PointFloat(nMaxX, nMinY)
                            };
                            PointFloat[] pntRect = new PointFloat[]
                            {
                                new PointFloat(nMinX, nMinY),
                                new PointFloat(nMaxX, nMinY),
                                new PointFloat(nMaxX, nMaxY),
                                new PointFloat(nMinX, nMaxY),
                                new PointFloat(nMinX, nMinY)
                            };
                            // Both shapes reuse their draw data through ref and take every style
                            // value from the zoom-out line settings.
                            m_chart.m_rd.MakeLineDrawData(LineDrawDataType.Undefined, ref m_ddZoomRectCross, pntCross,
                                                          true, (float) m_zoomPanOptions.m_zoomOutRectLine.m_dWidth,
                                                          (LinePattern) m_zoomPanOptions.m_zoomOutRectLine.m_enumPattern,
                                                          m_zoomPanOptions.m_zoomOutRectLine.m_iPatternScale,
                                                          (LineAntialias) m_zoomPanOptions.m_zoomOutRectLine.m_enumAntiAliasing,
                                                          m_zoomPanOptions.m_zoomOutRectLine.m_color.ToArgb(), m_zoomPanOptions.m_zoomOutRectLine.m_enumJointMitering,
                                                          true, false);
                            m_chart.m_rd.MakeLineDrawData(LineDrawDataType.Undefined, ref m_ddZoomRect, pntRect, false,
                                                          (float) m_zoomPanOptions.m_zoomOutRectLine.m_dWidth,
                                                          (LinePattern) m_zoomPanOptions.m_zoomOutRectLine.m_enumPattern,
                                                          m_zoomPanOptions.m_zoomOutRectLine.m_iPatternScale,
                                                          (LineAntialias) m_zoomPanOptions.m_zoomOutRectLine.m_enumAntiAliasing,
                                                          m_zoomPanOptions.m_zoomOutRectLine.m_color.ToArgb(), m_zoomPanOptions.m_zoomOutRectLine.m_enumJointMitering,
                                                          true, false);
                            // Zooming out clears the zoom-in rectangle. With corners (10,20) and
                            // (110,80) the zoom-out rectangle starts at X 10, Y 20 with width 100
                            // and height 60.
                            m_rectZoom = RectangleRD.Empty;
                            m_rectZoomOut = new RectangleRD(pntRect[0].X, Math.Min(pntCross[0].Y, pntCross[1].Y),
                                                            pntCross[1].X - pntCross[0].X,
                                                            Math.Abs(pntCross[1].Y - pntCross[0].Y));
                        }
                            //Zooming in
                        else
                        {
                            // Zooming in clears the zoom-out rectangle first.
                            m_rectZoomOut = RectangleRD.Empty;
                            // A zero-height region is dropped unless the Y axes are layered. Both
                            // rectangles are then left empty and the move is consumed.
                            if (nMinY == nMaxY && m_axisLayout.m_YAxesLayout != YAxesLayout.Layered)
                            {
                                // Just return because division by zero results empty zooming rectangle bottom line.
                                // This happens when a region smaller than one pixel is zoomed.
                                m_rectZoom = RectangleRD.Empty;
                                m_rectZoomOut = RectangleRD.Empty;
                                return true; // Dont do anything - have to return here.
                            }
                            else
                            {
                                // Corners (10,20) and (110,80) give a rectangle at X 10, Y 20, 100
                                // wide and 60 high. The previous draw data is disposed before new
                                // border data replaces it.
                                m_rectZoom = new RectangleRD(nMinX, nMinY, nMaxX - nMinX, nMaxY - nMinY);
                                if (m_ddZoomRect != null)
                                {
                                    m_ddZoomRect.Dispose();
                                }
                                m_ddZoomRect = m_chart.m_rd.MakeBorderRectDrawData(m_rectZoom, false,
                                                                                   (float)
                                                                                   m_zoomPanOptions.m_zoomRectLine
                                                                                       .m_dWidth,
                                                                                   (LinePattern)
                                                                                   m_zoomPanOptions.m_zoomRectLine
                                                                                       .m_enumPattern,
                                                                                   m_zoomPanOptions.m_zoomRectLine
                                                                                       .m_iPatternScale,
                                                                                   (LineAntialias)
                                                                                   m_zoomPanOptions.m_zoomRectLine
                                                                                       .m_enumAntiAliasing,
                                                                                   m_zoomPanOptions.m_zoomRectLine
                                                                                       .m_color.ToArgb(),
                                                                                   m_zoomPanOptions.m_zoomRectLine
                                                                                       .m_enumJointMitering);
                            }
                        }
                        ((IChartNodeInt) m_chart).ChildPropertyChanged(this, this, 0, "");
                        // The chart is notified of the change above, and the move ends here as
                        // handled.
                        return true;
                }
            }
            #endregion

            #region Mouse over actions when scale translation(when mouse panning) has been activated.

            // The pan offset is start minus current on X but current minus start on Y. A start of
            // (200,150) with the pointer at (180,160) gives 20 and 10.
            if (ZoomPanState == ZoomPanState2D.Panning)
            {
                //do scale translation
                int iDiffX = m_pointPanStart.X - pnMouseLocation.X;
                int iDiffY = pnMouseLocation.Y - m_pointPanStart.Y;

                // check if movements are positive (ignore signs)
                int iDiffX2 = iDiffX;
                if (iDiffX < 0)
                    iDiffX2 = -iDiffX;
                int iDiffY2 = iDiffY;
                if (iDiffY < 0)
                    iDiffY2 = -iDiffY;

                // Once either offset reaches the threshold, the flag stays set, so later small
                // moves keep panning. With a threshold of 15, the 20 above passes while the 10
                // alone would not.
                if (m_bPanThresholdExceeded || iDiffX2 >= m_zoomPanOptions.m_iMousePanThreshold || iDiffY2 >= m_zoomPanOptions.m_iMousePanThreshold)
                {
                    m_bPanThresholdExceeded = true;
                    // Copies of the axis lists are passed to DoPan, and a null list stays null.
                    var listXAxes = m_listXAxes != null ? new List<AxisX>(m_listXAxes) : null;
                    var listYAxes = m_listYAxes != null ? new List<AxisY>(m_listYAxes) : null;
                    DoPan(iDiffX, iDiffY, listXAxes, listYAxes, false);

                    if (m_map != null)
                    {
                        // The map pans on the axes that the pan direction allows, using the
                        // current pointer coordinates.
                        bool bScrollX = m_zoomPanOptions.m_panDirection == PanDirection.Both ||
                                           m_zoomPanOptions.m_panDirection == PanDirection.Horizontal;

                        bool bScrollY = m_zoomPanOptions.m_panDirection == PanDirection.Both ||
                                         m_zoomPanOptions.m_panDirection == PanDirection.Vertical;

                        m_map.Pan(pnMouseLocation.X, bScrollX, pnMouseLocation.Y, bScrollY);
                    }

                    // DoPan has already run when the before-panning event fires. Axis limits are
                    // committed and the Panned event raised only when that event left panning
                    // uncancelled.
                    FireBeforePanningEvent();
                    if (m_bCancelPanning == false)
                    {
                        SetAxisMinMaxAfterSuccessfullPan(); 
                        FirePannedEvent();
                    }

                    // The map's hovered item is cleared after any pan that passed the threshold,
                    // and the move counts as handled.
                    if (m_map != null)
                        m_map.m_mouseOverMapItem = null;
                    return true;
                }
            }
            #endregion

            #region Mouse over actions for late series HL
            // Reached when no earlier stage claimed the move, including a pan that has not yet
            // passed its threshold. Visible series are hit-tested in list order, and the
            // designated object counts as hit without being called again.
            var listSeriesToHL = GetHitTestSeries();
            bool bSomethingHighlighted = false;
            var listSeriesOfInterest = new List<SeriesBaseXY>(listSeriesToHL.Count);
            Band hitTestedAndResizableBand = null;
            SeriesBaseXY hitTestedSeriesCandidate = null;
            for (int i = 0; i < listSeriesToHL.Count; i++)
            {
                SeriesBaseXY sor = listSeriesToHL[i];
                if (sor.m_bVisible)
                {
                    if (sor == mouseDesignatedObject || HandleDeviceMoveAction(eventArguments, bUserInteractionStart, sor))
                    {
                        bSomethingHighlighted = true;
                        // The first hit series becomes the candidate and, if no object is
                        // designated, the designated one.
                        if (hitTestedSeriesCandidate == null)
                        {
                            hitTestedSeriesCandidate = sor;
                            if (mouseDesignatedObject == null)
                            {
                                mouseDesignatedObject = sor;
                            }
                        }
                        // The first band hit on its resize edge is recorded separately. Hit series
                        // that are neither of the two and not Idle are collected for resetting.
                        if (hitTestedAndResizableBand == null
                            && sor is Band && (sor as Band).m_bMouseOverResizeEdge)
                        {
                            hitTestedAndResizableBand = sor as Band;
                            if (mouseDesignatedObject == null)
                            {
                                mouseDesignatedObject = sor;
                            }
                        }
                        if (sor != hitTestedSeriesCandidate
                            && sor != hitTestedAndResizableBand
                            && sor.m_interactionState != UserInteractiveObject.InteractionState.Idle
                            )
                            listSeriesOfInterest.Add(sor);
                    }
                }
            }
            // A band resize edge takes priority over plain series hover.
            if (hitTestedAndResizableBand != null)
            {
                HandleBandResize(listSeriesOfInterest, hitTestedAndResizableBand, hitTestedSeriesCandidate, UserInteractiveObject.InteractionState.IdleOver);
                return true;
            }

            if (hitTestedSeriesCandidate != null)
            {
                // The candidate becomes the moused object only if that slot is empty. Collected
                // series other than the previous moused object are set back to idle.
                if (m_mousedObject.Item == null)
                    m_mousedObject.Item = hitTestedSeriesCandidate;
                foreach (var sor in listSeriesOfInterest)
                {
                    if (sor != m_prevMousedObject)
                        ViewBase.SetInteractiveObjectToIdle(sor);
                }
                // A candidate that lost the moused slot to another object is forced to Idle, so
                // only one series stays highlighted.
                if (hitTestedSeriesCandidate != m_mousedObject.Item)
                    hitTestedSeriesCandidate.m_interactionState = UserInteractiveObject.InteractionState.Idle;
                return true;
            }
            if (bSomethingHighlighted)
                return true;
            #endregion

            #region LineSeriesCursor
            // Cursors drawn behind the series are tried only after series hit-testing, with the
            // same single-cursor versus full-list rule as the front cursors.
            if (m_mousedObject.Item is LineSeriesCursor)
            {
                LineSeriesCursor lsc = m_mousedObject.Item as LineSeriesCursor;
                if (lsc.Visible && lsc != mouseDesignatedObject
                    && lsc.m_bBehind == true
                    && HandleDeviceMoveAction(eventArguments, bUserInteractionStart, lsc)
                    )
                {
                    return true;
                }
            }
            else
            {
                var listCursors = m_listCursors;
                var count = listCursors != null ? listCursors.Count : 0;
                for (var i = 0; i < count; i++)
                {
                    var cursor = listCursors[i];
                    if (cursor.Visible
                        && cursor != mouseDesignatedObject
                        && cursor.m_bBehind == true
                        && HandleDeviceMoveAction(eventArguments, bUserInteractionStart, cursor))
                    {
                        return true;
                    }
                }
            }
            #endregion

            #region Background annotations
            // Annotations with both behind flags set are the last objects offered the move, again
            // from last to first.
            for (int i = nAnnotationCount - 1;
                 0 <= i;
                 --i)
            {
                var annotationXY = m_chart.m_listDrawedAnnotations[i];

                if (annotationXY.m_bVisible && annotationXY.m_bBehind && annotationXY.m_bRenderBehindAxes)
                {
                    if (annotationXY != mouseDesignatedObject && HandleDeviceMoveAction(eventArguments, bUserInteractionStart, annotationXY))
                        return true;
                }
            }
            #endregion

            // The hovered map item is saved before the lookup so the change can be detected. A
            // different item gets an off event for the old item and an on event for the new one, a
            // first item gets only an on event, and a vanished item gets only an off event.
            MapItem prevMouseOverMapItem = (m_map != null ? m_map.m_mouseOverMapItem : null);
            bool retVal = GetItemUnderMouse(eventArguments);
            if (m_map != null)
            {
                if (m_map.m_mouseOverMapItem != null)
                {
                    if (prevMouseOverMapItem != null && prevMouseOverMapItem != m_map.m_mouseOverMapItem)
                    {
                        m_map.OnMouseOverOffMapItem(prevMouseOverMapItem, m_map.m_iMouseOverMapItemLayer);
                        m_map.OnMouseOverOnMapItem(m_map.m_mouseOverMapItem, m_map.m_iMouseOverMapItemLayer);
                        return retVal;
                    }
                    else if (prevMouseOverMapItem == null)
                    {
                        m_map.OnMouseOverOnMapItem(m_map.m_mouseOverMapItem, m_map.m_iMouseOverMapItemLayer);
                        return retVal;
                    }
                }
                else if (prevMouseOverMapItem != null)
                {
                    m_map.OnMouseOverOffMapItem(prevMouseOverMapItem, m_map.m_iMouseOverMapItemLayer);
                }
            }
            // A hovered item that stayed the same raises no map event, and the lookup's result is
            // returned in every case.
            return retVal;
        }

        #endregion
    }
}

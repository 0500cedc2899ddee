/*
 * Routes pointer movement and wheel input inside a 3D chart view to the interactive objects the
 * view owns, and keeps the view's child ownership and cached collection counts in step.
 * UserInteractiveDeviceMoved builds a pick ray for the pointer, then offers the move to a fixed
 * priority chain of objects and stops at the first that handles it. WheelScrolled gives an axis
 * line under the pointer first claim on wheel pan or zoom, done by ScrollBarWheelPanForAxis and
 * WheelZoomForAxis. Both methods keep the current object in m_mousedObject so the next event
 * reaches it first. SetSubNodeOwners and Initialize3DTypeSeriesCounts share the cached mesh,
 * volume and rectangle counts.
 */
namespace ElvaRo.WPF.ChartingMVVM.Views.View3D
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using System.Windows.Media.Media3D;
    using System.Windows;
    using System.Windows.Interop;
    using SharpDX;
    using SharpDX.Direct3D9;
    using ElvaRo.WPF.ChartingMVVM.Titles;
    using ElvaRo.WPF.ChartingMVVM.Annotations;
    using ElvaRo.RenderingDefinitions;
    using ElvaRo.WPF.ChartingMVVM.TypeConverters;
    using ElvaRo.WPF.ChartingMVVM.Axes;
    using ElvaRo.WPF.ChartingMVVM.Series3D;

    public partial class View3D : View3DBase
    {
        #region Public methods

        /// <summary>
        /// Returns true when some object in this view consumed the move. Objects are tried in a
        /// fixed order: the previously active object, chart title, scroll bars, legend box,
        /// annotations, the object hit by the pick ray, series, mesh models, volume models, axis
        /// titles, walls and rectangles. The first that handles the move ends the search.
        /// </summary>
        protected override bool UserInteractiveDeviceMoved(UserInteractiveDeviceEventArgs eventArguments,
            UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            // Without a chart or an owner nothing is hit-tested, and the move is reported as
            // unhandled.
            if (chart == null || m_owner == null)
            {
                return false;
            }
            // Captured before any handler runs and passed on unchanged to the handlers below, so
            // each of them learns whether the pointer was outside the graph at the start of this
            // event.
            bool bScreenWasOutsideOfGraph = !m_bUserInteractiveDeviceIsOverGraph;
            // The pointer position comes from the chart's stored event coordinate, not from
            // eventArguments, and is truncated to whole pixels. The same x and y are used later
            // for the legend title hit tests.
            Double2 mouseLocation = m_chart.m_d2UserInteractiveDeviceEventCoord;
            int x = (int)mouseLocation.X;
            int y = (int)mouseLocation.Y;
            // The pick ray is stored in m_pickRay before the base call, so it already matches this
            // pointer position when FindObjectUnderMouseCursor is called further down.
            m_pickRay = CreatePickRay(new SharpDX.Vector2(x, y));
            /// First check the base class.
            /// NOTE: Pointerevents are not triggered to other elements if scaling / panning is ongoing, in order to not animate them.
            if (base.UserInteractiveDeviceMoved(eventArguments, eventType, chart))
            {
                // The base handled the move, yet this returns false, and no child object of this
                // view receives it.
                return false;
            }
            // Holds the previously active object once it has been offered this move. Every later
            // stage skips it, so the same move is not delivered to it twice through those stages.
            UserInteractiveObject eventPublishedToUIObject = null;
            List<SeriesBase3D> listAll3DSeries = null;

            // First check object that has some highlight still on.
            UserInteractiveObject uiObjectPrev = m_mousedObject.Item as UserInteractiveObject;
            // m_mousedObject.Item persists between events. An object in any state other than
            // IdleOver, Idle or Release gets the move before any hit test runs, and it receives
            // PositionOverStatus.Unknown instead of a hit result.
            if (uiObjectPrev != null)
            {
                if (uiObjectPrev.m_interactionState != UserInteractiveObject.InteractionState.IdleOver &&
                    uiObjectPrev.m_interactionState != UserInteractiveObject.InteractionState.Idle &&
                    uiObjectPrev.m_interactionState != UserInteractiveObject.InteractionState.Release)
                {
                    eventPublishedToUIObject = uiObjectPrev;
                    bool bEventHandled = false;
                    // Axes, walls, series, mesh models and volume models take the overload that
                    // carries the event type and an over-status. Any other object type uses the
                    // overload with a bool, passing false here instead of
                    // bScreenWasOutsideOfGraph.
                    if (uiObjectPrev is Axis3DBase)
                    {
                        bEventHandled = HandleDeviceMoveAction(eventArguments, eventType, uiObjectPrev, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown);
                    }
                    else if (uiObjectPrev is WallBase)
                    {
                        bEventHandled = HandleDeviceMoveAction(eventArguments, eventType, uiObjectPrev, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown);
                    }
                    else if (uiObjectPrev is SeriesBase3D)
                    {
                        bEventHandled = HandleDeviceMoveAction(eventArguments, eventType, uiObjectPrev, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown);
                    }
                    else if (uiObjectPrev is MeshModel)
                    {
                        bEventHandled = HandleDeviceMoveAction(eventArguments, eventType, uiObjectPrev, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown);
                    }
                    else if (uiObjectPrev is VolumeModel)
                    {
                        bEventHandled = HandleDeviceMoveAction(eventArguments, eventType, uiObjectPrev, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown);
                    }
                    else
                    {
                        bEventHandled = HandleDeviceMoveAction(eventArguments, false, uiObjectPrev);
                    }
                    // If the active object declines, it is dropped from m_mousedObject and the
                    // search continues in the normal order.
                    if (bEventHandled)
                    {
                        return true;
                    }
                    else
                    {
                        // No need to go to idleState, since that is done already in above.
                        m_mousedObject.Item = null;
                    }
                }
                else if (uiObjectPrev.m_interactionState == UserInteractiveObject.InteractionState.Idle)
                {
                    // An Idle object is forgotten. IdleOver and Release objects stay in
                    // m_mousedObject but do not get first claim.
                    m_mousedObject.Item = null;
                }
            }

            // 2D chart title.
            if (m_chart.m_title.m_bVisible &&
                m_chart.m_title.m_bUserInteraction &&
                eventPublishedToUIObject != m_chart.m_title &&
                HandleDeviceMoveAction(eventArguments, bScreenWasOutsideOfGraph, m_chart.m_title))
            {
                // The chart title is skipped when it is hidden, not interactive, or already
                // offered the move as the active object. A title that handles the move ends the
                // search before scroll bars and every 3D object.
                return true;
            }

            // Scroll bars.
            if (HandleHorizontalScrollBarsDeviceMove(eventArguments, bScreenWasOutsideOfGraph, eventPublishedToUIObject))
            {
                return true;
            }
            // Vertical scroll bars are tried only when no horizontal scroll bar took the move.
            // Both are given eventPublishedToUIObject as well.
            if (HandleVerticalScrollBarsDeviceMove(eventArguments, bScreenWasOutsideOfGraph, eventPublishedToUIObject))
            {
                return true;
            }

            // Legend box item series.
            listAll3DSeries = GetAll3DSeries();
            // The series list is fetched once and reused by the legend title loops and by the
            // series stage below, even when there is no legend box.
            if (m_legendBox3D != null)
            {
                // mtxgb and mtxgc are set to null on every move that reaches this stage, whether
                // or not the legend box is visible or interactive.
                m_legendBox3D.mtxgb = null;
                m_legendBox3D.mtxgc = null;
                // The rest of the legend handling runs only for a visible, interactive legend box
                // that was not already offered the move as the active object.
                if (m_legendBox3D.m_bVisible && m_legendBox3D.m_bUserInteraction && m_legendBox3D != eventPublishedToUIObject)
                {
                    // Becomes true when a series' legend title highlight changed on this move.
                    // Even if nothing else then handles the move, a change makes the method return
                    // true.
                    bool bItemStateChange = false;
                    // Title hit testing and highlighting happen only while
                    // LegendBoxTitleStateUpdateEnabled returns true.
                    if (m_legendBox3D.LegendBoxTitleStateUpdateEnabled())
                    {
                        // Once one title is hit, bEventHandled keeps later series from being
                        // hit-tested. At most one title is highlighted per move and all the others
                        // are switched off. With overlapping entries, the earlier series in
                        // GetAll3DSeries order wins.
                        bool bEventHandled = false;
                        // mtxgn starts each pass as false and is set true only when a title was
                        // hit.
                        m_legendBox3D.mtxgn = false;
                        // Title highlighting, before eventhandling.
                        foreach (SeriesBase3D series in listAll3DSeries)
                        {
                            // Each series is used as its own legend object. m_obj is cast back to
                            // a series, and when that cast yields null, the entry is neither
                            // tested nor changed.
                            LegendBoxObject legObject = series;
                            bool bIsHighlighted = false;
                            bool bIsHighlightedNext = false;
                            SeriesBase3D serie = legObject.m_obj as SeriesBase3D;
                            if (serie != null)
                            {
                                // m_bMoveOverTitle is sampled before and after the highlight
                                // calls. A difference between the two samples is what triggers
                                // LegendBoxItemTitleMouseOver.
                                bIsHighlighted = serie.m_bMoveOverTitle;
                                IHighlightingItemInt iInt2D = serie as IHighlightingItemInt;
                                // A hit sets both the hover highlight and the permanent highlight.
                                // It always counts as a state change, even when the title was
                                // already highlighted.
                                if (!bEventHandled && legObject.IsOverOnMove(x, y, m_legendBox3D, this))
                                {
                                    if (legObject is IHighlightingItemInt)
                                    {
                                        (legObject as IHighlightingItemInt).SetLegendBoxHighlight(true);
                                    }
                                    if (iInt2D != null)
                                    {
                                        iInt2D.SetLegendBoxPermanentHighlight(true);
                                    }
                                    bItemStateChange = true;
                                    bEventHandled = true;
                                }
                                else
                                {
                                    if (legObject is IHighlightingItemInt)
                                    {
                                        (legObject as IHighlightingItemInt).SetLegendBoxHighlight(false);
                                    }
                                    if (iInt2D != null)
                                    {
                                        iInt2D.SetLegendBoxPermanentHighlight(false);
                                    }
                                    // A miss counts as a state change only when the clearing calls
                                    // actually flipped m_bMoveOverTitle.
                                    if (bIsHighlighted != serie.m_bMoveOverTitle)
                                    {
                                        bItemStateChange = true;
                                    }
                                }
                                bIsHighlightedNext = serie.m_bMoveOverTitle;
                            }
                            // Example: if the clearing calls turned m_bMoveOverTitle from true to
                            // false, then true != false and LegendBoxItemTitleMouseOver(false,
                            // serie) is called. When the flag did not change, no call is made.
                            if (bIsHighlighted != bIsHighlightedNext)
                            {
                                LegendBoxItemTitleMouseOver(bIsHighlightedNext, serie);
                            }
                        }
                        if (bEventHandled)
                        {
                            // On a title hit, the legend box records its current state in
                            // m_enumPrevState. It claims m_mousedObject only if nothing holds it,
                            // requests a redraw and ends the search, so its scroll bars and body
                            // do not see this move.
                            m_legendBox3D.m_enumPrevState = m_legendBox3D.m_interactionState;
                            m_legendBox3D.mtxgn = true;

                            if (m_mousedObject.Item == null)
                            {
                                m_mousedObject.Item = m_legendBox3D;
                            }

                            m_legendBox3D.m_bRefreshDraw = true;

                            return true;
                        }
                    }
                    // The block above resets mtxgn and returns whenever it sets it, so here mtxgn
                    // is normally still true only from an earlier move. In that case, with the
                    // legend box Idle, every series' permanent legend highlight is turned off and
                    // the flag is reset.
                    if (m_legendBox3D.mtxgn && m_legendBox3D.m_interactionState == UserInteractiveObject.InteractionState.Idle)
                    {
                        foreach (SeriesBase3D series in listAll3DSeries)
                        {
                            LegendBoxObject legObject = series;
                            SeriesBase3D serie = legObject.m_obj as SeriesBase3D;
                            if (serie != null)
                            {
                                IHighlightingItemInt iInt2D = serie;
                                if (iInt2D != null)
                                {
                                    iInt2D.SetLegendBoxPermanentHighlight(false);
                                }
                            }
                        }
                        m_legendBox3D.mtxgn = false;
                    }
                    // Legend box scroll bars are tried before the legend box itself. A pending
                    // title state change only adds a redraw request to whichever of the two
                    // handles the move.
                    if (HandleDeviceMoveOnLegendBoxScrollBars(m_legendBox3D, eventArguments, bScreenWasOutsideOfGraph))
                    {
                        if (bItemStateChange)
                        {
                            m_legendBox3D.m_bRefreshDraw = true;
                        }
                        return true;
                    }
                    if (HandleDeviceMoveAction(eventArguments, bScreenWasOutsideOfGraph, m_legendBox3D))
                    {
                        if (bItemStateChange)
                        {
                            m_legendBox3D.m_bRefreshDraw = true;
                        }
                        return true;
                    }
                    else if (bItemStateChange)
                    {
                        // Nothing handled the move, but a title highlight changed, so the move is
                        // still reported as consumed. No annotation, series or other 3D object
                        // receives it.
                        return true;
                    }
                }
            }

            // Annotations.
            for (int i = m_listAnnotations.Count - 1; 0 <= i; i--)      // 0 <= Because Z-ordering!
            {
                // The first annotation that handles the move ends the search, so one later in the
                // list takes precedence over earlier ones at the same spot. Hidden annotations and
                // the active object are skipped.
                Annotation3D annotation = m_listAnnotations[i];
                if (annotation.Visible &&
                    annotation != eventPublishedToUIObject &&
                    HandleDeviceMoveAction(eventArguments, bScreenWasOutsideOfGraph, annotation))
                {
                    return true;
                }
            }

            // Check if the series is under the mouse, however test others first. So if any other object is over the given location it does not matter if this one is as well.
            UserInteractiveObject uiObjectOver = FindObjectUnderMouseCursor(eventArguments, m_pickRay) as UserInteractiveObject;
            // FindObjectUnderMouseCursor is given m_pickRay. Its result is cast with as, so a hit
            // that is not a UserInteractiveObject leaves uiObjectOver null, just like no hit.
            if (uiObjectOver != null)
            {
                // Unlike the loops below, this call does not skip eventPublishedToUIObject. An
                // active object that declined earlier can be offered the move again here when it
                // is under the pointer.
                if (HandleDeviceMoveAction(eventArguments, eventType, uiObjectOver, ElvaRo.Common.InternalEnums.PositionOverStatus.IsOver))
                {
                    // When the hit object takes the move, a different previously moused object is
                    // put back to idle through ViewBase.SetInteractiveObjectToIdle.
                    if (m_prevMousedObject != null && m_prevMousedObject != uiObjectOver)
                    {
                        ViewBase.SetInteractiveObjectToIdle(m_prevMousedObject as UserInteractiveObject);
                    }
                    return true;
                }
            }
            // Series.
            foreach (SeriesBase3D series in listAll3DSeries)
            {
                // Every visible series except the active one receives the move, with IsOver only
                // for the series found by the hit test and NotOver for the rest. A hit series that
                // declined above is offered the move a second time here.
                ElvaRo.Common.InternalEnums.PositionOverStatus handlingResult = ElvaRo.Common.InternalEnums.PositionOverStatus.NotOver;
                if (uiObjectOver == series)
                {
                    handlingResult = ElvaRo.Common.InternalEnums.PositionOverStatus.IsOver;
                }
                if (series.m_bVisible &&
                    series != eventPublishedToUIObject &&
                    HandleDeviceMoveAction(eventArguments, eventType, series, handlingResult))
                {
                    return true;
                }
            }
            // Mesh models.
            if (m_listMeshModels != null)
            {
                // Mesh models and then volume models follow the same IsOver/NotOver rule as
                // series. Either list may be null, in which case that stage is skipped.
                foreach (MeshModel series in m_listMeshModels)
                {
                    if (series.m_bVisible &&
                        series != eventPublishedToUIObject)
                    {
                        ElvaRo.Common.InternalEnums.PositionOverStatus handlingResult = ElvaRo.Common.InternalEnums.PositionOverStatus.NotOver;
                        if (uiObjectOver == series)
                        {
                            handlingResult = ElvaRo.Common.InternalEnums.PositionOverStatus.IsOver;
                        }
                        if (HandleDeviceMoveAction(eventArguments, eventType, series, handlingResult))
                        {
                            return true;
                        }
                    }
                }
            }
            // Volume models.
            if (m_listVolumeModels != null)
            {
                foreach (VolumeModel series in m_listVolumeModels)
                {
                    if (series.m_bVisible &&
                        series != eventPublishedToUIObject)
                    {
                        ElvaRo.Common.InternalEnums.PositionOverStatus handlingResult = ElvaRo.Common.InternalEnums.PositionOverStatus.NotOver;
                        if (uiObjectOver == series)
                        {
                            handlingResult = ElvaRo.Common.InternalEnums.PositionOverStatus.IsOver;
                        }
                        if (HandleDeviceMoveAction(eventArguments, eventType, series, handlingResult))
                        {
                            return true;
                        }
                    }
                }
            }
            // Axis title.
            foreach (AxisTitle3D titleFront in GetVisibleAndUserInputableTitles(eventPublishedToUIObject))
            {
                // Axis titles are not compared with the hit-test result and always get Unknown.
                // GetVisibleAndUserInputableTitles has already removed hidden, non-interactive and
                // active titles.
                ElvaRo.Common.InternalEnums.PositionOverStatus handlingResult = ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown;
                if (HandleDeviceMoveAction(eventArguments, eventType, titleFront, handlingResult))
                {
                    return true;
                }
            }
            // Walls.
            foreach (WallBase wall in GetWalls())
            {
                // Walls and then rectangles use the same IsOver/NotOver rule as series and are the
                // last objects offered the move.
                ElvaRo.Common.InternalEnums.PositionOverStatus handlingResult = ElvaRo.Common.InternalEnums.PositionOverStatus.NotOver;
                if (uiObjectOver == wall)
                {
                    handlingResult = ElvaRo.Common.InternalEnums.PositionOverStatus.IsOver;
                }
                if (wall.m_bVisible &&
                    wall != eventPublishedToUIObject &&
                    HandleDeviceMoveAction(eventArguments, eventType, wall, handlingResult))
                {
                    return true;
                }
            }
            // Rectangles.
            if (m_listRectangles != null)
            {
                foreach (Rectangle3D rect in m_listRectangles)
                {
                    ElvaRo.Common.InternalEnums.PositionOverStatus handlingResult = ElvaRo.Common.InternalEnums.PositionOverStatus.NotOver;
                    if (uiObjectOver == rect)
                    {
                        handlingResult = ElvaRo.Common.InternalEnums.PositionOverStatus.IsOver;
                    }
                    if (rect.m_bVisible &&
                        rect != eventPublishedToUIObject &&
                        HandleDeviceMoveAction(eventArguments, eventType, rect, handlingResult))
                    {
                        return true;
                    }
                }
            }

            // No object consumed the move. m_mousedObject may have been cleared above, so the next
            // move starts from the normal order.
            return false;
        }

        /// <summary>
        /// Gets the axis titles that are visible and whose user interaction is enabled.
        /// </summary>
        /// <returns>Axis title list.</returns>
        List<AxisTitle3D> GetVisibleAndUserInputableTitles(UserInteractiveObject uiObjectInEventPublish)
        {
            List<AxisTitle3D> list = new List<AxisTitle3D>(6);      // x, y, z primary, x, y, z secondary = 6!
            // Titles are collected in the fixed order primary X, Y, Z, then secondary X, Y, Z,
            // which is the order UserInteractiveDeviceMoved offers them the move. A title counts
            // only if its axis exists and is visible, and the title exists, is visible, allows
            // user interaction and is not the object passed in. With none qualifying, an empty
            // list is returned.
            if (m_XAxisPrimary3D != null &&
                m_XAxisPrimary3D.m_bVisible &&
                m_XAxisPrimary3D.Title != null)
            {
                AxisTitle3D title = m_XAxisPrimary3D.Title;
                if (title.m_bVisible &&
                    title.m_bUserInteraction &&
                    title != uiObjectInEventPublish)
                {
                    list.Add(title);
                }
            }
            if (m_YAxisPrimary3D != null &&
                m_YAxisPrimary3D.m_bVisible &&
                m_YAxisPrimary3D.Title != null)
            {
                AxisTitle3D title = m_YAxisPrimary3D.Title;
                if (title.m_bVisible &&
                    title.m_bUserInteraction &&
                    title != uiObjectInEventPublish)
                {
                    list.Add(title);
                }
            }
            if (m_ZAxisPrimary3D != null &&
                m_ZAxisPrimary3D.m_bVisible &&
                m_ZAxisPrimary3D.Title != null)
            {
                AxisTitle3D title = m_ZAxisPrimary3D.Title;
                if (title.m_bVisible &&
                    title.m_bUserInteraction &&
                    title != uiObjectInEventPublish)
                {
                    list.Add(title);
                }
            }

            if (m_XAxisSecondary3D != null &&
                m_XAxisSecondary3D.m_bVisible &&
                m_XAxisSecondary3D.Title != null)
            {
                AxisTitle3D title = m_XAxisSecondary3D.Title;
                if (title.m_bVisible &&
                    title.m_bUserInteraction &&
                    title != uiObjectInEventPublish)
                {
                    list.Add(title);
                }
            }
            if (m_YAxisSecondary3D != null &&
                m_YAxisSecondary3D.m_bVisible &&
                m_YAxisSecondary3D.Title != null)
            {
                AxisTitle3D title = m_YAxisSecondary3D.Title;
                if (title.m_bVisible &&
                    title.m_bUserInteraction &&
                    title != uiObjectInEventPublish)
                {
                    list.Add(title);
                }
            }
            if (m_ZAxisSecondary3D != null &&
                m_ZAxisSecondary3D.m_bVisible &&
                m_ZAxisSecondary3D.Title != null)
            {
                AxisTitle3D title = m_ZAxisSecondary3D.Title;
                if (title.m_bVisible &&
                    title.m_bUserInteraction &&
                    title != uiObjectInEventPublish)
                {
                    list.Add(title);
                }
            }
            return list;
        }

        /// <summary>
        /// Call series legend update.
        /// </summary>
        /// <param name="highlighted">Highlight state.</param>
        /// <param name="series">The series.</param>
        void LegendBoxItemTitleMouseOver(bool highlighted, SeriesBase3D series)
        {
            // Only called from inside the legend stage of UserInteractiveDeviceMoved, where
            // m_legendBox3D has been checked for null. A null series, from entries whose m_obj is
            // not a series, is ignored.
            if (series != null)
            {
                m_legendBox3D.invokeSeriesTitle(highlighted, series);
            }
        }

        /// <summary>
        /// Returns true when the wheel event was consumed. The order is: an axis line under the
        /// pointer when a wheel action is configured; then the base class if no object is active;
        /// then the active object, or the base class when that object is not in an interactive
        /// state.
        /// </summary>
        public override bool WheelScrolled(UserInteractiveDeviceEventArgs eventArguments, LightningChart chart)
        {
            if (chart == null)
            {
                return false;
            }
            // Computed once and passed to the active object's InteractiveDeviceStateChanged below.
            bool bScreenWasOutsideOfGraph = !m_bUserInteractiveDeviceIsOverGraph;
            ///
            /// Check other objects that may want to handle the wheel events. First axes, since they have higher priority.
            /// E.g. User mouse scrolling pans axis lines under the mouse.
            if (m_zoomPanOptions.m_mouseWheelAction != AxisWheelAction.None)
            {
                // The pick ray is rebuilt from the stored pointer coordinate only when a wheel
                // action is set. With None, m_pickRay keeps the ray from the last move.
                Double2 mouseLocation = m_chart.m_d2UserInteractiveDeviceEventCoord;
                int x = (int)mouseLocation.X;
                int y = (int)mouseLocation.Y;
                m_pickRay = CreatePickRay(new SharpDX.Vector2(x, y));
                UserInteractiveObject uiObjectOver = FindObjectUnderMouseCursor(eventArguments, m_pickRay) as UserInteractiveObject;
                if (uiObjectOver != null)
                {
                    if (uiObjectOver is Axis3DBase)
                    {
                        Axis3DBase axis = uiObjectOver as Axis3DBase;
                        float line = 0f;
                        // If the object is not an axis, or HitTestAxisLine fails for the ray, the
                        // axis handling is skipped and the general handling below runs.
                        if (axis.HitTestAxisLine(m_pickRay, out line))
                        {
                            // A positive Delta counts as the additive direction; zero and negative
                            // deltas both count as the other direction. An action value matched by
                            // none of the branches falls through to the general handling.
                            bool bWheelDirAddition = (0d < eventArguments.Delta) ? true : false;
                            if (m_zoomPanOptions.m_mouseWheelAction == AxisWheelAction.Pan)
                            {
                                // Each branch records the axis in m_mousedObject and returns true,
                                // even when the pan or zoom helper returned early because the axis
                                // does not allow it.
                                ScrollBarWheelPanForAxis(bWheelDirAddition, axis);
                                m_mousedObject.Item = axis;
                                return true;
                            }
                            else if (m_zoomPanOptions.m_mouseWheelAction == AxisWheelAction.PanAll)
                            {
                                // PanAll moves both the primary and the secondary axis of the hit
                                // axis's dimension, whichever of the two was hit.
                                if (axis is AxisX3D)
                                {
                                    ScrollBarWheelPanForAxis(bWheelDirAddition, m_XAxisPrimary3D);
                                    ScrollBarWheelPanForAxis(bWheelDirAddition, m_XAxisSecondary3D);
                                }
                                else if (axis is AxisY3D)
                                {
                                    ScrollBarWheelPanForAxis(bWheelDirAddition, m_YAxisPrimary3D);
                                    ScrollBarWheelPanForAxis(bWheelDirAddition, m_YAxisSecondary3D);
                                }
                                else if (axis is AxisZ3D)
                                {
                                    ScrollBarWheelPanForAxis(bWheelDirAddition, m_ZAxisPrimary3D);
                                    ScrollBarWheelPanForAxis(bWheelDirAddition, m_ZAxisSecondary3D);
                                }
                                m_mousedObject.Item = axis;
                                return true;
                            }
                            else if (m_zoomPanOptions.m_mouseWheelAction == AxisWheelAction.Zoom)
                            {
                                WheelZoomForAxis(bWheelDirAddition, axis, axis.RayToCoord(m_pickRay));
                                m_mousedObject.Item = axis;
                                return true;
                            }
                            else if (m_zoomPanOptions.m_mouseWheelAction == AxisWheelAction.ZoomAll)
                            {
                                // The coordinate under the pointer is taken from the hit axis once
                                // and used for both axes of that dimension.
                                double valueAt = axis.RayToCoord(m_pickRay);
                                if (axis is AxisX3D)
                                {
                                    WheelZoomForAxis(bWheelDirAddition, m_XAxisPrimary3D, valueAt);
                                    WheelZoomForAxis(bWheelDirAddition, m_XAxisSecondary3D, valueAt);
                                }
                                else if (axis is AxisY3D)
                                {
                                    WheelZoomForAxis(bWheelDirAddition, m_YAxisPrimary3D, valueAt);
                                    WheelZoomForAxis(bWheelDirAddition, m_YAxisSecondary3D, valueAt);
                                }
                                else if (axis is AxisZ3D)
                                {
                                    WheelZoomForAxis(bWheelDirAddition, m_ZAxisPrimary3D, valueAt);
                                    WheelZoomForAxis(bWheelDirAddition, m_ZAxisSecondary3D, valueAt);
                                }
                                m_mousedObject.Item = axis;
                                return true;
                            }
                        }
                    }
                }
            }
            ///
            /// Then other objects.
            if (m_activeMousedObject == null && base.WheelScrolled(eventArguments, chart))
            {
                // The base class gets the wheel here only while no object is active. An active
                // object is handled below first.
                return true;
            }
            ///
            /// Then check if current object wants to handle the mouse wheel events.
            if (!m_bRotationInProgress && m_activeMousedObject != null)
            {
                // When a rotation is in progress, or no object is active, this block is skipped
                // and the method returns false.
                UserInteractiveObject uiObjectCurrent = m_activeMousedObject;
                // An object in IdleOver or Idle does not take the wheel. The exception is an
                // Annotation3D with pin callout dragging enabled, which takes it in any state.
                bool bObjectHandlesWheel = (uiObjectCurrent.m_interactionState != UserInteractiveObject.InteractionState.IdleOver &&
                    uiObjectCurrent.m_interactionState != UserInteractiveObject.InteractionState.Idle);
                if (uiObjectCurrent is Annotation3D)
                {
                    bObjectHandlesWheel |= (uiObjectCurrent as Annotation3D).m_bPinCalloutDragEnabled;
                }
                if (bObjectHandlesWheel)
                {
                    // The object gets the wheel as a WheelScrolled event with Unknown over-status.
                    // It keeps the event only if it is not Idle afterwards, and then claims
                    // m_mousedObject when that is empty. An object that went Idle makes the method
                    // return false without trying the base class.
                    uiObjectCurrent.InteractiveDeviceStateChanged(eventArguments, UserInteractiveDeviceEventType.WheelScrolled, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown,
                        false, bScreenWasOutsideOfGraph, false);
                    if (uiObjectCurrent.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                    {
                        if (m_mousedObject.Item == null)
                        {
                            m_mousedObject.Item = uiObjectCurrent;
                        }
                        return true;
                    }
                }
                else
                {
                    /// Then other objects.
                    if (base.WheelScrolled(eventArguments, chart))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Handles the panning operation for the given axis when user scrolls the mouse wheel.
        /// </summary>
        /// <param name="isWheelDirectionAddition">Is mouse wheel direction positive or forward.</param>
        /// <param name="axis">Axis to handle.</param>
        void ScrollBarWheelPanForAxis(bool isWheelDirectionAddition, Axis3DBase axis)
        {
            // Nothing happens unless the axis allows both user interaction and mouse scrolling.
            if (axis.m_bUserInteraction == false ||
                axis.m_bAllowMouseScrolling == false)
            {
                return;
            }
            // A forward wheel shifts the range down by 1% of its width and a backward wheel shifts
            // it up; the width is kept. Example: minimum 0, maximum 50, forward gives range 50 and
            // value 0 - 0.5 = -0.5, so SetRange(-0.5, 49.5).
            int mult = (isWheelDirectionAddition ? -1 : 1);
            double minBefore = axis.m_dMinimum;
            double maxBefore = axis.m_dMaximum;
            double range = (axis.m_dMaximum - axis.m_dMinimum);
            double value = axis.m_dMinimum + mult * (range / 100.0);
            // m_iBeginEndUpdateCount is raised under m_renderingStateLock before the range change
            // and lowered afterwards. The counter therefore stays above its previous value through
            // SetRange and the restore step.
            lock (m_chart.m_renderingStateLock)
            {
                m_chart.m_iBeginEndUpdateCount++;
            }
            axis.SetRange(value, value + range);
            // The range from before the pan is handed to CheckAndRestoreAxisRangeOnPan after
            // SetRange has applied the shifted range.
            axis.CheckAndRestoreAxisRangeOnPan(minBefore, maxBefore);
            lock (m_chart.m_renderingStateLock)
            {
                m_chart.m_iBeginEndUpdateCount--;
            }
        }

        /// <summary>
        /// Wheel zooming for axis.
        /// </summary>
        /// <param name="isWheelDirectionAddition">Direction.</param>
        /// <param name="axis">Axis to zoom.</param>
        /// <param name="valueAt">Zooming is done on this value and keeps it in place.</param>
        void WheelZoomForAxis(bool isWheelDirectionAddition, Axis3DBase axis, double valueAt)
        {
            // Scaling needs both user interaction and mouse scaling enabled on the axis.
            if (axis.m_bUserInteraction == false ||
                axis.m_bAllowMouseScaling == false)
            {
                return;
            }
            double zoomFactor = m_zoomPanOptions.m_dZoomFactor;
            double magnitude = 0;
            // The view extent along the axis's dimension is used as the coordinate length: width
            // for X, height for Y, and depth for any other dimension.
            if (axis.m_dimension == AxisDimension3D.X)
            {
                magnitude = m_dimensions.m_dWidth;
            }
            else if (axis.m_dimension == AxisDimension3D.Y)
            {
                magnitude = m_dimensions.m_dHeight;
            }
            else
            {
                magnitude = m_dimensions.m_dDepth;
            }

            double magnitudeHalf = magnitude / 2;
            double start = 0;
            double end = 0;
            if (axis.m_scaleType == ScaleType.Linear)
            {
                // valueCenter is the signed offset of valueAt from the middle of the extent, as a
                // fraction of it. With magnitude 200 and valueAt 50, it is (100 - 50) / 200 =
                // 0.25.
                double valueCenter = (magnitudeHalf - valueAt) / magnitude;
                double origRange = (axis.m_dMaximum - axis.m_dMinimum);
                // The additive direction divides the range by the zoom factor and the other
                // multiplies it, so with a factor above 1 a forward wheel narrows the range.
                // Example: minimum 0, maximum 10, factor 2, forward gives deltaRange 5.
                double deltaRange = (isWheelDirectionAddition) ? origRange / zoomFactor : origRange * zoomFactor;
                double realStart = axis.CoordToAxisValue(valueAt, magnitude);
                // The new range, deltaRange wide, is placed around realStart, with (1 -
                // valueCenter) of it on one side and valueCenter on the other. Continuing the
                // example, if CoordToAxisValue returned 4, an unreversed axis gets start 0.25 and
                // end 5.25. A reversed axis gets start 7.75 and end 2.75.
                if (axis.m_bReversed)
                {
                    start = realStart + deltaRange * (1 - valueCenter);
                    end = realStart - deltaRange * valueCenter;
                }
                else
                {
                    start = realStart - deltaRange * (1 - valueCenter);
                    end = realStart + deltaRange * valueCenter;
                }
                // SetRange is bracketed by the same locked counter increment and decrement as in
                // ScrollBarWheelPanForAxis.
                lock (m_chart.m_renderingStateLock)
                {
                    m_chart.m_iBeginEndUpdateCount++;
                }
                axis.SetRange(start, end);
                lock (m_chart.m_renderingStateLock)
                {
                    m_chart.m_iBeginEndUpdateCount--;
                }
            }
            else
            {
                // For every scale type other than Linear, the zoom is done in view coordinates and
                // then converted. With magnitude 200, valueAt 50, factor 2 and a forward wheel:
                // range 0.5, magRange 100, startRange 50 - 0.75 * 100 = -25 and endRange 75. Both
                // ends are then passed through CoordToAxisValue.
                double valueCenter = (magnitudeHalf - valueAt) / magnitude;
                double range = (isWheelDirectionAddition) ? 1 / zoomFactor : zoomFactor;
                double magRange = magnitude * range;
                double startRange = valueAt - (1 - valueCenter) * magRange;
                double endRange = startRange + magRange;
                start = axis.CoordToAxisValue(startRange, magnitude);
                end = axis.CoordToAxisValue(endRange, magnitude);
                lock (m_chart.m_renderingStateLock)
                {
                    m_chart.m_iBeginEndUpdateCount++;
                }
                // A reversed axis gets the converted ends swapped, whereas the linear branch
                // mirrors the offsets around realStart instead.
                if (!axis.m_bReversed)
                {
                    axis.SetRange(start, end);
                }
                else
                {
                    axis.SetRange(end, start);
                }
                lock (m_chart.m_renderingStateLock)
                {
                    m_chart.m_iBeginEndUpdateCount--;
                }
            }
        }
        #endregion Public methods

        #region Serialization

        /// <summary>
        /// Runs through the serialization callback after this object is deserialized. It assigns
        /// new empty wall lists, zero vectors and new zoom points, sets the zoom box style and
        /// single-axis zoom plane to None, and creates a new FrameBoxHandler from m_frameBoxInt.
        /// m_movePointLast gets Double.MinValue on all three components instead of the zero point.
        /// </summary>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            m_listWallsSorted = new List<WallBase>();
            m_listWalls = new List<WallBase>();
            m_eZoomBoxStyle = ZoomBoxStyle.None;
            m_v3FrontTopLeft = new SharpDX.Vector3();
            m_v3BackBottomRight = new SharpDX.Vector3();
            m_zoomPlaneForSingleAxis = UserInteractiveDeviceButtonAction3D.None;
            m_movePointLast = new ElvaRo.WPF.ChartingMVVM.PointDouble3D(System.Double.MinValue, System.Double.MinValue, System.Double.MinValue);
            m_valueZoomStart = new ElvaRo.WPF.ChartingMVVM.PointDouble3D();
            m_valueZoomEnd = new ElvaRo.WPF.ChartingMVVM.PointDouble3D();
            _frameBoxHandler = new FrameBoxHandler(this, m_frameBoxInt);
            // All six wall fields must be non-null at this point, since each is added and then
            // dereferenced. The list order is bottom, top, left, right, back, front.
            m_listWalls.Add(m_wallBottom);
            m_listWalls.Add(m_wallTop);
            m_listWalls.Add(m_wallLeft);
            m_listWalls.Add(m_wallRight);
            m_listWalls.Add(m_wallBack);
            m_listWalls.Add(m_wallFront);
            // Each wall is given this view as its owner, in an order that differs from the list
            // above, with front before back.
            m_wallBottom.SetSubNodeOwners(this);
            m_wallTop.SetSubNodeOwners(this);
            m_wallLeft.SetSubNodeOwners(this);
            m_wallRight.SetSubNodeOwners(this);
            m_wallFront.SetSubNodeOwners(this);
            m_wallBack.SetSubNodeOwners(this);
        }

        #endregion Serialization

        #region Internals

        /// <summary>
        /// Initializes the 3D view. This method register objects to charting control or creates new objects for further initialization.  
        /// </summary>
        internal override bool SetSubNodeOwners(IChartNodeInt parentNode)
        {
            // Each child's result is OR-ed in, so the method returns true if the base or any child
            // reports a change. Null children and null list entries are skipped.
            bool isDefaultChanged = base.SetSubNodeOwners(parentNode);
            if (m_zoomPanOptions != null)
            {
                isDefaultChanged |= m_zoomPanOptions.SetSubNodeOwners(this);
            }
            if (m_XAxisPrimary3D != null)
            {
                isDefaultChanged |= m_XAxisPrimary3D.SetSubNodeOwners(this);
            }
            if (m_XAxisSecondary3D != null)
            {
                isDefaultChanged |= m_XAxisSecondary3D.SetSubNodeOwners(this);
            }
            if (m_YAxisPrimary3D != null)
            {
                isDefaultChanged |= m_YAxisPrimary3D.SetSubNodeOwners(this);
            }
            if (m_YAxisSecondary3D != null)
            {
                isDefaultChanged |= m_YAxisSecondary3D.SetSubNodeOwners(this);
            }
            if (m_ZAxisPrimary3D != null)
            {
                isDefaultChanged |= m_ZAxisPrimary3D.SetSubNodeOwners(this);
            }
            if (m_ZAxisSecondary3D != null)
            {
                isDefaultChanged |= m_ZAxisSecondary3D.SetSubNodeOwners(this);
            }
            if (m_wallBottom != null)
            {
                isDefaultChanged |= m_wallBottom.SetSubNodeOwners(this);
            }
            if (m_wallTop != null)
            {
                isDefaultChanged |= m_wallTop.SetSubNodeOwners(this);
            }
            if (m_wallLeft != null)
            {
                isDefaultChanged |= m_wallLeft.SetSubNodeOwners(this);
            }
            if (m_wallRight != null)
            {
                isDefaultChanged |= m_wallRight.SetSubNodeOwners(this);
            }
            if (m_wallFront != null)
            {
                isDefaultChanged |= m_wallFront.SetSubNodeOwners(this);
            }
            if (m_wallBack != null)
            {
                isDefaultChanged |= m_wallBack.SetSubNodeOwners(this);
            }
            if (_frameBoxHandler != null)
            {
                isDefaultChanged |= _frameBoxHandler.SetSubNodeOwners(this);
            }
            List<SeriesBase3D> series3DList = GetAll3DSeries();
            foreach (SeriesBase3D series3D in series3DList)
            {
                isDefaultChanged |= series3D.SetSubNodeOwners(this);
            }
            // A change in the number of mesh models, volume models or rectangles also counts as a
            // change. These cached counts are shared with Initialize3DTypeSeriesCounts, so
            // whichever method first sees a new count stores and reports it, and the other then
            // sees no difference.
            int modelCount = (m_listMeshModels != null ? m_listMeshModels.Count : 0);
            if (m_iMeshModelCount != modelCount)
            {
                isDefaultChanged = true;
                m_iMeshModelCount = modelCount;
            }
            if (m_listMeshModels != null)
            {
                foreach (MeshModel model in m_listMeshModels)
                {
                    if (model != null)
                    {
                        isDefaultChanged |= model.SetSubNodeOwners(this);
                    }
                }
            }
            modelCount = (m_listVolumeModels != null ? m_listVolumeModels.Count : 0);
            if (m_iVolumeModelCount != modelCount)
            {
                isDefaultChanged = true;
                m_iVolumeModelCount = modelCount;
            }
            if (m_listVolumeModels != null)
            {
                foreach (VolumeModel model in m_listVolumeModels)
                {
                    if (model != null)
                    {
                        isDefaultChanged |= model.SetSubNodeOwners(this);
                    }
                }
            }
            modelCount = (m_listRectangles != null ? m_listRectangles.Count : 0);
            if (m_iRectanglesCount != modelCount)
            {
                isDefaultChanged = true;
                m_iRectanglesCount = modelCount;
            }
            if (m_listRectangles != null)
            {
                foreach (Rectangle3D model in m_listRectangles)
                {
                    if (model != null)
                    {
                        isDefaultChanged |= model.SetSubNodeOwners(this);
                    }
                }
            }
            if (m_listAnnotations != null)
            {
                foreach (Annotation3D annotation3D in m_listAnnotations)
                {
                    if (annotation3D != null)
                    {
                        isDefaultChanged |= annotation3D.SetSubNodeOwners(this);
                    }
                }
            }
            if (m_listPolygons != null)
            {
                foreach (Polygon3D p in m_listPolygons)
                {
                    if (p != null)
                    {
                        isDefaultChanged |= p.SetSubNodeOwners(this);
                    }
                }
            }
            if (m_legendBox3D != null)
            {
                isDefaultChanged |= m_legendBox3D.SetSubNodeOwners(this);
            }

            // A changed series count frees legend box icon data when the legend box is visible,
            // then frees all series draw data and stores the new count. This step on its own does
            // not set the return value.
            int seriesCountCurrent = series3DList.Count;
            if (seriesCountCurrent != m_listPreviousSeriesCount)
            {
                if (m_legendBox3D != null && m_legendBox3D.m_bVisible)
                {
                    FreeAllLegendBoxIconData();
                    PendingFreeLegendBoxIconData();
                }
                FreeAllSeriesDrawData(false);
                m_listPreviousSeriesCount = seriesCountCurrent;
            }
            return isDefaultChanged;
        }
        #endregion Internals

        #region Lazy UI updates

        /// <summary>
        /// Are there new series to initialize.
        /// </summary>
        internal bool Initialize3DTypeSeriesCounts()
        {
            // Each list's count, with a null list counted as 0, is compared with its cached count;
            // a differing count is stored and makes the result true. Example: two cached bar
            // series and three in the list give true and cache 3, and the next call gives false
            // unless a list changes again.
            bool bInitializationNeeded = false;
            if (m_iBarSeriesCount != (m_listBarSeries3D != null ? m_listBarSeries3D.Count : 0))
            {
                bInitializationNeeded = true;
                m_iBarSeriesCount = (m_listBarSeries3D != null ? m_listBarSeries3D.Count : 0);
            }
            int n = (m_listPointLineSeries3D != null ? m_listPointLineSeries3D.Count : 0);
            if (m_iPointLineSeriesCount != n)
            {
                bInitializationNeeded = true;
                m_iPointLineSeriesCount = n;
            }
            n = m_listSurfaceGridSeries3D == null ? 0 : m_listSurfaceGridSeries3D.Count;
            if (m_iSurfaceGridSeriesCount != n)
            {
                bInitializationNeeded = true;
                m_iSurfaceGridSeriesCount = n;
            }
            n = m_listSurfaceMeshSeries3D == null ? 0 : m_listSurfaceMeshSeries3D.Count;
            if (m_iSurfaceMeshSeriesCount != n)
            {
                bInitializationNeeded = true;
                m_iSurfaceMeshSeriesCount = n;
            }
            n = m_listWaterfallSeries3D == null ? 0 : m_listWaterfallSeries3D.Count;
            if (m_iWaterfallSeriesCount != n)
            {
                bInitializationNeeded = true;
                m_iWaterfallSeriesCount = n;
            }
            // Annotation and light counts are tracked here but not in SetSubNodeOwners.
            n = m_listAnnotations == null ? 0 : m_listAnnotations.Count;
            if (m_iAnnotationCount != n)
            {
                bInitializationNeeded = true;
                m_iAnnotationCount = n;
            }
            int modelCount = (m_listMeshModels != null ? m_listMeshModels.Count : 0);
            if (m_iMeshModelCount != modelCount)
            {
                bInitializationNeeded = true;
                m_iMeshModelCount = modelCount;
            }
            int volModelCount = (m_listVolumeModels != null ? m_listVolumeModels.Count : 0);
            if (m_iVolumeModelCount != volModelCount)
            {
                bInitializationNeeded = true;
                m_iVolumeModelCount = volModelCount;
            }
            int recCount = (m_listRectangles != null ? m_listRectangles.Count : 0);
            if (m_iRectanglesCount != recCount)
            {
                bInitializationNeeded = true;
                m_iRectanglesCount = recCount;
            }
            int lightCount = (m_listLights != null ? m_listLights.Count : 0);
            if (m_iLightCount != lightCount)
            {
                bInitializationNeeded = true;
                m_iLightCount = lightCount;
            }
            return bInitializationNeeded;
        }
        #endregion Lazy UI updates

        #region Mouse Rotate, Pan

        /// <summary>
        /// The base call runs first. The switch then reads m_userInteractiveDeviceAction as it
        /// stands after that call, not the cameraAction parameter.
        /// </summary>
        internal override void StartPanZoom(int x, int y, UserInteractiveDeviceButtonAction3D cameraAction)
        {
            base.StartPanZoom(x, y, cameraAction);
            switch (m_userInteractiveDeviceAction)
            {
                // different cases is shown in order to easier understanding.
                case UserInteractiveDeviceButtonAction3D.Pan:
                // The starting ranges of two primary axes are saved in the A and B slots. Pan and
                // PanPrimaryXZ store primary X as A and primary Z as B.
                case UserInteractiveDeviceButtonAction3D.PanPrimaryXZ:
                {
                    m_rangePanOrZoomStartAMin = m_XAxisPrimary3D.m_dMinimum;
                    m_rangePanOrZoomStartAMax = m_XAxisPrimary3D.m_dMaximum;
                    m_rangePanOrZoomStartBMin = m_ZAxisPrimary3D.m_dMinimum;
                    m_rangePanOrZoomStartBMax = m_ZAxisPrimary3D.m_dMaximum;
                }
                break;

                // PanPrimaryXY stores primary X as A and primary Y as B. PanPrimaryYZ below stores
                // primary Y as A and primary Z as B.
                case UserInteractiveDeviceButtonAction3D.PanPrimaryXY:
                {
                    m_rangePanOrZoomStartAMin = m_XAxisPrimary3D.m_dMinimum;
                    m_rangePanOrZoomStartAMax = m_XAxisPrimary3D.m_dMaximum;
                    m_rangePanOrZoomStartBMin = m_YAxisPrimary3D.m_dMinimum;
                    m_rangePanOrZoomStartBMax = m_YAxisPrimary3D.m_dMaximum;
                }
                break;

                case UserInteractiveDeviceButtonAction3D.PanPrimaryYZ:
                {
                    m_rangePanOrZoomStartAMin = m_YAxisPrimary3D.m_dMinimum;
                    m_rangePanOrZoomStartAMax = m_YAxisPrimary3D.m_dMaximum;
                    m_rangePanOrZoomStartBMin = m_ZAxisPrimary3D.m_dMinimum;
                    m_rangePanOrZoomStartBMax = m_ZAxisPrimary3D.m_dMaximum;
                }
                break;

                // Rotate, and any action not listed, leave the saved A and B ranges as they were.
                case UserInteractiveDeviceButtonAction3D.Rotate:
                {
                }
                break;
            }
        }
        #endregion Mouse Rotate, Pan
    }
}

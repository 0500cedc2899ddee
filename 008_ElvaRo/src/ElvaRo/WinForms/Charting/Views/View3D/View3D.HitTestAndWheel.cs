/*
 * Routes pointer moves, button presses and wheel turns in the 3D view to the chart object they
 * concern, and keeps the view's child objects attached to it. UserInteractiveDeviceMoved and
 * WheelScrolled rebuild m_pickRay from the chart's view size. HitTest and the button-down handler
 * then reuse that ray. HitTest gathers every hit object with its distance along the ray and
 * returns the nearest one, while the move handler offers the move to a fixed chain of object
 * groups and stops at the first that handles it. Wheel turns over an axis line pan or zoom that
 * axis through ScrollAxis or ScrollOneAxis. ChangeParentChartNode and HasSeriesChangedShadow
 * compare list counts against shared stored counters, and OnDeserialized rebuilds runtime-only
 * state after deserialization.
 */
namespace ElvaRo.WinForms.Charting.Views.View3D
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using System.Threading.Tasks;
    using ElvaRo.WinForms.Charting;
    using SharpDX;
    using Vector3 = SharpDX.Vector3;
    using Double2 = ElvaRo.RenderingDefinitions.Double2;

    /// <summary>
    /// Represents the base class of primary and secondary 3D charting views.
    /// </summary>
    public partial class View3D : View3DBase
    {
        /// <summary>
        /// Processes a button down event when user interacts with a 3D object.
        /// </summary>
        protected override bool HandleDeviceButtonDownAction(UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea, UserInteractiveObject item)
        {
            // Axis, Rectangle3D and Polygon3D presses follow the same pattern. The press goes to
            // the object with the current m_pickRay, which UserInteractiveDeviceMoved or
            // WheelScrolled last built. The object is claimed only if it left Idle and no other
            // item is highlighted.
            if (item is Axes.Axis3DBase axis)
            {
                // The axis decides its own interaction state from the press. The position status
                // is Unknown because the ray test itself happens inside the axis.
                axis.HandleUserInteraction(eventArguments, UserInteractiveDeviceEventType.ButtonDown, m_pickRay, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown);
                // Both conditions must hold. A press on an axis that stays Idle, or one arriving
                // while another item already holds the highlight, does not take over the drag.
                if (axis.m_eInteraction != UserInteractiveObject.InteractionState.Idle && m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem == null)
                {
                    m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = axis;
                    if (m_mouseOverUserInteractiveObject_Current != item)
                    {
                        // The object previously under the pointer is reset to Idle before the new
                        // one becomes current. This keeps two objects from showing a hover or
                        // active state at once.
                        ViewBase.SetInteractiveObjectToIdle(m_mouseOverUserInteractiveObject_Current);
                    }

                    m_mouseOverUserInteractiveObject_Current = item;
                    return true;
                }

                // An axis press that did not start an interaction returns false here without
                // falling back to the base handler, so the base never sees axis presses.
                return false;
            }

            // A Rectangle3D receives the press through GenerateMouseEvent, then is claimed under
            // the same two conditions as the axis above.
            if (item is Rectangle3D rectangle3D)
            {
                rectangle3D.GenerateMouseEvent(eventArguments, UserInteractiveDeviceEventType.ButtonDown, m_pickRay, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown);
                if (rectangle3D.m_eInteraction != UserInteractiveObject.InteractionState.Idle && m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem == null)
                {
                    m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = rectangle3D;
                    if (m_mouseOverUserInteractiveObject_Current != item)
                    {
                        ViewBase.SetInteractiveObjectToIdle(
                            m_mouseOverUserInteractiveObject_Current);
                    }

                    m_mouseOverUserInteractiveObject_Current = item;
                    return true;
                }

                return false;
            }

            if (item is Polygon3D polygon3D)
            {
                // Polygon3D is given the press through its HandleDeviceButtonUp method, with the
                // event type set to ButtonDown. The state check that follows matches the other two
                // branches.
                polygon3D.HandleDeviceButtonUp(eventArguments, UserInteractiveDeviceEventType.ButtonDown, m_pickRay, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown);
                if (polygon3D.m_eInteraction != UserInteractiveObject.InteractionState.Idle && m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem == null)
                {
                    m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = polygon3D;
                    if (m_mouseOverUserInteractiveObject_Current != item)
                    {
                        ViewBase.SetInteractiveObjectToIdle(
                            m_mouseOverUserInteractiveObject_Current);
                    }

                    m_mouseOverUserInteractiveObject_Current = item;
                    return true;
                }

                return false;
            }

            // Only items that are not an axis, rectangle or polygon reach the base handler.
            return base.HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, item);
        }

        /// <summary>
        /// Returns moused over 3D object.
        /// </summary>
        private object HitTest(UserInteractiveDeviceEventArgs args, Ray ray)
        {
            object hitItem = null;

            // The series list is fetched before the candidate list is reset, and is only passed on
            // to HitTestSeries.
            List<Series3D.SeriesBase3D> seriesBase3Ds = GetAll3DSeries();

            // m_listSeriesRenderItems is a reused field: it is created once with room for 10
            // entries and cleared on each later call. After a call it still holds every hit from
            // the last test, sorted by distance.
            if (m_listSeriesRenderItems == null)
            {
                m_listSeriesRenderItems = new List<_MouseOverDistance>(10);
            }
            else
            {
                m_listSeriesRenderItems.Clear();
            }

            // nWidth and nHeight are the chart's view size truncated to integers. Every object
            // test below receives them together with the ray.
            Double2 viewSize = m_Chart.lmtfd;
            int nWidth = (int)viewSize.X;
            int nHeight = (int)viewSize.Y;
            // dDistance is shared as the out target of every test below. It is read only right
            // after a test reports a hit, so a value left over from an earlier test is never
            // stored.
            float dDistance = 0.0f;

            #region MeshModels3D 

            if (m_listMeshModels != null)
            {
                foreach (MeshModel meshModel in m_listMeshModels)
                {
                    // Meshes must be both visible and enabled for user interaction. Volumes below
                    // are tested on visibility alone.
                    if (meshModel.m_bVisible && meshModel.m_bUserInteraction)
                    {
                        if (meshModel.IsPositionOver(nWidth, nHeight, ray, out dDistance))
                        {
                            _MouseOverDistance item = SeriesToDistance(args, dDistance, meshModel);
                            m_listSeriesRenderItems.Add(item);
                        }
                    }
                }
            }

            if (m_listVolumeModels != null)
            {
                foreach (VolumeModel volume in m_listVolumeModels)
                {
                    // The && short-circuits, so testModelWithRay runs only for visible volumes and
                    // dDistance is untouched for hidden ones.
                    if (volume.m_bVisible && volume.testModelWithRay(nWidth, nHeight, ray, out dDistance))
                    {
                        _MouseOverDistance item = SeriesToDistance(args, dDistance, volume);
                        m_listSeriesRenderItems.Add(item);
                    }
                }
            }

            #endregion

            #region ObjectSeries3D 

            // Series hits are appended to the same list through HitTestSeries, so they compete on
            // distance with meshes, walls, axes and the rest.
            HitTestSeries(seriesBase3Ds, m_listSeriesRenderItems, nWidth, nHeight, ray, args);

            #endregion

            #region Walls

            foreach (WallBase wall in GetWalls())
            {
                if (wall.m_bVisible && wall.WallIsUserInteractionHit(nWidth, nHeight, ray, out dDistance))
                {
                    // A wall that is hit still counts only if WallHideTest, given the camera's
                    // relative view position, returns false for it.
                    if (!wall.WallHideTest(m_camera.relativeViewPos))
                    {
                        _MouseOverDistance item = SeriesToDistance(args, dDistance, wall);
                        m_listSeriesRenderItems.Add(item);
                    }
                }
            }

            #endregion

            #region Axes

            foreach (Axes.Axis3DBase axis3D in GetAxes())
            {
                Axes.Axis3DBase.HitPart area = Axes.Axis3DBase.HitPart.None;

                // An axis counts when either its area test or its axis-line test reports a hit. If
                // the area test fails, HitTestAxisLine runs and its distance overwrites dDistance.
                if (axis3D.m_bVisible && (axis3D.HitTest(nWidth, nHeight, ray, out dDistance, out area) || axis3D.HitTestAxisLine(ray, out dDistance)))
                {
                    _MouseOverDistance item = SeriesToDistance(args, dDistance, axis3D);
                    m_listSeriesRenderItems.Add(item);
                }
            }

            #endregion

            #region Rectangle3D

            if (m_listRectangles != null)
            {
                foreach (Rectangle3D rectangle3D in m_listRectangles)
                {
                    if (rectangle3D.m_bVisible && rectangle3D.IsPositionOver(nWidth, nHeight, ray, out dDistance))
                    {
                        _MouseOverDistance item = SeriesToDistance(args, dDistance, rectangle3D);
                        m_listSeriesRenderItems.Add(item);
                    }
                }
            }

            #endregion

            #region Polygon3D

            if (m_listPolygons != null)
            {
                foreach (Polygon3D polygon3D in m_listPolygons)
                {
                    if (polygon3D.m_bVisible && polygon3D.mtyxx(nWidth, nHeight, ray, out dDistance, out Vector3 point))
                    {
                        _MouseOverDistance item = SeriesToDistance(args, dDistance, polygon3D);
                        m_listSeriesRenderItems.Add(item);
                    }
                }
            }

            #endregion

            // Sorting by CompareItems puts the smallest distance first, so the object nearest
            // along the ray wins. List.Sort is not stable, so which of two equally distant objects
            // comes first is not fixed by the order they were added.
            m_listSeriesRenderItems.Sort(CompareItems);

            // When nothing was hit the method returns null, which callers turn into a null
            // UserInteractiveObject.
            if (m_listSeriesRenderItems.Count > 0)
            {
                hitItem = m_listSeriesRenderItems[0].moused;
            }
            else
            {
                hitItem = null;
            }

            return hitItem;
        }

        // UpdateListWithNearestSeries: one hit entry for each visible series under the pointer (nWidth/nHeight carry the pointer
        // x/y).
        internal void HitTestSeries(List<Series3D.SeriesBase3D> seriesBase3Ds, List<_MouseOverDistance> mouseOverDistances, int nWidth, int nHeight, Ray ray, UserInteractiveDeviceEventArgs args)
        {
            object pLockObject = new object();
            foreach (Series3D.SeriesBase3D series in seriesBase3Ds)
            {
                // distance starts at float.MaxValue and is only stored when IsPositionOver returns
                // true. That call gets false as its last argument.
                float distance = float.MaxValue;
                if (series.m_bVisible && series.IsPositionOver(nWidth, nHeight, ray, out distance, false))
                {
                    _MouseOverDistance item = SeriesToDistance(args, distance, series);
                    lock (pLockObject)
                    {
                        mouseOverDistances.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// Packs one hit into a _MouseOverDistance entry holding the object, its ray distance and
        /// the button state taken from the event, ready for sorting by CompareItems.
        /// </summary>
        internal static _MouseOverDistance SeriesToDistance(UserInteractiveDeviceEventArgs args, float distance, object moused)
        {
            return new _MouseOverDistance()
            {
                moused = moused,
                distance = distance,
                buttonState = args.ButtonsState
            };
        }

        /// <summary>
        /// Orders hits by ascending distance. For example, a = 3.5 and b = 1.2 returns 1, so b
        /// sorts first. Equal distances return 0. Any pair where neither &lt; nor == holds falls to
        /// 1.
        /// </summary>
        internal static int CompareItems(_MouseOverDistance a, _MouseOverDistance b)
        {
            if (a.distance < b.distance)
            {
                return -1;
            }
            else if (a.distance == b.distance)
            {
                return 0;
            }

            return 1;
        }

        /// <summary>
        /// Processes device moved event.
        /// </summary>
        protected override bool UserInteractiveDeviceMoved(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            // Without a chart or a parent node the move is reported as unhandled and m_pickRay is
            // left as it was.
            if (chart == null)
            {
                return false;
            }

            if (m_Parent == null)
            {
                return false;
            }

            // isOutside is taken before any handling, from whether the device is currently over
            // the graph. The title, scroll bars, legend box and annotations receive it.
            bool isOutside = !m_bUserInteractiveDeviceIsOverGraph;

            Double2 viewSize = m_Chart.lmtfd;
            int nWidth = (int)viewSize.X;
            int nHeight = (int)viewSize.Y;
            // The pick ray is rebuilt from the view size on every move. The hit test below and the
            // next button press both use this ray.
            m_pickRay = CreatePickRay(new Vector2(nWidth, nHeight));

            // When the base view handles the move, this method returns false and skips all 3D
            // routing.
            if (base.UserInteractiveDeviceMoved(eventArguments, eventType, chart) == true)
            {
                return false;
            }

            UserInteractiveObject draggedObject = null;

            // HighlightedItem holds the object claimed by a press or wheel turn. If it is still
            // mid-interaction, the move goes to it first as a drag.
            if (m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem is UserInteractiveObject interactiveObject)
            {
                // Any state other than IdleOver, Idle and Release counts as an ongoing drag.
                if (interactiveObject.m_eInteraction != UserInteractiveObject.InteractionState.IdleOver && interactiveObject.m_eInteraction != UserInteractiveObject.InteractionState.Idle && interactiveObject.m_eInteraction != UserInteractiveObject.InteractionState.Release)
                {
                    draggedObject = interactiveObject;
                    bool bHandled = false;
                    if (interactiveObject is Axes.Axis3DBase)
                    {
                        bHandled = HandleDeviceMoveAction(eventArguments, eventType, interactiveObject, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown);
                    }
                    else if (interactiveObject is WallBase)
                    {
                        bHandled = HandleDeviceMoveAction(eventArguments, eventType, interactiveObject, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown);
                    }
                    else if (interactiveObject is Series3D.SeriesBase3D)
                    {
                        bHandled = HandleDeviceMoveAction(eventArguments, eventType, interactiveObject, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown);
                    }
                    else if (interactiveObject is MeshModel)
                    {
                        bHandled = HandleDeviceMoveAction(eventArguments, eventType, interactiveObject, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown);
                    }
                    else if (interactiveObject is VolumeModel)
                    {
                        bHandled = HandleDeviceMoveAction(eventArguments, eventType, interactiveObject, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown);
                    }
                    else
                    {
                        // Objects outside the five listed kinds use the overload that takes an
                        // outside flag, passed as false here.
                        bHandled = HandleDeviceMoveAction(eventArguments, false, interactiveObject);
                    }

                    if (bHandled)
                    {
                        return true;
                    }

                    // A dragged object that did not handle the move loses the highlight, and
                    // routing continues to the other objects.
                    m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = null;
                }
                else if (interactiveObject.m_eInteraction == UserInteractiveObject.InteractionState.Idle)
                {
                    // An object that has returned to Idle gives up the highlight so the next press
                    // can claim one.
                    m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = null;
                }

            }

            // From here on, candidates are offered the move in a fixed order: title, horizontal
            // and vertical scroll bars, legend box, annotations, hit-tested object, series,
            // meshes, volumes, axis titles, walls, rectangles. The first one that handles it ends
            // the method. Each group skips draggedObject, which already had its turn.
            if (m_Chart.m_title.m_bVisible && m_Chart.m_title.m_bUserInteraction)
            {
                if (draggedObject != m_Chart.m_title)
                {
                    if (HandleDeviceMoveAction(eventArguments, isOutside, m_Chart.m_title))
                    {
                        return true;
                    }
                }
            }

            // The scroll-bar helpers receive draggedObject so they can tell whether one of them is
            // being dragged.
            if (HandleHorizontalScrollBarsDeviceMove(eventArguments, isOutside, draggedObject))
            {
                return true;
            }

            if (HandleVerticalScrollBarsDeviceMove(eventArguments, isOutside, draggedObject))
            {
                return true;
            }

            List<Series3D.SeriesBase3D> seriesBase3Ds = GetAll3DSeries();

            // If LegendBox3D handles the device move, stop looking for other moused items and return immediately

            if (HandleMouseMovedOnLegendBox(nWidth, nHeight, m_legendBox3D, draggedObject, GetAll3DSeries().GetEnumerator(), eventArguments, eventType, isOutside))
            {
                return true;
            }

            // Annotations are visited from the last in the list to the first, so a later
            // annotation gets the move before an earlier one.
            for (int i = m_listAnnotations.Count - 1; 0 <= i; i--)
            {
                Annotations.Annotation3D annotationBox = m_listAnnotations[i];
                if (annotationBox.m_bVisible)
                {
                    if (annotationBox != draggedObject)
                    {
                        if (HandleDeviceMoveAction(eventArguments, isOutside, annotationBox))
                        {
                            return true;
                        }
                    }
                }
            }

            // HitTest uses the ray built above. Its nearest object gets the move first with status
            // IsOver, ahead of the per-group loops.
            UserInteractiveObject mousedObject = HitTest( eventArguments, m_pickRay) as UserInteractiveObject;
            if (mousedObject != null)
            {
                if (HandleDeviceMoveAction(eventArguments, eventType, mousedObject, ElvaRo.Common.InternalEnums.PositionOverStatus.IsOver))
                {
                    // When the nearest object handles the move, the object recorded in
                    // m_mouseOverUserInteractiveObject_LastTime is reset to Idle if it is a
                    // different one.
                    if (m_mouseOverUserInteractiveObject_LastTime != null && m_mouseOverUserInteractiveObject_LastTime != mousedObject)
                    {
                        ViewBase.SetInteractiveObjectToIdle(m_mouseOverUserInteractiveObject_LastTime as UserInteractiveObject);
                    }

                    return true;
                }
            }

            // Each visible series is offered the move with IsOver if it is the hit-test winner and
            // NotOver otherwise, so series the pointer left can drop their hover state. The winner
            // may be offered the move a second time here if the hit-test block above did not
            // handle it.
            foreach (Series3D.SeriesBase3D series3D in seriesBase3Ds)
            {
                ElvaRo.Common.InternalEnums.PositionOverStatus st = ElvaRo.Common.InternalEnums.PositionOverStatus.NotOver;
                if (mousedObject == series3D)
                {
                    st = ElvaRo.Common.InternalEnums.PositionOverStatus.IsOver;
                }

                if (series3D.m_bVisible && series3D != draggedObject)
                {
                    if (HandleDeviceMoveAction(eventArguments, eventType, series3D, st))
                    {
                        return true;
                    }
                }
            }

            #region MeshModel3D

            // Meshes and volumes get the same IsOver/NotOver treatment as series. Axes and
            // polygons are not covered by any loop below, so they react to moves only through the
            // hit-test block or as the dragged object.
            if (m_listMeshModels != null)
            {
                foreach (MeshModel meshModel in m_listMeshModels)
                {
                    if (meshModel.m_bVisible)
                    {
                        if (meshModel != draggedObject)
                        {
                            ElvaRo.Common.InternalEnums.PositionOverStatus st = ElvaRo.Common.InternalEnums.PositionOverStatus.NotOver;
                            if (mousedObject == meshModel)
                            {
                                st = ElvaRo.Common.InternalEnums.PositionOverStatus.IsOver;
                            }

                            if (HandleDeviceMoveAction(eventArguments, eventType, meshModel, st))
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            #endregion

            #region VolumeModels

            if (m_listVolumeModels != null)
            {
                foreach (VolumeModel vol in m_listVolumeModels)
                {
                    if (vol.m_bVisible)
                    {
                        if (vol != draggedObject)
                        {
                            ElvaRo.Common.InternalEnums.PositionOverStatus st = ElvaRo.Common.InternalEnums.PositionOverStatus.NotOver;
                            if (mousedObject == vol)
                            {
                                st = ElvaRo.Common.InternalEnums.PositionOverStatus.IsOver;
                            }

                            if (HandleDeviceMoveAction(eventArguments, eventType, vol, st))
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            #endregion

            // draggedObject is left out of the title list, and each title is offered the move with
            // status Unknown, in X, Y, Z primary then secondary order.
            List<Titles.AxisTitle3D> axisTitlesInDescendingPriority = GetAxisTitlesInDescendingPriority(draggedObject);

            foreach (Titles.AxisTitle3D moused in axisTitlesInDescendingPriority)
            {
                if (HandleDeviceMoveAction(eventArguments, eventType, moused, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown))
                {
                    return true;
                }
            }

            // Walls are offered the move with IsOver only when one of them won the hit test. A
            // wall that WallHideTest rejected in HitTest therefore always receives NotOver.
            foreach (WallBase wall in GetWalls())
            {
                ElvaRo.Common.InternalEnums.PositionOverStatus st = ElvaRo.Common.InternalEnums.PositionOverStatus.NotOver;
                if (mousedObject == wall)
                {
                    st = ElvaRo.Common.InternalEnums.PositionOverStatus.IsOver;
                }

                if (wall.m_bVisible && wall != draggedObject)
                {
                    if (HandleDeviceMoveAction(eventArguments, eventType, wall, st))
                    {
                        return true;
                    }
                }
            }

            #region Rectangle3D

            // Rectangles are the last group. If none handles the move, the method reports it as
            // unhandled.
            if (m_listRectangles != null)
            {
                foreach (Rectangle3D rectangle in m_listRectangles)
                {
                    ElvaRo.Common.InternalEnums.PositionOverStatus st = ElvaRo.Common.InternalEnums.PositionOverStatus.NotOver;
                    if (mousedObject == rectangle)
                    {
                        st = ElvaRo.Common.InternalEnums.PositionOverStatus.IsOver;
                    }

                    if (rectangle.m_bVisible && rectangle != draggedObject)
                    {
                        if (HandleDeviceMoveAction(eventArguments, eventType, rectangle, st))
                        {
                            return true;
                        }
                    }
                }
            }
            #endregion

            return false;
        }

        private List<Titles.AxisTitle3D> GetAxisTitlesInDescendingPriority(UserInteractiveObject moused)
        {
            // Capacity 6 covers one title each for the primary and secondary X, Y and Z axes,
            // which is the most this method can add.
            List<Titles.AxisTitle3D> titles = new List<Titles.AxisTitle3D>(6);

            // A title is added only when its axis exists and is visible, and the title exists, is
            // visible, allows user interaction and is not the excluded object. The resulting order
            // is primary X, Y, Z, then secondary X, Y, Z.
            if (m_XAxisPrimary3D != null)
            {
                if (m_XAxisPrimary3D.m_bVisible && m_XAxisPrimary3D.Title != null)
                {
                    Titles.AxisTitle3D title = m_XAxisPrimary3D.Title;
                    if (title.m_bVisible && title.m_bUserInteraction)
                    {
                        if (title != moused)
                        {
                            titles.Add(title);
                        }
                    }
                }
            }

            if (m_YAxisPrimary3D != null)
            {
                if (m_YAxisPrimary3D.m_bVisible && m_YAxisPrimary3D.Title != null)
                {
                    Titles.AxisTitle3D title = m_YAxisPrimary3D.Title;
                    
                    if (title.m_bVisible && title.m_bUserInteraction)
                    {
                        if (title != moused)
                        {
                            titles.Add(title);
                        }
                    }
                }
            }

            if (m_ZAxisPrimary3D != null)
            {
                if (m_ZAxisPrimary3D.m_bVisible && m_ZAxisPrimary3D.Title != null)
                {
                    Titles.AxisTitle3D title = m_ZAxisPrimary3D.Title;
                    if (title.m_bVisible && title.m_bUserInteraction)
                    {
                        if (title != moused)
                        {
                            titles.Add(title);
                        }
                    }
                }
            }

            if (m_XAxisSecondary3D != null)
            {
                if (m_XAxisSecondary3D.m_bVisible && m_XAxisSecondary3D.Title != null)
                {
                    Titles.AxisTitle3D title = m_XAxisSecondary3D.Title;
                    if (title.m_bVisible && title.m_bUserInteraction)
                    {
                        if (title != moused)
                        {
                            titles.Add(title);
                        }
                    }
                }
            }

            if (m_YAxisSecondary3D != null)
            {
                if (m_YAxisSecondary3D.m_bVisible && m_YAxisSecondary3D.Title != null)
                {
                    Titles.AxisTitle3D title = m_YAxisSecondary3D.Title;
                    if (title.m_bVisible && title.m_bUserInteraction)
                    {
                        if (title != moused)
                        {
                            titles.Add(title);
                        }
                    }
                }
            }

            if (m_ZAxisSecondary3D != null)
            {
                if (m_ZAxisSecondary3D.m_bVisible && m_ZAxisSecondary3D.Title != null)
                {
                    Titles.AxisTitle3D title = m_ZAxisSecondary3D.Title;
                    if (title.m_bVisible && title.m_bUserInteraction)
                    {
                        if (title != moused)
                        {
                            titles.Add(title);
                        }
                    }
                }
            }

            return titles;
        }

        #region Wheel implementation 

        /// <summary>
        /// Processes a device wheel event. 
        /// </summary>
        public override bool WheelScrolled(UserInteractiveDeviceEventArgs eventArguments, LightningChart chart)
        {
            // Without a chart the wheel turn is reported as unhandled before any state is touched.
            if (chart == null)
            {
                return false;
            }

            bool isOutside = !m_bUserInteractiveDeviceIsOverGraph;

            // Axis wheel handling runs only when a wheel action is configured. The pick ray is
            // rebuilt here as well, so it reflects the pointer at the time of the wheel turn.
            if (m_zoomPanOptions.m_mouseWheelAction != AxisWheelAction.NoAction)
            {
                Double2 viewSize = m_Chart.lmtfd;
                int nWidth = (int)viewSize.X;
                int nHeight = (int)viewSize.Y;
                m_pickRay = CreatePickRay(new Vector2(nWidth, nHeight));

                // Only the nearest object matters. If something else lies in front of an axis, the
                // axis is not panned or zoomed.
                UserInteractiveObject gotMouse = HitTest(eventArguments, m_pickRay) as UserInteractiveObject;
                if (gotMouse != null)
                {
                    if (gotMouse is Axes.Axis3DBase axis3D)
                    {
                        float dDistance = 0;

                        // The wheel acts only when the axis line itself is hit. An axis won only
                        // through its area test falls through to the generic handling below.
                        if (axis3D.HitTestAxisLine(m_pickRay, out dDistance))
                        {
                            // A positive Delta gives true. ScrollAxis turns true into a step
                            // toward smaller values, and ScrollOneAxis turns it into a narrower
                            // range.
                            bool bDirection = 0.0 < eventArguments.Delta ? true : false;

                            // In every wheel action branch the hit axis becomes HighlightedItem
                            // and the method returns true. An action value matching none of the
                            // four branches falls through to the generic handling.
                            if (m_zoomPanOptions.m_mouseWheelAction == AxisWheelAction.Pan)
                            {
                                ScrollAxis(bDirection, axis3D);
                                m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = axis3D;
                                return true;
                            }
                            else if (m_zoomPanOptions.m_mouseWheelAction == AxisWheelAction.PanAll)
                            {
                                // PanAll shifts the primary and secondary axis of the hit axis's
                                // dimension by the same wheel direction. Each shift is 1% of that
                                // axis's own span.
                                if (axis3D is Axes.AxisX3D)
                                {
                                    ScrollAxis(bDirection, m_XAxisPrimary3D);
                                    ScrollAxis(bDirection, m_XAxisSecondary3D);
                                }
                                else if (axis3D is Axes.AxisY3D)
                                {
                                    ScrollAxis(bDirection, m_YAxisPrimary3D);
                                    ScrollAxis(bDirection, m_YAxisSecondary3D);
                                }
                                else if (axis3D is Axes.AxisZ3D)
                                {
                                    ScrollAxis(bDirection, m_ZAxisPrimary3D);
                                    ScrollAxis(bDirection, m_ZAxisSecondary3D);
                                }

                                m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = axis3D;
                                return true;
                            }
                            else if (m_zoomPanOptions.m_mouseWheelAction == AxisWheelAction.Zoom)
                            {
                                // RayToCoord gives the pointer's position along the axis as a
                                // coordinate. ScrollOneAxis keeps the zoom anchored on that
                                // position.
                                double tickValue = axis3D.RayToCoord(m_pickRay);
                                ScrollOneAxis(bDirection, axis3D, tickValue);

                                m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = axis3D;
                                return true;
                            }
                            else if (m_zoomPanOptions.m_mouseWheelAction == AxisWheelAction.ZoomAll)
                            {
                                // The same pointer coordinate is used as the zoom anchor for both
                                // the primary and the secondary axis of the dimension.
                                double tickValue = axis3D.RayToCoord(m_pickRay);

                                if (axis3D is Axes.AxisX3D)
                                {
                                    ScrollOneAxis(bDirection, m_XAxisPrimary3D, tickValue);
                                    ScrollOneAxis(bDirection, m_XAxisSecondary3D, tickValue);
                                }
                                else if (axis3D is Axes.AxisY3D)
                                {
                                    ScrollOneAxis(bDirection, m_YAxisPrimary3D, tickValue);
                                    ScrollOneAxis(bDirection, m_YAxisSecondary3D, tickValue);
                                }
                                else if (axis3D is Axes.AxisZ3D)
                                {
                                    ScrollOneAxis(bDirection, m_ZAxisPrimary3D, tickValue);
                                    ScrollOneAxis(bDirection, m_ZAxisSecondary3D, tickValue);
                                }

                                m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = axis3D;
                                return true;
                            }
                        }
                    }
                }
            }

            // With no object under the pointer the base view gets the wheel first.
            if (m_mouseOverUserInteractiveObject_Current == null)
            {
                if (base.WheelScrolled(eventArguments, chart) == true)
                {
                    return true;
                }
            }

            // The current object is only considered when the wheel event has not already been
            // marked handled.
            if (!m_mouseWheelEventHandled && m_mouseOverUserInteractiveObject_Current != null)
            {
                UserInteractiveObject pInteractiveObject = m_mouseOverUserInteractiveObject_Current;

                // bBlah is true when the current object is in an active state, that is neither
                // Idle nor IdleOver. An annotation also qualifies while m_attaching is set.
                bool bBlah =
                    pInteractiveObject.m_eInteraction != UserInteractiveObject.InteractionState.IdleOver &&
                    pInteractiveObject.m_eInteraction != UserInteractiveObject.InteractionState.Idle;

                if (pInteractiveObject is Annotations.Annotation3D annotation)
                {
                    bBlah |= annotation.m_attaching;
                }

                if (bBlah)
                {
                    // The wheel goes to the active object itself, which may change its own
                    // interaction state in response.
                    pInteractiveObject.ProcessUserInteraction(eventArguments, UserInteractiveDeviceEventType.WheelScrolled, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, false, isOutside, false);

                    // If the object is still active afterwards, it takes the highlight unless
                    // another item holds it, and the wheel counts as handled.
                    if (pInteractiveObject.m_eInteraction != UserInteractiveObject.InteractionState.Idle)
                    {
                        if (m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem == null)
                        {
                            m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = pInteractiveObject;
                        }

                        return true;
                    }
                }
                else
                {
                    // An idle current object lets the base view handle the wheel. This is the only
                    // path to the base when an object is under the pointer.
                    if (base.WheelScrolled(eventArguments, chart) == true)
                    {
                        return true;
                    }
                }
            }

            // Reached when no axis action, active object or base handler took the wheel, including
            // when an active object returned to Idle.
            return false;
        }

        private void ScrollAxis(bool eventArgumentsDelta, Axes.Axis3DBase axis)
        {
            // Axes with user interaction or mouse scrolling switched off are left untouched.
            if (axis.m_bUserInteraction == false)
            {
                return;
            }

            if (axis.m_bAllowMouseScrolling == false)
            {
                return;
            }

            // A true flag (positive wheel Delta) moves the range toward smaller values, and false
            // moves it toward larger ones.
            int nWheelDirection = eventArgumentsDelta ? -1 : 1;

            double m_dMinimum_OnWheelScrollStart = axis.m_dMinimum;
            double m_dMaximum_OnWheelScrollStart = axis.m_dMaximum;

            // The shift is 1% of the current span, and the span is kept. For example, range 0 to
            // 200 with a positive Delta gives dChange = 0 - 200/100 = -2 and a new range of -2 to
            // 198. A negative Delta gives 2 to 202.
            double nStep = axis.m_dMaximum - axis.m_dMinimum;
            double dChange = axis.m_dMinimum + nWheelDirection * nStep / 100.0;
            // lmtgx is raised under m_renderingStateLock before the range changes and lowered
            // under the same lock afterwards. This brackets SetRange and
            // CheckAndRestoreAxisRangeOnPan.
            object viewInfo = m_Chart.m_renderingStateLock;
            bool _lockAcquired = false;
            try
            {
                // Monitor.Enter with a ref flag sets _lockAcquired only once the lock is held, so
                // the finally block releases only a lock that was actually taken.
                System.Threading.Monitor.Enter(viewInfo, ref _lockAcquired);
                m_Chart.lmtgx++;
            }
            finally
            {
                if (_lockAcquired)
                {
                    System.Threading.Monitor.Exit(viewInfo);
                }
            }

            // The new range keeps the old span nStep and starts at the shifted minimum.
            axis.SetRange(dChange, dChange + nStep);
            // CheckAndRestoreAxisRangeOnPan receives the range captured before the shift, so it
            // can compare the new range against it.
            axis.CheckAndRestoreAxisRangeOnPan(m_dMinimum_OnWheelScrollStart, m_dMaximum_OnWheelScrollStart); // MouseWheelPanOnAxis
            // The lock object is read again from the chart before the decrement, and the acquired
            // flag is reset so the second try/finally starts clean.
            viewInfo = m_Chart.m_renderingStateLock;
            _lockAcquired = false;
            try
            {
                System.Threading.Monitor.Enter(viewInfo, ref _lockAcquired);
                m_Chart.lmtgx--;
            }
            finally
            {
                if (_lockAcquired)
                {
                    System.Threading.Monitor.Exit(viewInfo);
                }
            }
        }

        private void ScrollOneAxis(bool eventArgumentsDelta, Axes.Axis3DBase axis3DBase, double tickValue)
        {
            if (axis3DBase.m_bUserInteraction == false)
            {
                return;
            }

            if (axis3DBase.m_bAllowMouseScaling == false)
            {
                return;
            }

            // m_dZoomFactor sets the zoom ratio. A positive wheel Delta divides the span by it and
            // a negative Delta multiplies it. A factor of 1 leaves the span unchanged.
            double dFactor = m_zoomPanOptions.m_dZoomFactor;
            double dChange = 0.0;

            // dChange is the view's size in the axis's own dimension (width for X, height for Y,
            // depth for Z). The pointer coordinate is measured against this size.
            if (axis3DBase.m_dimension == AxisDimension3D.X)
            {
                dChange = m_dimensions.m_dWidth;
            }
            else if (axis3DBase.m_dimension == AxisDimension3D.Y)
            {
                dChange = m_dimensions.m_dHeight;
            }
            else
            {
                dChange = m_dimensions.m_dDepth;
            }

            // xAP below is the pointer's signed offset from the centre of that size, as a fraction
            // of the size. For example, size 100 and pointer coordinate 25 give (50 - 25) / 100 =
            // 0.25.
            double dCenter = dChange / 2.0;
            double dMin = 0.0;
            double dMax = 0.0;

            if (axis3DBase.m_scaleType == ScaleType.Linear)
            {
                // In the linear branch the new range is built in axis values around the value
                // under the pointer, and its width is always exactly step.
                double xAP = (dCenter - tickValue) / dChange;
                double yAP = axis3DBase.m_dMaximum - axis3DBase.m_dMinimum;
                // For example, span 10 and factor 2 give step 5 on a positive Delta and 20 on a
                // negative one.
                double step = eventArgumentsDelta ? yAP / dFactor : yAP * dFactor;
                // The result is the axis value under the pointer, despite the variable's name.
                // Both new ends are placed relative to it.
                double minimum = axis3DBase.CoordToAxisValue(tickValue, dChange);
                // Reversed axes mirror the split, so dMin ends up greater than dMax by step and is
                // still passed first to SetRange.
                if (axis3DBase.m_bReversed)
                {
                    dMin = minimum + step * (1.0 - xAP);
                    dMax = minimum - step * xAP;
                }
                else
                {
                    // With xAP 0.25 and step 5, the maximum sits 1.25 above the pointer value and
                    // the minimum 3.75 below, giving a new span of 5.
                    dMax = minimum + step * xAP;
                    dMin = minimum - step * (1.0 - xAP);
                }

                object viewInfo = m_Chart.m_renderingStateLock;
                bool _lockAcquired = false;
                try
                {
                    System.Threading.Monitor.Enter(viewInfo, ref _lockAcquired);
                    m_Chart.lmtgx += 1;
                }
                finally
                {
                    if (_lockAcquired)
                    {
                        System.Threading.Monitor.Exit(viewInfo);
                    }
                }

                // SetRange is bracketed by the same locked lmtgx increment and decrement as in
                // ScrollAxis.
                axis3DBase.SetRange(dMin, dMax);
                viewInfo = m_Chart.m_renderingStateLock;
                _lockAcquired = false;
                try
                {
                    System.Threading.Monitor.Enter(viewInfo, ref _lockAcquired);
                    m_Chart.lmtgx -= 1;
                }
                finally
                {
                    if (_lockAcquired)
                    {
                        System.Threading.Monitor.Exit(viewInfo);
                    }
                }
            }
            else
            {
                // The non-linear branch works in view coordinates and converts only the two ends
                // to axis values. This keeps the zoom uniform in screen space.
                double xAP = (dCenter - tickValue) / dChange;
                double yAP = eventArgumentsDelta ? 1.0 / (double)dFactor : dFactor;
                double step = dChange * yAP;
                // For example, size 100, pointer 25 and factor 2 on a positive Delta give step 50
                // and coordinates -12.5 to 37.5. On a negative Delta they give step 200 and
                // coordinates -125 to 75.
                double minimum = tickValue - (1.0 - xAP) * step;
                double maximum = minimum + step;
                // Both ends go through CoordToAxisValue with the same size, so the axis's scale
                // mapping decides the resulting values.
                dMin = axis3DBase.CoordToAxisValue(minimum, dChange);
                dMax = axis3DBase.CoordToAxisValue(maximum, dChange);
                object viewInfo = m_Chart.m_renderingStateLock;
                bool _lockAcquired = false;
                try
                {
                    System.Threading.Monitor.Enter(viewInfo, ref _lockAcquired);
                    m_Chart.lmtgx += 1;
                }
                finally
                {
                    if (_lockAcquired)
                    {
                        System.Threading.Monitor.Exit(viewInfo);
                    }
                }

                // For reversed axes the converted ends are swapped before SetRange.
                if (axis3DBase.m_bReversed == false)
                {
                    axis3DBase.SetRange(dMin, dMax);
                }
                else
                {
                    axis3DBase.SetRange(dMax, dMin);
                }

                viewInfo = m_Chart.m_renderingStateLock;
                _lockAcquired = false;
                try
                {
                    System.Threading.Monitor.Enter(viewInfo, ref _lockAcquired);
                    m_Chart.lmtgx -= 1;
                }
                finally
                {
                    if (_lockAcquired)
                    {
                        System.Threading.Monitor.Exit(viewInfo);
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Deserialization event handler.
        /// </summary>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            // The OnDeserialized attribute makes serialization call this after the object graph is
            // restored. The method rebuilds state that is not restored with it, starting from
            // empty wall lists.
            m_listWallsInWalls2D = new List<WallBase>();
            m_listWallsInWalls1D = new List<WallBase>();

            // Zoom box style, corner vectors, active button action and the series bounding box are
            // reset to neutral values.
            natxl = ElvaRo.RenderingDefinitions.ZoomBoxStyle.None;
            m_v3FrontTopLeft = new Vector3();
            m_v3BackBottomRight = new Vector3();
            m_activeButtonAction = UserInteractiveDeviceButtonAction3D.None;
            // The last move point starts at double.MinValue in all three coordinates.
            m_movePointLast = new PointDouble3D(double.MinValue, double.MinValue, double.MinValue);

            m_ptSeriesBoundingBoxMin = new PointDouble3D();
            m_ptSeriesBoundingBoxMax = new PointDouble3D();

            // natxx is recreated as a ViewFrameBox bound to this view and m_frameBoxInt.
            natxx = new ElvaRo.WinForms.Charting.Components.ViewFrameBox(this, m_frameBoxInt);

            // m_listWallsInWalls1D gets all six walls in the order bottom, top, left, right, back,
            // front. m_listWallsInWalls2D stays empty here.
            m_listWallsInWalls1D.Add(m_wallBottom);
            m_listWallsInWalls1D.Add(m_wallTop);
            m_listWallsInWalls1D.Add(m_wallLeft);
            m_listWallsInWalls1D.Add(m_wallRight);
            m_listWallsInWalls1D.Add(m_wallBack);
            m_listWallsInWalls1D.Add(m_wallFront);

            // Each restored wall is reparented to this view. Unlike ChangeParentChartNode, the
            // walls are not null-checked here.
            m_wallBottom.ChangeParentChartNode(this);
            m_wallTop.ChangeParentChartNode(this);
            m_wallLeft.ChangeParentChartNode(this);
            m_wallRight.ChangeParentChartNode(this);
            m_wallFront.ChangeParentChartNode(this);
            m_wallBack.ChangeParentChartNode(this);
        }

        /// <summary>
        /// Updates the view.
        /// </summary>
        /// <param name="parent">Parent node.</param>
        internal override bool ChangeParentChartNode(IChartNodeInt parent)
        {
            // The base result and every child's reparenting result are ORed together, so one child
            // reporting new elements makes the whole call report them. Null children are skipped.
            bool bAnyNewElements = base.ChangeParentChartNode(parent);

            if (m_zoomPanOptions != null)
            {
                bAnyNewElements |= m_zoomPanOptions.ChangeParentChartNode(this);
            }

            if (m_XAxisPrimary3D != null)
            {
                bAnyNewElements |= m_XAxisPrimary3D.ChangeParentChartNode(this);
            }

            if (m_XAxisSecondary3D != null)
            {
                bAnyNewElements |= m_XAxisSecondary3D.ChangeParentChartNode(this);
            }

            if (m_YAxisPrimary3D != null)
            {
                bAnyNewElements |= m_YAxisPrimary3D.ChangeParentChartNode(this);
            }

            if (m_YAxisSecondary3D != null)
            {
                bAnyNewElements |= m_YAxisSecondary3D.ChangeParentChartNode(this);
            }

            if (m_ZAxisPrimary3D != null)
            {
                bAnyNewElements |= m_ZAxisPrimary3D.ChangeParentChartNode(this);
            }

            if (m_ZAxisSecondary3D != null)
            {
                bAnyNewElements |= m_ZAxisSecondary3D.ChangeParentChartNode(this);
            }

            if (m_wallBottom != null)
            {
                bAnyNewElements |= m_wallBottom.ChangeParentChartNode(this);
            }

            if (m_wallTop != null)
            {
                bAnyNewElements |= m_wallTop.ChangeParentChartNode(this);
            }

            if (m_wallLeft != null)
            {
                bAnyNewElements |= m_wallLeft.ChangeParentChartNode(this);
            }

            if (m_wallRight != null)
            {
                bAnyNewElements |= m_wallRight.ChangeParentChartNode(this);
            }

            if (m_wallFront != null)
            {
                bAnyNewElements |= m_wallFront.ChangeParentChartNode(this);
            }

            if (m_wallBack != null)
            {
                bAnyNewElements |= m_wallBack.ChangeParentChartNode(this);
            }

            if (natxx != null)
            {
                bAnyNewElements |= natxx.ChangeParentChartNode(this);
            }

            List<Series3D.SeriesBase3D> seriesBase3Ds = GetAll3DSeries();
            foreach (Series3D.SeriesBase3D series3D in seriesBase3Ds)
            {
                bAnyNewElements |= series3D.ChangeParentChartNode(this);
            }

            // m_iInternalState6, 7 and 8 hold the last seen mesh, volume and rectangle counts, and
            // a count change alone reports new elements. HasSeriesChangedShadow compares and
            // updates the same counters, so after a count change only whichever of the two methods
            // runs first sees the difference.
            int nCount = m_listMeshModels != null ? m_listMeshModels.Count : 0;
            if (m_iInternalState6 != nCount)
            {
                bAnyNewElements = true;
                m_iInternalState6 = nCount;
            }

            if (m_listMeshModels != null)
            {
                foreach (MeshModel mesh in m_listMeshModels)
                {
                    if (mesh != null)
                    {
                        bAnyNewElements |= mesh.ChangeParentChartNode(this);
                    }
                }
            }

            nCount = m_listVolumeModels != null ? m_listVolumeModels.Count : 0;
            if (m_iInternalState7 != nCount)
            {
                bAnyNewElements = true;
                m_iInternalState7 = nCount;
            }

            if (m_listVolumeModels != null)
            {
                foreach (VolumeModel vol in m_listVolumeModels)
                {
                    if (vol != null)
                    {
                        bAnyNewElements |= vol.ChangeParentChartNode(this);
                    }
                }
            }

            nCount = m_listRectangles != null ? m_listRectangles.Count : 0;
            if (m_iInternalState8 != nCount)
            {
                bAnyNewElements = true;
                m_iInternalState8 = nCount;
            }

            if (m_listRectangles != null)
            {
                foreach (Rectangle3D rectangle3D in m_listRectangles)
                {
                    if (rectangle3D != null)
                    {
                        bAnyNewElements |= rectangle3D.ChangeParentChartNode(this);
                    }
                }
            }

            if (m_listAnnotations != null)
            {
                foreach (Annotations.Annotation3D annotationBox in m_listAnnotations)
                {
                    if (annotationBox != null)
                    {
                        bAnyNewElements |= annotationBox.ChangeParentChartNode(this);
                    }
                }
            }

            if (m_listPolygons != null)
            {
                foreach (Polygon3D polygon3D in m_listPolygons)
                {
                    if (polygon3D != null)
                    {
                        bAnyNewElements |= polygon3D.ChangeParentChartNode(this);
                    }
                }
            }

            if (m_legendBox3D != null)
            {
                bAnyNewElements |= m_legendBox3D.ChangeParentChartNode(this);
            }

            // A change in the number of 3D series is tracked separately in
            // m_listPreviousSeriesCount and does not by itself set the return value.
            int nSeriesCount = seriesBase3Ds.Count;
            if (nSeriesCount != m_listPreviousSeriesCount)
            {
                // The dimensions of the chart in X, Y and Z directions depend on the number of active series.
                // We must recalc them at this point, because the number of series increased or decreased.
                if (m_legendBox3D != null && m_legendBox3D.m_bVisible)
                {
                    // Legend icon data is released only while the legend box exists and is
                    // visible.
                    FreeAllLegendBoxIconData();
                    PendingFreeLegendBoxIconData();
                }

                // InvalidateDrawData(false) runs for any series count change, whether or not a
                // legend box is shown.
                InvalidateDrawData(false);

                m_listPreviousSeriesCount = nSeriesCount;
            }

            return bAnyNewElements;
        }

        internal bool HasSeriesChangedShadow()
        {
            // Each list's count is compared with its stored counter, and a null list counts as 0.
            // For example, a stored bar count of 2 with 3 bar series returns true and stores 3, so
            // the next call returns false. Replacing an item without changing a count is not
            // detected.
            bool seriesChanged = false;

            // Every check runs without stopping early, so all counters are brought up to date in
            // one call, even after a change has been found.
            if (m_iInternalState5 != (m_listBarSeries3D != null ? m_listBarSeries3D.Count : 0))
            {
                seriesChanged = true;
                m_iInternalState5 = m_listBarSeries3D != null ? m_listBarSeries3D.Count : 0;
            }

            int nCount;

            nCount = m_listPointLineSeries3D != null ? m_listPointLineSeries3D.Count : 0;
            if (m_iInternalState4 != nCount)
            {
                seriesChanged = true;
                m_iInternalState4 = nCount;
            }

            nCount = m_listSurfaceGridSeries3D == null ? 0 : m_listSurfaceGridSeries3D.Count;
            if (m_iInternalState2 != nCount)
            {
                seriesChanged = true;
                m_iInternalState2 = nCount;
            }

            nCount = m_listSurfaceMeshSeries3D == null ? 0 : m_listSurfaceMeshSeries3D.Count;
            if (m_iInternalState1 != nCount)
            {
                seriesChanged = true;
                m_iInternalState1 = nCount;
            }

            nCount = m_listWaterfallSeries3D == null ? 0 : m_listWaterfallSeries3D.Count;
            if (m_iInternalState3 != nCount)
            {
                seriesChanged = true;
                m_iInternalState3 = nCount;
            }

            // Annotation, mesh, volume, rectangle and light counts are tracked here as well, so
            // any of them changing also reports true.
            nCount = m_listAnnotations == null ? 0 : m_listAnnotations.Count;

            if (m_iInternalState9 != nCount)
            {
                seriesChanged = true;
                m_iInternalState9 = nCount;
            }


            nCount = m_listMeshModels != null ? m_listMeshModels.Count : 0;
            if (m_iInternalState6 != nCount)
            {
                seriesChanged = true;
                m_iInternalState6 = nCount;
            }

            nCount = m_listVolumeModels != null ? m_listVolumeModels.Count : 0;
            if (m_iInternalState7 != nCount)
            {
                seriesChanged = true;
                m_iInternalState7 = nCount;
            }

            nCount = m_listRectangles != null ? m_listRectangles.Count : 0;
            if (m_iInternalState8 != nCount)
            {
                seriesChanged = true;
                m_iInternalState8 = nCount;
            }

            nCount = m_listLights != null ? m_listLights.Count : 0;
            if (m_iLightCount != nCount)
            {
                seriesChanged = true;
                m_iLightCount = nCount;
            }

            // True if at least one tracked count differed from its stored value.
            return seriesChanged;
        }

        internal override void StartPanZoom(int x, int y, UserInteractiveDeviceButtonAction3D action)
        {
            base.StartPanZoom(x, y, action);

            // The switch reads m_userInteractiveDeviceAction after the base call, not the action
            // parameter. Only the pan cases below capture starting ranges, and other actions leave
            // the four fields as they were.
            switch (m_userInteractiveDeviceAction)
            {
                // Plain Pan shares the XZ case. The primary X range is stored as A and the primary
                // Z range as B.
                case UserInteractiveDeviceButtonAction3D.Pan:
                case UserInteractiveDeviceButtonAction3D.PanPrimaryXZ:
                    {
                        m_rangePanOrZoomStartAMin = m_XAxisPrimary3D.m_dMinimum;
                        m_rangePanOrZoomStartAMax = m_XAxisPrimary3D.m_dMaximum;

                        m_rangePanOrZoomStartBMin = m_ZAxisPrimary3D.m_dMinimum;
                        m_rangePanOrZoomStartBMax = m_ZAxisPrimary3D.m_dMaximum;
                    }
                    break;

                // XY panning stores the primary X range as A and the primary Y range as B.
                case UserInteractiveDeviceButtonAction3D.PanPrimaryXY:
                    {
                        m_rangePanOrZoomStartAMin = m_XAxisPrimary3D.m_dMinimum;
                        m_rangePanOrZoomStartAMax = m_XAxisPrimary3D.m_dMaximum;

                        m_rangePanOrZoomStartBMin = m_YAxisPrimary3D.m_dMinimum;
                        m_rangePanOrZoomStartBMax = m_YAxisPrimary3D.m_dMaximum;
                    }
                    break;

                // YZ panning stores the primary Y range as A and the primary Z range as B.
                case UserInteractiveDeviceButtonAction3D.PanPrimaryYZ:
                    {
                        m_rangePanOrZoomStartAMin = m_YAxisPrimary3D.m_dMinimum;
                        m_rangePanOrZoomStartAMax = m_YAxisPrimary3D.m_dMaximum;

                        m_rangePanOrZoomStartBMin = m_ZAxisPrimary3D.m_dMinimum;
                        m_rangePanOrZoomStartBMax = m_ZAxisPrimary3D.m_dMaximum;
                    }
                    break;
            }
        }
    }
}

/*
 * Handles pointer input for a 3D chart view. It turns the pointer position into a pick ray, finds
 * the nearest object the ray hits, and routes button-down, move and wheel events to chart parts in
 * a fixed priority order. Hit testing collects candidate hits from meshes, volumes, series, walls,
 * axes, rectangles and polygons into the reused list nvjol, sorts them by distance and takes the
 * nearest. Move and wheel handling share m_currentMsgHolder, the object that has claimed input,
 * and m_ViewportInteractiveObject, the last object whose button-down was taken here; an object
 * claims the holder only while it is free. Wheel events over an axis pan or zoom its range, and
 * HitDetection tests the point written to nvjsa against the box's half extents for a zoom or pan
 * flag.
 */
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Series3D;
using ElvaRo.WinForms.Charting.Titles;
using SharpDX;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ElvaRo.WinForms.Charting.Views.View3D
{
    public partial class View3D : View3DBase
    {
        #region Methods

        /// <summary>
        /// Reports whether the ray-box point for the given zoom or pan flag lies inside the chart
        /// box. Two-axis flags test one face pairing. Single-axis flags try two pairings in turn
        /// and leave in nvjsb the last pairing whose intersection call succeeded, or None if
        /// neither succeeded. Flags other than the nine handled ones return false and leave nvjsb
        /// unchanged.
        /// </summary>
        private bool HitDetection(UserInteractiveDeviceButtonAction3D flag)
        {
            // The point is checked against X and Y half extents, so the box is treated as centred
            // on the origin. Example: width 100 and height 50 give bounds of ±50 and ±25. A point
            // at X 60, Y 10 fails; one at X -50, Y 25 passes because the bounds are inclusive.
            if (flag == UserInteractiveDeviceButtonAction3D.ZoomXY ||
                flag == UserInteractiveDeviceButtonAction3D.PanPrimaryXY)
            {
                //it's XY
                //check out of bounds
                if (HandleRayBoundingBoxIntersection(ref nvjrz, out nvjsa))
                {
                    float halfWidth = (float)(m_dimensions.m_dWidth / 2.0);
                    float halfHeight = (float)(m_dimensions.m_dHeight / 2.0);
                    if (-halfWidth <= nvjsa.X && nvjsa.X <= halfWidth && -halfHeight <= nvjsa.Y && nvjsa.Y <= halfHeight)
                    {
                        return true;
                    }
                }
            }
            else if (flag == UserInteractiveDeviceButtonAction3D.ZoomXZ ||
                flag == UserInteractiveDeviceButtonAction3D.PanPrimaryXZ)
            {
                //it's XZ
                //check out of bounds
                if (HandleRayBoundingBoxIntersection2(ref nvjrz, out nvjsa))
                {
                    float halfWidth = (float)(m_dimensions.m_dWidth / 2.0);
                    float halfDepth = (float)(m_dimensions.m_dDepth / 2.0);
                    // The same inclusive test on the X and Z half extents for the XZ pairing.
                    if (-halfWidth <= nvjsa.X && nvjsa.X <= halfWidth && -halfDepth <= nvjsa.Z && nvjsa.Z <= halfDepth)
                    {
                        return true;
                    }
                }
            }
            else if (flag == UserInteractiveDeviceButtonAction3D.ZoomYZ ||
                flag == UserInteractiveDeviceButtonAction3D.PanPrimaryYZ)
            {
                //it's YZ
                //check out of bounds
                if (HandleRayBoundingBoxIntersection3(ref nvjrz, out nvjsa))
                {
                    float halfHeight = (float)(m_dimensions.m_dHeight / 2.0);
                    float halfDepth = (float)(m_dimensions.m_dDepth / 2.0);
                    // YZ pairing: Y is checked against half the height and Z against half the
                    // depth.
                    if (-halfHeight <= nvjsa.Y && nvjsa.Y <= halfHeight && -halfDepth <= nvjsa.Z && nvjsa.Z <= halfDepth)
                    {
                        return true;
                    }
                }
            }
            else if (flag == UserInteractiveDeviceButtonAction3D.ZoomX)
            {
                // Reset first so that a search where no intersection call succeeds reports None.
                // Each later step overwrites nvjsb only after its intersection call succeeds.
                nvjsb = UserInteractiveDeviceButtonAction3D.None;

                //check XZ first
                if (HandleRayBoundingBoxIntersection2(ref nvjrz, out nvjsa))
                {
                    // The XZ intersection was found, and it wins if its point is in bounds.
                    nvjsb = UserInteractiveDeviceButtonAction3D.ZoomXZ;

                    float halfWidth = (float)(m_dimensions.m_dWidth / 2.0);
                    float halfDepth = (float)(m_dimensions.m_dDepth / 2.0);
                    if (-halfWidth <= nvjsa.X && nvjsa.X <= halfWidth && -halfDepth <= nvjsa.Z && nvjsa.Z <= halfDepth)
                    {
                        return true;
                    }

                    // The XZ point fell outside the box, so XY is tried next, reusing halfWidth
                    // from the XZ test.
                    if (HandleRayBoundingBoxIntersection(ref nvjrz, out nvjsa))
                    {
                        nvjsb = UserInteractiveDeviceButtonAction3D.ZoomXY;

                        float halfHeight = (float)(m_dimensions.m_dHeight / 2.0);
                        if (-halfWidth <= nvjsa.X && nvjsa.X <= halfWidth && -halfHeight <= nvjsa.Y && nvjsa.Y <= halfHeight)
                        {
                            return true;
                        }
                    }
                }
                else if (HandleRayBoundingBoxIntersection(ref nvjrz, out nvjsa))
                {
                    // The XZ intersection call failed, so XY is the only remaining candidate for
                    // ZoomX.
                    nvjsb = UserInteractiveDeviceButtonAction3D.ZoomXY;
                    //it's XY
                    //check out of bounds
                    float halfWidth = (float)(m_dimensions.m_dWidth / 2.0);
                    float halfHeight = (float)(m_dimensions.m_dHeight / 2.0);
                    if (-halfWidth <= nvjsa.X && nvjsa.X <= halfWidth && -halfHeight <= nvjsa.Y && nvjsa.Y <= halfHeight)
                    {
                        return true;
                    }
                }
            }
            else if (flag == UserInteractiveDeviceButtonAction3D.ZoomY)
            {
                // ZoomY mirrors ZoomX, with XY tried first and YZ second; both pairings contain
                // the Y axis.
                nvjsb = UserInteractiveDeviceButtonAction3D.None;

                //check XY first
                if (HandleRayBoundingBoxIntersection(ref nvjrz, out nvjsa))
                {
                    nvjsb = UserInteractiveDeviceButtonAction3D.ZoomXY;

                    float halfWidth = (float)(m_dimensions.m_dWidth / 2.0);
                    float halfHeight = (float)(m_dimensions.m_dHeight / 2.0);
                    if (-halfWidth <= nvjsa.X && nvjsa.X <= halfWidth && -halfHeight <= nvjsa.Y && nvjsa.Y <= halfHeight)
                    {
                        return true;
                    }

                    // The XY point is outside the box, so YZ is tried, reusing halfHeight from
                    // above.
                    if (HandleRayBoundingBoxIntersection3(ref nvjrz, out nvjsa))
                    {
                        nvjsb = UserInteractiveDeviceButtonAction3D.ZoomYZ;
                        
                        float halfDepth = (float)(m_dimensions.m_dDepth / 2.0);
                        if (-halfDepth <= nvjsa.Z && nvjsa.Z <= halfDepth && -halfHeight <= nvjsa.Y && nvjsa.Y <= halfHeight)
                        {
                            return true;
                        }
                    }
                }
                else if (HandleRayBoundingBoxIntersection3(ref nvjrz, out nvjsa))
                {
                    // The XY intersection call failed, so YZ is the only remaining candidate for
                    // ZoomY.
                    nvjsb = UserInteractiveDeviceButtonAction3D.ZoomYZ;

                    //it's YZ
                    //check out of bounds
                    float halfHeight = (float)(m_dimensions.m_dHeight / 2.0);
                    float halfDepth = (float)(m_dimensions.m_dDepth / 2.0);
                    if (-halfDepth <= nvjsa.Z && nvjsa.Z <= halfDepth && -halfHeight <= nvjsa.Y && nvjsa.Y <= halfHeight)
                    {
                        return true;
                    }
                }
            }
            else if (flag == UserInteractiveDeviceButtonAction3D.ZoomZ)
            {
                // ZoomZ tries XZ first and YZ second, the two pairings that contain Z.
                nvjsb = UserInteractiveDeviceButtonAction3D.None;
                //check XZ first
                if (HandleRayBoundingBoxIntersection2(ref nvjrz, out nvjsa))
                {
                    nvjsb = UserInteractiveDeviceButtonAction3D.ZoomXZ;
                    float halfWidth = (float)(m_dimensions.m_dWidth / 2.0);
                    float halfDepth = (float)(m_dimensions.m_dDepth / 2.0);
                    if (-halfWidth <= nvjsa.X && nvjsa.X <= halfWidth && -halfDepth <= nvjsa.Z && nvjsa.Z <= halfDepth)
                    {
                        return true;
                    }

                    // The XZ point is out of bounds, so YZ is tried with halfDepth reused.
                    if (HandleRayBoundingBoxIntersection3(ref nvjrz, out nvjsa))
                    {
                        nvjsb = UserInteractiveDeviceButtonAction3D.ZoomYZ;
                        float halfHeight = (float)(m_dimensions.m_dHeight / 2.0);
                        if (-halfDepth <= nvjsa.Z && nvjsa.Z <= halfDepth && -halfHeight <= nvjsa.Y && nvjsa.Y <= halfHeight)
                        {
                            return true;
                        }
                    }
                }
                else if (HandleRayBoundingBoxIntersection3(ref nvjrz, out nvjsa))
                {
                    nvjsb = UserInteractiveDeviceButtonAction3D.ZoomYZ;

                    //it's YZ
                    //check out of bounds
                    float halfHeight = (float)(m_dimensions.m_dHeight / 2.0);
                    float halfDepth = (float)(m_dimensions.m_dDepth / 2.0);
                    if (-halfDepth <= nvjsa.Z && nvjsa.Z <= halfDepth && -halfHeight <= nvjsa.Y && nvjsa.Y <= halfHeight)
                    {
                        return true;
                    }
                }
            }

            // Reached when no intersection call succeeded or every point found fell outside the
            // box.
            return false;
        }


        /// <summary>
        /// Delivers a button-down to axes, rectangles and polygons directly and passes every other
        /// item to the base class. For those three types it returns true only when the item leaves
        /// the Idle state and no object holds input yet. In that case the item takes the holder and
        /// becomes m_ViewportInteractiveObject, and a different previous viewport object is first
        /// set back to idle.
        /// </summary>
        protected override bool HandleDeviceButtonDownAction(UserInteractiveDeviceEventArgs eventArguments,
                bool bIsOutsideGraphArea, UserInteractiveObject item)
        {
            if (item is Axis3DBase)
            {
                (item as Axis3DBase).HandleDeviceEvent(eventArguments, UserInteractiveDeviceEventType.ButtonDown, m_mouseRay, HandlerWasInvoked.Itself);
                // The item stayed idle after its own handler ran, so the press was not taken. The
                // base handler is not called for this type.
                if (item.m_state != UserInteractiveObject.InteractionState.Idle)
                {
                    // Another object already holds input, so this item does not take over even
                    // though it reacted to the press.
                    if (m_currentMsgHolder.UserInteractiveObject == null)
                    {
                        m_currentMsgHolder.UserInteractiveObject = item;
                        if (m_ViewportInteractiveObject != item)
                        {
                            // Only one viewport object stays active: the old one is idled before
                            // the new one replaces it.
                            SetInteractiveObjectToIdle(m_ViewportInteractiveObject);
                        }
                        m_ViewportInteractiveObject = item;
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else if (item is Rectangle3D)
            {
                (item as Rectangle3D).Rectangle3D_HandleDeviceEvent(eventArguments, UserInteractiveDeviceEventType.ButtonDown, m_mouseRay, HandlerWasInvoked.Itself);
                if (item.m_state != UserInteractiveObject.InteractionState.Idle)
                {
                    if (m_currentMsgHolder.UserInteractiveObject == null)
                    {
                        m_currentMsgHolder.UserInteractiveObject = item;
                        if (m_ViewportInteractiveObject != item)
                        {
                            SetInteractiveObjectToIdle(m_ViewportInteractiveObject);
                        }
                        m_ViewportInteractiveObject = item;
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else if (item is Polygon3D)
            {
                (item as Polygon3D).Rectangle3D_HandleDeviceEvent(eventArguments, UserInteractiveDeviceEventType.ButtonDown, m_mouseRay, HandlerWasInvoked.Itself);
                // Polygons follow the same claim rule as axes and rectangles.
                if (item.m_state != UserInteractiveObject.InteractionState.Idle)
                {
                    if (m_currentMsgHolder.UserInteractiveObject == null)
                    {
                        m_currentMsgHolder.UserInteractiveObject = item;
                        if (m_ViewportInteractiveObject != item)
                        {
                            SetInteractiveObjectToIdle(m_ViewportInteractiveObject);
                        }
                        m_ViewportInteractiveObject = item;
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            // Items of any other type, and a null item, go to the base handler.
            return base.HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, item);
        }

        /// <summary>
        /// Returns the object nearest along the ray among visible candidates, or null when nothing
        /// is hit. Each candidate type reports a hit and a distance. The results are pooled in
        /// nvjol with the current button state and sorted ascending, so the smallest distance wins
        /// whatever the candidate type.
        /// </summary>
        private object GetHoveredItem(UserInteractiveDeviceEventArgs eventArgs, Ray ray)
        {
            object hoveredObj = null;
            List<SeriesBase3D> list3DSeries = GetAll3DSeries();

            // nvjol is created on first use with room for ten entries and cleared on later calls.
            // Each call therefore discards the results of the previous one.
            if (nvjol == null)
            {
                nvjol = new List<HitDetectionResults>(10);
            }
            else
            {
                nvjol.Clear();
            }

            // Pointer position in device-independent pixels, truncated to whole pixels for the hit
            // tests that take screen coordinates.
            Double2 mousePos = m_chart.PointDIP;
            int mouseX = (int)mousePos.X;
            int mouseY = (int)mousePos.Y;

            // distancef is shared by the hit tests below. Each result copies it into a new
            // HitDetectionResults right after the test that set it.
            float distancef = 0;
            
            if (m_listMeshModels != null)
            {
                foreach (MeshModel meshModel in m_listMeshModels ?? Enumerable.Empty<MeshModel>())
                {
                    if (meshModel.m_bVisible)
                    {
                        bool hit = meshModel.DetectRayHit(mouseX, mouseY, ray, out distancef);
                        // A mesh also needs m_bUserInteraction to count as a hit.
                        if (hit && meshModel.m_bUserInteraction)
                        {
                            HitDetectionResults result = CreateResult(eventArgs, distancef, meshModel);
                            nvjol.Add(result);
                        }
                    }
                }
            }
            if (m_listVolumeModels != null)
            {
                foreach (VolumeModel volumeModel in m_listVolumeModels ?? Enumerable.Empty<VolumeModel>())
                {
                    if (volumeModel.m_bVisible)
                    {
                        bool hit = volumeModel.DetectRayHit(mouseX, mouseY, ray, out distancef);
                        if (hit)
                        {
                            HitDetectionResults result = CreateResult(eventArgs, distancef, volumeModel);
                            nvjol.Add(result);
                        }
                    }
                }
            }

            //loop through 3D series
            DetectSeriesHits(list3DSeries, nvjol, mouseX, mouseY, ray, eventArgs);
                                    
            // A wall counts only when it is visible, hit, and not too sharply angled to the camera
            // position as judged by IsTooSharpToInteractWith. Because of the && order, the angle
            // check runs only after a hit.
            foreach (WallBase wall in GetWalls())
            {
                if (wall.m_bVisible && wall.DetectRayHit(mouseX, mouseY, ray, out distancef) && !wall.IsTooSharpToInteractWith(m_camera.m_vCameraPosition))
                {
                    HitDetectionResults result = CreateResult(eventArgs, distancef, wall);
                    nvjol.Add(result);
                }
            }

            foreach (Axis3DBase axis in GetAxes())
            {
                // labelHitType is required by the first DetectRayHit overload but is not read
                // afterwards.
                Axis3DBase.LabelHitType labelHitType = Axis3DBase.LabelHitType.None;

                if (axis.m_bVisible)
                {
                    // The screen-coordinate test runs first. The ray-only overload is tried only
                    // when it misses, and its distance is then the one recorded.
                    if (axis.DetectRayHit(mouseX, mouseY, ray, out distancef, out labelHitType)
                        || axis.DetectRayHit(ray, out distancef))
                    {
                        HitDetectionResults result = CreateResult(eventArgs, distancef, axis);
                        nvjol.Add(result);
                    }
                }
            }

            if (m_listRectangles != null)
            {
                foreach (Rectangle3D rect in m_listRectangles ?? Enumerable.Empty<Rectangle3D>())
                {
                    if (rect.m_bVisible)
                    {
                        bool hit = rect.DetectRayHit(mouseX, mouseY, ray, out distancef);
                        if (hit)
                        {
                            HitDetectionResults result = CreateResult(eventArgs, distancef, rect);
                            nvjol.Add(result);
                        }
                    }
                }
            }

            if (m_listPolygons != null)
            {
                foreach (Polygon3D polygon in m_listPolygons ?? Enumerable.Empty<Polygon3D>())
                {
                    if (polygon.m_bVisible)
                    {
                        // The out point from the polygon test is not needed; only the hit flag and
                        // the distance are kept.
                        Vector3 dummy;
                        bool hit = polygon.DetectRayHit(mouseX, mouseY, ray, out distancef, out dummy);
                        if (hit)
                        {
                            HitDetectionResults result = CreateResult(eventArgs, distancef, polygon);
                            nvjol.Add(result);
                        }
                    }
                }
            }

            // Sorting by distance puts the nearest hit at index 0. Example: a wall at 4.0 and a
            // series at 2.5 sort as series then wall, so the series is returned.
            nvjol.Sort(CompareHitDetectionResults);
            if (nvjol.Count > 0)
            {
                hoveredObj = nvjol[0].obj;
            }
            else
            {
                hoveredObj = null;
            }

            return hoveredObj;
        }

        /// <summary>
        /// Runs the ray test for each visible series in a parallel loop configured by
        /// ParallelSettings.Options and appends every hit to hitList. The test runs outside the
        /// lock, so series are tested concurrently; only the append to the shared list is
        /// serialised, because List&lt;T&gt; does not support concurrent writes. The order of
        /// appended hits can differ between runs, so callers sort the list afterwards, as
        /// GetHoveredItem does.
        /// </summary>
        internal void DetectSeriesHits(List<SeriesBase3D> list3DSeries, List<HitDetectionResults> hitList, int mouseX, int mouseY, Ray ray, UserInteractiveDeviceEventArgs eventArgs)
        {
            // Lock token local to this call and shared by all iterations of the loop.
            object syncToken = new object();

            Parallel.ForEach(list3DSeries, ParallelSettings.Options, series =>
            {
                if (series.m_bVisible)
                {
                    // Declared inside the lambda so each iteration has its own distance.
                    float distancef;
                    bool hit2 = series.DetectRayHit(mouseX, mouseY, ray, out distancef);

                    if (hit2)
                    {
                        HitDetectionResults result = CreateResult(eventArgs, distancef, series);
                        lock (syncToken)
                        {
                            hitList.Add(result);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Packs an object with its hit distance and the buttons held in the event, so hits from
        /// every source share one result shape.
        /// </summary>
        internal static HitDetectionResults CreateResult(UserInteractiveDeviceEventArgs eventArgs, float distance, object obj)
        {
            return new HitDetectionResults() { obj = obj, distance = distance, buttons = eventArgs.ButtonsState };
        }

        /// <summary>
        /// Orders hits by ascending distance for List.Sort. Distances 2.5 and 4.0 give -1, equal
        /// distances give 0, and anything else gives 1.
        /// </summary>
        internal static int CompareHitDetectionResults(HitDetectionResults first, HitDetectionResults second)
        {
            if (first.distance < second.distance)
            {
                return -1;
            }
            if (first.distance == second.distance)
            {
                return 0;
            }
            return 1;
        }

        /// <summary>
        /// Routes a pointer move to chart parts in priority order and returns true as soon as one
        /// of them handles it. It refreshes m_mouseRay from the pointer, then gives the event to
        /// the object holding input. After that it tries, in order, the title, scroll bars, legend
        /// box, annotations, hovered object, series, meshes, volumes, axis titles, walls and
        /// rectangles. The holder is remembered in objButtonDownHandlerInvoked and skipped by the
        /// title, legend, annotation, series, mesh, volume, axis-title, wall and rectangle passes.
        /// </summary>
        protected override bool UserInteractiveDeviceMoved(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, Charting.LanneRen chart)
        {
            if (chart == null || m_cmbResources == null)
                return false;

            bool isOutsideGraphArea = !this.m_bUserInteractiveDeviceIsOverGraph;

            Double2 mousePos = m_chart.PointDIP;
            int mouseX = (int)mousePos.X;
            int mouseY = (int)mousePos.Y;

            // The ray is set before the base handler runs, so the base class and every pass below
            // see the ray for this move.
            m_mouseRay = GetPickRay(new Vector2(mouseX, mouseY));

            // A true result from the base handler ends processing here, and this method then
            // returns false.
            if (base.UserInteractiveDeviceMoved(eventArguments, eventType, chart) == true)
            {
                return false;
            }

            UserInteractiveObject objButtonDownHandlerInvoked = null;

            // Only a holder in an active state, meaning not Idle, IdleOver or Release, gets the
            // move ahead of everything else.
            if (m_currentMsgHolder.UserInteractiveObject is UserInteractiveObject)
            {
                UserInteractiveObject currentObject = m_currentMsgHolder.UserInteractiveObject as UserInteractiveObject;

                if (currentObject.m_state != UserInteractiveObject.InteractionState.IdleOver
                    && currentObject.m_state != UserInteractiveObject.InteractionState.Idle
                    && currentObject.m_state != UserInteractiveObject.InteractionState.Release)
                {
                    objButtonDownHandlerInvoked = currentObject;
                    bool bResult = false;
                    // Axes, walls, series, meshes and volumes are called with the event type and
                    // HandlerWasInvoked.Itself. Other holders go through the overload that takes
                    // the outside flag, passed here as false.
                    if (currentObject is Axis3DBase)
                    {
                        bResult = HandleDeviceMoveAction(eventArguments, eventType, currentObject, HandlerWasInvoked.Itself);
                    }
                    else if (currentObject is WallBase)
                    {
                        bResult = HandleDeviceMoveAction(eventArguments, eventType, currentObject, HandlerWasInvoked.Itself);
                    }
                    else if (currentObject is SeriesBase3D)
                    {
                        bResult = HandleDeviceMoveAction(eventArguments, eventType, currentObject, HandlerWasInvoked.Itself);
                    }
                    else if (currentObject is MeshModel)
                    {
                        bResult = HandleDeviceMoveAction(eventArguments, eventType, currentObject, HandlerWasInvoked.Itself);
                    }
                    else if (currentObject is VolumeModel)
                    {
                        bResult = HandleDeviceMoveAction(eventArguments, eventType, currentObject, HandlerWasInvoked.Itself);
                    }
                    else
                    {
                        bResult = HandleDeviceMoveAction(eventArguments, false, currentObject);
                    }

                    if (bResult)
                    {
                        return true;
                    }
                    // The holder did not consume the move, so input is released and the passes
                    // below decide who gets it.
                    m_currentMsgHolder.UserInteractiveObject = null;
                }
                else if (currentObject.m_state == UserInteractiveObject.InteractionState.Idle)
                {
                    // An idle holder is released at once. A holder in IdleOver or Release keeps
                    // the slot and is not sent the move here.
                    m_currentMsgHolder.UserInteractiveObject = null;
                }
            }

            //Title
            if (m_chart.m_title.m_bVisible)
            {
                if (m_chart.m_title.m_bUserInteraction)
                {
                    // The title gets the move here only if it is not the holder that already
                    // received it above.
                    if (objButtonDownHandlerInvoked != m_chart.m_title)
                    {
                        if (HandleDeviceMoveAction(eventArguments, isOutsideGraphArea, m_chart.m_title))
                        {
                            return true;
                        }
                    }
                }
            }
            

            // The scroll bar handlers receive the holder so they can skip it the same way.
            if (HandleHorizontalScrollBarsDeviceMove(eventArguments, isOutsideGraphArea, objButtonDownHandlerInvoked))
            {
                return true;
            }

            if (HandleVerticalScrollBarsDeviceMove(eventArguments, isOutsideGraphArea, objButtonDownHandlerInvoked))
            {
                return true;
            }


            // Fetched once and used both for legend highlighting and for the series pass further
            // down.
            List<SeriesBase3D> list3DSeries = GetAll3DSeries();

            if (m_legendBox3D != null)
            {
                // These two legend fields are cleared on every move before any legend check runs.
                m_legendBox3D.m_owlo3d = null;
                m_legendBox3D.m_legendBox3D = null;

                if (m_legendBox3D.m_bVisible)
                {
                    if (m_legendBox3D.m_bUserInteraction)
                    {
                        if (objButtonDownHandlerInvoked != m_legendBox3D)
                        {
                            bool bChanged = false;

                            // Entry highlighting runs only when LegendBoxTitleStateUpdateEnabled
                            // allows it.
                            if (m_legendBox3D.LegendBoxTitleStateUpdateEnabled())
                            {
                                // bCondition limits highlighting to at most one entry, the first
                                // one the pointer lies within. Every other entry is unhighlighted
                                // in the same pass.
                                bool bCondition = false;

                            
                                m_legendBox3D.m_bAnyItemHighlighted = false;
                                foreach (SeriesBase3D item in list3DSeries)
                                {
                                    // Each series is treated as its own legend entry. The series
                                    // whose highlight flag changes is its m_oOwner cast to
                                    // SeriesBase3D.
                                    LegendBoxObject lbo = (LegendBoxObject)item;
                                    bool preHighLightStatus = false;
                                    bool postHighLightStatus = false;
                                    SeriesBase3D owner = lbo.m_oOwner as SeriesBase3D;
                                    if (owner != null)
                                    {
                                        preHighLightStatus = owner.m_bIsSeriesHighlighted;
                                        IHighlightingItemInt iitem = owner;
                                        // Example: with three series and the pointer over both the
                                        // second and third entries, only the second is
                                        // highlighted, because bCondition is already true when the
                                        // third is checked.
                                        if (bCondition == false && lbo.LiesWithin(mouseX, mouseY, m_legendBox3D, this))
                                        {
                                            if (lbo is IHighlightingItemInt)
                                            {
                                                (lbo as IHighlightingItemInt).SetHighlighted(true);
                                            }

                                            if (iitem != null)
                                            {
                                                iitem.SetSeriesHighlighted(true);
                                            }

                                            // bChanged records that a highlight changed, so the
                                            // move counts as handled even if nothing below takes
                                            // it.
                                            bChanged = true;
                                            bCondition = true;
                                        }
                                        else
                                        {
                                            if (lbo is IHighlightingItemInt)
                                            {
                                                (lbo as IHighlightingItemInt).SetHighlighted(false);
                                            }

                                            if (iitem != null)
                                            {
                                                iitem.SetSeriesHighlighted(false);
                                            }

                                            // Clearing an entry counts as a change only when its
                                            // series was highlighted before.
                                            if (preHighLightStatus != owner.m_bIsSeriesHighlighted)
                                            {
                                                bChanged = true;
                                            }
                                        }
                                        postHighLightStatus = owner.m_bIsSeriesHighlighted;
                                    }

                                    // The legend box is told about each series whose highlight
                                    // flag actually flipped. A null owner leaves both flags false,
                                    // so owner is non-null whenever this call is made.
                                    if (preHighLightStatus != postHighLightStatus)
                                    {
                                        HandleMarkerHighLighting(owner, postHighLightStatus);
                                    }
                                   
                                }

                                // An entry is under the pointer. The legend records its previous
                                // state, marks an item highlighted, takes the holder if it is
                                // free, and returns true before its scroll bars or the box itself
                                // are tried.
                                if (bCondition)
                                {
                                    m_legendBox3D.m_previousState = m_legendBox3D.m_state;
                                    m_legendBox3D.m_bAnyItemHighlighted = true;

                                    if (m_currentMsgHolder.UserInteractiveObject == null)
                                    {
                                        m_currentMsgHolder.UserInteractiveObject = m_legendBox3D;
                                    }

                                    m_legendBox3D.m_bTitleHover = true;
                                    return true;
                                }
                            }
                            // The pointer left every entry while the legend box is idle, so any
                            // remaining series highlight and the flag are cleared.
                            if (m_legendBox3D.m_bAnyItemHighlighted && (m_legendBox3D.m_state == UserInteractiveObject.InteractionState.Idle))
                            {
                                foreach (SeriesBase3D item in list3DSeries)
                                {
                                    SeriesBase3D owner = ((LegendBoxObject)item).m_oOwner as SeriesBase3D;

                                    if (owner != null)
                                    {
                                        IHighlightingItemInt iitem = owner;

                                        if (iitem != null)
                                        {
                                            iitem.SetSeriesHighlighted(false);
                                        }
                                    }
                                }

                                m_legendBox3D.m_bAnyItemHighlighted = false;
                            }

                            // Legend scroll bars are tried before the box itself. On either path,
                            // m_bTitleHover is set when a highlight changed.
                            if (HandleDeviceMoveOnLegendBoxScrollBars(m_legendBox3D, eventArguments, isOutsideGraphArea))
                            {
                                if (bChanged)
                                {
                                    m_legendBox3D.m_bTitleHover = true;
                                }
                                return true;
                            }


                            if (HandleDeviceMoveAction(eventArguments, isOutsideGraphArea, m_legendBox3D))
                            {
                                if (bChanged)
                                {
                                    m_legendBox3D.m_bTitleHover = true;
                                }
                                return true;
                            }

                            // Nothing claimed the move, but a highlight changed, so the move still
                            // counts as handled.
                            if (bChanged)
                                return true;

                        }
                    }
                }

            }

            // Annotations are walked from the end of the list, so later entries get the move
            // first. Only visible ones other than the holder are tried.
            for (int i = m_listAnnotations.Count - 1; 0 <= i; i--)
            {
                ElvaRo.WinForms.Charting.Annotations.Annotation3D item = m_listAnnotations[i];
                if (item.m_bVisible)
                {
                    if (objButtonDownHandlerInvoked != item)
                    {
                        if (HandleDeviceMoveAction(eventArguments, isOutsideGraphArea, item))
                        {
                            return true;
                        }
                    }
                }
            }

            // The nearest hit along m_mouseRay gets the move first, marked HandledByAnother. A
            // nearest hit that is not a UserInteractiveObject becomes null.
            UserInteractiveObject hoveredObj = this.GetHoveredItem(eventArguments, m_mouseRay) as UserInteractiveObject;

            if (hoveredObj != null)
            {
                if (HandleDeviceMoveAction(eventArguments, eventType, hoveredObj, HandlerWasInvoked.HandledByAnother))
                {
                    // When the hovered object takes the move and differs from m_lastHoveredObject,
                    // the previous one is set back to idle.
                    if (this.m_lastHoveredObject != null && this.m_lastHoveredObject != hoveredObj)
                    {
                        SetInteractiveObjectToIdle(this.m_lastHoveredObject as UserInteractiveObject);
                    }
                    return true;
                }
            }

            // Every visible series other than the holder receives the move. It is marked
            // HandledByAnother when it is the hovered object and Neither otherwise, so the hovered
            // series can be offered the move a second time here.
            foreach (SeriesBase3D item in list3DSeries)
            {
                HandlerWasInvoked handlerWasInvoked = HandlerWasInvoked.Neither;
                if (hoveredObj == item)
                {
                    handlerWasInvoked = HandlerWasInvoked.HandledByAnother;
                }
                if (item.m_bVisible)
                {
                    if (objButtonDownHandlerInvoked != item)
                    {
                        if (HandleDeviceMoveAction(eventArguments, eventType, item, handlerWasInvoked))
                        {
                            return true;
                        }
                    }
                }
            }


            // Handle meshModel moves
            if (m_listMeshModels != null)
            {
                // Meshes follow the same rule as series: visible, not the holder, and flagged when
                // hovered.
                foreach (MeshModel item in m_listMeshModels ?? Enumerable.Empty<MeshModel>())
                {
                    if (item.m_bVisible)
                    {
                        if (objButtonDownHandlerInvoked != item)
                        {
                            HandlerWasInvoked handlerWasInvoked = HandlerWasInvoked.Neither;
                            if (hoveredObj == item)
                            {
                                handlerWasInvoked = HandlerWasInvoked.HandledByAnother;
                            }
                            if (HandleDeviceMoveAction(eventArguments, eventType, item, handlerWasInvoked))
                            {
                                return true;
                            }
                        }
                    }
                }
            }


            // Handle volumeModel moves
            if (m_listVolumeModels != null)
            {
                // Volumes follow the same rule as series and meshes.
                foreach (VolumeModel item in m_listVolumeModels ?? Enumerable.Empty<VolumeModel>())
                {
                    if (item.m_bVisible)
                    {
                        if (objButtonDownHandlerInvoked != item)
                        {
                            HandlerWasInvoked handlerWasInvoked = HandlerWasInvoked.Neither;
                            if (hoveredObj == item)
                            {
                                handlerWasInvoked = HandlerWasInvoked.HandledByAnother;
                            }
                            if (HandleDeviceMoveAction(eventArguments, eventType, item, handlerWasInvoked))
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            //axis titles
            {
                // Axis titles come from StoreAxisTitlesToAList, which already excludes the holder,
                // and each is sent with HandlerWasInvoked.Itself.
                List<AxisTitle3D> obj = this.StoreAxisTitlesToAList(objButtonDownHandlerInvoked);

                foreach (AxisTitle3D item in obj)
                {
                    HandlerWasInvoked hwi = HandlerWasInvoked.Itself;

                    if (HandleDeviceMoveAction(eventArguments, eventType, item, hwi))
                    {
                        return true;
                    }
                }
            }

            // Walls follow the series rule, with the hovered wall flagged HandledByAnother.
            foreach (WallBase item in GetWalls())
            {
                HandlerWasInvoked handlerWasInvoked = HandlerWasInvoked.Neither;
                if (hoveredObj == item)
                {
                    handlerWasInvoked = HandlerWasInvoked.HandledByAnother;
                }
                if (item.m_bVisible)
                {
                    if (objButtonDownHandlerInvoked != item)
                    {
                        if (HandleDeviceMoveAction(eventArguments, eventType, item, handlerWasInvoked))
                        {
                            return true;
                        }
                    }
                }
            }


            // Rectangles are the last pass. If none of them takes the move, the method returns
            // false.
            if (m_listRectangles  != null)
            {
                foreach (Rectangle3D rect in m_listRectangles ?? Enumerable.Empty<Rectangle3D>())
                {
                    HandlerWasInvoked handlerWasInvoked = HandlerWasInvoked.Neither;
                    if (hoveredObj == rect)
                    {
                        handlerWasInvoked = HandlerWasInvoked.HandledByAnother;
                    }
                    if (rect.m_bVisible)
                    {
                        if (objButtonDownHandlerInvoked != rect)
                        {
                            if (HandleDeviceMoveAction(eventArguments, eventType, rect, handlerWasInvoked))
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Collects the titles of visible axes, keeping a title only if it is visible, interactive
        /// and not the object io. The order is primary X, Y, Z, then secondary X, Y, Z. A null axis
        /// is skipped, so the list holds zero to six titles, and the capacity of six matches that
        /// maximum.
        /// </summary>
        private List<AxisTitle3D> StoreAxisTitlesToAList(UserInteractiveObject io)
        {
            List<AxisTitle3D> obj = new List<AxisTitle3D>(6);

            if (m_XAxisPrimary3D != null && m_XAxisPrimary3D.m_bVisible && m_XAxisPrimary3D.Title != null)
            {
                AxisTitle3D ob = m_XAxisPrimary3D.Title;
                if (ob.m_bVisible && ob.m_bUserInteraction && io != ob)
                {
                    obj.Add(ob);
                }
            }
            if (m_YAxisPrimary3D != null && m_YAxisPrimary3D.m_bVisible && m_YAxisPrimary3D.Title != null)
            {
                AxisTitle3D ob = m_YAxisPrimary3D.Title;
                if (ob.m_bVisible && ob.m_bUserInteraction && io != ob)
                {
                    obj.Add(ob);
                }
            }
            if (m_ZAxisPrimary3D != null && m_ZAxisPrimary3D.m_bVisible && m_ZAxisPrimary3D.Title != null)
            {
                AxisTitle3D ob = m_ZAxisPrimary3D.Title;
                if (ob.m_bVisible && ob.m_bUserInteraction && io != ob)
                {
                    obj.Add(ob);
                }
            }
            if (m_XAxisSecondary3D != null && m_XAxisSecondary3D.m_bVisible && m_XAxisSecondary3D.Title != null)
            {
                AxisTitle3D ob = m_XAxisSecondary3D.Title;
                if (ob.m_bVisible && ob.m_bUserInteraction && io != ob)
                {
                    obj.Add(ob);
                }
            }
            if (m_YAxisSecondary3D != null && m_YAxisSecondary3D.m_bVisible && m_YAxisSecondary3D.Title != null)
            {
                AxisTitle3D ob = m_YAxisSecondary3D.Title;
                if (ob.m_bVisible && ob.m_bUserInteraction && io != ob)
                {
                    obj.Add(ob);
                }
            }
            if (m_ZAxisSecondary3D != null && m_ZAxisSecondary3D.m_bVisible && m_ZAxisSecondary3D.Title != null)
            {
                AxisTitle3D ob = m_ZAxisSecondary3D.Title;
                if (ob.m_bVisible && ob.m_bUserInteraction && io != ob)
                {
                    obj.Add(ob);
                }
            }

            return obj;
        }

        /// <summary>
        /// Forwards a series highlight change to the legend box. It reads m_legendBox3D without a
        /// null check; its only caller here runs inside the m_legendBox3D != null block.
        /// </summary>
        private void HandleMarkerHighLighting(SeriesBase3D owner3D, bool bHighlightStatus)
        {
            if (owner3D != null)
            {
                m_legendBox3D.OnSeriesHighlightChanged(bHighlightStatus, owner3D);
            }
        }


        /// <summary>
        /// Handle the wheel scroll event.
        /// </summary>
        /// <param name="eventArguments">The UserInteractiveDeviceEventArgs data.</param>
        /// <param name="chart">LanneRen 3D or 2D XY or 2DPie or PolarChart</param>
        /// <returns></returns>
        public override bool WheelScrolled(UserInteractiveDeviceEventArgs eventArguments, LanneRen chart)
        {
            // Without a chart nothing is handled.
            if (chart == null)
                return false;

            bool isOutsideGraphArea = !this.m_bUserInteractiveDeviceIsOverGraph;

            #region Panning & zooming that occurs via the mouse wheel

            // Wheel pan and zoom run only when m_mouseWheelAction is set. The hovered item must be
            // an axis, and the axis's ray-only hit test must also succeed.
            if (m_zoomPanOptions.m_mouseWheelAction != AxisWheelAction.None)
            {
                Double2 mousePos = m_chart.PointDIP;
                int mouseX = (int)mousePos.X;
                int mouseY = (int)mousePos.Y;

                m_mouseRay = GetPickRay(new Vector2(mouseX, mouseY));
                object obj = GetHoveredItem(eventArguments, m_mouseRay);

                if (obj != null && obj is Axis3DBase)
                {
                    Axis3DBase selectedAxis = obj as Axis3DBase;

                    float hitPoint = 0.0f;
                    if (selectedAxis.DetectRayHit(m_mouseRay, out hitPoint))
                    {
                        // A positive wheel delta counts as forward; zero or negative counts as
                        // backward.
                        bool Scroll_Forward = 0 < eventArguments.Delta;
                        
                        if (m_zoomPanOptions.m_mouseWheelAction == AxisWheelAction.Pan)
                        {
                            //Pan single axis
                            MoveAxisViewOnMouseWheel(Scroll_Forward, selectedAxis);

                            // After any wheel pan or zoom, the axis takes the holder, replacing
                            // any object already there, and the event is consumed.
                            m_currentMsgHolder.UserInteractiveObject = selectedAxis;
                            return true;
                        }
                        else if (m_zoomPanOptions.m_mouseWheelAction == AxisWheelAction.PanAll)
                        {
                            //Pan all axes
                            if (selectedAxis is AxisX3D)
                            {
                                // The primary and secondary axes of the same dimension move
                                // together. Either may be null, and MoveAxisViewOnMouseWheel
                                // skips a null axis.
                                this.MoveAxisViewOnMouseWheel(Scroll_Forward, m_XAxisPrimary3D);
                                this.MoveAxisViewOnMouseWheel(Scroll_Forward, m_XAxisSecondary3D);
                            }
                            else if (selectedAxis is AxisY3D)
                            {
                                // The Y and Z cases use the same pairing of primary and secondary
                                // axes as X.
                                this.MoveAxisViewOnMouseWheel(Scroll_Forward, m_YAxisPrimary3D);
                                this.MoveAxisViewOnMouseWheel(Scroll_Forward, m_YAxisSecondary3D);
                            }
                            else if (selectedAxis is AxisZ3D)
                            {
                                this.MoveAxisViewOnMouseWheel(Scroll_Forward, m_ZAxisPrimary3D);
                                this.MoveAxisViewOnMouseWheel(Scroll_Forward, m_ZAxisSecondary3D);
                            }

                            m_currentMsgHolder.UserInteractiveObject = selectedAxis;
                            return true;
                        }
                        else if (m_zoomPanOptions.m_mouseWheelAction == AxisWheelAction.Zoom)
                        {
                            //Zoom single axis
                            this.ZoomAxisViewOnMouseWheel(Scroll_Forward, selectedAxis, selectedAxis.CalculatorHitAxisValue(m_mouseRay));

                            m_currentMsgHolder.UserInteractiveObject = selectedAxis;
                            return true;
                        }
                        else if (m_zoomPanOptions.m_mouseWheelAction == AxisWheelAction.ZoomAll)
                        {
                            //Zoom all axes
                            float zoomPoint = selectedAxis.CalculatorHitAxisValue(m_mouseRay);
                            
                            // The zoom point is taken once from the selected axis and used for
                            // both axes of that dimension, so they zoom about the same value.
                            if (selectedAxis is AxisX3D)
                            {
                                this.ZoomAxisViewOnMouseWheel(Scroll_Forward, m_XAxisPrimary3D, zoomPoint);
                                this.ZoomAxisViewOnMouseWheel(Scroll_Forward, m_XAxisSecondary3D, zoomPoint);
                            }
                            else if (selectedAxis is AxisY3D)
                            {
                                this.ZoomAxisViewOnMouseWheel(Scroll_Forward, m_YAxisPrimary3D, zoomPoint);
                                this.ZoomAxisViewOnMouseWheel(Scroll_Forward, m_YAxisSecondary3D, zoomPoint);
                            }
                            else if (selectedAxis is AxisZ3D)
                            {
                                this.ZoomAxisViewOnMouseWheel(Scroll_Forward, m_ZAxisPrimary3D, zoomPoint);
                                this.ZoomAxisViewOnMouseWheel(Scroll_Forward, m_ZAxisSecondary3D, zoomPoint);
                            }

                            m_currentMsgHolder.UserInteractiveObject = selectedAxis;
                            return true;
                        }
                    }
                }
            }

            #endregion

            // The base wheel handler gets the event here only when no viewport object is set.
            // Otherwise the viewport object is considered first.
            if (m_ViewportInteractiveObject == null && base.WheelScrolled(eventArguments, chart))
            {
                return true;
            }


            if (this.SkippingNonvisualised == false && m_ViewportInteractiveObject != null)
            {
                UserInteractiveObject obj = m_ViewportInteractiveObject;

                // A viewport object in Idle or IdleOver is normally skipped. An Annotation3D in
                // those states still receives the wheel while m_bIsOnScreen is true.
                bool ignore = (obj.m_state == UserInteractiveObject.InteractionState.IdleOver || obj.m_state == UserInteractiveObject.InteractionState.Idle);
                if (obj is Annotation3D)
                {
                    ignore = ignore && !(obj as Annotation3D).m_bIsOnScreen;
                }

                if (ignore == false)
                {
                    // The event is forwarded through the cooldown path with
                    // HandlerWasInvoked.Itself.
                    obj.ForwardUserInteractiveDeviceEventsToHandlerWithCooldown(eventArguments, UserInteractiveDeviceEventType.WheelScrolled, HandlerWasInvoked.Itself, false, isOutsideGraphArea, false);


                    // Leaving the idle state counts as taking the wheel. The object claims the
                    // holder only if it is free.
                    if (obj.m_state != UserInteractiveObject.InteractionState.Idle)
                    {
                        if (m_currentMsgHolder.UserInteractiveObject == null)
                        {
                            m_currentMsgHolder.UserInteractiveObject = obj;
                        }
                        return true;
                    }
                }
                else if (base.WheelScrolled(eventArguments, chart))
                {
                    // Only a skipped viewport object falls back to the base handler. One that was
                    // sent the event but stayed idle does not, and the method returns false.
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Move the single axis view range by scrolling with mouse wheel
        /// </summary>
        /// <param name="flag">True for forwards, false for backwards</param>
        /// <param name="selectedAxis">The axis to scroll.</param>
        private void MoveAxisViewOnMouseWheel(bool flag, Axis3DBase selectedAxis)
        {
            // The range moves only for a non-null axis that allows both user interaction and mouse
            // scrolling; otherwise nothing changes.
            if (selectedAxis != null && selectedAxis.m_bUserInteraction && selectedAxis.m_bAllowMouseScrolling)
            {
                // Forward shifts the range down and backward shifts it up, each by one hundredth
                // of its span.
                int sign = (flag) ? -1 : 1;

                double min = selectedAxis.m_dMinimum;
                double max = selectedAxis.m_dMaximum;

                // Example: with minimum 0 and maximum 50, forward gives diff 50 and scroll -0.5,
                // so the new range is -0.5 to 49.5 with the span kept. Backward gives 0.5 to 50.5.
                double diff = selectedAxis.m_dMaximum - selectedAxis.m_dMinimum;
                double scroll = selectedAxis.m_dMinimum + sign * diff / 100;
                
                // The reference counter is raised under the rendering lock before the range
                // changes and lowered afterwards, so it stays above its prior value throughout
                // SetRange and HandleMouseScroll.
                lock (m_chart.m_oRenderingSyncToken)
                {
                    m_chart.m_iSkippingNonvisualised_ReferenceCounter++;
                }

                selectedAxis.SetRange(scroll, scroll + diff);
                // HandleMouseScroll receives the range as it was before SetRange.
                selectedAxis.HandleMouseScroll(min, max);

                lock (m_chart.m_oRenderingSyncToken)
                {
                    m_chart.m_iSkippingNonvisualised_ReferenceCounter--;
                }
            }
        }
        #endregion
    }
}

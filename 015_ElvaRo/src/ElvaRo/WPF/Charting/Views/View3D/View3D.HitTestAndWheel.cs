/*
 * Routes pointer input in the 3D view. On each move a pick ray is built from the chart's pointer
 * position (rjped) and stored in rbmot. FindClosestObjectUnderPointer hit-tests meshes, volumes,
 * series (in parallel), walls, axes, rectangles and polygons against that ray and returns the
 * nearest object. UserInteractiveDeviceMoved offers the move to each candidate in a fixed order
 * and stops at the first that reports it handled: the base view, the captured object, the title,
 * scroll bars, the legend box, annotations, the nearest hit, then each series, model, axis title,
 * wall and rectangle. The button-down and wheel handlers share mibMouseOn.Item (the captured
 * object) and m_mibSelected (the last pressed object), and the wheel handler pans or zooms the
 * axis under the pointer. IsPointerOnZoomPanPlane checks whether the mouse-down ray lands inside
 * the chart box on the plane that matches a zoom or pan action.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting.Annotations;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.Series3D;
using ElvaRo.WPF.Charting.Titles;
using SharpDX;

namespace ElvaRo.WPF.Charting.Views.View3D
{
    #region 3D

    public partial class View3D : View3DBase
    {
        /// <summary>
        /// For ZoomX, ZoomY and ZoomZ the single-axis actions, m_zoomPlaneForSingleAxis is set to the plane that was
        /// actually hit (XY, XZ or YZ), or to None if no plane was hit. A plane only counts when
        /// the projected point m_zoomPointIntersectStartW lies inside the chart's half-extents. For example, with a
        /// width of 200 and a height of 100, an X value of 100 passes (the bounds are inclusive)
        /// and a Y value of 51 fails.
        /// </summary>
        private bool IsPointerOnZoomPanPlane(UserInteractiveDeviceButtonAction3D action)
		{
			// For the two-axis zoom and pan actions only the plane that matches the action is
			// tested, and m_zoomPlaneForSingleAxis is left untouched on these paths.
			if (action == UserInteractiveDeviceButtonAction3D.ZoomXY || action == UserInteractiveDeviceButtonAction3D.PanPrimaryXY)
			{
				// The intersection is written into the field m_zoomPointIntersectStartW, so on a
				// plane hit the field keeps that point even when the bounds test below fails and
				// the method returns false.
				if (GetXYPlaneIntersectPoint(ref m_rayMouseDown, out m_zoomPointIntersectStartW))
				{
					// The bounds test treats the chart box as centred on the origin, so each
					// half-extent gives a symmetric range. Only X and Y are checked, because a
					// point on the XY plane has no Z extent to test.
					float halfWidth = (float)(base.m_dimensions.m_dWidth / 2.0);
					float halfHeight = (float)(base.m_dimensions.m_dHeight / 2.0);
					if (-halfWidth <= m_zoomPointIntersectStartW.X && m_zoomPointIntersectStartW.X <= halfWidth && -halfHeight <= m_zoomPointIntersectStartW.Y && m_zoomPointIntersectStartW.Y <= halfHeight)
					{
						return true;
					}
				}
			}
			else if (action == UserInteractiveDeviceButtonAction3D.ZoomXZ || action == UserInteractiveDeviceButtonAction3D.PanPrimaryXZ)
			{
				if (GetXZPlaneIntersectPoint(ref m_rayMouseDown, out m_zoomPointIntersectStartW))
				{
					// On the XZ plane the width and depth bound the point and its Y is ignored.
					// For example, a depth of 80 accepts Z values from -40 to 40.
					float halfWidth = (float)(base.m_dimensions.m_dWidth / 2.0);
					float halfDepth = (float)(base.m_dimensions.m_dDepth / 2.0);
					if (-halfWidth <= m_zoomPointIntersectStartW.X && m_zoomPointIntersectStartW.X <= halfWidth && -halfDepth <= m_zoomPointIntersectStartW.Z && m_zoomPointIntersectStartW.Z <= halfDepth)
					{
						return true;
					}
				}
			}
			else if (action == UserInteractiveDeviceButtonAction3D.ZoomYZ || action == UserInteractiveDeviceButtonAction3D.PanPrimaryYZ)
			{
				if (GetYZPlaneIntersectPoint(ref m_rayMouseDown, out m_zoomPointIntersectStartW))
				{
					// On the YZ plane the height and depth bound the point, and X is not checked.
					float halfHeight = (float)(base.m_dimensions.m_dHeight / 2.0);
					float halfDepth = (float)(base.m_dimensions.m_dDepth / 2.0);
					if (-halfHeight <= m_zoomPointIntersectStartW.Y && m_zoomPointIntersectStartW.Y <= halfHeight && -halfDepth <= m_zoomPointIntersectStartW.Z && m_zoomPointIntersectStartW.Z <= halfDepth)
					{
						return true;
					}
				}
			}
			else if (action == UserInteractiveDeviceButtonAction3D.ZoomX)
			{
				// The XZ plane is tried first and the XY plane second. If the ray meets XZ outside
				// its bounds, m_zoomPlaneForSingleAxis stays ZoomXZ, m_zoomPointIntersectStartW is overwritten by the XY test, and the
				// method can still return false with m_zoomPlaneForSingleAxis pointing at the last plane tried.
				m_zoomPlaneForSingleAxis = UserInteractiveDeviceButtonAction3D.None;
				// Both planes tried for ZoomX contain the X axis. If the ray misses XZ entirely,
				// control goes to the else branch, which tries XY alone.
				if (GetXZPlaneIntersectPoint(ref m_rayMouseDown, out m_zoomPointIntersectStartW))
				{
					m_zoomPlaneForSingleAxis = UserInteractiveDeviceButtonAction3D.ZoomXZ;
					float halfWidth = (float)(base.m_dimensions.m_dWidth / 2.0);
					float halfDepth = (float)(base.m_dimensions.m_dDepth / 2.0);
					if (-halfWidth <= m_zoomPointIntersectStartW.X && m_zoomPointIntersectStartW.X <= halfWidth && -halfDepth <= m_zoomPointIntersectStartW.Z && m_zoomPointIntersectStartW.Z <= halfDepth)
					{
						return true;
					}
					// Reached only when XZ was hit but the point fell outside it. halfWidth from
					// the XZ test is reused here, and only halfHeight is newly computed.
					if (GetXYPlaneIntersectPoint(ref m_rayMouseDown, out m_zoomPointIntersectStartW))
					{
						m_zoomPlaneForSingleAxis = UserInteractiveDeviceButtonAction3D.ZoomXY;
						float halfHeight = (float)(base.m_dimensions.m_dHeight / 2.0);
						if (-halfWidth <= m_zoomPointIntersectStartW.X && m_zoomPointIntersectStartW.X <= halfWidth && -halfHeight <= m_zoomPointIntersectStartW.Y && m_zoomPointIntersectStartW.Y <= halfHeight)
						{
							return true;
						}
					}
				}
				else if (GetXYPlaneIntersectPoint(ref m_rayMouseDown, out m_zoomPointIntersectStartW))
				{
					// Only XY was hit. The plane is recorded before the bounds test, so a false
					// return still leaves ZoomXY here.
					m_zoomPlaneForSingleAxis = UserInteractiveDeviceButtonAction3D.ZoomXY;
					float halfWidth = (float)(base.m_dimensions.m_dWidth / 2.0);
					float halfHeight = (float)(base.m_dimensions.m_dHeight / 2.0);
					if (-halfWidth <= m_zoomPointIntersectStartW.X && m_zoomPointIntersectStartW.X <= halfWidth && -halfHeight <= m_zoomPointIntersectStartW.Y && m_zoomPointIntersectStartW.Y <= halfHeight)
					{
						return true;
					}
				}
			}
			else if (action == UserInteractiveDeviceButtonAction3D.ZoomY)
			{
				// For ZoomY, XY is tried first and YZ second; both planes contain the Y axis. The
				// reset means a ray that misses both planes leaves None.
				m_zoomPlaneForSingleAxis = UserInteractiveDeviceButtonAction3D.None;
				if (GetXYPlaneIntersectPoint(ref m_rayMouseDown, out m_zoomPointIntersectStartW))
				{
					m_zoomPlaneForSingleAxis = UserInteractiveDeviceButtonAction3D.ZoomXY;
					float halfWidth = (float)(base.m_dimensions.m_dWidth / 2.0);
					float halfHeight = (float)(base.m_dimensions.m_dHeight / 2.0);
					if (-halfWidth <= m_zoomPointIntersectStartW.X && m_zoomPointIntersectStartW.X <= halfWidth && -halfHeight <= m_zoomPointIntersectStartW.Y && m_zoomPointIntersectStartW.Y <= halfHeight)
					{
						return true;
					}
					// Fallback after an out-of-bounds XY hit. halfHeight is reused, and the Y
					// range is the same on both planes.
					if (GetYZPlaneIntersectPoint(ref m_rayMouseDown, out m_zoomPointIntersectStartW))
					{
						m_zoomPlaneForSingleAxis = UserInteractiveDeviceButtonAction3D.ZoomYZ;
						float halfDepth = (float)(base.m_dimensions.m_dDepth / 2.0);
						if (-halfDepth <= m_zoomPointIntersectStartW.Z && m_zoomPointIntersectStartW.Z <= halfDepth && -halfHeight <= m_zoomPointIntersectStartW.Y && m_zoomPointIntersectStartW.Y <= halfHeight)
						{
							return true;
						}
					}
				}
				else if (GetYZPlaneIntersectPoint(ref m_rayMouseDown, out m_zoomPointIntersectStartW))
				{
					// YZ is the only plane hit, and m_zoomPlaneForSingleAxis records it whether or
					// not the bounds test passes.
					m_zoomPlaneForSingleAxis = UserInteractiveDeviceButtonAction3D.ZoomYZ;
					float halfHeight = (float)(base.m_dimensions.m_dHeight / 2.0);
					float halfDepth = (float)(base.m_dimensions.m_dDepth / 2.0);
					if (-halfDepth <= m_zoomPointIntersectStartW.Z && m_zoomPointIntersectStartW.Z <= halfDepth && -halfHeight <= m_zoomPointIntersectStartW.Y && m_zoomPointIntersectStartW.Y <= halfHeight)
					{
						return true;
					}
				}
			}
			else if (action == UserInteractiveDeviceButtonAction3D.ZoomZ)
			{
				// For ZoomZ, XZ is tried first and YZ second, the two planes that contain the Z
				// axis.
				m_zoomPlaneForSingleAxis = UserInteractiveDeviceButtonAction3D.None;
				if (GetXZPlaneIntersectPoint(ref m_rayMouseDown, out m_zoomPointIntersectStartW))
				{
					m_zoomPlaneForSingleAxis = UserInteractiveDeviceButtonAction3D.ZoomXZ;
					float halfWidth = (float)(base.m_dimensions.m_dWidth / 2.0);
					float halfDepth = (float)(base.m_dimensions.m_dDepth / 2.0);
					if (-halfWidth <= m_zoomPointIntersectStartW.X && m_zoomPointIntersectStartW.X <= halfWidth && -halfDepth <= m_zoomPointIntersectStartW.Z && m_zoomPointIntersectStartW.Z <= halfDepth)
					{
						return true;
					}
					// Fallback after an out-of-bounds XZ hit. halfDepth is reused and only
					// halfHeight is added for the YZ test.
					if (GetYZPlaneIntersectPoint(ref m_rayMouseDown, out m_zoomPointIntersectStartW))
					{
						m_zoomPlaneForSingleAxis = UserInteractiveDeviceButtonAction3D.ZoomYZ;
						float halfHeight = (float)(base.m_dimensions.m_dHeight / 2.0);
						if (-halfDepth <= m_zoomPointIntersectStartW.Z && m_zoomPointIntersectStartW.Z <= halfDepth && -halfHeight <= m_zoomPointIntersectStartW.Y && m_zoomPointIntersectStartW.Y <= halfHeight)
						{
							return true;
						}
					}
				}
				else if (GetYZPlaneIntersectPoint(ref m_rayMouseDown, out m_zoomPointIntersectStartW))
				{
					// YZ alone was hit. The plane is recorded before the bounds check.
					m_zoomPlaneForSingleAxis = UserInteractiveDeviceButtonAction3D.ZoomYZ;
					float halfHeight = (float)(base.m_dimensions.m_dHeight / 2.0);
					float halfDepth = (float)(base.m_dimensions.m_dDepth / 2.0);
					if (-halfDepth <= m_zoomPointIntersectStartW.Z && m_zoomPointIntersectStartW.Z <= halfDepth && -halfHeight <= m_zoomPointIntersectStartW.Y && m_zoomPointIntersectStartW.Y <= halfHeight)
					{
						return true;
					}
				}
			}
			// Reached for any other action, including None, and for every miss or out-of-bounds
			// point.
			return false;
		}

        /// <summary>
		/// Handles device button down action on user interactive device.
		/// </summary>
		protected override bool HandleDeviceButtonDownAction(UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea, UserInteractiveObject item)
        {
            // Each branch captures the item as the active object (mibMouseOn.Item) only when the press
            // moved it out of Idle and no other object already holds the capture. That way the
            // first object to react owns the drag. Any previously tracked object in m_mibSelected is idled
            // so that two objects are never left in a pressed state.
            if (item is Axis3DBase)
            {
                (item as Axis3DBase).InteractiveObjectStateChanged(eventArguments, UserInteractiveDeviceEventType.ButtonDown, rbmot, global::ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown);
                // The state is read after InteractiveObjectStateChanged, so it reflects how the
                // axis reacted to this press. The pick ray passed in is the rbmot value built by
                // the last move event.
                if (item.m_interactionState != UserInteractiveObject.InteractionState.Idle && mibMouseOn.Item == null)
                {
                    mibMouseOn.Item = item;
                    if (m_mibSelected != item)
                        SetInteractiveObjectToIdle(m_mibSelected);

                    // The pressed object becomes the one m_mibSelected tracks, and WheelScrolled
                    // later routes wheel input to it.
                    m_mibSelected = item;
                    return true;
                }
                // Returns false when the axis stayed Idle or another object already holds the
                // capture. m_mibSelected is then left unchanged.
                return false;
            }
            else if (item is Rectangle3D)
            {
                (item as Rectangle3D).InteractiveObjectStateChanged(eventArguments, UserInteractiveDeviceEventType.ButtonDown, rbmot, global::ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown);
                // Rectangles follow the same capture rule as axes.
                if (item.m_interactionState != UserInteractiveObject.InteractionState.Idle && mibMouseOn.Item == null)
                {
                    mibMouseOn.Item = item;
                    if (m_mibSelected != item)
                        SetInteractiveObjectToIdle(m_mibSelected);

                    m_mibSelected = item;
                    return true;
                }
                return false;
            }
            else if (item is Polygon3D)
            {
                (item as Polygon3D).InteractiveObjectStateChanged(eventArguments, UserInteractiveDeviceEventType.ButtonDown, rbmot, global::ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown);
                // Polygons follow the same capture rule as axes.
                if (item.m_interactionState != UserInteractiveObject.InteractionState.Idle && mibMouseOn.Item == null)
                {
                    mibMouseOn.Item = item;
                    if (m_mibSelected != item)
                        SetInteractiveObjectToIdle(m_mibSelected);

                    m_mibSelected = item;
                    return true;
                }
                return false;
            }
            else
                return base.HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, item);
        }

        /// <summary>
        /// Every visible candidate is hit-tested against the pointer ray and the nearest hit is
        /// returned, or null when nothing is hit. The list m_listNearestMousedObjects is reused between calls to avoid
        /// allocating a new one each time, and it is cleared first so that hits from the previous
        /// event are never mixed in.
        /// </summary>
        private Object FindClosestObjectUnderPointer(UserInteractiveDeviceEventArgs eventArguments, Ray ray)
		{
			Object obj = null;
			// The series are gathered before the list is reset and are hit-tested later by
			// HitTestSeries.
			List<SeriesBase3D> list = GetAll3DSeries();
			if (m_listNearestMousedObjects == null)
			{
				m_listNearestMousedObjects = new List<UserInteractiveObjectHitInfo3D>(10);
			}
			else
			{
				m_listNearestMousedObjects.Clear();
			}
			// The pointer position is truncated to whole pixels. Each IsPositionOver test receives
			// both these pixel coordinates and the 3D ray.
			Double2 rbizo = base.m_Chart.rjped;
			int x = (int)rbizo.X; // mouse x position
			int y = (int)rbizo.Y; // mouse y position
			// distance is reused as the out value for every candidate, and it is copied into a hit
			// record only when that candidate's test passes.
			float distance = 0f;
			if (m_listMeshModels != null)
			{
				foreach (MeshModel meshModel in m_listMeshModels)
				{
					// Mesh models must have m_bUserInteraction set as well as be visible, while
					// the volume models below are tested on visibility alone.
					if (meshModel.m_bVisible && meshModel.m_bUserInteraction && meshModel.IsPositionOver(x, y, ray, out distance))
					{
						UserInteractiveObjectHitInfo3D item = CreateHitResult(eventArguments, distance, meshModel);
						m_listNearestMousedObjects.Add(item);
					}
				}
			}
			if (m_listVolumeModels != null)
			{
				foreach (VolumeModel volumeModel in m_listVolumeModels)
				{
					if (volumeModel.m_bVisible && volumeModel.IsPositionOver(x, y, ray, out distance))
					{
						UserInteractiveObjectHitInfo3D item2 = CreateHitResult(eventArguments, distance, volumeModel);
						m_listNearestMousedObjects.Add(item2);
					}
				}
			}
			// The series hits are appended in no fixed order, which does not matter because the
			// whole list is sorted by distance afterwards.
			HitTestSeries(list, m_listNearestMousedObjects, x, y, ray, eventArguments);
			foreach (WallBase wallBase in GetWalls())
			{
				// IsAutoHiddenByViewPoint is evaluated last, so it runs only for visible walls
				// that are already under the pointer. A wall hidden for the current camera
				// location never becomes a hit.
				if (wallBase.m_bVisible && wallBase.IsPositionOver(x, y, ray, out distance) && !wallBase.IsAutoHiddenByViewPoint(base.m_camera.cameraLocation))
				{
					UserInteractiveObjectHitInfo3D item3 = CreateHitResult(eventArguments, distance, wallBase);
					m_listNearestMousedObjects.Add(item3);
				}
			}
			foreach (Axis3DBase axis3DBase in GetAxes())
			{
				// The hit area from HitTest is not used here. A hit on either the axis body or the
				// axis line counts, and when HitTest fails the distance comes from
				// HitTestAxisLine.
				Axis3DBase.AxisHitArea value = Axis3DBase.AxisHitArea.None;
				if (axis3DBase.m_bVisible && (axis3DBase.HitTest(x, y, ray, out distance, out value) || axis3DBase.HitTestAxisLine(ray, out distance)))
				{
					UserInteractiveObjectHitInfo3D item4 = CreateHitResult(eventArguments, distance, axis3DBase);
					m_listNearestMousedObjects.Add(item4);
				}
			}
			if (m_listRectangles != null)
			{
				foreach (Rectangle3D rectangle3DRef in m_listRectangles)
				{
					if (rectangle3DRef.m_bVisible && rectangle3DRef.IsPositionOver(x, y, ray, out distance))
					{
						UserInteractiveObjectHitInfo3D item5 = CreateHitResult(eventArguments, distance, rectangle3DRef);
						m_listNearestMousedObjects.Add(item5);
					}
				}
			}
			if (m_listPolygons != null)
			{
				foreach (Polygon3D polygon3DRef in m_listPolygons)
				{
					SharpDX.Vector3 vector;
					// Polygons are tested with TestIntersection, and the intersection point
					// returned in vector is not used.
					if (polygon3DRef.m_bVisible && polygon3DRef.TestIntersection(x, y, ray, out distance, out vector))
					{
						UserInteractiveObjectHitInfo3D item6 = CreateHitResult(eventArguments, distance, polygon3DRef);
						m_listNearestMousedObjects.Add(item6);
					}
				}
			}
			Comparison<UserInteractiveObjectHitInfo3D> comparison = new Comparison<UserInteractiveObjectHitInfo3D>(CompareHitDistances);
			// List.Sort with CompareHitDistances orders the hits nearest first. Sort is not
			// stable, so the order of hits at equal distance is unspecified.
			m_listNearestMousedObjects.Sort(comparison);

			if (m_listNearestMousedObjects.Count > 0)
			{
				// Only the nearest object is returned. The full sorted list stays in
				// m_listNearestMousedObjects until the next call clears it.
				obj = m_listNearestMousedObjects[0].UserInteractiveObject;
			}
			else
			{
				obj = null;
			}
			return obj;
		}

        /// <summary>
        /// The series are hit-tested in parallel, one task per series, and all tasks append into
        /// the shared hits list. A fresh lock object guards
        /// that list, since List&lt;T&gt; is not safe for concurrent Add. The order of the hits is
        /// nondeterministic, which is why the caller sorts by distance afterwards.
        /// </summary>
        internal void HitTestSeries(List<SeriesBase3D> seriesList, List<UserInteractiveObjectHitInfo3D> hits, int x, int y, Ray ray, UserInteractiveDeviceEventArgs eventArguments)
		{
			// The lock object is local, so it serialises only the Adds made by the tasks of this
			// call.
			Object lockObject = new Object();
			// Parallel.ForEach returns only after every series has been processed, so all series
			// hits are in the list when this method returns.
			Parallel.ForEach(seriesList, global::ElvaRo.LCMultiThreading.Options, series =>
			{
				float distance;
				if (series.m_bVisible && series.IsPositionOver(x, y, ray, out distance, false))
				{
					// CreateHitResult runs outside the lock, and only the shared Add is
					// serialised.
					UserInteractiveObjectHitInfo3D hit = CreateHitResult(eventArguments, distance, series);
					lock (lockObject)
					{
						hits.Add(hit);
					}
				}
			});
		}

        /// <summary>
        /// Packs the target, its distance along the ray and the button states at the time of the
        /// event into one hit record. The target is typed as Object so that every kind of hit can
        /// share one list.
        /// </summary>
        internal static UserInteractiveObjectHitInfo3D CreateHitResult(UserInteractiveDeviceEventArgs eventArguments, float distance, Object target)
		{
			return new UserInteractiveObjectHitInfo3D
			{
				UserInteractiveObject = target,
				HitDistance = distance,
				ButtonStates = eventArguments.ButtonsState
			};
		}

        /// <summary>
        /// Orders hits by ascending HitDistance for List.Sort. For example, distances of 3.5 and
        /// 1.2 give 1, so the 1.2 hit sorts first. If either distance is NaN, both tests are false
        /// and 1 is returned.
        /// </summary>
        internal static int CompareHitDistances(UserInteractiveObjectHitInfo3D first, UserInteractiveObjectHitInfo3D second)
		{
			if (first.HitDistance < second.HitDistance)
			{
				return -1;
			}
			if (first.HitDistance == second.HitDistance)
			{
				return 0;
			}
			return 1;
		}

		/// <summary>
		/// Handles user interactive device moved event.
		/// </summary>
		protected override bool UserInteractiveDeviceMoved(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
			// Without a chart or a parent view there is nothing to route the move to.
			if ((chart == null) || (m_Parent == null))
				return false;

			// This flag is passed to the handlers that distinguish pointer positions outside the
			// graph area.
			bool bIsOutsideGraphArea = m_bUserInteractiveDeviceIsOverGraph == false;

			Double2 rbizo = base.m_Chart.rjped;
			int x = (int)rbizo.X;
			int y = (int)rbizo.Y;
			// The pick ray is rebuilt on every move and stored in rbmot. The button-down handler
			// also passes it to InteractiveObjectStateChanged, and FindClosestObjectUnderPointer
			// uses it below.
			rbmot = CreatePickRay(new Vector2(x, y));

			// handle higher in inheritance tree (ViewBase)
			if (base.UserInteractiveDeviceMoved(eventArguments, eventType, chart))
				return false; // event handled

			// object currently being interacted with
			UserInteractiveObject activeObject = null;
			// An object captured in mibMouseOn.Item keeps priority while it is in an active state,
			// that is any state other than Idle, IdleOver or Release. If it declines the move, the
			// capture is dropped.
			if (mibMouseOn.Item is UserInteractiveObject)
			{
				UserInteractiveObject interactiveObject = (mibMouseOn.Item as UserInteractiveObject);
				if ((interactiveObject.m_interactionState != UserInteractiveObject.InteractionState.IdleOver) && (interactiveObject.m_interactionState != UserInteractiveObject.InteractionState.Idle) && (interactiveObject.m_interactionState != UserInteractiveObject.InteractionState.Release))
				{
					activeObject = interactiveObject; // item handled again
					bool flag = false;

					// Axes, walls, series, meshes and volumes get the overload that takes the
					// event type, with an Unknown over-status.
					if (interactiveObject is Axis3DBase)
						flag = HandleDeviceMoveAction(eventArguments, eventType, interactiveObject, global::ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown);
					else if (interactiveObject is WallBase)
						flag = HandleDeviceMoveAction(eventArguments, eventType, interactiveObject, global::ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown);
					else if (interactiveObject is SeriesBase3D)
						flag = HandleDeviceMoveAction(eventArguments, eventType, interactiveObject, global::ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown);
					else if (interactiveObject is MeshModel)
						flag = HandleDeviceMoveAction(eventArguments, eventType, interactiveObject, global::ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown);
					else if (interactiveObject is VolumeModel)
						flag = HandleDeviceMoveAction(eventArguments, eventType, interactiveObject, global::ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown);
					else
						flag = HandleDeviceMoveAction(eventArguments, false, interactiveObject);

					if (flag)
						return true;

					mibMouseOn.Item = null;
				}
				else if (interactiveObject.m_interactionState == UserInteractiveObject.InteractionState.Idle)
				{
					// Only Idle clears the capture here. An object in IdleOver or Release keeps
					// mibMouseOn.Item, but activeObject stays null, so that object is offered the
					// move again in the passes below.
					mibMouseOn.Item = null;
				}
			}

			// Title
			if ((base.m_Chart.m_title.m_bVisible) && (base.m_Chart.m_title.m_bUserInteraction) && (activeObject != base.m_Chart.m_title) &&
				(HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, base.m_Chart.m_title)))
			{
				return true;
			}

			// scroll bars
			if (HandleHorizontalScrollBarsDeviceMove(eventArguments, bIsOutsideGraphArea, activeObject))
				return true;

			if (HandleVerticalScrollBarsDeviceMove(eventArguments, bIsOutsideGraphArea, activeObject))
				return true;

			// The series list is fetched once and shared by the legend box pass and the series
			// pass below.
			List<SeriesBase3D> allSeries = GetAll3DSeries();

			// legend box
			if (m_legendBox3D != null)   // Is LegendBox3D used?
			{
				// Both callback fields are cleared on every move before the legend box is
				// evaluated.
				m_legendBox3D.m_seriesVisibleStateChanged = null;
				m_legendBox3D.m_seriesTitleMouseStateChanged = null;
				if (m_legendBox3D.m_bVisible && m_legendBox3D.m_bUserInteraction && m_legendBox3D != activeObject)
				{
					bool stateUpdated = false;
					if (m_legendBox3D.LegendBoxTitleStateUpdateEnabled()) // Is legend box title state update supposed to be enabled?
					{
						// bUpdated limits the hover to the first series whose legend title is
						// under the pointer. Every later series is un-hovered even if its title
						// also matches.
						bool bUpdated = false;
						m_legendBox3D.rbljn = false;
						foreach (SeriesBase3D seriesBase in allSeries)
						{
							LegendBoxObject item = (LegendBoxObject)seriesBase;

							bool bVisibleUntilUpdate = false; // Previous state for visibility has to be remembered from the beginning to notice changes after evaluation.
							bool bVisibleAfterUpdate = false;
							// The m_bMoveOverTitle flag compared before and after comes from
							// m_obj, not from the iterated series itself.
							SeriesBase3D series_base = item.m_obj as SeriesBase3D;
							if (series_base != null)
							{
								bVisibleUntilUpdate = series_base.m_bMoveOverTitle;

								IHighlightingItemInt item_val2 = series_base as IHighlightingItemInt;

								// Legend box item check
								if (!bUpdated && item.HandlePositionMoveTitle(x, y, m_legendBox3D, this))
								{
									if (item is IHighlightingItemInt)
										(item as IHighlightingItemInt).SetHover(true);

									if (item_val2 != null)
										item_val2.SetLegendbox(true);

									stateUpdated = true;
									bUpdated = true;
								}
								else
								{
									if (item is IHighlightingItemInt)
										(item as IHighlightingItemInt).SetHover(false);

									if (item_val2 != null)
										item_val2.SetLegendbox(false);

									// A series whose hover flag changed also counts as a state
									// update, even when no new hover was set.
									if (bVisibleUntilUpdate != series_base.m_bMoveOverTitle)
										stateUpdated = true;
								}

								bVisibleAfterUpdate = series_base.m_bMoveOverTitle;
							}

							// The visibility callback fires only when m_bMoveOverTitle changed.
							// When m_obj is not a SeriesBase3D both flags stay false and nothing
							// fires.
							if (bVisibleUntilUpdate != bVisibleAfterUpdate)
								UpdateLegendBoxSeriesVisibility(bVisibleAfterUpdate, series_base);
						}

						if (bUpdated)
						{
							m_legendBox3D.m_enumPrevState = m_legendBox3D.m_interactionState;
							// rbljn is set so that the branch below can later clear SetLegendbox
							// on all series once the legend box returns to Idle.
							m_legendBox3D.rbljn = true;

							// The legend box takes the capture only if no other object already
							// holds it.
							if (mibMouseOn.Item == null)
								mibMouseOn.Item = m_legendBox3D;

							m_legendBox3D.m_bCurrentStateChanged = true;

							// Returning here ends the move before annotations and the 3D hit test
							// are consulted.
							return true;
						}
					}

					// This branch runs only once the legend box is Idle after a hover was
					// recorded. It clears the legend box highlight on every series.
					if (m_legendBox3D.rbljn && m_legendBox3D.m_interactionState == UserInteractiveObject.InteractionState.Idle)
					{
						foreach (SeriesBase3D item4 in allSeries)
						{
							LegendBoxObject item3 = (LegendBoxObject)item4;
							SeriesBase3D item2 = item3.m_obj as SeriesBase3D;
							if (item2 != null)
							{
								IHighlightingItemInt item_val3 = item2 as IHighlightingItemInt;

								if (item_val3 != null)
									item_val3.SetLegendbox(false);
							}
						}

						// Highlight attribute gets reset when mouse hovers out of object
						m_legendBox3D.rbljn = false;
					}

					// scroll bar
					if (HandleDeviceMoveOnLegendBoxScrollBars(m_legendBox3D, eventArguments, bIsOutsideGraphArea))
					{
						// A handled scroll-bar move still flags the hover change, so that change
						// is not lost.
						if (stateUpdated)
							m_legendBox3D.m_bCurrentStateChanged = true;

						return true;
					}

					if (HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, m_legendBox3D))
					{
						if (stateUpdated)
							m_legendBox3D.m_bCurrentStateChanged = true;

						return true;
					}

					// Even when no handler took the move, a changed hover state still counts as
					// handled.
					if (stateUpdated)
						return true;
				}
			}

			// annotations
			for (int i = m_listAnnotations.Count - 1; 0 <= i; --i)
			{
				// Annotations are walked from last to first, so the one that comes latest in
				// m_listAnnotations wins when several would react.
				var annotation3d = m_listAnnotations[i];
				if (annotation3d.m_bVisible && (annotation3d != activeObject) && 
					(HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, annotation3d)))
				{
					return true;
				}
			}

			// The nearest hit is found once. It is tried directly with IsOver and then used below
			// to mark exactly one series, model, wall or rectangle as IsOver, while every other
			// candidate gets NotOver.
			UserInteractiveObject itemToHandle = FindClosestObjectUnderPointer(eventArguments, rbmot) as UserInteractiveObject;
			if (itemToHandle != null && (HandleDeviceMoveAction(eventArguments, eventType, itemToHandle, global::ElvaRo.Common.InternalEnums.PositionOverStatus.IsOver)))
			{
				// The previous hover object is idled only when a different object took the move.
				if (m_mibMouseOnPrevious != null && m_mibMouseOnPrevious != itemToHandle as UserInteractiveObject)
					SetInteractiveObjectToIdle(m_mibMouseOnPrevious as UserInteractiveObject);
				return true;
			}

			// series
			foreach (SeriesBase3D series in allSeries)
			{
				// A series that is not the nearest hit still receives the move with NotOver, which
				// lets it react to the pointer leaving it.
				global::ElvaRo.Common.InternalEnums.PositionOverStatus arg = global::ElvaRo.Common.InternalEnums.PositionOverStatus.NotOver;
				if (itemToHandle == series)
					arg = global::ElvaRo.Common.InternalEnums.PositionOverStatus.IsOver;

				if (series.m_bVisible && (series != activeObject) && 
					(HandleDeviceMoveAction(eventArguments, eventType, series, arg)))
				{
					return true;
				}
			}

			// models
			if (m_listMeshModels != null)
				foreach (MeshModel meshModel in m_listMeshModels)
				{
					if (meshModel.m_bVisible && (meshModel != activeObject))
					{
						global::ElvaRo.Common.InternalEnums.PositionOverStatus arg = global::ElvaRo.Common.InternalEnums.PositionOverStatus.NotOver;
						if (itemToHandle == meshModel)
							arg = global::ElvaRo.Common.InternalEnums.PositionOverStatus.IsOver;

						if (HandleDeviceMoveAction(eventArguments, eventType, meshModel, arg))
							return true;
					}
				}

			if (m_listVolumeModels != null)
				foreach (VolumeModel volumeModel in m_listVolumeModels)
				{
					if (volumeModel.m_bVisible && (volumeModel != activeObject))
					{
						global::ElvaRo.Common.InternalEnums.PositionOverStatus arg = global::ElvaRo.Common.InternalEnums.PositionOverStatus.NotOver;
						if (itemToHandle == volumeModel)
							arg = global::ElvaRo.Common.InternalEnums.PositionOverStatus.IsOver;

						if (HandleDeviceMoveAction(eventArguments, eventType, volumeModel, arg))
							return true;
					}
				}

			// titles in axes
			List<AxisTitle3D> axis_titles = GetInteractiveAxisTitles(activeObject); 
			// Axis titles are not part of the ray hit test, so they receive an Unknown over-status
			// and decide for themselves.
			foreach (var axis_title in axis_titles)
			{
				if (HandleDeviceMoveAction(eventArguments, eventType, axis_title, global::ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown))
					return true;
			}

			// walls
			foreach (WallBase wall in GetWalls())
			{
				// The over-status is worked out before the visibility check, and a hidden wall is
				// skipped either way.
				global::ElvaRo.Common.InternalEnums.PositionOverStatus arg = global::ElvaRo.Common.InternalEnums.PositionOverStatus.NotOver;
				if (itemToHandle == wall)
					arg = global::ElvaRo.Common.InternalEnums.PositionOverStatus.IsOver;

				if (wall.m_bVisible && (wall != activeObject) &&
					(HandleDeviceMoveAction(eventArguments, eventType, wall, arg)))
				{
					return true;
				}
			}

			// rectangles
			if (m_listRectangles != null)
			{
				foreach (Rectangle3D rectangle3d in m_listRectangles)
				{
					global::ElvaRo.Common.InternalEnums.PositionOverStatus arg = global::ElvaRo.Common.InternalEnums.PositionOverStatus.NotOver;
					if (itemToHandle == rectangle3d)
						arg = global::ElvaRo.Common.InternalEnums.PositionOverStatus.IsOver;

					if (rectangle3d.m_bVisible && (rectangle3d != activeObject) &&
						(HandleDeviceMoveAction(eventArguments, eventType, rectangle3d, arg)))
					{
						return true;
					}
				}
			}

			// No object took the move.
			return false;
        }

		/// <summary>
		/// Collects the titles of up to six axes, the primary and secondary X, Y and Z. A title is
		/// included only when its axis is visible, the title is visible and interactive, and it is
		/// not the excluded object. Titles come in the order primary X, Y, Z, then secondary X, Y,
		/// Z.
		/// </summary>
		private List<AxisTitle3D> GetInteractiveAxisTitles(UserInteractiveObject excluded)
		{
			List<AxisTitle3D> list = new List<AxisTitle3D>(6);
			if (m_XAxisPrimary3D != null && m_XAxisPrimary3D.m_bVisible && m_XAxisPrimary3D.Title != null)
			{
				AxisTitle3D title = m_XAxisPrimary3D.Title;
				if (title.m_bVisible && title.m_bUserInteraction && (title != excluded))
				{
					list.Add(title);
				}
			}
			if (m_YAxisPrimary3D != null && m_YAxisPrimary3D.m_bVisible && m_YAxisPrimary3D.Title != null)
			{
				AxisTitle3D title2 = m_YAxisPrimary3D.Title;
				if (title2.m_bVisible && title2.m_bUserInteraction && (title2 != excluded))
				{
					list.Add(title2);
				}
			}
			if (m_ZAxisPrimary3D != null && m_ZAxisPrimary3D.m_bVisible && m_ZAxisPrimary3D.Title != null)
			{
				AxisTitle3D title3 = m_ZAxisPrimary3D.Title;
				if (title3.m_bVisible && title3.m_bUserInteraction && (title3 != excluded))
				{
					list.Add(title3);
				}
			}
			if (m_XAxisSecondary3D != null && m_XAxisSecondary3D.m_bVisible && m_XAxisSecondary3D.Title != null)
			{
				AxisTitle3D title4 = m_XAxisSecondary3D.Title;
				if (title4.m_bVisible && title4.m_bUserInteraction && (title4 != excluded))
				{
					list.Add(title4);
				}
			}
			if (m_YAxisSecondary3D != null && m_YAxisSecondary3D.m_bVisible && m_YAxisSecondary3D.Title != null)
			{
				AxisTitle3D title5 = m_YAxisSecondary3D.Title;
				if (title5.m_bVisible && title5.m_bUserInteraction && (title5 != excluded))
				{
					list.Add(title5);
				}
			}
			if (m_ZAxisSecondary3D != null && m_ZAxisSecondary3D.m_bVisible && m_ZAxisSecondary3D.Title != null)
			{
				AxisTitle3D title6 = m_ZAxisSecondary3D.Title;
				if (title6.m_bVisible && title6.m_bUserInteraction && (title6 != excluded))
				{
					list.Add(title6);
				}
			}
			return list;
		}

		/// <summary>
		/// Forwards the change to the legend box's invokeSeriesTitle and ignores a null series.
		/// </summary>
		private void UpdateLegendBoxSeriesVisibility(bool visible, SeriesBase3D series)
		{
			if (series != null)
			{
				m_legendBox3D.invokeSeriesTitle(visible, series);
			}
		}

		/// <summary>
		/// Handles mouse wheel scrolled.
		/// </summary>
		/// <param name="eventArguments">The user interactive device event arguments.</param>
		/// <returns>If the device move action was handled <c>true</c> otherwise <c>false</c>.</returns>
		public override bool WheelScrolled(UserInteractiveDeviceEventArgs eventArguments, LightningChart chart)
		{
			if (chart == null)
				return false;
			bool bIsOutsideGraphArea = m_bUserInteractiveDeviceIsOverGraph == false;

			// Axis wheel actions run only when the pointer's nearest hit is an axis and the ray
			// also meets that axis's line. A hit on the axis body alone falls through to the
			// handling below.
			if (m_zoomPanOptions.m_mouseWheelAction != AxisWheelAction.None)
			{
				Double2 pos = base.m_Chart.rjped;
				int x = (int)pos.X;
				int y = (int)pos.Y;
				rbmot = CreatePickRay(new Vector2(x, y));
				UserInteractiveObject axis = FindClosestObjectUnderPointer(eventArguments, rbmot) as UserInteractiveObject;
				if (axis != null && axis is Axis3DBase)
				{
					Axis3DBase axis3D = (axis as Axis3DBase);
					float axis_position = 0;
					// Only the success of the axis-line test matters here, and the out value is
					// not used.
					if (axis3D.HitTestAxisLine(rbmot, out axis_position))
					{
						// flag is true for a positive Delta, and a Delta of 0 gives false, the
						// same as scrolling down.
						bool flag = 0.0 < eventArguments.Delta;
						if (m_zoomPanOptions.m_mouseWheelAction == AxisWheelAction.Pan)
						{
							// Pan moves only the axis under the pointer, and that axis takes the
							// capture.
							PanAxisByWheel(flag, axis3D);
							mibMouseOn.Item = axis3D;
							return true;
						}
						if (m_zoomPanOptions.m_mouseWheelAction == AxisWheelAction.PanAll)
						{
							// PanAll moves the primary and the secondary axis of whichever
							// dimension was hit, leaving the other dimensions unchanged.
							if (axis3D is AxisX3D)
							{
								PanAxisByWheel(flag, m_XAxisPrimary3D);
								PanAxisByWheel(flag, m_XAxisSecondary3D);
							}
							else if (axis3D is AxisY3D)
							{
								PanAxisByWheel(flag, m_YAxisPrimary3D);
								PanAxisByWheel(flag, m_YAxisSecondary3D);
							}
							else if (axis3D is AxisZ3D)
							{
								PanAxisByWheel(flag, m_ZAxisPrimary3D);
								PanAxisByWheel(flag, m_ZAxisSecondary3D);
							}
							mibMouseOn.Item = axis3D;
							return true;
						}
						if (m_zoomPanOptions.m_mouseWheelAction == AxisWheelAction.Zoom)
						{
							// Zoom centres on the axis coordinate where the pick ray meets the hit
							// axis.
							ZoomAxisAtPosition(flag, axis3D, axis3D.GetCoordinateAtRay(rbmot));
							mibMouseOn.Item = axis3D;
							return true;
						}
						if (m_zoomPanOptions.m_mouseWheelAction == AxisWheelAction.ZoomAll)
						{
							// The coordinate is read once from the hit axis and applied unchanged
							// to both the primary and the secondary axis of that dimension.
							float mousePos = axis3D.GetCoordinateAtRay(rbmot);
							if (axis3D is AxisX3D)
							{
								ZoomAxisAtPosition(flag, m_XAxisPrimary3D, mousePos);
								ZoomAxisAtPosition(flag, m_XAxisSecondary3D, mousePos);
							}
							else if (axis3D is AxisY3D)
							{
								ZoomAxisAtPosition(flag, m_YAxisPrimary3D, mousePos);
								ZoomAxisAtPosition(flag, m_YAxisSecondary3D, mousePos);
							}
							else if (axis3D is AxisZ3D)
							{
								ZoomAxisAtPosition(flag, m_ZAxisPrimary3D, mousePos);
								ZoomAxisAtPosition(flag, m_ZAxisSecondary3D, mousePos);
							}
							mibMouseOn.Item = axis3D;
							return true;
						}
					}

				}
			}

			// The base handler gets the wheel only when no object is tracked in m_mibSelected. Otherwise a
			// tracked object that is still active takes the wheel, and an idle one defers to the
			// base handler. Annotations with rbkpl set take the wheel even when idle.
			if (m_mibSelected == null && base.WheelScrolled(eventArguments, chart))
				return true;

			// send mouse wheel scrolled event to currently interacted user interactive object
			if (!m_bRotationInProgress && m_mibSelected != null)
			{
				// The wheel goes to the object last pressed, but only while no rotation is in
				// progress.
				UserInteractiveObject item = m_mibSelected;
				// An object counts as interacting in any state other than IdleOver or Idle.
				bool isInteracting = item.m_interactionState != UserInteractiveObject.InteractionState.IdleOver && item.m_interactionState != UserInteractiveObject.InteractionState.Idle;
				if (item is Annotation3D)
				{
					// An annotation whose m_bSelected is set counts as interacting even when it is
					// idle.
					isInteracting = (isInteracting || (item as Annotation3D).m_bSelected);
				}
				if (isInteracting)
				{
					// The wheel event is forwarded with an Unknown over-status.
					item.InteractiveDeviceStateChanged(eventArguments, UserInteractiveDeviceEventType.WheelScrolled, global::ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, false, bIsOutsideGraphArea, false);
					// If the object returned to Idle after the wheel, the method falls through to
					// return false, while IdleOver still counts as handled.
					if (item.m_interactionState != UserInteractiveObject.InteractionState.Idle)
					{
						if (mibMouseOn.Item == null)
						{
							mibMouseOn.Item = item;
						}
						return true;
					}
				}
				else if (base.WheelScrolled(eventArguments, chart))
					return true;
			}

			// No object and no axis action took the wheel.
			return false; // event was not handled
		}

		private void PanAxisByWheel(bool scrollUp, Axis3DBase axis)
		{
			// Axes that disallow user interaction or mouse scrolling are left unchanged.
			if (!axis.m_bUserInteraction || !axis.m_bAllowMouseScrolling)
			{
				return;
			}
			// Scrolling up subtracts from the range and scrolling down adds to it, while the range
			// length stays the same.
			int multiplier = (scrollUp ? (-1) : 1);
			double current_min = axis.m_dMinimum;
			double current_max = axis.m_dMaximum;
			double range = axis.m_dMaximum - axis.m_dMinimum;
			// The range shifts by 1% of its length. For example, with a minimum of 0 and a maximum
			// of 200, scrolling up gives -2 to 198 and scrolling down gives 2 to 202.
			double new_min = axis.m_dMinimum + multiplier * range / 100.0; // scroll 1% of range
			lock (base.m_Chart.m_updateLock)
			{
				// m_iUpdateCount is raised under m_updateLock for the span of SetRange and the
				// restore check, and lowered again afterwards.
				base.m_Chart.m_iUpdateCount++;
			}
			axis.SetRange(new_min, new_min + range);
			// CheckAndRestoreAxisRangeOnPan receives the range from before the pan.
			axis.CheckAndRestoreAxisRangeOnPan(current_min, current_max);
			lock (base.m_Chart.m_updateLock)
			{
				base.m_Chart.m_iUpdateCount--;
			}
		}
	}
	#endregion
}

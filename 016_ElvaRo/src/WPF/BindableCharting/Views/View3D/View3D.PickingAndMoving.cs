/*
 * Handles pointer picking and pointer-move dispatch for a 3D chart view. On each move a pick ray
 * is rebuilt from the stored device coordinate. The move then goes, in a fixed order, to the base
 * class, to the object already in an active interaction, to the chart title, the scroll bars, the
 * legend box and the annotations, and then to the nearest object found by ray hit testing. After
 * that every other series, model, axis title, wall and rectangle is offered the move with an
 * over/not-over status. Hit testing collects candidates into a reused list, sorts them by hit
 * distance and takes the first. Button-down on axes, rectangles and polygons claims the clicked
 * item through the shared m_mousedObject and m_activeMousedObject fields. A separate helper
 * intersects the mouse-down ray with a coordinate plane for zoom or pan.
 */
namespace ElvaRo.WPF.BindableCharting.Views.View3D
{
	public partial class View3D : View3DBase
	{
		/// <summary>
		/// Picks a plane from the zoom or pan action and intersects m_rayMouseDown with it, storing
		/// the hit in m_zoomPointIntersectStartW. Returns true only when the point lies inside the
		/// box's centred extents, from minus half to plus half of each dimension in that plane. The
		/// field is overwritten by every intersection attempt, so it can hold an outside point even
		/// when false is returned.
		/// </summary>
		private bool UpdateStartPlaneIntersectionPoint(UserInteractiveDeviceButtonAction3D mouseButtonAction3D)
		{
			if (mouseButtonAction3D == UserInteractiveDeviceButtonAction3D.ZoomXY || mouseButtonAction3D == UserInteractiveDeviceButtonAction3D.PanPrimaryXY)
			{
				if (GetXYPlaneIntersectPoint(ref m_rayMouseDown, out m_zoomPointIntersectStartW))
				{
					// Half extents of the box, because the box is centred on the origin: a width
					// of 200 gives 100, so X must lie in [-100, 100].
					float num = (float)(m_dimensions.m_dWidth / 2.0);
					float num2 = (float)(m_dimensions.m_dHeight / 2.0);
					if ((0f - num) <= m_zoomPointIntersectStartW.X && m_zoomPointIntersectStartW.X <= num && (0f - num2) <= m_zoomPointIntersectStartW.Y && m_zoomPointIntersectStartW.Y <= num2)
					{
						return true;
					}
				}
			}
			else if (mouseButtonAction3D == UserInteractiveDeviceButtonAction3D.ZoomXZ || mouseButtonAction3D == UserInteractiveDeviceButtonAction3D.PanPrimaryXZ)
			{
				if (GetXZPlaneIntersectPoint(ref m_rayMouseDown, out m_zoomPointIntersectStartW))
				{
					float num3 = (float)(m_dimensions.m_dWidth / 2.0);
					float num4 = (float)(m_dimensions.m_dDepth / 2.0);
					if ((0f - num3) <= m_zoomPointIntersectStartW.X && m_zoomPointIntersectStartW.X <= num3 && (0f - num4) <= m_zoomPointIntersectStartW.Z && m_zoomPointIntersectStartW.Z <= num4)
					{
						return true;
					}
				}
			}
			else if (mouseButtonAction3D == UserInteractiveDeviceButtonAction3D.ZoomYZ || mouseButtonAction3D == UserInteractiveDeviceButtonAction3D.PanPrimaryYZ)
			{
				if (GetYZPlaneIntersectPoint(ref m_rayMouseDown, out m_zoomPointIntersectStartW))
				{
					float num5 = (float)(m_dimensions.m_dHeight / 2.0);
					float num6 = (float)(m_dimensions.m_dDepth / 2.0);
					if ((0f - num5) <= m_zoomPointIntersectStartW.Y && m_zoomPointIntersectStartW.Y <= num5 && (0f - num6) <= m_zoomPointIntersectStartW.Z && m_zoomPointIntersectStartW.Z <= num6)
					{
						return true;
					}
				}
			}
			else if (mouseButtonAction3D == UserInteractiveDeviceButtonAction3D.ZoomX)
			{
				// Reset first, so that a ray missing both candidate planes leaves None for callers
				// that read which plane the single-axis zoom used.
				m_zoomPlaneForSingleAxis = UserInteractiveDeviceButtonAction3D.None;
				// X zoom tries the XZ plane first. It falls back to the XY plane when the hit is
				// outside the XZ extents or the ray misses XZ entirely.
				if (GetXZPlaneIntersectPoint(ref m_rayMouseDown, out m_zoomPointIntersectStartW))
				{
					m_zoomPlaneForSingleAxis = UserInteractiveDeviceButtonAction3D.ZoomXZ;
					float num7 = (float)(m_dimensions.m_dWidth / 2.0);
					float num8 = (float)(m_dimensions.m_dDepth / 2.0);
					if ((0f - num7) <= m_zoomPointIntersectStartW.X && m_zoomPointIntersectStartW.X <= num7 && (0f - num8) <= m_zoomPointIntersectStartW.Z && m_zoomPointIntersectStartW.Z <= num8)
					{
						return true;
					}
					// The fallback overwrites the stored point and the plane. If this point is
					// also outside, the method returns false with the plane left as ZoomXY.
					if (GetXYPlaneIntersectPoint(ref m_rayMouseDown, out m_zoomPointIntersectStartW))
					{
						m_zoomPlaneForSingleAxis = UserInteractiveDeviceButtonAction3D.ZoomXY;
						float num9 = (float)(m_dimensions.m_dHeight / 2.0);
						if ((0f - num7) <= m_zoomPointIntersectStartW.X && m_zoomPointIntersectStartW.X <= num7 && (0f - num9) <= m_zoomPointIntersectStartW.Y && m_zoomPointIntersectStartW.Y <= num9)
						{
							return true;
						}
					}
				}
				else if (GetXYPlaneIntersectPoint(ref m_rayMouseDown, out m_zoomPointIntersectStartW))
				{
					// The ray missed the XZ plane, so XY is the only remaining candidate for X
					// zoom.
					m_zoomPlaneForSingleAxis = UserInteractiveDeviceButtonAction3D.ZoomXY;
					float num10 = (float)(m_dimensions.m_dWidth / 2.0);
					float num11 = (float)(m_dimensions.m_dHeight / 2.0);
					if ((0f - num10) <= m_zoomPointIntersectStartW.X && m_zoomPointIntersectStartW.X <= num10 && (0f - num11) <= m_zoomPointIntersectStartW.Y && m_zoomPointIntersectStartW.Y <= num11)
					{
						return true;
					}
				}
			}
			else if (mouseButtonAction3D == UserInteractiveDeviceButtonAction3D.ZoomY)
			{
				// Y zoom tries the XY plane first and falls back to the YZ plane, using the same
				// reset-and-overwrite rules as X zoom.
				m_zoomPlaneForSingleAxis = UserInteractiveDeviceButtonAction3D.None;
				if (GetXYPlaneIntersectPoint(ref m_rayMouseDown, out m_zoomPointIntersectStartW))
				{
					m_zoomPlaneForSingleAxis = UserInteractiveDeviceButtonAction3D.ZoomXY;
					float num12 = (float)(m_dimensions.m_dWidth / 2.0);
					float num13 = (float)(m_dimensions.m_dHeight / 2.0);
					if ((0f - num12) <= m_zoomPointIntersectStartW.X && m_zoomPointIntersectStartW.X <= num12 && (0f - num13) <= m_zoomPointIntersectStartW.Y && m_zoomPointIntersectStartW.Y <= num13)
					{
						return true;
					}
					if (GetYZPlaneIntersectPoint(ref m_rayMouseDown, out m_zoomPointIntersectStartW))
					{
						m_zoomPlaneForSingleAxis = UserInteractiveDeviceButtonAction3D.ZoomYZ;
						float num14 = (float)(m_dimensions.m_dDepth / 2.0);
						// Same box test as the other YZ checks, with Z checked before Y; the order
						// does not change the result.
						if ((0f - num14) <= m_zoomPointIntersectStartW.Z && m_zoomPointIntersectStartW.Z <= num14 && (0f - num13) <= m_zoomPointIntersectStartW.Y && m_zoomPointIntersectStartW.Y <= num13)
						{
							return true;
						}
					}
				}
				else if (GetYZPlaneIntersectPoint(ref m_rayMouseDown, out m_zoomPointIntersectStartW))
				{
					m_zoomPlaneForSingleAxis = UserInteractiveDeviceButtonAction3D.ZoomYZ;
					float num15 = (float)(m_dimensions.m_dHeight / 2.0);
					float num16 = (float)(m_dimensions.m_dDepth / 2.0);
					if ((0f - num16) <= m_zoomPointIntersectStartW.Z && m_zoomPointIntersectStartW.Z <= num16 && (0f - num15) <= m_zoomPointIntersectStartW.Y && m_zoomPointIntersectStartW.Y <= num15)
					{
						return true;
					}
				}
			}
			else if (mouseButtonAction3D == UserInteractiveDeviceButtonAction3D.ZoomZ)
			{
				// Z zoom tries the XZ plane first and falls back to the YZ plane. Both planes
				// contain the Z axis.
				m_zoomPlaneForSingleAxis = UserInteractiveDeviceButtonAction3D.None;
				if (GetXZPlaneIntersectPoint(ref m_rayMouseDown, out m_zoomPointIntersectStartW))
				{
					m_zoomPlaneForSingleAxis = UserInteractiveDeviceButtonAction3D.ZoomXZ;
					float num17 = (float)(m_dimensions.m_dWidth / 2.0);
					float num18 = (float)(m_dimensions.m_dDepth / 2.0);
					if ((0f - num17) <= m_zoomPointIntersectStartW.X && m_zoomPointIntersectStartW.X <= num17 && (0f - num18) <= m_zoomPointIntersectStartW.Z && m_zoomPointIntersectStartW.Z <= num18)
					{
						return true;
					}
					if (GetYZPlaneIntersectPoint(ref m_rayMouseDown, out m_zoomPointIntersectStartW))
					{
						m_zoomPlaneForSingleAxis = UserInteractiveDeviceButtonAction3D.ZoomYZ;
						float num19 = (float)(m_dimensions.m_dHeight / 2.0);
						if ((0f - num18) <= m_zoomPointIntersectStartW.Z && m_zoomPointIntersectStartW.Z <= num18 && (0f - num19) <= m_zoomPointIntersectStartW.Y && m_zoomPointIntersectStartW.Y <= num19)
						{
							return true;
						}
					}
				}
				else if (GetYZPlaneIntersectPoint(ref m_rayMouseDown, out m_zoomPointIntersectStartW))
				{
					m_zoomPlaneForSingleAxis = UserInteractiveDeviceButtonAction3D.ZoomYZ;
					float num20 = (float)(m_dimensions.m_dHeight / 2.0);
					float num21 = (float)(m_dimensions.m_dDepth / 2.0);
					if ((0f - num21) <= m_zoomPointIntersectStartW.Z && m_zoomPointIntersectStartW.Z <= num21 && (0f - num20) <= m_zoomPointIntersectStartW.Y && m_zoomPointIntersectStartW.Y <= num20)
					{
						return true;
					}
				}
			}
			// Reached for any other action, for a ray that misses, or for a hit outside the box
			// extents.
			return false;
		}

		/// <summary>
		/// For axes, rectangles and polygons, first tells the object about the button-down using
		/// the current pick ray. The view then claims the object only if it left the Idle state and
		/// nothing else has claimed this press; otherwise it returns false. All other object types
		/// are handled by the base class.
		/// </summary>
		protected override bool HandleDeviceButtonDownAction(UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea, UserInteractiveObject item)
		{
			if (item is ElvaRo.WPF.BindableCharting.Axes.Axis3DBase)
			{
				(item as ElvaRo.WPF.BindableCharting.Axes.Axis3DBase).InteractiveObjectStateChanged(eventArguments, UserInteractiveDeviceEventType.ButtonDown, m_pickRay, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown);
				// The null check on m_mousedObject.Item means the first object to claim a press
				// wins, and later candidates are refused.
				if (item.m_interactionState != UserInteractiveObject.InteractionState.Idle && m_mousedObject.Item == null)
				{
					m_mousedObject.Item = item;
					if (m_activeMousedObject != item)
					{
						// The previously active object is returned to idle so that only one object
						// shows an active state at a time.
						SetInteractiveObjectToIdle(m_activeMousedObject);
					}
					m_activeMousedObject = item;
					return true;
				}
				return false;
			}
			if (item is Rectangle3D)
			{
				(item as Rectangle3D).InteractiveObjectStateChanged(eventArguments, UserInteractiveDeviceEventType.ButtonDown, m_pickRay, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown);
				if (item.m_interactionState != UserInteractiveObject.InteractionState.Idle && m_mousedObject.Item == null)
				{
					m_mousedObject.Item = item;
					if (m_activeMousedObject != item)
					{
						SetInteractiveObjectToIdle(m_activeMousedObject);
					}
					m_activeMousedObject = item;
					return true;
				}
				return false;
			}
			if (item is Polygon3D)
			{
				(item as Polygon3D).InteractiveObjectStateChanged(eventArguments, UserInteractiveDeviceEventType.ButtonDown, m_pickRay, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown);
				if (item.m_interactionState != UserInteractiveObject.InteractionState.Idle && m_mousedObject.Item == null)
				{
					m_mousedObject.Item = item;
					if (m_activeMousedObject != item)
					{
						SetInteractiveObjectToIdle(m_activeMousedObject);
					}
					m_activeMousedObject = item;
					return true;
				}
				return false;
			}
			return base.HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, item);
		}

		/// <summary>
		/// Ray-tests each interactive category against the current pointer and records a hit
		/// (object, distance, button state) for each one struck. Returns the object with the
		/// smallest hit distance, or null when nothing was hit. Mesh models must also have user
		/// interaction enabled. Walls auto-hidden from the camera's location are skipped even when
		/// the ray hits them.
		/// </summary>
		private object DetectNearestObjectAtMousePosition(UserInteractiveDeviceEventArgs eventArguments, SharpDX.Ray pickRay)
		{
			object result = null;
			System.Collections.Generic.List<ElvaRo.WPF.BindableCharting.Series3D.SeriesBase3D> all3DSeries = GetAll3DSeries();
			// The list is created once with capacity 10 and cleared on later calls, so hits from a
			// previous move never mix in. After return it still holds this move's sorted hits.
			if (m_listNearestMousedObjects == null)
			{
				m_listNearestMousedObjects = new System.Collections.Generic.List<UserInteractiveObjectHitInfo3D>(10);
			}
			else
			{
				m_listNearestMousedObjects.Clear();
			}
			// The device coordinate is truncated to whole pixels for the per-object tests.
			ElvaRo.RenderingDefinitions.Double2 d2UserInteractiveDeviceEventCoord = m_chart.m_d2UserInteractiveDeviceEventCoord;
			int num = (int)d2UserInteractiveDeviceEventCoord.X;
			int num2 = (int)d2UserInteractiveDeviceEventCoord.Y;
			// Shared out variable; each hit test overwrites it before it is read into a hit
			// record.
			float distance = 0f;
			if (m_listMeshModels != null)
			{
				System.Collections.Generic.IList<MeshModel> list = m_listMeshModels;
				foreach (MeshModel meshModel in list ?? EmptyList<MeshModel>.Value)
				{
					// Meshes without user interaction are excluded here even when the ray hits
					// them. Volume models below are not checked for this flag.
					if (meshModel.m_bVisible && meshModel.IsPositionOver(num, num2, pickRay, out distance) && meshModel.m_bUserInteraction)
					{
						UserInteractiveObjectHitInfo3D userInteractiveObjectHitInfo3D = GetMouseHitInfo3D(eventArguments, distance, meshModel);
						m_listNearestMousedObjects.Add(userInteractiveObjectHitInfo3D);
					}
				}
			}
			if (m_listVolumeModels != null)
			{
				System.Collections.Generic.IList<VolumeModel> list2 = m_listVolumeModels;
				foreach (VolumeModel volumeModel in list2 ?? EmptyList<VolumeModel>.Value)
				{
					if (volumeModel.m_bVisible && volumeModel.IsPositionOver(num, num2, pickRay, out distance))
					{
						UserInteractiveObjectHitInfo3D userInteractiveObjectHitInfo3D2 = GetMouseHitInfo3D(eventArguments, distance, volumeModel);
						m_listNearestMousedObjects.Add(userInteractiveObjectHitInfo3D2);
					}
				}
			}
			// Series hits are appended to the same list, so they compete by distance with models,
			// walls, axes and shapes.
			UpdateListWithNearestSeries(all3DSeries, m_listNearestMousedObjects, num, num2, pickRay, eventArguments);
			System.Collections.Generic.IList<WallBase> walls = GetWalls();
			foreach (WallBase item in walls)
			{
				// A wall the camera position auto-hides is not pickable, so the ray reaches
				// objects behind it.
				if (item.m_bVisible && item.IsPositionOver(num, num2, pickRay, out distance) && !item.IsAutoHiddenByViewPoint(m_camera.m_vLocation))
				{
					UserInteractiveObjectHitInfo3D userInteractiveObjectHitInfo3D3 = GetMouseHitInfo3D(eventArguments, distance, item);
					m_listNearestMousedObjects.Add(userInteractiveObjectHitInfo3D3);
				}
			}
			System.Collections.Generic.IList<ElvaRo.WPF.BindableCharting.Axes.Axis3DBase> axes = GetAxes();
			foreach (ElvaRo.WPF.BindableCharting.Axes.Axis3DBase item2 in axes)
			{
				ElvaRo.WPF.BindableCharting.Axes.Axis3DBase.OverlapState state = ElvaRo.WPF.BindableCharting.Axes.Axis3DBase.OverlapState.NotOver;
				// An axis counts as hit either by its geometry or by its wheel area. Because of
				// short-circuiting, the distance comes from HitTest whenever that succeeds. The
				// overlap state is not used here.
				if (item2.m_bVisible && (item2.HitTest(num, num2, pickRay, out distance, out state) || item2.IsMouseOverWheelArea(pickRay, out distance)))
				{
					UserInteractiveObjectHitInfo3D userInteractiveObjectHitInfo3D4 = GetMouseHitInfo3D(eventArguments, distance, item2);
					m_listNearestMousedObjects.Add(userInteractiveObjectHitInfo3D4);
				}
			}
			if (m_listRectangles != null)
			{
				System.Collections.Generic.IList<Rectangle3D> list3 = m_listRectangles;
				foreach (Rectangle3D rectangle in list3 ?? EmptyList<Rectangle3D>.Value)
				{
					if (rectangle.m_bVisible && rectangle.IsPositionOver(num, num2, pickRay, out distance))
					{
						UserInteractiveObjectHitInfo3D userInteractiveObjectHitInfo3D5 = GetMouseHitInfo3D(eventArguments, distance, rectangle);
						m_listNearestMousedObjects.Add(userInteractiveObjectHitInfo3D5);
					}
				}
			}
			if (m_listPolygons != null)
			{
				System.Collections.Generic.IList<Polygon3D> list4 = m_listPolygons;
				foreach (Polygon3D polygon in list4 ?? EmptyList<Polygon3D>.Value)
				{
					SharpDX.Vector3 intersectionPoint;
					// Only the distance is used; the polygon's intersection point is discarded.
					if (polygon.m_bVisible && polygon.IsPositionOver(num, num2, pickRay, out distance, out intersectionPoint))
					{
						UserInteractiveObjectHitInfo3D userInteractiveObjectHitInfo3D6 = GetMouseHitInfo3D(eventArguments, distance, polygon);
						m_listNearestMousedObjects.Add(userInteractiveObjectHitInfo3D6);
					}
				}
			}
			// Sorts ascending by hit distance, so index 0 is the closest. List.Sort is not stable,
			// so the winner among equal distances is not fixed by insertion order.
			System.Comparison<UserInteractiveObjectHitInfo3D> comparison = CompareMousedObjectsNearestHitInfo;
			m_listNearestMousedObjects.Sort(comparison);
			// An empty list, meaning nothing under the pointer, yields null.
			if (m_listNearestMousedObjects.Count > 0)
			{
				result = m_listNearestMousedObjects[0].UserInteractiveObject;
			}
			else
			{
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Ray-tests every series and appends a hit record for each visible series under the
		/// pointer. Each series is switched to its temporary mouse-over check variables before
		/// testing, whether visible or not. False is passed as the last argument of the position
		/// test.
		/// </summary>
		internal void UpdateListWithNearestSeries(System.Collections.Generic.List<ElvaRo.WPF.BindableCharting.Series3D.SeriesBase3D> listSeries, System.Collections.Generic.List<UserInteractiveObjectHitInfo3D> listNearestMousedObjects, int iMouseX, int iMouseY, SharpDX.Ray pickRay, UserInteractiveDeviceEventArgs eventArguments)
		{
			object lockObject = new object();
			foreach (ElvaRo.WPF.BindableCharting.Series3D.SeriesBase3D item in listSeries)
			{
				item.m_bUseTemporaryMouseOverCheckVariables = true;
				// Starts at float.MaxValue; the value is only recorded when the test reports a
				// hit.
				float distance = float.MaxValue;
				if (item.m_bVisible && item.IsPositionOver(iMouseX, iMouseY, pickRay, out distance, false))
				{
					UserInteractiveObjectHitInfo3D mouseHitInfo3D = GetMouseHitInfo3D(eventArguments, distance, item);
					lock (lockObject)
					{
						listNearestMousedObjects.Add(mouseHitInfo3D);
					}
				}
			}
		}

		/// <summary>
		/// Packs the picked object, its ray distance and the button state at the time of the event
		/// into one record for sorting and later dispatch.
		/// </summary>
		internal static UserInteractiveObjectHitInfo3D GetMouseHitInfo3D(UserInteractiveDeviceEventArgs eventArguments, float distance, object obj)
		{
			return new UserInteractiveObjectHitInfo3D
			{
				UserInteractiveObject = obj,
				HitDistance = distance,
				ButtonStates = eventArguments.ButtonsState
			};
		}

		/// <summary>
		/// Ascending order by distance: hits at 2.5 and 4.0 compare to -1, so the 2.5 hit sorts
		/// first. Equal distances return 0.
		/// </summary>
		internal static int CompareMousedObjectsNearestHitInfo(UserInteractiveObjectHitInfo3D mouseHitInfo1, UserInteractiveObjectHitInfo3D mouseHitInfo2)
		{
			if (mouseHitInfo1.HitDistance < mouseHitInfo2.HitDistance)
			{
				return -1;
			}
			if (mouseHitInfo1.HitDistance == mouseHitInfo2.HitDistance)
			{
				return 0;
			}
			return 1;
		}

		/// <summary>
		/// Routes one pointer move through the view's interactive objects in priority order and
		/// stops at the first handler that accepts it. Returns true when an object handled the
		/// move. When the base class handles the move it returns false. An object already in an
		/// active interaction is recorded so that later passes skip it and do not handle the same
		/// move twice.
		/// </summary>
		protected override bool UserInteractiveDeviceMoved(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
		{
			// Without a chart or owner there is nothing to route to.
			if (chart == null || m_owner == null)
			{
				return false;
			}
			bool bIsOutsideGraphArea = !m_bUserInteractiveDeviceIsOverGraph;
			ElvaRo.RenderingDefinitions.Double2 d2UserInteractiveDeviceEventCoord = m_chart.m_d2UserInteractiveDeviceEventCoord;
			int num = (int)d2UserInteractiveDeviceEventCoord.X;
			int num2 = (int)d2UserInteractiveDeviceEventCoord.Y;
			// The pick ray is rebuilt before any handler runs, because button-down, hit testing
			// and axis handling all read m_pickRay.
			m_pickRay = ConvertScreenCoordToRayFromCameraLocation(new SharpDX.Vector2(num, num2));
			if (base.UserInteractiveDeviceMoved(eventArguments, eventType, chart))
			{
				return false;
			}
			// Holds the object whose interaction is still in progress. It stays set even if that
			// object drops its claim below, so the later passes still exclude it.
			UserInteractiveObject value = null;
			if (m_mousedObject.Item is UserInteractiveObject)
			{
				UserInteractiveObject userInteractiveObject = m_mousedObject.Item as UserInteractiveObject;
				// Idle, IdleOver and Release mean no ongoing interaction; any other state
				// continues to receive the move directly.
				if (userInteractiveObject.m_interactionState != UserInteractiveObject.InteractionState.IdleOver && userInteractiveObject.m_interactionState != UserInteractiveObject.InteractionState.Idle && userInteractiveObject.m_interactionState != UserInteractiveObject.InteractionState.Release)
				{
					value = userInteractiveObject;
					bool flag = false;
					// The known 3D types get the event type with an Unknown position status.
					// Anything else uses the overload that takes an outside-graph flag, here
					// false.
					if (userInteractiveObject is ElvaRo.WPF.BindableCharting.Axes.Axis3DBase)
					{
						flag = HandleDeviceMoveAction(eventArguments, eventType, userInteractiveObject, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown);
					}
					else if (userInteractiveObject is WallBase)
					{
						flag = HandleDeviceMoveAction(eventArguments, eventType, userInteractiveObject, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown);
					}
					else if (userInteractiveObject is ElvaRo.WPF.BindableCharting.Series3D.SeriesBase3D)
					{
						flag = HandleDeviceMoveAction(eventArguments, eventType, userInteractiveObject, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown);
					}
					else if (userInteractiveObject is MeshModel)
					{
						flag = HandleDeviceMoveAction(eventArguments, eventType, userInteractiveObject, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown);
					}
					else if (userInteractiveObject is VolumeModel)
					{
						flag = HandleDeviceMoveAction(eventArguments, eventType, userInteractiveObject, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown);
					}
					else
					{
						flag = HandleDeviceMoveAction(eventArguments, false, userInteractiveObject);
					}
					if (flag)
					{
						return true;
					}
					// The ongoing object declined the move, so the claim is released and normal
					// dispatch continues.
					m_mousedObject.Item = null;
				}
				else if (userInteractiveObject.m_interactionState == UserInteractiveObject.InteractionState.Idle)
				{
					// An idle object keeps no claim on the pointer.
					m_mousedObject.Item = null;
				}
			}
			// The chart title is offered the move next, unless it is the object in an ongoing
			// interaction.
			if (m_chart.m_title.m_bVisible && m_chart.m_title.m_bUserInteraction && value != m_chart.m_title && HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, m_chart.m_title))
			{
				return true;
			}
			if (HandleHorizontalScrollBarsDeviceMove(eventArguments, bIsOutsideGraphArea, value))
			{
				return true;
			}
			if (HandleVerticalScrollBarsDeviceMove(eventArguments, bIsOutsideGraphArea, value))
			{
				return true;
			}
			System.Collections.Generic.List<ElvaRo.WPF.BindableCharting.Series3D.SeriesBase3D> all3DSeries = GetAll3DSeries();
			// Both legend-box fields are reset to null on every move while a legend box exists,
			// before any title handling.
			if (m_legendBox3D != null)
			{
				m_legendBox3D.m_seriesVisibleStateChanged = null;
				m_legendBox3D.m_seriesTitleMouseStateChanged = null;
				if (m_legendBox3D.m_bVisible && m_legendBox3D.m_bUserInteraction && m_legendBox3D != value)
				{
					bool flag2 = false;
					// Title hover pass: at most one series title gets hover and internal
					// highlight, because flag3 blocks further matches. Every other series has both
					// cleared. flag2 records any change that needs a redraw.
					if (m_legendBox3D.LegendBoxTitleStateUpdateEnabled())
					{
						bool flag3 = false;
						m_legendBox3D.m_bHasInternallyHighlightedTitle = false;
						foreach (ElvaRo.WPF.BindableCharting.Series3D.SeriesBase3D item in all3DSeries)
						{
							LegendBoxObject legendBoxObject = item;
							bool bCurrentMoveOverTitle = false;
							bool flag4 = false;
							// Only legend entries owned by a 3D series take part; other entries
							// keep both over-title flags false, so no event is raised for them.
							ElvaRo.WPF.BindableCharting.Series3D.SeriesBase3D seriesBase3D = legendBoxObject.m_lbmoOwner as ElvaRo.WPF.BindableCharting.Series3D.SeriesBase3D;
							if (seriesBase3D != null)
							{
								bCurrentMoveOverTitle = seriesBase3D.m_bMoveOverTitle;
								IHighlightingItemInt highlightingItemInt = seriesBase3D;
								if (!flag3 && legendBoxObject.HandlePositionMoveTitle(num, num2, m_legendBox3D, this))
								{
									if (legendBoxObject is IHighlightingItemInt)
									{
										(legendBoxObject as IHighlightingItemInt).SetHover(true);
									}
									if (highlightingItemInt != null)
									{
										highlightingItemInt.SetInternalHL(true);
									}
									flag2 = true;
									flag3 = true;
								}
								else
								{
									if (legendBoxObject is IHighlightingItemInt)
									{
										(legendBoxObject as IHighlightingItemInt).SetHover(false);
									}
									if (highlightingItemInt != null)
									{
										highlightingItemInt.SetInternalHL(false);
									}
									// Clearing hover changed the series' over-title state, so the
									// legend needs a redraw.
									if (bCurrentMoveOverTitle != seriesBase3D.m_bMoveOverTitle)
									{
										flag2 = true;
									}
								}
								flag4 = seriesBase3D.m_bMoveOverTitle;
							}
							// An event is raised whenever the over-title state flips, whether the
							// pointer entered or left the title.
							if (bCurrentMoveOverTitle != flag4)
							{
								RaiseSeriesTitleMouseOverOnOffEvent(flag4, seriesBase3D);
							}
						}
						// A hovered title ends dispatch. The legend box takes the pointer claim
						// only if it is free, and a redraw is requested.
						if (flag3)
						{
							m_legendBox3D.m_enumPrevState = m_legendBox3D.m_interactionState;
							m_legendBox3D.m_bHasInternallyHighlightedTitle = true;
							if (m_mousedObject.Item == null)
							{
								m_mousedObject.Item = m_legendBox3D;
							}
							m_legendBox3D.m_bRefreshDraw = true;
							return true;
						}
					}
					// No title is hovered now but some were highlighted before, and the legend box
					// is idle, so the leftover internal highlights are cleared on all series once.
					if (m_legendBox3D.m_bHasInternallyHighlightedTitle && m_legendBox3D.m_interactionState == UserInteractiveObject.InteractionState.Idle)
					{
						foreach (ElvaRo.WPF.BindableCharting.Series3D.SeriesBase3D item2 in all3DSeries)
						{
							ElvaRo.WPF.BindableCharting.Series3D.SeriesBase3D seriesBase3D2 = ((LegendBoxObject)item2).m_lbmoOwner as ElvaRo.WPF.BindableCharting.Series3D.SeriesBase3D;
							if (seriesBase3D2 != null)
							{
								IHighlightingItemInt highlightingItemInt2 = seriesBase3D2;
								if (highlightingItemInt2 != null)
								{
									highlightingItemInt2.SetInternalHL(false);
								}
							}
						}
						m_legendBox3D.m_bHasInternallyHighlightedTitle = false;
					}
					// The legend box scroll bars come before the legend box itself. In both cases
					// a redraw is requested only when a title state changed.
					if (HandleDeviceMoveOnLegendBoxScrollBars(m_legendBox3D, eventArguments, bIsOutsideGraphArea))
					{
						if (flag2)
						{
							m_legendBox3D.m_bRefreshDraw = true;
						}
						return true;
					}
					if (HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, m_legendBox3D))
					{
						if (flag2)
						{
							m_legendBox3D.m_bRefreshDraw = true;
						}
						return true;
					}
					// Even when nothing in the legend box took the move, a title state change
					// counts as handled.
					if (flag2)
					{
						return true;
					}
				}
			}
			// Annotations are visited from the last in the list to the first, so the last one gets
			// the first chance at the move.
			for (int num3 = m_listAnnotations.Count - 1; 0 <= num3; num3--)
			{
				ElvaRo.WPF.BindableCharting.Annotations.Annotation3D annotation3D = m_listAnnotations[num3];
				if (annotation3D.m_bVisible && annotation3D != value && HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, annotation3D))
				{
					return true;
				}
			}
			// The nearest hit-tested object is offered the move as IsOver. If it accepts, the
			// previously moused object, when different, is returned to idle.
			UserInteractiveObject userInteractiveObject2 = DetectNearestObjectAtMousePosition(eventArguments, m_pickRay) as UserInteractiveObject;
			if (userInteractiveObject2 != null && HandleDeviceMoveAction(eventArguments, eventType, userInteractiveObject2, ElvaRo.Common.InternalEnums.PositionOverStatus.IsOver))
			{
				if (m_prevMousedObject != null && m_prevMousedObject != userInteractiveObject2)
				{
					SetInteractiveObjectToIdle(m_prevMousedObject as UserInteractiveObject);
				}
				return true;
			}
			// Each remaining category is offered the move with IsOver only when it is the nearest
			// hit and NotOver otherwise, which lets objects leave their hover state. The nearest
			// object can be offered again here if it declined above.
			foreach (ElvaRo.WPF.BindableCharting.Series3D.SeriesBase3D item3 in all3DSeries)
			{
				ElvaRo.Common.InternalEnums.PositionOverStatus eBoStatus = ElvaRo.Common.InternalEnums.PositionOverStatus.NotOver;
				if (userInteractiveObject2 == item3)
				{
					eBoStatus = ElvaRo.Common.InternalEnums.PositionOverStatus.IsOver;
				}
				if (item3.m_bVisible && item3 != value && HandleDeviceMoveAction(eventArguments, eventType, item3, eBoStatus))
				{
					return true;
				}
			}
			if (m_listMeshModels != null)
			{
				System.Collections.Generic.IList<MeshModel> list = m_listMeshModels;
				foreach (MeshModel meshModel in list ?? EmptyList<MeshModel>.Value)
				{
					if (meshModel.m_bVisible && meshModel != value)
					{
						ElvaRo.Common.InternalEnums.PositionOverStatus eBoStatus2 = ElvaRo.Common.InternalEnums.PositionOverStatus.NotOver;
						if (userInteractiveObject2 == meshModel)
						{
							eBoStatus2 = ElvaRo.Common.InternalEnums.PositionOverStatus.IsOver;
						}
						if (HandleDeviceMoveAction(eventArguments, eventType, meshModel, eBoStatus2))
						{
							return true;
						}
					}
				}
			}
			if (m_listVolumeModels != null)
			{
				System.Collections.Generic.IList<VolumeModel> list2 = m_listVolumeModels;
				foreach (VolumeModel volumeModel in list2 ?? EmptyList<VolumeModel>.Value)
				{
					if (volumeModel.m_bVisible && volumeModel != value)
					{
						ElvaRo.Common.InternalEnums.PositionOverStatus eBoStatus3 = ElvaRo.Common.InternalEnums.PositionOverStatus.NotOver;
						if (userInteractiveObject2 == volumeModel)
						{
							eBoStatus3 = ElvaRo.Common.InternalEnums.PositionOverStatus.IsOver;
						}
						if (HandleDeviceMoveAction(eventArguments, eventType, volumeModel, eBoStatus3))
						{
							return true;
						}
					}
				}
			}
			// Axis titles take no part in ray hit testing, so they get an Unknown status and must
			// work out hover themselves.
			System.Collections.Generic.List<ElvaRo.WPF.BindableCharting.Titles.AxisTitle3D> axisTitlesForMouseInteraction = GetAxisTitlesForMouseInteraction(value);
			foreach (ElvaRo.WPF.BindableCharting.Titles.AxisTitle3D item4 in axisTitlesForMouseInteraction)
			{
				ElvaRo.Common.InternalEnums.PositionOverStatus eBoStatus4 = ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown;
				if (HandleDeviceMoveAction(eventArguments, eventType, item4, eBoStatus4))
				{
					return true;
				}
			}
			// Walls follow axis titles. A wall excluded from hit testing, for example an
			// auto-hidden one, still receives NotOver here.
			System.Collections.Generic.IList<WallBase> walls = GetWalls();
			foreach (WallBase item5 in walls)
			{
				ElvaRo.Common.InternalEnums.PositionOverStatus eBoStatus5 = ElvaRo.Common.InternalEnums.PositionOverStatus.NotOver;
				if (userInteractiveObject2 == item5)
				{
					eBoStatus5 = ElvaRo.Common.InternalEnums.PositionOverStatus.IsOver;
				}
				if (item5.m_bVisible && item5 != value && HandleDeviceMoveAction(eventArguments, eventType, item5, eBoStatus5))
				{
					return true;
				}
			}
			if (m_listRectangles != null)
			{
				System.Collections.Generic.IList<Rectangle3D> list3 = m_listRectangles;
				foreach (Rectangle3D rectangle in list3 ?? EmptyList<Rectangle3D>.Value)
				{
					ElvaRo.Common.InternalEnums.PositionOverStatus eBoStatus6 = ElvaRo.Common.InternalEnums.PositionOverStatus.NotOver;
					if (userInteractiveObject2 == rectangle)
					{
						eBoStatus6 = ElvaRo.Common.InternalEnums.PositionOverStatus.IsOver;
					}
					if (rectangle.m_bVisible && rectangle != value && HandleDeviceMoveAction(eventArguments, eventType, rectangle, eBoStatus6))
					{
						return true;
					}
				}
			}
			// No object handled the move.
			return false;
		}

		/// <summary>
		/// Collects the titles of the six possible axes, primary X, Y, Z and then secondary X, Y,
		/// Z, in that order. The axis must exist and be visible and have a title. The title must be
		/// visible, have user interaction enabled and not be the object in an ongoing interaction.
		/// Capacity 6 covers every axis.
		/// </summary>
		private System.Collections.Generic.List<ElvaRo.WPF.BindableCharting.Titles.AxisTitle3D> GetAxisTitlesForMouseInteraction(UserInteractiveObject mibHandled)
		{
			System.Collections.Generic.List<ElvaRo.WPF.BindableCharting.Titles.AxisTitle3D> list = new System.Collections.Generic.List<ElvaRo.WPF.BindableCharting.Titles.AxisTitle3D>(6);
			if (m_XAxisPrimary3D != null && m_XAxisPrimary3D.m_bVisible && m_XAxisPrimary3D.Title != null)
			{
				ElvaRo.WPF.BindableCharting.Titles.AxisTitle3D title = m_XAxisPrimary3D.Title;
				if (title.m_bVisible && title.m_bUserInteraction && title != mibHandled)
				{
					list.Add(title);
				}
			}
			if (m_YAxisPrimary3D != null && m_YAxisPrimary3D.m_bVisible && m_YAxisPrimary3D.Title != null)
			{
				ElvaRo.WPF.BindableCharting.Titles.AxisTitle3D title2 = m_YAxisPrimary3D.Title;
				if (title2.m_bVisible && title2.m_bUserInteraction && title2 != mibHandled)
				{
					list.Add(title2);
				}
			}
			if (m_ZAxisPrimary3D != null && m_ZAxisPrimary3D.m_bVisible && m_ZAxisPrimary3D.Title != null)
			{
				ElvaRo.WPF.BindableCharting.Titles.AxisTitle3D title3 = m_ZAxisPrimary3D.Title;
				if (title3.m_bVisible && title3.m_bUserInteraction && title3 != mibHandled)
				{
					list.Add(title3);
				}
			}
			if (m_XAxisSecondary3D != null && m_XAxisSecondary3D.m_bVisible && m_XAxisSecondary3D.Title != null)
			{
				ElvaRo.WPF.BindableCharting.Titles.AxisTitle3D title4 = m_XAxisSecondary3D.Title;
				if (title4.m_bVisible && title4.m_bUserInteraction && title4 != mibHandled)
				{
					list.Add(title4);
				}
			}
			if (m_YAxisSecondary3D != null && m_YAxisSecondary3D.m_bVisible && m_YAxisSecondary3D.Title != null)
			{
				ElvaRo.WPF.BindableCharting.Titles.AxisTitle3D title5 = m_YAxisSecondary3D.Title;
				if (title5.m_bVisible && title5.m_bUserInteraction && title5 != mibHandled)
				{
					list.Add(title5);
				}
			}
			if (m_ZAxisSecondary3D != null && m_ZAxisSecondary3D.m_bVisible && m_ZAxisSecondary3D.Title != null)
			{
				ElvaRo.WPF.BindableCharting.Titles.AxisTitle3D title6 = m_ZAxisSecondary3D.Title;
				if (title6.m_bVisible && title6.m_bUserInteraction && title6 != mibHandled)
				{
					list.Add(title6);
				}
			}
			return list;
		}

		/// <summary>
		/// Passes the over-title state change on to the legend box. A null series raises nothing.
		/// </summary>
		private void RaiseSeriesTitleMouseOverOnOffEvent(bool bCurrentMoveOverTitle, ElvaRo.WPF.BindableCharting.Series3D.SeriesBase3D series)
		{
			if (series != null)
			{
				m_legendBox3D.RaiseSeriesTitleMouseMoveOverOnOff(bCurrentMoveOverTitle, series);
			}
		}
	}
}

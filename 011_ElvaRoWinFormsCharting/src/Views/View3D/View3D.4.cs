/*
 * Routes pointer button down, click and up events in the 3D view to one target at a time, in a
 * fixed priority: chart title, horizontal then vertical scroll bars, legend box (series entries,
 * its scroll bars, then the box), annotations from last to first, axis titles, and finally the 3D
 * object that ursyu picks at the pointer. On button down, GetDeviceButtonAction maps the pressed
 * buttons to the configured action; rotation records the starting camera state, while pan and zoom
 * go to urszz. On button up, a pending nvjrw state is finished first: tfktc sets all six axes to
 * the box between nvjrx and nvjry, and tfktd zooms out the axes selected by nvjsr through
 * ZoomAxis3D. urszo copies nvjsq into nvjsr and then clears it, and the two Raise methods pass
 * their data to nvjeq.qbtua only when a handler field is set.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Series3D;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Charting.TypeConverters;
using ElvaRo.WinForms.Charting.Utilities;
using SharpDX;
using System;
using System.Collections.Generic;

namespace ElvaRo.WinForms.Charting.Views.View3D
{
	/// <summary>
	/// 3D view class.
	/// </summary>
	public partial class View3D : View3DBase
	{
		/// <summary>
		/// After the base call, copies nvjsq into nvjsr on nvjeq.m_view3D and only then resets
		/// nvjsq to None and nvjsu to false; reversing the two steps would lose the action that was
		/// in progress.
		/// </summary>
		internal override void urszo()
		{
			base.urszo();
			this.nvjeq.m_view3D.nvjsr = this.nvjeq.m_view3D.nvjsq;
			this.nvjeq.m_view3D.nvjsq = UserInteractiveDeviceButtonAction3D.None;
			this.nvjeq.m_view3D.nvjsu = false;
		}
		/// <summary>
		/// The zoom axis 3D.
		/// </summary>
		/// <param name="axis">
		/// The axis.
		/// </param>
		/// <param name="zoomFactor">
		/// The zoom factor.
		/// </param>
		private void ZoomAxis3D(Axis3DBase axis, Double zoomFactor)
		{
			// Linear axes keep their center and scale the half range. Example: min 0, max 10,
			// factor 2 gives halfRange 5 and center 5, then halfRange 10, so the new range is -5
			// to 15; a factor below 1 narrows the range instead.
			if (axis.m_scaleType == AxisScaleType.Linear)
			{
				Double halfRange = (axis.m_dMaximum - axis.m_dMinimum) / 2f;
				Double center = axis.m_dMinimum + halfRange;
				halfRange *= zoomFactor;
				Double newMinimum = center - halfRange;
				Double newMaximum = center + halfRange;
				// SetRange is skipped when the range is unchanged, for example when the factor is
				// 1.
				if (!(axis.m_dMinimum == newMinimum && axis.m_dMaximum == newMaximum))
					axis.SetRange(newMinimum, newMaximum);
			}
			else
			{
				// Non-linear axes scale exponents in base m_dLogBase: the minimum's exponent is
				// divided by the factor and the maximum's is multiplied. Example: base 10, min 10,
				// max 1000, factor 2 gives exponents 0.5 and 6, so the new range is about 3.16 to
				// 1e6.
				Double logValue = Math.Log(axis.m_dMinimum, axis.m_dLogBase) / zoomFactor;
				Double newMinimum = Math.Pow((Double)axis.m_dLogBase, (Double)logValue);
				logValue = Math.Log(axis.m_dMaximum, axis.m_dLogBase) * zoomFactor;
				Double newMaximum = Math.Pow((Double)axis.m_dLogBase, (Double)logValue);
				// Math.Pow returns infinity once the exponent overflows, so the maximum is held at
				// Double.MaxValue.
				if (Double.IsInfinity(newMaximum))
					newMaximum = Double.MaxValue;
				// The new minimum never goes below m_dZeroLogClamp.
				if (newMinimum < (Double)axis.m_dZeroLogClamp)
					newMinimum = axis.m_dZeroLogClamp;
				if (!(axis.m_dMinimum == newMinimum && axis.m_dMaximum == newMaximum))
					axis.SetRange(newMinimum, newMaximum);
			}
		}

		/// <summary>
		/// The raise camera view changed event.
		/// </summary>
		protected override void RaiseCameraViewChangedEvent()
		{
			// Only when nvjom is set are the camera, this view and nvjep passed on to nvjeq.qbtua.
			if (this.nvjom != null)
				nvjeq.qbtua(this.nvjom, new Object[] { this.m_camera, this, this.nvjep });
		}

		/// <summary>
		/// The raise dimensions changed event.
		/// </summary>
		protected override void RaiseDimensionsChangedEvent()
		{
			// Only when nvjon is set are the width, height and depth, followed by this view and
			// nvjep, passed on to nvjeq.qbtua.
			if (this.nvjon != null)
				nvjeq.qbtua(this.nvjon, new Object[] { this.m_dimensions.m_dWidth, this.m_dimensions.m_dHeight, this.m_dimensions.m_dDepth, this, this.nvjep });
		}

		/// <summary>
		/// Called when a user has pressed a mouse or pointer device button down over the chart control.
		/// </summary>
		/// <param name="eventArguments">Event details.</param>
		/// <param name="eventType">Device event type.</param>
		/// <param name="chart">Chart control</param>
		/// <returns>True if the action was eaten(not accessible for receivers of event i.e chart cannot process the event).</returns>
		protected override Boolean DeviceButtonDown(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LanneRen chart)
		{
			// Without nvjep or a chart the event is reported as not eaten, and the base handler is
			// not called either.
			if (this.nvjep == null || chart == null)
				return false;
			base.DeviceButtonDown(eventArguments, eventType, chart);
			// nvjrz is computed from m_pnMouseDownCoord after the base call has run.
			this.nvjrz = this.kisow(new Vector2(this.m_pnMouseDownCoord.X, this.m_pnMouseDownCoord.Y));
			// The flag is true whenever m_bUserInteractiveDeviceIsOverGraph is false, and it is
			// passed to every target handler below.
			Boolean bIsPenOrFingerDevice = !this.m_bUserInteractiveDeviceIsOverGraph;
			// Pointer coordinates are truncated to integers for the rectangle tests, while
			// chartPosition stays unrounded for the 3D pick and for rotation.
			Double2 pointerPosition = this.nvjeq.oapef;
			Int32 x = (Int32)pointerPosition.X;
			Int32 y = (Int32)pointerPosition.Y;
			Double2 chartPosition = chart.oapef;
			#region View
			// The title is tried first; once any target handles the press, true is returned and no
			// later target sees it.
			if (this.nvjeq.m_title.m_bVisible && this.nvjeq.m_title.m_bUserInteraction)
			{
				if (this.HandleDeviceButtonDownAction(eventArguments, bIsPenOrFingerDevice, this.nvjeq.m_title))
				{
					return true;
				}
			}
			if (this.HandleHorizontalScrollBarsDeviceButtonDown(eventArguments, eventType, bIsPenOrFingerDevice))
			{
				return true;
			}
			if (this.HandleVerticalScrollBarsDeviceButtonDown(eventArguments, eventType, bIsPenOrFingerDevice))
			{
				return true;
			}
			#region Legend box
			if (this.m_legendBox3D != null && this.m_legendBox3D.m_bVisible && this.m_legendBox3D.m_bUserInteraction)
			{
				// The bounds test is inclusive on all four edges of nvjhs. With X 10 and Right
				// 110, both x 10 and x 110 count as inside.
				if (x >= this.m_legendBox3D.nvjhs.X && x <= this.m_legendBox3D.nvjhs.Right && y >= this.m_legendBox3D.nvjhs.Y && y <= this.m_legendBox3D.nvjhs.Bottom)
				{
					// nvjhx and nvjhw are cleared before the per-series tests run.
					this.m_legendBox3D.nvjhx = null;
					this.m_legendBox3D.nvjhw = null;
					List<SeriesBase3D> temp3D = this.GetAll3DSeries();
					// Checkbox mode tests each series with enluq, other modes use enlur; the first
					// series that returns true ends the method.
					if (this.m_legendBox3D.m_bShowCheckboxes)
					{
						foreach (SeriesBase3D item in temp3D)
						{
							if (((LegendBoxObject)item).enluq(x, y, this.m_legendBox3D, this))
							{
								return true;
							}
						}
					}
					else
					{
						foreach (SeriesBase3D item in temp3D)
						{
							if (((LegendBoxObject)item).enlur(x, y, this.m_legendBox3D, this))
							{
								return true;
							}
						}
					}
				}
				// The legend scroll bars and the box itself are tried even when the pointer is
				// outside nvjhs, because these calls sit outside the rectangle test.
				if (this.HandleDeviceButtonDownOnLegendBoxScrollBars(this.m_legendBox3D, eventArguments, eventType, bIsPenOrFingerDevice))
				{
					return true;
				}
				if (this.HandleDeviceButtonDownAction(eventArguments, bIsPenOrFingerDevice, this.m_legendBox3D))
				{
					return true;
				}
			}
			#endregion
			#endregion

			#region Annotations
			Int32 annotationCount = this.m_listAnnotations.Count;
			if (annotationCount > 0)
			{
				// Annotations are walked from the end of the list back to the start, so later
				// entries take precedence over earlier ones.
				for (Int32 i = annotationCount - 1; 0 <= i; i--)
				{
					Annotation3D annotation = this.m_listAnnotations[i];
					if (this.HandleDeviceButtonDownAction(eventArguments, bIsPenOrFingerDevice, annotation))
					{
						return true;
					}
				}
			}
			#endregion

			#region Titles
			// Axis titles come from ursyy(null) and are tried in list order.
			List<AxisTitle3D> newAxisTitles = this.ursyy(null);
			foreach (AxisTitle3D axisTitle in newAxisTitles)
			{
				if (this.HandleDeviceButtonDownAction(eventArguments, bIsPenOrFingerDevice, axisTitle))
				{
					return true;
				}
			}
			#endregion

			#region 3D objects
			// The 3D pick point is built from the unrounded chartPosition through tcwxo.hqdrp and
			// kisow, stored in nvjqk, and passed to ursyu; results that are not a
			// UserInteractiveObject are ignored.
			this.nvjqk = this.kisow(global::tcwxo.hqdrp(chartPosition));
			Object obj = this.ursyu(eventArguments, this.nvjqk);
			UserInteractiveObject control = obj as UserInteractiveObject;
			if (control != null)
			{
				if (this.HandleDeviceButtonDownAction(eventArguments, bIsPenOrFingerDevice, control))
				{
					return true;
				}
			}
			#endregion

			Boolean bPrimaryPressed = eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Primary);
			Boolean bTertiaryPressed = eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Tertiary);
			Boolean bSecondaryPressed = eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Secondary);
			// Reached only when no target claimed the press; the pressed buttons now pick a camera
			// or axis action.
			UserInteractiveDeviceButtonAction3D mouseButtonAction = this.GetDeviceButtonAction(bPrimaryPressed, bTertiaryPressed, bSecondaryPressed);
			// Rotation stores the start state (kisoj with the pointer id, nvjsp, camera target and
			// location, nvjss, nvjst and the three rotation angles), and later movement is
			// measured against it.
			if (mouseButtonAction == UserInteractiveDeviceButtonAction3D.Rotate)
			{
				this.kisoj(chartPosition, eventArguments.PointerId);
				this.nvjsp = global::tcwxo.hqdro(chartPosition, global::tcwxz.jqcpd);
				// The camera target is converted from its double fields into a float Vector3.
				this.m_vPanZoomStartCamTarget = new Vector3((float)this.m_camera.m_target.m_dX, (float)this.m_camera.m_target.m_dY, (float)this.m_camera.m_target.m_dZ);
				this.m_vPanZoomStartCamLocation = this.m_camera.nvjor;
				this.nvjss = this.m_camera.nvjop;
				this.nvjst = this.m_camera.nvjos;
				this.m_dCamRotationXOnStart = this.m_camera.m_dRotationX;
				this.m_dCamRotationYOnStart = this.m_camera.m_dRotationY;
				this.m_dCamRotationZOnStart = this.m_camera.m_dRotationZ;
				return true;
			}
			else if (mouseButtonAction == UserInteractiveDeviceButtonAction3D.Pan)
			{
				// Pan, like the PanPrimary and zoom actions below, starts in urszz with the
				// truncated pointer coordinates.
				this.urszz(x, y, mouseButtonAction);
				return true;
			}
			else
			{
				// ursyt runs for every remaining action, including None, but its result is used
				// only for the zoom actions.
				Boolean bInsideGraph = this.ursyt(mouseButtonAction);
				if (mouseButtonAction == UserInteractiveDeviceButtonAction3D.PanPrimaryXZ || mouseButtonAction == UserInteractiveDeviceButtonAction3D.PanPrimaryXY || mouseButtonAction == UserInteractiveDeviceButtonAction3D.PanPrimaryYZ)
				{
					this.urszz(x, y, mouseButtonAction);
					return true;
				}
				else if (mouseButtonAction == UserInteractiveDeviceButtonAction3D.ZoomXY || mouseButtonAction == UserInteractiveDeviceButtonAction3D.ZoomXZ || mouseButtonAction == UserInteractiveDeviceButtonAction3D.ZoomYZ || mouseButtonAction == UserInteractiveDeviceButtonAction3D.ZoomX || mouseButtonAction == UserInteractiveDeviceButtonAction3D.ZoomY || mouseButtonAction == UserInteractiveDeviceButtonAction3D.ZoomZ)
				{
					// A zoom starts when m_bLimitZoomInsideGraph is off, or when it is on and
					// ursyt reported the press inside the graph. Otherwise nvjsq and nvjsr are
					// both reset to None and the press is not eaten.
					if (!this.m_zoomPanOptions.m_bLimitZoomInsideGraph || (this.m_zoomPanOptions.m_bLimitZoomInsideGraph && bInsideGraph))
					{
						this.urszz(x, y, mouseButtonAction);
						return true;
					}
					else
						this.nvjsq = this.nvjsr = UserInteractiveDeviceButtonAction3D.None;
				}
			}
			// Reached for None and for a rejected zoom, so other receivers still get the event.
			return false;
		}

		#region DeviceButtonClicked
		/// <summary>
		/// Called when a user has clicked over the control with a pointer device.
		/// </summary>
		/// <param name="eventArguments">Event details.</param>
		/// <param name="eventType">Device event type.</param>
		/// <param name="chart">Chart control</param>
		/// <returns>True if the action was eaten(not accessible for receivers of event i.e chart cannot process the event).</returns>
		protected override Boolean DeviceButtonClicked(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LanneRen chart)
		{
			// The base handler always runs first; this method checks neither nvjep nor chart for
			// null.
			base.DeviceButtonClicked(eventArguments, eventType, chart);
			Boolean bIsPenOrFingerDevice = !this.m_bUserInteractiveDeviceIsOverGraph;
			Double2 pointerPosition = this.nvjeq.oapef;
			Int32 pointerX = (Int32)pointerPosition.X;
			Int32 pointerY = (Int32)pointerPosition.Y;
			#region View
			if (this.nvjeq.m_title.m_bVisible && this.nvjeq.m_title.m_bUserInteraction)
			{
				// The title is passed true where the other targets below pass false; it counts as
				// hit when its nvjff is no longer None, and it is then stored in nvjjj.njfqu.
				this.nvjeq.m_title.ycjuo(eventArguments, eventType, global::tcwxv.qyuqp, true, bIsPenOrFingerDevice, false);
				if (this.nvjeq.m_title.nvjff != UserInteractiveStatus.None)
				{
					this.nvjjj.njfqu = this.nvjeq.m_title;
					return true;
				}
			}
			if (this.HandleHorizontalScrollBarsDeviceButtonClicked(eventArguments, eventType, bIsPenOrFingerDevice))
			{
				return true;
			}
			if (this.HandleVerticalScrollBarsDeviceButtonClicked(eventArguments, eventType, bIsPenOrFingerDevice))
			{
				return true;
			}
			#region Legend box
			if (this.m_legendBox3D != null && this.m_legendBox3D.m_bVisible && this.m_legendBox3D.m_bUserInteraction)
			{
				// Same inclusive nvjhs test and per-series dispatch as on button down.
				if (pointerX >= this.m_legendBox3D.nvjhs.X && pointerX <= this.m_legendBox3D.nvjhs.Right && pointerY >= this.m_legendBox3D.nvjhs.Y && pointerY <= this.m_legendBox3D.nvjhs.Bottom)
				{
					List<SeriesBase3D> temp3D = this.GetAll3DSeries();
					this.m_legendBox3D.nvjhx = null;
					this.m_legendBox3D.nvjhw = null;
					if (this.m_legendBox3D.m_bShowCheckboxes)
					{
						foreach (SeriesBase3D item in temp3D)
						{
							if (((LegendBoxObject)item).enluq(pointerX, pointerY, this.m_legendBox3D, this))
							{
								return true;
							}
						}
					}
					else
					{
						foreach (SeriesBase3D item in temp3D)
						{
							if (((LegendBoxObject)item).enlur(pointerX, pointerY, this.m_legendBox3D, this))
							{
								return true;
							}
						}
					}
				}
				if (this.HandleDeviceButtonClickedOnLegendBoxScrollBars(this.m_legendBox3D, eventArguments, eventType, bIsPenOrFingerDevice))
				{
					return true;
				}
				// The legend box itself is tried after its series entries and scroll bars, and
				// becomes nvjjj.njfqu when its nvjff is set.
				this.m_legendBox3D.ycjuo(eventArguments, eventType, global::tcwxv.qyuqp, false, bIsPenOrFingerDevice, false);
				if (this.m_legendBox3D.nvjff != UserInteractiveStatus.None)
				{
					this.nvjjj.njfqu = this.m_legendBox3D;
					return true;
				}
			}
			#endregion
			#endregion

			#region Annotations
			Int32 annotationCount = this.m_listAnnotations.Count;
			if (annotationCount > 0)
			{
				// Reverse order again, so the last annotation in the list that reports a status
				// wins.
				for (Int32 i = annotationCount - 1; 0 <= i; i--)
				{
					Annotation3D annotation = this.m_listAnnotations[i];
					annotation.ycjuo(eventArguments, eventType, global::tcwxv.qyuqp, false, bIsPenOrFingerDevice, false);
					if (annotation.nvjff != UserInteractiveStatus.None)
					{
						this.nvjjj.njfqu = annotation;
						// When the clicked annotation has nvjfi set, every other annotation has
						// nvjfi cleared and its draw data freed, so afterwards it is the only one
						// in the list with nvjfi set.
						if (annotation.nvjfi)
						{
							Boolean temp = false;
							foreach (Annotation3D annotation2 in this.m_listAnnotations)
							{
								if (annotation2 != annotation && annotation2.nvjfi)
								{
									annotation2.nvjfi = false;
									annotation2.FreeDrawData(global::tcwyb.ookmd);
									temp = true;
								}
							}
							// ysris is called only when at least one other annotation actually
							// changed.
							if (temp)
							{
								this.ysris(this, this, 0u, "");
							}
						}
						return true;
					}
				}
			}
			#endregion

			#region Titles
			List<AxisTitle3D> newAxisTitles = this.ursyy(null);
			foreach (AxisTitle3D axisTitle in newAxisTitles)
			{
				axisTitle.ycjuo(eventArguments, eventType, global::tcwxv.qyuqp, false, bIsPenOrFingerDevice, false);
				if (axisTitle.nvjff != UserInteractiveStatus.None)
				{
					this.nvjjj.njfqu = axisTitle;
					return true;
				}
			}
			#endregion

			#region 3D objects
			// Unlike button down, the 3D pick here uses the truncated pointer coordinates.
			this.nvjqk = this.kisow(new Vector2(pointerX, pointerY));
			Object obj = this.ursyu(eventArguments, this.nvjqk);
			UserInteractiveObject control = obj as UserInteractiveObject;
			if (control != null)
			{
				// The first type in this order that matches the object gets the event with
				// tcwxv.qyuqn; return values are ignored here, and the hit is judged by nvjff
				// below.
				if (control is Axes.Axis3DBase)
					(control as Axes.Axis3DBase).udaup(eventArguments, eventType, this.nvjqk, global::tcwxv.qyuqn);
				else if (control is WallBase)
					(control as WallBase).ydjtv(eventArguments, eventType, this.nvjqk, global::tcwxv.qyuqn);
				else if (control is SeriesBase3D)
					(control as SeriesBase3D).ylsdu(eventArguments, eventType, this.nvjqk, global::tcwxv.qyuqn);
				else if (control is MeshModel)
					(control as MeshModel).obuyq(eventArguments, eventType, this.nvjqk, global::tcwxv.qyuqn);
				else if (control is VolumeModel)
					(control as VolumeModel).varkd(eventArguments, eventType, this.nvjqk, global::tcwxv.qyuqn);
				else if (control is Rectangle3D)
					(control as Rectangle3D).ylsdu(eventArguments, eventType, this.nvjqk, global::tcwxv.qyuqn);
				else if (control is Polygon3D)
					(control as Polygon3D).ylsdu(eventArguments, eventType, this.nvjqk, global::tcwxv.qyuqn);
				// An object whose nvjff is no longer None becomes nvjjj.njfqu and the click is
				// eaten.
				if (control.nvjff != UserInteractiveStatus.None)
				{
					this.nvjjj.njfqu = control;
					return true;
				}
			}
			#endregion
			return false;
		}
		#endregion

		#region DeviceButtonUp
		/// <summary>
		/// Called when a user has released a left or right mouse button or pointer device over the chart control.
		/// </summary>
		/// <param name="eventArguments">Event details.</param>
		/// <param name="eventType">Device event type.</param>
		/// <param name="chart">Chart control</param>
		/// <returns>True if the action was eaten(not accessible for receivers of event i.e chart cannot process the event).</returns>
		protected override Boolean DeviceButtonUp(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LanneRen chart)
		{
			// Without nvjep nothing is handled and false is returned.
			if (this.nvjep == null)
			{
				return false;
			}
			Boolean bIsPenOrFingerDevice = !this.m_bUserInteractiveDeviceIsOverGraph;
			// UserInteractiveViewChanged starts true and may be cleared by handlers through ref,
			// while bEventHandled collects whether any handler took the event.
			Boolean UserInteractiveViewChanged = true;
			Boolean bEventHandled = false;
			// visState keeps the entry value of nvjrw so that the return value can report a
			// change.
			tcwtq visState = this.nvjrw;
			// A pending nvjrw state is finished here and the method returns before any target
			// handling.
			if (this.nvjrw != tcwtq.tfktb)
			{
				if (this.nvjrw == tcwtq.tfktc)
				{
					// Min and max per component make the result independent of drag direction.
					// Example: nvjrx.X 30 and nvjry.X -10 send -10 to udaug as the low end and 30
					// as the high end, each mapped using the width.
					this.nvjsj.X = this.m_XAxisPrimary3D.udaug((Math.Min(this.nvjrx.X, this.nvjry.X)), this.m_dimensions.m_dWidth);
					this.nvjsj.Y = this.m_YAxisPrimary3D.udaug((Math.Min(this.nvjrx.Y, this.nvjry.Y)), this.m_dimensions.m_dHeight);
					this.nvjsj.Z = this.m_ZAxisPrimary3D.udaug((Math.Min(this.nvjrx.Z, this.nvjry.Z)), this.m_dimensions.m_dDepth);
					this.nvjsk.X = this.m_XAxisPrimary3D.udaug((Math.Max(this.nvjrx.X, this.nvjry.X)), this.m_dimensions.m_dWidth);
					this.nvjsk.Y = this.m_YAxisPrimary3D.udaug((Math.Max(this.nvjrx.Y, this.nvjry.Y)), this.m_dimensions.m_dHeight);
					this.nvjsk.Z = this.m_ZAxisPrimary3D.udaug((Math.Max(this.nvjrx.Z, this.nvjry.Z)), this.m_dimensions.m_dDepth);
					// The primary ranges are also kept in nvjsj and nvjsk; the secondary ones
					// below are kept only in locals.
					this.m_XAxisPrimary3D.SetRange(this.nvjsj.X, this.nvjsk.X);
					this.m_YAxisPrimary3D.SetRange(this.nvjsj.Y, this.nvjsk.Y);
					this.m_ZAxisPrimary3D.SetRange(this.nvjsj.Z, this.nvjsk.Z);
					// Secondary axes map the same two corners through their own udaug, so each
					// axis gets a range in its own units.
					Double secondaryMinX = this.m_XAxisSecondary3D.udaug((Math.Min(this.nvjrx.X, this.nvjry.X)), this.m_dimensions.m_dWidth);
					Double secondaryMinY = this.m_YAxisSecondary3D.udaug((Math.Min(this.nvjrx.Y, this.nvjry.Y)), this.m_dimensions.m_dHeight);
					Double secondaryMinZ = this.m_ZAxisSecondary3D.udaug((Math.Min(this.nvjrx.Z, this.nvjry.Z)), this.m_dimensions.m_dDepth);
					Double secondaryMaxX = this.m_XAxisSecondary3D.udaug((Math.Max(this.nvjrx.X, this.nvjry.X)), this.m_dimensions.m_dWidth);
					Double secondaryMaxY = this.m_YAxisSecondary3D.udaug((Math.Max(this.nvjrx.Y, this.nvjry.Y)), this.m_dimensions.m_dHeight);
					Double secondaryMaxZ = this.m_ZAxisSecondary3D.udaug((Math.Max(this.nvjrx.Z, this.nvjry.Z)), this.m_dimensions.m_dDepth);
					this.m_XAxisSecondary3D.SetRange(secondaryMinX, secondaryMaxX);
					this.m_YAxisSecondary3D.SetRange(secondaryMinY, secondaryMaxY);
					this.m_ZAxisSecondary3D.SetRange(secondaryMinZ, secondaryMaxZ);
				}
				else if (this.nvjrw == tcwtq.tfktd)
				{
					// Zoom out uses m_dAxisZoomOutFactor on the axis pairs that nvjsr selects,
					// primary and secondary alike; any other nvjsr value zooms nothing.
					Double zoomFactor = this.m_zoomPanOptions.m_dAxisZoomOutFactor;
					if (this.nvjsr == UserInteractiveDeviceButtonAction3D.ZoomXY)
					{
						this.ZoomAxis3D(this.m_XAxisPrimary3D, zoomFactor);
						this.ZoomAxis3D(this.m_YAxisPrimary3D, zoomFactor);
						this.ZoomAxis3D(this.m_XAxisSecondary3D, zoomFactor);
						this.ZoomAxis3D(this.m_YAxisSecondary3D, zoomFactor);
					}
					else if (this.nvjsr == UserInteractiveDeviceButtonAction3D.ZoomXZ)
					{
						this.ZoomAxis3D(this.m_XAxisPrimary3D, zoomFactor);
						this.ZoomAxis3D(this.m_XAxisSecondary3D, zoomFactor);
						this.ZoomAxis3D(this.m_ZAxisPrimary3D, zoomFactor);
						this.ZoomAxis3D(this.m_ZAxisSecondary3D, zoomFactor);
					}
					else if (this.nvjsr == UserInteractiveDeviceButtonAction3D.ZoomYZ)
					{
						this.ZoomAxis3D(this.m_ZAxisPrimary3D, zoomFactor);
						this.ZoomAxis3D(this.m_YAxisPrimary3D, zoomFactor);
						this.ZoomAxis3D(this.m_YAxisSecondary3D, zoomFactor);
						this.ZoomAxis3D(this.m_ZAxisSecondary3D, zoomFactor);
					}
					else if (this.nvjsr == UserInteractiveDeviceButtonAction3D.ZoomX)
					{
						this.ZoomAxis3D(this.m_XAxisPrimary3D, zoomFactor);
						this.ZoomAxis3D(this.m_XAxisSecondary3D, zoomFactor);
					}
					else if (this.nvjsr == UserInteractiveDeviceButtonAction3D.ZoomY)
					{
						this.ZoomAxis3D(this.m_YAxisPrimary3D, zoomFactor);
						this.ZoomAxis3D(this.m_YAxisSecondary3D, zoomFactor);
					}
					else if (this.nvjsr == UserInteractiveDeviceButtonAction3D.ZoomZ)
					{
						this.ZoomAxis3D(this.m_ZAxisPrimary3D, zoomFactor);
						this.ZoomAxis3D(this.m_ZAxisSecondary3D, zoomFactor);
					}
					// nvjsr is cleared so that a later release does not repeat the zoom.
					this.nvjsr = UserInteractiveDeviceButtonAction3D.None;
				}
				// nvjrw was not tfktb on entry and is now tfktb, so this branch always returns
				// true.
				this.nvjrw = tcwtq.tfktb;
				return visState != this.nvjrw;
			}
			#region View
			// Unlike down and click, every target below gets the release even after one has
			// handled it; only a legend series entry ends the method early.
			Double2 pointerPosition = this.nvjeq.oapef;
			Int32 pointerX = (Int32)pointerPosition.X;
			Int32 pointerY = (Int32)pointerPosition.Y;
			if (this.nvjeq.m_title.m_bVisible && this.nvjeq.m_title.m_bUserInteraction)
			{
				this.HandleDeviceButtonUpAction(eventArguments, eventType, bIsPenOrFingerDevice, ref UserInteractiveViewChanged, ref bEventHandled, this.nvjeq.m_title);
			}
			this.HandleHorizontalScrollBarsDeviceButtonUp(eventArguments, eventType, bIsPenOrFingerDevice, ref UserInteractiveViewChanged, ref bEventHandled);
			this.HandleVerticalScrollBarsDeviceButtonUp(eventArguments, eventType, bIsPenOrFingerDevice, ref UserInteractiveViewChanged, ref bEventHandled);
			#region Legend box
			if (this.m_legendBox3D != null && this.m_legendBox3D.m_bVisible && this.m_legendBox3D.m_bUserInteraction)
			{
				if (pointerX >= this.m_legendBox3D.nvjhs.X && pointerX <= this.m_legendBox3D.nvjhs.Right && pointerY >= this.m_legendBox3D.nvjhs.Y && pointerY <= this.m_legendBox3D.nvjhs.Bottom)
				{
					this.m_legendBox3D.nvjhw = null;
					this.m_legendBox3D.nvjhx = null;
					List<SeriesBase3D> temp3D = this.GetAll3DSeries();
					if (this.m_legendBox3D.m_bShowCheckboxes)
					{
						foreach (SeriesBase3D series1 in temp3D)
						{
							// In checkbox mode a hit whose enlus call leaves nvjhw non-null flips
							// that series' visibility; the release is eaten whether or not the
							// visibility changed.
							if (((LegendBoxObject)series1).enlus(pointerX, pointerY, this.m_legendBox3D, this))
							{
								Boolean bBarSeriesVisibilityChanged = false;
								if (this.m_legendBox3D.nvjhw != null)
								{
									series1.m_bVisible = !series1.m_bVisible;
									bBarSeriesVisibilityChanged |= series1 is BarSeries3D;
								}
								// ursxn is called only when the toggled series is a BarSeries3D.
								if (bBarSeriesVisibilityChanged)
								{
									this.ursxn();
								}
								return true;
							}
						}
					}
					else
					{
						foreach (SeriesBase3D series1 in temp3D)
						{
							// Without checkboxes, enlut decides the hit and the release is eaten
							// on the first match.
							if (((LegendBoxObject)series1).enlut(pointerX, pointerY, this.m_legendBox3D, this))
							{
								return true;
							}
						}
					}
				}
				// Legend scroll bars and the box get the release after the series entries, both
				// updating the shared ref flags.
				this.HandleDeviceButtonUpOnLegendBoxScrollBars(this.m_legendBox3D, eventArguments, eventType, bIsPenOrFingerDevice, ref UserInteractiveViewChanged, ref bEventHandled);
				this.HandleDeviceButtonUpAction(eventArguments, eventType, bIsPenOrFingerDevice, ref UserInteractiveViewChanged, ref bEventHandled, this.m_legendBox3D);
			}
			#endregion
			#endregion

			#region Annotations
			Int32 annotationCount = this.m_listAnnotations.Count;
			if (annotationCount > 0)
			{
				// Annotations are released in reverse list order, matching down and click.
				for (Int32 i = annotationCount - 1; 0 <= i; i--)
				{
					this.HandleDeviceButtonUpAction(eventArguments, eventType, bIsPenOrFingerDevice, ref UserInteractiveViewChanged, ref bEventHandled, this.m_listAnnotations[i]);
				}
			}
			#endregion

			#region Titles
			List<AxisTitle3D> axisTitles = this.ursyy(null);
			foreach (AxisTitle3D axisTitle in axisTitles)
			{
				// Each title gets its own handled flag, so the njfqu check reflects only that
				// title; the flag is then merged into bEventHandled.
				Boolean bTitleHandled = false;
				this.HandleDeviceButtonUpAction(eventArguments, eventType, bIsPenOrFingerDevice, ref UserInteractiveViewChanged, ref bTitleHandled, axisTitle);
				// A title that is still nvjjj.njfqu but whose nvjfv is false is no longer kept
				// there.
				if (this.nvjjj.njfqu == axisTitle && !axisTitle.nvjfv)
				{
					this.nvjjj.njfqu = null;
				}
				bEventHandled |= bTitleHandled;
			}
			#endregion

			#region 3D
			this.nvjqk = this.kisow(new Vector2(pointerX, pointerY));
			UserInteractiveObject doHitTested = this.ursyu(eventArguments, this.nvjqk) as UserInteractiveObject;
			// m_camera.ydiqo runs whether or not an object was hit.
			this.m_camera.ydiqo();
			Boolean bObjectHandled = false;
			if (doHitTested != null)
			{
				// Here the return value of each type-specific handler decides whether the object
				// handled the release.
				if (doHitTested is Axes.Axis3DBase)
					bObjectHandled = (doHitTested as Axes.Axis3DBase).udaup(eventArguments, eventType, this.nvjqk, global::tcwxv.qyuqn);
				else if (doHitTested is WallBase)
					bObjectHandled = (doHitTested as WallBase).ydjtv(eventArguments, eventType, this.nvjqk, global::tcwxv.qyuqn);
				else if (doHitTested is SeriesBase3D)
					bObjectHandled = (doHitTested as SeriesBase3D).ylsdu(eventArguments, eventType, this.nvjqk, global::tcwxv.qyuqn);
				else if (doHitTested is MeshModel)
					bObjectHandled = (doHitTested as MeshModel).obuyq(eventArguments, eventType, this.nvjqk, global::tcwxv.qyuqn);
				else if (doHitTested is VolumeModel)
					bObjectHandled = (doHitTested as VolumeModel).varkd(eventArguments, eventType, this.nvjqk, global::tcwxv.qyuqn);
				else if (doHitTested is Rectangle3D)
					bObjectHandled = (doHitTested as Rectangle3D).ylsdu(eventArguments, eventType, this.nvjqk, global::tcwxv.qyuqn);
				else if (doHitTested is Polygon3D)
					bObjectHandled = (doHitTested as Polygon3D).ylsdu(eventArguments, eventType, this.nvjqk, global::tcwxv.qyuqn);
				if (bObjectHandled)
				{
					// The hit object is set to idle only if no earlier handler cleared
					// UserInteractiveViewChanged.
					if (!UserInteractiveViewChanged)
					{
						ViewBase.SetInteractiveObjectToIdle(doHitTested);
					}
					// An object already stored in nvjjj.njfqu by an earlier handler keeps
					// precedence over the 3D hit.
					if (this.nvjjj.njfqu == null)
					{
						this.nvjjj.njfqu = doHitTested;
					}
					UserInteractiveViewChanged = false;
					bEventHandled = true;
				}
			}
			#endregion
			Int32 iSelectedElementsCount = this.nvjol.Count;
			// Every entry of nvjol from index 1 on is set to idle, so only the first entry keeps
			// its state; with zero or one entries nothing changes.
			if (1 < iSelectedElementsCount)
			{
				for (Int32 i = 1; i < iSelectedElementsCount; i++)
				{
					ViewBase.SetInteractiveObjectToIdle(this.nvjol[i].bhvdf as UserInteractiveObject);
				}
			}
			if (bEventHandled)
			{
				return true;
			}
			// With nothing handled, the result reports whether nvjrw changed while the handlers
			// ran.
			return visState != this.nvjrw;
		}
		#endregion


		/// <summary>
		/// Actions are checked in a fixed priority (Rotate, Pan, PanPrimaryXY, XZ, YZ, ZoomXY, XZ,
		/// YZ, X, Y, Z), and each matches when any pressed button has it configured: primary maps
		/// to the left action, tertiary to middle, secondary to right. Example: left set to Pan and
		/// right set to Rotate, with both pressed, returns Rotate.
		/// </summary>
		private UserInteractiveDeviceButtonAction3D GetDeviceButtonAction(Boolean bPrimary, Boolean bTertiary, Boolean bSecondary)
		{
			if (bPrimary && m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3D.Rotate || bTertiary && this.m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3D.Rotate || bSecondary && this.m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3D.Rotate)
			{
				return UserInteractiveDeviceButtonAction3D.Rotate;
			}
			if (bPrimary && this.m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3D.Pan || bTertiary && this.m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3D.Pan || bSecondary && this.m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3D.Pan)
			{
				return UserInteractiveDeviceButtonAction3D.Pan;
			}
			if (bPrimary && this.m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3D.PanPrimaryXY || bTertiary && this.m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3D.PanPrimaryXY || bSecondary && this.m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3D.PanPrimaryXY)
			{
				return UserInteractiveDeviceButtonAction3D.PanPrimaryXY;
			}
			if (bPrimary && this.m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3D.PanPrimaryXZ || bTertiary && this.m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3D.PanPrimaryXZ || bSecondary && this.m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3D.PanPrimaryXZ)
			{
				return UserInteractiveDeviceButtonAction3D.PanPrimaryXZ;
			}
			if (bPrimary && this.m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3D.PanPrimaryYZ || bTertiary && this.m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3D.PanPrimaryYZ || bSecondary && this.m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3D.PanPrimaryYZ)
			{
				return UserInteractiveDeviceButtonAction3D.PanPrimaryYZ;
			}
			if (bPrimary && this.m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3D.ZoomXY || bTertiary && this.m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3D.ZoomXY || bSecondary && this.m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3D.ZoomXY)
			{
				return UserInteractiveDeviceButtonAction3D.ZoomXY;
			}
			if (bPrimary && this.m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3D.ZoomXZ || bTertiary && this.m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3D.ZoomXZ || bSecondary && this.m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3D.ZoomXZ)
			{
				return UserInteractiveDeviceButtonAction3D.ZoomXZ;
			}
			if (bPrimary && this.m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3D.ZoomYZ || bTertiary && this.m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3D.ZoomYZ || bSecondary && this.m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3D.ZoomYZ)
			{
				return UserInteractiveDeviceButtonAction3D.ZoomYZ;
			}
			if (bPrimary && this.m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3D.ZoomX || bTertiary && this.m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3D.ZoomX || bSecondary && this.m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3D.ZoomX)
			{
				return UserInteractiveDeviceButtonAction3D.ZoomX;
			}
			if (bPrimary && this.m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3D.ZoomY || bTertiary && this.m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3D.ZoomY || bSecondary && this.m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3D.ZoomY)
			{
				return UserInteractiveDeviceButtonAction3D.ZoomY;
			}
			if (bPrimary && this.m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3D.ZoomZ || bTertiary && this.m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3D.ZoomZ || bSecondary && this.m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3D.ZoomZ)
			{
				return UserInteractiveDeviceButtonAction3D.ZoomZ;
			}
			// Returned when no button is pressed or no pressed button is set to one of the actions
			// above.
			return UserInteractiveDeviceButtonAction3D.None;
		}
	}
}

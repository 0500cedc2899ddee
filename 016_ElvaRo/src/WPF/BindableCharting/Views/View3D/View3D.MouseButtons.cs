/*
 * Handles pointer button presses and releases for the 3D view, and shares its state through fields
 * such as m_eZoomBoxStyle, m_lastMouseButtonAction, m_mousedObject and m_pickRay. On a press,
 * DeviceButtonDown offers the event to the chart elements in a fixed priority order, and the first
 * element that handles it ends the call. If none does, the pressed buttons are mapped to a rotate,
 * pan or zoom action, and the start state is recorded. On a release, DeviceButtonUp first
 * completes a pending zoom box, either zooming all six axes in to the box corners or zooming out
 * by a factor with ZoomOutByFactor, and then returns. Otherwise it passes the release on to the
 * elements so that their mouse-over and idle states are updated.
 */
using AxisScaleType = ElvaRo.WPF.BindableCharting.ScaleType; // m_scaleType's enum under another name
#region Using

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

using SharpDX;

using ElvaRo.WPF.BindableCharting.Annotations;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.Series3D;
using ElvaRo.WPF.BindableCharting.Titles;
using ElvaRo.WPF.BindableCharting.TypeConverters;

using ElvaRo.Common.InternalEnums;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingDefinitions;

#endregion  //  Using


namespace ElvaRo.WPF.BindableCharting.Views.View3D
{
	/// <summary>
	/// 3D View class.
	/// </summary>
	public partial class View3D :
		View3DBase								// Common property/method class between 2D and 3D views.
	{
		#region One Device Up

		/// <summary>
		/// Returns true when the release changed something that needs a redraw: a completed zoom
		/// box, or the pointer resting over some interactive element.
		/// </summary>
		protected override bool DeviceButtonUp(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
		{
			if (m_owner == null) return false;

			bool bDeviceCoordIsOverGraph = !m_bUserInteractiveDeviceIsOverGraph;
			bool bNoObjectIsMoused = true;
			bool bMouseOverAnyObject = false;
			// Captured before m_eZoomBoxStyle is reset, so both return statements can tell whether
			// this call ended a zoom box.
			ZoomBoxStyle previousZoomBoxStyle = m_eZoomBoxStyle;

			// ZoomBox up
			if (m_eZoomBoxStyle != ZoomBoxStyle.None)
			{
				// Taking Math.Min and Math.Max of the two box corners on each axis keeps start
				// below end whatever the drag direction. For example, corners at X = 30 and X =
				// -10 give start -10 and end 30.
				if (m_eZoomBoxStyle == ZoomBoxStyle.In)
				{
					#region Zoom In

					// ZoomBoxStyle.In all
					#region Primary XY and Z

					m_valueZoomStart.X = m_XAxisPrimary3D.CoordWToValue(Math.Min(m_v3FrontTopLeft.X,
																				m_v3BackBottomRight.X),
																				m_dimensions.m_dWidth);
					m_valueZoomStart.Y = m_YAxisPrimary3D.CoordWToValue(Math.Min(m_v3FrontTopLeft.Y,
																				m_v3BackBottomRight.Y),
																				m_dimensions.m_dHeight);
					m_valueZoomStart.Z = m_ZAxisPrimary3D.CoordWToValue(Math.Min(m_v3FrontTopLeft.Z,
																				m_v3BackBottomRight.Z),
																				m_dimensions.m_dDepth);

					m_valueZoomEnd.X = m_XAxisPrimary3D.CoordWToValue(Math.Max(m_v3FrontTopLeft.X,
																				m_v3BackBottomRight.X),
																				m_dimensions.m_dWidth);
					m_valueZoomEnd.Y = m_YAxisPrimary3D.CoordWToValue(Math.Max(m_v3FrontTopLeft.Y,
																				m_v3BackBottomRight.Y),
																				m_dimensions.m_dHeight);
					m_valueZoomEnd.Z = m_ZAxisPrimary3D.CoordWToValue(Math.Max(m_v3FrontTopLeft.Z,
																				m_v3BackBottomRight.Z),
																				m_dimensions.m_dDepth);

					// The primary ranges are also kept in m_valueZoomStart and m_valueZoomEnd
					// before they are applied.
					m_XAxisPrimary3D.SetRange(m_valueZoomStart.X, m_valueZoomEnd.X);
					m_YAxisPrimary3D.SetRange(m_valueZoomStart.Y, m_valueZoomEnd.Y);
					m_ZAxisPrimary3D.SetRange(m_valueZoomStart.Z, m_valueZoomEnd.Z);
					#endregion  //  Primary XY and Z
					#region Secondary XY and Z

					// The secondary axes convert the same world corners with their own
					// CoordWToValue, so they zoom to the same region of the box in their own value
					// scales.
					double valXSecStart = m_XAxisSecondary3D.CoordWToValue(Math.Min(m_v3FrontTopLeft.X, m_v3BackBottomRight.X), m_dimensions.m_dWidth);
					double valYSecStart = m_YAxisSecondary3D.CoordWToValue(Math.Min(m_v3FrontTopLeft.Y, m_v3BackBottomRight.Y), m_dimensions.m_dHeight);
					double valZSecStart = m_ZAxisSecondary3D.CoordWToValue(Math.Min(m_v3FrontTopLeft.Z, m_v3BackBottomRight.Z), m_dimensions.m_dDepth);

					double valXSecEnd = m_XAxisSecondary3D.CoordWToValue(Math.Max(m_v3FrontTopLeft.X, m_v3BackBottomRight.X), m_dimensions.m_dWidth);
					double valYSecEnd = m_YAxisSecondary3D.CoordWToValue(Math.Max(m_v3FrontTopLeft.Y, m_v3BackBottomRight.Y), m_dimensions.m_dHeight);
					double valZSecEnd = m_ZAxisSecondary3D.CoordWToValue(Math.Max(m_v3FrontTopLeft.Z, m_v3BackBottomRight.Z), m_dimensions.m_dDepth);

					m_XAxisSecondary3D.SetRange(valXSecStart, valXSecEnd);
					m_YAxisSecondary3D.SetRange(valYSecStart, valYSecEnd);
					m_ZAxisSecondary3D.SetRange(valZSecStart, valZSecEnd);

					#endregion  //  Secondary XY and Z
					#endregion  //  Zoom In
				}
				else if (m_eZoomBoxStyle == ZoomBoxStyle.Out)
				{
					// Zoom out ignores the box geometry. It widens only the axes that belong to
					// the action saved in m_lastMouseButtonAction, on both the primary and the
					// secondary axes.
					double dAxisZoomOutFactor = m_zoomPanOptions.m_dAxisZoomOutFactor;

					if (m_lastMouseButtonAction == UserInteractiveDeviceButtonAction3D.ZoomXY)
					{
						ZoomOutByFactor(m_XAxisPrimary3D, dAxisZoomOutFactor);
						ZoomOutByFactor(m_YAxisPrimary3D, dAxisZoomOutFactor);
						ZoomOutByFactor(m_XAxisSecondary3D, dAxisZoomOutFactor);
						ZoomOutByFactor(m_YAxisSecondary3D, dAxisZoomOutFactor);
					}
					else if (m_lastMouseButtonAction == UserInteractiveDeviceButtonAction3D.ZoomXZ)
					{
						ZoomOutByFactor(m_XAxisPrimary3D, dAxisZoomOutFactor);
						ZoomOutByFactor(m_XAxisSecondary3D, dAxisZoomOutFactor);
						ZoomOutByFactor(m_ZAxisPrimary3D, dAxisZoomOutFactor);
						ZoomOutByFactor(m_ZAxisSecondary3D, dAxisZoomOutFactor);
					}
					else if (m_lastMouseButtonAction == UserInteractiveDeviceButtonAction3D.ZoomYZ)
					{
						ZoomOutByFactor(m_ZAxisPrimary3D, dAxisZoomOutFactor);
						ZoomOutByFactor(m_YAxisPrimary3D, dAxisZoomOutFactor);
						ZoomOutByFactor(m_YAxisSecondary3D, dAxisZoomOutFactor);
						ZoomOutByFactor(m_ZAxisSecondary3D, dAxisZoomOutFactor);
					}
					else if (m_lastMouseButtonAction == UserInteractiveDeviceButtonAction3D.ZoomX)
					{
						ZoomOutByFactor(m_XAxisPrimary3D, dAxisZoomOutFactor);
						ZoomOutByFactor(m_XAxisSecondary3D, dAxisZoomOutFactor);
					}
					else if (m_lastMouseButtonAction == UserInteractiveDeviceButtonAction3D.ZoomY)
					{
						ZoomOutByFactor(m_YAxisPrimary3D, dAxisZoomOutFactor);
						ZoomOutByFactor(m_YAxisSecondary3D, dAxisZoomOutFactor);
					}
					else if (m_lastMouseButtonAction == UserInteractiveDeviceButtonAction3D.ZoomZ)
					{
						ZoomOutByFactor(m_ZAxisPrimary3D, dAxisZoomOutFactor);
						ZoomOutByFactor(m_ZAxisSecondary3D, dAxisZoomOutFactor);
					}

					// Cleared only on zoom out, so a second release cannot repeat the same zoom
					// out. If the action was None or not a zoom, no axis changes.
					m_lastMouseButtonAction = UserInteractiveDeviceButtonAction3D.None;
				}

				m_eZoomBoxStyle = ZoomBoxStyle.None;

				// The style was not None on entry to this branch and is None now, so this always
				// returns true and skips all of the object handling below.
				return previousZoomBoxStyle != m_eZoomBoxStyle;
			}

			// Same coords as moved algorithm
			Double2 actionCoord = m_chart.m_d2UserInteractiveDeviceEventCoord;
			// The coordinate is truncated to whole pixels for the legend box hit test and the pick
			// ray.
			int nMouseX = (int)actionCoord.X;
			int nMouseY = (int)actionCoord.Y;

			//Title
			if (m_chart.m_title.m_bVisible && m_chart.m_title.m_bUserInteraction)
			{
				// Unlike in DeviceButtonDown, the release handlers do not stop the sequence, so
				// the title, the scroll bars, the legend box, the annotations and the axis titles
				// all see the release.
				HandleDeviceButtonUpAction(eventArguments, eventType, bDeviceCoordIsOverGraph, ref bNoObjectIsMoused, ref bMouseOverAnyObject, m_chart.m_title);
			}

			HandleHorizontalScrollBarsDeviceButtonUp(eventArguments, eventType, bDeviceCoordIsOverGraph, ref bNoObjectIsMoused, ref bMouseOverAnyObject);
			HandleVerticalScrollBarsDeviceButtonUp(eventArguments, eventType, bDeviceCoordIsOverGraph, ref bNoObjectIsMoused, ref bMouseOverAnyObject);

			#region LegendBox

			// The legend box test uses integer pixels and includes the Right and Bottom edges of
			// m_borderRect.
			if (m_legendBox3D != null && m_legendBox3D.m_bVisible && m_legendBox3D.m_bUserInteraction)
			{
				if (nMouseX >= m_legendBox3D.m_borderRect.X && nMouseX <= m_legendBox3D.m_borderRect.Right &&
						nMouseY >= m_legendBox3D.m_borderRect.Y && nMouseY <= m_legendBox3D.m_borderRect.Bottom)
				{
					// Check checkbox up and title first

					m_legendBox3D.m_seriesVisibleStateChanged = null;
					// Both change markers are cleared first, so that any non-null value seen
					// afterwards must have been set by this release.
					m_legendBox3D.m_seriesTitleMouseStateChanged = null;

					List<SeriesBase3D> listAll3DSeries = GetAll3DSeries();

					if (m_legendBox3D.m_bShowCheckboxes)
					{
						foreach (SeriesBase3D series in listAll3DSeries)
						{
							// The first series whose checkbox or title takes the release ends the
							// whole call with true, even when its visibility did not change.
							if (((LegendBoxObject)series).HandleButtonUpCheckBoxAndTitle(nMouseX, nMouseY, m_legendBox3D, this))
							{
								bool bFreeBarSeries3DDrawData = false;

								// A non-null m_seriesVisibleStateChanged means the checkbox was
								// toggled. The new state is written to both the field and the
								// Visible dependency property, so the two stay in step.
								if (m_legendBox3D.m_seriesVisibleStateChanged != null)
								{
									series.m_bVisible = ! series.m_bVisible;
									bFreeBarSeries3DDrawData |= (series is BarSeries3D);
									series.SetCurrentValue(SeriesBase3D.VisibleProperty, series.m_bVisible);
								}

								if (bFreeBarSeries3DDrawData)
								{
									// Bar series draw data is freed only when a bar series changed
									// its visibility.
									FreeBarSeries3DDrawData();
								}

								return true;

							}
						}
					}
					else
					{
						foreach (SeriesBase3D series in listAll3DSeries)
						{
							if (((LegendBoxObject)series).HandleButtonUpTitle(nMouseX, nMouseY, m_legendBox3D, this))
							{
								return true;
							}
						}
					}
				}

				// The legend box scroll bars and the legend box itself get the release even when
				// the pointer is outside m_borderRect.
				HandleDeviceButtonUpOnLegendBoxScrollBars(m_legendBox3D, eventArguments, eventType, bDeviceCoordIsOverGraph, ref bNoObjectIsMoused, ref bMouseOverAnyObject);


				//LegendBoxBase3D
				HandleDeviceButtonUpAction(eventArguments, eventType, bDeviceCoordIsOverGraph, ref bNoObjectIsMoused, ref bMouseOverAnyObject, m_legendBox3D);

			}
			#endregion LegendBox

			#region Annotations
			// Z-front of other Objects.
			int nAnn3Ds = m_listAnnotations.Count;
			if (0 < nAnn3Ds)
			{
				// The loop runs from the last annotation to the first, so the annotation drawn on
				// top is handled first. Every annotation is visited.
				for (int i = nAnn3Ds - 1; 0 <= i; i--)
				{
					HandleDeviceButtonUpAction(eventArguments, eventType, bDeviceCoordIsOverGraph, ref bNoObjectIsMoused, ref bMouseOverAnyObject, m_listAnnotations[i]);
				}
			}

			#endregion  //  Annotations

			#region AxisTitles - Independent of motion update cycles

			List<AxisTitle3D> listTitles = GetAxisTitlesForMouseInteraction(null);
			foreach (AxisTitle3D titleAxis in listTitles)
			{
				bool bOver = false;
				// Each title gets its own bOver flag, so that it can be judged alone before the
				// result is merged into bMouseOverAnyObject.
				HandleDeviceButtonUpAction(eventArguments, eventType, bDeviceCoordIsOverGraph, ref bNoObjectIsMoused, ref bOver, titleAxis);

				// If this title held the moused slot but is no longer under the pointer, the slot
				// is freed for other objects.
				if (m_mousedObject.Item == titleAxis)
				{
					if (!titleAxis.m_bMouseOver)
					{
						m_mousedObject.Item = null;
					}
				}

				bMouseOverAnyObject |= bOver;
			}
			#endregion  //  AxisTitles

			#region MeshModel ...

			// The pick ray is stored in m_pickRay and passed to every
			// InteractiveObjectStateChanged call below.
			m_pickRay = ConvertScreenCoordToRayFromCameraLocation(new Vector2(nMouseX, nMouseY));

			UserInteractiveObject pObject = DetectNearestObjectAtMousePosition(eventArguments, m_pickRay) as UserInteractiveObject;

			// This is minimalistic version of Motion
			m_camera.EndRotate();

			// The concrete type is tested in a fixed order, and the first match handles the
			// object. An object that matches none of the listed types leaves bMouseOverObject
			// false and is ignored.
			bool bMouseOverObject = false;
			if (null != pObject)
			{
				if (pObject is Axes.Axis3DBase)
				{
					bMouseOverObject = ((Axes.Axis3DBase) pObject).InteractiveObjectStateChanged(eventArguments,
																											eventType,
																											m_pickRay,
																											PositionOverStatus.IsOver);
				}
				else if (pObject is WallBase)
				{
					bMouseOverObject = ((WallBase)pObject).InteractiveObjectStateChanged(eventArguments,
																											eventType,
																											m_pickRay,
																											PositionOverStatus.IsOver);

				}
				else if (pObject is Series3D.SeriesBase3D)
				{
					bMouseOverObject = ((Series3D.SeriesBase3D)pObject).InteractiveObjectStateChanged(eventArguments,
																											eventType,
																											m_pickRay,
																											PositionOverStatus.IsOver);
				}
				else if (pObject is MeshModel)
				{
					bMouseOverObject = ((MeshModel)pObject).InteractiveObjectStateChanged(eventArguments,
																											eventType,
																											m_pickRay,
																											PositionOverStatus.IsOver);
				}
				else if (pObject is VolumeModel)
				{
					bMouseOverObject = ((VolumeModel)pObject).InteractiveObjectStateChanged(eventArguments,
																											eventType,
																											m_pickRay,
																											PositionOverStatus.IsOver);
				}
				else if (pObject is Rectangle3D)
				{
					bMouseOverObject = ((Rectangle3D)pObject).InteractiveObjectStateChanged(eventArguments,
																											eventType,
																											m_pickRay,
																											PositionOverStatus.IsOver);
				}
				else if (pObject is Polygon3D)
				{
					bMouseOverObject = ((Polygon3D)pObject).InteractiveObjectStateChanged(eventArguments,
																											eventType,
																											m_pickRay,
																											PositionOverStatus.IsOver);
				}

				// If an element handled earlier already holds the pointer (bNoObjectIsMoused is
				// false), the picked 3D object is set back to idle. m_mousedObject is taken only
				// when it is empty.
				if (bMouseOverObject)
				{
					if (!bNoObjectIsMoused) SetInteractiveObjectToIdle(pObject);
					if (m_mousedObject.Item == null)
					{
						m_mousedObject.Item = pObject;
					}

					bNoObjectIsMoused = false;
					bMouseOverAnyObject = true;
				}
			}

			// Mouse down over object deeper in Z or better than trian, intersection point.
			int nHitObjects3D = m_listNearestMousedObjects.Count;
			// Entry 0 of m_listNearestMousedObjects is treated as the primary hit. Every hit
			// behind it is set to idle, so only one 3D object stays active.
			if (1 < nHitObjects3D)
			{
				// First is the "Primary" one.
				for (int index = 1; index < nHitObjects3D; index++)
				{
					SetInteractiveObjectToIdle(m_listNearestMousedObjects[index].UserInteractiveObject as UserInteractiveObject);
				}
			}
			#endregion  //  Other objects: MeshModel, MouseOver variants

			// When this line is reached the call did not start with a zoom box, so the second term
			// is true only if a handler above changed m_eZoomBoxStyle.
			return bMouseOverAnyObject || previousZoomBoxStyle != m_eZoomBoxStyle;
		}

		/// <summary>
		/// Moves the current button action of the chart's m_view3D into its last action before
		/// clearing it. The zoom-out branch of DeviceButtonUp reads that saved value.
		/// </summary>
		internal override void ResetViewPanAndRotateState()
		{
			base.ResetViewPanAndRotateState();

			// Occurs when LC is not mouse over (zoom-pan etc button actions ended if made earlier)

			m_chart.m_view3D.m_lastMouseButtonAction = m_chart.m_view3D.m_mouseButtonAction;
			m_chart.m_view3D.m_mouseButtonAction = UserInteractiveDeviceButtonAction3D.None;
			m_chart.m_view3D.m_bRotatingCamera = false;
		}

		/// <summary>
		/// Zooms out an 3D axis by given factor.
		/// </summary>
		private void ZoomOutByFactor (Axes.Axis3DBase axis, double factor)
		{
			// On a linear axis the range grows around its centre. For example, 0..10 with factor 2
			// gives a half range of 5 and a centre of 5, then a half range of 10, and so 0..10
			// becomes -5..15.
			if (axis.m_scaleType == AxisScaleType.Linear)
			{
				double range = (axis.m_dMaximum - axis.m_dMinimum) / 2;
				double center = axis.m_dMinimum + range;
				range = range * factor;

				double min = center - range;
				double max = center + range;

				// SetRange is skipped when nothing moved, as with a factor of 1.
				if (axis.m_dMinimum != min || axis.m_dMaximum != max)
				{
					axis.SetRange(min, max);
				}
			}
			else
			{
				double newMax;
				double newMin;

				// Log axes scale the exponents rather than the values. Dividing log(min) and
				// multiplying log(max) by the same factor moves both ends outward when min is
				// above 1. Example with base 10 and factor 2: 10..1000 gives exponents 1 and 3, so
				// 1 and 6, and a new range of 10..1000000. A negative exponent is multiplied for
				// the minimum and divided for the maximum, so both ends still move outward.
				double logMin = Math.Log(axis.m_dMinimum, axis.m_dLogBase);
				logMin = logMin < 0 ? logMin * factor : logMin / factor;
				newMin = Math.Pow(axis.m_dLogBase, logMin);

				double logMax = Math.Log(axis.m_dMaximum, axis.m_dLogBase);
				logMax = logMax < 0 ? logMax / factor : logMax * factor;
				newMax = Math.Pow(axis.m_dLogBase, logMax);

				// An exponent large enough to overflow Math.Pow is clamped to double.MaxValue.
				if (double.IsInfinity(newMax))
				{
					newMax = double.MaxValue;
				}
				// The new minimum is never allowed below m_dZeroLogClamp.
				if (newMin < axis.m_dZeroLogClamp)
				{
					newMin = axis.m_dZeroLogClamp;
				}
				if (axis.m_dMinimum != newMin || axis.m_dMaximum != newMax)
				{
					axis.SetRange(newMin, newMax);
				}
			}

			// The axis fields are written back to the Minimum and Maximum dependency properties
			// every time, even when SetRange was skipped.
			axis.SetCurrentValue(Axes.AxisBase.MinimumProperty, axis.m_dMinimum);
			axis.SetCurrentValue(Axes.AxisBase.MaximumProperty, axis.m_dMaximum);
		}

		protected override void RaiseCameraViewChangedEvent()
		{
			// Raised through m_chart.RaiseEvent, and only when a handler is attached.
			if (CameraViewChanged != null)
			{
				m_chart.RaiseEvent(CameraViewChanged, m_camera, this, m_owner);
			}
		}

		protected override void RaiseDimensionsChangedEvent()
		{
			// Passes the current width, height and depth from m_dimensions, and only when a
			// handler is attached.
			if (DimensionsChanged != null)
			{
				m_chart.RaiseEvent(DimensionsChanged, m_dimensions.m_dWidth, m_dimensions.m_dHeight, m_dimensions.m_dDepth, this, m_owner);
			}
		}
		#endregion  //  One Device Up

		#region One Device Down

		/// <summary>
		/// Returns true as soon as an element or a view action takes the press. The order is:
		/// title, axis scroll bars, legend box, annotations, axis titles, the picked 3D object, and
		/// then the rotate, pan and zoom actions.
		/// </summary>
		protected override bool DeviceButtonDown(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
		{
			// Important: do NOT grab the mouse on every mouse down.

			if (m_owner == null || chart == null)
			{
				return false;
			}

			// UpdateUserInteractiveData
			base.DeviceButtonDown(eventArguments, eventType, chart);

			// This ray is built from m_pnMouseDownCoord after the base call has run. The pick ray
			// below is built from the event coordinate instead.
			m_rayMouseDown = ConvertScreenCoordToRayFromCameraLocation(new Vector2(m_pnMouseDownCoord.X, m_pnMouseDownCoord.Y));

			bool bDeviceCoordIsOverGraph = !m_bUserInteractiveDeviceIsOverGraph;
			Double2 eventOrActionCoord = m_chart.m_d2UserInteractiveDeviceEventCoord;
			int nMouseX = (int)eventOrActionCoord.X;
			int nMouseY = (int)eventOrActionCoord.Y;
			// Same coords as move algorinthm
			Double2 actionCoord = chart.m_d2UserInteractiveDeviceEventCoord;

			// Title
			if (m_chart.m_title.m_bVisible && m_chart.m_title.m_bUserInteraction)
			{
				// Here, unlike on release, a title that handles the press stops the search, and
				// the same holds for every element below.
				if (HandleDeviceButtonDownAction(eventArguments, bDeviceCoordIsOverGraph, m_chart.m_title))
				{
					return true;
				}
			}


			// Axis ScrollBars.
			if (HandleHorizontalScrollBarsDeviceButtonDown(eventArguments, eventType, bDeviceCoordIsOverGraph))
			{
				return true;
			}
			if (HandleVerticalScrollBarsDeviceButtonDown(eventArguments, eventType, bDeviceCoordIsOverGraph))
			{
				return true;
			}


			#region LegendBox

			// The same inclusive hit test as on release is used. The per-series checkbox and title
			// handlers run only inside m_borderRect, while the legend box scroll bars and the
			// legend box itself are tried even outside it.
			if (m_legendBox3D != null && m_legendBox3D.m_bVisible && m_legendBox3D.m_bUserInteraction)
			{
				if (nMouseX >= m_legendBox3D.m_borderRect.X && nMouseX <= m_legendBox3D.m_borderRect.Right &&
						nMouseY >= m_legendBox3D.m_borderRect.Y && nMouseY <= m_legendBox3D.m_borderRect.Bottom)
				{
					// Check checkbox, title down first

					m_legendBox3D.m_seriesTitleMouseStateChanged = null;
					// Both markers are cleared so that the series handlers start from a known
					// state.
					m_legendBox3D.m_seriesVisibleStateChanged = null;

					List<SeriesBase3D> listAll3DSeries = GetAll3DSeries();

					if (m_legendBox3D.m_bShowCheckboxes)
					{
						foreach (SeriesBase3D series in listAll3DSeries)
						{
							// With checkboxes shown, each series is tried for both its checkbox
							// and its title. Without them, only the title text is tried. The first
							// match wins.
							if (((LegendBoxObject)series).HandleButtonDownOrClickCheckBoxAndTitle(nMouseX, nMouseY, m_legendBox3D, this))
							{
								return true;
							}
						}
					}
					else
					{
						foreach (SeriesBase3D series in listAll3DSeries)
						{
							if (((LegendBoxObject)series).HandleButtonDownOrClickTitleText(nMouseX, nMouseY, m_legendBox3D, this))
							{
								return true;
							}
						}
					}
				}

				if (HandleDeviceButtonDownOnLegendBoxScrollBars(m_legendBox3D, eventArguments, eventType, bDeviceCoordIsOverGraph))
				{
					return true;
				}
				if (HandleDeviceButtonDownAction(eventArguments, bDeviceCoordIsOverGraph, m_legendBox3D))
				{
					return true;
				}
			}
			#endregion LegendBox

			#region Annotations

			// Z-front of other Objects.
			int nAnn3Ds = m_listAnnotations.Count;
			if (0 < nAnn3Ds)
			{
				// The loop runs from the last annotation to the first, so the topmost annotation
				// gets the press first.
				for (int i = nAnn3Ds - 1; 0 <= i; i--)
				{
					Annotation3D annotationN = m_listAnnotations[i];
					if (HandleDeviceButtonDownAction(eventArguments, bDeviceCoordIsOverGraph, annotationN))
					{
						return true;
					}
				}
			}

			#endregion  //  Annotations


			#region AxisTitle

			List<AxisTitle3D> listTitles = GetAxisTitlesForMouseInteraction(null);
			foreach (AxisTitle3D titleAxis in listTitles)
			{
				if (HandleDeviceButtonDownAction(eventArguments, bDeviceCoordIsOverGraph, titleAxis))
				{
					return true;
				}
			}

			#endregion	//	AxisTitle

			#region MeshModel ...

			// Unlike DeviceButtonUp, this call does not truncate the coordinate before building
			// the pick ray.
			m_pickRay = ConvertScreenCoordToRayFromCameraLocation(actionCoord.ToVector2());

			UserInteractiveObject pObject = DetectNearestObjectAtMousePosition(eventArguments, m_pickRay) as UserInteractiveObject;

			if (pObject != null)
			{
				// The press is offered only to the nearest picked object, and only its result
				// decides whether the search stops.
				bool bButtonDownHandled = HandleDeviceButtonDownAction(eventArguments, bDeviceCoordIsOverGraph, pObject);

				if (bButtonDownHandled)
				{
					return true;
				}
			}
			#endregion  //  Other objects: MeshModler, MouseOverVariants


			// Mouse actions over framework classes and routed events last

			#region Visual Manipulation - DeviceMouseButton

			bool bMousePrimaryButton = eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Primary);
			bool bMouseTertiaryButton = eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Tertiary);
			bool bMouseSecondaryButton = eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Secondary);

			// The arguments follow the parameter order left, middle and right, so the primary,
			// tertiary and secondary buttons are mapped to those three settings.
			UserInteractiveDeviceButtonAction3D action = GetMouseButtonAction(bMousePrimaryButton, bMouseTertiaryButton, bMouseSecondaryButton);

			// Rotation records a baseline of the camera at press time: pointer point, target,
			// location, view and projection matrices, and the three rotation angles.
			if (action == UserInteractiveDeviceButtonAction3D.Rotate)
			{
				StartRotate(actionCoord, eventArguments.PointerId);
				m_pointPanOrZoomStart = actionCoord.ToPointInt(RoundingType.Direct);

				m_vPanZoomStartCamTarget = new Vector3((float) m_camera.m_target.m_dX, (float) m_camera.m_target.m_dY ,(float) m_camera.m_target.m_dZ);
				m_vPanZoomStartCamLocation = m_camera.m_vLocation;

				m_panZoomStartCamViewMtx = m_camera.m_viewMtx;
				m_panZoomStartCamProjMtx = m_camera.m_projectionMtx;

				m_dCamRotationXOnStart = m_camera.m_dRotationX;
				m_dCamRotationYOnStart = m_camera.m_dRotationY;
				m_dCamRotationZOnStart = m_camera.m_dRotationZ;
				
				return true;
			}
			// Free pan starts without the plane intersection test below.
			if (action == UserInteractiveDeviceButtonAction3D.Pan)
			{
				StartPanningOrZooming(nMouseX, nMouseY, action);

				return true;
			}

			// Runs for every other action, including None. Its result is used only to gate the
			// zoom actions.
			bool resIntersection = UpdateStartPlaneIntersectionPoint(action);

			// Panning along a primary plane starts whatever the intersection result.
			if (action == UserInteractiveDeviceButtonAction3D.PanPrimaryXZ ||
				action == UserInteractiveDeviceButtonAction3D.PanPrimaryXY ||
				action == UserInteractiveDeviceButtonAction3D.PanPrimaryYZ)
			{
				StartPanningOrZooming(nMouseX, nMouseY, action);

				return true;
			}
			if (action == UserInteractiveDeviceButtonAction3D.ZoomXY ||
				action == UserInteractiveDeviceButtonAction3D.ZoomXZ ||
				action == UserInteractiveDeviceButtonAction3D.ZoomYZ ||
				action == UserInteractiveDeviceButtonAction3D.ZoomX ||
				action == UserInteractiveDeviceButtonAction3D.ZoomY ||
				action == UserInteractiveDeviceButtonAction3D.ZoomZ)
			{
				// This is the same as allowing the zoom when the limit is off or the start point
				// hit the plane.
				if (!m_zoomPanOptions.m_bLimitZoomInsideGraph || (m_zoomPanOptions.m_bLimitZoomInsideGraph & resIntersection))
				{
					StartPanningOrZooming(nMouseX, nMouseY, action);

					return true;
				}
				else
				{
					// A rejected zoom clears both the current and the last action, so a later
					// zoom-out release finds None and changes no axis.
					m_lastMouseButtonAction = m_mouseButtonAction = UserInteractiveDeviceButtonAction3D.None;
				}
			}

			#endregion  //  Visual Manipulation - DeviceMouseButton

			// Reached when no element took the press and no action started, for example when the
			// pressed buttons map to None.
			return false;
		}

		/// <summary>
		/// When several pressed buttons are set to different actions, the one tested first wins:
		/// Rotate, then Pan, then PanPrimaryXY, XZ and YZ, then ZoomXY, XZ, YZ, X, Y and Z. For
		/// example, with left set to ZoomXY and right set to Rotate, pressing both returns Rotate.
		/// With no match the result is None.
		/// </summary>
		private UserInteractiveDeviceButtonAction3D GetMouseButtonAction(bool bLeftButtonPressed, bool bMiddleButtonPressed, bool bRightButtonPressed)
		{
			// Rotate
			if (bLeftButtonPressed && UserInteractiveDeviceButtonAction3D.Rotate == m_zoomPanOptions.m_mouseButtonActionLeft ||
				bMiddleButtonPressed && UserInteractiveDeviceButtonAction3D.Rotate == m_zoomPanOptions.m_mouseButtonActionMiddle ||
				bRightButtonPressed && UserInteractiveDeviceButtonAction3D.Rotate == m_zoomPanOptions.m_mouseButtonActionRight)
			{
				return UserInteractiveDeviceButtonAction3D.Rotate;
			}

			// Pan
			if (bLeftButtonPressed && UserInteractiveDeviceButtonAction3D.Pan == m_zoomPanOptions.m_mouseButtonActionLeft ||
				bMiddleButtonPressed && UserInteractiveDeviceButtonAction3D.Pan == m_zoomPanOptions.m_mouseButtonActionMiddle ||
				bRightButtonPressed && UserInteractiveDeviceButtonAction3D.Pan == m_zoomPanOptions.m_mouseButtonActionRight)
			{
				return UserInteractiveDeviceButtonAction3D.Pan;
			}
			if (bLeftButtonPressed && UserInteractiveDeviceButtonAction3D.PanPrimaryXY == m_zoomPanOptions.m_mouseButtonActionLeft ||
				bMiddleButtonPressed && UserInteractiveDeviceButtonAction3D.PanPrimaryXY == m_zoomPanOptions.m_mouseButtonActionMiddle ||
				bRightButtonPressed && UserInteractiveDeviceButtonAction3D.PanPrimaryXY == m_zoomPanOptions.m_mouseButtonActionRight)
			{
				return UserInteractiveDeviceButtonAction3D.PanPrimaryXY;
			}
			if (bLeftButtonPressed && UserInteractiveDeviceButtonAction3D.PanPrimaryXZ == m_zoomPanOptions.m_mouseButtonActionLeft ||
				bMiddleButtonPressed && UserInteractiveDeviceButtonAction3D.PanPrimaryXZ == m_zoomPanOptions.m_mouseButtonActionMiddle ||
				bRightButtonPressed && UserInteractiveDeviceButtonAction3D.PanPrimaryXZ == m_zoomPanOptions.m_mouseButtonActionRight)
			{
				return UserInteractiveDeviceButtonAction3D.PanPrimaryXZ;
			}
			if (bLeftButtonPressed && UserInteractiveDeviceButtonAction3D.PanPrimaryYZ == m_zoomPanOptions.m_mouseButtonActionLeft ||
				bMiddleButtonPressed && UserInteractiveDeviceButtonAction3D.PanPrimaryYZ == m_zoomPanOptions.m_mouseButtonActionMiddle ||
				bRightButtonPressed && UserInteractiveDeviceButtonAction3D.PanPrimaryYZ == m_zoomPanOptions.m_mouseButtonActionRight)
			{
				return UserInteractiveDeviceButtonAction3D.PanPrimaryYZ;
			}

			// Zoom
			if (bLeftButtonPressed && UserInteractiveDeviceButtonAction3D.ZoomXY == m_zoomPanOptions.m_mouseButtonActionLeft ||
				bMiddleButtonPressed && UserInteractiveDeviceButtonAction3D.ZoomXY == m_zoomPanOptions.m_mouseButtonActionMiddle ||
				bRightButtonPressed && UserInteractiveDeviceButtonAction3D.ZoomXY == m_zoomPanOptions.m_mouseButtonActionRight)
			{
				return UserInteractiveDeviceButtonAction3D.ZoomXY;
			}
			if (bLeftButtonPressed && UserInteractiveDeviceButtonAction3D.ZoomXZ == m_zoomPanOptions.m_mouseButtonActionLeft ||
				bMiddleButtonPressed && UserInteractiveDeviceButtonAction3D.ZoomXZ == m_zoomPanOptions.m_mouseButtonActionMiddle ||
				bRightButtonPressed && UserInteractiveDeviceButtonAction3D.ZoomXZ == m_zoomPanOptions.m_mouseButtonActionRight)
			{
				return UserInteractiveDeviceButtonAction3D.ZoomXZ;
			}
			if (bLeftButtonPressed && UserInteractiveDeviceButtonAction3D.ZoomYZ == m_zoomPanOptions.m_mouseButtonActionLeft ||
				bMiddleButtonPressed && UserInteractiveDeviceButtonAction3D.ZoomYZ == m_zoomPanOptions.m_mouseButtonActionMiddle ||
				bRightButtonPressed && UserInteractiveDeviceButtonAction3D.ZoomYZ == m_zoomPanOptions.m_mouseButtonActionRight)
			{
				return UserInteractiveDeviceButtonAction3D.ZoomYZ;
			}
			if (bLeftButtonPressed && UserInteractiveDeviceButtonAction3D.ZoomX == m_zoomPanOptions.m_mouseButtonActionLeft ||
				bMiddleButtonPressed && UserInteractiveDeviceButtonAction3D.ZoomX == m_zoomPanOptions.m_mouseButtonActionMiddle ||
				bRightButtonPressed && UserInteractiveDeviceButtonAction3D.ZoomX == m_zoomPanOptions.m_mouseButtonActionRight)
			{
				return UserInteractiveDeviceButtonAction3D.ZoomX;
			}
			if (bLeftButtonPressed && UserInteractiveDeviceButtonAction3D.ZoomY == m_zoomPanOptions.m_mouseButtonActionLeft ||
				bMiddleButtonPressed && UserInteractiveDeviceButtonAction3D.ZoomY == m_zoomPanOptions.m_mouseButtonActionMiddle ||
				bRightButtonPressed && UserInteractiveDeviceButtonAction3D.ZoomY == m_zoomPanOptions.m_mouseButtonActionRight)
			{
				return UserInteractiveDeviceButtonAction3D.ZoomY;
			}
			if (bLeftButtonPressed && UserInteractiveDeviceButtonAction3D.ZoomZ == m_zoomPanOptions.m_mouseButtonActionLeft ||
				bMiddleButtonPressed && UserInteractiveDeviceButtonAction3D.ZoomZ == m_zoomPanOptions.m_mouseButtonActionMiddle ||
				bRightButtonPressed && UserInteractiveDeviceButtonAction3D.ZoomZ == m_zoomPanOptions.m_mouseButtonActionRight)
			{
				return UserInteractiveDeviceButtonAction3D.ZoomZ;
			}

			return UserInteractiveDeviceButtonAction3D.None;
		}

		#endregion  //  One Device Down
	}
}

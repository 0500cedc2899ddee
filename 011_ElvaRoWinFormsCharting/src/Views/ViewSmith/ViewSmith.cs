using System;
using System.Collections.Generic;
using System.ComponentModel;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.DataCursor;
using ElvaRo.WinForms.Charting.EventMarkers;
using ElvaRo.WinForms.Charting.SeriesRound;
using ElvaRo.WinForms.Charting.SeriesSmith;
using ElvaRo.WinForms.Charting.TypeConverters;

namespace ElvaRo.WinForms.Charting.Views.ViewSmith
{
	[Serializable]
	[TypeConverterAttribute(typeof(GeneralTypeConverter))]
	public partial class ViewSmith : ViewSmithBase
	{
		#region Events

		/// <summary>The delegate to use for handlers that receive the BeforePanning event.</summary>
		[Description("The delegate to use for handlers that receive the BeforePanning event.")]
		public delegate void BeforePanningEventHandler(object sender, BeforePanningSmithEventArgs e);

		/// <summary>The delegate to use for handlers that receive the Panned event.</summary>
		[Description("The delegate to use for handlers that receive the Panned event.")]
		public delegate void PannedEventHandler(object sender, PannedSmithEventArgs e);

		#endregion

		#region Fields

		/// <summary>
		/// The axis is owned by this view: it is disposed when replaced through the Axis setter or
		/// when the view is disposed, and the setter never leaves it null.
		/// </summary>
		internal AxisSmith m_Axis;

		/// <summary>
		/// Not serialized; rebuilt in OnDeserialized and kept in step with the base unit-circle
		/// zoom centre through the Translate methods.
		/// </summary>
		[NonSerialized] private PointSmith m_ppZoomCenter;
		/// <summary>
		/// Set only while TranslateValueToCoord pushes a value into the base class, so
		/// ZoomCenterChanged and OnObjectChanged do not convert the result back into the same
		/// point.
		/// </summary>
		private bool m_bSettingZoomCenter;

		[NonSerialized] private BeforePanningEventHandler m_beforePanning;
		[NonSerialized] private PannedEventHandler m_panned;

		internal DataCursorSmith m_dataCursor;

		#endregion

		/// <summary>Constructor.</summary>
		public ViewSmith()
		{
		}

		/// <summary>Constructor.</summary>
		/// <param name="owner">Control that owns this object.</param>
		public ViewSmith(LightningChart owner)
			: base(owner)
		{
		}

		/// <summary>This method is called from constructors.</summary>
		protected override void Construct()
		{
			// The data cursor has to exist before base.Construct runs, because base construction
			// can already reach this view's overridden members.
			InitializeObjectsBeforeConstruct();

			base.Construct();

			// The zoom centre must exist before the Axis setter runs, since that setter raises
			// OnObjectChanged and HandleViewChanged.
			m_ppZoomCenter = new PointSmith(50, 0, this);

			// Assigning null makes the setter create a default AxisSmith, so m_Axis is never null
			// after construction.
			Axis = null;
		}


		internal override void InitializeObjectsBeforeConstruct()
		{
			m_dataCursor = new DataCursorSmith(this);
		}

		/// <summary>Called after the ViewSmith object has been deserialized.</summary>
		/// <param name="context">Streaming context.</param>
		[System.Runtime.Serialization.OnDeserialized]
		protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
		{
			// The zoom centre is not serialized, so it is recreated here with the same initial
			// value as in Construct.
			m_ppZoomCenter = new PointSmith(50, 0, this);
		}

		/// <summary>Release the resources associated with this object.</summary>
		/// <param name="disposing">true if the managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (m_Axis != null)
				{
					m_Axis.Dispose();
					m_Axis = null;
				}

				if (m_dataCursor != null)
				{
					m_dataCursor.Dispose();
				}

				// The zoom centre is released through the helper, because it is not disposed by
				// the same path as the axis and data cursor.
				ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(m_ppZoomCenter);
			}

			// References are cleared even when called from a finalizer, so nothing keeps using
			// disposed objects afterwards.
			m_ppZoomCenter = null;
			m_Axis = null;
			m_dataCursor = null;

			base.Dispose(disposing);
		}

		/// <summary>Delete all temporary draw data structures.</summary>
		internal override void FreeDrawData()
		{
			if (m_Axis != null)
			{
				m_Axis.FreeDrawData();
			}
			base.FreeDrawData();
		}

		/// <summary>Drops the axis and series draw data so that the next frame rebuilds it (FreeAllSeriesDrawData; the base
		/// FreeDrawData calls this).</summary>
		internal override void InvalidateDrawData(bool bAll = false)
		{
			if (m_Axis != null)
			{
				m_Axis.FreeDrawData();
			}
			if (m_listSmithLineSeries != null)
			{
				foreach (SeriesBaseRound series in m_listSmithLineSeries)
				{
					series.FreeDrawData();
				}
			}
		}

		/// <summary>Attaches this view and its child objects to the owner.</summary>
		/// <param name="owner">Chart instance.</param>
		internal override bool ChangeParentChartNode(IChartNodeInt owner)
		{
			// The owner is recorded first so the view geometry is recomputed only when the chart
			// actually changes, not on every re-attach.
			LightningChart previousChart = OwnerChart;
			var construct = base.ChangeParentChartNode(owner);
			bool chartChanged = !ReferenceEquals(previousChart, OwnerChart);

			if (m_Axis != null)
			{
				// The results are combined with OR, so this returns true if the base or any child
				// reports a change.
				construct |= m_Axis.ChangeParentChartNode(this);
			}

			if (m_ppZoomCenter != null)
			{
				construct |= m_ppZoomCenter.ChangeParentChartNode(this);
			}

			if (chartChanged)
			{
				HandleViewChanged();
			}

			return construct;
		}

		/// <summary>Describes OnObjectChanged.</summary>
		/// <param name="sender">Sender.</param>
		/// <param name="args">Event arguments.</param>
		/// <param name="type">Object-specific argument.</param>
		/// <param name="description">Textual change description.</param>
		internal override void ExecPropertyChanged(object sender, object args, uint type, string description)
		{
			if (sender == m_Axis)
			{
				// When the axis reports either flag, flag 524288 is cleared before the change is
				// passed to the base class; the unit-circle centre is then converted back into the
				// value-space zoom centre for the axis as it is now.
				if ((type & 1024u) != 0 ||
				    (type & 524288u) != 0)
				{
					type &= ~524288u;
				}

				TranslateCoordToValue(m_pucZoomCenter, m_ppZoomCenter);
			}

			// The zoom centre's own change notifications pass it as args; it is pushed into the
			// base centre only when the change did not come from TranslateValueToCoord.
			if (args == m_ppZoomCenter)
			{
				if (!m_bSettingZoomCenter)
				{
					// The cached render info is invalidated around the centre update and then
					// enabled again.
					OwnerChart.ibigs();
					TranslateValueToCoord(m_ppZoomCenter);
					OwnerChart.ibigt(true);
				}
			}

			base.ExecPropertyChanged(sender, args, type, description);
		}

		/// <summary>Calculates the radius corresponding with a given zoom factor.</summary>
		/// <returns>Radius. Negative radius is not returned.</returns>
		protected override double CalcRadius(double zoomFactor)
		{
			if (m_Axis == null)
			{
				return 0.0;
			}

			// This evaluates CalcRadius(zoomFactor, m_Axis) one extra time just to build the trace
			// arguments.
			Diag.DbgOut.LogFormat("m_fDiameterNaturalPx {0}", new object[] { m_fMinDrawDimension, CalcRadius(zoomFactor, m_Axis), zoomFactor });

			return CalcRadius(zoomFactor, m_Axis);
		}

		/// <summary>Called when the axis, view center, or zoom factor has changed (redraw needed).</summary>
		protected override void HandleViewChanged()
		{
			if (m_Axis != null)
			{
				var axis = m_Axis;
				// The pixel diameter scales linearly with zoom: for example, a natural 400 px at
				// zoom 2.5 gives 1000 px, and the axis converts that to a logical diameter.
				var diameterPx = m_fMinDrawDimension * m_dZoomScale;

				var loDiameter = axis.CalcAxisDiameter(diameterPx);
				m_dCircleDiameter = loDiameter;
				m_fScreenToUnitCircle = (float) (m_dCircleDiameter/2);
				axis.m_dGridDiameterMax = loDiameter;

				// The logical diameter is checked only after it has been stored in the view and
				// the axis, so an infinite result leaves those fields set when the exception is
				// thrown.
				if (double.IsInfinity(m_dCircleDiameter))
				{
					throw new ArgumentException("Logical bounds of view would be infinite");
				}

				m_dDiameter = diameterPx;
				// The outer radius is stored squared so hit tests can compare squared distances
				// without taking a square root; a 1000 px diameter gives 500² = 250000.
				m_dMarkerZoneRadius = Math.Pow(m_dDiameter/2, 2);

				m_Axis.m_bIsAxisDrawDataDirty = m_Axis.m_bDiamAxisLineVisible;
				m_Axis.m_bIsGridDrawDataDirty = true;
				m_bCircleDirty = true;
			}

			// The base class recomputes the logical zoom centre, so the axis copies
			// m_ZoomCenterLogRef only after that call.
			base.HandleViewChanged();
			UpdateEventMarkers();
			if (m_Axis != null)
			{
				m_Axis.Center = CenterPoint;
			}

			if (m_listSmithLineSeries != null)
			{
				foreach (var pls in m_listSmithLineSeries)
				{
					// Every Smith series must rebuild its cached coordinate arrays after any
					// change to the view geometry.
					pls.m_bRenderDataDirty = true;
				}
			}
		}


		/// <summary>Prepares for user device check.</summary>
		protected override void UserDeviceCheckStarting()
		{
			// m_Axis is assumed not null here; the constructor and the Axis setter keep that true.
			m_Axis.m_mouseOverState = AxisRoundBase.MouseOverState.None;
			base.UserDeviceCheckStarting();
		}


		/// <summary>Handles mouse move.</summary>
		/// <param name="type">Type.</param>
		/// <param name="eventArguments">Device event arguments.</param>
		/// <param name="bIsOutsideGraphArea">Whether the mouse pointer is outside a waveform graph area.</param>
		/// <param name="mibHandled">The first user-interactive object that the device movement is allowed to be directed to.</param>
		/// <param name="front">Whether to evaluate objects in the front layer.</param>
		protected override bool HandleDeviceMoved(View2D.ObjectType type, UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea, UserInteractiveObject mibHandled, bool front = true)
		{
			if (type == View2D.ObjectType.Axis)
			{
				AxisSmithBase axisY = m_Axis;
				// The axis is skipped when it is already the handled object, so that one move is
				// not delivered to it twice.
				if (axisY != mibHandled && HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, axisY))
				{
					return true;
				}
			}

			return base.HandleDeviceMoved(type, eventArguments, bIsOutsideGraphArea, mibHandled);
		}


		/// <summary>Handles mouse button down.</summary>
		/// <param name="type">Type.</param>
		/// <param name="eventArguments">Device event arguments.</param>
		/// <param name="bIsOutsideGraphArea">Whether the mouse pointer is outside a waveform graph area.</param>
		/// <param name="front">Whether to evaluate objects in the front layer.</param>
		protected override bool DeviceButtonDownCheck(View2D.ObjectType type, UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea, bool front = true)
		{
			if (type == View2D.ObjectType.Axis)
			{
				AxisSmithBase axisY = m_Axis;
				// The axis takes the press when it is visible, or when both its diameter line and
				// its angular circle are hidden.
				if (axisY.m_bVisible || !axisY.m_bDiamAxisLineVisible && !axisY.m_bAngularAxisCircleVisible)
				{
					if (HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, axisY))
					{
						return true;
					}
				}
			}
			return base.DeviceButtonDownCheck(type, eventArguments, bIsOutsideGraphArea);
		}

		/// <summary>Handles mouse button up.</summary>
		/// <param name="type">Type.</param>
		/// <param name="eventArguments">Device event arguments.</param>
		/// <param name="eventType">Device event type.</param>
		/// <param name="bIsOutsideGraphArea">Whether the mouse pointer is outside a waveform graph area.</param>
		/// <param name="bMousedObjectFirst">Whether the object at current mouse position should be searched first instead of previously handled object.</param>
		/// <param name="bExit">Must be set true if returning.</param>
		/// <param name="front">Whether to evaluate objects in the front layer.</param>
		protected override void DeviceButtonUpCheck(View2D.ObjectType type, UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, ref bool bMousedObjectFirst, ref bool bExit, bool front = true)
		{
			if (type == View2D.ObjectType.Axis)
			{
				AxisSmithBase axisY = m_Axis;
				if (axisY.m_bVisible || !axisY.m_bDiamAxisLineVisible && !axisY.m_bAngularAxisCircleVisible)
				{
					HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, axisY);
					if (bExit)
					{
						return;
					}
				}
			}

			base.DeviceButtonUpCheck(type, eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, true);
		}

		/// <summary>Handles mouse button click.</summary>
		/// <param name="type">Type.</param>
		/// <param name="eventArguments">Device event arguments.</param>
		/// <param name="eventType">Device event type.</param>
		/// <param name="bIsOutsideGraphArea">Whether the mouse pointer is outside a waveform graph area.</param>
		/// <param name="Front">Whether to evaluate objects in the front layer.</param>
		protected override bool DeviceButtonClickCheck(View2D.ObjectType type, UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, bool Front = true)
		{
			// The base objects get the first chance at a click; the axis is checked only when none
			// of them handles it.
			if (base.DeviceButtonClickCheck(type, eventArguments, eventType, bIsOutsideGraphArea, Front))
			{
				return true;
			}

			if (type == View2D.ObjectType.Axis)
			{
				m_Axis.InteractiveDeviceStateChanged(eventArguments, eventType, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, false, bIsOutsideGraphArea, false);
				// The axis is made the active object only when the click left it in a non-None
				// mouse-over state.
				if (m_Axis.m_mouseOverState != AxisRoundBase.MouseOverState.None)
				{
					m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = m_Axis;
					return true;
				}
			}

			return false;
		}


		/// <summary>Handles BeforePanning.</summary>
		/// <param name="newCenter">New potential zoom center.</param>
		protected override bool FireBeforePanningEvent(PointUnitCircle newCenter)
		{
			if (m_beforePanning != null && m_Axis != null)
			{
				// The proposed centre is converted from unit-circle coordinates to Smith values
				// relative to the axis reference value, so handlers see the same units as
				// ZoomCenter.
				var newPp = m_Axis.anfgx(new PointFloat((float)newCenter.X, (float)newCenter.Y));
				newPp.Denormalize_Internal(m_Axis.m_dRefValue);
				BeforePanningSmithEventArgs eventArgs = new BeforePanningSmithEventArgs
				{
					Cancel = false,
					NewValue = newPp,
					OldValue = m_ppZoomCenter
				};
				m_beforePanning(this, eventArgs);

				// A true return means a handler cancelled the pan. With no handlers or no axis,
				// panning is never cancelled.
				return eventArgs.Cancel;
			}

			return false;
		}

		/// <summary>Handles Panned.</summary>
		/// <param name="oldCenter">Old zoom center.</param>
		protected override bool FirePannedEvent(PointUnitCircle oldCenter)
		{
			if (m_panned != null && m_Axis != null)
			{
				var oldPp = m_Axis.anfgx(new PointFloat((float)oldCenter.X, (float)oldCenter.Y));
				oldPp.Denormalize_Internal(m_Axis.m_dRefValue);
				PannedSmithEventArgs eventArgs = new PannedSmithEventArgs
				{
					CancelRendering = false,
					NewValue = m_ppZoomCenter,
					OldValue = oldPp
				};
				m_panned(this, eventArgs);

				// A true return asks the caller to skip rendering after the pan.
				return eventArgs.CancelRendering;
			}

			return false;
		}
		

		/// <summary>Called when an event marker's, annotation's or series' range may have changed.</summary>
		/// <returns>Logical bounds in shown channel plot.</returns>
		protected override RectangleXYF GetDataBounds()
		{
			PointFloat min, max;
			min = max = new PointFloat();

			var bFirstPoint = true;
			var pZoomCenter = CenterPoint;
			// Squared distances are compared, so a series with ClipInsideGraph drops points
			// outside the circle of logical radius m_dLoDiameter/2 around the zoom centre.
			var maxLoRadiusSq = Math.Pow(m_dCircleDiameter/2, 2);

			foreach (var pls in m_listSmithLineSeries)
			{
				if (pls.IncludeInAutoFit)
				{
					foreach (var pnt in pls.Points)
					{
						var v = ((AxisRoundBase) Axis).ValueToCoord(pnt);

						if (!pls.ClipInsideGraph || !(ChartExtensions.SquaredDistance(ChartExtensions.PointToPointRD(v), pZoomCenter) > maxLoRadiusSq))
						{
							// The first accepted point seeds both min and max. If no point is
							// accepted, min and max stay at their default and the result is an
							// empty rectangle.
							if (bFirstPoint)
							{
								bFirstPoint = false;
								min = max = v;
							}
							else
							{
								if (v.X < min.X)
								{
									min.X = v.X;
								}

								if (v.Y < min.Y)
								{
									min.Y = v.Y;
								}

								if (v.X > max.X)
								{
									max.X = v.X;
								}

								if (v.Y > max.Y)
								{
									max.Y = v.Y;
								}
							}
						}
					}
				}
			}

			var size = new PointFloat(max.X - min.X, max.Y - min.Y);
			return new RectangleXYF(min.X, min.Y, size.X, size.Y);
		}

		/// <summary>Zooms and centres between two corners.</summary>
		/// <param name="corner1">First corner.</param>
		/// <param name="corner2">Second corner.</param>
		public void Zoom(PointSmith corner1, PointSmith corner2)
		{
			if (m_Axis == null)
			{
				return;
			}

			var v1 = m_Axis.ValueToCoord(corner1);
			var v2 = m_Axis.ValueToCoord(corner2);
			// The corners may come in any order, so width and height can be negative;
			// FixAspectRatio then reshapes the rectangle before zooming.
			var rect = new RectangleXYF(v1.X, v1.Y, v2.X - v1.X, v2.Y - v1.Y);
			FixAspectRatio(ref rect, true);
			ZoomTo(rect);
		}

		#region Corners

		/// <summary>Gets the value values of the graph corners in current view (DO NOT MODIFY!).</summary>
		/// <param name="leftTopCorner">Upper left corner.</param>
		/// <param name="rightBottomCorner">Lower right corner.</param>
		public void GetViewCornerValues(out PointSmith leftTopCorner, out PointSmith rightBottomCorner)
		{
			// The false argument keeps the raw converted values, unlike the Translate methods,
			// which call UpdateVector.
			leftTopCorner = m_Axis.CoordToValue(new PointFloat(0, 0), false);
			rightBottomCorner = m_Axis.CoordToValue(ChartExtensions.ToChartPoint(ControlSize), false);
		}

		/// <summary>Gets the value values of the graph corners in current view (DO NOT MODIFY!).</summary>
		/// <param name="leftTopCorner">Upper left corner.</param>
		/// <param name="rightTopCorner">Upper right corner.</param>
		/// <param name="rightBottomCorner">Lower right corner.</param>
		/// <param name="leftBottomCorner">Lower left corner.</param>
		public void GetViewCornerValues(out PointSmith leftTopCorner, out PointSmith rightTopCorner, out PointSmith rightBottomCorner, out PointSmith leftBottomCorner)
		{
			var sz = ChartExtensions.ToChartPoint(ControlSize);
			leftTopCorner = m_Axis.CoordToValue(new PointFloat(0, 0), false);
			rightTopCorner = m_Axis.CoordToValue(new PointFloat(sz.X, 0), false);
			rightBottomCorner = m_Axis.CoordToValue(sz, false);
			leftBottomCorner = m_Axis.CoordToValue(new PointFloat(0, sz.Y), false);
		}

		#endregion


		private void SetZoomCenterValue(PointSmith vPp)
		{
			// Assigning the current instance again does nothing. A null value becomes the
			// reference value with a zero imaginary part.
			if (!ReferenceEquals(vPp, m_ppZoomCenter))
			{
				if (m_Axis == null)
				{
					throw new ArgumentException("ViewSmith.SetZoomCenterValue rg");
				}

				if (vPp == null)
				{
					vPp = new PointSmith(m_Axis.m_dRefValue, 0, null);
				}

				// A point still in its default state takes the current centre's value, so only an
				// explicitly set point moves the view.
				if (vPp.m_bDefaultState)
				{
					vPp.Init(m_ppZoomCenter.RealValue, m_ppZoomCenter.ImgValue);
				}
				else
				{
					TranslateValueToCoord(vPp);
				}

				// The new point is attached to this view, so its later changes reach
				// OnObjectChanged with args equal to the zoom centre.
				vPp.ChangeParentChartNode(this);
				m_ppZoomCenter = vPp;
			}
		}

		private bool TranslateValueToCoord(PointSmith vPp)
		{
			if (m_Axis == null)
			{
				throw new ArgumentException("ViewSmith.TranslateValueToCoord");
			}

			// Work on a copy so that updating the coordinates does not change the caller's point.
			var ppuc = new PointSmith(vPp);
			ppuc.Normalize_Internal(m_Axis.m_dRefValue);
			var center = new PointUnitCircle(m_Axis.ValueToCoord(ppuc));
			m_bSettingZoomCenter = true;
			var bChanged = base.SetZoomCenter(center, true);
			m_bSettingZoomCenter = false;
			// If the base rejects the new centre, the caller's point is overwritten with the
			// centre that is still in effect, so value and coordinates stay consistent.
			if (!bChanged)
			{
				TranslateCoordToValue(m_pucZoomCenter, vPp);
			}

			return bChanged;
		}

		/// <summary>Handles changes to the zoom center.</summary>
		protected override void ZoomCenterChanged()
		{
			base.ZoomCenterChanged();

			if (m_Axis == null)
			{
				return;
			}

			// Skipping here stops a feedback loop while TranslateValueToCoord is updating the base
			// centre.
			if (m_bSettingZoomCenter)
			{
				return;
			}

			TranslateCoordToValue(m_pucZoomCenter, m_ppZoomCenter);
		}

		private void TranslateCoordToValue(PointUnitCircle vPc, PointSmith vPp)
		{
			if (m_Axis == null)
			{
				throw new ArgumentException("ViewSmith.TranslateCoordToValue");
			}

			var p2 = m_Axis.anfgx(new PointFloat((float)vPc.X, (float)vPc.Y));
			p2.Denormalize_Internal(m_Axis.m_dRefValue);

			// The value is copied into the existing instance so that anyone holding the ZoomCenter
			// reference sees the update.
			if (!ReferenceEquals(p2, vPp))
			{
				vPp.Init(p2.RealValue, p2.ImgValue);
			}
		}


		/// <summary>Gets whether series data is sorted.</summary>
		internal override bool IsDataSorted()
		{
			return false;
		}

		/// <summary>Releases the bitmaps held by annotations, event markers and series titles.</summary>
		internal override void ReleaseBitmaps()
		{
			if (m_listAnnotations != null)
			{
				foreach (AnnotationSmith annotation in m_listAnnotations)
				{
					if (annotation.m_fill != null && annotation.m_fill.m_bitmapFill != null)
					{
						annotation.m_fill.m_bitmapFill.ReleaseImage();
					}
				}
			}

			if (m_listEventMarkers != null)
			{
				foreach (SmithEventMarker marker in m_listEventMarkers)
				{
					if (marker.m_symbol != null)
					{
						marker.m_symbol.ReleaseGraphicsResources();
					}
				}
			}

			if (m_listSmithLineSeries != null)
			{
				foreach (PointLineSeriesSmith series in m_listSmithLineSeries)
				{
					if (series.m_title != null && series.m_title.m_fill != null && series.m_title.m_fill.m_bitmapFill != null)
					{
						series.m_title.m_fill.m_bitmapFill.ReleaseImage();
					}
				}
			}

			base.ReleaseBitmaps();
		}

		/// <summary>Handles changes to the margins.</summary>
		protected override void HandleMarginsChanged()
		{
			base.HandleMarginsChanged();
		}

		private void SetDataCursor(DataCursorSmith vDc)
		{
			// The view owns its data cursor and disposes the old one when it is replaced; null is
			// accepted and leaves the view without a cursor.
			if (m_dataCursor != null && !ReferenceEquals(m_dataCursor, vDc))
			{
				m_dataCursor.Dispose();
			}

			m_dataCursor = vDc;

			if (m_dataCursor != null)
			{
				m_dataCursor.ChangeParentChartNode(this);
			}
		}

		/// <summary>Gets the DataCursor object.</summary>
		internal override ElvaRo.WinForms.Charting.DataCursor.DataCursor FetchAssociatedDataCursor()
		{
			return m_dataCursor;
		}

		#region Properties

		/// <summary>Gets or sets the Smith axis.</summary>
		[Description("Smith axis.")]
		[Category("Chart")]
		public AxisSmith Axis
		{
			set
			{
				// The previous axis is disposed only when a different instance is assigned, so
				// assigning the current axis again keeps it alive.
				if (m_Axis != null && !ReferenceEquals(m_Axis, value))
				{
					m_Axis.Dispose();
				}

				m_Axis = value;
				if (m_Axis != null)
				{
					m_Axis.ChangeParentChartNode(this);
				}
				else
				{
					m_Axis = new AxisSmith(this);
				}

				// Both notifications run on every assignment, so the geometry is always recomputed
				// against the new axis.
				ExecPropertyChanged(this, this, 0, "");
				HandleViewChanged();
			}
			get { return m_Axis; }
		}

		/// <summary>Gets or sets the view center.</summary>
		[Description("View center coordinates")]
		[Category("Chart")]
		public PointSmith ZoomCenter
		{
			set { SetZoomCenterValue(value); }
			get { return m_ppZoomCenter; }
		}

		/// <summary>Gets or sets the data cursor.</summary>
		[Description("Data cursor shows series data value at or near mouse position.")]
		[Category("Chart")]
		public DataCursorSmith DataCursor
		{
			set
			{
				SetDataCursor(value);
				
				ExecPropertyChanged(this, this, 0, "");
			}
			get { return m_dataCursor; }
		}

		#endregion

		#region Events

		/// <summary>Occurs just prior to a change in the center of the zoom.</summary>
		[Description("Panning is about to start.")]
		[Category("Chart")]
		public event BeforePanningEventHandler BeforePanning
		{
			add
			{
				// Lock-free add: retry the compare-exchange until no other thread has replaced the
				// delegate in between.
				BeforePanningEventHandler d;
				BeforePanningEventHandler c = m_beforePanning;
				do
				{
					d = c;
					var b = (BeforePanningEventHandler) Delegate.Combine(d, value);
					c = System.Threading.Interlocked.CompareExchange(ref m_beforePanning, b, d);
				} while (c != d);
			}
			remove
			{
				BeforePanningEventHandler d;
				BeforePanningEventHandler c = m_beforePanning;
				do
				{
					d = c;
					var b = (BeforePanningEventHandler) Delegate.Remove(d, value);
					c = System.Threading.Interlocked.CompareExchange(ref m_beforePanning, b, d);
				} while (c != d);
			}
		}

		/// <summary>Occurs just after a change in the center of the zoom.</summary>
		[Description("Panning has ended.")]
		[Category("Chart")]
		public event PannedEventHandler Panned
		{
			add
			{
				PannedEventHandler d;
				PannedEventHandler c = m_panned;
				do
				{
					d = c;
					var b = (PannedEventHandler) Delegate.Combine(d, value);
					c = System.Threading.Interlocked.CompareExchange(ref m_panned, b, d);
				} while (c != d);
			}
			remove
			{
				PannedEventHandler d;
				PannedEventHandler c = m_panned;
				do
				{
					d = c;
					var b = (PannedEventHandler) Delegate.Remove(d, value);
					c = System.Threading.Interlocked.CompareExchange(ref m_panned, b, d);
				} while (c != d);
			}
		}

		#endregion
	}
}

/*
 * Turns pointer movement over a chart item into dragging and converts the pointer's pixel position
 * into axis values. ONOnUserInteractiveDeviceEvent first lets the base class process the event. It
 * then moves the item from Selecting to Drag once the pointer has moved far enough, and refreshes
 * the drag value on each move. When the mouse state shows a drag that the interaction state has
 * left, it stores a final position, and on button-up it moves to Release. SetItemDragPosition
 * resolves the axes that fit the active view and stores the result in m_pointDragValue.
 * ONUpdateUserInteractiveDevice raises DraggedByUser when the base reports no update while the
 * item is still in Drag.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows.Forms;
using System.Drawing.Design;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Collections;

namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// Draggable class, handles dragging maneuvers of chart object.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(ElvaRo.WinForms.Charting.TypeConverters.GeneralTypeConverter))]
	[Description("Draggable class, handles dragging maneuvers of chart object.")]
	public class DraggableObject : HighlightingItemBase
	{
		/// <summary>
		/// Dragged by user.
		/// </summary>
		[Description("Dragged by user.")]
		public virtual event MouseEventHandler DraggedByUser;
		#region Fields (5)

		/// <summary>
		/// Any value other than Disabled lets a drag start even when m_bAllowDragging is false.
		/// </summary>
		internal enum SecondaryDragging
		{
			Disabled,
			Enabled,
			EnabledX,
			EnabledY
		}

		internal SecondaryDragging m_bAllowSecondaryDragging;
		[NonSerialized]
		protected int m_iMouseDragDistanceTolerance = 5;
		[NonSerialized]
		internal PointDouble2D m_pointDragValue = new PointDouble2D(double.NaN, double.NaN);
		internal bool m_bAllowDragging = true;
		#endregion

		#region Fields (5)

		[NonSerialized]
		internal bool m_bUserPositioned;
		[NonSerialized]
		internal AxisX m_axisX;
		[NonSerialized]
		internal AxisY m_axisY;
		[NonSerialized]
		internal AxisPolar m_axisPolar;
		[NonSerialized]
		internal AxisSmith m_axisSmith;

		#endregion

		#region Constructors and Destructors (2)

		/// <summary>
		/// Constructor.
		/// </summary>
		public DraggableObject()
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="owner"></param>
		public DraggableObject(IChartNode owner):base(owner)
		{
		}

		#endregion

		#region Methods (9)

		protected override void Dispose(bool disposing)
		{
			// Drops event subscribers and axis references so the item holds nothing of the chart
			// after disposal.
			DraggedByUser = null; 
			m_axisPolar = null;
			m_axisX = null;
			m_axisY = null;
			m_axisSmith = null;
			base.Dispose(disposing);
		}

		[OnDeserialized()]
		private void ElvaRoSerializationMethod(StreamingContext context)
		{
			// Field initializers do not run during deserialization, so these non-serialized fields
			// would otherwise keep zero defaults.
			m_iMouseDragDistanceTolerance = 5;
			m_pointDragValue = new PointDouble2D(double.NaN, double.NaN);
		}

		internal override bool ONOnUserInteractiveDeviceEvent(
			UserInteractiveDeviceEventArgs de,
			UserInteractiveDeviceEventType ede,
			Chart3DCamera camera,
			bool hot, bool visible, bool resizeHotspot
			)
		{
			bool redraw = base.ONOnUserInteractiveDeviceEvent(
				de,
				ede, camera,
				hot, visible, resizeHotspot
				);

			// editor state
			if (m_eInteractionState == InteractionState.Selecting &&
				ede == UserInteractiveDeviceEventType.Moved)
			{
				// dragging
				if (m_bAllowDragging ||
					m_bAllowSecondaryDragging != SecondaryDragging.Disabled)
				{
					// With the button pressed at (10,10), moving to (13,13) gives 3+3=6, which
					// exceeds 5 and starts the drag; (12,12) gives 4 and does not. A press on the
					// resize hotspot never starts a drag.
					if (
						!resizeHotspot && m_iMouseDragDistanceTolerance < Math.Abs(m_iMouseDownX - m_iMouseX) +
						Math.Abs(m_iMouseDownY - m_iMouseY)
						)
					{
						m_eInteractionState = InteractionState.Drag;
						m_bUserPositioned = true;
						SetItemDragStartPosition();
					}
				}

				// reshaping
				if (resizeHotspot)
				{
					// Resizing overrides any drag that was just chosen in the same event.
					m_eInteractionState = InteractionState.Resize;
				}
			}

			// out of normal state
			if (m_eMouseState == InteractionState.Drag && 
				m_eInteractionState != InteractionState.Drag)
			{
				// The default cursor is restored only when the pointer is no longer over the item.
				if (!hot)
				{
					SetChartCursor(MouseCursors.Default);
				}

				SetItemDragPosition(m_iMouseX, m_iMouseY, true);
				redraw = true;
			}


			// dragging state
			if (m_eInteractionState == InteractionState.Drag)
			{
				// Offsets are relative to the press point, for use by derived items.
				m_iMouseOffsetX = m_iMouseX - m_iMouseDownX;
				m_iMouseOffsetY = m_iMouseY - m_iMouseDownY;

				SetItemDragPosition(m_iMouseX, m_iMouseY, false);
				redraw = true;
			}

			if (m_eMouseState != InteractionState.Normal && ede == UserInteractiveDeviceEventType.ButtonUp)
			{
				// Open and Selected are kept, so the release does not discard those states.
				if (m_eInteractionState != InteractionState.Open && m_eInteractionState != InteractionState.Selected)
				{
					m_eInteractionState = InteractionState.Release;
				}

				redraw = true;
			}

			// store state of ctrl key
			m_bMouseCtrl = IsCtrlKeyDown();

			return redraw;
		}

		protected virtual void SetItemDragPosition(int x, int y, bool FinalPosition)
		{
			// If the chart is not ready or no axes can be resolved, the stored value stays in raw
			// pixel coordinates.
			double dValueX = x, dValueY = y;
			m_bUserPositioned = true;

			if (ChartState.IsReady(m_chart, false))
			{
				// ViewXY and ViewPolar
				if (m_chart.m_chartType == ActiveView.ViewXY)
				{
					Views.ViewXY.ViewXY viewXY = m_chart.m_viewXY;
					// parent axises
					AxisX axisX = null;
					AxisY axisY = null;
					// Axis lookup order: the owner series' axes, the owner axis itself, the item's
					// own axes, and finally the first axis in each list of the view.
					if (this.m_oOwnerSeries is SeriesBaseXY)
					{
						SeriesBaseXY series = this.m_oOwnerSeries as SeriesBaseXY;
						if (series is Band)
						{
							// A Band takes its X axis from the series only when it is bound to X;
							// otherwise the first X axis of the view is used.
							if ((series as Band).m_enumBinding == AxisBinding.X)
							{
								axisX = series.m_axisX as AxisX;
							}
							axisY = series.m_axisY as AxisY;
						}
						else
						{
							axisX = series.m_axisX as AxisX;
							axisY = series.m_axisY as AxisY;
						}
					}
					else if (this.m_oOwnerSeries is AxisX)
					{
						axisX = this.m_oOwnerSeries as AxisX;
					}
					else if (this.m_oOwnerSeries is AxisY)
					{
						axisY = this.m_oOwnerSeries as AxisY;
					}
					else
					{
						axisX = m_axisX;
						axisY = m_axisY;
					}

					// use default
					if (axisX == null)
					{
						axisX = viewXY.m_listXAxes != null && 0 < viewXY.m_listXAxes.Count ? viewXY.m_listXAxes[0] : null;
					}
					if (axisY == null)
					{
						axisY = viewXY.m_listYAxes != null && 0 < viewXY.m_listYAxes.Count ? viewXY.m_listYAxes[0] : null;
					}

					// calc values
					if (axisX != null && axisY != null)
					{
						if (this is EventMarkers.ChartEventMarker)
						{
							EventMarkers.ChartEventMarker marker = this as EventMarkers.ChartEventMarker;
							// Event markers clip the X value according to their own clipping
							// flags; other items are not clipped.
							axisX.CoordToValue(x, out dValueX, marker.m_bClipInsideGraph || marker.m_bClipInsideXRange, false);
						}
						else if (this is EventMarkers.SeriesEventMarker)
						{
							EventMarkers.SeriesEventMarker marker = this as EventMarkers.SeriesEventMarker;
							axisX.CoordToValue(x, out dValueX, marker.m_bClipInsideGraph, false);
						}
						else
						{
							axisX.CoordToValue(x, out dValueX, false, false);
						}
						axisY.CoordToValue(y, out dValueY, false);
					}
				}
				else if (m_chart.m_chartType == ActiveView.ViewPolar)
				{
					AxisPolar axis = m_axisPolar;
					if (this.m_oOwnerSeries is AxisPolar)
					{
						axis = this.m_oOwnerSeries as AxisPolar;
					}
					else if (this.m_oOwnerSeries is SeriesPolar.SeriesBasePolar)
					{
						axis = (this.m_oOwnerSeries as SeriesPolar.SeriesBasePolar).m_axisPolar;
					}
					else if (this.m_oOwnerSeries is SeriesPolar.Sector)
					{
						axis = (this.m_oOwnerSeries as SeriesPolar.Sector).m_axisPolar;
					}

					if (axis != null)
					{
						// The graph diameter is halved to give the radius about the centre, which
						// the angle and amplitude conversion needs.
						double dCenterRadius = axis.m_dGraphDiameter / 2.0;

						if (this is Titles.PolarSectorTitle)
						{
							Titles.PolarSectorTitle item = this as Titles.PolarSectorTitle;
							// The title's offset is removed so the conversion uses the anchor
							// point rather than the dragged label.
							x -= item.m_pointOffset.m_iX;
							y -= item.m_pointOffset.m_iY;
						}

						axis.CoordToAngleAmplitude(x, y, dCenterRadius, out dValueX, out dValueY, false);

						if (this.m_oOwnerSeries is SeriesPolar.Sector)
						{
							// Makes the angle relative to the sector: with a start angle of 30 and
							// the pointer at 75, the value stored is 45.
							dValueX -= (this.m_oOwnerSeries as SeriesPolar.Sector).m_dBeginAngle;
						}
					}
				}
				else if (m_chart.m_chartType == ActiveView.ViewSmith)
				{
					AxisSmith axis = m_chart.m_viewSmith.Axis;
					if (axis == null)
					{
						// Smith view cannot convert the drag without an axis, so it fails here
						// rather than store pixels.
						throw new ArgumentException("Unexpected value");
					}
					axis.CoordToValue((float)x, (float)y, out dValueX, out dValueY, false);
				}
			}

			m_pointDragValue = new PointDouble2D(dValueX, dValueY);
		}

		

		public override void SetProperCursor()
		{
			base.SetProperCursor();

			// A resize keeps whatever cursor the base class chose.
			if (m_eInteractionState == InteractionState.Drag)
			{
				SetChartCursor(MouseCursors.Hand);
			}
			else if (m_eInteractionState != InteractionState.Resize)
			{
				SetChartCursor(MouseCursors.Default);
			}
		}

		internal override bool ONUpdateUserInteractiveDevice()
		{
			bool ret = base.ONUpdateUserInteractiveDevice();

			// check release
			if (!ret && m_eInteractionState == InteractionState.Drag)
			{
				return InvokeDraggedEvent();
			}

			return ret;
		}

		public void ResetLocation()
		{
			m_bUserPositioned = false;
			// Clears the user placement and raises a change notification for the item.
			ONDataDynamicConsistencyChange(this, this, 0, "");
		}

		protected virtual bool InvokeDraggedEvent()
		{
			if (ChartState.IsReady(m_chart, false))
			{
				// The event receives this item and the mouse arguments of the last device event;
				// no call is made when the chart is not ready.
				return m_chart.InvokeEventHandler(DraggedByUser, new object[] { this, m_userDeviceEventArgs.MouseArgs });
			}
			return false;
		}

		protected virtual bool SetAllowDragging(bool value)
		{
			// Returns true only when the value changes, so callers notify only then.
			if (m_bAllowDragging == value)
			{
				return false;
			}
			m_bAllowDragging = value;
			if (!m_bAllowDragging)
			{
				// Turning dragging off also discards any position set by the user.
				m_bUserPositioned = false;
			}

			return true;
		}
		#endregion

		#region Properties (1)

		/// <summary>
		/// Allow dragging by user.
		/// </summary>
		[Description("Allow dragging by user.")]
		[DefaultValue(true)]
		public bool AllowDragging
		{
			get
			{
				return m_bAllowDragging;
			}
			set
			{
				// A notification is raised only when the value actually changes.
				if (SetAllowDragging(value))
				{
					ONDataDynamicConsistencyChange(this, this, 0, "");
				}
			}
		}
		#endregion
	}
}

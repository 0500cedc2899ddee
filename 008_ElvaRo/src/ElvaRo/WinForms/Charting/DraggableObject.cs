/*
 * Adds drag handling on top of the shared pointer state machine. ProcessUserInteraction first lets
 * the base class update mouse coordinates and interaction state. It then promotes Selecting to
 * Drag once the pointer has moved far enough from the press point. While dragging, and once more
 * when the drag ends, SetItemDragPosition converts the current pixel position into axis values for
 * the active XY, polar or Smith view and stores them in m_dragValue. SetProperCursor picks the
 * cursor from the state, and xycid raises DraggedByUser while the state is Drag.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.EventMarkers;
using ElvaRo.WinForms.Charting.SeriesPolar;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Charting.Views.ViewRound;
using ElvaRo.WinForms.Charting.Views.ViewXY;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>	
	/// Draggable class, handles dragging maneuvers of chart object.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter)), Serializable, Description("Draggable class, handles dragging maneuvers of chart object.")]
	public class DraggableObject : HighlightingItemBase
	{
		#region Protected/Private enums
		/// <summary>
		/// Only NotAllowed is tested here; any other value lets a drag start even when
		/// m_bAllowDragging is false.
		/// </summary>
		internal enum SecondaryDragging
		{
			/// <summary>	
			/// Not allowed.
			/// </summary>
			NotAllowed,

			/// <summary>	
			/// Force to bounds.
			/// </summary>
			ForceToBounds,

			/// <summary>	
			/// Allow outside.
			/// </summary>
			AllowOutside,

			/// <summary>	
			/// Any position.
			/// </summary>
			AnyPosition
		}
		#endregion

		#region Properties

		/// <summary>
		/// Defaults to NotAllowed, the first member, so by default m_bAllowDragging alone decides
		/// whether a drag may start.
		/// </summary>
		internal SecondaryDragging m_bAllowSecondaryDragging;
		internal bool m_bAllowDragging = true;
		/// <summary>
		/// Pixel threshold on |dx|+|dy| from the press point; a drag starts only when the sum
		/// exceeds it. It is not serialized, so OnDeserialized restores it.
		/// </summary>
		[NonSerialized]
		internal int m_iOverWholeItemSensitivity = 5;
		/// <summary>
		/// Last drag position in axis values, or pixels when no conversion applied; NaN,NaN until a
		/// drag position has been computed.
		/// </summary>
		[NonSerialized]
		internal PointDouble2D m_dragValue = new PointDouble2D(double.NaN, double.NaN);

		/// <summary>	
		/// Allow dragging by user.
		/// </summary>
		[Description("Allow dragging by user.")]
		public bool AllowDragging
		{
			get { return this.m_bAllowDragging; }
			set
			{
				// ExecPropertyChanged is called only when the value actually changed.
				if (SetAllowDragging(value))
					this.ExecPropertyChanged(this, this, 0, "");
			}
		}
		#endregion

		#region Interactive events
		/// <summary>
		/// Dragged by user event.
		/// </summary>
		[Description("Dragged by user.")]
		public virtual event MouseEventHandler DraggedByUser;
		#endregion

		/// <summary>
		/// Set when a drag starts and on every drag position update; cleared by ResetLocation and
		/// by disabling dragging.
		/// </summary>
		[NonSerialized]
		internal bool m_bItemDragged = false;
		internal bool m_bDraggedByUser;
		// The polar axis of a polar item.
		internal Axes.AxisPolar m_axisPolar = null;
		// The Smith axis of a Smith item.
		[NonSerialized] internal Axes.AxisSmith m_axisSmith;
		/// <summary>
		/// Fallback axes for SetItemDragPosition when the parent is neither an XY series nor an
		/// axis.
		/// </summary>
		[NonSerialized]
		internal AxisX m_axisX;

		[NonSerialized]
		internal AxisY m_axisY;

		/// <summary>
		/// Default polar axis for drag conversion, overridden when the parent is a polar axis, a
		/// round item or a sector.
		/// </summary>
		[NonSerialized]
		internal AxisPolar m_ownerPolarAxis;

		[NonSerialized]
		internal AxisSmith m_ownerAxisSmith;

		#region Constructor
		/// <summary>	
		/// Default constructor.
		/// </summary>
		public DraggableObject()
		{
		}
        public DraggableObject(IChartNode owner) : base(owner)
        {
        }
        #endregion

		#region Destructing
		/// <summary>
		/// Free resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Clears event subscribers and axis references so the disposed object no longer refers
            // to them.
            this.DraggedByUser = null;
            this.m_ownerPolarAxis = null;
            this.m_axisX = null;
            this.m_axisY = null;
            this.m_ownerAxisSmith = null;
            
            base.Dispose(disposing);
        }
		#endregion

		#region Miscellaneous

		/// <summary>
		/// Deserialization leaves these non-serialized fields at default values, so they are set
		/// back to their initializer values here.
		/// </summary>
		[System.Runtime.Serialization.OnDeserialized]
		private void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
		{
			this.m_iOverWholeItemSensitivity = 5;
			this.m_dragValue = new PointDouble2D(double.NaN, double.NaN);
		}

		internal override bool ProcessUserInteraction(UserInteractiveDeviceEventArgs pievent, UserInteractiveDeviceEventType enumInputWhat, ElvaRo.Common.InternalEnums.PositionOverStatus eCallerType, bool bOverPaddle, bool bFireHighlightEvent, bool resizeRequest)
		{
			// The base call records the mouse position, stores the old state in m_eInteractionPrev
			// and may set Selecting, Idle and so on. Everything below reads those results, so it
			// must run first.
			bool bFireUserEvent = base.ProcessUserInteraction(pievent, enumInputWhat, eCallerType, bOverPaddle, bFireHighlightEvent, resizeRequest);

			if(this.m_eInteraction == InteractionState.Selecting)
			{
				if(enumInputWhat == UserInteractiveDeviceEventType.Moved)
				{
					if(this.m_bAllowDragging || m_bAllowSecondaryDragging != DraggableObject.SecondaryDragging.NotAllowed)
					{
						// A resize request never starts a drag. Example: press at (100,50), now at
						// (104,52) gives 4+2=6, which is more than 5, so dragging begins.
						if(resizeRequest == false
							&& this.m_iOverWholeItemSensitivity < Math.Abs(this.m_iMouseXClick - this.m_iMouseX) + Math.Abs(this.m_iMouseYClick - this.m_iMouseY))
						{
							this.m_eInteraction = InteractionState.Drag;
							this.m_bItemDragged = true;
							// Captures the press point as the item's drag start position.
							this.SetItemDragStartPosition();
						}
					}
					// A resize request switches Selecting to Resize on a move, regardless of the
					// dragging flags.
					if(resizeRequest == true)
					{
						this.m_eInteraction = InteractionState.Resize;
					}
				}
			}
		
			// Dragging ended.
			if(this.m_eInteractionPrev == InteractionState.Drag && this.m_eInteraction != InteractionState.Drag)
			{
				if(bOverPaddle == false)
				{
					SetChartCursor(MouseCursors.Default);
				}
				
				SetItemDragPosition(this.m_iMouseX, this.m_iMouseY, true);
				bFireUserEvent = true;
			}

			// Each event while dragging stores the offset from the press point (current minus
			// press, e.g. 104-100=4) and recomputes the drag value.
			if(this.m_eInteraction == InteractionState.Drag)
			{
				this.m_iMouseXDiffer = this.m_iMouseX - this.m_iMouseXClick;
				this.m_iMouseYDiffer = this.m_iMouseY - this.m_iMouseYClick;
				this.SetItemDragPosition(this.m_iMouseX, this.m_iMouseY, false);
				bFireUserEvent = true;
			}

			// Mouse up.
			if(this.m_eInteractionPrev != InteractionState.Idle && enumInputWhat == UserInteractiveDeviceEventType.ButtonUp)
			{
				if(this.m_eInteraction != UserInteractiveObject.InteractionState.Open && this.m_eInteraction != UserInteractiveObject.InteractionState.Selected)
				{
					this.m_eInteraction = UserInteractiveObject.InteractionState.Release;
				}

				bFireUserEvent = true;
			}

			// Recomputed after the drag changes above; a Drag state always yields true here
			// through ShouldFireUserInteractiveEvent.
			m_bFireUserInteractiveEvent = ShouldFireUserInteractiveEvent();
			return bFireUserEvent;
		}

		/// <summary>
		/// Sets draggable item position in XY pixel coodinates 
		/// </summary>
        protected virtual void SetItemDragPosition(int x, int y, bool FinalPosition)
        {
            // Starts from raw pixels, so without a valid chart or usable axes m_dragValue holds
            // the pixel coordinates.
            double valX = x, valY = y;
            this.m_bItemDragged = true;

            if (ChartExtensions.IsValid(this.m_Chart, false))
            {
                if (this.m_Chart.m_chartType == ActiveView.ViewXY)
                {
                    ViewXY view = this.m_Chart.m_viewXY;
                    AxisX valueAxisX = null;
                    AxisY valueAxisY = null;

                    // An XY series uses its own axes, except a Band whose binding is not XAxis
                    // leaves X to the fallback. An axis parent supplies only that axis. Anything
                    // else uses m_axisX and m_axisY.
                    if (this.m_Parent is SeriesBaseXY)
                    {
                        SeriesBaseXY s = this.m_Parent as SeriesBaseXY;
                        if (s is Band)
                        {
                            if ((s as Band).m_enumBinding == AxisBinding.XAxis)
                                valueAxisX = s.m_axisX;
                            valueAxisY = s.m_axisY;
                        }
                        else
                        {
                            valueAxisX = s.m_axisX;
                            valueAxisY = s.m_axisY;
                        }
                    }
                    else if (this.m_Parent is AxisX)
                        valueAxisX = this.m_Parent as AxisX;
                    else if (this.m_Parent is AxisY)
                        valueAxisY = this.m_Parent as AxisY;
                    else
                    {
                        valueAxisX = this.m_axisX;
                        valueAxisY = this.m_axisY;
                    }

                    // Missing axes fall back to the view's first X or Y axis; if either is still
                    // null, no conversion happens.
                    if (valueAxisX == null)
                        valueAxisX = view.m_listXAxes != null && 0 < view.m_listXAxes.Count ? view.m_listXAxes[0] : null;
                    if (valueAxisY == null)
                        valueAxisY = view.m_listYAxes != null && 0 < view.m_listYAxes.Count ? view.m_listYAxes[0] : null;

                    if (valueAxisX != null && valueAxisY != null)
                    {
                        // Only the X conversion differs: event markers pass their clip settings as
                        // the third argument (ChartEventMarker also its X-range clip), and other
                        // items pass false.
                        if (this is ChartEventMarker)
                        {
                            ChartEventMarker m = this as ChartEventMarker;
                            valueAxisX.CoordToValue(x, out valX, m.m_bClipInsideGraph || m.m_bClipInsideXRange, false);
                        }
                        else if (this is SeriesEventMarker)
                        {
                            SeriesEventMarker m = this as SeriesEventMarker;
                            valueAxisX.CoordToValue(x, out valX, m.m_bClipInsideGraph, false);
                        }
                        else
                        {
                            valueAxisX.CoordToValue(x, out valX, false, false);
                        }

                        valueAxisY.CoordToValue(y, out valY, false);
                    }
                }
                else if (this.m_Chart.m_chartType == ActiveView.ViewPolar)
                {
                    // Priority: a polar axis parent, a round item's axis, a sector's owner axis,
                    // then m_ownerPolarAxis.
                    AxisPolar p = this.m_ownerPolarAxis;
                    if (this.m_Parent is AxisPolar)
                        p = this.m_Parent as AxisPolar;
                    else if (this.m_Parent is RoundItemBase)
                        p = (this.m_Parent as RoundItemBase).m_axisPolar;
                    else if (this.m_Parent is Sector)
                        p = (this.m_Parent as Sector).m_ownerPolarAxis;

                    if (p != null)
                    {
                        // Half the axis diameter is passed to the conversion as the radius.
                        double radius = p.m_dAxisDiameter / 2.0;

                        // A sector title's pixel offset is removed first so it is not counted in
                        // the converted value.
                        if (this is PolarSectorTitle)
                        {
                            PolarSectorTitle pst = this as PolarSectorTitle;
                            x -= pst.m_pointOffset.m_iX;
                            y -= pst.m_pointOffset.m_iY;
                        }

                        p.CoordToValue(x, y, radius, out valX, out valY, false);

                        // With a sector parent the X value is made relative to the sector's begin
                        // angle, e.g. 75 with a begin angle of 30 gives 45.
                        if (this.m_Parent is Sector)
                        {
                            valX -= (this.m_Parent as Sector).m_dBeginAngle;
                        }
                    }
                }
                else if (this.m_Chart.m_chartType == ActiveView.ViewSmith)
                {
                    // Unlike the other views, a missing Smith axis throws instead of keeping
                    // pixels.
                    AxisSmith smith = this.m_Chart.m_viewSmith.Axis;
                    if (smith == null)
                    {
                        throw new ArgumentException(gtbbp.ljpln(32092));
                    }

                    smith.CoordToValue(x, y, out valX, out valY, false);
                }
            }

            // Written on every call, including the final call at drag end.
            this.m_dragValue = new PointDouble2D(valX, valY);
        }

        /// <summary>	
		/// Sets proper mouse cursor, depends on what on above this object.
		/// </summary>
		public override void SetProperCursor()
		{
			// The base sets cursors for Selecting, IdleOver and Release. The branches below then
			// give Hand while dragging, leave Resize unchanged and set Default in every other
			// state.
			base.SetProperCursor();

			if(this.m_eInteraction == InteractionState.Drag)
			{
				SetChartCursor(MouseCursors.Hand);
			}
			else if(this.m_eInteraction == InteractionState.Resize)
			{
			}
			else
			{
				SetChartCursor(MouseCursors.Default);
			}
		}

        /// <summary>
        /// DraggedByUser is raised only when the base call left the event unhandled and the state
        /// is Drag.
        /// </summary>
        internal override bool xycid()
        {
            bool eventHandled = base.xycid();

            if (!eventHandled && this.m_eInteraction == InteractionState.Drag)
                return InvokeDraggedEvent();

            return eventHandled;
        }
        #endregion
		
		#region Utility methods
		
		/// <summary>
		/// Resets location of item back to original.
		/// </summary>
		public void ResetLocation()
		{
			// Only clears the dragged flag and calls ExecPropertyChanged; m_dragValue is kept.
			this.m_bItemDragged = false;
			this.ExecPropertyChanged(this, this, 0, "");
		}
		#endregion
		
		#region Dragged by user event
		
		/// <summary>
		/// Dragged by user event.
		/// </summary>
		/// <returns>Returns true if event invocation is not cancelled.</returns>
        protected virtual bool InvokeDraggedEvent()
		{
			// Returns false without raising when the chart is not valid; otherwise it returns
			// RaiseChartEvent's result, passing this object and the last input event's argument.
			return (ChartExtensions.IsValid(this.m_Chart, false) && this.m_Chart.RaiseChartEvent(this.DraggedByUser, new object[] { this, this.m_tievent.Arg }));
		}
		#endregion

		/// <summary>
		/// Returns whether the value changed, which AllowDragging uses to decide on
		/// ExecPropertyChanged. For example, true to false returns true and clears m_bItemDragged,
		/// while false to false returns false.
		/// </summary>
		protected virtual bool SetAllowDragging(bool value)
		{
			if(this.m_bAllowDragging == value)
				return false;
			this.m_bAllowDragging = value;
			if(!this.m_bAllowDragging)
				m_bItemDragged = false;
			return true;
		}
	}
}

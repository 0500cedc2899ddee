using System;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Input;

using ElvaRo.WPF.ChartingMVVM.TypeConverters;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.Common.InternalEnums;

namespace ElvaRo.WPF.ChartingMVVM
{
    /// <summary>
    /// Draggable class, handles dragging maneuvers of chart object.
    /// </summary>
    [Serializable()]
    [System.ComponentModel.Description("Draggable class, handles dragging maneuvers of chart object.")]
    [System.ComponentModel.TypeConverter(typeof(GeneralTypeConverter))]
	public class DraggableObject : HighlightingItemBase
    {
        #region Enum

        internal enum MultipleMouseMoveObjects
        {
            None				= 0,
            Anchor				= 1,
            Target				= 2,
            AnchorAndTarget		= 3
        }

        #endregion Enum

        #region Data members

        public static readonly DependencyProperty AllowDraggingProperty = DependencyProperty.Register(
            "AllowDragging",
            typeof(bool),
            typeof(DraggableObject),
            new PropertyMetadata(true, AllowDraggingChanged));


        /// <summary>
        /// Values combine as flags: AnchorAndTarget (3) is Anchor (1) | Target (2). Any value other
        /// than None lets a drag begin even when AllowDragging is false.
        /// </summary>
        internal MultipleMouseMoveObjects m_bAllowSecondaryDragging = MultipleMouseMoveObjects.None;
        [NonSerialized]
        internal bool m_bDraggedByUser = false;

        [NonSerialized]
		protected int m_iMouseDragDistanceTolerance = 5;                // Avoidance of dragend at mouse up by miniature mouse movement.

		[NonSerialized]
		internal PointDouble2D m_pointMouseMoveValuePosition = new PointDouble2D(double.NaN, double.NaN);

		// references
		[NonSerialized]
		internal AxisX m_axisX = null;
		[NonSerialized]
		internal AxisY m_axisY = null;
		[NonSerialized]
		internal AxisPolar m_axisPolar = null;
		[NonSerialized]
		internal AxisSmith m_axisSmith = null;

		internal bool m_bAllowDragging = true;                          // Is dragging allowed?

        #endregion Data members

        #region static methods called by DependencyProperty system

        internal static void AllowDraggingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)	
		{
			DraggableObject _this = (DraggableObject)d;
			bool bNewValue = (bool)e.NewValue;
			if (_this.SetAllowDragging(bNewValue))
			{
				_this.InvalidateChart(0, null);
			}
		}

		#endregion static methods called by DependencyProperty system


		#region properties


		/// <summary>
		/// Gets or sets if allow dragging by user.
		/// This is a dependency property.
		/// </summary>
		[System.ComponentModel.Description("Gets or sets if allow dragging by user. This is a dependency property.")]
        public bool AllowDragging
        {
            get { return (bool)GetValue(AllowDraggingProperty); }
            set { SetValue(AllowDraggingProperty, value); }
        }

		#endregion properties


		#region events


		/// <summary>
		/// Dragged by user.
		/// </summary>
		[System.ComponentModel.Description("Dragged by user.")]
		public virtual event MouseEventHandler DraggedByUser;


		#endregion events

		#region constructors

        /// <summary>
        /// Default constructor.
        /// </summary>
        public DraggableObject()
            : base()
		{
        }

        public DraggableObject(IChartNode owner) : base(owner)
        {
        }

        #endregion constructors


        #region methods

        /// <summary>
		/// Called by framework and applications when an object is no more used
		/// by referenced by other objects and the object memory can be released.
		/// Take care not to call unrelated objects.
		/// By default calls all children's Dispose methods.
		/// </summary>
        protected override void Dispose(bool disposing)
        {

			// Dropping the subscribers keeps this item from holding on to handler targets after
			// disposal.
			this.DraggedByUser = null;


			m_axisPolar = null;
			m_axisX = null;
			m_axisY = null;
			m_axisSmith = null;

			base.Dispose (disposing);
		}

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // Field initializers do not run on deserialization, and these fields are not
            // serialized. Without this reset the tolerance would be 0 and any 1-pixel move would
            // start a drag.
            m_iMouseDragDistanceTolerance = 5;
		    m_pointMouseMoveValuePosition = new PointDouble2D(double.NaN, double.NaN);
		}

        internal override bool InteractiveDeviceStateChanged(UserInteractiveDeviceEventArgs eventArgs, UserInteractiveDeviceEventType eventType, PositionOverStatus overStatus, bool dontAllowCursorChange, bool isOutsideGraphArea, bool isCursorInsideResizingMargin)
        {
		    bool bNeedsRedraw = base.InteractiveDeviceStateChanged(eventArgs, eventType, overStatus, dontAllowCursorChange, isOutsideGraphArea, isCursorInsideResizingMargin);

            // Begin dragging?
            if (m_interactionState == InteractionState.Selecting && eventType == UserInteractiveDeviceEventType.Moved)
            {
                if (m_bAllowDragging || m_bAllowSecondaryDragging != MultipleMouseMoveObjects.None)
                {
                    // Drag starts only when the Manhattan distance from the button-down point
                    // exceeds the tolerance. For example, down at (100,100) and now at (103,103)
                    // gives 3+3=6 > 5, so dragging starts, while (102,102) gives 4 and stays a
                    // click.
                    if (!isCursorInsideResizingMargin && 
                        (m_iMouseDragDistanceTolerance < Math.Abs(m_iMouseDownX - m_iMouseX) + Math.Abs(m_iMouseDownY - m_iMouseY)))	 // NOT simple "CheckCollisionPointRange(m_Point)" to avoid dragend when clicking.
                    {
					    m_interactionState = InteractionState.Drag;
					    m_bDraggedByUser = true;
                        SetItemDragStartPosition();
                    }
                }

                // Begin resizing?
                if (isCursorInsideResizingMargin)
                {
                    // Resizing can begin whether or not dragging is allowed. Because the drag test
                    // requires the cursor to be outside the margin, the two states never both
                    // start on one move.
                    m_interactionState = InteractionState.Resize;
                }
            }


            // End dragging?
            if (m_enumPrevState == InteractionState.Drag && m_interactionState != InteractionState.Drag )
            {
                if (!dontAllowCursorChange)
                    SetChartCursor(MouseCursors.Default);

			    SetItemDragPosition(m_iMouseX, m_iMouseY, true); 
			    bNeedsRedraw = true;
            }

		    // Do dragging
		    if (m_interactionState == InteractionState.Drag)
		    {
                m_iMouseMoveOffsetFromDownX = m_iMouseX - m_iMouseDownX;
	            m_iMouseMoveOffsetFromDownY = m_iMouseY - m_iMouseDownY;

                SetItemDragPosition(m_iMouseX, m_iMouseY, false);
			    bNeedsRedraw = true;
            }

            // A button release after any active state counts as a click. Open and Selected are
            // kept so that a click does not clear them.
            if (m_enumPrevState != InteractionState.Idle && eventType == UserInteractiveDeviceEventType.ButtonUp)
            // No mouse drag & button release => button click
            {
                if (m_interactionState != InteractionState.Open && m_interactionState != InteractionState.Selected)
                {
				    m_interactionState = InteractionState.Release;	
                }
			    bNeedsRedraw = true;
            }


            m_bRefreshDraw = IsInteractionStateChanged();

		    return bNeedsRedraw;
        }


		/// <summary>
		/// Sets the mouse move position of the item for the dragged item by user.
		/// </summary>
		/// <param name="x">The x.</param>
		/// <param name="y">The y.</param>
		/// <param name="FinalPosition">true if this is the last call (drag finished) so the updates can be finished.</param>
		protected virtual void SetItemDragPosition(int x, int y, bool FinalPosition)
		{
			// If no chart or axis is available, the stored value stays in raw pixel coordinates.
			double valueX = x;
			double valueY = y;
			m_bDraggedByUser = true;

			if(m_chart.IsValidRef(false))
			{
				// X-Y chart
				if (m_chart.m_chartType == ActiveView.ViewXY)
				{
					Views.ViewXY.ViewXY viewXY = m_chart.m_viewXY;

					AxisX axisX = null;
                    AxisY axisY = null;
					if (m_owner is SeriesXY.SeriesBaseXY)
					{
						SeriesXY.SeriesBaseXY ser = m_owner as SeriesXY.SeriesBaseXY;
						if (ser is SeriesXY.Band)
						{
							// A band bound to Y leaves axisX null, so it falls back to the first X
							// axis below.
							if ((ser as SeriesXY.Band).m_enumBinding == AxisBinding.XAxis)
								axisX = ser.m_axisX;
							axisY = ser.m_axisY;
						}
						else
						{
							axisX = ser.m_axisX;
							axisY = ser.m_axisY;
						}
					}
					else if (m_owner is AxisX)
						axisX = m_owner as AxisX;
					else if (m_owner is AxisY)
						axisY = m_owner as AxisY;
					else
					{
						axisX = m_axisX;
						axisY = m_axisY;
					}

					// If the view has no axes, conversion is skipped and the values stay in
					// pixels.
					if (axisX == null)
						axisX = viewXY.m_listXAxes != null && viewXY.m_listXAxes.Count > 0 ? viewXY.m_listXAxes[0] : null;
					if (axisY == null)
						axisY = viewXY.m_listYAxes != null && viewXY.m_listYAxes.Count > 0 ? viewXY.m_listYAxes[0] : null;

					if (axisX != null && axisY != null)
					{
						if (this is EventMarkers.ChartEventMarker)
						{
							EventMarkers.ChartEventMarker eventMarker = this as EventMarkers.ChartEventMarker;
							// A chart event marker is clipped when either graph clipping or
							// X-range clipping is set.
							axisX.CoordToValue(x, out valueX, eventMarker.m_bClipInsideGraph || eventMarker.m_bClipInsideXRange, false);
						}
						else if (this is EventMarkers.SeriesEventMarker)
						{
							EventMarkers.SeriesEventMarker eventMarker = this as EventMarkers.SeriesEventMarker;
							axisX.CoordToValue(x, out valueX, eventMarker.m_bClipInsideGraph, false);
						}
						else
							axisX.CoordToValue(x, out valueX, false, false);

						axisY.CoordToValue(y, out valueY, false);
					}
				}

				// Polar chart
				else if (m_chart.m_chartType == ActiveView.ViewPolar)
				{
					AxisPolar axis = m_axisPolar;
					if (m_owner is AxisPolar)
						axis = m_owner as AxisPolar;
					else if (m_owner is Views.ViewRound.RoundItemBase)
						axis = (m_owner as Views.ViewRound.RoundItemBase).m_axisPolar;
					else if (m_owner is SeriesPolar.Sector)
						axis = (m_owner as SeriesPolar.Sector).m_axisPolar;

                    if (axis != null)
					{
						// The radius is half of the largest grid diameter.
						double dGridRadius = axis.m_dGridDiameterMax / 2.0;

                        if (this is Titles.PolarSectorTitle)
                        {
							Titles.PolarSectorTitle title = this as Titles.PolarSectorTitle;
                            // Removing the title's drawing offset makes the value describe the
                            // anchor point, not the shifted title.
                            x -= title.m_pointOffset.m_iX;
                            y -= title.m_pointOffset.m_iY;
						}

						axis.CoordToValue(x, y, dGridRadius, out valueX, out valueY, false);

                        // Sector's BeginAngle fix
                        if (m_owner is SeriesPolar.Sector)
                            valueX -= (m_owner as SeriesPolar.Sector).m_dBeginAngle;
                    }
				}

				// Smith chart
				else if (m_chart.m_chartType == ActiveView.ViewSmith)
				{
					// The Smith view, unlike the others, throws instead of keeping pixel values
					// when it has no axis.
					AxisSmith axisSmith = m_chart.m_viewSmith.Axis;
					if (axisSmith == null)
						throw new ArgumentException("Drag position setting with invalid view.");

					axisSmith.CoordToValue(x, y, out valueX, out valueY, false);
				}
			}

			// This is stored on every call, including when no conversion took place.
			m_pointMouseMoveValuePosition = new PointDouble2D(valueX, valueY);
		}


		public override void SetProperCursor()
		{
			base.SetProperCursor();

			// In Resize the cursor chosen by the base class is left unchanged.
			if (m_interactionState == InteractionState.Drag)
			    SetChartCursor(MouseCursors.Hand);				
			else if (m_interactionState != InteractionState.Resize)
                SetChartCursor(MouseCursors.Default);							
        }

        internal override bool RaiseUserInteractiveDeviceEvent()
        {
            bool bInhibit = base.RaiseUserInteractiveDeviceEvent();

            // The dragged event is raised only when the base class did not inhibit the event, and
            // its result replaces the return value.
            if (!bInhibit)
            {
	            if (m_interactionState == InteractionState.Drag)
	            {
		            return InvokeDraggedEvent();
	            }
            }

            return bInhibit;
        }


        /// <summary>
        /// Reset the location of the item. It will use the original, non-dragged settings as the current values.
        /// </summary>
		public void ResetLocation()
		{
			m_bDraggedByUser = false;
			// Raising a property change makes the item redraw from its original, non-dragged
			// settings.
			ChildPropertyChanged(this, this, 0, "");
		}

        #endregion methods


        #region protected methods


        protected virtual bool InvokeDraggedEvent()
        {
	        // Returns false without raising the event when the chart reference is not valid.
	        return m_chart.IsValidRef(false) && m_chart.RaiseEvent(DraggedByUser, this, m_userInteractiveDeviceEventArgs.mouseEventArgs);
        }

        protected virtual bool SetAllowDragging(bool Value)
        {
	        // Returning false on an unchanged value stops the property callback from invalidating
	        // the chart needlessly.
	        if (m_bAllowDragging == Value)
                return false;

	        m_bAllowDragging = Value;

	        // Disabling dragging also drops the dragged state, so the item returns to its original
	        // settings.
	        if (!m_bAllowDragging)
		        m_bDraggedByUser = false;

            return true;
        }


        #endregion protected methods
    }
}

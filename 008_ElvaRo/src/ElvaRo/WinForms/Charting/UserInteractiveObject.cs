using System;
using System.ComponentModel;
using System.Windows.Forms;
using ElvaRo.RenderingDefinitions;
using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;

namespace ElvaRo.WinForms.Charting
{
	/// <summary>	
	/// User interaction base class, handles basic user interactions on some chart object.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter)), Serializable, Description("User interaction base class, handles basic user interactions on some chart object.")]
	public class UserInteractiveObject : UserInteractiveObjectInt
	{
		#region Public member variables, properties...

		/// <summary>	
		/// Interaction state.
		/// </summary>
		[Description("Interaction state.")]
		public enum InteractionState
		{
			/// <summary>	
			/// No action.
			/// </summary>
			[Description("No action.")]
			Idle,

			/// <summary>	
			/// No action, user interactive device is over.
			/// </summary>
			[Description("No action, user interactive device is over.")]
			IdleOver,

			/// <summary>	
			/// Left button down.
			/// </summary>
			[Description("Left button down.")]
			Selecting,

			/// <summary>	
			/// Clicked once with primary user interactive device button.
			/// </summary>
			[Description("Clicked once with primary user interactive device button.")]
			Selected,

			/// <summary>	
			/// Clicked twice with primary user interactive device button.
			/// </summary>
			[Description("Clicked twice with primary user interactive device button.")]
			Open,

			/// <summary>	
			/// Selecting (primary user interactive device button down) and then moving enough.
			/// </summary>
			[Description("Selecting (primary user interactive device button down) and then moving enough.")]
			Drag,

			/// <summary>	
			/// Secondary user interactive device button down.
			/// </summary>
			[Description("Secondary user interactive device button down.")]
			ContextMenuSelecting,

			/// <summary>	
			/// Secondary user interactive device button clicked.
			/// </summary>
			[Description("Secondary user interactive device button clicked.")]
			ContextMenuSelected,

			/// <summary>	
			/// Secondary user interactive device button double clicked.
			/// </summary>
			[Description("Secondary user interactive device button double clicked.")]
			ContextMenuOpen,

			/// <summary>	
			/// Secondary user interactive device button up.
			/// </summary>
			[Description("Secondary user interactive device button up.")]
			ContextMenuRelease,

			/// <summary>	
			/// Clicked on border or like.
			/// </summary>
			[Description("Clicked on border or like.")]
			Resize,

			/// <summary>	
			/// Released primary interactive device button.
			/// </summary>
			[Description("Released primary interactive device button.")]
			Release,

			/// <summary>	
			/// Rotate item.
			/// </summary>
			[Description("Rotate item.")]
			Rotate,

			/// <summary>
			/// Other user interactive device button down.
			/// </summary>
			[Description("Other user interactive device button down.")]
			OtherUserInteractiveDeviceButtonSelecting,

			/// <summary>
			/// Other user interactive device button clicked.
			/// </summary>
			[Description("Other user interactive device button clicked.")]
			OtherUserInteractiveDeviceButtonSelected,

			/// <summary>
			/// Other user interactive device button double clicked.
			/// </summary>
			[Description("Other user interactive device button double clicked.")]
			OtherUserInteractiveDeviceButtonOpen,

			/// <summary>
			/// Other user interactive device button up.
			/// </summary>
			[Description("Other user interactive device button up.")]
			OtherUserInteractiveDeviceButtonRelease,
			// Aliases: SeriesBaseXY names Selected ("clicked once") ClickSelect and Open ("clicked twice") DoubleClickSelect.
			ClickSelect = Selected,
			DoubleClickSelect = Open
		}
		#endregion

		#region internal member variables

		// Item interaction states:
		[NonSerialized]
		internal UserInteractiveObject.InteractionState m_eInteraction = InteractionState.Idle;

		/// <summary>
		/// None of the interaction fields are serialized; OnDeserialized resets the states and the
		/// mouse-down values.
		/// </summary>
		[NonSerialized]
		internal bool m_bMouseMove;
		[NonSerialized]
		internal UserInteractiveObject.InteractionState m_eInteractionPrev = InteractionState.Idle;
		[NonSerialized]
		internal bool m_bFireUserInteractiveEvent = true;
		[NonSerialized]
		internal bool m_bButtonEventOver;
		// Whether the item is selected.
		internal bool m_bSelected;
		[NonSerialized]
		internal UserInteractiveDeviceEventArgs m_tievent;
		[NonSerialized]
		internal UserInteractiveDeviceEventType m_enumInputWhat;

		// Mouse x and y paddle movements inside chart object.
		[NonSerialized]
		internal int m_iMouseX;
		[NonSerialized]
		internal int m_iMouseY;
		[NonSerialized]
		internal int m_iMouseXPrev;
		[NonSerialized]
		internal int m_iMouseYPrev;
		[NonSerialized]
		internal int m_iMouseXClick;
		[NonSerialized]
		internal int m_iMouseYClick;
		// Mouse distances since button down.
		[NonSerialized]
		internal int m_iMouseXDiffer;
		[NonSerialized]
		internal int m_iMouseYDiffer;

		// Item dragging.
		[NonSerialized]
		internal int m_iStartItemPaddleXPos;
		[NonSerialized]
		internal int m_iStartItemPaddleYPos;
		// The drag's start offset (read by the polar/Smith axis interaction, ChartEventMarker's drag and the dragged-title position); the redraw request
		// m_bRefreshDraw is this class's m_bFireUserInteractiveEvent.
		[NonSerialized] internal int m_iDraggedOffsetStartX;
		[NonSerialized] internal int m_iDraggedOffsetStartY;
		// The dragged title's place in a side margin: written by the chart's title drag (LanneRen.AxisTitlesAndTicks GetDataPositionedTitleLocation)
		// and read by its title placement (LightningChart.TitlesAndBackground).
		[NonSerialized] internal bool m_bMouseXAtLeftOfGraph;
		[NonSerialized] internal bool m_bMouseXAtRightOfGraph;
		[NonSerialized] internal float m_fMouseXRatioOutsideGraph = Single.NaN;
		[NonSerialized] internal float m_fMouseYRatioOutsideGraph = Single.NaN;
		[NonSerialized]
		internal bool m_bMouseOverItem;
		[NonSerialized]
		internal bool m_bClickActionOngoing;
		[NonSerialized]
		internal bool m_bReturn;

		[NonSerialized]
		internal bool m_bOver;
		#endregion

		#region Interactive events
		/// <summary>	
		/// Mouse has been moved over object.
		/// </summary>
		[Description("Mouse has been moved over object.")]
		public virtual event MouseEventHandler MouseOverOn;

		/// <summary>	
		/// Mouse has been moved outside of object.
		/// </summary>
		[Description("Mouse has been moved outside of object.")]
		public virtual event MouseEventHandler MouseOverOff;

		/// <summary>	
		/// Mouse button has been pressed down.
		/// </summary>
		[Description("Mouse button has been pressed down.")]
		public virtual event MouseEventHandler MouseDown;

		/// <summary>	
		/// Mouse button has been released.
		/// </summary>
		[Description("Mouse button has been released.")]
		public virtual event MouseEventHandler MouseUp;

		/// <summary>	
		/// Mouse button has been clicked.
		/// </summary>
		[Description("Mouse button has been clicked.")]
		public virtual event MouseEventHandler MouseClick;

		/// <summary>	
		/// Mouse button has been doubleclicked.
		/// </summary>
		[Description("Mouse button has been doubleclicked.")]
		public virtual event MouseEventHandler MouseDoubleClick;
		#endregion

		#region Properties
		internal bool m_bUserInteraction = true;
		internal bool m_bEnableCursorTracking = true;

		// The dependency-property callbacks that LineCollection/PointLineSeries register (CursorTrackEnabled, ReadOnly) (UpdateValue
		// = ChartNode.SetWhenVDiffers, InvalidateChart() = InvalidateChart(0)).
		internal static void CursorTrackEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			UserInteractiveObject obj = d as UserInteractiveObject;
			if (ChartNode.SetWhenVDiffers<bool>(ref obj.m_bEnableCursorTracking, (bool)e.NewValue))
				obj.InvalidateChart(0);
		}

		internal static void ReadOnlyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// Read-only is no more relevant property. The basic algorithm is that whenever
			// there is user interaction possibility, the user is free to change things.
		}

        /// <summary>
        /// Allow user interaction.
        /// </summary>
        [Description("Allow user interaction.")]
		public bool AllowUserInteraction
		{
			get { return this.m_bUserInteraction; }
			set
			{
				this.m_bUserInteraction = value;
				// Called on every assignment, even when the value does not change.
				this.ExecPropertyChanged(this, this, 0, "");
			}
		}

		internal bool m_bVisible = true;
		[NonSerialized]
		internal bool m_bVisiblePrev;
		/// <summary>
		/// NaN means no value has been recorded at mouse down.
		/// </summary>
		[NonSerialized]
		internal float m_dValueOnMouseDown_X = float.NaN;
		[NonSerialized]
		internal float m_dValueOnMouseDown_Y = float.NaN;
		#endregion

		#region Constructor
		/// <summary>	
		/// Default constructor.
		/// </summary>
		public UserInteractiveObject()
		{
		}

        public UserInteractiveObject(IChartNode owner) : base(owner)
        {
        }
        #endregion

		#region Destructing
		/// <summary>
		/// Free resources.
		/// </summary>
        protected override void Dispose(bool disposing)
		{
            // Handler lists are cleared before base disposal so this object no longer holds
            // references to subscribers.
            MouseClick = null;
            MouseDoubleClick = null;
            MouseDown = null;
            MouseOverOff = null;
            MouseOverOn = null;
            MouseUp = null;
            // After this, GetLastInteractiveEventArguments returns null.
            this.m_tievent = null;

            base.Dispose(disposing);
        }
		#endregion

		#region Miscellaneous

		[System.Runtime.Serialization.OnDeserialized]
        private void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            // Idle is the first member, so an unset field would already equal it; the explicit
            // reset documents the rule.
            this.m_eInteraction = InteractionState.Idle;
            this.m_eInteractionPrev = InteractionState.Idle;
            // A float field defaults to 0, so NaN has to be restored explicitly.
            this.m_dValueOnMouseDown_X = float.NaN;
            this.m_dValueOnMouseDown_Y = float.NaN;
        }

        /// <summary>
		/// Returns true, if the position is over the object.
		/// </summary>
		/// <param name="x">Pixel coordinate x.</param>
		/// <param name="y">Pixel coordinate y.</param>
		/// <param name="useDIP">Entered x and y are in dips, not in rawpixels.</param>
		public virtual bool IsPositionOver(int x, int y, bool useDIP = false)
		{
			// The base never reports a hit. The hit-test path is used only when eCallerType is
			// neither the default value nor apois.
			return false;
		}

		internal static void DipToPixels(ref int x, ref int y)
        {
            // x is converted with the horizontal flag and y with the vertical flag.
            x = (int)DpiHelper.DipToPx(x, true);
            y = (int)DpiHelper.DipToPx(y, false);
        }

        /// <summary>
        /// Order matters: the event is stored, the previous position and state are saved, over or
        /// not-over handling runs, and only then is the fire decision made.
        /// </summary>
        internal virtual bool ProcessUserInteraction(UserInteractiveDeviceEventArgs pievent, UserInteractiveDeviceEventType enumInputWhat, ElvaRo.Common.InternalEnums.PositionOverStatus eCallerType, bool bOverPaddle, bool bFireHighlightEvent, bool resizeRequest)
		{
			// Returns false before touching any state when natiw, natiy or its m_rd is null.
			if(this.m_Parent == null || this.m_Chart == null || this.m_Chart.m_rd == null) return false;
			this.m_tievent = pievent;
			this.m_enumInputWhat = enumInputWhat;

			// The position is taken from natiy, not from pievent.
			Double2 position = this.m_Chart.lmtfd;

			int x = MathRoutines.RoundToInt(position.X);
			int y = MathRoutines.RoundToInt(position.Y);

			this.m_bFireUserInteractiveEvent = false;

			// On ButtonDown the previous position is set to the current one, so a press starts
			// with zero movement.
			if(enumInputWhat == UserInteractiveDeviceEventType.ButtonDown)
			{
				this.m_iMouseXPrev = x;
				this.m_iMouseYPrev = y;
			}
			else
			{
				this.m_iMouseXPrev = this.m_iMouseX;
				this.m_iMouseYPrev = this.m_iMouseY;
			}

			this.m_iMouseX = x;
			this.m_iMouseY = y;
			// Captured before the state changes. ShouldFireUserInteractiveEvent and xycid compare
			// against it.
			this.m_eInteractionPrev = this.m_eInteraction;

			// When interaction is disabled, the state is forced to Idle. The previous state and
			// mouse positions have already been updated by this point.
			if(!this.m_bUserInteraction)
			{
				this.m_eInteraction = InteractionState.Idle;
				return false;
			}

			// The default caller type forces "over", apois forces "not over", and any other value
			// uses IsPositionOver.
			if(eCallerType == default(ElvaRo.Common.InternalEnums.PositionOverStatus))
			{
				this.m_bMouseOverItem = true;
			}
			else if(eCallerType == ElvaRo.Common.InternalEnums.PositionOverStatus.NotOver)
			{
				this.m_bMouseOverItem = false;
			}
			else
			{
				// Node based algoritm for determining the mouse over state.
				this.m_bMouseOverItem = IsPositionOver(this.m_iMouseX, this.m_iMouseY, false);
			}

			if(this.m_bMouseOverItem)
			{
				HandleOver();
			}
			else
			{
				HandleNotOver();
			}

			this.m_bFireUserInteractiveEvent = ShouldFireUserInteractiveEvent();
			return this.m_bFireUserInteractiveEvent;
		}
		
		internal bool ShouldFireUserInteractiveEvent()
		{
			// A state change fires. For highlighting items it fires only while Highlight is not
			// its default value.
			if(this.m_eInteractionPrev != this.m_eInteraction)
			{
				if(this is HighlightingItemBase)
				{
					HighlightingItemBase item = (HighlightingItemBase)this;
					return (item.Highlight != default(Highlight));
				}
				return true;
			}

			// Drag, Resize and Rotate fire on every event even when the state is unchanged, so
			// continuous movement keeps being reported.
			return ((this.m_eInteraction == UserInteractiveObject.InteractionState.Drag)
				|| (this.m_eInteraction == UserInteractiveObject.InteractionState.Resize)
				|| (this.m_eInteraction == UserInteractiveObject.InteractionState.Rotate));
		}

		/// <summary>	
		/// Handles what happens when pointing device is over this object.
		/// </summary>
		protected virtual void HandleOver()
		{
			bool b_left = this.m_tievent.SpecificButtonPressed(UserInteractiveDeviceButton.Primary);
			bool b_right = this.m_tievent.SpecificButtonPressed(UserInteractiveDeviceButton.Secondary);
			bool b_other = this.m_tievent.SpecificButtonPressed(UserInteractiveDeviceButton.Tertiary) ||
				this.m_tievent.SpecificButtonPressed(UserInteractiveDeviceButton.Other1) ||
				this.m_tievent.SpecificButtonPressed(UserInteractiveDeviceButton.Other2) ||
				this.m_tievent.SpecificButtonPressed(UserInteractiveDeviceButton.NotRecognized);

			// The branches are exclusive in this order: primary beats secondary, and secondary
			// beats all other buttons.
			if(b_left)
			{
				if(this.m_enumInputWhat == UserInteractiveDeviceEventType.ButtonDown)
				{
					// The press position is later used as the drag origin and for the drag
					// distance threshold.
					this.m_iMouseXClick = this.m_iMouseX;
					this.m_iMouseYClick = this.m_iMouseY;
					this.m_eInteraction = InteractionState.Selecting;
				}
				else if(this.m_enumInputWhat == UserInteractiveDeviceEventType.ButtonClicked)
				{
					this.m_eInteraction = InteractionState.Selected;
					this.m_bButtonEventOver = true;
				}
				else if(this.m_enumInputWhat == UserInteractiveDeviceEventType.ButtonDoubleClicked)
				{
					this.m_eInteraction = InteractionState.Open;
					this.m_bButtonEventOver = true;
				}
				else if(this.m_enumInputWhat == UserInteractiveDeviceEventType.ButtonUp)
				{
					this.m_eInteraction = InteractionState.Release;
					this.m_bButtonEventOver = true;
				}
			}
			else if(b_right)
			{
				if(this.m_enumInputWhat == UserInteractiveDeviceEventType.ButtonDown)
				{
					this.m_iMouseXClick = this.m_iMouseX;
					this.m_iMouseYClick = this.m_iMouseY;
					this.m_eInteraction = InteractionState.ContextMenuSelecting;
				}
				else if(this.m_enumInputWhat == UserInteractiveDeviceEventType.ButtonClicked)
				{
					this.m_eInteraction = InteractionState.ContextMenuSelected;
					this.m_bButtonEventOver = true;
				}
				else if(this.m_enumInputWhat == UserInteractiveDeviceEventType.ButtonDoubleClicked)
				{
					this.m_eInteraction = InteractionState.ContextMenuOpen;
					this.m_bButtonEventOver = true;
				}
				else if(this.m_enumInputWhat == UserInteractiveDeviceEventType.ButtonUp)
				{
					this.m_eInteraction = InteractionState.ContextMenuRelease;
					this.m_bButtonEventOver = true;
				}
			}
			else if(b_other)
			{
				if(this.m_enumInputWhat == UserInteractiveDeviceEventType.ButtonDown)
				{
					this.m_iMouseXClick = this.m_iMouseX;
					this.m_iMouseYClick = this.m_iMouseY;
					this.m_eInteraction = InteractionState.OtherUserInteractiveDeviceButtonSelecting;
				}
				else if(this.m_enumInputWhat == UserInteractiveDeviceEventType.ButtonClicked)
				{
					this.m_eInteraction = InteractionState.OtherUserInteractiveDeviceButtonSelected;
					this.m_bButtonEventOver = true;
				}
				else if(this.m_enumInputWhat == UserInteractiveDeviceEventType.ButtonDoubleClicked)
				{
					this.m_eInteraction = InteractionState.OtherUserInteractiveDeviceButtonOpen;
					this.m_bButtonEventOver = true;
				}
				else if(this.m_enumInputWhat == UserInteractiveDeviceEventType.ButtonUp)
				{
					this.m_eInteraction = InteractionState.OtherUserInteractiveDeviceButtonRelease;
					this.m_bButtonEventOver = true;
				}
			}

			// With no button transition, being over turns Idle into IdleOver. Other states, such
			// as Selecting, are kept.
			if(this.m_eInteraction == InteractionState.Idle)
				this.m_eInteraction = InteractionState.IdleOver;

			// A move after Release returns to IdleOver.
			if(this.m_enumInputWhat == UserInteractiveDeviceEventType.Moved && this.m_eInteraction == InteractionState.Release)
				this.m_eInteraction = InteractionState.IdleOver;
		}

        /// <summary>
        /// While a press, drag, resize or rotate is in progress, leaving the object keeps that
        /// state until a button goes up or down. This lets a drag continue outside the object. Any
        /// other state drops to Idle at once.
        /// </summary>
        protected virtual void HandleNotOver()
		{
			if(this.m_eInteraction == InteractionState.Selecting
				|| this.m_eInteraction == InteractionState.ContextMenuSelecting
				|| this.m_eInteraction == InteractionState.OtherUserInteractiveDeviceButtonSelecting
				|| this.m_eInteraction == InteractionState.Drag 
				|| this.m_eInteraction == InteractionState.Resize
				|| this.m_eInteraction == InteractionState.Rotate)
			{
				if(this.m_enumInputWhat == UserInteractiveDeviceEventType.ButtonUp || this.m_enumInputWhat == UserInteractiveDeviceEventType.ButtonDown)
				{
					this.m_eInteraction = InteractionState.Idle;
					if(this.m_enumInputWhat == UserInteractiveDeviceEventType.ButtonClicked
						|| this.m_enumInputWhat == UserInteractiveDeviceEventType.ButtonDoubleClicked
						|| this.m_enumInputWhat == UserInteractiveDeviceEventType.ButtonDown
						|| this.m_enumInputWhat == UserInteractiveDeviceEventType.ButtonUp)
						this.m_bButtonEventOver = false;
				}
			}
			else
			{
				this.m_eInteraction = InteractionState.Idle;
				if(this.m_enumInputWhat == UserInteractiveDeviceEventType.ButtonClicked
					|| this.m_enumInputWhat == UserInteractiveDeviceEventType.ButtonDoubleClicked
					|| this.m_enumInputWhat == UserInteractiveDeviceEventType.ButtonDown
					|| this.m_enumInputWhat == UserInteractiveDeviceEventType.ButtonUp)
					this.m_bButtonEventOver = false;
			}
		}

		/// <summary>
		/// Starting position for dragging mouse, when it is over some item.
		/// </summary>
		protected virtual void SetItemDragStartPosition()
		{
			// The sign here is click minus current. For example, a click at (100,50) and a current
			// position of (110,45) give (-10,5).
			this.m_iMouseXDiffer = this.m_iMouseXClick - this.m_iMouseX;
			this.m_iMouseYDiffer = this.m_iMouseYClick - this.m_iMouseY;
			this.m_iStartItemPaddleXPos = this.m_iMouseXClick;
			this.m_iStartItemPaddleYPos = this.m_iMouseYClick;
		}

        /// <summary>	
		/// Sets proper mouse cursor, depends on what on above this object.
		/// </summary>
		public virtual void SetProperCursor()
		{
			// Only Selecting, IdleOver and Release change the cursor here; other states leave it
			// as it is.
			if(this.m_eInteraction == InteractionState.Selecting) // Click action.
			{
				SetChartCursor(MouseCursors.Hand);
			}
			else if(this.m_eInteraction == InteractionState.IdleOver) // Idlemaneuver.
			{
				SetChartCursor(MouseCursors.Default);
			}
			else if(this.m_eInteraction == InteractionState.Release)
			{
				SetChartCursor(MouseCursors.Default);
			}
		}

		/// <summary>
        /// Set user interactive device cursor in chart.
        /// </summary>
        protected virtual void SetChartCursor(Cursor cursor)
        {
			// The cursor is changed only when natiy passes the cwnah check and chart options allow
			// internal cursor changes.
			if(ChartExtensions.IsValid(this.m_Chart, false) && this.m_Chart.m_chartOptions.m_bAllowInternalMouseCursorChange)
			{
				this.m_Chart.ibijr(cursor);
			}
		}

        /// <summary>
        /// Raises at most one event per call. Events fire only on entering a state, so repeated
        /// input in the same state does not refire them. Double click is the exception. Returns
        /// true if an event was raised.
        /// </summary>
        internal override bool IsItemActive()
        {
            bool eventHandled = false;
            switch (this.m_eInteraction)
            {
                case InteractionState.IdleOver:
                    {
                        // Over-on fires only on the step from Idle to IdleOver. Returning from
                        // Release to IdleOver raises nothing.
                        if (this.m_eInteractionPrev == UserInteractiveObject.InteractionState.Idle)
                            eventHandled = this.InvokeOverOnEvent();
                        break;
                    }
                case InteractionState.Selecting:
                case InteractionState.ContextMenuSelecting:
                case InteractionState.OtherUserInteractiveDeviceButtonSelecting:
                    {
                        if (this.m_enumInputWhat == UserInteractiveDeviceEventType.ButtonDown
                            && this.m_eInteractionPrev != UserInteractiveObject.InteractionState.Selecting
                            && this.m_eInteractionPrev != UserInteractiveObject.InteractionState.ContextMenuSelecting
                            && this.m_eInteractionPrev != UserInteractiveObject.InteractionState.OtherUserInteractiveDeviceButtonSelecting)
                            eventHandled = this.InvokeButtonDownEvent();
                        break;
                    }
                case InteractionState.ContextMenuRelease:
                case InteractionState.Release:
                case InteractionState.OtherUserInteractiveDeviceButtonRelease:
                    {
                        if (this.m_enumInputWhat == UserInteractiveDeviceEventType.ButtonUp
                            && this.m_eInteractionPrev != UserInteractiveObject.InteractionState.Release
                            && this.m_eInteractionPrev != UserInteractiveObject.InteractionState.ContextMenuRelease
                            && this.m_eInteractionPrev != UserInteractiveObject.InteractionState.OtherUserInteractiveDeviceButtonRelease)
                            eventHandled = this.InvokeButtonUpEvent();
                        break;
                    }
                case InteractionState.Selected:
                case InteractionState.ContextMenuSelected:
                case InteractionState.OtherUserInteractiveDeviceButtonSelected:
                    {
                        if (this.m_enumInputWhat == UserInteractiveDeviceEventType.ButtonClicked
                            && this.m_eInteractionPrev != UserInteractiveObject.InteractionState.Selected
                            && this.m_eInteractionPrev != UserInteractiveObject.InteractionState.ContextMenuSelected
                            && this.m_eInteractionPrev != UserInteractiveObject.InteractionState.OtherUserInteractiveDeviceButtonSelected)
                            eventHandled = this.InvokeButtonClickEvent();
                        break;
                    }
                case InteractionState.Open:
                case InteractionState.ContextMenuOpen:
                case InteractionState.OtherUserInteractiveDeviceButtonOpen:
                    {
                        if (this.m_enumInputWhat == UserInteractiveDeviceEventType.ButtonDoubleClicked)
                            eventHandled = this.InvokeButtonDoubleClickEvent();
                        break;
                    }
            }

            // Over-off is raised only if nothing else was raised. It fires on a step into Idle
            // from any other state, or when an earlier button event on this object is pending.
            if (eventHandled == false && this.m_eInteraction == InteractionState.Idle)
            {
                if (this.m_eInteractionPrev != UserInteractiveObject.InteractionState.Idle
                    || (this.m_bButtonEventOver && this.m_eInteractionPrev != this.m_eInteraction))
                    eventHandled = this.InvokeOverOffEvent();
            }

            return eventHandled;
        }

        /// <summary>
		/// Mouse Over On event.
		/// </summary>
		/// <returns>Returns true if event is fired.</returns>
        protected virtual bool InvokeOverOnEvent()
		{
			if(ChartExtensions.IsValid(this.m_Chart, false))
			{
				// The highlight notification comes before the public event. Over-on and over-off
				// both report Hover as the source.
				if(this is IHighlightingItemInt)
				{
					((IHighlightingItemInt)this).InvokeHighlightedStateChangedEvent(HighlightStateSource.Hover);
				}
				// Handlers receive this object and m_tievent.rgtrl, invoked through natiy.ibiic,
				// whose result is returned.
				return this.m_Chart.RaiseChartEvent(this.MouseOverOn, new object[] { this, this.m_tievent.Arg });
			}
			return false;
		}

        /// <summary>
        /// Mouse Over Off event.
        /// </summary>
		/// <returns>Returns true if event invocation is not cancelled.</returns>
        protected virtual bool InvokeOverOffEvent()
		{
			if(ChartExtensions.IsValid(this.m_Chart, false))
			{
				if(this is IHighlightingItemInt)
				{
					((IHighlightingItemInt)this).InvokeHighlightedStateChangedEvent(HighlightStateSource.Hover);
				}
				return this.m_Chart.RaiseChartEvent(this.MouseOverOff, new object[] { this, this.m_tievent.Arg });
			}
			return false;
		}

		/// <summary>
		/// Mouse Down event.
		/// </summary>
		/// <returns>Returns true if event invocation is not cancelled.</returns>
        protected virtual bool InvokeButtonDownEvent()
		{
			return (ChartExtensions.IsValid(this.m_Chart, false) && this.m_Chart.RaiseChartEvent(this.MouseDown, new object[] { this, this.m_tievent.Arg }));
		}

		/// <summary>
		/// Mouse Click event.
		/// </summary>
		/// <returns>Returns true if event invocation is not cancelled.</returns>
        protected virtual bool InvokeButtonClickEvent()
		{
			return (ChartExtensions.IsValid(this.m_Chart, false) && this.m_Chart.RaiseChartEvent(this.MouseClick, new object[] { this, this.m_tievent.Arg }));
		}

		/// <summary>
		/// Mouse Up event.
		/// </summary>
		/// <returns>Returns true if event invocation is not cancelled.</returns>
        protected virtual bool InvokeButtonUpEvent()
		{
			return (ChartExtensions.IsValid(this.m_Chart, false) && this.m_Chart.RaiseChartEvent(this.MouseUp, new object[] { this, this.m_tievent.Arg }));
		}

		/// <summary>
		/// Mouse Double Click event.
		/// </summary>
		/// <returns>Returns true if event invocation is not cancelled.</returns>
        protected virtual bool InvokeButtonDoubleClickEvent()
		{
			return (ChartExtensions.IsValid(this.m_Chart, false) && this.m_Chart.RaiseChartEvent(this.MouseDoubleClick, new object[] { this, this.m_tievent.Arg }));
		}

        /// <summary>
        /// Returns a string which represents this class instance.
        /// </summary>
        /// <returns>UserInteractiveObject</returns>
        public override string ToString()
        {
            return "";
        }
		#endregion

		/// <summary>
		/// Returns event information from latest interactive input event.
		/// </summary>
		public UserInteractiveDeviceEventArgs GetLastInteractiveEventArguments()
		{
			// Null before the first processed event and after Dispose.
			return this.m_tievent;
		}
	}
}

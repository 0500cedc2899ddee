using System;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Input;
using ElvaRo.Common;
using ElvaRo.Common.InternalEnums;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.BindableCharting.TypeConverters;

namespace ElvaRo.WPF.BindableCharting
{
    /// <summary>
    /// User interaction base class, handles basic user interactions on some chart object.
    /// </summary>
    [Serializable]
    [System.ComponentModel.TypeConverter(typeof(GeneralTypeConverter))]
    [System.ComponentModel.Description("User interaction base class, handles basic user interactions on some chart object.")]
    public class UserInteractiveObject : UserInteractiveObjectInt
    {
        #region PRIVATE

        /// <summary>
        /// Field initializers do not run during deserialization, so the NaN markers for the
        /// outside-graph ratios are set here explicitly. Without this they would read as 0, which
        /// is a valid ratio.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            m_interactionState = InteractionState.Idle;
            m_enumPrevState = InteractionState.Idle;
            m_fMouseXRatioOutsideGraph = float.NaN;
            m_fMouseYRatioOutsideGraph = float.NaN;
        }

        #endregion

        #region INTERNAL

        [NonSerialized]
        internal InteractionState m_interactionState;
        [NonSerialized]
        internal InteractionState m_enumPrevState;
        [NonSerialized]
        internal bool m_bSelected;
        [NonSerialized]
        internal UserInteractiveDeviceEventArgs m_userInteractiveDeviceEventArguments = null;
        [NonSerialized]
        protected UserInteractiveDeviceEventType m_userInteractiveDeviceEventType;

        [NonSerialized]
        protected int m_iMouseX;                    // mouse pointer coordinates, with respect to graph
        [NonSerialized]
        protected int m_iMouseY;
        [NonSerialized]
        protected int m_iLastMouseX;                // previous mouse pointer coordinates, with respect to graph
        [NonSerialized]
        protected int m_iLastMouseY;
        [NonSerialized]
        internal int m_iMouseDownX;                 // mouse coordinates at button down
        [NonSerialized]
        internal int m_iMouseDownY;
        [NonSerialized]
        internal int m_iDragStartItemPositionX;     // annotation's x-position in pixels when drag moving started
        [NonSerialized]
        internal int m_iDragStartItemPositionY;
        /// <summary> Offset from the pointer to the item's anchor when a drag starts (event markers set it; titles read it). </summary>
        [NonSerialized] internal int m_iDraggedOffsetStartX;
        [NonSerialized] internal int m_iDraggedOffsetStartY;
        [NonSerialized]
        internal int m_iMouseMoveOffsetFromDownX;   // how many pixel mouse is now more right/left from the start of dragging
        [NonSerialized]
        internal int m_iMouseMoveOffsetFromDownY;
        [NonSerialized]
        internal bool m_bMouseXAtLeftOfGraph;       // is mouse at left of graph's main viewport
        [NonSerialized]
        internal bool m_bMouseXAtRightOfGraph;      // is mouse at right of graph's main viewport
        [NonSerialized]
        internal bool m_bMouseYInsideGraph;         // is mouse inside graph's main viewport
        [NonSerialized]
        internal bool m_bMouseOver;                 // is mouse over the item
        [NonSerialized]
        internal bool m_bMoveOverTitle;             // is mouse over vertical chart axis' title

        internal static void UserInteractionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UserInteractiveObject obj = d as UserInteractiveObject;
            bool bNew = (bool)e.NewValue;
            // If the value is unchanged, the method returns early to avoid a needless chart
            // invalidation.
            if (obj.m_bUserInteraction == bNew)
                return;

            obj.m_bUserInteraction = bNew;
            obj.InvalidateChart();
        }

        /// <summary>
        /// This must stay equal to the AllowUserInteraction metadata default.
        /// UserInteractionChanged runs only when the value changes, so the default itself never
        /// reaches this field.
        /// </summary>
        internal bool m_bUserInteraction = true;

        internal static void CursorTrackEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UserInteractiveObject obj = d as UserInteractiveObject;
            // The chart is redrawn only when UpdateValue returns true.
            if (ChartNode.UpdateValue<bool>(ref obj.m_bEnableCursorTracking, (bool)e.NewValue))
                obj.InvalidateChart();
        }

        /// <summary>
        /// This is kept in step with the cursor-tracking property only through
        /// CursorTrackEnabledChanged.
        /// </summary>
        internal bool m_bEnableCursorTracking = true;

        internal bool m_bVisible = true;

        internal static void ReadOnlyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Read-only is no more relevant property. The basic algorithm is that whenever
            // there is user interaction possibility, the user is free to change things.
        }


        [NonSerialized]
        internal bool m_bRefreshDraw = true;
        /// <summary>
        /// NaN marks that no outside-graph ratio has been set.
        /// </summary>
        [NonSerialized]
        internal float m_fMouseXRatioOutsideGraph = Single.NaN;
        [NonSerialized]
        internal float m_fMouseYRatioOutsideGraph = Single.NaN;

        /// <summary>
        /// Enables and disables user interactions for this item.
        /// </summary>
        public static readonly DependencyProperty AllowUserInteractionProperty = DependencyProperty.Register("AllowUserInteraction", typeof(bool), typeof(UserInteractiveObject), new PropertyMetadata(true, UserInteractionChanged));

        /// <summary>
        /// Gets or sets if user interaction is allowed. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets if user interaction is allowed. This is a dependency property.")]
        public bool AllowUserInteraction
        {
            get { return (bool)GetValue(AllowUserInteractionProperty); }
            set { SetValue(AllowUserInteractionProperty, value); }
        }

        #endregion

        #region PRIVATE - event delegates

        /// <summary>
        /// Mouse has been moved over object.
        /// </summary>
        [System.ComponentModel.Description("Mouse has been moved over object.")]
        public virtual event MouseEventHandler MouseOverOn;

        /// <summary>
        /// Mouse has been moved outside of object.
        /// </summary>
        [System.ComponentModel.Description("Mouse has been moved outside of object.")]
        public virtual event MouseEventHandler MouseOverOff;

        /// <summary>
        /// Mouse button has been pressed down.
        /// </summary>
        [System.ComponentModel.Description("Mouse button has been pressed down.")]
        public virtual event MouseEventHandler MouseDown;

        /// <summary>
        /// Mouse button has been released.
        /// </summary>
        [System.ComponentModel.Description("Mouse button has been released.")]
        public virtual event MouseEventHandler MouseUp;

        /// <summary>
        /// Mouse button has been clicked.
        /// </summary>
        [System.ComponentModel.Description("Mouse button has been clicked.")]
        public virtual event MouseEventHandler MouseClick;

        /// <summary>
        /// Mouse button has been doubleclicked.
        /// </summary>
        [System.ComponentModel.Description("Mouse button has been doubleclicked.")]
        public virtual event MouseEventHandler MouseDoubleClick;

        /// <summary>
        /// Interaction state.
        /// </summary>
        [System.ComponentModel.Description("Interaction state.")]
        public enum InteractionState
        {
            /// <summary>No action.</summary>
            [System.ComponentModel.Description("No action.")]
            Idle,
            /// <summary>No action, user interactive device is over.</summary>
            [System.ComponentModel.Description("No action, user interactive device is over.")]
            IdleOver,
            /// <summary>Left button down.</summary>
            [System.ComponentModel.Description("Left button down.")]
            Selecting,
            /// <summary>Clicked once with primary user interactive device button.</summary>
            [System.ComponentModel.Description("Clicked once with primary user interactive device button.")]
            Selected,
            /// <summary>Clicked twice with primary user interactive device button.</summary>
            [System.ComponentModel.Description("Clicked twice with primary user interactive device button.")]
            Open,
            /// <summary>Selecting (primary user interactive device button down) and then moving enough.</summary>
            [System.ComponentModel.Description("Selecting (primary user interactive device button down) and then moving enough.")]
            Drag,
            /// <summary>Secondary user interactive device button down.</summary>
            [System.ComponentModel.Description("Secondary user interactive device button down.")]
            ContextMenuSelecting,
            /// <summary>Secondary user interactive device button clicked.</summary>
            [System.ComponentModel.Description("Secondary user interactive device button clicked.")]
            ContextMenuSelected,
            /// <summary>Secondary user interactive device button double clicked.</summary>
            [System.ComponentModel.Description("Secondary user interactive device button double clicked.")]
            ContextMenuOpen,
            /// <summary>Secondary user interactive device button up.</summary>
            [System.ComponentModel.Description("Secondary user interactive device button up.")]
            ContextMenuRelease,
            /// <summary>Clicked on border or like.</summary>
            [System.ComponentModel.Description("Clicked on border or like.")]
            Resize,
            /// <summary>Released primary interactive device button.</summary>
            [System.ComponentModel.Description("Released primary interactive device button.")]
            Release,
            /// <summary>Rotate item.</summary>
            [System.ComponentModel.Description("Rotate item.")]
            Rotate,
            /// <summary> Other user interactive device button down.</summary>
            [System.ComponentModel.Description("Other user interactive device button down.")]
            OtherUserInteractiveDeviceButtonSelecting,
            /// <summary>Other user interactive device button clicked.</summary>
            [System.ComponentModel.Description("Other user interactive device button clicked.")]
            OtherUserInteractiveDeviceButtonSelected,
            /// <summary> Other user interactive device button double clicked.</summary>
            [System.ComponentModel.Description("Other user interactive device button double clicked.")]
            OtherUserInteractiveDeviceButtonOpen,
            /// <summary>Other user interactive device button up. </summary>
            [System.ComponentModel.Description("Other user interactive device button up.")]
            OtherUserInteractiveDeviceButtonRelease,
            /// <summary> Other names that the chart and views compare against for the neutral state (each "state != X" test means "not Idle"). </summary>
            [System.ComponentModel.Browsable(false), System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            Inactive = Idle,
            [System.ComponentModel.Browsable(false), System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            Unspecified = Idle,
            [System.ComponentModel.Browsable(false), System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            Unknown = Idle,
            [System.ComponentModel.Browsable(false), System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            None = Idle,
            [System.ComponentModel.Browsable(false), System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            Normal = Idle,
            [System.ComponentModel.Browsable(false), System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            Default = Idle,
            /// <summary> The names SeriesBaseXY's ButtonClicked / ButtonDoubleClicked branch sets (Selected / Open are "clicked once / twice with the primary button"). </summary>
            [System.ComponentModel.Browsable(false), System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            LeftButtonClicked = Selected,
            [System.ComponentModel.Browsable(false), System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            LeftButtonDoubleClicked = Open,
        }

        #endregion

        /// <summary>
        /// Creates a new instance of the class.
        /// </summary>
        public UserInteractiveObject() : base() { }

        /// <summary>
        /// Creates a new instance of the class.
        /// </summary>
        /// <param name="owner">Chart node that owns this instance.</param>
        public UserInteractiveObject(IChartNode owner) : base(owner) { }

        /// <summary> 
        /// Clean up any resources being used. 
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Dropping all handlers means the disposed item no longer holds references to its
            // subscribers.
            MouseClick = null;          // Dispose any event handlers
            MouseDoubleClick = null;
            MouseDown = null;
            MouseOverOff = null;
            MouseOverOn = null;
            MouseUp = null;

            // The last event args may hold the original mouse event args, so they are released
            // too.
            m_userInteractiveDeviceEventArguments = null;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Indicates if given position is over this instance.
        /// </summary>
        /// <param name="x">The x coordinate (mouse pointer x).</param>
        /// <param name="y">The y coordinate (mouse pointer y).</param>
        /// <param name="useDIP">True if x and y parameters are given in DIPs, else if false.</param>
        /// <returns>True if indicated position is over this item, else false.</returns>
        public virtual bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            return false;
        }

        internal static void ConvertDIPsToPixels(ref int x, ref int y)
        {
            // The (int) cast drops the fractional pixel. Example: 10.6 px becomes 10.
            x = (int) DpiHelper.DipToPx(x, true);
            y = (int) DpiHelper.DipToPx(y, false); ;
        }

        /// <summary>
        /// The form that the views call without the resizing-margin flag: the cursor is not in a resizing margin.
        /// </summary>
        internal bool InteractiveDeviceStateChanged(UserInteractiveDeviceEventArgs eventArgs, UserInteractiveDeviceEventType eventType, PositionOverStatus overStatus, bool dontAllowCursorChange, bool isOutsideGraphArea)
        {
            return InteractiveDeviceStateChanged(eventArgs, eventType, overStatus, dontAllowCursorChange, isOutsideGraphArea, false);
        }

        /// <summary>
        /// Indicates if anything in this UI object was changed after device state change.
        /// Essentially this method works a "finite state machine".
        /// Now (as of 2010/07/01) implements Mouse devices, but easy to support others as well.
        /// </summary>
        /// <param name="eventArgs">User interactive device event arguments (e.g. mouse event arguments).</param>
        /// <param name="eventType">Type of user interactive device event.</param>
        /// <param name="overStatus">Status is given by chart and indicates what effect the user interactive device event has had on chart and if this user interactive device event can occur over several objects.</param>
        /// <param name="isOutsideGraphArea">Indicates whether the user interactive device position is outside of the graph area or not.</param>
        /// <param name="isCursorInsideResizingMargin">Mouse cursor is around the resizing margin.</param>
        internal virtual bool InteractiveDeviceStateChanged(UserInteractiveDeviceEventArgs eventArgs, UserInteractiveDeviceEventType eventType, PositionOverStatus overStatus, bool dontAllowCursorChange, bool isOutsideGraphArea, bool isCursorInsideResizingMargin)        
        {
            // Without an owner, chart or render data the call returns false before anything is
            // recorded, so the event args, pointer position and state all keep their values from
            // the previous call.
            if (m_owner == null || m_chart == null || m_chart.m_rd == null)
                return false;
            m_userInteractiveDeviceEventArguments = eventArgs;
            m_userInteractiveDeviceEventType = eventType;

            // mouse position
            Double2 coord = m_chart.m_d2UserInteractiveDeviceEventCoord;
            // The casts truncate toward zero. Example: 12.9 becomes 12 and -0.5 becomes 0.
            int iXCoord = (int)coord.X;
            int iYCoord = (int)coord.Y;

            // Reset before handling, so a call that returns early on the disabled path reports no
            // redraw.
            m_bRefreshDraw = false;

            // A button press resets the last position to the press point, so a press starts with
            // no movement delta. Example: the pointer was at x=50 and is pressed at x=80, so last
            // and current are both 80. A following move to 90 then gives last=80, current=90.
            if (eventType == UserInteractiveDeviceEventType.ButtonDown)
            {
                m_iLastMouseX = iXCoord;
                m_iLastMouseY = iYCoord;     
            }
            else
            {   
                m_iLastMouseX = m_iMouseX;
                m_iLastMouseY = m_iMouseY;
            }

            m_iMouseX = iXCoord;
            m_iMouseY = iYCoord;

            // The previous state is captured before any branch below changes the state, including
            // the disabled path. GetRefreshDrawState and RaiseUserInteractiveDeviceEvent rely on
            // this old/new pair to detect transitions.
            m_enumPrevState = m_interactionState;

            // When interaction is disabled the state is forced to Idle and the result is false.
            // m_bMouseOver and m_bSelected are left as they were, and m_bRefreshDraw stays false.
            if (!m_bUserInteraction)
            {
                m_interactionState = InteractionState.Idle;
                return false;
            }

            // Take forces the item to count as over and NotOver forces it not to. Any other status
            // falls back to hit testing in pixels (useDIP false). The base IsPositionOver always
            // returns false, so without an override only Take can put this item into the over
            // branch.
            if (overStatus == PositionOverStatus.Take)
                m_bMouseOver = true;
            else if (overStatus == PositionOverStatus.NotOver)
                m_bMouseOver = false;
            else
                m_bMouseOver = IsPositionOver(m_iMouseX, m_iMouseY, false);

            if (m_bMouseOver)
            {
                HandleOver();
            }
            else
            {
                HandleNotOver();
            }

            m_bRefreshDraw = GetRefreshDrawState();

            return m_bRefreshDraw;
        }

        internal bool GetRefreshDrawState()
        {
            // A state change requests a redraw, except for highlighting items set to
            // NeverHighlight, which have nothing to repaint. With no state change, only Drag,
            // Resize and Rotate redraw, because the item moves on every event while the state
            // stays the same.
            if (m_enumPrevState != m_interactionState)
            {
                if (this is HighlightingItemBase)
                {
                    if ((this as HighlightingItemBase).Highlight != ElvaRo.WPF.BindableCharting.Highlight.None)
                        return true;
                    else
                        return false;
                }
                return true;
            }
            else
            {
                if (m_interactionState == InteractionState.Drag
                    || m_interactionState == InteractionState.Resize
                    || m_interactionState == InteractionState.Rotate)
                    return true;
                else
                    return false;
            }          
        }

        /// <summary>
        /// This is the "hit center" function. Called when mouse is over some chart axis, title shadow, etc.
        /// </summary>
        protected virtual void HandleOver()
        {
            // is any mouse button changed
            bool bMouseLeftChanged = m_userInteractiveDeviceEventArguments.IsButtonChanged(UserInteractiveDeviceButton.Primary);
            bool bMouseRightChanged = m_userInteractiveDeviceEventArguments.IsButtonChanged(UserInteractiveDeviceButton.Secondary);
            bool bMouseTertiaryChanged = 
                   m_userInteractiveDeviceEventArguments.IsButtonChanged(UserInteractiveDeviceButton.Tertiary) 
                || m_userInteractiveDeviceEventArguments.IsButtonChanged(UserInteractiveDeviceButton.Other1) 
                || m_userInteractiveDeviceEventArguments.IsButtonChanged(UserInteractiveDeviceButton.Other2) 
                || m_userInteractiveDeviceEventArguments.IsButtonChanged(UserInteractiveDeviceButton.NotRecognized);

            // This is an else-if chain, so only one button group is handled per event: primary
            // before secondary before the rest. An event with no button change, such as a move,
            // leaves the state as it was, so a press stays Selecting while the pointer moves.
            if (bMouseLeftChanged)
            {
                if (m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonDown)
                {
                    m_iMouseDownX = m_iMouseX;
                    m_iMouseDownY = m_iMouseY;
                    m_interactionState = InteractionState.Selecting;
                }
                else if (m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonClicked)
                {
                    m_interactionState = InteractionState.Selected;
                    m_bSelected = true;
                }
                else if (m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonDoubleClicked)
                {
                    m_interactionState = InteractionState.Open;
                    m_bSelected = true;
                }
                else if (m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonUp)
                {
                    m_interactionState = InteractionState.Release;
                    m_bSelected = true;
                }
            }
            else if (bMouseRightChanged)
            {
                if (m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonDown)
                {
                    m_iMouseDownX = m_iMouseX;
                    m_iMouseDownY = m_iMouseY;
                    m_interactionState = InteractionState.ContextMenuSelecting;
                }
                else if (m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonClicked)
                {
                    m_interactionState = InteractionState.ContextMenuSelected;
                    m_bSelected = true;
                }
                else if (m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonDoubleClicked)
                {
                    m_interactionState = InteractionState.ContextMenuOpen;
                    m_bSelected = true;
                }
                else if (m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonUp)
                {
                    m_interactionState = InteractionState.ContextMenuRelease;
                    m_bSelected = true;
                }
            }
            else if (bMouseTertiaryChanged)
            {
                if (m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonDown)
                {
                    m_iMouseDownX = m_iMouseX;
                    m_iMouseDownY = m_iMouseY;
                    m_interactionState = InteractionState.OtherUserInteractiveDeviceButtonSelecting;
                }
                else if (m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonClicked)
                {
                    m_interactionState = InteractionState.OtherUserInteractiveDeviceButtonSelected;
                    m_bSelected = true;
                }
                else if (m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonDoubleClicked)
                {
                    m_interactionState = InteractionState.OtherUserInteractiveDeviceButtonOpen;
                    m_bSelected = true;
                }
                else if (m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonUp)
                {
                    m_interactionState = InteractionState.OtherUserInteractiveDeviceButtonRelease;
                    m_bSelected = true;
                }
            }
            
            // :: interaction idle over :::::::::::::::::::::::::::::::::::::::::::::::::::            
            if (m_interactionState == InteractionState.Idle)
                m_interactionState = InteractionState.IdleOver;

            // No release - only idle over at this point.
            if (m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.Moved
                && m_interactionState == InteractionState.Release)
            {
               m_interactionState = InteractionState.IdleOver;
            }
        }

        /// <summary>
        /// Not over, neither dragging, nor resizing. This is the "hit center" function. 
        /// Called when mouse is not over some chart axis, title shadow, etc.
        /// </summary>
        protected virtual void HandleNotOver()
        {
            // While a button is held or a drag, resize or rotate is running, leaving the item
            // keeps the state. That lets the operation continue outside the item. Only a ButtonUp
            // or ButtonDown resets it, while moves and click events leave it unchanged.
            if (m_interactionState == InteractionState.Selecting
                || m_interactionState == InteractionState.ContextMenuSelecting
                || m_interactionState == InteractionState.OtherUserInteractiveDeviceButtonSelecting
                || m_interactionState == InteractionState.Drag
                || m_interactionState == InteractionState.Resize
                || m_interactionState == InteractionState.Rotate)
            {
                if (m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonUp
                    || m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonDown)
                {
                    m_interactionState = InteractionState.Idle;

                    // On this path the event type is already ButtonUp or ButtonDown, so this reset
                    // always clears the selection.
                    if (m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonClicked
                        || m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonDoubleClicked
                        || m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonDown
                        || m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonUp)
                    {
                        m_bSelected = false;
                    }
                }                
            }
            else
            {
                // In any other state, any event outside the item drops to Idle. Only button events
                // clear the selection, so a plain move out keeps m_bSelected.
                m_interactionState = InteractionState.Idle;
                if (m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonClicked
                    || m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonDoubleClicked
                    || m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonDown
                    || m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonUp)
                {
                    m_bSelected = false;
                }
            }
        }

        /// <summary>
        /// Stores the mouse offset from the button down position and the drag start position.
        /// </summary>
        protected virtual void SetItemDragStartPosition()
        {
            // The offset is down minus current, so it is positive when the pointer is left of or
            // above the press point. Example: a press at x=100 and now x=130 gives -30.
            m_iMouseMoveOffsetFromDownX = m_iMouseDownX - m_iMouseX;
            m_iMouseMoveOffsetFromDownY = m_iMouseDownY - m_iMouseY;
            // The drag start is recorded as the press coordinates, not read from the item.
            m_iDragStartItemPositionX = m_iMouseDownX;
            m_iDragStartItemPositionY = m_iMouseDownY;
        }

        /// <summary>
        /// Sets proper cursor
        /// </summary>
        public virtual void SetProperCursor()
        {
            // Only Selecting, IdleOver and Release change the cursor. Every other state leaves
            // whatever cursor was last set.
            if (m_interactionState == InteractionState.Selecting)
            {
                SetChartCursor(MouseCursors.Hand);
            }
            if (m_interactionState == InteractionState.IdleOver)
                SetChartCursor(MouseCursors.Default);
            else if (m_interactionState == InteractionState.Release)
                SetChartCursor(MouseCursors.Default);
        }

        /// <summary>
        /// Sets given cursor, if it has been determined that LanneRen is consuming the cursor..
        /// </summary>
        /// <param name="cursor">One of the Cursors -class values.</param>
        protected virtual void SetChartCursor(System.Windows.Input.Cursor cursor)
        {
            // The cursor is changed only while the chart reference is valid and its options allow
            // internal cursor changes.
            if (m_chart.IsValidRef(false))
            {
                if (m_chart.m_chartOptions.m_bAllowInternalMouseCursorChange)
                    m_chart.SetCursor(cursor);
            }
        }

        internal override bool RaiseUserInteractiveDeviceEvent()
        {            
            bool bRefresh = false;

            // Each event is raised once, on entry into its state group. The previous-state checks
            // stop repeated events in the same group from raising it again.
            switch (m_interactionState)
            {
                case InteractionState.IdleOver:
                    {
                        // MouseOverOn fires only when entering from Idle. IdleOver reached from
                        // Release, Selecting and similar states does not raise it again.
                        if (m_enumPrevState == InteractionState.Idle)
                            bRefresh = InvokeOverOnEvent();
                        break;
                    }
                case InteractionState.Selecting:
                case InteractionState.ContextMenuSelecting:
                case InteractionState.OtherUserInteractiveDeviceButtonSelecting:
                    {
                        if (m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonDown
                            && m_enumPrevState != InteractionState.Selecting
                            && m_enumPrevState != InteractionState.ContextMenuSelecting
                            && m_enumPrevState != InteractionState.OtherUserInteractiveDeviceButtonSelecting)
                            bRefresh = InvokeButtonDownEvent();
                        break;
                    }
                case InteractionState.Release:
                case InteractionState.ContextMenuRelease:
                case InteractionState.OtherUserInteractiveDeviceButtonRelease:
                    {
                        if (m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonUp
                            && m_enumPrevState != InteractionState.Release
                            && m_enumPrevState != InteractionState.ContextMenuRelease
                            && m_enumPrevState != InteractionState.OtherUserInteractiveDeviceButtonRelease)
                            bRefresh = InvokeButtonUpEvent();
                        break;
                    }
                case InteractionState.Selected:
                case InteractionState.ContextMenuSelected:
                case InteractionState.OtherUserInteractiveDeviceButtonSelected:
                    {
                        if (m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonClicked
                            && m_enumPrevState != InteractionState.Selected
                            && m_enumPrevState != InteractionState.ContextMenuSelected
                            && m_enumPrevState != InteractionState.OtherUserInteractiveDeviceButtonSelected)
                            bRefresh = InvokeButtonClickEvent();
                        break;
                    }
                case InteractionState.Open:
                case InteractionState.ContextMenuOpen:
                case InteractionState.OtherUserInteractiveDeviceButtonOpen:
                    {
                        // Unlike the other groups, there is no previous-state check here, so every
                        // double-click event over the item raises MouseDoubleClick.
                        if (m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonDoubleClicked)
                            bRefresh = InvokeButtonDoubleClickEvent();
                        break;
                    }                
            }

            // MouseOverOff is considered only when nothing was raised above and the item has just
            // become Idle from some other state. Leaving straight from Selected or Drag therefore
            // also raises it.
            if (!bRefresh & m_interactionState == InteractionState.Idle)
            {
                if (m_enumPrevState != InteractionState.Idle || (m_bSelected && m_enumPrevState != m_interactionState))
                {
                   bRefresh = InvokeOverOffEvent();
                }                
            }
            return bRefresh;
        }

        /// <summary>
        /// Prepares the context for mouse over on event.
        /// </summary>
        /// <returns>True if event invocation can be interrupted.</returns>
        protected virtual bool InvokeOverOnEvent()
        {
            if (m_chart.IsValidRef(false))
            {
                // The highlight change is raised with the Hover source, both on entering and on
                // leaving, before the mouse event goes out.
                if (this is IHighlightingItemInt)
                {
                    (this as IHighlightingItemInt).InvokeHighlightedStateChangedEvent(HighlightStateSource.Hover);
                }

                // The result of RaiseEvent becomes the refresh result returned by
                // RaiseUserInteractiveDeviceEvent.
                return m_chart.RaiseEvent(MouseOverOn, this, m_userInteractiveDeviceEventArguments.OriginalMouseEventArgs);
            }

            return false;
        }

        /// <summary>
        /// Prepares the context for mouse over off event.
        /// </summary>
        /// <returns>True if event invocation can be interrupted.</returns>
        protected virtual bool InvokeOverOffEvent()
        {
            if (m_chart.IsValidRef(false))
            {
                if (this is IHighlightingItemInt)
                {
                    (this as IHighlightingItemInt).InvokeHighlightedStateChangedEvent(HighlightStateSource.Hover);
                }

                return m_chart.RaiseEvent(MouseOverOff, this, m_userInteractiveDeviceEventArguments.OriginalMouseEventArgs);
            }

            return false;
        }

        /// <summary>
        /// Prepares the context for mouse down event.
        /// </summary>
        /// <returns>True if event invocation can be interrupted.</returns>
        protected virtual bool InvokeButtonDownEvent()
        {
            if (m_chart.IsValidRef(false))
                return m_chart.RaiseEvent(MouseDown, this, m_userInteractiveDeviceEventArguments.OriginalMouseEventArgs);

            return false;
        }

        /// <summary>
        /// Prepares the context for mouse click event.
        /// </summary>
        /// <returns>True if event invocation can be interrupted.</returns>
        protected virtual bool InvokeButtonClickEvent()
        {
            if (m_chart.IsValidRef(false))
                return m_chart.RaiseEvent(MouseClick, this, m_userInteractiveDeviceEventArguments.OriginalMouseEventArgs);
            return false;
        }

        /// <summary>
        /// Prepares the context for mouse up event.
        /// </summary>
        /// <returns>True if event invocation can be interrupted.</returns>
        protected virtual bool InvokeButtonUpEvent()
        {
            if (m_chart.IsValidRef(false))
                return m_chart.RaiseEvent(MouseUp, this, m_userInteractiveDeviceEventArguments.OriginalMouseEventArgs);
            return false;
        }

        /// <summary>
        /// Prepares the context for mouse double click event.
        /// </summary>
        /// <returns>True if event invocation can be interrupted.</returns>
        protected virtual bool InvokeButtonDoubleClickEvent()
        {
            if (m_chart.IsValidRef(false))
                return m_chart.RaiseEvent(MouseDoubleClick, this, m_userInteractiveDeviceEventArguments.OriginalMouseEventArgs);
            return false;
        }

        /// <summary>
        /// Returns a string description of this object. This is for debuggin / testing purposes.
        /// </summary>
        public override string ToString()
        {
            return "";
        }
    }
}

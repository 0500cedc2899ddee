/*
 * Runs a pointer state machine for one chart object and turns its transitions into mouse events.
 * InteractiveDeviceStateChanged reads the chart's shared event coordinate and decides whether the
 * pointer is over the object. HandleOver or HandleNotOver then moves m_interactionState between
 * idle, hover, button-down, clicked, double-clicked and released states for three button groups.
 * m_enumPrevState keeps the state from before the event: IsInteractionStateChanged uses it to
 * report whether a redraw is needed, and RaiseUserInteractiveDeviceEvent uses it to pick which
 * event to fire, so raising must follow the state update for the same event. Per-event fields are
 * NonSerialized and are reset after deserialization.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Input;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.TypeConverters;
using ElvaRo.Common.InternalExtensions;

namespace ElvaRo.WPF.ChartingMVVM
{
    using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;
    /// <summary>
    /// User interaction base class, handles basic user interactions on some chart object.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("User interaction base class, handles basic user interactions on some chart object.")]
    public class UserInteractiveObject : UserInteractiveObjectInt
    {
        internal bool m_bMoveOverTitle;
        /// <summary>
        /// Mirror of the AllowUserInteraction dependency property, kept by
        /// AllowUserInteractionChanged; when false, InteractiveDeviceStateChanged forces Idle and
        /// skips hit testing and the state handlers.
        /// </summary>
        internal bool m_bUserInteraction = true;
        /// <summary>
        /// Written by EnableCursorTrackingChanged through ChartNode.UpdateValue, which receives the
        /// field by reference.
        /// </summary>
        internal bool m_bEnableCursorTracking = true;
        internal bool m_bVisible = true;


        /// <summary>
        /// Current state after the latest event; written by HandleOver and HandleNotOver, read by
        /// SetProperCursor and RaiseUserInteractiveDeviceEvent, and set back to Idle after
        /// deserialization.
        /// </summary>
        [NonSerialized]
        internal InteractionState m_interactionState;
        /// <summary>
        /// Copy of m_interactionState taken before the handlers run, so a transition can be
        /// detected by comparing the two.
        /// </summary>
        [NonSerialized]
        internal InteractionState m_enumPrevState;

        /// <summary>
        /// Cleared on every event that passes the owner and chart checks, then set from
        /// IsInteractionStateChanged; it stays false when interaction is disabled.
        /// </summary>
        [NonSerialized]
        internal bool m_bRefreshDraw = true;
        [NonSerialized]
        internal bool m_bOwnerAvailable;
        /// <summary>
        /// Latest event arguments, kept so HandleOver can query which buttons are down and the
        /// Invoke methods can forward their mouseEventArgs; Dispose drops the reference.
        /// </summary>
        [NonSerialized]
        internal UserInteractiveDeviceEventArgs m_userInteractiveDeviceEventArgs;
        
        /// <summary>
        /// Kind of the latest event (down, up, clicked, double-clicked, moved); the state handlers
        /// and RaiseUserInteractiveDeviceEvent branch on it.
        /// </summary>
        [NonSerialized]
        protected UserInteractiveDeviceEventType m_userInteractiveDeviceEventType;
        /// <summary>
        /// X-coordinate of the mouse cursor
        /// </summary>
        [NonSerialized]
        protected int m_iMouseX;
        /// <summary>
        /// Y-coordinate of the mouse cursor
        /// </summary>
        [NonSerialized]
        protected int m_iMouseY;
        /// <summary>
        /// Previous X-coordinate of the mouse cursor in device independet pixels
        /// </summary>
        [NonSerialized]
        protected int m_iLastMouseX;
        /// <summary>
        /// Previous Y-coordinate of the mouse cursor in device independet pixels
        /// </summary>
        [NonSerialized]
        protected int m_iLastMouseY;


        /// <summary>
        /// Pointer position at the last button-down over the object, recorded by HandleOver for
        /// every button group and read by SetItemDragStartPosition.
        /// </summary>
        [NonSerialized]
        internal int m_iMouseDownX;
        [NonSerialized]
        internal int m_iMouseDownY;
        /// <summary>
        /// Filled by SetItemDragStartPosition as the down position minus the current position, so
        /// it is negative when the pointer has moved right or down since the press.
        /// </summary>
        [NonSerialized]
        internal int m_iMouseMoveOffsetFromDownX;
        [NonSerialized]
        internal int m_iMouseMoveOffsetFromDownY;
        /// <summary>
        /// Set by SetItemDragStartPosition to the button-down point.
        /// </summary>
        [NonSerialized]
        internal int m_iDragStartItemPositionX;
        [NonSerialized]
        internal int m_iDragStartItemPositionY;

        /// <summary>
        /// Result of the over/not-over decision for the latest event; it selects HandleOver or
        /// HandleNotOver.
        /// </summary>
        [NonSerialized]
        internal bool m_bMouseIsOver;
        /// <summary>
        /// Set when a click, double click or button-up lands over the object, and cleared by
        /// HandleNotOver on button events outside it; RaiseUserInteractiveDeviceEvent consults it
        /// before firing MouseOverOff.
        /// </summary>
        [NonSerialized]
        internal bool m_bKeepCurrentState;
        [NonSerialized]
        internal bool m_bFirstFocus;
        [NonSerialized]
        internal bool m_bIsValidXValue;
        [NonSerialized]
        internal bool m_bMouseCaptured;

        /// <summary>
        /// NaN marks an unset offset; the float default of 0 would instead read as a real position,
        /// which is why OnDeserializedMethod restores NaN.
        /// </summary>
        [NonSerialized]
        internal float _itemDragOffsetX0 = float.NaN;
        [NonSerialized]
        internal float _itemDragOffsetY0 = float.NaN;
        // The chart's title placement writes and reads them under these names (LightningChart_SamplePoints,
        // LightningChart.TitlesAndBackgrounds): the dragged title sits in the left / right margin (_itemDragOffsetX0 holds the fraction of
        // that margin).
        [NonSerialized]
        internal bool amzcc;
        [NonSerialized]
        internal bool amzcd;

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

        #region Properties

        /// <summary>
        /// Gets or sets if user interaction is allowed. 
        /// This is a dependency property.
        /// </summary>
        [DefaultValue(true)]
        [Description("Gets or sets if user interaction is allowed. This is a dependency property.")]
        public bool AllowUserInteraction
        {
            // Reads the dependency property; the event path itself checks m_bUserInteraction,
            // which the change callback keeps equal to this value.
            get
            {
                return (bool)GetValue(AllowUserInteractionProperty);
            }
            set
            {
                // Going through SetValue lets AllowUserInteractionChanged run, and that callback
                // updates m_bUserInteraction.
                SetValue(AllowUserInteractionProperty, value);
            }
        }
        /// <summary>
        /// Default true matches the initial m_bUserInteraction, so both agree before the first
        /// change; AllowUserInteractionChanged is the link between them.
        /// </summary>
        public static readonly DependencyProperty AllowUserInteractionProperty =
            DependencyProperty.Register("AllowUserInteraction", typeof(bool), typeof(UserInteractiveObject), 
            new PropertyMetadata(true, AllowUserInteractionChanged));



        #endregion

        public UserInteractiveObject()
        {
            
        }
        /// <summary>
        /// Hands the owner to the base type; InteractiveDeviceStateChanged does nothing while
        /// m_owner is null.
        /// </summary>
        public UserInteractiveObject(IChartNode owner) : base(owner)
        {
        }

        /// <summary>
        /// Empties all six event invocation lists and drops the stored event arguments before base
        /// disposal, so this object no longer refers to subscribers or to the last pointer event.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            MouseClick = null;
            MouseDoubleClick = null;
            MouseDown = null;
            MouseOverOff = null;
            MouseOverOn = null;
            MouseUp = null;
            m_userInteractiveDeviceEventArgs = null;
            base.Dispose(disposing);
        }

        #region Methods


        /// <summary>
        /// NonSerialized fields come back with default values after deserialization, so this
        /// restores the ones whose correct starting value is not the default.
        /// </summary>
        [OnDeserialized]
        private void OnDeserializedMethod(StreamingContext context)
        {
            // Both states start at Idle so the first event after loading is compared against a
            // clean baseline rather than a stale transition.
            m_interactionState = InteractionState.Idle;
            m_enumPrevState = InteractionState.Idle;
            // Without this the drag offsets would read as 0 rather than as unset.
            _itemDragOffsetX0 = float.NaN;
            _itemDragOffsetY0 = float.NaN;
        }

        /// <summary>
        /// Returns true if mouse cursor is over particular item.
        /// </summary>
        /// <param name="x">Mouse X-coordinate</param>
        /// <param name="y">Mouse Y-coordinate</param>
        /// <param name="useDIP">The input coordinates are in device independet pixels.</param>
        /// <returns>Returns true if mouse cursor is over particular item.</returns>
        public virtual bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            // The base type never reports a hit, so unless a derived type overrides this method,
            // the object counts as over only when the caller passes PositionOverStatus.Take.
            return false;
        }

        /// <summary>
        /// Converts both values in place, passing true for the horizontal axis and false for the
        /// vertical one; the int cast truncates, so a helper result of 16.5 becomes 16.
        /// </summary>
        internal static void ConvertDIPsToPixels(ref int x, ref int y)
        {
            x = (int)DpiHelper.DipToPx(x, true);
            y = (int)DpiHelper.DipToPx(y, false);
        }

        /// <summary>
        /// Entry point for each pointer event: records the position, decides over or not over,
        /// updates the state through HandleOver or HandleNotOver, and returns whether the object
        /// needs redrawing. The read, write and changeCursor arguments are not used in this method.
        /// </summary>
        internal virtual bool InteractiveDeviceStateChanged(UserInteractiveDeviceEventArgs userInteractiveDeviceEventArgs, UserInteractiveDeviceEventType userInteractiveDeviceEventType, global::ElvaRo.Common.InternalEnums.PositionOverStatus eventType, bool read, bool write, bool changeCursor)
        {
            // Returns before touching any field, so the state, coordinates and m_bRefreshDraw all
            // keep their values from the previous event.
            if (m_owner == null || base.m_chart == null || base.m_chart.m_rd == null)
                return false;
            m_userInteractiveDeviceEventArgs = userInteractiveDeviceEventArgs;

            m_userInteractiveDeviceEventType = userInteractiveDeviceEventType;
            // Position comes from the chart's shared event coordinate rather than from the event
            // arguments, truncated to whole pixels.
            Double2 p = this.m_chart.m_d2UserInteractiveDeviceEventCoord;
            int x = (int)p.X;
            int y = (int)p.Y;

            m_bRefreshDraw = false;

            // On a press the previous position is set to the press point itself, so any movement
            // delta starts at zero; otherwise it takes the position from the prior event, e.g. a
            // move from (10,20) to (15,20) leaves last = (10,20) and current = (15,20).
            if (m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonDown)
            {
                m_iLastMouseX = x;
                m_iLastMouseY = y;
            }
            else
            {
                m_iLastMouseX = m_iMouseX;
                m_iLastMouseY = m_iMouseY;
            }
            m_iMouseX = x;
            m_iMouseY = y;

            // Snapshot must come before the early return and the handlers, because both may change
            // m_interactionState.
            m_enumPrevState = m_interactionState;

            // user interaction not allowed --> return
            if (!m_bUserInteraction)
            {
                // Any selecting or drag state is discarded here; returning false tells the caller
                // no redraw is required.
                m_interactionState = InteractionState.Idle;
                return false;
            }
            // Take forces the pointer to count as over and NotOver as outside; any other status
            // is decided by hit testing in pixels, since useDIP is left false.
            if (eventType == global::ElvaRo.Common.InternalEnums.PositionOverStatus.Take)
            {
                m_bMouseIsOver = true;
            }
            else if (eventType == global::ElvaRo.Common.InternalEnums.PositionOverStatus.NotOver)
            {
                m_bMouseIsOver = false;
            }
            else
                m_bMouseIsOver = IsPositionOver(m_iMouseX, m_iMouseY);
            
            if (m_bMouseIsOver)
            {
                HandleOver();
            }
            else
            {
                HandleNotOver();
            }

            // The result is stored as well as returned, so m_bRefreshDraw holds the answer for the
            // latest event.
            m_bRefreshDraw = IsInteractionStateChanged();
            return m_bRefreshDraw;
        }


        /// <summary>
        /// Reports whether the latest event needs a redraw: true for any state change, or for an
        /// ongoing drag, resize or rotate even without a change.
        /// </summary>
        internal bool IsInteractionStateChanged()
        {
            if (m_enumPrevState != m_interactionState)
            {
                // For highlighting items a state change counts only while some highlight is
                // active; with Highlight.None the change is ignored.
                if (this is HighlightingItemBase)
                {
                    if (((HighlightingItemBase)this).Highlight != Highlight.None)
                        return true;
                    else
                        return false;
                }
                else
                    return true;
            }

            // Dragging, resizing and rotating redraw on every event, since the object moves even
            // though the state stays the same.
            return (m_interactionState == InteractionState.Drag || m_interactionState == InteractionState.Resize || m_interactionState== InteractionState.Rotate);
        }

        /// <summary>
        /// Updates the state while the pointer is over the object. When several buttons are down,
        /// the primary button wins over the secondary, and the secondary wins over the rest. Within
        /// a group, ButtonDown gives the Selecting state and stores the press point, while clicked,
        /// double-clicked and up give the Selected, Open and Release states and set
        /// m_bKeepCurrentState. A move with a button held leaves the state unchanged.
        /// </summary>
        protected virtual void HandleOver()
        {
            bool leftButtonDown = m_userInteractiveDeviceEventArgs.IsAnyButtonDown(UserInteractiveDeviceButton.Primary);
            bool rightButtonDown = m_userInteractiveDeviceEventArgs.IsAnyButtonDown(UserInteractiveDeviceButton.Secondary);

            // Tertiary, Other1, Other2 and unrecognised buttons share one set of states.
            bool otherUserInteractiveDeviceButtonDown = m_userInteractiveDeviceEventArgs.IsAnyButtonDown(UserInteractiveDeviceButton.Tertiary) || m_userInteractiveDeviceEventArgs.IsAnyButtonDown(UserInteractiveDeviceButton.Other1) || m_userInteractiveDeviceEventArgs.IsAnyButtonDown(UserInteractiveDeviceButton.Other2) || m_userInteractiveDeviceEventArgs.IsAnyButtonDown(UserInteractiveDeviceButton.NotRecognized);

            if (leftButtonDown)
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
                    m_bKeepCurrentState = true;
                }
                else if (m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonDoubleClicked)
                {
                    m_interactionState = InteractionState.Open;
                    m_bKeepCurrentState = true;
                }
                else if (m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonUp)
                {
                    m_interactionState = InteractionState.Release;
                    m_bKeepCurrentState = true;
                }
            }
            else if (rightButtonDown)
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
                    m_bKeepCurrentState = true;
                }
                else if (m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonDoubleClicked)
                {
                    m_interactionState = InteractionState.ContextMenuOpen;
                    m_bKeepCurrentState = true;
                }
                else if (m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonUp)
                {
                    m_interactionState = InteractionState.ContextMenuRelease;
                    m_bKeepCurrentState = true;
                }
            }
            else if (otherUserInteractiveDeviceButtonDown)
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
                    m_bKeepCurrentState = true;
                }
                else if (m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonDoubleClicked)
                {
                    m_interactionState = InteractionState.OtherUserInteractiveDeviceButtonOpen;
                    m_bKeepCurrentState = true;
                }
                else if (m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonUp)
                {
                    m_interactionState = InteractionState.OtherUserInteractiveDeviceButtonRelease;
                    m_bKeepCurrentState = true;
                }
            }
            // Runs after the button branches, so hovering with no button state change, e.g. a
            // plain move from Idle, becomes IdleOver.
            if (m_interactionState == InteractionState.Idle)
            {
                m_interactionState = InteractionState.IdleOver;
            }
            
            // A move clears only the primary Release state; the context-menu and other-button
            // release states stay until a later event replaces them.
            if (m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.Moved)
            {
                if (m_interactionState == InteractionState.Release)
                    m_interactionState = InteractionState.IdleOver; // when no button is down, remove the state 'release'
            }
        }


        /// <summary>
        /// Updates the state while the pointer is outside the object. Any state other than
        /// Selecting, Drag, Resize or Rotate falls back to Idle on every event. Those active states
        /// fall back only on a button-down or button-up event.
        /// </summary>
        protected virtual void HandleNotOver()
        {
            // An active selecting or dragging state is kept until a button is pressed or released
            if (!(m_interactionState == InteractionState.Selecting || 
                m_interactionState == InteractionState.ContextMenuSelecting || 
                m_interactionState == InteractionState.OtherUserInteractiveDeviceButtonSelecting ||
                m_interactionState == InteractionState.Drag ||
                m_interactionState == InteractionState.Resize ||
                m_interactionState == InteractionState.Rotate) ||
                (m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonUp) || (m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonDown))
            {
                // For example, Selecting plus a Moved event outside keeps Selecting, while
                // Selecting plus ButtonUp outside becomes Idle.
                m_interactionState = InteractionState.Idle;

                // Moved events leave the flag as it was; only button events outside the object
                // clear it.
                if ((m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonClicked) || (m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonDoubleClicked) || (m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonDown) || (m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonUp))
                    m_bKeepCurrentState = false;
            }
        }


        /// <summary>
        /// Records drag start data from the press point: with a press at (100,50) and the pointer
        /// now at (120,45), the offset is (-20,5) and the start position is (100,50).
        /// </summary>
        protected virtual void SetItemDragStartPosition()
        {
            m_iMouseMoveOffsetFromDownX = m_iMouseDownX - m_iMouseX;
            m_iMouseMoveOffsetFromDownY = m_iMouseDownY - m_iMouseY;
            m_iDragStartItemPositionX = m_iMouseDownX;
            m_iDragStartItemPositionY = m_iMouseDownY;
        }


        /// <summary>
        /// Only Selecting (hand cursor), IdleOver and Release (default cursor) change the cursor;
        /// every other state leaves the current cursor as it is.
        /// </summary>
        public virtual void SetProperCursor()
        {
            if (m_interactionState == InteractionState.Selecting)
            {
                SetChartCursor(MouseCursors.Hand);
            }
            else if (m_interactionState == InteractionState.IdleOver)
            {
                SetChartCursor(MouseCursors.Default);
            }
            else if (m_interactionState == InteractionState.Release)
            {
                SetChartCursor(MouseCursors.Default);
            }
        }

        /// <summary>
        /// The cursor is applied only when the chart reference is valid and the chart options allow
        /// internal cursor changes.
        /// </summary>
        protected virtual void SetChartCursor(Cursor cursor)
        {
            if (this.m_chart.IsValidRef(false))
            {
                if (m_chart.m_chartOptions.m_bAllowInternalMouseCursorChange)
                {
                    this.m_chart.SetCustomMouseCursor(cursor);
                }
            }
        }
        #region InvokeEvents

        /// <summary>
        /// Fires at most one of the object's own events for the current state, and returns the
        /// result of the Invoke call that ran, or false if none ran.
        /// </summary>
        internal override bool RaiseUserInteractiveDeviceEvent()
        {
            bool returnValue = false;
            switch (m_interactionState)
            {
                case InteractionState.IdleOver:
                    // MouseOverOn fires only on the step from Idle to IdleOver, so further moves
                    // over the object do not fire it again.
                    if (m_enumPrevState == InteractionState.Idle)
                        returnValue = InvokeOverOnEvent();
                    break;

                case InteractionState.Selecting:
                case InteractionState.ContextMenuSelecting:
                case InteractionState.OtherUserInteractiveDeviceButtonSelecting:
                    // A press fires MouseDown only when no Selecting state of any button group was
                    // already active, so a repeated ButtonDown during a press fires nothing.
                    if (m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonDown && m_enumPrevState != InteractionState.Selecting && m_enumPrevState != InteractionState.ContextMenuSelecting && m_enumPrevState != InteractionState.OtherUserInteractiveDeviceButtonSelecting)
                        returnValue = InvokeButtonDownEvent();
                    break;

                case InteractionState.Release:
                case InteractionState.ContextMenuRelease:
                case InteractionState.OtherUserInteractiveDeviceButtonRelease:
                    // Same rule for release: MouseUp fires on a ButtonUp event only if no release
                    // state of any group was active before.
                    if (m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonUp && m_enumPrevState != InteractionState.Release && m_enumPrevState != InteractionState.ContextMenuRelease && m_enumPrevState != InteractionState.OtherUserInteractiveDeviceButtonRelease)
                        returnValue = InvokeButtonUpEvent();
                    break;

                case InteractionState.Selected:
                case InteractionState.ContextMenuSelected:
                case InteractionState.OtherUserInteractiveDeviceButtonSelected:
                    // MouseClick fires on a ButtonClicked event only when no Selected state of any
                    // group was active before.
                    if (m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonClicked && m_enumPrevState != InteractionState.Selected && m_enumPrevState != InteractionState.ContextMenuSelected && m_enumPrevState != InteractionState.OtherUserInteractiveDeviceButtonSelected)
                        returnValue = InvokeButtonClickEvent();
                    break;

                case InteractionState.Open:
                case InteractionState.ContextMenuOpen:
                case InteractionState.OtherUserInteractiveDeviceButtonOpen:
                    // There is no previous-state check here, so every double-click event over the
                    // object fires MouseDoubleClick.
                    if (m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonDoubleClicked)
                        returnValue = InvokeButtonDoubleClickEvent();
                    break;
            }
            // MouseOverOff fires only when nothing else fired and the state is Idle. The test
            // passes whenever the previous state was not Idle, for example when the pointer leaves
            // from IdleOver or from a released or clicked state.
            if (returnValue == false && m_interactionState == InteractionState.Idle)
            {
                if ((m_enumPrevState != InteractionState.Idle) || (m_bKeepCurrentState && m_enumPrevState != m_interactionState))
                    returnValue = InvokeOverOffEvent();
            }
            return returnValue;
        }

        /// <summary>
        /// Sends a Hover highlight notification for highlighting items before the over event; the
        /// bool returned by m_chart.RaiseEvent becomes the result of
        /// RaiseUserInteractiveDeviceEvent.
        /// </summary>
        protected virtual bool InvokeOverOnEvent()
        {
            if (this.m_chart.IsValidRef(false))
            {
                if (this is IHighlightingItemInt)
                {
                    ((IHighlightingItemInt)this).InvokeHighlightedStateChangedEvent(HighlightStateSource.Hover);
                }
                return m_chart.RaiseEvent(MouseOverOn, new object[] { this, m_userInteractiveDeviceEventArgs.mouseEventArgs });
            }
            return false;
        }

        /// <summary>
        /// Mirrors InvokeOverOnEvent, also with the Hover source, but raises MouseOverOff.
        /// </summary>
        protected virtual bool InvokeOverOffEvent()
        {
            if (this.m_chart.IsValidRef(false))
            {
                if (this is IHighlightingItemInt)
                {
                    ((IHighlightingItemInt)this).InvokeHighlightedStateChangedEvent(HighlightStateSource.Hover);
                }
                return m_chart.RaiseEvent(MouseOverOff, new object[] { this, m_userInteractiveDeviceEventArgs.mouseEventArgs });
            }
            return false;
        }

        /// <summary>
        /// Each Invoke method returns false without raising when the chart reference is invalid;
        /// otherwise it passes this object and the WPF mouse arguments to m_chart.RaiseEvent.
        /// </summary>
        protected virtual bool InvokeButtonDownEvent()
        {
            if (this.m_chart.IsValidRef(false))
            {
                return m_chart.RaiseEvent(MouseDown, new object[] { this, m_userInteractiveDeviceEventArgs.mouseEventArgs });
            }
            return false;
        }

        protected virtual bool InvokeButtonClickEvent()
        {
            if (this.m_chart.IsValidRef(false))
            {
                return m_chart.RaiseEvent(MouseClick, new object[] { this, m_userInteractiveDeviceEventArgs.mouseEventArgs });
            }
            return false;
        }

        protected virtual bool InvokeButtonUpEvent()
        {
            if (this.m_chart.IsValidRef(false))
            {
                return m_chart.RaiseEvent(MouseUp, new object[] { this, m_userInteractiveDeviceEventArgs.mouseEventArgs });
            }
            return false;
        }

        /// <summary>
        /// Raised for the Open state of any button group, so handlers receive it for secondary and
        /// other buttons too.
        /// </summary>
        protected virtual bool InvokeButtonDoubleClickEvent()
        {
            if (this.m_chart.IsValidRef(false))
            {
                return m_chart.RaiseEvent(MouseDoubleClick, new object[] { this, m_userInteractiveDeviceEventArgs.mouseEventArgs });
            }
            return false;
        }
        #endregion
        #endregion

        #region ToString
        /// <summary>
        /// Returns an empty string whatever the object's state.
        /// </summary>
        public override string ToString()
        {
            return "";
        }
        #endregion

        #region Property Handlers
        


        /// <summary>
        /// Copies the new value into m_bUserInteraction and invalidates the chart, skipping both
        /// when the value is unchanged, so repeated identical sets cause no redraw.
        /// </summary>
        internal static void AllowUserInteractionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UserInteractiveObject userInteractiveObject = (UserInteractiveObject)d;
            bool value = (bool)e.NewValue;
            if (userInteractiveObject.m_bUserInteraction == value)
                return;
            userInteractiveObject.m_bUserInteraction = value;
            userInteractiveObject.InvalidateChart(0, null);
        }

        /// <summary>
        /// Copies the new value into m_bEnableCursorTracking; unlike AllowUserInteractionChanged,
        /// it does not invalidate the chart.
        /// </summary>
        internal static void EnableCursorTrackingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UserInteractiveObject userInteractiveObject = (UserInteractiveObject)d;
            ElvaRo.WPF.ChartingMVVM.ChartNode.UpdateValue<bool>(ref userInteractiveObject.m_bEnableCursorTracking, (bool)e.NewValue);
        }

        internal static void VisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }
        #endregion

        #region Enumerations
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
            OtherUserInteractiveDeviceButtonRelease
        }
        #endregion Enumerations
    }
}

using ElvaRo.WPF.Charting;
using System;
using System.Windows.Input;

 
 

namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// ToString prints only "None" when no button is set, whatever the state holds.
    /// </summary>
    public struct ButtonState
    {
        /// <summary>
        /// User interactive device button.
        /// </summary>
        public UserInteractiveDeviceButton Button;

        /// <summary>
        /// User interactive device button state.
        /// </summary>
        public UserInteractiveDeviceButtonState State;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="button">Button.</param>
        /// <param name="state">State.</param>
        public ButtonState(UserInteractiveDeviceButton button, UserInteractiveDeviceButtonState state)
        {
            Button = button;
            State = state;
        }

        /// <summary>
        /// ToString.
        /// </summary>
        /// <returns>string.</returns>
        public override string ToString()
        {
            if (Button == UserInteractiveDeviceButton.None)
            {
                return string.Format("None");
            }
            else
            {
                return string.Format("Button: {0}, Button state: {1}", Button.ToString(), State.ToString());
            }
        }
    }
    
    /// <summary>
    /// User interactive device event args.
    /// </summary>
    public class UserInteractiveDeviceEventArgs
    {
        /// <summary>
        /// Button state.
        /// </summary>
        public readonly ButtonState ButtonsState;

        /// <summary>
        /// Position.
        /// </summary>
        public readonly CoordXY Position;

        /// <summary>
        /// Delta.
        /// </summary>
        public readonly double Delta;

        /// <summary>
        /// Event type.
        /// </summary>
        public readonly UserInteractiveDeviceEventType EventType;

        /// <summary>
        /// Pointer id. Only available for multi-touch pointer events.
        /// </summary>
        public readonly UInt32 PointerId;
        
        /// <summary>
        /// The Handled setter also updates the wrapped mouse event, so setting it here stops the
        /// WPF routed event as well.
        /// </summary>
        private bool _Handled;
        
        /// <summary>
        /// Controls whether or not the event is to be handled; that is, whether or not this mouse event should be
        /// subject to further processing along its route.
        /// </summary>
        public bool Handled
        {
            get { return _Handled; }
            set
            {
                _Handled = value;
                
                if (MouseEventArgsOfOriginalDeviceEvent != null)
                {
                    MouseEventArgsOfOriginalDeviceEvent.Handled = _Handled;
                }
            }
        }

        /// <summary>
        /// Mouse event args of original mouse event. Note: may be null.
        /// </summary>
        internal MouseEventArgs MouseEventArgsOfOriginalDeviceEvent;

        /// <summary>
        /// Constructor.
        /// </summary> 
        /// <param name="buttonsState"></param>
        /// <param name="position"></param>
        /// <param name="delta"></param>
        /// <param name="eventType"></param>
        /// <param name="handled"></param>
        /// <param name="pointerId"></param>
        public UserInteractiveDeviceEventArgs(ButtonState buttonsState, CoordXY position, double delta, UserInteractiveDeviceEventType eventType, UInt32 pointerId, bool handled = false)
        {
            this.ButtonsState = buttonsState;
            this.Position = position;
            this.Delta = delta;
            this.Handled = handled;
            this.EventType = eventType;
            this.PointerId = pointerId;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="button">Button.</param>
        /// <param name="state">State.</param>
        /// <param name="point">Point.</param>
        /// <param name="delta">Delta.</param>
        /// <param name="eventType">Event type.</param>
        public UserInteractiveDeviceEventArgs(UserInteractiveDeviceButton button, UserInteractiveDeviceButtonState state,
            CoordXY point, int delta, UserInteractiveDeviceEventType eventType)
        {
            // PointerId is left at 0 and Handled at false by this overload.
            ButtonsState = new ButtonState(button, state);
            Position = point;
            Delta = delta;
            EventType = eventType;
        }

        /// <summary>
        /// Returns whether or not the pressed buttons include the specified button.
        /// </summary>
        /// <param name="button">Button.</param>
        /// <returns>True: if the button has been pressed.</returns>
        public bool IsButtonPressed(UserInteractiveDeviceButton button)
        {
            // Button is treated as a set of flags, so this is true when the pressed set contains
            // every flag in the argument, not only when it equals it.
            return ((ButtonsState.Button & button) == button && ButtonsState.State == UserInteractiveDeviceButtonState.Pressed);
        }

        /// <summary>
        /// Returns whether or not the released buttons include the specified button.
        /// </summary>
        /// <param name="button">Button.</param>
        /// <returns>True: if the button has been released.</returns>
        public bool IsButtonReleased(UserInteractiveDeviceButton button)
        {
            return ((ButtonsState.Button & button) == button && ButtonsState.State == UserInteractiveDeviceButtonState.Released);
        }

        /// <summary>
        /// Returns whether or not the button state is pressed.
        /// </summary>
        /// <returns>True: if the button state is pressed.</returns>
        internal bool AnyButtonPressed()
        {
            return (ButtonsState.State == UserInteractiveDeviceButtonState.Pressed);
        }

        /// <summary>
        /// Returns whether or not the buttons equal the specified button.
        /// </summary>
        /// <param name="button">Button.</param>
        /// <returns>True: if the buttons equal the specified button.</returns>
        internal bool AreButtons(UserInteractiveDeviceButton button)
        {
            // Unlike IsButtonPressed, this needs the button set to be exactly equal to the
            // argument and does not check the state.
            return (ButtonsState.Button == button);
        }

        /// <summary>
        /// ToString.
        /// </summary>
        /// <returns>string.</returns>
        public override string ToString()
        {
            return string.Format("Position: {0}, ButtonsState: {1}, EventType: {2}", Position.ToString(), ButtonsState.ToString(), EventType.ToString());
        }
    }
}

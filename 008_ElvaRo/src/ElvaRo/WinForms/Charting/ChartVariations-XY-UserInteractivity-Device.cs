using System;
using System.Windows;
using System.Windows.Input;
using RD = ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Views.ViewXY;


namespace ElvaRo.WinForms.Charting
{
  /// <summary>
  /// Pairs one button value with its state. The value is tested with bitwise AND, so it can hold
  /// combined flags.
  /// </summary>
  public struct ButtonState
  {
    public UserInteractiveDeviceButton Button;
    public UserInteractiveDeviceButtonState State;

    public ButtonState(UserInteractiveDeviceButton button, UserInteractiveDeviceButtonState state)
    {
      this.Button = button;
      this.State = state;
    }

    public override string ToString()
    {
      // With no button, the state is left out of the text.
      if (Button == UserInteractiveDeviceButton.None)
        return String.Format("None");
      return String.Format("Button={0}, ButtonState={1}", Button, State);
    }
  }

  /// <summary>
  /// Device event args for pointer devices with buttons and weels.
  /// </summary>
  public class UserInteractiveDeviceEventArgs
  {
    /// <summary>
    /// Device that caused the event, in a structure form.
    /// </summary>
    public readonly ButtonState ButtonsState;
    /// <summary>
    /// Device location on the chart control area. Multi-pass (desktop, viewport since 11.3.2018) coordinate.
    /// </summary>
    public readonly CoordXY Position;
    /// <summary>
    /// Pointer wheel amount attached to the event. Approximately 16ms is required for completing a single wheel delta. This information cannot be always present with some MSWindows Wacom tablet devices.
    /// </summary>
    public readonly double Delta;
    /// <summary>
    /// Event type that also defines the event when not None.
    /// </summary>
    public readonly UserInteractiveDeviceEventType EventType;
    /// <summary>
    /// Stylus, Wacom tablet and Kinect specific pointer device ID.
    /// </summary>
    public readonly uint PointerId;
    /// <summary>
    /// Holds the Handled value. The second constructor leaves it false.
    /// </summary>
    private bool m_handled;
    internal System.Windows.Forms.MouseEventArgs Arg;

    /// <summary>
    /// True when the event has been handled to tell chart not to perform default action for the event.
    /// </summary>
    public bool Handled
    {
      get { return m_handled; }
      set { m_handled = value; }
    }


    /// <summary>
    /// Constructor for device event args.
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
    /// Legacy form of the constructor. It sets no PointerId, so the id is 0, and Handled is false.
    /// </summary>
    public UserInteractiveDeviceEventArgs(UserInteractiveDeviceButton button, UserInteractiveDeviceButtonState state, CoordXY point, int delta, UserInteractiveDeviceEventType eventType)
    {
      this.ButtonsState = new ButtonState(button, state);
      this.Position = point;
      this.Delta = delta;
      this.EventType = eventType;
    }


    /// <summary>
    /// True when device button is pressed.
    /// </summary>
    /// <param name="button">Device-button.</param>
    /// <returns>True when device button is pressed.</returns>
    public bool IsButtonPressed(UserInteractiveDeviceButton button)
    {
      // All bits of the given button must be set. A combined value passes only when every flag is
      // present.
      return (this.ButtonsState.Button & button) == button && this.ButtonsState.State == UserInteractiveDeviceButtonState.Pressed;
    }

    /// <summary>
    /// True when device button is released.
    /// </summary>
    /// <param name="button">Device-button.</param>
    /// <returns>True when device button is released.</returns>
    public bool IsButtonReleased(UserInteractiveDeviceButton button)
    {
      return (this.ButtonsState.Button & button) == button && this.ButtonsState.State == UserInteractiveDeviceButtonState.Released;
    }

    internal bool IsEitherButtonPressed()
    { 
      // Checks the state only, whatever the button is.
      return ButtonsState.State == UserInteractiveDeviceButtonState.Pressed;
    }

    internal bool SpecificButtonPressed(UserInteractiveDeviceButton button)
    { 
      // Requires an exact match, so a combined button value does not match a single flag.
      return ButtonsState.Button == button;
    }

    /// <summary>
    /// Produces an informative string about the event args for debug purposes.
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
      return String.Format("Position={0}, ButtonState={1}, EventType={2}", this.Position, this.ButtonsState, this.EventType);
    }
  }
}

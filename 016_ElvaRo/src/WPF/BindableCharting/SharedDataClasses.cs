/*
 * Packs pointer input for chart handlers. ButtonState pairs one button value with its pressed or
 * released state. UserInteractiveDeviceEventArgs adds the position, wheel delta, event type and
 * pointer id, and it keeps its Handled flag in step with the WPF MouseEventArgs it may wrap.
 */
using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingDefinitions;
using System;
using System.Windows.Input;

#pragma warning disable CS1591

namespace ElvaRo.WPF.BindableCharting
{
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
			// A None button prints without its state.
			if (Button == UserInteractiveDeviceButton.None)
				return String.Format("Button: <N/A>");

			return String.Format("Button: {0} | State: {1}", this.Button, this.State);
		}
	}

	/// <summary>
	/// Class that represents LC event arguments.
	/// </summary>
	public class UserInteractiveDeviceEventArgs
	{
		/// <summary>
		/// LC mouse buttons state.
		/// </summary>
		public readonly ButtonState ButtonsState;
		/// <summary>
		/// LC mouse position.
		/// </summary>
		public readonly CoordXY Position;
		/// <summary>
		/// LC wheel delta. Positive value means wheel forward, negative value - wheel backward.
		/// </summary>
		public readonly double Delta;

		public readonly UserInteractiveDeviceEventType EventType;

		public readonly uint PointerId;

		bool m_bHandled;
		public bool Handled
		{
			get { return m_bHandled; }
			// Each set is also written to the wrapped WPF event args, which stops further WPF
			// routing of that mouse event. The value set in the constructor is not copied, because
			// OriginalMouseEventArgs is still null while the constructor runs.
			set
			{
				m_bHandled = value;
				if (OriginalMouseEventArgs != null)
					OriginalMouseEventArgs.Handled = m_bHandled;
			}
		}

		internal System.Windows.Input.MouseEventArgs OriginalMouseEventArgs;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="buttonsState">LC mouse button state.</param>
		/// <param name="position">LC mouse position.</param>
		/// <param name="delta">LC wheel delta. Positive value means wheel forward, negative value - wheel backward.</param>
		public UserInteractiveDeviceEventArgs(ButtonState buttonsState, CoordXY position, double delta, UserInteractiveDeviceEventType eventType, uint pointerId, bool handled = false)
		{
			ButtonsState = buttonsState;
			Position = position;
			Delta = delta;
			Handled = handled;
			EventType = eventType;
			PointerId = pointerId;
		}

		/// <summary>
		/// This shorter form leaves PointerId at 0 and Handled false. The int wheel delta is
		/// widened to double.
		/// </summary>
		public UserInteractiveDeviceEventArgs(UserInteractiveDeviceButton button, UserInteractiveDeviceButtonState state, CoordXY point, int delta, UserInteractiveDeviceEventType eventType)
		{
			ButtonsState = new ButtonState(button, state);
			Position = point;
			Delta = delta;
			EventType = eventType;
		}

		public bool IsButtonPressed(UserInteractiveDeviceButton button)
		{
			// The button value is treated as a flag set. If Button holds Left and State is
			// Pressed, asking for Left gives true, and the same event in the Released state gives
			// false.
			return ((this.ButtonsState.Button & button) == button && this.ButtonsState.State == UserInteractiveDeviceButtonState.Pressed);
		}

		public bool IsButtonReleased(UserInteractiveDeviceButton button)
		{
			return ((this.ButtonsState.Button & button) == button && this.ButtonsState.State == UserInteractiveDeviceButtonState.Released);
		}

		internal bool IsAnyButtonPressed()
		{
			// Looks only at the state, not at which button changed.
			return (this.ButtonsState.State == UserInteractiveDeviceButtonState.Pressed);
		}

		internal bool IsButtonChanged(UserInteractiveDeviceButton button)
		{
			// Uses exact equality, unlike the flag masking in IsButtonPressed. A combined button
			// value therefore does not match one of its parts.
			return (this.ButtonsState.Button == button);
		}

		public override string ToString()
		{
			return String.Format("Position: {0} | ButtonState: {1} | EventType: {2}",
				this.Position, this.ButtonsState, this.EventType);
		}


	}
}

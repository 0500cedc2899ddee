// MouseEventIdentifier: the button states that the mouse handlers use (LanneRen.InputAndLifetime OnMouseEnter/OnLostMouse); their
// IsEmpty() tells that no button is down.
namespace ElvaRo.WPF.ChartingMVVM
{
/// <summary>
/// Snapshot of five button states from one pointer event; comparing two snapshots shows whether any
/// button changed between events.
/// </summary>
internal struct MouseEventIdentifier
{
    public MouseEventIdentifier(UserInteractiveDeviceEventArgs e)
    {
        this.primaryState = e.IsButtonPressed(UserInteractiveDeviceButton.Primary) ? UserInteractiveDeviceButtonState.Pressed : UserInteractiveDeviceButtonState.Released;
        this.tertiaryState = e.IsButtonPressed(UserInteractiveDeviceButton.Tertiary) ? UserInteractiveDeviceButtonState.Pressed : UserInteractiveDeviceButtonState.Released;
        this.secondaryState = e.IsButtonPressed(UserInteractiveDeviceButton.Secondary) ? UserInteractiveDeviceButtonState.Pressed : UserInteractiveDeviceButtonState.Released;
        this.other1State = e.IsButtonPressed(UserInteractiveDeviceButton.Other1) ? UserInteractiveDeviceButtonState.Pressed : UserInteractiveDeviceButtonState.Released;
        this.other2State = e.IsButtonPressed(UserInteractiveDeviceButton.Other2) ? UserInteractiveDeviceButtonState.Pressed : UserInteractiveDeviceButtonState.Released;
    }

    public static bool operator ==(MouseEventIdentifier a, MouseEventIdentifier b)
    {
        // Equal only when all five buttons match, so a change in any single button makes the
        // snapshots differ.
        return a.primaryState == b.primaryState && a.tertiaryState == b.tertiaryState && a.secondaryState == b.secondaryState && a.other1State == b.other1State && a.other2State == b.other2State;
    }

    public bool IsEmpty()
    {
        // Any value other than Released counts as held; the constructor only ever stores Pressed
        // or Released.
        return this.primaryState != UserInteractiveDeviceButtonState.Released || this.tertiaryState != UserInteractiveDeviceButtonState.Released || this.secondaryState != UserInteractiveDeviceButtonState.Released || this.other1State != UserInteractiveDeviceButtonState.Released || this.other2State != UserInteractiveDeviceButtonState.Released;
    }

    public static bool operator !=(MouseEventIdentifier a, MouseEventIdentifier b)
    {
        return !(a == b);
    }

    public override bool Equals(object obj)
    {
        // ValueType.Equals compares the five fields, so it agrees with ==.
        return base.Equals(obj);
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }

    public override string ToString()
    {
        return base.ToString();
    }

    private UserInteractiveDeviceButtonState primaryState;

    private UserInteractiveDeviceButtonState tertiaryState;

    private UserInteractiveDeviceButtonState secondaryState;

    private UserInteractiveDeviceButtonState other1State;

    private UserInteractiveDeviceButtonState other2State;
}
}

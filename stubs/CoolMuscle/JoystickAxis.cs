// Stand-in for the CoolMuscle joystick library's JoystickAxis: which axis of a controller drives a motor.
namespace CoolMuscle.Joysticks
{
    public enum JoystickAxis
    {
        X,
        Y,
        Z,
        RotationX,
        RotationY,
        RotationZ,
        Slider0,
        Slider1
    }
}

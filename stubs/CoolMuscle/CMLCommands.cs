// Stand-in for the CoolMuscle motor library's CML command set (a device): control commands of one motor,
// kept as state on the motor.
namespace CoolMuscle.Communication
{
    public class CMLCommands
    {
        private const int HomeSensorParameter = 27;
        private readonly MotorConnection motor;

        internal CMLCommands(MotorConnection motor)
        {
            this.motor = motor;
        }

        /// <summary>The home sensor input, held in K27.</summary>
        public short HomeSensor
        {
            get => motor.K[HomeSensorParameter];
            set => motor.K[HomeSensorParameter] = value;
        }

        public ushort DataStreamingPeriod { get; set; }

        public ushort K39Filter { get; set; }

        public bool DataCapture { get; private set; }

        public void EnableMotor() => motor.IsEnabled = true;

        public void DisableMotor() => motor.IsEnabled = false;

        public void Stop() => motor.SplineStreaming = false;

        public void SwitchOffAnalogControl() { }

        public void SwithOffJoystickControl() { }

        public void SetAnalogPositionControl(double range) { }

        public void SetAnalogSpeedControl(double speed) { }

        public void SetJoystickAxis(CoolMuscle.Joysticks.JoystickController joystick, int axis) { }

        public void SetJoystickPositionControl(double range) { }

        public void SetJoystickSpeedControl(double speed) { }

        public void StartDataCapture() => DataCapture = true;

        public void StopDataCapture() => DataCapture = false;

        /// <summary>Homes with the given K45, K46, K27, K47, K48 and K42 values.</summary>
        public void Home(short direction, short method, short input, short torque, short offset, short speed)
        {
            motor.Position = 0;
        }
    }
}

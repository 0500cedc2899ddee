// Stand-in for the CoolMuscle joystick library's JoystickInformation: one game controller attached to the PC.
using System;

namespace CoolMuscle.Joysticks
{
    public class JoystickInformation
    {
        public Guid InstanceGuid { get; set; }

        public string InstanceName { get; set; }
    }
}

// Stand-in for the CoolMuscle joystick library's JoystickController (a device): the game controllers on
// this PC. This machine has none, so the list is empty and no controller can be acquired.
using System;
using System.Collections.Generic;
using System.Linq;

namespace CoolMuscle.Joysticks
{
    public class JoystickController
    {
        /// <summary>The controllers attached to the PC.</summary>
        public static List<JoystickInformation> GetJoysticks()
        {
            return new List<JoystickInformation>();
        }

        /// <summary>True once a controller has been acquired.</summary>
        public bool Initialized { get; private set; }

        /// <summary>Acquires the controller with the given instance; false when it is not attached.</summary>
        public bool AcquireJoystick(Guid instanceGuid)
        {
            ReleaseJoystick();
            Initialized = instanceGuid != Guid.Empty && GetJoysticks().Any(j => j.InstanceGuid == instanceGuid);
            return Initialized;
        }

        public void ReleaseJoystick()
        {
            Initialized = false;
        }
    }
}

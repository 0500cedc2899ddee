using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// User interactive device event types.
    /// </summary>
    [Description("User interactive device event types.")]
    public enum UserInteractiveDeviceEventType : int
    {        
        /// <summary>
        /// ButtonClicked and ButtonDoubleClicked are listed as event types of their own next to
        /// ButtonDown and ButtonUp.
        /// </summary>
        [Description("Button has been pressed down.")]
        ButtonDown = 0,        
        [Description("Device has been moved.")]
        Moved = 1,        
        [Description("Button has been released.")]
        ButtonUp = 2,        
        [Description("Button has been pressed down and released.")]
        ButtonClicked = 3,        
        [Description("Button has been clicked twice.")]
        ButtonDoubleClicked = 4,        
        [Description("Wheel was scrolled.")]
        WheelScrolled = 5
    }
}

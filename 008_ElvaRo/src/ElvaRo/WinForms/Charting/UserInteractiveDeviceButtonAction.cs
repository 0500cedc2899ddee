using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// UserInteractiveObject action related to device button.
    /// </summary>
    [Description("UserInteractiveObject action related to device button.")]
    public enum UserInteractiveDeviceButtonAction
    {
        /// <summary>
        /// None is 0, so an unset button does nothing.
        /// </summary>
        [Description("No action.")]
        None = 0,
        [Description("Pan.")]
        Pan = 1,
        [Description("Zoom.")]
        Zoom = 2
    }
}

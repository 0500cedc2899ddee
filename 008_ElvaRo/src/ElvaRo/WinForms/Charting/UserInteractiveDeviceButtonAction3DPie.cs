using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// UserInteractiveObject action related to device button, for 3D Pie.
    /// </summary>
    [Description("UserInteractiveObject action related to device button, for 3D Pie.")]
    public enum UserInteractiveDeviceButtonAction3DPie
    {
        /// <summary>
        /// Same numbers as the first three members of UserInteractiveDeviceButtonAction3D, so
        /// values 0 to 2 keep their meaning if cast between them.
        /// </summary>
        [Description("No action.")]
        None = 0,
        [Description("Pan.")]
        Pan = 1,
        [Description("Rotate.")]
        Rotate = 2,
    }
}

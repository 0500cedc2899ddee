using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// UserInteractiveObject action related to device button, for 3D view.
    /// </summary>
    [Description("UserInteractiveObject action related to device button, for 3D view.")]
    public enum UserInteractiveDeviceButtonAction3D
    {
        /// <summary>
        /// Values 0 to 2 match UserInteractiveDeviceButtonAction3DPie; values from 3 up exist only
        /// for the 3D view.
        /// </summary>
        [Description("No action.")]
        None = 0,
        [Description("Pan.")]
        Pan = 1,
        [Description("Rotate.")]
        Rotate = 2,
        [Description("Pans the PrimaryX and PrimaryZ axis ranges.")]
        PanPrimaryXZ = 3,
        [Description("Pans the PrimaryX and PrimaryY axis ranges.")]
        PanPrimaryXY = 4,
        [Description("Pans the PrimaryY and PrimaryZ axis ranges.")]
        PanPrimaryYZ = 5,
        [Description("Zoom by XY plane.")]
        ZoomXY = 6,
        [Description("Zoom by XZ plane.")]
        ZoomXZ = 7,
        [Description("Zoom by YZ plane.")]
        ZoomYZ = 8,
        [Description("Zoom by X-axis.")]
        ZoomX = 9,
        [Description("Zoom on Y-axis.")]
        ZoomY = 10,
        [Description("Zoom on Z-axis.")]
        ZoomZ = 11
    }
}

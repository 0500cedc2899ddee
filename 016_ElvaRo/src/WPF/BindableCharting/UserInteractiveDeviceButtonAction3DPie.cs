// Joined from 015_ElvaRo/src/ElvaRo/WPF/Charting/UserInteractiveDeviceButtonAction3DPie.cs (this flavour holds no copy), adapted to ElvaRo.WPF.BindableCharting.
// UserInteractiveDeviceButtonAction3DPie: joined from 008_ElvaRo/src/ElvaRo/WinForms/Charting/UserInteractiveDeviceButtonAction3DPie.cs (the 008_ElvaRo flavour's copy); 015 and 023 hold none.
// UserInteractiveDeviceButtonAction3DPie: joined from 018_ElvaRoWPFChartingMVVM/src/Enums.2.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 008 and 011 hold none.
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System;

namespace ElvaRo.WPF.BindableCharting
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

// Joined from 015_ElvaRo/src/ElvaRo/WPF/Charting/UserInteractiveDeviceButtonState.cs (this flavour holds no copy), adapted to ElvaRo.WPF.BindableCharting.
// UserInteractiveDeviceButtonState: joined from 008_ElvaRo/src/ElvaRo/WinForms/Charting/UserInteractiveDeviceButtonState.cs (the 008_ElvaRo flavour's copy); 015 and 023 hold none.
// UserInteractiveDeviceButtonState: joined from 018_ElvaRoWPFChartingMVVM/src/Enums.2.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 008 and 011 hold none.
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System;

namespace ElvaRo.WPF.BindableCharting
{
    public enum UserInteractiveDeviceButtonState
    {
        /// <summary>
        /// Implicit numbering: Pressed is 0, Released is 1.
        /// </summary>
        Pressed,
        Released
    }
}

// UserInteractiveDeviceButtonAction: joined from 008_ElvaRo/src/ElvaRo/WinForms/Charting/UserInteractiveDeviceButtonAction.cs (the 008_ElvaRo flavour's copy); 015 and 023 hold none.
// UserInteractiveDeviceButtonAction: joined from 018_ElvaRoWPFChartingMVVM/src/Enums.2.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 008 and 011 hold none.
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System;

namespace ElvaRo.WPF.Charting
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
        Zoom = 2,
        Off = None, // alias: 021 TradingChart.2.xaml.cs:214,217
    }
}

// Joined from 015_ElvaRo/src/ElvaRo/WPF/Charting/UserInteractiveDeviceButton.cs (this flavour holds no copy), adapted to ElvaRo.WPF.BindableCharting.
// UserInteractiveDeviceButton: joined from 008_ElvaRo/src/ElvaRo/WinForms/Charting/UserInteractiveDeviceButton.cs (the 008_ElvaRo flavour's copy); 015 and 023 hold none.
// UserInteractiveDeviceButton: joined from 018_ElvaRoWPFChartingMVVM/src/Enums.2.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 008 and 011 hold none.
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System;

namespace ElvaRo.WPF.BindableCharting
{
    /// <summary>
    /// Flags enum: each member is a separate bit, so several buttons combine with bitwise OR, for
    /// example Primary | Secondary gives 0x3; None (0) means no button.
    /// </summary>
    [Flags]
    public enum UserInteractiveDeviceButton
    {
        None = 0,
        Primary = 0x1,
        Secondary = 0x2,
        Tertiary = 0x4,
        Other1 = 0x8,
        Other2 = 0x10,
        Barrel = 0x20,
        /// <summary>
        /// NotRecognized takes its own bit (0x40), so it can be set together with recognised
        /// buttons.
        /// </summary>
        NotRecognized = 0x40
    }
}

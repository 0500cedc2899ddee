// Joined from 015_ElvaRo/src/ElvaRo/WPF/Charting/TargetCrossHair.cs (this flavour holds no copy), adapted to ElvaRo.WPF.BindableCharting.
// TargetCrossHair: joined from 008_ElvaRo/src/ElvaRo/WinForms/Charting/TargetCrossHair.cs (the 008_ElvaRo flavour's copy); 015 and 023 hold none.
// TargetCrossHair: joined from 018_ElvaRoWPFChartingMVVM/src/Enums.2.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 008 and 011 hold none.
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System;

namespace ElvaRo.WPF.BindableCharting
{
    /// <summary>
    /// 3D annotation target crosshair style.
    /// </summary>
    [Description("3D annotation target crosshair style.")]
    public enum TargetCrossHair : int
    {
        /// <summary>
        /// Auto is 0, so an unset value shows and hides the crosshair automatically rather than
        /// forcing it on or off.
        /// </summary>
        [Description("Show/hide automatically.")]
        Auto = 0,
        [Description("Show always.")]
        On = 1,
        [Description("Don't show.")]
        Off = 2
    }
}

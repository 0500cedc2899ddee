using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System;

namespace ElvaRo.WinForms.Charting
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

using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Aspect ratio.
    /// </summary>
    [Description("Aspect ratio.")]
    public enum ViewAspectRatio
    {
        /// <summary>
        /// Off is 0 and is the default.
        /// </summary>
        Off,
        Manual,
        AutoLatitude
    }
}

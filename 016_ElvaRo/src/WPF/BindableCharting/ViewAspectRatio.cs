using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System;

namespace ElvaRo.WPF.BindableCharting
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
        AutoLatitude,
        /// <summary> The name LightningChart.MapTilesAndPolygons tests for "no aspect ratio constraint". </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        Unconstrained = Off
    }
}

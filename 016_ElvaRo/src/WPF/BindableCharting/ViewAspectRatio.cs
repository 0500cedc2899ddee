// Joined from 015_ElvaRo/src/ElvaRo/WPF/Charting/ViewAspectRatio.cs (this flavour holds no copy), adapted to ElvaRo.WPF.BindableCharting.
// ViewAspectRatio: joined from 008_ElvaRo/src/ElvaRo/WinForms/Charting/ViewAspectRatio.cs (the 008_ElvaRo flavour's copy); 015 and 023 hold none.
// ViewAspectRatio: joined from 018_ElvaRoWPFChartingMVVM/src/Enums.2.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 008 and 011 hold none.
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
        /// <summary> The name LightningChart.19 tests for "no aspect ratio constraint". </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        Unconstrained = Off
    }
}

// Joined from 015_ElvaRo/src/ElvaRo/WPF/Charting/VerticalDirection.cs (this flavour holds no copy), adapted to ElvaRo.WPF.BindableCharting.
// VerticalDirection: joined from 008_ElvaRo/src/ElvaRo/WinForms/Charting/VerticalDirection.cs (the 008_ElvaRo flavour's copy); 015 and 023 hold none.
// VerticalDirection: joined from 018_ElvaRoWPFChartingMVVM/src/Enums.2.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 008 and 011 hold none.
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System;

namespace ElvaRo.WPF.BindableCharting
{
    /// <summary>
    /// Vertical direction.
    /// </summary>
    [Description("Vertical direction.")]
    public enum VerticalDirection
    {
        /// <summary>
        /// Center is 1, not 0, so the default value is Up.
        /// </summary>
        [Description("Up.")]
        Up = 0,
        [Description("Center (no direction).")]
        Center = 1,
        [Description("Down.")]
        Down = 2,
        /// <summary> The names that the mini scale's draw code tests where the X bar lies along the bottom of the Y span (same value as Up). </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        Top = Up,
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        N = Up
    }
}

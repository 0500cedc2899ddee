// Joined from 015_ElvaRo/src/ElvaRo/WPF/Charting/TextShadowStyle.cs (this flavour holds no copy), adapted to ElvaRo.WPF.BindableCharting.
// TextShadowStyle: joined from 008_ElvaRo/src/ElvaRo/WinForms/Charting/TextShadowStyle.cs (the 008_ElvaRo flavour's copy); 015 and 023 hold none.
// TextShadowStyle: joined from 018_ElvaRoWPFChartingMVVM/src/Enums.2.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 008 and 011 hold none.
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System;

namespace ElvaRo.WPF.BindableCharting
{
    /// <summary>
    /// Text shadow style.
    /// </summary>
    [Description("Text shadow style.")]
    public enum TextShadowStyle : int
    {
        [Description("No shadow.")]
        Off = 0,
        [Description("Drop shadow with offset control.")]
        DropShadow = 1,
        [Description("High-contrast shading all around the text.")]
        HighContrast = 2,
        /// <summary> Another name the chart code uses for Off (same value). </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        None = Off,
    }
}

// TextShadowStyle: joined from 008_ElvaRo/src/ElvaRo/WinForms/Charting/TextShadowStyle.cs (the 008_ElvaRo flavour's copy); 015 and 023 hold none.
// TextShadowStyle: joined from 018_ElvaRoWPFChartingMVVM/src/Enums.2.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 008 and 011 hold none.
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System;

namespace ElvaRo.WPF.Charting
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
        // Names other flavours and the programs use for the same member (016 TextShadowStyle.cs:25).
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)] None = Off,
    }
}

using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System;

namespace ElvaRo.WinForms.Charting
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
        HighContrast = 2
    }
}

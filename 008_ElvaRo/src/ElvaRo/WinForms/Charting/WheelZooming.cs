using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Wheel zooming.
    /// </summary>
    [Description("Wheel zooming.")]
    public enum WheelZooming
    {
        [Description("Wheel zoom is disabled")]
        Off = 0,
        [Description("Horizontal zoom only.")]
        Horizontal = 1,
        [Description("Vertical zoom only.")]
        Vertical = 2,
        [Description("Zoom in horizontal and vertical direction.")]
        HorizontalAndVertical = 3,
        None = Off,
        XAxis = Horizontal,
        DefaultHorizontal = Horizontal
    }
}

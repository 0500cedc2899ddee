using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// X-axis explicit automatic location.
    /// </summary>
    [Description("X-axis explicit automatic location.")]
    public enum XAxisExplicitAutoPlacementSide
    {
        Top,
        Bottom
    }
}

using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Y-axis explicit automatic location.
    /// </summary>
    [Description("Y-axis explicit automatic location.")]
    public enum YAxisExplicitAutoPlacementSide
    {
        Left,
        Right
    }
}

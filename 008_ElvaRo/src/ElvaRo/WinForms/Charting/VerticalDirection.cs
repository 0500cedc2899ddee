using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System;

namespace ElvaRo.WinForms.Charting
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
        Down = 2
    }
}

using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Vertical alignment of X-axis title.
    /// </summary>
    [Description("Vertical alignment of X-axis title.")]
    public enum XAxisTitleAlignmentVertical
    {
        /// <summary>
        /// Numbers run in reverse order of the names: Top is 3 and Bottom is 1. Code that compares
        /// them numerically must allow for this.
        /// </summary>
        [Description("Align top.")]
        Top = 3,
        [Description("Align center.")]
        Center = 2,
        [Description("Align bottom.")]
        Bottom = 1
    }
}

using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Vertical alignment of Y-axis title.
    /// </summary>
    [Description("Vertical alignment of Y-axis title.")]
    public enum YAxisTitleAlignmentVertical
    {
        /// <summary>
        /// As with the X-axis vertical alignment, Top is 3 and Bottom is 1; ToValue (4) sits here
        /// instead of on the horizontal alignment.
        /// </summary>
        [Description("Align top.")]
        Top = 3,
        [Description("Align center.")]
        Center = 2,
        [Description("Align bottom.")]
        Bottom = 1,
        [Description("Center to axis value.")]
        ToValue = 4
    }
}

using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Horizontal alignment of X-axis title.
    /// </summary>
    [Description("Horizontal alignment of X-axis title.")]
    public enum XAxisTitleAlignmentHorizontal
    {
        /// <summary>
        /// Numbering starts at 1, so a zero value matches no alignment; ToValue (4) has no Y-axis
        /// horizontal counterpart.
        /// </summary>
        [Description("Align left.")]
        Left = 1,
        [Description("Align center.")]
        Center = 2,
        [Description("Align right.")]
        Right = 3,
        [Description("Center to axis value.")]
        ToValue = 4
    }
}

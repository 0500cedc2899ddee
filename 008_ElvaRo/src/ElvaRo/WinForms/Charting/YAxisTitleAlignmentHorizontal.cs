using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Horizontal alignment of Y-axis title.
    /// </summary>
    [Description("Horizontal alignment of Y-axis title.")]
    public enum YAxisTitleAlignmentHorizontal
    {
        [Description("Align left.")]
        Left = 1,
        [Description("Align center.")]
        Center = 2,
        [Description("Align right.")]
        Right = 3
    }
}

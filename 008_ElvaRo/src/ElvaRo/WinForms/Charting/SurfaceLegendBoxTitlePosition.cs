using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// 3D surface legend box title position.
    /// </summary>
    [Description("3D surface legend box title position.")]
    public enum SurfaceLegendBoxTitlePosition : int
    {
        [Description("Left.")]
        Left = 0,
        [Description("Top.")]
        Top = 1
    }
}

// Joined from 015_ElvaRo/src/ElvaRo/WPF/Charting/SurfaceLegendBoxTitlePosition.cs (this flavour holds no copy), adapted to ElvaRo.WPF.BindableCharting.
// SurfaceLegendBoxTitlePosition: joined from 008_ElvaRo/src/ElvaRo/WinForms/Charting/SurfaceLegendBoxTitlePosition.cs (the 008_ElvaRo flavour's copy); 015 and 023 hold none.
// SurfaceLegendBoxTitlePosition: joined from 018_ElvaRoWPFChartingMVVM/src/Enums.2.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 008 and 011 hold none.
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System;

namespace ElvaRo.WPF.BindableCharting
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

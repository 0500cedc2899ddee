// Joined from 015_ElvaRo/src/ElvaRo/WPF/Charting/WallGridStripXZ.cs (this flavour holds no copy), adapted to ElvaRo.WPF.BindableCharting.
// WallGridStripXZ: joined from 008_ElvaRo/src/ElvaRo/WinForms/Charting/WallGridStripXZ.cs (the 008_ElvaRo flavour's copy); 015 and 023 hold none.
// WallGridStripXZ: joined from 018_ElvaRoWPFChartingMVVM/src/Enums.2.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 008 and 011 hold none.
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System;

namespace ElvaRo.WPF.BindableCharting
{
    /// <summary>
    /// Grid bands in between major grid lines.
    /// </summary>
    [Description("Grid bands in between major grid lines.")]
    public enum WallGridStripXZ
    {
        [Description("None.")]
        None = 0,
        [Description("X.")]
        X = 1,
        [Description("Z.")]
        Z = 2,
        [Description("Both.")]
        Both = 3
    }
}

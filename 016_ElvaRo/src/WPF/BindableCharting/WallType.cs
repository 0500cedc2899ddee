// Joined from 015_ElvaRo/src/ElvaRo/WPF/Charting/WallType.cs (this flavour holds no copy), adapted to ElvaRo.WPF.BindableCharting.
// WallType: joined from 008_ElvaRo/src/ElvaRo/WinForms/Charting/WallType.cs (the 008_ElvaRo flavour's copy); 015 and 023 hold none.
// WallType: joined from 018_ElvaRoWPFChartingMVVM/src/Enums.2.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 008 and 011 hold none.
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System;

namespace ElvaRo.WPF.BindableCharting
{
    /// <summary>
    /// Wall type.
    /// </summary>
    [Description("Wall type.")]
    public enum WallType
    {
        [Description("Left wall.")]
        Left = 0,
        [Description("Right wall.")]
        Right = 1,
        [Description("Back wall.")]
        Back = 2,
        [Description("Front wall.")]
        Front = 3,
        [Description("Top wall.")]
        Top = 4,
        [Description("Bottom wall.")]
        Bottom = 5
    }
}

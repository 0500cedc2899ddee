using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System;

namespace ElvaRo.WinForms.Charting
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

using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System;

namespace ElvaRo.WinForms.Charting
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

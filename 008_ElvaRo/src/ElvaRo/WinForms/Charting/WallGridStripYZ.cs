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
    public enum WallGridStripYZ
    {
        [Description("None.")]
        None = 0,
        [Description("Y.")]
        Y = 1,
        [Description("Z.")]
        Z = 2,
        [Description("Both.")]
        Both = 3
    }
}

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
    public enum WallGridStripXY
    {
        /// <summary>
        /// Both (3) equals X | Y (1 | 2), but the enum is not marked [Flags], so compare with ==
        /// rather than as bits.
        /// </summary>
        [Description("None.")]
        None = 0,
        [Description("X.")]
        X = 1,
        [Description("Y.")]
        Y = 2,
        [Description("Both.")]
        Both = 3
    }
}

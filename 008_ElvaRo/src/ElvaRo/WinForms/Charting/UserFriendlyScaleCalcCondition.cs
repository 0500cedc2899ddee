using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Friendly scale calculation conditions.
    /// </summary>
    [Description("Friendly scale calculation conditions.")]
    public enum UserFriendlyScaleCalcCondition : int
    {
        /// <summary>
        /// NearestBigger is 0 and is the default condition.
        /// </summary>
        [Description("Find nearest bigger.")]
        NearestBigger = 0,
        [Description("Find nearest.")]
        Nearest = 1,
        [Description("Find nearest smaller.")]
        NearestSmaller = 2,
        /// <summary> CalculateUserFriendlyScaleRange returns its decade-scaled range for it before the 1-2-5 step selection. </summary>
        [Description("Enlarge.")]
        Enlarge = 3,
        /// <summary> As Enlarge: the decade-scaled range, before the 1-2-5 step selection. </summary>
        [Description("Shrink.")]
        Shrink = 4
    }
}

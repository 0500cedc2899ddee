using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System;

namespace ElvaRo.WPF.Charting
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
        // Added from the callers: AxisBase.CalculateUserFriendlyScaleRange tests both (its doc: "67.23 gives 100 for Enlarge").
        [Description("Enlarge to a user-friendly value.")]
        Enlarge = 3,
        [Description("Shrink to a user-friendly value.")]
        Shrink = 4
    }
}

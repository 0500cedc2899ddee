// LineSeriesSolveStatus: joined from 018_ElvaRoWPFChartingMVVM/src/LineSeriesSolveStatus.cs (015 and 023 hold no copy).
using System.ComponentModel;

namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// Line series value solver status.
    /// </summary>
    [Description("Line series value solver status.")]
    public enum LineSeriesSolveStatus
    {
        /// <summary>
        /// Point found.
        /// </summary>
        [Description("Point found.")]
        OK,

        /// <summary>
        /// Matching point not found. Empty series?
        /// </summary>
        [Description("Matching point not found. Empty series?")]
        NoPointsFound,
    }

}

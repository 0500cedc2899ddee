// LineSeriesSolveStatus: joined from 018_ElvaRoWPFChartingMVVM/src/LineSeriesSolveStatus.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 008 and 011 hold none.
using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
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
        Success = OK
    }
}

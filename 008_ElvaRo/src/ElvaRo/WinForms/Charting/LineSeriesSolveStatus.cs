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

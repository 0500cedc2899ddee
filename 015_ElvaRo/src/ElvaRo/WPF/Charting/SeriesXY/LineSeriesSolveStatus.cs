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
        Success = OK, // alias: 002 ChartBase:407, 009 MainWindow.10:601, 021 dataCursor:230 test SolveYValueAtXValue's status before reading the result, the chart's own test of OK (HighLowSeriesBase:1985); 016 has Found = OK
        Ok = OK, // alias: 009 MainWindow.4:167, the same test before reading YMin/YMax
    }

}

// SampleFormat: joined from 018_ElvaRoWPFChartingMVVM/src/Enums.cs (015 and 023 hold no copy).
using System.ComponentModel;

namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// Sample data line series sample storage format.
    /// </summary>
    [Description("Sample data line series sample storage format.")]
    public enum SampleFormat
    {
        /// <summary>
        /// Single floating point number. Use this to save memory.
        /// </summary>
        [Description("Single floating point number. Use this to save memory.")]
        SingleFloat,

        /// <summary>
        /// Double floating point number. Use this for better accuracy.
        /// </summary>
        [Description("Double floating point number. Use this for better accuracy.")]
        DoubleFloat,
        FastDouble = DoubleFloat, // alias: 002 ChartBase:536 sample storage format; the series stores double or float only (SampleDataSeries:271), 002 TestProfileViewModel:845 sets DoubleFloat on its other series
    }
}

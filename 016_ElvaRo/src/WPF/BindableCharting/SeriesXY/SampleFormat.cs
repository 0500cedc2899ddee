// Joined from 015_ElvaRo/src/ElvaRo/WPF/Charting/SeriesXY/SampleFormat.cs (this flavour holds no copy), adapted to ElvaRo.WPF.BindableCharting.
// SampleFormat: joined from 018_ElvaRoWPFChartingMVVM/src/Enums.cs (015 and 023 hold no copy).
using System.ComponentModel;

namespace ElvaRo.WPF.BindableCharting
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
        DoubleFloat
    }
}

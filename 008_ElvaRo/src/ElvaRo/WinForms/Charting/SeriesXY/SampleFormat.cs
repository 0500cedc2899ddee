using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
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

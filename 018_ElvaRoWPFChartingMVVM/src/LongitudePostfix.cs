using System.ComponentModel;

namespace ElvaRo.WPF.ChartingMVVM
{
    /// <summary>
    /// Longitude labels postfix.
    /// </summary>
    public enum LongitudePostfix
    {
        /// <summary>
        /// East.
        /// </summary>
        [Description("East.")]
        E,
        /// <summary>
        /// West.
        /// </summary>
        [Description("West.")]
        W
    }
}

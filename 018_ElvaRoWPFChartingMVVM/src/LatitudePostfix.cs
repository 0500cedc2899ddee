using System.ComponentModel;

namespace ElvaRo.WPF.ChartingMVVM
{
    /// <summary>
    /// Latitude labels postfix.
    /// </summary>
    public enum LatitudePostfix
    {
        /// <summary>
        /// North.
        /// </summary>
        [Description("North.")]
        N,
        /// <summary>
        /// South.
        /// </summary>
        [Description("South.")]
        S
    }
}

using System.ComponentModel;

namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// GPU preference.
    /// </summary>
    [Description("GPU preference. Is only applicable with D11 device.")]
    public enum GPUPreference
    {
        /// <summary>
        /// Use default GPU.
        /// </summary>
        [Description("Use default GPU.")]
        SystemSetting,
        /// <summary>
        /// Try to select high performance GPU.
        /// </summary>
        [Description("Try to select high performance GPU.")]
        PreferHighPerformanceGraphics,
        /// <summary>
        /// Try to select GPU at CPU/Motherboard, which usually uses less power than 
        /// separate GPU.
        /// </summary>
        [Description("Try to select GPU at CPU/Motherboard, which usually uses less power than separate GPU.")]
        PreferLowPowerGraphics
    }
}

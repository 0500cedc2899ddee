// Joined from 016_ElvaRo/src/WPF/BindableCharting/LineAntialias.cs (this flavour holds no public copy; the core's is internal), adapted to ElvaRo.WPF.Charting.
using System.ComponentModel;

namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// Line anti-aliasing.
    /// </summary>
    [Description("Line anti-aliasing.")]
    public enum LineAntialias
    {
        /// <summary>
        /// No anti-aliasing.
        /// </summary>
        [Description("No anti-aliasing.")]
        None,
        /// <summary>
        /// Normal, suitable for most cases. The smoothing quality is determined by chart's AntiAliasLevel.
        /// </summary>
        [Description("Normal, suitable for most cases. The smoothing quality is determined by chart's AntiAliasLevel.")]
        Normal
    }
}

// LineAntialias: the WinForms chart's public members take this type; the core's one is internal.
using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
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

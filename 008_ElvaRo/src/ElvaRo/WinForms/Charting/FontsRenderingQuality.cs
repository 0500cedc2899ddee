// FontsRenderingQuality: the WinForms chart's public members take this type; the core's one is internal.
using System.ComponentModel;
using System.Windows.Media;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Fonts rendering quality.
    /// </summary>
    [Description("Fonts rendering quality.")]
    public enum FontsRenderingQuality
    {
        /// <summary>
        /// No anti-aliasing, best performance.
        /// </summary>
        [Description("No anti-aliasing, best performance.")]
        Low,

        /// <summary>
        /// Anti-aliased fonts.
        /// </summary>
        [Description("Anti-aliased fonts.")]
        Mid,

        /// <summary>
        /// Best anti-aliasing, lowest performance.
        /// </summary>
        [Description("Best anti-aliasing, lowest performance.")]
        High
    }
}

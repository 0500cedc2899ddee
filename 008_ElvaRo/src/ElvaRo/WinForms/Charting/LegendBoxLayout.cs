// LegendBoxLayout: the WinForms chart's public members take this type; the core's one is internal.
using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Legend box layout.
    /// </summary>
    [Description("Legend box layout.")]
    public enum LegendBoxLayout
    {
        /// <summary>
        /// Horizontal.
        /// </summary>
        [Description("Horizontal.")]
        Horizontal,

        /// <summary>
        /// Horizontal, allow row spanning.
        /// </summary>
        [Description("Horizontal, allow row spanning.")]
        HorizontalRowSpan,

        /// <summary>
        /// Vertical.
        /// </summary>
        [Description("Vertical.")]
        Vertical,

        /// <summary>
        /// Vertical, allow row spanning.
        /// </summary>
        [Description("Vertical, allow row spanning.")]
        VerticalColumnSpan,
    }
}

using System.ComponentModel;

namespace ElvaRo.WPF.BindableCharting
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

        /// <summary> The names the chart's horizontal-layout branches test beside HorizontalRowSpan (LanneRen.PieAndPolar, LightningChart.SmithView, LightningChart.LegendBoxXYGdi "Horizontal layout"). </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        HorizontalFlow = Horizontal,
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        HorizontalWrapping = Horizontal,
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        Automatic = Horizontal,
    }
}

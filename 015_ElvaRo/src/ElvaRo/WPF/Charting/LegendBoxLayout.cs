// The public legend box layout; LegendBoxStructs.cs's LegendBoxLayout is the layout calculator.
using System.ComponentModel;

namespace ElvaRo.WPF.Charting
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
        // Other names the programs use for the same member.
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)] Automatic = Horizontal,
    }
}

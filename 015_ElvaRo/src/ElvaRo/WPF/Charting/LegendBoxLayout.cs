// Joined from 016_ElvaRo/src/WPF/BindableCharting/LegendBoxLayout.cs (this flavour holds no public copy; 015 src/LegendBoxStructs.cs's LegendBoxLayout is the layout calculator), adapted to ElvaRo.WPF.Charting.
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
        // Names other flavours and the programs use for the same member (016 LegendBoxLayout.cs:42).
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)] Automatic = Horizontal,
    }
}

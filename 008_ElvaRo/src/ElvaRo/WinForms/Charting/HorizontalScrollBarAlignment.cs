using System.ComponentModel;
using System.Windows;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Horizontal scroll bar alignment.
    /// </summary>
    [Description("Horizontal scroll bar alignment.")]
    public enum HorizontalScrollBarAlignment
    {
        /// <summary>
        /// No alignment.
        /// </summary>
        [Description("No alignment.")]
        None,
        /// <summary>
        /// Scrollbar is horizontally aligned below the graph area.
        /// </summary>
        [Description("Scrollbar is horizontally aligned below the graph area.")]
        BelowGraph,
        /// <summary>
        /// Scrollbar is horizontally aligned to the center of the graph area.
        /// </summary>
        [Description("Scrollbar is horizontally aligned to the center of the graph area.")]
        GraphCenter,
        /// <summary>
        /// Scrollbar is horizontally aligned above the graph area.
        /// </summary>
        [Description("Scrollbar is horizontally aligned above the graph area.")]
        AboveGraph,
    }
}

// Joined from 018_ElvaRoWPFChartingMVVM/src/HorizontalScrollBarAlignment.cs (this flavour holds no copy), adapted to ElvaRo.WPF.BindableCharting.
using System.Windows;
using System.ComponentModel;

namespace ElvaRo.WPF.BindableCharting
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

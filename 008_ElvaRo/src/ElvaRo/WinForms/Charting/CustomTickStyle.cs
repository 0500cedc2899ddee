using System.ComponentModel;
using System.Windows.Resources;
using System.Windows;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Tick style.
    /// </summary>
    public enum CustomTickStyle
    {
        /// <summary>
        /// Tick and grid line.
        /// </summary>
        [Description("Tick and grid line.")]
        TickAndGrid,

        /// <summary>
        /// Tick only.
        /// </summary>
        [Description("Tick only.")]
        Tick,

        /// <summary>
        /// Grid line only.
        /// </summary>
        [Description("Grid line only.")]
        Grid,
        Text = TickAndGrid
    }
}

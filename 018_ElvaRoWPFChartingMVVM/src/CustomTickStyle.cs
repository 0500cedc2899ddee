using System.Windows.Resources;
using System.Windows;
using System.ComponentModel;

namespace ElvaRo.WPF.ChartingMVVM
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
        // AxisY reads it beside Tick.
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        Both = TickAndGrid,
    }
}

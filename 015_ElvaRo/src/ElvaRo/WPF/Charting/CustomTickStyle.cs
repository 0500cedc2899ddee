// CustomTickStyle: joined from 018_ElvaRoWPFChartingMVVM/src/CustomTickStyle.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 015 and 023 hold none.
using System.Windows.Resources;
using System.Windows;
using System.ComponentModel;

namespace ElvaRo.WPF.Charting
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
    }
}

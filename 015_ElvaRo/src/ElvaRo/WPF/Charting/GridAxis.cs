// GridAxis: joined from 018_ElvaRoWPFChartingMVVM/src/GridAxis.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 015 and 023 hold none.
using System.ComponentModel;

namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// Grid source axis for wall.
    /// </summary>
    [Description("Grid source axis for wall.")]
    public enum GridAxis
    {
        /// <summary>
        /// No grid.
        /// </summary>
        [Description("No grid.")]
        None,

        /// <summary>
        /// Primary axis.
        /// </summary>
        [Description("Primary axis.")]
        Primary,

        /// <summary>
        /// Secondary axis.
        /// </summary>
        [Description("Secondary axis.")]
        Secondary
    }
}

// FillLayout: joined from 018_ElvaRoWPFChartingMVVM/src/FillLayout.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 015 and 023 hold none.
using System.ComponentModel;

namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// Fill layout.
    /// </summary>
    [Description("Fill layout.")]
    public enum FillLayout
    {
        /// <summary>
        /// Stretch layout. Image is stretched to rectangle draw area.
        /// </summary>
        [Description("Stretch layout. Image is stretched to rectangle draw area.")]
        Stretch,

        /// <summary>
        /// Tile. Use also tile count properties.
        /// </summary>
        [Description("Tile. Use also tile count properties.")]
        Tile
    }
}

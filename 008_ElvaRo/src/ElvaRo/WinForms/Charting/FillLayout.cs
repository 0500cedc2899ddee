using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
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

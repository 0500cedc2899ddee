// IntensityFillStyle: the WinForms chart's public members take this type; the core's one is internal.
using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Intensity series fill style.
    /// </summary>
    [Description("Intensity series fill style.")]
    public enum IntensityFillStyle
    {
        /// <summary>
        /// No fill.
        /// </summary>
        [Description("No fill.")]
        None,

        /// <summary>
        /// Coloring is made from surface data point array colors. 
        /// </summary>
        [Description("Coloring is made from surface data point array colors.")]
        FromSurfacePoints,

        /// <summary>
        /// Single color tone applied over base color.
        /// </summary>
        [Description("Single color tone applied over base color.")]
        Toned,

        /// <summary>
        /// Paletted, various colors set by the palette, applied over base color.
        /// </summary>
        [Description("Paletted, various colors set by the palette, applied over base color.")]
        Paletted
    }
}

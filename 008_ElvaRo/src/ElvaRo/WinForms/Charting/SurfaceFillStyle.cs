using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Surface series fill style.
    /// </summary>
    [Description("Surface series fill style.")]
    public enum SurfaceFillStyle : int
    {
        /// <summary>
        /// None is 0, so a zero-initialised setting draws no fill.
        /// </summary>
        [Description("No fill.")]
        None = 0,
        [Description("Coloring is made from surface data point array colors.")]
        FromSurfacePoints = 1,
        [Description("Single color tone applied over base color.")]
        Toned = 2,
        [Description("Paletted by Y (height), various colors set by the palette, applied over base color.")]
        PalettedByY = 3,
        [Description("Paletted by Value field, various colors set by the palette.")]
        PalettedByValue = 4,
        [Description("Fill with bitmap.")]
        Bitmap = 5,
        NoFill = None
    }
}

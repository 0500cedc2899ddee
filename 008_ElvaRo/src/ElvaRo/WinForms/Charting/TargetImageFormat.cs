using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Target image format.
    /// </summary>
    [Description("Target image format.")]
    public enum TargetImageFormat : int
    {
        /// <summary>
        /// Values 0 to 4 are raster formats and 5 to 7 vector formats; the numbers are not grouped
        /// by anything else, so Wmf at 7 comes after Svg.
        /// </summary>
        [Description("Windows bitmap, raster format.")]
        Bmp = 0,
        [Description("Portable network graphics, raster format.")]
        Png = 1,
        [Description("JPG, JPEG, raster format.")]
        Jpg = 2,
        [Description("Tagged image format file, raster format.")]
        Tif = 3,
        [Description("Graphic interchange format, raster format.")]
        Gif = 4,
        [Description("Enhanced metafile, vector format.")]
        Emf = 5,
        [Description("Scalable vector grapics, vector format.")]
        Svg = 6,
        [Description("Windows metafile, vector format.")]
        Wmf = 7
    }
}

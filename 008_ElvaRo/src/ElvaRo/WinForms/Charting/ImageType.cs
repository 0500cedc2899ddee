using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Image type.
    /// </summary>
    [Description("Image type.")]
    public enum ImageType
    {
        /// <summary>
        /// Raster image, composed from pixels, e.g. Windows bitmap.
        /// </summary>
        [Description("Raster image, composed from pixels, e.g. Windows bitmap.")]
        Raster,

        /// <summary>
        /// Vector image, elements composed from graphics instructions, e.g. Enhanced metafile.
        /// </summary>
        [Description("Vector image, elements composed from graphics instructions, e.g. Enhanced metafile.")]
        Vector
    }
}

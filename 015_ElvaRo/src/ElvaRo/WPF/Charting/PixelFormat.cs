using System.ComponentModel;

namespace ElvaRo.WPF.Charting
{
    [Description("Describes a pixel format of an image or texture.")]
    public enum PixelFormat
    {
        [Description("No format defined.")]
        None,

        [Description("Byte order is ARGB.")]
        ARGB,

        [Description("Byte order is BGRA.")]
        BGRA
    }
}

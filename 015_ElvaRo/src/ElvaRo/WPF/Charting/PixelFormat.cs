// PixelFormat: joined from 016_ElvaRo/src/RenderingEngine/PixelFormat.cs (the 016_ElvaRo flavour's copy); 015 and 023 hold none.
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

/*
 * Lists font slant styles; Normal is zero and so the default.
 */
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.RenderingDefinitions
{
    internal enum SharedFontStyle
    {
        Normal = 0,
        Oblique = 1,
        Italic = 2,
    };
}

/*
 * Lists shading modes; values start at 1, so default zero matches no name.
 */
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.RenderingDefinitions
{
    internal enum ShadeMode
    {
        Flat = 1,
        Gouraud = 2,
        Phong = 3
    }
}

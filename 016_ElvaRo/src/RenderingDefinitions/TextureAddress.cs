/*
 * Lists texture address modes; no zero member, so default values match no name.
 */
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.RenderingDefinitions
{
    internal enum TextureAddress
    {
        Wrap = 1,
        Mirror = 2,
        Clamp = 3,
        Border = 4,
        MirrorOnce = 5
    }
}

/*
 * Lists zoom box directions; None, zero, is the default.
 */
namespace ElvaRo.RenderingDefinitions
{
    internal enum ZoomBoxStyle
    {
        None = 0,
        In = 1,
        Out = 2
    }
}

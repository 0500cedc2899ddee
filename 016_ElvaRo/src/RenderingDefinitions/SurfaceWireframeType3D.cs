/*
 * Three-dimensional counterpart of the surface wireframe enum. It shares the numbering 0–6, with
 * value 2 named WireframePaletted instead of WireframePalettedByValue.
 */
using ElvaRo.RenderingDefinitions;
using System.ComponentModel;

namespace ElvaRo.RenderingDefinitions
{
    [Description("Surface series wireframe type")]
    internal enum SurfaceWireframeType3D
    {
        [Description("No wireframe.")]
        None = 0,
        [Description("Wireframe mesh, solid color.")]
        Wireframe = 1,
        [Description("Wireframe mesh, paletted color.")]
        WireframePaletted = 2,
        [Description("Source data point colored.")]
        WireframeSourcePointColored = 3,
        [Description("Dots.")]
        Dots = 4,
        [Description("Dots, paletted.")]
        DotsPaletted = 5,
        [Description("Dots, source data point colored.")]
        DotsSourcePointColored = 6
    }
}

/*
 * Chooses the waterfall wireframe style. Its order differs from the surface enums: 2 is
 * source-point colored and 3 is paletted.
 */
using ElvaRo.RenderingDefinitions;
using System.ComponentModel;

namespace ElvaRo.RenderingDefinitions
{
    [Description("Waterfall series wireframe type")]
    internal enum WaterfallWireframeType
    {
        [Description("No wireframe.")]
        None = 0,
        [Description("Wireframe mesh, solid color.")]
        Wireframe = 1,
        [Description("Wireframe, source data point colored.")]
        WireframeSourcePointColored = 2,
        [Description("Wireframe mesh, paletted color.")]
        WireframePaletted = 3
    }
}

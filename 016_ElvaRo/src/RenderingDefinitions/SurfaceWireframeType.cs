/*
 * Chooses how a surface series draws its wireframe. Values 1–3 draw a mesh and 4–6 draw dots.
 */
using ElvaRo.RenderingDefinitions;
using System.ComponentModel;

namespace ElvaRo.RenderingDefinitions
{
    [Description("Surface series wireframe type")]
    internal enum SurfaceWireframeType
    {
        [Description("No wireframe.")]
        None = 0,
        [Description("Wireframe mesh, solid color.")]
        Wireframe = 1,
        /// <summary>
        /// The number 2 means paletted in both surface enums, so casting between them by number
        /// keeps each meaning.
        /// </summary>
        [Description("Wireframe mesh, paletted color by Value.")]
        WireframePalettedByValue = 2,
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

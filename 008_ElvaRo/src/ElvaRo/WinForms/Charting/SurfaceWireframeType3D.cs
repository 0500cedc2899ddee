// SurfaceWireframeType3D: the WinForms chart's public members take this type; the core's one is internal.
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Surface series 3D wireframe type.
    /// </summary>
    [Description("Surface series 3D wireframe type.")]
    public enum SurfaceWireframeType3D : int
    {
        /// <summary>
        /// Only None, Wireframe and WireframeSourcePointColored (0, 1, 3) share numbers with
        /// SurfaceWireframeType.
        /// </summary>
        [Description("No wireframe.")]
        None = 0,
        [Description("Wireframe mesh, solid color.")]
        Wireframe = 1,
        [Description("Wireframe mesh, paletted color by Y.")]
        WireframePalettedByY = 2,
        [Description("Source data point colored.")]
        WireframeSourcePointColored = 3,
        [Description("Wireframe mesh, paletted color by Value.")]
        WireframePalettedByValue = 4,
        [Description("Dots.")]
        Dots = 5,
        [Description("Dots, paletted by Y.")]
        DotsPalettedByY = 6,
        [Description("Dots, source ,data point colored.")]
        DotsSourcePointColored = 7,
        [Description("Dots, paletted by Value.")]
        DotsPalettedByValue = 8
    }
}

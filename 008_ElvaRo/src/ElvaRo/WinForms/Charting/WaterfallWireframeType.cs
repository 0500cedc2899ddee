// WaterfallWireframeType: the WinForms chart's public members take this type; the core's one is internal.
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Waterfall series wireframe type.
    /// </summary>
    [Description("Waterfall series wireframe type.")]
    public enum WaterfallWireframeType : int
    {
        [Description("No wireframe.")]
        None = 0,
        [Description("Wireframe mesh, solid color.")]
        Wireframe = 1,
        [Description("Wireframe, source data point colored.")]
        WireframeSourcePointColored = 2,
        [Description("Wireframe mesh, paletted color by Y.")]
        WireframePalettedByY = 3,
        [Description("Wireframe mesh, paletted color by Value.")]
        WireframePalettedByValue = 4
    }
}

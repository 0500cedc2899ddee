// The public wireframe type of intensity series (the trader's Heatmap and ZoomBar set
// IntensitySeriesBase.WireframeType). Same members and values as the internal ElvaRo.RenderingDefinitions.SurfaceWireframeType.
using System.ComponentModel;

namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// Surface series wireframe type.
    /// </summary>
    [Description("Surface series wireframe type.")]
    public enum SurfaceWireframeType : int
    {
        /// <summary>
        /// Numbering differs from SurfaceWireframeType3D from 2 on (for example Dots is 4 here and
        /// 5 there), so convert between the two by name, not by casting.
        /// </summary>
        [Description("No wireframe.")]
        None = 0,
        [Description("Wireframe mesh, solid color.")]
        Wireframe = 1,
        [Description("Wireframe mesh, paletted color by Value.")]
        WireframePalettedByValue = 2,
        [Description("Source data point colored.")]
        WireframeSourcePointColored = 3,
        [Description("Dots.")]
        Dots = 4,
        [Description("Dots, paletted.")]
        DotsPaletted = 5,
        [Description("Dots, source ,data point colored.")]
        DotsSourcePointColored = 6
    }
}

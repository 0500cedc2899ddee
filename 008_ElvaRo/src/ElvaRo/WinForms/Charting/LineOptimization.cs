// LineOptimization: the WinForms chart's public members take this type; the core's one is internal.
using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Line rendering optimization for 3D lines.
    /// </summary>
    [Description("Line rendering optimization for 3D lines.")]
    public enum LineOptimization
    {
        /// <summary>
        /// Line rendering with one pixel wide line.
        /// </summary>
        [Description("Line rendering with one pixel wide line.")]
        Hairline,

        /// <summary>
        /// Line rendering as flat with specified width (by world coordinates).
        /// </summary>
        [Description("Line rendering as flat with specified width (by world coordinates).")]
        Normal,

        /// <summary>
        /// Line as shaded with specified width.
        /// </summary>
        [Description("Line as shaded with specified width.")]
        NormalWithShading,
        // Alias of Normal: the surface wireframe pass (LanneRen.SurfaceSeries3D) names it Simple.
        Simple = Normal
    }
}

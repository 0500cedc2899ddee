using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.BindableCharting
{
    /// <summary>
    /// Points rendering optimization.
    /// </summary>
    [Description("Points rendering optimization.")]
    public enum PointsRenderOptimization
    {
        /// <summary>
        /// No optimization, use point style.
        /// </summary>
        [Description("No optimization, use point style.")]
        None,

        /// <summary>
        /// Render points as pixels (1x1 points), to gain improvement in performance.
        /// </summary>
        [Description("Render points as pixels (1x1 points), to gain improvement in performance.")]
        Pixels,

        /// <summary>
        /// Render points as pixels, best performance gain for large data sets.
        /// </summary>
        [Description("Render points as pixels, best performance gain for large data sets.")]
        LotsOfPixels,
    }
}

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
    public enum PointsRenderOptimization3D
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
    }
}

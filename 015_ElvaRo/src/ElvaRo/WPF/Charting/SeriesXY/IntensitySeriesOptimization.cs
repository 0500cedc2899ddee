// The public type of IntensitySeriesBase.Optimization (set by ZoomBar). Same members and order as the internal
// ElvaRo.RenderingDefinitions.IntensitySeriesOptimization that the engines' MakeIntensityDrawData takes.
using System.ComponentModel;

namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// Intensity series performance optimization.
    /// </summary>
    [Description("Intensity series performance optimization.")]
    public enum IntensitySeriesOptimization
    {
        /// <summary>
        /// Optimize series to give better performance with data changing frequently (node positions, colors and intensity values).
        /// </summary>
        [Description("Optimize series to give better performance with data changing frequently (node positions, colors and intensity values).")]
        DynamicData,

        /// <summary>
        /// Optimize series to give better performance with data changing frequently (intensity values only).
        /// </summary>
        [Description("Optimize series to give better performance with data changing frequently (intensity values only).")]
        DynamicValuesData,

        /// <summary>
        /// Optimize series to give better performance with data that is not changed frequently.
        /// </summary>
        [Description("Optimize series to give better performance with data that is not changed frequently.")]
        StaticData,
    }
}

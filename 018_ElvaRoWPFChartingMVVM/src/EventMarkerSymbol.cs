using System.ComponentModel;

namespace ElvaRo.WPF.ChartingMVVM
{
    /// <summary>
    /// Event marker symbol.
    /// </summary>
    [Description("Event marker symbol.")]
    public enum EventMarkerSymbol
    {
        /// <summary>
        /// Flag symbol.
        /// </summary>
        [Description("Flag symbol.")]
        Flag,

        /// <summary>
        /// Flag with a lightning on it.
        /// </summary>
        [Description("Flag with a lightning on it.")]
        FlagLightning,

        /// <summary>
        /// Rectangle.
        /// </summary>
        [Description("Rectangle.")]
        Rectangle,

        /// <summary>
        /// Circle (or oval).
        /// </summary>
        [Description("Circle (or oval).")]
        Circle,

        /// <summary>
        /// Triangle.
        /// </summary>
        [Description("Triangle.")]
        Triangle
    }
}

// GradientFill: the WinForms chart's public members take this type; the core's one is internal.
using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Gradient fill type.
    /// </summary>
    [Description("Gradient fill type.")]
    public enum GradientFill
    {
        /// <summary>
        /// Solid fill, no gradient.
        /// </summary>
        [Description("Solid fill, no gradient.")]
        Solid,

        /// <summary>
        /// Linear gradient.
        /// </summary>
        [Description("Linear gradient.")]
        Linear,

        /// <summary>
        /// Gradient is shaded towards circle edges.
        /// </summary>
        [Description("Gradient is shaded towards circle edges.")]
        Radial,

        /// <summary>
        /// Gradient is shaded towards area edges like ellipse.
        /// </summary>
        [Description("Gradient is shaded towards area edges like ellipse.")]
        RadialStretched,

        /// <summary>
        /// Gradient is shaded from color1 to color2 and back to color1..
        /// </summary>
        [Description("Gradient is shaded from color1 to color2 and back to color1..")]
        Cylindrical,
        None = Solid
    }
}

using System.ComponentModel;

namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// Gradient fill type.
    /// </summary>
    [Description("Gradient fill type.")]
    public enum GradientFillPoint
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
        /// Gradient is shaded towards area edges like ellipse.
        /// </summary>
        [Description("Gradient is shaded towards area edges like ellipse.")]
        Edge,
        // Other names the programs use for the same member.
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)] None = Solid,
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)] No = Solid,
    }
}

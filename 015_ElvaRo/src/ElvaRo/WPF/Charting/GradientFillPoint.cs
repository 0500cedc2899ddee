// Joined from 016_ElvaRo/src/WPF/BindableCharting/GradientFillPoint.cs (this flavour holds no public copy; the core's is internal), adapted to ElvaRo.WPF.Charting.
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
        // Names other flavours and the programs use for the same member (core RD GradientFillPoint None = Solid; 016 RenderDeviceGDIPlus tests Solid where RenderDeviceGDIPlus.7 tests None; 002 ChartBase names No).
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)] None = Solid,
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)] No = Solid,
    }
}

using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Surface side which is being lit correctly.
    /// </summary>
    [Description("Surface side which is being lit correctly.")]
    public enum LightedSurfaceSide
    {
        /// <summary>
        /// Top surface is lit.
        /// </summary>
        [Description("Top surface is lit.")]
        Top,

        /// <summary>
        /// Bottom surface is lit.
        /// </summary>
        [Description("Bottom surface is lit.")]
        Bottom
    }
}

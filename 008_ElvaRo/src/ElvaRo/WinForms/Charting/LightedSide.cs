using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Side which is being lit correctly.
    /// </summary>
    [Description("Side which is being lit correctly.")]
    public enum LightedSide
    {
        /// <summary>
        /// Front side is lit.
        /// </summary>
        [Description("Front side is lit.")]
        Front,

        /// <summary>
        /// Back side is lit.
        /// </summary>
        [Description("Back side is lit.")]
        Back
    }
}

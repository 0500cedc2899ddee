using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Line anti-aliasing type.
    /// </summary>
    [Description("Line anti-aliasing type.")]
    public enum LineAntiAliasingType
    {
        /// <summary>
        /// Normal QLAA.
        /// </summary>
        QLAA,
       /// <summary>
        /// Alternative LAA.
        /// </summary>
        ALAA,
    }
}

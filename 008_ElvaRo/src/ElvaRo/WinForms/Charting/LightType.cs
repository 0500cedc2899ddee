// LightType: the WinForms chart's public members take this type; the core's one is internal.
using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Light type.
    /// </summary>
    [Description("Light type.")]
    public enum LightType
    {
        /// <summary>
        /// Directional with parallel light beams.
        /// </summary>
        [Description("Directional with parallel light beams.")]
        Directional,

        /// <summary>
        /// Point of light, like sun.
        /// </summary>
        [Description("Point of light, like sun.")]
        PointOfLight,
        DirectionalLight = Directional
    }
}

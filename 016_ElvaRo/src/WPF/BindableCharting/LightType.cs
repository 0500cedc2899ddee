// Joined from 018_ElvaRoWPFChartingMVVM/src/LightType.cs (this flavour holds no copy), adapted to ElvaRo.WPF.BindableCharting.
using System.ComponentModel;

namespace ElvaRo.WPF.BindableCharting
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
        PointOfLight
    }
}

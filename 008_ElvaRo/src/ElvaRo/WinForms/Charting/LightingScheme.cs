using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Predefined cameras for 3D view.
    /// </summary>
    [Description("Predefined cameras for 3D view.")]
    public enum LightingScheme
    {
        /// <summary>
        /// Default lighting scheme, with one point of light and one directional light from camera direction.
        /// </summary>
        [Description(@"Default lighting scheme, with one point of light and one directional light from camera direction.")]
        Default,

        /// <summary>
        ///Dark lighting scheme, with one point of light and one directional light from camera direction.
        /// </summary>
        [Description("Dark lighting scheme, with one point of light and one directional light from camera direction.")]
        DarkPointOfLightAndDirectionalFromCamera,

        /// <summary>
        /// One directional light from camera direction.
        /// </summary>
        [Description("One directional light from camera direction.")]
        DirectionalFromCamera,

        /// <summary>
        /// 3 point of lights, red, green, blue.
        /// </summary>
        [Description("3 point of lights, red, green, blue.")]
        DiscoRGB,

        /// <summary>
        /// 3 point of lights, cyan, magenta, yellow.
        /// </summary>
        [Description("3 point of lights, cyan, magenta, yellow.")]
        DiscoCMY,
    }
}

using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Enhanced anti-aliasing.
    /// </summary>
    [Description("Enhanced anti-aliasing. Anti-aliasing is made in GPU shader.")]
    public enum EnhancedAntiAliasing
    {
        /// <summary>
        /// Use enhanced anti-aliasing. 
        /// </summary>
        [Description("Use enhanced anti-aliasing.  ")]
        On,

        /// <summary>
        /// Use only if anti-aliasing is not supported in hardware.
        /// </summary>
        [Description("Use only if anti-aliasing is not supported in hardware.")]
        IfNotSupportedByHardware,
        /// <summary>
        /// Don't use enhanced anti-aliasing. Anti-aliasing in 
        /// hardware is used, if it's supported and enabled in object's
        /// settings.
        /// </summary>
        [Description("Don't use enhanced anti-aliasing. Anti-aliasing in hardware is used, if it's supported and enabled in object's settings.")]
        Off
    }
}

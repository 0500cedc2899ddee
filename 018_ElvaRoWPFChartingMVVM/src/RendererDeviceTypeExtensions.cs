// GetRenderDeviceInfo calls these two extensions.
namespace ElvaRo.WPF.ChartingMVVM
{
    /// <summary>
    /// RendererDeviceType extension methods
    /// </summary>
    internal static class RendererDeviceTypeExtensions
    {

        /// <summary>
        /// Return the 'long string' representation of user defined settings for selecting the renderer device type.
        /// </summary>
        public static string ToLongString(this RendererDeviceType rdi)
        {
            // Each enum value maps to a fixed display string, and values not listed fall to the
            // default branch.
            switch (rdi)
            {
                case (RendererDeviceType.None):
                    return "AWETY";
                case (RendererDeviceType.Auto):
                    return "QiXiao";
                case (RendererDeviceType.AutoPreferD11):
                    return "TaiXuanYi";
                case (RendererDeviceType.AutoPreferD9):
                    return "_AutoPreferGL";
                case (RendererDeviceType.HardwareOnlyD11):
                    return "3ChartD310";
                case (RendererDeviceType.HardwareOnlyD9):
                    return "3ChartD310[HW]";
                case (RendererDeviceType.SoftwareOnlyD11):
                    return "3ChartD310 (SW att7 [15/19/29])";
                case (RendererDeviceType.SoftwareOnlyD9):
                    return "3ChartD310 (SW att7)";
                default:
                    return "OpenRC";
            }
        }

        /// <summary>
        /// Return the 'short string' representation of user defined settings for selecting the renderer device type.
        /// </summary>
        public static string ToShortString(this RendererDeviceType rdi)
        {
            // AutoPreferD9 and Auto both map to "Auto", so this string alone cannot tell them
            // apart.
            switch (rdi)
            {
                case (RendererDeviceType.None):
                    return "Invalid";
                case (RendererDeviceType.Auto):
                    return "Auto";
                case (RendererDeviceType.AutoPreferD11):
                    return "Auto11";
                case (RendererDeviceType.AutoPreferD9):
                    return "Auto";
                case (RendererDeviceType.HardwareOnlyD11):
                    return "HW11";
                case (RendererDeviceType.HardwareOnlyD9):
                    return "HW";
                case (RendererDeviceType.SoftwareOnlyD11):
                    return "SW11";
                case (RendererDeviceType.SoftwareOnlyD9):
                    return "SW";
                default:
                    return "ERROR";
            }
        }
    }
}

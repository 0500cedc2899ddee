using ElvaRo.RenderingDefinitions;
using System.ComponentModel;

namespace ElvaRo.RenderingDefinitions
{
    [Description("Rendering device type.")]
    internal enum RendererDeviceType
    {
        /// <summary>
        /// Members pair a Direct3D version with hardware or software device creation.
        /// </summary>
        HardwareOnlyD9 = 0,
        SoftwareOnlyD9 = 1,
        HardwareOnlyD11 = 2,
        SoftwareOnlyD11 = 3,
        /// <summary>
        /// No device created yet.
        /// </summary>
        NONE = -1,

        // Names the engines use.
        DX11 = HardwareOnlyD11,
        DX11_WARP = SoftwareOnlyD11,
        Hardware = HardwareOnlyD9
    }
}

// DeviceTypeIsForcingCreation(requested type, current type), which LanneRen.BarsAndTouch InitializeRenderingDevice calls.
using System;

namespace ElvaRo.WPF.ChartingMVVM
{
    public sealed partial class LightningChart
    {
        internal static bool DeviceTypeIsForcingCreation(RendererDeviceType src, RendererDeviceType devicetype)
        {
            switch (src)
            {
                // None and the Auto types all act as wildcards that accept any real device type except
                // None itself. The explicit device types only match themselves.
                case RendererDeviceType.None:
                case RendererDeviceType.Auto:
                case RendererDeviceType.AutoPreferD9:
                case RendererDeviceType.AutoPreferD11:
                    return devicetype != RendererDeviceType.None;
                case RendererDeviceType.HardwareOnlyD9:
                case RendererDeviceType.SoftwareOnlyD9:
                case RendererDeviceType.HardwareOnlyD11:
                case RendererDeviceType.SoftwareOnlyD11:
                    return devicetype == src;
                default:
                    throw new ArgumentException("Unrecognized RendererDeviceType.");
            }
        }
    }
}

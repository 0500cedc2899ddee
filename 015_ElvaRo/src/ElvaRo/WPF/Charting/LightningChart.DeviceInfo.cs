// GetRenderDeviceInfo/GetRenderDeviceInfoFromEngine and RendererDeviceTypeExtensions: ExceptionInfo, LanneRen_Legacy_WPF_CS
// (debug text) and the RenderingEngineChanged event call GetRenderDeviceInfo. rbjah tells whether the process is DPI aware;
// the engine's own MaxAntiAliasLevel() gives the anti-alias limit.
using ElvaRo.RenderingEngine;
using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;

namespace ElvaRo.WPF.Charting
{
    public sealed partial class LightningChart
    {
        private RenderDeviceInfo GetRenderDeviceInfoFromEngine()
        {
            ElvaRo.RenderingDefinitions.RenderDeviceInfo info = m_rd.GetRenderDeviceInfo();
            return new RenderDeviceInfo()
            {
                AntiAliasingSupported = info.AntiAliasingSupported,
                Created = info.Created,
                Description = info.Description,
                FastVertexFormat = info.FastVertexFormat,
                HardwareVertexProcessing = info.HardwareVertexProcessing,
                IndexBufferMaxSize = info.IndexBufferMaxSize,
                IndexBuffers32Bit = info.IndexBuffers32Bit,
                PureDevice = info.PureDevice,
                ShaderModel3 = info.ShaderModel3,
                TextureMaxHeight = info.TextureMaxHeight,
                TextureMaxWidth = info.TextureMaxWidth,
                TexturesSizesNonPowerOf2 = info.TexturesSizesNonPowerOf2,
                VendorID = info.VendorID,
                RenderDeviceFeatureLevel = (DXFeatureLevel)info.RenderDeviceFeatureLevel,
                D2Dv11Supported = info.D2Dv11Supported,
                D3DImageUsed = info.D3DImageUsed,
                Memory = info.Memory,
                AllGPUs = info.AllGPUs,
                ActiveObjects = info.ActiveObjects
            };
        }

        /// <summary>
        /// Gets the render device info: the engine's device details while an engine exists, and the chart's
        /// anti-aliasing level, device type and DPI settings.
        /// </summary>
        public RenderDeviceInfo GetRenderDeviceInfo()
        {
            RenderDeviceInfo info = new RenderDeviceInfo();

            if (m_rd != null)
            {
                info = GetRenderDeviceInfoFromEngine();
                info.MaxAntiAliasLevel = m_rd.MaxAntiAliasLevel();
            }

            info.RendererDeviceType = m_currentDeviceType;
            info.EngineName = info.RendererDeviceType.ToLongString();
            info.EngineNameShort = info.RendererDeviceType.ToShortString();
            info.DpiAware = rbjah;
            info.DpiXFactor = DpiHelper.DpiXFactor;
            info.DpiYFactor = DpiHelper.DpiYFactor;
            info.DpiX = (int)(DpiHelper.SystemDPIReal.X);
            info.DpiY = (int)(DpiHelper.SystemDPIReal.Y);

            return info;
        }
    }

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

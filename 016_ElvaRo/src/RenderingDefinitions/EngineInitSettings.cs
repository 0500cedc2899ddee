/*
 * Gathers the engine start-up options: anti-aliasing factor, vsync, device type, DPI scaling, font
 * quality, GPU preference, Direct2D and headless flags, size and a parent window handle.
 */
using System;

namespace ElvaRo.RenderingDefinitions
{
    internal struct EngineInitSettings
    {
        public uint antiAliasFactor;
        public bool waitForVSync;
        public bool forceDeviceCreateOnResize;
        /// <summary>
        /// Serializers that honor NonSerialized skip the four fields marked with it.
        /// </summary>
        [NonSerialized]
        public DeviceType deviceType;
        public bool designMode;
        public bool wpfControl;
        [NonSerialized]
        public SizeFloat sizeDPIFactor;
        public bool DpiAware;
        [NonSerialized]
        public FontsRenderingQuality fontQuality;
        [NonSerialized]
        public ElvaRo.WPF.BindableCharting.GPUPreference gpuPreference;
        public bool D2DEnabled;
        public bool HeadlessMode;
        public double Width;
        public double Height;
        public IntPtr ParentHandle;
    }
}

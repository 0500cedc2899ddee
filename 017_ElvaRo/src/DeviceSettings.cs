/// <summary>
/// Plain settings record for a rendering device: sample count, hardware, vsync, DPI and native
/// window handle. Rotation, Size, Placement and GpuPreference carry NonSerialized, so serializers
/// that honor that attribute skip them.
/// </summary>
internal struct DeviceSettings
{
    public uint SampleCount;
    public bool IsHardware;
    public bool VSync;
    [System.NonSerialized]
    public RotationDirection Rotation;
    public bool UseMultisampling;
    public bool UseDepthBuffer;
    [System.NonSerialized]
    public ElvaRo.RenderingDefinitions.SizeFloat Size;
    public bool IsInitialized;
    [System.NonSerialized]
    public HorizontalPlacement Placement;
    [System.NonSerialized]
    public ElvaRo.WPF.ChartingMVVM.GPUPreference GpuPreference;
    public bool AllowFallback;
    public bool IsDebug;
    public double DpiX;
    public double DpiY;
    public nint WindowHandle;
}

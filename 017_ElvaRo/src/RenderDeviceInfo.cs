using System.ComponentModel;

/// <summary>
///   Render device info structure.
/// </summary>
[Description("Render device info structure.")]
internal struct RenderDeviceInfo {
    /// <summary>
    ///   Is the device created. If false, the other fields of this structure are not
    ///   valid.
    /// </summary>
    [Description("Is the device created. If false, the other fields of this structure are not valid.")]
    public bool DeviceCreated;
    /// <summary>
    ///   True if Optimal pure device mode is supported.
    /// </summary>
    [Description("True if optimal pure device mode is supported.")]
    public bool PureDeviceSupported;
    /// <summary>
    ///   True if your graphics adapter supports fast vertex format.
    /// </summary>
    [Description("True if your graphics adapter supports fast vertex format.")]
    public bool FastVertexFormatSupported;
    /// <summary>
    ///   True if your graphics adapter supports vertex processing in hardware (GPU).
    /// </summary>
    [Description("True if your graphics adapter supports vertex processing in hardware (GPU).")]
    public bool HardwareVertexProcessingSupported;
    /// <summary>
    ///   True if anti-aliasing is supported.
    /// </summary>
    [Description("True if anti-aliasing is supported.")]
    public bool AntiAliasingSupported;
    /// <summary>
    ///   True if anti-aliasing is supported.
    /// </summary>
    [Description("True if anti-aliasing is supported.")]
    public bool SceneAntiAliasingSupported;
    /// <summary>
    ///   True 32-bit index buffers are supported
    /// </summary>
    [Description("True 32-bit index buffers are supported")]
    public bool Index32Supported;
    /// <summary>
    ///   Max index buffer size
    /// </summary>
    [Description("Max index buffer size.")]
    public int MaxIndexBufferSize;
    /// <summary>
    ///   Adapter Description.
    /// </summary>
    [Description("Adapter Description.")]
    public string AdapterDescription;
    /// <summary>
    ///   GPU chip manufacturer ID.
    /// </summary>
    [Description("GPU chip manufacturer ID.")]
    public int VendorId;
    /// <summary>
    /// Limited support for textures which size is not power of two.
    /// </summary>
    [Description("Limited support for textures which size is not power of two.")]
    public bool NonPowerOfTwoTexturesSupported;
    /// <summary>
    ///   Maximum texture width
    /// </summary>
    [Description("Maximum texture width")]
    public int MaxTextureWidth;
    /// <summary>
    ///   Maximum texture height
    /// </summary>
    [Description("Maximum texture height")]
    public int MaxTextureHeight;
    /// <summary>
    ///   DX Feature level of the current device.
    /// </summary>
    [Category("Chart")]
    [Description("DX Feature level of the current device.")]
    public ElvaRo.RenderingDefinitions.DXFeatureLevel FeatureLevel;
    /// <summary>
    ///   True if anti-aliasing is supported.
    /// </summary>
    [Description("True if anti-aliasing is supported.")]
    public bool TextureAntiAliasingSupported;
    /// <summary>
    ///   True if D3DImage was used in drawing of the last frame.
    /// </summary>
    [Description("True if D3DImage was used in drawing of the last frame.")]
    public bool D3DImageUsed;
    /// <summary>
    ///   Memory in the graphics card if information is available
    /// </summary>
    [Description("Memory in the graphics card (if information is available).")]
    public long VideoMemory;
    /// <summary>
    /// Free-text driver details shown in ToString.
    /// </summary>
    public string DriverInfo;
    public string ExtraInfo;
    /// <summary>
    /// Builds a multi-line style summary of every capability flag, with each boolean mapped to one
    /// of two fixed strings.
    /// </summary>
    public override string ToString() {
        string Result = oewed.ehclu(175) + AdapterDescription + oewed.ehclu(157);
        // The vendor id is formatted with a format string, not as a plain decimal.
        Result += oewed.ehclu(159) + VendorId.ToString(oewed.ehclu(140));
        if (DeviceCreated) {
            Result += oewed.ehclu(239);
        } else {
            Result += oewed.ehclu(211);
        }
        if (PureDeviceSupported) {
            Result += oewed.ehclu(308);
        } else {
            Result += oewed.ehclu(294);
        }
        if (FastVertexFormatSupported) {
            Result += oewed.ehclu(273);
        } else {
            Result += oewed.ehclu(376);
        }
        if (HardwareVertexProcessingSupported) {
            Result += oewed.ehclu(352);
        } else {
            Result += oewed.ehclu(323);
        }
        if (AntiAliasingSupported) {
            Result += oewed.ehclu(419);
        } else {
            Result += oewed.ehclu(399);
        }
        if (SceneAntiAliasingSupported) {
            Result += oewed.ehclu(504);
        } else {
            Result += oewed.ehclu(487);
        }
        if (Index32Supported) {
            Result += oewed.ehclu(467);
        } else {
            Result += oewed.ehclu(1592);
        }
        if (NonPowerOfTwoTexturesSupported) {
            Result += oewed.ehclu(1569);
        } else {
            Result += oewed.ehclu(1661);
        }
        Result += oewed.ehclu(1624) + FeatureLevel.ToString();
        Result += oewed.ehclu(1725);
        if (D3DImageUsed) {
            Result += oewed.ehclu(1698);
        } else {
            Result += oewed.ehclu(1697);
        }
        Result += oewed.ehclu(1694) + MaxTextureWidth.ToString() + oewed.ehclu(140) + MaxTextureHeight.ToString();
        // Video memory is listed only when it is positive, since zero or less means the size is
        // unknown.
        if (0 < VideoMemory) {
            Result += oewed.ehclu(1664) + VideoMemory.ToString();
        }
        // Driver and extra info are appended even when null. String concatenation treats null as
        // empty.
        Result += oewed.ehclu(1765) + DriverInfo;
        Result += oewed.ehclu(1747) + ExtraInfo;
        return Result;
    }
}

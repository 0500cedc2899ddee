using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Globalization;

namespace ElvaRo.WinForms.Charting
{
  /// <summary>
  /// Render device info structure.
  /// </summary>
  [Description("Render device info structure.")]
  public struct RenderDeviceInfo
  {
    /// <summary>
    /// Is the device created. If false, the other fields of this structure are not valid.
    /// </summary>
    [Description("Is the device created. If false, the other fields of this structure are not valid.")]
    public bool Created;

    /// <summary>
    /// Anti Alias Level.
    /// </summary>
    [Description("Anti Alias Level.")]
    public Lazy<uint> MaxAntiAliasLevel;

    /// <summary>
    /// True if optimal pure device mode is supported.
    /// </summary>
    [Description("True if optimal pure device mode is supported.")]
    public bool PureDevice;

    /// <summary>
    /// True if your graphics adapter supports fast vertex format.
    /// </summary>
    [Description("True if your graphics adapter supports fast vertex format.")]
    public bool FastVertexFormat;

    /// <summary>
    /// True if your graphics adapter supports vertex processing in hardware (GPU).
    /// </summary>
    [Description("True if your graphics adapter supports vertex processing in hardware (GPU).")]
    public bool HardwareVertexProcessing;

    /// <summary>
    /// True if anti-aliasing is supported.
    /// </summary>
    [Description("True if anti-aliasing is supported.")]
    public bool AntiAliasingSupported;

    /// <summary>
    /// True if shader model 3 is supported.
    /// </summary>
    [Description("True if shader model 3 is supported.")]
    public bool ShaderModel3;

    /// <summary>
    /// True 32-bit index buffers are supported.
    /// </summary>
    [Description("True 32-bit index buffers are supported.")]
    public bool IndexBuffers32Bit;

    /// <summary>
    /// Maximum index buffer size.
    /// </summary>
    [Description("Maximum index buffer size.")]
    public int IndexBufferMaxSize;

    /// <summary>
    /// Adapter Description.
    /// </summary>
    [Description("Adapter Description.")]
    public string Description;

    /// <summary>
    /// GPU chip manufacturer ID.
    /// </summary>
    [Description("GPU chip manufacturer ID.")]
    public int VendorID;

    /// <summary>
    /// Limited support for textures which size is not power of two.
    /// </summary>
    [Description("Limited support for textures which size is not power of two.")]
    public bool TexturesSizesNonPowerOf2;

    /// <summary>
    /// Maximum texture width.
    /// </summary>
    [Description("Maximum texture width.")]
    public int TextureMaxWidth;

    /// <summary>
    /// Maximum texture height.
    /// </summary>
    [Description("Maximum texture height.")]
    public int TextureMaxHeight;

    /// <summary>
    /// DX Feature level of the current device.
    /// </summary>
    [Category("Chart")]
    [Description("DX Feature level of the current device.")]
    public DXFeatureLevel RenderDeviceFeatureLevel;

    /// <summary>
    /// Current renderer device type.
    /// </summary>
    [Category("Chart")]
    [Description("Current renderer device type.")]
    public RendererDeviceType RendererDeviceType;

    /// <summary>
    /// Name of the renderer device type.
    /// </summary>
    [Category("Chart")]
    [Description("Name of the renderer device type.")]
    public string EngineName;

    /// <summary>
    /// Short name of the renderer device type.
    /// </summary>
    [Category("Chart")]
    [Description("Short name of the renderer device type.")]
    public string EngineNameShort;

    /// <summary>
    /// True if D2D v.1.1 is supported.
    /// </summary>
    [Description("True if D2D v.1.1 is supported.")]
    public bool D2Dv11Supported;

    /// <summary>
    /// True if D3DImage was used in drawing of the last frame.
    /// </summary>
    [Description("True if D3DImage was used in drawing of the last frame.")]
    public bool D3DImageUsed;

    /// <summary>
    /// True if software is DPI aware.
    /// </summary>
    [Description("True if software is DPI aware.")]
    public bool DpiAware;

    /// <summary>
    /// DPI Factor in X direction.
    /// </summary>
    [Description("DPI Factor in X direction.")]
    public float DpiXFactor;

    /// <summary>
    /// DPI Factor in Y direction.
    /// </summary>
    [Description("DPI Factor in Y direction.")]
    public float DpiYFactor;

    /// <summary>
    /// DPI in X direction.
    /// </summary>
    [Description("DPI in X direction.")]
    public int DpiX;

    /// <summary>
    /// DPI in Y direction.
    /// </summary>
    [Description("DPI in Y direction.")]
    public int DpiY;

    /// <summary>
    /// Memory in the graphics card (if information is available).
    /// </summary>
    [Description("Memory in the graphics card (if information is available).")]
    public long Memory;

    public string AllGPUs;
    public string ActiveObjects;

    /// <summary>
    /// The output depends on Created. When it is false, only the DPI details are printed, since the
    /// other fields are not valid.
    /// </summary>
    public override string ToString()
    {
      string str;

      if (Created)
      {
        str  = "GPU: " + Description + "\r\n";
        str += "Engine: " + EngineName;
        str += "\r\nDX Level: " + RenderDeviceFeatureLevel.ToString();
        // Reading Value runs the lazy initializer the first time. A null Lazy skips the line.
        if (MaxAntiAliasLevel != null) { str += "\r\nMax MSAA level setting: " + MaxAntiAliasLevel.Value.ToString(); }
        // VendorID is printed in uppercase hexadecimal, so 4318 prints as 10DE.
        str += "\r\nVendorID:  " + VendorID.ToString("X");
        if (Created) { str += "\r\nTest ok"; }
        if (PureDevice) { str += "\r\nPure device ok"; } else { str += "\r\nPure device test failed"; }
        if (FastVertexFormat) { str += "\r\nFast vertex format ok"; } else { str += "\r\nFast vertex format failed"; }
        if (HardwareVertexProcessing) { str += "\r\nHW vertex processing ok"; } else { str += "\r\nHW vertex processing failed"; }
        if (AntiAliasingSupported) { str += "\r\nAnti-aliasing ok"; } else { str += "\r\nAnti-aliasing failed"; }
        if (ShaderModel3) { str += "\r\nShader Model 3 ok"; } else { str += "\r\nShader Model 3 failed"; }
        if (IndexBuffers32Bit) { str += "\r\n32-bit indexes ok"; } else { str += "\r\n32-bit indexes failed"; }
        str += "\r\nDirect2D v1.1 Support: " + (D2Dv11Supported ? "Yes" : "No");
        if (TexturesSizesNonPowerOf2) { str += "\r\nNon-power-of-2 sizes ok"; } else { str += "\r\nNon-power-of-2 sizes failed"; }
        str += "\r\nD3DImage Used: " + (D3DImageUsed ? "Yes" : "No");
        str += "\r\nTexture size MAX: " + TextureMaxWidth.ToString() + " x " + TextureMaxHeight.ToString();
        str += "\r\nDPI Aware: " + DpiAware.ToString();
        // The factors are printed as percentages: a factor of 1.25 prints as 125.00% (the decimal
        // separator follows the current culture).
        str += ". DPI X: " + DpiX.ToString() + ", X factor: " + (DpiXFactor * 100.0f).ToString("F2") + "%" + ", DPI Y: " + DpiY.ToString() + ", Y factor: " + (DpiYFactor * 100.0f).ToString("F2") + "%" + "\r\n";
        // Integer division from bytes to whole megabytes: 4294967296 gives 4096 MB. Zero or
        // negative memory leaves the line out.
        if (0 < Memory) { str += "Video Memory: " + (Memory / 1024 / 1024).ToString(CultureInfo.InvariantCulture) + " MB" + "\r\n"; }

        str += "All GPUs:\n" + AllGPUs;
        str += "\nActive objects:\n" + ActiveObjects;

        return str;
      }
      else
      {
        // Only DPI details are reported, since device fields are not valid without a created
        // device.
        str  = "No suitable device found.\r\n";
        str += "\r\nDPI Aware: " + DpiAware.ToString();
        str += ". DPI X: " + DpiX.ToString() + ", X factor: " + (DpiXFactor * 100.0f).ToString("F2") + "%" + ", DPI Y: " + DpiY.ToString() + ", Y factor: " + (DpiYFactor * 100.0f).ToString("F2") + "%" + "\r\n";
        return str;
      }
    }
  }
 
  /// <summary>
  /// Rendering settings.
  /// </summary>
  [Description("Rendering settings.")]
  public class RenderingSettings
  {
    /// <summary>
    /// Anti-aliasing level.
    /// </summary>
    [Description("Anti-aliasing level.")]
    public uint AntiAliasLevel = 4;

    public LanneRen.ChartMessageHandler ChartMessageDelegate;
    public RendererDeviceType DeviceType;

    /// <summary>
    /// Wait for next refresh, V-Sync.
    /// </summary>
    [Description("Wait for next refresh, V-Sync.")]
    public bool WaitforVSync = true;

    public bool D2DEnabled = true;

    /// <summary>
    /// Headless mode which does not require a User-Interface.
    /// </summary>
    public bool HeadlessMode = false;
  }
}

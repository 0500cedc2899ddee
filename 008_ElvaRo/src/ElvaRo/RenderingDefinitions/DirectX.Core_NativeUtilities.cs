/*
 * Holds a snapshot of a render device's capabilities and adapter details, and turns it into one
 * readable report through ToString. The fields are plain public values filled by other code, and
 * only DeviceCreated says whether the rest are meaningful. ToString appends one labelled entry per
 * field in a fixed order. Every label and every yes/no text is fetched from gtbbp.ljpln by number,
 * so the report's wording lives in that lookup and not here.
 */
using System;
using System.ComponentModel;



using System.Runtime.CompilerServices;
using System.Windows;



using Direct3D = SharpDX.Direct3D9;
using Mathematics = SharpDX.Mathematics;
using Diagnostics = SharpDX.Diagnostics;
using SharpDX.DXGI;
using SharpDX.Direct3D11;
using SharpDX;
using ElvaRo.RenderingDefinitions;
using System.CodeDom.Compiler;

namespace ElvaRo.RenderingDefinitions
{
    [Description("Render device info structure.")]
    internal struct DeviceDiagnoseInfo
    {
        #region Fields
        /// <summary>
        /// Is the device created. If false, the other fields of this structure are not valid.
        /// </summary>
        [Description("Is the device created. If false, the other fields of this structure are not valid.")]
        public bool DeviceCreated;

        /// <summary>
        /// True if optimal pure device mode is supported.
        /// </summary>
        [Description("True if optimal pure device mode is supported.")]
        public bool PureDeviceSupported;

        /// <summary>
        /// True if your graphics adapter supports fast vertex format.
        /// </summary>
        [Description("True if your graphics adapter supports fast vertex format.")]
        public bool FVFSupported;

        /// <summary>
        /// True if your graphics adapter supports vertex processing in hardware (GPU).
        /// </summary>
        [Description("True if your graphics adapter supports vertex processing in hardware (GPU).")]
        public bool HardwareVPSupported;

        /// <summary>
        /// True if anti-aliasing is supported.
        /// </summary>
        [Description("True if anti-aliasing is supported.")]
        public bool AntiAliasingSupported;

        /// <summary>
        /// True if anti-aliasing is supported.
        /// </summary>
        [Description("True if anti-aliasing is supported.")]
        public bool AntiAliasingAvailable;

        /// <summary>
        /// True 32-bit index buffers are supported
        /// </summary>
        [Description("True 32-bit index buffers are supported")]
        public bool Index32BitSupported;

        /// <summary>
        /// Max index buffer size.
        /// </summary>
        [Description("Max index buffer size.")]
        public int MaxIndexSize;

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
        public bool NonPow2TexturesLimited;

        /// <summary>
        /// Maximum texture width
        /// </summary>
        [Description("Maximum texture width")]
        public int MaxTextureWidth;

        /// <summary>
        /// Maximum texture height
        /// </summary>
        [Description("Maximum texture height")]
        public int MaxTextureHeight;

        /// <summary>
        /// DX Feature level of the current device.
        /// </summary>
        [Category("Chart"), DescriptionAttribute("DX Feature level of the current device.")]
        public ElvaRo.RenderingDefinitions.DXFeatureLevel FeatureLevel;

        /// <summary>
        /// True if anti-aliasing is supported.
        /// </summary>
        [Description("True if anti-aliasing is supported.")]
        public bool AntiAliasing;

        /// <summary>
        /// True if D3DImage was used in drawing of the last frame.
        /// </summary>
        [Description("True if D3DImage was used in drawing of the last frame.")]
        public bool UsingD3DImage;

        /// <summary>
        /// Memory in the graphics card (if information is available).
        /// </summary>
        [Description("Memory in the graphics card (if information is available).")]
        public long MemorySize;

        /// <summary>
        /// Adapter name and driver version, appended at the end of the report as they are. String
        /// concatenation treats a null value as empty text.
        /// </summary>
        public string GPUName;
        public string DriverVersion;
        #endregion

        #region Methods
        /// <summary>
        /// Builds the report by plain string concatenation. The description and vendor come first,
        /// then one entry per capability flag, then the feature level, D3DImage use, texture
        /// limits, an optional memory size, and finally the GPU name and driver version.
        /// </summary>
        public override string ToString()
        {
            string dxdiagnoseresult = gtbbp.ljpln(24553) + this.Description + gtbbp.ljpln(24539);
            // VendorID is formatted with a format string fetched from the lookup rather than
            // written as a literal.
            dxdiagnoseresult += gtbbp.ljpln(24537) + this.VendorID.ToString(gtbbp.ljpln(24520));

            // From here on, each capability flag contributes exactly one of two fixed texts. The
            // report therefore always has the same number of capability entries, whatever the flag
            // values are.
            if (this.DeviceCreated)
                dxdiagnoseresult += gtbbp.ljpln(24382);
            else
                dxdiagnoseresult += gtbbp.ljpln(24346);

            if (this.PureDeviceSupported)
                dxdiagnoseresult += gtbbp.ljpln(24433);
            else
                dxdiagnoseresult += gtbbp.ljpln(24423);

            if (this.FVFSupported)
                dxdiagnoseresult += gtbbp.ljpln(24404);
            else
                dxdiagnoseresult += gtbbp.ljpln(24397);

            if (this.HardwareVPSupported)
                dxdiagnoseresult += gtbbp.ljpln(24210);
            else
                dxdiagnoseresult += gtbbp.ljpln(24311);

            if (this.AntiAliasingSupported)
                dxdiagnoseresult += gtbbp.ljpln(24280);
            else
                dxdiagnoseresult += gtbbp.ljpln(24268);

            if (this.AntiAliasingAvailable)
                dxdiagnoseresult += gtbbp.ljpln(24099);
            else
                dxdiagnoseresult += gtbbp.ljpln(24084);

            if (this.Index32BitSupported)
                dxdiagnoseresult += gtbbp.ljpln(24072);
            else
                dxdiagnoseresult += gtbbp.ljpln(24163);

            if (this.NonPow2TexturesLimited)
                dxdiagnoseresult += gtbbp.ljpln(24154);
            else
                dxdiagnoseresult += gtbbp.ljpln(25022);

            // The enum's own ToString prints the member name, or the number when the value is not
            // a defined member.
            dxdiagnoseresult += gtbbp.ljpln(24963) + this.FeatureLevel.ToString();
            // Adds a label, then one of two lookup texts depending on whether D3DImage was used
            // for the last frame.
            dxdiagnoseresult += gtbbp.ljpln(24890) + (this.UsingD3DImage ? gtbbp.ljpln(24933) : gtbbp.ljpln(24854));
            // Width and height are joined by a separator fetched from the lookup.
            dxdiagnoseresult += gtbbp.ljpln(24937) + this.MaxTextureWidth.ToString() + gtbbp.ljpln(24520) + this.MaxTextureHeight.ToString();

            // Memory is reported only when positive, so a size left at 0 because no information
            // was available is omitted.
            if (0L < this.MemorySize)
                dxdiagnoseresult += gtbbp.ljpln(24903) + this.MemorySize.ToString();

            dxdiagnoseresult += gtbbp.ljpln(24748) + this.GPUName;
            dxdiagnoseresult += gtbbp.ljpln(24710) + this.DriverVersion;

            return dxdiagnoseresult;
        }
        #endregion
    }
}

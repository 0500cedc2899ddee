/*
 * Records what the created graphics device supports, such as pure device mode, vertex processing,
 * anti-aliasing, 32-bit indices, texture limits, feature level, video memory and driver data.
 * ToString turns the fields into one report by joining the field values with strings fetched from
 * tawgm.rbqwg by integer key.
 */
using System;
using System.ComponentModel;
using ElvaRo.RenderingDefinitions;

namespace LightningChart.WPF.Charting.ChartControls
{
	[Description("Render device info structure.")]
	internal struct RenderDeviceInfo
	{
		[Description("Is the device created. If false, the other fields of this structure are not valid.")]
		public bool DeviceCreated;

		[Description("True if optimal pure device mode is supported.")]
		public bool PureDeviceSupported;

		[Description("True if your graphics adapter supports fast vertex format.")]
		public bool FastVertexFormatSupported;

		[Description("True if your graphics adapter supports vertex processing in hardware (GPU).")]
		public bool HardwareVertexProcessing;

		[Description("True if anti-aliasing is supported.")]
		public bool AntialiasingSupported;

		[Description("True if anti-aliasing is supported.")]
		public bool AntialiasingSupported2;

		[Description("True 32-bit index buffers are supported")]
		public bool Index32BitSupported;

		[Description("Max index buffer size.")]
		public int MaxIndexBufferSize;

		[Description("Adapter Description.")]
		public string AdapterDescription;

		[Description("GPU chip manufacturer ID.")]
		public int VendorId;

		[Description("Limited support for textures which size is not power of two.")]
		public bool NonPowerOfTwoTextures;

		[Description("Maximum texture width")]
		public int MaxTextureWidth;

		[Description("Maximum texture height")]
		public int MaxTextureHeight;

		[Category("Chart")]
		[Description("DX Feature level of the current device.")]
		public DXFeatureLevel FeatureLevel;

		/// <summary>
		/// This flag is not included in the ToString report, unlike the other two anti-aliasing
		/// flags.
		/// </summary>
		[Description("True if anti-aliasing is supported.")]
		public bool AntialiasingSupported3;

		[Description("True if D3DImage was used in drawing of the last frame.")]
		public bool D3DImageUsed;

		[Description("Memory in the graphics card (if information is available).")]
		public long VideoMemory;

		public string DriverFileName;

		public string DriverVersion;

		/// <summary>
		/// The text is built by repeated concatenation. A null AdapterDescription, DriverFileName
		/// or DriverVersion adds nothing, since C# treats null as empty when concatenating strings.
		/// </summary>
		public override string ToString()
		{
			string text = tawgm.rbqwg(3873) + AdapterDescription + tawgm.rbqwg(3799);
			// The key 3776 supplies the format string for VendorId and is reused below as the
			// separator between texture width and height.
			text = text + tawgm.rbqwg(3793) + VendorId.ToString(tawgm.rbqwg(3776));
			// Each boolean flag picks one of two fetched strings, so the report shows a value in
			// both the true and the false case.
			if (DeviceCreated)
			{
				text += tawgm.rbqwg(3778);
			}
			else
			{
				text += tawgm.rbqwg(3814);
			}
			if (PureDeviceSupported)
			{
				text += tawgm.rbqwg(3737);
			}
			else
			{
				text += tawgm.rbqwg(3723);
			}
			if (FastVertexFormatSupported)
			{
				text += tawgm.rbqwg(3748);
			}
			else
			{
				text += tawgm.rbqwg(3677);
			}
			if (HardwareVertexProcessing)
			{
				text += tawgm.rbqwg(3701);
			}
			else
			{
				text += tawgm.rbqwg(3606);
			}
			if (AntialiasingSupported)
			{
				text += tawgm.rbqwg(3638);
			}
			else
			{
				text += tawgm.rbqwg(3536);
			}
			if (AntialiasingSupported2)
			{
				text += tawgm.rbqwg(3523);
			}
			else
			{
				text += tawgm.rbqwg(3576);
			}
			if (Index32BitSupported)
			{
				text += tawgm.rbqwg(3476);
			}
			else
			{
				text += tawgm.rbqwg(3459);
			}
			if (NonPowerOfTwoTextures)
			{
				text += tawgm.rbqwg(3514);
			}
			else
			{
				text += tawgm.rbqwg(3398);
			}
			// Enum ToString gives the member name, or the number when the value matches no member.
			text = text + tawgm.rbqwg(3427) + FeatureLevel.ToString();
			text = text + tawgm.rbqwg(3334) + (D3DImageUsed ? tawgm.rbqwg(3365) : tawgm.rbqwg(3386));
			text = text + tawgm.rbqwg(3361) + MaxTextureWidth.ToString() + tawgm.rbqwg(3776) + MaxTextureHeight.ToString();
			// Only positive values are written, so a video memory of zero or less is left out of
			// the report.
			if (0L < VideoMemory)
			{
				text = text + tawgm.rbqwg(3291) + VideoMemory.ToString();
			}
			text = text + tawgm.rbqwg(3326) + DriverFileName;
			text = text + tawgm.rbqwg(3220) + DriverVersion;
			return text;
		}
	}
}

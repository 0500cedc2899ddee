using ElvaRo.RenderingDefinitions;
using System;
using System.ComponentModel;

namespace ElvaRo.WPF.ChartingMVVM
{
	/// <summary>
	///  Render device info structure.
	/// </summary>
	[Description( "Render device info structure." ) ]
	public struct RenderDeviceInfo
	{
		/// <summary>
		///  Is the device created. If false, the other fields of this structure are not valid.
		/// </summary>
		[Description( "Is the device created. If false, the other fields of this structure are not valid." ) ]
		public bool Created;
		/// <summary>
		///  Anti Alias Level.
		/// </summary>
		[Description( "Anti Alias Level." ) ]
		public Lazy<uint> MaxAntiAliasLevel;
		/// <summary>
		///  True if optimal pure device mode is supported.
		/// </summary>
		[Description( "True if optimal pure device mode is supported." ) ]
		public bool PureDevice;
		/// <summary>
		///  True if your graphics adapter supports fast vertex format.
		/// </summary>
		[Description( "True if your graphics adapter supports fast vertex format." ) ]
		public bool FastVertexFormat;
		[Description( "True if your graphics adapter supports vertex processing in hardware (GPU)." ) ]
		public bool HardwareVertexProcessing;
		/// <summary>
		///  True if anti-aliasing is supported.
		/// </summary>
		[Description( "True if anti-aliasing is supported." ) ]
		public bool AntiAliasingSupported;
		/// <summary>
		///  True if shader model 3 is supported.
		/// </summary>
		[Description( "True if shader model 3 is supported." ) ]
		public bool ShaderModel3;
		/// <summary>
		///  True 32-bit index buffers are supported.
		/// </summary>
		[Description( "True 32-bit index buffers are supported." ) ]
		public bool IndexBuffers32Bit;
		/// <summary>
		///  Maximum index buffer size.
		/// </summary>
		[Description( "Maximum index buffer size." ) ]
		public int IndexBufferMaxSize;
		/// <summary>
		///  Adapter Description.
		/// </summary>
		[Description( "Adapter Description." ) ]
		public string Description;
		/// <summary>
		///  GPU chip manufacturer ID.
		/// </summary>
		[Description( "GPU chip manufacturer ID." ) ]
		public int VendorID;
		/// <summary>
		///  Limited support for textures which size is not power of two.
		/// </summary>
		[Description( "Limited support for textures which size is not power of two." ) ]
		public bool TexturesSizesNonPowerOf2;
		/// <summary>
		///  Maximum texture width.
		/// </summary>
		[Description( "Maximum texture width." ) ]
		public int TextureMaxWidth;
		/// <summary>
		///  Maximum texture height.
		/// </summary>
		[Description( "Maximum texture height." ) ]
		public int TextureMaxHeight;
		/// <summary>
		///  DX Feature level of the current device.
		/// </summary>
		[Category( "Chart" ) ]
		[Description( "DX Feature level of the current device." ) ]
		public DXFeatureLevel RenderDeviceFeatureLevel;
		/// <summary>
		///  Current renderer device type.
		/// </summary>
		[Category( "Chart" ) ]
		[Description( "Current renderer device type." ) ]
		public RendererDeviceType RendererDeviceType;
		/// <summary>
		///  Name of the renderer device type.
		/// </summary>
		[Category( "Chart" ) ]
		[Description( "Name of the renderer device type." ) ]
		public string EngineName;
		/// <summary>
		///  Short name of the renderer device type.
		/// </summary>
		[Category( "Chart" ) ]
		[Description( "Short name of the renderer device type." ) ]
		public string EngineNameShort;
		/// <summary>
		///  True if D2D v.1.1 is supported.
		/// </summary>
		[Description( "True if D2D v.1.1 is supported." ) ]
		public bool D2Dv11Supported;
		/// <summary>
		///  True if D3DImage was used in drawing of the last frame.
		/// </summary>
		[Description( "True if D3DImage was used in drawing of the last frame." ) ]
		public bool D3DImageUsed;

		[Description( "True if software is DPI aware." ) ]
		public bool DpiAware;
		[Description( "DPI Factor in X direction." ) ]
		public float DpiXFactor;
		[Description( "DPI Factor in Y direction." ) ]
		public float DpiYFactor;
		[Description( "DPI in X direction." ) ]
		public int DpiX;
		[Description( "DPI in Y direction." ) ]
		public int DpiY;


		/// <summary>
		///  Memory in the graphics card (if information is available).
		/// </summary>
		[Description( "Memory in the graphics card (if information is available)." ) ]
		public long Memory;

		/// <summary>
		/// Appended verbatim after "Adapters:" in ToString; a null value prints as nothing.
		/// </summary>
		public string AllGPUs;

		/// <summary>
		/// Appended verbatim after "Chart:" in ToString; a null value prints as nothing.
		/// </summary>
		public string ActiveObjects;

		/// <summary>
		/// Builds a multi-line report joined with \r\n. When Created is false, only the DPI values
		/// are reported, because the device fields are not valid then.
		/// </summary>
		public override string ToString( )
		{
			string s;
			if( Created )
			{
				// General Information
				s = "Device: " + Description + "\r\n";
				s += "Engine: " + EngineName;
				s += "\r\nFeature Level: " + RenderDeviceFeatureLevel.ToString( );
				// Null means no level is known. Reading Value runs the Lazy factory on its first
				// access, so building this report can trigger that work.
				if( this.MaxAntiAliasLevel != null ) s += "\r\nMax AA: " + this.MaxAntiAliasLevel.Value;
				// Uppercase hexadecimal without a prefix, so 255 prints as "FF".
				s += "\r\nVendor ID: " + VendorID.ToString( "X" );
				if( Created )
					s += "\r\nDevice exists: True";
				if( PureDevice )
					s += "\r\nPure Device: Yes";
				else
					s += "\r\nPure Device: No";
				if( FastVertexFormat )
					s += "\r\nFast Vertex IO: Yes";
				else
					s += "\r\nFast Vertex IO: No";
				if( HardwareVertexProcessing )
					s += "\r\nHardware Vertex Processing: Yes";
				else
					s += "\r\nHardware Vertex Processing: No";
				if( AntiAliasingSupported )
					s += "\r\nAnti-Aliasing: Yes";
				else
					s += "\r\nAnti-Aliasing: No";
				if( ShaderModel3 )
					s += "\r\nShader Model 3: Yes";
				else
					s += "\r\nShader Model 3: No res";
				if( IndexBuffers32Bit )
					s += "\r\n32-bit Index Buffers: Yes";
				else
					s += "\r\n32-bit Index Buffers: No";
				s += "\r\nD2D v1.1: " + ( D2Dv11Supported ? "Yes" : "No" );
				if( TexturesSizesNonPowerOf2 )
					s += "\r\nNPOT Textures: Yes";
				else
					s += "\r\nNPOT Textures: No";
				s += "\r\nD3DImage used: " + ( D3DImageUsed ? "Yes" : "No" );
				s += "\r\nMax Texture Size: " + TextureMaxWidth.ToString( ) + " x " + TextureMaxHeight.ToString( );
				s += "\r\nDpi Aware: " + DpiAware.ToString( );
				// Factors are scaled to percent, so 1.25 prints as "125.00". The format uses the
				// current culture, so the decimal separator can be a comma.
				s += "\r\nDpiX: " + DpiX.ToString( ) + " : " + ( DpiXFactor * 100.0f ).ToString( "0.00" )
					+ ", DpiY: " + DpiY.ToString( ) + " : " + ( DpiYFactor * 100.0f ).ToString( "0.00" ) + "\r\n";
				// Memory is treated as bytes and divided by 1024 * 1024 with integer division, so
				// 1,572,864 prints as 1 MB. A value of 0 or less leaves the line out; the 1024L
				// operands keep the arithmetic in long.
				if( 0 < Memory ) s += "\r\nGraphics Memory: " + ( Memory / ( 1024L * 1024L ) ).ToString( System.Globalization.CultureInfo.InvariantCulture ) + " MB";
				s += "\r\n\r\nAdapters: " + this.AllGPUs;
				s += "\r\nChart:\r\n" + this.ActiveObjects;
				return s;
			}

			// Device-less branch; it reports only the DPI values.
			s = "Engine does not exist.\r\n";
			s += "Engine exists: False";
			s += "\r\nDpi Aware: " + DpiAware.ToString( );
			s += "\r\nDpiX: " + DpiX.ToString( ) + " : " + ( DpiXFactor * 100.0f ).ToString( "0.00" )
				+ ", DpiY: " + DpiY.ToString( ) + " : " + ( DpiYFactor * 100.0f ).ToString( "0.00" ) + "\r\n";
			return s;
		}
	}

	/// <summary>
	///  Rendering settings.
	/// </summary>
	[Description( "Rendering settings." ) ]
	public class RenderingSettings
	{
		[Description( "Wait for next refresh, V-Sync." ) ]
		public bool WaitforVSync;
		/// <summary>
		/// Anti-aliasing defaults to level 4 and D2DEnabled to true. WaitforVSync and HeadlessMode
		/// default to false.
		/// </summary>
		[Description( "Anti-aliasing level." ) ]
		public uint AntiAliasLevel = 4;
		// Allow use of Direct2D
		public bool D2DEnabled = true;

		public LightningChart.ChartMessageHandler ChartMessageDelegate;

		public RendererDeviceType DeviceType;

		public bool HeadlessMode;
	}
}

/*
 * Holds the nested enums, structs and shared static values of the rendering engine base, a palette
 * copy helper, and a cache of square bitmaps and textures for drawing text. The cache is built
 * from the back buffer size as a ladder of sizes that halve at each step. GetOptimalToSize picks
 * the smallest size that fits a request and creates that entry's bitmap, engine texture and
 * drawing context the first time it is used. Dispose then frees every created resource and hands
 * textures back to the same engine that made them.
 */
using System;
using System.ComponentModel;

namespace ElvaRo.RenderingEngine
{
	using ElvaRo.RenderingDefinitions;
	using ElvaRo.WPF.BindableCharting;

	#region RenderingEngineBase
	/// <summary>
	/// Rendering engine for LightningChart.
	/// </summary>
	internal abstract partial class RenderingEngineBase : IRenderingEngine, IDisposable
	{
		/// <summary>
		/// Builds a new int array holding each ColorRD's Color in the same order. A null palette
		/// leaves the texture's current palette as it is, and an empty palette gives a zero-length
		/// array. The texture must not be null when a palette is given.
		/// </summary>
		internal void UpdatePalette(TextureUVBase texture, ColorRD[] palette)
		{
			if (palette != null)
			{
				texture.Palette = new int[palette.Length];
				for (int i = 0; i < palette.Length; i++)
				{
					texture.Palette[i] = palette[i].Color;
				}
			}
		}
		
		protected enum Vendor
		{
			IntelCorporation = 0x8086,
			Intel=0x8087,
			intel_SmLink = 0x1654
		}

		/// <summary>
		/// Read once when the type is initialized, so later changes to processor affinity are not
		/// seen.
		/// </summary>
		protected static int m_iCoreCount = Environment.ProcessorCount;
		/// <summary>
		/// Default value for minimum polygonized arc point count.
		/// </summary>
		protected readonly static int m_DefaultMinArcPointCount = 7;
		
		//internal enums:
		#region internal enum used by surface and polygon series only:
		/// <summary>
		/// Surface series fill style
		/// </summary>
		[Description("Surface series fill style")]
		internal enum SurfaceFillStyle
		{
			/// <summary>
			/// No fill.
			/// </summary>
			[Description("No fill.")]
			None,
			/// <summary>
			/// Coloring is made from surface data point array colors.
			/// </summary>
			[Description("Coloring is made from surface data point array colors.")]
			FromSurfacePoints,
			/// <summary>
			/// Single color tone applied over base color.
			/// </summary>
			[Description("Single color tone applied over base color.")]
			Toned,
			/// <summary>
			/// Paletted by Y (height), various colors set by the palette, applied over base color.
			/// </summary>
			[Description("Paletted by Y (height), various colors set by the palette, applied over base color.")]
			PalettedByY,
			/// <summary>
			/// Paletted by Value field, various colors set by the palette.
			/// </summary>
			[Description("Paletted by Value field, various colors set by the palette.")]
			PalettedByValue,
			/// <summary>
			/// Fill with bitmap.
			/// </summary>
			[Description("Fill with bitmap.")]
			Bitmap,

			// Names the engines use.
			SolidColor,
			/// <summary>
			/// These take the next implicit values, so SolidColor is 6 and Standard is 7, after
			/// Bitmap at 5.
			/// </summary>
			Standard
		}
		#endregion

		#region internal struct used by RenderDevice only:
		[Description("Array process info for a thread")]
		internal struct ArrayProcessThreadInfo
		{
			[Description("Start array index")]
			internal int StartIndex;
			[Description("Count to process within the array")]
			internal int Count;
		}
		/// <summary>
		/// This is a mutable static, so a change made anywhere applies to every engine instance.
		/// </summary>
		internal static int c_ParallelForMinCount = 1000000;
		#endregion

		#region Adapter blacklist
		protected struct AdapterBlacklistInfo
		{
			internal int VendorID;
			internal int ProductID;
			internal string RuleDescription;

			/// <summary>
			/// Returns a new value on each read, with both IDs set to -1 and a null
			/// RuleDescription.
			/// </summary>
			internal static AdapterBlacklistInfo InvalidItem
			{
				get
				{
					return new AdapterBlacklistInfo()
					{
						VendorID = -1, ProductID = -1
					};
				}
			}
			internal AdapterBlacklistInfo(int Vid, int Pid, string Reason)
			{
				VendorID = Vid;
				ProductID = Pid;
				RuleDescription = Reason;
			}

			/// <summary>
			/// Only a positive VendorID counts as valid. So InvalidItem (-1) and a
			/// default-constructed struct (0) are both invalid, whatever their ProductID is.
			/// </summary>
			public bool Valid
			{ 
				get
				{
					return VendorID > 0;
				}
			}
		}
		#endregion //Adapter blacklist

		#region EngineMessege

		internal delegate void EngineMessageHandler(EngineMessageInfo engineMessage);
		
		/// <summary>
		/// Structure for EngineMessage.
		/// </summary>
		[Description("Structure for EngineMessage.")]
		internal struct EngineMessageInfo
		{
			#region EngineMessage
			/// <summary>
			/// Message severity level.
			/// </summary>
			[Description("Message severity level.")]
			internal MessageSeverity MessageSeverity;
			
			/// <summary>
			/// Message type.
			/// </summary>
			[Description("Message type.")]
			internal EngineMessageType MessageType;
			
			/// <summary>
			/// Message description.
			/// </summary>
			[Description("Message description.")]
			internal string Description;
			
			/// <summary>
			/// Message details.
			/// </summary>
			[Description("Message details.")]
			internal string Details;
			
			/// <summary>
			/// Sender rendering engine.
			/// </summary>
			[Description("Sender rendering engine.")]
			internal IRenderingEngine Sender;
			
			/// <summary>
			/// Source of the error.
			/// </summary>
			[Description("Source of the error.")]
			internal object Source;
			
			/// <summary>
			/// Time when error occured.
			/// </summary>
			[Description("Time when error occured.")]
			internal DateTime TimeStamp;
			#endregion
			
			internal EngineMessageInfo(
				MessageSeverity messageSeverity,
				EngineMessageType messageType,
				string description,
				string details,
				IRenderingEngine sender,
				object source,
				DateTime timeStamp)
			{
				MessageSeverity = messageSeverity;
				MessageType = messageType;
				Description = description;
				Details = details;
				Sender = sender;
				Source = source;
				TimeStamp = timeStamp;
			}
			
			/// <summary>
			/// A null Sender or Source prints as an empty string. The extra "\n" leaves a blank
			/// line between Description and Details.
			/// </summary>
			public override string ToString()
			{
				string sRet = 
					"Message severity  " + MessageSeverity.ToString() + 
					"\nMessage type  " + MessageType.ToString() +
					"\nDescription  " + Description + 
					"\n" +
					"\nError Details  " + Details + 
					"\nRendering engine  " + (Sender != null ? (Sender.ToString()) : "") +
					"\nSource of the error  " + (Source != null ? Source.ToString() : "") +
					"\nTime when error occured  " + TimeStamp.ToString();
				return sRet;
			}
		}
		#endregion

		#region //syntax strings
		private static char[] newLine = new char[]{'\n'};
		
		private static char[] space = new char[]{' '};
		
		private static char[] slash = new char[]{'/'};
		
		private static char[] doubleBSlash = new char[]{'\\'};
		
		private static char[] dot = new char[]{'.'};
		#endregion

		//structs:
		#region struct Material, struct LightRD

		//---------------Material:---------------
		
		internal struct Material 
		{
			internal ColorRD m_ambientColor;
			internal ColorRD m_diffuseColor;
			internal ColorRD m_emissiveColor;
			internal float m_fSpecularPower;
			internal ColorRD m_specularColor;
		};
		#endregion
		
		
		#region GDI

		internal enum DeviceCap
		{
			DRIVERVERSION = 0,
			TECHNOLOGY = 2,
			HORZSIZE = 4,
			VERTSIZE = 6,
			HORZRES = 8,
			VERTRES = 10,
			BITSPIXEL = 12,
			PLANES = 14,
			NUMBRUSHES = 16,
			NUMPENS  = 18,
			NUMMARKERS = 20,
			NUMFONTS = 22,
			NUMCOLORS = 24,
			PDEVICESIZE = 26,
			CURVECAPS = 28,
			LINECAPS = 30,
			POLYGONALCAPS = 32,
			TEXTCAPS = 34,
			CLIPCAPS = 36,
			RASTERCAPS = 38,
			ASPECTX = 40,
			ASPECTY = 42,
			ASPECTXY = 44,	
			SHADEBLENDCAPS = 45,
			LOGPIXELSX = 88,
			LOGPIXELSY = 90,
			SIZEPALETTE = 104,
			NUMRESERVED = 106,
			COLORRES = 108,
			PHYSICALWIDTH = 110,
			PHYSICALHEIGHT = 111,
			PHYSICALOFFSETX = 112,
			PHYSICALOFFSETY = 113,
			SCALINGFACTORX = 114,
			SCALINGFACTORY = 115,
			VREFRESH = 116,
			DESKTOPVERTRES = 117,
			DESKTOPHORZRES = 118,
			BLTALIGNMENT = 119
		}
		#endregion

		#region ArcChartSeries Colors

		#region struct XYValueColor

		public interface IXYColorContainer
		{
			float X
			{
				set;
				get;
			}

			float Y
			{
				set;
				get;
			}
			int Color
			{
				set;
				get;
			}
		}
		#endregion

		#endregion

		#region Hardware cursor

		private static System.IntPtr m_pToLibraryUser32 = System.IntPtr.Zero;

		private static System.IntPtr m_pToGetDpiForWindow = System.IntPtr.Zero;
		
		#region CursorName
		internal enum AntialiasState
		{
			NotSet,
			Enabled,
			Disabled,

			// Names the engines use.
			Off = Disabled,
			/// <summary>
			/// These aliases share the underlying value of Enabled, Disabled or NotSet, so
			/// comparisons treat them as the same state; only three distinct values exist.
			/// </summary>
			AntialiasOff = Disabled,
			AntialiasOn = Enabled,
			Multisample = Enabled,
			NeedsToBeSet = NotSet,
			Uninitialized = NotSet
		}

		#endregion

		#endregion //Hardware cursor

	}
	#endregion

	#region Text rendering

	#region Support classes for text rendering

	/*
	 * Support class for text rendering using GDI+ and BITMAP
	 */
	//This class remembers all bitmaps of various sizes and associated textures for text rendering
	internal class TextRenderingTextureCollection : IDisposable
	{
		/// <summary>
		/// Halving stops once a size is at or below this value, so the smallest entry is at most
		/// 20.
		/// </summary>
		const int TextureMinSize = 20;
					
		TextRenderingBitmapTextureInfo[] m_aInfos;
		IRenderingEngine m_rd;
		/// <summary>
		/// The sizes ascend with the index and end at the larger back buffer dimension. For
		/// example, 800x600 counts 800, 400, 200, 100, 50 and 25 above 20, plus one more, which
		/// gives 7 entries with sizes 12, 25, 50, 100, 200, 400 and 800. If the larger side is 20
		/// or less, there is a single entry of that size.
		/// </summary>
		internal TextRenderingTextureCollection(int backBufferWidth, int backBufferHeight, IRenderingEngine renderDevice)
		{
			
			m_rd = renderDevice;
			int iMaxSize = backBufferWidth;
			if (backBufferHeight > backBufferWidth)
			{
				iMaxSize = backBufferHeight;
			}
			int iCount = 0;
			for (int iS = iMaxSize ; iS > TextureMinSize; iS /= 2)
			{
				iCount ++;
			}
			// Adds the final entry, whose size has already dropped to 20 or below.
			iCount ++;
			this.m_aInfos = new TextRenderingBitmapTextureInfo[ iCount ];
			
			int iSize = iMaxSize;
			// Fills the array from the end so that index 0 holds the smallest size. Integer
			// division truncates, so 25 / 2 gives 12.
			for (int i = iCount - 1; i >= 0; i--)
			{
				this.m_aInfos[i] = new TextRenderingBitmapTextureInfo();
				this.m_aInfos[i].Size = iSize;
				iSize /= 2;
			}
		}

		/// <summary>
		/// Returns the live array rather than a copy, so callers share the cached entries and their
		/// resources.
		/// </summary>
		internal TextRenderingBitmapTextureInfo[] GetBitmapsAndTextures()
		{
			return this.m_aInfos;
		}

		/// <summary>
		/// Finalization is suppressed before the managed resources are released. No finalizer is
		/// shown, so all cleanup happens here.
		/// </summary>
		public void Dispose()
		{
			GC.SuppressFinalize(this);
			Dispose(true);
		}
		private void Dispose(bool disposing)
		{
			if(disposing)
			{
				if (m_aInfos != null)
				{
					int iCount = m_aInfos.Length;
					for (int i = 0; i < iCount; i++)
					{
						if (m_aInfos[i].Bitmap != null)
						{
							m_aInfos[i].Bitmap.Dispose();
							m_aInfos[i].Bitmap = null;
						}
						// A texture handle of -1 means none was created. Zero is treated as a real
						// handle and is freed.
						if (0 <= m_aInfos[i].Texture)
						{
							m_rd.DisposeTexture( m_aInfos[i].Texture);
							m_aInfos[i].Texture = -1;
						}
						if (m_aInfos[i].GraphicsContext != null)
						{
							m_aInfos[i].GraphicsContext.Dispose();
							m_aInfos[i].GraphicsContext = null;
						}
					}
				}
			}
		}

		/// <summary>
		/// Scales both sides by fCoeff and truncates, then searches on the larger side. For
		/// example, 100x30 with a coefficient of 1.5 gives 150x45, and with the 800-pixel ladder it
		/// picks 200. A request larger than every entry falls back to the largest entry, which may
		/// be smaller than the text. The entry is returned by reference, so repeated calls for the
		/// same size share one bitmap, texture and drawing context.
		/// </summary>
		internal TextRenderingBitmapTextureInfo GetOptimalToSize(int iW, int iH, float fCoeff)
		{
			iW = (int)(iW * fCoeff);
			iH = (int)(iH * fCoeff);
			int iMax = this.m_aInfos.Length;
			int iSearch = iW;
			if (iH > iW) iSearch = iH;
			
			//find next larger bitmap of some texture
			int iOptimal = -1;
			for (int i = 0; i < iMax; i++)
			{
				if (m_aInfos[i].Size >= iSearch)
				{
					iOptimal = i;
					break;
				}
			}
			if (iOptimal < 0)
			{
				iOptimal = iMax - 1;
			}

			//make bitmap if not present
			if (this.m_aInfos[iOptimal].Bitmap == null)
			{
				// The bitmap is square and created only once per entry, with an alpha channel in
				// 32-bit ARGB.
				this.m_aInfos[iOptimal].Bitmap = new System.Drawing.Bitmap(this.m_aInfos[iOptimal].Size, this.m_aInfos[iOptimal].Size
					, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
			}
			//make texture if not present
			if ( this.m_aInfos[iOptimal].Texture < 0)
			{
				IBitmapData bitmapData = new BitmapDataWinForms(this.m_aInfos[iOptimal].Bitmap, false);
				this.m_aInfos[iOptimal].Texture = this.m_rd.CreateTexture( bitmapData, 255);
			}
			//wipe and make graphcis context
			if (this.m_aInfos[iOptimal].GraphicsContext == null)
			{
				// The drawing context is created once and kept for reuse. This step does not clear
				// the bitmap.
				this.m_aInfos[iOptimal].GraphicsContext = System.Drawing.Graphics.FromImage(this.m_aInfos[iOptimal].Bitmap);
			}
			
			return this.m_aInfos[iOptimal];
		}
	
	}
	#endregion

	#endregion

}

/*
 * Holds the settings for filling an area with a bitmap, as a serializable chart node whose
 * property setters store a value and then call OnPropertyChanged. Setting the image converts it to
 * 32-bit bitmap data and caches its pixel size. Changing the image or the alpha frees any texture
 * made earlier; that texture is tracked by an index that is -1 when none exists. The tint is kept
 * both as a serialized platform Color and as a ColorRD rebuilt from it after deserialization.
 */
using System;
using System.ComponentModel;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using ElvaRo.RenderingDefinitions;
using cfrnx = ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.Charting
{
	[Serializable]
	[DescriptionAttribute("Bitmap fill.")]
	[TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
	public class BitmapFill : ChartNode
	{
		public BitmapFill()
			: this(null)
		{
		}

		internal BitmapFillLayout m_enumLayout;
		[NonSerialized]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		internal BitmapFrame m_image; 
		internal int m_iImageAlpha = 255;
		internal Color m_imageTintColorUI;
		[NonSerialized]
		internal cfrnx.ColorRD m_imageTintColor = cfrnx.ColorRD.White;
		[NonSerialized]
		internal int m_iImageWidth;
		[NonSerialized]
		internal int m_iImageHeight;
		[NonSerialized]
		private bool m_bLayoutChanged;
		[NonSerialized]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		internal IBitmapData m_bitmapData;
		[NonSerialized]
		internal int m_texture = -1;
		public BitmapFill(IChartNode owner) : base(owner) { InitTintColor();}

		private void InitTintColor()
		{
			m_imageTintColorUI = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_imageTintColor);
		}

			/// <summary>
			/// Frees the texture only when disposing managed state, but clears the image and resets
			/// the index on either path.
			/// </summary>
			protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				DisposeTexture();
			}
			m_image = null;
			m_texture = -1;
			base.Dispose(disposing);
		}

		internal void DisposeTexture()
		{
			if (0 <= m_texture)
				ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(m_Chart, ref m_texture);
		}

		private void SetImage(BitmapFrame image)
		{
			// Re-assigning the current image is a no-op and keeps its texture and bitmap data.
			if (m_image != image)
			{
				if (0 <= m_texture)
					ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(m_Chart, ref m_texture);
				m_image = image;
				if (m_image != null) 
				{
					m_bitmapData = ChartTools.Make32BitBitmapData(m_image);
					var size = m_bitmapData.GetSize();
					// The cast to int drops any fraction of the reported size.
					m_iImageWidth = (int)size.Width; m_iImageHeight = (int)size.Height;
				}
				else
				{
					m_iImageWidth = 0;
					m_iImageHeight = 0;
					m_bitmapData = null;
				}
			}
		}
		private void SetTintColor(Color color)
		{
			m_imageTintColorUI = color;
			m_imageTintColor = m_imageTintColorUI.ToColorRD();
		}

		private void SetAlpha(int alpha)
		{
			// Only a real change frees the texture, and only when a chart is attached.
			if (alpha != m_iImageAlpha)
			{
				m_iImageAlpha = alpha;
				if (m_Chart != null && 0 <= m_texture)
					ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(m_Chart, ref m_texture);
			}
		}

		private void SetLayout(BitmapFillLayout layout)
		{
			if (m_enumLayout != layout)
			{
				m_enumLayout = layout;
			}
		}

		[System.Runtime.Serialization.OnDeserialized]
		protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
		{
			// The formatter runs no field initializers, so without this the index would read 0 and
			// pass the 0 <= m_texture checks against a texture this instance never created.
			m_texture = -1;
			SetTintColor(m_imageTintColorUI);
		}

		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		public BitmapFrame Image
		{
			get
			{
				return m_image;
			}
			set
			{
				SetImage(value);
				OnPropertyChanged(this, this, 0, "");
			}
		}
		[DescriptionAttribute("Image tint color.")]
		public Color ImageTintColor
		{
			get
			{
				return m_imageTintColorUI;
			}
			set
			{
				SetTintColor(value);
				OnPropertyChanged(this, this, 0, "");
			}
		}
		[DescriptionAttribute("Image alpha. 0 is transparent, 255 fully visible (opaque).")]
		public int ImageAlpha
		{
			get
			{
				return m_iImageAlpha;
			}
			set
			{
				SetAlpha(value);
				OnPropertyChanged(this, this, 0, "");
			}
		}
		[DescriptionAttribute("Fill layout.")]
		public BitmapFillLayout Layout
		{
			get
			{
				return m_enumLayout;
			}
			set
			{
				SetLayout(value);
				OnPropertyChanged(this, this, 0, "");
			}
		}

		/// <summary>
		/// Copies every setting into a new node under the same parent, and returns null for a null
		/// source. With shareImage the copy reuses the frame and the texture index, so both fills
		/// refer to one texture. Otherwise a non-null frame is cloned and the copy keeps texture -1
		/// from its initializer.
		/// </summary>
		internal static BitmapFill HandleBitmapFill(BitmapFill source, bool shareImage)
		{
			if (source == null)
				return null;
			BitmapFill copy = new BitmapFill(source.m_Parent as IChartNode);
			copy.m_enumLayout = source.m_enumLayout;
			copy.m_iImageHeight = source.m_iImageHeight;
			copy.m_iImageWidth = source.m_iImageWidth;
			copy.m_imageTintColor = source.m_imageTintColor;
			copy.m_imageTintColorUI = source.m_imageTintColorUI;
			copy.m_iImageAlpha = source.m_iImageAlpha;
			if (shareImage)
			{
				copy.m_image = source.m_image;
				copy.m_texture = source.m_texture;
			}
			else if (source.m_image != null)
				copy.m_image = (BitmapFrame)source.m_image.Clone();
			return copy;
			}
		public override string ToString()
		{
			return "";
		}
	}
}

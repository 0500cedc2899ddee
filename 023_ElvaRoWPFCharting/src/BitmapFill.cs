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
		// Fields that this class reads and writes and that none of its files declared.
		internal global::ElvaRo.RenderingDefinitions.ColorRD rbijz;

		public BitmapFill()
			: this(null)
		{
		}

		internal BitmapFillLayout m_enumLayout;
		[NonSerialized]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		internal BitmapFrame rjqpe; 
		internal int m_iImageAlpha = 255;
		internal Color m_imageTintColorUI;
		[NonSerialized]
		internal cfrnx.ColorRD rjqpf = cfrnx.ColorRD.White;
		/// <summary>
		/// Pixel width and height of the current image; both are 0 when there is no image.
		/// </summary>
		[NonSerialized]
		internal int rjqpg;
		[NonSerialized]
		internal int rjqph;
		[NonSerialized]
		private bool m_bLayoutChanged;
		[NonSerialized]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		internal xtoux rjqpj;
		/// <summary>
		/// Handle into the owning chart's resource store; -1 means nothing is allocated.
		/// </summary>
		[NonSerialized]
		internal int rjlth = -1;
		public BitmapFill(IChartNode owner) : base(owner) { InitTintColor();}

		private void InitTintColor()
		{
			m_imageTintColorUI = rjqpf.rjomk();
		}

			protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				DisposeTexture();
			}
			rjqpe = null;
			rjlth = -1;
			base.Dispose(disposing);
		}

		internal void DisposeTexture()
		{
			// Frees the chart-side resource only when a handle is held.
			if (0 <= rjlth)
				ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(m_Chart, ref rjlth);
		}

		private void SetImage(BitmapFrame image)
		{
			if (rjqpe != image)
			{
				// The old image's chart resource is released before the image is swapped, so a
				// stale texture is not reused.
				if (0 <= rjlth)
					ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(m_Chart, ref rjlth);
				rjqpe = image;
				if (rjqpe != null) 
				{
					// The pixel size is taken from the converted frame and truncated to int; for
					// example, 100.7 becomes 100.
					rjqpj = ChartTools.rjqsj(rjqpe);
					var size = rjqpj.rjqzs();
					rjqpg = (int)size.Width; rjqph = (int)size.Height;
				}
				else
				{
					rjqpg = 0;
					rjqph = 0;
					rjqpj = null;
				}
			}
		}
		private void SetTintColor(Color color)
		{
			m_imageTintColorUI = color;
			rjqpf = m_imageTintColorUI.ToColorRD();
		}

		private void SetAlpha(int alpha)
		{
			// A changed alpha drops the cached resource so it is rebuilt with the new
			// transparency.
			if (alpha != m_iImageAlpha)
			{
				m_iImageAlpha = alpha;
				if (m_Chart != null && 0 <= rjlth)
					ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(m_Chart, ref rjlth);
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
			// A deserialized fill owns no chart resource yet, and the image is not serialized.
			rjlth = -1;
			// Rebuilds the non-serialized render tint from the serialized UI tint.
			SetTintColor(m_imageTintColorUI);
		}

		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		public BitmapFrame Image
		{
			get
			{
				return rjqpe;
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
		/// <summary>
		/// The value is stored without range checks, so values outside 0 to 255 are kept as given.
		/// </summary>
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
		/// Returns null for a null source. With shareImage the copy uses the same frame and the
		/// same resource handle; otherwise the frame is cloned and the copy gets its own handle.
		/// </summary>
		internal static BitmapFill rjqpo(BitmapFill source, bool shareImage)
		{
			if (source == null)
				return null;
			BitmapFill copy = new BitmapFill(source.rjqpt as IChartNode);
			copy.m_enumLayout = source.m_enumLayout;
			copy.rjqph = source.rjqph;
			copy.rjqpg = source.rjqpg;
			copy.rjqpf = source.rjqpf;
			copy.m_imageTintColorUI = source.m_imageTintColorUI;
			copy.m_iImageAlpha = source.m_iImageAlpha;
			if (shareImage)
			{
				copy.rjqpe = source.rjqpe;
				copy.rjlth = source.rjlth;
			}
			else if (source.rjqpe != null)
				copy.rjqpe = (BitmapFrame)source.rjqpe.Clone();
			return copy;
			}
		public override string ToString()
		{
			return "";
		}
	}
}

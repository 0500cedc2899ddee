using System;
using ElvaRo.Common.InternalExtensions;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.BindableCharting;
using ElvaRo.WPF.BindableCharting.TypeConverters;

namespace ElvaRo.WPF.BindableCharting
{
	/// <summary>
	/// (Custom) bitmap image fill.
	/// </summary>
	[Serializable, TypeConverter(typeof(GeneralTypeConverter)), Description("Bitmap fill.")]
	public class BitmapFill : ChartNode
	{
		#region Public Dependency properties
		/// <summary>Identifies the <see cref="Image"/> dependency property.</summary>
		/// <returns>The identifier for the <see cref="Image"/> dependency property.</returns>
		public static readonly DependencyProperty ImageProperty = DependencyProperty.Register(
				StringTable.Get(12928), typeof(BitmapFrame), typeof(BitmapFill), new PropertyMetadata(null, ImageChangedCallback));

		/// <summary>Identifies the <see cref="ImageTintColor"/> dependency property.</summary>
		/// <returns>The identifier for the <see cref="ImageTintColor"/> dependency property.</returns>
		public static readonly DependencyProperty ImageTintColorProperty = DependencyProperty.Register(
				StringTable.Get(12990), typeof(Color), typeof(BitmapFill), new PropertyMetadata(Colors.White, ImageTintColorChangedCallback));

		/// <summary>Identifies the <see cref="ImageAlpha"/> dependency property.</summary>
		/// <returns>The identifier for the <see cref="ImageAlpha"/> dependency property.</returns>
		public static readonly DependencyProperty ImageAlphaProperty = DependencyProperty.Register(
				StringTable.Get(12973), typeof(int), typeof(BitmapFill), new PropertyMetadata(255, ImageAlphaChangedCallback));

		/// <summary>Identifies the <see cref="Layout"/> dependency property.</summary>
		/// <returns>The identifier for the <see cref="Layout"/> dependency property.</returns>
		public static readonly DependencyProperty ImageFillLayoutProperty = DependencyProperty.Register(
				StringTable.Get(13008), typeof(BitmapFillLayout), typeof(BitmapFill), new PropertyMetadata(BitmapFillLayout.Center, LayoutChangedCallback));
		#endregion

		#region Internal dependency properties - for fast access via public properties
		/// <summary>Identifies property with backing field.</summary>
		internal BitmapFillLayout m_enumLayout;

		/// <summary>Identifies property with backing field.</summary>
		internal BitmapFrame m_image;

		/// <summary>Identifies property with backing field.</summary>
		internal Color m_imageTintColorUI;

		#endregion

		#region Internal backing fields
		/// <summary>Image width (used for overriding values taken from the image properties).</summary>
		[NonSerialized] internal int m_iImageWidth;

		/// <summary>Image height (used for overriding values taken from the image properties).</summary>
		[NonSerialized] internal int m_iImageHeight;

		/// <summary>Image alpha.</summary>
		internal int m_iImageAlpha = 255;

		/// <summary>RD image tint color.</summary>
		[NonSerialized]
		internal ColorRD m_imageTintColor = ColorRD.White;

		/// <summary>RD resource ID. -1 if no resource created.</summary>
		[NonSerialized]
		internal int m_texture = -1;

		[NonSerialized]
		private bool m_bColorRuleActive;

		/// <summary>Converted source of <see cref="BitmapFill.m_image"/> for the engine, default <see langword="null" />.</summary>
		[NonSerialized]
		internal IBitmapData m_bitmapData;
		#endregion

		#region Constructors
		/// <summary>Initializes a new instance of the <see cref="BitmapFill"/> class.</summary>
		public BitmapFill() : this(null) { }

		/// <summary>Initializes a new instance of the <see cref="BitmapFill"/> class.</summary>
		public BitmapFill(IChartNode owner) : base(owner)
		{
			InitData();
		} // ctor
		#endregion

		#region Private init methods
		/// <summary>Initializes the data.</summary>
		private void InitData()
		{
			// The UI colour is derived from the render colour, which starts as white, so both
			// default to white.
			m_imageTintColorUI = m_imageTintColor.ToPlatColor();

			// Pushing the field values into the properties makes the properties match the fields
			// from the start.
			SetCurrentValue(BitmapFill.ImageProperty, m_image);
			SetCurrentValue(BitmapFill.ImageTintColorProperty, m_imageTintColorUI);
		} // InitData
		#endregion

		#region Disposing
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				DisposeTexture();
			}

			// The image and id are cleared even when not disposing, so a later FreeResources call
			// does nothing.
			m_image = null;

			m_texture = -1;

			base.Dispose(disposing);
		} // Dispose

		/// <summary>Invokes DefRes to free the resources.</summary>
		internal void DisposeTexture()
		{
			// Ids below zero mean no resource exists, so nothing is freed.
			if (0 <= m_texture)
			{
				m_chart.DisposeTexture(ref m_texture);
			}
		} // FreeResources
		#endregion



		#region Changed event handlers
		#region Data
		/// <summary>Called when image property is changed.</summary>
		private void OnImageChanged(BitmapFrame value)
		{
			// The guard keeps the render resource when the same frame is assigned again, so an
			// unchanged image is not rebuilt.
			if(m_image != value)
			{
				// The resource was built from the old picture, so it is released before the field
				// changes; the next render creates a new one.
				if (0 <= m_texture)
				{
					m_chart.DisposeTexture(ref m_texture);
				}

				m_image = value;


				if (m_image != null)
				{
					m_bitmapData = ChartTools.Make32BitBitmapData(m_image);

					// Width and height are truncated to whole pixels by the casts, so a 100.7 x
					// 50.2 source gives 100 x 50.
					var size = m_bitmapData.GetSize();
					m_iImageWidth = (int)size.Width;
					m_iImageHeight = (int)size.Height;
				}
				else
				{
					// With no picture the size reads as 0 x 0 and the converted source is cleared.
					m_iImageWidth = 0;
					m_iImageHeight = 0;
					m_bitmapData = null;
				}
			}
		} // OnImageChanged
		#endregion

		#region Render changed (RD invalidated)
		/// <summary>Called when image tint color property is changed.</summary>
		private void OnImageTintColorChanged(Color value)
		{
			m_imageTintColorUI = value;
			m_imageTintColor = m_imageTintColorUI.ToColorRD();
		} // OnImageTintColorChanged

		/// <summary>Called when image alpha property is changed.</summary>
		private void OnImageAlphaChanged(int value)
		{
			if (m_iImageAlpha != value)
			{
				m_iImageAlpha = value;

				// The resource is released only while m_chart is set; without it the id is left as
				// it stands.
				if (null != m_chart)
				{
					if (0 <= m_texture)
					{
						// Alpha is part of the built resource, so a change forces it to be
						// rebuilt; only the tint and the layout keep the resource.
						m_chart.DisposeTexture(ref m_texture);
					}
				}
			}
		} // OnImageAlphaChanged

		/// <summary>Called when layout property is changed.</summary>
		private void OnLayoutChanged(BitmapFillLayout value)
		{
			if(m_enumLayout != value)
			{
				m_enumLayout = value;
			}
		} // OnLayoutChanged
		#endregion

		#region Living Cycle
		/// <summary>
		/// The resource id is marked NonSerialized, so a deserialized object would hold 0 rather
		/// than -1; resetting it stops a stale id being freed.
		/// </summary>
		[OnDeserialized]
		protected void OnDeserialized(StreamingContext context)
		{
			//Clear render resources
			m_texture = -1;

			// The render tint is NonSerialized, so it is rebuilt from the serialized UI colour.
			OnImageTintColorChanged(m_imageTintColorUI);
		}
		#endregion
		#endregion



		#region Statics
		/// <summary>Creates a copy of passed object.</summary>
		/// <returns>The Copy.</returns>
		internal static BitmapFill Clone(BitmapFill source, bool shareResources)
		{
			if (null == source)
			{
				return null;
			}

			// The copy gets the owner of the source, so both copies sit under the same parent.
			BitmapFill o = new BitmapFill(source.m_owner as IChartNode);

			o.m_enumLayout = source.m_enumLayout;

			o.m_iImageHeight = source.m_iImageHeight;
			o.m_iImageWidth = source.m_iImageWidth;
			o.m_imageTintColor = source.m_imageTintColor;
			o.m_imageTintColorUI = source.m_imageTintColorUI;
			o.m_iImageAlpha = source.m_iImageAlpha;

			// When sharing, both objects hold the same resource id, and disposing either one frees
			// the resource for both.
			if (shareResources)
			{
				o.m_image = source.m_image;
				o.m_texture = source.m_texture;
			}
			else
			{
				// Without sharing, the image is cloned and the resource id stays -1, so the copy
				// builds its own resource. The converted source is not copied.
				if (null != source.m_image)
				{
					o.m_image = (BitmapFrame)(((BitmapSource)source.m_image).Clone());
				}
			}

			return o;
		} // Clone
		#endregion

		#region Public methods
		public override string ToString()
		{
			return "";
		} // ToString
		#endregion



		#region Changed callbacks
		#region Data
		internal static void ImageChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			BitmapFill p = (BitmapFill)sender;
			BitmapFrame newVal = (BitmapFrame)e.NewValue;

			// Returning here skips amxoy, so assigning the current image raises no change
			// notification.
			if (p.m_image == newVal)
			{
				return;
			}

			// Any exception from converting the image or from notifying is swallowed, so a failed
			// image leaves the fill as far as it got, without a notification.
			try
			{
				p.OnImageChanged(newVal);
				p.InvalidateChart(0u, null);
			}
			catch(Exception)
			{
				//not important
			}
		} // ImageChangedCallback
		#endregion

		#region Render
		internal static void ImageTintColorChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			BitmapFill p = (BitmapFill)sender;
			Color newVal = (Color)e.NewValue;

			// Equal colours return early and raise no notification; unlike alpha, a tint change
			// does not release the resource.
			if (p.m_imageTintColorUI == newVal)
			{
				return;
			}

			p.OnImageTintColorChanged(newVal);
			p.InvalidateChart(0u, null);
		} // ImageTintColorChangedCallback

		internal static void ImageAlphaChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			BitmapFill p = (BitmapFill)sender;
			int newVal = (int)e.NewValue;

			if (p.m_iImageAlpha == newVal)
			{
				return;
			}

			p.OnImageAlphaChanged(newVal);
			p.InvalidateChart(0u, null);
		} // ImageAlphaChangedCallback

		internal static void LayoutChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			BitmapFill p = (BitmapFill)sender;
			BitmapFillLayout newVal = (BitmapFillLayout)e.NewValue;

			if (p.m_enumLayout == newVal)
			{
				return;
			}

			p.OnLayoutChanged(newVal);
			p.InvalidateChart(0u, null);
		} // LayoutChangedCallback
		#endregion
		#endregion

		#region Public properties
		/// <summary>Gets or sets image object. This is a dependency property.</summary>
		/// <returns>Image.</returns>
		[Description("Image object. This is a dependency property.")]
		[DefaultValue(null)]
		public BitmapFrame Image 
		{
			get 
			{ 
				return (BitmapFrame)GetValue(ImageProperty); 
			}
			set 
			{
				SetValue(ImageProperty, value);
			}
		} // Image

		/// <summary>
		/// Gets or sets image tint color. This is a dependency property.
		/// </summary>
		/// <returns>The tint color.</returns>
		[Description("Image tint color. This is a dependency property.")]
		[DefaultValue(typeof(Color), "White")]
		public Color ImageTintColor
		{
			get
			{
				return (Color) GetValue(ImageTintColorProperty);
			}
			set
			{
				SetValue(ImageTintColorProperty, value);
			}
		} // ImageTintColor

		/// <summary>
		/// Gets or sets image alpha. 0 is transparent, 255 fully visible (opaque). This is a dependency property.
		/// </summary>
		/// <returns>The image alpha. This is between 0 and 255.</returns>
		[Description("Image alpha. 0 is transparent, 255 fully visible (opaque). This is a dependency property.")]
		[DefaultValue(typeof(int), "255")]
		public int ImageAlpha
		{
			get
			{
				return (int) GetValue(ImageAlphaProperty);
			}
			set
			{
				SetValue(ImageAlphaProperty, value);
			}
		} // ImageAlpha

		/// <summary>Gets or sets the fill layout.</summary>
		/// <returns>The layout.</returns>
		[Description("Fill layout.")]
		[DefaultValue(BitmapFillLayout.Center)]
		public BitmapFillLayout Layout
		{
			get
			{
				return (BitmapFillLayout) GetValue(ImageFillLayoutProperty);
			}
			set
			{
				SetValue(ImageFillLayoutProperty, value);
			}
		} // Layout
		#endregion

		protected override Freezable CreateInstanceCore()
		{
			return new BitmapFill();
		}

		protected override void ClonePrivates(Freezable sourceFreezable)
		{
			base.ClonePrivates(sourceFreezable);

			BitmapFill c = sourceFreezable as BitmapFill;
			// The base clone copies property values but not these NonSerialized size fields, so
			// they are copied here.
			this.m_iImageWidth = c.m_iImageWidth;
			this.m_iImageHeight = c.m_iImageHeight;
		}
	} // class BitmapFill
}

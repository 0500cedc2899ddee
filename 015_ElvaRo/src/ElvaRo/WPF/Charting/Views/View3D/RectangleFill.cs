/*
 * Holds the fill of a 3D rectangle: a material, an optional image converted to 32-bit pixel data,
 * image alpha, and a stretch or tile layout with tile counts. The texture id is -1 while no
 * texture exists; setting a new image or alpha disposes the texture so that the next draw data
 * build makes a new one. Setters set shouldUpdate, and OnPropertyChanged copies that flag into the
 * parent Rectangle3D before clearing it, which makes the rectangle rebuild its draw data.
 */
using System;
using SharpDX;
using SharpDX.Mathematics.Interop;
using ElvaRo.RenderingDefinitions;
using System.Windows.Media.Imaging;
using ElvaRo.Licensing;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ElvaRo.WPF.Charting.Views.View3D
{
	[Serializable]
	[Description("Rectangle visual properties.")]
	public class RectangleFill : ChartNode
	{
		[NonSerialized]
		internal int m_iImageWidth;
		[NonSerialized]
		internal int m_iImageHeight;
		[NonSerialized]
		internal global::ElvaRo.RenderingDefinitions.IBitmapData m_image4Byte;
		/// <summary>
		/// -1 means no texture; Rectangle3D.CreateDrawData receives it by ref and may fill it in.
		/// </summary>
		[NonSerialized]
		internal Int32 m_imageId = -1;
		internal Material3D m_material;
		[NonSerialized]
		internal bool shouldUpdate = true;
		/// <summary>
		/// Range 0 (transparent) to 255 (opaque); the default is fully opaque.
		/// </summary>
		internal Int32 m_iImageAlpha = 255;
		internal FillLayout m_enumLayout;
		internal bool m_bUseImage;
		internal BitmapFrame m_image;
		internal Int32 m_iTileCountHeight = 10;
		internal Int32 m_iTileCountWidth = 10;
		
		public RectangleFill() : base()
		{
			Construct();
		}
		
		public RectangleFill(Rectangle3D owner) : base(owner)
		{
			Construct();
		}
		
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (m_imageId >= 0)
				{
					global::ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(m_Chart, ref m_imageId);
				}
				if (null != m_material)
				{
					m_material.Dispose();
				}
			}
			m_image = null;
			m_imageId = -1;
			m_material = null;
			base.Dispose(disposing);
		}
		
		void Construct()
		{
			CreateMaterial();
		}
		
		protected virtual void CreateMaterial()
		{
			m_material = new Material3D(this);
		}
		
		/// <summary>
		/// The old material is disposed only when a different object is assigned, so assigning the
		/// same material again keeps it alive. Null is replaced by a new default material.
		/// </summary>
		void SetMaterial(Material3D value)
		{
			if (null != m_material && m_material != value)
			{
				m_material.Dispose();
			}
			m_material = value;
			if (null != m_material)
			{
				m_material.SetNewParent(this);
			}
			else
			{
				CreateMaterial();
			}
		}
		
		/// <summary>
		/// Any assignment, null included, drops the current texture. Pixel data and size are read
		/// again only for a non-null image.
		/// </summary>
		void SetImage(BitmapFrame value)
		{
			m_image = value;
			if (m_imageId >= 0)
			{
				global::ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(m_Chart, ref m_imageId);
			}
			if (null != m_image)
			{
				m_image4Byte = ChartTools.Make32BitBitmapData(m_image);
				ElvaRo.RenderingDefinitions.SizeFloat size = m_image4Byte.GetSize();
				m_iImageWidth = (Int32)size.Width;
				m_iImageHeight = (Int32)size.Height;
			}
			shouldUpdate = true;
		}
		
		/// <summary>
		/// Setting the same value does nothing. A new alpha drops the texture, so the next draw
		/// data build starts from a negative id with the new alpha. This setter sends its own
		/// change notice, so ImageAlpha does not send one.
		/// </summary>
		void SetImageAlpha(Int32 value)
		{
			if (value != m_iImageAlpha)
			{
				m_iImageAlpha = value;
				if (m_imageId >= 0)
				{
					global::ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(m_Chart, ref m_imageId);
				}
				shouldUpdate = true;
				OnPropertyChanged(this, this, 0, "");
			}
		}
		
		/// <summary>
		/// Unlike the other texture releases, this one also requires a chart.
		/// </summary>
		internal void DestroyImage()
		{
			if (null != m_Chart && m_imageId >= 0)
			{
				global::ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(m_Chart, ref m_imageId);
			}
		}
		
		public override string ToString()
		{
			return "";
		}
		
		/// <summary>
		/// Without a parent nothing is forwarded and shouldUpdate stays set, so the pending rebuild
		/// is kept until a parent exists. Otherwise the flag is OR-ed into the parent, and the
		/// notice goes up with this fill as the sender.
		/// </summary>
		internal override void OnPropertyChanged(object sender, object value, uint type, string errorInfo)
		{
			if (null != m_Parent)
			{
				(m_Parent as Rectangle3D).shouldUpdate |= shouldUpdate;
				base.OnPropertyChanged(this, value, type, errorInfo);
				shouldUpdate = false;
			}
		}
		
		[Description("Series material.")]
		public Material3D Material
		{
			set
			{
				SetMaterial(value);
				OnPropertyChanged(this, this, 0, "");
			}
			get
			{
				return m_material;
			}
		}
		
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Image object.")]
		public BitmapFrame Image
		{
			set
			{
				SetImage(value);
				SetProperty(0, null);
				OnPropertyChanged(this, this, 0, "");
			}
			get
			{
				return m_image;
			}
		}
		
		[Description("Image alpha. 0 is transparent, 255 fully visible (opaque).")]
		public Int32 ImageAlpha
		{
			set
			{
				SetImageAlpha(value);
			}
			get
			{
				return m_iImageAlpha;
			}
		}
		
		[Description("Fill layout.")]
		public FillLayout Layout
		{
			set
			{
				m_enumLayout = value;
				shouldUpdate = true;
				OnPropertyChanged(this, this, 0, "");
			}
			get
			{
				return m_enumLayout;
			}
		}
		
		[Description("Tile count on height dimension.")]
		public Int32 TileCountHeight
		{
			set
			{
				m_iTileCountHeight = value;
				shouldUpdate = true;
				OnPropertyChanged(this, this, 0, "");
			}
			get
			{
				return m_iTileCountHeight;
			}
		}
		
		[Description("Tile count on width dimension.")]
		public Int32 TileCountWidth
		{
			set
			{
				m_iTileCountWidth = value;
				shouldUpdate = true;
				OnPropertyChanged(this, this, 0, "");
			}
			get
			{
				return m_iTileCountWidth;
			}
		}
		
		[Description("Use Image when drawing.")]
		public bool UseImage
		{
			set
			{
				m_bUseImage = value;
				shouldUpdate = true;
				OnPropertyChanged(this, this, 0, "");
			}
			get
			{
				return m_bUseImage;
			}
		}
	}
}

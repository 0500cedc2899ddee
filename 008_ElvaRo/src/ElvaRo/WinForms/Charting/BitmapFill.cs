using System;
using System.Drawing;
using System.Runtime.Serialization;
using System.ComponentModel;

using ElvaRo.RenderingDefinitions;
using System.Drawing.Imaging;
using IImageFileRef = ElvaRo.RenderingDefinitions.IBitmapData;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Bitmap fill.
    /// </summary>
	[Serializable()]
	[TypeConverter(typeof(ExpandableObjectConverter))]
	[System.ComponentModel.Description("Bitmap fill.")]
	public class BitmapFill : ChartNode
	{		
		#region BitmapFill ================ 

		internal BitmapFillLayout m_enumLayout;

		[NonSerialized]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		internal Image m_img;
		internal Color m_imageTintColorUI;
        /// <summary>
        /// 0 is transparent and 255 is opaque. The default shows the image fully.
        /// </summary>
        internal int m_iImageAlpha = 255;


        [NonSerialized]
        internal ColorRD m_imageTintColor = ColorRD.White;

        /// <summary>
        /// -1 means no rendering surface is held. Every release path tests 0 &lt;= index before
        /// releasing.
        /// </summary>
        [NonSerialized]
		internal int m_iImageSurfaceIx = -1;
		
		[NonSerialized]
		internal int m_iImageWidth;
		[NonSerialized]
		internal int m_iImageHeight;
        [NonSerialized]
        private bool m_init;

		[NonSerialized]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        internal IImageFileRef m_IImageFileRef;

		#endregion BitmapFill ---------------------------------------

		/// <summary>
		/// Required default constructor.
		/// </summary>
		public BitmapFill() : this(null)
		{
		}
		/// <summary>
		/// Constructor for BitmapFill.
		/// </summary>
		/// <param name="owner">Chart node owner.</param>
		public BitmapFill(IChartNode owner)

			: base(owner)
		{			
			Init();
		}
		/// <summary>
		/// Initialization routine.
		/// </summary>
		private void Init()
		{
			// The UI colour is derived from the render colour, so the default tint is white.
			m_imageTintColorUI = ChartExtensions.ToColor(m_imageTintColor);
		}


		/// <summary>
		/// The Dispose(bool disposing) executes in two distinct scenarios.
		/// If disposing equals true, the method has been called directly
		/// or indirectly by a user's code. Managed and unmanaged resources
		/// can be disposed.
		/// If disposing equals false, the method has been called by the 
		/// runtime from inside the finalizer and you should not reference 
		/// other objects. Only unmanaged resources can be disposed.
		/// </summary>
		/// <param name="disposing">Disposing results.</param>
		protected override void Dispose(bool disposing) 
		{
			// The surface is released through the chart only on an explicit dispose. The finalizer
			// path just drops the references.
			if(disposing)
			{
                ReleaseImage();				
			}
			m_img = null;
			m_iImageSurfaceIx = -1;

			base.Dispose(disposing);
		}

		internal void ReleaseImage()
		{
			if(m_Chart != null)
			{
				if(0 <= m_iImageSurfaceIx)
				{
                    ChartExtensions.ReleaseRendererObject(m_Chart, ref m_iImageSurfaceIx);
				}
			}
		}
		
		private void SetImage(Image img)
		{
			// Setting the same image reference keeps the current surface and size.
			if(m_img != img)
			{
				if(m_Chart != null)
				{
					// The old surface is released before the image changes, so it cannot outlive
					// the image it was built from.
					if(0 <= m_iImageSurfaceIx)
					{
						ChartExtensions.ReleaseRendererObject(m_Chart, ref m_iImageSurfaceIx);
					}
				}
				m_img = img;
				if(m_img != null)
				{
                    m_IImageFileRef = ChartExtensions.ToImageResource(m_img);
                    RenderingDefinitions.SizeFloat s = m_IImageFileRef.GetSize();
                    // Dimensions are truncated to int, for example a width of 99.7 gives 99.
                    m_iImageWidth = (int)s.Width;
                    m_iImageHeight = (int)s.Height;					
				}
				else
				{
					m_iImageWidth = 0;
					m_iImageHeight = 0;
                    m_IImageFileRef = null;
				}
			}
		}
	
		private void SetImageTint(Color color)
		{
            this.m_imageTintColorUI = color;
            this.m_imageTintColor = ChartExtensions.ColorToRD(m_imageTintColorUI);
        }
		private void SetImageAlpha(int val)
		{
			// A new alpha releases the surface so it is rebuilt with that alpha. Setting the same
			// alpha keeps it.
			if(val != m_iImageAlpha)
			{
				m_iImageAlpha = val;
                if(m_Chart != null)
				{
					if(0 <= m_iImageSurfaceIx)
					{
                        ChartExtensions.ReleaseRendererObject(m_Chart, ref m_iImageSurfaceIx);
					}
				}
			}
		}
		private void SetLayout(BitmapFillLayout layout)
		{
			if (m_enumLayout != layout)
			{
				m_enumLayout = layout;
			}
		}

		/// <summary>
		/// Deserialization callback.
		/// </summary>
		[OnDeserialized]
		private void OnDeserialized(StreamingContext context)
		{
			// The index is not serialized, so it would come back as 0 and look like a valid
			// surface. Resetting it to -1 prevents that.
			m_iImageSurfaceIx = -1;
			// The render tint is not serialized. It is rebuilt from the serialized UI colour.
			SetImageTint(m_imageTintColorUI);
		}
		
		/// <summary>
		/// Clone routine for BitmapFill.
		/// </summary>
		/// <param name="src">Source BitmapFill.</param>
		/// <param name="cloneRef">Clone reference.</param>
		/// <returns>A clone copy of BitmapFill.</returns>
    	internal static BitmapFill CloneForBitmapFill(BitmapFill src, bool cloneRef)
		{
			BitmapFill bfDst;
			if(src == null)
			{
				return null;
			}
			
			// The clone gets the same owner as the source.
			bfDst = new BitmapFill(src.m_Parent as IChartNode);
			bfDst.m_enumLayout=src.m_enumLayout;

			bfDst.m_iImageHeight = src.m_iImageHeight;
			bfDst.m_iImageWidth = src.m_iImageWidth;
			bfDst.m_imageTintColor = src.m_imageTintColor;
			bfDst.m_imageTintColorUI = src.m_imageTintColorUI;
			bfDst.m_iImageAlpha = src.m_iImageAlpha;

            // With cloneRef, the image and surface index are shared. Otherwise the image is copied
            // and the clone keeps -1, so it creates its own surface.
            if (cloneRef == true)
            {
                bfDst.m_img = src.m_img;
                bfDst.m_iImageSurfaceIx = src.m_iImageSurfaceIx;                
            }
            else if(src.m_img != null)
            {
                bfDst.m_img = (src.m_img.Clone() as Image);
            }

			return bfDst;
		}

		public override string ToString()
		{
			return "";
		}
		
		#region BitmapFill properties ---------------------------------------
		/// <summary>
		/// Property: The image to tile/stretch on the filled objects.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Image Image
		{
			get
			{
				return m_img;
			}

			set
			{
				SetImage(value);
                ExecPropertyChanged(this, this, 0, "");
			}
		}

		/// <summary>
		/// Property: The image tint color to use.
		/// </summary>
		[System.ComponentModel.Description("Image tint color.")]
		public Color ImageTintColor
		{
			get
			{
				return m_imageTintColorUI;
			}

			set
			{
				SetImageTint(value);
                ExecPropertyChanged(this, this, 0, "");
			}
		}

		/// <summary>
		/// Property: The image alpha.
		/// </summary>
		[System.ComponentModel.Description("Image alpha. 0 is transparent, 255 fully visible (opaque).")]
		public int ImageAlpha
		{
			get
			{
				return m_iImageAlpha;
			}

			set
			{
				SetImageAlpha(value);
                ExecPropertyChanged(this, this, 0, "");
			}
		}

		/// <summary>
		/// Property: The image layout to use.
		/// </summary>
		[System.ComponentModel.Description("Fill layout.")]
		public BitmapFillLayout Layout
		{
			get
			{
				return m_enumLayout;
			}

			set
			{
				SetLayout(value);
                ExecPropertyChanged(this, this, 0, "");
			}
		}

		#endregion BitmapFill properties ---------------------------------------
	}
}

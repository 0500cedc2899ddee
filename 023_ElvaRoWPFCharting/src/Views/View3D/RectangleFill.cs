/*
 * Holds the fill settings of a Rectangle3D: material, optional image with alpha, stretched or
 * other layout and tile counts, which Rectangle3D.rjsrt passes to the renderer. Setters that
 * change what is drawn raise rjslc. rjxjx ORs that flag into the owning Rectangle3D, forwards the
 * notification and then clears the flag here, so the rectangle rebuilds on its next rjsrt. Image
 * and alpha changes also release the handle in rjlth through xtoyp.rjokw; rjsrt passes that handle
 * by reference to the renderer.
 */
namespace ElvaRo.WPF.Charting.Views.View3D
{
    using ElvaRo.RenderingDefinitions;
    using ElvaRo.WPF.Charting.TypeConverters;
    using System;
    using System.ComponentModel;
    using System.Windows.Media.Imaging;
    
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Rectangle visual properties.")]
    public class RectangleFill : ChartNode
    {
        /// <summary>
        /// The image width and height truncated to int from rjqzs; they are updated only when a
        /// non-null image is set.
        /// </summary>
        [NonSerialized]
        internal int rjqpg;
        [NonSerialized]
        internal int rjqph;
        [NonSerialized]
        internal xtoux rjqpj;
        internal Material3D m_material;
        internal FillLayout m_enumLayout;
        internal bool m_bUseImage;
        internal BitmapFrame m_image;
        /// <summary>
        /// -1 means no handle is held; each release path checks 0 &lt;= rjlth first.
        /// </summary>
        [NonSerialized]
        internal int rjlth = -1;
        [NonSerialized]
        internal bool rjslc = true;
        /// <summary>
        /// Defaults: a fully opaque image and a 10 by 10 tile grid.
        /// </summary>
        internal int m_iImageAlpha = 255;
        internal int m_iTileCountHeight = 10;
        internal int m_iTileCountWidth = 10;

        public RectangleFill()
        {
            this.Initialize();
        }
        
        public RectangleFill(Rectangle3D owner) : base(owner)
        {
            this.Initialize();
        }

        /// <summary>
        /// The handle and material are released only on the disposing path; the fields are reset on
        /// both paths.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (0 <= this.rjlth)
                {
                    xtoyp.rjokw(this.rjleg, ref this.rjlth);
                }


                if (this.m_material != null)
                {
                    this.m_material.Dispose();
                }
            }


            this.m_image = null;
            this.rjlth = -1;
            this.m_material = null;
            base.Dispose(disposing);
        }

        private void Initialize()
        {
            this.CreateMaterial();
        }

        protected virtual void CreateMaterial()
        {
            this.m_material = new Material3D(this);
        }

        /// <summary>
        /// The old material is disposed only when it is replaced by a different object. A null
        /// value gets a new default material, so Material never reads null after a set.
        /// </summary>
        private void SetMaterial(Material3D value)
        {
            if (this.m_material != null && this.m_material != value)
            {
                this.m_material.Dispose();
            }


            this.m_material = value;


            if (this.m_material != null)
            {
                this.m_material.rjxjy(this);


                return;
            }


            this.CreateMaterial();
        }

        /// <summary>
        /// The renderer handle is released before the image changes. A null image leaves rjqpj,
        /// rjqpg and rjqph at their old values, but a rebuild is still marked.
        /// </summary>
        private void SetImage(BitmapFrame value)
        {
            this.m_image = value;


            if (0 <= this.rjlth)
            {
                xtoyp.rjokw(this.rjleg, ref this.rjlth);
            }


            if (this.m_image != null)
            {
                this.rjqpj = ChartTools.rjqsj(this.m_image);
                SizeFloat imageSize = this.rjqpj.rjqzs();
                this.rjqpg = (int) imageSize.Width;
                this.rjqph = (int) imageSize.Height;
            }


            this.rjslc = true;
        }

        /// <summary>
        /// Nothing happens when the value is unchanged, for example setting 255 while it is 255.
        /// This method sends its own notification, so the ImageAlpha setter does not call rjxjx.
        /// </summary>
        private void SetImageAlpha(int value)
        {
            if (value != this.m_iImageAlpha)
            {
                this.m_iImageAlpha = value;


                if (0 <= this.rjlth)
                {
                    xtoyp.rjokw(this.rjleg, ref this.rjlth);
                }


                this.rjslc = true;
                this.rjxjx(this, this, System.UInt32.MinValue, "");
            }
        }

        /// <summary>
        /// Releases the handle only when an owner chain exists and a handle is held.
        /// </summary>
        internal void rjokw()
        {
            if (this.rjleg != null)
            {
                if (0 <= this.rjlth)
                {
                    xtoyp.rjokw(this.rjleg, ref this.rjlth);


                    return;
                }
            }
        }

        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// With no owner nothing is forwarded and rjslc stays set, so a pending rebuild is passed
        /// on after a later attach and change.
        /// </summary>
        internal override void rjxjx(object sender, object source, uint flags, string propertyName)
        {
            if (this.rjqpt != null)
            {
                (this.rjqpt as Rectangle3D).rjslc = this.rjslc || (this.rjqpt as Rectangle3D).rjslc;
                base.rjxjx(this, source, flags, propertyName);
                // Cleared after forwarding so that the same change is not pushed to the owner
                // twice.
                this.rjslc = false;
            }
        }

        [Description("Series material.")]
        public Material3D Material
        {
            get
            {
                return this.m_material;
            }
            set
            {
                this.SetMaterial(value);
                this.rjxjx(this, this, System.UInt32.MinValue, "");
            }
        }

        [Description("Image object.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public BitmapFrame Image
        {
            get
            {
                return this.m_image;
            }
            // rjprr is called before the change notification is sent.
            set
            {
                this.SetImage(value);
                this.rjprr(System.UInt32.MinValue, null);
                this.rjxjx(this, this, System.UInt32.MinValue, "");
            }
        }

        [Description("Image alpha. 0 is transparent, 255 fully visible (opaque).")]
        public int ImageAlpha
        {
            get
            {
                return this.m_iImageAlpha;
            }
            set
            {
                this.SetImageAlpha(value);
            }
        }

        [Description("Fill layout.")]
        public FillLayout Layout
        {
            get
            {
                return this.m_enumLayout;
            }
            // rjsrt only tells Stretched apart from every other layout value.
            set
            {
                this.m_enumLayout = value;
                this.rjslc = true;
                this.rjxjx(this, this, System.UInt32.MinValue, "");
            }
        }

        [Description("Tile count on height dimension.")]
        public int TileCountHeight
        {
            get
            {
                return this.m_iTileCountHeight;
            }
            set
            {
                this.m_iTileCountHeight = value;
                this.rjslc = true;
                this.rjxjx(this, this, System.UInt32.MinValue, "");
            }
        }

        [Description("Tile count on width dimension.")]
        public int TileCountWidth
        {
            get
            {
                return this.m_iTileCountWidth;
            }
            set
            {
                this.m_iTileCountWidth = value;
                this.rjslc = true;
                this.rjxjx(this, this, System.UInt32.MinValue, "");
            }
        }

        [Description("Use Image when drawing.")]
        public bool UseImage
        {
            get
            {
                return this.m_bUseImage;
            }
            set
            {
                this.m_bUseImage = value;
                this.rjslc = true;
                this.rjxjx(this, this, System.UInt32.MinValue, "");
            }
        }
    }
}

/*
 * Describes a bitmap fill for a 3D surface mesh: the source image, its alpha, horizontal and
 * vertical mirroring, and antialiasing. Setting an image releases any texture resource the chart
 * already holds for this fill, then converts the new image to 32-bit bitmap data. m_resourceIndex
 * tracks that resource, and -1 means none is held. Property setters report changes through the
 * overridden OnPropertyChanged, which adds flags 32 and 64 to the change code before passing it
 * on. Dispose and deserialization reset the resource index to -1.
 */
namespace ElvaRo.WPF.Charting.Views.View3D
{
    using System;
    using System.ComponentModel;
    using System.Windows.Controls;
    using System.Windows.Media.Imaging;

    /// <summary>
    /// Bitmap fill for 3D surface mesh.
    /// </summary>
    [Serializable]
    [Description("Bitmap fill for 3D surface mesh.")]
    public class BitmapFill3D : ChartNode
    {
        [Description("Antialias.")]
        public bool Antialias
        {
            get
            {
                return this.m_bAntialias;
            }

            // Notifies on every assignment, even when the value is unchanged, unlike the alpha and
            // mirror setters.
            set
            {
                this.m_bAntialias = value;
                this.OnPropertyChanged(this, this, 0, "");
            }
        }

        [Description("Image alpha. 0 is transparent, 255 fully visible (opaque).")]
        public int ImageAlpha
        {
            get
            {
                return this.m_iImageAlpha;
            }

            // No range check is made here, so any int is stored as given.
            set
            {
                this.SetImageAlpha(value);
            }
        }

        [Description("Image object.")]
        [DefaultValue(null)]
        public BitmapFrame Image
        {
            get
            {
                return this.m_image;
            }

            // SetImage replaces the bitmap data first, and only then is the node told of the
            // change.
            set
            {
                this.SetImage(value);
                this.SetProperty(0, null);
                this.OnPropertyChanged(this, this, 0, "");
            }
        }

        [Description("Flip image horizontally.")]
        public bool MirrorHorizontal
        {
            get
            {
                return this.m_bMirrorHorizontal;
            }

            set
            {
                this.SetMirrorHorizontal(value);
            }
        }

        [Description("Flip image vertically.")]
        public bool MirrorVertical
        {
            get
            {
                return this.m_bMirrorVertical;
            }

            set
            {
                this.SetMirrorVertical(value);
            }
        }

        internal bool m_bMirrorHorizontal;

        internal bool m_bMirrorVertical;

        internal bool m_bAntialias = true;

        internal int m_iImageAlpha = 255;

        /// <summary>
        /// Not serialized; SetImage rebuilds it from m_image.
        /// </summary>
        [NonSerialized]
        internal global::ElvaRo.RenderingDefinitions.IBitmapData m_texture;

        internal BitmapFrame m_image = null;

        [NonSerialized]
        internal int m_resourceIndex = -1;

        public BitmapFill3D()
        {
            this.Init();
        }

        public BitmapFill3D(IChartNode owner) : base(owner)
        {
            this.Init();
        }

        /// <summary>
        /// The texture is released only on an explicit dispose, but the image and the index are
        /// cleared on both paths.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (0 <= this.m_resourceIndex)
                {
                    global::ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(this.m_Chart, ref this.m_resourceIndex);
                }
            }

            this.m_image = null;
            this.m_resourceIndex = -1;
            base.Dispose(disposing);
        }

        private void Init()
        {
        }

        /// <summary>
        /// Any texture already made for the old image is released before bitmap data is built from
        /// the new one; a null image builds none.
        /// </summary>
        private void SetImage(BitmapFrame image)
        {
            this.m_image = image;
            if (0 <= this.m_resourceIndex)
            {
                global::ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(this.m_Chart, ref this.m_resourceIndex);
            }

            if (this.m_image != null)
            {
                this.m_texture = ChartTools.Make32BitBitmapData(this.m_image);
            }
        }

        /// <summary>
        /// Only a real change releases the texture resource and notifies; assigning the current
        /// value does nothing.
        /// </summary>
        private void SetImageAlpha(int alpha)
        {
            if (alpha != this.m_iImageAlpha)
            {
                this.m_iImageAlpha = alpha;
                global::ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(this.m_Chart, ref this.m_resourceIndex);
                this.OnPropertyChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Notifies only when the flag actually flips.
        /// </summary>
        private void SetMirrorHorizontal(bool mirror)
        {
            if (mirror != this.m_bMirrorHorizontal)
            {
                this.m_bMirrorHorizontal = mirror;

                this.OnPropertyChanged(this, this, 0, "");
            }
        }

        private void SetMirrorVertical(bool mirror)
        {
            if (mirror != this.m_bMirrorVertical)
            {
                this.m_bMirrorVertical = mirror;

                this.OnPropertyChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Unlike Dispose, this also requires a chart, since the release goes through m_Chart.
        /// </summary>
        internal void ReleaseResource()
        {
            if (this.m_Chart != null && 0 <= this.m_resourceIndex)
            {
                global::ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(this.m_Chart, ref this.m_resourceIndex);
            }
        }

        [System.Runtime.Serialization.OnDeserialized]
        private void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            // The index is not serialized, so after deserialization it would hold 0, the int
            // default, rather than its -1 initializer. Resetting it keeps 0 from being read as a
            // held texture.
            this.m_resourceIndex = -1;
        }

        /// <summary>
        /// The sender argument is replaced with this node, and the two bits are ORed in, so flags
        /// the caller already set are kept.
        /// </summary>
        internal override void OnPropertyChanged(object avwyh, object avwyi, uint avwyj, string avwyk)
        {
            avwyj |= 32;
            avwyj |= 64;
            base.OnPropertyChanged(this, avwyi, avwyj, avwyk);
        }

        /// <summary>
        /// Returns an empty string rather than the type name.
        /// </summary>
        public override string ToString()
        {
            return "";
        }
    }
}

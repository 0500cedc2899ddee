namespace ElvaRo.WPF.ChartingMVVM.Views.View3D
{
    using global::System;
    using global::System.Windows;
    using global::System.Windows.Media.Imaging;
    using global::System.ComponentModel;
    using global::System.Runtime.Serialization;

    /// <summary>
    /// 3D fill pattern with bitmap.
    /// </summary>
    [Serializable]
    [Description("Bitmap fill for 3D surface mesh.")]
    public class BitmapFill3D : ChartNode
    {
        /// <summary>
        /// Defaults match the property metadata (255, false, false, true). The changed callbacks
        /// compare against these fields, so they must start equal to the property defaults.
        /// </summary>
        internal int m_iImageAlpha = 255;
        internal bool m_bMirrorHorizontal = false;
        internal bool m_bMirrorVertical = false;
        internal bool m_bAntialias = true;
        /// <summary>
        /// The image, holder id and pixel cache are left out of serialization. A deserialized fill
        /// has no image or pixel cache until Image is set.
        /// </summary>
        [NonSerialized] internal BitmapFrame m_objImage;
        /// <summary>
        /// -1 means no holder is held. Dispose, ReplaceImage and Destroy_HolderID release only
        /// when the id is 0 or more.
        /// </summary>
        [NonSerialized] internal int m_nHolderID = -1;
        // Private cache.
        [NonSerialized] internal ElvaRo.RenderingDefinitions.IBitmapData m_pixels = null; // filled by Make32BitBitmapData

        #region Public constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public BitmapFill3D()
        {
            this.indprivate_init();
        }

        /// <summary>
        /// Constructor with owner.
        /// </summary>
        /// <param name="owner">
        /// Owner of this object.
        /// Objects owned by view will be disposed with view.
        /// </param>
        public BitmapFill3D(IChartNode owner) :
            base(owner)
        {
            this.indprivate_init();
        }

        #endregion Public constructors

        #region Protected dispose
        /// <summary>
        /// Called by Component.Dispose() to release resources.
        /// </summary>
        /// <param name="disposing">
        /// When called from Dispose(), disposing = true, and will dispose all resources of the object managed objects.
        /// Call GC.SuppressFinalize if you implement a finalizer.
        /// When called from finalizer, i.e. Dispose(), GC.SuppressFinalize must NOT be called.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // The holder is released only on an explicit dispose, because the release goes through
            // the chart owner. The image and the id are reset on both paths.
            if(disposing)
            {
                if (0 <= this.m_nHolderID)
                {
                    ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(m_chart, ref m_nHolderID);
                }
            }
            this.m_objImage = null;
            this.m_nHolderID = -1;
            base.Dispose(disposing);
        }

        #endregion Protected dispose

        #region Private routines

        private void indprivate_init()
        {
        }

        /// <summary>
        /// Order matters: the image is stored, then any current holder is released, then the pixel
        /// cache is refilled from the new frame. A null frame leaves m_pixels as it was.
        /// </summary>
        void ReplaceImage(BitmapFrame value)
        {
            this.m_objImage = value;
            if (0 <= m_nHolderID)
            {
                ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(m_chart, ref m_nHolderID);
            }
            if (m_objImage != null)
                m_pixels = ChartTools.Make32BitBitmapData(m_objImage);
        }

        /// <summary>
        /// An alpha change releases the holder. The mirror changes below keep the holder and only
        /// invalidate.
        /// </summary>
        void SetImageAlpha(int value)
        {
            if (value != m_iImageAlpha)
            {
                m_iImageAlpha = value;
                ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(m_chart, ref m_nHolderID);
                ChildPropertyChanged(this, this, 0u, "");
            }
        }

        void SetMirrorHorizontal(bool value)
        {
            if (value != m_bMirrorHorizontal)
            {
                m_bMirrorHorizontal = value;
                ChildPropertyChanged(this, this, 0u, "");
            }
        }

        void SetMirrorVertical(bool value)
        {
            if (value != m_bMirrorVertical)
            {
                m_bMirrorVertical = value;
                ChildPropertyChanged(this, this, 0u, "");
            }
        }

        #endregion Private routines

        #region Friend methods

        /// <summary>
        /// Makes bitmap be removed from memory if this fill is not used anywhere,
        /// of any data series.
        /// </summary>
        internal void Destroy_HolderID()
        {
            // Needs both an owner and a held id. A fill that was never attached to a chart skips
            // the release.
            if (m_chart != null && m_nHolderID >= 0)
            {
                ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(m_chart, ref m_nHolderID);
            }
        }

        /// <summary>
        /// Binary deserialization runs no constructor or field initializer. m_nHolderID would
        /// therefore come back as 0 and be taken for a held id, so it is reset to -1 here.
        /// </summary>
        [OnDeserialized]
        void OnDeserialized(StreamingContext context)
        {
            m_nHolderID = -1;
        }

        #endregion Friend methods

        internal override void ChildPropertyChanged(object source, object changeObject, uint nLayerFlags, string strPropertyName)
        {
            // Every invalidation from this fill adds flags 32 and 64 to the caller's flags. It
            // also names this fill as the source, whatever source was passed in.
            nLayerFlags |= 32u;
            nLayerFlags |= 64u;
            base.ChildPropertyChanged(this, changeObject, nLayerFlags, strPropertyName);
        }

        #region Public methods

        /// <summary>
        /// Returns string that describes current setting values.
        /// </summary>
        /// <returns>
        /// String with current setting values.
        /// </returns>
        public override string ToString()
        {
            return "";
        }
        #endregion Public methods

        #region Impl

        /// <summary>
        /// Called when image property has changed.
        /// </summary>
        /// <param name="sender">
        /// The Sender Object</param>
        /// <param name="e">DependencyPropertyChangedEventArgs</param>
        internal static void ImageChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            BitmapFill3D fillEdit = (BitmapFill3D)sender;
            BitmapFrame objImage = (BitmapFrame)e.NewValue;
            // Frames are compared by reference, so assigning an equal but distinct frame still
            // rebuilds the pixel cache.
            if (fillEdit.m_objImage == objImage)
            {
                return;
            }
            // The pixel cache is refreshed before the parent redraws, so the redraw sees the new
            // image.
            fillEdit.ReplaceImage(objImage);
            fillEdit.InvalidateChart(0u, null);
        }

        /// <summary>
        /// Called when image alpha property has changed.
        /// </summary>
        /// <param name="sender">
        /// The Sender Object</param>
        ///<param name="e">
        /// DependencyPropertyChangedEventArgs</param>
        internal static void ImageAlphaChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            BitmapFill3D fillEdit = (BitmapFill3D)sender;
            int nNewValue = (int)e.NewValue;
            if (fillEdit.m_iImageAlpha == nNewValue)
            {
                return;
            }
            // Through the property, an alpha change always goes to SetImageAlpha, which
            // releases the holder and invalidates.
            fillEdit.SetImageAlpha(nNewValue);
        }

        internal static void MirrorHorizontalChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            BitmapFill3D fillEdit = (BitmapFill3D)sender;
            bool bNewValue = (bool)e.NewValue;
            if (fillEdit.m_bMirrorHorizontal == bNewValue)
            {
                return;
            }
            // Mirror changes go through the Invalidate override, so they carry its extra layer
            // flags.
            fillEdit.SetMirrorHorizontal(bNewValue);
        }

        internal static void MirrorVerticalChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            BitmapFill3D fillEdit = (BitmapFill3D)sender;
            bool bNewValue = (bool)e.NewValue;
            if (fillEdit.m_bMirrorVertical == bNewValue)
            {
                return;
            }
            fillEdit.SetMirrorVertical(bNewValue);
        }

        internal static void AntialiasChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            BitmapFill3D fillEdit = (BitmapFill3D)sender;
            bool bNewValue = (bool)e.NewValue;
            if (fillEdit.m_bAntialias == bNewValue)
            {
                return;
            }
            // Antialias goes through InvalidateParent, unlike the mirror flags, so it does not
            // pass through the Invalidate override of this class.
            fillEdit.m_bAntialias = bNewValue;
            fillEdit.InvalidateChart(0u, null);
        }

        #endregion Impl
        

        #region Freezable impl
        /// <summary>
        /// Static property that defines Image property.
        /// </summary>
        public static readonly DependencyProperty ImageProperty = DependencyProperty.Register(
            "Image", typeof(BitmapFrame), typeof(BitmapFill3D),
            new PropertyMetadata(null, ImageChanged));
        /// <summary>
        /// Gets or sets image object.
        /// This is a dependency property.
        /// </summary>
        /// <seealso cref="ImageProperty"/>
        [DefaultValue(null)]
        [Description("Gets or sets image object. This is a dependency property.")]
        public BitmapFrame Image
        {
            get
            {
                return (BitmapFrame)(GetValue(ImageProperty));
            }
            set
            {
                SetValue(ImageProperty, value);
            }
        }

        /// <summary>
        /// Static property that defines ImageAlpha property.
        /// </summary>
        public static readonly DependencyProperty ImageAlphaProperty = DependencyProperty.Register(
            "ImageAlpha", typeof(int), typeof(BitmapFill3D), new PropertyMetadata(255, ImageAlphaChanged));
        /// <summary>
        /// Gets or sets image alpha.
        /// 0 is transparent, 255 fully visible.
        /// This is a dependency property.
        /// </summary>
        /// <seealso cref="ImageAlphaProperty"/>
        [Description("Gets or sets image alpha. 0 is transparent, 255 fully visible. This is a dependency property.")]
        public int ImageAlpha
        {
            get
            {
                return (int)(GetValue(ImageAlphaProperty));
            }
            set
            {
                SetValue(ImageAlphaProperty, value);
            }
        }

        /// <summary>
        /// Static property that defines MirrorHorizontal property.
        /// </summary>
        public static readonly DependencyProperty MirrorHorizontalProperty = DependencyProperty.Register(
            "MirrorHorizontal", typeof(bool), typeof(BitmapFill3D), new PropertyMetadata(false, MirrorHorizontalChanged));
        /// <summary>
        /// Gets or sets if flip image horizontally.
        /// This is a dependency property.
        /// </summary>
        /// <seealso cref="MirrorHorizontalProperty"/>
        [Description("Gets or sets if flip image horizontally. This is a dependency property.")]
        public bool MirrorHorizontal
        {
            get
            {
                return (bool)(GetValue(MirrorHorizontalProperty));
            }
            set
            {
                SetValue(MirrorHorizontalProperty, value);
            }
        }

        /// <summary>
        /// Static property that defines MirrorVertical property.
        /// </summary>
        public static readonly DependencyProperty MirrorVerticalProperty = DependencyProperty.Register(
            "MirrorVertical", typeof(bool), typeof(BitmapFill3D), new PropertyMetadata(false, MirrorVerticalChanged));
        /// <summary>
        /// Gets or sets if mirror bitmap vertically.
        /// This is a dependency property.
        /// </summary>
        /// <seealso cref="MirrorVerticalProperty"/>
        [Description("Gets or sets if mirror bitmap vertically. This is a dependency property.")]
        public bool MirrorVertical
        {
            get
            {
                return (bool)(GetValue(MirrorVerticalProperty));
            }
            set
            {
                SetValue(MirrorVerticalProperty, value);
            }
        }

        /// <summary>
        /// Static property that defines Antialias property.
        /// </summary>
        public static readonly DependencyProperty AntialiasProperty = DependencyProperty.Register(
            "Antialias", typeof(bool), typeof(BitmapFill3D), new PropertyMetadata(true, AntialiasChanged));
        /// <summary>
        /// Gets or sets if antialias.
        /// This is a dependency property.
        /// </summary>
        /// <seealso cref="AntialiasProperty"/>
        [Description("Gets or sets if antialias. This is a dependency property.")]
        public bool Antialias
        {
            get
            {
                return (bool)(GetValue(AntialiasProperty));
            }
            set
            {
                SetValue(AntialiasProperty, value);
            }
        }

        /// <summary>
        /// Describes how to create a new instance of BitmapFill3D.
        /// </summary>
        /// <returns>
        /// A new instance of BitmapFill3D.
        /// </returns>
        protected override Freezable CreateInstanceCore()
        {
            // The new instance starts with holder id -1, no image and no pixel cache.
            return new BitmapFill3D();
        }

        #endregion Freezable impl
    }
}

using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Imaging;
using ElvaRo;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.TypeConverters;

namespace ElvaRo.WPF.ChartingMVVM.Views.View3D
{
    using SizeFloat = ElvaRo.RenderingDefinitions.SizeFloat;
    /// <summary>
    /// Rectangle visual properties.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Rectangle visual properties.")]
    public class RectangleFill: ChartNode
    {
        #region Fields

        # region Fields: Dependency Properties

        public static readonly DependencyProperty MaterialProperty = DependencyProperty.Register("Material", typeof(ElvaRo.WPF.ChartingMVVM.Views.View3D.Material3D), typeof(RectangleFill), new PropertyMetadata(null, MaterialChanged));
        public static readonly DependencyProperty ImageProperty = DependencyProperty.Register("Image", typeof(BitmapFrame), typeof(RectangleFill), new PropertyMetadata(null, ImageChanged));
        public static readonly DependencyProperty ImageAlphaProperty = DependencyProperty.Register("ImageAlpha", typeof(int), typeof(RectangleFill), new PropertyMetadata(255, ImageAlphaChanged));
        public static readonly DependencyProperty LayoutProperty = DependencyProperty.Register("Layout", typeof(FillLayout), typeof(RectangleFill), new PropertyMetadata(FillLayout.Stretch, LayoutChanged));
        public static readonly DependencyProperty TileCountHeightProperty = DependencyProperty.Register("TileCountHeight", typeof(int), typeof(RectangleFill), new PropertyMetadata(10, TileCountHeightChanged));
        public static readonly DependencyProperty TileCountWidthProperty = DependencyProperty.Register("TileCountWidth", typeof(int), typeof(RectangleFill), new PropertyMetadata(10, TileCountWidthChanged));
        public static readonly DependencyProperty UseImageProperty = DependencyProperty.Register("UseImage", typeof(bool), typeof(RectangleFill), new PropertyMetadata(false, UseImageChanged));

        #endregion Fields: Dependency Properties

        # region Fields: Private

        [NonSerialized]
        internal int m_iImageWidth;
        [NonSerialized]
        internal int m_iImageHeight;
        [NonSerialized]
        internal int m_texture = -1;
        [NonSerialized]
        internal IBitmapData m_bitmapData;
        /// <summary>
        /// Starts true so the first draw builds its draw data.
        /// </summary>
        [NonSerialized]
        internal bool m_bIsDrawDataDirty = true;

        /// <summary>
        /// These fields mirror the dependency properties and must start at the same defaults as the
        /// metadata (255, 10, 10, Stretch, false, null). The change callbacks compare against these
        /// fields. If ImageAlpha's field started at 0, setting the property to 0 would be skipped
        /// as "unchanged".
        /// </summary>
        internal Material3D m_material;
        internal FillLayout m_enumLayout;
        internal int m_iImageAlpha = 255;
        internal int m_iTileCountHeight = 10;        
        internal int m_iTileCountWidth = 10;
        internal bool m_bUseImage;
        internal BitmapFrame m_image;

        #endregion Fields: Private

        #endregion Fields

        #region Construction

        //1.
        public RectangleFill()
        {
            // Every instance gets its own material at construction, so Material is not null after
            // construction despite the null metadata default.
            this.Construct();
        }

        //2.
        /// <param name="owner">Object that owns this RectangleFill.</param>
        public RectangleFill(Rectangle3D owner)
            : base(owner)
        {
            this.Construct();
        }

        #endregion Construction

        #region Destruction

        /// <summary>
        /// The texture and material are released only when disposing is true, but the fields are
        /// cleared either way. Resetting m_texture to -1 makes any later "0 &lt;= m_texture" check
        /// skip the chart call.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (0 <= m_texture)
                {
                    m_chart.DisposeTexture(ref m_texture);
                }

                if (m_material != null)
                {
                    m_material.Dispose();
                }
            }
            m_image = null;
            m_texture = -1;
            m_material = null;

            base.Dispose(disposing);
        }

        #endregion Destruction

        #region Methods: Private

        private void Construct()
        {
            this.CreateMaterial();
        }

        /// <summary>
        /// SetCurrentValue leaves any binding on Material in place. The MaterialChanged it raises
        /// finds m_material already equal to the new value and returns early, so this does not
        /// recurse.
        /// </summary>
        protected virtual void CreateMaterial()
        {
            m_material = new Material3D(this);
            SetCurrentValue(MaterialProperty, m_material);
        }

        /// <summary>
        /// The previous material is disposed only when it is a different object, so reassigning the
        /// same instance keeps it alive. A null value is never kept: CreateMaterial puts a fresh
        /// material in its place.
        /// </summary>
        private void SetMaterial(Material3D value)
        {
            if (m_material != null
                && m_material != value)
            {
                m_material.Dispose();
            }
            m_material = value;
            if (m_material != null)
            {
                m_material.SetSubNodeOwners(this);
            }
            else
            {
                this.CreateMaterial();
            }
        }

        /// <summary>
        /// Any existing texture was built from the old image, so it is dropped before the new
        /// bitmap data is made. Width and height come from the 32-bit copy and are truncated to
        /// int. For example, 255.9 becomes 255.
        /// </summary>
        private void SetImage(BitmapFrame value)
        {
            m_image = value;

            if (0 <= m_texture)
            {
                m_chart.DisposeTexture(ref m_texture);
            }

            if (m_image != null)
            {
                m_bitmapData = ChartTools.Make32BitBitmapData(m_image);
                SizeFloat size = m_bitmapData.GetSize();
                m_iImageWidth = (int)size.Width;
                m_iImageHeight = (int)size.Height;
            }
            // Set even when the image is null, so the owner redraws without it.
            m_bIsDrawDataDirty = true;
        }

        /// <summary>
        /// The texture depends on the alpha, so it is dropped whenever the alpha changes. This path
        /// notifies the owner through angla rather than InvalidateChart. The value
        /// is not range-checked here.
        /// </summary>
        private void SetImageAlpha(int value)
        {
            if (value != m_iImageAlpha)
            {
                m_iImageAlpha = value;

                if (0 <= m_texture)
                {
                    m_chart.DisposeTexture(ref m_texture);
                }
                m_bIsDrawDataDirty = true;
                ChildPropertyChanged(this, this, 0, "");
            }
        }

        internal void DisposeTexture()
        {
            if (m_chart != null &&
                0 <= m_texture)
            {
                m_chart.DisposeTexture(ref m_texture);
            }
        }
        #endregion Methods: Private

        #region Methods: Public

        public override string ToString()
        {
            return "";
        }

        #endregion Methods: Public

        #region Methods: Internal

        /// <summary>
        /// The owner must be a Rectangle3D. The "as" cast gives null for any other owner type, and
        /// the next line then throws. The flag is OR-merged so an owner already marked dirty stays
        /// dirty. With no owner nothing is relayed and the local flag stays set.
        /// </summary>
        internal override void ChildPropertyChanged(object relayer, object source, uint flags, string param)
        {
            if (m_owner != null)
            {
                (m_owner as Rectangle3D).m_rectangleFillNeesUpdate |= m_bIsDrawDataDirty;
                base.ChildPropertyChanged(this, source, flags, param);
                // Cleared only after the relay, because the owner now carries the dirty state.
                m_bIsDrawDataDirty = false;
            }
        }

        internal static void MaterialChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RectangleFill rectangleFill = (RectangleFill)d;
            Material3D value = (Material3D)e.NewValue;

            // Equal means SetMaterial or CreateMaterial has already applied this value.
            if (rectangleFill.m_material == value)
            {
                return;
            }

            rectangleFill.SetMaterial(value);
            rectangleFill.InvalidateChart(0);
        }

        internal static void ImageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RectangleFill rectangleFill = (RectangleFill)d;
            BitmapFrame value = (BitmapFrame)e.NewValue;

            if (rectangleFill.m_image == value)
            {
                return;
            }

            rectangleFill.SetImage(value);
            rectangleFill.InvalidateChart(0);
        }

        internal static void ImageAlphaChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RectangleFill rectangleFill = (RectangleFill)d;
            int value = (int)e.NewValue;

            if (rectangleFill.m_iImageAlpha == value)
            {
                return;
            }

            // Redraw comes from the angla call inside SetImageAlpha, not from
            // InvalidateChart.
            rectangleFill.SetImageAlpha(value);
        }

        internal static void LayoutChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RectangleFill rectangleFill = (RectangleFill)d;
            FillLayout value = (FillLayout)e.NewValue;

            if (rectangleFill.m_enumLayout == value)
            {
                return;
            }

            rectangleFill.m_enumLayout = value;
            rectangleFill.m_bIsDrawDataDirty = true;
            rectangleFill.InvalidateChart(0);
        }

        internal static void TileCountHeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RectangleFill rectangleFill = (RectangleFill)d;
            int value = (int)e.NewValue;

            if (rectangleFill.m_iTileCountHeight == value)
            {
                return;
            }

            rectangleFill.m_iTileCountHeight = value;
            rectangleFill.m_bIsDrawDataDirty = true;
            rectangleFill.InvalidateChart(0);
        }

        internal static void TileCountWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RectangleFill rectangleFill = (RectangleFill)d;
            int value = (int)e.NewValue;

            if (rectangleFill.m_iTileCountWidth == value)
            {
                return;
            }

            rectangleFill.m_iTileCountWidth = value;
            rectangleFill.m_bIsDrawDataDirty = true;
            rectangleFill.InvalidateChart(0);
        }

        internal static void UseImageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RectangleFill rectangleFill = (RectangleFill)d;
            bool value = (bool)e.NewValue;

            if (rectangleFill.m_bUseImage == value)
            {
                return;
            }

            rectangleFill.m_bUseImage = value;
            rectangleFill.m_bIsDrawDataDirty = true;
            rectangleFill.InvalidateChart(0);
        }

        #endregion Methods: Internal

        #region Properties: Public

        /// <summary>
        /// Series material.
        /// </summary>
        [Description("Series material.")]
        public Material3D Material
        {
            get
            {
                return (Material3D)GetValue(MaterialProperty);
            }
            set
            {
                SetValue(MaterialProperty, value);
            }
        }


        /// <summary>
        /// Image object.
        /// </summary>
        [DefaultValue(null)]
        [Description("Image object.")]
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
        }

        /// <summary>
        /// Image alpha. 0 is transparent, 255 fully visible (opaque).
        /// </summary>
        [Description("Image alpha. 0 is transparent, 255 fully visible (opaque).")]
        public int ImageAlpha
        {
            get
            {
                return (int)GetValue(ImageAlphaProperty);
            }
            set
            {
                SetValue(ImageAlphaProperty, value);
            }
        }

        /// <summary>
        /// Fill layout.
        /// </summary>
        [Description("Fill layout.")]
        public FillLayout Layout
        {
            get
            {
                return (FillLayout)GetValue(LayoutProperty);
            }
            set
            {
                SetValue(LayoutProperty, value);
            }
        }

        /// <summary>
        /// Tile count on height dimension.
        /// </summary>
        [Description("Tile count on height dimension.")]
        public int TileCountHeight
        {
            get
            {
                return (int)GetValue(TileCountHeightProperty);
            }
            set
            {
                SetValue(TileCountHeightProperty, value);
            }
        }

        /// <summary>
        /// Tile count on width dimension.
        /// </summary>
        [Description("Tile count on width dimension.")]
        public int TileCountWidth
        {
            get
            {
                return (int)GetValue(TileCountWidthProperty);
            }
            set
            {
                SetValue(TileCountWidthProperty, value);
            }
        }

        /// <summary>
        /// Use Image when drawing.
        /// </summary>
        [Description("Use Image when drawing.")]
        public bool UseImage
        {
            get
            {
                return (bool)GetValue(UseImageProperty);
            }
            set
            {
                SetValue(UseImageProperty, value);
            }
        }

        #endregion Properties: Public

        #region Methods: Freezable

        /// <summary>
        /// See base class.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            // The parameterless constructor gives the copy no owner and its own new material.
            return new RectangleFill();
        }

        /// <summary>
        /// See base class.
        /// </summary>
        protected override void ClonePrivates(Freezable sourceFreezable)
        {
            // Only the cached image size is copied. The texture handle and bitmap data are not, so
            // a clone never shares or disposes the source's texture.
            base.ClonePrivates(sourceFreezable);
            RectangleFill rect = sourceFreezable as RectangleFill;

            m_iImageWidth = rect.m_iImageWidth;
            m_iImageHeight = rect.m_iImageHeight;
        }

        #endregion Methods: Freezable
    }
}

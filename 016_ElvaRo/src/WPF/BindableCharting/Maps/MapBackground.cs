// The native background handle is the chart texture (LanneRen.MapDrawing creates it from m_imageData), freed through the chart.
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Imaging;

using ElvaRo.WPF.BindableCharting.TypeConverters;
using ElvaRo.Common.InternalExtensions;

namespace ElvaRo.WPF.BindableCharting.Maps
{
    /// <summary>
    /// Serializable map background. Native-side state (image data, layer index, handles, owner) is
    /// marked NonSerialized and is not carried through serialization. Bounds, alpha, visibility and
    /// image are kept in fields that mirror the dependency properties.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [System.ComponentModel.DescriptionAttribute("Map background.")]
    public class MapBackground : ChartNode
    {
        [NonSerialized]
        internal ElvaRo.RenderingDefinitions.IBitmapData m_imageData;
        [NonSerialized]
        internal int m_layerIndex;
        [NonSerialized]
        internal int m_mapBackgroundHandle;
        [NonSerialized]
        internal Map m_owner;
        internal BitmapFrame m_image;
        internal double m_dLongitudeMin = -180d;
        internal double m_dLongitudeMax = 180d;
        internal double m_dLatitudeMin = -90d;
        internal double m_dLatitudeMax = 90d;
        internal int m_iImageAlpha = 255;
        internal bool m_bVisible = true;
        /// <summary>
        /// -1 means no native background resource exists. Dispose and the alpha callback treat any
        /// value &gt;= 0 as a live resource that must be destroyed.
        /// </summary>
        [NonSerialized]
        internal int m_texture = -1;

        public MapBackground()
        {
            Construct();
        }

        public MapBackground(Map owner)
            : base(owner)
        {
            m_owner = owner;
            Construct();
        }

        #region OnDeserialized
        /// <summary>
        /// Field initializers do not run on deserialization, so this NonSerialized field would come
        /// back as 0. Without this reset, 0 would pass the &gt;= 0 checks and a resource that was
        /// never created would be destroyed.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            m_texture = -1;
        }
        #endregion OnDeserialized

        /// <summary>
        /// The native destroy runs only when disposing. After the first Dispose the mask is -1, so
        /// a repeated Dispose makes no native call.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_texture >= 0)
                {
                    if (m_chart != null) m_chart.DisposeTexture(ref m_texture);
                }
            }

            // Reset even when not disposing, so later checks on the mask never act on a stale
            // handle.
            m_texture = -1;
            m_image = null;
            m_owner = null;

            base.Dispose(disposing);
        }

        protected void Construct()
        {
        }

        /// <summary>
        /// Returns name of the object i.e. the type AxisX, ScatterSeries etc.
        /// </summary>
        public override string ToString()
        {
            return "";
        }

        #region FreezableImplementation

        /// <summary>
        /// A clone starts from the parameterless constructor, so its m_texture starts at
        /// -1 and it owns no native resource of its own.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new MapBackground();
        }

        protected override void ClonePrivates(System.Windows.Freezable sourceFreezable)
        {
            base.ClonePrivates(sourceFreezable);

            MapBackground sourceChartNode = sourceFreezable as MapBackground;

            // The owner, background handle and layer index are shared with the source. The
            // resource mask and image data are not copied.
            m_owner = sourceChartNode.m_owner;
            m_mapBackgroundHandle = sourceChartNode.m_mapBackgroundHandle;
            m_layerIndex = sourceChartNode.m_layerIndex;
        }

        #endregion FreezableImplementation

        #region Events

        /// <summary>
        /// Changes are forwarded only while attached; with no owner, the change is dropped. The
        /// owner's backgrounds are reapplied before the event goes up the chain, and this
        /// background is passed on as the sender.
        /// </summary>
        internal override void ChildPropertyChanged(object sender, object sender2, uint flags, string propertyStr)
        {
            if (base.m_owner != null)
            {
                // Re-read on every change, so m_owner follows the current Owner rather than the
                // cached one.
                m_owner = base.m_owner as Map;

                base.ChildPropertyChanged(this, sender2, flags, propertyStr);
            }
        }

        /// <summary>
        /// The new owner is cached only when none is cached yet. In that case the method reports
        /// true, whatever the base returned.
        /// </summary>
        internal override bool SetSubNodeOwners(IChartNodeInt owner)
        {
            bool bRet = base.SetSubNodeOwners(owner);

            if (m_owner == null)
            {
                bRet = true;
                m_owner = base.m_owner as Map;
            }

            return bRet;
        }

        #endregion Events

        #region PropertyChangedCallbacks

        internal static void OnLongitudeMinChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MapBackground background = (MapBackground)d;
            double newValue = (double)e.NewValue;
            // Each callback compares against its mirror field and returns early when the value is
            // equal, so setting the same value raises no redraw.
            if (background.m_dLongitudeMin == newValue)
            {
                return;
            }
            background.m_dLongitudeMin = newValue;
            // 16384u is the same value MapBackgroundCollection uses as its event mask.
            background.ChildPropertyChanged(background, background, 16384u, "");
        }

        internal static void OnLongitudeMaxChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MapBackground background = (MapBackground)d;
            double newValue = (double)e.NewValue;
            if (background.m_dLongitudeMax == newValue)
            {
                return;
            }
            background.m_dLongitudeMax = newValue;
            background.ChildPropertyChanged(background, background, 16384u, "");
        }

        internal static void OnLatitudeMinChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MapBackground background = (MapBackground)d;
            double newValue = (double)e.NewValue;
            if (background.m_dLatitudeMin == newValue)
            {
                return;
            }
            background.m_dLatitudeMin = newValue;
            background.ChildPropertyChanged(background, background, 16384u, "");
        }

        internal static void OnLatitudeMaxChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MapBackground background = (MapBackground)d;
            double newValue = (double)e.NewValue;
            if (background.m_dLatitudeMax == newValue)
            {
                return;
            }
            background.m_dLatitudeMax = newValue;
            background.ChildPropertyChanged(background, background, 16384u, "");
        }

        internal static void OnImageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MapBackground background = (MapBackground)d;
            BitmapFrame newValue = (BitmapFrame)e.NewValue;
            if (background.m_image == newValue)
            {
                return;
            }
            background.m_image = newValue;
            // The image data is rebuilt from the new frame before the native resource is released,
            // so no resource built from the old image is kept.
            background.m_imageData = (background.m_image != null ? new ElvaRo.RenderingEngine.BitmapDataWpf(background.m_image) : null);
            if (background.m_texture != -1)
            {
                if (background.m_chart != null) background.m_chart.DisposeTexture(ref background.m_texture);
            }
            background.ChildPropertyChanged(background, background, 16384u, "");
        }

        internal static void OnImageAlphaChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MapBackground background = (MapBackground)d;
            int newValue = (int)e.NewValue;
            if (background.m_iImageAlpha == newValue)
            {
                return;
            }
            background.m_iImageAlpha = newValue;
            // A new alpha also releases the native resource, the same way an image change does.
            if (background.m_texture >= 0)
            {
                if (background.m_chart != null) background.m_chart.DisposeTexture(ref background.m_texture);
            }
            background.ChildPropertyChanged(background, background, 16384u, "");
        }

        internal static void OnVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MapBackground background = (MapBackground)d;
            bool newValue = (bool)e.NewValue;
            if (background.m_bVisible == newValue)
            {
                return;
            }
            background.m_bVisible = newValue;
            background.ChildPropertyChanged(background, background, 16384u, "");
        }

        internal static object CoerceLongitudeMin(DependencyObject d, object baseValue)
        {
            MapBackground background = (MapBackground)d;
            double value = (double)baseValue;
            if (background.m_dLongitudeMax < value)
            {
                value = background.m_dLongitudeMax;
            }
            return value;
        }

        #endregion PropertyChangedCallbacks

        #region Properties

        /// <summary>
        /// Gets or sets min longitude. This is a dependency property.
        /// </summary>
        [System.ComponentModel.DescriptionAttribute("Gets or sets min longitude. This is a dependency property.")]
        public double LongitudeMin
        {
            get { return (double)GetValue(LongitudeMinProperty); }
            set { SetValue(LongitudeMinProperty, value); }
        }

        /// <summary>
        /// Gets or sets max longitude. This is a dependency property.
        /// </summary>
        [System.ComponentModel.DescriptionAttribute("Gets or sets max longitude. This is a dependency property.")]
        public double LongitudeMax
        {
            get { return (double)GetValue(LongitudeMaxProperty); }
            set { SetValue(LongitudeMaxProperty, value); }
        }

        /// <summary>
        /// Gets or sets min latitude. This is a dependency property.
        /// </summary>
        [System.ComponentModel.DescriptionAttribute("Gets or sets min latitude. This is a dependency property.")]
        public double LatitudeMin
        {
            get { return (double)GetValue(LatitudeMinProperty); }
            set { SetValue(LatitudeMinProperty, value); }
        }

        /// <summary>
        /// Gets or sets max latitude. This is a dependency property.
        /// </summary>
        [System.ComponentModel.DescriptionAttribute("Gets or sets max latitude. This is a dependency property.")]
        public double LatitudeMax
        {
            get { return (double)GetValue(LatitudeMaxProperty); }
            set { SetValue(LatitudeMaxProperty, value); }
        }

        /// <summary>
        /// Gets or sets image object. This is a dependency property.
        /// </summary>
        [System.ComponentModel.DescriptionAttribute("Gets or sets image object. This is a dependency property.")]
        public BitmapFrame Image
        {
            get { return (BitmapFrame)GetValue(ImageProperty); }
            set { SetValue(ImageProperty, value); }
        }

        /// <summary>
        /// Gets or sets image alpha. 0 is transparent, 255 fully visible. This is a dependency property.
        /// </summary>
        [System.ComponentModel.DescriptionAttribute("Gets or sets image alpha. 0 is transparent, 255 fully visible. This is a dependency property.")]
        public int ImageAlpha
        {
            get { return (int)GetValue(ImageAlphaProperty); }
            set { SetValue(ImageAlphaProperty, value); }
        }

        /// <summary>
        /// Gets or sets if background is visible. This is a dependency property.
        /// </summary>
        [System.ComponentModel.DescriptionAttribute("Gets or sets if background is visible. This is a dependency property.")]
        [System.ComponentModel.DefaultValueAttribute(true)]
        public bool Visible
        {
            get { return (bool)GetValue(VisibleProperty); }
            set { SetValue(VisibleProperty, value); }
        }

        #endregion Properties

        #region DependencyProperties

        /// <summary>
        /// Registered property names come from StringResources by numeric id.
        /// </summary>
        public static readonly DependencyProperty LongitudeMinProperty = DependencyProperty.Register(
            StringTable.Get(40061), typeof(double), typeof(MapBackground),
            new PropertyMetadata(-180d, new PropertyChangedCallback(OnLongitudeMinChanged)));

        public static readonly DependencyProperty LongitudeMaxProperty = DependencyProperty.Register(
            StringTable.Get(40047), typeof(double), typeof(MapBackground),
            new PropertyMetadata(180d, new PropertyChangedCallback(OnLongitudeMaxChanged)));

        public static readonly DependencyProperty LatitudeMinProperty = DependencyProperty.Register(
            StringTable.Get(40348), typeof(double), typeof(MapBackground),
            new PropertyMetadata(-90d, new PropertyChangedCallback(OnLatitudeMinChanged)));

        public static readonly DependencyProperty LatitudeMaxProperty = DependencyProperty.Register(
            StringTable.Get(40320), typeof(double), typeof(MapBackground),
            new PropertyMetadata(90d, new PropertyChangedCallback(OnLatitudeMaxChanged)));

        public static readonly DependencyProperty ImageProperty = DependencyProperty.Register(
            StringTable.Get(40372), typeof(BitmapFrame), typeof(MapBackground),
            new PropertyMetadata(null, new PropertyChangedCallback(OnImageChanged)));

        public static readonly DependencyProperty ImageAlphaProperty = DependencyProperty.Register(
            StringTable.Get(40370), typeof(int), typeof(MapBackground),
            new PropertyMetadata(255, new PropertyChangedCallback(OnImageAlphaChanged)));

        public static readonly DependencyProperty VisibleProperty = DependencyProperty.Register(
            StringTable.Get(40357), typeof(bool), typeof(MapBackground),
            new PropertyMetadata(true, new PropertyChangedCallback(OnVisibleChanged)));

        #endregion DependencyProperties
    }
}

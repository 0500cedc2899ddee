using System;
using System.Drawing;
using System.Windows;
using System.Windows.Media.Imaging;

using ElvaRo.RenderingDefinitions;
using ElvaRo.Common.InternalExtensions;
using System.ComponentModel;

#region# ElvaRo namespace
namespace ElvaRo.WPF.BindableCharting.Views.View3D
{
    /// <summary>
    /// Bitmap fill for 3D Surface mesh.
    /// </summary>
    [Serializable]
    [TypeConverter( typeof( TypeConverters.GeneralTypeConverter ) )]
    [Description( "Bitmap fill for 3D surface mesh." )]
    public class BitmapFill3D : ChartNode
    {
        #region# Dependency properties

        #region# Image
        /// <summary>
        /// The image to use for 3D surface mesh texture fill
        /// The identifier for the <see cref="Image"> dependency property <./see>.
        /// <para><b>Metadata:</b>
        /// <list type="bullet">
        /// <item><description><b>Value type:</b> <see cref="BitmapFrame"/>.</description></item>
        /// <item><description><b>Default value:</b> null.</description></item>
        /// <item><description><b>Inherits:</b> no.</description></item>
        /// <item><description><b>Layout System:</b> no effect.</description></item>
        /// <item><description><b>Invalidates:</b> chart graphics.</description></item>
        /// </list>
        /// </para>
        /// </summary>
        static public readonly DependencyProperty   ImageProperty = DependencyProperty.Register("Image", typeof(BitmapFrame), typeof(BitmapFill3D),
                                                                                                new PropertyMetadata(null, ImageChanged));

        /// <summary>
        /// Called when #ImageProperty changes.
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        internal static void ImageChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            // The new value may be null, which is the registered default.
            var obj          = (BitmapFill3D)d;
            var bitmapImage  = (BitmapFrame)e.NewValue;
            // This is a reference comparison. Assigning the same frame again keeps the loaded
            // texture and the converted bitmap data.
            if (obj.m_image == bitmapImage)
                return;

            // Call the custom property changed logic.
            obj.SetImage(bitmapImage);

            // Flag chart to be updated.
            obj.InvalidateChart();
        }
        /// <summary>
        /// The image is excluded from serialization.
        /// </summary>
        [NonSerialized]
        internal BitmapFrame m_image;

        /// <summary>
        /// This is the 32-bit pixel copy built in SetImage from the assigned image. It is excluded
        /// from serialization.
        /// </summary>
        [NonSerialized]
        internal IBitmapData m_bitmapData;
        #endregion

        #region# ImageAlpha
        /// <summary>
        /// Alpha value of the image, e.g. how it is rendered. If zero, image is rendered transparent. If 255, it is rendered as is.
        /// The identifier for the <see cref="ImageAlpha"> dependency property <./see>.
        /// <para><b>Metadata:</b>
        /// <list type="bullet">
        /// <item><description><b>Value type:</b> <see cref="int"/>.</description></item>
        /// <item><description><b>Default value:</b> 255.</description></item>
        /// <item><description><b>Inherits:</b> no.</description></item>
        /// <item><description><b>Layout System:</b> affects mesh rendering.</description></item>
        /// <item><description><b>Invalidates:</b> chart graphics.</description></item>
        /// </list>
        /// </para>
        /// </summary>
        
        static public readonly DependencyProperty   ImageAlphaProperty = DependencyProperty.Register("ImageAlpha", typeof(int), typeof(BitmapFill3D),
                                                                                                 new PropertyMetadata(255, ImageAlphaChanged));

        /// <summary>
        /// Called when #ImageAlphaProperty changes.
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        internal static void ImageAlphaChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            // Unlike ImageChanged, this does not call InvalidateChart. SetImageAlpha raises
            // ChildPropertyChanged instead, which adds the reload and texture rebuild flags. No
            // coercion is registered, so values outside 0 to 255 reach m_iImageAlpha unchanged.
            var obj   = (BitmapFill3D)d;
            var value = (int)e.NewValue;
            if (obj.m_iImageAlpha == value)
                return;

            // Call the custom property changed logic.
            obj.SetImageAlpha(value);
        }
        /// <summary>
        /// Alpha value of the image
        /// </summary>
        internal int m_iImageAlpha = 255;
        #endregion

        #region# MirrorHorizontal
        /// <summary>
        /// Flip image horizontally
        /// The identifier for the <see cref="MirrorHorizontal"> dependency property <./see>.
        /// <para><b>Metadata:</b>
        /// <list type="bullet">
        /// <item><description><b>Value type:</b> <see cref="bool"/>.</description></item>
        /// <item><description><b>Default value:</b> false.</description></item>
        /// <item><description><b>Inherits:</b> no.</description></item>
        /// <item><description><b>Layout System:</b> affects mesh rendering.</description></item>
        /// <item><description><b>Invalidates:</b> chart graphics.</description></item>
        /// </list>
        /// </para>
        /// </summary>
        static public readonly DependencyProperty   MirrorHorizontalProperty = DependencyProperty.Register("MirrorHorizontal", typeof(bool), typeof(BitmapFill3D),
                                                                                                          new PropertyMetadata(false, MirrorHorizontalChanged));

        /// <summary>
        /// Called when #MirrorHorizontalProperty changes.
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        internal static void MirrorHorizontalChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            // Only change flags are raised for mirroring. Unlike an alpha change, the loaded
            // texture is not disposed here.
            var obj   = (BitmapFill3D)d;
            var value = (bool)e.NewValue;
            if (obj.m_bMirrorHorizontal == value)
                return;

            // Call the custom property changed logic.
            obj.SetMirrorHorizontal(value);
        }
        /// <summary>
        /// False matches the registered default.
        /// </summary>
        internal bool m_bMirrorHorizontal;
        #endregion

        #region# MirrorVertical
        /// <summary>
        /// Flip image vertically
        /// The identifier for the <see cref="MirrorVertical"> dependency property <./see>.
        /// <para><b>Metadata:</b>
        /// <list type="bullet">
        /// <item><description><b>Value type:</b> <see cref="bool"/>.</description></item>
        /// <item><description><b>Default value:</b> false.</description></item>
        /// <item><description><b>Inherits:</b> no.</description></item>
        /// <item><description><b>Layout System:</b> affects mesh rendering.</description></item>
        /// <item><description><b>Invalidates:</b> chart graphics.</description></item>
        /// </list>
        /// </para>
        /// </summary>
        static public readonly DependencyProperty   MirrorVerticalProperty = DependencyProperty.Register("MirrorVertical", typeof(bool), typeof(BitmapFill3D),
                                                                                                        new PropertyMetadata(false, MirrorVerticalChanged));

        /// <summary>
        /// Called when #MirrorVerticalProperty changes.
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        internal static void MirrorVerticalChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            var obj   = (BitmapFill3D)d;
            var value = (bool)e.NewValue;
            if (obj.m_bMirrorVertical == value)
                return;

            // Call the custom property changed logic.
            obj.SetMirrorVertical(value);
        }
        /// <summary>
        /// False matches the registered default.
        /// </summary>
        internal bool m_bMirrorVertical;
        #endregion

        #region# Antialias
        /// <summary>
        /// If set to true, bitmap fill will be antialiased
        /// The identifier for the <see cref="Antialias"> dependency property <./see>.
        /// <para><b>Metadata:</b>
        /// <list type="bullet">
        /// <item><description><b>Value type:</b> <see cref="bool"/>.</description></item>
        /// <item><description><b>Default value:</b> true.</description></item>
        /// <item><description><b>Inherits:</b> no.</description></item>
        /// <item><description><b>Layout System:</b> affects mesh rendering.</description></item>
        /// <item><description><b>Invalidates:</b> chart graphics.</description></item>
        /// </list>
        /// </para>
        /// </summary>
        static public readonly DependencyProperty   AntialiasProperty = DependencyProperty.Register("Antialias", typeof(bool), typeof(BitmapFill3D),
                                                                                                    new PropertyMetadata(true, AntialiasChanged));

        /// <summary>
        /// Called when #AntialiasProperty changes.
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        internal static void AntialiasChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            // This callback invalidates the chart directly and raises no ChildPropertyChanged
            // flags.
            var obj   = (BitmapFill3D)d;
            var value = (bool)e.NewValue;
            if (obj.m_bAntialias == value)
                return;

            // Call the custom property changed logic.
            obj.m_bAntialias = value;

            // Flag chart to be updated.
            obj.InvalidateChart();
        }
        /// <summary>
        /// True matches the registered default.
        /// </summary>
        internal bool   m_bAntialias = true;
        #endregion
        #endregion

        #region# Properties

        #region# Image
        /// <summary>
        /// Gets or sets image object.
        /// <para>This is a dependency property.</para>
        /// </summary>
        [Description( "Gets or sets image object. This is a dependency property." )]
        [DefaultValue( null )]
        public BitmapFrame Image
        {
            get { return (BitmapFrame)this.GetValue( ImageProperty ); }
            set { this.SetValue( ImageProperty, value ); }
        }
        #endregion

        #region# ImageAlpha
        /// <summary>
        /// Gets or sets image alpha.
        /// <para>This is a dependency property.</para>
        /// </summary>
        [Description( "Gets or sets image alpha. 0 is transparent, 255 fully visible. This is a dependency property." )]
        public int ImageAlpha
        {
            get { return (int)this.GetValue( ImageAlphaProperty ); }
            set { this.SetValue( ImageAlphaProperty, value ); }
        }
        #endregion

        #region# MirrorHorizontal
        /// <summary>
        /// Gets or sets if flip image horizontally.
        /// <para>This is a dependency property.</para>
        /// </summary>
        [Description( "Gets or sets if flip image horizontally. This is a dependency property." )]
        public bool MirrorHorizontal
        {
            get { return (bool)this.GetValue( MirrorHorizontalProperty ); }
            set { this.SetValue( MirrorHorizontalProperty, value ); }
        }
        #endregion

        #region# MirrorVertical
        /// <summary>
        /// Gets or sets if mirror bitmap vertically.
        /// <para>This is a dependency property.</para>
        /// </summary>
        [Description( "Gets or sets if mirror bitmap vertically. This is a dependency property." )]
        public bool MirrorVertical
        {
            get { return (bool)this.GetValue( MirrorVerticalProperty ); }
            set { this.SetValue( MirrorVerticalProperty, value ); }
        }
        #endregion

        #region# Antialias
        /// <summary>
        /// Gets or sets if antialias.
        /// <para>This is a dependency property.</para>
        /// </summary>
        [Description( "Gets or sets if antialias. This is a dependency property." )]
        public bool Antialias
        {
            get { return (bool)this.GetValue( AntialiasProperty ); }
            set { this.SetValue( AntialiasProperty, value ); }
        }
        #endregion
        #endregion

        #region# Exported properties
        #region# Texture
        /// <summary>
        /// Gets or sets on which DirectX texture the image has been loaded into.
        /// </summary>
        [NonSerialized]
        internal int            m_texture  = -1;
        #endregion
        #endregion

        #region# Construction/deconstruction
        /// <summary>
        /// Default constructor.
        /// </summary>
        public BitmapFill3D()
        {
            // Both constructors run Construct, so shared setup belongs there.
            Construct();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public BitmapFill3D( IChartNode owner ) : base( owner ) { Construct(); }

        /// <summary>
        /// Dispose.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // m_texture is -1 when no texture is held, and 0 is a valid index, hence the <= test.
            // The texture is released only on an explicit dispose.
            if (disposing && 0 <= this.m_texture)
                InternalExtensions.DisposeTexture(this.m_chart, ref this.m_texture);
            // These resets happen even when disposing is false. A second Dispose then finds no
            // texture to release.
            this.m_image = null;
            this.m_texture = -1;

            // Base class cleanups.
            base.Dispose( disposing );
        }

        /// <summary>
        /// Initialize.
        /// </summary>
        private void Construct()
        {
        }
        #endregion

        #region# NewImageAssigned
        /// <summary>
        /// New image assigned..
        /// </summary>
        /// <param name="value"></param>
        private void SetImage(BitmapFrame value)
        {
            // The image is stored before the old texture is dropped. The texture is then reloaded
            // from the new image when it is next needed.
            this.m_image = value;

            // Destroy existing texture so that it gets preloaded again when needed.
            if (0 <= this.m_texture)
                InternalExtensions.DisposeTexture(this.m_chart, ref this.m_texture);

            // The bitmap data is rebuilt only for a non-null image.
            if (this.m_image != null)
                 m_bitmapData = ChartTools.Make32BitBitmapData(m_image);
        }
        #endregion

        #region# Getters/Setters
        #region# ImageAlpha
        /// <summary>
        /// New alpha value assigned.
        /// </summary>
        /// <param name="value"></param>
        private void SetImageAlpha( int value )
        {
            if (value != this.m_iImageAlpha)
            {
                // Changing the alpha drops the loaded texture so that it is loaded again.
                this.m_iImageAlpha = value;
                // Destroy existing texture so that it gets preloaded again when needed.
                InternalExtensions.DisposeTexture(this.m_chart, ref this.m_texture);

                // Propagate changed event.
                ChildPropertyChanged(this, this, 0u, "");
            }
        }
        #endregion

        #region# MirrorHorizontal
        /// <summary>
        /// Mirror horizontal has been changed.
        /// </summary>
        /// <param name="value"></param>
        private void SetMirrorHorizontal( bool value )
        {
            if (value != this.m_bMirrorHorizontal)
            {
                // Only the flag and change notification are updated. The loaded texture is left in
                // place.
                this.m_bMirrorHorizontal = value;

                // Propagate changed event.
                ChildPropertyChanged(this, this, 0u, "");
            }
        }
        #endregion

        #region# MirrorVertical
        /// <summary>
        /// Mirror vertical has been changed.
        /// </summary>
        /// <param name="value"></param>
        private void SetMirrorVertical( bool value )
        {
            if (value != this.m_bMirrorVertical)
            {
                // Only the flag and change notification are updated. The loaded texture is left in
                // place.
                this.m_bMirrorVertical = value;

                // Propagate changed event.
                ChildPropertyChanged(this, this, 0u, "");
            }
        }
        #endregion
        #endregion

        #region# Internal utils
        /// <summary>
        /// Dispose texture before detaching this class from 3D surface mesh.
        /// </summary>
        internal void DisposeTexture()
        {
            // This also checks for a missing chart, since m_chart is passed to the release call.
            if (this.m_chart != null && 0 <= m_texture)
                InternalExtensions.DisposeTexture(this.m_chart, ref this.m_texture);
        }
        #endregion

        #region# Serialization
        /// <summary>
        /// Called at deserialization.
        /// </summary>
        /// <param name="context"></param>
        [System.Runtime.Serialization.OnDeserialized]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            // m_texture is not serialized, so it would come back as 0, which looks like a valid
            // texture index. Resetting it to -1 forces a fresh load.
            this.m_texture = -1;
        }
        #endregion

        /// <summary>
        /// Flags this fill adds to every change it relays: 32 = the owner's mesh data is reloaded, 64 = its texture
        /// is rebuilt.
        /// </summary>
        internal enum Flags : uint
        {
            RELOAD_DATA = 32,
            TEXTURE_REBUILD = 64
        }

        #region# ChildPropertyChanged
        /// <summary>
        /// Propagate changed information upper in chart tree.
        /// </summary>
        /// <param name="relayer"></param>
        /// <param name="source"></param>
        /// <param name="flags"></param>
        /// <param name="param"></param>
        override internal void ChildPropertyChanged(object relayer, object source, uint flags, string param)
        {
            // Mesh data needs to be reloaded.
            flags |= (uint)Flags.RELOAD_DATA;

            // Texture needs to be rebuilt.
            flags |= (uint)Flags.TEXTURE_REBUILD;

            // Propagate updated information.
            base.ChildPropertyChanged(this, source, flags, param);
        }
        #endregion

        #region# ToString
        /// <summary>
        /// Override #ToString for more user-friendly 
        /// string representation.
        /// </summary>
        /// <returns>#object string.Empty</returns>
        public override string ToString()
        {
            // This returns an empty string rather than the type name.
            return string.Empty;
        }
        #endregion

        #region# CreateInstanceCore
        /// <summary>
        /// Makes a new instance of the #BitmapFill3D 
        /// class. This method is called by #Freezable
        /// derived classes when cloning.
        /// </summary>
        /// <returns>The new instance.</returns>
        protected override Freezable CreateInstanceCore()
        {
            // Freezable cloning starts from this parameterless instance.
            return new BitmapFill3D();
        }
        #endregion
    }
}
#endregion

/*
 * Holds the look of a chart point shape as WPF dependency properties: size, three fill colours,
 * border, rotation, gradient, bitmap image and anti-aliasing. Each property is mirrored in an
 * internal field that the rendering side reads. Each change callback copies the new value into its
 * field, converting colours to the ColorRD rendering form, and then invalidates the chart.
 * Callbacks return early when the field already holds the value, so internal code can write a
 * field first and then publish it with SetCurrentValue without running the update logic again.
 * Size is kept twice: the size set through the properties is stored, bitmap dimensions take over
 * while a bitmap shape uses image size, and the stored size returns when that stops.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.TypeConverters;


namespace ElvaRo.WPF.ChartingMVVM
{
    /// <summary>
    /// Shape style.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Shape style.")]
    public class PointShapeStyleBase<SHAPE> : ChartNode
    {
        #region Fields

        /// <summary>
        /// Counter behind m_iItemIndex, which the constructor taking an owner reads and then
        /// increments. A static field in a generic class is separate for each constructed SHAPE
        /// type, so each closed type numbers its own instances from 0.
        /// </summary>
        internal static int m_iItemCount = 0;
        /// <summary>
        /// Position of this instance in the counter order. The constructor with the full parameter
        /// list chains straight to base, so it leaves this field at its default 0.
        /// </summary>
        internal int m_iItemIndex;

        #endregion


        #region Public members

        #region Dependency properties

        /// <summary>Identifies the Width dependency property.</summary>
        public static readonly DependencyProperty WidthProperty = DependencyProperty.Register(
            nameof(Width), typeof(double), typeof(PointShapeStyleBase<SHAPE>),
            new PropertyMetadata(5.0, OnWidthChanged));

        /// <summary>Identifies the Height dependency property.</summary>
        public static readonly DependencyProperty HeightProperty = DependencyProperty.Register(
            nameof(Height), typeof(double), typeof(PointShapeStyleBase<SHAPE>),
            new PropertyMetadata(5.0, OnHeightChanged));

        /// <summary>Identifies the Color1 dependency property.</summary>
        public static readonly DependencyProperty Color1Property = DependencyProperty.Register(
            nameof(Color1), typeof(Color), typeof(PointShapeStyleBase<SHAPE>),
            new PropertyMetadata(Colors.White, OnColor1Changed));

        /// <summary>Identifies the Color2 dependency property.</summary>
        public static readonly DependencyProperty Color2Property = DependencyProperty.Register(
            nameof(Color2), typeof(Color), typeof(PointShapeStyleBase<SHAPE>),
            new PropertyMetadata(Colors.Gray, OnColor2Changed));

        /// <summary>Identifies the Color3 dependency property.</summary>
        public static readonly DependencyProperty Color3Property = DependencyProperty.Register(
            nameof(Color3), typeof(Color), typeof(PointShapeStyleBase<SHAPE>),
            new PropertyMetadata(Colors.Black, OnColor3Changed));

        /// <summary>Identifies the Angle dependency property.</summary>
        public static readonly DependencyProperty AngleProperty = DependencyProperty.Register(
            nameof(Angle), typeof(double), typeof(PointShapeStyleBase<SHAPE>),
            new PropertyMetadata(0.0, OnAngleChanged));

        /// <summary>Identifies the LinearGradientDirection dependency property.</summary>
        public static readonly DependencyProperty LinearGradientDirectionProperty = DependencyProperty.Register(
            nameof(LinearGradientDirection), typeof(Direction),
            typeof(PointShapeStyleBase<SHAPE>),
            new PropertyMetadata(Direction.Down, OnLinearGradientDirectionChanged));

        /// <summary>Identifies the GradientFill dependency property.</summary>
        public static readonly DependencyProperty GradientFillProperty = DependencyProperty.Register(
            nameof(GradientFill), typeof(GradientFillPoint), typeof(PointShapeStyleBase<SHAPE>),
            new PropertyMetadata(GradientFillPoint.Edge, OnGradientFillChanged));

        /// <summary>Identifies the BorderWidth dependency property.</summary>
        public static readonly DependencyProperty BorderWidthProperty = RegisterDependencyProperty<double, PointShapeStyleBase<SHAPE>>(nameof(BorderWidth),
            0.0,
            OnBorderWidthChanged,
            CoerceBorderWidth);

        /// <summary>Identifies the BodyThickness dependency property.</summary>
        public static readonly DependencyProperty BodyThicknessProperty = RegisterDependencyProperty<double, PointShapeStyleBase<SHAPE>>(nameof(BodyThickness),
            1.0,
            OnBodyThicknessChanged,
            CoerceBodyThickness);

        /// <summary>Identifies the BorderColor dependency property.</summary>
        public static readonly DependencyProperty BorderColorProperty = DependencyProperty.Register(
            nameof(BorderColor), typeof(Color), typeof(PointShapeStyleBase<SHAPE>),
            new PropertyMetadata(Color.FromArgb(128, 0, 0, 0), OnBorderColorChanged));

        /// <summary>Identifies the BitmapImage dependency property.</summary>
        public static readonly DependencyProperty BitmapImageProperty = DependencyProperty.Register(
            nameof(BitmapImage), typeof(BitmapFrame),
            typeof(PointShapeStyleBase<SHAPE>),
            new PropertyMetadata(null, OnBitmapImageChanged));

        /// <summary>Identifies the BitmapAlphaLevel dependency property.</summary>
        public static readonly DependencyProperty BitmapAlphaLevelProperty = DependencyProperty.Register(
            nameof(BitmapAlphaLevel), typeof(int),
            typeof(PointShapeStyleBase<SHAPE>),
            new PropertyMetadata(255, OnBitmapAlphaLevelChanged));

        /// <summary>Identifies the BitmapImageTintColor dependency property.</summary>
        public static readonly DependencyProperty BitmapImageTintColorProperty = DependencyProperty.Register(
            nameof(BitmapImageTintColor), typeof(Color),
            typeof(PointShapeStyleBase<SHAPE>),
            new PropertyMetadata(Colors.White, OnBitmapImageTintColorChanged));

        /// <summary>Identifies the UseImageSize dependency property.</summary>
        public static readonly DependencyProperty UseImageSizeProperty = DependencyProperty.Register(
            nameof(UseImageSize), typeof(bool),
            typeof(PointShapeStyleBase<SHAPE>),
            new PropertyMetadata(true, OnUseImageSizeChanged));

        /// <summary>Identifies the Antialiasing dependency property.</summary>
        public static readonly DependencyProperty AntialiasingProperty = DependencyProperty.Register(
            nameof(Antialiasing), typeof(bool),
            typeof(PointShapeStyleBase<SHAPE>),
            new PropertyMetadata(true, OnAntialiasingChanged));

        /// <summary>Identifies the Shape dependency property.</summary>
        public static readonly DependencyProperty ShapeProperty = DependencyProperty.Register(
            nameof(Shape),
            typeof(SHAPE),
            typeof(PointShapeStyleBase<SHAPE>));

        #endregion


        /// <summary>
        /// Gets or sets width. This is a dependency property.
        /// </summary>
        [Description("Gets or sets width. This is a dependency property.")]
        [DefaultValue(typeof(double), "5")]
        public double Width
        {
            // The CLR wrapper only forwards to GetValue/SetValue, and XAML and bindings bypass it.
            // Any work on a change therefore belongs in the static callbacks, not in these
            // accessors.
            get => (double)GetValue(WidthProperty);
            set => SetValue(WidthProperty, value);
        }

        /// <summary>
        /// Gets or sets height. This is a dependency property.
        /// </summary>
        [Description("Gets or sets height. This is a dependency property.")]
        [DefaultValue(typeof(double), "5")]
        public double Height
        {
            get => (double)GetValue(HeightProperty);
            set => SetValue(HeightProperty, value);
        }

        /// <summary>
        /// Gets or sets color 1. This is a dependency property.
        /// </summary>
        [Description("Gets or sets color 1. This is a dependency property.")]
        [DefaultValue(typeof(Color), "White")]
        public Color Color1
        {
            get => (Color)GetValue(Color1Property);
            set => SetValue(Color1Property, value);
        }

        /// <summary>
        /// Gets or sets color 2. This is a dependency property.
        /// </summary>
        [Description("Gets or sets color 2. This is a dependency property.")]
        [DefaultValue(typeof(Color), "Gray")]
        public Color Color2
        {
            get => (Color)GetValue(Color2Property);
            set => SetValue(Color2Property, value);
        }

        /// <summary>
        /// Gets or sets color 3. Not used in all shapes. This is a dependency property.
        /// <br />
        /// Not used in all shapes.
        /// </summary>
        [Description("Gets or sets color 3. Not used in all shapes. This is a dependency property." +
                     " Not used in all shapes.")]
        [DefaultValue(typeof(Color), "Black")]
        public Color Color3
        {
            get => (Color)GetValue(Color3Property);
            set => SetValue(Color3Property, value);
        }

        /// <summary>
        /// Gets or sets point rotation angle in degrees. This is a dependency property.
        /// </summary>
        [Description("Gets or sets point rotation angle in degrees. This is a dependency property.")]
        [DefaultValue(typeof(double), "0")]
        public double Angle
        {
            get => (double)GetValue(AngleProperty);
            set => SetValue(AngleProperty, value);
        }

        /// <summary>
        /// Gets or sets gradient direction. This is a dependency property.
        /// </summary>
        [Description("Gets or sets gradient direction. This is a dependency property.")]
        [DefaultValue(Direction.Down)]
        public Direction LinearGradientDirection
        {
            get => (Direction)GetValue(LinearGradientDirectionProperty);
            set => SetValue(LinearGradientDirectionProperty, value);
        }

        /// <summary>
        /// Gets or sets gradient fill. This is a dependency property.
        /// </summary>
        [Description("Gets or sets gradient fill. This is a dependency property.")]
        [DefaultValue(GradientFillPoint.Edge)]
        public GradientFillPoint GradientFill
        {
            get => (GradientFillPoint)GetValue(GradientFillProperty);
            set => SetValue(GradientFillProperty, value);
        }

        /// <summary>
        /// Gets or sets border width. This is a dependency property.
        /// </summary>
        [Description("Gets or sets border width. This is a dependency property.")]
        [DefaultValue(typeof(double), "0")]
        public double BorderWidth
        {
            get => (double)GetValue(BorderWidthProperty);
            set => SetValue(BorderWidthProperty, value);
        }

        /// <summary>
        /// Gets or sets body thickness. This is a dependency property.
        /// </summary>
        [Description("Gets or sets body thickness. This is a dependency property.")]
        [DefaultValue(typeof(double), "1")]
        public double BodyThickness
        {
            get => (double)GetValue(BodyThicknessProperty);
            set => SetValue(BodyThicknessProperty, value);
        }

        /// <summary>
        /// Gets or sets border color. This is a dependency property.
        /// </summary>
        [Description("Gets or sets border color. This is a dependency property.")]
        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }

        /// <summary>
        /// Gets or sets bitmap image, which is used when Shape is set to 'Bitmap'. This is a dependency property.
        /// </summary>
        [Description(
            "Gets or sets bitmap image, which is used when Shape is set to 'Bitmap'. This is a dependency property.")]
        public BitmapFrame BitmapImage
        {
            get => (BitmapFrame)GetValue(BitmapImageProperty);
            set => SetValue(BitmapImageProperty, value);
        }

        /// <summary>
        /// Gets or sets bitmap alpha level. This is a dependency property.
        /// </summary>
        [Description("Gets or sets bitmap alpha level. This is a dependency property.")]
        [DefaultValue(typeof(int), "255")]
        public int BitmapAlphaLevel
        {
            get => (int)GetValue(BitmapAlphaLevelProperty);
            set => SetValue(BitmapAlphaLevelProperty, value);
        }

        /// <summary>
        /// Gets or sets bitmap image tint color. Keep it White to display it normally. This is a dependency property.
        /// </summary>
        [Description(
            "Gets or sets bitmap image tint color. Keep it White to display it normally. This is a dependency property.")]
        [DefaultValue(typeof(Color), "White")]
        public Color BitmapImageTintColor
        {
            get => (Color)GetValue(BitmapImageTintColorProperty);
            set => SetValue(BitmapImageTintColorProperty, value);
        }

        /// <summary>
        /// Gets or sets if sets Width and Height properties from bitmap image dimensions. This is a dependency property.
        /// </summary>
        [Description("Gets or sets if sets Width and Height properties from bitmap image dimensions. " +
                     "This is a dependency property.")]
        [DefaultValue(true)]
        public bool UseImageSize
        {
            get => (bool)GetValue(UseImageSizeProperty);
            set => SetValue(UseImageSizeProperty, value);
        }

        /// <summary>
        /// Gets or sets if point is anti-aliased. This is a dependency property.
        /// </summary>
        [Description("Gets or sets if point is anti-aliased. This is a dependency property.")]
        [DefaultValue(true)]
        public bool Antialiasing
        {
            get => (bool)GetValue(AntialiasingProperty);
            set => SetValue(AntialiasingProperty, value);
        }

        /// <summary>
        /// Gets or sets shape. Some fill options are not used on every shape kind. This is a dependency property.
        /// </summary>
        [Description(
            "Gets or sets shape. Some fill options are not used on every shape kind. This is a dependency property.")]
        public SHAPE Shape
        {
            get => (SHAPE)GetValue(ShapeProperty);
            set => SetValue(ShapeProperty, value);
        }

        #endregion


        #region Implementation details

        /// <summary>
        /// The m_d and m_enum fields mirror the dependency properties, and their initial values
        /// match the registered defaults (5, 5, 0, Down, Edge, 0, 1). Because they already agree,
        /// no callback is needed to bring them in line at construction.
        /// </summary>
        internal double m_dWidth = 5;
        /// <summary>
        /// m_dSettedWidth and m_dSettedHeight hold the last size set through Width/Height or
        /// SetValues. When bitmap dimensions stop applying, StoreOrRestoreSize(true) copies these
        /// back into m_dWidth and m_dHeight.
        /// </summary>
        internal double m_dSettedWidth = 5;
        internal double m_dHeight = 5;
        internal double m_dSettedHeight = 5;
        internal double m_dAngle;
        internal Direction m_enumLinearGradientDirection = Direction.Down;
        internal GradientFillPoint m_enumGradientFill = GradientFillPoint.Edge;
        internal double m_dBorderWidth;
        internal double m_dBodyThickness = 1;

        /// <summary>
        /// The UI colour fields have no initializer. UpdateUIColors fills them from the ColorRD
        /// fields, both in the owner constructor and in SetValues.
        /// </summary>
        internal Color m_color1UI;

        internal Color m_color2UI;

        internal Color m_color3UI;

        /// <summary>
        /// The rendering colours are not serialized. OnDeserialized rebuilds them from the UI
        /// colours, which are the serialized side of each pair.
        /// </summary>
        [NonSerialized]
        internal ColorRD m_color1RD = ColorRD.White;

        [NonSerialized]
        internal ColorRD m_color2RD = ColorRD.Gray;

        [NonSerialized]
        internal ColorRD m_color3RD = ColorRD.Black;

        [NonSerialized]
        internal ColorRD m_colorBitmapImageTintRD = ColorRD.White;

        /// <summary>
        /// Half-transparent black, which agrees with the BorderColor property default of ARGB(128,
        /// 0, 0, 0).
        /// </summary>
        [NonSerialized]
        internal ColorRD m_colorBorderRD = ColorRD.FromArgb(128, ColorRD.Black);

        internal Color m_colorBorderUI;

        /// <summary>
        /// Starts as default(SHAPE), which is also the value ShapeProperty reports, because that
        /// property is registered without metadata.
        /// </summary>
        internal SHAPE m_enumShape;

        internal BitmapFrame m_bitmapImage;

        /// <summary>
        /// Pixel size of the loaded image. SetBitmapImage takes it from the converted rendering
        /// bitmap, and SetValues takes it from the frame's PixelWidth/PixelHeight. It is not
        /// serialized, and ClonePrivates copies it.
        /// </summary>
        [NonSerialized]
        internal int m_iBitmapWidth;

        [NonSerialized]
        internal int m_iBitmapHeight;

        /// <summary>
        /// 32-bit copy of the image, built by ChartTools.Make32BitBitmapData. It is set to null
        /// when the image is cleared or the object is disposed.
        /// </summary>
        [NonSerialized]
        internal IBitmapData m_renderingBitmap;

        /// <summary>
        /// 0xff is 255, which agrees with the BitmapAlphaLevel property default.
        /// </summary>
        internal int m_iBitmapAlphaLevel = 0xff;
        internal Color m_colorBitmapImageTintUI;

        internal bool m_bUseImageSize = true;
        internal bool m_bAntialiasing = true;


        /// <summary>
        /// Gates every texture release in DeleteBitmaps. It is true after construction and after
        /// deserialization, and ClonePrivates carries it over from the source.
        /// </summary>
        [NonSerialized]
        internal bool m_bDeleteBitmaps = true;

        /// <summary>
        /// A value of -1 means no texture is held. DeleteBitmaps and OnBitmapAlphaLevelChanged
        /// release a texture only when the index is 0 or greater.
        /// </summary>
        [NonSerialized]
        internal int m_iBitmapResourceIndex = -1;

        [NonSerialized]
        internal int m_iBitmapResourceIndex2 = -1;

        #region PreProcess methods

        /// <summary>
        /// Converts the five ColorRD values into WPF Color values. It runs after the rendering
        /// colours are set, so that SetCurrentValue afterwards publishes matching UI colours.
        /// </summary>
        private void UpdateUIColors()
        {
            m_color1UI         = ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_color1RD);
            m_color2UI         = ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_color2RD);
            m_color3UI         = ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_color3RD);
            m_colorBitmapImageTintUI = ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_colorBitmapImageTintRD);
            m_colorBorderUI    = ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_colorBorderRD);
        }

        /// <summary>
        /// Inverse of UpdateUIColors: it rebuilds all five rendering colours from the current WPF
        /// colours.
        /// </summary>
        internal void UpdateRenderingColors()
        {
            m_color1RD   = m_color1UI.ToColorRD();
            m_color2RD   = m_color2UI.ToColorRD();
            m_color3RD   = m_color3UI.ToColorRD();
            m_colorBitmapImageTintRD   = m_colorBitmapImageTintUI.ToColorRD();
            m_colorBorderRD = m_colorBorderUI.ToColorRD();
        }


        /// <summary>
        /// With the default restore = false, it records the current size as the user's size. With
        /// restore = true, it puts that recorded size back and publishes it.
        /// </summary>
        internal void StoreOrRestoreSize(bool restore = false)
        {
            if(restore)
            {
                m_dWidth  = m_dSettedWidth;
                m_dHeight = m_dSettedHeight;
                // m_dHeight is written before SetCurrentValue, so OnHeightChanged sees an equal
                // value and returns. That keeps the restore from being re-stored. SetCurrentValue
                // also leaves any binding on the property in place.
                SetCurrentValue(HeightProperty, m_dHeight);
                SetCurrentValue(WidthProperty, m_dWidth);
            }
            else
            {
                // Called after each user change of Width or Height. A size applied from a bitmap
                // never reaches this line, because its callback returns early.
                m_dSettedHeight = m_dHeight;
                m_dSettedWidth  = m_dWidth;
            }
        }

        /// <summary>
        /// Recognises the bitmap entry only when SHAPE is exactly Shape or SeriesMarkerPointShape.
        /// For any other SHAPE it returns false, so image sizing never applies.
        /// </summary>
        private bool IsBitmapShape(SHAPE shape)
        {
            if(typeof(SHAPE) == typeof(Shape))
            {
                // Enum.ToObject turns the generic value into the concrete enum so it can be
                // compared against the Bitmap member without a direct generic cast.
                return (Shape)Enum.ToObject(typeof(Shape), shape) == global::ElvaRo.WPF.ChartingMVVM.Shape.Bitmap;
            }
            else if (typeof(SHAPE) == typeof(SeriesMarkerPointShape))
            {
                return (SeriesMarkerPointShape)Enum.ToObject(typeof(SeriesMarkerPointShape), shape) ==
                    SeriesMarkerPointShape.Bitmap;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Applies a new shape and resolves which size is in force. Example: user size 10×10 and a
        /// 32×24 image with UseImageSize on. Switching to the bitmap shape gives 32×24. Switching
        /// to any other shape restores 10×10.
        /// </summary>
        internal void SetShape(SHAPE shape)
        {
            m_enumShape = shape;

            // When the shape is a bitmap shape with UseImageSize on but no image is loaded,
            // neither branch changes the size, so the previous size stays.
            if(IsBitmapShape(m_enumShape) && m_bUseImageSize)
            {
                if(m_bitmapImage != null)
                {
                    m_dHeight = m_iBitmapHeight;
                    m_dWidth  = m_iBitmapWidth;
                    // m_dHeight and m_dWidth are set first, so the width and height callbacks see
                    // equal values and return. The image size is published without overwriting the
                    // stored user size.
                    SetCurrentValue(HeightProperty, m_dHeight);
                    SetCurrentValue(WidthProperty, m_dWidth);
                }
            }
            else
            {
                StoreOrRestoreSize(true);
            }
        }


        /// <summary>
        /// Replaces the image, releases any textures made from the old one, and converts the new
        /// frame to 32-bit rendering data. It returns true only when rendering data exists
        /// afterwards, so a null frame returns false.
        /// </summary>
        internal bool SetBitmapImage(BitmapFrame bitmapFrame)
        {
            m_bitmapImage = bitmapFrame;
            // Textures are released before the new rendering bitmap is built, so texture indices
            // from the old image are not kept for the new one.
            DeleteBitmaps();

            if(m_bitmapImage != null)
            {
                m_renderingBitmap = ChartTools.Make32BitBitmapData(m_bitmapImage);
                // Width and height come from the converted bitmap rather than from the frame. The
                // double sizes are truncated to int.
                var renderingSize = m_renderingBitmap.GetSize();
                m_iBitmapWidth     = (int)renderingSize.Width;
                m_iBitmapHeight     = (int)renderingSize.Height;

            #region Dependency part

                // Resizes only when a bitmap shape is active and UseImageSize is on. Otherwise the
                // image is stored without touching Width or Height.
                if(IsBitmapShape(m_enumShape) && m_bUseImageSize)
                {
                    m_dWidth  = m_iBitmapWidth;
                    m_dHeight = m_iBitmapHeight;
                    SetCurrentValue(HeightProperty, m_dHeight);
                    SetCurrentValue(WidthProperty, m_dWidth);
                }

            #endregion
            }
            else
            {
                m_renderingBitmap = null;
            }

            return m_renderingBitmap != null;
        }

        // WPF, UWP delete bitmap
        internal void DeleteBitmaps()
        {
            // When m_bDeleteBitmaps is false, nothing is released and the indices are left
            // unchanged.
            if(m_bDeleteBitmaps)
            {
                if(0 <= m_iBitmapResourceIndex)
                {
                    // Each index is checked and released separately, so a style holding only the
                    // second texture still has that one disposed.
                    ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(m_chart, ref m_iBitmapResourceIndex);
                }

                if(0 <= m_iBitmapResourceIndex2)
                {
                    ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(m_chart, ref m_iBitmapResourceIndex2);
                }
            }
        }

        /// <summary>
        /// Stores the flag and then settles the size. With a loaded image and a bitmap shape,
        /// turning it on applies the image size (e.g. 32×24). Every other combination, including no
        /// image, restores the stored user size.
        /// </summary>
        internal void SetUseImageSize(bool useImageSize)
        {
            m_bUseImageSize = useImageSize;

            if(m_bitmapImage != null)
            {
                if(useImageSize && IsBitmapShape(m_enumShape))
                {
                    m_dHeight = m_iBitmapHeight;
                    m_dWidth  = m_iBitmapWidth;
                    SetCurrentValue(HeightProperty, m_dHeight);
                    SetCurrentValue(WidthProperty, m_dWidth);
                }
                else
                {
                    StoreOrRestoreSize(true);
                }
            }
            else
            {
                StoreOrRestoreSize(true);
            }
        }

        #endregion


        // Used by Dispose()->ChartNode
        protected override void Dispose(bool disposing)
        {
            // Textures are released only on an explicit dispose. The field resets below run on
            // every call, so a later DeleteBitmaps finds no index of 0 or above and releases
            // nothing.
            if(disposing)
            {
                DeleteBitmaps();
            }

            // Dropping the image and rendering bitmap and resetting both indices to -1 marks the
            // style as holding no bitmap resources before the base class finishes.
            m_bitmapImage = null;
            m_iBitmapResourceIndex         = -1;
            m_iBitmapResourceIndex2         = -1;
            m_renderingBitmap        = null;
            base.Dispose(disposing);
        }

        // Used by OnDeserializedAttribute() -> BinaryFormatter.Deserialize() -> PointShapeStyle()
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            // The rendering colours and texture state are not serialized, so after deserialization
            // they hold type defaults. Each rendering colour is rebuilt from its serialized UI
            // colour, and the delete flag and indices are set to their constructed values.
            m_colorBorderRD = m_colorBorderUI.ToColorRD();
            m_color1RD   = m_color1UI       .ToColorRD();
            m_color2RD   = m_color2UI     .ToColorRD();
            m_color3RD   = m_color3UI     .ToColorRD();
            m_colorBitmapImageTintRD         = m_colorBitmapImageTintUI.ToColorRD();
            m_bDeleteBitmaps         = true;
            m_iBitmapResourceIndex         = -1;
            m_iBitmapResourceIndex2         = -1;
        }

        #endregion


        /// <summary>
        /// Returns a textual representation of this PointShapeStyle (always empty string).
        /// </summary>
        /// <returns>Textual representation of this PointShapeStyle.</returns>
        public override string ToString() => "";

        /// <summary>
        /// The parameterless constructor is what CreateInstanceCore relies on through
        /// Activator.CreateInstance, so derived types need one as well.
        /// </summary>
        public PointShapeStyleBase() : this(null)
        {
        }

        public PointShapeStyleBase(IChartNode owner) : base(owner)
        {
            // The UI colours start unset, so this derives them from the ColorRD field defaults
            // (White, Gray, Black, White tint, half-transparent black border). After this they
            // agree with the property defaults.
            UpdateUIColors();
            m_iItemIndex = m_iItemCount++;
        }

        public PointShapeStyleBase(
            IChartNode owner,
            SHAPE shape,
            Color color1,
            Color color2,
            Color color3,
            Color borderColor,
            double width,
            double height,
            double borderWidth,
            double angle,
            double bodyThickness,
            GradientFillPoint gradientFill,
            Direction linearGradientDirection,
            BitmapFrame bitmapImage) : base(owner)
        {
            // WPF colours are converted to ColorRD here, and SetValues converts them back through
            // UpdateUIColors before publishing them.
            SetValues(shape, color1.ToColorRD(), color2.ToColorRD(), color3.ToColorRD(), borderColor.ToColorRD(),
                width, height, borderWidth, angle, bodyThickness,
                gradientFill, linearGradientDirection, bitmapImage);
        }


        // internal, cause on external access only by users, and our code uses both internal and external.
        internal void SetValues(
            SHAPE shape,
            ColorRD color1,
            ColorRD color2,
            ColorRD color3,
            ColorRD borderColor,
            double width,
            double height,
            double borderWidth,
            double angle,
            double bodyThickness,
            GradientFillPoint gradientFill,
            Direction linearGradientDirection,
            BitmapFrame bitmapImage
            )
        {
            // Writes every field first and only then publishes with SetCurrentValue. Each callback
            // then finds its field already equal and returns, so no resize, image reload or redraw
            // is triggered from here.
            m_enumShape    = shape;
            m_color1RD                = color1;
            m_color2RD                = color2;
            m_color3RD                = color3;
            m_dWidth            = width;
            m_dHeight           = height;
            // Records the given width and height as the user size before anything else can change
            // them, so a later restore returns to these values.
            StoreOrRestoreSize();
            m_dAngle            = angle;
            m_dBodyThickness    = bodyThickness;
            m_enumGradientFill = gradientFill;
            m_enumLinearGradientDirection     = linearGradientDirection;
            m_colorBorderRD = borderColor;
            m_dBorderWidth      = borderWidth;
            // Must run after the rendering colours above are assigned; otherwise the properties
            // published below would carry the previous colours.
            UpdateUIColors();
            m_bitmapImage = bitmapImage;

            if(m_bitmapImage != null)
            {
                // Uses pixel dimensions directly, while SetBitmapImage uses the rendering bitmap
                // size. The size is not taken from the image even for a bitmap shape.
                m_iBitmapWidth = m_bitmapImage.PixelWidth;
                m_iBitmapHeight = m_bitmapImage.PixelHeight;
                m_renderingBitmap = ChartTools.Make32BitBitmapData(m_bitmapImage);
            }

            // BitmapAlphaLevel, UseImageSize and Antialiasing are not published here, so they keep
            // their current values.
            SetCurrentValue(ShapeProperty, m_enumShape);
            SetCurrentValue(Color1Property, m_color1UI);
            SetCurrentValue(Color2Property, m_color2UI);
            SetCurrentValue(Color3Property, m_color3UI);
            SetCurrentValue(WidthProperty, m_dWidth);
            SetCurrentValue(HeightProperty, m_dHeight);
            SetCurrentValue(AngleProperty, m_dAngle);
            SetCurrentValue(GradientFillProperty, m_enumGradientFill);
            SetCurrentValue(LinearGradientDirectionProperty, m_enumLinearGradientDirection);
            SetCurrentValue(BorderColorProperty, m_colorBorderUI);
            SetCurrentValue(BitmapImageTintColorProperty, m_colorBitmapImageTintUI);
            SetCurrentValue(BorderWidthProperty, m_dBorderWidth);
            SetCurrentValue(BodyThicknessProperty, m_dBodyThickness);
            // m_bitmapImage already equals the frame, so OnBitmapImageChanged returns early.
            // SetBitmapImage and its texture release are not reached from this path.
            SetCurrentValue(BitmapImageProperty, m_bitmapImage);
        }


        /// <summary>
        /// Compares with EqualityComparer&lt;SHAPE&gt;.Default because SHAPE is an unconstrained
        /// type parameter, which rules out ==. It returns when the shape is unchanged; otherwise it
        /// resolves the size through SetShape and redraws.
        /// </summary>
        internal static void OnShapeChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            var _this = d as PointShapeStyleBase<SHAPE>;
            var newValue = (SHAPE)e.NewValue;
            if(EqualityComparer<SHAPE>.Default.Equals(_this.m_enumShape, newValue))
            {
                return;
            }

            _this.SetShape(newValue);
            _this.InvalidateChart();
        }

        /// <summary>
        /// Callbacks fire only on instances of the type each property is registered on, so the cast
        /// in the first line yields this class. Exact double equality skips the work when the field
        /// already holds the value.
        /// </summary>
        internal static void OnWidthChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            var _this    = d as PointShapeStyleBase<SHAPE>;
            var newValue = (double)e.NewValue;
            if(_this.m_dWidth == newValue)
            {
                return;
            }

            _this.m_dWidth = newValue;
            // A user-set width becomes the stored size. Example: setting Width to 12 while a
            // 32-wide bitmap is shown makes 12 the width that returns when image sizing stops
            // applying.
            _this.StoreOrRestoreSize();
            _this.InvalidateChart();
        }

        internal static void OnHeightChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            var _this    = d as PointShapeStyleBase<SHAPE>;
            var newValue = (double)e.NewValue;
            if(_this.m_dHeight == newValue)
            {
                return;
            }

            // Same pattern as width: the field is updated, stored as the user height, and the
            // chart is invalidated.
            _this.m_dHeight = newValue;
            _this.StoreOrRestoreSize();
            _this.InvalidateChart();
        }

        internal static void OnColor1Changed(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            var _this    = d as PointShapeStyleBase<SHAPE>;
            var newColor = (Color)e.NewValue;
            if(_this.m_color1UI == newColor)
            {
                return;
            }

            // ChartTools.SetColorAndUpdateColorRD updates the UI colour and its rendering pair
            // together through refs, which keeps the two in step for Color1.
            ChartTools.SetColorAndUpdateColorRD(ref _this.m_color1UI, newColor, ref _this.m_color1RD);
            _this.InvalidateChart();
        }

        internal static void OnColor2Changed(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            var _this    = d as PointShapeStyleBase<SHAPE>;
            var newColor = (Color)e.NewValue;
            if(_this.m_color2UI == newColor)
            {
                return;
            }

            // Same paired update as Color1, for the Color2 fields.
            ChartTools.SetColorAndUpdateColorRD(ref _this.m_color2UI, newColor, ref _this.m_color2RD);
            _this.InvalidateChart();
        }

        internal static void OnColor3Changed(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            var _this    = d as PointShapeStyleBase<SHAPE>;
            var newColor = (Color)e.NewValue;
            if(_this.m_color3UI == newColor)
            {
                return;
            }

            // Same paired update, for Color3, which not every shape uses.
            ChartTools.SetColorAndUpdateColorRD(ref _this.m_color3UI, newColor, ref _this.m_color3RD);
            _this.InvalidateChart();
        }

        internal static void OnAngleChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            var _this    = d as PointShapeStyleBase<SHAPE>;
            var newValue = (double)e.NewValue;
            if(_this.m_dAngle == newValue)
            {
                return;
            }

            // Only the field changes; the angle is read at render time, with no size or bitmap
            // work.
            _this.m_dAngle = newValue;
            _this.InvalidateChart();
        }

        internal static void OnLinearGradientDirectionChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            var _this = d as PointShapeStyleBase<SHAPE>;
            var newValue = (Direction)e.NewValue;
            if(_this.m_enumLinearGradientDirection == newValue)
            {
                return;
            }

            // Stored as is; the direction only affects how a linear gradient is drawn.
            _this.m_enumLinearGradientDirection = newValue;
            _this.InvalidateChart();
        }

        internal static void OnGradientFillChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            var _this    = d as PointShapeStyleBase<SHAPE>;
            var newValue = (GradientFillPoint)e.NewValue;
            if(_this.m_enumGradientFill == newValue)
            {
                return;
            }

            // Stored as is and read when the fill is drawn.
            _this.m_enumGradientFill = newValue;
            _this.InvalidateChart();
        }

        internal static void OnBorderWidthChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            var _this    = d as PointShapeStyleBase<SHAPE>;
            var newValue = (double)e.NewValue;
            if(_this.m_dBorderWidth == newValue)
            {
                return;
            }

            // The value arriving here has already passed CoerceBorderWidth, so it is never below
            // 0.
            _this.m_dBorderWidth = newValue;
            _this.InvalidateChart();
        }

        internal static void OnBodyThicknessChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            var _this    = d as PointShapeStyleBase<SHAPE>;
            var newValue = (double)e.NewValue;
            if(_this.m_dBodyThickness == newValue)
            {
                return;
            }

            // Already coerced to 0 or more by CoerceBodyThickness before it is stored.
            _this.m_dBodyThickness = newValue;
            _this.InvalidateChart();
        }

        internal static void OnBorderColorChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            var _this    = d as PointShapeStyleBase<SHAPE>;
            var newColor = (Color)e.NewValue;
            if(_this.m_colorBorderUI == newColor)
            {
                return;
            }

            // Keeps the UI and rendering border colours in step, as for the fill colours.
            ChartTools.SetColorAndUpdateColorRD(ref _this.m_colorBorderUI, newColor, ref _this.m_colorBorderRD);
            _this.InvalidateChart();
        }

        internal static void OnBitmapImageChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            var _this    = d as PointShapeStyleBase<SHAPE>;
            var newValue = (BitmapFrame)e.NewValue;
            if(_this.m_bitmapImage == newValue)
            {
                return;
            }

            // The field is assigned before SetBitmapImage, which assigns it again and then
            // releases the old textures, converts the frame and may apply the image size.
            _this.m_bitmapImage = newValue;
            _this.SetBitmapImage(newValue);
            // Redraws through the two-argument InvalidateChart overload, unlike the other
            // callbacks.
            _this.InvalidateChart(32u, null);
        }

        internal static void OnBitmapAlphaLevelChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            var _this    = d as PointShapeStyleBase<SHAPE>;
            var newValue = (int)e.NewValue;
            if(_this.m_iBitmapAlphaLevel == newValue)
            {
                return;
            }

            // Any texture held at the first resource index is released when the alpha level
            // changes. The second index is left as it is.
            _this.m_iBitmapAlphaLevel = newValue;
            if(0 <= _this.m_iBitmapResourceIndex)
            {
                ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(_this.m_chart, ref _this.m_iBitmapResourceIndex);
            }

            _this.InvalidateChart();
        }

        internal static void OnBitmapImageTintColorChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            var _this    = d as PointShapeStyleBase<SHAPE>;
            var newColor = (Color)e.NewValue;
            if(_this.m_colorBitmapImageTintUI == newColor)
            {
                return;
            }

            // The tint keeps its UI and rendering forms in step; the default White tint leaves the
            // image unaltered.
            ChartTools.SetColorAndUpdateColorRD(ref _this.m_colorBitmapImageTintUI, newColor, ref _this.m_colorBitmapImageTintRD);
            _this.InvalidateChart();
        }

        internal static void OnUseImageSizeChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            var _this    = d as PointShapeStyleBase<SHAPE>;
            var newValue = (bool)e.NewValue;
            if(_this.m_bUseImageSize == newValue)
            {
                return;
            }

            // SetUseImageSize stores the flag and switches between the image size and the stored
            // user size.
            _this.SetUseImageSize(newValue);
            _this.InvalidateChart();
        }

        internal static void OnAntialiasingChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            var _this    = d as PointShapeStyleBase<SHAPE>;
            var newValue = (bool)e.NewValue;
            if(_this.m_bAntialiasing == newValue)
            {
                return;
            }

            // Stored as is and read when the point is drawn.
            _this.m_bAntialiasing = newValue;
            _this.InvalidateChart();
        }

        /// <summary>
        /// Clamps negative border widths to 0, so -2 becomes 0 and 0.5 stays 0.5. NaN fails the
        /// &lt; 0 test and passes through unchanged.
        /// </summary>
        internal static object CoerceBorderWidth(
            DependencyObject d,
            object baseValue)
        {
            double coerceToValue = (double)baseValue;
            if(coerceToValue < 0)
            {
                coerceToValue = 0;
            }

            return coerceToValue;
        }

        /// <summary>
        /// Same clamp for body thickness: -1 becomes 0, and positive values pass unchanged.
        /// </summary>
        internal static object CoerceBodyThickness(
            DependencyObject d,
            object baseValue)
        {
            double coerceToValue = (double)baseValue;
            if(coerceToValue < 0)
            {
                coerceToValue = 0;
            }

            return coerceToValue;
        }
        /// <summary>
        /// Freezable cloning creates an instance of the same type as this one.
        /// </summary>
        protected override Freezable CreateInstanceCore() => (Freezable)Activator.CreateInstance(GetType());

        /// <summary>
        /// Copies plain fields that are not dependency properties into a clone: the delete flag and
        /// the bitmap size. The rendering bitmap and texture indices are not copied, so the clone
        /// keeps its own, which are null and -1.
        /// </summary>
        protected override void ClonePrivates(Freezable sourceFreezable)
        {
            base.ClonePrivates(sourceFreezable);
            // Throws a NullReferenceException if the source is not a PointShapeStyleBase<SHAPE>.
            var objSource = sourceFreezable as
                PointShapeStyleBase<SHAPE>;

            m_bDeleteBitmaps = objSource.m_bDeleteBitmaps;
            m_iBitmapHeight = objSource.m_iBitmapHeight;
            m_iBitmapWidth = objSource.m_iBitmapWidth;
        }
    }
}

/*
 * Holds the look of a chart point marker (shape kind, three fill colors, border, size, angle,
 * gradient, body thickness, antialiasing and an optional bitmap) as WPF dependency properties,
 * each backed by an internal field. Each change callback skips the work when its field already
 * equals the new value; otherwise it copies the value into the field and calls InvalidateChart.
 * Colors are kept twice: WPF colors, which are serialized, and ColorRD values, which are rebuilt
 * from them after deserialization. Width and height are either the user's set size or, for a
 * bitmap shape with UseImageSize on, the image's pixel size, and leaving that case restores the
 * set size. Bitmap data and texture handles are derived state, rebuilt or released when the image,
 * alpha level or lifetime changes. Cloning creates the copy with
 * Activator.CreateInstance(GetType()), so every derived type needs a public parameterless
 * constructor.
 */
using System;
using ElvaRo.Common.InternalExtensions;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Imaging;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.BindableCharting.TypeConverters;

namespace ElvaRo.WPF.BindableCharting
{
    /// <summary>
    /// A custom class to use for the Shape and its color and gradient
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [System.ComponentModel.Description("Shape style.")]
    public class PointShapeStyleBase<SHAPE> : ChartNode
    {
        /// <summary>
        /// Counts instances made through the owner constructor, which the default constructor also
        /// reaches. Because the class is generic, each closed SHAPE type has its own static
        /// counter, so indexes are unique only within one SHAPE type.
        /// </summary>
        internal static int m_iItemCount = 0;
        /// <summary>
        /// Index taken from m_iItemCount at construction: the first instance of a given SHAPE type
        /// gets 0, the next 1, and so on.
        /// </summary>
        internal int m_iItemIndex;

        /// <summary>
        /// Construct the default object.
        /// </summary>
        public PointShapeStyleBase()
            : this(null)
        {
        }

        /// <summary>
        /// Constructor with owner.
        /// </summary>
        /// <param name="owner">Owner actiong as a bridge to the Chart class of WelveLio control.</param>
        public PointShapeStyleBase(IChartNode owner)
            : base(owner)
        {
            // Fills the WPF color fields from the ColorRD defaults (white, gray, black, white
            // tint, half-transparent black border). Both color forms then agree before any change
            // callback compares against the WPF form.
            UpdateColorsFromColorRD();
            m_iItemIndex = m_iItemCount++;
        }

        /// <summary>
        /// Sets every style field from ColorRD arguments, then pushes the values into the
        /// dependency properties. Fields are assigned first because each change callback returns
        /// early when its field already holds the new value. The SetCurrentValue calls below
        /// therefore only align the property values and do not rerun the size or bitmap logic.
        /// SetCurrentValue changes the effective value without removing an existing binding.
        /// </summary>
        internal void Construct(SHAPE shape, ColorRD color1, ColorRD color2, ColorRD color3, ColorRD borderColor, double width, double height, double borderWidth, double angle, double bodyThickness, GradientFillPoint gradientFill, Direction linearGradientDirection, BitmapFrame bitmapImage)
        {
            m_enumShape = shape;
            m_color1 = color1;
            m_color2 = color2;
            m_color3 = color3;
            m_dWidth = width;
            m_dHeight = height;
            // Records the given width and height as the set size. A later switch away from an
            // image-sized bitmap shape returns to these values.
            updateHeightAndWidth();

            m_dAngle = angle;
            m_dBodyThickness = bodyThickness;
            m_enumGradientFill = gradientFill;
            m_enumLinearGradientDirection = linearGradientDirection;

            m_colorBorder = borderColor;
            m_dBorderWidth = borderWidth;
            // Converts the ColorRD arguments into the WPF color fields that the SetCurrentValue
            // calls below read.
            UpdateColorsFromColorRD();

            m_bitmapImage = bitmapImage;
            // The pixel size is taken from the image and the 32-bit bitmap data is built here.
            if(m_bitmapImage != null)
            {
                // Here the size comes from the frame's pixel size, while SetBitmapImage takes it
                // from the built bitmap data instead.
                m_iBitmapImageWidth = m_bitmapImage.PixelWidth;
                m_iBitmapImageHeight = m_bitmapImage.PixelHeight;
                m_bitmapData = ChartTools.Make32BitBitmapData(m_bitmapImage);
            }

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
            // The tint is not a Construct argument, so it keeps the current field value, which is
            // white unless changed earlier.
            SetCurrentValue(BitmapImageTintColorProperty, m_colorBitmapImageTintUI);
            SetCurrentValue(BorderWidthProperty, m_dBorderWidth);
            SetCurrentValue(BodyThicknessProperty, m_dBodyThickness);
            SetCurrentValue(BitmapImageProperty, m_bitmapImage);

        }


        /// <summary>
        /// Rebuilds every WPF color field from its ColorRD counterpart. UpdateColorsFromColorUI
        /// does the same conversion in the opposite direction.
        /// </summary>
        private void UpdateColorsFromColorRD()
        {
            m_color1UI = m_color1.ToPlatColor();
            m_color2UI = m_color2.ToPlatColor();
            m_color3UI = m_color3.ToPlatColor();
            m_colorBitmapImageTintUI = m_colorBitmapImageTint.ToPlatColor();
            m_colorBorderUI = m_colorBorder.ToPlatColor();
        }
        /// <summary>
        /// Rebuilds every ColorRD field from its WPF color. OnDeserialized performs the same five
        /// conversions inline.
        /// </summary>
        internal void UpdateColorsFromColorUI()
        {
            m_color1 = m_color1UI.ToColorRD();
            m_color2 = m_color2UI.ToColorRD();
            m_color3 = m_color3UI.ToColorRD();
            m_colorBitmapImageTint = m_colorBitmapImageTintUI.ToColorRD();
            m_colorBorder = m_colorBorderUI.ToColorRD();
        }


        /// <summary>
        /// Size in use for drawing. It equals the set size unless an image size has been applied.
        /// </summary>
        internal double m_dWidth = 5;
        /// <summary>
        /// Width last set by the user or by Construct. It is kept while the image size is in effect
        /// so it can be restored.
        /// </summary>
        internal double m_dSettedWidth = 5;
        internal double m_dHeight = 5;
        internal double m_dSettedHeight = 5;
        /// <summary>
        /// With update true, restores the drawing size from the set values; with false, the
        /// default, records the drawing size as the new set values. Both dimensions are always
        /// copied together. For example, changing Width to 12 while a 32x16 image size is in effect
        /// stores 12x16 as the set size.
        /// </summary>
        internal void updateHeightAndWidth(bool update = false)
        {
            if (update)
            {
                m_dWidth = m_dSettedWidth;
                m_dHeight = m_dSettedHeight;
                return;
            }
            m_dSettedHeight = m_dHeight;
            m_dSettedWidth = m_dWidth;
        }
        /// <summary>
        /// Tells whether the value is the Bitmap member of one of the two known shape enums. The
        /// value goes through Enum.ToObject because a generic SHAPE value cannot be compared with
        /// an enum constant directly. Any other SHAPE type gives false, so image sizing never
        /// applies to it.
        /// </summary>
        private bool IsBitmapShape(SHAPE value)
        {
            if (typeof(SHAPE) == typeof(ElvaRo.WPF.BindableCharting.Shape))
                return (ElvaRo.WPF.BindableCharting.Shape)Enum.ToObject(typeof(ElvaRo.WPF.BindableCharting.Shape), value) == ElvaRo.WPF.BindableCharting.Shape.Bitmap;
            else if (typeof(SHAPE) == typeof(ElvaRo.WPF.BindableCharting.SeriesMarkerPointShape))
                return (ElvaRo.WPF.BindableCharting.SeriesMarkerPointShape)Enum.ToObject(typeof(ElvaRo.WPF.BindableCharting.SeriesMarkerPointShape), value) == ElvaRo.WPF.BindableCharting.SeriesMarkerPointShape.Bitmap;
            return false;
        }
        /// <summary>
        /// Stores the shape and picks the drawing size. Example: the set size is 10x8, the image is
        /// 32x16 and UseImageSize is on. Switching to Bitmap gives 32x16, and switching back
        /// restores 10x8. The fields are assigned before SetCurrentValue, so WidthChanged and
        /// HeightChanged see equal values, return early and leave the 10x8 set size untouched.
        /// </summary>
        internal void SetShape(SHAPE value)
        {
            m_enumShape = value;
            if (IsBitmapShape(m_enumShape) && m_bUseImageSize)
            {
                // A bitmap shape without an image keeps its current drawing size instead of
                // restoring the set size.
                if (m_bitmapImage != null)
                {
                    m_dHeight = m_iBitmapImageHeight;
                    m_dWidth = m_iBitmapImageWidth;
                    SetCurrentValue(HeightProperty, m_dHeight);
                    SetCurrentValue(WidthProperty, m_dWidth);
                }
            }
            else
            {
                // Reached for non-bitmap shapes or with UseImageSize off; the set size becomes the
                // drawing size again.
                updateHeightAndWidth(true);
                SetCurrentValue(HeightProperty, m_dHeight);
                SetCurrentValue(WidthProperty, m_dWidth);
            }
        }
        /// <summary>
        /// Replaces the image, releases textures built from the previous one, builds 32-bit bitmap
        /// data and returns whether data exists. A null image clears the data and returns false.
        /// </summary>
        internal bool SetBitmapImage(BitmapFrame value)
        {
            m_bitmapImage = value;
            // Runs before the new data is built. When m_bAllowTextureDispose is false, the old
            // textures are left as they are.
            DisposeTextures();
            if (m_bitmapImage != null)
            {
                m_bitmapData = ChartTools.Make32BitBitmapData(m_bitmapImage);
                // Size read from the built data; the int casts below truncate it, so a width of
                // 31.9 becomes 31.
                SizeFloat size = m_bitmapData.GetSize().ToChartType();
                m_iBitmapImageWidth = (int)size.Width;
                m_iBitmapImageHeight = (int)size.Height;
                // The image size replaces the drawing size only for a bitmap shape with
                // UseImageSize on. The set size is not touched, so SetShape or SetUseImageSize can
                // restore it later.
                if (IsBitmapShape(m_enumShape) && m_bUseImageSize)
                {
                    m_dWidth = m_iBitmapImageWidth;
                    m_dHeight = m_iBitmapImageHeight;
                    SetCurrentValue(HeightProperty, m_dHeight);
                    SetCurrentValue(WidthProperty, m_dWidth);
                }
            }
            else
                m_bitmapData = null;
            return m_bitmapData != null;
        }
        /// <summary>
        /// Releases the main and icon textures through the chart, but only while disposal is
        /// allowed. A negative handle means no texture exists, and -1 is the value used for that
        /// everywhere in this class.
        /// </summary>
        internal void DisposeTextures()
        {
            if (m_bAllowTextureDispose)
            {
                if (0 <= m_texture)
                    m_chart.DisposeTexture(ref m_texture);
                if (0 <= m_textureIcon)
                    m_chart.DisposeTexture(ref m_textureIcon);
            }
        }
        /// <summary>
        /// Turning the option on applies the image size only when an image exists and the shape is
        /// a bitmap. Every other case, including turning it off, restores the set size.
        /// </summary>
        internal void SetUseImageSize(bool value)
        {
            m_bUseImageSize = value;
            if (m_bitmapImage != null)
            {
                if (value && IsBitmapShape(m_enumShape))
                {
                    m_dHeight = m_iBitmapImageHeight;
                    m_dWidth = m_iBitmapImageWidth;
                    SetCurrentValue(HeightProperty, m_dHeight);
                    SetCurrentValue(WidthProperty, m_dWidth);
                    return;
                }
            }
            // Reached when the option is off, no image is set or the shape is not a bitmap.
            updateHeightAndWidth(true);
            SetCurrentValue(HeightProperty, m_dHeight);
            SetCurrentValue(WidthProperty, m_dWidth);
        }

        #region Internal variables (Not shown in the Object Inspector, but used internally)
        /// <summary>
        /// WPF forms of the colors. These are serialized, while their ColorRD counterparts are
        /// marked NonSerialized.
        /// </summary>
        internal System.Windows.Media.Color m_color1UI;
        internal System.Windows.Media.Color m_color2UI;
        internal System.Windows.Media.Color m_color3UI;
        internal System.Windows.Media.Color m_colorBorderUI;
        internal System.Windows.Media.Color m_colorBitmapImageTintUI;

        internal double m_dAngle;
        internal double m_dBorderWidth;
        internal SHAPE m_enumShape;

        /// <summary>
        /// Pixel size of the current image, not serialized. Construct, SetBitmapImage and
        /// ClonePrivates fill it.
        /// </summary>
        [NonSerialized]
        internal int m_iBitmapImageWidth;
        [NonSerialized]
        internal int m_iBitmapImageHeight;
        #endregion
        #region Other variables
        /// <summary>
        /// The default border is black at alpha 128, the same as the BorderColor property default.
        /// </summary>
        [NonSerialized]
        internal ColorRD m_colorBorder = ColorRD.FromArgb(128, ColorRD.Black);
        internal bool m_bAntialiasing = true;
        internal double m_dBodyThickness = 1;
        /// <summary>
        /// 32-bit pixel data built from m_bitmapImage. It is not serialized and is cleared on
        /// Dispose.
        /// </summary>
        [NonSerialized]
        internal IBitmapData m_bitmapData;
        internal BitmapFrame m_bitmapImage;
        [NonSerialized]
        internal ColorRD m_color1 = ColorRD.White;
        [NonSerialized]
        internal ColorRD m_color2 = ColorRD.Gray;
        [NonSerialized]
        internal ColorRD m_color3 = ColorRD.Black;
        [NonSerialized]
        internal ColorRD m_colorBitmapImageTint = ColorRD.White;
        internal GradientFillPoint m_enumGradientFill = GradientFillPoint.Edge;
        internal Direction m_enumLinearGradientDirection = Direction.Down;
        /// <summary>
        /// Gate for DisposeTextures. It is not serialized, OnDeserialized sets it back to true, and
        /// ClonePrivates copies it from the source.
        /// </summary>
        [NonSerialized]
        internal bool m_bAllowTextureDispose = true;
        /// <summary>
        /// Defaults to 255, the same as the BitmapAlphaLevel property default.
        /// </summary>
        internal int m_iBitmapAlphaLevel = 255;
        /// <summary>
        /// Texture handles obtained through the chart, with -1 meaning none. They are not
        /// serialized, and OnDeserialized resets both to -1.
        /// </summary>
        [NonSerialized]
        internal int m_texture = -1;
        [NonSerialized]
        internal int m_textureIcon = -1;
        /// <summary>
        /// Defaults to true, the same as the UseImageSize property default.
        /// </summary>
        internal bool m_bUseImageSize = true;
        #endregion

        /// <summary>
        /// Releases resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Textures are released only on the disposing path. References and handles are cleared
            // on both paths, so a later DisposeTextures call finds negative handles and does
            // nothing.
            if (disposing)
                DisposeTextures();
            m_bitmapImage = null;
            m_texture = -1;
            m_textureIcon = -1;
            m_bitmapData = null;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Runs after deserialization to rebuild the NonSerialized ColorRD fields from the
        /// serialized WPF colors. The texture handles come back as 0, which DisposeTextures would
        /// treat as a live handle, so they are reset to -1.
        /// </summary>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            m_colorBorder = m_colorBorderUI.ToColorRD();
            m_color1 = m_color1UI.ToColorRD();
            m_color2 = m_color2UI.ToColorRD();
            m_color3 = m_color3UI.ToColorRD();
            m_colorBitmapImageTint = m_colorBitmapImageTintUI.ToColorRD();
            m_bAllowTextureDispose = true;
            m_texture = -1;
            m_textureIcon = -1;
        }

        /// <summary>
        /// The ToString override.
        /// </summary>
        public override string ToString()
        {
            // Returns an empty string, so the style shows no text wherever ToString is used.
            return "";
        }


        /// <summary>
        /// constructor with owner and properties
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="shape"></param>
        /// <param name="color1"></param>
        /// <param name="color2"></param>
        /// <param name="color3"></param>
        /// <param name="borderColor"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="borderWidth"></param>
        /// <param name="angle"></param>
        /// <param name="bodyThickness"></param>
        /// <param name="gradientFill"></param>
        /// <param name="linearGradientDirection"></param>
        /// <param name="bitmapImage"></param>
        public PointShapeStyleBase(IChartNode owner, SHAPE shape, System.Windows.Media.Color color1, System.Windows.Media.Color color2, System.Windows.Media.Color color3, System.Windows.Media.Color borderColor, double width, double height, double borderWidth, double angle, double bodyThickness, GradientFillPoint gradientFill, Direction linearGradientDirection, System.Windows.Media.Imaging.BitmapFrame bitmapImage)
            : base(owner)
        {
            // Converts the WPF colors to ColorRD. Construct then converts them back into the WPF
            // color fields, so both forms start out equal.
            Construct(shape, color1.ToColorRD(), color2.ToColorRD(), color3.ToColorRD(), borderColor.ToColorRD(), width, height, borderWidth, angle, bodyThickness, gradientFill, linearGradientDirection, bitmapImage);
        }
        #region Dependency properties
        /// <summary>
        /// Gets or sets Width.
        /// This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets width. This is a dependency property.")]
        public double Width
        {
            get { return (double)GetValue(WidthProperty); }
            set { SetValue(WidthProperty, value); }
        }
        /// <summary>
        /// Gets or sets Height.
        /// This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets height. This is a dependency property.")]
        public double Height
        {
            get { return (double)GetValue(HeightProperty); }
            set { SetValue(HeightProperty, value); }
        }
        /// <summary>
        /// Gets or sets Color1.
        /// This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets color 1. This is a dependency property.")]
        public System.Windows.Media.Color Color1
        {
            get { return (System.Windows.Media.Color)GetValue(Color1Property); }
            set { SetValue(Color1Property, value); }
        }
        /// <summary>
        /// Gets or sets Color2.
        /// This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets color 2. This is a dependency property.")]
        public System.Windows.Media.Color Color2
        {
            get { return (System.Windows.Media.Color)GetValue(Color2Property); }
            set { SetValue(Color2Property, value); }
        }
        /// <summary>
        /// Gets or sets Color3.
        /// This is a dependency property.
        /// Not used in all shapes.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets color 3. Not used in all shapes. This is a dependency property. Not used in all shapes.")]
        public System.Windows.Media.Color Color3
        {
            get { return (System.Windows.Media.Color)GetValue(Color3Property); }
            set { SetValue(Color3Property, value); }
        }
        /// <summary>
        /// Gets or sets Angle.
        /// This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets point rotation angle in degrees. This is a dependency property.")]
        public double Angle
        {
            get { return (double)GetValue(AngleProperty); }
            set { SetValue(AngleProperty, value); }
        }
        /// <summary>
        /// Gets or sets LinearGradientDirection.
        /// This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets gradient direction. This is a dependency property.")]
        public Direction LinearGradientDirection
        {
            get { return (Direction)GetValue(LinearGradientDirectionProperty); }
            set { SetValue(LinearGradientDirectionProperty, value); }
        }
        /// <summary>
        /// Gets or sets GradientFill.
        /// This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets gradient fill. This is a dependency property.")]
        public GradientFillPoint GradientFill
        {
            get { return (GradientFillPoint)GetValue(GradientFillProperty); }
            set { SetValue(GradientFillProperty, value); }
        }
        /// <summary>
        /// Gets or sets BorderWidth.
        /// This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets border width. This is a dependency property.")]
        public double BorderWidth
        {
            get { return (double)GetValue(BorderWidthProperty); }
            set { SetValue(BorderWidthProperty, value); }
        }
        /// <summary>
        /// Gets or sets BodyThickness.
        /// This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets body thickness. This is a dependency property.")]
        public double BodyThickness
        {
            get { return (double)GetValue(BodyThicknessProperty); }
            set { SetValue(BodyThicknessProperty, value); }
        }
        /// <summary>
        /// Gets or sets BorderColor.
        /// This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets border color. This is a dependency property.")]
        public System.Windows.Media.Color BorderColor
        {
            get { return (System.Windows.Media.Color)GetValue(BorderColorProperty); }
            set { SetValue(BorderColorProperty, value); }
        }
        /// <summary>
        /// Gets or sets BitmapImage.
        /// This is a dependency property.
        /// Used when Shape is set to 'Bitmap'.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets bitmap image, which is used when Shape is set to 'Bitmap'. This is a dependency property.")]
        public System.Windows.Media.Imaging.BitmapFrame BitmapImage
        {
            get { return (System.Windows.Media.Imaging.BitmapFrame)GetValue(BitmapImageProperty); }
            set { SetValue(BitmapImageProperty, value); }
        }
        /// <summary>
        /// Gets or sets BitmapAlphaLevel.
        /// This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets bitmap alpha level. This is a dependency property.")]
        public int BitmapAlphaLevel
        {
            get { return (int)GetValue(BitmapAlphaLevelProperty); }
            set { SetValue(BitmapAlphaLevelProperty, value); }
        }
        /// <summary>
        /// Gets or sets BitmapImageTintColor.
        /// This is a dependency property.
        /// The constant tint color of the bitmap image. Default value is White. Keep it White to display it normally.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets bitmap image tint color. Keep it White to display it normally. This is a dependency property.")]
        public System.Windows.Media.Color BitmapImageTintColor
        {
            get { return (System.Windows.Media.Color)GetValue(BitmapImageTintColorProperty); }
            set { SetValue(BitmapImageTintColorProperty, value); }
        }
        /// <summary>
        /// Gets or sets UseImageSize.
        /// This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets if sets Width and Height properties from bitmap image dimensions. This is a dependency property.")]
        public bool UseImageSize
        {
            get { return (bool)GetValue(UseImageSizeProperty); }
            set { SetValue(UseImageSizeProperty, value); }
        }
        /// <summary>
        /// Gets or sets Antialiasing.
        /// This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets if point is anti-aliased. This is a dependency property.")]
        public bool Antialiasing
        {
            get { return (bool)GetValue(AntialiasingProperty); }
            set { SetValue(AntialiasingProperty, value); }
        }
        /// <summary>
        /// Gets or sets Shape.
        /// This is a dependency property.
        /// Some fill options are not used on every shape kind.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets shape. Some fill options are not used on every shape kind. This is a dependency property.")]
        public SHAPE Shape
        {
            get { return (SHAPE)GetValue(ShapeProperty); }
            set { SetValue(ShapeProperty, value); }
        }
        /// <summary>
        /// Identifies the Width dependency property.
        /// </summary>
        public static readonly DependencyProperty WidthProperty = DependencyProperty.Register("Width", typeof(double), typeof(PointShapeStyleBase<SHAPE>), new PropertyMetadata(5d, WidthChanged));
        /// <summary>
        /// Identifies the Height dependency property.
        /// </summary>
        public static readonly DependencyProperty HeightProperty = DependencyProperty.Register("Height", typeof(double), typeof(PointShapeStyleBase<SHAPE>), new PropertyMetadata(5d, HeightChanged));
        /// <summary>
        /// Identifies the Color1 dependency property.
        /// </summary>
        public static readonly DependencyProperty Color1Property = DependencyProperty.Register("Color1", typeof(System.Windows.Media.Color), typeof(PointShapeStyleBase<SHAPE>), new PropertyMetadata(System.Windows.Media.Colors.White, Color1Changed));
        /// <summary>
        /// Identifies the Color2 dependency property.
        /// </summary>
        public static readonly DependencyProperty Color2Property = DependencyProperty.Register("Color2", typeof(System.Windows.Media.Color), typeof(PointShapeStyleBase<SHAPE>), new PropertyMetadata(System.Windows.Media.Colors.Gray, Color2Changed));
        /// <summary>
        /// Identifies the Color3 dependency property.
        /// </summary>
        public static readonly DependencyProperty Color3Property = DependencyProperty.Register("Color3", typeof(System.Windows.Media.Color), typeof(PointShapeStyleBase<SHAPE>), new PropertyMetadata(System.Windows.Media.Colors.Black, Color3Changed));
        /// <summary>
        /// Identifies the Angle dependency property.
        /// </summary>
        public static readonly DependencyProperty AngleProperty = DependencyProperty.Register("Angle", typeof(double), typeof(PointShapeStyleBase<SHAPE>), new PropertyMetadata(0d, AngleChanged));
        /// <summary>
        /// Identifies the LinearGradientDirection dependency property.
        /// </summary>
        public static readonly DependencyProperty LinearGradientDirectionProperty = DependencyProperty.Register("LinearGradientDirection", typeof(Direction), typeof(PointShapeStyleBase<SHAPE>), new PropertyMetadata(Direction.Down, LinearGradientDirectionChanged));
        /// <summary>
        /// Identifies the GradientFill dependency property.
        /// </summary>
        public static readonly DependencyProperty GradientFillProperty = DependencyProperty.Register("GradientFill", typeof(GradientFillPoint), typeof(PointShapeStyleBase<SHAPE>), new PropertyMetadata(GradientFillPoint.Edge, GradientFillChanged));
        /// <summary>
        /// Identifies the BorderWidth dependency property.
        /// </summary>
        public static readonly DependencyProperty BorderWidthProperty = RegisterDependencyProperty<double, PointShapeStyleBase<SHAPE>>("BorderWidth", 0d, BorderWidthChanged, CoerceBorderWidth);
        /// <summary>
        /// Identifies the BodyThickness dependency property.
        /// </summary>
        public static readonly DependencyProperty BodyThicknessProperty = RegisterDependencyProperty<double, PointShapeStyleBase<SHAPE>>("BodyThickness", 1d, BodyThicknessChanged, CoerceBodyThickness);
        /// <summary>
        /// Identifies the BorderColor dependency property.
        /// </summary>
        public static readonly DependencyProperty BorderColorProperty = DependencyProperty.Register("BorderColor", typeof(System.Windows.Media.Color), typeof(PointShapeStyleBase<SHAPE>), new PropertyMetadata(System.Windows.Media.Color.FromArgb(128, 0, 0, 0), BorderColorChanged));
        /// <summary>
        /// Identifies the BitmapImage dependency property.
        /// </summary>
        public static readonly DependencyProperty BitmapImageProperty = DependencyProperty.Register("BitmapImage", typeof(System.Windows.Media.Imaging.BitmapFrame), typeof(PointShapeStyleBase<SHAPE>), new PropertyMetadata(null, BitmapImageChanged));
        /// <summary>
        /// Identifies the BitmapAlphaLevel dependency property.
        /// </summary>
        public static readonly DependencyProperty BitmapAlphaLevelProperty = DependencyProperty.Register("BitmapAlphaLevel", typeof(int), typeof(PointShapeStyleBase<SHAPE>), new PropertyMetadata(255, BitmapAlphaLevelChanged));
        /// <summary>
        /// Identifies the BitmapImageTintColor dependency property.
        /// </summary>
        public static readonly DependencyProperty BitmapImageTintColorProperty = DependencyProperty.Register("BitmapImageTintColor", typeof(System.Windows.Media.Color), typeof(PointShapeStyleBase<SHAPE>), new PropertyMetadata(System.Windows.Media.Colors.White, BitmapImageTintColorChanged));
        /// <summary>
        /// Identifies the UseImageSize dependency property.
        /// </summary>
        public static readonly DependencyProperty UseImageSizeProperty = DependencyProperty.Register("UseImageSize", typeof(bool), typeof(PointShapeStyleBase<SHAPE>), new PropertyMetadata(true, UseImageSizeChanged));
        /// <summary>
        /// Identifies the Antialiasing dependency property.
        /// </summary>
        public static readonly DependencyProperty AntialiasingProperty = DependencyProperty.Register("Antialiasing", typeof(bool), typeof(PointShapeStyleBase<SHAPE>), new PropertyMetadata(true, AntialiasingChanged));
        /// <summary>
        /// Identifies the Shape dependency property.
        /// </summary>
        public static readonly DependencyProperty ShapeProperty = DependencyProperty.Register("Shape", typeof(SHAPE), typeof(PointShapeStyleBase<SHAPE>));

        /// <summary>
        /// Casts the new value back to SHAPE. When it differs from the field, SetShape updates the
        /// drawing size to match the new shape kind.
        /// </summary>
        internal static void ShapeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PointShapeStyleBase<SHAPE> _this = (PointShapeStyleBase<SHAPE>)d;
            SHAPE value = (SHAPE)e.NewValue;
            if (_this.m_enumShape.Equals(value))
                return;
            _this.SetShape(value);
            _this.InvalidateChart();
        }
        /// <summary>
        /// Stores the new width and records the current width and height together as the set size,
        /// which SetShape and SetUseImageSize restore later.
        /// </summary>
        internal static void WidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PointShapeStyleBase<SHAPE> _this = (PointShapeStyleBase<SHAPE>)d;
            double value = (double)e.NewValue;
            // The field already holds the value when internal code such as SetShape has assigned
            // it before SetCurrentValue. Returning here keeps the set size from being overwritten
            // with the image size.
            if (_this.m_dWidth == value)
                return;
            _this.m_dWidth = value;
            _this.updateHeightAndWidth(false);
            _this.InvalidateChart();
        }
        /// <summary>
        /// Same steps as WidthChanged, applied to the height.
        /// </summary>
        internal static void HeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PointShapeStyleBase<SHAPE> _this = (PointShapeStyleBase<SHAPE>)d;
            double value = (double)e.NewValue;
            if (_this.m_dHeight == value)
                return;
            _this.m_dHeight = value;
            _this.updateHeightAndWidth(false);
            _this.InvalidateChart();
        }
        /// <summary>
        /// Colors are compared against the WPF field. ChartTools.SetColor receives both the WPF
        /// field and the ColorRD field by reference.
        /// </summary>
        internal static void Color1Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PointShapeStyleBase<SHAPE> _this = (PointShapeStyleBase<SHAPE>)d;
            System.Windows.Media.Color value = (System.Windows.Media.Color)e.NewValue;
            if (_this.m_color1UI == value)
                return;
            ChartTools.SetColor(ref _this.m_color1UI, value, ref _this.m_color1);
            _this.InvalidateChart();
        }
        internal static void Color2Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PointShapeStyleBase<SHAPE> _this = (PointShapeStyleBase<SHAPE>)d;
            System.Windows.Media.Color value = (System.Windows.Media.Color)e.NewValue;
            if (_this.m_color2UI == value)
                return;
            ChartTools.SetColor(ref _this.m_color2UI, value, ref _this.m_color2);
            _this.InvalidateChart();
        }
        internal static void Color3Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PointShapeStyleBase<SHAPE> _this = (PointShapeStyleBase<SHAPE>)d;
            System.Windows.Media.Color value = (System.Windows.Media.Color)e.NewValue;
            if (_this.m_color3UI == value)
                return;
            ChartTools.SetColor(ref _this.m_color3UI, value, ref _this.m_color3);
            _this.InvalidateChart();
        }
        /// <summary>
        /// Value callbacks like this one only store the value and invalidate the chart; they have
        /// no further state to update.
        /// </summary>
        internal static void AngleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PointShapeStyleBase<SHAPE> _this = (PointShapeStyleBase<SHAPE>)d;
            double value = (double)e.NewValue;
            if (_this.m_dAngle == value)
                return;
            _this.m_dAngle = value;
            _this.InvalidateChart();
        }
        internal static void LinearGradientDirectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PointShapeStyleBase<SHAPE> _this = (PointShapeStyleBase<SHAPE>)d;
            Direction value = (Direction)e.NewValue;
            if (_this.m_enumLinearGradientDirection == value)
                return;
            _this.m_enumLinearGradientDirection = value;
            _this.InvalidateChart();
        }
        internal static void GradientFillChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PointShapeStyleBase<SHAPE> _this = (PointShapeStyleBase<SHAPE>)d;
            GradientFillPoint value = (GradientFillPoint)e.NewValue;
            if (_this.m_enumGradientFill == value)
                return;
            _this.m_enumGradientFill = value;
            _this.InvalidateChart();
        }
        internal static void BorderWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PointShapeStyleBase<SHAPE> _this = (PointShapeStyleBase<SHAPE>)d;
            double value = (double)e.NewValue;
            if (_this.m_dBorderWidth == value)
                return;
            _this.m_dBorderWidth = value;
            _this.InvalidateChart();
        }
        internal static void BodyThicknessChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PointShapeStyleBase<SHAPE> _this = (PointShapeStyleBase<SHAPE>)d;
            double value = (double)e.NewValue;
            if (_this.m_dBodyThickness == value)
                return;
            _this.m_dBodyThickness = value;
            _this.InvalidateChart();
        }
        internal static void BorderColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PointShapeStyleBase<SHAPE> _this = (PointShapeStyleBase<SHAPE>)d;
            System.Windows.Media.Color value = (System.Windows.Media.Color)e.NewValue;
            if (_this.m_colorBorderUI == value)
                return;
            ChartTools.SetColor(ref _this.m_colorBorderUI, value, ref _this.m_colorBorder);
            _this.InvalidateChart();
        }
        /// <summary>
        /// A new image goes through SetBitmapImage, which releases old textures, rebuilds the
        /// bitmap data and may switch the drawing size to the image's pixel size. Unlike the other
        /// callbacks, this one passes arguments to InvalidateChart.
        /// </summary>
        internal static void BitmapImageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PointShapeStyleBase<SHAPE> _this = (PointShapeStyleBase<SHAPE>)d;
            System.Windows.Media.Imaging.BitmapFrame value = (System.Windows.Media.Imaging.BitmapFrame)e.NewValue;
            if (_this.m_bitmapImage == value)
                return;
            _this.m_bitmapImage = value;
            _this.SetBitmapImage(value);
            _this.InvalidateChart(32u, null);
        }
        /// <summary>
        /// Only the main texture is released here; the icon texture is kept. The
        /// m_bAllowTextureDispose gate is not checked on this path.
        /// </summary>
        internal static void BitmapAlphaLevelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PointShapeStyleBase<SHAPE> _this = (PointShapeStyleBase<SHAPE>)d;
            int value = (int)e.NewValue;
            if (_this.m_iBitmapAlphaLevel == value)
                return;
            _this.m_iBitmapAlphaLevel = value;
            if (0 <= _this.m_texture)
                _this.m_chart.DisposeTexture(ref _this.m_texture);
            _this.InvalidateChart();
        }
        /// <summary>
        /// Same pattern as the fill colors, updating both the WPF and the ColorRD tint fields.
        /// </summary>
        internal static void BitmapImageTintColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PointShapeStyleBase<SHAPE> _this = (PointShapeStyleBase<SHAPE>)d;
            System.Windows.Media.Color value = (System.Windows.Media.Color)e.NewValue;
            if (_this.m_colorBitmapImageTintUI == value)
                return;
            ChartTools.SetColor(ref _this.m_colorBitmapImageTintUI, value, ref _this.m_colorBitmapImageTint);
            _this.InvalidateChart();
        }
        /// <summary>
        /// Changing the option reapplies or removes the image size through SetUseImageSize.
        /// </summary>
        internal static void UseImageSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PointShapeStyleBase<SHAPE> _this = (PointShapeStyleBase<SHAPE>)d;
            bool value = (bool)e.NewValue;
            if (_this.m_bUseImageSize == value)
                return;
            _this.SetUseImageSize(value);
            _this.InvalidateChart();
        }
        internal static void AntialiasingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PointShapeStyleBase<SHAPE> _this = (PointShapeStyleBase<SHAPE>)d;
            bool value = (bool)e.NewValue;
            if (_this.m_bAntialiasing == value)
                return;
            _this.m_bAntialiasing = value;
            _this.InvalidateChart();
        }
        #region Coerce methods
        /// <summary>
        /// Clamps negative border widths to 0, so -2 becomes 0. NaN is not below 0 and passes
        /// through unchanged.
        /// </summary>
        internal static object CoerceBorderWidth(DependencyObject d, object value)
        {
            double dValue = (double)value;
            if (dValue < 0)
                dValue = 0;
            return dValue;
        }
        /// <summary>
        /// Same clamp for body thickness: -0.5 becomes 0, while 0 and positive values are kept.
        /// </summary>
        internal static object CoerceBodyThickness(DependencyObject d, object value)
        {
            double dValue = (double)value;
            if (dValue < 0)
                dValue = 0;
            return dValue;
        }
        #endregion
        #endregion
        #region Freezable
        /// <summary>
        /// When implemented in a derived class, creates a new instance of the <see cref="T:System.Windows.Freezable"/> derived class. 
        /// </summary>
        /// <returns>
        /// The new instance.
        /// </returns>
        protected override Freezable CreateInstanceCore()
        {
            // Clones are created as the same type as this instance.
            return (Freezable)Activator.CreateInstance(GetType());
        }
        /// <summary>
        /// Copies all private information from the sourceFreezable to this instance.
        /// </summary>
        /// <param name="sourceFreezable">The source to copy from.</param>
        protected override void ClonePrivates(Freezable sourceFreezable)
        {
            // The base call runs first. Afterwards the fields not backed by a dependency property
            // are copied: the dispose gate and the image's pixel size.
            base.ClonePrivates(sourceFreezable);
            // The source must be the same closed generic type; otherwise the as cast yields null.
            PointShapeStyleBase<SHAPE> castedSource = sourceFreezable as PointShapeStyleBase<SHAPE>;
            m_bAllowTextureDispose = castedSource.m_bAllowTextureDispose;
            m_iBitmapImageHeight = castedSource.m_iBitmapImageHeight;
            m_iBitmapImageWidth = castedSource.m_iBitmapImageWidth;
        }
        #endregion
    }
}

/*
 * Holds how a chart point is drawn: its shape, three fill colours, a border, size, rotation,
 * gradient, anti-aliasing and an optional bitmap. Each colour is kept twice. The System.Drawing
 * "UI" copy is serialized, and the RenderingDefinitions copy is marked NonSerialized and rebuilt
 * from the UI copy in OnDeserialized. UpdateUiColors and UpdateRDColors convert one set into the
 * other. Width and Height also have "Setted" copies that hold the user's size, so a bitmap shape
 * with UseImageSize can take the image's dimensions and later switch back. Renderer texture
 * handles use -1 for "none". Public setters end by calling ExecPropertyChanged.
 */
using System;
using System.Drawing;
using RD = ElvaRo.RenderingDefinitions;
using System.Runtime.Serialization;
using System.ComponentModel;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Shape style.
    /// </summary>
    [Serializable()]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [Description("Shape style.")]
    public class PointShapeStyleBase<SHAPE> : ChartNode
    {
        /// <summary>
        /// Count of members in a series. Used to index each new member.
        /// </summary>
        internal static int m_iItemCount = 0;
        /// <summary>
        /// Index of current member in a series.
        /// </summary>
        internal int m_iItemIndex;
        /// <summary>
        /// Interpolated ready to serialize version of color1.
        /// </summary>
        internal Color m_color1UI = Color.White;
        /// <summary>
        /// Interpolated ready to serialize version of color2.
        /// </summary>
        internal Color m_color2UI = Color.Gray;
        /// <summary>
        /// Interpolated ready to serialize version of color3.
        /// </summary>
        internal Color m_color3UI = Color.Black;
        /// <summary>
        /// Interpolated ready to serialize version of m_colorBitmapImageTint.
        /// </summary>
        internal Color m_colorBitmapImageTintUI = Color.White;
        /// <summary>
        /// Interpolated ready to serialize version of m_colorBorder.
        /// </summary>
        internal Color m_colorBorderUI = Color.FromArgb(128, Color.Black);
        /// <summary>
        /// Rotation of the point in degrees, as exposed by the Angle property.
        /// </summary>
        internal double m_dAngle;
        internal double m_dBorderWidth;
        internal SHAPE m_enumShape;
        /// <summary>
        /// Effective width used for drawing. With a bitmap shape and UseImageSize it holds the
        /// image width; otherwise it holds the user's width.
        /// </summary>
        internal double m_dWidth = 5;
        /// <summary>
        /// The user's last chosen width. UpdateSetted(true) copies it back into m_dWidth.
        /// </summary>
        internal double m_dSettedWidth = 5;
        /// <summary>
        /// Effective height, following the same rules as m_dWidth.
        /// </summary>
        internal double m_dHeight = 5;
        /// <summary>
        /// The user's last chosen height, restored by UpdateSetted(true).
        /// </summary>
        internal double m_dSettedHeight = 5;
        internal Direction m_enumLinearGradientDirection = Direction.Down;
        internal GradientFillPoint m_enumGradientFill = GradientFillPoint.Edge;
        /// <summary>
        /// Alpha level applied to the bitmap. Its setter releases the image texture so the texture
        /// is rebuilt at the new level.
        /// </summary>
        internal int m_iBitmapAlphaLevel = 255;
        /// <summary>
        /// When true and the shape is the bitmap kind, Width and Height are taken from the image's
        /// pixel size.
        /// </summary>
        internal bool m_bUseImageSize = true;
        internal bool m_bAntialiasing = true;
        /// <summary>
        /// If the shape is constructed of bars, like Cross and flag shape, thickness defines the bars' thickness.
        /// </summary>
        internal double m_dBodyThickness = 1d;

        /// <summary>
        /// This and the next four RD colours are not serialized. OnDeserialized rebuilds them from
        /// the matching UI fields.
        /// </summary>
        [NonSerialized()]
        internal RD.ColorRD m_colorBorder = RD.ColorRD.FromArgb(128, RD.ColorRD.Black);
        [NonSerialized()]
        internal RD.ColorRD m_color1 = RD.ColorRD.White;
        [NonSerialized()]
        internal RD.ColorRD m_color2 = RD.ColorRD.Gray;
        [NonSerialized()]
        internal RD.ColorRD m_color3 = RD.ColorRD.Black;
        [NonSerialized()]
        internal RD.ColorRD m_colorBitmapImageTint = RD.ColorRD.White;
        /// <summary>
        /// Width of bitmap image (supplied by the user).
        /// </summary>
        [NonSerialized()]
        internal int m_iBitmapImageWidth;
        /// <summary>
        /// Height of bitmap image (supplied by the user).
        /// </summary>
        [NonSerialized()]
        internal int m_iBitmapImageHeight;
        /// <summary>
        /// ReleaseGraphicsResources frees textures only while this flag is true. OnDeserialized
        /// sets it to true again because a deserialized NonSerialized bool reads as false.
        /// </summary>
        [NonSerialized()]
        internal bool m_bAreColorResourcesValid = true;
        /// <summary>
        /// Bitmap image (supplied by the user).
        /// </summary>
        [NonSerialized()]
        internal Image m_bitmapImage;
        /// <summary>
        /// Bitmap image (supplied by the user).
        /// </summary>
        [NonSerialized()]
        internal RD.IBitmapData m_bitmapImageRd = null;
        /// <summary>
        /// Bitmap resource.
        /// Is set to -1, if last image is released and is not available.
        /// </summary>
        [NonSerialized()]
        internal int m_iTextureResourceImage = -1;
        /// <summary>
        /// Bitmap resource with determined texture opacity setting.
        /// </summary>
        [NonSerialized()]
        internal int m_iTextureResourceTransparent = -1;

        /// <summary>
        /// Creates a style that has no owner node.
        /// </summary>
        public PointShapeStyleBase() : this(null)
        {
        }

        /// <summary>
        /// The new instance, like the parameterless one, takes its index from the shared item
        /// counter.
        /// </summary>
        public PointShapeStyleBase(IChartNode owner) : base(owner)
        {
            // Takes the counter's current value and then increments it, so the first style gets
            // index 0 and the next gets 1. The static counter is separate for each closed generic
            // type, so PointShapeStyleBase<Shape> and a marker-shape variant each count from 0.
            m_iItemIndex = m_iItemCount++;
            // Converts the initial RD colours into the UI fields so both copies start out
            // matching.
            this.UpdateUiColors();
        }

        /// <summary>
        /// Applies a whole style at once from RD colours. The size given here also becomes the user
        /// size through UpdateSetted(false). The UI colours are refreshed from the RD ones, and a
        /// previously held bitmap is disposed before the new one is stored.
        /// </summary>
        internal void Set(SHAPE shape, RD.ColorRD color1, RD.ColorRD color2, RD.ColorRD color3, RD.ColorRD borderColor,
            double width, double height, double borderWidth, double angle, double bodyThickness,
            GradientFillPoint gradientFill, Direction linearGradientDirection, System.Drawing.Image bitmapImage)
        {
            m_enumShape = shape;
            m_color1 = color1;
            m_color2 = color2;
            m_color3 = color3;
            // Width and height are written before UpdateSetted(false) so that the "Setted" copies
            // receive these values.
            m_dWidth = width;
            m_dHeight = height;
            // Store default
            this.UpdateSetted(false);
            m_dAngle = angle;
            m_dBodyThickness = bodyThickness;
            m_enumGradientFill = gradientFill;
            m_enumLinearGradientDirection = linearGradientDirection;
            m_colorBorder = borderColor;
            m_dBorderWidth = borderWidth;
            // Colors.
            UpdateUiColors();
            // Set treats the old image as its own and disposes it. Callers must not use an image
            // after replacing it this way.
            if (m_bitmapImage != null) m_bitmapImage.Dispose();
            m_bitmapImage = bitmapImage;
            // The image resource is rebuilt every time, including when bitmapImage is null.
            this.m_bitmapImageRd = ChartExtensions.ToImageResource(m_bitmapImage);
            // Image dimensions are recorded only when there is an image, so a null image leaves
            // the previous numbers in place. Set does not copy these dimensions into m_dWidth or
            // m_dHeight.
            if (m_bitmapImage != null)
            {
                m_iBitmapImageWidth = m_bitmapImage.Width;
                m_iBitmapImageHeight = m_bitmapImage.Height;
            }
        }

        /// <summary>
        /// Converts all five RD colours, including the bitmap tint, into their serializable
        /// System.Drawing counterparts. Call it after changing RD fields directly.
        /// </summary>
        internal void UpdateUiColors()
        {
            this.m_color1UI = ChartExtensions.ToColor(m_color1);
            this.m_color2UI = ChartExtensions.ToColor(m_color2);
            this.m_color3UI = ChartExtensions.ToColor(m_color3);
            this.m_colorBitmapImageTintUI = ChartExtensions.ToColor(m_colorBitmapImageTint);
            this.m_colorBorderUI = ChartExtensions.ToColor(m_colorBorder);
        }

        /// <summary>
        /// Does the reverse of UpdateUiColors and overwrites every RD colour from its UI field.
        /// </summary>
        internal void UpdateRDColors()
        {
            this.m_color1 = ChartExtensions.ColorToRD(m_color1UI);
            this.m_color2 = ChartExtensions.ColorToRD(m_color2UI);
            this.m_color3 = ChartExtensions.ColorToRD(m_color3UI);
            this.m_colorBitmapImageTint = ChartExtensions.ColorToRD(m_colorBitmapImageTintUI);
            this.m_colorBorder = ChartExtensions.ColorToRD(m_colorBorderUI);
        }

        /// <summary>
        /// Updates 'Setted' values instead of 'properties' values or the other way round.
        /// </summary>
        /// <param name="bOpposite">If true, vice versa.</param>
        internal void UpdateSetted(bool bOpposite = false)
        {
            // Example: Width is set to 12, so both m_dWidth and m_dSettedWidth become 12. A bitmap
            // shape with a 32x16 image then changes m_dWidth to 32 and m_dHeight to 16. Switching
            // to a non-bitmap shape calls this method with true and restores a width of 12.
            if (bOpposite)
            {
                m_dWidth = m_dSettedWidth;
                m_dHeight = m_dSettedHeight;
                return;
            }
            else
            {
                // Direction false records the current size as the user's choice. It copies both
                // dimensions, even when only one of them changed.
                m_dSettedHeight = m_dHeight;
                m_dSettedWidth = m_dWidth;
            }
        }

        /// <summary>
        /// True if the line style has bitmap shape background.
        /// </summary>
        /// <param name="shape">Style.</param>
        private bool InternalIsBitmapType(SHAPE shape)
        {
            // SHAPE is unconstrained, so the method compares types and converts the value through
            // Enum.ToObject before comparing it with each enum's Bitmap member. Any other SHAPE
            // type is never treated as a bitmap.
            if (typeof(SHAPE) == typeof(Shape))
                return (Shape)Enum.ToObject(typeof(Shape), shape) == ElvaRo.WinForms.Charting.Shape.Bitmap;
            else if (typeof(SHAPE) == typeof(SeriesMarkerPointShape))
                return (SeriesMarkerPointShape)Enum.ToObject(typeof(SeriesMarkerPointShape), shape) == SeriesMarkerPointShape.Bitmap;
            return false;
        }

        /// <summary>
        /// Changing the shape also re-derives the size. A bitmap shape with UseImageSize takes the
        /// image size, and any other shape gets the user size back.
        /// </summary>
        internal void SetShape(SHAPE shape)
        {
            m_enumShape = shape;
            // Set width and height from bitmap image dimensions.
            if (InternalIsBitmapType(m_enumShape) && m_bUseImageSize)
            {
                // If the shape is a bitmap with UseImageSize but no image is present, the size
                // stays unchanged and the user size is not restored.
                if (m_bitmapImage != null)
                {
                    m_dHeight = m_iBitmapImageHeight;
                    m_dWidth = m_iBitmapImageWidth;
                }
            }
            else
                UpdateSetted(true);
        }

        /// <summary>
        /// Assigns a bitmap image.
        /// </summary>
        internal bool AssignImage(Image img)
        {
            m_bitmapImage = img;
            // Existing textures are released so the renderer cannot keep drawing textures built
            // from the previous image.
            ReleaseGraphicsResources();
            if (m_bitmapImage != null)
            {
                m_bitmapImageRd = ChartExtensions.ToImageResource(m_bitmapImage);
                // Get bitmap size.
                RD.SizeFloat size = m_bitmapImageRd.GetSize();
                m_iBitmapImageWidth = (int)size.Width;
                m_iBitmapImageHeight = (int)size.Height;
                if (InternalIsBitmapType(m_enumShape) && m_bUseImageSize)
                {
                    m_dWidth = m_iBitmapImageWidth;
                    m_dHeight = m_iBitmapImageHeight;
                }
            }
            else
            {
                // A null image clears the resource but leaves the last recorded image width and
                // height unchanged.
                m_bitmapImageRd = null;
            }
            // Returns false when img is null or no resource could be made from it.
            return (m_bitmapImageRd != null);
        }

        /// <summary>
        /// Releases only handles that are non-negative, using the chart that m_Chart refers to.
        /// </summary>
        internal void ReleaseGraphicsResources()
        {
            if (m_bAreColorResourcesValid)
            {
                if (0 <= m_iTextureResourceImage)
                {
                    ChartExtensions.ReleaseRendererObject(m_Chart, ref m_iTextureResourceImage);
                }
                if (0 <= m_iTextureResourceTransparent)
                {
                    ChartExtensions.ReleaseRendererObject(m_Chart, ref m_iTextureResourceTransparent);
                }
            }
        }

        #region UseImageSize
        /// <summary>
        /// Sets UseImageSize.
        /// </summary>
        /// <param name="set">New value.</param>
        internal void SetUseImageSize(bool set)
        {
            // The flag is stored first. The size then comes from the image only if there is an
            // image and the shape is a bitmap; in every other case the user's size is restored.
            m_bUseImageSize = set;
            if (m_bitmapImage != null)
            {
                if (set && InternalIsBitmapType(m_enumShape))
                {
                    m_dHeight = m_iBitmapImageHeight;
                    m_dWidth = m_iBitmapImageWidth;
                    return;
                }
            }
            this.UpdateSetted(true);
        }
        #endregion

        #region Internal member functions of User Interface

        /// <summary>
        /// Normal Dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Renderer textures are released only on an explicit dispose. The fields below are
            // cleared in both cases, so the handles read -1 afterwards.
            if (disposing)
            {
                this.ReleaseGraphicsResources();
            }
            this.m_bitmapImage = null;
            this.m_iTextureResourceImage = -1;
            this.m_iTextureResourceTransparent = -1;
            this.m_bitmapImageRd = null;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Do actions after deserialization.
        /// </summary>
        /// <param name="context">Context.</param>
        [OnDeserialized()]
        private void OnDeserialized(StreamingContext context)
        {
            // Binary deserialization runs no constructors or field initializers, so the
            // NonSerialized RD colours have to be rebuilt from their UI copies.
            m_colorBorder = ChartExtensions.ColorToRD(m_colorBorderUI);
            m_color1 = ChartExtensions.ColorToRD(m_color1UI);
            m_color2 = ChartExtensions.ColorToRD(m_color2UI);
            m_color3 = ChartExtensions.ColorToRD(m_color3UI);
            // The tint is rebuilt from its serialized UI colour like the four above (this non-serialized
            // field is empty after deserialization).
            m_colorBitmapImageTint = ChartExtensions.ColorToRD(m_colorBitmapImageTintUI);
            m_bAreColorResourcesValid = true;
            // After deserialization the NonSerialized handles read 0, which would pass the 0 <=
            // test in ReleaseGraphicsResources. Setting them to -1 marks that no texture exists
            // yet.
            m_iTextureResourceImage = -1;
            m_iTextureResourceTransparent = -1;
        }
        #endregion User Interface

        /// <summary>
        /// Element to string.
        /// </summary>
        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public PointShapeStyleBase(IChartNode owner, SHAPE shape,
            Color color1, Color color2, Color color3, Color borderColor,
            double width, double height, double borderWidth, double angle, double bodyThickness,
            GradientFillPoint gradientFill, Direction linearGradientDirection, System.Drawing.Image bitmapImage) : base(owner)
        {
            // Set UI colors first.
            m_colorBorderUI = borderColor;
            // The UI colours are assigned before Set runs. Set's UpdateUiColors then converts the
            // RD copies back into these fields. The tint is not a parameter and keeps its initial
            // White.
            m_color1UI = color1;
            m_color2UI = color2;
            m_color3UI = color3;
            // Save style.
            this.Set(shape,
                ChartExtensions.ColorToRD(color1), ChartExtensions.ColorToRD(color2), ChartExtensions.ColorToRD(color3),
                ChartExtensions.ColorToRD(borderColor), width, height, borderWidth, angle, bodyThickness,
                gradientFill, linearGradientDirection, bitmapImage);
        }

        /// <summary>
        /// Width.
        /// </summary>
        [Description("Width.")]
        public double Width
        {
            get { return m_dWidth; }
            set
            {
                // Setting Width records it as the user size, so a later shape or UseImageSize
                // change restores this value.
                m_dWidth = value;
                this.UpdateSetted(false);
                ExecPropertyChanged(this, this, 0, null);
            }
        }

        /// <summary>
        /// Height.
        /// </summary>
        [Description("Height.")]
        public double Height
        {
            get { return m_dHeight; }
            set
            {
                // Height follows the same rule as Width.
                m_dHeight = value;
                this.UpdateSetted(false);
                ExecPropertyChanged(this, this, 0, null);
            }
        }
        /// <summary>
        /// Color1.
        /// </summary>
        [Description("Color 1.")]
        public System.Drawing.Color Color1
        {
            set
            {
                // Both the UI and the RD copy of the colour are passed by ref to
                // ChartTools.AssignColorUI. Color2, Color3, BorderColor and BitmapImageTintColor
                // work the same way.
                ChartTools.AssignColorUI(ref m_color1UI, value, ref m_color1);
                ExecPropertyChanged(this, this, 0, null);
            }
            get { return m_color1UI; }
        }

        /// <summary>
        /// Color2.
        /// </summary>
        [Description("Color 2.")]
        public System.Drawing.Color Color2
        {
            set
            {
                ChartTools.AssignColorUI(ref m_color2UI, value, ref m_color2);
                ExecPropertyChanged(this, this, 0, null);
            }
            get { return m_color2UI; }
        }

        /// <summary>
        /// Color3.
        /// </summary>
        [Description("Color 3. Not used in all shapes.")]
        public System.Drawing.Color Color3
        {
            set
            {
                ChartTools.AssignColorUI(ref m_color3UI, value, ref m_color3);
                ExecPropertyChanged(this, this, 0, null);
            }
            get { return m_color3UI; }
        }

        /// <summary>
        /// Angle.
        /// </summary>
        [Description("Point rotation angle in degrees.")]
        public double Angle
        {
            set { m_dAngle = value; ExecPropertyChanged(this, this, 0, null); }
            get { return m_dAngle; }
        }

        /// <summary>
        /// LinearGradientDirection.
        /// </summary>
        [Description("Gradient direction.")]
        public Direction LinearGradientDirection
        {
            set { m_enumLinearGradientDirection = value; ExecPropertyChanged(this, this, 0, null); }
            get { return m_enumLinearGradientDirection; }
        }

        /// <summary>
        /// GradientFill.
        /// </summary>
        [Description("Gradient fill.")]
        public GradientFillPoint GradientFill
        {
            set { m_enumGradientFill = value; ExecPropertyChanged(this, this, 0, null); }
            get { return m_enumGradientFill; }
        }

        /// <summary>
        /// Border width.
        /// </summary>
        [Description("Border width.")]
        public double BorderWidth
        {
            set
            {
                // Negative widths are clamped, so for example -2 becomes 0.
                if (value < 0.0) value = 0.0;
                m_dBorderWidth = value;
                ExecPropertyChanged(this, this, 0, null);
            }
            get { return m_dBorderWidth; }
        }

        /// <summary>
        /// Body thickness.
        /// </summary>
        [Description("Body thickness. Applies to Cross and Flag and FlagLightning shapes.")]
        public double BodyThickness
        {
            set
            {
                // Clamped like BorderWidth. Zero is allowed.
                if (value < 0.0) value = 0.0;
                m_dBodyThickness = value;
                ExecPropertyChanged(this, this, 0, null);
            }
            get { return m_dBodyThickness; }
        }

        /// <summary>
        /// BorderColor.
        /// </summary>
        [Description("Border color.")]
        public System.Drawing.Color BorderColor
        {
            set
            {
                ChartTools.AssignColorUI(ref m_colorBorderUI, value, ref m_colorBorder);
                ExecPropertyChanged(this, this, 0, null);
            }
            get { return m_colorBorderUI; }
        }

        /// <summary>
        /// Shape.
        /// </summary>
        [Description("Shape.")]
        public SHAPE Shape
        {
            set
            {
                // Goes through SetShape so Width and Height follow the new shape.
                SetShape(value);
                ExecPropertyChanged(this, this, 0, null);
            }
            get { return m_enumShape; }
        }

        /// <summary>
        /// BitmapImage.
        /// </summary>
        [Description("Bitmap image, which is used when Shape is set to 'Bitmap'.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Image BitmapImage
        {
            set
            {
                // The success flag returned by AssignImage is ignored here, and a change is raised
                // even when the image is null.
                AssignImage(value);
                ExecPropertyChanged(this, this, 0, null);
            }
            get { return m_bitmapImage; }
        }

        /// <summary>
        /// Bitmap alpha level.
        /// </summary>
        [Description("Bitmap alpha level.")]
        public int BitmapAlphaLevel
        {
            // Nothing happens when the value is unchanged. A change releases only the image
            // texture, not the transparent one, and then raises the change.
            set { if (value != m_iBitmapAlphaLevel) { m_iBitmapAlphaLevel = value; if (0 <= m_iTextureResourceImage) ChartExtensions.ReleaseRendererObject(m_Chart, ref m_iTextureResourceImage); ExecPropertyChanged(this, this, 0, null); } }
            get { return m_iBitmapAlphaLevel; }
        }

        /// <summary>
        /// Bitmap image tint color.
        /// </summary>
        [Description("Bitmap image tint color. Keep it White to display it normally.")]
        public System.Drawing.Color BitmapImageTintColor
        {
            set
            {
                ChartTools.AssignColorUI(ref m_colorBitmapImageTintUI, value, ref m_colorBitmapImageTint);
                ExecPropertyChanged(this, this, 0, null);
            }
            get { return m_colorBitmapImageTintUI; }
        }

        /// <summary>
        /// Assures that Width and Height properties are interpolated from Bitmap image dimensions, if UseImageSize is true.
        /// </summary>
        [Description("Sets Width and Height properties from bitmap image dimensions.")]
        public bool UseImageSize
        {
            set
            {
                // SetUseImageSize decides whether the size comes from the image or from the user's
                // values.
                SetUseImageSize(value);
                ExecPropertyChanged(this, this, 0, null);
            }
            get { return m_bUseImageSize; }
        }

        /// <summary>
        /// Anti-aliased point.
        /// </summary>
        [Description("Anti-aliased point.")]
        public bool Antialiasing
        {
            set { m_bAntialiasing = value; ExecPropertyChanged(this, this, 0, null); }
            get { return m_bAntialiasing; }
        }
    }
}

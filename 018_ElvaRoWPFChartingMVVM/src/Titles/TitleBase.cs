// TitleBase, with the SetItemDragStartPosition override that UserInteractiveObject declares.
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.TypeConverters;

namespace ElvaRo.WPF.ChartingMVVM.Titles
{
    /// <summary>
    /// Base class of all titles.
    /// </summary>
    [Serializable]
    [Description("Base class for titles.")]
    [TypeConverter(typeof(GeneralTypeConverter))]
    public abstract class TitleBase : DraggableObject
    {
        #region Dependency properties
        /// <summary> Title text dependency property. </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(TitleBase), new PropertyMetadata("", OnTextChanged));
        /// <summary> Title color dependency property. </summary>
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Color), typeof(TitleBase), new PropertyMetadata(Colors.White, OnColorChanged));
        /// <summary> Rotation angle dependency property. </summary>
        public static readonly DependencyProperty AngleProperty = DependencyProperty.Register("Angle", typeof(double), typeof(TitleBase), new PropertyMetadata(0.0, OnAngleChanged));
        /// <summary> Font dependency property. </summary>
        public static readonly DependencyProperty FontProperty = DependencyProperty.Register("Font", typeof(WpfFont), typeof(TitleBase), new PropertyMetadata(null, OnFontChanged));
        /// <summary> Visibility dependency property. </summary>
        public static readonly DependencyProperty VisibleProperty = DependencyProperty.Register("Visible", typeof(bool), typeof(TitleBase), new PropertyMetadata(true, OnVisibleChanged));
        /// <summary> Shadow dependency property. </summary>
        public static readonly DependencyProperty ShadowProperty = DependencyProperty.Register("Shadow", typeof(TextShadow), typeof(TitleBase), new PropertyMetadata(null, OnShadowChanged));
        #endregion

        /// <summary>
        /// Title rectangle, recalculated for each graphics context.
        /// </summary>
        [NonSerialized] internal RectangleRD m_rectDraw = RectangleRD.Empty;
        /// <summary>
        /// Title rectangle of the last Direct3D pass; the chart restores m_rectDraw from it.
        /// </summary>
        [NonSerialized] internal RectangleRD m_rectDrawDX = RectangleRD.Empty;
        /// <summary>
        /// Title rectangle as a serializable rectangle (DrawRectangle), updated by UpdateDrawRectWPF.
        /// </summary>
        internal RectangleXY m_rectDrawUI;
        /// <summary>
        /// Title color, rendering form.
        /// </summary>
        [NonSerialized] internal ColorRD m_color = ColorRD.White;
        /// <summary>
        /// Title color.
        /// </summary>
        internal Color m_colorUI = Colors.White;
        /// <summary>
        /// Text to display.
        /// </summary>
        internal string m_strTitleText = "";
        /// <summary>
        /// Text shadow.
        /// </summary>
        internal TextShadow m_shadow = null;
        /// <summary>
        /// Title rotation angle, in degrees.
        /// </summary>
        internal double m_dAngle = 0;
        [NonSerialized] internal float m_fLayoutValue;
        /// <summary>
        /// Cached layout value; -1 when it must be recalculated.
        /// </summary>
        [NonSerialized] internal float m_fCachedSize = -1;
        // The measured title size that AxisX/AxisY cache under this name (negative = not measured).
        [NonSerialized] internal ElvaRo.RenderingDefinitions.SizeFloat mtznu = new ElvaRo.RenderingDefinitions.SizeFloat(-1f, -1f);
        /// <summary>
        /// Measured title size that the chart lays the title out with; -1 when it must be measured again.
        /// </summary>
        [NonSerialized] internal float m_fAxisTitleSize = -1;
        /// <summary>
        /// Size increment that a top-aligned X-axis title is moved up by.
        /// </summary>
        [NonSerialized] internal float m_fAxisTitleSizeInc;
        /// <summary>
        /// Font, rendering form.
        /// </summary>
        [NonSerialized] internal SharedFont m_font;
        /// <summary>
        /// Font.
        /// </summary>
        internal WpfFont m_fontRef;
        /// <summary>
        /// Cached measured text rectangle; empty when it must be measured again.
        /// </summary>
        [NonSerialized] internal RectangleRD m_rectTextMeasured = RectangleRD.Empty;
        /// <summary>
        /// CreateFont derives the default font from this usage, so a null Font assignment falls
        /// back to the font for this usage.
        /// </summary>
        internal FontUsage m_fontUsage = FontUsage.Default;

        /// <summary>
        /// Dummy constructor.
        /// </summary>
        public TitleBase() : this(null, FontUsage.Default) { }
        /// <summary>
        /// Dummy constructor.
        /// </summary>
        public TitleBase(IChartNode owner) : this(owner, FontUsage.Default) { }
        /// <summary>
        /// Constructor.
        /// </summary>
        internal TitleBase(IChartNode owner, FontUsage fontUsage) : base(owner)
        {
            // Must be assigned before m_construct, because CreateFont reads it.
            m_fontUsage = fontUsage;
            m_construct();
        }
        /// <summary>
        /// Constructor helper.
        /// </summary>
        private void m_construct()
        {
            CreateShadow();
            CreateFont();
            m_colorUI = m_color.ToPlatColor();
            UpdateDrawRectWPF();
            SetCurrentValue(ColorProperty, m_colorUI);
        }
        /// <summary>
        /// Creates title shadow object.
        /// </summary>
        protected virtual void CreateShadow()
        {
            // Any existing shadow is disposed before being replaced, so calling this again does
            // not leak the old one.
            if (m_shadow != null)
            {
                m_shadow.Dispose();
            }
            m_shadow = new TextShadow(this);
            SetCurrentValue(ShadowProperty, m_shadow);
        }
        /// <summary>
        /// Creates title label font.
        /// </summary>
        protected virtual void CreateFont()
        {
            m_ioCreateFont(DefaultFonts.Create(m_fontUsage));
        }
        /// <summary>
        /// Initialize with specified font.
        /// </summary>
        internal void m_ioCreateFont(SharedFont newFont)
        {
            // The title owns the font in m_fontRef; the old one is disposed before a new one is
            // derived from newFont.
            if (m_fontRef != null)
            {
                m_fontRef.Dispose();
                m_fontRef = null;
            }
            m_font = newFont;
            m_fontRef = m_font.ToPlatFont(this);
            SetCurrentValue(FontProperty, m_fontRef);
        }
        /// <summary>
        /// Sets the given color to member objects.
        /// </summary>
        private void m_ioSetColor(Color newColor)
        {
            m_colorUI = newColor;
            m_color = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_colorUI);
        }
        /// <summary>
        /// Copies the draw rectangle to the serializable one that DrawRectangle returns.
        /// </summary>
        internal void UpdateDrawRectWPF()
        {
            m_rectDrawUI = new RectangleXY((int)m_rectDraw.Left, (int)m_rectDraw.Top, (int)m_rectDraw.Width, (int)m_rectDraw.Height);
        }
        #region IDisposable
        /// <summary>
        /// Font and shadow are disposed only on an explicit Dispose; the references are cleared on
        /// both paths.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_fontRef != null)
                {
                    m_fontRef.Dispose();
                }
                if (m_shadow != null)
                {
                    m_shadow.Dispose();
                }
            }
            m_fontRef = null;
            m_font = null;
            m_shadow = null;
            base.Dispose(disposing);
        }
        #endregion
        /// <summary>
        /// Method is called after deserialization.
        /// </summary>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            // Rebuilds the non-serialized state from serialized fields: cached sizes are reset for
            // recalculation, the font is derived from m_fontRef and the rectangle from m_rectDrawUI.
            m_fCachedSize = -1.0f;
            m_rectTextMeasured = RectangleRD.Empty;
            m_font = m_fontRef.ToSharedFont();
            m_rectDraw = new RectangleRD(m_rectDrawUI.X, m_rectDrawUI.Y, m_rectDrawUI.Width, m_rectDrawUI.Height);
            // Passing the stored color back restores m_color, which is not serialized.
            m_ioSetColor(m_colorUI);
        }
        /// <summary>
        /// Checks whether given point (Px-coordinate) is inside addressable area of the object.
        /// </summary>
        /// <param name="x">X coordinate.</param>
        /// <param name="y">Y coordinate.</param>
        /// <param name="useDIP">Determines which dimension (screen size) is used for the test. Default=false = pixels, true=Device Independent Pixels (96dpi).</param>
        /// <returns>True if point is over object, false if not.</returns>
        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            if (useDIP) UserInteractiveObject.ConvertDIPsToPixels(ref x, ref y);
            // For a rotated title the point is rotated by the angle around the centre of
            // m_rectDraw, so the axis-aligned test below applies to the rotated text.
            if (m_dAngle != 0)
            {
                float cx = (m_rectDraw.Left + m_rectDraw.Right) / 2;
                float cy = (m_rectDraw.Top + m_rectDraw.Bottom) / 2;
                PointFloat rotated = MathRoutines.Rotate(new PointFloat(x - cx, y - cy), MathRoutines.DegreesAsRadians(m_dAngle));
                x = (int)(rotated.X + cx);
                y = (int)(rotated.Y + cy);
            }
            // An empty draw rectangle, as before drawing or after FreeDrawData, never counts as a
            // hit. Points on the edges count as inside.
            return m_rectDraw != RectangleRD.Empty && m_rectDraw.Left <= x && x <= m_rectDraw.Right && m_rectDraw.Top <= y && y <= m_rectDraw.Bottom;
        }
        /// <summary>
        /// Sets start position for moving the item as current mouse position.
        /// </summary>
        protected override void SetItemDragStartPosition()
        {
            base.SetItemDragStartPosition();
            // Drag starts from the left edge at the vertical centre; with nothing drawn, the base
            // start position is kept.
            if (m_rectDraw != RectangleRD.Empty)
            {
                m_iDragStartItemPositionX = (int)m_rectDraw.Left;
                m_iDragStartItemPositionY = (int)(m_rectDraw.Top + m_rectDraw.Height / 2);
            }
            m_iMouseMoveOffsetFromDownX = 0;
            m_iMouseMoveOffsetFromDownY = 0;
        }
        /// <summary>
        /// Rebuilds a disposed title and hands the owner on to the shadow and the font.
        /// </summary>
        internal override bool SetSubNodeOwners(IChartNodeInt ownerNode)
        {
            bool modified = base.SetSubNodeOwners(ownerNode);
            if (m_shadow == null)
            {
                m_construct();
                modified = true;
            }
            else
            {
                modified |= m_shadow.SetSubNodeOwners(this);
            }
            if (m_fontRef != null)
            {
                modified |= m_fontRef.SetSubNodeOwners(this);
            }
            return modified;
        }
        /// <summary>
        /// Free draw data - due to zooming effect when there is no need to draw.
        /// </summary>
        internal virtual void FreeDrawData()
        {
            // With the draw rectangle empty, IsPositionOver returns false until the title is laid
            // out again.
            m_rectDraw = RectangleRD.Empty;
            m_rectTextMeasured = RectangleRD.Empty;
        }

        #region Change callbacks
        internal static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TitleBase title = (TitleBase)d;
            string text = (string)e.NewValue;
            if (title.m_strTitleText == text)
                return;
            title.m_strTitleText = text;
            title.m_rectTextMeasured = RectangleRD.Empty;
            title.m_fCachedSize = -1.0f;
            title.InvalidateChart(65552u, null);
        }

        internal static void OnColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TitleBase title = (TitleBase)d;
            Color color = (Color)e.NewValue;
            if (title.m_colorUI == color)
                return;
            title.m_ioSetColor(color);
            title.InvalidateChart(0u, null);
        }

        internal static void OnAngleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TitleBase title = (TitleBase)d;
            double angle = (double)e.NewValue;
            if (title.m_dAngle == angle)
                return;
            title.m_dAngle = angle;
            title.m_rectTextMeasured = RectangleRD.Empty;
            title.m_fCachedSize = -1.0f;
            title.InvalidateChart(65536u, null);
        }

        internal static void OnFontChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TitleBase title = (TitleBase)d;
            WpfFont font = (WpfFont)e.NewValue;
            // CreateFont passes the instance it has just stored.
            if (title.m_fontRef == font && font != null)
                return;
            // An assigned font becomes owned by the title; null restores the default font for
            // m_fontUsage.
            if (title.m_fontRef != null && title.m_fontRef != font)
            {
                title.m_fontRef.Dispose();
            }
            title.m_fontRef = font;
            if (font == null)
            {
                title.CreateFont();
            }
            else
            {
                title.m_font = font.ToSharedFont();
            }
            // Force re-layout of title and adjustments if needed
            title.m_rectTextMeasured = RectangleRD.Empty;
            title.m_fCachedSize = -1.0f;
            title.InvalidateChart(65536u, null);
        }

        internal static void OnVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TitleBase title = (TitleBase)d;
            bool visible = (bool)e.NewValue;
            if (title.m_bVisible == visible)
                return;
            title.m_bVisible = visible;
            title.InvalidateChart(65536u, null);
        }

        internal static void OnShadowChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TitleBase title = (TitleBase)d;
            TextShadow shadow = (TextShadow)e.NewValue;
            if (title.m_shadow == shadow)
                return;
            // Re-assigning the current shadow keeps it from being disposed. A null value is
            // replaced by a new default shadow, so m_shadow is not left null here.
            if (title.m_shadow != null)
            {
                title.m_shadow.Dispose();
            }
            title.m_shadow = shadow;
            if (shadow != null)
            {
                shadow.SetSubNodeOwners(title);
            }
            else
            {
                title.CreateShadow();
            }
            title.InvalidateChart(0u, null);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets whether the title is visible. This is a dependency property.
        /// </summary>
        [Description("Is title visible or not. This is a dependency property.")]
        public bool Visible
        {
            get { return (bool)GetValue(VisibleProperty); }
            set { SetValue(VisibleProperty, value); }
        }

        /// <summary>
        /// Gets or sets the font of the title text. This is a dependency property.
        /// </summary>
        [Description("Title font. This is a dependency property.")]
        public WpfFont Font
        {
            get { return (WpfFont)GetValue(FontProperty); }
            set { SetValue(FontProperty, value); }
        }

        /// <summary>
        /// Returns drawing rectangle of title object (read only).
        /// </summary>
        [Description("Title draw rectangle (read only).")]
        public RectangleXY DrawRectangle { get { return m_rectDrawUI; } }

        /// <summary>
        /// Gets or sets the title color. This is a dependency property.
        /// </summary>
        [Description("Color. This is a dependency property.")]
        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the title shadow. This is a dependency property.
        /// </summary>
        [Description("Shadow below the text. This is a dependency property.")]
        public TextShadow Shadow
        {
            get { return (TextShadow)GetValue(ShadowProperty); }
            set { SetValue(ShadowProperty, value); }
        }

        /// <summary>
        /// Gets or sets title rotation angle. This is a dependency property.
        /// </summary>
        [Description("Text rotation angle, in degrees.\nThe rotation is applied around text center point. This is a dependency property.")]
        public double Angle
        {
            get { return (double)GetValue(AngleProperty); }
            set { SetValue(AngleProperty, value); }
        }

        /// <summary>
        /// Gets or sets title text. This is a dependency property.
        /// </summary>
        [Description("Title text. This is a dependency property.")]
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
        #endregion
    }
}

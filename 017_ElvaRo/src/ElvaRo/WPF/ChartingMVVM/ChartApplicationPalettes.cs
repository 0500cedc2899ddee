using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.ComponentModel.Design.Serialization;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using ElvaRo.RenderingDefinitions;
using System.Runtime.CompilerServices;
using ElvaRo.WPF.ChartingMVVM;
using ColorConverter = System.Windows.Media.ColorConverter;

namespace ElvaRo.WPF.ChartingMVVM
{
    using System.ComponentModel;
    using System.Windows.Media;

    /// <summary>
    ///     Options for rendering custom messages (colors and font size).
    /// </summary>
    [Serializable]
    [Description("Options for rendering custom messages (colors and font size).")]
    public class CustomMessageOptions : ChartNode
    {
        /// <summary>
        ///     Register ForegroundColor as a dependency property.
        /// </summary>
        public static readonly DependencyProperty ForegroundColorProperty =
            DependencyProperty.Register("ForegroundColor", typeof(Color), typeof(CustomMessageOptions), new PropertyMetadata(Colors.Black, new PropertyChangedCallback(OnForegroundColorChanged)));

        /// <summary>
        ///     Register BackgroundColor as a dependency property.
        /// </summary>
        public static readonly DependencyProperty BackgroundColorProperty =
            DependencyProperty.Register("BackgroundColor", typeof(Color), typeof(CustomMessageOptions), new PropertyMetadata(Colors.White, new PropertyChangedCallback(OnBackgroundColorChanged)));

        /// <summary>
        ///     Register Font as a dependency property.
        /// </summary>
        public static readonly DependencyProperty FontProperty =
            RegisterDependencyProperty<WpfFont, CustomMessageOptions>("Font", null, new PropertyChangedCallback(OnFontChanged), null, null);

        /// <summary>
        ///     Register SetChartMessageAsCustomMessage as a dependency property.
        /// </summary>
        public static readonly DependencyProperty SetChartMessageAsCustomMessageProperty =
            DependencyProperty.Register("SetChartMessageAsCustomMessage", typeof(bool), typeof(CustomMessageOptions), new PropertyMetadata(true, new PropertyChangedCallback(OnSetChartMessageAsCustomMessageChanged)));

        /// <summary>
        ///     Register CustomMessageSeverity as a dependency property.
        /// </summary>
        public static readonly DependencyProperty CustomMessageSeverityProperty =
            DependencyProperty.Register("CustomMessageSeverity", typeof(MessageSeverity), typeof(CustomMessageOptions), new PropertyMetadata(MessageSeverity.Information, new PropertyChangedCallback(OnCustomMessageSeverityChanged)));

        /// <summary>
        ///     Register Offset as a dependency property.
        /// </summary>
        public static readonly DependencyProperty OffsetProperty =
            RegisterDependencyProperty<PointDoubleXY, CustomMessageOptions>("Offset", null, new PropertyChangedCallback(OnOffsetChanged), null, null);

        /// <summary>
        ///     The default font size for custom messages.
        /// </summary>
        internal const double DefaultSize = 10d;
        /// <summary>
        ///     The foreground color.
        /// </summary>
        internal Color _foregroundColor;
        /// <summary>
        ///     The background color.
        /// </summary>
        internal Color _backgroundColor;
        /// <summary>
        ///     Fonts
        /// </summary>
        internal WpfFont m_font;

        /// <summary>
        ///     Gets or sets a value indicating whether set chart message as custom message.
        /// </summary>
        internal bool _SetChartMessageAsCustomMessage;

        /// <summary>
        ///     The custom message severity.
        /// </summary>
        internal MessageSeverity _customMessageSeverity;

        /// <summary>
        ///     Offset from top-left corner of graph area in DIPs.
        /// </summary>
        internal PointDoubleXY m_offset;

        /// <summary>
        ///     Rendering font derived from the font.
        /// </summary>
        [NonSerialized]
        internal global::ElvaRo.RenderingDefinitions.SharedFont m_renderFont;

        /// <summary>
        ///     Default font size.
        /// </summary>
        [NonSerialized]
        internal FontUsage m_defaultFontSize = FontUsage.Default;

        /// <summary>
        ///     Initializes a new instance of the <see cref="CustomMessageOptions" /> class.
        /// </summary>
        public CustomMessageOptions()
        {
            this._foregroundColor = Color.FromArgb(
                ((byte)(255)),
                ((byte)(10)),
                ((byte)(255)),
                ((byte)(10)));
            this._backgroundColor = Color.FromArgb(
                ((byte)(20)),
                ((byte)(255)),
                ((byte)(0)),
                ((byte)(0)));
            this._SetChartMessageAsCustomMessage = false;
            this._customMessageSeverity = MessageSeverity.Warning;
            // DefaultSize is reused as the offset, placing the message 10 DIPs along each axis
            // from the graph area's top-left corner.
            this.m_offset = new PointDoubleXY(this, DefaultSize, DefaultSize);
            // This must precede ApplyValues, which pushes m_font into FontProperty.
            this.InitializeFont();
            // This runs after every field is set. The property metadata defaults (Black, White,
            // true) differ from these fields, so each SetCurrentValue fires a changed callback.
            // The field already holds the new value, so the callback returns early and mtvhe is
            // not called during construction.
            this.ApplyValues();
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="CustomMessageOptions" /> class.
        /// </summary>
        /// <param name="foregroundColor">
        ///     The foreground color.
        /// </param>
        /// <param name="backgroundColor">
        ///     The background color.
        /// </param>
        /// <param name="font">
        ///     The font.
        /// </param>
        /// <param name="auto">
        ///     Set message as custom message
        /// </param>
        /// <param name="severity">
        ///     Severity of custom message
        /// </param>
        /// <param name="offset">
        ///     Offset from top-left corner in DIPs.
        /// </param>
        public CustomMessageOptions(
            Color foregroundColor,
            Color backgroundColor,
            WpfFont font,
            bool auto,
            MessageSeverity severity,
            PointDoubleXY offset)
        {
            this._foregroundColor = foregroundColor;
            this._backgroundColor = backgroundColor;
            this.m_font = font;

            // The render font is derived here because the Font callback returns early when
            // ApplyValues sets this same non-null object. That early return means the callback
            // would never derive it.
            this.m_renderFont = ElvaRo.Common.InternalExtensions.InternalExtensions.ToSharedFont(m_font);
            this._SetChartMessageAsCustomMessage = auto;
            this._customMessageSeverity = severity;
            this.m_offset = offset;
            this.ApplyValues();
        }

        /// <summary>
        ///     Initializes the default font.
        /// </summary>
        private void InitializeFont()
        {
            // The render font comes first because m_font is derived from it.
            this.m_renderFont = DefaultFonts.Create(this.m_defaultFontSize);
            this.m_font = ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatFont(this.m_renderFont, this);
            this.SetCurrentValue(FontProperty, m_font);
        }

        /// <summary>
        ///     Applies the field values to the dependency properties.
        /// </summary>
        private void ApplyValues()
        {
            this.SetCurrentValue(ForegroundColorProperty, this._foregroundColor);
            this.SetCurrentValue(BackgroundColorProperty, this._backgroundColor);
            this.SetCurrentValue(FontProperty, this.m_font);
            this.SetCurrentValue(SetChartMessageAsCustomMessageProperty, this._SetChartMessageAsCustomMessage);
            this.SetCurrentValue(CustomMessageSeverityProperty, this._customMessageSeverity);
            this.SetCurrentValue(OffsetProperty, this.m_offset);
        }

        /// <summary>
        ///     Handle changes in ForegroundColor.
        /// </summary>
        private static void OnForegroundColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Each field mirrors its dependency property. The equal-value return below is what
            // keeps ApplyValues from reaching mtvhe.
            var options = (CustomMessageOptions)d;
            var newValue = (Color)e.NewValue;

            // Same value
            if (options._foregroundColor == newValue)
            {
                return;
            }

            options._foregroundColor = newValue;
            options.InvalidateChart(0U, null);
        }

        /// <summary>
        ///     Handle changes in BackgroundColor.
        /// </summary>
        private static void OnBackgroundColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var options = (CustomMessageOptions)d;
            var newValue = (Color)e.NewValue;

            // Same value
            if (options._backgroundColor == newValue)
            {
                return;
            }

            options._backgroundColor = newValue;
            options.InvalidateChart(0U, null);
        }

        /// <summary>
        ///     Handle changes in Font.
        /// </summary>
        private static void OnFontChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var options = (CustomMessageOptions)d;
            var newValue = (WpfFont)e.NewValue;

            // Same object
            if ((options.m_font != null) && (options.m_font == newValue))
            {
                return;
            }

            options.m_font = newValue;

            // A null font is stored, but m_renderFont keeps the render font derived from the
            // previous font.
            if (options.m_font != null)
            {
                options.m_renderFont = ElvaRo.Common.InternalExtensions.InternalExtensions.ToSharedFont(options.m_font);
            }

            options.InvalidateChart(0U, null);
        }

        /// <summary>
        ///     Handle changes in SetChartMessageAsCustomMessage.
        /// </summary>
        private static void OnSetChartMessageAsCustomMessageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var options = (CustomMessageOptions)d;
            var newValue = (bool)e.NewValue;

            // Same value
            if (options._SetChartMessageAsCustomMessage == newValue)
            {
                return;
            }

            options._SetChartMessageAsCustomMessage = newValue;
            options.InvalidateChart(0U, null);
        }

        /// <summary>
        ///     Handle changes in CustomMessageSeverity.
        /// </summary>
        private static void OnCustomMessageSeverityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var options = (CustomMessageOptions)d;
            var newValue = (MessageSeverity)e.NewValue;

            // Same value
            if (options._customMessageSeverity == newValue)
            {
                return;
            }

            // Unlike the other handlers, no mtvhe call follows a severity change.
            options._customMessageSeverity = newValue;
        }

        /// <summary>
        ///     Handle changes in Offset.
        /// </summary>
        private static void OnOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var options = (CustomMessageOptions)d;
            var newValue = (PointDoubleXY)e.NewValue;

            // Same object
            if (options.m_offset == newValue)
            {
                return;
            }

            options.m_offset = newValue;
            options.InvalidateChart(0U, null);
        }

        /// <summary>
        ///     Gets or sets the foreground color.
        /// </summary>
        public Color ForegroundColor
        {
            get
            {
                return (Color)this.GetValue(ForegroundColorProperty);
            }

            set
            {
                this.SetValue(ForegroundColorProperty, value);
            }
        }

        /// <summary>
        ///     Gets or sets the background color.
        /// </summary>
        public Color BackgroundColor
        {
            get
            {
                return (Color)this.GetValue(BackgroundColorProperty);
            }

            set
            {
                this.SetValue(BackgroundColorProperty, value);
            }
        }

        /// <summary>
        ///     Gets or sets font for custom messages.
        /// </summary>
        public WpfFont Font
        {
            get
            {
                return (WpfFont)this.GetValue(FontProperty);
            }

            set
            {
                this.SetValue(FontProperty, value);
            }
        }

        /// <summary>
        ///     Gets or sets a value indicating whether set chart message as custom message.
        /// </summary>
        public bool SetChartMessageAsCustomMessage
        {
            get
            {
                return (bool)this.GetValue(SetChartMessageAsCustomMessageProperty);
            }

            set
            {
                this.SetValue(SetChartMessageAsCustomMessageProperty, value);
            }
        }

        /// <summary>
        ///     Gets or sets custom message severity.
        /// </summary>
        public MessageSeverity CustomMessageSeverity
        {
            get
            {
                return (MessageSeverity)this.GetValue(CustomMessageSeverityProperty);
            }

            set
            {
                this.SetValue(CustomMessageSeverityProperty, value);
            }
        }

        /// <summary>
        ///     Gets or sets offset from top-left corner of graph area in DIPs. This is a dependency property.
        /// </summary>
        [Description("Offset from top-left corner of graph area in DIPs. This is a dependency property.")]
        public PointDoubleXY Offset
        {
            get { return (PointDoubleXY)GetValue(OffsetProperty); }
            // SetCurrentValue changes the effective value without replacing its value source, so a
            // binding on Offset stays in place. The other setters use SetValue.
            set { SetCurrentValue(OffsetProperty, value); }
        }
    }
}

namespace ElvaRo.WPF.ChartingMVVM
{
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using ElvaRo.RenderingDefinitions;

    /// <summary>
    /// Holds the theme colour set: fixed colours for chart parts, plus the master hue, hue step,
    /// saturation, strength and custom palette stops from which series and slice palettes are
    /// computed.
    /// </summary>
    [Serializable]
    [Description("ThemeBasics class.")]
    public class ThemeBasics : ChartNode, IDisposable
    {
        internal ColorList _customPaletteSteps;

        // Image used dynamic background
        [NonSerialized]
        public DynamicBackgroundImage DynamicBackgroundImage;

        // Fill style for background
        [NonSerialized]
        public RectFillStyle DynamicBackgroundFillStyle;

        /// <summary>
        ///     3D walls coloring
        /// </summary>
        [NonSerialized]
        public Wall3DColors View3DWallsColoring;

        /// <summary>
        /// This field, like the other NonSerialized theme settings, is left out of serialization.
        /// </summary>
        [NonSerialized]
        public ValueRangePalette CustomPalette;

        private bool _changesInColors;


        [NonSerialized]
        internal ColorTheme colorTheme;

        /// <summary>
        ///     Initializes a new instance of the <see cref="ThemeBasics" /> class.
        /// </summary>
        public ThemeBasics()
        {
            this.CustomDynamicBackgroundImage = null;
            this.DynamicBackgroundLayout = BitmapFillLayout.Tile;

            this.MultiColorAxis = true;
            this.MultiColorSeries = true;
            this.View3DWallsColoring = new Wall3DColors();

            this.DynamicBackgroundImage = DynamicBackgroundImage.BrickWall;
            this.DynamicBackgroundFillStyle = RectFillStyle.ColorOverBitmap;

            this.SliceHueStep = 23;
            this.AlphaLevel = 127;
            this.BorderColor = MakeColor(127, 127, 127, 1);
            this.MarkerSingleColor = MakeColor(30, 255, 30, 1);
            this.GridColor = MakeColor(200, 200, 200, 0.18);
            this.ColorStrength = 1;
            this.SectorSingleColor= ChartTools.ColorHSVA(80, 1, 1, 0.5);
            this.AxisColor = MakeColor(254, 231, 21, 1);
            this.ColorSaturation = 1.0;
            this.ZoomRectcolor = MakeColor(255, 255, 255, 1);
            ForceLabelsWhite = false;
            this.ColorToGradient = MakeColor(100, 100, 100, 1);
            this.GradientStrength = 35;

            this.BackgroundColor = MakeColor(0, 0, 0, 0.8196078431372549);
            this.BackgroundGradientColor = MakeColor(0, 0, 0, 0.70588235294117641);
            this.GraphBackgroundColor = MakeColor(20, 20, 20, 0.8196078431372549);
            this.GraphBackgroundGradientColor = MakeColor(0, 0, 0, 0.8196078431372549);
            this.LegendFillColor = MakeColor(80, 80, 80, 130d / 255);
            this.LegendFillGradientColor = MakeColor(30, 30, 30, 130d / 255);

            this.CustomPalette = new ValueRangePalette();
            // The palette is cleared so that only the ten steps below remain. They are listed in
            // rising MaxValue starting from MinValue 0.
            this.CustomPalette.Steps.Clear();
            this.CustomPalette.MinValue = 0;
            this.CustomPalette.Steps.Add(new PaletteStep { MaxValue = 1, Color = ChartTools.ColorHSVA(283, 1, 1, 1) });
            this.CustomPalette.Steps.Add(new PaletteStep { MaxValue = 20, Color = ChartTools.ColorHSVA(253, 1, 1, 1) });
            this.CustomPalette.Steps.Add(new PaletteStep { MaxValue = 30, Color = ChartTools.ColorHSVA(219, 1, 1, 1) });
            this.CustomPalette.Steps.Add(new PaletteStep { MaxValue = 40, Color = ChartTools.ColorHSVA(181, 1, 1, 1) });
            this.CustomPalette.Steps.Add(new PaletteStep { MaxValue = 50, Color = ChartTools.ColorHSVA(130, 1, 1, 1) });
            this.CustomPalette.Steps.Add(new PaletteStep { MaxValue = 60, Color = ChartTools.ColorHSVA(77, 1, 1, 1) });
            this.CustomPalette.Steps.Add(new PaletteStep { MaxValue = 70, Color = ChartTools.ColorHSVA(43, 1, 1, 1) });
            this.CustomPalette.Steps.Add(new PaletteStep { MaxValue = 80, Color = ChartTools.ColorHSVA(9, 1, 1, 1) });
            this.CustomPalette.Steps.Add(new PaletteStep { MaxValue = 90, Color = ChartTools.ColorHSVA(353, 1, 1, 1) });
            this.CustomPalette.Steps.Add(new PaletteStep { MaxValue = 100, Color = ChartTools.ColorHSVA(326, 1, 1, 1) });


            // With master hue 30 and step 23, CreateGradientPalette uses hues 30, 53, 76… and
            // CreateHueShiftedPalette uses 50, 73, 96….
            this.MasterHueDeg = 30;
            this.AxisTitleColor = MakeColor(254, 231, 21, 1);
            this.AxisLabelColor = MakeColor(254, 231, 21, 1);
            this.ChartTitleColor = MakeColor(255, 165, 0, 1);
            this.LegendTextColor = BlendColors(MakeColor(255, 255, 255, 1), ChartTools.ColorHSVA(0, 1, 1, 1), 0.3);
            this.AnnotationBorderColor = BlendColors(MakeColor(0, 0, 0, 1), ChartTools.ColorHSVA(0, 1, 1, 1), 0.5);
            this.ScrollBarBackgroundFillColor = BlendColors(MakeColor(0, 0, 0, 1), ChartTools.ColorHSVA(45, 1, 1, 1), 0.5);
            this.ScrollBarFrontFillColor = BlendColors(MakeColor(0, 0, 0, 1), ChartTools.ColorHSVA(330, 1, 1, 1), 0.5);
            this.AnnotationTextColor = MakeColor(255, 255, 255, 1);
            this.darkLightBlendColor = MakeColor(255, 255, 255, 1);
            // Assigning through the setter raises _changesInColors. These three stops give
            // GetPaletteColor 120° segments.
            this.customPaletteSteps = new ColorList()
            {
                ChartTools.ColorHSVA(350 - 360, 1.0, 1, 1),
                ChartTools.ColorHSVA(0 + 45, 0.0, 1, 1),
                ChartTools.ColorHSVA(315 - 360, 1.0, 1, 1)
            };
            // This must stay after the customPaletteSteps assignment, whose setter sets the flag
            // to true. Resetting it here keeps a fresh theme from reporting a change.
            _changesInColors = false;
            this.DataCursorResultTableTextColor = ChartTools.ConvertFromString("#FEE715");
        }

        /// <summary>
        ///     Gets or sets the hue of the master color (the main hue). All other colors are calculated using different hue offsets.
        /// </summary>
        public double MasterHueDeg { get; set; }

        /// <summary>
        ///     Gets or sets hue difference (hue offset) between slices, series, etc.
        /// </summary>
        public int SliceHueStep { get; set; }

        /// <summary>
        ///     Gets or sets the lightness of main colors.
        /// Lightness level is configurable in the range from 0 to 1. 
        /// For example, you can use this value for regulating the darkness or lightness of the series colors.
        /// Consequently, the whole chart gets darker or lighter depending on the set value.
        /// </summary>
        public double ColorStrength { get; set; }

        /// <summary>
        ///     Gets or sets saturation level is configurable in the range from 0 to 1. 
        /// Higher value means a greater color saturation.
        /// </summary>
        public double ColorSaturation { get; set; }

        /// <summary>
        ///     Gets or sets if true generated axis labels are multi-colored. If false the axis labels/ticks color is defined by the AxisLabelColor property.
        /// </summary>
        public bool MultiColorAxis { get; set; }

        /// <summary>
        ///     Gets or sets if true generated series colors are multi-colored.
        /// </summary>
        public bool MultiColorSeries { get; set; }

        /// <summary>
        ///     Gets or sets the single color for pie/doughnut charts, if "MultiColorSeries" is set to false.
        /// </summary>
        public Color SectorSingleColor { get; set; }

        /// <summary>
        ///     Gets or sets the alpha level of colors. (0 = transparent, 255 = fully visible)
        /// </summary>
        public int AlphaLevel { get; set; }

        // Get master color
        public Color masterColor
        {
            get
            {
                // This is recomputed on every read from the current hue, saturation and strength,
                // and its alpha is always 1.
                return ChartTools.ColorHSVA(MasterHueDeg, ColorSaturation, ColorStrength, 1);
            }
        }

        public Color darkLightBlendColor { get; set; }

        // Color steps of the custom palette
        public ColorList customPaletteSteps
        {
            get
            {
                return this._customPaletteSteps;
            }

            set
            {
                this._customPaletteSteps = value;
                // Only replacing the list sets the flag. Adding or changing items through the
                // getter leaves it as it was.
                this._changesInColors = true;
            }
        }

        /// <summary>
        ///     Gets or sets a value indicating whether the palette colors have changed.
        /// </summary>
        internal bool ChangesInColors
        {
            get
            {
                return this._changesInColors;
            }

            set
            {
                this._changesInColors = value;
            }
        }

        /// <summary>
        ///     Gets or sets the settings for how the Dynamic background will be displayed on the chart.
        /// </summary>
        public BitmapFillLayout DynamicBackgroundLayout { get; set; }

        /// <summary>
        ///     Gets or sets the image used as Dynamic background on the Dark, Light and Custom themes.
        /// </summary>
        public BitmapFrame CustomDynamicBackgroundImage { get; set; }

        /// <summary>
        ///     Gets or sets the color of the graph grid lines.
        /// </summary>
        public Color GridColor { get; set; }
        /// <summary>
        ///     If dark background is used, enable this setting in order to make non-custom series related axis labels white, instead of blue-ish
        /// </summary>
        public bool ForceLabelsWhite { get; set; }

        /// <summary>
        ///     Gets or sets the color of the zoom rectangle.
        /// </summary>
        public Color ZoomRectcolor { get; set; }

        /// <summary>
        ///     Gets or sets the color that is used to calculate 3D marker colors.
        /// </summary>
        public Color ColorToGradient { get; set; }

        /// <summary>
        ///     Gets or sets the gradient strength that CalcGradient uses.
        /// </summary>
        public double GradientStrength { get; set; }

        /// <summary>
        ///     Gets or sets the color of the border around the chart.
        /// </summary>
        public Color BorderColor { get; set; }

        /// <summary>
        ///     Gets or sets the color of main part of the background.
        /// </summary>
        public Color BackgroundColor { get; set; }

        /// <summary>
        ///     Gets or sets the color of the second part of the background.
        /// </summary>
        public Color BackgroundGradientColor { get; set; }

        /// <summary>
        ///     Gets or sets the color of the graph(view) part of the background.
        /// </summary>
        public Color GraphBackgroundColor { get; set; }

        /// <summary>
        ///     Gets or sets the second color part of the graph(view) background.
        /// </summary>
        public Color GraphBackgroundGradientColor { get; set; }

        public Color LegendFillColor { get; set; }

        public Color LegendFillGradientColor { get; set; }

        public Color AxisTitleColor { get; set; }

        public Color AxisLabelColor { get; set; }

        public Color AxisColor { get; set; }

        public Color ChartTitleColor { get; set; }

        public Color LegendTextColor { get; set; }

        public Color AnnotationTextColor { get; set; }

        public Color AnnotationBorderColor { get; set; }

        public Color ScrollBarFrontFillColor { get; set; }

        public Color ScrollBarBackgroundFillColor { get; set; }

        public Color MarkerSingleColor { get; set; }

        public Color DataCursorResultTableTextColor { get; set; }

        /// <summary>
        ///     Releases unmanaged and - optionally - managed resources.
        /// </summary>
        public void Dispose()
        {
            // The null check and the reset to null below let Dispose run more than once without
            // disposing CustomPalette twice.
            if (this.CustomPalette != null)
            {
                this.CustomPalette.Dispose();
            }

            this.CustomPalette = null;
            this.CustomDynamicBackgroundImage = null;
        }

        /// <summary>
        ///     Quick helper method used to convert R,G,B and alpha value into Color structure.
        /// </summary>
        /// <param name="red">
        ///     The red.
        /// </param>
        /// <param name="green">
        ///     The green.
        /// </param>
        /// <param name="blue">
        ///     The blue.
        /// </param>
        /// <param name="alpha">
        ///     The alpha. - Optional parameter and is 1 by default
        /// </param>
        /// <returns>
        ///     The color.
        /// </returns>
        internal static Color MakeColor(byte red, byte green, byte blue, double alpha = 1)
        {
            // Alpha is a fraction of full opacity, and the cast truncates: 0.18 gives 45.9, stored
            // as 45.
            return Color.FromArgb((byte)(alpha * 255), red, green, blue);
        }

        /// <summary>
        ///     Invert color (is used in ForceWhite mode)
        /// </summary>
        /// <param name="color">
        ///     The color.
        /// </param>
        /// <returns>
        ///     The color.
        /// </returns>
        public static Color Invert(Color color)
        {
            // Only RGB are flipped and alpha is kept: (10, 200, 255) becomes (245, 55, 0).
            return Color.FromArgb(color.A, (byte)(255 - color.R), (byte)(255 - color.G), (byte)(255 - color.B));
        }

        /// <summary>
        ///     Gets the color with the given alpha value.
        /// </summary>
        internal ColorRD SetAlphaRD(ColorRD color, int alpha)
        {
            // RGB are copied unchanged; only alpha is replaced.
            return new ColorRD((byte)alpha, color.R, color.G, color.B);
        }

        /// <summary>
        ///     Gets the inverted color with the given alpha value.
        /// </summary>
        internal static ColorRD InvertRD(ColorRD color, int alpha)
        {
            // Unlike Invert, the alpha comes from the argument rather than from the input colour.
            return new ColorRD((byte)alpha, (byte)(255 - color.R), (byte)(255 - color.G), (byte)(255 - color.B));
        }

        /// <summary>
        ///     Gets the color with the given alpha value.
        /// </summary>
        internal Color SetAlpha(Color color, int alpha)
        {
            // RGB are copied unchanged; only alpha is replaced.
            return Color.FromArgb((byte)alpha, color.R, color.G, color.B);
        }

        /// <summary>
        ///     R,G,B color calculating.
        /// </summary>
        /// <param name="index">
        ///     The index of the slice.
        /// </param>
        /// <param name="hueOffset">
        ///     The hue offset.
        /// </param>
        /// <param name="theme">
        ///     The theme.
        /// </param>
        /// <returns>
        ///     The color.
        /// </returns>
        internal Color GetPaletteColor(int index, double hueOffset, ThemeBasics theme)
        {
            #region Calculate new value of Hue

            // Hue advances SliceHueStep degrees per index: with the default step 23, index 3 and
            // offset 0 give 69.
            double hue = index * theme.SliceHueStep + hueOffset;
            double turns = 0;

            if (hue < 0)
            {
                // C# % keeps the sign of the dividend, so a negative hue is first lifted by whole
                // turns. For -400: Floor(-400 / 360) is -2, turns is 3, hue becomes 680, and the
                // modulo below gives 320.
                turns = 1 + Math.Abs(Math.Floor(hue / 360.0));
                hue += turns * 360;
            }

            // From here the hue lies in [0, 360).
            hue %= 360;

            #endregion

            // 1. Hue-circle idea: One Hue circle is divided by the chart steps.
            // 2. Find out what kind of Palette we should use
            int stepCount = theme.customPaletteSteps.Count;

            // 3. What color is the closest 
            int lowerIndex = ((int)Math.Floor(hue % 360.0 / (360.0 / stepCount))); // color that should be smaller or equal than

            // The hue circle is cut into stepCount equal segments, and lowerIndex is the segment
            // the hue falls in. With the three default stops each segment is 120°, so hue 200 lies
            // in segment 1 and blends from stop 1 toward stop 2. A null customPaletteSteps throws
            // on Count. With no stops, lowerIndex comes out as 0 and index 0 is read from an empty
            // list.
            int upperIndex = lowerIndex + 1;
            // The last segment blends back toward stop 0, which closes the circle: with three
            // stops, hue 300 blends from stop 2 toward stop 0.
            if (upperIndex >= stepCount)
            {
                upperIndex = 0;
            } // Hue circle, connected to the end

            // This is the fraction of the way through the segment: hue 200 with 120° segments
            // gives 80 / 120 ≈ 0.67.
            double blendRate = hue % (360.0 / stepCount) / (360.0 / stepCount);

            // 4. Interpolate:
            var steppingColor = BlendColors(theme.customPaletteSteps[lowerIndex], theme.customPaletteSteps[upperIndex], blendRate);

            // Blend with the master color
            var result = BlendColors(BlendColors(theme.masterColor, theme.darkLightBlendColor, 0.2), steppingColor, 0.6);

            // The master colour is first moved 20% toward darkLightBlendColor. The stepped colour
            // then takes 60% of the result and that base keeps 40%.
            return result;
        }

        /// <summary>
        /// Blend colors linearly
        /// </summary>
        /// <param name="color1">c1</param>
        /// <param name="color2">c2</param>
        /// <param name="blendRate">r: 0.0 - 1.0, 0.0 = c1,  1.0 = c2</param>
        /// <returns>The blended color.</returns>
        internal static Color BlendColors(Color color1, Color color2, double blendRate)
        {
            // Rates outside 0..1 return an endpoint instead of extrapolating, so each channel
            // stays between the two inputs.
            if (blendRate < 0)
            {
                return color1;
            }

            if (blendRate > 1)
            {
                return color2;
            }

            // Each channel, alpha included, is interpolated and then truncated by the byte cast. A
            // channel going from 0 to 255 at rate 0.3 gives 76.5, stored as 76.
            return Color.FromArgb((byte)(color1.A + (blendRate * (color2.A - color1.A))), (byte)(color1.R + (blendRate * (color2.R - color1.R))), (byte)(color1.G + (blendRate * (color2.G - color1.G))), (byte)(color1.B + (blendRate * (color2.B - color1.B))));
        }

        /// <summary>
        ///     Create palette
        /// </summary>
        internal Color[] CreateGradientPalette(ThemeBasics theme, int count, ColorRD gradientColor)
        {
            // A zero count gives an empty array; a negative count throws OverflowException here.
            var colors = new Color[count];
            for (int i = 0; i < count; i++)
            {
                // Hue rises SliceHueStep degrees per entry, starting at MasterHueDeg. The gradient
                // strength is the constant 30, not GradientStrength.
                colors[i] = ChartTools.CalcGradient(
                    ChartTools.ColorHSVA(theme.MasterHueDeg + theme.SliceHueStep * i, theme.ColorSaturation, theme.ColorStrength, 1), 
                    (Color)gradientColor, 30);
            }

            return colors;
        }

        /// <summary>
        ///     Create polygon slice palette
        /// </summary>
        internal Color[] CreateSlicePalette(ThemeBasics theme, int count)
        {
            var colors = new Color[count];
            for (int i = 0; i < count; i++)
            {
                // Colours come from the settings of the theme argument, not this instance. The
                // index is the slice number and no hue offset is added.
                colors[i] = this.GetPaletteColor(i, 0, theme);
            }

            return colors;
        }

        internal Color[] CreateHueShiftedPalette(ThemeBasics theme, int count)
        {
            var colors = new Color[count];
            for (int i = 0; i < count; i++)
            {
                // This is the same hue sequence as CreateGradientPalette, shifted by 20°.
                colors[i] = ChartTools.ColorHSVA(theme.MasterHueDeg + theme.SliceHueStep * i + 20, theme.ColorSaturation, theme.ColorStrength, 1);
            }

            return colors;
        }
    }

    /// <summary>
    /// Sets the default 3D wall colours: two grid strip greys at alpha 0xE2 (226), opaque black
    /// ambient and emissive light, grey specular (169) and diffuse (220), and specular power 5.
    /// </summary>
    [Serializable]
    public class Wall3DColors
    {
        public Color GridStrip1 { get; set; }

        public Color GridStrip2 { get; set; }

        public Color Ambient { get; set; }

        public Color Specular { get; set; }

        public Color Diffuse { get; set; }

        public Color Emissive { get; set; }

        public double SpecularPower { get; set; }

        public Wall3DColors()
        {
            this.GridStrip1 = Color.FromArgb(0xE2, 80, 80, 80);
            this.GridStrip2 = Color.FromArgb(0xE2, 30, 30, 30);
            this.Ambient = Color.FromArgb(255, 0, 0, 0);
            this.Emissive = Color.FromArgb(255, 0, 0, 0);
            this.Specular = Color.FromArgb(0xFF, 0xA9, 0xA9, 0xA9);
            this.Diffuse = Color.FromArgb(0xFF, 0xDC, 0xDC, 0xDC);
            this.SpecularPower = 5.0;
        }
    }
}

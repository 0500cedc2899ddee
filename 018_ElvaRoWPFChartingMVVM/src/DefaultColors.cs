/*
 * Holds the chart library's default palette as static values: a 16-entry series palette, a variant
 * of it for black backgrounds, and colours for chart elements such as axes, legend box, title,
 * annotations, data cursor and scroll bar. Most elements come as a pair, a public field with a Wpf
 * suffix and an internal field without it. The two are separate fields, so assigning one leaves
 * the other unchanged. Data cursor and scroll bar defaults are defined first and then copied into
 * public WPF fields further down, which relies on C# running static field initializers in textual
 * order. Description attributes only attach text that tools can show; they do not change any
 * value.
 */
using System.Windows.Media;
using System.ComponentModel;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.ChartingMVVM
{
  // Default colors for controls.
  [Description("Default colors.")]
  public static class DefaultColors
  {
    /// <summary>
    /// A const is compiled into every assembly that reads it, so a change to the default theme here
    /// reaches other assemblies only after they are rebuilt.
    /// </summary>
    public const ColorTheme DefaultColorTheme = ColorTheme.Dark;

    /// <summary>
    /// Returns the stored 16-colour array itself rather than a copy. Readonly on the backing field
    /// only fixes the reference, so a caller that assigns an element changes the default palette
    /// for every later reader in the process.
    /// </summary>
    [Description("Default colors")]
    public static Color[] SeriesWpf { get { return seriesColorsWpf; } }
    /// <summary>
    /// Internal twin of SeriesWpf, backed by a separate array with identical entries, so editing
    /// one palette's elements does not affect the other.
    /// </summary>
    internal static Color[] Series { get { return seriesColors; } }

    /// <summary>
    /// The black-background palettes match the default ones except in their first three entries,
    /// where Yellow, DodgerBlue and MediumSpringGreen replace the darker red, green and blue.
    /// Entries 4 to 16 are the same, so only series one to three look different between the two
    /// palettes.
    /// </summary>
    [Description("Default series colors against black background")]
    public static Color[] SeriesForBlackBackgroundWpf { get { return seriesForBlackBackgroundWpf; } }
    /// <summary>
    /// The same array-sharing rule as SeriesWpf applies: this getter hands out its backing array
    /// directly.
    /// </summary>
    [Description("Default series colors against black background")]
    internal static Color[] SeriesForBlackBackground { get { return seriesForBlackBackground; } }

    /// <summary>
    /// Data cursor colours are declared here and later copied into public Wpf fields. They must
    /// stay above those copies, because static initializers run top to bottom and a copy placed
    /// earlier would read an unset Color.
    /// </summary>
    internal static Color DataCursorBorder = Colors.White;
    /// <summary>
    /// Keeps the RGB of Orange and replaces only alpha. An alpha of 150 out of 255 gives roughly 59
    /// percent opacity; SemiTransparentYellow uses the same pattern.
    /// </summary>
    internal static Color DataCursorTableBorder = Color.FromArgb(150, Colors.Orange.R, Colors.Orange.G, Colors.Orange.B);
    internal static Color SemiTransparentYellow = Color.FromArgb(150, Colors.Yellow.R, Colors.Yellow.G, Colors.Yellow.B);
    /// <summary>
    /// Dark gray at alpha 200, about 78 percent opaque; the light gray fill and turquoise label
    /// fill below use the same alpha.
    /// </summary>
    internal static Color DataCursorTableBack = Color.FromArgb(200, 70, 70, 70);
    // White: the data cursor result table text colour.
    internal static Color DataCursorTableText = Color.FromArgb(255, 255, 255, 255);
    internal static Color DataCursorFill1 = Color.FromArgb(200, Colors.LightGray.R, Colors.LightGray.G, Colors.LightGray.B);
    internal static Color DataCursorFill2 = Colors.Green;
    internal static Color DataCursorFill3 = Colors.MediumTurquoise;
    internal static Color DataCursorLabelFill1 = Color.FromArgb(200, Colors.MediumTurquoise.R, Colors.MediumTurquoise.G, Colors.MediumTurquoise.B);
    /// <summary>
    /// Same ARGB value as DataCursorTableText and Colors.White, but a distinct field, so
    /// reassigning one does not move the other.
    /// </summary>
    internal static Color OpaqueWhite = Color.FromArgb(255, 255, 255, 255);

    /// <summary>
    /// Sixteen entries in four rows of four. The first is the named DarkRed and the rest are
    /// explicit ARGB values, all with alpha 255.
    /// </summary>
    private static readonly Color[] seriesColorsWpf = new Color[]
    {
      Colors.DarkRed, Color.FromArgb(255, 22, 120, 35), Color.FromArgb(255, 26, 71, 204), Color.FromArgb(255, 222, 140, 53),
      Color.FromArgb(255, 18, 151, 166), Color.FromArgb(255, 166, 18, 151), Color.FromArgb(255, 204, 57, 57), Color.FromArgb(255, 79, 204, 57),
      Color.FromArgb(255, 83, 170, 217), Color.FromArgb(255, 154, 204, 38), Color.FromArgb(255, 140, 108, 3), Color.FromArgb(255, 10, 122, 122),
      Color.FromArgb(255, 85, 42, 212), Color.FromArgb(255, 98, 19, 105), Color.FromArgb(255, 97, 128, 81), Color.FromArgb(255, 61, 24, 145)
    };

    /// <summary>
    /// Holds the same sixteen values as seriesColorsWpf, in its own array instance.
    /// </summary>
    private static readonly Color[] seriesColors = new Color[]
    {
      Colors.DarkRed, Color.FromArgb(255, 22, 120, 35), Color.FromArgb(255, 26, 71, 204), Color.FromArgb(255, 222, 140, 53),
      Color.FromArgb(255, 18, 151, 166), Color.FromArgb(255, 166, 18, 151), Color.FromArgb(255, 204, 57, 57), Color.FromArgb(255, 79, 204, 57),
      Color.FromArgb(255, 83, 170, 217), Color.FromArgb(255, 154, 204, 38), Color.FromArgb(255, 140, 108, 3), Color.FromArgb(255, 10, 122, 122),
      Color.FromArgb(255, 85, 42, 212), Color.FromArgb(255, 98, 19, 105), Color.FromArgb(255, 97, 128, 81), Color.FromArgb(255, 61, 24, 145)
    };

    // Default series colors against black background.
    private static readonly Color[] seriesForBlackBackgroundWpf = new Color[]
    {
      Colors.Yellow, Colors.DodgerBlue, Colors.MediumSpringGreen, Color.FromArgb(255, 222, 140, 53),
      Color.FromArgb(255, 18, 151, 166), Color.FromArgb(255, 166, 18, 151), Color.FromArgb(255, 204, 57, 57), Color.FromArgb(255, 79, 204, 57),
      Color.FromArgb(255, 83, 170, 217), Color.FromArgb(255, 154, 204, 38), Color.FromArgb(255, 140, 108, 3), Color.FromArgb(255, 10, 122, 122),
      Color.FromArgb(255, 85, 42, 212), Color.FromArgb(255, 98, 19, 105), Color.FromArgb(255, 97, 128, 81), Color.FromArgb(255, 61, 24, 145)
    };

    // Default series colors against black background.
    private static readonly Color[] seriesForBlackBackground = new Color[]
    {
      Colors.Yellow, Colors.DodgerBlue, Colors.MediumSpringGreen, Color.FromArgb(255, 222, 140, 53),
      Color.FromArgb(255, 18, 151, 166), Color.FromArgb(255, 166, 18, 151), Color.FromArgb(255, 204, 57, 57), Color.FromArgb(255, 79, 204, 57),
      Color.FromArgb(255, 83, 170, 217), Color.FromArgb(255, 154, 204, 38), Color.FromArgb(255, 140, 108, 3), Color.FromArgb(255, 10, 122, 122),
      Color.FromArgb(255, 85, 42, 212), Color.FromArgb(255, 98, 19, 105), Color.FromArgb(255, 97, 128, 81), Color.FromArgb(255, 61, 24, 145)
    };

    /// <summary>
    /// Blink and highlight colours come as public and internal pairs with equal initial values;
    /// nothing in this class links them afterwards.
    /// </summary>
    [Description("Blink gradient color 1")]
    public static Color BlinkGradientStartWpf = Colors.White;
    internal static Color BlinkGradientStart = Colors.White;
    [Description("Blink gradient color 2")]
    public static Color BlinkGradientStopWpf = Colors.Black;
    internal static Color BlinkGradientStop = Colors.Black;
    [Description("Gradient when blinking is not used, on mouse over.")]
    public static Color SimpleHighlightGradientWpf = Colors.White;
    internal static Color SimpleHighlightGradient = Colors.White;

    /// <summary>
    /// Unlike most pairs, the two error bar colours differ. The public one is Silver at alpha 200,
    /// about 78 percent opaque, while the internal one is fully opaque Silver.
    /// </summary>
    [Description("Error bars color")]
    public static Color ErrorBarsWpf = Color.FromArgb(200, Colors.Silver.R, Colors.Silver.G, Colors.Silver.B);
    internal static Color ErrorBars = Colors.Silver;

    /// <summary>
    /// The X axis and the 3D nibs share Sienna, and the Y axis and the 2D nibs share DarkOrange.
    /// Each is still its own field and can be changed independently.
    /// </summary>
    [Description("X axis color")]
    public static Color XAxisWpf = Colors.Sienna;
    internal static Color XAxis = Colors.Sienna;
    [Description("Y axis color")]
    public static Color YAxisWpf = Colors.DarkOrange;
    internal static Color YAxis = Colors.DarkOrange;
    [Description("Axis scale nibs color, 2D")]
    public static Color AxisNibs2DWpf = Colors.DarkOrange;
    internal static Color AxisNibs2D = Colors.DarkOrange;
    [Description("Axis scale nibs color, 3D")]
    public static Color AxisNibs3DWpf = Colors.Sienna;
    internal static Color AxisNibs3D = Colors.Sienna;

    [Description("Axis units color")]
    public static Color AxisUnitsWpf = Colors.Moccasin;
    internal static Color AxisUnits = Colors.Moccasin;
    /// <summary>
    /// Black at alpha 200 for 3D major division ticks, whereas the 2D major tick colour further
    /// down is white at the same alpha.
    /// </summary>
    [Description("Axis major div tick 3D ")]
    public static Color AxisMajorDivTick3DWpf = Color.FromArgb(200, 0, 0, 0);
    internal static Color AxisMajorDivTick3D = Color.FromArgb(200, 0, 0, 0);
    [Description("Axis title color")]
    public static Color AxisTitleWpf = Colors.Orange;
    internal static Color AxisTitle = Colors.Orange;
    [Description("Polar units color")]
    public static Color PolarAxisWpf = Colors.Sienna;
    internal static Color PolarAxis = Colors.Sienna;
    [Description("Polar axis units color")]
    public static Color PolarAxisUnitsWpf = Colors.White;
    internal static Color PolarAxisUnits = Colors.White;
    /// <summary>
    /// Black shadow at alpha 120, about 47 percent opaque, compared with 180 for the title shadow.
    /// </summary>
    [Description("Axis title shadow color")]
    public static Color AxisTitleShadowWpf = Color.FromArgb(120, 0, 0, 0);
    internal static Color AxisTitleShadow = Color.FromArgb(120, 0, 0, 0);

    /// <summary>
    /// The legend box fill and gradient use alpha 180, about 71 percent. The shadow and checkbox
    /// border use 140, about 55 percent, and the border uses only 40, about 16 percent.
    /// </summary>
    [Description("Legend box color")]
    public static Color LegendBoxWpf = Color.FromArgb(180, 40, 40, 40);
    internal static Color LegendBox = Color.FromArgb(180, 40, 40, 40);
    [Description("Legend box gradient color")]
    public static Color LegendBoxGradientWpf = Color.FromArgb(180, 0, 0, 0);
    internal static Color LegendBoxGradient = Color.FromArgb(180, 0, 0, 0);
    [Description("Legend box shadow color")]
    public static Color LegendBoxShadowWpf = Color.FromArgb(140, 0, 0, 0);
    internal static Color LegendBoxShadow = Color.FromArgb(140, 0, 0, 0);
    [Description("Legend box checkbox border color")]
    public static Color LegendBoxCheckBoxWpf = Color.FromArgb(140, 255, 255, 255);
    internal static Color LegendBoxCheckBox = Color.FromArgb(140, 255, 255, 255);
    [Description("Legend box checkbox mark color")]
    public static Color LegendBoxCheckMarkWpf = Colors.Khaki;
    internal static Color LegendBoxCheckMark = Colors.Khaki;
    [Description("Legend box border color")]
    public static Color LegendBoxBorderWpf = Color.FromArgb(40, 255, 255, 255);
    internal static Color LegendBoxBorder = Color.FromArgb(40, 255, 255, 255);
    [Description("Legend box text color")]
    public static Color LegendBoxTextWpf = Colors.White;
    internal static Color LegendBoxText = Colors.White;
    [Description("Legend box category text color")]
    public static Color LegendBoxCategoryWpf = Colors.White;
    internal static Color LegendBoxCategory = Colors.White;
    [Description("Zoom rectangle border color")]
    public static Color ZoomRectangleWpf = Color.FromArgb(200, 255, 255, 255);
    internal static Color ZoomRectangle = Color.FromArgb(200, 255, 255, 255);
    /// <summary>
    /// RGB 255, 165, 0 is the value of Colors.Orange. Alpha 30 leaves only about 12 percent
    /// opacity, while the border above is white at alpha 200.
    /// </summary>
    [Description("Zoom rectangle fill color")]
    public static Color ZoomRectangleFillWpf = Color.FromArgb(30, 255, 165, 0);
    internal static Color ZoomRectangleFill = Color.FromArgb(30, 255, 165, 0);

    [Description("Title color")]
    public static Color TitleWpf = Colors.OrangeRed;
    internal static Color Title = Colors.OrangeRed;
    [Description("Title shadow color")]
    public static Color TitleShadowWpf = Color.FromArgb(180, 0, 0, 0);
    internal static Color TitleShadow = Color.FromArgb(180, 0, 0, 0);

    [Description("Axis labels color")]
    public static Color AxisLabelsWpf = Colors.White;
    internal static Color AxisLabels = Colors.White;

    /// <summary>
    /// The background and graph background colours and their gradient partners are all opaque. The
    /// graph background is RGB 64, 64, 64, with Black as its gradient colour.
    /// </summary>
    [Description("Background color")]
    public static Color BackgroundWpf = Colors.Gray;
    internal static Color Background = Colors.Gray;
    [Description("Background gradient color")]
    public static Color BackgroundGradientWpf = Colors.Black;
    internal static Color BackgroundGradient = Colors.Black;
    [Description("Graph border color")]
    public static Color GraphBorderWpf = Color.FromArgb(255, 128, 64, 0);
    internal static Color GraphBorder = Color.FromArgb(255, 128, 64, 0);
    [Description("Graph background color")]
    public static Color GraphBackgroundWpf = Color.FromArgb(255, 64, 64, 64);
    internal static Color GraphBackground = Color.FromArgb(255, 64, 64, 64);
    [Description("Graph background gradient color")]
    public static Color GraphBackgroundGradientWpf = Colors.Black;
    internal static Color GraphBackgroundGradient = Colors.Black;
    [Description("Axis major division tick color")]
    public static Color AxisMajorDivTickWpf = Color.FromArgb(200, 255, 255, 255);
    internal static Color AxisMajorDivTick = Color.FromArgb(200, 255, 255, 255);
    /// <summary>
    /// The bar fill and gradient keep the RGB of Orange and OrangeRed with alpha 180, about 71
    /// percent opaque.
    /// </summary>
    [Description("Bar series color.")]
    public static Color BarsWpf = Color.FromArgb(180, Colors.Orange.R, Colors.Orange.G, Colors.Orange.B);
    internal static Color Bars = Color.FromArgb(180, Colors.Orange.R, Colors.Orange.G, Colors.Orange.B);
    [Description("Bar series gradient color")]
    public static Color BarsGradientWpf = Color.FromArgb(180, Colors.OrangeRed.R, Colors.OrangeRed.G, Colors.OrangeRed.B);
    internal static Color BarsGradient = Color.FromArgb(180, Colors.OrangeRed.R, Colors.OrangeRed.G, Colors.OrangeRed.B);
    [Description("Walls color")]
    public static Color WallsWpf = Colors.White;
    internal static Color Walls = Colors.White;
    [Description("Wall grid strip color 1")]
    public static Color WallGridStrip1Wpf = Color.FromArgb(255, 192, 255, 255);
    internal static Color WallGridStrip1 = Color.FromArgb(255, 192, 255, 255);
    [Description("Wall grid strip color 2")]
    public static Color WallGridStrip2Wpf = Colors.Silver;
    internal static Color WallGridStrip2 = Colors.Silver;
    [Description("Axis grid strips fill")]
    public static Color AxisGridStripsWpf = Colors.Silver;
    internal static Color AxisGridStrips = Colors.Silver;
    [Description("Annotation border color")]
    public static Color AnnotationBorderWpf = Colors.Black;
    internal static Color AnnotationBorder = Colors.Black;
    [Description("Annotation arrow color")]
    public static Color AnnotationArrowWpf = Colors.Goldenrod;
    internal static Color AnnotationArrow = Colors.Goldenrod;
    /// <summary>
    /// Red at alpha 120, about 47 percent opaque.
    /// </summary>
    [Description("Line series cursor color")]
    public static Color LineSeriesCursorWpf = Color.FromArgb(120, Colors.Red.R, Colors.Red.G, Colors.Red.B);
    internal static Color LineSeriesCursor = Color.FromArgb(120, Colors.Red.R, Colors.Red.G, Colors.Red.B);
    [Description("Annotation fill color")]
    public static Color AnnotFillWpf = Color.FromArgb(255, 255, 255, 192);
    internal static Color AnnotFill = Color.FromArgb(255, 255, 255, 192);
    [Description("Annotation gradient fill color")]
    public static Color AnnotFillGradientWpf = Color.FromArgb(255, 255, 128, 0);
    internal static Color AnnotFillGradient = Color.FromArgb(255, 255, 128, 0);
    /// <summary>
    /// The public field is spelled AnnottextWpf while its internal pair is AnnotText, so a search
    /// or rename by one spelling will miss the other.
    /// </summary>
    [Description("Annotation text color")]
    public static Color AnnottextWpf = Color.FromArgb(255, 0, 0, 0);
    internal static Color AnnotText = Color.FromArgb(255, 0, 0, 0);
    [Description("LegendBox value labels color")]
    public static Color LegendBoxValueLabelsWpf = Color.FromArgb(255, 255, 255, 255);
    internal static Color LegendBoxValueLabels = Color.FromArgb(255, 255, 255, 255);
    [Description("LegendBox Units Color")]
    public static Color LegendBoxUnitsWpf = Color.FromArgb(255, 255, 255, 255);
    internal static Color LegendBoxUnits = Color.FromArgb(255, 255, 255, 255);
    /// <summary>
    /// Unlike the other element colours in this list, MapItemTitle has no internal counterpart and
    /// no Wpf suffix.
    /// </summary>
    [Description("Map item title")]
    public static Color MapItemTitle = Colors.Black;

    /// <summary>
    /// Each public data cursor colour is initialised by copying its internal field. Color is a
    /// struct, so the value is copied once at type initialisation, and later assignments to either
    /// field do not reach the other. DataCursorTableText gets no public copy here.
    /// </summary>
    public static Color DataCursorBorderWpf = DataCursorBorder;
    public static Color DataCursorTableBorderWpf = DataCursorTableBorder;
    public static Color DataCursorTableBackWpf = DataCursorTableBack;
    public static Color DataCursorFill1Wpf = DataCursorFill1;
    public static Color DataCursorFill2Wpf = DataCursorFill2;
    public static Color DataCursorFill3Wpf = DataCursorFill3;
    public static Color DataCursorLabelFill1Wpf = DataCursorLabelFill1;

    /// <summary>
    /// Scroll bar defaults are built as readonly ColorRD values, and the public WPF fields below
    /// are derived from them.
    /// </summary>
    internal static readonly ColorRD ScrollBarBackgroundFillColor = ColorRD.FromArgb(150, ColorRD.White);
    internal static readonly ColorRD ScrollBarBackgroundFillGradientColor = ColorRD.FromArgb(150, ColorRD.Orange);
    /// <summary>
    /// Both border colours are computed with the same CalculateGradient call on the same inputs, so
    /// they start out equal.
    /// </summary>
    internal static readonly ColorRD ScrollBarBorderColor1 = ColorRD.Orange.CalculateGradient(ColorRD.Black, 70);
    internal static readonly ColorRD ScrollBarBorderColor2 = ColorRD.Orange.CalculateGradient(ColorRD.Black, 70);
    internal static readonly ColorRD ScrollBarButtonBorderColor = ColorRD.FromArgb(200, ColorRD.Black);
    /// <summary>
    /// Button colours use the three-argument FromArgb with 240, 240, 240 and 100, 100, 100, and the
    /// thumb colours further down repeat exactly these values.
    /// </summary>
    internal static readonly ColorRD ScrollBarButtonColor1 = ColorRD.FromArgb(240, 240, 240);
    internal static readonly ColorRD ScrollBarButtonColor2 = ColorRD.FromArgb(100, 100, 100);
    internal static readonly ColorRD ScrollBarButtonDownBorderColor = ColorRD.FromArgb(128, ColorRD.Black);
    internal static readonly ColorRD ScrollBarButtonIconColor1 = ColorRD.FromArgb(200, ColorRD.Orange);
    internal static readonly ColorRD ScrollBarButtonIconColor2 = ColorRD.FromArgb(200, ColorRD.Black);
    internal static readonly ColorRD ScrollBarThumbBorderColor = ColorRD.FromArgb(200, ColorRD.Black);
    internal static readonly ColorRD ScrollBarThumbColor1 = ColorRD.FromArgb(240, 240, 240);
    internal static readonly ColorRD ScrollBarThumbColor2 = ColorRD.FromArgb(100, 100, 100);


    /// <summary>
    /// Each WPF scroll bar colour copies A, R, G and B from its ColorRD source one channel at a
    /// time. These lines must stay below the ColorRD fields they read, since static initializers
    /// run in textual order and an earlier position would read an unset ColorRD.
    /// </summary>
    public static readonly Color ScrollBar_BackgroundFill_ColorWPF = Color.FromArgb(ScrollBarBackgroundFillColor.A, ScrollBarBackgroundFillColor.R, ScrollBarBackgroundFillColor.G, ScrollBarBackgroundFillColor.B);
    public static readonly Color ScrollBar_BackgroundFill_GradientColorWPF = Color.FromArgb(ScrollBarBackgroundFillGradientColor.A, ScrollBarBackgroundFillGradientColor.R, ScrollBarBackgroundFillGradientColor.G, ScrollBarBackgroundFillGradientColor.B);

    public static readonly Color ScrollBar_Border_Color1WPF = Color.FromArgb(ScrollBarBorderColor1.A, ScrollBarBorderColor1.R, ScrollBarBorderColor1.G, ScrollBarBorderColor1.B);
    public static readonly Color ScrollBar_Border_Color2WPF = Color.FromArgb(ScrollBarBorderColor2.A, ScrollBarBorderColor2.R, ScrollBarBorderColor2.G, ScrollBarBorderColor2.B);

    public static readonly Color ScrollBar_ButtonOptions_BorderColorWPF = Color.FromArgb(ScrollBarButtonBorderColor.A, ScrollBarButtonBorderColor.R, ScrollBarButtonBorderColor.G, ScrollBarButtonBorderColor.B);
    public static readonly Color ScrollBar_ButtonOptions_Color1WPF = Color.FromArgb(ScrollBarButtonColor1.A, ScrollBarButtonColor1.R, ScrollBarButtonColor1.G, ScrollBarButtonColor1.B);
    public static readonly Color ScrollBar_ButtonOptions_Color2WPF = Color.FromArgb(ScrollBarButtonColor2.A, ScrollBarButtonColor2.R, ScrollBarButtonColor2.G, ScrollBarButtonColor2.B);

    /// <summary>
    /// The icon border colour is taken from ScrollBarButtonDownBorderColor rather than
    /// ScrollBarButtonBorderColor, so changing the button border source leaves it unchanged.
    /// </summary>
    public static readonly Color ScrollBar_ButtonOptions_Icon_BorderColorWPF = Color.FromArgb(ScrollBarButtonDownBorderColor.A, ScrollBarButtonDownBorderColor.R, ScrollBarButtonDownBorderColor.G, ScrollBarButtonDownBorderColor.B);
    public static readonly Color ScrollBar_ButtonOptions_Icon_Color1WPF = Color.FromArgb(ScrollBarButtonIconColor1.A, ScrollBarButtonIconColor1.R, ScrollBarButtonIconColor1.G, ScrollBarButtonIconColor1.B);
    public static readonly Color ScrollBar_ButtonOptions_Icon_Color2WPF = Color.FromArgb(ScrollBarButtonIconColor2.A, ScrollBarButtonIconColor2.R, ScrollBarButtonIconColor2.G, ScrollBarButtonIconColor2.B);

    /// <summary>
    /// The thumb colours mirror the button colours value for value but come from their own ColorRD
    /// fields, so each can be changed separately.
    /// </summary>
    public static readonly Color ScrollBar_ScrollThumbOptions_BorderColorWPF = Color.FromArgb(ScrollBarThumbBorderColor.A, ScrollBarThumbBorderColor.R, ScrollBarThumbBorderColor.G, ScrollBarThumbBorderColor.B);
    public static readonly Color ScrollBar_ScrollThumbOptions_Color1WPF = Color.FromArgb(ScrollBarThumbColor1.A, ScrollBarThumbColor1.R, ScrollBarThumbColor1.G, ScrollBarThumbColor1.B);
    public static readonly Color ScrollBar_ScrollThumbOptions_Color2WPF = Color.FromArgb(ScrollBarThumbColor2.A, ScrollBarThumbColor2.R, ScrollBarThumbColor2.G, ScrollBarThumbColor2.B);
    
  }
}

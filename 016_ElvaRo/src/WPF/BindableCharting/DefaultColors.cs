/*
 * Holds the chart's default color palette as static members of one class: a default theme
 * constant, two sixteen-entry series palettes, and single colors for axes, legend box, title,
 * background, graph area, bars, walls, annotations, data cursor and scroll bar. Most entries come
 * in pairs, a public member ending in Wpf and an internal one without it, set to the same color
 * except where noted below. Several members are computed from members declared above them, and
 * static field initializers run in textual order, so those members must stay below their sources.
 * The non-readonly fields can be reassigned at run time, and any later reader then sees the new
 * value.
 */
using System.ComponentModel;
using System.Windows.Media;
using ElvaRo.RenderingDefinitions;
using ColorWPF = System.Windows.Media.Color;

namespace ElvaRo.WPF.BindableCharting
{
    #region DefaultColors

    /// <summary>
    /// Static, so every reader shares one set of values; the Description attributes only attach
    /// text metadata and change no value.
    /// </summary>
    [Description("Default colors.")]
    public static class DefaultColors {

        #region DefaultColorTheme

        /// <summary>
        /// Being const, the value is copied into calling code at compile time, so code in other
        /// assemblies keeps the old theme until it is rebuilt after this line changes.
        /// </summary>
        public const ColorTheme DefaultColorTheme = ColorTheme.Dark;

        #endregion

        #region DefaultLineColors

        /// <summary>
        /// Sixteen opaque colors, each built with FromArgb(alpha, red, green, blue), where alpha
        /// 255 means fully opaque. The array is created once during static initialization and is
        /// exposed directly by SeriesWpf.
        /// </summary>
        private static ColorWPF[] m_aDefaultSeriesColorsWpf = new ColorWPF[] {
            Colors.DarkRed,
            ColorWPF.FromArgb(255, 22, 120, 35),
            ColorWPF.FromArgb(255, 26, 71, 204),
            ColorWPF.FromArgb(255, 222, 140, 53),
            ColorWPF.FromArgb(255, 18, 151, 166),
            ColorWPF.FromArgb(255, 166, 18, 151),
            ColorWPF.FromArgb(255, 204, 57, 57),
            ColorWPF.FromArgb(255, 79, 204, 57),
            ColorWPF.FromArgb(255, 83, 170, 217),
            ColorWPF.FromArgb(255, 154, 204, 38),

            ColorWPF.FromArgb(255, 140, 108, 3),
            ColorWPF.FromArgb(255, 10, 122, 122),
            ColorWPF.FromArgb(255, 85, 42, 212),
            ColorWPF.FromArgb(255, 98, 19, 105),
            ColorWPF.FromArgb(255, 97, 128, 81),
            ColorWPF.FromArgb(255, 61, 24, 145)
        };

        /// <summary>
        /// Holds the same sixteen values as the array above but is a separate array object, so
        /// writing an element of one does not change the other.
        /// </summary>
        private static ColorWPF[] m_aDefaultSeriesColors = new ColorWPF[] {
            Colors.DarkRed,
            ColorWPF.FromArgb(255, 22, 120, 35),
            ColorWPF.FromArgb(255, 26, 71, 204),
            ColorWPF.FromArgb(255, 222, 140, 53),
            ColorWPF.FromArgb(255, 18, 151, 166),
            ColorWPF.FromArgb(255, 166, 18, 151),
            ColorWPF.FromArgb(255, 204, 57, 57),
            ColorWPF.FromArgb(255, 79, 204, 57),
            ColorWPF.FromArgb(255, 83, 170, 217),
            ColorWPF.FromArgb(255, 154, 204, 38),

            ColorWPF.FromArgb(255, 140, 108, 3),
            ColorWPF.FromArgb(255, 10, 122, 122),
            ColorWPF.FromArgb(255, 85, 42, 212),
            ColorWPF.FromArgb(255, 98, 19, 105),
            ColorWPF.FromArgb(255, 97, 128, 81),
            ColorWPF.FromArgb(255, 61, 24, 145)
        };

        /// <summary>
        /// Returns the stored array itself on each call rather than a copy, so an element assigned
        /// through this property is seen by every later reader of SeriesWpf, while Series is
        /// unaffected.
        /// </summary>
        [Description("Default colors")]
        public static ColorWPF[] SeriesWpf {
            get { return m_aDefaultSeriesColorsWpf; }
        }

        /// <summary>
        /// Internal counterpart backed by the second array; it gives the same colors as SeriesWpf
        /// until either array is written.
        /// </summary>
        internal static ColorWPF[] Series {
            get { return m_aDefaultSeriesColors; }
        }

        #endregion

        #region DefaultLineColors Against Black

        /// <summary>
        /// Palette for black backgrounds: entries one to three are the named colors Yellow,
        /// DodgerBlue and MediumSpringGreen instead of the first three entries of the default
        /// palette, and entries four to sixteen match the default palette exactly.
        /// </summary>
        private static ColorWPF[] m_aDefaultSeriesColorsAgainstBlackWpf = new ColorWPF[] {
            Colors.Yellow,
            Colors.DodgerBlue,
            Colors.MediumSpringGreen,
            ColorWPF.FromArgb(255, 222, 140, 53),
            ColorWPF.FromArgb(255, 18, 151, 166),
            ColorWPF.FromArgb(255, 166, 18, 151),
            ColorWPF.FromArgb(255, 204, 57, 57),
            ColorWPF.FromArgb(255, 79, 204, 57),
            ColorWPF.FromArgb(255, 83, 170, 217),
            ColorWPF.FromArgb(255, 154, 204, 38),

            ColorWPF.FromArgb(255, 140, 108, 3),
            ColorWPF.FromArgb(255, 10, 122, 122),
            ColorWPF.FromArgb(255, 85, 42, 212),
            ColorWPF.FromArgb(255, 98, 19, 105),
            ColorWPF.FromArgb(255, 97, 128, 81),
            ColorWPF.FromArgb(255, 61, 24, 145)
        };

        /// <summary>
        /// Separate array with the same contents as the one above, backing the internal property,
        /// so the public and internal black-background palettes can diverge if either is written.
        /// </summary>
        private static ColorWPF[] m_aDefaultSeriesColorsAgainstBlack = new ColorWPF[] {
            Colors.Yellow,
            Colors.DodgerBlue,
            Colors.MediumSpringGreen,
            ColorWPF.FromArgb(255, 222, 140, 53),
            ColorWPF.FromArgb(255, 18, 151, 166),
            ColorWPF.FromArgb(255, 166, 18, 151),
            ColorWPF.FromArgb(255, 204, 57, 57),
            ColorWPF.FromArgb(255, 79, 204, 57),
            ColorWPF.FromArgb(255, 83, 170, 217),
            ColorWPF.FromArgb(255, 154, 204, 38),

            ColorWPF.FromArgb(255, 140, 108, 3),
            ColorWPF.FromArgb(255, 10, 122, 122),
            ColorWPF.FromArgb(255, 85, 42, 212),
            ColorWPF.FromArgb(255, 98, 19, 105),
            ColorWPF.FromArgb(255, 97, 128, 81),
            ColorWPF.FromArgb(255, 61, 24, 145)
        };

        /// <summary>
        /// Like SeriesWpf, this hands out the live array rather than a copy.
        /// </summary>
        [Description("Default series colors against black background")]
        public static ColorWPF[] SeriesForBlackBackgroundWpf {
            get { return m_aDefaultSeriesColorsAgainstBlackWpf; }
        }

        [Description("Default series colors against black background")]
        internal static ColorWPF[] SeriesForBlackBackground {
            get { return m_aDefaultSeriesColorsAgainstBlack; }
        }

        #endregion

        #region BlinkGradient

        /// <summary>
        /// Start and stop colors default to opaque White and Black; each public field and its
        /// internal twin are independent values, since Color is a struct and assigning one later
        /// leaves the other unchanged.
        /// </summary>
        [Description("Blink gradient color 1")]
        public static ColorWPF BlinkGradientStartWpf = Colors.White;
        internal static ColorWPF BlinkGradientStart = Colors.White;

        [Description("Blink gradient color 2")]
        public static ColorWPF BlinkGradientStopWpf = Colors.Black;
        internal static ColorWPF BlinkGradientStop = Colors.Black;

        #endregion

        #region HighlightGradient

        /// <summary>
        /// Holds the same White as the blink start color but in separate fields, so reassigning one
        /// leaves the others unchanged.
        /// </summary>
        [Description("Gradient when blinking is not used, on mouse over.")]
        public static ColorWPF SimpleHighlightGradientWpf = Colors.White;
        internal static ColorWPF SimpleHighlightGradient = Colors.White;

        #endregion

        #region ErrorBars


        /// <summary>
        /// Opaque Silver, declared before ErrorBarsWpf because that field reads its channels during
        /// static initialization; moved below it, ErrorBarsWpf would read this field's default
        /// value instead.
        /// </summary>
        internal static ColorWPF ErrorBars = Colors.Silver;
        /// <summary>
        /// Keeps the red, green and blue of ErrorBars but sets alpha to 200, so the public color is
        /// partly transparent while the internal one is opaque: Silver (192, 192, 192) gives (200,
        /// 192, 192, 192).
        /// </summary>
        [Description("Error bars color")]
        public static ColorWPF ErrorBarsWpf = ColorWPF.FromArgb(200, ErrorBars.R, ErrorBars.G, ErrorBars.B);
        
        #endregion

        #region BandSeries

        /// <summary>
        /// X uses Sienna and Y uses DarkOrange; the 2D nibs below reuse DarkOrange and the 3D nibs
        /// reuse Sienna.
        /// </summary>
        [Description("X axis color")]
        public static ColorWPF XAxisWpf = Colors.Sienna;
        internal static ColorWPF XAxis = Colors.Sienna;

        [Description("Y axis color")]
        public static ColorWPF YAxisWpf = Colors.DarkOrange;
        internal static ColorWPF YAxis = Colors.DarkOrange;

        #endregion

        #region Axis

        [Description("Axis scale nibs color, 2D")]
        public static ColorWPF AxisNibs2DWpf = Colors.DarkOrange;
        internal static ColorWPF AxisNibs2D = Colors.DarkOrange;

        [Description("Axis scale nibs color, 3D")]
        public static ColorWPF AxisNibs3DWpf = Colors.Sienna;
        internal static ColorWPF AxisNibs3D = Colors.Sienna;

        /// <summary>
        /// Axis units default to opaque Moccasin and the axis title to Orange.
        /// </summary>
        [Description("Axis units color")]
        public static ColorWPF AxisUnitsWpf = Colors.Moccasin;
        internal static ColorWPF AxisUnits = Colors.Moccasin;

        /// <summary>
        /// Black at alpha 200 of 255, roughly 78 percent opaque.
        /// </summary>
        [Description("Axis major div tick 3D ")]
        public static ColorWPF AxisMajorDivTick3DWpf = ColorWPF.FromArgb(200, 0, 0, 0);
        internal static ColorWPF AxisMajorDivTick3D = ColorWPF.FromArgb(200, 0, 0, 0);

        [Description("Axis title color")]
        public static ColorWPF AxisTitleWpf = Colors.Orange;
        internal static ColorWPF AxisTitle = Colors.Orange;

        /// <summary>
        /// Polar axis lines reuse Sienna, while polar units are White rather than the Moccasin of
        /// the ordinary axis units.
        /// </summary>
        [Description("Polar units color")]
        public static ColorWPF PolarAxisWpf = Colors.Sienna;
        internal static ColorWPF PolarAxis = Colors.Sienna;

        [Description("Polar axis units color")]
        public static ColorWPF PolarAxisUnitsWpf = Colors.White;
        internal static ColorWPF PolarAxisUnits = Colors.White;


        /// <summary>
        /// Black at alpha 120, roughly 47 percent opaque, so whatever lies under the shadow shows
        /// through.
        /// </summary>
        [Description("Axis title shadow color")]
        public static ColorWPF AxisTitleShadowWpf = ColorWPF.FromArgb(120, 0, 0, 0);
        internal static ColorWPF AxisTitleShadow = ColorWPF.FromArgb(120, 0, 0, 0);

        #endregion

        #region LegendBox

        /// <summary>
        /// The box fill and its gradient both use alpha 180, about 71 percent opacity; the fill is
        /// dark gray (40, 40, 40) and the gradient end is black.
        /// </summary>
        [Description("Legend box color")]
        public static ColorWPF LegendBoxWpf = ColorWPF.FromArgb(180, 40, 40, 40);
        internal static ColorWPF LegendBox = ColorWPF.FromArgb(180, 40, 40, 40);

        [Description("Legend box gradient color")]
        public static ColorWPF LegendBoxGradientWpf = ColorWPF.FromArgb(180, 0, 0, 0);
        internal static ColorWPF LegendBoxGradient = ColorWPF.FromArgb(180, 0, 0, 0);

        [Description("Legend box shadow color")]
        public static ColorWPF LegendBoxShadowWpf = ColorWPF.FromArgb(140, 0, 0, 0);
        internal static ColorWPF LegendBoxShadow = ColorWPF.FromArgb(140, 0, 0, 0);

        /// <summary>
        /// White at alpha 140 for the check box border; the check mark below is opaque Khaki.
        /// </summary>
        [Description("Legend box checkbox border color")]
        public static ColorWPF LegendBoxCheckBoxWpf = ColorWPF.FromArgb(140, 255, 255, 255);
        internal static ColorWPF LegendBoxCheckBox = ColorWPF.FromArgb(140, 255, 255, 255);

        [Description("Legend box checkbox mark color")]
        public static ColorWPF LegendBoxCheckMarkWpf = Colors.Khaki;
        internal static ColorWPF LegendBoxCheckMark = Colors.Khaki;

        /// <summary>
        /// White at alpha 40, about 16 percent opacity, much fainter than the box fill.
        /// </summary>
        [Description("Legend box border color")]
        public static ColorWPF LegendBoxBorderWpf = ColorWPF.FromArgb(40, 255, 255, 255);
        internal static ColorWPF LegendBoxBorder = ColorWPF.FromArgb(40, 255, 255, 255);

        [Description("Legend box text color")]
        public static ColorWPF LegendBoxTextWpf = Colors.White;
        internal static ColorWPF LegendBoxText = Colors.White;

        [Description("Legend box category text color")]
        public static ColorWPF LegendBoxCategoryWpf = Colors.White;
        internal static ColorWPF LegendBoxCategory = Colors.White;

        #endregion

        #region ZoomRectangle

        /// <summary>
        /// Border is white at alpha 200; the fill below uses alpha 30, about 12 percent, with red
        /// 255, green 165 and blue 0.
        /// </summary>
        [Description("Zoom rectangle border color")]
        public static ColorWPF ZoomRectangleWpf = ColorWPF.FromArgb(200, 255, 255, 255);
        internal static ColorWPF ZoomRectangle = ColorWPF.FromArgb(200, 255, 255, 255);

        [Description("Zoom rectangle fill color")]
        public static ColorWPF ZoomRectangleFillWpf = ColorWPF.FromArgb(30, 255, 165, 0);
        internal static ColorWPF ZoomRectangleFill = ColorWPF.FromArgb(30, 255, 165, 0);

        #endregion

        #region Title
        /// <summary>
        /// Opaque OrangeRed for the title; the shadow below is black at alpha 180.
        /// </summary>
        [Description("Title color")]
        public static ColorWPF TitleWpf = Colors.OrangeRed;
        internal static ColorWPF Title = Colors.OrangeRed;

        [Description("Title shadow color")]
        public static ColorWPF TitleShadowWpf = ColorWPF.FromArgb(180, 0, 0, 0);
        internal static ColorWPF TitleShadow = ColorWPF.FromArgb(180, 0, 0, 0);


        #endregion
        #region AxisLabels

        [Description("Axis labels color")]
        public static ColorWPF AxisLabelsWpf = Colors.White;
        internal static ColorWPF AxisLabels = Colors.White;

        #endregion

        #region Background

        /// <summary>
        /// Background and its gradient end default to Gray and Black; the graph area below has its
        /// own separate pair.
        /// </summary>
        [Description("Background color")]
        public static ColorWPF BackgroundWpf = Colors.Gray;
        internal static ColorWPF Background = Colors.Gray;

        [Description("Background gradient color")]
        public static ColorWPF BackgroundGradientWpf = Colors.Black;
        internal static ColorWPF BackgroundGradient = Colors.Black;

        #endregion

        #region Graph

        /// <summary>
        /// Opaque (128, 64, 0) border around a (64, 64, 64) graph fill whose gradient ends in
        /// Black.
        /// </summary>
        [Description("Graph border color")]
        public static ColorWPF GraphBorderWpf = ColorWPF.FromArgb(255, 128, 64, 0);
        internal static ColorWPF GraphBorder = ColorWPF.FromArgb(255, 128, 64, 0);

        [Description("Graph background color")]
        public static ColorWPF GraphBackgroundWpf = ColorWPF.FromArgb(255, 64, 64, 64);
        internal static ColorWPF GraphBackground = ColorWPF.FromArgb(255, 64, 64, 64);

        [Description("Graph background gradient color")]
        public static ColorWPF GraphBackgroundGradientWpf = Colors.Black;
        internal static ColorWPF GraphBackgroundGradient = Colors.Black;
        #endregion
        
        #region Axis Major Division Tick

        /// <summary>
        /// White at alpha 200; the 3D major tick above uses black at the same alpha.
        /// </summary>
        [Description("Axis major division tick color")]
        public static ColorWPF AxisMajorDivTickWpf = ColorWPF.FromArgb(200, 255, 255, 255);
        internal static ColorWPF AxisMajorDivTick = ColorWPF.FromArgb(200, 255, 255, 255);

        #endregion

        #region BarSeries

        /// <summary>
        /// Orange's red, green and blue with alpha 180; Orange is (255, 165, 0), so the result is
        /// (180, 255, 165, 0). Must stay above BarsWpf, which reads it.
        /// </summary>
        internal static ColorWPF Bars = ColorWPF.FromArgb(180, Colors.Orange.R, Colors.Orange.G, Colors.Orange.B);
        /// <summary>
        /// Reapplies alpha 180 to the channels of Bars, so it ends up equal to Bars.
        /// </summary>
        [Description("Bar series color.")]
        public static ColorWPF BarsWpf = ColorWPF.FromArgb(180, Bars.R, Bars.G, Bars.B);

        /// <summary>
        /// Same pattern with OrangeRed: alpha 180 is set here and set again in BarsGradientWpf,
        /// which must stay below this line.
        /// </summary>
        internal static ColorWPF BarsGradient = ColorWPF.FromArgb(180, Colors.OrangeRed.R, Colors.OrangeRed.G, Colors.OrangeRed.B);
        [Description("Bar series gradient color")]
        public static ColorWPF BarsGradientWpf = ColorWPF.FromArgb(180, BarsGradient.R, BarsGradient.G, BarsGradient.B);

        #endregion

        #region Walls

        /// <summary>
        /// Walls default to opaque White; the two grid strip colors are (192, 255, 255) and Silver,
        /// and AxisGridStrips also uses Silver.
        /// </summary>
        [Description("Walls color")]
        public static ColorWPF WallsWpf = Colors.White;
        internal static ColorWPF Walls = Colors.White;

        [Description("Wall grid strip color 1")]
        public static ColorWPF WallGridStrip1Wpf = ColorWPF.FromArgb(255, 192, 255, 255);
        internal static ColorWPF WallGridStrip1 = ColorWPF.FromArgb(255, 192, 255, 255);

        [Description("Wall grid strip color 2")]
        public static ColorWPF WallGridStrip2Wpf = Colors.Silver;
        internal static ColorWPF WallGridStrip2 = Colors.Silver;


        [Description("Axis grid strips fill")]
        public static ColorWPF AxisGridStripsWpf = Colors.Silver;
        internal static ColorWPF AxisGridStrips = Colors.Silver;

        #endregion

        #region Annotation

        /// <summary>
        /// Annotation border is opaque Black and the arrow is Goldenrod.
        /// </summary>
        [Description("Annotation border color")]
        public static ColorWPF AnnotationBorderWpf = Colors.Black;
        internal static ColorWPF AnnotationBorder = Colors.Black;

        [Description("Annotation arrow color")]
        public static ColorWPF AnnotationArrowWpf = Colors.Goldenrod;
        internal static ColorWPF AnnotationArrow = Colors.Goldenrod;
        #endregion

        #region LineSeriesCursor

        /// <summary>
        /// Red's channels with alpha 120, about 47 percent opacity; unlike the bar colors, both
        /// fields compute the value on their own rather than one reading the other.
        /// </summary>
        [Description("Line series cursor color")]
        public static ColorWPF LineSeriesCursorWpf = ColorWPF.FromArgb(120, Colors.Red.R, Colors.Red.G, Colors.Red.B);
        internal static ColorWPF LineSeriesCursor = ColorWPF.FromArgb(120, Colors.Red.R, Colors.Red.G, Colors.Red.B);

        #endregion

        #region Annotate fill and text
        
        /// <summary>
        /// Annotation fill runs from (255, 255, 192) to (255, 128, 0), with opaque black text.
        /// </summary>
        [Description("Annotation fill color")]
        public static ColorWPF AnnotFillWpf = ColorWPF.FromArgb(255, 255, 255, 192);
        internal static ColorWPF AnnotFill = ColorWPF.FromArgb(255, 255, 255, 192);

        [Description("Annotation gradient fill color")]
        public static ColorWPF AnnotFillGradientWpf = ColorWPF.FromArgb(255, 255, 128, 0);
        internal static ColorWPF AnnotFillGradient = ColorWPF.FromArgb(255, 255, 128, 0);

        [Description("Annotation text color")]
        public static ColorWPF AnnottextWpf = ColorWPF.FromArgb(255, 0, 0, 0);
        internal static ColorWPF Annottext = ColorWPF.FromArgb(255, 0, 0, 0);

        /// <summary>
        /// Value labels and units in the legend box are opaque white, given as explicit channels
        /// rather than Colors.White.
        /// </summary>
        [Description("LegendBox value labels color")]
        public static ColorWPF LegendBoxValueLabelsWpf = ColorWPF.FromArgb(255, 255, 255, 255);
        internal static ColorWPF LegendBoxValueLabels = ColorWPF.FromArgb(255, 255, 255, 255);

        [Description("LegendBox Units Color")]
        public static ColorWPF LegendBoxUnitsWpf = ColorWPF.FromArgb(255, 255, 255, 255);
        internal static ColorWPF LegendBoxUnits = ColorWPF.FromArgb(255, 255, 255, 255);

        /// <summary>
        /// Public only, with no internal counterpart and no Wpf suffix.
        /// </summary>
        [Description("Map item title")]
        public static ColorWPF MapItemTitle = Colors.Black;


        #endregion

        /// <summary>
        /// The data cursor fields are declared before their public copies below, which read them
        /// during static initialization.
        /// </summary>
        internal static ColorWPF DataCursorBorder = Colors.White;

        /// <summary>
        /// Orange at alpha 150; the second table border below uses Yellow at the same alpha.
        /// </summary>
        internal static ColorWPF DataCursorTableBorder1 = ColorWPF.FromArgb(150, Colors.Orange.R, Colors.Orange.G, Colors.Orange.B);

        internal static ColorWPF DataCursorTableBorder2 = ColorWPF.FromArgb(150, Colors.Yellow.R, Colors.Yellow.G, Colors.Yellow.B);

        /// <summary>
        /// Dark gray (70, 70, 70) at alpha 200.
        /// </summary>
        internal static ColorWPF DataCursorTableBack = ColorWPF.FromArgb(200, 70, 70, 70);

        /// <summary>
        /// LightGray at alpha 200, while Fill2 and Fill3 are opaque named colors.
        /// </summary>
        internal static ColorWPF DataCursorFill1 = ColorWPF.FromArgb(200, Colors.LightGray.R, Colors.LightGray.G, Colors.LightGray.B);

        internal static ColorWPF DataCursorFill2 = Colors.Green;

        internal static ColorWPF DataCursorFill3 = Colors.MediumTurquoise;

        /// <summary>
        /// MediumTurquoise at alpha 200, a translucent form of the opaque Fill3.
        /// </summary>
        internal static ColorWPF DataCursorLabelFill1 = ColorWPF.FromArgb(200, Colors.MediumTurquoise.R, Colors.MediumTurquoise.G, Colors.MediumTurquoise.B);

        /// <summary>
        /// Opaque white table text; this class gives it no public copy.
        /// </summary>
        internal static ColorWPF DataCursorTableText = ColorWPF.FromArgb(255, 255, 255, 255);

        /// <summary>
        /// Each public data cursor field copies the value of its internal field once during static
        /// initialization; Color is a struct, so reassigning the internal field afterwards does not
        /// change the public one.
        /// </summary>
        public static ColorWPF DataCursorBorderWpf = DataCursorBorder;

        /// <summary>
        /// Only the first table border color has a public copy; DataCursorTableBorder2 has none.
        /// </summary>
        public static ColorWPF DataCursorTableBorderWpf = DataCursorTableBorder1;

        public static ColorWPF DataCursorTableBackWpf = DataCursorTableBack;

        public static ColorWPF DataCursorFill1Wpf = DataCursorFill1;

        public static ColorWPF DataCursorFill2Wpf = DataCursorFill2;

        public static ColorWPF DataCursorFill3Wpf = DataCursorFill3;

        public static ColorWPF DataCursorLabelFill1Wpf = DataCursorLabelFill1;

        /// <summary>
        /// Scroll bar colors use the ColorRD type and are readonly, so unlike the fields above they
        /// cannot be reassigned after static initialization. ColorRD.FromArgb is called with an
        /// alpha and a color here and with three channels further down.
        /// </summary>
        internal static readonly ColorRD ScrollBar_BackgroundFill_Color = ColorRD.FromArgb(150, ColorRD.White);
        internal static readonly ColorRD ScrollBar_BackgroundFill_GradientColor = ColorRD.FromArgb(150, ColorRD.Orange);

        /// <summary>
        /// Both border colors come from the same CalculateGradient call with the same arguments, so
        /// they start out equal.
        /// </summary>
        internal static readonly ColorRD ScrollBar_Border_Color1 = ColorRD.Orange.CalculateGradient(ColorRD.Black, 70);
        internal static readonly ColorRD ScrollBar_Border_Color2 = ColorRD.Orange.CalculateGradient(ColorRD.Black, 70);

        internal static readonly ColorRD ScrollBar_ButtonOptions_BorderColor = ColorRD.FromArgb(200, ColorRD.Black);
        /// <summary>
        /// Button and scroll thumb fills share the same pair of values, (240, 240, 240) and (100,
        /// 100, 100).
        /// </summary>
        internal static readonly ColorRD ScrollBar_ButtonOptions_Color1 = ColorRD.FromArgb(240, 240, 240);
        internal static readonly ColorRD ScrollBar_ButtonOptions_Color2 = ColorRD.FromArgb(100, 100, 100);
        internal static readonly ColorRD ScrollBar_ButtonOptions_Icon_BorderColor = ColorRD.FromArgb(128, ColorRD.Black);
        internal static readonly ColorRD ScrollBar_ButtonOptions_Icon_Color1 = ColorRD.FromArgb(200, ColorRD.Orange);
        internal static readonly ColorRD ScrollBar_ButtonOptions_Icon_Color2 = ColorRD.FromArgb(200, ColorRD.Black);
        internal static readonly ColorRD ScrollBar_ScrollThumbOptions_BorderColor = ColorRD.FromArgb(200, ColorRD.Black);
        internal static readonly ColorRD ScrollBar_ScrollThumbOptions_Color1 = ColorRD.FromArgb(240, 240, 240);
        internal static readonly ColorRD ScrollBar_ScrollThumbOptions_Color2 = ColorRD.FromArgb(100, 100, 100);


        /// <summary>
        /// Converts the ColorRD value to a WPF color by copying its alpha, red, green and blue
        /// channels one by one. Each WPF field in this group reads a ColorRD field declared above
        /// it, so the ColorRD block must stay before these conversions.
        /// </summary>
        public static readonly System.Windows.Media.Color ScrollBar_BackgroundFill_ColorWPF =
            ColorWPF.FromArgb(ScrollBar_BackgroundFill_Color.A, ScrollBar_BackgroundFill_Color.R, ScrollBar_BackgroundFill_Color.G, ScrollBar_BackgroundFill_Color.B);

        public static readonly System.Windows.Media.Color ScrollBar_BackgroundFill_GradientColorWPF =
            ColorWPF.FromArgb(ScrollBar_BackgroundFill_GradientColor.A, ScrollBar_BackgroundFill_GradientColor.R, ScrollBar_BackgroundFill_GradientColor.G, ScrollBar_BackgroundFill_GradientColor.B);

        /// <summary>
        /// The two border conversions read fields that start out equal, so they yield the same WPF
        /// color.
        /// </summary>
        public static readonly System.Windows.Media.Color ScrollBar_Border_Color1WPF =
            ColorWPF.FromArgb(ScrollBar_Border_Color1.A, ScrollBar_Border_Color1.R, ScrollBar_Border_Color1.G, ScrollBar_Border_Color1.B);

        public static readonly System.Windows.Media.Color ScrollBar_Border_Color2WPF =
            ColorWPF.FromArgb(ScrollBar_Border_Color2.A, ScrollBar_Border_Color2.R, ScrollBar_Border_Color2.G, ScrollBar_Border_Color2.B);

        public static readonly System.Windows.Media.Color ScrollBar_ButtonOptions_BorderColorWPF =
            ColorWPF.FromArgb(ScrollBar_ButtonOptions_BorderColor.A, ScrollBar_ButtonOptions_BorderColor.R, ScrollBar_ButtonOptions_BorderColor.G, ScrollBar_ButtonOptions_BorderColor.B);

        public static readonly System.Windows.Media.Color ScrollBar_ButtonOptions_Color1WPF =
            ColorWPF.FromArgb(ScrollBar_ButtonOptions_Color1.A, ScrollBar_ButtonOptions_Color1.R, ScrollBar_ButtonOptions_Color1.G, ScrollBar_ButtonOptions_Color1.B);

        public static readonly System.Windows.Media.Color ScrollBar_ButtonOptions_Color2WPF =
            ColorWPF.FromArgb(ScrollBar_ButtonOptions_Color2.A, ScrollBar_ButtonOptions_Color2.R, ScrollBar_ButtonOptions_Color2.G, ScrollBar_ButtonOptions_Color2.B);

        public static readonly System.Windows.Media.Color ScrollBar_ButtonOptions_Icon_BorderColorWPF =
            ColorWPF.FromArgb(ScrollBar_ButtonOptions_Icon_BorderColor.A, ScrollBar_ButtonOptions_Icon_BorderColor.R, ScrollBar_ButtonOptions_Icon_BorderColor.G, ScrollBar_ButtonOptions_Icon_BorderColor.B);

        public static readonly System.Windows.Media.Color ScrollBar_ButtonOptions_Icon_Color1WPF =
            ColorWPF.FromArgb(ScrollBar_ButtonOptions_Icon_Color1.A, ScrollBar_ButtonOptions_Icon_Color1.R, ScrollBar_ButtonOptions_Icon_Color1.G, ScrollBar_ButtonOptions_Icon_Color1.B);

        public static readonly System.Windows.Media.Color ScrollBar_ButtonOptions_Icon_Color2WPF =
            ColorWPF.FromArgb(ScrollBar_ButtonOptions_Icon_Color2.A, ScrollBar_ButtonOptions_Icon_Color2.R, ScrollBar_ButtonOptions_Icon_Color2.G, ScrollBar_ButtonOptions_Icon_Color2.B);

        public static readonly System.Windows.Media.Color ScrollBar_ScrollThumbOptions_BorderColorWPF =
            ColorWPF.FromArgb(ScrollBar_ScrollThumbOptions_BorderColor.A, ScrollBar_ScrollThumbOptions_BorderColor.R, ScrollBar_ScrollThumbOptions_BorderColor.G, ScrollBar_ScrollThumbOptions_BorderColor.B);

        public static readonly System.Windows.Media.Color ScrollBar_ScrollThumbOptions_Color1WPF =
            ColorWPF.FromArgb(ScrollBar_ScrollThumbOptions_Color1.A, ScrollBar_ScrollThumbOptions_Color1.R, ScrollBar_ScrollThumbOptions_Color1.G, ScrollBar_ScrollThumbOptions_Color1.B);

        /// <summary>
        /// Last conversion in the group; a new scroll bar color follows the same pattern, a ColorRD
        /// field above and a channel-copy conversion here below it.
        /// </summary>
        public static readonly System.Windows.Media.Color ScrollBar_ScrollThumbOptions_Color2WPF =
            ColorWPF.FromArgb(ScrollBar_ScrollThumbOptions_Color2.A, ScrollBar_ScrollThumbOptions_Color2.R, ScrollBar_ScrollThumbOptions_Color2.G, ScrollBar_ScrollThumbOptions_Color2.B);
    }

    #endregion

}

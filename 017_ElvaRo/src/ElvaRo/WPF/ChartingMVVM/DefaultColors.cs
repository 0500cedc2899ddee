/*
 * Holds the chart's default palette as static fields, mostly in pairs: a public member ending in
 * Wpf for outside code and an internal twin for the library's own use, both built from
 * System.Windows.Media colors. The series palettes are four separate 16-entry arrays exposed
 * through getters, two for ordinary backgrounds and two for black backgrounds. Scroll bar colors
 * are first built as ElvaRo.RenderingDefinitions ColorRD values and then copied channel by channel
 * into WPF colors. All values come from static field initializers, which run in the order the
 * fields are declared, so a field that reads another field must stay below it. Apart from the
 * scroll bar fields, none of the color fields is readonly, so any code with access can reassign a
 * default at run time.
 */
using ElvaRo.RenderingDefinitions;
using System.ComponentModel;
using System.Windows.Media;
using LccColor = ElvaRo.RenderingDefinitions.ColorRD;

namespace ElvaRo.WPF.ChartingMVVM
{
    /// <summary> Default colors. </summary>
    [Description("Default colors.")]
    public static class DefaultColors
    {
        /// <summary>Chart's default color theme</summary>
        public const ColorTheme DefaultColorTheme = ColorTheme.Dark;
        /// <summary> Default series colors </summary>
        [Description("Default colors")]
        public static Color[] SeriesWpf
        {
            // Returns the stored array itself rather than a copy, so writing an element through
            // SeriesWpf changes that entry for every later reader. It is a different array from
            // the one behind Series, so such a write never reaches Series.
            get { return _series; }
        }
        /// <summary>
        /// Internal counterpart of SeriesWpf with the same 16 values in its own array. Valid
        /// indexes run from 0 to 15, so a caller that walks the palette by series number has to
        /// wrap at Length; index 16 would throw IndexOutOfRangeException.
        /// </summary>
        internal static Color[] Series
        {
            // Same sharing rule as SeriesWpf: the returned reference is the stored array, so an
            // element written by one internal caller is seen by all the others.
            get { return _seriesInternal; }
        }

        /// <summary> Default series colors against black background </summary>
        [Description("Default series colors against black background")]
        public static Color[] SeriesForBlackBackgroundWpf
        {
            // Separate array from the internal black-background palette. Entries 0 to 2 are named
            // colors, and entries 3 to 15 repeat the ordinary series palette exactly, so only the
            // first three entries differ from SeriesWpf.
            get { return _seriesForBlackBackground; }
        }
        /// <summary> Default series colors against black background </summary>
        [Description("Default series colors against black background")]
        internal static Color[] SeriesForBlackBackground
        {
            // Internal twin of SeriesForBlackBackgroundWpf. It returns its stored array directly,
            // so an edit made through it is shared by internal callers but is not visible through
            // the public property.
            get { return _seriesForBlackBackgroundInternal; }
        }
        //EXTERNAL_WPF
        internal static Color DataCursorBorder = Colors.White;
        /// <summary>
        /// FromArgb takes alpha first, and here the red, green and blue parts are copied from a
        /// named color. An alpha of 150 out of 255 gives about 59% opacity.
        /// </summary>
        internal static Color DataCursorTableBorder = Color.FromArgb(150, Colors.Orange.R, Colors.Orange.G, Colors.Orange.B);
        /// <summary>
        /// Uses the same alpha, 150, as the table border above, applied to yellow's red, green and
        /// blue parts.
        /// </summary>
        internal static Color DataCursorFill1 = Color.FromArgb(150, Colors.Yellow.R, Colors.Yellow.G, Colors.Yellow.B);
        /// <summary>
        /// A fixed dark gray at alpha 200, about 78% opaque. Unlike its neighbours, it takes no
        /// channels from a named color.
        /// </summary>
        internal static Color DataCursorTableBack = Color.FromArgb(200, 70, 70, 70);
        /// <summary>
        /// Alpha 200 over light gray's channels. DataCursorFill1Wpf near the end of the class is
        /// initialized from this field, not from DataCursorFill1.
        /// </summary>
        internal static Color DataCursorFill2 = Color.FromArgb(200, Colors.LightGray.R, Colors.LightGray.G, Colors.LightGray.B);
        /// <summary>
        /// A fully opaque named color. DataCursorFill2Wpf below is initialized from this field.
        /// </summary>
        internal static Color DataCursorFill3 = Colors.Green;
        /// <summary>
        /// An opaque turquoise that DataCursorFill3Wpf below copies at class initialization.
        /// </summary>
        internal static Color DataCursorLabelFill1 = Colors.MediumTurquoise;
        /// <summary>
        /// The same turquoise at alpha 200. DataCursorLabelFill1Wpf below takes its value from this
        /// field.
        /// </summary>
        internal static Color DataCursorLabelFill2 = Color.FromArgb(200, Colors.MediumTurquoise.R, Colors.MediumTurquoise.G, Colors.MediumTurquoise.B);
        internal static Color Red = Color.FromArgb(255, 255, 255, 255);
        //EXTERNAL_WPF


        static Color[] _series = new Color[] {
           Colors.DarkRed, //RED
            Color.FromArgb(255, 22, 120, 35),   // GREEN
            Color.FromArgb(255, 26, 71, 204),         // BLUE
            Color.FromArgb(255, 222, 140, 53),     // ORANGE
            Color.FromArgb(255, 18, 151, 166),         // MAGENTA
            Color.FromArgb(255, 166, 18, 151),    // VIOLET
            Color.FromArgb(255, 204, 57, 57),    // RED2
            Color.FromArgb(255, 79, 204, 57),        // GREEN2
            Color.FromArgb(255, 83, 170, 217),        // BLUE2
            Color.FromArgb(255, 154, 204, 38),   // ORANGE2
            Color.FromArgb(255, 140, 108, 3), // YELLOW
            Color.FromArgb(255, 10, 122, 122),     // MAGENTA2
            Color.FromArgb(255, 85, 42, 212),      // VIOLET2
            Color.FromArgb(255, 98, 19, 105),// PINK
            Color.FromArgb(255, 97, 128, 81),      // GREEN3
            Color.FromArgb(255, 61, 24, 145)       // BLUE3
        };
        /// <summary>
        /// Holds the same 16 values as _series in a separate array, so the public and internal
        /// series palettes can be edited independently.
        /// </summary>
        static Color[] _seriesInternal = new Color[] {
           Colors.DarkRed, //RED
            Color.FromArgb(255, 22, 120, 35),   // GREEN
            Color.FromArgb(255, 26, 71, 204),         // BLUE
            Color.FromArgb(255, 222, 140, 53),     // ORANGE
            Color.FromArgb(255, 18, 151, 166),         // MAGENTA
            Color.FromArgb(255, 166, 18, 151),    // VIOLET
            Color.FromArgb(255, 204, 57, 57),    // RED2
            Color.FromArgb(255, 79, 204, 57),        // GREEN2
            Color.FromArgb(255, 83, 170, 217),        // BLUE2
            Color.FromArgb(255, 154, 204, 38),   // ORANGE2
            Color.FromArgb(255, 140, 108, 3), // YELLOW
            Color.FromArgb(255, 10, 122, 122),     // MAGENTA2
            Color.FromArgb(255, 85, 42, 212),      // VIOLET2
            Color.FromArgb(255, 98, 19, 105),// PINK
            Color.FromArgb(255, 97, 128, 81),      // GREEN3
            Color.FromArgb(255, 61, 24, 145)       // BLUE3
        };
        /// <summary>
        /// Backing array for the public black-background palette. Its first three entries are named
        /// colors, and the remaining thirteen equal entries 3 to 15 of _series.
        /// </summary>
        static Color[] _seriesForBlackBackground = new Color[] {
           Colors.Yellow,         // RED
           Colors.DodgerBlue,  // GREEN
           Colors.MediumSpringGreen,          // BLUE
            Color.FromArgb(255, 222, 140, 53),     // ORANGE
            Color.FromArgb(255, 18, 151, 166),         // MAGENTA
            Color.FromArgb(255, 166, 18, 151),     // VIOLET
            Color.FromArgb(255, 204, 57, 57),    // RED2
            Color.FromArgb(255, 79, 204, 57),        // GREEN2
            Color.FromArgb(255, 83, 170, 217),        // BLUE2
            Color.FromArgb(255, 154, 204, 38),   // ORANGE2
            Color.FromArgb(255, 140, 108, 3), // YELLOW
            Color.FromArgb(255, 10, 122, 122),     // MAGENTA2
            Color.FromArgb(255, 85, 42, 212),      // VIOLET2
            Color.FromArgb(255, 98, 19, 105),// PINK
            Color.FromArgb(255, 97, 128, 81),      // GREEN3
            Color.FromArgb(255, 61, 24, 145)       // BLUE3
        };
        /// <summary> Default series colors against black background </summary>
        private static Color[] _seriesForBlackBackgroundInternal = new Color[] {
           Colors.Yellow,         // RED
           Colors.DodgerBlue,  // GREEN
           Colors.MediumSpringGreen,          // BLUE
            Color.FromArgb(255, 222, 140, 53),     // ORANGE
            Color.FromArgb(255, 18, 151, 166),         // MAGENTA
            Color.FromArgb(255, 166, 18, 151),     // VIOLET
            Color.FromArgb(255, 204, 57, 57),    // RED2
            Color.FromArgb(255, 79, 204, 57),        // GREEN2
            Color.FromArgb(255, 83, 170, 217),        // BLUE2
            Color.FromArgb(255, 154, 204, 38),   // ORANGE2
            Color.FromArgb(255, 140, 108, 3), // YELLOW
            Color.FromArgb(255, 10, 122, 122),     // MAGENTA2
            Color.FromArgb(255, 85, 42, 212),      // VIOLET2
            Color.FromArgb(255, 98, 19, 105),// PINK
            Color.FromArgb(255, 97, 128, 81),      // GREEN3
            Color.FromArgb(255, 61, 24, 145)       // BLUE3
        };

        /// <summary>Blink gradient color 1</summary>
        [Description("Blink gradient color 1")]
        public static Color BlinkGradientStartWpf = Colors.White;
        /// <summary>
        /// Internal twin of BlinkGradientStartWpf. Both are mutable static fields, and Color is a
        /// value type, so assigning one never changes the other.
        /// </summary>
        internal static Color BlinkGradientStart = Colors.White;
        /// <summary>Blink gradient color 2</summary>
        [Description("Blink gradient color 2")]
        public static Color BlinkGradientStopWpf = Colors.Black;
        /// <summary>
        /// The other end of the blink pair. Like BlinkGradientStart, it is set independently of its
        /// Wpf twin.
        /// </summary>
        internal static Color BlinkGradientStop = Colors.Black;
        /// <summary>Gradient when blinking is not used, on mouse over</summary>
        [Description("Gradient when blinking is not used, on mouse over.")]
        public static Color SimpleHighlightGradientWpf = Colors.White;
        /// <summary>
        /// Holds the same opaque value as the blink start color but in its own field, so the two
        /// can be changed separately.
        /// </summary>
        internal static Color SimpleHighlightGradient = Colors.White;
        /// <summary>Error bars color</summary>
        [Description("Error bars color")]
        public static Color ErrorBarsWpf = Color.FromArgb(200, Colors.Silver.R, Colors.Silver.G, Colors.Silver.B);
        /// <summary>
        /// Differs from its public twin: ErrorBarsWpf carries alpha 200, about 78% opaque, while
        /// this internal value is fully opaque silver.
        /// </summary>
        internal static Color ErrorBars = Colors.Silver;
        /// <summary>X axis color</summary>
        [Description("X axis color")]
        public static Color XAxisWpf = Colors.Sienna;
        /// <summary>
        /// XAxis, AxisNibs3D and PolarAxis all start as the same named color, and YAxis and
        /// AxisNibs2D share another. Each is still its own field, so changing one leaves the others
        /// as they were.
        /// </summary>
        internal static Color XAxis = Colors.Sienna;
        /// <summary>Y axis color</summary>
        [Description("Y axis color")]
        public static Color YAxisWpf = Colors.DarkOrange;
        internal static Color YAxis = Colors.DarkOrange;
        /// <summary>Axis scale nibs color</summary>
        [Description("Axis scale nibs color, 2D")]
        public static Color AxisNibs2DWpf = Colors.DarkOrange;
        internal static Color AxisNibs2D = Colors.DarkOrange;
        /// <summary>Axis scale nibs color</summary>
        [Description("Axis scale nibs color, 3D")]
        public static Color AxisNibs3DWpf = Colors.Sienna;
        internal static Color AxisNibs3D = Colors.Sienna;
        /// <summary>Axis units color</summary>
        [Description("Axis units color")]
        public static Color AxisUnitsWpf = Colors.Moccasin;
        internal static Color AxisUnits = Colors.Moccasin;
        /// <summary>Axis major div tick color</summary>
        [Description("Axis major div tick 3D ")]
        public static Color AxisMajorDivTick3DWpf = Color.FromArgb(200, 0, 0, 0);
        /// <summary>
        /// Alpha 200 with zero red, green and blue. The 2D major tick further down uses the same
        /// alpha with 255 in every channel.
        /// </summary>
        internal static Color AxisMajorDivTick3D = Color.FromArgb(200, 0, 0, 0);
        /// <summary>Axis title color</summary>
        [Description("Axis title color")]
        public static Color AxisTitleWpf = Colors.Orange;
        internal static Color AxisTitle = Colors.Orange;
        /// <summary>Polar units color</summary>
        [Description("Polar units color")]
        public static Color PolarAxisWpf = Colors.Sienna;
        internal static Color PolarAxis = Colors.Sienna;
        /// <summary>Polar axis units color</summary>
        [Description("Polar axis units color")]
        public static Color PolarAxisUnitsWpf = Colors.White;
        internal static Color PolarAxisUnits = Colors.White;
        /// <summary>Axis title shadow color</summary>
        [Description("Axis title shadow color")]
        public static Color AxisTitleShadowWpf = Color.FromArgb(120, 0, 0, 0);
        /// <summary>
        /// An alpha of 120 out of 255 makes this about 47% opaque, so the shadow tints what lies
        /// under it instead of covering it.
        /// </summary>
        internal static Color AxisTitleShadow = Color.FromArgb(120, 0, 0, 0);
        /// <summary>Legend box color</summary>
        [Description("Legend box color")]
        public static Color LegendBoxWpf = Color.FromArgb(180, 40, 40, 40);
        /// <summary>
        /// LegendBox and LegendBoxGradient share alpha 180, about 71% opacity. They differ only in
        /// their channels, 40 each versus 0 each.
        /// </summary>
        internal static Color LegendBox = Color.FromArgb(180, 40, 40, 40);
        /// <summary>Legend box gradient color</summary>
        [Description("Legend box gradient color")]
        public static Color LegendBoxGradientWpf = Color.FromArgb(180, 0, 0, 0);
        internal static Color LegendBoxGradient = Color.FromArgb(180, 0, 0, 0);
        /// <summary>Legend box shadow color</summary>
        [Description("Legend box shadow color")]
        public static Color LegendBoxShadowWpf = Color.FromArgb(140, 0, 0, 0);
        /// <summary>
        /// Alpha 140, about 55% opaque, which is lighter than the legend box body at 180.
        /// </summary>
        internal static Color LegendBoxShadow = Color.FromArgb(140, 0, 0, 0);
        /// <summary>Legend box checkbox border color</summary>
        [Description("Legend box checkbox border color")]
        public static Color LegendBoxCheckBoxWpf = Color.FromArgb(140, 255, 255, 255);
        /// <summary>
        /// Uses alpha 140 over full-intensity channels, the same opacity as the legend shadow
        /// above.
        /// </summary>
        internal static Color LegendBoxCheckBox = Color.FromArgb(140, 255, 255, 255);
        /// <summary>Legend box checkbox mark color</summary>
        [Description("Legend box checkbox mark color")]
        public static Color LegendBoxCheckMarkWpf = Colors.Khaki;
        internal static Color LegendBoxCheckMark = Colors.Khaki;
        /// <summary>Legend box border color</summary>
        [Description("Legend box border color")]
        public static Color LegendBoxBorderWpf = Color.FromArgb(40, 255, 255, 255);
        /// <summary>
        /// Alpha 40 out of 255 is about 16% opaque, the faintest of the legend box colors in this
        /// class.
        /// </summary>
        internal static Color LegendBoxBorder = Color.FromArgb(40, 255, 255, 255);
        /// <summary>Legend box text color</summary>
        [Description("Legend box text color")]
        public static Color LegendBoxTextWpf = Colors.White;
        internal static Color LegendBoxText = Colors.White;
        /// <summary>Legend box category text color</summary>
        [Description("Legend box category text color")]
        public static Color LegendBoxCategoryWpf = Colors.White;
        internal static Color LegendBoxCategory = Colors.White;
        /// <summary>Zoom rectangle border color</summary>
        [Description("Zoom rectangle border color")]
        public static Color ZoomRectangleWpf = Color.FromArgb(200, 255, 255, 255);
        /// <summary>
        /// Pairs an alpha-200 border with the alpha-30 fill just below. At about 12% opacity, the
        /// fill leaves what is under the zoom area visible while the border stays distinct.
        /// </summary>
        internal static Color ZoomRectangle = Color.FromArgb(200, 255, 255, 255);
        /// <summary>Zoom rectangle fill color</summary>
        [Description("Zoom rectangle fill color")]
        public static Color ZoomRectangleFillWpf = Color.FromArgb(30, 255, 165, 0);
        internal static Color ZoomRectangleFill = Color.FromArgb(30, 255, 165, 0);
        /// <summary>Title color</summary>
        [Description("Title color")]
        public static Color TitleWpf = Colors.OrangeRed;
        internal static Color Title = Colors.OrangeRed;
        /// <summary>Title shadow color</summary>
        [Description("Title shadow color")]
        public static Color TitleShadowWpf = Color.FromArgb(180, 0, 0, 0);
        /// <summary>
        /// Alpha 180 for the title shadow, compared with 120 for the axis title shadow above.
        /// </summary>
        internal static Color TitleShadow = Color.FromArgb(180, 0, 0, 0);
        /// <summary>Axis labels color</summary>
        [Description("Axis labels color")]
        public static Color AxisLabelsWpf = Colors.White;
        internal static Color AxisLabels = Colors.White;
        /// <summary>Background color</summary>
        [Description("Background color")]
        public static Color BackgroundWpf = Colors.Gray;
        internal static Color Background = Colors.Gray;
        /// <summary>Background gradient color</summary>
        [Description("Background gradient color")]
        public static Color BackgroundGradientWpf = Colors.Black;
        internal static Color BackgroundGradient = Colors.Black;
        /// <summary>Graph border color</summary>
        [Description("Graph border color")]
        public static Color GraphBorderWpf = Color.FromArgb(255, 128, 64, 0);
        internal static Color GraphBorder = Color.FromArgb(255, 128, 64, 0);
        /// <summary>Graph background color</summary>
        [Description("Graph background color")]
        public static Color GraphBackgroundWpf = Color.FromArgb(255, 64, 64, 64);
        /// <summary>
        /// The graph background and its gradient color are both fully opaque, unlike the
        /// translucent legend box colors.
        /// </summary>
        internal static Color GraphBackground = Color.FromArgb(255, 64, 64, 64);
        /// <summary>Graph background gradient color</summary>
        [Description("Graph background gradient color")]
        public static Color GraphBackgroundGradientWpf = Colors.Black;
        internal static Color GraphBackgroundGradient = Colors.Black;
        /// <summary>Axis major division tick color</summary>
        [Description("Axis major division tick color")]
        public static Color AxisMajorDivTickWpf = Color.FromArgb(200, 255, 255, 255);
        /// <summary>
        /// The 2D major tick uses alpha 200, the same as AxisMajorDivTick3D, but with 255 in every
        /// channel instead of 0.
        /// </summary>
        internal static Color AxisMajorDivTick = Color.FromArgb(200, 255, 255, 255);
        /// <summary>Bar series color</summary>
        [Description("Bar series color.")]
        public static Color BarsWpf = Color.FromArgb(180, Colors.Orange.R, Colors.Orange.G, Colors.Orange.B);
        /// <summary>
        /// Bars and BarsGradient both use alpha 180 over the channels of two different named
        /// colors. Each value is computed once when the class initializes, and reassigning Bars
        /// afterwards does not affect BarsWpf.
        /// </summary>
        internal static Color Bars = Color.FromArgb(180, Colors.Orange.R, Colors.Orange.G, Colors.Orange.B);
        /// <summary>Bar series gradient color</summary>
        [Description("Bar series gradient color")]
        public static Color BarsGradientWpf = Color.FromArgb(180, Colors.OrangeRed.R, Colors.OrangeRed.G, Colors.OrangeRed.B);
        internal static Color BarsGradient = Color.FromArgb(180, Colors.OrangeRed.R, Colors.OrangeRed.G, Colors.OrangeRed.B);
        /// <summary>Walls color</summary>
        [Description("Walls color")]
        public static Color WallsWpf = Colors.White;
        internal static Color Walls = Colors.White;
        /// <summary>Wall grid strip color 1</summary>
        [Description("Wall grid strip color 1")]
        public static Color WallGridStrip1Wpf = Color.FromArgb(255, 192, 255, 255);
        internal static Color WallGridStrip1 = Color.FromArgb(255, 192, 255, 255);
        /// <summary>Wall grid strip color 2</summary>
        [Description("Wall grid strip color 2")]
        public static Color WallGridStrip2Wpf = Colors.Silver;
        /// <summary>
        /// WallGridStrip2 and AxisGridStrips start with the same value but are separate fields.
        /// </summary>
        internal static Color WallGridStrip2 = Colors.Silver;
        /// <summary>Axis grid strips fill</summary>
        [Description("Axis grid strips fill")]
        public static Color AxisGridStripsWpf = Colors.Silver;
        internal static Color AxisGridStrips = Colors.Silver;
        /// <summary>Annotation border color</summary>
        [Description("Annotation border color")]
        public static Color AnnotationBorderWpf = Colors.Black;
        internal static Color AnnotationBorder = Colors.Black;
        /// <summary>Annotation arrow color</summary>
        [Description("Annotation arrow color")]
        public static Color AnnotationArrowWpf = Colors.Goldenrod;
        internal static Color AnnotationArrow = Colors.Goldenrod;
        /// <summary>Line series cursor color</summary>
        [Description("Line series cursor color")]
        public static Color LineSeriesCursorWpf = Color.FromArgb(120, Colors.Red.R, Colors.Red.G, Colors.Red.B);
        /// <summary>
        /// Alpha 120 out of 255, about 47% opaque, applied to red's channels.
        /// </summary>
        internal static Color LineSeriesCursor = Color.FromArgb(120, Colors.Red.R, Colors.Red.G, Colors.Red.B);
        /// <summary>Annotation fill color</summary>
        [Description("Annotation fill color")]
        public static Color AnnotFillWpf = Color.FromArgb(255, 255, 255, 192);
        internal static Color AnnotFill = Color.FromArgb(255, 255, 255, 192);
        /// <summary>Annotation gradient fill color</summary>
        [Description("Annotation gradient fill color")]
        public static Color AnnotFillGradientWpf = Color.FromArgb(255, 255, 128, 0);
        internal static Color AnnotFillGradient = Color.FromArgb(255, 255, 128, 0);
        /// <summary>Annotation text color</summary>
        [Description("Annotation text color")]
        public static Color AnnottextWpf = Color.FromArgb(255, 0, 0, 0);
        internal static Color Annottext = Color.FromArgb(255, 0, 0, 0);
        /// <summary>LegendBox value labels color</summary>
        [Description("LegendBox value labels color")]
        public static Color LegendBoxValueLabelsWpf = Color.FromArgb(255, 255, 255, 255);
        /// <summary>
        /// Value labels and units start with the same opaque value but are stored separately.
        /// </summary>
        internal static Color LegendBoxValueLabels = Color.FromArgb(255, 255, 255, 255);
        /// <summary>LegendBox Units Color</summary>
        [Description("LegendBox Units Color")]
        public static Color LegendBoxUnitsWpf = Color.FromArgb(255, 255, 255, 255);
        internal static Color LegendBoxUnits = Color.FromArgb(255, 255, 255, 255);
        /// <summary>Map item title</summary>
        [Description("Map item title")]
        public static System.Windows.Media.Color MapItemTitle = System.Windows.Media.Colors.Black;
        
        //External_WPF
        public static Color DataCursorBorderWpf = DataCursorBorder;
        /// <summary>
        /// Copies DataCursorTableBorder once, at class initialization. Because static initializers
        /// run in declaration order, the source fields near the top must stay above this block, or
        /// these fields would receive default(Color). Because Color is a struct, later assignments
        /// to either field do not reach the other.
        /// </summary>
        public static Color DataCursorTableBorderWpf = DataCursorTableBorder;
        /// <summary>
        /// Copied from DataCursorTableBack, with the same declaration-order dependency.
        /// </summary>
        public static Color DataCursorTableBackWpf = DataCursorTableBack;
        /// <summary>
        /// Initialized from DataCursorFill2, not DataCursorFill1, so it starts as alpha 200 over
        /// light gray's channels.
        /// </summary>
        public static Color DataCursorFill1Wpf = DataCursorFill2;
        /// <summary>
        /// Takes the opaque green held by DataCursorFill3.
        /// </summary>
        public static Color DataCursorFill2Wpf = DataCursorFill3;
        /// <summary>
        /// Takes the turquoise held by DataCursorLabelFill1.
        /// </summary>
        public static Color DataCursorFill3Wpf = DataCursorLabelFill1;
        /// <summary>
        /// Takes the alpha-200 turquoise held by DataCursorLabelFill2.
        /// </summary>
        public static Color DataCursorLabelFill1Wpf = DataCursorLabelFill2;
        //External_WPF
        internal static readonly LccColor ScrollBar_BackgroundFill_Color = LccColor.FromArgb(150, LccColor.White);
        /// <summary>
        /// These ColorRD fields are readonly, so unlike the WPF color fields above they cannot be
        /// reassigned after the type initializes. The WPF conversions further down read them, so
        /// they must stay declared first.
        /// </summary>
        internal static readonly LccColor ScrollBar_BackgroundFill_GradientColor = LccColor.FromArgb(150, LccColor.Orange);
        /// <summary>
        /// Blend runs during static initialization. If it throws, the type initializer fails, and
        /// every later use of DefaultColors throws TypeInitializationException.
        /// </summary>
        internal static readonly LccColor ScrollBar_Border_Color1 = LccColor.Orange.Blend(LccColor.Black, 70d);
        /// <summary>
        /// Uses the same expression as ScrollBar_Border_Color1, so the two border colors start out
        /// equal.
        /// </summary>
        internal static readonly LccColor ScrollBar_Border_Color2 = LccColor.Orange.Blend(LccColor.Black, 70d);
        internal static readonly LccColor ScrollBar_ButtonOptions_BorderColor = LccColor.FromArgb(200, LccColor.Black);
        /// <summary>
        /// Uses a three-argument FromArgb overload, unlike the alpha-and-color form used on the
        /// lines above.
        /// </summary>
        internal static readonly LccColor ScrollBar_ButtonOptions_Color1 = LccColor.FromArgb(240, 240, 240);
        internal static readonly LccColor ScrollBar_ButtonOptions_Color2 = LccColor.FromArgb(100, 100, 100);
        internal static readonly LccColor ScrollBar_ButtonOptions_Icon_BorderColor = LccColor.FromArgb(128, LccColor.Black);
        internal static readonly LccColor ScrollBar_ButtonOptions_Icon_Color1 = LccColor.FromArgb(200, LccColor.Orange);
        internal static readonly LccColor ScrollBar_ButtonOptions_Icon_Color2 = LccColor.FromArgb(200, LccColor.Black);
        internal static readonly LccColor ScrollBar_ScrollThumbOptions_BorderColor = LccColor.FromArgb(200, LccColor.Black);
        internal static readonly LccColor ScrollBar_ScrollThumbOptions_Color1 = LccColor.FromArgb(240, 240, 240);
        internal static readonly LccColor ScrollBar_ScrollThumbOptions_Color2 = LccColor.FromArgb(100, 100, 100);
        /// <summary>
        /// Converts the ColorRD value to a WPF Color by passing its A, R, G and B channels in
        /// FromArgb's alpha-first order. The source must be declared above, because static
        /// initializers run from top to bottom.
        /// </summary>
        public static readonly Color ScrollBar_BackgroundFill_ColorWPF = Color.FromArgb(ScrollBar_BackgroundFill_Color.A, ScrollBar_BackgroundFill_Color.R, ScrollBar_BackgroundFill_Color.G, ScrollBar_BackgroundFill_Color.B);
        public static readonly Color ScrollBar_BackgroundFill_GradientColorWPF = Color.FromArgb(ScrollBar_BackgroundFill_GradientColor.A, ScrollBar_BackgroundFill_GradientColor.R, ScrollBar_BackgroundFill_GradientColor.G, ScrollBar_BackgroundFill_GradientColor.B);
        /// <summary>
        /// Reads ScrollBar_Border_Color1 after Blend has produced it, and keeps whatever alpha
        /// Blend returned.
        /// </summary>
        public static readonly Color ScrollBar_Border_Color1WPF = Color.FromArgb(ScrollBar_Border_Color1.A, ScrollBar_Border_Color1.R, ScrollBar_Border_Color1.G, ScrollBar_Border_Color1.B);
        public static readonly Color ScrollBar_Border_Color2WPF = Color.FromArgb(ScrollBar_Border_Color2.A, ScrollBar_Border_Color2.R, ScrollBar_Border_Color2.G, ScrollBar_Border_Color2.B);
        /// <summary>
        /// The alpha is copied along with the channels, so any transparency set on the ColorRD
        /// source carries over into the WPF color.
        /// </summary>
        public static readonly Color ScrollBar_ButtonOptions_BorderColorWPF = Color.FromArgb(ScrollBar_ButtonOptions_BorderColor.A, ScrollBar_ButtonOptions_BorderColor.R, ScrollBar_ButtonOptions_BorderColor.G, ScrollBar_ButtonOptions_BorderColor.B);
        public static readonly Color ScrollBar_ButtonOptions_Color1WPF = Color.FromArgb(ScrollBar_ButtonOptions_Color1.A, ScrollBar_ButtonOptions_Color1.R, ScrollBar_ButtonOptions_Color1.G, ScrollBar_ButtonOptions_Color1.B);
        public static readonly Color ScrollBar_ButtonOptions_Color2WPF = Color.FromArgb(ScrollBar_ButtonOptions_Color2.A, ScrollBar_ButtonOptions_Color2.R, ScrollBar_ButtonOptions_Color2.G, ScrollBar_ButtonOptions_Color2.B);
        public static readonly Color ScrollBar_ButtonOptions_Icon_BorderColorWPF = Color.FromArgb(ScrollBar_ButtonOptions_Icon_BorderColor.A, ScrollBar_ButtonOptions_Icon_BorderColor.R, ScrollBar_ButtonOptions_Icon_BorderColor.G, ScrollBar_ButtonOptions_Icon_BorderColor.B);
        /// <summary>
        /// Converts the icon color, keeping the alpha the ColorRD value holds.
        /// </summary>
        public static readonly Color ScrollBar_ButtonOptions_Icon_Color1WPF = Color.FromArgb(ScrollBar_ButtonOptions_Icon_Color1.A, ScrollBar_ButtonOptions_Icon_Color1.R, ScrollBar_ButtonOptions_Icon_Color1.G, ScrollBar_ButtonOptions_Icon_Color1.B);
        public static readonly Color ScrollBar_ButtonOptions_Icon_Color2WPF = Color.FromArgb(ScrollBar_ButtonOptions_Icon_Color2.A, ScrollBar_ButtonOptions_Icon_Color2.R, ScrollBar_ButtonOptions_Icon_Color2.G, ScrollBar_ButtonOptions_Icon_Color2.B);
        /// <summary>
        /// The thumb border, Color1 and Color2 are built with the same arguments as the button
        /// colors. Their WPF copies therefore start equal, but they are separate fields.
        /// </summary>
        public static readonly Color ScrollBar_ScrollThumbOptions_BorderColorWPF = Color.FromArgb(ScrollBar_ScrollThumbOptions_BorderColor.A, ScrollBar_ScrollThumbOptions_BorderColor.R, ScrollBar_ScrollThumbOptions_BorderColor.G, ScrollBar_ScrollThumbOptions_BorderColor.B);
        public static readonly Color ScrollBar_ScrollThumbOptions_Color1WPF = Color.FromArgb(ScrollBar_ScrollThumbOptions_Color1.A, ScrollBar_ScrollThumbOptions_Color1.R, ScrollBar_ScrollThumbOptions_Color1.G, ScrollBar_ScrollThumbOptions_Color1.B);
        /// <summary>
        /// The last converted field. Like all the scroll bar conversions, it is a public static
        /// readonly field, so unlike the Wpf color fields above it cannot be reassigned after
        /// initialization.
        /// </summary>
        public static readonly Color ScrollBar_ScrollThumbOptions_Color2WPF = Color.FromArgb(ScrollBar_ScrollThumbOptions_Color2.A, ScrollBar_ScrollThumbOptions_Color2.R, ScrollBar_ScrollThumbOptions_Color2.G, ScrollBar_ScrollThumbOptions_Color2.B);
    }
}

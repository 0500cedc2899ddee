/*
 * Holds the color settings of a chart theme and derives series and palette colors from them. The
 * constructor fills in a dark default look. MasterHueDeg, ColorSaturation and ColorStrength define
 * a master color, and SliceHueStep spaces successive series around the hue circle. The three
 * Create methods each build an array of count colors: plain hue steps, hue steps passed through a
 * gradient, or hues mapped by GetPaletteColor through the customPaletteSteps ring and tinted
 * toward the master color. Blend and FromRgb supply the shared channel arithmetic, and
 * Wall3DColors groups default 3D wall colors.
 */
namespace ElvaRo.WinForms.Charting
{
    using System;
    using System.Drawing;
    using System.ComponentModel;
    using ElvaRo.RenderingDefinitions;

    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [Description("ThemeBasics class.")]
    public class ThemeBasics : ChartNode, IDisposable
    {
        /// <summary>
        /// Backing store of customPaletteSteps. Writing through the property also marks
        /// CustomPaletteStepsSet.
        /// </summary>
        internal ColorList _customPaletteSteps;

        /// <summary>
        /// Values are set through the properties, so assigning customPaletteSteps here sets
        /// CustomPaletteStepsSet to true. It is reset to false at the end so the default steps do
        /// not count as a user choice.
        /// </summary>
        public ThemeBasics()
        {
            CustomDynamicBackgroundImage = null;
            DynamicBackgroundLayout = BitmapFillLayout.Tile;

            MultiColorAxis = true;
            MultiColorSeries = true;

            View3DWallsColoring = new Wall3DColors();

            DynamicBackgroundImage = DynamicBackgroundImage.BrickWall;
            DynamicBackgroundFillStyle = RectFillStyle.ColorOverBitmap;

            SliceHueStep = 23;
            AlphaLevel = 127;
            this.BorderColor = FromRgb(127, 127, 127);
            this.MarkerSingleColor = FromRgb(30, 255, 30);
            // Alpha 0.18 becomes (byte)(0.18 * 255) = (byte)45.9 = 45, because FromRgb truncates.
            this.GridColor = FromRgb(200, 200, 200, 0.18);
            ColorStrength = 1f;
            this.SectorSingleColor = ChartTools.ColorHSVA(80f, 1, 1, 0.5f);
            AxisColor = FromRgb(254, 231, 21);
            ColorSaturation = 1f;
            this.ZoomRectcolor = FromRgb(255, 255, 255);
            ForceLabelsWhite = false;
            this.ColorToGradient = FromRgb(100, 100, 100);
            GradientStrength = 35;
            this.BackgroundColor = FromRgb(0, 0, 0, 209d / 255);
            this.BackgroundGradientColor = FromRgb(0, 0, 0, 180d / 255);
            this.GraphBackgroundColor = FromRgb(20, 20, 20, 209d / 255);
            this.GraphBackgroundGradientColor = FromRgb(0, 0, 0, 209d / 255);
            this.LegendFillColor = FromRgb(80, 80, 80, 130d / 255);
            this.LegendFillGradientColor = FromRgb(30, 30, 30, 130d / 255);

            // Ten steps above MinValue 0, with MaxValue bounds rising from 1 to 100 and a
            // different hue for each step.
            CustomPalette = new ValueRangePalette
            {
                MinValue = 0,
                Steps = new PaletteStepList
                {
                    new PaletteStep { MaxValue = 1, Color = ChartTools.ColorHSVA(283, 1, 1, 1) },
                    new PaletteStep { MaxValue = 20, Color = ChartTools.ColorHSVA(253, 1, 1, 1) },
                    new PaletteStep { MaxValue = 30, Color = ChartTools.ColorHSVA(219, 1, 1, 1) },
                    new PaletteStep { MaxValue = 40, Color = ChartTools.ColorHSVA(181, 1, 1, 1) },
                    new PaletteStep { MaxValue = 50, Color = ChartTools.ColorHSVA(130, 1, 1, 1) },
                    new PaletteStep { MaxValue = 60, Color = ChartTools.ColorHSVA(77, 1, 1, 1) },
                    new PaletteStep { MaxValue = 70, Color = ChartTools.ColorHSVA(43, 1, 1, 1) },
                    new PaletteStep { MaxValue = 80, Color = ChartTools.ColorHSVA(9, 1, 1, 1) },
                    new PaletteStep { MaxValue = 90, Color = ChartTools.ColorHSVA(353, 1, 1, 1) },
                    new PaletteStep { MaxValue = 100, Color = ChartTools.ColorHSVA(326, 1, 1, 1) }
                }
            };

            this.MasterHueDeg = 30;
            this.AxisTitleColor = FromRgb(254, 231, 21);
            this.AxisLabelColor = FromRgb(254, 231, 21);
            this.ChartTitleColor = FromRgb(255, 165, 0);
            this.LegendTextColor = Blend(FromRgb(255, 255, 255), ChartTools.ColorHSVA(0, 1, 1, 1), 0.3);
            this.AnnotationBorderColor = Blend(FromRgb(0, 0, 0), ChartTools.ColorHSVA(0, 1, 1, 1), 0.5);
            this.ScrollBarBackgroundFillColor = Blend(FromRgb(0, 0, 0), ChartTools.ColorHSVA(45, 1, 1, 1), 0.5);
            this.ScrollBarFrontFillColor = Blend(FromRgb(0, 0, 0), ChartTools.ColorHSVA(330, 1, 1, 1), 0.5);
            // darkLightBlendColor defaults to opaque white, so GetPaletteColor lifts the master
            // color 20 percent toward white before mixing in the palette.
            this.AnnotationTextColor = FromRgb(255, 255, 255); darkLightBlendColor = FromRgb(255, 255, 255, 1d);
            customPaletteSteps =
                new ColorList { ChartTools.ColorHSVA(-10, 1, 1, 1), ChartTools.ColorHSVA(45, 0f, 1, 1), ChartTools.ColorHSVA(-45, 1, 1, 1) };
            CustomPaletteStepsSet = false;
            DataCursorResultTableTextColor = ChartTools.ConvertFromString(global::gtbbp.ljpln(1942));
        }

        public double MasterHueDeg { get; set; }

        /// <summary> Sets or returns hue difference between series. </summary>
        public int SliceHueStep { get; set; }

        /// <summary> Color strength of the theme. </summary>
        public double ColorStrength { get; set; }

        /// <summary> Color saturation of the theme. </summary>
        public double ColorSaturation { get; set; }

        /// <summary> If 'false', all axis titles and labels are shown in same color.   </summary>
        public bool MultiColorAxis { get; set; }

        /// <summary> If 'false', all series have same master color.     </summary>
        public bool MultiColorSeries { get; set; }

        /// <summary> Color of the single sector.        </summary>
        public Color SectorSingleColor { get; set; }

        public int AlphaLevel { get; set; }

        /// <summary>
        /// Recomputed on each read from the current hue, saturation and strength, at full alpha.
        /// </summary>
        public Color masterColor => ChartTools.ColorHSVA(this.MasterHueDeg, this.ColorSaturation, this.ColorStrength, 1);

        public Color darkLightBlendColor { get; set; }

        /// <summary>
        /// Setting this, even to null or to the same list, marks CustomPaletteStepsSet true.
        /// GetPaletteColor reads index 0 of this list, so it relies on at least one entry.
        /// </summary>
        public ColorList customPaletteSteps
        {
            get => _customPaletteSteps;

            set
            {
                _customPaletteSteps = value;
                CustomPaletteStepsSet = true;
            }
        }

        internal bool CustomPaletteStepsSet { get; set; }

        public BitmapFillLayout DynamicBackgroundLayout { get;set;}

        public Image CustomDynamicBackgroundImage{ get;set;}

        public Color GridColor { get; set; }

        public bool ForceLabelsWhite { get; set; }

        public Color ZoomRectcolor { get; set; }

        public Color ColorToGradient { get; set; }

        public double GradientStrength { get; set; }

        public Color BorderColor { get; set; }

        public Color BackgroundColor { get; set; }

        public Color BackgroundGradientColor { get; set; }

        public Color GraphBackgroundColor { get; set; }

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
        /// These public fields and m_colorTheme are excluded from serialization, and no
        /// deserialization callback here restores them. A deserialized theme therefore has them at
        /// their default values.
        /// </summary>
        [NonSerialized]
        public DynamicBackgroundImage DynamicBackgroundImage;

        [NonSerialized]
        public RectFillStyle DynamicBackgroundFillStyle;

        [NonSerialized]
        public Wall3DColors View3DWallsColoring;

        [NonSerialized]
        public ValueRangePalette CustomPalette;

        [NonSerialized]
        internal ColorTheme m_colorTheme;

        /// <summary>
        /// The theme these settings belong to (the chart's built-in themes in LanneRen.cs set it in their
        /// initializers); it is the stored m_colorTheme.
        /// </summary>
        public ColorTheme Theme { get { return m_colorTheme; } set { m_colorTheme = value; } }

        /// <summary>
        /// Disposes the palette. The custom background image reference is only dropped, not
        /// disposed.
        /// </summary>
        public void Dispose()
        {
            if(CustomPalette != null)
            {
                CustomPalette.Dispose();
            }
            CustomPalette = null;
            CustomDynamicBackgroundImage = null;
        }

        /// <summary>
        /// alpha is a fraction expected in 0..1, multiplied by 255 and truncated to a byte.
        /// </summary>
        internal static Color FromRgb(byte red, byte green, byte blue, double alpha = 1d) => Color.FromArgb((byte)(alpha * 255), red, green, blue);

        /// <summary>
        /// Keeps alpha and mirrors each color channel, so R 200 becomes 55.
        /// </summary>
        public static Color Invert(Color color) => Color.FromArgb(color.A, (byte)(255 - color.R), (byte)(255 - color.G), (byte)(255 - color.B));

        internal ColorRD WithAlpha(ColorRD color, int alpha) => new ColorRD((byte)alpha, color.R, color.G, color.B);

        /// <summary>
        /// Like Invert, but replaces alpha with the given value, which should lie in 0..255 since
        /// it is cast to a byte.
        /// </summary>
        internal static ColorRD InvertWithAlpha(ColorRD color, int alpha) => new ColorRD((byte)alpha, (byte)(255 - color.R), (byte)(255 - color.G), (byte)(255 - color.B));

        internal Color WithAlpha(Color color, int alpha) => Color.FromArgb((byte)alpha, color.R, color.G, color.B);

        /// <summary>
        /// Maps a series index to a hue, then places that hue on a ring formed by
        /// customPaletteSteps and split into equal arcs of 360 / count degrees. The colors at the
        /// two ends of the arc are blended by the hue's position inside it. The result moves 60
        /// percent from the master color (lightened 20 percent toward darkLightBlendColor) toward
        /// that palette color. Only the theme argument's settings are read. Example with the three
        /// default steps and SliceHueStep 23: index 6 gives hue 138, arc width 120, lowerIndex 1,
        /// upperIndex 2 and fraction 18 / 120 = 0.15.
        /// </summary>
        internal Color GetPaletteColor(int index, double hueOffset, ThemeBasics theme)
        {
            double hue = index * theme.SliceHueStep + hueOffset,
                turns = 0;
            // Negative hues are lifted by whole turns before the modulo, because C# % keeps the
            // sign. Hue -50 gives turns 1 + |floor(-0.139)| = 2, so -50 + 720 = 670, and 670 % 360
            // = 310.
            if (hue < 0)
            {
                turns = 1 + Math.Abs(Math.Floor(hue / 360));
                hue += turns * 360;
            }
            hue %= 360;
            int stepCount = theme.customPaletteSteps.Count;
            int lowerIndex = (int)Math.Floor(
                (hue % 360) / (360.0 / stepCount)
            ),
                upperIndex = lowerIndex + 1;
            // The last arc blends back to the first step, closing the ring. With three steps, hue
            // 310 lies in arc 2 and blends step 2 toward step 0 by 70 / 120.
            if (upperIndex >= stepCount) upperIndex = 0;
            double fraction = (hue % (360.0 / stepCount)) / (360.0 / stepCount);
            Color paletteColor = Blend(theme.customPaletteSteps[lowerIndex], theme.customPaletteSteps[upperIndex], fraction),
                result = Blend(Blend(theme.masterColor, theme.darkLightBlendColor, 0.2), paletteColor, 0.6);
            return result;
        }

        /// <summary>
        /// Linearly interpolates each channel, including alpha, and truncates to a byte. An amount
        /// outside 0..1 returns the nearer end. Example: R from 0 to 255 at amount 0.3 gives 76.5,
        /// stored as 76.
        /// </summary>
        internal static Color Blend(Color from, Color to, double amount)
        {
            if (amount < 0) return (from);
            if (amount > 1) return (to);
            Color color = Color.FromArgb((byte)(from.A + amount * (to.A - from.A)), (byte)(from.R + amount * (to.R - from.R)), (byte)(from.G + amount * (to.G - from.G)), (byte)(from.B + amount * (to.B - from.B)));
            return color;
        }

        /// <summary>
        /// Series i gets hue MasterHueDeg + i * SliceHueStep, which ChartTools.CalcGradient then
        /// combines with gradientColor using the fixed value 30. A count of 0 gives an empty array.
        /// </summary>
        internal Color[] CreateGradientColors(ThemeBasics theme, int count, ColorRD gradientColor)
        {
            Color[] colors = new Color[count];
            for (int i=0; i < count; i++)
            {
                colors[i] = ChartTools.CalcGradient(ChartTools.ColorHSVA(theme.MasterHueDeg + theme.SliceHueStep * (double)i, theme.ColorSaturation, theme.ColorStrength, 1), gradientColor.ToColor(), 30);
            }
            return colors;
        }

        /// <summary>
        /// Uses index i with no hue offset, so with the default SliceHueStep 23 the series fall 23
        /// degrees apart on the palette ring.
        /// </summary>
        internal Color[] CreatePaletteColors(ThemeBasics theme, int count)
        {
            Color[] colors = new Color[count];
            for (int i=0; i < count; i++)
            {
                colors[i] = theme.GetPaletteColor(i, 0, theme);
            }
            return colors;
        }

        /// <summary>
        /// Uses the same hue progression as CreateGradientColors, shifted by 20 degrees. With the
        /// defaults MasterHueDeg 30 and SliceHueStep 23 the hues are 50, 73, 96 and so on, passed
        /// on without wrapping at 360.
        /// </summary>
        internal Color[] CreateHueColors(ThemeBasics theme, int count)
        {
            Color[] colors = new Color[count];
            for (int i = 0; i < count; i++)
            {
                colors[i] = ChartTools.ColorHSVA(theme.MasterHueDeg + theme.SliceHueStep * (double)i + 20, theme.ColorSaturation, theme.ColorStrength, 1);
            }
            return colors;
        }
    }

    /// <summary>
    /// Serializable set of 3D wall colors: two translucent grays with alpha 0xE2 for grid strips,
    /// plus material colors and a specular power, all given in the constructor.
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
            GridStrip1 = Color.FromArgb(0xE2, 80, 80, 80);
            GridStrip2 = Color.FromArgb(0xE2, 30, 30, 30);
            Ambient = Color.FromArgb(255, 0, 0, 0);
            Emissive = Color.FromArgb(255, 0, 0, 0);
            Specular = Color.FromArgb(255, 169, 169, 169);
            Diffuse = Color.FromArgb(255, 220, 220, 220);
            SpecularPower = 5f;
        }
    }
}

/*
 * Holds the colour settings of a chart theme and turns them into colours for series, slices and
 * chart parts. The constructor fills in every default, and its order matters: the custom palette
 * steps are assigned before the change flag is cleared. The list methods step a hue from
 * MasterHueDeg by SliceHueStep for each index. CalcPaletteColor instead interpolates around a
 * colour wheel built from customPaletteSteps and then blends the result with masterColor, using
 * CalcGradientLin for every blend. Wall3DColors supplies default material colours for 3D walls,
 * and Dispose releases the custom value-range palette.
 */
using System;
using ElvaRo.RenderingDefinitions;
using System.Windows.Interop;
using System.Windows;
using System.Windows.Media.Imaging;
using System.ComponentModel;
using System.Windows.Media;

namespace ElvaRo.WPF.Charting
{
    #region ThemeBasics

    [Serializable]
    [Description("ThemeBasics class.")]
    public class ThemeBasics : ChartNode, IDisposable
    {
        #region Declarations

        // colors etc
        public double MasterHueDeg { get; set; }
        public int SliceHueStep { get; set; }
        public double ColorStrength { get; set; } //brightness
        public double ColorSaturation { get; set; }
        public bool MultiColorAxis { get; set; }
        public bool MultiColorSeries { get; set; }
        public Color SectorSingleColor { get; set; }
        public int AlphaLevel { get; set; }
        /// <summary>
        /// Recomputed on every read from MasterHueDeg, ColorSaturation and ColorStrength with full
        /// alpha, so changing any of those three changes this colour at once.
        /// </summary>
        public Color masterColor { get { return ChartTools.ColorHSVA(MasterHueDeg, ColorSaturation, ColorStrength, 1); } }
        public Color darkLightBlendColor { get; set; }

        internal ColorList _customPaletteSteps;
        /// <summary>
        /// Assigning a new list raises CustomPaletteStepsChanged. Changing items inside the
        /// existing list does not, because only the setter sets the flag.
        /// </summary>
        public ColorList customPaletteSteps { get { return _customPaletteSteps; } set { _customPaletteSteps = value; CustomPaletteStepsChanged = true; } } //colors used for palettes

        private bool al;
        /// <summary>
        /// Stays raised until code sets it back to false. The constructor clears it right after its
        /// own assignment of the palette steps.
        /// </summary>
        internal bool CustomPaletteStepsChanged
        {
            set { al = value; }
            get { return al; }
        }
        public BitmapFillLayout DynamicBackgroundLayout { get; set; }
        /// <summary>
        /// Fields marked NonSerialized are left out of the serialized form, so a deserialized
        /// instance does not carry them.
        /// </summary>
        [NonSerialized()]
        public DynamicBackgroundImage DynamicBackgroundImage;
        public BitmapFrame CustomDynamicBackgroundImage { get; set; }
        [NonSerialized()]
        public RectFillStyle DynamicBackgroundFillStyle;
        [NonSerialized()]
        public Wall3DColors View3DWallsColoring;
        [NonSerialized()]
        public ValueRangePalette CustomPalette;
        [NonSerialized()]
        internal ColorTheme colorTheme;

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

        #endregion

        #region Constructor

		public ThemeBasics()
		{
            CustomDynamicBackgroundImage = null;
            DynamicBackgroundLayout = BitmapFillLayout.Tile;

            MultiColorAxis = true;
            MultiColorSeries = true;

            // Created here because the field is not serialized. This gives each new theme its own
            // wall colouring.
            View3DWallsColoring = new Wall3DColors();
            DynamicBackgroundImage = DynamicBackgroundImage.BrickWall;
            DynamicBackgroundFillStyle = RectFillStyle.ColorOverBitmap;

            SliceHueStep = 23;
            AlphaLevel = 127;

            BorderColor = ColorRGBA(127, 127, 127);
            MarkerSingleColor = ColorRGBA(30, 255, 30);

            GridColor = ColorRGBA(200, 200, 200, 0.18);
            ColorStrength = 1;
            SectorSingleColor = ChartTools.ColorHSVA(80, 1, 1, 0.5);
            AxisColor = ColorRGBA(254, 231, 21);
            ColorSaturation = 1;

            ZoomRectcolor = ColorRGBA(255, 255, 255);
            ForceLabelsWhite = false;

            ColorToGradient = ColorRGBA(100, 100, 100);
            GradientStrength = 35;

            BackgroundColor = ColorRGBA(0, 0, 0, 0.8196078431372549);
            BackgroundGradientColor = ColorRGBA(0, 0, 0, 0.7058823529411765);

            GraphBackgroundColor = ColorRGBA(20, 20, 20, 0.8196078431372549);
            GraphBackgroundGradientColor = ColorRGBA(0, 0, 0, 0.8196078431372549);
            LegendFillColor = ColorRGBA(80, 80, 80, 130d / 255);
            LegendFillGradientColor = ColorRGBA(30, 30, 30, 130d / 255);
            // Ten value bands starting at MinValue 0, each ending at a rising MaxValue from 1 up
            // to 100. Dispose disposes this palette.
            CustomPalette = new ValueRangePalette { MinValue = 0, Steps = new PaletteStepList {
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

            MasterHueDeg = 30;
            AxisTitleColor = ColorRGBA(254, 231, 21);
            AxisLabelColor = ColorRGBA(254, 231, 21);
            ChartTitleColor = ColorRGBA(255, 165, 0);

            // Each of these four colours is CalcGradientLin between a grey or white base and a
            // ChartTools.ColorHSVA colour. A position of 0.5 lands each channel halfway between
            // the two, truncated.
            LegendTextColor = CalcGradientLin(ColorRGBA(255, 255, 255), ChartTools.ColorHSVA(0, 1, 1, 1), 0.3);
            AnnotationBorderColor = CalcGradientLin(ColorRGBA(0, 0, 0), ChartTools.ColorHSVA(0, 1, 1, 1), 0.5); 
            ScrollBarBackgroundFillColor = CalcGradientLin(ColorRGBA(0, 0, 0), ChartTools.ColorHSVA(45, 1, 1, 1), 0.5);
            ScrollBarFrontFillColor = CalcGradientLin(ColorRGBA(0, 0, 0), ChartTools.ColorHSVA(330, 1, 1, 1), 0.5); 

            AnnotationTextColor = ColorRGBA(255, 255, 255);


            darkLightBlendColor = ColorRGBA(255, 255, 255, 1);
            // Three wheel stops read by CalcPaletteColor. Going through the property setter raises
            // CustomPaletteStepsChanged, which is why the next line clears it.
            customPaletteSteps = new ColorList { ChartTools.ColorHSVA(-10, 1, 1, 1), ChartTools.ColorHSVA(45, 0, 1, 1), ChartTools.ColorHSVA(-45, 1, 1, 1) };
            CustomPaletteStepsChanged = false;

            DataCursorResultTableTextColor = ChartTools.ConvertFromString("#FF010101");
		}

		#endregion

        #region Functions

        /// <summary>
        /// Disposes the custom palette and drops the references. A second call finds CustomPalette
        /// null and only reassigns nulls.
        /// </summary>
        public void Dispose()
        {
            if (CustomPalette != null) CustomPalette.Dispose();
            CustomPalette = null;
            CustomDynamicBackgroundImage = null;
        }

        /// <summary>
        /// Alpha is a fraction that is multiplied by 255 and truncated. For example, 0.18 gives
        /// 45.9, which becomes 45, and the default of 1 gives 255.
        /// </summary>
        internal static Color ColorRGBA(byte red, byte green, byte blue, double alpha = 1)
        {
            return Color.FromArgb((byte)(alpha * 255), red, green, blue);
        }

        /// <summary>
        /// Each colour channel is mirrored while alpha is kept. For example, (10, 200, 255) becomes
        /// (245, 55, 0).
        /// </summary>
        public static Color Invert(Color color)
        {
            return Color.FromArgb(color.A, (byte)(255 - color.R), (byte)(255 - color.G), (byte)(255 - color.B));
        }

        /// <summary>
        /// The given alpha replaces the colour's own alpha. It is cast to a byte, so callers are
        /// expected to pass 0 to 255.
        /// </summary>
        internal ColorRD ColorWithAlpha(ColorRD color, int alpha)
        {
            return new ColorRD((byte)alpha, color.R, color.G, color.B);
        }

        internal static ColorRD InvertWithAlpha(ColorRD color, int alpha)
        {
            return new ColorRD((byte)alpha, (byte)(255 - color.R), (byte)(255 - color.G), (byte)(255 - color.B));
        }

        internal Color ColorWithAlpha(Color color, int alpha)
        {
            return Color.FromArgb((byte)alpha, color.R, color.G, color.B);
        }

        /// <summary>
        /// Reads its settings from the theme argument, not from this instance. The hue is index
        /// times SliceHueStep plus hueOffset, folded into 0 to 360. The wheel is cut into one equal
        /// sector per palette step, and the colour is interpolated between a sector's step and the
        /// next one. For example, with three steps and index 2, a step of 23 and an offset of 0,
        /// the hue is 46. That gives sector 0, next step 1 and position 46/120, about 0.38.
        /// </summary>
        internal Color CalcPaletteColor(int index, double hueOffset, ThemeBasics theme)
        {
            double hue = index * theme.SliceHueStep + hueOffset;
            double turns = 0;
            // Negative hues gain enough full turns to become positive before the modulo. For
            // example, -30 gives turns = 1 + 1 = 2, so the hue becomes 690 and then 330.
            if (hue < 0)
            {
                turns = 1 + Math.Abs(Math.Floor(hue / 360));
                hue += turns * 360;
            }
            hue %= 360;

            int count = theme.customPaletteSteps.Count;
            double sector = 360d / count;
            int first = (int)Math.Floor(hue % 360 / sector);
            // Keeps the index inside the list if floating-point division lands exactly on the
            // count.
            if (first >= count) first = count - 1;
            int second = first + 1;
            // The last sector blends back into the first step, closing the wheel.
            if (second >= count) second = 0;
            double position = hue % sector / sector;

            Color paletteColor = CalcGradientLin(theme.customPaletteSteps[first], theme.customPaletteSteps[second], position);
            // The master colour is first moved 20% toward darkLightBlendColor. That result is then
            // moved 60% toward the palette colour, so the palette colour dominates.
            return CalcGradientLin(CalcGradientLin(theme.masterColor, theme.darkLightBlendColor, 0.2), paletteColor, 0.6);
        }

        /// <summary>
        /// Positions below 0 or above 1 return an end colour unchanged. Otherwise each channel,
        /// alpha included, is interpolated linearly and truncated. For example, a red channel going
        /// from 0 to 255 at 0.3 gives 76.5, which becomes 76.
        /// </summary>
        internal static Color CalcGradientLin(Color from, Color to, double position)
        {
            if (position < 0) return from;
            if (position > 1) return to;
            return Color.FromArgb(
                (byte)(from.A + position * (to.A - from.A)),
                (byte)(from.R + position * (to.R - from.R)),
                (byte)(from.G + position * (to.G - from.G)),
                (byte)(from.B + position * (to.B - from.B)));
        }

        /// <summary>
        /// Hues run MasterHueDeg, then plus SliceHueStep for each index. With the defaults that is
        /// 30, 53, 76 and so on. Each hue is passed to ChartTools.CalcGradient with gradientColor,
        /// explicitly converted from ColorRD, and the fixed amount 30.
        /// </summary>
        internal Color[] GetGradientColors(ThemeBasics theme, int count, ColorRD gradientColor)
        {
            Color[] colors = new Color[count];
            for (int i = 0; i < count; i++)
            {
                colors[i] = ChartTools.CalcGradient(ChartTools.ColorHSVA(theme.MasterHueDeg + theme.SliceHueStep * i, theme.ColorSaturation, theme.ColorStrength, 1), (Color)gradientColor, 30);
            }
            return colors;
        }

        /// <summary>
        /// One colour per index from CalcPaletteColor with no hue offset. A count of 0 returns an
        /// empty array.
        /// </summary>
        internal Color[] GetPaletteColors(ThemeBasics theme, int count)
        {
            Color[] colors = new Color[count];
            for (int i = 0; i < count; i++)
            {
                colors[i] = CalcPaletteColor(i, 0, theme);
            }
            return colors;
        }

        /// <summary>
        /// Uses the same hue sequence as GetGradientColors shifted by 20 degrees, without the
        /// gradient blending.
        /// </summary>
        internal Color[] GetShiftedHueColors(ThemeBasics theme, int count)
        {
            Color[] colors = new Color[count];
            for (int i = 0; i < count; i++)
            {
                colors[i] = ChartTools.ColorHSVA(theme.MasterHueDeg + theme.SliceHueStep * i + 20, theme.ColorSaturation, theme.ColorStrength, 1);
            }
            return colors;
        }
        #endregion



    }


    #endregion

    #region Wall3DColors

    /// <summary>
    /// Default surface and lighting colours for 3D chart walls. ThemeBasics creates one of these in
    /// its constructor.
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
            // The two grid strip colours share alpha 226 and differ only in grey level.
            GridStrip1 = Color.FromArgb(226, 80, 80, 80);
            GridStrip2 = Color.FromArgb(226, 30, 30, 30);
            Ambient = Color.FromArgb(255, 0, 0, 0);
            Emissive = Color.FromArgb(255, 0, 0, 0);
            Specular = Color.FromArgb(255, 169, 169, 169);
            Diffuse = Color.FromArgb(255, 220, 220, 220);
            SpecularPower = 5;
        }
    }

    #endregion

}

/*
 * Converts colors and images between WPF and System.Drawing, and defines ThemeBasics, a set of
 * theme colors and palette settings. Images cross the boundary as PNG data encoded into a
 * MemoryStream and decoded on the other side. ThemeBasics fills every setting with a default in
 * its constructor. It derives series, cursor and custom-palette colors from MasterHueDeg,
 * SliceHueStep, saturation and strength, blending channels with interpolateColor. Its settings are
 * plain auto-properties, so changing one stores the value and triggers nothing here.
 */
using ElvaRo.RenderingDefinitions;
namespace ElvaRo.WPF.BindableCharting
{

#region AdditionalRoutines

    public static class ConversionRoutines
    {
        /// <summary>
        /// Copies the four channels unchanged; only the container type differs.
        /// </summary>
        public static System.Windows.Media.Color ToWPFColor(System.Drawing.Color color)
        {
            return System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);
        }
        public static System.Drawing.Color ToWinFormsColor(System.Windows.Media.Color color)
        {
            return System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        /// <summary>
        /// Extension form that forwards to the BitmapFrame overload.
        /// </summary>
        internal static System.Drawing.Image FromPublicImage(this System.Windows.Media.Imaging.BitmapFrame image)
        {
            return ToWinFormsImage(image);
        }

        /// <summary>
        /// A null input gives null. Encoding to PNG keeps the alpha channel. Position is reset to 0
        /// because Save leaves the stream at its end, and FromStream would otherwise read no data.
        /// The stream is left open, as GDI+ images created from a stream use that stream for their
        /// lifetime.
        /// </summary>
        public static System.Drawing.Image ToWinFormsImage(System.Windows.Media.Imaging.BitmapFrame sourceImage)
        {
            if (sourceImage == null)
            {
                return null;
            }
            System.IO.MemoryStream memoryStream = new System.IO.MemoryStream();
            System.Windows.Media.Imaging.PngBitmapEncoder encoder = new System.Windows.Media.Imaging.PngBitmapEncoder();
            encoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(sourceImage));
            encoder.Save(memoryStream);
            memoryStream.Position = 0;
            return System.Drawing.Image.FromStream(memoryStream);
        }

        /// <summary>
        /// Same PNG round trip as the BitmapFrame overload; BitmapFrame.Create wraps the
        /// BitmapImage so the encoder can take it as a frame.
        /// </summary>
        public static System.Drawing.Image ToWinFormsImage(System.Windows.Media.Imaging.BitmapImage sourceImage)
        {
            if (sourceImage == null)
            {
                return null;
            }
            System.IO.MemoryStream memoryStream = new System.IO.MemoryStream();
            System.Windows.Media.Imaging.PngBitmapEncoder encoder = new System.Windows.Media.Imaging.PngBitmapEncoder();
            encoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(sourceImage));
            encoder.Save(memoryStream);
            memoryStream.Position = 0;
            return System.Drawing.Image.FromStream(memoryStream);
        }

        /// <summary>
        /// Reverse direction: System.Drawing writes PNG into the stream, which is rewound so that
        /// BitmapFrame.Create decodes from the start.
        /// </summary>
        public static System.Windows.Media.Imaging.BitmapFrame ToWPFImage(System.Drawing.Image sourceImage)
        {
            if (sourceImage == null)
            {
                return null;
            }
            System.IO.MemoryStream memoryStream = new System.IO.MemoryStream();
            sourceImage.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Png);
            memoryStream.Position = 0;
            System.Windows.Media.Imaging.BitmapFrame frame = System.Windows.Media.Imaging.BitmapFrame.Create(memoryStream);
            return frame;
        }

    }

#endregion /*AdditionalRoutines*/


#region Xaml
	/// <summary>
	/// A chart theme. The constructor assigns every color and setting, and the color helpers below
	/// take their hue, step and saturation values from a ThemeBasics passed in.
	/// </summary>
	[System.Serializable()]
    [System.ComponentModel.Description("ThemeBasics class.")]
    [System.ComponentModel.TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
    public class ThemeBasics : ChartNode, System.IDisposable
    {

        /// <summary>
        /// Backing store for customPaletteSteps; assigning through that property also switches
        /// customPaletteStepsActivated on.
        /// </summary>
        internal ColorList _customPaletteSteps;

        #region DynamicBackGround
        /// <summary>
        /// Public fields marked NonSerialized are dropped when the theme is serialized.
        /// </summary>
        [System.NonSerialized]
        public DynamicBackgroundImage DynamicBackgroundImage;
        [System.NonSerialized]
        public RectFillStyle DynamicBackgroundFillStyle;
        #endregion
        [System.NonSerialized]
        public Wall3DColors View3DWallsColoring;


		[System.NonSerialized]
		public ValueRangePalette CustomPalette;

        [System.NonSerialized]
        internal ColorTheme tag;

        /// <summary>
		/// Initialize new default theme.
		/// </summary>
		public ThemeBasics() : base() 
        {

            CustomDynamicBackgroundImage = null;
            this.DynamicBackgroundLayout = BitmapFillLayout.Tile;
            this.MultiColorAxis = true;
            this.MultiColorSeries = true;
            View3DWallsColoring = new Wall3DColors();
            this.DynamicBackgroundImage = ElvaRo.WPF.BindableCharting.DynamicBackgroundImage.BrickWall;
            this.DynamicBackgroundFillStyle = RectFillStyle.ColorOverBitmap;

            this.SliceHueStep = 23;
            this.AlphaLevel = 127;
            this.BorderColor = ColorRGBA(127, 127, 127);
            this.MarkerSingleColor = ColorRGBA(30, 255, 30);
            // ColorRGBA truncates alpha: 0.18 × 255 = 45.9, which becomes 45.
            this.GridColor = ColorRGBA(200, 200, 200, 0.18);
            this.ColorStrength = 1;
            this.SectorSingleColor = ChartTools.ColorHSVA(80, 1, 1, 0.5);
            this.AxisColor = ColorRGBA(254, 231, 21);
            this.ColorSaturation = 1;
            this.ZoomRectcolor = ColorRGBA(255, 255, 255);
            this.ForceLabelsWhite = false;
            this.ColorToGradient = ColorRGBA(100, 100, 100);
            this.GradientStrength = 35;
            this.BackgroundColor = ColorRGBA(0, 0, 0, 0.8196078431372549);
            this.BackgroundGradientColor = ColorRGBA(0, 0, 0, 0.7058823529411765);
            this.GraphBackgroundColor = ColorRGBA(20, 20, 20, 0.8196078431372549);
            this.GraphBackgroundGradientColor = ColorRGBA(0, 0, 0, 0.8196078431372549);
            this.LegendFillColor = ColorRGBA(80, 80, 80, 130d / 255);
            this.LegendFillGradientColor = ColorRGBA(30, 30, 30, 130d / 255);

            #region custom palette reset
			// Clearing first leaves only the ten steps added below, with upper bounds 1, 20, 30
			// and so on up to 100 and a different hue for each.
			CustomPalette = new ValueRangePalette();
			CustomPalette.Steps.Clear();
			CustomPalette.MinValue = 0;
			CustomPalette.Steps.Add(new PaletteStep()
            {
                MaxValue = 1,
                Color = ChartTools.ColorHSVA(283, 1, 1, 1),
            }
            );
			CustomPalette.Steps.Add(new PaletteStep()
            {
                MaxValue = 20,
                Color =ChartTools.ColorHSVA(253, 1, 1, 1)
            }
            );
			CustomPalette.Steps.Add(new PaletteStep()
            {
                MaxValue =30,
                Color = ChartTools.ColorHSVA(219, 1, 1, 1)
            }
            );
			CustomPalette.Steps.Add(new PaletteStep()
            {
                MaxValue = 40,
                Color = ChartTools.ColorHSVA(181, 1, 1, 1)
            }
            );
			CustomPalette.Steps.Add(new PaletteStep()
            {
                MaxValue = 50,
                Color = ChartTools.ColorHSVA(130, 1, 1, 1)
            }
            );
			CustomPalette.Steps.Add(new PaletteStep()
            {
                MaxValue = 60,
                Color =ChartTools.ColorHSVA(77, 1, 1, 1)
            }
            );
			CustomPalette.Steps.Add(new PaletteStep()
            {
                MaxValue = 70,
                Color = ChartTools.ColorHSVA(43, 1, 1, 1)
            }
            );
			CustomPalette.Steps.Add(new PaletteStep()
            {
                MaxValue = 80,
                Color = ChartTools.ColorHSVA(9, 1, 1, 1)
            }
            );
			CustomPalette.Steps.Add(new PaletteStep()
            {
                MaxValue = 90,
                Color = ChartTools.ColorHSVA(353, 1, 1, 1)
            }
            );
			CustomPalette.Steps.Add(new PaletteStep()
            {
                MaxValue = 100,
                Color = ChartTools.ColorHSVA(326, 1, 1, 1)
            }
            );
			#endregion

            this.MasterHueDeg = 30;
            // Color is a value type, so these are copies; later changes to AxisColor do not carry
            // over to them.
            this.AxisTitleColor = this.AxisColor;
            this.AxisLabelColor = this.AxisColor;
            this.ChartTitleColor = ColorRGBA(255, 165, 0);
            this.LegendTextColor = interpolateColor(ColorRGBA(255, 255, 255), ChartTools.ColorHSVA(0, 1, 1, 1), 0.3);
            this.AnnotationBorderColor = interpolateColor(ColorRGBA(0, 0, 0), ChartTools.ColorHSVA(0, 1, 1, 1), 0.5);
            this.ScrollBarBackgroundFillColor = interpolateColor(ColorRGBA(0, 0, 0), ChartTools.ColorHSVA(45, 1, 1, 1), 0.5);
            this.ScrollBarFrontFillColor = interpolateColor(ColorRGBA(0, 0, 0), ChartTools.ColorHSVA(330, 1, 1, 1), 0.5);

            this.AnnotationTextColor = ColorRGBA(255, 255, 255);
            this.darkLightBlendColor = ColorRGBA(255, 255, 255, 1);
            // Three palette colors used by getCustomPaletteColor; the setter call activates them,
            // and the next line undoes that.
            this.customPaletteSteps = new ColorList(){ChartTools.ColorHSVA(-10, 1, 1, 1), ChartTools.ColorHSVA(45, 0, 1, 1), ChartTools.ColorHSVA(-45, 1, 1, 1) };
            this.customPaletteStepsActivated = false;

            this.DataCursorResultTableTextColor = ChartTools.ConvertFromString("#FFFFFFFF");
 		}

		public double MasterHueDeg { get; set; } 
		public int SliceHueStep { get; set; } 
		public double ColorStrength { get; set; } 
		public double ColorSaturation { get; set; } 
		public bool MultiColorAxis {get; set;}
        public bool MultiColorSeries{get; set;}
		public System.Windows.Media.Color SectorSingleColor { get; set; }
		public int AlphaLevel { get; set; }
        /// <summary>
        /// Recomputed on every read from MasterHueDeg, ColorSaturation and ColorStrength, always
        /// with alpha 1.
        /// </summary>
        public System.Windows.Media.Color masterColor { get { return ChartTools.ColorHSVA(this.MasterHueDeg, this.ColorSaturation, this.ColorStrength, 1) ; } }
        public System.Windows.Media.Color darkLightBlendColor { get; set;} 
        /// <summary>
        /// Any assignment, including null, marks the custom steps as activated.
        /// </summary>
        public ColorList customPaletteSteps { get { return _customPaletteSteps ; } set {_customPaletteSteps = value; customPaletteStepsActivated = true; } }
		internal bool customPaletteStepsActivated { get; set; }


        #region DynamicBackground

        public BitmapFillLayout DynamicBackgroundLayout { get; set; }

        public System.Windows.Media.Imaging.BitmapFrame CustomDynamicBackgroundImage { get; set; }

        #endregion

		public System.Windows.Media.Color GridColor { get; set; } 
		public bool ForceLabelsWhite { get; set; } 
		public System.Windows.Media.Color ZoomRectcolor { get; set; } 
		public System.Windows.Media.Color ColorToGradient { get; set; } 
		public double GradientStrength { get; set; } 
		
		// background colors
		public System.Windows.Media.Color BorderColor { get; set; }	
		public System.Windows.Media.Color BackgroundColor { get; set; }
		public System.Windows.Media.Color BackgroundGradientColor { get; set; }

        public System.Windows.Media.Color GraphBackgroundColor { get; set; }
        public System.Windows.Media.Color GraphBackgroundGradientColor { get; set; }

        public System.Windows.Media.Color LegendFillColor { get; set; } 
		public System.Windows.Media.Color LegendFillGradientColor { get; set; } 

		// foreground colors
		public System.Windows.Media.Color AxisTitleColor { get; set; } 
		public System.Windows.Media.Color AxisLabelColor { get; set; } 
		public System.Windows.Media.Color AxisColor { get; set; }
        public System.Windows.Media.Color ChartTitleColor { get; set; } 
		public System.Windows.Media.Color LegendTextColor { get; set; } 
		public System.Windows.Media.Color AnnotationTextColor { get; set; } 
		public System.Windows.Media.Color AnnotationBorderColor { get; set; } 
		public System.Windows.Media.Color ScrollBarFrontFillColor { get; set; } 
		public System.Windows.Media.Color ScrollBarBackgroundFillColor { get; set; }
        public System.Windows.Media.Color MarkerSingleColor { get; set; } 
		public System.Windows.Media.Color DataCursorResultTableTextColor { get; set; } 

		
		/// <summary>
		/// Releases the custom palette and drops both the palette and the custom background image,
		/// so a second call finds nothing left to dispose.
		/// </summary>
		public void Dispose()
		{
			if (CustomPalette != null) CustomPalette.Dispose() ; CustomPalette = null;
            CustomDynamicBackgroundImage = null ;
 		}

        /// <summary>
        /// A runs from 0 to 1 and is scaled by truncation; for example 0.5 × 255 = 127.5 gives 127.
        /// </summary>
        internal static System.Windows.Media.Color ColorRGBA(byte R, byte G, byte B, double A = 1.0)
        {  
            return System.Windows.Media.Color.FromArgb((byte)(A * 255.0), R, G, B);
        }


        /// <summary>
        /// Keeps alpha and flips each color channel; for example (10, 200, 255) becomes (245, 55,
        /// 0).
        /// </summary>
        public static System.Windows.Media.Color Invert(System.Windows.Media.Color color)
        {
            return System.Windows.Media.Color.FromArgb(color.A, (byte)(255 - color.R),(byte)(255 - color.G),(byte)(255 - color.B));
        }


        /// <summary>
        /// Replaces only alpha. The int is narrowed to a byte, which keeps its low eight bits, so
        /// 256 becomes 0.
        /// </summary>
        internal ElvaRo.RenderingDefinitions.ColorRD AddAlphaRD(ElvaRo.RenderingDefinitions.ColorRD color, int alpha)
        {
            return new ElvaRo.RenderingDefinitions.ColorRD((byte)alpha, color.R, color.G, color.B);
        }

        /// <summary>
        /// Combines the alpha replacement of AddAlphaRD with the channel inversion of Invert.
        /// </summary>
        internal static ElvaRo.RenderingDefinitions.ColorRD AddAlphaAndInvertRD(ElvaRo.RenderingDefinitions.ColorRD color, int alpha)
        {
            return new ElvaRo.RenderingDefinitions.ColorRD((byte)alpha, (byte)(255 - color.R),(byte)(255 - color.G),(byte)(255 - color.B));
        }

        internal System.Windows.Media.Color AddAlpha(System.Windows.Media.Color color, int Alpha)
        {
            return System.Windows.Media.Color.FromArgb((byte)Alpha, color.R, color.G, color.B);
        }



		/// <summary>
		/// Takes the hue angle i × SliceHueStep + offsetAngle, shifts a negative angle up by whole
		/// turns, and reduces it modulo 360. With N palette colors the circle splits into N
		/// sectors. The angle picks a sector and the color after it (wrapping to 0), then blends by
		/// the fraction through the sector. Example: step 23, i = 5, N = 3 gives 115°, sector 0,
		/// blend 115/120 ≈ 0.96 toward color 1. Reads all settings from theme rather than this
		/// instance, and needs at least one palette color, since index 0 is read.
		/// </summary>
		internal System.Windows.Media.Color getCustomPaletteColor(int i, double offsetAngle, ThemeBasics theme)
        {
			
			double a = ((double)i * theme.SliceHueStep) + offsetAngle;
			double turns = 0;
			
			// Example: a = -30 gives floor(-30/360) = -1 and turns = 2, so a becomes 690, which
			// reduces to 330 below.
			if (a<0)
			{
				turns=(1 + System.Math.Abs(System.Math.Floor(a / 360)));
				a = a + turns * 360;
			}
			
			a = a % 360;

			int steps = theme.customPaletteSteps.Count;
			// Each sector is 360.0 / steps degrees wide.
			int first = (int)System.Math.Floor((a % 360) / (360.0 / steps));
			int second = first + 1;
			if (second >= steps) second = 0;
			double mod = (a % (360.0 / steps)) / (360.0 / steps);
			var col = interpolateColor(theme.customPaletteSteps[first], theme.customPaletteSteps[second], mod);
            // The master color, moved 20% toward darkLightBlendColor, is then moved 60% toward the
            // palette color, so the palette color dominates the result.
            return interpolateColor(interpolateColor(theme.masterColor, theme.darkLightBlendColor, 0.2), col, 0.6 );
        }

		
		/// <summary>
		/// Linear per channel, alpha included, with truncation. A position below 0 returns color1
		/// and one above 1 returns color2. Example: channel 0 to 255 at 0.5 gives 127.5, which
		/// becomes 127.
		/// </summary>
		internal static System.Windows.Media.Color interpolateColor(System.Windows.Media.Color color1 , System.Windows.Media.Color color2, double position)
        {
        	if (position < 0) { return color1; }
        	if (position > 1) { return color2; }
        	return System.Windows.Media.Color.FromArgb
        					   ((byte)(color1.A + position * (color2.A - color1.A))
        					    ,(byte)(color1.R + position * (color2.R - color1.R))
        					    ,(byte)(color1.G + position * (color2.G - color1.G))
        					    ,(byte)(color1.B + position * (color2.B - color1.B))
        					   );
        }
		
		/// <summary>
		/// Hues step by SliceHueStep from MasterHueDeg (30, 53, 76 with the defaults). Each hue's
		/// color goes through ChartTools.CalcGradient together with masterColor and 30.
		/// </summary>
		internal System.Windows.Media.Color[] SeriesColors(ThemeBasics TB, int count, ElvaRo.RenderingDefinitions.ColorRD masterColor)
		{
			System.Windows.Media.Color[] colors = new System.Windows.Media.Color[count];
			for (int i = 0; i < count; i++)
			{
				colors[i] = ChartTools.CalcGradient(ChartTools.ColorHSVA(TB.MasterHueDeg + (double)TB.SliceHueStep * i, TB.ColorSaturation, TB.ColorStrength, 1), (System.Windows.Media.Color)masterColor, 30);
			}
			return colors;
		}
		
		/// <summary>
		/// Custom-palette counterpart of SeriesColors, using a zero offset angle.
		/// </summary>
		internal System.Windows.Media.Color[] seriesColorsCustom(ThemeBasics TB, int count)
		{
			System.Windows.Media.Color[] colors = new System.Windows.Media.Color[count];
			for (int i = 0; i < count; i++)
			{
				colors[i] = getCustomPaletteColor(i, 0, TB);
			}
			return colors;
		}

		/// <summary>
		/// Uses the same hue sequence as SeriesColors shifted by 20° (50, 73, 96 with the
		/// defaults), without the gradient step.
		/// </summary>
		internal System.Windows.Media.Color[] CursorColors(ThemeBasics TB, int count)
		{
			System.Windows.Media.Color[] colors = new System.Windows.Media.Color[count];
			for (int i = 0; i < count; i++)
			{
				colors[i] = ChartTools.ColorHSVA(TB.MasterHueDeg + (double)TB.SliceHueStep * i + 20, TB.ColorSaturation, TB.ColorStrength, 1);
			}
			return colors;
        }
        
	}

#endregion /*Xaml*/

}

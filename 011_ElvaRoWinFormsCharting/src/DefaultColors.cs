using System;
using System.Runtime.Serialization;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Resources;
using ElvaRo;
using System.Diagnostics;

namespace ElvaRo.WinForms.Charting {
	/// <summary>
	/// Default colors.
	/// </summary>
	[Description("Default colors.")]
	public static class DefaultColors {
        /// <summary>
        /// A const is copied into every assembly that reads it. A new default reaches other
        /// assemblies only after they are recompiled.
        /// </summary>
        public const ColorTheme DefaultColorTheme = ColorTheme.Dark;
        /// <summary>
        /// Default colors
        /// </summary>
        [Description("Default colors")]
        public static Color[] Series {
            // Returns the array itself, not a copy. Writing an element changes the palette for
            // every later reader.
            get { return m_series; }
        }
        /// <summary>
        /// Sixteen entries.
        /// </summary>
        static Color[] m_series = {
            Color.DarkRed, Color.FromArgb(255,22,120,35),
            Color.FromArgb(255,26,71,204), Color.FromArgb(255,222,140,53), Color.FromArgb(255,18,151,166),
			Color.FromArgb(255,166,18,151), Color.FromArgb(255,204,57,57), Color.FromArgb(255,79,204,57),
			Color.FromArgb(255,83,170,217), Color.FromArgb(255,154,204,38), Color.FromArgb(255,140,108,3),
			Color.FromArgb(255,10,122,122), Color.FromArgb(255,85,42,212), Color.FromArgb(255,98,19,105),
            Color.FromArgb(255,97,128,81), Color.FromArgb(255,61,24,145)
		};

        [Description("Default series colors against black background")]
        public static Color[] SeriesForBlackBackground {
            get {
                // Returns the shared array itself, as Series does.
                return m_seriesForBlackBackground;
            }
        }

        /// <summary>
        /// Also sixteen entries. Only the first three differ from m_series; entries 3 to 15 are
        /// identical in both lists and must be edited in each.
        /// </summary>
        static Color[] m_seriesForBlackBackground = {
            Color.Yellow, Color.DodgerBlue, Color.MediumSpringGreen, Color.FromArgb(255,222,140,53), Color.FromArgb(255,18,151,166),
			Color.FromArgb(255,166,18,151), Color.FromArgb(255,204,57,57), Color.FromArgb(255,79,204,57),
			Color.FromArgb(255,83,170,217), Color.FromArgb(255,154,204,38), Color.FromArgb(255,140,108,3),
			Color.FromArgb(255,10,122,122), Color.FromArgb(255,85,42,212), Color.FromArgb(255,98,19,105),
            Color.FromArgb(255,97,128,81), Color.FromArgb(255,61,24,145)
        };

        /// <summary>
        /// Blink gradient color 1
        /// </summary>
        [Description("Blink gradient color 1")]
        public static Color BlinkGradientStart = Color.White;
        /// <summary>
        /// Blink gradient color 2
        /// </summary>
        [Description("Blink gradient color 2")]
        public static Color BlinkGradientStop = Color.Black;
		/// <summary>
		/// Gradient when blinking is not used, on mouse over.
		/// </summary>
		[Description("Gradient when blinking is not used, on mouse over.")]
		public static Color SimpleHighlightGradient = Color.White;

		/// <summary>
		/// Data cursor border color
		/// </summary>
		public static Color DataCursorBorder = Color.White;
		/// <summary>
		/// Data cursor table border color1
		/// </summary>
		public static Color DataCursorTableBorder1 = Color.FromArgb(150, Color.Orange.R, Color.Orange.G, Color.Orange.B);
		/// <summary>
		/// Data cursor table border color2
		/// </summary>
		public static Color DataCursorTableBorder2 = Color.FromArgb(150, Color.Yellow.R, Color.Yellow.G, Color.Yellow.B);
		/// <summary>
		/// Data cursor table - background color
		/// </summary>
		public static Color DataCursorTableBack = Color.FromArgb(200, 70, 70, 70);

		/// <summary>
		/// Data cursor fill color1
		/// </summary>
		public static Color DataCursorFill1 = Color.FromArgb(200, Color.LightGray.R, Color.LightGray.G, Color.LightGray.B);
		/// <summary>
		/// Data cursor fill color2
		/// </summary>
		public static Color DataCursorFill2 = Color.Green;
		/// <summary>
		/// Data cursor fill color3
		/// </summary>
		public static Color DataCursorFill3 = Color.MediumTurquoise;
		/// <summary>
		/// Data cursor label fill color1
		/// </summary>
		public static Color DataCursorLabelFill1 = Color.FromArgb(200, Color.MediumTurquoise.R, Color.MediumTurquoise.G, Color.MediumTurquoise.B);
		/// <summary>
		/// Data cursor table text color
		/// </summary>
		public static Color DataCursorTableText = Color.FromArgb(255, 255, 255, 255);
		/// <summary>
		/// Error bars color
		/// </summary>
		[Description("Error bars color")]
		public static Color ErrorBars = Color.FromArgb(200, Color.Silver.R, Color.Silver.G, Color.Silver.B);
		/// <summary>
		/// X axis color
		/// </summary>
		[Description("X axis color")]
		public static Color XAxis = Color.Sienna;
		/// <summary>
		/// Y axis color
		/// </summary>
		[Description("Y axis color")]
		public static Color YAxis = Color.DarkOrange;
		/// <summary>
		/// Axis scale nibs color, 2D
		/// </summary>
		[Description("Axis scale nibs color, 2D")]
		public static Color AxisNibs2D = Color.DarkOrange;
		/// <summary>
		/// Axis scale nibs color, 3D
		/// </summary>
		[Description("Axis scale nibs color, 3D")]
		public static Color AxisNibs3D = Color.Sienna;
		/// <summary>
		/// Axis units color
		/// </summary>
		[Description("Axis units color")]
		public static Color AxisUnits = Color.Moccasin;
		/// <summary>
		/// Axis title color
		/// </summary>
		[Description("Axis title color")]
		public static Color AxisTitle = Color.Orange;
		/// <summary>
		/// Polar units color
		/// </summary>
		[Description("Polar units color")]
		public static Color PolarAxis = Color.Sienna;
		[Description("Polar axis units color")]
		public static Color PolarAxisUnits = Color.White;
		/// <summary>
		/// Axis title shadow color
		/// </summary>
		[Description("Axis title shadow color")]
		public static Color AxisTitleShadow = Color.FromArgb(120, Color.Black.R, Color.Black.G, Color.Black.B);
		/// <summary>
		/// Legend box color
		/// </summary>
		[Description("Legend box color")]
		public static Color LegendBox = Color.FromArgb(180, 40, 40, 40);
		/// <summary>
		/// Legend box gradient color
		/// </summary>
		[Description("Legend box gradient color")]
		public static Color LegendBoxGradient = Color.FromArgb(180, 0, 0, 0);
		/// <summary>
		/// Legend box shadow color
		/// </summary>
		[Description("Legend box shadow color")]
		public static Color LegendBoxShadow = Color.FromArgb(140, Color.Black.R, Color.Black.G, Color.Black.B);
		/// <summary>
		/// Legend box checkbox border color
		/// </summary>
		[Description("Legend box checkbox border color")]
		public static Color LegendBoxCheckBox = Color.FromArgb(140, Color.White.R, Color.White.G, Color.White.B);
		/// <summary>
		/// Legend box checkbox mark color
		/// </summary>
		[Description("Legend box checkbox mark color")]
		public static Color LegendBoxCheckMark = Color.Khaki;
		/// <summary>
		/// Legend box border color
		/// </summary>
		[Description("Legend box border color")]
		public static Color LegendBoxBorder = Color.FromArgb(40, Color.White.R, Color.White.G, Color.White.B);
		/// <summary>
		/// Legend box text color
		/// </summary>
		[Description("Legend box text color")]
		public static Color LegendBoxText = Color.White;
		/// <summary>
		/// Legend box category text color
		/// </summary>
		[Description("Legend box category text color")]
		public static Color LegendBoxCategory = Color.White;
		/// <summary>
		/// Zoom rectangle border color
		/// </summary>
		[Description("Zoom rectangle border color")]
		public static Color ZoomRectangle = Color.FromArgb(200, Color.White.R, Color.White.G, Color.White.B);
		/// <summary>
		/// Zoom rectangle fill color
		/// </summary>
		[Description("Zoom rectangle fill color")]
		public static Color ZoomRectangleFill = Color.FromArgb(30, 255, 165, 0);
		/// <summary>
		/// Title color
		/// </summary>
		[Description("Title color")]
		public static Color Title = Color.OrangeRed;
		/// <summary>
		/// Title shadow color
		/// </summary>
		[Description("Title shadow color")]
		public static Color TitleShadow = Color.FromArgb(180, Color.Black.R, Color.Black.G, Color.Black.B);
		/// <summary>
		/// Axis labels color
		/// </summary>
		[Description("Axis labels color")]
		public static Color AxisLabels = Color.White;
		/// <summary>
		/// Background color
		/// </summary>
		[Description("Background color")]
		public static Color Background = Color.Gray;
		/// <summary>
		/// Background gradient color
		/// </summary>
		[Description("Background gradient color")]
		public static Color BackgroundGradient = Color.Black;
		/// <summary>
		/// Graph border color
		/// </summary>
		[Description("Graph border color")]
		public static Color GraphBorder = Color.FromArgb(255, 128,64,0);
		/// <summary>
		/// Graph background color
		/// </summary>
		[Description("Graph background color")]
		public static Color GraphBackground = Color.FromArgb(255, 64, 64, 64);
		/// <summary>
		/// Graph background gradient color
		/// </summary>
		[Description("Graph background gradient color")]
		public static Color GraphBackgroundGradient = Color.Black;
		/// <summary>
		/// Axis major division tick color
		/// </summary>
		[Description("Axis major division tick color")]
		public static Color AxisMajorDivTick = Color.FromArgb(200, 255, 255, 255);
		/// <summary>
		/// The 3D counterpart uses black at the same alpha, 200, as the white AxisMajorDivTick.
		/// </summary>
		public static Color AxisMajorDivTick3D = Color.FromArgb(200, 0, 0, 0);
		/// <summary>
		/// Bar series color.
		/// </summary>
		[Description("Bar series color.")]
		public static Color Bars = Color.FromArgb(180, Color.Orange.R, Color.Orange.G, Color.Orange.B);
		/// <summary>
		/// Bar series gradient color
		/// </summary>
		[Description("Bar series gradient color")]
		public static Color BarsGradient = Color.FromArgb(180, Color.OrangeRed.R, Color.OrangeRed.G, Color.OrangeRed.B);
		/// <summary>
		/// Walls color
		/// </summary>
		[Description("Walls color")]
		public static Color Walls = Color.White;
		/// <summary>
		/// Wall grid strip color 1
		/// </summary>
		[Description("Wall grid strip color 1")]   
		public static Color WallGridStrip1 = Color.FromArgb(255, 192, 255, 255);
		/// <summary>
		/// Wall grid strip color 2
		/// </summary>
		[Description("Wall grid strip color 2")]
		public static Color WallGridStrip2 = Color.Silver;
		/// <summary>
		/// Axis grid strips fill
		/// </summary>
		[Description("Axis grid strips fill")]   
		public static Color AxisGridStrips = Color.FromArgb(15, Color.Gray.R, Color.Gray.G, Color.Gray.B);
		/// <summary>
		/// Annotation border color
		/// </summary>
		[Description("Annotation border color")]
		public static Color AnnotationBorder = Color.Black;
		/// <summary>
		/// Annotation arrow color
		/// </summary>
		[Description("Annotation arrow color")]
		public static Color AnnotationArrow = Color.Goldenrod;
		/// <summary>
		/// Line series cursor color
		/// </summary>
		[Description("Line series cursor color")]
		public static Color LineSeriesCursor = Color.FromArgb(120,Color.Red.R,Color.Red.G,Color.Red.B);
		[Description("Map item title")]
		public static Color MapItemTitle = Color.Black;

        /// <summary>
        /// Annotation gradient fill color
        /// </summary>
        [Description("Annotation gradient fill color")]
        public static Color AnnotFill = Color.FromArgb(255, 255, 255, 192);
        /// <summary>
        /// Annotation orange gradient fill color
        /// </summary>
        [Description("Annotation gradient fill color")]
        public static Color AnnotFillGradient = Color.FromArgb(255, 255, 128, 0);
        /// <summary>
        /// Annotation text color
        /// </summary>
        [Description("Annotation text color")]
        public static Color Annottext = Color.FromArgb(255, 0, 0, 0);
        /// <summary>
        /// LegendBox value labels color
        /// </summary>
        [Description("LegendBox value labels color")]
        public static Color LegendBoxValueLabels = Color.FromArgb(255, 255, 255, 255);
        /// <summary>
        /// LegendBox Units color
        /// </summary>
        [Description("LegendBox Units color")]
        public static Color LegendBoxUnits = Color.FromArgb(255, 255, 255, 255);

        // ScrollBar fill gradient
        public static readonly Color ScrollBar_BackgroundFill_Color = Color.FromArgb(150, Color.White);
        /// <summary>
        /// FromArgb(alpha, baseColor) keeps the base colour's RGB and replaces only its alpha. 150
        /// of 255 is about 59 percent opacity.
        /// </summary>
        public static readonly Color ScrollBar_BackgroundFill_GradientColor = Color.FromArgb(150, Color.Orange);

        // ScrollBar colors
        public static readonly Color ScrollBar_Border_Color1 = ChartTools.CalcGradient(Color.Orange, Color.Black, 70);
        /// <summary>
        /// Both border colours come from an identical CalcGradient call. These readonly fields are
        /// computed once during type initialisation. An exception from ChartTools.CalcGradient
        /// would surface as a TypeInitializationException on the first use of DefaultColors.
        /// </summary>
        public static readonly Color ScrollBar_Border_Color2 = ChartTools.CalcGradient(Color.Orange, Color.Black, 70);

        // ScrollBar Button Options
        public static readonly Color ScrollBar_ButtonOptions_BorderColor = Color.FromArgb(200, Color.Black);
        /// <summary>
        /// The three-argument FromArgb gives alpha 255, fully opaque, unlike the alpha-150
        /// background fill above.
        /// </summary>
        public static readonly Color ScrollBar_ButtonOptions_Color1 = Color.FromArgb(240, 240, 240);
        public static readonly Color ScrollBar_ButtonOptions_Color2 = Color.FromArgb(100, 100, 100);

        // ScrollBar Button Options - color of the up down arrows
        public static readonly Color ScrollBar_ButtonOptions_Icon_BorderColor = Color.FromArgb(128, Color.Black);
        /// <summary>
        /// Icon colours use alpha 200, about 78 percent opacity (200 / 255 ≈ 0.78).
        /// </summary>
        public static readonly Color ScrollBar_ButtonOptions_Icon_Color1 = Color.FromArgb(200, Color.Orange);
        public static readonly Color ScrollBar_ButtonOptions_Icon_Color2 = Color.FromArgb(200, Color.Black);

        // ScrollBar Scroll Thumb Options
        public static readonly Color ScrollBar_ScrollThumbOptions_BorderColor = Color.FromArgb(200, Color.Black);
        /// <summary>
        /// The thumb repeats the button values: opaque 240 grey and 100 grey.
        /// </summary>
        public static readonly Color ScrollBar_ScrollThumbOptions_Color1 = Color.FromArgb(240, 240, 240);
        public static readonly Color ScrollBar_ScrollThumbOptions_Color2 = Color.FromArgb(100, 100, 100);
        
        
	}
}

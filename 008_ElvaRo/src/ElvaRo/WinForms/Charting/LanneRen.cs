/*
 * Holds the per-instance state of the partial LightningChart WinForms user control, seven preset
 * color themes, the constructor and a few query helpers. Instance field initializers run in
 * textual order before the constructor body, so every field and ThemeBasics preset exists before
 * ibifn receives the rendering settings. Many fields carry NonSerialized and start at marker
 * values such as -1, NaN or double.MinValue, so a first comparison against a real value comes out
 * unequal. The static helpers read the static counters lmthe and lmthc or count bits in the
 * process affinity mask. The instance query reads the last hovered object from lmtbt.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.WinForms.Charting.Maps;

using SharpDX;
using PointF = System.Drawing.PointF;
using SizeF = System.Drawing.SizeF;
using RectangleF = System.Drawing.RectangleF;
using Point = System.Drawing.Point;

namespace ElvaRo.WinForms.Charting
{
	#region LightningChart
	public sealed partial class LightningChart : System.Windows.Forms.UserControl, IChartNode, IChartNodeInt, IDisposable
	{
		/// <summary>
		/// This flag and m_bAllowPaint both start true, so a new chart has neither switched off.
		/// They are separate fields and can be changed independently.
		/// </summary>
		[NonSerialized]
		private bool m_bAllowRender = true;
		[NonSerialized]
		private bool m_bAllowPaint = true;
		/// <summary>
		/// Converted through ChartExtensions.ColorToRD from the DefaultColors entry once, when the
		/// instance is created.
		/// </summary>
		[NonSerialized]
		internal ColorRD m_colorBlinkGradientStart = ChartExtensions.ColorToRD(DefaultColors.BlinkGradientStart);
		/// <summary>
		/// Five overlay colors, each built from alpha 128 and white. Each is its own field, so
		/// changing one leaves the other four at this starting value.
		/// </summary>
		[NonSerialized]
		internal ColorRD m_colorOverlay1 = ColorRD.FromArgb(128, ColorRD.White);
		[NonSerialized]
		internal ColorRD m_colorOverlay2 = ColorRD.FromArgb(128, ColorRD.White);
		[NonSerialized]
		internal ColorRD m_colorOverlay3 = ColorRD.FromArgb(128, ColorRD.White);
		[NonSerialized]
		internal ColorRD m_colorOverlay4 = ColorRD.FromArgb(128, ColorRD.White);
		[NonSerialized]
		internal ColorRD m_colorOverlay5 = ColorRD.FromArgb(128, ColorRD.White);
		/// <summary>
		/// m_iUpdateInterval and m_iUpdateCounter both start at 1 and are internal, so other parts
		/// of the partial class can read and change them.
		/// </summary>
		[NonSerialized]
		internal int m_iUpdateInterval = 1;
		[NonSerialized]
		internal int m_iUpdateCounter = 1;
		/// <summary>
		/// A WinForms control is never narrower or shorter than zero, so -1 cannot equal a real
		/// width or height. The first comparison of the current size against these stored values
		/// therefore reports a difference.
		/// </summary>
		[NonSerialized]
		private int m_iLastWidth = -1;
		[NonSerialized]
		private int m_iLastHeight = -1;
		/// <summary>
		/// Both start at double.MinValue, the lowest finite double, and hold that same value until
		/// something stores a real minimum and maximum.
		/// </summary>
		[NonSerialized]
		internal double m_dLastMinimum = double.MinValue;
		[NonSerialized]
		internal double m_dLastMaximum = double.MinValue;
		/// <summary>
		/// Unlike its neighbours, this field has no NonSerialized attribute. It keeps the default
		/// background as the packed int that ToArgb returns, not as a color object.
		/// </summary>
		private int m_iColorRenderDeviceClear = DefaultColors.Background.ToArgb();
		[NonSerialized]
		private int m_iMultisampleLevel = 1;
		/// <summary>
		/// Events wait here in first-in, first-out order. Queue&lt;T&gt; does not synchronize
		/// itself, so code that touches it from several threads has to serialize that access on its
		/// own.
		/// </summary>
		[NonSerialized]
		private Queue<ChartEvent> m_queuePendingEvents = new Queue<ChartEvent>();
		/// <summary>
		/// IntPtr.Zero means no host window handle is held when the chart is created.
		/// </summary>
		[NonSerialized]
		private IntPtr m_hWndHost = IntPtr.Zero;
		/// <summary>
		/// Random created without a seed takes a seed from the runtime, so the sequence is not
		/// fixed between runs.
		/// </summary>
		[NonSerialized]
		private Random m_random = new Random();
		/// <summary>
		/// The last error text and code start as an empty string and -1. A reader that looks before
		/// any error is stored gets these values.
		/// </summary>
		[NonSerialized]
		private string m_strLastError = "";
		[NonSerialized]
		private int m_iLastErrorCode = -1;
		/// <summary>
		/// m_lockRender and m_lockState are objects created for each chart. Locking on them cannot
		/// collide with locks that other code takes on the chart object itself or on a type.
		/// </summary>
		[NonSerialized]
		private object m_lockRender = new object();
		/// <summary>
		/// A new Stopwatch is stopped and measures nothing until Start is called. The same holds
		/// for m_stopwatchDelay.
		/// </summary>
		[NonSerialized]
		private Stopwatch m_stopwatchRender = new Stopwatch();
		[NonSerialized]
		private string m_strStatusText = "";
		/// <summary>
		/// The default text is looked up through ChartStrings.Get with a fixed index once, when the
		/// instance is built, not on each use.
		/// </summary>
		[NonSerialized]
		private string m_strDefaultText = ChartStrings.Get(31038);
		/// <summary>
		/// volatile means every read sees the latest write from any thread. It does not make a
		/// read-then-write on the state atomic, so compound updates need a lock such as
		/// m_lockState.
		/// </summary>
		[NonSerialized]
		internal volatile ChartState m_chartState = ChartState.Idle;
		[NonSerialized]
		internal object m_lockState = new object();
		/// <summary>
		/// Starts true, so the chart counts as needing layout from the moment it is created.
		/// </summary>
		[NonSerialized]
		internal bool m_bNeedsLayout = true;
		[NonSerialized]
		private ColorRD m_colorClear = new ColorRD(0);
		/// <summary>
		/// m_dpiScale and the separate m_fScaleX and m_fScaleY all start at 1. Multiplying a
		/// coordinate by 1 leaves it unchanged until these are updated.
		/// </summary>
		[NonSerialized]
		internal PointFloat m_dpiScale = new PointFloat(1f, 1f);
		[NonSerialized]
		internal float m_fScaleX = 1f;
		[NonSerialized]
		internal float m_fScaleY = 1f;
		/// <summary>
		/// Like m_iColorRenderDeviceClear, this field has no NonSerialized attribute. It starts as
		/// a 0 by 0 size.
		/// </summary>
		private SizeInt m_lastOutputStreamSize = new SizeInt(0, 0);
		/// <summary>
		/// Starts true, so the first frame can be told apart from later ones until this is cleared.
		/// </summary>
		[NonSerialized]
		private bool m_bFirstFrame = true;
		/// <summary>
		/// NaN compares unequal to every value, itself included. An equality test against this
		/// stored mouse point therefore fails until a real position is written.
		/// </summary>
		[NonSerialized]
		private PointFloat m_pointLastMouse = new PointFloat(float.NaN, float.NaN);
		[NonSerialized]
		private bool m_bSizeChanged = true;
		/// <summary>
		/// Index -1 together with RendererDeviceType.None means no render device is recorded at
		/// creation.
		/// </summary>
		[NonSerialized]
		internal int m_iDeviceIndex = -1;
		[NonSerialized]
		internal RendererDeviceType m_rendererDeviceType = RendererDeviceType.None;
		/// <summary>
		/// NaN has the same effect as on the mouse point. A check for an unchanged DPI fails on its
		/// first run, because NaN == x is false for every x.
		/// </summary>
		[NonSerialized]
		private float m_fLastDpi = float.NaN;
		[NonSerialized]
		private RenderPhase m_renderPhase = RenderPhase.None;
		/// <summary>
		/// All four margins start at -1 rather than 0, so a stored margin can be told apart from
		/// this start value.
		/// </summary>
		[NonSerialized]
		internal float m_fMarginLeft = -1f;
		[NonSerialized]
		internal float m_fMarginTop = -1f;
		[NonSerialized]
		internal float m_fMarginRight = -1f;
		[NonSerialized]
		internal float m_fMarginBottom = -1f;
		[NonSerialized]
		internal int m_iSelectedIndex = -1;
		/// <summary>
		/// Each array holds exactly two points, the start and end of one segment. The arrays are
		/// allocated once with the instance.
		/// </summary>
		[NonSerialized]
		private PointFloat[] m_pointsLineX = new PointFloat[2];
		[NonSerialized]
		private PointFloat[] m_pointsLineY = new PointFloat[2];
		[NonSerialized]
		private PointFloat[] m_pointsLineZ = new PointFloat[2];
		/// <summary>
		/// The square root of 2, about 1.41421, is computed once per instance instead of at each
		/// use.
		/// </summary>
		[NonSerialized]
		private double m_dSqrt2 = Math.Sqrt(2d);
		[NonSerialized]
		private bool m_bUpdateNeeded = true;
		[NonSerialized]
		private Stopwatch m_stopwatchDelay = new Stopwatch();
		[NonSerialized]
		internal bool m_bRenderEnabled = true;
		[NonSerialized]
		[Description("Used to check the status if chart has recovered from the error caused by delay during rendering.")]
		private bool m_bRecoveredFromDelayError = true;
		/// <summary>
		/// The delay error message starts empty while m_bRecoveredFromDelayError starts true, so a
		/// new chart holds no delay error.
		/// </summary>
		[NonSerialized]
		private string m_strDelayErrorMessage = "";

		/// <summary>
		/// Each preset is an instance field, so every chart gets its own ThemeBasics objects from
		/// these initializers. Colors are looked up through ChartStrings.Get with fixed indices and
		/// converted by ChartTools.ConvertFromString. The custom palette starts at MinValue 0 and
		/// has six steps whose MaxValue rises 1, 20, 35, 50, 80, 100. customPaletteSteps adds three
		/// colors built by ChartTools.ColorHSVA.
		/// </summary>
		internal ThemeBasics RedMagmaTheme = new ThemeBasics()
		{
			Theme = ElvaRo.WinForms.Charting.ColorTheme.Magma,
			MasterHueDeg = 0d,
			SliceHueStep = 111,
			ForceLabelsWhite = false,
			DynamicBackgroundImage = DynamicBackgroundImage.Magma,
			BackgroundColor = ChartTools.ConvertFromString(ChartStrings.Get(31014)),
			BackgroundGradientColor = ChartTools.ConvertFromString(ChartStrings.Get(31020)),
			GraphBackgroundColor = ChartTools.ConvertFromString(ChartStrings.Get(31002)),
			GraphBackgroundGradientColor = ChartTools.ConvertFromString(ChartStrings.Get(30976)),
			AxisTitleColor = ChartTools.ConvertFromString(ChartStrings.Get(30990)),
			ChartTitleColor = ChartTools.ConvertFromString(ChartStrings.Get(30990)),
			DataCursorResultTableTextColor = ChartTools.ConvertFromString(ChartStrings.Get(31092)),
			View3DWallsColoring = new Wall3DColors()
			{
				Diffuse = ChartTools.ConvertFromString(ChartStrings.Get(31074)),
				Emissive = ChartTools.ConvertFromString(ChartStrings.Get(31080)),
				Specular = ChartTools.ConvertFromString(ChartStrings.Get(31062)),
				GridStrip1 = ChartTools.ConvertFromString(ChartStrings.Get(31068)),
				GridStrip2 = ChartTools.ConvertFromString(ChartStrings.Get(31050))
			},
			CustomPalette = new ValueRangePalette()
			{
				MinValue = 0d,
				Steps = new PaletteStepList()
				{
					new PaletteStep() { Color = ChartTools.ConvertFromString(ChartStrings.Get(30896)), MaxValue = 1d },
					new PaletteStep() { Color = ChartTools.ConvertFromString(ChartStrings.Get(30910)), MaxValue = 20d },
					new PaletteStep() { Color = ChartTools.ConvertFromString(ChartStrings.Get(30884)), MaxValue = 35d },
					new PaletteStep() { Color = ChartTools.ConvertFromString(ChartStrings.Get(30866)), MaxValue = 50d },
					new PaletteStep() { Color = ChartTools.ConvertFromString(ChartStrings.Get(30872)), MaxValue = 80d },
					new PaletteStep() { Color = ChartTools.ConvertFromString(ChartStrings.Get(30854)), MaxValue = 100d }
				}
			},
			customPaletteSteps = new ColorList()
			{
				ChartTools.ColorHSVA(60d, 0.8, 0.9, 1d),
				ChartTools.ColorHSVA(1d, 0d, 1d, 1d),
				ChartTools.ColorHSVA(30d, 1d, 1d, 1d)
			}
		};

		/// <summary>
		/// Same initializer pattern, but the six palette colors are built directly by
		/// ChartTools.ColorHSVA instead of from strings. The step bounds are 1, 20, 40, 60, 80,
		/// 100, with AlphaLevel 140 and the background layout set to Fit.
		/// </summary>
		internal ThemeBasics TurquoiseHexagon = new ThemeBasics()
		{
			Theme = ElvaRo.WinForms.Charting.ColorTheme.TurquoiseHexagon,
			MasterHueDeg = 180d,
			SliceHueStep = 54,
			AlphaLevel = 140,
			DynamicBackgroundLayout = BitmapFillLayout.Fit,
			DynamicBackgroundImage = DynamicBackgroundImage.TurquoiseHexagon,
			GridColor = ChartTools.ConvertFromString(ChartStrings.Get(30860)),
			ZoomRectcolor = ChartTools.ConvertFromString(ChartStrings.Get(30915)),
			ColorToGradient = ChartTools.ConvertFromString(ChartStrings.Get(30921)),
			GradientStrength = 60d,
			BackgroundColor = ChartTools.ConvertFromString(ChartStrings.Get(30775)),
			BackgroundGradientColor = ChartTools.ConvertFromString(ChartStrings.Get(30724)),
			GraphBackgroundColor = ChartTools.ConvertFromString(ChartStrings.Get(30811)),
			GraphBackgroundGradientColor = ChartTools.ConvertFromString(ChartStrings.Get(31665)),
			LegendFillColor = ChartTools.ConvertFromString(ChartStrings.Get(31692)),
			LegendFillGradientColor = ChartTools.ConvertFromString(ChartStrings.Get(31495)),
			AxisTitleColor = ChartTools.ConvertFromString(ChartStrings.Get(31606)),
			AxisLabelColor = ChartTools.ConvertFromString(ChartStrings.Get(31606)),
			AxisColor = ChartTools.ConvertFromString(ChartStrings.Get(30915)),
			ChartTitleColor = ChartTools.ConvertFromString(ChartStrings.Get(31606)),
			LegendTextColor = ChartTools.ConvertFromString(ChartStrings.Get(31092)),
			AnnotationTextColor = ChartTools.ConvertFromString(ChartStrings.Get(31882)),
			AnnotationBorderColor = ChartTools.ConvertFromString(ChartStrings.Get(30915)),
			DataCursorResultTableTextColor = ChartTools.ConvertFromString(ChartStrings.Get(31092)),
			View3DWallsColoring = new Wall3DColors()
			{
				Diffuse = ChartTools.ConvertFromString(ChartStrings.Get(31994))
			},
			CustomPalette = new ValueRangePalette()
			{
				MinValue = 0d,
				Steps = new PaletteStepList()
				{
					new PaletteStep() { MaxValue = 1d, Color = ChartTools.ColorHSVA(165d, 0.3, 0.5, 0.5) },
					new PaletteStep() { Color = ChartTools.ColorHSVA(186d, 0.4, 0.65, 0.5), MaxValue = 20d },
					new PaletteStep() { Color = ChartTools.ColorHSVA(201d, 0.5, 0.75, 1d), MaxValue = 40d },
					new PaletteStep() { Color = ChartTools.ColorHSVA(223d, 0.65, 0.85, 1d), MaxValue = 60d },
					new PaletteStep() { Color = ChartTools.ColorHSVA(249d, 0.75, 0.95, 1d), MaxValue = 80d },
					new PaletteStep() { Color = ChartTools.ColorHSVA(278d, 1d, 1d, 1d), MaxValue = 100d }
				}
			},
			customPaletteSteps = new ColorList()
			{
				ChartTools.ColorHSVA(180d, 1d, 1d, 1d),
				ChartTools.ColorHSVA(240d, 0.7, 1d, 1d),
				ChartTools.ColorHSVA(300d, 0.9, 1d, 1d)
			}
		};

		/// <summary>
		/// Nine palette steps with MaxValue 1, 10, 25, 40, 55, 70, 80, 90, 100: bounds from 10 up
		/// to 70 are 15 apart, then 10 apart. This preset sets no customPaletteSteps list, and its
		/// walls use SpecularPower 4.
		/// </summary>
		internal ThemeBasics Auroras = new ThemeBasics()
		{
			Theme = ElvaRo.WinForms.Charting.ColorTheme.Auroras,
			MasterHueDeg = 140d,
			SliceHueStep = 52,
			ColorStrength = 0.8,
			AlphaLevel = 150,
			DynamicBackgroundLayout = BitmapFillLayout.Stretch,
			DynamicBackgroundImage = DynamicBackgroundImage.Auroras,
			BorderColor = ChartTools.ConvertFromString(ChartStrings.Get(31968)),
			BackgroundColor = ChartTools.ConvertFromString(ChartStrings.Get(31982)),
			BackgroundGradientColor = ChartTools.ConvertFromString(ChartStrings.Get(31956)),
			GraphBackgroundColor = ChartTools.ConvertFromString(ChartStrings.Get(31938)),
			GraphBackgroundGradientColor = ChartTools.ConvertFromString(ChartStrings.Get(31802)),
			AxisTitleColor = ChartTools.ConvertFromString(ChartStrings.Get(976)),
			AxisLabelColor = ChartTools.ConvertFromString(ChartStrings.Get(976)),
			AxisColor = ChartTools.ConvertFromString(ChartStrings.Get(976)),
			ChartTitleColor = ChartTools.ConvertFromString(ChartStrings.Get(809)),
			AnnotationTextColor = ChartTools.ConvertFromString(ChartStrings.Get(782)),
			AnnotationBorderColor = ChartTools.ConvertFromString(ChartStrings.Get(884)),
			DataCursorResultTableTextColor = ChartTools.ConvertFromString(ChartStrings.Get(31092)),
			View3DWallsColoring = new Wall3DColors()
			{
				GridStrip1 = ChartTools.ConvertFromString(ChartStrings.Get(866)),
				GridStrip2 = ChartTools.ConvertFromString(ChartStrings.Get(872)),
				Ambient = ChartTools.ConvertFromString(ChartStrings.Get(854)),
				Diffuse = ChartTools.ConvertFromString(ChartStrings.Get(860)),
				Specular = ChartTools.ConvertFromString(ChartStrings.Get(842)),
				Emissive = ChartTools.ConvertFromString(ChartStrings.Get(688)),
				SpecularPower = 4d
			},
			CustomPalette = new ValueRangePalette()
			{
				MinValue = 0d,
				Steps = new PaletteStepList()
				{
					new PaletteStep() { Color = ChartTools.ConvertFromString(ChartStrings.Get(702)), MaxValue = 1d },
					new PaletteStep() { Color = ChartTools.ConvertFromString(ChartStrings.Get(676)), MaxValue = 10d },
					new PaletteStep() { Color = ChartTools.ConvertFromString(ChartStrings.Get(658)), MaxValue = 25d },
					new PaletteStep() { Color = ChartTools.ConvertFromString(ChartStrings.Get(664)), MaxValue = 40d },
					new PaletteStep() { Color = ChartTools.ConvertFromString(ChartStrings.Get(646)), MaxValue = 55d },
					new PaletteStep() { Color = ChartTools.ConvertFromString(ChartStrings.Get(652)), MaxValue = 70d },
					new PaletteStep() { Color = ChartTools.ConvertFromString(ChartStrings.Get(762)), MaxValue = 80d },
					new PaletteStep() { Color = ChartTools.ConvertFromString(ChartStrings.Get(736)), MaxValue = 90d },
					new PaletteStep() { Color = ChartTools.ConvertFromString(ChartStrings.Get(750)), MaxValue = 100d }
				}
			}
		};

		/// <summary>
		/// Ten steps, the first ending at 1 and the rest every 10 from 20 to 100. MultiColorAxis is
		/// set, and this preset assigns no View3DWallsColoring.
		/// </summary>
		internal ThemeBasics BrushedMetal = new ThemeBasics()
		{
			Theme = ElvaRo.WinForms.Charting.ColorTheme.BrushedMetal,
			MasterHueDeg = 0d,
			SliceHueStep = 67,
			ColorStrength = 0.75,
			DynamicBackgroundImage = DynamicBackgroundImage.BrushedMetal,
			GradientStrength = 60d,
			AlphaLevel = 160,
			MultiColorAxis = true,
			BackgroundColor = ChartTools.ConvertFromString(ChartStrings.Get(724)),
			BackgroundGradientColor = ChartTools.ConvertFromString(ChartStrings.Get(706)),
			GraphBackgroundColor = ChartTools.ConvertFromString(ChartStrings.Get(555)),
			GraphBackgroundGradientColor = ChartTools.ConvertFromString(ChartStrings.Get(627)),
			AnnotationTextColor = ChartTools.ConvertFromString(ChartStrings.Get(64183)),
			AnnotationBorderColor = ChartTools.ConvertFromString(ChartStrings.Get(64160)),
			ChartTitleColor = ChartTools.ConvertFromString(ChartStrings.Get(31092)),
			ZoomRectcolor = ChartTools.ConvertFromString(ChartStrings.Get(64204)),
			DataCursorResultTableTextColor = ChartTools.ConvertFromString(ChartStrings.Get(31092)),
			CustomPalette = new ValueRangePalette()
			{
				MinValue = 0d,
				Steps = new PaletteStepList()
				{
					new PaletteStep() { Color = ChartTools.ConvertFromString(ChartStrings.Get(64030)), MaxValue = 1d },
					new PaletteStep() { Color = ChartTools.ConvertFromString(ChartStrings.Get(64119)), MaxValue = 20d },
					new PaletteStep() { Color = ChartTools.ConvertFromString(ChartStrings.Get(64125)), MaxValue = 30d },
					new PaletteStep() { Color = ChartTools.ConvertFromString(ChartStrings.Get(64075)), MaxValue = 40d },
					new PaletteStep() { Color = ChartTools.ConvertFromString(ChartStrings.Get(64945)), MaxValue = 50d },
					new PaletteStep() { Color = ChartTools.ConvertFromString(ChartStrings.Get(65017)), MaxValue = 60d },
					new PaletteStep() { Color = ChartTools.ConvertFromString(ChartStrings.Get(64999)), MaxValue = 70d },
					new PaletteStep() { Color = ChartTools.ConvertFromString(ChartStrings.Get(64815)), MaxValue = 80d },
					new PaletteStep() { Color = ChartTools.ConvertFromString(ChartStrings.Get(64532)), MaxValue = 90d },
					new PaletteStep() { Color = ChartTools.ConvertFromString(ChartStrings.Get(64514)), MaxValue = 100d }
				}
			}
		};

		/// <summary>
		/// Seven steps with MaxValue 1, 10, 30, 50, 70, 90, 110, so this palette tops out at 110
		/// while every other preset here ends at 100. The walls use SpecularPower 1.
		/// </summary>
		internal ThemeBasics Paper = new ThemeBasics()
		{
			Theme = ElvaRo.WinForms.Charting.ColorTheme.Paper,
			MasterHueDeg = 45d,
			SliceHueStep = 67,
			ColorStrength = 0.75,
			DynamicBackgroundImage = DynamicBackgroundImage.Paper,
			GradientStrength = 60d,
			AlphaLevel = 160,
			MultiColorAxis = true,
			BackgroundColor = ChartTools.ConvertFromString(ChartStrings.Get(65318)),
			BackgroundGradientColor = ChartTools.ConvertFromString(ChartStrings.Get(65324)),
			GraphBackgroundColor = ChartTools.ConvertFromString(ChartStrings.Get(31982)),
			GraphBackgroundGradientColor = ChartTools.ConvertFromString(ChartStrings.Get(65390)),
			AnnotationTextColor = ChartTools.ConvertFromString(ChartStrings.Get(64183)),
			AnnotationBorderColor = ChartTools.ConvertFromString(ChartStrings.Get(64160)),
			ChartTitleColor = ChartTools.ConvertFromString(ChartStrings.Get(65179)),
			ZoomRectcolor = ChartTools.ConvertFromString(ChartStrings.Get(64204)),
			DataCursorResultTableTextColor = ChartTools.ConvertFromString(ChartStrings.Get(31092)),
			View3DWallsColoring = new Wall3DColors()
			{
				GridStrip1 = ChartTools.ConvertFromString(ChartStrings.Get(37105)),
				GridStrip2 = ChartTools.ConvertFromString(ChartStrings.Get(37087)),
				Diffuse = ChartTools.ConvertFromString(ChartStrings.Get(31092)),
				SpecularPower = 1d
			},
			CustomPalette = new ValueRangePalette()
			{
				MinValue = 0d,
				Steps = new PaletteStepList()
				{
					new PaletteStep() { Color = ChartTools.ConvertFromString(ChartStrings.Get(38359)), MaxValue = 1d },
					new PaletteStep() { Color = ChartTools.ConvertFromString(ChartStrings.Get(38365)), MaxValue = 10d },
					new PaletteStep() { Color = ChartTools.ConvertFromString(ChartStrings.Get(38347)), MaxValue = 30d },
					new PaletteStep() { Color = ChartTools.ConvertFromString(ChartStrings.Get(38005)), MaxValue = 50d },
					new PaletteStep() { Color = ChartTools.ConvertFromString(ChartStrings.Get(38879)), MaxValue = 70d },
					new PaletteStep() { Color = ChartTools.ConvertFromString(ChartStrings.Get(39286)), MaxValue = 90d },
					new PaletteStep() { Color = ChartTools.ConvertFromString(ChartStrings.Get(39257)), MaxValue = 110d }
				}
			}
		};

		/// <summary>
		/// MasterHueDeg is -10, the only negative master hue among these presets. It is also the
		/// only one here that sets MultiColorSeries, and one of two that set ForceLabelsWhite, here
		/// to true. Six steps rise 1, 20, 40, 60, 80, 100.
		/// </summary>
		internal ThemeBasics RedCarbon = new ThemeBasics()
		{
			Theme = ElvaRo.WinForms.Charting.ColorTheme.RedCarbon,
			MasterHueDeg = -10d,
			SliceHueStep = 82,
			ColorStrength = 0.9,
			MultiColorAxis = true,
			MultiColorSeries = true,
			AlphaLevel = 160,
			ForceLabelsWhite = true,
			DynamicBackgroundLayout = BitmapFillLayout.Stretch,
			DynamicBackgroundImage = DynamicBackgroundImage.RedCarbon,
			BackgroundColor = ChartTools.ConvertFromString(ChartStrings.Get(39075)),
			BackgroundGradientColor = ChartTools.ConvertFromString(ChartStrings.Get(39490)),
			GraphBackgroundColor = ChartTools.ConvertFromString(ChartStrings.Get(40350)),
			GraphBackgroundGradientColor = ChartTools.ConvertFromString(ChartStrings.Get(31802)),
			GridColor = ChartTools.ConvertFromString(ChartStrings.Get(40324)),
			ZoomRectcolor = ChartTools.ConvertFromString(ChartStrings.Get(40439)),
			ColorToGradient = ChartTools.ConvertFromString(ChartStrings.Get(40423)),
			GradientStrength = 25d,
			BorderColor = ChartTools.ConvertFromString(ChartStrings.Get(40404)),
			ChartTitleColor = ChartTools.ConvertFromString(ChartStrings.Get(40737)),
			DataCursorResultTableTextColor = ChartTools.ConvertFromString(ChartStrings.Get(31092)),
			View3DWallsColoring = new Wall3DColors()
			{
				Specular = ChartTools.ConvertFromString(ChartStrings.Get(40774))
			},
			CustomPalette = new ValueRangePalette()
			{
				MinValue = 0d,
				Steps = new PaletteStepList()
				{
					new PaletteStep() { Color = ChartTools.ConvertFromString(ChartStrings.Get(40625)), MaxValue = 1d },
					new PaletteStep() { Color = ChartTools.ConvertFromString(ChartStrings.Get(40639)), MaxValue = 20d },
					new PaletteStep() { Color = ChartTools.ConvertFromString(ChartStrings.Get(40613)), MaxValue = 40d },
					new PaletteStep() { Color = ChartTools.ConvertFromString(ChartStrings.Get(40595)), MaxValue = 60d },
					new PaletteStep() { Color = ChartTools.ConvertFromString(ChartStrings.Get(40601)), MaxValue = 80d },
					new PaletteStep() { Color = ChartTools.ConvertFromString(ChartStrings.Get(40583)), MaxValue = 100d }
				}
			},
			customPaletteSteps = new ColorList()
			{
				ChartTools.ColorHSVA(-5d, 0.8, 1d, 1d),
				ChartTools.ColorHSVA(90d, 0d, 1d, 1d),
				ChartTools.ColorHSVA(60d, 1d, 1d, 1d)
			}
		};

		/// <summary>
		/// MasterHueDeg is 280, and ColorStrength and ColorSaturation are both 1. It is the only
		/// preset here that assigns ColorSaturation. Its palette again has six steps ending at 100,
		/// plus three customPaletteSteps colors.
		/// </summary>
		internal ThemeBasics WorldCyberSpace = new ThemeBasics()
		{
			Theme = ElvaRo.WinForms.Charting.ColorTheme.WorldCyberSpace,
			MasterHueDeg = 280d,
			SliceHueStep = 62,
			ColorStrength = 1d,
			ColorSaturation = 1d,
			ForceLabelsWhite = false,
			ChartTitleColor = ChartTools.ConvertFromString(ChartStrings.Get(40589)),
			AlphaLevel = 150,
			DynamicBackgroundLayout = BitmapFillLayout.Fit,
			DynamicBackgroundImage = DynamicBackgroundImage.WorldCyberSpace,
			BackgroundColor = ChartTools.ConvertFromString(ChartStrings.Get(40697)),
			BackgroundGradientColor = ChartTools.ConvertFromString(ChartStrings.Get(31020)),
			GraphBackgroundColor = ChartTools.ConvertFromString(ChartStrings.Get(40677)),
			GraphBackgroundGradientColor = ChartTools.ConvertFromString(ChartStrings.Get(31802)),
			DataCursorResultTableTextColor = ChartTools.ConvertFromString(ChartStrings.Get(31092)),
			View3DWallsColoring = new Wall3DColors()
			{
				Diffuse = ChartTools.ConvertFromString(ChartStrings.Get(31994)),
				Emissive = ChartTools.ConvertFromString(ChartStrings.Get(40669))
			},
			CustomPalette = new ValueRangePalette()
			{
				MinValue = 0d,
				Steps = new PaletteStepList()
				{
					new PaletteStep() { Color = ChartTools.ConvertFromString(ChartStrings.Get(41319)), MaxValue = 1d },
					new PaletteStep() { Color = ChartTools.ConvertFromString(ChartStrings.Get(41301)), MaxValue = 20d },
					new PaletteStep() { Color = ChartTools.ConvertFromString(ChartStrings.Get(41868)), MaxValue = 40d },
					new PaletteStep() { Color = ChartTools.ConvertFromString(ChartStrings.Get(41978)), MaxValue = 60d },
					new PaletteStep() { Color = ChartTools.ConvertFromString(ChartStrings.Get(41952)), MaxValue = 80d },
					new PaletteStep() { Color = ChartTools.ConvertFromString(ChartStrings.Get(41966)), MaxValue = 100d }
				}
			},
			customPaletteSteps = new ColorList()
			{
				ChartTools.ColorHSVA(300d, 0.8, 1d, 1d),
				ChartTools.ColorHSVA(180d, 1d, 1d, 1d),
				ChartTools.ColorHSVA(240d, 0.9, 1d, 1d)
			}
		};

		/// <summary>
		/// These three SharpDX matrices have no NonSerialized attribute and all start as
		/// Matrix.Identity, the transform that leaves every vector unchanged.
		/// </summary>
		private SharpDX.Matrix m_mtxIdentity = SharpDX.Matrix.Identity;
		private SharpDX.Matrix m_oldView = SharpDX.Matrix.Identity;
		private SharpDX.Matrix m_oldProjection = SharpDX.Matrix.Identity;
		/// <summary>
		/// The last zoom and the last view width and height start at -1, so the stored values begin
		/// negative until real ones are written.
		/// </summary>
		[NonSerialized]
		private float m_fLastZoom = -1f;
		[NonSerialized]
		private double m_dLastViewWidth = -1d;
		[NonSerialized]
		private double m_dLastViewHeight = -1d;
		/// <summary>
		/// Starts true, so annotation data counts as out of date when the chart is created.
		/// </summary>
		[NonSerialized]
		internal bool m_bAnnotationsDirty = true;
		/// <summary>
		/// The lists and annotation collections from here down are allocated once per chart
		/// instance. Annotations below and above are held apart, each with its own annotation list
		/// and render item list.
		/// </summary>
		[NonSerialized]
		private List<AnnotationRenderItem> m_listAnnotationItems = new List<AnnotationRenderItem>();
		[NonSerialized]
		private List<RectangleRD> m_listOccupiedRects = new List<RectangleRD>();
		[NonSerialized]
		private List<double> m_listValues = new List<double>();
		[NonSerialized]
		private List<TextShadow> m_listTextShadows = new List<TextShadow>();
		[NonSerialized]
		private List<int> m_listIndices = new List<int>();
		[NonSerialized]
		private List<TitleRenderItem> m_listTitleItems = new List<TitleRenderItem>();
		[NonSerialized]
		private List<MapItemTitle> m_listMapItemTitles = new List<MapItemTitle>();
		[NonSerialized]
		internal AnnotationXYList m_listAnnotationsXY = new AnnotationXYList();
		[NonSerialized]
		internal List<RectangleRD> m_listLabelRects = new List<RectangleRD>();
		[NonSerialized]
		internal List<RectangleRD> m_listTitleRects = new List<RectangleRD>();
		[NonSerialized]
		private AnnotationXYList m_listAnnotationsBelow = new AnnotationXYList();
		[NonSerialized]
		private List<AnnotationRenderItem> m_listAnnotationItemsBelow = new List<AnnotationRenderItem>();
		[NonSerialized]
		private AnnotationXYList m_listAnnotationsAbove = new AnnotationXYList();
		[NonSerialized]
		private List<AnnotationRenderItem> m_listAnnotationItemsAbove = new List<AnnotationRenderItem>();
		/// <summary>
		/// A single AnnotationXY created with the chart and kept in an internal field, so other
		/// parts of the partial class can reach the same object.
		/// </summary>
		[NonSerialized]
		internal AnnotationXY m_annotationTemp = new AnnotationXY();
		[NonSerialized]
		private AxisXList m_listAxesX = new AxisXList();
		[NonSerialized]
		private List<float> m_listAxisXPositions = new List<float>();
		[NonSerialized]
		private List<Alignment> m_listAxisXAlignments = new List<Alignment>();
		[NonSerialized]
		private List<XAxisTitleAlignmentVertical> m_listXAxisTitleAlignmentsTop = new List<XAxisTitleAlignmentVertical>();
		[NonSerialized]
		private List<XAxisTitleAlignmentVertical> m_listXAxisTitleAlignmentsBottom = new List<XAxisTitleAlignmentVertical>();
		[NonSerialized]
		private List<AlignmentVertical> m_listAlignmentsVertical = new List<AlignmentVertical>();
		[NonSerialized]
		private List<Alignment> m_listAlignmentsLeft = new List<Alignment>();
		[NonSerialized]
		private List<Alignment> m_listAlignmentsRight = new List<Alignment>();
		/// <summary>
		/// Both the X and the Y axis layout flags start true, so both axis layouts count as dirty
		/// on creation.
		/// </summary>
		[NonSerialized]
		private bool m_bAxisXLayoutDirty = true;
		[NonSerialized]
		private AxisYList m_listAxesY = new AxisYList();
		[NonSerialized]
		private List<float> m_listAxisYPositions = new List<float>();
		[NonSerialized]
		private bool m_bAxisYLayoutDirty = true;
		[NonSerialized]
		private int m_iLastSelected = -1;
		[NonSerialized]
		private List<string> m_listStrings = new List<string>();
		/// <summary>
		/// Both gesture points start at -1000, -1000, far from where a pointer inside the control
		/// would be. The PointInt start location and the pan velocity start at zero.
		/// </summary>
		private Point m_pointGestureLastLocation = new Point(-1000, -1000);
		private Point m_pointGestureStartLocation = new Point(-1000, -1000);
		private PointInt m_pointIntGestureStartLocation = new PointInt(0, 0);
		private System.Drawing.Size m_panVelocity = new System.Drawing.Size(0, 0);
		/// <summary>
		/// The scroll bar lists are internal, have no NonSerialized attribute and are created empty
		/// with the chart.
		/// </summary>
		internal HorizontalScrollBarList m_listHorizontalScrollBars = new HorizontalScrollBarList();
		internal VerticalScrollBarList m_listVerticalScrollBars = new VerticalScrollBarList();

		/// <summary>
		/// All field initializers above, including the seven theme presets, have already run when
		/// this body starts, so ibifn can use them.
		/// </summary>
		public LightningChart(RenderingSettings renderingSettings)
		{
			// This flag is set only while _LanneRen runs and is cleared once it returns, so code
			// reached during construction can tell it is running inside initialization.
			lmtfu = true;
			// No try/finally surrounds this call. If ibifn throws, the exception leaves the
			// constructor before lmtfu is reset, and the flag stays true on that partly built
			// instance.
			ibifn(renderingSettings);
			lmtfu = false;
		}


		/// <summary>
		/// <c>GetTotalChartCount</c> returns the number of existing LC instances, no matter
		/// which rendering mode they are using.
		/// </summary>
		/// <returns>Current number of LC instances</returns>
		public static int GetTotalChartCount()
		{
			// Reads the static lmthe. __embed_get_m_iChartCount below reads a different static,
			// lmthc, so the two can return different numbers.
			return lmthe;
		}
		/// <summary>
		/// Counts the logical processors this process may run on by counting the set bits in its
		/// affinity mask. This can be fewer than the machine has.
		/// </summary>
		internal static int __embed_GetLogicalProcessorCount()
		{
			int iProcessor = 0;
			// The Process object wraps an operating system handle. The using block disposes it on
			// return and on an exception.
			using (Process process = Process.GetCurrentProcess())
			{
				// The IntPtr affinity is cast through long to ulong so the right shift is
				// unsigned. Zeros shift in, a set top bit is still counted, and the mask reaches 0
				// after at most 64 shifts. Example: mask 11 (binary 1011) steps 11, 5, 2, 1,
				// counting at 11, 5 and 1 for a result of 3, and then 0 ends the loop.
				for (ulong iAffinityMask = (ulong)(long)process.ProcessorAffinity; iAffinityMask > 0; iAffinityMask >>= 1)
				{
					if ((iAffinityMask & 1) != 0)
						++iProcessor;
				}
			}
			// A mask of 0 skips the loop entirely and returns 0.
			return iProcessor;
		}

		/// <summary>
		/// Get the object on where the mouse pointer has been over.
		/// Useful for example showing tooltips.
		/// <para>Note that this object may not necessarily be an user interactive object, so typecast object to desired object after null check.</para>
		/// </summary>
		/// <returns>Object where pointer is over, though may return null. Use <c>object.GetType()</c> method to see actual chart object under pointer.</returns>
		public object GetActiveUserInteractiveDeviceOverObject()
		{
			// Returns null when there is no lmtbt instance, as well as when the object itself is
			// null. Callers must null-check before casting.
			if (lmtbt != null)
				return lmtbt.m_mouseOverUserInteractiveObject_LastTime;
			return null;
		}

		/// <summary>
		/// Internal accessor that returns the static lmthc as it stands at the moment of the call.
		/// </summary>
		internal static int __embed_get_m_iChartCount()
		{
			return lmthc;
		}
	}
	#endregion
}

/*
 * Waterfall series that turns a two-dimensional grid of surface points into strips, each running
 * from a base level up to the points' Y values. Each dependency property's change callback copies
 * the new value into an internal field and calls mtvhe with a flag, but only when the value really
 * differs, so the build code can read plain fields. mtyqa is the build step: it derives a
 * base-level copy and a colored copy of the grid, projects them through the owning View3D, and
 * hands everything with the wireframe settings to the rendering engine's mudzu. The small bool
 * overrides map the wireframe and contour enums to flags, and mtyqa passes two of them to mudzu.
 */
using System;
using System.ComponentModel;
using System.Windows;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.ChartingMVVM.Titles;
using ElvaRo.WPF.ChartingMVVM.Views.View3D;

namespace ElvaRo.WPF.ChartingMVVM.Series3D;

/// <summary>
/// Waterfall series. Shows multiple waterfall areas stacked Z direction. As a specialty, the
/// strips can be freely bent, in X and Z directions.
/// </summary>
[Serializable]
[Description("Waterfall series. Shows multiple waterfall areas stacked Z direction. As a specialty, the strips can be freely bent, in X and Z directions.")]
public class WaterfallSeries3D : SurfaceSeries3DBase
{
	/// <summary>
	/// Identifies direction of normal vectors.
	/// This is a dependency property.
	/// </summary>
	public static readonly DependencyProperty LightedSurfaceProperty = DependencyProperty.Register(jjkxj.mudtt(71427), typeof(LightedSide), typeof(WaterfallSeries3D), new PropertyMetadata(LightedSide.Front, m_doLightedSideChanged));

	/// <summary>
	/// Identifies the base level property.
	/// This is a dependency property.
	/// </summary>
	public static readonly DependencyProperty BaseLevelProperty = DependencyProperty.Register(jjkxj.mudtt(71528), typeof(double), typeof(WaterfallSeries3D), new PropertyMetadata(0.0, m_doBaseLevelChanged));

	/// <summary>
	/// Identifies the contour line type property.
	/// This is a dependency property.
	/// </summary>
	public static readonly DependencyProperty ContourLineTypeProperty = DependencyProperty.Register(jjkxj.mudtt(71522), typeof(WaterfallContourLineType), typeof(WaterfallSeries3D), new PropertyMetadata(WaterfallContourLineType.FastColorZones, m_doContourTypeChanged));

	/// <summary>
	/// Identifies the wireframe type property.
	/// This is a dependency property.
	/// </summary>
	public static readonly DependencyProperty WireframeTypeProperty = DependencyProperty.Register(jjkxj.mudtt(71538), typeof(WaterfallWireframeType), typeof(WaterfallSeries3D), new PropertyMetadata(WaterfallWireframeType.WireframePalettedByY, m_doWireframeTypeChanged));

	/// <summary>
	/// Identifies the fill property.
	/// This is a dependency property.
	/// </summary>
	public static readonly DependencyProperty FillProperty = DependencyProperty.Register(jjkxj.mudtt(71488), typeof(IntensityFillStyle), typeof(WaterfallSeries3D), new PropertyMetadata(IntensityFillStyle.Paletted, m_doFillStyleChanged));

	/// <summary>
	/// Cached copy of BaseLevel, kept in sync by m_doBaseLevelChanged and read by mtyqa and muekj.
	/// Its default of 0 matches the property default.
	/// </summary>
	internal double m_dBaseLevel;

	/// <summary>
	/// Cached copy of ContourLineType. The initializer matches the dependency property default, so
	/// the cache agrees with the property before any change callback has run.
	/// </summary>
	internal WaterfallContourLineType m_contourLineStyle = WaterfallContourLineType.FastColorZones;

	/// <summary>
	/// Cached copy of WireframeType, read by muekc and muekd. The initializer matches the
	/// dependency property default.
	/// </summary>
	internal WaterfallWireframeType m_wireframeStyle = WaterfallWireframeType.WireframePalettedByY;

	/// <summary>
	/// Gets or sets surface side which is being lit correctly. This is a dependency property.
	/// </summary>
	[Description("Gets or sets surface side which is being lit correctly. This is a dependency property.")]
	public LightedSide LightedSurface
	{
		get
		{
			// The getter reads the dependency property itself, not the muaxy field that the change
			// callback derives from it.
			return (LightedSide)GetValue(LightedSurfaceProperty);
		}
		set
		{
			SetValue(LightedSurfaceProperty, value);
		}
	}

	/// <summary>
	/// Gets or sets base level (Y value). This is a dependency property.
	/// </summary>
	[Description("Gets or sets base level (Y value). This is a dependency property.")]
	public double BaseLevel
	{
		get
		{
			return (double)GetValue(BaseLevelProperty);
		}
		set
		{
			SetValue(BaseLevelProperty, value);
		}
	}

	/// <summary>
	/// Gets or sets contour line type. This is a dependency property.
	/// </summary>
	[Description("Gets or sets contour line type. This is a dependency property.")]
	public WaterfallContourLineType ContourLineType
	{
		get
		{
			return (WaterfallContourLineType)GetValue(ContourLineTypeProperty);
		}
		set
		{
			SetValue(ContourLineTypeProperty, value);
		}
	}

	/// <summary>
	/// Gets or sets wireframe style. This is a dependency property.
	/// </summary>
	[Description("Gets or sets wireframe style. This is a dependency property.")]
	public WaterfallWireframeType WireframeType
	{
		get
		{
			return (WaterfallWireframeType)GetValue(WireframeTypeProperty);
		}
		set
		{
			SetValue(WireframeTypeProperty, value);
		}
	}

	/// <summary>
	/// Gets or sets surface fill. This is a dependency property.
	/// </summary>
	[Description("Gets or sets surface fill. This is a dependency property.")]
	public IntensityFillStyle Fill
	{
		get
		{
			return (IntensityFillStyle)GetValue(FillProperty);
		}
		set
		{
			SetValue(FillProperty, value);
		}
	}

	/// <summary>
	/// Parameterless form, with no owner and primary bindings on all three axes, used by
	/// CreateInstanceCore and by XAML-style construction.
	/// </summary>
	public WaterfallSeries3D()
		: base(null, Axis3DBinding.Primary, Axis3DBinding.Primary, Axis3DBinding.Primary)
	{
	}

	public WaterfallSeries3D(View3D owner, Axis3DBinding xAxis, Axis3DBinding yAxis, Axis3DBinding zAxis)
		: base(owner, xAxis, yAxis, zAxis)
	{
	}

	protected override void Dispose(bool disposing)
	{
		base.Dispose(disposing);
	}

	/// <summary>
	/// Runs the base palette setup first, so that m_palette exists, then makes this series default
	/// to a gradient palette.
	/// </summary>
	protected override void CreatePalette()
	{
		base.CreatePalette();
		m_palette.m_type = PaletteType.Gradient;
		// SetCurrentValue updates the dependency property to match the field without replacing a
		// local value or binding the user may set later.
		m_palette.SetCurrentValue(ValueRangePalette.TypeProperty, m_palette.m_type);
	}

	protected override void CreateTitle()
	{
		base.CreateTitle();
		// The default title text is set on the field and then mirrored into the Text property, in
		// the same way as the palette type.
		m_title.m_strTitleText = jjkxj.mudtt(71020);
		m_title.SetCurrentValue(TitleBase.TextProperty, m_title.m_strTitleText);
	}

	protected override void CreateWireframeOffset()
	{
		base.CreateWireframeOffset();
		// Shifts the wireframe 0.1 toward negative Z. The double equals float 0.1 widened to
		// double, so the cast at the start of mtyqa yields exactly -0.1f.
		m_wireframeOffset.SetValues(0.0, 0.0, -0.10000000149011612);
	}

	/// <summary>
	/// True for the four wireframe styles listed. Any other WaterfallWireframeType value gives
	/// false. mtyqa passes the result to mudzu.
	/// </summary>
	internal override bool muekc()
	{
		if (m_wireframeStyle == WaterfallWireframeType.Wireframe || m_wireframeStyle == WaterfallWireframeType.WireframePalettedByY || m_wireframeStyle == WaterfallWireframeType.WireframeSourcePointColored || m_wireframeStyle == WaterfallWireframeType.WireframePalettedByValue)
		{
			return true;
		}
		return false;
	}

	internal override void muegk(ChartNode node)
	{
		// Every link in the chain up to the chart's waterfall list is checked before the removal.
		// The cast throws InvalidCastException if node is not a WaterfallSeries3D.
		if (mtqxf && mtucu != null && mtucu.Chart != null && mtucu.Chart.m_view3D.m_listWaterfallSeries3D != null)
		{
			mtucu.Chart.m_view3D.m_listWaterfallSeries3D.Remove((WaterfallSeries3D)node);
		}
	}

	internal override bool muekd()
	{
		// Only WireframeSourcePointColored gives true. This is the second flag handed to mudzu in
		// mtyqa.
		if (m_wireframeStyle == WaterfallWireframeType.WireframeSourcePointColored)
		{
			return true;
		}
		return false;
	}

	internal override bool muekf()
	{
		// True for either of the two fast zone contour types.
		return m_contourLineStyle == WaterfallContourLineType.FastColorZones || m_contourLineStyle == WaterfallContourLineType.FastPalettedZones;
	}

	internal override bool mueki()
	{
		// A narrower check than muekf: only the paletted fast zones count.
		return m_contourLineStyle == WaterfallContourLineType.FastPalettedZones;
	}

	internal override void mtyqa()
	{
		// Old buffers are released before any early return, so a series whose data became empty or
		// too small renders nothing instead of stale geometry.
		DisposeStaticBuffers(true, true, true);
		if (mtqcj == null)
		{
			return;
		}
		// If any of the three fields is missing, muegn is called with the chart's view before the
		// geometry is built.
		if (mtywy == null || mtywz == null || mtyxa == null)
		{
			muegn(mtqcj.m_view3D);
		}
		// Returns on null data or when either dimension is zero.
		if (m_data == null || m_data.GetLength(0) == 0 || m_data.GetLength(1) == 0)
		{
			return;
		}
		int sizeX = 0;
		int sizeY = 0;
		sizeX = m_data.GetLength(0);
		sizeY = m_data.GetLength(1);
		m_bMinMaxCalculated = false;
		// One strip lies between each pair of neighbouring rows along dimension 0: sizeX = 5 gives
		// 4 strips, and sizeX = 1 gives 0, which returns here.
		int stripCount = sizeX - 1;
		if (stripCount < 1)
		{
			return;
		}
		View3D view3DParent = mtucu as View3D;
		// mtzds is also run on baseLevelData at the next step, so the data grid and the base grid
		// go through the same projection.
		SharpDX.Vector3[][] dataPoints = view3DParent.mtzds(m_data, this);
		SurfacePoint[,] baseLevelData = new SurfacePoint[sizeX, sizeY];
		PointDouble3DColored[,] coloredPoints = new PointDouble3DColored[sizeX, sizeY];
		// The outer loop runs over dimension 1 and the inner loop over dimension 0, so j indexes
		// strips and i indexes points along a strip, the same layout muekj assumes.
		for (int i = 0; i < sizeY; i++)
		{
			for (int j = 0; j < sizeX; j++)
			{
				SurfacePoint surfacePoint = m_data[j, i];
				baseLevelData[j, i].X = surfacePoint.X;
				// The base copy keeps X and Z but flattens Y to the base level, so each data point
				// has a floor point directly below or above it.
				baseLevelData[j, i].Y = m_dBaseLevel;
				baseLevelData[j, i].Z = surfacePoint.Z;
				coloredPoints[j, i].X = surfacePoint.X;
				coloredPoints[j, i].Y = surfacePoint.Y;
				coloredPoints[j, i].Z = surfacePoint.Z;
				// The color is converted with mtssf, while X, Y and Z are copied unchanged.
				coloredPoints[j, i].Color = surfacePoint.Color.mtssf();
			}
		}
		SharpDX.Vector3[][] baselevelPoints = view3DParent.mtzds(baseLevelData, this);
		// The double offset from CreateWireframeOffset is narrowed to float for the engine vector.
		SharpDX.Vector3 offset = new SharpDX.Vector3((float)m_wireframeOffset.m_dX, (float)m_wireframeOffset.m_dY, (float)m_wireframeOffset.m_dZ);
		// The counts passed are strips (sizeX - 1) and points per strip (sizeY). The arrays and
		// several engine fields go by ref, so mudzu may replace or fill them.
		mtqcj.m_rd.mudzu(ref muaxn, ref muaxu, ref muaxo, (RenderingEngineBase.xwbyv)m_fillStyle, (jjkng)m_wireframeStyle, muekc(), muekd(), m_lineStyleWireframe.mtsnw.mtssf(), (float)m_lineStyleWireframe.m_dWidth, (jjkmw)m_lineStyleWireframe.m_enumPattern, m_lineStyleWireframe.m_iPatternScale, offset, (jjkmy)m_lineStyleWireframe.m_enumLineOptimization, stripCount, sizeY, ref dataPoints, ref baselevelPoints, ref coloredPoints, m_dBaseLevel, muayi, muaxy, m_bSuppressLighting, ref muaxs, ref muaxt, ref muaxx);
		// Cleared after a finished build. The early returns above leave it untouched.
		mtyin = false;
	}

	internal override string mueig()
	{
		// Returns an empty string rather than null when no title exists.
		if (m_title == null)
		{
			return "";
		}
		return m_title.m_strTitleText;
	}

	/// <summary>
	/// yPos selects a strip along dimension 0 and must stay below GetLength(0) - 1, because the
	/// next row is read too. The four corners are the base and top of point [yPos, xPos] and then
	/// of point [yPos + 1, xPos]. For yPos = 2 and xPos = 3 they come from m_data[2,3] and
	/// m_data[3,3]. Each point's Value is used as the intensity of both its base and top corner.
	/// </summary>
	internal override void muekj(int yPos, int xPos, out double x, out double y, out double z, out double x2, out double y2, out double z2, out double x3, out double y3, out double z3, out double x4, out double y4, out double z4, out double intensity, out double intensity2, out double intensity3, out double intensity4)
	{
		SurfacePoint surfacePoint = m_data[yPos, xPos];
		SurfacePoint surfacePoint2 = m_data[yPos + 1, xPos];
		x = surfacePoint.X;
		y = m_dBaseLevel;
		z = surfacePoint.Z;
		x2 = surfacePoint.X;
		y2 = surfacePoint.Y;
		z2 = surfacePoint.Z;
		intensity = (intensity2 = surfacePoint.Value);
		x3 = surfacePoint2.X;
		y3 = m_dBaseLevel;
		z3 = surfacePoint2.Z;
		x4 = surfacePoint2.X;
		y4 = surfacePoint2.Y;
		z4 = surfacePoint2.Z;
		intensity4 = (intensity3 = surfacePoint2.Value);
	}

	internal static void m_doLightedSideChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
	{
		WaterfallSeries3D obj = (WaterfallSeries3D)sender;
		// Front maps to muaxy = true, and any other LightedSide maps to false. mtvhe runs only
		// when this flag flips.
		bool flag = (LightedSide)e.NewValue == LightedSide.Front;
		if (obj.muaxy != flag)
		{
			obj.muaxy = flag;
			obj.mtvhe(32u, null);
		}
	}

	internal static void m_doBaseLevelChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
	{
		WaterfallSeries3D obj = (WaterfallSeries3D)sender;
		double newLevel = (double)e.NewValue;
		// The equality check stops a redundant mtvhe call when the new value is the same as the
		// cached level.
		if (obj.m_dBaseLevel != newLevel)
		{
			obj.m_dBaseLevel = newLevel;
			obj.mtvhe(32u, null);
		}
	}

	internal static void m_doContourTypeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
	{
		WaterfallSeries3D waterfallSeries3D = (WaterfallSeries3D)sender;
		WaterfallContourLineType waterfallContourLineType = (WaterfallContourLineType)e.NewValue;
		if (waterfallSeries3D.m_contourLineStyle != waterfallContourLineType)
		{
			waterfallSeries3D.m_contourLineStyle = waterfallContourLineType;
			// Contour changes use flag 64, while base level and lighting changes use 32.
			waterfallSeries3D.mtvhe(64u, null);
		}
	}

	internal static void m_doWireframeTypeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
	{
		WaterfallSeries3D waterfallSeries3D = (WaterfallSeries3D)sender;
		WaterfallWireframeType waterfallWireframeType = (WaterfallWireframeType)e.NewValue;
		if (waterfallSeries3D.m_wireframeStyle != waterfallWireframeType)
		{
			waterfallSeries3D.m_wireframeStyle = waterfallWireframeType;
			// Wireframe style changes share flag 64 with contour changes.
			waterfallSeries3D.mtvhe(64u, null);
		}
	}

	internal static void m_doFillStyleChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
	{
		WaterfallSeries3D obj = (WaterfallSeries3D)sender;
		// The public IntensityFillStyle is turned into the internal SurfaceFillStyle by muays
		// before the comparison, so two public values that map to the same internal style cause no
		// update.
		SurfaceFillStyle fillStyle = muays((IntensityFillStyle)e.NewValue);
		if (obj.m_fillStyle != fillStyle)
		{
			obj.m_fillStyle = fillStyle;
			// 96 combines the bits of 32 and 64, so a fill change raises both flags used by the
			// other callbacks.
			obj.mtvhe(96u, null);
		}
	}

	protected override Freezable CreateInstanceCore()
	{
		// Freezable needs this override to create fresh instances when cloning.
		return new WaterfallSeries3D();
	}

	public override string ToString()
	{
		// Returns an empty string instead of the default type name.
		return "";
	}
}

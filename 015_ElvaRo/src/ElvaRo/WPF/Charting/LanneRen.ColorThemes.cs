/*
 * Applies a color theme to a chart control by pushing one set of colors into the elements of
 * whichever views exist. SetTheme either hands eight preset themes to ApplyThemeBasics and
 * returns, or builds a table of local colors from DefaultColors. It then overrides that table for
 * SkyBlue and LightGray, derives faded tick and grid colors from it, and writes them into the XY,
 * 3D, polar, Smith and 3D pie views and into both scroll-bar lists. Each view is skipped when its
 * field is null, so only views that already exist are recolored. The theme reached through the
 * table path is finally stored in rbked.
 */
using ElvaRo.Common.InternalExtensions;
using System;
using System.Windows;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Media;
using Microsoft.Win32;

namespace ElvaRo.WPF.Charting
{
	/// <summary>
	/// Chart control.
	/// </summary>
	public
		sealed partial class LightningChart
		: ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
	{
		/// <summary>
		/// Selects colors for theme and assigns them in place to the chart objects that exist now;
		/// nothing is returned. It walks only the lists and parts present at call time, so elements
		/// added later are not recolored by this call. Any theme not matched by the preset checks
		/// or by SkyBlue and LightGray keeps the DefaultColors table unchanged.
		/// </summary>
		void SetTheme(ElvaRo.WPF.Charting.ColorTheme theme)
		{
			// Eight themes are complete presets handled by ApplyThemeBasics. Each of these
			// branches returns before the local table below is built, and so also before the final
			// assignment to rbked.
			if (theme == ColorTheme.CustomDynamicTheme)
			{
				ApplyThemeBasics(CustomDynamicTheme);
				return;
			}
			if (theme == ColorTheme.Magma)
			{
				// Preset colors come from members of this class: the enum value Magma maps to
				// RedMagmaTheme, and the other seven map to members with matching names.
				ApplyThemeBasics(RedMagmaTheme);
				return;
			}
			if (theme == ColorTheme.TurquoiseHexagon)
			{
				ApplyThemeBasics(TurquoiseHexagon);
				return;
			}
			if (theme == ColorTheme.Paper)
			{
				ApplyThemeBasics(Paper);
				return;
			}
			if (theme == ColorTheme.Auroras)
			{
				ApplyThemeBasics(Auroras);
				return;
			}
			if (theme == ColorTheme.BrushedMetal)
			{
				ApplyThemeBasics(BrushedMetal);
				return;
			}
			if (theme == ColorTheme.RedCarbon)
			{
				ApplyThemeBasics(RedCarbon);
				return;
			}
			if (theme == ColorTheme.WorldCyberSpace)
			{
				ApplyThemeBasics(WorldCyberSpace);
				return;
			}


			// Series palette for the table path. Each series kind picks entries in turn with i %
			// custom.Length, so with three entries five series get indices 0, 1, 2, 0, 1. An empty
			// palette would make that modulo throw DivideByZeroException as soon as one series is
			// colored.
			ElvaRo.RenderingDefinitions.ColorRD[] custom = DefaultColors.SeriesForBlackBackground.ToArray();
			// Every local below starts from a DefaultColors entry converted with ToColorRD, so
			// themes other than SkyBlue and LightGray use these values unchanged. A local's role
			// is fixed by where it is passed later, not by its name. For example, axisColor is
			// written to the chart title, and titleColor and borderColor fill the graph area.
			ElvaRo.RenderingDefinitions.ColorRD backgroundColor = DefaultColors.Background.ToColorRD();
			ElvaRo.RenderingDefinitions.ColorRD backgroundColor2 = DefaultColors.BackgroundGradient.ToColorRD();
			ElvaRo.RenderingDefinitions.ColorRD titleColor = DefaultColors.GraphBackground.ToColorRD();
			ElvaRo.RenderingDefinitions.ColorRD borderColor = DefaultColors.GraphBackgroundGradient.ToColorRD();
			ElvaRo.RenderingDefinitions.ColorRD axisColor = DefaultColors.Title.ToColorRD();
			ElvaRo.RenderingDefinitions.ColorRD axisTextColor = DefaultColors.GraphBorder.ToColorRD();
			ElvaRo.RenderingDefinitions.ColorRD borderColor2 = DefaultColors.AxisTitle.ToColorRD();
			ElvaRo.RenderingDefinitions.ColorRD majorGridColor = DefaultColors.XAxis.ToColorRD();
			ElvaRo.RenderingDefinitions.ColorRD polarAxisTextColor = DefaultColors.PolarAxis.ToColorRD();
			ElvaRo.RenderingDefinitions.ColorRD polarTickColor = DefaultColors.YAxis.ToColorRD();
			ElvaRo.RenderingDefinitions.ColorRD polarMajorGridColor = DefaultColors.AxisNibs2D.ToColorRD();
			ElvaRo.RenderingDefinitions.ColorRD polarMinorGridColor = DefaultColors.AxisNibs3D.ToColorRD();
			ElvaRo.RenderingDefinitions.ColorRD polarAxisColor = DefaultColors.AxisMajorDivTick.ToColorRD();
			ElvaRo.RenderingDefinitions.ColorRD annotationLineColor = DefaultColors.AxisMajorDivTick3D.ToColorRD();
			ElvaRo.RenderingDefinitions.ColorRD annotationArrowColor = DefaultColors.AxisLabels.ToColorRD();
			ElvaRo.RenderingDefinitions.ColorRD annotationColorBack1 = DefaultColors.AnnotationBorder.ToColorRD();
			ElvaRo.RenderingDefinitions.ColorRD annotationColorBack2 = DefaultColors.AnnotationArrow.ToColorRD();
			ElvaRo.RenderingDefinitions.ColorRD annotationColorBack = DefaultColors.AnnotFill.ToColorRD();
			ElvaRo.RenderingDefinitions.ColorRD annotationTextColor = DefaultColors.AnnotFillGradient.ToColorRD();
			ElvaRo.RenderingDefinitions.ColorRD legendBoxBackgroundColor = DefaultColors.Annottext.ToColorRD();
			ElvaRo.RenderingDefinitions.ColorRD legendBoxBackgroundColor2 = DefaultColors.LegendBox.ToColorRD();
			ElvaRo.RenderingDefinitions.ColorRD legendBoxTitleColor = DefaultColors.LegendBoxGradient.ToColorRD();
			ElvaRo.RenderingDefinitions.ColorRD legendBoxBorderColor = DefaultColors.LegendBoxBorder.ToColorRD();
			ElvaRo.RenderingDefinitions.ColorRD legendBoxCategoryColor = DefaultColors.LegendBoxCategory.ToColorRD();
			ElvaRo.RenderingDefinitions.ColorRD legendBoxShadowColor = DefaultColors.LegendBoxText.ToColorRD();
			ElvaRo.RenderingDefinitions.ColorRD legendBoxItemColor = DefaultColors.LegendBoxCheckBox.ToColorRD();
			ElvaRo.RenderingDefinitions.ColorRD legendBoxValueText = DefaultColors.LegendBoxCheckMark.ToColorRD();
			ElvaRo.RenderingDefinitions.ColorRD legendBoxUnitText = DefaultColors.LegendBoxShadow.ToColorRD();
			// scrollBarBG1 and scrollBarBG2 read one source here, and so do the button pair and
			// the thumb pair below. Both named themes also give each pair equal values, so zoom
			// and zoom-out rectangles are drawn alike on this path.
			ElvaRo.RenderingDefinitions.ColorRD scrollBarBG1 = DefaultColors.LegendBoxValueLabels.ToColorRD();
			ElvaRo.RenderingDefinitions.ColorRD scrollBarBG2 = DefaultColors.LegendBoxValueLabels.ToColorRD();
			ElvaRo.RenderingDefinitions.ColorRD scrollBarBorder = DefaultColors.LineSeriesCursor.ToColorRD();
			ElvaRo.RenderingDefinitions.ColorRD buttonBackgroundColor = DefaultColors.ZoomRectangle.ToColorRD();
			ElvaRo.RenderingDefinitions.ColorRD buttonBackgroundColor2 = DefaultColors.ZoomRectangle.ToColorRD();
			ElvaRo.RenderingDefinitions.ColorRD thumbBackground = DefaultColors.ZoomRectangleFill.ToColorRD();
			ElvaRo.RenderingDefinitions.ColorRD thumbBackground2 = DefaultColors.ZoomRectangleFill.ToColorRD();
			// buttonSymbolColor is the only color local not read from DefaultColors. No element is
			// assigned this color directly; it is only the target that palette entries are blended
			// toward when useLowOpacityLines is set.
			ElvaRo.RenderingDefinitions.ColorRD buttonSymbolColor = ElvaRo.RenderingDefinitions.ColorRD.White;
			ElvaRo.RenderingDefinitions.ColorRD scrollButtonSymbol = DefaultColors.ScrollBar_BackgroundFill_Color.ToColorRD();
			ElvaRo.RenderingDefinitions.ColorRD scrollBarButtonBorder = DefaultColors.ScrollBar_BackgroundFill_GradientColor.ToColorRD();
			ElvaRo.RenderingDefinitions.ColorRD scrollBarButtonBackground = DefaultColors.ScrollBar_Border_Color1.ToColorRD();
			ElvaRo.RenderingDefinitions.ColorRD scrollBarButtonBackground2 = DefaultColors.ScrollBar_Border_Color2.ToColorRD();
			ElvaRo.RenderingDefinitions.ColorRD scrollBarThumbBorder = DefaultColors.ScrollBar_ButtonOptions_BorderColor.ToColorRD();
			ElvaRo.RenderingDefinitions.ColorRD scrollBarThumbBackground = DefaultColors.ScrollBar_ButtonOptions_Color1.ToColorRD();
			ElvaRo.RenderingDefinitions.ColorRD scrollBarThumbBackground2 = DefaultColors.ScrollBar_ButtonOptions_Color2.ToColorRD();
			ElvaRo.RenderingDefinitions.ColorRD scrollBarButtonSymbol1 = DefaultColors.ScrollBar_ButtonOptions_Icon_BorderColor.ToColorRD();
			ElvaRo.RenderingDefinitions.ColorRD scrollBarButtonSymbol2 = DefaultColors.ScrollBar_ButtonOptions_Icon_Color1.ToColorRD();
			ElvaRo.RenderingDefinitions.ColorRD scrollButtonSymbolBorder = DefaultColors.ScrollBar_ButtonOptions_Icon_Color2.ToColorRD();
			ElvaRo.RenderingDefinitions.ColorRD scrollBarThumbButtonBorder = DefaultColors.ScrollBar_ScrollThumbOptions_BorderColor.ToColorRD();
			ElvaRo.RenderingDefinitions.ColorRD scrollBarThumbButtonBackground = DefaultColors.ScrollBar_ScrollThumbOptions_Color1.ToColorRD();
			ElvaRo.RenderingDefinitions.ColorRD scrollBarThumbButtonBackground2 = DefaultColors.ScrollBar_ScrollThumbOptions_Color2.ToColorRD();
			ElvaRo.RenderingDefinitions.ColorRD dataCursorTextColor = DefaultColors.DataCursorTableText.ToColorRD();
			// pieBrightnessModifier is used only as the alpha argument of ColorWithAlpha for polar
			// area-series fills, not for pie slices.
			int pieBrightnessModifier = 160;

			// When true, series colors are mixed 50 toward buttonSymbolColor by CalculateGradient
			// before use. Only the SkyBlue and LightGray branches set it, so the default path
			// keeps palette entries as they are.
			bool useLowOpacityLines = false;
			// A freshly constructed Wall3DColors that this method never modifies, so on this path
			// the 3D walls get whatever its constructor sets, for every theme.
			Wall3DColors wallColors = new Wall3DColors();

			// SkyBlue overrides every table entry except pieBrightnessModifier and wallColors. It
			// switches to the DefaultColors.Series palette instead of the one used for black
			// backgrounds.
			if (theme == ColorTheme.SkyBlue)
			{
				custom = DefaultColors.Series.ToArray();
				backgroundColor = ElvaRo.RenderingDefinitions.ColorRD.White;
				backgroundColor2 = ElvaRo.RenderingDefinitions.ColorRD.SteelBlue;
				// The graph-area fill colors are mixed from the two background colors with
				// CalculateGradient at 10 and 30. They therefore depend on the two assignments
				// just above, which must stay before these lines.
				titleColor = backgroundColor.CalculateGradient(backgroundColor2, 10);
				borderColor = backgroundColor.CalculateGradient(backgroundColor2, 30);
				axisColor = ElvaRo.RenderingDefinitions.ColorRD.White;
				axisTextColor = ElvaRo.RenderingDefinitions.ColorRD.DarkBlue;
				borderColor2 = ElvaRo.RenderingDefinitions.ColorRD.RoyalBlue;
				majorGridColor = ElvaRo.RenderingDefinitions.ColorRD.RoyalBlue;
				polarAxisTextColor = ElvaRo.RenderingDefinitions.ColorRD.RoyalBlue;
				polarTickColor = ElvaRo.RenderingDefinitions.ColorRD.RoyalBlue;
				polarMajorGridColor = ElvaRo.RenderingDefinitions.ColorRD.AliceBlue;
				polarMinorGridColor = ElvaRo.RenderingDefinitions.ColorRD.AliceBlue;
				// polarAxisColor and annotationLineColor carry alpha 200. The derivation after the
				// branches halves and quarters that alpha with integer division: 200/2 = 100 for
				// minor ticks, 200/4 = 50 for major grids, and 100/4 = 25 for minor grids.
				polarAxisColor = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(200, 0, 0, 0);
				annotationLineColor = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(200, 0, 0, 0);
				annotationArrowColor = ElvaRo.RenderingDefinitions.ColorRD.MidnightBlue;
				annotationColorBack1 = ElvaRo.RenderingDefinitions.ColorRD.DarkBlue;
				annotationColorBack2 = ElvaRo.RenderingDefinitions.ColorRD.DarkBlue;
				annotationColorBack = ElvaRo.RenderingDefinitions.ColorRD.SkyBlue;
				annotationTextColor = ElvaRo.RenderingDefinitions.ColorRD.MidnightBlue;
				legendBoxBackgroundColor = ElvaRo.RenderingDefinitions.ColorRD.White;
				legendBoxBackgroundColor2 = ElvaRo.RenderingDefinitions.ColorRD.DodgerBlue;
				legendBoxTitleColor = ElvaRo.RenderingDefinitions.ColorRD.MidnightBlue;
				legendBoxBorderColor = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(160, 0, 0, 200);
				legendBoxCategoryColor = ElvaRo.RenderingDefinitions.ColorRD.Cyan;
				legendBoxShadowColor = ElvaRo.RenderingDefinitions.ColorRD.AliceBlue;
				legendBoxItemColor = ElvaRo.RenderingDefinitions.ColorRD.MidnightBlue;
				legendBoxValueText = ElvaRo.RenderingDefinitions.ColorRD.Aqua;
				legendBoxUnitText = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(160, 0, 0, 64);
				scrollBarBG1 = ElvaRo.RenderingDefinitions.ColorRD.AliceBlue;
				scrollBarBG2 = ElvaRo.RenderingDefinitions.ColorRD.AliceBlue;
				scrollBarBorder = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(120, ElvaRo.RenderingDefinitions.ColorRD.Navy);
				buttonBackgroundColor = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(200, 0, 0, 100);
				buttonBackgroundColor2 = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(200, 0, 0, 100);
				thumbBackground = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(30, 0, 192, 255);
				thumbBackground2 = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(30, 0, 192, 255);
				buttonSymbolColor = ElvaRo.RenderingDefinitions.ColorRD.MidnightBlue;
				// Turns on the palette blend, here toward MidnightBlue, which this branch sets as
				// buttonSymbolColor just above.
				useLowOpacityLines = true;
				scrollButtonSymbol = ElvaRo.RenderingDefinitions.ColorRD.White;
				scrollBarButtonBorder = ElvaRo.RenderingDefinitions.ColorRD.SteelBlue;
				scrollBarButtonBackground = ElvaRo.RenderingDefinitions.ColorRD.SteelBlue;
				scrollBarButtonBackground2 = ElvaRo.RenderingDefinitions.ColorRD.LightSteelBlue;
				scrollBarThumbBorder = ElvaRo.RenderingDefinitions.ColorRD.LightSteelBlue;
				scrollBarThumbBackground = ElvaRo.RenderingDefinitions.ColorRD.White;
				scrollBarThumbBackground2 = ElvaRo.RenderingDefinitions.ColorRD.SteelBlue;
				scrollBarThumbButtonBorder = ElvaRo.RenderingDefinitions.ColorRD.LightSteelBlue;
				scrollBarButtonSymbol1 = ElvaRo.RenderingDefinitions.ColorRD.LightSteelBlue;
				scrollBarButtonSymbol2 = ElvaRo.RenderingDefinitions.ColorRD.Black;
				scrollButtonSymbolBorder = ElvaRo.RenderingDefinitions.ColorRD.SteelBlue;
				scrollBarThumbButtonBackground = ElvaRo.RenderingDefinitions.ColorRD.White;
				scrollBarThumbButtonBackground2 = ElvaRo.RenderingDefinitions.ColorRD.SteelBlue;
				dataCursorTextColor = ElvaRo.RenderingDefinitions.ColorRD.AliceBlue;
			}
			else if (theme == ColorTheme.LightGray)
			{
				// LightGray uses the same layout as SkyBlue but with grays. It also switches to
				// DefaultColors.Series and sets useLowOpacityLines, so its series blend toward
				// DarkGray.
				custom = DefaultColors.Series.ToArray();
				backgroundColor = ElvaRo.RenderingDefinitions.ColorRD.White;
				backgroundColor2 = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(210, 210, 210);
				titleColor = ElvaRo.RenderingDefinitions.ColorRD.White.CalculateGradient(backgroundColor, 10);
				// The gradient end of the graph fill mixes White 50 with the light gray set as
				// backgroundColor2 two lines above.
				borderColor = ElvaRo.RenderingDefinitions.ColorRD.White.CalculateGradient(backgroundColor2, 50);
				axisColor = ElvaRo.RenderingDefinitions.ColorRD.DarkGray;
				axisTextColor = ElvaRo.RenderingDefinitions.ColorRD.DimGray;
				borderColor2 = ElvaRo.RenderingDefinitions.ColorRD.DarkGray;

				majorGridColor = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(160, 160, 160);

				polarAxisTextColor = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(160, 160, 160);
				polarTickColor = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(160, 160, 160);
				polarMajorGridColor = ElvaRo.RenderingDefinitions.ColorRD.DimGray;
				polarMinorGridColor = ElvaRo.RenderingDefinitions.ColorRD.DimGray;
				// Alpha 200 as in SkyBlue, so the derived tick and grid alphas below come out as
				// 100, 50 and 25 for this theme too.
				polarAxisColor = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(200, 0, 0, 0);
				annotationLineColor = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(200, 0, 0, 0);
				annotationArrowColor = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(50, 50, 50);
				annotationColorBack1 = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(100, 100, 100);
				annotationColorBack2 = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(100, 100, 100);
				annotationColorBack = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(200, 200, 200);
				annotationTextColor = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(150, 150, 150);
				legendBoxBackgroundColor = ElvaRo.RenderingDefinitions.ColorRD.Black;
				legendBoxBackgroundColor2 = ElvaRo.RenderingDefinitions.ColorRD.WhiteSmoke;
				legendBoxTitleColor = ElvaRo.RenderingDefinitions.ColorRD.Gainsboro;
				legendBoxBorderColor = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(160, 150, 150, 150);
				legendBoxCategoryColor = ElvaRo.RenderingDefinitions.ColorRD.Black;
				legendBoxShadowColor = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(30, 30, 30);
				legendBoxItemColor = ElvaRo.RenderingDefinitions.ColorRD.Black;
				legendBoxValueText = ElvaRo.RenderingDefinitions.ColorRD.DimGray;
				legendBoxUnitText = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(160, 0, 0, 0);
				scrollBarBG1 = ElvaRo.RenderingDefinitions.ColorRD.Black;
				scrollBarBG2 = ElvaRo.RenderingDefinitions.ColorRD.Black;
				scrollBarBorder = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(120, ElvaRo.RenderingDefinitions.ColorRD.FromArgb(40, 40, 40));
				buttonBackgroundColor = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(200, 50, 50, 50);
				buttonBackgroundColor2 = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(200, 50, 50, 50);
				thumbBackground = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(30, 50, 50, 50);
				thumbBackground2 = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(30, 50, 50, 50);
				buttonSymbolColor = ElvaRo.RenderingDefinitions.ColorRD.DarkGray;
				useLowOpacityLines = true;
				scrollButtonSymbol = ElvaRo.RenderingDefinitions.ColorRD.White;
				scrollBarButtonBorder = ElvaRo.RenderingDefinitions.ColorRD.DarkGray;
				scrollBarButtonBackground = ElvaRo.RenderingDefinitions.ColorRD.DarkGray;
				scrollBarButtonBackground2 = ElvaRo.RenderingDefinitions.ColorRD.LightGray;
				scrollBarThumbBorder = ElvaRo.RenderingDefinitions.ColorRD.LightGray;
				scrollBarThumbBackground = ElvaRo.RenderingDefinitions.ColorRD.White;
				scrollBarThumbBackground2 = ElvaRo.RenderingDefinitions.ColorRD.DarkGray;
				scrollBarThumbButtonBorder = ElvaRo.RenderingDefinitions.ColorRD.LightGray;
				scrollBarButtonSymbol1 = ElvaRo.RenderingDefinitions.ColorRD.Silver;
				scrollBarButtonSymbol2 = ElvaRo.RenderingDefinitions.ColorRD.Black;
				scrollButtonSymbolBorder = ElvaRo.RenderingDefinitions.ColorRD.DarkGray;
				scrollBarThumbButtonBackground = ElvaRo.RenderingDefinitions.ColorRD.White;
				scrollBarThumbButtonBackground2 = ElvaRo.RenderingDefinitions.ColorRD.DarkGray;
				dataCursorTextColor = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(30, 30, 30);
			}

			// Derived colors keep the RGB of their source and cut only the alpha with integer
			// division. Minor ticks get half of polarAxisColor's alpha, major grids a quarter, and
			// minor grids a quarter of the minor-tick alpha, which is one eighth rounded down. For
			// a source alpha of 255 that gives 127, 63 and 31.
			ElvaRo.RenderingDefinitions.ColorRD cartesianMajorTickColor = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(polarAxisColor.A / 2, polarAxisColor.R, polarAxisColor.G, polarAxisColor.B);
			ElvaRo.RenderingDefinitions.ColorRD cartesianMajorGridColor = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(polarAxisColor.A / 4, polarAxisColor.R, polarAxisColor.G, polarAxisColor.B);
			ElvaRo.RenderingDefinitions.ColorRD cartesianMinorGridColor = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(cartesianMajorTickColor.A / 4, cartesianMajorTickColor.R, cartesianMajorTickColor.G, cartesianMajorTickColor.B);
			// The same halving, applied to annotationLineColor, gives the tick and grid colors
			// used for 3D axes. 3D axes and XY axes can therefore fade from different base colors.
			ElvaRo.RenderingDefinitions.ColorRD polarAnnularTickColor = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(annotationLineColor.A / 2, annotationLineColor.R, annotationLineColor.G, annotationLineColor.B);
			ElvaRo.RenderingDefinitions.ColorRD polarAnnularMajorGridColor = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(annotationLineColor.A / 4, annotationLineColor.R, annotationLineColor.G, annotationLineColor.B);
			ElvaRo.RenderingDefinitions.ColorRD polarAnnularMinorGridColor = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(polarAnnularTickColor.A / 4, polarAnnularTickColor.R, polarAnnularTickColor.G, polarAnnularTickColor.B);

			// The chart title and background fill are set by direct field assignment, not through
			// a ChartTools helper like the view elements below.
			m_title.m_color = axisColor;
			m_fillBackground.m_color = backgroundColor;
			m_fillBackground.m_colorGradient = backgroundColor2;
			// The XY view is recolored only when it exists. Each nested part that has its own null
			// check is skipped when absent.
			if (m_viewXY != null)
			{
				ElvaRo.WPF.Charting.Views.ViewXY.ViewXY viewXY1 = m_viewXY;
				if (viewXY1.m_fillGraph != null)
				{
					// SetColorAndUpdateColorWPF takes the stored ColorRD field, the new ColorRD
					// and the paired UI field by ref, so both representations are handed over
					// together. Most elements below follow this pairing.
					ChartTools.SetColorAndUpdateColorWPF(ref viewXY1.m_fillGraph.m_color, titleColor, ref viewXY1.m_fillGraph.m_colorUI);
					ChartTools.SetColorAndUpdateColorWPF(ref viewXY1.m_fillGraph.m_colorGradient, borderColor, ref viewXY1.m_fillGraph.m_colorGradientUI);
				}
				// m_tbMarginBorder is dereferenced without a null check, so it must exist whenever
				// m_viewXY does.
				ChartTools.SetColorAndUpdateColorWPF(ref viewXY1.m_tbMarginBorder.m_Color, axisTextColor, ref viewXY1.m_tbMarginBorder.m_ColorUI);
				// Zoom-rectangle lines take the two button colors and zoom-rectangle fills take
				// the two thumb colors. Each of the four parts is null-checked on its own.
				if (viewXY1.m_zoomPanOptions != null)
				{
					if (viewXY1.m_zoomPanOptions.m_zoomRectLine != null)
					{
						ChartTools.SetColorAndUpdateColorWPF(ref viewXY1.m_zoomPanOptions.m_zoomRectLine.m_color, buttonBackgroundColor, ref viewXY1.m_zoomPanOptions.m_zoomRectLine.m_colorUI);
					}
					if (viewXY1.m_zoomPanOptions.m_zoomOutRectLine != null)
					{
						ChartTools.SetColorAndUpdateColorWPF(ref viewXY1.m_zoomPanOptions.m_zoomOutRectLine.m_color, buttonBackgroundColor2, ref viewXY1.m_zoomPanOptions.m_zoomOutRectLine.m_colorUI);
					}
					if (viewXY1.m_zoomPanOptions.m_zoomRectFill != null)
					{
						ChartTools.SetColorAndUpdateColorWPF(ref viewXY1.m_zoomPanOptions.m_zoomRectFill.m_color, thumbBackground, ref viewXY1.m_zoomPanOptions.m_zoomRectFill.m_colorUI);
					}
					if (viewXY1.m_zoomPanOptions.m_zoomOutRectFill != null)
					{
						ChartTools.SetColorAndUpdateColorWPF(ref viewXY1.m_zoomPanOptions.m_zoomOutRectFill.m_color, thumbBackground2, ref viewXY1.m_zoomPanOptions.m_zoomOutRectFill.m_colorUI);
					}
				}
				// X and Y axes receive identical assignments, so a change to one loop belongs in
				// the other as well. Major ticks use polarAxisColor at its full alpha, while minor
				// ticks and both grids use the faded colors derived above.
				if (viewXY1.m_listXAxes != null)
				{
					foreach (ElvaRo.WPF.Charting.Axes.AxisX item in viewXY1.m_listXAxes)
					{
						ChartTools.SetColorAndUpdateColorWPF(ref item.m_title.m_color, borderColor2, ref item.m_title.m_colorUI);
						ChartTools.SetColorAndUpdateColorWPF(ref item.m_majorTickStyle.m_color, polarAxisColor, ref item.m_majorTickStyle.m_colorUI);
						ChartTools.SetColorAndUpdateColorWPF(ref item.m_minorTickStyle.m_color, cartesianMajorTickColor, ref item.m_minorTickStyle.m_colorUI);
						ChartTools.SetColorAndUpdateColorWPF(ref item.m_majorGrid.m_color, cartesianMajorGridColor, ref item.m_majorGrid.m_colorUI);
						ChartTools.SetColorAndUpdateColorWPF(ref item.m_minorGrid.m_color, cartesianMinorGridColor, ref item.m_minorGrid.m_colorUI);
						// Labels use annotationArrowColor, the axis line uses majorGridColor and
						// the scale nib uses polarMajorGridColor, the same as in the Y loop below.
						ChartTools.SetColorAndUpdateColorWPF(ref item.m_labelsFontColor, annotationArrowColor, ref item.m_labelsFontColorUI);
						ChartTools.SetColorAndUpdateColorWPF(ref item.m_axisColor, majorGridColor, ref item.m_axisColorUI);
						ChartTools.SetColorAndUpdateColorWPF(ref item.m_scaleNib.m_colorRD, polarMajorGridColor, ref item.m_scaleNib.m_colorUI);
					}
				}
				if (viewXY1.m_listYAxes != null)
				{
					foreach (ElvaRo.WPF.Charting.Axes.AxisY item in viewXY1.m_listYAxes)
					{
						ChartTools.SetColorAndUpdateColorWPF(ref item.m_title.m_color, borderColor2, ref item.m_title.m_colorUI);
						ChartTools.SetColorAndUpdateColorWPF(ref item.m_majorTickStyle.m_color, polarAxisColor, ref item.m_majorTickStyle.m_colorUI);
						ChartTools.SetColorAndUpdateColorWPF(ref item.m_minorTickStyle.m_color, cartesianMajorTickColor, ref item.m_minorTickStyle.m_colorUI);
						ChartTools.SetColorAndUpdateColorWPF(ref item.m_majorGrid.m_color, cartesianMajorGridColor, ref item.m_majorGrid.m_colorUI);
						ChartTools.SetColorAndUpdateColorWPF(ref item.m_minorGrid.m_color, cartesianMinorGridColor, ref item.m_minorGrid.m_colorUI);
						ChartTools.SetColorAndUpdateColorWPF(ref item.m_labelsFontColor, annotationArrowColor, ref item.m_labelsFontColorUI);
						ChartTools.SetColorAndUpdateColorWPF(ref item.m_axisColor, majorGridColor, ref item.m_axisColorUI);
						ChartTools.SetColorAndUpdateColorWPF(ref item.m_scaleNib.m_colorRD, polarMajorGridColor, ref item.m_scaleNib.m_colorUI);
					}
				}
				// XY annotations map border, arrow, fill, fill gradient and text to the five
				// annotation locals. The 3D, polar, Smith and pie annotation loops below use the
				// same five mappings, with text taking legendBoxBackgroundColor.
				if (viewXY1.m_listAnnotations != null)
				{
					foreach (ElvaRo.WPF.Charting.Annotations.AnnotationXY item in viewXY1.m_listAnnotations)
					{
						ChartTools.SetColorAndUpdateColorWPF(ref item.m_lineStyleBorder.m_color, annotationColorBack1, ref item.m_lineStyleBorder.m_colorUI);
						ChartTools.SetColorAndUpdateColorWPF(ref item.m_lineStyleArrow.m_color, annotationColorBack2, ref item.m_lineStyleArrow.m_colorUI);
						ChartTools.SetColorAndUpdateColorWPF(ref item.m_fill.m_color, annotationColorBack, ref item.m_fill.m_colorUI);
						ChartTools.SetColorAndUpdateColorWPF(ref item.m_fill.m_colorGradient, annotationTextColor, ref item.m_fill.m_colorGradientUI);
						ChartTools.SetColorAndUpdateColorWPF(ref item.m_textStyle.m_color, legendBoxBackgroundColor, ref item.m_textStyle.m_colorUI);
					}
				}
				// Each series kind restarts the palette at index 0, so the first line series and
				// the first bar series get the same entry. The counter advances once per series in
				// either branch.
				int i = 0;
				foreach (ElvaRo.WPF.Charting.SeriesXY.PointLineSeriesBase item in viewXY1.GetAllLineSeries())
				{
					if (useLowOpacityLines)
					{
						// The mixed color is computed per series:
						// CalculateGradient(buttonSymbolColor, 50) yields a ColorRD that
						// ToPlatColor converts for SetColor.
						item.m_lineStyle.SetColor(custom[i % custom.Length].CalculateGradient(buttonSymbolColor, 50).ToPlatColor());
					}
					else
					{
						item.m_lineStyle.SetColor(custom[i % custom.Length].ToPlatColor());
					}
					i++;
				}
				i = 0;
				// m_listSampleDataBlockSeries is iterated without a null check, so it must be
				// non-null whenever the XY view exists. These series take a platform Color through
				// their Color property rather than through m_lineStyle.
				foreach (ElvaRo.WPF.Charting.SeriesXY.SampleDataBlockSeries item in viewXY1.m_listSampleDataBlockSeries)
				{
					if (useLowOpacityLines)
					{
						item.Color = custom[i % custom.Length].CalculateGradient(buttonSymbolColor, 50).ToPlatColor();
					}
					else
					{
						item.Color = custom[i % custom.Length].ToPlatColor();
					}
					i++;
				}
				i = 0;
				// Line collections follow the same index and blend rules as line series, with
				// their own counter starting at 0.
				foreach (ElvaRo.WPF.Charting.SeriesXY.LineCollection item in viewXY1.GetAllLineCollectionSeries())
				{
					if (useLowOpacityLines)
					{
						item.m_lineStyle.SetColor(custom[i % custom.Length].CalculateGradient(buttonSymbolColor, 50).ToPlatColor());
					}
					else
					{
						item.m_lineStyle.SetColor(custom[i % custom.Length].ToPlatColor());
					}
					i++;
				}
				i = 0;
				// High-low series set the line color first and then read m_lineStyle.m_color back
				// to build their fill: 20 toward Black for the main fill and 40 toward White for
				// the gradient. Moving the fill calls before SetColor would build the fill from
				// the previous line color.
				foreach (ElvaRo.WPF.Charting.SeriesXY.HighLowSeriesBase item in viewXY1.GetAllHighLowSeries())
				{
					if (useLowOpacityLines)
					{
						// The (Color) cast converts the ColorRD to the Color that SetColor takes.
						item.m_lineStyle.SetColor((Color)custom[i % custom.Length].CalculateGradient(buttonSymbolColor, 50));
					}
					else
					{
						item.m_lineStyle.SetColor((Color)custom[i % custom.Length]);
					}
					ChartTools.SetColorAndUpdateColorWPF(ref item.m_fill.m_color, item.m_lineStyle.m_color.CalculateGradient(ElvaRo.RenderingDefinitions.ColorRD.Black, 20), ref item.m_fill.m_colorUI);
					ChartTools.SetColorAndUpdateColorWPF(ref item.m_fill.m_colorGradient, item.m_lineStyle.m_color.CalculateGradient(ElvaRo.RenderingDefinitions.ColorRD.White, 40), ref item.m_fill.m_colorGradientUI);
					i++;
				}
				i = 0;
				// Bar fills combine two blends. With useLowOpacityLines set, the palette entry is
				// first mixed 50 toward buttonSymbolColor and then 20 toward Black for the fill
				// and 40 toward White for the gradient; without it, only the second step applies.
				// The counter is reset before the null check, so it starts at 0 either way.
				if (viewXY1.m_listBarSeries != null)
				{
					foreach (ElvaRo.WPF.Charting.SeriesXY.BarSeries item in viewXY1.m_listBarSeries)
					{
						if (useLowOpacityLines)
						{
							ChartTools.SetColorAndUpdateColorWPF(ref item.m_fill.m_color, custom[i % custom.Length].CalculateGradient(buttonSymbolColor, 50).CalculateGradient(ElvaRo.RenderingDefinitions.ColorRD.Black, 20), ref item.m_fill.m_colorUI);
							ChartTools.SetColorAndUpdateColorWPF(ref item.m_fill.m_colorGradient, custom[i % custom.Length].CalculateGradient(buttonSymbolColor, 50).CalculateGradient(ElvaRo.RenderingDefinitions.ColorRD.White, 40), ref item.m_fill.m_colorGradientUI);
						}
						else
						{
							ChartTools.SetColorAndUpdateColorWPF(ref item.m_fill.m_color, custom[i % custom.Length].CalculateGradient(ElvaRo.RenderingDefinitions.ColorRD.Black, 20), ref item.m_fill.m_colorUI);
							ChartTools.SetColorAndUpdateColorWPF(ref item.m_fill.m_colorGradient, custom[i % custom.Length].CalculateGradient(ElvaRo.RenderingDefinitions.ColorRD.White, 40), ref item.m_fill.m_colorGradientUI);
						}
						i++;
					}
				}
				i = 0;
				// Constant lines use only the variant mixed 20 toward Black, with the same
				// optional first blend as bars. m_listConstantLineSeries has no null check.
				foreach (ElvaRo.WPF.Charting.SeriesXY.ConstantLine item in viewXY1.m_listConstantLineSeries)
				{
					if (useLowOpacityLines)
					{
						ChartTools.SetColorAndUpdateColorWPF(ref item.m_lineStyle.m_color, custom[i % custom.Length].CalculateGradient(buttonSymbolColor, 50).CalculateGradient(ElvaRo.RenderingDefinitions.ColorRD.Black, 20), ref item.m_lineStyle.m_colorUI);
					}
					else
					{
						ChartTools.SetColorAndUpdateColorWPF(ref item.m_lineStyle.m_color, custom[i % custom.Length].CalculateGradient(ElvaRo.RenderingDefinitions.ColorRD.Black, 20), ref item.m_lineStyle.m_colorUI);
					}
					i++;
				}
				// Every XY cursor gets scrollBarBorder as its line color, a single shared color
				// rather than a palette entry.
				if (viewXY1.m_listCursors != null)
				{
					foreach (ElvaRo.WPF.Charting.Views.ViewXY.LineSeriesCursor item in viewXY1.m_listCursors)
					{
						ChartTools.SetColorAndUpdateColorWPF(ref item.m_lineStyle.m_color, scrollBarBorder, ref item.m_lineStyle.m_colorUI);
					}
				}
				// XY legend boxes use SetColorAndUpdateColorRD, which takes the UI field first and
				// a platform Color, so each ColorRD local is converted with ToPlatColor or a
				// (Color) cast before the call. Null entries in the list are skipped.
				if (viewXY1.m_listLegendBoxes != null)
				{
					foreach (ElvaRo.WPF.Charting.Views.ViewXY.LegendBoxXY item in viewXY1.m_listLegendBoxes)
					{
						if (item != null)
						{
							ChartTools.SetColorAndUpdateColorRD(ref item.m_fill.m_colorUI, legendBoxBackgroundColor2.ToPlatColor(), ref item.m_fill.m_color);
							ChartTools.SetColorAndUpdateColorRD(ref item.m_fill.m_colorGradientUI, legendBoxTitleColor.ToPlatColor(), ref item.m_fill.m_colorGradient);
							ChartTools.SetColorAndUpdateColorRD(ref item.m_colorBorderUI, legendBoxBorderColor.ToPlatColor(), ref item.m_colorBorder);
							ChartTools.SetColorAndUpdateColorRD(ref item.m_colorCategoryUI, legendBoxCategoryColor.ToPlatColor(), ref item.m_colorCategory);
							ChartTools.SetColorAndUpdateColorRD(ref item.m_colorSeriesTitleUI, legendBoxShadowColor.ToPlatColor(), ref item.m_colorSeriesTitle);
							ChartTools.SetColorAndUpdateColorRD(ref item.m_colorCheckBoxUI, legendBoxItemColor.ToPlatColor(), ref item.m_colorCheckBox);
							ChartTools.SetColorAndUpdateColorRD(ref item.m_colorCheckMarkUI, (Color)legendBoxValueText, ref item.m_colorCheckMark);
							ChartTools.SetColorAndUpdateColorRD(ref item.m_shadow.m_colorUI, (Color)legendBoxUnitText, ref item.m_shadow.m_color);
							// Series value and unit colors come from scrollBarBG1 and
							// scrollBarBG2. The 3D and pie legends set them too, but the polar and
							// Smith legends do not.
							ChartTools.SetColorAndUpdateColorRD(ref item.m_colorSeriesValueUI, (Color)scrollBarBG1, ref item.m_colorSeriesValue);
							ChartTools.SetColorAndUpdateColorRD(ref item.m_colorUnitsUI, (Color)scrollBarBG2, ref item.m_colorUnits);
						}
					}
				}
				// The data cursor text is colored only when both the cursor and its results object
				// exist.
				if (viewXY1.m_dataCursor != null && viewXY1.m_dataCursor.m_results != null)
				{
					viewXY1.m_dataCursor.m_results.SetTextColor(dataCursorTextColor.ToPlatColor());
				}
			}
			if (m_view3D != null)
			{
				ElvaRo.WPF.Charting.Views.View3D.View3D view3D1 = m_view3D;
				// Wall colors come from the unmodified Wall3DColors instance, with SpecularPower
				// narrowed to float for SetWallColors.
				SetWallColors(view3D1, wallColors.Ambient, wallColors.Diffuse, wallColors.Emissive, wallColors.Specular,
					(float)wallColors.SpecularPower, wallColors.GridStrip1,
					wallColors.GridStrip2);
				// 3D axes build their tick and grid colors from annotationLineColor and its fades,
				// not from polarAxisColor as the XY axes do. The axis line uses polarTickColor and
				// the drag nib uses polarMinorGridColor.
				foreach (ElvaRo.WPF.Charting.Axes.Axis3DBase item in view3D1.GetAxes())
				{
					ChartTools.SetColorAndUpdateColorRD(ref item.m_axisColorUI, polarTickColor.ToPlatColor(), ref item.m_axisColor);
					ChartTools.SetColorAndUpdateColorRD(ref item.m_title.m_colorUI, borderColor2.ToPlatColor(), ref item.m_title.m_color);
					ChartTools.SetColorAndUpdateColorRD(ref item.m_majorTickStyle.m_colorUI, annotationLineColor.ToPlatColor(), ref item.m_majorTickStyle.m_color);
					ChartTools.SetColorAndUpdateColorRD(ref item.m_minorTickStyle.m_colorUI, polarAnnularTickColor.ToPlatColor(), ref item.m_minorTickStyle.m_color);
					ChartTools.SetColorAndUpdateColorRD(ref item.m_majorGrid.m_colorUI, polarAnnularMajorGridColor.ToPlatColor(), ref item.m_majorGrid.m_color);
					ChartTools.SetColorAndUpdateColorRD(ref item.m_minorGrid.m_colorUI, polarAnnularMinorGridColor.ToPlatColor(), ref item.m_minorGrid.m_color);
					ChartTools.SetColorAndUpdateColorRD(ref item.m_labelsFontColorUI, annotationArrowColor.ToPlatColor(), ref item.m_labelsFontColor);
					ChartTools.SetColorAndUpdateColorRD(ref item.m_axisDragNib.m_colorUI, polarMinorGridColor.ToPlatColor(), ref item.m_axisDragNib.m_colorRD);
				}
				// The 3D annotation list is iterated without a null check, so it must exist
				// whenever the 3D view does.
				foreach (ElvaRo.WPF.Charting.Annotations.Annotation3D item in view3D1.m_listAnnotations)
				{
					ChartTools.SetColorAndUpdateColorWPF(ref item.m_lineStyleBorder.m_color, annotationColorBack1, ref item.m_lineStyleBorder.m_colorUI);
					ChartTools.SetColorAndUpdateColorWPF(ref item.m_lineStyleArrow.m_color, annotationColorBack2, ref item.m_lineStyleArrow.m_colorUI);
					ChartTools.SetColorAndUpdateColorWPF(ref item.m_fill.m_color, annotationColorBack, ref item.m_fill.m_colorUI);
					ChartTools.SetColorAndUpdateColorWPF(ref item.m_fill.m_colorGradient, annotationTextColor, ref item.m_fill.m_colorGradientUI);
					ChartTools.SetColorAndUpdateColorWPF(ref item.m_textStyle.m_color, legendBoxBackgroundColor, ref item.m_textStyle.m_colorUI);
				}
				// The 3D legend box is dereferenced without a null check. Like the XY and pie
				// legends, it also receives series value and unit colors.
				ChartTools.SetColorAndUpdateColorWPF(ref view3D1.m_legendBox3D.m_fill.m_color, legendBoxBackgroundColor2, ref view3D1.m_legendBox3D.m_fill.m_colorUI);
				ChartTools.SetColorAndUpdateColorWPF(ref view3D1.m_legendBox3D.m_fill.m_colorGradient, legendBoxTitleColor, ref view3D1.m_legendBox3D.m_fill.m_colorGradientUI);
				ChartTools.SetColorAndUpdateColorWPF(ref view3D1.m_legendBox3D.m_colorBorder, legendBoxBorderColor, ref view3D1.m_legendBox3D.m_colorBorderUI);
				ChartTools.SetColorAndUpdateColorWPF(ref view3D1.m_legendBox3D.m_colorCategory, legendBoxCategoryColor, ref view3D1.m_legendBox3D.m_colorCategoryUI);
				ChartTools.SetColorAndUpdateColorWPF(ref view3D1.m_legendBox3D.m_colorSeriesTitle, legendBoxShadowColor, ref view3D1.m_legendBox3D.m_colorSeriesTitleUI);
				ChartTools.SetColorAndUpdateColorWPF(ref view3D1.m_legendBox3D.m_colorCheckBox, legendBoxItemColor, ref view3D1.m_legendBox3D.m_colorCheckBoxUI);
				ChartTools.SetColorAndUpdateColorWPF(ref view3D1.m_legendBox3D.m_colorCheckMark, legendBoxValueText, ref view3D1.m_legendBox3D.m_colorCheckMarkUI);
				ChartTools.SetColorAndUpdateColorWPF(ref view3D1.m_legendBox3D.m_shadow.m_color, legendBoxUnitText, ref view3D1.m_legendBox3D.m_shadow.m_colorUI);
				ChartTools.SetColorAndUpdateColorWPF(ref view3D1.m_legendBox3D.m_colorSeriesValue, scrollBarBG1, ref view3D1.m_legendBox3D.m_colorSeriesValueUI);
				ChartTools.SetColorAndUpdateColorWPF(ref view3D1.m_legendBox3D.m_colorUnits, scrollBarBG2, ref view3D1.m_legendBox3D.m_colorUnitsUI);
			}


			// Aliases read by the polar and Smith sections: both annotationArrowColorUI locals
			// hold polarAxisTextColor, and axisTextColorUI holds annotationArrowColor.
			ElvaRo.RenderingDefinitions.ColorRD annotationArrowColorUI = polarAxisTextColor;
			ElvaRo.RenderingDefinitions.ColorRD axisTextColorUI = annotationArrowColor;
			ElvaRo.RenderingDefinitions.ColorRD annotationArrowColorUI2 = polarAxisTextColor;
			// The polar and Smith grid strength values come from WM_NCMOUSEMOVE by integer
			// halving: majorTickAlpha is the full value, minorTickAlpha and majorGridAlpha are half,
			// and minorGridAlpha is a quarter.
			int majorTickAlpha = WM_NCMOUSEMOVE;
			// Integer division drops remainders, so an odd value loses its remainder at each
			// halving.
			int minorTickAlpha = majorTickAlpha / 2;
			int majorGridAlpha = minorTickAlpha;
			int minorGridAlpha = majorGridAlpha / 2;
			// The polar view is recolored only when present. Its fill, zoom options, annotations,
			// axes, series and legend are handled in that order, each using the same locals as its
			// XY counterpart where one exists.
			if (m_viewPolar != null)
			{
				ElvaRo.WPF.Charting.Views.ViewPolar.ViewPolar viewPolar1 = m_viewPolar;

				if (viewPolar1.m_fillGraph != null)
				{
					ChartTools.SetColorAndUpdateColorWPF(ref viewPolar1.m_fillGraph.m_color, titleColor, ref viewPolar1.m_fillGraph.m_colorUI);
					ChartTools.SetColorAndUpdateColorWPF(ref viewPolar1.m_fillGraph.m_colorGradient, borderColor, ref viewPolar1.m_fillGraph.m_colorGradientUI);
				}
				// Zoom options come from GetZoomPanOptions and may be null. The four rectangle
				// parts take the same button and thumb colors as XY zooming.
				ElvaRo.WPF.Charting.Views.ViewRound.ZoomPanOptionsRound zoomPanOptions = viewPolar1.GetZoomPanOptions();
				if (zoomPanOptions != null)
				{
					if (zoomPanOptions.m_zoomRectLine != null)
					{
						ChartTools.SetColorAndUpdateColorWPF(ref zoomPanOptions.m_zoomRectLine.m_color, buttonBackgroundColor, ref zoomPanOptions.m_zoomRectLine.m_colorUI);
					}
					if (zoomPanOptions.m_zoomRectFill != null)
					{
						ChartTools.SetColorAndUpdateColorWPF(ref zoomPanOptions.m_zoomRectFill.m_color, thumbBackground, ref zoomPanOptions.m_zoomRectFill.m_colorUI);
					}
					if (zoomPanOptions.m_zoomOutRectLine != null)
					{
						ChartTools.SetColorAndUpdateColorWPF(ref zoomPanOptions.m_zoomOutRectLine.m_color, buttonBackgroundColor2, ref zoomPanOptions.m_zoomOutRectLine.m_colorUI);
					}
					if (zoomPanOptions.m_zoomOutRectFill != null)
					{
						ChartTools.SetColorAndUpdateColorWPF(ref zoomPanOptions.m_zoomOutRectFill.m_color, thumbBackground2, ref zoomPanOptions.m_zoomOutRectFill.m_colorUI);
					}
				}
				foreach (ElvaRo.WPF.Charting.Annotations.AnnotationPolar item in viewPolar1.m_listAnnotations)
				{
					ChartTools.SetColorAndUpdateColorWPF(ref item.m_lineStyleBorder.m_color, annotationColorBack1, ref item.m_lineStyleBorder.m_colorUI);
					ChartTools.SetColorAndUpdateColorWPF(ref item.m_lineStyleArrow.m_color, annotationColorBack2, ref item.m_lineStyleArrow.m_colorUI);
					ChartTools.SetColorAndUpdateColorWPF(ref item.m_fill.m_color, annotationColorBack, ref item.m_fill.m_colorUI);
					ChartTools.SetColorAndUpdateColorWPF(ref item.m_fill.m_colorGradient, annotationTextColor, ref item.m_fill.m_colorGradientUI);
					ChartTools.SetColorAndUpdateColorWPF(ref item.m_textStyle.m_color, legendBoxBackgroundColor, ref item.m_textStyle.m_colorUI);
				}
				// Axis line, units and scale nib use polarAxisTextColor, with the nib mixed 30
				// toward White. The title uses borderColor2 as on XY axes, and every label color
				// uses annotationArrowColor.
				foreach (ElvaRo.WPF.Charting.Axes.AxisPolar item in viewPolar1.Axes)
				{
					ChartTools.SetColorAndUpdateColorWPF(ref item.m_axisColor, polarAxisTextColor, ref item.m_axisColorUI);
					ChartTools.SetColorAndUpdateColorWPF(ref item.m_units.m_color, polarAxisTextColor, ref item.m_units.m_colorUI);
					// Angular grid lines are polarAxisTextColor passed through rbiox with majorGridAlpha.
					// Angular labels use annotationArrowColor.
					ChartTools.SetColorAndUpdateColorWPF(ref item.m_gridOptionsAngular.m_color, (ElvaRo.RenderingDefinitions.ColorRD)ColorWithAlpha((Color)annotationArrowColorUI2, majorGridAlpha), ref item.m_gridOptionsAngular.m_colorUI);
					ChartTools.SetColorAndUpdateColorWPF(ref item.m_gridOptionsAngular.m_colLabelColor, annotationArrowColor, ref item.m_gridOptionsAngular.m_colLabelColorUI);
					ChartTools.SetColorAndUpdateColorWPF(ref item.m_title.m_color, borderColor2, ref item.m_title.m_colorUI);
					ChartTools.SetColorAndUpdateColorWPF(ref item.m_scaleNib.m_colorRD, polarAxisTextColor.CalculateGradient(ElvaRo.RenderingDefinitions.ColorRD.White, 30), ref item.m_scaleNib.m_colorUI);
					ChartTools.SetColorAndUpdateColorWPF(ref item.m_majorGrid.m_colLabelColor, annotationArrowColor, ref item.m_majorGrid.m_colLabelColorUI);
					ChartTools.SetColorAndUpdateColorWPF(ref item.m_minorGrid.m_colLabelColor, annotationArrowColor, ref item.m_minorGrid.m_colLabelColorUI);
					// Ticks and grids run colors that are already alpha-scaled through rbiox once
					// more, with the halved majorTickAlpha values.
					ChartTools.SetColorAndUpdateColorWPF(ref item.m_majorTickStyle.m_color, (ElvaRo.RenderingDefinitions.ColorRD)ColorWithAlpha((Color)polarAxisColor, majorTickAlpha), ref item.m_majorTickStyle.m_colorUI);
					// With the SkyBlue or LightGray base alpha of 200, cartesianMajorTickColor
					// already carries alpha 100 before ColorWithAlpha is applied with
					// minorTickAlpha.
					ChartTools.SetColorAndUpdateColorWPF(ref item.m_minorTickStyle.m_color, (ElvaRo.RenderingDefinitions.ColorRD)ColorWithAlpha((Color)cartesianMajorTickColor, minorTickAlpha), ref item.m_minorTickStyle.m_colorUI);
					ChartTools.SetColorAndUpdateColorWPF(ref item.m_majorGrid.m_color, (ElvaRo.RenderingDefinitions.ColorRD)ColorWithAlpha((Color)cartesianMajorGridColor, majorGridAlpha), ref item.m_majorGrid.m_colorUI);
					ChartTools.SetColorAndUpdateColorWPF(ref item.m_minorGrid.m_color, (ElvaRo.RenderingDefinitions.ColorRD)ColorWithAlpha((Color)cartesianMinorGridColor, minorGridAlpha), ref item.m_minorGrid.m_colorUI);
				}
				// Polar line series restart the palette at index 0 and apply the same optional
				// blend as XY line series.
				int i = 0;
				foreach (ElvaRo.WPF.Charting.SeriesPolar.PointLineSeriesPolar item in viewPolar1.PointLineSeries)
				{
					if (useLowOpacityLines)
					{
						item.m_lineStyle.SetColor(custom[i % custom.Length].CalculateGradient(buttonSymbolColor, 50).ToPlatColor());
					}
					else
					{
						item.m_lineStyle.SetColor(custom[i % custom.Length].ToPlatColor());
					}
					i++;
				}
				// Area series use j as the palette index, so their colors line up with the first
				// polar line series whatever the count. The fill goes through ColorWithAlpha with
				// pieBrightnessModifier and is written to rbobc, paired with m_fillColorUI. The
				// outline is the palette entry mixed 30 toward White. Unlike line series, these
				// ignore useLowOpacityLines, and the list is read without a null check.
				List<ElvaRo.WPF.Charting.SeriesPolar.AreaSeriesPolar> listAreaSeriesPolar = viewPolar1.m_listAreaSeriesPolar;
				for (int j = 0; j < listAreaSeriesPolar.Count; j++)
				{
					ChartTools.SetColorAndUpdateColorWPF(ref listAreaSeriesPolar[j].rbobc, (ElvaRo.RenderingDefinitions.ColorRD)ColorWithAlpha((Color)custom[j % custom.Length], pieBrightnessModifier), ref listAreaSeriesPolar[j].m_fillColorUI);
					ChartTools.SetColorAndUpdateColorWPF(ref listAreaSeriesPolar[j].m_lineStyle.m_color, custom[j % custom.Length].CalculateGradient(ElvaRo.RenderingDefinitions.ColorRD.White, 30), ref listAreaSeriesPolar[j].m_lineStyle.m_colorUI);
				}
				// The polar legend sets eight colors and leaves series value and unit colors
				// untouched.
				if (viewPolar1.m_legendBox != null)
				{
					ChartTools.SetColorAndUpdateColorWPF(ref viewPolar1.m_legendBox.m_fill.m_color, legendBoxBackgroundColor2, ref viewPolar1.m_legendBox.m_fill.m_colorUI);
					ChartTools.SetColorAndUpdateColorWPF(ref viewPolar1.m_legendBox.m_fill.m_colorGradient, legendBoxTitleColor, ref viewPolar1.m_legendBox.m_fill.m_colorGradientUI);
					ChartTools.SetColorAndUpdateColorWPF(ref viewPolar1.m_legendBox.m_colorBorder, legendBoxBorderColor, ref viewPolar1.m_legendBox.m_colorBorderUI);
					ChartTools.SetColorAndUpdateColorWPF(ref viewPolar1.m_legendBox.m_colorCategory, legendBoxCategoryColor, ref viewPolar1.m_legendBox.m_colorCategoryUI);
					ChartTools.SetColorAndUpdateColorWPF(ref viewPolar1.m_legendBox.m_colorSeriesTitle, legendBoxShadowColor, ref viewPolar1.m_legendBox.m_colorSeriesTitleUI);
					ChartTools.SetColorAndUpdateColorWPF(ref viewPolar1.m_legendBox.m_colorCheckBox, legendBoxItemColor, ref viewPolar1.m_legendBox.m_colorCheckBoxUI);
					ChartTools.SetColorAndUpdateColorWPF(ref viewPolar1.m_legendBox.m_colorCheckMark, legendBoxValueText, ref viewPolar1.m_legendBox.m_colorCheckMarkUI);
					ChartTools.SetColorAndUpdateColorWPF(ref viewPolar1.m_legendBox.m_shadow.m_color, legendBoxUnitText, ref viewPolar1.m_legendBox.m_shadow.m_colorUI);
				}
			}
			// The Smith view repeats the polar sequence for its fill and zoom options, then colors
			// its single m_Axis instead of a list of axes.
			if (m_viewSmith != null)
			{
				ElvaRo.WPF.Charting.Views.ViewSmith.ViewSmith viewSmith1 = m_viewSmith;
				if (viewSmith1.m_fillGraph != null)
				{
					ChartTools.SetColorAndUpdateColorWPF(ref viewSmith1.m_fillGraph.m_color, titleColor, ref viewSmith1.m_fillGraph.m_colorUI);
					ChartTools.SetColorAndUpdateColorWPF(ref viewSmith1.m_fillGraph.m_colorGradient, borderColor, ref viewSmith1.m_fillGraph.m_colorGradientUI);
				}
				ElvaRo.WPF.Charting.Views.ViewRound.ZoomPanOptionsRound zoomPanOptions = viewSmith1.GetZoomPanOptions();
				if (zoomPanOptions != null)
				{
					if (zoomPanOptions.m_zoomRectLine != null)
					{
						ChartTools.SetColorAndUpdateColorWPF(ref zoomPanOptions.m_zoomRectLine.m_color, buttonBackgroundColor, ref zoomPanOptions.m_zoomRectLine.m_colorUI);
					}
					if (zoomPanOptions.m_zoomRectFill != null)
					{
						ChartTools.SetColorAndUpdateColorWPF(ref zoomPanOptions.m_zoomRectFill.m_color, thumbBackground, ref zoomPanOptions.m_zoomRectFill.m_colorUI);
					}
					if (zoomPanOptions.m_zoomOutRectLine != null)
					{
						ChartTools.SetColorAndUpdateColorWPF(ref zoomPanOptions.m_zoomOutRectLine.m_color, buttonBackgroundColor2, ref zoomPanOptions.m_zoomOutRectLine.m_colorUI);
					}
					if (zoomPanOptions.m_zoomOutRectFill != null)
					{
						ChartTools.SetColorAndUpdateColorWPF(ref zoomPanOptions.m_zoomOutRectFill.m_color, thumbBackground2, ref zoomPanOptions.m_zoomOutRectFill.m_colorUI);
					}
				}
				// All Smith grids and the angular ticks are derived from polarAxisTextColor
				// through rbiox. The grids use majorGridAlpha and the ticks use the full majorTickAlpha.
				ChartTools.SetColorAndUpdateColorWPF(ref viewSmith1.m_Axis.m_GridOptionsReal.m_color, (ElvaRo.RenderingDefinitions.ColorRD)ColorWithAlpha((Color)annotationArrowColorUI2, majorGridAlpha), ref viewSmith1.m_Axis.m_GridOptionsReal.m_colorUI);
				ChartTools.SetColorAndUpdateColorWPF(ref viewSmith1.m_Axis.m_gridOptionsAngular.m_color, (ElvaRo.RenderingDefinitions.ColorRD)ColorWithAlpha((Color)annotationArrowColorUI2, majorGridAlpha), ref viewSmith1.m_Axis.m_gridOptionsAngular.m_colorUI);
				// Label colors for the angular, real and imaginary grids all use axisTextColorUI,
				// which is annotationArrowColor.
				ChartTools.SetColorAndUpdateColorWPF(ref viewSmith1.m_Axis.m_gridOptionsAngular.m_colLabelColor, axisTextColorUI, ref viewSmith1.m_Axis.m_gridOptionsAngular.m_colLabelColorUI);
				ChartTools.SetColorAndUpdateColorWPF(ref viewSmith1.m_Axis.m_AngularTickStyle.m_color, (ElvaRo.RenderingDefinitions.ColorRD)ColorWithAlpha((Color)annotationArrowColorUI2, majorTickAlpha), ref viewSmith1.m_Axis.m_AngularTickStyle.m_colorUI);
				ChartTools.SetColorAndUpdateColorWPF(ref viewSmith1.m_Axis.m_GridOptionsReal.m_colLabelColor, axisTextColorUI, ref viewSmith1.m_Axis.m_GridOptionsReal.m_colLabelColorUI);
				ChartTools.SetColorAndUpdateColorWPF(ref viewSmith1.m_Axis.m_GridOptionsImg.m_colLabelColor, axisTextColorUI, ref viewSmith1.m_Axis.m_GridOptionsImg.m_colLabelColorUI);
				ChartTools.SetColorAndUpdateColorWPF(ref viewSmith1.m_Axis.m_GridOptionsImg.m_color, (ElvaRo.RenderingDefinitions.ColorRD)ColorWithAlpha((Color)annotationArrowColorUI2, majorGridAlpha), ref viewSmith1.m_Axis.m_GridOptionsImg.m_colorUI);
				// The axis line and units use polarAxisTextColor through annotationArrowColorUI,
				// matching the polar axes.
				ChartTools.SetColorAndUpdateColorWPF(ref viewSmith1.m_Axis.m_axisColor, annotationArrowColorUI, ref viewSmith1.m_Axis.m_axisColorUI);
				ChartTools.SetColorAndUpdateColorWPF(ref viewSmith1.m_Axis.m_units.m_color, annotationArrowColorUI, ref viewSmith1.m_Axis.m_units.m_colorUI);

				// Smith annotations are read through m_viewSmith, the same object as viewSmith1,
				// and the list has no null check.
				foreach (ElvaRo.WPF.Charting.Annotations.AnnotationSmith item in m_viewSmith.m_listAnnotations)
				{
					ChartTools.SetColorAndUpdateColorWPF(ref item.m_lineStyleBorder.m_color, annotationColorBack1, ref item.m_lineStyleBorder.m_colorUI);
					ChartTools.SetColorAndUpdateColorWPF(ref item.m_lineStyleArrow.m_color, annotationColorBack2, ref item.m_lineStyleArrow.m_colorUI);
					ChartTools.SetColorAndUpdateColorWPF(ref item.m_fill.m_color, annotationColorBack, ref item.m_fill.m_colorUI);
					ChartTools.SetColorAndUpdateColorWPF(ref item.m_fill.m_colorGradient, annotationTextColor, ref item.m_fill.m_colorGradientUI);
					ChartTools.SetColorAndUpdateColorWPF(ref item.m_textStyle.m_color, legendBoxBackgroundColor, ref item.m_textStyle.m_colorUI);
				}
				// As with the polar legend, eight colors are set here, and series value and units
				// are left as they are.
				if (viewSmith1.m_legendBox != null)
				{
					ChartTools.SetColorAndUpdateColorWPF(ref viewSmith1.m_legendBox.m_fill.m_color, legendBoxBackgroundColor2, ref viewSmith1.m_legendBox.m_fill.m_colorUI);
					ChartTools.SetColorAndUpdateColorWPF(ref viewSmith1.m_legendBox.m_fill.m_colorGradient, legendBoxTitleColor, ref viewSmith1.m_legendBox.m_fill.m_colorGradientUI);
					ChartTools.SetColorAndUpdateColorWPF(ref viewSmith1.m_legendBox.m_colorBorder, legendBoxBorderColor, ref viewSmith1.m_legendBox.m_colorBorderUI);
					ChartTools.SetColorAndUpdateColorWPF(ref viewSmith1.m_legendBox.m_colorCategory, legendBoxCategoryColor, ref viewSmith1.m_legendBox.m_colorCategoryUI);
					ChartTools.SetColorAndUpdateColorWPF(ref viewSmith1.m_legendBox.m_colorSeriesTitle, legendBoxShadowColor, ref viewSmith1.m_legendBox.m_colorSeriesTitleUI);
					ChartTools.SetColorAndUpdateColorWPF(ref viewSmith1.m_legendBox.m_colorCheckBox, legendBoxItemColor, ref viewSmith1.m_legendBox.m_colorCheckBoxUI);
					ChartTools.SetColorAndUpdateColorWPF(ref viewSmith1.m_legendBox.m_colorCheckMark, legendBoxValueText, ref viewSmith1.m_legendBox.m_colorCheckMarkUI);
					ChartTools.SetColorAndUpdateColorWPF(ref viewSmith1.m_legendBox.m_shadow.m_color, legendBoxUnitText, ref viewSmith1.m_legendBox.m_shadow.m_colorUI);
				}
			}
			// The 3D pie view colors its annotations, slices and legend, each guarded by its own
			// null check.
			if (m_viewPie3D != null)
			{
				ElvaRo.WPF.Charting.Views.ViewPie3D.ViewPie3D viewPie3D1 = m_viewPie3D;
				if (viewPie3D1.m_listAnnotations != null)
				{
					foreach (ElvaRo.WPF.Charting.Annotations.Annotation3DPie item in viewPie3D1.m_listAnnotations)
					{
						ChartTools.SetColorAndUpdateColorWPF(ref item.m_lineStyleBorder.m_color, annotationColorBack1, ref item.m_lineStyleBorder.m_colorUI);
						ChartTools.SetColorAndUpdateColorWPF(ref item.m_lineStyleArrow.m_color, annotationColorBack2, ref item.m_lineStyleArrow.m_colorUI);
						ChartTools.SetColorAndUpdateColorWPF(ref item.m_fill.m_color, annotationColorBack, ref item.m_fill.m_colorUI);
						ChartTools.SetColorAndUpdateColorWPF(ref item.m_fill.m_colorGradient, annotationTextColor, ref item.m_fill.m_colorGradientUI);
						ChartTools.SetColorAndUpdateColorWPF(ref item.m_textStyle.m_color, legendBoxBackgroundColor, ref item.m_textStyle.m_colorUI);
					}
				}
				int i = 0;
				// The counter is set before the null check, so slices always start at palette
				// index 0.
				if (viewPie3D1.m_listPieItems != null)
				{
					foreach (ElvaRo.WPF.Charting.Views.ViewPie3D.PieSlice item in viewPie3D1.m_listPieItems)
					{
						if (useLowOpacityLines)
						{
							// Slices cycle the palette with the optional blend and no
							// pieBrightnessModifier. The paired UI field here is m_colorPieUI.
							ChartTools.SetColorAndUpdateColorWPF(ref item.m_color, custom[i % custom.Length].CalculateGradient(buttonSymbolColor, 50), ref item.m_colorPieUI);
						}
						else
						{
							ChartTools.SetColorAndUpdateColorWPF(ref item.m_color, custom[i % custom.Length], ref item.m_colorPieUI);
						}
						i++;
					}
				}
				// The pie legend has no category color, so nine colors are set here, including
				// series value and units.
				if (viewPie3D1.m_legendBox3DPie != null)
				{
					ChartTools.SetColorAndUpdateColorWPF(ref viewPie3D1.m_legendBox3DPie.m_fill.m_color, legendBoxBackgroundColor2, ref viewPie3D1.m_legendBox3DPie.m_fill.m_colorUI);
					ChartTools.SetColorAndUpdateColorWPF(ref viewPie3D1.m_legendBox3DPie.m_fill.m_colorGradient, legendBoxTitleColor, ref viewPie3D1.m_legendBox3DPie.m_fill.m_colorGradientUI);
					ChartTools.SetColorAndUpdateColorWPF(ref viewPie3D1.m_legendBox3DPie.m_colorBorder, legendBoxBorderColor, ref viewPie3D1.m_legendBox3DPie.m_colorBorderUI);
					ChartTools.SetColorAndUpdateColorWPF(ref viewPie3D1.m_legendBox3DPie.m_colorSeriesTitle, legendBoxShadowColor, ref viewPie3D1.m_legendBox3DPie.m_colorSeriesTitleUI);
					ChartTools.SetColorAndUpdateColorWPF(ref viewPie3D1.m_legendBox3DPie.m_colorCheckBox, legendBoxItemColor, ref viewPie3D1.m_legendBox3DPie.m_colorCheckBoxUI);
					ChartTools.SetColorAndUpdateColorWPF(ref viewPie3D1.m_legendBox3DPie.m_colorCheckMark, legendBoxValueText, ref viewPie3D1.m_legendBox3DPie.m_colorCheckMarkUI);
					ChartTools.SetColorAndUpdateColorWPF(ref viewPie3D1.m_legendBox3DPie.m_shadow.m_color, legendBoxUnitText, ref viewPie3D1.m_legendBox3DPie.m_shadow.m_colorUI);
					ChartTools.SetColorAndUpdateColorWPF(ref viewPie3D1.m_legendBox3DPie.m_colorSeriesValue, scrollBarBG1, ref viewPie3D1.m_legendBox3DPie.m_colorSeriesValueUI);
					ChartTools.SetColorAndUpdateColorWPF(ref viewPie3D1.m_legendBox3DPie.m_colorUnits, scrollBarBG2, ref viewPie3D1.m_legendBox3DPie.m_colorUnitsUI);
				}
			}
			// Scroll bars are recolored whether or not any view exists, and both lists are
			// iterated without null checks. The background fill uses scrollButtonSymbol and
			// scrollBarButtonBorder, the border uses the two scrollBarButtonBackground locals, and
			// the button and thumb shapes use the thumb and thumb-button locals.
			foreach (HorizontalScrollBar item in m_listHorizontalScrollBars)
			{
				ChartTools.SetColorAndUpdateColorWPF(ref item.m_backgroundFill.m_color, scrollButtonSymbol, ref item.m_backgroundFill.m_colorUI);
				ChartTools.SetColorAndUpdateColorWPF(ref item.m_backgroundFill.m_colorGradient, scrollBarButtonBorder, ref item.m_backgroundFill.m_colorGradientUI);
				ChartTools.SetColorAndUpdateColorWPF(ref item.m_border.m_color1, scrollBarButtonBackground, ref item.m_border.m_color1UI);
				ChartTools.SetColorAndUpdateColorWPF(ref item.m_border.m_color2, scrollBarButtonBackground2, ref item.m_border.m_color2UI);
				ChartTools.SetColorAndUpdateColorWPF(ref item.m_buttonOptions.m_buttonShape.m_colorBorderRD, scrollBarThumbBorder, ref item.m_buttonOptions.m_buttonShape.m_colorBorderUI);
				ChartTools.SetColorAndUpdateColorWPF(ref item.m_buttonOptions.m_buttonShape.m_color1RD, scrollBarThumbBackground, ref item.m_buttonOptions.m_buttonShape.m_color1UI);
				ChartTools.SetColorAndUpdateColorWPF(ref item.m_buttonOptions.m_buttonShape.m_color2RD, scrollBarThumbBackground2, ref item.m_buttonOptions.m_buttonShape.m_color2UI);
				// Button symbols take scrollBarButtonSymbol2 as the first color,
				// scrollButtonSymbolBorder as the second, and scrollBarButtonSymbol1 as the
				// border.
				ChartTools.SetColorAndUpdateColorWPF(ref item.m_buttonOptions.m_symbol.m_color1RD, scrollBarButtonSymbol2, ref item.m_buttonOptions.m_symbol.m_color1UI);
				ChartTools.SetColorAndUpdateColorWPF(ref item.m_buttonOptions.m_symbol.m_color2RD, scrollButtonSymbolBorder, ref item.m_buttonOptions.m_symbol.m_color2UI);
				ChartTools.SetColorAndUpdateColorWPF(ref item.m_buttonOptions.m_symbol.m_colorBorderRD, scrollBarButtonSymbol1, ref item.m_buttonOptions.m_symbol.m_colorBorderUI);
				ChartTools.SetColorAndUpdateColorWPF(ref item.m_scrollThumbOptions.m_buttonShape.m_colorBorderRD, scrollBarThumbButtonBorder, ref item.m_scrollThumbOptions.m_buttonShape.m_colorBorderUI);
				ChartTools.SetColorAndUpdateColorWPF(ref item.m_scrollThumbOptions.m_buttonShape.m_color1RD, scrollBarThumbButtonBackground, ref item.m_scrollThumbOptions.m_buttonShape.m_color1UI);
				ChartTools.SetColorAndUpdateColorWPF(ref item.m_scrollThumbOptions.m_buttonShape.m_color2RD, scrollBarThumbButtonBackground2, ref item.m_scrollThumbOptions.m_buttonShape.m_color2UI);
			}
			// Vertical bars use exactly the horizontal mapping above, so edits belong in both
			// loops.
			foreach (VerticalScrollBar item in m_listVerticalScrollBars)
			{
				ChartTools.SetColorAndUpdateColorWPF(ref item.m_backgroundFill.m_color, scrollButtonSymbol, ref item.m_backgroundFill.m_colorUI);
				ChartTools.SetColorAndUpdateColorWPF(ref item.m_backgroundFill.m_colorGradient, scrollBarButtonBorder, ref item.m_backgroundFill.m_colorGradientUI);
				ChartTools.SetColorAndUpdateColorWPF(ref item.m_border.m_color1, scrollBarButtonBackground, ref item.m_border.m_color1UI);
				ChartTools.SetColorAndUpdateColorWPF(ref item.m_border.m_color2, scrollBarButtonBackground2, ref item.m_border.m_color2UI);
				ChartTools.SetColorAndUpdateColorWPF(ref item.m_buttonOptions.m_buttonShape.m_colorBorderRD, scrollBarThumbBorder, ref item.m_buttonOptions.m_buttonShape.m_colorBorderUI);
				ChartTools.SetColorAndUpdateColorWPF(ref item.m_buttonOptions.m_buttonShape.m_color1RD, scrollBarThumbBackground, ref item.m_buttonOptions.m_buttonShape.m_color1UI);
				ChartTools.SetColorAndUpdateColorWPF(ref item.m_buttonOptions.m_buttonShape.m_color2RD, scrollBarThumbBackground2, ref item.m_buttonOptions.m_buttonShape.m_color2UI);
				ChartTools.SetColorAndUpdateColorWPF(ref item.m_buttonOptions.m_symbol.m_color1RD, scrollBarButtonSymbol2, ref item.m_buttonOptions.m_symbol.m_color1UI);
				ChartTools.SetColorAndUpdateColorWPF(ref item.m_buttonOptions.m_symbol.m_color2RD, scrollButtonSymbolBorder, ref item.m_buttonOptions.m_symbol.m_color2UI);
				ChartTools.SetColorAndUpdateColorWPF(ref item.m_buttonOptions.m_symbol.m_colorBorderRD, scrollBarButtonSymbol1, ref item.m_buttonOptions.m_symbol.m_colorBorderUI);
				ChartTools.SetColorAndUpdateColorWPF(ref item.m_scrollThumbOptions.m_buttonShape.m_colorBorderRD, scrollBarThumbButtonBorder, ref item.m_scrollThumbOptions.m_buttonShape.m_colorBorderUI);
				ChartTools.SetColorAndUpdateColorWPF(ref item.m_scrollThumbOptions.m_buttonShape.m_color1RD, scrollBarThumbButtonBackground, ref item.m_scrollThumbOptions.m_buttonShape.m_color1UI);
				ChartTools.SetColorAndUpdateColorWPF(ref item.m_scrollThumbOptions.m_buttonShape.m_color2RD, scrollBarThumbButtonBackground2, ref item.m_scrollThumbOptions.m_buttonShape.m_color2UI);
			}
			// Stores the theme only after all recoloring, so an exception partway leaves rbked at
			// its earlier value. The preset branches return early and never reach this line.
			rbked = theme;
		}
	}
}

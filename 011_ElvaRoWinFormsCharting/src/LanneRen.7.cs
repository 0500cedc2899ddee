/*
 * Applies a color theme to the whole chart by choosing a set of local colors and writing them into
 * each view, axis, series, annotation, legend box and scroll bar that exists at the time of the
 * call. Eight theme values are handed straight to another ApplyColorTheme overload and return.
 * Every other value starts from the DefaultColors palette, and SkyBlue and LightGray then
 * overwrite that palette in full. Tick and grid shades are derived from one tick color by cutting
 * its alpha, and series colors cycle through the palette by index. Each view (XY, 3D, polar,
 * Smith, pie 3D) is styled only when its field is non-null, and objects added after the call are
 * not touched by it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.SeriesPolar;
using ElvaRo.WinForms.Charting.Views.View3D;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using System.Runtime.CompilerServices;
using ElvaRo.WinForms.Charting.Views.ViewPolar;
using ElvaRo.WinForms.Charting.Views.ViewSmith;
using ElvaRo.WinForms.Charting.SeriesBoxWhisker3D;
using ElvaRo.WinForms.Charting.Views.VarView;
using ElvaRo.WinForms.Charting.Views.ViewPie3D;
using ElvaRo.WinForms.Charting.SeriesSpectrogram3D;
using ElvaRo.WinForms.Charting.SeriesTreeMap;
using ElvaRo.WinForms.Charting.SeriesXYZ;
using ElvaRo.WinForms.Charting.SeriesParallelCoordinates;
using ElvaRo.WinForms.Charting.SeriesPie3D;
using ElvaRo.WinForms.Charting.SeriesPyramid;
using ElvaRo.WinForms.Charting.SeriesPointCloud;
using ElvaRo.WinForms.Charting.SeriesFunnel;
using ElvaRo.WinForms.Charting.TransitionRendering;
using ElvaRo.TRD;
using System.Runtime.ExceptionServices;

namespace ElvaRo.WinForms.Charting
{
    public sealed partial class LanneRen : UserControl, IChartNode, IChartNodeInt
    {
        /// <summary>
        /// Takes the ColorTheme value and returns nothing. All results are written into the chart's
        /// objects, mostly through ChartTools.SetPropertyColorAndAlpha and the series line-style
        /// setters. The work runs in a fixed order: select the palette, derive the tick shades,
        /// then style the views one after another, then the scroll bars.
        /// </summary>
        void ApplyColorTheme(ColorTheme colorTheme)
        {
            // The themes tested first are served by the ApplyColorTheme overload that takes the
            // member named after the theme. Each branch returns at once, so the default palette,
            // the SkyBlue and LightGray branches and all the per-view loops below never run for
            // these values.
            if (colorTheme == ColorTheme.CustomDynamicTheme)
            {
                ApplyColorTheme(CustomDynamicTheme);
                return;
            }
            if (colorTheme == ColorTheme.Magma)
            {
                // Magma is the only forwarded value whose target member name differs from the enum
                // name: it passes RedMagmaTheme.
                ApplyColorTheme(RedMagmaTheme);
                return;
            }
            if (colorTheme == ColorTheme.TurquoiseHexagon)
            {
                ApplyColorTheme(TurquoiseHexagon);
                return;
            }
            if (colorTheme == ColorTheme.Paper)
            {
                ApplyColorTheme(Paper);
                return;
            }
            if (colorTheme == ColorTheme.Auroras)
            {
                ApplyColorTheme(Auroras);
                return;
            }
            if (colorTheme == ColorTheme.BrushedMetal)
            {
                ApplyColorTheme(BrushedMetal);
                return;
            }
            if (colorTheme == ColorTheme.RedCarbon)
            {
                ApplyColorTheme(RedCarbon);
                return;
            }
            if(colorTheme == ColorTheme.WorldCyberSpace)
            {
                ApplyColorTheme(WorldCyberSpace);
                return;
            }
            // Default palette. Any value that is not forwarded above keeps these DefaultColors
            // values unless the SkyBlue or LightGray branch replaces them. In this path the series
            // colors come from the set meant for a black background.
            ColorRD[] colorOptionsSeries = DefaultColors.SeriesForBlackBackground.ToColorRDArray();
            ColorRD chartBackground = DefaultColors.Background.ToColorRD();
            ColorRD chartBackgroundGradient = DefaultColors.BackgroundGradient.ToColorRD();
            ColorRD graphBackground = DefaultColors.GraphBackground.ToColorRD();
            ColorRD graphBackgroundGradient = DefaultColors.GraphBackgroundGradient.ToColorRD();
            ColorRD titleColor = DefaultColors.Title.ToColorRD();
            ColorRD graphBorderUI = DefaultColors.GraphBorder.ToColorRD();
            ColorRD axisTitleColor = DefaultColors.AxisTitle.ToColorRD();
            ColorRD xAxisColorUI = DefaultColors.XAxis.ToColorRD();
            ColorRD yAxisColorUI = DefaultColors.YAxis.ToColorRD();
            ColorRD polarAxisColorUI = DefaultColors.PolarAxis.ToColorRD();
            ColorRD axisDragNibColor2D = DefaultColors.AxisNibs2D.ToColorRD();
            ColorRD axisDragNibColor3D = DefaultColors.AxisNibs3D.ToColorRD();
            ColorRD axisMajorDivTickColorUI = DefaultColors.AxisMajorDivTick.ToColorRD();
            ColorRD axisMajorDivTickColorUI3D = DefaultColors.AxisMajorDivTick3D.ToColorRD();
            ColorRD labelColorUI = DefaultColors.AxisLabels.ToColorRD();
            ColorRD annotationBorderColor2D = DefaultColors.AnnotationBorder.ToColorRD();
            ColorRD annotationArrowColor2D = DefaultColors.AnnotationArrow.ToColorRD();
            // These locals are declared with var, but they are ColorRD like the ones above,
            // because each comes from ToColorRD.
            var annotationFillColor2D = DefaultColors.AnnotFill.ToColorRD();
            var annotationGradientColor2D = DefaultColors.AnnotFillGradient.ToColorRD();
            var annotationTextColor2D = DefaultColors.Annottext.ToColorRD();
            var legendBoxFill = DefaultColors.LegendBox.ToColorRD();
            var legendBoxFillGradient = DefaultColors.LegendBoxGradient.ToColorRD();
            var legendBoxBorder = DefaultColors.LegendBoxBorder.ToColorRD();
            var legendBoxCategoryText = DefaultColors.LegendBoxCategory.ToColorRD();
            var legendBoxSeriesName = DefaultColors.LegendBoxText.ToColorRD();
            var legendBoxCheckBox = DefaultColors.LegendBoxCheckBox.ToColorRD();
            var legendBoxCheckMark = DefaultColors.LegendBoxCheckMark.ToColorRD();
            var legendBoxShadow = DefaultColors.LegendBoxShadow.ToColorRD();
            // legendBoxValue and legendBoxUnits both start from LegendBoxValueLabels, so the
            // default theme gives value text and unit text the same color.
            var legendBoxValue = DefaultColors.LegendBoxValueLabels.ToColorRD();
            var legendBoxUnits = DefaultColors.LegendBoxValueLabels.ToColorRD();
            var lineSerieCursorUI = DefaultColors.LineSeriesCursor.ToColorRD();
            // The zoom-in and zoom-out rectangles both start from the same ZoomRectangle and
            // ZoomRectangleFill defaults. A theme branch can set them apart, but both branches
            // below give them equal values.
            var zoomRectangleLine = DefaultColors.ZoomRectangle.ToColorRD();
            var zoomRectangleLineOut = DefaultColors.ZoomRectangle.ToColorRD();
            var zoomRectangleFill = DefaultColors.ZoomRectangleFill.ToColorRD();
            var zoomRectangleFillOut = DefaultColors.ZoomRectangleFill.ToColorRD();
            // clrAccent is the color mixed into series colors when whiteSeriesAsAccentColor is
            // true. In the default path that flag stays false, so this White is never mixed in.
            var clrAccent = ColorRD.White;

            // Scroll bar defaults: background fill and gradient, two border colors, button shape
            // colors, button symbol colors and thumb colors. The same values are written to both
            // horizontal and vertical scroll bars at the end.
            var scrollBarBackgroundFill = DefaultColors.ScrollBar_BackgroundFill_Color.ToColorRD();
            var scrollBarBackgroundFillGradient = DefaultColors.ScrollBar_BackgroundFill_GradientColor.ToColorRD();
            var scrollBarBorderColor1 = DefaultColors.ScrollBar_Border_Color1.ToColorRD();
            var scrollBarBorderColor2 = DefaultColors.ScrollBar_Border_Color2.ToColorRD();

            var scrollBarButtonBorderColor = DefaultColors.ScrollBar_ButtonOptions_BorderColor.ToColorRD();
            var scrollBarButtonFillColor1 = DefaultColors.ScrollBar_ButtonOptions_Color1.ToColorRD();
            var scrollBarButtonFillColor2 = DefaultColors.ScrollBar_ButtonOptions_Color2.ToColorRD();

            var scrollBarButtonSymbolBorderColor = DefaultColors.ScrollBar_ButtonOptions_Icon_BorderColor.ToColorRD();
            var scrollBarButtonSymbolFillColor1 = DefaultColors.ScrollBar_ButtonOptions_Icon_Color1.ToColorRD();
            var scrollBarButtonSymbolFillColor2 = DefaultColors.ScrollBar_ButtonOptions_Icon_Color2.ToColorRD();

            var scrollBarThumbBorderColor = DefaultColors.ScrollBar_ScrollThumbOptions_BorderColor.ToColorRD();
            var scrollBarThumbFillColor1 = DefaultColors.ScrollBar_ScrollThumbOptions_Color1.ToColorRD();
            var scrollBarThumbFillColor2 = DefaultColors.ScrollBar_ScrollThumbOptions_Color2.ToColorRD();

            // Text color for the XY data cursor result table. It is applied only when the XY view
            // has a data cursor with results.
            var dataCursorTableColorText = DefaultColors.DataCursorTableText.ToColorRD();

            // borderTransparency takes the value of the WM_NCMOUSEMOVE constant. It serves as the
            // alpha of the legend border and shadow in SkyBlue, and as the fill alpha of polar
            // area series in every theme that reaches the polar block.
            int borderTransparency = WM_NCMOUSEMOVE;
            // This flag decides in each series loop whether a palette color is first mixed with
            // clrAccent at amount 50. It affects line, sample-data-block, line collection,
            // high-low, bar and constant-line series, polar point-line series and pie slices. Only
            // SkyBlue and LightGray set it to true.
            bool whiteSeriesAsAccentColor = false;

            // A freshly built Wall3DColors that neither theme branch changes. Every theme that
            // reaches the 3D block therefore passes the same default wall colors.
            var wall3DColors = new Wall3DColors();
            // SkyBlue overwrites every local set above. It switches the series palette to
            // DefaultColors.Series instead of the black-background set and pairs it with a
            // White-to-SteelBlue chart background.
            if (colorTheme == ColorTheme.SkyBlue)
            {
                colorOptionsSeries = DefaultColors.Series.ToColorRDArray();

                chartBackground = ColorRD.White;
                chartBackgroundGradient = ColorRD.SteelBlue;

                // The plot area is White blended with the chart gradient color SteelBlue, at
                // amount 10 for the fill and 30 for its gradient. This ties the two plot shades to
                // the outer background.
                graphBackground = ColorRD.White.AlphaBlend(chartBackgroundGradient, 10);
                graphBackgroundGradient = ColorRD.White.AlphaBlend(chartBackgroundGradient, 30);

                titleColor = ColorRD.White;

                graphBorderUI = ColorRD.DarkBlue;

                axisTitleColor = ColorRD.RoyalBlue;

                xAxisColorUI = ColorRD.RoyalBlue;
                yAxisColorUI = ColorRD.RoyalBlue;
                polarAxisColorUI = ColorRD.RoyalBlue;

                // Tick color is black with alpha 200 for both 2D and 3D. The minor-tick and grid
                // shades computed after the branches are cut from this alpha.
                axisMajorDivTickColorUI = ColorRD.FromArgb(200, 0, 0, 0);
                axisMajorDivTickColorUI3D = ColorRD.FromArgb(200, 0, 0, 0);

                labelColorUI = ColorRD.MidnightBlue;

                axisDragNibColor2D = ColorRD.AliceBlue;
                axisDragNibColor3D = ColorRD.AliceBlue;

                annotationBorderColor2D = ColorRD.DarkBlue;
                annotationArrowColor2D = ColorRD.DarkBlue;

                annotationFillColor2D = ColorRD.SkyBlue;
                annotationGradientColor2D = ColorRD.MidnightBlue;

                annotationTextColor2D = ColorRD.White;

                legendBoxFill = ColorRD.DodgerBlue;
                legendBoxFillGradient = ColorRD.MidnightBlue;
                // The legend border and shadow take their alpha from borderTransparency, with blue
                // and dark-blue channels respectively.
                legendBoxBorder = ColorRD.FromArgb(borderTransparency, 0, 0, 200);
                legendBoxCategoryText = ColorRD.Cyan;
                legendBoxSeriesName = ColorRD.AliceBlue;
                legendBoxCheckBox = ColorRD.MidnightBlue;
                legendBoxCheckMark = ColorRD.Aqua;
                legendBoxShadow = ColorRD.FromArgb(borderTransparency, 0, 0, 64);
                legendBoxValue = ColorRD.AliceBlue;
                legendBoxUnits = ColorRD.AliceBlue;
                // The line series cursor uses alpha 120 on Navy's color, so the cursor line stays
                // partly see-through over the data.
                lineSerieCursorUI = ColorRD.FromArgb(120, ColorRD.Navy);
                // Zoom rectangle lines get alpha 200 and zoom fills get alpha 30, so a zoom
                // selection shows a strong outline over a faint fill.
                zoomRectangleLine = ColorRD.FromArgb(200, 0, 0, 100);
                zoomRectangleLineOut = ColorRD.FromArgb(200, 0, 0, 100);
                zoomRectangleFill = ColorRD.FromArgb(30, 0, 192, 255);
                zoomRectangleFillOut = ColorRD.FromArgb(30, 0, 192, 255);
                clrAccent = ColorRD.MidnightBlue;

                // With the flag on, series, bars, constant lines and pie slices mix each palette
                // color with MidnightBlue at amount 50.
                whiteSeriesAsAccentColor = true;

                // The scroll bar colors follow the same White-to-SteelBlue scheme as the chart
                // background.
                scrollBarBackgroundFill = ColorRD.White;
                scrollBarBackgroundFillGradient = ColorRD.SteelBlue;
                scrollBarBorderColor1 = ColorRD.SteelBlue;
                scrollBarBorderColor2 = ColorRD.LightSteelBlue;

                scrollBarButtonBorderColor = ColorRD.LightSteelBlue;
                scrollBarButtonFillColor1 = ColorRD.White;
                scrollBarButtonFillColor2 = ColorRD.SteelBlue;

                scrollBarButtonSymbolBorderColor = ColorRD.LightSteelBlue;
                scrollBarButtonSymbolFillColor1 = ColorRD.Black;
                scrollBarButtonSymbolFillColor2 = ColorRD.SteelBlue;

                scrollBarThumbBorderColor = ColorRD.LightSteelBlue;
                scrollBarThumbFillColor1 = ColorRD.White;
                scrollBarThumbFillColor2 = ColorRD.SteelBlue;
                dataCursorTableColorText = ColorRD.AliceBlue;
            }
            else if (colorTheme == ColorTheme.LightGray)
            {
                // LightGray follows the same structure as SkyBlue, with grays throughout and the
                // DefaultColors.Series palette.
                colorOptionsSeries = DefaultColors.Series.ToColorRDArray();

                chartBackground = ColorRD.White;
                // The gradient end has three equal channels of 210, which gives a light neutral
                // gray.
                chartBackgroundGradient = ColorRD.FromArgb(210, 210, 210);

                // chartBackground is White at this point, so graphBackground blends White with
                // White. The gradient blends White with the 210 gray at amount 50.
                graphBackground = ColorRD.White.AlphaBlend(chartBackground, 10);
                graphBackgroundGradient = ColorRD.White.AlphaBlend(chartBackgroundGradient, 50);

                titleColor = ColorRD.DarkGray;

                graphBorderUI = ColorRD.DimGray;

                axisTitleColor = ColorRD.DarkGray;

                // All three axis colors use the WM_NCMOUSEMOVE constant for red, green and blue.
                // Equal channels make a neutral gray, and X, Y and polar axes share it.
                xAxisColorUI = ColorRD.FromArgb(WM_NCMOUSEMOVE, WM_NCMOUSEMOVE, WM_NCMOUSEMOVE);
                yAxisColorUI = ColorRD.FromArgb(WM_NCMOUSEMOVE, WM_NCMOUSEMOVE, WM_NCMOUSEMOVE);
                polarAxisColorUI = ColorRD.FromArgb(WM_NCMOUSEMOVE, WM_NCMOUSEMOVE, WM_NCMOUSEMOVE);

                axisMajorDivTickColorUI = ColorRD.FromArgb(200, 0, 0, 0);
                axisMajorDivTickColorUI3D = ColorRD.FromArgb(200, 0, 0, 0);

                labelColorUI = ColorRD.FromArgb(50, 50, 50);

                axisDragNibColor2D = ColorRD.DimGray;
                axisDragNibColor3D = ColorRD.DimGray;

                annotationBorderColor2D = ColorRD.FromArgb(100, 100, 100);
                annotationArrowColor2D = ColorRD.FromArgb(100, 100, 100);

                annotationFillColor2D = ColorRD.FromArgb(200, 200, 200);
                annotationGradientColor2D = ColorRD.FromArgb(150, 150, 150);

                annotationTextColor2D = ColorRD.Black;

                legendBoxFill = ColorRD.WhiteSmoke;
                legendBoxFillGradient = ColorRD.Gainsboro;
                // The legend border alpha uses the constant directly rather than
                // borderTransparency, which holds the same value, so the result matches the
                // SkyBlue pattern.
                legendBoxBorder = ColorRD.FromArgb(WM_NCMOUSEMOVE, 150, 150, 150);
                legendBoxCategoryText = ColorRD.Black;
                legendBoxSeriesName = ColorRD.FromArgb(30, 30, 30);
                legendBoxCheckBox = ColorRD.Black;
                legendBoxCheckMark = ColorRD.DimGray;
                // The shadow is black with the same constant alpha as the border.
                legendBoxShadow = ColorRD.FromArgb(WM_NCMOUSEMOVE, 0, 0, 0);
                legendBoxValue = ColorRD.Black;
                legendBoxUnits = ColorRD.Black;
                lineSerieCursorUI = ColorRD.FromArgb(120, ColorRD.FromArgb(40, 40, 40));
                zoomRectangleLine = ColorRD.FromArgb(200, 50, 50, 50);
                zoomRectangleLineOut = ColorRD.FromArgb(200, 50, 50, 50);
                zoomRectangleFill = ColorRD.FromArgb(30, 50, 50, 50);
                zoomRectangleFillOut = ColorRD.FromArgb(30, 50, 50, 50);
                // In this theme the accent mixed into series colors is DarkGray, and the flag
                // below turns the mixing on.
                clrAccent = ColorRD.DarkGray;

                whiteSeriesAsAccentColor = true;

                // The scroll bars follow a White-to-DarkGray scheme that matches the gray chart
                // background.
                scrollBarBackgroundFill = ColorRD.White;
                scrollBarBackgroundFillGradient = ColorRD.DarkGray;
                scrollBarBorderColor1 = ColorRD.DarkGray;
                scrollBarBorderColor2 = ColorRD.LightGray;

                scrollBarButtonBorderColor = ColorRD.LightGray;
                scrollBarButtonFillColor1 = ColorRD.White;
                scrollBarButtonFillColor2 = ColorRD.DarkGray;

                scrollBarButtonSymbolBorderColor = ColorRD.Silver;
                scrollBarButtonSymbolFillColor1 = ColorRD.Black;
                scrollBarButtonSymbolFillColor2 = ColorRD.DarkGray;

                scrollBarThumbBorderColor = ColorRD.LightGray;
                scrollBarThumbFillColor1 = ColorRD.White;
                scrollBarThumbFillColor2 = ColorRD.DarkGray;
                dataCursorTableColorText = ColorRD.FromArgb(30, 30, 30);
            }



            // axisLabelColorUI is a copy of labelColorUI. It is used for the X, Y and 3D axis
            // labels, while the polar and Smith blocks read labelColorUI directly, so all of them
            // get the same value.
            var axisLabelColorUI = labelColorUI;

            // Minor tick shade: same RGB as the tick color with alpha halved by integer division.
            // With SkyBlue's alpha of 200 this gives 100.
            var axisMajorDivTickColorUI2 = ColorRD.FromArgb(axisMajorDivTickColorUI.A / 2, axisMajorDivTickColorUI.R, axisMajorDivTickColorUI.G, axisMajorDivTickColorUI.B);
            // Quarter alpha of the tick color. With alpha 200 this gives 50. Despite its name,
            // this shade is applied to the major grid lines.
            var axisMinorDivTick = ColorRD.FromArgb(axisMajorDivTickColorUI.A / 4, axisMajorDivTickColorUI.R, axisMajorDivTickColorUI.G, axisMajorDivTickColorUI.B);
            // Alpha is a quarter of the halved shade, so about one eighth of the original. With
            // alpha 200: 200/2 = 100, then 100/4 = 25. It colors the minor grids. Integer division
            // drops remainders at each step: for example 255 gives 127, then 31.
            var axisMajorDivTickCenter = ColorRD.FromArgb(axisMajorDivTickColorUI2.A / 4, axisMajorDivTickColorUI2.R, axisMajorDivTickColorUI2.G, axisMajorDivTickColorUI2.B);

            // The same three derivations for 3D axes, starting from axisMajorDivTickColorUI3D.
            // Both theme branches set that color equal to the 2D tick color.
            var axisMajorDivTickColorUI3D2 = ColorRD.FromArgb(axisMajorDivTickColorUI3D.A / 2, axisMajorDivTickColorUI3D.R, axisMajorDivTickColorUI3D.G, axisMajorDivTickColorUI3D.B);
            var axisMinorDivTick3D = ColorRD.FromArgb(axisMajorDivTickColorUI3D.A / 4, axisMajorDivTickColorUI3D.R, axisMajorDivTickColorUI3D.G, axisMajorDivTickColorUI3D.B);
            var axisMajorDivTickCenter3D = ColorRD.FromArgb(axisMajorDivTickColorUI3D2.A / 4, axisMajorDivTickColorUI3D2.R, axisMajorDivTickColorUI3D2.G, axisMajorDivTickColorUI3D2.B);



            // The chart title and outer background are colored without null checks, so m_title and
            // m_fillBackground must exist whenever this method runs.
            m_title.ColorUI = titleColor;
            m_fillBackground.ColorUI = chartBackground;
            m_fillBackground.ColorGradientUI = chartBackgroundGradient;

            // The XY view block styles the plot fill, border, zoom rectangles, axes, annotations,
            // every series kind, cursors, legend boxes and the data cursor table.
            if (m_viewXY != null)
            {
                {
                    ViewXY viewXY = m_viewXY;

                    if (viewXY.m_fillGraph != null)
                    {
                        // SetPropertyColorAndAlpha receives the public ColorUI field, the new
                        // color and the backing m_colorUI field, both fields by ref. Almost every
                        // themed property below follows this three-argument pattern.
                        ChartTools.SetPropertyColorAndAlpha(ref viewXY.m_fillGraph.ColorUI, graphBackground, ref viewXY.m_fillGraph.m_colorUI);
                        ChartTools.SetPropertyColorAndAlpha(ref viewXY.m_fillGraph.ColorGradientUI, graphBackgroundGradient, ref viewXY.m_fillGraph.m_colorGradientUI);
                    }
                    // The margin border is set without a null check, unlike the graph fill above,
                    // so m_tbMarginBorder must exist.
                    ChartTools.SetPropertyColorAndAlpha(ref viewXY.m_tbMarginBorder.ColorUI, graphBorderUI, ref viewXY.m_tbMarginBorder.m_ColorUI);

                    // Each of the four zoom rectangle styles is checked on its own, so a missing
                    // line or fill style skips only that one property.
                    if (viewXY.m_zoomPanOptions != null)
                    {
                        if (viewXY.m_zoomPanOptions.m_zoomRectLine != null)
                        {
                            ChartTools.SetPropertyColorAndAlpha(ref viewXY.m_zoomPanOptions.m_zoomRectLine.ColorUI, zoomRectangleLine, ref viewXY.m_zoomPanOptions.m_zoomRectLine.m_colorUI);
                        }

                        if (viewXY.m_zoomPanOptions.m_zoomOutRectLine != null)
                        {
                            ChartTools.SetPropertyColorAndAlpha(ref viewXY.m_zoomPanOptions.m_zoomOutRectLine.ColorUI, zoomRectangleLineOut, ref viewXY.m_zoomPanOptions.m_zoomOutRectLine.m_colorUI);
                        }
                        if (viewXY.m_zoomPanOptions.m_zoomRectFill != null)
                        {
                            ChartTools.SetPropertyColorAndAlpha(ref viewXY.m_zoomPanOptions.m_zoomRectFill.ColorUI, zoomRectangleFill, ref viewXY.m_zoomPanOptions.m_zoomRectFill.m_colorUI);
                        }
                        if (viewXY.m_zoomPanOptions.m_zoomOutRectFill != null)
                        {
                            ChartTools.SetPropertyColorAndAlpha(ref viewXY.m_zoomPanOptions.m_zoomOutRectFill.ColorUI, zoomRectangleFillOut, ref viewXY.m_zoomPanOptions.m_zoomOutRectFill.m_colorUI);
                        }

                    }

                    // -- axis -- 
                    if (viewXY.m_listXAxes != null)
                    {
                        // Each X axis gets the full tick color for major ticks, half alpha for
                        // minor ticks, quarter alpha for the major grid and the eighth-alpha shade
                        // for the minor grid. It also gets the label, axis-line and scale-nib
                        // colors. The outer null check and the ?? fallback both lead to skipping
                        // when the list is null.
                        foreach (var xAxis in viewXY.m_listXAxes ?? Array.Empty<AxisX>())
                        {
                            ChartTools.SetPropertyColorAndAlpha(ref xAxis.m_title.ColorUI, axisTitleColor, ref xAxis.m_title.m_colorUI);
                            ChartTools.SetPropertyColorAndAlpha(ref xAxis.m_majorTickStyle.ColorUI, axisMajorDivTickColorUI, ref xAxis.m_majorTickStyle.m_colorUI);
                            ChartTools.SetPropertyColorAndAlpha(ref xAxis.m_minorTickStyle.ColorUI, axisMajorDivTickColorUI2, ref xAxis.m_minorTickStyle.m_colorUI);
                            ChartTools.SetPropertyColorAndAlpha(ref xAxis.m_majorGrid.ColorUI, axisMinorDivTick, ref xAxis.m_majorGrid.m_colorUI);
                            ChartTools.SetPropertyColorAndAlpha(ref xAxis.m_minorGrid.ColorUI, axisMajorDivTickCenter, ref xAxis.m_minorGrid.m_colorUI);
                            ChartTools.SetPropertyColorAndAlpha(ref xAxis.LabelsColorUI, axisLabelColorUI, ref xAxis.m_labelsFontColorUI);
                            ChartTools.SetPropertyColorAndAlpha(ref xAxis.AxisColorUI, xAxisColorUI, ref xAxis.m_axisColorUI);
                            ChartTools.SetPropertyColorAndAlpha(ref xAxis.m_scaleNib.ColorUI, axisDragNibColor2D, ref xAxis.m_scaleNib.m_colorUI);
                        }
                    }

                    if (viewXY.m_listYAxes != null)
                    {
                        // Y axes are painted from the same locals as X axes, the axis line
                        // included.
                        foreach (var yAxis in viewXY.m_listYAxes ?? Array.Empty<AxisY>())
                        {
                            ChartTools.SetPropertyColorAndAlpha(ref yAxis.m_title.ColorUI, axisTitleColor, ref yAxis.m_title.m_colorUI);
                            ChartTools.SetPropertyColorAndAlpha(ref yAxis.m_majorTickStyle.ColorUI, axisMajorDivTickColorUI, ref yAxis.m_majorTickStyle.m_colorUI);
                            ChartTools.SetPropertyColorAndAlpha(ref yAxis.m_minorTickStyle.ColorUI, axisMajorDivTickColorUI2, ref yAxis.m_minorTickStyle.m_colorUI);
                            ChartTools.SetPropertyColorAndAlpha(ref yAxis.m_majorGrid.ColorUI, axisMinorDivTick, ref yAxis.m_majorGrid.m_colorUI);
                            ChartTools.SetPropertyColorAndAlpha(ref yAxis.m_minorGrid.ColorUI, axisMajorDivTickCenter, ref yAxis.m_minorGrid.m_colorUI);
                            ChartTools.SetPropertyColorAndAlpha(ref yAxis.LabelsColorUI, axisLabelColorUI, ref yAxis.m_labelsFontColorUI);
                            ChartTools.SetPropertyColorAndAlpha(ref yAxis.AxisColorUI, xAxisColorUI, ref yAxis.m_axisColorUI);
                            ChartTools.SetPropertyColorAndAlpha(ref yAxis.m_scaleNib.ColorUI, axisDragNibColor2D, ref yAxis.m_scaleNib.m_colorUI);
                        }
                    }

                    if (viewXY.m_listAnnotations != null)
                    {
                        // XY annotations take the five 2D annotation colors: border line, arrow
                        // line, fill, fill gradient and text.
                        foreach (var ann in viewXY.m_listAnnotations ?? Array.Empty<AnnotationXY>())
                        {
                            ChartTools.SetPropertyColorAndAlpha(ref ann.m_lineStyleBorder.ColorUI, annotationBorderColor2D, ref ann.m_lineStyleBorder.m_colorUI);
                            ChartTools.SetPropertyColorAndAlpha(ref ann.m_lineStyleArrow.ColorUI, annotationArrowColor2D, ref ann.m_lineStyleArrow.m_colorUI);
                            ChartTools.SetPropertyColorAndAlpha(ref ann.m_fill.ColorUI, annotationFillColor2D, ref ann.m_fill.m_colorUI);
                            ChartTools.SetPropertyColorAndAlpha(ref ann.m_fill.ColorGradientUI, annotationGradientColor2D, ref ann.m_fill.m_colorGradientUI);
                            ChartTools.SetPropertyColorAndAlpha(ref ann.m_textStyle.ColorUI, annotationTextColor2D, ref ann.m_textStyle.m_colorUI);
                        }
                    }

                    // --- series ---
                    int iSeries = 0;
                    // Line series colors cycle through the palette by index modulo the palette
                    // length. With a 10-color palette, series index 10 gets color 0 again. When
                    // the accent flag is set, the palette color is mixed with clrAccent at amount
                    // 50 before it is converted to a Color. The palette must hold at least one
                    // color whenever a series exists, since modulo by zero throws
                    // DivideByZeroException.
                    foreach (var serie in viewXY.GetAllLineSeries())
                    {
                        if (whiteSeriesAsAccentColor)
                        {
                            serie.m_lineStyle.SetPropertyColor(colorOptionsSeries[iSeries % colorOptionsSeries.Length].AlphaBlend(clrAccent, 50).ToColor());
                        }
                        else
                        {
                            serie.m_lineStyle.SetPropertyColor(colorOptionsSeries[iSeries % colorOptionsSeries.Length].ToColor());
                        }
                        iSeries++;
                    }

                    // The counter restarts for each series kind. The first sample-data-block
                    // series therefore gets the same palette color as the first line series.
                    iSeries = 0;
                    // Sample data block series take a plain Color through their Color property
                    // rather than a line style. The list is iterated without a null check.
                    foreach (var serie in viewXY.m_listSampleDataBlockSeries)
                    {
                        if (whiteSeriesAsAccentColor)
                        {
                            serie.Color = colorOptionsSeries[iSeries % colorOptionsSeries.Length].AlphaBlend(clrAccent, 50).ToColor();
                        }
                        else
                        {
                            serie.Color = colorOptionsSeries[iSeries % colorOptionsSeries.Length].ToColor();
                        }
                        iSeries++;
                    }

                    iSeries = 0;
                    // Line collection series are colored exactly like line series, through the
                    // line style setter, with their own counter.
                    foreach (var serie in viewXY.GetAllLineCollectionSeries())
                    {
                        if (whiteSeriesAsAccentColor)
                        {
                            serie.m_lineStyle.SetPropertyColor(colorOptionsSeries[iSeries % colorOptionsSeries.Length].AlphaBlend(clrAccent, 50).ToColor());
                        }
                        else
                        {
                            serie.m_lineStyle.SetPropertyColor(colorOptionsSeries[iSeries % colorOptionsSeries.Length].ToColor());
                        }
                        iSeries++;
                    }

                    iSeries = 0;
                    // High-low series first get a palette line color, then a two-tone fill derived
                    // from that line color.
                    foreach (var serie in viewXY.GetAllHighLowSeries())
                    {
                        if (whiteSeriesAsAccentColor)
                        {
                            serie.m_lineStyle.SetPropertyColor(colorOptionsSeries[iSeries % colorOptionsSeries.Length].AlphaBlend(clrAccent, 50).ToColor());
                        }
                        else
                        {
                            serie.m_lineStyle.SetPropertyColor(colorOptionsSeries[iSeries % colorOptionsSeries.Length].ToColor());
                        }
                        // The fill reads the line color back from m_lineStyle.ColorUI, so it
                        // depends on the SetPropertyColor call above having run first. The fill
                        // blends that color with Black at 20, and the gradient blends it with
                        // White at 40.
                        ChartTools.SetPropertyColorAndAlpha(ref serie.m_fill.ColorUI, serie.m_lineStyle.ColorUI.AlphaBlend(ColorRD.Black, 20), ref serie.m_fill.m_colorUI);
                        ChartTools.SetPropertyColorAndAlpha(ref serie.m_fill.ColorGradientUI, serie.m_lineStyle.ColorUI.AlphaBlend(ColorRD.White, 40), ref serie.m_fill.m_colorGradientUI);
                        iSeries++;
                    }

                    // Bar fills use the same Black 20 and White 40 shading as high-low fills, but
                    // start from the palette color (accent-mixed when the flag is set) instead of
                    // a line style.
                    iSeries = 0;
                    if (viewXY.m_listBarSeries != null)
                    {
                        foreach (var serie in viewXY.m_listBarSeries ?? Array.Empty<BarSeries>())
                        {
                            if (whiteSeriesAsAccentColor)
                            {
                                ChartTools.SetPropertyColorAndAlpha(ref serie.m_fill.ColorUI, colorOptionsSeries[iSeries % colorOptionsSeries.Length].AlphaBlend(clrAccent, 50).AlphaBlend(ColorRD.Black, 20), ref serie.m_fill.m_colorUI);
                                ChartTools.SetPropertyColorAndAlpha(ref serie.m_fill.ColorGradientUI, colorOptionsSeries[iSeries % colorOptionsSeries.Length].AlphaBlend(clrAccent, 50).AlphaBlend(ColorRD.White, 40), ref serie.m_fill.m_colorGradientUI);
                            }
                            else
                            {
                                ChartTools.SetPropertyColorAndAlpha(ref serie.m_fill.ColorUI, colorOptionsSeries[iSeries % colorOptionsSeries.Length].AlphaBlend(ColorRD.Black, 20), ref serie.m_fill.m_colorUI);
                                ChartTools.SetPropertyColorAndAlpha(ref serie.m_fill.ColorGradientUI, colorOptionsSeries[iSeries % colorOptionsSeries.Length].AlphaBlend(ColorRD.White, 40), ref serie.m_fill.m_colorGradientUI);
                            }
                            iSeries++;
                        }
                    }
                    iSeries = 0;
                    // Constant lines take the palette color (accent-mixed when the flag is set)
                    // blended with Black at 20, and have no gradient. The list is iterated without
                    // a null check.
                    foreach (var serie in viewXY.m_listConstantLineSeries)
                    {
                        if (whiteSeriesAsAccentColor)
                        {
                            ChartTools.SetPropertyColorAndAlpha(ref serie.m_lineStyle.ColorUI, colorOptionsSeries[iSeries % colorOptionsSeries.Length].AlphaBlend(clrAccent, 50).AlphaBlend(ColorRD.Black, 20), ref serie.m_lineStyle.m_colorUI);
                        }
                        else
                        {
                            ChartTools.SetPropertyColorAndAlpha(ref serie.m_lineStyle.ColorUI, colorOptionsSeries[iSeries % colorOptionsSeries.Length].AlphaBlend(ColorRD.Black, 20), ref serie.m_lineStyle.m_colorUI);
                        }
                        iSeries++;
                    }

                    if (viewXY.m_listCursors != null)
                    {
                        // Every line series cursor gets the same lineSerieCursorUI color, whatever
                        // its index.
                        foreach (var cr in viewXY.m_listCursors ?? Array.Empty<LineSeriesCursor>())
                        {
                            ChartTools.SetPropertyColorAndAlpha(ref cr.m_lineStyle.ColorUI, lineSerieCursorUI, ref cr.m_lineStyle.m_colorUI);
                        }
                    }

                    if (viewXY.m_listLegendBoxes != null)
                    {
                        // Null entries in the legend list are skipped. In these calls the backing
                        // field comes first, the color is converted with ToColor, and the public
                        // field comes last, which is the reverse of the order used elsewhere in
                        // this method.
                        foreach (var legend in viewXY.m_listLegendBoxes ?? Array.Empty<LegendBoxXY>())
                        {
                            if (legend != null)
                            {
                                ChartTools.SetPropertyColorAndAlpha(ref legend.m_fill.m_colorUI, legendBoxFill.ToColor(), ref legend.m_fill.ColorUI);
                                ChartTools.SetPropertyColorAndAlpha(ref legend.m_fill.m_colorGradientUI, legendBoxFillGradient.ToColor(), ref legend.m_fill.ColorGradientUI);
                                ChartTools.SetPropertyColorAndAlpha(ref legend.m_colorBorderUI, legendBoxBorder.ToColor(), ref legend.ColorBorderUI);
                                ChartTools.SetPropertyColorAndAlpha(ref legend.m_colorCategoryUI, legendBoxCategoryText.ToColor(), ref legend.ColorCategoryUI);
                                ChartTools.SetPropertyColorAndAlpha(ref legend.m_colorSeriesTitleUI, legendBoxSeriesName.ToColor(), ref legend.ColorSeriesTitleUI);
                                ChartTools.SetPropertyColorAndAlpha(ref legend.m_colorCheckBoxUI, legendBoxCheckBox.ToColor(), ref legend.ColorCheckBoxUI);
                                ChartTools.SetPropertyColorAndAlpha(ref legend.m_colorCheckMarkUI, legendBoxCheckMark.ToColor(), ref legend.ColorCheckMarkUI);
                                // The shadow color sits under m_shadow, and the value and unit
                                // text colors follow, so XY legend boxes get all ten legend
                                // colors.
                                ChartTools.SetPropertyColorAndAlpha(ref legend.m_shadow.m_colorUI, legendBoxShadow.ToColor(), ref legend.m_shadow.ColorUI);
                                ChartTools.SetPropertyColorAndAlpha(ref legend.m_colorSeriesValueUI, legendBoxValue.ToColor(), ref legend.ColorSeriesValueUI);
                                ChartTools.SetPropertyColorAndAlpha(ref legend.m_colorUnitsUI, legendBoxUnits.ToColor(), ref legend.ColorUnitsUI);
                            }
                        }
                    }

                    // The result table text color is applied only when both the data cursor and
                    // its results object exist.
                    if (viewXY.m_dataCursor != null)
                    {
                        if (viewXY.m_dataCursor.m_results != null)
                        {
                            viewXY.m_dataCursor.m_results.SetResultTableTextColor(dataCursorTableColorText.ToColor());
                        }
                    }
                }
            }

            // The 3D view gets wall colors, axis colors, annotation colors and legend colors. It
            // has no series or background coloring in this method.
            if (m_view3D != null)
            {
                View3D view3D = m_view3D;
                // The wall colors are passed as separate fields from the default Wall3DColors,
                // with SpecularPower cast to float for the call.
                Set3DWallColorsDynamicColorTheme(view3D, wall3DColors.Ambient, wall3DColors.Diffuse, wall3DColors.Emissive, wall3DColors.Specular, (float)wall3DColors.SpecularPower, wall3DColors.GridStrip1, wall3DColors.GridStrip2);


                // Every 3D axis uses yAxisColorUI for its axis line and the 3D tick shades for
                // ticks and grids, mapped the same way as on the X and Y axes. These calls use the
                // backing-field-first order with ToColor values.
                foreach (var axis3d in view3D.GetAxes())
                {
                    ChartTools.SetPropertyColorAndAlpha(ref axis3d.m_axisColorUI, yAxisColorUI.ToColor(), ref axis3d.AxisColorUI);
                    ChartTools.SetPropertyColorAndAlpha(ref axis3d.m_title.m_colorUI, axisTitleColor.ToColor(), ref axis3d.m_title.ColorUI);
                    ChartTools.SetPropertyColorAndAlpha(ref axis3d.m_majorTickStyle.m_colorUI, axisMajorDivTickColorUI3D.ToColor(), ref axis3d.m_majorTickStyle.ColorUI);
                    ChartTools.SetPropertyColorAndAlpha(ref axis3d.m_minorTickStyle.m_colorUI, axisMajorDivTickColorUI3D2.ToColor(), ref axis3d.m_minorTickStyle.ColorUI);
                    ChartTools.SetPropertyColorAndAlpha(ref axis3d.m_majorGrid.m_colorUI, axisMinorDivTick3D.ToColor(), ref axis3d.m_majorGrid.ColorUI);
                    ChartTools.SetPropertyColorAndAlpha(ref axis3d.m_minorGrid.m_colorUI, axisMajorDivTickCenter3D.ToColor(), ref axis3d.m_minorGrid.ColorUI);
                    ChartTools.SetPropertyColorAndAlpha(ref axis3d.m_labelsFontColorUI, axisLabelColorUI.ToColor(), ref axis3d.LabelsColorUI);
                    ChartTools.SetPropertyColorAndAlpha(ref axis3d.m_axisDragNib.m_colorUI, axisDragNibColor3D.ToColor(), ref axis3d.m_axisDragNib.ColorUI);
                }

                // 3D annotations reuse the 2D annotation colors. The list is iterated without a
                // null check.
                foreach (var annotation in view3D.m_listAnnotations)
                {
                    ChartTools.SetPropertyColorAndAlpha(ref annotation.m_lineStyleBorder.ColorUI, annotationBorderColor2D, ref annotation.m_lineStyleBorder.m_colorUI);
                    ChartTools.SetPropertyColorAndAlpha(ref annotation.m_lineStyleArrow.ColorUI, annotationArrowColor2D, ref annotation.m_lineStyleArrow.m_colorUI);
                    ChartTools.SetPropertyColorAndAlpha(ref annotation.m_fill.ColorUI, annotationFillColor2D, ref annotation.m_fill.m_colorUI);
                    ChartTools.SetPropertyColorAndAlpha(ref annotation.m_fill.ColorGradientUI, annotationGradientColor2D, ref annotation.m_fill.m_colorGradientUI);
                    ChartTools.SetPropertyColorAndAlpha(ref annotation.m_textStyle.ColorUI, annotationTextColor2D, ref annotation.m_textStyle.m_colorUI);
                }
                // The 3D legend box is styled without a null check on m_legendBox3D and receives
                // the same ten legend colors as XY legend boxes.
                ChartTools.SetPropertyColorAndAlpha(ref view3D.m_legendBox3D.m_fill.ColorUI, legendBoxFill, ref view3D.m_legendBox3D.m_fill.m_colorUI);
                ChartTools.SetPropertyColorAndAlpha(ref view3D.m_legendBox3D.m_fill.ColorGradientUI, legendBoxFillGradient, ref view3D.m_legendBox3D.m_fill.m_colorGradientUI);
                ChartTools.SetPropertyColorAndAlpha(ref view3D.m_legendBox3D.ColorBorderUI, legendBoxBorder, ref view3D.m_legendBox3D.m_colorBorderUI);
                ChartTools.SetPropertyColorAndAlpha(ref view3D.m_legendBox3D.ColorCategoryUI, legendBoxCategoryText, ref view3D.m_legendBox3D.m_colorCategoryUI);
                ChartTools.SetPropertyColorAndAlpha(ref view3D.m_legendBox3D.ColorSeriesTitleUI, legendBoxSeriesName, ref view3D.m_legendBox3D.m_colorSeriesTitleUI);
                ChartTools.SetPropertyColorAndAlpha(ref view3D.m_legendBox3D.ColorCheckBoxUI, legendBoxCheckBox, ref view3D.m_legendBox3D.m_colorCheckBoxUI);
                ChartTools.SetPropertyColorAndAlpha(ref view3D.m_legendBox3D.ColorCheckMarkUI, legendBoxCheckMark, ref view3D.m_legendBox3D.m_colorCheckMarkUI);
                ChartTools.SetPropertyColorAndAlpha(ref view3D.m_legendBox3D.m_shadow.ColorUI, legendBoxShadow, ref view3D.m_legendBox3D.m_shadow.m_colorUI);
                ChartTools.SetPropertyColorAndAlpha(ref view3D.m_legendBox3D.ColorSeriesValueUI, legendBoxValue, ref view3D.m_legendBox3D.m_colorSeriesValueUI);
                ChartTools.SetPropertyColorAndAlpha(ref view3D.m_legendBox3D.ColorUnitsUI, legendBoxUnits, ref view3D.m_legendBox3D.m_colorUnitsUI);
            }

            // Alphas for the polar and Smith views. tickAlpha takes the WM_NCMOUSEMOVE constant,
            // minor ticks get half of it, the grid gets the same as minor ticks, and the minor
            // grid gets half again. Integer halving drops any remainder at each step.
            int tickAlpha = WM_NCMOUSEMOVE;
            int minorTickAlpha = tickAlpha / 2;
            int gridAlpha = minorTickAlpha;
            int minorGridAlpha = gridAlpha / 2;
            // The polar view block styles the plot fill, zoom rectangles, annotations, axes,
            // point-line and area series, and the legend box.
            if (m_viewPolar != null)
            {
                // m_viewPolar is cast with as, and the next line dereferences the result, so the
                // field is expected to hold a ViewPolar.
                var viewPolar = m_viewPolar as ViewPolar;
                if (viewPolar.m_fillGraph != null)
                {
                    ChartTools.SetPropertyColorAndAlpha(ref viewPolar.m_fillGraph.ColorUI, graphBackground, ref viewPolar.m_fillGraph.m_colorUI);
                    ChartTools.SetPropertyColorAndAlpha(ref viewPolar.m_fillGraph.ColorGradientUI, graphBackgroundGradient, ref viewPolar.m_fillGraph.m_colorGradientUI);
                }

                // Zoom options come from GetZoomOptions, and each of the four rectangle styles is
                // null-checked on its own, as in the XY block.
                var polarZoomOptions = viewPolar.GetZoomOptions();
                if (polarZoomOptions != null)
                {
                    if (polarZoomOptions.m_zoomRectLine != null)
                    {
                        ChartTools.SetPropertyColorAndAlpha(ref polarZoomOptions.m_zoomRectLine.ColorUI, zoomRectangleLine, ref polarZoomOptions.m_zoomRectLine.m_colorUI);
                    }
                    if (polarZoomOptions.m_zoomRectFill != null)
                    {
                        ChartTools.SetPropertyColorAndAlpha(ref polarZoomOptions.m_zoomRectFill.ColorUI, zoomRectangleFill, ref polarZoomOptions.m_zoomRectFill.m_colorUI);
                    }
                    if (polarZoomOptions.m_zoomOutRectLine != null)
                    {
                        ChartTools.SetPropertyColorAndAlpha(ref polarZoomOptions.m_zoomOutRectLine.ColorUI, zoomRectangleLineOut, ref polarZoomOptions.m_zoomOutRectLine.m_colorUI);
                    }
                    if (polarZoomOptions.m_zoomOutRectFill != null)
                    {
                        ChartTools.SetPropertyColorAndAlpha(ref polarZoomOptions.m_zoomOutRectFill.ColorUI, zoomRectangleFillOut, ref polarZoomOptions.m_zoomOutRectFill.m_colorUI);
                    }
                }

                foreach (var annotation in viewPolar.m_listAnnotations)
                {
                    ChartTools.SetPropertyColorAndAlpha(ref annotation.m_lineStyleBorder.ColorUI, annotationBorderColor2D, ref annotation.m_lineStyleBorder.m_colorUI);
                    ChartTools.SetPropertyColorAndAlpha(ref annotation.m_lineStyleArrow.ColorUI, annotationArrowColor2D, ref annotation.m_lineStyleArrow.m_colorUI);
                    ChartTools.SetPropertyColorAndAlpha(ref annotation.m_fill.ColorUI, annotationFillColor2D, ref annotation.m_fill.m_colorUI);
                    ChartTools.SetPropertyColorAndAlpha(ref annotation.m_fill.ColorGradientUI, annotationGradientColor2D, ref annotation.m_fill.m_colorGradientUI);
                    ChartTools.SetPropertyColorAndAlpha(ref annotation.m_textStyle.ColorUI, annotationTextColor2D, ref annotation.m_textStyle.m_colorUI);
                }

                // Each polar axis takes polarAxisColorUI for its axis line and units, for its
                // angular grid at gridAlpha, and, blended with White at 30, for its scale nib. Its
                // titles and grid labels use the title and label colors.
                foreach (var axis in viewPolar.Axes)
                {
                    ChartTools.SetPropertyColorAndAlpha(ref axis.AxisColorUI, polarAxisColorUI, ref axis.m_axisColorUI);

                    ChartTools.SetPropertyColorAndAlpha(ref axis.m_units.ColorUI, polarAxisColorUI, ref axis.m_units.m_colorUI);

                    ChartTools.SetPropertyColorAndAlpha(ref axis.m_gridOptionsAngular.ColorUI, ColorWithAlpha(polarAxisColorUI.ToColor(), gridAlpha).ToColorRD(), ref axis.m_gridOptionsAngular.m_colorUI);

                    ChartTools.SetPropertyColorAndAlpha(ref axis.m_gridOptionsAngular.LabelColorUI, labelColorUI, ref axis.m_gridOptionsAngular.m_colLabelColorUI);

                    ChartTools.SetPropertyColorAndAlpha(ref axis.m_title.ColorUI, axisTitleColor, ref axis.m_title.m_colorUI);

                    ChartTools.SetPropertyColorAndAlpha(ref axis.m_scaleNib.ColorUI, polarAxisColorUI.AlphaBlend(ColorRD.White, 30), ref axis.m_scaleNib.m_colorUI);

                    ChartTools.SetPropertyColorAndAlpha(ref axis.m_majorGrid.LabelColorUI, labelColorUI, ref axis.m_majorGrid.m_colLabelColorUI);

                    ChartTools.SetPropertyColorAndAlpha(ref axis.m_minorGrid.LabelColorUI, labelColorUI, ref axis.m_minorGrid.m_colLabelColorUI);

                    // Polar ticks and grids start from the same derived shades as the X and Y
                    // axes. Each shade is then passed through ColorWithAlpha with its polar alpha:
                    // tickAlpha, minorTickAlpha, gridAlpha or minorGridAlpha.
                    ChartTools.SetPropertyColorAndAlpha(ref axis.m_majorTickStyle.ColorUI, ColorWithAlpha(axisMajorDivTickColorUI.ToColor(), tickAlpha).ToColorRD(), ref axis.m_majorTickStyle.m_colorUI);

                    ChartTools.SetPropertyColorAndAlpha(ref axis.m_minorTickStyle.ColorUI, ColorWithAlpha(axisMajorDivTickColorUI2.ToColor(), minorTickAlpha).ToColorRD(), ref axis.m_minorTickStyle.m_colorUI);

                    ChartTools.SetPropertyColorAndAlpha(ref axis.m_majorGrid.ColorUI, ColorWithAlpha(axisMinorDivTick.ToColor(), gridAlpha).ToColorRD(), ref axis.m_majorGrid.m_colorUI);

                    ChartTools.SetPropertyColorAndAlpha(ref axis.m_minorGrid.ColorUI, ColorWithAlpha(axisMajorDivTickCenter.ToColor(), minorGridAlpha).ToColorRD(), ref axis.m_minorGrid.m_colorUI);
                }


                // Polar point-line series follow the same cyclic palette and accent rule as XY
                // line series, with a counter starting at 0.
                int iSeries = 0;
                foreach (var serie in viewPolar.PointLineSeries)
                {
                    if (whiteSeriesAsAccentColor)
                    {
                        serie.m_lineStyle.SetPropertyColor(colorOptionsSeries[iSeries % colorOptionsSeries.Length].AlphaBlend(clrAccent, 50).ToColor());
                    }
                    else
                    {
                        serie.m_lineStyle.SetPropertyColor(colorOptionsSeries[iSeries % colorOptionsSeries.Length].ToColor());
                    }
                    iSeries++;
                }

                // Area series are walked by index, and the index also selects the palette color.
                // The fill uses ColorWithAlpha with borderTransparency. The outline blends the
                // palette color with White at 30. No accent mixing is applied here, whatever the
                // flag holds.
                var polarAreaSeries = viewPolar.m_listAreaSeriesPolar;
                for (int iAreaSerie = 0; iAreaSerie < polarAreaSeries.Count; iAreaSerie++)
                {
                    ChartTools.SetPropertyColorAndAlpha(ref polarAreaSeries[iAreaSerie].FillColorUI, ColorWithAlpha(colorOptionsSeries[iAreaSerie % colorOptionsSeries.Length].ToColor(), borderTransparency).ToColorRD(), ref polarAreaSeries[iAreaSerie].m_fillColorUI);
                    ChartTools.SetPropertyColorAndAlpha(ref polarAreaSeries[iAreaSerie].m_lineStyle.ColorUI, colorOptionsSeries[iAreaSerie % colorOptionsSeries.Length].AlphaBlend(ColorRD.White, 30), ref polarAreaSeries[iAreaSerie].m_lineStyle.m_colorUI);
                }

                // The polar legend box receives eight legend colors. Its value and unit text
                // colors are not set in this block.
                if (viewPolar.m_legendBox != null)
                {
                    ChartTools.SetPropertyColorAndAlpha(ref viewPolar.m_legendBox.m_fill.ColorUI, legendBoxFill, ref viewPolar.m_legendBox.m_fill.m_colorUI);
                    ChartTools.SetPropertyColorAndAlpha(ref viewPolar.m_legendBox.m_fill.ColorGradientUI, legendBoxFillGradient, ref viewPolar.m_legendBox.m_fill.m_colorGradientUI);
                    ChartTools.SetPropertyColorAndAlpha(ref viewPolar.m_legendBox.ColorBorderUI, legendBoxBorder, ref viewPolar.m_legendBox.m_colorBorderUI);
                    ChartTools.SetPropertyColorAndAlpha(ref viewPolar.m_legendBox.ColorCategoryUI, legendBoxCategoryText, ref viewPolar.m_legendBox.m_colorCategoryUI);
                    ChartTools.SetPropertyColorAndAlpha(ref viewPolar.m_legendBox.ColorSeriesTitleUI, legendBoxSeriesName, ref viewPolar.m_legendBox.m_colorSeriesTitleUI);
                    ChartTools.SetPropertyColorAndAlpha(ref viewPolar.m_legendBox.ColorCheckBoxUI, legendBoxCheckBox, ref viewPolar.m_legendBox.m_colorCheckBoxUI);
                    ChartTools.SetPropertyColorAndAlpha(ref viewPolar.m_legendBox.ColorCheckMarkUI, legendBoxCheckMark, ref viewPolar.m_legendBox.m_colorCheckMarkUI);
                    ChartTools.SetPropertyColorAndAlpha(ref viewPolar.m_legendBox.m_shadow.ColorUI, legendBoxShadow, ref viewPolar.m_legendBox.m_shadow.m_colorUI);
                }
            }

            // The Smith view block is styled like the polar block, but with a single axis and no
            // series coloring.
            if (m_viewSmith != null)
            {
                // m_viewSmith is cast with as and then dereferenced, so the field is expected to
                // hold a ViewSmith.
                var viewSmith = m_viewSmith as ViewSmith;

                if (viewSmith.m_fillGraph != null)
                {
                    ChartTools.SetPropertyColorAndAlpha(ref viewSmith.m_fillGraph.ColorUI, graphBackground, ref viewSmith.m_fillGraph.m_colorUI);
                    ChartTools.SetPropertyColorAndAlpha(ref viewSmith.m_fillGraph.ColorGradientUI, graphBackgroundGradient, ref viewSmith.m_fillGraph.m_colorGradientUI);
                }

                // The Smith zoom rectangles are handled exactly like the polar ones, each style
                // null-checked separately.
                var polarZoomOptionsSmith = viewSmith.GetZoomOptions();
                if (polarZoomOptionsSmith != null)
                {
                    if (polarZoomOptionsSmith.m_zoomRectLine != null)
                    {
                        ChartTools.SetPropertyColorAndAlpha(ref polarZoomOptionsSmith.m_zoomRectLine.ColorUI, zoomRectangleLine, ref polarZoomOptionsSmith.m_zoomRectLine.m_colorUI);
                    }
                    if (polarZoomOptionsSmith.m_zoomRectFill != null)
                    {
                        ChartTools.SetPropertyColorAndAlpha(ref polarZoomOptionsSmith.m_zoomRectFill.ColorUI, zoomRectangleFill, ref polarZoomOptionsSmith.m_zoomRectFill.m_colorUI);
                    }
                    if (polarZoomOptionsSmith.m_zoomOutRectLine != null)
                    {
                        ChartTools.SetPropertyColorAndAlpha(ref polarZoomOptionsSmith.m_zoomOutRectLine.ColorUI, zoomRectangleLineOut, ref polarZoomOptionsSmith.m_zoomOutRectLine.m_colorUI);
                    }
                    if (polarZoomOptionsSmith.m_zoomOutRectFill != null)
                    {
                        ChartTools.SetPropertyColorAndAlpha(ref polarZoomOptionsSmith.m_zoomOutRectFill.ColorUI, zoomRectangleFillOut, ref polarZoomOptionsSmith.m_zoomOutRectFill.m_colorUI);
                    }
                }

                // The real, imaginary and angular grids all use polarAxisColorUI at gridAlpha, and
                // their labels use labelColorUI.
                ChartTools.SetPropertyColorAndAlpha(ref viewSmith.m_Axis.m_GridOptionsReal.ColorUI, ColorWithAlpha(polarAxisColorUI.ToColor(), gridAlpha).ToColorRD(), ref viewSmith.m_Axis.m_GridOptionsReal.m_colorUI);

                ChartTools.SetPropertyColorAndAlpha(ref viewSmith.m_Axis.m_gridOptionsAngular.ColorUI, ColorWithAlpha(polarAxisColorUI.ToColor(), gridAlpha).ToColorRD(), ref viewSmith.m_Axis.m_gridOptionsAngular.m_colorUI);

                ChartTools.SetPropertyColorAndAlpha(ref viewSmith.m_Axis.m_gridOptionsAngular.LabelColorUI, labelColorUI, ref viewSmith.m_Axis.m_gridOptionsAngular.m_colLabelColorUI);

                // Angular ticks use polarAxisColorUI at tickAlpha, so on the Smith chart ticks and
                // grids share one hue and differ only in alpha.
                ChartTools.SetPropertyColorAndAlpha(ref viewSmith.m_Axis.m_AngularTickStyle.ColorUI, ColorWithAlpha(polarAxisColorUI.ToColor(), tickAlpha).ToColorRD(), ref viewSmith.m_Axis.m_AngularTickStyle.m_colorUI);

                ChartTools.SetPropertyColorAndAlpha(ref viewSmith.m_Axis.m_GridOptionsReal.LabelColorUI, labelColorUI, ref viewSmith.m_Axis.m_GridOptionsReal.m_colLabelColorUI);

                ChartTools.SetPropertyColorAndAlpha(ref viewSmith.m_Axis.m_GridOptionsImg.LabelColorUI, labelColorUI, ref viewSmith.m_Axis.m_GridOptionsImg.m_colLabelColorUI);

                ChartTools.SetPropertyColorAndAlpha(ref viewSmith.m_Axis.m_GridOptionsImg.ColorUI, ColorWithAlpha(polarAxisColorUI.ToColor(), gridAlpha).ToColorRD(), ref viewSmith.m_Axis.m_GridOptionsImg.m_colorUI);

                // The axis line and units use polarAxisColorUI at the alpha it already has, with
                // no ColorWithAlpha step.
                ChartTools.SetPropertyColorAndAlpha(ref viewSmith.m_Axis.AxisColorUI, polarAxisColorUI, ref viewSmith.m_Axis.m_axisColorUI);

                ChartTools.SetPropertyColorAndAlpha(ref viewSmith.m_Axis.m_units.ColorUI, polarAxisColorUI, ref viewSmith.m_Axis.m_units.m_colorUI);

                // Smith annotations reuse the 2D annotation colors. The list is iterated without a
                // null check.
                foreach (var annotation in viewSmith.m_listAnnotations)
                {
                    ChartTools.SetPropertyColorAndAlpha(ref annotation.m_lineStyleBorder.ColorUI, annotationBorderColor2D, ref annotation.m_lineStyleBorder.m_colorUI);
                    ChartTools.SetPropertyColorAndAlpha(ref annotation.m_lineStyleArrow.ColorUI, annotationArrowColor2D, ref annotation.m_lineStyleArrow.m_colorUI);
                    ChartTools.SetPropertyColorAndAlpha(ref annotation.m_fill.ColorUI, annotationFillColor2D, ref annotation.m_fill.m_colorUI);
                    ChartTools.SetPropertyColorAndAlpha(ref annotation.m_fill.ColorGradientUI, annotationGradientColor2D, ref annotation.m_fill.m_colorGradientUI);
                    ChartTools.SetPropertyColorAndAlpha(ref annotation.m_textStyle.ColorUI, annotationTextColor2D, ref annotation.m_textStyle.m_colorUI);
                }

                // The Smith legend box receives the same eight colors as the polar legend box.
                if (viewSmith.m_legendBox != null)
                {
                    ChartTools.SetPropertyColorAndAlpha(ref viewSmith.m_legendBox.m_fill.ColorUI, legendBoxFill, ref viewSmith.m_legendBox.m_fill.m_colorUI);
                    ChartTools.SetPropertyColorAndAlpha(ref viewSmith.m_legendBox.m_fill.ColorGradientUI, legendBoxFillGradient, ref viewSmith.m_legendBox.m_fill.m_colorGradientUI);
                    ChartTools.SetPropertyColorAndAlpha(ref viewSmith.m_legendBox.ColorBorderUI, legendBoxBorder, ref viewSmith.m_legendBox.m_colorBorderUI);
                    ChartTools.SetPropertyColorAndAlpha(ref viewSmith.m_legendBox.ColorCategoryUI, legendBoxCategoryText, ref viewSmith.m_legendBox.m_colorCategoryUI);
                    ChartTools.SetPropertyColorAndAlpha(ref viewSmith.m_legendBox.ColorSeriesTitleUI, legendBoxSeriesName, ref viewSmith.m_legendBox.m_colorSeriesTitleUI);
                    ChartTools.SetPropertyColorAndAlpha(ref viewSmith.m_legendBox.ColorCheckBoxUI, legendBoxCheckBox, ref viewSmith.m_legendBox.m_colorCheckBoxUI);
                    ChartTools.SetPropertyColorAndAlpha(ref viewSmith.m_legendBox.ColorCheckMarkUI, legendBoxCheckMark, ref viewSmith.m_legendBox.m_colorCheckMarkUI);
                    ChartTools.SetPropertyColorAndAlpha(ref viewSmith.m_legendBox.m_shadow.ColorUI, legendBoxShadow, ref viewSmith.m_legendBox.m_shadow.m_colorUI);
                }
            }

            // The pie 3D view gets annotation colors, slice colors and legend colors.
            if (m_viewPie3D != null)
            {
                var viewPie3D = m_viewPie3D;
                if (viewPie3D.m_listAnnotations != null)
                {
                    foreach (var annotation in viewPie3D.m_listAnnotations ?? Array.Empty<Annotation3DPie>())
                    {
                        ChartTools.SetPropertyColorAndAlpha(ref annotation.m_lineStyleBorder.ColorUI, annotationBorderColor2D, ref annotation.m_lineStyleBorder.m_colorUI);
                        ChartTools.SetPropertyColorAndAlpha(ref annotation.m_lineStyleArrow.ColorUI, annotationArrowColor2D, ref annotation.m_lineStyleArrow.m_colorUI);
                        ChartTools.SetPropertyColorAndAlpha(ref annotation.m_fill.ColorUI, annotationFillColor2D, ref annotation.m_fill.m_colorUI);
                        ChartTools.SetPropertyColorAndAlpha(ref annotation.m_fill.ColorGradientUI, annotationGradientColor2D, ref annotation.m_fill.m_colorGradientUI);
                        ChartTools.SetPropertyColorAndAlpha(ref annotation.m_textStyle.ColorUI, annotationTextColor2D, ref annotation.m_textStyle.m_colorUI);
                    }
                }
                // The slice counter picks palette colors exactly as the series counters do. With a
                // 5-color palette, the sixth slice (index 5) gets color 0.
                int slice = 0;
                if (viewPie3D.m_listPieItems != null)
                {
                    // Slice colors are passed as ColorRD, mixed with clrAccent at amount 50 when
                    // the flag is set. Null checks on the list and the ?? fallback both skip
                    // coloring when the list is null.
                    foreach (var pieSlice in viewPie3D.m_listPieItems ?? Array.Empty<PieSlice>())
                    {
                        if (whiteSeriesAsAccentColor)
                        {
                            ChartTools.SetPropertyColorAndAlpha(ref pieSlice.ColorPieUI, colorOptionsSeries[slice % colorOptionsSeries.Length].AlphaBlend(clrAccent, 50), ref pieSlice.m_colorPieUI);
                        }
                        else
                        {
                            ChartTools.SetPropertyColorAndAlpha(ref pieSlice.ColorPieUI, colorOptionsSeries[slice % colorOptionsSeries.Length], ref pieSlice.m_colorPieUI);
                        }
                        slice++;
                    }
                }

                // The pie legend box receives nine legend colors; it has no category text color.
                if (viewPie3D.m_legendBox3DPie != null)
                {
                    ChartTools.SetPropertyColorAndAlpha(ref viewPie3D.m_legendBox3DPie.m_fill.ColorUI, legendBoxFill, ref viewPie3D.m_legendBox3DPie.m_fill.m_colorUI);
                    ChartTools.SetPropertyColorAndAlpha(ref viewPie3D.m_legendBox3DPie.m_fill.ColorGradientUI, legendBoxFillGradient, ref viewPie3D.m_legendBox3DPie.m_fill.m_colorGradientUI);
                    ChartTools.SetPropertyColorAndAlpha(ref viewPie3D.m_legendBox3DPie.ColorBorderUI, legendBoxBorder, ref viewPie3D.m_legendBox3DPie.m_colorBorderUI);
                    ChartTools.SetPropertyColorAndAlpha(ref viewPie3D.m_legendBox3DPie.ColorSeriesTitleUI, legendBoxSeriesName, ref viewPie3D.m_legendBox3DPie.m_colorSeriesTitleUI);
                    ChartTools.SetPropertyColorAndAlpha(ref viewPie3D.m_legendBox3DPie.ColorCheckBoxUI, legendBoxCheckBox, ref viewPie3D.m_legendBox3DPie.m_colorCheckBoxUI);
                    ChartTools.SetPropertyColorAndAlpha(ref viewPie3D.m_legendBox3DPie.ColorCheckMarkUI, legendBoxCheckMark, ref viewPie3D.m_legendBox3DPie.m_colorCheckMarkUI);
                    ChartTools.SetPropertyColorAndAlpha(ref viewPie3D.m_legendBox3DPie.m_shadow.ColorUI, legendBoxShadow, ref viewPie3D.m_legendBox3DPie.m_shadow.m_colorUI);
                    ChartTools.SetPropertyColorAndAlpha(ref viewPie3D.m_legendBox3DPie.ColorSeriesValueUI, legendBoxValue, ref viewPie3D.m_legendBox3DPie.m_colorSeriesValueUI);
                    ChartTools.SetPropertyColorAndAlpha(ref viewPie3D.m_legendBox3DPie.ColorUnitsUI, legendBoxUnits, ref viewPie3D.m_legendBox3DPie.m_colorUnitsUI);
                }
            }

            // Each horizontal scroll bar is colored in four groups: background fill and gradient,
            // two border colors, button shape, and the symbol drawn on the button, followed by the
            // thumb.
            foreach (var scrollBar in m_listHorizontalScrollBars)
            {
                ChartTools.SetPropertyColorAndAlpha(ref scrollBar.m_backgroundFill.ColorUI, scrollBarBackgroundFill, ref scrollBar.m_backgroundFill.m_colorUI);
                ChartTools.SetPropertyColorAndAlpha(ref scrollBar.m_backgroundFill.ColorGradientUI, scrollBarBackgroundFillGradient, ref scrollBar.m_backgroundFill.m_colorGradientUI);

                ChartTools.SetPropertyColorAndAlpha(ref scrollBar.m_border.Color1UI, scrollBarBorderColor1, ref scrollBar.m_border.m_color1UI);
                ChartTools.SetPropertyColorAndAlpha(ref scrollBar.m_border.Color2UI, scrollBarBorderColor2, ref scrollBar.m_border.m_color2UI);

                ChartTools.SetPropertyColorAndAlpha(ref scrollBar.m_buttonOptions.m_buttonShape.ColorBorderUI, scrollBarButtonBorderColor, ref scrollBar.m_buttonOptions.m_buttonShape.m_colorBorderUI);
                ChartTools.SetPropertyColorAndAlpha(ref scrollBar.m_buttonOptions.m_buttonShape.Color1UI, scrollBarButtonFillColor1, ref scrollBar.m_buttonOptions.m_buttonShape.m_color1UI);
                ChartTools.SetPropertyColorAndAlpha(ref scrollBar.m_buttonOptions.m_buttonShape.Color2UI, scrollBarButtonFillColor2, ref scrollBar.m_buttonOptions.m_buttonShape.m_color2UI);



                // Button symbol colors: two fill colors, then the border.
                ChartTools.SetPropertyColorAndAlpha(ref scrollBar.m_buttonOptions.m_symbol.Color1UI, scrollBarButtonSymbolFillColor1, ref scrollBar.m_buttonOptions.m_symbol.m_color1UI);
                ChartTools.SetPropertyColorAndAlpha(ref scrollBar.m_buttonOptions.m_symbol.Color2UI, scrollBarButtonSymbolFillColor2, ref scrollBar.m_buttonOptions.m_symbol.m_color2UI);
                ChartTools.SetPropertyColorAndAlpha(ref scrollBar.m_buttonOptions.m_symbol.ColorBorderUI, scrollBarButtonSymbolBorderColor, ref scrollBar.m_buttonOptions.m_symbol.m_colorBorderUI);

                // The thumb reuses the button-shape structure, with its own border and two fill
                // colors.
                ChartTools.SetPropertyColorAndAlpha(ref scrollBar.m_scrollThumbOptions.m_buttonShape.ColorBorderUI, scrollBarThumbBorderColor, ref scrollBar.m_scrollThumbOptions.m_buttonShape.m_colorBorderUI);
                ChartTools.SetPropertyColorAndAlpha(ref scrollBar.m_scrollThumbOptions.m_buttonShape.Color1UI, scrollBarThumbFillColor1, ref scrollBar.m_scrollThumbOptions.m_buttonShape.m_color1UI);
                ChartTools.SetPropertyColorAndAlpha(ref scrollBar.m_scrollThumbOptions.m_buttonShape.Color2UI, scrollBarThumbFillColor2, ref scrollBar.m_scrollThumbOptions.m_buttonShape.m_color2UI);
            }
            // Vertical scroll bars get exactly the same values as horizontal ones, so both
            // orientations look alike under every theme. The list is iterated without a null
            // check.
            foreach (var scrollBar in m_listVerticalScrollBars)
            {
                ChartTools.SetPropertyColorAndAlpha(ref scrollBar.m_backgroundFill.ColorUI, scrollBarBackgroundFill, ref scrollBar.m_backgroundFill.m_colorUI);
                ChartTools.SetPropertyColorAndAlpha(ref scrollBar.m_backgroundFill.ColorGradientUI, scrollBarBackgroundFillGradient, ref scrollBar.m_backgroundFill.m_colorGradientUI);

                ChartTools.SetPropertyColorAndAlpha(ref scrollBar.m_border.Color1UI, scrollBarBorderColor1, ref scrollBar.m_border.m_color1UI);
                ChartTools.SetPropertyColorAndAlpha(ref scrollBar.m_border.Color2UI, scrollBarBorderColor2, ref scrollBar.m_border.m_color2UI);

                ChartTools.SetPropertyColorAndAlpha(ref scrollBar.m_buttonOptions.m_buttonShape.ColorBorderUI, scrollBarButtonBorderColor, ref scrollBar.m_buttonOptions.m_buttonShape.m_colorBorderUI);
                ChartTools.SetPropertyColorAndAlpha(ref scrollBar.m_buttonOptions.m_buttonShape.Color1UI, scrollBarButtonFillColor1, ref scrollBar.m_buttonOptions.m_buttonShape.m_color1UI);
                ChartTools.SetPropertyColorAndAlpha(ref scrollBar.m_buttonOptions.m_buttonShape.Color2UI, scrollBarButtonFillColor2, ref scrollBar.m_buttonOptions.m_buttonShape.m_color2UI);



                ChartTools.SetPropertyColorAndAlpha(ref scrollBar.m_buttonOptions.m_symbol.Color1UI, scrollBarButtonSymbolFillColor1, ref scrollBar.m_buttonOptions.m_symbol.m_color1UI);
                ChartTools.SetPropertyColorAndAlpha(ref scrollBar.m_buttonOptions.m_symbol.Color2UI, scrollBarButtonSymbolFillColor2, ref scrollBar.m_buttonOptions.m_symbol.m_color2UI);
                ChartTools.SetPropertyColorAndAlpha(ref scrollBar.m_buttonOptions.m_symbol.ColorBorderUI, scrollBarButtonSymbolBorderColor, ref scrollBar.m_buttonOptions.m_symbol.m_colorBorderUI);

                ChartTools.SetPropertyColorAndAlpha(ref scrollBar.m_scrollThumbOptions.m_buttonShape.ColorBorderUI, scrollBarThumbBorderColor, ref scrollBar.m_scrollThumbOptions.m_buttonShape.m_colorBorderUI);
                ChartTools.SetPropertyColorAndAlpha(ref scrollBar.m_scrollThumbOptions.m_buttonShape.Color1UI, scrollBarThumbFillColor1, ref scrollBar.m_scrollThumbOptions.m_buttonShape.m_color1UI);
                ChartTools.SetPropertyColorAndAlpha(ref scrollBar.m_scrollThumbOptions.m_buttonShape.Color2UI, scrollBarThumbFillColor2, ref scrollBar.m_scrollThumbOptions.m_buttonShape.m_color2UI);
            }
        }



    }
}

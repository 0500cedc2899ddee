/*
 * Recolors the chart control from a ThemeBasics object. It first derives a set of shared colors
 * and alpha levels from the theme, then walks each view that exists (XY, 3D, polar, Smith, pie 3D)
 * and both scroll bar lists, writing colors into axes, series, annotations, legends and zoom
 * rectangles. Per-item colors come from the theme's palette generator when custom palette steps
 * are set, otherwise from a gradient generator seeded with a base hue color. The shared colors
 * array is rebuilt for each collection, so every collection starts again from the first generated
 * color. Series that color by value get their own palette, rebuilt from copies of the theme's
 * custom palette steps through ClonePaletteStep, and the active theme is recorded only after every
 * view has been updated.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.EventMarkers;
using ElvaRo.WinForms.Charting.Series3D;
using ElvaRo.WinForms.Charting.SeriesPolar;
using ElvaRo.WinForms.Charting.SeriesRound;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Views.View3D;
using ElvaRo.WinForms.Charting.Views.ViewPie3D;
using ElvaRo.WinForms.Charting.Views.ViewPolar;
using ElvaRo.WinForms.Charting.Views.ViewRound;
using ElvaRo.WinForms.Charting.Views.ViewSmith;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : System.Windows.Forms.UserControl, IChartNode, IChartNodeInt
    {
        /// <summary>
        /// Works in place on views, series and axes that already exist and creates none of them.
        /// Most color fields go through ChartTools.AssignColor, which gets the ColorRD field first
        /// and its UI counterpart last. AssignColorUI is the mirror form: it takes the UI field and
        /// a System.Drawing.Color first and the ColorRD field last. A few fields are assigned
        /// directly with no UI counterpart.
        /// </summary>
        private void ApplyTheme(ThemeBasics theme)
        {
            // Returns without changing anything, including m_colorTheme, in these cases: the
            // control is disposing or disposed, no theme is given, or the background fill or its
            // bitmap fill is missing. The bitmap fill is written below without a further check.
            if (m_bDisposing || m_bDisposed || theme == null || m_fillBackground == null || m_fillBackground.m_bitmapFill == null)
            {
                return;
            }
            // The zoom rectangle color is the only theme color passed through
            // ExtensionsClass.ToCurrentPlat before conversion. Besides the zoom rectangle itself,
            // it is the blend target for multi-color axes and for the base hue color derived
            // below.
            ColorRD zoomRectColor = ExtensionsClass.ToCurrentPlat(theme.ZoomRectcolor).ColorToRD();
            // Target toward which series point colors, band fills and polygon gradients are moved,
            // by the theme's GradientStrength.
            ColorRD gradientTargetColor = theme.ColorToGradient.ColorToRD();
            // Reused for every collection. Each block replaces it with an array sized to that
            // collection, so the first X axis, the first Y axis, the first line series and the
            // first bar series all get element 0. Code that reads colors[i] relies on the
            // generator returning at least one color per item.
            ColorRD[] colors = null;
            // The theme's AlphaLevel is applied to filled areas: polygons, high-low fills, 3D
            // polygons and rectangles, polar area fills, sectors and pie slices. It does not touch
            // axis ticks or grids.
            int alphaLevel = theme.AlphaLevel;
            ColorRD axisLabelColor = theme.AxisLabelColor.ColorToRD();
            ColorRD chartTitleColor = theme.ChartTitleColor.ColorToRD();
            ColorRD legendTextColor = theme.LegendTextColor.ColorToRD();
            ColorRD markerSingleColor = theme.MarkerSingleColor.ColorToRD();
            // Seed for the gradient generator when no custom palette steps are set. An HSVA color
            // is built from the theme's master hue, saturation and strength at alpha 1.0, then
            // moved toward the zoom rectangle color by CalcGradient with strength 20.0.
            ColorRD baseColor = ChartTools.CalcGradient(ChartTools.ColorHSVA(theme.MasterHueDeg, theme.ColorSaturation, theme.ColorStrength, 1.0), zoomRectColor.ToColor(), 20.0).ColorToRD();
            ColorRD axisTitleColor = theme.AxisTitleColor.ColorToRD();
            // ForceLabelsWhite sets the four text colors (axis labels, legend text, chart title,
            // axis titles) to full-intensity red, green and blue, which is white. The same flag
            // later stops multi-color axes from replacing the label color with the axis line
            // color.
            if (theme.ForceLabelsWhite)
            {
                axisLabelColor = ThemeBasics.FromRgb(byte.MaxValue, byte.MaxValue, byte.MaxValue, 1.0).ColorToRD();
                legendTextColor = ThemeBasics.FromRgb(byte.MaxValue, byte.MaxValue, byte.MaxValue, 1.0).ColorToRD();
                chartTitleColor = ThemeBasics.FromRgb(byte.MaxValue, byte.MaxValue, byte.MaxValue, 1.0).ColorToRD();
                axisTitleColor = ThemeBasics.FromRgb(byte.MaxValue, byte.MaxValue, byte.MaxValue, 1.0).ColorToRD();
            }
            ColorRD axisColor = theme.AxisColor.ColorToRD();
            // Strength used for every blend toward the gradient target, white or black below. The
            // exceptions are the fixed strengths for axes (50, 30), Smith points (20) and legend
            // colors.
            double gradientStrength = theme.GradientStrength;
            ColorRD backgroundColor = theme.BackgroundColor.ColorToRD();
            ColorRD backgroundGradientColor = theme.BackgroundGradientColor.ColorToRD();
            ColorRD graphBackgroundColor = theme.GraphBackgroundColor.ColorToRD();
            ColorRD graphBackgroundGradientColor = theme.GraphBackgroundGradientColor.ColorToRD();
            ColorRD borderColor = theme.BorderColor.ColorToRD();
            // Fixed alpha ladder for ticks and grids, each value derived from the one before:
            // major tick 160, minor tick 160 / 2 = 80, major grid 80, minor grid 80 / 2 = 40.
            // Changing majorTickAlpha rescales all four.
            int majorTickAlpha = 160;
            int minorTickAlpha = majorTickAlpha / 2;
            int majorGridAlpha = minorTickAlpha;
            int minorGridAlpha = majorGridAlpha / 2;
            // All annotation colors except the text color derive from AnnotationBorderColor. The
            // border keeps its own alpha, while the arrow and the fill gradient get alpha 150.
            ColorRD annotationBorderColor = theme.AnnotationBorderColor.ColorToRD();
            ColorRD annotationArrowColor = WithAlpha(theme.AnnotationBorderColor, 150).ColorToRD();
            // The fill alpha is the border color's alpha minus 30, clamped at zero. For example, A
            // = 255 gives 225, and A = 20 gives 0 rather than a negative alpha.
            ColorRD annotationFillColor = WithAlpha(theme.AnnotationBorderColor, (theme.AnnotationBorderColor.A - 30 > 0) ? (theme.AnnotationBorderColor.A - 30) : 0).ColorToRD();
            ColorRD annotationFillGradientColor = WithAlpha(theme.AnnotationBorderColor, 150).ColorToRD();
            ColorRD annotationTextColor = theme.AnnotationTextColor.ColorToRD();
            // Zoom-in and zoom-out rectangles share the same derived colors from the raw
            // ZoomRectcolor: outline at alpha 150 and fill at alpha 50.
            ColorRD zoomRectLineColor = WithAlpha(theme.ZoomRectcolor, 150).ColorToRD();
            ColorRD zoomOutRectLineColor = WithAlpha(theme.ZoomRectcolor, 150).ColorToRD();
            ColorRD zoomRectFillColor = WithAlpha(theme.ZoomRectcolor, 50).ColorToRD();
            ColorRD zoomOutRectFillColor = WithAlpha(theme.ZoomRectcolor, 50).ColorToRD();
            // Scroll bar colors come from two theme colors at fixed alphas. The background fill
            // color feeds the background (150, gradient 100), the border (255 and 200) and the
            // button symbols (230, 180, 175). The front fill color feeds the button shapes (240,
            // 126, 100) and the thumb (255, 80, 150).
            ColorRD scrollBackgroundColor = WithAlpha(theme.ScrollBarBackgroundFillColor, 150).ColorToRD();
            ColorRD scrollBackgroundGradientColor = WithAlpha(theme.ScrollBarBackgroundFillColor, 100).ColorToRD();
            ColorRD scrollBorderColor1 = WithAlpha(theme.ScrollBarBackgroundFillColor, byte.MaxValue).ColorToRD();
            ColorRD scrollBorderColor2 = WithAlpha(theme.ScrollBarBackgroundFillColor, 200).ColorToRD();
            ColorRD buttonBorderColor = WithAlpha(theme.ScrollBarFrontFillColor, 240).ColorToRD();
            ColorRD buttonColor1 = WithAlpha(theme.ScrollBarFrontFillColor, 126).ColorToRD();
            ColorRD buttonColor2 = WithAlpha(theme.ScrollBarFrontFillColor, 100).ColorToRD();
            ColorRD buttonSymbolBorderColor = WithAlpha(theme.ScrollBarBackgroundFillColor, 230).ColorToRD();
            ColorRD buttonSymbolColor1 = WithAlpha(theme.ScrollBarBackgroundFillColor, 180).ColorToRD();
            ColorRD buttonSymbolColor2 = WithAlpha(theme.ScrollBarBackgroundFillColor, 175).ColorToRD();
            ColorRD thumbBorderColor = WithAlpha(theme.ScrollBarFrontFillColor, byte.MaxValue).ColorToRD();
            ColorRD thumbColor1 = WithAlpha(theme.ScrollBarFrontFillColor, 80).ColorToRD();
            ColorRD thumbColor2 = WithAlpha(theme.ScrollBarFrontFillColor, 150).ColorToRD();
            ColorRD sectorSingleColor = theme.SectorSingleColor.ColorToRD();
            // Legend colors are shared by the XY, 3D, polar, Smith and pie legend boxes. Most come
            // from LegendFillColor: moved toward white by 40 for category and shadow, 60 for
            // series values and 80 for border and units, or toward black by 100 for the check box.
            // The fill gradient instead moves LegendFillGradientColor toward black by
            // GradientStrength.
            ColorRD legendFillColor = theme.LegendFillColor.ToColorRD();
            ColorRD legendFillGradientColor = theme.LegendFillGradientColor.ToColorRD().CalculateGradient(ColorRD.Black, theme.GradientStrength);
            ColorRD legendBorderColor = theme.LegendFillColor.ToColorRD().CalculateGradient(ColorRD.White, 80.0);
            ColorRD legendCategoryColor = theme.LegendFillColor.ToColorRD().CalculateGradient(ColorRD.White, 40.0);
            ColorRD legendCheckBoxColor = theme.LegendFillColor.ToColorRD().CalculateGradient(ColorRD.Black, 100.0);
            ColorRD legendCheckMarkColor = ColorRD.White;
            ColorRD legendShadowColor = theme.LegendFillColor.ToColorRD().CalculateGradient(ColorRD.White, 40.0);
            ColorRD legendSeriesValueColor = theme.LegendFillColor.ToColorRD().CalculateGradient(ColorRD.White, 60.0);
            ColorRD legendUnitsColor = theme.LegendFillColor.ToColorRD().CalculateGradient(ColorRD.White, 80.0);
            // The chart title color is set before any view check, so it changes even when no view
            // exists.
            m_title.m_color = chartTitleColor;
            // A zero DynamicBackgroundImage clears the bitmap image. Any other value loads the
            // image through GetDynamicsBackgroundImage and also takes the layout and fill style
            // from the theme. In the zero case the fill style keeps its previous value.
            if (theme.DynamicBackgroundImage != 0)
            {
                m_fillBackground.m_bitmapFill.Image = GetDynamicsBackgroundImage(theme.DynamicBackgroundImage);
                m_fillBackground.m_bitmapFill.m_enumLayout = theme.DynamicBackgroundLayout;
                m_fillBackground.m_enumStyle = theme.DynamicBackgroundFillStyle;
            }
            else
            {
                m_fillBackground.m_bitmapFill.Image = null;
            }
            // The background color and gradient are written in both branches, and the gradient
            // direction is reset to 45.0 every time a theme is applied.
            m_fillBackground.m_color = backgroundColor;
            m_fillBackground.m_colorGradient = backgroundGradientColor;
            m_fillBackground.m_dGradientDirection = 45.0;
            // Each view block runs only if that view exists. Several views can be present at once,
            // and each is recolored with the same derived colors.
            if (m_viewXY != null)
            {
                ViewXY viewXY = m_viewXY;
                // The graph fill and each of the four zoom rectangle styles are checked for null
                // separately, so any subset may be missing and the rest are still recolored.
                if (viewXY.m_fillGraph != null)
                {
                    ChartTools.AssignColor(ref viewXY.m_fillGraph.m_color, graphBackgroundColor, ref viewXY.m_fillGraph.m_colorUI);
                    ChartTools.AssignColor(ref viewXY.m_fillGraph.m_colorGradient, graphBackgroundGradientColor, ref viewXY.m_fillGraph.m_colorGradientUI);
                }
                // The margin border takes the theme border color through its anaba field and
                // m_ColorUI.
                ChartTools.AssignColor(ref viewXY.m_tbMarginBorder.anaba, borderColor, ref viewXY.m_tbMarginBorder.m_ColorUI);
                if (viewXY.m_zoomPanOptions != null)
                {
                    if (viewXY.m_zoomPanOptions.m_zoomRectLine != null)
                    {
                        ChartTools.AssignColor(ref viewXY.m_zoomPanOptions.m_zoomRectLine.natja, zoomRectLineColor, ref viewXY.m_zoomPanOptions.m_zoomRectLine.m_colorUI);
                    }
                    if (viewXY.m_zoomPanOptions.m_zoomRectFill != null)
                    {
                        ChartTools.AssignColor(ref viewXY.m_zoomPanOptions.m_zoomRectFill.m_color, zoomRectFillColor, ref viewXY.m_zoomPanOptions.m_zoomRectFill.m_colorUI);
                    }
                    if (viewXY.m_zoomPanOptions.m_zoomOutRectLine != null)
                    {
                        ChartTools.AssignColor(ref viewXY.m_zoomPanOptions.m_zoomOutRectLine.natja, zoomOutRectLineColor, ref viewXY.m_zoomPanOptions.m_zoomOutRectLine.m_colorUI);
                    }
                    if (viewXY.m_zoomPanOptions.m_zoomOutRectFill != null)
                    {
                        ChartTools.AssignColor(ref viewXY.m_zoomPanOptions.m_zoomOutRectFill.m_color, zoomOutRectFillColor, ref viewXY.m_zoomPanOptions.m_zoomOutRectFill.m_colorUI);
                    }
                }
                if (viewXY.m_listXAxes != null)
                {
                    // Axes use the same generator choice as series: palette colors when custom
                    // palette steps are set, otherwise gradient colors seeded with baseColor. The
                    // array has one entry per X axis, and colors[i] is only read when
                    // MultiColorAxis is set.
                    if (theme.CustomPaletteStepsSet)
                    {
                        colors = theme.CreatePaletteColors(theme, viewXY.m_listXAxes.Count).ToTypedArray();
                    }
                    else
                    {
                        colors = theme.CreateGradientColors(theme, viewXY.m_listXAxes.Count, baseColor).ToTypedArray();
                    }
                    for (int i = 0; i < viewXY.m_listXAxes.Count; i++)
                    {
                        ColorRD lineColor = axisColor;
                        ColorRD labelColor = axisTitleColor;
                        ColorRD tickColor = axisColor;
                        // With MultiColorAxis, the line color is the axis's own color moved 50
                        // toward zoomRectColor. The labels follow the line unless ForceLabelsWhite
                        // keeps them white, and the ticks blend label and line by 50. When labels
                        // follow the line, that blend is of a color with itself. When they are
                        // white, the ticks fall between white and the line color. Without
                        // MultiColorAxis, every axis uses axisColor for line and ticks and
                        // axisTitleColor for labels.
                        if (theme.MultiColorAxis)
                        {
                            lineColor = colors[i].CalculateGradient(zoomRectColor, 50.0);
                            if (!theme.ForceLabelsWhite)
                            {
                                labelColor = lineColor;
                            }
                            tickColor = labelColor.CalculateGradient(lineColor, 50.0);
                        }
                        ChartTools.AssignColor(ref viewXY.m_listXAxes[i].m_labelsFontColor, labelColor, ref viewXY.m_listXAxes[i].m_labelsFontColorUI);
                        // The axis title takes lineColor, not labelColor. With both
                        // ForceLabelsWhite and MultiColorAxis set, the title is therefore colored
                        // while the tick labels stay white.
                        ChartTools.AssignColor(ref viewXY.m_listXAxes[i].m_title.m_color, lineColor, ref viewXY.m_listXAxes[i].m_title.m_colorUI);
                        ChartTools.AssignColor(ref viewXY.m_listXAxes[i].m_axisColor, lineColor, ref viewXY.m_listXAxes[i].m_axisColorUI);
                        // The scale nib is the line color lightened by a 30 blend toward white.
                        ChartTools.AssignColor(ref viewXY.m_listXAxes[i].m_scaleNib.natja, lineColor.CalculateGradient(ColorRD.White, 30.0), ref viewXY.m_listXAxes[i].m_scaleNib.m_colorUI);
                        // Ticks and grids all use tickColor with only the alpha taken from the
                        // ladder above. For example, the major tick gets alpha 160 and the minor
                        // grid gets alpha 40.
                        ChartTools.AssignColor(ref viewXY.m_listXAxes[i].m_majorTickStyle.m_colorRD, WithAlpha(tickColor.ToColor(), majorTickAlpha).ColorToRD(), ref viewXY.m_listXAxes[i].m_majorTickStyle.m_colorUI);
                        ChartTools.AssignColor(ref viewXY.m_listXAxes[i].m_minorTickStyle.m_colorRD, WithAlpha(tickColor.ToColor(), minorTickAlpha).ColorToRD(), ref viewXY.m_listXAxes[i].m_minorTickStyle.m_colorUI);
                        ChartTools.AssignColor(ref viewXY.m_listXAxes[i].m_majorGrid.m_color, WithAlpha(tickColor.ToColor(), majorGridAlpha).ColorToRD(), ref viewXY.m_listXAxes[i].m_majorGrid.m_colorUI);
                        ChartTools.AssignColor(ref viewXY.m_listXAxes[i].m_minorGrid.m_color, WithAlpha(tickColor.ToColor(), minorGridAlpha).ColorToRD(), ref viewXY.m_listXAxes[i].m_minorGrid.m_colorUI);
                    }
                }
                // Y axes repeat the X axis rules with a fresh colors array sized to the Y axis
                // count, so the first Y axis gets the same generated color as the first X axis.
                if (viewXY.m_listYAxes != null)
                {
                    if (theme.CustomPaletteStepsSet)
                    {
                        colors = theme.CreatePaletteColors(theme, viewXY.m_listYAxes.Count).ToTypedArray();
                    }
                    else
                    {
                        colors = theme.CreateGradientColors(theme, viewXY.m_listYAxes.Count, baseColor).ToTypedArray();
                    }
                    for (int i = 0; i < viewXY.m_listYAxes.Count; i++)
                    {
                        ColorRD lineColor = axisColor;
                        ColorRD labelColor = axisTitleColor;
                        ColorRD tickColor = axisColor;
                        if (theme.MultiColorAxis)
                        {
                            lineColor = colors[i].CalculateGradient(zoomRectColor, 50.0);
                            if (!theme.ForceLabelsWhite)
                            {
                                labelColor = lineColor;
                            }
                            tickColor = labelColor.CalculateGradient(lineColor, 50.0);
                        }
                        ChartTools.AssignColor(ref viewXY.m_listYAxes[i].m_labelsFontColor, labelColor, ref viewXY.m_listYAxes[i].m_labelsFontColorUI);
                        ChartTools.AssignColor(ref viewXY.m_listYAxes[i].m_title.m_color, lineColor, ref viewXY.m_listYAxes[i].m_title.m_colorUI);
                        ChartTools.AssignColor(ref viewXY.m_listYAxes[i].m_axisColor, lineColor, ref viewXY.m_listYAxes[i].m_axisColorUI);
                        ChartTools.AssignColor(ref viewXY.m_listYAxes[i].m_scaleNib.natja, lineColor.CalculateGradient(ColorRD.White, 30.0), ref viewXY.m_listYAxes[i].m_scaleNib.m_colorUI);
                        ChartTools.AssignColor(ref viewXY.m_listYAxes[i].m_majorTickStyle.m_colorRD, WithAlpha(tickColor.ToColor(), majorTickAlpha).ColorToRD(), ref viewXY.m_listYAxes[i].m_majorTickStyle.m_colorUI);
                        ChartTools.AssignColor(ref viewXY.m_listYAxes[i].m_minorTickStyle.m_colorRD, WithAlpha(tickColor.ToColor(), minorTickAlpha).ColorToRD(), ref viewXY.m_listYAxes[i].m_minorTickStyle.m_colorUI);
                        ChartTools.AssignColor(ref viewXY.m_listYAxes[i].m_majorGrid.m_color, WithAlpha(tickColor.ToColor(), majorGridAlpha).ColorToRD(), ref viewXY.m_listYAxes[i].m_majorGrid.m_colorUI);
                        ChartTools.AssignColor(ref viewXY.m_listYAxes[i].m_minorGrid.m_color, WithAlpha(tickColor.ToColor(), minorGridAlpha).ColorToRD(), ref viewXY.m_listYAxes[i].m_minorGrid.m_colorUI);
                    }
                }
                // XY annotations all get the same shared annotation colors. Nothing here is
                // indexed, so adding or removing annotations does not shift any colors.
                if (viewXY.m_listAnnotations != null)
                {
                    foreach (AnnotationXY annotation in viewXY.m_listAnnotations)
                    {
                        ChartTools.AssignColor(ref annotation.m_lineStyleBorder.natja, annotationBorderColor, ref annotation.m_lineStyleBorder.m_colorUI);
                        ChartTools.AssignColor(ref annotation.m_lineStyleArrow.natja, annotationArrowColor, ref annotation.m_lineStyleArrow.m_colorUI);
                        ChartTools.AssignColor(ref annotation.m_fill.m_color, annotationFillColor, ref annotation.m_fill.m_colorUI);
                        ChartTools.AssignColor(ref annotation.m_fill.m_colorGradient, annotationFillGradientColor, ref annotation.m_fill.m_colorGradientUI);
                        ChartTools.AssignColor(ref annotation.m_textStyle.m_colorRD, annotationTextColor, ref annotation.m_textStyle.m_colorUI);
                    }
                }
                // Each intensity series gets a newly built palette. The palette is emptied, takes
                // the theme palette's minimum value, and receives a fresh copy of every theme step
                // in order. Because each step is copied by ClonePaletteStep, later edits to one
                // series' palette reach neither the theme nor other series.
                IList<IntensitySeriesBase> allIntensitySeries = viewXY.GetAllIntensitySeries();
                for (int i = 0; i < allIntensitySeries.Count; i++)
                {
                    ValueRangePalette palette = new ValueRangePalette();
                    palette.m_listSteps.Clear();
                    palette.m_dMinValue = theme.CustomPalette.m_dMinValue;
                    for (int s = 0; s < theme.CustomPalette.m_listSteps.Count; s++)
                    {
                        palette.m_listSteps.Add(ClonePaletteStep(theme.CustomPalette.m_listSteps[s]));
                    }
                    allIntensitySeries[i].m_palette = palette;
                }
                // Line series get two things: a value palette built the same way as for intensity
                // series, and an indexed color from an array sized to the line series count.
                IList<PointLineSeriesBase> allLineSeries = viewXY.GetAllLineSeries();
                if (theme.CustomPaletteStepsSet)
                {
                    colors = theme.CreatePaletteColors(theme, allLineSeries.Count).ToTypedArray();
                }
                else
                {
                    colors = theme.CreateGradientColors(theme, allLineSeries.Count, baseColor).ToTypedArray();
                }
                for (int i = 0; i < allLineSeries.Count; i++)
                {
                    ValueRangePalette palette = new ValueRangePalette();
                    palette.m_listSteps.Clear();
                    palette.m_dMinValue = theme.CustomPalette.MinValue;
                    for (int s = 0; s < theme.CustomPalette.Steps.Count; s++)
                    {
                        palette.m_listSteps.Add(ClonePaletteStep(theme.CustomPalette.m_listSteps[s]));
                    }
                    allLineSeries[i].m_palette = palette;
                    // kwker receives the series color as a System.Drawing.Color. The point style
                    // gets that color moved toward the gradient target by GradientStrength.
                    allLineSeries[i].m_lineStyle.kwker(colors[i].ToColor());
                    ChartTools.AssignColor(ref allLineSeries[i].m_pointStyle.m_color1, colors[i].CalculateGradient(gradientTargetColor, gradientStrength), ref allLineSeries[i].m_pointStyle.m_color1UI);
                    // Only FreeformPointLineSeries also has its X and Y error bars recolored, with
                    // the series color moved toward white, and its own series event markers
                    // recolored.
                    if (allLineSeries[i] is FreeformPointLineSeries)
                    {
                        ChartTools.AssignColor(ref (allLineSeries[i] as FreeformPointLineSeries).m_errorBarSettings.a_clrXErrorBarColor, colors[i].CalculateGradient(ColorRD.White, gradientStrength), ref (allLineSeries[i] as FreeformPointLineSeries).m_errorBarSettings.m_colorXUI);
                        ChartTools.AssignColor(ref (allLineSeries[i] as FreeformPointLineSeries).m_errorBarSettings.a_clrYErrorBarColor, colors[i].CalculateGradient(ColorRD.White, gradientStrength), ref (allLineSeries[i] as FreeformPointLineSeries).m_errorBarSettings.m_colorYUI);
                        ChartTools.AssignColor(ref allLineSeries[i].m_pointStyle.m_color1, colors[i].CalculateGradient(gradientTargetColor, gradientStrength), ref allLineSeries[i].m_pointStyle.m_color1UI);
                        for (int j = 0; j < allLineSeries[i].m_listSeriesEventMarkers.Count; j++)
                        {
                            // Series event markers use the blended point color: the symbol fill at
                            // alpha 180, and the border at the color's own alpha.
                            ChartTools.AssignColor(ref allLineSeries[i].m_listSeriesEventMarkers[j].m_symbol.m_color1, WithAlpha(colors[i].CalculateGradient(gradientTargetColor, gradientStrength).ToColor(), 180).ColorToRD(), ref allLineSeries[i].m_listSeriesEventMarkers[j].m_symbol.m_color1UI);
                            ChartTools.AssignColor(ref allLineSeries[i].m_listSeriesEventMarkers[j].m_symbol.m_colorBorder, colors[i].CalculateGradient(gradientTargetColor, gradientStrength), ref allLineSeries[i].m_listSeriesEventMarkers[j].m_symbol.m_colorBorderUI);
                        }
                    }
                }
                // Among the persistent rendering layers in natre, only intensity layers get a
                // copied palette. Other layer types are left untouched and use no color.
                List<PersistentSeriesRenderingLayerBase> persistentLayers = viewXY.natre;
                for (int i = 0; i < persistentLayers.Count; i++)
                {
                    if (persistentLayers[i] is PersistentSeriesRenderingIntensityLayer)
                    {
                        ValueRangePalette palette = new ValueRangePalette();
                        palette.m_listSteps.Clear();
                        palette.m_dMinValue = theme.CustomPalette.m_dMinValue;
                        for (int s = 0; s < theme.CustomPalette.m_listSteps.Count; s++)
                        {
                            palette.m_listSteps.Add(ClonePaletteStep(theme.CustomPalette.m_listSteps[s]));
                        }
                        (persistentLayers[i] as PersistentSeriesRenderingIntensityLayer).m_palette = palette;
                    }
                }
                // Polygon fills apply alphaLevel to two colors: the raw generated color for the
                // main fill, and that color moved toward the gradient target for the gradient.
                IList<PolygonSeries> listPolygonSeries = viewXY.m_listPolygonSeries;
                if (theme.CustomPaletteStepsSet)
                {
                    colors = theme.CreatePaletteColors(theme, listPolygonSeries.Count).ToTypedArray();
                }
                else
                {
                    colors = theme.CreateGradientColors(theme, listPolygonSeries.Count, baseColor).ToTypedArray();
                }
                for (int i = 0; i < listPolygonSeries.Count; i++)
                {
                    ChartTools.AssignColor(ref listPolygonSeries[i].m_fill.m_colorGradient, WithAlpha(colors[i].CalculateGradient(gradientTargetColor, gradientStrength).ToColor(), alphaLevel).ColorToRD(), ref listPolygonSeries[i].m_fill.m_colorGradientUI);
                    ChartTools.AssignColor(ref listPolygonSeries[i].m_fill.m_color, WithAlpha(colors[i].ToColor(), alphaLevel).ColorToRD(), ref listPolygonSeries[i].m_fill.m_colorUI);
                }
                if (theme.CustomPaletteStepsSet)
                {
                    colors = theme.CreatePaletteColors(theme, viewXY.m_listSampleDataBlockSeries.Count).ToTypedArray();
                }
                else
                {
                    colors = theme.CreateGradientColors(theme, viewXY.m_listSampleDataBlockSeries.Count, baseColor).ToTypedArray();
                }
                // Sample data block series store the color directly in natja, with no UI
                // counterpart passed. The ToColor and ColorToRD round trip hands back a ColorRD.
                for (int i = 0; i < viewXY.m_listSampleDataBlockSeries.Count; i++)
                {
                    viewXY.m_listSampleDataBlockSeries[i].natja = colors[i].ToColor().ColorToRD();
                }
                // Line collections pass the unblended generated color to kwker. The digital, lite
                // freeform and lite line series below do the same through AssignColor, with
                // m_colorRef as the UI counterpart.
                IList<LineCollection> allLineCollectionSeries = viewXY.GetAllLineCollectionSeries();
                if (theme.CustomPaletteStepsSet)
                {
                    colors = theme.CreatePaletteColors(theme, allLineCollectionSeries.Count).ToTypedArray();
                }
                else
                {
                    colors = theme.CreateGradientColors(theme, allLineCollectionSeries.Count, baseColor).ToTypedArray();
                }
                for (int i = 0; i < allLineCollectionSeries.Count; i++)
                {
                    allLineCollectionSeries[i].m_lineStyle.kwker(colors[i].ToColor());
                }
                IList<DigitalLineSeries> listDigitalLineSeries = viewXY.m_listDigitalLineSeries;
                if (theme.CustomPaletteStepsSet)
                {
                    colors = theme.CreatePaletteColors(theme, listDigitalLineSeries.Count).ToTypedArray();
                }
                else
                {
                    colors = theme.CreateGradientColors(theme, listDigitalLineSeries.Count, baseColor).ToTypedArray();
                }
                for (int i = 0; i < listDigitalLineSeries.Count; i++)
                {
                    ChartTools.AssignColor(ref listDigitalLineSeries[i].natja, colors[i].ToColor().ColorToRD(), ref listDigitalLineSeries[i].m_colorRef);
                }
                IList<LiteFreeformLineSeries> listLiteFreeformLineSeries = viewXY.m_listLiteFreeformLineSeries;
                if (theme.CustomPaletteStepsSet)
                {
                    colors = theme.CreatePaletteColors(theme, listLiteFreeformLineSeries.Count).ToTypedArray();
                }
                else
                {
                    colors = theme.CreateGradientColors(theme, listLiteFreeformLineSeries.Count, baseColor).ToTypedArray();
                }
                for (int i = 0; i < listLiteFreeformLineSeries.Count; i++)
                {
                    ChartTools.AssignColor(ref listLiteFreeformLineSeries[i].natja, colors[i].ToColor().ColorToRD(), ref listLiteFreeformLineSeries[i].m_colorRef);
                }
                IList<LiteLineSeries> listLiteLineSeries = viewXY.m_listLiteLineSeries;
                if (theme.CustomPaletteStepsSet)
                {
                    colors = theme.CreatePaletteColors(theme, listLiteLineSeries.Count).ToTypedArray();
                }
                else
                {
                    colors = theme.CreateGradientColors(theme, listLiteLineSeries.Count, baseColor).ToTypedArray();
                }
                for (int i = 0; i < listLiteLineSeries.Count; i++)
                {
                    ChartTools.AssignColor(ref listLiteLineSeries[i].natja, colors[i].ToColor().ColorToRD(), ref listLiteLineSeries[i].m_colorRef);
                }
                // Band fills get the generated color moved toward the gradient target, with no
                // alpha change.
                List<Band> bands = viewXY.Bands;
                if (theme.CustomPaletteStepsSet)
                {
                    colors = theme.CreatePaletteColors(theme, bands.Count).ToTypedArray();
                }
                else
                {
                    colors = theme.CreateGradientColors(theme, bands.Count, baseColor).ToTypedArray();
                }
                for (int i = 0; i < bands.Count; i++)
                {
                    ChartTools.AssignColor(ref bands[i].m_fill.m_color, colors[i].CalculateGradient(gradientTargetColor, gradientStrength), ref bands[i].m_fill.m_colorUI);
                }
                // High-low series get a copied value palette and a line color. Their fill uses the
                // generated color moved toward black for the main color and toward white for the
                // gradient, both at alphaLevel.
                IList<HighLowSeriesBase> allHighLowSeries = viewXY.GetAllHighLowSeries();
                if (theme.CustomPaletteStepsSet)
                {
                    colors = theme.CreatePaletteColors(theme, allHighLowSeries.Count).ToTypedArray();
                }
                else
                {
                    colors = theme.CreateGradientColors(theme, allHighLowSeries.Count, baseColor).ToTypedArray();
                }
                for (int i = 0; i < allHighLowSeries.Count; i++)
                {
                    ValueRangePalette palette = new ValueRangePalette();
                    palette.m_listSteps.Clear();
                    palette.m_dMinValue = theme.CustomPalette.m_dMinValue;
                    for (int s = 0; s < theme.CustomPalette.m_listSteps.Count; s++)
                    {
                        palette.m_listSteps.Add(ClonePaletteStep(theme.CustomPalette.m_listSteps[s]));
                    }
                    allHighLowSeries[i].m_palette = palette;
                    allHighLowSeries[i].m_lineStyle.kwker(colors[i].ToColor());
                    // Only AreaSeries has a high-side point style to recolor, and it gets the
                    // white blend.
                    if (allHighLowSeries[i] is AreaSeries)
                    {
                        ChartTools.AssignColor(ref (allHighLowSeries[i] as AreaSeries).m_pointStyleHigh.m_color1, colors[i].CalculateGradient(ColorRD.White, gradientStrength), ref (allHighLowSeries[i] as AreaSeries).m_pointStyleHigh.m_color1UI);
                    }
                    ChartTools.AssignColor(ref allHighLowSeries[i].m_fill.m_color, WithAlpha(colors[i].CalculateGradient(ColorRD.Black, gradientStrength).ToColor(), alphaLevel).ColorToRD(), ref allHighLowSeries[i].m_fill.m_colorUI);
                    ChartTools.AssignColor(ref allHighLowSeries[i].m_fill.m_colorGradient, WithAlpha(colors[i].CalculateGradient(ColorRD.White, gradientStrength).ToColor(), alphaLevel).ColorToRD(), ref allHighLowSeries[i].m_fill.m_colorGradientUI);
                    // HighLowSeries also recolors its reverse fill and its low line by passing the
                    // same colors through Invert. For the fills, Invert is applied after the blend
                    // and before alphaLevel is set. The low line gets the inverted unblended
                    // color.
                    if (allHighLowSeries[i] is HighLowSeries)
                    {
                        ChartTools.AssignColor(ref allHighLowSeries[i].m_fillReverse.m_color, WithAlpha(Invert(colors[i].CalculateGradient(ColorRD.Black, gradientStrength).ToColor()), alphaLevel).ColorToRD(), ref allHighLowSeries[i].m_fillReverse.m_colorUI);
                        ChartTools.AssignColor(ref allHighLowSeries[i].m_fillReverse.m_colorGradient, WithAlpha(Invert(colors[i].CalculateGradient(ColorRD.White, gradientStrength).ToColor()), alphaLevel).ColorToRD(), ref allHighLowSeries[i].m_fillReverse.m_colorGradientUI);
                        allHighLowSeries[i].m_lineStyleLow.kwker(Invert(colors[i].ToColor()));
                    }
                }
                // Bar fills use the black blend for the main color and the white blend for the
                // gradient, with no alpha change.
                if (viewXY.m_listBarSeries != null)
                {
                    if (theme.CustomPaletteStepsSet)
                    {
                        colors = theme.CreatePaletteColors(theme, viewXY.m_listBarSeries.Count).ToTypedArray();
                    }
                    else
                    {
                        colors = theme.CreateGradientColors(theme, viewXY.m_listBarSeries.Count, baseColor).ToTypedArray();
                    }
                    for (int i = 0; i < viewXY.m_listBarSeries.Count; i++)
                    {
                        ChartTools.AssignColor(ref viewXY.m_listBarSeries[i].m_fill.m_color, colors[i].CalculateGradient(ColorRD.Black, gradientStrength), ref viewXY.m_listBarSeries[i].m_fill.m_colorUI);
                        ChartTools.AssignColor(ref viewXY.m_listBarSeries[i].m_fill.m_colorGradient, colors[i].CalculateGradient(ColorRD.White, gradientStrength), ref viewXY.m_listBarSeries[i].m_fill.m_colorGradientUI);
                    }
                }
                // Constant lines take their generated color moved toward black by
                // GradientStrength.
                if (viewXY.m_listConstantLineSeries != null)
                {
                    if (theme.CustomPaletteStepsSet)
                    {
                        colors = theme.CreatePaletteColors(theme, viewXY.m_listConstantLineSeries.Count).ToTypedArray();
                    }
                    else
                    {
                        colors = theme.CreateGradientColors(theme, viewXY.m_listConstantLineSeries.Count, baseColor).ToTypedArray();
                    }
                    for (int i = 0; i < viewXY.m_listConstantLineSeries.Count; i++)
                    {
                        ChartTools.AssignColor(ref viewXY.m_listConstantLineSeries[i].m_lineStyle.natja, colors[i].CalculateGradient(ColorRD.Black, gradientStrength), ref viewXY.m_listConstantLineSeries[i].m_lineStyle.m_colorUI);
                    }
                }
                // Cursors always use CreateHueColors, whatever CustomPaletteStepsSet is, and store
                // the generated ColorRD without any blend.
                if (viewXY.m_listCursors != null)
                {
                    colors = theme.CreateHueColors(theme, viewXY.m_listCursors.Count).ToTypedArray();
                    for (int i = 0; i < viewXY.m_listCursors.Count; i++)
                    {
                        ChartTools.AssignColor(ref viewXY.m_listCursors[i].m_lineStyle.natja, colors[i], ref viewXY.m_listCursors[i].m_lineStyle.m_colorUI);
                    }
                }
                // With MultiColorSeries, each chart event marker gets its own hue color for both
                // symbol and label. Otherwise, all markers share markerSingleColor for symbols and
                // axisLabelColor for labels, which is white when ForceLabelsWhite is set.
                if (viewXY.m_listChartEventMarkers != null)
                {
                    if (theme.MultiColorSeries)
                    {
                        colors = theme.CreateHueColors(theme, viewXY.m_listChartEventMarkers.Count).ToTypedArray();
                        for (int i = 0; i < viewXY.m_listChartEventMarkers.Count; i++)
                        {
                            ChartTools.AssignColorUI(ref viewXY.m_listChartEventMarkers[i].m_symbol.m_color1UI, colors[i].ToColor(), ref viewXY.m_listChartEventMarkers[i].m_symbol.m_color1);
                            ChartTools.AssignColorUI(ref viewXY.m_listChartEventMarkers[i].m_label.m_colorUI, colors[i].ToColor(), ref viewXY.m_listChartEventMarkers[i].m_label.m_color);
                        }
                    }
                    else
                    {
                        for (int i = 0; i < viewXY.m_listChartEventMarkers.Count; i++)
                        {
                            ChartTools.AssignColorUI(ref viewXY.m_listChartEventMarkers[i].m_symbol.m_color1UI, markerSingleColor.ToColor(), ref viewXY.m_listChartEventMarkers[i].m_symbol.m_color1);
                            ChartTools.AssignColorUI(ref viewXY.m_listChartEventMarkers[i].m_label.m_colorUI, axisLabelColor.ToColor(), ref viewXY.m_listChartEventMarkers[i].m_label.m_color);
                        }
                    }
                }
                // Null entries in the legend box list are skipped. Each box that is present gets
                // the shared legend colors through AssignColorUI, with the UI field passed first.
                if (viewXY.m_listLegendBoxes != null)
                {
                    for (int i = 0; i < viewXY.m_listLegendBoxes.Count; i++)
                    {
                        if (viewXY.m_listLegendBoxes[i] != null)
                        {
                            ChartTools.AssignColorUI(ref viewXY.m_listLegendBoxes[i].m_fill.m_colorUI, legendFillColor.ToColor(), ref viewXY.m_listLegendBoxes[i].m_fill.m_color);
                            ChartTools.AssignColorUI(ref viewXY.m_listLegendBoxes[i].m_fill.m_colorGradientUI, legendFillGradientColor.ToColor(), ref viewXY.m_listLegendBoxes[i].m_fill.m_colorGradient);
                            ChartTools.AssignColorUI(ref viewXY.m_listLegendBoxes[i].m_colorBorderUI, legendBorderColor.ToColor(), ref viewXY.m_listLegendBoxes[i].natku);
                            ChartTools.AssignColorUI(ref viewXY.m_listLegendBoxes[i].m_colorCategoryUI, legendCategoryColor.ToColor(), ref viewXY.m_listLegendBoxes[i].natnl);
                            ChartTools.AssignColorUI(ref viewXY.m_listLegendBoxes[i].m_colorSeriesTitleUI, legendTextColor.ToColor(), ref viewXY.m_listLegendBoxes[i].nvjhp);
                            ChartTools.AssignColorUI(ref viewXY.m_listLegendBoxes[i].m_colorCheckBoxUI, legendCheckBoxColor.ToColor(), ref viewXY.m_listLegendBoxes[i].nvjhn);
                            ChartTools.AssignColorUI(ref viewXY.m_listLegendBoxes[i].m_colorCheckMarkUI, legendCheckMarkColor.ToColor(), ref viewXY.m_listLegendBoxes[i].nvjho);
                            ChartTools.AssignColorUI(ref viewXY.m_listLegendBoxes[i].m_shadow.m_colorUI, legendShadowColor.ToColor(), ref viewXY.m_listLegendBoxes[i].m_shadow.color);
                            ChartTools.AssignColorUI(ref viewXY.m_listLegendBoxes[i].m_colorSeriesValueUI, legendSeriesValueColor.ToColor(), ref viewXY.m_listLegendBoxes[i].nvjhq);
                            ChartTools.AssignColorUI(ref viewXY.m_listLegendBoxes[i].m_colorUnitsUI, legendUnitsColor.ToColor(), ref viewXY.m_listLegendBoxes[i].nvjhr);
                        }
                    }
                }
                // The data cursor result table takes the theme's text color as given, with no
                // conversion. This happens only if both the cursor and its results exist.
                if (viewXY.m_dataCursor != null && viewXY.m_dataCursor.m_results != null)
                {
                    viewXY.m_dataCursor.m_results.SetTextColor(theme.DataCursorResultTableTextColor);
                }
            }
            // 3D axes follow the same line, label and tick rules as XY axes, with the colors array
            // sized to the count returned by GetAxes. The drag nib takes the line color moved 30
            // toward white.
            if (m_view3D != null)
            {
                View3D view3D = m_view3D;
                List<Axis3DBase> axes = view3D.GetAxes();
                if (theme.CustomPaletteStepsSet)
                {
                    colors = theme.CreatePaletteColors(theme, axes.Count).ToTypedArray();
                }
                else
                {
                    colors = theme.CreateGradientColors(theme, axes.Count, baseColor).ToTypedArray();
                }
                for (int i = 0; i < axes.Count; i++)
                {
                    ColorRD lineColor = axisColor;
                    ColorRD labelColor = axisTitleColor;
                    ColorRD tickColor = axisColor;
                    if (theme.MultiColorAxis)
                    {
                        lineColor = colors[i].CalculateGradient(zoomRectColor, 50.0);
                        if (!theme.ForceLabelsWhite)
                        {
                            labelColor = lineColor;
                        }
                        tickColor = labelColor.CalculateGradient(lineColor, 50.0);
                    }
                    ChartTools.AssignColorUI(ref axes[i].m_axisColorUI, lineColor.ToColor(), ref axes[i].m_axisColor);
                    ChartTools.AssignColorUI(ref axes[i].m_title.m_colorUI, lineColor.ToColor(), ref axes[i].m_title.m_color);
                    ChartTools.AssignColorUI(ref axes[i].m_majorTickStyle.m_colorUI, WithAlpha(tickColor.ToColor(), majorTickAlpha), ref axes[i].m_majorTickStyle.m_colorRD);
                    ChartTools.AssignColorUI(ref axes[i].m_minorTickStyle.m_colorUI, WithAlpha(tickColor.ToColor(), minorTickAlpha), ref axes[i].m_minorTickStyle.m_colorRD);
                    ChartTools.AssignColorUI(ref axes[i].m_labelsFontColorUI, labelColor.ToColor(), ref axes[i].m_labelsFontColor);
                    ChartTools.AssignColorUI(ref axes[i].m_axisDragNib.m_colorUI, lineColor.CalculateGradient(ColorRD.White, 30.0).ToColor(), ref axes[i].m_axisDragNib.m_colorFill);
                    ChartTools.AssignColorUI(ref axes[i].m_majorGrid.m_colorUI, WithAlpha(tickColor.ToColor(), majorGridAlpha), ref axes[i].m_majorGrid.m_color);
                    ChartTools.AssignColorUI(ref axes[i].m_minorGrid.m_colorUI, WithAlpha(tickColor.ToColor(), minorGridAlpha), ref axes[i].m_minorGrid.m_color);
                }
                // ibima receives the theme's wall lighting colors and the two grid strip colors.
                // The specular power is read from the back wall's current material, so that value
                // is kept instead of taken from the theme.
                ibima(view3D, theme.View3DWallsColoring.Ambient, theme.View3DWallsColoring.Diffuse, theme.View3DWallsColoring.Emissive, theme.View3DWallsColoring.Specular, view3D.m_wallBack.m_material.m_3DMaterial.m_fSpecularPower, theme.View3DWallsColoring.GridStrip1, theme.View3DWallsColoring.GridStrip2);
                List<SeriesBase3D> all3DSeries = view3D.GetAll3DSeries();
                if (theme.CustomPaletteStepsSet)
                {
                    colors = theme.CreatePaletteColors(theme, all3DSeries.Count).ToTypedArray();
                }
                else
                {
                    colors = theme.CreateGradientColors(theme, all3DSeries.Count, baseColor).ToTypedArray();
                }
                // Bars and point-line series keep separate counters into the same colors array, so
                // each kind starts at colors[0]. For example, series [Bar, Surface, Line, Bar]
                // give the first bar colors[0], the line colors[0] and the second bar colors[1].
                // The array is sized to all 3D series, so neither counter can run past its end.
                // Surface grid, surface mesh and waterfall series get a copied value palette
                // instead and use no color.
                int barIndex = 0;
                int lineIndex = 0;
                for (int i = 0; i < all3DSeries.Count; i++)
                {
                    if (all3DSeries[i] is BarSeries3D)
                    {
                        ChartTools.AssignColorUI(ref (all3DSeries[i] as BarSeries3D).m_material.m_diffuseColorUI, colors[barIndex].ToColor(), ref (all3DSeries[i] as BarSeries3D).m_material.m_3DMaterial.m_diffuseColor);
                        barIndex++;
                        continue;
                    }
                    if (all3DSeries[i] is PointLineSeries3D)
                    {
                        // A point-line series gets one generated color for both its line style and
                        // its material diffuse color.
                        ChartTools.AssignColor(ref (all3DSeries[i] as PointLineSeries3D).m_lineStyle.m_colorRD, colors[lineIndex], ref (all3DSeries[i] as PointLineSeries3D).m_lineStyle.m_colorUI);
                        ChartTools.AssignColorUI(ref (all3DSeries[i] as PointLineSeries3D).m_material.m_diffuseColorUI, colors[lineIndex].ToColor(), ref (all3DSeries[i] as PointLineSeries3D).m_material.m_3DMaterial.m_diffuseColor);
                        lineIndex++;
                        continue;
                    }
                    if (all3DSeries[i] is SurfaceGridSeries3D)
                    {
                        ValueRangePalette palette = new ValueRangePalette();
                        palette.m_listSteps.Clear();
                        palette.m_dMinValue = theme.CustomPalette.m_dMinValue;
                        for (int s = 0; s < theme.CustomPalette.m_listSteps.Count; s++)
                        {
                            palette.m_listSteps.Add(ClonePaletteStep(theme.CustomPalette.m_listSteps[s]));
                        }
                        (all3DSeries[i] as SurfaceGridSeries3D).m_palette = palette;
                        continue;
                    }
                    if (all3DSeries[i] is SurfaceMeshSeries3D)
                    {
                        ValueRangePalette palette = new ValueRangePalette();
                        palette.m_listSteps.Clear();
                        palette.m_dMinValue = theme.CustomPalette.m_dMinValue;
                        for (int s = 0; s < theme.CustomPalette.m_listSteps.Count; s++)
                        {
                            palette.m_listSteps.Add(ClonePaletteStep(theme.CustomPalette.m_listSteps[s]));
                        }
                        (all3DSeries[i] as SurfaceMeshSeries3D).m_palette = palette;
                        continue;
                    }
                    if (all3DSeries[i] is WaterfallSeries3D)
                    {
                        ValueRangePalette palette = new ValueRangePalette();
                        palette.m_listSteps.Clear();
                        palette.m_dMinValue = theme.CustomPalette.m_dMinValue;
                        for (int s = 0; s < theme.CustomPalette.m_listSteps.Count; s++)
                        {
                            palette.m_listSteps.Add(ClonePaletteStep(theme.CustomPalette.m_listSteps[s]));
                        }
                        (all3DSeries[i] as WaterfallSeries3D).m_palette = palette;
                    }
                }
                // 3D polygons and rectangles each get their own colors array. Each sets its
                // material diffuse color to the generated color at alphaLevel.
                List<Polygon3D> polygons = view3D.Polygons;
                if (theme.CustomPaletteStepsSet)
                {
                    colors = theme.CreatePaletteColors(theme, polygons.Count).ToTypedArray();
                }
                else
                {
                    colors = theme.CreateGradientColors(theme, polygons.Count, baseColor).ToTypedArray();
                }
                for (int i = 0; i < polygons.Count; i++)
                {
                    ChartTools.AssignColor(ref polygons[i].m_material.m_3DMaterial.m_diffuseColor, WithAlpha(colors[i].ToColor(), alphaLevel).ColorToRD(), ref polygons[i].m_material.m_diffuseColorUI);
                }
                List<Rectangle3D> rectangles = view3D.Rectangles;
                if (theme.CustomPaletteStepsSet)
                {
                    colors = theme.CreatePaletteColors(theme, rectangles.Count).ToTypedArray();
                }
                else
                {
                    colors = theme.CreateGradientColors(theme, rectangles.Count, baseColor).ToTypedArray();
                }
                for (int i = 0; i < rectangles.Count; i++)
                {
                    ChartTools.AssignColor(ref rectangles[i].m_rectangleFill.m_material.m_3DMaterial.m_diffuseColor, WithAlpha(colors[i].ToColor(), alphaLevel).ColorToRD(), ref rectangles[i].m_rectangleFill.m_material.m_diffuseColorUI);
                }
                // 3D annotations and the 3D legend box take the shared annotation and legend
                // colors.
                List<Annotation3D> listAnnotations = view3D.m_listAnnotations;
                for (int i = 0; i < listAnnotations.Count; i++)
                {
                    ChartTools.AssignColor(ref listAnnotations[i].m_lineStyleBorder.natja, annotationBorderColor, ref listAnnotations[i].m_lineStyleBorder.m_colorUI);
                    ChartTools.AssignColor(ref listAnnotations[i].m_lineStyleArrow.natja, annotationArrowColor, ref listAnnotations[i].m_lineStyleArrow.m_colorUI);
                    ChartTools.AssignColor(ref listAnnotations[i].m_fill.m_color, annotationFillColor, ref listAnnotations[i].m_fill.m_colorUI);
                    ChartTools.AssignColor(ref listAnnotations[i].m_fill.m_colorGradient, annotationFillGradientColor, ref listAnnotations[i].m_fill.m_colorGradientUI);
                    ChartTools.AssignColor(ref listAnnotations[i].m_textStyle.m_colorRD, annotationTextColor, ref listAnnotations[i].m_textStyle.m_colorUI);
                }
                ChartTools.AssignColor(ref view3D.m_legendBox3D.m_fill.m_color, legendFillColor, ref view3D.m_legendBox3D.m_fill.m_colorUI);
                ChartTools.AssignColor(ref view3D.m_legendBox3D.m_fill.m_colorGradient, legendFillGradientColor, ref view3D.m_legendBox3D.m_fill.m_colorGradientUI);
                ChartTools.AssignColor(ref view3D.m_legendBox3D.natku, legendBorderColor, ref view3D.m_legendBox3D.m_colorBorderUI);
                ChartTools.AssignColor(ref view3D.m_legendBox3D.natnl, legendCategoryColor, ref view3D.m_legendBox3D.m_colorCategoryUI);
                ChartTools.AssignColor(ref view3D.m_legendBox3D.nvjhp, legendTextColor, ref view3D.m_legendBox3D.m_colorSeriesTitleUI);
                ChartTools.AssignColor(ref view3D.m_legendBox3D.nvjhn, legendCheckBoxColor, ref view3D.m_legendBox3D.m_colorCheckBoxUI);
                ChartTools.AssignColor(ref view3D.m_legendBox3D.nvjho, legendCheckMarkColor, ref view3D.m_legendBox3D.m_colorCheckMarkUI);
                ChartTools.AssignColor(ref view3D.m_legendBox3D.m_shadow.color, legendShadowColor, ref view3D.m_legendBox3D.m_shadow.m_colorUI);
                ChartTools.AssignColor(ref view3D.m_legendBox3D.nvjhq, legendSeriesValueColor, ref view3D.m_legendBox3D.m_colorSeriesValueUI);
                ChartTools.AssignColor(ref view3D.m_legendBox3D.nvjhr, legendUnitsColor, ref view3D.m_legendBox3D.m_colorUnitsUI);
            }
            // The polar view follows the XY rules for the graph fill and the zoom rectangles. Its
            // zoom options come from GetZoomPanOptionsView and are null-checked, as is each style
            // inside them.
            if (m_viewPolar != null)
            {
                ViewPolar viewPolar = m_viewPolar;
                if (viewPolar.m_fillGraph != null)
                {
                    ChartTools.AssignColor(ref viewPolar.m_fillGraph.m_color, graphBackgroundColor, ref viewPolar.m_fillGraph.m_colorUI);
                    ChartTools.AssignColor(ref viewPolar.m_fillGraph.m_colorGradient, graphBackgroundGradientColor, ref viewPolar.m_fillGraph.m_colorGradientUI);
                }
                ZoomPanOptionsRound zoomOptions = viewPolar.GetZoomPanOptionsView();
                if (zoomOptions != null)
                {
                    if (zoomOptions.m_zoomRectLine != null)
                    {
                        ChartTools.AssignColor(ref zoomOptions.m_zoomRectLine.natja, zoomRectLineColor, ref zoomOptions.m_zoomRectLine.m_colorUI);
                    }
                    if (zoomOptions.m_zoomRectFill != null)
                    {
                        ChartTools.AssignColor(ref zoomOptions.m_zoomRectFill.m_color, zoomRectFillColor, ref zoomOptions.m_zoomRectFill.m_colorUI);
                    }
                    if (zoomOptions.m_zoomOutRectLine != null)
                    {
                        ChartTools.AssignColor(ref zoomOptions.m_zoomOutRectLine.natja, zoomOutRectLineColor, ref zoomOptions.m_zoomOutRectLine.m_colorUI);
                    }
                    if (zoomOptions.m_zoomOutRectFill != null)
                    {
                        ChartTools.AssignColor(ref zoomOptions.m_zoomOutRectFill.m_color, zoomOutRectFillColor, ref zoomOptions.m_zoomOutRectFill.m_colorUI);
                    }
                }
                // Polar area series get a copied value palette, a fill of the generated color at
                // alphaLevel, and a line color moved toward white.
                List<AreaSeriesPolar> listAreaSeriesPolar = viewPolar.m_listAreaSeriesPolar;
                List<PointLineSeriesPolar> listPolarLineSeries = viewPolar.m_listPolarLineSeries;
                if (theme.CustomPaletteStepsSet)
                {
                    colors = theme.CreatePaletteColors(theme, listAreaSeriesPolar.Count).ToTypedArray();
                }
                else
                {
                    colors = theme.CreateGradientColors(theme, listAreaSeriesPolar.Count, baseColor).ToTypedArray();
                }
                for (int i = 0; i < listAreaSeriesPolar.Count; i++)
                {
                    ValueRangePalette palette = new ValueRangePalette();
                    palette.m_listSteps.Clear();
                    palette.m_dMinValue = theme.CustomPalette.m_dMinValue;
                    for (int s = 0; s < theme.CustomPalette.m_listSteps.Count; s++)
                    {
                        palette.m_listSteps.Add(ClonePaletteStep(theme.CustomPalette.m_listSteps[s]));
                    }
                    listAreaSeriesPolar[i].m_palette = palette;
                    ChartTools.AssignColor(ref listAreaSeriesPolar[i].m_fillColorRD, WithAlpha(colors[i].ToColor(), alphaLevel).ColorToRD(), ref listAreaSeriesPolar[i].m_fillColorUI);
                    ChartTools.AssignColor(ref listAreaSeriesPolar[i].m_lineStyle.natja, colors[i].CalculateGradient(ColorRD.White, gradientStrength), ref listAreaSeriesPolar[i].m_lineStyle.m_colorUI);
                }
                if (theme.CustomPaletteStepsSet)
                {
                    colors = theme.CreatePaletteColors(theme, listPolarLineSeries.Count).ToTypedArray();
                }
                else
                {
                    colors = theme.CreateGradientColors(theme, listPolarLineSeries.Count, baseColor).ToTypedArray();
                }
                // Polar line series get their generated color for the line, its white blend for
                // points, and then a copied value palette.
                for (int i = 0; i < listPolarLineSeries.Count; i++)
                {
                    ChartTools.AssignColor(ref listPolarLineSeries[i].m_lineStyle.natja, colors[i], ref listPolarLineSeries[i].m_lineStyle.m_colorUI);
                    ChartTools.AssignColor(ref listPolarLineSeries[i].m_pointStyle.m_color1, colors[i].CalculateGradient(ColorRD.White, gradientStrength), ref listPolarLineSeries[i].m_pointStyle.m_color1UI);
                    ValueRangePalette palette = new ValueRangePalette();
                    palette.m_listSteps.Clear();
                    palette.m_dMinValue = theme.CustomPalette.MinValue;
                    for (int s = 0; s < theme.CustomPalette.Steps.Count; s++)
                    {
                        palette.m_listSteps.Add(ClonePaletteStep(theme.CustomPalette.m_listSteps[s]));
                    }
                    listPolarLineSeries[i].m_palette = palette;
                }
                // Event marker colors are generated even when MultiColorSeries is off. In that
                // case every marker gets markerSingleColor and the array is not read.
                List<PolarEventMarker> listEventMarkers = viewPolar.m_listEventMarkers;
                if (theme.CustomPaletteStepsSet)
                {
                    colors = theme.CreatePaletteColors(theme, listEventMarkers.Count).ToTypedArray();
                }
                else
                {
                    colors = theme.CreateGradientColors(theme, listEventMarkers.Count, baseColor).ToTypedArray();
                }
                for (int i = 0; i < listEventMarkers.Count; i++)
                {
                    if (theme.MultiColorSeries)
                    {
                        ChartTools.AssignColor(ref listEventMarkers[i].m_symbol.m_color1, colors[i], ref listEventMarkers[i].m_symbol.m_color1UI);
                    }
                    else
                    {
                        ChartTools.AssignColor(ref listEventMarkers[i].m_symbol.m_color1, markerSingleColor, ref listEventMarkers[i].m_symbol.m_color1UI);
                    }
                }
                List<Sector> listSectors = viewPolar.m_listSectors;
                if (theme.CustomPaletteStepsSet)
                {
                    colors = theme.CreatePaletteColors(theme, listSectors.Count).ToTypedArray();
                }
                else
                {
                    colors = theme.CreateGradientColors(theme, listSectors.Count, baseColor).ToTypedArray();
                }
                // Sectors follow the same switch, with sectorSingleColor at alphaLevel used when
                // MultiColorSeries is off.
                for (int i = 0; i < listSectors.Count; i++)
                {
                    if (theme.MultiColorSeries)
                    {
                        ChartTools.AssignColor(ref listSectors[i].m_fill.m_color, WithAlpha(colors[i].ToColor(), alphaLevel).ColorToRD(), ref listSectors[i].m_fill.m_colorUI);
                    }
                    else
                    {
                        ChartTools.AssignColor(ref listSectors[i].m_fill.m_color, WithAlpha(sectorSingleColor.ToColor(), alphaLevel).ColorToRD(), ref listSectors[i].m_fill.m_colorUI);
                    }
                }
                // Polar annotations get the shared annotation colors, with the list indexed
                // directly.
                for (int i = 0; i < viewPolar.m_listAnnotations.Count; i++)
                {
                    ChartTools.AssignColor(ref viewPolar.m_listAnnotations[i].m_lineStyleBorder.natja, annotationBorderColor, ref viewPolar.m_listAnnotations[i].m_lineStyleBorder.m_colorUI);
                    ChartTools.AssignColor(ref viewPolar.m_listAnnotations[i].m_lineStyleArrow.natja, annotationArrowColor, ref viewPolar.m_listAnnotations[i].m_lineStyleArrow.m_colorUI);
                    ChartTools.AssignColor(ref viewPolar.m_listAnnotations[i].m_fill.m_color, annotationFillColor, ref viewPolar.m_listAnnotations[i].m_fill.m_colorUI);
                    ChartTools.AssignColor(ref viewPolar.m_listAnnotations[i].m_fill.m_colorGradient, annotationFillGradientColor, ref viewPolar.m_listAnnotations[i].m_fill.m_colorGradientUI);
                    ChartTools.AssignColor(ref viewPolar.m_listAnnotations[i].m_textStyle.m_colorRD, annotationTextColor, ref viewPolar.m_listAnnotations[i].m_textStyle.m_colorUI);
                }
                if (theme.CustomPaletteStepsSet)
                {
                    colors = theme.CreatePaletteColors(theme, viewPolar.Axes.Count).ToTypedArray();
                }
                else
                {
                    colors = theme.CreateGradientColors(theme, viewPolar.Axes.Count, baseColor).ToTypedArray();
                }
                // The loop is bounded by the number of generated colors rather than Axes.Count, so
                // it relies on the generator returning one color per axis. The line, label and
                // tick rules match the XY axes. The units take the line color, and the angular,
                // major and minor grid labels take labelColor.
                for (int i = 0; i < colors.Length; i++)
                {
                    ColorRD lineColor = axisColor;
                    ColorRD labelColor = axisTitleColor;
                    ColorRD tickColor = axisColor;
                    if (theme.MultiColorAxis)
                    {
                        lineColor = colors[i].CalculateGradient(zoomRectColor, 50.0);
                        if (!theme.ForceLabelsWhite)
                        {
                            labelColor = lineColor;
                        }
                        tickColor = labelColor.CalculateGradient(lineColor, 50.0);
                    }
                    ChartTools.AssignColor(ref viewPolar.Axes[i].m_axisColor, lineColor, ref viewPolar.Axes[i].m_axisColorUI);
                    ChartTools.AssignColor(ref viewPolar.Axes[i].m_units.m_color, lineColor, ref viewPolar.Axes[i].m_units.m_colorUI);
                    // The angular grid uses the major grid alpha of 80, the same as the major grid
                    // lines.
                    ChartTools.AssignColor(ref viewPolar.Axes[i].m_gridOptionsAngular.m_color, WithAlpha(tickColor.ToColor(), majorGridAlpha).ColorToRD(), ref viewPolar.Axes[i].m_gridOptionsAngular.m_colorUI);
                    ChartTools.AssignColor(ref viewPolar.Axes[i].m_gridOptionsAngular.m_colLabelColor, labelColor, ref viewPolar.Axes[i].m_gridOptionsAngular.m_colLabelColorUI);
                    ChartTools.AssignColor(ref viewPolar.Axes[i].m_title.m_color, lineColor, ref viewPolar.Axes[i].m_title.m_colorUI);
                    ChartTools.AssignColor(ref viewPolar.Axes[i].m_scaleNib.natja, lineColor.CalculateGradient(ColorRD.White, 30.0), ref viewPolar.Axes[i].m_scaleNib.m_colorUI);
                    ChartTools.AssignColor(ref viewPolar.Axes[i].m_majorGrid.m_colLabelColor, labelColor, ref viewPolar.Axes[i].m_majorGrid.m_colLabelColorUI);
                    ChartTools.AssignColor(ref viewPolar.Axes[i].m_minorGrid.m_colLabelColor, labelColor, ref viewPolar.Axes[i].m_minorGrid.m_colLabelColorUI);
                    ChartTools.AssignColor(ref viewPolar.Axes[i].m_majorTickStyle.m_colorRD, WithAlpha(tickColor.ToColor(), majorTickAlpha).ColorToRD(), ref viewPolar.Axes[i].m_majorTickStyle.m_colorUI);
                    ChartTools.AssignColor(ref viewPolar.Axes[i].m_minorTickStyle.m_colorRD, WithAlpha(tickColor.ToColor(), minorTickAlpha).ColorToRD(), ref viewPolar.Axes[i].m_minorTickStyle.m_colorUI);
                    ChartTools.AssignColor(ref viewPolar.Axes[i].m_majorGrid.m_color, WithAlpha(tickColor.ToColor(), majorGridAlpha).ColorToRD(), ref viewPolar.Axes[i].m_majorGrid.m_colorUI);
                    ChartTools.AssignColor(ref viewPolar.Axes[i].m_minorGrid.m_color, WithAlpha(tickColor.ToColor(), minorGridAlpha).ColorToRD(), ref viewPolar.Axes[i].m_minorGrid.m_colorUI);
                }
                if (viewPolar.m_legendBox != null)
                {
                    ChartTools.AssignColor(ref viewPolar.m_legendBox.m_fill.m_color, legendFillColor, ref viewPolar.m_legendBox.m_fill.m_colorUI);
                    ChartTools.AssignColor(ref viewPolar.m_legendBox.m_fill.m_colorGradient, legendFillGradientColor, ref viewPolar.m_legendBox.m_fill.m_colorGradientUI);
                    ChartTools.AssignColor(ref viewPolar.m_legendBox.natku, legendBorderColor, ref viewPolar.m_legendBox.m_colorBorderUI);
                    ChartTools.AssignColor(ref viewPolar.m_legendBox.natnl, legendCategoryColor, ref viewPolar.m_legendBox.m_colorCategoryUI);
                    ChartTools.AssignColor(ref viewPolar.m_legendBox.nvjhp, legendTextColor, ref viewPolar.m_legendBox.m_colorSeriesTitleUI);
                    ChartTools.AssignColor(ref viewPolar.m_legendBox.nvjhn, legendCheckBoxColor, ref viewPolar.m_legendBox.m_colorCheckBoxUI);
                    ChartTools.AssignColor(ref viewPolar.m_legendBox.nvjho, legendCheckMarkColor, ref viewPolar.m_legendBox.m_colorCheckMarkUI);
                    ChartTools.AssignColor(ref viewPolar.m_legendBox.m_shadow.color, legendShadowColor, ref viewPolar.m_legendBox.m_shadow.m_colorUI);
                    ChartTools.AssignColor(ref viewPolar.m_legendBox.nvjhq, legendSeriesValueColor, ref viewPolar.m_legendBox.m_colorSeriesValueUI);
                    ChartTools.AssignColor(ref viewPolar.m_legendBox.nvjhr, legendUnitsColor, ref viewPolar.m_legendBox.m_colorUnitsUI);
                }
            }
            if (m_viewSmith != null)
            {
                ViewSmith viewSmith = m_viewSmith;
                if (viewSmith.m_fillGraph != null)
                {
                    ChartTools.AssignColor(ref viewSmith.m_fillGraph.m_color, graphBackgroundColor, ref viewSmith.m_fillGraph.m_colorUI);
                    ChartTools.AssignColor(ref viewSmith.m_fillGraph.m_colorGradient, graphBackgroundGradientColor, ref viewSmith.m_fillGraph.m_colorGradientUI);
                }
                // Smith view zoom options are recolored by the same null-checked rules as the
                // polar view.
                ZoomPanOptionsRound zoomOptions = viewSmith.GetZoomPanOptionsView();
                if (zoomOptions != null)
                {
                    if (zoomOptions.m_zoomRectLine != null)
                    {
                        ChartTools.AssignColor(ref zoomOptions.m_zoomRectLine.natja, zoomRectLineColor, ref zoomOptions.m_zoomRectLine.m_colorUI);
                    }
                    if (zoomOptions.m_zoomRectFill != null)
                    {
                        ChartTools.AssignColor(ref zoomOptions.m_zoomRectFill.m_color, zoomRectFillColor, ref zoomOptions.m_zoomRectFill.m_colorUI);
                    }
                    if (zoomOptions.m_zoomOutRectLine != null)
                    {
                        ChartTools.AssignColor(ref zoomOptions.m_zoomOutRectLine.natja, zoomOutRectLineColor, ref zoomOptions.m_zoomOutRectLine.m_colorUI);
                    }
                    if (zoomOptions.m_zoomOutRectFill != null)
                    {
                        ChartTools.AssignColor(ref zoomOptions.m_zoomOutRectFill.m_color, zoomOutRectFillColor, ref zoomOptions.m_zoomOutRectFill.m_colorUI);
                    }
                }
                // Smith annotations get the shared annotation colors.
                for (int i = 0; i < viewSmith.m_listAnnotations.Count; i++)
                {
                    ChartTools.AssignColor(ref viewSmith.m_listAnnotations[i].m_lineStyleBorder.natja, annotationBorderColor, ref viewSmith.m_listAnnotations[i].m_lineStyleBorder.m_colorUI);
                    ChartTools.AssignColor(ref viewSmith.m_listAnnotations[i].m_lineStyleArrow.natja, annotationArrowColor, ref viewSmith.m_listAnnotations[i].m_lineStyleArrow.m_colorUI);
                    ChartTools.AssignColor(ref viewSmith.m_listAnnotations[i].m_fill.m_color, annotationFillColor, ref viewSmith.m_listAnnotations[i].m_fill.m_colorUI);
                    ChartTools.AssignColor(ref viewSmith.m_listAnnotations[i].m_fill.m_colorGradient, annotationFillGradientColor, ref viewSmith.m_listAnnotations[i].m_fill.m_colorGradientUI);
                    ChartTools.AssignColor(ref viewSmith.m_listAnnotations[i].m_textStyle.m_colorRD, annotationTextColor, ref viewSmith.m_listAnnotations[i].m_textStyle.m_colorUI);
                }
                // Colors are indexed by position in the whole list from GetSeriesPalAndTitle, so
                // items that are not SeriesBaseRound still use up a color. For example,
                // [non-series item, series A, series B] colors A with colors[1] and B with
                // colors[2].
                List<RoundItemBase> list = viewSmith.GetSeriesPalAndTitle();
                if (theme.CustomPaletteStepsSet)
                {
                    colors = theme.CreatePaletteColors(theme, list.Count).ToTypedArray();
                }
                else
                {
                    colors = theme.CreateGradientColors(theme, list.Count, baseColor).ToTypedArray();
                }
                for (int i = 0; i < list.Count; i++)
                {
                    if (list[i] is SeriesBaseRound seriesBaseRound)
                    {
                        ChartTools.AssignColor(ref seriesBaseRound.m_lineStyle.natja, colors[i], ref seriesBaseRound.m_lineStyle.m_colorUI);
                        // Smith points use a fixed 20.0 blend toward white, not GradientStrength.
                        ChartTools.AssignColor(ref seriesBaseRound.m_pointStyle.m_color1, colors[i].CalculateGradient(ColorRD.White, 20.0), ref seriesBaseRound.m_pointStyle.m_color1UI);
                    }
                }
                List<SmithEventMarker> smithEventMarkers = viewSmith.m_listEventMarkers;
                if (theme.CustomPaletteStepsSet)
                {
                    colors = theme.CreatePaletteColors(theme, smithEventMarkers.Count).ToTypedArray();
                }
                else
                {
                    colors = theme.CreateGradientColors(theme, smithEventMarkers.Count, baseColor).ToTypedArray();
                }
                for (int i = 0; i < smithEventMarkers.Count; i++)
                {
                    ChartTools.AssignColor(ref smithEventMarkers[i].m_symbol.m_color1, colors[i], ref smithEventMarkers[i].m_symbol.m_color1UI);
                }
                // The single Smith axis requests one color and applies the usual line, label and
                // tick rules with colors[0].
                if (theme.CustomPaletteStepsSet)
                {
                    colors = theme.CreatePaletteColors(theme, 1).ToTypedArray();
                }
                else
                {
                    colors = theme.CreateGradientColors(theme, 1, baseColor).ToTypedArray();
                }
                ColorRD lineColor = axisColor;
                ColorRD labelColor = axisTitleColor;
                ColorRD tickColor = axisColor;
                if (theme.MultiColorAxis)
                {
                    lineColor = colors[0].CalculateGradient(zoomRectColor, 50.0);
                    if (!theme.ForceLabelsWhite)
                    {
                        labelColor = lineColor;
                    }
                    tickColor = labelColor.CalculateGradient(lineColor, 50.0);
                }
                // The real, angular and imaginary grids all use the major grid alpha of 80, and
                // the angular ticks use the major tick alpha of 160.
                ChartTools.AssignColor(ref viewSmith.m_Axis.m_GridOptionsReal.m_color, WithAlpha(tickColor.ToColor(), majorGridAlpha).ColorToRD(), ref viewSmith.m_Axis.m_GridOptionsReal.m_colorUI);
                ChartTools.AssignColor(ref viewSmith.m_Axis.m_gridOptionsAngular.m_color, WithAlpha(tickColor.ToColor(), majorGridAlpha).ColorToRD(), ref viewSmith.m_Axis.m_gridOptionsAngular.m_colorUI);
                ChartTools.AssignColor(ref viewSmith.m_Axis.m_gridOptionsAngular.m_colLabelColor, labelColor, ref viewSmith.m_Axis.m_gridOptionsAngular.m_colLabelColorUI);
                ChartTools.AssignColor(ref viewSmith.m_Axis.m_AngularTickStyle.m_colorRD, WithAlpha(tickColor.ToColor(), majorTickAlpha).ColorToRD(), ref viewSmith.m_Axis.m_AngularTickStyle.m_colorUI);
                ChartTools.AssignColor(ref viewSmith.m_Axis.m_GridOptionsReal.m_colLabelColor, labelColor, ref viewSmith.m_Axis.m_GridOptionsReal.m_colLabelColorUI);
                ChartTools.AssignColor(ref viewSmith.m_Axis.m_GridOptionsImg.m_colLabelColor, labelColor, ref viewSmith.m_Axis.m_GridOptionsImg.m_colLabelColorUI);
                ChartTools.AssignColor(ref viewSmith.m_Axis.m_GridOptionsImg.m_color, WithAlpha(tickColor.ToColor(), majorGridAlpha).ColorToRD(), ref viewSmith.m_Axis.m_GridOptionsImg.m_colorUI);
                ChartTools.AssignColor(ref viewSmith.m_Axis.m_axisColor, lineColor, ref viewSmith.m_Axis.m_axisColorUI);
                ChartTools.AssignColor(ref viewSmith.m_Axis.m_units.m_color, lineColor, ref viewSmith.m_Axis.m_units.m_colorUI);
                if (viewSmith.m_legendBox != null)
                {
                    ChartTools.AssignColor(ref viewSmith.m_legendBox.m_fill.m_color, legendFillColor, ref viewSmith.m_legendBox.m_fill.m_colorUI);
                    ChartTools.AssignColor(ref viewSmith.m_legendBox.m_fill.m_colorGradient, legendFillGradientColor, ref viewSmith.m_legendBox.m_fill.m_colorGradientUI);
                    ChartTools.AssignColor(ref viewSmith.m_legendBox.natku, legendBorderColor, ref viewSmith.m_legendBox.m_colorBorderUI);
                    ChartTools.AssignColor(ref viewSmith.m_legendBox.natnl, legendCategoryColor, ref viewSmith.m_legendBox.m_colorCategoryUI);
                    ChartTools.AssignColor(ref viewSmith.m_legendBox.nvjhp, legendTextColor, ref viewSmith.m_legendBox.m_colorSeriesTitleUI);
                    ChartTools.AssignColor(ref viewSmith.m_legendBox.nvjhn, legendCheckBoxColor, ref viewSmith.m_legendBox.m_colorCheckBoxUI);
                    ChartTools.AssignColor(ref viewSmith.m_legendBox.nvjho, legendCheckMarkColor, ref viewSmith.m_legendBox.m_colorCheckMarkUI);
                    ChartTools.AssignColor(ref viewSmith.m_legendBox.m_shadow.color, legendShadowColor, ref viewSmith.m_legendBox.m_shadow.m_colorUI);
                    ChartTools.AssignColor(ref viewSmith.m_legendBox.nvjhq, legendSeriesValueColor, ref viewSmith.m_legendBox.m_colorSeriesValueUI);
                    ChartTools.AssignColor(ref viewSmith.m_legendBox.nvjhr, legendUnitsColor, ref viewSmith.m_legendBox.m_colorUnitsUI);
                }
            }
            // The pie view checks its annotation list, pie items and legend box for null
            // separately.
            if (m_viewPie3D != null)
            {
                ViewPie3D viewPie3D = m_viewPie3D;
                if (viewPie3D.m_listAnnotations != null)
                {
                    foreach (Annotation3DPie annotation in viewPie3D.m_listAnnotations)
                    {
                        ChartTools.AssignColor(ref annotation.m_lineStyleBorder.natja, annotationBorderColor, ref annotation.m_lineStyleBorder.m_colorUI);
                        ChartTools.AssignColor(ref annotation.m_lineStyleArrow.natja, annotationArrowColor, ref annotation.m_lineStyleArrow.m_colorUI);
                        ChartTools.AssignColor(ref annotation.m_fill.m_color, annotationFillColor, ref annotation.m_fill.m_colorUI);
                        ChartTools.AssignColor(ref annotation.m_fill.m_colorGradient, annotationFillGradientColor, ref annotation.m_fill.m_colorGradientUI);
                        ChartTools.AssignColor(ref annotation.m_textStyle.m_colorRD, annotationTextColor, ref annotation.m_textStyle.m_colorUI);
                    }
                }
                if (viewPie3D.m_listPieItems != null)
                {
                    if (theme.CustomPaletteStepsSet)
                    {
                        colors = theme.CreatePaletteColors(theme, viewPie3D.m_listPieItems.Count).ToTypedArray();
                    }
                    else
                    {
                        colors = theme.CreateGradientColors(theme, viewPie3D.m_listPieItems.Count, baseColor).ToTypedArray();
                    }
                    for (int i = 0; i < viewPie3D.m_listPieItems.Count; i++)
                    {
                        // Each pie slice takes its generated color at alphaLevel.
                        ChartTools.AssignColor(ref viewPie3D.m_listPieItems[i].mt_colorPie, WithAlpha(colors[i].ToColor(), alphaLevel).ColorToRD(), ref viewPie3D.m_listPieItems[i].m_colorPieUI);
                    }
                }
                // The pie legend box gets no category color, so it takes one field fewer than the
                // other legend boxes.
                if (viewPie3D.m_legendBox3DPie != null)
                {
                    ChartTools.AssignColor(ref viewPie3D.m_legendBox3DPie.m_fill.m_color, legendFillColor, ref viewPie3D.m_legendBox3DPie.m_fill.m_colorUI);
                    ChartTools.AssignColor(ref viewPie3D.m_legendBox3DPie.m_fill.m_colorGradient, legendFillGradientColor, ref viewPie3D.m_legendBox3DPie.m_fill.m_colorGradientUI);
                    ChartTools.AssignColor(ref viewPie3D.m_legendBox3DPie.natku, legendBorderColor, ref viewPie3D.m_legendBox3DPie.m_colorBorderUI);
                    ChartTools.AssignColor(ref viewPie3D.m_legendBox3DPie.nvjhp, legendTextColor, ref viewPie3D.m_legendBox3DPie.m_colorSeriesTitleUI);
                    ChartTools.AssignColor(ref viewPie3D.m_legendBox3DPie.nvjhn, legendCheckBoxColor, ref viewPie3D.m_legendBox3DPie.m_colorCheckBoxUI);
                    ChartTools.AssignColor(ref viewPie3D.m_legendBox3DPie.nvjho, legendCheckMarkColor, ref viewPie3D.m_legendBox3DPie.m_colorCheckMarkUI);
                    ChartTools.AssignColor(ref viewPie3D.m_legendBox3DPie.m_shadow.color, legendShadowColor, ref viewPie3D.m_legendBox3DPie.m_shadow.m_colorUI);
                    ChartTools.AssignColor(ref viewPie3D.m_legendBox3DPie.nvjhq, legendSeriesValueColor, ref viewPie3D.m_legendBox3DPie.m_colorSeriesValueUI);
                    ChartTools.AssignColor(ref viewPie3D.m_legendBox3DPie.nvjhr, legendUnitsColor, ref viewPie3D.m_legendBox3DPie.m_colorUnitsUI);
                }
            }
            // Scroll bars are recolored whichever views exist. Horizontal and vertical bars get
            // the same derived colors.
            foreach (HorizontalScrollBar scrollBar in m_listHorizontalScrollBars)
            {
                ChartTools.AssignColor(ref scrollBar.m_backgroundFill.m_color, scrollBackgroundColor, ref scrollBar.m_backgroundFill.m_colorUI);
                ChartTools.AssignColor(ref scrollBar.m_backgroundFill.m_colorGradient, scrollBackgroundGradientColor, ref scrollBar.m_backgroundFill.m_colorGradientUI);
                ChartTools.AssignColor(ref scrollBar.m_border.m_color1, scrollBorderColor1, ref scrollBar.m_border.m_color1UI);
                ChartTools.AssignColor(ref scrollBar.m_border.m_color2, scrollBorderColor2, ref scrollBar.m_border.m_color2UI);
                ChartTools.AssignColor(ref scrollBar.m_buttonOptions.m_buttonShape.m_colorBorder, buttonBorderColor, ref scrollBar.m_buttonOptions.m_buttonShape.m_colorBorderUI);
                ChartTools.AssignColor(ref scrollBar.m_buttonOptions.m_buttonShape.m_color1, buttonColor1, ref scrollBar.m_buttonOptions.m_buttonShape.m_color1UI);
                ChartTools.AssignColor(ref scrollBar.m_buttonOptions.m_buttonShape.m_color2, buttonColor2, ref scrollBar.m_buttonOptions.m_buttonShape.m_color2UI);
                ChartTools.AssignColor(ref scrollBar.m_buttonOptions.m_symbol.m_color1, buttonSymbolColor1, ref scrollBar.m_buttonOptions.m_symbol.m_color1UI);
                ChartTools.AssignColor(ref scrollBar.m_buttonOptions.m_symbol.m_color2, buttonSymbolColor2, ref scrollBar.m_buttonOptions.m_symbol.m_color2UI);
                ChartTools.AssignColor(ref scrollBar.m_buttonOptions.m_symbol.m_colorBorder, buttonSymbolBorderColor, ref scrollBar.m_buttonOptions.m_symbol.m_colorBorderUI);
                ChartTools.AssignColor(ref scrollBar.m_scrollThumbOptions.m_buttonShape.m_colorBorder, thumbBorderColor, ref scrollBar.m_scrollThumbOptions.m_buttonShape.m_colorBorderUI);
                ChartTools.AssignColor(ref scrollBar.m_scrollThumbOptions.m_buttonShape.m_color1, thumbColor1, ref scrollBar.m_scrollThumbOptions.m_buttonShape.m_color1UI);
                ChartTools.AssignColor(ref scrollBar.m_scrollThumbOptions.m_buttonShape.m_color2, thumbColor2, ref scrollBar.m_scrollThumbOptions.m_buttonShape.m_color2UI);
            }
            foreach (VerticalScrollBar scrollBar in m_listVerticalScrollBars)
            {
                ChartTools.AssignColor(ref scrollBar.m_backgroundFill.m_color, scrollBackgroundColor, ref scrollBar.m_backgroundFill.m_colorUI);
                ChartTools.AssignColor(ref scrollBar.m_backgroundFill.m_colorGradient, scrollBackgroundGradientColor, ref scrollBar.m_backgroundFill.m_colorGradientUI);
                ChartTools.AssignColor(ref scrollBar.m_border.m_color1, scrollBorderColor1, ref scrollBar.m_border.m_color1UI);
                ChartTools.AssignColor(ref scrollBar.m_border.m_color2, scrollBorderColor2, ref scrollBar.m_border.m_color2UI);
                ChartTools.AssignColor(ref scrollBar.m_buttonOptions.m_buttonShape.m_colorBorder, buttonBorderColor, ref scrollBar.m_buttonOptions.m_buttonShape.m_colorBorderUI);
                ChartTools.AssignColor(ref scrollBar.m_buttonOptions.m_buttonShape.m_color1, buttonColor1, ref scrollBar.m_buttonOptions.m_buttonShape.m_color1UI);
                ChartTools.AssignColor(ref scrollBar.m_buttonOptions.m_buttonShape.m_color2, buttonColor2, ref scrollBar.m_buttonOptions.m_buttonShape.m_color2UI);
                ChartTools.AssignColor(ref scrollBar.m_buttonOptions.m_symbol.m_color1, buttonSymbolColor1, ref scrollBar.m_buttonOptions.m_symbol.m_color1UI);
                ChartTools.AssignColor(ref scrollBar.m_buttonOptions.m_symbol.m_color2, buttonSymbolColor2, ref scrollBar.m_buttonOptions.m_symbol.m_color2UI);
                ChartTools.AssignColor(ref scrollBar.m_buttonOptions.m_symbol.m_colorBorder, buttonSymbolBorderColor, ref scrollBar.m_buttonOptions.m_symbol.m_colorBorderUI);
                ChartTools.AssignColor(ref scrollBar.m_scrollThumbOptions.m_buttonShape.m_colorBorder, thumbBorderColor, ref scrollBar.m_scrollThumbOptions.m_buttonShape.m_colorBorderUI);
                ChartTools.AssignColor(ref scrollBar.m_scrollThumbOptions.m_buttonShape.m_color1, thumbColor1, ref scrollBar.m_scrollThumbOptions.m_buttonShape.m_color1UI);
                ChartTools.AssignColor(ref scrollBar.m_scrollThumbOptions.m_buttonShape.m_color2, thumbColor2, ref scrollBar.m_scrollThumbOptions.m_buttonShape.m_color2UI);
            }
            // The theme identifier is stored only after all views and scroll bars are updated. The
            // early return at the top leaves both m_colorTheme and ThemeChanged unchanged.
            m_colorTheme = theme.Theme;
            ThemeChanged = theme.Theme;
        }

        /// <summary>
        /// A copy of a theme palette step (colour and upper value) for a palette of its own.
        /// </summary>
        internal PaletteStep ClonePaletteStep(PaletteStep source)
        {
            // A new PaletteStep is built, so the copy is a separate object from the source.
            PaletteStep step = new PaletteStep();
            // Only the UI color, passed through setColor, and the upper value are copied from the
            // source step.
            step.setColor(source.m_colorUI);
            step.m_dMaxValue = source.m_dMaxValue;
            return step;
        }
    }
}

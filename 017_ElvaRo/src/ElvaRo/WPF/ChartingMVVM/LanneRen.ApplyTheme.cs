/*
 * Applies one ThemeBasics to every chart view this LanneRen currently holds, recoloring
 * backgrounds, axes, series, annotations, legends and scroll bars. ApplyTheme first derives the
 * shared colors from the theme into locals. It then visits the XY, 3D, polar, Smith and pie views
 * in turn, skipping any view whose field is null, and finishes with the horizontal and vertical
 * scroll bars and m_colorTheme. Per-collection colors come from GetThemeColors as one array per
 * collection. GetThemeAxisColors adjusts per-axis colors, and palette-driven series each receive a
 * fresh ValueRangePalette from CreateThemePalette.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Series3D;
using ElvaRo.WPF.ChartingMVVM.SeriesPolar;
using ElvaRo.WPF.ChartingMVVM.SeriesRound;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.Titles;
using ElvaRo.WPF.ChartingMVVM.Views;
using System;
using Color = System.Windows.Media.Color;
using View3DTypes = ElvaRo.WPF.ChartingMVVM.Views.View3D;
using ViewPie3DTypes = ElvaRo.WPF.ChartingMVVM.Views.ViewPie3D;
using ViewPolarTypes = ElvaRo.WPF.ChartingMVVM.Views.ViewPolar;
using ViewXYTypes = ElvaRo.WPF.ChartingMVVM.Views.ViewXY;

namespace ElvaRo.WPF.ChartingMVVM
{
    public sealed partial class LanneRen
    {
        /// <summary>
        /// The theme's UseCustomPalette flag picks the color source: either the custom palette or
        /// colors generated around baseColor, which ApplyTheme always passes as seriesBaseColor.
        /// The result goes through ToColorRDArray with T = ColorRD, so every element is already a
        /// ColorRD and is copied into a new array of the same length. Callers index this array from
        /// 0 up to their collection's count, so the source must yield at least count entries. A
        /// count of 0 simply leaves the caller's loop with nothing to do.
        /// </summary>
        private ColorRD[] GetThemeColors(ThemeBasics theme, int count, ColorRD baseColor)
        {
            if (theme.UseCustomPalette)
            {
                return ColorRDConversion.ToColorRDArray<ColorRD>(GetCustomPaletteColors(theme, count));
            }
            return ColorRDConversion.ToColorRDArray<ColorRD>(GenerateSeriesColors(theme, count, baseColor));
        }

        /// <summary>
        /// Each call builds a new palette that holds theme.CustomPalette's minimum value and a
        /// CopyPaletteStep copy of each of its steps, in the original order. The step list is
        /// cleared first so that only the theme's steps end up in it. ApplyTheme calls this once
        /// per series, layer or axis instead of sharing one result, so no two targets receive the
        /// same palette object, and the theme's own palette is never the instance handed out.
        /// </summary>
        private ValueRangePalette CreateThemePalette(ThemeBasics theme)
        {
            ValueRangePalette palette = new ValueRangePalette();
            palette.m_listSteps.Clear();
            palette.m_dMinValue = theme.CustomPalette.m_dMinValue;
            for (int step = 0; step < theme.CustomPalette.m_listSteps.Count; step++)
            {
                palette.m_listSteps.Add(CopyPaletteStep(theme.CustomPalette.m_listSteps[step]));
            }
            return palette;
        }

        /// <summary>
        /// Changes the three ref colors only when theme.MultiColorAxis is set. Otherwise the
        /// caller's preset values pass through untouched; ApplyTheme presets them to axisColor,
        /// labelColor and axisColor. The order of the assignments matters: tickColor is blended
        /// from textColor and lineColor, so both must be final before it is computed.
        /// </summary>
        private static void GetThemeAxisColors(ThemeBasics theme, ColorRD paletteColor, ColorRD zoomRectColor,
            ref ColorRD lineColor, ref ColorRD textColor, ref ColorRD tickColor)
        {
            if (!theme.MultiColorAxis)
            {
                return;
            }
            // The line color is this axis's palette entry blended with the zoom rectangle color at
            // weight 50, so each axis follows its own position in the palette rather than the
            // single theme axis color.
            lineColor = paletteColor.BlendWith(zoomRectColor, 50d);
            // With ForceLabelsWhite set, textColor keeps the caller's forced label color, and the
            // ticks mix that color with the line color. Without it, textColor equals lineColor, so
            // tickColor becomes lineColor blended with itself.
            if (!theme.ForceLabelsWhite)
            {
                textColor = lineColor;
            }
            tickColor = textColor.BlendWith(lineColor, 50d);
        }

        /// <summary>
        /// Every theme value is read into locals before any view is touched, so all views below use
        /// the same derived colors. m_colorTheme is assigned only after every view and scroll bar
        /// has been recolored.
        /// </summary>
        private void ApplyTheme(ThemeBasics theme)
        {
            // This converted zoom rectangle color serves two purposes. It is the tint target for
            // multi-color axes in GetThemeAxisColors, and it is an input to seriesBaseColor. The
            // zoom rectangle's own line and fill colors are built separately from
            // theme.ZoomRectcolor below.
            ColorRD zoomRectColor = (ColorRD)ExtensionsClass.ToCurrentPlat(theme.ZoomRectcolor);
            ColorRD gradientTarget = (ColorRD)theme.ColorToGradient;
            // This one array is reused by every section. Each section must refill it with its own
            // collection's count before indexing; otherwise it would still carry the previous
            // section's length and entries.
            ColorRD[] colors;
            int alphaLevel = theme.AlphaLevel;
            ColorRD titleColor = (ColorRD)theme.ChartTitleColor;
            ColorRD legendTextColor = (ColorRD)theme.LegendTextColor;
            ColorRD markerColor = (ColorRD)theme.MarkerSingleColor;
            // The series base color starts from the theme's master hue, saturation and strength at
            // alpha 1d. CalcGradient then takes that color, the zoom rectangle color and 20d. The
            // result only matters when UseCustomPalette is off, because only GenerateSeriesColors
            // receives it.
            ColorRD seriesBaseColor = (ColorRD)ChartTools.CalcGradient(ChartTools.ColorHSVA(theme.MasterHueDeg, theme.ColorSaturation, theme.ColorStrength, 1d), (Color)zoomRectColor, 20d);
            ColorRD labelColor = (ColorRD)theme.AxisTitleColor;
            // ForceLabelsWhite replaces the legend text, chart title and axis title label colors
            // with the same fixed CreateColor(255, 255, 255, 1d) value. Because labelColor seeds
            // textColor for every axis, the flag also stops GetThemeAxisColors from overwriting
            // axis label colors.
            if (theme.ForceLabelsWhite)
            {
                legendTextColor = (ColorRD)CreateColor(255, 255, 255, 1d);
                titleColor = (ColorRD)CreateColor(255, 255, 255, 1d);
                labelColor = (ColorRD)CreateColor(255, 255, 255, 1d);
            }
            ColorRD axisColor = (ColorRD)theme.AxisColor;
            double gradientStrength = theme.GradientStrength;
            ColorRD backgroundColor = (ColorRD)theme.BackgroundColor;
            ColorRD backgroundGradientColor = (ColorRD)theme.BackgroundGradientColor;
            ColorRD graphBackgroundColor = (ColorRD)theme.GraphBackgroundColor;
            ColorRD graphBackgroundGradientColor = (ColorRD)theme.GraphBackgroundGradientColor;
            ColorRD borderColor = (ColorRD)theme.BorderColor;

            // Tick and grid alphas halve step by step from 160 using integer division: major ticks
            // 160, minor ticks 80, major grid 80 and minor grid 40. Each grid line therefore draws
            // with a lower alpha than its matching tick. Every axis in the XY, 3D, polar and Smith
            // sections uses these same four values.
            int majorTickAlpha = 160;
            int minorTickAlpha = majorTickAlpha / 2;
            int majorGridAlpha = minorTickAlpha;
            int minorGridAlpha = majorGridAlpha / 2;

            ColorRD annotationBorderColor = (ColorRD)theme.AnnotationBorderColor;
            // The arrow and the fill gradient both pass the annotation border color through
            // ColorWithAlpha with a fixed 150, whatever alpha the border itself has.
            ColorRD annotationArrowColor = (ColorRD)ColorWithAlpha(theme.AnnotationBorderColor, 150);
            // The fill alpha is the border color's own alpha minus 30, clamped at 0. For example,
            // A = 255 gives 225, and A = 20 gives 0 instead of a negative value.
            ColorRD annotationFillColor = (ColorRD)ColorWithAlpha(theme.AnnotationBorderColor, Math.Max(theme.AnnotationBorderColor.A - 30, 0));
            ColorRD annotationFillGradientColor = (ColorRD)ColorWithAlpha(theme.AnnotationBorderColor, 150);
            ColorRD annotationTextColor = (ColorRD)theme.AnnotationTextColor;

            // Zoom-in and zoom-out rectangles get identical colors, lines at alpha 150 and fills
            // at alpha 50, all taken from theme.ZoomRectcolor. The XY, polar and Smith views reuse
            // these four locals.
            ColorRD zoomRectLineColor = (ColorRD)ColorWithAlpha(theme.ZoomRectcolor, 150);
            ColorRD zoomOutRectLineColor = (ColorRD)ColorWithAlpha(theme.ZoomRectcolor, 150);
            ColorRD zoomRectFillColor = (ColorRD)ColorWithAlpha(theme.ZoomRectcolor, 50);
            ColorRD zoomOutRectFillColor = (ColorRD)ColorWithAlpha(theme.ZoomRectcolor, 50);

            // Scroll bar colors come from two theme colors. The background, border and button
            // symbols use ScrollBarBackgroundFillColor; the button shapes and thumb use
            // ScrollBarFrontFillColor. Each part has its own fixed alpha, for example border 255
            // and 200, thumb 80 and 150. Horizontal and vertical bars receive the same set.
            ColorRD scrollBackgroundColor = (ColorRD)ColorWithAlpha(theme.ScrollBarBackgroundFillColor, 150);
            ColorRD scrollBackgroundGradientColor = (ColorRD)ColorWithAlpha(theme.ScrollBarBackgroundFillColor, 100);
            ColorRD scrollBorderColor1 = (ColorRD)ColorWithAlpha(theme.ScrollBarBackgroundFillColor, 255);
            ColorRD scrollBorderColor2 = (ColorRD)ColorWithAlpha(theme.ScrollBarBackgroundFillColor, 200);
            ColorRD buttonBorderColor = (ColorRD)ColorWithAlpha(theme.ScrollBarFrontFillColor, 240);
            ColorRD buttonColor1 = (ColorRD)ColorWithAlpha(theme.ScrollBarFrontFillColor, 126);
            ColorRD buttonColor2 = (ColorRD)ColorWithAlpha(theme.ScrollBarFrontFillColor, 100);
            ColorRD symbolBorderColor = (ColorRD)ColorWithAlpha(theme.ScrollBarBackgroundFillColor, 230);
            ColorRD symbolColor1 = (ColorRD)ColorWithAlpha(theme.ScrollBarBackgroundFillColor, 180);
            ColorRD symbolColor2 = (ColorRD)ColorWithAlpha(theme.ScrollBarBackgroundFillColor, 175);
            ColorRD thumbBorderColor = (ColorRD)ColorWithAlpha(theme.ScrollBarFrontFillColor, 255);
            ColorRD thumbColor1 = (ColorRD)ColorWithAlpha(theme.ScrollBarFrontFillColor, 80);
            ColorRD thumbColor2 = (ColorRD)ColorWithAlpha(theme.ScrollBarFrontFillColor, 150);

            ColorRD sectorColor = (ColorRD)theme.SectorSingleColor;

            // Almost every legend color derives from LegendFillColor. The border and units blend
            // toward white at 80, the category and shadow at 40, and value labels at 60, while the
            // check box blends toward black at 100. The gradient instead blends
            // LegendFillGradientColor toward black by GradientStrength, and the check mark is the
            // fixed ColorRD.White.
            ColorRD legendFillColor = ColorRDConversion.ToColorRD(theme.LegendFillColor);
            ColorRD legendFillGradientColor = ColorRDConversion.ToColorRD(theme.LegendFillGradientColor).BlendWith(ColorRD.Black, theme.GradientStrength);
            ColorRD legendBorderColor = ColorRDConversion.ToColorRD(theme.LegendFillColor).BlendWith(ColorRD.White, 80d);
            ColorRD legendCategoryColor = ColorRDConversion.ToColorRD(theme.LegendFillColor).BlendWith(ColorRD.White, 40d);
            ColorRD legendCheckBoxColor = ColorRDConversion.ToColorRD(theme.LegendFillColor).BlendWith(ColorRD.Black, 100d);
            ColorRD legendCheckMarkColor = ColorRD.White;
            ColorRD legendShadowColor = ColorRDConversion.ToColorRD(theme.LegendFillColor).BlendWith(ColorRD.White, 40d);
            ColorRD legendValueLabelColor = ColorRDConversion.ToColorRD(theme.LegendFillColor).BlendWith(ColorRD.White, 60d);
            ColorRD legendUnitsColor = ColorRDConversion.ToColorRD(theme.LegendFillColor).BlendWith(ColorRD.White, 80d);

            // The chart title is colored no matter which views exist.
            m_title.SetCurrentValue(TitleBase.ColorProperty, ColorRDConversion.ToMediaColor(titleColor));

            // With a dynamic background image, the image, its layout and the fill style are all
            // set. Otherwise only the image is reset to null, so an image from an earlier theme
            // does not stay visible; the fill style keeps whatever value it already had.
            if (theme.DynamicBackgroundImage != default)
            {
                m_fillBackground.m_bitmapFill.SetCurrentValue(BitmapFill.ImageProperty, GetDynamicBackgroundImage(theme.DynamicBackgroundImage));
                m_fillBackground.m_bitmapFill.SetCurrentValue(BitmapFill.ImageFillLayoutProperty, theme.DynamicBackgroundLayout);
                m_fillBackground.SetCurrentValue(Fill.StyleProperty, theme.DynamicBackgroundFillStyle);
            }
            else
            {
                m_fillBackground.m_bitmapFill.SetCurrentValue(BitmapFill.ImageProperty, null);
            }
            // The background color, gradient color and the fixed gradient direction of 45d are
            // applied in both branches.
            m_fillBackground.SetCurrentValue(Fill.ColorProperty, ColorRDConversion.ToMediaColor(backgroundColor));
            m_fillBackground.SetCurrentValue(Fill.GradientColorProperty, ColorRDConversion.ToMediaColor(backgroundGradientColor));
            m_fillBackground.SetCurrentValue(Fill.GradientDirectionProperty, 45d);

            // Inside the XY view, m_tbMarginBorder and the polygon, block, digital and lite series
            // lists are dereferenced without a null check, so they must exist whenever m_viewXY
            // does. The fill, zoom options, axis lists and the other lists below are checked
            // before use.
            if (m_viewXY != null)
            {
                var viewXY = m_viewXY;
                if (viewXY.m_fillGraph != null)
                {
                    viewXY.m_fillGraph.SetCurrentValue(Fill.ColorProperty, ColorRDConversion.ToMediaColor(graphBackgroundColor));
                    viewXY.m_fillGraph.SetCurrentValue(Fill.GradientColorProperty, ColorRDConversion.ToMediaColor(graphBackgroundGradientColor));
                }
                viewXY.m_tbMarginBorder.SetCurrentValue(ThinBorder.ColorProperty, ColorRDConversion.ToMediaColor(borderColor));
                if (viewXY.m_zoomPanOptions != null)
                {
                    viewXY.m_zoomPanOptions.m_zoomRectLine.SetCurrentValue(LineStyle.ColorProperty, ColorRDConversion.ToMediaColor(zoomRectLineColor));
                    viewXY.m_zoomPanOptions.m_zoomOutRectLine.SetCurrentValue(LineStyle.ColorProperty, ColorRDConversion.ToMediaColor(zoomOutRectLineColor));
                    viewXY.m_zoomPanOptions.m_zoomRectFill.SetCurrentValue(Fill.ColorProperty, ColorRDConversion.ToMediaColor(zoomRectFillColor));
                    viewXY.m_zoomPanOptions.m_zoomOutRectFill.SetCurrentValue(Fill.ColorProperty, ColorRDConversion.ToMediaColor(zoomOutRectFillColor));
                }

                if (viewXY.m_listXAxes != null)
                {
                    // X axes take palette entries by position, so axis 0 uses colors[0], axis 1
                    // uses colors[1], and so on. The three locals start from the theme's shared
                    // axis and label colors and are replaced only when MultiColorAxis is on.
                    colors = GetThemeColors(theme, viewXY.m_listXAxes.Count, seriesBaseColor);
                    for (int index = 0; index < viewXY.m_listXAxes.Count; index++)
                    {
                        ColorRD lineColor = axisColor;
                        ColorRD textColor = labelColor;
                        ColorRD tickColor = axisColor;
                        GetThemeAxisColors(theme, colors[index], zoomRectColor, ref lineColor, ref textColor, ref tickColor);
                        var axis = viewXY.m_listXAxes[index];
                        axis.SetCurrentValue(AxisBase.LabelsColorProperty, ColorRDConversion.ToMediaColor(textColor));
                        axis.m_title.SetCurrentValue(TitleBase.ColorProperty, ColorRDConversion.ToMediaColor(lineColor));
                        axis.SetCurrentValue(AxisBase.AxisColorProperty, ColorRDConversion.ToMediaColor(lineColor));
                        // The scale nib uses the line color blended 30 toward ColorRD.White, so it
                        // stays tied to the axis color and still stands apart from the axis line.
                        axis.m_scaleNib.SetCurrentValue(AxisDragNib.ColorProperty, ColorRDConversion.ToMediaColor(lineColor.BlendWith(ColorRD.White, 30d)));
                        // Ticks and grids all start from tickColor and differ only in alpha: 160,
                        // 80, 80 and 40, in the order major tick, minor tick, major grid, minor
                        // grid.
                        axis.m_majorTickStyle.SetCurrentValue(AxisTickStyle.ColorProperty, ColorRDConversion.ToMediaColor(ColorRDWithAlpha(tickColor, majorTickAlpha)));
                        axis.m_minorTickStyle.SetCurrentValue(AxisTickStyle.ColorProperty, ColorRDConversion.ToMediaColor(ColorRDWithAlpha(tickColor, minorTickAlpha)));
                        axis.m_majorGrid.SetCurrentValue(GridOptions.ColorProperty, ColorRDConversion.ToMediaColor(ColorRDWithAlpha(tickColor, majorGridAlpha)));
                        axis.m_minorGrid.SetCurrentValue(GridOptions.ColorProperty, ColorRDConversion.ToMediaColor(ColorRDWithAlpha(tickColor, minorGridAlpha)));
                    }
                }

                if (viewXY.m_listYAxes != null)
                {
                    // Y axes repeat the X axis recipe with a freshly generated array. X axis 0 and
                    // Y axis 0 therefore receive the entry at the same position.
                    colors = GetThemeColors(theme, viewXY.m_listYAxes.Count, seriesBaseColor);
                    for (int index = 0; index < viewXY.m_listYAxes.Count; index++)
                    {
                        ColorRD lineColor = axisColor;
                        ColorRD textColor = labelColor;
                        ColorRD tickColor = axisColor;
                        GetThemeAxisColors(theme, colors[index], zoomRectColor, ref lineColor, ref textColor, ref tickColor);
                        var axis = viewXY.m_listYAxes[index];
                        axis.SetCurrentValue(AxisBase.LabelsColorProperty, ColorRDConversion.ToMediaColor(textColor));
                        axis.m_title.SetCurrentValue(TitleBase.ColorProperty, ColorRDConversion.ToMediaColor(lineColor));
                        axis.SetCurrentValue(AxisBase.AxisColorProperty, ColorRDConversion.ToMediaColor(lineColor));
                        axis.m_scaleNib.SetCurrentValue(AxisDragNib.ColorProperty, ColorRDConversion.ToMediaColor(lineColor.BlendWith(ColorRD.White, 30d)));
                        axis.m_majorTickStyle.SetCurrentValue(AxisTickStyle.ColorProperty, ColorRDConversion.ToMediaColor(ColorRDWithAlpha(tickColor, majorTickAlpha)));
                        axis.m_minorTickStyle.SetCurrentValue(AxisTickStyle.ColorProperty, ColorRDConversion.ToMediaColor(ColorRDWithAlpha(tickColor, minorTickAlpha)));
                        axis.m_majorGrid.SetCurrentValue(GridOptions.ColorProperty, ColorRDConversion.ToMediaColor(ColorRDWithAlpha(tickColor, majorGridAlpha)));
                        axis.m_minorGrid.SetCurrentValue(GridOptions.ColorProperty, ColorRDConversion.ToMediaColor(ColorRDWithAlpha(tickColor, minorGridAlpha)));
                    }
                }

                if (viewXY.m_listAnnotations != null)
                {
                    // XY annotations all get the same five shared annotation colors; annotations
                    // are not colored by position.
                    foreach (var annotation in viewXY.m_listAnnotations)
                    {
                        annotation.m_lineStyleBorder.SetCurrentValue(LineStyle.ColorProperty, ColorRDConversion.ToMediaColor(annotationBorderColor));
                        annotation.m_lineStyleArrow.SetCurrentValue(LineStyle.ColorProperty, ColorRDConversion.ToMediaColor(annotationArrowColor));
                        annotation.m_fill.SetCurrentValue(Fill.ColorProperty, ColorRDConversion.ToMediaColor(annotationFillColor));
                        annotation.m_fill.SetCurrentValue(Fill.GradientColorProperty, ColorRDConversion.ToMediaColor(annotationFillGradientColor));
                        annotation.m_textStyle.SetCurrentValue(AnnotationTextStyle.ColorProperty, ColorRDConversion.ToMediaColor(annotationTextColor));
                    }
                }

                var intensitySeries = viewXY.GetAllIntensitySeries();
                // Each intensity series receives its own palette copy rather than one shared
                // instance, so a later change to one series' palette does not leak into another.
                for (int index = 0; index < intensitySeries.Count; index++)
                {
                    intensitySeries[index].SetCurrentValue(IntensitySeriesBase.ValueRangePaletteProperty, CreateThemePalette(theme));
                }

                var lineSeries = viewXY.GetAllLineSeries();
                // Line series use the raw palette entry for the line. Point shapes use the entry
                // blended toward the theme's gradient target by GradientStrength.
                colors = GetThemeColors(theme, lineSeries.Count, seriesBaseColor);
                for (int index = 0; index < lineSeries.Count; index++)
                {
                    var series = lineSeries[index];
                    // A new palette is created per series for the same reason as for intensity
                    // series: no two series share a palette object.
                    ValueRangePalette palette = CreateThemePalette(theme);
                    series.m_pointStyle.SetCurrentValue(PointShapeStyleBase<Shape>.Color1Property, ColorRDConversion.ToMediaColor(colors[index].BlendWith(gradientTarget, gradientStrength)));
                    series.SetCurrentValue(PointLineSeriesBase.ValueRangePaletteProperty, palette);
                    series.m_lineStyle.SetCurrentValue(LineStyle.ColorProperty, ColorRDConversion.ToMediaColor(colors[index]));
                    // Error bars and series event markers are recolored only when the series is a
                    // FreeformPointLineSeries. Both error-bar directions use the entry blended
                    // toward white by GradientStrength.
                    FreeformPointLineSeries freeformSeries = series as FreeformPointLineSeries;
                    if (freeformSeries != null)
                    {
                        freeformSeries.m_errorBarSettings.SetCurrentValue(ViewXYTypes.ErrorBarSettings.XColorProperty, ColorRDConversion.ToMediaColor(colors[index].BlendWith(ColorRD.White, gradientStrength)));
                        freeformSeries.m_errorBarSettings.SetCurrentValue(ViewXYTypes.ErrorBarSettings.YColorProperty, ColorRDConversion.ToMediaColor(colors[index].BlendWith(ColorRD.White, gradientStrength)));
                        for (int marker = 0; marker < series.m_listSeriesEventMarkers.Count; marker++)
                        {
                            // A marker symbol's fill is the gradient-blended entry with its alpha
                            // set to 180. The border uses the same blend without an alpha change.
                            series.m_listSeriesEventMarkers[marker].m_symbol.SetCurrentValue(PointShapeStyleBase<SeriesMarkerPointShape>.Color1Property, ColorWithAlpha((Color)colors[index].BlendWith(gradientTarget, gradientStrength), 180));
                            series.m_listSeriesEventMarkers[marker].m_symbol.SetCurrentValue(PointShapeStyleBase<SeriesMarkerPointShape>.BorderColorProperty, ColorRDConversion.ToMediaColor(colors[index].BlendWith(gradientTarget, gradientStrength)));
                        }
                    }
                }

                // Only persistent layers of the intensity-layer type get a palette; the as-cast
                // yields null for any other layer type, which is then skipped.
                foreach (var layer in viewXY.PersistentLayers)
                {
                    var intensityLayer = layer as ViewXYTypes.PersistentSeriesRenderingIntensityLayer;
                    if (intensityLayer != null)
                    {
                        intensityLayer.SetCurrentValue(ViewXYTypes.PersistentSeriesRenderingIntensityLayer.ValueRangePaletteProperty, CreateThemePalette(theme));
                    }
                }

                var polygonSeries = viewXY.m_listPolygonSeries;
                // Polygon fills take the gradient-blended entry as the gradient color and the raw
                // entry as the main color, and both are forced to theme.AlphaLevel.
                colors = GetThemeColors(theme, polygonSeries.Count, seriesBaseColor);
                for (int index = 0; index < polygonSeries.Count; index++)
                {
                    polygonSeries[index].m_fill.SetCurrentValue(Fill.GradientColorProperty, ColorWithAlpha((Color)colors[index].BlendWith(gradientTarget, gradientStrength), alphaLevel));
                    polygonSeries[index].m_fill.SetCurrentValue(Fill.ColorProperty, ColorWithAlpha((Color)colors[index], alphaLevel));
                }

                // Sample data block, digital line, lite freeform and lite line series each
                // regenerate colors and restart at colors[0]. The first series of each kind
                // therefore gets the entry at position 0, and all four kinds set the same
                // BlockSeriesBase color property.
                colors = GetThemeColors(theme, viewXY.m_listSampleDataBlockSeries.Count, seriesBaseColor);
                for (int index = 0; index < viewXY.m_listSampleDataBlockSeries.Count; index++)
                {
                    viewXY.m_listSampleDataBlockSeries[index].SetCurrentValue(BlockSeriesBase.ColorProperty, ColorRDConversion.ToMediaColor(colors[index]));
                }

                var lineCollections = viewXY.GetAllLineCollectionSeries();
                // Line collection series color only their line style, with the raw entry.
                colors = GetThemeColors(theme, lineCollections.Count, seriesBaseColor);
                for (int index = 0; index < lineCollections.Count; index++)
                {
                    lineCollections[index].m_lineStyle.SetCurrentValue(LineStyle.ColorProperty, ColorRDConversion.ToMediaColor(colors[index]));
                }

                var digitalLineSeries = viewXY.m_listDigitalLineSeries;
                colors = GetThemeColors(theme, digitalLineSeries.Count, seriesBaseColor);
                for (int index = 0; index < digitalLineSeries.Count; index++)
                {
                    digitalLineSeries[index].SetCurrentValue(BlockSeriesBase.ColorProperty, ColorRDConversion.ToMediaColor(colors[index]));
                }

                var liteFreeformLineSeries = viewXY.m_listLiteFreeformLineSeries;
                colors = GetThemeColors(theme, liteFreeformLineSeries.Count, seriesBaseColor);
                for (int index = 0; index < liteFreeformLineSeries.Count; index++)
                {
                    liteFreeformLineSeries[index].SetCurrentValue(BlockSeriesBase.ColorProperty, ColorRDConversion.ToMediaColor(colors[index]));
                }

                var liteLineSeries = viewXY.m_listLiteLineSeries;
                colors = GetThemeColors(theme, liteLineSeries.Count, seriesBaseColor);
                for (int index = 0; index < liteLineSeries.Count; index++)
                {
                    liteLineSeries[index].SetCurrentValue(BlockSeriesBase.ColorProperty, ColorRDConversion.ToMediaColor(colors[index]));
                }

                var bands = viewXY.Bands;
                // Bands use the entry blended toward the gradient target, without any alpha
                // adjustment.
                colors = GetThemeColors(theme, bands.Count, seriesBaseColor);
                for (int index = 0; index < bands.Count; index++)
                {
                    bands[index].m_fill.SetCurrentValue(Fill.ColorProperty, ColorRDConversion.ToMediaColor(colors[index].BlendWith(gradientTarget, gradientStrength)));
                }

                var highLowSeries = viewXY.GetAllHighLowSeries();
                // Every high-low item gets its own palette, the raw entry as line color, and a
                // fill whose Color is blended toward black and whose GradientColor is blended
                // toward white, both by GradientStrength and at AlphaLevel. Items are also
                // type-tested: AreaSeries additionally color their high point style, and
                // HighLowSeries additionally set the reverse fill and the low line.
                colors = GetThemeColors(theme, highLowSeries.Count, seriesBaseColor);
                for (int index = 0; index < highLowSeries.Count; index++)
                {
                    var series = highLowSeries[index];
                    ValueRangePalette palette = CreateThemePalette(theme);
                    AreaSeries areaSeries = series as AreaSeries;
                    if (areaSeries != null)
                    {
                        areaSeries.m_pointStyleHigh.SetCurrentValue(PointShapeStyleBase<Shape>.Color1Property, ColorRDConversion.ToMediaColor(colors[index].BlendWith(ColorRD.White, gradientStrength)));
                    }
                    if (series is HighLowSeries)
                    {
                        // The reverse fill mirrors the main fill's black and white blends, but its
                        // alpha goes through ColorRDWithAlphaLevel rather than ColorRDWithAlpha.
                        series.m_fillReverse.SetCurrentValue(Fill.ColorProperty, ColorRDConversion.ToMediaColor(ColorRDWithAlphaLevel(colors[index].BlendWith(ColorRD.Black, gradientStrength), alphaLevel)));
                        series.m_fillReverse.SetCurrentValue(Fill.GradientColorProperty, ColorRDConversion.ToMediaColor(ColorRDWithAlphaLevel(colors[index].BlendWith(ColorRD.White, gradientStrength), alphaLevel)));
                        series.m_lineStyleLow.SetCurrentValue(LineStyle.ColorProperty, ColorRDConversion.ToMediaColor(ColorRDWithAlphaLevel(colors[index], alphaLevel)));
                    }
                    series.SetCurrentValue(PointLineSeriesBase.ValueRangePaletteProperty, palette);
                    series.m_lineStyle.SetCurrentValue(LineStyle.ColorProperty, ColorRDConversion.ToMediaColor(colors[index]));
                    series.m_fill.SetCurrentValue(Fill.ColorProperty, ColorRDConversion.ToMediaColor(ColorRDWithAlpha(colors[index].BlendWith(ColorRD.Black, gradientStrength), alphaLevel)));
                    series.m_fill.SetCurrentValue(Fill.GradientColorProperty, ColorRDConversion.ToMediaColor(ColorRDWithAlpha(colors[index].BlendWith(ColorRD.White, gradientStrength), alphaLevel)));
                }

                if (viewXY.m_listBarSeries != null)
                {
                    // Bar fills run from the entry blended toward black (Color) to the entry
                    // blended toward white (GradientColor), each by GradientStrength, with no
                    // alpha change.
                    colors = GetThemeColors(theme, viewXY.m_listBarSeries.Count, seriesBaseColor);
                    for (int index = 0; index < viewXY.m_listBarSeries.Count; index++)
                    {
                        viewXY.m_listBarSeries[index].m_fill.SetCurrentValue(Fill.ColorProperty, ColorRDConversion.ToMediaColor(colors[index].BlendWith(ColorRD.Black, gradientStrength)));
                        viewXY.m_listBarSeries[index].m_fill.SetCurrentValue(Fill.GradientColorProperty, ColorRDConversion.ToMediaColor(colors[index].BlendWith(ColorRD.White, gradientStrength)));
                    }
                }

                if (viewXY.m_listConstantLineSeries != null)
                {
                    // Constant lines take the entry blended toward black by GradientStrength, the
                    // same shade as a bar's main fill at that position.
                    colors = GetThemeColors(theme, viewXY.m_listConstantLineSeries.Count, seriesBaseColor);
                    for (int index = 0; index < viewXY.m_listConstantLineSeries.Count; index++)
                    {
                        viewXY.m_listConstantLineSeries[index].m_lineStyle.SetCurrentValue(LineStyle.ColorProperty, ColorRDConversion.ToMediaColor(colors[index].BlendWith(ColorRD.Black, gradientStrength)));
                    }
                }

                if (viewXY.m_listCursors != null)
                {
                    // Cursors get their colors from GenerateCursorColors, not GetThemeColors, so
                    // this call neither checks UseCustomPalette nor passes seriesBaseColor.
                    colors = ColorRDConversion.ToColorRDArray<ColorRD>(GenerateCursorColors(theme, viewXY.m_listCursors.Count));
                    for (int index = 0; index < viewXY.m_listCursors.Count; index++)
                    {
                        viewXY.m_listCursors[index].m_lineStyle.SetCurrentValue(LineStyle.ColorProperty, ColorRDConversion.ToMediaColor(colors[index]));
                    }
                }

                if (viewXY.m_listChartEventMarkers != null)
                {
                    // With MultiColorSeries on, chart event marker i takes cursor color i. With it
                    // off, every marker shares theme.MarkerSingleColor and no array is generated.
                    if (theme.MultiColorSeries)
                    {
                        colors = ColorRDConversion.ToColorRDArray<ColorRD>(GenerateCursorColors(theme, viewXY.m_listChartEventMarkers.Count));
                        for (int index = 0; index < viewXY.m_listChartEventMarkers.Count; index++)
                        {
                            viewXY.m_listChartEventMarkers[index].m_symbol.SetCurrentValue(PointShapeStyleBase<Shape>.Color1Property, ColorRDConversion.ToMediaColor(colors[index]));
                        }
                    }
                    else
                    {
                        for (int index = 0; index < viewXY.m_listChartEventMarkers.Count; index++)
                        {
                            viewXY.m_listChartEventMarkers[index].m_symbol.SetCurrentValue(PointShapeStyleBase<Shape>.Color1Property, ColorRDConversion.ToMediaColor(markerColor));
                        }
                    }
                }

                if (viewXY.m_listLegendBoxes != null)
                {
                    for (int index = 0; index < viewXY.m_listLegendBoxes.Count; index++)
                    {
                        var legendBox = viewXY.m_listLegendBoxes[index];
                        // Null entries in the legend box list are skipped. The category color goes
                        // through LegendBoxXY's own property because it is specific to the XY
                        // legend type.
                        if (legendBox != null)
                        {
                            legendBox.m_fill.SetCurrentValue(Fill.ColorProperty, ColorRDConversion.ToMediaColor(legendFillColor));
                            legendBox.m_fill.SetCurrentValue(Fill.GradientColorProperty, ColorRDConversion.ToMediaColor(legendFillGradientColor));
                            legendBox.SetCurrentValue(LegendBoxBase.BorderColorProperty, ColorRDConversion.ToMediaColor(legendBorderColor));
                            legendBox.SetCurrentValue(ViewXYTypes.LegendBoxXY.CategoryColorProperty, ColorRDConversion.ToMediaColor(legendCategoryColor));
                            legendBox.SetCurrentValue(LegendBoxBase.SeriesTitleColorProperty, ColorRDConversion.ToMediaColor(legendTextColor));
                            legendBox.SetCurrentValue(LegendBoxBase.CheckBoxColorProperty, ColorRDConversion.ToMediaColor(legendCheckBoxColor));
                            legendBox.SetCurrentValue(LegendBoxBase.CheckMarkColorProperty, ColorRDConversion.ToMediaColor(legendCheckMarkColor));
                            legendBox.SetCurrentValue(LegendBoxBase.ValueLabelColorProperty, ColorRDConversion.ToMediaColor(legendValueLabelColor));
                            legendBox.SetCurrentValue(LegendBoxBase.UnitsColorProperty, ColorRDConversion.ToMediaColor(legendUnitsColor));
                            legendBox.m_shadow.SetCurrentValue(Shadow.ColorProperty, ColorRDConversion.ToMediaColor(legendShadowColor));
                        }
                    }
                }

                // The result-table text color is forwarded only when both the data cursor and its
                // result list exist.
                if (viewXY.m_dataCursor != null && viewXY.m_dataCursor.m_results != null)
                {
                    viewXY.m_dataCursor.m_results.SetResultTextColor(theme.DataCursorResultTableTextColor);
                }
            }

            if (m_view3D != null)
            {
                var view3D = m_view3D;
                var axes3D = view3D.GetAxes();
                // 3D axes follow the XY axis recipe, with one palette entry per axis in GetAxes
                // order and the drag nib blended 30 toward white.
                colors = GetThemeColors(theme, axes3D.Count, seriesBaseColor);
                for (int index = 0; index < axes3D.Count; index++)
                {
                    ColorRD lineColor = axisColor;
                    ColorRD textColor = labelColor;
                    ColorRD tickColor = axisColor;
                    GetThemeAxisColors(theme, colors[index], zoomRectColor, ref lineColor, ref textColor, ref tickColor);
                    var axis = axes3D[index];
                    axis.m_majorTickStyle.SetCurrentValue(AxisTickStyle.ColorProperty, ColorRDConversion.ToMediaColor(ColorRDWithAlpha(tickColor, majorTickAlpha)));
                    axis.m_minorTickStyle.SetCurrentValue(AxisTickStyle.ColorProperty, ColorRDConversion.ToMediaColor(ColorRDWithAlpha(tickColor, minorTickAlpha)));
                    axis.SetCurrentValue(AxisBase.AxisColorProperty, ColorRDConversion.ToMediaColor(lineColor));
                    axis.m_title.SetCurrentValue(TitleBase.ColorProperty, ColorRDConversion.ToMediaColor(lineColor));
                    axis.m_axisDragNib.SetCurrentValue(AxisDragNib3D.ColorProperty, ColorRDConversion.ToMediaColor(lineColor.BlendWith(ColorRD.White, 30d)));
                    axis.SetCurrentValue(AxisBase.LabelsColorProperty, ColorRDConversion.ToMediaColor(textColor));
                    axis.m_majorGrid.SetCurrentValue(GridOptions.ColorProperty, ColorRDConversion.ToMediaColor(ColorRDWithAlpha(tickColor, majorGridAlpha)));
                    axis.m_minorGrid.SetCurrentValue(GridOptions.ColorProperty, ColorRDConversion.ToMediaColor(ColorRDWithAlpha(tickColor, minorGridAlpha)));
                }

                // The walls' ambient, diffuse, emissive and specular colors and both grid strip
                // colors come from theme.View3DWallsColoring. The power is read back from the back
                // wall's current material, so the existing value is passed on rather than replaced
                // by a theme value.
                ApplyWallColoring(view3D, theme.View3DWallsColoring.Ambient, theme.View3DWallsColoring.Diffuse, theme.View3DWallsColoring.Emissive, theme.View3DWallsColoring.Specular, view3D.m_wallBack.m_material.RenderMaterial.Power, theme.View3DWallsColoring.GridStrip1, theme.View3DWallsColoring.GridStrip2);

                var series3D = view3D.GetAll3DSeries();
                colors = GetThemeColors(theme, series3D.Count, seriesBaseColor);
                // The array is sized to all 3D series, but bar and point-line series consume
                // entries through separate counters. For example, the order [Bar, Line, Bar] gives
                // colors[0], colors[0] and colors[1]. Surface grid, surface mesh and waterfall
                // series receive a fresh contour palette and advance neither counter. Each counter
                // stays below the series count, so indexing stays in range.
                int barIndex = 0;
                int lineIndex = 0;
                for (int index = 0; index < series3D.Count; index++)
                {
                    var series = series3D[index];
                    if (series is BarSeries3D)
                    {
                        ((BarSeries3D)series).m_material.SetCurrentValue(View3DTypes.Material3D.DiffuseColorProperty, ColorRDConversion.ToMediaColor(colors[barIndex]));
                        barIndex++;
                    }
                    else if (series is PointLineSeries3D)
                    {
                        PointLineSeries3D pointLineSeries = (PointLineSeries3D)series;
                        // A point-line series uses the same entry for its line style and its
                        // material's diffuse color, so the line and its points match.
                        pointLineSeries.m_lineStyle.SetCurrentValue(LineStyle3D.ColorProperty, ColorRDConversion.ToMediaColor(colors[lineIndex]));
                        pointLineSeries.m_material.SetCurrentValue(View3DTypes.Material3D.DiffuseColorProperty, ColorRDConversion.ToMediaColor(colors[lineIndex]));
                        lineIndex++;
                    }
                    else if (series is SurfaceGridSeries3D)
                    {
                        ((SurfaceGridSeries3D)series).SetCurrentValue(SurfaceSeries3DBase.ContourPaletteProperty, CreateThemePalette(theme));
                    }
                    else if (series is SurfaceMeshSeries3D)
                    {
                        ((SurfaceMeshSeries3D)series).SetCurrentValue(SurfaceSeries3DBase.ContourPaletteProperty, CreateThemePalette(theme));
                    }
                    else if (series is WaterfallSeries3D)
                    {
                        ((WaterfallSeries3D)series).SetCurrentValue(SurfaceSeries3DBase.ContourPaletteProperty, CreateThemePalette(theme));
                    }
                }

                var polygons = view3D.Polygons;
                // 3D polygons, and the rectangles below, set their material's diffuse color to the
                // raw entry at AlphaLevel, passed through ToCurrentPlat. Each list regenerates its
                // colors and restarts at colors[0].
                colors = GetThemeColors(theme, polygons.Count, seriesBaseColor);
                for (int index = 0; index < polygons.Count; index++)
                {
                    polygons[index].m_material.SetCurrentValue(View3DTypes.Material3D.DiffuseColorProperty, ExtensionsClass.ToCurrentPlat(ColorWithAlpha((Color)colors[index], alphaLevel)));
                }

                var rectangles = view3D.Rectangles;
                colors = GetThemeColors(theme, rectangles.Count, seriesBaseColor);
                for (int index = 0; index < rectangles.Count; index++)
                {
                    rectangles[index].m_rectangleFill.m_material.SetCurrentValue(View3DTypes.Material3D.DiffuseColorProperty, ExtensionsClass.ToCurrentPlat(ColorWithAlpha((Color)colors[index], alphaLevel)));
                }

                // Both the 3D annotation list and m_legendBox3D are used without null checks, so
                // they must exist whenever m_view3D does.
                var annotations3D = view3D.m_listAnnotations;
                for (int index = 0; index < annotations3D.Count; index++)
                {
                    annotations3D[index].m_lineStyleBorder.SetCurrentValue(LineStyle.ColorProperty, ColorRDConversion.ToMediaColor(annotationBorderColor));
                    annotations3D[index].m_lineStyleArrow.SetCurrentValue(LineStyle.ColorProperty, ColorRDConversion.ToMediaColor(annotationArrowColor));
                    annotations3D[index].m_fill.SetCurrentValue(Fill.ColorProperty, ColorRDConversion.ToMediaColor(annotationFillColor));
                    annotations3D[index].m_fill.SetCurrentValue(Fill.GradientColorProperty, ColorRDConversion.ToMediaColor(annotationFillGradientColor));
                    annotations3D[index].m_textStyle.SetCurrentValue(AnnotationTextStyle.ColorProperty, ColorRDConversion.ToMediaColor(annotationTextColor));
                }

                // The 3D legend receives the full shared legend color set, including category,
                // value label and units colors.
                view3D.m_legendBox3D.m_fill.SetCurrentValue(Fill.ColorProperty, ColorRDConversion.ToMediaColor(legendFillColor));
                view3D.m_legendBox3D.m_fill.SetCurrentValue(Fill.GradientColorProperty, ColorRDConversion.ToMediaColor(legendFillGradientColor));
                view3D.m_legendBox3D.SetCurrentValue(LegendBoxBase.BorderColorProperty, ColorRDConversion.ToMediaColor(legendBorderColor));
                view3D.m_legendBox3D.SetCurrentValue(View3DTypes.LegendBox3D.CategoryColorProperty, ColorRDConversion.ToMediaColor(legendCategoryColor));
                view3D.m_legendBox3D.SetCurrentValue(LegendBoxBase.SeriesTitleColorProperty, ColorRDConversion.ToMediaColor(legendTextColor));
                view3D.m_legendBox3D.SetCurrentValue(LegendBoxBase.CheckBoxColorProperty, ColorRDConversion.ToMediaColor(legendCheckBoxColor));
                view3D.m_legendBox3D.SetCurrentValue(LegendBoxBase.CheckMarkColorProperty, ColorRDConversion.ToMediaColor(legendCheckMarkColor));
                view3D.m_legendBox3D.m_shadow.SetCurrentValue(Shadow.ColorProperty, ColorRDConversion.ToMediaColor(legendShadowColor));
                view3D.m_legendBox3D.SetCurrentValue(LegendBoxBase.ValueLabelColorProperty, ColorRDConversion.ToMediaColor(legendValueLabelColor));
                view3D.m_legendBox3D.SetCurrentValue(LegendBoxBase.UnitsColorProperty, ColorRDConversion.ToMediaColor(legendUnitsColor));
            }

            if (m_viewPolar != null)
            {
                var viewPolar = m_viewPolar;
                // The polar view reuses the shared graph background and zoom rectangle colors. Its
                // zoom options come from a getter and are checked for null.
                if (viewPolar.m_fillGraph != null)
                {
                    viewPolar.m_fillGraph.SetCurrentValue(Fill.ColorProperty, ColorRDConversion.ToMediaColor(graphBackgroundColor));
                    viewPolar.m_fillGraph.SetCurrentValue(Fill.GradientColorProperty, ColorRDConversion.ToMediaColor(graphBackgroundGradientColor));
                }
                var zoomPanOptions = viewPolar.GetZoomPanOptions();
                if (zoomPanOptions != null)
                {
                    zoomPanOptions.m_zoomRectLine.SetCurrentValue(LineStyle.ColorProperty, ColorRDConversion.ToMediaColor(zoomRectLineColor));
                    zoomPanOptions.m_zoomOutRectLine.SetCurrentValue(LineStyle.ColorProperty, ColorRDConversion.ToMediaColor(zoomOutRectLineColor));
                    zoomPanOptions.m_zoomRectFill.SetCurrentValue(Fill.ColorProperty, ColorRDConversion.ToMediaColor(zoomRectFillColor));
                    zoomPanOptions.m_zoomOutRectFill.SetCurrentValue(Fill.ColorProperty, ColorRDConversion.ToMediaColor(zoomOutRectFillColor));
                }

                var areaSeries = viewPolar.m_listAreaSeriesPolar;
                var polarLineSeries = viewPolar.m_listPolarLineSeries;
                // The area list and the line list are fetched together, but each gets its own
                // array. Area series 0 and line series 0 therefore both take the entry at position
                // 0.
                colors = GetThemeColors(theme, areaSeries.Count, seriesBaseColor);
                for (int index = 0; index < areaSeries.Count; index++)
                {
                    // An area series' fill is the raw entry at AlphaLevel, and its outline is the
                    // entry blended toward white by GradientStrength.
                    areaSeries[index].SetCurrentValue(AreaSeriesPolar.FillColorProperty, ExtensionsClass.ToCurrentPlat(ColorWithAlpha((Color)colors[index], alphaLevel)));
                    areaSeries[index].m_lineStyle.SetCurrentValue(LineStyle.ColorProperty, ColorRDConversion.ToMediaColor(colors[index].BlendWith(ColorRD.White, gradientStrength)));
                }

                colors = GetThemeColors(theme, polarLineSeries.Count, seriesBaseColor);
                for (int index = 0; index < polarLineSeries.Count; index++)
                {
                    polarLineSeries[index].m_lineStyle.SetCurrentValue(LineStyle.ColorProperty, ColorRDConversion.ToMediaColor(colors[index]));
                    polarLineSeries[index].m_pointStyle.SetCurrentValue(PointShapeStyleBase<Shape>.Color1Property, ColorRDConversion.ToMediaColor(colors[index].BlendWith(ColorRD.White, gradientStrength)));
                    // Polar line series take their palette through
                    // SeriesBaseRound.PaletteProperty, one fresh copy per series.
                    polarLineSeries[index].SetCurrentValue(SeriesBaseRound.PaletteProperty, CreateThemePalette(theme));
                }

                var polarEventMarkers = viewPolar.m_listEventMarkers;
                // This array is generated even when MultiColorSeries is off. In that case it goes
                // unused and every marker takes MarkerSingleColor.
                colors = GetThemeColors(theme, polarEventMarkers.Count, seriesBaseColor);
                for (int index = 0; index < polarEventMarkers.Count; index++)
                {
                    if (theme.MultiColorSeries)
                    {
                        polarEventMarkers[index].m_symbol.SetCurrentValue(PointShapeStyleBase<Shape>.Color1Property, ColorRDConversion.ToMediaColor(colors[index]));
                    }
                    else
                    {
                        polarEventMarkers[index].m_symbol.SetCurrentValue(PointShapeStyleBase<Shape>.Color1Property, ColorRDConversion.ToMediaColor(markerColor));
                    }
                }

                var sectors = viewPolar.m_listSectors;
                colors = GetThemeColors(theme, sectors.Count, seriesBaseColor);
                for (int index = 0; index < sectors.Count; index++)
                {
                    // With MultiColorSeries on, each sector gets its own entry at AlphaLevel. With
                    // it off, every sector uses theme.SectorSingleColor at AlphaLevel.
                    if (theme.MultiColorSeries)
                    {
                        sectors[index].m_fill.SetCurrentValue(Fill.ColorProperty, ColorWithAlpha((Color)colors[index], alphaLevel));
                    }
                    else
                    {
                        sectors[index].m_fill.SetCurrentValue(Fill.ColorProperty, ColorWithAlpha((Color)sectorColor, alphaLevel));
                    }
                }

                // Polar annotations are iterated without a null check on the list and get the
                // shared annotation colors.
                for (int index = 0; index < viewPolar.m_listAnnotations.Count; index++)
                {
                    var annotation = viewPolar.m_listAnnotations[index];
                    annotation.m_lineStyleBorder.SetCurrentValue(LineStyle.ColorProperty, ColorRDConversion.ToMediaColor(annotationBorderColor));
                    annotation.m_lineStyleArrow.SetCurrentValue(LineStyle.ColorProperty, ColorRDConversion.ToMediaColor(annotationArrowColor));
                    annotation.m_fill.SetCurrentValue(Fill.ColorProperty, ColorRDConversion.ToMediaColor(annotationFillColor));
                    annotation.m_fill.SetCurrentValue(Fill.GradientColorProperty, ColorRDConversion.ToMediaColor(annotationFillGradientColor));
                    annotation.m_textStyle.SetCurrentValue(AnnotationTextStyle.ColorProperty, ColorRDConversion.ToMediaColor(annotationTextColor));
                }

                colors = GetThemeColors(theme, viewPolar.Axes.Count, seriesBaseColor);
                // This loop is bounded by colors.Length rather than Axes.Count, so it depends on
                // the generated array having exactly one entry per polar axis.
                for (int index = 0; index < colors.Length; index++)
                {
                    ColorRD lineColor = axisColor;
                    ColorRD textColor = labelColor;
                    ColorRD tickColor = axisColor;
                    GetThemeAxisColors(theme, colors[index], zoomRectColor, ref lineColor, ref textColor, ref tickColor);
                    var axis = viewPolar.Axes[index];
                    axis.SetCurrentValue(AxisRoundBase.AxisColorProperty, ColorRDConversion.ToMediaColor(lineColor));
                    // Polar axes also color the angular grid and the units title. Both the major
                    // and minor grid set their label color to textColor as well as their line
                    // color.
                    axis.m_gridOptionsAngular.SetCurrentValue(GridOptionsRound.LabelsColorProperty, ColorRDConversion.ToMediaColor(textColor));
                    axis.m_gridOptionsAngular.SetCurrentValue(GridOptions.ColorProperty, ColorRDConversion.ToMediaColor(ColorRDWithAlpha(tickColor, majorGridAlpha)));
                    axis.m_title.SetCurrentValue(TitleBase.ColorProperty, ColorRDConversion.ToMediaColor(lineColor));
                    axis.m_scaleNib.SetCurrentValue(AxisDragNib.ColorProperty, ColorRDConversion.ToMediaColor(lineColor.BlendWith(ColorRD.White, 30d)));
                    axis.m_units.SetCurrentValue(TitleBase.ColorProperty, ColorRDConversion.ToMediaColor(lineColor));
                    axis.m_majorTickStyle.SetCurrentValue(AxisTickStyle.ColorProperty, ColorRDConversion.ToMediaColor(ColorRDWithAlpha(tickColor, majorTickAlpha)));
                    axis.m_minorTickStyle.SetCurrentValue(AxisTickStyle.ColorProperty, ColorRDConversion.ToMediaColor(ColorRDWithAlpha(tickColor, minorTickAlpha)));
                    axis.m_majorGrid.SetCurrentValue(GridOptionsRound.LabelsColorProperty, ColorRDConversion.ToMediaColor(textColor));
                    axis.m_minorGrid.SetCurrentValue(GridOptionsRound.LabelsColorProperty, ColorRDConversion.ToMediaColor(textColor));
                    axis.m_majorGrid.SetCurrentValue(GridOptions.ColorProperty, ColorRDConversion.ToMediaColor(ColorRDWithAlpha(tickColor, majorGridAlpha)));
                    axis.m_minorGrid.SetCurrentValue(GridOptions.ColorProperty, ColorRDConversion.ToMediaColor(ColorRDWithAlpha(tickColor, minorGridAlpha)));
                }

                if (viewPolar.m_legendBox != null)
                {
                    var legendBox = viewPolar.m_legendBox;
                    legendBox.m_fill.SetCurrentValue(Fill.ColorProperty, ColorRDConversion.ToMediaColor(legendFillColor));
                    legendBox.m_fill.SetCurrentValue(Fill.GradientColorProperty, ColorRDConversion.ToMediaColor(legendFillGradientColor));
                    legendBox.SetCurrentValue(LegendBoxBase.BorderColorProperty, ColorRDConversion.ToMediaColor(legendBorderColor));
                    legendBox.SetCurrentValue(ViewPolarTypes.LegendBoxPolar.CategoryColorProperty, ColorRDConversion.ToMediaColor(legendCategoryColor));
                    // In the polar legend, series titles take legendValueLabelColor rather than
                    // legendTextColor, so ForceLabelsWhite does not reach them here.
                    legendBox.SetCurrentValue(LegendBoxBase.SeriesTitleColorProperty, ColorRDConversion.ToMediaColor(legendValueLabelColor));
                    legendBox.SetCurrentValue(LegendBoxBase.CheckBoxColorProperty, ColorRDConversion.ToMediaColor(legendCheckBoxColor));
                    legendBox.SetCurrentValue(LegendBoxBase.CheckMarkColorProperty, ColorRDConversion.ToMediaColor(legendCheckMarkColor));
                    legendBox.m_shadow.SetCurrentValue(Shadow.ColorProperty, ColorRDConversion.ToMediaColor(legendShadowColor));
                    legendBox.SetCurrentValue(LegendBoxBase.ValueLabelColorProperty, ColorRDConversion.ToMediaColor(legendValueLabelColor));
                    legendBox.SetCurrentValue(LegendBoxBase.UnitsColorProperty, ColorRDConversion.ToMediaColor(legendUnitsColor));
                }
            }

            if (m_viewSmith != null)
            {
                var viewSmith = m_viewSmith;
                if (viewSmith.m_fillGraph != null)
                {
                    viewSmith.m_fillGraph.SetCurrentValue(Fill.ColorProperty, ColorRDConversion.ToMediaColor(graphBackgroundColor));
                    viewSmith.m_fillGraph.SetCurrentValue(Fill.GradientColorProperty, ColorRDConversion.ToMediaColor(graphBackgroundGradientColor));
                }
                // The Smith view reuses the same zoom rectangle colors, again through a getter
                // that is null-checked.
                var zoomPanOptions = viewSmith.GetZoomPanOptions();
                if (zoomPanOptions != null)
                {
                    zoomPanOptions.m_zoomRectLine.SetCurrentValue(LineStyle.ColorProperty, ColorRDConversion.ToMediaColor(zoomRectLineColor));
                    zoomPanOptions.m_zoomOutRectLine.SetCurrentValue(LineStyle.ColorProperty, ColorRDConversion.ToMediaColor(zoomOutRectLineColor));
                    zoomPanOptions.m_zoomRectFill.SetCurrentValue(Fill.ColorProperty, ColorRDConversion.ToMediaColor(zoomRectFillColor));
                    zoomPanOptions.m_zoomOutRectFill.SetCurrentValue(Fill.ColorProperty, ColorRDConversion.ToMediaColor(zoomOutRectFillColor));
                }

                // Smith annotations are iterated without a null check on the list.
                for (int index = 0; index < viewSmith.m_listAnnotations.Count; index++)
                {
                    var annotation = viewSmith.m_listAnnotations[index];
                    annotation.m_lineStyleBorder.SetCurrentValue(LineStyle.ColorProperty, ColorRDConversion.ToMediaColor(annotationBorderColor));
                    annotation.m_lineStyleArrow.SetCurrentValue(LineStyle.ColorProperty, ColorRDConversion.ToMediaColor(annotationArrowColor));
                    annotation.m_fill.SetCurrentValue(Fill.ColorProperty, ColorRDConversion.ToMediaColor(annotationFillColor));
                    annotation.m_fill.SetCurrentValue(Fill.GradientColorProperty, ColorRDConversion.ToMediaColor(annotationFillGradientColor));
                    annotation.m_textStyle.SetCurrentValue(AnnotationTextStyle.ColorProperty, ColorRDConversion.ToMediaColor(annotationTextColor));
                }

                var roundItems = viewSmith.GetAllRoundSeries();
                colors = GetThemeColors(theme, roundItems.Count, seriesBaseColor);
                for (int index = 0; index < roundItems.Count; index++)
                {
                    // Items that are not SeriesBaseRound are skipped but still occupy their index,
                    // so each round series keeps the entry of its own position. Point shapes use a
                    // fixed 20 blend toward white instead of GradientStrength.
                    SeriesBaseRound series = roundItems[index] as SeriesBaseRound;
                    if (series != null)
                    {
                        series.m_lineStyle.SetCurrentValue(LineStyle.ColorProperty, ColorRDConversion.ToMediaColor(colors[index]));
                        series.m_pointStyle.SetCurrentValue(PointShapeStyleBase<Shape>.Color1Property, ColorRDConversion.ToMediaColor(colors[index].BlendWith(ColorRD.White, 20d)));
                    }
                }

                var smithEventMarkers = viewSmith.m_listEventMarkers;
                // Smith event markers always take colors by position; MultiColorSeries and
                // MarkerSingleColor play no part here.
                colors = GetThemeColors(theme, smithEventMarkers.Count, seriesBaseColor);
                for (int index = 0; index < smithEventMarkers.Count; index++)
                {
                    smithEventMarkers[index].m_symbol.SetCurrentValue(PointShapeStyleBase<Shape>.Color1Property, ColorRDConversion.ToMediaColor(colors[index]));
                }

                // The single Smith axis asks for a one-entry array and uses colors[0] when
                // MultiColorAxis is on. Its real, imaginary and angular grids all use the major
                // grid alpha, and the angular ticks use the major tick alpha.
                colors = GetThemeColors(theme, 1, seriesBaseColor);
                ColorRD smithLineColor = axisColor;
                ColorRD smithTextColor = labelColor;
                ColorRD smithTickColor = axisColor;
                GetThemeAxisColors(theme, colors[0], zoomRectColor, ref smithLineColor, ref smithTextColor, ref smithTickColor);
                var smithAxis = viewSmith.m_Axis;
                smithAxis.m_GridOptionsReal.SetCurrentValue(GridOptions.ColorProperty, ColorRDConversion.ToMediaColor(ColorRDWithAlpha(smithTickColor, majorGridAlpha)));
                smithAxis.m_gridOptionsAngular.SetCurrentValue(GridOptions.ColorProperty, ColorRDConversion.ToMediaColor(ColorRDWithAlpha(smithTickColor, majorGridAlpha)));
                smithAxis.m_gridOptionsAngular.SetCurrentValue(GridOptionsRound.LabelsColorProperty, ColorRDConversion.ToMediaColor(smithTextColor));
                smithAxis.m_AngularTickStyle.SetCurrentValue(AxisTickStyle.ColorProperty, ColorRDConversion.ToMediaColor(ColorRDWithAlpha(smithTickColor, majorTickAlpha)));
                smithAxis.m_GridOptionsReal.SetCurrentValue(GridOptionsRound.LabelsColorProperty, ColorRDConversion.ToMediaColor(smithTextColor));
                smithAxis.m_GridOptionsImg.SetCurrentValue(GridOptionsRound.LabelsColorProperty, ColorRDConversion.ToMediaColor(smithTextColor));
                smithAxis.m_GridOptionsImg.SetCurrentValue(GridOptions.ColorProperty, ColorRDConversion.ToMediaColor(ColorRDWithAlpha(smithTickColor, majorGridAlpha)));
                smithAxis.m_units.SetCurrentValue(TitleBase.ColorProperty, ColorRDConversion.ToMediaColor(smithLineColor));
                smithAxis.SetCurrentValue(AxisRoundBase.AxisColorProperty, ColorRDConversion.ToMediaColor(smithLineColor));

                // The Smith legend sets no category color, and its series titles take
                // legendValueLabelColor.
                if (viewSmith.m_legendBox != null)
                {
                    var legendBox = viewSmith.m_legendBox;
                    legendBox.m_fill.SetCurrentValue(Fill.ColorProperty, ColorRDConversion.ToMediaColor(legendFillColor));
                    legendBox.m_fill.SetCurrentValue(Fill.GradientColorProperty, ColorRDConversion.ToMediaColor(legendFillGradientColor));
                    legendBox.SetCurrentValue(LegendBoxBase.BorderColorProperty, ColorRDConversion.ToMediaColor(legendBorderColor));
                    legendBox.SetCurrentValue(LegendBoxBase.SeriesTitleColorProperty, ColorRDConversion.ToMediaColor(legendValueLabelColor));
                    legendBox.SetCurrentValue(LegendBoxBase.CheckBoxColorProperty, ColorRDConversion.ToMediaColor(legendCheckBoxColor));
                    legendBox.SetCurrentValue(LegendBoxBase.CheckMarkColorProperty, ColorRDConversion.ToMediaColor(legendCheckMarkColor));
                    legendBox.SetCurrentValue(LegendBoxBase.ValueLabelColorProperty, ColorRDConversion.ToMediaColor(legendValueLabelColor));
                    legendBox.SetCurrentValue(LegendBoxBase.UnitsColorProperty, ColorRDConversion.ToMediaColor(legendUnitsColor));
                    legendBox.m_shadow.SetCurrentValue(Shadow.ColorProperty, ColorRDConversion.ToMediaColor(legendShadowColor));
                }
            }

            if (m_viewPie3D != null)
            {
                var viewPie3D = m_viewPie3D;
                // Pie annotations get the shared annotation colors only when the list exists.
                if (viewPie3D.m_listAnnotations != null)
                {
                    foreach (var annotation in viewPie3D.m_listAnnotations)
                    {
                        annotation.m_lineStyleBorder.SetCurrentValue(LineStyle.ColorProperty, ColorRDConversion.ToMediaColor(annotationBorderColor));
                        annotation.m_lineStyleArrow.SetCurrentValue(LineStyle.ColorProperty, ColorRDConversion.ToMediaColor(annotationArrowColor));
                        annotation.m_fill.SetCurrentValue(Fill.ColorProperty, ColorRDConversion.ToMediaColor(annotationFillColor));
                        annotation.m_fill.SetCurrentValue(Fill.GradientColorProperty, ColorRDConversion.ToMediaColor(annotationFillGradientColor));
                        annotation.m_textStyle.SetCurrentValue(AnnotationTextStyle.ColorProperty, ColorRDConversion.ToMediaColor(annotationTextColor));
                    }
                }
                if (viewPie3D.m_listPieItems != null)
                {
                    colors = GetThemeColors(theme, viewPie3D.m_listPieItems.Count, seriesBaseColor);
                    for (int index = 0; index < viewPie3D.m_listPieItems.Count; index++)
                    {
                        // Pie slices take their entry at AlphaLevel whether or not
                        // MultiColorSeries is set.
                        viewPie3D.m_listPieItems[index].SetCurrentValue(ViewPie3DTypes.PieSlice.ColorProperty, ColorWithAlpha((Color)colors[index], alphaLevel));
                    }
                }
                if (viewPie3D.m_legendBox3DPie != null)
                {
                    var legendBox = viewPie3D.m_legendBox3DPie;
                    // The pie legend uses legendTextColor for series titles, the same as the XY
                    // and 3D legends.
                    legendBox.m_fill.SetCurrentValue(Fill.ColorProperty, ColorRDConversion.ToMediaColor(legendFillColor));
                    legendBox.m_fill.SetCurrentValue(Fill.GradientColorProperty, ColorRDConversion.ToMediaColor(legendFillGradientColor));
                    legendBox.SetCurrentValue(LegendBoxBase.BorderColorProperty, ColorRDConversion.ToMediaColor(legendBorderColor));
                    legendBox.SetCurrentValue(LegendBoxBase.SeriesTitleColorProperty, ColorRDConversion.ToMediaColor(legendTextColor));
                    legendBox.SetCurrentValue(LegendBoxBase.CheckBoxColorProperty, ColorRDConversion.ToMediaColor(legendCheckBoxColor));
                    legendBox.SetCurrentValue(LegendBoxBase.CheckMarkColorProperty, ColorRDConversion.ToMediaColor(legendCheckMarkColor));
                    legendBox.m_shadow.SetCurrentValue(Shadow.ColorProperty, ColorRDConversion.ToMediaColor(legendShadowColor));
                    legendBox.SetCurrentValue(LegendBoxBase.ValueLabelColorProperty, ColorRDConversion.ToMediaColor(legendValueLabelColor));
                    legendBox.SetCurrentValue(LegendBoxBase.UnitsColorProperty, ColorRDConversion.ToMediaColor(legendUnitsColor));
                }
            }

            // Both scroll bar lists are iterated without a null check. Every horizontal and
            // vertical bar receives the identical derived colors for background, border, buttons,
            // symbols and thumb.
            foreach (HorizontalScrollBar scrollBar in m_listHorizontalScrollBars)
            {
                scrollBar.m_backgroundFill.SetCurrentValue(Fill.ColorProperty, ColorRDConversion.ToMediaColor(scrollBackgroundColor));
                scrollBar.m_backgroundFill.SetCurrentValue(Fill.GradientColorProperty, ColorRDConversion.ToMediaColor(scrollBackgroundGradientColor));
                scrollBar.m_border.SetCurrentValue(Border.Color1Property, ColorRDConversion.ToMediaColor(scrollBorderColor1));
                scrollBar.m_border.SetCurrentValue(Border.Color2Property, ColorRDConversion.ToMediaColor(scrollBorderColor2));
                scrollBar.m_buttonOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<Shape>.BorderColorProperty, ColorRDConversion.ToMediaColor(buttonBorderColor));
                scrollBar.m_buttonOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<Shape>.Color1Property, ColorRDConversion.ToMediaColor(buttonColor1));
                scrollBar.m_buttonOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<Shape>.Color2Property, ColorRDConversion.ToMediaColor(buttonColor2));
                scrollBar.m_buttonOptions.m_symbol.SetCurrentValue(PointShapeStyleBase<Shape>.Color1Property, ColorRDConversion.ToMediaColor(symbolColor1));
                scrollBar.m_buttonOptions.m_symbol.SetCurrentValue(PointShapeStyleBase<Shape>.Color2Property, ColorRDConversion.ToMediaColor(symbolColor2));
                scrollBar.m_buttonOptions.m_symbol.SetCurrentValue(PointShapeStyleBase<Shape>.BorderColorProperty, ColorRDConversion.ToMediaColor(symbolBorderColor));
                scrollBar.m_scrollThumbOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<Shape>.BorderColorProperty, ColorRDConversion.ToMediaColor(thumbBorderColor));
                scrollBar.m_scrollThumbOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<Shape>.Color1Property, ColorRDConversion.ToMediaColor(thumbColor1));
                scrollBar.m_scrollThumbOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<Shape>.Color2Property, ColorRDConversion.ToMediaColor(thumbColor2));
            }

            foreach (VerticalScrollBar scrollBar in m_listVerticalScrollBars)
            {
                scrollBar.m_backgroundFill.SetCurrentValue(Fill.ColorProperty, ColorRDConversion.ToMediaColor(scrollBackgroundColor));
                scrollBar.m_backgroundFill.SetCurrentValue(Fill.GradientColorProperty, ColorRDConversion.ToMediaColor(scrollBackgroundGradientColor));
                scrollBar.m_border.SetCurrentValue(Border.Color1Property, ColorRDConversion.ToMediaColor(scrollBorderColor1));
                scrollBar.m_border.SetCurrentValue(Border.Color2Property, ColorRDConversion.ToMediaColor(scrollBorderColor2));
                scrollBar.m_buttonOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<Shape>.BorderColorProperty, ColorRDConversion.ToMediaColor(buttonBorderColor));
                scrollBar.m_buttonOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<Shape>.Color1Property, ColorRDConversion.ToMediaColor(buttonColor1));
                scrollBar.m_buttonOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<Shape>.Color2Property, ColorRDConversion.ToMediaColor(buttonColor2));
                scrollBar.m_buttonOptions.m_symbol.SetCurrentValue(PointShapeStyleBase<Shape>.Color1Property, ColorRDConversion.ToMediaColor(symbolColor1));
                scrollBar.m_buttonOptions.m_symbol.SetCurrentValue(PointShapeStyleBase<Shape>.Color2Property, ColorRDConversion.ToMediaColor(symbolColor2));
                scrollBar.m_buttonOptions.m_symbol.SetCurrentValue(PointShapeStyleBase<Shape>.BorderColorProperty, ColorRDConversion.ToMediaColor(symbolBorderColor));
                scrollBar.m_scrollThumbOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<Shape>.BorderColorProperty, ColorRDConversion.ToMediaColor(thumbBorderColor));
                scrollBar.m_scrollThumbOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<Shape>.Color1Property, ColorRDConversion.ToMediaColor(thumbColor1));
                scrollBar.m_scrollThumbOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<Shape>.Color2Property, ColorRDConversion.ToMediaColor(thumbColor2));
            }

            // Because this assignment comes last, any exception thrown while recoloring leaves
            // m_colorTheme at its earlier value.
            m_colorTheme = theme.ColorTheme;
        }
    }
}

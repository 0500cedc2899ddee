/*
 * Recolours the whole chart from one ThemeBasics object in a single pass of ApplyThemeBasics. The
 * method first derives a set of local colours from the theme: text, annotation, zoom-rectangle,
 * scroll-bar and legend-table shades, plus fixed alpha levels for ticks and grids. It then walks
 * whichever of the XY, 3D, polar, Smith and 3D pie views are present, and finally both scroll-bar
 * lists. Per-item colours come from one shared array that is rebuilt for each group of series,
 * axes or markers and sized to that group's count. Most writes go through ChartTools helpers that
 * receive a render-side field and its UI-side counterpart by reference.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting.Annotations;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.EventMarkers;
using ElvaRo.WPF.Charting.Series3D;
using ElvaRo.WPF.Charting.SeriesPolar;
using ElvaRo.WPF.Charting.SeriesRound;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Views.View3D;
using ElvaRo.WPF.Charting.Views.ViewPie3D;
using ElvaRo.WPF.Charting.Views.ViewPolar;
using ElvaRo.WPF.Charting.Views.ViewRound;
using ElvaRo.WPF.Charting.Views.ViewSmith;
using ElvaRo.WPF.Charting.Views.ViewXY;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ElvaRo.WPF.Charting {
    
    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, System.IDisposable {

        /// <summary>
        /// The theme must not be null, because its properties are read at once with no check. No
        /// view has to exist: each view block is skipped when its field is null. The title, the
        /// chart background and both scroll-bar lists are written on every call, so those members
        /// must be set up first. The locals built above the first assignment are read only inside
        /// this method and are shared by all the view blocks, so one change to a derived colour
        /// reaches every view.
        /// </summary>
        private void ApplyThemeBasics(ThemeBasics theme) {
            // Converted with ToCurrentPlat before the cast. The result is used in two places. It
            // is the second input when the base colour rect is built. In every MultiColorAxis
            // branch it is also the target that each axis colour is blended toward with 50.
            ColorRD zoomRect = (ColorRD) ExtensionsClass.ToCurrentPlat(theme.ZoomRectcolor);
            // Target colour for the "towards col2Gradient by grStrength" blends. These give XY
            // point styles, freeform event markers, polygon gradients and band fills. Fills and
            // lines elsewhere blend toward fixed white or black instead.
            ColorRD col2Gradient = (ColorRD) theme.ColorToGradient;
            // Starts null and is reassigned before each group reads it. The array is overwritten
            // per group and indexed by position in that group, so a value taken from it is only
            // valid until the next group regenerates it.
            ColorRD[] alphad = null;
            // Alpha applied with ColorWithAlpha to the area-type fills: XY polygon and high/low
            // fills, 3D polygons and rectangles, polar area fills and sectors, and pie slices.
            // Line, axis and legend colours ignore it.
            int alpha = theme.AlphaLevel;
            ColorRD axisLabelsColor = (ColorRD) theme.AxisLabelColor;
            ColorRD chartTitleColor = (ColorRD) theme.ChartTitleColor;
            ColorRD legendTextColor = (ColorRD) theme.LegendTextColor;
            // Single marker colour. It is used for XY chart event marker symbols and polar event
            // marker symbols when MultiColorSeries is off. The white override below does not
            // affect it.
            ColorRD pointColor = (ColorRD) theme.MarkerSingleColor;
            // Seed for CreateGradientThemeColors in every branch where CustomPaletteStepsChanged
            // is false. It is built from MasterHueDeg, ColorSaturation and ColorStrength with a
            // last argument of 1, then passed through CalcGradient with the zoom-rectangle colour
            // and 20. Changing this line shifts the per-series colours of every view at once.
            ColorRD rect = (ColorRD) ChartTools.CalcGradient(ChartTools.ColorHSVA(theme.MasterHueDeg, theme.ColorSaturation, theme.ColorStrength, 1), (Color) zoomRect, 20);
            ColorRD axisTitleColor0 = (ColorRD) theme.AxisTitleColor;
            // The override must come after the four reads above, because it replaces their values.
            // It also matters later: in each MultiColorAxis branch a forced-white axis title
            // colour is kept instead of taking the per-axis colour.
            if (theme.ForceLabelsWhite) {
                axisLabelsColor = (ColorRD) ColorRGBA(255, 255, 255, 1);
                legendTextColor = (ColorRD) ColorRGBA(255, 255, 255, 1);
                chartTitleColor = (ColorRD) ColorRGBA(255, 255, 255, 1);
                axisTitleColor0 = (ColorRD) ColorRGBA(255, 255, 255, 1);
            }
            // Default colour for axis lines, titles, ticks and grids whenever MultiColorAxis is
            // off.
            ColorRD col1 = (ColorRD)theme.AxisColor;
            // Second argument to CalculateGradient for most series colour blends. The Smith point
            // style is the exception: it uses a fixed 20.
            double grStrength = theme.GradientStrength;
            ColorRD backColor = (ColorRD) theme.BackgroundColor;
            ColorRD bgClrGrad = (ColorRD) theme.BackgroundGradientColor;
            ColorRD colorViewBackgroundColor = (ColorRD) theme.GraphBackgroundColor;
            ColorRD colorViewBackgroundGradientColor = (ColorRD) theme.GraphBackgroundGradientColor;
            ColorRD colorViewBorderColor = (ColorRD) theme.BorderColor;
            // The four alpha levels halve step by step through integer division. Major ticks get
            // 160, minor ticks 160/2 = 80, major grid lines copy 80, and minor grid lines get 80/2
            // = 40. Changing 160 rescales all four together for every view's axes.
            int alphaMajorTicks = 160;
            int alphaMinorTicks = alphaMajorTicks / 2;
            int alphaMajorGrid = alphaMinorTicks;
            int alphaMinorGrid = alphaMajorGrid / 2;
            // Despite its name, this is read only as the border line colour in each annotation
            // loop (XY, 3D, polar, Smith and pie). It is AnnotationBorderColor unchanged.
            ColorRD colorViewMajorGrid = (ColorRD) theme.AnnotationBorderColor;
            // Read only as the annotation arrow line colour: the same base colour with alpha 150.
            ColorRD colorViewMinorGrid = (ColorRD) ColorWithAlpha(theme.AnnotationBorderColor, 150);
            // Alpha is reduced by 30 and clamped at zero. For example, A = 255 gives 225, while A
            // = 30 or A = 20 gives 0, because the test is strictly greater than zero. The result
            // becomes the main annotation fill colour.
            ColorRD colorAnnotationBorderColor = (ColorRD) ColorWithAlpha(theme.AnnotationBorderColor, theme.AnnotationBorderColor.A - 30 > 0 ? theme.AnnotationBorderColor.A - 30 : 0);
            // Annotation fill gradient colour: AnnotationBorderColor with alpha 150.
            ColorRD colorAnnotationBackgroundColor = (ColorRD) ColorWithAlpha(theme.AnnotationBorderColor, 150);
            ColorRD colorAnnotationTextColor = (ColorRD) theme.AnnotationTextColor;
            // Zoom-in and zoom-out rectangles share the same colours: lines at alpha 150, fills at
            // alpha 50. The XY, polar and Smith zoom options all read these four locals.
            ColorRD colorZoomRectLineColor = (ColorRD) ColorWithAlpha(theme.ZoomRectcolor, 150);
            ColorRD colorZoomOutRectLineColor = (ColorRD) ColorWithAlpha(theme.ZoomRectcolor, 150);
            ColorRD colorZoomRectFillColor = (ColorRD) ColorWithAlpha(theme.ZoomRectcolor, 50);
            ColorRD colorZoomOutRectFillColor = (ColorRD) ColorWithAlpha(theme.ZoomRectcolor, 50);
            // These locals are read only by the two scroll-bar loops at the end. The first one
            // fills the scroll-bar background, the next two give the background gradient and the
            // first border colour, and nibFillColors0 gives the second border colour.
            ColorRD allAxisBorderColor = (ColorRD) ColorWithAlpha(theme.ScrollBarBackgroundFillColor, 150);
            ColorRD tickFillColors0 = (ColorRD) ColorWithAlpha(theme.ScrollBarBackgroundFillColor, 100);
            ColorRD tickLineColors0 = (ColorRD) ColorWithAlpha(theme.ScrollBarBackgroundFillColor, 255);
            ColorRD nibFillColors0 = (ColorRD) ColorWithAlpha(theme.ScrollBarBackgroundFillColor, 200);
            // Front-fill colours for the scroll-bar buttons. The value at 240 is the button shape
            // border, and the one below gives shape colour 1. The value at 100 is shape colour 2.
            ColorRD negativeTickFillColors0 = (ColorRD) ColorWithAlpha(theme.ScrollBarFrontFillColor, 240);
            ColorRD negativeTickLineColors0 = (ColorRD) ColorWithAlpha(theme.ScrollBarFrontFillColor, WM_DISPLAYCHANGE);
            ColorRD negativeTickShadowColors0 = (ColorRD) ColorWithAlpha(theme.ScrollBarFrontFillColor, 100);
            // Button symbol colours, taken from the background fill colour. The value at 230 is
            // the symbol border, 180 is symbol colour 1 and 175 is symbol colour 2.
            ColorRD nibGripMarkerColors0 = (ColorRD) ColorWithAlpha(theme.ScrollBarBackgroundFillColor, 230);
            ColorRD nibBorderColor = (ColorRD) ColorWithAlpha(theme.ScrollBarBackgroundFillColor, 180);
            ColorRD nibFillColor = (ColorRD) ColorWithAlpha(theme.ScrollBarBackgroundFillColor, 175);
            // Scroll-thumb colours from the front fill colour. The value at 255 is the thumb
            // border, 80 is colour 1 and 150 is colour 2.
            ColorRD scrollBarNibGripMarkerDarkColor = (ColorRD) ColorWithAlpha(theme.ScrollBarFrontFillColor, 255);
            ColorRD scrollBarNibGripMarkerColor = (ColorRD) ColorWithAlpha(theme.ScrollBarFrontFillColor, 80);
            ColorRD scrollBarNibGripMarkerLightColor = (ColorRD) ColorWithAlpha(theme.ScrollBarFrontFillColor, 150);
            // Sector fill colour used for every polar sector, with the theme alpha, when
            // MultiColorSeries is off.
            ColorRD colorPolarSectorColor = (ColorRD) theme.SectorSingleColor;
            // The legend-box colours below are used for every legend: XY, 3D, polar, Smith and
            // pie. Most are LegendFillColor run through CalculateGradient toward white (80, 40,
            // 40, 60, 80) or toward black (100). This first one is LegendFillColor unchanged and
            // becomes the legend fill.
            ColorRD colorDataCursorResultTableFirstColumnFill = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(theme.LegendFillColor);
            // The only legend colour taken from LegendFillGradientColor. It is blended toward
            // black by the theme's GradientStrength and becomes the legend fill gradient.
            ColorRD colorDataCursorResultTableFirstColumnFillGrad = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(theme.LegendFillGradientColor).CalculateGradient(ColorRD.Black, theme.GradientStrength);
            // Legend border colour.
            ColorRD colorDataCursorResultTableSecondColumnFill = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(theme.LegendFillColor).CalculateGradient(ColorRD.White, 80);
            // Legend category colour. The pie legend does not set a category colour.
            ColorRD colorDataCursorResultTableSecondColumnFillGrad = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(theme.LegendFillColor).CalculateGradient(ColorRD.White, 40);
            // Legend check-box colour, blended toward black with 100.
            ColorRD colorDataCursorResultTableSecondColumnCheckBoxFill = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(theme.LegendFillColor).CalculateGradient(ColorRD.Black, 100);
            // Check marks stay white whatever the theme is.
            ColorRD colorDataCursorResultTableSecondColumnCheckBoxCHeckMarkFill = ColorRD.White;
            // Legend shadow colour.
            ColorRD colorDataCursorResultTableThirdColumnFill = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(theme.LegendFillColor).CalculateGradient(ColorRD.White, 40);
            // Legend series-value text colour.
            ColorRD colorDataCursorResultTableThirdColumnFillGrad = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(theme.LegendFillColor).CalculateGradient(ColorRD.White, 60);
            // Legend units text colour.
            ColorRD colorDataCursorResultTableFourthColumnFill = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(theme.LegendFillColor).CalculateGradient(ColorRD.White, 80);

            // The title colour is written directly to the field, with no UI-side companion.
            m_title.m_color = chartTitleColor;
            // A value of zero means no dynamic image. Only the image is cleared in that case. The
            // bitmap layout and the fill style keep whatever values they had before.
            if (theme.DynamicBackgroundImage != 0) {
                m_fillBackground.m_bitmapFill.Image = GetDynamicBackgroundImage(theme.DynamicBackgroundImage);
                m_fillBackground.m_bitmapFill.m_enumLayout = theme.DynamicBackgroundLayout;
                m_fillBackground.m_enumStyle = theme.DynamicBackgroundFillStyle;
            }
            else {
                m_fillBackground.m_bitmapFill.Image = null;
            }
            // Written in both branches. The background gradient direction is fixed at 45 whatever
            // the theme says.
            m_fillBackground.m_color = backColor;
            m_fillBackground.m_colorGradient = bgClrGrad;
            m_fillBackground.m_dGradientDirection = 45;
            // The XY block recolours the plot area and zoom rectangles first. It then handles each
            // kind of series in turn, then markers, legends, annotations and finally the X and Y
            // axes.
            if (m_viewXY != null) {
                ViewXY viewXY = m_viewXY;
                // The graph fill is optional, but the margin border below is written without a
                // null check, so it must exist whenever the XY view does.
                if (viewXY.m_fillGraph != null) {
                    ChartTools.SetColorAndUpdateColorWPF(ref viewXY.m_fillGraph.m_color, colorViewBackgroundColor, ref viewXY.m_fillGraph.m_colorUI);
                    ChartTools.SetColorAndUpdateColorWPF(ref viewXY.m_fillGraph.m_colorGradient, colorViewBackgroundGradientColor, ref viewXY.m_fillGraph.m_colorGradientUI);
                }
                ChartTools.SetColorAndUpdateColorWPF(ref viewXY.m_tbMarginBorder.m_Color, colorViewBorderColor, ref viewXY.m_tbMarginBorder.m_ColorUI);
                // Each of the four zoom rectangle styles is checked for null on its own, so a
                // missing one is skipped without affecting the others.
                if (viewXY.m_zoomPanOptions != null) {
                    if (viewXY.m_zoomPanOptions.m_zoomRectLine != null) {
                        ChartTools.SetColorAndUpdateColorWPF(ref viewXY.m_zoomPanOptions.m_zoomRectLine.m_color, colorZoomRectLineColor, ref viewXY.m_zoomPanOptions.m_zoomRectLine.m_colorUI);
                    }
                    if (viewXY.m_zoomPanOptions.m_zoomRectFill != null) {
                        ChartTools.SetColorAndUpdateColorWPF(ref viewXY.m_zoomPanOptions.m_zoomRectFill.m_color, colorZoomRectFillColor, ref viewXY.m_zoomPanOptions.m_zoomRectFill.m_colorUI);
                    }
                    if (viewXY.m_zoomPanOptions.m_zoomOutRectLine != null) {
                        ChartTools.SetColorAndUpdateColorWPF(ref viewXY.m_zoomPanOptions.m_zoomOutRectLine.m_color, colorZoomOutRectLineColor, ref viewXY.m_zoomPanOptions.m_zoomOutRectLine.m_colorUI);
                    }
                    if (viewXY.m_zoomPanOptions.m_zoomOutRectFill != null) {
                        ChartTools.SetColorAndUpdateColorWPF(ref viewXY.m_zoomPanOptions.m_zoomOutRectFill.m_color, colorZoomOutRectFillColor, ref viewXY.m_zoomPanOptions.m_zoomOutRectFill.m_colorUI);
                    }
                }
                // Intensity series take only a palette. No colour array is built for them, and
                // alphad is still null at this point.
                IList<IntensitySeriesBase> allIntensitySeries = viewXY.GetAllIntensitySeries();
                for (int i = 0; i < allIntensitySeries.Count; i++) {
                    // A new palette is made for every series, so no two series hold the same
                    // palette object, and none of them holds the theme's CustomPalette object.
                    ValueRangePalette valueRangePalette2 = new ValueRangePalette();
                    // The list is cleared before the theme steps are added, so the palette ends up
                    // with only those steps in the theme's order, plus the theme's minimum value.
                    valueRangePalette2.m_listSteps.Clear();
                    valueRangePalette2.m_dMinValue = theme.CustomPalette.m_dMinValue;
                    for (int j = 0; j < theme.CustomPalette.m_listSteps.Count; j++) {
                        valueRangePalette2.m_listSteps.Add(CopyPaletteStep(theme.CustomPalette.m_listSteps[j]));
                    }
                    allIntensitySeries[i].m_palette = valueRangePalette2;
                }
                // CustomPaletteStepsChanged chooses the source for every colour array in this
                // method except the cursor and XY event-marker arrays. When it is true, colours
                // come from the theme palette; when false, they come from a gradient seeded with
                // rect. The array is indexed by position in the list, so reordering series
                // reorders their colours.
                IList<PointLineSeriesBase> allLineSeries = viewXY.GetAllLineSeries();
                if (theme.CustomPaletteStepsChanged) {
                    alphad = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(CreatePaletteThemeColors(theme, allLineSeries.Count));
                } else {
                    alphad = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(CreateGradientThemeColors(theme, allLineSeries.Count, rect));
                }
                // Each line series gets a palette copy, its line colour from alphad[i], and a
                // point colour blended toward col2Gradient by grStrength.
                for (int i = 0; i < allLineSeries.Count; i++) {
                    ValueRangePalette valueRangePalette3 = new ValueRangePalette();
                    valueRangePalette3.m_listSteps.Clear();
                    valueRangePalette3.m_dMinValue = theme.CustomPalette.MinValue;
                    for (int j = 0; j < theme.CustomPalette.Steps.Count; j++) {
                        valueRangePalette3.m_listSteps.Add(CopyPaletteStep(theme.CustomPalette.m_listSteps[j]));
                    }
                    allLineSeries[i].m_palette = valueRangePalette3;
                    // The line style takes a platform Color, so the ColorRD is cast here instead
                    // of going through a paired helper.
                    allLineSeries[i].m_lineStyle.SetColor((Color) alphad[i]);
                    ChartTools.SetColorAndUpdateColorWPF(ref allLineSeries[i].m_pointStyle.m_color1RD, alphad[i].CalculateGradient(col2Gradient, grStrength), ref allLineSeries[i].m_pointStyle.m_color1UI);
                    // Only freeform point-line series have error bars and series event markers
                    // recoloured. Both error bar axes are blended toward white by grStrength.
                    if (allLineSeries[i] is FreeformPointLineSeries) {
                        ChartTools.SetColorAndUpdateColorWPF(ref (allLineSeries[i] as FreeformPointLineSeries).m_errorBarSettings.m_colorX, alphad[i].CalculateGradient(ColorRD.White, grStrength), ref (allLineSeries[i] as FreeformPointLineSeries).m_errorBarSettings.m_colorXUI);
                        ChartTools.SetColorAndUpdateColorWPF(ref (allLineSeries[i] as FreeformPointLineSeries).m_errorBarSettings.m_colorY, alphad[i].CalculateGradient(ColorRD.White, grStrength), ref (allLineSeries[i] as FreeformPointLineSeries).m_errorBarSettings.m_colorYUI);
                        ChartTools.SetColorAndUpdateColorWPF(ref allLineSeries[i].m_pointStyle.m_color1RD, alphad[i].CalculateGradient(col2Gradient, grStrength), ref allLineSeries[i].m_pointStyle.m_color1UI);
                        // Each event marker symbol gets the series point colour at alpha 180 as
                        // its fill and at full strength as its border. Markers on other line
                        // series types keep their colours.
                        for (int j = 0; j < allLineSeries[i].m_listSeriesEventMarkers.Count; j++) {
                            ChartTools.SetColorAndUpdateColorWPF(ref allLineSeries[i].m_listSeriesEventMarkers[j].m_symbol.m_color1RD, (ColorRD)ColorWithAlpha((Color)alphad[i].CalculateGradient(col2Gradient, grStrength), 180), ref allLineSeries[i].m_listSeriesEventMarkers[j].m_symbol.m_color1UI);
                            ChartTools.SetColorAndUpdateColorWPF(ref allLineSeries[i].m_listSeriesEventMarkers[j].m_symbol.m_colorBorderRD, alphad[i].CalculateGradient(col2Gradient, grStrength), ref allLineSeries[i].m_listSeriesEventMarkers[j].m_symbol.m_colorBorderUI);
                        }
                    }
                }
                // Only intensity layers among the persistent rendering layers take part, and they
                // get a palette copy. Other layer types are left unchanged, and no colour array is
                // built.
                List<PersistentSeriesRenderingLayerBase> allPersistentSeries = viewXY.m_listPersistentRenderingLayers;
                for (int i = 0; i < allPersistentSeries.Count; i++) {
                    if (allPersistentSeries[i] is PersistentSeriesRenderingIntensityLayer) {
                        ValueRangePalette valueRangePalette4 = new ValueRangePalette();
                        valueRangePalette4.m_listSteps.Clear();
                        valueRangePalette4.m_dMinValue = theme.CustomPalette.m_dMinValue;
                        for (int j = 0; j < theme.CustomPalette.m_listSteps.Count; j++) {
                            valueRangePalette4.m_listSteps.Add(CopyPaletteStep(theme.CustomPalette.m_listSteps[j]));
                        }
                        (allPersistentSeries[i] as PersistentSeriesRenderingIntensityLayer).m_palette = valueRangePalette4;
                    }
                }
                // Polygon fills apply the theme alpha to both ends. The main colour is alphad[i],
                // and the gradient end is that colour blended toward col2Gradient.
                IList<PolygonSeries> listPolygonSeries = viewXY.m_listPolygonSeries;
                if (theme.CustomPaletteStepsChanged) {
                    alphad = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(CreatePaletteThemeColors(theme, listPolygonSeries.Count));
                } else {
                    alphad = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(CreateGradientThemeColors(theme, listPolygonSeries.Count, rect));
                }
                for (int i = 0; i < listPolygonSeries.Count; i++) {
                    ChartTools.SetColorAndUpdateColorWPF(ref listPolygonSeries[i].m_fill.m_colorGradient, (ColorRD)ColorWithAlpha((Color)alphad[i].CalculateGradient(col2Gradient, grStrength), alpha), ref listPolygonSeries[i].m_fill.m_colorGradientUI);
                    ChartTools.SetColorAndUpdateColorWPF(ref listPolygonSeries[i].m_fill.m_color, (ColorRD)ColorWithAlpha((Color)alphad[i], alpha), ref listPolygonSeries[i].m_fill.m_colorUI);
                }
                // Sample-data-block series get one colour each.
                if (theme.CustomPaletteStepsChanged) {
                    alphad = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(CreatePaletteThemeColors(theme, viewXY.m_listSampleDataBlockSeries.Count));
                } else {
                    alphad = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(CreateGradientThemeColors(theme, viewXY.m_listSampleDataBlockSeries.Count, rect));
                }
                for (int i = 0; i < viewXY.m_listSampleDataBlockSeries.Count; i++) {
                    // The colour passes through ToPlatColor and back to ColorRD. It is written
                    // straight to m_color with no UI-side companion.
                    viewXY.m_listSampleDataBlockSeries[i].m_color = (ColorRD)global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(alphad[i]);
                }
                // Line collections take only a line colour. No palette is assigned and no fill is
                // set.
                IList<LineCollection> allLineCollectionSeries = viewXY.GetAllLineCollectionSeries();
                if (theme.CustomPaletteStepsChanged) {
                    alphad = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(CreatePaletteThemeColors(theme, allLineCollectionSeries.Count));
                } else {
                    alphad = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(CreateGradientThemeColors(theme, allLineCollectionSeries.Count, rect));
                }
                for (int i = 0; i < allLineCollectionSeries.Count; i++) {
                    allLineCollectionSeries[i].m_lineStyle.SetColor((Color) alphad[i]);
                }
                // Digital, lite freeform and lite line series share the same pattern. One colour
                // goes to m_color, after a ToPlatColor round trip, with m_colorRef passed as the
                // companion field.
                IList<DigitalLineSeries> listDigitalLineSeries = viewXY.m_listDigitalLineSeries;
                if (theme.CustomPaletteStepsChanged) {
                    alphad = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(CreatePaletteThemeColors(theme, listDigitalLineSeries.Count));
                } else {
                    alphad = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(CreateGradientThemeColors(theme, listDigitalLineSeries.Count, rect));
                }
                for (int i = 0; i < listDigitalLineSeries.Count; i++) {
                    ChartTools.SetColorAndUpdateColorWPF(ref listDigitalLineSeries[i].m_color, (ColorRD)global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(alphad[i]), ref listDigitalLineSeries[i].m_colorRef);
                }
                IList<LiteFreeformLineSeries> listLiteFreeformLineSeries = viewXY.m_listLiteFreeformLineSeries;
                if (theme.CustomPaletteStepsChanged) {
                    alphad = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(CreatePaletteThemeColors(theme, listLiteFreeformLineSeries.Count));
                } else {
                    alphad = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(CreateGradientThemeColors(theme, listLiteFreeformLineSeries.Count, rect));
                }
                for (int i = 0; i < listLiteFreeformLineSeries.Count; i++) {
                    ChartTools.SetColorAndUpdateColorWPF(ref listLiteFreeformLineSeries[i].m_color, (ColorRD)global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(alphad[i]), ref listLiteFreeformLineSeries[i].m_colorRef);
                }
                IList<LiteLineSeries> listLiteLineSeries = viewXY.m_listLiteLineSeries;
                if (theme.CustomPaletteStepsChanged) {
                    alphad = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(CreatePaletteThemeColors(theme, listLiteLineSeries.Count));
                } else {
                    alphad = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(CreateGradientThemeColors(theme, listLiteLineSeries.Count, rect));
                }
                for (int i = 0; i < listLiteLineSeries.Count; i++) {
                    ChartTools.SetColorAndUpdateColorWPF(ref listLiteLineSeries[i].m_color, (ColorRD)global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(alphad[i]), ref listLiteLineSeries[i].m_colorRef);
                }
                // Bands take only a fill colour: alphad[i] blended toward col2Gradient, with no
                // alpha change.
                List<Band> bands = viewXY.Bands;
                if (theme.CustomPaletteStepsChanged) {
                    alphad = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(CreatePaletteThemeColors(theme, bands.Count));
                } else {
                    alphad = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(CreateGradientThemeColors(theme, bands.Count, rect));
                }
                for (int i = 0; i < bands.Count; i++) {
                    ChartTools.SetColorAndUpdateColorWPF(ref bands[i].m_fill.m_color, alphad[i].CalculateGradient(col2Gradient, grStrength), ref bands[i].m_fill.m_colorUI);
                }
                
                // High/low series get a palette copy, a line colour and a two-tone fill. The
                // fill's main colour is blended toward black and its gradient toward white, both
                // by grStrength and both at the theme alpha.
                IList<HighLowSeriesBase> allHighLowSeries = viewXY.GetAllHighLowSeries();
                if (theme.CustomPaletteStepsChanged) {
                    alphad = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(CreatePaletteThemeColors(theme, allHighLowSeries.Count));
                } else {
                    alphad = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(CreateGradientThemeColors(theme, allHighLowSeries.Count, rect));
                }
                for (int i = 0; i < allHighLowSeries.Count; i++) {
                    ValueRangePalette valueRangePalette5 = new ValueRangePalette();
                    valueRangePalette5.m_listSteps.Clear();
                    valueRangePalette5.m_dMinValue = theme.CustomPalette.m_dMinValue;
                    for (int j = 0; j < theme.CustomPalette.m_listSteps.Count; j++) {
                        valueRangePalette5.m_listSteps.Add(CopyPaletteStep(theme.CustomPalette.m_listSteps[j]));
                    }
                    allHighLowSeries[i].m_palette = valueRangePalette5;
                    allHighLowSeries[i].m_lineStyle.SetColor((Color) alphad[i]);
                    // Area series also get a high-side point colour blended toward white.
                    if (allHighLowSeries[i] is AreaSeries) {
                        ChartTools.SetColorAndUpdateColorWPF(ref (allHighLowSeries[i] as AreaSeries).m_pointStyleHigh.m_color1RD, alphad[i].CalculateGradient(ColorRD.White, grStrength), ref (allHighLowSeries[i] as AreaSeries).m_pointStyleHigh.m_color1UI);
                    }
                    ChartTools.SetColorAndUpdateColorWPF(ref allHighLowSeries[i].m_fill.m_color, (ColorRD)ColorWithAlpha((Color)alphad[i].CalculateGradient(ColorRD.Black, grStrength), alpha), ref allHighLowSeries[i].m_fill.m_colorUI);
                    ChartTools.SetColorAndUpdateColorWPF(ref allHighLowSeries[i].m_fill.m_colorGradient, (ColorRD)ColorWithAlpha((Color)alphad[i].CalculateGradient(ColorRD.White, grStrength), alpha), ref allHighLowSeries[i].m_fill.m_colorGradientUI);
                    // High/low series take Invert of the two fill colours for the reverse fill and
                    // Invert of the base colour for the low line. This keeps the lower part
                    // visually separate from the upper part.
                    if (allHighLowSeries[i] is HighLowSeries) {
                        ChartTools.SetColorAndUpdateColorWPF(ref allHighLowSeries[i].m_fillReverse.m_color, (ColorRD) ColorWithAlpha(Invert((Color) alphad[i].CalculateGradient(ColorRD.Black, grStrength)), alpha), ref allHighLowSeries[i].m_fillReverse.m_colorUI);
                        ChartTools.SetColorAndUpdateColorWPF(ref allHighLowSeries[i].m_fillReverse.m_colorGradient, (ColorRD) ColorWithAlpha(Invert((Color) alphad[i].CalculateGradient(ColorRD.White, grStrength)), alpha), ref allHighLowSeries[i].m_fillReverse.m_colorGradientUI);
                        allHighLowSeries[i].m_lineStyleLow.SetColor(Invert((Color) alphad[i]));
                    }
                }
                // Bar series are null-checked. The fill goes toward black and its gradient toward
                // white, with no alpha applied, unlike the high/low fills.
                if (viewXY.m_listBarSeries != null) {
                    if (theme.CustomPaletteStepsChanged) {
                        alphad = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(CreatePaletteThemeColors(theme, viewXY.m_listBarSeries.Count));
                    } else {
                        alphad = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(CreateGradientThemeColors(theme, viewXY.m_listBarSeries.Count, rect));
                    }
                    for (int i = 0; i < viewXY.m_listBarSeries.Count; i++) {
                        ChartTools.SetColorAndUpdateColorWPF(ref viewXY.m_listBarSeries[i].m_fill.m_color, alphad[i].CalculateGradient(ColorRD.Black, grStrength), ref viewXY.m_listBarSeries[i].m_fill.m_colorUI);
                        ChartTools.SetColorAndUpdateColorWPF(ref viewXY.m_listBarSeries[i].m_fill.m_colorGradient, alphad[i].CalculateGradient(ColorRD.White, grStrength), ref viewXY.m_listBarSeries[i].m_fill.m_colorGradientUI);
                    }
                }
                // Constant lines take one colour: alphad[i] blended toward black by grStrength.
                if (viewXY.m_listConstantLineSeries != null) {
                    if (theme.CustomPaletteStepsChanged) {
                        alphad = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(CreatePaletteThemeColors(theme, viewXY.m_listConstantLineSeries.Count));
                    } else {
                        alphad = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(CreateGradientThemeColors(theme, viewXY.m_listConstantLineSeries.Count, rect));
                    }
                    for (int i = 0; i < viewXY.m_listConstantLineSeries.Count; i++) {
                        ChartTools.SetColorAndUpdateColorWPF(ref viewXY.m_listConstantLineSeries[i].m_lineStyle.m_color, alphad[i].CalculateGradient(ColorRD.Black, grStrength), ref viewXY.m_listConstantLineSeries[i].m_lineStyle.m_colorUI);
                    }
                }
                // Cursors always use CreateHueThemeColors, whatever CustomPaletteStepsChanged
                // says, so their colours do not follow the palette or rect.
                if (viewXY.m_listCursors != null) {
                    alphad = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(CreateHueThemeColors(theme, viewXY.m_listCursors.Count));
                    for (int i = 0; i < viewXY.m_listCursors.Count; i++) {
                        ChartTools.SetColorAndUpdateColorWPF(ref viewXY.m_listCursors[i].m_lineStyle.m_color, alphad[i], ref viewXY.m_listCursors[i].m_lineStyle.m_colorUI);
                    }
                }
                // When MultiColorSeries is on, each chart event marker's symbol and label take the
                // same hue colour. When it is off, symbols take pointColor and labels take
                // axisLabelsColor, which is white when ForceLabelsWhite is set.
                if (viewXY.m_listChartEventMarkers != null) {
                    if (theme.MultiColorSeries) {
                        alphad = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(CreateHueThemeColors(theme, viewXY.m_listChartEventMarkers.Count));
                        for (int i = 0; i < viewXY.m_listChartEventMarkers.Count; i++) {
                            // These fields expose the UI colour first, so the RD form of the
                            // helper is used. It takes the UI field and a platform Color, and the
                            // render-side field is the last argument.
                            ChartTools.SetColorAndUpdateColorRD(ref viewXY.m_listChartEventMarkers[i].m_symbol.m_color1UI, (Color) alphad[i], ref viewXY.m_listChartEventMarkers[i].m_symbol.m_color1RD);
                            ChartTools.SetColorAndUpdateColorRD(ref viewXY.m_listChartEventMarkers[i].m_label.m_colorUI, (Color) alphad[i], ref viewXY.m_listChartEventMarkers[i].m_label.m_color);
                        }
                    }
                    else {
                        for (int i = 0; i < viewXY.m_listChartEventMarkers.Count; i++) {
                            ChartTools.SetColorAndUpdateColorRD(ref viewXY.m_listChartEventMarkers[i].m_symbol.m_color1UI, (Color) pointColor, ref viewXY.m_listChartEventMarkers[i].m_symbol.m_color1RD);
                            ChartTools.SetColorAndUpdateColorRD(ref viewXY.m_listChartEventMarkers[i].m_label.m_colorUI, (Color) axisLabelsColor, ref viewXY.m_listChartEventMarkers[i].m_label.m_color);
                        }
                    }
                }
                // Empty slots in the legend list are skipped. Every remaining legend box gets the
                // same set of legend colours.
                if (viewXY.m_listLegendBoxes != null) {
                    for (int i = 0; i < viewXY.m_listLegendBoxes.Count; i++) {
                        if (viewXY.m_listLegendBoxes[i] != null) {
                            // ToPlatColor converts the ColorRD values because the RD form of the
                            // helper takes a platform Color.
                            ChartTools.SetColorAndUpdateColorRD(ref viewXY.m_listLegendBoxes[i].m_fill.m_colorUI, global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(colorDataCursorResultTableFirstColumnFill), ref viewXY.m_listLegendBoxes[i].m_fill.m_color);
                            ChartTools.SetColorAndUpdateColorRD(ref viewXY.m_listLegendBoxes[i].m_fill.m_colorGradientUI, global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(colorDataCursorResultTableFirstColumnFillGrad), ref viewXY.m_listLegendBoxes[i].m_fill.m_colorGradient);
                            ChartTools.SetColorAndUpdateColorRD(ref viewXY.m_listLegendBoxes[i].m_colorBorderUI, global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(colorDataCursorResultTableSecondColumnFill), ref viewXY.m_listLegendBoxes[i].m_colorBorder);
                            ChartTools.SetColorAndUpdateColorRD(ref viewXY.m_listLegendBoxes[i].m_colorCategoryUI, global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(colorDataCursorResultTableSecondColumnFillGrad), ref viewXY.m_listLegendBoxes[i].m_colorCategory);
                            ChartTools.SetColorAndUpdateColorRD(ref viewXY.m_listLegendBoxes[i].m_colorSeriesTitleUI, global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(legendTextColor), ref viewXY.m_listLegendBoxes[i].m_colorSeriesTitle);
                            ChartTools.SetColorAndUpdateColorRD(ref viewXY.m_listLegendBoxes[i].m_colorCheckBoxUI, global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(colorDataCursorResultTableSecondColumnCheckBoxFill), ref viewXY.m_listLegendBoxes[i].m_colorCheckBox);
                            ChartTools.SetColorAndUpdateColorRD(ref viewXY.m_listLegendBoxes[i].m_colorCheckMarkUI, global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(colorDataCursorResultTableSecondColumnCheckBoxCHeckMarkFill), ref viewXY.m_listLegendBoxes[i].m_colorCheckMark);
                            ChartTools.SetColorAndUpdateColorRD(ref viewXY.m_listLegendBoxes[i].m_shadow.m_colorUI, global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(colorDataCursorResultTableThirdColumnFill), ref viewXY.m_listLegendBoxes[i].m_shadow.m_color);
                            ChartTools.SetColorAndUpdateColorRD(ref viewXY.m_listLegendBoxes[i].m_colorSeriesValueUI, global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(colorDataCursorResultTableThirdColumnFillGrad), ref viewXY.m_listLegendBoxes[i].m_colorSeriesValue);
                            ChartTools.SetColorAndUpdateColorRD(ref viewXY.m_listLegendBoxes[i].m_colorUnitsUI, global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(colorDataCursorResultTableFourthColumnFill), ref viewXY.m_listLegendBoxes[i].m_colorUnits);
                        }
                    }
                }
                // The result table text colour comes straight from the theme and is set only when
                // both the cursor and its result table exist.
                if (viewXY.m_dataCursor != null && viewXY.m_dataCursor.m_results != null) {
                    viewXY.m_dataCursor.m_results.SetTextColor(theme.DataCursorResultTableTextColor);
                }
                
                // Every XY annotation gets the same five colours: border line, arrow line, fill,
                // fill gradient and text.
                if (viewXY.m_listAnnotations != null) {
                    foreach (AnnotationXY annotation in viewXY.m_listAnnotations) {
                        ChartTools.SetColorAndUpdateColorWPF(ref annotation.m_lineStyleBorder.m_color, colorViewMajorGrid,
                            ref annotation.m_lineStyleBorder.m_colorUI);
                        ChartTools.SetColorAndUpdateColorWPF(ref annotation.m_lineStyleArrow.m_color, colorViewMinorGrid,
                            ref annotation.m_lineStyleArrow.m_colorUI);
                        ChartTools.SetColorAndUpdateColorWPF(ref annotation.m_fill.m_color, colorAnnotationBorderColor,
                            ref annotation.m_fill.m_colorUI);
                        ChartTools.SetColorAndUpdateColorWPF(ref annotation.m_fill.m_colorGradient, colorAnnotationBackgroundColor,
                            ref annotation.m_fill.m_colorGradientUI);
                        ChartTools.SetColorAndUpdateColorWPF(ref annotation.m_textStyle.m_color, colorAnnotationTextColor,
                            ref annotation.m_textStyle.m_colorUI);
                    }
                }

                // A colour array is built for the X axes, but it is read only when MultiColorAxis
                // is on. Otherwise every axis uses col1 and the axis title colour.
                if (viewXY.m_listXAxes != null) {
                    if (theme.CustomPaletteStepsChanged) {
                        alphad = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(CreatePaletteThemeColors(theme, viewXY.m_listXAxes.Count));
                    } else {
                        alphad = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(CreateGradientThemeColors(theme, viewXY.m_listXAxes.Count, rect));
                    }
                    for (int i = 0; i < viewXY.m_listXAxes.Count; i++) {
                        // The defaults are reset for each axis, so one axis's multicolour values
                        // never carry over to the next.
                        ColorRD axisLabelsColor2 = col1;
                        ColorRD axisTitleColor2 = axisTitleColor0;
                        ColorRD axisColor = col1;
                        
                        // With multicolour axes, each axis colour is alphad[i] blended toward
                        // zoomRect with 50. The title colour follows it unless ForceLabelsWhite
                        // holds it at white. The tick and grid base is the title colour blended
                        // with the axis colour at 50.
                        if (theme.MultiColorAxis) {
                            axisLabelsColor2 = alphad[i].CalculateGradient(zoomRect, 50);
                            if (!theme.ForceLabelsWhite) {
                                axisTitleColor2 = axisLabelsColor2;
                            }
                            axisColor = axisTitleColor2.CalculateGradient(axisLabelsColor2, 50);
                        }
                       
                        // The label font takes axisTitleColor2, while the title text and axis line
                        // take axisLabelsColor2. This pattern is repeated for every axis type in
                        // this method.
                        ChartTools.SetColorAndUpdateColorWPF(ref viewXY.m_listXAxes[i].m_labelsFontColor, axisTitleColor2, ref viewXY.m_listXAxes[i].m_labelsFontColorUI);
                        ChartTools.SetColorAndUpdateColorWPF(ref viewXY.m_listXAxes[i].m_title.m_color, axisLabelsColor2, ref viewXY.m_listXAxes[i].m_title.m_colorUI);
                        ChartTools.SetColorAndUpdateColorWPF(ref viewXY.m_listXAxes[i].m_axisColor, axisLabelsColor2, ref viewXY.m_listXAxes[i].m_axisColorUI);
                        // The scale nib is the axis colour blended toward white with 30.
                        ChartTools.SetColorAndUpdateColorWPF(ref viewXY.m_listXAxes[i].m_scaleNib.m_colorRD, axisLabelsColor2.CalculateGradient(ColorRD.White, 30), ref viewXY.m_listXAxes[i].m_scaleNib.m_colorUI);
                        // Ticks and grids share one base colour with four alphas: 160 for major
                        // ticks, 80 for minor ticks and major grid, and 40 for the minor grid.
                        ChartTools.SetColorAndUpdateColorWPF(ref viewXY.m_listXAxes[i].m_majorTickStyle.m_color, ((ColorRD)ColorWithAlpha((Color)axisColor, alphaMajorTicks)), ref viewXY.m_listXAxes[i].m_majorTickStyle.m_colorUI);
                        ChartTools.SetColorAndUpdateColorWPF(ref viewXY.m_listXAxes[i].m_minorTickStyle.m_color, ((ColorRD)ColorWithAlpha((Color)axisColor, alphaMinorTicks)), ref viewXY.m_listXAxes[i].m_minorTickStyle.m_colorUI);
                        ChartTools.SetColorAndUpdateColorWPF(ref viewXY.m_listXAxes[i].m_majorGrid.m_color, ((ColorRD)ColorWithAlpha((Color)axisColor, alphaMajorGrid)), ref viewXY.m_listXAxes[i].m_majorGrid.m_colorUI);
                        ChartTools.SetColorAndUpdateColorWPF(ref viewXY.m_listXAxes[i].m_minorGrid.m_color, ((ColorRD)ColorWithAlpha((Color)axisColor, alphaMinorGrid)), ref viewXY.m_listXAxes[i].m_minorGrid.m_colorUI);
                    }
                }
                // Y axes use exactly the same scheme as the X axes, with their own colour array
                // sized to the Y-axis count.
                if (viewXY.m_listYAxes != null) {
                    if (theme.CustomPaletteStepsChanged) {
                        alphad = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(CreatePaletteThemeColors(theme, viewXY.m_listYAxes.Count));
                    } else {
                        alphad = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(CreateGradientThemeColors(theme, viewXY.m_listYAxes.Count, rect));
                    }
                    for (int i = 0; i < viewXY.m_listYAxes.Count; i++) {
                        ColorRD axisLabelsColor2 = col1;
                        ColorRD axisTitleColor2 = axisTitleColor0;
                        ColorRD axisColor = col1;
                        if (theme.MultiColorAxis) {
                            axisLabelsColor2 = alphad[i].CalculateGradient(zoomRect, 50);
                            if (!theme.ForceLabelsWhite) {
                                axisTitleColor2 = axisLabelsColor2;
                            }
                            axisColor = axisTitleColor2.CalculateGradient(axisLabelsColor2, 50);
                        }
                        ChartTools.SetColorAndUpdateColorWPF(ref viewXY.m_listYAxes[i].m_labelsFontColor, axisTitleColor2, ref viewXY.m_listYAxes[i].m_labelsFontColorUI);
                        ChartTools.SetColorAndUpdateColorWPF(ref viewXY.m_listYAxes[i].m_title.m_color, axisLabelsColor2, ref viewXY.m_listYAxes[i].m_title.m_colorUI);
                        ChartTools.SetColorAndUpdateColorWPF(ref viewXY.m_listYAxes[i].m_axisColor, axisLabelsColor2, ref viewXY.m_listYAxes[i].m_axisColorUI);
                        ChartTools.SetColorAndUpdateColorWPF(ref viewXY.m_listYAxes[i].m_scaleNib.m_colorRD, axisLabelsColor2.CalculateGradient(ColorRD.White, 30), ref viewXY.m_listYAxes[i].m_scaleNib.m_colorUI);
                        ChartTools.SetColorAndUpdateColorWPF(ref viewXY.m_listYAxes[i].m_majorTickStyle.m_color, ((ColorRD)ColorWithAlpha((Color)axisColor, alphaMajorTicks)), ref viewXY.m_listYAxes[i].m_majorTickStyle.m_colorUI);
                        ChartTools.SetColorAndUpdateColorWPF(ref viewXY.m_listYAxes[i].m_minorTickStyle.m_color, ((ColorRD)ColorWithAlpha((Color)axisColor, alphaMinorTicks)), ref viewXY.m_listYAxes[i].m_minorTickStyle.m_colorUI);
                        ChartTools.SetColorAndUpdateColorWPF(ref viewXY.m_listYAxes[i].m_majorGrid.m_color, ((ColorRD)ColorWithAlpha((Color)axisColor, alphaMajorGrid)), ref viewXY.m_listYAxes[i].m_majorGrid.m_colorUI);
                        ChartTools.SetColorAndUpdateColorWPF(ref viewXY.m_listYAxes[i].m_minorGrid.m_color, ((ColorRD)ColorWithAlpha((Color)axisColor, alphaMinorGrid)), ref viewXY.m_listYAxes[i].m_minorGrid.m_colorUI);
                    }
                }
            }
            // The 3D block recolours axes, walls, series, polygons, rectangles and annotations,
            // and then the 3D legend box.
            if (m_view3D != null) {
                View3D
                    view3D =
                        m_view3D;
                // The colour array is sized to the number of 3D axes.
                List<Axis3DBase> axes = view3D.GetAxes();
                if (theme.CustomPaletteStepsChanged) {
                    alphad = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(CreatePaletteThemeColors(theme, axes.Count));
                } else {
                    alphad = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(CreateGradientThemeColors(theme, axes.Count, rect));
                }
                for (int i = 0; i < axes.Count; i++) {
                    ColorRD axisLabelsColor2 = col1;
                    ColorRD axisTitleColor2 = axisTitleColor0;
                    ColorRD axisColor = col1;
                    if (theme.MultiColorAxis) {
                        axisLabelsColor2 = alphad[i].CalculateGradient(zoomRect, 50);
                        if (!theme.ForceLabelsWhite) {
                            axisTitleColor2 = axisLabelsColor2;
                        }
                        axisColor = axisTitleColor2.CalculateGradient(axisLabelsColor2, 50);
                    }
                    // 3D axes expose UI fields first, so the RD helper is used and each ColorRD
                    // passes through ToPlatColor. Tick and grid colours already come from
                    // ColorWithAlpha as platform colours.
                    ChartTools.SetColorAndUpdateColorRD(ref axes[i].m_axisColorUI, global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(axisLabelsColor2),
                        ref axes[i].m_axisColor);
                    ChartTools.SetColorAndUpdateColorRD(ref axes[i].m_title.m_colorUI, global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(axisLabelsColor2),
                        ref axes[i].m_title.m_color);
                    ChartTools.SetColorAndUpdateColorRD(ref axes[i].m_majorTickStyle.m_colorUI,
                        ColorWithAlpha((Color)axisColor, alphaMajorTicks), ref axes[i].m_majorTickStyle.m_color);
                    ChartTools.SetColorAndUpdateColorRD(ref axes[i].m_minorTickStyle.m_colorUI,
                        ColorWithAlpha((Color)axisColor, alphaMinorTicks), ref axes[i].m_minorTickStyle.m_color);
                    ChartTools.SetColorAndUpdateColorRD(ref axes[i].m_labelsFontColorUI, global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(axisTitleColor2),
                        ref axes[i].m_labelsFontColor);
                    ChartTools.SetColorAndUpdateColorRD(ref axes[i].m_axisDragNib.m_colorUI,
                        global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(axisLabelsColor2.CalculateGradient(ColorRD.White, 30)), ref axes[i].m_axisDragNib.m_colorRD);
                    ChartTools.SetColorAndUpdateColorRD(ref axes[i].m_majorGrid.m_colorUI,
                        ColorWithAlpha((Color)axisColor, alphaMajorGrid), ref axes[i].m_majorGrid.m_color);
                    ChartTools.SetColorAndUpdateColorRD(ref axes[i].m_minorGrid.m_colorUI,
                        ColorWithAlpha((Color)axisColor, alphaMinorGrid), ref axes[i].m_minorGrid.m_color);
                }
                // The 3D walls take the theme's material colours. The current back wall
                // specular power is passed back in as it is, so that value is kept rather than themed.
                ApplyWallColors(view3D, theme.View3DWallsColoring.Ambient, theme.View3DWallsColoring.Diffuse,
                    theme.View3DWallsColoring.Emissive, theme.View3DWallsColoring.Specular,
                    view3D.m_wallBack.m_material.m_material.m_fSpecularPower, theme.View3DWallsColoring.GridStrip1,
                    theme.View3DWallsColoring.GridStrip2);
                // The colour array is sized to all 3D series, but it is consumed only by bar and
                // line series.
                List<SeriesBase3D> all3DSeries = view3D.GetAll3DSeries();
                if (theme.CustomPaletteStepsChanged) {
                    alphad = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(CreatePaletteThemeColors(theme, all3DSeries.Count));
                } else {
                    alphad = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(CreateGradientThemeColors(theme, all3DSeries.Count, rect));
                }
                // Bar series and line series each count their own colour index from 0. For series
                // [Bar, Surface, Line, Bar], the first bar gets alphad[0], the line also gets
                // alphad[0], and the second bar gets alphad[1]. Neither index can pass the array
                // length, because each index is at most the number of series.
                int columnSeriesColorIndex = 0;
                int lineSeriesColorIndex = 0;
                for (int i = 0; i < all3DSeries.Count; i++) {
                    if (all3DSeries[i] is BarSeries3D) {
                        ChartTools.SetColorAndUpdateColorRD(ref (all3DSeries[i] as BarSeries3D).m_material.m_diffuseColorUI,
                            (Color)alphad[columnSeriesColorIndex],
                            ref (all3DSeries[i] as BarSeries3D).m_material.m_material.m_diffuseColor);
                        columnSeriesColorIndex++;
                    } else if (all3DSeries[i] is PointLineSeries3D) {
                        // A 3D line series gets the same colour for both its line and its
                        // material's diffuse colour.
                        ChartTools.SetColorAndUpdateColorWPF(ref (all3DSeries[i] as PointLineSeries3D).m_lineStyle.m_color,
                            alphad[lineSeriesColorIndex],
                            ref (all3DSeries[i] as PointLineSeries3D).m_lineStyle.m_colorUI);
                        ChartTools.SetColorAndUpdateColorRD(
                            ref (all3DSeries[i] as PointLineSeries3D).m_material.m_diffuseColorUI,
                            (Color)alphad[lineSeriesColorIndex],
                            ref (all3DSeries[i] as PointLineSeries3D).m_material.m_material.m_diffuseColor);
                        lineSeriesColorIndex++;
                    } else if (all3DSeries[i] is SurfaceGridSeries3D) {
                        // Surface grid, surface mesh and waterfall series get only a palette copy
                        // and use no colour slot.
                        ValueRangePalette valueRangePalette6 = new ValueRangePalette();
                        valueRangePalette6.m_listSteps.Clear();
                        valueRangePalette6.m_dMinValue = theme.CustomPalette.m_dMinValue;
                        for (int j = 0; j < theme.CustomPalette.m_listSteps.Count; j++) {
                            valueRangePalette6.m_listSteps.Add(CopyPaletteStep(theme.CustomPalette.m_listSteps[j]));
                        }
                        (all3DSeries[i] as SurfaceGridSeries3D).m_palette = valueRangePalette6;
                    } else if (all3DSeries[i] is SurfaceMeshSeries3D) {
                        ValueRangePalette valueRangePalette7 = new ValueRangePalette();
                        valueRangePalette7.m_listSteps.Clear();
                        valueRangePalette7.m_dMinValue = theme.CustomPalette.m_dMinValue;
                        for (int j = 0; j < theme.CustomPalette.m_listSteps.Count; j++) {
                            valueRangePalette7.m_listSteps.Add(CopyPaletteStep(theme.CustomPalette.m_listSteps[j]));
                        }
                        (all3DSeries[i] as SurfaceMeshSeries3D).m_palette = valueRangePalette7;
                    } else if (all3DSeries[i] is WaterfallSeries3D) {
                        ValueRangePalette valueRangePalette8 = new ValueRangePalette();
                        valueRangePalette8.m_listSteps.Clear();
                        valueRangePalette8.m_dMinValue = theme.CustomPalette.m_dMinValue;
                        for (int j = 0; j < theme.CustomPalette.m_listSteps.Count; j++) {
                            valueRangePalette8.m_listSteps.Add(CopyPaletteStep(theme.CustomPalette.m_listSteps[j]));
                        }
                        (all3DSeries[i] as WaterfallSeries3D).m_palette = valueRangePalette8;
                    }
                }
                // 3D polygons and rectangles set the material diffuse colour at the theme alpha,
                // each from their own colour array.
                List<Polygon3D> polygons = view3D.Polygons;
                if (theme.CustomPaletteStepsChanged) {
                    alphad = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(CreatePaletteThemeColors(theme, polygons.Count));
                } else {
                    alphad = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(CreateGradientThemeColors(theme, polygons.Count, rect));
                }
                for (int i = 0; i < polygons.Count; i++) {
                    ChartTools.SetColorAndUpdateColorWPF(ref polygons[i].m_material.m_material.m_diffuseColor,
                        (ColorRD)ColorWithAlpha((Color)alphad[i], alpha),
                        ref polygons[i].m_material.m_diffuseColorUI);
                }
                List<Rectangle3D> rectangles = view3D.Rectangles;
                if (theme.CustomPaletteStepsChanged) {
                    alphad = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(CreatePaletteThemeColors(theme, rectangles.Count));
                } else {
                    alphad = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(CreateGradientThemeColors(theme, rectangles.Count, rect));
                }
                for (int i = 0; i < rectangles.Count; i++) {
                    ChartTools.SetColorAndUpdateColorWPF(ref rectangles[i].m_rectangleFill.m_material.m_material.m_diffuseColor,
                        (ColorRD)ColorWithAlpha((Color)alphad[i], alpha),
                        ref rectangles[i].m_rectangleFill.m_material.m_diffuseColorUI);
                }
                // The 3D annotation list, like the 3D legend box below, is used without a null
                // check, so both must exist whenever the 3D view does.
                List<Annotation3D> annotations3D = view3D.m_listAnnotations;


                for (int i = 0; i < annotations3D.Count; i++) {
                    ChartTools.SetColorAndUpdateColorWPF(ref annotations3D[i].m_lineStyleBorder.m_color, colorViewMajorGrid,
                        ref annotations3D[i].m_lineStyleBorder.m_colorUI);
                    ChartTools.SetColorAndUpdateColorWPF(ref annotations3D[i].m_lineStyleArrow.m_color, colorViewMinorGrid,
                        ref annotations3D[i].m_lineStyleArrow.m_colorUI);
                    ChartTools.SetColorAndUpdateColorWPF(ref annotations3D[i].m_fill.m_color, colorAnnotationBorderColor,
                        ref annotations3D[i].m_fill.m_colorUI);
                    ChartTools.SetColorAndUpdateColorWPF(ref annotations3D[i].m_fill.m_colorGradient, colorAnnotationBackgroundColor,
                        ref annotations3D[i].m_fill.m_colorGradientUI);
                    ChartTools.SetColorAndUpdateColorWPF(ref annotations3D[i].m_textStyle.m_color, colorAnnotationTextColor,
                        ref annotations3D[i].m_textStyle.m_colorUI);
                }
               
                // The 3D legend box receives the full set of legend colours.
                ChartTools.SetColorAndUpdateColorWPF(ref view3D.m_legendBox3D.m_fill.m_color, colorDataCursorResultTableFirstColumnFill,
                    ref view3D.m_legendBox3D.m_fill.m_colorUI);
                ChartTools.SetColorAndUpdateColorWPF(ref view3D.m_legendBox3D.m_fill.m_colorGradient,
                    colorDataCursorResultTableFirstColumnFillGrad, ref view3D.m_legendBox3D.m_fill.m_colorGradientUI);
                ChartTools.SetColorAndUpdateColorWPF(ref view3D.m_legendBox3D.m_colorBorder, colorDataCursorResultTableSecondColumnFill,
                    ref view3D.m_legendBox3D.m_colorBorderUI);
                ChartTools.SetColorAndUpdateColorWPF(ref view3D.m_legendBox3D.m_colorCategory,
                    colorDataCursorResultTableSecondColumnFillGrad, ref view3D.m_legendBox3D.m_colorCategoryUI);
                ChartTools.SetColorAndUpdateColorWPF(ref view3D.m_legendBox3D.m_colorSeriesTitle, legendTextColor,
                    ref view3D.m_legendBox3D.m_colorSeriesTitleUI);
                ChartTools.SetColorAndUpdateColorWPF(ref view3D.m_legendBox3D.m_colorCheckBox,
                    colorDataCursorResultTableSecondColumnCheckBoxFill, ref view3D.m_legendBox3D.m_colorCheckBoxUI);
                ChartTools.SetColorAndUpdateColorWPF(ref view3D.m_legendBox3D.m_colorCheckMark,
                    colorDataCursorResultTableSecondColumnCheckBoxCHeckMarkFill,
                    ref view3D.m_legendBox3D.m_colorCheckMarkUI);
                ChartTools.SetColorAndUpdateColorWPF(ref view3D.m_legendBox3D.m_shadow.m_color,
                    colorDataCursorResultTableThirdColumnFill, ref view3D.m_legendBox3D.m_shadow.m_colorUI);
                ChartTools.SetColorAndUpdateColorWPF(ref view3D.m_legendBox3D.m_colorSeriesValue,
                    colorDataCursorResultTableThirdColumnFillGrad, ref view3D.m_legendBox3D.m_colorSeriesValueUI);
                ChartTools.SetColorAndUpdateColorWPF(ref view3D.m_legendBox3D.m_colorUnits, colorDataCursorResultTableFourthColumnFill,
                    ref view3D.m_legendBox3D.m_colorUnitsUI);
            }
            // The polar block follows the XY pattern: graph fill, zoom rectangles, series,
            // markers, sectors, annotations, axes and legend.
            if (m_viewPolar != null) {
                ViewPolar
                    viewPolar =
                        m_viewPolar;
                if (viewPolar.m_fillGraph != null) {
                    ChartTools.SetColorAndUpdateColorWPF(ref viewPolar.m_fillGraph.m_color, colorViewBackgroundColor,
                        ref viewPolar.m_fillGraph.m_colorUI);
                    ChartTools.SetColorAndUpdateColorWPF(ref viewPolar.m_fillGraph.m_colorGradient, colorViewBackgroundGradientColor,
                        ref viewPolar.m_fillGraph.m_colorGradientUI);
                }
                // The zoom options come from GetZoomPanOptions and are recoloured with the same
                // zoom locals as in the XY view.
                ZoomPanOptionsRound zoomPanOptionsRound = viewPolar.GetZoomPanOptions();
                if (zoomPanOptionsRound != null) {
                    if (zoomPanOptionsRound.m_zoomRectLine != null) {
                        ChartTools.SetColorAndUpdateColorWPF(ref zoomPanOptionsRound.m_zoomRectLine.m_color, colorZoomRectLineColor,
                            ref zoomPanOptionsRound.m_zoomRectLine.m_colorUI);
                    }
                    if (zoomPanOptionsRound.m_zoomRectFill != null) {
                        ChartTools.SetColorAndUpdateColorWPF(ref zoomPanOptionsRound.m_zoomRectFill.m_color, colorZoomRectFillColor,
                            ref zoomPanOptionsRound.m_zoomRectFill.m_colorUI);
                    }
                    if (zoomPanOptionsRound.m_zoomOutRectLine != null) {
                        ChartTools.SetColorAndUpdateColorWPF(ref zoomPanOptionsRound.m_zoomOutRectLine.m_color,
                            colorZoomOutRectLineColor, ref zoomPanOptionsRound.m_zoomOutRectLine.m_colorUI);
                    }
                    if (zoomPanOptionsRound.m_zoomOutRectFill != null) {
                        ChartTools.SetColorAndUpdateColorWPF(ref zoomPanOptionsRound.m_zoomOutRectFill.m_color,
                            colorZoomOutRectFillColor, ref zoomPanOptionsRound.m_zoomOutRectFill.m_colorUI);
                    }
                }
                // Both series lists are fetched here and used without null checks. The area series
                // are coloured first, then the line series, each with its own colour array.
                List<AreaSeriesPolar> listAreaSeriesPolar = viewPolar.m_listAreaSeriesPolar;
                List<PointLineSeriesPolar> listPolarLineSeries = viewPolar.m_listPolarLineSeries;
                if (theme.CustomPaletteStepsChanged) {
                    alphad = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(CreatePaletteThemeColors(theme, listAreaSeriesPolar.Count));
                } else {
                    alphad = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(CreateGradientThemeColors(theme, listAreaSeriesPolar.Count, rect));
                }
                // Each polar area series gets a palette copy, a fill at the theme alpha and a line
                // colour blended toward white by grStrength.
                for (int i = 0; i < listAreaSeriesPolar.Count; i++) {
                    ValueRangePalette valueRangePalette9 = new ValueRangePalette();
                    valueRangePalette9.m_listSteps.Clear();
                    valueRangePalette9.m_dMinValue = theme.CustomPalette.m_dMinValue;
                    for (int j = 0; j < theme.CustomPalette.m_listSteps.Count; j++) {
                        valueRangePalette9.m_listSteps.Add(CopyPaletteStep(theme.CustomPalette.m_listSteps[j]));
                    }
                    listAreaSeriesPolar[i].m_palette = valueRangePalette9;
                    ChartTools.SetColorAndUpdateColorWPF(ref listAreaSeriesPolar[i].m_fillColor,
                        (ColorRD)ColorWithAlpha((Color)alphad[i], alpha),
                        ref listAreaSeriesPolar[i].m_fillColorUI);
                    ChartTools.SetColorAndUpdateColorWPF(ref listAreaSeriesPolar[i].m_lineStyle.m_color,
                        alphad[i].CalculateGradient(ColorRD.White, grStrength),
                        ref listAreaSeriesPolar[i].m_lineStyle.m_colorUI);
                }
                if (theme.CustomPaletteStepsChanged) {
                    alphad = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(CreatePaletteThemeColors(theme, listPolarLineSeries.Count));
                } else {
                    alphad = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(CreateGradientThemeColors(theme, listPolarLineSeries.Count, rect));
                }
                // Polar line series take alphad[i] for the line and a colour blended toward white
                // for points, then get a palette copy.
                for (int i = 0; i < listPolarLineSeries.Count; i++) {
                    ChartTools.SetColorAndUpdateColorWPF(ref listPolarLineSeries[i].m_lineStyle.m_color, alphad[i],
                        ref listPolarLineSeries[i].m_lineStyle.m_colorUI);
                    ChartTools.SetColorAndUpdateColorWPF(ref listPolarLineSeries[i].m_pointStyle.m_color1RD,
                        alphad[i].CalculateGradient(ColorRD.White, grStrength),
                        ref listPolarLineSeries[i].m_pointStyle.m_color1UI);
                    ValueRangePalette valueRangePalette10 = new ValueRangePalette();
                    valueRangePalette10.m_listSteps.Clear();
                    valueRangePalette10.m_dMinValue = theme.CustomPalette.MinValue;
                    for (int j = 0; j < theme.CustomPalette.Steps.Count; j++) {
                        valueRangePalette10.m_listSteps.Add(CopyPaletteStep(theme.CustomPalette.m_listSteps[j]));
                    }
                    listPolarLineSeries[i].m_palette = valueRangePalette10;
                }
                List<PolarEventMarker> listEventMarkers = viewPolar.m_listEventMarkers;
                if (theme.CustomPaletteStepsChanged) {
                    alphad = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(CreatePaletteThemeColors(theme, listEventMarkers.Count));
                } else {
                    alphad = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(CreateGradientThemeColors(theme, listEventMarkers.Count, rect));
                }
                // For each marker, MultiColorSeries chooses between the generated colour and the
                // single pointColor. Only the symbol fill is recoloured.
                for (int i = 0; i < listEventMarkers.Count; i++) {
                    if (theme.MultiColorSeries) {
                        ChartTools.SetColorAndUpdateColorWPF(ref listEventMarkers[i].m_symbol.m_color1RD, alphad[i],
                            ref listEventMarkers[i].m_symbol.m_color1UI);
                    } else {
                        ChartTools.SetColorAndUpdateColorWPF(ref listEventMarkers[i].m_symbol.m_color1RD, pointColor,
                            ref listEventMarkers[i].m_symbol.m_color1UI);
                    }
                }
                List<Sector> listSectors = viewPolar.m_listSectors;
                if (theme.CustomPaletteStepsChanged) {
                    alphad = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(CreatePaletteThemeColors(theme, listSectors.Count));
                } else {
                    alphad = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(CreateGradientThemeColors(theme, listSectors.Count, rect));
                }
                // With MultiColorSeries off, every sector gets the theme's sector colour. In both
                // branches the theme alpha is applied.
                for (int i = 0; i < listSectors.Count; i++) {
                    if (theme.MultiColorSeries) {
                        ChartTools.SetColorAndUpdateColorWPF(ref listSectors[i].m_fill.m_color,
                            (ColorRD)ColorWithAlpha((Color)alphad[i], alpha),
                            ref listSectors[i].m_fill.m_colorUI);
                    } else {
                        ChartTools.SetColorAndUpdateColorWPF(ref listSectors[i].m_fill.m_color,
                            (ColorRD)ColorWithAlpha((Color)colorPolarSectorColor, alpha),
                            ref listSectors[i].m_fill.m_colorUI);
                    }
                }
                // The polar annotation list is used without a null check.
                for (int i = 0; i < viewPolar.m_listAnnotations.Count; i++) {
                    ChartTools.SetColorAndUpdateColorWPF(ref viewPolar.m_listAnnotations[i].m_lineStyleBorder.m_color,
                        colorViewMajorGrid, ref viewPolar.m_listAnnotations[i].m_lineStyleBorder.m_colorUI);
                    ChartTools.SetColorAndUpdateColorWPF(ref viewPolar.m_listAnnotations[i].m_lineStyleArrow.m_color,
                        colorViewMinorGrid, ref viewPolar.m_listAnnotations[i].m_lineStyleArrow.m_colorUI);
                    ChartTools.SetColorAndUpdateColorWPF(ref viewPolar.m_listAnnotations[i].m_fill.m_color,
                        colorAnnotationBorderColor, ref viewPolar.m_listAnnotations[i].m_fill.m_colorUI);
                    ChartTools.SetColorAndUpdateColorWPF(ref viewPolar.m_listAnnotations[i].m_fill.m_colorGradient,
                        colorAnnotationBackgroundColor,
                        ref viewPolar.m_listAnnotations[i].m_fill.m_colorGradientUI);
                    ChartTools.SetColorAndUpdateColorWPF(ref viewPolar.m_listAnnotations[i].m_textStyle.m_color,
                        colorAnnotationTextColor, ref viewPolar.m_listAnnotations[i].m_textStyle.m_colorUI);
                }
                if (theme.CustomPaletteStepsChanged) {
                    alphad = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(CreatePaletteThemeColors(theme, viewPolar.Axes.Count));
                } else {
                    alphad = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(CreateGradientThemeColors(theme, viewPolar.Axes.Count, rect));
                }
                // The loop runs to the length of the generated array, not to the axis count, so
                // the array must hold one colour per polar axis.
                for (int i = 0; i < alphad.Length; i++) {
                    ColorRD axisLabelsColor2 = col1;
                    ColorRD axisTitleColor2 = axisTitleColor0;
                    ColorRD axisColor = col1;
                    if (theme.MultiColorAxis) {
                        axisLabelsColor2 = alphad[i].CalculateGradient(zoomRect, 50);
                        if (!theme.ForceLabelsWhite) {
                            axisTitleColor2 = axisLabelsColor2;
                        }
                        axisColor = axisTitleColor2.CalculateGradient(axisLabelsColor2, 50);
                    }

                    // On a polar axis, the line, units and title take the axis colour. The angular
                    // grid line uses the major-grid alpha, and all grid label colours take the
                    // title colour.
                    ChartTools.SetColorAndUpdateColorWPF(ref viewPolar.Axes[i].m_axisColor, axisLabelsColor2,
                        ref viewPolar.Axes[i].m_axisColorUI);
                    ChartTools.SetColorAndUpdateColorWPF(ref viewPolar.Axes[i].m_units.m_color, axisLabelsColor2,
                        ref viewPolar.Axes[i].m_units.m_colorUI);
                    ChartTools.SetColorAndUpdateColorWPF(ref viewPolar.Axes[i].m_gridOptionsAngular.m_color,
                        ((ColorRD)ColorWithAlpha((Color)axisColor, alphaMajorGrid)),
                        ref viewPolar.Axes[i].m_gridOptionsAngular.m_colorUI);
                    ChartTools.SetColorAndUpdateColorWPF(ref viewPolar.Axes[i].m_gridOptionsAngular.m_colLabelColor, axisTitleColor2,
                        ref viewPolar.Axes[i].m_gridOptionsAngular.m_colLabelColorUI);
                    
                    ChartTools.SetColorAndUpdateColorWPF(ref viewPolar.Axes[i].m_title.m_color, axisLabelsColor2,
                        ref viewPolar.Axes[i].m_title.m_colorUI);
                    ChartTools.SetColorAndUpdateColorWPF(ref viewPolar.Axes[i].m_scaleNib.m_colorRD,
                        axisLabelsColor2.CalculateGradient(ColorRD.White, 30),
                        ref viewPolar.Axes[i].m_scaleNib.m_colorUI);
                    
                    ChartTools.SetColorAndUpdateColorWPF(ref viewPolar.Axes[i].m_majorGrid.m_colLabelColor, axisTitleColor2,
                        ref viewPolar.Axes[i].m_majorGrid.m_colLabelColorUI);
                    ChartTools.SetColorAndUpdateColorWPF(ref viewPolar.Axes[i].m_minorGrid.m_colLabelColor, axisTitleColor2,
                        ref viewPolar.Axes[i].m_minorGrid.m_colLabelColorUI);
                    ChartTools.SetColorAndUpdateColorWPF(ref viewPolar.Axes[i].m_majorTickStyle.m_color,
                        ((ColorRD)ColorWithAlpha((Color)axisColor, alphaMajorTicks)),
                        ref viewPolar.Axes[i].m_majorTickStyle.m_colorUI);
                    ChartTools.SetColorAndUpdateColorWPF(ref viewPolar.Axes[i].m_minorTickStyle.m_color,
                        ((ColorRD)ColorWithAlpha((Color)axisColor, alphaMinorTicks)),
                        ref viewPolar.Axes[i].m_minorTickStyle.m_colorUI);
                    ChartTools.SetColorAndUpdateColorWPF(ref viewPolar.Axes[i].m_majorGrid.m_color,
                        ((ColorRD)ColorWithAlpha((Color)axisColor, alphaMajorGrid)),
                        ref viewPolar.Axes[i].m_majorGrid.m_colorUI);
                    ChartTools.SetColorAndUpdateColorWPF(ref viewPolar.Axes[i].m_minorGrid.m_color,
                        ((ColorRD)ColorWithAlpha((Color)axisColor, alphaMinorGrid)),
                        ref viewPolar.Axes[i].m_minorGrid.m_colorUI);
                }
                // The polar legend box is optional and receives the full set of legend colours
                // when present.
                if (viewPolar.m_legendBox != null) {
                    ChartTools.SetColorAndUpdateColorWPF(ref viewPolar.m_legendBox.m_fill.m_color, colorDataCursorResultTableFirstColumnFill,
                        ref viewPolar.m_legendBox.m_fill.m_colorUI);
                    ChartTools.SetColorAndUpdateColorWPF(ref viewPolar.m_legendBox.m_fill.m_colorGradient,
                        colorDataCursorResultTableFirstColumnFillGrad,
                        ref viewPolar.m_legendBox.m_fill.m_colorGradientUI);
                    ChartTools.SetColorAndUpdateColorWPF(ref viewPolar.m_legendBox.m_colorBorder,
                        colorDataCursorResultTableSecondColumnFill, ref viewPolar.m_legendBox.m_colorBorderUI);
                    ChartTools.SetColorAndUpdateColorWPF(ref viewPolar.m_legendBox.m_colorCategory,
                        colorDataCursorResultTableSecondColumnFillGrad,
                        ref viewPolar.m_legendBox.m_colorCategoryUI);
                    ChartTools.SetColorAndUpdateColorWPF(ref viewPolar.m_legendBox.m_colorSeriesTitle, legendTextColor,
                        ref viewPolar.m_legendBox.m_colorSeriesTitleUI);
                    ChartTools.SetColorAndUpdateColorWPF(ref viewPolar.m_legendBox.m_colorCheckBox,
                        colorDataCursorResultTableSecondColumnCheckBoxFill,
                        ref viewPolar.m_legendBox.m_colorCheckBoxUI);
                    ChartTools.SetColorAndUpdateColorWPF(ref viewPolar.m_legendBox.m_colorCheckMark,
                        colorDataCursorResultTableSecondColumnCheckBoxCHeckMarkFill,
                        ref viewPolar.m_legendBox.m_colorCheckMarkUI);
                    ChartTools.SetColorAndUpdateColorWPF(ref viewPolar.m_legendBox.m_shadow.m_color,
                        colorDataCursorResultTableThirdColumnFill, ref viewPolar.m_legendBox.m_shadow.m_colorUI);
                    ChartTools.SetColorAndUpdateColorWPF(ref viewPolar.m_legendBox.m_colorSeriesValue,
                        colorDataCursorResultTableThirdColumnFillGrad,
                        ref viewPolar.m_legendBox.m_colorSeriesValueUI);
                    ChartTools.SetColorAndUpdateColorWPF(ref viewPolar.m_legendBox.m_colorUnits, colorDataCursorResultTableFourthColumnFill,
                        ref viewPolar.m_legendBox.m_colorUnitsUI);
                }
            }
            // The Smith block recolours the graph fill, zoom rectangles, annotations, child
            // series, event markers, its single axis and the legend.
            if (m_viewSmith != null) {
                ViewSmith
                    viewSmith =
                        m_viewSmith;
                if (viewSmith.m_fillGraph != null) {
                    ChartTools.SetColorAndUpdateColorWPF(ref viewSmith.m_fillGraph.m_color, colorViewBackgroundColor,
                        ref viewSmith.m_fillGraph.m_colorUI);
                    ChartTools.SetColorAndUpdateColorWPF(ref viewSmith.m_fillGraph.m_colorGradient, colorViewBackgroundGradientColor,
                        ref viewSmith.m_fillGraph.m_colorGradientUI);
                }
                ZoomPanOptionsRound zoomPanOptionsRound = viewSmith.GetZoomPanOptions();
                if (zoomPanOptionsRound != null) {
                    if (zoomPanOptionsRound.m_zoomRectLine != null) {
                        ChartTools.SetColorAndUpdateColorWPF(ref zoomPanOptionsRound.m_zoomRectLine.m_color, colorZoomRectLineColor,
                            ref zoomPanOptionsRound.m_zoomRectLine.m_colorUI);
                    }
                    if (zoomPanOptionsRound.m_zoomRectFill != null) {
                        ChartTools.SetColorAndUpdateColorWPF(ref zoomPanOptionsRound.m_zoomRectFill.m_color, colorZoomRectFillColor,
                            ref zoomPanOptionsRound.m_zoomRectFill.m_colorUI);
                    }
                    if (zoomPanOptionsRound.m_zoomOutRectLine != null) {
                        ChartTools.SetColorAndUpdateColorWPF(ref zoomPanOptionsRound.m_zoomOutRectLine.m_color,
                            colorZoomOutRectLineColor, ref zoomPanOptionsRound.m_zoomOutRectLine.m_colorUI);
                    }
                    if (zoomPanOptionsRound.m_zoomOutRectFill != null) {
                        ChartTools.SetColorAndUpdateColorWPF(ref zoomPanOptionsRound.m_zoomOutRectFill.m_color,
                            colorZoomOutRectFillColor, ref zoomPanOptionsRound.m_zoomOutRectFill.m_colorUI);
                    }
                }
                // The Smith annotation list is used without a null check.
                for (int i = 0; i < viewSmith.m_listAnnotations.Count; i++) {
                    ChartTools.SetColorAndUpdateColorWPF(ref viewSmith.m_listAnnotations[i].m_lineStyleBorder.m_color,
                        colorViewMajorGrid, ref viewSmith.m_listAnnotations[i].m_lineStyleBorder.m_colorUI);
                    ChartTools.SetColorAndUpdateColorWPF(ref viewSmith.m_listAnnotations[i].m_lineStyleArrow.m_color,
                        colorViewMinorGrid, ref viewSmith.m_listAnnotations[i].m_lineStyleArrow.m_colorUI);
                    ChartTools.SetColorAndUpdateColorWPF(ref viewSmith.m_listAnnotations[i].m_fill.m_color,
                        colorAnnotationBorderColor, ref viewSmith.m_listAnnotations[i].m_fill.m_colorUI);
                    ChartTools.SetColorAndUpdateColorWPF(ref viewSmith.m_listAnnotations[i].m_fill.m_colorGradient,
                        colorAnnotationBackgroundColor,
                        ref viewSmith.m_listAnnotations[i].m_fill.m_colorGradientUI);
                    ChartTools.SetColorAndUpdateColorWPF(ref viewSmith.m_listAnnotations[i].m_textStyle.m_color,
                        colorAnnotationTextColor, ref viewSmith.m_listAnnotations[i].m_textStyle.m_colorUI);
                }
                // The colour array is sized to all children, not just to series.
                List<RoundItemBase> seriesList = viewSmith.GetChildsList();
                if (theme.CustomPaletteStepsChanged) {
                    alphad = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(CreatePaletteThemeColors(theme, seriesList.Count));
                } else {
                    alphad = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(CreateGradientThemeColors(theme, seriesList.Count, rect));
                }
                for (int i = 0; i < seriesList.Count; i++) {
                    // Children that are not SeriesBaseRound are skipped, but they still use up a
                    // colour index. For children [series, other, series], the second series gets
                    // alphad[2].
                    SeriesBaseRound seriesBaseRound = seriesList[i] as SeriesBaseRound;
                    if (seriesBaseRound != null) {
                        ChartTools.SetColorAndUpdateColorWPF(ref seriesBaseRound.m_lineStyle.m_color, alphad[i],
                            ref seriesBaseRound.m_lineStyle.m_colorUI);
                        // The point colour is blended toward white by a fixed 20, not by the
                        // theme's grStrength.
                        ChartTools.SetColorAndUpdateColorWPF(ref seriesBaseRound.m_pointStyle.m_color1RD,
                            alphad[i].CalculateGradient(ColorRD.White, 20),
                            ref seriesBaseRound.m_pointStyle.m_color1UI);
                    }
                }
                // Smith event markers always take per-marker colours. There is no MultiColorSeries
                // switch here, unlike the XY and polar views.
                List<SmithEventMarker> listEventMarkers = viewSmith.m_listEventMarkers;
                if (theme.CustomPaletteStepsChanged) {
                    alphad = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(CreatePaletteThemeColors(theme, listEventMarkers.Count));
                } else {
                    alphad = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(CreateGradientThemeColors(theme, listEventMarkers.Count, rect));
                }
                for (int i = 0; i < listEventMarkers.Count; i++) {
                    ChartTools.SetColorAndUpdateColorWPF(ref listEventMarkers[i].m_symbol.m_color1RD, alphad[i],
                        ref listEventMarkers[i].m_symbol.m_color1UI);
                }
                // The Smith view has one axis, so a single-colour array is built and only
                // alphad[0] is read.
                if (theme.CustomPaletteStepsChanged) {
                    alphad = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(CreatePaletteThemeColors(theme, 1));
                } else {
                    alphad = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(CreateGradientThemeColors(theme, 1, rect));
                }
                ColorRD axisLabelsColor2 = col1;
                ColorRD axisTitleColor2 = axisTitleColor0;
                ColorRD axisColor = col1;
                if (theme.MultiColorAxis) {
                    axisLabelsColor2 = alphad[0].CalculateGradient(zoomRect, 50);
                    if (!theme.ForceLabelsWhite) {
                        axisTitleColor2 = axisLabelsColor2;
                    }
                    axisColor = axisTitleColor2.CalculateGradient(axisLabelsColor2, 50);
                }
                // The real, imaginary and angular grid lines use the major-grid alpha, and angular
                // ticks use the major-tick alpha. All grid label colours take the title colour,
                // while the axis line and units take the axis colour.
                ChartTools.SetColorAndUpdateColorWPF(ref viewSmith.m_Axis.m_GridOptionsReal.m_color,
                    (ColorRD)ColorWithAlpha((Color)axisColor, alphaMajorGrid),
                    ref viewSmith.m_Axis.m_GridOptionsReal.m_colorUI);
                ChartTools.SetColorAndUpdateColorWPF(ref viewSmith.m_Axis.m_gridOptionsAngular.m_color,
                    (ColorRD)ColorWithAlpha((Color)axisColor, alphaMajorGrid),
                    ref viewSmith.m_Axis.m_gridOptionsAngular.m_colorUI);
                ChartTools.SetColorAndUpdateColorWPF(ref viewSmith.m_Axis.m_gridOptionsAngular.m_colLabelColor, axisTitleColor2,
                    ref viewSmith.m_Axis.m_gridOptionsAngular.m_colLabelColorUI);
                ChartTools.SetColorAndUpdateColorWPF(ref viewSmith.m_Axis.m_AngularTickStyle.m_color,
                    (ColorRD)ColorWithAlpha((Color)axisColor, alphaMajorTicks),
                    ref viewSmith.m_Axis.m_AngularTickStyle.m_colorUI);
                ChartTools.SetColorAndUpdateColorWPF(ref viewSmith.m_Axis.m_GridOptionsReal.m_colLabelColor, axisTitleColor2,
                    ref viewSmith.m_Axis.m_GridOptionsReal.m_colLabelColorUI);
                ChartTools.SetColorAndUpdateColorWPF(ref viewSmith.m_Axis.m_GridOptionsImg.m_colLabelColor, axisTitleColor2,
                    ref viewSmith.m_Axis.m_GridOptionsImg.m_colLabelColorUI);
                ChartTools.SetColorAndUpdateColorWPF(ref viewSmith.m_Axis.m_GridOptionsImg.m_color,
                    (ColorRD)ColorWithAlpha((Color)axisColor, alphaMajorGrid),
                    ref viewSmith.m_Axis.m_GridOptionsImg.m_colorUI);
                ChartTools.SetColorAndUpdateColorWPF(ref viewSmith.m_Axis.m_axisColor, axisLabelsColor2, ref viewSmith.m_Axis.m_axisColorUI);
                ChartTools.SetColorAndUpdateColorWPF(ref viewSmith.m_Axis.m_units.m_color, axisLabelsColor2, ref viewSmith.m_Axis.m_units.m_colorUI);
                // The Smith legend box is optional and receives the full set of legend colours
                // when present.
                if (viewSmith.m_legendBox != null) {
                    ChartTools.SetColorAndUpdateColorWPF(ref viewSmith.m_legendBox.m_fill.m_color, colorDataCursorResultTableFirstColumnFill,
                        ref viewSmith.m_legendBox.m_fill.m_colorUI);
                    ChartTools.SetColorAndUpdateColorWPF(ref viewSmith.m_legendBox.m_fill.m_colorGradient,
                        colorDataCursorResultTableFirstColumnFillGrad,
                        ref viewSmith.m_legendBox.m_fill.m_colorGradientUI);
                    ChartTools.SetColorAndUpdateColorWPF(ref viewSmith.m_legendBox.m_colorBorder,
                        colorDataCursorResultTableSecondColumnFill, ref viewSmith.m_legendBox.m_colorBorderUI);
                    ChartTools.SetColorAndUpdateColorWPF(ref viewSmith.m_legendBox.m_colorCategory,
                        colorDataCursorResultTableSecondColumnFillGrad,
                        ref viewSmith.m_legendBox.m_colorCategoryUI);
                    ChartTools.SetColorAndUpdateColorWPF(ref viewSmith.m_legendBox.m_colorSeriesTitle, legendTextColor,
                        ref viewSmith.m_legendBox.m_colorSeriesTitleUI);
                    ChartTools.SetColorAndUpdateColorWPF(ref viewSmith.m_legendBox.m_colorCheckBox,
                        colorDataCursorResultTableSecondColumnCheckBoxFill,
                        ref viewSmith.m_legendBox.m_colorCheckBoxUI);
                    ChartTools.SetColorAndUpdateColorWPF(ref viewSmith.m_legendBox.m_colorCheckMark,
                        colorDataCursorResultTableSecondColumnCheckBoxCHeckMarkFill,
                        ref viewSmith.m_legendBox.m_colorCheckMarkUI);
                    ChartTools.SetColorAndUpdateColorWPF(ref viewSmith.m_legendBox.m_shadow.m_color,
                        colorDataCursorResultTableThirdColumnFill, ref viewSmith.m_legendBox.m_shadow.m_colorUI);
                    ChartTools.SetColorAndUpdateColorWPF(ref viewSmith.m_legendBox.m_colorSeriesValue,
                        colorDataCursorResultTableThirdColumnFillGrad,
                        ref viewSmith.m_legendBox.m_colorSeriesValueUI);
                    ChartTools.SetColorAndUpdateColorWPF(ref viewSmith.m_legendBox.m_colorUnits, colorDataCursorResultTableFourthColumnFill,
                        ref viewSmith.m_legendBox.m_colorUnitsUI);
                }
            }
            // The pie view recolours only its annotations, slices and legend box, and each is
            // null-checked.
            if (m_viewPie3D != null) {
                ViewPie3D
                    viewPie =
                        m_viewPie3D;
                if (viewPie.m_listAnnotations != null) {
                    foreach (Annotation3DPie annotation in viewPie.m_listAnnotations) {
                        ChartTools.SetColorAndUpdateColorWPF(ref annotation.m_lineStyleBorder.m_color, colorViewMajorGrid,
                            ref annotation.m_lineStyleBorder.m_colorUI);
                        ChartTools.SetColorAndUpdateColorWPF(ref annotation.m_lineStyleArrow.m_color, colorViewMinorGrid,
                            ref annotation.m_lineStyleArrow.m_colorUI);
                        ChartTools.SetColorAndUpdateColorWPF(ref annotation.m_fill.m_color, colorAnnotationBorderColor,
                            ref annotation.m_fill.m_colorUI);
                        ChartTools.SetColorAndUpdateColorWPF(ref annotation.m_fill.m_colorGradient, colorAnnotationBackgroundColor,
                            ref annotation.m_fill.m_colorGradientUI);
                        ChartTools.SetColorAndUpdateColorWPF(ref annotation.m_textStyle.m_color, colorAnnotationTextColor,
                            ref annotation.m_textStyle.m_colorUI);
                    }
                }
                // Each pie slice takes alphad[i] at the theme alpha. The companion field here is
                // m_colorPieUI.
                if (viewPie.m_listPieItems != null) {
                    if (theme.CustomPaletteStepsChanged) {
                        alphad = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(CreatePaletteThemeColors(theme, viewPie.m_listPieItems.Count));
                    } else {
                        alphad = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(CreateGradientThemeColors(theme, viewPie.m_listPieItems.Count, rect));
                    }
                    for (int i = 0; i < viewPie.m_listPieItems.Count; i++) {
                        ChartTools.SetColorAndUpdateColorWPF(ref viewPie.m_listPieItems[i].m_color,
                            (ColorRD)ColorWithAlpha((Color)alphad[i], alpha),
                            ref viewPie.m_listPieItems[i].m_colorPieUI);
                    }
                }
                // The pie legend gets the same legend colours as the other legends, except that no
                // category colour is set.
                if (viewPie.m_legendBox3DPie != null) {
                    ChartTools.SetColorAndUpdateColorWPF(ref viewPie.m_legendBox3DPie.m_fill.m_color,
                        colorDataCursorResultTableFirstColumnFill,
                        ref viewPie.m_legendBox3DPie.m_fill.m_colorUI);
                    ChartTools.SetColorAndUpdateColorWPF(ref viewPie.m_legendBox3DPie.m_fill.m_colorGradient,
                        colorDataCursorResultTableFirstColumnFillGrad,
                        ref viewPie.m_legendBox3DPie.m_fill.m_colorGradientUI);
                    ChartTools.SetColorAndUpdateColorWPF(ref viewPie.m_legendBox3DPie.m_colorBorder,
                        colorDataCursorResultTableSecondColumnFill, ref viewPie.m_legendBox3DPie.m_colorBorderUI);
                    ChartTools.SetColorAndUpdateColorWPF(ref viewPie.m_legendBox3DPie.m_colorSeriesTitle, legendTextColor,
                        ref viewPie.m_legendBox3DPie.m_colorSeriesTitleUI);
                    ChartTools.SetColorAndUpdateColorWPF(ref viewPie.m_legendBox3DPie.m_colorCheckBox,
                        colorDataCursorResultTableSecondColumnCheckBoxFill,
                        ref viewPie.m_legendBox3DPie.m_colorCheckBoxUI);
                    ChartTools.SetColorAndUpdateColorWPF(ref viewPie.m_legendBox3DPie.m_colorCheckMark,
                        colorDataCursorResultTableSecondColumnCheckBoxCHeckMarkFill,
                        ref viewPie.m_legendBox3DPie.m_colorCheckMarkUI);
                    ChartTools.SetColorAndUpdateColorWPF(ref viewPie.m_legendBox3DPie.m_shadow.m_color,
                        colorDataCursorResultTableThirdColumnFill,
                        ref viewPie.m_legendBox3DPie.m_shadow.m_colorUI);
                    ChartTools.SetColorAndUpdateColorWPF(ref viewPie.m_legendBox3DPie.m_colorSeriesValue,
                        colorDataCursorResultTableThirdColumnFillGrad,
                        ref viewPie.m_legendBox3DPie.m_colorSeriesValueUI);
                    ChartTools.SetColorAndUpdateColorWPF(ref viewPie.m_legendBox3DPie.m_colorUnits,
                        colorDataCursorResultTableFourthColumnFill,
                        ref viewPie.m_legendBox3DPie.m_colorUnitsUI);
                }
            }
            // The horizontal scroll-bar list is enumerated without a null check. Background,
            // border, button shape, button symbol and thumb take the scroll-bar locals in that
            // order.
            foreach (HorizontalScrollBar horizontalScrollBar in m_listHorizontalScrollBars) {
                ChartTools.SetColorAndUpdateColorWPF(ref horizontalScrollBar.m_backgroundFill.m_color, allAxisBorderColor,
                    ref horizontalScrollBar.m_backgroundFill.m_colorUI);
                ChartTools.SetColorAndUpdateColorWPF(ref horizontalScrollBar.m_backgroundFill.m_colorGradient,
                    tickFillColors0, ref horizontalScrollBar.m_backgroundFill.m_colorGradientUI);
                ChartTools.SetColorAndUpdateColorWPF(ref horizontalScrollBar.m_border.m_color1, tickLineColors0,
                    ref horizontalScrollBar.m_border.m_color1UI);
                ChartTools.SetColorAndUpdateColorWPF(ref horizontalScrollBar.m_border.m_color2, nibFillColors0,
                    ref horizontalScrollBar.m_border.m_color2UI);
                ChartTools.SetColorAndUpdateColorWPF(ref horizontalScrollBar.m_buttonOptions.m_buttonShape.m_colorBorderRD,
                    negativeTickFillColors0,
                    ref horizontalScrollBar.m_buttonOptions.m_buttonShape.m_colorBorderUI);
                ChartTools.SetColorAndUpdateColorWPF(ref horizontalScrollBar.m_buttonOptions.m_buttonShape.m_color1RD,
                    negativeTickLineColors0,
                    ref horizontalScrollBar.m_buttonOptions.m_buttonShape.m_color1UI);
                ChartTools.SetColorAndUpdateColorWPF(ref horizontalScrollBar.m_buttonOptions.m_buttonShape.m_color2RD,
                    negativeTickShadowColors0,
                    ref horizontalScrollBar.m_buttonOptions.m_buttonShape.m_color2UI);
                ChartTools.SetColorAndUpdateColorWPF(ref horizontalScrollBar.m_buttonOptions.m_symbol.m_color1RD,
                    nibBorderColor, ref horizontalScrollBar.m_buttonOptions.m_symbol.m_color1UI);
                ChartTools.SetColorAndUpdateColorWPF(ref horizontalScrollBar.m_buttonOptions.m_symbol.m_color2RD, nibFillColor,
                    ref horizontalScrollBar.m_buttonOptions.m_symbol.m_color2UI);
                ChartTools.SetColorAndUpdateColorWPF(ref horizontalScrollBar.m_buttonOptions.m_symbol.m_colorBorderRD,
                    nibGripMarkerColors0, ref horizontalScrollBar.m_buttonOptions.m_symbol.m_colorBorderUI);
                ChartTools.SetColorAndUpdateColorWPF(ref horizontalScrollBar.m_scrollThumbOptions.m_buttonShape.m_colorBorderRD,
                    scrollBarNibGripMarkerDarkColor,
                    ref horizontalScrollBar.m_scrollThumbOptions.m_buttonShape.m_colorBorderUI);
                ChartTools.SetColorAndUpdateColorWPF(ref horizontalScrollBar.m_scrollThumbOptions.m_buttonShape.m_color1RD,
                    scrollBarNibGripMarkerColor,
                    ref horizontalScrollBar.m_scrollThumbOptions.m_buttonShape.m_color1UI);
                ChartTools.SetColorAndUpdateColorWPF(ref horizontalScrollBar.m_scrollThumbOptions.m_buttonShape.m_color2RD,
                    scrollBarNibGripMarkerLightColor,
                    ref horizontalScrollBar.m_scrollThumbOptions.m_buttonShape.m_color2UI);
            }
            // Vertical scroll bars receive exactly the same colour for each part as the horizontal
            // ones, and this list is also enumerated without a null check.
            foreach (VerticalScrollBar verticalScrollBar in m_listVerticalScrollBars) {
                ChartTools.SetColorAndUpdateColorWPF(ref verticalScrollBar.m_backgroundFill.m_color, allAxisBorderColor,
                    ref verticalScrollBar.m_backgroundFill.m_colorUI);
                ChartTools.SetColorAndUpdateColorWPF(ref verticalScrollBar.m_backgroundFill.m_colorGradient,
                    tickFillColors0, ref verticalScrollBar.m_backgroundFill.m_colorGradientUI);
                ChartTools.SetColorAndUpdateColorWPF(ref verticalScrollBar.m_border.m_color1, tickLineColors0,
                    ref verticalScrollBar.m_border.m_color1UI);
                ChartTools.SetColorAndUpdateColorWPF(ref verticalScrollBar.m_border.m_color2, nibFillColors0,
                    ref verticalScrollBar.m_border.m_color2UI);
                ChartTools.SetColorAndUpdateColorWPF(ref verticalScrollBar.m_buttonOptions.m_buttonShape.m_colorBorderRD,
                    negativeTickFillColors0,
                    ref verticalScrollBar.m_buttonOptions.m_buttonShape.m_colorBorderUI);
                ChartTools.SetColorAndUpdateColorWPF(ref verticalScrollBar.m_buttonOptions.m_buttonShape.m_color1RD,
                    negativeTickLineColors0,
                    ref verticalScrollBar.m_buttonOptions.m_buttonShape.m_color1UI);
                ChartTools.SetColorAndUpdateColorWPF(ref verticalScrollBar.m_buttonOptions.m_buttonShape.m_color2RD,
                    negativeTickShadowColors0,
                    ref verticalScrollBar.m_buttonOptions.m_buttonShape.m_color2UI);
                ChartTools.SetColorAndUpdateColorWPF(ref verticalScrollBar.m_buttonOptions.m_symbol.m_color1RD,
                    nibBorderColor, ref verticalScrollBar.m_buttonOptions.m_symbol.m_color1UI);
                ChartTools.SetColorAndUpdateColorWPF(ref verticalScrollBar.m_buttonOptions.m_symbol.m_color2RD, nibFillColor,
                    ref verticalScrollBar.m_buttonOptions.m_symbol.m_color2UI);
                ChartTools.SetColorAndUpdateColorWPF(ref verticalScrollBar.m_buttonOptions.m_symbol.m_colorBorderRD, nibGripMarkerColors0,
                    ref verticalScrollBar.m_buttonOptions.m_symbol.m_colorBorderUI);
                ChartTools.SetColorAndUpdateColorWPF(ref verticalScrollBar.m_scrollThumbOptions.m_buttonShape.m_colorBorderRD,
                    scrollBarNibGripMarkerDarkColor,
                    ref verticalScrollBar.m_scrollThumbOptions.m_buttonShape.m_colorBorderUI);
                ChartTools.SetColorAndUpdateColorWPF(ref verticalScrollBar.m_scrollThumbOptions.m_buttonShape.m_color1RD,
                    scrollBarNibGripMarkerColor,
                    ref verticalScrollBar.m_scrollThumbOptions.m_buttonShape.m_color1UI);
                ChartTools.SetColorAndUpdateColorWPF(ref verticalScrollBar.m_scrollThumbOptions.m_buttonShape.m_color2RD,
                    scrollBarNibGripMarkerLightColor,
                    ref verticalScrollBar.m_scrollThumbOptions.m_buttonShape.m_color2UI);
            }
            // The applied theme is recorded (and ThemeColorChanged raised) only after every view has been recoloured.
            ActiveColorTheme = theme.colorTheme;
        }
    }
}

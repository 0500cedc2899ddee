/*
 * Copies a theme's colours onto the chart's title, background, views and scroll bars.
 * ApplyThemeColors first derives a shared set of colours from the ThemeBasics object: text, axis,
 * tick, annotation, zoom-rectangle, legend and scroll-bar colours. It then walks each view that
 * exists (XY, 3D, polar, Smith and 3D pie) and finally the horizontal and vertical scroll bars,
 * writing those colours with SetCurrentValue. Per-item colours come from a palette array that is
 * rebuilt for each collection with exactly that collection's count. The palette comes from hue
 * steps around MasterHueDeg (amxie), or from the theme's custom step colours (amxif through
 * getCustomPaletteColor) when CustomPaletteStepsChanged is set, while cursors use amxig. The
 * helpers at the end replace or invert alpha channels and interpolate colours channel by channel.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Markup;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Series3D;
using ElvaRo.WPF.ChartingMVVM.SeriesPolar;
using ElvaRo.WPF.ChartingMVVM.SeriesRound;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.Titles;
using ElvaRo.WPF.ChartingMVVM.Views;
using ElvaRo.WPF.ChartingMVVM.Views.View3D;
using ElvaRo.WPF.ChartingMVVM.Views.ViewPie3D;
using ElvaRo.WPF.ChartingMVVM.Views.ViewPolar;
using ElvaRo.WPF.ChartingMVVM.Views.ViewRound;
using ElvaRo.WPF.ChartingMVVM.Views.ViewSmith;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;

namespace ElvaRo.WPF.ChartingMVVM;

public sealed partial class LightningChart : System.Windows.Controls.ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable, IComponentConnector
{
    /// <summary>
    /// Reads the theme once into locals, then paints the title and background, then each view whose
    /// field is non-null in the order XY, 3D, polar, Smith, 3D pie, and finally every scroll bar.
    /// The view blocks are independent, so a chart that holds only one view touches only that
    /// view's elements. Every write goes through SetCurrentValue, which in WPF changes a dependency
    /// property's effective value without replacing its value source, so bindings and styles on
    /// these properties stay attached.
    /// </summary>
    private void ApplyThemeColors(ThemeBasics theme)
    {
        // Platform conversion of the theme's zoom-rectangle colour. It is the blend target for
        // paletteBaseColor (strength 20) and for every multi-colour axis line (strength 50). The
        // zoom rectangles themselves take theme.ZoomRectcolor directly with fixed alphas further
        // down.
        ColorRD zoomRectColor = ExtensionsClass.ToCurrentPlat(theme.ZoomRectcolor);
        ColorRD gradientTargetColor = theme.ColorToGradient;
        // Shared by every section. Before indexing it, each block reassigns it with a length equal
        // to the collection it is about to colour, so palette[i] stays in range for every i below
        // that count. A moved or copied block must keep its own assignment, or it would index an
        // array sized for another collection.
        ColorRD[] palette = null;
        // Alpha, cast to a byte when applied, used for filled areas: polygon series, high-low
        // fills, 3D polygons and rectangles, polar areas, sectors and pie slices.
        int alphaLevel = theme.AlphaLevel;
        ColorRD titleColor = theme.ChartTitleColor;
        ColorRD legendTextColor = theme.LegendTextColor;
        ColorRD axisTitleColor = theme.AxisTitleColor;
        // Single colour for chart and polar event-marker symbols when MultiColorSeries is off;
        // with it on, those markers take palette entries instead.
        ColorRD clrMarkerPointer = theme.MarkerSingleColor;
        // Base colour for the hue-step palettes: an opaque HSVA colour at the master hue,
        // saturation and strength, blended toward zoomRectColor with strength 20. It is passed to
        // amxie as masterColor, where every generated colour is pulled toward it, so automatic
        // palettes share one tint. The custom-step palette from amxif does not use it.
        ColorRD paletteBaseColor = ChartTools.CalcGradient(ChartTools.ColorHSVA(theme.MasterHueDeg, theme.ColorSaturation, theme.ColorStrength, 1.0), zoomRectColor, 20.0);
        // Overrides the three text colours with opaque white; alpha 1.0 becomes 255 in amxhy. In
        // every axis loop below, this flag also keeps the axis labels at this white even when
        // MultiColorAxis gives the axis line a palette colour.
        if (theme.ForceLabelsWhite)
        {
            legendTextColor = amxhy(255, 255, 255, 1.0);
            titleColor = amxhy(255, 255, 255, 1.0);
            axisTitleColor = amxhy(255, 255, 255, 1.0);
        }
        // Default colour for axis lines and ticks; MultiColorAxis replaces it per axis with a
        // palette-derived colour.
        ColorRD axisColor = theme.AxisColor;
        // Blend strength for most series shading. Point fills and bands blend toward
        // gradientTargetColor. Error bars, bar fills, high-low fills and polar points blend toward
        // white or black.
        double gradientStrength = theme.GradientStrength;
        ColorRD backgroundColor = theme.BackgroundColor;
        ColorRD backgroundGradientColor = theme.BackgroundGradientColor;
        ColorRD graphBackgroundColor = theme.GraphBackgroundColor;
        ColorRD graphBackgroundGradientColor = theme.GraphBackgroundGradientColor;
        ColorRD borderColor = theme.BorderColor;
        // Tick and grid transparency applied through amxhz, which changes only the alpha of
        // tickColor. Major ticks use 160, minor ticks and major grid lines use 160 / 2 = 80, and
        // minor grid lines use 80 / 2 = 40.
        int majorTickAlpha = 160;
        int minorTickAlpha = majorTickAlpha / 2;
        ColorRD annotationBorderColor = theme.AnnotationBorderColor;
        // Annotation arrows and fill gradients keep the border colour's RGB with a fixed alpha of
        // 150.
        ColorRD annotationArrowColor = amxib(theme.AnnotationBorderColor, 150);
        // Fill alpha is the border alpha minus 30, clamped at zero. A border alpha of 200 gives
        // 170. A border alpha of 20 gives 20 - 30 = -10, which the conditional replaces with 0, so
        // the fill becomes fully transparent instead of the negative value reaching the byte cast.
        ColorRD annotationFillColor = amxib(theme.AnnotationBorderColor, (theme.AnnotationBorderColor.A - 30 > 0) ? (theme.AnnotationBorderColor.A - 30) : 0);
        ColorRD annotationFillGradientColor = amxib(theme.AnnotationBorderColor, 150);
        ColorRD annotationTextColor = theme.AnnotationTextColor;
        // Zoom-in and zoom-out rectangles share colours: outlines at alpha 150 and fills at alpha
        // 50, all with the RGB of theme.ZoomRectcolor. These four values are reused by the XY,
        // polar and Smith views.
        ColorRD zoomRectLineColor = amxib(theme.ZoomRectcolor, 150);
        ColorRD zoomOutRectLineColor = amxib(theme.ZoomRectcolor, 150);
        ColorRD zoomRectFillColor = amxib(theme.ZoomRectcolor, 50);
        ColorRD zoomOutRectFillColor = amxib(theme.ZoomRectcolor, 50);
        // Scroll-bar background, border and arrow-symbol colours keep the RGB of
        // ScrollBarBackgroundFillColor and differ only by alpha. The background fill and its
        // gradient use 150 and 100, the border uses 255 and 200, and the symbol uses 230, 180 and
        // 175. They are computed once and applied identically to horizontal and vertical bars at
        // the end.
        ColorRD scrollBackColor = amxib(theme.ScrollBarBackgroundFillColor, 150);
        ColorRD scrollBackGradientColor = amxib(theme.ScrollBarBackgroundFillColor, 100);
        ColorRD scrollBorderColor1 = amxib(theme.ScrollBarBackgroundFillColor, 255);
        ColorRD scrollBorderColor2 = amxib(theme.ScrollBarBackgroundFillColor, 200);
        // Button and thumb shapes take their RGB from ScrollBarFrontFillColor. The button uses 240
        // for its border and 126 and 100 for its fills; the thumb uses 255 for its border and 80
        // and 150 for its fills.
        ColorRD buttonBorderColor = amxib(theme.ScrollBarFrontFillColor, 240);
        ColorRD buttonColor1 = amxib(theme.ScrollBarFrontFillColor, 126);
        ColorRD buttonColor2 = amxib(theme.ScrollBarFrontFillColor, 100);
        ColorRD symbolBorderColor = amxib(theme.ScrollBarBackgroundFillColor, 230);
        ColorRD symbolColor1 = amxib(theme.ScrollBarBackgroundFillColor, 180);
        ColorRD symbolColor2 = amxib(theme.ScrollBarBackgroundFillColor, 175);
        ColorRD thumbBorderColor = amxib(theme.ScrollBarFrontFillColor, 255);
        ColorRD thumbColor1 = amxib(theme.ScrollBarFrontFillColor, 80);
        ColorRD thumbColor2 = amxib(theme.ScrollBarFrontFillColor, 150);
        ColorRD sectorColor = theme.SectorSingleColor;
        // Every legend colour except the fill gradient is derived from LegendFillColor. The fill
        // gradient comes from LegendFillGradientColor blended toward black by GradientStrength.
        // Border and units text share one blend toward white (80), category text and shadow share
        // another (40), value labels use 60, and the check box is blended toward black (100). The
        // check mark is plain white. These values are reused by the legend boxes of each view.
        ColorRD legendFillColor = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(theme.LegendFillColor);
        ColorRD legendFillGradientColor = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(theme.LegendFillGradientColor).CalculateGradient(ColorRD.Black, theme.GradientStrength);
        ColorRD legendBorderColor = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(theme.LegendFillColor).CalculateGradient(ColorRD.White, 80.0);
        ColorRD legendCategoryColor = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(theme.LegendFillColor).CalculateGradient(ColorRD.White, 40.0);
        ColorRD checkBoxColor = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(theme.LegendFillColor).CalculateGradient(ColorRD.Black, 100.0);
        ColorRD checkMarkColor = ColorRD.White;
        ColorRD legendShadowColor = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(theme.LegendFillColor).CalculateGradient(ColorRD.White, 40.0);
        ColorRD valueLabelColor = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(theme.LegendFillColor).CalculateGradient(ColorRD.White, 60.0);
        ColorRD unitsColor = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(theme.LegendFillColor).CalculateGradient(ColorRD.White, 80.0);
        // The chart title takes titleColor, which is white whenever ForceLabelsWhite is set.
        m_title.SetCurrentValue(TitleBase.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(titleColor));
        // A non-default DynamicBackgroundImage loads a bitmap through GetDynamicBackgroundBitmap
        // and also applies the theme's layout and fill style. Otherwise only the image is cleared
        // and the fill style is left as it was, so a theme without an image removes a picture set
        // by an earlier call.
        if (theme.DynamicBackgroundImage != default)
        {
            m_fillBackground.m_bitmapFill.SetCurrentValue(BitmapFill.ImageProperty, GetDynamicBackgroundBitmap(theme.DynamicBackgroundImage));
            m_fillBackground.m_bitmapFill.SetCurrentValue(BitmapFill.ImageFillLayoutProperty, theme.DynamicBackgroundLayout);
            m_fillBackground.SetCurrentValue(Fill.StyleProperty, theme.DynamicBackgroundFillStyle);
        }
        else
        {
            m_fillBackground.m_bitmapFill.SetCurrentValue(BitmapFill.ImageProperty, null);
        }
        // Background colour and gradient colour are set in both cases, and the gradient direction
        // is fixed at 45.0 whatever the theme says.
        m_fillBackground.SetCurrentValue(Fill.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(backgroundColor));
        m_fillBackground.SetCurrentValue(Fill.GradientColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(backgroundGradientColor));
        m_fillBackground.SetCurrentValue(Fill.GradientDirectionProperty, 45.0);
        // XY view block, which colours in this order: graph fill, margin border, zoom rectangles,
        // axes, annotations, each series family, cursors, event markers, legend boxes and the
        // data-cursor table.
        if (m_viewXY != null)
        {
            ViewXY viewXY = m_viewXY;
            // The plot fill uses the theme's graph background pair, separate from the outer
            // background set above; the polar and Smith views reuse the same pair.
            if (viewXY.m_fillGraph != null)
            {
                viewXY.m_fillGraph.SetCurrentValue(Fill.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(graphBackgroundColor));
                viewXY.m_fillGraph.SetCurrentValue(Fill.GradientColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(graphBackgroundGradientColor));
            }
            viewXY.m_tbMarginBorder.SetCurrentValue(ThinBorder.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(borderColor));
            // Zoom colours are written only when zoom-pan options exist; the same four precomputed
            // colours serve both zoom-in and zoom-out rectangles.
            if (viewXY.m_zoomPanOptions != null)
            {
                viewXY.m_zoomPanOptions.m_zoomRectLine.SetCurrentValue(LineStyle.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(zoomRectLineColor));
                viewXY.m_zoomPanOptions.m_zoomOutRectLine.SetCurrentValue(LineStyle.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(zoomOutRectLineColor));
                viewXY.m_zoomPanOptions.m_zoomRectFill.SetCurrentValue(Fill.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(zoomRectFillColor));
                viewXY.m_zoomPanOptions.m_zoomOutRectFill.SetCurrentValue(Fill.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(zoomOutRectFillColor));
            }
            if (viewXY.m_listXAxes != null)
            {
                // One palette entry per X axis. With CustomPaletteStepsChanged the colours come
                // from the custom steps (amxif); otherwise they are hue steps tinted by
                // paletteBaseColor (amxie). The palette is built even when MultiColorAxis is off,
                // and in that case the loop never reads it.
                palette = theme.CustomPaletteStepsChanged ? ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(amxif(theme, viewXY.m_listXAxes.Count)) : ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(amxie(theme, viewXY.m_listXAxes.Count, paletteBaseColor));
                for (int i = 0; i < viewXY.m_listXAxes.Count; i++)
                {
                    ColorRD axisLineColor = axisColor;
                    ColorRD labelColor = axisTitleColor;
                    ColorRD tickColor = axisColor;
                    // With multi-colour axes, the line colour is palette[i] blended toward
                    // zoomRectColor with strength 50. Without this flag every axis keeps axisColor
                    // for the line and ticks and axisTitleColor for its labels, so all axes share
                    // one look.
                    if (theme.MultiColorAxis)
                    {
                        axisLineColor = palette[i].CalculateGradient(zoomRectColor, 50.0);
                        if (!theme.ForceLabelsWhite)
                        {
                            labelColor = axisLineColor;
                        }
                        // The tick colour blends the label colour toward the line colour. With
                        // labels forced white this gives a tone between white and the axis colour.
                        // Otherwise labelColor already equals axisLineColor, so the blend is a
                        // colour mixed with itself.
                        tickColor = labelColor.CalculateGradient(axisLineColor, 50.0);
                    }
                    viewXY.m_listXAxes[i].SetCurrentValue(AxisBase.LabelsColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(labelColor));
                    // The axis title follows the line colour rather than labelColor. Under
                    // ForceLabelsWhite with MultiColorAxis, the title therefore stays coloured
                    // while the tick labels turn white. Without MultiColorAxis the title gets
                    // axisColor.
                    viewXY.m_listXAxes[i].m_title.SetCurrentValue(TitleBase.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(axisLineColor));
                    viewXY.m_listXAxes[i].SetCurrentValue(AxisBase.AxisColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(axisLineColor));
                    // The scale nib is the line colour blended toward white with strength 30.
                    viewXY.m_listXAxes[i].m_scaleNib.SetCurrentValue(AxisDragNib.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(axisLineColor.CalculateGradient(ColorRD.White, 30.0)));
                    viewXY.m_listXAxes[i].m_majorTickStyle.SetCurrentValue(AxisTickStyle.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(amxhz(tickColor, majorTickAlpha)));
                    viewXY.m_listXAxes[i].m_minorTickStyle.SetCurrentValue(AxisTickStyle.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(amxhz(tickColor, minorTickAlpha)));
                    // Major grid lines reuse the minor-tick alpha (80) and minor grid lines half
                    // of that (40), so grids stay fainter than major ticks.
                    viewXY.m_listXAxes[i].m_majorGrid.SetCurrentValue(GridOptions.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(amxhz(tickColor, minorTickAlpha)));
                    viewXY.m_listXAxes[i].m_minorGrid.SetCurrentValue(GridOptions.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(amxhz(tickColor, minorTickAlpha / 2)));
                }
            }
            if (viewXY.m_listYAxes != null)
            {
                // Y axes repeat the X-axis rules with their own palette. Both palette builders
                // make entry i depend only on i, so with MultiColorAxis on the first Y axis gets
                // the same colour as the first X axis.
                palette = theme.CustomPaletteStepsChanged ? ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(amxif(theme, viewXY.m_listYAxes.Count)) : ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(amxie(theme, viewXY.m_listYAxes.Count, paletteBaseColor));
                for (int i = 0; i < viewXY.m_listYAxes.Count; i++)
                {
                    ColorRD axisLineColor = axisColor;
                    ColorRD labelColor = axisTitleColor;
                    ColorRD tickColor = axisColor;
                    if (theme.MultiColorAxis)
                    {
                        axisLineColor = palette[i].CalculateGradient(zoomRectColor, 50.0);
                        if (!theme.ForceLabelsWhite)
                        {
                            labelColor = axisLineColor;
                        }
                        tickColor = labelColor.CalculateGradient(axisLineColor, 50.0);
                    }
                    viewXY.m_listYAxes[i].SetCurrentValue(AxisBase.LabelsColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(labelColor));
                    viewXY.m_listYAxes[i].m_title.SetCurrentValue(TitleBase.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(axisLineColor));
                    viewXY.m_listYAxes[i].SetCurrentValue(AxisBase.AxisColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(axisLineColor));
                    viewXY.m_listYAxes[i].m_scaleNib.SetCurrentValue(AxisDragNib.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(axisLineColor.CalculateGradient(ColorRD.White, 30.0)));
                    viewXY.m_listYAxes[i].m_majorTickStyle.SetCurrentValue(AxisTickStyle.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(amxhz(tickColor, majorTickAlpha)));
                    viewXY.m_listYAxes[i].m_minorTickStyle.SetCurrentValue(AxisTickStyle.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(amxhz(tickColor, minorTickAlpha)));
                    viewXY.m_listYAxes[i].m_majorGrid.SetCurrentValue(GridOptions.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(amxhz(tickColor, minorTickAlpha)));
                    viewXY.m_listYAxes[i].m_minorGrid.SetCurrentValue(GridOptions.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(amxhz(tickColor, minorTickAlpha / 2)));
                }
            }
            // Annotations share one fixed set of colours and take nothing from the palette; the
            // 3D, polar, Smith and pie annotations below receive the same five assignments.
            if (viewXY.m_listAnnotations != null)
            {
                IList<AnnotationXY> listAnnotations = viewXY.m_listAnnotations;
                foreach (AnnotationXY item in listAnnotations ?? ((IEnumerable<AnnotationXY>)Array.Empty<AnnotationXY>()))
                {
                    item.m_lineStyleBorder.SetCurrentValue(LineStyle.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(annotationBorderColor));
                    item.m_lineStyleArrow.SetCurrentValue(LineStyle.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(annotationArrowColor));
                    item.m_fill.SetCurrentValue(Fill.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(annotationFillColor));
                    item.m_fill.SetCurrentValue(Fill.GradientColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(annotationFillGradientColor));
                    item.m_textStyle.SetCurrentValue(AnnotationTextStyle.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(annotationTextColor));
                }
            }
            // Each intensity series gets a new ValueRangePalette holding the theme palette's
            // minimum value and the CopyPaletteStep result for every theme step. The series
            // therefore receives a palette object of its own rather than theme.CustomPalette or
            // another series' palette.
            IList<IntensitySeriesBase> allIntensitySeries = viewXY.GetAllIntensitySeries();
            for (int i = 0; i < allIntensitySeries.Count; i++)
            {
                ValueRangePalette rangePalette = new ValueRangePalette();
                // Clear removes any steps a newly constructed palette may start with, so the
                // result holds exactly the theme's steps in their original order; an empty theme
                // palette yields an empty step list.
                rangePalette.m_listSteps.Clear();
                rangePalette.m_dMinValue = theme.CustomPalette.m_dMinValue;
                for (int step = 0; step < theme.CustomPalette.m_listSteps.Count; step++)
                {
                    rangePalette.m_listSteps.Add(CopyPaletteStep(theme.CustomPalette.m_listSteps[step]));
                }
                allIntensitySeries[i].SetCurrentValue(IntensitySeriesBase.ValueRangePaletteProperty, rangePalette);
            }
            // For point-line series, the line uses palette[i] unchanged and the point fill uses
            // palette[i] blended toward gradientTargetColor by gradientStrength. Each series also
            // gets its own copied value-range palette.
            IList<PointLineSeriesBase> allLineSeries = viewXY.GetAllLineSeries();
            palette = theme.CustomPaletteStepsChanged ? ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(amxif(theme, allLineSeries.Count)) : ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(amxie(theme, allLineSeries.Count, paletteBaseColor));
            for (int i = 0; i < allLineSeries.Count; i++)
            {
                ValueRangePalette rangePalette = new ValueRangePalette();
                rangePalette.m_listSteps.Clear();
                rangePalette.m_dMinValue = theme.CustomPalette.MinValue;
                for (int step = 0; step < theme.CustomPalette.Steps.Count; step++)
                {
                    rangePalette.m_listSteps.Add(CopyPaletteStep(theme.CustomPalette.m_listSteps[step]));
                }
                allLineSeries[i].m_pointStyle.SetCurrentValue(PointShapeStyleBase<Shape>.Color1Property, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(palette[i].CalculateGradient(gradientTargetColor, gradientStrength)));
                allLineSeries[i].SetCurrentValue(PointLineSeriesBase.ValueRangePaletteProperty, rangePalette);
                allLineSeries[i].m_lineStyle.SetCurrentValue(LineStyle.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(palette[i]));
                // Only FreeformPointLineSeries gets error-bar colours and recoloured event
                // markers; the markers of other point-line series are left as they are. Both
                // error-bar directions use the palette colour blended toward white by
                // gradientStrength.
                if (allLineSeries[i] is FreeformPointLineSeries)
                {
                    (allLineSeries[i] as FreeformPointLineSeries).m_errorBarSettings.SetCurrentValue(ErrorBarSettings.XColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(palette[i].CalculateGradient(ColorRD.White, gradientStrength)));
                    (allLineSeries[i] as FreeformPointLineSeries).m_errorBarSettings.SetCurrentValue(ErrorBarSettings.YColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(palette[i].CalculateGradient(ColorRD.White, gradientStrength)));
                    for (int marker = 0; marker < allLineSeries[i].m_listSeriesEventMarkers.Count; marker++)
                    {
                        // The marker fill is the point-fill colour at alpha 180, and the marker
                        // border is the same colour with its alpha unchanged.
                        allLineSeries[i].m_listSeriesEventMarkers[marker].m_symbol.SetCurrentValue(PointShapeStyleBase<SeriesMarkerPointShape>.Color1Property, amxib(palette[i].CalculateGradient(gradientTargetColor, gradientStrength), 180));
                        allLineSeries[i].m_listSeriesEventMarkers[marker].m_symbol.SetCurrentValue(PointShapeStyleBase<SeriesMarkerPointShape>.BorderColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(palette[i].CalculateGradient(gradientTargetColor, gradientStrength)));
                    }
                }
            }
            // Among persistent rendering layers, only intensity layers receive a copied palette,
            // and the continue skips every other kind. No palette array is involved here, so the
            // shared palette variable is untouched.
            List<PersistentSeriesRenderingLayerBase> renderingLayers = viewXY.m_listPersistentRenderingLayers;
            for (int i = 0; i < renderingLayers.Count; i++)
            {
                if (!(renderingLayers[i] is PersistentSeriesRenderingIntensityLayer))
                {
                    continue;
                }
                ValueRangePalette rangePalette = new ValueRangePalette();
                rangePalette.m_listSteps.Clear();
                rangePalette.m_dMinValue = theme.CustomPalette.m_dMinValue;
                for (int step = 0; step < theme.CustomPalette.m_listSteps.Count; step++)
                {
                    rangePalette.m_listSteps.Add(CopyPaletteStep(theme.CustomPalette.m_listSteps[step]));
                }
                (renderingLayers[i] as PersistentSeriesRenderingIntensityLayer).SetCurrentValue(PersistentSeriesRenderingIntensityLayer.ValueRangePaletteProperty, rangePalette);
            }
            // Polygon fills carry alphaLevel on both the main colour and the gradient colour; the
            // gradient is first blended toward gradientTargetColor by gradientStrength.
            IList<PolygonSeries> listPolygonSeries = viewXY.m_listPolygonSeries;
            palette = theme.CustomPaletteStepsChanged ? ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(amxif(theme, listPolygonSeries.Count)) : ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(amxie(theme, listPolygonSeries.Count, paletteBaseColor));
            for (int i = 0; i < listPolygonSeries.Count; i++)
            {
                listPolygonSeries[i].m_fill.SetCurrentValue(Fill.GradientColorProperty, amxib(palette[i].CalculateGradient(gradientTargetColor, gradientStrength), alphaLevel));
                listPolygonSeries[i].m_fill.SetCurrentValue(Fill.ColorProperty, amxib(palette[i], alphaLevel));
            }
            // Sample data block, line-collection, digital-line, lite-freeform and lite-line series
            // each get palette[i] as one flat colour. Each family builds a palette sized to its
            // own list, so every family starts again from entry 0.
            palette = theme.CustomPaletteStepsChanged ? ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(amxif(theme, viewXY.m_listSampleDataBlockSeries.Count)) : ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(amxie(theme, viewXY.m_listSampleDataBlockSeries.Count, paletteBaseColor));
            for (int i = 0; i < viewXY.m_listSampleDataBlockSeries.Count; i++)
            {
                viewXY.m_listSampleDataBlockSeries[i].SetCurrentValue(BlockSeriesBase.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(palette[i]));
            }
            IList<LineCollection> allLineCollectionSeries = viewXY.GetAllLineCollectionSeries();
            palette = theme.CustomPaletteStepsChanged ? ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(amxif(theme, allLineCollectionSeries.Count)) : ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(amxie(theme, allLineCollectionSeries.Count, paletteBaseColor));
            for (int i = 0; i < allLineCollectionSeries.Count; i++)
            {
                allLineCollectionSeries[i].m_lineStyle.SetCurrentValue(LineStyle.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(palette[i]));
            }
            // Digital, lite-freeform and lite-line series are all written through
            // BlockSeriesBase.ColorProperty.
            IList<DigitalLineSeries> listDigitalLineSeries = viewXY.m_listDigitalLineSeries;
            palette = theme.CustomPaletteStepsChanged ? ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(amxif(theme, listDigitalLineSeries.Count)) : ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(amxie(theme, listDigitalLineSeries.Count, paletteBaseColor));
            for (int i = 0; i < listDigitalLineSeries.Count; i++)
            {
                listDigitalLineSeries[i].SetCurrentValue(BlockSeriesBase.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(palette[i]));
            }
            IList<LiteFreeformLineSeries> listLiteFreeformLineSeries = viewXY.m_listLiteFreeformLineSeries;
            palette = theme.CustomPaletteStepsChanged ? ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(amxif(theme, listLiteFreeformLineSeries.Count)) : ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(amxie(theme, listLiteFreeformLineSeries.Count, paletteBaseColor));
            for (int i = 0; i < listLiteFreeformLineSeries.Count; i++)
            {
                listLiteFreeformLineSeries[i].SetCurrentValue(BlockSeriesBase.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(palette[i]));
            }
            IList<LiteLineSeries> listLiteLineSeries = viewXY.m_listLiteLineSeries;
            palette = theme.CustomPaletteStepsChanged ? ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(amxif(theme, listLiteLineSeries.Count)) : ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(amxie(theme, listLiteLineSeries.Count, paletteBaseColor));
            for (int i = 0; i < listLiteLineSeries.Count; i++)
            {
                listLiteLineSeries[i].SetCurrentValue(BlockSeriesBase.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(palette[i]));
            }
            // Bands get only a fill colour, palette[i] blended toward gradientTargetColor by
            // gradientStrength, and nothing else about them is changed.
            BandCollection bands = viewXY.Bands;
            palette = theme.CustomPaletteStepsChanged ? ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(amxif(theme, bands.Count)) : ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(amxie(theme, bands.Count, paletteBaseColor));
            for (int i = 0; i < bands.Count; i++)
            {
                bands[i].m_fill.SetCurrentValue(Fill.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(palette[i].CalculateGradient(gradientTargetColor, gradientStrength)));
            }
            // Every item in the high-low family gets a copied value-range palette and a line
            // colour of palette[i]. Its main fill is blended toward black for the colour and
            // toward white for the gradient, and amxhz sets alphaLevel on both. The area and
            // high-low subclasses add the extra colours below.
            IList<HighLowSeriesBase> allHighLowSeries = viewXY.GetAllHighLowSeries();
            palette = theme.CustomPaletteStepsChanged ? ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(amxif(theme, allHighLowSeries.Count)) : ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(amxie(theme, allHighLowSeries.Count, paletteBaseColor));
            for (int i = 0; i < allHighLowSeries.Count; i++)
            {
                ValueRangePalette rangePalette = new ValueRangePalette();
                rangePalette.m_listSteps.Clear();
                rangePalette.m_dMinValue = theme.CustomPalette.m_dMinValue;
                for (int step = 0; step < theme.CustomPalette.m_listSteps.Count; step++)
                {
                    rangePalette.m_listSteps.Add(CopyPaletteStep(theme.CustomPalette.m_listSteps[step]));
                }
                // For AreaSeries, the high-side point symbols use palette[i] blended toward white
                // by gradientStrength.
                if (allHighLowSeries[i] is AreaSeries)
                {
                    (allHighLowSeries[i] as AreaSeries).m_pointStyleHigh.SetCurrentValue(PointShapeStyleBase<Shape>.Color1Property, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(palette[i].CalculateGradient(ColorRD.White, gradientStrength)));
                }
                if (allHighLowSeries[i] is HighLowSeries)
                {
                    // For HighLowSeries, the reverse fill and the low line go through amxia, which
                    // sets alphaLevel and also inverts RGB. A palette entry of (40, 120, 200)
                    // gives a low line of (215, 135, 55), the channel complement of the main line.
                    allHighLowSeries[i].m_fillReverse.SetCurrentValue(Fill.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(amxia(palette[i].CalculateGradient(ColorRD.Black, gradientStrength), alphaLevel)));
                    allHighLowSeries[i].m_fillReverse.SetCurrentValue(Fill.GradientColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(amxia(palette[i].CalculateGradient(ColorRD.White, gradientStrength), alphaLevel)));
                    allHighLowSeries[i].m_lineStyleLow.SetCurrentValue(LineStyle.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(amxia(palette[i], alphaLevel)));
                }
                allHighLowSeries[i].SetCurrentValue(PointLineSeriesBase.ValueRangePaletteProperty, rangePalette);
                allHighLowSeries[i].m_lineStyle.SetCurrentValue(LineStyle.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(palette[i]));
                allHighLowSeries[i].m_fill.SetCurrentValue(Fill.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(amxhz(palette[i].CalculateGradient(ColorRD.Black, gradientStrength), alphaLevel)));
                allHighLowSeries[i].m_fill.SetCurrentValue(Fill.GradientColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(amxhz(palette[i].CalculateGradient(ColorRD.White, gradientStrength), alphaLevel)));
            }
            // Bar fills blend palette[i] toward black for the main colour and toward white for the
            // gradient, both by gradientStrength.
            if (viewXY.m_listBarSeries != null)
            {
                palette = theme.CustomPaletteStepsChanged ? ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(amxif(theme, viewXY.m_listBarSeries.Count)) : ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(amxie(theme, viewXY.m_listBarSeries.Count, paletteBaseColor));
                for (int i = 0; i < viewXY.m_listBarSeries.Count; i++)
                {
                    viewXY.m_listBarSeries[i].m_fill.SetCurrentValue(Fill.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(palette[i].CalculateGradient(ColorRD.Black, gradientStrength)));
                    viewXY.m_listBarSeries[i].m_fill.SetCurrentValue(Fill.GradientColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(palette[i].CalculateGradient(ColorRD.White, gradientStrength)));
                }
            }
            // Constant lines use palette[i] blended toward black by gradientStrength.
            if (viewXY.m_listConstantLineSeries != null)
            {
                palette = theme.CustomPaletteStepsChanged ? ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(amxif(theme, viewXY.m_listConstantLineSeries.Count)) : ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(amxie(theme, viewXY.m_listConstantLineSeries.Count, paletteBaseColor));
                for (int i = 0; i < viewXY.m_listConstantLineSeries.Count; i++)
                {
                    viewXY.m_listConstantLineSeries[i].m_lineStyle.SetCurrentValue(LineStyle.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(palette[i].CalculateGradient(ColorRD.Black, gradientStrength)));
                }
            }
            // Cursors use amxig regardless of CustomPaletteStepsChanged. Its hues sit 20 degrees
            // past the series hues and are not tinted by paletteBaseColor.
            if (viewXY.m_listCursors != null)
            {
                palette = ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(amxig(theme, viewXY.m_listCursors.Count));
                for (int i = 0; i < viewXY.m_listCursors.Count; i++)
                {
                    viewXY.m_listCursors[i].m_lineStyle.SetCurrentValue(LineStyle.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(palette[i]));
                }
            }
            if (viewXY.m_listChartEventMarkers != null)
            {
                // With MultiColorSeries, each chart event marker takes a cursor-style colour from
                // amxig; otherwise every marker takes clrMarkerPointer. The polar markers below
                // take the series palette instead.
                if (theme.MultiColorSeries)
                {
                    palette = ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(amxig(theme, viewXY.m_listChartEventMarkers.Count));
                    for (int i = 0; i < viewXY.m_listChartEventMarkers.Count; i++)
                    {
                        viewXY.m_listChartEventMarkers[i].m_symbol.SetCurrentValue(PointShapeStyleBase<Shape>.Color1Property, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(palette[i]));
                    }
                }
                else
                {
                    for (int i = 0; i < viewXY.m_listChartEventMarkers.Count; i++)
                    {
                        viewXY.m_listChartEventMarkers[i].m_symbol.SetCurrentValue(PointShapeStyleBase<Shape>.Color1Property, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(clrMarkerPointer));
                    }
                }
            }
            // Each legend box receives the legend colours computed at the top; null entries in the
            // list are skipped, and the loop goes on past them.
            if (viewXY.m_listLegendBoxes != null)
            {
                for (int i = 0; i < viewXY.m_listLegendBoxes.Count; i++)
                {
                    if (viewXY.m_listLegendBoxes[i] != null)
                    {
                        viewXY.m_listLegendBoxes[i].m_fill.SetCurrentValue(Fill.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(legendFillColor));
                        viewXY.m_listLegendBoxes[i].m_fill.SetCurrentValue(Fill.GradientColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(legendFillGradientColor));
                        viewXY.m_listLegendBoxes[i].SetCurrentValue(LegendBoxBase.BorderColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(legendBorderColor));
                        viewXY.m_listLegendBoxes[i].SetCurrentValue(LegendBoxXY.CategoryColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(legendCategoryColor));
                        viewXY.m_listLegendBoxes[i].SetCurrentValue(LegendBoxBase.SeriesTitleColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(legendTextColor));
                        viewXY.m_listLegendBoxes[i].SetCurrentValue(LegendBoxBase.CheckBoxColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(checkBoxColor));
                        viewXY.m_listLegendBoxes[i].SetCurrentValue(LegendBoxBase.CheckMarkColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(checkMarkColor));
                        viewXY.m_listLegendBoxes[i].SetCurrentValue(LegendBoxBase.ValueLabelColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(valueLabelColor));
                        viewXY.m_listLegendBoxes[i].SetCurrentValue(LegendBoxBase.UnitsColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(unitsColor));
                        viewXY.m_listLegendBoxes[i].m_shadow.SetCurrentValue(Shadow.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(legendShadowColor));
                    }
                }
            }
            // The result-table text colour is written only when both the data cursor and its
            // results exist, and it takes the theme value unchanged.
            if (viewXY.m_dataCursor != null && viewXY.m_dataCursor.m_results != null)
            {
                viewXY.m_dataCursor.m_results.SetTextColor(theme.DataCursorResultTableTextColor);
            }
        }
        // 3D view block, which colours axes, wall materials, series, polygons, rectangles,
        // annotations and the legend box.
        if (m_view3D != null)
        {
            View3D view3D = m_view3D;
            // All 3D axes share one palette and follow the same multi-colour and ForceLabelsWhite
            // rules as the XY axes. Here the drag nib is m_axisDragNib, blended toward white with
            // strength 30 in the same way.
            List<Axis3DBase> axes = view3D.GetAxes();
            palette = theme.CustomPaletteStepsChanged ? ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(amxif(theme, axes.Count)) : ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(amxie(theme, axes.Count, paletteBaseColor));
            for (int i = 0; i < axes.Count; i++)
            {
                ColorRD axisLineColor = axisColor;
                ColorRD labelColor = axisTitleColor;
                ColorRD tickColor = axisColor;
                if (theme.MultiColorAxis)
                {
                    axisLineColor = palette[i].CalculateGradient(zoomRectColor, 50.0);
                    if (!theme.ForceLabelsWhite)
                    {
                        labelColor = axisLineColor;
                    }
                    tickColor = labelColor.CalculateGradient(axisLineColor, 50.0);
                }
                axes[i].m_majorTickStyle.SetCurrentValue(AxisTickStyle.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(amxhz(tickColor, majorTickAlpha)));
                axes[i].m_minorTickStyle.SetCurrentValue(AxisTickStyle.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(amxhz(tickColor, minorTickAlpha)));
                axes[i].SetCurrentValue(AxisBase.AxisColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(axisLineColor));
                axes[i].m_title.SetCurrentValue(TitleBase.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(axisLineColor));
                axes[i].m_axisDragNib.SetCurrentValue(AxisDragNib3D.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(axisLineColor.CalculateGradient(ColorRD.White, 30.0)));
                axes[i].SetCurrentValue(AxisBase.LabelsColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(labelColor));
                axes[i].m_majorGrid.SetCurrentValue(GridOptions.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(amxhz(tickColor, minorTickAlpha)));
                axes[i].m_minorGrid.SetCurrentValue(GridOptions.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(amxhz(tickColor, minorTickAlpha / 2)));
            }
            // Ambient, diffuse, emissive, specular and both grid-strip colours come from the
            // theme's wall colouring. The specular power is not part of the theme and is read from
            // the back wall's current material.
            ApplyWallMaterials(view3D, theme.View3DWallsColoring.Ambient, theme.View3DWallsColoring.Diffuse, theme.View3DWallsColoring.Emissive, theme.View3DWallsColoring.Specular, view3D.m_wallBack.m_material.m_material.m_fSpecularPower, theme.View3DWallsColoring.GridStrip1, theme.View3DWallsColoring.GridStrip2);
            List<SeriesBase3D> all3DSeries = view3D.GetAll3DSeries();
            palette = theme.CustomPaletteStepsChanged ? ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(amxif(theme, all3DSeries.Count)) : ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(amxie(theme, all3DSeries.Count, paletteBaseColor));
            // Bars and point-line series index the palette with separate counters, so each kind
            // starts at entry 0. For the series Bar, Line, Bar the colours are palette[0],
            // palette[0] and palette[1]. The palette is sized to all 3D series, so neither counter
            // can run past its end, and surface, mesh and waterfall series use no entry.
            int barIndex = 0;
            int lineIndex = 0;
            for (int i = 0; i < all3DSeries.Count; i++)
            {
                if (all3DSeries[i] is BarSeries3D)
                {
                    (all3DSeries[i] as BarSeries3D).m_material.SetCurrentValue(Material3D.DiffuseColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(palette[barIndex]));
                    barIndex++;
                    continue;
                }
                if (all3DSeries[i] is PointLineSeries3D)
                {
                    (all3DSeries[i] as PointLineSeries3D).m_lineStyle.SetCurrentValue(LineStyle3D.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(palette[lineIndex]));
                    (all3DSeries[i] as PointLineSeries3D).m_material.SetCurrentValue(Material3D.DiffuseColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(palette[lineIndex]));
                    lineIndex++;
                    continue;
                }
                // Surface grid, surface mesh and waterfall series receive a copied theme palette
                // as their contour palette rather than a flat colour.
                if (all3DSeries[i] is SurfaceGridSeries3D)
                {
                    ValueRangePalette rangePalette = new ValueRangePalette();
                    rangePalette.m_listSteps.Clear();
                    rangePalette.m_dMinValue = theme.CustomPalette.m_dMinValue;
                    for (int step = 0; step < theme.CustomPalette.m_listSteps.Count; step++)
                    {
                        rangePalette.m_listSteps.Add(CopyPaletteStep(theme.CustomPalette.m_listSteps[step]));
                    }
                    (all3DSeries[i] as SurfaceGridSeries3D).SetCurrentValue(SurfaceSeries3DBase.ContourPaletteProperty, rangePalette);
                    continue;
                }
                if (all3DSeries[i] is SurfaceMeshSeries3D)
                {
                    ValueRangePalette rangePalette = new ValueRangePalette();
                    rangePalette.m_listSteps.Clear();
                    rangePalette.m_dMinValue = theme.CustomPalette.m_dMinValue;
                    for (int step = 0; step < theme.CustomPalette.m_listSteps.Count; step++)
                    {
                        rangePalette.m_listSteps.Add(CopyPaletteStep(theme.CustomPalette.m_listSteps[step]));
                    }
                    (all3DSeries[i] as SurfaceMeshSeries3D).SetCurrentValue(SurfaceSeries3DBase.ContourPaletteProperty, rangePalette);
                    continue;
                }
                if (all3DSeries[i] is WaterfallSeries3D)
                {
                    ValueRangePalette rangePalette = new ValueRangePalette();
                    rangePalette.m_listSteps.Clear();
                    rangePalette.m_dMinValue = theme.CustomPalette.m_dMinValue;
                    for (int step = 0; step < theme.CustomPalette.m_listSteps.Count; step++)
                    {
                        rangePalette.m_listSteps.Add(CopyPaletteStep(theme.CustomPalette.m_listSteps[step]));
                    }
                    (all3DSeries[i] as WaterfallSeries3D).SetCurrentValue(SurfaceSeries3DBase.ContourPaletteProperty, rangePalette);
                }
            }
            // 3D polygons and rectangles set only a diffuse material colour: palette[i] with
            // alphaLevel.
            Polygon3DCollection polygons = view3D.Polygons;
            palette = theme.CustomPaletteStepsChanged ? ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(amxif(theme, polygons.Count)) : ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(amxie(theme, polygons.Count, paletteBaseColor));
            for (int i = 0; i < polygons.Count; i++)
            {
                polygons[i].m_material.SetCurrentValue(Material3D.DiffuseColorProperty, ExtensionsClass.ToCurrentPlat(amxib(palette[i], alphaLevel)));
            }
            Rectangle3DCollection rectangles = view3D.Rectangles;
            palette = theme.CustomPaletteStepsChanged ? ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(amxif(theme, rectangles.Count)) : ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(amxie(theme, rectangles.Count, paletteBaseColor));
            for (int i = 0; i < rectangles.Count; i++)
            {
                rectangles[i].m_rectangleFill.m_material.SetCurrentValue(Material3D.DiffuseColorProperty, ExtensionsClass.ToCurrentPlat(amxib(palette[i], alphaLevel)));
            }
            // 3D annotations take the same shared annotation colours as the XY view.
            Annotation3DCollection annotations3D = view3D.m_listAnnotations;
            for (int i = 0; i < annotations3D.Count; i++)
            {
                annotations3D[i].m_lineStyleBorder.SetCurrentValue(LineStyle.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(annotationBorderColor));
                annotations3D[i].m_lineStyleArrow.SetCurrentValue(LineStyle.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(annotationArrowColor));
                annotations3D[i].m_fill.SetCurrentValue(Fill.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(annotationFillColor));
                annotations3D[i].m_fill.SetCurrentValue(Fill.GradientColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(annotationFillGradientColor));
                annotations3D[i].m_textStyle.SetCurrentValue(AnnotationTextStyle.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(annotationTextColor));
            }
            // The 3D legend box receives the full legend set, including the category colour.
            view3D.m_legendBox3D.m_fill.SetCurrentValue(Fill.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(legendFillColor));
            view3D.m_legendBox3D.m_fill.SetCurrentValue(Fill.GradientColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(legendFillGradientColor));
            view3D.m_legendBox3D.SetCurrentValue(LegendBoxBase.BorderColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(legendBorderColor));
            view3D.m_legendBox3D.SetCurrentValue(LegendBox3D.CategoryColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(legendCategoryColor));
            view3D.m_legendBox3D.SetCurrentValue(LegendBoxBase.SeriesTitleColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(legendTextColor));
            view3D.m_legendBox3D.SetCurrentValue(LegendBoxBase.CheckBoxColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(checkBoxColor));
            view3D.m_legendBox3D.SetCurrentValue(LegendBoxBase.CheckMarkColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(checkMarkColor));
            view3D.m_legendBox3D.m_shadow.SetCurrentValue(Shadow.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(legendShadowColor));
            view3D.m_legendBox3D.SetCurrentValue(LegendBoxBase.ValueLabelColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(valueLabelColor));
            view3D.m_legendBox3D.SetCurrentValue(LegendBoxBase.UnitsColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(unitsColor));
        }
        // Polar view block, which colours the graph fill, zoom options, area and line series,
        // event markers, sectors, annotations, axes and the legend box.
        if (m_viewPolar != null)
        {
            ViewPolar viewPolar = m_viewPolar;
            if (viewPolar.m_fillGraph != null)
            {
                viewPolar.m_fillGraph.SetCurrentValue(Fill.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(graphBackgroundColor));
                viewPolar.m_fillGraph.SetCurrentValue(Fill.GradientColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(graphBackgroundGradientColor));
            }
            // GetZoomPanOptions may return null; when it does not, the options take the same four
            // zoom colours as the XY view.
            ZoomPanOptionsRound zoomPanOptionsPolar = viewPolar.GetZoomPanOptions();
            if (zoomPanOptionsPolar != null)
            {
                zoomPanOptionsPolar.m_zoomRectLine.SetCurrentValue(LineStyle.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(zoomRectLineColor));
                zoomPanOptionsPolar.m_zoomOutRectLine.SetCurrentValue(LineStyle.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(zoomOutRectLineColor));
                zoomPanOptionsPolar.m_zoomRectFill.SetCurrentValue(Fill.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(zoomRectFillColor));
                zoomPanOptionsPolar.m_zoomOutRectFill.SetCurrentValue(Fill.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(zoomOutRectFillColor));
            }
            AreaSeriesPolarCollection areaSeriesPolar = viewPolar.m_listAreaSeriesPolar;
            PointLineSeriesPolarCollection polarLineSeries = viewPolar.m_listPolarLineSeries;
            // Polar area fills carry alphaLevel, and their outline is the same entry blended
            // toward white by gradientStrength. Area and line series build separate palettes, so
            // the first area series and the first line series share a colour.
            palette = theme.CustomPaletteStepsChanged ? ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(amxif(theme, areaSeriesPolar.Count)) : ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(amxie(theme, areaSeriesPolar.Count, paletteBaseColor));
            for (int i = 0; i < areaSeriesPolar.Count; i++)
            {
                areaSeriesPolar[i].SetCurrentValue(AreaSeriesPolar.FillColorProperty, ExtensionsClass.ToCurrentPlat(amxib(palette[i], alphaLevel)));
                areaSeriesPolar[i].m_lineStyle.SetCurrentValue(LineStyle.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(palette[i].CalculateGradient(ColorRD.White, gradientStrength)));
            }
            // Each polar line series gets the plain palette colour for its line, the whitened
            // colour for its points, and a copied value-range palette.
            palette = theme.CustomPaletteStepsChanged ? ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(amxif(theme, polarLineSeries.Count)) : ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(amxie(theme, polarLineSeries.Count, paletteBaseColor));
            for (int i = 0; i < polarLineSeries.Count; i++)
            {
                polarLineSeries[i].m_lineStyle.SetCurrentValue(LineStyle.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(palette[i]));
                polarLineSeries[i].m_pointStyle.SetCurrentValue(PointShapeStyleBase<Shape>.Color1Property, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(palette[i].CalculateGradient(ColorRD.White, gradientStrength)));
                ValueRangePalette rangePalette = new ValueRangePalette();
                rangePalette.m_listSteps.Clear();
                rangePalette.m_dMinValue = theme.CustomPalette.MinValue;
                for (int step = 0; step < theme.CustomPalette.Steps.Count; step++)
                {
                    rangePalette.m_listSteps.Add(CopyPaletteStep(theme.CustomPalette.m_listSteps[step]));
                }
                polarLineSeries[i].SetCurrentValue(SeriesBaseRound.ValueRangePaletteProperty, rangePalette);
            }
            PolarEventMarkerCollection polarEventMarkers = viewPolar.m_listEventMarkers;
            // Polar event markers build a palette with the series functions. It is built even when
            // MultiColorSeries is off, and then it is not read.
            palette = theme.CustomPaletteStepsChanged ? ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(amxif(theme, polarEventMarkers.Count)) : ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(amxie(theme, polarEventMarkers.Count, paletteBaseColor));
            for (int i = 0; i < polarEventMarkers.Count; i++)
            {
                if (theme.MultiColorSeries)
                {
                    polarEventMarkers[i].m_symbol.SetCurrentValue(PointShapeStyleBase<Shape>.Color1Property, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(palette[i]));
                }
                else
                {
                    polarEventMarkers[i].m_symbol.SetCurrentValue(PointShapeStyleBase<Shape>.Color1Property, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(clrMarkerPointer));
                }
            }
            // With MultiColorSeries, each sector fill is its own palette entry; otherwise every
            // sector uses SectorSingleColor. alphaLevel applies in both cases.
            SectorCollection sectors = viewPolar.m_listSectors;
            palette = theme.CustomPaletteStepsChanged ? ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(amxif(theme, sectors.Count)) : ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(amxie(theme, sectors.Count, paletteBaseColor));
            for (int i = 0; i < sectors.Count; i++)
            {
                if (theme.MultiColorSeries)
                {
                    sectors[i].m_fill.SetCurrentValue(Fill.ColorProperty, amxib(palette[i], alphaLevel));
                }
                else
                {
                    sectors[i].m_fill.SetCurrentValue(Fill.ColorProperty, amxib(sectorColor, alphaLevel));
                }
            }
            for (int i = 0; i < viewPolar.m_listAnnotations.Count; i++)
            {
                viewPolar.m_listAnnotations[i].m_lineStyleBorder.SetCurrentValue(LineStyle.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(annotationBorderColor));
                viewPolar.m_listAnnotations[i].m_lineStyleArrow.SetCurrentValue(LineStyle.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(annotationArrowColor));
                viewPolar.m_listAnnotations[i].m_fill.SetCurrentValue(Fill.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(annotationFillColor));
                viewPolar.m_listAnnotations[i].m_fill.SetCurrentValue(Fill.GradientColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(annotationFillGradientColor));
                viewPolar.m_listAnnotations[i].m_textStyle.SetCurrentValue(AnnotationTextStyle.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(annotationTextColor));
            }
            // The palette length equals Axes.Count, so looping to palette.Length visits each axis
            // once. Besides the shared axis colours, each axis sets its angular grid and its units
            // title to the line colour, and puts the label colour on both the major and minor
            // grids.
            palette = theme.CustomPaletteStepsChanged ? ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(amxif(theme, viewPolar.Axes.Count)) : ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(amxie(theme, viewPolar.Axes.Count, paletteBaseColor));
            for (int i = 0; i < palette.Length; i++)
            {
                ColorRD axisLineColor = axisColor;
                ColorRD labelColor = axisTitleColor;
                ColorRD tickColor = axisColor;
                if (theme.MultiColorAxis)
                {
                    axisLineColor = palette[i].CalculateGradient(zoomRectColor, 50.0);
                    if (!theme.ForceLabelsWhite)
                    {
                        labelColor = axisLineColor;
                    }
                    tickColor = labelColor.CalculateGradient(axisLineColor, 50.0);
                }
                viewPolar.Axes[i].SetCurrentValue(AxisRoundBase.AxisColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(axisLineColor));
                viewPolar.Axes[i].m_gridOptionsAngular.SetCurrentValue(GridOptionsRound.LabelsColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(labelColor));
                viewPolar.Axes[i].m_gridOptionsAngular.SetCurrentValue(GridOptions.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(amxhz(tickColor, minorTickAlpha)));
                viewPolar.Axes[i].m_title.SetCurrentValue(TitleBase.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(axisLineColor));
                viewPolar.Axes[i].m_scaleNib.SetCurrentValue(AxisDragNib.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(axisLineColor.CalculateGradient(ColorRD.White, 30.0)));
                viewPolar.Axes[i].m_units.SetCurrentValue(TitleBase.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(axisLineColor));
                viewPolar.Axes[i].m_majorTickStyle.SetCurrentValue(AxisTickStyle.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(amxhz(tickColor, majorTickAlpha)));
                viewPolar.Axes[i].m_minorTickStyle.SetCurrentValue(AxisTickStyle.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(amxhz(tickColor, minorTickAlpha)));
                viewPolar.Axes[i].m_majorGrid.SetCurrentValue(GridOptionsRound.LabelsColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(labelColor));
                viewPolar.Axes[i].m_minorGrid.SetCurrentValue(GridOptionsRound.LabelsColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(labelColor));
                viewPolar.Axes[i].m_majorGrid.SetCurrentValue(GridOptions.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(amxhz(tickColor, minorTickAlpha)));
                viewPolar.Axes[i].m_minorGrid.SetCurrentValue(GridOptions.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(amxhz(tickColor, minorTickAlpha / 2)));
            }
            if (viewPolar.m_legendBox != null)
            {
                viewPolar.m_legendBox.m_fill.SetCurrentValue(Fill.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(legendFillColor));
                viewPolar.m_legendBox.m_fill.SetCurrentValue(Fill.GradientColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(legendFillGradientColor));
                viewPolar.m_legendBox.SetCurrentValue(LegendBoxBase.BorderColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(legendBorderColor));
                viewPolar.m_legendBox.SetCurrentValue(LegendBoxPolar.CategoryColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(legendCategoryColor));
                // The polar legend's series titles use valueLabelColor, while the XY, 3D and pie
                // legends use legendTextColor, so ForceLabelsWhite does not turn these titles
                // white.
                viewPolar.m_legendBox.SetCurrentValue(LegendBoxBase.SeriesTitleColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(valueLabelColor));
                viewPolar.m_legendBox.SetCurrentValue(LegendBoxBase.CheckBoxColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(checkBoxColor));
                viewPolar.m_legendBox.SetCurrentValue(LegendBoxBase.CheckMarkColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(checkMarkColor));
                viewPolar.m_legendBox.m_shadow.SetCurrentValue(Shadow.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(legendShadowColor));
                viewPolar.m_legendBox.SetCurrentValue(LegendBoxBase.ValueLabelColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(valueLabelColor));
                viewPolar.m_legendBox.SetCurrentValue(LegendBoxBase.UnitsColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(unitsColor));
            }
        }
        // Smith view block, which uses the same graph fill, zoom colours and annotation colours as
        // the polar view.
        if (m_viewSmith != null)
        {
            ViewSmith viewSmith = m_viewSmith;
            if (viewSmith.m_fillGraph != null)
            {
                viewSmith.m_fillGraph.SetCurrentValue(Fill.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(graphBackgroundColor));
                viewSmith.m_fillGraph.SetCurrentValue(Fill.GradientColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(graphBackgroundGradientColor));
            }
            ZoomPanOptionsRound zoomPanOptionsSmith = viewSmith.GetZoomPanOptions();
            if (zoomPanOptionsSmith != null)
            {
                zoomPanOptionsSmith.m_zoomRectLine.SetCurrentValue(LineStyle.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(zoomRectLineColor));
                zoomPanOptionsSmith.m_zoomOutRectLine.SetCurrentValue(LineStyle.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(zoomOutRectLineColor));
                zoomPanOptionsSmith.m_zoomRectFill.SetCurrentValue(Fill.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(zoomRectFillColor));
                zoomPanOptionsSmith.m_zoomOutRectFill.SetCurrentValue(Fill.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(zoomOutRectFillColor));
            }
            for (int i = 0; i < viewSmith.m_listAnnotations.Count; i++)
            {
                viewSmith.m_listAnnotations[i].m_lineStyleBorder.SetCurrentValue(LineStyle.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(annotationBorderColor));
                viewSmith.m_listAnnotations[i].m_lineStyleArrow.SetCurrentValue(LineStyle.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(annotationArrowColor));
                viewSmith.m_listAnnotations[i].m_fill.SetCurrentValue(Fill.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(annotationFillColor));
                viewSmith.m_listAnnotations[i].m_fill.SetCurrentValue(Fill.GradientColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(annotationFillGradientColor));
                viewSmith.m_listAnnotations[i].m_textStyle.SetCurrentValue(AnnotationTextStyle.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(annotationTextColor));
            }
            // GetAllSeries results are cast item by item to SeriesBaseRound. Each series gets a
            // line colour and a point colour blended toward white with a fixed strength of 20
            // rather than gradientStrength.
            List<SeriesBaseRound> smithSeriesList = viewSmith.GetAllSeries().ConvertAll(item => (SeriesBaseRound)item);
            palette = theme.CustomPaletteStepsChanged ? ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(amxif(theme, smithSeriesList.Count)) : ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(amxie(theme, smithSeriesList.Count, paletteBaseColor));
            for (int i = 0; i < smithSeriesList.Count; i++)
            {
                smithSeriesList[i].m_lineStyle.SetCurrentValue(LineStyle.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(palette[i]));
                smithSeriesList[i].m_pointStyle.SetCurrentValue(PointShapeStyleBase<Shape>.Color1Property, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(palette[i].CalculateGradient(ColorRD.White, 20.0)));
            }
            // Smith event markers take the series palette with no MultiColorSeries or
            // clrMarkerPointer branch.
            SmithEventMarkerCollection smithEventMarkers = viewSmith.m_listEventMarkers;
            palette = theme.CustomPaletteStepsChanged ? ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(amxif(theme, smithEventMarkers.Count)) : ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(amxie(theme, smithEventMarkers.Count, paletteBaseColor));
            for (int i = 0; i < smithEventMarkers.Count; i++)
            {
                smithEventMarkers[i].m_symbol.SetCurrentValue(PointShapeStyleBase<Shape>.Color1Property, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(palette[i]));
            }
            // The Smith view has a single axis, so the palette is built with one entry and only
            // palette[0] is read. It follows the same multi-colour and ForceLabelsWhite rules as
            // the other axes.
            palette = theme.CustomPaletteStepsChanged ? ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(amxif(theme, 1)) : ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(amxie(theme, 1, paletteBaseColor));
            ColorRD smithAxisColor = axisColor;
            ColorRD smithLabelColor = axisTitleColor;
            ColorRD smithTickColor = axisColor;
            if (theme.MultiColorAxis)
            {
                smithAxisColor = palette[0].CalculateGradient(zoomRectColor, 50.0);
                if (!theme.ForceLabelsWhite)
                {
                    smithLabelColor = smithAxisColor;
                }
                smithTickColor = smithLabelColor.CalculateGradient(smithAxisColor, 50.0);
            }
            // The real, imaginary and angular grids use the tick colour at alpha 80 and the label
            // colour for labels. The angular tick style uses alpha 160, and the units title and
            // axis line use the axis colour.
            viewSmith.m_Axis.m_GridOptionsReal.SetCurrentValue(GridOptions.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(amxhz(smithTickColor, minorTickAlpha)));
            viewSmith.m_Axis.m_gridOptionsAngular.SetCurrentValue(GridOptions.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(amxhz(smithTickColor, minorTickAlpha)));
            viewSmith.m_Axis.m_gridOptionsAngular.SetCurrentValue(GridOptionsRound.LabelsColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(smithLabelColor));
            viewSmith.m_Axis.m_AngularTickStyle.SetCurrentValue(AxisTickStyle.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(amxhz(smithTickColor, majorTickAlpha)));
            viewSmith.m_Axis.m_GridOptionsReal.SetCurrentValue(GridOptionsRound.LabelsColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(smithLabelColor));
            viewSmith.m_Axis.m_GridOptionsImg.SetCurrentValue(GridOptionsRound.LabelsColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(smithLabelColor));
            viewSmith.m_Axis.m_GridOptionsImg.SetCurrentValue(GridOptions.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(amxhz(smithTickColor, minorTickAlpha)));
            viewSmith.m_Axis.m_units.SetCurrentValue(TitleBase.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(smithAxisColor));
            viewSmith.m_Axis.SetCurrentValue(AxisRoundBase.AxisColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(smithAxisColor));
            // As in the polar view, the Smith legend's series titles use valueLabelColor, and no
            // category colour is written.
            if (viewSmith.m_legendBox != null)
            {
                viewSmith.m_legendBox.m_fill.SetCurrentValue(Fill.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(legendFillColor));
                viewSmith.m_legendBox.m_fill.SetCurrentValue(Fill.GradientColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(legendFillGradientColor));
                viewSmith.m_legendBox.SetCurrentValue(LegendBoxBase.BorderColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(legendBorderColor));
                viewSmith.m_legendBox.SetCurrentValue(LegendBoxBase.SeriesTitleColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(valueLabelColor));
                viewSmith.m_legendBox.SetCurrentValue(LegendBoxBase.CheckBoxColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(checkBoxColor));
                viewSmith.m_legendBox.SetCurrentValue(LegendBoxBase.CheckMarkColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(checkMarkColor));
                viewSmith.m_legendBox.SetCurrentValue(LegendBoxBase.ValueLabelColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(valueLabelColor));
                viewSmith.m_legendBox.SetCurrentValue(LegendBoxBase.UnitsColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(unitsColor));
                viewSmith.m_legendBox.m_shadow.SetCurrentValue(Shadow.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(legendShadowColor));
            }
        }
        // 3D pie view block, which colours annotations, slices and the legend box, each only when
        // non-null.
        if (m_viewPie3D != null)
        {
            ViewPie3D viewPie3D = m_viewPie3D;
            if (viewPie3D.m_listAnnotations != null)
            {
                IList<Annotation3DPie> pieAnnotations = viewPie3D.m_listAnnotations;
                foreach (Annotation3DPie item in pieAnnotations ?? ((IEnumerable<Annotation3DPie>)Array.Empty<Annotation3DPie>()))
                {
                    item.m_lineStyleBorder.SetCurrentValue(LineStyle.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(annotationBorderColor));
                    item.m_lineStyleArrow.SetCurrentValue(LineStyle.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(annotationArrowColor));
                    item.m_fill.SetCurrentValue(Fill.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(annotationFillColor));
                    item.m_fill.SetCurrentValue(Fill.GradientColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(annotationFillGradientColor));
                    item.m_textStyle.SetCurrentValue(AnnotationTextStyle.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(annotationTextColor));
                }
            }
            if (viewPie3D.m_listPieItems != null)
            {
                palette = theme.CustomPaletteStepsChanged ? ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(amxif(theme, viewPie3D.m_listPieItems.Count)) : ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ColorRD>(amxie(theme, viewPie3D.m_listPieItems.Count, paletteBaseColor));
                for (int i = 0; i < viewPie3D.m_listPieItems.Count; i++)
                {
                    // Each pie slice gets its own palette entry with alphaLevel; slices have no
                    // gradient or single-colour option here.
                    viewPie3D.m_listPieItems[i].SetCurrentValue(PieSlice.ColorProperty, amxib(palette[i], alphaLevel));
                }
            }
            if (viewPie3D.m_legendBox3DPie != null)
            {
                viewPie3D.m_legendBox3DPie.m_fill.SetCurrentValue(Fill.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(legendFillColor));
                viewPie3D.m_legendBox3DPie.m_fill.SetCurrentValue(Fill.GradientColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(legendFillGradientColor));
                viewPie3D.m_legendBox3DPie.SetCurrentValue(LegendBoxBase.BorderColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(legendBorderColor));
                viewPie3D.m_legendBox3DPie.SetCurrentValue(LegendBoxBase.SeriesTitleColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(legendTextColor));
                viewPie3D.m_legendBox3DPie.SetCurrentValue(LegendBoxBase.CheckBoxColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(checkBoxColor));
                viewPie3D.m_legendBox3DPie.SetCurrentValue(LegendBoxBase.CheckMarkColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(checkMarkColor));
                viewPie3D.m_legendBox3DPie.m_shadow.SetCurrentValue(Shadow.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(legendShadowColor));
                viewPie3D.m_legendBox3DPie.SetCurrentValue(LegendBoxBase.ValueLabelColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(valueLabelColor));
                viewPie3D.m_legendBox3DPie.SetCurrentValue(LegendBoxBase.UnitsColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(unitsColor));
            }
        }
        // Scroll bars are coloured from the precomputed locals whichever view is active. The
        // vertical loop below repeats these assignments exactly.
        foreach (HorizontalScrollBar scrollBar in m_listHorizontalScrollBars)
        {
            scrollBar.m_backgroundFill.SetCurrentValue(Fill.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(scrollBackColor));
            scrollBar.m_backgroundFill.SetCurrentValue(Fill.GradientColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(scrollBackGradientColor));
            scrollBar.m_border.SetCurrentValue(Border.Color1Property, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(scrollBorderColor1));
            scrollBar.m_border.SetCurrentValue(Border.Color2Property, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(scrollBorderColor2));
            scrollBar.m_buttonOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<Shape>.BorderColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(buttonBorderColor));
            scrollBar.m_buttonOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<Shape>.Color1Property, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(buttonColor1));
            scrollBar.m_buttonOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<Shape>.Color2Property, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(buttonColor2));
            scrollBar.m_buttonOptions.m_symbol.SetCurrentValue(PointShapeStyleBase<Shape>.Color1Property, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(symbolColor1));
            scrollBar.m_buttonOptions.m_symbol.SetCurrentValue(PointShapeStyleBase<Shape>.Color2Property, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(symbolColor2));
            scrollBar.m_buttonOptions.m_symbol.SetCurrentValue(PointShapeStyleBase<Shape>.BorderColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(symbolBorderColor));
            scrollBar.m_scrollThumbOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<Shape>.BorderColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(thumbBorderColor));
            scrollBar.m_scrollThumbOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<Shape>.Color1Property, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(thumbColor1));
            scrollBar.m_scrollThumbOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<Shape>.Color2Property, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(thumbColor2));
        }
        foreach (VerticalScrollBar scrollBar in m_listVerticalScrollBars)
        {
            scrollBar.m_backgroundFill.SetCurrentValue(Fill.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(scrollBackColor));
            scrollBar.m_backgroundFill.SetCurrentValue(Fill.GradientColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(scrollBackGradientColor));
            scrollBar.m_border.SetCurrentValue(Border.Color1Property, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(scrollBorderColor1));
            scrollBar.m_border.SetCurrentValue(Border.Color2Property, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(scrollBorderColor2));
            scrollBar.m_buttonOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<Shape>.BorderColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(buttonBorderColor));
            scrollBar.m_buttonOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<Shape>.Color1Property, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(buttonColor1));
            scrollBar.m_buttonOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<Shape>.Color2Property, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(buttonColor2));
            scrollBar.m_buttonOptions.m_symbol.SetCurrentValue(PointShapeStyleBase<Shape>.Color1Property, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(symbolColor1));
            scrollBar.m_buttonOptions.m_symbol.SetCurrentValue(PointShapeStyleBase<Shape>.Color2Property, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(symbolColor2));
            scrollBar.m_buttonOptions.m_symbol.SetCurrentValue(PointShapeStyleBase<Shape>.BorderColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(symbolBorderColor));
            scrollBar.m_scrollThumbOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<Shape>.BorderColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(thumbBorderColor));
            scrollBar.m_scrollThumbOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<Shape>.Color1Property, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(thumbColor1));
            scrollBar.m_scrollThumbOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<Shape>.Color2Property, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(thumbColor2));
        }
    }

    #region Theme colour helpers
    // The theme code (ApplyThemeColors above, ThemeBasics in LightningChart.ManipulationAndThemes.cs) calls these under the names below
    // (other names in brackets); Color is the WPF colour.

    // [ColorRGBA] A is a fraction from 0 to 1, truncated when scaled.
    internal static System.Windows.Media.Color amxhy(byte R, byte G, byte B, double A = 1.0)
    {
        // A is scaled to 0..255 and truncated: 1.0 gives 255, 0.5 gives 127 (from 127.5), and 0
        // gives 0.
        return System.Windows.Media.Color.FromArgb((byte)(A * 255), R, G, B);
    }

    // [AddAlphaRD]
    internal ColorRD amxhz(ColorRD color, int alpha)
    {
        // Replaces alpha and keeps RGB. The int is cast to a byte, so in an unchecked context
        // values above 255 wrap: 300 becomes 44.
        return new ColorRD((byte)alpha, color.R, color.G, color.B);
    }

    // [AddAlphaAndInvertRD]
    internal static ColorRD amxia(ColorRD color, int alpha)
    {
        // Sets alpha and replaces each RGB channel with 255 minus that channel, so (40, 120, 200)
        // becomes (215, 135, 55).
        return new ColorRD((byte)alpha, (byte)(255 - color.R), (byte)(255 - color.G), (byte)(255 - color.B));
    }

    // [AddAlpha]
    internal System.Windows.Media.Color amxib(System.Windows.Media.Color color, int Alpha)
    {
        // Same operation as amxhz for the WPF colour type: alpha replaced, RGB kept.
        return System.Windows.Media.Color.FromArgb((byte)Alpha, color.R, color.G, color.B);
    }

    // [interpolateColor] Below 0 gives color1, above 1 color2; channels interpolated linearly and truncated.
    internal static System.Windows.Media.Color amxid(System.Windows.Media.Color color1, System.Windows.Media.Color color2, double position)
    {
        // Positions outside 0..1 return an end colour unchanged; exactly 0 and 1 fall through to
        // the formula and give the same two colours.
        if (position < 0) return color1;
        if (position > 1) return color2;
        // Each channel moves linearly from color1 to color2 and is truncated. R going from 200 to
        // 0 at position 0.25 gives 200 + 0.25 * (-200) = 150. Going from 0 to 255 at 0.3 gives
        // 76.5, truncated to 76.
        return System.Windows.Media.Color.FromArgb((byte)(color1.A + position * (color2.A - color1.A)), (byte)(color1.R + position * (color2.R - color1.R)), (byte)(color1.G + position * (color2.G - color1.G)), (byte)(color1.B + position * (color2.B - color1.B)));
    }

    // [SeriesColors] ColorRD.CalculateGradient(a, b, 30) blends per channel.
    internal System.Windows.Media.Color[] amxie(LightningChart.ThemeBasics TB, int count, ColorRD masterColor)
    {
        // A count of 0 returns an empty array, which the callers then loop over zero times.
        System.Windows.Media.Color[] c = new System.Windows.Media.Color[count];
        for (int i = 0; i < count; i++)
        {
            // Entry i sits at hue MasterHueDeg + SliceHueStep * i, at the theme's saturation and
            // strength and fully opaque. With a master hue of 200 and a step of 30, entries 0, 1
            // and 2 get hues 200, 230 and 260.
            ColorRD hue = ChartTools.ColorHSVA(TB.MasterHueDeg + TB.SliceHueStep * i, TB.ColorSaturation, TB.ColorStrength, 1.0);
            // Each hue is then blended toward masterColor with strength 30, pulling every entry
            // toward the base colour that ApplyThemeColors passes in.
            c[i] = hue.CalculateGradient(masterColor, 30);
        }
        return c;
    }

    // [seriesColorsCustom]
    internal System.Windows.Media.Color[] amxif(LightningChart.ThemeBasics TB, int count)
    {
        var c = new System.Windows.Media.Color[count];
        for (int i = 0; i < count; i++)
        {
            // Uses an offset angle of 0. Each entry depends only on its index, so the leading
            // entries of two palettes of different lengths are identical.
            c[i] = getCustomPaletteColor(i, 0.0, TB);
        }
        return c;
    }

    // [getCustomPaletteColor] The position is a hue-like angle: SliceHueStep per series index, shifted by offsetAngle;
    // each palette step covers an equal slice of the circle and the last slice blends back into the first.
    internal System.Windows.Media.Color getCustomPaletteColor(int i, double offsetAngle, LightningChart.ThemeBasics theme)
    {
        // Position in degrees along the step circle. With SliceHueStep 30 and offset 0, series 5
        // sits at 150.
        var seriesColorPosition = i * theme.SliceHueStep + offsetAngle;
        var overFlow = 0.0;
        // Negative positions are raised by whole turns. For -30, floor(-30 / 360) is -1, so
        // overFlow is 2, and -30 + 720 = 690, which the modulo below reduces to 330.
        if (seriesColorPosition < 0)
        {
            overFlow = 1 + Math.Abs(Math.Floor(seriesColorPosition / 360));
            seriesColorPosition = seriesColorPosition + overFlow * 360;
        }
        // Folds positions of 360 or more back below 360, so 390 becomes 30.
        seriesColorPosition = seriesColorPosition % 360;
        var steps = theme.customPaletteSteps.Length;
        // Index of the step slice. With 4 steps each slice is 90 degrees, so 150 lands in slice 1
        // and 330 in slice 3. An empty step array makes the slice width infinite and the index 0,
        // and reading customPaletteSteps[0] then throws IndexOutOfRangeException.
        var index = (int)Math.Floor((seriesColorPosition % 360) / (360.0 / steps));
        // With 4 steps, index 3 gives index2 = 4, which the check sets to 0.
        var index2 = index + 1;
        if (index2 >= steps)
        {
            index2 = 0;
        }
        // Fraction of the way through the slice. For 150 with 90-degree slices, (150 % 90) / 90 =
        // 60 / 90, about 0.67, so step 1 is blended about two-thirds of the way toward step 2.
        var blend = ((seriesColorPosition % (360.0 / steps)) / (360.0 / steps));
        var stepColor = amxid(theme.customPaletteSteps[index], theme.customPaletteSteps[index2], blend);
        // The result is 40% of a base colour plus 60% of the step colour, where the base is
        // masterColor moved 20% toward darkLightBlendColor. For red, a master of 100 and a blend
        // colour of 200 give a base of 120. With a step red of 220 the result is 120 + 0.6 * 100 =
        // 180.
        return amxid(amxid(theme.masterColor, theme.darkLightBlendColor, 0.2), stepColor, 0.6);
    }

    // [CursorColors]
    internal System.Windows.Media.Color[] amxig(LightningChart.ThemeBasics TB, int count)
    {
        // One cursor colour per index, with no blend toward a base colour and no use of the custom
        // steps.
        System.Windows.Media.Color[] c = new System.Windows.Media.Color[count];
        for (int i = 0; i < count; i++)
        {
            // Cursor hues sit 20 degrees past the matching series hue: with a master hue of 200
            // and a step of 30 they are 220, 250 and 280.
            c[i] = ChartTools.ColorHSVA(TB.MasterHueDeg + TB.SliceHueStep * i + 20, TB.ColorSaturation, TB.ColorStrength, 1.0);
        }
        return c;
    }
    #endregion
}

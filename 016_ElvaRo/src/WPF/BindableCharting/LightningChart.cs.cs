/*
 * Applies a ThemeBasics object to each part of the chart that exists. The order is the chart title
 * and background, then the XY, 3D, polar, Smith and 3D pie views, and last the horizontal and
 * vertical scroll bars. Colours are first derived into locals from the theme. They are then pushed
 * into the child objects with SetCurrentValue, which in WPF changes the effective value but keeps
 * its value source, such as a binding. Per-item colours come from seriesColorsCustom or
 * SeriesColors, requested again for each group and stored in the shared SeriesColor array. A view
 * whose field is null is skipped, and the theme's tag is stored at the very end.
 */
using CustomPaletteRD2 = ElvaRo.WPF.BindableCharting.ValueRangePalette; // ThemeBasics.CustomPalette's type
using System;
using System.Collections;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Collections.Generic;
using System.Windows.Shapes;
using System.Xml.Serialization;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;

using LightningChart = ElvaRo.WPF.BindableCharting.LightningChart;
using ElvaRo.WPF;
using ElvaRo.Common;
using ElvaRo.Common.InternalExtensions;

using ElvaRo.RenderingDefinitions;
			

namespace ElvaRo.WPF.BindableCharting
{	
	/// <summary>
	/// Chart control.
	/// </summary>
	public sealed partial class LightningChart : System.Windows.Controls.ContentControl, IChartNode, System.IDisposable, IWeakEventListener
	{
        #region SetDynamicTheme

        /// <summary>
        /// Recolours the chart from CDTheme in a single pass. The only colour-related value read
        /// back from the chart is the 3D back wall's specular power. The result therefore depends
        /// on the theme, on which views exist, and on how many items each collection holds at the
        /// moment of the call. Items added after the call keep their own colours until this method
        /// runs again. CDTheme is dereferenced at once, so it must not be null. Its CustomPalette
        /// is dereferenced whenever a series needs a palette copy.
        /// </summary>
        private void SetDynamicTheme(ThemeBasics CDTheme)
        {
            // AxisColor is taken from the theme's zoom rectangle colour, not from
            // CDTheme.AxisColor, which goes into AxisColor2 further down. When MultiColorAxis is
            // on, AxisColor is the colour that per-axis series colours are blended towards, and it
            // is also the second input of LegendFillGradientColor.
            ColorRD AxisColor = CDTheme.ZoomRectcolor.ToCurrentPlat();
            // GridColor, converted to the current platform form, serves only as the base of the
            // half-alpha border colours computed further down.
            ColorRD GridColor = CDTheme.GridColor.ToCurrentPlat();
            // ColorToGradient is the blend target, used together with GradientStrength, for line
            // series point styles, series event markers, polygon gradient fills, band fills and 3D
            // series counterparts that use the same pattern.
            ColorRD ColorToGradient = CDTheme.ColorToGradient;
            // SeriesColor starts as null and is reassigned before each group of items is coloured.
            // Every loop indexes it by the item's position, so the array returned for a group must
            // have at least as many entries as the count that was passed in.
            ColorRD[] SeriesColor = null;

            // AlphaLevel is the theme-wide transparency applied through AddAlpha, AddAlphaRD or
            // AddAlphaAndInvertRD to area-like fills: polygon series, high-low fills, 3D polygons
            // and rectangles, polar areas and sectors, and pie slices.
            int AlphaLevel = CDTheme.AlphaLevel;
            ColorRD AxisLabelColor = CDTheme.AxisLabelColor; //not in use
            ColorRD TitleColor = CDTheme.ChartTitleColor;
            ColorRD LegendLabelColor = CDTheme.LegendTextColor;
            ColorRD AxisTitleColor = CDTheme.AxisTitleColor;
            ColorRD MarkerSingleColor = CDTheme.MarkerSingleColor;
            // This value is computed before the ForceLabelsWhite overrides. An HSVA colour is
            // built from the theme's master hue, saturation and strength with a last argument of
            // 1. It is then passed with AxisColor and 20 to ChartTools.CalcGradient. Its only use
            // in this method is as the third argument of every SeriesColors call, so it shapes the
            // generated palette whenever custom palette steps are off.
            ColorRD LegendFillGradientColor = ChartTools.CalcGradient(ChartTools.ColorHSVA(CDTheme.MasterHueDeg, CDTheme.ColorSaturation, CDTheme.ColorStrength, 1), AxisColor, 20);
            // AxisLabelColor2 starts as the theme's axis title colour and is the default label
            // colour in every axis loop. The ForceLabelsWhite block may replace it.
            ColorRD AxisLabelColor2 = CDTheme.AxisTitleColor;

            // When ForceLabelsWhite is set, every text colour is replaced by ColorRGBA(255, 255,
            // 255). This must happen before any axis loop reads AxisLabelColor2. Those loops also
            // test ForceLabelsWhite again, so that MultiColorAxis does not overwrite the forced
            // label colour with the per-axis colour.
            if (CDTheme.ForceLabelsWhite == true)
            {
                AxisLabelColor = ColorRGBA(255, 255, 255);
                LegendLabelColor = ColorRGBA(255, 255, 255);
                TitleColor = ColorRGBA(255, 255, 255);
                AxisTitleColor = ColorRGBA(255, 255, 255);
                AxisLabelColor2 = ColorRGBA(255, 255, 255);
            }

            // AxisColor2 holds CDTheme.AxisColor. It is the colour of axis lines, titles and grids
            // whenever MultiColorAxis is off.
            ColorRD AxisColor2 = CDTheme.AxisColor;
            // GradientStrength is the blend amount given to CalculateGradient for most series
            // fills, series point colours, error bars and the legend box background gradient.
            double GradientStrength = CDTheme.GradientStrength;


            // These five colours are used without change. The background pair goes to the chart
            // background fill. The graph pair goes to the graph area fills of the XY, polar and
            // Smith views. BorderColor goes to the XY view's margin border.
            ColorRD BackGroundColor = CDTheme.BackgroundColor;
            ColorRD BackGroundGradientColor = CDTheme.BackgroundGradientColor;
            ColorRD GraphBackGroundColor = CDTheme.GraphBackgroundColor;
            ColorRD GraphBackGroundGradientColor = CDTheme.GraphBackgroundGradientColor;
            ColorRD BorderColor = CDTheme.BorderColor;

            // The grid and tick alphas form a halving chain: major 160, minor 160 / 2 = 80,
            // 'other' 80 and 'zero' 80 / 2 = 40. In the axis loops the major tick style uses 160,
            // the minor tick style 80, the major grid 80 and the minor grid 40, so minor grid
            // lines are the faintest element.
            int GridMajorAlpha = 160;
            int GridMinorAlpha = GridMajorAlpha / 2;
            ColorRD GridMajorColor = AddAlpha(CDTheme.AxisColor, GridMajorAlpha);
            ColorRD GridMinorColor = AddAlpha(CDTheme.AxisColor, GridMinorAlpha);
            int GridOtherAlpha = GridMinorAlpha;
            int GridZeroAlpha = GridOtherAlpha / 2;

            

            // The annotation colours are shared by the XY, 3D, polar, Smith and pie annotation
            // loops. Every annotation therefore gets the same border, arrow, fill and text
            // colours, whichever view it belongs to.
            ColorRD AnnotationBorderColor = CDTheme.AnnotationBorderColor;
            ColorRD AnnotationArrowColor = AddAlpha(CDTheme.AnnotationBorderColor, 150);
            // The fill alpha is the border colour's own alpha minus 30, clamped at 0. An alpha of
            // 255 gives 225. An alpha of 30 gives 0, because 0 > 0 is false. An alpha of 20 gives
            // 0 instead of a negative value.
            ColorRD AnnotationFillColor = AddAlpha(CDTheme.AnnotationBorderColor, CDTheme.AnnotationBorderColor.A - 30 > 0 ? CDTheme.AnnotationBorderColor.A - 30 : 0);
            ColorRD AnnotationFillGradientColor = AddAlpha(CDTheme.AnnotationBorderColor, 150);
            ColorRD AnnotationTextColor = CDTheme.AnnotationTextColor;

            // Zoom rectangle borders use alpha 150 and fills alpha 50 of the theme's zoom
            // rectangle colour. The zoom-in and zoom-out rectangles get identical values, and the
            // XY, polar and Smith views all receive the same four colours.
            ColorRD ZoomRectBorderColor = AddAlpha(CDTheme.ZoomRectcolor, 150);
            ColorRD ZoomOutRectBorderColor = AddAlpha(CDTheme.ZoomRectcolor, 150);
            ColorRD ZoomRectFillColor = AddAlpha(CDTheme.ZoomRectcolor, 50);
            ColorRD ZoomOutRectFillColor = AddAlpha(CDTheme.ZoomRectcolor, 50);

            ColorRD CursorColor = ColorRD.White;

            // Each scroll bar colour changes only the alpha of one of two theme colours. The
            // background fill colour gives the track, the border and the button symbols. The front
            // fill colour gives the buttons and the thumb. Horizontal and vertical bars receive
            // exactly this same set at the end of the method.
            ColorRD ScrollBarBackGroundFillColor = AddAlpha(CDTheme.ScrollBarBackgroundFillColor, 150);
            ColorRD ScrollBarBackGroundFillGradientColor = AddAlpha(CDTheme.ScrollBarBackgroundFillColor, 100);
            ColorRD ScrollBarButtonBorderColor1 = AddAlpha(CDTheme.ScrollBarBackgroundFillColor, 255);
            ColorRD ScrollBarButtonBorderColor2 = AddAlpha(CDTheme.ScrollBarBackgroundFillColor, 200);
            ColorRD ScrollBarButtonFillColor1 = AddAlpha(CDTheme.ScrollBarFrontFillColor, 240);
            ColorRD ScrollBarButtonFillColor2 = AddAlpha(CDTheme.ScrollBarFrontFillColor, 126);
            ColorRD ScrollBarButtonFillGradientColor = AddAlpha(CDTheme.ScrollBarFrontFillColor, 100);
            ColorRD ScrollBarButtonSymbolBorderColor = AddAlpha(CDTheme.ScrollBarBackgroundFillColor, 230);
            ColorRD ScrollBarButtonSymbolFillColor1 = AddAlpha(CDTheme.ScrollBarBackgroundFillColor, 180);
            ColorRD ScrollBarButtonSymbolFillColor2 = AddAlpha(CDTheme.ScrollBarBackgroundFillColor, 175);
            ColorRD ScrollBarThumbBorderColor = AddAlpha(CDTheme.ScrollBarFrontFillColor, 255);
            ColorRD ScrollBarThumbFillColor = AddAlpha(CDTheme.ScrollBarFrontFillColor, 80);
            ColorRD ScrollBarThumbGradientColor = AddAlpha(CDTheme.ScrollBarFrontFillColor, 150);


            // This is half the grid colour's alpha, truncated by the int cast. An alpha of 255
            // gives (int)127.5 = 127, and an alpha of 1 gives 0. The two lines below follow the
            // same rule.
            ColorRD LegendBoxBorderColor = AddAlpha(GridColor, (int)(GridColor.A * 0.5));


            ColorRD SeriesBorderColor = AddAlpha(GridColor, (int)(GridColor.A * 0.5));
            ColorRD Sector3DBorderColor = AddAlpha(GridColor, (int)(GridColor.A * 0.5));


            // Sector3DColor is the theme's single sector colour. It fills polar sectors when
            // MultiColorSeries is off.
            ColorRD Sector3DColor = CDTheme.SectorSingleColor;
            // The legend colours are shared by the XY, 3D, polar, Smith and pie legend boxes. The
            // background is the theme's LegendFillColor. Its gradient is the theme's own
            // LegendFillGradientColor blended towards black by GradientStrength; this is not the
            // local LegendFillGradientColor above. The border, category, check box, shadow, value
            // label and unit colours are LegendFillColor blended towards white or black by fixed
            // amounts from 40 to 100.
            ColorRD LegendBoxBackgroundColor = CDTheme.LegendFillColor.ToColorRD();
            ColorRD LegendBoxBackgroundGradientColor = CDTheme.LegendFillGradientColor.ToColorRD().CalculateGradient(ColorRD.Black, CDTheme.GradientStrength);
            ColorRD LegendBoxBorderColor2 = CDTheme.LegendFillColor.ToColorRD().CalculateGradient(ColorRD.White, 80);
            ColorRD LegendBoxCategoryColor = CDTheme.LegendFillColor.ToColorRD().CalculateGradient(ColorRD.White, 40);
            ColorRD CheckBoxColor = CDTheme.LegendFillColor.ToColorRD().CalculateGradient(ColorRD.Black, 100);
            ColorRD CheckMarkColor = ColorRD.White;
            ColorRD LegendBoxShadowColor = CDTheme.LegendFillColor.ToColorRD().CalculateGradient(ColorRD.White, 40);
            ColorRD ValueLabelColor = CDTheme.LegendFillColor.ToColorRD().CalculateGradient(ColorRD.White, 60);
            ColorRD LegendBoxUnitColor = CDTheme.LegendFillColor.ToColorRD().CalculateGradient(ColorRD.White, 80);

            CustomPaletteRD2 CurrentPalette = CDTheme.CustomPalette;

            // The chart title lies outside every view, so it is recoloured even when no view
            // exists.
            m_title.SetCurrentValue(ElvaRo.WPF.BindableCharting.Titles.TitleBase.ColorProperty, TitleColor.ToPlatColor());

			
			// With a dynamic background image, the bitmap, its layout and the fill style all come
			// from the theme. With None only the image is cleared, so the background fill style
			// keeps whatever value it had before.
			if (CDTheme.DynamicBackgroundImage != DynamicBackgroundImage.None)
            {
                m_fillBackground.m_bitmapFill.SetCurrentValue(BitmapFill.ImageProperty, GetBackgroundImage(CDTheme.DynamicBackgroundImage));
                m_fillBackground.m_bitmapFill.SetCurrentValue(BitmapFill.ImageFillLayoutProperty, CDTheme.DynamicBackgroundLayout);
                m_fillBackground.SetCurrentValue(Fill.StyleProperty, CDTheme.DynamicBackgroundFillStyle);
            }
            else
            {
                m_fillBackground.m_bitmapFill.SetCurrentValue(BitmapFill.ImageProperty, null);
            }
			
            // The background colour, its gradient colour and a fixed 45 degree gradient direction
            // are set in both cases, after the image branch.
            m_fillBackground.SetCurrentValue(Fill.ColorProperty, BackGroundColor.ToPlatColor());
            m_fillBackground.SetCurrentValue(Fill.GradientColorProperty, BackGroundGradientColor.ToPlatColor());
            m_fillBackground.SetCurrentValue(Fill.GradientDirectionProperty, 45d);
            


            // The XY section recolours, in this order: graph fill, margin border, zoom rectangles,
            // X and Y axes, annotations, every series type, cursors, chart event markers, legend
            // boxes and the data cursor result table. Each group requests its own colour array
            // sized to its own count.
            if (this.m_viewXY != null)
            {
                ElvaRo.WPF.BindableCharting.Views.ViewXY.ViewXY viewXY = this.m_viewXY;

                // The graph fill is optional, so it is set only when the view has one.
                if (viewXY.m_fillGraph != null)
                {
                    viewXY.m_fillGraph.SetCurrentValue(Fill.ColorProperty, GraphBackGroundColor.ToPlatColor());
                    viewXY.m_fillGraph.SetCurrentValue(Fill.GradientColorProperty, GraphBackGroundGradientColor.ToPlatColor());
                }

                viewXY.m_tbMarginBorder.SetCurrentValue(ElvaRo.WPF.BindableCharting.Views.ThinBorder.ColorProperty, BorderColor.ToPlatColor());

                if (viewXY.m_zoomPanOptions != null)
                {
                    viewXY.m_zoomPanOptions.m_zoomRectLine.SetCurrentValue(LineStyle.ColorProperty, ZoomRectBorderColor.ToPlatColor());
                    viewXY.m_zoomPanOptions.m_zoomOutRectLine.SetCurrentValue(LineStyle.ColorProperty, ZoomOutRectBorderColor.ToPlatColor());
                    viewXY.m_zoomPanOptions.m_zoomRectFill.SetCurrentValue(Fill.ColorProperty, ZoomRectFillColor.ToPlatColor());
                    viewXY.m_zoomPanOptions.m_zoomOutRectFill.SetCurrentValue(Fill.ColorProperty, ZoomOutRectFillColor.ToPlatColor());
                }


                // The colour array is requested with the number of X axes, so SeriesColor[i]
                // exists for each X axis index. It is only read when MultiColorAxis is on.
                if (viewXY.m_listXAxes != null)
                {
                    // customPaletteStepsActivated chooses the colour source for almost every group
                    // in this method. seriesColorsCustom takes only the theme and the count.
                    // SeriesColors also takes LegendFillGradientColor. Cursors, and chart event
                    // markers when MultiColorSeries is on, use CursorColors instead.
                    if (CDTheme.customPaletteStepsActivated)
                    {
                        SeriesColor = seriesColorsCustom(CDTheme, viewXY.m_listXAxes.Count).ToArray();
                    }
                    else
                    {
                        SeriesColor = SeriesColors(CDTheme, viewXY.m_listXAxes.Count, LegendFillGradientColor).ToArray();
                    }

                    for (int i = 0; i < viewXY.m_listXAxes.Count; i++)
                    {
                        ColorRD __axisColor = AxisColor2;
                        ColorRD labelsColor = AxisLabelColor2;
                        ColorRD gridcolor = AxisColor2;
                        // With MultiColorAxis on, the axis colour is SeriesColor[i] blended
                        // towards AxisColor by 50. Labels follow it unless ForceLabelsWhite keeps
                        // the forced colour. The grid colour is the label colour blended towards
                        // the axis colour by 50. With it off, axis line, title and grid use
                        // AxisColor2 and labels use AxisLabelColor2.
                        if (CDTheme.MultiColorAxis)
                        {
                            __axisColor = SeriesColor[i].CalculateGradient(AxisColor, 50);
                            if (!CDTheme.ForceLabelsWhite)
                                labelsColor = __axisColor;
                            gridcolor = labelsColor.CalculateGradient(__axisColor, 50);
                        }

                        // Labels, the title and the axis line take the computed colours as they
                        // are. The scale nib is the axis colour blended towards white by 30. Ticks
                        // and grids share gridcolor, differing only in the alpha chain 160, 80, 80
                        // and 40.
                        viewXY.m_listXAxes[i].SetCurrentValue(ElvaRo.WPF.BindableCharting.Axes.AxisBase.LabelsColorProperty, labelsColor.ToPlatColor());
                        viewXY.m_listXAxes[i].m_title.SetCurrentValue(ElvaRo.WPF.BindableCharting.Titles.TitleBase.ColorProperty, __axisColor.ToPlatColor());
                        viewXY.m_listXAxes[i].SetCurrentValue(ElvaRo.WPF.BindableCharting.Axes.AxisBase.AxisColorProperty, __axisColor.ToPlatColor());
                        viewXY.m_listXAxes[i].m_scaleNib.SetCurrentValue(ElvaRo.WPF.BindableCharting.Axes.AxisDragNib.ColorProperty, (__axisColor.CalculateGradient(ColorRD.White, 30)).ToPlatColor());
                        viewXY.m_listXAxes[i].m_majorTickStyle.SetCurrentValue(ElvaRo.WPF.BindableCharting.Axes.AxisTickStyle.ColorProperty, (AddAlphaRD(gridcolor, GridMajorAlpha)).ToPlatColor());
                        viewXY.m_listXAxes[i].m_minorTickStyle.SetCurrentValue(ElvaRo.WPF.BindableCharting.Axes.AxisTickStyle.ColorProperty, (AddAlphaRD(gridcolor, GridMinorAlpha)).ToPlatColor());
                        viewXY.m_listXAxes[i].m_majorGrid.SetCurrentValue(GridOptions.ColorProperty, (AddAlphaRD(gridcolor, GridOtherAlpha)).ToPlatColor());
                        viewXY.m_listXAxes[i].m_minorGrid.SetCurrentValue(GridOptions.ColorProperty, (AddAlphaRD(gridcolor, GridZeroAlpha)).ToPlatColor());


                    }
                }
                if (viewXY.m_listYAxes != null)
                {
                    if (CDTheme.customPaletteStepsActivated)
                    {
                        SeriesColor = seriesColorsCustom(CDTheme, viewXY.m_listYAxes.Count).ToArray();
                    }
                    else
                    {
                        SeriesColor = SeriesColors(CDTheme, viewXY.m_listYAxes.Count, LegendFillGradientColor).ToArray();
                    }

                    // Y axes repeat the X axis scheme exactly, using a colour array recomputed for
                    // the Y axis count.
                    for (int i = 0; i < viewXY.m_listYAxes.Count; i++)
                    {
                        ColorRD __axisColor = AxisColor2;
                        ColorRD labelsColor = AxisLabelColor2;
                        ColorRD gridcolor = AxisColor2;
                        if (CDTheme.MultiColorAxis)
                        {
                            __axisColor = SeriesColor[i].CalculateGradient(AxisColor, 50);
                            if (!CDTheme.ForceLabelsWhite)
                                labelsColor = __axisColor;
                            gridcolor = labelsColor.CalculateGradient(__axisColor, 50);
                        }

                        viewXY.m_listYAxes[i].SetCurrentValue(ElvaRo.WPF.BindableCharting.Axes.AxisBase.LabelsColorProperty, labelsColor.ToPlatColor());
                        viewXY.m_listYAxes[i].m_title.SetCurrentValue(ElvaRo.WPF.BindableCharting.Titles.TitleBase.ColorProperty, __axisColor.ToPlatColor());
                        viewXY.m_listYAxes[i].SetCurrentValue(ElvaRo.WPF.BindableCharting.Axes.AxisBase.AxisColorProperty, __axisColor.ToPlatColor());
                        viewXY.m_listYAxes[i].m_scaleNib.SetCurrentValue(ElvaRo.WPF.BindableCharting.Axes.AxisDragNib.ColorProperty, (__axisColor.CalculateGradient(ColorRD.White, 30)).ToPlatColor());
                        viewXY.m_listYAxes[i].m_majorTickStyle.SetCurrentValue(ElvaRo.WPF.BindableCharting.Axes.AxisTickStyle.ColorProperty, (AddAlphaRD(gridcolor, GridMajorAlpha)).ToPlatColor());
                        viewXY.m_listYAxes[i].m_minorTickStyle.SetCurrentValue(ElvaRo.WPF.BindableCharting.Axes.AxisTickStyle.ColorProperty, (AddAlphaRD(gridcolor, GridMinorAlpha)).ToPlatColor());
                        viewXY.m_listYAxes[i].m_majorGrid.SetCurrentValue(GridOptions.ColorProperty, (AddAlphaRD(gridcolor, GridOtherAlpha)).ToPlatColor());
                        viewXY.m_listYAxes[i].m_minorGrid.SetCurrentValue(GridOptions.ColorProperty, (AddAlphaRD(gridcolor, GridZeroAlpha)).ToPlatColor());

                    }
                }


                if (viewXY.m_listAnnotations != null)
                {
                    // Each XY annotation gets the five shared annotation colours: border line,
                    // arrow line, fill, fill gradient and text.
                    foreach (ElvaRo.WPF.BindableCharting.Annotations.AnnotationXY __annotation in viewXY.m_listAnnotations ?? EmptyList<ElvaRo.WPF.BindableCharting.Annotations.AnnotationXY>.Value)
                    {
                        __annotation.m_lineStyleBorder.SetCurrentValue(LineStyle.ColorProperty, AnnotationBorderColor.ToPlatColor());

                        __annotation.m_lineStyleArrow.SetCurrentValue(LineStyle.ColorProperty, AnnotationArrowColor.ToPlatColor());

                        __annotation.m_fill.SetCurrentValue(Fill.ColorProperty, AnnotationFillColor.ToPlatColor());
                        __annotation.m_fill.SetCurrentValue(Fill.GradientColorProperty, AnnotationFillGradientColor.ToPlatColor());

                        __annotation.m_textStyle.SetCurrentValue(ElvaRo.WPF.BindableCharting.Annotations.AnnotationTextStyle.ColorProperty, AnnotationTextColor.ToPlatColor());
                    }
                }

                {
                    // Intensity series receive only a palette, never a series colour. Each series
                    // gets its own new ValueRangePalette, so no two series share one palette
                    // object. The Clear call removes any steps the new palette starts with. The
                    // palette then holds exactly the theme's steps and takes its minimum value
                    // from the theme palette's m_dMinValue.
                    IList<ElvaRo.WPF.BindableCharting.SeriesXY.IntensitySeriesBase> __intensitySeries = viewXY.GetAllIntensitySeries();
                    for (int i = 0; i < __intensitySeries.Count; i++)
                    {
                        ValueRangePalette __palette = new ValueRangePalette();
                        __palette.m_listSteps.Clear();
                        __palette.m_dMinValue = CDTheme.CustomPalette.m_dMinValue;
                        for (int j = 0; j < CDTheme.CustomPalette.m_listSteps.Count; j++)
                        {
                            // Steps are converted by GetStep and added in theme order, so the new
                            // palette's step order matches the theme palette's.
                            __palette.m_listSteps.Add(GetStep(CDTheme.CustomPalette.m_listSteps[j]));
                        }
                        __intensitySeries[i].SetCurrentValue(ElvaRo.WPF.BindableCharting.SeriesXY.IntensitySeriesBase.ValueRangePaletteProperty, __palette);
                    }
                    // Line series get their colour array sized to the line series count,
                    // independent of the axis arrays requested before.
                    IList<ElvaRo.WPF.BindableCharting.SeriesXY.PointLineSeriesBase> __lineSeries = viewXY.GetAllLineSeries();

                    if (CDTheme.customPaletteStepsActivated)
                    {
                        SeriesColor = seriesColorsCustom(CDTheme, __lineSeries.Count).ToArray();
                    }
                    else
                    {
                        SeriesColor = SeriesColors(CDTheme, __lineSeries.Count, LegendFillGradientColor).ToArray();
                    }
                    for (int i = 0; i < __lineSeries.Count; i++)
                    {
                        ValueRangePalette __palette = new ValueRangePalette();
                        __palette.m_listSteps.Clear();
                        __palette.m_dMinValue = CDTheme.CustomPalette.MinValue;
                        for (int j = 0; j < CDTheme.CustomPalette.Steps.Count; j++)
                        {
                            __palette.m_listSteps.Add(GetStep(CDTheme.CustomPalette.m_listSteps[j]));
                        }

                        // Points use the series colour blended towards ColorToGradient by
                        // GradientStrength. The line, set two statements below, uses the plain
                        // series colour, so points stand out slightly from their line.
                        __lineSeries[i].m_pointStyle.SetCurrentValue(PointShapeStyleBase<Shape>.Color1Property, SeriesColor[i].CalculateGradient(ColorToGradient,GradientStrength).ToPlatColor());
                        __lineSeries[i].SetCurrentValue(ElvaRo.WPF.BindableCharting.SeriesXY.PointLineSeriesBase.ValueRangePaletteProperty, __palette);
                        __lineSeries[i].m_lineStyle.SetCurrentValue(LineStyle.ColorProperty, SeriesColor[i].ToPlatColor());
                        // Only FreeformPointLineSeries get error bar and event marker colours.
                        // Both the X and the Y error bars use the series colour blended towards
                        // white by GradientStrength.
                        if (__lineSeries[i] is ElvaRo.WPF.BindableCharting.SeriesXY.FreeformPointLineSeries)
                        {
                            (__lineSeries[i] as ElvaRo.WPF.BindableCharting.SeriesXY.FreeformPointLineSeries).m_errorBarSettings.SetCurrentValue(ElvaRo.WPF.BindableCharting.Views.ViewXY.ErrorBarSettings.XColorProperty,
                                SeriesColor[i].CalculateGradient(ColorRD.White, GradientStrength).ToPlatColor());
                            (__lineSeries[i] as ElvaRo.WPF.BindableCharting.SeriesXY.FreeformPointLineSeries).m_errorBarSettings.SetCurrentValue(ElvaRo.WPF.BindableCharting.Views.ViewXY.ErrorBarSettings.YColorProperty,
                                SeriesColor[i].CalculateGradient(ColorRD.White, GradientStrength).ToPlatColor());
                            for (int i2 = 0; i2 < __lineSeries[i].m_listSeriesEventMarkers.Count; i2++)
                            {

                                // Each event marker symbol takes the blended point colour as its
                                // fill with alpha 180, and the same blend without the added alpha
                                // as its border.
                                __lineSeries[i].m_listSeriesEventMarkers[i2].m_symbol.SetCurrentValue(PointShapeStyleBase<SeriesMarkerPointShape>.Color1Property, AddAlpha(SeriesColor[i].CalculateGradient(ColorToGradient, GradientStrength), 180));
                                __lineSeries[i].m_listSeriesEventMarkers[i2].m_symbol.SetCurrentValue(PointShapeStyleBase<SeriesMarkerPointShape>.BorderColorProperty, SeriesColor[i].CalculateGradient(ColorToGradient, GradientStrength).ToPlatColor());
                            }
                        }
                    }

                    // Only persistent layers of the intensity type get a palette. Other layer
                    // types in the list are left unchanged.
                    IList<ElvaRo.WPF.BindableCharting.Views.ViewXY.PersistentSeriesRenderingLayerBase> __persistenLayers = viewXY.m_listPersistentRenderingLayers;
                    for (int i = 0; i < __persistenLayers.Count; i++)
                    {
                        if (__persistenLayers[i] is ElvaRo.WPF.BindableCharting.Views.ViewXY.PersistentSeriesRenderingIntensityLayer)
                        {
                            ValueRangePalette __palette = new ValueRangePalette();
                            __palette.m_listSteps.Clear();
                            __palette.m_dMinValue = CDTheme.CustomPalette.m_dMinValue;
                            for (int j = 0; j < CDTheme.CustomPalette.m_listSteps.Count; j++)
                            {
                                __palette.m_listSteps.Add(GetStep(CDTheme.CustomPalette.m_listSteps[j]));
                            }
                            (__persistenLayers[i] as ElvaRo.WPF.BindableCharting.Views.ViewXY.PersistentSeriesRenderingIntensityLayer).SetCurrentValue(ElvaRo.WPF.BindableCharting.Views.ViewXY.PersistentSeriesRenderingIntensityLayer.ValueRangePaletteProperty, __palette);
                        }
                    }



                    // Polygon series use the series colour for the fill and its blend towards
                    // ColorToGradient for the gradient. Both get the theme AlphaLevel through
                    // AddAlpha.
                    IList<ElvaRo.WPF.BindableCharting.SeriesXY.PolygonSeries> __polygonSeries = viewXY.m_listPolygonSeries;

                    if (CDTheme.customPaletteStepsActivated)
                    {
                        SeriesColor = seriesColorsCustom(CDTheme, __polygonSeries.Count).ToArray();
                    }
                    else
                    {
                        SeriesColor = SeriesColors(CDTheme, __polygonSeries.Count, LegendFillGradientColor).ToArray();
                    }
                    for (int i = 0; i < __polygonSeries.Count; i++)
                    {
                        __polygonSeries[i].m_fill.SetCurrentValue(Fill.GradientColorProperty, AddAlpha(SeriesColor[i].CalculateGradient(ColorToGradient,GradientStrength), AlphaLevel));
                        __polygonSeries[i].m_fill.SetCurrentValue(Fill.ColorProperty, AddAlpha(SeriesColor[i], AlphaLevel));
                    }


                    // Sample data block, digital line, lite freeform and lite line series are all
                    // coloured through BlockSeriesBase.ColorProperty with the plain series colour.
                    // Each group uses a freshly sized colour array, so the first item of every
                    // group is coloured from entry 0.
                    IList<ElvaRo.WPF.BindableCharting.SeriesXY.SampleDataBlockSeries> __sampleBlockSeries = viewXY.m_listSampleDataBlockSeries;
                    if (CDTheme.customPaletteStepsActivated)
                    {
                        SeriesColor = seriesColorsCustom(CDTheme, __sampleBlockSeries.Count).ToArray();
                    }
                    else
                    {
                        SeriesColor = SeriesColors(CDTheme, __sampleBlockSeries.Count, LegendFillGradientColor).ToArray();
                    }
                    for (int i = 0; i < __sampleBlockSeries.Count; i++)
                    {
                        __sampleBlockSeries[i].SetCurrentValue(ElvaRo.WPF.BindableCharting.SeriesXY.BlockSeriesBase.ColorProperty, SeriesColor[i].ToPlatColor());
                    }

                    // Line collections get only a line colour: the plain series colour for their
                    // index.
                    IList<ElvaRo.WPF.BindableCharting.SeriesXY.LineCollection> __lineCollectionSeries = viewXY.GetAllLineCollectionSeries();

                    if (CDTheme.customPaletteStepsActivated)
                    {
                        SeriesColor = seriesColorsCustom(CDTheme, __lineCollectionSeries.Count).ToArray();
                    }
                    else
                    {
                        SeriesColor = SeriesColors(CDTheme, __lineCollectionSeries.Count, LegendFillGradientColor).ToArray();
                    }
                    for (int i = 0; i < __lineCollectionSeries.Count; i++)
                    {
                        __lineCollectionSeries[i].m_lineStyle.SetCurrentValue(LineStyle.ColorProperty, SeriesColor[i].ToPlatColor());
                    }

                    IList<ElvaRo.WPF.BindableCharting.SeriesXY.DigitalLineSeries> __digitalSeries = viewXY.m_listDigitalLineSeries;
                    if (CDTheme.customPaletteStepsActivated)
                    {
                        SeriesColor = seriesColorsCustom(CDTheme, __digitalSeries.Count).ToArray();
                    }
                    else
                    {
                        SeriesColor = SeriesColors(CDTheme, __digitalSeries.Count, LegendFillGradientColor).ToArray();
                    }
                    for (int i = 0; i < __digitalSeries.Count; i++)
                    {
                        __digitalSeries[i].SetCurrentValue(ElvaRo.WPF.BindableCharting.SeriesXY.BlockSeriesBase.ColorProperty, SeriesColor[i].ToPlatColor());
                    }

                    IList<ElvaRo.WPF.BindableCharting.SeriesXY.LiteFreeformLineSeries> __literFreeFormSeries = viewXY.m_listLiteFreeformLineSeries;
                    if (CDTheme.customPaletteStepsActivated)
                    {
                        SeriesColor = seriesColorsCustom(CDTheme, __literFreeFormSeries.Count).ToArray();
                    }
                    else
                    {
                        SeriesColor = SeriesColors(CDTheme, __literFreeFormSeries.Count, LegendFillGradientColor).ToArray();
                    }
                    for (int i = 0; i < __literFreeFormSeries.Count; i++)
                    {
                        __literFreeFormSeries[i].SetCurrentValue(ElvaRo.WPF.BindableCharting.SeriesXY.BlockSeriesBase.ColorProperty, SeriesColor[i].ToPlatColor());
                    }

                    IList<ElvaRo.WPF.BindableCharting.SeriesXY.LiteLineSeries> __literSeries = viewXY.m_listLiteLineSeries;
                    if (CDTheme.customPaletteStepsActivated)
                    {
                        SeriesColor = seriesColorsCustom(CDTheme, __literSeries.Count).ToArray();
                    }
                    else
                    {
                        SeriesColor = SeriesColors(CDTheme, __literSeries.Count, LegendFillGradientColor).ToArray();
                    }
                    for (int i = 0; i < __literSeries.Count; i++)
                    {
                        __literSeries[i].SetCurrentValue(ElvaRo.WPF.BindableCharting.SeriesXY.BlockSeriesBase.ColorProperty, SeriesColor[i].ToPlatColor());
                    }

                    // The bar series list is captured here, but it is only coloured later, after
                    // bands and high-low series, inside the null check on m_listBarSeries.
                    IList<ElvaRo.WPF.BindableCharting.SeriesXY.BarSeries> __barSeries = viewXY.m_listBarSeries;

                    // Bands are coloured from an array sized to the band count. Only
                    // Fill.ColorProperty is set, to the colour blended towards ColorToGradient.
                    // The band's gradient colour is left as it was.
                    ElvaRo.WPF.BindableCharting.Views.ViewXY.BandCollection __bandCollection = viewXY.Bands;
                    if (CDTheme.customPaletteStepsActivated)
                    {
                        SeriesColor = seriesColorsCustom(CDTheme, __bandCollection.Count).ToArray();
                    }
                    else
                    {
                        SeriesColor = SeriesColors(CDTheme, __bandCollection.Count, LegendFillGradientColor).ToArray();
                    }
                    for (int i = 0; i < __bandCollection.Count; i++)
                    {
                        __bandCollection[i].m_fill.SetCurrentValue(Fill.ColorProperty, SeriesColor[i].CalculateGradient(ColorToGradient,GradientStrength).ToPlatColor());
                    }

                    // High-low series each get their own palette copy. The two type checks below
                    // are separate ifs, not an else-if chain. AreaSeries get a high point colour
                    // blended towards white. HighLowSeries also get a reversed fill and a low line
                    // through AddAlphaAndInvertRD.
                    IList<ElvaRo.WPF.BindableCharting.SeriesXY.HighLowSeriesBase> __highLowSeries = viewXY.GetAllHighLowSeries();
                    if (CDTheme.customPaletteStepsActivated)
                    {
                        SeriesColor = seriesColorsCustom(CDTheme, __highLowSeries.Count).ToArray();
                    }
                    else
                    {
                        SeriesColor = SeriesColors(CDTheme, __highLowSeries.Count, LegendFillGradientColor).ToArray();
                    }
                    for (int i = 0; i < __highLowSeries.Count; i++)
                    {
                        ValueRangePalette __palette = new ValueRangePalette();
                        __palette.m_listSteps.Clear();
                        __palette.m_dMinValue = CDTheme.CustomPalette.m_dMinValue;
                        for (int j = 0; j < CDTheme.CustomPalette.m_listSteps.Count; j++)
                        {
                            __palette.m_listSteps.Add(GetStep(CDTheme.CustomPalette.m_listSteps[j]));
                        }


                        if (__highLowSeries[i] is ElvaRo.WPF.BindableCharting.SeriesXY.AreaSeries)
                        {
                            (__highLowSeries[i] as ElvaRo.WPF.BindableCharting.SeriesXY.AreaSeries).m_pointStyleHigh.SetCurrentValue(PointShapeStyleBase<Shape>.Color1Property, SeriesColor[i].CalculateGradient(ColorRD.White, GradientStrength).ToPlatColor());
                        }
                        if (__highLowSeries[i] is ElvaRo.WPF.BindableCharting.SeriesXY.HighLowSeries)
                        {
                            // The reversed fill uses the same black-blend and white-blend pair as
                            // the normal fill further down, passed through AddAlphaAndInvertRD
                            // with AlphaLevel instead of AddAlphaRD. The low line uses the plain
                            // series colour through the same helper.
                            __highLowSeries[i].m_fillReverse.SetCurrentValue(Fill.ColorProperty, AddAlphaAndInvertRD(SeriesColor[i].CalculateGradient(ColorRD.Black, GradientStrength), AlphaLevel).ToPlatColor());
                            __highLowSeries[i].m_fillReverse.SetCurrentValue(Fill.GradientColorProperty, AddAlphaAndInvertRD(SeriesColor[i].CalculateGradient(ColorRD.White, GradientStrength), AlphaLevel).ToPlatColor());
                            __highLowSeries[i].m_lineStyleLow.SetCurrentValue(LineStyle.ColorProperty, AddAlphaAndInvertRD(SeriesColor[i], AlphaLevel).ToPlatColor());
                        }


                        // Every high-low series then receives its palette, the plain series colour
                        // for its line, and a fill that runs from the colour blended towards black
                        // to the colour blended towards white, both at AlphaLevel.
                        __highLowSeries[i].SetCurrentValue(ElvaRo.WPF.BindableCharting.SeriesXY.PointLineSeriesBase.ValueRangePaletteProperty, __palette);
                        __highLowSeries[i].m_lineStyle.SetCurrentValue(LineStyle.ColorProperty, SeriesColor[i].ToPlatColor());
                        __highLowSeries[i].m_fill.SetCurrentValue(Fill.ColorProperty, AddAlphaRD(SeriesColor[i].CalculateGradient(ColorRD.Black, GradientStrength), AlphaLevel).ToPlatColor());
                        __highLowSeries[i].m_fill.SetCurrentValue(Fill.GradientColorProperty, AddAlphaRD(SeriesColor[i].CalculateGradient(ColorRD.White, GradientStrength), AlphaLevel).ToPlatColor());


                    }

                    //BarSeries
                    if (viewXY.m_listBarSeries != null)
                    {
                        // Bar fills use the same black-blend and white-blend pair as high-low
                        // fills, but without AlphaLevel.
                        if (CDTheme.customPaletteStepsActivated)
                        {
                            SeriesColor = seriesColorsCustom(CDTheme, __barSeries.Count).ToArray();
                        }
                        else
                        {
                            SeriesColor = SeriesColors(CDTheme, __barSeries.Count, LegendFillGradientColor).ToArray();
                        }
                        for (int i = 0; i < __barSeries.Count; i++)
                        {
                            __barSeries[i].m_fill.SetCurrentValue(Fill.ColorProperty, SeriesColor[i].CalculateGradient(ColorRD.Black, GradientStrength).ToPlatColor());
                            __barSeries[i].m_fill.SetCurrentValue(Fill.GradientColorProperty, SeriesColor[i].CalculateGradient(ColorRD.White, GradientStrength).ToPlatColor());
                        }
                    }
                    //ConstantLine
                    if (viewXY.m_listConstantLineSeries != null)
                    {
                        // Constant lines get the series colour blended towards black by
                        // GradientStrength, from an array sized to the constant line count.
                        if (CDTheme.customPaletteStepsActivated)
                        {
                            SeriesColor = seriesColorsCustom(CDTheme, viewXY.m_listConstantLineSeries.Count).ToArray();
                        }
                        else
                        {
                            SeriesColor = SeriesColors(CDTheme, viewXY.m_listConstantLineSeries.Count, LegendFillGradientColor).ToArray();
                        }
                        for (int i = 0; i < viewXY.m_listConstantLineSeries.Count; i++)
                        {
                            viewXY.m_listConstantLineSeries[i].m_lineStyle.SetCurrentValue(LineStyle.ColorProperty, SeriesColor[i].CalculateGradient(ColorRD.Black, GradientStrength).ToPlatColor());
                        }
                    }
                    //Cursors
                    if (viewXY.m_listCursors != null)
                    {
                        // Cursors always use CursorColors, whatever customPaletteStepsActivated
                        // says, and get the plain colour for their index.
                        SeriesColor = CursorColors(CDTheme, viewXY.m_listCursors.Count).ToArray();
                        for (int i = 0; i < viewXY.m_listCursors.Count; i++)
                        {
                            viewXY.m_listCursors[i].m_lineStyle.SetCurrentValue(LineStyle.ColorProperty, SeriesColor[i].ToPlatColor());
                        }
                    }


                    //SeriesEventMarkers
                    if (viewXY.m_listChartEventMarkers != null)
                    {

                        // With MultiColorSeries on, chart event markers take colours from
                        // CursorColors, not from the series palettes. With it off, every marker
                        // gets the theme's MarkerSingleColor.
                        if (CDTheme.MultiColorSeries)
                        {
                            SeriesColor = CursorColors(CDTheme,viewXY.m_listChartEventMarkers.Count).ToArray();
                            for (int i = 0; i < viewXY.m_listChartEventMarkers.Count; i++)
                            {
                                viewXY.m_listChartEventMarkers[i].m_symbol.SetCurrentValue(PointShapeStyleBase<Shape>.Color1Property, SeriesColor[i].ToPlatColor());
                            }
                        }
                        else
                        {
                            for (int i = 0; i < viewXY.m_listChartEventMarkers.Count; i++)
                            {
                                viewXY.m_listChartEventMarkers[i].m_symbol.SetCurrentValue(PointShapeStyleBase<Shape>.Color1Property, MarkerSingleColor.ToPlatColor());
                            }
                        }
                    }

                    //legendboxes
                    if (viewXY.m_listLegendBoxes != null)
                    {
                        // Null entries in the legend box list are skipped. XY legend boxes use
                        // LegendLabelColor for series titles, so ForceLabelsWhite changes them.
                        // The polar and Smith legend boxes use ValueLabelColor for series titles
                        // instead.
                        for (int i = 0; i < viewXY.m_listLegendBoxes.Count; i ++)
                        {
                            if (viewXY.m_listLegendBoxes[i] != null)
                            {
                                viewXY.m_listLegendBoxes[i].m_fill.SetCurrentValue(Fill.ColorProperty, LegendBoxBackgroundColor.ToPlatColor());
                                viewXY.m_listLegendBoxes[i].m_fill.SetCurrentValue(Fill.GradientColorProperty, LegendBoxBackgroundGradientColor.ToPlatColor());
                                viewXY.m_listLegendBoxes[i].SetCurrentValue(ElvaRo.WPF.BindableCharting.Views.LegendBoxBase.BorderColorProperty, LegendBoxBorderColor2.ToPlatColor());
                                viewXY.m_listLegendBoxes[i].SetCurrentValue(ElvaRo.WPF.BindableCharting.Views.ViewXY.LegendBoxXY.CategoryColorProperty, LegendBoxCategoryColor.ToPlatColor());
                                viewXY.m_listLegendBoxes[i].SetCurrentValue(ElvaRo.WPF.BindableCharting.Views.LegendBoxBase.SeriesTitleColorProperty, LegendLabelColor.ToPlatColor());
                                viewXY.m_listLegendBoxes[i].SetCurrentValue(ElvaRo.WPF.BindableCharting.Views.LegendBoxBase.CheckBoxColorProperty, CheckBoxColor.ToPlatColor());
                                viewXY.m_listLegendBoxes[i].SetCurrentValue(ElvaRo.WPF.BindableCharting.Views.LegendBoxBase.CheckMarkColorProperty, CheckMarkColor.ToPlatColor());
                                viewXY.m_listLegendBoxes[i].SetCurrentValue(ElvaRo.WPF.BindableCharting.Views.LegendBoxBase.ValueLabelColorProperty, ValueLabelColor.ToPlatColor());
                                viewXY.m_listLegendBoxes[i].SetCurrentValue(ElvaRo.WPF.BindableCharting.Views.LegendBoxBase.UnitsColorProperty, LegendBoxUnitColor.ToPlatColor());
                                viewXY.m_listLegendBoxes[i].m_shadow.SetCurrentValue(Shadow.ColorProperty, LegendBoxShadowColor.ToPlatColor());
                            }

                        }

                    }
                }
                // The result table's text colour comes straight from the theme. It is set only
                // when both the data cursor and its result table exist.
                if (viewXY.m_dataCursor != null && viewXY.m_dataCursor.m_results != null)
                {
                    viewXY.m_dataCursor.m_results.SetTextColor(CDTheme.DataCursorResultTableTextColor);
                }
            }





            // The 3D view has no graph fill or zoom options. Its section recolours axes, walls,
            // series, polygons, rectangles, annotations and the single 3D legend box.
            if (this.m_view3D != null)
            {
                ElvaRo.WPF.BindableCharting.Views.View3D.View3D view3D = this.m_view3D;

                IList<ElvaRo.WPF.BindableCharting.Axes.Axis3DBase> axes = view3D.GetAxes();

                if (CDTheme.customPaletteStepsActivated)
                {
                    SeriesColor = seriesColorsCustom(CDTheme, axes.Count).ToArray();
                }
                else
                {
                    SeriesColor = SeriesColors(CDTheme, axes.Count, LegendFillGradientColor).ToArray();
                }
                for (int i = 0; i < axes.Count; i++)
                {
                    ColorRD __axisColor = AxisColor2;
                    ColorRD labelsColor = AxisLabelColor2;
                    ColorRD gridcolor = AxisColor2;
                    if (CDTheme.MultiColorAxis)
                    {
                        __axisColor = SeriesColor[i].CalculateGradient(AxisColor, 50);
                        if (!CDTheme.ForceLabelsWhite)
                            labelsColor = __axisColor;
                        gridcolor = labelsColor.CalculateGradient(__axisColor, 50);
                    }

                    // 3D axes use the same colour derivation and alpha chain as the XY axes. Their
                    // drag nib is reached through m_axisDragNib and set with
                    // AxisDragNib3D.ColorProperty.
                    axes[i].m_majorTickStyle.SetCurrentValue(ElvaRo.WPF.BindableCharting.Axes.AxisTickStyle.ColorProperty, (AddAlphaRD(gridcolor, GridMajorAlpha)).ToPlatColor());
                    axes[i].m_minorTickStyle.SetCurrentValue(ElvaRo.WPF.BindableCharting.Axes.AxisTickStyle.ColorProperty, (AddAlphaRD(gridcolor, GridMinorAlpha)).ToPlatColor());
                    axes[i].SetCurrentValue(ElvaRo.WPF.BindableCharting.Axes.AxisBase.AxisColorProperty, __axisColor.ToPlatColor());
                    axes[i].m_title.SetCurrentValue(ElvaRo.WPF.BindableCharting.Titles.TitleBase.ColorProperty, __axisColor.ToPlatColor());
                    axes[i].m_axisDragNib.SetCurrentValue(ElvaRo.WPF.BindableCharting.Axes.AxisDragNib3D.ColorProperty, (__axisColor.CalculateGradient(ColorRD.White, 30)).ToPlatColor());

                    axes[i].SetCurrentValue(ElvaRo.WPF.BindableCharting.Axes.AxisBase.LabelsColorProperty, labelsColor.ToPlatColor());
                    axes[i].m_majorGrid.SetCurrentValue(GridOptions.ColorProperty, (AddAlphaRD(gridcolor, GridOtherAlpha)).ToPlatColor());
                    axes[i].m_minorGrid.SetCurrentValue(GridOptions.ColorProperty, (AddAlphaRD(gridcolor, GridZeroAlpha)).ToPlatColor());


                }

                // The wall ambient, diffuse, emissive and specular colours and the two grid strip
                // colours come from the theme's View3DWallsColoring. The specular power passed in
                // is the current back wall material's own value, so the theme supplies no specular
                // power of its own.
                SetWallMaterials(view3D, CDTheme.View3DWallsColoring.Ambient, CDTheme.View3DWallsColoring.Diffuse, CDTheme.View3DWallsColoring.Emissive, CDTheme.View3DWallsColoring.Specular, view3D.m_wallBack.m_material.m_material.m_fSpecularPower,
                    CDTheme.View3DWallsColoring.GridStrip1, CDTheme.View3DWallsColoring.GridStrip2);

                IList<ElvaRo.WPF.BindableCharting.Series3D.SeriesBase3D> __3DSeries;


                __3DSeries = view3D.GetAll3DSeries();
                if (CDTheme.customPaletteStepsActivated)
                {
                    SeriesColor = seriesColorsCustom(CDTheme, __3DSeries.Count).ToArray();
                }
                else
                {
                    SeriesColor = SeriesColors(CDTheme, __3DSeries.Count, LegendFillGradientColor).ToArray();
                }
                int barSeriesCount = 0;
                int lineSeriescount = 0;

                for (int i = 0; i < __3DSeries.Count; i++)
                {
                    if (__3DSeries[i] is ElvaRo.WPF.BindableCharting.Series3D.BarSeries3D)
                    {
                        (__3DSeries[i] as ElvaRo.WPF.BindableCharting.Series3D.BarSeries3D).m_material.SetCurrentValue(ElvaRo.WPF.BindableCharting.Views.View3D.Material3D.DiffuseColorProperty, SeriesColor[barSeriesCount].ToPlatColor());
                        barSeriesCount++;
                    }
                    else if (__3DSeries[i] is ElvaRo.WPF.BindableCharting.Series3D.PointLineSeries3D)
                    {
                        ColorRD chartColor = ColorRD.White;
                        chartColor = SeriesColor[lineSeriescount].ToPlatColor();

                        (__3DSeries[i] as ElvaRo.WPF.BindableCharting.Series3D.PointLineSeries3D).m_lineStyle.SetCurrentValue(LineStyle3D.ColorProperty, chartColor.ToPlatColor());
                        (__3DSeries[i] as ElvaRo.WPF.BindableCharting.Series3D.PointLineSeries3D).m_material.SetCurrentValue(ElvaRo.WPF.BindableCharting.Views.View3D.Material3D.DiffuseColorProperty, chartColor.ToPlatColor());


                        lineSeriescount++;
                    }
                    else if (__3DSeries[i] is ElvaRo.WPF.BindableCharting.Series3D.SurfaceGridSeries3D)
                    {

                        // Surface grid, surface mesh and waterfall 3D series receive only a
                        // contour palette copied from the theme, set through
                        // SurfaceSeries3DBase.ContourPaletteProperty. Any other 3D series type
                        // matches no branch and keeps its colours.
                        ValueRangePalette __palette = new ValueRangePalette();
                        __palette.m_listSteps.Clear();
                        __palette.m_dMinValue = CDTheme.CustomPalette.m_dMinValue;
                        for (int j = 0; j < CDTheme.CustomPalette.m_listSteps.Count; j++)
                        {
                            __palette.m_listSteps.Add(GetStep(CDTheme.CustomPalette.m_listSteps[j]));
                        }



                        (__3DSeries[i] as ElvaRo.WPF.BindableCharting.Series3D.SurfaceGridSeries3D).SetCurrentValue(ElvaRo.WPF.BindableCharting.Series3D.SurfaceSeries3DBase.ContourPaletteProperty, __palette);


                    }
                    else if (__3DSeries[i] is ElvaRo.WPF.BindableCharting.Series3D.SurfaceMeshSeries3D)
                    {

                        ValueRangePalette __palette = new ValueRangePalette();
                        __palette.m_listSteps.Clear();
                        __palette.m_dMinValue = CDTheme.CustomPalette.m_dMinValue;
                        for (int j = 0; j < CDTheme.CustomPalette.m_listSteps.Count; j++)
                        {
                            __palette.m_listSteps.Add(GetStep(CDTheme.CustomPalette.m_listSteps[j]));
                        }


                        (__3DSeries[i] as ElvaRo.WPF.BindableCharting.Series3D.SurfaceMeshSeries3D).SetCurrentValue(ElvaRo.WPF.BindableCharting.Series3D.SurfaceSeries3DBase.ContourPaletteProperty, __palette);


                    }
                    else if (__3DSeries[i] is ElvaRo.WPF.BindableCharting.Series3D.WaterfallSeries3D)
                    {
                        ValueRangePalette __palette = new ValueRangePalette();
                        __palette.m_listSteps.Clear();
                        __palette.m_dMinValue = CDTheme.CustomPalette.m_dMinValue;
                        for (int j = 0; j < CDTheme.CustomPalette.m_listSteps.Count; j++)
                        {
                            __palette.m_listSteps.Add(GetStep(CDTheme.CustomPalette.m_listSteps[j]));
                        }

                        (__3DSeries[i] as ElvaRo.WPF.BindableCharting.Series3D.WaterfallSeries3D).SetCurrentValue(ElvaRo.WPF.BindableCharting.Series3D.SurfaceSeries3DBase.ContourPaletteProperty, __palette);

                    }
                }







                // 3D polygons take the series colour at AlphaLevel as their material's diffuse
                // colour, from an array sized to the polygon count.
                ElvaRo.WPF.BindableCharting.Views.View3D.Polygon3DCollection polygons;
                polygons = view3D.Polygons;

                if (CDTheme.customPaletteStepsActivated)
                {
                    SeriesColor = seriesColorsCustom(CDTheme, polygons.Count).ToArray();
                }
                else
                {
                    SeriesColor = SeriesColors(CDTheme, polygons.Count, LegendFillGradientColor).ToArray();
                }
                for (int i = 0; i < polygons.Count; i++)
                {

                    polygons[i].m_material.SetCurrentValue(ElvaRo.WPF.BindableCharting.Views.View3D.Material3D.DiffuseColorProperty, AddAlpha(SeriesColor[i], AlphaLevel).ToCurrentPlat());

                }

                // 3D rectangles are coloured through their fill's material, again with the series
                // colour at AlphaLevel and an array sized to the rectangle count.
                ElvaRo.WPF.BindableCharting.Views.View3D.Rectangle3DCollection rectangles;
                rectangles = view3D.Rectangles;

                if (CDTheme.customPaletteStepsActivated)
                {
                    SeriesColor = seriesColorsCustom(CDTheme, rectangles.Count).ToArray();
                }
                else
                {
                    SeriesColor = SeriesColors(CDTheme, rectangles.Count, LegendFillGradientColor).ToArray();
                }
                for (int i = 0; i < rectangles.Count; i++)
                {

                    rectangles[i].m_rectangleFill.m_material.SetCurrentValue(ElvaRo.WPF.BindableCharting.Views.View3D.Material3D.DiffuseColorProperty, AddAlpha(SeriesColor[i], AlphaLevel).ToCurrentPlat());

                }

                // 3D annotations receive the same five shared annotation colours as the XY ones.
                ElvaRo.WPF.BindableCharting.Views.View3D.Annotation3DCollection annotations = view3D.m_listAnnotations;
                for (int i = 0; i < annotations.Count; i++)
                {

                    annotations[i].m_lineStyleBorder.SetCurrentValue(LineStyle.ColorProperty, AnnotationBorderColor.ToPlatColor());

                    annotations[i].m_lineStyleArrow.SetCurrentValue(LineStyle.ColorProperty, AnnotationArrowColor.ToPlatColor());

                    annotations[i].m_fill.SetCurrentValue(Fill.ColorProperty, AnnotationFillColor.ToPlatColor());
                    annotations[i].m_fill.SetCurrentValue(Fill.GradientColorProperty, AnnotationFillGradientColor.ToPlatColor());

                    annotations[i].m_textStyle.SetCurrentValue(ElvaRo.WPF.BindableCharting.Annotations.AnnotationTextStyle.ColorProperty, AnnotationTextColor.ToPlatColor());

                }








                {

                    // The 3D view has one legend box, coloured with the shared legend colours. Its
                    // series titles use LegendLabelColor, as in the XY view.
                    view3D.m_legendBox3D.m_fill.SetCurrentValue(Fill.ColorProperty, LegendBoxBackgroundColor.ToPlatColor());
                    view3D.m_legendBox3D.m_fill.SetCurrentValue(Fill.GradientColorProperty, LegendBoxBackgroundGradientColor.ToPlatColor());
                    view3D.m_legendBox3D.SetCurrentValue(ElvaRo.WPF.BindableCharting.Views.LegendBoxBase.BorderColorProperty, LegendBoxBorderColor2.ToPlatColor());
                    view3D.m_legendBox3D.SetCurrentValue(ElvaRo.WPF.BindableCharting.Views.View3D.LegendBox3D.CategoryColorProperty, LegendBoxCategoryColor.ToPlatColor());
                    view3D.m_legendBox3D.SetCurrentValue(ElvaRo.WPF.BindableCharting.Views.LegendBoxBase.SeriesTitleColorProperty, LegendLabelColor.ToPlatColor());
                    view3D.m_legendBox3D.SetCurrentValue(ElvaRo.WPF.BindableCharting.Views.LegendBoxBase.CheckBoxColorProperty, CheckBoxColor.ToPlatColor());
                    view3D.m_legendBox3D.SetCurrentValue(ElvaRo.WPF.BindableCharting.Views.LegendBoxBase.CheckMarkColorProperty, CheckMarkColor.ToPlatColor());
                    view3D.m_legendBox3D.m_shadow.SetCurrentValue(Shadow.ColorProperty, LegendBoxShadowColor.ToPlatColor());
                    view3D.m_legendBox3D.SetCurrentValue(ElvaRo.WPF.BindableCharting.Views.LegendBoxBase.ValueLabelColorProperty, ValueLabelColor.ToPlatColor());
                    view3D.m_legendBox3D.SetCurrentValue(ElvaRo.WPF.BindableCharting.Views.LegendBoxBase.UnitsColorProperty, LegendBoxUnitColor.ToPlatColor());
                }
            }

            // The polar section recolours the graph fill, zoom rectangles, area and line series,
            // event markers, sectors, annotations, axes and the legend box.
            if (this.m_viewPolar != null)
            {
                ElvaRo.WPF.BindableCharting.Views.ViewPolar.ViewPolar viewPolar = this.m_viewPolar;

                if (viewPolar.m_fillGraph != null)
                {
                    viewPolar.m_fillGraph.SetCurrentValue(Fill.ColorProperty, GraphBackGroundColor.ToPlatColor());
                    viewPolar.m_fillGraph.SetCurrentValue(Fill.GradientColorProperty, GraphBackGroundGradientColor.ToPlatColor());
                }

                // GetZoomPanOptions is called once for the null check and again for each of the
                // four assignments.
                if (viewPolar.GetZoomPanOptions() != null)
                {

                    viewPolar.GetZoomPanOptions().m_zoomRectLine.SetCurrentValue(LineStyle.ColorProperty, ZoomRectBorderColor.ToPlatColor());
                    viewPolar.GetZoomPanOptions().m_zoomOutRectLine.SetCurrentValue(LineStyle.ColorProperty, ZoomOutRectBorderColor.ToPlatColor());
                    viewPolar.GetZoomPanOptions().m_zoomRectFill.SetCurrentValue(Fill.ColorProperty, ZoomRectFillColor.ToPlatColor());
                    viewPolar.GetZoomPanOptions().m_zoomOutRectFill.SetCurrentValue(Fill.ColorProperty, ZoomOutRectFillColor.ToPlatColor());
                }




                ElvaRo.WPF.BindableCharting.Views.ViewPolar.AreaSeriesPolarCollection areaSeriesPolar = viewPolar.m_listAreaSeriesPolar;
                ElvaRo.WPF.BindableCharting.Views.ViewPolar.PointLineSeriesPolarCollection polarLineSeries = viewPolar.m_listPolarLineSeries;


                if (CDTheme.customPaletteStepsActivated)
                {
                    SeriesColor = seriesColorsCustom(CDTheme, areaSeriesPolar.Count).ToArray();
                }
                else
                {
                    SeriesColor = SeriesColors(CDTheme, areaSeriesPolar.Count, LegendFillGradientColor).ToArray();
                }
                // Polar area series get a fill colour at AlphaLevel and a line colour blended
                // towards white by GradientStrength.
                for (int i = 0; i < areaSeriesPolar.Count; i++)
                {
                    ValueRangePalette __palette = new ValueRangePalette();
                    __palette.m_listSteps.Clear();
                    __palette.m_dMinValue = CDTheme.CustomPalette.m_dMinValue;
                    for (int j = 0; j < CDTheme.CustomPalette.m_listSteps.Count; j++)
                    {
                        __palette.m_listSteps.Add(GetStep(CDTheme.CustomPalette.m_listSteps[j]));
                    }


                    areaSeriesPolar[i].SetCurrentValue(ElvaRo.WPF.BindableCharting.SeriesPolar.AreaSeriesPolar.FillColorProperty, (AddAlpha(SeriesColor[i], AlphaLevel)).ToCurrentPlat());
                    areaSeriesPolar[i].m_lineStyle.SetCurrentValue(LineStyle.ColorProperty, SeriesColor[i].CalculateGradient(ColorRD.White, GradientStrength).ToPlatColor());

                }

                int count = areaSeriesPolar.Count;

                if (CDTheme.customPaletteStepsActivated)
                {
                    SeriesColor = seriesColorsCustom(CDTheme, polarLineSeries.Count).ToArray();
                }
                else
                {
                    SeriesColor = SeriesColors(CDTheme, polarLineSeries.Count, LegendFillGradientColor).ToArray();
                }

                // Each polar line series gets the plain colour for its line, the white blend for
                // its points and its own palette copy. The palette is assigned through the
                // ValueRangePalette property setter rather than SetCurrentValue.
                for (int i = 0; i < polarLineSeries.Count; i++)
                {

                    polarLineSeries[i].m_lineStyle.SetCurrentValue(LineStyle.ColorProperty, SeriesColor[i].ToPlatColor());
                    polarLineSeries[i].m_pointStyle.SetCurrentValue(PointShapeStyleBase<Shape>.Color1Property, SeriesColor[i].CalculateGradient(ColorRD.White, GradientStrength).ToPlatColor());
                    ValueRangePalette __palette = new ValueRangePalette();
                    __palette.m_listSteps.Clear();
                    __palette.m_dMinValue = CDTheme.CustomPalette.MinValue;
                    for (int j = 0; j < CDTheme.CustomPalette.Steps.Count; j++)
                    {
                        __palette.m_listSteps.Add(GetStep(CDTheme.CustomPalette.m_listSteps[j]));
                    }
                    polarLineSeries[i].ValueRangePalette = __palette;

                }

                // The colour array is computed for every polar event marker, but it is only used
                // when MultiColorSeries is on. Otherwise each marker gets MarkerSingleColor.
                ElvaRo.WPF.BindableCharting.Views.ViewPolar.PolarEventMarkerCollection polarEventMarkers = viewPolar.m_listEventMarkers;
                if (CDTheme.customPaletteStepsActivated)
                {
                    SeriesColor = seriesColorsCustom(CDTheme, polarEventMarkers.Count).ToArray();
                }
                else
                {
                    SeriesColor = SeriesColors(CDTheme, polarEventMarkers.Count, LegendFillGradientColor).ToArray();
                }

                for (int i = 0; i < polarEventMarkers.Count; i++)
                {
                    if (CDTheme.MultiColorSeries)
                    {
                        polarEventMarkers[i].m_symbol.SetCurrentValue(PointShapeStyleBase<Shape>.Color1Property, SeriesColor[i].ToPlatColor());
                    }
                    else
                    {
                        polarEventMarkers[i].m_symbol.SetCurrentValue(PointShapeStyleBase<Shape>.Color1Property, MarkerSingleColor.ToPlatColor());
                    }

                }

                // Polar sectors take the series colour at AlphaLevel with MultiColorSeries on, and
                // the theme's single sector colour at AlphaLevel with it off.
                ElvaRo.WPF.BindableCharting.Views.ViewPolar.SectorCollection polarSectors = viewPolar.m_listSectors;
                if (CDTheme.customPaletteStepsActivated)
                {
                    SeriesColor = seriesColorsCustom(CDTheme, polarSectors.Count).ToArray();
                }
                else
                {
                    SeriesColor = SeriesColors(CDTheme, polarSectors.Count, LegendFillGradientColor).ToArray();
                }

                for (int i = 0; i < polarSectors.Count; i++)
                {
                    if (CDTheme.MultiColorSeries)
                    {
                        polarSectors[i].m_fill.SetCurrentValue(Fill.ColorProperty, AddAlpha(SeriesColor[i], AlphaLevel));

                    }
                    else
                    {

                        polarSectors[i].m_fill.SetCurrentValue(Fill.ColorProperty, AddAlpha(Sector3DColor, AlphaLevel));
                    }
                }

                // Polar annotations receive the same five shared annotation colours as those of
                // the other views.
                for (int i = 0; i < viewPolar.m_listAnnotations.Count; i++)
                {

                    viewPolar.m_listAnnotations[i].m_lineStyleBorder.SetCurrentValue(LineStyle.ColorProperty, AnnotationBorderColor.ToPlatColor());

                    viewPolar.m_listAnnotations[i].m_lineStyleArrow.SetCurrentValue(LineStyle.ColorProperty, AnnotationArrowColor.ToPlatColor());

                    viewPolar.m_listAnnotations[i].m_fill.SetCurrentValue(Fill.ColorProperty, AnnotationFillColor.ToPlatColor());
                    viewPolar.m_listAnnotations[i].m_fill.SetCurrentValue(Fill.GradientColorProperty, AnnotationFillGradientColor.ToPlatColor());

                    viewPolar.m_listAnnotations[i].m_textStyle.SetCurrentValue(ElvaRo.WPF.BindableCharting.Annotations.AnnotationTextStyle.ColorProperty, AnnotationTextColor.ToPlatColor());

                }

                // The axis loop below is bounded by SeriesColor.Length rather than Axes.Count. It
                // therefore relies on the returned array having exactly one entry per polar axis.
                if (CDTheme.customPaletteStepsActivated)
                {
                    SeriesColor = seriesColorsCustom(CDTheme, viewPolar.Axes.Count).ToArray();
                }
                else
                {
                    SeriesColor = SeriesColors(CDTheme, viewPolar.Axes.Count, LegendFillGradientColor).ToArray();
                }
                for (int i = 0; i < SeriesColor.Length; i++)
                {
                    ColorRD __axisColor = AxisColor2;
                    ColorRD labelsColor = AxisLabelColor2;
                    ColorRD gridcolor = AxisColor2;
                    if (CDTheme.MultiColorAxis)
                    {
                        __axisColor = SeriesColor[i].CalculateGradient(AxisColor, 50);
                        if (!CDTheme.ForceLabelsWhite)
                            labelsColor = __axisColor;
                        gridcolor = labelsColor.CalculateGradient(__axisColor, 50);
                    }

                    // Polar axes are set through AxisRoundBase properties. The angular grid
                    // options get the label colour and gridcolor at alpha 80. The major and minor
                    // grids each get the label colour and a grid colour at alphas 80 and 40.
                    // Units, title and axis line follow the axis colour, and the scale nib is the
                    // axis colour blended towards white by 30.
                    viewPolar.Axes[i].SetCurrentValue(ElvaRo.WPF.BindableCharting.Axes.AxisRoundBase.AxisColorProperty, __axisColor.ToPlatColor());
                    viewPolar.Axes[i].m_gridOptionsAngular.SetCurrentValue(GridOptionsRound.LabelsColorProperty, labelsColor.ToPlatColor());
                    viewPolar.Axes[i].m_gridOptionsAngular.SetCurrentValue(GridOptions.ColorProperty, AddAlphaRD(gridcolor, GridOtherAlpha).ToPlatColor());
                    viewPolar.Axes[i].m_title.SetCurrentValue(ElvaRo.WPF.BindableCharting.Titles.TitleBase.ColorProperty, __axisColor.ToPlatColor());
                    viewPolar.Axes[i].m_scaleNib.SetCurrentValue(ElvaRo.WPF.BindableCharting.Axes.AxisDragNib.ColorProperty, (__axisColor.CalculateGradient(ColorRD.White, 30)).ToPlatColor());
                    viewPolar.Axes[i].m_units.SetCurrentValue(ElvaRo.WPF.BindableCharting.Titles.TitleBase.ColorProperty, __axisColor.ToPlatColor());
                    viewPolar.Axes[i].m_majorTickStyle.SetCurrentValue(ElvaRo.WPF.BindableCharting.Axes.AxisTickStyle.ColorProperty, (AddAlphaRD(gridcolor, GridMajorAlpha)).ToPlatColor());
                    viewPolar.Axes[i].m_minorTickStyle.SetCurrentValue(ElvaRo.WPF.BindableCharting.Axes.AxisTickStyle.ColorProperty, (AddAlphaRD(gridcolor, GridMinorAlpha)).ToPlatColor());
                    viewPolar.Axes[i].m_majorGrid.SetCurrentValue(GridOptionsRound.LabelsColorProperty, labelsColor.ToPlatColor());
                    viewPolar.Axes[i].m_minorGrid.SetCurrentValue(GridOptionsRound.LabelsColorProperty, labelsColor.ToPlatColor());
                    viewPolar.Axes[i].m_majorGrid.SetCurrentValue(GridOptions.ColorProperty, (AddAlphaRD(gridcolor, GridOtherAlpha)).ToPlatColor());
                    viewPolar.Axes[i].m_minorGrid.SetCurrentValue(GridOptions.ColorProperty, (AddAlphaRD(gridcolor, GridZeroAlpha)).ToPlatColor());

                }

                {


                    // The polar legend box is optional. Its series titles use ValueLabelColor
                    // rather than LegendLabelColor.
                    if (viewPolar.m_legendBox != null)
                    {
                        viewPolar.m_legendBox.m_fill.SetCurrentValue(Fill.ColorProperty, LegendBoxBackgroundColor.ToPlatColor());
                        viewPolar.m_legendBox.m_fill.SetCurrentValue(Fill.GradientColorProperty, LegendBoxBackgroundGradientColor.ToPlatColor());
                        viewPolar.m_legendBox.SetCurrentValue(ElvaRo.WPF.BindableCharting.Views.LegendBoxBase.BorderColorProperty, LegendBoxBorderColor2.ToPlatColor());
                        viewPolar.m_legendBox.SetCurrentValue(ElvaRo.WPF.BindableCharting.Views.ViewPolar.LegendBoxPolar.CategoryColorProperty, LegendBoxCategoryColor.ToPlatColor());
                        viewPolar.m_legendBox.SetCurrentValue(ElvaRo.WPF.BindableCharting.Views.LegendBoxBase.SeriesTitleColorProperty, ValueLabelColor.ToPlatColor());
                        viewPolar.m_legendBox.SetCurrentValue(ElvaRo.WPF.BindableCharting.Views.LegendBoxBase.CheckBoxColorProperty, CheckBoxColor.ToPlatColor());
                        viewPolar.m_legendBox.SetCurrentValue(ElvaRo.WPF.BindableCharting.Views.LegendBoxBase.CheckMarkColorProperty, CheckMarkColor.ToPlatColor());
                        viewPolar.m_legendBox.m_shadow.SetCurrentValue(Shadow.ColorProperty, LegendBoxShadowColor.ToPlatColor());
                        viewPolar.m_legendBox.SetCurrentValue(ElvaRo.WPF.BindableCharting.Views.LegendBoxBase.ValueLabelColorProperty, ValueLabelColor.ToPlatColor());
                        viewPolar.m_legendBox.SetCurrentValue(ElvaRo.WPF.BindableCharting.Views.LegendBoxBase.UnitsColorProperty, LegendBoxUnitColor.ToPlatColor());
                    }
                }
            }

            // The Smith section recolours the graph fill, zoom rectangles, annotations, round
            // series, event markers, its single axis and the legend box.
            if (this.m_viewSmith != null)
            {
                ElvaRo.WPF.BindableCharting.Views.ViewSmith.ViewSmith viewSmith = this.m_viewSmith;

                if (viewSmith.m_fillGraph != null)
                {
                    viewSmith.m_fillGraph.SetCurrentValue(Fill.ColorProperty, GraphBackGroundColor.ToPlatColor());
                    viewSmith.m_fillGraph.SetCurrentValue(Fill.GradientColorProperty, GraphBackGroundGradientColor.ToPlatColor());
                }

                if (viewSmith.GetZoomPanOptions() != null)
                {

                    viewSmith.GetZoomPanOptions().m_zoomRectLine.SetCurrentValue(LineStyle.ColorProperty, ZoomRectBorderColor.ToPlatColor());
                    viewSmith.GetZoomPanOptions().m_zoomOutRectLine.SetCurrentValue(LineStyle.ColorProperty, ZoomOutRectBorderColor.ToPlatColor());
                    viewSmith.GetZoomPanOptions().m_zoomRectFill.SetCurrentValue(Fill.ColorProperty, ZoomRectFillColor.ToPlatColor());
                    viewSmith.GetZoomPanOptions().m_zoomOutRectFill.SetCurrentValue(Fill.ColorProperty, ZoomOutRectFillColor.ToPlatColor());
                }




                // Smith annotations receive the same five shared annotation colours as those of
                // the other views.
                for (int i = 0; i < viewSmith.m_listAnnotations.Count; i++)
                {

                    viewSmith.m_listAnnotations[i].m_lineStyleBorder.SetCurrentValue(LineStyle.ColorProperty, AnnotationBorderColor.ToPlatColor());

                    viewSmith.m_listAnnotations[i].m_lineStyleArrow.SetCurrentValue(LineStyle.ColorProperty, AnnotationArrowColor.ToPlatColor());

                    viewSmith.m_listAnnotations[i].m_fill.SetCurrentValue(Fill.ColorProperty, AnnotationFillColor.ToPlatColor());
                    viewSmith.m_listAnnotations[i].m_fill.SetCurrentValue(Fill.GradientColorProperty, AnnotationFillGradientColor.ToPlatColor());

                    viewSmith.m_listAnnotations[i].m_textStyle.SetCurrentValue(ElvaRo.WPF.BindableCharting.Annotations.AnnotationTextStyle.ColorProperty, AnnotationTextColor.ToPlatColor());

                }


                IList<ElvaRo.WPF.BindableCharting.Views.ViewRound.RoundItemBase> collection = viewSmith.GetAllSeries();


                if (CDTheme.customPaletteStepsActivated)
                {
                    SeriesColor = seriesColorsCustom(CDTheme, collection.Count).ToArray();
                }
                else
                {
                    SeriesColor = SeriesColors(CDTheme, collection.Count, LegendFillGradientColor).ToArray();
                }
                for (int i = 0; i < collection.Count; i++)
                {
                    // Colour index i is the item's position in the whole GetAllSeries list. Items
                    // that are not SeriesBaseRound are skipped, but they still use up their colour
                    // entry. Points are blended towards white by a fixed 20, not by
                    // GradientStrength.
                    if (collection[i] is  ElvaRo.WPF.BindableCharting.SeriesRound.SeriesBaseRound)
                    {
                        (collection[i] as ElvaRo.WPF.BindableCharting.SeriesRound.SeriesBaseRound).m_lineStyle.SetCurrentValue(LineStyle.ColorProperty, SeriesColor[i].ToPlatColor());
                        (collection[i] as ElvaRo.WPF.BindableCharting.SeriesRound.SeriesBaseRound).m_pointStyle.SetCurrentValue(PointShapeStyleBase<Shape>.Color1Property, SeriesColor[i].CalculateGradient(ColorRD.White, 20).ToPlatColor());
                    }
                }

                // Smith event markers are always coloured per marker from the series palette. No
                // MultiColorSeries check is made here.
                ElvaRo.WPF.BindableCharting.Views.ViewSmith.SmithEventMarkerCollection smithEventMarkers = viewSmith.m_listEventMarkers;
                if (CDTheme.customPaletteStepsActivated)
                {
                    SeriesColor = seriesColorsCustom(CDTheme, smithEventMarkers.Count).ToArray();
                }
                else
                {
                    SeriesColor = SeriesColors(CDTheme, smithEventMarkers.Count, LegendFillGradientColor).ToArray();
                }

                for (int i = 0; i < smithEventMarkers.Count; i++)
                {
                    smithEventMarkers[i].m_symbol.SetCurrentValue(PointShapeStyleBase<Shape>.Color1Property, SeriesColor[i].ToPlatColor());

                }

                // The Smith view has a single axis, so a one-entry colour array is requested and
                // only SeriesColor[0] is read.
                if (CDTheme.customPaletteStepsActivated)
                {
                    SeriesColor = seriesColorsCustom(CDTheme, 1).ToArray();
                }
                else
                {
                    SeriesColor = SeriesColors(CDTheme, 1, LegendFillGradientColor).ToArray();
                }
                //Axes
                ColorRD __axisColor = AxisColor2;
                ColorRD labelsColor = AxisLabelColor2;
                ColorRD gridcolor = AxisColor2;
                if (CDTheme.MultiColorAxis)
                {
                    __axisColor = SeriesColor[0].CalculateGradient(AxisColor, 50);
                    if (!CDTheme.ForceLabelsWhite)
                        labelsColor = __axisColor;
                    gridcolor = labelsColor.CalculateGradient(__axisColor, 50);
                }
                // The Smith axis has real, imaginary and angular grid options. All three get the
                // label colour and gridcolor at alpha 80, and the angular ticks get alpha 160.
                // Units and the axis line follow the axis colour.
                viewSmith.m_Axis.m_GridOptionsReal.SetCurrentValue(GridOptions.ColorProperty, AddAlphaRD(gridcolor, GridOtherAlpha).ToPlatColor());
                viewSmith.m_Axis.m_gridOptionsAngular.SetCurrentValue(GridOptions.ColorProperty, AddAlphaRD(gridcolor, GridOtherAlpha).ToPlatColor());
                viewSmith.m_Axis.m_gridOptionsAngular.SetCurrentValue(GridOptionsRound.LabelsColorProperty, labelsColor.ToPlatColor());
                viewSmith.m_Axis.m_AngularTickStyle.SetCurrentValue(ElvaRo.WPF.BindableCharting.Axes.AxisTickStyle.ColorProperty, (AddAlphaRD(gridcolor, GridMajorAlpha)).ToPlatColor());
                viewSmith.m_Axis.m_GridOptionsReal.SetCurrentValue(GridOptionsRound.LabelsColorProperty, labelsColor.ToPlatColor());

                viewSmith.m_Axis.m_GridOptionsImg.SetCurrentValue(GridOptionsRound.LabelsColorProperty, labelsColor.ToPlatColor());
                viewSmith.m_Axis.m_GridOptionsImg.SetCurrentValue(GridOptions.ColorProperty, AddAlphaRD(gridcolor, GridOtherAlpha).ToPlatColor());
                viewSmith.m_Axis.m_units.SetCurrentValue(ElvaRo.WPF.BindableCharting.Titles.TitleBase.ColorProperty, __axisColor.ToPlatColor());

                viewSmith.m_Axis.SetCurrentValue(ElvaRo.WPF.BindableCharting.Axes.AxisRoundBase.AxisColorProperty, __axisColor.ToPlatColor());
                // The Smith legend box is optional and, like the polar one, uses ValueLabelColor
                // for series titles.
                if (viewSmith.m_legendBox != null)
                {
                    viewSmith.m_legendBox.m_fill.SetCurrentValue(Fill.ColorProperty, LegendBoxBackgroundColor.ToPlatColor());
                    viewSmith.m_legendBox.m_fill.SetCurrentValue(Fill.GradientColorProperty, LegendBoxBackgroundGradientColor.ToPlatColor());
                    viewSmith.m_legendBox.SetCurrentValue(ElvaRo.WPF.BindableCharting.Views.LegendBoxBase.BorderColorProperty, LegendBoxBorderColor2.ToPlatColor());
                    viewSmith.m_legendBox.SetCurrentValue(ElvaRo.WPF.BindableCharting.Views.LegendBoxBase.SeriesTitleColorProperty, ValueLabelColor.ToPlatColor());
                    viewSmith.m_legendBox.SetCurrentValue(ElvaRo.WPF.BindableCharting.Views.LegendBoxBase.CheckBoxColorProperty, CheckBoxColor.ToPlatColor());
                    viewSmith.m_legendBox.SetCurrentValue(ElvaRo.WPF.BindableCharting.Views.LegendBoxBase.CheckMarkColorProperty, CheckMarkColor.ToPlatColor());
                    viewSmith.m_legendBox.SetCurrentValue(ElvaRo.WPF.BindableCharting.Views.LegendBoxBase.ValueLabelColorProperty, ValueLabelColor.ToPlatColor());
                    viewSmith.m_legendBox.SetCurrentValue(ElvaRo.WPF.BindableCharting.Views.LegendBoxBase.UnitsColorProperty, LegendBoxUnitColor.ToPlatColor());
                    viewSmith.m_legendBox.m_shadow.SetCurrentValue(Shadow.ColorProperty, LegendBoxShadowColor.ToPlatColor());
                }
            }

            // The 3D pie section recolours annotations, pie slices and the pie legend box, each
            // only when present.
            if (m_viewPie3D != null)
            {
                ElvaRo.WPF.BindableCharting.Views.ViewPie3D.ViewPie3D  viewPie3D  = m_viewPie3D;
                
                if (viewPie3D.m_listAnnotations != null)
                {
                    foreach (ElvaRo.WPF.BindableCharting.Annotations.Annotation3DPie __annotation in viewPie3D.m_listAnnotations ?? EmptyList<ElvaRo.WPF.BindableCharting.Annotations.Annotation3DPie>.Value)
                    {
                        __annotation.m_lineStyleBorder.SetCurrentValue(LineStyle.ColorProperty, AnnotationBorderColor.ToPlatColor());

                        __annotation.m_lineStyleArrow.SetCurrentValue(LineStyle.ColorProperty, AnnotationArrowColor.ToPlatColor());

                        __annotation.m_fill.SetCurrentValue(Fill.ColorProperty, AnnotationFillColor.ToPlatColor());
                        __annotation.m_fill.SetCurrentValue(Fill.GradientColorProperty, AnnotationFillGradientColor.ToPlatColor());

                        __annotation.m_textStyle.SetCurrentValue(ElvaRo.WPF.BindableCharting.Annotations.AnnotationTextStyle.ColorProperty, AnnotationTextColor.ToPlatColor());
                    }
                }

                if (viewPie3D.m_listPieItems != null)
                {
                    if (CDTheme.customPaletteStepsActivated)
                    {
                        SeriesColor = seriesColorsCustom(CDTheme, viewPie3D.m_listPieItems.Count).ToArray();
                    }
                    else
                    {
                        SeriesColor = SeriesColors(CDTheme, viewPie3D.m_listPieItems.Count, LegendFillGradientColor).ToArray();
                    }
                    for (int i = 0; i < viewPie3D.m_listPieItems.Count; i++)
                    {
                        // Each pie slice gets the series colour for its position in
                        // m_listPieItems, with AlphaLevel applied through AddAlpha.
                        viewPie3D.m_listPieItems[i].SetCurrentValue(ElvaRo.WPF.BindableCharting.Views.ViewPie3D.PieSlice.ColorProperty, AddAlpha(SeriesColor[i], AlphaLevel));

                    }
                }
                // The pie legend box uses LegendLabelColor for series titles, as the XY and 3D
                // legend boxes do.
                if (viewPie3D.m_legendBox3DPie != null)
                {
                    viewPie3D.m_legendBox3DPie.m_fill.SetCurrentValue(Fill.ColorProperty, LegendBoxBackgroundColor.ToPlatColor());
                    viewPie3D.m_legendBox3DPie.m_fill.SetCurrentValue(Fill.GradientColorProperty, LegendBoxBackgroundGradientColor.ToPlatColor());
                    viewPie3D.m_legendBox3DPie.SetCurrentValue(ElvaRo.WPF.BindableCharting.Views.LegendBoxBase.BorderColorProperty, LegendBoxBorderColor2.ToPlatColor());
                    viewPie3D.m_legendBox3DPie.SetCurrentValue(ElvaRo.WPF.BindableCharting.Views.LegendBoxBase.SeriesTitleColorProperty, LegendLabelColor.ToPlatColor());
                    viewPie3D.m_legendBox3DPie.SetCurrentValue(ElvaRo.WPF.BindableCharting.Views.LegendBoxBase.CheckBoxColorProperty, CheckBoxColor.ToPlatColor());
                    viewPie3D.m_legendBox3DPie.SetCurrentValue(ElvaRo.WPF.BindableCharting.Views.LegendBoxBase.CheckMarkColorProperty, CheckMarkColor.ToPlatColor());
                    viewPie3D.m_legendBox3DPie.m_shadow.SetCurrentValue(Shadow.ColorProperty, LegendBoxShadowColor.ToPlatColor());
                    viewPie3D.m_legendBox3DPie.SetCurrentValue(ElvaRo.WPF.BindableCharting.Views.LegendBoxBase.ValueLabelColorProperty, ValueLabelColor.ToPlatColor());
                    viewPie3D.m_legendBox3DPie.SetCurrentValue(ElvaRo.WPF.BindableCharting.Views.LegendBoxBase.UnitsColorProperty, LegendBoxUnitColor.ToPlatColor());
                }

            }



            // Scroll bars belong to the chart itself, not to a view, so they are recoloured
            // whichever views exist. The button border uses the front colour at alpha 240 and its
            // fills alphas 126 and 100. Button symbols use the background colour at 180 and 175,
            // with 230 for their border. The thumb uses the front colour at 255 for its border and
            // 80 and 150 for its fills.
            foreach (HorizontalScrollBar HScrollBar in this.m_listHorizontalScrollBars)
            {
                HScrollBar.m_backgroundFill.SetCurrentValue(Fill.ColorProperty, ScrollBarBackGroundFillColor.ToPlatColor());
                HScrollBar.m_backgroundFill.SetCurrentValue(Fill.GradientColorProperty, ScrollBarBackGroundFillGradientColor.ToPlatColor());
                HScrollBar.m_border.SetCurrentValue(Border.Color1Property, ScrollBarButtonBorderColor1.ToPlatColor());
                HScrollBar.m_border.SetCurrentValue(Border.Color2Property, ScrollBarButtonBorderColor2.ToPlatColor());
                HScrollBar.m_buttonOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<Shape>.BorderColorProperty, ScrollBarButtonFillColor1.ToPlatColor());
                HScrollBar.m_buttonOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<Shape>.Color1Property, ScrollBarButtonFillColor2.ToPlatColor());
                HScrollBar.m_buttonOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<Shape>.Color2Property, ScrollBarButtonFillGradientColor.ToPlatColor());
                HScrollBar.m_buttonOptions.m_symbol.SetCurrentValue(PointShapeStyleBase<Shape>.Color1Property, ScrollBarButtonSymbolFillColor1.ToPlatColor());
                HScrollBar.m_buttonOptions.m_symbol.SetCurrentValue(PointShapeStyleBase<Shape>.Color2Property, ScrollBarButtonSymbolFillColor2.ToPlatColor());
                HScrollBar.m_buttonOptions.m_symbol.SetCurrentValue(PointShapeStyleBase<Shape>.BorderColorProperty, ScrollBarButtonSymbolBorderColor.ToPlatColor());
                HScrollBar.m_scrollThumbOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<Shape>.BorderColorProperty, ScrollBarThumbBorderColor.ToPlatColor());
                HScrollBar.m_scrollThumbOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<Shape>.Color1Property, ScrollBarThumbFillColor.ToPlatColor());
                HScrollBar.m_scrollThumbOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<Shape>.Color2Property, ScrollBarThumbGradientColor.ToPlatColor());
            }

            // Vertical scroll bars receive exactly the same colours as the horizontal ones.
            foreach (VerticalScrollBar VScrollBar in this.m_listVerticalScrollBars)
            {
                VScrollBar.m_backgroundFill.SetCurrentValue(Fill.ColorProperty, ScrollBarBackGroundFillColor.ToPlatColor());
                VScrollBar.m_backgroundFill.SetCurrentValue(Fill.GradientColorProperty, ScrollBarBackGroundFillGradientColor.ToPlatColor());
                VScrollBar.m_border.SetCurrentValue(Border.Color1Property, ScrollBarButtonBorderColor1.ToPlatColor());
                VScrollBar.m_border.SetCurrentValue(Border.Color2Property, ScrollBarButtonBorderColor2.ToPlatColor());
                VScrollBar.m_buttonOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<Shape>.BorderColorProperty, ScrollBarButtonFillColor1.ToPlatColor());
                VScrollBar.m_buttonOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<Shape>.Color1Property, ScrollBarButtonFillColor2.ToPlatColor());
                VScrollBar.m_buttonOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<Shape>.Color2Property, ScrollBarButtonFillGradientColor.ToPlatColor());
                VScrollBar.m_buttonOptions.m_symbol.SetCurrentValue(PointShapeStyleBase<Shape>.Color1Property, ScrollBarButtonSymbolFillColor1.ToPlatColor());
                VScrollBar.m_buttonOptions.m_symbol.SetCurrentValue(PointShapeStyleBase<Shape>.Color2Property, ScrollBarButtonSymbolFillColor2.ToPlatColor());
                VScrollBar.m_buttonOptions.m_symbol.SetCurrentValue(PointShapeStyleBase<Shape>.BorderColorProperty, ScrollBarButtonSymbolBorderColor.ToPlatColor());
                VScrollBar.m_scrollThumbOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<Shape>.BorderColorProperty, ScrollBarThumbBorderColor.ToPlatColor());
                VScrollBar.m_scrollThumbOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<Shape>.Color1Property, ScrollBarThumbFillColor.ToPlatColor());
                VScrollBar.m_scrollThumbOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<Shape>.Color2Property, ScrollBarThumbGradientColor.ToPlatColor());
            }

            // The theme's tag is written to ThemeChanged only after every part has been
            // recoloured. If an exception is thrown earlier, ThemeChanged keeps its previous
            // value.
            ThemeChanged = CDTheme.tag;
        }
        #endregion
    }
}

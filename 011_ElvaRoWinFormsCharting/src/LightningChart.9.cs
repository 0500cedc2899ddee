/*
 * Applies one ThemeBasics object to the chart control by turning its settings into concrete
 * colours and writing them into the control's background, title, the five optional views (XY, 3D,
 * polar, Smith and 3D pie) and both scroll bar lists. The method first derives a set of local
 * colours and fixed levels from the theme. It then visits each view that is non-null and writes
 * those colours into its axes, series, annotations, legends and zoom rectangles. Colours for
 * individual items come from a palette array that is rebuilt, sized to the current group's item
 * count, before each group is coloured. Most targets are written as a value and UI pair through
 * the ChartTools helpers.
 */
namespace ElvaRo.WinForms.Charting
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Linq;

    public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Returns nothing; every result is written into the control's fields and the objects they
        /// reference. The theme is dereferenced at once, so it must not be null. Nothing is reset
        /// first, so any member this method does not touch keeps the colour it had before the call.
        /// The steps run in a fixed order: local colours are computed, then the background, then
        /// each view that is present, then the scroll bars.
        /// </summary>
        void ThemeBasicsApply(ThemeBasics theme)
        {
            // common
            RenderingDefinitions.ColorRD uiZoomColor = theme.ZoomRectcolor.ToCurrentPlat();
            // Blend target paired with uiGradStrength for point styles, band fills, polygon
            // gradients and freeform event markers, so these shift toward one theme colour rather
            // than toward black or white.
            RenderingDefinitions.ColorRD uiGradientColor = theme.ColorToGradient;
            // Starts as null and is replaced before every group that indexes it. A group that
            // indexes it must first build its own palette, or it would read entries sized for the
            // previous group.
            RenderingDefinitions.ColorRD[] uiAccentColor = null;
            // Theme level passed as the second QuickColor argument for polygon, high-low, polar
            // area, sector, 3D polygon, 3D rectangle and pie fills.
            Int32 uiAlphaLevel = theme.AlphaLevel;

            // Below, this value is read only for chart event marker labels in the XY view when
            // MultiColorSeries is off. Axis labels in every view take uiLabelFontColorUndefault
            // instead.
            RenderingDefinitions.ColorRD uiLabelFontColor = theme.AxisLabelColor;
            RenderingDefinitions.ColorRD uiTitleFontColor = theme.ChartTitleColor;
            RenderingDefinitions.ColorRD uiLegendFontColor = theme.LegendTextColor;
            RenderingDefinitions.ColorRD uiMarkerColor = theme.MarkerSingleColor;
            // Built from the theme's hue, saturation and strength, then passed to CalcGradient
            // with uiZoomColor and 20. Despite its name, it is read below only as the third
            // argument to GetGradientPalette. uiZoomColor is also the blend target for axis
            // colours when MultiColorAxis is on.
            RenderingDefinitions.ColorRD uiGridColor = ChartTools.CalcGradient(ChartTools.ColorHSVA(theme.MasterHueDeg, theme.ColorSaturation, theme.ColorStrength), uiZoomColor, 20);
            // Default label colour for the axes of every view. In multi-colour-axis mode it is
            // replaced by the axis colour, unless ForceLabelsWhite holds.
            RenderingDefinitions.ColorRD uiLabelFontColorUndefault = theme.AxisTitleColor;

            // Overrides four label-type colours with ColorFromRgb(255, 255, 255, 1d). The same
            // flag is checked again inside each axis loop, where it stops labels from taking on
            // the axis colour. Marker, axis and annotation text colours are not overridden here.
            if (theme.ForceLabelsWhite)
            {
                uiLabelFontColor = ColorFromRgb(255, 255, 255, 1d);
                uiLegendFontColor = ColorFromRgb(255, 255, 255, 1d);
                uiTitleFontColor = ColorFromRgb(255, 255, 255, 1d);
                uiLabelFontColorUndefault = ColorFromRgb(255, 255, 255, 1d);
            }

            // Base for the axis line, the axis title and the tick and grid colours of every view's
            // axes when MultiColorAxis is off.
            RenderingDefinitions.ColorRD uiAxisColor = theme.AxisColor;


            // Passed as the Blend amount for most series-derived shades. The legend gradient below
            // reads theme.GradientStrength directly, which is the same value.
            Double uiGradStrength = theme.GradientStrength;

            // The chart background pair goes to m_fillBackground. The graph background pair on the
            // next lines goes to m_fillGraph of the XY, polar and Smith views. The border colour
            // is used only for the XY margin border.
            RenderingDefinitions.ColorRD uiChartBK = theme.BackgroundColor;
            RenderingDefinitions.ColorRD uiChartBKGradient = theme.BackgroundGradientColor;
            RenderingDefinitions.ColorRD uiViewBK = theme.GraphBackgroundColor;
            RenderingDefinitions.ColorRD uiViewBKGradient = theme.GraphBackgroundGradientColor;
            RenderingDefinitions.ColorRD uiBorderColor = theme.BorderColor;



            // These levels are fed to QuickColor with the grid base colour. Traced: uiMajorAlpha
            // 160 goes to major ticks; uiMinorAlpha 160 / 2 = 80 goes to minor ticks; uiMeAlpha 80
            // goes to major grid lines; uiSeAlpha 80 / 2 = 40 goes to minor grid lines. The Smith
            // axis uses uiMeAlpha for all of its grids and uiMajorAlpha for its angular ticks.
            Int32 uiMajorAlpha = 160;
            Int32 uiMinorAlpha = uiMajorAlpha / 2;



            Int32 uiMeAlpha = uiMinorAlpha;
            Int32 uiSeAlpha = uiMeAlpha / 2;

            // Every annotation colour except the text derives from AnnotationBorderColor. The
            // arrow and box entries both use level 150, so they come out the same. This set is
            // shared by the annotations of all five views.
            RenderingDefinitions.ColorRD uiAnnLine = theme.AnnotationBorderColor;
            RenderingDefinitions.ColorRD uiAnnArrow = QuickColor(theme.AnnotationBorderColor, 150);
            // Lowers the border colour's A component by 30 with a floor of 0. Traced: A = 200
            // gives 170; A = 30 gives 0 because 0 is not above 0; A = 10 would give -20, so it
            // also yields 0. The level never goes negative.
            RenderingDefinitions.ColorRD uiAnnFill = QuickColor(theme.AnnotationBorderColor, theme.AnnotationBorderColor.A - 30 > 0 ? theme.AnnotationBorderColor.A - 30 : 0);
            RenderingDefinitions.ColorRD uiAnnBox = QuickColor(theme.AnnotationBorderColor, 150);
            RenderingDefinitions.ColorRD uiAnnText = theme.AnnotationTextColor;

            // The zoom-in and zoom-out rectangles get identical colours: lines at level 150 and
            // fills at level 50, both from ZoomRectcolor. The XY, polar and Smith views share
            // these colours.
            RenderingDefinitions.ColorRD uiZoomBordLine = QuickColor(theme.ZoomRectcolor, 150);
            RenderingDefinitions.ColorRD uiZoomBordLineOut = QuickColor(theme.ZoomRectcolor, 150);
            RenderingDefinitions.ColorRD uiZoomFill = QuickColor(theme.ZoomRectcolor, 50);
            RenderingDefinitions.ColorRD uiZoomFillOut = QuickColor(theme.ZoomRectcolor, 50);


            // Background fill and border shades from ScrollBarBackgroundFillColor. The fill and
            // its gradient take 150 and 100; the border's two colours take 255 and 200. They are
            // applied the same way to horizontal and vertical bars.
            RenderingDefinitions.ColorRD scrollBKLine = QuickColor(theme.ScrollBarBackgroundFillColor, 150);
            RenderingDefinitions.ColorRD scrollBKGradent = QuickColor(theme.ScrollBarBackgroundFillColor, 100);
            RenderingDefinitions.ColorRD scrollFGLine = QuickColor(theme.ScrollBarBackgroundFillColor, 255);
            RenderingDefinitions.ColorRD scrollFGGradient = QuickColor(theme.ScrollBarBackgroundFillColor, 200);

            // Front-fill shades for the scroll button shape. In the scroll bar loops these go to
            // the shape's border, color1 and color2 in this order: 240, 126, 100.
            RenderingDefinitions.ColorRD scrollBTSymbOne = QuickColor(theme.ScrollBarFrontFillColor, 240);
            RenderingDefinitions.ColorRD scrollBTSymbTwo = QuickColor(theme.ScrollBarFrontFillColor, 126);
            RenderingDefinitions.ColorRD scrollBTBorder = QuickColor(theme.ScrollBarFrontFillColor, 100);

            // The three scrollThumbButton values come from the background fill and go to the
            // button symbol's border, color1 and color2. The three scrollThumb values come from
            // the front fill and go to the thumb shape's border, color1 and color2 at 255, 80 and
            // 150. The names do not follow the destinations.
            RenderingDefinitions.ColorRD scrollThumbButtonBorder = QuickColor(theme.ScrollBarBackgroundFillColor, 230);
            RenderingDefinitions.ColorRD scrollThumbButton1 = QuickColor(theme.ScrollBarBackgroundFillColor, 180);
            RenderingDefinitions.ColorRD scrollThumbButton2 = QuickColor(theme.ScrollBarBackgroundFillColor, 175);
            RenderingDefinitions.ColorRD scrollThumb1 = QuickColor(theme.ScrollBarFrontFillColor, 255);
            RenderingDefinitions.ColorRD scrollThumb2 = QuickColor(theme.ScrollBarFrontFillColor, 80);
            RenderingDefinitions.ColorRD scrollThumb3 = QuickColor(theme.ScrollBarFrontFillColor, 150);

            // Used only for polar sector fills when MultiColorSeries is off.
            RenderingDefinitions.ColorRD uiPolarSectorColor = theme.SectorSingleColor;
            // The legend colours are all derived from the two legend fill colours: the gradient is
            // blended toward Black by GradientStrength, and the rest are blended toward White or
            // Black by fixed amounts. Category and shadow use identical inputs (White, 40), as do
            // border and units (White, 80). The check mark is plain White. All legend boxes of all
            // views get this set.
            RenderingDefinitions.ColorRD uiLegendFillColor = theme.LegendFillColor.ToRD();
            RenderingDefinitions.ColorRD uiLegendFillGradientColor = theme.LegendFillGradientColor.ToRD().Blend(RenderingDefinitions.ColorRD.Black, (theme.GradientStrength));
            RenderingDefinitions.ColorRD uiBorderColorLegend = theme.LegendFillColor.ToRD().Blend(RenderingDefinitions.ColorRD.White, 80);
            RenderingDefinitions.ColorRD uiLegendCategoryColor = theme.LegendFillColor.ToRD().Blend(RenderingDefinitions.ColorRD.White, 40);
            RenderingDefinitions.ColorRD uiLegendCheckBoxColor = theme.LegendFillColor.ToRD().Blend(RenderingDefinitions.ColorRD.Black, 100);
            RenderingDefinitions.ColorRD uiLegendCheckMarkColor = RenderingDefinitions.ColorRD.White;
            RenderingDefinitions.ColorRD uiLegendShadowColor = theme.LegendFillColor.ToRD().Blend(RenderingDefinitions.ColorRD.White, 40);
            RenderingDefinitions.ColorRD uiLegendSeriesValueColor = theme.LegendFillColor.ToRD().Blend(RenderingDefinitions.ColorRD.White, 60);
            RenderingDefinitions.ColorRD uiLegendSeriesUnitsColor = theme.LegendFillColor.ToRD().Blend(RenderingDefinitions.ColorRD.White, 80);

            // titles
            m_title.m_color = uiTitleFontColor;

            // background
            if (theme.DynamicBackgroundImage != default)
            {
                // With a dynamic background image set, the image, its layout and the fill style
                // all come from the theme.
                this.m_fillBackground.m_bitmapFill.Image = ImageNameToImage(theme.DynamicBackgroundImage);
                this.m_fillBackground.m_bitmapFill.m_enumLayout = theme.DynamicBackgroundLayout;
                this.m_fillBackground.m_enumStyle = theme.DynamicBackgroundFillStyle;
            }
            else
            {
                // Without an image only the bitmap is cleared. m_enumLayout and m_enumStyle keep
                // whatever values an earlier theme or caller left in them.
                this.m_fillBackground.m_bitmapFill.Image = null;
            }
            // The background colours are written on both branches, and the gradient direction is
            // fixed at 45.0 whatever the theme holds.
            this.m_fillBackground.m_color = uiChartBK;
            this.m_fillBackground.m_colorGradient = uiChartBKGradient;
            this.m_fillBackground.m_dGradientDirection = 45.0;


            // Everything up to the 3D block styles the XY view, and only when that view exists.
            if (this.m_viewXY != null)
            {
                Views.ViewXY.ViewXY vXY = this.m_viewXY;

                // The graph fill is optional and is skipped when absent. The margin border on the
                // following line is written without a null check, so it must exist whenever the XY
                // view does.
                if (vXY.m_fillGraph != null)
                {
                    ChartTools.AssignColors(ref vXY.m_fillGraph.m_color, uiViewBK, ref vXY.m_fillGraph.m_colorUI);
                    ChartTools.AssignColors(ref vXY.m_fillGraph.m_colorGradient, uiViewBKGradient, ref vXY.m_fillGraph.m_colorGradientUI);
                }
                // padding border
                ChartTools.AssignColors(ref vXY.m_tbMarginBorder.m_Color, uiBorderColor, ref vXY.m_tbMarginBorder.m_ColorUI);

                // The options object and each of its four rectangle parts are checked separately,
                // so a missing part skips only its own colour.
                if (vXY.m_zoomPanOptions != null)
                {
                    if (vXY.m_zoomPanOptions.m_zoomRectLine != null)
                    {
                        ChartTools.AssignColors(ref vXY.m_zoomPanOptions.m_zoomRectLine.m_color, uiZoomBordLine, ref vXY.m_zoomPanOptions.m_zoomRectLine.m_colorUI);
                    }

                    if (vXY.m_zoomPanOptions.m_zoomRectFill != null)
                    {
                        ChartTools.AssignColors(ref vXY.m_zoomPanOptions.m_zoomRectFill.m_color, uiZoomFill, ref vXY.m_zoomPanOptions.m_zoomRectFill.m_colorUI);
                    }

                    if (vXY.m_zoomPanOptions.m_zoomOutRectLine != null)
                    {
                        ChartTools.AssignColors(ref vXY.m_zoomPanOptions.m_zoomOutRectLine.m_color, uiZoomBordLineOut, ref vXY.m_zoomPanOptions.m_zoomOutRectLine.m_colorUI);
                    }

                    if (vXY.m_zoomPanOptions.m_zoomOutRectFill != null)
                    {
                        ChartTools.AssignColors(ref vXY.m_zoomPanOptions.m_zoomOutRectFill.m_color, uiZoomFillOut, ref vXY.m_zoomPanOptions.m_zoomOutRectFill.m_colorUI);
                    }
                }

                // The palette mode follows the theme's m_multiColorSeries field: a multi-colour
                // palette, or a gradient palette built around uiGridColor. Its size is the X axis
                // count. The axis loop reads it only when MultiColorAxis is on, but it is built
                // either way.
                if (vXY.m_listXAxes != null)
                {
                    if (theme.m_multiColorSeries)
                    {
                        uiAccentColor = CommonExtensions.ToArrayOf<RenderingDefinitions.ColorRD>(GetPalette(theme, vXY.m_listXAxes.Count));
                    }
                    else
                    {
                        uiAccentColor = CommonExtensions.ToArrayOf<RenderingDefinitions.ColorRD>(GetGradientPalette(theme, vXY.m_listXAxes.Count, uiGridColor));
                    }
                    // Each axis starts from the shared defaults, so one axis never inherits
                    // colours computed for another.
                    for (Int32 n = 0; n < vXY.m_listXAxes.Count; n++)
                    {
                        RenderingDefinitions.ColorRD uiAxisColorXY = uiAxisColor;
                        RenderingDefinitions.ColorRD uiLabelFontColorXY = uiLabelFontColorUndefault;
                        RenderingDefinitions.ColorRD uiGridColorXY = uiAxisColor;

                        // Traced for one axis: with ForceLabelsWhite off, the label becomes the
                        // axis colour and the grid base becomes the axis colour blended with
                        // itself at 50. With ForceLabelsWhite on, the label stays white and the
                        // grid base becomes white blended with the axis colour at 50.
                        if (theme.MultiColorAxis)
                        {
                            uiAxisColorXY = uiAccentColor[n].Blend(uiZoomColor, 50);

                            if (!theme.ForceLabelsWhite)
                            {
                                uiLabelFontColorXY = uiAxisColorXY;
                            }

                            uiGridColorXY = uiLabelFontColorXY.Blend(uiAxisColorXY, 50);
                        }

                        // AssignColors takes the field, the new value and the matching UI field,
                        // the last two passed by reference. New axis members should follow this
                        // argument order.
                        ChartTools.AssignColors(ref vXY.m_listXAxes[n].m_labelsFontColor, uiLabelFontColorXY, ref vXY.m_listXAxes[n].m_labelsFontColorUI);
                        ChartTools.AssignColors(ref vXY.m_listXAxes[n].m_title.m_color, uiAxisColorXY, ref vXY.m_listXAxes[n].m_title.m_colorUI);
                        ChartTools.AssignColors(ref vXY.m_listXAxes[n].m_axisColor, uiAxisColorXY, ref vXY.m_listXAxes[n].m_axisColorUI);
                        // The scale nib is a lighter shade of the axis colour, blended toward
                        // White by 30. Every axis, whether single or multi-colour, gets one.
                        ChartTools.AssignColors(ref vXY.m_listXAxes[n].m_scaleNib.m_color, uiAxisColorXY.Blend(RenderingDefinitions.ColorRD.White, 30), ref vXY.m_listXAxes[n].m_scaleNib.m_colorUI);
                        // The tick and grid colours differ only in the level given to QuickColor,
                        // 160, 80, 80 and 40 in the order of these four lines, all taken from the
                        // same per-axis grid base.
                        ChartTools.AssignColors(ref vXY.m_listXAxes[n].m_majorTickStyle.m_color, QuickColor(uiGridColorXY, uiMajorAlpha), ref vXY.m_listXAxes[n].m_majorTickStyle.m_colorUI);
                        ChartTools.AssignColors(ref vXY.m_listXAxes[n].m_minorTickStyle.m_color, QuickColor(uiGridColorXY, uiMinorAlpha), ref vXY.m_listXAxes[n].m_minorTickStyle.m_colorUI);
                        ChartTools.AssignColors(ref vXY.m_listXAxes[n].m_majorGrid.m_color, QuickColor(uiGridColorXY, uiMeAlpha), ref vXY.m_listXAxes[n].m_majorGrid.m_colorUI);
                        ChartTools.AssignColors(ref vXY.m_listXAxes[n].m_minorGrid.m_color, QuickColor(uiGridColorXY, uiSeAlpha), ref vXY.m_listXAxes[n].m_minorGrid.m_colorUI);
                    }
                }

                // The Y axes follow the same rules as the X axes, but their palette is rebuilt for
                // the Y axis count, so indexing stays within range when the two counts differ.
                if (vXY.m_listYAxes != null)
                {
                    if (theme.m_multiColorSeries)
                    {
                        uiAccentColor = CommonExtensions.ToArrayOf<RenderingDefinitions.ColorRD>(GetPalette(theme, vXY.m_listYAxes.Count));
                    }
                    else
                    {
                        uiAccentColor = CommonExtensions.ToArrayOf<RenderingDefinitions.ColorRD>(GetGradientPalette(theme, vXY.m_listYAxes.Count, uiGridColor));
                    }
                    for (Int32 n = 0; n < vXY.m_listYAxes.Count; n++)
                    {
                        RenderingDefinitions.ColorRD uiAxisColorXY = uiAxisColor;
                        RenderingDefinitions.ColorRD uiLabelFontColorXY = uiLabelFontColorUndefault;
                        RenderingDefinitions.ColorRD uiGridColorXY = uiAxisColor;

                        if (theme.MultiColorAxis)
                        {
                            uiAxisColorXY = uiAccentColor[n].Blend(uiZoomColor, 50);

                            if (!theme.ForceLabelsWhite)
                            {
                                uiLabelFontColorXY = uiAxisColorXY;
                            }

                            uiGridColorXY = uiLabelFontColorXY.Blend(uiAxisColorXY, 50);
                        }

                        ChartTools.AssignColors(ref vXY.m_listYAxes[n].m_labelsFontColor, uiLabelFontColorXY, ref vXY.m_listYAxes[n].m_labelsFontColorUI);
                        ChartTools.AssignColors(ref vXY.m_listYAxes[n].m_title.m_color, uiAxisColorXY, ref vXY.m_listYAxes[n].m_title.m_colorUI);
                        ChartTools.AssignColors(ref vXY.m_listYAxes[n].m_axisColor, uiAxisColorXY, ref vXY.m_listYAxes[n].m_axisColorUI);
                        ChartTools.AssignColors(ref vXY.m_listYAxes[n].m_scaleNib.m_color, uiAxisColorXY.Blend(RenderingDefinitions.ColorRD.White, 30), ref vXY.m_listYAxes[n].m_scaleNib.m_colorUI);
                        ChartTools.AssignColors(ref vXY.m_listYAxes[n].m_majorTickStyle.m_color, QuickColor(uiGridColorXY, uiMajorAlpha), ref vXY.m_listYAxes[n].m_majorTickStyle.m_colorUI);
                        ChartTools.AssignColors(ref vXY.m_listYAxes[n].m_minorTickStyle.m_color, QuickColor(uiGridColorXY, uiMinorAlpha), ref vXY.m_listYAxes[n].m_minorTickStyle.m_colorUI);
                        ChartTools.AssignColors(ref vXY.m_listYAxes[n].m_majorGrid.m_color, QuickColor(uiGridColorXY, uiMeAlpha), ref vXY.m_listYAxes[n].m_majorGrid.m_colorUI);
                        ChartTools.AssignColors(ref vXY.m_listYAxes[n].m_minorGrid.m_color, QuickColor(uiGridColorXY, uiSeAlpha), ref vXY.m_listYAxes[n].m_minorGrid.m_colorUI);
                    }
                }

                // Each XY annotation gets the shared annotation set. The same five assignments
                // repeat for the 3D, polar, Smith and pie views.
                if (vXY.m_listAnnotations != null)
                {
                    foreach (var item in vXY.m_listAnnotations)
                    {
                        ChartTools.AssignColors(ref item.m_lineStyleBorder.m_color, uiAnnLine, ref item.m_lineStyleBorder.m_colorUI);
                        ChartTools.AssignColors(ref item.m_lineStyleArrow.m_color, uiAnnArrow, ref item.m_lineStyleArrow.m_colorUI);
                        ChartTools.AssignColors(ref item.m_fill.m_color, uiAnnFill, ref item.m_fill.m_colorUI);
                        ChartTools.AssignColors(ref item.m_fill.m_colorGradient, uiAnnBox, ref item.m_fill.m_colorGradientUI);
                        ChartTools.AssignColors(ref item.m_textStyle.m_color, uiAnnText, ref item.m_textStyle.m_colorUI);
                    }
                }

                // Each intensity series gets its own new ValueRangePalette. Clear removes whatever
                // the constructor put in the step list, so the list holds only the theme's steps,
                // copied one by one through CopyTheStep in theme order, along with the theme's
                // minimum value. No series shares its palette object with another series or with
                // the theme.
                IList<SeriesXY.IntensitySeriesBase> vPols = vXY.GetAllIntensitySeries();

                for (Int32 n = 0; n < vPols.Count; n++)
                {
                    ValueRangePalette newPalette = new ValueRangePalette();
                    newPalette.m_listSteps.Clear();
                    newPalette.m_dMinValue = theme.CustomPalette.m_dMinValue;

                    for (Int32 i = 0; i < theme.CustomPalette.m_listSteps.Count; i++)
                    {
                        newPalette.m_listSteps.Add(CopyTheStep(theme.CustomPalette.m_listSteps[i]));
                    }

                    vPols[n].m_palette = newPalette;
                }


                // Line series get a palette copy and an accent colour. The palette array is sized
                // to the number of series returned by GetAllLineSeries, so n indexes both lists in
                // step.
                IList<SeriesXY.PointLineSeriesBase> vPls = vXY.GetAllLineSeries();

                if (theme.m_multiColorSeries)
                {
                    uiAccentColor = CommonExtensions.ToArrayOf<RenderingDefinitions.ColorRD>(GetPalette(theme, vPls.Count));
                }
                else
                {
                    uiAccentColor = CommonExtensions.ToArrayOf<RenderingDefinitions.ColorRD>(GetGradientPalette(theme, vPls.Count, uiGridColor));
                }

                for (Int32 n = 0; n < vPls.Count; n++)
                {
                    ValueRangePalette newPalette = new ValueRangePalette();
                    newPalette.m_listSteps.Clear();
                    newPalette.m_dMinValue = theme.CustomPalette.MinValue;

                    for (Int32 i = 0; i < theme.CustomPalette.Steps.Count; i++)
                    {
                        newPalette.m_listSteps.Add(CopyTheStep(theme.CustomPalette.m_listSteps[i]));
                    }

                    vPls[n].m_palette = newPalette;
                    // ApplyColor gives the line the raw accent colour. The point fill is the
                    // accent colour blended toward uiGradientColor by the gradient strength.
                    vPls[n].m_lineStyle.ApplyColor(uiAccentColor[n]);
                    ChartTools.AssignColors(ref vPls[n].m_pointStyle.m_color1, uiAccentColor[n].Blend(uiGradientColor, uiGradStrength), ref vPls[n].m_pointStyle.m_color1UI);

                    // Freeform series also carry error bars and their own event markers. The error
                    // bars for both axes take the accent colour blended toward White.
                    if (vPls[n] is SeriesXY.FreeformPointLineSeries)
                    {
                        ChartTools.AssignColors(ref (vPls[n] as SeriesXY.FreeformPointLineSeries).m_errorBarSettings.m_colorX, uiAccentColor[n].Blend(RenderingDefinitions.ColorRD.White, uiGradStrength), ref (vPls[n] as SeriesXY.FreeformPointLineSeries).m_errorBarSettings.m_colorXUI);
                        ChartTools.AssignColors(ref (vPls[n] as SeriesXY.FreeformPointLineSeries).m_errorBarSettings.m_colorY, uiAccentColor[n].Blend(RenderingDefinitions.ColorRD.White, uiGradStrength), ref (vPls[n] as SeriesXY.FreeformPointLineSeries).m_errorBarSettings.m_colorYUI);

                        ChartTools.AssignColors(ref vPls[n].m_pointStyle.m_color1, uiAccentColor[n].Blend(uiGradientColor, uiGradStrength), ref vPls[n].m_pointStyle.m_color1UI);

                        // Each series event marker's symbol fill is the blended accent colour
                        // passed through QuickColor at 180. Its border takes the blended accent
                        // colour unchanged, so the border and fill differ only by that level.
                        for (int i = 0; i < vPls[n].m_listSeriesEventMarkers.Count; i++)
                        {
                            ChartTools.AssignColors(ref vPls[n].m_listSeriesEventMarkers[i].m_symbol.m_color1, QuickColor(uiAccentColor[n].Blend(uiGradientColor, uiGradStrength), 180), ref vPls[n].m_listSeriesEventMarkers[i].m_symbol.m_color1UI);
                            ChartTools.AssignColors(ref vPls[n].m_listSeriesEventMarkers[i].m_symbol.m_colorBorder, uiAccentColor[n].Blend(uiGradientColor, uiGradStrength), ref vPls[n].m_listSeriesEventMarkers[i].m_symbol.m_colorBorderUI);
                        }
                    }
                }




                // Only intensity rendering layers receive a palette copy. Other layer types in the
                // list are left unchanged.
                IList<Views.ViewXY.PersistentSeriesRenderingLayerBase> rs = vXY.m_listPersistentSeriesRenderingLayers;

                for (Int32 n = 0; n < rs.Count; n++)
                {
                    if (rs[n] is Views.ViewXY.PersistentSeriesRenderingIntensityLayer)
                    {
                        ValueRangePalette newPalette = new ValueRangePalette();
                        newPalette.m_listSteps.Clear();
                        newPalette.m_dMinValue = theme.CustomPalette.m_dMinValue;

                        for (Int32 i = 0; i < theme.CustomPalette.m_listSteps.Count; i++)
                        {
                            newPalette.m_listSteps.Add(CopyTheStep(theme.CustomPalette.m_listSteps[i]));
                        }

                        (rs[n] as Views.ViewXY.PersistentSeriesRenderingIntensityLayer).m_palette = newPalette;
                    }
                }

                // A polygon's main fill is the accent colour at the theme's alpha level. Its
                // gradient is the accent blended toward uiGradientColor, at the same level.
                IList<SeriesXY.PolygonSeries> vPyls = vXY.m_listPolygonSeries;
                if (theme.m_multiColorSeries)
                {
                    uiAccentColor = CommonExtensions.ToArrayOf<RenderingDefinitions.ColorRD>(GetPalette(theme, vPyls.Count));
                }
                else
                {
                    uiAccentColor = CommonExtensions.ToArrayOf<RenderingDefinitions.ColorRD>(GetGradientPalette(theme, vPyls.Count, uiGridColor));
                }
                for (Int32 n = 0; n < vPyls.Count; n++)
                {
                    ChartTools.AssignColors(ref vPyls[n].m_fill.m_colorGradient, QuickColor(uiAccentColor[n].Blend(uiGradientColor, uiGradStrength), uiAlphaLevel), ref vPyls[n].m_fill.m_colorGradientUI);
                    ChartTools.AssignColors(ref vPyls[n].m_fill.m_color, QuickColor(uiAccentColor[n], uiAlphaLevel), ref vPyls[n].m_fill.m_colorUI);
                }

                // The palette is sized directly from m_listSampleDataBlockSeries. These series
                // take a single converted colour written to m_color, with no UI counterpart.
                if (theme.m_multiColorSeries)
                {
                    uiAccentColor = CommonExtensions.ToArrayOf<RenderingDefinitions.ColorRD>(GetPalette(theme, vXY.m_listSampleDataBlockSeries.Count));
                }
                else
                {
                    uiAccentColor = CommonExtensions.ToArrayOf<RenderingDefinitions.ColorRD>(GetGradientPalette(theme, vXY.m_listSampleDataBlockSeries.Count, uiGridColor));
                }
                for (Int32 n = 0; n < vXY.m_listSampleDataBlockSeries.Count; n++)
                {
                    vXY.m_listSampleDataBlockSeries[n].m_color = uiAccentColor[n].ToColor();
                }

                // Line collections receive only a line colour through ApplyColor; no palette is
                // copied and no point or fill colours are set.
                var vLcs = vXY.GetAllLineCollectionSeries();

                if (theme.m_multiColorSeries)
                {
                    uiAccentColor = CommonExtensions.ToArrayOf<RenderingDefinitions.ColorRD>(GetPalette(theme, vLcs.Count));
                }
                else
                {
                    uiAccentColor = CommonExtensions.ToArrayOf<RenderingDefinitions.ColorRD>(GetGradientPalette(theme, vLcs.Count, uiGridColor));
                }
                for (Int32 n = 0; n < vLcs.Count; n++)
                {
                    vLcs[n].m_lineStyle.ApplyColor(uiAccentColor[n]);
                }


                // Digital, lite freeform and lite line series each get one accent colour,
                // converted with ToColor and written as the m_color and m_colorRef pair. Each
                // group builds its own palette from its own count.
                IList<SeriesXY.DigitalLineSeries> vDlls = vXY.m_listDigitalLineSeries;
                if (theme.m_multiColorSeries)
                {
                    uiAccentColor = CommonExtensions.ToArrayOf<RenderingDefinitions.ColorRD>(GetPalette(theme, vDlls.Count));
                }
                else
                {
                    uiAccentColor = CommonExtensions.ToArrayOf<RenderingDefinitions.ColorRD>(GetGradientPalette(theme, vDlls.Count, uiGridColor));
                }
                for (Int32 n = 0; n < vDlls.Count; n++)
                {
                    ChartTools.AssignColors(ref vDlls[n].m_color, uiAccentColor[n].ToColor(), ref vDlls[n].m_colorRef);
                }

                IList<SeriesXY.LiteFreeformLineSeries> vLfls = vXY.m_listLiteFreeformLineSeries;
                if (theme.m_multiColorSeries)
                {
                    uiAccentColor = CommonExtensions.ToArrayOf<RenderingDefinitions.ColorRD>(GetPalette(theme, vLfls.Count));
                }
                else
                {
                    uiAccentColor = CommonExtensions.ToArrayOf<RenderingDefinitions.ColorRD>(GetGradientPalette(theme, vLfls.Count, uiGridColor));
                }
                for (Int32 n = 0; n < vLfls.Count; n++)
                {
                    ChartTools.AssignColors(ref vLfls[n].m_color, uiAccentColor[n].ToColor(), ref vLfls[n].m_colorRef);
                }

                IList<SeriesXY.LiteLineSeries> vLSs = vXY.m_listLiteLineSeries;
                if (theme.m_multiColorSeries)
                {
                    uiAccentColor = CommonExtensions.ToArrayOf<RenderingDefinitions.ColorRD>(GetPalette(theme, vLSs.Count));
                }
                else
                {
                    uiAccentColor = CommonExtensions.ToArrayOf<RenderingDefinitions.ColorRD>(GetGradientPalette(theme, vLSs.Count, uiGridColor));
                }
                for (Int32 n = 0; n < vLSs.Count; n++)
                {
                    ChartTools.AssignColors(ref vLSs[n].m_color, uiAccentColor[n].ToColor(), ref vLSs[n].m_colorRef);
                }

                // Each band fill is the accent colour blended toward uiGradientColor. The palette
                // is sized from vXY.Bands.
                var bands = vXY.Bands;

                if (theme.m_multiColorSeries)
                {
                    uiAccentColor = CommonExtensions.ToArrayOf<RenderingDefinitions.ColorRD>(GetPalette(theme, bands.Count));
                }
                else
                {
                    uiAccentColor = CommonExtensions.ToArrayOf<RenderingDefinitions.ColorRD>(GetGradientPalette(theme, bands.Count, uiGridColor));
                }
                for (Int32 n = 0; n < bands.Count; n++)
                {
                    ChartTools.AssignColors(ref bands[n].m_fill.m_color, uiAccentColor[n].Blend(uiGradientColor, uiGradStrength), ref bands[n].m_fill.m_colorUI);
                }

                // The high-low family gets a palette copy, a line colour and two fills. The
                // subtype checks below add colours only certain types use.
                IList<SeriesXY.HighLowSeriesBase> vHls = vXY.GetAllHighLowSeries();

                if (theme.m_multiColorSeries)
                {
                    uiAccentColor = CommonExtensions.ToArrayOf<RenderingDefinitions.ColorRD>(GetPalette(theme, vHls.Count));
                }
                else
                {
                    uiAccentColor = CommonExtensions.ToArrayOf<RenderingDefinitions.ColorRD>(GetGradientPalette(theme, vHls.Count, uiGridColor));
                }

                for (Int32 n = 0; n < vHls.Count; n++)
                {
                    ValueRangePalette newPalette = new ValueRangePalette();
                    newPalette.m_listSteps.Clear();
                    newPalette.m_dMinValue = theme.CustomPalette.m_dMinValue;

                    for (Int32 i = 0; i < theme.CustomPalette.m_listSteps.Count; i++)
                    {
                        newPalette.m_listSteps.Add(CopyTheStep(theme.CustomPalette.m_listSteps[i]));
                    }

                    vHls[n].m_palette = newPalette;

                    vHls[n].m_lineStyle.ApplyColor(uiAccentColor[n]);

                    // Area series also have a high-point style, which takes the accent colour
                    // lightened toward White.
                    if (vHls[n] is SeriesXY.AreaSeries)
                    {
                        ChartTools.AssignColors(ref (vHls[n] as SeriesXY.AreaSeries).m_pointStyleHigh.m_color1, uiAccentColor[n].Blend(RenderingDefinitions.ColorRD.White, uiGradStrength), ref (vHls[n] as SeriesXY.AreaSeries).m_pointStyleHigh.m_color1UI);
                    }

                    // The main fill uses the accent colour darkened toward Black and its gradient
                    // uses the accent lightened toward White, both at the theme's alpha level.
                    ChartTools.AssignColors(ref vHls[n].m_fill.m_color, QuickColor(uiAccentColor[n].Blend(RenderingDefinitions.ColorRD.Black, uiGradStrength), uiAlphaLevel), ref vHls[n].m_fill.m_colorUI);
                    ChartTools.AssignColors(ref vHls[n].m_fill.m_colorGradient, QuickColor(uiAccentColor[n].Blend(RenderingDefinitions.ColorRD.White, uiGradStrength), uiAlphaLevel), ref vHls[n].m_fill.m_colorGradientUI);

                    // HighLowSeries also draws a reverse fill and a low line. Each takes the
                    // matching normal colour passed through Invert, so the reverse area and low
                    // line are set apart from the normal area and high line.
                    if (vHls[n] is SeriesXY.HighLowSeries)
                    {
                        ChartTools.AssignColors(ref vHls[n].m_fillReverse.m_color, QuickColor(Invert(uiAccentColor[n].Blend(RenderingDefinitions.ColorRD.Black, uiGradStrength)), uiAlphaLevel), ref vHls[n].m_fillReverse.m_colorUI);
                        ChartTools.AssignColors(ref vHls[n].m_fillReverse.m_colorGradient, QuickColor(Invert(uiAccentColor[n].Blend(RenderingDefinitions.ColorRD.White, uiGradStrength)), uiAlphaLevel), ref vHls[n].m_fillReverse.m_colorGradientUI);

                        vHls[n].m_lineStyleLow.ApplyColor(Invert(uiAccentColor[n]));
                    }
                }

                // Bar fills are the accent colour shaded toward Black and toward White with no
                // alpha level applied, unlike the high-low and polygon fills.
                if (vXY.m_listBarSeries != null)
                {
                    if (theme.m_multiColorSeries)
                    {
                        uiAccentColor = CommonExtensions.ToArrayOf<RenderingDefinitions.ColorRD>(GetPalette(theme, vXY.m_listBarSeries.Count));
                    }
                    else
                    {
                        uiAccentColor = CommonExtensions.ToArrayOf<RenderingDefinitions.ColorRD>(GetGradientPalette(theme, vXY.m_listBarSeries.Count, uiGridColor));
                    }
                    for (Int32 n = 0; n < vXY.m_listBarSeries.Count; n++)
                    {
                        ChartTools.AssignColors(ref vXY.m_listBarSeries[n].m_fill.m_color, uiAccentColor[n].Blend(RenderingDefinitions.ColorRD.Black, uiGradStrength), ref vXY.m_listBarSeries[n].m_fill.m_colorUI);
                        ChartTools.AssignColors(ref vXY.m_listBarSeries[n].m_fill.m_colorGradient, uiAccentColor[n].Blend(RenderingDefinitions.ColorRD.White, uiGradStrength), ref vXY.m_listBarSeries[n].m_fill.m_colorGradientUI);
                    }
                }

                // Constant lines take the accent colour darkened toward Black by the gradient
                // strength.
                if (vXY.m_listConstantLineSeries != null)
                {
                    if (theme.m_multiColorSeries)
                    {
                        uiAccentColor = CommonExtensions.ToArrayOf<RenderingDefinitions.ColorRD>(GetPalette(theme, vXY.m_listConstantLineSeries.Count));
                    }
                    else
                    {
                        uiAccentColor = CommonExtensions.ToArrayOf<RenderingDefinitions.ColorRD>(GetGradientPalette(theme, vXY.m_listConstantLineSeries.Count, uiGridColor));
                    }
                    for (Int32 n = 0; n < vXY.m_listConstantLineSeries.Count; n++)
                    {
                        ChartTools.AssignColors(ref vXY.m_listConstantLineSeries[n].m_lineStyle.m_color, uiAccentColor[n].Blend(RenderingDefinitions.ColorRD.Black, uiGradStrength), ref vXY.m_listConstantLineSeries[n].m_lineStyle.m_colorUI);
                    }
                }

                // Cursors always use GetDistinctPalette, whatever the multi-colour setting, with
                // one entry per cursor.
                if (vXY.m_listCursors != null)
                {
                    uiAccentColor = CommonExtensions.ToArrayOf<RenderingDefinitions.ColorRD>(GetDistinctPalette(theme, vXY.m_listCursors.Count));

                    for (Int32 n = 0; n < vXY.m_listCursors.Count; n++)
                    {
                        ChartTools.AssignColors(ref vXY.m_listCursors[n].m_lineStyle.m_color, uiAccentColor[n], ref vXY.m_listCursors[n].m_lineStyle.m_colorUI);
                    }
                }

                // This branch reads the MultiColorSeries property, while the others read
                // m_multiColorSeries. Here AssignColorsFromUI takes the UI field first. In
                // single-colour mode the symbols use the theme marker colour and the labels use
                // uiLabelFontColor, which is white when ForceLabelsWhite holds.
                if (vXY.m_listChartEventMarkers != null)
                {
                    if (theme.MultiColorSeries)
                    {
                        uiAccentColor = CommonExtensions.ToArrayOf<RenderingDefinitions.ColorRD>(GetDistinctPalette(theme, vXY.m_listChartEventMarkers.Count));
                        for (Int32 n = 0; n < vXY.m_listChartEventMarkers.Count; n++)
                        {
                            ChartTools.AssignColorsFromUI(ref vXY.m_listChartEventMarkers[n].m_symbol.m_color1UI, uiAccentColor[n], ref vXY.m_listChartEventMarkers[n].m_symbol.m_color1);
                            ChartTools.AssignColorsFromUI(ref vXY.m_listChartEventMarkers[n].m_label.m_colorUI, uiAccentColor[n], ref vXY.m_listChartEventMarkers[n].m_label.m_color);
                        }
                    }
                    else
                    {
                        for (Int32 n = 0; n < vXY.m_listChartEventMarkers.Count; n++)
                        {
                            ChartTools.AssignColorsFromUI(ref vXY.m_listChartEventMarkers[n].m_symbol.m_color1UI, uiMarkerColor, ref vXY.m_listChartEventMarkers[n].m_symbol.m_color1);
                            ChartTools.AssignColorsFromUI(ref vXY.m_listChartEventMarkers[n].m_label.m_colorUI, uiLabelFontColor, ref vXY.m_listChartEventMarkers[n].m_label.m_color);
                        }
                    }

                }

                // Null entries in the legend box list are skipped. These XY boxes get converted
                // colours through AssignColorsFromUI, while the other views' legends receive
                // ColorRD values through AssignColors.
                if (vXY.m_listLegendBoxes != null)
                {
                    for (Int32 n = 0; n < vXY.m_listLegendBoxes.Count; n++)
                    {
                        if (vXY.m_listLegendBoxes[n] != null)
                        {


                            ChartTools.AssignColorsFromUI(ref vXY.m_listLegendBoxes[n].m_fill.m_colorUI, uiLegendFillColor.ToColor(), ref vXY.m_listLegendBoxes[n].m_fill.m_color);
                            ChartTools.AssignColorsFromUI(ref vXY.m_listLegendBoxes[n].m_fill.m_colorGradientUI, uiLegendFillGradientColor.ToColor(), ref vXY.m_listLegendBoxes[n].m_fill.m_colorGradient);
                            ChartTools.AssignColorsFromUI(ref vXY.m_listLegendBoxes[n].m_colorBorderUI, uiBorderColorLegend.ToColor(), ref vXY.m_listLegendBoxes[n].m_colorBorder);
                            ChartTools.AssignColorsFromUI(ref vXY.m_listLegendBoxes[n].m_colorCategoryUI, uiLegendCategoryColor.ToColor(), ref vXY.m_listLegendBoxes[n].m_colorCategory);
                            ChartTools.AssignColorsFromUI(ref vXY.m_listLegendBoxes[n].m_colorSeriesTitleUI, uiLegendFontColor.ToColor(), ref vXY.m_listLegendBoxes[n].m_colorSeriesTitle);
                            ChartTools.AssignColorsFromUI(ref vXY.m_listLegendBoxes[n].m_colorCheckBoxUI, uiLegendCheckBoxColor.ToColor(), ref vXY.m_listLegendBoxes[n].m_colorCheckBox);
                            ChartTools.AssignColorsFromUI(ref vXY.m_listLegendBoxes[n].m_colorCheckMarkUI, uiLegendCheckMarkColor.ToColor(), ref vXY.m_listLegendBoxes[n].m_colorCheckMark);
                            ChartTools.AssignColorsFromUI(ref vXY.m_listLegendBoxes[n].m_shadow.m_colorUI, uiLegendShadowColor.ToColor(), ref vXY.m_listLegendBoxes[n].m_shadow.m_color);
                            ChartTools.AssignColorsFromUI(ref vXY.m_listLegendBoxes[n].m_colorSeriesValueUI, uiLegendSeriesValueColor.ToColor(), ref vXY.m_listLegendBoxes[n].m_colorSeriesValue);
                            ChartTools.AssignColorsFromUI(ref vXY.m_listLegendBoxes[n].m_colorUnitsUI, uiLegendSeriesUnitsColor.ToColor(), ref vXY.m_listLegendBoxes[n].m_colorUnits);
                        }
                    }
                }

                // The result table text colour is applied only when both the data cursor and its
                // results object exist. It comes straight from the theme, not from any derived
                // colour.
                if (vXY.m_dataCursor != null)
                {
                    if (vXY.m_dataCursor.m_results != null)
                    {
                        vXY.m_dataCursor.m_results.SetTableTextColor(theme.DataCursorResultTableTextColor);
                    }
                }

            }

            // The 3D block covers axes, walls, series, polygons, rectangles, annotations and the
            // 3D legend box.
            if (this.m_view3D != null)
            {
                Views.View3D.View3D v3D = this.m_view3D;

                // The 3D axes are colourised by the same multi-colour-axis and ForceLabelsWhite
                // rules as the XY axes, with one palette sized to all 3D axes.
                List<Axes.Axis3DBase> a3Ds = v3D.GetAxes();
                if (theme.m_multiColorSeries)
                {
                    uiAccentColor = CommonExtensions.ToArrayOf<RenderingDefinitions.ColorRD>(GetPalette(theme, a3Ds.Count));
                }
                else
                {
                    uiAccentColor = CommonExtensions.ToArrayOf<RenderingDefinitions.ColorRD>(GetGradientPalette(theme, a3Ds.Count, uiGridColor));
                }
                for (Int32 n = 0; n < a3Ds.Count; n++)
                {
                    RenderingDefinitions.ColorRD uiAxisColor3D = uiAxisColor;
                    RenderingDefinitions.ColorRD uiLabelFontColor3D = uiLabelFontColorUndefault;
                    RenderingDefinitions.ColorRD uiGridColor3D = uiAxisColor;

                    if (theme.MultiColorAxis)
                    {
                        uiAxisColor3D = uiAccentColor[n].Blend(uiZoomColor, 50);

                        if (!theme.ForceLabelsWhite)
                        {
                            uiLabelFontColor3D = uiAxisColor3D;
                        }

                        uiGridColor3D = uiLabelFontColor3D.Blend(uiAxisColor3D, 50);
                    }

                    // The 3D axes use AssignColorsFromUI, with the UI field first and converted
                    // colours. The axis drag nib takes the lightened shade that the XY and polar
                    // axes give their scale nib.
                    ChartTools.AssignColorsFromUI(ref a3Ds[n].m_axisColorUI, uiAxisColor3D.ToColor(), ref a3Ds[n].m_axisColor);
                    ChartTools.AssignColorsFromUI(ref a3Ds[n].m_title.m_colorUI, uiAxisColor3D.ToColor(), ref a3Ds[n].m_title.m_color);
                    ChartTools.AssignColorsFromUI(ref a3Ds[n].m_majorTickStyle.m_colorUI, QuickColor(uiGridColor3D, uiMajorAlpha), ref a3Ds[n].m_majorTickStyle.m_color);
                    ChartTools.AssignColorsFromUI(ref a3Ds[n].m_minorTickStyle.m_colorUI, QuickColor(uiGridColor3D, uiMinorAlpha), ref a3Ds[n].m_minorTickStyle.m_color);
                    ChartTools.AssignColorsFromUI(ref a3Ds[n].m_labelsFontColorUI, uiLabelFontColor3D.ToColor(), ref a3Ds[n].m_labelsFontColor);
                    ChartTools.AssignColorsFromUI(ref a3Ds[n].m_axisDragNib.m_colorUI, uiAxisColor3D.Blend(RenderingDefinitions.ColorRD.White, 30).ToColor(), ref a3Ds[n].m_axisDragNib.m_color);
                    ChartTools.AssignColorsFromUI(ref a3Ds[n].m_majorGrid.m_colorUI, QuickColor(uiGridColor3D, uiMeAlpha), ref a3Ds[n].m_majorGrid.m_color);
                    ChartTools.AssignColorsFromUI(ref a3Ds[n].m_minorGrid.m_colorUI, QuickColor(uiGridColor3D, uiSeAlpha), ref a3Ds[n].m_minorGrid.m_color);
                }




                // All wall colours come from the theme's View3DWallsColoring except the fifth
                // argument, which is read from the back wall's current material. That colour is
                // passed along as it is rather than replaced by a theme value.
                SetWallsColoring(v3D, theme.View3DWallsColoring.Ambient, theme.View3DWallsColoring.Diffuse,
                            theme.View3DWallsColoring.Emissive, theme.View3DWallsColoring.Specular,
                            v3D.m_wallBack.m_material.m_data.SpecularColor, theme.View3DWallsColoring.GridStrip1,
                            theme.View3DWallsColoring.GridStrip2);


                // One palette is built for the full 3D series count, but bar and line series index
                // it with separate counters that only advance for their own type.
                var vS3Ds = v3D.GetAll3DSeries();

                if (theme.m_multiColorSeries)
                {
                    uiAccentColor = CommonExtensions.ToArrayOf<RenderingDefinitions.ColorRD>(GetPalette(theme, vS3Ds.Count));
                }
                else
                {
                    uiAccentColor = CommonExtensions.ToArrayOf<RenderingDefinitions.ColorRD>(GetGradientPalette(theme, vS3Ds.Count, uiGridColor));
                }
                // Traced for series [bar, line, bar, surface]: the first bar takes entry 0, the
                // line also takes entry 0, and the second bar takes entry 1. The surface series
                // uses no entry. A counter can never exceed the total count, so indexing stays in
                // range.
                Int32 intBarSeries = 0, intLineSeries = 0;
                for (Int32 n = 0; n < vS3Ds.Count; n++)
                {
                    if (vS3Ds[n] is Series3D.BarSeries3D)
                    {
                        ChartTools.AssignColorsFromUI(ref (vS3Ds[n] as Series3D.BarSeries3D).m_material.m_diffuseColorUI, uiAccentColor[intBarSeries], ref (vS3Ds[n] as Series3D.BarSeries3D).m_material.m_data.DiffuseColor);
                        intBarSeries++;
                    }
                    else if (vS3Ds[n] is Series3D.PointLineSeries3D)
                    {
                        ChartTools.AssignColors(ref (vS3Ds[n] as Series3D.PointLineSeries3D).m_lineStyle.m_color, uiAccentColor[intLineSeries], ref (vS3Ds[n] as Series3D.PointLineSeries3D).m_lineStyle.m_colorUI);
                        ChartTools.AssignColorsFromUI(ref (vS3Ds[n] as Series3D.PointLineSeries3D).m_material.m_diffuseColorUI, uiAccentColor[intLineSeries], ref (vS3Ds[n] as Series3D.PointLineSeries3D).m_material.m_data.DiffuseColor);
                        intLineSeries++;
                    }
                    else if (vS3Ds[n] is Series3D.SurfaceGridSeries3D)
                    {
                        // Surface grid, surface mesh and waterfall series each get their own
                        // palette copy, built the same way as in the XY view. Other 3D series
                        // types are given no colour in this loop.
                        ValueRangePalette newPalette = new ValueRangePalette();
                        newPalette.m_listSteps.Clear();
                        newPalette.m_dMinValue = theme.CustomPalette.m_dMinValue;

                        for (Int32 i = 0; i < theme.CustomPalette.m_listSteps.Count; i++)
                        {
                            newPalette.m_listSteps.Add(CopyTheStep(theme.CustomPalette.m_listSteps[i]));
                        }

                        (vS3Ds[n] as Series3D.SurfaceGridSeries3D).m_palette = newPalette;
                    }
                    else if (vS3Ds[n] is Series3D.SurfaceMeshSeries3D)
                    {
                        ValueRangePalette newPalette = new ValueRangePalette();
                        newPalette.m_listSteps.Clear();
                        newPalette.m_dMinValue = theme.CustomPalette.m_dMinValue;

                        for (Int32 i = 0; i < theme.CustomPalette.m_listSteps.Count; i++)
                        {
                            newPalette.m_listSteps.Add(CopyTheStep(theme.CustomPalette.m_listSteps[i]));
                        }

                        (vS3Ds[n] as Series3D.SurfaceMeshSeries3D).m_palette = newPalette;
                    }
                    else if (vS3Ds[n] is Series3D.WaterfallSeries3D)
                    {
                        ValueRangePalette newPalette = new ValueRangePalette();
                        newPalette.m_listSteps.Clear();
                        newPalette.m_dMinValue = theme.CustomPalette.m_dMinValue;

                        for (Int32 i = 0; i < theme.CustomPalette.m_listSteps.Count; i++)
                        {
                            newPalette.m_listSteps.Add(CopyTheStep(theme.CustomPalette.m_listSteps[i]));
                        }

                        (vS3Ds[n] as Series3D.WaterfallSeries3D).m_palette = newPalette;
                    }
                }
                // Each 3D polygon's diffuse material colour is its accent colour at the theme
                // alpha level.
                List<Views.View3D.Polygon3D> vHs = v3D.Polygons;

                if (theme.m_multiColorSeries)
                {
                    uiAccentColor = CommonExtensions.ToArrayOf<RenderingDefinitions.ColorRD>(GetPalette(theme, vHs.Count));
                }
                else
                {
                    uiAccentColor = CommonExtensions.ToArrayOf<RenderingDefinitions.ColorRD>(GetGradientPalette(theme, vHs.Count, uiGridColor));
                }
                for (Int32 n = 0; n < vHs.Count; n++)
                {
                    ChartTools.AssignColors(ref vHs[n].m_material.m_data.DiffuseColor, QuickColor(uiAccentColor[n], uiAlphaLevel), ref vHs[n].m_material.m_diffuseColorUI);
                }

                // 3D rectangles are treated like 3D polygons, but the colour lands in the fill's
                // material.
                var recs = v3D.Rectangles;

                if (theme.m_multiColorSeries)
                {
                    uiAccentColor = CommonExtensions.ToArrayOf<RenderingDefinitions.ColorRD>(GetPalette(theme, recs.Count));
                }
                else
                {
                    uiAccentColor = CommonExtensions.ToArrayOf<RenderingDefinitions.ColorRD>(GetGradientPalette(theme, recs.Count, uiGridColor));
                }
                for (Int32 n = 0; n < recs.Count; n++)
                {
                    ChartTools.AssignColors(ref recs[n].m_rectangleFill.m_material.m_data.DiffuseColor, QuickColor(uiAccentColor[n], uiAlphaLevel), ref recs[n].m_rectangleFill.m_material.m_diffuseColorUI);
                }

                // The 3D annotation list is read with no null check, unlike the XY and pie lists.
                var anns = v3D.m_listAnnotations;
                for (Int32 n = 0; n < anns.Count; n++)
                {
                    ChartTools.AssignColors(ref anns[n].m_lineStyleBorder.m_color, uiAnnLine, ref anns[n].m_lineStyleBorder.m_colorUI);
                    ChartTools.AssignColors(ref anns[n].m_lineStyleArrow.m_color, uiAnnArrow, ref anns[n].m_lineStyleArrow.m_colorUI);
                    ChartTools.AssignColors(ref anns[n].m_fill.m_color, uiAnnFill, ref anns[n].m_fill.m_colorUI);
                    ChartTools.AssignColors(ref anns[n].m_fill.m_colorGradient, uiAnnBox, ref anns[n].m_fill.m_colorGradientUI);
                    ChartTools.AssignColors(ref anns[n].m_textStyle.m_color, uiAnnText, ref anns[n].m_textStyle.m_colorUI);
                }

                // The 3D legend box takes the shared legend set as ColorRD values through
                // AssignColors, with no ToColor conversion.
                ChartTools.AssignColors(ref v3D.m_legendBox3D.m_fill.m_color, uiLegendFillColor, ref v3D.m_legendBox3D.m_fill.m_colorUI);
                ChartTools.AssignColors(ref v3D.m_legendBox3D.m_fill.m_colorGradient, uiLegendFillGradientColor, ref v3D.m_legendBox3D.m_fill.m_colorGradientUI);
                ChartTools.AssignColors(ref v3D.m_legendBox3D.m_colorBorder, uiBorderColorLegend, ref v3D.m_legendBox3D.m_colorBorderUI);
                ChartTools.AssignColors(ref v3D.m_legendBox3D.m_colorCategory, uiLegendCategoryColor, ref v3D.m_legendBox3D.m_colorCategoryUI);
                ChartTools.AssignColors(ref v3D.m_legendBox3D.m_colorSeriesTitle, uiLegendFontColor, ref v3D.m_legendBox3D.m_colorSeriesTitleUI);
                ChartTools.AssignColors(ref v3D.m_legendBox3D.m_colorCheckBox, uiLegendCheckBoxColor, ref v3D.m_legendBox3D.m_colorCheckBoxUI);
                ChartTools.AssignColors(ref v3D.m_legendBox3D.m_colorCheckMark, uiLegendCheckMarkColor, ref v3D.m_legendBox3D.m_colorCheckMarkUI);
                ChartTools.AssignColors(ref v3D.m_legendBox3D.m_shadow.m_color, uiLegendShadowColor, ref v3D.m_legendBox3D.m_shadow.m_colorUI);
                ChartTools.AssignColors(ref v3D.m_legendBox3D.m_colorSeriesValue, uiLegendSeriesValueColor, ref v3D.m_legendBox3D.m_colorSeriesValueUI);
                ChartTools.AssignColors(ref v3D.m_legendBox3D.m_colorUnits, uiLegendSeriesUnitsColor, ref v3D.m_legendBox3D.m_colorUnitsUI);

            }


            // The polar block styles the graph fill, zoom rectangles, series, markers, sectors,
            // annotations, axes and legend.
            if (this.m_viewPolar != null)
            {
                Views.ViewPolar.ViewPolar vPolar = this.m_viewPolar;

                if (vPolar.m_fillGraph != null)
                {
                    ChartTools.AssignColors(ref vPolar.m_fillGraph.m_color, uiViewBK, ref vPolar.m_fillGraph.m_colorUI);
                    ChartTools.AssignColors(ref vPolar.m_fillGraph.m_colorGradient, uiViewBKGradient, ref vPolar.m_fillGraph.m_colorGradientUI);
                }


                // The zoom options object comes from a call rather than a field, and it and each
                // of its four parts are null-checked.
                var zpor = vPolar.GetZoomPanOptions();

                if (zpor != null)
                {
                    if (zpor.m_zoomRectLine != null)
                    {
                        ChartTools.AssignColors(ref zpor.m_zoomRectLine.m_color, uiZoomBordLine, ref zpor.m_zoomRectLine.m_colorUI);
                    }

                    if (zpor.m_zoomRectFill != null)
                    {
                        ChartTools.AssignColors(ref zpor.m_zoomRectFill.m_color, uiZoomFill, ref zpor.m_zoomRectFill.m_colorUI);
                    }

                    if (zpor.m_zoomOutRectLine != null)
                    {
                        ChartTools.AssignColors(ref zpor.m_zoomOutRectLine.m_color, uiZoomBordLineOut, ref zpor.m_zoomOutRectLine.m_colorUI);
                    }

                    if (zpor.m_zoomOutRectFill != null)
                    {
                        ChartTools.AssignColors(ref zpor.m_zoomOutRectFill.m_color, uiZoomFillOut, ref zpor.m_zoomOutRectFill.m_colorUI);
                    }
                }

                // The area and line series lists are read together, but each group gets a palette
                // built from its own count.
                var areaSeriesList = vPolar.m_listAreaSeriesPolar;
                var lineSeriesList = vPolar.m_listPolarLineSeries;

                if (theme.m_multiColorSeries)
                {
                    uiAccentColor = CommonExtensions.ToArrayOf<RenderingDefinitions.ColorRD>(GetPalette(theme, areaSeriesList.Count));
                }
                else
                {
                    uiAccentColor = CommonExtensions.ToArrayOf<RenderingDefinitions.ColorRD>(GetGradientPalette(theme, areaSeriesList.Count, uiGridColor));
                }

                for (Int32 n = 0; n < areaSeriesList.Count; n++)
                {
                    ValueRangePalette newPalette = new ValueRangePalette();
                    newPalette.m_listSteps.Clear();
                    newPalette.m_dMinValue = theme.CustomPalette.m_dMinValue;

                    for (Int32 i = 0; i < theme.CustomPalette.m_listSteps.Count; i++)
                    {
                        newPalette.m_listSteps.Add(CopyTheStep(theme.CustomPalette.m_listSteps[i]));
                    }

                    areaSeriesList[n].m_palette = newPalette;

                    // The area fill is the accent colour at the theme alpha level. The outline is
                    // the accent colour lightened toward White.
                    ChartTools.AssignColors(ref areaSeriesList[n].m_fillColor, QuickColor(uiAccentColor[n], uiAlphaLevel), ref areaSeriesList[n].m_fillColorUI);
                    ChartTools.AssignColors(ref areaSeriesList[n].m_lineStyle.m_color, uiAccentColor[n].Blend(RenderingDefinitions.ColorRD.White, uiGradStrength), ref areaSeriesList[n].m_lineStyle.m_colorUI);
                }

                if (theme.m_multiColorSeries)
                {
                    uiAccentColor = CommonExtensions.ToArrayOf<RenderingDefinitions.ColorRD>(GetPalette(theme, lineSeriesList.Count));
                }
                else
                {
                    uiAccentColor = CommonExtensions.ToArrayOf<RenderingDefinitions.ColorRD>(GetGradientPalette(theme, lineSeriesList.Count, uiGridColor));
                }
                for (Int32 n = 0; n < lineSeriesList.Count; n++)
                {
                    // A polar line series takes the raw accent colour for its line and a lightened
                    // one for its points, then receives a palette copy like the XY line series.
                    ChartTools.AssignColors(ref lineSeriesList[n].m_lineStyle.m_color, uiAccentColor[n], ref lineSeriesList[n].m_lineStyle.m_colorUI);
                    ChartTools.AssignColors(ref lineSeriesList[n].m_pointStyle.m_color1, uiAccentColor[n].Blend(RenderingDefinitions.ColorRD.White, uiGradStrength), ref lineSeriesList[n].m_pointStyle.m_color1UI);

                    ValueRangePalette newPalette = new ValueRangePalette();
                    newPalette.m_listSteps.Clear();
                    newPalette.m_dMinValue = theme.CustomPalette.MinValue;

                    for (Int32 i = 0; i < theme.CustomPalette.Steps.Count; i++)
                    {
                        newPalette.m_listSteps.Add(CopyTheStep(theme.CustomPalette.m_listSteps[i]));
                    }

                    lineSeriesList[n].m_palette = newPalette;
                }

                // The palette is built in both modes, but the loop reads it only when the
                // MultiColorSeries property is true. Otherwise every marker symbol takes the
                // single theme marker colour.
                var cyclePointers = vPolar.m_listEventMarkers;
                if (theme.m_multiColorSeries)
                {
                    uiAccentColor = CommonExtensions.ToArrayOf<RenderingDefinitions.ColorRD>(GetPalette(theme, cyclePointers.Count));
                }
                else
                {
                    uiAccentColor = CommonExtensions.ToArrayOf<RenderingDefinitions.ColorRD>(GetGradientPalette(theme, cyclePointers.Count, uiGridColor));
                }
                for (Int32 n = 0; n < cyclePointers.Count; n++)
                {
                    if (theme.MultiColorSeries)
                    {
                        ChartTools.AssignColors(ref cyclePointers[n].m_symbol.m_color1, uiAccentColor[n], ref cyclePointers[n].m_symbol.m_color1UI);
                    }
                    else
                    {
                        ChartTools.AssignColors(ref cyclePointers[n].m_symbol.m_color1, uiMarkerColor, ref cyclePointers[n].m_symbol.m_color1UI);
                    }
                }


                // Sectors follow the same pattern: per-sector accent colours at the theme alpha
                // level, or the theme's single sector colour at that level.
                var pss = vPolar.m_listSectors;
                if (theme.m_multiColorSeries)
                {
                    uiAccentColor = CommonExtensions.ToArrayOf<RenderingDefinitions.ColorRD>(GetPalette(theme, pss.Count));
                }
                else
                {
                    uiAccentColor = CommonExtensions.ToArrayOf<RenderingDefinitions.ColorRD>(GetGradientPalette(theme, pss.Count, uiGridColor));
                }
                for (Int32 n = 0; n < pss.Count; n++)
                {
                    if (theme.MultiColorSeries)
                    {
                        ChartTools.AssignColors(ref pss[n].m_fill.m_color, QuickColor(uiAccentColor[n], uiAlphaLevel), ref pss[n].m_fill.m_colorUI);
                    }
                    else
                    {
                        ChartTools.AssignColors(ref pss[n].m_fill.m_color, QuickColor(uiPolarSectorColor, uiAlphaLevel), ref pss[n].m_fill.m_colorUI);
                    }
                }

                for (Int32 n = 0; n < vPolar.m_listAnnotations.Count; n++)
                {
                    ChartTools.AssignColors(ref vPolar.m_listAnnotations[n].m_lineStyleBorder.m_color, uiAnnLine, ref vPolar.m_listAnnotations[n].m_lineStyleBorder.m_colorUI);
                    ChartTools.AssignColors(ref vPolar.m_listAnnotations[n].m_lineStyleArrow.m_color, uiAnnArrow, ref vPolar.m_listAnnotations[n].m_lineStyleArrow.m_colorUI);
                    ChartTools.AssignColors(ref vPolar.m_listAnnotations[n].m_fill.m_color, uiAnnFill, ref vPolar.m_listAnnotations[n].m_fill.m_colorUI);
                    ChartTools.AssignColors(ref vPolar.m_listAnnotations[n].m_fill.m_colorGradient, uiAnnBox, ref vPolar.m_listAnnotations[n].m_fill.m_colorGradientUI);
                    ChartTools.AssignColors(ref vPolar.m_listAnnotations[n].m_textStyle.m_color, uiAnnText, ref vPolar.m_listAnnotations[n].m_textStyle.m_colorUI);
                }


                // One palette is requested with one entry per polar axis.
                if (theme.m_multiColorSeries)
                {
                    uiAccentColor = CommonExtensions.ToArrayOf<RenderingDefinitions.ColorRD>(GetPalette(theme, vPolar.Axes.Count));
                }
                else
                {
                    uiAccentColor = CommonExtensions.ToArrayOf<RenderingDefinitions.ColorRD>(GetGradientPalette(theme, vPolar.Axes.Count, uiGridColor));
                }
                // The loop runs over the palette length rather than Axes.Count. The two must match
                // for every axis to be styled and for Axes[n] to stay within range.
                for (Int32 n = 0; n < uiAccentColor.Length; n++)
                {
                    RenderingDefinitions.ColorRD uiAxisColor3D = uiAxisColor;
                    RenderingDefinitions.ColorRD uiLabelFontColor3D = uiLabelFontColorUndefault;
                    RenderingDefinitions.ColorRD uiGridColor3D = uiAxisColor;

                    if (theme.MultiColorAxis)
                    {
                        uiAxisColor3D = uiAccentColor[n].Blend(uiZoomColor, 50);

                        if (!theme.ForceLabelsWhite)
                        {
                            uiLabelFontColor3D = uiAxisColor3D;
                        }

                        uiGridColor3D = uiLabelFontColor3D.Blend(uiAxisColor3D, 50);
                    }

                    // Polar axes take the same per-axis colours as the XY axes. The units, the
                    // angular grid, and the label colour of each grid (angular, major and minor)
                    // are also set. The angular grid uses the major-grid level of 80.
                    ChartTools.AssignColors(ref vPolar.Axes[n].m_axisColor, uiAxisColor3D, ref vPolar.Axes[n].m_axisColorUI);
                    ChartTools.AssignColors(ref vPolar.Axes[n].m_units.m_color, uiAxisColor3D, ref vPolar.Axes[n].m_units.m_colorUI);
                    ChartTools.AssignColors(ref vPolar.Axes[n].m_gridOptionsAngular.m_color, QuickColor(uiGridColor3D, uiMeAlpha), ref vPolar.Axes[n].m_gridOptionsAngular.m_colorUI);
                    ChartTools.AssignColors(ref vPolar.Axes[n].m_gridOptionsAngular.m_colLabelColor, uiLabelFontColor3D, ref vPolar.Axes[n].m_gridOptionsAngular.m_colLabelColorUI);
                    ChartTools.AssignColors(ref vPolar.Axes[n].m_title.m_color, uiAxisColor3D, ref vPolar.Axes[n].m_title.m_colorUI);
                    ChartTools.AssignColors(ref vPolar.Axes[n].m_scaleNib.m_color, uiAxisColor3D.Blend(RenderingDefinitions.ColorRD.White, 30), ref vPolar.Axes[n].m_scaleNib.m_colorUI);
                    ChartTools.AssignColors(ref vPolar.Axes[n].m_majorGrid.m_colLabelColor, uiLabelFontColor3D, ref vPolar.Axes[n].m_majorGrid.m_colLabelColorUI);
                    ChartTools.AssignColors(ref vPolar.Axes[n].m_minorGrid.m_colLabelColor, uiLabelFontColor3D, ref vPolar.Axes[n].m_minorGrid.m_colLabelColorUI);
                    ChartTools.AssignColors(ref vPolar.Axes[n].m_majorTickStyle.m_color, QuickColor(uiGridColor3D, uiMajorAlpha), ref vPolar.Axes[n].m_majorTickStyle.m_colorUI);
                    ChartTools.AssignColors(ref vPolar.Axes[n].m_minorTickStyle.m_color, QuickColor(uiGridColor3D, uiMinorAlpha), ref vPolar.Axes[n].m_minorTickStyle.m_colorUI);
                    ChartTools.AssignColors(ref vPolar.Axes[n].m_majorGrid.m_color, QuickColor(uiGridColor3D, uiMeAlpha), ref vPolar.Axes[n].m_majorGrid.m_colorUI);
                    ChartTools.AssignColors(ref vPolar.Axes[n].m_minorGrid.m_color, QuickColor(uiGridColor3D, uiSeAlpha), ref vPolar.Axes[n].m_minorGrid.m_colorUI);
                }

                // The polar legend box is optional, and when present it gets the full shared
                // legend set.
                if (vPolar.m_legendBox != null)
                {
                    ChartTools.AssignColors(ref vPolar.m_legendBox.m_fill.m_color, uiLegendFillColor, ref vPolar.m_legendBox.m_fill.m_colorUI);
                    ChartTools.AssignColors(ref vPolar.m_legendBox.m_fill.m_colorGradient, uiLegendFillGradientColor, ref vPolar.m_legendBox.m_fill.m_colorGradientUI);
                    ChartTools.AssignColors(ref vPolar.m_legendBox.m_colorBorder, uiBorderColorLegend, ref vPolar.m_legendBox.m_colorBorderUI);
                    ChartTools.AssignColors(ref vPolar.m_legendBox.m_colorCategory, uiLegendCategoryColor, ref vPolar.m_legendBox.m_colorCategoryUI);
                    ChartTools.AssignColors(ref vPolar.m_legendBox.m_colorSeriesTitle, uiLegendFontColor, ref vPolar.m_legendBox.m_colorSeriesTitleUI);
                    ChartTools.AssignColors(ref vPolar.m_legendBox.m_colorCheckBox, uiLegendCheckBoxColor, ref vPolar.m_legendBox.m_colorCheckBoxUI);
                    ChartTools.AssignColors(ref vPolar.m_legendBox.m_colorCheckMark, uiLegendCheckMarkColor, ref vPolar.m_legendBox.m_colorCheckMarkUI);
                    ChartTools.AssignColors(ref vPolar.m_legendBox.m_shadow.m_color, uiLegendShadowColor, ref vPolar.m_legendBox.m_shadow.m_colorUI);
                    ChartTools.AssignColors(ref vPolar.m_legendBox.m_colorSeriesValue, uiLegendSeriesValueColor, ref vPolar.m_legendBox.m_colorSeriesValueUI);
                    ChartTools.AssignColors(ref vPolar.m_legendBox.m_colorUnits, uiLegendSeriesUnitsColor, ref vPolar.m_legendBox.m_colorUnitsUI);
                }
            }

            // The Smith view has one axis, so its axis colours come from a one-entry palette
            // rather than from a loop.
            if (this.m_viewSmith != null)
            {
                Views.ViewSmith.ViewSmith vSmith = this.m_viewSmith;

                if (vSmith.m_fillGraph != null)
                {
                    ChartTools.AssignColors(ref vSmith.m_fillGraph.m_color, uiViewBK, ref vSmith.m_fillGraph.m_colorUI);
                    ChartTools.AssignColors(ref vSmith.m_fillGraph.m_colorGradient, uiViewBKGradient, ref vSmith.m_fillGraph.m_colorGradientUI);
                }


                var zpor = vSmith.GetZoomPanOptions();

                if (zpor != null)
                {
                    if (zpor.m_zoomRectLine != null)
                    {
                        ChartTools.AssignColors(ref zpor.m_zoomRectLine.m_color, uiZoomBordLine, ref zpor.m_zoomRectLine.m_colorUI);
                    }

                    if (zpor.m_zoomRectFill != null)
                    {
                        ChartTools.AssignColors(ref zpor.m_zoomRectFill.m_color, uiZoomFill, ref zpor.m_zoomRectFill.m_colorUI);
                    }

                    if (zpor.m_zoomOutRectLine != null)
                    {
                        ChartTools.AssignColors(ref zpor.m_zoomOutRectLine.m_color, uiZoomBordLineOut, ref zpor.m_zoomOutRectLine.m_colorUI);
                    }

                    if (zpor.m_zoomOutRectFill != null)
                    {
                        ChartTools.AssignColors(ref zpor.m_zoomOutRectFill.m_color, uiZoomFillOut, ref zpor.m_zoomOutRectFill.m_colorUI);
                    }
                }

                for (Int32 n = 0; n < vSmith.m_listAnnotations.Count; n++)
                {
                    ChartTools.AssignColors(ref vSmith.m_listAnnotations[n].m_lineStyleBorder.m_color, uiAnnLine, ref vSmith.m_listAnnotations[n].m_lineStyleBorder.m_colorUI);
                    ChartTools.AssignColors(ref vSmith.m_listAnnotations[n].m_lineStyleArrow.m_color, uiAnnArrow, ref vSmith.m_listAnnotations[n].m_lineStyleArrow.m_colorUI);
                    ChartTools.AssignColors(ref vSmith.m_listAnnotations[n].m_fill.m_color, uiAnnFill, ref vSmith.m_listAnnotations[n].m_fill.m_colorUI);
                    ChartTools.AssignColors(ref vSmith.m_listAnnotations[n].m_fill.m_colorGradient, uiAnnBox, ref vSmith.m_listAnnotations[n].m_fill.m_colorGradientUI);
                    ChartTools.AssignColors(ref vSmith.m_listAnnotations[n].m_textStyle.m_color, uiAnnText, ref vSmith.m_listAnnotations[n].m_textStyle.m_colorUI);
                }

                // Smith line points are lightened toward White by a fixed 20, not by the theme's
                // gradient strength as the polar points are.
                var lineSeriesList = vSmith.GetLineSeriesCollection();

                if (theme.m_multiColorSeries)
                {
                    uiAccentColor = CommonExtensions.ToArrayOf<RenderingDefinitions.ColorRD>(GetPalette(theme, lineSeriesList.Count));
                }
                else
                {
                    uiAccentColor = CommonExtensions.ToArrayOf<RenderingDefinitions.ColorRD>(GetGradientPalette(theme, lineSeriesList.Count, uiGridColor));
                }
                for (Int32 n = 0; n < lineSeriesList.Count; n++)
                {
                    ChartTools.AssignColors(ref lineSeriesList[n].m_lineStyle.m_color, uiAccentColor[n], ref lineSeriesList[n].m_lineStyle.m_colorUI);
                    ChartTools.AssignColors(ref lineSeriesList[n].m_pointStyle.m_color1, uiAccentColor[n].Blend(RenderingDefinitions.ColorRD.White, 20), ref lineSeriesList[n].m_pointStyle.m_color1UI);
                }


                // Smith event markers always take palette colours; there is no
                // single-marker-colour fallback as in the polar view.
                var cyclePointers = vSmith.m_listEventMarkers;

                if (theme.m_multiColorSeries)
                {
                    uiAccentColor = CommonExtensions.ToArrayOf<RenderingDefinitions.ColorRD>(GetPalette(theme, cyclePointers.Count));
                }
                else
                {
                    uiAccentColor = CommonExtensions.ToArrayOf<RenderingDefinitions.ColorRD>(GetGradientPalette(theme, cyclePointers.Count, uiGridColor));
                }
                for (Int32 n = 0; n < cyclePointers.Count; n++)
                {
                    ChartTools.AssignColors(ref cyclePointers[n].m_symbol.m_color1, uiAccentColor[n], ref cyclePointers[n].m_symbol.m_color1UI);
                }

                // A palette of one entry is built for the lone Smith axis, so entry 0 supplies its
                // multi-colour-axis colour.
                if (theme.m_multiColorSeries)
                {
                    uiAccentColor = CommonExtensions.ToArrayOf<RenderingDefinitions.ColorRD>(GetPalette(theme, 1));
                }
                else
                {
                    uiAccentColor = CommonExtensions.ToArrayOf<RenderingDefinitions.ColorRD>(GetGradientPalette(theme, 1, uiGridColor));
                }

                RenderingDefinitions.ColorRD uiAxisColorSm = uiAxisColor;
                RenderingDefinitions.ColorRD uiLabelFontColorSm = uiLabelFontColorUndefault;
                RenderingDefinitions.ColorRD uiGridColorSm = uiAxisColor;

                if (theme.MultiColorAxis)
                {
                    uiAxisColorSm = uiAccentColor[0].Blend(uiZoomColor, 50);

                    if (!theme.ForceLabelsWhite)
                    {
                        uiLabelFontColorSm = uiAxisColorSm;
                    }

                    uiGridColorSm = uiLabelFontColorSm.Blend(uiAxisColorSm, 50);
                }

                // The real, imaginary and angular grids all take the grid base at the major-grid
                // level of 80. The angular ticks take the major-tick level of 160, and the grid
                // labels take the label colour.
                ChartTools.AssignColors(ref vSmith.m_Axis.m_GridOptionsReal.m_color, QuickColor(uiGridColorSm, uiMeAlpha), ref vSmith.m_Axis.m_GridOptionsReal.m_colorUI);
                ChartTools.AssignColors(ref vSmith.m_Axis.m_gridOptionsAngular.m_color, QuickColor(uiGridColorSm, uiMeAlpha), ref vSmith.m_Axis.m_gridOptionsAngular.m_colorUI);
                ChartTools.AssignColors(ref vSmith.m_Axis.m_gridOptionsAngular.m_colLabelColor, uiLabelFontColorSm, ref vSmith.m_Axis.m_gridOptionsAngular.m_colLabelColorUI);
                ChartTools.AssignColors(ref vSmith.m_Axis.m_AngularTickStyle.m_color, QuickColor(uiGridColorSm, uiMajorAlpha), ref vSmith.m_Axis.m_AngularTickStyle.m_colorUI);
                ChartTools.AssignColors(ref vSmith.m_Axis.m_GridOptionsReal.m_colLabelColor, uiLabelFontColorSm, ref vSmith.m_Axis.m_GridOptionsReal.m_colLabelColorUI);
                ChartTools.AssignColors(ref vSmith.m_Axis.m_GridOptionsImg.m_colLabelColor, uiLabelFontColorSm, ref vSmith.m_Axis.m_GridOptionsImg.m_colLabelColorUI);
                ChartTools.AssignColors(ref vSmith.m_Axis.m_GridOptionsImg.m_color, QuickColor(uiGridColorSm, uiMeAlpha), ref vSmith.m_Axis.m_GridOptionsImg.m_colorUI);
                ChartTools.AssignColors(ref vSmith.m_Axis.m_axisColor, uiAxisColorSm, ref vSmith.m_Axis.m_axisColorUI);
                ChartTools.AssignColors(ref vSmith.m_Axis.m_units.m_color, uiAxisColorSm, ref vSmith.m_Axis.m_units.m_colorUI);


                // The Smith legend box is optional and takes the shared legend set.
                if (vSmith.m_legendBox != null)
                {
                    ChartTools.AssignColors(ref vSmith.m_legendBox.m_fill.m_color, uiLegendFillColor, ref vSmith.m_legendBox.m_fill.m_colorUI);
                    ChartTools.AssignColors(ref vSmith.m_legendBox.m_fill.m_colorGradient, uiLegendFillGradientColor, ref vSmith.m_legendBox.m_fill.m_colorGradientUI);
                    ChartTools.AssignColors(ref vSmith.m_legendBox.m_colorBorder, uiBorderColorLegend, ref vSmith.m_legendBox.m_colorBorderUI);
                    ChartTools.AssignColors(ref vSmith.m_legendBox.m_colorCategory, uiLegendCategoryColor, ref vSmith.m_legendBox.m_colorCategoryUI);
                    ChartTools.AssignColors(ref vSmith.m_legendBox.m_colorSeriesTitle, uiLegendFontColor, ref vSmith.m_legendBox.m_colorSeriesTitleUI);
                    ChartTools.AssignColors(ref vSmith.m_legendBox.m_colorCheckBox, uiLegendCheckBoxColor, ref vSmith.m_legendBox.m_colorCheckBoxUI);
                    ChartTools.AssignColors(ref vSmith.m_legendBox.m_colorCheckMark, uiLegendCheckMarkColor, ref vSmith.m_legendBox.m_colorCheckMarkUI);
                    ChartTools.AssignColors(ref vSmith.m_legendBox.m_shadow.m_color, uiLegendShadowColor, ref vSmith.m_legendBox.m_shadow.m_colorUI);
                    ChartTools.AssignColors(ref vSmith.m_legendBox.m_colorSeriesValue, uiLegendSeriesValueColor, ref vSmith.m_legendBox.m_colorSeriesValueUI);
                    ChartTools.AssignColors(ref vSmith.m_legendBox.m_colorUnits, uiLegendSeriesUnitsColor, ref vSmith.m_legendBox.m_colorUnitsUI);
                }
            }

            // The 3D pie view only styles annotations, slice colours and its legend box.
            if (this.m_viewPie3D != null)
            {
                Views.ViewPie3D.ViewPie3D vPie3D = this.m_viewPie3D;


                var anns = vPie3D.m_listAnnotations;
                if (anns != null)
                {
                    foreach (var item in anns)
                    {
                        ChartTools.AssignColors(ref item.m_lineStyleBorder.m_color, uiAnnLine, ref item.m_lineStyleBorder.m_colorUI);
                        ChartTools.AssignColors(ref item.m_lineStyleArrow.m_color, uiAnnArrow, ref item.m_lineStyleArrow.m_colorUI);
                        ChartTools.AssignColors(ref item.m_fill.m_color, uiAnnFill, ref item.m_fill.m_colorUI);
                        ChartTools.AssignColors(ref item.m_fill.m_colorGradient, uiAnnBox, ref item.m_fill.m_colorGradientUI);
                        ChartTools.AssignColors(ref item.m_textStyle.m_color, uiAnnText, ref item.m_textStyle.m_colorUI);
                    }
                }

                // Each slice colour is its accent colour at the theme alpha level. The palette is
                // sized from m_listPieItems, whose null check guards both the palette build and
                // the loop.
                var pies = vPie3D.m_listPieItems;

                if (pies != null)
                {
                    if (theme.m_multiColorSeries)
                    {
                        uiAccentColor = CommonExtensions.ToArrayOf<RenderingDefinitions.ColorRD>(GetPalette(theme, vPie3D.m_listPieItems.Count));
                    }
                    else
                    {
                        uiAccentColor = CommonExtensions.ToArrayOf<RenderingDefinitions.ColorRD>(GetGradientPalette(theme, vPie3D.m_listPieItems.Count, uiGridColor));
                    }
                    for (Int32 n = 0; n < vPie3D.m_listPieItems.Count; n++)
                    {
                        ChartTools.AssignColors(ref vPie3D.m_listPieItems[n].m_colorPie, QuickColor(uiAccentColor[n], uiAlphaLevel), ref vPie3D.m_listPieItems[n].m_colorPieUI);
                    }
                }


                // The pie legend receives the shared set except the category colour, which this
                // method does not set for this legend.
                if (vPie3D.m_legendBox3DPie != null)
                {
                    ChartTools.AssignColors(ref vPie3D.m_legendBox3DPie.m_fill.m_color, uiLegendFillColor, ref vPie3D.m_legendBox3DPie.m_fill.m_colorUI);
                    ChartTools.AssignColors(ref vPie3D.m_legendBox3DPie.m_fill.m_colorGradient, uiLegendFillGradientColor, ref vPie3D.m_legendBox3DPie.m_fill.m_colorGradientUI);
                    ChartTools.AssignColors(ref vPie3D.m_legendBox3DPie.m_colorBorder, uiBorderColorLegend, ref vPie3D.m_legendBox3DPie.m_colorBorderUI);
                    ChartTools.AssignColors(ref vPie3D.m_legendBox3DPie.m_colorSeriesTitle, uiLegendFontColor, ref vPie3D.m_legendBox3DPie.m_colorSeriesTitleUI);
                    ChartTools.AssignColors(ref vPie3D.m_legendBox3DPie.m_colorCheckBox, uiLegendCheckBoxColor, ref vPie3D.m_legendBox3DPie.m_colorCheckBoxUI);
                    ChartTools.AssignColors(ref vPie3D.m_legendBox3DPie.m_colorCheckMark, uiLegendCheckMarkColor, ref vPie3D.m_legendBox3DPie.m_colorCheckMarkUI);
                    ChartTools.AssignColors(ref vPie3D.m_legendBox3DPie.m_shadow.m_color, uiLegendShadowColor, ref vPie3D.m_legendBox3DPie.m_shadow.m_colorUI);
                    ChartTools.AssignColors(ref vPie3D.m_legendBox3DPie.m_colorSeriesValue, uiLegendSeriesValueColor, ref vPie3D.m_legendBox3DPie.m_colorSeriesValueUI);
                    ChartTools.AssignColors(ref vPie3D.m_legendBox3DPie.m_colorUnits, uiLegendSeriesUnitsColor, ref vPie3D.m_legendBox3DPie.m_colorUnitsUI);
                }
            }

            // Scroll bars are styled last and outside every view check, so they are themed even
            // when no view exists.
            foreach (var item in m_listHorizontalScrollBars)
            {
                ChartTools.AssignColors(ref item.m_backgroundFill.m_color, scrollBKLine, ref item.m_backgroundFill.m_colorUI);
                ChartTools.AssignColors(ref item.m_backgroundFill.m_colorGradient, scrollBKGradent, ref item.m_backgroundFill.m_colorGradientUI);
                ChartTools.AssignColors(ref item.m_border.m_color1, scrollFGLine, ref item.m_border.m_color1UI);
                ChartTools.AssignColors(ref item.m_border.m_color2, scrollFGGradient, ref item.m_border.m_color2UI);

                // The button shape takes the three front-fill shades, even though the variable
                // names suggest symbol colours.
                ChartTools.AssignColors(ref item.m_buttonOptions.m_buttonShape.m_colorBorder, scrollBTSymbOne, ref item.m_buttonOptions.m_buttonShape.m_colorBorderUI);
                ChartTools.AssignColors(ref item.m_buttonOptions.m_buttonShape.m_color1, scrollBTSymbTwo, ref item.m_buttonOptions.m_buttonShape.m_color1UI);
                ChartTools.AssignColors(ref item.m_buttonOptions.m_buttonShape.m_color2, scrollBTBorder, ref item.m_buttonOptions.m_buttonShape.m_color2UI);
                // The button symbol takes the background-fill shades, applied to color1, color2
                // and the border at 180, 175 and 230.
                ChartTools.AssignColors(ref item.m_buttonOptions.m_symbol.m_color1, scrollThumbButton1, ref item.m_buttonOptions.m_symbol.m_color1UI);
                ChartTools.AssignColors(ref item.m_buttonOptions.m_symbol.m_color2, scrollThumbButton2, ref item.m_buttonOptions.m_symbol.m_color2UI);
                ChartTools.AssignColors(ref item.m_buttonOptions.m_symbol.m_colorBorder, scrollThumbButtonBorder, ref item.m_buttonOptions.m_symbol.m_colorBorderUI);


                // The thumb shape takes the front-fill shades, applied to the border, color1 and
                // color2 at 255, 80 and 150.
                ChartTools.AssignColors(ref item.m_scrollThumbOptions.m_buttonShape.m_colorBorder, scrollThumb1, ref item.m_scrollThumbOptions.m_buttonShape.m_colorBorderUI);
                ChartTools.AssignColors(ref item.m_scrollThumbOptions.m_buttonShape.m_color1, scrollThumb2, ref item.m_scrollThumbOptions.m_buttonShape.m_color1UI);
                ChartTools.AssignColors(ref item.m_scrollThumbOptions.m_buttonShape.m_color2, scrollThumb3, ref item.m_scrollThumbOptions.m_buttonShape.m_color2UI);
            }

            // Vertical scroll bars receive exactly the same assignments as horizontal ones, so a
            // change to one loop must be copied to the other to keep both directions matching.
            foreach (var item in m_listVerticalScrollBars)
            {
                ChartTools.AssignColors(ref item.m_backgroundFill.m_color, scrollBKLine, ref item.m_backgroundFill.m_colorUI);
                ChartTools.AssignColors(ref item.m_backgroundFill.m_colorGradient, scrollBKGradent, ref item.m_backgroundFill.m_colorGradientUI);
                ChartTools.AssignColors(ref item.m_border.m_color1, scrollFGLine, ref item.m_border.m_color1UI);
                ChartTools.AssignColors(ref item.m_border.m_color2, scrollFGGradient, ref item.m_border.m_color2UI);

                ChartTools.AssignColors(ref item.m_buttonOptions.m_buttonShape.m_colorBorder, scrollBTSymbOne, ref item.m_buttonOptions.m_buttonShape.m_colorBorderUI);
                ChartTools.AssignColors(ref item.m_buttonOptions.m_buttonShape.m_color1, scrollBTSymbTwo, ref item.m_buttonOptions.m_buttonShape.m_color1UI);
                ChartTools.AssignColors(ref item.m_buttonOptions.m_buttonShape.m_color2, scrollBTBorder, ref item.m_buttonOptions.m_buttonShape.m_color2UI);
                ChartTools.AssignColors(ref item.m_buttonOptions.m_symbol.m_color1, scrollThumbButton1, ref item.m_buttonOptions.m_symbol.m_color1UI);
                ChartTools.AssignColors(ref item.m_buttonOptions.m_symbol.m_color2, scrollThumbButton2, ref item.m_buttonOptions.m_symbol.m_color2UI);
                ChartTools.AssignColors(ref item.m_buttonOptions.m_symbol.m_colorBorder, scrollThumbButtonBorder, ref item.m_buttonOptions.m_symbol.m_colorBorderUI);


                ChartTools.AssignColors(ref item.m_scrollThumbOptions.m_buttonShape.m_colorBorder, scrollThumb1, ref item.m_scrollThumbOptions.m_buttonShape.m_colorBorderUI);
                ChartTools.AssignColors(ref item.m_scrollThumbOptions.m_buttonShape.m_color1, scrollThumb2, ref item.m_scrollThumbOptions.m_buttonShape.m_color1UI);
                ChartTools.AssignColors(ref item.m_scrollThumbOptions.m_buttonShape.m_color2, scrollThumb3, ref item.m_scrollThumbOptions.m_buttonShape.m_color2UI);
            }
        }
    }
}

/*
 * Applies a chosen color theme to a LightningChart by recoloring its title, background, XY, 3D,
 * polar, Smith and pie views, and its scroll bars. Eight theme values go straight to
 * ApplyThemeColors with a matching theme member and return. Any other value builds a palette of
 * local colors, starting from DefaultColors and overridden for SkyBlue and LightGray. Tick and
 * grid colors are then derived from the chosen major tick color by cutting its alpha. The palette
 * is pushed through SetCurrentValue onto each view that exists. Series of each kind cycle through
 * the palette from entry 0, optionally passed through CalculateGradient with a blend color.
 */
using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.Titles;
using System;
using System.Collections.Generic;
using System.Windows;
using ElvaRo.WPF.ChartingMVVM.SeriesPolar;
using ElvaRo.WPF.ChartingMVVM.Views;
using ElvaRo.WPF.ChartingMVVM.Views.View3D;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
using ElvaRo.WPF.ChartingMVVM.Views.ViewPie3D;
using ElvaRo.WPF.ChartingMVVM.Views.ViewPolar;
using ElvaRo.WPF.ChartingMVVM.Views.ViewRound;
using ElvaRo.WPF.ChartingMVVM.Views.ViewSmith;

namespace ElvaRo.WPF.ChartingMVVM
{
    public sealed partial class LightningChart : System.Windows.Controls.ContentControl, IChartNode, IChartNodeInt, IWeakEventListener
    {
        #region Color Theme

        /// <summary>
        /// Change the view's color theme.
        /// </summary>
        /// <param name="colorTheme">Color theme.</param>
        private void ApplyColorTheme(ColorTheme colorTheme)
        {
            // Eight theme values are handled entirely by ApplyThemeColors with a theme member, and
            // each branch returns at once, so none of the palette built below is computed or
            // applied for them. ColorTheme.Magma is the one value whose member name differs: it
            // passes RedMagmaTheme. Another theme of this kind would need its own branch here,
            // placed before the default palette is built.
            if (colorTheme == ColorTheme.CustomDynamicTheme)
            {
                ApplyThemeColors(CustomDynamicTheme);
                return;
            }
            else if (colorTheme == ColorTheme.Magma)
            {
                ApplyThemeColors(RedMagmaTheme);
                return;
            }
            else if (colorTheme == ColorTheme.TurquoiseHexagon)
            {
                ApplyThemeColors(TurquoiseHexagon);
                return;
            }
            else if (colorTheme == ColorTheme.Paper)
            {
                ApplyThemeColors(Paper);
                return;
            }
            else if (colorTheme == ColorTheme.Auroras)
            {
                ApplyThemeColors(Auroras);
                return;
            }
            else if (colorTheme == ColorTheme.BrushedMetal)
            {
                ApplyThemeColors(BrushedMetal);
                return;
            }
            else if (colorTheme == ColorTheme.RedCarbon)
            {
                ApplyThemeColors(RedCarbon);
                return;
            }
            else if (colorTheme == ColorTheme.WorldCyberSpace)
            {
                ApplyThemeColors(WorldCyberSpace);
                return;
            }
            // Past the early returns, the palette starts from DefaultColors. The series color set
            // is SeriesForBlackBackground, and each interface color is converted to ColorRD with
            // ToColorRD. These defaults stay in force for any theme value that is neither SkyBlue
            // nor LightGray, so such a value gets this default palette rather than an error.
            ElvaRo.RenderingDefinitions.ColorRD[] colorSet = ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ElvaRo.RenderingDefinitions.ColorRD>(DefaultColors.SeriesForBlackBackground);
            // backgroundColor and background2Color later become the chart background fill's Color
            // and GradientColor, so the two act as a pair.
            ElvaRo.RenderingDefinitions.ColorRD backgroundColor = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.Background);
            ElvaRo.RenderingDefinitions.ColorRD background2Color = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.BackgroundGradient);
            ElvaRo.RenderingDefinitions.ColorRD graphFillColor = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.GraphBackground);
            ElvaRo.RenderingDefinitions.ColorRD graphFillGradientColor = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.GraphBackgroundGradient);
            ElvaRo.RenderingDefinitions.ColorRD titleColor = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.Title);
            ElvaRo.RenderingDefinitions.ColorRD borderColor = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.GraphBorder);
            ElvaRo.RenderingDefinitions.ColorRD axisTitleColor = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.AxisTitle);
            ElvaRo.RenderingDefinitions.ColorRD axisColor = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.XAxis);
            ElvaRo.RenderingDefinitions.ColorRD roundAxisColor = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.PolarAxis);
            ElvaRo.RenderingDefinitions.ColorRD axis3DColor = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.YAxis);
            ElvaRo.RenderingDefinitions.ColorRD scaleNibColor = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.AxisNibs2D);
            ElvaRo.RenderingDefinitions.ColorRD scaleNib3DColor = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.AxisNibs3D);
            ElvaRo.RenderingDefinitions.ColorRD majorTickColor = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.AxisMajorDivTick);
            ElvaRo.RenderingDefinitions.ColorRD majorTick3DColor = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.AxisMajorDivTick3D);
            ElvaRo.RenderingDefinitions.ColorRD axisLabelsColor = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.AxisLabels);
            ElvaRo.RenderingDefinitions.ColorRD annotationBorderColor = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.AnnotationBorder);
            ElvaRo.RenderingDefinitions.ColorRD annotationArrowColor = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.AnnotationArrow);
            ElvaRo.RenderingDefinitions.ColorRD annotationFillColor = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.AnnotFill);
            ElvaRo.RenderingDefinitions.ColorRD annotationFillGradientColor = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.AnnotFillGradient);
            ElvaRo.RenderingDefinitions.ColorRD annotationTextColor = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.AnnotText);
            ElvaRo.RenderingDefinitions.ColorRD legendBoxFillColor = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.LegendBox);
            ElvaRo.RenderingDefinitions.ColorRD legendBoxFillGradientColor = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.LegendBoxGradient);
            ElvaRo.RenderingDefinitions.ColorRD legendBoxBorderColor = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.LegendBoxBorder);
            ElvaRo.RenderingDefinitions.ColorRD legendBoxCategoryColor = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.LegendBoxCategory);
            ElvaRo.RenderingDefinitions.ColorRD legendBoxSeriesTitleColor = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.LegendBoxText);
            ElvaRo.RenderingDefinitions.ColorRD legendBoxCheckBoxColor = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.LegendBoxCheckBox);
            ElvaRo.RenderingDefinitions.ColorRD legendBoxCheckMarkColor = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.LegendBoxCheckMark);
            ElvaRo.RenderingDefinitions.ColorRD legendBoxShadowColor = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.LegendBoxShadow);
            ElvaRo.RenderingDefinitions.ColorRD legendBoxValueLabelColor = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.LegendBoxValueLabels);
            // Units start from the same DefaultColors entry as value labels, so in the default
            // palette both legend text kinds share one color.
            ElvaRo.RenderingDefinitions.ColorRD legendBoxUnitsColor = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.LegendBoxValueLabels);
            ElvaRo.RenderingDefinitions.ColorRD cursorColor = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.LineSeriesCursor);
            // Zoom-in and zoom-out rectangles start from the same default line color, and the
            // fills below likewise share one default. They are kept as separate locals, so a theme
            // branch can set them apart, although both branches shown give them equal values too.
            ElvaRo.RenderingDefinitions.ColorRD zoomRectLineColor = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.ZoomRectangle);
            ElvaRo.RenderingDefinitions.ColorRD zoomOutRectLineColor = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.ZoomRectangle);
            ElvaRo.RenderingDefinitions.ColorRD zoomRectFillColor = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.ZoomRectangleFill);
            ElvaRo.RenderingDefinitions.ColorRD zoomOutRectFillColor = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.ZoomRectangleFill);
            // seriesBlendColor is read only in branches guarded by makeSeriesTransparent. With
            // that flag left at false, series keep their plain colorSet entries and this White
            // value has no effect.
            ElvaRo.RenderingDefinitions.ColorRD seriesBlendColor = ElvaRo.RenderingDefinitions.ColorRD.White;
            ElvaRo.RenderingDefinitions.ColorRD scrollBarBackgroundColor = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.ScrollBarBackgroundFillColor);
            ElvaRo.RenderingDefinitions.ColorRD scrollBarBackgroundGradientColor = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.ScrollBarBackgroundFillGradientColor);
            ElvaRo.RenderingDefinitions.ColorRD scrollBarBorderColor1 = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.ScrollBarBorderColor1);
            ElvaRo.RenderingDefinitions.ColorRD scrollBarBorderColor2 = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.ScrollBarBorderColor2);
            ElvaRo.RenderingDefinitions.ColorRD scrollBarButtonBorderColor = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.ScrollBarButtonBorderColor);
            ElvaRo.RenderingDefinitions.ColorRD scrollBarButtonColor1 = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.ScrollBarButtonColor1);
            ElvaRo.RenderingDefinitions.ColorRD scrollBarButtonColor2 = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.ScrollBarButtonColor2);
            ElvaRo.RenderingDefinitions.ColorRD scrollBarSymbolBorderColor = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.ScrollBarButtonDownBorderColor);
            ElvaRo.RenderingDefinitions.ColorRD scrollBarSymbolColor1 = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.ScrollBarButtonIconColor1);
            ElvaRo.RenderingDefinitions.ColorRD scrollBarSymbolColor2 = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.ScrollBarButtonIconColor2);
            ElvaRo.RenderingDefinitions.ColorRD scrollBarThumbBorderColor = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.ScrollBarThumbBorderColor);
            ElvaRo.RenderingDefinitions.ColorRD scrollBarThumbColor1 = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.ScrollBarThumbColor1);
            ElvaRo.RenderingDefinitions.ColorRD scrollBarThumbColor2 = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.ScrollBarThumbColor2);
            ElvaRo.RenderingDefinitions.ColorRD dataCursorTextColor = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.DataCursorTableText);
            // areaSeriesAlpha is the alpha passed with each polar area series fill color. No
            // branch changes it, so it is 160 for every theme that reaches this point.
            int areaSeriesAlpha = 160;
            bool makeSeriesTransparent = false;
            // wall3DColors is default-constructed and not changed later in this method. The 3D
            // wall materials applied below are therefore the same for every theme that reaches
            // this point.
            Wall3DColors wall3DColors = new Wall3DColors();
            // Only SkyBlue and LightGray override the defaults. Both switch to the
            // DefaultColors.Series color set and turn on makeSeriesTransparent, which softens
            // their series colors through seriesBlendColor below. A branch must assign each local
            // it wants to change, because anything it leaves alone keeps its default value.
            if (colorTheme == ColorTheme.SkyBlue)
            {
                colorSet = ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ElvaRo.RenderingDefinitions.ColorRD>(DefaultColors.Series);
                #region Colors
                // SkyBlue's chart background runs from White to SteelBlue. background2Color must
                // be assigned before the two graph fill lines below, because they read it.
                backgroundColor = ElvaRo.RenderingDefinitions.ColorRD.White;
                background2Color = ElvaRo.RenderingDefinitions.ColorRD.SteelBlue;
                // Both graph fill colors are White passed through CalculateGradient with
                // background2Color, at weights 10 and 30. Changing background2Color in this branch
                // therefore also shifts the plot-area fill.
                graphFillColor = ElvaRo.RenderingDefinitions.ColorRD.White.CalculateGradient(background2Color, 10);
                graphFillGradientColor = ElvaRo.RenderingDefinitions.ColorRD.White.CalculateGradient(background2Color, 30);
                titleColor = ElvaRo.RenderingDefinitions.ColorRD.White;
                borderColor = ElvaRo.RenderingDefinitions.ColorRD.DarkBlue;
                axisTitleColor = ElvaRo.RenderingDefinitions.ColorRD.RoyalBlue;
                axisColor = ElvaRo.RenderingDefinitions.ColorRD.RoyalBlue;
                axis3DColor = ElvaRo.RenderingDefinitions.ColorRD.RoyalBlue;
                roundAxisColor = ElvaRo.RenderingDefinitions.ColorRD.RoyalBlue;
                // Major ticks are black at alpha 200. The minor tick and grid colors computed
                // after the theme branches take their alpha from this value.
                majorTickColor = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(200, 0, 0, 0);
                majorTick3DColor = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(200, 0, 0, 0);
                axisLabelsColor = ElvaRo.RenderingDefinitions.ColorRD.MidnightBlue;
                scaleNibColor = ElvaRo.RenderingDefinitions.ColorRD.AliceBlue;
                scaleNib3DColor = ElvaRo.RenderingDefinitions.ColorRD.AliceBlue;
                annotationArrowColor = ElvaRo.RenderingDefinitions.ColorRD.DarkBlue;
                annotationBorderColor = ElvaRo.RenderingDefinitions.ColorRD.DarkBlue;
                annotationFillColor = ElvaRo.RenderingDefinitions.ColorRD.SkyBlue;
                annotationFillGradientColor = ElvaRo.RenderingDefinitions.ColorRD.MidnightBlue;
                annotationTextColor = ElvaRo.RenderingDefinitions.ColorRD.White;
                legendBoxFillColor = ElvaRo.RenderingDefinitions.ColorRD.DodgerBlue;
                legendBoxFillGradientColor = ElvaRo.RenderingDefinitions.ColorRD.MidnightBlue;
                // The four-argument FromArgb takes alpha first, so this legend border has alpha
                // 160 with red 0, green 0 and blue 200.
                legendBoxBorderColor = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(160, 0, 0, 200);
                legendBoxCategoryColor = ElvaRo.RenderingDefinitions.ColorRD.Cyan;
                legendBoxSeriesTitleColor = ElvaRo.RenderingDefinitions.ColorRD.AliceBlue;
                legendBoxCheckBoxColor = ElvaRo.RenderingDefinitions.ColorRD.MidnightBlue;
                legendBoxCheckMarkColor = ElvaRo.RenderingDefinitions.ColorRD.Aqua;
                legendBoxShadowColor = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(160, 0, 0, 64);
                legendBoxValueLabelColor = ElvaRo.RenderingDefinitions.ColorRD.AliceBlue;
                legendBoxUnitsColor = ElvaRo.RenderingDefinitions.ColorRD.AliceBlue;
                // The cursor color is built from Navy together with an alpha argument of 120, so
                // the cursor line is drawn partly transparent over the series.
                cursorColor = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(120, ElvaRo.RenderingDefinitions.ColorRD.Navy);
                zoomRectLineColor = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(200, 0, 0, 100);
                zoomOutRectLineColor = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(200, 0, 0, 100);
                zoomRectFillColor = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(30, 0, 192, 255);
                zoomOutRectFillColor = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(30, 0, 192, 255);
                // With makeSeriesTransparent set, each series, bar, constant line and pie slice
                // color below is first passed through CalculateGradient with this MidnightBlue and
                // a weight of 50.
                seriesBlendColor = ElvaRo.RenderingDefinitions.ColorRD.MidnightBlue;
                makeSeriesTransparent = true;
                // The scroll bar colors for SkyBlue follow the chart background's
                // White-to-SteelBlue pair, with LightSteelBlue borders.
                scrollBarBackgroundColor = ElvaRo.RenderingDefinitions.ColorRD.White;
                scrollBarBackgroundGradientColor = ElvaRo.RenderingDefinitions.ColorRD.SteelBlue;
                scrollBarBorderColor1 = ElvaRo.RenderingDefinitions.ColorRD.SteelBlue;
                scrollBarBorderColor2 = ElvaRo.RenderingDefinitions.ColorRD.LightSteelBlue;
                scrollBarButtonBorderColor = ElvaRo.RenderingDefinitions.ColorRD.LightSteelBlue;
                scrollBarButtonColor1 = ElvaRo.RenderingDefinitions.ColorRD.White;
                scrollBarButtonColor2 = ElvaRo.RenderingDefinitions.ColorRD.SteelBlue;
                scrollBarSymbolBorderColor = ElvaRo.RenderingDefinitions.ColorRD.LightSteelBlue;
                scrollBarSymbolColor1 = ElvaRo.RenderingDefinitions.ColorRD.Black;
                scrollBarSymbolColor2 = ElvaRo.RenderingDefinitions.ColorRD.SteelBlue;
                scrollBarThumbBorderColor = ElvaRo.RenderingDefinitions.ColorRD.LightSteelBlue;
                scrollBarThumbColor1 = ElvaRo.RenderingDefinitions.ColorRD.White;
                scrollBarThumbColor2 = ElvaRo.RenderingDefinitions.ColorRD.SteelBlue;
                dataCursorTextColor = ElvaRo.RenderingDefinitions.ColorRD.AliceBlue;
                #endregion
            }
            else if (colorTheme == ColorTheme.LightGray)
            {
                // LightGray mirrors the SkyBlue branch assignment by assignment, using grays
                // instead of blues and the same DefaultColors.Series color set.
                colorSet = ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<ElvaRo.RenderingDefinitions.ColorRD>(DefaultColors.Series);
                #region Colors
                backgroundColor = ElvaRo.RenderingDefinitions.ColorRD.White;
                background2Color = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(210, 210, 210);
                // graphFillColor reads backgroundColor, which this branch has just set to White.
                // The order of these lines matters: this one must stay below the backgroundColor
                // assignment.
                graphFillColor = ElvaRo.RenderingDefinitions.ColorRD.White.CalculateGradient(backgroundColor, 10);
                // The gradient partner uses background2Color (210, 210, 210) at weight 50, so it
                // also depends on the line that sets background2Color running first.
                graphFillGradientColor = ElvaRo.RenderingDefinitions.ColorRD.White.CalculateGradient(background2Color, 50);
                titleColor = ElvaRo.RenderingDefinitions.ColorRD.DarkGray;
                borderColor = ElvaRo.RenderingDefinitions.ColorRD.DimGray;
                axisTitleColor = ElvaRo.RenderingDefinitions.ColorRD.DarkGray;
                axisColor = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(160, 160, 160);
                axis3DColor = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(160, 160, 160);
                roundAxisColor = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(160, 160, 160);
                // Major ticks share SkyBlue's alpha-200 black, so the derived minor tick and grid
                // alphas work out the same for both themes.
                majorTickColor = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(200, 0, 0, 0);
                majorTick3DColor = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(200, 0, 0, 0);
                axisLabelsColor = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(50, 50, 50);
                scaleNibColor = ElvaRo.RenderingDefinitions.ColorRD.DimGray;
                scaleNib3DColor = ElvaRo.RenderingDefinitions.ColorRD.DimGray;
                annotationArrowColor = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(100, 100, 100);
                annotationBorderColor = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(100, 100, 100);
                annotationFillColor = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(200, 200, 200);
                annotationFillGradientColor = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(150, 150, 150);
                annotationTextColor = ElvaRo.RenderingDefinitions.ColorRD.Black;
                legendBoxFillColor = ElvaRo.RenderingDefinitions.ColorRD.WhiteSmoke;
                legendBoxFillGradientColor = ElvaRo.RenderingDefinitions.ColorRD.Gainsboro;
                legendBoxBorderColor = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(160, 150, 150, 150);
                legendBoxCategoryColor = ElvaRo.RenderingDefinitions.ColorRD.Black;
                legendBoxSeriesTitleColor = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(30, 30, 30);
                legendBoxCheckBoxColor = ElvaRo.RenderingDefinitions.ColorRD.Black;
                legendBoxCheckMarkColor = ElvaRo.RenderingDefinitions.ColorRD.DimGray;
                legendBoxShadowColor = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(160, 0, 0, 0);
                legendBoxValueLabelColor = ElvaRo.RenderingDefinitions.ColorRD.Black;
                legendBoxUnitsColor = ElvaRo.RenderingDefinitions.ColorRD.Black;
                // The cursor color is built from a dark gray (40, 40, 40) together with an alpha
                // argument of 120, in the same way SkyBlue builds its cursor from Navy.
                cursorColor = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(120, ElvaRo.RenderingDefinitions.ColorRD.FromArgb(40, 40, 40));
                zoomRectLineColor = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(200, 50, 50, 50);
                zoomOutRectLineColor = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(200, 50, 50, 50);
                zoomRectFillColor = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(30, 50, 50, 50);
                zoomOutRectFillColor = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(30, 50, 50, 50);
                // In this theme DarkGray is the blend color used for softened series.
                seriesBlendColor = ElvaRo.RenderingDefinitions.ColorRD.DarkGray;
                makeSeriesTransparent = true;
                scrollBarBackgroundColor = ElvaRo.RenderingDefinitions.ColorRD.White;
                scrollBarBackgroundGradientColor = ElvaRo.RenderingDefinitions.ColorRD.DarkGray;
                scrollBarBorderColor1 = ElvaRo.RenderingDefinitions.ColorRD.DarkGray;
                scrollBarBorderColor2 = ElvaRo.RenderingDefinitions.ColorRD.LightGray;
                scrollBarButtonBorderColor = ElvaRo.RenderingDefinitions.ColorRD.LightGray;
                scrollBarButtonColor1 = ElvaRo.RenderingDefinitions.ColorRD.White;
                scrollBarButtonColor2 = ElvaRo.RenderingDefinitions.ColorRD.DarkGray;
                scrollBarSymbolBorderColor = ElvaRo.RenderingDefinitions.ColorRD.Silver;
                scrollBarSymbolColor1 = ElvaRo.RenderingDefinitions.ColorRD.Black;
                scrollBarSymbolColor2 = ElvaRo.RenderingDefinitions.ColorRD.DarkGray;
                scrollBarThumbBorderColor = ElvaRo.RenderingDefinitions.ColorRD.LightGray;
                scrollBarThumbColor1 = ElvaRo.RenderingDefinitions.ColorRD.White;
                scrollBarThumbColor2 = ElvaRo.RenderingDefinitions.ColorRD.DarkGray;
                dataCursorTextColor = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(30, 30, 30);
                #endregion
            }
            // These six derived colors are computed only after the theme branches, so they track
            // whichever major tick color was chosen. The alpha is divided with integer arithmetic.
            // For an alpha of 200, minor ticks get 100, major grids 50, and minor grids 100 / 4 =
            // 25. Each keeps the major tick's RGB.
            ElvaRo.RenderingDefinitions.ColorRD minorTickColor = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(majorTickColor.A / 2, majorTickColor.R, majorTickColor.G, majorTickColor.B);
            ElvaRo.RenderingDefinitions.ColorRD majorGridColor = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(majorTickColor.A / 4, majorTickColor.R, majorTickColor.G, majorTickColor.B);
            // The minor grid alpha comes from the already halved minor tick alpha, so it is an
            // eighth of the major tick alpha. Odd values truncate at each step: 255 gives 127 for
            // the minor tick, then 31.
            ElvaRo.RenderingDefinitions.ColorRD minorGridColor = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(minorTickColor.A / 4, minorTickColor.R, minorTickColor.G, minorTickColor.B);
            // The 3D set repeats the same halving and quartering, starting from majorTick3DColor.
            // 2D and 3D tick and grid colors therefore differ only where their major tick colors
            // differ.
            ElvaRo.RenderingDefinitions.ColorRD minorTick3DColor = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(majorTick3DColor.A / 2, majorTick3DColor.R, majorTick3DColor.G, majorTick3DColor.B);
            ElvaRo.RenderingDefinitions.ColorRD majorGrid3DColor = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(majorTick3DColor.A / 4, majorTick3DColor.R, majorTick3DColor.G, majorTick3DColor.B);
            ElvaRo.RenderingDefinitions.ColorRD minorGrid3DColor = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(minorTick3DColor.A / 4, minorTick3DColor.R, minorTick3DColor.G, minorTick3DColor.B);

            //Title
            m_title.SetCurrentValue(TitleBase.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(titleColor));

            //Background
            m_fillBackground.SetCurrentValue(Fill.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(backgroundColor));
            // The title and chart background are set without null checks on m_title or
            // m_fillBackground, so both must exist whenever a theme is applied. For WPF dependency
            // objects, SetCurrentValue changes the effective value without replacing an existing
            // binding.
            m_fillBackground.SetCurrentValue(Fill.GradientColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(background2Color));

            //2D
            if (m_viewXY != null)
            {
                // The whole XY block is skipped when m_viewXY is null. Inside it, the graph fill,
                // zoom options and collections are null-checked, but m_tbMarginBorder and each
                // axis's member objects are used directly.
                ViewXY view2D = m_viewXY;
                //2D- Graph background
                if (view2D.m_fillGraph != null)
                {
                    // The plot-area fill uses the graph colors, which are separate from the outer
                    // chart background set earlier.
                    view2D.m_fillGraph.SetCurrentValue(Fill.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(graphFillColor));
                    view2D.m_fillGraph.SetCurrentValue(Fill.GradientColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(graphFillGradientColor));
                }

                //2D- Margin
                view2D.m_tbMarginBorder.SetCurrentValue(ThinBorder.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(borderColor));
                //ZoomOut panel colors
                if (view2D.m_zoomPanOptions != null)
                {
                    // Each of the four zoom rectangle parts is checked on its own, so a missing
                    // line or fill does not stop the others from being themed.
                    if (view2D.m_zoomPanOptions.m_zoomRectLine != null)
                        view2D.m_zoomPanOptions.m_zoomRectLine.SetCurrentValue(LineStyle.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(zoomRectLineColor));
                    if (view2D.m_zoomPanOptions.m_zoomOutRectLine != null)
                        view2D.m_zoomPanOptions.m_zoomOutRectLine.SetCurrentValue(LineStyle.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(zoomOutRectLineColor));
                    if (view2D.m_zoomPanOptions.m_zoomRectFill != null)
                        view2D.m_zoomPanOptions.m_zoomRectFill.SetCurrentValue(Fill.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(zoomRectFillColor));
                    if (view2D.m_zoomPanOptions.m_zoomOutRectFill != null)
                        view2D.m_zoomPanOptions.m_zoomOutRectFill.SetCurrentValue(Fill.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(zoomOutRectFillColor));
                }

                //2D- X-Axis
                if (view2D.m_listXAxes != null)
                {
                    System.Collections.Generic.IList<AxisX> lStaX = view2D.m_listXAxes ?? global::tasph<AxisX>.amsyy;
                    // Each X axis receives title, major and minor tick, major and minor grid,
                    // label, axis line and scale nib colors. Its m_title, m_majorTickStyle,
                    // m_minorTickStyle, m_majorGrid, m_minorGrid and m_scaleNib are dereferenced
                    // without null checks.
                    foreach (AxisX axisX in lStaX)
                    {
                        axisX.m_title.SetCurrentValue(TitleBase.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(axisTitleColor));

                        // Minor ticks and both grids use the alpha-reduced colors derived from
                        // majorTickColor, so grid lines draw fainter than ticks. With alpha 200,
                        // that is 100 for minor ticks, 50 for the major grid and 25 for the minor
                        // grid.
                        axisX.m_majorTickStyle.SetCurrentValue(AxisTickStyle.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(majorTickColor));
                        axisX.m_minorTickStyle.SetCurrentValue(AxisTickStyle.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(minorTickColor));

                        axisX.m_majorGrid.SetCurrentValue(GridOptions.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(majorGridColor));
                        axisX.m_minorGrid.SetCurrentValue(GridOptions.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(minorGridColor));

                        // Labels and the axis line are set on the axis object itself, not on one
                        // of its member styles.
                        axisX.SetCurrentValue(AxisBase.LabelsColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(axisLabelsColor));
                        axisX.SetCurrentValue(AxisBase.AxisColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(axisColor));

                        axisX.m_scaleNib.SetCurrentValue(AxisDragNib.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(scaleNibColor));
                    }
                }

                //2D- Y-Axis
                if (view2D.m_listYAxes != null)
                {
                    System.Collections.Generic.IList<AxisY> lStaY = view2D.m_listYAxes ?? global::tasph<AxisY>.amsyy;
                    // The Y axis loop repeats the X axis assignments exactly. A palette change for
                    // one axis direction needs the matching edit in the other loop.
                    foreach (AxisY axisY in lStaY)
                    {
                        axisY.m_title.SetCurrentValue(TitleBase.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(axisTitleColor));

                        axisY.m_majorTickStyle.SetCurrentValue(AxisTickStyle.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(majorTickColor));
                        axisY.m_minorTickStyle.SetCurrentValue(AxisTickStyle.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(minorTickColor));

                        axisY.m_majorGrid.SetCurrentValue(GridOptions.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(majorGridColor));
                        axisY.m_minorGrid.SetCurrentValue(GridOptions.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(minorGridColor));

                        axisY.SetCurrentValue(AxisBase.LabelsColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(axisLabelsColor));
                        axisY.SetCurrentValue(AxisBase.AxisColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(axisColor));

                        axisY.m_scaleNib.SetCurrentValue(AxisDragNib.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(scaleNibColor));
                    }
                }

                //2D- Annotations
                if (view2D.m_listAnnotations != null)
                {
                    System.Collections.Generic.IList<AnnotationXY> lstAnnotations = view2D.m_listAnnotations ?? global::tasph<AnnotationXY>.amsyy;
                    // XY annotations receive border, arrow and fill colors from the shared
                    // annotation palette.
                    foreach (AnnotationXY annotationXY in lstAnnotations)
                    {
                        annotationXY.m_lineStyleBorder.SetCurrentValue(LineStyle.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(annotationBorderColor));
                        annotationXY.m_lineStyleArrow.SetCurrentValue(LineStyle.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(annotationArrowColor));
                        annotationXY.m_fill.SetCurrentValue(Fill.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(annotationFillColor));
                    }
                }

                //2D- Line Series
                int iColor = 0;
                // Line series take colorSet entries in the order GetAllLineSeries returns them,
                // indexed by iColor modulo the set length. Colors repeat once there are more
                // series than entries: if colorSet held eight colors, the ninth series (iColor 8)
                // would reuse entry 0. An empty colorSet would make the modulo throw
                // DivideByZeroException.
                foreach (ElvaRo.WPF.ChartingMVVM.SeriesXY.PointLineSeriesBase sliA in view2D.GetAllLineSeries())
                {
                    // When the theme asks for transparency, the palette entry is passed through
                    // CalculateGradient with seriesBlendColor at 50 before it is converted.
                    // Otherwise the plain entry is used. The same two-way choice recurs for the
                    // other series kinds.
                    if (makeSeriesTransparent)
                        sliA.m_lineStyle.SetCurrentValue(LineStyle.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(colorSet[iColor % colorSet.Length].CalculateGradient(seriesBlendColor, 50)));
                    else
                        sliA.m_lineStyle.SetCurrentValue(LineStyle.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(colorSet[iColor % colorSet.Length]));
                    // iColor advances once per series in either branch, so a series' color depends
                    // only on its position in the enumeration.
                    iColor += 1;
                }

                //2D- Block Series
                iColor = 0;
                // iColor is reset before each series kind, so block series restart at palette
                // entry 0 and the first block series shares the first line series' color.
                // m_listSampleDataBlockSeries is enumerated without a null check.
                foreach (SampleDataBlockSeries sigA in view2D.m_listSampleDataBlockSeries)
                {
                    if (makeSeriesTransparent)
                        sigA.SetCurrentValue(BlockSeriesBase.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(colorSet[iColor % colorSet.Length].CalculateGradient(seriesBlendColor, 50)));
                    else
                        sigA.SetCurrentValue(BlockSeriesBase.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(colorSet[iColor % colorSet.Length]));
                    iColor += 1;
                }

                //2D- Line Collection
                iColor = 0;
                // Line collections follow the same rule and also restart at entry 0, in the order
                // GetAllLineCollectionSeries returns them.
                foreach (ElvaRo.WPF.ChartingMVVM.SeriesXY.LineCollection sliA in view2D.GetAllLineCollectionSeries())
                {
                    if (makeSeriesTransparent)
                        sliA.m_lineStyle.SetCurrentValue(LineStyle.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(colorSet[iColor % colorSet.Length].CalculateGradient(seriesBlendColor, 50)));
                    else
                        sliA.m_lineStyle.SetCurrentValue(LineStyle.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(colorSet[iColor % colorSet.Length]));
                    iColor += 1;
                }

                //2D- High-Low Series
                iColor = 0;
                // High-low series take their line color by the same palette rule, then derive a
                // two-color fill from it.
                foreach (ElvaRo.WPF.ChartingMVVM.SeriesXY.HighLowSeriesBase srsA in view2D.GetAllHighLowSeries())
                {
                    if (makeSeriesTransparent)
                        srsA.m_lineStyle.SetCurrentValue(LineStyle.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(colorSet[iColor % colorSet.Length].CalculateGradient(seriesBlendColor, 50)));
                    else
                        srsA.m_lineStyle.SetCurrentValue(LineStyle.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(colorSet[iColor % colorSet.Length]));
                    // The fill colors are computed from srsA.m_lineStyle.m_color with
                    // CalculateGradient: Black at 20 for the main color and White at 40 for the
                    // gradient partner. That field is read after the line color is set just above.
                    // The fill follows the new line color only while these lines stay below that
                    // assignment and m_color holds the value just set.
                    srsA.m_fill.SetCurrentValue(Fill.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(srsA.m_lineStyle.m_color.CalculateGradient(ElvaRo.RenderingDefinitions.ColorRD.Black, 20)));
                    srsA.m_fill.SetCurrentValue(Fill.GradientColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(srsA.m_lineStyle.m_color.CalculateGradient(ElvaRo.RenderingDefinitions.ColorRD.White, 40)));
                    iColor += 1;
                }

                //2D- Bar Series
                iColor = 0;
                // Bar series receive no line color. Their fill and fill gradient are each derived
                // from the palette entry with CalculateGradient, Black at 20 and White at 40, the
                // same pairing the high-low fill uses. iColor is reset even when the list is null.
                if (view2D.m_listBarSeries != null)
                {
                    System.Collections.Generic.IList<BarSeries> lstBra = view2D.m_listBarSeries ?? global::tasph<BarSeries>.amsyy;
                    foreach (BarSeries sraA in lstBra)
                    {
                        if (makeSeriesTransparent)
                        {
                            // With transparency on, two CalculateGradient steps are chained: first
                            // seriesBlendColor at 50, then Black at 20 for the main color or White
                            // at 40 for the gradient partner.
                            sraA.m_fill.SetCurrentValue(Fill.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(colorSet[iColor % colorSet.Length].CalculateGradient(seriesBlendColor, 50).CalculateGradient(ElvaRo.RenderingDefinitions.ColorRD.Black, 20)));
                            sraA.m_fill.SetCurrentValue(Fill.GradientColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(colorSet[iColor % colorSet.Length].CalculateGradient(seriesBlendColor, 50).CalculateGradient(ElvaRo.RenderingDefinitions.ColorRD.White, 40)));
                        }
                        else
                        {
                            // Without transparency, only the Black-at-20 and White-at-40 steps are
                            // applied to the palette entry.
                            sraA.m_fill.SetCurrentValue(Fill.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(colorSet[iColor % colorSet.Length].CalculateGradient(ElvaRo.RenderingDefinitions.ColorRD.Black, 20)));
                            sraA.m_fill.SetCurrentValue(Fill.GradientColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(colorSet[iColor % colorSet.Length].CalculateGradient(ElvaRo.RenderingDefinitions.ColorRD.White, 40)));
                        }
                        iColor += 1;
                    }
                }

                //2D- ConstantLine Series
                iColor = 0;
                // Constant lines always get the Black-at-20 step, whether or not the
                // seriesBlendColor step comes first. They have only a line color, and
                // m_listConstantLineSeries is enumerated without a null check.
                foreach (ConstantLine sqcA in view2D.m_listConstantLineSeries)
                {
                    if (makeSeriesTransparent)
                        sqcA.m_lineStyle.SetCurrentValue(LineStyle.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(colorSet[iColor % colorSet.Length].CalculateGradient(seriesBlendColor, 50).CalculateGradient(ElvaRo.RenderingDefinitions.ColorRD.Black, 20)));
                    else
                        sqcA.m_lineStyle.SetCurrentValue(LineStyle.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(colorSet[iColor % colorSet.Length].CalculateGradient(ElvaRo.RenderingDefinitions.ColorRD.Black, 20)));
                    iColor += 1;
                }

                //2D- Cursor
                if (view2D.m_listCursors != null)
                {
                    // Each line series cursor takes the single theme cursor color. No palette
                    // cycling applies here.
                    System.Collections.Generic.IList<LineSeriesCursor> lscAs = view2D.m_listCursors ?? global::tasph<LineSeriesCursor>.amsyy;
                    foreach (LineSeriesCursor cvaA in lscAs)
                    {
                        cvaA.m_lineStyle.SetCurrentValue(LineStyle.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(cursorColor));
                    }
                }

                //2D- LegendBox
                if (view2D.m_listLegendBoxes != null)
                {
                    System.Collections.Generic.IList<LegendBoxXY> lsAs = view2D.m_listLegendBoxes ?? global::tasph<LegendBoxXY>.amsyy;
                    // Legend boxes are null-checked one by one, so a null entry is skipped rather
                    // than ending the loop. Each box receives fill, fill gradient, border,
                    // category, series title, check box, check mark, shadow, value label and units
                    // colors.
                    foreach (LegendBoxXY csfA in lsAs)
                    {
                        if (csfA != null)
                        {
                            csfA.m_fill.SetCurrentValue(Fill.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(legendBoxFillColor));
                            csfA.m_fill.SetCurrentValue(Fill.GradientColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(legendBoxFillGradientColor));
                            csfA.SetCurrentValue(LegendBoxBase.BorderColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(legendBoxBorderColor));
                            csfA.SetCurrentValue(LegendBoxXY.CategoryColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(legendBoxCategoryColor));
                            csfA.SetCurrentValue(LegendBoxBase.SeriesTitleColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(legendBoxSeriesTitleColor));
                            csfA.SetCurrentValue(LegendBoxBase.CheckBoxColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(legendBoxCheckBoxColor));
                            csfA.SetCurrentValue(LegendBoxBase.CheckMarkColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(legendBoxCheckMarkColor));
                            csfA.m_shadow.SetCurrentValue(Shadow.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(legendBoxShadowColor));
                            csfA.SetCurrentValue(LegendBoxBase.ValueLabelColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(legendBoxValueLabelColor));
                            csfA.SetCurrentValue(LegendBoxBase.UnitsColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(legendBoxUnitsColor));
                        }
                    }
                }

                //2D- DataCursor
                if (view2D.m_dataCursor != null)
                {
                    // The data cursor's result display takes only a text color. It is applied
                    // through the SetTextColor method, and only when both m_dataCursor and its
                    // m_results exist.
                    if (view2D.m_dataCursor.m_results != null)
                        view2D.m_dataCursor.m_results.SetTextColor(ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(dataCursorTextColor));
                }
            }

            //3D
            if (m_view3D != null)
            {
                // The 3D block sets wall materials, axis colors, annotation colors and the view's
                // legend box, and runs only when m_view3D is not null.
                View3D view3D = m_view3D;
                // The wall materials come from the default-constructed wall3DColors. Its ambient,
                // diffuse, emissive and specular colors, the specular power cast to float, and the
                // two grid strip colors are passed to ApplyWallMaterials in that order.
                ApplyWallMaterials(view3D, wall3DColors.Ambient, wall3DColors.Diffuse, wall3DColors.Emissive, wall3DColors.Specular, (float)wall3DColors.SpecularPower, wall3DColors.GridStrip1, wall3DColors.GridStrip2);
                //3D- Axis
                foreach (Axis3DBase axis3D in view3D.GetAxes())
                {
                    // 3D axes use their own axis line, tick, grid and nib colors (axis3DColor, the
                    // 3D tick set and scaleNib3DColor). They share title and label colors with the
                    // 2D axes. The nib is set through AxisDragNib3D's property on m_axisDragNib.
                    axis3D.SetCurrentValue(AxisBase.AxisColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(axis3DColor));
                    axis3D.m_title.SetCurrentValue(TitleBase.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(axisTitleColor));
                    axis3D.m_majorTickStyle.SetCurrentValue(AxisTickStyle.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(majorTick3DColor));
                    axis3D.m_minorTickStyle.SetCurrentValue(AxisTickStyle.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(minorTick3DColor));
                    axis3D.m_majorGrid.SetCurrentValue(GridOptions.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(majorGrid3DColor));
                    axis3D.m_minorGrid.SetCurrentValue(GridOptions.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(minorGrid3DColor));
                    axis3D.SetCurrentValue(AxisBase.LabelsColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(axisLabelsColor));
                    axis3D.m_axisDragNib.SetCurrentValue(AxisDragNib3D.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(scaleNib3DColor));
                }
                //3D- Annotations
                foreach (Annotation3D annotation3D in view3D.m_listAnnotations)
                {
                    // 3D annotations receive five annotation colors: border, arrow, fill, fill
                    // gradient and text. m_listAnnotations is enumerated without a null check.
                    annotation3D.m_lineStyleBorder.SetCurrentValue(LineStyle.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(annotationBorderColor));
                    annotation3D.m_lineStyleArrow.SetCurrentValue(LineStyle.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(annotationArrowColor));
                    annotation3D.m_fill.SetCurrentValue(Fill.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(annotationFillColor));
                    annotation3D.m_fill.SetCurrentValue(Fill.GradientColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(annotationFillGradientColor));
                    annotation3D.m_textStyle.SetCurrentValue(AnnotationTextStyle.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(annotationTextColor));
                }

                //3D- LegendBox3D
                view3D.m_legendBox3D.m_fill.SetCurrentValue(Fill.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(legendBoxFillColor));
                // m_legendBox3D and its m_fill and m_shadow are used without null checks, so the
                // 3D view must own a legend box whenever a theme is applied. It receives the same
                // ten legend colors as the XY legend boxes.
                view3D.m_legendBox3D.m_fill.SetCurrentValue(Fill.GradientColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(legendBoxFillGradientColor));
                view3D.m_legendBox3D.SetCurrentValue(LegendBoxBase.BorderColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(legendBoxBorderColor));
                view3D.m_legendBox3D.SetCurrentValue(LegendBox3D.CategoryColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(legendBoxCategoryColor));
                view3D.m_legendBox3D.SetCurrentValue(LegendBoxBase.SeriesTitleColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(legendBoxSeriesTitleColor));
                view3D.m_legendBox3D.SetCurrentValue(LegendBoxBase.CheckBoxColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(legendBoxCheckBoxColor));
                view3D.m_legendBox3D.SetCurrentValue(LegendBoxBase.CheckMarkColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(legendBoxCheckMarkColor));
                view3D.m_legendBox3D.m_shadow.SetCurrentValue(Shadow.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(legendBoxShadowColor));
                view3D.m_legendBox3D.SetCurrentValue(LegendBoxBase.ValueLabelColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(legendBoxValueLabelColor));
                view3D.m_legendBox3D.SetCurrentValue(LegendBoxBase.UnitsColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(legendBoxUnitsColor));
            }

            //Rounds
            ElvaRo.RenderingDefinitions.ColorRD smithAxisColor = roundAxisColor;
            // The polar and Smith views reuse the palette's round-axis and label colors.
            // smithAxisColor and roundGridColor both start as roundAxisColor, and smithLabelsColor
            // starts as axisLabelsColor.
            ElvaRo.RenderingDefinitions.ColorRD smithLabelsColor = axisLabelsColor;
            ElvaRo.RenderingDefinitions.ColorRD roundGridColor = roundAxisColor;
            // Round-view tick and grid alphas are fixed and do not depend on the theme. They are
            // 160 for major ticks, 160 / 2 = 80 for minor ticks, 80 for the major grid, and 80 / 2
            // = 40 for the minor grid.
            int majorTickAlpha = 160;
            int minorTickAlpha = majorTickAlpha / 2;
            int majorGridAlpha = minorTickAlpha;
            int minorGridAlpha = majorGridAlpha / 2;

            //ViewPolar
            if (m_viewPolar != null)
            {
                // The polar block themes the graph fill, zoom rectangles, annotations, axes,
                // point-line and area series, and the legend box. It is skipped entirely when
                // m_viewPolar is null.
                ViewPolar viewPolar = m_viewPolar;
                //ViewPolar- Graph background
                if (viewPolar.m_fillGraph != null)
                {
                    viewPolar.m_fillGraph.SetCurrentValue(Fill.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(graphFillColor));
                    viewPolar.m_fillGraph.SetCurrentValue(Fill.GradientColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(graphFillGradientColor));
                }
                //ViewPolar- ZoomPanOptionsRound
                ZoomPanOptionsRound zoomPanOptionsRoundPolar = viewPolar.GetZoomPanOptions();
                // Once GetZoomPanOptions returns an object, its four rectangle members are used
                // without individual null checks, so all four must exist.
                if (zoomPanOptionsRoundPolar != null)
                {
                    zoomPanOptionsRoundPolar.m_zoomRectLine.SetCurrentValue(LineStyle.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(zoomRectLineColor));
                    zoomPanOptionsRoundPolar.m_zoomOutRectLine.SetCurrentValue(LineStyle.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(zoomOutRectLineColor));
                    zoomPanOptionsRoundPolar.m_zoomRectFill.SetCurrentValue(Fill.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(zoomRectFillColor));
                    zoomPanOptionsRoundPolar.m_zoomOutRectFill.SetCurrentValue(Fill.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(zoomOutRectFillColor));
                }
                #region //Polar- Annotations
                // Polar annotations receive the five annotation colors: border, arrow, fill, fill
                // gradient and text.
                foreach (AnnotationPolar annotationPolar in viewPolar.m_listAnnotations)
                {
                    annotationPolar.m_lineStyleBorder.SetCurrentValue(LineStyle.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(annotationBorderColor));
                    annotationPolar.m_lineStyleArrow.SetCurrentValue(LineStyle.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(annotationArrowColor));
                    annotationPolar.m_fill.SetCurrentValue(Fill.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(annotationFillColor));
                    annotationPolar.m_fill.SetCurrentValue(Fill.GradientColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(annotationFillGradientColor));
                    annotationPolar.m_textStyle.SetCurrentValue(AnnotationTextStyle.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(annotationTextColor));
                }
                #endregion
                #region //Polar- Angular & Radial Axes
                // Each axis in viewPolar.Axes gets roundAxisColor for its axis line and title. Its
                // ticks and grid lines get amxhz called with roundGridColor and one of the fixed
                // alphas. The angular grid options take the major grid alpha of 80 and
                // axisLabelsColor for their labels.
                foreach (AxisPolar axisPolar in viewPolar.Axes)
                {
                    axisPolar.SetCurrentValue(AxisRoundBase.AxisColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(roundAxisColor));
                    axisPolar.m_gridOptionsAngular.SetCurrentValue(GridOptionsRound.LabelsColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(axisLabelsColor));
                    axisPolar.m_gridOptionsAngular.SetCurrentValue(GridOptions.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(amxhz(roundGridColor, majorGridAlpha)));
                    axisPolar.m_title.SetCurrentValue(TitleBase.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(roundAxisColor));
                    // The scale nib color is roundAxisColor passed through CalculateGradient with
                    // White at 30. The units title uses axisTitleColor instead of the round axis
                    // color.
                    axisPolar.m_scaleNib.SetCurrentValue(AxisDragNib.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(roundAxisColor.CalculateGradient(ElvaRo.RenderingDefinitions.ColorRD.White, 30)));
                    axisPolar.m_units.SetCurrentValue(TitleBase.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(axisTitleColor));
                    // Major ticks pass alpha 160 and minor ticks 80 to amxhz, so the round-view
                    // ticks do not follow the theme's majorTickColor alpha.
                    axisPolar.m_majorTickStyle.SetCurrentValue(AxisTickStyle.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(amxhz(roundGridColor, majorTickAlpha)));
                    axisPolar.m_minorTickStyle.SetCurrentValue(AxisTickStyle.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(amxhz(roundGridColor, minorTickAlpha)));
                    // m_majorGrid and m_minorGrid each receive two properties. One is a labels
                    // color set through GridOptionsRound. The other is a line color set through
                    // GridOptions, built with the major (80) or minor (40) grid alpha.
                    axisPolar.m_majorGrid.SetCurrentValue(GridOptionsRound.LabelsColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(roundAxisColor));
                    axisPolar.m_minorGrid.SetCurrentValue(GridOptionsRound.LabelsColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(roundAxisColor));
                    axisPolar.m_majorGrid.SetCurrentValue(GridOptions.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(amxhz(roundGridColor, majorGridAlpha)));
                    axisPolar.m_minorGrid.SetCurrentValue(GridOptions.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(amxhz(roundGridColor, minorGridAlpha)));
                }
                #endregion
                //Polar- Point Series
                int iColor = 0;
                // Polar point-line series restart at palette entry 0 and follow the same
                // transparency rule as the XY line series.
                foreach (ElvaRo.WPF.ChartingMVVM.SeriesPolar.PointLineSeriesPolar sliA in viewPolar.PointLineSeries)
                {
                    if (makeSeriesTransparent)
                        sliA.m_lineStyle.SetCurrentValue(LineStyle.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(colorSet[iColor % colorSet.Length].CalculateGradient(seriesBlendColor, 50)));
                    else
                        sliA.m_lineStyle.SetCurrentValue(LineStyle.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(colorSet[iColor % colorSet.Length]));
                    iColor += 1;
                }
                //Polar- Area Series Polar
                var listAreaSeriesPolar = viewPolar.m_listAreaSeriesPolar;
                // Area series are indexed by the loop variable i, so they also start at palette
                // entry 0. makeSeriesTransparent is not consulted here, so they take the unblended
                // palette color in every theme. m_listAreaSeriesPolar is read without a null
                // check.
                for (int i = 0; i < listAreaSeriesPolar.Count; i++)
                {
                    // areaColor is the unblended palette entry. The fill receives it together with
                    // areaSeriesAlpha (160). The outline is the same entry passed through
                    // CalculateGradient with White at 30.
                    ElvaRo.RenderingDefinitions.ColorRD areaColor = colorSet[i % colorSet.Length];
                    // The explicit cast turns the ColorRD into a System.Windows.Media.Color before
                    // amxib (AddAlpha) and ToCurrentPlat convert it for FillColorProperty. The
                    // other assignments go through ColorConversions.ToMediaColor instead.
                    listAreaSeriesPolar[i].SetCurrentValue(AreaSeriesPolar.FillColorProperty, ExtensionsClass.ToCurrentPlat(amxib((System.Windows.Media.Color)areaColor, areaSeriesAlpha)));
                    listAreaSeriesPolar[i].m_lineStyle.SetCurrentValue(LineStyle.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(areaColor.CalculateGradient(ElvaRo.RenderingDefinitions.ColorRD.White, 30)));
                }
                //Polar- LegendBoxPolar
                if (viewPolar.m_legendBox != null)
                {
                    // When the polar legend box is present, it receives fill, fill gradient,
                    // border, category, series title, check box, check mark and shadow colors.
                    viewPolar.m_legendBox.m_fill.SetCurrentValue(Fill.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(legendBoxFillColor));
                    viewPolar.m_legendBox.m_fill.SetCurrentValue(Fill.GradientColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(legendBoxFillGradientColor));
                    viewPolar.m_legendBox.SetCurrentValue(LegendBoxBase.BorderColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(legendBoxBorderColor));
                    viewPolar.m_legendBox.SetCurrentValue(LegendBoxPolar.CategoryColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(legendBoxCategoryColor));
                    viewPolar.m_legendBox.SetCurrentValue(LegendBoxBase.SeriesTitleColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(legendBoxSeriesTitleColor));
                    viewPolar.m_legendBox.SetCurrentValue(LegendBoxBase.CheckBoxColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(legendBoxCheckBoxColor));
                    viewPolar.m_legendBox.SetCurrentValue(LegendBoxBase.CheckMarkColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(legendBoxCheckMarkColor));
                    viewPolar.m_legendBox.m_shadow.SetCurrentValue(Shadow.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(legendBoxShadowColor));
                }
            }

            //ViewSmith
            if (m_viewSmith != null)
            {
                // The Smith block themes the graph fill, zoom rectangles, the single m_Axis,
                // annotations and the legend box. It runs only when m_viewSmith is not null.
                ViewSmith viewSmith = m_viewSmith;
                //ViewSmith- Graph background
                if (viewSmith.m_fillGraph != null)
                {
                    viewSmith.m_fillGraph.SetCurrentValue(Fill.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(graphFillColor));
                    viewSmith.m_fillGraph.SetCurrentValue(Fill.GradientColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(graphFillGradientColor));
                }
                //ViewSmith- ZoomPanOptionsRound
                ZoomPanOptionsRound zoomPanOptionsRoundPolar = viewSmith.GetZoomPanOptions();
                // The Smith zoom options follow the same rule as the polar ones: once
                // GetZoomPanOptions returns an object, all four rectangle members are used
                // directly.
                if (zoomPanOptionsRoundPolar != null)
                {
                    zoomPanOptionsRoundPolar.m_zoomRectLine.SetCurrentValue(LineStyle.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(zoomRectLineColor));
                    zoomPanOptionsRoundPolar.m_zoomOutRectLine.SetCurrentValue(LineStyle.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(zoomOutRectLineColor));
                    zoomPanOptionsRoundPolar.m_zoomRectFill.SetCurrentValue(Fill.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(zoomRectFillColor));
                    zoomPanOptionsRoundPolar.m_zoomOutRectFill.SetCurrentValue(Fill.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(zoomOutRectFillColor));
                }
                #region //Smith- Axis
                // The real, imaginary and angular grid options of m_Axis all take amxhz with
                // roundGridColor and the major grid alpha of 80. Their labels use
                // smithLabelsColor.
                viewSmith.m_Axis.m_GridOptionsReal.SetCurrentValue(GridOptions.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(amxhz(roundGridColor, majorGridAlpha)));
                viewSmith.m_Axis.m_gridOptionsAngular.SetCurrentValue(GridOptions.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(amxhz(roundGridColor, majorGridAlpha)));
                viewSmith.m_Axis.m_gridOptionsAngular.SetCurrentValue(GridOptionsRound.LabelsColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(smithLabelsColor));
                // Among the Smith axis styles set here, only the angular tick style is themed,
                // with the major tick alpha of 160.
                viewSmith.m_Axis.m_AngularTickStyle.SetCurrentValue(AxisTickStyle.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(amxhz(roundGridColor, majorTickAlpha)));
                viewSmith.m_Axis.m_GridOptionsReal.SetCurrentValue(GridOptionsRound.LabelsColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(smithLabelsColor));
                viewSmith.m_Axis.m_GridOptionsImg.SetCurrentValue(GridOptionsRound.LabelsColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(smithLabelsColor));
                viewSmith.m_Axis.m_GridOptionsImg.SetCurrentValue(GridOptions.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(amxhz(roundGridColor, majorGridAlpha)));
                // The units title and the axis line both take smithAxisColor, which equals
                // roundAxisColor.
                viewSmith.m_Axis.m_units.SetCurrentValue(TitleBase.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(smithAxisColor));
                viewSmith.m_Axis.SetCurrentValue(AxisRoundBase.AxisColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(smithAxisColor));
                #endregion
                #region //Smith- Annotations
                // The annotations are reached through m_viewSmith, the same object held in
                // viewSmith. They receive the five annotation colors.
                foreach (AnnotationSmith annotationSmith in m_viewSmith.m_listAnnotations)
                {
                    annotationSmith.m_lineStyleBorder.SetCurrentValue(LineStyle.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(annotationBorderColor));
                    annotationSmith.m_lineStyleArrow.SetCurrentValue(LineStyle.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(annotationArrowColor));
                    annotationSmith.m_fill.SetCurrentValue(Fill.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(annotationFillColor));
                    annotationSmith.m_fill.SetCurrentValue(Fill.GradientColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(annotationFillGradientColor));
                    annotationSmith.m_textStyle.SetCurrentValue(AnnotationTextStyle.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(annotationTextColor));
                }
                #endregion
                #region //Smith- LegendBoxSmith
                // When the Smith legend box is present, it receives fill, fill gradient, border,
                // series title, check box, check mark and shadow colors.
                if (viewSmith.m_legendBox != null)
                {
                    viewSmith.m_legendBox.m_fill.SetCurrentValue(Fill.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(legendBoxFillColor));
                    viewSmith.m_legendBox.m_fill.SetCurrentValue(Fill.GradientColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(legendBoxFillGradientColor));
                    viewSmith.m_legendBox.SetCurrentValue(LegendBoxBase.BorderColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(legendBoxBorderColor));
                    viewSmith.m_legendBox.SetCurrentValue(LegendBoxBase.SeriesTitleColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(legendBoxSeriesTitleColor));
                    viewSmith.m_legendBox.SetCurrentValue(LegendBoxBase.CheckBoxColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(legendBoxCheckBoxColor));
                    viewSmith.m_legendBox.SetCurrentValue(LegendBoxBase.CheckMarkColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(legendBoxCheckMarkColor));
                    viewSmith.m_legendBox.m_shadow.SetCurrentValue(Shadow.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(legendBoxShadowColor));
                }
                #endregion
            }

            //ViewPie3D
            if (m_viewPie3D != null)
            {
                // The pie block themes annotations, slices and the pie legend box. Each of the
                // three is null-checked on its own.
                ViewPie3D viewPie3D = m_viewPie3D;
                #region //Pie3D- Annotation
                if (viewPie3D.m_listAnnotations != null)
                {
                    // Pie annotations receive the same five annotation colors as the other views.
                    System.Collections.Generic.IList<Annotation3DPie> lAs = viewPie3D.m_listAnnotations ?? global::tasph<Annotation3DPie>.amsyy;
                    foreach (Annotation3DPie annotation in lAs)
                    {
                        annotation.m_lineStyleBorder.SetCurrentValue(LineStyle.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(annotationBorderColor));
                        annotation.m_lineStyleArrow.SetCurrentValue(LineStyle.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(annotationArrowColor));
                        annotation.m_fill.SetCurrentValue(Fill.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(annotationFillColor));
                        annotation.m_fill.SetCurrentValue(Fill.GradientColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(annotationFillGradientColor));
                        annotation.m_textStyle.SetCurrentValue(AnnotationTextStyle.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(annotationTextColor));
                    }
                }
                #endregion
                #region //ViewPie3D- PieSlice
                // Each pie slice takes one palette color in list order, starting at entry 0, with
                // the same transparency rule as the series above. With more slices than palette
                // entries, colors repeat; for example, with eight entries the ninth slice matches
                // the first.
                int iColor = 0;
                if (viewPie3D.m_listPieItems != null)
                {
                    System.Collections.Generic.IList<PieSlice> lsP = viewPie3D.m_listPieItems ?? global::tasph<PieSlice>.amsyy;
                    foreach (PieSlice pieItem in lsP)
                    {
                        if (makeSeriesTransparent)
                            pieItem.SetCurrentValue(PieSlice.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(colorSet[iColor % colorSet.Length].CalculateGradient(seriesBlendColor, 50)));
                        else
                            pieItem.SetCurrentValue(PieSlice.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(colorSet[iColor % colorSet.Length]));
                        iColor += 1;
                    }
                }
                #endregion
                #region //ViewPie3D- LegendBox3DPie
                // When the pie legend box is present, it receives the same ten legend colors as
                // the XY and 3D legend boxes, including the value label and units colors.
                if (viewPie3D.m_legendBox3DPie != null)
                {
                    viewPie3D.m_legendBox3DPie.m_fill.SetCurrentValue(Fill.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(legendBoxFillColor));
                    viewPie3D.m_legendBox3DPie.m_fill.SetCurrentValue(Fill.GradientColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(legendBoxFillGradientColor));
                    viewPie3D.m_legendBox3DPie.SetCurrentValue(LegendBoxBase.BorderColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(legendBoxBorderColor));
                    viewPie3D.m_legendBox3DPie.SetCurrentValue(LegendBoxBase.SeriesTitleColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(legendBoxSeriesTitleColor));
                    viewPie3D.m_legendBox3DPie.SetCurrentValue(LegendBoxBase.CheckBoxColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(legendBoxCheckBoxColor));
                    viewPie3D.m_legendBox3DPie.SetCurrentValue(LegendBoxBase.CheckMarkColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(legendBoxCheckMarkColor));
                    viewPie3D.m_legendBox3DPie.m_shadow.SetCurrentValue(Shadow.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(legendBoxShadowColor));
                    viewPie3D.m_legendBox3DPie.SetCurrentValue(LegendBoxBase.ValueLabelColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(legendBoxValueLabelColor));
                    viewPie3D.m_legendBox3DPie.SetCurrentValue(LegendBoxBase.UnitsColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(legendBoxUnitsColor));
                }
                #endregion
            }
            //ScrollBar

            foreach (HorizontalScrollBar sbr in m_listHorizontalScrollBars)
            {
                // Scroll bars are themed last, whether or not any view exists. Each horizontal bar
                // receives a background fill and gradient, a two-color border, a button shape
                // border and two colors, button symbol colors and border, and a thumb border and
                // two colors.
                sbr.m_backgroundFill.SetCurrentValue(Fill.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(scrollBarBackgroundColor));
                sbr.m_backgroundFill.SetCurrentValue(Fill.GradientColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(scrollBarBackgroundGradientColor));
                sbr.m_border.SetCurrentValue(Border.Color1Property, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(scrollBarBorderColor1));
                sbr.m_border.SetCurrentValue(Border.Color2Property, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(scrollBarBorderColor2));
                // Buttons, symbols and the thumb are all set through PointShapeStyleBase<Shape>
                // properties. Color1 and Color2 take the palette's two-color pairs, and
                // BorderColor takes the matching border color.
                sbr.m_buttonOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<Shape>.BorderColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(scrollBarButtonBorderColor));
                sbr.m_buttonOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<Shape>.Color1Property, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(scrollBarButtonColor1));
                sbr.m_buttonOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<Shape>.Color2Property, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(scrollBarButtonColor2));
                sbr.m_buttonOptions.m_symbol.SetCurrentValue(PointShapeStyleBase<Shape>.Color1Property, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(scrollBarSymbolColor1));
                sbr.m_buttonOptions.m_symbol.SetCurrentValue(PointShapeStyleBase<Shape>.Color2Property, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(scrollBarSymbolColor2));
                sbr.m_buttonOptions.m_symbol.SetCurrentValue(PointShapeStyleBase<Shape>.BorderColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(scrollBarSymbolBorderColor));
                sbr.m_scrollThumbOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<Shape>.BorderColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(scrollBarThumbBorderColor));
                sbr.m_scrollThumbOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<Shape>.Color1Property, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(scrollBarThumbColor1));
                sbr.m_scrollThumbOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<Shape>.Color2Property, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(scrollBarThumbColor2));
            }
            // Vertical scroll bars receive the same thirteen assignments as horizontal ones, so a
            // new scroll bar color must be added to both loops. Neither list is null-checked.
            foreach (VerticalScrollBar sbr in m_listVerticalScrollBars)
            {
                // Background and border colors come first, then button, symbol and thumb colors,
                // in the same order as in the horizontal loop, so the two loops can be compared
                // line by line.
                sbr.m_backgroundFill.SetCurrentValue(Fill.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(scrollBarBackgroundColor));
                sbr.m_backgroundFill.SetCurrentValue(Fill.GradientColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(scrollBarBackgroundGradientColor));
                sbr.m_border.SetCurrentValue(Border.Color1Property, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(scrollBarBorderColor1));
                sbr.m_border.SetCurrentValue(Border.Color2Property, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(scrollBarBorderColor2));
                sbr.m_buttonOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<Shape>.BorderColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(scrollBarButtonBorderColor));
                sbr.m_buttonOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<Shape>.Color1Property, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(scrollBarButtonColor1));
                sbr.m_buttonOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<Shape>.Color2Property, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(scrollBarButtonColor2));
                sbr.m_buttonOptions.m_symbol.SetCurrentValue(PointShapeStyleBase<Shape>.Color1Property, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(scrollBarSymbolColor1));
                sbr.m_buttonOptions.m_symbol.SetCurrentValue(PointShapeStyleBase<Shape>.Color2Property, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(scrollBarSymbolColor2));
                sbr.m_buttonOptions.m_symbol.SetCurrentValue(PointShapeStyleBase<Shape>.BorderColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(scrollBarSymbolBorderColor));
                sbr.m_scrollThumbOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<Shape>.BorderColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(scrollBarThumbBorderColor));
                sbr.m_scrollThumbOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<Shape>.Color1Property, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(scrollBarThumbColor1));
                sbr.m_scrollThumbOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<Shape>.Color2Property, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(scrollBarThumbColor2));
            }
        }
        #endregion
    }
}

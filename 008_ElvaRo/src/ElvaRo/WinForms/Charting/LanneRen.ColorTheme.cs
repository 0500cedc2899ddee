/*
 * Maps a ColorTheme value onto the colors of every chart element the control currently holds.
 * Eight theme values are handed whole to ApplyTheme with a prebuilt theme object and return at
 * once. Every other value starts from the DefaultColors set, which SkyBlue and LightGray then
 * override, and those two also switch on a palette blended toward a darker color. From the chosen
 * base colors the method derives fainter tick and grid shades. It then walks the chart title and
 * background, each view that is non-null (XY, 3D, polar, Smith and 3D pie) and every horizontal
 * and vertical scroll bar, passing each model field and its paired UI field together to
 * ChartTools. Per-item colors for series, bars, constant lines and pie slices cycle through the
 * palette by position, and the theme value is stored in m_colorTheme only after all of this has
 * run.
 */
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using ElvaRo.WinForms.Charting.Views.View3D;
using ElvaRo.WinForms.Charting.Views.ViewPolar;
using ElvaRo.WinForms.Charting.Views.ViewSmith;
using ElvaRo.WinForms.Charting.Views.ViewRound;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.SeriesPolar;
using ElvaRo.WinForms.Charting.Views.ViewPie3D;

namespace ElvaRo.WinForms.Charting
{
    public sealed partial class LightningChart :
        UserControl, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Takes any ColorTheme value. A value that matches neither a delegated branch nor SkyBlue
        /// or LightGray is not rejected: it falls through with the untouched DefaultColors locals
        /// and the black-background series palette. All effects are writes into the view models,
        /// the legend boxes and the scroll bars. Nothing is returned.
        /// </summary>
        private void ApplyColorTheme(ColorTheme theme)
        {
            // A control that is disposing or already disposed is left exactly as it is. A theme
            // request that arrives during teardown therefore does no work, and m_colorTheme keeps
            // its previous value.
            if (m_bDisposing || m_bDisposed)
                return;

            // Each of the eight branches below hands a ready theme object to ApplyTheme and
            // returns at once. For these values none of the local color setup, the view walking or
            // the m_colorTheme assignment at the end of this method runs.
            if (theme == ColorTheme.CustomDynamicTheme)
            {
                // The argument is the member named CustomDynamicTheme, which is a different thing
                // from the enum value of the same name that selected this branch.
                ApplyTheme(CustomDynamicTheme);
                return;
            }
            else if (theme == ColorTheme.Magma)
            {
                // Magma is the only value here whose theme object has a different name,
                // RedMagmaTheme. The other branches pass a member named exactly like their enum
                // value.
                ApplyTheme(RedMagmaTheme);
                return;
            }
            else if (theme == ColorTheme.TurquoiseHexagon)
            {
                // As with the other delegated values, the early return means no per-view color in
                // this method is touched for this theme.
                ApplyTheme(TurquoiseHexagon);
                return;
            }
            else if (theme == ColorTheme.Paper)
            {
                ApplyTheme(Paper);
                return;
            }
            else if (theme == ColorTheme.Auroras)
            {
                ApplyTheme(Auroras);
                return;
            }
            else if (theme == ColorTheme.BrushedMetal)
            {
                ApplyTheme(BrushedMetal);
                return;
            }
            else if (theme == ColorTheme.RedCarbon)
            {
                ApplyTheme(RedCarbon);
                return;
            }
            else if (theme == ColorTheme.WorldCyberSpace)
            {
                ApplyTheme(WorldCyberSpace);
                return;
            }

            //Original Themes

            ColorRD[] DefaultSeriesColors = ChartExtensions.ToTypedArray(DefaultColors.SeriesForBlackBackground);

            // From here every color local starts at its DefaultColors entry, together with the
            // black-background series palette declared just above. A theme other than SkyBlue or
            // LightGray keeps all of these values unchanged.
            ColorRD chartBackground = ChartExtensions.ColorToRD(DefaultColors.Background);

            ColorRD chartBackgroundGradient = ChartExtensions.ColorToRD(DefaultColors.BackgroundGradient);

            ColorRD graphBackground = ChartExtensions.ColorToRD(DefaultColors.GraphBackground);

            ColorRD graphBackgroundGradient = ChartExtensions.ColorToRD(DefaultColors.GraphBackgroundGradient);

            ColorRD title = ChartExtensions.ColorToRD(DefaultColors.Title);

            ColorRD graphBorder = ChartExtensions.ColorToRD(DefaultColors.GraphBorder);

            ColorRD axisTitle = ChartExtensions.ColorToRD(DefaultColors.AxisTitle);

            ColorRD xAxis = ChartExtensions.ColorToRD(DefaultColors.XAxis);

            // irPolarAxis reaches only the polar and Smith views, where it is copied into
            // axisSerieColor and gridAngular for axis lines, units, grids and ticks.
            ColorRD irPolarAxis = ChartExtensions.ColorToRD(DefaultColors.PolarAxis);

            // Although it is read from DefaultColors.YAxis, zAxis is only consumed by the 3D view,
            // where it colors the axis line of every 3D axis.
            ColorRD zAxis = ChartExtensions.ColorToRD(DefaultColors.YAxis);

            ColorRD axisNib = ChartExtensions.ColorToRD(DefaultColors.AxisNibs2D);

            ColorRD axisNib3D = ChartExtensions.ColorToRD(DefaultColors.AxisNibs3D);

            // axisTick2D is the base for the 50, 25 and 12 percent alpha shades that color minor
            // ticks and grids in the XY and polar views.
            ColorRD axisTick2D = ChartExtensions.ColorToRD(DefaultColors.AxisMajorDivTick);

            // axisTick3D plays the same role for the 3D axes, with its own set of reduced-alpha
            // shades.
            ColorRD axisTick3D = ChartExtensions.ColorToRD(DefaultColors.AxisMajorDivTick3D);

            ColorRD axisLabels = ChartExtensions.ColorToRD(DefaultColors.AxisLabels);

            ColorRD annotationBorder = ChartExtensions.ColorToRD(DefaultColors.AnnotationBorder);

            ColorRD annotationArrow = ChartExtensions.ColorToRD(DefaultColors.AnnotationArrow);

            ColorRD annotationFill = ChartExtensions.ColorToRD(DefaultColors.AnnotFill);

            ColorRD annotationFillGradient = ChartExtensions.ColorToRD(DefaultColors.AnnotFillGradient);

            ColorRD annotationText = ChartExtensions.ColorToRD(DefaultColors.Annottext);

            ColorRD legendBoxFill = ChartExtensions.ColorToRD(DefaultColors.LegendBox);

            ColorRD legendBoxFillGradient = ChartExtensions.ColorToRD(DefaultColors.LegendBoxGradient);

            ColorRD legendBoxBorder = ChartExtensions.ColorToRD(DefaultColors.LegendBoxBorder);

            ColorRD legendBoxCategory = ChartExtensions.ColorToRD(DefaultColors.LegendBoxCategory);

            ColorRD legendBoxText = ChartExtensions.ColorToRD(DefaultColors.LegendBoxText);

            ColorRD legendBoxCheckBox = ChartExtensions.ColorToRD(DefaultColors.LegendBoxCheckBox);

            ColorRD legendBoxCheckMark = ChartExtensions.ColorToRD(DefaultColors.LegendBoxCheckMark);

            ColorRD legendBoxShadow = ChartExtensions.ColorToRD(DefaultColors.LegendBoxShadow);

            ColorRD legendBoxValueLabels = ChartExtensions.ColorToRD(DefaultColors.LegendBoxValueLabels);

            // The unit-label color starts from the same DefaultColors entry as the value labels.
            // SkyBlue and LightGray assign the two separately, but each gives them the same color.
            ColorRD legendBoxUnitLabels = ChartExtensions.ColorToRD(DefaultColors.LegendBoxValueLabels);

            ColorRD cursor = ChartExtensions.ColorToRD(DefaultColors.LineSeriesCursor);

            // zoomRect and zoomOutRect, like zoomRectFill and zoomOutRectFill, start from the same
            // default entries. Both predefined themes also keep the zoom-in and zoom-out colors
            // equal.
            ColorRD zoomRect = ChartExtensions.ColorToRD(DefaultColors.ZoomRectangle);

            ColorRD zoomOutRect = ChartExtensions.ColorToRD(DefaultColors.ZoomRectangle);

            ColorRD zoomRectFill = ChartExtensions.ColorToRD(DefaultColors.ZoomRectangleFill);

            ColorRD zoomOutRectFill = ChartExtensions.ColorToRD(DefaultColors.ZoomRectangleFill);

            // Despite its name, in this method dataCursorTableBorder is read only as the blend
            // target for the palette when bDarkMode is set. Both themes that turn bDarkMode on
            // replace this White first, so the default value is never blended in.
            ColorRD dataCursorTableBorder = ColorRD.White;

            // The scroll-bar locals follow their use further down. sbBg covers background fill and
            // border, sbBo the button shape, sbBoi the button symbol, and sbSo the scroll thumb.
            ColorRD sbBgBackgroundFill = ChartExtensions.ColorToRD(DefaultColors.ScrollBar_BackgroundFill_Color);

            ColorRD sbBgBackgroundFillGradient = ChartExtensions.ColorToRD(DefaultColors.ScrollBar_BackgroundFill_GradientColor);

            ColorRD sbBgColor1 = ChartExtensions.ColorToRD(DefaultColors.ScrollBar_Border_Color1);

            ColorRD sbBgColor2 = ChartExtensions.ColorToRD(DefaultColors.ScrollBar_Border_Color2);

            ColorRD sbBoBorderColor = ChartExtensions.ColorToRD(DefaultColors.ScrollBar_ButtonOptions_BorderColor);

            ColorRD sbBoColor1 = ChartExtensions.ColorToRD(DefaultColors.ScrollBar_ButtonOptions_Color1);

            ColorRD sbBoColor2 = ChartExtensions.ColorToRD(DefaultColors.ScrollBar_ButtonOptions_Color2);

            ColorRD sbBoiBorderColor = ChartExtensions.ColorToRD(DefaultColors.ScrollBar_ButtonOptions_Icon_BorderColor);

            ColorRD sbBoiColor1 = ChartExtensions.ColorToRD(DefaultColors.ScrollBar_ButtonOptions_Icon_Color1);

            ColorRD sbBoiColor2 = ChartExtensions.ColorToRD(DefaultColors.ScrollBar_ButtonOptions_Icon_Color2);

            ColorRD sbSoBorderColor = ChartExtensions.ColorToRD(DefaultColors.ScrollBar_ScrollThumbOptions_BorderColor);

            ColorRD sbSoColor1 = ChartExtensions.ColorToRD(DefaultColors.ScrollBar_ScrollThumbOptions_Color1);

            ColorRD sbSoColor2 = ChartExtensions.ColorToRD(DefaultColors.ScrollBar_ScrollThumbOptions_Color2);

            // dataCursorResults reaches only the XY view, as the text color of the data cursor's
            // results table.
            ColorRD dataCursorResults = ChartExtensions.ColorToRD(DefaultColors.DataCursorTableText);

            // AlphaValue is used only for the fill of polar area series. It gives them an alpha of
            // 160 out of 255.
            int AlphaValue = 160;

            // When bDarkMode is true, each palette color given to line, sample, line-collection,
            // high-low, bar and constant-line series, to polar point-line series and to pie slices
            // first goes through CalculateGradient toward dataCursorTableBorder at 50.0. Polar
            // area series never take this step.
            bool bDarkMode = false;

            // chart3DColors is constructed here and not changed afterwards, so the 3D view
            // receives the Wall3DColors defaults under every theme this method handles.
            Wall3DColors chart3DColors = new Wall3DColors();
            #region Predefined Themes

            // SkyBlue overrides the default set with a blue scheme, switches the palette to
            // DefaultColors.Series and turns on bDarkMode.
            if (theme == ColorTheme.SkyBlue)
            {
                // The palette is swapped for the plain series set. From here, bDarkMode decides
                // whether each entry is blended before use.
                DefaultSeriesColors = ChartExtensions.ToTypedArray(DefaultColors.Series);

                chartBackground = ColorRD.White;

                chartBackgroundGradient = ColorRD.SteelBlue;

                // The graph background is derived from White using chartBackgroundGradient, which
                // must already hold SteelBlue from the line above, at 10.0 and 30.0. Reordering
                // these assignments would blend against the default gradient instead.
                graphBackground = ColorRD.White.CalculateGradient(chartBackgroundGradient, 10.0);

                graphBackgroundGradient = ColorRD.White.CalculateGradient(chartBackgroundGradient, 30.0);

                title = ColorRD.White;

                graphBorder = ColorRD.DarkBlue;

                axisTitle = ColorRD.RoyalBlue;

                xAxis = ColorRD.RoyalBlue;

                zAxis = ColorRD.RoyalBlue;

                irPolarAxis = ColorRD.RoyalBlue;

                // With an alpha of 200 for major ticks, the downsampling below gives alphas of 100
                // for minor ticks, 50 for the major grid and 25 for the minor grid.
                axisTick2D = ColorRD.FromArgb(200, 0, 0, 0);

                axisTick3D = ColorRD.FromArgb(200, 0, 0, 0);

                axisLabels = ColorRD.MidnightBlue;

                axisNib = ColorRD.AliceBlue;

                axisNib3D = ColorRD.AliceBlue;

                annotationArrow = ColorRD.DarkBlue;

                annotationBorder = ColorRD.DarkBlue;

                annotationFill = ColorRD.SkyBlue;

                annotationFillGradient = ColorRD.MidnightBlue;

                annotationText = ColorRD.White;

                legendBoxFill = ColorRD.DodgerBlue;

                legendBoxFillGradient = ColorRD.MidnightBlue;

                // The legend border is a blue with alpha 160, so it is partly transparent over the
                // legend fill.
                legendBoxBorder = ColorRD.FromArgb(160, 0, 0, 200);

                legendBoxCategory = ColorRD.Cyan;

                legendBoxText = ColorRD.AliceBlue;

                legendBoxCheckBox = ColorRD.MidnightBlue;

                legendBoxCheckMark = ColorRD.Aqua;

                legendBoxShadow = ColorRD.FromArgb(160, 0, 0, 64);

                legendBoxValueLabels = ColorRD.AliceBlue;

                legendBoxUnitLabels = ColorRD.AliceBlue;

                // FromArgb with an alpha and a base color keeps Navy's RGB channels and sets alpha
                // to 120.
                cursor = ColorRD.FromArgb(120, ColorRD.Navy);

                zoomRect = ColorRD.FromArgb(200, 0, 0, 100);

                zoomOutRect = ColorRD.FromArgb(200, 0, 0, 100);

                // The zoom rectangle fill has alpha 30 out of 255, while its outline uses alpha
                // 200.
                zoomRectFill = ColorRD.FromArgb(30, 0, 192, 255);

                zoomOutRectFill = ColorRD.FromArgb(30, 0, 192, 255);

                // MidnightBlue is also the target that every palette color is blended toward,
                // because bDarkMode is set just below.
                dataCursorTableBorder = ColorRD.MidnightBlue;

                // Although named dark mode, this flag is turned on by both predefined light themes
                // in this method and by nothing else.
                bDarkMode = true;

                sbBgBackgroundFill = ColorRD.White;

                sbBgBackgroundFillGradient = ColorRD.SteelBlue;

                sbBgColor1 = ColorRD.SteelBlue;

                sbBgColor2 = ColorRD.LightSteelBlue;

                sbBoBorderColor = ColorRD.LightSteelBlue;

                sbBoColor1 = ColorRD.White;

                sbBoColor2 = ColorRD.SteelBlue;

                sbBoiBorderColor = ColorRD.LightSteelBlue;

                sbBoiColor1 = ColorRD.Black;

                sbBoiColor2 = ColorRD.SteelBlue;

                sbSoBorderColor = ColorRD.LightSteelBlue;

                sbSoColor1 = ColorRD.White;

                sbSoColor2 = ColorRD.SteelBlue;

                dataCursorResults = ColorRD.AliceBlue;
            }
            else if (theme == ColorTheme.LightGray)
            {
                // LightGray follows the same pattern as SkyBlue. It uses the plain series palette,
                // grey tones throughout, and bDarkMode with DarkGray as the blend target.
                DefaultSeriesColors = ChartExtensions.ToTypedArray(DefaultColors.Series);

                chartBackground = ColorRD.White;

                chartBackgroundGradient = ColorRD.FromArgb(210, 210, 210);

                // Unlike SkyBlue, the first graph background step blends White against
                // chartBackground, itself White here, at 10.0. Only the gradient end at 50.0 uses
                // the grey gradient color.
                graphBackground = ColorRD.White.CalculateGradient(chartBackground, 10.0);

                graphBackgroundGradient = ColorRD.White.CalculateGradient(chartBackgroundGradient, 50.0);

                title = ColorRD.DarkGray;

                graphBorder = ColorRD.DimGray;

                axisTitle = ColorRD.DarkGray;

                // The same mid grey of 160,160,160 is given to the X axis, Z axis and polar axis
                // colors.
                xAxis = ColorRD.FromArgb(160, 160, 160);

                zAxis = ColorRD.FromArgb(160, 160, 160);

                irPolarAxis = ColorRD.FromArgb(160, 160, 160);

                axisTick2D = ColorRD.FromArgb(200, 0, 0, 0);

                axisTick3D = ColorRD.FromArgb(200, 0, 0, 0);

                axisLabels = ColorRD.FromArgb(50, 50, 50);

                axisNib = ColorRD.DimGray;

                axisNib3D = ColorRD.DimGray;

                annotationArrow = ColorRD.FromArgb(100, 100, 100);

                annotationBorder = ColorRD.FromArgb(100, 100, 100);

                annotationFill = ColorRD.FromArgb(200, 200, 200); ;

                annotationFillGradient = ColorRD.FromArgb(150, 150, 150);

                annotationText = ColorRD.Black;

                legendBoxFill = ColorRD.WhiteSmoke;

                legendBoxFillGradient = ColorRD.Gainsboro;

                legendBoxBorder = ColorRD.FromArgb(160, 150, 150, 150);

                legendBoxCategory = ColorRD.Black;

                legendBoxText = ColorRD.FromArgb(30, 30, 30);

                legendBoxCheckBox = ColorRD.Black;

                legendBoxCheckMark = ColorRD.DimGray;

                legendBoxShadow = ColorRD.FromArgb(160, 0, 0, 0);

                legendBoxValueLabels = ColorRD.Black;

                legendBoxUnitLabels = ColorRD.Black;

                // The cursor keeps the RGB of a near-black 40,40,40 with alpha 120.
                cursor = ColorRD.FromArgb(120, ColorRD.FromArgb(40, 40, 40));

                zoomRect = ColorRD.FromArgb(200, 50, 50, 50);

                zoomOutRect = ColorRD.FromArgb(200, 50, 50, 50);

                zoomRectFill = ColorRD.FromArgb(30, 50, 50, 50);

                zoomOutRectFill = ColorRD.FromArgb(30, 50, 50, 50);

                // DarkGray is the blend target for every palette color in this theme, as in
                // SkyBlue with MidnightBlue.
                dataCursorTableBorder = ColorRD.DarkGray;

                // As in SkyBlue, this flag makes every palette color below pass through the 50.0
                // blend toward DarkGray.
                bDarkMode = true;

                sbBgBackgroundFill = ColorRD.White;

                sbBgBackgroundFillGradient = ColorRD.DarkGray;

                sbBgColor1 = ColorRD.DarkGray;

                sbBgColor2 = ColorRD.LightGray;

                sbBoBorderColor = ColorRD.LightGray;

                sbBoColor1 = ColorRD.White;

                sbBoColor2 = ColorRD.DarkGray;

                sbBoiBorderColor = ColorRD.Silver;

                sbBoiColor1 = ColorRD.Black;

                sbBoiColor2 = ColorRD.DarkGray;

                sbSoBorderColor = ColorRD.LightGray;

                sbSoColor1 = ColorRD.White;

                sbSoColor2 = ColorRD.DarkGray;

                dataCursorResults = ColorRD.FromArgb(30, 30, 30);
            }
            #endregion

            #region Downsample colors 50% or 25%
            // The shades keep the RGB channels and reduce only alpha, with integer division. With
            // A = 200 the 50 shade gets 100 and the 25 shade gets 50.
            ColorRD axisTick2D50 = ColorRD.FromArgb(axisTick2D.A / 2, axisTick2D.R, axisTick2D.G, axisTick2D.B);
            ColorRD axisTick2D25 = ColorRD.FromArgb(axisTick2D.A / 4, axisTick2D.R, axisTick2D.G, axisTick2D.B);
            // The 12 shade divides the 50 shade's alpha by 4, so it is about one eighth of the
            // original. With A = 200 that is 100 / 4 = 25. With A = 255 it is 127 / 4 = 31, since
            // each division truncates.
            ColorRD axisTick2D12 = ColorRD.FromArgb(axisTick2D50.A / 4, axisTick2D50.R, axisTick2D50.G, axisTick2D50.B);

            // The same three shades are built for 3D ticks and grids from axisTick3D.
            ColorRD axisTick3D50 = ColorRD.FromArgb(axisTick3D.A / 2, axisTick3D.R, axisTick3D.G, axisTick3D.B);
            ColorRD axisTick3D25 = ColorRD.FromArgb(axisTick3D.A / 4, axisTick3D.R, axisTick3D.G, axisTick3D.B);
            ColorRD axisTick3D12 = ColorRD.FromArgb(axisTick3D50.A / 4, axisTick3D50.R, axisTick3D50.G, axisTick3D50.B);

            #endregion

            //Change models' colors
            m_title.m_color = title;
            // The chart-wide background and its gradient are written directly, with no UI pair.
            m_fillBackground.m_color = chartBackground;
            m_fillBackground.m_colorGradient = chartBackgroundGradient;

            // The XY view section runs only when an XY view exists. Each block inside null-checks
            // its own list or options object.
            if (m_viewXY != null)//Theme for XY-view
            {
                ViewXY model = m_viewXY;
                //Background fill
                if (model.m_fillGraph != null)
                {
                    // Each ChartTools.AssignColor call receives the ColorRD model field, the new
                    // value and the paired UI field by reference, so both sides of the pair are
                    // handed over in one call.
                    ChartTools.AssignColor(ref model.m_fillGraph.m_color, graphBackground, ref model.m_fillGraph.m_colorUI);
                    ChartTools.AssignColor(ref model.m_fillGraph.m_colorGradient, graphBackgroundGradient, ref model.m_fillGraph.m_colorGradientUI);
                }

                //Border
                ChartTools.AssignColor(ref model.m_tbMarginBorder.anaba, graphBorder, ref model.m_tbMarginBorder.m_ColorUI);

                // The four zoom rectangle parts are checked one by one, so any that are null are
                // skipped while the others still get their colors.
                if (model.m_zoomPanOptions != null)
                {
                    if (model.m_zoomPanOptions.m_zoomRectLine != null)
                    {
                        ChartTools.AssignColor(ref model.m_zoomPanOptions.m_zoomRectLine.natja, zoomRect, ref model.m_zoomPanOptions.m_zoomRectLine.m_colorUI);
                    }

                    if (model.m_zoomPanOptions.m_zoomOutRectLine != null)
                    {
                        ChartTools.AssignColor(ref model.m_zoomPanOptions.m_zoomOutRectLine.natja, zoomOutRect, ref model.m_zoomPanOptions.m_zoomOutRectLine.m_colorUI);
                    }

                    if (model.m_zoomPanOptions.m_zoomRectFill != null)
                    {
                        ChartTools.AssignColor(ref model.m_zoomPanOptions.m_zoomRectFill.m_color, zoomRectFill, ref model.m_zoomPanOptions.m_zoomRectFill.m_colorUI);
                    }

                    if (model.m_zoomPanOptions.m_zoomOutRectFill != null)
                    {
                        ChartTools.AssignColor(ref model.m_zoomPanOptions.m_zoomOutRectFill.m_color, zoomOutRectFill, ref model.m_zoomPanOptions.m_zoomOutRectFill.m_colorUI);
                    }
                }

                // Every X axis gets the full tick color on major ticks and the 50, 25 and 12
                // shades on minor ticks, major grid and minor grid. Fainter colors go to the finer
                // lines.
                if (model.m_listXAxes != null)
                    foreach (AxisX axisX in model.m_listXAxes)
                    {
                        ChartTools.AssignColor(ref axisX.m_title.m_color, axisTitle, ref axisX.m_title.m_colorUI);
                        ChartTools.AssignColor(ref axisX.m_majorTickStyle.natja, axisTick2D, ref axisX.m_majorTickStyle.m_colorUI);
                        ChartTools.AssignColor(ref axisX.m_minorTickStyle.natja, axisTick2D50, ref axisX.m_minorTickStyle.m_colorUI);
                        ChartTools.AssignColor(ref axisX.m_majorGrid.m_color, axisTick2D25, ref axisX.m_majorGrid.m_colorUI);
                        ChartTools.AssignColor(ref axisX.m_minorGrid.m_color, axisTick2D12, ref axisX.m_minorGrid.m_colorUI);
                        ChartTools.AssignColor(ref axisX.m_labelsFontColor, axisLabels, ref axisX.m_labelsFontColorUI);
                        ChartTools.AssignColor(ref axisX.m_axisColor, xAxis, ref axisX.m_axisColorUI);
                        ChartTools.AssignColor(ref axisX.m_scaleNib.natja, axisNib, ref axisX.m_scaleNib.m_colorUI);
                    }

                // Y axes receive the same tick, grid, label, title and nib colors as X axes.
                if (model.m_listYAxes != null)
                    foreach (AxisY tmpAxis in model.m_listYAxes)
                    {
                        ChartTools.AssignColor(ref tmpAxis.m_title.m_color, axisTitle, ref tmpAxis.m_title.m_colorUI);
                        ChartTools.AssignColor(ref tmpAxis.m_majorTickStyle.natja, axisTick2D, ref tmpAxis.m_majorTickStyle.m_colorUI);
                        ChartTools.AssignColor(ref tmpAxis.m_minorTickStyle.natja, axisTick2D50, ref tmpAxis.m_minorTickStyle.m_colorUI);
                        ChartTools.AssignColor(ref tmpAxis.m_majorGrid.m_color, axisTick2D25, ref tmpAxis.m_majorGrid.m_colorUI);
                        ChartTools.AssignColor(ref tmpAxis.m_minorGrid.m_color, axisTick2D12, ref tmpAxis.m_minorGrid.m_colorUI);
                        ChartTools.AssignColor(ref tmpAxis.m_labelsFontColor, axisLabels, ref tmpAxis.m_labelsFontColorUI);
                        // The Y axis line also takes xAxis, so in the XY view X and Y axis lines
                        // share one color and zAxis is not used here.
                        ChartTools.AssignColor(ref tmpAxis.m_axisColor, xAxis, ref tmpAxis.m_axisColorUI);
                        ChartTools.AssignColor(ref tmpAxis.m_scaleNib.natja, axisNib, ref tmpAxis.m_scaleNib.m_colorUI);
                    }

                //Annotations
                if (model.m_listAnnotations != null)
                    foreach (AnnotationXY annotationXY in model.m_listAnnotations)
                    {
                        // Every XY annotation gets the same border, arrow, fill, fill gradient and
                        // text colors.
                        ChartTools.AssignColor(ref annotationXY.m_lineStyleBorder.natja, annotationBorder, ref annotationXY.m_lineStyleBorder.m_colorUI);
                        ChartTools.AssignColor(ref annotationXY.m_lineStyleArrow.natja, annotationArrow, ref annotationXY.m_lineStyleArrow.m_colorUI);
                        ChartTools.AssignColor(ref annotationXY.m_fill.m_color, annotationFill, ref annotationXY.m_fill.m_colorUI);
                        ChartTools.AssignColor(ref annotationXY.m_fill.m_colorGradient, annotationFillGradient, ref annotationXY.m_fill.m_colorGradientUI);
                        ChartTools.AssignColor(ref annotationXY.m_textStyle.m_colorRD, annotationText, ref annotationXY.m_textStyle.m_colorUI);
                    }

                // Line series
                int index = 0;
                // Series colors cycle through the palette by position. With a 3-color palette and
                // 5 line series the indexes are 0, 1, 2, 0, 1. The palette must hold at least one
                // color, since the modulo divides by its length.
                foreach (PointLineSeriesBase tmpSerie in model.GetAllLineSeries())
                {
                    if (bDarkMode)
                    {
                        // In dark mode the palette color is passed to CalculateGradient toward
                        // dataCursorTableBorder at 50.0 before conversion to a
                        // System.Drawing.Color for kwker.
                        tmpSerie.m_lineStyle.kwker(ChartExtensions.ToColor(DefaultSeriesColors[index % DefaultSeriesColors.Length].CalculateGradient(dataCursorTableBorder, 50.0)));
                    }
                    else
                    {
                        tmpSerie.m_lineStyle.kwker(ChartExtensions.ToColor(DefaultSeriesColors[index % DefaultSeriesColors.Length]));
                    }
                    index++;
                }

                // Sample series
                index = 0;
                // Sample data block series are colored through their Color property rather than a
                // line style, using the same cycling index.
                foreach (SampleDataBlockSeries tmpSerie in model.m_listSampleDataBlockSeries)
                {
                    if (bDarkMode)
                    {
                        tmpSerie.Color = ChartExtensions.ToColor(DefaultSeriesColors[index % DefaultSeriesColors.Length].CalculateGradient(dataCursorTableBorder, 50.0));
                    }
                    else
                    {
                        tmpSerie.Color = ChartExtensions.ToColor(DefaultSeriesColors[index % DefaultSeriesColors.Length]);
                    }

                    index++;
                }

                // Line collections
                index = 0;
                // The index restarts at 0 for each series kind, so the first line series, first
                // sample series and first line collection all take the first palette color.
                foreach (LineCollection tmpSerie in model.GetAllLineCollectionSeries())
                {
                    if (bDarkMode)
                    {
                        tmpSerie.m_lineStyle.kwker(ChartExtensions.ToColor(DefaultSeriesColors[index % DefaultSeriesColors.Length].CalculateGradient(dataCursorTableBorder, 50.0)));
                    }
                    else
                    {
                        tmpSerie.m_lineStyle.kwker(ChartExtensions.ToColor(DefaultSeriesColors[index % DefaultSeriesColors.Length]));
                    }
                    index++;
                }

                // HighLow series
                index = 0;
                // High-low series use the same palette cycling. Their fill is then derived from
                // the resulting line color.
                foreach (HighLowSeriesBase series in model.GetAllHighLowSeries())
                {
                    if (bDarkMode)
                    {
                        series.m_lineStyle.kwker(DefaultSeriesColors[index % DefaultSeriesColors.Length].CalculateGradient(dataCursorTableBorder, 50.0).ToColor());
                    }
                    else
                    {
                        series.m_lineStyle.kwker(DefaultSeriesColors[index % DefaultSeriesColors.Length].ToColor());
                    }

                    // The fill reads the line style's natja after the kwker call, so the fill
                    // colors are computed from whatever natja holds at that point. Moving these
                    // lines above kwker changes their source. The fill uses CalculateGradient
                    // toward Black at 20.0 and toward White at 40.0.
                    ChartTools.AssignColor(ref series.m_fill.m_color, series.m_lineStyle.natja.CalculateGradient(ColorRD.Black, 20.0), ref series.m_fill.m_colorUI);
                    ChartTools.AssignColor(ref series.m_fill.m_colorGradient, series.m_lineStyle.natja.CalculateGradient(ColorRD.White, 40.0), ref series.m_fill.m_colorGradientUI);

                    index++;
                }

                //Bar series
                index = 0;
                // Bars get only fill colors. In dark mode the palette entry is first blended
                // toward dataCursorTableBorder at 50.0, and that result is then blended toward
                // Black at 20.0 for the fill and toward White at 40.0 for the gradient.
                if (model.m_listBarSeries != null)
                    foreach (BarSeries tmpSerie in model.m_listBarSeries)
                    {
                        if (bDarkMode)
                        {
                            ChartTools.AssignColor(ref tmpSerie.m_fill.m_color, DefaultSeriesColors[index % DefaultSeriesColors.Length].CalculateGradient(dataCursorTableBorder, 50.0).CalculateGradient(ColorRD.Black, 20.0), ref tmpSerie.m_fill.m_colorUI);
                            ChartTools.AssignColor(ref tmpSerie.m_fill.m_colorGradient, DefaultSeriesColors[index % DefaultSeriesColors.Length].CalculateGradient(dataCursorTableBorder, 50.0).CalculateGradient(ColorRD.White, 40.0), ref tmpSerie.m_fill.m_colorGradientUI);
                        }
                        else
                        {
                            ChartTools.AssignColor(ref tmpSerie.m_fill.m_color, DefaultSeriesColors[index % DefaultSeriesColors.Length].CalculateGradient(ColorRD.Black, 20.0), ref tmpSerie.m_fill.m_colorUI);
                            ChartTools.AssignColor(ref tmpSerie.m_fill.m_colorGradient, DefaultSeriesColors[index % DefaultSeriesColors.Length].CalculateGradient(ColorRD.White, 40.0), ref tmpSerie.m_fill.m_colorGradientUI);
                        }

                        index++;
                    }

                //Constant Line series
                index = 0;
                // Constant lines chain the same steps as the bar fill but use only the Black 20.0
                // step, for their line color.
                foreach (ConstantLine constantLine in model.m_listConstantLineSeries)
                {
                    if (bDarkMode)
                    {
                        ChartTools.AssignColor(ref constantLine.m_lineStyle.natja, DefaultSeriesColors[index % DefaultSeriesColors.Length].CalculateGradient(dataCursorTableBorder, 50.0).CalculateGradient(ColorRD.Black, 20.0), ref constantLine.m_lineStyle.m_colorUI);
                    }
                    else
                    {
                        ChartTools.AssignColor(ref constantLine.m_lineStyle.natja, DefaultSeriesColors[index % DefaultSeriesColors.Length].CalculateGradient(ColorRD.Black, 20.0), ref constantLine.m_lineStyle.m_colorUI);
                    }

                    index++;
                }

                //Cursors
                if (model.m_listCursors != null)
                    foreach (LineSeriesCursor lineSeriesCursor in model.m_listCursors)
                    {
                        // All line-series cursors share the one cursor color. They do not cycle
                        // through the palette.
                        ChartTools.AssignColor(ref lineSeriesCursor.m_lineStyle.natja, cursor, ref lineSeriesCursor.m_lineStyle.m_colorUI);
                    }

                //Legendbox
                if (model.m_listLegendBoxes != null)
                    foreach (LegendBoxXY legendBox in model.m_listLegendBoxes)
                    {
                        // Null entries in the legend-box list are skipped and do not stop the
                        // loop.
                        if (legendBox != null)
                        {
                            // These calls use AssignColorUI, which takes the UI field first and a
                            // System.Drawing.Color converted with ToColor, followed by the ColorRD
                            // field.
                            ChartTools.AssignColorUI(ref legendBox.m_fill.m_colorUI, ChartExtensions.ToColor(legendBoxFill), ref legendBox.m_fill.m_color);
                            ChartTools.AssignColorUI(ref legendBox.m_fill.m_colorGradientUI, ChartExtensions.ToColor(legendBoxFillGradient), ref legendBox.m_fill.m_colorGradient);
                            ChartTools.AssignColorUI(ref legendBox.m_colorBorderUI, ChartExtensions.ToColor(legendBoxBorder), ref legendBox.natku);
                            ChartTools.AssignColorUI(ref legendBox.m_colorCategoryUI, ChartExtensions.ToColor(legendBoxCategory), ref legendBox.natnl);
                            ChartTools.AssignColorUI(ref legendBox.m_colorSeriesTitleUI, ChartExtensions.ToColor(legendBoxText), ref legendBox.nvjhp);
                            ChartTools.AssignColorUI(ref legendBox.m_colorCheckBoxUI, ChartExtensions.ToColor(legendBoxCheckBox), ref legendBox.nvjhn);
                            ChartTools.AssignColorUI(ref legendBox.m_colorCheckMarkUI, legendBoxCheckMark.ToColor(), ref legendBox.nvjho);
                            ChartTools.AssignColorUI(ref legendBox.m_shadow.m_colorUI, legendBoxShadow.ToColor(), ref legendBox.m_shadow.color);
                            ChartTools.AssignColorUI(ref legendBox.m_colorSeriesValueUI, legendBoxValueLabels.ToColor(), ref legendBox.nvjhq);
                            ChartTools.AssignColorUI(ref legendBox.m_colorUnitsUI, legendBoxUnitLabels.ToColor(), ref legendBox.nvjhr);
                        }
                    }

                //Data Cursor
                if ((model.m_dataCursor != null) && (model.m_dataCursor.m_results != null))
                {
                    // The results text color is set only when both the data cursor and its results
                    // object exist.
                    model.m_dataCursor.m_results.SetTextColor(ChartExtensions.ToColor(dataCursorResults));
                }
            }

            //3D-View
            if (m_view3D != null)
            {
                // The 3D view section mixes AssignColorUI for axes with AssignColor for
                // annotations and the legend box.
                View3D model = m_view3D;

                // ibima receives the default Wall3DColors members, with SpecularPower cast to
                // float.
                ibima(model, chart3DColors.Ambient, chart3DColors.Diffuse, chart3DColors.Emissive, chart3DColors.Specular, (float)chart3DColors.SpecularPower, chart3DColors.GridStrip1, chart3DColors.GridStrip2);

                // Every axis from GetAxes takes zAxis for its line and the 3D tick shades for
                // ticks and grids. Major ticks get the full color, minor ticks 50, the major grid
                // 25 and the minor grid 12.
                foreach (var tmpAxis in model.GetAxes())
                {
                    ChartTools.AssignColorUI(ref tmpAxis.m_axisColorUI, ChartExtensions.ToColor(zAxis), ref tmpAxis.m_axisColor);
                    ChartTools.AssignColorUI(ref tmpAxis.m_title.m_colorUI, ChartExtensions.ToColor(axisTitle), ref tmpAxis.m_title.m_color);
                    ChartTools.AssignColorUI(ref tmpAxis.m_majorTickStyle.m_colorUI, ChartExtensions.ToColor(axisTick3D), ref tmpAxis.m_majorTickStyle.natja);
                    ChartTools.AssignColorUI(ref tmpAxis.m_minorTickStyle.m_colorUI, ChartExtensions.ToColor(axisTick3D50), ref tmpAxis.m_minorTickStyle.natja);
                    ChartTools.AssignColorUI(ref tmpAxis.m_majorGrid.m_colorUI, ChartExtensions.ToColor(axisTick3D25), ref tmpAxis.m_majorGrid.m_color);
                    ChartTools.AssignColorUI(ref tmpAxis.m_minorGrid.m_colorUI, ChartExtensions.ToColor(axisTick3D12), ref tmpAxis.m_minorGrid.m_color);
                    ChartTools.AssignColorUI(ref tmpAxis.m_labelsFontColorUI, ChartExtensions.ToColor(axisLabels), ref tmpAxis.m_labelsFontColor);
                    // The drag nib's fill color comes from axisNib3D, the 3D counterpart of the XY
                    // scale-nib color.
                    ChartTools.AssignColorUI(ref tmpAxis.m_axisDragNib.m_colorUI, ChartExtensions.ToColor(axisNib3D), ref tmpAxis.m_axisDragNib.m_colorFill);
                }

                // The 3D annotation list is iterated without a null check, so it must exist
                // whenever a 3D view does.
                foreach (Annotation3D annotationXY in model.m_listAnnotations)
                {
                    ChartTools.AssignColor(ref annotationXY.m_lineStyleBorder.natja, annotationBorder, ref annotationXY.m_lineStyleBorder.m_colorUI);
                    ChartTools.AssignColor(ref annotationXY.m_lineStyleArrow.natja, annotationArrow, ref annotationXY.m_lineStyleArrow.m_colorUI);
                    ChartTools.AssignColor(ref annotationXY.m_fill.m_color, annotationFill, ref annotationXY.m_fill.m_colorUI);
                    ChartTools.AssignColor(ref annotationXY.m_fill.m_colorGradient, annotationFillGradient, ref annotationXY.m_fill.m_colorGradientUI);
                    ChartTools.AssignColor(ref annotationXY.m_textStyle.m_colorRD, annotationText, ref annotationXY.m_textStyle.m_colorUI);
                }

                // m_legendBox3D is dereferenced directly, so the 3D view is expected to always
                // hold one. All ten legend colors are written, including value and unit labels.
                ChartTools.AssignColor(ref model.m_legendBox3D.m_fill.m_color, legendBoxFill, ref model.m_legendBox3D.m_fill.m_colorUI);
                ChartTools.AssignColor(ref model.m_legendBox3D.m_fill.m_colorGradient, legendBoxFillGradient, ref model.m_legendBox3D.m_fill.m_colorGradientUI);
                ChartTools.AssignColor(ref model.m_legendBox3D.natku, legendBoxBorder, ref model.m_legendBox3D.m_colorBorderUI);
                ChartTools.AssignColor(ref model.m_legendBox3D.natnl, legendBoxCategory, ref model.m_legendBox3D.m_colorCategoryUI);
                ChartTools.AssignColor(ref model.m_legendBox3D.nvjhp, legendBoxText, ref model.m_legendBox3D.m_colorSeriesTitleUI);
                ChartTools.AssignColor(ref model.m_legendBox3D.nvjhn, legendBoxCheckBox, ref model.m_legendBox3D.m_colorCheckBoxUI);
                ChartTools.AssignColor(ref model.m_legendBox3D.nvjho, legendBoxCheckMark, ref model.m_legendBox3D.m_colorCheckMarkUI);
                ChartTools.AssignColor(ref model.m_legendBox3D.m_shadow.color, legendBoxShadow, ref model.m_legendBox3D.m_shadow.m_colorUI);
                ChartTools.AssignColor(ref model.m_legendBox3D.nvjhq, legendBoxValueLabels, ref model.m_legendBox3D.m_colorSeriesValueUI);
                ChartTools.AssignColor(ref model.m_legendBox3D.nvjhr, legendBoxUnitLabels, ref model.m_legendBox3D.m_colorUnitsUI);
            }

            //Polar Chart
            ColorRD axisSerieColor = irPolarAxis;
            // These locals live outside the polar block because the Smith section below reuses
            // axisSerieColor, axisLabelsColor and gridAngular.
            ColorRD axisLabelsColor = axisLabels;

            ColorRD gridAngular = irPolarAxis;
            // The grid alphas are 160 for major ticks and angular ticks, 80 for angular grids,
            // minor ticks and the major grid, and 40 for the minor grid.
            int gridAngularAlpha = 160;
            int gridAngularAlpha2 = gridAngularAlpha / 2; //50% alpha
            int gridAngularAlpha4 = gridAngularAlpha2 / 2; //25% alpha

            // The polar view section covers background, zoom rectangle, annotations, axes,
            // point-line and area series, and the legend box.
            if (m_viewPolar != null)
            {
                ViewPolar model = m_viewPolar;

                //Background fill
                if (model.m_fillGraph != null)
                {
                    ChartTools.AssignColor(ref model.m_fillGraph.m_color, graphBackground, ref model.m_fillGraph.m_colorUI);
                    ChartTools.AssignColor(ref model.m_fillGraph.m_colorGradient, graphBackgroundGradient, ref model.m_fillGraph.m_colorGradientUI);
                }

                //Zoom pad
                ZoomPanOptionsRound zoomPanOptions = model.GetZoomPanOptionsView();
                // The round-view zoom options come from GetZoomPanOptionsView, and each of the
                // four parts is colored only if present.
                if (zoomPanOptions != null)
                {
                    if (zoomPanOptions.m_zoomRectLine != null)
                    {
                        ChartTools.AssignColor(ref zoomPanOptions.m_zoomRectLine.natja, zoomRect, ref zoomPanOptions.m_zoomRectLine.m_colorUI);
                    }

                    if (zoomPanOptions.m_zoomRectFill != null)
                    {
                        ChartTools.AssignColor(ref zoomPanOptions.m_zoomRectFill.m_color, zoomRectFill, ref zoomPanOptions.m_zoomRectFill.m_colorUI);
                    }

                    if (zoomPanOptions.m_zoomOutRectLine != null)
                    {
                        ChartTools.AssignColor(ref zoomPanOptions.m_zoomOutRectLine.natja, zoomOutRect, ref zoomPanOptions.m_zoomOutRectLine.m_colorUI);
                    }

                    if (zoomPanOptions.m_zoomOutRectFill != null)
                    {
                        ChartTools.AssignColor(ref zoomPanOptions.m_zoomOutRectFill.m_color, zoomOutRectFill, ref zoomPanOptions.m_zoomOutRectFill.m_colorUI);
                    }
                }

                //Annotations
                foreach (AnnotationPolar annotationXY in model.m_listAnnotations)
                {
                    ChartTools.AssignColor(ref annotationXY.m_lineStyleBorder.natja, annotationBorder, ref annotationXY.m_lineStyleBorder.m_colorUI);
                    ChartTools.AssignColor(ref annotationXY.m_lineStyleArrow.natja, annotationArrow, ref annotationXY.m_lineStyleArrow.m_colorUI);
                    ChartTools.AssignColor(ref annotationXY.m_fill.m_color, annotationFill, ref annotationXY.m_fill.m_colorUI);
                    ChartTools.AssignColor(ref annotationXY.m_fill.m_colorGradient, annotationFillGradient, ref annotationXY.m_fill.m_colorGradientUI);
                    ChartTools.AssignColor(ref annotationXY.m_textStyle.m_colorRD, annotationText, ref annotationXY.m_textStyle.m_colorUI);
                }

                //Polar axis
                foreach (AxisPolar axis in model.Axes)
                {
                    // The axis line and its units share the polar axis color.
                    ChartTools.AssignColor(ref axis.m_axisColor, axisSerieColor, ref axis.m_axisColorUI);
                    ChartTools.AssignColor(ref axis.m_units.m_color, axisSerieColor, ref axis.m_units.m_colorUI);

                    // Angular grid
                    ChartTools.AssignColor(ref axis.m_gridOptionsAngular.m_color, ColorRD.FromArgb(SetColorAlpha(gridAngular.ToColor(), gridAngularAlpha2)), ref axis.m_gridOptionsAngular.m_colorUI);
                    ChartTools.AssignColor(ref axis.m_gridOptionsAngular.m_colLabelColor, axisLabelsColor, ref axis.m_gridOptionsAngular.m_colLabelColorUI);
                    ChartTools.AssignColor(ref axis.m_title.m_color, axisTitle, ref axis.m_title.m_colorUI);
                    // The scale nib is the axis color passed to CalculateGradient toward White at
                    // 30.0.
                    ChartTools.AssignColor(ref axis.m_scaleNib.natja, axisSerieColor.CalculateGradient(ColorRD.White, 30.0), ref axis.m_scaleNib.m_colorUI);
                    ChartTools.AssignColor(ref axis.m_majorGrid.m_colLabelColor, axisLabelsColor, ref axis.m_majorGrid.m_colLabelColorUI);
                    ChartTools.AssignColor(ref axis.m_minorGrid.m_colLabelColor, axisLabelsColor, ref axis.m_minorGrid.m_colLabelColorUI);
                    // Each tick and grid shade is passed through SetColorAlpha with a fixed alpha
                    // of 160, 80, 80 or 40. It is then turned back into a ColorRD with FromArgb.
                    ChartTools.AssignColor(ref axis.m_majorTickStyle.natja, ColorRD.FromArgb(SetColorAlpha(axisTick2D.ToColor(), gridAngularAlpha)), ref axis.m_majorTickStyle.m_colorUI);
                    ChartTools.AssignColor(ref axis.m_minorTickStyle.natja, ColorRD.FromArgb(SetColorAlpha(axisTick2D50.ToColor(), gridAngularAlpha2)), ref axis.m_minorTickStyle.m_colorUI);
                    ChartTools.AssignColor(ref axis.m_majorGrid.m_color, ColorRD.FromArgb(SetColorAlpha(axisTick2D25.ToColor(), gridAngularAlpha2)), ref axis.m_majorGrid.m_colorUI);
                    ChartTools.AssignColor(ref axis.m_minorGrid.m_color, ColorRD.FromArgb(SetColorAlpha(axisTick2D12.ToColor(), gridAngularAlpha4)), ref axis.m_minorGrid.m_colorUI);
                }

                //Line beries
                int index = 0;

                // Polar point-line series follow the same palette cycling and dark-mode blend as
                // XY line series.
                foreach (PointLineSeriesPolar tmpSerie in model.PointLineSeries)
                {
                    if (bDarkMode)
                    {
                        tmpSerie.m_lineStyle.kwker(ChartExtensions.ToColor(DefaultSeriesColors[index % DefaultSeriesColors.Length].CalculateGradient(dataCursorTableBorder, 50.0)));
                    }
                    else
                    {
                        tmpSerie.m_lineStyle.kwker(ChartExtensions.ToColor(DefaultSeriesColors[index % DefaultSeriesColors.Length]));
                    }

                    index++;
                }

                // Area series
                List<AreaSeriesPolar> tmpArSeries = model.m_listAreaSeriesPolar;

                // Area series index the palette with the loop counter itself, so 4 series on a
                // 3-color palette use 0, 1, 2, 0. They never take the dark-mode blend. The fill
                // alpha is AlphaValue, and the line is the palette color blended toward White at
                // 30.
                for (int i = 0; i < tmpArSeries.Count; i++)
                {
                    ChartTools.AssignColor(ref tmpArSeries[i].naumd, ColorRD.FromArgb(SetColorAlpha(DefaultSeriesColors[i % DefaultSeriesColors.Length].ToColor(), AlphaValue)), ref tmpArSeries[i].m_fillColorUI);
                    ChartTools.AssignColor(ref tmpArSeries[i].m_lineStyle.natja, DefaultSeriesColors[i % DefaultSeriesColors.Length].CalculateGradient(ColorRD.White, 30), ref tmpArSeries[i].m_lineStyle.m_colorUI);
                }

                //Legendbox
                if (model.m_legendBox != null)
                {
                    // The polar legend box gets fill, border, category, text, check box, check
                    // mark and shadow colors. Its value and unit label colors are not assigned
                    // here.
                    ChartTools.AssignColor(ref model.m_legendBox.m_fill.m_color, legendBoxFill, ref model.m_legendBox.m_fill.m_colorUI);
                    ChartTools.AssignColor(ref model.m_legendBox.m_fill.m_colorGradient, legendBoxFillGradient, ref model.m_legendBox.m_fill.m_colorGradientUI);
                    ChartTools.AssignColor(ref model.m_legendBox.natku, legendBoxBorder, ref model.m_legendBox.m_colorBorderUI);
                    ChartTools.AssignColor(ref model.m_legendBox.natnl, legendBoxCategory, ref model.m_legendBox.m_colorCategoryUI);
                    ChartTools.AssignColor(ref model.m_legendBox.nvjhp, legendBoxText, ref model.m_legendBox.m_colorSeriesTitleUI);
                    ChartTools.AssignColor(ref model.m_legendBox.nvjhn, legendBoxCheckBox, ref model.m_legendBox.m_colorCheckBoxUI);
                    ChartTools.AssignColor(ref model.m_legendBox.nvjho, legendBoxCheckMark, ref model.m_legendBox.m_colorCheckMarkUI);
                    ChartTools.AssignColor(ref model.m_legendBox.m_shadow.color, legendBoxShadow, ref model.m_legendBox.m_shadow.m_colorUI);
                }

            }

            //Smith Chart
            if (m_viewSmith != null)
            {
                // The Smith view colors its background, zoom rectangle, single axis, annotations
                // and legend box, but no series.
                ViewSmith model = m_viewSmith;

                //Background fill
                if (model.m_fillGraph != null)
                {
                    ChartTools.AssignColor(ref model.m_fillGraph.m_color, graphBackground, ref model.m_fillGraph.m_colorUI);
                    ChartTools.AssignColor(ref model.m_fillGraph.m_colorGradient, graphBackgroundGradient, ref model.m_fillGraph.m_colorGradientUI);
                }

                //Zoom pad
                ZoomPanOptionsRound zoomPanOptions = model.GetZoomPanOptionsView();
                if (zoomPanOptions != null)
                {
                    if (zoomPanOptions.m_zoomRectLine != null)
                    {
                        ChartTools.AssignColor(ref zoomPanOptions.m_zoomRectLine.natja, zoomRect, ref zoomPanOptions.m_zoomRectLine.m_colorUI);
                    }
                    if (zoomPanOptions.m_zoomRectFill != null)
                    {
                        ChartTools.AssignColor(ref zoomPanOptions.m_zoomRectFill.m_color, zoomRectFill, ref zoomPanOptions.m_zoomRectFill.m_colorUI);
                    }
                    if (zoomPanOptions.m_zoomOutRectLine != null)
                    {
                        ChartTools.AssignColor(ref zoomPanOptions.m_zoomOutRectLine.natja, zoomOutRect, ref zoomPanOptions.m_zoomOutRectLine.m_colorUI);
                    }
                    if (zoomPanOptions.m_zoomOutRectFill != null)
                    {
                        ChartTools.AssignColor(ref zoomPanOptions.m_zoomOutRectFill.m_color, zoomOutRectFill, ref zoomPanOptions.m_zoomOutRectFill.m_colorUI);
                    }
                }

                //Axis
                ChartTools.AssignColor(ref model.m_Axis.m_GridOptionsReal.m_color, ColorRD.FromArgb(SetColorAlpha(gridAngular.ToColor(), gridAngularAlpha2)), ref model.m_Axis.m_GridOptionsReal.m_colorUI);
                // The real, angular and imaginary grids all use the polar axis color at alpha 80.
                ChartTools.AssignColor(ref model.m_Axis.m_gridOptionsAngular.m_color, ColorRD.FromArgb(SetColorAlpha(gridAngular.ToColor(), gridAngularAlpha2)), ref model.m_Axis.m_gridOptionsAngular.m_colorUI);

                ChartTools.AssignColor(ref model.m_Axis.m_gridOptionsAngular.m_colLabelColor, axisLabelsColor, ref model.m_Axis.m_gridOptionsAngular.m_colLabelColorUI);
                // The angular tick style uses the same color at the full tick alpha of 160.
                ChartTools.AssignColor(ref model.m_Axis.m_AngularTickStyle.natja, ColorRD.FromArgb(SetColorAlpha(gridAngular.ToColor(), gridAngularAlpha)), ref model.m_Axis.m_AngularTickStyle.m_colorUI);
                ChartTools.AssignColor(ref model.m_Axis.m_GridOptionsReal.m_colLabelColor, axisLabelsColor, ref model.m_Axis.m_GridOptionsReal.m_colLabelColorUI);
                ChartTools.AssignColor(ref model.m_Axis.m_GridOptionsImg.m_colLabelColor, axisLabelsColor, ref model.m_Axis.m_GridOptionsImg.m_colLabelColorUI);
                ChartTools.AssignColor(ref model.m_Axis.m_GridOptionsImg.m_color, ColorRD.FromArgb(SetColorAlpha(gridAngular.ToColor(), gridAngularAlpha2)), ref model.m_Axis.m_GridOptionsImg.m_colorUI);
                // As in the polar view, the axis line and units share axisSerieColor.
                ChartTools.AssignColor(ref model.m_Axis.m_axisColor, axisSerieColor, ref model.m_Axis.m_axisColorUI);
                ChartTools.AssignColor(ref model.m_Axis.m_units.m_color, axisSerieColor, ref model.m_Axis.m_units.m_colorUI);

                //Annotations
                foreach (AnnotationSmith annotationXY in model.m_listAnnotations)
                {
                    ChartTools.AssignColor(ref annotationXY.m_lineStyleBorder.natja, annotationBorder, ref annotationXY.m_lineStyleBorder.m_colorUI);
                    ChartTools.AssignColor(ref annotationXY.m_lineStyleArrow.natja, annotationArrow, ref annotationXY.m_lineStyleArrow.m_colorUI);
                    ChartTools.AssignColor(ref annotationXY.m_fill.m_color, annotationFill, ref annotationXY.m_fill.m_colorUI);
                    ChartTools.AssignColor(ref annotationXY.m_fill.m_colorGradient, annotationFillGradient, ref annotationXY.m_fill.m_colorGradientUI);
                    ChartTools.AssignColor(ref annotationXY.m_textStyle.m_colorRD, annotationText, ref annotationXY.m_textStyle.m_colorUI);
                }

                //Legendbox
                if (model.m_legendBox != null)
                {
                    // The Smith legend box receives the same subset of colors as the polar one,
                    // without value or unit labels.
                    ChartTools.AssignColor(ref model.m_legendBox.m_fill.m_color, legendBoxFill, ref model.m_legendBox.m_fill.m_colorUI);
                    ChartTools.AssignColor(ref model.m_legendBox.m_fill.m_colorGradient, legendBoxFillGradient, ref model.m_legendBox.m_fill.m_colorGradientUI);
                    ChartTools.AssignColor(ref model.m_legendBox.natku, legendBoxBorder, ref model.m_legendBox.m_colorBorderUI);
                    ChartTools.AssignColor(ref model.m_legendBox.natnl, legendBoxCategory, ref model.m_legendBox.m_colorCategoryUI);
                    ChartTools.AssignColor(ref model.m_legendBox.nvjhp, legendBoxText, ref model.m_legendBox.m_colorSeriesTitleUI);
                    ChartTools.AssignColor(ref model.m_legendBox.nvjhn, legendBoxCheckBox, ref model.m_legendBox.m_colorCheckBoxUI);
                    ChartTools.AssignColor(ref model.m_legendBox.nvjho, legendBoxCheckMark, ref model.m_legendBox.m_colorCheckMarkUI);
                    ChartTools.AssignColor(ref model.m_legendBox.m_shadow.color, legendBoxShadow, ref model.m_legendBox.m_shadow.m_colorUI);
                }
            }

            //3D-Pie chart
            if (m_viewPie3D != null)
            {
                // The 3D pie section colors annotations, slices and the pie legend box. Each list
                // and the legend box are checked for null first.
                ViewPie3D model = m_viewPie3D;

                //Annotations
                if (model.m_listAnnotations != null)
                    foreach (var annotationXY in model.m_listAnnotations)
                    {
                        ChartTools.AssignColor(ref annotationXY.m_lineStyleBorder.natja, annotationBorder, ref annotationXY.m_lineStyleBorder.m_colorUI);
                        ChartTools.AssignColor(ref annotationXY.m_lineStyleArrow.natja, annotationArrow, ref annotationXY.m_lineStyleArrow.m_colorUI);
                        ChartTools.AssignColor(ref annotationXY.m_fill.m_color, annotationFill, ref annotationXY.m_fill.m_colorUI);
                        ChartTools.AssignColor(ref annotationXY.m_fill.m_colorGradient, annotationFillGradient, ref annotationXY.m_fill.m_colorGradientUI);
                        ChartTools.AssignColor(ref annotationXY.m_textStyle.m_colorRD, annotationText, ref annotationXY.m_textStyle.m_colorUI);
                    }

                // Slices cycle through the palette in list order. In dark mode each color is
                // blended toward dataCursorTableBorder at 50.0, with no further black or white
                // step.
                int index = 0;
                if (model.m_listPieItems != null)
                    foreach (PieSlice pieItem in model.m_listPieItems)
                    {
                        if (bDarkMode)
                        {
                            ChartTools.AssignColor(ref pieItem.mt_colorPie, DefaultSeriesColors[index % DefaultSeriesColors.Length].CalculateGradient(dataCursorTableBorder, 50.0), ref pieItem.m_colorPieUI);
                        }
                        else
                        {
                            ChartTools.AssignColor(ref pieItem.mt_colorPie, DefaultSeriesColors[index % DefaultSeriesColors.Length], ref pieItem.m_colorPieUI);
                        }

                        index++;
                    }

                //Legendbox
                if (model.m_legendBox3DPie != null)
                {
                    // The pie legend box gets every legend color except the category color, which
                    // keeps its current value.
                    ChartTools.AssignColor(ref model.m_legendBox3DPie.m_fill.m_color, legendBoxFill, ref model.m_legendBox3DPie.m_fill.m_colorUI);
                    ChartTools.AssignColor(ref model.m_legendBox3DPie.m_fill.m_colorGradient, legendBoxFillGradient, ref model.m_legendBox3DPie.m_fill.m_colorGradientUI);
                    ChartTools.AssignColor(ref model.m_legendBox3DPie.natku, legendBoxBorder, ref model.m_legendBox3DPie.m_colorBorderUI);
                    ChartTools.AssignColor(ref model.m_legendBox3DPie.nvjhp, legendBoxText, ref model.m_legendBox3DPie.m_colorSeriesTitleUI);
                    ChartTools.AssignColor(ref model.m_legendBox3DPie.nvjhn, legendBoxCheckBox, ref model.m_legendBox3DPie.m_colorCheckBoxUI);
                    ChartTools.AssignColor(ref model.m_legendBox3DPie.nvjho, legendBoxCheckMark, ref model.m_legendBox3DPie.m_colorCheckMarkUI);
                    ChartTools.AssignColor(ref model.m_legendBox3DPie.m_shadow.color, legendBoxShadow, ref model.m_legendBox3DPie.m_shadow.m_colorUI);
                    ChartTools.AssignColor(ref model.m_legendBox3DPie.nvjhq, legendBoxValueLabels, ref model.m_legendBox3DPie.m_colorSeriesValueUI);
                    ChartTools.AssignColor(ref model.m_legendBox3DPie.nvjhr, legendBoxUnitLabels, ref model.m_legendBox3DPie.m_colorUnitsUI);
                }
            }

            // Scroll bars are themed for every entry in the list, whichever views exist. Both
            // scroll-bar lists are iterated without a null check.
            foreach (HorizontalScrollBar model in m_listHorizontalScrollBars)
            {
                ChartTools.AssignColor(ref model.m_backgroundFill.m_color, sbBgBackgroundFill, ref model.m_backgroundFill.m_colorUI);
                ChartTools.AssignColor(ref model.m_backgroundFill.m_colorGradient, sbBgBackgroundFillGradient, ref model.m_backgroundFill.m_colorGradientUI);
                ChartTools.AssignColor(ref model.m_border.m_color1, sbBgColor1, ref model.m_border.m_color1UI);
                ChartTools.AssignColor(ref model.m_border.m_color2, sbBgColor2, ref model.m_border.m_color2UI);
                ChartTools.AssignColor(ref model.m_buttonOptions.m_buttonShape.m_colorBorder, sbBoBorderColor, ref model.m_buttonOptions.m_buttonShape.m_colorBorderUI);
                ChartTools.AssignColor(ref model.m_buttonOptions.m_buttonShape.m_color1, sbBoColor1, ref model.m_buttonOptions.m_buttonShape.m_color1UI);
                ChartTools.AssignColor(ref model.m_buttonOptions.m_buttonShape.m_color2, sbBoColor2, ref model.m_buttonOptions.m_buttonShape.m_color2UI);
                ChartTools.AssignColor(ref model.m_buttonOptions.m_symbol.m_color1, sbBoiColor1, ref model.m_buttonOptions.m_symbol.m_color1UI);
                ChartTools.AssignColor(ref model.m_buttonOptions.m_symbol.m_color2, sbBoiColor2, ref model.m_buttonOptions.m_symbol.m_color2UI);
                ChartTools.AssignColor(ref model.m_buttonOptions.m_symbol.m_colorBorder, sbBoiBorderColor, ref model.m_buttonOptions.m_symbol.m_colorBorderUI);
                ChartTools.AssignColor(ref model.m_scrollThumbOptions.m_buttonShape.m_colorBorder, sbSoBorderColor, ref model.m_scrollThumbOptions.m_buttonShape.m_colorBorderUI);
                ChartTools.AssignColor(ref model.m_scrollThumbOptions.m_buttonShape.m_color1, sbSoColor1, ref model.m_scrollThumbOptions.m_buttonShape.m_color1UI);
                ChartTools.AssignColor(ref model.m_scrollThumbOptions.m_buttonShape.m_color2, sbSoColor2, ref model.m_scrollThumbOptions.m_buttonShape.m_color2UI);
            }

            // Vertical scroll bars receive exactly the same thirteen assignments as the horizontal
            // ones.
            foreach (VerticalScrollBar model in m_listVerticalScrollBars)
            {
                ChartTools.AssignColor(ref model.m_backgroundFill.m_color, sbBgBackgroundFill, ref model.m_backgroundFill.m_colorUI);
                ChartTools.AssignColor(ref model.m_backgroundFill.m_colorGradient, sbBgBackgroundFillGradient, ref model.m_backgroundFill.m_colorGradientUI);
                ChartTools.AssignColor(ref model.m_border.m_color1, sbBgColor1, ref model.m_border.m_color1UI);
                ChartTools.AssignColor(ref model.m_border.m_color2, sbBgColor2, ref model.m_border.m_color2UI);
                ChartTools.AssignColor(ref model.m_buttonOptions.m_buttonShape.m_colorBorder, sbBoBorderColor, ref model.m_buttonOptions.m_buttonShape.m_colorBorderUI);
                ChartTools.AssignColor(ref model.m_buttonOptions.m_buttonShape.m_color1, sbBoColor1, ref model.m_buttonOptions.m_buttonShape.m_color1UI);
                ChartTools.AssignColor(ref model.m_buttonOptions.m_buttonShape.m_color2, sbBoColor2, ref model.m_buttonOptions.m_buttonShape.m_color2UI);
                ChartTools.AssignColor(ref model.m_buttonOptions.m_symbol.m_color1, sbBoiColor1, ref model.m_buttonOptions.m_symbol.m_color1UI);
                ChartTools.AssignColor(ref model.m_buttonOptions.m_symbol.m_color2, sbBoiColor2, ref model.m_buttonOptions.m_symbol.m_color2UI);
                ChartTools.AssignColor(ref model.m_buttonOptions.m_symbol.m_colorBorder, sbBoiBorderColor, ref model.m_buttonOptions.m_symbol.m_colorBorderUI);
                ChartTools.AssignColor(ref model.m_scrollThumbOptions.m_buttonShape.m_colorBorder, sbSoBorderColor, ref model.m_scrollThumbOptions.m_buttonShape.m_colorBorderUI);
                ChartTools.AssignColor(ref model.m_scrollThumbOptions.m_buttonShape.m_color1, sbSoColor1, ref model.m_scrollThumbOptions.m_buttonShape.m_color1UI);
                ChartTools.AssignColor(ref model.m_scrollThumbOptions.m_buttonShape.m_color2, sbSoColor2, ref model.m_scrollThumbOptions.m_buttonShape.m_color2UI);
            }

            // The theme is recorded only on this path. The disposed check and the eight delegated
            // branches return before reaching it.
            m_colorTheme = theme;
        }
    }
}

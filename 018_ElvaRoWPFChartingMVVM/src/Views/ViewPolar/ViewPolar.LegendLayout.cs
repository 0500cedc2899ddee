// The polar view's legend layout (anazk); see the comment at the method. Part of ViewPolar.cs's class, kept apart
// for its own using directives.
using System;
using System.Collections.Generic;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.SeriesPolar;
using ElvaRo.WPF.ChartingMVVM.Titles;
using ElvaRo.WPF.ChartingMVVM.Views.ViewRound;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewPolar
{
    public partial class ViewPolar
    {
        // The polar legend layout, under the name the chart calls (LanneRen.PieAndPolar :202 `m_viewPolar.anazk(amxbu, amxcp)`), as in
        // View3D.CameraAndLayout / ViewPie3D. The layout members: row height amzlh, row count amzlg, column width amzlj, column count
        // amzli, position and size amvmf/amzlc/amzld/amzle, bounds amzlf, item text height amzlk, category font amzlw (the
        // polar box's m_fontFamilyCategoryRef), series title font amzlx, title row maximum count amzll, title box minimum
        // height amzln, the three start offsets amzma/amzmb/amzmc. The polar-only flags are locals, and the result is handed
        // to the chart in its LegendBoxLayoutInfo. The category captions are LegendBoxPolar AreaSeriesHeader /
        // LineSeriesHeader / SectorsHeader / IntensitySeriesHeader.
        internal LegendBoxLayoutInfo anazk(float dpiCoeff, LightningChart.TextMeasureHandler measureString)
        {
            var chart = m_owner as LightningChart;
            if (chart == null)
            {
                return null;
            }
            LegendBoxPolar lbPolar = m_legendBox as LegendBoxPolar;
            List<RoundItemBase> allPolarSeries = this.GetAllSeries();
            int iTitleRowHeight = 0;
            bool bDrawPaletteScale = false;
            bool bHasOnlyPaletteSeries = false;

            // 1. Determine onlypalette, drawpaletteScale. Calc series' match(es) max. height, max. width, max unit width
            if (allPolarSeries != null)
            {
                foreach (RoundItemBase series in allPolarSeries ?? System.Linq.Enumerable.Empty<RoundItemBase>())
                {
                    if (series is ElvaRo.WPF.ChartingMVVM.SeriesPolar.PointLineSeriesPolar)
                    {
                        ElvaRo.WPF.ChartingMVVM.SeriesPolar.PointLineSeriesPolar pointLineSeriesPolar = series as ElvaRo.WPF.ChartingMVVM.SeriesPolar.PointLineSeriesPolar;
                        if (pointLineSeriesPolar.m_palette != null
                        && pointLineSeriesPolar.m_ColorStyle != PolarColorStyle.LineStyle
                        && pointLineSeriesPolar.m_palette.Steps.Count > 0)
                        {
                            bDrawPaletteScale = true;
                        }
                        else
                        {
                            // This assignment has no effect, because the flag starts false and is
                            // recomputed after the scale sizing.
                            bHasOnlyPaletteSeries = false;
                        }
                    }
                    else if (series is IntensityGridSeriesPolar)
                    {
                        bDrawPaletteScale = true;
                    }
                    else
                    {
                        bHasOnlyPaletteSeries = false;
                    }

                    if (series.m_bShowInLegendBox)
                    {
                        int titleRowHeight = LegendBoxRenderingSpecsBase.TextHeight(lbPolar.m_fontSeriesTitle, measureString, series.m_title.m_strTitleText);
                        if (iTitleRowHeight < titleRowHeight)
                        {
                            iTitleRowHeight = titleRowHeight;
                        }
                    }
                }
            }

            LegendBoxRenderingSpecsBase lbPolarSpecs = new LegendBoxRenderingSpecsBase(lbPolar, measureString, dpiCoeff, iTitleRowHeight);
            lbPolarSpecs.amzlw = lbPolar.m_fontFamilyCategoryRef;
            bool bShowAreaSeriesCategory = false, bShowLineSeriesCategory = false, bShowSectorsCategory = false, bShowIntensitySeriesCategory = false;

            // A hidden palette scale turns off scale drawing, even when a series has a palette.
            if (lbPolar.m_scale != null)
            {
                if (!lbPolar.m_scale.m_bVisible)
                {
                    bDrawPaletteScale = false;
                }
            }
            // 2. Calculate LB width, Title and scale boxes' min. widths
            #region SerieTypeCategory
            if (bDrawPaletteScale)
            {
                int maxUseTitleWidth = 0;
                int maxUseTitleHeight = 0;
                int maxUseUnitWidth = 0;
                int maxUseUnitHeight = 0;
                int maxUseValueWidth = 0;
                int maxUseValueHeight = 0;
                int borderwidths = lbPolar.m_scale.m_iScaleBorderWidth * 2;
                bool bAnyVisibleScaleLabels = false;

                foreach (object series in allPolarSeries)
                {
                    ValueRangePalette palette = null;
                    BorderedFilledTitle serieTitle = null;
                    string sSerieUnits = "";

                    if (series is ElvaRo.WPF.ChartingMVVM.SeriesPolar.PointLineSeriesPolar)
                    {
                        ElvaRo.WPF.ChartingMVVM.SeriesPolar.PointLineSeriesPolar lineSeries = series as ElvaRo.WPF.ChartingMVVM.SeriesPolar.PointLineSeriesPolar;
                        if (lineSeries.m_bShowInLegendBox == false)
                        {
                            continue;
                        }
                        palette = lineSeries.m_palette;
                        serieTitle = lineSeries.m_title;
                        sSerieUnits = lineSeries.m_strUnitsText;
                    }
                    else if (series is IntensityGridSeriesPolar)
                    {
                        IntensityGridSeriesPolar intensitySeries = series as IntensityGridSeriesPolar;
                        if (intensitySeries.m_bShowInLegendBox == false)
                        {
                            continue;
                        }
                        palette = intensitySeries.m_palette;
                        serieTitle = intensitySeries.m_title;
                        sSerieUnits = intensitySeries.m_strUnitsText;
                    }
                    else
                    {
                        continue;
                    }

                    LegendBoxLayoutUtils.CalculateScaleBarSize(lbPolar, lbPolar.m_scale,
                    bHasOnlyPaletteSeries, lbPolar.m_layout,
                    4,
                    lbPolarSpecs.amzlx, lbPolarSpecs.fontUnitsText, lbPolarSpecs.fontValueText,
                    borderwidths, series, palette, serieTitle, sSerieUnits,
                    measureString, ref lbPolarSpecs.iTitleBoxMinWidth, ref lbPolarSpecs.amzln,
                    ref lbPolarSpecs.iUnitBoxMinWidth, ref lbPolarSpecs.iUnitBoxMinHeight,
                    ref maxUseTitleWidth, ref maxUseTitleHeight, ref maxUseUnitWidth, ref maxUseUnitHeight,
                    ref maxUseValueWidth, ref maxUseValueHeight,
                    ref lbPolarSpecs.fSeriesLBWidth, ref lbPolarSpecs.iSeriesLBHeight,
                    ref lbPolarSpecs.amzll);
                    // Only the last series with a palette decides whether any scale labels are
                    // visible.
                    bAnyVisibleScaleLabels = LegendBoxLayoutUtils.HaveDimColorPaletteLegendBoxTextOrValues(palette);
                }
                LegendBoxLayoutUtils.CalculateScaleBarLayout(lbPolar, lbPolar.m_scale,
                lbPolarSpecs.iTitleBoxMinWidth, lbPolarSpecs.amzln, lbPolarSpecs.iUnitBoxMinWidth, lbPolarSpecs.iUnitBoxMinHeight,
                maxUseTitleWidth, maxUseTitleHeight, maxUseUnitWidth, maxUseUnitHeight,
                maxUseValueWidth, maxUseValueHeight,
                lbPolarSpecs.fSeriesLBWidth, lbPolarSpecs.iSeriesLBHeight,
                bAnyVisibleScaleLabels,
                lbPolarSpecs.fontUnitsText, borderwidths, measureString,
                ref lbPolarSpecs.amzma, ref lbPolarSpecs.amzmb, ref lbPolarSpecs.amzmc);
            }
            else
            {
                foreach (PointLineSeriesPolar serie in m_listPolarLineSeries)
                {
                    if (serie.m_title != null)
                    {
                        string title = serie.m_title.m_strTitleText;
                        if (!System.String.IsNullOrEmpty(title))
                        {
                            string[] parts = title.Split('\n');
                            if (lbPolarSpecs.amzll < parts.Length)
                            {
                                lbPolarSpecs.amzll = parts.Length;
                            }
                            for (int i = 0; i < parts.Length; i++)
                            {
                                // Each line of a title is measured with 5 px of padding, and the
                                // tallest line is kept.
                                lbPolarSpecs.iSeriesLBHeight = (int)Math.Max(lbPolarSpecs.iSeriesLBHeight, 5 + measureString.Invoke(parts[i], lbPolarSpecs.amzlx).Height);
                            }
                        }
                    }
                }
                // The row height is multiplied by the most lines in any title. For example, 14 px
                // with 3 lines gives 42.
                lbPolarSpecs.iSeriesLBHeight *= lbPolarSpecs.amzll;
            }
            #endregion
            // The row height is the largest of three values: the title height plus 8, five plus
            // twice the border, and the series block height.
            lbPolarSpecs.amzlh = Math.Max(lbPolarSpecs.amzlh, iTitleRowHeight + 8);
            lbPolarSpecs.amzlh = Math.Max(lbPolarSpecs.amzlh, (5 + lbPolarSpecs.amzlf * 2));
            lbPolarSpecs.amzlh = Math.Max(lbPolarSpecs.amzlh, lbPolarSpecs.iSeriesLBHeight);
            // Palette-only is true unless a non-palette series is found. The loop stops at the
            // first one.
            bHasOnlyPaletteSeries = true;
            if (allPolarSeries != null)
            {
                foreach (RoundItemBase series in allPolarSeries ?? System.Linq.Enumerable.Empty<RoundItemBase>())
                {
                    if (series is ElvaRo.WPF.ChartingMVVM.SeriesPolar.PointLineSeriesPolar)
                    {
                        ElvaRo.WPF.ChartingMVVM.SeriesPolar.PointLineSeriesPolar pointLineSeriesPolar = series as ElvaRo.WPF.ChartingMVVM.SeriesPolar.PointLineSeriesPolar;
                        if (pointLineSeriesPolar.m_palette != null
                        && pointLineSeriesPolar.m_ColorStyle != PolarColorStyle.LineStyle
                        && pointLineSeriesPolar.m_palette.Steps.Count > 0)
                        {
                            continue;
                        }
                        else
                        {
                            bHasOnlyPaletteSeries = false;
                            break;
                        }
                    }
                    else if (series is IntensityGridSeriesPolar)
                    {
                        continue;
                    }
                    else
                    {
                        bHasOnlyPaletteSeries = false;
                        break;
                    }
                }
            }

            // Update rendering specs
            string title1 = "";

            int numItems = 0;
            // 4a. Calculate lb.Width
            if (lbPolar.m_enumCategorization == ElvaRo.WPF.ChartingMVVM.PolarLegendBoxCategorization.SeriesType)
            {
                if (m_listAreaSeriesPolar != null)
                {
                    foreach (AreaSeriesPolar areaSeriesPolar in m_listAreaSeriesPolar ?? System.Linq.Enumerable.Empty<AreaSeriesPolar>())
                    {
                        if (areaSeriesPolar.m_bShowInLegendBox)
                        {
                            UpdateCategoryWidthMax(measureString, lbPolar.AreaSeriesHeader, lbPolarSpecs, ref bShowAreaSeriesCategory, ref numItems);
                            break;
                        }
                    }
                }

                if (m_listPolarLineSeries != null)
                {
                    foreach (PointLineSeriesPolar linesSeriesPolar in m_listPolarLineSeries ?? System.Linq.Enumerable.Empty<PointLineSeriesPolar>())
                    {
                        if (linesSeriesPolar.m_bShowInLegendBox)
                        {
                            UpdateCategoryWidthMax(measureString, lbPolar.LineSeriesHeader, lbPolarSpecs, ref bShowLineSeriesCategory, ref numItems);
                            break;
                        }
                    }
                }

                if (m_listSectors != null)
                {
                    foreach (Sector sector in m_listSectors ?? System.Linq.Enumerable.Empty<Sector>())
                    {
                        if (sector.m_bShowInLegendBox)
                        {
                            UpdateCategoryWidthMax(measureString, lbPolar.SectorsHeader, lbPolarSpecs, ref bShowSectorsCategory, ref numItems);
                            break;
                        }
                    }
                }

                // The intensity-grid category.
                if (m_listIntensityGridSeries != null)
                {
                    foreach (IntensityGridSeriesPolar intensityGridSeries in m_listIntensityGridSeries ?? System.Linq.Enumerable.Empty<IntensityGridSeriesPolar>())
                    {
                        if (intensityGridSeries.m_bShowInLegendBox)
                        {
                            UpdateCategoryWidthMax(measureString, lbPolar.IntensitySeriesHeader, lbPolarSpecs, ref bShowIntensitySeriesCategory, ref numItems);
                            break;
                        }
                    }
                }

            }
            else if (lbPolar.m_enumCategorization == ElvaRo.WPF.ChartingMVVM.PolarLegendBoxCategorization.Axes)
            {
                // Axes categorization adds one item per axis and widens the category column to the
                // widest axis title.
                numItems += m_listAxesPolar != null ? m_listAxesPolar.Count : 0;
                if (m_listAxesPolar != null)
                {
                    foreach (AxisPolar axis in m_listAxesPolar ?? System.Linq.Enumerable.Empty<AxisPolar>())
                    {
                        RectangleRD szTitle = measureString.Invoke(axis.m_title.m_strTitleText, lbPolarSpecs.amzlw);

                        if (szTitle.Width > lbPolarSpecs.iCategoryWidthMax)
                        {
                            lbPolarSpecs.iCategoryWidthMax = (int)szTitle.Width;
                        }
                    }
                }
            }

            if (lbPolar.m_layout == LegendBoxLayout.Horizontal
            || lbPolar.m_layout == LegendBoxLayout.HorizontalRowSpan)
            {
                if (allPolarSeries != null)
                {
                    foreach (RoundItemBase series in allPolarSeries ?? System.Linq.Enumerable.Empty<RoundItemBase>())
                    {
                        if (IsPolarTitleShownInLegendBox(series, out title1))
                        {
                            numItems++;

                            if (series is ElvaRo.WPF.ChartingMVVM.SeriesPolar.PointLineSeriesPolar
                            && (series as ElvaRo.WPF.ChartingMVVM.SeriesPolar.PointLineSeriesPolar).m_ColorStyle != PolarColorStyle.LineStyle
                            && series.m_palette != null
                            && series.m_palette.Steps.Count > 0)
                            {
                                RectangleRD size = measureString.Invoke(title1, lbPolarSpecs.amzlx);
                                ElvaRo.WPF.ChartingMVVM.SeriesPolar.PointLineSeriesPolar pointLineSeriesPolar = series as ElvaRo.WPF.ChartingMVVM.SeriesPolar.PointLineSeriesPolar;
                                LegendBoxLayoutUtils.UpdateIntensityItemWidth(lbPolar, lbPolar.m_scale,
                                 bHasOnlyPaletteSeries,
                                 4, measureString, ref lbPolarSpecs.fSeriesLBWidth,
                                 pointLineSeriesPolar, pointLineSeriesPolar.m_palette, pointLineSeriesPolar.m_strLegendBoxValuesFormat,
                                 ref size);
                            }
                            else
                            {
                                UpdateRenderingSpecsForSeriesLBWidthFromSeriesTitle(measureString, lbPolar, lbPolarSpecs, title1);
                            }
                        }
                    }
                }

                foreach (Sector series in m_listSectors)
                {
                    if (series.m_title != null && series.m_bShowInLegendBox)
                    {
                        numItems++;
                        UpdateRenderingSpecsForSeriesLBWidthFromSeriesTitle(measureString, lbPolar, lbPolarSpecs, series.m_title.m_strTitleText);
                    }
                }
                lbPolarSpecs.amzlj = Math.Max(lbPolarSpecs.amzlj, lbPolarSpecs.iCategoryWidthMax);
                lbPolarSpecs.amzlj = Math.Max(lbPolarSpecs.amzlj, (int)lbPolarSpecs.fSeriesLBWidth);
                lbPolarSpecs.amzli = numItems;
                lbPolarSpecs.amzlg = 1;

                // Extra rows are used only in row-span mode when one row is too wide. For example,
                // 10 items of 120 px in 500 px need ceil(1200/500) = 3 rows, floor(10/3) = 3
                // columns, and then 4 rows to hold all 10.
                if (lbPolarSpecs.amzlj * numItems > chart.m_iClientSizeW && lbPolar.m_layout == LegendBoxLayout.HorizontalRowSpan)
                {
                    lbPolarSpecs.amzlg = (int)Math.Ceiling((lbPolarSpecs.amzlj * (float)numItems) / chart.m_iClientSizeW);
                    if (lbPolarSpecs.amzlg > numItems) { lbPolarSpecs.amzlg = numItems; }
                    lbPolarSpecs.amzli = (int)Math.Floor(((float)numItems) / (float)lbPolarSpecs.amzlg);
                    while (lbPolarSpecs.amzli > 0)
                    {
                        if (lbPolarSpecs.amzli * lbPolarSpecs.amzlg >= numItems)
                        {
                            break;
                        }
                        lbPolarSpecs.amzlg++;
                    }
                }
            }
            else
            {
                int iScaleHeightTotal = 0;
                if (allPolarSeries != null)
                {
                    foreach (RoundItemBase series in allPolarSeries ?? System.Linq.Enumerable.Empty<RoundItemBase>())
                    {
                        if (IsPolarTitleShownInLegendBox(series, out title1))
                        {
                            RectangleRD size1 = measureString.Invoke(title1, lbPolarSpecs.amzlx);
                            iScaleHeightTotal += lbPolarSpecs.amzlh;
                            bool bIsScaleItem = false;
                            if (series is ElvaRo.WPF.ChartingMVVM.SeriesPolar.PointLineSeriesPolar)
                            {
                                ElvaRo.WPF.ChartingMVVM.SeriesPolar.PointLineSeriesPolar pointLineSeriesPolar = series as ElvaRo.WPF.ChartingMVVM.SeriesPolar.PointLineSeriesPolar;
                                if (pointLineSeriesPolar.m_ColorStyle != PolarColorStyle.LineStyle
                                && pointLineSeriesPolar.m_palette != null
                                && pointLineSeriesPolar.m_palette.Steps.Count > 0)
                                {
                                    LegendBoxLayoutUtils.UpdateIntensityItemWidth(lbPolar, lbPolar.m_scale,
                                     bHasOnlyPaletteSeries,
                                     4, measureString, ref lbPolarSpecs.fSeriesLBWidth,
                                     pointLineSeriesPolar, pointLineSeriesPolar.m_palette,  pointLineSeriesPolar.m_strLegendBoxValuesFormat,ref size1);
                                    bIsScaleItem = true;
                                }
                            }
                            else if (series is IntensityGridSeriesPolar)
                            {
                                IntensityGridSeriesPolar intensityGridSeriesPolar = series as IntensityGridSeriesPolar;
                                if (intensityGridSeriesPolar.m_palette != null && intensityGridSeriesPolar.m_palette.Steps.Count > 0)
                                {
                                    LegendBoxLayoutUtils.UpdateIntensityItemWidth(lbPolar, lbPolar.m_scale,
                                     bHasOnlyPaletteSeries,
                                     4, measureString, ref lbPolarSpecs.fSeriesLBWidth,
                                     intensityGridSeriesPolar, intensityGridSeriesPolar.m_palette,  intensityGridSeriesPolar.m_strLegendBoxValuesFormat,ref size1);
                                    bIsScaleItem = true;
                                }
                            }
                            if (!bIsScaleItem)
                            {
                                int iSeriesWidth = 4;
                                iSeriesWidth += (int)size1.Width + 4;
                                if (lbPolar.m_bShowCheckboxes)
                                {
                                    iSeriesWidth += lbPolar.m_iLegendBoxCheckBoxSize + 4;
                                }
                                if (lbPolar.m_bShowIcons)
                                {
                                    iSeriesWidth += lbPolar.m_iIconSizeWidth + 4;
                                }
                                if (lbPolarSpecs.fSeriesLBWidth < iSeriesWidth)
                                {
                                    lbPolarSpecs.fSeriesLBWidth = iSeriesWidth;
                                }
                            }
                        }
                    }
                }

                if (m_listSectors != null)
                {
                    foreach (Sector series in m_listSectors ?? System.Linq.Enumerable.Empty<Sector>())
                    {
                        if (series.m_title != null && series.m_bShowInLegendBox)
                        {
                            iScaleHeightTotal += lbPolarSpecs.amzlh;

                            RectangleRD size = measureString.Invoke(series.m_title.m_strTitleText, lbPolarSpecs.amzlx);
                            int iSeriesWidth = 4;
                            iSeriesWidth += (int)size.Width;
                            if (lbPolar.m_bShowCheckboxes)
                            {
                                iSeriesWidth += lbPolar.m_iLegendBoxCheckBoxSize + 4;
                            }
                            if (lbPolar.m_bShowIcons)
                            {
                                iSeriesWidth += lbPolar.m_iIconSizeWidth + 4;
                            }
                            if (lbPolarSpecs.fSeriesLBWidth < iSeriesWidth)
                            {
                                lbPolarSpecs.fSeriesLBWidth = iSeriesWidth;
                            }
                        }
                    }
                }
                #region Add heights for categories' titles
                int iCategoryTotalHeight = 0;
                // 4b. Calculate row count
                if (lbPolar.m_enumCategorization == ElvaRo.WPF.ChartingMVVM.PolarLegendBoxCategorization.SeriesType)
                {
                    if (m_listPolarLineSeries != null && m_listPolarLineSeries.Count > 0)
                    {
                        iCategoryTotalHeight += lbPolarSpecs.amzlh;
                    }
                    if (m_listAreaSeriesPolar != null && m_listAreaSeriesPolar.Count > 0)
                    {
                        iCategoryTotalHeight += lbPolarSpecs.amzlh;
                    }
                    if (m_listSectors != null && m_listSectors.Count > 0)
                    {
                        iCategoryTotalHeight += lbPolarSpecs.amzlh;
                    }
                    if (m_listIntensityGridSeries != null && m_listIntensityGridSeries.Count > 0)
                    {
                        iCategoryTotalHeight += lbPolarSpecs.amzlh;
                    }
                }
                else if (lbPolar.m_enumCategorization == ElvaRo.WPF.ChartingMVVM.PolarLegendBoxCategorization.Axes)
                {
                    iCategoryTotalHeight += (m_listAxesPolar != null ? m_listAxesPolar.Count * lbPolarSpecs.amzlh : 0);
                }
                #endregion

                int totalHeight = iScaleHeightTotal + iCategoryTotalHeight;
                lbPolarSpecs.amzlj = Math.Max(lbPolarSpecs.amzlj, (int)lbPolarSpecs.fSeriesLBWidth);
                lbPolarSpecs.amzlj = Math.Max(lbPolarSpecs.amzlj, lbPolarSpecs.iCategoryWidthMax + lbPolar.m_iLegendBoxCheckBoxSize);
                // The row count is the total height divided by the row height, truncated.
                lbPolarSpecs.amzlg = (int)(totalHeight / (float)lbPolarSpecs.amzlh);
                if (totalHeight > chart.m_iClientSizeH && lbPolar.m_layout == LegendBoxLayout.VerticalColumnSpan)
                {
                    // Column-span splits a legend that is too tall into columns. For example, a
                    // total of 900 px in 400 px gives 3 columns. Rows are then added until columns
                    // × rows covers all the rows.
                    lbPolarSpecs.amzli = (int)Math.Ceiling(totalHeight / (float)chart.m_iClientSizeH);
                    lbPolarSpecs.amzlg = (int)(totalHeight / (float)lbPolarSpecs.amzli / lbPolarSpecs.amzlh);
                    while (lbPolarSpecs.amzlg > 0)
                    {
                        if (lbPolarSpecs.amzli * lbPolarSpecs.amzlg >= totalHeight / lbPolarSpecs.amzlh)
                        {
                            break;
                        }
                        lbPolarSpecs.amzli++;
                    }
                }
            }
            // The final position and size come from the shared non-XY layout, using the columns
            // and rows worked out above.
            LegendBoxLayoutUtils.UpdateMouseActivePosition(chart, lbPolar, lbPolarSpecs.amzlj, lbPolarSpecs.amzli, lbPolarSpecs.amzlh, lbPolarSpecs.amzlg, out lbPolarSpecs.amvmf, out lbPolarSpecs.amzlc, out lbPolarSpecs.amzld, out lbPolarSpecs.amzle, lbPolarSpecs.amzlf);

            // The chart's polar pass reads the layout under its own names (LegendBoxRenderingSpecs.cs LegendBoxLayoutInfo).
            LegendBoxLayoutInfo layout = new LegendBoxLayoutInfo(lbPolar, measureString, dpiCoeff, iTitleRowHeight);
            layout.LegendArea = lbPolarSpecs.amvmf;
            layout.ContentSize = lbPolarSpecs.amzlc;
            layout.TotalWidth = lbPolarSpecs.amzld;
            layout.TotalHeight = lbPolarSpecs.amzle;
            layout.RowCount = lbPolarSpecs.amzlg;
            layout.RowHeight = lbPolarSpecs.amzlh;
            layout.ColumnCount = lbPolarSpecs.amzli;
            layout.ColumnWidth = lbPolarSpecs.amzlj;
            layout.ItemHeight = lbPolarSpecs.amzlk;
            layout.PaletteWidth = lbPolarSpecs.amzll;
            layout.PaletteHeight = lbPolarSpecs.iTitleBoxMinWidth;
            layout.CheckBoxOffset = bDrawPaletteScale;
            layout.ColumnSpacing = bHasOnlyPaletteSeries;
            layout.HasAreaSeries = bShowAreaSeriesCategory;
            layout.HasLineSeries = bShowLineSeriesCategory;
            layout.HasSectors = bShowSectorsCategory;
            layout.HasIntensitySeries = bShowIntensitySeriesCategory;
            layout.HeaderHeight = lbPolarSpecs.amzlw;
            layout.ItemTextStyle = lbPolarSpecs.amzlx;
            layout.CurrentOffset = lbPolarSpecs.amzma;
            layout.PaletteOffsetX = lbPolarSpecs.amzmb;
            layout.PaletteOffsetY = lbPolarSpecs.amzmc;
            return layout;
        }

        // The title text, and whether the series is shown in the legend box.
        private static bool IsPolarTitleShownInLegendBox(ElvaRo.WPF.ChartingMVVM.Views.ViewRound.RoundItemBase series, out string titleText)
        {
            if (series.m_title != null)
                titleText = series.m_title.m_strTitleText;
            else
                titleText = null;
            return series.m_bShowInLegendBox;
        }
    }
}

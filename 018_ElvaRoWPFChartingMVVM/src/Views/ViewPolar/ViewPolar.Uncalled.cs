// Out of the build: first-commit members of ViewPolar.cs, kept verbatim. Uncalled (no caller in 015-018 under this or any name found); written on members declared nowhere.
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows;
using System.ComponentModel;
using ElvaRo.WPF.ChartingMVVM.DataCursor;
using ElvaRo.WPF.ChartingMVVM.TypeConverters;
using RectangleD = ElvaRo.RenderingDefinitions.RectangleRD;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewPolar
{
	public partial class ViewPolar
	{
        /// <summary>
        /// Calculates the legend box layout for the series, sectors and axes of the polar view.
        /// </summary>
        /// <param name="dpi"></param>
        /// <param name="measureString"></param>
        /// <returns>Layout data, or null if the view has no chart.</returns>
        internal LegendBoxLayoutData CreateLegendBoxLayout(float dpi, LightningChart.MeasureStringFunc measureString)
        {
            LegendBoxPolar legendBox = m_legendBox as LegendBoxPolar;
            LegendBoxLayoutData layout = new LegendBoxLayoutData(legendBox, measureString, dpi);
            LightningChart chart = m_owner as LightningChart;
            if (chart == null)
                return null;
            List<ElvaRo.WPF.ChartingMVVM.SeriesPolar.SeriesBasePolar> allSeries = GetAllSeries();
            string text;
            int itemCount;
            if (allSeries != null)
            {
                foreach (ElvaRo.WPF.ChartingMVVM.SeriesPolar.SeriesBasePolar series in allSeries)
                {
                    if (series is ElvaRo.WPF.ChartingMVVM.SeriesPolar.PointLineSeriesPolar)
                    {
                        var pointLine = series as ElvaRo.WPF.ChartingMVVM.SeriesPolar.PointLineSeriesPolar;
                        // m_bShowPaletteScale becomes true if any line series has a non-uniform
                        // palette with steps. Any other series clears m_bAllSeriesPalette. The
                        // scan stops once both are known.
                        if (pointLine.m_palette != null && pointLine.m_ColorStyle != PolarSeriesColorStyle.Uniform && pointLine.m_palette.Steps.Count > 0)
                            layout.m_bShowPaletteScale = true;
                        else
                            layout.m_bAllSeriesPalette = false;
                    }
                    else
                        layout.m_bAllSeriesPalette = false;
                    if (layout.m_bShowPaletteScale && !layout.m_bAllSeriesPalette)
                        break;
                }
            }
            // A palette scale that is hidden turns off the scale layout, even when some series use
            // palettes.
            if (legendBox.m_scale != null && !legendBox.m_scale.m_bVisible)
                layout.m_bShowPaletteScale = false;

            if (layout.m_bShowPaletteScale)
            {
                int minLabelWidth = 0;
                int maxLabelWidth = 0;
                int minLabelHeight = 0;
                int maxLabelHeight = 0;
                int titleWidth = 0;
                int titleHeight = 0;
                // The border is counted on both sides of the scale.
                int borderWidth = legendBox.m_scale.m_iScaleBorderWidth * 2;
                bool gradient = false;
                foreach (object seriesObject in allSeries)
                {
                    if (seriesObject is ElvaRo.WPF.ChartingMVVM.SeriesPolar.PointLineSeriesPolar)
                    {
                        var pointLine = seriesObject as ElvaRo.WPF.ChartingMVVM.SeriesPolar.PointLineSeriesPolar;
                        if (pointLine.m_bShowInLegendBox)
                        {
                            ValueRangePalette palette = pointLine.m_palette;
                            ElvaRo.WPF.ChartingMVVM.Titles.BorderedFilledTitle title = pointLine.m_title;
                            string valuesFormat = pointLine.m_strLegendBoxValuesFormat;
                            LegendBoxPaletteHelper.MeasurePaletteItem(legendBox, legendBox.m_scale, layout.m_bAllSeriesPalette, legendBox.m_layout, 4,
                                layout.m_itemFont, layout.m_scaleFont, layout.m_scaleTitleFont, borderWidth, seriesObject, palette, title, valuesFormat, measureString,
                                ref layout.m_iScaleMarginLeft, ref layout.m_iScaleMarginTop, ref layout.m_iScaleMarginRight, ref layout.m_iScaleMarginBottom,
                                ref minLabelWidth, ref maxLabelWidth, ref minLabelHeight, ref maxLabelHeight, ref titleWidth, ref titleHeight,
                                ref layout.m_fItemMaxWidth, ref layout.m_iTextHeight, ref layout.m_iMaxLineCount);
                            // Only the last measured series decides whether the scale is drawn as
                            // a gradient.
                            gradient = LegendBoxPaletteHelper.IsGradient(palette);
                        }
                    }
                }
                LegendBoxPaletteHelper.CalculateScaleSize(legendBox, legendBox.m_scale,
                    layout.m_iScaleMarginLeft, layout.m_iScaleMarginTop, layout.m_iScaleMarginRight, layout.m_iScaleMarginBottom,
                    minLabelWidth, maxLabelWidth, minLabelHeight, maxLabelHeight, titleWidth, titleHeight,
                    layout.m_fItemMaxWidth, layout.m_iTextHeight, gradient, layout.m_scaleFont, borderWidth, measureString,
                    ref layout.m_iScaleWidth, ref layout.m_iScaleHeight, ref layout.m_iScaleOffset);
            }
            else
            {
                foreach (ElvaRo.WPF.ChartingMVVM.SeriesPolar.PointLineSeriesPolar pointLine in m_listPolarLineSeries)
                {
                    if (pointLine.m_title != null)
                    {
                        string titleText = pointLine.m_title.m_strTitleText;
                        if (!string.IsNullOrEmpty(titleText))
                        {
                            string[] lines = titleText.Split(new char[] { '\n' });
                            if (layout.m_iMaxLineCount < lines.Length)
                                layout.m_iMaxLineCount = lines.Length;
                            for (int line = 0; line < lines.Length; line++)
                            {
                                RectangleD lineSize = measureString(lines[line], layout.m_itemFont);
                                // Each line takes at least its measured height plus 5 px. The
                                // total text height is the tallest line times the largest line
                                // count. For example, a 14 px font and 2 lines give 19 × 2 = 38.
                                layout.m_iTextHeight = (int)Math.Max((float)layout.m_iTextHeight, 5f + lineSize.Height);
                            }
                        }
                    }
                }
                layout.m_iTextHeight *= layout.m_iMaxLineCount;
            }
            layout.m_iRowHeight = Math.Max(layout.m_iRowHeight, 5 + layout.m_iItemMargin * 2);
            layout.m_iRowHeight = Math.Max(layout.m_iRowHeight, layout.m_iTextHeight);
            // m_bAllSeriesPalette is worked out again from scratch here. It is true only if every
            // series is a line series with a non-uniform palette that has steps.
            layout.m_bAllSeriesPalette = true;
            if (allSeries != null)
            {
                foreach (ElvaRo.WPF.ChartingMVVM.SeriesPolar.SeriesBasePolar series in allSeries)
                {
                    if (series is ElvaRo.WPF.ChartingMVVM.SeriesPolar.PointLineSeriesPolar)
                    {
                        var pointLine = series as ElvaRo.WPF.ChartingMVVM.SeriesPolar.PointLineSeriesPolar;
                        if (pointLine.m_palette != null && pointLine.m_ColorStyle != PolarSeriesColorStyle.Uniform && pointLine.m_palette.Steps.Count > 0)
                            continue;
                    }
                    layout.m_bAllSeriesPalette = false;
                    break;
                }
            }
            text = "";
            itemCount = 0;
            if (legendBox.m_enumCategorization == PolarLegendBoxCategorization.SeriesType)
            {
                if (m_listAreaSeriesPolar != null)
                {
                    foreach (ElvaRo.WPF.ChartingMVVM.SeriesPolar.AreaSeriesPolar areaSeries in m_listAreaSeriesPolar)
                    {
                        if (areaSeries.m_bShowInLegendBox)
                        {
                            ViewBase.MeasureCategoryHeader(measureString, legendBox.AreaSeriesCategoryText, layout, ref layout.m_iAreaSeriesHeaderWidth, ref itemCount);
                            break;
                        }
                    }
                }
                if (m_listPolarLineSeries != null)
                {
                    foreach (ElvaRo.WPF.ChartingMVVM.SeriesPolar.PointLineSeriesPolar pointLine in m_listPolarLineSeries)
                    {
                        if (pointLine.m_bShowInLegendBox)
                        {
                            ViewBase.MeasureCategoryHeader(measureString, legendBox.LineSeriesCategoryText, layout, ref layout.m_iLineSeriesHeaderWidth, ref itemCount);
                            break;
                        }
                    }
                }
                if (m_listSectors != null)
                {
                    foreach (ElvaRo.WPF.ChartingMVVM.SeriesPolar.Sector sector in m_listSectors)
                    {
                        if (sector.m_bShowInLegendBox)
                        {
                            ViewBase.MeasureCategoryHeader(measureString, legendBox.SectorCategoryText, layout, ref layout.m_iSectorHeaderWidth, ref itemCount);
                            break;
                        }
                    }
                }
            }
            else if (legendBox.m_enumCategorization == PolarLegendBoxCategorization.Axes)
            {
                // With axis categorization, each axis adds one header item, and the widest axis
                // title sets m_iMaxTitleWidth.
                itemCount += m_listAxesPolar != null ? m_listAxesPolar.Count : 0;
                if (m_listAxesPolar != null)
                {
                    foreach (ElvaRo.WPF.ChartingMVVM.Axes.AxisPolar axis in m_listAxesPolar)
                    {
                        RectangleD titleSize = measureString(axis.m_title.m_strTitleText, layout.m_titleFont);
                        if (titleSize.Width > layout.m_iMaxTitleWidth)
                            layout.m_iMaxTitleWidth = (int)titleSize.Width;
                    }
                }
            }
            if (legendBox.m_layout == LegendBoxLayout.Horizontal || legendBox.m_layout == LegendBoxLayout.HorizontalRowSpan)
            {
                if (allSeries != null)
                {
                    foreach (ElvaRo.WPF.ChartingMVVM.SeriesPolar.SeriesBasePolar series in allSeries)
                    {
                        if (series.GetLegendBoxText(out text))
                        {
                            itemCount++;
                            if (series is ElvaRo.WPF.ChartingMVVM.SeriesPolar.PointLineSeriesPolar
                                && (series as ElvaRo.WPF.ChartingMVVM.SeriesPolar.PointLineSeriesPolar).m_ColorStyle != PolarSeriesColorStyle.Uniform
                                && series.m_palette != null && series.m_palette.Steps.Count > 0)
                            {
                                RectangleD textSize = measureString(text, layout.m_itemFont);
                                var pointLine = series as ElvaRo.WPF.ChartingMVVM.SeriesPolar.PointLineSeriesPolar;
                                LegendBoxPaletteHelper.MeasurePaletteScale(legendBox, legendBox.m_scale, layout.m_bAllSeriesPalette, 4, measureString, ref layout.m_fItemMaxWidth,
                                    pointLine, pointLine.m_palette, pointLine.m_strLegendBoxValuesFormat, ref textSize);
                            }
                            else
                            {
                                ViewBase.MeasureItemText(measureString, legendBox, layout, text);
                            }
                        }
                    }
                }
                foreach (ElvaRo.WPF.ChartingMVVM.SeriesPolar.Sector sector in m_listSectors)
                {
                    if (sector.m_title != null && sector.m_bShowInLegendBox)
                    {
                        itemCount++;
                        ViewBase.MeasureItemText(measureString, legendBox, layout, sector.m_title.m_strTitleText);
                    }
                }
                layout.m_iColumnWidth = Math.Max(layout.m_iColumnWidth, layout.m_iMaxTitleWidth);
                layout.m_iColumnWidth = Math.Max(layout.m_iColumnWidth, (int)layout.m_fItemMaxWidth);
                layout.m_iColumnCount = itemCount;
                layout.m_iRowCount = 1;
                // HorizontalRowSpan wraps into more rows when one row is wider than the available
                // width. For example, 10 items 100 px wide in 350 px give ceil(1000/350) = 3 rows
                // and floor(10/3) = 3 columns. The loop then raises rows to 4, so 3 × 4 ≥ 10.
                if (layout.m_iColumnWidth * itemCount > chart.m_fAvailableWidth && legendBox.m_layout == LegendBoxLayout.HorizontalRowSpan)
                {
                    layout.m_iRowCount = (int)Math.Ceiling((double)((float)layout.m_iColumnWidth * (float)itemCount / chart.m_fAvailableWidth));
                    if (layout.m_iRowCount > itemCount)
                        layout.m_iRowCount = itemCount;
                    layout.m_iColumnCount = (int)Math.Floor((double)((float)itemCount / (float)layout.m_iRowCount));
                    while (layout.m_iColumnCount > 0)
                    {
                        if (layout.m_iColumnCount * layout.m_iRowCount >= itemCount)
                            break;
                        layout.m_iRowCount++;
                    }
                }
            }
            else
            {
                int itemsHeight = 0;
                int headersHeight;
                int totalHeight;
                if (allSeries != null)
                {
                    foreach (ElvaRo.WPF.ChartingMVVM.SeriesPolar.SeriesBasePolar series in allSeries)
                    {
                        if (series.GetLegendBoxText(out text))
                        {
                            RectangleD textSize = measureString(text, layout.m_itemFont);
                            itemsHeight += layout.m_iRowHeight;
                            bool paletteMeasured = false;
                            if (series is ElvaRo.WPF.ChartingMVVM.SeriesPolar.PointLineSeriesPolar)
                            {
                                var pointLine = series as ElvaRo.WPF.ChartingMVVM.SeriesPolar.PointLineSeriesPolar;
                                if (pointLine != null && pointLine.m_ColorStyle != PolarSeriesColorStyle.Uniform && pointLine.m_palette != null && pointLine.m_palette.Steps.Count > 0)
                                {
                                    LegendBoxPaletteHelper.MeasurePaletteScale(legendBox, legendBox.m_scale, layout.m_bAllSeriesPalette, 4, measureString, ref layout.m_fItemMaxWidth,
                                        pointLine, pointLine.m_palette, pointLine.m_strLegendBoxValuesFormat, ref textSize);
                                    paletteMeasured = true;
                                }
                            }
                            if (!paletteMeasured)
                            {
                                // The width of an item is 4 px of padding plus the text plus 4 px.
                                // Checkboxes and icons each add their size plus 4 px.
                                int itemWidth = 4;
                                itemWidth += (int)textSize.Width + 4;
                                if (legendBox.m_bShowCheckboxes)
                                    itemWidth += legendBox.m_iCheckboxSize + 4;
                                if (legendBox.m_bShowIcons)
                                    itemWidth += legendBox.m_iIconWidth + 4;
                                if (layout.m_fItemMaxWidth < itemWidth)
                                    layout.m_fItemMaxWidth = itemWidth;
                            }
                        }
                    }
                }
                if (m_listSectors != null)
                {
                    foreach (ElvaRo.WPF.ChartingMVVM.SeriesPolar.Sector sector in m_listSectors)
                    {
                        if (sector.m_title != null && sector.m_bShowInLegendBox)
                        {
                            itemsHeight += layout.m_iRowHeight;
                            RectangleD titleSize = measureString(sector.m_title.m_strTitleText, layout.m_itemFont);
                            int itemWidth = 4;
                            // Sector items leave out the 4 px after the text that series items
                            // add.
                            itemWidth += (int)titleSize.Width;
                            if (legendBox.m_bShowCheckboxes)
                                itemWidth += legendBox.m_iCheckboxSize + 4;
                            if (legendBox.m_bShowIcons)
                                itemWidth += legendBox.m_iIconWidth + 4;
                            if (layout.m_fItemMaxWidth < itemWidth)
                                layout.m_fItemMaxWidth = itemWidth;
                        }
                    }
                }
                headersHeight = 0;
                if (legendBox.m_enumCategorization == PolarLegendBoxCategorization.SeriesType)
                {
                    if (m_listPolarLineSeries != null && m_listPolarLineSeries.Count > 0)
                        headersHeight += layout.m_iRowHeight;
                    if (m_listAreaSeriesPolar != null && m_listAreaSeriesPolar.Count > 0)
                        headersHeight += layout.m_iRowHeight;
                    if (m_listSectors != null && m_listSectors.Count > 0)
                        headersHeight += layout.m_iRowHeight;
                }
                else if (legendBox.m_enumCategorization == PolarLegendBoxCategorization.Axes)
                {
                    headersHeight += m_listAxesPolar != null ? m_listAxesPolar.Count * layout.m_iRowHeight : 0;
                }
                totalHeight = itemsHeight + headersHeight;
                layout.m_iColumnWidth = Math.Max(layout.m_iColumnWidth, (int)layout.m_fItemMaxWidth);
                layout.m_iColumnWidth = Math.Max(layout.m_iColumnWidth, layout.m_iMaxTitleWidth + legendBox.m_iCheckboxSize);
                // The row count is the total height divided by the row height, rounded down.
                layout.m_iRowCount = (int)((float)totalHeight / (float)layout.m_iRowHeight);
                // VerticalColumnSpan splits into more columns when the content is taller than the
                // available height. For example, 1000 px of rows at 50 px each in 400 px gives 3
                // columns and 6 rows. The loop keeps adding columns until columns × rows ≥ 20.
                if (totalHeight > chart.m_fAvailableHeight && legendBox.m_layout == LegendBoxLayout.VerticalColumnSpan)
                {
                    layout.m_iColumnCount = (int)Math.Ceiling((double)((float)totalHeight / (float)chart.m_fAvailableHeight));
                    layout.m_iRowCount = (int)((float)totalHeight / (float)layout.m_iColumnCount / layout.m_iRowHeight);
                    while (layout.m_iRowCount > 0)
                    {
                        if (layout.m_iColumnCount * layout.m_iRowCount >= totalHeight / layout.m_iRowHeight)
                            break;
                        layout.m_iColumnCount++;
                    }
                }
            }
            LegendBoxPaletteHelper.CalculateLegendBoxSize(chart, legendBox, layout.m_iColumnCount, layout.m_iColumnWidth, layout.m_iRowCount, layout.m_iRowHeight,
                out layout.m_size, out layout.m_iWidth, out layout.m_iHeight, out layout.m_iScrollBarSize, layout.m_iItemMargin);
            return layout;
        }
	
        private void PolarAxisCollectionChanged_Check()
        {
            // An empty or missing collection is replaced by a new one holding a single default
            // axis. This way placement never divides by zero and later code can index axis 0.
            if (m_listAxesPolar == null || m_listAxesPolar.Count == 0)
            {
                m_listAxesPolar = new AxisPolarCollection();
                SetCurrentValue(AxesProperty, m_listAxesPolar);
                var axpolar = new ElvaRo.WPF.ChartingMVVM.Axes.AxisPolar(this);
                m_listAxesPolar.Add(axpolar);
            }
            m_iAxisCount = m_listAxesPolar.Count;
            PolarAxisAutoPlacement();
        }

        internal override void DestroyBackBufferContent()
        {
            //free images etc. from renderTarget
            if (m_listAnnotations != null)
            {
                foreach (ElvaRo.WPF.ChartingMVVM.Annotations.AnnotationPolar annotation in m_listAnnotations)
                {
                    if (annotation.m_fill != null && annotation.m_fill.m_bitmapFill != null)
                    {
                        annotation.m_drawData.m_bitmapFill.DestroyBackBufferContent();
                    }
                }
            }
            if (m_listEventMarkers != null)
            {
                foreach (ElvaRo.WPF.ChartingMVVM.EventMarkers.PolarEventMarker eventm in m_listEventMarkers)
                {
                    if (eventm.m_symbol != null)
                    {
                        eventm.m_symbol.DestroyBackBufferContent();
                    }
                }
            }
            if (m_listSectors != null)
            {
                foreach (ElvaRo.WPF.ChartingMVVM.SeriesPolar.Sector sector in m_listSectors)
                {

                    if (sector.m_fill != null && sector.m_fill.m_bitmapFill != null)
                    {
                        sector.m_fill.m_bitmapFill.DestroyBackBufferContent();
                    }
                }
            }
            if (m_listAreaSeriesPolar != null)
            {
                foreach (ElvaRo.WPF.ChartingMVVM.SeriesPolar.AreaSeriesPolar areaseries in m_listAreaSeriesPolar)
                {
                    if (areaseries.m_title != null && areaseries.m_title.m_fill != null && areaseries.m_title.m_fill.m_bitmapFill != null)
                    {
                        areaseries.m_title.m_fill.m_bitmapFill.DestroyBackBufferContent();
                    }
                }
            }
            if (m_listPolarLineSeries != null)
            {
                foreach (ElvaRo.WPF.ChartingMVVM.SeriesPolar.PointLineSeriesPolar pointline in m_listPolarLineSeries)
                {
                    if (pointline.m_title != null && pointline.m_title.m_fill != null && pointline.m_title.m_fill.m_bitmapFill != null)
                    {
                        pointline.m_title.m_fill.m_bitmapFill.DestroyBackBufferContent();
                    }
                }
            }            
            base.DestroyBackBufferContent();
        }
}
}

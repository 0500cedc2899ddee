/*
 * Lays out and draws the legend box of a 3D chart view, and measures the legend items before
 * layout. DrawLegendBox3D collects one title entry per series shown in the legend, plus optional
 * category headers, and walks them through a row-by-column grid from the rendering specs. The grid
 * positions come from the precalculate helpers. Checkbox-and-icon items and surface items with
 * palette scales go to separate draw helpers. Every title string is gathered into one batch list
 * and drawn in a single clipped call at the end. UpdateSeriesItemSizeOnLegendBox3D and
 * UpdateLabelWidths enlarge running maximum sizes one series at a time, and
 * GetSeriesFillForLegendBoxItem turns a surface fill style into the fill of one scale cell.
 */
namespace ElvaRo.WPF.BindableCharting
{
    #region Namespaces

    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Runtime.Versioning;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Threading;

    using ElvaRo.Common;
    using ElvaRo.Common.InternalExtensions;
    using ElvaRo.RenderingDefinitions;
    using ElvaRo.RenderingEngine;
    using ElvaRo.WPF.BindableCharting.Series3D;
    using ElvaRo.WPF.BindableCharting.Titles;
    using ElvaRo.WPF.BindableCharting.Views;
    using ElvaRo.WPF.BindableCharting.Views.View3D;

    #endregion Namespaces

    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        #region Internal methods

        /// <summary>
        /// Draws the legend box using a layout already computed in the specs: grid origin, bounds,
        /// row and column counts and sizes, fonts and category flags. Render state that is changed
        /// here (anti-aliasing, shade mode, clip) is put back at the end, but only on the path that
        /// passes the first guard.
        /// </summary>
        private void DrawLegendBox3D(LegendBox3DRenderingSpecs legendBoxRenderingSpecs)
        {
            // Nothing is drawn, and no render state is touched, without a renderer, a legend box,
            // or with the legend hidden.
            if (this.m_rd == null || this.m_view3D.m_legendBox3D == null || !this.m_view3D.m_legendBox3D.m_bVisible)
                return;

            // Legend frame, icons and text are drawn without anti-aliasing; it is switched back on
            // at the end of the method.
            this.m_rd.EnableAntiAlias(false);

            // Flat shading requires another call.
            if (this.m_view3D.m_bUseFlatShading)
            {
                // While the view uses flat shading, the legend is drawn with Gouraud shading. Flat
                // shading is restored after drawing.
                this.m_rd.SetRenderState<ElvaRo.RenderingDefinitions.ShadeMode>(ElvaRo.RenderingDefinitions.RenderState.ShadeMode,
                                                                                          ShadeMode.Gouraud.ToEngineShadeMode());
            }

            // Determine if at least one surface series is used.
            List<SurfaceSeries3DBase> listSurfaceSeries = this.m_view3D.GetAll3DSurfaceSeries();
            // True as soon as at least one surface series exists, not only when every series is a
            // surface. It is passed to the horizontal position calculation.
            bool bHasOnlySurfaceSeries = listSurfaceSeries.Count > 0;

            // Retrieve all series length, so not null on later code.
            List<SeriesBase3D> listSeries = this.m_view3D.GetAll3DSeries();

            // The legend box is read from the view again into a short local. It receives the
            // DPI-scaled checkbox size and the sub-node owner before any item is placed.
            LegendBox3D lb = this.m_view3D.m_legendBox3D;

            // Determine "checkbox" size.
            lb.m_iLegendBoxCheckBoxSize = (int)(lb.m_iLegendBoxCheckBoxSizeBase * m_fDPIXCoeff);

            // The checkbox size is scaled by the DPI coefficient and truncated. For example, a
            // base of 14 at a coefficient of 1.5 gives 21 pixels.
            if (lb != null)
                lb.SetSubNodeOwners(this.m_view3D);
            // With no 3D series at all, not even the frame is drawn; only the closing state
            // restores run.
            if (listSeries.Count > 0)
            {
                // The frame is drawn before the items so that icons and text appear on top of it.
                this.DrawLegendBoxFrame(lb,
                    legendBoxRenderingSpecs.iX, legendBoxRenderingSpecs.iY, legendBoxRenderingSpecs.iW, legendBoxRenderingSpecs.iH, legendBoxRenderingSpecs.iBounds,
                    false);

                // Index into renderableSeries only. Category headers take slots in titles but have
                // no entry here, so this index can fall behind iIndex.
                int iSeriesIndex = 0;

                // Holds series titles and category headers in display order, each flagged by
                // m_bCategoryTitle. The grid loops walk it with iIndex.
                List<TextWithDimensions> titles = new List<TextWithDimensions>();
                // Series in the same order as their non-category entries in titles. Both are
                // appended together so that the n-th series title matches the n-th series.
                List<SeriesBase3D> renderableSeries = new List<SeriesBase3D>();
                List<Tuple<TextWithDimensions, object>> seriesTitleToSeries = new List<Tuple<TextWithDimensions, object>>();
                // SeriesType categorization groups series by type, in this order: point-line, bar,
                // waterfall, surface grid, surface mesh. Each group can have an optional header;
                // any other categorization gives one flat list with no headers.
                if (lb.m_enumCategorization == LegendBox3DCategorization.SeriesType)
                {
                    // A header is added whenever the specs flag is set, even if no series of that
                    // type is listed after it.
                    if (legendBoxRenderingSpecs.bShowLineSeriesCategory)
                        titles.Add(new TextWithDimensions(lb.m_strPointLineSeriesCategoryTitle, RectangleRD.Empty, true));

                    // Every type is collected inside this block, which the view's constructor
                    // makes run by creating the point-line list; bar, waterfall and surface series
                    // are listed whether or not there are point-line series.
                    if (this.m_view3D.m_listPointLineSeries3D != null)
                    {
                        if (this.m_view3D.m_listPointLineSeries3D != null)
                        {
                            // Only series with m_bShowInLegendBox set get a legend slot; hidden
                            // ones add nothing to either list.
                            foreach (var series in this.m_view3D.m_listPointLineSeries3D ?? EmptyList<PointLineSeries3D>.Value)
                            {
                                if (series.m_bShowInLegendBox)
                                {
                                    titles.Add(new TextWithDimensions(series.m_title.m_strTitleText, RectangleRD.Empty, false));
                                    renderableSeries.Add(series);
                                    // Point-line series are also recorded as title-to-series
                                    // pairs, using a fresh TextWithDimensions with the same text.
                                    seriesTitleToSeries.Add(Tuple.Create(new TextWithDimensions(series.m_title.m_strTitleText, RectangleRD.Empty, false) as TextWithDimensions, series as object));
                                }
                            }
                        }

                        if (legendBoxRenderingSpecs.bShowBarSeriesCategory)
                            titles.Add(new TextWithDimensions(lb.m_strBarSeriesCategoryTitle, RectangleRD.Empty, true));

                        if (this.m_view3D.m_listBarSeries3D != null)
                        {
                            foreach (var series in this.m_view3D.m_listBarSeries3D ?? EmptyList<BarSeries3D>.Value)
                            {
                                if (series.m_bShowInLegendBox)
                                {
                                    titles.Add(new TextWithDimensions(series.m_title.m_strTitleText, RectangleRD.Empty, false));
                                    renderableSeries.Add(series);
                                }
                            }
                        }
                        if (legendBoxRenderingSpecs.bShowWaterfallSeriesCategory)
                            titles.Add(new TextWithDimensions(lb.m_strWaterfallSeriesCategoryTitle, RectangleRD.Empty, true));

                        // The waterfall, surface grid and surface mesh lists are enumerated
                        // directly, with no null fallback, unlike the point-line and bar lists
                        // above.
                        foreach (WaterfallSeries3D series in this.m_view3D.m_listWaterfallSeries3D)
                        {
                            if (series.m_bShowInLegendBox)
                            {
                                titles.Add(new TextWithDimensions(series.m_title.m_strTitleText, RectangleRD.Empty, false));
                                renderableSeries.Add(series);
                            }
                        }
                        if (legendBoxRenderingSpecs.bShowSurfaceGridSeriesCategory)
                            titles.Add(new TextWithDimensions(lb.m_strSurfaceGridSeriesCategoryTitle, RectangleRD.Empty, true));

                        foreach (var series in this.m_view3D.m_listSurfaceGridSeries3D)
                        {
                            if (series.m_bShowInLegendBox)
                            {
                                titles.Add(new TextWithDimensions(series.m_title.m_strTitleText, RectangleRD.Empty, false));
                                renderableSeries.Add(series);
                            }
                        }
                        if (legendBoxRenderingSpecs.bShowSurfaceMeshSeriesCategory)
                            titles.Add(new TextWithDimensions(lb.m_strSurfaceMeshSeriesCategoryTitle, RectangleRD.Empty, true));

                        foreach (var series in this.m_view3D.m_listSurfaceMeshSeries3D)
                        {
                            if (series.m_bShowInLegendBox)
                            {
                                titles.Add(new TextWithDimensions(series.m_title.m_strTitleText, RectangleRD.Empty, false));
                                renderableSeries.Add(series);
                            }
                        }
                    }
                }
                else
                {
                    // Flat listing takes the view's combined 3D series list in its order, and
                    // reads the title via GetTitleText rather than a typed m_title field.
                    foreach (var series in listSeries)
                    {
                        if (series.m_bShowInLegendBox)
                        {
                            titles.Add(new TextWithDimensions(series.GetTitleText(), RectangleRD.Empty, false));
                            renderableSeries.Add(series);
                        }
                    }
                }
                // Filled by the category and item helpers during layout. It is drawn once, in a
                // batch, after the grid loop.
                List<BatchTextDrawItem> seriesTitleTexts = new List<BatchTextDrawItem>();
                int iIndex = 0;
                // Horizontal.
                if (lb.m_layout == LegendBoxLayout.Horizontal || lb.m_layout == LegendBoxLayout.HorizontalRowSpan)
                {
                    // Scroll horizontal.
                    int iScrollOffsetX = lb.m_horizontalScrollBar != null ? (int)lb.m_horizontalScrollBar.Value : 0;

                    // Scroll vertical.
                    int iScrollOffsetY = lb.m_verticalScrollBar != null ? (int)lb.m_verticalScrollBar.Value : -2;

                    // For example, with 2 rows, 3 columns and 4 entries, entries 0 to 2 fill row 0
                    // and entry 3 is at row 1, column 0. The remaining cells hit the break below.
                    for (int iRow = 0; iRow < legendBoxRenderingSpecs.iRowCount; iRow++)
                    {
                        for (int iColumn = 0; iColumn < legendBoxRenderingSpecs.iColumnCount; iColumn++)
                        {
                            // These breaks leave only the column loop. Later rows still run, but
                            // they break at once. Once every series is placed, any category
                            // headers after the last series are never placed.
                            if (iIndex >= titles.Count) // Wuh, this should not happen.
                                break;
                            if (iSeriesIndex >= renderableSeries.Count)
                                break;
                            bool bDrawSeries;
                            // Category headers go through AddCategoryText, which also reports
                            // through bDrawSeries whether this slot advances the series index.
                            if (titles[iIndex].m_bCategoryTitle == true) // Categories.
                            {
                                this.AddCategoryText(lb,
                                    legendBoxRenderingSpecs.iX, legendBoxRenderingSpecs.iY, iColumn, iRow, legendBoxRenderingSpecs.iColumnW, legendBoxRenderingSpecs.iRowH, iScrollOffsetX, iScrollOffsetY,
                                    legendBoxRenderingSpecs.iBounds, legendBoxRenderingSpecs.fontCategory, lb.m_colorCategory, titles, iIndex,
                                    out bDrawSeries,
                                    seriesTitleTexts);
                            }
                            else // Series.
                            {
                                bDrawSeries = true;

                                // Taken as object; the title color and item type are then chosen
                                // by testing its runtime type.
                                object series = renderableSeries[iSeriesIndex];

                                // The legend-wide title color is the default. Per-series colors
                                // replace it only when m_bUseSeriesTitlesColors is set.
                                ColorRD colorSeriesTitle = lb.m_colorSeriesTitle;
                                // If there's series title specific color, use that.
                                if (lb.m_bUseSeriesTitlesColors
                                    && series is SeriesBase3D)
                                {
                                    colorSeriesTitle = (series as SeriesBase3D).GetTitleTextColor();
                                }
                                // Turns the row, column, scroll offsets and cell sizes into the
                                // item origin, title, checkbox and icon positions. The shared
                                // title start offset is passed by ref and can be updated for later
                                // items.
                                PrecalculateHorizontalItemPositions(lb,
               legendBoxRenderingSpecs.iX, legendBoxRenderingSpecs.iY, legendBoxRenderingSpecs.iBounds,
               iScrollOffsetX, iScrollOffsetY,
               iRow, iColumn,
               legendBoxRenderingSpecs.iRowH, legendBoxRenderingSpecs.iColumnW, legendBoxRenderingSpecs.iItemTextH,
               legendBoxRenderingSpecs.bShowSurfaceScales,
               bHasOnlySurfaceSeries,
               out int iItemSX, out int iItemSY, out int iItemTitleSX, out int iItemTitleSY, out int iItemCBSY, out int iItemCBSizeX, out int iItemIconSX, out int iItemIconSY,
                                    ref legendBoxRenderingSpecs.pointTitleStartOffset);
                                // Point-line and bar series get the checkbox, icon and title item.
                                // Every other listed series is treated as a surface series with a
                                // palette scale.
                                if (renderableSeries[iSeriesIndex] is PointLineSeries3D
                                    || renderableSeries[iSeriesIndex] is BarSeries3D)
                                {
                                    DrawLegendBox3DSeriesItem(lb,
                                        series,
                                        titles[iIndex].m_strText,
                                        colorSeriesTitle,
                                        legendBoxRenderingSpecs.fontSeriesTitle,
                                        iItemTitleSX,
                                        iItemTitleSY,
                                        lb.m_iLegendBoxCheckBoxSize,
                                        iItemCBSY,
                                        iItemCBSizeX,
                                        legendBoxRenderingSpecs.iLegendBoxIconWidth,
                                        legendBoxRenderingSpecs.iLegendBoxIconHeight,
                                        iItemSX,
                                        iItemSY,
                                        lb.m_bShowCheckboxes,
                                        ref seriesTitleTexts);
                                }
                                else
                                {
                                    // Determine units, if any.
                                    SurfaceSeries3DBase seriesSurfaceBase = (series as SurfaceSeries3DBase);

                                    // The units text comes from the series' Y axis units title
                                    // when units exist, and is null otherwise. The two calls
                                    // differ only in that argument.
                                    if (seriesSurfaceBase.m_yAxis.m_units != null)
                                        DrawLegendBoxFilledItemHorizontal(iItemIconSX, iItemIconSY,
                                            iItemTitleSX, iItemTitleSY,
                                            seriesSurfaceBase, legendBoxRenderingSpecs.fontSeriesTitle, seriesSurfaceBase.m_bVisible, seriesSurfaceBase.m_bShowInLegendBox, seriesSurfaceBase.m_dContourLineWidth,
                                            seriesSurfaceBase.m_toneColor, seriesSurfaceBase.m_fillStyle,
                                            seriesSurfaceBase.m_title, seriesSurfaceBase.m_palette,
                                            seriesSurfaceBase.m_yAxis.m_units.m_strTitleText,
                                            4, legendBoxRenderingSpecs.iTitleRowMaxCount,
                                            ref legendBoxRenderingSpecs.pointTitleStartOffset,
                                            ref legendBoxRenderingSpecs.pointScaleBoxStartOffset,
                                            ref legendBoxRenderingSpecs.pointUnitTextStartOffset,
                                            titles,
                                            seriesTitleTexts,
                                            lb);
                                    else
                                        DrawLegendBoxFilledItemHorizontal(iItemIconSX, iItemIconSY,
                                                iItemTitleSX, iItemTitleSY,
                                                seriesSurfaceBase, legendBoxRenderingSpecs.fontSeriesTitle, seriesSurfaceBase.m_bVisible, seriesSurfaceBase.m_bShowInLegendBox, seriesSurfaceBase.m_dContourLineWidth,
                                                seriesSurfaceBase.m_toneColor, seriesSurfaceBase.m_fillStyle,
                                                seriesSurfaceBase.m_title, seriesSurfaceBase.m_palette, null,
                                                4, legendBoxRenderingSpecs.iTitleRowMaxCount, ref legendBoxRenderingSpecs.pointTitleStartOffset, ref legendBoxRenderingSpecs.pointScaleBoxStartOffset, ref legendBoxRenderingSpecs.pointUnitTextStartOffset,
                                                titles,
                                                seriesTitleTexts,
                                                lb);
                                }
                            }

                            // Series items always advance the series index. A category slot
                            // advances it only if AddCategoryText set bDrawSeries. iIndex advances
                            // for every slot.
                            if (bDrawSeries == true)
                                iSeriesIndex++;
                            iIndex++;
                        }
                    }

                    // Titles are clipped to the legend client area, so entries scrolled out of
                    // view are cut off. If that area has no width or height, the batched titles
                    // are not drawn at all.
                    RectangleRD rectItemsClip = CalculateLegendBoxClientAreaRectangle(lb, false);
                    if (rectItemsClip.Height > 0 && rectItemsClip.Width > 0)
                    {
                        // The renderer's current clip is saved and restored, so the batch draw
                        // does not change clipping for later drawing.
                        RectangleRD rdClip = this.m_rd.GetClipRect();
                        this.m_rd.SetClipRect(rectItemsClip);
                        this.m_rd.DrawRotatedStringBatch(seriesTitleTexts, false);
                        this.m_rd.SetClipRect(rdClip);
                    }
                }
                else // Vertical.
                {
                    // Scroll horizontal.
                    int iScrollOffsetX = lb.m_horizontalScrollBar != null ? (int)lb.m_horizontalScrollBar.Value : 0;

                    // Scroll offset vertical.
                    int iScrollOffsetY = lb.m_verticalScrollBar != null ? (int)lb.m_verticalScrollBar.Value : 0;

                    // Vertical layouts fill column by column: the row loop is inside the column
                    // loop. For example, with 3 rows and 2 columns, entry 3 goes to column 1, row
                    // 0.
                    for (int iColumn = 0; iColumn < legendBoxRenderingSpecs.iColumnCount; iColumn++)
                    {
                        for (int iRow = 0; iRow < legendBoxRenderingSpecs.iRowCount; iRow++)
                        {
                            // Same end conditions as the horizontal loop. Stopping when either
                            // list runs out keeps renderableSeries[iSeriesIndex] within range.
                            if (iIndex >= titles.Count) // Wuh, this should not happen.
                                break;
                            if (iSeriesIndex >= renderableSeries.Count)
                                break;
                            bool bDrawSeries;
                            if (titles[iIndex].m_bCategoryTitle == true) // Categories.
                            {
                                this.AddCategoryText(lb,
                                    legendBoxRenderingSpecs.iX, legendBoxRenderingSpecs.iY, iColumn, iRow, legendBoxRenderingSpecs.iColumnW, legendBoxRenderingSpecs.iRowH, iScrollOffsetX, iScrollOffsetY,
                                    legendBoxRenderingSpecs.iBounds, legendBoxRenderingSpecs.fontCategory, lb.m_colorCategory, titles, iIndex,
                                    out bDrawSeries,
                                    seriesTitleTexts);
                            }
                            else // Series.
                            {
                                bDrawSeries = true;

                                ColorRD colorSeriesTitle = lb.m_colorSeriesTitle;
                                // If there's series title specific color, use that.
                                if (lb.m_bUseSeriesTitlesColors)
                                {
                                    // Here the title color is read from the stored SeriesBase3D
                                    // directly, with no type test.
                                    colorSeriesTitle = renderableSeries[iSeriesIndex].GetTitleTextColor();
                                }

                                // The vertical counterpart of the position calculation. It gets
                                // the surface-only flag from the specs instead of the local value
                                // computed above.
                                PrecalculateVerticalItemPositions(lb,
               legendBoxRenderingSpecs.iX, legendBoxRenderingSpecs.iY, legendBoxRenderingSpecs.iBounds,
               iScrollOffsetX, iScrollOffsetY,
               iRow, iColumn,
               legendBoxRenderingSpecs.iRowH, legendBoxRenderingSpecs.iColumnW, legendBoxRenderingSpecs.iItemTextH,
               legendBoxRenderingSpecs.bShowSurfaceScales, legendBoxRenderingSpecs.bHasOnlySurfaceSeries,
               out int iItemSX, out int iItemSY, out int iItemTitleSX, out int iItemTitleSY, out int iItemCBSY, out int iItemCBSizeX, out int iItemIconSX, out int iItemIconSY,
                                    ref legendBoxRenderingSpecs.pointTitleStartOffset);
                                // Same split as the horizontal case: point-line and bar series get
                                // checkbox items, and the rest are drawn as surface items with
                                // scales.
                                if (renderableSeries[iSeriesIndex] is PointLineSeries3D
                                    || renderableSeries[iSeriesIndex] is BarSeries3D)
                                {
                                    DrawLegendBox3DSeriesItem(lb,
                                        renderableSeries[iSeriesIndex],
                                        titles[iIndex].m_strText,
                                        colorSeriesTitle,
                                        legendBoxRenderingSpecs.fontSeriesTitle,
                                        iItemTitleSX,
                                        iItemTitleSY,
                                        lb.m_iLegendBoxCheckBoxSize,
                                        iItemCBSY,
                                        iItemCBSizeX,
                                        legendBoxRenderingSpecs.iLegendBoxIconWidth,
                                        legendBoxRenderingSpecs.iLegendBoxIconHeight,
                                        iItemSX,
                                        iItemSY,
                                        lb.m_bShowCheckboxes,
                                        ref seriesTitleTexts);
                                }
                                else if (renderableSeries[iSeriesIndex].m_yAxis != null)
                                {
                                    // Determine units, if any.
                                    SurfaceSeries3DBase seriesSurfaceBase = (renderableSeries[iSeriesIndex] as SurfaceSeries3DBase);
                                    // Unlike the horizontal case, this call also gets the minimum
                                    // title box height and the axis reversal flag. The reversal
                                    // flag can flip the scale direction.
                                    DrawLegendBoxFilledItemVertical(iItemIconSX, iItemIconSY,
                                        seriesSurfaceBase, legendBoxRenderingSpecs.fontSeriesTitle,
                                        legendBoxRenderingSpecs.iTitleBoxMinHeight, seriesSurfaceBase.m_yAxis.m_bReversed,
                                        iItemTitleSX, iItemTitleSY,
                                        seriesSurfaceBase.m_bVisible, seriesSurfaceBase.m_bShowInLegendBox, seriesSurfaceBase.m_dContourLineWidth,
                                        seriesSurfaceBase.m_toneColor, seriesSurfaceBase.m_fillStyle,
                                        seriesSurfaceBase.m_title, seriesSurfaceBase.m_palette,
                                        seriesSurfaceBase.m_yAxis.m_units != null ? seriesSurfaceBase.m_yAxis.m_units.m_strTitleText : null,
                                        4, legendBoxRenderingSpecs.iTitleRowMaxCount, ref legendBoxRenderingSpecs.pointTitleStartOffset,
                                        ref legendBoxRenderingSpecs.pointScaleBoxStartOffset,
                                        ref legendBoxRenderingSpecs.pointUnitTextStartOffset, titles, seriesTitleTexts, lb);
                                }
                            }

                            if (bDrawSeries == true)
                                iSeriesIndex++;
                            iIndex++;
                        }
                    }

                    // Same clipped batch draw as the horizontal branch. Titles are drawn only
                    // after all vertical items are laid out.
                    RectangleRD rectItemsClip = CalculateLegendBoxClientAreaRectangle(lb, false);
                    if (rectItemsClip.Height > 0 && rectItemsClip.Width > 0)
                    {
                        RectangleRD rdClip = this.m_rd.GetClipRect();
                        this.m_rd.SetClipRect(rectItemsClip);
                        this.m_rd.DrawRotatedStringBatch(seriesTitleTexts, false);
                        this.m_rd.SetClipRect(rdClip);
                    }
                }
            }

            // Restores flat shading, switched off at the start for the legend.
            if (this.m_view3D.m_bUseFlatShading)
            {
                this.m_rd.SetRenderState<ElvaRo.RenderingDefinitions.ShadeMode>(ElvaRo.RenderingDefinitions.RenderState.ShadeMode,
                                                                                          ShadeMode.Flat.ToEngineShadeMode());
            }

            // Clipping is cleared rather than set back to an earlier value, so later drawing
            // starts with no clip rectangle.
            this.m_rd.SetClipRect(RectangleRD.Empty);
            this.m_rd.EnableAntiAlias(true);
        }

        /// <summary>
        /// Measures one series for the legend layout. Results go only into the ref maximums, and
        /// most of them only grow. The exception is itemHeightMax, which items without a surface
        /// scale overwrite with this title's height. The caller runs this once per series and
        /// reuses the accumulators; rectTitle is the title size measured beforehand.
        /// </summary>
        internal static void UpdateSeriesItemSizeOnLegendBox3D(LegendBox3D legendBox, delegateMeasureString measureString, bool hasOnlySurfaceSeries,
                            ref float itemWidthMax,
                            ref int itemHeightMax, ref int titleWidthMax, ref int titleHeightMax,
                            ref int labelWidthLeft, ref int labelWidthRight, ref int labelWidthMax, ref int labelHeight,
                            SeriesBase3D sb,
                            ref RectangleRD rectTitle)
        {
            // The base width covers the 2-pixel left and right margins. Each visible checkbox or
            // icon adds its size plus a 4-pixel gap.
            int iItemWidth = 4; // Left and right margin 2px each.
            bool bHorizontal = (legendBox.m_layout == LegendBoxLayout.Horizontal || legendBox.m_layout == LegendBoxLayout.HorizontalRowSpan);
            SeriesTitle3DBase seriesTitle = null;
            bool bSkipEveryOtherLabel = true;
            LegendBoxSurfaces scale = null;
            ValueRangePalette palette = null;
            // Always passed as an empty string to the surface item width calculation below.
            string units = "";
            // Only point-line, bar and surface series provide a title here. For any other type
            // seriesTitle stays null, so the title maximums are left unchanged.
            if (sb is PointLineSeries3D)
            {
                seriesTitle = (sb as PointLineSeries3D).m_title;
            }
            else if (sb is BarSeries3D)
            {
                seriesTitle = (sb as BarSeries3D).m_title;
            }
            else if (sb is SurfaceSeries3DBase)
            {
                // Surface series also supply their palette for label measuring. A scale is used
                // only when the legend's surface scale is visible.
                SurfaceSeries3DBase seriesSurfaceBase = (sb as SurfaceSeries3DBase);
                seriesTitle = seriesSurfaceBase.m_title;
                // Labels.
                if (legendBox.m_legendBoxSurfaceScale.m_bVisible)
                    scale = legendBox.m_legendBoxSurfaceScale;

                palette = seriesSurfaceBase.m_palette;

                // Decides whether scale labels add to the item height further below.
                bSkipEveryOtherLabel = LegendBoxLayoutCalculator.VisibleLabelsOnPalette(palette);
            }
            // Update width for text.
            if (seriesTitle != null)
            {
                // Unless the surface scale title sits on top, the title is treated as rotated, so
                // its width and height swap. For example, a 80x14 title raises titleWidthMax to at
                // least 14 and titleHeightMax to at least 80.
                if (scale != null)
                {
                    if (legendBox.m_legendBoxSurfaceScale.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top)
                    {
                        if (titleWidthMax < rectTitle.Width)
                            titleWidthMax = (int)rectTitle.Width;
                        if (titleHeightMax < rectTitle.Height)
                            titleHeightMax = (int)rectTitle.Height;
                    }
                    else
                    {
                        if (titleWidthMax < rectTitle.Height)
                            titleWidthMax = (int)rectTitle.Height;
                        if (titleHeightMax < rectTitle.Width)
                            titleHeightMax = (int)rectTitle.Width;
                    }
                }
                else
                {
                    if (titleWidthMax < rectTitle.Width)
                        titleWidthMax = (int)rectTitle.Width;
                    if (titleHeightMax < rectTitle.Height)
                        titleHeightMax = (int)rectTitle.Height;
                }
            }

            // Label widths are measured for every series. Without a palette the call changes
            // nothing.
            UpdateLabelWidths(palette, sb, measureString, legendBox.m_fontValueText, ref labelWidthLeft, ref labelWidthRight, ref labelWidthMax, ref labelHeight);

            // Update height for Horizontal Size.
            if (bHorizontal)
            {
                // With a visible surface scale, the item width comes from the surface-series width
                // calculation, which can update itemWidthMax and rectTitle by ref.
                if ((scale) != null)
                {
                    LegendBoxLayoutCalculator.CalculateLegendBoxItemWidthForIntensityOrSurfaceSeries(legendBox, scale, hasOnlySurfaceSeries, iItemWidth, measureString, ref itemWidthMax, sb, palette, units, ref rectTitle);
                }
                else
                {
                    // Width is built as margin plus checkbox plus icon plus the widest title so
                    // far. For example, 4 + (14 + 4) + (20 + 4) + 60 = 106.
                    if (legendBox.m_bShowCheckboxes)
                        iItemWidth += legendBox.m_iLegendBoxCheckBoxSize + 4;

                    if (legendBox.m_bShowIcons)
                        iItemWidth += legendBox.m_iLegendBoxIconWidth + 4;

                    iItemWidth += titleWidthMax;

                    if (itemWidthMax < iItemWidth)
                        itemWidthMax = iItemWidth;

                    // Assigned, not compared: this title's height replaces any taller value left
                    // by an earlier series.
                    itemHeightMax = (int)rectTitle.Height;
                }
            }
            else // Vertical.
            {
                // Palette required extra height.
                if ((scale) != null)
                {
                    LegendBoxLayoutCalculator.CalculateLegendBoxItemWidthForIntensityOrSurfaceSeries(legendBox, scale, hasOnlySurfaceSeries, iItemWidth, measureString, ref itemWidthMax, sb, palette, units, ref rectTitle);
                }

                else
                {
                    // Note: if "surface scale" is used - then we have to account for it in the deeper calculations.

                    if (legendBox.m_bShowCheckboxes)
                        iItemWidth += legendBox.m_iLegendBoxCheckBoxSize + 4;

                    // In vertical layout, icon width is left out when the chart has only surface
                    // series.
                    if (legendBox.m_bShowIcons && !hasOnlySurfaceSeries)
                        iItemWidth += legendBox.m_iLegendBoxIconWidth + 4;

                    iItemWidth += titleWidthMax;

                    if (itemWidthMax < iItemWidth)
                        itemWidthMax = iItemWidth;

                    // Item height is the title height, raised to at least the checkbox size so the
                    // checkboxes fit in each row.
                    itemHeightMax = (int)rectTitle.Height;

                    // If check-boxes are used - then include that spacing into the total height.
                    if (itemHeightMax < legendBox.m_iLegendBoxCheckBoxSize)
                        itemHeightMax = legendBox.m_iLegendBoxCheckBoxSize;
                }
            }

            // Surface items need room for the scale. This height replaces itemHeightMax only if it
            // is larger.
            if (scale != null)
            {
                int iPHeight = 4; // Margins.

                // Title on top: the heights stack up as margin, title, palette bar and labels. For
                // example, 4 + (14 + 4) + (20 + 4) + 12 = 58 in horizontal layout.
                if (legendBox.m_legendBoxSurfaceScale.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top)
                {
                    iPHeight += titleHeightMax + 4;

                    if (legendBox.m_legendBoxSurfaceScale.m_bVisible)
                    {
                        // Palette visible.
                        if (bHorizontal)
                            iPHeight += scale.m_iScaleSizeDim2 + 4;
                        else
                            iPHeight += scale.m_iScaleSizeDim1 + 4;

                        // Each item.
                        if (bSkipEveryOtherLabel)
                            iPHeight += labelHeight;
                    }
                }
                else
                {
                    // Side title: the rotated title and the palette bar lie next to each other, so
                    // only the larger of the title width and the bar size is added.
                    int iPaletteSizeAndMargin = 0;

                    if (legendBox.m_legendBoxSurfaceScale.m_bVisible)
                    {
                        // Palette visible.
                        if (bHorizontal)
                            iPaletteSizeAndMargin = scale.m_iScaleSizeDim2;
                        else
                            iPaletteSizeAndMargin = scale.m_iScaleSizeDim1;

                        // Each item.
                        if (bSkipEveryOtherLabel)
                            iPHeight += labelHeight + 4;
                    }

                    // For example, a bar size of 20 and a title 80 wide add 84; a title 12 wide
                    // would add 24.
                    if (iPaletteSizeAndMargin < rectTitle.Width)
                        iPHeight += (int)rectTitle.Width + 4;
                    else
                        iPHeight += iPaletteSizeAndMargin + 4;
                }

                if (itemHeightMax < iPHeight)
                    itemHeightMax = iPHeight;
            }
        }

        /// <summary>
        /// Widens the label maximums to fit the formatted scale values of a palette. It does
        /// nothing for a null palette or one with no legend steps.
        /// </summary>
        static void UpdateLabelWidths(ValueRangePalette palette, object series, delegateMeasureString measureString, SharedFont fontLabel, ref int labelWidthLeft, ref int labelWidthRight, ref int labelWidthMax, ref int labelHeight)
        {
            if (null != palette && palette.m_listSortedPaletteStepsForLegendBox.Count > 0)
            {
                // Index -1 formats the value shown at the left end of the scale; its width feeds
                // labelWidthLeft.
                string test = LegendBoxLayoutCalculator.FormatLegendBoxScaleValue(series, palette, -1);
                RectangleRD size = measureString(test, fontLabel);
                if (labelWidthLeft < size.Width)
                    labelWidthLeft = (int)size.Width;
                if (labelHeight < size.Height)
                    labelHeight = (int)size.Height;

                // For example, with 5 legend steps, index 4 sets labelWidthRight, and indices 0 to
                // 4 are all measured for labelWidthMax. labelHeight keeps the tallest result of
                // all measurements.
                int iStepCount = palette.m_listSortedPaletteStepsForLegendBox.Count;

                // local minumum step value - from minimum to the next.
                // local maximum step value - from the last maximum to absolute maximum.
                if (0 < iStepCount)
                {
                    // Absolute maximum.
                    test = LegendBoxLayoutCalculator.FormatLegendBoxScaleValue(series, palette, iStepCount - 1);
                    size = measureString(test, fontLabel);
                    if (labelWidthRight < size.Width)
                        labelWidthRight = (int)size.Width;
                    if (labelHeight < size.Height)
                        labelHeight = (int)size.Height;

                    // Each step.
                    for (int i = 0; i < iStepCount; i++)
                    {
                        test = LegendBoxLayoutCalculator.FormatLegendBoxScaleValue(series, palette, i);
                        size = measureString(test, fontLabel);
                        if (labelWidthMax < size.Width)
                            labelWidthMax = (int)size.Width;
                        if (labelHeight < size.Height)
                            labelHeight = (int)size.Height;
                    }
                }
            }
        }

        /// <summary>
        /// Builds the fill for one cell of a surface legend scale. iPalette selects the step in
        /// listPalettes, and the result depends on the fill style. Styles not handled below return
        /// the Fill as constructed.
        /// </summary>
        static Fill GetSeriesFillForLegendBoxItem(SurfaceFillStyle fillStyle, ValueRangePalette palette, List<PaletteStep> listPalettes, ColorRD colorTone, int iPalette, bool horizontal, bool reversed)
        {
            Fill fill = new Fill(null);
            // Palette specific color.
            if (fillStyle == SurfaceFillStyle.PalettedByY
                || fillStyle == SurfaceFillStyle.PalettedByValue)
            {
                // With no palette steps the cell is drawn fully transparent, and the list is never
                // indexed.
                if (listPalettes == null || listPalettes.Count < 1) // Safeguard.
                {
                    fill.m_color = ColorRD.Transparent;
                    fill.m_colorGradient = fill.m_color;
                    fill.m_enumGradientFillType = GradientFill.Solid;
                }
                else
                {
                    // Contour map.
                    if (palette.m_type == PaletteType.Uniform
                    || listPalettes.Count < 2 || iPalette == 0)
                    {
                        fill.m_color = listPalettes[iPalette].m_color;
                        fill.m_colorGradient = listPalettes[iPalette].m_color;
                        fill.m_enumGradientFillType = GradientFill.Solid;
                    }
                    else
                    {
                        // Other cells blend from the previous step color to their own. For
                        // example, iPalette 2 runs from step 1's color to step 2's.
                        fill.m_color = listPalettes[iPalette - 1].m_color;
                        fill.m_colorGradient = listPalettes[iPalette].m_color;
                        // Direction 0 suits horizontal scales. Vertical scales use 90, or 270 when
                        // the axis is reversed, so the gradient follows the value direction.
                        if (horizontal)
                            fill.m_dGradientDirection = 0;
                        else
                            fill.m_dGradientDirection = reversed ? 270 : 90;
                        fill.m_enumGradientFillType = GradientFill.Linear;
                    }
                }
                fill.m_enumStyle = RectFillStyle.ColorOnly;
            }
            else if (fillStyle == SurfaceFillStyle.Toned)
            {
                // Toned surfaces show their single tone color as a solid cell.
                fill.m_color = colorTone;
                fill.m_colorGradient = colorTone;
                fill.m_enumStyle = RectFillStyle.ColorOnly;
                fill.m_enumGradientFillType = GradientFill.Solid;
            }
            else if (fillStyle == SurfaceFillStyle.FromSurfacePoints)
            {
                // Colors taken from surface points have no single palette value, so the cell shows
                // a fixed red-to-violet gradient. Its direction is 90 for horizontal and 0 for
                // vertical.
                fill.m_color = ColorRD.Red;
                fill.m_colorGradient = ColorRD.Violet;
                if (horizontal)
                    fill.m_dGradientDirection = 90;
                else
                    fill.m_dGradientDirection = 0;
                fill.m_enumGradientFillType = GradientFill.Linear;
            }
            else if (fillStyle == SurfaceFillStyle.None)
            {
                // Only the style is changed here, so no fill is drawn for the cell.
                fill.m_enumStyle = RectFillStyle.None;
            }
            return fill;
        }

        #endregion Internal methods

    }
}

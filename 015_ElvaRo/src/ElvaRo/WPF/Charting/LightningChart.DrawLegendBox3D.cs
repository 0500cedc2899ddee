// DrawLegendBox3D, the 3D view's legend box draw, called by RenderFinalObjectsForView3D. The layout is
// View3D.LayoutAndProperties CalculateLegendBoxLayout's LegendBox3DLayout.
namespace ElvaRo.WPF.Charting
{
    using global::ElvaRo.RenderingDefinitions;
    using System;
    using System.Collections.Generic;
    using ElvaRo.WPF.Charting.Series3D;
    using ElvaRo.WPF.Charting.Views.View3D;

    public sealed partial class LightningChart
    {
        private void DrawLegendBox3D(global::LegendBox3DLayout layout)
        {
            // Nothing is drawn, and no render state is touched, when there is no renderer, no
            // legend box, or the legend box is hidden.
            if (this.m_rd == null || this.m_view3D.m_legendBox3D == null || !this.m_view3D.m_legendBox3D.m_bVisible)
                return;

            // Anti-aliasing is off while the legend is drawn and is switched back on at the end of
            // the method, so every path that reaches the end restores it.
            this.m_rd.EnableAntiAlias(false);

            // Flat shading requires another call.
            if (this.m_view3D.m_bUseFlatShading)
            {
                // Gouraud shading is set only for the duration of the legend; the matching switch
                // back to flat shading is at the end of the method and must stay paired with this
                // one.
                this.m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.ShadeMode,
                                                                                          global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToEngineShadeMode(ShadeMode.Gouraud));
            }

            // Determine if at least one surface series is used.
            List<SurfaceSeries3DBase> listSurfaceSeries = this.m_view3D.GetAll3DSurfaceSeries();
            // True as soon as one surface series exists, even if other series types are present as
            // well; the name says "only" but the test is "any".
            bool bHasOnlySurfaceSeries = listSurfaceSeries.Count > 0;

            // Retrieve all series length, so not null on later code.
            List<SeriesBase3D> listSeries = this.m_view3D.GetAll3DSeries();

            // lb is dereferenced on the next statement, so the null test that follows never guards
            // anything; the early return above is what keeps lb non-null.
            LegendBox3D lb = this.m_view3D.m_legendBox3D;

            // Determine "checkbox" size.
            lb.m_iCheckBoxSize = (int)(lb.m_iLegendBoxCheckBoxSizeBase * rbjaj);

            if (lb != null)
                lb.SetNewParent(this.m_view3D);
            if (listSeries.Count > 0)
            {
                // The frame is drawn before any item, so titles and icons land on top of it. With
                // no series at all, neither the frame nor any item is drawn.
                this.DrawLegendBox(lb,
                    layout.X, layout.Y, layout.Width, layout.Height, layout.Padding,
                    false);

                // iSeriesIndex counts entries in renderableSeries, while iIndex counts entries in
                // titles. The two drift apart by one for every category heading in titles.
                int iSeriesIndex = 0;

                // titles holds category headings (flag true) and series titles (flag false) in
                // drawing order. renderableSeries holds only the series, in the same order, so the
                // nth non-heading title belongs to renderableSeries[n].
                List<TextWithDimensions> titles = new List<TextWithDimensions>();
                List<SeriesBase3D> renderableSeries = new List<SeriesBase3D>();
                // Only point-line series are added to this list; the list is not read anywhere in
                // this method.
                List<Tuple<TextWithDimensions, object>> seriesTitleToSeries = new List<Tuple<TextWithDimensions, object>>();
                // With categorization by series type, each type's heading comes before its series,
                // in the fixed order point-line, bar, waterfall, surface grid, surface mesh.
                if (lb.m_enumCategorization == LegendBox3DCategorization.SeriesType)
                {
                    if (layout.HasPointSeries)
                        titles.Add(new TextWithDimensions(lb.m_categoryText3, RectangleRD.Empty, true));

                    // Every type is collected inside this block, which runs because the view
                    // creates its point-line list with itself; bar, waterfall and surface series
                    // are listed whether or not there are point-line series.
                    if (this.m_view3D.m_listPointLineSeries3D != null)
                    {
                        if (this.m_view3D.m_listPointLineSeries3D != null)
                        {
                            foreach (var series in this.m_view3D.m_listPointLineSeries3D)
                            {
                                if (series.m_bShowInLegendBox)
                                {
                                    titles.Add(new TextWithDimensions(series.m_title.m_strTitleText, RectangleRD.Empty, false));
                                    renderableSeries.Add(series);
                                    seriesTitleToSeries.Add(Tuple.Create(new TextWithDimensions(series.m_title.m_strTitleText, RectangleRD.Empty, false) as TextWithDimensions, series as object));
                                }
                            }
                        }

                        if (layout.HasBarSeries)
                            titles.Add(new TextWithDimensions(lb.m_categoryText2, RectangleRD.Empty, true));

                        if (this.m_view3D.m_listBarSeries3D != null)
                        {
                            foreach (var series in this.m_view3D.m_listBarSeries3D)
                            {
                                if (series.m_bShowInLegendBox)
                                {
                                    titles.Add(new TextWithDimensions(series.m_title.m_strTitleText, RectangleRD.Empty, false));
                                    renderableSeries.Add(series);
                                }
                            }
                        }
                        if (layout.HasWaterfallSeries)
                            titles.Add(new TextWithDimensions(lb.m_categoryText1, RectangleRD.Empty, true));

                        // The waterfall and surface lists are enumerated without a null check,
                        // unlike the point-line and bar lists, so those lists must be non-null
                        // here.
                        foreach (WaterfallSeries3D series in this.m_view3D.m_listWaterfallSeries3D)
                        {
                            if (series.m_bShowInLegendBox)
                            {
                                titles.Add(new TextWithDimensions(series.m_title.m_strTitleText, RectangleRD.Empty, false));
                                renderableSeries.Add(series);
                            }
                        }
                        if (layout.HasSurfaceSeries)
                            titles.Add(new TextWithDimensions(lb.m_categoryText4, RectangleRD.Empty, true));

                        foreach (var series in this.m_view3D.m_listSurfaceGridSeries3D)
                        {
                            if (series.m_bShowInLegendBox)
                            {
                                titles.Add(new TextWithDimensions(series.m_title.m_strTitleText, RectangleRD.Empty, false));
                                renderableSeries.Add(series);
                            }
                        }
                        if (layout.HasMeshModels)
                            titles.Add(new TextWithDimensions(lb.m_categoryText5, RectangleRD.Empty, true));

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
                    // Without categorization, series follow the order GetAll3DSeries returns, and
                    // no headings are added.
                    foreach (var series in listSeries)
                    {
                        if (series.m_bShowInLegendBox)
                        {
                            titles.Add(new TextWithDimensions(series.GetDescriptionText(), RectangleRD.Empty, false));
                            renderableSeries.Add(series);
                        }
                    }
                }
                // Every text is collected here and drawn in one batch after layout, so all item
                // titles share one clip rectangle.
                List<BatchTextDrawItem> seriesTitleTexts = new List<BatchTextDrawItem>();
                int iIndex = 0;
                // Horizontal.
                if (lb.m_layout == LegendBoxLayout.Horizontal || lb.m_layout == LegendBoxLayout.HorizontalRowSpan)
                {
                    // Scroll horizontal.
                    int iScrollOffsetX = lb.m_horizontalScrollBar != null ? (int)lb.m_horizontalScrollBar.Value : 0;

                    // Scroll vertical.
                    int iScrollOffsetY = lb.m_verticalScrollBar != null ? (int)lb.m_verticalScrollBar.Value : -2;

                    // Horizontal layout fills row by row: the column index advances first.
                    // Example: with 3 columns, entries 0-2 go in row 0 and entry 3 starts row 1.
                    for (int iRow = 0; iRow < layout.RowCount; iRow++)
                    {
                        for (int iColumn = 0; iColumn < layout.ColumnCount; iColumn++)
                        {
                            // Each break leaves only the inner loop, so the outer loop keeps
                            // running and re-hits the same break on every later row; no entries
                            // are skipped.
                            if (iIndex >= titles.Count) // Wuh, this should not happen.
                                break;
                            // Layout stops once every series has been placed. A heading that comes
                            // after the last series, such as a category with no visible series, is
                            // never drawn.
                            if (iSeriesIndex >= renderableSeries.Count)
                                break;
                            bool bDrawSeries;
                            // A heading occupies a grid cell just like a series. AddCategoryText
                            // decides through bDrawSeries whether the series cursor moves on.
                            if (titles[iIndex].m_bCategoryTitle == true) // Categories.
                            {
                                this.AddLegendEntryLabel(lb,
                                    layout.X, layout.Y, iColumn, iRow, layout.ColumnWidth, layout.RowHeight, iScrollOffsetX, iScrollOffsetY,
                                    layout.Padding, layout.CategoryFont, lb.m_colorCategory, titles, iIndex,
                                    out bDrawSeries,
                                    seriesTitleTexts);
                            }
                            else // Series.
                            {
                                bDrawSeries = true;

                                // The current title and this series are matched by their shared
                                // position in titles and renderableSeries, so the two lists must
                                // stay aligned.
                                object series = renderableSeries[iSeriesIndex];

                                ColorRD colorSeriesTitle = lb.m_colorSeriesTitle;
                                // If there's series title specific color, use that.
                                if (lb.m_bUseSeriesTitlesColors
                                    && series is SeriesBase3D)
                                {
                                    colorSeriesTitle = (series as SeriesBase3D).GetDefaultColor();
                                }
                                // The offsets come out through out parameters, and the shared
                                // title start offset in the specs struct is carried forward by ref
                                // from one item to the next.
                                CalculateLegendEntryLayout(lb,
               layout.X, layout.Y, layout.Padding,
               iScrollOffsetX, iScrollOffsetY,
               iRow, iColumn,
               layout.RowHeight, layout.ColumnWidth, layout.TextHeight,
               layout.HasPolygons,
               bHasOnlySurfaceSeries,
               out int iItemSX, out int iItemSY, out int iItemTitleSX, out int iItemTitleSY, out int iItemCBSY, out int iItemCBSizeX, out int iItemIconSX, out int iItemIconSY,
                                    ref layout.Origin);
                                // Point-line and bar series get a checkbox, icon and title. Every
                                // other series is treated as a surface and gets a colour scale.
                                if (renderableSeries[iSeriesIndex] is PointLineSeries3D
                                    || renderableSeries[iSeriesIndex] is BarSeries3D)
                                {
                                    DrawLegendBoxItem(lb,
                                        series,
                                        titles[iIndex].m_strText,
                                        colorSeriesTitle,
                                        layout.TitleFont,
                                        iItemTitleSX,
                                        iItemTitleSY,
                                        lb.m_iCheckBoxSize,
                                        iItemCBSY,
                                        iItemCBSizeX,
                                        layout.OffsetX,
                                        layout.OffsetY,
                                        iItemSX,
                                        iItemSY,
                                        lb.m_bShowCheckboxes,
                                        ref seriesTitleTexts);
                                }
                                else
                                {
                                    // Determine units, if any.
                                    SurfaceSeries3DBase seriesSurfaceBase = (series as SurfaceSeries3DBase);

                                    // This cast assumes every series that is not point-line or bar
                                    // is a SurfaceSeries3DBase with a y axis. A waterfall series
                                    // reaching here relies on that as well.
                                    if (seriesSurfaceBase.m_axisY.m_units != null)
                                        DrawLegendBoxFilledItemHorizontal(iItemIconSX, iItemIconSY,
                                            iItemTitleSX, iItemTitleSY,
                                            seriesSurfaceBase, layout.TitleFont, seriesSurfaceBase.m_bVisible, seriesSurfaceBase.m_bShowInLegendBox, seriesSurfaceBase.m_dContourLineWidth,
                                            seriesSurfaceBase.rbnnx, seriesSurfaceBase.m_fillStyle,
                                            seriesSurfaceBase.m_title, seriesSurfaceBase.m_palette,
                                            seriesSurfaceBase.m_axisY.m_units.m_strTitleText,
                                            4, layout.TextWidth,
                                            ref layout.Origin,
                                            ref layout.ContentOrigin,
                                            ref layout.ItemOrigin,
                                            titles,
                                            seriesTitleTexts,
                                            lb);
                                    else
                                        DrawLegendBoxFilledItemHorizontal(iItemIconSX, iItemIconSY,
                                                iItemTitleSX, iItemTitleSY,
                                                seriesSurfaceBase, layout.TitleFont, seriesSurfaceBase.m_bVisible, seriesSurfaceBase.m_bShowInLegendBox, seriesSurfaceBase.m_dContourLineWidth,
                                                seriesSurfaceBase.rbnnx, seriesSurfaceBase.m_fillStyle,
                                                seriesSurfaceBase.m_title, seriesSurfaceBase.m_palette, null,
                                                4, layout.TextWidth, ref layout.Origin, ref layout.ContentOrigin, ref layout.ItemOrigin,
                                                titles,
                                                seriesTitleTexts,
                                                lb);
                                }
                            }

                            // The series cursor advances only when a series was drawn or the
                            // heading allowed it; iIndex always advances, one cell per title
                            // entry.
                            if (bDrawSeries == true)
                                iSeriesIndex++;
                            iIndex++;
                        }
                    }

                    // Titles are clipped to the legend client area, so items scrolled out of view
                    // are cut off at its edge. The caller's clip rectangle is restored right
                    // after.
                    RectangleRD rectItemsClip = GetLegendContentRectangle(lb, false);
                    if (rectItemsClip.Height > 0 && rectItemsClip.Width > 0)
                    {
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

                    // Vertical layout fills column by column: the row index advances first, the
                    // opposite of the horizontal loop.
                    for (int iColumn = 0; iColumn < layout.ColumnCount; iColumn++)
                    {
                        for (int iRow = 0; iRow < layout.RowCount; iRow++)
                        {
                            if (iIndex >= titles.Count) // Wuh, this should not happen.
                                break;
                            if (iSeriesIndex >= renderableSeries.Count)
                                break;
                            bool bDrawSeries;
                            if (titles[iIndex].m_bCategoryTitle == true) // Categories.
                            {
                                this.AddLegendEntryLabel(lb,
                                    layout.X, layout.Y, iColumn, iRow, layout.ColumnWidth, layout.RowHeight, iScrollOffsetX, iScrollOffsetY,
                                    layout.Padding, layout.CategoryFont, lb.m_colorCategory, titles, iIndex,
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
                                    // Unlike the horizontal branch, there is no type check here;
                                    // the element type of renderableSeries is enough.
                                    colorSeriesTitle = renderableSeries[iSeriesIndex].GetDefaultColor();
                                }

                                // This call takes the surface flag from the specs struct, not the
                                // local bHasOnlySurfaceSeries computed above, so the two sources
                                // must agree.
                                CalculateLegendItemLayout(lb,
               layout.X, layout.Y, layout.Padding,
               iScrollOffsetX, iScrollOffsetY,
               iRow, iColumn,
               layout.RowHeight, layout.ColumnWidth, layout.TextHeight,
               layout.HasPolygons, layout.rbkyi,
               out int iItemSX, out int iItemSY, out int iItemTitleSX, out int iItemTitleSY, out int iItemCBSY, out int iItemCBSizeX, out int iItemIconSX, out int iItemIconSY,
                                    ref layout.Origin);
                                if (renderableSeries[iSeriesIndex] is PointLineSeries3D
                                    || renderableSeries[iSeriesIndex] is BarSeries3D)
                                {
                                    DrawLegendBoxItem(lb,
                                        renderableSeries[iSeriesIndex],
                                        titles[iIndex].m_strText,
                                        colorSeriesTitle,
                                        layout.TitleFont,
                                        iItemTitleSX,
                                        iItemTitleSY,
                                        lb.m_iCheckBoxSize,
                                        iItemCBSY,
                                        iItemCBSizeX,
                                        layout.OffsetX,
                                        layout.OffsetY,
                                        iItemSX,
                                        iItemSY,
                                        lb.m_bShowCheckboxes,
                                        ref seriesTitleTexts);
                                }
                                else if (renderableSeries[iSeriesIndex].m_axisY != null)
                                {
                                    // Determine units, if any.
                                    SurfaceSeries3DBase seriesSurfaceBase = (renderableSeries[iSeriesIndex] as SurfaceSeries3DBase);
                                    // A missing unit title is passed as null, which the drawing
                                    // call must accept. A surface series without a y axis draws
                                    // nothing, yet still takes its cell.
                                    DrawLegendBoxFilledItemVertical(iItemIconSX, iItemIconSY,
                                        seriesSurfaceBase, layout.TitleFont,
                                        layout.TitleHeight, seriesSurfaceBase.m_axisY.m_bReversed,
                                        iItemTitleSX, iItemTitleSY,
                                        seriesSurfaceBase.m_bVisible, seriesSurfaceBase.m_bShowInLegendBox, seriesSurfaceBase.m_dContourLineWidth,
                                        seriesSurfaceBase.rbnnx, seriesSurfaceBase.m_fillStyle,
                                        seriesSurfaceBase.m_title, seriesSurfaceBase.m_palette,
                                        seriesSurfaceBase.m_axisY.m_units != null ? seriesSurfaceBase.m_axisY.m_units.m_strTitleText : null,
                                        4, layout.TextWidth, ref layout.Origin,
                                        ref layout.ContentOrigin,
                                        ref layout.ItemOrigin, titles, seriesTitleTexts, lb);
                                }
                            }

                            if (bDrawSeries == true)
                                iSeriesIndex++;
                            iIndex++;
                        }
                    }

                    RectangleRD rectItemsClip = GetLegendContentRectangle(lb, false);
                    if (rectItemsClip.Height > 0 && rectItemsClip.Width > 0)
                    {
                        RectangleRD rdClip = this.m_rd.GetClipRect();
                        this.m_rd.SetClipRect(rectItemsClip);
                        this.m_rd.DrawRotatedStringBatch(seriesTitleTexts, false);
                        this.m_rd.SetClipRect(rdClip);
                    }
                }
            }

            if (this.m_view3D.m_bUseFlatShading)
            {
                this.m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.ShadeMode,
                                                                                          global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToEngineShadeMode(ShadeMode.Flat));
            }

            // The clip is cleared rather than restored to what the caller had, so callers must not
            // rely on their clip rectangle after this method.
            this.m_rd.SetClipRect(RectangleRD.Empty);
            this.m_rd.EnableAntiAlias(true);
        }

        /// <summary>
        /// Grows the running maxima by the size of one series item. Callers pass the same ref
        /// totals for every series, so each value only increases, except itemHeightMax, which the
        /// non-scale branches overwrite.
        /// </summary>
    }
}

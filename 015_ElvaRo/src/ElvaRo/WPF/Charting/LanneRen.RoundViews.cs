/*
 * Renders the round and polar chart parts drawn by the chart control: the polar legend box, the
 * zoom rectangles, the circular graph background fill and the text items for round axis titles.
 * The legend builds two parallel lists. One holds entry texts, where category headings are
 * flagged. The other holds only the objects behind non-heading entries. A row-major or
 * column-major walk over the layout grid then consumes both lists through separate indices,
 * collects text into a batch and draws it clipped to the legend content area. The graph fill uses
 * a circular stencil only when the rectangle tested against the circle is not wholly covered by
 * it, and axis title text is positioned along the radius, rotated and kept upright.
 */
namespace ElvaRo.WPF.Charting
{
    using global::ElvaRo.RenderingDefinitions;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public sealed partial class LightningChart : global::System.Windows.Controls.ContentControl, global::System.Windows.IWeakEventListener, global::ElvaRo.WPF.Charting.IChartNode, global::ElvaRo.WPF.Charting.IChartNodeInt, global::System.IDisposable
    {
        /// <summary>
        /// Draws the polar legend box frame and its entries at the position and grid sizes given in
        /// layoutInfo. The entry order depends on m_enumCategorization, and the walk order of the
        /// grid depends on m_layout.
        /// </summary>
        private void RenderLegendBoxPolar(global::LegendBoxPolarLayout layoutInfo)
        {
            // Nothing is drawn and the clip rect is left untouched when there is no renderer or
            // the legend box is missing or hidden.
            if (this.m_rd == null || (object)this.m_viewPolar.m_legendBox == null || !this.m_viewPolar.m_legendBox.m_bVisible)
            {
                return;
            }
            // Anti-aliasing is turned off for everything drawn below and is not turned back on in
            // this method.
            this.m_rd.EnableAntiAlias(false);
            ElvaRo.WPF.Charting.Views.ViewPolar.LegendBoxPolar polar = this.m_viewPolar.m_legendBox as ElvaRo.WPF.Charting.Views.ViewPolar.LegendBoxPolar;
            // The checkbox size is the base size scaled by rbjaj and truncated, so a base of 12
            // and a factor of 1.5 give 18.
            polar.m_iLegendBoxCheckBoxSize = (int)(polar.m_iLegendBoxCheckBoxSizeBase * this.rbjaj);
            if (polar != null)
            {
                polar.SetNewParent(this.m_viewPolar);
            }
            // This 5-pixel margin is shared by the box frame and every entry layout calculation,
            // so changing it moves frame and contents together.
            int margin = 5;
            List<ElvaRo.WPF.Charting.Views.ViewRound.RoundItemBase> source = this.m_viewPolar.GetRoundItems();
            // The frame is drawn before the emptiness check below, so an empty legend still shows
            // its box.
            this.DrawLegendBox(polar, layoutInfo.X, layoutInfo.Y, layoutInfo.Width, layoutInfo.Height, margin, false);
            // Entries are built only when there is at least one round item or sector; otherwise
            // control falls through to the final clip reset.
            if ((source.Count > 0) || ((this.m_viewPolar.m_listSectors != null) && (this.m_viewPolar.m_listSectors.Count > 0)))
            {
                // The texts in entries and the objects in entryObjects stay aligned only because
                // headings add to entries alone. For example, [area heading, A1, A2, point
                // heading, P1] pairs with [A1, A2, P1], so entry 4 uses object 2.
                List<global::ElvaRo.RenderingDefinitions.TextWithDimensions> entries = new List<global::ElvaRo.RenderingDefinitions.TextWithDimensions>();
                List<object> entryObjects = new List<object>();
                // SeriesType groups entries as area series, point/line series, sectors and
                // intensity grids. Within each group only entries shown in the legend appear,
                // sorted by m_iLegendBoxOrderIndex.
                if (polar.m_enumCategorization == PolarLegendBoxCategorization.SeriesType)
                {
                    // A heading depends on the layoutInfo flag, not on whether any series of that
                    // group passes the filter.
                    if (layoutInfo.HasAreaSeries)
                    {
                        entries.Add(new global::ElvaRo.RenderingDefinitions.TextWithDimensions(polar.rbmiq, RectangleRD.Empty, true));
                    }
                    foreach (ElvaRo.WPF.Charting.SeriesPolar.AreaSeriesPolar item in this.m_viewPolar.m_listAreaSeriesPolar.Where(s => s.m_bShowInLegendBox).OrderBy(s => s.m_iLegendBoxOrderIndex))
                    {
                        entries.Add(new global::ElvaRo.RenderingDefinitions.TextWithDimensions(item.m_title.m_strTitleText, RectangleRD.Empty, false));
                        entryObjects.Add(item);
                    }
                    if (layoutInfo.HasPointSeries)
                    {
                        entries.Add(new global::ElvaRo.RenderingDefinitions.TextWithDimensions(polar.rbmir, RectangleRD.Empty, true));
                    }
                    foreach (ElvaRo.WPF.Charting.SeriesPolar.PointLineSeriesPolar lineSeries in this.m_viewPolar.m_listPolarLineSeries.Where(s => s.m_bShowInLegendBox).OrderBy(s => s.m_iLegendBoxOrderIndex))
                    {
                        entries.Add(new global::ElvaRo.RenderingDefinitions.TextWithDimensions(lineSeries.m_title.m_strTitleText, RectangleRD.Empty, false));
                        entryObjects.Add(lineSeries);
                    }
                    if (layoutInfo.HasSectors)
                    {
                        entries.Add(new global::ElvaRo.RenderingDefinitions.TextWithDimensions(polar.rbmis, RectangleRD.Empty, true));
                    }
                    if (this.m_viewPolar.m_listSectors != null)
                    {
                        foreach (ElvaRo.WPF.Charting.SeriesPolar.Sector sector in this.m_viewPolar.m_listSectors.Where(s => s.m_bShowInLegendBox).OrderBy(s => s.m_iLegendBoxOrderIndex))
                        {
                            entries.Add(new global::ElvaRo.RenderingDefinitions.TextWithDimensions(sector.m_title.m_strTitleText, RectangleRD.Empty, false));
                            entryObjects.Add(sector);
                        }
                    }
                    if (layoutInfo.HasMarkers)
                    {
                        entries.Add(new global::ElvaRo.RenderingDefinitions.TextWithDimensions(polar.rbmit, RectangleRD.Empty, true));
                    }
                    if (this.m_viewPolar.m_listIntensityGridSeries != null)
                    {
                        foreach (ElvaRo.WPF.Charting.SeriesPolar.IntensityGridSeriesPolar gridSeries in this.m_viewPolar.m_listIntensityGridSeries.Where(s => s.m_bShowInLegendBox).OrderBy(s => s.m_iLegendBoxOrderIndex))
                        {
                            entries.Add(new global::ElvaRo.RenderingDefinitions.TextWithDimensions(gridSeries.m_title.m_strTitleText, RectangleRD.Empty, false));
                            entryObjects.Add(gridSeries);
                        }
                    }
                }
                else if (polar.m_enumCategorization == PolarLegendBoxCategorization.Axes)
                {
                    foreach (ElvaRo.WPF.Charting.Axes.AxisPolar axis in this.m_viewPolar.m_listAxesPolar)
                    {
                        entries.Add(new global::ElvaRo.RenderingDefinitions.TextWithDimensions(axis.m_title.m_strTitleText, RectangleRD.Empty, true));
                        foreach (ElvaRo.WPF.Charting.Views.ViewRound.RoundItemBase axisItem in this.m_viewPolar.GetSeriesOfAxis(axis).Where(s => s.m_bShowInLegendBox).OrderBy(s => s.m_iLegendBoxOrderIndex))
                        {
                            entries.Add(new global::ElvaRo.RenderingDefinitions.TextWithDimensions(axisItem.m_title.m_strTitleText, RectangleRD.Empty, false));
                            entryObjects.Add(axisItem);
                        }
                        if (this.m_viewPolar.m_listSectors != null)
                        {
                            foreach (ElvaRo.WPF.Charting.SeriesPolar.Sector axisSector in this.m_viewPolar.m_listSectors.Where(s => s.m_bShowInLegendBox).OrderBy(s => s.m_iLegendBoxOrderIndex))
                            {
                                entries.Add(new global::ElvaRo.RenderingDefinitions.TextWithDimensions(axisSector.m_title.m_strTitleText, RectangleRD.Empty, false));
                                entryObjects.Add(axisSector);
                            }
                        }
                    }
                }
                else
                {
                    // Any other categorization adds no headings and merges round items and sectors
                    // into one list.
                    IEnumerable<(int, string, object)> roundEntries = from s in source
                                                                      where s.m_bShowInLegendBox
                                                                      select (s.m_iLegendBoxOrderIndex, s.m_title.m_strTitleText, (object)s);
                    IEnumerable<(int, string, object)> sectorEntries = (this.m_viewPolar != null) && (this.m_viewPolar.m_listSectors != null) ? (from s in this.m_viewPolar.m_listSectors
                                                                                                                                               where s.m_bShowInLegendBox
                                                                                                                                               select (s.m_iLegendBoxOrderIndex, s.m_title.m_strTitleText, (object)s)) : Enumerable.Empty<(int, string, object)>();
                    // OrderBy is a stable sort, so ties in the order index keep round items ahead
                    // of sectors. A sector with index 1 still precedes a round item with index 2.
                    foreach ((int, string, object) entry in roundEntries.Concat(sectorEntries).OrderBy(t => t.Item1).ToList())
                    {
                        entries.Add(new global::ElvaRo.RenderingDefinitions.TextWithDimensions(entry.Item2, RectangleRD.Empty, false));
                        entryObjects.Add(entry.Item3);
                    }
                }
                // itemIndex indexes entryObjects and entryIndex indexes entries; they diverge by
                // one at every heading.
                int itemIndex = 0;
                int entryIndex = 0;
                // GDI-based output, used for metafile export or when triggered, gets small pixel
                // nudges to text and marker positions below.
                bool gdiRender = this.m_renderEMFOrSVGUsesMetafile || this.m_bTriggerGDIRender;
                // Horizontal and HorizontalRowSpan fill left to right then top to bottom; the inner
                // break ends only the current row, so remaining rows are visited but add nothing
                // once entries run out.
                if ((polar.m_layout == LegendBoxLayout.Horizontal) || (polar.m_layout == LegendBoxLayout.HorizontalRowSpan))
                {
                    // Scroll offsets are truncated to whole pixels and are 0 when the legend has
                    // no scroll bar.
                    int scrollX = (polar.m_horizontalScrollBar != null) ? ((int)polar.m_horizontalScrollBar.Value) : 0;
                    int scrollY = (polar.m_verticalScrollBar != null) ? ((int)polar.m_verticalScrollBar.Value) : 0;
                    List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> texts = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
                    for (int row = 0; row < layoutInfo.RowCount; row++)
                    {
                        for (int column = 0; column < layoutInfo.ColumnCount; column++)
                        {
                            if (entryIndex >= entries.Count)
                            {
                                break;
                            }
                            bool advanceItem;
                            // The heading helper reports through advanceItem whether the object
                            // index should move on.
                            if (entries[entryIndex].m_bCategoryTitle)
                            {
                                this.AddLegendEntryLabel(polar, layoutInfo.X, layoutInfo.Y, column, row, layoutInfo.ColumnWidth, layoutInfo.ItemHeight, scrollX, scrollY, margin, layoutInfo.CategoryFont, polar.m_colorCategory, entries, entryIndex, out advanceItem, texts);
                            }
                            else
                            {
                                bool usePalette;
                                advanceItem = true;
                                ColorRD color = polar.m_colorSeriesTitle;
                                // This lookup is valid only while the alignment of entries and
                                // entryObjects described above holds.
                                object item = entryObjects[itemIndex];
                                ElvaRo.WPF.Charting.Views.ViewRound.RoundItemBase roundItem = item as ElvaRo.WPF.Charting.Views.ViewRound.RoundItemBase;
                                // With series title colors on, round items and sectors use their
                                // own title color. Any other object keeps m_colorSeriesTitle.
                                if (polar.m_bUseSeriesTitlesColors)
                                {
                                    if (roundItem != null)
                                    {
                                        color = roundItem.m_title.m_color;
                                    }
                                    else
                                    {
                                        ElvaRo.WPF.Charting.SeriesPolar.Sector sector = item as ElvaRo.WPF.Charting.SeriesPolar.Sector;
                                        if (sector != null)
                                        {
                                            color = sector.m_title.m_color;
                                        }
                                    }
                                }
                                usePalette = false;
                                ElvaRo.WPF.Charting.SeriesPolar.PointLineSeriesPolar lineSeries = item as ElvaRo.WPF.Charting.SeriesPolar.PointLineSeriesPolar;
                                if (lineSeries != null)
                                {
                                    // A line series shows a palette only when its color style is
                                    // not LineStyle and its palette's rblhg collection has at
                                    // least one element.
                                    usePalette = ((lineSeries.m_ColorStyle != PolarColorStyle.LineStyle) && ((lineSeries.m_palette != null) && (0 < lineSeries.m_palette.rblhg.Count)));
                                }
                                else
                                {
                                    // Apart from line series, only intensity grid series with a
                                    // non-empty palette get a palette entry.
                                    usePalette = (item is ElvaRo.WPF.Charting.SeriesPolar.IntensityGridSeriesPolar) && ((roundItem != null) && ((roundItem.m_palette != null) && (0 < roundItem.m_palette.rblhg.Count)));
                                }
                                // The horizontal walk uses CalculateLegendEntryLayout with false
                                // for the last flag. It returns text, marker, checkbox and palette
                                // positions and updates layoutInfo.Origin by reference.
                                CalculateLegendEntryLayout(polar, layoutInfo.X, layoutInfo.Y, margin, scrollX, scrollY, row, column, layoutInfo.ItemHeight, layoutInfo.ColumnWidth, layoutInfo.TextHeight, layoutInfo.HasAxes, false, out int textX, out int textY, out int markerX, out int markerY, out int checkBoxX, out int checkBoxY, out int paletteX, out int paletteY, ref layoutInfo.Origin);
                                if (gdiRender)
                                {
                                    // Under GDI rendering, text in horizontal layouts moves down 2
                                    // pixels.
                                    textY += 2;
                                }
                                if (usePalette)
                                {
                                    // Palette entries draw a compact palette swatch in place of
                                    // the marker and append their text to the shared batch.
                                    this.AddSurfaceTitleCompact(paletteX, paletteY, markerX, markerY, roundItem, layoutInfo.TitleFont, roundItem.m_bVisible, roundItem.m_bShowInLegendBox, 0.0, ColorRD.Transparent, SurfaceFillStyle.PalettedByValue, roundItem.m_title, roundItem.m_palette, roundItem.m_strUnitsText, 4, layoutInfo.TextWidth, ref layoutInfo.Origin, ref layoutInfo.ContentOrigin, ref layoutInfo.ItemOrigin, entries, texts, polar, true);
                                }
                                else
                                {
                                    // Plain entries draw marker and checkbox at the computed
                                    // positions and queue their title into texts.
                                    this.DrawLegendBoxItem(this.m_viewPolar.m_legendBox, entryObjects[itemIndex], entries[entryIndex].m_strText, color, layoutInfo.TitleFont, markerX, markerY, polar.m_iLegendBoxCheckBoxSize, checkBoxX, checkBoxY, polar.m_iIconWidth, polar.m_iIconHeight, textX, textY, polar.m_bShowCheckboxes, ref texts);
                                }
                            }
                            // Series entries always advance the object index; headings advance it
                            // only when the helper says so.
                            if (advanceItem)
                            {
                                itemIndex++;
                            }
                            entryIndex++;
                        }
                    }
                    // All queued text is drawn in one batch clipped to the legend content
                    // rectangle, so scrolled entries do not spill outside the box.
                    RectangleRD legendArea = GetLegendContentRectangle(polar, false);
                    // With a zero-width or zero-height content area, no text is drawn at all.
                    if ((legendArea.Height > 0f) && (legendArea.Width > 0f))
                    {
                        // The caller's clip is saved and restored around the batch draw.
                        RectangleRD previousClip = this.m_rd.GetClipRect();
                        this.m_rd.SetClipRect(legendArea);
                        this.m_rd.DrawRotatedStringBatch(texts, false);
                        this.m_rd.SetClipRect(previousClip);
                    }
                }
                else if (polar.m_layout == LegendBoxLayout.Vertical || polar.m_layout == LegendBoxLayout.VerticalColumnSpan)
                {
                    int scrollX = (polar.m_horizontalScrollBar != null) ? ((int)polar.m_horizontalScrollBar.Value) : 0;
                    int scrollY = (polar.m_verticalScrollBar != null) ? ((int)polar.m_verticalScrollBar.Value) : 0;
                    List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> texts = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
                    // The vertical layouts walk column by column, so entries fill each column top
                    // to bottom. Here the break ends only the current column.
                    for (int column = 0; column < layoutInfo.ColumnCount; column++)
                    {
                        for (int row = 0; row < layoutInfo.RowCount; row++)
                        {
                            if (entryIndex >= entries.Count)
                            {
                                break;
                            }

                            bool advanceItem = false;
                            if (entries[entryIndex].m_bCategoryTitle)
                            {
                                this.AddLegendEntryLabel(polar, layoutInfo.X, layoutInfo.Y, column, row, layoutInfo.ColumnWidth, layoutInfo.ItemHeight, scrollX, scrollY, margin, layoutInfo.CategoryFont, polar.m_colorCategory, entries, entryIndex, out advanceItem, texts);
                            }
                            else
                            {
                                bool usePalette;
                                advanceItem = true;
                                ColorRD color = polar.m_colorSeriesTitle;
                                object item = entryObjects[itemIndex];
                                ElvaRo.WPF.Charting.Views.ViewRound.RoundItemBase roundItem = item as ElvaRo.WPF.Charting.Views.ViewRound.RoundItemBase;
                                if (polar.m_bUseSeriesTitlesColors)
                                {
                                    if (roundItem != null)
                                    {
                                        color = roundItem.m_title.m_color;
                                    }
                                    else
                                    {
                                        ElvaRo.WPF.Charting.SeriesPolar.Sector sector = item as ElvaRo.WPF.Charting.SeriesPolar.Sector;
                                        if (sector != null)
                                        {
                                            color = sector.m_title.m_color;
                                        }
                                    }
                                }
                                usePalette = false;
                                ElvaRo.WPF.Charting.SeriesPolar.PointLineSeriesPolar lineSeries = item as ElvaRo.WPF.Charting.SeriesPolar.PointLineSeriesPolar;
                                if (lineSeries != null)
                                {
                                    usePalette = ((lineSeries.m_ColorStyle != PolarColorStyle.LineStyle) && ((lineSeries.m_palette != null) && (0 < lineSeries.m_palette.rblhg.Count)));
                                }
                                else
                                {
                                    usePalette = (item is ElvaRo.WPF.Charting.SeriesPolar.IntensityGridSeriesPolar) && ((roundItem != null) && ((roundItem.m_palette != null) && (0 < roundItem.m_palette.rblhg.Count)));
                                }
                                // The vertical walk uses CalculateLegendItemLayout, which also
                                // takes the ShowSeriesTitles flag.
                                CalculateLegendItemLayout(polar, layoutInfo.X, layoutInfo.Y, margin, scrollX, scrollY, row, column, layoutInfo.ItemHeight, layoutInfo.ColumnWidth, layoutInfo.TextHeight, layoutInfo.HasAxes, layoutInfo.ShowSeriesTitles, out int textX, out int textY, out int markerX, out int markerY, out int checkBoxX, out int checkBoxY, out int paletteX, out int paletteY, ref layoutInfo.Origin);
                                if (gdiRender)
                                {
                                    // GDI rendering in vertical layouts moves checkbox and marker
                                    // up 1 pixel and text down 1 pixel.
                                    checkBoxY--;
                                    markerY--;
                                    textY++;
                                }
                                if (usePalette)
                                {
                                    // Palette entries in vertical layouts use the vertical
                                    // filled-item drawing with the layout's icon width.
                                    this.DrawLegendBoxFilledItemVertical(paletteX, paletteY, roundItem, layoutInfo.TitleFont, layoutInfo.IconWidth, false, markerX, markerY, roundItem.m_bVisible, roundItem.m_bShowInLegendBox, 0.0, ColorRD.Transparent, SurfaceFillStyle.PalettedByValue, roundItem.m_title, roundItem.m_palette, roundItem.m_strUnitsText, 4, layoutInfo.TextWidth, ref layoutInfo.Origin, ref layoutInfo.ContentOrigin, ref layoutInfo.ItemOrigin, entries, texts, polar);
                                }
                                else
                                {
                                    this.DrawLegendBoxItem(this.m_viewPolar.m_legendBox, entryObjects[itemIndex], entries[entryIndex].m_strText, color, layoutInfo.TitleFont, markerX, markerY, polar.m_iLegendBoxCheckBoxSize, checkBoxX, checkBoxY, polar.m_iIconWidth, polar.m_iIconHeight, textX, textY, polar.m_bShowCheckboxes, ref texts);
                                }
                            }
                            if (advanceItem)
                            {
                                itemIndex++;
                            }
                            entryIndex++;
                        }
                    }
                    RectangleRD legendArea = GetLegendContentRectangle(polar, false);
                    if ((legendArea.Height > 0f) && (legendArea.Width > 0f))
                    {
                        RectangleRD previousClip = this.m_rd.GetClipRect();
                        this.m_rd.SetClipRect(legendArea);
                        this.m_rd.DrawRotatedStringBatch(texts, false);
                        this.m_rd.SetClipRect(previousClip);
                    }
                }
            }
            // The clip is cleared on every path past the first check, including when there were no
            // entries.
            this.m_rd.SetClipRect(RectangleRD.Empty);
        }
        /// <summary>
        /// Draws the zoom rectangle, and the zoom-out rectangle unless right-to-left dragging is
        /// set to always zoom out; both only while the view is in the RectangleZooming state.
        /// </summary>
        private void RenderZoomRectanglesRound(ElvaRo.WPF.Charting.Views.ViewRound.ViewRoundBase view)
        {
            // The zoom-out rectangle is drawn whenever the right-to-left action is anything other
            // than Off and its rectangle is non-empty.
            if (view.ZoomPanStateInternal == ElvaRo.WPF.Charting.Views.View2D.ZoomPanState.RectangleZooming)
            {
                ElvaRo.WPF.Charting.Views.ViewRound.ZoomPanOptionsRound zoomOptions = view.GetZoomPanOptions();
                // An empty zoom rectangle skips both the fill and the outline.
                if (view.m_rectZoom != RectangleRD.Empty)
                {
                    if (zoomOptions.m_zoomRectFill.m_enumStyle != RectFillStyle.None)
                    {
                        this.FillShape(view.m_rectZoom, zoomOptions.m_zoomRectFill, false, RectangleRD.Empty);
                    }
                    // The outline comes from prepared draw data, drawn over the optional fill.
                    this.m_rd.DrawWithDrawData(view.m_ddZoomRect);
                }
                if ((zoomOptions.m_rightToLeftZoomAction != RightToLeftZoomActionRound.Off) && (view.m_rectZoomOut != RectangleRD.Empty))
                {
                    if (zoomOptions.m_zoomOutRectFill.m_enumStyle != RectFillStyle.None)
                    {
                        this.FillShape(view.m_rectZoomOut, zoomOptions.m_zoomOutRectFill, false, RectangleRD.Empty);
                    }
                    // The zoom-out rectangle draws the m_ddZoomRect outline and then the cross
                    // from m_ddZoomRectCross.
                    this.m_rd.DrawWithDrawData(view.m_ddZoomRect);
                    this.m_rd.DrawWithDrawData(view.m_ddZoomRectCross);
                }
            }
        }
        /// <summary>
        /// Fills the circular graph area of a round view with its fill style, if one is set and not
        /// None.
        /// </summary>
        private void RenderGraphFillRound(ElvaRo.WPF.Charting.Views.ViewRound.ViewRoundBase view)
        {
            if ((view.m_fillGraph != null) && (view.m_fillGraph.m_enumStyle != RectFillStyle.None))
            {
                PointFloat center = view.DrawingCenter.ToChartType();
                float diameter = view.Diameter;
                // clip is set when PointsInsideCircle reports false for the four corners (0,0),
                // (rbixd,0), (rbixd,rbixc) and (0,rbixc) against the drawing circle.
                bool clip = !MathRoutines.PointsInsideCircle(new PointFloat[] { new PointFloat(0.0f, 0.0f), new PointFloat((float)this.rbixd, 0.0f), new PointFloat((float)this.rbixd, (float)this.rbixc), new PointFloat(0.0f, (float)this.rbixc) }.ToRenderingType(), center.ToRenderingType(), diameter / 2f);
                if (clip)
                {
                    // The full-circle shape, from 0 to 2π radians, is paired with DisableStencil
                    // below, so the fill is bounded by the circle only when clip is set.
                    this.RenderCachedShape(new PointFloat(center.X, center.Y).ToRenderingType(), diameter / 2f, 0.0, 6.2831853071795862);
                }
                // The fill rectangle is the circle's bounding square. A center of (200,150) and a
                // diameter of 100 give x 150, y 100 and a size of 100 by 100.
                RectangleRD bounds = new RectangleRD(center.X - (diameter / 2f), center.Y - (diameter / 2f), diameter, diameter);
                this.FillShape(bounds, view.m_fillGraph, false, view.graphArea);
                if (clip)
                {
                    // The stencil is released only on the path that set it up.
                    this.m_rd.DisableStencil();
                }
            }
        }
        /// <summary>
        /// Builds the text item for a round axis title, appends its shadow items and then the item
        /// itself to texts, and returns the item.
        /// </summary>
        private global::ElvaRo.RenderingDefinitions.BatchTextDrawItem CreateRoundAxisTitle(ElvaRo.WPF.Charting.Views.ViewRound.ViewRoundBase view, ElvaRo.WPF.Charting.Axes.AxisRoundBase axis, ElvaRo.WPF.Charting.Titles.RoundAxisTitle title, PointFloat center, double diameter, double angle, double innerRadiusPercent, ref List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> texts)
        {
            global::ElvaRo.RenderingDefinitions.Alignment alignFirst = global::ElvaRo.RenderingDefinitions.Alignment.Center;
            global::ElvaRo.RenderingDefinitions.Alignment alignSecond = global::ElvaRo.RenderingDefinitions.Alignment.Center;
            float x = center.X;
            float y = center.Y;
            int offset = 0;
            int radialOffset = 0;
            // The vertical alignment shifts the title by its distance from the axis before
            // rotation; offset is always 0 here.
            switch (title.m_enumVertAlign)
            {
                case AlignmentVertical.Top:
                    y -= (float)(offset + title.m_iDistanceFromAxis);
                    break;
                case AlignmentVertical.Bottom:
                    y += (float)(offset + title.m_iDistanceFromAxis);
                    break;
                default:
                    break;
            }
            // innerRadiusPercent is a percent of the radius, hence the division by 200. For
            // example, a diameter of 400 at 25 percent gives an inner radius of 50.
            int innerRadius = (int)(((innerRadiusPercent * diameter) / 200.0));
            // Continuing the example, the ring width is 200 - 50 = 150.
            int ringWidth = (int)(diameter / 2.0 - innerRadius);
            // Integer math truncates. A 40 percent offset with 5 extra pixels gives 60 + 5 = 65,
            // so x moves 50 + 65 = 115 right of the center.
            radialOffset = ((title.m_iRadialOffsetPercentage * ringWidth) / 100 + title.m_iRadialOffsetPixels);
            x += innerRadius + radialOffset;
            double angleDeg = angle;
            PointFloat position = new PointFloat(x, y);
            // The point is rotated about the center by angle, which is in radians, as the
            // conversion on the next line shows.
            ElvaRo.WPF.Charting.Axes.AxisRoundBase.RotatePoint(center, ref position, angleDeg);
            angleDeg = MathRoutines.RadiansAsDegrees(angleDeg);
            // On a reversed axis the title's extra angle is subtracted instead of added.
            if (axis.m_bReversed)
            {
                angleDeg -= title.m_dAngle;
            }
            else
            {
                angleDeg += title.m_dAngle;
            }
            // Adding 1800 before the modulo maps any angle above -1800 into the range 0 to 360, so
            // -30 becomes 330.
            angleDeg = ((angleDeg + 1800.0) % 360.0);
            // Angles strictly between 90 and 270 are turned by 180 so the text never reads upside
            // down; 120 becomes 300.
            if (angleDeg > 90.0 && angleDeg < 270.0)
            {
                angleDeg = ((angleDeg + 180.0) % 360.0);
            }
            // The computed position is truncated to whole pixels.
            x = (int)(position.X);
            y = (int)(position.Y);
            PointFloat location = new PointFloat(x, y);
            // A title the user has dragged keeps its stored position, but the rotation computed
            // above still applies.
            if (title.m_bDraggedByUser)
            {
                location = axis.GetTitlePosition(title).ToChartType();
            }
            // Both alignments are Center, so the text is centered on the location. The
            // measured-rectangle field is passed by reference.
            global::ElvaRo.RenderingDefinitions.BatchTextDrawItem text = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(title, title, title.m_strTitleText, location.ToRenderingType(), title.m_font, title.m_color, alignSecond, alignFirst, angleDeg, ref title.m_rectTextMeasured);
            // The highlight color replaces the title color only while the mouse is over this title
            // and highlighting is enabled.
            if (view.mibMouseOn.Item == title && title.m_mouseHighlight != Highlight.None)
            {
                text.m_color = this.rbjwa(title);
            }
            // Shadow items are queued before the main text item.
            texts.AddRange(title.m_shadow.MakeShadowBatchTextDrawItems(text));
            texts.Add(text);
            return text;
        }
    }
}

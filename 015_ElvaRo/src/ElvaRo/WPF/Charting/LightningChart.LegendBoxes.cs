/*
 * Draws one XY legend box and shortens text to fit. The box is positioned and its frame drawn.
 * Entry titles and the objects they describe are then gathered into two parallel lists, according
 * to the categorization mode. Those entries are walked across a grid of rows and columns; each
 * cell gets a category label, an intensity scale or a series item, and its text goes into a batch.
 * The batch is drawn clipped to the content rectangle. The separate truncation helper drops
 * characters and appends ".." until a measured width fits.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Views.ViewXY;

namespace ElvaRo.WPF.Charting
{
    public sealed partial class LightningChart : System.Windows.Controls.ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Render given legend box.
        /// </summary>
        private void DrawLegendBoxXY(int index)
        {
            // The box is fetched by position in the view's legend box list, so index must be a
            // valid position in that list.
            LegendBoxXY legendBoxXY = this.m_viewXY.m_listLegendBoxes[index];
            // The checkbox size is recomputed from its base size before the visibility test, so it
            // is updated even for hidden boxes.
            legendBoxXY.m_iCheckBoxSize = (int)(legendBoxXY.m_iLegendBoxCheckBoxSizeBase * this.rbjaj);
            if (!legendBoxXY.m_bVisible)
            {
                return;
            }

            // Positioning fills m_layoutInfo, which every coordinate below reads; it must run
            // before X and Y are taken.
            this.DoLegendBoxGraphLeftTopRightPositioning(legendBoxXY);
            int x = legendBoxXY.m_layoutInfo.X;
            int y = legendBoxXY.m_layoutInfo.Y;
            // The stored offset is added only while the user has not dragged the box and an offset
            // exists; for example, layout X 100 with offset X 5 gives x 105.
            if (!legendBoxXY.m_bDraggedByUser && legendBoxXY.m_offset != null)
            {
                x += legendBoxXY.m_offset.X;
                y += legendBoxXY.m_offset.Y;
            }

            // Content is inset by border width plus padding; for example, a border of 1 and
            // padding of 4 give an inset of 5.
            int borderOffset = legendBoxXY.m_iBorderWidth + legendBoxXY.m_layoutInfo.Padding;
            // The frame is drawn before the empty check, so a box with no entries still shows its
            // background and border.
            this.DrawLegendBox(legendBoxXY, x, y, legendBoxXY.m_layoutInfo.Width, legendBoxXY.m_layoutInfo.Height, borderOffset, false);
            // Entries are laid out only when the layout has at least one series or at least one
            // item.
            if ((((global::LegendBoxXYLayout)legendBoxXY.m_layoutInfo).Series != null && ((global::LegendBoxXYLayout)legendBoxXY.m_layoutInfo).Series.Count > 0) || (((global::LegendBoxXYLayout)legendBoxXY.m_layoutInfo).Items != null && ((global::LegendBoxXYLayout)legendBoxXY.m_layoutInfo).Items.Count > 0))
            {
                // Stays true unless a non-intensity series shown in this box is found. Only the
                // vertical layout passes it on to the layout calculation.
                bool onlyIntensitySeries = true;
                if (((global::LegendBoxXYLayout)legendBoxXY.m_layoutInfo).Series != null)
                {
                    foreach (SeriesBaseXY series in ((global::LegendBoxXYLayout)legendBoxXY.m_layoutInfo).Series)
                    {
                        if (!(series is IntensitySeriesBase) && series.m_bShowInLegendBox && series.m_iLegendBoxIndex == index)
                        {
                            onlyIntensitySeries = false;
                            break;
                        }
                    }
                }
                List<global::ElvaRo.RenderingDefinitions.TextWithDimensions> titles = new List<global::ElvaRo.RenderingDefinitions.TextWithDimensions>();
                List<object> items = new List<object>();
                // Only serves as the out target of GetXAxisUnitScaleExtension; each call
                // overwrites it.
                string text = "";
                bool advance;
                // Three modes fill titles and items: SeriesType delegates to AddViewXYLegendItems,
                // YAxes groups series under axis titles, and any other value lists all layout
                // series by order index.
                if (legendBoxXY.m_enumCategorization == LegendBoxCategorization.SeriesType)
                {
                    // With SeriesType categorization, AddViewXYLegendItems fills both lists.
                    this.AddViewXYLegendItems((global::LegendBoxXYLayout)legendBoxXY.m_layoutInfo, titles, items, index);
                }
                else if (legendBoxXY.m_enumCategorization == LegendBoxCategorization.YAxes)
                {
                    // Without Y axes, this branch adds only intensity layer entries.
                    if (this.m_viewXY.m_listYAxes != null)
                    {
                        // The view's z-index flag is saved and cleared while series are gathered
                        // per axis, then restored after the loop.
                        bool applyZIndex = this.m_viewXY.m_bApplyZIndex;
                        this.m_viewXY.m_bApplyZIndex = false;
                        int axisIndex = 0;
                        // For each axis, at most one category title is added, followed by that
                        // axis's series in this box. For example, axis 0 holding series A and B
                        // gives titles [axis 0 title, A, B] and items [A, B].
                        foreach (AxisY axisY in this.m_viewXY.m_listYAxes)
                        {
                            // Finds the first shown layout series, by order index, that belongs to
                            // this box and is assigned to the current axis position.
                            foreach (SeriesBaseXY series in from sxy in ((global::LegendBoxXYLayout)legendBoxXY.m_layoutInfo).Series
                                                            where sxy.m_bShowInLegendBox
                                                            orderby sxy.m_iLegendBoxOrderIndex
                                                            select sxy)
                            {
                                if (series.m_iLegendBoxIndex == index && axisIndex == series.m_iAssignYAxisIndex)
                                {
                                    // The true flag marks this as a category title. It has no
                                    // matching entry in items, so the two lists differ in length
                                    // from here on.
                                    titles.Add(new global::ElvaRo.RenderingDefinitions.TextWithDimensions(axisY.m_title.m_strTitleText, ElvaRo.RenderingDefinitions.RectangleRD.Empty, true));
                                    break;
                                }
                            }
                            // The series come from the axis itself, filtered to those shown in
                            // this box and sorted by order index.
                            foreach (SeriesBaseXY series in from sxy in this.m_viewXY.GetSeriesOfAxisY(axisY)
                                                            where sxy.m_bShowInLegendBox && sxy.m_iLegendBoxIndex == index
                                                            orderby sxy.m_iLegendBoxOrderIndex
                                                            select sxy)
                            {
                                // A series is listed only when GetXAxisUnitScaleExtension returns
                                // true; its returned text becomes the entry title.
                                if (series.GetXAxisUnitScaleExtension(out text))
                                {
                                    titles.Add(new global::ElvaRo.RenderingDefinitions.TextWithDimensions(text, ElvaRo.RenderingDefinitions.RectangleRD.Empty, false));
                                    items.Add(series);
                                }
                            }
                            // axisIndex tracks the position in m_listYAxes, which is what
                            // m_iAssignYAxisIndex is compared with.
                            axisIndex++;
                        }
                        this.m_viewXY.m_bApplyZIndex = applyZIndex;
                    }
                    // Intensity layers that show text are appended after all axis entries. Here
                    // they are not filtered by legend box index.
                    foreach (PersistentSeriesRenderingLayerBase layer in this.m_viewXY.m_listPersistentRenderingLayers)
                    {
                        if (layer is PersistentSeriesRenderingIntensityLayer)
                        {
                            PersistentSeriesRenderingIntensityLayer intensityLayer = layer as PersistentSeriesRenderingIntensityLayer;
                            if (intensityLayer.m_bShowTextInLegendBox)
                            {
                                titles.Add(new global::ElvaRo.RenderingDefinitions.TextWithDimensions(intensityLayer.m_titleItem.m_strTitleText, ElvaRo.RenderingDefinitions.RectangleRD.Empty, false));
                                items.Add(layer);
                            }
                        }
                    }
                }
                else
                {
                    // Unlike the YAxes branch, no show flag or box index filter is applied here;
                    // the series are only ordered.
                    foreach (SeriesBaseXY series in from sxy in ((global::LegendBoxXYLayout)legendBoxXY.m_layoutInfo).Series
                                                    orderby sxy.m_iLegendBoxOrderIndex
                                                    select sxy)
                    {
                        if (series.GetXAxisUnitScaleExtension(out text))
                        {
                            titles.Add(new global::ElvaRo.RenderingDefinitions.TextWithDimensions(text, ElvaRo.RenderingDefinitions.RectangleRD.Empty, false));
                            items.Add(series);
                        }
                    }
                    // As in the YAxes branch, intensity layers with text enabled are appended
                    // last, each adding one title and one item.
                    foreach (PersistentSeriesRenderingLayerBase layer in this.m_viewXY.m_listPersistentRenderingLayers)
                    {
                        if (layer is PersistentSeriesRenderingIntensityLayer)
                        {
                            PersistentSeriesRenderingIntensityLayer intensityLayer = layer as PersistentSeriesRenderingIntensityLayer;
                            if (intensityLayer.m_bShowTextInLegendBox)
                            {
                                titles.Add(new global::ElvaRo.RenderingDefinitions.TextWithDimensions(intensityLayer.m_titleItem.m_strTitleText, ElvaRo.RenderingDefinitions.RectangleRD.Empty, false));
                                items.Add(layer);
                            }
                        }
                    }
                }
                // i walks titles and j walks items. A category title moves i but moves j only if
                // the label call reports advance.
                int i = 0;
                int j = 0;
                // This is true when the layout's Items list is non-empty; it combines with the
                // scale's own visibility flag.
                bool hasIntensitySeries = ((global::LegendBoxXYLayout)legendBoxXY.m_layoutInfo).Items != null && ((global::LegendBoxXYLayout)legendBoxXY.m_layoutInfo).Items.Count > 0;
                bool showIntensityScale = hasIntensitySeries && legendBoxXY.m_legendBoxIntensityScale.m_bVisible;
                // Horizontal layouts fill row by row, with columns in the inner loop. The vertical
                // path further down fills column by column.
                if (legendBoxXY.m_layout == LegendBoxLayout.Horizontal || legendBoxXY.m_layout == LegendBoxLayout.HorizontalRowSpan)
                {
                    // Scroll positions are truncated to whole pixels and are 0 when the scrollbar
                    // does not exist.
                    int scrollX = (legendBoxXY.m_horizontalScrollBar != null) ? ((int)legendBoxXY.m_horizontalScrollBar.Value) : 0;
                    int scrollY = (legendBoxXY.m_verticalScrollBar != null) ? ((int)legendBoxXY.m_verticalScrollBar.Value) : 0;
                    // Text for every cell is collected here and drawn in one batch after the grid
                    // pass.
                    List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> drawItems = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
                    for (int k = 0; k < legendBoxXY.m_layoutInfo.RowCount; k++)
                    {
                        for (int l = 0; l < legendBoxXY.m_layoutInfo.ColumnCount; l++)
                        {
                            // The break leaves only the column loop. Each later row hits it again
                            // at once, so no further entries are drawn once either list runs out.
                            if (i >= titles.Count || j >= items.Count)
                            {
                                break;
                            }
                            if (titles[i].m_bCategoryTitle)
                            {
                                // The category label decides through advance whether the items
                                // index moves on.
                                this.AddLegendEntryLabel(legendBoxXY, x, y, l, k, legendBoxXY.m_layoutInfo.ColumnWidth, legendBoxXY.m_layoutInfo.ItemHeight, scrollX, scrollY, borderOffset, legendBoxXY.m_layoutInfo.CategoryFont, legendBoxXY.m_colorCategory, titles, i, out advance, drawItems);
                            }
                            else
                            {
                                // An ordinary entry always consumes one item.
                                advance = true;
                                object obj = items[j];
                                // Series title color is the default. With series title colors on,
                                // a series uses its own legend color and an intensity layer uses
                                // its title item's color.
                                ColorRD colorRD = legendBoxXY.m_colorSeriesTitle;
                                if (legendBoxXY.m_bUseSeriesTitlesColors)
                                {
                                    if (obj is SeriesBaseXY)
                                    {
                                        colorRD = (obj as SeriesBaseXY).GetLegendBoxColor();
                                    }
                                    else if (obj is PersistentSeriesRenderingIntensityLayer)
                                    {
                                        colorRD = (obj as PersistentSeriesRenderingIntensityLayer).m_titleItem.m_color;
                                    }
                                }
                                // The layout call turns the grid cell into positions for the item,
                                // title, checkbox and scale, and may update the layout origin by
                                // reference.
                                CalculateLegendEntryLayout(legendBoxXY, x, y, borderOffset, scrollX, scrollY, k, l, legendBoxXY.m_layoutInfo.ItemHeight, legendBoxXY.m_layoutInfo.ColumnWidth, legendBoxXY.m_layoutInfo.TextHeight, showIntensityScale, hasIntensitySeries, out int itemX, out int itemY, out int titleX, out int titleY, out int checkBoxX, out int checkBoxY, out int scaleX, out int scaleY, ref legendBoxXY.m_layoutInfo.Origin);
                                // Grid and mesh intensity series are drawn as a compact title with
                                // a palette scale rather than as a checkbox item.
                                if (obj is IntensityGridSeries || obj is IntensityMeshSeries)
                                {
                                    IntensitySeriesBase intensitySeries = obj as IntensitySeriesBase;
                                    this.AddSurfaceTitleCompact(scaleX, scaleY, titleX, titleY, intensitySeries, legendBoxXY.m_layoutInfo.TitleFont, intensitySeries.m_bVisible, intensitySeries.m_bShowInLegendBox, intensitySeries.m_contourLineStyle.m_dWidth, intensitySeries.rbnnx, (SurfaceFillStyle)IntensityMeshSeries.GetSurfaceMeshFillStyle(intensitySeries), intensitySeries.m_title, intensitySeries.m_palette, intensitySeries.m_strUnitsText, 4, legendBoxXY.m_layoutInfo.TextWidth, ref legendBoxXY.m_layoutInfo.Origin, ref legendBoxXY.m_layoutInfo.ContentOrigin, ref legendBoxXY.m_layoutInfo.ItemOrigin, titles, drawItems, legendBoxXY, true);
                                }
                                else if (obj is PersistentSeriesRenderingIntensityLayer)
                                {
                                    PersistentSeriesRenderingIntensityLayer intensityLayer = obj as PersistentSeriesRenderingIntensityLayer;
                                    // A layer has no visibility or contour of its own here, so
                                    // fixed values are passed: visible true, contour width 0,
                                    // white contour color and PalettedByY fill.
                                    this.AddSurfaceTitleCompact(scaleX, scaleY, titleX, titleY, intensityLayer, legendBoxXY.m_layoutInfo.TitleFont, true, intensityLayer.m_bShowTextInLegendBox, 0.0, ElvaRo.RenderingDefinitions.ColorRD.White, SurfaceFillStyle.PalettedByY, intensityLayer.m_titleItem.m_titleInternal, intensityLayer.m_palette, intensityLayer.m_strUnitsText, 4, legendBoxXY.m_layoutInfo.TextWidth, ref legendBoxXY.m_layoutInfo.Origin, ref legendBoxXY.m_layoutInfo.ContentOrigin, ref legendBoxXY.m_layoutInfo.ItemOrigin, titles, drawItems, legendBoxXY, true);
                                }
                                else
                                {
                                    // Anything else is drawn as a series entry with title,
                                    // checkbox and icon; the cast yields null if obj is not a
                                    // SeriesBaseXY.
                                    this.DrawLegendBoxSeriesItem(legendBoxXY, obj as SeriesBaseXY, titles[i].m_strText, colorRD, legendBoxXY.m_layoutInfo.TitleFont, titleX, titleY, legendBoxXY.m_iCheckBoxSize, checkBoxX, checkBoxY, legendBoxXY.m_iIconWidth, legendBoxXY.m_iIconHeight, itemX, itemY, legendBoxXY.m_layoutInfo.ItemHeight, legendBoxXY.m_bShowCheckboxes, ref drawItems);
                                }
                            }
                            if (advance)
                            {
                                j++;
                            }
                            i++;
                        }
                    }
                    // Batched text is clipped to the content area so that scrolled entries do not
                    // spill over the frame. Drawing is skipped when that area has no width or
                    // height.
                    ElvaRo.RenderingDefinitions.RectangleRD clipRect = GetLegendContentRectangle(legendBoxXY, false);
                    if (clipRect.Height > 0f && clipRect.Width > 0f)
                    {
                        // The previous clip rectangle is restored right after drawing, so later
                        // rendering is not limited to the legend box.
                        ElvaRo.RenderingDefinitions.RectangleRD savedClip = this.m_rd.GetClipRect();
                        this.m_rd.SetClipRect(clipRect);
                        this.m_rd.DrawRotatedStringBatch(drawItems, false);
                        this.m_rd.SetClipRect(savedClip);
                    }
                    // The draw items are disposed whether or not the batch was drawn.
                    foreach (global::ElvaRo.RenderingDefinitions.BatchTextDrawItem drawItem in drawItems)
                    {
                        drawItem.Dispose();
                    }
                    // The return keeps the vertical pass below from drawing the same entries a
                    // second time.
                    return;
                }
                // The vertical path repeats the horizontal one with the loop order swapped and
                // with different layout and drawing calls.
                int verticalScrollX = (legendBoxXY.m_horizontalScrollBar != null) ? ((int)legendBoxXY.m_horizontalScrollBar.Value) : 0;
                int verticalScrollY = (legendBoxXY.m_verticalScrollBar != null) ? ((int)legendBoxXY.m_verticalScrollBar.Value) : 0;
                List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> verticalDrawItems = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
                for (int l = 0; l < legendBoxXY.m_layoutInfo.ColumnCount; l++)
                {
                    for (int k = 0; k < legendBoxXY.m_layoutInfo.RowCount; k++)
                    {
                        if (i >= titles.Count || j >= items.Count)
                        {
                            break;
                        }
                        if (titles[i].m_bCategoryTitle)
                        {
                            this.AddLegendEntryLabel(legendBoxXY, x, y, l, k, legendBoxXY.m_layoutInfo.ColumnWidth, legendBoxXY.m_layoutInfo.ItemHeight, verticalScrollX, verticalScrollY, borderOffset, legendBoxXY.m_layoutInfo.CategoryFont, legendBoxXY.m_colorCategory, titles, i, out advance, verticalDrawItems);
                        }
                        else
                        {
                            object obj = items[j];
                            advance = true;
                            ColorRD colorRD = legendBoxXY.m_colorSeriesTitle;
                            // Unlike the horizontal path, only series get their own color here;
                            // intensity layers keep the default title color.
                            if (legendBoxXY.m_bUseSeriesTitlesColors && (obj is SeriesBaseXY))
                            {
                                colorRD = (obj as SeriesBaseXY).GetLegendBoxColor();
                            }
                            // The vertical layout call receives onlyIntensitySeries where the
                            // horizontal one receives hasIntensitySeries.
                            CalculateLegendItemLayout(legendBoxXY, x, y, borderOffset, verticalScrollX, verticalScrollY, k, l, legendBoxXY.m_layoutInfo.ItemHeight, legendBoxXY.m_layoutInfo.ColumnWidth, legendBoxXY.m_layoutInfo.TextHeight, showIntensityScale, onlyIntensitySeries, out int itemX, out int itemY, out int titleX, out int titleY, out int checkBoxX, out int checkBoxY, out int scaleX, out int scaleY, ref legendBoxXY.m_layoutInfo.Origin);
                            if (obj is IntensityGridSeries || obj is IntensityMeshSeries)
                            {
                                IntensitySeriesBase intensitySeries = obj as IntensitySeriesBase;
                                // Intensity series use the vertical filled-item drawer, which also
                                // takes the title height.
                                this.DrawLegendBoxFilledItemVertical(scaleX, scaleY, intensitySeries, legendBoxXY.m_layoutInfo.TitleFont, legendBoxXY.m_layoutInfo.TitleHeight, false, titleX, titleY, intensitySeries.m_bVisible, intensitySeries.m_bShowInLegendBox, intensitySeries.m_contourLineStyle.m_dWidth, intensitySeries.rbnnx, (SurfaceFillStyle)IntensityMeshSeries.GetSurfaceMeshFillStyle(intensitySeries), intensitySeries.m_title, intensitySeries.m_palette, intensitySeries.m_strUnitsText, 4, legendBoxXY.m_layoutInfo.TextWidth, ref legendBoxXY.m_layoutInfo.Origin, ref legendBoxXY.m_layoutInfo.ContentOrigin, ref legendBoxXY.m_layoutInfo.ItemOrigin, titles, verticalDrawItems, legendBoxXY);
                            }
                            else if (obj is PersistentSeriesRenderingIntensityLayer)
                            {
                                PersistentSeriesRenderingIntensityLayer intensityLayer = obj as PersistentSeriesRenderingIntensityLayer;
                                // Layers again get fixed values: visible true, contour width 0,
                                // white and PalettedByY.
                                this.DrawLegendBoxFilledItemVertical(scaleX, scaleY, intensityLayer, legendBoxXY.m_layoutInfo.TitleFont, legendBoxXY.m_layoutInfo.TitleHeight, false, titleX, titleY, true, intensityLayer.m_bShowTextInLegendBox, 0.0, ElvaRo.RenderingDefinitions.ColorRD.White, SurfaceFillStyle.PalettedByY, intensityLayer.m_titleItem.m_titleInternal, intensityLayer.m_palette, intensityLayer.m_strUnitsText, 4, legendBoxXY.m_layoutInfo.TextWidth, ref legendBoxXY.m_layoutInfo.Origin, ref legendBoxXY.m_layoutInfo.ContentOrigin, ref legendBoxXY.m_layoutInfo.ItemOrigin, titles, verticalDrawItems, legendBoxXY);
                            }
                            else
                            {
                                this.DrawLegendBoxSeriesItem(legendBoxXY, obj as SeriesBaseXY, titles[i].m_strText, colorRD, legendBoxXY.m_layoutInfo.TitleFont, titleX, titleY, legendBoxXY.m_iCheckBoxSize, checkBoxX, checkBoxY, legendBoxXY.m_iIconWidth, legendBoxXY.m_iIconHeight, itemX, itemY, legendBoxXY.m_layoutInfo.ItemHeight, legendBoxXY.m_bShowCheckboxes, ref verticalDrawItems);
                            }
                        }
                        if (advance)
                        {
                            j++;
                        }
                        i++;
                    }
                }
                // Clipping, batch drawing, clip restore and disposal follow the same steps as the
                // horizontal path.
                ElvaRo.RenderingDefinitions.RectangleRD verticalClipRect = GetLegendContentRectangle(legendBoxXY, false);
                if (verticalClipRect.Height > 0f && verticalClipRect.Width > 0f)
                {
                    ElvaRo.RenderingDefinitions.RectangleRD verticalSavedClip = this.m_rd.GetClipRect();
                    this.m_rd.SetClipRect(verticalClipRect);
                    this.m_rd.DrawRotatedStringBatch(verticalDrawItems, false);
                    this.m_rd.SetClipRect(verticalSavedClip);
                }
                // Disposal again runs whether or not the batch was drawn.
                foreach (global::ElvaRo.RenderingDefinitions.BatchTextDrawItem drawItem in verticalDrawItems)
                {
                    drawItem.Dispose();
                }
            }
        }

        /// <summary>
        /// Clip text if necessary
        /// </summary>
        private void TruncateTextToFit(ref string text, global::ElvaRo.RenderingDefinitions.SharedFont textFormat, global::ElvaRo.WPF.Charting.LightningChart.MeasureTextHandler measureText, ref ElvaRo.RenderingDefinitions.RectangleRD bounds, int margin)
        {
            // A null text is left unchanged.
            if (text != null)
            {
                // i is the index of the last character; text of length 0 or 1 gives i of 0 or less
                // and is replaced by ".." outright.
                int i = text.Length - 1;
                if (0 < i)
                {
                    string clipped = text;
                    // The full text is measured first, so text that already fits is returned
                    // unchanged.
                    ElvaRo.RenderingDefinitions.RectangleRD size = measureText(clipped, textFormat);
                    // Available width is bounds.X + bounds.Width − margin; for example, X 10,
                    // width 90 and margin 5 allow 95. Each pass drops one more character and
                    // re-measures.
                    while (bounds.Width + bounds.X - margin < size.Width && 0 < i)
                    {
                        i--;
                        if (0 < i)
                        {
                            // The first shortened form keeps i characters; for example, "Voltage"
                            // (i = 6) first becomes "Volta.." after i drops to 5.
                            clipped = text.Substring(0, i) + "..";
                            size = measureText(clipped, textFormat);
                        }
                        else
                        {
                            // When no characters remain, the result is ".." without a new
                            // measurement; since i is now 0, the loop ends even if ".." is still
                            // too wide.
                            clipped = "..";
                        }
                    }
                    // Only text is written back; bounds is passed by reference but is not changed.
                    text = clipped;
                    return;
                }
                text = "..";
            }
        }
    }
}

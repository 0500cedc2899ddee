/*
 * Renders an XY legend box through the GDI rendering host, and paints a shadowed, bordered panel.
 * DrawLegendBoxXYGDI positions the box and draws its frame. It then builds two lists, one of
 * display texts and one of the series or intensity layers they belong to, according to the box's
 * categorization mode, and walks the layout grid placing one entry per cell. Category titles take
 * a cell in the text list but have no matching item, so a separate index tracks items. Text draws
 * are collected into a batch, drawn once under a clip set to the content area, and then disposed.
 * rbkcc puts the panel's enlarged area into the view's rblup rectangle while painting, restores
 * the old value afterwards, and leaves the clip set to the panel bounds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

using System.Windows.Threading;

using ElvaRo.WPF.Charting.Views.ViewXY;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;

using ElvaRo.RenderingDefinitions;
using System.Windows.Automation.Peers;
using System.Windows.Media.Media3D;

namespace ElvaRo.WPF.Charting
{
	/// <summary>
	/// LightningChart control.
	/// </summary>
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
	{
        /// <summary>
        /// Draws the legend box at position index of the view's legend list. The same index is
        /// compared with each series' legend box index, so only series assigned to this box count
        /// as shown or get a y-axis entry.
        /// </summary>
        private void DrawLegendBoxXYGDI(int index)
        {
            LegendBoxXY legendBox = m_viewXY.m_listLegendBoxes[index];
            // The checkbox size is recomputed on every call, even for hidden boxes, because this
            // runs before the visibility check. The cast truncates: a base of 12 scaled by 1.3
            // gives 15.6, stored as 15.
            legendBox.m_iCheckBoxSize = (int)(legendBox.m_iLegendBoxCheckBoxSizeBase * this.rbjaj);

            // Draw legend box only if it is visible.
            if (!legendBox.m_bVisible) return;

            // Calculate position and size of legend box
            this.DoLegendBoxGraphLeftTopRightPositioning(legendBox);

            // These coordinates are written by DoLegendBoxGraphLeftTopRightPositioning, so that
            // call must come before these reads.
            int boxX = legendBox.m_layoutInfo.X;
            int boxY = legendBox.m_layoutInfo.Y;

            // If legend box is positioned differently than default, apply offset.
            if (!legendBox.m_bDraggedByUser)
            {
                // A box dragged by the user keeps its layout position. Otherwise a non-null offset
                // is added: layout X 200 with offset X -15 gives 185.
                if (legendBox.m_offset != null)
                {
                    boxX += legendBox.m_offset.X;
                    boxY += legendBox.m_offset.Y;
                }
            }

            // Set border variable.
            int border = legendBox.m_iBorderWidth + legendBox.m_layoutInfo.Padding;

            // Render legend box.
            this.DrawLegendBox(legendBox, boxX, boxY, legendBox.m_layoutInfo.Width,
                legendBox.m_layoutInfo.Height, border, true);

            // Set by each drawn cell; it decides whether the item index moves along with the text
            // index for that cell.
            bool advanceSeries = false;
            // Content is drawn only when the layout lists at least one series or item; otherwise
            // only the frame drawn above remains.
            if ((((global::LegendBoxXYLayout)legendBox.m_layoutInfo).Series != null && ((global::LegendBoxXYLayout)legendBox.m_layoutInfo).Series.Count > 0) ||
                (((global::LegendBoxXYLayout)legendBox.m_layoutInfo).Items != null && ((global::LegendBoxXYLayout)legendBox.m_layoutInfo).Items.Count > 0))
            {
                // Check whether no ordinary series of this legend box is shown.
                bool noSeriesShown = true;
                // noSeriesShown stays true when Series is null or every series in it is an
                // intensity series, is hidden from legends, or belongs to another box. Only the
                // horizontal layout calculation reads it.
                if (((global::LegendBoxXYLayout)legendBox.m_layoutInfo).Series != null)
                {
                    foreach (SeriesBaseXY series in ((global::LegendBoxXYLayout)legendBox.m_layoutInfo).Series)
                    {
                        if ((!(series is IntensitySeriesBase) && series.m_bShowInLegendBox) && series.m_iLegendBoxIndex == index)
                        {
                            noSeriesShown = false;
                            break;
                        }
                    }
                }
                // texts holds the text of every cell, category titles included. items holds only
                // cells that draw an item, so the two lists line up except where a title sits.
                List<ElvaRo.RenderingDefinitions.TextWithDimensions> texts = new List<ElvaRo.RenderingDefinitions.TextWithDimensions>();
                List<object> items = new List<object>();
                // Receives each series' display text from GetXAxisUnitScaleExtension; every
                // successful call replaces it.
                string text;

                text = "";

                // In series-type mode AddViewXYLegendItems fills both lists for this box index;
                // this method adds no intensity layers in that mode.
                if (legendBox.m_enumCategorization == LegendBoxCategorization.SeriesType)
                    AddViewXYLegendItems((global::LegendBoxXYLayout)legendBox.m_layoutInfo, texts, items, index);
                // Render series in order of y axes.
                else if (legendBox.m_enumCategorization == LegendBoxCategorization.YAxes)
                {
                    if (m_viewXY.m_listYAxes != null)
                    {
                        // The view's z-index flag is switched off while series are gathered per
                        // axis, then restored from the saved value.
                        bool applyZIndex = m_viewXY.m_bApplyZIndex;
                        m_viewXY.m_bApplyZIndex = false;
                        // Tracks the current axis position, because series are matched to an axis
                        // by comparing their assigned y-axis index with this count.
                        int axisIndex = 0;
                        foreach (AxisY axis in m_viewXY.m_listYAxes)
                        {
                            // Add the axis title if any series of this legend box is assigned to this axis.
                            foreach (SeriesBaseXY series in ((global::LegendBoxXYLayout)legendBox.m_layoutInfo).Series
                                .Where(s => s.m_bVisible && s.m_bShowInLegendBox)
                                .OrderBy(s => s.m_iAssignYAxisIndex))
                            {
                                // The loop stops at the first series of this box assigned to the
                                // axis. Each axis therefore adds at most one category title, and
                                // an axis with no such series adds none.
                                if (series.m_iLegendBoxIndex == index && axisIndex == series.m_iAssignYAxisIndex)
                                {
                                    // The true flag marks a category title, which the drawing
                                    // loops treat as a cell with no item.
                                    texts.Add(new ElvaRo.RenderingDefinitions.TextWithDimensions(axis.m_title.m_strTitleText, RectangleRD.Empty, true));
                                    break;
                                }
                            }
                            // Sort Series by YAxisIndex
                            foreach (SeriesBaseXY series in m_viewXY.GetSeriesOfAxisY(axis)
                                .Where(s => s.m_iLegendBoxIndex == index)
                                .OrderBy(s => s.m_iAssignYAxisIndex))
                            {
                                // Series for which GetXAxisUnitScaleExtension returns false go
                                // into neither list, which keeps the two lists aligned.
                                if (series.GetXAxisUnitScaleExtension(out text))
                                {
                                    texts.Add(new ElvaRo.RenderingDefinitions.TextWithDimensions(text, RectangleRD.Empty, false));
                                    items.Add(series);
                                }
                            }
                            axisIndex++;
                        }
                        m_viewXY.m_bApplyZIndex = applyZIndex;
                    }
                    // Persistent intensity layers are appended after all axes. This runs even when
                    // the y-axis list is null, and only layers set to show text are added.
                    foreach (PersistentSeriesRenderingLayerBase layerBase in m_viewXY.m_listPersistentRenderingLayers)
                    {
                        if (layerBase is PersistentSeriesRenderingIntensityLayer)
                        {
                            PersistentSeriesRenderingIntensityLayer layer = layerBase as PersistentSeriesRenderingIntensityLayer;
                            if (layer.m_bShowTextInLegendBox)
                            {
                                texts.Add(new ElvaRo.RenderingDefinitions.TextWithDimensions((layer.m_titleItem.m_strTitleText), RectangleRD.Empty, false));
                                items.Add(layerBase);
                            }
                        }
                    }
                }
                // Render series in index order.
                else
                {
                    // Sort series by Index.
                    foreach (SeriesBaseXY series in ((global::LegendBoxXYLayout)legendBox.m_layoutInfo).Series
                        .OrderBy(s => s.m_iLegendBoxOrderIndex))
                    {
                        // In this mode series follow their legend order index and no titles are
                        // added, so texts and items stay equal index for index.
                        if (series.GetXAxisUnitScaleExtension(out text))
                        {
                            texts.Add(new ElvaRo.RenderingDefinitions.TextWithDimensions(text, RectangleRD.Empty, false));
                            items.Add(series);
                        }
                    }
                    // Add persistent intensity layers.
                    foreach (PersistentSeriesRenderingLayerBase layerBase in m_viewXY.m_listPersistentRenderingLayers)
                    {
                        if (layerBase is PersistentSeriesRenderingIntensityLayer)
                        {
                            PersistentSeriesRenderingIntensityLayer layer = layerBase as PersistentSeriesRenderingIntensityLayer;
                            if (layer.m_bShowTextInLegendBox)
                            {
                                texts.Add(new ElvaRo.RenderingDefinitions.TextWithDimensions((layer.m_titleItem.m_strTitleText), RectangleRD.Empty, false));
                                items.Add(layerBase);
                            }
                        }
                    }
                }

                // Render legend box content.
                int textIndex = 0; // Calculates text index
                int seriesIndex = 0; // Calculates series index
                // hasIntensitySeries means the layout's Items list is non-empty. The intensity
                // scale is shown only when that holds and the box's intensity scale is visible.
                bool hasIntensitySeries = ((global::LegendBoxXYLayout)legendBox.m_layoutInfo).Items != null && ((global::LegendBoxXYLayout)legendBox.m_layoutInfo).Items.Count > 0;
                bool showIntensityScale = hasIntensitySeries && legendBox.m_legendBoxIntensityScale.m_bVisible;

                // Iterate thru all series and draw legends
                if (legendBox.m_layout == LegendBoxLayout.Vertical || legendBox.m_layout == LegendBoxLayout.HorizontalRowSpan)
                {
                    // Scroll positions are truncated to whole pixels and default to 0 when a
                    // scrollbar is missing. They are subtracted from cell positions.
                    int scrollX = legendBox.m_horizontalScrollBar != null ? (int)legendBox.m_horizontalScrollBar.Value : 0;
                    int scrollY = legendBox.m_verticalScrollBar != null ? (int)legendBox.m_verticalScrollBar.Value : 0;
                    List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> textItems = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
                    // Vertical and row-span layouts fill row by row. With 2 columns, entries go to
                    // (row 0, col 0), then (0, 1), then (1, 0).
                    for (int row = 0; row < legendBox.m_layoutInfo.RowCount; row++)
                    {
                        for (int column = 0; column < legendBox.m_layoutInfo.ColumnCount; column++)
                        {
                            // Filling stops once either list is used up. The break leaves only the
                            // column loop, and every later row breaks at once.
                            if (textIndex >= texts.Count || seriesIndex >= items.Count) break;

                            // Legend box item is a title
                            if (texts[textIndex].m_bCategoryTitle)
                                AddLegendEntryLabel(legendBox, boxX, boxY, column, row, legendBox.m_layoutInfo.ColumnWidth, legendBox.m_layoutInfo.ItemHeight, scrollX, scrollY, border,
                                    legendBox.m_layoutInfo.CategoryFont, legendBox.m_colorCategory, texts, textIndex, out advanceSeries, textItems);
                            else
                            {
                                // An entry cell always uses up one item. For a title cell,
                                // AddLegendEntryLabel sets advanceSeries through its out
                                // parameter.
                                advanceSeries = true;
                                // General color, used only if the chart is not displaying series colors
                                ColorRD color = legendBox.m_colorSeriesTitle;

                                // seriesIndex is in range here because the break above has already
                                // checked it.
                                object item = items[seriesIndex];

                                // Get series text item color
                                if (legendBox.m_bUseSeriesTitlesColors)
                                {
                                    // A series uses its own legend color and an intensity layer
                                    // uses its title color; any other item keeps the general
                                    // color.
                                    if (item is SeriesBaseXY)
                                        color = (item as SeriesBaseXY).GetLegendBoxColor();
                                    else if (item is PersistentSeriesRenderingIntensityLayer)
                                        color = (item as PersistentSeriesRenderingIntensityLayer).m_titleItem.m_color;
                                }
                                int textX, textY;
                                int checkBoxX, checkBoxY, iconX, iconY, scaleX, scaleY;
                                // Computes the text, checkbox, icon and scale positions of this
                                // cell from the box origin, border, scroll and cell size, and
                                // updates the layout origin by reference.
                                CalculateLegendEntryLayout(legendBox, boxX, boxY, border,
                                    scrollX, scrollY, row, column,
                                    legendBox.m_layoutInfo.ItemHeight, legendBox.m_layoutInfo.ColumnWidth, legendBox.m_layoutInfo.TextHeight, showIntensityScale, hasIntensitySeries,
                                    out textX, out textY,
                                    out checkBoxX, out checkBoxY, out iconX, out iconY, out scaleX, out scaleY, ref legendBox.m_layoutInfo.Origin);
                                // Render LegendItem
                                if (item is IntensityGridSeries || item is IntensityMeshSeries)
                                {
                                    IntensitySeriesBase intensitySeries = item as IntensitySeriesBase;
                                    // Grid and mesh intensity series get a compact entry with
                                    // their palette. The fill style comes from
                                    // IntensityMeshSeries.GetSurfaceMeshFillStyle.
                                    AddSurfaceTitleCompact(scaleX, scaleY, checkBoxX, checkBoxY, intensitySeries,
                                        legendBox.m_layoutInfo.TitleFont, intensitySeries.m_bVisible, intensitySeries.m_bShowInLegendBox,
                                        intensitySeries.m_contourLineStyle.m_dWidth, intensitySeries.rbnnx, (SurfaceFillStyle)IntensityMeshSeries.GetSurfaceMeshFillStyle(intensitySeries),
                                        intensitySeries.m_title, intensitySeries.m_palette, intensitySeries.m_strUnitsText, 4, legendBox.m_layoutInfo.TextWidth, ref legendBox.m_layoutInfo.Origin, ref legendBox.m_layoutInfo.ContentOrigin, ref legendBox.m_layoutInfo.ItemOrigin, texts, textItems, legendBox, false);
                                }
                                else if (item is PersistentSeriesRenderingIntensityLayer)
                                {
                                    PersistentSeriesRenderingIntensityLayer layer = item as PersistentSeriesRenderingIntensityLayer;
                                    // A layer is passed as always visible, with a zero contour
                                    // width, white in the slot where series pass rbnnx, and a
                                    // paletted-by-Y fill.
                                    AddSurfaceTitleCompact(scaleX, scaleY, checkBoxX, checkBoxY, layer,
                                    legendBox.m_layoutInfo.TitleFont, true, layer.m_bShowTextInLegendBox,
                                    0.0, ColorRD.White,
                                    SurfaceFillStyle.PalettedByY, layer.m_titleItem.m_titleInternal, layer.m_palette, layer.m_strUnitsText, 4,
                                    legendBox.m_layoutInfo.TextWidth, ref legendBox.m_layoutInfo.Origin, ref legendBox.m_layoutInfo.ContentOrigin, ref legendBox.m_layoutInfo.ItemOrigin, texts, textItems, legendBox, false);
                                }
                                else
                                    RenderLegendItem(legendBox, item as SeriesBaseXY, texts[textIndex].m_strText, color, legendBox.m_layoutInfo.TitleFont, checkBoxX, checkBoxY,
                                    legendBox.m_iCheckBoxSize, iconX, iconY, legendBox.m_iIconWidth, legendBox.m_iIconHeight, textX, textY, legendBox.m_layoutInfo.ItemHeight, legendBox.m_bShowCheckboxes, ref textItems);
                            }
                            // Title cells advance only the text index. Texts [Title, A, B] with
                            // items [A, B] map the cells to (text 0, item 0), (1, 0) and (2, 1).
                            if (advanceSeries)
                                seriesIndex++;
                            textIndex++;
                        }
                    }

                    // Draw all texts on rendering host
                    RectangleRD clipRect = GetLegendContentRectangle(legendBox, true);
                    // The batch is drawn only if the content area has positive width and height,
                    // but it is disposed either way.
                    if (clipRect.Height > 0 && clipRect.Width > 0)
                    {
                        // The previous clip is saved and put back, so clipping to the legend
                        // content does not affect later drawing.
                        RectangleRD previousClip = m_rdGDI.GetClipRect();
                        m_rdGDI.SetClipRect(clipRect);
                        m_rdGDI.DrawRotatedStringBatch(textItems);
                        m_rdGDI.SetClipRect(previousClip);
                    }
                    // Disposes every batched text item and empties the list after drawing.
                    global::ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeAllAndClear<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>(textItems);
                }
                // Horizontal alignment
                else
                {
                    int scrollX = legendBox.m_horizontalScrollBar != null ? (int)legendBox.m_horizontalScrollBar.Value : 0;
                    int scrollY = legendBox.m_verticalScrollBar != null ? (int)legendBox.m_verticalScrollBar.Value : 0;
                    List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> textItems = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
                    // The horizontal layout fills column by column. With 3 rows, entries go to
                    // (col 0, row 0), (0, 1), (0, 2), then (1, 0).
                    for (int column = 0; column < legendBox.m_layoutInfo.ColumnCount; column++)
                    {
                        for (int row = 0; row < legendBox.m_layoutInfo.RowCount; row++)
                        {
                            if (textIndex >= texts.Count || seriesIndex >= items.Count) break;

                            // Legend Box Item is a Title
                            if (texts[textIndex].m_bCategoryTitle)
                            {
                                // Here titles are placed inline rather than through
                                // AddLegendEntryLabel, and they never use up an item.
                                advanceSeries = false;

                                string titleText = "";
                                // A null title is drawn as an empty string.
                                if (texts[textIndex].m_strText != null)
                                    titleText = texts[textIndex].m_strText ?? "";

                                // Example: boxX 100, border 5, column 2, ColumnWidth 80 and
                                // scrollX 30 give 100 + 5 + 160 - 30 = 235.
                                int titleX = boxX + border + column * legendBox.m_layoutInfo.ColumnWidth - scrollX;
                                // The +1 moves titles down one pixel; entries get the same shift
                                // from textY += 1 below. Example: boxY 50, border 5, row 1,
                                // ItemHeight 20 and no scroll give 76.
                                int titleY = boxY + border + row * legendBox.m_layoutInfo.ItemHeight - scrollY + 1;
                                // Measures the title in the category font with rbjbe, so the
                                // rectangle starts at the measured size.
                                RectangleRD textSize = rbjbe.Invoke(titleText, legendBox.m_layoutInfo.CategoryFont);
                                RectangleRD titleRect = new RectangleRD(titleX, titleY, textSize.Width, textSize.Height);

                                // The title is queued only when ClipToLegendContent returns true.
                                // That call may narrow titleRect, which the width check below
                                // compares with the measured width.
                                if (ClipToLegendContent(legendBox, ref titleRect, false))
                                {
                                    // If clipping made the rectangle narrower than the text, the
                                    // text is shortened to fit the rectangle that starts at
                                    // titleX.
                                    if (titleRect.Width < textSize.Width)
                                        TruncateTextToFit(ref titleText, legendBox.m_layoutInfo.CategoryFont, rbjbe, ref titleRect, titleX);
                                    // Uses far alignment on both axes and no rotation, and passes
                                    // this text entry's measured rectangle by reference.
                                    global::ElvaRo.RenderingDefinitions.BatchTextDrawItem titleItem = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(legendBox, null, titleText, new ElvaRo.RenderingDefinitions.PointFloat(titleX, titleY), legendBox.m_layoutInfo.CategoryFont, legendBox.m_colorCategory, global::ElvaRo.RenderingDefinitions.Alignment.Far, global::ElvaRo.RenderingDefinitions.Alignment.Far, 0.0, ref texts[textIndex].m_rectTextMeasured);
                                    // Stores the size measured before any truncation.
                                    titleItem.m_rectFTextMeasured = textSize;
                                    textItems.Add(titleItem);
                                }
                            }
                            else
                            {
                                // Unlike the vertical branch, intensity layers keep the general
                                // color here, because only SeriesBaseXY items take their own
                                // color.
                                object item = items[seriesIndex];
                                advanceSeries = true;
                                // General color, used only if the chart is not displaying series colors
                                ColorRD color = legendBox.m_colorSeriesTitle;

                                // Get series text item color
                                if (legendBox.m_bUseSeriesTitlesColors && item is SeriesBaseXY)
                                    color = (item as SeriesBaseXY).GetLegendBoxColor();
                                int textX, textY;
                                int checkBoxX, checkBoxY, iconX, iconY, scaleX, scaleY;
                                // This calculation receives noSeriesShown where the vertical
                                // branch passes hasIntensitySeries.
                                CalculateLegendItemLayout(legendBox, boxX, boxY, border,
                                    scrollX, scrollY, row, column,
                                    legendBox.m_layoutInfo.ItemHeight, legendBox.m_layoutInfo.ColumnWidth, legendBox.m_layoutInfo.TextHeight, showIntensityScale, noSeriesShown,
                                    out textX, out textY,
                                    out checkBoxX, out checkBoxY, out iconX, out iconY, out scaleX, out scaleY, ref legendBox.m_layoutInfo.Origin);

                                textY += 1;
                                if (item is IntensityGridSeries || item is IntensityMeshSeries)
                                {
                                    IntensitySeriesBase intensitySeries = item as IntensitySeriesBase;

                                    // Intensity series are drawn as a vertical filled item sized
                                    // by the title font height, with the same constant 4 and
                                    // fill-style lookup as the vertical branch.
                                    DrawLegendBoxFilledItemVertical(scaleX, scaleY, intensitySeries, legendBox.m_layoutInfo.TitleFont, legendBox.m_layoutInfo.TitleHeight, false, checkBoxX, checkBoxY, intensitySeries.m_bVisible, intensitySeries.m_bShowInLegendBox,
                                        intensitySeries.m_contourLineStyle.m_dWidth, intensitySeries.rbnnx, (SurfaceFillStyle)IntensityMeshSeries.GetSurfaceMeshFillStyle(intensitySeries), intensitySeries.m_title, intensitySeries.m_palette, intensitySeries.m_strUnitsText, 4,
                                        legendBox.m_layoutInfo.TextWidth, ref legendBox.m_layoutInfo.Origin, ref legendBox.m_layoutInfo.ContentOrigin, ref legendBox.m_layoutInfo.ItemOrigin, texts, textItems, legendBox);

                                }
                                else if (item is PersistentSeriesRenderingIntensityLayer)
                                {
                                    PersistentSeriesRenderingIntensityLayer layer = item as PersistentSeriesRenderingIntensityLayer;
                                    // A layer gets the same fixed values as in the vertical
                                    // branch: always visible, zero contour width, white, and a
                                    // paletted-by-Y fill.
                                    DrawLegendBoxFilledItemVertical(scaleX, scaleY, layer, legendBox.m_layoutInfo.TitleFont, legendBox.m_layoutInfo.TitleHeight, false, checkBoxX, checkBoxY, true, layer.m_bShowTextInLegendBox,
                                        0.0, ColorRD.White,
                                        SurfaceFillStyle.PalettedByY, layer.m_titleItem.m_titleInternal, layer.m_palette, layer.m_strUnitsText, 4,
                                        legendBox.m_layoutInfo.TextWidth, ref legendBox.m_layoutInfo.Origin, ref legendBox.m_layoutInfo.ContentOrigin, ref legendBox.m_layoutInfo.ItemOrigin, texts, textItems, legendBox);

                                }
                                else
                                    RenderLegendItem(legendBox, item as SeriesBaseXY, texts[textIndex].m_strText, color, legendBox.m_layoutInfo.TitleFont, checkBoxX, checkBoxY,
                                    legendBox.m_iCheckBoxSize, iconX, iconY, legendBox.m_iIconWidth, legendBox.m_iIconHeight, textX, textY, legendBox.m_layoutInfo.ItemHeight, legendBox.m_bShowCheckboxes, ref textItems);
                            }
                            // As in the vertical branch, only entry cells move the item index, so
                            // each title leaves textIndex one step further ahead.
                            if (advanceSeries) seriesIndex++;

                            textIndex++;
                        }
                    }
                    // Draw all texts on rendering host
                    {
                        // Uses the same clip, draw, restore and dispose sequence as the vertical
                        // branch.
                        RectangleRD clipRect = GetLegendContentRectangle(legendBox, true);
                        if (clipRect.Height > 0 && clipRect.Width > 0)
                        {
                            RectangleRD previousClip = m_rdGDI.GetClipRect();
                            m_rdGDI.SetClipRect(clipRect);
                            m_rdGDI.DrawRotatedStringBatch(textItems);
                            m_rdGDI.SetClipRect(previousClip);
                        }
                        global::ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeAllAndClear<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>(textItems);
                    }
                }
            }
        }

        /// <summary>
        /// Paints a panel at x, y of the given size. An optional solid shadow is drawn first, then
        /// the fill with an inner border in borderColor. bounds receives the panel rectangle
        /// without margin or shadow, and the renderer's clip is left set to it for the caller.
        /// </summary>
        internal void rbkcc(int x, int y, int width, int height, int margin, ref RectangleRD bounds,
            Shadow shadow, int borderWidth, ColorRD borderColor, Fill fill)
        {
            // The view's rblup is saved with each part truncated to an integer, so 10.7 comes back
            // as 10 when it is restored.
            var previousArea = new RectangleRD(
                (float)((int)this.m_viewXY.rblup.X),
                (float)((int)this.m_viewXY.rblup.Y),
                (float)((int)this.m_viewXY.rblup.Width),
                (float)((int)this.m_viewXY.rblup.Height));
            // The area grows by the margin on every side and by the size of the shadow offset.
            // Example: x 10, y 20, 100 by 50, margin 4 and offset (-3, 5) give width 111, height
            // 63 and origin (7, 20).
            int areaWidth = width + margin * 2;
            int areaHeight = height + margin * 2;
            int areaX = x;
            int areaY = y;
            if (shadow.m_bVisible)
            {
                areaWidth += Math.Abs(shadow.m_offset.m_iX);
                areaHeight += Math.Abs(shadow.m_offset.m_iY);
                // A negative offset puts the shadow left of or above the panel, so the area origin
                // moves by it; a positive offset only widens the area.
                if (shadow.m_offset.m_iX < 0)
                    areaX += shadow.m_offset.m_iX;
                if (shadow.m_offset.m_iY < 0)
                    areaY += shadow.m_offset.m_iY;
            }
            // The margin is taken off the origin here, so the example's area becomes (3, 16, 111,
            // 63).
            this.m_viewXY.rblup = new RectangleRD((float)(areaX - margin), (float)(areaY - margin), (float)areaWidth, (float)areaHeight);
            // The shadow is a solid fill of the panel's size, moved by the offset. It is drawn
            // before the panel, so the panel is painted over it.
            if (shadow.m_bVisible)
            {
                Fill shadowFill = new Fill(null);
                shadowFill.m_color = shadow.m_color;
                shadowFill.m_enumStyle = RectFillStyle.ColorOnly;
                shadowFill.m_enumGradientFillType = GradientFill.Solid;
                this.RenderFill(new RectangleRD((float)(x + shadow.m_offset.m_iX),
                    (float)(y + shadow.m_offset.m_iY),
                    width,
                    height), shadowFill, true);
                // The temporary shadow fill is disposed right after it is rendered.
                shadowFill.Dispose();
            }
            var center = new PointFloat(0.5f, 0.50f);
            RectangleRD rect = new RectangleRD(x, y, width, height);
            // The panel rectangle excludes both margin and shadow; the border is drawn as
            // BorderType.Inner with borderWidth.
            this.RenderBorderedFill(rect, center, fill, true,
                RectangleRD.Empty, 0,
                BorderType.Inner, borderWidth, borderColor, borderColor);
            // rblup is restored only after both fills, so it holds the enlarged area while they
            // render.
            this.m_viewXY.rblup = previousArea;
            bounds = new RectangleRD(x, y, width, height);
            // The clip stays set to the panel bounds after return, and later drawing is clipped to
            // it until the caller changes it.
            this.m_rdGDI.SetClipRect(bounds);
        }
    }
}

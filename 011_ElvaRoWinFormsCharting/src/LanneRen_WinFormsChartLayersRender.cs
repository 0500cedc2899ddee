/*
 * Draws one XY legend box. RenderLegendBoxXY first clips and draws the box frame. It then builds
 * two parallel lists: display entries (tcwzf), and the chart objects behind the non-header
 * entries, grouped by the box's categorization. Next it walks a grid of rows and columns, lays out
 * each entry and collects tcwui render items. These are drawn in one mcriv call under the clip
 * that qbuhp returns, then disposed. CollectSeriesTypeLegendItems fills the lists for series-type
 * grouping, TruncateTextToFit shortens text with an ellipsis to fit a width, and
 * ClipToLegendBoxArea trims a rectangle to the legend area from qbuhp.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using System;
using System.Collections.Generic;

namespace ElvaRo.WinForms.Charting
{
    public sealed partial class LanneRen
    {
        /// <summary>
        /// Renders the legend box at legendBoxIndex in m_viewXY.m_listLegendBoxes. The same index
        /// picks which series belong to this box, so it must match the series' m_iLegendBoxIndex
        /// values. An invisible box draws nothing, and a box whose ixmvh and ixmvi are both null or
        /// empty gets only its frame.
        /// </summary>
        private void RenderLegendBoxXY(int legendBoxIndex)
        {
            //LegendBox
            LegendBoxXY legendBox = m_viewXY.m_listLegendBoxes[legendBoxIndex];
            if (!legendBox.m_bVisible)
                return;

            qbtsr(legendBox); //clipping for entire legendbox

            // The box origin comes from nvjjy, with ixmud and ixmue used as X and Y for every
            // position computed below.
            int boxX = legendBox.nvjjy.ixmud;
            int boxY = legendBox.nvjjy.ixmue;

            // The offset is added only when nvjfy is false and m_offset exists. For example, an
            // origin of (200,40) with an offset of (-15,5) gives (185,45), and every later
            // position uses these shifted values.
            if (!legendBox.nvjfy && legendBox.m_offset != null)
            {
                boxX += legendBox.m_offset.X;
                boxY += legendBox.m_offset.Y;
            }

            // Inset from the box edge to its content, made of the border width plus ixmuh. A
            // 2-pixel border and ixmuh of 4 give 6. The value is passed to the frame drawing and
            // to every cell layout.
            int borderMargin = legendBox.m_iBorderWidth + legendBox.nvjjy.ixmuh;

            //draw borders and background.
            qbttu(legendBox, boxX, boxY, legendBox.nvjjy.ixmuf, legendBox.nvjjy.ixmug, borderMargin, false);

            // Entries are built only when ixmvh or ixmvi holds something; otherwise only the frame
            // drawn above remains.
            if ((legendBox.nvjjy.ixmvh != null && legendBox.nvjjy.ixmvh.Count > 0) ||
                (legendBox.nvjjy.ixmvi != null && legendBox.nvjjy.ixmvi.Count > 0))
            {
                // Stays true only when no series in ixmvh, apart from intensity series, is shown
                // in this box with this index. A box holding one IntensityGridSeries and one
                // PointLineSeries ends false. Only the column-major layout branch reads it.
                bool onlyIntensitySeries = true;
                if (legendBox.nvjjy.ixmvh != null)
                {
                    foreach (SeriesBaseXY shownSeries in legendBox.nvjjy.ixmvh)
                    {
                        if (!(shownSeries is IntensitySeriesBase) && shownSeries.m_bShowInLegendBox && shownSeries.m_iLegendBoxIndex == legendBoxIndex)
                        {
                            onlyIntensitySeries = false;
                            break;
                        }
                    }
                }

                // items holds every entry in display order, category headers included. itemObjects
                // holds only the objects behind non-header entries, so it can be shorter and is
                // walked with its own counter (objectIndex versus itemIndex).
                List<tcwzf> items = new List<tcwzf>();
                List<object> itemObjects = new List<object>();
                // Receives each ycjir result. An entry is added only when ycjir returns true.
                string titleText = "";
                if (legendBox.m_enumCategorization == LegendBoxCategorization.SeriesType)
                {
                    // Series-type grouping delegates to CollectSeriesTypeLegendItems, which writes
                    // headers and series in a fixed category order.
                    CollectSeriesTypeLegendItems(ref legendBox.nvjjy, items, itemObjects, legendBoxIndex);
                }
                else if (legendBox.m_enumCategorization == LegendBoxCategorization.YAxes)
                {
                    // Position in m_listYAxes, compared with each series' m_iAssignYAxisIndex. It
                    // advances once per axis, after that axis's entries are added.
                    int yAxisIndex = 0;
                    if (m_viewXY.m_listYAxes != null)
                    {
                        foreach (AxisY axisY in (m_viewXY.m_listYAxes ?? new List<AxisY>()))
                        {
                            // Adds the axis title as a header (third argument true) at most once
                            // per axis. This happens only when some series in ixmvh assigned to
                            // this axis is shown in this box; the break stops at the first match.
                            foreach (SeriesBaseXY series in legendBox.nvjjy.ixmvh)
                            {
                                if (yAxisIndex == series.m_iAssignYAxisIndex && series.m_bShowInLegendBox && series.m_iLegendBoxIndex == legendBoxIndex)
                                {
                                    items.Add(new tcwzf(axisY.m_title.m_strTitleText, RectangleRD.Empty, true));
                                    break;
                                }
                            }

                            // Series come from GetSeriesOfAxisY but are still filtered by box
                            // index and by assigned axis index, so a series is listed only under
                            // the axis whose index it names.
                            foreach (SeriesBaseXY axisSeries in m_viewXY.GetSeriesOfAxisY(axisY))
                            {
                                if (axisSeries.ycjir(out titleText) && axisSeries.m_iLegendBoxIndex == legendBoxIndex && axisSeries.m_iAssignYAxisIndex == yAxisIndex)
                                {
                                    items.Add(new tcwzf(titleText, RectangleRD.Empty, false));
                                    itemObjects.Add(axisSeries);
                                }
                            }

                            yAxisIndex++;
                        }
                    }

                    // Intensity layers are appended after all axes, with no axis or box-index
                    // check. Only layers with m_bShowTextInLegendBox set are listed, and other
                    // layer types in nvjmb are skipped.
                    foreach (PersistentSeriesRenderingLayerBase layerBase in m_viewXY.nvjmb)
                    {
                        if (layerBase is PersistentSeriesRenderingIntensityLayer)
                        {
                            PersistentSeriesRenderingIntensityLayer intensityLayer = layerBase as PersistentSeriesRenderingIntensityLayer;
                            if (intensityLayer.m_bShowTextInLegendBox)
                            {
                                items.Add(new tcwzf(intensityLayer.m_titleItem.m_strTitleText, RectangleRD.Empty, false));
                                itemObjects.Add(layerBase);
                            }
                        }
                    }
                }
                else
                {
                    // Any other categorization lists the series of ixmvh in their order, keeping
                    // those for which ycjir returns true, with no headers.
                    foreach (SeriesBaseXY series in legendBox.nvjjy.ixmvh)
                    {
                        if (series.ycjir(out titleText))
                        {
                            items.Add(new tcwzf(titleText, RectangleRD.Empty, false));
                            itemObjects.Add(series);
                        }
                    }

                    // Same intensity-layer rule as in the Y-axis grouping: appended last, with no
                    // box-index check.
                    foreach (PersistentSeriesRenderingLayerBase layerBase in m_viewXY.nvjmb)
                    {
                        if (layerBase is PersistentSeriesRenderingIntensityLayer)
                        {
                            PersistentSeriesRenderingIntensityLayer intensityLayer = layerBase as PersistentSeriesRenderingIntensityLayer;
                            if (intensityLayer.m_bShowTextInLegendBox)
                            {
                                items.Add(new tcwzf(intensityLayer.m_titleItem.m_strTitleText, RectangleRD.Empty, false));
                                itemObjects.Add(layerBase);
                            }
                        }
                    }
                }

                int itemIndex = 0;//index row/column for itemtext/series icon
                int objectIndex = 0;//index for series icon
                bool advanceObject;

                // hasIntensityScales needs a non-empty ixmvi, and showIntensityScale additionally
                // needs the legend's intensity scale to be visible. The row-major cell layout
                // receives both flags, while the column-major one receives showIntensityScale and
                // onlyIntensitySeries.
                bool hasIntensityScales = legendBox.nvjjy.ixmvi != null && legendBox.nvjjy.ixmvi.Count > 0;
                bool showIntensityScale = hasIntensityScales && legendBox.m_legendBoxIntensityScale.m_bVisible;

                // Vertical and HorizontalRowSpan fill the grid row by row, and any other layout
                // fills it column by column in the branch below. With 2 rows and 3 columns,
                // row-major puts entries 0, 1 and 2 in row 0, while column-major puts entries 0
                // and 1 in column 0.
                if (legendBox.m_layout == LegendBoxLayout.Vertical || legendBox.m_layout == LegendBoxLayout.HorizontalRowSpan)
                {
                    // A missing scroll bar counts as offset 0, and a scroll bar value is truncated
                    // to int, so 12.7 becomes 12.
                    int scrollX = legendBox.m_horizontalScrollBar != null ? (int)legendBox.m_horizontalScrollBar.Value : 0;
                    int scrollY = legendBox.m_verticalScrollBar != null ? (int)legendBox.m_verticalScrollBar.Value : 0;
                    List<tcwui> renderItems = new List<tcwui>();

                    // At most ixmui times ixmuk cells are visited; entries beyond that count are
                    // not laid out.
                    for (int row = 0; row < legendBox.nvjjy.ixmui; row++)
                    {
                        for (int column = 0; column < legendBox.nvjjy.ixmuk; column++)
                        {
                            // Stops once either list runs out. The break leaves only the inner
                            // loop, but every later pass of the inner loop breaks at once, so no
                            // further entries are drawn.
                            if (itemIndex >= items.Count || objectIndex >= itemObjects.Count)
                                break;

                            // Header entries go to qbtth, which sets advanceObject itself, because
                            // headers have no matching object in itemObjects.
                            if (items[itemIndex].bephb)
                            {
                                qbtth(legendBox, boxX, boxY, column, row, legendBox.nvjjy.ixmul, legendBox.nvjjy.ixmuj, scrollX, scrollY, borderMargin, legendBox.nvjjy.ixmuy, legendBox.nvjjx, items, itemIndex, out advanceObject, renderItems);
                            }
                            else
                            {
                                // A regular entry always consumes one object, which keeps
                                // objectIndex aligned with its entry.
                                advanceObject = true;

                                object itemObject = itemObjects[objectIndex];
                                //series with custom color
                                ColorRD textColor = legendBox.nvjhp;
                                // With m_bUseSeriesTitlesColors, the text color comes from a
                                // series (ylsdv) or from an intensity layer's title item. Any
                                // other object keeps the box's nvjhp color.
                                if (legendBox.m_bUseSeriesTitlesColors)
                                {
                                    if (itemObject is SeriesBaseXY)
                                    {
                                        textColor = (itemObject as SeriesBaseXY).ylsdv();
                                    }
                                    else if (itemObject is PersistentSeriesRenderingIntensityLayer)
                                    {
                                        textColor = (itemObject as PersistentSeriesRenderingIntensityLayer).m_titleItem.nvjes;
                                    }
                                }

                                //icon + intensity scale
                                qbtsu(legendBox, boxX, boxY, borderMargin, scrollX, scrollY, row, column, legendBox.nvjjy.ixmuj, legendBox.nvjjy.ixmul, legendBox.nvjjy.ixmum, showIntensityScale, hasIntensityScales, out int checkboxX, out int checkboxY, out int iconX, out int iconY, out int textX, out int textY, out int scaleX, out int scaleY, ref legendBox.nvjjy.ixmvc);

                                //series icon
                                if (itemObject is IntensityGridSeries || itemObject is IntensityMeshSeries)
                                {
                                    // IntensityGridSeries and IntensityMeshSeries are both handled
                                    // as IntensitySeriesBase. Their title, palette and units go to
                                    // qbtsx with the scale and icon positions from the layout
                                    // step, and ixmvc, ixmvd and ixmve of nvjjy are passed by ref,
                                    // so qbtsx may change them.
                                    IntensitySeriesBase intensitySeries = itemObject as IntensitySeriesBase;
                                    qbtsx(scaleX, scaleY, iconX, iconY, intensitySeries, legendBox.nvjjy.ixmuz, intensitySeries.m_bVisible, intensitySeries.m_bShowInLegendBox, intensitySeries.m_contourLineStyle.m_dWidth, intensitySeries.nvjzu, IntensityMeshSeries.tqefr(intensitySeries), intensitySeries.m_title, intensitySeries.m_palette, intensitySeries.m_strUnitsText, 4, legendBox.nvjjy.ixmun, ref legendBox.nvjjy.ixmvc, ref legendBox.nvjjy.ixmvd, ref legendBox.nvjjy.ixmve, items, renderItems, legendBox);
                                }
                                else if (itemObject is PersistentSeriesRenderingIntensityLayer)
                                {
                                    PersistentSeriesRenderingIntensityLayer intensityLayer = itemObject as PersistentSeriesRenderingIntensityLayer;
                                    // Layers use the same qbtsx call but pass fixed values where
                                    // series pass their own: true for m_bVisible, 0 for the
                                    // contour line width, ColorRD.White for nvjzu and PalettedByY
                                    // for the tqefr result.
                                    qbtsx(scaleX, scaleY, iconX, iconY, intensityLayer, legendBox.nvjjy.ixmuz, true, intensityLayer.m_bShowTextInLegendBox, 0, ColorRD.White, SurfaceFillStyle.PalettedByY, intensityLayer.m_titleItem.nvjtw, intensityLayer.m_palette, intensityLayer.m_strUnitsText, 4, legendBox.nvjjy.ixmun, ref legendBox.nvjjy.ixmvc, ref legendBox.nvjjy.ixmvd, ref legendBox.nvjjy.ixmve, items, renderItems, legendBox);
                                }
                                else
                                {
                                    // Every other object goes to qbuhq with the entry's bepgz
                                    // value, the chosen text color, and the icon, text and
                                    // checkbox positions; it adds to renderItems.
                                    qbuhq(legendBox, itemObject as SeriesBaseXY, items[itemIndex].bepgz, textColor, legendBox.nvjjy.ixmuz, iconX, iconY, legendBox.nvjij, textX, textY, legendBox.nvjhu, legendBox.nvjhv, checkboxX, checkboxY, legendBox.m_bShowCheckboxes, ref renderItems);
                                }
                            }

                            // The two counters advance separately. After a header that leaves
                            // advanceObject false, the next cell still uses the same object.
                            if (advanceObject)
                                objectIndex++;

                            itemIndex++;
                        }
                    }

                    //clipping for scrollbars
                    RectangleRD scrollClip = qbuhp(legendBox, false);
                    // Render items are drawn only when the clip from qbuhp (useInnerArea false)
                    // has positive width and height.
                    if (scrollClip.Height > 0 && scrollClip.Width > 0)
                    {
                        // mcroc is given scrollClip only around the single mcriv call, and the
                        // value read from mcrjw beforehand is passed back to it afterwards.
                        RectangleRD previousClip = m_rd.mcrjw();

                        m_rd.mcroc(scrollClip);
                        m_rd.mcriv(renderItems, false);
                        m_rd.mcroc(previousClip);
                    }

                    // Items are disposed whether or not they were drawn, for example when the clip
                    // is empty.
                    foreach (tcwui renderItem in renderItems)
                    {
                        renderItem.Dispose();
                    }
                }
                else
                {
                    //TopToBottomThenLeftRight
                    int scrollX = legendBox.m_horizontalScrollBar != null ? (int)legendBox.m_horizontalScrollBar.Value : 0;
                    int scrollY = legendBox.m_verticalScrollBar != null ? (int)legendBox.m_verticalScrollBar.Value : 0;
                    List<tcwui> renderItems = new List<tcwui>();

                    // Column-major order fills every row of column 0 before column 1, so entry
                    // order runs down and then across.
                    for (int column = 0; column < legendBox.nvjjy.ixmuk; column++)
                    {
                        for (int row = 0; row < legendBox.nvjjy.ixmui; row++)
                        {
                            // Same early stop as in the row-major loop: once either list runs out,
                            // every remaining inner pass breaks immediately.
                            if (itemIndex >= items.Count || objectIndex >= itemObjects.Count)
                                break;

                            if (items[itemIndex].bephb)
                            {
                                qbtth(legendBox, boxX, boxY, column, row, legendBox.nvjjy.ixmul, legendBox.nvjjy.ixmuj, scrollX, scrollY, borderMargin, legendBox.nvjjy.ixmuy, legendBox.nvjjx, items, itemIndex, out advanceObject, renderItems);
                            }
                            else
                            {
                                object itemObject = itemObjects[objectIndex];

                                advanceObject = true;

                                //series with custom color
                                ColorRD textColor = legendBox.nvjhp;
                                // Unlike the row-major branch, only SeriesBaseXY objects take
                                // their own title color here; intensity layers keep nvjhp.
                                if (legendBox.m_bUseSeriesTitlesColors && itemObject is SeriesBaseXY)
                                {
                                    textColor = (itemObject as SeriesBaseXY).ylsdv();
                                }

                                // qbtsv receives onlyIntensitySeries where the row-major qbtsu
                                // receives hasIntensityScales, so the cell positions here depend
                                // on whether the box holds only intensity series.
                                qbtsv(legendBox, boxX, boxY, borderMargin, scrollX, scrollY, row, column, legendBox.nvjjy.ixmuj, legendBox.nvjjy.ixmul, legendBox.nvjjy.ixmum, showIntensityScale, onlyIntensitySeries, out int checkboxX, out int checkboxY, out int iconX, out int iconY, out int textX, out int textY, out int scaleX, out int scaleY, ref legendBox.nvjjy.ixmvc);

                                //icon
                                if (itemObject is IntensityGridSeries || itemObject is IntensityMeshSeries)
                                {
                                    IntensitySeriesBase intensitySeries = itemObject as IntensitySeriesBase;
                                    // qbtsw takes the same series values as qbtsx above, plus
                                    // ixmup and a false flag placed before the icon position.
                                    qbtsw(scaleX, scaleY, intensitySeries, legendBox.nvjjy.ixmuz, legendBox.nvjjy.ixmup, false, iconX, iconY, intensitySeries.m_bVisible, intensitySeries.m_bShowInLegendBox, intensitySeries.m_contourLineStyle.m_dWidth, intensitySeries.nvjzu, IntensityMeshSeries.tqefr(intensitySeries), intensitySeries.m_title, intensitySeries.m_palette, intensitySeries.m_strUnitsText, 4, legendBox.nvjjy.ixmun, ref legendBox.nvjjy.ixmvc, ref legendBox.nvjjy.ixmvd, ref legendBox.nvjjy.ixmve, items, renderItems, legendBox);
                                }
                                else if (itemObject is PersistentSeriesRenderingIntensityLayer)
                                {
                                    PersistentSeriesRenderingIntensityLayer intensityLayer = itemObject as PersistentSeriesRenderingIntensityLayer;
                                    // Layers pass the same fixed values as in the row-major branch
                                    // in place of series visibility, contour width, nvjzu and fill
                                    // style.
                                    qbtsw(scaleX, scaleY, intensityLayer, legendBox.nvjjy.ixmuz, legendBox.nvjjy.ixmup, false, iconX, iconY, true, intensityLayer.m_bShowTextInLegendBox, 0, ColorRD.White, SurfaceFillStyle.PalettedByY, intensityLayer.m_titleItem.nvjtw, intensityLayer.m_palette, intensityLayer.m_strUnitsText, 4, legendBox.nvjjy.ixmun, ref legendBox.nvjjy.ixmvc, ref legendBox.nvjjy.ixmvd, ref legendBox.nvjjy.ixmve, items, renderItems, legendBox);
                                }
                                else
                                {
                                    qbuhq(legendBox, itemObject as SeriesBaseXY, items[itemIndex].bepgz, textColor, legendBox.nvjjy.ixmuz, iconX, iconY, legendBox.nvjij, textX, textY, legendBox.nvjhu, legendBox.nvjhv, checkboxX, checkboxY, legendBox.m_bShowCheckboxes, ref renderItems);
                                }
                            }

                            // Counters advance exactly as in the row-major loop, so headers never
                            // consume an object.
                            if (advanceObject)
                                objectIndex++;

                            itemIndex++;
                        }
                    }

                    //clipping for scrollbars
                    RectangleRD scrollClip = qbuhp(legendBox, false);
                    // Same rule as above: drawing happens only under a clip of positive size, and
                    // the earlier mcrjw value is restored afterwards.
                    if (scrollClip.Height > 0 && scrollClip.Width > 0)
                    {
                        RectangleRD previousClip = m_rd.mcrjw();

                        m_rd.mcroc(scrollClip);
                        m_rd.mcriv(renderItems, false);
                        m_rd.mcroc(previousClip);
                    }

                    // Disposed regardless of whether the clip allowed drawing.
                    foreach (tcwui renderItem in renderItems)
                    {
                        renderItem.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Shortens text in place, ending it with "...", until its measured width fits within
        /// area.X + area.Width - margin. Null text is left as is, and area is passed by ref but not
        /// changed here.
        /// </summary>
        private void TruncateTextToFit(ref string text, tcwut font, LanneRen.kerwn measureText, ref RectangleRD area, int margin)
        {
            if (text != null)
            {
                //text part cutting
                int length = text.Length - 1;
                // Empty or one-character text skips measuring and becomes "...", so "A" turns into
                // "...".
                if (0 < length)
                {
                    string shortened = text;
                    // The untouched text is measured first; if it already fits, the loop never
                    // runs and text stays the same.
                    RectangleRD textRect = measureText(shortened, font);

                    // The limit is area.Width + area.X - margin. With area X 10, Width 90 and
                    // margin 5 the limit is 95, and the loop runs while the measured width exceeds
                    // it.
                    while (((area.Width + area.X) - margin) < textRect.Width && 0 < length)
                    {
                        // length starts at Length - 1 and drops before the first cut, so the first
                        // candidate loses two characters. "Series1" (7 characters) tries
                        // "Serie..." first, then "Seri...", measuring each one.
                        length--;
                        if (0 < length)
                        {
                            shortened = text.Substring(0, length) + "...";
                            textRect = measureText(shortened, font);
                        }
                        else
                        {
                            // When no characters are left to keep, the result is "..." without a
                            // further measurement, even if that is still too wide.
                            shortened = "...";
                            break;
                        }
                    }

                    text = shortened;
                }
                else
                {
                    text = "...";
                }
            }
        }

        /// <summary>
        /// Fills items and itemObjects for series-type grouping in a fixed category order. Each
        /// category header is added only when its flag in layout is set, and adds to items alone.
        /// Each series is added only when it is shown in the legend box and assigned to
        /// legendBoxIndex, putting its title in items and the object itself in itemObjects.
        /// </summary>
        private void CollectSeriesTypeLegendItems(ref tcwzu layout, List<tcwzf> items, List<object> itemObjects, int legendBoxIndex)
        {
            //annotations
            if (layout.ixmvj)
            {
                // The annotations header is followed by no objects here.
                items.Add(new tcwzf("Annotations", RectangleRD.Empty, true));
            }

            //freeform lines
            if (m_viewXY.m_listFreeformPointLineSeries != null)
            {
                // Skipped entirely when the list is null, as are the sample, datablock, bar, band,
                // grid, polygon, stock and line collection lists.
                foreach (FreeformPointLineSeries freeformSeries in (m_viewXY.m_listFreeformPointLineSeries ?? new List<FreeformPointLineSeries>()))
                {
                    if (freeformSeries.m_bShowInLegendBox && freeformSeries.m_iLegendBoxIndex == legendBoxIndex)
                    {
                        items.Add(new tcwzf(freeformSeries.m_title.m_strTitleText, RectangleRD.Empty, false));
                        itemObjects.Add(freeformSeries);
                    }
                }
            }

            //point-line-series
            if (layout.ixmvk)
            {
                items.Add(new tcwzf("Point Line", RectangleRD.Empty, true));
            }

            // The PointLineSeries, ConstantLine, AreaSeries, HighLowSeries and IntensityMeshSeries
            // lists are iterated without a null check, so they must be non-null when this runs.
            foreach (PointLineSeries pointLineSeries in m_viewXY.m_listPointLineSeries)
            {
                if (pointLineSeries.m_bShowInLegendBox && pointLineSeries.m_iLegendBoxIndex == legendBoxIndex)
                {
                    items.Add(new tcwzf(pointLineSeries.m_title.m_strTitleText, RectangleRD.Empty, false));
                    itemObjects.Add(pointLineSeries);
                }
            }

            //sample data series
            if (layout.ixmvl)
            {
                items.Add(new tcwzf("Sample series", RectangleRD.Empty, true));
            }

            if (m_viewXY.m_listSampleDataSeries != null)
            {
                foreach (SampleDataSeries sampleSeries in (m_viewXY.m_listSampleDataSeries ?? new List<SampleDataSeries>()))
                {
                    if (sampleSeries.m_bShowInLegendBox && sampleSeries.m_iLegendBoxIndex == legendBoxIndex)
                    {
                        items.Add(new tcwzf(sampleSeries.m_title.m_strTitleText, RectangleRD.Empty, false));
                        itemObjects.Add(sampleSeries);
                    }
                }
            }

            //sample datablock series
            if (layout.ixmvm)
            {
                items.Add(new tcwzf("Datablocks", RectangleRD.Empty, true));
            }

            if (m_viewXY.m_listSampleDataBlockSeries != null)
            {
                foreach (SampleDataBlockSeries blockSeries in (m_viewXY.m_listSampleDataBlockSeries ?? new List<SampleDataBlockSeries>()))
                {
                    if (blockSeries.m_bShowInLegendBox && blockSeries.m_iLegendBoxIndex == legendBoxIndex)
                    {
                        items.Add(new tcwzf(blockSeries.m_title.m_strTitleText, RectangleRD.Empty, false));
                        itemObjects.Add(blockSeries);
                    }
                }
            }

            //constant lines
            if (layout.ixmvn)
            {
                items.Add(new tcwzf("Constant lines", RectangleRD.Empty, true));
            }

            foreach (ConstantLine constantLine in m_viewXY.m_listConstantLineSeries)
            {
                if (constantLine.m_bShowInLegendBox && constantLine.m_iLegendBoxIndex == legendBoxIndex)
                {
                    items.Add(new tcwzf(constantLine.m_title.m_strTitleText, RectangleRD.Empty, false));
                    itemObjects.Add(constantLine);
                }
            }

            //bar series
            if (layout.ixmvo)
            {
                items.Add(new tcwzf("Bars", RectangleRD.Empty, true));
            }

            if (m_viewXY.m_listBarSeries != null)
            {
                foreach (BarSeries barSeries in (m_viewXY.m_listBarSeries ?? new List<BarSeries>()))
                {
                    if (barSeries.m_bShowInLegendBox && barSeries.m_iLegendBoxIndex == legendBoxIndex)
                    {
                        items.Add(new tcwzf(barSeries.m_title.m_strTitleText, RectangleRD.Empty, false));
                        itemObjects.Add(barSeries);
                    }
                }
            }

            //bands
            if (layout.ixmvp)
            {
                items.Add(new tcwzf("Bands", RectangleRD.Empty, true));
            }

            if (m_viewXY.m_listBands != null)
            {
                foreach (Band band in (m_viewXY.m_listBands ?? new List<Band>()))
                {
                    if (band.m_bShowInLegendBox && band.m_iLegendBoxIndex == legendBoxIndex)
                    {
                        items.Add(new tcwzf(band.m_title.m_strTitleText, RectangleRD.Empty, false));
                        itemObjects.Add(band);
                    }
                }
            }

            //area series
            if (layout.ixmvq)
            {
                items.Add(new tcwzf("Area Series", RectangleRD.Empty, true));
            }

            foreach (AreaSeries areaSeries in m_viewXY.m_listAreaSeries)
            {
                if (areaSeries.m_bShowInLegendBox && areaSeries.m_iLegendBoxIndex == legendBoxIndex)
                {
                    items.Add(new tcwzf(areaSeries.m_title.m_strTitleText, RectangleRD.Empty, false));
                    itemObjects.Add(areaSeries);
                }
            }

            //highlow series
            if (layout.ixmvr)
            {
                items.Add(new tcwzf("High Low", RectangleRD.Empty, true));
            }

            foreach (HighLowSeries highLowSeries in m_viewXY.m_listHighLowSeries)
            {
                if (highLowSeries.m_bShowInLegendBox && highLowSeries.m_iLegendBoxIndex == legendBoxIndex)
                {
                    items.Add(new tcwzf(highLowSeries.m_title.m_strTitleText, RectangleRD.Empty, false));
                    itemObjects.Add(highLowSeries);
                }
            }

            //IntensityGridSeries
            if (layout.ixmvs)
            {
                items.Add(new tcwzf("Intensity Grid", RectangleRD.Empty, true));
            }

            if (m_viewXY.m_listIntensityGridSeries != null)
            {
                foreach (IntensityGridSeries gridSeries in (m_viewXY.m_listIntensityGridSeries ?? new List<IntensityGridSeries>()))
                {
                    if (gridSeries.m_bShowInLegendBox && gridSeries.m_iLegendBoxIndex == legendBoxIndex)
                    {
                        items.Add(new tcwzf(gridSeries.m_title.m_strTitleText, RectangleRD.Empty, false));
                        itemObjects.Add(gridSeries);
                    }
                }
            }

            //Mesh series
            if (layout.ixmvt)
            {
                items.Add(new tcwzf("Intensity Mesh", RectangleRD.Empty, true));
            }

            foreach (IntensityMeshSeries meshSeries in m_viewXY.m_listIntensityMeshSeries)
            {
                if (meshSeries.m_bShowInLegendBox && meshSeries.m_iLegendBoxIndex == legendBoxIndex)
                {
                    items.Add(new tcwzf(meshSeries.m_title.m_strTitleText, RectangleRD.Empty, false));
                    itemObjects.Add(meshSeries);
                }
            }

            //PolygonSeries
            if (layout.ixmvu)
            {
                items.Add(new tcwzf("PolygonSeries", RectangleRD.Empty, true));
            }

            if (m_viewXY.m_listPolygonSeries != null)
            {
                foreach (PolygonSeries polygonSeries in (m_viewXY.m_listPolygonSeries ?? new List<PolygonSeries>()))
                {
                    if (polygonSeries.m_bShowInLegendBox && polygonSeries.m_iLegendBoxIndex == legendBoxIndex)
                    {
                        items.Add(new tcwzf(polygonSeries.m_title.m_strTitleText, RectangleRD.Empty, false));
                        itemObjects.Add(polygonSeries);
                    }
                }
            }

            //Stockstick series
            if (layout.ixmvv)
            {
                items.Add(new tcwzf("Stock sticks", RectangleRD.Empty, true));
            }

            if (m_viewXY.m_listStockStickSeries != null)
            {
                foreach (StockSeries stockSeries in (m_viewXY.m_listStockStickSeries ?? new List<StockSeries>()))
                {
                    if (stockSeries.m_bShowInLegendBox && stockSeries.m_iLegendBoxIndex == legendBoxIndex)
                    {
                        items.Add(new tcwzf(stockSeries.m_title.m_strTitleText, RectangleRD.Empty, false));
                        itemObjects.Add(stockSeries);
                    }
                }
            }

            //line collections
            if (layout.ixmvy)
            {
                // This header for line collections uses the same text as the constant line header
                // above.
                items.Add(new tcwzf("Constant lines", RectangleRD.Empty, true));
            }

            if (m_viewXY.m_listLineCollections != null)
            {
                foreach (LineCollection lineCollection in (m_viewXY.m_listLineCollections ?? new List<LineCollection>()))
                {
                    if (lineCollection.m_bShowInLegendBox && lineCollection.m_iLegendBoxIndex == legendBoxIndex)
                    {
                        items.Add(new tcwzf(lineCollection.m_title.m_strTitleText, RectangleRD.Empty, false));
                        itemObjects.Add(lineCollection);
                    }
                }
            }

            //PersistentRenderingSeries
            if (layout.ixmvw)
            {
                items.Add(new tcwzf("Persistent Rendering", RectangleRD.Empty, true));
            }

            // Intensity layers are listed whenever m_bShowTextInLegendBox is set, with no
            // legendBoxIndex check, so each legend box that reaches this method gets them.
            foreach (PersistentSeriesRenderingLayerBase layerBase in m_viewXY.nvjmb)
            {
                if (layerBase is PersistentSeriesRenderingIntensityLayer)
                {
                    PersistentSeriesRenderingIntensityLayer intensityLayer = layerBase as PersistentSeriesRenderingIntensityLayer;
                    if (intensityLayer.m_bShowTextInLegendBox)
                    {
                        items.Add(new tcwzf(intensityLayer.m_titleItem.m_strTitleText, RectangleRD.Empty, false));
                        itemObjects.Add(layerBase);
                    }
                }
            }
        }

        /// <summary>
        /// Trims rect in place to the area from qbuhp, using the inner area when useInnerArea is
        /// true. Returns true only when a part with positive width and height remains. When false
        /// is returned, rect may already be trimmed on some sides.
        /// </summary>
        private static bool ClipToLegendBoxArea(LegendBoxBase legendBox, ref RectangleRD rect, bool useInnerArea = false)
        {
            RectangleRD area = qbuhp(legendBox, useInnerArea);

            //validate rectangle
            if (rect.X < area.X)
            {
                // On the left, a rect ending at or before area.X is rejected; otherwise the
                // overhang is cut. With area X 10 and rect X 4, Width 20 (covering 4..23), Width
                // becomes 14 and X becomes 10, covering 10..23.
                if (rect.X + rect.Width - 1 <= area.X)
                    return false;

                rect.Width -= area.X - rect.X;
                rect.X = area.X;
            }

            // Right edges are inclusive. An area with X 10 and Width 100 ends at 109; a rect with
            // X 100 and Width 20 ends at 119, so Width becomes 10 + 100 - 100 = 10. A rect
            // starting at 109 or later is rejected.
            if (rect.X + rect.Width - 1 > area.X + area.Width - 1)
            {
                if (rect.X >= area.X + area.Width - 1)
                    return false;

                rect.Width = area.X + area.Width - rect.X;
            }

            // The top edge follows the same rule as the left, using Y and Height.
            if (rect.Y < area.Y)
            {
                if (rect.Y + rect.Height - 1 <= area.Y)
                    return false;

                rect.Height -= area.Y - rect.Y;
                rect.Y = area.Y;
            }

            // The bottom edge follows the same rule as the right, with inclusive edges.
            if (rect.Y + rect.Height - 1 > area.Y + area.Height - 1)
            {
                if (rect.Y >= area.Y + area.Height - 1)
                    return false;

                rect.Height = area.Y + area.Height - rect.Y;
            }

            // Final guard against a zero or negative size, such as an input Height of 0 that
            // passed the edge tests.
            if (rect.Height > 0 && rect.Width > 0)
                return true;

            return false;
        }
    }
}

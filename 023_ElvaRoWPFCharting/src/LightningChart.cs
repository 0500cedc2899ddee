/*
 * Draws the legend boxes of the XY view. RenderLegendBoxes returns early unless there is at least
 * one visible box. Otherwise it saves the view's rjsfa rectangle, calls rjpnt, draws each box by
 * index, then writes rjsfa back and passes rjpko to rjpkk.rjoel. RenderLegendBox handles one box:
 * it draws the frame with rjpou, then builds two matching lists according to the box's
 * categorization. One list holds the display entries and the other the series or layers behind
 * them. It walks the grid row-first or column-first, collects render items, draws them through
 * rjpkk under a clip rectangle and disposes them. RenderLegendBoxFrame paints shadow, fill and
 * border while rjsfa is temporarily widened to include the margin and shadow.
 */
using System.Collections.Generic;

namespace ElvaRo.WPF.Charting
{
    public sealed partial class LightningChart
    {
        /// <summary>
        /// Renders all visible legend boxes of the XY view.
        /// </summary>
        private void RenderLegendBoxes()
        {
            // The early return comes before rjpnt and before rjsfa is copied, so those calls and
            // the restoring steps at the end only run together.
            if (m_viewXY.m_listLegendBoxes == null || m_viewXY.m_listLegendBoxes.Count < 1 || rjpkk == null)
            {
                return;
            }

            // The scan stops at the first visible box. When no box is visible the method returns,
            // and rjsfa and the clip are left untouched.
            bool anyVisible = false;
            foreach (ElvaRo.WPF.Charting.Views.ViewXY.LegendBoxXY legendBox in m_viewXY.m_listLegendBoxes)
            {
                if (legendBox.m_bVisible)
                {
                    anyVisible = true;
                    break;
                }
            }
            if (!anyVisible)
            {
                return;
            }

            // rjsfa is copied field by field because the per-box code reassigns m_viewXY.rjsfa
            // (RenderLegendBoxFrame does so). The copy is written back once all boxes are done.
            ElvaRo.RenderingDefinitions.RectangleRD savedArea = new ElvaRo.RenderingDefinitions.RectangleRD(m_viewXY.rjsfa.X, m_viewXY.rjsfa.Y, m_viewXY.rjsfa.Width, m_viewXY.rjsfa.Height);
            rjpnt();
            // The loop runs by index because RenderLegendBox matches series to the box through
            // m_iLegendBoxIndex. Boxes that are not visible return inside that method.
            for (int index = 0; index < m_viewXY.m_listLegendBoxes.Count; index++)
            {
                RenderLegendBox(index);
            }
            m_viewXY.rjsfa = savedArea;
            // Once all boxes are drawn, rjpko is passed to rjpkk.rjoel, replacing whatever
            // rectangle the last box passed there.
            rjpkk.rjoel(rjpko);
        }

        /// <summary>
        /// Renders the legend box at the given index with its entries.
        /// </summary>
        private void RenderLegendBox(int index)
        {
            ElvaRo.WPF.Charting.Views.ViewXY.LegendBoxXY legendBox = m_viewXY.m_listLegendBoxes[index];
            // An invisible box returns before rjpnu and the frame, so it gets neither frame nor
            // entries.
            if (!legendBox.m_bVisible)
            {
                return;
            }

            rjpnu(legendBox);
            // The origin comes from rjscf, and m_offset is added only when rjrdv is false and an
            // offset exists. For example, origin (100, 40) with offset (10, -5) gives (110, 35).
            int x = legendBox.rjscf.rjnpb;
            int y = legendBox.rjscf.rjrkh;
            if (!legendBox.rjrdv && legendBox.m_offset != null)
            {
                x += legendBox.m_offset.X;
                y += legendBox.m_offset.Y;
            }
            // margin is the border width plus rjscf.rjrkk, and every cell position below is
            // measured from x + margin and y + margin. For example, a border of 2 and rjrkk of 4
            // give a margin of 6.
            int margin = legendBox.m_iBorderWidth + legendBox.rjscf.rjrkk;
            rjpou(legendBox, x, y, legendBox.rjscf.rjrki, legendBox.rjscf.rjrkj, margin, true);

            // When neither rjrll nor rjrlm holds anything, the frame is already drawn and the box
            // stays empty.
            if (!(legendBox.rjscf.rjrll != null && legendBox.rjscf.rjrll.Count > 0 || legendBox.rjscf.rjrlm != null && legendBox.rjscf.rjrlm.Count > 0))
            {
                return;
            }

            // noRegularSeries stays true unless rjrll holds a non-intensity series that is shown
            // in this box. It also stays true when rjrll is null. It is used only by the
            // column-first layout, where it is passed to rjpny.
            bool noRegularSeries = true;
            if (legendBox.rjscf.rjrll != null)
            {
                foreach (ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY series in legendBox.rjscf.rjrll)
                {
                    if (!(series is ElvaRo.WPF.Charting.SeriesXY.IntensitySeriesBase) && series.m_bShowInLegendBox && series.m_iLegendBoxIndex == index)
                    {
                        noRegularSeries = false;
                        break;
                    }
                }
            }

            // items and sources are read in step. Every grid cell takes the next entry from items,
            // but only cells that consume a source advance through sources. In the YAxes branch
            // the axis-title entries are built with true as their third argument and add nothing
            // to sources, so the two lists can differ in length.
            List<global::xtpbg> items = new List<global::xtpbg>();
            List<object> sources = new List<object>();
            string title = "";
            bool consumesSource;
            ElvaRo.RenderingDefinitions.ColorRD textColor;

            // The lists are filled in one of three ways. SeriesType delegates to rjqcy. YAxes
            // groups series under each Y axis. Any other categorization lists every series in
            // rjrll whose rjxlc succeeds, followed by the intensity layers.
            if (legendBox.m_enumCategorization == LegendBoxCategorization.SeriesType)
            {
                rjqcy(ref legendBox.rjscf, items, sources, index);
            }
            else if (legendBox.m_enumCategorization == LegendBoxCategorization.YAxes)
            {
                // axisIndex is the axis position in m_listYAxes and is compared with each series'
                // m_iAssignYAxisIndex. For example, a series in this box assigned to index 1 adds
                // the second axis's title once, because the break stops the scan at the first
                // match.
                int axisIndex = 0;
                if (m_viewXY.m_listYAxes != null)
                {
                    foreach (ElvaRo.WPF.Charting.Axes.AxisY axisY in m_viewXY.m_listYAxes)
                    {
                        foreach (ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY series in legendBox.rjscf.rjrll)
                        {
                            if (axisIndex == series.m_iAssignYAxisIndex && series.m_bShowInLegendBox && series.m_iLegendBoxIndex == index)
                            {
                                items.Add(new global::xtpbg(axisY.m_title.m_strTitleText, ElvaRo.RenderingDefinitions.RectangleRD.Empty, true));
                                break;
                            }
                        }
                        // The series under an axis come from GetSeriesOfAxisY and are filtered
                        // again by box index and axis index. rjxlc supplies the title through its
                        // out parameter, and its result decides whether the series is listed.
                        foreach (ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY axisSeries in m_viewXY.GetSeriesOfAxisY(axisY))
                        {
                            if (axisSeries.rjxlc(out title) && axisSeries.m_iLegendBoxIndex == index && axisSeries.m_iAssignYAxisIndex == axisIndex)
                            {
                                items.Add(new global::xtpbg(title, ElvaRo.RenderingDefinitions.RectangleRD.Empty, false));
                                sources.Add(axisSeries);
                            }
                        }
                        axisIndex++;
                    }
                }
                // Intensity layers in rjsfc that have m_bShowTextInLegendBox set are appended
                // after all axis groups, each with the layer itself as its source.
                foreach (ElvaRo.WPF.Charting.Views.ViewXY.PersistentSeriesRenderingLayerBase layerBase in m_viewXY.rjsfc)
                {
                    ElvaRo.WPF.Charting.Views.ViewXY.PersistentSeriesRenderingIntensityLayer intensityLayer = layerBase as ElvaRo.WPF.Charting.Views.ViewXY.PersistentSeriesRenderingIntensityLayer;
                    if (intensityLayer != null && intensityLayer.m_bShowTextInLegendBox)
                    {
                        items.Add(new global::xtpbg(intensityLayer.m_titleItem.m_strTitleText, ElvaRo.RenderingDefinitions.RectangleRD.Empty, false));
                        sources.Add(layerBase);
                    }
                }
            }
            else
            {
                // Here the series are not filtered by m_bShowInLegendBox or m_iLegendBoxIndex;
                // only rjxlc decides which ones get an entry.
                foreach (ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY series in legendBox.rjscf.rjrll)
                {
                    if (series.rjxlc(out title))
                    {
                        items.Add(new global::xtpbg(title, ElvaRo.RenderingDefinitions.RectangleRD.Empty, false));
                        sources.Add(series);
                    }
                }
                foreach (ElvaRo.WPF.Charting.Views.ViewXY.PersistentSeriesRenderingLayerBase layerBase in m_viewXY.rjsfc)
                {
                    ElvaRo.WPF.Charting.Views.ViewXY.PersistentSeriesRenderingIntensityLayer intensityLayer = layerBase as ElvaRo.WPF.Charting.Views.ViewXY.PersistentSeriesRenderingIntensityLayer;
                    if (intensityLayer != null && intensityLayer.m_bShowTextInLegendBox)
                    {
                        items.Add(new global::xtpbg(intensityLayer.m_titleItem.m_strTitleText, ElvaRo.RenderingDefinitions.RectangleRD.Empty, false));
                        sources.Add(layerBase);
                    }
                }
            }

            // itemIndex advances on every cell, while sourceIndex advances only when a cell
            // consumed a source. This keeps sources aligned with the entries that need one.
            int itemIndex = 0;
            int sourceIndex = 0;
            // hasIntensityScales depends only on rjrlm holding entries. showIntensityScale
            // additionally needs the box's intensity scale to be visible.
            bool hasIntensityScales = legendBox.rjscf.rjrlm != null && legendBox.rjscf.rjrlm.Count > 0;
            bool showIntensityScale = hasIntensityScales && legendBox.m_legendBoxIntensityScale.m_bVisible;
            // Scroll bar values are truncated to int and subtracted from cell positions, so
            // content shifts by whole pixels. A missing scroll bar counts as 0.
            int scrollX = legendBox.m_horizontalScrollBar != null ? (int)legendBox.m_horizontalScrollBar.Value : 0;
            int scrollY = legendBox.m_verticalScrollBar != null ? (int)legendBox.m_verticalScrollBar.Value : 0;
            List<global::xtovi> renderItems = new List<global::xtovi>();
            ElvaRo.RenderingDefinitions.RectangleRD clipRect;

            // Horizontal and HorizontalRowSpan fill the grid row by row; every other layout fills
            // it column by column. With rjrkl = 2 rows and rjrkn = 3 columns, the horizontal order
            // is (0,0),(0,1),(0,2),(1,0)…, while the other order is (0,0),(1,0),(0,1)….
            if (legendBox.m_layout == LegendBoxLayout.Horizontal || legendBox.m_layout == LegendBoxLayout.HorizontalRowSpan)
            {
                for (int row = 0; row < legendBox.rjscf.rjrkl; row++)
                {
                    for (int column = 0; column < legendBox.rjscf.rjrkn; column++)
                    {
                        // The break leaves only the inner loop; later outer passes break at once.
                        // The check also stops when sources run out, so an entry after the last
                        // source is not reached.
                        if (itemIndex >= items.Count || sourceIndex >= sources.Count)
                        {
                            break;
                        }
                        // Entries whose rjrik is set are drawn by rjpoj, which reports through
                        // consumesSource whether the cell used up a source.
                        if (items[itemIndex].rjrik)
                        {
                            rjpoj(legendBox, x, y, column, row, legendBox.rjscf.rjrko, legendBox.rjscf.rjrkm, scrollX, scrollY, margin, legendBox.rjscf.rjrlb, legendBox.rjsce, items, itemIndex, out consumesSource, renderItems);
                        }
                        else
                        {
                            consumesSource = true;
                            object source = sources[sourceIndex];
                            // The text colour defaults to rjrtv. With m_bUseSeriesTitlesColors it
                            // is taken from the series' rjxlt or from the layer's title colour.
                            textColor = legendBox.rjrtv;
                            if (legendBox.m_bUseSeriesTitlesColors)
                            {
                                if (source is ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY)
                                {
                                    textColor = (source as ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY).rjxlt();
                                }
                                else if (source is ElvaRo.WPF.Charting.Views.ViewXY.PersistentSeriesRenderingIntensityLayer)
                                {
                                    textColor = (source as ElvaRo.WPF.Charting.Views.ViewXY.PersistentSeriesRenderingIntensityLayer).m_titleItem.m_color;
                                }
                            }
                            int checkBoxX, checkBoxY, textX, textY, symbolX, symbolY, scaleX, scaleY;
                            // rjpnx turns the cell's row and column into positions for the
                            // checkbox, text, symbol and scale, and may update rjscf.rjrlf by
                            // reference.
                            rjpnx(legendBox, x, y, margin, scrollX, scrollY, row, column, legendBox.rjscf.rjrkm, legendBox.rjscf.rjrko, legendBox.rjscf.rjrkp, showIntensityScale, hasIntensityScales, out checkBoxX, out checkBoxY, out textX, out textY, out symbolX, out symbolY, out scaleX, out scaleY, ref legendBox.rjscf.rjrlf);
                            // Grid and mesh intensity series go through rjqgn with their own
                            // settings. Intensity layers also go through rjqgn, but with visible =
                            // true, width 0, white and PalettedByY fixed. Every other series is
                            // drawn by rjqgx with its title, symbol and checkbox.
                            if (source is ElvaRo.WPF.Charting.SeriesXY.IntensityGridSeries || source is ElvaRo.WPF.Charting.SeriesXY.IntensityMeshSeries)
                            {
                                ElvaRo.WPF.Charting.SeriesXY.IntensitySeriesBase intensitySeries = source as ElvaRo.WPF.Charting.SeriesXY.IntensitySeriesBase;
                                rjqgn(scaleX, scaleY, textX, textY, intensitySeries, legendBox.rjscf.rjrlc, intensitySeries.m_bVisible, intensitySeries.m_bShowInLegendBox, intensitySeries.m_contourLineStyle.m_dWidth, intensitySeries.rjtws, ElvaRo.WPF.Charting.SeriesXY.IntensityMeshSeries.rjtvr(intensitySeries), intensitySeries.m_title, intensitySeries.m_palette, intensitySeries.m_strLegendBoxValuesFormat, intensitySeries.m_strUnitsText, 4, legendBox.rjscf.rjrkq, ref legendBox.rjscf.rjrlf, ref legendBox.rjscf.rjrlg, ref legendBox.rjscf.rjrlh, items, renderItems, legendBox);
                            }
                            else if (source is ElvaRo.WPF.Charting.Views.ViewXY.PersistentSeriesRenderingIntensityLayer)
                            {
                                ElvaRo.WPF.Charting.Views.ViewXY.PersistentSeriesRenderingIntensityLayer layer = source as ElvaRo.WPF.Charting.Views.ViewXY.PersistentSeriesRenderingIntensityLayer;
                                rjqgn(scaleX, scaleY, textX, textY, layer, legendBox.rjscf.rjrlc, true, layer.m_bShowTextInLegendBox, 0d, ElvaRo.RenderingDefinitions.ColorRD.White, SurfaceFillStyle.PalettedByY, layer.m_titleItem.rjtir, layer.m_palette, layer.m_strLegendBoxValuesFormat, layer.m_strUnitsText, 4, legendBox.rjscf.rjrkq, ref legendBox.rjscf.rjrlf, ref legendBox.rjscf.rjrlg, ref legendBox.rjscf.rjrlh, items, renderItems, legendBox);
                            }
                            else
                            {
                                rjqgx(legendBox, source as ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY, items[itemIndex].rjnoo, textColor, legendBox.rjscf.rjrlc, textX, textY, legendBox.rjrup, symbolX, symbolY, legendBox.rjrua, legendBox.rjrub, checkBoxX, checkBoxY, legendBox.m_bShowCheckboxes, ref renderItems);
                            }
                        }
                        // Every cell that is not drawn by rjpoj sets consumesSource to true.
                        if (consumesSource)
                        {
                            sourceIndex++;
                        }
                        itemIndex++;
                    }
                }
            }
            else
            {
                for (int column = 0; column < legendBox.rjscf.rjrkn; column++)
                {
                    for (int row = 0; row < legendBox.rjscf.rjrkl; row++)
                    {
                        if (itemIndex >= items.Count || sourceIndex >= sources.Count)
                        {
                            break;
                        }
                        // In this layout a cell is treated as a header only when rjrik is set and
                        // the text is non-empty. It is drawn as plain text here, without rjpoj,
                        // and does not advance sourceIndex.
                        if (items[itemIndex].rjnoo != null && items[itemIndex].rjnoo.Length > 0 && items[itemIndex].rjrik)
                        {
                            consumesSource = false;
                            string text = items[itemIndex].rjnoo ?? "";
                            // For example, x 100, margin 6, column 1, rjrko 80 and scrollX 10 give
                            // textX 176.
                            int textX = x + margin + column * legendBox.rjscf.rjrko - scrollX;
                            int textY = y + margin + row * legendBox.rjscf.rjrkm - scrollY;
                            // rjpft measures the text in font rjrlb, and the rectangle is placed
                            // at the text position with that measured size.
                            ElvaRo.RenderingDefinitions.RectangleRD textSize = rjpft.Invoke(text, legendBox.rjscf.rjrlb);
                            ElvaRo.RenderingDefinitions.RectangleRD textRect = new ElvaRo.RenderingDefinitions.RectangleRD((float)textX, (float)textY, textSize.Width, textSize.Height);
                            // rjqcz may shrink textRect by reference, and a false result leaves
                            // the text out. When the rectangle comes back narrower than the
                            // measured text, rjqcx adjusts the text to textRect.
                            if (rjqcz(legendBox, ref textRect, false))
                            {
                                if (textRect.Width < textSize.Width)
                                {
                                    rjqcx(ref text, legendBox.rjscf.rjrlb, new LightningChart.cgyyb(rjpft.Invoke), ref textRect, textX);
                                }
                                global::xtovi textItem = new global::xtovi(legendBox, null, text, new ElvaRo.RenderingDefinitions.PointFloat(textX, textY), legendBox.rjscf.rjrlb, legendBox.rjsce, global::xtoty.rjmxa, global::xtoty.rjmxa, 0d, ref items[itemIndex].rjnop);
                                // rjnow receives the size measured before any shortening by rjqcx.
                                textItem.rjnow = textSize;
                                renderItems.Add(textItem);
                            }
                        }
                        else
                        {
                            object source = sources[sourceIndex];
                            consumesSource = true;
                            textColor = legendBox.rjrtv;
                            // In this layout only series get title colours; intensity layers keep
                            // rjrtv.
                            if (legendBox.m_bUseSeriesTitlesColors && source is ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY)
                            {
                                textColor = (source as ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY).rjxlt();
                            }
                            int checkBoxX, checkBoxY, textX, textY, symbolX, symbolY, scaleX, scaleY;
                            // rjpny receives noRegularSeries in the position where rjpnx receives
                            // hasIntensityScales.
                            rjpny(legendBox, x, y, margin, scrollX, scrollY, row, column, legendBox.rjscf.rjrkm, legendBox.rjscf.rjrko, legendBox.rjscf.rjrkp, showIntensityScale, noRegularSeries, out checkBoxX, out checkBoxY, out textX, out textY, out symbolX, out symbolY, out scaleX, out scaleY, ref legendBox.rjscf.rjrlf);
                            if (source is ElvaRo.WPF.Charting.SeriesXY.IntensityGridSeries || source is ElvaRo.WPF.Charting.SeriesXY.IntensityMeshSeries)
                            {
                                ElvaRo.WPF.Charting.SeriesXY.IntensitySeriesBase intensitySeries = source as ElvaRo.WPF.Charting.SeriesXY.IntensitySeriesBase;
                                // rjqgm is called here with rjrks and false, and without the
                                // values format that rjqgn receives in the row-first layout.
                                rjqgm(scaleX, scaleY, intensitySeries, legendBox.rjscf.rjrlc, legendBox.rjscf.rjrks, false, textX, textY, intensitySeries.m_bVisible, intensitySeries.m_bShowInLegendBox, intensitySeries.m_contourLineStyle.m_dWidth, intensitySeries.rjtws, ElvaRo.WPF.Charting.SeriesXY.IntensityMeshSeries.rjtvr(intensitySeries), intensitySeries.m_title, intensitySeries.m_palette, intensitySeries.m_strUnitsText, 4, legendBox.rjscf.rjrkq, ref legendBox.rjscf.rjrlf, ref legendBox.rjscf.rjrlg, ref legendBox.rjscf.rjrlh, items, renderItems, legendBox);
                            }
                            else if (source is ElvaRo.WPF.Charting.Views.ViewXY.PersistentSeriesRenderingIntensityLayer)
                            {
                                ElvaRo.WPF.Charting.Views.ViewXY.PersistentSeriesRenderingIntensityLayer layer = source as ElvaRo.WPF.Charting.Views.ViewXY.PersistentSeriesRenderingIntensityLayer;
                                rjqgm(scaleX, scaleY, layer, legendBox.rjscf.rjrlc, legendBox.rjscf.rjrks, false, textX, textY, true, layer.m_bShowTextInLegendBox, 0d, ElvaRo.RenderingDefinitions.ColorRD.White, SurfaceFillStyle.PalettedByY, layer.m_titleItem.rjtir, layer.m_palette, layer.m_strUnitsText, 4, legendBox.rjscf.rjrkq, ref legendBox.rjscf.rjrlf, ref legendBox.rjscf.rjrlg, ref legendBox.rjscf.rjrlh, items, renderItems, legendBox);
                            }
                            else
                            {
                                rjqgx(legendBox, source as ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY, items[itemIndex].rjnoo, textColor, legendBox.rjscf.rjrlc, textX, textY, legendBox.rjrup, symbolX, symbolY, legendBox.rjrua, legendBox.rjrub, checkBoxX, checkBoxY, legendBox.m_bShowCheckboxes, ref renderItems);
                            }
                        }
                        if (consumesSource)
                        {
                            sourceIndex++;
                        }
                        itemIndex++;
                    }
                }
            }

            // The items are drawn only when rjqda returns a clip with positive width and height.
            // The previous clip is read with rjoek and restored after rjoej.
            clipRect = rjqda(legendBox, true);
            if (clipRect.Height > 0f && clipRect.Width > 0f)
            {
                ElvaRo.RenderingDefinitions.RectangleRD previousClip = rjpkk.rjoek();
                rjpkk.rjoel(clipRect);
                rjpkk.rjoej(renderItems);
                rjpkk.rjoel(previousClip);
            }
            // The render items are disposed and the list cleared whether or not they were drawn.
            ExtensionsClass.DisposeAllAndClear<global::xtovi>(renderItems);
        }

        /// <summary>
        /// Renders a legend box frame with its fill, border and optional shadow.
        /// </summary>
        internal void RenderLegendBoxFrame(int x, int y, int width, int height, int margin, ref ElvaRo.RenderingDefinitions.RectangleRD boxRect, Shadow shadow, int borderWidth, ElvaRo.RenderingDefinitions.ColorRD borderColor, Fill fill)
        {
            // Each coordinate is cast to int before the copy, so restoring it snaps rjsfa to whole
            // numbers; for example, 10.7 becomes 10.
            ElvaRo.RenderingDefinitions.RectangleRD savedArea = new ElvaRo.RenderingDefinitions.RectangleRD((float)(int)m_viewXY.rjsfa.X, (float)(int)m_viewXY.rjsfa.Y, (float)(int)m_viewXY.rjsfa.Width, (float)(int)m_viewXY.rjsfa.Height);
            // The area adds the margin on both sides, the shadow adds its absolute offset, and a
            // negative offset moves the origin. For example, x 50, width 100, margin 6 and a
            // shadow offset X of -4 give width 116, areaX 46 and rjsfa X 40.
            int areaWidth = width + margin * 2;
            int areaHeight = height + margin * 2;
            int areaX = x;
            int areaY = y;
            if (shadow.m_bVisible)
            {
                areaWidth += System.Math.Abs(shadow.m_offset.m_iX);
                areaHeight += System.Math.Abs(shadow.m_offset.m_iY);
                if (shadow.m_offset.m_iX < 0)
                {
                    areaX += shadow.m_offset.m_iX;
                }
                if (shadow.m_offset.m_iY < 0)
                {
                    areaY += shadow.m_offset.m_iY;
                }
            }
            m_viewXY.rjsfa = new ElvaRo.RenderingDefinitions.RectangleRD((float)(areaX - margin), (float)(areaY - margin), (float)areaWidth, (float)areaHeight);

            if (shadow.m_bVisible)
            {
                // A temporary solid fill in the shadow colour paints the frame rectangle shifted
                // by the shadow offset, and is disposed right after.
                Fill shadowFill = new Fill((IChartNode)null);
                shadowFill.m_color = shadow.m_color;
                shadowFill.m_enumStyle = RectFillStyle.ColorOnly;
                shadowFill.m_enumGradientFillType = GradientFill.Solid;
                rjqga(new ElvaRo.RenderingDefinitions.RectangleRD((float)(x + shadow.m_offset.m_iX), (float)(y + shadow.m_offset.m_iY), (float)width, (float)height), shadowFill, true);
                shadowFill.Dispose();
            }

            // The half-pixel offset goes to rjqfu together with an inner border whose two colour
            // arguments are both borderColor.
            ElvaRo.RenderingDefinitions.PointFloat pixelOffset = new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f);
            ElvaRo.RenderingDefinitions.RectangleRD frameRect = new ElvaRo.RenderingDefinitions.RectangleRD((float)x, (float)y, (float)width, (float)height);
            rjqfu(frameRect, pixelOffset, fill, true, ElvaRo.RenderingDefinitions.RectangleRD.Empty, 0d, BorderType.Inner, borderWidth, borderColor, borderColor);
            // rjsfa is restored before boxRect is filled in. The frame rectangle is then passed to
            // rjpkk.rjoel, the same call RenderLegendBox uses to set and restore the clip.
            m_viewXY.rjsfa = savedArea;
            boxRect = new ElvaRo.RenderingDefinitions.RectangleRD((float)x, (float)y, (float)width, (float)height);
            rjpkk.rjoel(boxRect);
        }
    }
}

/*
 * Draws one legend box of the XY view and provides two helpers for it. rjqcw checks visibility,
 * draws the box frame through rjpou, and then builds two ordered lists: display rows (some of them
 * headers) and the series or intensity layers those rows stand for. It then places the rows cell
 * by cell in a grid and collects their text in a batch, which it draws under the clip rectangle
 * from rjqda. rjqcx shortens a title by appending a suffix until it fits a width. rjqcz trims a
 * rectangle to a legend box's area and reports whether any of it remains.
 */
using ElvaRo;
using System;
using System.Windows;
using System.Collections.Generic;
using System.Linq;
using ElvaRo.RenderingDefinitions;
namespace ElvaRo.WPF.Charting {
   public sealed partial class LightningChart : System.Windows.Controls.ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, IDisposable, System.Windows.Markup.IComponentConnector {
      /* Methods */
      private void rjqcw(int index) {
         // The index selects the box and is also matched against each series' m_iLegendBoxIndex
         // below, so one value ties the box to its entries.
         ElvaRo.WPF.Charting.Views.ViewXY.LegendBoxXY legendBox = m_viewXY.m_listLegendBoxes[index];
         // The checkbox size is base times rjpey, truncated by the int cast; for example, base 14
         // and rjpey 1.5 give 21. It is stored before the visibility check, so a hidden box still
         // gets an updated rjrup.
         legendBox.rjrup = (int)(legendBox.m_iLegendBoxCheckBoxSizeBase * this.rjpey);
         if (!legendBox.m_bVisible)
            return;
         // rjpnu runs before any rjscf field is read; the origin, size, grid counts and fonts used
         // below all come from rjscf.
         this.rjpnu(legendBox);
         int boxX = legendBox.rjscf.rjnpb;
         int boxY = legendBox.rjscf.rjrkh;
         // The offset is added only when rjrdv is false and an offset object exists. For example,
         // origin (100,40) with offset (5,-3) gives (105,37), and this shifted origin feeds both
         // the frame and every cell position.
         if (!legendBox.rjrdv && (object)legendBox.m_offset != null) {
            boxX += legendBox.m_offset.X;
            boxY += legendBox.m_offset.Y;
         }
         // This combined width is used for the frame and again for every cell position passed to
         // rjpoj, rjpnx and rjpny, so frame and content stay consistent.
         int borderWidth = legendBox.m_iBorderWidth + legendBox.rjscf.rjrkk;
         this.rjpou(legendBox, boxX, boxY, legendBox.rjscf.rjrki, legendBox.rjscf.rjrkj, borderWidth, false);
         // Entries are built only when rjrll or rjrlm has members; otherwise the box shows just
         // its frame.
         if ((legendBox.rjscf.rjrll != null && legendBox.rjscf.rjrll.Count > 0) || (legendBox.rjscf.rjrlm != null && legendBox.rjscf.rjrlm.Count > 0)) {
            // Stays true unless rjrll holds a non-intensity series that is shown and assigned to
            // this box. Only the row-by-row branch uses it, passing it to rjpny.
            bool only_title_exists = true;
            if (legendBox.rjscf.rjrll != null) {
               foreach (ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY serie in legendBox.rjscf.rjrll) {
                  if (!(serie is ElvaRo.WPF.Charting.SeriesXY.IntensitySeriesBase) && serie.m_bShowInLegendBox && serie.m_iLegendBoxIndex ==
                  index) {
                     only_title_exists = false;
                     break;
                  }
               }
            }
            // rows and serie_intensity are filled in the same order but do not line up one to one:
            // header rows go only into rows, while each other row also adds its series or layer to
            // serie_intensity. The drawing loops therefore walk them with separate indices.
            List<global::xtpbg> rows = new List<global::xtpbg>();
            List<object> serie_intensity = new List<object>();
            string seriesTitle = "";
            // The SeriesType layout is delegated to rjqcy, which groups entries by series kind
            // with optional header rows.
            if (legendBox.m_enumCategorization == LegendBoxCategorization.SeriesType) {
               this.rjqcy(
                   ref legendBox.rjscf,
                   rows, serie_intensity, index);
            } else if (legendBox.m_enumCategorization == LegendBoxCategorization.YAxes) {
               // axisIndex is the axis's position in m_listYAxes and is compared with each series'
               // m_iAssignYAxisIndex, so that assignment is read as a list position.
               int axisIndex = 0;
               if (m_viewXY.m_listYAxes != null) {
                  foreach (ElvaRo.WPF.Charting.Axes.AxisY axisY in m_viewXY.m_listYAxes) {
                     // The axis title is added as a header at most once per axis (the break), and
                     // only when some series in rjrll is on this axis, shown, and assigned to this
                     // box. rjrll is enumerated here without a null check.
                     foreach (ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY axisSeries in legendBox.rjscf.rjrll) {
                        if (axisIndex == axisSeries.m_iAssignYAxisIndex && axisSeries.m_bShowInLegendBox && axisSeries.m_iLegendBoxIndex ==
                        index) {
                           rows.Add(new global::xtpbg(axisY.m_title.m_strTitleText,
                              ElvaRo.RenderingDefinitions.RectangleRD.Empty, true));
                           break;
                        }

                     }
                     // Next come the axis's series for which rjxlc returns true and supplies the
                     // title, and which match both this box and this axis position.
                     foreach (ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY serie in m_viewXY.GetSeriesOfAxisY(axisY)) {
                        if (serie.rjxlc(out seriesTitle) && serie.m_iLegendBoxIndex == index && serie.m_iAssignYAxisIndex == axisIndex) {
                           rows.Add(new global::xtpbg(seriesTitle,
                              ElvaRo.RenderingDefinitions.RectangleRD.Empty, false));
                           serie_intensity.Add(serie);
                        }
                     }
                     axisIndex += 1;
                  }
               }
               // Persistent intensity layers are appended after all axes. They are filtered only
               // by m_bShowTextInLegendBox, not by box index, and this list is enumerated without
               // a null check.
               foreach (ElvaRo.WPF.Charting.Views.ViewXY.PersistentSeriesRenderingLayerBase persistentlayer in m_viewXY.m_listPersistentRenderingLayers) {
                  if (persistentlayer is ElvaRo.WPF.Charting.Views.ViewXY.PersistentSeriesRenderingIntensityLayer) {
                     ElvaRo.WPF.Charting.Views.ViewXY.PersistentSeriesRenderingIntensityLayer intensityLayer = persistentlayer as
                     ElvaRo.WPF.Charting.Views.ViewXY.PersistentSeriesRenderingIntensityLayer;
                     if (intensityLayer.m_bShowTextInLegendBox) {
                        rows.Add(new global::xtpbg(intensityLayer.m_titleItem.m_strTitleText,
                           ElvaRo.RenderingDefinitions.RectangleRD.Empty, false));
                        serie_intensity.Add(persistentlayer);
                     }
                  }
               }
            } else {
               // Any other categorization gives a flat list with no headers: each rjrll series for
               // which rjxlc yields a title, then the persistent intensity layers as above.
               foreach (ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY serie in legendBox.rjscf.rjrll) {
                  if (serie.rjxlc(out seriesTitle)) {
                     rows.Add(new global::xtpbg(seriesTitle,
                        ElvaRo.RenderingDefinitions.RectangleRD.Empty, false));
                     serie_intensity.Add(serie);
                  }
               }
               foreach (ElvaRo.WPF.Charting.Views.ViewXY.PersistentSeriesRenderingLayerBase persistentlayer in m_viewXY.m_listPersistentRenderingLayers) {
                  if (persistentlayer is ElvaRo.WPF.Charting.Views.ViewXY.PersistentSeriesRenderingIntensityLayer) {
                     ElvaRo.WPF.Charting.Views.ViewXY.PersistentSeriesRenderingIntensityLayer intensityLayer = persistentlayer as
                     ElvaRo.WPF.Charting.Views.ViewXY.PersistentSeriesRenderingIntensityLayer;
                     if (intensityLayer.m_bShowTextInLegendBox) {
                        rows.Add(new global::xtpbg(intensityLayer.m_titleItem.m_strTitleText,
                           ElvaRo.RenderingDefinitions.RectangleRD.Empty, false));
                        serie_intensity.Add(persistentlayer);
                     }
                  }
               }
            }
            // entryIndex walks rows and itemIndex walks serie_intensity; they drift apart by one
            // for each header row.
            int entryIndex = 0;
            int itemIndex = 0;
            // The intensity scale is included only when intensity series exist in rjrlm and the
            // legend box's intensity scale is visible.
            bool has_intensity_series = legendBox.rjscf.rjrlm != null && legendBox.rjscf.rjrlm.Count > 0;
            bool include_intensity_scale = has_intensity_series && legendBox.m_legendBoxIntensityScale.m_bVisible;
            // Vertical and HorizontalRowSpan fill column by column. For example, 2 columns by 3
            // rows with 4 entries gives cells (c0,r0), (c0,r1), (c0,r2), (c1,r0).
            if (legendBox.m_layout == LegendBoxLayout.Vertical || legendBox.m_layout == LegendBoxLayout.HorizontalRowSpan) {
               // Scroll positions are truncated to whole pixels; a missing scrollbar counts as 0.
               int scrollX = legendBox.m_horizontalScrollBar != null ? (int)legendBox.m_horizontalScrollBar.Value : 0;
               int scrollY = legendBox.m_verticalScrollBar != null ? (int)legendBox.m_verticalScrollBar.Value : 0;
               // Text for the whole box is collected here and drawn in one batch after the loops,
               // then disposed.
               List<global::xtovi> drawItems = new List<global::xtovi>();
               for (int column = 0; column < legendBox.rjscf.rjrkl; column += 1) {
                  for (int row = 0; row < legendBox.rjscf.rjrkn; row += 1) {
                     // This break leaves only the inner loop. Every later inner pass breaks at
                     // once, so placement stops as soon as either list is used up, and rows left
                     // after the last item are not placed.
                     if (entryIndex == rows.Count || itemIndex == serie_intensity.Count)
                        break;
                     bool draw_serie_row;
                     // Rows flagged by rjrik go to rjpoj, which sets draw_serie_row itself and so
                     // decides whether this cell also uses up an item.
                     if (rows[entryIndex].rjrik) {
                        this.rjpoj(
                            legendBox,
                            boxX,
                            boxY,
                            row,
                            column,
                            legendBox.rjscf.rjrko,
                            legendBox.rjscf.rjrkm,
                            scrollX,
                            scrollY,
                            borderWidth,
                            legendBox.rjscf.rjrlb,
                            legendBox.rjsce,
                            rows,
                            entryIndex,
                            out draw_serie_row,
                            drawItems);
                     } else {
                        // A non-header row always uses up exactly one item.
                        draw_serie_row = true;
                        object item = serie_intensity[itemIndex];
                        // The default text color is rjrtv. With m_bUseSeriesTitlesColors, series
                        // use rjxlt() and intensity layers use their title item's color.
                        ElvaRo.RenderingDefinitions.ColorRD textColor = legendBox.rjrtv;
                        if (legendBox.m_bUseSeriesTitlesColors) {
                           if (item is ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY)
                              textColor = (item as ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY).rjxlt();
                           else if (item is ElvaRo.WPF.Charting.Views.ViewXY.PersistentSeriesRenderingIntensityLayer)
                              textColor = (item as ElvaRo.WPF.Charting.Views.ViewXY.PersistentSeriesRenderingIntensityLayer).m_titleItem.
                              m_color;
                        }
                        int checkX;
                        int checkY;
                        int textX;
                        int textY;
                        int iconX;
                        int iconY;
                        int scaleX;
                        int scaleY;
                        // rjpnx turns the cell (column, row), the box origin, the border and the
                        // scroll into positions for the checkbox, text, icon and intensity scale.
                        // rjrlf is passed by ref, so it may be changed for later cells.
                        this.rjpnx(
                            legendBox,
                            boxX,
                            boxY,
                            borderWidth,
                            scrollX,
                            scrollY,
                            column,
                            row,
                            legendBox.rjscf.rjrkm,
                            legendBox.rjscf.rjrko,
                            legendBox.rjscf.rjrkp,
                            include_intensity_scale,
                            has_intensity_series,
                            out checkX,
                            out checkY,
                            out textX,
                            out textY,
                            out iconX,
                            out iconY,
                            out scaleX,
                            out scaleY,
                            ref legendBox.rjscf.rjrlf);
                        // Intensity grid and mesh series are drawn by rjpoa with their own
                        // visibility, contour width, fill style, title, palette and units; the 4
                        // and the rjscf values pass through unchanged.
                        if (item is ElvaRo.WPF.Charting.SeriesXY.IntensityGridSeries || item is
                        ElvaRo.WPF.Charting.SeriesXY.IntensityMeshSeries) {
                           ElvaRo.WPF.Charting.SeriesXY.IntensitySeriesBase intensitySeries = item as
                           ElvaRo.WPF.Charting.SeriesXY.IntensitySeriesBase;
                           this.rjpoa(
                               scaleX,
                               scaleY,
                               textX,
                               textY,
                               intensitySeries,
                               legendBox.rjscf.rjrlc,
                               intensitySeries.m_bVisible,
                               intensitySeries.m_bShowInLegendBox,
                               intensitySeries.m_contourLineStyle.m_dWidth,
                               intensitySeries.rjtws,
                               ElvaRo.WPF.Charting.SeriesXY.IntensityMeshSeries.rjtvr(intensitySeries),
                               intensitySeries.m_title,
                               intensitySeries.m_palette,
                               intensitySeries.m_strUnitsText,
                               4,
                               legendBox.rjscf.rjrkq,
                               ref legendBox.rjscf.rjrlf,
                               ref legendBox.rjscf.rjrlg,
                               ref legendBox.rjscf.rjrlh,
                               rows,
                               drawItems,
                               legendBox);
                        } else if (item is ElvaRo.WPF.Charting.Views.ViewXY.PersistentSeriesRenderingIntensityLayer) {
                           ElvaRo.WPF.Charting.Views.ViewXY.PersistentSeriesRenderingIntensityLayer intensityLayer = item as
                           ElvaRo.WPF.Charting.Views.ViewXY.PersistentSeriesRenderingIntensityLayer;
                           // A persistent intensity layer has none of the series-only settings, so
                           // fixed values are passed instead: visible true, contour width 0, White
                           // and PalettedByY.
                           this.rjpoa(
                               scaleX,
                               scaleY,
                               textX,
                               textY,
                               intensityLayer,
                               legendBox.rjscf.rjrlc,
                               true,
                               intensityLayer.m_bShowTextInLegendBox,
                               0,
                               ElvaRo.RenderingDefinitions.ColorRD.White,
                               SurfaceFillStyle.PalettedByY,
                               intensityLayer.m_titleItem.rjtir,
                               intensityLayer.m_palette,
                               intensityLayer.m_strUnitsText,
                               4,
                               legendBox.rjscf.rjrkq,
                               ref legendBox.rjscf.rjrlf,
                               ref legendBox.rjscf.rjrlg,
                               ref legendBox.rjscf.rjrlh,
                               rows,
                               drawItems,
                               legendBox);
                        } else {
                           // Every other item is drawn as an ordinary entry by rjqdb, using the
                           // row's rjnoo as title. drawItems is passed by ref, so rjqdb can
                           // replace the list that is batched below.
                           this.rjqdb(
                               legendBox,
                               item as ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY,
                               rows[entryIndex].rjnoo,
                               textColor,
                               legendBox.rjscf.rjrlc,
                               textX,
                               textY,
                               legendBox.rjrup,
                               iconX,
                               iconY,
                               legendBox.rjrua,
                               legendBox.rjrub,
                               checkX,
                               checkY,
                               legendBox.m_bShowCheckboxes,
                               ref drawItems);
                        }
                     }
                     // itemIndex moves on only when a row used an item, while entryIndex moves on
                     // for every cell filled.
                     if (draw_serie_row)
                        itemIndex += 1;
                     entryIndex += 1;
                  }
               }
               // The batch is drawn only when the clip rectangle from rjqda has positive width and
               // height. The previous clip is restored so later drawing is not clipped to this
               // box.
               ElvaRo.RenderingDefinitions.RectangleRD clipRect = rjqda(legendBox, false);
               if (clipRect.Height > 0 && clipRect.Width > 0) {
                  ElvaRo.RenderingDefinitions.RectangleRD previousClip = m_rd.GetClipRect();
                  m_rd.SetClipRect(clipRect);
                  m_rd.DrawRotatedStringBatch(drawItems, false);
                  m_rd.SetClipRect(previousClip);
               }
               // Items are disposed even when an empty clip rectangle meant nothing was drawn.
               foreach (global::xtovi drawItem in drawItems)
                  drawItem.Dispose();
            } else {
               // Every other layout fills row by row. For example, 2 rows by 3 columns with 4
               // entries gives (r0,c0), (r0,c1), (r0,c2), (r1,c0).
               int scrollX = legendBox.m_horizontalScrollBar != null ? (int)legendBox.m_horizontalScrollBar.Value : 0;
               int scrollY = legendBox.m_verticalScrollBar != null ? (int)legendBox.m_verticalScrollBar.Value : 0;
               List<global::xtovi> drawItems = new List<global::xtovi>();
               for (int row = 0; row < legendBox.rjscf.rjrkn; row += 1) {
                  for (int column = 0; column < legendBox.rjscf.rjrkl; column += 1) {
                     if (entryIndex == rows.Count || itemIndex == serie_intensity.Count)
                        break;
                     bool draw_serie_row;
                     if (rows[entryIndex].rjrik) {
                        this.rjpoj(
                           legendBox,
                           boxX,
                           boxY,
                           row,
                           column,
                           legendBox.rjscf.rjrko,
                           legendBox.rjscf.rjrkm,
                           scrollX,
                           scrollY,
                           borderWidth,
                           legendBox.rjscf.rjrlb,
                           legendBox.rjsce,
                           rows,
                           entryIndex,
                           out draw_serie_row,
                           drawItems);
                     } else {
                        object item = serie_intensity[itemIndex];
                        draw_serie_row = true;
                        // In this branch title colors apply only to series; intensity layers keep
                        // rjrtv.
                        ElvaRo.RenderingDefinitions.ColorRD textColor = legendBox.rjrtv;
                        if (legendBox.m_bUseSeriesTitlesColors && item is ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY)
                           textColor = (item as ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY).rjxlt();
                        // Unlike rjpnx, rjpny receives only_title_exists where the other branch
                        // passes has_intensity_series.
                        this.rjpny(
                           legendBox,
                           boxX,
                           boxY,
                           borderWidth,
                           scrollX,
                           scrollY,
                           column,
                           row,
                           legendBox.rjscf.rjrkm,
                           legendBox.rjscf.rjrko,
                           legendBox.rjscf.rjrkp,
                           include_intensity_scale,
                           only_title_exists,
                           out int checkX,
                           out int checkY,
                           out int textX,
                           out int textY,
                           out int iconX,
                           out int iconY,
                           out int scaleX,
                           out int scaleY,
                           ref legendBox.rjscf.rjrlf);
                        if (item is ElvaRo.WPF.Charting.SeriesXY.IntensityGridSeries || item is
                        ElvaRo.WPF.Charting.SeriesXY.IntensityMeshSeries) {
                           ElvaRo.WPF.Charting.SeriesXY.IntensitySeriesBase intensitySeries = item as
                           ElvaRo.WPF.Charting.SeriesXY.IntensitySeriesBase;
                           // rjpnz takes the same series values as rjpoa above, plus rjscf.rjrks
                           // and a false flag.
                           this.rjpnz(
                               scaleX,
                               scaleY,
                               intensitySeries,
                               legendBox.rjscf.rjrlc,
                               legendBox.rjscf.rjrks,
                               false,
                               textX,
                               textY,
                               intensitySeries.m_bVisible,
                               intensitySeries.m_bShowInLegendBox,
                               intensitySeries.m_contourLineStyle.m_dWidth,
                               intensitySeries.rjtws,
                               ElvaRo.WPF.Charting.SeriesXY.IntensityMeshSeries.rjtvr(intensitySeries),
                               intensitySeries.m_title,
                               intensitySeries.m_palette,
                               intensitySeries.m_strUnitsText,
                               4,
                               legendBox.rjscf.rjrkq,
                               ref legendBox.rjscf.rjrlf,
                               ref legendBox.rjscf.rjrlg,
                               ref legendBox.rjscf.rjrlh,
                               rows,
                               drawItems,
                               legendBox);
                        } else if (item is ElvaRo.WPF.Charting.Views.ViewXY.PersistentSeriesRenderingIntensityLayer) {
                           ElvaRo.WPF.Charting.Views.ViewXY.PersistentSeriesRenderingIntensityLayer intensityLayer = item as
                           ElvaRo.WPF.Charting.Views.ViewXY.PersistentSeriesRenderingIntensityLayer;
                           this.rjpnz(
                               scaleX,
                               scaleY,
                               intensityLayer,
                               legendBox.rjscf.rjrlc,
                               legendBox.rjscf.rjrks,
                               false,
                               textX,
                               textY,
                               true,
                               intensityLayer.m_bShowTextInLegendBox,
                               0,
                               ElvaRo.RenderingDefinitions.ColorRD.White,
                               SurfaceFillStyle.PalettedByY,
                               intensityLayer.m_titleItem.rjtir,
                               intensityLayer.m_palette,
                               intensityLayer.m_strUnitsText,
                               4,
                               legendBox.rjscf.rjrkq,
                               ref legendBox.rjscf.rjrlf,
                               ref legendBox.rjscf.rjrlg,
                               ref legendBox.rjscf.rjrlh,
                               rows,
                               drawItems,
                               legendBox);
                        } else {
                           this.rjqdb(
                              legendBox,
                              item as ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY,
                              rows[entryIndex].rjnoo,
                              textColor,
                              legendBox.rjscf.rjrlc,
                              textX,
                              textY,
                              legendBox.rjrup,
                              iconX,
                              iconY,
                              legendBox.rjrua,
                              legendBox.rjrub,
                              checkX,
                              checkY,
                              legendBox.m_bShowCheckboxes,
                              ref drawItems);
                        }
                     }
                     // The same index rules as the column-by-column loop apply.
                     if (draw_serie_row)
                        itemIndex += 1;
                     entryIndex += 1;
                  }
               }
               // Same clip-draw-restore sequence as the other branch; items are disposed whether
               // or not they were drawn.
               ElvaRo.RenderingDefinitions.RectangleRD clipRect = rjqda(legendBox, false);
               if (clipRect.Height > 0 && clipRect.Width > 0) {
                  ElvaRo.RenderingDefinitions.RectangleRD previousClip = m_rd.GetClipRect();
                  m_rd.SetClipRect(clipRect);
                  m_rd.DrawRotatedStringBatch(drawItems, false);
                  m_rd.SetClipRect(previousClip);
               }
               foreach (global::xtovi drawItem in drawItems)
                  drawItem.Dispose();
            }
         }
      }
      /// <summary>
      /// Shortens title in place until its measured width fits in bounds.X + bounds.Width - margin,
      /// adding the suffix text from xtpes.rjwxm(91307) to each shortened form. A title that
      /// already fits is left unchanged.
      /// </summary>
      private void rjqcx(
            ref string title,
            global::ElvaRo.RenderingDefinitions.SharedFont font,
            global::ElvaRo.WPF.Charting.LightningChart.MeasureTextHandler measureText,
            ref ElvaRo.RenderingDefinitions.RectangleRD bounds,
            int margin) {
         // A null title is left as it is.
         if (title is null)
            return;
         // length starts at Length - 1 and is decreased before the first Substring, so the first
         // shortened form keeps Length - 2 characters. For example, an 11-character title is first
         // tried as its first 9 characters plus the suffix.
         var length = title.Length - 1;
         if (0 < length) {
            string shortened = title;
            ElvaRo.RenderingDefinitions.RectangleRD size = measureText(shortened, font);
            // Example: X 10, Width 90 and margin 4 give 96 pixels of room, so the loop runs while
            // the measured width is above 96 and characters remain.
            while (bounds.Width + bounds.X - margin < size.Width && 0 < length) {
               length -= 1;
               if (0 < length) {
                  shortened = title.Substring(0, length) + global::xtpes.rjwxm(91307);
                  size = measureText(shortened, font);
               } else {
                  // When no prefix fits, the title becomes the suffix alone and the loop stops.
                  shortened = global::xtpes.rjwxm(91307);
                  break;
               }
            }
            title = shortened;
         } else
            title = global::xtpes.rjwxm(91307);
      }
      /// <summary>
      /// Builds the SeriesType layout in a fixed group order: freeform point-line, point-line,
      /// sample data, sample data block, constant lines, bars, bands, areas, high-low, intensity
      /// grid, intensity mesh, polygons, stock, line collections, persistent intensity layers, then
      /// image layers. Each group's optional header is added only to rows, while each listed member
      /// goes into both rows and items.
      /// </summary>
      private void rjqcy(
          ref global::xtpbv legendData,
          List<global::xtpbg> rows,
          List<object> items,
          int index) {
         // Each header is added only when its legendData flag is set, and that flag alone decides,
         // even if no member of the group follows.
         if (legendData.rjrln)
            rows.Add(new global::xtpbg(global::xtpes.rjwxm(91311), ElvaRo.RenderingDefinitions.RectangleRD.Empty, true));
         if (m_viewXY.m_listFreeformPointLineSeries != null) {
            foreach (WPF.Charting.SeriesXY.FreeformPointLineSeries series in m_viewXY.m_listFreeformPointLineSeries) {
               // A series is listed only when it is shown in legend boxes and assigned to this box
               // index.
               if (series.m_bShowInLegendBox && series.m_iLegendBoxIndex == index) {
                  rows.Add(new global::xtpbg(series.m_title.m_strTitleText,
                      ElvaRo.RenderingDefinitions.RectangleRD.Empty, false));
                  items.Add(series);
               }
            }
         }
         if (legendData.rjrlo)
            rows.Add(new global::xtpbg(global::xtpes.rjwxm(91288), ElvaRo.RenderingDefinitions.RectangleRD.Empty, true));
         // Unlike the null-checked lists, this list and the constant-line, area, high-low,
         // intensity-mesh, persistent-layer and image-layer lists are enumerated directly and must
         // be non-null.
         foreach (WPF.Charting.SeriesXY.PointLineSeries series in m_viewXY.m_listPointLineSeries) {
            if (series.m_bShowInLegendBox && series.m_iLegendBoxIndex == index) {
               rows.Add(new global::xtpbg(series.m_title.m_strTitleText,
                  ElvaRo.RenderingDefinitions.RectangleRD.Empty, false));
               items.Add(series);
            }
         }
         if (legendData.rjrlp)
            rows.Add(new global::xtpbg(global::xtpes.rjwxm(91268), ElvaRo.RenderingDefinitions.RectangleRD.Empty, true));
         if (m_viewXY.m_listSampleDataSeries != null) {
            foreach (WPF.Charting.SeriesXY.SampleDataSeries series in m_viewXY.m_listSampleDataSeries) {
               if (series.m_bShowInLegendBox && series.m_iLegendBoxIndex == index) {
                  rows.Add(new global::xtpbg(series.m_title.m_strTitleText,
                     ElvaRo.RenderingDefinitions.RectangleRD.Empty, false));
                  items.Add(series);
               }
            }
         }
         if (legendData.rjrlq)
            rows.Add(new global::xtpbg(global::xtpes.rjwxm(91376), ElvaRo.RenderingDefinitions.RectangleRD.Empty, true));
         if (m_viewXY.m_listSampleDataBlockSeries != null) {
            foreach (WPF.Charting.SeriesXY.SampleDataBlockSeries series in m_viewXY.m_listSampleDataBlockSeries) {
               if (series.m_bShowInLegendBox && series.m_iLegendBoxIndex == index) {
                  rows.Add(new global::xtpbg(series.m_title.m_strTitleText,
                     ElvaRo.RenderingDefinitions.RectangleRD.Empty, false));
                  items.Add(series);
               }
            }
         }
         if (legendData.rjrlr)
            rows.Add(new global::xtpbg(global::xtpes.rjwxm(91366), ElvaRo.RenderingDefinitions.RectangleRD.Empty, true));
         foreach (WPF.Charting.SeriesXY.ConstantLine series in m_viewXY.m_listConstantLineSeries) {
            if (series.m_bShowInLegendBox && series.m_iLegendBoxIndex == index) {
               rows.Add(new global::xtpbg(series.m_title.m_strTitleText,
                  ElvaRo.RenderingDefinitions.RectangleRD.Empty, false));
               items.Add(series);
            }
         }
         if (legendData.rjrls)
            rows.Add(new global::xtpbg(global::xtpes.rjwxm(91351), ElvaRo.RenderingDefinitions.RectangleRD.Empty, true));
         if (m_viewXY.m_listBarSeries != null) {
            foreach (WPF.Charting.SeriesXY.BarSeries series in m_viewXY.m_listBarSeries) {
               if (series.m_bShowInLegendBox && series.m_iLegendBoxIndex == index) {
                  rows.Add(new global::xtpbg(series.m_title.m_strTitleText,
                     ElvaRo.RenderingDefinitions.RectangleRD.Empty, false));
                  items.Add(series);
               }
            }
         }
         if (legendData.rjrlt)
            rows.Add(new global::xtpbg(global::xtpes.rjwxm(91354), ElvaRo.RenderingDefinitions.RectangleRD.Empty, true));
         if (m_viewXY.m_listBands != null) {
            foreach (WPF.Charting.SeriesXY.Band series in m_viewXY.m_listBands) {
               if (series.m_bShowInLegendBox && series.m_iLegendBoxIndex == index) {
                  rows.Add(new global::xtpbg(series.m_title.m_strTitleText,
                     ElvaRo.RenderingDefinitions.RectangleRD.Empty, false));
                  items.Add(series);
               }
            }
         }
         if (legendData.rjrlu)
            rows.Add(new global::xtpbg(global::xtpes.rjwxm(91356), ElvaRo.RenderingDefinitions.RectangleRD.Empty, true));
         foreach (WPF.Charting.SeriesXY.AreaSeries series in m_viewXY.m_listAreaSeries) {
            if (series.m_bShowInLegendBox && series.m_iLegendBoxIndex == index) {
               rows.Add(new global::xtpbg(series.m_title.m_strTitleText,
                  ElvaRo.RenderingDefinitions.RectangleRD.Empty, false));
               items.Add(series);
            }
         }
         if (legendData.rjrlv)
            rows.Add(new global::xtpbg(global::xtpes.rjwxm(91334), ElvaRo.RenderingDefinitions.RectangleRD.Empty, true));
         foreach (WPF.Charting.SeriesXY.HighLowSeries series in m_viewXY.m_listHighLowSeries) {
            if (series.m_bShowInLegendBox && series.m_iLegendBoxIndex == index) {
               rows.Add(new global::xtpbg(series.m_title.m_strTitleText,
                  ElvaRo.RenderingDefinitions.RectangleRD.Empty, false));
               items.Add(series);
            }
         }
         if (legendData.rjrlw)
            rows.Add(new global::xtpbg(global::xtpes.rjwxm(91955), ElvaRo.RenderingDefinitions.RectangleRD.Empty, true));
         if (m_viewXY.m_listIntensityGridSeries != null) {
            foreach (WPF.Charting.SeriesXY.IntensityGridSeries series in m_viewXY.m_listIntensityGridSeries) {
               if (series.m_bShowInLegendBox && series.m_iLegendBoxIndex == index) {
                  rows.Add(new global::xtpbg(series.m_title.m_strTitleText,
                     ElvaRo.RenderingDefinitions.RectangleRD.Empty, false));
                  items.Add(series);
               }
            }
         }
         if (legendData.rjrlx)
            rows.Add(new global::xtpbg(global::xtpes.rjwxm(91939), ElvaRo.RenderingDefinitions.RectangleRD.Empty, true));
         foreach (WPF.Charting.SeriesXY.IntensityMeshSeries series in m_viewXY.m_listIntensityMeshSeries) {
            if (series.m_bShowInLegendBox && series.m_iLegendBoxIndex == index) {
               rows.Add(new global::xtpbg(series.m_title.m_strTitleText,
                  ElvaRo.RenderingDefinitions.RectangleRD.Empty, false));
               items.Add(series);
            }
         }
         if (legendData.rjrly)
            rows.Add(new global::xtpbg(global::xtpes.rjwxm(91922), ElvaRo.RenderingDefinitions.RectangleRD.Empty, true));
         if (m_viewXY.m_listPolygonSeries != null) {
            foreach (WPF.Charting.SeriesXY.PolygonSeries series in m_viewXY.m_listPolygonSeries) {
               if (series.m_bShowInLegendBox && series.m_iLegendBoxIndex == index) {
                  rows.Add(new global::xtpbg(series.m_title.m_strTitleText,
                     ElvaRo.RenderingDefinitions.RectangleRD.Empty, false));
                  items.Add(series);
               }
            }
         }
         if (legendData.rjrlz)
            rows.Add(new global::xtpbg(global::xtpes.rjwxm(91929), ElvaRo.RenderingDefinitions.RectangleRD.Empty, true));
         if (m_viewXY.m_listStockStickSeries != null) {
            foreach (WPF.Charting.SeriesXY.StockSeries series in m_viewXY.m_listStockStickSeries) {
               if (series.m_bShowInLegendBox && series.m_iLegendBoxIndex == index) {
                  rows.Add(new global::xtpbg(series.m_title.m_strTitleText,
                     ElvaRo.RenderingDefinitions.RectangleRD.Empty, false));
                  items.Add(series);
               }
            }
         }
         if (legendData.rjrmc)
            rows.Add(new global::xtpbg(global::xtpes.rjwxm(91366), ElvaRo.RenderingDefinitions.RectangleRD.Empty, true));
         if (m_viewXY.m_listLineCollections != null) {
            foreach (WPF.Charting.SeriesXY.LineCollection series in m_viewXY.m_listLineCollections) {
               if (series.m_bShowInLegendBox && series.m_iLegendBoxIndex == index) {
                  rows.Add(new global::xtpbg(series.m_title.m_strTitleText,
                     ElvaRo.RenderingDefinitions.RectangleRD.Empty, false));
                  items.Add(series);
               }
            }
         }
         if (legendData.rjrma)
            rows.Add(new global::xtpbg(global::xtpes.rjwxm(91907), ElvaRo.RenderingDefinitions.RectangleRD.Empty, true));
         // Persistent intensity layers are not filtered by box index; only m_bShowTextInLegendBox
         // decides.
         foreach (WPF.Charting.Views.ViewXY.PersistentSeriesRenderingLayerBase persistentlayer in m_viewXY.m_listPersistentRenderingLayers) {
            if (persistentlayer is WPF.Charting.Views.ViewXY.PersistentSeriesRenderingIntensityLayer) {
               WPF.Charting.Views.ViewXY.PersistentSeriesRenderingIntensityLayer intensityLayer = persistentlayer as
               WPF.Charting.Views.ViewXY.PersistentSeriesRenderingIntensityLayer;
               if (intensityLayer.m_bShowTextInLegendBox) {
                  rows.Add(new global::xtpbg(intensityLayer.m_titleItem.m_strTitleText,
                     ElvaRo.RenderingDefinitions.RectangleRD.Empty, false));
                  items.Add(persistentlayer);
               }
            }
         }
         if (legendData.rjrmd)
            rows.Add(new global::xtpbg(global::xtpes.rjwxm(92016), ElvaRo.RenderingDefinitions.RectangleRD.Empty, true));
         // Image layers are filtered only by m_bShowInLegendBox, and their row text comes from
         // rjxlv() rather than a title object.
         foreach (WPF.Charting.SeriesXY.ImageLayer imageLayer in m_viewXY.m_listImageLayers) {
            if (imageLayer.m_bShowInLegendBox) {
               rows.Add(new global::xtpbg(imageLayer.rjxlv(),
                  ElvaRo.RenderingDefinitions.RectangleRD.Empty, false));
               items.Add(imageLayer);
            }
         }
      }
      /// <summary>
      /// Trims rectangle in place to the area from rjqda and returns false when nothing of it
      /// remains. Example: area X 10, Width 100 (pixels 10 to 109) and rectangle X 5, Width 20
      /// become X 10, Width 15; a rectangle at X 100 with Width 20 becomes Width 10.
      /// </summary>
      private static bool rjqcz(
         ElvaRo.WPF.Charting.Views.LegendBoxBase legendBox,
         ref ElvaRo.RenderingDefinitions.RectangleRD rectangle,
         bool legend_box_form_coordinates = false) {
         ElvaRo.RenderingDefinitions.RectangleRD area = LightningChart.rjqda(legendBox, legend_box_form_coordinates);
         // Left overhang: if the rectangle's last pixel column is at or before area.X, it is
         // rejected; otherwise its left edge moves to area.X and the width shrinks by the same
         // amount.
         if (rectangle.X < area.X) {
            if (rectangle.X + rectangle.Width - 1 <= area.X)
               return false;
            rectangle.Width -= area.X - rectangle.X;
            rectangle.X = area.X;
         }
         // Right overhang is measured on inclusive last pixels. A rectangle starting at or beyond
         // the area's last column is rejected; otherwise its width is cut to end at that column.
         if (rectangle.X + rectangle.Width - 1 > area.X + area.Width - 1) {
            if (rectangle.X >= area.X + area.Width - 1)
               return false;
            rectangle.Width = area.X + area.Width - rectangle.X;
         }
         // The vertical axis gets the same trim as the horizontal one, using Y and Height.
         if (rectangle.Y < area.Y) {
            if (rectangle.Y + rectangle.Height - 1 <= area.Y)
               return false;
            rectangle.Height -= area.Y - rectangle.Y;
            rectangle.Y = area.Y;
         }
         if (rectangle.Y + rectangle.Height - 1 > area.Y + area.Height - 1) {
            if (rectangle.Y >= area.Y + area.Height - 1)
               return false;
            rectangle.Height = area.Y + area.Height - rectangle.Y;
         }
         // A rectangle that was already empty, or that becomes empty, also yields false.
         return rectangle.Height > 0 && rectangle.Width > 0;
      }
   }
}

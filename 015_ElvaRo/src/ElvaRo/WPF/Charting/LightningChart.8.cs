/*
 * Draws the 3D view's legend box. It turns off depth testing, gathers the visible 3D series into a
 * flat list of legend entries, and walks that list across a grid of legend cells. It then draws
 * the queued fill geometry in one batch, clipped to the legend box rectangle. Two parallel lists
 * drive the walk: one holds every entry, including category titles when entries are grouped by
 * series type, and one holds only the series, so their two cursors advance at different rates.
 * Cell metrics come from a vertical or horizontal prepare helper chosen by the box layout, and
 * each cell is drawn by a point/bar or palette helper that appends to a shared rectangle list.
 * Shading and depth-test state changed at the start are put back at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.Charting.Titles;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.Series3D;
using ElvaRo.WPF.Charting.Views.View3D;
using ElvaRo.WPF.Charting.Views;

namespace ElvaRo.WPF.Charting
{
    public sealed partial class LightningChart
    {

        #region Functional, internal

        /// <summary>
        /// Renders the legend params.
        /// </summary>
        private void __renderLegendBox3DParams(RenderingParamList aParams)
        {
           // This return happens before any render state is touched, so nothing needs restoring;
           // with no renderer, no legend box or a hidden box, nothing is drawn.
           if(m_rd == null || m_view3D.m_legendBox3D == null || !m_view3D.m_legendBox3D.m_bVisible)
           {
              return;
           }

           //Disable z- buffer on rendering, which is needed for drawing on Content.
           m_rd.EnableDepthTest(false);

           // Gouraud is set only while the view uses flat shading; the block at the end switches
           // back to flat under the same condition, so the two must stay paired.
           if(m_view3D.m_bUseFlatShading == true)
           {
              //Set Gouraud shading mode.
              m_rd.SetRenderStateValue<RenderStateValue>(RenderStateID.RS_SHADEMODE, RenderingEngineHelperFunctions.ShadeModeToVal(ShadeMode.Gouraud));
           }

           // Get Series3D existing.
           var all3DsderiesSurface = m_view3D.GetAll3DSurfaceSeries();
           // The surface list only feeds hasSurfaceSeries below; the full list is what
           // position-based categorization walks and what gates all drawing.
           var all3DSeries = m_view3D.GetAll3DSeries();

           var legendBox3D = m_view3D.m_legendBox3D;
           // The checkbox size is recomputed from its base on every call by multiplying with rbjaj
           // and truncating to int, e.g. a base of 12 times 1.5 gives 18.
           legendBox3D.m_iCheckBoxSize = (int)(legendBox3D.m_iLegendBoxCheckBoxSizeBase * rbjaj);
           // Prerendering runs before the series count is checked, so it happens even when there
           // are no 3D series to list.
           legendBox3D?.PrerenderForSets(m_view3D);

           // Passed only to the vertical-layout metrics helper; the horizontal helper receives the
           // auto-width flag in its place.
           bool hasSurfaceSeries = 0 < all3DsderiesSurface.Count;

           // With no 3D series the listing and drawing are skipped, but the state restore after
           // this block still runs.
           if(all3DSeries.Count > 0)
           {
              // The box-wide layout is prepared once, before any per-cell metrics are requested.
              PrepareLegendBox3D(legendBox3D,
                 aParams.m_iViewWidth,
                 aParams.m_iViewHeight,
                 aParams.m_iOffsetX,
                 aParams.m_iOffsetY,
                 aParams.m_iTitleHeight,
                 false);

              // legendIndex points into series3DInView and advances only for entries that stand
              // for a series, while i points into legend3DArea and advances for every visited
              // cell.
              int legendIndex = 0;
              // Each entry carries its display text and a title flag; rectangles start empty here.
              List<LegendItemInfo3D> legend3DArea = new List<LegendItemInfo3D>();
              List<SeriesBase3D> series3DInView = new List<SeriesBase3D>();
              #region Check and set if categorization by type needed.
              {
                 // In type mode each group may be preceded by a title entry, enabled per group by
                 // aParams.m_bTitle1 to m_bTitle5; titles go only into legend3DArea, never into
                 // series3DInView.
                 if(legendBox3D.m_enumCategorization == LegendBox3DCategorization.SeriesType)
                 {
                    //Legend box categorization by type.
                    if(aParams.m_bTitle1 == true)
                    {
                       // The first group's title uses category text 3, the second text 2 and the
                       // third text 1, so flag number and text number differ for these groups.
                       legend3DArea.Add(new LegendItemInfo3D(legendBox3D.m_categoryText3, RectangleRD.Empty, true));
                    }
                    if(m_view3D.m_listPointLineSeries3D != null)
                    {
                       // Point-line series are sorted by m_iLegendBoxOrderIndex, while the other
                       // type groups sort by m_iLegendBoxPosition.
                       foreach(var series in
                           m_view3D.m_listPointLineSeries3D
                           .Where(x => x.m_bVisible)
                           .OrderBy(x => x.m_iLegendBoxOrderIndex))
                       {
                          legend3DArea.Add(new LegendItemInfo3D(series.m_title.m_strTitleText,
                             RectangleRD.Empty, false));
                          // Adding the series right after its text keeps both lists in the same
                          // relative order, which the render loop relies on to pair text with
                          // series.
                          series3DInView.Add(series);
                       }
                    }

                    //Bar series per X Axis.
                    if(aParams.m_bTitle2 == true)
                    {
                       legend3DArea.Add(new LegendItemInfo3D(legendBox3D.m_categoryText2, RectangleRD.Empty, true));
                    }
                    if(m_view3D.m_listBarSeries3D != null)
                    {
                       // Only visible bars that are not stacked per axis and use XY stacking get
                       // an entry in this mode; other bar series are left out of the legend.
                       foreach(var series in
                           m_view3D.m_listBarSeries3D
                           .Where(x => !x.m_bStackBarsPerAxis && x.m_barStackingMode == BarStackingMode.XY && x.m_bVisible)
                           .OrderBy(x => x.m_iLegendBoxPosition))
                       {
                          legend3DArea.Add(new LegendItemInfo3D(series.m_title.m_strTitleText,
                             RectangleRD.Empty, false));
                          series3DInView.Add(series);
                       }
                    }

                    //WaterfallSeries3D
                    if(aParams.m_bTitle3 == true)
                    {
                       legend3DArea.Add(new LegendItemInfo3D(legendBox3D.m_categoryText1, RectangleRD.Empty, true));
                    }
                    foreach(var series in
                        m_view3D.m_listWaterfallSeries3D
                        .Where(x => x.m_bVisible)
                        .OrderBy(x => x.m_iLegendBoxPosition))
                    {
                       legend3DArea.Add(new LegendItemInfo3D(series.m_title.m_strTitleText,
                          RectangleRD.Empty, false));
                       series3DInView.Add(series);
                    }

                    //Surface grid series.
                    if(aParams.m_bTitle4 == true)
                    {
                       legend3DArea.Add(new LegendItemInfo3D(legendBox3D.m_categoryText4, RectangleRD.Empty, true));
                    }
                    foreach(var series in
                        m_view3D.m_listSurfaceGridSeries3D
                        .Where(x => x.m_bVisible)
                        .OrderBy(x => x.m_iLegendBoxPosition))
                    {
                       legend3DArea.Add(new LegendItemInfo3D(series.m_title.m_strTitleText,
                          RectangleRD.Empty, false));
                       series3DInView.Add(series);
                    }

                    //Surface Mesh series.
                    if(aParams.m_bTitle5 == true)
                    {
                       legend3DArea.Add(new LegendItemInfo3D(legendBox3D.m_categoryText5, RectangleRD.Empty, true));
                    }
                    foreach(var series in
                         m_view3D.m_listSurfaceMeshSeries3D
                         .Where(x => x.m_bVisible)
                         .OrderBy(x => x.m_iLegendBoxPosition))
                    {
                       legend3DArea.Add(new LegendItemInfo3D(series.m_title.m_strTitleText,
                          RectangleRD.Empty, false));
                       series3DInView.Add(series);
                    }
                 }
                 else
                 {
                    //Legend box categorization by position.
                    foreach(var series in
                          all3DSeries
                           .Where(x => x.m_bVisible)
                           .OrderBy(x => x.m_iLegendBoxOrderIndex))
                    {
                       // Position mode adds no titles, so both lists have equal length and i and
                       // legendIndex move in lockstep; the text comes from GetDescriptionText
                       // rather than the series title.
                       legend3DArea.Add(new LegendItemInfo3D(series.GetDescriptionText(),
                          RectangleRD.Empty, false));
                       series3DInView.Add(series);
                    }
                 }
              }
              #endregion

              //Got labels and series in View area via loops. Calculate metrics and render.
              List<PrimitiveRenderingParam> fillRectangles = new List<PrimitiveRenderingParam>();
              // i and legendIndex live across all cells of the grid, so the walk carries on from
              // one cell to the next.
              int i = 0;
              // Set by the title helper for title entries and to true for series items; it decides
              // whether legendIndex advances.
              bool bCountSeries;

              // A layout value of 0 and HorizontalRowSpan both take the row-by-row path; every
              // other layout goes column by column.
              if(legendBox3D.m_layout == 0 || legendBox3D.m_layout == LegendBoxLayout.HorizontalRowSpan)
              {
                 // Vertical order.
                 var scrollbarH = legendBox3D.m_horizontalScrollBar != null ? (int)legendBox3D.m_horizontalScrollBar.Value : 0;
                 // Without a vertical scroll bar this path uses -2 as the offset, whereas the
                 // column-by-column path uses 0.
                 var scrollbarV = legendBox3D.m_verticalScrollBar != null ? (int)legendBox3D.m_verticalScrollBar.Value : -2;

                 // Cells are filled row by row, with the inner loop crossing the columns of one
                 // row, so at most m_viewsPerCol times m_viewsPerRow entries are visited and any
                 // beyond that are not drawn.
                 for(int curViewRow = 0; curViewRow < aParams.m_viewsPerCol; curViewRow++)
                 {
                    for(int curViewColumn = 0; curViewColumn < aParams.m_viewsPerRow; curViewColumn++)
                    {
                       // The break leaves only the inner loop, but the condition stays true, so
                       // each later row breaks at once. Because legendIndex is checked too, a
                       // title after the last series is not drawn, e.g. entries [T1, S1, T2] stop
                       // at T2 if the title helper left bCountSeries false.
                       if(i >= legend3DArea.Count || legendIndex >= series3DInView.Count)
                       {
                          break;
                       }
                       // The title helper draws the category heading into this cell and reports
                       // through bCountSeries whether the series cursor should move.
                       if(legend3DArea[i].m_bTitle == true)
                       {
                          //View categorization title here.
                          renderLegendBox3D_title(legendBox3D,
                              aParams.m_iViewWidth,
                              aParams.m_iViewHeight,
                              curViewColumn,
                              curViewRow,
                              aParams.m_iColumnCount,
                              aParams.m_viewHeightPercent,
                              scrollbarH,
                              scrollbarV,
                              aParams.m_iTitleHeight,
                              aParams.m_bScrollbarAddPixels,
                              legendBox3D.m_RectTabTitle,
                              legend3DArea,
                              i,
                              out bCountSeries,
                              fillRectangles);
                          //End View categorization title here.
                       }
                       else
                       {
                          //Render legendbox item here.
                          bCountSeries = true;
                          // The series is taken by legendIndex, not i; with titles present the two
                          // differ, e.g. after one title entry i is 1 while legendIndex is 0 for
                          // the first series.
                          var objInLegend = series3DInView[legendIndex];
                          RenderingDefinitions.ColorRD landmarkColor = legendBox3D.m_textColor;
                          // The is test only fails for a null entry, since the list is typed
                          // SeriesBase3D; without series title colors every item uses the box text
                          // color.
                          if(legendBox3D.m_bUseSeriesTitlesColors && objInLegend is SeriesBase3D)
                          {
                             landmarkColor = (objInLegend as SeriesBase3D).GetDefaultColor();
                          }
                          int actualWidth, actualHeight, viewWidthCrsSpan, viewWidthRowAdd, curViewColumnCorrectOffset, curViewRowCorrectOffset, paletteColumnOffset, paletteRowOffset;
                          // The helper turns cell position, scroll offsets and view sizes into the
                          // offsets and sizes used by the item renderers, and can raise the shared
                          // maximum number-label width through the ref argument.
                          PrepareLegendBox3DView(legendBox3D,
                          aParams.m_iViewWidth,
                          aParams.m_iViewHeight,
                          aParams.m_iTitleHeight,
                          scrollbarH,
                          scrollbarV,
                          curViewRow,
                          curViewColumn,
                          aParams.m_viewHeightPercent,
                          aParams.m_iColumnCount,
                          aParams.m_iMinSize,
                          aParams.m_bAutoHeightCalc,
                          hasSurfaceSeries,
                          out actualWidth,
                          out actualHeight,
                          out viewWidthCrsSpan,
                          out viewWidthRowAdd,
                          out curViewColumnCorrectOffset,
                          out curViewRowCorrectOffset,
                          out paletteColumnOffset,
                          out paletteRowOffset,
                          ref aParams.m_iMaxNumberLabelWidth);
                          // Point-line and bar series are drawn as plain items with optional
                          // checkbox; every other entry here is cast to SurfaceSeries3DBase and
                          // drawn with its palette.
                          if(series3DInView[legendIndex] is PointLineSeries3D
                              || series3DInView[legendIndex] is BarSeries3D)
                          {
                             renderLegendBox3D_pointSeries(
                              (LegendBoxBase)legendBox3D,
                              series3DInView[legendIndex],
                             legend3DArea[i].m_text,
                             landmarkColor,
                             aParams.m_performanceOptimization,
                              viewWidthCrsSpan,
                             viewWidthRowAdd,
                             legendBox3D.m_iCheckBoxSize,
                             curViewColumnCorrectOffset,
                             curViewRowCorrectOffset,
                             aParams.m_fNewDpiScale_1,
                             aParams.m_fNewDpiScale_2,
                             actualWidth,
                             actualHeight,
                             legendBox3D.m_bShowCheckboxes,
                             ref fillRectangles);
                          }
                          else
                          {
                             // The palette helper receives the value axis units title, or null
                             // when the axis has no units, plus visibility, contour and fill
                             // settings and the running label-size maximums, which later items
                             // then see updated.
                             var objInLegend2 = series3DInView[legendIndex] as SurfaceSeries3DBase;

                             // Surface.
                             renderLegendBox3D_paletteSeries2(
                              paletteColumnOffset,
                              paletteRowOffset,
                              viewWidthCrsSpan,
                              viewWidthRowAdd,
                              objInLegend2,
                              aParams.m_performanceOptimization,
                              objInLegend2.m_bVisible,
                              objInLegend2.m_bShowInLegendBox,
                              objInLegend2.m_dContourLineWidth,
                              objInLegend2.ContourLineType,
                              objInLegend2.m_fillStyle,
                              objInLegend2.m_title,
                              objInLegend2.m_palette,
                              objInLegend2.ValueAxis.m_units != null ? objInLegend2.ValueAxis.m_units.m_strTitleText : null,
                              4,
                              aParams.m_fPaletteScale,
                              ref aParams.m_iMaxNumberLabelWidth,
                              ref aParams.m_iMaxUnitsLabelWidth,
                              ref aParams.m_iMaxLabelHeight,
                              legend3DArea,
                              fillRectangles,
                              legendBox3D,
                              true
                              );
                          }
                       }
                       // For title entries the helper's result decides this; series items always
                       // advance the series cursor.
                       if(bCountSeries == true)
                       {
                          //Only in series legend items.
                          legendIndex++;
                       }
                       // i advances for every visited cell, so each cell consumes exactly one
                       // entry.
                       i++;
                    }
                 }
                 ////Render plots from buffer.
                 var parentRectLegend = CalculateLegendBoxRect(legendBox3D, false);
                 {
                    // Geometry queued by every cell is drawn in one tri-strip call with the
                    // viewport set to the legend box rectangle; an empty or zero-sized rectangle
                    // skips drawing, leaving the queued rectangles undrawn.
                    if(parentRectLegend.Height > 0
                && parentRectLegend.Width > 0)
                    {
                       // The current viewport is saved and restored so later drawing is not
                       // confined to the legend area.
                       var vr = m_rd.GetViewport();
                       m_rd.SetViewPort(parentRectLegend);
                       m_rd.RenderTriStripArray(fillRectangles, false);
                       m_rd.SetViewPort(vr);
                    }
                 }
                 //End Render plots from buffer.
              }
              else
              {
                 //Horizontal order.
                 var scrollbarH = legendBox3D.m_horizontalScrollBar != null ? (int)legendBox3D.m_horizontalScrollBar.Value : 0;
                 // Here a missing vertical scroll bar gives an offset of 0.
                 var scrollbarV = legendBox3D.m_verticalScrollBar != null ? (int)legendBox3D.m_verticalScrollBar.Value : 0;
                 // Cells are filled column by column, the inner loop walking down one column
                 // before moving right; the same cursors and break rules as the row path apply.
                 for(int curViewColumn = 0; curViewColumn < aParams.m_viewsPerRow; curViewColumn++)
                 {
                    for(int curViewRow = 0; curViewRow < aParams.m_viewsPerCol; curViewRow++)
                    {
                       if(i >= legend3DArea.Count || legendIndex >= series3DInView.Count)
                       {
                          break;
                       }
                       if(legend3DArea[i].m_bTitle == true)
                       {
                          //View categorization title here.
                          renderLegendBox3D_title(legendBox3D,
                              aParams.m_iViewWidth,
                              aParams.m_iViewHeight,
                              curViewColumn,
                              curViewRow,
                              aParams.m_iColumnCount,
                              aParams.m_viewHeightPercent,
                              scrollbarH,
                              scrollbarV,
                              aParams.m_iTitleHeight,
                              aParams.m_bScrollbarAddPixels,
                              legendBox3D.m_RectTabTitle,
                              legend3DArea,
                              i,
                              out bCountSeries,
                              fillRectangles);
                          //End View categorization title here.
                       }
                       else
                       {
                          //Render legendbox item here.
                          bCountSeries = true;
                          // No type test is made here; any series supplies its default color when
                          // series title colors are on.
                          var legendBoxTextColor = legendBox3D.m_textColor;
                          if(legendBox3D.m_bUseSeriesTitlesColors)
                          {
                             legendBoxTextColor = series3DInView[legendIndex].GetDefaultColor();
                          }
                          int actualWidth, actualHeight, viewWidthCrsSpan, viewWidthRowAdd, curViewColumnCorrectOffset, curViewRowCorrectOffset, paletteColumnOffset, paletteRowOffset;
                          // The horizontal helper takes the auto-width flag in place of
                          // hasSurfaceSeries.
                          PrepareLegendBox3DViewHorizontal(legendBox3D,
                          aParams.m_iViewWidth,
                          aParams.m_iViewHeight,
                          aParams.m_iTitleHeight,
                          scrollbarH,
                          scrollbarV,
                          curViewRow,
                          curViewColumn,
                          aParams.m_viewHeightPercent,
                          aParams.m_iColumnCount,
                          aParams.m_iMinSize,
                          aParams.m_bAutoHeightCalc,
                          aParams.m_bAutoWidthCalc,
                          out actualWidth,
                          out actualHeight,
                          out viewWidthCrsSpan,
                          out viewWidthRowAdd,
                          out curViewColumnCorrectOffset,
                          out curViewRowCorrectOffset,
                          out paletteColumnOffset,
                          out paletteRowOffset,
                          ref aParams.m_iMaxNumberLabelWidth);
                          // Other series are drawn only when they have a value axis, through the
                          // palette helper that also takes the strip size and whether the value
                          // axis is reversed; an entry that is neither draws nothing, yet both
                          // cursors still advance, leaving its cell empty.
                          if(series3DInView[legendIndex] is PointLineSeries3D
                              || series3DInView[legendIndex] is BarSeries3D)
                          {
                             //Point series are addressed from parent buffer.
                             renderLegendBox3D_pointSeries(
                              (LegendBoxBase)legendBox3D,
                              series3DInView[legendIndex],
                              legend3DArea[i].m_text,
                             legendBoxTextColor,
                             aParams.m_performanceOptimization,
                              viewWidthCrsSpan,
                             viewWidthRowAdd,
                             legendBox3D.m_iCheckBoxSize,
                             curViewColumnCorrectOffset,
                             curViewRowCorrectOffset,
                             aParams.m_fNewDpiScale_1,
                             aParams.m_fNewDpiScale_2,
                             actualWidth,
                             actualHeight,
                             legendBox3D.m_bShowCheckboxes,
                             ref fillRectangles);
                          }
                          else if(series3DInView[legendIndex].ValueAxis != null)
                          {
                             //Palette series are addressed via own buffer.
                             var objInLegend2 = series3DInView[legendIndex] as SurfaceSeries3DBase;
                             // Surface.
                             renderLegendBox3D_paletteSeries(
                                 paletteColumnOffset,
                                 paletteRowOffset,
                                 objInLegend2,
                                 aParams.m_performanceOptimization,
                                 aParams.m_iPaletteStripSize,
                                 objInLegend2.ValueAxis.m_bReversed,
                                 viewWidthCrsSpan,
                                 viewWidthRowAdd,
                                 objInLegend2.m_bVisible,
                                 objInLegend2.m_bShowInLegendBox,
                                 objInLegend2.m_dContourLineWidth,
                                 objInLegend2.ContourLineType,
                                 objInLegend2.m_fillStyle,
                                 objInLegend2.m_title,
                                 objInLegend2.m_palette,
                                 objInLegend2.ValueAxis.m_units != null ? objInLegend2.ValueAxis.m_units.m_strTitleText : null,
                                 4,
                                 aParams.m_fPaletteScale,
                                 ref aParams.m_iMaxNumberLabelWidth,
                                 ref aParams.m_iMaxUnitsLabelWidth,
                                 ref aParams.m_iMaxLabelHeight,
                                 legend3DArea,
                                 fillRectangles,
                                 legendBox3D
                                 );
                          }
                       }
                       // Same cursor rule as the row path: titles advance legendIndex only when
                       // the helper says so.
                       if(bCountSeries == true)
                       {
                          //Only in series legend items.
                          legendIndex++;
                       }
                       i++;
                    }
                 }

                 //Render plots from buffer.
                 var parentRectLegend = CalculateLegendBoxRect(legendBox3D, false);
                 {
                    // Same batched draw as the row path, clipped to the legend box rectangle and
                    // skipped when it has no area.
                    if(parentRectLegend.Height > 0
                && parentRectLegend.Width > 0)
                    {
                       var vr = m_rd.GetViewport();
                       m_rd.SetViewPort(parentRectLegend);
                       m_rd.RenderTriStripArray(fillRectangles, false);
                       m_rd.SetViewPort(vr);
                    }
                    //End Render plots from buffer.
                 }
              }
           }

           //Release Z-buffer.
           if(m_view3D.m_bUseFlatShading == true)
           {
              //Set flat shading mode.
              m_rd.SetRenderStateValue<RenderStateValue>(RenderStateID.RS_SHADEMODE, RenderingEngineHelperFunctions.ShadeModeToVal(ShadeMode.Flat));
           }
           // The viewport is reset to an empty rectangle, not to one saved earlier.
           m_rd.SetViewPort(RectangleRD.Empty);
           // Depth testing, disabled at the start for drawing the legend content, is turned back
           // on for later drawing.
           m_rd.EnableDepthTest(true);
        }

        /// <summary>
        #endregion

    }
}

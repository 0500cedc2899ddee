/*
 * Draws the XY view and map content of the chart through the GDI renderer held in m_rdGDI.
 * Sweep-page rendering walks an X axis's list of visible ranges. For each range it temporarily
 * rewrites the chart and view margins from the range's draw rectangle and picks a clip rectangle.
 * It then calls RenderPageGDI, which draws grids, annotations, cursors, bands, series and markers
 * under that clip in a fixed back-to-front order. The range loops save the margins before drawing
 * and write them back afterwards. Map helpers draw backgrounds, tile layers and a credit
 * annotation, restoring the renderer's transform or clip around their work, and the finalization
 * method flushes and releases the renderer.
 */
namespace ElvaRo.WPF.BindableCharting
{
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows.Media;
    using System.Collections.Generic;
    using System.Linq;
    using System.Timers;
    using System.Windows;
    using System.Windows.Automation.Peers;
    using System.Windows.Controls;
    using System.Windows.Media.Imaging;
    using ElvaRo.RenderingDefinitions;
    using ElvaRo.RenderingEngine;
    using ElvaRo.Common;
    using ElvaRo.Common.InternalEnums;
    using ElvaRo.Common.InternalExtensions;
    using ElvaRo.Licensing;
    using ElvaRo.RenderingEngines.Gdi;
    using ElvaRo.WPF.BindableCharting.Annotations;
    using ElvaRo.WPF.BindableCharting.Axes;
    using ElvaRo.WPF.BindableCharting.Maps;
    using ElvaRo.WPF.BindableCharting.Views.ViewXY;
    using System.Windows.Threading;
    using ElvaRo.WPF.BindableCharting.Titles;

    #region chart-class-start

    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        #region internal renderers

        #region GDI
        /// <summary>
        /// Renders annotations to currently chosen device context.
        /// </summary>
        private void RenderAnnotationsGDI(AxisX axisX,
                                          int sweepPageIndex,
                                          int sweepPageCount,
                                          List<AxisRange> listVisibleRange,
                                          bool renderBehindSeries,
                                          bool renderBehindAxes)
        {
            // A null or empty range list draws nothing and leaves margins and clip untouched.
            // Otherwise the whole annotation pass below repeats once per visible range, so an
            // annotation without an X axis is drawn once for each range.
            if (listVisibleRange != null && 0 < listVisibleRange.Count)
            {
                // back up margins
                int marginLeft = m_iMarginLeft;
                int marginRight = m_iMarginRight;

                // viewXY
                int iViewXYMarginLeft = m_viewXY.m_iMarginLeft;
                int iViewXYMarginRight = m_viewXY.m_iMarginRight;

                // The renderer's clip is captured before the per-range drawing so it can be put
                // back once every range is done.
                RectangleRD rectDrawArea = m_rdGDI.GetClipRect();

                // Computed once for the page. When enabled scale breaks overlap, each range gets
                // its own clip narrowed to its draw rectangle instead of the axis's shared page
                // clip.
                bool hasOverlappingScaleBreaks = axisX.HasOverlappingEnabledScaleBreaks(sweepPageIndex);

                for (int i = 0; i < listVisibleRange.Count; i++)
                {
                    AxisRange VisibleRange = listVisibleRange[i];

                    // Margins are derived from the range's draw rectangle and stay in effect while
                    // this range is drawn. Example: client width 800, DrawRectangle Left 60 and
                    // Right 740 give a left margin of 60 and a right margin of 800 - 740 = 60.
                    m_iMarginLeft = m_viewXY.m_iMarginLeft = (int)VisibleRange.DrawRectangle.Left;
                    m_iMarginRight = m_viewXY.m_iMarginRight = (int)(m_iClientSizeW - VisibleRange.DrawRectangle.Right);

                    RectangleRD rectDrawArea2;
                    if (sweepPageIndex == 0)
                    {
                        // Records which range is active for page 0; the page-1 branch writes
                        // m_iVisibleRangeIndex1 instead, so each page keeps its own index.
                        axisX.m_iVisibleRangeIndex0 = i;

                        // With overlapping breaks the clip spans just this range horizontally and
                        // the page-0 clip vertically. The page-1 branch below also takes its Y and
                        // height from m_rectClipSweepPage0.
                        if (hasOverlappingScaleBreaks)
                        {
                            // create proper clip rect according to scale breaks.
                            rectDrawArea2 = new RectangleRD((int)VisibleRange.DrawRectangle.X, 
                                                              (int)axisX.m_rectClipSweepPage0.Y,
                                                              (int)VisibleRange.DrawRectangle.Width,
                                                              (int)axisX.m_rectClipSweepPage0.Height);
                        }
                        else
                        {
                            rectDrawArea2 = axisX.m_rectClipSweepPage0;
                        }
                    }
                    else
                    {
                        axisX.m_iVisibleRangeIndex1 = i;

                        if (hasOverlappingScaleBreaks)
                        {
                            // create proper clip rect according to scale breaks.
                            rectDrawArea2 = new RectangleRD((int)VisibleRange.DrawRectangle.X,
                                                              (int)axisX.m_rectClipSweepPage0.Y,
                                                              (int)VisibleRange.DrawRectangle.Width,
                                                              (int)axisX.m_rectClipSweepPage0.Height);
                        }
                        else
                        {
                            rectDrawArea2 = axisX.m_rectClipSweepPage1;
                        }
                    }

                    // The range is re-read from UpdateAxisSettingsAndActiveAxisRange using the
                    // page and the range index set above, and this returned range is what
                    // axis-bound annotations receive.
                    VisibleRange = UpdateAxisSettingsAndActiveAxisRange(
                                                                        sweepPageIndex,
                                                                        axisX,
                                                                        i
                                                                        );

                    var annotations = m_viewXY.m_listAnnotations;
                    if (annotations != null)
                    {
                        // An annotation is drawn only if it is visible, its behind flag equals
                        // renderBehindSeries and its behind-axes flag equals renderBehindAxes.
                        // Axis-bound annotations draw only for their own axis; unbound ones use
                        // the first X axis's minimum and maximum and get no range argument.
                        foreach (AnnotationXY annotation in annotations ?? EmptyList<AnnotationXY>.Value)
                        {
                            if (annotation.m_bVisible && annotation.m_bBehind == renderBehindSeries && annotation.m_bRenderBehindAxes == renderBehindAxes)
                            {
                                if (annotation.m_axisX != null)
                                {
                                    if (annotation.m_axisX == axisX)
                                    {
                                        DrawAnnotationGDI(annotation.m_axisX.m_dMinimum,
                                                        annotation.m_axisX.m_dMaximum,
                                                        sweepPageIndex,
                                                        sweepPageCount,
                                                        rectDrawArea2,
                                                        annotation,
                                                        VisibleRange);
                                    }
                                }
                                else
                                {
                                    // Indexing element 0 requires m_listXAxes to hold at least one
                                    // axis whenever an unbound annotation passes the filter.
                                    DrawAnnotationGDI(m_viewXY.m_listXAxes[0].m_dMinimum,
                                                        m_viewXY.m_listXAxes[0].m_dMaximum,
                                                        sweepPageIndex,
                                                        sweepPageCount,
                                                        rectDrawArea2,
                                                        annotation);
                                }
                            }
                        }
                    }
                }


                // restore back.
                m_iMarginLeft = marginLeft;
                // Restored after the loop, so callers see the margins and clip as they were before
                // the per-range rewrite.
                m_iMarginRight = marginRight;
                m_viewXY.m_iMarginLeft = iViewXYMarginLeft;
                m_viewXY.m_iMarginRight = iViewXYMarginRight;

                m_rdGDI.SetClipRect(rectDrawArea);
            }
        }

        /// <summary>
        /// sweeps "sweep-pages" (screens worth drawing) over the collection of data-points
        /// </summary>
        /// <param name="sweepPageIndex"> current "sweep-page index" </param>
        /// <param name="sweepPageCount"> how many "sweep-pages" will be drawn in total </param>
        /// <param name="bDrawIntensitySeries"> whether to draw the intesity series at all </param>
        /// <param name="bDrawAllXGridsInBackgroundOrFront"> whether to draw even all of the xGrids in first sweep page or not </param>
        /// <param name="iXIndex"> X-axis index being drawn </param>
        private void RenderSweepPagesGDI(int sweepPageIndex,
                                         int sweepPageCount,
                                         bool bDrawIntensitySeries,
                                         bool bDrawAllXGridsInBackgroundOrFront,
                                         int iXIndex,
                                         AxisX axisX,
                                         List<AxisRange> listVisibleRange)
        {
            // Same range walk as the annotation overload: a null or empty list draws nothing and
            // changes no margins.
            if (listVisibleRange != null && 0 < listVisibleRange.Count)
            {
                // back up margins
                int marginLeftBackup = m_iMarginLeft;
                int marginRightBackup = m_iMarginRight;

                // viewXY
                int iViewXYMarginLeftBackup = m_viewXY.m_iMarginLeft;
                int iViewXYMarginRightBackup = m_viewXY.m_iMarginRight;

                bool hasOverlappingEnabledScaleBreaks = axisX.HasOverlappingEnabledScaleBreaks(sweepPageIndex);

                // Axis and series draw data are freed and the Y axis top and height updated once,
                // before any range is drawn. Every range in this call therefore starts from the
                // same freed data and updated Y extents.
                FreeAxesDrawData();
                FreeAllSeriesDrawData();
                m_viewXY.UpdateYAxisTopAndHeight();

                for (int i = 0; i < listVisibleRange.Count; i++)
                {
                    AxisRange VisibleRange = listVisibleRange[i];

                    // Same margin derivation as in RenderAnnotationsGDI; the values stay in effect
                    // for the RenderPageGDI call below.
                    m_iMarginLeft = m_viewXY.m_iMarginLeft = (int)VisibleRange.DrawRectangle.Left;
                    m_iMarginRight = m_viewXY.m_iMarginRight = (int)(m_iClientSizeW - VisibleRange.DrawRectangle.Right);

                    RectangleRD rectClipPage;
                    if (sweepPageIndex == 0)
                    {
                        axisX.m_iVisibleRangeIndex0 = i;
                        if (hasOverlappingEnabledScaleBreaks)
                        {
                            // create proper clip rect according to scale breaks.
                            rectClipPage = new RectangleRD((int)VisibleRange.DrawRectangle.X,
                                                             (int)axisX.m_rectClipSweepPage0.Y,
                                                             (int)VisibleRange.DrawRectangle.Width,
                                                             (int)axisX.m_rectClipSweepPage0.Height);
                        }
                        else
                        {
                            rectClipPage = axisX.m_rectClipSweepPage0;
                        }
                    }
                    else
                    {
                        axisX.m_iVisibleRangeIndex1 = i;
                        if (hasOverlappingEnabledScaleBreaks)
                        {
                            // create proper clip rect according to scale breaks.
                            rectClipPage = new RectangleRD((int)VisibleRange.DrawRectangle.X,
                                                             (int)axisX.m_rectClipSweepPage0.Y,
                                                             (int)VisibleRange.DrawRectangle.Width,
                                                             (int)axisX.m_rectClipSweepPage0.Height);
                        }
                        else
                        {
                            rectClipPage = axisX.m_rectClipSweepPage1;
                        }
                    }

                    // The range minimum is passed both as minimum and as firstValueToDraw. The
                    // index i is passed as the range index so RenderPageGDI fetches the same
                    // active range.
                    RenderPageGDI(sweepPageIndex, sweepPageCount, bDrawIntensitySeries, bDrawAllXGridsInBackgroundOrFront, iXIndex, VisibleRange.Minimum, VisibleRange.Maximum, VisibleRange.Minimum, rectClipPage, axisX, i);
                }

                // restore 
                m_iMarginLeft = marginLeftBackup;
                // The view margins are set back here from their own backups. RenderPageGDI, on
                // each return, sets the view margins equal to the chart margins, so this restore
                // overwrites that.
                m_iMarginRight = marginRightBackup;
                m_viewXY.m_iMarginLeft = iViewXYMarginLeftBackup;
                m_viewXY.m_iMarginRight = iViewXYMarginRightBackup;
            }
        }

        /// <summary>
        /// Draws one visible range of one sweep page in layers from back to front. The order is: X
        /// grid unless grids are batched, behind annotations, behind cursors, polygons, bands,
        /// constant lines and line collections, then bars, then intensity series and map points.
        /// After those come the front series, lines, bands, polygons, polygon titles, event
        /// markers, cursors and front annotations.
        /// </summary>
        private void RenderPageGDI(int sweepPageIndex,
                                   int sweepPageCount,
                                   bool drawIntensitySeries,
                                   bool drawAllXGridsInBackgroundOrFront,
                                   int xAxisIndex,
                                   double minimum,
                                   double maximum,
                                   double firstValueToDraw, RectangleRD rectClipPage,
                                   AxisX axisX, int rangeIndex)
        {
            // Client width and margins are cached because the drawing below runs with this range's
            // margins. Both the early return and the normal end write the cached values back.
            int iClientSizeWCache = m_iClientSizeW;
            int marginLeftBackup = m_iMarginLeft;
            int marginRightBackup = m_iMarginRight;

            bool hasOverlappingEnabledScaleBreaks = axisX.HasOverlappingEnabledScaleBreaks(sweepPageIndex);

            // Fetches the active range for this page and rangeIndex. It is handed to the grid,
            // annotation and bar drawing, while bands receive rangeIndex itself.
            AxisRange axisRange = UpdateAxisSettingsAndActiveAxisRange(
                                                                        sweepPageIndex,
                                                                        axisX,
                                                                        rangeIndex
                                                                        );
            #region rendering in batches

            // When drawAllXGridsInBackgroundOrFront is set, this page's grid is skipped. Otherwise
            // the grid is drawn and the clip is then set to the page rectangle for the layers that
            // follow.
            if (!drawAllXGridsInBackgroundOrFront)
            {
                DrawXGridGDI(axisX, sweepPageIndex, sweepPageCount, minimum, maximum, xAxisIndex, axisRange);
                m_rdGDI.SetClipRect(rectClipPage);
            }

            // The parameter order is behindAxes, then behindSeries, so this pass takes annotations
            // flagged both behind axes and behind series.
            RenderAnnotationsGDI(axisX, minimum, maximum, sweepPageIndex, sweepPageCount, rectClipPage, true, true, axisRange);

            // A page narrower than one pixel draws nothing more. State is restored as at the
            // normal end, but the clip is not set to RectangleRD.Empty on this path.
            if (rectClipPage.Width < 1)
            {
                // restore
                m_iClientSizeW = iClientSizeWCache;
                m_iMarginLeft = marginLeftBackup;
                m_iMarginRight = marginRightBackup;
                m_viewXY.m_iMarginLeft = m_iMarginLeft;
                m_viewXY.m_iMarginRight = m_iMarginRight;
                return;
            }

            // Second annotation pass: behindAxes false, behindSeries true.
            RenderAnnotationsGDI(axisX, minimum, maximum, sweepPageIndex, sweepPageCount, rectClipPage, false, true, axisRange);

            // The behind-layer group runs only when this _featureNumbers entry is positive. The
            // same entry also gates intensity series and the whole front-layer group below.
            if (_featureNumbers[10 - 2] > 0)
            {
                m_rdGDI.SetClipRect(rectClipPage);
                // Cursors are drawn twice per page, here with true and near the end with false,
                // each under its own clip.
                DrawCursorsGDI(axisX, minimum, maximum, true, sweepPageIndex);

                // The clip is set again after the cursors, before polygons, bands, constant lines
                // and line collections filtered to the behind layer.
                m_rdGDI.SetClipRect(rectClipPage);
                DrawPolygonSeriesGDI(axisX, SeriesDrawingOrderFilter.Behind, minimum, maximum, sweepPageIndex, rectClipPage);
                DrawBands(false, axisX, SeriesDrawingOrderFilter.Behind, minimum, maximum, sweepPageIndex, rectClipPage, rangeIndex);
                DrawConstantLinesGDI(axisX, SeriesDrawingOrderFilter.Behind, sweepPageIndex, rectClipPage);
                DrawLineCollectionsGDI(axisX, minimum, maximum, sweepPageIndex, rectClipPage, true, hasOverlappingEnabledScaleBreaks);

                // Bars draw only when the page index is not 1 and the page count is not 2. A
                // single page (index 0, count 1) draws them; with a count of 2, neither page does.
                if (sweepPageIndex != 1 && sweepPageCount != 2)
                {
                    DrawBarSeriesGDI(axisX, rectClipPage, axisRange);
                }
            }

            m_rdGDI.SetClipRect(rectClipPage);
            // Intensity series and map points sit between the behind and front layers. Map points
            // are gated by a separate _featureNumbers entry.
            if (drawIntensitySeries)
            {
                if (_featureNumbers[10 - 2] > 0)
                {
                    DrawIntensitySeriesGDI(axisX, minimum, maximum, sweepPageIndex, firstValueToDraw, sweepPageCount, hasOverlappingEnabledScaleBreaks);
                }
                if (_featureNumbers[11 - 2] > 0)
                {
                    DrawMapPointsGDI(axisX);
                }
                // The same page-index and page-count condition as for bars decides whether the
                // page clip is set again here.
                if (sweepPageIndex != 1 && sweepPageCount != 2)
                 {
                    m_rdGDI.SetClipRect(rectClipPage);
                 }
            }

            if (_featureNumbers[10 - 2] > 0)
            {
                // Front layer, drawn in this order so later items paint over earlier ones:
                // high-low, stock with true, line, the three block-based lists, digital lines,
                // stock with false, then front line collections and constant lines.
                DrawHighLowSeriesGDI(axisX, minimum, maximum, sweepPageIndex, firstValueToDraw, sweepPageCount, false);

                DrawStockSeriesGDI(axisX, minimum, maximum, sweepPageIndex, firstValueToDraw, sweepPageCount, true);
                DrawLineSeriesGDI(axisX, minimum, maximum, sweepPageIndex, firstValueToDraw, sweepPageCount);
                // The sample-data, lite line and lite freeform series lists are each converted
                // with ToBlockSeriesList and go through the same DrawBlockSeriesGDI path.
                DrawBlockSeriesGDI(m_viewXY.m_listSampleDataBlockSeries.ToBlockSeriesList(), axisX, minimum, maximum, sweepPageIndex, sweepPageCount);
                DrawBlockSeriesGDI(m_viewXY.m_listLiteLineSeries.ToBlockSeriesList(), axisX, minimum, maximum, sweepPageIndex, sweepPageCount);
                DrawBlockSeriesGDI(m_viewXY.m_listLiteFreeformLineSeries.ToBlockSeriesList(), axisX, minimum, maximum, sweepPageIndex, sweepPageCount);
                DrawDigitalLineSeries(axisX, minimum, maximum, sweepPageIndex, sweepPageCount, true);
                DrawStockSeriesGDI(axisX, minimum, maximum, sweepPageIndex, firstValueToDraw, sweepPageCount, false);
                DrawLineCollectionsGDI(axisX, minimum, maximum, sweepPageIndex, rectClipPage, false, hasOverlappingEnabledScaleBreaks);
                DrawConstantLinesGDI(axisX, SeriesDrawingOrderFilter.OnFront, sweepPageIndex, rectClipPage);

                // Keeps the page's X and width but spans from 0 to the full client height. Event
                // markers and cursors drawn under it are therefore not cut at the page clip's top
                // and bottom.
                RectangleRD rectClipPageNoSegmentHeight = new RectangleRD(rectClipPage.X, 0, rectClipPage.Width, m_iClientSizeH);
                
                m_rdGDI.SetClipRect(rectClipPage);
                DrawBands(false, axisX, SeriesDrawingOrderFilter.OnFront, minimum, maximum, sweepPageIndex, rectClipPage, rangeIndex);
                DrawPolygonSeriesGDI(axisX, SeriesDrawingOrderFilter.OnFront, minimum, maximum, sweepPageIndex, rectClipPage);

                // Polygon series titles gathered in m_listPolygonSeriesTitles are drawn after the
                // front polygons, under the page clip.
                foreach (BatchTextDrawItem p in m_viewXY.m_listPolygonSeriesTitles)
                {
                    DrawPolygonSeriesTitleGDI(rectClipPage, p);
                }
                m_rdGDI.SetClipRect(rectClipPageNoSegmentHeight);
                DrawChartEventMarkersGDI(axisX, minimum, maximum, sweepPageIndex);
                m_rdGDI.SetClipRect(rectClipPageNoSegmentHeight);
                DrawCursorsGDI(axisX, minimum, maximum, false, sweepPageIndex);
                
                // Last annotation pass: behindAxes true, behindSeries false.
                RenderAnnotationsGDI(axisX, minimum, maximum, sweepPageIndex, sweepPageCount, rectClipPage, true, false, axisRange);
            }

            #endregion

            m_rdGDI.SetClipRect(RectangleRD.Empty);

            // restore back.
            m_iClientSizeW = iClientSizeWCache;
            m_iMarginLeft = marginLeftBackup;
            m_iMarginRight = marginRightBackup;
            // View margins are set equal to the restored chart margins, not to separate view
            // backups. RenderSweepPagesGDI, which keeps its own backups, overwrites them
            // afterwards.
            m_viewXY.m_iMarginLeft = m_iMarginLeft;
            m_viewXY.m_iMarginRight = m_iMarginRight;
        }

        /// <summary>
        /// draw all XAxis grids in a batch between the sweep pages
        /// </summary>
        private void DrawXAxisGridsInBatchGDI(int axisCount)
        {
            // Draws the grid of each of the first axisCount X axes for page 0, with a sweep count
            // of 1, outside the per-page rendering.
            for (int xAxisIndex = 0; xAxisIndex < axisCount; xAxisIndex++)
            {
                AxisX axisX = m_viewXY.m_listXAxes[xAxisIndex];

                // draw grid segment
                Int32 gridSegmentIndex = axisX.m_iGridSegmentIndex;
                bool bDrewSegment = false;

                // The clip is reset to GDIRectFEmpty first, so an axis whose segment index is out
                // of range does not inherit the previous axis's segment clip.
                m_rdGDI.SetClipRect(GDIRectFEmpty);

                // if the axis belongs to a valid grid segment, clip to that segment
                if (0 <= gridSegmentIndex && gridSegmentIndex < m_viewXY.m_drawRoundGsdi.SegmentCount)
                {
                    // m_rectClipSweepPage0 is rebuilt and stored on the axis, where the sweep-page
                    // renderers read it as the page-0 clip. The segment clip keeps that
                    // rectangle's left and width and takes its vertical span from the segment
                    // arrays. Example: tops 40 and bottoms 240 give a clip 200 high starting at y
                    // 40.
                    axisX.m_rectClipSweepPage0 = MakeInitialClippingRectangleForXAxis(axisX);
                    RectangleRD rectGridSegmentClip = new RectangleRD(
                                                                axisX.m_rectClipSweepPage0.Left,
                                                                m_viewXY.m_drawRoundGsdi.SegmentTops[gridSegmentIndex],
                                                                axisX.m_rectClipSweepPage0.Width,
                                                                m_viewXY.m_drawRoundGsdi.SegmentBottoms[gridSegmentIndex] - m_viewXY.m_drawRoundGsdi.SegmentTops[gridSegmentIndex]);
                    m_rdGDI.SetClipRect(rectGridSegmentClip);
                    bDrewSegment = true;
                }
                // A missing or empty list falls to the else branch, which draws over the full axis
                // range.
                if (axisX.m_drawingSettings.ListVisibleRangePage0 != null && 0 < axisX.m_drawingSettings.ListVisibleRangePage0.Count)
                {
                    for (int i = 0; i < axisX.m_drawingSettings.ListVisibleRangePage0.Count; i++)
                    {
                        // Each range sets m_iVisibleRangeIndex0 before DrawXGridGDI, as the
                        // sweep-page loop does for page 0.
                        axisX.m_iVisibleRangeIndex0 = i;
                        var page0 = axisX.m_drawingSettings.ListVisibleRangePage0;
                        DrawXGridGDI(axisX, 0, 1, page0[i].Minimum, page0[i].Maximum, xAxisIndex, page0[i]);
                    }
                }
                else
                {
                    axisX.m_iVisibleRangeIndex0 = 0;
                    // Without a range list, the grid spans the axis's own minimum to maximum, with
                    // range index 0 and no range object.
                    DrawXGridGDI(axisX, 0, 1, axisX.m_dMinimum, axisX.m_dMaximum, xAxisIndex, null);
                }
                // The clip is cleared only when a segment clip was set for this axis.
                if (bDrewSegment)
                {
                    m_rdGDI.SetClipRect(RectangleRD.Empty);
                }
            }
        }
        #endregion

        /// <summary>
        /// Ends a GDI draw: the optional licensing text, then engine delegates are cleared,
        /// buffered drawing is flushed and the renderer is released. Flush has to run before
        /// m_rdGDI is nulled. After this, code that uses m_rdGDI needs a new renderer, and
        /// DrawMapGeometryGDI returns early on null.
        /// </summary>
        private void DrawChartGdiNagAndFinalization(Destination destination, bool nag)
        {
            if (nag)
            {
                DrawLicensingNagGdi("The current license does not allow ViewXY.");
            }

            UpdateEngineDelegates(null);

            // finalization
            m_rdGDI.Flush();
            m_rdGDI = null;
            m_destinationGDI = destination;

            // Series draw data is freed and title positions are reset once drawing has ended.
            this.m_viewXY.FreeAllSeriesDrawData(false);
            ResetTitlePosition();
            // if any of the margins used sourceobject-base sizing/positioning for any title, then these values
            // need to be marked as dirty, so that they get computed on next render.
            ClearMarginSourceObjectData();
        }

        /// <summary>
        /// Scales only width and height by the DPI coefficients when the chart is DPI aware; X and
        /// Y are kept. The cast truncates: a width of 101 with coefficient 1.25 gives 126.25,
        /// stored as 126.
        /// </summary>
        private RectangleRD GetDPIRectangle(RectangleRD rect)
        {
            var dpiRectangle = rect;
            if (m_bIsDPIAware)
            {
                dpiRectangle.Width = (int)(rect.Width * m_fDPIXCoeff);
                dpiRectangle.Height = (int)(rect.Height * m_fDPIYCoeff);
            }
            return dpiRectangle;
        }

        /// <summary>
        /// Renders annotations to currently chosen device context.
        /// </summary>
        private void RenderAnnotationsGDI(
            AxisX axisX,
            double xMin,
            double xMax,
            int sweepPageIndex,
            int sweepPageCount,
            RectangleRD clipRectangle,
            bool behindAxes,
            bool behindSeries,
            AxisRange ar = null
            )
        {
            // Collects the batch texts of grouped annotations into one list. They are drawn with a
            // single DrawRotatedStringBatch call after every matching annotation has been drawn.
            List<BatchTextDrawItem> unifiedBatchDrawList = new List<BatchTextDrawItem>();
            foreach (AnnotationXY annotation in m_viewXY.m_listAnnotations)
            {
                if (annotation != null)
                {
                    // Owners are set on every annotation in the list, matching or not, before the
                    // filter is applied.
                    annotation.SetSubNodeOwners(m_viewXY);
                }
                // Unlike the range-list overload, this one draws only annotations bound to axisX.
                // An annotation without an axis never matches a non-null axisX here.
                if (annotation.m_bVisible && annotation.m_axisX == axisX && annotation.m_bBehind == behindSeries && annotation.m_bRenderBehindAxes == behindAxes)
                {
                    // Batch texts are cleared before drawing, so the list holds only this draw's
                    // texts.
                    annotation.m_listBatchTexts.Clear();
                    // Texts are collected only when the draw returns a non-empty rectangle and the
                    // annotation has layer grouping on.
                    if (DrawAnnotationGDI(xMin,
                                            xMax,
                                            sweepPageIndex,
                                            sweepPageCount,
                                            clipRectangle,
                                            annotation,
                                            ar) != RectangleRD.Empty && annotation.m_bLayerGrouping)
                    {
                        unifiedBatchDrawList.AddRange(annotation.m_listBatchTexts);
                    }
                }
            }

            // Called even when nothing matched, in which case the list is empty.
            m_rdGDI.DrawRotatedStringBatch(unifiedBatchDrawList);
        }

        /// <summary>
        /// Sets the title size of every visible X and Y axis to -1; hidden axes keep their stored
        /// size. A null view or null axis list is skipped.
        /// </summary>
        private void ClearMarginSourceObjectData()
        {
            if (m_viewXY != null)
            {
                if (m_viewXY.m_listXAxes != null)
                {
                    foreach (AxisX axisX in m_viewXY.m_listXAxes ?? EmptyList<AxisX>.Value)
                    {
                        if (axisX.m_bVisible)
                        {
                            axisX.m_title.m_fAxisTitleSize = -1;
                        }
                    }
                }
                if (m_viewXY.m_listYAxes != null)
                {
                    foreach (AxisY axisY in m_viewXY.m_listYAxes ?? EmptyList<AxisY>.Value)
                    {
                        if (axisY.m_bVisible)
                        {
                            axisY.m_title.m_fAxisTitleSize = -1;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Draws the visible tile layers whose above-vector-map flag equals bAbove, in list order.
        /// The clip is narrowed to the graph's inside rectangle, and the transform is reset except
        /// for print. Both are restored afterwards, so the drawing that follows keeps its previous
        /// state.
        /// </summary>
        private void DrawMapTileLayersGDI(bool bAbove)
        {
            if (m_viewXY != null && m_viewXY.m_map != null && m_viewXY.m_map.m_listTileLayers != null)
            {
                RectangleRD clipRect = m_rdGDI.GetClipRect();
                m_rdGDI.SetClipRect(m_viewXY.m_drawRoundGraphRectInside);

                System.Drawing.Drawing2D.Matrix transform;
                // SVG output has its own Graphics object, so for that destination the transform is
                // read from and written to m_graphicsSVG, and otherwise m_graphics is used.
                if (m_dcGDI.m_destination == Destination.FileSVG)
                {
                    transform = m_rdGDI.m_graphicsSVG.Transform;
                }
                else
                {
                    transform = m_rdGDI.m_graphics.Transform;
                }

                // For print, the current transform stays in effect while tiles draw; every other
                // destination draws tiles with an identity transform.
                if (m_dcGDI.m_destination != Destination.Print)
                {
                    if (m_dcGDI.m_destination == Destination.FileSVG)
                    {
                        m_rdGDI.m_graphicsSVG.ResetTransform();
                    }
                    else
                    {
                        m_rdGDI.m_graphics.ResetTransform();
                    }
                }
                foreach (TileLayer tileLayer in m_viewXY.m_map.m_listTileLayers)
                {
                    if (tileLayer.m_bVisible && tileLayer.m_bAboveVectorMap == bAbove)
                    {
                        tileLayer.Draw(false);
                    }
                }
                if (m_dcGDI.m_destination == Destination.FileSVG)
                {
                    m_rdGDI.m_graphicsSVG.Transform = transform;
                }
                else
                {
                    m_rdGDI.m_graphics.Transform = transform;
                }
                m_rdGDI.SetClipRect(clipRect);
            }
        }

        private void DrawMapPoweredByTextGDI()
        {
            System.Drawing.Drawing2D.Matrix transform = null;
            if (m_dcGDI.m_destination == Destination.FileSVG)
            {
                transform = m_rdGDI.m_graphicsSVG.Transform;
            }
            else
            {
                transform = m_rdGDI.m_graphics.Transform;
            }

            bool bSatelliteTileLayer = false;
            bool bStreetEtcTileLayer = false;
            // Hidden layers and layers of other types set neither flag.
            if (m_viewXY != null && m_viewXY.m_map != null && 0 < m_viewXY.m_map.m_listTileLayers.Count)
            {
                foreach (TileLayer tileLayer in m_viewXY.m_map.m_listTileLayers)
                {
                    if (tileLayer.m_bVisible)
                    {
                        if (tileLayer.m_layerType == ElvaRo.WPF.BindableCharting.Maps.TileLayer.LayerType.Satellite)
                        {
                            bSatelliteTileLayer = true;
                        }
                        else if (tileLayer.m_layerType == ElvaRo.WPF.BindableCharting.Maps.TileLayer.LayerType.Street)
                        {
                            bStreetEtcTileLayer = true;
                        }
                    }
                }
            }
            if (bSatelliteTileLayer | bStreetEtcTileLayer)
            {
                // draw wrapping rectangle and copyright

                string strPoweredBy = "";

                var walyer_copyrights = m_viewXY.m_map.GetCopyrightForAllLayers();

                string copyrights = walyer_copyrights.Item1;
                if (bSatelliteTileLayer && !bStreetEtcTileLayer)
                {
                    strPoweredBy = "Satellite data " + copyrights;
                }
                if (bStreetEtcTileLayer)
                {
                    if (bSatelliteTileLayer)
                    {
                        strPoweredBy = "Street/Satellite data " + copyrights;
                    }
                    else
                    {
                        strPoweredBy = "Street data " + copyrights;
                    }
                }

                // The credit annotation is made on first use, as in DrawMapPoweredByText; nothing else creates it.
                if (m_annotationMapPowered == null)
                    m_annotationMapPowered = new Annotations.AnnotationXY(m_viewXY, m_viewXY.m_listXAxes != null && m_viewXY.m_listXAxes.Count > 0 ? m_viewXY.m_listXAxes[0] : null, m_viewXY.m_listYAxes != null && m_viewXY.m_listYAxes.Count > 0 ? m_viewXY.m_listYAxes[0] : null);
                m_annotationMapPowered.m_strText = strPoweredBy;

                // init
                if (m_annotationMapPowered != null)
                {

                    // Each call disposes the previous platform font and creates a new default font
                    // for this usage. It then fixes the annotation to screen coordinates, with no
                    // fill, border, shadow or dragging and a transparent arrow.
                    if (m_annotationMapPowered.m_textStyle.m_fontRef != null)
                    {
                        // delete old
                        m_annotationMapPowered.m_textStyle.m_fontRef.Dispose();
                    }

                    m_annotationMapPowered.m_textStyle.m_font = DefaultFonts.Create(FontUsage.AnnotationMapPowered);
                    m_annotationMapPowered.m_textStyle.m_fontRef = m_annotationMapPowered.m_textStyle.m_font.ToPlatFont(m_annotationMapPowered.m_textStyle);
                    m_annotationMapPowered.m_locationCoordSystem = CoordinateSystem.ScreenCoordinates;
                    m_annotationMapPowered.m_sizing = AnnotationXYSizing.ScreenCoordinates;
                    m_annotationMapPowered.m_shadow.m_bVisible = false;
                    m_annotationMapPowered.m_textStyle.m_color = ElvaRo.RenderingDefinitions.ColorRD.Black;
                    m_annotationMapPowered.m_textStyle.m_shadow.m_style = TextShadowStyle.HighContrast;
                    m_annotationMapPowered.m_textStyle.m_shadow.m_contrastColor = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(100, 255, 255, 255);
                    m_annotationMapPowered.m_bAllowDragging = false;
                    m_annotationMapPowered.m_fill.m_enumStyle = RectFillStyle.None;
                    m_annotationMapPowered.m_bBorderVisible = false;
                    m_annotationMapPowered.m_lineStyleArrow.m_color = ElvaRo.RenderingDefinitions.ColorRD.Transparent;
                    m_annotationMapPowered.SetSubNodeOwners(m_viewXY);
                }

                // set size
                RectangleRD textSize = m_measureString(m_annotationMapPowered.m_strText, m_annotationMapPowered.m_textStyle.m_font);
                // The box size is the measured text plus 5 pixels in each direction.
                m_annotationMapPowered.m_sizeScreenCoords = new SizeDoubleXY(m_annotationMapPowered, textSize.Width + 5, textSize.Height + 5);

                // set location
                float fLocationX = (float)(m_iClientSizeW - m_viewXY.m_iMarginRight - (m_annotationMapPowered.m_sizeScreenCoords.m_dWidth / 2) - 5);
                // Example: client 800x600, right margin 20, bottom margin 40 and text 95x15 give a
                // box of 100x20. X is 800 - 20 - 50 - 5 = 725, and Y is 600 - 40 - 7.5 - 5 =
                // 547.5, using half the unpadded text height.
                float fLocationY = (float)(m_iClientSizeH - m_viewXY.m_iMarginBottom - (textSize.Height / 2) - 5);
                m_annotationMapPowered.m_pnLocationScreenCoords = new PointDoubleXY(m_annotationMapPowered, fLocationX, fLocationY);

                // The first dirty flag is set because text, size and location were just changed.
                // The annotation is then drawn as page 0 of 1 with an empty clip over its X axis
                // range.
                m_annotationMapPowered.m_aIsDrawDataDirty[0] = true;

                // draw
                DrawAnnotationGDI(m_annotationMapPowered.m_axisX.m_dMinimum,
                                  m_annotationMapPowered.m_axisX.m_dMaximum,
                                  0,
                                  1,
                                  RectangleRD.Empty,
                                  m_annotationMapPowered);

            }
            // set transform back
            if (m_dcGDI.m_destination == Destination.FileSVG)
            {
                m_rdGDI.m_graphicsSVG.Transform = transform;
            }
            else
            {
                m_rdGDI.m_graphics.Transform = transform;
            }
        }
        /// <summary>
        /// Returns early without a view, a renderer or a layer array. Otherwise it draws background
        /// images, then every layer from index 0 to the last under the graph's inside clip, then
        /// the map points.
        /// </summary>
        private void DrawMapGeometryGDI()
        {
            if (m_viewXY == null || m_rdGDI == null)
            {
                return;
            }
            Map map = m_viewXY.m_map;
            if (map.m_aLayers == null)
            {
                return;
            }

            DrawMapBackgroundGDI(map);

            m_rdGDI.SetClipRect(m_viewXY.m_drawRoundGraphRectInside);

            DrawMapToCurrentSurfaceGDI(map, 0, map.m_aLayers.Length - 1);

            DrawMapPointsToCurrentSurfaceGDI(map);
        }

        /// <summary>
        /// Draws each visible background that has an image, stretched over its longitude and
        /// latitude box, with one textured-rectangle call per background.
        /// </summary>
        private void DrawMapBackgroundGDI(Map map)
        {
            AxisX xAxis = map.m_xAxis;

            int count2 = map.m_listBackground.Count;
            for (int i = 0; i < count2; i++)
            {
                MapBackground background = map.m_listBackground[i];
                if (background != null && background.m_bVisible && background.m_image != null)
                {
                    // Longitudes go through the map's X axis, and latitudes through its Y axis
                    // without DPI scaling.
                    float left = xAxis.ValueToCoord(background.m_dLongitudeMin, true);
                    float right = xAxis.ValueToCoord(background.m_dLongitudeMax, true);
                    float top = map.m_yAxis.ValueToCoordNonDPI(background.m_dLatitudeMin);
                    float bottom = map.m_yAxis.ValueToCoordNonDPI(background.m_dLatitudeMax);
                    // Swapped so top holds the larger coordinate and the height top - bottom is
                    // not negative. Example: latitudes mapping to 100 and 300 give top 300, bottom
                    // 100, height 200 and a centre y of 200.
                    if (top < bottom)
                    {
                        float temp = top;
                        top = bottom;
                        bottom = temp;
                    }
                    // This point is passed alongside pnLocation, the box centre computed next, to
                    // DrawRotatedTexturedRect, which draws with a rotation of 0.
                    PointFloat location = new PointFloat(0.5f, 0.5f);

                    PointFloat pnLocation = new PointFloat((left + right) / 2, (top + bottom) / 2);

                    SizeFloat dims = new SizeFloat(right - left, top - bottom);
                    BitmapFill bitmapFill = new BitmapFill(null);
                    // The bitmap is wrapped as WinForms image data and converted to a WPF
                    // BitmapFrame for the fill, which uses stretch layout and a white tint.
                    Bitmap bmp = BitmapDataWinForms.GetImage(background.m_imageData);

                    bitmapFill.m_enumLayout = BitmapFillLayout.Stretch;
                    bitmapFill.m_imageTintColor = ColorRD.White;
                    IBitmapData m_bitmapDataWindowsForms = new BitmapDataWinForms(bmp, false);
                    bitmapFill.m_image = BitmapFrame.Create(new BitmapDataWpf(m_bitmapDataWindowsForms).GetImage(m_bitmapDataWindowsForms));
                    // The clip is set again for each image, and the fill is disposed right after
                    // its own draw.
                    m_rdGDI.SetClipRect(m_viewXY.m_drawRoundGraphRectInside);
                    m_rdGDI.DrawRotatedTexturedRect(location.ToRenderingType(), pnLocation.ToRenderingType(), dims.ToRenderingType(), bitmapFill, 0, 0f);
                    bitmapFill.Dispose();
                }
            }
        }
        #endregion
    }

    #endregion class-end
}

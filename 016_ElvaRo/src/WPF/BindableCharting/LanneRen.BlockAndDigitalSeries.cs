/*
 * Draws block series and digital line series against one X axis, draws X-axis grids per visible
 * range, renders annotations, and turns a series' clip areas into triangle geometry used as a
 * stencil. Both series methods follow the same path. They count the series bound to the axis, let
 * PrepareSeriesForRendering choose the mode, build a clip rectangle from the active axis range and
 * the sweep-page clip, and refresh each series' rendering data. In depth mode each series is then
 * clipped, stenciled and drawn at once. Otherwise everything is collected and drawn in one batched
 * call. Several fields are shared state written and read across these calls, including
 * m_multiSeriesCommonProperties, the axis' m_iVisibleRangeIndex0 and the renderer's clip,
 * anti-alias and stencil state.
 */
using System;
using System.Collections.Generic;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.RenderingEngines.Gdi;
using ElvaRo.WPF.BindableCharting.SeriesXY;
using static System.Math;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.Common.InternalEnums;
using InternalEnums = ElvaRo.Common.InternalEnums;

namespace ElvaRo.WPF.BindableCharting
{
    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : System.Windows.Controls.ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Renders every block series in listSeries that is bound to axisX for one sweep page.
        /// Per-series buffers are indexed by the series' position in listSeries, not by its
        /// position among the matching series, so slots for other axes stay allocated but unused.
        /// The renderer's clip, anti-aliasing and cull mode are reset at the end so later drawing
        /// starts from a known state.
        /// </summary>
        private void                            DrawBlockSeries(List<BlockSeriesBase> listSeries,
                                                                ref DrawData drawData,
                                                                AxisX axisX,
                                                                double minimum,
                                                                double maximum,
                                                                int sweepPageIndex,
                                                                int sweepPageCount)
        {
            // A first pass only decides whether there is anything to draw; the count is replaced
            // by the full list length afterwards.
            int iBlockSeriesCount = 0;

            // Count the block series that reference the axis
            for (int i = 0; i < listSeries.Count; i++)
            {                    
                if (listSeries[i].m_axisX == axisX)
                {
                    iBlockSeriesCount++;
                }
            }

            // No series on this axis means no preparation and no renderer state changes at all.
            if (0 == iBlockSeriesCount)
            {
                return;
            }

            // If there were, we'll render them, but first check the SeriesCount..
            iBlockSeriesCount = listSeries.Count;

            bool _renderDepth = false;
            // Also reports through _renderDepth whether series are drawn one by one (true) or
            // gathered into a single batched draw (false); a false return aborts the whole draw.
            if (!m_viewXY.PrepareSeriesForRendering(minimum, maximum, m_rd, sweepPageIndex, sweepPageCount, listSeries, out _renderDepth))
            {
                return;
            }

            // The clip starts as the axis' active range rectangle, narrowed to the clip stored for
            // sweep page 0 or for page 1. Any page index other than 0 uses the page-1 rectangle.
            RectangleRD rectClip = axisX.m_activeAxisRange.DrawRectangle;
            if (sweepPageIndex == 0)
                rectClip.Intersect(axisX.m_rectClipSweepPage0);
            else
                rectClip.Intersect(axisX.m_rectClipSweepPage1);

            // Layered is the default when no axis layout object exists; only Stacked and Segmented
            // later narrow the clip to a Y segment.
            YAxesLayout eYAxesLayout = YAxesLayout.Layered;
            if (m_viewXY.m_axisLayout != null)
            {
                eYAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
            }

            // Horizontal pixel span of the client area inside the left and right margins, handed
            // to each series for its own conversion.
            int iEdgeH = m_iClientSizeW - m_iMarginLeft - m_iMarginRight;

            bool bIsXAxisReversed = axisX.m_bReversed;

            m_rd.EnableAntiAlias(true);

            // The shared properties object is rebuilt only when its slot count differs from the
            // series count, so repeated frames with the same number of series reuse it.
            if (m_multiSeriesCommonProperties == null ||
                m_multiSeriesCommonProperties.AllStartIndex.GetLength(0) != iBlockSeriesCount)            
            {
                m_multiSeriesCommonProperties = new MultiSeriesCommonProperties(iBlockSeriesCount);
            }

            m_multiSeriesCommonProperties.Multithreading = m_viewXY.m_bUseMultithreadingForBlockSeries;

            // These jagged arrays are filled per slot by RefreshRenderingData through ref
            // parameters and then uploaded together to the renderer.
            ColorRD[] arrColors = new ColorRD[iBlockSeriesCount];

            float[][] AllOffsetAndFactor = new float[iBlockSeriesCount][];
            double[][,] AllLines = new double[iBlockSeriesCount][,];
            float[][][] AllLineColors = new float[iBlockSeriesCount][][];
            float[][][,] AllPoints = new float[iBlockSeriesCount][][,];
            double[][][,] AllSampleIndexes = new double[iBlockSeriesCount][][,];

            for (int s = 0; s < iBlockSeriesCount; s++)
            {
                if (listSeries[s].m_axisX == axisX)
                {
                    listSeries[s].RefreshRenderingData(minimum, maximum, sweepPageIndex, sweepPageCount, ref arrColors, ref AllOffsetAndFactor, ref AllLines, ref AllLineColors, ref AllPoints, ref AllSampleIndexes, iEdgeH, bIsXAxisReversed, m_multiSeriesCommonProperties, false, s);
                }
                else
                {
                    // Series on another axis still get a four-float offset/factor entry, so the
                    // constant buffer upload below has an entry for every slot.
                    AllOffsetAndFactor[s] = new float[4];
                }
            }

            // The colour and offset/factor buffers and the multi-series draw data must be updated
            // before the loop, because both render paths below read drawData and the shared
            // properties.
            m_rd.UpdateColorOffsetAndFactorConstantBuffers(arrColors, AllOffsetAndFactor);
                        
            m_rd.UpdateMultiSeriesDrawData(ref drawData, AllLines, AllLineColors, AllSampleIndexes, m_multiSeriesCommonProperties);

            for (int i = 0; i < iBlockSeriesCount; i++)
            {
                BlockSeriesBase ls = listSeries[i];
                // Markers inside the range can make a series worth processing even when it has
                // fewer than two points to draw.
                bool bHasSeriesMarkers = ls.IsAtLeastOneSeriesMarkerVisible(minimum, maximum);

                if (!_renderDepth)
                {
                    // In batched mode every slot starts with an empty clip rectangle, so series
                    // skipped below keep an empty clip in the single final draw.
                    m_multiSeriesCommonProperties.ClipRects[i] = RectangleRD.Empty;
                }

                if (ls.m_bVisible && ls.m_iAssignXAxisIndex >= 0 && ls.m_iAssignYAxisIndex >= 0)
                {
                    if ((ls.m_iPointCountToRender >= 2) || bHasSeriesMarkers)
                    {
                        AxisY axisY = ls.m_axisY;
                        if (axisY != null && ls.m_axisX != null && ls.m_axisX == axisX)
                        {
                            // SetupState records per slot whether the series has visible markers.
                            m_multiSeriesCommonProperties.SetupState[i] = bHasSeriesMarkers; // state: index data on/off

                            // When m_iVisibleRangeIndex0 is not a valid index into
                            // ListVisibleRangePage0, ar stays null. CreateClipRectForBlockSeries range-checks it
                            // again only before applying the range.
                            var iVisibleRange0Count = axisX.m_drawingSettings.ListVisibleRangePage0.Count;
                            // The visible range for page 0 is picked only when the stored index
                            // falls inside the list, e.g. index 2 with 2 ranges gives null.
                            AxisRange ar = (0 <= axisX.m_iVisibleRangeIndex0 && axisX.m_iVisibleRangeIndex0 < iVisibleRange0Count) ? axisX.m_drawingSettings.ListVisibleRangePage0[axisX.m_iVisibleRangeIndex0] : null;

                            // Line geometry needs at least two points; a series kept only for its
                            // markers skips straight to marker drawing.
                            if (1 < ls.m_iPointCountToRender)
                            {
                                float fSegmentTop;
                                float fSegmentHeight;
                                axisY.GetGraphSegmentTopAndHeight(out fSegmentTop, out fSegmentHeight);

                                RectangleRD rectClipResult = CreateClipRectForBlockSeries(axisX, sweepPageIndex, rectClip, eYAxesLayout, ls, ar, iVisibleRange0Count, fSegmentTop, fSegmentHeight);

                                // A zero-width or negative-width clip means nothing of this series
                                // is visible, so it is skipped entirely, markers included.
                                if (rectClipResult.Width <= 0)
                                {
                                    continue;
                                }
                                
                                m_multiSeriesCommonProperties.ClipRects[i] = rectClipResult;

                                // In depth mode the renderer clip is set now because the series is
                                // drawn immediately below.
                                if (_renderDepth)
                                {
                                    m_rd.SetClipRect(rectClipResult);
                                }

                                DrawData ddClipAreaFills = null;

                                // Draw stenciling for clip areas (if any)
                                if (ls.m_aClipAreas != null)
                                {
                                    // The clip-area geometry is built in both modes; depth mode
                                    // uses it at once and disposes it, batched mode keeps it for
                                    // the final draw.
                                    ddClipAreaFills = MakeClipAreasDrawData(ls, minimum, maximum, fSegmentTop, fSegmentHeight);
                                    if (_renderDepth)
                                    {
                                        // The stencil is cleared, filled with the chart fill
                                        // shape, and then the clip-area triangles are removed from
                                        // it, so drawing is masked inside each clip area.
                                        m_rd.ClearStencil(m_colorStencilClear, 0);
                                        // Make stencil around interest areas
                                        m_rd.DrawDataAsStencil(m_ddFillChartStencil);
                                        // Exclude each clip area specifically
                                        m_rd.ClearDataFromStencil(ddClipAreaFills);
                                        DrawData.DisposeAndNull(ref ddClipAreaFills);
                                    }
                                }
                                else
                                {
                                    // Without clip areas the combined list is cleared so stale
                                    // areas from an earlier frame are not kept on the series.
                                    ls.m_aCombinedClipAreas = null;
                                }

                                float fLineWidth = (float)ls.m_dLineWidth;

                                if (ls.IsHighlighted())
                                {
                                    // A highlighted series is drawn two units wider, e.g. width
                                    // 1.5 becomes 3.5.
                                    fLineWidth += 2;
                                }

                                m_multiSeriesCommonProperties.LineWidth[i] = fLineWidth;

                                if (_renderDepth)
                                {
                                    // Draws only slot i using the data uploaded before the loop.
                                    m_rd.RenderMultiSeriesDrawData(drawData, m_multiSeriesCommonProperties, i);
                                }
                                else
                                {
                                    m_multiSeriesCommonProperties.ClipRects[i] = rectClipResult;
                                    m_multiSeriesCommonProperties.ClipAreas[i] = ddClipAreaFills;
                                    // The fill shape and stencil clear colour are shared by all
                                    // series and are applied in the final batched draw.
                                    m_multiSeriesCommonProperties.Fill = m_ddFillChartStencil;
                                    m_multiSeriesCommonProperties.StencilClearColor = m_colorStencilClear;
                                }

                                if (_renderDepth && ls.m_aClipAreas != null)
                                {
                                    // Stenciling was enabled only when clip areas exist, so it is
                                    // switched off only in that case.
                                    m_rd.DisableStencil();
                                }
                            }

                            if (_renderDepth)
                            {
                                // Event markers are drawn per series only in depth mode; the
                                // batched path does not call this method.
                                DrawSeriesEventMarkers(minimum, maximum, ls, sweepPageIndex, sweepPageCount);
                            }
                        }
                    }
                }
            }

            if (!_renderDepth)
            {
                // Index -1 asks the renderer to draw every slot in one call, each with the clip
                // rectangle and clip areas stored above.
                m_rd.RenderMultiSeriesDrawData(drawData, m_multiSeriesCommonProperties, -1);                
            }

            m_rd.SetClipRect(RectangleRD.Empty);
            m_rd.EnableAntiAlias(false);
            m_rd.SetRenderState(RenderState.CullMode, Cull.CounterClockwise);
        }

        /// <summary>
        /// Returns the clip rectangle for one series. It starts from rectClipOrig, may narrow it to
        /// the Y segment of the series' axis, then may narrow it to the current page-0 visible
        /// range. Each step only intersects, so the result never grows beyond rectClipOrig.
        /// </summary>
        private RectangleRD CreateClipRectForBlockSeries(AxisX axisX, int sweepPageIndex, RectangleRD rectClipOrig, YAxesLayout yAxesLayout, BlockSeriesBase ls,
                                                         AxisRange axisRange, int iVisibleRangeCount, float fSegmentTop, float fSegmentHeight)
        {
            RectangleRD rectClip = rectClipOrig;

            // Segment limiting applies when the series asks for Clip mode or for stack-segment
            // limiting, and only in Stacked or Segmented layouts; Layered charts keep the full
            // height.
            if (ls.m_eLimitYToSegment == LimitYToSegment.Clip || ls.m_bLimitYToStackSegment)
            {
                if (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented)
                {
                    RectangleRD rectClipInter;

                    // When the border is not drawn behind series, the horizontal extent comes from
                    // the inner graph rectangle; otherwise it comes from the visible range
                    // rectangle, or the original clip when there is none.
                    if (!m_viewXY.Border.m_RenderBehindSeries)
                    {
                        rectClipInter = new RectangleRD(
                            m_viewXY.m_drawRoundGraphRectInside.Left, fSegmentTop,
                            m_viewXY.m_drawRoundGraphRectInside.Width, fSegmentHeight);
                    }
                    else
                    {
                        RectangleRD rectRange = axisRange != null ? axisRange.DrawRectangle : rectClipOrig;
                        rectClipInter = new RectangleRD(rectRange.X, fSegmentTop,
                            rectRange.Width, fSegmentHeight);
                    }

                    // Intersecting keeps the segment rectangle inside the original sweep-page
                    // clip, e.g. a segment from y 100 to 200 against a clip from y 150 to 400
                    // gives 150 to 200.
                    rectClipInter.Intersect(rectClipOrig);
                    rectClip = rectClipInter;
                }
            }

            // The same index check the callers use to choose axisRange is repeated here, so
            // axisRange is non-null whenever this branch runs. Only sweep page 0 is narrowed to
            // the visible range.
            if (sweepPageIndex == 0 && 0 <= axisX.m_iVisibleRangeIndex0 && axisX.m_iVisibleRangeIndex0 < iVisibleRangeCount)
            {
                RectangleRD rectClipWithVisibleRange = axisRange.DrawRectangle;
                rectClipWithVisibleRange.Intersect(rectClip);
                rectClip = rectClipWithVisibleRange;
            }

            return rectClip;
        }

        /// <summary>
        /// Renders every visible digital line series bound to axisX, either through the main
        /// renderer or, when isGDI is set, through the GDI renderer. Each kept series is described
        /// by its bin points, a colour, a nine-value property row and its rectangle types, and the
        /// renderer draws these as rectangles. Depth mode draws each series at once and clears the
        /// lists after it; batched mode gathers all series and draws them together at the end.
        /// </summary>
        private void                            DrawDigitalLineSeries(AxisX axisX, double minimum, double maximum, int sweepPageIndex, int sweepPageCount, bool isGDI = false)
        {
            // A null list means the chart has no digital line series at all.
            if (m_viewXY.m_listDigitalLineSeries == null)
            {
                return;
            }

            int iDigitalLineSeriesCount = 0;

            // Count the digital line series that reference the axis
            for (int i = 0; i < m_viewXY.m_listDigitalLineSeries.Count; i++)
            {
                if(m_viewXY.m_listDigitalLineSeries[i].m_axisX == axisX)
                {
                    iDigitalLineSeriesCount++;
                }
            }

            if (0 == iDigitalLineSeriesCount)
            {
                return;
            }
            
            bool _renderDepth = false;
            // The series list is converted to a block series list so the shared preparation step
            // can be used; the renderer passed matches the isGDI choice.
            if (!m_viewXY.PrepareSeriesForRendering(minimum, maximum, isGDI ? m_rdGDI : m_rd, sweepPageIndex, sweepPageCount, m_viewXY.m_listDigitalLineSeries.ToBlockSeriesList(), out _renderDepth))
            {
                return;
            }
            
            RectangleRD rectClip = axisX.m_activeAxisRange.DrawRectangle;
            if (sweepPageIndex == 0)
                rectClip.Intersect(axisX.m_rectClipSweepPage0);
            else
                rectClip.Intersect(axisX.m_rectClipSweepPage1);

            YAxesLayout eYAxesLayout = YAxesLayout.Layered;
            if (m_viewXY.m_axisLayout != null)
            {
                eYAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
            }

            // Anti-aliasing is enabled on whichever renderer is used and switched off again at the
            // end.
            if (isGDI) m_rdGDI.EnableAntiAlias(true); else m_rd.EnableAntiAlias(true);


            // If there were, we'll render them, but first check the SeriesCount..
            iDigitalLineSeriesCount = m_viewXY.m_listDigitalLineSeries.Count;
            // Rendering data is refreshed only for visible series bound to this axis with a Y axis
            // and valid axis indexes, before any rectangles are built.
            for(int i = 0; i < iDigitalLineSeriesCount; i++)
            {
                DigitalLineSeries ls = m_viewXY.m_listDigitalLineSeries[i];
                if(ls.m_bVisible && ls.m_iAssignXAxisIndex >= 0 && ls.m_iAssignYAxisIndex >= 0 &&
                   ls.m_axisY != null && ls.m_axisX != null && ls.m_axisX == axisX)
                {
                    // Refresh the rendering data
                    ls.RefreshRenderingData(minimum, maximum, sweepPageIndex, sweepPageCount);
                }
            }
            // The main renderer prepares its rectangle resources once before any RenderRectangles
            // call; the GDI path does not use this step.
            if (!isGDI) m_rd.PrepareRenderRectangles();

            // These lists hold one entry per kept series, in the same order, and are passed
            // together to RenderRectangles.
            List<double[,]> rectsInSeries = new List<double[,]>(iDigitalLineSeriesCount);
            List<ColorRD> listColors = new List<ColorRD>(iDigitalLineSeriesCount);
            List<double[]> rectsProperties = new List<double[]>(iDigitalLineSeriesCount);
            List<RectType[]> rectTypes = new List<RectType[]>(iDigitalLineSeriesCount);
            List<RectangleRD> clipRects = new List<RectangleRD>(iDigitalLineSeriesCount);
            List<DrawData> clipAreasDrawDatas = new List<DrawData>(iDigitalLineSeriesCount);

            // gdiSkipClip is true only for GDI output whose destination is not an SVG file; it
            // selects where the GDI clip rectangle is set and is passed to the GDI renderer.
            bool gdiSkipClip = isGDI && m_dcGDI.m_destination != ElvaRo.Common.InternalEnums.Destination.FileSVG;
            for (int i = 0; i < iDigitalLineSeriesCount; i++)
            {
                DigitalLineSeries ls = m_viewXY.m_listDigitalLineSeries[i];

                if (ls.m_bVisible && ls.m_iAssignXAxisIndex >= 0 && ls.m_iAssignYAxisIndex >= 0)
                {
                    AxisY axisY = ls.m_axisY;
                    if (axisY != null && ls.m_axisX != null && ls.m_axisX == axisX)
                    {
                        bool bHasSeriesMarkers = ls.IsAtLeastOneSeriesMarkerVisible(minimum, maximum);
                        
                        // A series needs at least one bin to render, or a visible marker in the
                        // range.
                        if ((ls.m_iBinCountToRender >= 1) || bHasSeriesMarkers)
                        {
                            var iVisibleRange0Count = axisX.m_drawingSettings.ListVisibleRangePage0.Count;
                            AxisRange ar = (0 <= axisX.m_iVisibleRangeIndex0 && axisX.m_iVisibleRangeIndex0 < iVisibleRange0Count) ? axisX.m_drawingSettings.ListVisibleRangePage0[axisX.m_iVisibleRangeIndex0] : null;
                            
                            float fSegmentTop;
                            float fSegmentHeight;
                            axisY.GetGraphSegmentTopAndHeight(out fSegmentTop, out fSegmentHeight);

                            RectangleRD rectClipResult = CreateClipRectForBlockSeries(axisX, sweepPageIndex, rectClip, eYAxesLayout, ls, ar, iVisibleRange0Count, fSegmentTop, fSegmentHeight);

                            // A zero-width or negative-width clip skips the series completely,
                            // including its markers.
                            if (rectClipResult.Width <= 0) continue;

                            // In depth mode the clip is applied to the renderer now; in batched
                            // mode it is stored for the final call.
                            if (_renderDepth) {
                                if (isGDI) m_rdGDI.SetClipRect(rectClipResult);
                                else m_rd.SetClipRect(rectClipResult);
                            } else {
                                clipRects.Add(rectClipResult);
                            }
                            
                            // For GDI output not going to SVG, the clip is set before stencil
                            // work; otherwise it is set after the stencil is built.
                            if (_renderDepth && gdiSkipClip) m_rdGDI.SetClipRect(rectClipResult);

                            ElvaRo.RenderingEngine.DrawData ddClipAreaFills = null;

                            // Draw stenciling for clip areas (if any)
                            if (ls.m_aClipAreas != null)
                            {
                                // GDI output needs clip-area geometry built by the GDI variant,
                                // which the GDI renderer uses for its stencil exclusion.
                                if (isGDI)
                                {
                                    ddClipAreaFills = MakeClipAreasDrawDataGDI(ls, minimum, maximum, fSegmentTop, fSegmentHeight);
                                }
                                else
                                {
                                    ddClipAreaFills = MakeClipAreasDrawData(ls, minimum, maximum, fSegmentTop, fSegmentHeight);
                                }
                                if (_renderDepth)
                                {
                                    if (isGDI)
                                    {
                                        // The stencil is filled with the chart fill shape, the
                                        // clip areas are cut out, and the GDI renderer then
                                        // applies the result before drawing.
                                        m_rdGDI.ClearStencil(m_colorStencilClear);
                                        // Make stencil around interest areas
                                        m_rdGDI.DrawDataAsStencil(m_ddFillChartStencilGDI);
                                        // Exclude each clip area specifically
                                        m_rdGDI.ExcludeDrawDataFromStencil(ddClipAreaFills as ElvaRo.RenderingEngines.Gdi.DrawDataGdi);
                                        m_rdGDI.ApplyStencil();
                                        ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref ddClipAreaFills);
                                    }
                                    else
                                    {
                                        m_rd.ClearStencil(m_colorStencilClear, 0);
                                        // Make stencil around interest areas
                                        m_rd.DrawDataAsStencil(m_ddFillChartStencil);
                                        // Exclude each clip area specifically
                                        m_rd.ClearDataFromStencil(ddClipAreaFills);

                                        DrawData.DisposeAndNull(ref ddClipAreaFills);
                                    }
                                }
                                else
                                {
                                    // Batched mode keeps the clip-area geometry so the final call
                                    // can stencil each series itself.
                                    clipAreasDrawDatas.Add(ddClipAreaFills);
                                }
                            }
                            else
                            {
                                // A null entry is still added so clipAreasDrawDatas stays aligned
                                // with the other per-series lists.
                                ls.m_aCombinedClipAreas = null;
                                // Keep the clip area list aligned with the series when there are no clip areas
                                clipAreasDrawDatas.Add(null);
                            }

                            // The other half of the gdiSkipClip choice: GDI output to SVG, or any
                            // case where gdiSkipClip is false, gets its clip here, after any
                            // stencil setup.
                            if (_renderDepth && isGDI && !gdiSkipClip)
                            {
                                m_rdGDI.SetClipRect(rectClipResult);
                            }

                            
                            ColorRD cColor = ls.m_color;
                            double dLineWidth = ls.m_dLineWidth;

                            // A blinking highlight also marks the series as drawn highlighted and
                            // counts one more active effect; a simple highlight only swaps the
                            // colour. Both widen the line by two.
                            if (ls.IsHighlighted())
                            {
                                if (ls.m_mouseHighlight == Highlight.Blink)
                                {
                                    ls.m_bIsDrawnHighlighted = true;
                                    m_iActiveEffectCount++;
                                    cColor = m_colorBlinkOnSeriesXY;
                                }
                                else
                                {
                                    cColor = ls.m_colorSimpleHighlight;
                                }
                                dLineWidth += 2;
                            }

                            // Add some properties of this rectangle series..
                            double[] arRectProperties = new double[] { minimum, ls.m_dXFactor, ls.m_fEdgeHorizontal, ls.m_axisY.m_dMinimum - ls.m_dOffset, ls.m_dYFactor, ls.m_fEdgeVertical,
                                                                       ls.m_iDrawStartIndex, ls.m_iBinCountToRender, dLineWidth };

                            rectsInSeries.Add(ls.m_aBinPoints);
                            rectsProperties.Add(arRectProperties);
                            rectTypes.Add(ls.m_aRectTypes);
                            listColors.Add(cColor);

                            // Depth mode draws this series at once from single-entry lists and
                            // clears them afterwards, so the next series starts with empty lists.
                            if (_renderDepth)
                            {
                                if (isGDI)
                                {
                                    m_rdGDI.RenderRectangles(rectsInSeries, listColors, rectsProperties, rectTypes,
                                        clipRects, clipAreasDrawDatas, m_colorStencilClear, m_ddFillChartStencilGDI,
                                        ref m_viewXY.m_ddLiteDigitalLineSeries, gdiSkipClip, i);

                                    // The per-series clip is replaced by the shared page clip
                                    // after drawing.
                                    m_rdGDI.SetClipRect(rectClip);
                                    m_rdGDI.EnableAntiAlias(false);
                                    // Finish rendering of this series, discontinue stenciling for clip areas (if any)
                                    if (ls.m_aClipAreas != null)
                                    {
                                        m_rdGDI.DisableStencil();
                                    }
                                } else
                                {
                                    m_rd.RenderRectangles(rectsInSeries, listColors, rectsProperties, rectTypes,
                                                          clipRects, clipAreasDrawDatas, m_colorStencilClear, m_ddFillChartStencil,
                                                          ref m_viewXY.m_ddLiteDigitalLineSeries, i);

                                    m_rd.SetClipRect(rectClip);
                                    m_rd.EnableAntiAlias(false);
                                    // Finish rendering of this series, discontinue stenciling for clip areas (if any)
                                    if (ls.m_aClipAreas != null)
                                    {
                                        m_rd.DisableStencil();
                                    }
                                }

                                // Event markers are drawn per series only in depth mode.
                                DrawSeriesEventMarkers(minimum, maximum, ls, sweepPageIndex, sweepPageCount);
                                
                                rectsInSeries.Clear();
                                listColors.Clear();
                                rectsProperties.Clear();
                                rectTypes.Clear();
                                clipRects.Clear();
                                clipAreasDrawDatas.Clear();       
                            }
                        }
                    }
                }
            }

            // Batched mode draws all gathered series in one call, with -1 as the index.
            if (!_renderDepth)
            {
                if (isGDI)
                {
                    m_rdGDI.RenderRectangles(rectsInSeries, listColors, rectsProperties, rectTypes,
                        clipRects, clipAreasDrawDatas, m_colorStencilClear, m_ddFillChartStencilGDI,
                        ref m_viewXY.m_ddLiteDigitalLineSeries, gdiSkipClip, -1);
                }
                else
                {
                    m_rd.RenderRectangles(rectsInSeries, listColors, rectsProperties, rectTypes,
                        clipRects, clipAreasDrawDatas, m_colorStencilClear, m_ddFillChartStencil,
                        ref m_viewXY.m_ddLiteDigitalLineSeries, -1);                
                }
            }

            // Only the main renderer path resets the cull mode; both paths clear the clip and
            // switch off anti-aliasing.
            if (isGDI)
            {
                m_rdGDI.SetClipRect(RectangleRD.Empty);
                m_rdGDI.EnableAntiAlias(false);
            }
            else
            {
                m_rd.SetClipRect(RectangleRD.Empty);
                m_rd.EnableAntiAlias(false);
                m_rd.SetRenderState(RenderState.CullMode, Cull.CounterClockwise);
            }
        }

        /// <summary>
        /// Draws the grid of the first axisCount X axes. Each axis gets its own clip and one
        /// DrawXGrid call per visible range on page 0. The clip is cleared after each axis that set
        /// one.
        /// </summary>
        private void                            DrawXAxisGridsInBatch(int axisCount)
        {
            // Loop trough axes
            for (int i = 0; i < axisCount; i++)
            {
                AxisX axisX = m_viewXY.m_listXAxes[i];

                // A grid segment index outside the segment table leaves the axis unclipped.
                int viewIndex = axisX.m_iGridSegmentIndex;

                bool needsClipping = false;

                if (viewIndex >= 0 && viewIndex < m_viewXY.m_drawRoundGsdi.SegmentCount)
                {
                    // The sweep-page-0 clip stored on the axis is reset here, before the series
                    // drawing methods narrow their clip rectangles with it.
                    axisX.m_rectClipSweepPage0 = MakeInitialClippingRectangleForXAxis(axisX);

                    // The clip spans the axis clip horizontally and the chosen segment vertically,
                    // from its top to its bottom.
                    RectangleRD rectClip = new RectangleRD(
                        axisX.m_rectClipSweepPage0.Left,
                        m_viewXY.m_drawRoundGsdi.SegmentTops[viewIndex],
                        axisX.m_rectClipSweepPage0.Width,
                        m_viewXY.m_drawRoundGsdi.SegmentBottoms[viewIndex] - m_viewXY.m_drawRoundGsdi.SegmentTops[viewIndex]);

                    m_rd.SetClipRect(rectClip);
                    needsClipping = true;
                }

                // for each assigned visible range
                if(axisX.m_drawingSettings.ListVisibleRangePage0 != null && 0 < axisX.m_drawingSettings.ListVisibleRangePage0.Count)
                {
                    for (int j = 0; j < axisX.m_drawingSettings.ListVisibleRangePage0.Count; j++)
                    {
                        // The axis' current visible range index is set before each DrawXGrid call;
                        // after the loop it holds the last range index, which the series drawing
                        // methods read to choose their range.
                        axisX.m_iVisibleRangeIndex0 = j;
                        DrawXGrid(axisX, 0, 1, 
                            axisX.m_drawingSettings.ListVisibleRangePage0[j].Minimum, 
                            axisX.m_drawingSettings.ListVisibleRangePage0[j].Maximum,
                            i, axisX.m_drawingSettings.ListVisibleRangePage0[j]);
                    }
                }
                else
                {
                    // With no visible ranges the full axis minimum and maximum are used and the
                    // index is set to 0.
                    axisX.m_iVisibleRangeIndex0 = 0;
                    DrawXGrid(axisX, 0, 1, 
                        axisX.m_dMinimum, 
                        axisX.m_dMaximum, 
                        i, null);
                }


                if (needsClipping)
                {
                    m_rd.SetClipRect(RectangleRD.Empty);
                }
            }
        }

        /// <summary>
        /// Returns the inner graph rectangle, grown by one pixel on every side when the margin
        /// border renders behind series. For example, (10, 20, 100 x 50) becomes (9, 19, 102 x 52).
        /// </summary>
        private RectangleRD MakeInitialClippingRectangleForXAxis(AxisX axisX)
        {
            RectangleRD gridRect = m_viewXY.m_drawRoundGraphRectInside;
            if (m_viewXY.m_tbMarginBorder.RenderBehindSeriesEnabled())
            {
                gridRect.X -= 1;
                gridRect.Y -= 1;
                gridRect.Width += 2;
                gridRect.Height += 2;
            }
            return gridRect;
        }
        
        /// <summary>
        /// Draws the annotations bound to axisX whose behind-series and behind-axes flags both
        /// match the requested layer. Texts from layer-grouped annotations are collected and drawn
        /// in one batch at the end. Each drawn annotation is recorded once in
        /// m_listDrawedAnnotations.
        /// </summary>
        private void                            RenderAnnotations(AxisX axisX, double xMin, double xMax, int sweepPageIndex, int sweepPageCount, RectangleRD clipRectangle, bool behindAxes, bool behindSeries, AxisRange ar = null)
        {
            // The shared text list is cleared so only this call's texts are drawn by the batch
            // below.
            m_listTextsDrawAnnotationsXY.Clear();
            foreach (Annotations.AnnotationXY annotationXY in m_viewXY.m_listAnnotations)
            {
                if (annotationXY != null)
                {
                    // Owners are set on every non-null annotation, including those filtered out
                    // below.
                    annotationXY.SetSubNodeOwners(m_viewXY);        // to access children
                }

                if (annotationXY != null && annotationXY.m_bVisible && annotationXY.m_axisX == axisX
                && (annotationXY.m_bBehind == behindSeries && annotationXY.m_bRenderBehindAxes == behindAxes))
                {
                    annotationXY.m_listBatchTexts.Clear();
                    // An empty rectangle from DrawAnnotation means nothing was drawn, so no texts
                    // are collected and the annotation is not recorded.
                    if (DrawAnnotation(xMin, xMax, sweepPageIndex, sweepPageCount, clipRectangle, annotationXY, ar) != RectangleRD.Empty)
                    {
                        if (annotationXY.m_bLayerGrouping)
                        {
                            m_listTextsDrawAnnotationsXY.AddRange(annotationXY.m_listBatchTexts);
                        }

                        if (!m_listDrawedAnnotations.Contains(annotationXY))
                        {
                            m_listDrawedAnnotations.Add(annotationXY);
                        }
                    }
                }
            }

            // The batch runs even when no text was collected.
            m_rd.DrawRotatedStringBatch(m_listTextsDrawAnnotationsXY, false);
        }

        /// <summary>
        /// Builds triangle draw data that covers every clip area of the series still relevant to
        /// the X range xMin..xMax. Each area becomes a band of two triangles. X areas span the full
        /// graph height and Y areas span the full graph width, each widened by its margin in
        /// pixels. Returns null when there is nothing to build.
        /// </summary>
        private DrawData                        MakeClipAreasDrawData(ElvaRo.WPF.BindableCharting.SeriesXY.SeriesBaseXY series, double xMin, double xMax, float graphSegmentTop, float graphSegmentHeight)
        {
            // Clip areas are combined first, and the combined list is what gets drawn.
            series.CombineClipAreas();
            if (series.m_aCombinedClipAreas == null || series.m_axisX == null || series.m_axisY == null)
            {
                return null;
            }

            var arrClips = series.m_aCombinedClipAreas.ToArray();

            int iClipAreasCount = arrClips.Length;
            if (iClipAreasCount == 0)
            {
                return null;
            }

            // Let's make sure the memory needed is allocated beforehand
            double[] aDParaCool = new double[iClipAreasCount * 2];
            int[] aIMarginPixelsX = new int[iClipAreasCount * 2];
            double[] aDParaHot = new double[iClipAreasCount * 2];
            int[] aIMarginPixelsY = new int[iClipAreasCount * 2];

            int j = 0;
            int k = 0;

            // Sort into axes
            int aCACount = Min(iClipAreasCount, arrClips.GetUpperBound(0) + 1);
            for (int i = 0; i < aCACount; i++)
            {
                double x = arrClips[i].m_Begin;
                double y = arrClips[i].m_End;

                ClipDirection clipDirection = arrClips[i].m_ClipDirection;
                int marginPixels = arrClips[i].MarginPixels;

                if (clipDirection == ClipDirection.X)
                {
                    // An X area is dropped only when both ends lie on the same side outside the
                    // range. With range 0..10, 12..15 is dropped, while -3..4 and -5..20 are kept.
                    if (x < xMin && y < xMin)
                    {
                        continue;
                    }
                    if (x > xMax && y > xMax)
                    {
                        continue;
                    }
                    aIMarginPixelsX[j] = marginPixels;
                    aDParaCool[j++] = x;
                    aIMarginPixelsX[j] = marginPixels;
                    aDParaCool[j++] = y;
                }
                else if (clipDirection == ClipDirection.Y)
                {
                    // Y areas are not filtered by range.
                    aIMarginPixelsY[k] = marginPixels;
                    aDParaHot[k++] = x;
                    aIMarginPixelsY[k] = marginPixels;
                    aDParaHot[k++] = y;
                }
            }

            float[] fCoordsX = null;
            float[] fCoordsY = null;
            // Six vertices per kept begin/end pair make up two triangles; (j + k) / 2 is the
            // number of pairs.
            PointFloat[] pfTris = new PointFloat[((j + k)/2) * 6];
            int l = 0;

            // Calculate both converting buffers
            if (j > 0)
            {
                // The value and margin arrays are trimmed to the used length before conversion, so
                // the converter sees only kept pairs.
                if (j != iClipAreasCount * 2)
                {
                    System.Array.Resize(ref aDParaCool, j);
                    System.Array.Resize(ref aIMarginPixelsX, j);
                }

                // X values map across the full xMin..xMax range of the axis.
                fCoordsX = series.m_axisX.ValuesToCoordsNonDPI(aDParaCool, xMin, xMax);
                    
                for (int i = 0; i < j; i += 2)
                {
                    float margin = aIMarginPixelsX[i];
                    float fMin;
                    float fMax;

                    // Begin and end may come in either order; the smaller coordinate minus the
                    // margin becomes fMin and the larger plus the margin becomes fMax. For
                    // example, coordinates 300 and 120 with margin 3 give 117 and 303.
                    if (fCoordsX[i] < fCoordsX[i + 1])
                    {
                        fMin = fCoordsX[i];
                        fMin -= margin;
                        fMax = fCoordsX[i + 1];
                        fMax += margin;
                    }
                    else
                    {
                        fMin = fCoordsX[i + 1];
                        fMin -= margin;
                        fMax = fCoordsX[i];
                        fMax += margin;
                    }

                    VerifyCoord(ref fMin, ref fMax);

                    // A band is added only when it still has positive width after clamping.
                    if (fMax > fMin)
                    {
                        pfTris[l].X = fMin;
                        // The band reaches one pixel past the top and bottom of the graph
                        // rectangle.
                        pfTris[l++].Y = m_viewXY.m_drawRoundGraphRect.Top - 1;
                        pfTris[l].X = fMax;
                        pfTris[l++].Y = m_viewXY.m_drawRoundGraphRect.Top - 1;
                        pfTris[l].X = fMax;
                        pfTris[l++].Y = m_viewXY.m_drawRoundGraphRect.Bottom + 1;
                        pfTris[l].X = fMin;
                        pfTris[l++].Y = m_viewXY.m_drawRoundGraphRect.Top - 1;
                        pfTris[l].X = fMax;
                        pfTris[l++].Y = m_viewXY.m_drawRoundGraphRect.Bottom + 1;
                        pfTris[l].X = fMin;
                        pfTris[l++].Y = m_viewXY.m_drawRoundGraphRect.Bottom + 1;
                    }
                }
            }

            if (k > 0)
            {
                if (k != iClipAreasCount * 2)
                {
                    System.Array.Resize(ref aDParaHot, k);
                    System.Array.Resize(ref aIMarginPixelsY, k);
                }

                // Y values are converted within the series' own graph segment, given by its top
                // and height.
                fCoordsY = series.m_axisY.ValuesToCoords(aDParaHot, graphSegmentTop, graphSegmentHeight, false);
                    
                for (int i = 0; i < k; i += 2)
                {
                    float margin = aIMarginPixelsY[i];
                    float fMin;
                    float fMax;

                    if (fCoordsY[i] < fCoordsY[i + 1])
                    {
                        fMin = fCoordsY[i];
                        fMin -= margin;
                        fMax = fCoordsY[i + 1];
                        fMax += margin;
                    }
                    else
                    {
                        fMin = fCoordsY[i + 1];
                        fMin -= margin;
                        fMax = fCoordsY[i];
                        fMax += margin;
                    }

                    VerifyCoord(ref fMin, ref fMax);

                    if (fMax > fMin)
                    {
                        // Y bands reach one pixel past the left and right of the graph rectangle.
                        pfTris[l].X = m_viewXY.m_drawRoundGraphRect.Left - 1;
                        pfTris[l++].Y = fMin;
                        pfTris[l].X = m_viewXY.m_drawRoundGraphRect.Right + 1;
                        pfTris[l++].Y = fMin;
                        pfTris[l].X = m_viewXY.m_drawRoundGraphRect.Right + 1;
                        pfTris[l++].Y = fMax;
                        pfTris[l].X = m_viewXY.m_drawRoundGraphRect.Left - 1;
                        pfTris[l++].Y = fMin;
                        pfTris[l].X = m_viewXY.m_drawRoundGraphRect.Right + 1;
                        pfTris[l++].Y = fMax;
                        pfTris[l].X = m_viewXY.m_drawRoundGraphRect.Left - 1;
                        pfTris[l++].Y = fMax;
                    }
                }
            }

            // The array length comes from the pair count, so it is non-zero whenever any pair was
            // kept.
            if (pfTris.Length > 0)
            {
                DrawData res = null;
                // The X/Y point array is converted to the renderer's point type and turned into
                // triangle draw data.
                m_rd.MakeTriangleDrawData(ref res, pfTris.ToRenderingType(), -1, true);
                
                return res;
            }           
            else
            {
                return null;
            }
        }

        //WPF fails to render extremely large numbers
        private void VerifyCoord(ref float fCoord1, ref float fCoord2)
        {
            // Each coordinate is clamped into MIN_COORDINATE_ON_CLIP..MAX_COORDINATE_ON_CLIP on
            // its own. When both ends fall on the same side, they end up equal and the caller
            // skips the band.
            if (fCoord1 < MIN_COORDINATE_ON_CLIP)
            {
                fCoord1 = MIN_COORDINATE_ON_CLIP;
            }
            if (fCoord1 > MAX_COORDINATE_ON_CLIP)
            {
                fCoord1 = MAX_COORDINATE_ON_CLIP;
            }
            if (fCoord2 < MIN_COORDINATE_ON_CLIP)
            {
                fCoord2 = MIN_COORDINATE_ON_CLIP;
            }
            if (fCoord2 > MAX_COORDINATE_ON_CLIP)
            {
                fCoord2 = MAX_COORDINATE_ON_CLIP;
            }
        }

    }
}

/*
 * Draws the high-low band series of an XY chart. Each series gets filled areas, then its low and
 * high lines, then its low and high points, then its event markers. A first pass over the list
 * rebuilds stale palette colour tables. It also finds the largest colour count, which sizes one
 * multi-colour line effect that is loaded for the whole list. The second pass picks a clip
 * rectangle per series and draws cached draw data through m_rd. The primary bounds use per-page
 * lists picked by rbnlp(), with scrolling, circular-buffer and vertex-buffer paths. The secondary
 * bounds use flat lists. The renderer's antialias flag, clip rectangle, current effect and stencil
 * are shared across all series.
 */
using System;
using System.Collections.Generic;
using System.Resources;
using ElvaRo;
using System.Windows;
using System.Windows.Controls;
using ElvaRo.WPF.Charting.Views.ViewPolar;
using ElvaRo.WPF.Charting.Views.ViewXY;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.SeriesPolar;
using ElvaRo.WPF.Charting.Axes;
using Microsoft.Win32;
using System.Windows.Threading;
using ElvaRo.WPF.Charting.Annotations;

namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        // The multi-colour line shader's entry index that SetPaletteEffectParameters (LightningChart.rbhta) hands the effect
        // (the values are the positions in ShaderEffectMultiColorLine's pixel shader table: linear, linear reversed, log,
        // log reversed, step, step reversed).
        internal enum dkamd
        {
            /// <summary>
            /// Undefined and LinearGradient both have the value 0, so an unset value hands the
            /// effect the same table position as a linear gradient.
            /// </summary>
            Undefined = 0,
            LinearGradient = 0,
            LinearGradientReversed = 1,
            LogarithmicGradient = 2,
            LogarithmicGradientReversed = 3,
            Steps = 4,
            StepsReversed = 5
        }

        #region High-low series rendering

        /// <summary>
        /// Draws every high-low series of the list against one horizontal axis. boundsIndex 0
        /// selects the main grid bounds and the primary data lists, and any other value selects the
        /// secondary bounds and the "2" data lists. The renderer's antialiasing is restored, and
        /// the clip is reset to the grid bounds, only when the loop completes; the early return
        /// leaves both as they were set for the last series.
        /// </summary>
        private void RenderHighLowSeries(
            IList<ElvaRo.WPF.Charting.SeriesXY.HighLowSeriesBase> seriesList, int boundsIndex, ElvaRo.WPF.Charting.Axes.AxisX axisX, double minX, double maxX, bool renderAll, int pageCount)
        {
            // Captured before any series changes it, so the final restore after the loop can put
            // back whatever the caller had set.
            bool previousAntialias = m_rd.AntiAliasActive();

            // gridBounds is the default clip for every series and the rectangle the clip is reset
            // to once all series are drawn.
            ElvaRo.RenderingDefinitions.RectangleRD gridBounds;
            if (boundsIndex == 0)
            {
                gridBounds = axisX.m_rectPrimaryRange;
            }
            else
            {
                gridBounds = axisX.m_rectSecondaryRange;
            }
            // First pass: the largest palette colour table over the whole list. Every series is
            // counted, even one that does not use its palette. For example, tables with 2, 5 and 3
            // entries give 5, which is passed to LoadEffect in an int array.
            int maxColorCount = 0;
            bool usePaletteEffect = false;
            foreach (ElvaRo.WPF.Charting.SeriesXY.HighLowSeriesBase series in seriesList)
            {
                // A null step list counts as zero steps here and in every later palette check.
                int stepCount = series.m_palette.m_listSteps != null ? series.m_palette.m_listSteps.Count : 0;
                // rblhk rebuilds rblhf when the table is missing or its count no longer matches
                // the step count. For example, a palette whose step list grew from 3 to 4 entries
                // while rblhf still holds 3 is rebuilt. The code reads rblhf.Count right after
                // this, so the rebuild is relied on to leave a table in place.
                if (series.m_palette.rblhf == null || stepCount != series.m_palette.rblhf.Count)
                {
                    series.m_palette.rblhk();
                }
                if (maxColorCount < series.m_palette.rblhf.Count)
                {
                    maxColorCount = series.m_palette.rblhf.Count;
                }
                // The flag is combined with OR across the loop, so one series using a palette with
                // at least one step is enough to load the effect for the whole list.
                usePaletteEffect |= series.m_bUsePalette && series.m_palette != null && stepCount > 0;
            }
            // The effect is loaded once, before any series is drawn, and shared by every palette
            // series. Per-series values are set later by SetPaletteEffectParameters before each
            // series' fills.
            if (usePaletteEffect)
            {
                m_rd.CurrentEffectSet(m_rd.LoadEffect(ElvaRo.RenderingDefinitions.EffectFlags.MultiColorLineEffect, new int[] { maxColorCount }));
                // When the effect fails to load, no series of this list is drawn, including series
                // that never use a palette, and no event markers are rendered.
                if (!m_rd.CurrentEffectLoaded())
                {
                    return;
                }
                // The technique name comes from a string lookup; it must match a technique in the
                // loaded multi-colour line effect.
                m_rd.CurrentEffectSetTechnique(global::tawgm.rbqwg(80213));
            }
            // Layered is the fallback when the view has no axis layout object.
            YAxesLayout yAxesLayout = YAxesLayout.Layered;
            if (m_viewXY.m_axisLayout != null)
            {
                yAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
            }
            // Second pass: each series is drawn completely (fills, lines, points, markers) before
            // the next, so later series in the list paint over earlier ones.
            foreach (ElvaRo.WPF.Charting.SeriesXY.HighLowSeriesBase highLow in seriesList)
            {
                if (highLow != null)
                {
                    highLow.SetNewParent(m_viewXY);
                }
                // renderAll also draws series whose m_bVisible is false.
                if (highLow.m_bVisible || renderAll)
                {
                    // A series with no Y axis, or with m_bCancelRendering set, is skipped
                    // entirely, event markers included.
                    if (highLow.m_axisY != null && !highLow.m_bCancelRendering)
                    {
                        if (!highLow.CanHighlight(m_viewXY))
                        {
                            highLow.SetNewParent(m_viewXY);
                        }
                        // Either assignment failing throws. This abandons the remaining series and
                        // leaves the antialias flag, clip and any begun effect as the previous
                        // series left them.
                        if (!m_viewXY.AssignSeriesXAxis(highLow))
                        {
                            throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, global::tawgm.rbqwg(80196), false);
                        }
                        if (!m_viewXY.AssignSeriesYAxis(highLow))
                        {
                            throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, global::tawgm.rbqwg(80152), false);
                        }
                        // The Y axis's position in the view's list; -1 when the list is null or
                        // does not hold this axis.
                        int yAxisIndex = m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes.IndexOf(highLow.m_axisY) : -1;
                        // In Layered layout the position is forced to 0, so a series whose axis is
                        // not in the list is still drawn. In Stacked or Segmented layout that
                        // series is skipped.
                        if (yAxesLayout == YAxesLayout.Layered)
                        {
                            yAxisIndex = 0;
                        }
                        if (yAxisIndex >= 0)
                        {
                            // Fill antialiasing comes from the series flag, and each line's comes
                            // from its style's LineAntialias.Normal. With no separate low line
                            // style, the low line is drawn without antialiasing.
                            bool fillAntialias = highLow.m_bAntialias;
                            bool highLineAntialias = highLow.m_lineStyle.m_enumAntiAliasing == LineAntialias.Normal;
                            bool lowLineAntialias = false;
                            if (highLow.m_lineStyleLow != null)
                            {
                                lowLineAntialias = highLow.m_lineStyleLow.m_enumAntiAliasing == LineAntialias.Normal;
                            }
                            // The flag is indexed by boundsIndex, so the primary and secondary
                            // bounds keep separate change markers.
                            highLow.m_aHasPointsChangedSinceLastDrawdataUpdate[boundsIndex] = false;
                            bool circularBuffer = highLow.rbnks;
                            float segmentTop;
                            float segmentHeight;
                            // The axis segment's top and height are used twice: for the stacked
                            // clip below and as the vertical extent given to CreateClipAreaData.
                            highLow.m_axisY.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
                            ElvaRo.RenderingDefinitions.RectangleRD clipRect = gridBounds;
                            // Only Stacked and Segmented layouts narrow the clip to the axis
                            // segment. The intersection keeps it inside the grid. For example, a
                            // grid spanning y 50..450 and a segment at top 300 with height 200
                            // give a clip of y 300..450, height 150.
                            if (highLow.m_bLimitYToStackSegment)
                            {
                                if (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented)
                                {
                                    ElvaRo.RenderingDefinitions.RectangleRD segmentRect = new ElvaRo.RenderingDefinitions.RectangleRD(gridBounds.Left, segmentTop, gridBounds.Width, segmentHeight);
                                    segmentRect.Intersect(gridBounds);
                                    clipRect = segmentRect;
                                }
                            }
                            // The scale-break clip applies only to the primary bounds when the
                            // visible range index is inside the page list. It replaces clipRect,
                            // so any stacked-segment narrowing computed above is dropped.
                            if (boundsIndex == 0 && axisX.HasScaleBreaksInRange(boundsIndex) && 0 <= axisX.m_iVisibleRangeIndex0 && axisX.m_iVisibleRangeIndex0 < axisX.m_segments.ListVisibleRangePage0.Count)
                            {
                                AxisRange segment = axisX.m_segments.ListVisibleRangePage0[axisX.m_iVisibleRangeIndex0];
                                ElvaRo.RenderingDefinitions.RectangleRD segmentBounds = segment.DrawRectangle;
                                // For a series drawn continuously across a break, the segment is
                                // widened by the break gap so the data reaches across it. On a
                                // reversed axis it is also moved left by the gap, so the widening
                                // is on the left. For example, X 100 width 200 with gap 10 gives
                                // width 210, and reversed gives X 90 width 210.
                                if (highLow.m_bContinuousOverScaleBreak && 0 <= segment.ScaleBreakIndex)
                                {
                                    float gap = (float)axisX.m_listScaleBreaks[segment.ScaleBreakIndex].m_dGap;
                                    segmentBounds.Width += gap;
                                    if (axisX.m_bReversed)
                                    {
                                        segmentBounds.X -= gap;
                                    }
                                }
                                else if (axisX.m_bReversed)
                                {
                                    // A reversed axis without continuous drawing loses half a
                                    // pixel of width, pulling its edge in from the break.
                                    segmentBounds.Width -= 0.5f;
                                }
                                segmentBounds.Intersect(gridBounds);
                                // A segment narrower than one pixel after the intersection skips
                                // this series only.
                                if (segmentBounds.Width < 1f)
                                {
                                    continue;
                                }
                                clipRect = segmentBounds;
                            }
                            // This clip stays in force for all of the series' fills, lines, points
                            // and event markers.
                            m_rd.SetClipRect(clipRect);
                            // Begin and BeginPass here are matched by EndPass and End after the
                            // two fills, under the same palette condition. Lines and points are
                            // therefore drawn outside the effect. The skip above happens before
                            // this point, so it never leaves an effect begun.
                            if (highLow.m_bUsePalette && highLow.m_palette != null)
                            {
                                if ((highLow.m_palette.m_listSteps != null ? highLow.m_palette.m_listSteps.Count : 0) > 0)
                                {
                                    // Given the series' Y axis, so the palette colours are set
                                    // against that axis rather than the X axis.
                                    SetPaletteEffectParameters(highLow.m_axisY, highLow.m_palette);
                                    m_rd.CurrentEffectBegin();
                                    m_rd.CurrentEffectBeginPass(0);
                                }
                            }
                            // The primary bounds read per-page lists at index dataIndex. The
                            // secondary bounds read flat lists in the else branch.
                            if (boundsIndex == 0)
                            {
                                global::ElvaRo.RenderingEngine.DrawData repository = null;
                                // The same dataIndex selects the entry in rbnkc, rbnke, rbnka,
                                // rbnjy, rbnkk and rbnkm.
                                int dataIndex = highLow.rbnlp();
                                // In Scrolling mode a circular-buffer series has its data shifted
                                // in X with rbnkt. Otherwise the entry is combined with rbnkt
                                // passed as the flag. Outside Scrolling the entry is combined only
                                // when it is not empty, so repository stays null for an empty
                                // list.
                                if (axisX.m_enumScrollMode == XAxisScrollMode.Scrolling)
                                {
                                    if (circularBuffer)
                                    {
                                        repository = m_rd.ShiftDataX(highLow.rbnkc[dataIndex].ListDrawData, highLow.rbnkt);
                                    }
                                    else
                                    {
                                        repository = m_rd.CombineDrawData(highLow.rbnkc[dataIndex].ListDrawData, highLow.rbnkt, true);
                                    }
                                }
                                else if (highLow.rbnkc[dataIndex].ListDrawData.Count > 0)
                                {
                                    repository = m_rd.CombineDrawData(highLow.rbnkc[dataIndex].ListDrawData, false, true);
                                }
                                // The clip-area data is built from the visible X range and the
                                // axis segment, and is used to cut holes in the stencil. It is
                                // disposed once this series' primary drawing ends. Without clip
                                // areas, m_aClipAreasInternal is cleared.
                                global::ElvaRo.RenderingEngine.DrawData clipRepository = null;
                                if (highLow.m_aClipAreas != null)
                                {
                                    clipRepository = CreateClipAreaData(highLow, minX, maxX, segmentTop, segmentHeight);
                                }
                                else
                                {
                                    highLow.m_aClipAreasInternal = null;
                                }
                                // With either flag set, each fill is drawn through the stencil by
                                // DrawHighLowSeriesArea. Otherwise the combined data is drawn
                                // directly.
                                bool useFillMask = highLow.rbnkx || highLow.rbnkw;
                                if (repository != null)
                                {
                                    // The combined result is added to the entry it was built from
                                    // before it is drawn.
                                    highLow.rbnkc[dataIndex].AddDrawData(repository);
                                    m_rd.EnableAntiAlias(fillAntialias);
                                    object savedTarget = null;
                                    if (!useFillMask)
                                    {
                                        m_rd.DrawWithDrawData(repository);
                                    }
                                    else
                                    {
                                        // Only when everything is being rendered and the renderer
                                        // reports that a render-target stencil needs a
                                        // depth-stencil surface is the current surface saved and
                                        // an auxiliary one enabled. The saved surface is put back
                                        // and then disposed after the area is drawn.
                                        if (renderAll && m_rd.StencilTestOnRenderTargetTextureNeedsDepthStencilSurface())
                                        {
                                            savedTarget = m_rd.GetDepthStencilSurface();
                                            m_rd.EnableAuxDepthStencilSurface();
                                        }
                                        // Order matters: clear the stencil, mark the fill
                                        // geometry, erase the clip areas from the mark, then draw
                                        // the area through what remains. Clearing after marking
                                        // would lose the mask.
                                        m_rd.ClearStencil(rbjad, 0);
                                        m_rd.DrawDataAsStencil(repository);
                                        if (clipRepository != null)
                                        {
                                            m_rd.ClearDataFromStencil(clipRepository);
                                        }
                                        DrawHighLowSeriesArea(highLow, false);
                                        if (renderAll && m_rd.StencilTestOnRenderTargetTextureNeedsDepthStencilSurface())
                                        {
                                            m_rd.SetDepthStencilSurface(savedTarget);
                                        }
                                        if (savedTarget != null)
                                        {
                                            m_rd.DisposeSurface(savedTarget);
                                        }
                                    }
                                    // Cleared so the null test after the next combine reflects
                                    // only the rbnke result.
                                    repository = null;
                                }
                                // The stencil is turned off after the first fill only when it was
                                // used, and again after the second fill.
                                if (useFillMask)
                                {
                                    m_rd.DisableStencil();
                                }
                                // The second fill comes from rbnke and is drawn with
                                // DrawHighLowSeriesArea's second argument set to true. It also
                                // uses rbnkt only in Scrolling mode and never uses ShiftDataX.
                                if (axisX.m_enumScrollMode == XAxisScrollMode.Scrolling && 0 < highLow.rbnke.Count)
                                {
                                    repository = m_rd.CombineDrawData(highLow.rbnke[dataIndex].ListDrawData, highLow.rbnkt, true);
                                }
                                else if (highLow.rbnke.Count > 0)
                                {
                                    repository = m_rd.CombineDrawData(highLow.rbnke[dataIndex].ListDrawData, false, true);
                                }
                                if (repository != null)
                                {
                                    highLow.rbnke[dataIndex].AddDrawData(repository);
                                    m_rd.EnableAntiAlias(fillAntialias);
                                    object savedTargetReverse = null;
                                    if (!useFillMask)
                                    {
                                        m_rd.DrawWithDrawData(repository);
                                    }
                                    else
                                    {
                                        if (renderAll && m_rd.StencilTestOnRenderTargetTextureNeedsDepthStencilSurface())
                                        {
                                            savedTargetReverse = m_rd.GetDepthStencilSurface();
                                            m_rd.EnableAuxDepthStencilSurface();
                                        }
                                        m_rd.ClearStencil(rbjad, 0);
                                        m_rd.DrawDataAsStencil(repository);
                                        if (clipRepository != null)
                                        {
                                            m_rd.ClearDataFromStencil(clipRepository);
                                        }
                                        DrawHighLowSeriesArea(highLow, true);
                                        if (renderAll && m_rd.StencilTestOnRenderTargetTextureNeedsDepthStencilSurface())
                                        {
                                            m_rd.SetDepthStencilSurface(savedTargetReverse);
                                        }
                                        if (savedTargetReverse != null)
                                            m_rd.DisposeSurface(savedTargetReverse);
                                    }
                                    repository = null;
                                }
                                // Ending the effect here, after both fills, keeps the palette
                                // shader off the lines and points drawn next.
                                if (highLow.m_bUsePalette && highLow.m_palette != null)
                                {
                                    if ((highLow.m_palette.m_listSteps != null ? highLow.m_palette.m_listSteps.Count : 0) > 0)
                                    {
                                        m_rd.CurrentEffectEndPass();
                                        m_rd.CurrentEffectEnd();
                                    }
                                }
                                if (useFillMask)
                                {
                                    m_rd.DisableStencil();
                                }
                                // && binds tighter than ||, so the block runs when the high line
                                // is visible with data at dataIndex, or when the low line is.
                                if (highLow.m_bLineVisible && 0 < highLow.rbnka.Count && 0 < highLow.rbnka[dataIndex].ListDrawData.Count || highLow.m_bLineVisibleLow && 0 < highLow.rbnjy.Count && 0 < highLow.rbnjy[dataIndex].ListDrawData.Count)
                                {
                                    if (axisX.m_enumScrollMode == XAxisScrollMode.Scrolling)
                                    {
                                        // In Scrolling mode the low line is drawn before the high
                                        // line, so the high line is on top where they cross.
                                        if (0 < highLow.rbnjy.Count)
                                        {
                                            if (circularBuffer)
                                            {
                                                repository = m_rd.ShiftDataX(highLow.rbnjy[dataIndex].ListDrawData, highLow.rbnkt);
                                            }
                                            else
                                            {
                                                repository = m_rd.CombineDrawData(highLow.rbnjy[dataIndex].ListDrawData, highLow.rbnkt, true);
                                            }
                                            // With clip areas, the stencil is cleared and filled
                                            // from rbjem, and the clip areas are erased from it.
                                            // The lines are then drawn outside those areas, and
                                            // the stencil is turned off after the high line.
                                            if (clipRepository != null)
                                            {
                                                m_rd.ClearStencil(rbjad, 0);
                                                m_rd.DrawDataAsStencil(rbjem);
                                                m_rd.ClearDataFromStencil(clipRepository);
                                            }
                                            if (repository != null)
                                            {
                                                highLow.rbnjy[dataIndex].AddDrawData(repository);
                                                m_rd.EnableAntiAlias(lowLineAntialias);
                                                m_rd.DrawWithDrawData(repository);
                                                repository = null;
                                            }
                                        }
                                        if (0 < highLow.rbnka.Count)
                                        {
                                            if (circularBuffer)
                                            {
                                                repository = m_rd.ShiftDataX(highLow.rbnka[dataIndex].ListDrawData, highLow.rbnkt);
                                            }
                                            else
                                            {
                                                repository = m_rd.CombineDrawData(highLow.rbnka[dataIndex].ListDrawData, highLow.rbnkt, true);
                                            }
                                            if (repository != null)
                                            {
                                                highLow.rbnka[dataIndex].AddDrawData(repository);
                                                m_rd.EnableAntiAlias(highLineAntialias);
                                                m_rd.DrawWithDrawData(repository);
                                            }
                                        }
                                        if (clipRepository != null)
                                        {
                                            m_rd.DisableStencil();
                                        }
                                    }
                                    else
                                    {
                                        // Outside Scrolling mode the lines can be drawn from
                                        // cached vertex buffers. This happens only for a solid
                                        // pattern in Sweeping mode with more than one page; for
                                        // example, a pageCount of 1 always draws from the draw
                                        // data.
                                        bool useLineCache = highLow.m_lineStyle.m_enumPattern == LinePattern.Solid && (axisX.m_enumScrollMode == XAxisScrollMode.Sweeping && pageCount > 1);
                                        global::ElvaRo.RenderingEngine.DrawData lineRepository = null;
                                        if (highLow.rbnjy != null && 0 < highLow.rbnjy.Count && 0 < highLow.rbnjy[dataIndex].ListDrawData.Count)
                                        {
                                            repository = m_rd.CombineDrawData(highLow.rbnjy[dataIndex].ListDrawData, false, true);
                                            if (repository != null)
                                            {
                                                highLow.rbnjy[dataIndex].AddDrawData(repository);
                                            }
                                            // The line drawn is the first draw-data entry of the
                                            // list after the combine, not the combine result
                                            // itself.
                                            lineRepository = highLow.rbnjy[dataIndex].ListDrawData[0];
                                        }
                                        if (useLineCache && lineRepository != null)
                                        {
                                            // Draw data too big for a vertex buffer turns the
                                            // cache off and disposes the low-line buffer rbnkg.
                                            if (m_rd.IsDrawDataTooBigForVertexBuffer(lineRepository))
                                            {
                                                useLineCache = false;
                                                if (highLow.rbnkg != null)
                                                {
                                                    m_rd.DisposeVertexBuffer(ref highLow.rbnkg);
                                                    highLow.rbnkg = null;
                                                }
                                            }
                                            if (0 < highLow.rbnjy[dataIndex].ListDrawData.Count)
                                            {
                                                // The store is given the existing rbnkg and returns
                                                // the buffer to keep, writing rbnop as an out value.
                                                // The cache is used only when a buffer comes back.
                                                highLow.rbnkg = m_rd.StoreVertexBufferDataFromVertices(highLow.rbnkg, lineRepository, true, out highLow.rbnop);
                                                useLineCache = highLow.rbnkg != null;
                                            }
                                        }
                                        // Same stencil sequence as in Scrolling mode: clear, fill
                                        // from rbjem, erase the clip areas, and turn it off after
                                        // the high line.
                                        if (clipRepository != null)
                                        {
                                            m_rd.ClearStencil(rbjad, 0);
                                            m_rd.DrawDataAsStencil(rbjem);
                                            m_rd.ClearDataFromStencil(clipRepository);
                                        }
                                        if (lineRepository != null)
                                        {
                                            m_rd.EnableAntiAlias(lowLineAntialias);
                                            if (useLineCache)
                                            {
                                                m_rd.DrawWithVertexBufferData(highLow.rbnkg, lineRepository, highLow.rbnop);
                                            }
                                            else
                                            {
                                                m_rd.DrawWithDrawData(lineRepository);
                                            }
                                        }
                                        // Both locals are reset so the high line below cannot
                                        // reuse the low line's data.
                                        repository = null;
                                        lineRepository = null;
                                        // Unlike the low line, the high line checks dataIndex
                                        // against rbnka's count before indexing.
                                        if (dataIndex < highLow.rbnka.Count && 0 < highLow.rbnka[dataIndex].ListDrawData.Count)
                                        {
                                            repository = m_rd.CombineDrawData(highLow.rbnka[dataIndex].ListDrawData, false, true);
                                            if (repository != null)
                                            {
                                                highLow.rbnka[dataIndex].AddDrawData(repository);
                                            }
                                        }
                                        if (dataIndex < highLow.rbnka.Count && 0 < highLow.rbnka[dataIndex].ListDrawData.Count)
                                        {
                                            lineRepository = highLow.rbnka[dataIndex].ListDrawData[0];
                                        }
                                        // Like the low line, the high line uses the cache only
                                        // for solid lines in sweeping mode with several pages.
                                        useLineCache = highLow.m_lineStyle.m_enumPattern == LinePattern.Solid && (axisX.m_enumScrollMode == XAxisScrollMode.Sweeping && pageCount > 1);
                                        // The high line keeps its own buffer, rbnkh, which is
                                        // disposed when its data is too big. rbnop is shared with
                                        // the low line and holds the high line's value after its
                                        // store.
                                        if (useLineCache && lineRepository != null && m_rd.IsDrawDataTooBigForVertexBuffer(lineRepository))
                                        {
                                            useLineCache = false;
                                            if (highLow.rbnkh != null)
                                            {
                                                m_rd.DisposeVertexBuffer(ref highLow.rbnkh);
                                                highLow.rbnkh = null;
                                            }
                                        }
                                        if (useLineCache && dataIndex < highLow.rbnka.Count && 0 < highLow.rbnka[dataIndex].ListDrawData.Count)
                                        {
                                            highLow.rbnkh = m_rd.StoreVertexBufferDataFromVertices(highLow.rbnkh, lineRepository, true, out highLow.rbnop);
                                            useLineCache = highLow.rbnkh != null;
                                        }
                                        if (lineRepository != null)
                                        {
                                            m_rd.EnableAntiAlias(highLineAntialias);
                                            if (useLineCache)
                                            {
                                                m_rd.DrawWithVertexBufferData(highLow.rbnkh, lineRepository, highLow.rbnop);
                                            }
                                            else
                                            {
                                                m_rd.DrawWithDrawData(lineRepository);
                                            }
                                        }
                                        if (clipRepository != null)
                                        {
                                            m_rd.DisableStencil();
                                        }
                                    }
                                }
                                // Points use rbnku for shifting and combining, where fills and
                                // lines use rbnkt.
                                if (highLow.m_bPointsVisibleLow || highLow.m_bPointsVisibleHigh)
                                {
                                    global::ElvaRo.RenderingEngine.DrawData lowPoints = null;
                                    global::ElvaRo.RenderingEngine.DrawData highPoints = null;
                                    if (axisX.m_enumScrollMode == XAxisScrollMode.Scrolling)
                                    {
                                        if (circularBuffer)
                                        {
                                            if (highLow.m_bPointsVisibleLow && 0 < highLow.rbnkk.Count)
                                            {
                                                lowPoints = m_rd.ShiftDataX(highLow.rbnkk[dataIndex].ListDrawData, highLow.rbnku);
                                            }
                                            if (highLow.m_bPointsVisibleHigh && 0 < highLow.rbnkm.Count)
                                            {
                                                highPoints = m_rd.ShiftDataX(highLow.rbnkm[dataIndex].ListDrawData, highLow.rbnku);
                                            }
                                        }
                                        else
                                        {
                                            if (highLow.m_bPointsVisibleLow && 0 < highLow.rbnkk.Count)
                                            {
                                                lowPoints = m_rd.CombineDrawData(highLow.rbnkk[dataIndex].ListDrawData, highLow.rbnku, true);
                                            }
                                            if (highLow.m_bPointsVisibleHigh && 0 < highLow.rbnkm.Count)
                                            {
                                                highPoints = m_rd.CombineDrawData(highLow.rbnkm[dataIndex].ListDrawData, highLow.rbnku, true);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (highLow.m_bPointsVisibleLow && 0 < highLow.rbnkk.Count)
                                        {
                                            lowPoints = m_rd.CombineDrawData(highLow.rbnkk[dataIndex].ListDrawData, false, true);
                                        }
                                        if (highLow.m_bPointsVisibleHigh && 0 < highLow.rbnkm.Count)
                                        {
                                            highPoints = m_rd.CombineDrawData(highLow.rbnkm[dataIndex].ListDrawData, false, true);
                                        }
                                    }
                                    // Low points take antialiasing from their own style. With no
                                    // style, the flag last set by the lines carries over.
                                    if (highLow.m_pointStyleLow != null)
                                    {
                                        m_rd.EnableAntiAlias(highLow.m_pointStyleLow.m_bAntialiasing);
                                    }
                                    if (clipRepository != null)
                                    {
                                        m_rd.ClearStencil(rbjad, 0);
                                        m_rd.DrawDataAsStencil(rbjem);
                                        m_rd.ClearDataFromStencil(clipRepository);
                                    }
                                    if (lowPoints != null)
                                    {
                                        highLow.rbnkk[dataIndex].AddDrawData(lowPoints);
                                        m_rd.DrawWithDrawData(lowPoints);
                                    }
                                    // High points use their own style and fall back to
                                    // m_pointStyle. If both are null, the low points' flag stays
                                    // in effect.
                                    if (highLow.m_pointStyleHigh != null)
                                    {
                                        m_rd.EnableAntiAlias(highLow.m_pointStyleHigh.m_bAntialiasing);
                                    }
                                    else if (highLow.m_pointStyle != null)
                                    {
                                        m_rd.EnableAntiAlias(highLow.m_pointStyle.m_bAntialiasing);
                                    }
                                    if (highPoints != null)
                                    {
                                        highLow.rbnkm[dataIndex].AddDrawData(highPoints);
                                        m_rd.DrawWithDrawData(highPoints);
                                    }
                                    if (clipRepository != null)
                                    {
                                        m_rd.DisableStencil();
                                    }
                                }
                                // The clip-area data lives only for this series' primary drawing.
                                global::ElvaRo.RenderingEngine.DrawData.Dispose(clipRepository);
                            }
                            else
                            {
                                // The secondary bounds use the flat lists rbnkd, rbnkf, rbnjz,
                                // rbnkb, rbnkl and rbnkn. They have no scroll-mode branches. Fills
                                // always go through the stencil, whatever rbnkx and rbnkw hold.
                                global::ElvaRo.RenderingEngine.DrawData clipRepositoryX2 = null;
                                if (highLow.m_aClipAreas != null)
                                {
                                    clipRepositoryX2 = CreateClipAreaData(highLow, minX, maxX, segmentTop, segmentHeight);
                                }
                                else
                                {
                                    highLow.m_aClipAreasInternal = null;
                                }
                                global::ElvaRo.RenderingEngine.DrawData repositoryX2 = null;
                                repositoryX2 = m_rd.CombineDrawData(highLow.rbnkd, false, true);
                                if (repositoryX2 != null)
                                {
                                    // As on the primary path, the combined result is added to its
                                    // list before the stencil is marked from it.
                                    highLow.rbnkd.Add(repositoryX2);
                                    m_rd.EnableAntiAlias(fillAntialias);
                                    m_rd.ClearStencil(rbjad, 0);
                                    m_rd.DrawDataAsStencil(repositoryX2);
                                    if (clipRepositoryX2 != null)
                                    {
                                        m_rd.ClearDataFromStencil(clipRepositoryX2);
                                    }
                                    DrawHighLowSeriesArea(highLow, false);
                                }
                                // The second fill, from rbnkf, reuses the same variable and passes
                                // true to DrawHighLowSeriesArea, like the second primary fill.
                                repositoryX2 = m_rd.CombineDrawData(highLow.rbnkf, false, true);
                                if (repositoryX2 != null)
                                {
                                    highLow.rbnkf.Add(repositoryX2);
                                    m_rd.EnableAntiAlias(fillAntialias);
                                    m_rd.ClearStencil(rbjad, 0);
                                    m_rd.DrawDataAsStencil(repositoryX2);
                                    if (clipRepositoryX2 != null)
                                    {
                                        m_rd.ClearDataFromStencil(clipRepositoryX2);
                                    }
                                    DrawHighLowSeriesArea(highLow, true);
                                }
                                // The palette effect ends after both fills here too, before lines
                                // and points.
                                if (highLow.m_bUsePalette && highLow.m_palette != null)
                                {
                                    if ((highLow.m_palette.m_listSteps != null ? highLow.m_palette.m_listSteps.Count : 0) > 0)
                                    {
                                        m_rd.CurrentEffectEndPass();
                                        m_rd.CurrentEffectEnd();
                                    }
                                }
                                // The stencil is turned off unconditionally because both fills on
                                // this path always use it.
                                m_rd.DisableStencil();
                                // The list counts stand in for the per-page data checks of the
                                // primary path. A visible line with an empty list does not count.
                                if (highLow.m_bLineVisible && 0 < highLow.rbnkb.Count || highLow.m_bLineVisibleLow && 0 < highLow.rbnjz.Count)
                                {
                                    repositoryX2 = m_rd.CombineDrawData(highLow.rbnjz, false, true);
                                    if (clipRepositoryX2 != null)
                                    {
                                        m_rd.ClearStencil(rbjad, 0);
                                        m_rd.DrawDataAsStencil(rbjem);
                                        m_rd.ClearDataFromStencil(clipRepositoryX2);
                                    }
                                    if (repositoryX2 != null)
                                    {
                                        highLow.rbnjz.Add(repositoryX2);
                                        m_rd.EnableAntiAlias(lowLineAntialias);
                                        m_rd.DrawWithDrawData(repositoryX2);
                                    }
                                    repositoryX2 = m_rd.CombineDrawData(highLow.rbnkb, false, true);
                                    if (repositoryX2 != null)
                                    {
                                        highLow.rbnkb.Add(repositoryX2);
                                        m_rd.EnableAntiAlias(highLineAntialias);
                                        m_rd.DrawWithDrawData(repositoryX2);
                                    }
                                    if (clipRepositoryX2 != null)
                                    {
                                        m_rd.DisableStencil();
                                    }
                                }
                                if (highLow.m_bPointsVisibleLow || highLow.m_bPointsVisibleHigh)
                                {
                                    // With clip areas, the stencil is rebuilt from rbjem and the
                                    // clip areas are erased, so both point sets are drawn outside
                                    // them.
                                    if (clipRepositoryX2 != null)
                                    {
                                        m_rd.ClearStencil(rbjad, 0);
                                        m_rd.DrawDataAsStencil(rbjem);
                                        m_rd.ClearDataFromStencil(clipRepositoryX2);
                                    }
                                    repositoryX2 = m_rd.CombineDrawData(highLow.rbnkl, false, true);
                                    if (repositoryX2 != null)
                                    {
                                        highLow.rbnkl.Add(repositoryX2);
                                        if (highLow.m_pointStyleLow != null)
                                            m_rd.EnableAntiAlias(highLow.m_pointStyleLow.m_bAntialiasing);
                                        m_rd.DrawWithDrawData(repositoryX2);
                                    }
                                    // High points take the high style's antialiasing, falling back
                                    // to m_pointStyle; with neither, the low points' flag stays in
                                    // effect.
                                    global::ElvaRo.RenderingEngine.DrawData highPointsX2 = m_rd.CombineDrawData(highLow.rbnkn, false, true);
                                    if (highPointsX2 != null)
                                    {
                                        highLow.rbnkn.Add(highPointsX2);
                                        if (highLow.m_pointStyleHigh != null)
                                            m_rd.EnableAntiAlias(highLow.m_pointStyleHigh.m_bAntialiasing);
                                        else if (highLow.m_pointStyle != null)
                                            m_rd.EnableAntiAlias(highLow.m_pointStyle.m_bAntialiasing);
                                        m_rd.DrawWithDrawData(highPointsX2);
                                    }
                                    if (clipRepositoryX2 != null)
                                    {
                                        m_rd.DisableStencil();
                                    }
                                }
                                global::ElvaRo.RenderingEngine.DrawData.Dispose(clipRepositoryX2);
                            }
                            // Event markers are drawn after the series' points and under the same
                            // clip, for both bounds.
                            RenderSeriesEventMarkers(minX, maxX, highLow, boundsIndex, pageCount);
                        }
                    }
                }
            }
            // Reached only when every series has been handled. The antialias flag goes back to the
            // caller's value and the clip goes back to the full grid bounds for this list.
            m_rd.EnableAntiAlias(previousAntialias);
            m_rd.SetClipRect(gridBounds);
        }

        #endregion
    }
}

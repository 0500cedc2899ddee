/*
 * Draws a list of high-low series into the graph area of one X axis for one draw pass. Each series
 * has an upper and a lower line, fills and optional point markers. A first loop makes each series'
 * sorted palette steps current and finds the largest step count. That lets a single multi-color
 * effect, sized for every series, be loaded before any drawing. A second loop takes each drawable
 * series, checks its axis indices, builds a clip rectangle, then draws fills through the stencil
 * buffer, lines and points from the series' cached draw data. Pass 0 uses per-segment-group
 * caches, shifted or combined by scroll mode, while other passes combine flat lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting;
using System.Linq;
using ElvaRo.RenderingEngine;

namespace ElvaRo.WinForms.Charting
{
    public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt
    {
        /// <summary>
        /// drawPass picks both the target rectangle and which caches are read: 0 uses the
        /// per-segment-group lists, any other value uses the flat lists. includeHidden also draws
        /// series whose m_bVisible is false, and enables the depth-stencil surface swap around
        /// gradient fills. sweepCount above 1 is one of the conditions for reusing lower-line
        /// vertex buffers in pass 0.
        /// </summary>
        void RenderHighLowSeriesPass(IList<HighLowSeriesBase> seriesList, int drawPass, AxisX xAxis, double rangeMin, double rangeMax, bool includeHidden, int sweepCount)
        {
            // Saved so the per-series EnableAntiAlias calls below can be undone once every series
            // has been drawn.
            bool prevAntialias = m_rd.AntiAliasActive();
            // Pass 0 draws into navbl; any other pass replaces it with navbm. This rectangle is
            // both the default clip and the bound that stacked-segment and scale-break clips are
            // intersected with.
            RectangleRD graphRect = xAxis.navbl;
            if (drawPass != 0)
            {
                graphRect = xAxis.navbm;
            }
            // Largest sorted palette step count over all series, 0 if none has steps; it sizes the
            // shared effect loaded below.
            int maxPaletteSteps = 0;
            bool usePaletteEffect = false;
            foreach (HighLowSeriesBase series in seriesList)
            {
                // A null step list counts as zero steps, so a series without steps still goes
                // through the refresh check that follows.
                int count = (series.m_palette.m_listSteps != null ? series.m_palette.m_listSteps.Count : 0);
                // The sorted, scaled list is rebuilt when it doesn't exist yet or its length no
                // longer matches the raw steps. For example, 4 raw steps against 3 sorted entries
                // triggers UpdateStepsActual. The following lines read the sorted list's Count
                // without a null check, so this refresh has to come first.
                if (series.m_palette.m_listSortedScaledPaletteSteps == null || count != series.m_palette.m_listSortedScaledPaletteSteps.Count)
                {
                    series.m_palette.UpdateStepsActual();
                }
                if (maxPaletteSteps < series.m_palette.m_listSortedScaledPaletteSteps.Count)
                {
                    maxPaletteSteps = series.m_palette.m_listSortedScaledPaletteSteps.Count;
                }
                // Accumulated with OR, so one palette-using series with at least one step is
                // enough to load the effect for the whole list.
                usePaletteEffect |= series.m_bUsePalette && series.m_palette != null && count > 0;
            }
            if (usePaletteEffect)
            {
                // One effect serves all series, sized by the largest step count. For example,
                // series with 2 and 5 steps load it with 5.
                m_rd.CurrentEffectSet(m_rd.LoadEffect(ElvaRo.RenderingDefinitions.EffectFlags.MultiColorLineEffect,
                    new int[] { maxPaletteSteps }));
                // If the effect can't be loaded the method returns before any series is drawn.
                // Nothing has been changed on the renderer at that point, so no antialias or clip
                // state needs resetting.
                if (!m_rd.CurrentEffectLoaded()) return;
                m_rd.CurrentEffectSetTechnique(global::gtbbp.ljpln(86817));
            }
            // Layered is assumed when the view has no axis layout object. In that case the Y axis
            // index check further down always passes.
            YAxesLayout yAxesLayout = YAxesLayout.Layered;
            if (m_viewXY.m_axisLayout != null)
            {
                yAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
            }
            // Declared once for the loop and assigned for each series before any line is drawn.
            bool lineAntialias, lowLineAntialias;
            foreach (HighLowSeriesBase series in seriesList)
            {
                if (series != null)
                {
                    // Reparents every series in the list to this view, visible or not.
                    series.ChangeParentChartNode(m_viewXY);
                }
                // Hidden series are only drawn when includeHidden is set.
                if (series.m_bVisible || includeHidden)
                {
                    // A series is drawn only when it has a natkq axis and nauip is false.
                    if (series.natkq != null && !series.nauip)
                    {
                        // When opjyo reports false for this view, the series is reparented again
                        // before its axis indices are checked.
                        if (!series.opjyo(m_viewXY))
                        {
                            series.ChangeParentChartNode(m_viewXY);
                        }
                        // A series whose X or Y axis index is not in the view throws a
                        // ChartException, which stops the rendering of this and every later series
                        // in the list.
                        if (!m_viewXY.ContainsXAxisIndex(series))
                        {
                            throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, global::gtbbp.ljpln(86800), false);
                        }
                        if (!m_viewXY.ContainsYAxisIndex(series))
                        {
                            throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, global::gtbbp.ljpln(86892), false);
                        }
                        // -1 when the view has no Y axis list or natkq is not in it. Such a series
                        // is skipped entirely unless the layout is Layered.
                        int yAxisIndex = m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes.IndexOf(series.natkq) : -1;
                        // In Layered layout the index is forced to 0, so the index is no longer a
                        // gate and any series reaching here is drawn.
                        if (yAxesLayout == YAxesLayout.Layered)
                        {
                            yAxisIndex = 0;
                        }
                        if (yAxisIndex >= 0)
                        {
                            // Fill antialiasing comes from the series flag. Line antialiasing
                            // comes from each line style's enum, where only Normal turns it on.
                            bool antialias = series.m_bAntialias;
                            if (series.m_lineStyle.m_enumAntiAliasing == LineAntialias.Normal)
                            {
                                lineAntialias = true;
                            }
                            else
                            {
                                lineAntialias = false;
                            }
                            // Without a separate low line style the lower line is drawn without
                            // antialiasing, whatever the upper style says.
                            if (series.m_lineStyleLow != null)
                            {
                                if (series.m_lineStyleLow.m_enumAntiAliasing == LineAntialias.Normal)
                                {
                                    lowLineAntialias = true;
                                }
                                else
                                {
                                    lowLineAntialias = false;
                                }
                            }
                            else
                            {
                                lowLineAntialias = false;
                            }
                            // Cleared per pass, so the flag for the other pass stays set until
                            // that pass draws.
                            series.m_aHasPointsChangedSinceLastDrawdataUpdate[drawPass] = false;
                            // Read once before drawing. In Scrolling mode it decides between
                            // ShiftDataX and CombineDrawData for the upper fill, both lines and
                            // the points.
                            bool newChunkAdded = series.nauet;
                            float segmentTop, segmentHeight;
                            // Segment bounds of the series' Y axis. They feed both the
                            // stacked-segment clip and the clip-area cache lookup.
                            series.natkq.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
                            RectangleRD clipRect = graphRect;
                            // The clip shrinks to the axis segment only when the series asks for
                            // it and the layout is Stacked or Segmented. For example, a graph rect
                            // at top 50 with height 400 and a segment at top 250 with height 300
                            // intersect to top 250 with height 200.
                            if (series.m_bLimitYToStackSegment)
                            {
                                if (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented)
                                {
                                    RectangleRD seriesUnitSegmentRect = new RectangleRD(graphRect.Left, segmentTop, graphRect.Width, segmentHeight);
                                    seriesUnitSegmentRect.Intersect(graphRect);
                                    clipRect = seriesUnitSegmentRect;
                                }
                            }
                            // With scale breaks
                            if (drawPass == 0)
                            {
                                // Only pass 0 honours scale breaks. A valid current interval
                                // replaces clipRect, including any stacked-segment clip computed
                                // just above.
                                if (xAxis.IsBrokenScale(drawPass))
                                {
                                    // navbn must index into yxkhn. Out of range, the series keeps
                                    // the clip rectangle computed above.
                                    if (0 <= xAxis.navbn && xAxis.navbn < xAxis.navbq.yxkhn.Count)
                                    {
                                        Lcal currentInterval = xAxis.navbq.yxkhn[xAxis.navbn];
                                        RectangleRD rect = currentInterval.oqoit;
                                        // A series drawn continuously over the break gets its
                                        // interval widened by the gap of break oqois, and a
                                        // reversed axis widens it to the left. For example, X 100
                                        // and width 200 with gap 10 become width 210, and X 90
                                        // when reversed.
                                        if (series.m_bContinuousOverScaleBreak && 0 <= currentInterval.oqois)
                                        {
                                            float gap = (float)xAxis.navcc[currentInterval.oqois].m_dGap;
                                            rect.Width += gap;
                                            if (xAxis.m_bReversed)
                                            {
                                                rect.X -= gap;
                                            }
                                        }
                                        else if (xAxis.m_bReversed)
                                        {
                                            rect.Width -= 0.5f; // so not to stick to next scalebreak
                                        }
                                        // The widened interval is bounded by the graph rectangle
                                        // again before its width is tested.
                                        rect.Intersect(graphRect);
                                        // The skipped series also gets no event markers, because
                                        // the continue jumps past DrawSeriesEventMarkers.
                                        if (rect.Width < 1)
                                        {
                                            // A scale-break interval narrower than one pixel skips
                                            // this series only.
                                            continue;
                                        }
                                        clipRect = rect;
                                    }
                                }
                            }
                            // Applied before any of this series' drawing, and stays in force until
                            // the next series or the final reset.
                            m_rd.SetClipRect(clipRect);
                            // Line color
                            if (series.m_bUsePalette && series.m_palette != null)
                            {
                                if ((series.m_palette.m_listSteps != null ? series.m_palette.m_listSteps.Count : 0) > 0)
                                {
                                    // Palette parameters are set against this series' Y axis and
                                    // pass 0 of the shared effect is begun. The matching EndPass
                                    // and End come after both fills and before the lines, so the
                                    // effect is active only while fills are drawn.
                                    SetPaletteParameters(series.natkq, series.m_palette);
                                    m_rd.CurrentEffectBegin();
                                    m_rd.CurrentEffectBeginPass(0);
                                }
                            }
                            // Pass 0 reads the segment-group caches at dataIndex. The else branch
                            // further down works on flat lists instead.
                            if (drawPass == 0)
                            {
                                DrawData geometry = null;

                                // One index shared by the naued, nauef, naudz, naueb, nauel and
                                // nauen caches for this series.
                                int dataIndex = series.GetOrCreateSegmentGroupIndex();

                                // UPPER LINES

                                // Fill
                                if (xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling)
                                {
                                    // Scrolling shifts the cached upper fill by naueu when a new
                                    // chunk was added, otherwise combines it with naueu. Other
                                    // modes combine without it, and only when the cache is
                                    // non-empty, leaving geometry null otherwise.
                                    if (newChunkAdded)
                                    {
                                        geometry = m_rd.ShiftDataX(series.naued[dataIndex].paodn, series.naueu);
                                    }
                                    else
                                    {
                                        geometry = m_rd.CombineDrawData(series.naued[dataIndex].paodn, series.naueu, true);
                                    }
                                }
                                else
                                {
                                    if (series.naued[dataIndex].paodn.Count > 0)
                                    {
                                        geometry = m_rd.CombineDrawData(series.naued[dataIndex].paodn, false, true);
                                    }
                                }
                                DrawData clip = null;
                                // With clip areas, a cached clip geometry is fetched for the
                                // current range and segment. Without them, naukf is cleared to
                                // null.
                                if (series.m_aClipAreas != null)
                                {
                                    clip = GetClipAreaForSeriesCache(series, rangeMin, rangeMax, segmentTop, segmentHeight);
                                }
                                else
                                {
                                    series.naukf = null;
                                }
                                // Gradient fills need the stencil path. Plain fills are drawn
                                // directly, and clip areas are not applied to them.
                                bool areaOrLineGradient = series.nauey || series.nauex;

                                // Fill
                                if (geometry != null)
                                {
                                    // The combined geometry is handed back to the cache entry
                                    // before drawing. The lower fill, lines and points follow the
                                    // same order.
                                    series.naued[dataIndex].jdtsm(geometry);
                                    m_rd.EnableAntiAlias(antialias);

                                    object clip2 = null;
                                    if (!areaOrLineGradient)
                                    {
                                        m_rd.DrawWithDrawData(geometry);
                                    }
                                    else
                                    {
                                        // With includeHidden, and when the renderer says the
                                        // stencil test needs a depth-stencil surface, the current
                                        // surface is saved and an auxiliary one enabled. It is
                                        // restored after the fill.
                                        if (includeHidden && m_rd.StencilTestOnRenderTargetTextureNeedsDepthStencilSurface())
                                        {
                                            clip2 = m_rd.GetDepthStencilSurface();
                                            m_rd.EnableAuxDepthStencilSurface();
                                        }
                                        // Stencil sequence: clear it, mark the fill geometry, cut
                                        // out the clip areas, then let RenderHighLowSeriesFill
                                        // paint inside what is left. Changing this order would let
                                        // fill show inside clip areas or outside its shape.
                                        m_rd.ClearStencil(lmtfs, 0);
                                        m_rd.DrawDataAsStencil(geometry);
                                        if (clip != null)
                                        {
                                            m_rd.ClearDataFromStencil(clip);
                                        }
                                        // false selects the upper fill; the lower fill below
                                        // passes true.
                                        RenderHighLowSeriesFill(series, false);
                                        if (includeHidden && m_rd.StencilTestOnRenderTargetTextureNeedsDepthStencilSurface())
                                        {
                                            m_rd.SetDepthStencilSurface(clip2);
                                        }
                                        // The saved surface object is released once it has been
                                        // set back on the renderer.
                                        if (clip2 != null)
                                        {
                                            m_rd.DisposeMesh(ref clip2);
                                        }
                                    }
                                    // Reset so the lower-fill step below starts without the upper
                                    // geometry.
                                    geometry = null;
                                }

                                if (areaOrLineGradient)
                                {
                                    // Stenciling is switched off between the upper and lower fill.
                                    // The lower fill clears and re-marks the stencil for itself.
                                    m_rd.DisableStencil();
                                }

                                // LOWER LINES

                                // Fill
                                if (xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling && 0 < series.nauef.Count)
                                {
                                    // Unlike the upper fill, the lower fill is always combined,
                                    // never shifted, even when a new chunk was added.
                                    geometry = m_rd.CombineDrawData(series.nauef[dataIndex].paodn, series.naueu, true);
                                }
                                else
                                {
                                    if (series.nauef.Count > 0)
                                    {
                                        geometry = m_rd.CombineDrawData(series.nauef[dataIndex].paodn, false, true);
                                    }
                                }
                                if (geometry != null)
                                {
                                    series.nauef[dataIndex].jdtsm(geometry);
                                    m_rd.EnableAntiAlias(antialias);

                                    object clip2 = null;
                                    if (!areaOrLineGradient)
                                    {
                                        m_rd.DrawWithDrawData(geometry);
                                    }
                                    else
                                    {
                                        if (includeHidden && m_rd.StencilTestOnRenderTargetTextureNeedsDepthStencilSurface())
                                        {
                                            clip2 = m_rd.GetDepthStencilSurface();
                                            m_rd.EnableAuxDepthStencilSurface();
                                        }
                                        m_rd.ClearStencil(lmtfs, 0);
                                        m_rd.DrawDataAsStencil(geometry);
                                        if (clip != null)
                                        {
                                            m_rd.ClearDataFromStencil(clip);
                                        }
                                        // true selects the lower fill.
                                        RenderHighLowSeriesFill(series, true);
                                        if (includeHidden && m_rd.StencilTestOnRenderTargetTextureNeedsDepthStencilSurface())
                                        {
                                            m_rd.SetDepthStencilSurface(clip2);
                                        }
                                    }
                                    geometry = null;
                                }

                                // Line color
                                if (series.m_bUsePalette && series.m_palette != null)
                                {
                                    if ((series.m_palette.m_listSteps != null ? series.m_palette.m_listSteps.Count : 0) > 0)
                                    {
                                        // Ends the palette effect begun before the fills, so the
                                        // lines and points below are drawn without it.
                                        m_rd.CurrentEffectEndPass();
                                        m_rd.CurrentEffectEnd();
                                    }
                                }

                                if (areaOrLineGradient)
                                {
                                    m_rd.DisableStencil();
                                }

                                // Draw LINES.
                                if ((series.m_bLineVisible && 0 < series.naueb.Count && 0 < series.naueb[dataIndex].paodn.Count)
                                    ||
                                    (series.m_bLineVisibleLow && 0 < series.naudz.Count && 0 < series.naudz[dataIndex].paodn.Count)
                                    )
                                {
                                    // Entered when either line is visible and has data. Inside,
                                    // each line is drawn whenever its cache holds data. The lower
                                    // line is drawn first so the upper line lands on top.
                                    if (xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling)
                                    {
                                        // LOWER
                                        if (0 < series.naudz.Count)
                                        {
                                            if (newChunkAdded)
                                            {
                                                // Shift or combine by naueu follows newChunkAdded,
                                                // just as for the upper fill.
                                                geometry = m_rd.ShiftDataX(series.naudz[dataIndex].paodn, series.naueu);
                                            }
                                            else
                                            {
                                                geometry = m_rd.CombineDrawData(series.naudz[dataIndex].paodn, series.naueu, true);
                                            }
                                            if (clip != null)
                                            {
                                                // The whole area lmtke is marked and the clip areas
                                                // cut out of it. Both lines then draw under that
                                                // stencil, which is disabled after the upper line.
                                                m_rd.ClearStencil(lmtfs, 0);
                                                m_rd.DrawDataAsStencil(lmtke);
                                                m_rd.ClearDataFromStencil(clip);
                                            }
                                            if (geometry != null)
                                            {
                                                series.naudz[dataIndex].jdtsm(geometry);
                                                m_rd.EnableAntiAlias(lowLineAntialias);
                                                m_rd.DrawWithDrawData(geometry);
                                                geometry = null;
                                            }
                                        }
                                        // UPPER
                                        if (0 < series.naueb.Count)
                                        {
                                            if (newChunkAdded)
                                            {
                                                geometry = m_rd.ShiftDataX(series.naueb[dataIndex].paodn, series.naueu);
                                            }
                                            else
                                            {
                                                geometry = m_rd.CombineDrawData(series.naueb[dataIndex].paodn, series.naueu, true);
                                            }
                                            if (geometry != null)
                                            {
                                                series.naueb[dataIndex].jdtsm(geometry);
                                                m_rd.EnableAntiAlias(lineAntialias);
                                                m_rd.DrawWithDrawData(geometry);
                                            }
                                        }
                                        // Disabled only when the clip-area stencil was set up
                                        // above.
                                        if (clip != null)
                                        {
                                            m_rd.DisableStencil();
                                        }
                                    }
                                    else
                                    {

                                        // Lower-line vertex-buffer reuse starts enabled only for a
                                        // solid pattern in Sweeping mode with more than one sweep.
                                        bool reuseLinegraphGeometry = series.m_lineStyle.m_enumPattern == LinePattern.Solid
                                            && (xAxis.m_enumScrollMode == XAxisScrollMode.Sweeping && sweepCount > 1);

                                        // LOWER 
                                        DrawData geometryLower = null;
                                        // After combining, the draw uses the first entry of the
                                        // lower cache, not the combined geometry variable.
                                        if (series.naudz != null && 0 < series.naudz.Count && 0 < series.naudz[dataIndex].paodn.Count)
                                        {
                                            geometry = m_rd.CombineDrawData(series.naudz[dataIndex].paodn, false, true);
                                            if (geometry != null)
                                            {
                                                series.naudz[dataIndex].jdtsm(geometry);
                                            }
                                            geometryLower = series.naudz[dataIndex].paodn[0];
                                        }

                                        if (reuseLinegraphGeometry && geometryLower != null)
                                        {
                                            // When the data is too big for a vertex buffer, the
                                            // buffer in naueh is disposed and reuse turned off.
                                            // The store that follows then sets the flag again from
                                            // whether it returned a buffer.
                                            if (m_rd.IsDrawDataTooBigForVertexBuffer(geometryLower))
                                            {
                                                reuseLinegraphGeometry = false;
                                                if (series.naueh != null)
                                                {
                                                    m_rd.DisposeVertexBuffer(ref series.naueh);
                                                    series.naueh = null;
                                                }
                                            }
                                            if (0 < series.naudz[dataIndex].paodn.Count)
                                            {
                                                // Refills or creates naueh from the lower geometry.
                                                // naugr receives an output that the upper store
                                                // later overwrites, after the lower line has already
                                                // been drawn with it.
                                                series.naueh = m_rd.StoreVertexBufferDataFromVertices(series.naueh, geometryLower, true, out series.naugr);
                                                reuseLinegraphGeometry = series.naueh != null;
                                            }
                                        }

                                        // Same stencil setup as in Scrolling mode: lmtke marked,
                                        // clip areas removed.
                                        if (clip != null)
                                        {
                                            m_rd.ClearStencil(lmtfs, 0);
                                            m_rd.DrawDataAsStencil(lmtke);
                                            m_rd.ClearDataFromStencil(clip);
                                        }
                                        // The buffer path draws from naueh with naugr; otherwise
                                        // the draw data is drawn directly.
                                        if (geometryLower != null)
                                        {
                                            m_rd.EnableAntiAlias(lowLineAntialias);
                                            if (reuseLinegraphGeometry)
                                            {
                                                m_rd.DrawWithVertexBufferData(series.naueh, geometryLower, series.naugr);
                                            }
                                            else
                                            {
                                                m_rd.DrawWithDrawData(geometryLower);
                                            }
                                        }
                                        // Both variables are reset; geometryLower is reused below
                                        // to hold the upper line's first cache entry.
                                        geometry = null;
                                        geometryLower = null;

                                        // UPPER
                                        if (dataIndex < series.naueb.Count && 0 < series.naueb[dataIndex].paodn.Count)
                                        {
                                            // Upper line: combine the cached segments and hand the
                                            // result back to the cache, as done for the lower
                                            // line.
                                            geometry = m_rd.CombineDrawData(series.naueb[dataIndex].paodn, false, true);
                                            if (geometry != null)
                                            {
                                                series.naueb[dataIndex].jdtsm(geometry);
                                            }
                                        }
                                        if (dataIndex < series.naueb.Count && 0 < series.naueb[dataIndex].paodn.Count)
                                        {
                                            geometryLower = series.naueb[dataIndex].paodn[0];
                                        }

                                        // For the upper line reuse starts enabled with no
                                        // scroll-mode or pattern condition. When the upper cache
                                        // has data, it ends up decided only by whether the store
                                        // returns a buffer in nauei.
                                        reuseLinegraphGeometry = true;
                                        if (m_rd.IsDrawDataTooBigForVertexBuffer(geometryLower))
                                        {
                                            reuseLinegraphGeometry = false;
                                            if (series.nauei != null)
                                            {
                                                m_rd.DisposeVertexBuffer(ref series.nauei);
                                                series.nauei = null;
                                            }
                                        }
                                        if (dataIndex < series.naueb.Count && 0 < series.naueb[dataIndex].paodn.Count)
                                        {
                                            // Refills or creates nauei from the upper geometry and
                                            // overwrites naugr for the draw that follows.
                                            series.nauei = m_rd.StoreVertexBufferDataFromVertices(series.nauei, geometryLower, true, out series.naugr);
                                            reuseLinegraphGeometry = series.nauei != null;
                                        }

                                        if (geometryLower != null)
                                        {
                                            m_rd.EnableAntiAlias(lineAntialias);
                                            if (reuseLinegraphGeometry)
                                            {
                                                m_rd.DrawWithVertexBufferData(series.nauei, geometryLower, series.naugr);
                                            }
                                            else
                                            {
                                                m_rd.DrawWithDrawData(geometryLower);
                                            }
                                        }

                                        // Ends the clip-area stencil used by both lines in this
                                        // mode.
                                        if (clip != null)
                                        {
                                            m_rd.DisableStencil();
                                        }
                                    }
                                }

                                // Points
                                if (series.m_bPointsVisibleLow || series.m_bPointsVisibleHigh)
                                {

                                    // Both stay null unless their point style is visible and its
                                    // cache is non-empty.
                                    DrawData pointsLower = null;
                                    DrawData pointsUpper = null;

                                    // Points use the nauev offset where fills and lines use naueu.
                                    // Shift versus combine again follows newChunkAdded.
                                    if (xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling)
                                    {
                                        if (newChunkAdded)
                                        {
                                            if (series.m_bPointsVisibleLow && 0 < series.nauel.Count)
                                            {
                                                pointsLower = m_rd.ShiftDataX(series.nauel[dataIndex].paodn, series.nauev);
                                            }
                                            if (series.m_bPointsVisibleHigh && 0 < series.nauen.Count)
                                            {
                                                pointsUpper = m_rd.ShiftDataX(series.nauen[dataIndex].paodn, series.nauev);
                                            }
                                        }
                                        else
                                        {
                                            if (series.m_bPointsVisibleLow && 0 < series.nauel.Count)
                                            {
                                                pointsLower = m_rd.CombineDrawData(series.nauel[dataIndex].paodn, series.nauev, true);
                                            }
                                            if (series.m_bPointsVisibleHigh && 0 < series.nauen.Count)
                                            {
                                                pointsUpper = m_rd.CombineDrawData(series.nauen[dataIndex].paodn, series.nauev, true);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (series.m_bPointsVisibleLow && 0 < series.nauel.Count)
                                        {
                                            pointsLower = m_rd.CombineDrawData(series.nauel[dataIndex].paodn, false, true);
                                        }
                                        if (series.m_bPointsVisibleHigh && 0 < series.nauen.Count)
                                        {
                                            pointsUpper = m_rd.CombineDrawData(series.nauen[dataIndex].paodn, false, true);
                                        }
                                    }

                                    // Antialiasing is set per marker set: the low style first,
                                    // then the high style, falling back to m_pointStyle. If none
                                    // applies, the previous setting carries over.
                                    if (series.m_pointStyleLow != null)
                                    {
                                        m_rd.EnableAntiAlias(series.m_pointStyleLow.m_bAntialiasing);
                                    }

                                    // Points get their own stencil setup: lmtke marked, clip areas
                                    // removed.
                                    if (clip != null)
                                    {
                                        m_rd.ClearStencil(lmtfs, 0);
                                        m_rd.DrawDataAsStencil(lmtke);
                                        m_rd.ClearDataFromStencil(clip);
                                    }

                                    if (pointsLower != null)
                                    {
                                        series.nauel[dataIndex].jdtsm(pointsLower);
                                        m_rd.DrawWithDrawData(pointsLower);
                                    }
                                    if (series.m_pointStyleHigh != null)
                                    {
                                        m_rd.EnableAntiAlias(series.m_pointStyleHigh.m_bAntialiasing);
                                    }
                                    else if (series.m_pointStyle != null)
                                    {
                                        m_rd.EnableAntiAlias(series.m_pointStyle.m_bAntialiasing);
                                    }

                                    if (pointsUpper != null)
                                    {
                                        series.nauen[dataIndex].jdtsm(pointsUpper);
                                        m_rd.DrawWithDrawData(pointsUpper);
                                    }


                                    if (clip != null)
                                    {
                                        m_rd.DisableStencil();
                                    }
                                }

                                // The clip-area geometry is released after the fills, lines and
                                // points of pass 0 have all used it.
                                DrawData.Dispose(clip);
                            }

                            else
                            {
                                // Other passes read flat lists. Each combined geometry is appended
                                // back to its list with Add, where pass 0 calls jdtsm.
                                DrawData lineAnimationClipGeometry = null;
                                if (series.m_aClipAreas != null)
                                {
                                    lineAnimationClipGeometry = GetClipAreaForSeriesCache(series, rangeMin, rangeMax, segmentTop, segmentHeight);
                                }
                                else
                                {
                                    series.naukf = null;
                                }

                                DrawData geometry = null;
                                // Fill.
                                geometry = m_rd.CombineDrawData(series.nauee, false, true);
                                // Both fills always go through the stencil in this pass, whether
                                // or not a gradient is set. Clip areas are cut out when present.
                                if (geometry != null)
                                {
                                    series.nauee.Add(geometry);
                                    m_rd.EnableAntiAlias(antialias);
                                    m_rd.ClearStencil(lmtfs, 0);
                                    m_rd.DrawDataAsStencil(geometry);

                                    if (lineAnimationClipGeometry != null)
                                    {
                                        m_rd.ClearDataFromStencil(lineAnimationClipGeometry);
                                    }
                                    // Upper fill; the nauee list belongs to it, and naueg just
                                    // below to the lower fill, drawn with true.
                                    RenderHighLowSeriesFill(series, false);
                                }
                                geometry = m_rd.CombineDrawData(series.naueg, false, true);
                                if (geometry != null)
                                {
                                    // Lower fill, following the same stencil sequence as the upper
                                    // fill.
                                    series.naueg.Add(geometry);
                                    m_rd.EnableAntiAlias(antialias);
                                    m_rd.ClearStencil(lmtfs, 0);
                                    m_rd.DrawDataAsStencil(geometry);

                                    if (lineAnimationClipGeometry != null)
                                    {
                                        m_rd.ClearDataFromStencil(lineAnimationClipGeometry);
                                    }
                                    RenderHighLowSeriesFill(series, true);
                                }

                                // Line color
                                if (series.m_bUsePalette && series.m_palette != null)
                                {
                                    if ((series.m_palette.m_listSteps != null ? series.m_palette.m_listSteps.Count : 0) > 0)
                                    {
                                        // Ends the palette effect that was begun before the fills.
                                        m_rd.CurrentEffectEndPass();
                                        m_rd.CurrentEffectEnd();
                                    }
                                }

                                // Disabled unconditionally here, since both fills above may have
                                // enabled it.
                                m_rd.DisableStencil();

                                // && binds tighter than ||, so either visible line with a
                                // non-empty list enters. The lower list is then combined and drawn
                                // first, and the upper list drawn over it.
                                if (series.m_bLineVisible && 0 < series.nauec.Count || series.m_bLineVisibleLow && 0 < series.nauea.Count)
                                {
                                    geometry = m_rd.CombineDrawData(series.nauea, false, true);
                                    // The stencil for the clip areas is set up only when there are
                                    // clip areas, and disabled after both lines.
                                    if (lineAnimationClipGeometry != null)
                                    {
                                        m_rd.ClearStencil(lmtfs, 0);
                                        m_rd.DrawDataAsStencil(lmtke);
                                        m_rd.ClearDataFromStencil(lineAnimationClipGeometry);
                                    }
                                    if (geometry != null)
                                    {
                                        series.nauea.Add(geometry);
                                        m_rd.EnableAntiAlias(lowLineAntialias);
                                        m_rd.DrawWithDrawData(geometry);
                                    }
                                    geometry = m_rd.CombineDrawData(series.nauec, false, true);
                                    if (geometry != null)
                                    {
                                        series.nauec.Add(geometry);
                                        m_rd.EnableAntiAlias(lineAntialias);
                                        m_rd.DrawWithDrawData(geometry);
                                    }

                                    if (lineAnimationClipGeometry != null)
                                    {
                                        m_rd.DisableStencil();
                                    }
                                }

                                // Points come last, lower markers before upper, each with its own
                                // antialias setting chosen as in pass 0.
                                if (series.m_bPointsVisibleLow || series.m_bPointsVisibleHigh)
                                {
                                    if (lineAnimationClipGeometry != null)
                                    {
                                        m_rd.ClearStencil(lmtfs, 0);
                                        m_rd.DrawDataAsStencil(lmtke);
                                        m_rd.ClearDataFromStencil(lineAnimationClipGeometry);
                                    }

                                    geometry = m_rd.CombineDrawData(series.nauem, false, true);
                                    if (geometry != null)
                                    {
                                        series.nauem.Add(geometry);
                                        if (series.m_pointStyleLow != null)
                                            m_rd.EnableAntiAlias(series.m_pointStyleLow.m_bAntialiasing);
                                        m_rd.DrawWithDrawData(geometry);
                                    }

                                    geometry = m_rd.CombineDrawData(series.naueo, false, true);
                                    if (geometry != null)
                                    {
                                        series.naueo.Add(geometry);
                                        if (series.m_pointStyleHigh != null)
                                            m_rd.EnableAntiAlias(series.m_pointStyleHigh.m_bAntialiasing);
                                        else if (series.m_pointStyle != null)
                                            m_rd.EnableAntiAlias(series.m_pointStyle.m_bAntialiasing);
                                        m_rd.DrawWithDrawData(geometry);
                                    }

                                    if (lineAnimationClipGeometry != null)
                                    {
                                        m_rd.DisableStencil();
                                    }
                                }
                                // Releases the clip-area geometry fetched for this pass.
                                DrawData.Dispose(lineAnimationClipGeometry);
                            }
                            // Event markers are drawn after the series' fills, lines and points in
                            // both passes. They are skipped only when a too-narrow scale-break
                            // interval stopped the series earlier.
                            DrawSeriesEventMarkers(rangeMin, rangeMax, series, drawPass, sweepCount);
                        }
                    }
                }
            }
            // Antialiasing goes back to its value on entry. The clip is reset to the pass
            // rectangle, not to whatever clip was set before the call.
            m_rd.EnableAntiAlias(prevAntialias);
            m_rd.SetClipRect(graphRect);
        }
    }
}

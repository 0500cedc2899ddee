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
        #region High-low series rendering

        /// <summary>
        /// Draws every high-low series of the list against one horizontal axis. boundsIndex 0
        /// selects the main grid bounds and the primary data lists, and any other value selects the
        /// secondary bounds and the "2" data lists. The renderer's antialiasing is restored, and
        /// the clip is reset to the grid bounds, only when the loop completes; the early returns
        /// leave both as they were set for the last series.
        /// </summary>
        private void RenderHighLowSeries(
            IList<ElvaRo.WPF.Charting.SeriesXY.HighLowSeriesBase> seriesList, int boundsIndex, ElvaRo.WPF.Charting.Axes.AxisX axisX, double minX, double maxX, bool renderAll, int pageCount)
        {
            // Saved so that the per-series antialias switches below don't leak into later drawing.
            bool previousAntialias = m_rd.GetAntialiasing();

            ElvaRo.RenderingDefinitions.RectangleRD gridBounds;
            if (boundsIndex == 0)
            {
                gridBounds = axisX.m_rcGridBoundsX;
            }
            else
            {
                gridBounds = axisX.m_rcGridBoundsX2;
            }
            // The effect must be created once, before the series loop, with room for the widest
            // palette of any series in the list. For example, palettes of 3, 7 and 5 step colours
            // give an effect sized for 7.
            int maxColorCount = 0;
            bool usePaletteEffect = false;
            foreach (ElvaRo.WPF.Charting.SeriesXY.HighLowSeriesBase series in seriesList)
            {
                // A null step list counts as zero steps, so a series without steps never switches
                // the palette effect on.
                int stepCount = series.m_palette.m_listSteps != null ? series.m_palette.m_listSteps.Count : 0;
                // The step colours are rebuilt whenever their count has drifted from the step
                // count. This keeps the colour list and the step list the same length before they
                // are measured or sent to the effect.
                if (series.m_palette.m_listStepColors == null || stepCount != series.m_palette.m_listStepColors.Count)
                {
                    series.m_palette.UpdateStepColors();
                }
                if (maxColorCount < series.m_palette.m_listStepColors.Count)
                {
                    maxColorCount = series.m_palette.m_listStepColors.Count;
                }
                // The effect is enabled if at least one series actually uses a palette with steps.
                // Series that don't use one are drawn with the effect still set, but they never
                // begin a pass of it.
                usePaletteEffect |= series.m_bUsePalette && series.m_palette != null && stepCount > 0;
            }
            if (usePaletteEffect)
            {
                m_rd.CurrentEffectSet(m_rd.LoadEffect(ElvaRo.RenderingDefinitions.EffectFlags.MultiColorLineEffect, new int[] { maxColorCount }));
                // If the multi-colour effect cannot be created, no series in this list is drawn at
                // all. The method then returns before the antialiasing and the clip are restored.
                if (!m_rd.IsEffectValid())
                {
                    return;
                }
                m_rd.CurrentEffectSetTechnique(StringHelper.ToString(80213));
            }
            // With no axis layout object present, the layout is treated as Layered.
            YAxesLayout yAxesLayout = YAxesLayout.Layered;
            if (m_viewXY.m_axisLayout != null)
            {
                yAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
            }
            foreach (ElvaRo.WPF.Charting.SeriesXY.HighLowSeriesBase highLow in seriesList)
            {
                // This guards only the SetOwnerView call. A null entry would still fail on the
                // visibility test that follows.
                if (highLow != null)
                {
                    highLow.SetOwnerView(m_viewXY);
                }
                // renderAll draws hidden series as well.
                if (highLow.m_bVisible || renderAll)
                {
                    if (highLow.m_yAxis != null && !highLow.m_bDisposed)
                    {
                        if (!highLow.HasOwnerView(m_viewXY))
                        {
                            highLow.SetOwnerView(m_viewXY);
                        }
                        // The axis indexes are checked before anything is drawn. A series that
                        // points at a missing axis therefore stops the whole render with an
                        // exception, and it is not skipped.
                        if (!m_viewXY.IsXAxisIndexValid(highLow))
                        {
                            throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, StringHelper.ToString(80196), false);
                        }
                        if (!m_viewXY.IsYAxisIndexValid(highLow))
                        {
                            throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, StringHelper.ToString(80152), false);
                        }
                        // In Layered mode every Y axis shares the full graph area, so the index is
                        // forced to 0. That also lets a series whose axis is not in the list still
                        // draw. In the other modes, an axis that is not in the list (index -1)
                        // causes the series to be skipped.
                        int yAxisIndex = m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes.IndexOf(highLow.m_yAxis) : -1;
                        if (yAxesLayout == YAxesLayout.Layered)
                        {
                            yAxisIndex = 0;
                        }
                        if (yAxisIndex >= 0)
                        {
                            bool fillAntialias = highLow.m_bAntialias;
                            bool highLineAntialias = highLow.m_lineStyle.m_enumAntiAliasing == LineAntialias.Normal;
                            bool lowLineAntialias = false;
                            if (highLow.m_lineStyleLow != null)
                            {
                                lowLineAntialias = highLow.m_lineStyleLow.m_enumAntiAliasing == LineAntialias.Normal;
                            }
                            // The change flag for this bounds slot is cleared before drawing, so a
                            // change made during this render is seen on the next one.
                            highLow.m_aHasPointsChangedSinceLastDrawdataUpdate[boundsIndex] = false;
                            bool circularBuffer = highLow.m_bCircularBuffer;
                            float segmentTop;
                            float segmentHeight;
                            // The segment top and height feed both the stacked clip rectangle and
                            // the clip-area repositories below.
                            highLow.m_yAxis.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
                            ElvaRo.RenderingDefinitions.RectangleRD clipRect = gridBounds;
                            // Limiting to the stack segment only has an effect when the Y axes are
                            // stacked or segmented. In Layered mode the whole grid is already the
                            // segment.
                            if (highLow.m_bLimitYToStackSegment)
                            {
                                if (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented)
                                {
                                    ElvaRo.RenderingDefinitions.RectangleRD segmentRect = new ElvaRo.RenderingDefinitions.RectangleRD(gridBounds.Left, segmentTop, gridBounds.Width, segmentHeight);
                                    // The segment rectangle is intersected with the grid so that a
                                    // segment reaching past the grid cannot widen the clip.
                                    segmentRect.Intersect(gridBounds);
                                    clipRect = segmentRect;
                                }
                            }
                            // X-axis segments apply only to the main bounds, and only when the
                            // current segment index is in range. Any other case keeps the clip
                            // computed above.
                            if (boundsIndex == 0 && axisX.IsSegmented(boundsIndex) && 0 <= axisX.m_iSegmentIndex && axisX.m_iSegmentIndex < axisX.m_dsSegments.m_listSegments.Count)
                            {
                                Segment segment = axisX.m_dsSegments.m_listSegments[axisX.m_iSegmentIndex];
                                ElvaRo.RenderingDefinitions.RectangleRD segmentBounds = segment.m_rcBounds;
                                // A series that is continuous over a scale break has its clip
                                // widened by the gap of the break that starts this segment, so the
                                // line can run into the gap. On a reversed axis the gap lies on
                                // the left, so X also moves back by the gap. For example, X 100
                                // with width 200 and a gap of 10 becomes X 90 with width 210.
                                if (highLow.m_bContinuousOverScaleBreak && 0 <= segment.m_iStartBreakIndex)
                                {
                                    float gap = (float)axisX.m_listScaleBreaks[segment.m_iStartBreakIndex].m_dGap;
                                    segmentBounds.Width += gap;
                                    if (axisX.m_bReversed)
                                    {
                                        segmentBounds.X -= gap;
                                    }
                                }
                                else if (axisX.m_bReversed)
                                {
                                    // On a reversed axis with no widening, half a pixel is trimmed
                                    // from the width.
                                    segmentBounds.Width -= 0.5f;
                                }
                                segmentBounds.Intersect(gridBounds);
                                // A segment narrower than one pixel after the intersection ends
                                // the whole method, not just this series. Any series still to come
                                // in the list is not drawn.
                                if (segmentBounds.Width < 1f)
                                {
                                    return;
                                }
                                clipRect = segmentBounds;
                            }
                            m_rd.SetClipRect(clipRect);
                            // The effect pass begun here is ended after the fills in both
                            // branches, so the lines and points are drawn outside it.
                            if (highLow.m_bUsePalette && highLow.m_palette != null)
                            {
                                if ((highLow.m_palette.m_listSteps != null ? highLow.m_palette.m_listSteps.Count : 0) > 0)
                                {
                                    SetPaletteEffectParameters(highLow.m_yAxis, highLow.m_palette);
                                    m_rd.CurrentEffectBegin();
                                    m_rd.CurrentEffectBeginPass(0);
                                }
                            }
                            if (boundsIndex == 0)
                            {
                                DataRepository repository = null;
                                // Every primary-list lookup below uses this active data index.
                                int dataIndex = highLow.GetActiveDataIndex();
                                // In scrolling mode the repositories go through the line scroll
                                // cache. A circular buffer needs the circular variant so that
                                // wrapped data is read in order. In other modes the repository is
                                // built only when there is source data.
                                if (axisX.m_enumScrollMode == XAxisScrollMode.Scrolling)
                                {
                                    if (circularBuffer)
                                    {
                                        repository = m_rd.ShiftDataX(highLow.m_listFillData[dataIndex].m_listRepositories, highLow.m_lineScrollCache);
                                    }
                                    else
                                    {
                                        repository = m_rd.CombineDrawData(highLow.m_listFillData[dataIndex].m_listRepositories, highLow.m_lineScrollCache, true);
                                    }
                                }
                                else if (highLow.m_listFillData[dataIndex].m_listRepositories.Count > 0)
                                {
                                    repository = m_rd.CombineDrawData(highLow.m_listFillData[dataIndex].m_listRepositories, false, true);
                                }
                                DataRepository clipRepository = null;
                                // With no clip areas, the series' cached clip-area data is dropped
                                // so that stale areas are not reused.
                                if (highLow.m_aClipAreas != null)
                                {
                                    clipRepository = CreateClipAreaRepository(highLow, minX, maxX, segmentTop, segmentHeight);
                                }
                                else
                                {
                                    highLow.m_clipAreaData = null;
                                }
                                // Either mask flag routes the fill through the stencil path. The
                                // plain draw is used only when both flags are off.
                                bool useFillMask = highLow.m_bUseFillMask2 || highLow.m_bUseFillMask;
                                if (repository != null)
                                {
                                    // The repository is added to its source list. Later passes
                                    // therefore see one more entry in that list.
                                    highLow.m_listFillData[dataIndex].AddRepository(repository);
                                    m_rd.EnableAntiAlias(fillAntialias);
                                    object savedTarget = null;
                                    if (!useFillMask)
                                    {
                                        m_rd.DrawWithDrawData(repository);
                                    }
                                    else
                                    {
                                        // An offscreen target is used only when renderAll is set
                                        // and the renderer supports it. The saved target is
                                        // restored afterwards.
                                        if (renderAll && m_rd.SupportsOffscreenTargets())
                                        {
                                            savedTarget = m_rd.SaveRenderTarget();
                                            m_rd.BeginOffscreenTarget();
                                        }
                                        // The fill shape is written into the stencil and then cut
                                        // by the clip areas. RenderFillEffect then paints only
                                        // where both allow.
                                        m_rd.ClearStencil(rbjad, 0);
                                        m_rd.DrawDataAsStencil(repository);
                                        if (clipRepository != null)
                                        {
                                            m_rd.ClearDataFromStencil(clipRepository);
                                        }
                                        RenderFillEffect(highLow, false);
                                        if (renderAll && m_rd.SupportsOffscreenTargets())
                                        {
                                            m_rd.RestoreRenderTarget(savedTarget);
                                        }
                                        if (savedTarget != null)
                                        {
                                            m_rd.ReleaseRenderTarget(savedTarget);
                                        }
                                    }
                                    repository = null;
                                }
                                // The stencil mask is ended here even when no repository was
                                // created and no mask was begun.
                                if (useFillMask)
                                {
                                    m_rd.DisableStencil();
                                }
                                // The reverse fill is drawn only when reverse data exists. In
                                // scrolling mode it uses the scroll cache, but it never uses the
                                // circular variant.
                                if (axisX.m_enumScrollMode == XAxisScrollMode.Scrolling && 0 < highLow.m_listFillDataReverse.Count)
                                {
                                    repository = m_rd.CombineDrawData(highLow.m_listFillDataReverse[dataIndex].m_listRepositories, highLow.m_lineScrollCache, true);
                                }
                                else if (highLow.m_listFillDataReverse.Count > 0)
                                {
                                    repository = m_rd.CombineDrawData(highLow.m_listFillDataReverse[dataIndex].m_listRepositories, false, true);
                                }
                                if (repository != null)
                                {
                                    highLow.m_listFillDataReverse[dataIndex].AddRepository(repository);
                                    m_rd.EnableAntiAlias(fillAntialias);
                                    object savedTargetReverse = null;
                                    if (!useFillMask)
                                    {
                                        m_rd.DrawWithDrawData(repository);
                                    }
                                    else
                                    {
                                        if (renderAll && m_rd.SupportsOffscreenTargets())
                                        {
                                            savedTargetReverse = m_rd.SaveRenderTarget();
                                            m_rd.BeginOffscreenTarget();
                                        }
                                        m_rd.ClearStencil(rbjad, 0);
                                        m_rd.DrawDataAsStencil(repository);
                                        if (clipRepository != null)
                                        {
                                            m_rd.ClearDataFromStencil(clipRepository);
                                        }
                                        RenderFillEffect(highLow, true);
                                        if (renderAll && m_rd.SupportsOffscreenTargets())
                                        {
                                            m_rd.RestoreRenderTarget(savedTargetReverse);
                                        }
                                    }
                                    repository = null;
                                }
                                // This closes the effect pass begun before the fills. It has to
                                // match the same palette and step test exactly, or the Begin and
                                // End calls become unbalanced.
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
                                // Lines are drawn if the high or the low line is visible and has
                                // repositories at the active index. Inside this block, each line
                                // is then drawn whenever its data exists, whatever its own
                                // visibility flag.
                                if (highLow.m_bLineVisible && 0 < highLow.m_listHighLineData.Count && 0 < highLow.m_listHighLineData[dataIndex].m_listRepositories.Count || highLow.m_bLineVisibleLow && 0 < highLow.m_listLowLineData.Count && 0 < highLow.m_listLowLineData[dataIndex].m_listRepositories.Count)
                                {
                                    // In scrolling mode the lines are drawn straight from the
                                    // scroll cache, with the low line first and the high line
                                    // second. No per-line cache is used.
                                    if (axisX.m_enumScrollMode == XAxisScrollMode.Scrolling)
                                    {
                                        if (0 < highLow.m_listLowLineData.Count)
                                        {
                                            if (circularBuffer)
                                            {
                                                repository = m_rd.ShiftDataX(highLow.m_listLowLineData[dataIndex].m_listRepositories, highLow.m_lineScrollCache);
                                            }
                                            else
                                            {
                                                repository = m_rd.CombineDrawData(highLow.m_listLowLineData[dataIndex].m_listRepositories, highLow.m_lineScrollCache, true);
                                            }
                                            if (clipRepository != null)
                                            {
                                                // When there are clip areas, lines and points are
                                                // drawn through a stencil that is built from the
                                                // clip repository.
                                                m_rd.ClearStencil(rbjad, 0);
                                                m_rd.DrawDataAsStencil(rbjem);
                                                m_rd.ClearDataFromStencil(clipRepository);
                                            }
                                            if (repository != null)
                                            {
                                                highLow.m_listLowLineData[dataIndex].AddRepository(repository);
                                                m_rd.EnableAntiAlias(lowLineAntialias);
                                                m_rd.DrawWithDrawData(repository);
                                                repository = null;
                                            }
                                        }
                                        if (0 < highLow.m_listHighLineData.Count)
                                        {
                                            if (circularBuffer)
                                            {
                                                repository = m_rd.ShiftDataX(highLow.m_listHighLineData[dataIndex].m_listRepositories, highLow.m_lineScrollCache);
                                            }
                                            else
                                            {
                                                repository = m_rd.CombineDrawData(highLow.m_listHighLineData[dataIndex].m_listRepositories, highLow.m_lineScrollCache, true);
                                            }
                                            if (repository != null)
                                            {
                                                highLow.m_listHighLineData[dataIndex].AddRepository(repository);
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
                                        // The per-line cache is used only for solid lines in
                                        // sweeping mode across more than one page. The other cases
                                        // draw the repository directly.
                                        bool useLineCache = highLow.m_lineStyle.m_enumPattern == LinePattern.Solid && (axisX.m_enumScrollMode == XAxisScrollMode.Sweeping && pageCount > 1);
                                        DataRepository lineRepository = null;
                                        if (highLow.m_listLowLineData != null && 0 < highLow.m_listLowLineData.Count && 0 < highLow.m_listLowLineData[dataIndex].m_listRepositories.Count)
                                        {
                                            repository = m_rd.CombineDrawData(highLow.m_listLowLineData[dataIndex].m_listRepositories, false, true);
                                            if (repository != null)
                                            {
                                                highLow.m_listLowLineData[dataIndex].AddRepository(repository);
                                            }
                                            // The line is drawn from the first repository of the
                                            // list, and not from the one just created. Any
                                            // repository created here only extends the list.
                                            lineRepository = highLow.m_listLowLineData[dataIndex].m_listRepositories[0];
                                        }
                                        if (useLineCache && lineRepository != null)
                                        {
                                            // When the renderer reports that the cache no longer
                                            // matches the repository, the old cache is released
                                            // before it is rebuilt.
                                            if (m_rd.NeedsCacheReset(lineRepository))
                                            {
                                                useLineCache = false;
                                                if (highLow.m_lowLineCache != null)
                                                {
                                                    m_rd.ReleaseLineCache(ref highLow.m_lowLineCache);
                                                    highLow.m_lowLineCache = null;
                                                }
                                            }
                                            if (0 < highLow.m_listLowLineData[dataIndex].m_listRepositories.Count)
                                            {
                                                // The low and high lines share one cached line
                                                // count. Each call overwrites it just before the
                                                // matching DrawCachedLine, so the low line must be
                                                // drawn before the high cache is updated.
                                                highLow.m_lowLineCache = m_rd.UpdateLineCache(highLow.m_lowLineCache, lineRepository, true, out highLow.m_iCachedLineCount);
                                                useLineCache = highLow.m_lowLineCache != null;
                                            }
                                        }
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
                                                m_rd.DrawCachedLine(highLow.m_lowLineCache, lineRepository, highLow.m_iCachedLineCount);
                                            }
                                            else
                                            {
                                                m_rd.DrawWithDrawData(lineRepository);
                                            }
                                        }
                                        repository = null;
                                        lineRepository = null;
                                        if (dataIndex < highLow.m_listHighLineData.Count && 0 < highLow.m_listHighLineData[dataIndex].m_listRepositories.Count)
                                        {
                                            repository = m_rd.CombineDrawData(highLow.m_listHighLineData[dataIndex].m_listRepositories, false, true);
                                            if (repository != null)
                                            {
                                                highLow.m_listHighLineData[dataIndex].AddRepository(repository);
                                            }
                                        }
                                        if (dataIndex < highLow.m_listHighLineData.Count && 0 < highLow.m_listHighLineData[dataIndex].m_listRepositories.Count)
                                        {
                                            lineRepository = highLow.m_listHighLineData[dataIndex].m_listRepositories[0];
                                        }
                                        // Unlike the low line, the high line tries the cache
                                        // whatever the line pattern or the scroll mode. If the
                                        // high data is empty, lineRepository is still null when
                                        // NeedsCacheReset is called here.
                                        useLineCache = true;
                                        if (m_rd.NeedsCacheReset(lineRepository))
                                        {
                                            useLineCache = false;
                                            if (highLow.m_highLineCache != null)
                                            {
                                                m_rd.ReleaseLineCache(ref highLow.m_highLineCache);
                                                highLow.m_highLineCache = null;
                                            }
                                        }
                                        if (dataIndex < highLow.m_listHighLineData.Count && 0 < highLow.m_listHighLineData[dataIndex].m_listRepositories.Count)
                                        {
                                            highLow.m_highLineCache = m_rd.UpdateLineCache(highLow.m_highLineCache, lineRepository, true, out highLow.m_iCachedLineCount);
                                            useLineCache = highLow.m_highLineCache != null;
                                        }
                                        if (lineRepository != null)
                                        {
                                            m_rd.EnableAntiAlias(highLineAntialias);
                                            if (useLineCache)
                                            {
                                                m_rd.DrawCachedLine(highLow.m_highLineCache, lineRepository, highLow.m_iCachedLineCount);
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
                                // The low points use the low point style's antialiasing. The high
                                // points use the high style, falling back to the general point
                                // style. With neither style set, the previous setting carries
                                // over.
                                if (highLow.m_bPointsVisibleLow || highLow.m_bPointsVisibleHigh)
                                {
                                    DataRepository lowPoints = null;
                                    DataRepository highPoints = null;
                                    if (axisX.m_enumScrollMode == XAxisScrollMode.Scrolling)
                                    {
                                        if (circularBuffer)
                                        {
                                            if (highLow.m_bPointsVisibleLow && 0 < highLow.m_listLowPointData.Count)
                                            {
                                                lowPoints = m_rd.ShiftDataX(highLow.m_listLowPointData[dataIndex].m_listRepositories, highLow.m_pointScrollCache);
                                            }
                                            if (highLow.m_bPointsVisibleHigh && 0 < highLow.m_listHighPointData.Count)
                                            {
                                                highPoints = m_rd.ShiftDataX(highLow.m_listHighPointData[dataIndex].m_listRepositories, highLow.m_pointScrollCache);
                                            }
                                        }
                                        else
                                        {
                                            if (highLow.m_bPointsVisibleLow && 0 < highLow.m_listLowPointData.Count)
                                            {
                                                lowPoints = m_rd.CombineDrawData(highLow.m_listLowPointData[dataIndex].m_listRepositories, highLow.m_pointScrollCache, true);
                                            }
                                            if (highLow.m_bPointsVisibleHigh && 0 < highLow.m_listHighPointData.Count)
                                            {
                                                highPoints = m_rd.CombineDrawData(highLow.m_listHighPointData[dataIndex].m_listRepositories, highLow.m_pointScrollCache, true);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (highLow.m_bPointsVisibleLow && 0 < highLow.m_listLowPointData.Count)
                                        {
                                            lowPoints = m_rd.CombineDrawData(highLow.m_listLowPointData[dataIndex].m_listRepositories, false, true);
                                        }
                                        if (highLow.m_bPointsVisibleHigh && 0 < highLow.m_listHighPointData.Count)
                                        {
                                            highPoints = m_rd.CombineDrawData(highLow.m_listHighPointData[dataIndex].m_listRepositories, false, true);
                                        }
                                    }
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
                                        highLow.m_listLowPointData[dataIndex].AddRepository(lowPoints);
                                        m_rd.DrawWithDrawData(lowPoints);
                                    }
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
                                        highLow.m_listHighPointData[dataIndex].AddRepository(highPoints);
                                        m_rd.DrawWithDrawData(highPoints);
                                    }
                                    if (clipRepository != null)
                                    {
                                        m_rd.DisableStencil();
                                    }
                                }
                                // The clip repository is built for each series and disposed after
                                // that series' points, so it is never shared between series.
                                DataRepository.SafeDispose(clipRepository);
                            }
                            else
                            {
                                // Secondary-axis path. Fills, lines and points come from the flat
                                // "2" lists, with no data index, no scroll cache and no offscreen
                                // target. The fills always go through the stencil.
                                DataRepository clipRepositoryX2 = null;
                                if (highLow.m_aClipAreas != null)
                                {
                                    clipRepositoryX2 = CreateClipAreaRepository(highLow, minX, maxX, segmentTop, segmentHeight);
                                }
                                else
                                {
                                    highLow.m_clipAreaData = null;
                                }
                                DataRepository repositoryX2 = null;
                                repositoryX2 = m_rd.CombineDrawData(highLow.m_listFillData2, false, true);
                                if (repositoryX2 != null)
                                {
                                    highLow.m_listFillData2.Add(repositoryX2);
                                    m_rd.EnableAntiAlias(fillAntialias);
                                    m_rd.ClearStencil(rbjad, 0);
                                    m_rd.DrawDataAsStencil(repositoryX2);
                                    if (clipRepositoryX2 != null)
                                    {
                                        m_rd.ClearDataFromStencil(clipRepositoryX2);
                                    }
                                    RenderFillEffect(highLow, false);
                                }
                                repositoryX2 = m_rd.CombineDrawData(highLow.m_listFillDataReverse2, false, true);
                                if (repositoryX2 != null)
                                {
                                    highLow.m_listFillDataReverse2.Add(repositoryX2);
                                    m_rd.EnableAntiAlias(fillAntialias);
                                    m_rd.ClearStencil(rbjad, 0);
                                    m_rd.DrawDataAsStencil(repositoryX2);
                                    if (clipRepositoryX2 != null)
                                    {
                                        m_rd.ClearDataFromStencil(clipRepositoryX2);
                                    }
                                    RenderFillEffect(highLow, true);
                                }
                                if (highLow.m_bUsePalette && highLow.m_palette != null)
                                {
                                    if ((highLow.m_palette.m_listSteps != null ? highLow.m_palette.m_listSteps.Count : 0) > 0)
                                    {
                                        m_rd.CurrentEffectEndPass();
                                        m_rd.CurrentEffectEnd();
                                    }
                                }
                                // A single EndStencilMask follows both fills, even though each
                                // fill that exists begins its own mask.
                                m_rd.DisableStencil();
                                // The same rule applies as on the main path: once either line
                                // qualifies, both are drawn from whatever data exists.
                                if (highLow.m_bLineVisible && 0 < highLow.m_listHighLineData2.Count || highLow.m_bLineVisibleLow && 0 < highLow.m_listLowLineData2.Count)
                                {
                                    repositoryX2 = m_rd.CombineDrawData(highLow.m_listLowLineData2, false, true);
                                    if (clipRepositoryX2 != null)
                                    {
                                        m_rd.ClearStencil(rbjad, 0);
                                        m_rd.DrawDataAsStencil(rbjem);
                                        m_rd.ClearDataFromStencil(clipRepositoryX2);
                                    }
                                    if (repositoryX2 != null)
                                    {
                                        highLow.m_listLowLineData2.Add(repositoryX2);
                                        m_rd.EnableAntiAlias(lowLineAntialias);
                                        m_rd.DrawWithDrawData(repositoryX2);
                                    }
                                    repositoryX2 = m_rd.CombineDrawData(highLow.m_listHighLineData2, false, true);
                                    if (repositoryX2 != null)
                                    {
                                        highLow.m_listHighLineData2.Add(repositoryX2);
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
                                    if (clipRepositoryX2 != null)
                                    {
                                        m_rd.ClearStencil(rbjad, 0);
                                        m_rd.DrawDataAsStencil(rbjem);
                                        m_rd.ClearDataFromStencil(clipRepositoryX2);
                                    }
                                    repositoryX2 = m_rd.CombineDrawData(highLow.m_listLowPointData2, false, true);
                                    if (repositoryX2 != null)
                                    {
                                        highLow.m_listLowPointData2.Add(repositoryX2);
                                        // Unlike the main path, these two lines read the low and
                                        // high point styles without a null check.
                                        m_rd.EnableAntiAlias(highLow.m_pointStyleLow.m_bAntialiasing);
                                        m_rd.DrawWithDrawData(repositoryX2);
                                    }
                                    DataRepository highPointsX2 = m_rd.CombineDrawData(highLow.m_listHighPointData2, false, true);
                                    if (highPointsX2 != null)
                                    {
                                        highLow.m_listHighPointData2.Add(highPointsX2);
                                        m_rd.EnableAntiAlias(highLow.m_pointStyleHigh.m_bAntialiasing);
                                        m_rd.DrawWithDrawData(highPointsX2);
                                    }
                                    if (clipRepositoryX2 != null)
                                    {
                                        m_rd.DisableStencil();
                                    }
                                }
                                DataRepository.SafeDispose(clipRepositoryX2);
                            }
                            // Overlays are drawn after the fill, the lines and the points, so that
                            // they appear on top. They are drawn while the series clip rectangle
                            // is still set.
                            RenderSeriesOverlays(minX, maxX, highLow, boundsIndex, pageCount);
                        }
                    }
                }
            }
            m_rd.EnableAntiAlias(previousAntialias);
            // The grid bounds become the clip again for whatever draws after these series.
            m_rd.SetClipRect(gridBounds);
        }

        #endregion
    }
}

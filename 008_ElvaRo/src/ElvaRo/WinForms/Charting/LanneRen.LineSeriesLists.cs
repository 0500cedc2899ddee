/*
 * Draws the point-line series that belong to one X axis, and computes per-series draw data for
 * line, high-low and stock series. DrawLineSeriesOfAxisX chooses which series to draw. It then
 * either draws them straight to the current render target, or draws them into an offscreen texture
 * and copies that texture back through a blur effect. DrawLineSeriesList does the per-series work:
 * clipping, stencil masks, palette shader values, lines, error bars, points and event markers.
 * SetPaletteParameters and SetPaletteStepParameters write values into the multi-colour line
 * effect, which must already be the current, loaded effect. The Process methods fill draw data,
 * running in parallel when there is more than one series.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
#pragma warning disable CS0414
#pragma warning disable CS0169
#pragma warning disable CS0649
#pragma warning disable CS8618
#pragma warning disable CS0108
#pragma warning disable CS3021
#pragma warning disable CS1591

namespace ElvaRo.WinForms.Charting
{
    public sealed partial class LightningChart
    {
        /// <summary>
        /// Draws every series of axisX for one area. Unless the anti-aliasing setting says
        /// otherwise, it renders them offscreen first and blurs the result onto the previous render
        /// target.
        /// </summary>
        private void DrawLineSeriesOfAxisX(AxisX axisX, double xMin, double xMax, int areaIndex, int layer)
        {
            // Without a renderer nothing can be drawn, so the method returns silently.
            if (m_rd == null)
            {
                return;
            }
            // Only areas 0 and 1 exist: 0 uses axisX.navbl as its area rectangle and 1 uses
            // axisX.navbm, both here and in DrawLineSeriesList.
            if (areaIndex < 0 || areaIndex > 1)
            {
                return;
            }
            IList<PointLineSeriesBase> seriesOfAxis = m_viewXY.GetLineSeriesOfAxisX(axisX);
            if (seriesOfAxis.Count < 1)
            {
                return;
            }
            List<PointLineSeriesBase> seriesToDraw = new List<PointLineSeriesBase>();
            foreach (PointLineSeriesBase series in seriesOfAxis)
            {
                // This reads as (visible and mdmei()) or ibiwy(series). ChangeParentChartNode runs on every
                // series, including those not drawn.
                if (series.m_bVisible && series.HasPoints() || IsAtLeastOneSeriesMarkerVisible(series))
                {
                    seriesToDraw.Add(series);
                }
                series?.ChangeParentChartNode(m_viewXY);
            }
            // If no series qualifies, nothing is drawn and the anti-alias state is left untouched.
            if (seriesToDraw.Count < 1)
            {
                return;
            }
            // The offscreen blur path runs only when m_enhancedAA equals the enum's default value,
            // or is IfNotSupportedByHardware while m_rd reports no anti-alias support. Any other
            // setting draws the series directly and returns.
            if (!(m_renderOptions.m_renderOptionsViewXY.m_enhancedAA == default(EnhancedAntiAliasing) || (m_renderOptions.m_renderOptionsViewXY.m_enhancedAA == EnhancedAntiAliasing.IfNotSupportedByHardware && !m_rd.IsAntiAliasSupported())))
            {
                DrawLineSeriesList(seriesToDraw, areaIndex, axisX, xMin, xMax, bRenderingLegendItem: false, layer, -1);
                m_rd.EnableAntiAlias(false);
                return;
            }
            int textureWidth = lmtct;
            int textureHeight = lmtcs;
            // The current target is saved so the blurred texture can be drawn back onto it once
            // the offscreen pass ends.
            int previousTarget = m_rd.GetRenderTarget();
            // A handle that fails qodoa for the current size goes through ChartExtensions.ReleaseRendererObject. If lmtds is
            // still non-negative afterwards it is reused, and a negative value makes a new one at
            // the current size.
            if (0 <= lmtds && !m_rd.TextureSizeMatch(lmtds, textureWidth, textureHeight))
            {
                ChartExtensions.ReleaseRendererObject(this, ref lmtds);
            }
            if (lmtds < 0)
            {
                lmtds = m_rd.CreateNewRenderTarget(textureWidth, textureHeight);
            }
            // Everything until the target is restored goes into the lmtds texture, not the screen.
            m_rd.SetRenderTarget(0, ref lmtds, false);
            if (m_viewXY.m_fillGraph != null)
            {
                // Alpha is 0, so the texture starts fully transparent while keeping the fill
                // colour's RGB. Without a fill, transparent white is used.
                ColorRD color = ColorRD.FromArgb(0, m_viewXY.m_fillGraph.m_color);
                m_rd.Clear(color, 0f, 0);
            }
            else
            {
                m_rd.Clear(ColorRD.White, 0f, 0);
            }
            // First draw of the series, into the offscreen texture.
            DrawLineSeriesList(seriesToDraw, areaIndex, axisX, xMin, xMax, bRenderingLegendItem: false, layer, -1);
            RectangleRD previousClip = m_rd.GetClipRect();
            // The clip rectangle is set after the offscreen draw, so it limits where the blurred
            // copy lands on the previous target.
            if (areaIndex == 1)
            {
                m_rd.SetClipRect(axisX.navbm);
            }
            else
            {
                m_rd.SetClipRect(axisX.navbl);
            }
            m_rd.CurrentEffectSet(m_rd.LoadEffect(EffectFlags.BlurEffect, null));
            // If the blur effect cannot be loaded, the target and clip are restored and the series
            // are drawn a second time, straight to the previous target. The offscreen result is
            // then left unused.
            if (!m_rd.CurrentEffectLoaded())
            {
                m_rd.SetRenderTarget(0, ref previousTarget, true);
                m_rd.SetClipRect(previousClip);
                DrawLineSeriesList(seriesToDraw, areaIndex, axisX, xMin, xMax, bRenderingLegendItem: false, layer, -1);
                m_rd.EnableAntiAlias(false);
                return;
            }
            // The previous target must be active again before the texture is drawn, or the texture
            // would be drawn onto itself.
            m_rd.SetRenderTarget(0, ref previousTarget, true);
            m_rd.CurrentEffectSetTechnique(gtbbp.ljpln(86503));
            m_rd.CurrentEffectBegin();
            // The blur gets the size of one step across the texture. For a width of 801, 1f / 800
            // gives 0.00125.
            m_rd.CurrentEffectSetValue(gtbbp.ljpln(86482), 1f / (textureWidth - 1));
            m_rd.CurrentEffectSetValue(gtbbp.ljpln(86489), 1f / (textureHeight - 1));
            m_rd.CurrentEffectCommitChanges();
            m_rd.CurrentEffectBeginPass(0);
            // With render engine 9 the texture is drawn one pixel smaller in each direction; other
            // engines use the full texture size.
            if (m_iRenderEngine == 9)
            {
                m_rd.DrawTexture(lmtds, 0, 0, textureWidth - 1, textureHeight - 1);
            }
            else
            {
                m_rd.DrawTexture(lmtds, 0, 0, textureWidth, textureHeight);
            }
            m_rd.CurrentEffectEndPass();
            m_rd.CurrentEffectEnd();
            m_rd.SetClipRect(previousClip);
            // Anti-aliasing is switched off on every path that draws something.
            m_rd.EnableAntiAlias(false);
        }

        /// <summary>
        /// Writes one threshold and one colour per sorted palette step into the current effect,
        /// then the step count.
        /// </summary>
        private void SetPaletteStepParameters(AxisY axisY, ValueRangePalette palette, bool halfTransparent)
        {
            // The sorted, scaled step list is rebuilt when its length differs from m_listSteps. A
            // null m_listSteps counts as 0 steps.
            if (palette.m_listSortedScaledPaletteSteps.Count != (palette.m_listSteps?.Count ?? 0))
            {
                palette.UpdateStepsActual();
            }
            int count = palette.m_listSortedScaledPaletteSteps.Count;
            for (int i = 0; i < count; i++)
            {
                string text = i.ToString();
                // Each step's upper value is mapped through axisY.faozf before it goes to the
                // shader.
                float value = axisY.faozf(palette.m_listSortedScaledPaletteSteps[i].m_dMaxValue);
                // Parameter names are built from a fixed prefix, the step index and a fixed
                // suffix, so step 2 gets its own pair of names.
                string name = gtbbp.ljpln(86468) + text + gtbbp.ljpln(86304);
                m_rd.CurrentEffectSetValue(name, value);
                ColorRD color = palette.m_listSortedScaledPaletteSteps[i].m_colorRD;
                if (halfTransparent)
                {
                    // Integer division halves alpha: 255 becomes 127 and 1 becomes 0.
                    color = ColorRD.FromArgb(color.A / 2, (int)color.R, (int)color.G, (int)color.B);
                }
                m_rd.CurrentEffectSetValue(gtbbp.ljpln(86310) + text + gtbbp.ljpln(86304), global::ElvaRo.RenderingDefinitions.InternalExtensions.Extensions.ToRawColor4(color));
            }
            // The count is written after the loop and tells the shader how many indexed steps are
            // valid.
            m_rd.CurrentEffectSetValue(gtbbp.ljpln(86293), count);
        }

        /// <summary>
        /// With more than one series, UpdatePointLineSeriesDrawData runs concurrently for different series. Anything it
        /// touches outside its own series must allow that. A single series runs on the calling
        /// thread.
        /// </summary>
        private void ProcessLineSeries(List<PointLineSeriesBase> seriesList, int areaIndex, double factor, int layer, double xMin, double xMax, bool forceUpdate)
        {
            int count = seriesList.Count;
            if (count == 0)
            {
                return;
            }
            if (1 < count)
            {
                // Parallel.For returns only after every iteration has finished, so the draw data
                // is complete when this method returns. Exceptions from iterations come back
                // wrapped in an AggregateException.
                Parallel.For(0, count, SM.DefaultParallelOptions, delegate (int index)
                {
                    UpdatePointLineSeriesDrawData(seriesList[index], layer, xMin, xMax, factor, areaIndex, forceUpdate);
                });
                return;
            }
            // Only reached with exactly one series, so this loop runs once.
            for (int index = 0; index < count; index++)
            {
                UpdatePointLineSeriesDrawData(seriesList[index], layer, xMin, xMax, factor, areaIndex, forceUpdate);
            }
        }

        /// <summary>
        /// Fills render data for high-low series. With more than one series the updates run
        /// concurrently through Parallel.For; a single series is updated on the calling thread.
        /// </summary>
        private void ProcessHighLowSeries(IList<HighLowSeriesBase> seriesList, int areaIndex, double factor, int layer, double xMin, double xMax)
        {
            int count = seriesList.Count;
            if (count == 0)
            {
                return;
            }
            if (1 < count)
            {
                Parallel.For(0, count, SM.DefaultParallelOptions, delegate (int index)
                {
                    UpdateHighLowSeriesRenderData(seriesList[index], layer, xMin, xMax, factor, areaIndex);
                });
                return;
            }
            for (int index = 0; index < count; index++)
            {
                UpdateHighLowSeriesRenderData(seriesList[index], layer, xMin, xMax, factor, areaIndex);
            }
        }

        /// <summary>
        /// The same rule as ProcessLineSeries applies, with UpdateStockSeriesDrawData running concurrently per series.
        /// </summary>
        private void ProcessStockSeries(IList<StockSeries> seriesList, int areaIndex, double factor, int layer, AxisX axisX, double xMin, double xMax)
        {
            int count = seriesList.Count;
            if (count == 0)
            {
                return;
            }
            if (1 < count)
            {
                Parallel.For(0, count, SM.DefaultParallelOptions, delegate (int index)
                {
                    UpdateStockSeriesDrawData(seriesList[index], layer, axisX, xMin, xMax, factor, areaIndex);
                });
                return;
            }
            for (int index = 0; index < count; index++)
            {
                UpdateStockSeriesDrawData(seriesList[index], layer, axisX, xMin, xMax, factor, areaIndex);
            }
        }

        /// <summary>
        /// Draws each series in seriesList into area areaIndex, clipped to that area, its Y segment
        /// and its X segment. bRenderingLegendItem makes hidden series drawable too.
        /// </summary>
        private void DrawLineSeriesList(List<PointLineSeriesBase> seriesList, int areaIndex, AxisX axisX, double xMin, double xMax, bool bRenderingLegendItem, int layer, int seriesIndex = -1)
        {
            RectangleRD areaRect = areaIndex == 0 ? axisX.navbl : axisX.navbm;
            int maxStepCount = 0;
            bool usePalette = false;
            YAxesLayout yAxesLayout;
            // First pass over every series, visible or not. It refreshes stale palette steps,
            // finds the largest step count and notes whether any series uses a palette.
            foreach (PointLineSeriesBase series in seriesList)
            {
                int stepCount = ((series.m_palette.m_listSteps != null) ? series.m_palette.m_listSteps.Count : 0);
                if (series.m_palette.m_listSortedScaledPaletteSteps == null || stepCount != series.m_palette.m_listSortedScaledPaletteSteps.Count)
                {
                    series.m_palette.UpdateStepsActual();
                }
                if (maxStepCount < series.m_palette.m_listSortedScaledPaletteSteps.Count)
                {
                    maxStepCount = series.m_palette.m_listSortedScaledPaletteSteps.Count;
                }
                usePalette |= (series.m_bUsePalette && series.m_palette != null && stepCount > 0);
            }
            if (usePalette)
            {
                // One multi-colour effect, sized for the largest step count, serves every palette
                // series in the list. With series of 3 and 5 steps it is loaded with 5.
                m_rd.CurrentEffectSet(m_rd.LoadEffect(EffectFlags.MultiColorLineEffect, new int[1] { maxStepCount }));
                if (!m_rd.CurrentEffectLoaded())
                {
                    // If the palette effect fails to load, the method returns before drawing any
                    // series, including those without a palette.
                    return;
                }
                m_rd.CurrentEffectSetTechnique(gtbbp.ljpln(86389));
            }
            // Layered is assumed when the view has no axis layout object.
            yAxesLayout = YAxesLayout.Layered;
            if (m_viewXY.m_axisLayout != null)
            {
                yAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
            }
            // Sets anti-aliasing to the opposite of the renderer's current state. Each drawn
            // series sets its own value again from its line style.
            m_rd.EnableAntiAlias(!m_rd.AntiAliasActive());
            foreach (PointLineSeriesBase series in seriesList)
            {
                // Hidden series are skipped unless a legend item is being drawn, and so are series
                // with a negative axis index.
                if ((!series.m_bVisible && !bRenderingLegendItem) || series.m_iAssignXAxisIndex < 0 || series.m_iAssignYAxisIndex < 0)
                {
                    continue;
                }
                if (!series.opjyo(m_viewXY))
                {
                    series.ChangeParentChartNode(m_viewXY);
                }
                // An axis index that is non-negative but unknown to the view throws ChartException
                // instead of being skipped.
                if (!m_viewXY.ContainsXAxisIndex(series))
                {
                    throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, gtbbp.ljpln(86372));
                }
                if (!m_viewXY.ContainsYAxisIndex(series))
                {
                    throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, gtbbp.ljpln(86186));
                }
                AxisY axisY = series.natkq;
                if (axisY == null)
                {
                    // A series without a cached Y axis falls back to the view's Y axis list, and
                    // is skipped when its index is past the end of that list.
                    int yAxisCount = ((m_viewXY.m_listYAxes != null) ? m_viewXY.m_listYAxes.Count : 0);
                    if (series.m_iAssignYAxisIndex >= yAxisCount)
                    {
                        continue;
                    }
                    axisY = m_viewXY.m_listYAxes[series.m_iAssignYAxisIndex];
                }
                if (series.natkp == null || series.nauip)
                {
                    continue;
                }
                // Recomputed per series: the effect loaded above is begun and ended only around
                // series that use a palette themselves.
                usePalette = series.m_bUsePalette && series.m_palette != null && (series.m_palette.m_listSteps?.Count ?? 0) > 0;
                if (usePalette)
                {
                    SetPaletteParameters(axisY, series.m_palette);
                    m_rd.CurrentEffectBegin();
                }
                m_rd.EnableAntiAlias(series.m_lineStyle.m_enumAntiAliasing == LineAntialias.Normal);
                RectangleRD clipRect = areaRect;
                axisY.GetGraphSegmentTopAndHeight(out var segmentTop, out var segmentHeight);
                // The series is limited vertically to its Y axis segment. The horizontal span
                // comes from the current X segment when the border renders behind series and navbn
                // is a valid index; otherwise it comes from natrc.
                if (series.m_bLimitYToStackSegment && (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented))
                {
                    RectangleRD segmentRect = ((m_viewXY.Border.m_RenderBehindSeries && 0 <= axisX.navbn && axisX.navbn < axisX.navbq.yxkhn.Count) ? new RectangleRD(axisX.navbq.yxkhn[axisX.navbn].oqoit.X, segmentTop, axisX.navbq.yxkhn[axisX.navbn].oqoit.Width, segmentHeight) : new RectangleRD(m_viewXY.natrc.Left, segmentTop, m_viewXY.natrc.Width, segmentHeight));
                    segmentRect.Intersect(areaRect);
                    clipRect = segmentRect;
                }
                if (areaIndex == 0)
                {
                    int segmentCount = axisX.navbq.yxkhn.Count;
                    if (0 <= axisX.navbn && axisX.navbn < segmentCount)
                    {
                        Lcal segment = axisX.navbq.yxkhn[axisX.navbn];
                        RectangleRD segmentBounds = segment.oqoit;
                        // For a series continuous over a scale break, the X segment is widened by
                        // the break's gap. With X 100, width 200 and gap 10, the width becomes
                        // 210; on a reversed axis X also moves to 90, so the extra room is on the
                        // left.
                        if (series.m_bContinuousOverScaleBreak && 0 <= segment.oqois)
                        {
                            float gap = (float)axisX.navcc[segment.oqois].m_dGap;
                            segmentBounds.Width += gap;
                            if (axisX.m_bReversed)
                            {
                                segmentBounds.X -= gap;
                            }
                        }
                        segmentBounds.Intersect(clipRect);
                        clipRect = segmentBounds;
                    }
                }
                // An empty clip skips the series. The effect is ended first so every
                // CurrentEffectBegin stays paired with an end.
                if (clipRect.Width <= 0f)
                {
                    if (usePalette)
                    {
                        m_rd.CurrentEffectEnd();
                    }
                    continue;
                }
                m_rd.SetClipRect(clipRect);
                if (series.m_aClipAreas != null && 0 < series.m_aClipAreas.Count)
                {
                    // The stencil is cleared, filled from lmtke, and then the series' clip
                    // geometry is removed from it. That geometry is built per call and disposed as
                    // soon as it is used.
                    m_rd.ClearStencil(lmtfs, 0);
                    m_rd.DrawDataAsStencil(lmtke);
                    DrawData clipGeometry = GetClipAreaForSeriesCache(series, xMin, xMax, segmentTop, segmentHeight);
                    m_rd.ClearDataFromStencil(clipGeometry);
                    DrawData.DisposeAndNull(ref clipGeometry);
                }
                else
                {
                    // A series without clip areas has naukf cleared.
                    series.naukf = null;
                }
                bool showErrorBars = false;
                if (series is PointLineSeries pointLineSeries)
                {
                    showErrorBars = pointLineSeries.m_errorBarSettings.m_bShowXError || pointLineSeries.m_errorBarSettings.m_bShowYError;
                }
                else if (series is FreeformPointLineSeries freeformSeries)
                {
                    showErrorBars = freeformSeries.m_errorBarSettings.m_bShowXError || freeformSeries.m_errorBarSettings.m_bShowYError;
                }
                if (usePalette)
                {
                    m_rd.CurrentEffectBeginPass(0);
                }
                // Error bars are drawn before the line, so the line lies on top of them. When a
                // palette is active they fall inside the effect pass.
                if (showErrorBars)
                {
                    DrawErrorBars(series, areaIndex, 0f, false);
                }
                // The slot chooses which entry of nauiq and nauiu holds this series' area-0
                // geometry; area 1 always uses the first item of nauir or nauiv.
                int bufferIndex = series.GetSpatialIndexSlot();
                // The non-short-circuit | gives the same result as || here; both operands are
                // plain bools.
                if ((series.m_bVisible | bRenderingLegendItem) && series.m_bLineVisible)
                {
                    if (areaIndex == 0)
                    {
                        // In scrolling mode the stored draw data is drawn directly. Other modes
                        // use naujd and naugr as vertex buffer data when naujd exists.
                        if (axisX.m_enumScrollMode == XAxisScrollMode.Scrolling)
                        {
                            if (series.nauiq[bufferIndex].paodn.Count > 0)
                            {
                                m_rd.DrawWithDrawData(series.nauiq[bufferIndex].paodn[0]);
                            }
                        }
                        else
                        {
                            DrawData lineGeometry = null;
                            if (series.nauiq[bufferIndex].paodn.Count > 0)
                            {
                                lineGeometry = series.nauiq[bufferIndex].paodn[0];
                            }
                            if (lineGeometry != null)
                            {
                                if (series.naujd != null)
                                {
                                    m_rd.DrawWithVertexBufferData(series.naujd, lineGeometry, series.naugr);
                                }
                                else
                                {
                                    m_rd.DrawWithDrawData(lineGeometry);
                                }
                            }
                        }
                    }
                    else if (series.nauir.Count > 0)
                    {
                        m_rd.DrawWithDrawData(series.nauir[0]);
                    }
                }
                if (usePalette)
                {
                    // The palette effect ends before points are drawn, so points are drawn without
                    // it.
                    m_rd.CurrentEffectEndPass();
                    m_rd.CurrentEffectEnd();
                }
                if ((series.m_bVisible | bRenderingLegendItem) && series.m_bPointsVisible)
                {
                    // A non-negative resource id means the points were pre-rendered into a
                    // texture, which is stretched over the area rectangle intersected with natrc.
                    // Its top-left corner is stored in naujc.
                    if (0 <= series.m_iPointsResourceId)
                    {
                        RectangleRD spriteRect = ((areaIndex != 0) ? RectangleRD.Intersect(axisX.navbm, m_viewXY.natrc) : RectangleRD.Intersect(axisX.navbl, m_viewXY.natrc));
                        series.naujc = new PointFloat(spriteRect.X, spriteRect.Y);
                        // lmtfh records whether that texture is still alive at draw time.
                        lmtfh = !m_rd.IsTextureDisposed(series.m_iPointsResourceId);
                        if (m_iRenderEngine == 9)
                        {
                            m_rd.DrawTexture(series.m_iPointsResourceId, (int)spriteRect.Left, (int)spriteRect.Top, (int)spriteRect.Width, (int)spriteRect.Height);
                        }
                        else
                        {
                            // Engines other than 9 draw the texture one pixel larger in each
                            // direction.
                            m_rd.DrawTexture(series.m_iPointsResourceId, (int)spriteRect.Left, (int)spriteRect.Top, (int)spriteRect.Width + 1, (int)spriteRect.Height + 1);
                        }
                    }
                    else
                    {
                        // Point geometry uses the point style's anti-aliasing, not the line
                        // style's.
                        m_rd.EnableAntiAlias(series.m_pointStyle.m_bAntialiasing);
                        if (areaIndex == 0)
                        {
                            if (series.nauiu[bufferIndex].paodn.Count > 0)
                            {
                                m_rd.DrawWithDrawData(series.nauiu[bufferIndex].paodn[0]);
                            }
                        }
                        else if (series.nauiv.Count > 0)
                        {
                            m_rd.DrawWithDrawData(series.nauiv[0]);
                        }
                    }
                }
                // Event markers are drawn for every series that reached this point, whether or not
                // its line or points are visible.
                DrawSeriesEventMarkers(xMin, xMax, series, areaIndex, layer);
                // The stencil is disabled whenever m_aClipAreas is non-null, even when the list is
                // empty.
                if (series.m_aClipAreas != null)
                {
                    m_rd.DisableStencil();
                }
            }
        }

        /// <summary>
        /// Chooses the shader palette mode from the axis scale type, the palette type and axis
        /// reversal, then writes the step values and the value range into the current effect.
        /// </summary>
        private void SetPaletteParameters(AxisY axisY, ValueRangePalette palette)
        {
            dgjth paletteMode;
            if (axisY.m_scaleType == ScaleType.Linear)
            {
                // Only gradient palettes differ between linear and other scale types; the
                // non-gradient modes are the same for both.
                paletteMode = ((palette.m_type == PaletteType.Gradient) ? (axisY.m_bReversed ? dgjth.fbgfy : dgjth.fbgfx) : (axisY.m_bReversed ? dgjth.fbgge : dgjth.fbggd));
            }
            else
            {
                paletteMode = ((palette.m_type == PaletteType.Gradient) ? (axisY.m_bReversed ? dgjth.fbgga : dgjth.fbgfz) : (axisY.m_bReversed ? dgjth.fbgge : dgjth.fbggd));
            }
            // With no sorted steps, nothing is written and no changes are committed.
            if (palette.m_listSortedScaledPaletteSteps.Count >= 1)
            {
                SetPaletteStepParameters(axisY, palette, halfTransparent: false);
                m_rd.CurrentEffectSetValue(gtbbp.ljpln(86248), (int)paletteMode);
                m_rd.CurrentEffectSetValue(gtbbp.ljpln(86228), axisY.faozf(palette.m_dMinValue));
                // The range ends at the last sorted step's upper value, mapped through axisY.faozf
                // like the lower bound.
                m_rd.CurrentEffectSetValue(gtbbp.ljpln(86222), axisY.faozf(palette.m_listSortedScaledPaletteSteps[palette.m_listSortedScaledPaletteSteps.Count - 1].m_dMaxValue));
                m_rd.CurrentEffectCommitChanges();
            }
        }
    }
}

/*
 * Draws every high/low series of one X axis for one of two sweep pages, chosen by a_dataIndex (0
 * or any other value). A first pass over the list refreshes each series' palette and finds the
 * longest one, so that a single multi-color line effect can be loaded for all palette series. A
 * second pass takes each series in turn: it resolves its axes and builds a clip rectangle, then
 * draws the fill areas (normal and reversed) through the stencil, the low and high lines, the low
 * and high points, and finally the event markers. All steps share the render state held by m_rd
 * (anti-alias, clip rectangle, stencil, current effect), which each step switches for itself. Each
 * combined DrawData is appended back to the list it was built from.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;

namespace ElvaRo.WPF.ChartingMVVM
{
    /// <summary>
    /// Represents the chart control.
    /// </summary>
    public sealed partial class LightningChart : System.Windows.Controls.ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Renders the high/low bar series of one X axis. a_dataIndex 0 uses the vertical layout
        /// rectangle and the per-array bar lists indexed by GetDataArrayIndex. Any other value uses
        /// the horizontal rectangle and the horizontal and temp lists. Antialias and clip are
        /// restored only at the end, so the early return skips that restore.
        /// </summary>
        private void DrawHighLowSeriesList(IList<HighLowSeriesBase> a_seriesList, int a_dataIndex, AxisX xAxis, double a_min, double a_max, bool a_bDrawToOffscreenBuffer, int a_renderBarIndex)
        {
            // The anti-alias state on entry is kept here because every drawing step below calls
            // EnableAntiAlias with its own setting.
            bool bPrevAntiAlias = m_rd.AntiAliasActive();

            // This page rectangle is the starting clip for each series and also the clip set back
            // after the loop.
            RectangleRD rectClipSweepPage = a_dataIndex == 0 ? xAxis.mudcp : xAxis.mudcq;
            // The largest composed palette length among all series; the effect is loaded once with
            // this size so it serves every palette series. For example, palettes of 3 and 7
            // entries give 7.
            int paletteMaxSize = 0;

            // Prepare palette for each used series.
            bool bAnyPalettesUsed = false;
            foreach (HighLowSeriesBase highLowSeries in a_seriesList)
            {
                // A null step list counts as zero steps.
                int pSteps = highLowSeries.m_palette.m_listSteps != null ? highLowSeries.m_palette.m_listSteps.Count : 0;
                // rblhf is recomposed when it is missing or when its count no longer matches the
                // step count, for example after a fifth step is added to a palette with four
                // composed entries.
                if (highLowSeries.m_palette.rblhf == null || pSteps != highLowSeries.m_palette.rblhf.Count)
                { // Need to update new or changed palette.
                    // Palette cannot trigger any recomposing on Draw-phase, so this just recomposes the palette without any redraws (anyway will be needed later).
                    highLowSeries.m_palette.rblhk();
                }
                // rblhf is counted for every series in the list, including series with
                // m_bUsePalette false, so their palettes also raise paletteMaxSize.
                if (paletteMaxSize < highLowSeries.m_palette.rblhf.Count)
                {
                    paletteMaxSize = highLowSeries.m_palette.rblhf.Count;
                }
                // A series makes the effect needed only when its palette is enabled and has at
                // least one step.
                bAnyPalettesUsed |= (highLowSeries.m_bUsePalette && highLowSeries.m_palette != null && pSteps > 0);
            }

            // If any used, compose shader with max palette len.
            if (bAnyPalettesUsed)
            {
                // The palette length goes to LoadEffect as a one-element int array.
                m_rd.CurrentEffectSet(m_rd.LoadEffect(EffectFlags.MultiColorLineEffect, new int[] { paletteMaxSize }));
                // If the effect did not load, no series in the list is drawn, including series
                // without a palette.
                if (!m_rd.CurrentEffectLoaded())
                {
                    return;
                }

                // The technique is selected once here; each palette series begins and ends its own
                // pass inside the loop.
                m_rd.CurrentEffectSetTechnique("MultiColorLine");
            }


            // Layered is the default when the view has no axis layout object.
            YAxesLayout yAxesLayout = YAxesLayout.Layered;
            if (this.m_viewXY.m_axisLayout != null)
            {
                yAxesLayout = this.m_viewXY.m_axisLayout.m_YAxesLayout;
            }

            // Second pass: each series is checked, clipped and drawn, layer by layer.
            foreach (HighLowSeriesBase highLowSeries in a_seriesList)
            {
                if (highLowSeries != null)
                {
                    // Owners are set for every non-null series, before the visibility and cancel
                    // checks.
                    highLowSeries.SetSubNodeOwners(this.m_viewXY);
                }
                // Hidden series are still drawn when the target is the offscreen buffer.
                if (!highLowSeries.m_bVisible && !a_bDrawToOffscreenBuffer)
                {
                    continue;
                }
                // A series with no Y axis, or with rendering cancelled, is skipped before any clip
                // or effect state is changed for it.
                if (highLowSeries.m_axisY == null || highLowSeries.m_bCancelRendering)
                {
                    continue;
                }
                // When muant returns false for this view, the sub-node owners are set again.
                if (!highLowSeries.muant(m_viewXY))
                {
                    highLowSeries.SetSubNodeOwners(this.m_viewXY);
                }

                // Get/update x and y axis indices.
                if (!this.m_viewXY.CheckAndUpdateSeriesXAxis(highLowSeries))
                {
                    // An invalid axis index ends the whole draw with an exception, so the
                    // anti-alias and clip restore after the loop is not reached.
                    throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "Invalid x-axis or index for highlow series in when drawing.", false);
                }
                if (!this.m_viewXY.CheckAndUpdateSeriesYAxis(highLowSeries))
                {
                    throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "Invalid y-axis or index for HighLowSeries in when drawing.", false);
                }

                // The position of the series' Y axis in the view's list; -1 when the list is null
                // or the axis is not in it.
                int iYAxisIndex = this.m_viewXY.m_listYAxes != null ? this.m_viewXY.m_listYAxes.IndexOf(highLowSeries.m_axisY) : -1;
                if (yAxesLayout == YAxesLayout.Layered)
                {
                    iYAxisIndex = 0;
                }//All highlow series from single y-axis are/must be in the same list...
                // This skip can only happen in Stacked or Segmented layout, because Layered has
                // already forced the index to 0.
                if (iYAxisIndex < 0)
                {
                    continue;
                }

                // Fill anti-aliasing follows the series flag, while a line is anti-aliased only
                // when its style is LineAntialias.Normal. With no low line style the low line is
                // drawn without anti-aliasing.
                bool bFillAntialias = highLowSeries.m_bAntialias;
                bool bLineAntialiasHigh = highLowSeries.m_lineStyle.m_enumAntiAliasing == LineAntialias.Normal;
                bool bLineAntialiasLow = false;
                if (highLowSeries.m_lineStyleLow != null)
                {
                    bLineAntialiasLow = highLowSeries.m_lineStyleLow.m_enumAntiAliasing == LineAntialias.Normal;
                }
                // The changed flag for this page is cleared before any drawing, so it is cleared
                // even when the visible-range check below skips the series.
                highLowSeries.m_aHasPointsChangedSinceLastDrawdataUpdate[a_dataIndex] = false;
                // In Scrolling mode this flag selects ShiftDataX instead of CombineDrawData for
                // the fill, the lines and the points.
                bool bShiftOldData = highLowSeries.mtzza;

                // Update series' graph segment.
                float fTop, fHeight;
                // fTop and fHeight are used both for the stack-segment clip and for building the
                // clip-area draw data.
                highLowSeries.m_axisY.GetGraphSegmentTopAndHeight(out fTop, out fHeight);

                // Update series' Clip rect membership. Start with membership to axis area with scale breaks removed.
                // And next, (possibly) limit this to the current y-axis graph segment.
                RectangleRD rectSeriesClip = rectClipSweepPage;
                // Only Stacked and Segmented layouts limit the clip to the axis segment; Layered
                // keeps the whole page. Example: page at X 50, width 400 and a segment at fTop
                // 120, fHeight 80 give a clip of 50,120,400,80, intersected with the page.
                if (highLowSeries.m_bLimitYToStackSegment)
                {
                    if (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented)
                    {
                        RectangleRD zRect = new RectangleRD(rectClipSweepPage.Left, fTop, rectClipSweepPage.Width, fHeight);
                        zRect.Intersect(rectClipSweepPage);
                        rectSeriesClip = zRect;
                    }
                }
                // Only page 0 narrows the clip further, to one visible range of the X axis.
                if (a_dataIndex == 0)
                { // Set up for the sweep page 0, if we have overlapping scale breaks.
                    if (xAxis.mudds(a_dataIndex))
                    {
                        // mudcr must be a valid index into the page 0 visible ranges; when it is
                        // not, the clip from the previous step stays.
                        if (0 <= xAxis.mudcr && xAxis.mudcr < xAxis.m_drawingSettings.ListVisibleRangePage0.Count)
                        {
                            global::tasqq visibleRange = xAxis.m_drawingSettings.ListVisibleRangePage0[xAxis.mudcr];
                            RectangleRD rectVisRange = visibleRange.DrawRectangle;
                            // For a series drawn across scale breaks, the following gap is joined
                            // to the range. Example: range X 200, width 100 and a gap of 10 give
                            // width 110; on a reversed axis X also moves to 190, so the gap is
                            // added on the left.
                            if (highLowSeries.m_bContinuousOverScaleBreak && 0 <= visibleRange.ScaleBreakIndex)
                            { // Combine scale break area to rect for drawing...
                                float fScaleBreakGap = (float)xAxis.muddg[visibleRange.ScaleBreakIndex].m_dGap;
                                rectVisRange.Width += fScaleBreakGap;
                                if (xAxis.m_bReversed)
                                {
                                    rectVisRange.X -= fScaleBreakGap;
                                }
                            }
                            else
                            {
                                if (xAxis.m_bReversed)
                                {
                                    rectVisRange.Width -= 0.5f; // This should make right side of the range visible...
                                }
                            }
                            // The range is intersected with the whole page, not with the segment
                            // clip.
                            rectVisRange.Intersect(rectClipSweepPage);

                            // If less than one pixel of the visible range is left, only this
                            // series is skipped.
                            if (rectVisRange.Width < 1f)
                            {
                                continue;
                            }
                            // The range rectangle replaces rectSeriesClip, so on page 0 the
                            // stack-segment limit above does not carry over.
                            rectSeriesClip = rectVisRange;
                        }
                    }
                }
                // The clip is set before any layer of this series is drawn and stays until the
                // next series sets its own.
                m_rd.SetClipRect(rectSeriesClip);

                // Use palette?
                if (highLowSeries.m_bUsePalette && highLowSeries.m_palette != null)
                {
                    // The same step-count test is repeated at the end-palette blocks, so every
                    // CurrentEffectBegin here is matched by an End for the same series.
                    int pSteps = highLowSeries.m_palette.m_listSteps != null ? highLowSeries.m_palette.m_listSteps.Count : 0;
                    if (pSteps > 0)
                    {
                        // The shader parameters take this series' Y axis and palette, so the
                        // colors follow that axis' values.
                        SetPaletteShaderParameters(highLowSeries.m_axisY, highLowSeries.m_palette);

                        // On page 0 the effect pass ends right after the fills, so lines and
                        // points are drawn outside it.
                        m_rd.CurrentEffectBegin();
                        m_rd.CurrentEffectBeginPass(0);
                    }
                }

                if (a_dataIndex == 0)
                {//Sweep page 0...
                    //Fill area.
                    DrawData dd = null;
                    // iPage selects the entry in every per-page list that is used below on page 0.
                    int iPage = highLowSeries.mtzzx();
                    // In Scrolling mode, mtzzb is passed to CombineDrawData as its second argument
                    // even when the list is empty. Other modes combine only when the page's list
                    // has items, so dd stays null for an empty page.
                    if (xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling)
                    {
                        if (bShiftOldData)
                        {
                            // ShiftDataX is used instead of a full combine when mtzza is set.
                            dd = m_rd.ShiftDataX(highLowSeries.m_ddAreaList0[iPage].ListDrawData, highLowSeries.mtzzb);
                        }
                        else
                        {
                            dd = m_rd.CombineDrawData(highLowSeries.m_ddAreaList0[iPage].ListDrawData, highLowSeries.mtzzb, true);
                        }
                    }
                    else
                    {
                        if (highLowSeries.m_ddAreaList0[iPage].ListDrawData.Count > 0)
                        {
                            dd = m_rd.CombineDrawData(highLowSeries.m_ddAreaList0[iPage].ListDrawData, false, true);
                        }
                    }

                    //Form clip area highlight draw data
                    DrawData ddClipArea = null;
                    if (highLowSeries.m_aClipAreas != null)
                    {
                        //Make clip areas draw data...
                        ddClipArea = this.MakeClipAreasDrawData(highLowSeries, a_min, a_max, fTop, fHeight);
                    }
                    else
                    {
                        highLowSeries.muanm = null;
                    }

                    // With neither mtzzf nor mtzze set, the fill is drawn directly and the clip
                    // areas are not cut out of it.
                    bool bUseStencil = highLowSeries.mtzzf || highLowSeries.mtzze;

                    //Draw filled area.
                    if (dd != null)
                    {
                        // The combined result is added back to the same page entry.
                        highLowSeries.m_ddAreaList0[iPage].AddDrawData(dd);
                        m_rd.EnableAntiAlias(bFillAntialias);

                        object objSurfacePrev = null;

                        if (!bUseStencil)
                        {
                            // The direct path draws the combined area as it is, with no stencil or
                            // FillHighLowSeries call.
                            m_rd.DrawWithDrawData(dd);
                        }
                        else
                        {
                            // Offscreen targets that need their own depth-stencil surface get an
                            // auxiliary one; the previous surface is kept, set back after the fill
                            // and then disposed.
                            if (a_bDrawToOffscreenBuffer && m_rd.StencilTestOnRenderTargetTextureNeedsDepthStencilSurface())
                            {
                                objSurfacePrev = m_rd.GetDepthStencilSurface();
                                m_rd.EnableAuxDepthStencilSurface();
                            }

                            // Order matters: clear the stencil, write the area shape into it,
                            // erase the clip areas, then FillHighLowSeries paints through that
                            // mask. The false argument selects the normal fill; the reversed block
                            // passes true.
                            m_rd.ClearStencil(this.m_colorStencilClear, 0);

                            m_rd.DrawDataAsStencil(dd);
                            if (ddClipArea != null)
                            {
                                m_rd.ClearDataFromStencil(ddClipArea);
                            }

                            this.FillHighLowSeries(highLowSeries, false);

                            if (a_bDrawToOffscreenBuffer && m_rd.StencilTestOnRenderTargetTextureNeedsDepthStencilSurface())
                            {
                                m_rd.SetDepthStencilSurface(objSurfacePrev);
                            }

                            if (objSurfacePrev != null)
                                m_rd.DisposeSurface(objSurfacePrev);
                        }
                        // dd is cleared so the reversed block starts from null when none of its
                        // lists apply.
                        dd = null;
                    }
                    // The stencil is disabled whenever it was in use, even when there was no fill
                    // data.
                    if (bUseStencil)
                    {
                        m_rd.DisableStencil();
                    }

                    //Reversed
                    if (xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling && highLowSeries.m_ddAreaList0Reversed.Count > 0)
                    {
                        // The reversed fill uses the same iPage entry. It is always combined,
                        // never shifted, with mtzzb as the argument in Scrolling mode and false
                        // otherwise.
                        dd = m_rd.CombineDrawData(highLowSeries.m_ddAreaList0Reversed[iPage].ListDrawData, highLowSeries.mtzzb, true);
                    }
                    else
                    {
                        if (highLowSeries.m_ddAreaList0Reversed.Count > 0)
                        {
                            dd = m_rd.CombineDrawData(highLowSeries.m_ddAreaList0Reversed[iPage].ListDrawData, false, true);
                        }
                    }
                    if (dd != null)
                    {
                        // The reversed result is added back to its own page entry, in the same way
                        // as the normal fill.
                        highLowSeries.m_ddAreaList0Reversed[iPage].AddDrawData(dd);
                        m_rd.EnableAntiAlias(bFillAntialias);

                        object objSurfacePrev = null;
                        if (!bUseStencil)
                        {
                            m_rd.DrawWithDrawData(dd);
                        }
                        else
                        {
                            if (a_bDrawToOffscreenBuffer && m_rd.StencilTestOnRenderTargetTextureNeedsDepthStencilSurface())
                            {
                                objSurfacePrev = m_rd.GetDepthStencilSurface();
                                m_rd.EnableAuxDepthStencilSurface();
                            }

                            m_rd.ClearStencil(this.m_colorStencilClear, 0);
                            m_rd.DrawDataAsStencil(dd);
                            if (ddClipArea != null)
                            {
                                m_rd.ClearDataFromStencil(ddClipArea);
                            }
                            // true selects the reversed fill for the same stencil sequence as
                            // above.
                            this.FillHighLowSeries(highLowSeries, true);

                            if (a_bDrawToOffscreenBuffer && m_rd.StencilTestOnRenderTargetTextureNeedsDepthStencilSurface())
                            {
                                m_rd.SetDepthStencilSurface(objSurfacePrev);
                            }
                            if (objSurfacePrev != null)
                                m_rd.DisposeSurface(objSurfacePrev);
                        }
                        dd = null;
                    }

                    // End palette use.
                    if (highLowSeries.m_bUsePalette && highLowSeries.m_palette != null)
                    {
                        // This ends the pass begun before the fills and runs under the same test.
                        int pSteps = highLowSeries.m_palette.m_listSteps != null ? highLowSeries.m_palette.m_listSteps.Count : 0;
                        if (pSteps > 0)
                        {
                            m_rd.CurrentEffectEndPass();
                            m_rd.CurrentEffectEnd();
                        }
                    }

                    if (bUseStencil)
                    {
                        m_rd.DisableStencil();
                    }

                    //Lines.
                    if (highLowSeries.m_bLineVisible && highLowSeries.m_ddLineListHigh0.Count > 0 && highLowSeries.m_ddLineListHigh0[iPage].ListDrawData.Count > 0
                        || highLowSeries.m_bLineVisibleLow && highLowSeries.mtzyg.Count > 0 && highLowSeries.mtzyg[iPage].ListDrawData.Count > 0)
                    {
                        // In Scrolling mode the low line (mtzyg) is drawn first, then the high
                        // line, each shifted or combined like the fill.
                        if (xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling)
                        {
                            if (highLowSeries.mtzyg.Count > 0)
                            {
                                if (bShiftOldData)
                                {
                                    dd = m_rd.ShiftDataX(highLowSeries.mtzyg[iPage].ListDrawData, highLowSeries.mtzzb);
                                }
                                else
                                {
                                    dd = m_rd.CombineDrawData(highLowSeries.mtzyg[iPage].ListDrawData, highLowSeries.mtzzb, true);
                                }
                                // With clip areas, the stencil is filled with the whole-chart
                                // shape m_ddFillChartStencil and the clip areas are erased from
                                // it. That mask is set only when the low list has entries, but it
                                // is disabled whenever clip areas exist.
                                if (ddClipArea != null)
                                {
                                    m_rd.ClearStencil(this.m_colorStencilClear, 0);
                                    m_rd.DrawDataAsStencil(m_ddFillChartStencil);
                                    m_rd.ClearDataFromStencil(ddClipArea);
                                }
                                if (dd != null)
                                {
                                    highLowSeries.mtzyg[iPage].AddDrawData(dd);
                                    // The low line uses its own anti-alias flag, which is false
                                    // when there is no low line style.
                                    m_rd.EnableAntiAlias(bLineAntialiasLow);
                                    m_rd.DrawWithDrawData(dd); //Draw low-line.
                                    dd = null;
                                }
                            }
                            if (highLowSeries.m_ddLineListHigh0.Count > 0)
                            {
                                if (bShiftOldData)
                                {
                                    dd = m_rd.ShiftDataX(highLowSeries.m_ddLineListHigh0[iPage].ListDrawData, highLowSeries.mtzzb);
                                }
                                else
                                {
                                    dd = m_rd.CombineDrawData(highLowSeries.m_ddLineListHigh0[iPage].ListDrawData, highLowSeries.mtzzb, true);
                                }
                                if (dd != null)
                                {
                                    highLowSeries.m_ddLineListHigh0[iPage].AddDrawData(dd);
                                    m_rd.EnableAntiAlias(bLineAntialiasHigh);
                                    m_rd.DrawWithDrawData(dd); //Draw high-line.
                                }
                            }
                            // This disables the stencil mask set up for the lines.
                            if (ddClipArea != null)
                            {
                                m_rd.DisableStencil();
                            }
                        }
                        else
                        { // Sweeping...
                            // Vertex buffers are used only for a solid pattern in Sweeping mode
                            // with a_renderBarIndex above 1. The pattern is read from m_lineStyle
                            // for the low line as well.
                            bool bUseVertexBufLines = highLowSeries.m_lineStyle.m_enumPattern == LinePattern.Solid
                                    && (xAxis.m_enumScrollMode == XAxisScrollMode.Sweeping && a_renderBarIndex > 1);
                            DrawData ddSingle = null;
                            if (highLowSeries.mtzyg != null && highLowSeries.mtzyg.Count > 0 && highLowSeries.mtzyg[iPage].ListDrawData.Count > 0)
                            {
                                dd = m_rd.CombineDrawData(highLowSeries.mtzyg[iPage].ListDrawData, false, true);
                                if (dd != null)
                                {
                                    highLowSeries.mtzyg[iPage].AddDrawData(dd);
                                }
                                // After combining, only the first item of the page's low-line list
                                // is drawn.
                                ddSingle = highLowSeries.mtzyg[iPage].ListDrawData[0];
                            }
                            if (bUseVertexBufLines && ddSingle != null)
                            {
                                // Data too big for a vertex buffer disposes the cached low-line
                                // buffer and turns the flag off.
                                if (m_rd.IsDrawDataTooBigForVertexBuffer(ddSingle))
                                {
                                    bUseVertexBufLines = false;
                                    if (highLowSeries.m_vbPageLowLine0 != null)
                                    {
                                        m_rd.DisposeVertexBuffer(ref highLowSeries.m_vbPageLowLine0);
                                        highLowSeries.m_vbPageLowLine0 = null;
                                    }
                                }
                                // The flag is then set again from the result of this store,
                                // because the store runs whenever the list has items.
                                if (highLowSeries.mtzyg[iPage].ListDrawData.Count > 0)
                                {
                                    // The current buffer is passed in and the returned one is
                                    // kept. The stride goes into m_iVertexStrideSize, which the
                                    // high line also writes, and each draw reads it right after
                                    // its own store.
                                    highLowSeries.m_vbPageLowLine0 = m_rd.StoreVertexBufferDataFromVertices(highLowSeries.m_vbPageLowLine0, ddSingle, true, out highLowSeries.m_iVertexStrideSize);
                                    bUseVertexBufLines = highLowSeries.m_vbPageLowLine0 != null;
                                }
                            }
                            // The clip-area mask is built before the low line, the same way as in
                            // Scrolling mode.
                            if (ddClipArea != null)
                            {
                                m_rd.ClearStencil(this.m_colorStencilClear, 0);
                                m_rd.DrawDataAsStencil(m_ddFillChartStencil);
                                m_rd.ClearDataFromStencil(ddClipArea);
                            }
                            if (ddSingle != null)
                            {
                                // Whether drawn from the vertex buffer or directly, both paths use
                                // the low line's anti-alias flag.
                                m_rd.EnableAntiAlias(bLineAntialiasLow);
                                if (bUseVertexBufLines)
                                {
                                    m_rd.DrawWithVertexBufferData(highLowSeries.m_vbPageLowLine0, ddSingle, highLowSeries.m_iVertexStrideSize);
                                }
                                else
                                {
                                    m_rd.DrawWithDrawData(ddSingle);
                                }
                            }
                            // Both references are cleared so the high line does not fall back to
                            // low-line data.
                            ddSingle = null;
                            dd = null;
                            // Unlike the low line, the high line checks that iPage is within its
                            // list before indexing.
                            if (iPage < highLowSeries.m_ddLineListHigh0.Count && highLowSeries.m_ddLineListHigh0[iPage].ListDrawData.Count > 0)
                            {
                                dd = m_rd.CombineDrawData(highLowSeries.m_ddLineListHigh0[iPage].ListDrawData, false, true);
                                if (dd != null)
                                {
                                    highLowSeries.m_ddLineListHigh0[iPage].AddDrawData(dd);
                                }
                            }
                            if (iPage < highLowSeries.m_ddLineListHigh0.Count && highLowSeries.m_ddLineListHigh0[iPage].ListDrawData.Count > 0)
                            {
                                ddSingle = highLowSeries.m_ddLineListHigh0[iPage].ListDrawData[0];
                            }

                            // The high line uses the same solid-pattern and page-count condition
                            // as the low line. ddSingle can be null at this point.
                            bUseVertexBufLines = highLowSeries.m_lineStyle.m_enumPattern == LinePattern.Solid
                                    && (xAxis.m_enumScrollMode == XAxisScrollMode.Sweeping && a_renderBarIndex > 1);
                            // When the high-line data is too big, its cached buffer is disposed
                            // and the flag stays false. The store below requires the flag, so it
                            // is then skipped.
                            if (bUseVertexBufLines && ddSingle != null && m_rd.IsDrawDataTooBigForVertexBuffer(ddSingle))
                            {
                                bUseVertexBufLines = false;
                                if (highLowSeries.m_vbPageHighLine0 != null)
                                {
                                    m_rd.DisposeVertexBuffer(ref highLowSeries.m_vbPageHighLine0);
                                    highLowSeries.m_vbPageHighLine0 = null;
                                }
                            }
                            if (bUseVertexBufLines && iPage < highLowSeries.m_ddLineListHigh0.Count && highLowSeries.m_ddLineListHigh0[iPage].ListDrawData.Count > 0)
                            {
                                // This replaces or creates the cached high-line buffer, and the
                                // flag follows whether a buffer came back.
                                highLowSeries.m_vbPageHighLine0 = m_rd.StoreVertexBufferDataFromVertices(highLowSeries.m_vbPageHighLine0, ddSingle, true, out highLowSeries.m_iVertexStrideSize);
                                bUseVertexBufLines = highLowSeries.m_vbPageHighLine0 != null;
                            }
                            if (ddSingle != null)
                            {
                                // The high line's anti-alias comes from the main line style.
                                m_rd.EnableAntiAlias(bLineAntialiasHigh);
                                if (bUseVertexBufLines)
                                {
                                    m_rd.DrawWithVertexBufferData(highLowSeries.m_vbPageHighLine0, ddSingle, highLowSeries.m_iVertexStrideSize);
                                }
                                else
                                {
                                    m_rd.DrawWithDrawData(ddSingle);
                                }
                            }

                            // This disables the mask used by both sweeping lines.
                            if (ddClipArea != null)
                            {
                                m_rd.DisableStencil();
                            }
                        }
                    }

                    //Points.
                    if (highLowSeries.m_bPointsVisibleLow || highLowSeries.m_bPointsVisibleHigh)
                    {
                        // Low points come from m_ddPointsListLow0 and high points from mtzyu. In
                        // Scrolling mode, mtzzc is the shift or combine argument, not mtzzb.
                        DrawData ddLow = null;
                        DrawData ddHigh = null;
                        if (xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling)
                        {
                            if (bShiftOldData)
                            {
                                if (highLowSeries.m_bPointsVisibleLow && highLowSeries.m_ddPointsListLow0.Count > 0)
                                {
                                    ddLow = m_rd.ShiftDataX(highLowSeries.m_ddPointsListLow0[iPage].ListDrawData, highLowSeries.mtzzc);
                                }
                                if (highLowSeries.m_bPointsVisibleHigh && highLowSeries.mtzyu.Count > 0)
                                {
                                    ddHigh = m_rd.ShiftDataX(highLowSeries.mtzyu[iPage].ListDrawData, highLowSeries.mtzzc);
                                }
                            }
                            else
                            {
                                if (highLowSeries.m_bPointsVisibleLow && highLowSeries.m_ddPointsListLow0.Count > 0)
                                {
                                    ddLow = m_rd.CombineDrawData(highLowSeries.m_ddPointsListLow0[iPage].ListDrawData, highLowSeries.mtzzc, true);
                                }
                                if (highLowSeries.m_bPointsVisibleHigh && highLowSeries.mtzyu.Count > 0)
                                {
                                    ddHigh = m_rd.CombineDrawData(highLowSeries.mtzyu[iPage].ListDrawData, highLowSeries.mtzzc, true);
                                }
                            }
                        }
                        else
                        {
                            if (highLowSeries.m_bPointsVisibleLow && highLowSeries.m_ddPointsListLow0.Count > 0)
                            {
                                ddLow = m_rd.CombineDrawData(highLowSeries.m_ddPointsListLow0[iPage].ListDrawData, false, true);
                            }
                            if (highLowSeries.m_bPointsVisibleHigh && highLowSeries.mtzyu.Count > 0)
                            {
                                ddHigh = m_rd.CombineDrawData(highLowSeries.mtzyu[iPage].ListDrawData, false, true);
                            }
                        }

                        //Low points...
                        if (highLowSeries.m_pointStyleLow != null)
                        {
                            // Without a low point style the anti-alias state left by the previous
                            // layer stays in effect.
                            m_rd.EnableAntiAlias(highLowSeries.m_pointStyleLow.m_bAntialiasing);
                        }

                        // The same whole-chart-minus-clip-areas mask is built once and covers both
                        // point sets.
                        if (ddClipArea != null)
                        {
                            m_rd.ClearStencil(this.m_colorStencilClear, 0);
                            m_rd.DrawDataAsStencil(m_ddFillChartStencil);
                            m_rd.ClearDataFromStencil(ddClipArea);
                        }

                        if (ddLow != null)
                        {
                            highLowSeries.m_ddPointsListLow0[iPage].AddDrawData(ddLow);
                            m_rd.DrawWithDrawData(ddLow);
                        }

                        // High points take their anti-alias from the high point style, or from the
                        // general point style when there is none.
                        if (highLowSeries.m_pointStyleHigh != null)
                        {
                            m_rd.EnableAntiAlias(highLowSeries.m_pointStyleHigh.m_bAntialiasing);
                        }
                        else if (highLowSeries.m_pointStyle != null)
                        {
                            m_rd.EnableAntiAlias(highLowSeries.m_pointStyle.m_bAntialiasing);
                        }

                        if (ddHigh != null)
                        {
                            // The combined high points are added back to their page entry before
                            // drawing.
                            highLowSeries.mtzyu[iPage].AddDrawData(ddHigh);
                            m_rd.DrawWithDrawData(ddHigh);
                        }

                        if (ddClipArea != null)
                        {
                            // This disables the stencil mask used for both point sets.
                            m_rd.DisableStencil();
                        }
                    }
                    // The clip-area draw data is released after every page 0 layer that used it
                    // has been drawn.
                    DrawData.Dispose(ddClipArea);
                }
                else
                {//SweepPage = 1
                    //Follows the series' anti alias setting.
                    DrawData ddClipArea = null;
                    // Page 1 builds its clip areas the same way as page 0; muanm is cleared when
                    // the series has none.
                    if (highLowSeries.m_aClipAreas != null)
                    {
                        //Make clip areas draw data...
                        ddClipArea = this.MakeClipAreasDrawData(highLowSeries, a_min, a_max, fTop, fHeight);
                    }
                    else
                    {
                        highLowSeries.muanm = null;
                    }

                    //Fill area.
                    DrawData dd = null;

                    // Page 1 works on single lists (mtzyl for the fill, mtzyn for the reversed
                    // fill), not per-page entries, and always combines without shifting.
                    dd = m_rd.CombineDrawData(highLowSeries.mtzyl, false, true);
                    if (dd != null)
                    {
                        highLowSeries.mtzyl.Add(dd);
                        m_rd.EnableAntiAlias(bFillAntialias);
                        // Unlike page 0, page 1 always fills through the stencil, with the clip
                        // areas erased when present.
                        m_rd.ClearStencil(this.m_colorStencilClear, 0);
                        m_rd.DrawDataAsStencil(dd);
                        if (ddClipArea != null)
                        {
                            m_rd.ClearDataFromStencil(ddClipArea);
                        }
                        this.FillHighLowSeries(highLowSeries, false);
                    }

                    // The reversed fill goes through the same stencil sequence with true passed to
                    // FillHighLowSeries.
                    dd = m_rd.CombineDrawData(highLowSeries.mtzyn, false, true);
                    if (dd != null)
                    {
                        highLowSeries.mtzyn.Add(dd);
                        m_rd.EnableAntiAlias(bFillAntialias);
                        m_rd.ClearStencil(this.m_colorStencilClear, 0);
                        m_rd.DrawDataAsStencil(dd);
                        if (ddClipArea != null)
                        {
                            m_rd.ClearDataFromStencil(ddClipArea);
                        }
                        this.FillHighLowSeries(highLowSeries, true);
                    }

                    // End palette use.
                    if (highLowSeries.m_bUsePalette && highLowSeries.m_palette != null)
                    {
                        // This ends the palette pass for page 1 after both fills, so lines and
                        // points are drawn without it.
                        int pSteps = highLowSeries.m_palette.m_listSteps != null ? highLowSeries.m_palette.m_listSteps.Count : 0;
                        if (pSteps > 0)
                        {
                            m_rd.CurrentEffectEndPass();
                            m_rd.CurrentEffectEnd();
                        }
                    }

                    // The stencil is disabled unconditionally, even when neither fill list
                    // produced data.
                    m_rd.DisableStencil();

                    //Lines.
                    if (highLowSeries.m_bLineVisible && highLowSeries.mtzyj.Count > 0 || highLowSeries.m_bLineVisibleLow && highLowSeries.mtzyh.Count > 0)
                    {
                        // Both lines are combined whenever either visibility test passes, so the
                        // low list (mtzyh) is drawn even when only the high line is visible, and a
                        // null result is simply skipped.
                        dd = m_rd.CombineDrawData(highLowSeries.mtzyh, false, true);
                        if (ddClipArea != null)
                        {
                            m_rd.ClearStencil(this.m_colorStencilClear, 0);
                            m_rd.DrawDataAsStencil(m_ddFillChartStencil);
                            m_rd.ClearDataFromStencil(ddClipArea);
                        }
                        if (dd != null)
                        {
                            highLowSeries.mtzyh.Add(dd);
                            // The low line is drawn before the high line (mtzyj), each with its
                            // own anti-alias flag.
                            m_rd.EnableAntiAlias(bLineAntialiasLow);
                            m_rd.DrawWithDrawData(dd); //Draw low-line.
                        }

                        dd = m_rd.CombineDrawData(highLowSeries.mtzyj, false, true);
                        if (dd != null)
                        {
                            highLowSeries.mtzyj.Add(dd);
                            m_rd.EnableAntiAlias(bLineAntialiasHigh);
                            m_rd.DrawWithDrawData(dd); //Draw high-line. 
                        }

                        if (ddClipArea != null)
                        {
                            m_rd.DisableStencil();
                        }
                    }

                    //Points.
                    if (highLowSeries.m_bPointsVisibleLow || highLowSeries.m_bPointsVisibleHigh)
                    {
                        // The mask is built before either point list is combined.
                        if (ddClipArea != null)
                        {
                            m_rd.ClearStencil(this.m_colorStencilClear, 0);
                            m_rd.DrawDataAsStencil(m_ddFillChartStencil);
                            m_rd.ClearDataFromStencil(ddClipArea);
                        }

                        // Low points use mtzyt and high points mtzyv; the combined result is added
                        // back to each list before drawing.
                        dd = m_rd.CombineDrawData(highLowSeries.mtzyt, false, true);
                        if (dd != null)
                        {
                            highLowSeries.mtzyt.Add(dd);
                            if (highLowSeries.m_pointStyleLow != null)
                                m_rd.EnableAntiAlias(highLowSeries.m_pointStyleLow.m_bAntialiasing);
                            m_rd.DrawWithDrawData(dd);
                        }
                        dd = m_rd.CombineDrawData(highLowSeries.mtzyv, false, true);
                        if (dd != null)
                        {
                            highLowSeries.mtzyv.Add(dd);
                            // This uses the same anti-alias fallback as page 0: the high point
                            // style first, then the general point style.
                            if (highLowSeries.m_pointStyleHigh != null)
                                m_rd.EnableAntiAlias(highLowSeries.m_pointStyleHigh.m_bAntialiasing);
                            else if (highLowSeries.m_pointStyle != null)
                                m_rd.EnableAntiAlias(highLowSeries.m_pointStyle.m_bAntialiasing);
                            m_rd.DrawWithDrawData(dd);
                        }

                        if (ddClipArea != null)
                        {
                            m_rd.DisableStencil();
                        }
                    }
                    // The page 1 clip-area draw data is released after the points.
                    DrawData.Dispose(ddClipArea);
                }

                //Event markers.
                this.RenderSeriesEventMarkers(a_min, a_max, highLowSeries, a_dataIndex, a_renderBarIndex);

            }//End-of-foreach HighLowSeriesBase...
            // Anti-alias is restored to its value on entry, and the clip is reset to the whole
            // sweep page. Both are skipped by the early return above.
            m_rd.EnableAntiAlias(bPrevAntiAlias);
            // The clip goes back to the whole page rectangle chosen at entry.
            m_rd.SetClipRect(rectClipSweepPage);
        } // private void DrawHighLowSeriesList(IList<HighLowSeriesBase> a_seriesList, int a_dataIndex, AxisX xAxis, double a_min, double a_max, bool a_bDrawToOffscreenBuffer, int a_renderBarIndex)
    }
}

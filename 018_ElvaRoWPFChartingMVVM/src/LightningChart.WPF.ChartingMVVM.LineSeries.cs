/*
 * Renders the point-line series attached to one X axis of the XY view. They go either straight
 * into the current render target or, when enhanced anti-aliasing applies, into an off-screen
 * texture that is then drawn back through a blur effect. RenderLineSeriesOfAxisX filters the
 * axis's series and chooses the path, while RenderPointLineSeries does the per-series clipping,
 * stencil masking and drawing of lines, points and event markers. When a series uses a value-range
 * palette, one multi-color line effect is loaded for the whole list, and
 * SetPaletteShaderParameters with SetPaletteStepParameters fill its values in Y-axis pixel
 * coordinates before that series is drawn. Anti-aliasing, clip rectangle and the current effect
 * are device state shared by these calls, so each series sets them again and the saved clip
 * rectangle is put back after the overlay pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Collections;
using SharpDX.Mathematics.Interop;

using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.Titles;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Views.ViewPolar;
using ElvaRo.WPF.ChartingMVVM.Views;
using ElvaRo.WPF.ChartingMVVM.Views.ViewSmith;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;

namespace ElvaRo.WPF.ChartingMVVM
{
    /// <summary>
    /// Interaction logic for LightningChart.xaml
    /// </summary>
    public sealed partial class LightningChart : System.Windows.Controls.ContentControl, IWeakEventListener
    {
        #region Privates

        /// <summary>
        /// Does nothing when there is no render device, when graphIndex is outside 0..1, or when no
        /// series of the axis qualifies.
        /// </summary>
        private void RenderLineSeriesOfAxisX(AxisX axisX, double destWidth, double destHeight, int graphIndex, int highlightParam)
        {
            if (m_rd == null) { return; }
            // Only graph indexes 0 and 1 exist; each one selects a different graph rectangle on
            // the axis (mudcp or mudcq) further down.
            if ((graphIndex < 0) || (graphIndex > 1)) { return; }

            IList<PointLineSeriesBase> series = m_viewXY.GetLineSeriesOfAxisX(axisX);
            if (series.Count < 1) { return; }

            List<PointLineSeriesBase> validseries = new List<PointLineSeriesBase>();
            foreach (PointLineSeriesBase s in series)
            {
                // A series is kept if it is visible and needs neighbour cleaning, or whenever it
                // has a visible event marker even if hidden, because && binds tighter than ||.
                if (s.m_bVisible && s.IsNeighbourCleaningNeeded() || HasVisibleSeriesEventMarker(s))
                {
                    validseries.Add(s);
                }

                // Owner assignment runs for every series of the axis, not only for the kept ones.
                s?.SetSubNodeOwners(m_viewXY);
            }

            if (validseries.Count < 1) { return; }

            #region Draw to bitmap
            // Series are drawn straight to the target unless enhanced anti-aliasing is On, or is
            // IfNotSupportedByHardware while the device has no anti-aliasing. In those two cases
            // they go through the off-screen blur overlay below.
            if (!((m_renderOptions.m_renderOptionsViewXY.m_enhancedAA == EnhancedAntiAliasing.On) ||
                 (m_renderOptions.m_renderOptionsViewXY.m_enhancedAA == EnhancedAntiAliasing.IfNotSupportedByHardware && (!m_rd.IsAntiAliasSupported()))))
            {
                RenderPointLineSeries(validseries, graphIndex, axisX, destWidth, destHeight, false, highlightParam);
            }
            else
            {
                //Draw as overlay
                var theirSampleWidth = m_iClientSizeW;
                var theirSampleHeight = m_iClientSizeH;
                // The current render target is saved here so it can be put back after drawing into
                // the off-screen texture.
                int destSamplext = m_rd.GetRenderTarget();
                //Don't try to release textures if they are retained
                if (0 <= m_renderTargetTextureEnhancedAA && (!m_rd.TextureSizeMatch(m_renderTargetTextureEnhancedAA, theirSampleWidth, theirSampleHeight)))
                {
                    ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(this, ref m_renderTargetTextureEnhancedAA);
                }
                if (m_renderTargetTextureEnhancedAA < 0)
                {
                    m_renderTargetTextureEnhancedAA = m_rd.CreateRenderTargetTexture(theirSampleWidth, theirSampleHeight);
                }
                // From here on, series drawing goes into the overlay texture instead of the saved
                // target.
                m_rd.SetRenderTarget(0, ref m_renderTargetTextureEnhancedAA, false);
                if (m_viewXY.m_fillGraph != null)
                {
                    // The clear color keeps the fill graph's RGB with alpha 0, so areas without
                    // series stay fully transparent when the texture is blended back. Without a
                    // fill graph, opaque white is used.
                    ColorRD color = ColorRD.FromArgb(0, m_viewXY.m_fillGraph.m_color);
                    m_rd.Clear(color, 0, 0);
                }
                else
                {
                    m_rd.Clear(ColorRD.White, 0, 0);                                   // clear targeted frame texture
                }

                // First pass: the series are rendered into the texture, with targetTexture given
                // explicitly as -1.
                RenderPointLineSeries(validseries, graphIndex, axisX, destWidth, destHeight, false, highlightParam, -1);        // render series and depth information on target cached texture 
                RectangleRD rectForClip = m_rd.GetClipRect();
                // Clipping is narrowed to the graph rectangle for graphIndex, so the blurred
                // texture only lands inside the graph area.
                if (graphIndex == 1) { m_rd.SetClipRect(axisX.mudcq); }
                else { m_rd.SetClipRect(axisX.mudcp); }
                m_rd.CurrentEffectSet(m_rd.LoadEffect(EffectFlags.BlurEffect, null));         // add blur effect
                // If angge reports false after the blur effect is added, the series are drawn
                // straight to the restored target instead of the overlay.
                if (!m_rd.CurrentEffectLoaded())
                {
                    // The fallback draws the series a second time, unblurred, and restores the
                    // caller's clip rectangle. Because it returns early, it also repeats the final
                    // anti-alias switch-off itself.
                    m_rd.SetRenderTarget(0, ref destSamplext, true);
                    m_rd.SetClipRect(rectForClip);
                    RenderPointLineSeries(validseries, graphIndex, axisX, destWidth, destHeight, false, highlightParam, -1);
                    m_rd.EnableAntiAlias(false);
                    return;
                }
                m_rd.SetRenderTarget(0, ref destSamplext, true);                                          // blur effect introduction on series image
                // Once the target is restored, only the local handle is reset to -1; the overlay
                // texture handle stays in the field for reuse on the next frame.
                destSamplext = -1;
                // Render sample image to final buffer
                m_rd.CurrentEffectSetTechnique(global::tastd.anfys(77545));
                m_rd.CurrentEffectBegin();
                // Set texel size for blurring
                m_rd.CurrentEffectSetValue(global::tastd.anfys(77340), 1.0f / (theirSampleWidth - 1));
                m_rd.CurrentEffectSetValue(global::tastd.anfys(77319), 1.0f / (theirSampleHeight - 1));
                m_rd.CurrentEffectCommitChanges();
                // Select source sample texture
                m_rd.CurrentEffectBeginPass(0);
                // When m_iRenderEngine equals 9, the texture is drawn one pixel smaller in each
                // direction than the client size; any other engine draws it at full client size.
                if (m_iRenderEngine == 9) { m_rd.DrawTexture(m_renderTargetTextureEnhancedAA, 0, 0, (int)(theirSampleWidth - 1), (int)(theirSampleHeight - 1)); }
                else { m_rd.DrawTexture(m_renderTargetTextureEnhancedAA, 0, 0, (int)theirSampleWidth, (int)theirSampleHeight); }
                m_rd.CurrentEffectEndPass();
                m_rd.CurrentEffectEnd();
                // Restores the clip rectangle saved before the overlay pass, so later drawing is
                // no longer limited to the graph rectangle.
                m_rd.SetClipRect(rectForClip);
            }
            #endregion Draw to bitmap

            // Anti-aliasing is switched off after the series, so whatever is drawn next starts
            // with it disabled.
            m_rd.EnableAntiAlias(false);
        }


        /// <summary>
        /// Writes one coordinate parameter and one color parameter per palette step into the effect
        /// currently set on the device, then the step count; the effect must already be set before
        /// this call.
        /// </summary>
        private void SetPaletteStepParameters(AxisY yAxis, ValueRangePalette palette, bool halfAlpha)
        {

            // The step cache rblhf is rebuilt through rblhk whenever its count differs from
            // m_listSteps, with a null step list counted as 0.
            if (palette.rblhf.Count != (palette.m_listSteps?.Count ?? 0))
                palette.rblhk();

            int count = palette.rblhf.Count;


            for (int i = 0; i < count; i++)
            {
                string istr = i.ToString();
                // Each step's maximum value is converted to a Y-axis pixel coordinate, so the
                // shader compares screen positions rather than data values.
                float value = yAxis.ValueToCoordNonDPI(palette.rblhf[i].m_dMaxValue);
                // Parameter names are built by putting the step index between two fixed strings,
                // giving one distinct name for each index 0..count-1.
                string param = global::tastd.anfys(77322) + istr + global::tastd.anfys(77358);

                m_rd.CurrentEffectSetValue(param, value);

                var color = palette.rblhf[i].m_color;
                // Halving uses integer division, so an alpha of 255 becomes 127 and an alpha of 1
                // becomes 0.
                if (halfAlpha)
                    color = ColorRD.FromArgb(color.A / 2, color.R, color.G, color.B);

                m_rd.CurrentEffectSetValue(global::tastd.anfys(77352) + istr + global::tastd.anfys(77358), ElvaRo.RenderingDefinitions.InternalExtensions.Extensions.ToRawColor4(color));
            }     // color for step[i]
            // The count written here equals the number of steps written above, so the shader reads
            // exactly those entries.
            m_rd.CurrentEffectSetValue(global::tastd.anfys(77403), count); // stepcount

        }



        /// <summary>
        /// Builds draw data for each list entry in order, passing the same segment, size, offset
        /// and graph index to each; an empty list returns at once.
        /// </summary>
        private void ProcessLineSeriesList(List<PointLineSeriesBase> seriesList, int graphIndex, double offset, int segmentIndex,
                                            double destWidth, double destHeight, bool renderToCache)
        {
            int count = seriesList.Count;
            if (count == 0) return;
            for (int i = 0; i < count; i++)
            {
                BuildLineSeriesDrawData(seriesList[i], segmentIndex, destWidth, destHeight, offset, graphIndex, renderToCache);

            }

        }

        /// <summary>
        /// Same loop as for line series, building high-low draw data for each entry.
        /// </summary>
        private void ProcessHighLowSeriesList(IList<HighLowSeriesBase> seriesList, int graphIndex, double offset,
            int segmentIndex, double destWidth, double destHeight)
        {
            int count = seriesList.Count;
            if (count == 0) return;
            for (int i = 0; i < count; i++)
            {
                BuildHighLowSeriesDrawData(seriesList[i], segmentIndex, destWidth, destHeight, offset, graphIndex);

            }

        }


        /// <summary>
        /// Same loop again for stock series; here axisX is also passed to each build call.
        /// </summary>
        private void ProcessStockSeriesList(IList<StockSeries> seriesList, int graphIndex, double offset, int segmentIndex,
                           AxisX axisX, double destWidth, double destHeight)
        {
            int count = seriesList.Count;
            if (count == 0) return;
            for (int i = 0; i < count; i++)
            {
                BuildStockSeriesDrawData(seriesList[i], segmentIndex, axisX, destWidth, destHeight, offset, graphIndex);
            }
        }

        /// <summary>
        /// Draw the entire data view to the virtual viewport (represented by the passed parameters) defined axis.
        /// </summary>
        /// <param name="axisX"> horizontal axis to which series belong. </param>
        /// <param name="graphIndex"> current graph index :0 for target over background :1 for interference </param>
        /// <param name="destWidth"> the width of the view to draw this data </param>
        /// <param name="destHeight"> the height of the view to draw this data </param>
        /// <param name="renderToCache"> flag whether to render to cache</param>
        /// <returns> void </returns>
        private void RenderPointLineSeries(List<PointLineSeriesBase> seriesList, int graphIndex, AxisX axisX, double destWidth, double destHeight, bool renderToCache,
            int highlightParam, int targetTexture = -1)
        {
            // graphIndex 0 uses axisX.mudcp and any other value uses mudcq; this rectangle is the
            // starting clip for every series.
            RectangleRD graphRect;
            if (graphIndex == 0)
            {
                graphRect = axisX.mudcp;
            }
            else
            {
                graphRect = axisX.mudcq;
            }

            int pnMax = 0;
            bool bPaletteExist = false;

            // First pass over all series: stale palette step caches are rebuilt and the largest
            // step count is found, because one multi-color effect sized for pnMax steps serves
            // every palette series in the list.
            foreach (var series in seriesList)
            {
                int count = series.m_palette.m_listSteps?.Count ?? 0;
                if (series.m_palette.rblhf == null || count != series.m_palette.rblhf.Count)
                {
                    series.m_palette.rblhk();
                }
                if (pnMax < series.m_palette.rblhf.Count)
                    pnMax = series.m_palette.rblhf.Count;
                // The flag is OR-ed across series, so one series that uses its palette with at
                // least one step is enough to load the effect.
                bPaletteExist |= series.m_bUsePalette && series.m_palette != null && count > 0;
            }

            if (bPaletteExist)
            {
                m_rd.CurrentEffectSet(m_rd.LoadEffect(EffectFlags.MultiColorLineEffect, new int[1] { pnMax }));
                // If the effect cannot be loaded, the method returns before drawing any series of
                // the list.
                if (!m_rd.CurrentEffectLoaded())
                    return;
                m_rd.CurrentEffectSetTechnique(global::tastd.anfys(77435));
            }

            YAxesLayout yAxesLayout = YAxesLayout.Layered;
            if (m_viewXY.m_axisLayout != null)
                yAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;

            // Anti-aliasing is set to the opposite of what the device reports as active; each
            // drawn series then sets it again from its own line style.
            m_rd.EnableAntiAlias(!m_rd.AntiAliasActive());

            foreach (var series in seriesList)
            {
                // Hidden series are still processed when rendering to cache.
                if (series.m_bVisible || renderToCache)
                {
                    if ((series.m_iAssignXAxisIndex >= 0) && (series.m_iAssignYAxisIndex >= 0))
                    {
                        if (!series.muant(m_viewXY)) { series.SetSubNodeOwners(m_viewXY); }
                        // A series whose axis indexes fail the view's checks aborts the whole
                        // render with a ChartException rather than being skipped.
                        if (!m_viewXY.CheckAndUpdateSeriesXAxis(series))
                        {
                            throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, global::tastd.anfys(77418));
                        }
                        if (!m_viewXY.CheckAndUpdateSeriesYAxis(series))
                        {
                            throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, global::tastd.anfys(77780));
                        }

                        AxisY yAxis = series.m_axisY;

                        // When the series holds no Y axis object, the view's axis list is indexed
                        // by m_iAssignYAxisIndex. An index at or past the list length, or a null
                        // list counted as 0, skips the series.
                        if (yAxis == null)
                        {
                            var axisCount = m_viewXY.m_listYAxes?.Count ?? 0;
                            if (series.m_iAssignYAxisIndex >= axisCount) { continue; }
                            yAxis = m_viewXY.m_listYAxes[series.m_iAssignYAxisIndex];
                        }

                        if (series.m_axisX != null && !series.m_bCancelRendering)
                        {
                            // bPaletteExist is recomputed here, so from this point on it means
                            // this series uses its palette, not that any series does.
                            bPaletteExist = series.m_bUsePalette && series.m_palette != null && (series.m_palette.m_listSteps?.Count ?? 0) > 0;
                            if (bPaletteExist)
                            {
                                // Shader parameters are filled for this series' own Y axis before
                                // the effect begins, since the step coordinates depend on that
                                // axis.
                                SetPaletteShaderParameters(yAxis, series.m_palette);
                                m_rd.CurrentEffectBegin();
                            }
                            // Set high quality anti-aliasing on/off
                            m_rd.EnableAntiAlias(series.m_lineStyle.m_enumAntiAliasing == LineAntialias.Normal);

                            // Set clipping area
                            RectangleRD clipRectYLimited = graphRect;

                            // y and height describe this Y axis's graph segment; they feed both
                            // the stack clip below and the clip-area draw data.
                            yAxis.GetGraphSegmentTopAndHeight(out float y, out float height);

                            if (series.m_bLimitYToStackSegment)
                            {
                                // Limiting to the stack segment changes the clip only in Stacked
                                // or Segmented layout; in Layered layout the graph rectangle is
                                // kept.
                                if (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented)
                                {

                                    RectangleRD rdClinpRect = new RectangleRD();

                                    // Without the border rendered behind series, the clip spans
                                    // the inner round graph rectangle horizontally. Otherwise it
                                    // takes the X range of the page-0 visible range entry at
                                    // axisX.mudcr. In both cases the vertical range is the axis
                                    // segment.
                                    if (m_viewXY.Border.m_RenderBehindSeries == false)
                                    {
                                        rdClinpRect = new RectangleRD(m_viewXY.m_drawRoundGraphRectInside.Left, y,
                                        m_viewXY.m_drawRoundGraphRectInside.Width, height);
                                    }
                                    else //StackSegmentBorder is involved
                                    {
                                        global::tasqq stackSegment = axisX.m_drawingSettings.ListVisibleRangePage0[axisX.mudcr];
                                        rdClinpRect = new RectangleRD(stackSegment.DrawRectangle.X, y,
                                                                stackSegment.DrawRectangle.Width, height);
                                    }

                                    // Intersecting with the current clip keeps the result inside
                                    // graphRect.
                                    rdClinpRect.Intersect(clipRectYLimited);
                                    clipRectYLimited = rdClinpRect;
                                }
                            }

                            if (graphIndex == 0)
                            {
                                int count = axisX.m_drawingSettings.ListVisibleRangePage0.Count;

                                // For graph 0 the clip is narrowed further to the stack segment at
                                // axisX.mudcr; an index outside the list leaves the clip
                                // unchanged.
                                if (axisX.mudcr >= 0 && axisX.mudcr < count)
                                {
                                    global::tasqq stackSegment =
                                        axisX.m_drawingSettings.ListVisibleRangePage0[axisX.mudcr];
                                    RectangleRD rdClipRect = stackSegment.DrawRectangle;

                                    if (series.m_bContinuousOverScaleBreak)
                                    {
                                        //Find out which axis segment this stack segment is in
                                        if (stackSegment.ScaleBreakIndex >= 0)
                                        {
                                            // The segment is widened by the scale break's gap so
                                            // the line can run across the break. A segment at
                                            // X=100 and width 200 with a gap of 10 becomes width
                                            // 210; on a reversed axis it also moves to X=90, so
                                            // the extra width lies on the left.
                                            float gap = (float)(axisX.muddg[stackSegment.ScaleBreakIndex].m_dGap);
                                            rdClipRect.Width += gap;
                                            if (axisX.m_bReversed)
                                            {
                                                rdClipRect.X -= gap;
                                            }
                                        }

                                    }

                                    rdClipRect.Intersect(clipRectYLimited);
                                    clipRectYLimited = rdClipRect;

                                }
                            }

                            // A zero or negative width means the clip regions do not overlap. The
                            // palette effect begun above is ended before skipping, so every Begin
                            // keeps its End.
                            if (clipRectYLimited.Width <= 0)
                            {
                                if (bPaletteExist)
                                    m_rd.CurrentEffectEnd();
                                continue; //There is not enough space to draw this series
                            }


                            m_rd.SetClipRect(clipRectYLimited);

                            // Render series component
                            if (series.m_aClipAreas != null)
                            {
                                // The stencil is filled from the chart fill stencil and the
                                // clip-area shapes are then cleared from it, which masks drawing
                                // inside those areas. The temporary draw data is disposed at once,
                                // and the stencil stays active until it is disabled after this
                                // series' event markers.
                                m_rd.ClearStencil(m_colorStencilClear, 0);
                                m_rd.DrawDataAsStencil(m_ddFillChartStencil);
                                global::ElvaRo.RenderingEngine.DrawData im = MakeClipAreasDrawData(series, destWidth, destHeight, y, height);
                                m_rd.ClearDataFromStencil(im);
                                global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref im);
                            }
                            else
                            {
                                // Without clip areas, the series' muanm is set to null.
                                series.muanm = null;
                            }

                            // Render series component
                            bool drawErrorBars = false;
                            // Error bars apply only to PointLineSeries and
                            // FreeformPointLineSeries, and only when X or Y errors are shown.
                            if (series is PointLineSeries)
                            {
                                PointLineSeries plSeries = series as PointLineSeries;
                                drawErrorBars = plSeries.m_errorBarSettings.m_bShowXError ||
                                                    plSeries.m_errorBarSettings.m_bShowYError;
                            }
                            else if (series is FreeformPointLineSeries)
                            {
                                FreeformPointLineSeries plSeries = series as FreeformPointLineSeries;
                                drawErrorBars = plSeries.m_errorBarSettings.m_bShowXError ||
                                                    plSeries.m_errorBarSettings.m_bShowYError;
                            }
                            // The palette pass opens before error bars and lines and closes right
                            // after the lines, so the points below are drawn without the palette
                            // effect.
                            if (bPaletteExist)
                                m_rd.CurrentEffectBeginPass(0);
                            if (drawErrorBars)
                            {
                                ShiftErrorBars(series, graphIndex, 0.0f, false);
                            }

                            m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.AlphaBlendEnable, true);
                            m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.AntialiasedLineEnable, series.m_lineStyle.m_enumAntiAliasing == LineAntialias.Normal);

                            // dataIndex selects the active page for the page-0 draw data lists;
                            // graph-1 lists are not paged and always use element 0.
                            int dataIndex = series.GetActivePageIndex();
                            if (series.m_bVisible | renderToCache)
                            {
                                if (series.m_bLineVisible)
                                {
                                    if (graphIndex == 0)
                                    {
                                        // In scrolling mode the page's first draw data is drawn
                                        // directly. Other modes draw through the series' page-0
                                        // vertex buffer with that draw data and stride when a
                                        // buffer exists, and fall back to the draw data alone
                                        // otherwise.
                                        if (axisX.m_enumScrollMode == XAxisScrollMode.Scrolling)
                                        {
                                            if (series.m_ddLineList0[dataIndex].ListDrawData.Count > 0)
                                                m_rd.DrawWithDrawData(series.m_ddLineList0[dataIndex].ListDrawData[0]);
                                        }
                                        else
                                        {
                                            global::ElvaRo.RenderingEngine.DrawData caLineIndex = null;
                                            if (series.m_ddLineList0[dataIndex].ListDrawData.Count > 0)
                                              caLineIndex  = series.m_ddLineList0[dataIndex].ListDrawData[0];
                                            if (caLineIndex != null)
                                            {
                                                if (series.m_vbPage0 != null)
                                                {
                                                    m_rd.DrawWithVertexBufferData(series.m_vbPage0, caLineIndex, series.m_iVertexStrideSize);
                                                } else
                                                    m_rd.DrawWithDrawData(caLineIndex);
                                            }
                                                
                                        }
                                    }
                                    else
                                    {
                                        if (series.m_ddLineList1.Count > 0)
                                            m_rd.DrawWithDrawData(series.m_ddLineList1[0]);
                                    }
                                }
                            }
                            if (bPaletteExist)
                            {
                                m_rd.CurrentEffectEndPass();
                                m_rd.CurrentEffectEnd();
                            }
                            if (series.m_bVisible | renderToCache)
                            {
                                if (series.m_bPointsVisible)
                                {
                                    // A non-negative m_texturePointsPixels means the points are
                                    // held in one texture covering the graph area and drawn in a
                                    // single call. Otherwise points are drawn from draw data with
                                    // their own anti-alias setting.
                                    if (0 <= series.m_texturePointsPixels)
                                    {
                                        RectangleRD rdYAxe;
                                        if (graphIndex == 0)
                                        {
                                            // The texture rectangle is the graph rectangle for
                                            // graphIndex intersected with the inner round graph
                                            // rectangle; its top-left corner is stored on the
                                            // series.
                                            rdYAxe = RectangleRD.Intersect(axisX.mudcp, m_viewXY.m_drawRoundGraphRectInside);
                                        }
                                        else
                                        {
                                            rdYAxe = RectangleRD.Intersect(axisX.mudcq, m_viewXY.m_drawRoundGraphRectInside);
                                        }

                                        series.m_pointTextureTopLeft = new PointFloat(rdYAxe.X, rdYAxe.Y);

                                        // m_bContainsBitmaps is overwritten for each series drawn
                                        // through a points texture, so it reflects the last such
                                        // series.
                                        m_bContainsBitmaps = !m_rd.IsTextureDisposed(series.m_texturePointsPixels);
                                        // When m_iRenderEngine equals 9 the texture is drawn at
                                        // the exact rectangle size; any other engine draws it one
                                        // pixel wider and taller.
                                        if (m_iRenderEngine == 9) { m_rd.DrawTexture(series.m_texturePointsPixels, (int)rdYAxe.Left, (int)rdYAxe.Top, (int)rdYAxe.Width, (int)rdYAxe.Height); }
                                        else { m_rd.DrawTexture(series.m_texturePointsPixels, (int)rdYAxe.Left, (int)rdYAxe.Top, (int)rdYAxe.Width + 1, (int)rdYAxe.Height + 1); }
                                    }
                                    else
                                    {
                                        // Set point antialias on/off
                                        m_rd.EnableAntiAlias(series.m_pointStyle.m_bAntialiasing);

                                        // Render points
                                        if (graphIndex == 0)
                                        {
                                            if (series.m_ddPointsList0[dataIndex].ListDrawData.Count > 0)
                                                m_rd.DrawWithDrawData(series.m_ddPointsList0[dataIndex].ListDrawData[0]);
                                        }
                                        else
                                        {
                                            if (series.m_ddPointsList1.Count > 0)
                                                m_rd.DrawWithDrawData(series.m_ddPointsList1[0]);
                                        }
                                    }
                                }
                            }

                            // Render highlight
                            RenderSeriesEventMarkers(destWidth, destHeight, series, graphIndex, highlightParam);
                            // The stencil is disabled only after the event markers, so the markers
                            // are masked by the clip areas as well.
                            if (series.m_aClipAreas != null)
                            {
                                m_rd.DisableStencil();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps Y-axis scale type, axis reversal and palette type onto a PaletteAxisScale.
        /// Gradients use Linear values on a linear axis and Log values on any other scale type,
        /// while non-gradient palettes use Steps values for every scale type. A reversed axis picks
        /// the Descending variant, so a reversed non-linear axis with a gradient palette gives
        /// LogDescending.
        /// </summary>
        private void SetPaletteShaderParameters(AxisY yAxis, ValueRangePalette palette)
        {
            PaletteAxisScale scale = PaletteAxisScale.LinearAscending;
            if (yAxis.m_scaleType == ScaleType.Linear)
            {
                if (palette.m_type == PaletteType.Gradient)
                {
                    scale = yAxis.m_bReversed ? PaletteAxisScale.LinearDescending : PaletteAxisScale.LinearAscending;
                }
                else
                {
                    scale = yAxis.m_bReversed ? PaletteAxisScale.StepsDescending : PaletteAxisScale.StepsAscending;
                }
            }
            else
            {
                if (palette.m_type == PaletteType.Gradient)
                {
                    scale = yAxis.m_bReversed ? PaletteAxisScale.LogDescending : PaletteAxisScale.LogAscending;
                }
                else
                {
                    scale = yAxis.m_bReversed ? PaletteAxisScale.StepsDescending : PaletteAxisScale.StepsAscending;
                }
            }



            // With no steps, the method returns before writing any value or committing changes.
            if (palette.rblhf.Count < 1)
                return;

            SetPaletteStepParameters(yAxis, palette, false);
            m_rd.CurrentEffectSetValue(global::tastd.anfys(77590), (int)scale);                                 // transformationType
            // Start and end are pixel coordinates too: start comes from the palette minimum and
            // end from the last step's maximum, so the mapped range runs from the minimum up to
            // the top step.
            m_rd.CurrentEffectSetValue(global::tastd.anfys(77594), yAxis.ValueToCoordNonDPI(palette.m_dMinValue));  // startvalue
            m_rd.CurrentEffectSetValue(global::tastd.anfys(77616), yAxis.ValueToCoordNonDPI(palette.rblhf[palette.rblhf.Count - 1].m_dMaxValue));  // endvalue
            // Committing pushes all values, including the step parameters, to the effect before
            // the caller begins it.
            m_rd.CurrentEffectCommitChanges();

        }

        #endregion Privates
    }
}

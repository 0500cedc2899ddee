/*
 * Rebuilds or shifts the cached draw data of a high-low series for one X segment, and prepares
 * persistent rendering layers as render targets. UpdateHighLowSeriesDrawData first resolves the
 * series' axes and raises the before-rendering event. It then either regenerates area stencil,
 * line and point draw data from freshly sampled data, or, when nothing changed but the X axis
 * scrolls, only accumulates a pixel shift. Its last step writes the shift state onto the series
 * for the drawing stage. rbjxq saves and clears the clip rectangle, then hands the layer to rbjxr
 * or rbjxs by its runtime type; each binds the layer's texture as render target 0 and handles
 * pending clears or texture copies. The nested classes hold the per-point colour arrays and blend
 * colour used by the highlight blends, sequentially or through Parallel.For.
 */
namespace ElvaRo.WPF.Charting
{
    using ElvaRo.RenderingDefinitions;
    using ElvaRo.WPF.Charting.Axes;
    using ElvaRo.WPF.Charting.SeriesXY;
    using ElvaRo.WPF.Charting.Views.ViewXY;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using ElvaRo.RenderingEngine;

    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// segmentIndex 0 stores results in the per-segment containers picked by rbnlp, and any
        /// other index appends to plain lists. The method returns without touching draw data when
        /// the Y axis index is negative, when an axis is still missing, or when a handler cancels
        /// rendering. It throws ChartException when either axis assignment fails.
        /// m_stat.VisibleXMin, rbnks, rbnkt and rbnku are written only when control reaches the
        /// end.
        /// </summary>
        private void UpdateHighLowSeriesDrawData(HighLowSeriesBase series, int segmentIndex, double xMin, double xMax, double resolution, int reserved)
        {
            // A series that cannot highlight in m_viewXY is given m_viewXY as its new parent
            // before the axis assignments below run against that view.
            if (!series.CanHighlight(m_viewXY))
            {
                series.SetNewParent(m_viewXY);
            }
            // The X assignment is checked before the Y assignment, and either failure ends the
            // call with an InvalidAxisIndexForSeries exception.
            if (!m_viewXY.AssignSeriesXAxis(series))
            {
                throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, global::tawgm.rbqwg(80083), false);
            }
            if (!m_viewXY.AssignSeriesYAxis(series))
            {
                throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, global::tawgm.rbqwg(80024), false);
            }
            // yAxisIndex is -1 when the view has no Y axis list or the series' Y axis is not in
            // it.
            int yAxisIndex = (m_viewXY.m_listYAxes != null) ? m_viewXY.m_listYAxes.IndexOf(series.m_axisY) : -1;
            // Layered is the default when no axis layout object exists. Layered forces the index
            // to 0, so only the other layouts can reach the negative-index return. Example:
            // Layered layout with a Y axis missing from the list gives 0, and the call continues.
            YAxesLayout yAxesLayout = YAxesLayout.Layered;
            if (m_viewXY.m_axisLayout != null)
            {
                yAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
            }
            if (yAxesLayout == YAxesLayout.Layered)
            {
                yAxisIndex = 0;
            }
            if (yAxisIndex < 0)
            {
                return;
            }
            // When the series has no X axis yet, the view's X axis at m_iAssignXAxisIndex is taken
            // and cached on the series, but only if that index is below the list count. An index
            // at or past the count leaves axisX null, and the next check returns.
            AxisX axisX = series.m_axisX;
            if (axisX == null)
            {
                if (series.m_iAssignXAxisIndex < ((m_viewXY.m_listXAxes != null) ? m_viewXY.m_listXAxes.Count : 0))
                {
                    axisX = (series.m_axisX = m_viewXY.m_listXAxes[series.m_iAssignXAxisIndex]);
                }
            }
            if (axisX == null || series.m_axisY == null)
            {
                return;
            }
            // The flag is reset before the event so a cancel from an earlier frame does not carry
            // over. The handler can set it through the ref argument to skip this series for this
            // call; no draw data and no shift state are then written.
            series.m_bCancelRendering = false;
            series.RaiseBeforeSeriesRenderingEvent(ref series.m_bCancelRendering);
            if (series.m_bCancelRendering)
            {
                return;
            }
            bool fullUpdate = false;
            bool appendUpdate = false;
            bool scrolled = false;
            // Passed to the stencil builder. By this point series.m_axisX is the same object as
            // axisX, because the fallback above stores it on the series.
            bool bReversed = series.m_axisX.m_bReversed;
            // On segment 0, scale breaks in range with a non-negative visible range index mark the
            // points as changed. Segment 0 is then rebuilt in full even when no point was added.
            if (axisX.HasScaleBreaksInRange(segmentIndex) && axisX.m_listScaleBreaks != null && 0 < axisX.m_listScaleBreaks.Count && segmentIndex == 0 && 0 <= axisX.m_iVisibleRangeIndex0)
            {
                series.m_aHasPointsChangedSinceLastDrawdataUpdate[segmentIndex] = true;
            }
            // Changed points on segment 0 mean a full rebuild, and on any other segment an append.
            // Example: new points on segment 2 set appendUpdate while fullUpdate stays false.
            if (series.m_aHasPointsChangedSinceLastDrawdataUpdate[segmentIndex])
            {
                if (segmentIndex == 0)
                {
                    fullUpdate = true;
                }
                else
                {
                    appendUpdate = true;
                }
            }
            // A scrolling axis forces a full rebuild when fewer points are shown than available,
            // or when the last drawn xMax differs from the requested one. scrolled also makes every
            // sample list be re-emitted below.
            if ((series.rbneh < series.m_iPointCount - 1 && axisX.m_bScrolled) || (series.rbntw != xMax && axisX.m_bScrolled))
            {
                fullUpdate = true;
                scrolled = true;
            }
            // pixelShift ends up in both rbnkt and rbnku and stays 0 unless a scroll shift is
            // computed. shiftOnly marks calls that only shift existing data. pointOffset is handed
            // to both sample builders. shiftComputed records that the line pass already derived a
            // shift.
            float pixelShift = 0f;
            bool shiftOnly = false;
            float pointOffset = series.rbnuq;
            bool shiftComputed = false;
            if (fullUpdate || appendUpdate)
            {
                // segment picks the per-segment containers rbnkc, rbnke, rbnjy, rbnka, rbnkk,
                // rbnkm and rbnuk. These are used only when segmentIndex is 0.
                int segment = series.rbnlp();
                // drawDataMode stays 1 unless segment 1 has no draw data in rbnkd yet, in which
                // case it is 2. The value is passed on to rbnlh.
                int drawDataMode = 1;
                if (segmentIndex == 0 && series.rbnkc[segment].ListDrawData.Count == 0 && !series.m_bContinuousOverScaleBreak)
                {
                    drawDataMode = 1;
                }
                else if (segmentIndex == 1 && series.rbnkd.Count == 0)
                {
                    drawDataMode = 2;
                }
                // rbnuo, rbnep and rbneh are copied before rbnlh, so the values from the previous
                // build stay available afterwards. A previousX of double.MinValue means there is
                // no earlier baseline to shift from.
                double previousX = series.rbnuo;
                float previousShift = series.rbnep;
                int previousCount = series.rbneh;
                bool countChanged = false;
                // rbnlh returns the sample groups for the range. Each group carries its samples in
                // rbnlr and a flag in rbnls that selects the line join mode. countChanged compares
                // rbneh before and after this call.
                List<HighLowSeriesBase.yswbj> list = series.rbnlh(xMin, xMax, this.rbixd, this.m_viewXY.m_iMarginLeft, this.m_viewXY.m_iMarginRight, segmentIndex, resolution, drawDataMode, pointOffset);
                countChanged = (previousCount != series.rbneh);
                bool dataBreaking = series.IsDataBreakingEnabled();
                // The shift is the current pixel position of the previous X value minus the stored
                // shift rbnep. Example: previousX now maps to 340 px and rbnep is 300, so
                // pixelShift is 40. With m_bScrollModeShiftPixelRounding set, the value is passed
                // through CorrectMarkerSizeNoVsync.
                if (axisX.m_bScrolled && previousX != double.MinValue)
                {
                    pixelShift = axisX.ValueToCoordPx(previousX, false, null) - previousShift;
                    if (series.m_bScrollModeShiftPixelRounding)
                    {
                        pixelShift = this.CorrectMarkerSizeNoVsync(series, pixelShift);
                    }
                    shiftComputed = true;
                }
                // Nothing is built when rbnlh returns null or an empty list, and the point pass is
                // skipped as well.
                if (list != null && 0 < list.Count)
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        global::ElvaRo.RenderingDefinitions.DrawColumnForArea[] samples = list[i].rbnlr;
                        // A group with rbnls set uses join mode 0. Otherwise mode 1 is used when
                        // the series has points and the segment has no scale breaks, and 0 in
                        // every other case. The mode is the last argument of MakeLineDrawData.
                        int joinMode = 0;
                        if (list[i].rbnls)
                        {
                            joinMode = 0;
                        }
                        else if (series.rbneh > 0 && !axisX.HasScaleBreaksInRange(segmentIndex))
                        {
                            joinMode = 1;
                        }
                        // Stencil and line data are regenerated only when the point count changed,
                        // the axis scrolled, or data breaking is on with rbnvc set. Otherwise a
                        // scrolling axis only gets rbnep restored.
                        if (countChanged || scrolled || (dataBreaking && series.rbnvc))
                        {
                            if (samples != null)
                            {
                                // The builder fills rbnkp and rbnko through ref, using the fill
                                // colour and the reverse fill colour. Segment 0 adds both to its
                                // containers. Other segments append each to rbnkd or rbnkf only
                                // when it is not null.
                                this.m_rd.MakeHighLowAreaStencilDrawData(ref series.rbnkp, samples, series.rbnkr, series.rbnkq, bReversed, (series.rbnkw || series.rbnkx), series.m_fill.m_color, series.m_fillReverse.m_color, ref series.rbnko);
                                if (segmentIndex == 0)
                                {
                                    series.rbnkc[segment].AddDrawData(series.rbnkp);
                                    series.rbnke[segment].AddDrawData(series.rbnko);
                                }
                                else
                                {
                                    if (series.rbnkp != null)
                                    {
                                        series.rbnkd.Add(series.rbnkp);
                                    }
                                    if (series.rbnko != null)
                                    {
                                        series.rbnkf.Add(series.rbnko);
                                    }
                                }
                                // Both ref slots are cleared so the next group starts with fresh
                                // objects and nothing already stored is added a second time.
                                series.rbnkp = null;
                                series.rbnko = null;
                                // Line draw data is made only when the high or the low line is
                                // visible. Both flags are copied into locals and passed as the low
                                // and high visibility arguments.
                                if (series.m_bLineVisible || series.m_bLineVisibleLow)
                                {
                                    bool m_bLineVisible = series.m_bLineVisible;
                                    bool m_bLineVisibleLow = series.m_bLineVisibleLow;
                                    // Highlighting builds temporary styles that copy pattern,
                                    // pattern scale, dash style and anti-aliasing, each 2 px wider
                                    // than the series style. Example: a 1.5 px line is drawn 3.5
                                    // px wide. A low copy is made only when the series has a low
                                    // style.
                                    if (series.IsHighlighted())
                                    {
                                        series.m_bIsDrawnHighlighted = true;
                                        LineStyle lineStyle = new LineStyle(null);
                                        lineStyle.m_dWidth = series.m_lineStyle.m_dWidth + 2.0;
                                        lineStyle.m_enumPattern = series.m_lineStyle.m_enumPattern;
                                        lineStyle.m_iPatternScale = series.m_lineStyle.m_iPatternScale;
                                        lineStyle.m_dashStyle = series.m_lineStyle.m_dashStyle;
                                        lineStyle.m_enumAntiAliasing = series.m_lineStyle.m_enumAntiAliasing;
                                        LineStyle lineStyle2 = null;
                                        if (series.m_lineStyleLow != null)
                                        {
                                            lineStyle2 = new LineStyle(null);
                                            lineStyle2.m_dWidth = series.m_lineStyleLow.m_dWidth + 2.0;
                                            lineStyle2.m_enumPattern = series.m_lineStyleLow.m_enumPattern;
                                            lineStyle2.m_iPatternScale = series.m_lineStyleLow.m_iPatternScale;
                                            lineStyle2.m_dashStyle = series.m_lineStyleLow.m_dashStyle;
                                            lineStyle2.m_enumAntiAliasing = series.m_lineStyleLow.m_enumAntiAliasing;
                                        }
                                        // Blink mode increments rbixa on each highlighted build
                                        // and blends 50% toward rbiwi. Every other highlight mode
                                        // blends 50% toward SimpleHighlightGradient.
                                        if (series.m_mouseHighlight == Highlight.Blink)
                                        {
                                            this.rbixa++;
                                            lineStyle.m_color = series.m_lineStyle.m_color.CalculateGradient(this.rbiwi, 50.0);
                                            if (lineStyle2 != null)
                                            {
                                                lineStyle2.m_color = series.m_lineStyleLow.m_color.CalculateGradient(this.rbiwi, 50.0);
                                            }
                                        }
                                        else
                                        {
                                            lineStyle.m_color = series.m_lineStyle.m_color.CalculateGradient(DefaultColors.SimpleHighlightGradient.ToColorRD(), 50.0);
                                            if (lineStyle2 != null)
                                            {
                                                lineStyle2.m_color = series.m_lineStyleLow.m_color.CalculateGradient(DefaultColors.SimpleHighlightGradient.ToColorRD(), 50.0);
                                            }
                                        }
                                        // MakeLineDrawData takes the low line's parameters first,
                                        // then the high line's, then joinMode. Without a low
                                        // style, the low line is passed as not visible with a
                                        // fixed 1 px solid, non-antialiased, mitered style and
                                        // colour 0.
                                        List<global::ElvaRo.RenderingEngine.DrawData> list2 = null;
                                        if (lineStyle2 != null)
                                        {
                                            list2 = this.m_rd.MakeLineDrawData(samples, m_bLineVisibleLow, m_bLineVisible, dataBreaking, (float)lineStyle2.m_dWidth, ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDLinePattern(lineStyle2.m_enumPattern), lineStyle2.m_iPatternScale, (global::ElvaRo.RenderingDefinitions.LineAntialias)lineStyle2.m_enumAntiAliasing, lineStyle2.m_dashStyle, lineStyle2.m_color.ToArgb(), (float)lineStyle.m_dWidth, ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDLinePattern(lineStyle.m_enumPattern), lineStyle.m_iPatternScale, (global::ElvaRo.RenderingDefinitions.LineAntialias)lineStyle.m_enumAntiAliasing, lineStyle.m_dashStyle, lineStyle.m_color.ToArgb(), joinMode);
                                        }
                                        else
                                        {
                                            list2 = this.m_rd.MakeLineDrawData(samples, false, m_bLineVisible, dataBreaking, 1f, global::ElvaRo.RenderingDefinitions.LinePattern.Solid, 1, global::ElvaRo.RenderingDefinitions.LineAntialias.None, global::ElvaRo.RenderingDefinitions.LineJointMitering.Mitered, 0, (float)lineStyle.m_dWidth, ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDLinePattern(lineStyle.m_enumPattern), lineStyle.m_iPatternScale, (global::ElvaRo.RenderingDefinitions.LineAntialias)lineStyle.m_enumAntiAliasing, lineStyle.m_dashStyle, lineStyle.m_color.ToArgb(), joinMode);
                                        }
                                        // lineStyle is never null here, since it was created
                                        // above. Both temporary styles are disposed as soon as
                                        // their draw data has been made.
                                        if (lineStyle != null)
                                        {
                                            lineStyle.Dispose();
                                        }
                                        if (lineStyle2 != null)
                                        {
                                            lineStyle2.Dispose();
                                        }
                                        // Entry 0 of the result goes to rbnjy or rbnjz and entry 1
                                        // to rbnka or rbnkb. A null entry is not stored.
                                        if (segmentIndex == 0)
                                        {
                                            if (list2[0] != null)
                                            {
                                                series.rbnjy[segment].AddDrawData(list2[0]);
                                            }
                                            if (list2[1] != null)
                                            {
                                                series.rbnka[segment].AddDrawData(list2[1]);
                                            }
                                        }
                                        else
                                        {
                                            if (list2[0] != null)
                                            {
                                                series.rbnjz.Add(list2[0]);
                                            }
                                            if (list2[1] != null)
                                            {
                                                series.rbnkb.Add(list2[1]);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // The unhighlighted path uses the series' own styles, with
                                        // the same argument order, low-style fallback and result
                                        // routing as the highlighted path.
                                        series.m_bIsDrawnHighlighted = false;
                                        List<global::ElvaRo.RenderingEngine.DrawData> list3 = null;
                                        if (series.m_lineStyleLow != null)
                                        {
                                            list3 = this.m_rd.MakeLineDrawData(samples, m_bLineVisibleLow, m_bLineVisible, dataBreaking, (float)series.m_lineStyleLow.m_dWidth, ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDLinePattern(series.m_lineStyleLow.m_enumPattern), series.m_lineStyleLow.m_iPatternScale, (global::ElvaRo.RenderingDefinitions.LineAntialias)series.m_lineStyleLow.m_enumAntiAliasing, series.m_lineStyleLow.m_dashStyle, series.m_lineStyleLow.m_color.ToArgb(), (float)series.m_lineStyle.m_dWidth, ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDLinePattern(series.m_lineStyle.m_enumPattern), series.m_lineStyle.m_iPatternScale, (global::ElvaRo.RenderingDefinitions.LineAntialias)series.m_lineStyle.m_enumAntiAliasing, series.m_lineStyle.m_dashStyle, series.m_lineStyle.m_color.ToArgb(), joinMode);
                                        }
                                        else
                                        {
                                            list3 = this.m_rd.MakeLineDrawData(samples, false, m_bLineVisible, dataBreaking, 1f, global::ElvaRo.RenderingDefinitions.LinePattern.Solid, 1, global::ElvaRo.RenderingDefinitions.LineAntialias.None, global::ElvaRo.RenderingDefinitions.LineJointMitering.Mitered, 0, (float)series.m_lineStyle.m_dWidth, ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDLinePattern(series.m_lineStyle.m_enumPattern), series.m_lineStyle.m_iPatternScale, (global::ElvaRo.RenderingDefinitions.LineAntialias)series.m_lineStyle.m_enumAntiAliasing, series.m_lineStyle.m_dashStyle, series.m_lineStyle.m_color.ToArgb(), joinMode);
                                        }
                                        if (segmentIndex == 0)
                                        {
                                            if (list3[0] != null)
                                            {
                                                series.rbnjy[segment].AddDrawData(list3[0]);
                                            }
                                            if (list3[1] != null)
                                            {
                                                series.rbnka[segment].AddDrawData(list3[1]);
                                            }
                                        }
                                        else
                                        {
                                            if (list3[0] != null)
                                            {
                                                series.rbnjz.Add(list3[0]);
                                            }
                                            if (list3[1] != null)
                                            {
                                                series.rbnkb.Add(list3[1]);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else if (axisX.m_bScrolled)
                        {
                            // When nothing was rebuilt for this group on a scrolling axis, rbnep
                            // goes back to its value from before rbnlh. The shift baseline then
                            // stays tied to the draw data still in use.
                            series.rbnep = previousShift;
                        }
                    }
                    // The point pass runs once after all groups. It needs at least one visible
                    // side and at least one point style.
                    if ((series.m_bPointsVisibleHigh || series.m_bPointsVisibleLow) && (series.m_pointStyleHigh != null || series.m_pointStyleLow != null))
                    {
                        // rbntv, rbnup and rbnty are copied before rbnlj for the same reason as in
                        // the line pass: they hold the previous point build's baseline and count.
                        double previousPointX = series.rbntv;
                        float previousPointShift = series.rbnup;
                        int previousPointCount = series.rbnty;
                        int pointMode = 0;
                        if (segmentIndex == 0)
                        {
                            // Both outcomes leave pointMode at 0. Only a non-zero segment with no
                            // stored point data uses 1.
                            if (0 < series.rbnuk.Count && series.rbnuk[segment].ListDrawData.Count == 0)
                            {
                                pointMode = 0;
                            }
                        }
                        else if (series.rbnul.Count == 0)
                        {
                            pointMode = 1;
                        }
                        PointFloat[] array6 = null;
                        int[] array8;
                        // rbnlj returns the points used with the high style. It also returns,
                        // through out parameters, the points used with the low style (array6) and
                        // the per-point colours (array8).
                        PointFloat[] array = series.rbnlj(xMin, xMax, this.rbixd, this.m_viewXY.m_iMarginLeft, this.m_viewXY.m_iMarginRight, segmentIndex, resolution, pointMode, out array6, pointOffset, out array8);
                        bool pointCountChanged = series.rbnty != previousPointCount;
                        // Point draw data is remade only when the point count changed or rbnvc is
                        // set. Otherwise a scrolling axis gets rbnup restored.
                        if (pointCountChanged || series.rbnvc)
                        {
                            // Point data has its own shift baseline, but it is used only when the
                            // line pass did not already set one (shiftComputed) and the axis is in
                            // Scrolling mode. That way the shift is never taken twice in one call.
                            if (axisX.m_bScrolled && previousX != double.MinValue && !shiftComputed && axisX.m_enumScrollMode == XAxisScrollMode.Scrolling)
                            {
                                pixelShift = axisX.ValueToCoordPx(previousPointX, false, null) - previousPointShift;
                                if (series.m_bScrollModeShiftPixelRounding)
                                {
                                    pixelShift = this.CorrectMarkerSizeNoVsync(series, pixelShift);
                                }
                            }
                            if (array != null)
                            {
                                // A bitmap-shaped style needs a texture. One is created from
                                // m_renderingBitmap with the style's alpha level when the stored
                                // index is negative or its texture was disposed. The index is kept
                                // on the style, so later calls reuse the texture.
                                if (series.m_bPointsVisibleHigh && series.m_pointStyleHigh != null && series.m_pointStyleHigh.m_enumShape == Shape.Bitmap)
                                {
                                    if (series.m_pointStyleHigh.m_iBitmapResourceIndex < 0 || this.m_rd.IsTextureDisposed(series.m_pointStyleHigh.m_iBitmapResourceIndex))
                                    {
                                        series.m_pointStyleHigh.m_iBitmapResourceIndex = this.m_rd.CreateTexture(series.m_pointStyleHigh.m_renderingBitmap, series.m_pointStyleHigh.m_iBitmapAlphaLevel);
                                    }
                                }
                                if (series.m_bPointsVisibleLow && series.m_pointStyleLow != null && series.m_pointStyleLow.m_enumShape == Shape.Bitmap)
                                {
                                    if (series.m_pointStyleLow.m_iBitmapResourceIndex < 0 || this.m_rd.IsTextureDisposed(series.m_pointStyleLow.m_iBitmapResourceIndex))
                                    {
                                        series.m_pointStyleLow.m_iBitmapResourceIndex = this.m_rd.CreateTexture(series.m_pointStyleLow.m_renderingBitmap, series.m_pointStyleLow.m_iBitmapAlphaLevel);
                                    }
                                }
                                // The explicit cast requires the series to implement
                                // IPerPointColoredSeries, or it throws. Off means no per-point
                                // colouring.
                                PointColoringTarget pointColoringTarget = PointColoringTarget.Off;
                                if (series != null)
                                {
                                    pointColoringTarget = ((IPerPointColoredSeries)series).PointColoringTaget;
                                }
                                // The low style applies only when low points are visible and the
                                // series is not an AreaSeries. The high style applies only when
                                // high points are visible. A null style draws nothing for that
                                // side.
                                PointShapeStyle pointShapeStyle = series.m_bPointsVisibleLow ? ((!(series is AreaSeries)) ? series.m_pointStyleLow : null) : null;
                                PointShapeStyle pointShapeStyle2 = series.m_bPointsVisibleHigh ? series.m_pointStyleHigh : null;
                                if (series.IsHighlighted())
                                {
                                    // highlightColors carries the per-point colour arrays into the
                                    // blend helpers. The blends write their results back into the
                                    // arrays it holds.
                                    LightningChart.dkaml highlightColors = new LightningChart.dkaml();
                                    series.m_bIsDrawnHighlighted = true;
                                    // The default highlight colour is SimpleHighlightGradient as
                                    // ARGB. Blink swaps in rbiwi and increments rbixa, as the line
                                    // pass does.
                                    int highlightColor = ConversionExtensions.ToArgb(DefaultColors.SimpleHighlightGradient);
                                    if (series.m_mouseHighlight == Highlight.Blink)
                                    {
                                        this.rbixa++;
                                        highlightColor = this.rbiwi.ToArgb();
                                    }
                                    PointShapeStyle pointShapeStyle3 = null;
                                    // rbkmk is null unless a high style exists, in which case it
                                    // holds array8. rbkml is set to array8 for every highlighted
                                    // build.
                                    highlightColors.rbkmk = null;
                                    if (pointShapeStyle2 != null)
                                    {
                                        // The highlighted high style blends its three colours 50%
                                        // toward highlightColor and is 2 px wider and higher.
                                        // Border colour, border width, angle, body thickness and
                                        // gradient settings are copied unchanged.
                                        pointShapeStyle3 = new PointShapeStyle(null, pointShapeStyle2.m_enumShape, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(pointShapeStyle2.m_color1RD.CalculateGradient((ColorRD)highlightColor, 50.0)), ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(pointShapeStyle2.m_color2RD.CalculateGradient((ColorRD)highlightColor, 50.0)), ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(pointShapeStyle2.m_color3RD.CalculateGradient((ColorRD)highlightColor, 50.0)), pointShapeStyle2.BorderColor, pointShapeStyle2.m_dWidth + 2.0, pointShapeStyle2.m_dHeight + 2.0, pointShapeStyle2.m_dBorderWidth, pointShapeStyle2.m_dAngle, pointShapeStyle2.m_dBodyThickness, pointShapeStyle2.m_enumGradientFill, pointShapeStyle2.m_enumLinearGradientDirection, null);
                                        highlightColors.rbkmk = array8;
                                        // Per-point colours are blended only when point colouring
                                        // is not Off. Each entry moves 50% toward highlightColor.
                                        if (pointColoringTarget != PointColoringTarget.Off)
                                        {
                                            LightningChart.dkamm highBlender = new LightningChart.dkamm();
                                            highBlender.rbewi = highlightColors;
                                            highBlender.rbkmi = highlightColor;
                                            if (100000 < array8.Length)
                                            {
                                                Parallel.For(0, array8.Length, global::ElvaRo.LCMultiThreading.Options, new Action<int>(highBlender.rbkmm));
                                            }
                                            else
                                            {
                                                for (int j = 0; j < array8.Length; j++)
                                                {
                                                    highBlender.rbewi.rbkmk[j] = ElvaRo.Common.InternalExtensions.InternalExtensions.CalculateGradientColor(highBlender.rbewi.rbkmk[j], highBlender.rbkmi, 50.0);
                                                }
                                            }
                                        }
                                        // The bitmap fields and resource index are copied so the
                                        // highlighted style draws with the texture prepared above.
                                        // rbkqz is blended like the fill colours.
                                        pointShapeStyle3.rbkrc = false;
                                        pointShapeStyle3.m_bitmapImage = pointShapeStyle2.m_bitmapImage;
                                        pointShapeStyle3.m_iBitmapWidth = pointShapeStyle2.m_iBitmapWidth;
                                        pointShapeStyle3.m_iBitmapHeight = pointShapeStyle2.m_iBitmapHeight;
                                        pointShapeStyle3.m_iBitmapResourceIndex = pointShapeStyle2.m_iBitmapResourceIndex;
                                        pointShapeStyle3.rbkqz = pointShapeStyle2.rbkqz.CalculateGradient((ColorRD)highlightColor, 50.0);
                                    }
                                    highlightColors.rbkml = array8;
                                    PointShapeStyle pointShapeStyle4 = null;
                                    if (pointShapeStyle != null)
                                    {
                                        // The low copy gets the same colour blend and 2 px growth
                                        // as the high copy. Its sizes, border width, angle and
                                        // thickness are rounded through float before being widened
                                        // back to double.
                                        pointShapeStyle4 = new PointShapeStyle(null, pointShapeStyle.m_enumShape, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(pointShapeStyle.m_color1RD.CalculateGradient((ColorRD)highlightColor, 50.0)), ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(pointShapeStyle.m_color2RD.CalculateGradient((ColorRD)highlightColor, 50.0)), ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(pointShapeStyle.m_color3RD.CalculateGradient((ColorRD)highlightColor, 50.0)), pointShapeStyle.BorderColor, (double)((float)(pointShapeStyle.m_dWidth + 2.0)), (double)((float)(pointShapeStyle.m_dHeight + 2.0)), (double)((float)pointShapeStyle.m_dBorderWidth), (double)((float)pointShapeStyle.m_dAngle), (double)((float)pointShapeStyle.m_dBodyThickness), pointShapeStyle.m_enumGradientFill, pointShapeStyle.m_enumLinearGradientDirection, null);
                                        if (pointColoringTarget != PointColoringTarget.Off)
                                        {
                                            LightningChart.dkamn lowBlender = new LightningChart.dkamn();
                                            lowBlender.rbewk = highlightColors;
                                            lowBlender.rbkmi = highlightColor;
                                            // Both branches apply the same 50% blend per index.
                                            // The size only decides whether the indices are walked
                                            // in parallel or in order.
                                            if (100000 < array8.Length)
                                            {
                                                Parallel.For(0, array8.Length, global::ElvaRo.LCMultiThreading.Options, new Action<int>(lowBlender.rbkmn));
                                            }
                                            else
                                            {
                                                for (int k = 0; k < array8.Length; k++)
                                                {
                                                    lowBlender.rbewk.rbkml[k] = ElvaRo.Common.InternalExtensions.InternalExtensions.CalculateGradientColor(lowBlender.rbewk.rbkml[k], lowBlender.rbkmi, 50.0);
                                                }
                                            }
                                        }
                                        // As with the high copy, the bitmap data and texture index
                                        // come from the source style, so no second texture is
                                        // created.
                                        pointShapeStyle4.rbkrc = false;
                                        pointShapeStyle4.m_bitmapImage = pointShapeStyle.m_bitmapImage;
                                        pointShapeStyle4.m_iBitmapWidth = pointShapeStyle.m_iBitmapWidth;
                                        pointShapeStyle4.m_iBitmapHeight = pointShapeStyle.m_iBitmapHeight;
                                        pointShapeStyle4.m_iBitmapResourceIndex = pointShapeStyle.m_iBitmapResourceIndex;
                                        pointShapeStyle4.rbkqz = pointShapeStyle.rbkqz.CalculateGradient((ColorRD)highlightColor, 50.0);
                                    }
                                    // Segment 0 adds low-style shapes to rbnkk and high-style
                                    // shapes to rbnkm for the current segment. Other segments
                                    // append to rbnkl and rbnkn. MakeShapeListDrawData fills each
                                    // value through ref, and !m_bUserInteraction is passed as its
                                    // first flag.
                                    if (segmentIndex == 0)
                                    {
                                        if (pointShapeStyle4 != null)
                                        {
                                            global::ElvaRo.RenderingEngine.DrawData value = null;
                                            this.m_rd.MakeShapeListDrawData(ref value, array6.ToRenderingType(), ElvaRo.Common.InternalExtensions.InternalExtensions.ToPointShapeData(pointShapeStyle4), !series.m_bUserInteraction, false, highlightColors.rbkmk, pointColoringTarget.ToRenderingType());
                                            series.rbnkk[segment].AddDrawData(value);
                                        }
                                        if (pointShapeStyle3 != null)
                                        {
                                            global::ElvaRo.RenderingEngine.DrawData value2 = null;
                                            this.m_rd.MakeShapeListDrawData(ref value2, array.ToRenderingType(), ElvaRo.Common.InternalExtensions.InternalExtensions.ToPointShapeData(pointShapeStyle3), !series.m_bUserInteraction, false, highlightColors.rbkml, pointColoringTarget.ToRenderingType());
                                            series.rbnkm[segment].AddDrawData(value2);
                                        }
                                    }
                                    else
                                    {
                                        if (pointShapeStyle4 != null)
                                        {
                                            global::ElvaRo.RenderingEngine.DrawData value3 = null;
                                            this.m_rd.MakeShapeListDrawData(ref value3, array6.ToRenderingType(), ElvaRo.Common.InternalExtensions.InternalExtensions.ToPointShapeData(pointShapeStyle4), !series.m_bUserInteraction, false, highlightColors.rbkmk, pointColoringTarget.ToRenderingType());
                                            series.rbnkl.Add(value3);
                                        }
                                        if (pointShapeStyle3 != null)
                                        {
                                            global::ElvaRo.RenderingEngine.DrawData value4 = null;
                                            this.m_rd.MakeShapeListDrawData(ref value4, array.ToRenderingType(), ElvaRo.Common.InternalExtensions.InternalExtensions.ToPointShapeData(pointShapeStyle3), !series.m_bUserInteraction, false, highlightColors.rbkml, pointColoringTarget.ToRenderingType());
                                            series.rbnkn.Add(value4);
                                        }
                                    }
                                    // The temporary highlight styles are disposed right after
                                    // their shape draw data is made.
                                    if (pointShapeStyle4 != null)
                                    {
                                        pointShapeStyle4.Dispose();
                                    }
                                    if (pointShapeStyle3 != null)
                                    {
                                        pointShapeStyle3.Dispose();
                                    }
                                }
                                else
                                {
                                    // Without highlighting, both sides use the series' own point
                                    // styles together with the unblended array8 colours.
                                    series.m_bIsDrawnHighlighted = false;
                                    if (segmentIndex == 0)
                                    {
                                        if (pointShapeStyle != null)
                                        {
                                            global::ElvaRo.RenderingEngine.DrawData value5 = null;
                                            this.m_rd.MakeShapeListDrawData(ref value5, array6.ToRenderingType(), ElvaRo.Common.InternalExtensions.InternalExtensions.ToPointShapeData(pointShapeStyle), !series.m_bUserInteraction, false, array8, pointColoringTarget.ToRenderingType());
                                            series.rbnkk[segment].AddDrawData(value5);
                                        }
                                        if (pointShapeStyle2 != null)
                                        {
                                            global::ElvaRo.RenderingEngine.DrawData value6 = null;
                                            this.m_rd.MakeShapeListDrawData(ref value6, array.ToRenderingType(), ElvaRo.Common.InternalExtensions.InternalExtensions.ToPointShapeData(pointShapeStyle2), !series.m_bUserInteraction, false, array8, pointColoringTarget.ToRenderingType());
                                            series.rbnkm[segment].AddDrawData(value6);
                                        }
                                    }
                                    else
                                    {
                                        if (pointShapeStyle != null)
                                        {
                                            global::ElvaRo.RenderingEngine.DrawData value7 = null;
                                            this.m_rd.MakeShapeListDrawData(ref value7, array6.ToRenderingType(), ElvaRo.Common.InternalExtensions.InternalExtensions.ToPointShapeData(pointShapeStyle), !series.m_bUserInteraction, false, array8, pointColoringTarget.ToRenderingType());
                                            series.rbnkl.Add(value7);
                                        }
                                        if (pointShapeStyle2 != null)
                                        {
                                            global::ElvaRo.RenderingEngine.DrawData value8 = null;
                                            this.m_rd.MakeShapeListDrawData(ref value8, array.ToRenderingType(), ElvaRo.Common.InternalExtensions.InternalExtensions.ToPointShapeData(pointShapeStyle2), !series.m_bUserInteraction, false, array8, pointColoringTarget.ToRenderingType());
                                            series.rbnkn.Add(value8);
                                        }
                                    }
                                }
                            }
                        }
                        else if (axisX.m_bScrolled)
                        {
                            // As in the line pass, a scrolling axis with no point rebuild gets its
                            // point shift baseline back from before rbnlj.
                            series.rbnup = previousPointShift;
                        }
                    }
                }
            }
            else if (axisX.m_bScrolled)
            {
                // With no changed points and a scrolling axis, the existing draw data is only
                // shifted. In Scrolling mode, the shift is the pixel position of the last
                // VisibleXMin minus that of the new xMin, added to rbnep. Example: old minimum at
                // 120 px and new xMin at 100 px give a 20 px shift. Rounding is applied after
                // rbnep has been updated.
                if (axisX.m_enumScrollMode == XAxisScrollMode.Scrolling)
                {
                    pixelShift = axisX.ValueToCoordPx(series.m_stat.VisibleXMin, false, null) - axisX.ValueToCoordPx(xMin, false, null);
                    series.rbnep += pixelShift;
                    if (series.m_bScrollModeShiftPixelRounding)
                    {
                        pixelShift = this.CorrectMarkerSizeNoVsync(series, pixelShift);
                    }
                }
                // shiftOnly is set for every scroll mode, even when no shift was computed and
                // pixelShift stays 0.
                shiftOnly = true;
            }
            // VisibleXMin becomes the reference for the next call's shift-only computation. rbnks,
            // rbnkt and rbnku record this call's shift for the drawing stage.
            series.m_stat.VisibleXMin = xMin;
            series.rbnks = shiftOnly;
            series.rbnkt = pixelShift;
            series.rbnku = pixelShift;
        }

        /// <summary>
        /// Does nothing unless a renderer exists and the device state is DeviceAvailable. When
        /// GetDirectX() equals FeatureNumberViewPie3D, a frame is started with true before the
        /// layer is bound.
        /// </summary>
        internal void rbjxq(PersistentSeriesRenderingLayerBase layer)
        {
            if (this.m_rd != null && this.rbjac == LightningChart.DeviceState.DeviceAvailable)
            {
                if (this.m_rd.GetDirectX() == FeatureNumberViewPie3D)
                {
                    this.m_rd.StartDrawingFrame(true);
                }
                // rbjfv keeps the clip rectangle that was active. The clip is then set to Empty
                // for the layer's drawing.
                this.rbjfv = this.m_rd.GetClipRect();
                this.m_rd.SetClipRect(RectangleRD.Empty);
                // The plain persistent layer is checked first. Any other layer type gets only the
                // clip change above.
                PersistentSeriesRenderingLayer persistentSeriesRenderingLayer = layer as PersistentSeriesRenderingLayer;
                if (persistentSeriesRenderingLayer != null)
                {
                    this.rbjxr(persistentSeriesRenderingLayer);
                    return;
                }
                PersistentSeriesRenderingIntensityLayer persistentSeriesRenderingIntensityLayer = layer as PersistentSeriesRenderingIntensityLayer;
                if (persistentSeriesRenderingIntensityLayer != null)
                {
                    this.rbjxs(persistentSeriesRenderingIntensityLayer);
                }
            }
        }

        /// <summary>
        /// Binds the layer's texture rbfbk as render target 0 and runs at most one pending job: a
        /// copy of the old texture with alpha multiplied, a copy of the old texture, or a stencil
        /// clear. rbltg recreates rbfbk when it is missing or disposed, even before the device is
        /// checked.
        /// </summary>
        internal void rbjxr(PersistentSeriesRenderingLayer layer)
        {
            if (layer.rbfbk < 0 || this.m_rd.IsTextureDisposed(layer.rbfbk))
            {
                layer.rbltg();
            }
            // Nothing after texture recreation runs without a valid device.
            if (this.m_rd.IsValidDevice())
            {
                // rbeqa stores the render target that was bound before the layer's. It is captured
                // only when it is negative or disposed, so a valid earlier capture is kept across
                // calls.
                if (layer.rbeqa < 0 || this.m_rd.IsTextureDisposed(layer.rbeqa))
                {
                    layer.rbeqa = this.m_rd.GetRenderTarget();
                }
                this.m_rd.SetRenderTarget(0, ref layer.rbfbk, false);
                // When m_iRenderEngine is 9, rbrar(false) is called after binding the layer target. m_iRenderEngine 9
                // also changes the copy extent below.
                if (this.m_iRenderEngine == 9)
                {
                    this.m_rd.StartDrawingFrame(false);
                }
                // flag records whether the layer was already cleared to rbltf in this call, so the
                // later branches do not clear it a second time.
                bool flag = false;
                if (layer.m_bClearPending)
                {
                    this.m_rd.Clear(layer.rbltf, 0f, 0);
                    layer.m_bClearPending = false;
                    flag = true;
                }
                // The alpha multiply path clears the layer, then draws m_oldTexture through the
                // first pass of the loaded BlurEffect with m_fAlphaFactor set. The return after
                // this path means the stencil clear below is not reached.
                if (layer.m_bAlphaMultiplyPending)
                {
                    if (!flag)
                    {
                        this.m_rd.Clear(layer.rbltf, 0f, 0);
                    }
                    int m_iWidth = layer.m_iWidth;
                    int m_iHeight = layer.m_iHeight;
                    // The local copy is always true inside this branch, so the effect setup and
                    // its matching end always run together.
                    bool m_bAlphaMultiplyPending = layer.m_bAlphaMultiplyPending;
                    if (m_bAlphaMultiplyPending)
                    {
                        this.m_rd.CurrentEffectSet(this.m_rd.LoadEffect(EffectFlags.BlurEffect, null));
                        // When the effect does not load, the method returns with
                        // m_bAlphaMultiplyPending still set, so the copy is attempted again on the
                        // next call.
                        if (!this.m_rd.CurrentEffectLoaded())
                        {
                            return;
                        }
                        this.m_rd.CurrentEffectSetTechnique(tawgm.rbqwg(79941));
                        this.m_rd.CurrentEffectBegin();
                        this.m_rd.CurrentEffectSetValue(tawgm.rbqwg(79947), layer.m_fAlphaFactor);
                        this.m_rd.CurrentEffectCommitChanges();
                        this.m_rd.CurrentEffectBeginPass(0);
                    }
                    // Alpha blending is off during the copy, so the old texture's pixels are
                    // written as they are rather than mixed with the cleared colour. Blending is
                    // turned back on afterwards.
                    this.m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.AlphaBlendEnable, false);
                    if (this.m_iRenderEngine == 9)
                    {
                        // When m_iRenderEngine is 9, the copy covers one pixel less in width and height than
                        // the layer size.
                        this.m_rd.DrawTexture(layer.m_oldTexture, 0, 0, m_iWidth - 1, m_iHeight - 1);
                    }
                    else
                    {
                        this.m_rd.DrawTexture(layer.m_oldTexture, 0, 0, m_iWidth, m_iHeight);
                    }
                    this.m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.AlphaBlendEnable, true);
                    if (m_bAlphaMultiplyPending)
                    {
                        this.m_rd.CurrentEffectEndPass();
                        this.m_rd.CurrentEffectEnd();
                    }
                    // The pending flag is cleared only after the copy has been drawn.
                    layer.m_bAlphaMultiplyPending = false;
                    return;
                }
                // The clone path copies m_oldTexture into the cleared layer without any effect,
                // using the same size rules and blend-state switching, then clears its flag.
                if (layer.m_bTextureRecreatingCloneFromOldTexture)
                {
                    if (!flag)
                    {
                        this.m_rd.Clear(layer.rbltf, 0f, 0);
                    }
                    this.m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.AlphaBlendEnable, false);
                    int m_iWidth = layer.m_iWidth;
                    int m_iHeight = layer.m_iHeight;
                    if (this.m_iRenderEngine == 9)
                    {
                        this.m_rd.DrawTexture(layer.m_oldTexture, 0, 0, m_iWidth - 1, m_iHeight - 1);
                    }
                    else
                    {
                        this.m_rd.DrawTexture(layer.m_oldTexture, 0, 0, m_iWidth, m_iHeight);
                    }
                    this.m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.AlphaBlendEnable, true);
                    layer.m_bTextureRecreatingCloneFromOldTexture = false;
                    return;
                }
                // When neither pending job ran and no colour clear happened, only the stencil is
                // cleared, to Transparent with 0.
                if (!flag)
                {
                    this.m_rd.ClearStencil(ColorRD.Transparent, 0);
                }
            }
        }

        /// <summary>
        /// Prepares an intensity layer. If rbfbk is missing or disposed, the layer is cleared with
        /// rblta turned off around the call and set back to true afterwards.
        /// </summary>
        internal void rbjxs(PersistentSeriesRenderingIntensityLayer layer)
        {
            if (layer.rbfbk < 0 || this.m_rd.IsTextureDisposed(layer.rbfbk))
            {
                layer.rblta = false;
                layer.Clear();
                layer.rblta = true;
            }
            // The target texture rblsy must match the current rbixd by rbixc size. A live texture
            // of another size is disposed here and then recreated below. Example: a resize from
            // 800 by 600 to 1024 by 768 replaces the texture.
            if (0 <= layer.rblsy && !this.m_rd.IsTextureDisposed(layer.rblsy) && !this.m_rd.TextureSizeMatch(layer.rblsy, this.rbixd, this.rbixc))
            {
                ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(this, ref layer.rblsy);
            }
            // rblsy is created when it is -1 or disposed. That covers both the first call and the
            // texture disposed just above.
            if (layer.rblsy == -1 || this.m_rd.IsTextureDisposed(layer.rblsy))
            {
                layer.rblsy = this.m_rd.CreateRenderTargetTexture(this.rbixd, this.rbixc);
            }
            // As in rbjxr, the previously bound render target is captured only when none is held
            // or it was disposed.
            if (layer.rbeqa == -1 || this.m_rd.IsTextureDisposed(layer.rbeqa))
            {
                layer.rbeqa = this.m_rd.GetRenderTarget();
            }
            this.m_rd.SetRenderTarget(0, ref layer.rblsy, false);
            // The m_iRenderEngine 9 case is recorded on the layer so the matching rbrar(false) pairing is
            // known later.
            layer.m_bUseBeginSceneEndScene = (this.m_iRenderEngine == 9);
            if (layer.m_bUseBeginSceneEndScene)
            {
                this.m_rd.StartDrawingFrame(false);
            }
            // Unlike rbjxr, the intensity layer is cleared to rbltf on every call.
            this.m_rd.Clear(layer.rbltf, 0f, 0);
        }

        // Closure state of the highlight colour blends in the high-low and point passes (the
        // lines above and LightningChart.Core name these classes and members; nothing declared
        // them). Each method is the body of its sequential branch, handed to Parallel.For for
        // arrays above 100000 colours.
        internal sealed class dkaml
        {
            internal int[] rbkmk;
            internal int[] rbkml;
        }

        internal sealed class dkamm
        {
            internal dkaml rbewi;
            internal int rbkmi;

            /// <summary>
            /// Blends element i of rbewi.rbkmk 50% toward rbkmi and stores it back in the same
            /// slot. Each index touches only its own element.
            /// </summary>
            internal void rbkmm(int i)
            {
                rbewi.rbkmk[i] = ElvaRo.Common.InternalExtensions.InternalExtensions.CalculateGradientColor(rbewi.rbkmk[i], rbkmi, 50.0);
            }
        }

        internal sealed class dkamn
        {
            internal dkaml rbewk;
            internal int rbkmi;

            /// <summary>
            /// Same blend as rbkmm, applied to element i of rbewk.rbkml.
            /// </summary>
            internal void rbkmn(int i)
            {
                rbewk.rbkml[i] = ElvaRo.Common.InternalExtensions.InternalExtensions.CalculateGradientColor(rbewk.rbkml[i], rbkmi, 50.0);
            }
        }

        /// <summary>
        /// Holds a single colour array rbexc and the blend colour rbkmi; this helper passes the
        /// weight as the integer 50.
        /// </summary>
        internal sealed class dkamk
        {
            internal int[] rbexc;
            internal int rbkmi;

            /// <summary>
            /// Blends element i of rbexc 50% toward rbkmi in place.
            /// </summary>
            internal void rbkmj(int i)
            {
                rbexc[i] = ElvaRo.Common.InternalExtensions.InternalExtensions.CalculateGradientColor(rbexc[i], rbkmi, 50);
            }
        }
    }
}

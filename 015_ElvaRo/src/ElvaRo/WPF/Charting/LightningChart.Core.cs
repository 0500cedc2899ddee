/*
 * Rebuilds or shifts the cached render geometry of one X-axis segment for point-line and stock
 * series before a frame is drawn. UpdatePointLineSeriesDrawData lets a before-rendering handler
 * cancel the series, resolves its X and Y axes, and then decides whether the cached draw data must
 * be rebuilt (points changed, forced update, empty cache, or new points after a scroll) or only
 * moved sideways by a pixel delta. It handles error bars, then the line, then point markers. Each
 * part stores the visibleXMax it was built for, so the next call can measure how far the range
 * scrolled. UpdateStockSeriesDrawData runs similar axis checks and the cancel event, then calls
 * UpdateStockSeriesGeometry.
 */
#pragma warning disable CS1591

using global::System;
using global::System.Threading;
using global::System.Threading.Tasks;
using global::System.Windows;
using global::System.Windows.Controls;
using global::System.Windows.Input;
using global::System.Windows.Media;
using global::System.Windows.Media.Imaging;
using global::System.Windows.Shapes;
using global::System.Windows.Threading;
using global::System.Xml;
using global::Microsoft.CSharp;
using global::Newtonsoft.Json;
using global::Newtonsoft.Json.Converters;

namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// Chart control.<br/>
    /// <see cref="LightningChart"/>
    /// </summary>
    unsafe sealed public partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        #region Methods (2)

        /// <summary>
        /// Segment 0 works on the primary collections (rbnug, rbnuk, rbnib) and any other segment
        /// on the secondary ones (rbnuh, rbnul, rbnic). visibleXMin and visibleXMax are the range
        /// being drawn, and auxValue and pixelOffset are passed on to the coordinate builders.
        /// pageCount only matters for the sweeping-mode vertex cache. forceUpdate marks segment 0
        /// as changed. Many fields on the series carry state from one call to the next: last built
        /// maxima, offsets and vertex counts. The final step writes VisibleXMin, so calls for
        /// successive frames build on each other.
        /// </summary>
        private void UpdatePointLineSeriesDrawData(global::ElvaRo.WPF.Charting.SeriesXY.PointLineSeriesBase series, int segment, double visibleXMin, double visibleXMax, double auxValue, int pageCount, bool forceUpdate)
        {
            // The flag is cleared before the event is raised, so a cancellation from an earlier
            // frame does not stick. Handlers set it through the ref argument, and if any of them
            // does, nothing is rebuilt and the cached geometry stays as it was.
            series.m_bCancelRendering = false;
            series.RaiseBeforeSeriesRenderingEvent(ref series.m_bCancelRendering);
            if (series.m_bCancelRendering)
            {
                return;
            }
            // With no renderer there is nothing to build draw data into, so the series is left
            // untouched.
            if (m_rd == null)
            {
                return;
            }
            // A negative assignment index means the series is not bound to an axis. The method
            // returns quietly here, while the Assign calls below throw when an index cannot be
            // resolved.
            if (series.m_iAssignXAxisIndex < 0 || series.m_iAssignYAxisIndex < 0)
            {
                return;
            }
            // When CanHighlight reports false for this view, the series is reattached to m_viewXY
            // before its axes are resolved against that view.
            if (!series.CanHighlight(m_viewXY))
            {
                series.SetNewParent(m_viewXY);
            }
            // Failing to resolve the X axis is treated as a hard error, not a skipped frame. The
            // exception carries the InvalidAxisIndexForSeries message type.
            if (!m_viewXY.AssignSeriesXAxis(series))
            {
                throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, global::tawgm.rbqwg(80468), false);
            }
            // The resolved axis is read after AssignSeriesXAxis, and the index is checked again
            // because the assignment can leave the series without an axis.
            global::ElvaRo.WPF.Charting.Axes.AxisX xAxis = series.m_axisX;
            if (xAxis == null || series.m_iAssignXAxisIndex < 0)
            {
                return;
            }
            if (!m_viewXY.AssignSeriesYAxis(series))
            {
                throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, global::tawgm.rbqwg(80490), false);
            }
            if (series.m_axisY == null || series.m_iAssignYAxisIndex < 0)
            {
                return;
            }

            // rbnikn is set further down when MakeLineDrawData returns a geometry format that
            // differs from the one already cached. On the next call this branch frees the draw
            // data, so the empty-cache test below forces a full rebuild in the new format.
            if (series.rbikn)
            {
                series.rbikn = false;
                series.FreeDrawData(false);
            }

            // rebuildPrimary and rebuildSecondary choose between regenerating geometry for segment
            // 0 or the other segment. shifted means cached geometry is moved horizontally rather
            // than, or as well as, being rebuilt.
            bool rebuildPrimary = false;
            bool rebuildSecondary = false;
            bool shifted = false;

            global::ElvaRo.WPF.Charting.SeriesXY.PointLineSeries pointLineSeries = null;
            global::ElvaRo.WPF.Charting.SeriesXY.FreeformPointLineSeries freeformSeries = null;

            // Error bars are considered only for the two series types that carry
            // m_errorBarSettings, and only when X or Y errors are shown. The typed references
            // found here are reused in the error-bar block.
            bool hasErrorBars = false;
            if (series is global::ElvaRo.WPF.Charting.SeriesXY.PointLineSeries)
            {
                pointLineSeries = series as global::ElvaRo.WPF.Charting.SeriesXY.PointLineSeries;
                hasErrorBars = pointLineSeries.m_errorBarSettings.m_bShowXError || pointLineSeries.m_errorBarSettings.m_bShowYError;
            }
            else if (series is global::ElvaRo.WPF.Charting.SeriesXY.FreeformPointLineSeries)
            {
                freeformSeries = series as global::ElvaRo.WPF.Charting.SeriesXY.FreeformPointLineSeries;
                hasErrorBars = freeformSeries.m_errorBarSettings.m_bShowXError || freeformSeries.m_errorBarSettings.m_bShowYError;
            }
            // A forced update only takes effect on segment 0 and only when the axis has a visible
            // range, that is, m_iVisibleRangeIndex0 is not negative. It works by setting the same
            // change flag that new points would set.
            if (forceUpdate && segment == 0 && 0 <= xAxis.m_iVisibleRangeIndex0)
            {
                series.m_aHasPointsChangedSinceLastDrawdataUpdate[segment] = true;
            }
            // The per-segment change flag is consumed: it is cleared once read, so the segment is
            // not rebuilt again until points change or an update is forced.
            if (series.m_aHasPointsChangedSinceLastDrawdataUpdate[segment])
            {
                if (segment == 0)
                {
                    rebuildPrimary = true;
                }
                else
                {
                    rebuildSecondary = true;
                }
                series.m_aHasPointsChangedSinceLastDrawdataUpdate[segment] = false;
            }
            // Records whether the rebuild came from changed points. The scroll check below then
            // does not mark a rebuild it did not cause as shifted.
            bool wasRebuildRequested = rebuildPrimary;
            // In scrolling mode, once the scroll position is non-zero, the renderer's geometry
            // shader is switched on every call, before any draw data is built.
            if (xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling && xAxis.ScrollPosition != 0.0)
            {
                m_rd.ChangeGeometryShader();
            }
            // The layer index selects the entry of rbnug (line) and rbnuk (points) that this call
            // reads and writes.
            int layerIndex = series.rbnlp();
            // An empty cache for a visible line or point layer always forces a rebuild of segment
            // 0. Because && binds tighter than ||, each visibility test pairs only with its own
            // cache.
            if (series.m_bLineVisible && series.rbnug != null && series.rbnug[layerIndex].ListDrawData.Count == 0 ||
                series.m_bPointsVisible && series.rbnuk != null && series.rbnuk[layerIndex].ListDrawData.Count == 0)
            {
                rebuildPrimary = true;
            }
            // The range maximum has moved since the line (rbntw), the points (rbntx) or the error
            // bars (rbntb) were last built. Only scrolling mode acts on this. A pending rbneo is
            // consumed and forces a shifted rebuild. Otherwise a shifted rebuild happens when the
            // stored vertex count has not yet reached the last point. Example: m_iPointCount 100
            // and rbneh 98 gives 98 < 99, so the line is rebuilt unless changed points already
            // requested it.
            if (series.m_bLineVisible && visibleXMax != series.rbntw ||
                series.m_bPointsVisible && visibleXMax != series.rbntx ||
                hasErrorBars && pointLineSeries != null && visibleXMax != pointLineSeries.rbntb && series.rbneh < series.m_iPointCount - 1 && xAxis.m_bScrolled)
            {
                if (xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling)
                {
                    if (series.rbneo)
                    {
                        shifted = true;
                        rebuildPrimary = true;
                        series.rbneo = false;
                    }
                    else if (series.rbneh < series.m_iPointCount - 1 && series.m_bLineVisible ||
                        series.rbnty < series.m_iPointCount - 1 && series.m_bPointsVisible)
                    {
                        if (!wasRebuildRequested)
                        {
                            shifted = true;
                            rebuildPrimary = true;
                        }
                    }
                }
            }

            // The Y axis position in the view's list, or -1 when the list is null or does not
            // contain the axis. In the shown code it is only passed to DrawErrorBars.
            int yAxisIndex = m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes.IndexOf(series.m_axisY) : -1;
            if (yAxisIndex < 0)
            {
                return;
            }

            // Without an axis layout the layout counts as Layered, and a layered layout maps every
            // series to Y-axis slot 0.
            YAxesLayout yAxesLayout = YAxesLayout.Layered;
            if (m_viewXY.m_axisLayout != null)
            {
                yAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
            }

            if (yAxesLayout == YAxesLayout.Layered)
            {
                yAxisIndex = 0;
            }

            // previousXMin is read before m_stat.VisibleXMin is overwritten at the end of the
            // method. The non-rebuild line path uses it to turn the change in range minimum into a
            // pixel shift.
            float shift = 0;
            double lastValue = 0;
            double previousXMin = series.m_stat.VisibleXMin;
            float pixelOffset;

            if (hasErrorBars)
            {
                // errorBarMode is 1 when the segment-0 error-bar list is empty, 2 when the other
                // segment's list is empty, and 0 otherwise. It tells DrawErrorBars whether it
                // starts from nothing.
                int errorBarMode = 0;
                pointLineSeries = series as global::ElvaRo.WPF.Charting.SeriesXY.PointLineSeries;
                freeformSeries = series as global::ElvaRo.WPF.Charting.SeriesXY.FreeformPointLineSeries;

                if (segment == 0 & rebuildPrimary || segment == 1 & rebuildSecondary)
                {
                    if (pointLineSeries != null)
                    {
                        // A point-line series supplies its stored last value from rbnsz. A
                        // freeform series uses 0.0, so the double.MinValue test below always
                        // passes for it once the axis has scrolled.
                        lastValue = pointLineSeries.rbnsz;

                        if (segment == 0)
                        {
                            if (pointLineSeries.rbnib.Count == 0)
                            {
                                errorBarMode = 1;
                            }
                        }
                        else if (pointLineSeries.rbnic.Count == 0)
                        {
                            errorBarMode = 2;
                        }
                    }
                    else if (freeformSeries != null)
                    {
                        lastValue = 0.0;

                        if (segment == 0)
                        {
                            if (freeformSeries.rbnib.Count == 0)
                            {
                                errorBarMode = 1;
                            }
                        }
                        else if (freeformSeries.rbnic.Count == 0)
                        {
                            errorBarMode = 2;
                        }
                    }

                    // After a scroll, the cached error-bar lists (rbnib) and caps (rbnid) are each
                    // collapsed into one item. A new List is passed to ShiftDataX, so clearing the
                    // original list afterwards does not empty the argument.
                    if (xAxis.m_bScrolled && lastValue != double.MinValue)
                    {
                        if (pointLineSeries != null)
                        {
                            // The shift is the pixel distance from the previously drawn maximum to
                            // the new one. Example: old maximum at 480 px and new maximum at 500
                            // px gives -20, so the cached bars move 20 px.
                            float errorShift = xAxis.ValueToCoordPx(pointLineSeries.rbntb) - xAxis.ValueToCoordPx(visibleXMax);

                            global::ElvaRo.RenderingEngine.DrawData mergedErrorBars = m_rd.ShiftDataX(new global::System.Collections.Generic.List<global::ElvaRo.RenderingEngine.DrawData>(pointLineSeries.rbnib), errorShift);
                            pointLineSeries.rbnib.Clear();
                            pointLineSeries.rbnib.Add(mergedErrorBars);

                            global::ElvaRo.RenderingEngine.DrawData mergedErrorCaps = m_rd.ShiftDataX(new global::System.Collections.Generic.List<global::ElvaRo.RenderingEngine.DrawData>(pointLineSeries.rbnid), errorShift);
                            pointLineSeries.rbnid.Clear();
                            pointLineSeries.rbnid.Add(mergedErrorCaps);
                        }
                        else if (freeformSeries != null)
                        {
                            // Freeform error bars are merged with a zero shift, so this step only
                            // combines their cached pieces into one item.
                            float noShift = 0;
                            global::ElvaRo.RenderingEngine.DrawData mergedFreeformBars = m_rd.ShiftDataX(new global::System.Collections.Generic.List<global::ElvaRo.RenderingEngine.DrawData>(freeformSeries.rbnib), noShift);
                            freeformSeries.rbnib.Clear();
                            freeformSeries.rbnib.Add(mergedFreeformBars);

                            global::ElvaRo.RenderingEngine.DrawData mergedFreeformCaps = m_rd.ShiftDataX(new global::System.Collections.Generic.List<global::ElvaRo.RenderingEngine.DrawData>(freeformSeries.rbnid), noShift);
                            freeformSeries.rbnid.Clear();
                            freeformSeries.rbnid.Add(mergedFreeformCaps);
                        }
                    }

                    // Error bars are regenerated only on the rebuild path, after the old pieces
                    // have been merged, so the new bars are added next to the shifted ones.
                    DrawErrorBars(series, visibleXMin, visibleXMax, segment, auxValue, yAxisIndex, errorBarMode);
                }
                else
                {
                    // With no rebuild, cached error bars follow whichever geometry is visible. If
                    // the line is visible they use the line's stored last value and maximum
                    // (rbnuo, rbntw); otherwise they use the points' values (rbntv, rbntx).
                    float shiftDelta;
                    if (series.m_bLineVisible)
                    {
                        lastValue = series.rbnuo;
                        shiftDelta = xAxis.ValueToCoordPx(series.rbntw) - xAxis.ValueToCoordPx(visibleXMax);
                    }
                    else
                    {
                        lastValue = series.rbntv;
                        shiftDelta = xAxis.ValueToCoordPx(series.rbntx) - xAxis.ValueToCoordPx(visibleXMax);
                    }

                    if (xAxis.m_bScrolled && lastValue != double.MinValue)
                    {
                        if (pointLineSeries != null)
                        {
                            global::ElvaRo.RenderingEngine.DrawData shiftedErrorBars = m_rd.ShiftDataX(new global::System.Collections.Generic.List<global::ElvaRo.RenderingEngine.DrawData>(pointLineSeries.rbnib), shiftDelta);
                            pointLineSeries.rbnib.Clear();
                            pointLineSeries.rbnib.Add(shiftedErrorBars);

                            global::ElvaRo.RenderingEngine.DrawData shiftedErrorCaps = m_rd.ShiftDataX(new global::System.Collections.Generic.List<global::ElvaRo.RenderingEngine.DrawData>(pointLineSeries.rbnid), shiftDelta);
                            pointLineSeries.rbnid.Clear();
                            pointLineSeries.rbnid.Add(shiftedErrorCaps);
                        }
                        else if (freeformSeries != null)
                        {
                            global::ElvaRo.RenderingEngine.DrawData shiftedFreeformBars = m_rd.ShiftDataX(new global::System.Collections.Generic.List<global::ElvaRo.RenderingEngine.DrawData>(freeformSeries.rbnib), shiftDelta);
                            freeformSeries.rbnib.Clear();
                            freeformSeries.rbnib.Add(shiftedFreeformBars);

                            global::ElvaRo.RenderingEngine.DrawData shiftedFreeformCaps = m_rd.ShiftDataX(new global::System.Collections.Generic.List<global::ElvaRo.RenderingEngine.DrawData>(freeformSeries.rbnid), shiftDelta);
                            freeformSeries.rbnid.Clear();
                            freeformSeries.rbnid.Add(shiftedFreeformCaps);
                        }
                    }
                }

                // The maximum that the error bars were built for is stored here, and the next call
                // compares it with visibleXMax and uses it as the starting point of its shift.
                if (pointLineSeries != null)
                {
                    pointLineSeries.rbntb = visibleXMax;
                }
            }

            // The sub-pixel offset stored by an earlier scroll (rbnuq) is passed into both
            // coordinate builders, so new vertices line up with geometry that was already shifted.
            pixelOffset = series.rbnuq;
            if (series.m_bLineVisible)
            {
                // Any leftover working line draw data is released before a new one is built into
                // rbnui.
                global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref series.rbnui);

                bool shiftOnly = false;

                // These values are captured before GetLineCoordinates runs, because that call can
                // change rbneh, rbnuo and rbnep. They are written back further down when no part
                // is drawn or a part is skipped while scrolling.
                lastValue = series.rbnuo;
                float previousLineOffset = series.rbnep;
                int previousLineCount = series.rbneh;

                bool lineChanged = false;

                // The new polyline continues the old one when the previous build produced vertices
                // or when rbneh holds the -2 marker. The flag goes to MakeLineDrawData.
                bool continueLine = previousLineCount > 0 || series.rbneh == -2;
                bool specialLine = series.IsDataBreakingEnabled();
                bool freeformOption = series.HasUserDefinedColorShapingHandler() && series is global::ElvaRo.WPF.Charting.SeriesXY.FreeformPointLineSeries;

                var segmentIndices = (global::System.Collections.Generic.List<int[]>)null;

                // This branch regenerates line geometry for the current segment. The else branch
                // only works out how far the cached geometry should move.
                if (segment == 0 & rebuildPrimary || segment == 1 & rebuildSecondary)
                {
                    // lineMode is 1 when the segment-0 layer cache is empty, 2 when the secondary
                    // list is empty, and 0 otherwise. It tells GetLineCoordinates whether it is
                    // building from nothing.
                    int lineMode = 0;
                    if (segment == 0)
                    {
                        if (series.rbnug[layerIndex].ListDrawData.Count == 0)
                        {
                            lineMode = 1;
                        }
                    }
                    else if (series.rbnuh.Count == 0)
                    {
                        lineMode = 2;
                    }
                    // Returns the polyline split into parts (arrays of pixel points).
                    // segmentIndices receives a matching array of indices for each part, used by
                    // custom coloring.
                    var lineSegments = series.GetLineCoordinates(visibleXMin, visibleXMax, rbixd, m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginRight, segment, auxValue, lineMode, pixelOffset, freeformOption, out segmentIndices, true);

                    // The line counts as changed when the vertex count stored in rbneh moved
                    // during GetLineCoordinates. Freeform series are always treated as changed.
                    lineChanged = previousLineCount != series.rbneh || series is global::ElvaRo.WPF.Charting.SeriesXY.FreeformPointLineSeries;

                    // In scrolling mode the shift is measured from the pixel offset recorded at
                    // the last build to where the last value now maps. It is rounded through
                    // CorrectMarkerSizeNoVsync when pixel rounding is enabled.
                    if (lineChanged || specialLine && series.rbnvc)
                    {
                        if (xAxis.m_bScrolled && lastValue != double.MinValue &&
                            xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling)
                        {
                            shift = xAxis.ValueToCoordPx(lastValue) - previousLineOffset;
                            if (series.m_bScrollModeShiftPixelRounding)
                            {
                                shift = CorrectMarkerSizeNoVsync(series, shift);
                            }
                        }
                    }

                    // rbnun holds the X pixel of the last vertex drawn by the previous build. It
                    // is used below to join the first new part to the end of the cached line.
                    float lastLineX = series.rbnun;

                    if (lineSegments != null && 0 < lineSegments.Count)
                    {
                        // When the axis has scale breaks in this segment, two-point parts are
                        // still drawn even if the vertex count did not change.
                        bool axisFlag = xAxis.HasScaleBreaksInRange(segment);
                        bool anyDrawn = false;
                        for (int part = 0; part < lineSegments.Count; part++)
                        {
                            PointFloat[] points = lineSegments[part];
                            if (lineChanged || axisFlag && points.Length == 2)
                            {
                                if (segment == 0)
                                {
                                    if (series.rbnug != null &&
                                        0 < series.rbnug.Count &&
                                        0 < series.rbnug[layerIndex].ListDrawData.Count)
                                    {
                                        global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref series.rbnui);
                                    }
                                }
                                else if (series.rbnuh != null &&
                                    0 < series.rbnuh.Count)
                                {
                                    global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref series.rbnui);
                                }
                                if (points != null && 1 < points.Length)
                                {
                                    anyDrawn = true;
                                    // Only the first part is joined to earlier geometry, and only
                                    // when the segment already has cached draw data.
                                    if (part == 0)
                                    {
                                        if ((segment == 0 &&
                                            series.rbnug != null &&
                                            0 < series.rbnug.Count &&
                                            0 < series.rbnug[layerIndex].ListDrawData.Count) ||
                                            (segment == 1 &&
                                            series.rbnuh != null &&
                                            0 < series.rbnuh.Count))
                                        {
                                            float offsetX = 0;
                                            if (xAxis.m_bScrolled &&
                                                xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling &&
                                                lastValue != double.MinValue)
                                            {
                                                offsetX = xAxis.ValueToCoordPx(series.rbntw) - xAxis.ValueToCoordPx(visibleXMax);

                                                // The offset plus pixelOffset is rounded half away
                                                // from zero to a whole pixel. Example: offsetX -3.2
                                                // and pixelOffset 0.4 give -2.8, then (int)(-3.3) =
                                                // -3, so offsetX becomes -3.
                                                if (series.m_bScrollModeShiftPixelRounding)
                                                {
                                                    float rounded = offsetX + pixelOffset;
                                                    if (0f <= rounded)
                                                    {
                                                        offsetX = (int)(rounded + 0.5f);
                                                    }
                                                    else
                                                    {
                                                        offsetX = (int)(rounded - 0.5f);
                                                    }
                                                }
                                            }
                                            // If the first new vertex lies within 1 px of where
                                            // the cached line's end moves to, it is snapped there
                                            // exactly, so the two pieces meet. Example: lastLineX
                                            // 400, offsetX -3 and points[0].X 396.6 differ by 0.4,
                                            // so X becomes 397.
                                            if (!series.rbnvc && !forceUpdate &&
                                                Math.Abs(points[0].X - (lastLineX + offsetX)) < 1)
                                            {
                                                points[0].X = lastLineX + offsetX;
                                            }
                                        }
                                    }
                                    // The last part records its final vertex X, which the next
                                    // call uses for the same join.
                                    if (part == lineSegments.Count - 1)
                                    {
                                        series.rbnun = points[points.Length - 1].X;
                                    }

                                    bool option1 = true;
                                    bool option2 = true;

                                    int[] breakIndices = null;

                                    // A part gets break indices only when segmentIndices has an
                                    // entry at its position.
                                    if (segmentIndices != null && segmentIndices.Count >= part + 1)
                                    {
                                        breakIndices = segmentIndices[part];
                                    }

                                    // The custom coloring hook may replace the points and break
                                    // indices through ref. It returns either null or an int array
                                    // that is passed to MakeLineDrawData as the line's colors.
                                    int[] breaks = series.NotifyCustomColoringAndShaping(ref points, segment, option1, option2, ref breakIndices);

                                    bool directPoints = true;

                                    // With custom colors on a line wider than 1, the polyline is
                                    // drawn as separate segments: coordinates and colors go
                                    // through the Tools2D Separate helpers instead of being passed
                                    // straight through. The arrays are also kept in rbnva and
                                    // rbnvb.
                                    if (breaks != null)
                                    {
                                        if (series.m_lineStyle.m_dWidth > 1.0)
                                        {
                                            directPoints = false;
                                        }

                                        series.rbnva = breaks;
                                        series.rbnvb = breakIndices;
                                    }

                                    float lineWidth = (float)series.m_lineStyle.m_dWidth;
                                    int lineColor = series.m_lineStyle.m_iColorCached;

                                    // A highlighted line is drawn 2 units wider and blended 50
                                    // toward a highlight color. Blink uses rbiwi and advances the
                                    // counter rbixa; Simple uses the default highlight gradient.
                                    // m_bIsDrawnHighlighted records whether the highlight was
                                    // applied this time.
                                    if (series.IsHighlighted())
                                    {
                                        if (series.m_mouseHighlight == Highlight.Blink)
                                        {
                                            rbixa++;
                                            lineColor = series.m_lineStyle.m_color.CalculateGradient(rbiwi, 50).ToArgb();
                                            lineWidth = (float)(series.m_lineStyle.m_dWidth + 2.0);
                                            series.m_bIsDrawnHighlighted = true;
                                        }
                                        else if (series.m_mouseHighlight == Highlight.Simple)
                                        {
                                            lineColor = series.m_lineStyle.m_color.CalculateGradient(global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.SimpleHighlightGradient), 50).ToArgb();
                                            lineWidth = (float)(series.m_lineStyle.m_dWidth + 2.0);
                                            series.m_bIsDrawnHighlighted = true;
                                        }
                                        else
                                        {
                                            series.m_bIsDrawnHighlighted = false;
                                        }
                                    }
                                    else
                                    {
                                        series.m_bIsDrawnHighlighted = false;
                                    }

                                    // The format of the first cached item is read for comparison.
                                    // For segment 0 an empty layer gives the enum's default, and
                                    // the format-change check below skips that default.
                                    global::ElvaRo.RenderingDefinitions.LineDrawDataType previousFormat = global::ElvaRo.RenderingDefinitions.LineDrawDataType.Undefined;

                                    if (segment == 0)
                                    {
                                        previousFormat = 0 < series.rbnug[layerIndex].ListDrawData.Count ? m_rd.GetDDType(series.rbnug[layerIndex].ListDrawData[0]) : default(global::ElvaRo.RenderingDefinitions.LineDrawDataType);
                                    }
                                    else
                                    {
                                        if (series.rbnuh != null &&
                                            0 < series.rbnuh.Count)
                                        {
                                            previousFormat = m_rd.GetDDType(series.rbnuh[0]);
                                        }
                                    }

                                    // MakeLineDrawData fills rbnui and returns the format it
                                    // produced. A different format from a non-default previous one
                                    // sets rbikn, which makes the next call free all cached line
                                    // data and rebuild it.
                                    if (m_rd.MakeLineDrawData(previousFormat, ref series.rbnui, directPoints ? points.ToRenderingType() : Tools2D.SeparatePolylineSegmentCoordinates(points.ToRenderingType()), specialLine, lineWidth, global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDLinePattern(series.m_lineStyle.m_enumPattern), series.m_lineStyle.m_iPatternScale, (global::ElvaRo.RenderingDefinitions.LineAntialias)series.m_lineStyle.m_enumAntiAliasing, lineColor, series.m_lineStyle.m_dashStyle, !directPoints, continueLine, directPoints ? breaks : Tools2D.SeparatePolylineSegmentColors(breaks), series is global::ElvaRo.WPF.Charting.SeriesXY.FreeformPointLineSeries) != previousFormat && previousFormat != default(global::ElvaRo.RenderingDefinitions.LineDrawDataType))
                                    {
                                        series.rbikn = true;
                                    }

                                    // The new piece is appended to the layer or secondary list.
                                    // rbnui is then set to null so that the DisposeAndNull calls
                                    // above do not dispose data the list now holds.
                                    if (segment == 0)
                                    {
                                        series.rbnug[layerIndex].AddDrawData(series.rbnui);
                                    }
                                    else
                                    {
                                        series.rbnuh.Add(series.rbnui);
                                    }

                                    series.rbnui = null;
                                }
                            }
                            else
                            {
                                // A part that is not redrawn while scrolled puts back the offset,
                                // count and last value captured before GetLineCoordinates, so the
                                // next shift is measured from the geometry that is still cached.
                                if (xAxis.m_bScrolled)
                                {
                                    series.rbnep = previousLineOffset;
                                    series.rbneh = previousLineCount;
                                    series.rbnuo = lastValue;
                                }
                            }
                        }
                        // If no part had two or more points and rbnvc is not set, the captured
                        // state is restored and lineChanged is cleared, so no merge takes place
                        // for this rebuild.
                        if (!anyDrawn && !series.rbnvc)
                        {
                            series.rbneh = previousLineCount;
                            series.rbnuo = lastValue;
                            series.rbnep = previousLineOffset;
                            lineChanged = false;
                        }
                    }
                    else if (!series.rbnvc)
                    {
                        series.rbneh = previousLineCount;
                        series.rbnuo = lastValue;
                        series.rbnep = previousLineOffset;
                        lineChanged = false;
                    }
                }
                else
                {
                    // Without a rebuild, a scrolled axis only moves the cached line. In scrolling
                    // mode the shift is how far the range minimum moved in pixels. shiftOnly
                    // routes the merge below to ShiftDataX instead of CombineDrawData.
                    if (xAxis.m_bScrolled)
                    {
                        if (xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling)
                        {
                            shift = xAxis.ValueToCoordPx(previousXMin) - xAxis.ValueToCoordPx(visibleXMin);
                            if (series.m_bScrollModeShiftPixelRounding)
                            {
                                shift = CorrectMarkerSizeNoVsync(series, shift);
                            }
                        }
                        shifted = true;
                        shiftOnly = true;
                    }
                }

                // Once the range maximum moves, the shift is recomputed from the last built
                // maximum (rbntw), replacing any earlier value. It is added to the stored offset
                // rbnep. rbnun is moved as well only when the layer holds a single item.
                if (shifted && xAxis.m_bScrolled &&
                    xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling &&
                    lastValue != double.MinValue)
                {
                    shift = xAxis.ValueToCoordPx(series.rbntw) - xAxis.ValueToCoordPx(visibleXMax);

                    series.rbnuq = pixelOffset;
                    if (series.m_bScrollModeShiftPixelRounding)
                    {
                        shift = CorrectMarkerSizeNoVsync(series, shift);
                    }
                    series.rbnep += shift;

                    if (series.rbnug[layerIndex].ListDrawData.Count == 1)
                    {
                        series.rbnun += shift;
                    }
                }

                // Any change, shift or data-breaking rebuild collapses the cached pieces into
                // merged draw data, which is appended back to the same list.
                if (lineChanged || shifted || specialLine && series.rbnvc)
                {
                    if (segment == 0)
                    {
                        global::ElvaRo.RenderingEngine.DrawData merged = null;

                        // Scrolling mode moves everything by shift. A pure shift uses ShiftDataX,
                        // and a rebuild combines the pieces with the shift applied.
                        // PutRightByDelta(layerIndex, shift) is called in both cases.
                        if (xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling)
                        {
                            if (shiftOnly)
                            {
                                merged = m_rd.ShiftDataX(series.rbnug[layerIndex].ListDrawData, shift);
                                series.PutRightByDelta(layerIndex, shift);
                            }
                            else
                            {
                                // For mitered lines wider than 1, the third CombineDrawData
                                // argument follows data breaking (false when it is enabled). Every
                                // other style passes true.
                                if (series.m_lineStyle.m_dashStyle == global::ElvaRo.RenderingDefinitions.LineJointMitering.Mitered && series.m_lineStyle.m_dWidth > 1.0)
                                {
                                    merged = m_rd.CombineDrawData(series.rbnug[layerIndex].ListDrawData, shift, !series.m_dataBreaking.m_bEnabled);
                                }
                                else
                                {
                                    merged = m_rd.CombineDrawData(series.rbnug[layerIndex].ListDrawData, shift, true);
                                }
                                series.PutRightByDelta(layerIndex, shift);
                            }
                            if (merged != null)
                            {
                                series.rbnug[layerIndex].AddDrawData(merged);
                                merged = null;
                            }
                        }
                        else
                        {
                            // Outside scrolling mode nothing moves. The vertex-buffer cache is
                            // used only for solid lines in sweeping mode with more than one page.
                            bool useCache = series.m_lineStyle.m_enumPattern == LinePattern.Solid &&
                                (xAxis.m_enumScrollMode == XAxisScrollMode.Sweeping && pageCount > 1);

                            global::ElvaRo.RenderingEngine.DrawData firstGeometry = null;
                            // Several cached pieces are combined into one and the list is cleared
                            // first, so the first item is then the whole line.
                            if (series.rbnug[layerIndex].ListDrawData.Count > 1)
                            {
                                merged = m_rd.CombineDrawData(series.rbnug[layerIndex].ListDrawData, false, true);
                                series.rbnug[layerIndex].ListDrawData.Clear();
                                if (merged != null)
                                {
                                    series.rbnug[layerIndex].AddDrawData(merged);
                                }
                            }
                            if (series.rbnug[layerIndex].ListDrawData.Count > 0)
                            {
                                firstGeometry = series.rbnug[layerIndex].ListDrawData[0];
                            }

                            // When IsDrawDataTooBigForVertexBuffer reports the first geometry too big, the cache is
                            // released and not rebuilt on this pass.
                            if (useCache && m_rd.IsDrawDataTooBigForVertexBuffer(firstGeometry))
                            {
                                useCache = false;
                                if (series.rbnut != null)
                                {
                                    m_rd.DisposeVertexBuffer(ref series.rbnut);
                                    series.rbnut = null;
                                }
                            }

                            // The vertex buffer in rbnut is reused and refilled from the first
                            // geometry, and StoreVertexBufferDataFromVertices writes a further
                            // result to rbnop.
                            if (useCache && series.rbnug[layerIndex].ListDrawData.Count > 0)
                            {
                                series.rbnut = m_rd.StoreVertexBufferDataFromVertices(series.rbnut, firstGeometry, true, out series.rbnop);
                            }
                        }
                    }
                    else
                    {
                        // The secondary segment is always combined. It is shifted only in
                        // scrolling mode, and the result is added back to rbnuh.
                        global::ElvaRo.RenderingEngine.DrawData mergedSecondary = null;
                        if (xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling)
                        {
                            mergedSecondary = m_rd.CombineDrawData(series.rbnuh, shift, true);
                        }
                        else
                        {
                            mergedSecondary = m_rd.CombineDrawData(series.rbnuh, false, true);
                        }
                        if (mergedSecondary != null)
                        {
                            series.rbnuh.Add(mergedSecondary);
                        }
                    }
                }

                // Recording visibleXMax here drives the next call's range-moved test and the shift
                // it computes from rbntw.
                series.rbnui = null;
                series.rbntw = visibleXMax;
            }
            // The point markers follow the same rebuild-or-shift pattern as the line, using their
            // own stored count (rbnty), last value (rbntv), offset (rbnup) and maximum (rbntx).
            if (series.m_bPointsVisible)
            {
                bool useLotsOfPixels = false;
                bool shiftPointsOnly = false;
                int previousPointCount = series.rbnty;
                lastValue = series.rbntv;
                float previousPointOffset = series.rbnup;
                bool pointsChanged = false;
                bool pointsShifted = false;

                if (segment == 0 & rebuildPrimary || segment == 1 & rebuildSecondary)
                {
                    // colorWork's rbexc array receives per-point colors from GetPointCoordinates.
                    // rbkmi and rbkmj are used below to blend those colors for highlighting.
                    dkamk colorWork = new dkamk();
                    ElvaRo.RenderingDefinitions.PointFloat[] pointData;
                    // pointMode is 1 when the segment-0 point cache is empty, 3 when the secondary
                    // list is empty, and 0 otherwise.
                    int pointMode = 0;
                    if (segment == 0)
                    {
                        if (series.rbnuk.Count == 0)
                        {
                            pointMode = 1;
                        }
                    }
                    else if (series.rbnul.Count == 0)
                    {
                        pointMode = 3;
                    }

                    pointData = series.GetPointCoordinates(visibleXMin, visibleXMax, rbixd, m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginRight, segment, auxValue, pointMode, pixelOffset, out colorWork.rbexc).ToRenderingType();
                    // The layer index is read again after GetPointCoordinates, and the merge below
                    // uses the value read here.
                    layerIndex = series.rbnlp();

                    // Points count as changed when GetPointCoordinates changed rbnty. Freeform
                    // series are always treated as changed.
                    pointsChanged = !(series.rbnty == previousPointCount);
                    if (series is global::ElvaRo.WPF.Charting.SeriesXY.FreeformPointLineSeries)
                    {
                        pointsChanged = true;
                    }

                    // The pixel-texture path is taken only in the default scroll mode and only
                    // with the LotsOfPixels setting.
                    if (xAxis.m_enumScrollMode == default(XAxisScrollMode))
                    {
                        useLotsOfPixels = series.m_pointsOptimization == PointsRenderOptimization.LotsOfPixels;
                    }

                    if (pointsChanged)
                    {
                        // A point shift is measured here only when the line is hidden. When the
                        // line is visible, the shift computed for the line is kept.
                        if (xAxis.m_bScrolled && lastValue != double.MinValue &&
                            !series.m_bLineVisible &&
                            xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling)
                        {
                            shift = xAxis.ValueToCoordPx(lastValue) - previousPointOffset;
                            if (series.m_bScrollModeShiftPixelRounding)
                            {
                                shift = CorrectMarkerSizeNoVsync(series, shift);
                            }
                        }

                        // Per-point coloring is off unless the series implements
                        // IPerPointColoredSeries, which then supplies the target.
                        PointColoringTarget coloringTarget = PointColoringTarget.Off;
                        if (series is global::ElvaRo.WPF.Charting.SeriesXY.IPerPointColoredSeries)
                        {
                            coloringTarget = (series as global::ElvaRo.WPF.Charting.SeriesXY.IPerPointColoredSeries).PointColoringTaget;
                        }

                        if (pointData != null)
                        {
                            // A bitmap marker gets a texture created when it has none (negative
                            // index) or when its texture has been disposed.
                            if (series.m_pointStyle.m_enumShape == Shape.Bitmap &&
                                (series.m_pointStyle.m_iBitmapResourceIndex < 0 ||
                                m_rd.IsTextureDisposed(series.m_pointStyle.m_iBitmapResourceIndex)))
                            {
                                series.m_pointStyle.m_iBitmapResourceIndex = m_rd.CreateTexture(series.m_pointStyle.m_renderingBitmap, series.m_pointStyle.m_iBitmapAlphaLevel);
                            }

                            global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref series.rbnuj);

                            // Markers are drawn as pixels for the Pixels setting, or for
                            // LotsOfPixels in any scroll mode other than the default, where the
                            // texture path is not used.
                            bool drawAsPixels = series.m_pointsOptimization == PointsRenderOptimization.Pixels ||
                                (series.m_pointsOptimization == PointsRenderOptimization.LotsOfPixels && xAxis.m_enumScrollMode != default(XAxisScrollMode));

                            if (series.IsHighlighted())
                            {
                                ElvaRo.RenderingDefinitions.ColorRD color1 = series.m_pointStyle.m_color1RD;
                                ElvaRo.RenderingDefinitions.ColorRD color2 = series.m_pointStyle.m_color2RD;
                                ElvaRo.RenderingDefinitions.ColorRD color3 = series.m_pointStyle.m_color3RD;

                                series.m_bIsDrawnHighlighted = true;

                                ElvaRo.RenderingDefinitions.ColorRD highlightColor;
                                if (series.m_mouseHighlight == Highlight.Blink)
                                {
                                    rbixa++;
                                    highlightColor = rbiwi;
                                }
                                else
                                {
                                    highlightColor = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.SimpleHighlightGradient);
                                }

                                // Each of the three marker colors is blended 50 toward the
                                // highlight color, and m_bIsDrawnHighlighted records that the
                                // highlight was drawn.
                                color1 = series.m_pointStyle.m_color1RD.CalculateGradient(highlightColor, 50);
                                color2 = series.m_pointStyle.m_color2RD.CalculateGradient(highlightColor, 50);
                                color3 = series.m_pointStyle.m_color3RD.CalculateGradient(highlightColor, 50);
                                series.m_pointStyle.rbkqz.CalculateGradient(highlightColor, 50);

                                if (coloringTarget != default(PointColoringTarget))
                                {
                                    colorWork.rbkmi = highlightColor.ToArgb();

                                    // Arrays of more than 100000 per-point colors are blended in
                                    // parallel through rbkmj. Smaller arrays are blended in a
                                    // plain loop with the same 50 blend toward rbkmi.
                                    if (colorWork.rbexc.Length > 100000)
                                    {
                                        System.Threading.Tasks.Parallel.For(0, colorWork.rbexc.Length, global::ElvaRo.LCMultiThreading.Options, colorWork.rbkmj);
                                    }
                                    else
                                    {
                                        for (int k = 0; k < colorWork.rbexc.Length; k++)
                                        {
                                            colorWork.rbexc[k] = ElvaRo.Common.InternalExtensions.InternalExtensions.CalculateGradientColor(colorWork.rbexc[k], colorWork.rbkmi, 50);
                                        }
                                    }
                                }

                                ElvaRo.RenderingDefinitions.PointShapeData pointStyle = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPointShapeData(series.m_pointStyle);
                                pointStyle.color1 = color1.ToArgb();
                                pointStyle.color2 = color2.ToArgb();
                                pointStyle.color3 = color3.ToArgb();

                                m_rd.MakeShapeListDrawData(ref series.rbnuj, pointData, pointStyle, !series.m_bUserInteraction, drawAsPixels, colorWork.rbexc, coloringTarget.ToRenderingType());
                            }
                            else
                            {
                                series.m_bIsDrawnHighlighted = false;

                                // In the LotsOfPixels path the points become an on/off pixel mask
                                // held in a texture, not shape geometry. The bounds are the
                                // segment's axis rectangle clipped to rblup, grown by 1 in width
                                // and height. The previous texture in rbnur is disposed and the
                                // width is kept in rbnuy.
                                if (useLotsOfPixels)
                                {
                                    ElvaRo.RenderingDefinitions.RectangleRD bounds;
                                    if (segment == 0)
                                    {
                                        bounds = ElvaRo.RenderingDefinitions.RectangleRD.Intersect(xAxis.m_rectPrimaryRange, m_viewXY.rblup);
                                    }
                                    else
                                    {
                                        bounds = ElvaRo.RenderingDefinitions.RectangleRD.Intersect(xAxis.m_rectSecondaryRange, m_viewXY.rblup);
                                    }
                                    bounds.Width += 1;
                                    bounds.Height += 1;
                                    series.rbnux = m_rd.CoordsToOnOffPixels(pointData, segment, bounds);

                                    global::ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(this, ref series.rbnur);
                                    series.rbnur = m_rd.CreateTexture(series.rbnux, series.m_pointStyle.m_color1RD, bounds);
                                    series.rbnuy = (int)bounds.Width;
                                }
                                else
                                {
                                    m_rd.MakeShapeListDrawData(ref series.rbnuj, pointData, global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPointShapeData(series.m_pointStyle), !series.m_bUserInteraction, drawAsPixels, colorWork.rbexc, coloringTarget.ToRenderingType());
                                }
                            }
                        }
                    }
                    else
                    {
                        // When the point count did not change while scrolled, the stored point
                        // offset is put back.
                        if (xAxis.m_bScrolled)
                        {
                            series.rbnup = previousPointOffset;
                        }
                    }
                }
                else
                {
                    // Without a rebuild, a scrolled axis shifts the markers. When the line is
                    // hidden in scrolling mode, the minimum's pixel movement is added to rbnup
                    // before rounding. shiftPointsOnly picks ShiftDataX for the merge.
                    if (xAxis.m_bScrolled)
                    {
                        if (!series.m_bLineVisible && xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling)
                        {
                            shift = xAxis.ValueToCoordPx(series.m_stat.VisibleXMin) - xAxis.ValueToCoordPx(visibleXMin);
                            series.rbnup += shift;
                            if (series.m_bScrollModeShiftPixelRounding)
                            {
                                shift = CorrectMarkerSizeNoVsync(series, shift);
                            }
                            pointsShifted = true;
                        }
                        shiftPointsOnly = true;
                        shifted = true;
                    }
                }

                // For points alone in scrolling mode, the shift is recomputed from the last built
                // maximum (rbntx) and always passed through CorrectMarkerSizeNoVsync, whatever the
                // rounding flag says.
                if (shifted && xAxis.m_bScrolled && !series.m_bLineVisible &&
                    xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling)
                {
                    shift = xAxis.ValueToCoordPx(series.rbntx) - xAxis.ValueToCoordPx(visibleXMax);
                    if (pointsShifted)
                    {
                        series.rbnuq = pixelOffset;
                    }
                    shift = CorrectMarkerSizeNoVsync(series, shift);
                }

                // Because | binds tighter than &&, this reads (changed or shifted) and rbnur < 0.
                // So shape geometry is merged only when no pixel-mask texture index is held.
                if (pointsChanged | shifted && 0 > series.rbnur)
                {
                    if (segment == 0)
                    {
                        global::ElvaRo.RenderingEngine.DrawData mergedPoints = null;
                        if (series.rbnuj != null)
                        {
                            // The newly built markers are appended first and then merged with the
                            // cached ones, shifted in scrolling mode and unshifted otherwise.
                            series.rbnuk[layerIndex].AddDrawData(series.rbnuj);
                        }
                        if (xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling)
                        {
                            if (shiftPointsOnly)
                            {
                                mergedPoints = m_rd.ShiftDataX(series.rbnuk[layerIndex].ListDrawData, shift);
                            }
                            else
                            {
                                mergedPoints = m_rd.CombineDrawData(series.rbnuk[layerIndex].ListDrawData, shift, true);
                            }
                        }
                        else
                        {
                            mergedPoints = m_rd.CombineDrawData(series.rbnuk[layerIndex].ListDrawData, false, true);
                        }
                        if (mergedPoints != null)
                        {
                            series.rbnuk[layerIndex].AddDrawData(mergedPoints);
                        }
                    }
                    else
                    {
                        if (series.rbnuj != null)
                        {
                            series.rbnul.Add(series.rbnuj);
                        }
                        global::ElvaRo.RenderingEngine.DrawData mergedSecondaryPoints = null;
                        if (xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling)
                        {
                            mergedSecondaryPoints = m_rd.CombineDrawData(series.rbnul, shift, true);
                        }
                        else
                        {
                            mergedSecondaryPoints = m_rd.CombineDrawData(series.rbnul, false, true);
                        }
                        if (mergedSecondaryPoints != null)
                        {
                            series.rbnul.Add(mergedSecondaryPoints);
                        }
                    }

                    // The working marker data now belongs to a list, so the reference is cleared
                    // and a later DisposeAndNull does not release it.
                    series.rbnuj = null;
                }

                // The points' maximum is stored for the next call's range-moved test and shift.
                series.rbntx = visibleXMax;
            }

            // Saved for the next call, which reads it as previousXMin before this line overwrites
            // it again.
            series.m_stat.VisibleXMin = visibleXMin;
        }

        /// <summary>
        /// Stock series are updated only for the X axis currently being processed, and only when
        /// visible and holding data. The method resolves the axes and Y slot, raises the
        /// before-rendering event last, and hands the range and segment to
        /// UpdateStockSeriesGeometry.
        /// </summary>
        private void UpdateStockSeriesDrawData(global::ElvaRo.WPF.Charting.SeriesXY.StockSeries series, int segment, global::ElvaRo.WPF.Charting.Axes.AxisX xAxis, double visibleXMin, double visibleXMax, double auxValue, int pageCount)
        {
            if (!series.CanHighlight(m_viewXY))
            {
                series.SetNewParent(m_viewXY);
            }

            // A missing X axis is looked up from its index, but only when the index is inside the
            // axis list. A null list counts as empty, so nothing is assigned.
            if (series.m_axisX == null && series.m_iAssignXAxisIndex >= 0)
            {
                if (series.m_iAssignXAxisIndex < (m_viewXY.m_listXAxes != null ? m_viewXY.m_listXAxes.Count : 0))
                {
                    series.m_axisX = m_viewXY.m_listXAxes[series.m_iAssignXAxisIndex];
                }
            }

            // Series bound to another X axis are skipped, so each call handles only the series of
            // the axis passed in.
            if (!series.m_bVisible || series.m_axisX != xAxis)
            {
                return;
            }
            if (series.m_iDataCount == 0)
            {
                return;
            }

            // As for point-line series, failing to resolve either axis throws a ChartException
            // rather than skipping the series.
            if (!m_viewXY.AssignSeriesXAxis(series))
            {
                throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, global::tawgm.rbqwg(80425), false);
            }

            if (!m_viewXY.AssignSeriesYAxis(series))
            {
                throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, global::tawgm.rbqwg(80363), false);
            }

            int yAxisIndex = m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes.IndexOf(series.m_axisY) : -1;

            YAxesLayout yAxesLayout = YAxesLayout.Layered;

            if (m_viewXY.m_axisLayout != null)
            {
                yAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
            }

            // In a layered layout the index is forced to 0, so the -1 check below can stop the
            // update only in other layouts.
            if (yAxesLayout == YAxesLayout.Layered)
            {
                yAxisIndex = 0;
            }

            if (yAxisIndex < 0)
            {
                return;
            }

            // Unlike the point-line path, the event is raised only after all axis checks pass.
            // Visibility and the Y axis are checked again after the handlers run.
            series.m_bCancelRendering = false;
            series.RaiseBeforeSeriesRenderingEvent(ref series.m_bCancelRendering);
            if (!series.m_bVisible || series.m_axisY == null || series.m_bCancelRendering)
            {
                return;
            }

            // Geometry is built only when none of the checks above returned early.
            UpdateStockSeriesGeometry(series, visibleXMin, visibleXMax, segment, auxValue);
        }

        #endregion Methods (2)
    }
}

/*
 * Builds and refreshes the render-ready draw data for point-line series and stock series in the XY
 * view of this chart control. UpdatePointLineSeriesDrawData runs a set of guards and then decides,
 * per side (0 is the main buffer set, 1 the secondary lists), whether to rebuild from new points
 * or only shift what is already stored. It then handles error bars, the line, and the points, in
 * that order. Each part appends fresh DrawData or merges and shifts the existing blocks
 * horizontally by a pixel amount. The series keeps its last xMax, last consumed index and last end
 * pixel between calls, and m_stat.VisibleXMin is written at the end so the next call can measure
 * how far the view moved. UpdateStockSeriesDrawData checks visibility and axis assignment and then
 * delegates to UpdateStockSeriesGeometry.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Security;
using System.Security.Permissions;
using System.Windows.Forms;
using ElvaRo;
using ElvaRo.WinForms;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using ElvaRo.RenderingEngine;
using System.Runtime.InteropServices.ComTypes;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.WinForms.Charting.Annotations;
using PointColoringTarget = ElvaRo.WPF.BindableCharting.PointColoringTarget;

namespace ElvaRo.WinForms.Charting
{
    public sealed partial class LightningChart : System.Windows.Forms.UserControl, IChartNode, IChartNodeInt
    {
        /// <summary>
        /// Updates one point-line series for one side: side 0 works on the slot buffers
        /// nauiq/nauiu, any other side on the lists nauir/nauiv. xMin and xMax are the visible X
        /// range. sweepX and the margins are passed through to the point generators. pageCount only
        /// matters for the sweeping vertex-buffer path. forceUpdate can mark main-side points as
        /// changed.
        /// </summary>
        private void UpdatePointLineSeriesDrawData(PointLineSeriesBase series, int side, double xMin, double xMax, double sweepX, int pageCount, bool forceUpdate)
        {
            // nauip is reset and then handed by reference to opjyy. If it comes back true, the
            // call ends before any buffer is touched, and VisibleXMin is not updated either.
            series.nauip = false;
            series.opjyy(ref series.nauip);
            if (series.nauip)
                return;
            // Without a renderer object there is nothing to build draw data with.
            if (this.m_rd == null)
                return;
            // A negative assigned index means the series is not attached to an axis. It is skipped
            // silently rather than raising an error.
            if (series.m_iAssignXAxisIndex < 0 || series.m_iAssignYAxisIndex < 0)
                return;
            // Makes the XY view the parent node if the series is not already attached to it,
            // before the axis-index checks that consult the view.
            if (!series.opjyo(this.m_viewXY))
                series.ChangeParentChartNode(this.m_viewXY);

            // An X axis index outside the view's axes is reported as a ChartException. A null
            // resolved axis (natkp) just returns.
            if (!this.m_viewXY.ContainsXAxisIndex(series))
                throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, gtbbp.ljpln(86048), false);
            AxisX xAxis = series.natkp;
            if (xAxis == null)
                return;
            if (series.m_iAssignXAxisIndex < 0)
                return;

            if (!this.m_viewXY.ContainsYAxisIndex(series))
                throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, gtbbp.ljpln(86114), false);
            if (series.natkq == null || series.m_iAssignYAxisIndex < 0)
                return;

            // Either flag clears both flags and frees the series' existing draw data before
            // anything else. The empty buffers that result then select the init modes further
            // down.
            if (series.nativ || series.natjp)
            {
                series.nativ = false;
                series.natjp = false;
                series.FreeDrawData(false);
            }
            bool updateMain = false;
            bool updateSecondary = false;
            PointLineSeries pointLineSeries = null;
            FreeformPointLineSeries freeformSeries = null;

            // Only the two series types that carry m_errorBarSettings can show error bars. Showing
            // either the X or the Y error is enough to enter the error-bar section.
            bool showErrorBars = false;
            if (series is PointLineSeries)
            {
                pointLineSeries = series as PointLineSeries;
                showErrorBars = pointLineSeries.m_errorBarSettings.m_bShowXError || pointLineSeries.m_errorBarSettings.m_bShowYError;
            }
            else if (series is FreeformPointLineSeries)
            {
                freeformSeries = series as FreeformPointLineSeries;
                showErrorBars = freeformSeries.m_errorBarSettings.m_bShowXError || freeformSeries.m_errorBarSettings.m_bShowYError;
            }

            // A forced update only marks the main side as changed, and only when navbn on the X
            // axis is zero or more.
            if (forceUpdate && side == 0)
            {
                if (0 <= xAxis.navbn)
                    series.m_aHasPointsChangedSinceLastDrawdataUpdate[side] = true;
            }
            // The per-side change flag is consumed here. The next call rebuilds only if new points
            // set it again.
            if (series.m_aHasPointsChangedSinceLastDrawdataUpdate[side])
            {
                if (side == 0)
                    updateMain = true;
                else
                    updateSecondary = true;
                series.m_aHasPointsChangedSinceLastDrawdataUpdate[side] = false;
            }
            // Records whether the rebuild comes from changed points, before later checks can also
            // set updateMain. The scrolling branch uses it to avoid adding a shift-triggered
            // rebuild on top of a data-driven one.
            bool pointsChanged = updateMain;


            if (xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling && xAxis.ScrollPosition != 0)
                this.m_rd.ChangeGeometryShader();

            // Slot index into the nauiq and nauiu buffer arrays. It is read again after
            // GetRenderData in the points section.
            int bufferIndex = series.GetSpatialIndexSlot();
            // An empty slot for a visible line or for visible points forces a full rebuild of the
            // main side, even when no points changed.
            if ((series.m_bLineVisible && series.nauiq != null && series.nauiq[bufferIndex].paodn.Count == 0)
                || (series.m_bPointsVisible && series.nauiu != null && series.nauiu[bufferIndex].paodn.Count == 0))
                updateMain = true;
            // shift == 1 means the stored blocks must be moved horizontally in this call, either
            // alone or together with new data.
            int shift = 0;
            // Because && binds tighter than ||, the error-bar clause counts only when error bars
            // are shown, the series is a PointLineSeries, its nauhu differs from xMax, nauci is
            // below natwq - 1 and navbp is set. The line and points clauses need only visibility
            // plus a changed stored xMax.
            if ((series.m_bLineVisible && xMax != series.nauig) || (series.m_bPointsVisible && xMax != series.nauih || showErrorBars && pointLineSeries != null && xMax != pointLineSeries.nauhu && series.nauci < series.natwq - 1 && xAxis.navbp))
            {
                if (xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling)
                {
                    // A pending naucp request is served once: it shifts and rebuilds, then clears
                    // the flag.
                    if (series.naucp)
                    {
                        shift = 1;
                        updateMain = true;
                        series.naucp = false;
                    }
                    else if ((series.nauci < series.natwq - 1 && series.m_bLineVisible)
                        || (series.nauii < series.natwq - 1 && series.m_bPointsVisible))
                        if (!pointsChanged)
                        {
                            // Reached only in scrolling mode when the last consumed index of a
                            // visible line (nauci) or of visible points (nauii) is below natwq -
                            // 1, and the points did not change. The new xMax alone then asks for a
                            // shift and a rebuild.
                            shift = 1;
                            updateMain = true;
                        }
                }
            }
            // The index is -1 when the view has no Y-axis list or the series' natkq is not in it,
            // and the series is then skipped.
            int yAxisIndex = this.m_viewXY.m_listYAxes != null ? this.m_viewXY.m_listYAxes.IndexOf(series.natkq) : -1;
            if (yAxisIndex < 0)
                return;

            // The not-found check runs before this override. In Layered layout, a series whose Y
            // axis is missing from the list still returns, and every other series uses index 0.
            YAxesLayout viewLayout = YAxesLayout.Layered;
            if (this.m_viewXY.m_axisLayout != null)
                viewLayout = this.m_viewXY.m_axisLayout.m_YAxesLayout;
            if (viewLayout == YAxesLayout.Layered)
                yAxisIndex = 0;
            float shiftPixels = 0;
            double lastX = 0;
            // The value stored by the previous call. It is compared with the new xMin to get the
            // pixel shift when nothing is rebuilt.
            double previousVisibleXMin = series.m_stat.VisibleXMin;

            float pixelOffset;
            bool continuous;

            if (showErrorBars)
            {
                // errorInitMode is 0 for an incremental update, 1 when the main X-error list naudm
                // is empty on side 0, and 2 when naudn is empty on side 1. It is passed to
                // CreateErrorBarDrawData.
                int errorInitMode = 0;
                pointLineSeries = series as PointLineSeries;
                freeformSeries = series as FreeformPointLineSeries;


                if ((side == 0 && updateMain) || (side == 1 && updateSecondary))
                {
                    if (pointLineSeries != null)
                    {
                        // Point-line series take their last error-bar X from nauhs. Freeform
                        // series use 0, so their shift step is never skipped by the
                        // double.MinValue test.
                        lastX = pointLineSeries.nauhs;

                        if (side == 0)
                        {
                            if (pointLineSeries.naudm.Count == 0)
                                errorInitMode = 1;

                        }
                        else if (pointLineSeries.naudn.Count == 0)
                            errorInitMode = 2;
                    }
                    else if (freeformSeries != null)
                    {
                        lastX = 0;

                        if (side == 0)
                        {
                            if (freeformSeries.naudm.Count == 0)
                                errorInitMode = 1;
                        }
                        else if (freeformSeries.naudn.Count == 0)
                            errorInitMode = 2;
                    }

                    // The X-error (naudm) and Y-error (naudo) lists are each collapsed by
                    // ShiftDataX into one DrawData that replaces the list. Example: if xqrne gives
                    // 500 for the stored nauhu and 520 for xMax, errorShift is -20 and the old
                    // bars move by -20.
                    if (xAxis.navbp && lastX != double.MinValue)
                    {
                        if (pointLineSeries != null)
                        {
                            float errorShift = xAxis.xqrne(pointLineSeries.nauhu, false, null) - xAxis.xqrne(xMax, false, null);
                            DrawData xErrors = this.m_rd.ShiftDataX(new List<DrawData>(pointLineSeries.naudm), errorShift);
                            pointLineSeries.naudm.Clear();
                            pointLineSeries.naudm.Add(xErrors);
                            DrawData yErrors = this.m_rd.ShiftDataX(new List<DrawData>(pointLineSeries.naudo), errorShift);
                            pointLineSeries.naudo.Clear();
                            pointLineSeries.naudo.Add(yErrors);
                        }
                        else if (freeformSeries != null)
                        {
                            // Freeform series pass a zero shift, so this only merges each error
                            // list into a single block without moving it.
                            float noShift = 0;
                            DrawData xErrors = this.m_rd.ShiftDataX(new List<DrawData>(freeformSeries.naudm), noShift);
                            freeformSeries.naudm.Clear();
                            freeformSeries.naudm.Add(xErrors);

                            DrawData yErrors = this.m_rd.ShiftDataX(new List<DrawData>(freeformSeries.naudo), noShift);
                            freeformSeries.naudo.Clear();
                            freeformSeries.naudo.Add(yErrors);
                        }
                    }

                    // New error bars are built only after the old ones have been shifted and
                    // merged, so they join data already at its new position.
                    this.CreateErrorBarDrawData(series, xMin, xMax, side, sweepX, yAxisIndex, errorInitMode);
                }
                else
                {
                    // Without a rebuild the bars are only shifted. The shift is measured from the
                    // line's stored xMax (nauig) if the line is visible, else from the points'
                    // stored xMax (nauih).
                    float errorShift;
                    if (series.m_bLineVisible)
                    {
                        lastX = series.nauiy;
                        errorShift = xAxis.xqrne(series.nauig, false, null) - xAxis.xqrne(xMax, false, null);
                    }
                    else
                    {
                        lastX = series.nauif;
                        errorShift = xAxis.xqrne(series.nauih, false, null) - xAxis.xqrne(xMax, false, null);
                    }

                    if (xAxis.navbp && lastX != double.MinValue)
                    {
                        if (pointLineSeries != null)
                        {
                            DrawData xErrors = this.m_rd.ShiftDataX(new List<DrawData>(pointLineSeries.naudm), errorShift);
                            pointLineSeries.naudm.Clear();
                            pointLineSeries.naudm.Add(xErrors);
                            DrawData yErrors = this.m_rd.ShiftDataX(new List<DrawData>(pointLineSeries.naudo), errorShift);
                            pointLineSeries.naudo.Clear();
                            pointLineSeries.naudo.Add(yErrors);
                        }
                        else if (freeformSeries != null)
                        {
                            DrawData xErrors = this.m_rd.ShiftDataX(new List<DrawData>(freeformSeries.naudm), errorShift);
                            freeformSeries.naudm.Clear();
                            freeformSeries.naudm.Add(xErrors);
                            DrawData yErrors = this.m_rd.ShiftDataX(new List<DrawData>(freeformSeries.naudo), errorShift);
                            freeformSeries.naudo.Clear();
                            freeformSeries.naudo.Add(yErrors);
                        }

                    }
                }

                if (pointLineSeries != null)
                {
                    // Stores xMax for the error-bar change test in the next call. Freeform series
                    // keep no such value here.
                    pointLineSeries.nauhu = xMax;
                }
            }

            // nauja carries the sub-pixel remainder between calls. It is fed to the generators and
            // to the rounding of the first-segment anchor.
            pixelOffset = series.nauja;
            continuous = false;
            if (series.m_bLineVisible)
            {
                // Any unattached line DrawData left over is disposed, so MakeLineDrawData starts
                // from null.
                DrawData.DisposeAndNull(ref series.nauis);
                bool shiftOnly = false;

                lastX = series.nauiy;
                float previousEndX = series.naucq;
                int previousIndex = series.nauci;
                bool indexChanged = false;

                // previousIndex equals nauci at this point, so this is true when the previous
                // index is positive or exactly -2. It decides whether MakeLineDrawData joins the
                // new line to the earlier one.
                bool connectToPrevious = (previousIndex > 0 || series.nauci == -2);
                bool redrawWhenFlagged = series.IsDataBreakingEnabled();

                // Segment splitting is requested from uqrxm only when a custom coloring handler
                // exists and the series is one of the three listed types.
                bool splitSegments = series.HasCustomColoringHandler() && (series is FreeformPointLineSeries || series is PointLineSeries || series is SampleDataSeries);

                if ((side == 0 && updateMain) || (side == 1 && updateSecondary))
                {
                    // initMode is 0 for incremental, 1 when the main slot has no blocks, and 2
                    // when the secondary list nauir is empty.
                    int initMode = 0;
                    if (side == 0)
                    {
                        if (series.nauiq[bufferIndex].paodn.Count == 0)
                            initMode = 1;
                    }
                    else if (series.nauir.Count == 0)
                        initMode = 2;

                    List<int[]> segmentStarts = null;
                    List<int[]> segmentEnds = null;
                    // uqrxm returns the new line segments and, when splitting, the matching start
                    // and end index arrays. The comparison below relies on it having advanced
                    // series.nauci.
                    List<RenderingDefinitions.PointFloat[]> segments = series.uqrxm(xMin, xMax, this.lmtct, this.m_viewXY.m_iMarginLeft, this.m_viewXY.m_iMarginRight, side, sweepX, initMode, pixelOffset, splitSegments, out segmentStarts, out segmentEnds, true);

                    // Freeform series count as changed on every rebuild, because their index does
                    // not show whether new points were consumed.
                    indexChanged = previousIndex != series.nauci || series is FreeformPointLineSeries;
                    if (indexChanged || (redrawWhenFlagged && series.naujo))
                    {
                        // The shift is the distance from the stored end pixel (naucq) to where
                        // xqrne now places the old last X. It is optionally rounded with carry
                        // into nauja.
                        if (xAxis.navbp && lastX != double.MinValue && xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling)
                        {
                            shiftPixels = xAxis.xqrne(lastX, false, null) - previousEndX;
                            if (series.m_bScrollModeShiftPixelRounding)
                                shiftPixels = this.RoundWithCarry(series, shiftPixels);
                        }
                    }
                    continuous = series.naujo;
                    // End X of the last segment drawn in an earlier call. The first new segment is
                    // anchored to it.
                    float lastEndX = series.nauix;
                    if (segments != null && 0 < segments.Count)
                    {
                        // On a broken-scale axis, two-point segments are drawn even when the index
                        // did not change.
                        bool edgeAxis = xAxis.IsBrokenScale(side);
                        bool anyDrawn = false;
                        for (int segment = 0; segment < segments.Count; segment++)
                        {
                            RenderingDefinitions.PointFloat[] points = segments[segment];
                            if (indexChanged || (edgeAxis && points.Length == 2))
                            {
                                if (side == 0)
                                {
                                    if (series.nauiq != null &&
                                        0 < series.nauiq.Count &&
                                        0 < series.nauiq[bufferIndex].paodn.Count)
                                        DrawData.DisposeAndNull(ref series.nauis);
                                }
                                else if (series.nauir != null && 0 < series.nauir.Count)
                                    DrawData.DisposeAndNull(ref series.nauis);

                                // A segment needs at least two points to make a line. Shorter ones
                                // are neither drawn nor counted in anyDrawn.
                                if (points != null && 1 < points.Length)
                                {
                                    anyDrawn = true;
                                    // Only the first segment can touch data already in the buffer,
                                    // so only it is snapped to the previous end.
                                    if (segment == 0)
                                    {
                                        if ((side == 0 && series.nauiq != null
                                            && 0 < series.nauiq.Count
                                            && 0 < series.nauiq[bufferIndex].paodn.Count)
                                            || (side == 1 && series.nauir != null
                                            && 0 < series.nauir.Count))
                                        {
                                            // Rounding is half away from zero after adding the
                                            // carry. Example: offset -3.4 with pixelOffset 0.6
                                            // gives -2.8, then (int)(-3.3) = -3. Offset 2.3 with
                                            // 0.5 gives (int)(3.3) = 3.
                                            float offset = 0;
                                            if (xAxis.navbp && xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling && lastX != double.MinValue)
                                            {
                                                offset = xAxis.xqrne(series.nauig, false, null) - xAxis.xqrne(xMax, false, null);
                                                if (series.m_bScrollModeShiftPixelRounding)
                                                {
                                                    float rounded = offset + pixelOffset;
                                                    if (0 <= rounded)
                                                        offset = (int)(rounded + 0.5f);
                                                    else
                                                        offset = (int)(rounded - 0.5f);

                                                }
                                            }
                                            // Where the stored end lands after this call's shift.
                                            // A first point within 1 px of it is moved onto it, so
                                            // there is no seam.
                                            float anchorX = lastEndX + offset;
                                            // if drawing line 1px and first point has 'anchored' X position (point was discarded..), change also next points.
                                            if (!series.naujo && !forceUpdate && Math.Abs(points[0].X - anchorX) < 1)
                                            {
                                                // Moves the leading run of points that share the
                                                // first X. Example: X values 100.4, 100.4, 101 with
                                                // anchorX 100 become 100, 100, 101, and the loop
                                                // stops at the first differing X.
                                                float firstX = points[0].X;
                                                points[0].X = anchorX;
                                                for (int k = 1; k < points.Length; k++)
                                                {
                                                    if (points[k].X != firstX)
                                                        break;
                                                    points[k].X = anchorX;
                                                }
                                            }
                                        }
                                    }
                                    // The last point of the last segment becomes the anchor for
                                    // the next call.
                                    if (segment == segments.Count - 1)
                                        series.nauix = points[points.Length - 1].X;

                                    bool clipStart = true;
                                    bool clipEnd = true;
                                    int[] starts = null;
                                    int[] ends = null;
                                    // Start and end arrays exist only when uqrxm produced them for
                                    // this segment. Otherwise both stay null.
                                    if (segmentStarts != null && segmentStarts.Count >= segment + 1)
                                    {
                                        starts = segmentStarts[segment];
                                        ends = segmentEnds[segment];
                                    }
                                    // The points and the start/end arrays are passed by reference
                                    // and may be rewritten. A non-null return is the list of gap
                                    // indices.
                                    int[] gapIndices = series.ApplyCustomColoringAndShaping(ref points, side, clipStart, clipEnd, ref starts, ref ends);

                                    // With gaps and a width above 1, the points and the gap
                                    // indices are first converted by Tools2D.SegmentsToLines and
                                    // IndicesToLines before the line is built.
                                    bool fixLines = true;
                                    if (gapIndices != null)
                                    {
                                        if (series.m_lineStyle.m_dWidth > 1)
                                            fixLines = false;
                                        series.naujl = gapIndices;
                                        series.naujm = starts;
                                    }

                                    // draw lines
                                    float lineWidth = (float)series.m_lineStyle.m_dWidth;
                                    int lineColor = series.m_lineStyle.natjm;
                                    // Highlighting blends the line color 50 toward a highlight
                                    // color and widens the line by 2. Blink also advances lmtcq
                                    // and uses lmtby. natjj records whether a highlighted look was
                                    // applied.
                                    if (series.IsHighlighted())
                                    {
                                        if (series.m_mouseHighlight == Highlight.Blink)
                                        {
                                            this.lmtcq++;
                                            lineColor = series.m_lineStyle.natja.CalculateGradient(this.lmtby, 50).ToArgb();
                                            lineWidth = (float)(series.m_lineStyle.m_dWidth + 2);
                                            series.natjj = true;
                                        }
                                        else if (series.m_mouseHighlight == Highlight.Simple)
                                        {
                                            lineColor = series.m_lineStyle.natja.CalculateGradient(ChartExtensions.ColorToRD(DefaultColors.SimpleHighlightGradient), 50).ToArgb();
                                            lineWidth = (float)(series.m_lineStyle.m_dWidth + 2);
                                            series.natjj = true;
                                        }
                                        else
                                            series.natjj = false;
                                    }
                                    else
                                        series.natjj = false;


                                    // Builds the segment into series.nauis with the style's dash,
                                    // scale, antialiasing and joint settings, passing
                                    // connectToPrevious and the gap indices.
                                    this.m_rd.MakeLineDrawData(ElvaRo.RenderingDefinitions.LineDrawDataType.Undefined, ref series.nauis, fixLines ? points : Tools2D.SegmentsToLines(points), false, lineWidth, ChartExtensions.ToLineDash(series.m_lineStyle.m_enumPattern), series.m_lineStyle.m_iPatternScale, (ElvaRo.RenderingDefinitions.LineAntialias)series.m_lineStyle.m_enumAntiAliasing, lineColor, series.m_lineStyle.natjn, false, connectToPrevious, fixLines ? gapIndices : Tools2D.IndicesToLines(gapIndices));

                                    // Side 0 puts the block into the slot through jdtsm, and other
                                    // sides append it to nauir. Clearing nauis afterwards leaves
                                    // the block owned by the buffer, so it is not disposed on the
                                    // next call.
                                    if (side == 0)
                                        series.nauiq[bufferIndex].jdtsm(series.nauis);
                                    else
                                        series.nauir.Add(series.nauis);
                                    series.nauis = null;
                                }
                            }
                            else if (xAxis.navbp)
                            {
                                // A segment that was neither changed nor an edge pair rolls the
                                // end pixel, index and last X back to their values before uqrxm.
                                series.naucq = previousEndX;
                                series.nauci = previousIndex;
                                series.nauiy = lastX;
                            }
                        }
                        // If no segment had two points and naujo is not set, the state is rolled
                        // back and indexChanged cleared, so the merge step below runs only for a
                        // shift or for data breaking.
                        if (!anyDrawn)
                        {
                            if (!series.naujo)
                            {
                                series.nauci = previousIndex;
                                series.nauiy = lastX;
                                series.naucq = previousEndX;
                                indexChanged = false;
                            }
                        }

                    }
                    else
                    {
                        if (!series.naujo)
                        {
                            series.nauci = previousIndex;
                            series.nauiy = lastX;
                            series.naucq = previousEndX;
                            indexChanged = false;
                        }
                    }
                }
                else
                {
                    // With no rebuild, the line is only shifted by how far xMin moved since the
                    // previous call, and shiftOnly selects ShiftDataX instead of CombineDrawData
                    // below.
                    if (xAxis.navbp)
                    {
                        if (xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling)
                        {
                            shiftPixels = xAxis.xqrne(previousVisibleXMin, false, null) - xAxis.xqrne(xMin, false, null);
                            if (series.m_bScrollModeShiftPixelRounding)
                                shiftPixels = this.RoundWithCarry(series, shiftPixels);
                        }
                        shift = 1;
                        shiftOnly = true;
                    }
                }
                // When a shift is pending in scrolling mode, the amount is recomputed from the
                // stored xMax (nauig) to the new one, replacing earlier values. The stored end
                // pixel then moves with it, and nauix moves too only when the slot holds one
                // block.
                if (shift == 1 && xAxis.navbp && xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling)
                {
                    if (lastX != double.MinValue)
                    {
                        shiftPixels = xAxis.xqrne(series.nauig, false, null) - xAxis.xqrne(xMax, false, null);
                        series.nauja = pixelOffset;
                        if (series.m_bScrollModeShiftPixelRounding)
                            shiftPixels = this.RoundWithCarry(series, shiftPixels);
                        series.naucq += shiftPixels;
                        if (series.nauiq[bufferIndex].paodn.Count == 1)
                            series.nauix += shiftPixels;
                    }
                }
                // Merging happens when new data arrived, a shift is pending, or data breaking is
                // on and naujo is set.
                if (indexChanged || shift > 0 || (redrawWhenFlagged && series.naujo))
                {
                    if (side == 0)
                    {
                        DrawData merged = null;

                        if (xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling)
                        {
                            // A pure shift moves the slot's blocks with ShiftDataX. mdmdf receives
                            // the same pixel shift for the slot.
                            if (shiftOnly)
                            {
                                merged = this.m_rd.ShiftDataX(series.nauiq[bufferIndex].paodn, shiftPixels);
                                series.mdmdf(bufferIndex, shiftPixels);
                            }
                            else
                            {
                                // For mitered joints wider than 1 px, the third CombineDrawData
                                // argument is the negation of m_dataBreaking.m_bEnabled. In every
                                // other case it is true.
                                if (series.m_lineStyle.natjn == ElvaRo.RenderingDefinitions.LineJointMitering.Mitered && series.m_lineStyle.m_dWidth > 1)
                                    merged = this.m_rd.CombineDrawData(series.nauiq[bufferIndex].paodn, shiftPixels, !series.m_dataBreaking.m_bEnabled);
                                else
                                    merged = this.m_rd.CombineDrawData(series.nauiq[bufferIndex].paodn, shiftPixels, true);
                                series.mdmdf(bufferIndex, shiftPixels);
                            }
                            // The merged block returned by the renderer is placed back into the
                            // slot through jdtsm.
                            if (merged != null)
                            {
                                series.nauiq[bufferIndex].jdtsm(merged);
                                merged = null;
                            }
                        }
                        else
                        {
                            // The sweep vertex buffer is used only for solid lines in sweeping
                            // mode when there is more than one page.
                            bool useSweepGap = series.m_lineStyle.m_enumPattern == LinePattern.Solid && (xAxis.m_enumScrollMode == XAxisScrollMode.Sweeping && pageCount > 1);

                            DrawData firstBlock = null;

                            // Several blocks are collapsed into one, so that firstBlock below is
                            // the whole line.
                            if (series.nauiq[bufferIndex].paodn.Count > 1)
                            {
                                merged = this.m_rd.CombineDrawData(series.nauiq[bufferIndex].paodn, false, true);
                                series.nauiq[bufferIndex].paodn.Clear();
                                if (merged != null)
                                {
                                    series.nauiq[bufferIndex].jdtsm(merged);
                                }
                            }
                            if (series.nauiq[bufferIndex].paodn.Count > 0)
                                firstBlock = series.nauiq[bufferIndex].paodn[0];

                            // A block too large for one vertex buffer turns the sweep path off and
                            // disposes any buffer already held in naujd.
                            if (useSweepGap && this.m_rd.IsDrawDataTooBigForVertexBuffer(firstBlock))
                            {
                                useSweepGap = false;
                                if (series.naujd != null)
                                {
                                    this.m_rd.DisposeVertexBuffer(ref series.naujd);
                                    series.naujd = null;
                                }
                            }
                            if (useSweepGap && series.nauiq[bufferIndex].paodn.Count > 0)
                            {
                                // Fills or reuses naujd from the first block. The renderer also
                                // writes naugr.
                                series.naujd = this.m_rd.StoreVertexBufferDataFromVertices(series.naujd, firstBlock, true, out series.naugr);
                            }

                        }
                    }
                    else
                    {
                        // The secondary side keeps a plain list. The combined result is appended
                        // to nauir instead of replacing it here.
                        DrawData mergedSecondary = null;

                        if (xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling)
                            mergedSecondary = this.m_rd.CombineDrawData(series.nauir, shiftPixels, true);
                        else
                            mergedSecondary = this.m_rd.CombineDrawData(series.nauir, false, true);
                        if (mergedSecondary != null)
                            series.nauir.Add(mergedSecondary);

                    }

                }

                // nauig is compared with xMax on the next call to detect a moved range.
                series.nauis = null;
                series.nauig = xMax;
            }

            if (series.m_bPointsVisible)
            {
                bool pixelBitmap = false;
                bool shiftPointsOnly = false;

                // Snapshot of the points' index, last X and end pixel, so the update can be
                // measured or rolled back.
                int previousPointIndex = series.nauii;
                lastX = series.nauif;

                float previousPointEndX = series.nauiz;
                bool pointsUpdated = false;

                bool shiftedNow = false;

                if ((side == 0 && updateMain) || (side == 1 && updateSecondary))
                {
                    int[] pointColors;

                    // pointInitMode is 1 when the main slot has no blocks and 3 when the secondary
                    // list nauiv is empty. This differs from the line section's 2.
                    int pointInitMode = 0;
                    if (side == 0)
                    {
                        if (series.nauiu[bufferIndex].paodn.Count == 0)
                            pointInitMode = 1;
                    }
                    else
                    {
                        if (series.nauiv.Count == 0)
                            pointInitMode = 3;
                    }


                    // Returns the point coordinates to draw and, through pointColors, the
                    // per-point colors used for coloring and highlighting.
                    RenderingDefinitions.PointFloat[] pointsToDraw = series.GetRenderData(xMin, xMax, this.lmtct, this.m_viewXY.m_iMarginLeft, this.m_viewXY.m_iMarginRight, side, sweepX, pointInitMode, pixelOffset, out pointColors);

                    // The buffer index is read again because GetRenderData may have switched buffers.
                    bufferIndex = series.GetSpatialIndexSlot();
                    // Points count as updated when GetRenderData advanced nauii. Freeform series
                    // count as updated on every rebuild.
                    pointsUpdated = (series.nauii != previousPointIndex);

                    if (series is FreeformPointLineSeries)
                        pointsUpdated = true;

                    // In scrolling mode, LotsOfPixels selects the on/off pixel texture path
                    // instead of shape draw data.
                    if (xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling)
                        pixelBitmap = series.m_pointsOptimization == PointsRenderOptimization.LotsOfPixels;
                    if (pointsUpdated)
                    {
                        // The points compute their own shift only when the line is hidden.
                        // Otherwise they reuse the shiftPixels the line section set.
                        if (xAxis.navbp && lastX != double.MinValue && !series.m_bLineVisible)
                        {
                            if (xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling)
                            {
                                shiftPixels = xAxis.xqrne(lastX, false, null) - previousPointEndX;
                                if (series.m_bScrollModeShiftPixelRounding)
                                    shiftPixels = this.RoundWithCarry(series, shiftPixels);
                            }
                        }

                        // Per-point coloring applies only to series implementing
                        // IPerPointColoredSeries. Others stay Off.
                        PointColoringTarget coloringTarget = PointColoringTarget.Off;
                        if (series is IPerPointColoredSeries)
                            coloringTarget = ((IPerPointColoredSeries)series).PointColoringTaget;

                        if (pointsToDraw != null)
                        {
                            // A bitmap point shape needs a live texture, so a new one is created
                            // when the stored id is negative or the renderer reports it disposed.
                            if (series.m_pointStyle.m_enumShape == Shape.Bitmap)
                            {
                                if (series.m_pointStyle.m_iTextureResourceImage < 0 || this.m_rd.IsTextureDisposed(series.m_pointStyle.m_iTextureResourceImage))
                                    series.m_pointStyle.m_iTextureResourceImage = this.m_rd.CreateTexture(series.m_pointStyle.m_bitmapImageRd, series.m_pointStyle.m_iBitmapAlphaLevel);
                            }

                            DrawData.DisposeAndNull(ref series.nauit);
                            // Points render as pixels for the Pixels option, or for LotsOfPixels
                            // outside scrolling mode, where the texture path is not used.
                            bool asPixels = series.m_pointsOptimization == PointsRenderOptimization.Pixels || (series.m_pointsOptimization == PointsRenderOptimization.LotsOfPixels && xAxis.m_enumScrollMode != XAxisScrollMode.Scrolling);

                            // All three style colors are blended 50 toward the highlight color.
                            // Blink also advances lmtcq and uses lmtby.
                            if (series.IsHighlighted())
                            {
                                series.natjj = true;

                                ColorRD highlightColor;
                                if (series.m_mouseHighlight == Highlight.Blink)
                                {
                                    this.lmtcq++;
                                    highlightColor = this.lmtby;
                                }
                                else
                                {
                                    highlightColor = ChartExtensions.ColorToRD(DefaultColors.SimpleHighlightGradient);
                                }
                                ColorRD fillColor = series.m_pointStyle.m_color1.CalculateGradient(highlightColor, 50);
                                ColorRD borderColor = series.m_pointStyle.m_color2.CalculateGradient(highlightColor, 50);
                                ColorRD secondFillColor = series.m_pointStyle.m_color3.CalculateGradient(highlightColor, 50);

                                if (coloringTarget != PointColoringTarget.Off)
                                {
                                    // Per-point colors are blended the same way. Above 100000
                                    // entries the work is split with Parallel.For.
                                    int highlightArgb = highlightColor.ToArgb();
                                    if (100000 < pointColors.Length)
                                    {
                                        Parallel.For(0, pointColors.Length, SM.DefaultParallelOptions, k => pointColors[k] = ChartExtensions.BlendPacked(pointColors[k], highlightArgb, 50));
                                    }
                                    else
                                    {
                                        for (int k = 0; k < pointColors.Length; k++)
                                            pointColors[k] = ChartExtensions.BlendPacked(pointColors[k], highlightArgb, 50);
                                    }
                                }

                                // The shape settings come from the style, with the three blended
                                // colors replacing the originals.
                                PointShapeData pointStyleData = ChartExtensions.ToShapeSettings(series.m_pointStyle);
                                pointStyleData.color1 = fillColor.ToArgb();
                                pointStyleData.color2 = borderColor.ToArgb();
                                pointStyleData.color3 = secondFillColor.ToArgb();
                                this.m_rd.MakeShapeListDrawData(ref series.nauit, pointsToDraw, pointStyleData, !series.m_bUserInteraction, asPixels, pointColors, coloringTarget);

                            }
                            else
                            {
                                series.natjj = false;
                                if (pixelBitmap)
                                {
                                    // The texture area is the X axis rectangle (navbl for side 0,
                                    // navbm otherwise) clipped to the view's natrc, then grown by
                                    // 1 in each direction so the last pixel row and column fit.
                                    RectangleRD area;
                                    if (side == 0)
                                    {
                                        //left
                                        area = RectangleRD.Intersect(xAxis.navbl, this.m_viewXY.natrc);
                                    }
                                    else
                                    {
                                        //bottom
                                        area = RectangleRD.Intersect(xAxis.navbm, this.m_viewXY.natrc);
                                    }
                                    area.Width += 1;
                                    area.Height += 1;
                                    series.nauji = this.m_rd.CoordsToOnOffPixels(pointsToDraw, side, area);

                                    // The previous points texture is released before a new one is
                                    // created from the on/off pixels. naujj stores the texture
                                    // width.
                                    ChartExtensions.ReleaseRendererObject(this, ref series.m_iPointsResourceId);
                                    series.m_iPointsResourceId = this.m_rd.CreateTexture(series.nauji, series.m_pointStyle.m_color1, area);
                                    series.naujj = (int)area.Width;
                                }
                                else
                                {
                                    this.m_rd.MakeShapeListDrawData(ref series.nauit, pointsToDraw, ChartExtensions.ToShapeSettings(series.m_pointStyle), !series.m_bUserInteraction, asPixels, pointColors, coloringTarget);
                                }
                            }
                        }

                    }
                    else if (xAxis.navbp)
                    {
                        // No new points: the stored end pixel is put back to its value before
                        // GetRenderData.
                        series.nauiz = previousPointEndX;
                    }
                }
                else
                {
                    // With no rebuild, only a shift is prepared. The pixel amount is computed here
                    // only when the line is hidden, and nauiz advances by the unrounded amount
                    // before rounding.
                    if (xAxis.navbp)
                    {
                        if (!series.m_bLineVisible)
                        {
                            if (xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling)
                            {
                                shiftPixels = xAxis.xqrne(series.m_stat.VisibleXMin, false, null) - xAxis.xqrne(xMin, false, null);
                                series.nauiz += shiftPixels;
                                if (series.m_bScrollModeShiftPixelRounding)
                                    shiftPixels = this.RoundWithCarry(series, shiftPixels);
                                shiftedNow = true;
                            }
                        }
                        shiftPointsOnly = true;

                        shift = 1;
                    }
                }
                // With the line hidden in scrolling mode, the shift is recomputed from nauih to
                // xMax. Here it is always rounded with carry, whatever
                // m_bScrollModeShiftPixelRounding says.
                if (shift == 1 && xAxis.navbp && !series.m_bLineVisible)
                {
                    if (xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling)
                    {
                        shiftPixels = xAxis.xqrne(series.nauih, false, null) - xAxis.xqrne(xMax, false, null);
                        if (shiftedNow)
                            series.nauja = pixelOffset;
                        shiftPixels = this.RoundWithCarry(series, shiftPixels);
                    }

                }
                // When the texture path holds a resource (m_iPointsResourceId not negative), the
                // shape blocks are not merged or shifted.
                if (pointsUpdated || shift > 0)
                {
                    if (0 > series.m_iPointsResourceId)
                    {
                        if (side == 0)
                        {
                            // Update circular buffer or the rewriting tmpPoints array, to start from the beginning
                            DrawData merged = null;
                            // The fresh block joins the slot first, so the merge or shift that
                            // follows includes it.
                            if (series.nauit != null)
                                series.nauiu[bufferIndex].jdtsm(series.nauit);

                            if (xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling)
                            {
                                if (shiftPointsOnly)
                                {
                                    merged = this.m_rd.ShiftDataX(series.nauiu[bufferIndex].paodn, shiftPixels);
                                }
                                else
                                {
                                    merged = this.m_rd.CombineDrawData(series.nauiu[bufferIndex].paodn, shiftPixels, true);
                                }
                            }
                            else
                                merged = this.m_rd.CombineDrawData(series.nauiu[bufferIndex].paodn, false, true);
                            if (merged != null)
                                series.nauiu[bufferIndex].jdtsm(merged);
                        }
                        else
                        {
                            // The secondary side appends the new block to nauiv and then appends
                            // the combined result.
                            if (series.nauit != null)
                                series.nauiv.Add(series.nauit);

                            DrawData mergedSecondary = null;
                            if (xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling)
                            {
                                mergedSecondary = this.m_rd.CombineDrawData(series.nauiv, shiftPixels, true);
                            }
                            else
                                mergedSecondary = this.m_rd.CombineDrawData(series.nauiv, false, true);
                            if (mergedSecondary != null)
                                series.nauiv.Add(mergedSecondary);
                        }
                        // The block now belongs to a buffer or list, so the series reference is
                        // dropped.
                        series.nauit = null;
                    }

                }
                // nauih is compared with xMax on the next call to detect a moved range.
                series.nauih = xMax;
            }
            // Stored for the next call's shift measurement. This is skipped by every early return
            // above.
            series.m_stat.VisibleXMin = xMin;
        }
        /// <summary>
        /// Called with a specific xAxis, and returns for any series whose natkp is another axis.
        /// The side, the range and sweepX go straight to UpdateStockSeriesGeometry.
        /// </summary>
        private void UpdateStockSeriesDrawData(StockSeries series, int side, AxisX xAxis, double xMin, double xMax, double sweepX, int pageCount)
        {
            if (!series.opjyo(this.m_viewXY))
                series.ChangeParentChartNode(this.m_viewXY);
            // natkp is filled from the assigned index only when it is null and the index is inside
            // the view's X-axis list. Otherwise it stays null and the axis comparison below
            // returns.
            if (series.natkp == null && series.m_iAssignXAxisIndex >= 0)
            {
                if (series.m_iAssignXAxisIndex < (this.m_viewXY.m_listXAxes != null ? this.m_viewXY.m_listXAxes.Count : 0))
                    series.natkp = this.m_viewXY.m_listXAxes[series.m_iAssignXAxisIndex];
            }
            if (!series.m_bVisible)
                return;
            if (series.natkp != xAxis)
                return;
            // A naukq of zero ends the update before any axis-index checks run.
            if (0 == series.naukq)
                return;

            if (!this.m_viewXY.ContainsXAxisIndex(series))
                throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, gtbbp.ljpln(86973), false);
            if (!this.m_viewXY.ContainsYAxisIndex(series))
                throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, gtbbp.ljpln(87011), false);

            // Unlike the point-line method, Layered layout sets the index to 0 before the
            // not-found check. A series whose Y axis is missing from the list still continues
            // here.
            int yAxisIndex = this.m_viewXY.m_listYAxes != null ? this.m_viewXY.m_listYAxes.IndexOf(series.natkq) : -1;
            YAxesLayout viewLayout = YAxesLayout.Layered;
            if (this.m_viewXY.m_axisLayout != null)
                viewLayout = this.m_viewXY.m_axisLayout.m_YAxesLayout;
            if (viewLayout == YAxesLayout.Layered)
                yAxisIndex = 0;
            if (yAxisIndex < 0)
                return;

            if (!series.m_bVisible)
                return;
            // A null natkq ends the update even when the Y-axis index checks above passed.
            if (series.natkq == null)
                return;
            // As with point-line series, the flag is cleared before opjyy may set it; when set,
            // this frame's update is skipped.
            series.nauip = false;
            series.opjyy(ref series.nauip);
            if (series.nauip)
                return;

            // Geometry is built only after all guards and the opjyy check have passed.
            this.UpdateStockSeriesGeometry(series, xMin, xMax, side, sweepX);
        }
    }
}

/*
 * Draws the X axes of an XY view and the line-series cursors tied to one X axis, for a partial
 * class of the LanneRen chart control. qbuix walks every X axis by index, has qbujz build drawable
 * item lists for each axis range, draws them through oapkn.atqen while a rectangle is set with
 * oapkn.atqep, and then disposes the lists. Sweeping axes are split into an older part and a newer
 * part, each drawn within its own rectangle; other axes are drawn once per segment or once over
 * the whole range. qbuiy places each cursor that matches the requested layer on the given axis,
 * finds where it crosses tracked series, draws its line and tracking marks, and stores the
 * rectangles that cover them on the cursor.
 */
using System;
using System.Collections.Generic;
using System.Security;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Windows;
using System.Drawing.Design;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Runtime.InteropServices;
using System.Drawing.Drawing2D;

using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting
{
    public sealed partial class LanneRen : UserControl, IChartNode, IChartNodeInt
    {
        #region Drawing internals

        /// <summary>
        /// Draws every X axis in index order and calls oapkn.atqen in three places: per sweeping
        /// part, per non-sweeping axis, and once at the end for finalItems. The rectangle that
        /// oapkn.atqeo returns on entry is restored through oapkn.atqep on exit, so callers keep
        /// their own setting.
        /// </summary>
        private void qbuix()
        {
            // These four flags and the zero offset are the same for every axis and are handed
            // unchanged to each qbujz call.
            bool optionB = false;

            bool optionA = true;
            bool secondRange = false;
            bool optionC = true;
            float offset = 0;

            // The view's item list is emptied first, so it only holds items collected during this
            // pass.
            this.m_viewXY.nvjlq.Clear();

            // finalItems is shared by every axis and drawn once after the loop; sweepItems and
            // viewItems also persist across axes, so they are not reset per axis.
            List<global::tcwui> finalItems = new List<global::tcwui>();
            List<global::tcwui> sweepItems = new List<global::tcwui>();
            List<global::tcwui> viewItems = new List<global::tcwui>();

            // Saved so the rectangle in force before drawing can be put back at the end.
            RectangleRD initialClip = oapkn.atqeo();

            // oapjr and oapka are read by the same index, so each must hold at least oapjz
            // entries.
            for (int axisIndex = 0; axisIndex < oapjz; axisIndex++)
            {
                Axes.AxisX axis = oapjr[axisIndex];

                // Horizontal position handed to qbujz for this axis.
                float posX = oapka[axisIndex];

                if (axis != null)
                {
                    axis.ysrit(m_viewXY);
                }

                // Computed once per axis and passed to every qbujz call made for it.
                bool axisInverted = axis.svnfz(m_viewXY);

                // A sweeping axis is drawn as one range or as two side-by-side ranges, depending
                // on how close the scroll position is to the maximum.
                if (axis.m_enumScrollMode == XAxisScrollMode.Sweeping)
                {
                    int rangeToDraw = 1;

                    // Width of one sweep, in axis units.
                    double scrollRange = axis.m_dMaximum - axis.m_dMinimum;
                    // Gap as axis units: with minimum 0, maximum 10 and a 20 percent gap,
                    // scrollRange is 10 and hidden is 2.
                    double hidden = axis.m_dSweepingGapPercents * scrollRange / 100;

                    // With the numbers above, a scroll position above 8 reaches into the gap, so
                    // both the older and the newer range are drawn.
                    if (axis.m_dScrollPos > axis.m_dMaximum - hidden)
                    {
                        rangeToDraw = 2;
                    }

                    // Single-range case: the whole axis range is drawn once within the rectangle
                    // held in oapkr.
                    if (rangeToDraw == 1)
                    {
                        // The rectangle is set before qbujz runs so the items it builds are drawn
                        // within it by the atqen call below.
                        oapkn.atqep(oapkr);
                        List<global::tcwui> rangeItems = new List<global::tcwui>();
                        qbujz(axis,
                              secondRange ? 1 : 0,
                              rangeToDraw,
                              posX,
                              m_viewXY.nvjly.Height,
                              offset,
                              axis.m_dMinimum,
                              axis.m_dMaximum,
                              optionC,
                              axisInverted,
                              optionA,
                              optionB,
                              true,
                              ref rangeItems,
                              ref finalItems,
                              ref viewItems);
                        // Nothing is drawn when qbujz produced no items for this range.
                        if (rangeItems.Count > 0)
                        {
                            oapkn.atqen(rangeItems);
                        }
                        if (0 < sweepItems.Count)
                        {
                            m_viewXY.nvjlq.AddRange(sweepItems);
                        }
                        // The per-range list is disposed right after drawing; finalItems and
                        // viewItems are not touched here.
                        ExtensionsClass.DisposeAllAndClear(rangeItems);
                    }
                    else
                    {
                        #region Sweeping part 1

                        // Axis value where the older part starts: with scroll position 9, range 10
                        // and hidden 2, posNow is 9 - 10 + 2 = 1.
                        double posNow = axis.m_dScrollPos - scrollRange + hidden;

                        // Gap width in pixels: with oapci 500, both margins 50 and a 20 percent
                        // gap, (500 - 100) * 20 / 100 gives 80.
                        int markerWidth = MathRoutines.RoundToInt((oapci - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight) * axis.m_dSweepingGapPercents / 100);

                        RectangleRD graphArea = m_viewXY.nvjly;
                        float drawX;
                        // A reversed axis keeps the older part on the left, from one pixel before
                        // the graph area up to posNow's coordinate; otherwise it runs from
                        // posNow's coordinate to the right margin.
                        if (axis.m_bReversed)
                        {
                            axis.nvktx.X = graphArea.X - 1;
                            drawX = (float)axis.ctlmj(posNow, false);
                            axis.nvktx.Width = MathRoutines.RoundToInt(drawX - m_viewXY.m_iMarginLeft);
                        }
                        else
                        {
                            // Width is oapci - right margin - X + 1; with oapci 500, right margin
                            // 50 and X 300 that is 151 pixels.
                            axis.nvktx.X = MathRoutines.RoundToInt(axis.ctlmj(posNow, false));
                            axis.nvktx.Width = oapci - m_viewXY.m_iMarginRight - axis.nvktx.X + 1;
                        }
                        // A width of zero or less means the older part has no visible pixels, so
                        // drawing it is skipped.
                        if (axis.nvktx.Width > 0)
                        {
                            axis.nvktx.Y = 0;
                            axis.nvktx.Height = oapch;
                            List<global::tcwui> part1Items = new List<global::tcwui>();
                            // The older part is drawn into sweepItems instead of viewItems.
                            oapkn.atqep(axis.nvktx);
							qbujz(axis,
                                  secondRange ? 1 : 0,
                                  rangeToDraw,
                                  posX,
                                  m_viewXY.nvjly.Height,
                                  offset,
                                  axis.m_dMinimum,
                                  axis.m_dMaximum,
                                  optionC,
                                  axisInverted,
                                  optionA,
                                  optionB,
                                  true,
                                  ref part1Items,
                                  ref finalItems,
                                  ref sweepItems);
                            // Before drawing, the rectangle is widened into the margin on the
                            // part's outer side, then its X and width are put back so nvktx keeps
                            // the computed bounds for later use.
                            if (part1Items.Count > 0)
                            {
                                int oldClipWidth = (int)axis.nvktx.Width;
                                int oldClipDrawX = (int)axis.nvktx.X;
                                if (axis.m_bReversed)
                                {
                                    // Reversed: starts at 0 and grows by the left margin, so it
                                    // covers everything from the left edge to the old right end.
                                    axis.nvktx.Width = m_viewXY.m_iMarginLeft + oldClipWidth;
                                    axis.nvktx.X = 0;
                                }
                                else
                                {
                                    // Not reversed: X stays, and the width runs to oapci, the far
                                    // right edge including the right margin.
                                    axis.nvktx.Width = oapci - oldClipDrawX;
                                }
                                oapkn.atqep(axis.nvktx);
                                oapkn.atqen(part1Items);
                                // Restoring here matters because nvktx is left on the axis after
                                // this method returns.
                                axis.nvktx.X = oldClipDrawX;
                                axis.nvktx.Width = oldClipWidth;
                            }
                            // The rectangle is reset to empty after each part so later drawing is
                            // not limited by it.
                            oapkn.atqep(RectangleRD.Empty);
                            ExtensionsClass.DisposeAllAndClear(part1Items);
                        }

                        #endregion Sweeping part 1

                        #region Sweeping part 2

                        // Set when the newer part's width had to be capped by the gap; then the
                        // part is not widened into the margin below.
                        bool clippedAtEdge = false;

                        // The newer part ends at the coordinate of scrollPos - scrollRange; the
                        // gap of markerWidth pixels sits between it and the older part.
                        if (axis.m_bReversed)
                        {
                            float drawXAlt = MathRoutines.RoundToInt(axis.ctlmj(axis.m_dScrollPos - scrollRange, false));
                            axis.nvkty.X = drawXAlt;
                            // If the gap would cross the graph area's left edge, the width is
                            // capped to the graph width minus the gap.
                            if (drawXAlt - markerWidth < graphArea.Left)
                            {
                                axis.nvkty.Width = graphArea.Right - graphArea.Left - markerWidth;
                                clippedAtEdge = true;
                            }
                            else
                            {
                                axis.nvkty.Width = graphArea.Right - drawXAlt;
                            }
                        }
                        else
                        {
                            int drawXAlt = MathRoutines.RoundToInt(axis.ctlmj(axis.m_dScrollPos - scrollRange, false));
                            // Mirror of the reversed case: if the end plus the gap passes the
                            // right margin, the width becomes the plot width minus the gap. X is
                            // not set on this path, so it keeps its earlier value in nvkty.
                            if (drawXAlt + markerWidth > oapci - m_viewXY.m_iMarginRight)
                            {
                                axis.nvkty.Width = oapci - markerWidth - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight;
                                clippedAtEdge = true;
                            }
                            else
                            {
                                // Normal case: from one pixel before the graph area to the end
                                // coordinate, so width is drawXAlt - X.
                                axis.nvkty.X = graphArea.X - 1;
                                axis.nvkty.Width = drawXAlt - axis.nvkty.X;
                            }
                        }
                        // The newer part is drawn only if it has a positive width.
                        if (axis.nvkty.Width > 0)
                        {
                            List<global::tcwui> part2Items = new List<global::tcwui>();

                            axis.nvkty.Y = 0;
                            axis.nvkty.Height = oapch;
                            oapkn.atqep(axis.nvkty);
                            // The second-range flag is 1 and the range is shifted by one sweep
                            // width: with minimum 0 and maximum 10 the values 10 to 20 are drawn.
                            qbujz(axis,
                                  1,
                                  rangeToDraw,
                                  posX,
                                  m_viewXY.nvjly.Height,
                                  offset,
                                  axis.m_dMinimum + scrollRange,
                                  axis.m_dMaximum + scrollRange,
                                  optionC,
                                  axisInverted,
                                  optionA,
                                  optionB,
                                  true,
                                  ref part2Items,
                                  ref finalItems,
                                  ref viewItems);
                            if (part2Items.Count > 0)
                            {
                                int oldClipWidth = (int)axis.nvkty.Width;
                                int oldClipDrawX = (int)axis.nvkty.X;
                                // When not capped, the rectangle is widened into the margin on the
                                // outer side of the newer part: rightwards to oapci if reversed,
                                // or from 0 across the left margin otherwise.
                                if (axis.m_bReversed)
                                {
                                    if (!clippedAtEdge)
                                    {
                                        axis.nvkty.Width = oapci - oldClipDrawX;
                                    }
                                }
                                else
                                {
                                    // A capped part keeps its computed bounds, so the gap area
                                    // stays outside the rectangle.
                                    if (!clippedAtEdge)
                                    {
                                        axis.nvkty.X = 0;
                                        axis.nvkty.Width = m_viewXY.m_iMarginLeft + oldClipWidth;
                                    }
                                }
                                oapkn.atqep(axis.nvkty);
                                oapkn.atqen(part2Items);
                                axis.nvkty.X = oldClipDrawX;
                                axis.nvkty.Width = oldClipWidth;
                            }
                            oapkn.atqep(RectangleRD.Empty);
                            ExtensionsClass.DisposeAllAndClear(part2Items);
                        }

                        #endregion Sweeping part 2
                    }
                }
                else
                {
                    // Non-sweeping axes take their rectangle from the view, and items are drawn
                    // with the rectangle set to empty.
                    axis.nvktx = m_viewXY.nvjlz;
                    List<global::tcwui> axisItems = new List<global::tcwui>();

                    oapkn.atqep(RectangleRD.Empty);

                    // When the axis has segments, each segment is drawn over its own value range;
                    // otherwise the axis's full minimum to maximum range is drawn in one call.
                    if (axis.nvkuc.vumsz != null && 0 < axis.nvkuc.vumsz.Count)
                    {
                        for (int segmentIndex = 0; segmentIndex < axis.nvkuc.vumsz.Count; segmentIndex++)
                        {
                            global::tcxab segment = axis.nvkuc.vumsz[segmentIndex];
                            // The index of the segment being drawn is stored on the axis before
                            // qbujz runs, so work done during that call can read it.
                            axis.nvktz = segmentIndex;
                            qbujz(
                                  axis,
                                  0,
                                  1,
                                  posX,
                                  m_viewXY.nvjly.Height,
                                  offset,
                                  segment.esqoj,
                                  segment.esqok,
                                  optionC,
                                  axisInverted,
                                  optionA,
                                  optionB,
                                  true,
                                  ref axisItems,
                                  ref finalItems,
                                  ref viewItems,
                                  segment);
                        }

                        float breakCoord;
                        float breakCoordOffset;
                        Axes.ScaleBreak firstBreak;
                        Axes.ScaleBreak secondBreak;
                        // Only the first break returned here is drawn through qbuka; it is drawn
                        // after all segments have been added to axisItems and before those items
                        // are drawn.
                        axis.ctlnf(out firstBreak, out secondBreak, out breakCoord, out breakCoordOffset);
                        // A missing break or a break with style None draws nothing.
                        if (firstBreak != null && firstBreak.m_style != Axes.ScaleBreakStyle.None)
                        {
                            qbuka(axis, null, firstBreak);
                        }
                    }
                    else
                    {
                        // Same call as the segment case, but with one range covering the whole
                        // axis.
                        qbujz(
                            axis,
                            0,
                            1,
                            posX,
                            m_viewXY.nvjly.Height,
                            offset,
                            axis.m_dMinimum,
                            axis.m_dMaximum,
                            optionC,
                            axisInverted,
                            optionA,
                            optionB,
                            true,
                            ref axisItems,
                            ref finalItems,
                            ref viewItems);
                    }

                    // The rectangle is set to empty again because the segment loop or qbuka may
                    // have changed it.
                    oapkn.atqep(RectangleRD.Empty);
                    if (axisItems.Count > 0)
                    {
                        oapkn.atqen(axisItems);
                    }
                    // viewItems keeps growing across axes and is appended to the view's item list
                    // here each time a non-sweeping axis is drawn.
                    if (0 < viewItems.Count)
                    {
                        m_viewXY.nvjlq.AddRange(viewItems);
                    }
                    ExtensionsClass.DisposeAllAndClear(axisItems);
                }

                // When oapkb is set, per-axis alignment and label settings are written back from
                // the lists, picked by axis index.
                if (oapkb)
                {
                    if (oapju.Count != 0 && axis.m_title != null)
                    {
                        axis.m_title.m_enumVertAlign = oapju[axisIndex];
                    }
                    if (oapjv.Count != 0 && axis.m_units != null)
                    {
                        axis.m_units.m_enumVertAlign = oapjv[axisIndex];
                    }
                    // oapjt and oapjw are read with no Count check, so each must hold an entry for
                    // every axis index; the other four lists are used only when non-empty and the
                    // target object exists.
                    axis.m_enumLabelsPos = oapjt[axisIndex];
                    axis.m_enumAlignment = oapjw[axisIndex];
                    if (oapjx.Count != 0 && axis.m_majorTickStyle != null)
                    {
                        axis.m_majorTickStyle.m_enumAlignment = oapjx[axisIndex];
                    }
                    if (oapjy.Count != 0 && axis.m_minorTickStyle != null)
                    {
                        axis.m_minorTickStyle.m_enumAlignment = oapjy[axisIndex];
                    }
                }

                // Per-axis draw data is released at the end of each iteration, after all drawing
                // for that axis.
                axis.FreeDrawData();
            }

            // Items collected from every axis are drawn last, in one call, within the rectangle
            // held in oapkr.
            oapkn.atqep(oapkr);
            if (finalItems.Count > 0)
            {
                oapkn.atqen(finalItems);
            }
            // finalItems is disposed here, after its only draw call.
            ExtensionsClass.DisposeAllAndClear(finalItems);

            // Puts back the rectangle saved on entry.
            oapkn.atqep(initialClip);
        }
      
        /// <summary>
        /// Draws the cursors on one layer (drawBehind) that belong to xAxis, mapping cursor values
        /// over rangeMin to rangeMax, and rebuilds each such cursor's nvjfz bounds, nvjkf line
        /// rectangle and nvjkg point rectangles.
        /// </summary>
        private void qbuiy(Axes.AxisX xAxis, double rangeMin, double rangeMax, bool drawBehind, int segmentIndex)
        {
            // A null or empty cursor list returns at once.
            int cursorCount = m_viewXY.m_listCursors != null ? m_viewXY.m_listCursors.Count : 0;
            if (cursorCount < 1)
            {
                return;
            }

            // Cursors are handled from the last to the first, so earlier cursors in the list are
            // drawn later.
            for (int cursorIndex = cursorCount - 1; cursorIndex >= 0; cursorIndex--)
            {
                Views.ViewXY.LineSeriesCursor cursor = m_viewXY.m_listCursors[cursorIndex];
                if (cursor.m_bBehind == drawBehind)
                {
                    if (cursor != null)
                    {
                        cursor.ysrit(m_viewXY);
                    }

                    // A cursor with no axis yet is bound to the X axis at its assigned index, if
                    // that index is in range; a negative index leaves it unbound.
                    if (cursor.nvjfz == null && cursor.m_iAssignXAxisIndex >= 0)
                    {
                        if (cursor.m_iAssignXAxisIndex < (m_viewXY.m_listXAxes != null ? m_viewXY.m_listXAxes.Count : 0))
                        {
                            cursor.nvjfz = m_viewXY.m_listXAxes[cursor.m_iAssignXAxisIndex];
                        }
                    }

                    List<ElvaRo.RenderingDefinitions.PointInt> trackPoints =
                        new List<ElvaRo.RenderingDefinitions.PointInt>();
                    float borderWidth;
                    RectangleRD pointRect;

                    // Only visible cursors bound to this exact axis are drawn; others skip
                    // straight to rebuilding nvjkg, which leaves it empty because no points are
                    // added.
                    if (cursor.Visible && cursor.nvjfz == xAxis)
                    {
                        float cursorCoordX = 0;
                        float drawCoordX = 0;

                        // Both branches map the cursor's X value to a coordinate over rangeMin to
                        // rangeMax; the first uses the cursor's bound axis, the second xAxis,
                        // which are the same object here.
                        if (cursor.nvjfy == true)
                        {
                            drawCoordX = cursor.nvjfz.ctlml(cursor.m_dXValue, rangeMin, rangeMax);
                        }
                        else
                        {
                            drawCoordX = (float)xAxis.ctlml(cursor.m_dXValue, rangeMin, rangeMax);
                        }
                        cursorCoordX = drawCoordX;

                        // When cyjek flags the coordinate and segment segmentIndex passes ctlmg, a
                        // scale break found for the cursor value moves the cursor to the break
                        // edge nearest that value.
                        if (ChartTools.cyjek(drawCoordX) && cursor.nvjfz.ctlmg(segmentIndex))
                        {
                            Axes.ScaleBreak scaleBreak = cursor.nvjfz.ctlnh(cursor.m_dXValue);
                            if (scaleBreak != null)
                            {
                                // Nearest edge: with a break from 10 to 20 and a cursor at 12, the
                                // distances are 2 and 8, so the cursor goes to 10.
                                if (Math.Abs(scaleBreak.m_dBegin - cursor.m_dXValue) < Math.Abs(scaleBreak.m_dEnd - cursor.m_dXValue))
                                {
                                    drawCoordX = cursor.nvjfz.ctlmj(scaleBreak.m_dBegin, false);
                                }
                                else
                                {
                                    drawCoordX = cursor.nvjfz.ctlmj(scaleBreak.m_dEnd, false);
                                }
                            }
                        }

                        // If the coordinate is still flagged, this cursor is not drawn, and its
                        // nvjkg is left as it was from earlier drawing.
                        if (ChartTools.cyjek(drawCoordX))
                        {
                            continue;
                        }

                        // Only the tracking styles and snap-to-points need intersections with
                        // series; a plain cursor goes straight to its line.
                        if (cursor.m_enumStyle == CursorStyle.HairCrossTracking
                            || cursor.m_enumStyle == CursorStyle.PointTracking
                            || cursor.m_bSnapToPoints)
                        {
                            var lineSeriesList = this.m_viewXY.GetAllLineSeries();

                            // The current rectangle is saved and the view's graph area set for
                            // tracking; every exit from this block restores the saved rectangle.
                            RectangleRD oldClip = oapkn.atqeo();
                            oapkn.atqep(m_viewXY.nvjly);

                            #region find intersections

                            bool assignedYValue = false;
                            double tempYValue = 0.0;
                            double correctedXValue = cursor.m_dXValue;
                            double modificationDifference = 0.0;
                            bool isAnyValidLineSeriesIntersectionFound = false;

                            // Line series are tracked only if visible, tracking enabled and bound
                            // to xAxis, and only if the cursor's TrackLineSeries filter is absent
                            // or returns true.
                            foreach (var chartPointLineSeries in lineSeriesList)
                            {
                                if (
                                    (chartPointLineSeries.m_bVisible)
                                    && (chartPointLineSeries.m_bEnableCursorTracking)
                                    && (chartPointLineSeries.nvjfz == xAxis)
                                    )
                                {
                                    // A series that is not ITrackable is passed to the filter as
                                    // null.
                                    if (cursor.TrackLineSeries?.Invoke(chartPointLineSeries as SeriesXY.ITrackable) ?? true)
                                    {
                                        //Figure out the X coordinate
                                        float dataPointCordActualX = drawCoordX;
                                        LineSeriesCoordinateSolveResult dataPointYCordSolve = new LineSeriesCoordinateSolveResult()
                                        {
                                            SolveStatus = LineSeriesSolveStatus.NoPointsFound,
                                        };

                                        // External solver where the user can explicitly solve what the Y coordinate for an X coordinate is,
                                        // for a particular line series object.
                                        Func<ElvaRo.WinForms.Charting.SeriesXY.ITrackable, LineSeriesCoordinateSolveResult?> externalYFindMethod = cursor.SolveYValue;

                                        // A user solver's result wins; if it reports Solved, its
                                        // NearestX replaces the cursor coordinate for this series.
                                        var userSolverValue = externalYFindMethod?.Invoke(chartPointLineSeries as SeriesXY.ITrackable);
                                        if (userSolverValue.HasValue)
                                        {
                                            dataPointYCordSolve = userSolverValue.Value;
                                            if (dataPointYCordSolve.SolveStatus == LineSeriesSolveStatus.Solved)
                                            {
                                                dataPointCordActualX = dataPointYCordSolve.NearestX;
                                            }
                                        }
                                        else if (!(chartPointLineSeries is SeriesXY.FreeformPointLineSeries))
                                        {
                                            // With no user result, high-low and progressive series
                                            // solve at the cursor's unsnapped coordinate; freeform
                                            // series and other types keep the NoPointsFound
                                            // status.
                                            if (chartPointLineSeries is SeriesXY.HighLowSeriesBase)
                                            {
                                                dataPointYCordSolve = ((SeriesXY.ISingleLineSeriesSolveResultReturningSeries)(chartPointLineSeries as SeriesXY.HighLowSeriesBase)).SolveYCoordAtXCoord(cursorCoordX, false);
                                            }
                                            else if (chartPointLineSeries is SeriesXY.ProgressiveSingleLineSeriesBase)
                                            {
                                                dataPointYCordSolve = ((SeriesXY.ISingleLineSeriesSolveResultReturningSeries)(chartPointLineSeries as SeriesXY.ProgressiveSingleLineSeriesBase))
                                                    .SolveYCoordAtXCoord(cursorCoordX, false);
                                            }
                                        }

                                        // qbuhu deciding against the coordinate skips the series;
                                        // otherwise it counts as an intersection even before qbuhx
                                        // sees the solve result.
                                        if (qbuhu(dataPointCordActualX) == false)
                                        {
                                            isAnyValidLineSeriesIntersectionFound = true;
                                            DigitalLineSeriesCoordinateSolveResult digitalysolveresult = new DigitalLineSeriesCoordinateSolveResult() { SolveStatus = LineSeriesSolveStatus.NoPointsFound };

                                            // qbuhx receives trackPoints and the shared ref
                                            // values, so one series can change the Y value and X
                                            // correction the next series sees.
                                            qbuhx(xAxis, rangeMin, rangeMax,
                                                cursor, trackPoints,
                                                ref assignedYValue,
                                                ref tempYValue,
                                                correctedXValue,
                                                ref modificationDifference,
                                                chartPointLineSeries,
                                                chartPointLineSeries.m_lineStyle.nvjes,
                                                ref dataPointCordActualX,
                                                ref dataPointYCordSolve,
                                                ref digitalysolveresult,
                                                true);
                                        }
                                    }
                                }
                            }

                            // Sample-data-block, lite-line and digital series are combined into
                            // one list and each handed to qbuhw at the break-adjusted coordinate.
                            global::tcwyx thisChartSeriesListings = new global::tcwyx(this.m_viewXY.m_listSampleDataBlockSeries);
                            thisChartSeriesListings.topsn(m_viewXY.m_listLiteLineSeries);
                            thisChartSeriesListings.topsn(m_viewXY.m_listDigitalLineSeries);

                            // Unlike the loop above, no visibility, tracking or axis test is made
                            // here before qbuhw, and the intersection flag is not set in this
                            // loop.
                            foreach (SeriesXY.BlockSeriesBase blockSeries in thisChartSeriesListings)
                            {
                                this.qbuhw(
                                    xAxis, rangeMin, rangeMax,
                                    cursor,
                                    trackPoints,
                                    drawCoordX, //Absolute (rendering) X Coordinate 
                                                              ref assignedYValue,
                                                              ref tempYValue,
                                                              correctedXValue,
                                                              ref modificationDifference,
                                                              blockSeries,
                                                              false
                                );
                            }
                            // High-low series get their own tracking, which draws crosshair bands
                            // and adds points from the top and bottom coordinates of the solve.
                            foreach (SeriesXY.HighLowSeriesBase highLowSeries in this.m_viewXY.GetAllHighLowSeries())
                            {
                                if (highLowSeries.m_bVisible && highLowSeries.m_bEnableCursorTracking && highLowSeries.nvjfz == xAxis)
                                {
                                    float dataPointCordActualX = drawCoordX;
                                    SeriesXY.ISingleLineSeriesSolveResultReturningSeries dataPointSolver = highLowSeries;
                                    LineSeriesCoordinateSolveResult dataPointYCordSolve = new LineSeriesCoordinateSolveResult()
                                    {
                                        SolveStatus = LineSeriesSolveStatus.NoPointsFound
                                    };

                                    // External solver where the user can explicitly solve what the Y coordinate for an X coordinate is,
                                    // for a particular line series object.
                                    Func<ElvaRo.WinForms.Charting.SeriesXY.ITrackable, LineSeriesCoordinateSolveResult?> externalYFindMethod = cursor.SolveYValue;

                                    var userSolverValue = externalYFindMethod?.Invoke(highLowSeries);
                                    if (userSolverValue.HasValue)
                                    {
                                        dataPointYCordSolve = userSolverValue.Value;
                                        if (dataPointYCordSolve.SolveStatus == LineSeriesSolveStatus.Solved)
                                        {
                                            dataPointCordActualX = dataPointYCordSolve.NearestX;
                                        }
                                    }
                                    else
                                    {
                                        // Solved at the unsnapped coordinate, like the line-series
                                        // loop.
                                        dataPointYCordSolve = dataPointSolver.SolveYCoordAtXCoord(cursorCoordX, false);
                                    }

                                    // Only a Solved result draws anything for this series.
                                    if (dataPointYCordSolve.SolveStatus == LineSeriesSolveStatus.Solved)
                                    {
                                        bool shouldAverage = false;

                                        //Snap to actual data point if we are in the scenario to do so...
                                        if (cursor.m_bSnapToPoints)
                                        {
                                            // Snapping moves this series' marks to the nearest
                                            // data point's X.
                                            dataPointCordActualX = (float)dataPointYCordSolve.NearestX;
                                        }
                                        else
                                        {
                                            // Without snapping, a solve that found a single point
                                            // switches to the top and bottom values that bdpkt
                                            // works out.
                                            if (dataPointYCordSolve.PointCount == 1)
                                            { shouldAverage = true; }
                                        }

                                        // The same qbuhu test as for line series decides whether
                                        // this series gives an intersection.
                                        if (qbuhu(dataPointCordActualX) == false)
                                        {
                                            isAnyValidLineSeriesIntersectionFound = true;
                                            _ = highLowSeries.nvjga;
                                            float topcolor = 0;
                                            float bottomcolor = 0;

                                            #region Overhaul High-low 

                                            // bdpkt may move dataPointCordActualX and fills
                                            // topcolor and bottomcolor, which are read below only
                                            // when shouldAverage is set.
                                            highLowSeries.bdpkt(
                                                ref dataPointCordActualX,
                                                dataPointYCordSolve,
                                                shouldAverage, ref topcolor, ref bottomcolor, rangeMin, rangeMax);

                                            #endregion Overhaul High-low 

                                            // A hair cross draws horizontal bands from the left
                                            // margin across the plot width, oapci minus both
                                            // margins, at the series' Y values.
                                            if (cursor.m_enumStyle == CursorStyle.HairCrossTracking)
                                            {
                                                float hairCrossThickness = 1;
                                                float topcolor2 = 0;
                                                
                                                if (cursor.m_bThinHairCross)
                                                {
                                                    hairCrossThickness = 1;
                                                }
                                                else
                                                {
                                                    hairCrossThickness = (float)cursor.m_lineStyle.m_dWidth;
                                                }
                                                ColorRD hairCrossColor;
                                                // Mixing blends the cursor color with the series
                                                // line color at a factor of 40; otherwise the cursor
                                                // color is used as is.
                                                if (cursor.m_bHairCrossColorMixing)
                                                {
                                                    hairCrossColor = cursor.m_lineStyle.nvjes.vhurk(highLowSeries.m_lineStyle.nvjes, 40);
                                                }
                                                else
                                                {
                                                    hairCrossColor = cursor.m_lineStyle.nvjes;
                                                }

                                                // Area series get one band at the top coordinate,
                                                // shifted up half a pixel.
                                                if (highLowSeries is SeriesXY.AreaSeries)
                                                {
                                                    if (cursor.m_bThinHairCross)
                                                    {
                                                        topcolor2 = dataPointYCordSolve.CoordTop - 0.5F;
                                                    }
                                                    else
                                                    {
                                                        topcolor2 = dataPointYCordSolve.CoordTop - 0.5F - hairCrossThickness / 2;
                                                    }
                                                    if (shouldAverage)
                                                    {
                                                        topcolor2 = topcolor - 0.5F;
                                                    }
                                                    // A thick band is centered on its Y: thickness 3 at
                                                    // CoordTop 100 gives Y 98.5 and covers 98.5 to
                                                    // 101.5.
                                                    RectangleRD rd = new RectangleRD(m_viewXY.m_iMarginLeft, topcolor2, oapci - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight, hairCrossThickness);
                                                    oapkn.atqeq(rd, hairCrossColor);
                                                }
                                                else
                                                {
                                                    // Other high-low series get two bands: first at
                                                    // CoordTop (or bottomcolor when averaging), then at
                                                    // CoordBottom (or topcolor when averaging).
                                                    if (shouldAverage)
                                                    {
                                                        if (cursor.m_bThinHairCross)
                                                        {
                                                            topcolor2 = bottomcolor;
                                                        }
                                                        else
                                                        {
                                                            topcolor2 = bottomcolor - hairCrossThickness / 2;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (cursor.m_bThinHairCross)
                                                        {
                                                            topcolor2 = dataPointYCordSolve.CoordTop;
                                                        }
                                                        else
                                                        {
                                                            topcolor2 = dataPointYCordSolve.CoordTop - hairCrossThickness / 2;
                                                        }
                                                    }

                                                    // The same rectangle is reused for the second band
                                                    // with only Y changed.
                                                    RectangleRD rd = new RectangleRD(m_viewXY.m_iMarginLeft, topcolor2, oapci - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight, hairCrossThickness);
                                                    oapkn.atqeq(rd, hairCrossColor);

                                                    if (shouldAverage)
                                                    {
                                                        if (cursor.m_bThinHairCross)
                                                        {
                                                            topcolor2 = topcolor;
                                                        }
                                                        else
                                                        {
                                                            topcolor2 = topcolor - hairCrossThickness / 2;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (cursor.m_bThinHairCross)
                                                        {
                                                            topcolor2 = dataPointYCordSolve.CoordBottom;
                                                        }
                                                        else
                                                        {
                                                            topcolor2 = dataPointYCordSolve.CoordBottom - hairCrossThickness / 2;
                                                        }
                                                    }

                                                    // Second band at the other edge of the high-low
                                                    // pair.
                                                    rd.Y = topcolor2;
                                                    oapkn.atqeq(rd, hairCrossColor);

                                                }

                                            }
                                            else if (cursor.m_enumStyle == CursorStyle.PointTracking)
                                            {
                                                // Point tracking adds one mark for the edge that
                                                // every high-low series has, and a second only for
                                                // HighLowSeries.
                                                float topcolor2 = dataPointYCordSolve.CoordBottom;

                                                // Only HighLowSeries adds the CoordBottom point, or
                                                // topcolor when averaging.
                                                if (highLowSeries is SeriesXY.HighLowSeries)
                                                {
                                                    if (shouldAverage)
                                                    {
                                                        topcolor2 = topcolor;
                                                    }
                                                    trackPoints.Add(new ElvaRo.RenderingDefinitions.PointInt((int)dataPointCordActualX, (int)topcolor2));
                                                }
                                                // Every high-low series adds the CoordTop point, or
                                                // bottomcolor when averaging.
                                                if (shouldAverage)
                                                {
                                                    topcolor2 = bottomcolor;
                                                }
                                                else
                                                {
                                                    topcolor2 = dataPointYCordSolve.CoordTop;
                                                }
                                                trackPoints.Add(new ElvaRo.RenderingDefinitions.PointInt((int)dataPointCordActualX, (int)topcolor2));
                                            }
                                        }
                                    }
                                }
                            }

                            #endregion find intersections

                            // With no intersection and qbuhu deciding against the cursor
                            // coordinate itself, the cursor is skipped after the rectangle is
                            // restored.
                            if (isAnyValidLineSeriesIntersectionFound == false)
                            {
                                if (qbuhu(drawCoordX) == true) { oapkn.atqep(oldClip); continue; }
                            }
                            oapkn.atqep(oldClip);
                        }

                        //------------------------------------------------
                        int hairCrossCoordY = 0;
                        // A full-height cursor spans from 0 across oapch; otherwise it spans the
                        // graph area from the top margin.
                        int hairCrossCoordHeight = oapch;
                        // The height is truncated to an int here.
                        if (!cursor.m_bFullHeight)
                        {
                            hairCrossCoordY = m_viewXY.m_iMarginTop;
                            hairCrossCoordHeight = (int)m_viewXY.nvjly.Height;
                        }
                        // Left edge centering the line on the coordinate: at 100.3 with width 3,
                        // 100.3 - 1.5 + 0.5 rounds to 99.
                        float hairCrossCoordX = MathRoutines.RoundToInt(drawCoordX - cursor.m_lineStyle.m_dWidth / 2f + 0.5f);
                        cursor.nvjkf = new RectangleRD(hairCrossCoordX, hairCrossCoordY, (float)cursor.m_lineStyle.m_dWidth, hairCrossCoordHeight);
                        // Highlighted cursors draw with a copied style whose color is lightened or
                        // blended; others draw with their own style.
                        if (cursor.IsHighlighted())
                        {
                            ColorRD lineColor = cursor.m_lineStyle.nvjes;
                            if (cursor.m_mouseHighlight == Highlight.Simple)
                            {
                                lineColor = cursor.m_lineStyle.nvjes.vhurk(
                                                             ColorRD.FromArgb((int)cursor.m_lineStyle.nvjes.A, ColorRD.White), 50);
                            }
                            else if (cursor.m_mouseHighlight == Highlight.Blink)
                            {
                                // Blink mode bumps oapcf on each draw and blends with oapbn at 50.
                                this.oapcf++;
                                lineColor = cursor.m_lineStyle.nvjes.vhurk(oapbn, 50);
                            }
                            // The copy carries every line setting but color, so the cursor's own
                            // style stays unchanged, and it is disposed right after drawing.
                            var highlightStyle = new LineStyle(null);
                            highlightStyle.nvjes = lineColor;
                            highlightStyle.m_enumAntiAliasing = cursor.m_lineStyle.m_enumAntiAliasing;
                            highlightStyle.nvjfe = cursor.m_lineStyle.nvjfe;
                            highlightStyle.m_enumPattern = cursor.m_lineStyle.m_enumPattern;
                            highlightStyle.m_dWidth = cursor.m_lineStyle.m_dWidth;
                            highlightStyle.m_iPatternScale = cursor.m_lineStyle.m_iPatternScale;

                            // Vertical line through the center of nvjkf: left 99 plus half of
                            // width 3 gives 100.5.
                            float lineX = (float)(cursor.nvjkf.Left + cursor.m_lineStyle.m_dWidth / 2);
                            global::tcwxg list = oapkn.atqef(
                                    new ElvaRo.RenderingDefinitions.PointFloat[]
                            {
                                    new ElvaRo.RenderingDefinitions.PointFloat(lineX, cursor.nvjkf.Top),
                                    new ElvaRo.RenderingDefinitions.PointFloat(lineX, cursor.nvjkf.Bottom)
                            },
                                    true,
                                    highlightStyle,
                                    false);
                            oapkn.atqeb(list, true);

                            // Disposed only after atqeb has drawn the list built with this style.
                            highlightStyle.Dispose();
                            // Highlighted point tracking draws the marks with lightened fill and
                            // border colors and gray for nvjgg, within the graph area.
                            if (cursor.m_enumStyle == CursorStyle.PointTracking)
                            {
                                RectangleRD draw_region = oapkn.atqeo();
                                oapkn.atqep(m_viewXY.nvjly);
                                // The five point-style colors are saved so they can be put back
                                // after drawing; the style object itself is changed meanwhile.
                                ColorRD savedColor1 = cursor.m_pointStyle.nvjel;
                                ColorRD savedColor2 = cursor.m_pointStyle.nvjem;
                                ColorRD savedColor3 = cursor.m_pointStyle.nvjgf;
                                ColorRD savedColor4 = cursor.m_pointStyle.nvjge;
                                ColorRD savedColor5 = cursor.m_pointStyle.nvjgg;
                                //Highlight points
                                cursor.m_pointStyle.nvjel = cursor.m_pointStyle.nvjel.vhurk(ColorRD.FromArgb((int)cursor.m_pointStyle.nvjel.A, ColorRD.White), 50);
                                cursor.m_pointStyle.nvjem =
                                    cursor.m_pointStyle.nvjem.vhurk(ColorRD.FromArgb((int)cursor.m_pointStyle.nvjem.A, ColorRD.White), 50);
                                cursor.m_pointStyle.nvjgf =
                                    cursor.m_pointStyle.nvjgf.vhurk(ColorRD.FromArgb((int)cursor.m_pointStyle.nvjgf.A, ColorRD.White), 50);
                                cursor.m_pointStyle.nvjge =
                                    cursor.m_pointStyle.nvjge.vhurk(ColorRD.FromArgb((int)cursor.m_pointStyle.nvjge.A, ColorRD.White), 50);
                                // This color is set outright instead of blended.
                                cursor.m_pointStyle.nvjgg = ColorRD.Gray;

                                foreach (var point in trackPoints)
                                {
                                    oapkn.atqfc(global::tcwxo.hqdsa(cursor.m_pointStyle), point.X, point.Y);
                                }
                                // Restored in the same order so later draws see the cursor's own
                                // colors.
                                cursor.m_pointStyle.nvjel = savedColor1;
                                cursor.m_pointStyle.nvjem = savedColor2;
                                cursor.m_pointStyle.nvjgf = savedColor3;
                                cursor.m_pointStyle.nvjge = savedColor4;
                                cursor.m_pointStyle.nvjgg = savedColor5;
                                oapkn.atqep(draw_region);
                            }
                        }
                        else
                        {
                            float lineX = (float)(cursor.nvjkf.Left + cursor.m_lineStyle.m_dWidth / 2);
                            // Same vertical line as in the highlighted case, drawn with the
                            // cursor's own line style.
                            global::tcwxg list = oapkn.atqef(
                                    new ElvaRo.RenderingDefinitions.PointFloat[]
                                {
                               new ElvaRo.RenderingDefinitions.PointFloat(lineX, cursor.nvjkf.Top),
                               new ElvaRo.RenderingDefinitions.PointFloat(lineX, cursor.nvjkf.Bottom)
                                },
                                    true,
                                    cursor.m_lineStyle,
                                    false);
                            oapkn.atqeb(list, true);

                            // Unhighlighted point tracking draws each mark with the cursor's point
                            // style, within the graph area.
                            if (cursor.m_enumStyle == CursorStyle.PointTracking)
                            {
                                RectangleRD draw_region = oapkn.atqeo();
                                oapkn.atqep(m_viewXY.nvjly);
                                foreach (var point in trackPoints)
                                {
                                    oapkn.atqfc(global::tcwxo.hqdsa(cursor.m_pointStyle), point.X, point.Y);
                                }
                                oapkn.atqep(draw_region);
                            }
                        }
                    }

                    //------------------------------------------------
                    cursor.nvjkg.Clear();
                    // The point rectangles are rebuilt for every cursor on this layer that was not
                    // skipped, from whatever points were tracked above.
                    borderWidth = (float)cursor.m_pointStyle.m_dBorderWidth;
                    foreach (var point in trackPoints)
                    {
                        // Flag shapes are shifted right by half the width plus half the body
                        // thickness and up by half the height.
                        if ((cursor.m_pointStyle.m_enumShape == Shape.Flag) || (cursor.m_pointStyle.m_enumShape == Shape.FlagLightning))
                        {
                            // Shape.Flag
                            float offsetY = (float)(-cursor.m_pointStyle.m_dHeight / 2);
                            // Example: width 10, height 10, border 1, body 2 at point (50, 50)
                            // gives a rectangle at 50, 39 sized 12 by 12; a non-flag shape gives
                            // 44, 44.
                            float offsetX = (float)(cursor.m_pointStyle.m_dWidth / 2 + cursor.m_pointStyle.m_dBodyThickness / 2);
                            pointRect = new RectangleRD(
                                (float)(point.X - cursor.m_pointStyle.m_dWidth / 2 - borderWidth + offsetX),
                                (float)(point.Y - cursor.m_pointStyle.m_dHeight / 2 - borderWidth + offsetY),
                                (float)(cursor.m_pointStyle.m_dWidth + 2 * borderWidth),
                                (float)(cursor.m_pointStyle.m_dHeight + 2 * borderWidth));
                        }
                        else
                        {
                            pointRect = new RectangleRD(
                                (float)(point.X - cursor.m_pointStyle.m_dWidth / 2 - borderWidth),
                                (float)(point.Y - cursor.m_pointStyle.m_dHeight / 2 - borderWidth),
                                (float)(cursor.m_pointStyle.m_dWidth + 2 * borderWidth),
                                (float)(cursor.m_pointStyle.m_dHeight + 2 * borderWidth));
                        }
                        // Each rectangle is the shape's size grown by the border width on every
                        // side.
                        cursor.nvjkg.Add(pointRect);

                    }
                }
            }
        }

#endregion
    }
}

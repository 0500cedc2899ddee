/*
 * Draws the per-series tracking part of a line-series cursor and the filled bands of high-low
 * series. qbuhw checks that a block series is visible, has tracking enabled and belongs to the
 * given X axis. It then tries to resolve the cursor X value to a data point, falls back to solving
 * from cursorY, and passes both result structures to qbuhx. qbuhx refines the chosen point for
 * each series kind when snapping is on and updates the ref accumulators found, nearestValueX and
 * nearestDistance, which carry the nearest data X across calls. It then either paints a horizontal
 * hair-cross strip, through m_rd or through oapkn, or adds a point to trackPoints. qbuhy and qbuhz
 * gather the series of one axis for drawing, qbuia fills the graph area for one high-low series,
 * and IsPositionOver tests a point against the control bounds.
 */
using ElvaRo.WinForms.Charting.Views.ViewXY;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ElvaRo.WinForms.Charting
{
    public sealed partial class LanneRen : UserControl, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Resolves where one block series meets the cursor and forwards the result to qbuhx.
        /// found, nearestValueX and nearestDistance are shared across calls for several series:
        /// while found is false, the first resolved point is taken whatever nearestDistance holds.
        /// cursorValueX is the X value that distances are measured from, and drawDirect is passed
        /// through unchanged to choose the rendering path.
        /// </summary>
        private void qbuhw(
            AxisX axisX,
            double xMin,
            double xMax,
            LineSeriesCursor cursor,
            List<PointInt> trackPoints,
            float cursorY,
            ref bool found,
            ref double nearestValueX,
            double cursorValueX,
            ref double nearestDistance,
            BlockSeriesBase series,
            bool drawDirect = true)
        {
            // Series on another X axis, hidden series and series with tracking disabled are
            // skipped, so trackPoints and all ref accumulators stay unchanged for them.
            if (series.m_bVisible && series.m_bEnableCursorTracking && series.nvjfz == axisX) // Series belongs to this X axis, is visible and tracking is enabled
            {
                // Passed by ref to qbuhx as trackY, where the snapping path overwrites it with the
                // resolved NearestX before it is used for a track point.
                float ypos = cursorY; // Default cursor Y -position

                // Point-snap parameters
                LineSeriesCoordinateSolveResult solveResult = new LineSeriesCoordinateSolveResult { SolveStatus = LineSeriesSolveStatus.NoPointsFound };
                // Both results start as NoPointsFound, and only the one matching the series kind
                // can become OK; the test after this block reads just that one.
                DigitalLineSeriesCoordinateSolveResult solveResultDig = new DigitalLineSeriesCoordinateSolveResult { SolveStatus = LineSeriesSolveStatus.NoPointsFound };
                PointDouble2D coordCache;

                // Value-based solving runs when nvjwy is negative or snapping is off. With
                // snapping on and a non-negative nvjwy, this block is skipped, both results stay
                // NoPointsFound, and the coordinate-based fallback below is used.
                if (series.nvjwy < 0 || !cursor.m_bSnapToPoints)
                {
                    // Find series X coordinate closest to axis X coordinate = cursor syncs to data
                    if (series is DigitalLineSeries digitalSeries) // DigitalLineSeries
                    {
                        // Finds the data point nearest to the cursor X value; its index is also
                        // stored in lxnxd.
                        DigitalLineSeriesValueSolveResult valueSolveResult = digitalSeries.SolveYValueAtXValue(cursor.m_dXValue);
                        if (valueSolveResult.SolveStatus == RectangleSolveStatus.OK)
                        {
                            digitalSeries.lxnxd = valueSolveResult.NearestDataPointIndex;

                            // When snapping, MinIndex is the nearest point itself. Otherwise it is
                            // the point starting the segment that holds the cursor. Example:
                            // nearest index 5 at X 10 gives MinIndex 4 for a cursor at 9.6 and
                            // MinIndex 5 for a cursor at 10.3.
                            if (cursor.m_bSnapToPoints)
                            {
                                solveResultDig.MinIndex = valueSolveResult.NearestDataPointIndex;
                            }
                            else if (cursor.m_dXValue < valueSolveResult.NearestX) // Cursor x-position is to the left of the point closest to the cursor
                            {
                                // Clamped so that a cursor left of point 0 still uses index 0
                                // instead of -1.
                                solveResultDig.MinIndex = 0 < valueSolveResult.NearestDataPointIndex ? valueSolveResult.NearestDataPointIndex - 1 : 0;
                            }
                            else // Cursor x-position is to the right of the point closest to the cursor
                            {
                                solveResultDig.MinIndex = valueSolveResult.NearestDataPointIndex;
                            }

                            // A single point means CoordTop and CoordBottom are set equal below,
                            // giving a zero-height range.
                            solveResultDig.PointCount = 1;

                            // pointIndex and lineIndex are seeded from nvjuy and nvjwq and passed
                            // by ref, so sedbw may advance them while locating the point.
                            int pointIndex = digitalSeries.nvjuy;
                            int lineIndex = digitalSeries.nvjwq[pointIndex];
                            // Y limiting is requested if either the segment limit mode is not Off
                            // or stack-segment limiting is on.
                            bool limitToSegment = digitalSeries.m_eLimitYToSegment != LimitYToSegment.Off || digitalSeries.m_bLimitYToStackSegment;

                            // When MinIndex is the nearest point, Y comes from the solver's YMin;
                            // otherwise it comes from the coordinate sedbw read for the earlier
                            // point. Either way m_dOffset is added before nvjga.umqef is applied.
                            if (solveResultDig.MinIndex == valueSolveResult.NearestDataPointIndex)
                            {
                                if (digitalSeries.sedbw(solveResultDig.MinIndex, ref pointIndex, ref lineIndex, out coordCache, limitToSegment, false))
                                {
                                    solveResultDig.CoordTop = solveResultDig.CoordBottom = digitalSeries.nvjga.umqef(valueSolveResult.YMin + digitalSeries.m_dOffset);
                                    // The coordinate that sedbw returned is mapped through
                                    // axisX.ctlml within the xMin..xMax range to give NearestX.
                                    solveResultDig.NearestX = axisX.ctlml(coordCache.X, xMin, xMax);
                                }
                            }
                            else
                            {
                                if (digitalSeries.sedbw(solveResultDig.MinIndex, ref pointIndex, ref lineIndex, out PointDouble2D coordCache2, limitToSegment, false))
                                {
                                    solveResultDig.CoordTop = solveResultDig.CoordBottom = digitalSeries.nvjga.umqef(coordCache2.Y + digitalSeries.m_dOffset);
                                    solveResultDig.NearestX = axisX.ctlml(coordCache2.X, xMin, xMax);
                                }
                            }

                            solveResultDig.SolveStatus = LineSeriesSolveStatus.OK;
                        }
                    }
                    else // default
                    {
                        // Same scheme for other block series, except that the snap flag is not
                        // consulted here. With snapping on and nvjwy negative, MinIndex can still
                        // be the point before the nearest one.
                        LineSeriesValueSolveResult valueSolveResult = series.SolveYValueAtXValue(cursor.m_dXValue);
                        if (valueSolveResult.SolveStatus == LineSeriesSolveStatus.OK)
                        {
                            // Storing a non-negative index here means that, while it stays so, a
                            // later call with snapping on skips value solving at the test above.
                            series.nvjwy = valueSolveResult.NearestDataPointIndex;
                            if (cursor.m_dXValue < valueSolveResult.NearestX) // Cursor x-position is to the left of the point closest to the cursor
                            {
                                solveResult.MinIndex = 0 < valueSolveResult.NearestDataPointIndex ? valueSolveResult.NearestDataPointIndex - 1 : 0;
                            }
                            else // Cursor x-position is to the right of the point closest to the cursor
                            {
                                solveResult.MinIndex = valueSolveResult.NearestDataPointIndex;
                            }
                            solveResult.PointCount = 1;

                            if (solveResult.MinIndex == valueSolveResult.NearestDataPointIndex)
                            {
                                // wiudu reads point MinIndex into coordCache. Its X gives
                                // NearestX, and its Y is used only in the branch where MinIndex is
                                // the earlier point.
                                series.wiudu(solveResult.MinIndex, out coordCache);
                                solveResult.CoordTop = solveResult.CoordBottom = series.nvjga.umqef(valueSolveResult.YMin + series.m_dOffset);
                                solveResult.NearestX = axisX.ctlml(coordCache.X, xMin, xMax);
                            }
                            else
                            {
                                series.wiudu(solveResult.MinIndex, out coordCache);
                                solveResult.CoordTop = solveResult.CoordBottom = series.nvjga.umqef(coordCache.Y + series.m_dOffset);
                                solveResult.NearestX = axisX.ctlml(coordCache.X, xMin, xMax);
                            }

                            solveResult.SolveStatus = LineSeriesSolveStatus.OK;
                        }
                    }
                }

                // The ternary tests only the result that matches the series kind. If value solving
                // was skipped or failed, solving from the cursor's Y coordinate is tried instead.
                if (!(series is DigitalLineSeries ? solveResultDig.SolveStatus == LineSeriesSolveStatus.OK : solveResult.SolveStatus == LineSeriesSolveStatus.OK)) // Point snap didn't solve, use coordinate-based solving
                {
                    if (series is DigitalLineSeries digitalSeries) // DigitalLineSeries
                    {
                        solveResultDig = digitalSeries.sedce(cursorY, false);
                    }
                    else // default
                    {
                        solveResult = series.wiudp(cursorY, -1, false);
                    }
                }
                // Both results are forwarded: qbuhx reads solveResultDig for DigitalLineSeries and
                // solveResult otherwise. series.nvjes serves as the colour for hair-cross colour
                // mixing.
                qbuhx(axisX, xMin, xMax, cursor, trackPoints, ref found, ref nearestValueX, cursorValueX, ref nearestDistance, series, series.nvjes, ref ypos, ref solveResult, ref solveResultDig, drawDirect);
            }
        }

        /// <summary>
        /// Turns a solve result into cursor drawing for one series. The series kind decides which
        /// result structure is read and, when snapping, how the final data point is chosen. Before
        /// returning, each snapping branch that resolves a point updates the shared nearest-X
        /// accumulators.
        /// </summary>
        private void qbuhx(
            AxisX axisX,
            double xMin,
            double xMax,
            LineSeriesCursor cursor,
            List<PointInt> trackPoints,
            ref bool found,
            ref double nearestValueX,
            double cursorValueX,
            ref double nearestDistance,
            SeriesBaseXY series,
            ColorRD seriesColor,
            ref float trackY,
            ref LineSeriesCoordinateSolveResult solveResult,
            ref DigitalLineSeriesCoordinateSolveResult solveResultDig,
            bool drawDirect = true)
        {
            bool isDigitalLineSeries = series is DigitalLineSeries; // Digital LineSeries only

            // An unsolved result means nothing is drawn, no track point is added and the
            // accumulators keep their values.
            if (isDigitalLineSeries && solveResultDig.SolveStatus != LineSeriesSolveStatus.OK)
            {
                return; // no series to point-snap, return
            }
            else if (!isDigitalLineSeries && solveResult.SolveStatus != LineSeriesSolveStatus.OK)
            {
                return; // no series to point-snap, return
            }

            if (cursor.m_bSnapToPoints) // Point-snapped series cursor
            {
                bool m_bNonPoinByPointCoord; // true = can't determine coord by point
                float m_fCoordBottom, m_fCoordTop;
                int coordY;

                // Starting at MinIndex, the loop walks right while the X distance to the cursor
                // strictly decreases, and stops at the first point that is not closer or at an
                // exact hit. Example: X values 1, 2, 3, 4, cursor 3.2 and MinIndex 0 give
                // distances 2.2, 1.2, 0.2 and 0.8, so the walk ends at index 2.
                if (series is PointLineSeries series1) // No multiple Y points available
                {
                    int index = solveResult.MinIndex;
                    int minIndex = index; // Index of the series point
                    // Points are read from m_points or m_pointsWithErrors depending on
                    // m_pointsType, here and in every later access in this branch.
                    double minDistanceFromCursorToSeriesPoint = series1.m_pointsType == DataPointsType.Single ? Math.Abs(series1.m_points[index].X - cursor.m_dXValue) : Math.Abs(series1.m_pointsWithErrors[index].X - cursor.m_dXValue);
                    // When the starting point lies exactly on the cursor, no search is made.
                    if (0.0 < minDistanceFromCursorToSeriesPoint)
                    {
                        for (int i = solveResult.MinIndex + 1; i < series1.nvjrc; i++)
                        {
                            double dist = series1.m_pointsType == DataPointsType.Single ? Math.Abs(series1.m_points[i].X - cursor.m_dXValue) : Math.Abs(series1.m_pointsWithErrors[i].X - cursor.m_dXValue);
                            // An equal distance also stops the walk, so a tie keeps the lower
                            // index.
                            if (!(dist < minDistanceFromCursorToSeriesPoint))
                            {
                                break;
                            }
                            minDistanceFromCursorToSeriesPoint = dist;
                            minIndex = i;
                            if (dist == 0.0)
                            {
                                break;
                            }
                        }
                    }

                    m_fCoordTop = solveResult.CoordTop;
                    m_fCoordBottom = solveResult.CoordBottom;
                    solveResult.MinIndex = minIndex;
                    if (series1.m_pointsType == DataPointsType.Single)
                    {
                        m_fCoordTop = m_fCoordBottom = series1.nvjga.umqef(series1.m_points[minIndex].Y);
                        // NearestX is recomputed from the chosen point through nvjfz.ctlmj and
                        // truncated to int.
                        solveResult.NearestX = (int)series1.nvjfz.ctlmj(series1.m_points[minIndex].X, false, null);
                    }
                    else
                    {
                        m_fCoordTop = m_fCoordBottom = series1.nvjga.umqef(series1.m_pointsWithErrors[minIndex].Y);
                        solveResult.NearestX = (int)series1.nvjfz.ctlmj(series1.m_pointsWithErrors[minIndex].X, false, null);
                    }
                    // The stored coordinates are replaced only when the walk moved off the
                    // solver's index; otherwise the solver's CoordTop and CoordBottom stand.
                    if (index != solveResult.MinIndex)
                    {
                        solveResult.CoordTop = m_fCoordTop;
                        solveResult.CoordBottom = m_fCoordBottom;
                        solveResult.PointCount = 1;
                    }
                    // The accumulator works in data X units, not screen coordinates, and a point
                    // replaces the stored one only when it is strictly nearer.
                    double pointX = series1.m_pointsType == DataPointsType.Single ? series1.m_points[solveResult.MinIndex].X : series1.m_pointsWithErrors[solveResult.MinIndex].X;
                    double distance = Math.Abs(cursorValueX - pointX);
                    if (!found || distance < nearestDistance)
                    {
                        found = true;
                        nearestValueX = pointX;
                        nearestDistance = distance;
                    }
                }
                else if (series is SampleDataSeries series2) // No multiple Y points possible
                {
                    // The sample index is rounded to nearest by adding 0.5 before truncating.
                    // Example: first timestamp 0 and 100 Hz give 12.3 + 0.5 → 12 at X 0.123 and
                    // 13.2 → 13 at X 0.127. A cursor slightly before the first sample, such as
                    // -0.004, gives 0.1 → 0.
                    int index = (int)((cursor.m_dXValue - series2.m_dFirstSampleTimeStamp) * series2.m_dSamplingFrequency + 0.5);
                    // The solver's point is replaced only by a different in-range index. An
                    // out-of-range index leaves the solver's result as it is.
                    if (solveResult.MinIndex != index && 0 <= index && index < series2.nvjrc)
                    {
                        // NearestX is the sample's own time mapped through axisX.ctlml and
                        // rounded, so the cursor lands on the sample.
                        solveResult.NearestX = (float)Math.Round(axisX.ctlml(index / series2.m_dSamplingFrequency + series2.m_dFirstSampleTimeStamp, xMin, xMax));
                        solveResult.MinIndex = index;
                        // The sample buffer is chosen by the sample format; only the buffer
                        // matching m_enumSampleFormat is read.
                        if (series2.m_enumSampleFormat == SampleFormat.DoubleFloat)
                        {
                            solveResult.CoordTop = solveResult.CoordBottom = series2.nvjga.ValueToCoord(series2.m_aSamplesDouble[index], false);
                        }
                        else
                        {
                            solveResult.CoordTop = solveResult.CoordBottom = series2.nvjga.ValueToCoord(series2.m_aSamplesSingle[index], false);
                        }
                        solveResult.PointCount = 1;
                    }
                    // Guards the accumulator against a MinIndex outside the sample range, which
                    // can still come from the solver.
                    if (0 <= solveResult.MinIndex && solveResult.MinIndex < series2.nvjrc)
                    {
                        double sampleX = solveResult.MinIndex / series2.m_dSamplingFrequency + series2.m_dFirstSampleTimeStamp;
                        double distance = Math.Abs(cursorValueX - sampleX);
                        if (!found || distance < nearestDistance)
                        {
                            found = true;
                            nearestValueX = sampleX;
                            nearestDistance = distance;
                        }
                    }
                }
                else if (isDigitalLineSeries) // DigitalLineSeries
                {
                    DigitalLineSeries series4 = series as DigitalLineSeries;
                    // Unlike the rounding used for SampleDataSeries, this truncates, which gives
                    // the sample at or before the cursor. The mapped screen X of that sample and
                    // of the next one are then compared with the solver's NearestX.
                    long index = (long)((cursor.m_dXValue - series4.m_dFirstSampleTimeStamp) * series4.m_dSamplingFrequency);
                    if (0 <= index && index < series4.lxnwo)
                    {
                        float cursorXValue = (float)Math.Round(axisX.ctlml(index / series4.m_dSamplingFrequency + series4.m_dFirstSampleTimeStamp, xMin, xMax));
                        float cursorXValuePlusOne = (float)Math.Round(axisX.ctlml((index + 1) / series4.m_dSamplingFrequency + series4.m_dFirstSampleTimeStamp, xMin, xMax));

                        // Strict comparison, so when both candidates are equally far from
                        // NearestX, the later sample index + 1 is chosen.
                        if (Math.Abs(cursorXValue - solveResultDig.NearestX) < Math.Abs(cursorXValuePlusOne - solveResultDig.NearestX)) // look for data point that's closest to the cursor
                        {
                            solveResultDig.MinIndex = index;
                        }
                        else
                        {
                            solveResultDig.MinIndex = index + 1; // +1 to get the next sample
                        }

                        // The chosen sample's time becomes the X for the accumulator. Its Y, read
                        // through wiuds and shifted by m_dOffset, is converted with ValueToCoord.
                        double actualDataPointCursorX = solveResultDig.MinIndex / series4.m_dSamplingFrequency + series4.m_dFirstSampleTimeStamp;
                        double yValue = series4.wiuds(solveResultDig.MinIndex).Y;
                        solveResultDig.CoordTop = solveResultDig.CoordBottom = series4.nvjga.ValueToCoord(yValue + series4.m_dOffset, false);
                        solveResultDig.PointCount = 1;
                        double cursorXDistance = Math.Abs(cursorValueX - actualDataPointCursorX);
                        if (!found || cursorXDistance < nearestDistance)
                        {
                            found = true;
                            nearestValueX = actualDataPointCursorX;
                            nearestDistance = cursorXDistance;
                        }
                    }
                }
                else if (series is SampleDataBlockSeries series3)
                {
                    // Same truncate-then-compare scheme as the digital branch, bounded by nvjrc
                    // and reading the Y value through wiudb.
                    int index = (int)((cursor.m_dXValue - series3.m_dFirstSampleTimeStamp) * series3.m_dSamplingFrequency);
                    if (0 <= index && index < series3.nvjrc)
                    {
                        float cursorXValue = (float)Math.Round(axisX.ctlml(index / series3.m_dSamplingFrequency + series3.m_dFirstSampleTimeStamp, xMin, xMax));
                        float cursorXValuePlusOne = (float)Math.Round(axisX.ctlml((index + 1) / series3.m_dSamplingFrequency + series3.m_dFirstSampleTimeStamp, xMin, xMax));
                        if (Math.Abs(cursorXValue - solveResult.NearestX) < Math.Abs(cursorXValuePlusOne - solveResult.NearestX)) // look for data point that's closest to the cursor
                        {
                            solveResult.MinIndex = index;
                        }
                        else
                        {
                            solveResult.MinIndex = index + 1; // +1 to get the next sample
                        }
                        double actualDataPointCursorX = solveResult.MinIndex / series3.m_dSamplingFrequency + series3.m_dFirstSampleTimeStamp;
                        series3.wiudb(solveResult.MinIndex, out double yValue);
                        solveResult.CoordTop = solveResult.CoordBottom = series3.nvjga.ValueToCoord(yValue + series3.m_dOffset, false);
                        solveResult.PointCount = 1;
                        double cursorXDistance = Math.Abs(cursorValueX - actualDataPointCursorX);
                        if (!found || cursorXDistance < nearestDistance)
                        {
                            found = true;
                            nearestValueX = actualDataPointCursorX;
                            nearestDistance = cursorXDistance;
                        }
                    }
                }
                else if (series is LiteLineSeries series5)
                {
                    int index;
                    // Starts as NaN; when no coordinate is read, coord.X and coord.Y stay NaN.
                    PointDouble2D coord = new PointDouble2D(double.NaN, double.NaN);
                    int lineIndex, lineIndex2;
                    // With a solved result, the coordinate of MinIndex is read starting from nvjuy
                    // and its nvjwq entry. Otherwise wiuek locates an index and line index from
                    // the cursor X value.
                    if (solveResult.SolveStatus == LineSeriesSolveStatus.OK)
                    {
                        lineIndex = series5.nvjuy;
                        lineIndex2 = series5.nvjwq[lineIndex];
                        index = solveResult.MinIndex;
                        series5.wiudu(index, ref lineIndex, ref lineIndex2, out coord);
                    }
                    else
                    {
                        index = series5.wiuek(cursor.m_dXValue, out lineIndex, out int lineIndex3);
                    }
                    // Re-derived after either path so that lineIndex2 matches the lineIndex now in
                    // use.
                    lineIndex2 = series5.nvjwq[lineIndex];
                    if (0 <= index && index < series5.nvjrc)
                    {
                        if (solveResult.SolveStatus != LineSeriesSolveStatus.OK)
                        {
                            series5.wiudu(index, ref lineIndex, ref lineIndex2, out coord);
                        }
                        solveResult.CoordTop = solveResult.CoordBottom = series5.nvjga.ValueToCoord(coord.Y + series5.m_dOffset, false);
                        solveResult.PointCount = 1;
                        double cursorXDistance;
                        // The accumulator uses the X of the coordinate read for the point.
                        double actualDataPointCursorX = coord.X;
                        cursorXDistance = Math.Abs(cursorValueX - actualDataPointCursorX);
                        if (!found || cursorXDistance < nearestDistance)
                        {
                            found = true;
                            nearestValueX = actualDataPointCursorX;
                            nearestDistance = cursorXDistance;
                        }
                    }
                }

                m_bNonPoinByPointCoord = false;
                // With snapping on, trackY receives the NearestX of the relevant result, and
                // m_bNonPoinByPointCoord stays false.
                if (cursor.m_bSnapToPoints)
                {
                    if (isDigitalLineSeries)
                    {
                        trackY = solveResultDig.NearestX;
                    }
                    else
                    {
                        trackY = solveResult.NearestX;
                    }
                }
                else
                {
                    if (isDigitalLineSeries)
                    {
                        if (solveResultDig.PointCount == 1)
                        {
                            m_bNonPoinByPointCoord = true;
                        }
                    }
                    else if (solveResult.PointCount == 1)
                    {
                        m_bNonPoinByPointCoord = true;
                    }
                }

                if (isDigitalLineSeries)
                {
                    m_fCoordTop = solveResultDig.CoordTop;
                    m_fCoordBottom = solveResultDig.CoordBottom;
                }
                else
                {
                    m_fCoordTop = solveResult.CoordTop;
                    m_fCoordBottom = solveResult.CoordBottom;
                }
                // fofrc receives trackY by ref along with both results, and returns the Y
                // coordinate used for the tracker and for the track point.
                coordY = series.fofrc(ref trackY, isDigitalLineSeries, solveResult, solveResultDig, m_bNonPoinByPointCoord, xMin, xMax, null);

                // The hair cross is a full-width strip running from the left margin across the
                // width oapci less both margins, at a Y and thickness chosen by the cursor options
                // below.
                if (cursor.m_enumStyle == CursorStyle.HairCrossTracking)
                {
                    float m_fLineWidth = 1.0f;
                    // The centred value is kept only in the thin hair-cross case without the
                    // non-point flag; the other branches overwrite it.
                    float cursorTrackerLocationY = (m_fCoordTop + m_fCoordBottom) / 2; // centered
                    if (m_bNonPoinByPointCoord)
                    {
                        cursorTrackerLocationY = coordY;
                    }

                    if (cursor.m_bIndicateTrackYRange) // Indicate track for range
                    {
                        // Range mode makes the strip span CoordTop to CoordBottom, with at least 1
                        // pixel. Example: top 120 and bottom 120.4 give 0.4, which is raised to 1.
                        m_fLineWidth = m_fCoordBottom - m_fCoordTop;

                        if (m_bNonPoinByPointCoord)
                        {
                            cursorTrackerLocationY = coordY;
                        }
                        else
                        {
                            cursorTrackerLocationY = m_fCoordTop;
                        }

                        if (m_fLineWidth < 1.0f)
                        {
                            m_fLineWidth = 1.0f;
                        }
                    }
                    else if (cursor.m_bThinHairCross)
                    {
                        m_fLineWidth = 1.0f;
                    }
                    else
                    {
                        // A line-style width is centred on the tracked Y by moving up half of it.
                        // Example: CoordTop 200 and width 3 give a strip from 198.5 to 201.5.
                        m_fLineWidth = (float)cursor.m_lineStyle.m_dWidth;
                        if (m_bNonPoinByPointCoord)
                        {
                            cursorTrackerLocationY = (float)(coordY - m_fLineWidth / 2);
                        }
                        else
                        {
                            cursorTrackerLocationY = (float)(m_fCoordTop - m_fLineWidth / 2);
                        }
                    }

                    RectangleRD lineRect = new RectangleRD(m_viewXY.m_iMarginLeft, cursorTrackerLocationY, oapci - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight, m_fLineWidth);
                    ColorRD lineColor;
                    // Colour mixing blends the cursor's line colour with the series colour through
                    // vhurk, so each series gets its own tint.
                    if (cursor.m_bHairCrossColorMixing)
                    {
                        lineColor = cursor.m_lineStyle.nvjes.vhurk(seriesColor, 40);
                    }
                    else
                    {
                        lineColor = cursor.m_lineStyle.nvjes;
                    }
                    // drawDirect true paints the strip at once through m_rd.mcriq. Otherwise the
                    // rectangle and colour are handed to oapkn.atqeq.
                    if (drawDirect)
                    {
                        m_rd.mcriq(lineRect, lineColor);
                    }
                    else
                    {
                        oapkn.atqeq(lineRect, lineColor);
                    }
                }
                else if (cursor.m_enumStyle == CursorStyle.PointTracking)
                {
                    // PointTracking draws nothing here; it only collects the position in
                    // trackPoints.
                    trackPoints.Add(new PointInt((int)trackY, coordY));
                }
            }
            else // Linear interpolation series cursors
            {
                // Without snapping, fofrc interpolates on the series; int.MinValue means it found
                // no position, so nothing is drawn or collected.
                int cursorTrackerLocationY = series.fofrc(ref trackY, isDigitalLineSeries, solveResult, solveResultDig, true, xMin, xMax, null);
                if (cursorTrackerLocationY == int.MinValue)
                {
                    return;
                }
                if (cursor.m_enumStyle == CursorStyle.HairCrossTracking)
                {
                    float m_fLineWidth = 1.0f;
                    float lineLocationY = cursorTrackerLocationY;
                    if (cursor.m_bIndicateTrackYRange)
                    {
                        // Range mode spans the relevant result's CoordTop to CoordBottom, with a
                        // minimum thickness of 1 pixel as in the snapping branch.
                        m_fLineWidth = isDigitalLineSeries ? solveResultDig.CoordBottom - solveResultDig.CoordTop : solveResult.CoordBottom - solveResult.CoordTop;
                        lineLocationY = isDigitalLineSeries ? solveResultDig.CoordTop : solveResult.CoordTop;

                        if (m_fLineWidth < 1.0f)
                        {
                            m_fLineWidth = 1.0f;
                        }
                    }
                    else if (cursor.m_bThinHairCross)
                    {
                        m_fLineWidth = 1.0f;
                    }
                    else
                    {
                        m_fLineWidth = (float)cursor.m_lineStyle.m_dWidth;
                        // The line-style width is centred on the interpolated Y by moving up half
                        // the width.
                        lineLocationY = (float)(cursorTrackerLocationY - m_fLineWidth / 2);
                    }

                    RectangleRD lineRect = new RectangleRD(m_viewXY.m_iMarginLeft, lineLocationY, oapci - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight, m_fLineWidth);
                    ColorRD lineColor;
                    if (cursor.m_bHairCrossColorMixing)
                    {
                        lineColor = cursor.m_lineStyle.nvjes.vhurk(seriesColor, 40);
                    }
                    else
                    {
                        lineColor = cursor.m_lineStyle.nvjes;
                    }
                    if (drawDirect)
                    {
                        m_rd.mcriq(lineRect, lineColor);
                    }
                    else
                    {
                        oapkn.atqeq(lineRect, lineColor);
                    }
                }
                else if (cursor.m_enumStyle == CursorStyle.PointTracking)
                {
                    trackPoints.Add(new PointInt((int)trackY, cursorTrackerLocationY));
                }
            }
        }

        /* Collects the visible high-low and area series of the X axis and draws them. */
        private void qbuhy(
            AxisX axisX,
            double xMin,
            double xMax,
            int pass,
            double value,
            int index)
        {
            // Nothing is gathered without a renderer, and pass values other than 0 and 1 are
            // ignored.
            if (m_rd == null)
            {
                return;
            }
            if (pass < 0 || pass > 1)
            {
                return;
            }
            // Visible high-low series of this axis come first, then visible area series, so qbufu
            // receives them in that order.
            IList<HighLowSeriesBase> list = new List<HighLowSeriesBase>();
            int count = m_viewXY.m_listHighLowSeries.Count;
            for (int i = 0; i < count; i++)
            {
                HighLowSeries highLowSeries = m_viewXY.m_listHighLowSeries[i];
                if (highLowSeries.nvjfz == axisX && highLowSeries.m_bVisible)
                {
                    list.Add(highLowSeries);
                }
            }
            count = m_viewXY.m_listAreaSeries.Count;
            for (int j = 0; j < count; j++)
            {
                AreaSeries areaSeries = m_viewXY.m_listAreaSeries[j];
                if (areaSeries.nvjfz == axisX && areaSeries.m_bVisible)
                {
                    list.Add(areaSeries);
                }
            }
            // qbufu is called only when at least one series qualifies.
            if (0 < list.Count)
            {
                qbufu(list, index, value, pass, xMin, xMax);
            }
        }

        private void qbuhz(
            AxisX axisX,
            double xMin,
            double xMax,
            int pass,
            double value,
            int index)
        {
            // Same guards as qbuhy: this requires a renderer and pass 0 or 1.
            if (m_rd == null)
            {
                return;
            }
            if (pass < 0 || pass > 1)
            {
                return;
            }
            // GetHighLowSeriesOfAxisX selects the series here. The list goes to qbuga along with
            // pass, the axis, the range and index, and the value parameter is not passed on.
            IList<HighLowSeriesBase> allowedSeries = m_viewXY.GetHighLowSeriesOfAxisX(axisX);
            if (0 < allowedSeries.Count)
            {
                qbuga(allowedSeries, pass, axisX, xMin, xMax, false, index);
            }
        }

        /* Draws the fill and highlight effect for the high low series based on the graph rect dimensions. */
        private void qbuia(HighLowSeriesBase series, bool reversed)
        {
            // The two limits may come in either order: y takes the smaller and height the
            // difference. Example: limits 300 and 180 give a band from 180 with height 120.
            float firstLimitY = series.nvjyp;
            float secondLimitY = series.nvjyo;
            int left = (int)m_viewXY.nvjly.Left;
            int top = (int)m_viewXY.nvjly.Top;
            int right = (int)m_viewXY.nvjly.Right;
            int bottom = (int)m_viewXY.nvjly.Bottom;
            ColorRD color = series.nvjxr;
            bool highlighted = series.IsHighlighted();
            // In Blink mode, each highlighted draw increments oapcf and uses oapbo as the overlay
            // colour; other modes keep the series colour nvjxr.
            if (highlighted)
            {
                if (series.m_mouseHighlight == Highlight.Blink)
                {
                    oapcf++;
                    color = oapbo;
                }
                else
                {
                    color = series.nvjxr;
                }
            }
            // The highlight state found on this draw is stored in nvjfa.
            series.nvjfa = highlighted;
            float y = (firstLimitY < secondLimitY) ? firstLimitY : secondLimitY;
            float height = Math.Abs(firstLimitY - secondLimitY);
            if (series.m_bUseLimits)
            {
                RectangleRD rect = new RectangleRD(left, y, right - left, height);
                // The reverse fill is used when the axis reversal differs from the reversed
                // argument, and the normal fill when they match.
                if (series.nvjga.m_bReversed != reversed)
                {
                    qbuei(rect, series.m_fillReverse, false, m_viewXY.nvjlz);
                }
                else
                {
                    qbuei(rect, series.m_fill, false, m_viewXY.nvjlz);
                }
                if (highlighted)
                {
                    // A temporary solid fill is built for the overlay and disposed right after
                    // qbuei has used it.
                    Fill fill = new Fill(null);
                    fill.nvjes = color;
                    fill.m_enumStyle = RectFillStyle.ColorOnly;
                    fill.m_enumGradientFillType = GradientFill.Solid;
                    qbuei(m_viewXY.nvjly, fill, false, RectangleRD.Empty);
                    fill.Dispose();
                }
                // nvjxs and nvjxt paint the parts of the graph area outside the band. On a
                // reversed axis, the limit that bounds each part is swapped, and the +1 and +0.5
                // terms make the parts reach the bottom and first-limit edges.
                if (series.nvjga.m_bReversed)
                {
                    m_rd.mcriq(new RectangleRD(left, secondLimitY, right - left, bottom - secondLimitY + 1f), series.nvjxs);
                    m_rd.mcriq(new RectangleRD(left, top, right - left, firstLimitY - top + 0.5f), series.nvjxt);
                }
                else
                {
                    m_rd.mcriq(new RectangleRD(left, top, right - left, secondLimitY - top), series.nvjxs);
                    m_rd.mcriq(new RectangleRD(left, firstLimitY, right - left, bottom - firstLimitY + 1f), series.nvjxt);
                }
            }
            else
            {
                // Without limits, the whole graph rectangle takes the fill.
                RectangleRD rect2 = new RectangleRD(left, top, right - left, bottom - top);
                if (series.nvjga.m_bReversed != reversed)
                {
                    qbuei(rect2, series.m_fillReverse, false, m_viewXY.nvjlz);
                }
                else
                {
                    qbuei(rect2, series.m_fill, false, m_viewXY.nvjlz);
                }
            }
            // The highlight overlay covers the whole graph rectangle and is clipped to nvjlz.
            if (highlighted)
            {
                Fill fill2 = new Fill(null);
                fill2.nvjes = color;
                fill2.m_enumStyle = RectFillStyle.ColorOnly;
                fill2.m_enumGradientFillType = GradientFill.Solid;
                qbuei(m_viewXY.nvjly, fill2, false, m_viewXY.nvjlz);
                fill2.Dispose();
            }
        }

        /// <summary>
        /// Checks if position is over control.
        /// </summary>
        /// <param name="x">Position x</param>
        /// <param name="y">Position y</param>
        public bool IsPositionOver(int x, int y)
        {
            // Bounds are inclusive at both ends: with oapci 800, x = 800 counts as over and 801
            // does not, and the same holds for y with oapch.
            if (!(x < 0) && x <= oapci && y >= 0 && y <= oapch)
            {
                return true;
            }
            return false;
        }
    }
}

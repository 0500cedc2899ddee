// First-commit members of LightningChart.GridLinesAndCursors.cs, moved here verbatim (kept out of the build): nothing in any part calls
// GenerateGridLinesData under any name; RenderCursors, the Direct3D page pass's cursor pass, runs 016's DrawCursors body in
// LightningChart.GridLinesAndCursors.cs. Both bodies run on names no part declares (LineSeriesCursor.natpg/natpf,
// AxisX.RelativeValueToCoord, ColorRD.InterpolateColors, IRenderingEngine.ApplyClipRect/FillOpaquePath/GetRenderRange/FillRect, ...).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.WinForms.Charting.Views.ViewXY;

namespace ElvaRo.WinForms.Charting
{
    public sealed partial class LightningChart : System.Windows.Forms.UserControl, IChartNode
    {
        /// <summary>
        /// Builds one vertex pair per grid line along an axis: 'steps' lines inside each major
        /// interval, then 'steps' lines running outward from the first major value and another
        /// 'steps' running outward from the last. Only lines whose coordinate falls within
        /// [drawingAreaStart, drawingAreaEnd] are kept. tmVal receives the axis value of each kept
        /// line, so tmVal[i] belongs to vertices 2i and 2i+1.
        /// </summary>
        private PointFloat[] GenerateGridLinesData(PointFloat[] lineCoordPair, double[] tmStepValues, bool axisIsX, int steps, float plotStart, float plotEnd, float drawingAreaStart, float drawingAreaEnd, bool minorTicks, double minorTicksStep, AxisBase axis, out double[] tmVal)
        {
            // lineCoordPair holds two points per major tick, so half its length is the number of
            // major values read from tmStepValues. tmStepValues must therefore hold at least that
            // many entries.
            int tmMainSteps = lineCoordPair.Length / 2;
            if (tmMainSteps == 0)
            {
                tmVal = null;
                return null;
            }
            // Sizes the arrays for the worst case. For example, 4 major values and steps = 5 give
            // 3*5 interior lines plus 5 before the first and 5 after the last, 25 lines in total,
            // which is 50 vertices.
            int tmTotalSteps = (tmMainSteps - 1) * steps + (2 * steps);

            PointFloat[] tmOut = new PointFloat[tmTotalSteps * 2];
            tmVal = new double[tmTotalSteps];
            int index = 0;
            float tmposy;
            double step;
            double initval;
            // Only one of ax or ay is assigned. If the axis passed in is not of the type that
            // axisIsX implies, the cast leaves it null and the coordinate calls below fail.
            AxisX ax = null;
            AxisY ay = null;
            if (axisIsX)
                ax = axis as AxisX;
            else
                ay = axis as AxisY;

            for (int main=0;main<tmMainSteps-1;main++)
            {
                // Splits each major interval into 'steps' equal parts. Sub-step 0 is the major
                // value itself, so every major line except the last is emitted here. The last
                // major value is emitted as the first line of the trailing loop. A steps value of
                // 0 makes this division produce infinity or NaN, but the inner loop then does not
                // run.
                step = (tmStepValues[main + 1] - tmStepValues[main]) / steps;
                initval = tmStepValues[main];

                if (axisIsX)
                {
                    for (int sub = 0; sub < steps; sub++)
                    {
                        // X axes map through RelativeValueToCoord, while Y axes below map through
                        // ValueToCoord against the drawing-area span. The two branches are not
                        // interchangeable.
                        tmposy = ax.RelativeValueToCoord(initval, false);

                        if (drawingAreaStart <= tmposy && tmposy <= drawingAreaEnd)
                        {
                            tmOut[index].X = tmposy;
                            tmOut[index].Y = plotStart;
                            tmOut[index + 1].X = tmposy;
                            tmOut[index + 1].Y = plotEnd;

                            // index advances by 2 per kept line, so index / 2 is the slot of the
                            // line just written. Rejected lines leave no gap.
                            tmVal[index / 2] = initval;
                            index += 2;
                        }

                        initval += step;
                    }
                }
                else
                {
                    for (int sub = 0; sub < steps; sub++)
                    {
                        tmposy = ay.ValueToCoord(initval, drawingAreaStart, (drawingAreaEnd - drawingAreaStart));

                        if (drawingAreaStart <= tmposy && tmposy <= drawingAreaEnd)
                        {
                            tmOut[index].X = plotStart;
                            tmOut[index].Y = tmposy;
                            tmOut[index + 1].X = plotEnd;
                            tmOut[index + 1].Y = tmposy;

                            tmVal[index / 2] = initval;
                            index += 2;
                        }

                        initval += step;
                    }
                }
            }

            // Leading extension: starts at the first major value and walks downward by 'step' each
            // iteration. The first emitted line coincides with the first major line already
            // written, so that line appears twice.
            initval = tmStepValues[0];
            // The outward span is tmStepValues[0] minus tmStepValues[0] / minorTicksStep, so it
            // scales with the value itself rather than with the major spacing. For example, a
            // first value of 10 with minorTicksStep 10 and steps 5 gives a step of (10 - 1) / 5 =
            // 1.8, producing 10, 8.2, 6.4, 4.6 and 2.8. A first value of 0 gives a step of 0,
            // which repeats the same line 'steps' times. A minorTicksStep of 0 makes the step
            // infinite or NaN.
            step = (tmStepValues[0] - tmStepValues[0] / minorTicksStep) / steps;

            for (int res = 0; res < steps; res++)
            {
                if (axisIsX)
                {
                    tmposy = ax.RelativeValueToCoord(initval, false);

                    if (drawingAreaStart <= tmposy && tmposy <= drawingAreaEnd)
                    {
                        tmOut[index].X = tmposy;
                        tmOut[index].Y = plotStart;
                        tmOut[index + 1].X = tmposy;
                        tmOut[index + 1].Y = plotEnd;

                        tmVal[index / 2] = initval;
                        index += 2;
                    }
                }
                else
                {
                    tmposy = ay.ValueToCoord(initval, drawingAreaStart, (drawingAreaEnd - drawingAreaStart));

                    if (drawingAreaStart <= tmposy && tmposy <= drawingAreaEnd)
                    {
                        tmOut[index].X = plotStart;
                        tmOut[index].Y = tmposy;
                        tmOut[index + 1].X = plotEnd;
                        tmOut[index + 1].Y = tmposy;

                        tmVal[index / 2] = initval;
                        index += 2;
                    }
                }

                initval -= step;
            }

            // Trailing extension: starts at the last major value, which is emitted here for the
            // first time, and walks upward.
            initval = tmStepValues[tmMainSteps - 1];
            // The outward span is last * minorTicksStep - last. For example, a last value of 100
            // with minorTicksStep 10 and steps 5 gives a step of (1000 - 100) / 5 = 180.
            step = (tmStepValues[tmMainSteps - 1] * minorTicksStep - tmStepValues[tmMainSteps - 1]) / steps;

            for (int res = 0; res < steps; res++)
            {
                if (axisIsX)
                {
                    tmposy = ax.RelativeValueToCoord(initval, false);

                    if (drawingAreaStart <= tmposy && tmposy <= drawingAreaEnd)
                    {
                        tmOut[index].X = tmposy;
                        tmOut[index].Y = plotStart;
                        tmOut[index + 1].X = tmposy;
                        tmOut[index + 1].Y = plotEnd;

                        tmVal[index / 2] = initval;
                        index += 2;
                    }
                }
                else
                {
                    tmposy = ay.ValueToCoord(initval, drawingAreaStart, (drawingAreaEnd - drawingAreaStart));

                    if (drawingAreaStart <= tmposy && tmposy <= drawingAreaEnd)
                    {
                        tmOut[index].X = plotStart;
                        tmOut[index].Y = tmposy;
                        tmOut[index + 1].X = plotEnd;
                        tmOut[index + 1].Y = tmposy;

                        tmVal[index / 2] = initval;
                        index += 2;
                    }
                }

                initval += step;
            }

            // Trims both arrays to the lines that actually passed the range check. The two arrays
            // must keep the 2:1 length ratio.
            if (index < (tmTotalSteps * 2))
            {
                Array.Resize(ref tmOut, index);
                Array.Resize(ref tmVal, index / 2);
            }

            return tmOut;
        }

        /// <summary>
        /// Renders every cursor bound to this X axis whose value lies within [axisMinimum,
        /// axisMaximum] and whose m_bBehind flag equals assignedCursorsAreRendered. The method is
        /// called once per layer. For tracking and snapping cursors it solves a point on each
        /// eligible series, then draws the vertical line and the tracking markers, and stores the
        /// hit rectangles used for highlighting.
        /// </summary>
        private void RenderCursors(AxisX axis, double axisMinimum, double axisMaximum, bool assignedCursorsAreRendered, int cursorInsetPixels)
        {
            System.Collections.Generic.List<LineSeriesCursor> listCursors = m_viewXY.m_listCursors;
            int cCount = (listCursors != null ? listCursors.Count : 0);
            if (cCount < 1)
            {
                return;
            }

            // Antialiasing is switched off for the whole pass. The point markers below re-enable
            // it only temporarily, according to each point style.
            m_rd.EnableAntiAlias(false);

            // Iterates in reverse list order, so cursors earlier in the list are drawn last and
            // end up on top.
            for (int cs = cCount - 1; cs >= 0; cs--)
            {
                LineSeriesCursor cursor = m_viewXY.m_listCursors[cs];
                if (cursor.m_dXValue < axisMinimum || axisMaximum < cursor.m_dXValue)
                {
                    continue;
                }

                if (cursor.m_bBehind != assignedCursorsAreRendered)
                {
                    continue;
                }

                // Back-ref link correction
                if (cursor != null)
                {
                    cursor.RefreshBackRefs(m_viewXY);
                }
                // Lazily binds the cursor to its X axis by index when no axis object is set. An
                // out-of-range index leaves it unbound, and the cursor is then skipped by the axis
                // comparison below.
                if (cursor.m_axisX == null && cursor.m_iAssignXAxisIndex >= 0)
                {
                    if (cursor.m_iAssignXAxisIndex < (m_viewXY.m_listXAxes != null ? m_viewXY.m_listXAxes.Count : 0))
                    {
                        cursor.m_axisX = m_viewXY.m_listXAxes[cursor.m_iAssignXAxisIndex];
                    }
                }

                // Created for every cursor, including ones that are not drawn. The hit-rectangle
                // loop at the end then simply clears those cursors' rectangles.
                List<PointInt> tmTrackingPoints = new List<PointInt>();
                float tmCursorPosition;
                RectangleRD tmRectangle;

                if (cursor.Visible && cursor.m_axisX == axis)
                {
                    // Calculate X position for cursor
                    float tmPosx = axis.RelativeValueToCoord(cursor.m_dXValue, axisMinimum, axisMaximum);
                    tmCursorPosition = tmPosx;
                    // A value inside a scale break has no valid coordinate. The cursor is moved to
                    // whichever break edge is closer in value. For example, a value of 12 in a
                    // break from 10 to 20 is drawn at 10.
                    if (ChartTools.IsInvalidCoordinate(tmPosx) && cursor.m_axisX.HasActiveScaleBreaks(cursorInsetPixels))
                    {
                        ScaleBreak scaleBreak = cursor.m_axisX.GetScaleBreakAtValue(cursor.m_dXValue);
                        if (scaleBreak != null)
                        {
                            if (Math.Abs(scaleBreak.m_dBegin - cursor.m_dXValue) < Math.Abs(scaleBreak.m_dEnd - cursor.m_dXValue))
                            {
                                tmPosx = cursor.m_axisX.RelativeValueToCoord(scaleBreak.m_dBegin, false);
                            }
                            else
                            {
                                tmPosx = cursor.m_axisX.RelativeValueToCoord(scaleBreak.m_dEnd, false);
                            }
                        }
                    }
                    // If the cursor is still unplaceable after the break correction, nothing is
                    // drawn for it. The continue also skips the hit-rectangle update, so the
                    // cursor keeps its rectangles from the previous frame.
                    if (ChartTools.IsInvalidCoordinate(tmPosx))
                    {
                        continue;
                    }

                    if (cursor.m_enumStyle == CursorStyle.HairCrossTracking || cursor.m_enumStyle == CursorStyle.PointTracking || cursor.m_bSnapToPoints)        // SNAP TO POINTS
                    {

                        // Get visible series
                        IList<PointLineSeriesBase> tmSeries = m_viewXY.GetAllLineSeries();

                        RectangleRD recArea = m_rd.GetRenderRange();
                        // Tracking graphics are clipped to the plot rectangle. The previous render
                        // range is restored at the end of this block, except when the continue
                        // further down skips that restore.
                        m_rd.ApplyClipRect(m_viewXY.natrb);

                        bool pointFound = false;
                        double minDist = 0;
                        // xDistOld holds the cursor's own X value. It serves as the baseline for
                        // the nearest-point search, and a result equal to it means nothing moved.
                        double xDistOld = cursor.m_dXValue;
                        double yDistNeigh = 0;
                        bool trackingPointsFound = false;
                        foreach (PointLineSeriesBase series in tmSeries)
                        {
                            if (!series.m_bVisible || !series.m_bEnableCursorTracking || series.natkp != axis)
                            {
                                continue;
                            }

                            // A TrackLineSeries delegate can exclude individual series. When no
                            // delegate is set, every series is tracked.
                            if (!(cursor.TrackLineSeries?.Invoke(series as SeriesXY.ITrackable) ?? true))
                            {
                                continue;
                            }

                            tmCursorPosition = MathRoutines.RoundToAccuracy(tmCursorPosition);
                            // tmSeriesPosx starts at the cursor coordinate, possibly corrected for
                            // a scale break. Solvers may replace it with the nearest data X.
                            float tmSeriesPosx = MathRoutines.RoundToAccuracy(tmPosx);        // COORDINATE ACCURACY

                            LineSeriesCoordinateSolveResult solveResult = new LineSeriesCoordinateSolveResult() { SolveStatus = LineSeriesSolveStatus.NoPointsFound };
                            // A custom SolveYValue delegate takes precedence over every built-in
                            // solver. Freeform series have no built-in solver here, so for them
                            // only the delegate applies.
                            LineSeriesCoordinateSolveResult? solve = cursor.SolveYValue?.Invoke(series as SeriesXY.ITrackable);
                            if (solve != null)
                            {
                                solveResult = solve.Value;
                                if (solveResult.SolveStatus == LineSeriesSolveStatus.OK)
                                {
                                    tmSeriesPosx = solveResult.NearestX;
                                }
                            }
                            else if (!(series is SeriesXY.FreeformPointLineSeries))
                            {
                                LineSeriesValueSolveResult valueSolve = new LineSeriesValueSolveResult() { SolveStatus = LineSeriesSolveStatus.NoPointsFound };
                                HighLowSeriesBase series2 = series as HighLowSeriesBase;
                                if (series2 != null)
                                {
                                    ISingleLineSeriesSolveResultReturningSeries highLow = series2 as ISingleLineSeriesSolveResultReturningSeries;
                                    solveResult = highLow.SolveYCoordAtXCoord(tmCursorPosition, false);
                                    // First solves by coordinate. If that finds nothing, it falls
                                    // back to a value solve over the whole series.
                                    if (solveResult.SolveStatus == LineSeriesSolveStatus.NoPointsFound)   // if cannot solve limited by index, solve whole series at this point
                                    {
                                        valueSolve = highLow.SolveYValueAtXValue(cursor.m_dXValue);
                                    }
                                    else
                                    {
                                        // Widens the index range found by the coordinate solve by
                                        // one point on each side, clamped to [0, point count - 1].
                                        // This lets the value solve interpolate across the range
                                        // edges.
                                        int iMin = solveResult.MinIndex - 1;
                                        if (iMin < 0) iMin = 0;
                                        int iMax = solveResult.MinIndex + solveResult.PointCount - 1;
                                        if (iMax < series.natwq - 1) iMax++;
                                        valueSolve = series2.SolveYValueAtXValue(cursor.m_dXValue, iMin, iMax);
                                    }
                                }
                                else
                                {
                                    SampleDataSeries sampler = series as SampleDataSeries;
                                    if (sampler != null)
                                    {
                                        valueSolve = sampler.SolveYValueAtXValue(cursor.m_dXValue);
                                    }
                                    else
                                    {
                                        ProgressiveSingleLineSeriesBase progSeries = series as ProgressiveSingleLineSeriesBase;
                                        if (progSeries != null)
                                        {
                                            ISingleLineSeriesSolveResultReturningSeries progSeriesISingle = progSeries as ISingleLineSeriesSolveResultReturningSeries;
                                            solveResult = progSeriesISingle.SolveYCoordAtXCoord(tmCursorPosition, false);
                                            if (solveResult.SolveStatus == LineSeriesSolveStatus.NoPointsFound)
                                            {
                                                valueSolve = progSeriesISingle.SolveYValueAtXValue(cursor.m_dXValue);
                                            }
                                            else
                                            {
                                                int iMin = solveResult.MinIndex - 1;
                                                if (iMin < 0) iMin = 0;
                                                int iMax = solveResult.MinIndex + solveResult.PointCount - 1;
                                                if (iMax < series.natwq - 1) iMax++;
                                                valueSolve = series.SolveYValueAtXValue(cursor.m_dXValue, iMin, iMax);
                                            }
                                        }
                                    }
                                }
                                // Converts a value-solve result into a coordinate result. NearestX
                                // is the cursor's own X coordinate, and PointCount is 1 when the Y
                                // range collapses to a single value, otherwise 2.
                                if (valueSolve.SolveStatus == LineSeriesSolveStatus.OK)
                                {
                                    solveResult.SolveStatus = LineSeriesSolveStatus.OK;
                                    solveResult.MinIndex = valueSolve.NearestDataPointIndex;
                                    solveResult.NearestX = series.natkp.RelativeValueToCoord(cursor.m_dXValue, false);
                                    solveResult.PointCount = (valueSolve.YMin == valueSolve.YMax) ? 1 : 2;

                                    float t1 = series.natkq.ValueToCoord(valueSolve.YMin);
                                    float t2 = series.natkq.ValueToCoord(valueSolve.YMax);

                                    // Screen Y grows downward, so the larger coordinate is the
                                    // bottom.
                                    solveResult.CoordBottom = Math.Max(t1, t2);
                                    solveResult.CoordTop = Math.Min(t1, t2);
                                }
                            }

                            if (!CursorOutsideDrawingArea(tmSeriesPosx))
                            {
                                trackingPointsFound = true;
                                DigitalLineSeriesCoordinateSolveResult digitalSolveResult = new DigitalLineSeriesCoordinateSolveResult() { SolveStatus = LineSeriesSolveStatus.NoPointsFound };
                                ColorRD tmColor = series.m_lineStyle.natja;
                                RenderLineSeriesCursorPoints(
                                    axis,
                                    axisMinimum, axisMaximum, cursor, tmTrackingPoints, ref pointFound, ref minDist, xDistOld, ref yDistNeigh, series, tmColor, ref tmSeriesPosx, ref solveResult, ref digitalSolveResult,
                                    true
                                    );
                            }
                        }

                        // Sample-data block, lite line and digital line series are handled by a
                        // separate block routine. It shares the nearest-point state (pointFound,
                        // minDist and yDistNeigh) with the loop above.
                        ListOfSeriesBase seriesX = new ListOfSeriesBase(m_viewXY.m_listSampleDataBlockSeries);
                        seriesX.AddRange(m_viewXY.m_listLiteLineSeries);
                        seriesX.AddRange(m_viewXY.m_listDigitalLineSeries);
                        foreach (BlockSeriesBase series in seriesX)
                        {
                            RenderLineSeriesCursorPointsBlock(
                                axis,
                                axisMinimum, axisMaximum, cursor, tmTrackingPoints, tmPosx, ref pointFound, ref minDist, xDistOld, ref yDistNeigh, series,
                                true
                                );
                        }

                        // Publishes the neighbour distance only when some series found a point
                        // different from the cursor's own value. Updates to the shared series data
                        // are serialised on lmtdh.
                        if (pointFound && minDist != xDistOld)
                        {
                            cursor.SetXDistToNeighbour(minDist);
                            if (m_qDelegateEventsAfterDraw != null)
                            {
                                lock (m_qDelegateEventsAfterDraw)
                                {
                                    cursor.AddToSeriesData(m_qDelegateEventsAfterDraw, minDist);
                                }
                            }
                        }


                        // High-low series are iterated a second time here to draw their hair-cross
                        // lines and collect their tracking points.
                        foreach (HighLowSeriesBase series1 in m_viewXY.GetAllHighLowSeries())
                        {
                            if (!series1.m_bVisible || !series1.m_bEnableCursorTracking || series1.natkp != axis)
                            {
                                continue;
                            }

                            float vc = tmPosx;
                            ISingleLineSeriesSolveResultReturningSeries series = series1;
                            // COORDINATE ACCURACY
                            LineSeriesCoordinateSolveResult seriesSolveResult = new LineSeriesCoordinateSolveResult() { SolveStatus = LineSeriesSolveStatus.NoPointsFound };
                            LineSeriesCoordinateSolveResult? customSolve = cursor.SolveYValue?.Invoke(series1);
                            if (customSolve != null)
                            {
                                LineSeriesCoordinateSolveResult custoSolveCastedResult = (LineSeriesCoordinateSolveResult)customSolve;
                                seriesSolveResult = custoSolveCastedResult;
                                if (seriesSolveResult.SolveStatus == LineSeriesSolveStatus.OK)
                                {
                                    vc = seriesSolveResult.NearestX;
                                }
                            }
                            else
                            {
                                seriesSolveResult = series.SolveYCoordAtXCoord(tmCursorPosition, false);
                            }

                            if (seriesSolveResult.SolveStatus == LineSeriesSolveStatus.OK)
                            {
                                bool reduced = false;

                                // When snapping, the drawn position moves to the nearest data X.
                                // Otherwise a single-point solve is flagged as reduced, which
                                // directs the code to use the top and bottom coordinates returned
                                // by GetActualCoordinateAtCursor.
                                if (cursor.m_bSnapToPoints)   // snap to available points
                                {
                                    vc = (float)seriesSolveResult.NearestX;
                                }
                                else if (seriesSolveResult.PointCount == 1)
                                {
                                    reduced = true;
                                }

                                if (!CursorOutsideDrawingArea(vc))
                                {
                                    trackingPointsFound = true;
                                    float tc = 0;
                                    float bc = 0;

                                    series1.GetActualCoordinateAtCursor(ref vc, seriesSolveResult, reduced, ref bc, ref tc, axisMinimum, axisMaximum);

                                    if (cursor.m_enumStyle == CursorStyle.HairCrossTracking)
                                    {
                                        float tmLineWidth = 1;
                                        float tmLineY = 0;

                                        if (cursor.m_bThinHairCross)
                                        {
                                            tmLineWidth = 1;
                                        }
                                        else
                                        {
                                            tmLineWidth = (float)(cursor.m_lineStyle.m_dWidth);
                                        }

                                        ColorRD tmCrossColor;
                                        if (cursor.m_bHairCrossColorMixing)
                                        {
                                            // Blends the cursor colour with the series colour
                                            // using a mixing amount of 40.
                                            tmCrossColor = cursor.m_lineStyle.natja.InterpolateColors(series1.m_lineStyle.natja, 40);
                                        }
                                        else
                                        {
                                            tmCrossColor = cursor.m_lineStyle.natja;
                                        }

                                        // Area series get only one horizontal line at their top
                                        // edge. Other high-low series get lines at both the top
                                        // and bottom edges.
                                        if (series1 is AreaSeries)
                                        {
                                            if (reduced)
                                            {
                                                if (cursor.m_bThinHairCross)
                                                {
                                                    tmLineY = tc;
                                                }
                                                else
                                                {
                                                    // Thick lines are centred on the coordinate by
                                                    // shifting up half their width. Thin lines start at
                                                    // the coordinate itself.
                                                    tmLineY = tc - tmLineWidth / 2;
                                                }
                                            }
                                            else
                                            {
                                                if (cursor.m_bThinHairCross)
                                                {
                                                    tmLineY = seriesSolveResult.CoordTop;
                                                }
                                                else
                                                {
                                                    tmLineY = seriesSolveResult.CoordTop - tmLineWidth / 2;
                                                }
                                            }
                                            RectangleRD tmRecAreaLine = new RectangleRD(m_viewXY.m_iMarginLeft, tmLineY, lmtct - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight, tmLineWidth);

                                            m_rd.FillRect(tmRecAreaLine, tmCrossColor);
                                        }
                                        else
                                        {
                                            if (reduced)
                                            {
                                                if (cursor.m_bThinHairCross)
                                                {
                                                    tmLineY = tc;
                                                }
                                                else
                                                {
                                                    tmLineY = tc - tmLineWidth / 2;
                                                }
                                            }
                                            else
                                            {
                                                if (cursor.m_bThinHairCross)
                                                {
                                                    tmLineY = seriesSolveResult.CoordTop;
                                                }
                                                else
                                                {
                                                    tmLineY = seriesSolveResult.CoordTop - tmLineWidth / 2;
                                                }
                                            }
                                            RectangleRD tmRecAreaLine = new RectangleRD(m_viewXY.m_iMarginLeft, tmLineY, lmtct - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight, tmLineWidth);

                                            m_rd.FillRect(tmRecAreaLine, tmCrossColor);

                                            if (reduced)
                                            {
                                                if (cursor.m_bThinHairCross)
                                                {
                                                    tmLineY = bc;
                                                }
                                                else
                                                {
                                                    tmLineY = bc - tmLineWidth / 2;
                                                }
                                            }
                                            else
                                            {
                                                if (cursor.m_bThinHairCross)
                                                {
                                                    tmLineY = seriesSolveResult.CoordBottom;
                                                }
                                                else
                                                {
                                                    tmLineY = seriesSolveResult.CoordBottom - tmLineWidth / 2;
                                                }
                                            }

                                            tmRecAreaLine.Y = tmLineY;
                                            m_rd.FillRect(tmRecAreaLine, tmCrossColor);
                                        }
                                    }
                                    else if (cursor.m_enumStyle == CursorStyle.PointTracking)
                                    {
                                        float yc = seriesSolveResult.CoordBottom;
                                        // Only HighLowSeries adds a bottom marker. Every series
                                        // adds a top marker.
                                        if (series1 is HighLowSeries)
                                        {
                                            if (reduced)
                                            {
                                                yc = bc;
                                            }
                                            tmTrackingPoints.Add(new PointInt((int)vc, (int)yc));
                                        }

                                        if (reduced)
                                        {
                                            yc = tc;
                                        }
                                        else
                                        {
                                            yc = seriesSolveResult.CoordTop;
                                        }
                                        tmTrackingPoints.Add(new PointInt((int)vc, (int)yc));
                                    }
                                }
                            }

                        }
                        // Skips drawing a cursor that lies outside the plot and hit no series.
                        // This continue bypasses the clip-rect restore below.
                        if (!trackingPointsFound && CursorOutsideDrawingArea(tmPosx))
                        {
                            continue;
                        }
                        m_rd.ApplyClipRect(recArea);
                    }
                    // Set cursor values, doing a little adjustment for hardware positioning
                    int top = 0;
                    // A full-height cursor spans the whole control height. Otherwise it starts at
                    // the top margin and is natrb.Height tall.
                    int btom = lmtcs;
                    if (!cursor.m_bFullHeight)
                    {
                        top = m_viewXY.m_iMarginTop;
                        btom = (int)m_viewXY.natrb.Height;
                    }
                    // Positions the rectangle so the line's centre falls on tmPosx, rounded to a
                    // whole pixel.
                    int tmRecAreaX = MathRoutines.RoundToInt(tmPosx - (cursor.m_lineStyle.m_dWidth / 2) + 0.5);
                    cursor.natpg = new RectangleRD(tmRecAreaX, top, (float)cursor.m_lineStyle.m_dWidth, btom);

                    // Prepare cursor points
                    if (cursor.m_pointStyle.m_enumShape == Shape.Bitmap)
                    {
                        // Registers the point bitmap and stores the entry it returns.
                        if (cursor.m_pointStyle.m_iTextureResourceImage < 0 || m_rd.IsValidBitmapEntry(cursor.m_pointStyle.m_iTextureResourceImage))
                        {
                            cursor.m_pointStyle.m_iTextureResourceImage = m_rd.RegisterBitmap(cursor.m_pointStyle.m_bitmapImageRd, cursor.m_pointStyle.m_iBitmapAlphaLevel);
                        }
                    }

                    // FLASH EFFECT IF HIGHLIGHTED
                    if (cursor.IsHighlighted())          // only highlights if mouse is in chart window
                    {
                        ColorRD tmColor = cursor.m_lineStyle.natja;
                        if (cursor.m_mouseHighlight == Highlight.Simple)
                        {
                            tmColor = cursor.m_lineStyle.natja.InterpolateColors(ColorRD.FromArgb(cursor.m_lineStyle.natja.A, ColorRD.White), 50);
                        }
                        else if (cursor.m_mouseHighlight == Highlight.Blink)
                        {
                            // lmtcq is incremented on every blinking draw, and the line colour is
                            // blended with lmtby.
                            lmtcq++;
                            tmColor = cursor.m_lineStyle.natja.InterpolateColors(lmtby, 50);
                        }

                        float tmCursorPosx = (float)(cursor.natpg.Left + cursor.m_lineStyle.m_dWidth / 2);
                        m_rd.DrawLines(ref cursor.natpf, new PointFloat[] { new PointFloat(tmCursorPosx, cursor.natpg.Top), new PointFloat(tmCursorPosx, cursor.natpg.Bottom) }, true, (float)cursor.m_lineStyle.m_dWidth, RenderingConversions.ConvertLinePattern(cursor.m_lineStyle.m_enumPattern), cursor.m_lineStyle.m_iPatternScale, (AntiAliasing)cursor.m_lineStyle.m_enumAntiAliasing, tmColor.ToArgb(), cursor.m_lineStyle.natjn, false, false, true);

                        m_rd.FillOpaquePath(cursor.natpf);

                        if (cursor.m_enumStyle == CursorStyle.PointTracking)
                        {
                            RectangleRD recArea = m_rd.GetRenderRange();
                            m_rd.ApplyClipRect(m_viewXY.natrb);

                            ColorRD org = cursor.m_pointStyle.m_color1;
                            ColorRD orgIn = cursor.m_pointStyle.m_color2;
                            ColorRD orgInEdge = cursor.m_pointStyle.m_color3;
                            ColorRD orgOut = cursor.m_pointStyle.m_colorBorder;
                            ColorRD orgOutEdge = cursor.m_pointStyle.m_colorBitmapImageTint;

                            // Brightens the marker colours and sets the outer edge colour to gray
                            // for the highlighted draw. The original colours are saved above and
                            // restored after drawing, so the stored style does not change.
                            cursor.m_pointStyle.m_color1 = cursor.m_pointStyle.m_color1.InterpolateColors(ColorRD.FromArgb(cursor.m_pointStyle.m_color1.A, ColorRD.White), 50);
                            cursor.m_pointStyle.m_color2 = cursor.m_pointStyle.m_color2.InterpolateColors(ColorRD.FromArgb(cursor.m_pointStyle.m_color2.A, ColorRD.White), 50);
                            cursor.m_pointStyle.m_color3 = cursor.m_pointStyle.m_color3.InterpolateColors(ColorRD.FromArgb(cursor.m_pointStyle.m_color3.A, ColorRD.White), 50);
                            cursor.m_pointStyle.m_colorBorder = cursor.m_pointStyle.m_colorBorder.InterpolateColors(ColorRD.FromArgb(cursor.m_pointStyle.m_colorBorder.A, ColorRD.White), 50);
                            cursor.m_pointStyle.m_colorBitmapImageTint = ColorRD.Gray;
                            bool tmAntialias = m_rd.IsAntialiasingApplied();
                            if (tmAntialias != cursor.m_pointStyle.m_bAntialiasing)
                            {
                                m_rd.EnableAntiAlias(cursor.m_pointStyle.m_bAntialiasing);
                            }
                            GraphicsPath tmGraphics = null;
                            ReferencePointConfiguration config = RenderingConversions.CreateConfiguration(cursor.m_pointStyle);
                            foreach (PointInt p in tmTrackingPoints)
                            {
                                m_rd.CalcPath(ref tmGraphics, p.X, p.Y, config);
                                m_rd.FillOpaquePath(tmGraphics);
                                // After the first marker the path is reused: the configuration is
                                // marked as precalculated and given the previous point, so
                                // CalcPath can reuse the shape for the next point.
                                config.precalculated = true;
                                config.preCalculatedPoint.X = p.X;
                                config.preCalculatedPoint.Y = p.Y;
                            }
                            GraphicsPath.Release(tmGraphics);
                            // Restores the renderer's previous antialiasing state, keeping the
                            // pass-wide setting intact for the next cursor.
                            if (tmAntialias != cursor.m_pointStyle.m_bAntialiasing)
                            {
                                m_rd.EnableAntiAlias(tmAntialias);
                            }
                            cursor.m_pointStyle.m_color1 = org;
                            cursor.m_pointStyle.m_color2 = orgIn;
                            cursor.m_pointStyle.m_color3 = orgInEdge;
                            cursor.m_pointStyle.m_colorBorder = orgOut;
                            cursor.m_pointStyle.m_colorBitmapImageTint = orgOutEdge;
                            m_rd.ApplyClipRect(recArea);
                        }
                    }
                    else
                    {
                        float tmCursorPosx = (float)(cursor.natpg.Left + cursor.m_lineStyle.m_dWidth / 2);
                        m_rd.DrawLines(ref cursor.natpf, new PointFloat[] { new PointFloat(tmCursorPosx, cursor.natpg.Top), new PointFloat(tmCursorPosx, cursor.natpg.Bottom) }, true, (float)cursor.m_lineStyle.m_dWidth, RenderingConversions.ConvertLinePattern(cursor.m_lineStyle.m_enumPattern), cursor.m_lineStyle.m_iPatternScale, (AntiAliasing)cursor.m_lineStyle.m_enumAntiAliasing, cursor.m_lineStyle.natja.ToArgb(), cursor.m_lineStyle.natjn, false, false, true);

                        m_rd.FillOpaquePath(cursor.natpf);

                        if (cursor.m_enumStyle == CursorStyle.PointTracking)
                        {
                            RectangleRD recArea = m_rd.GetRenderRange();
                            m_rd.ApplyClipRect(m_viewXY.natrb);

                            bool tmAntialias = m_rd.IsAntialiasingApplied();
                            if (tmAntialias != cursor.m_pointStyle.m_bAntialiasing)
                            {
                                m_rd.EnableAntiAlias(cursor.m_pointStyle.m_bAntialiasing);
                            }
                            GraphicsPath tmGraphics = null;
                            ReferencePointConfiguration config = RenderingConversions.CreateConfiguration(cursor.m_pointStyle);
                            foreach (PointInt p in tmTrackingPoints)
                            {
                                m_rd.CalcPath(ref tmGraphics, p.X, p.Y, config);
                                m_rd.FillOpaquePath(tmGraphics);
                                config.precalculated = true;
                                config.preCalculatedPoint.X = p.X;
                                config.preCalculatedPoint.Y = p.Y;
                            }
                            GraphicsPath.Release(tmGraphics);
                            if (tmAntialias != cursor.m_pointStyle.m_bAntialiasing)
                            {
                                m_rd.EnableAntiAlias(tmAntialias);
                            }
                            m_rd.ApplyClipRect(recArea);
                        }
                    }
                }

                // Prepare tracking point markers for highlight
                cursor.natph.Clear();
                float tmBorder = (float)cursor.m_pointStyle.m_dBorderWidth;
                foreach (PointInt p in tmTrackingPoints)
                {
                    if (cursor.m_pointStyle.m_enumShape == Shape.Flag || cursor.m_pointStyle.m_enumShape == Shape.FlagLightning)
                    {
                        // Flag shapes are offset up by half their height and right by half their
                        // width plus half the body thickness. The hit rectangle then covers the
                        // flag rather than its anchor point.
                        float verticalFlagOffset = (float)(-(cursor.m_pointStyle.m_dHeight / 2));   // bottom
                        float horizontalFlagOffset = (float)(cursor.m_pointStyle.m_dWidth / 2 + cursor.m_pointStyle.m_dBodyThickness / 2);   // right

                        tmRectangle = new RectangleRD((float)(p.X - cursor.m_pointStyle.m_dWidth / 2 - tmBorder + horizontalFlagOffset), (float)(p.Y - cursor.m_pointStyle.m_dHeight / 2 - tmBorder + verticalFlagOffset), (float)(cursor.m_pointStyle.m_dWidth + (2 * tmBorder)), (float)(cursor.m_pointStyle.m_dHeight + (2 * tmBorder)));
                    }
                    else
                    {
                        tmRectangle = new RectangleRD((float)(p.X - cursor.m_pointStyle.m_dWidth / 2 - tmBorder), (float)(p.Y - cursor.m_pointStyle.m_dHeight / 2 - tmBorder), (float)(cursor.m_pointStyle.m_dWidth + (2 * tmBorder)), (float)(cursor.m_pointStyle.m_dHeight + (2 * tmBorder)));
                    }
                    cursor.natph.Add(tmRectangle);
                }
            }
        }
    }
}

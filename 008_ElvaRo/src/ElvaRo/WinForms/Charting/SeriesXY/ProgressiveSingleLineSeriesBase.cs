/*
 * Resolves an X pixel position to the nearest drawn pixel column of an X-progressive single-line
 * series, and turns that column into a data cursor point. SolveYCoordAtXCoord holds
 * m_lockCursorResolverData while it picks the page (main or sweep) and the column group that
 * contains x or lies nearest to it. SolveFromMappingBlock then searches that page's groups with
 * SolveFromCoordBlock, a binary search over PixelColumn arrays. That search relies on
 * SkipToValidPointForSolveResult to step past empty or NaN columns. The data cursor entry ycqvk
 * either snaps to the nearest data point, solves on the line when clip areas exist, or uses
 * SolveYCoordAtXCoord and maps the chosen column back to axis values.
 */
using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;
namespace ElvaRo.WinForms.Charting.SeriesXY
{
    using ElvaRo.RenderingDefinitions;
    using ElvaRo.WinForms.Charting.Axes;
    using ElvaRo.WinForms.Charting.DataCursor;
    using ElvaRo.WinForms.Charting.Views.ViewXY;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    // The data cursor asks series for IDataCursor<PointDouble2D> with the chart's public point (DataCursorXY); the core's one is internal.
    using PointDouble2D = ElvaRo.WinForms.Charting.PointDouble2D;

    [Serializable]
    [System.ComponentModel.Description("Base class for single line series which are progressive by X-value.")]
    public abstract partial class ProgressiveSingleLineSeriesBase : PointLineSeriesBase, ISingleLineSeriesSolveResultReturningSeries, IDataCursor<PointDouble2D>
    {
        // Hooks that the subclasses override; the base does nothing.
        internal virtual void SetPointsOverridedChanges() { }

        /// <summary>
        /// Value-domain counterpart of the coordinate solving below; each concrete subclass
        /// supplies it.
        /// </summary>
        public abstract LineSeriesValueSolveResult SolveYValueAtXValue(double x);

        public ProgressiveSingleLineSeriesBase()
            : base()
        {
        }

        public ProgressiveSingleLineSeriesBase(ViewXY owner)
            : base(owner)
        {
        }

        // SolveYCoordAtXCoord, SolveFromMappingBlock, SolveFromCoordBlock and SkipToValidPointForSolveResult do SolveYCoordAtXCoord
        // (both overloads), FindNearestPoint and CheckAndUpdateStartAndEndIndexes on the cursor-resolver columns
        // (PointLineSeriesBase.m_listColumnGroups / m_listSweepColumnGroups of PixelColumn = m_aCursorResolverDataPage0/1 of
        // DrawColumn, field for field).
        /// <summary>
        /// Closestx X-coordinate search method.
        /// </summary>
        /// <param name="x">X-coordinate</param>
        /// <param name="useDIP">Is coordinate using DIP?</param>
        public LineSeriesCoordinateSolveResult SolveYCoordAtXCoord(float x, bool useDIP = false)
        {
            // Stays -1 unless a group is matched; -1 after the lock block means NoPointsFound.
            int page = -1;
            // Without an X axis no coordinate can be mapped to an area, so nothing is searched.
            if (m_axisX == null)
            {
                return new LineSeriesCoordinateSolveResult
                {
                    SolveStatus = LineSeriesSolveStatus.NoPointsFound
                };
            }
            // Resolver columns hold pixel coordinates, so a DIP input is scaled to pixels before
            // any comparison.
            if (useDIP)
                x = DpiHelper.DipToPx(x, true);
            int pageIndex;
            // Only set for the main page; on the sweep page it stays -1, so SolveFromMappingBlock
            // scans every sweep group that spans x.
            int rangeIndex = -1;
            lock (m_lockCursorResolverData)
            {
                // A negative area index means x is outside every axis area. Only 0 (main) and 1
                // (sweep) are handled; any other value leaves page at -1.
                pageIndex = m_axisX.GetAreaIndexOfCoordF(x);
                if (pageIndex < 0)
                    return new LineSeriesCoordinateSolveResult { SolveStatus = LineSeriesSolveStatus.NoPointsFound };
                if (pageIndex == 1)
                {
                    // On the sweep page it is enough that some group's Left..Right span holds x;
                    // SolveFromMappingBlock chooses the actual group later.
                    foreach (ColumnGroup<PixelColumn> range in m_listSweepColumnGroups)
                    {
                        if (range != null && range.Left <= x && x <= range.Right)
                        {
                            page = 1;
                            break;
                        }
                    }
                }
                // When pageIndex is 1 but no sweep group holds x, this block is skipped as well,
                // because pageIndex is not 0, and the call ends with NoPointsFound.
                if (page == -1 && pageIndex == 0)
                {
                    // On a broken scale, containment uses each group's Left/Right bounds instead
                    // of its first and last valid column X.
                    bool doNotCheckContainment = m_axisX.IsBrokenScale(0);
                    float distance = float.MaxValue;
                    for (int i = 0; i < m_listColumnGroups.Count; i++)
                    {
                        var range = m_listColumnGroups[i];
                        if (range != null && range.Items.Length > 0)
                        {
                            // Seed values; both branches below replace them before they are used.
                            float min = range.Items[0].X;
                            float max = range.Items[range.Items.Length - 1].X;

                            if (doNotCheckContainment)
                            {
                                min = range.Left;
                                max = range.Right;
                                if (range.Left <= x && x <= range.Right)
                                {
                                    page = 0;
                                    rangeIndex = i;
                                    goto endLoop;
                                }
                            }
                            else
                            {
                                int j;
                                // Walks forward to the first column with a non-NaN X. The scan
                                // stops at the last index, so when every earlier column is NaN, j
                                // ends at Length - 1.
                                for (j = 0, min = range.Items[j].X; ChartTools.IsNaN(min) && j < range.Items.Length - 1; j++, min = range.Items[j].X)
                                {
                                }
                                // If the forward scan reached the last index, max becomes NaN. The
                                // containment test then fails, and the NaN distance to max loses
                                // every comparison, so only the distance to min can select this
                                // group.
                                if (j < range.Items.Length - 1)
                                {
                                    // Walks backward from the last column to the last non-NaN X,
                                    // giving the group's valid right edge.
                                    for (j = range.Items.Length - 1, max = range.Items[j].X; ChartTools.IsNaN(max) && 0 < j; j--, max = range.Items[j].X)
                                    {
                                    }
                                }
                                else
                                {
                                    max = float.NaN;
                                }

                                // An exact containment ends both loops at once; goto leaves the
                                // lock statement, which releases the lock on the way out.
                                if (min <= x && x <= max)
                                {
                                    page = 0;
                                    rangeIndex = i;
                                    goto endLoop;
                                }
                            }

                            // Otherwise the group whose nearer edge is closest to x is remembered.
                            // Example: groups spanning 10..50 and 80..120 with x = 70 give
                            // distances 20 and 10, so the second group wins; with x = 65 both give
                            // 15 and the strict < keeps the first.
                            float distanceToMin = Math.Abs(min - x);
                            float distanceToMax = Math.Abs(max - x);
                            if (distanceToMax < distanceToMin)
                                distanceToMin = distanceToMax;
                            if (distanceToMin < distance)
                            {
                                distance = distanceToMin;
                                page = 0;
                                rangeIndex = i;
                            }
                        }
                    }
                }
            }
        // The label sits outside the lock; SolveFromMappingBlock takes the same lock again on its
        // own.
        endLoop:
            if (page == -1)
            {
                return new LineSeriesCoordinateSolveResult { SolveStatus = LineSeriesSolveStatus.NoPointsFound };
            }
            // page selects the main or sweep column list; rangeIndex, when not -1, names the one
            // group to search.
            return SolveFromMappingBlock(x, page, rangeIndex);
        }

        /// <summary>
        /// sweepPageIndex 1 selects m_listSweepColumnGroups and any other value selects
        /// m_listColumnGroups. A negative resolverPage scans all groups spanning x; otherwise only
        /// that group is searched.
        /// </summary>
        internal LineSeriesCoordinateSolveResult SolveFromMappingBlock(float x, int sweepPageIndex, int resolverPage = -1)
        {
            PointLineSeriesBase series = this;
            LineSeriesCoordinateSolveResult rtn = new LineSeriesCoordinateSolveResult()
            {
                CoordTop = 0,
                CoordBottom = 0,
                NearestX = 0,
                SolveStatus = LineSeriesSolveStatus.NoPointsFound
            };

            // When natwq is below 1, the result has zeroed coordinates and status NoPointsFound.
            if (natwq < 1)
            {
                return rtn;
            }
            lock (m_lockCursorResolverData)
            {
                List<ColumnGroup<PixelColumn>> aCursorResolverData = null;

                if (sweepPageIndex == 1)
                {
                    aCursorResolverData = m_listSweepColumnGroups;
                }
                else
                {
                    aCursorResolverData = m_listColumnGroups;
                }

                if (aCursorResolverData != null)
                {
                    LineSeriesCoordinateSolveResult res = new LineSeriesCoordinateSolveResult();

                    // Acts as a "nothing accepted yet" marker that is tested before returning.
                    float minDistance = Int32.MaxValue;

                    if (resolverPage < 0)
                    {
                        // The concrete series type decides how a column's first data index becomes
                        // an X value for the scale-break test; for any other type that test finds
                        // no break.
                        var pointSeries = series as PointLineSeries;
                        SampleDataSeries sampleSeries = null;
                        if (pointSeries == null)
                            sampleSeries = series as SampleDataSeries;

                        foreach (var range in aCursorResolverData)
                        {
                            // Written with negations so that a group whose Left or Right is NaN
                            // still passes and gets searched.
                            if (!(x < range.Left) && !(range.Right < x))
                            {
                                LineSeriesCoordinateSolveResult newRes = SolveFromCoordBlock(x, range.Items);
                                // Across overlapping groups, the OK result nearest to x is kept;
                                // on equal distance the earlier group stays.
                                if (newRes.SolveStatus == LineSeriesSolveStatus.OK && Math.Abs(x - newRes.NearestX) < minDistance)
                                {
                                    //If there are scalebreaks, make sure the nearest column doesn't actually lie inside a scale break
                                    if (m_axisX.IsBrokenScale(sweepPageIndex))
                                    {
                                        double minColumnValue = double.MinValue;

                                        // For a point series, the X of the data point at MinIndex
                                        // comes from m_points or m_pointsWithErrors, depending on
                                        // m_pointsType.
                                        if (pointSeries != null)
                                        {
                                            if (pointSeries.m_pointsType == PointsType.Points)
                                                minColumnValue = pointSeries.m_points[newRes.MinIndex].X;
                                            else
                                                minColumnValue = pointSeries.m_pointsWithErrors[newRes.MinIndex].X;
                                        }
                                        else if (sampleSeries != null)
                                        {
                                            // For a sample series, X is first timestamp plus index
                                            // over frequency. Example: timestamp 2.0, MinIndex 50
                                            // and frequency 100 give 2.5.
                                            minColumnValue = sampleSeries.m_dFirstSampleTimeStamp + newRes.MinIndex / sampleSeries.m_dSamplingFrequency;
                                        }
                                        bool isInScaleBreak = false;
                                        if (pointSeries != null || sampleSeries != null)
                                        {
                                            foreach (ScaleBreak scaleBreak in m_axisX.m_listScaleBreaks)
                                            {
                                                // Strict bounds: a value exactly at a break's begin
                                                // or end does not count as inside it.
                                                if (scaleBreak.m_dBegin < minColumnValue && minColumnValue < scaleBreak.m_dEnd)
                                                {
                                                    isInScaleBreak = true;
                                                    break;
                                                }
                                            }
                                        }

                                        if (isInScaleBreak)
                                        {
                                            // A rejected result leaves minDistance unchanged, so a
                                            // later group can still supply the answer.
                                            continue;
                                        }
                                    }

                                    res = newRes;
                                    minDistance = Math.Abs(x - newRes.NearestX);
                                }
                            }
                        }
                    }
                    else
                    {
                        // The group index chosen by SolveYCoordAtXCoord is searched directly,
                        // without the span and scale-break tests used in the scan above.
                        LineSeriesCoordinateSolveResult newRes = SolveFromCoordBlock(x, aCursorResolverData[resolverPage].Items);
                        if (newRes.SolveStatus == LineSeriesSolveStatus.OK && Math.Abs(x - newRes.NearestX) < minDistance)
                        {
                            res = newRes;
                            minDistance = Math.Abs(x - newRes.NearestX);
                        }
                    }
                    // res is returned only if some group produced an OK result; otherwise the
                    // zeroed NoPointsFound result is returned.
                    if (minDistance < Int32.MaxValue)
                    {
                        return res;
                    }
                }
            }
            return rtn;
        }

        /// <summary>
        /// Function for finding point on resolver's data array that is closest to given X coordinate
        /// </summary>
        /// <param name="x">X coordinate</param>
        /// <param name="aPageResolverData">PixelColumn array to solve point from</param>
        private LineSeriesCoordinateSolveResult SolveFromCoordBlock(float x, PixelColumn[] aPageResolverData)
        {
            LineSeriesCoordinateSolveResult rtn = new LineSeriesCoordinateSolveResult()
            {
                SolveStatus = LineSeriesSolveStatus.NoPointsFound
            };
            // Nothing to search on a null or empty array, or without an X axis.
            if (aPageResolverData == null || aPageResolverData.Length < 1 || m_axisX == null)
            {
                return rtn;
            }
            // One or two columns need no search. With two, the nearer column wins, and a tie goes
            // to the first one.
            if (aPageResolverData.Length == 1)
            {
                PixelColumn col = aPageResolverData[0];
                rtn.NearestX = col.X;
                rtn.CoordTop = col.YTop;
                rtn.CoordBottom = col.YBottom;
                rtn.MinIndex = col.FirstDataIndex;
                rtn.PointCount = col.PointCount;
                rtn.SolveStatus = LineSeriesSolveStatus.OK;
                return rtn;
            }
            if (aPageResolverData.Length == 2)
            {
                PixelColumn col1 = aPageResolverData[0];
                PixelColumn col2 = aPageResolverData[1];
                if (Math.Abs(col1.X - x) <= Math.Abs(col2.X - x))
                {
                    rtn.NearestX = col1.X;
                    rtn.CoordTop = col1.YTop;
                    rtn.CoordBottom = col1.YBottom;
                    rtn.MinIndex = col1.FirstDataIndex;
                    rtn.PointCount = col1.PointCount;
                }
                else
                {
                    rtn.NearestX = col2.X;
                    rtn.CoordTop = col2.YTop;
                    rtn.CoordBottom = col2.YBottom;
                    rtn.MinIndex = col2.FirstDataIndex;
                    rtn.PointCount = col2.PointCount;
                }
                rtn.SolveStatus = LineSeriesSolveStatus.OK;
                return rtn;
            }

            // minDistance is the distance to the current middle column; forSecond is the best
            // distance so far, whose column is copied into rtn.
            float minDistance = Int32.MaxValue;
            float forSecond = Int32.MaxValue;
            int startIndex = 0;
            int endIndex = aPageResolverData.Length - 1;
            while (true)
            {
                // Bounds move to halfway, not halfway ± 1, so the search narrows until halfway
                // equals startIndex. Example: 0..3 checks column 1; if that moves start to 1, then
                // 1..3 checks column 2; 2..3 gives halfway 2 == start, and the final step compares
                // columns 2 and 3.
                int halfway = (startIndex + endIndex) / 2;
                PixelColumn currentColumn = aPageResolverData[halfway];
                // A NaN column cannot steer the search. The bounds are first narrowed past invalid
                // columns; if they cannot move, the search falls back to the column at startIndex.
                if (ChartTools.IsNaN(currentColumn.X))
                {
                    if (SkipToValidPointForSolveResult(x, aPageResolverData, ref startIndex, ref endIndex, m_axisX.m_bReversed))
                    {
                        continue;
                    }
                    if (halfway != startIndex)
                    {
                        halfway = startIndex;
                        currentColumn = aPageResolverData[halfway];
                    }
                }
                // Final step: whichever of the start and end columns is closer than the best so
                // far replaces it, and the status becomes OK.
                if (halfway == startIndex)
                {
                    if (Math.Abs(currentColumn.X - x) < Math.Abs(rtn.NearestX - x))
                    {
                        rtn.NearestX = currentColumn.X;
                        rtn.CoordTop = currentColumn.YTop;
                        rtn.CoordBottom = currentColumn.YBottom;
                        rtn.MinIndex = currentColumn.FirstDataIndex;
                        rtn.PointCount = currentColumn.PointCount;
                    }
                    if (Math.Abs(aPageResolverData[endIndex].X - x) < Math.Abs(rtn.NearestX - x))
                    {
                        currentColumn = aPageResolverData[endIndex];
                        rtn.NearestX = currentColumn.X;
                        rtn.CoordTop = currentColumn.YTop;
                        rtn.CoordBottom = currentColumn.YBottom;
                        rtn.MinIndex = currentColumn.FirstDataIndex;
                        rtn.PointCount = currentColumn.PointCount;
                    }
                    rtn.SolveStatus = LineSeriesSolveStatus.OK;
                    return rtn;
                }

                // Only columns that hold points steer the search; empty ones are skipped below.
                if (currentColumn.PointCount > 0)
                {
                    // On a normal axis, column X grows with index, so a column left of x moves the
                    // start up. On a reversed axis X falls with index, so the bound that moves is
                    // swapped.
                    if (currentColumn.X < x)
                    {
                        minDistance = x - currentColumn.X;
                        if (m_axisX.m_bReversed)
                        {
                            endIndex = halfway;
                        }
                        else
                        {
                            startIndex = halfway;
                        }

                    }
                    else if (x < currentColumn.X)
                    {
                        minDistance = currentColumn.X - x;
                        if (m_axisX.m_bReversed)
                        {
                            startIndex = halfway;
                        }
                        else
                        {
                            endIndex = halfway;
                        }
                    }
                    else
                    {
                        // A column exactly at x is the answer at once.
                        rtn.NearestX = currentColumn.X;
                        rtn.CoordTop = currentColumn.YTop;
                        rtn.CoordBottom = currentColumn.YBottom;
                        rtn.MinIndex = currentColumn.FirstDataIndex;
                        rtn.PointCount = currentColumn.PointCount;
                        rtn.SolveStatus = LineSeriesSolveStatus.OK;
                        return rtn;
                    }

                    // Keeps the closest middle column seen so far as the fallback answer.
                    if (minDistance < forSecond)
                    {
                        forSecond = minDistance;

                        rtn.NearestX = currentColumn.X;
                        rtn.CoordTop = currentColumn.YTop;
                        rtn.CoordBottom = currentColumn.YBottom;
                        rtn.MinIndex = currentColumn.FirstDataIndex;
                        rtn.PointCount = currentColumn.PointCount;
                    }

                }
                else
                {
                    // If no bound can move past an empty column, the loop stops. rtn keeps status
                    // NoPointsFound, so SolveFromMappingBlock ignores it.
                    if (!SkipToValidPointForSolveResult(x, aPageResolverData, ref startIndex, ref endIndex, m_axisX.m_bReversed))
                    {
                        break;
                    }
                }
            }
            return rtn;
        }

        /// <summary>
        /// Iterates through startIndex and endIndex until both indexes point to valid and relevant columns or equal Index.
        /// </summary>
        /// <returns>True: indexes were changed. False: indexes were not changed</returns>
        private static bool SkipToValidPointForSolveResult(float x, PixelColumn[] pageResolverData, ref int startIndex, ref int endIndex, bool xAxisReversed)
        {
            // Phase one moves startIndex to the next column after oldStart that has points and a
            // real X. The first pass always advances, even when the starting column is valid.
            int oldStart = startIndex;
            while (startIndex < endIndex)
            {
                if (pageResolverData[startIndex].PointCount == 0 || float.IsNaN(pageResolverData[startIndex].X))
                    startIndex++;
                else if (startIndex != oldStart)
                    break;
                else
                    startIndex++;
            }
            // The move is undone if it lands on NaN or passes x in the search direction. Example:
            // normal axis, x = 40, start X = 10; a next valid X of 30 is kept, but 55 reverts to
            // oldStart.
            if (float.IsNaN(pageResolverData[startIndex].X) || pageResolverData[startIndex].X < x && xAxisReversed || x < pageResolverData[startIndex].X && !xAxisReversed)
                startIndex = oldStart;

            // Once the start has moved, the end bound is left untouched for this call.
            if (startIndex != oldStart)
                return true;

            // Phase two mirrors phase one, moving endIndex down toward startIndex.
            int oldEnd = endIndex;
            while (startIndex < endIndex)
            {
                if (pageResolverData[endIndex].PointCount == 0 || float.IsNaN(pageResolverData[endIndex].X))
                    endIndex--;
                else if (endIndex != oldEnd)
                    break;
                else
                    endIndex--;
            }

            // The end move is undone if it lands on NaN or falls on the wrong side of x for the
            // axis direction.
            if (float.IsNaN(pageResolverData[endIndex].X) || x < pageResolverData[endIndex].X && xAxisReversed || pageResolverData[endIndex].X < x && !xAxisReversed)
                endIndex = oldEnd;
            // False means neither bound could move; callers then stop searching or fall back to
            // startIndex.
            return startIndex != oldStart || endIndex != oldEnd;
        }

        PointDouble2D IDataCursor<PointDouble2D>.ycqvk(ElvaRo.WinForms.Charting.PointFloat MouseLocation, DataCursor dataCursor, out ElvaRo.WinForms.Charting.PointFloat coordPoint, out float snapXDistance)
        {
            PointDouble2D ret = new PointDouble2D();

            // Defaults: no snap distance, no cursor point index and a NaN coordinate until a solve
            // succeeds.
            snapXDistance = float.MaxValue;
            m_iCursorPointIndex = -1;
            coordPoint = new ElvaRo.WinForms.Charting.PointFloat(float.NaN, float.NaN);

            // With tracking disabled, the series hidden, or natwq below 1, the cursor gets a NaN
            // point.
            if (!m_bEnableCursorTracking || !m_bVisible || natwq < 1)
                return new PointDouble2D(Double.NaN, Double.NaN);
            
            if (dataCursor.m_bSnapToNearestDataPoint == true)
            {
                // Snapping works on DIP coordinates, so the pixel mouse position is scaled down
                // and truncated to int first.
                int x = (int)DpiHelper.PxToDip(MouseLocation.X, true);
                int y = (int)DpiHelper.PxToDip(MouseLocation.Y, false);
                return SolveNearestDataPoint(x, y, out coordPoint);
            }

            // When clip areas exist, the point is solved along the clipped line rather than by
            // pixel columns.
            if (this.m_aClipAreas != null)
            {
                return SolveCursorPointOnLine(MouseLocation, dataCursor, out coordPoint);
            }
            else
            {
                // The mouse X is already in pixels, so useDIP stays false.
                LineSeriesCoordinateSolveResult solveRes = SolveYCoordAtXCoord(MouseLocation.X);

                if (solveRes.SolveStatus == LineSeriesSolveStatus.OK)
                {
                    float xCoord = MouseLocation.X;
                    int segmentIndex = m_axisX.GetAreaIndexOfCoordF(xCoord);

                    Lcal blockToUse = null;
                    // Finds the axis area under the mouse in that segment; its oqoio and oqoip
                    // bounds are passed to SolveNearestPointYValueY. With no area found, the
                    // result is NaN.
                    blockToUse = m_axisX.GetWhichAxisAreaContainThisPoint((int)xCoord, (int)MouseLocation.Y, segmentIndex, true);
                    if (blockToUse != null)
                    {
                        double start = blockToUse.oqoio;
                        double end = blockToUse.oqoip;

                        // Set before the final checks, so it stays at the column's first data
                        // index even when a NaN point is returned.
                        m_iCursorPointIndex = solveRes.MinIndex;
                        if (m_bLineVisible)
                        {
                            // SolveNearestPointYValueY may move xCoord by ref and returns a Y
                            // coordinate. The result is used only if xCoord stays within 2 pixels
                            // of the mouse and the return lies strictly between the Int32 limits;
                            // otherwise the method falls through to NaN.
                            int useXAlwaysForIndex = SolveNearestPointYValueY(ref xCoord, false, solveRes,
                                                    new DigitalLineSeriesCoordinateSolveResult(), true, start, end, blockToUse);
                            if (Math.Abs(xCoord - MouseLocation.X) <= 2 && useXAlwaysForIndex < Int32.MaxValue && useXAlwaysForIndex > Int32.MinValue)
                            {
                                coordPoint = new ElvaRo.WinForms.Charting.PointFloat(xCoord, useXAlwaysForIndex);
                                // Pixel X and Y are mapped back to axis values; the Y value is
                                // also kept in m_dCursorValueY.
                                m_axisX.CoordToValuePx((int)xCoord, out double usingVal, false);
                                m_axisY.CoordToValue(useXAlwaysForIndex, out double usingValY);
                                ret = new PointDouble2D(usingVal, usingValY);
                                m_dCursorValueY = ret.Y;
                                return ret;
                            }
                        }
                        else
                        {
                            // With the line hidden, the column's top or bottom Y nearer the mouse
                            // is used. Example: top 100, bottom 140, mouse 115 gives 15 against
                            // 25, so top; a tie goes to bottom.
                            float useYVal = (Math.Abs(MouseLocation.Y - solveRes.CoordTop) < Math.Abs(MouseLocation.Y - solveRes.CoordBottom)) ?
                                solveRes.CoordTop : solveRes.CoordBottom;
                            coordPoint = new ElvaRo.WinForms.Charting.PointFloat(solveRes.NearestX, useYVal);
                            // X comes from the column's pixel X truncated to int, Y from the
                            // chosen edge; the Y value is stored in m_dCursorValueY.
                            m_axisX.CoordToValuePx((int)solveRes.NearestX, out double newXVal, false);
                            m_axisY.CoordToValue(useYVal, out double newYVal);
                            ret = new PointDouble2D(newXVal, newYVal);
                            m_dCursorValueY = ret.Y;
                            return ret;
                        }
                    }
                }
                // Any failed solve or missing axis area ends in a NaN point.
                return new PointDouble2D(Double.NaN, Double.NaN);
            }
        }
    }
}

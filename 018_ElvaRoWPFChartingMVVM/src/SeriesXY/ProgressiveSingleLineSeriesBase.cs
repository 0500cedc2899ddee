using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.DataCursor;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
using ElvaRo.RenderingDefinitions;

using AxisRange = global::tasqq;
namespace ElvaRo.WPF.ChartingMVVM.SeriesXY
{
    using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;
    /// <summary>
    /// Base class for single line series which are progressive by X-value.
    /// </summary>
    [Serializable]
    [Description("Base class for single line series which are progressive by X-value.")]
    public abstract class ProgressiveSingleLineSeriesBase : PointLineSeriesBase, ISingleLineSeriesSolveResultReturningSeries, IDataCursor<PointDouble2D>
    {
        /// <summary>
        /// Implemented by each derived series to turn an X value into a Y result, in axis values
        /// rather than screen coordinates.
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

        /// <summary>
        /// Closestx X-coordinate search method.
        /// </summary>
        /// <param name="x">X-coordinate</param>
        /// <param name="useDIP">Is coordinate using DIP?</param>
        public LineSeriesCoordinateSolveResult SolveYCoordAtXCoord(float x, bool useDIP = false)
        {
            // Stays -1 unless a sweep page with usable resolver data is found, and -1 makes the
            // method report NoPointsFound.
            int page = -1;
            if (m_axisX == null)
            {
                return new LineSeriesCoordinateSolveResult
                {
                    SolveStatus = LineSeriesSolveStatus.NoPointsFound
                };
            }
            if (useDIP)
                x = DpiHelper.DipToPx(x, true);
            // When set, rangeIndex makes the second overload search only that one range of page 0
            // instead of every range on the page.
            int pageIndex;
            int rangeIndex = -1;
            lock (m_lockCursorResolverData)
            {
                // The page lookup and both scans run under the resolver lock so the range lists
                // cannot be rebuilt while they are being read.
                pageIndex = m_axisX.muddq(x);
                if (pageIndex < 0)
                    return new LineSeriesCoordinateSolveResult { SolveStatus = LineSeriesSolveStatus.NoPointsFound };
                // On page 1 only containment counts; a coordinate outside every page-1 range gets
                // no result, because page 0 is searched only when the axis reported page 0.
                if (pageIndex == 1)
                {
                    foreach (DrawColumnsOnAxisRange<DrawColumn> range in m_aCursorResolverDataPage1)
                    {
                        if (range != null && range.MinX <= x && x <= range.MaxX)
                        {
                            page = 1;
                            break;
                        }
                    }
                }
                if (page == -1 && pageIndex == 0)
                {
                    // Where enabled scale breaks overlap, column positions do not give usable
                    // bounds, so the range's own MinX and MaxX are used and no nearest-range
                    // fallback is taken for a miss.
                    bool doNotCheckContainment = m_axisX.mudds(0);
                    // Holds the smallest gap so far to a range end; when no range contains x, the
                    // range with the nearest edge is chosen.
                    float distance = float.MaxValue;
                    for (int i = 0; i < m_aCursorResolverDataPage0.Count; i++)
                    {
                        var range = m_aCursorResolverDataPage0[i];
                        if (range != null && range.DrawColumns.Length > 0)
                        {
                            float min = range.DrawColumns[0].iX;
                            float max = range.DrawColumns[range.DrawColumns.Length - 1].iX;

                            if (doNotCheckContainment)
                            {
                                min = range.MinX;
                                max = range.MaxX;
                                if (range.MinX <= x && x <= range.MaxX)
                                {
                                    page = 0;
                                    rangeIndex = i;
                                    goto endLoop;
                                }
                            }
                            else
                            {
                                // Skips leading NaN columns to find the first real X. If every
                                // column is NaN the scan stops one short of the end, and max is
                                // then forced to NaN.
                                int j;
                                for (j = 0, min = range.DrawColumns[j].iX; ChartTools.IsNaN(min) && j < range.DrawColumns.Length - 1; j++, min = range.DrawColumns[j].iX)
                                {
                                }
                                if (j < range.DrawColumns.Length - 1)
                                {
                                    // Walks back from the last column to the last one with a real
                                    // X, which is the right edge of the range.
                                    for (j = range.DrawColumns.Length - 1, max = range.DrawColumns[j].iX; ChartTools.IsNaN(max) && 0 < j; j--, max = range.DrawColumns[j].iX)
                                    {
                                    }
                                }
                                else
                                {
                                    // With max NaN the containment test fails and distanceToMax is
                                    // NaN, so only distanceToMin can decide the nearest range.
                                    max = float.NaN;
                                }

                                if (min <= x && x <= max)
                                {
                                    page = 0;
                                    rangeIndex = i;
                                    goto endLoop;
                                }
                            }

                            // Example: a range spanning 100 to 200 with x = 230 has an edge
                            // distance of 30. A NaN min never compares smaller, so a range with a
                            // NaN min is never chosen.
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
        // A goto leaves both loops at once when a range contains x. The first containing range
        // wins, even if a later range also covers x.
        endLoop:
            if (page == -1)
            {
                return new LineSeriesCoordinateSolveResult { SolveStatus = LineSeriesSolveStatus.NoPointsFound };
            }
            return SolveYCoordAtXCoord(x, page, rangeIndex);
        }

        /// <summary>
        /// sweepPageIndex chooses which resolver list to read. resolverPage, when 0 or above,
        /// limits the search to one range and skips the scale-break check.
        /// </summary>
        internal LineSeriesCoordinateSolveResult SolveYCoordAtXCoord(float x, int sweepPageIndex, int resolverPage = -1)
        {
            PointLineSeriesBase series = this;
            LineSeriesCoordinateSolveResult rtn = new LineSeriesCoordinateSolveResult()
            {
                CoordTop = 0,
                CoordBottom = 0,
                NearestX = 0,
                SolveStatus = LineSeriesSolveStatus.NoPointsFound
            };

            // A series with no points never reads the resolver data, so it returns the default
            // NoPointsFound result.
            if (m_iPointCount < 1)
            {
                return rtn;
            }
            lock (m_lockCursorResolverData)
            {
                List<DrawColumnsOnAxisRange<DrawColumn>> aCursorResolverData = null;

                if (sweepPageIndex == 1)
                {
                    aCursorResolverData = m_aCursorResolverDataPage1;
                }
                else
                {
                    aCursorResolverData = m_aCursorResolverDataPage0;
                }

                if (aCursorResolverData != null)
                {
                    LineSeriesCoordinateSolveResult res = new LineSeriesCoordinateSolveResult();

                    // Int32.MaxValue doubles as a not-found marker, which is tested after the
                    // search.
                    float minDistance = Int32.MaxValue;

                    if (resolverPage < 0)
                    {
                        var pointSeries = series as PointLineSeries;
                        SampleDataSeries sampleSeries = null;
                        if (pointSeries == null)
                            sampleSeries = series as SampleDataSeries;

                        foreach (var range in aCursorResolverData)
                        {
                            // The negated comparisons let a NaN bound pass, so a range with NaN
                            // edges is still searched instead of being skipped.
                            if (!(x < range.MinX) && !(range.MaxX < x))
                            {
                                LineSeriesCoordinateSolveResult newRes = FindNearestPoint(x, range.DrawColumns);
                                if (newRes.SolveStatus == LineSeriesSolveStatus.OK && Math.Abs(x - newRes.NearestX) < minDistance)
                                {
                                    //If there are scalebreaks, make sure the nearest column doesn't actually lie inside a scale break
                                    if (m_axisX.mudds(sweepPageIndex))
                                    {
                                        // The X value of the column's first point is needed in
                                        // axis units so it can be compared with the scale-break
                                        // bounds, which are axis values.
                                        double minColumnValue = double.MinValue;

                                        if (pointSeries != null)
                                        {
                                            if (pointSeries.m_pointsType == PointsType.Points)
                                                minColumnValue = pointSeries.m_points[newRes.MinIndex].X;
                                            else
                                                minColumnValue = pointSeries.m_pointsWithErrors[newRes.MinIndex].X;
                                        }
                                        else if (sampleSeries != null)
                                        {
                                            // Sample series have no stored X values, so X is
                                            // rebuilt from the index. Example: first timestamp
                                            // 2.0, index 50, 100 Hz gives 2.0 + 0.5 = 2.5.
                                            minColumnValue = sampleSeries.m_dFirstSampleTimeStamp + newRes.MinIndex / sampleSeries.m_dSamplingFrequency;
                                        }
                                        bool isInScaleBreak = false;
                                        if (pointSeries != null || sampleSeries != null)
                                        {
                                            foreach (ScaleBreak scaleBreak in m_axisX.muddg)
                                            {
                                                // Bounds are exclusive, so a column that sits
                                                // exactly on a break edge is still accepted.
                                                if (scaleBreak.m_dBegin < minColumnValue && minColumnValue < scaleBreak.m_dEnd)
                                                {
                                                    isInScaleBreak = true;
                                                    break;
                                                }
                                            }
                                        }

                                        if (isInScaleBreak)
                                        {
                                            // A column whose first point lies inside a break is
                                            // dropped, and a farther column outside any break can
                                            // win instead.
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
                        LineSeriesCoordinateSolveResult newRes = FindNearestPoint(x, aCursorResolverData[resolverPage].DrawColumns);
                        if (newRes.SolveStatus == LineSeriesSolveStatus.OK && Math.Abs(x - newRes.NearestX) < minDistance)
                        {
                            res = newRes;
                            minDistance = Math.Abs(x - newRes.NearestX);
                        }
                    }
                    // Still at the marker means no range produced a usable column, so the empty
                    // result is returned.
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
        /// <param name="aPageResolverData">DrawColumn array to solve point from</param>
        private LineSeriesCoordinateSolveResult FindNearestPoint(float x, DrawColumn[] aPageResolverData)
        {
            LineSeriesCoordinateSolveResult rtn = new LineSeriesCoordinateSolveResult()
            {
                SolveStatus = LineSeriesSolveStatus.NoPointsFound
            };
            if (aPageResolverData == null || aPageResolverData.Length < 1 || m_axisX == null)
            {
                return rtn;
            }
            // Arrays of one or two columns are settled directly, because the binary search below
            // needs at least three.
            if (aPageResolverData.Length == 1)
            {
                DrawColumn col = aPageResolverData[0];
                rtn.NearestX = col.iX;
                rtn.CoordTop = col.fMinY;
                rtn.CoordBottom = col.fMaxY;
                rtn.MinIndex = col.iMinIndex;
                rtn.PointCount = col.iPointsInColumn;
                rtn.SolveStatus = LineSeriesSolveStatus.OK;
                return rtn;
            }
            if (aPageResolverData.Length == 2)
            {
                DrawColumn col1 = aPageResolverData[0];
                DrawColumn col2 = aPageResolverData[1];
                // Ties go to the first column.
                if (Math.Abs(col1.iX - x) <= Math.Abs(col2.iX - x))
                {
                    rtn.NearestX = col1.iX;
                    rtn.CoordTop = col1.fMinY;
                    rtn.CoordBottom = col1.fMaxY;
                    rtn.MinIndex = col1.iMinIndex;
                    rtn.PointCount = col1.iPointsInColumn;
                }
                else
                {
                    rtn.NearestX = col2.iX;
                    rtn.CoordTop = col2.fMinY;
                    rtn.CoordBottom = col2.fMaxY;
                    rtn.MinIndex = col2.iMinIndex;
                    rtn.PointCount = col2.iPointsInColumn;
                }
                rtn.SolveStatus = LineSeriesSolveStatus.OK;
                return rtn;
            }

            // The result starts with NearestX 0. The bracket ends are compared against that, so a
            // column at 0 only replaces it when it is strictly closer.
            float minDistance = Int32.MaxValue;
            float forSecond = Int32.MaxValue;
            int startIndex = 0;
            int endIndex = aPageResolverData.Length - 1;
            while (true)
            {
                // Binary search over columns ordered by X, running in the opposite direction on a
                // reversed axis. It stops when halfway meets startIndex and one of the two bracket
                // ends is picked.
                int halfway = (startIndex + endIndex) / 2;
                DrawColumn currentColumn = aPageResolverData[halfway];
                // A NaN midpoint cannot steer the search, so the bracket is first narrowed past
                // empty or NaN columns. If that fails, the search drops to the start column.
                if (ChartTools.IsNaN(currentColumn.iX))
                {
                    if (CheckAndUpdateStartAndEndIndexes(x, aPageResolverData, ref startIndex, ref endIndex, m_axisX.m_bReversed))
                    {
                        continue;
                    }
                    if (halfway != startIndex)
                    {
                        halfway = startIndex;
                        currentColumn = aPageResolverData[halfway];
                    }
                }
                if (halfway == startIndex)
                {
                    if (Math.Abs(currentColumn.iX - x) < Math.Abs(rtn.NearestX - x))
                    {
                        rtn.NearestX = currentColumn.iX;
                        rtn.CoordTop = currentColumn.fMinY;
                        rtn.CoordBottom = currentColumn.fMaxY;
                        rtn.MinIndex = currentColumn.iMinIndex;
                        rtn.PointCount = currentColumn.iPointsInColumn;
                    }
                    if (Math.Abs(aPageResolverData[endIndex].iX - x) < Math.Abs(rtn.NearestX - x))
                    {
                        currentColumn = aPageResolverData[endIndex];
                        rtn.NearestX = currentColumn.iX;
                        rtn.CoordTop = currentColumn.fMinY;
                        rtn.CoordBottom = currentColumn.fMaxY;
                        rtn.MinIndex = currentColumn.iMinIndex;
                        rtn.PointCount = currentColumn.iPointsInColumn;
                    }
                    rtn.SolveStatus = LineSeriesSolveStatus.OK;
                    return rtn;
                }

                // Columns with points both narrow the bracket and serve as the closest candidate
                // so far. Empty columns can only trim the bracket ends, and the loop ends when
                // they cannot.
                if (currentColumn.iPointsInColumn > 0)
                {
                    if (currentColumn.iX < x)
                    {
                        minDistance = x - currentColumn.iX;
                        if (m_axisX.m_bReversed)
                        {
                            endIndex = halfway;
                        }
                        else
                        {
                            startIndex = halfway;
                        }

                    }
                    else if (x < currentColumn.iX)
                    {
                        minDistance = currentColumn.iX - x;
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
                        rtn.NearestX = currentColumn.iX;
                        rtn.CoordTop = currentColumn.fMinY;
                        rtn.CoordBottom = currentColumn.fMaxY;
                        rtn.MinIndex = currentColumn.iMinIndex;
                        rtn.PointCount = currentColumn.iPointsInColumn;
                        rtn.SolveStatus = LineSeriesSolveStatus.OK;
                        return rtn;
                    }

                    // forSecond keeps the smallest midpoint distance seen, so the result holds the
                    // best midpoint until the final bracket check.
                    if (minDistance < forSecond)
                    {
                        forSecond = minDistance;

                        rtn.NearestX = currentColumn.iX;
                        rtn.CoordTop = currentColumn.fMinY;
                        rtn.CoordBottom = currentColumn.fMaxY;
                        rtn.MinIndex = currentColumn.iMinIndex;
                        rtn.PointCount = currentColumn.iPointsInColumn;
                    }

                }
                else
                {
                    if (!CheckAndUpdateStartAndEndIndexes(x, aPageResolverData, ref startIndex, ref endIndex, m_axisX.m_bReversed))
                    {
                        // If empty columns can no longer be trimmed, the search ends with the best
                        // midpoint found so far.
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
        private static bool CheckAndUpdateStartAndEndIndexes(float x, DrawColumn[] pageResolverData, ref int startIndex, ref int endIndex, bool xAxisReversed)
        {
            // The start index moves past empty or NaN columns to the next usable column. If that
            // column lies beyond x on the search side, the index is put back so x never leaves the
            // bracket.
            int oldStart = startIndex;
            while (startIndex < endIndex)
            {
                if (pageResolverData[startIndex].iPointsInColumn == 0 || float.IsNaN(pageResolverData[startIndex].iX))
                    startIndex++;
                else if (startIndex != oldStart)
                    break;
                else
                    startIndex++;
            }
            // && binds tighter than ||, so this reads: NaN, or past x on a reversed axis, or past
            // x on a normal axis.
            if (float.IsNaN(pageResolverData[startIndex].iX) || pageResolverData[startIndex].iX < x && xAxisReversed || x < pageResolverData[startIndex].iX && !xAxisReversed)
                startIndex = oldStart;

            if (startIndex != oldStart)
                return true;

            // The end index gets the same treatment only when the start index did not move, so
            // each call narrows one end at a time.
            int oldEnd = endIndex;
            while (startIndex < endIndex)
            {
                if (pageResolverData[endIndex].iPointsInColumn == 0 || float.IsNaN(pageResolverData[endIndex].iX))
                    endIndex--;
                else if (endIndex != oldEnd)
                    break;
                else
                    endIndex--;
            }

            if (float.IsNaN(pageResolverData[endIndex].iX) || x < pageResolverData[endIndex].iX && xAxisReversed || pageResolverData[endIndex].iX < x && !xAxisReversed)
                endIndex = oldEnd;
            return startIndex != oldStart || endIndex != oldEnd;
        }

        PointDouble2D IDataCursor<PointDouble2D>.findNearestSourcePoint(PointFloat refPos, DataCursor.DataCursor cursor, out PointFloat screenCoordinates, out float closestDistance)
        {
            closestDistance = float.MaxValue;
            muanp = -1;
            screenCoordinates = new PointFloat(float.NaN, float.NaN);
            // -1 and the NaN outputs mean no point for the cursor when tracking is off, the series
            // is hidden, or it has no points.
            if (!m_bEnableCursorTracking || !m_bVisible || m_iPointCount < 1)
            {
                return new PointDouble2D(float.NaN, float.NaN);
            }

            if (cursor.m_bSnapToNearestDataPoint)
            {
                // Snapping uses the overload that takes DIP coordinates truncated to whole
                // numbers.
                var xValue = (int)DpiHelper.PxToDip(refPos.X, true);
                var yValue = (int)DpiHelper.PxToDip(refPos.Y, false);
                return GetNearestDataPoint(xValue, yValue, out screenCoordinates);
            }

            // Series with clip areas use the general lookup instead of the column search.
            if (m_aClipAreas != null)
            {
                return SolveIntersectingPoint(refPos, cursor, out screenCoordinates);
            }


            LineSeriesCoordinateSolveResult ret = SolveYCoordAtXCoord(refPos.X);
            if (ret.SolveStatus == LineSeriesSolveStatus.OK)
            {
                float valueX = refPos.X;
                int page = m_axisX.muddq(valueX);
                AxisRange ar = m_axisX.mudej((int)valueX, (int)refPos.Y, page);
                if (ar != null)
                {
                    muanp = ret.MinIndex;
                    if (m_bLineVisible)
                    {
                        int retY = CalculateYCoordinate(ref valueX, false, ret, new DigitalLineSeriesCoordinateSolveResult(), true, ar.Minimum, ar.Maximum, ar);
                        // The line position is accepted only within 2 pixels of the cursor's X. A
                        // Y at int.MinValue or int.MaxValue means no Y was found, and that falls
                        // through to a NaN result.
                        if (Math.Abs(valueX - refPos.X) <= 2 && int.MinValue < retY && retY < int.MaxValue)
                        {
                            screenCoordinates = new PointFloat(valueX, retY);
                            m_axisX.muddw((int)valueX, out double x);
                            m_axisY.CoordToValue(retY, out double y);

                            PointDouble2D rtn = new PointDouble2D(x, y);
                            m_dValueForDataCursor = rtn.Y;
                            return rtn;
                        }
                    }
                    else
                    {
                        // Without a visible line, the cursor snaps to the top or bottom of the
                        // column, whichever is nearer to the cursor's Y.
                        float tmp = Math.Abs(refPos.Y - ret.CoordTop) < Math.Abs(refPos.Y - ret.CoordBottom) ? ret.CoordTop : ret.CoordBottom;
                        screenCoordinates = new PointFloat(ret.NearestX, tmp);
                        m_axisX.muddw((int)ret.NearestX, out double x);
                        m_axisY.CoordToValue(tmp, out double y);

                        PointDouble2D rtn = new PointDouble2D(x, y);
                        m_dValueForDataCursor = rtn.Y;
                        return rtn;
                    }
                }
            }
            return new PointDouble2D(float.NaN, float.NaN);
        }
    }
}

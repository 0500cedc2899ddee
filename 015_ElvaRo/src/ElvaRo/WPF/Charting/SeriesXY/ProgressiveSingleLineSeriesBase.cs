using System;
using System.Collections.Generic;
using System.ComponentModel;

using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.DataCursor;
using ElvaRo.WPF.Charting.Views.ViewXY;
using ElvaRo.RenderingDefinitions;
using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;


namespace ElvaRo.WPF.Charting.SeriesXY
{
    /// <summary>
    /// Base class for single line series which are progressive by X-value.
    /// </summary>
    [Serializable]
#pragma warning disable 618
    [Description("Base class for single line series which are progressive by X-value.")]
    public abstract class ProgressiveSingleLineSeriesBase : PointLineSeriesBase, ISingleLineSeriesSolveResultReturningSeries, IDataCursor<PointDouble2D>
    {
        // Fields that this class reads and writes and that none of its files declared.
        internal double m_lfLastCursorY_InAxisDataCoordinates;

        // Hook that PointLineSeries overrides; the base does nothing.
        internal virtual void SetPointsOverridedChanges() { }

        // Fields that this class reads and writes and that none of its files declared.
        internal int m_iRealtimeMouseHitIndex;

        // The cursor solver's segments, one list for each X axis (primary, secondary), and their count.
        [NonSerialized]
        internal List<LineSeriesLineSegment<LineSeriesAxisPoint>> m_lineSegments_XPrimary = new List<LineSeriesLineSegment<LineSeriesAxisPoint>>();
        [NonSerialized]
        internal List<LineSeriesLineSegment<LineSeriesAxisPoint>> m_lineSegments_XSecondary = new List<LineSeriesLineSegment<LineSeriesAxisPoint>>();
        [NonSerialized]
        internal int m_lfSegmentCount;

        #region Constructors
        /// <summary>
        /// Constructor for ProgressiveSingleLineSeriesBase.
        /// </summary>
        public ProgressiveSingleLineSeriesBase()
        {

        }

        /// <summary>
        /// Constructor for ProgressiveSingleLineSeriesBase.
        /// </summary>
        /// <param name="owner">Owner ViewXY of this series.</param>
        public ProgressiveSingleLineSeriesBase(ViewXY owner)
            : base(owner)
        {

        }
        #endregion

        #region Public methods
        /// <summary>
        /// Calculate Y value for wanted X value.
        /// </summary>
        /// <param name="x">X value to calculate Y value for</param>
        public abstract LineSeriesValueSolveResult SolveYValueAtXValue(double x);

        /// <summary>
        /// Calculate Y coordinates (in pixels) for given X coordinate (in pixels).
        /// </summary>
        /// <param name="x">Input X coordinate in pixels.</param>
        /// <param name="useDIP">If set to true, input coordinate will be given in device independent pixels i.e.
        /// your screen resolution and thus the chart size in pixels may be bigger than the input.
        /// In default use this setting is usually false.</param>
        public LineSeriesCoordinateSolveResult SolveYCoordAtXCoord(float x, bool useDIP = false)
        {
            // Result types double as X-axis indexes: 0 selects the primary segment list and 1 the
            // secondary one, and SolveYCoordAtXCoord_Internal reads them back that way.
            const int ResultTypeNotDefined = -1;
            const int PrimaryAxis = 0;
            const int SecondaryAxis = 1;
            int resultType = ResultTypeNotDefined;
            LineSeriesCoordinateSolveResult lineSeriesCoordinateSolveResult;
            // The owner view is read once into a local so that the null check and every later use
            // see the same view.
            ViewXY owner = OwnerView;
            if (owner == null)
            {
                lineSeriesCoordinateSolveResult = new LineSeriesCoordinateSolveResult();
                lineSeriesCoordinateSolveResult.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
                return lineSeriesCoordinateSolveResult;
            }//End if (owner == null)

            // The segment page ranges are stored in physical pixels, so a DIP input is scaled
            // first. At 150 % scaling, 100 DIP becomes 150 px.
            if (useDIP)
            {
                x = DpiHelper.DipToPx(x, true);
            }

            // This stays -1 for the secondary axis, which makes the internal solver search every
            // secondary segment instead of a single one.
            int iSegmentList = -1;

            // The segment lists are read under the same lock as the internal solver, so a segment
            // index chosen here refers to the same list when it is used.
            lock (m_lockCursorResolverData)
            {
                // A negative lookup means the pixel lies over neither X axis, so nothing can be
                // found.
                int iAxisLookup = m_axisX.GetRangeIndexAt(x);
                if (iAxisLookup < 0)
                {
                    lineSeriesCoordinateSolveResult = new LineSeriesCoordinateSolveResult();
                    lineSeriesCoordinateSolveResult.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
                    return lineSeriesCoordinateSolveResult;
                }//End if (iAxisLookup < 0)

                // A secondary-axis hit is accepted only when some segment's page range actually
                // contains x. Otherwise resultType stays undefined, and because the primary branch
                // requires a primary lookup, the method reports no points.
                if (iAxisLookup == SecondaryAxis)
                {
                    foreach (LineSeriesLineSegment<LineSeriesAxisPoint> aS in m_lineSegments_XSecondary)
                    {
                        if (aS != null)
                        {
                            if (aS.m_lfPageMin <= x && x <= aS.m_lfPageMax)
                            {
                                resultType = SecondaryAxis;
                                break;
                            }//End if (aS.m_lfPageMin <= x && x <= aS.m_lfPageMax)
                        }//End if (aS != null)
                    }//End foreach (LineSeriesLineSegment<LineSeriesAxisPoint> aS in m_lineSegments_XSecondary)
                }//End if (iAxisLookup == SecondaryAxis)

                // The primary branch either takes the first segment that contains x or falls back
                // to the segment whose nearer end lies closest to x. A cursor in a gap between
                // segments therefore still snaps to a neighbour.
                if (resultType == ResultTypeNotDefined && iAxisLookup == PrimaryAxis)
                {
                    bool bAxisInscrolling = m_axisX.m_bScrolled;
                    float lfCurMin = float.MaxValue;
                    for (int i = 0; i < m_lineSegments_XPrimary.Count; i++)
                    {
                        LineSeriesLineSegment<LineSeriesAxisPoint> cur = m_lineSegments_XPrimary[i];
                        // Null or empty segments are skipped before their first and last points
                        // are indexed, so an empty point array never causes an out-of-range read.
                        if (cur == null || cur.m_axisPoints.Length <= 0)
                        {
                            continue;
                        }

                        float cur_min = cur.m_axisPoints[0].m_axisPoint;
                        float cur_max = cur.m_axisPoints[cur.m_axisPoints.Length - 1].m_axisPoint;

                        // While the axis scrolls, the first and last points can lie outside the
                        // visible page. The page range is therefore used both for the containment
                        // test and for the distance fallback below.
                        if (bAxisInscrolling)
                        {
                            // Live scrolling: use the page range.
                            cur_min = cur.m_lfPageMin;
                            cur_max = cur.m_lfPageMax;

                            if (cur.m_lfPageMin <= x && x <= cur.m_lfPageMax)
                            {
                                resultType = PrimaryAxis;
                                iSegmentList = i;
                                break;
                            }//End if (cur.m_lfPageMin <= x && x <= cur.m_lfPageMax)
                        }
                        else
                        {
                            // Static: find the point with nearest X! Begin by searching the first non-NaN and non-Inf point from the
                            // beginning (and end) of list of points. This is needed in order to avoid
                            // NaN and Inf values that are interpreted as the minimum value even though 
                            // they're clearly larger than all other values.

                            int iMin = 0;

                            cur_min = cur.m_axisPoints[iMin].m_axisPoint;
                            // The loop stops at the last index, so an all-invalid segment leaves
                            // iMin at the end rather than past it.
                            while (ChartTools.IsNanOrInf(cur_min) && iMin < cur.m_axisPoints.Length - 1)
                            {
                                iMin++;
                                cur_min = cur.m_axisPoints[iMin].m_axisPoint;
                            }//End while (...)

                            // When no valid point is found before the last index, cur_max becomes
                            // NaN. Every comparison with NaN is false, so this segment can neither
                            // contain x nor win on distance through its max end.
                            if (iMin >= cur.m_axisPoints.Length - 1)
                            {
                                cur_max = float.NaN;
                            }
                            else
                            {
                                int iMax = cur.m_axisPoints.Length - 1;

                                cur_max = cur.m_axisPoints[iMax].m_axisPoint;
                                // Walking back from the end mirrors the forward scan, so trailing
                                // NaN or Inf points do not count as the segment's maximum.
                                while (ChartTools.IsNanOrInf(cur_max) && 0 < iMax)
                                {
                                    iMax--;
                                    cur_max = cur.m_axisPoints[iMax].m_axisPoint;
                                }//End while (...)
                            }//End if (iMin >= cur.m_axisPoints.Length - 1)

                            if (cur_min <= x && x <= cur_max)
                            {
                                resultType = PrimaryAxis;
                                iSegmentList = i;
                                break;
                            }//End if (cur_min <= x && x <= cur_max)
                        }//End if (bAxisInscrolling)

                        // The fallback distance is taken to whichever end of the segment is
                        // nearer. With segments spanning [10,50] and [80,120] and x = 70, the
                        // distances are 20 and 10, so the second segment wins.
                        float cursor_to_cur_min = Math.Abs(cur_min - x);
                        float cursor_to_cur_max = Math.Abs(cur_max - x);
                        if (cursor_to_cur_max < cursor_to_cur_min)
                        {
                            cursor_to_cur_min = cursor_to_cur_max;
                        }//End if (cursor_to_cur_max < cursor_to_cur_min)

                        // The comparison is strict, so on equal distances the earlier segment in
                        // the list keeps the win.
                        if (cursor_to_cur_min < lfCurMin)
                        {
                            lfCurMin = cursor_to_cur_min;
                            resultType = PrimaryAxis;
                            iSegmentList = i;
                        }//End if (cursor_to_cur_min < lfCurMin)
                    }//End for (int i = 0; i < m_lineSegments_XPrimary.Count; i++)
                }//End if (resultType == ResultTypeNotDefined && iAxisLookup == PrimaryAxis)

            // This catches both a secondary lookup with no containing segment and a primary list
            // in which every segment was skipped.
            if (resultType == ResultTypeNotDefined)
            {
                lineSeriesCoordinateSolveResult = new LineSeriesCoordinateSolveResult();
                lineSeriesCoordinateSolveResult.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
                return lineSeriesCoordinateSolveResult;
            }//End if (resultType == ResultTypeNotDefined)

            return SolveYCoordAtXCoord_Internal(x, resultType, iSegmentList);
            }//End lock (m_lockCursorResolverData)
        }//End LineSeriesCoordinateSolveResult SolveYCoordAtXCoord(float x, bool useDIP)

        /// <summary>
        /// Internal implementation for SolveYCoordAtXCoord.
        /// </summary>
        /// <param name="x">X coordinate in pixels.</param>
        /// <param name="axisIndex">X axis in use: 0 for the primary, 1 for the secondary axis.</param>
        /// <param name="line_segment_to_use">Index of the line segment to use, or negative to search all segments.</param>
        /// <returns>Solved coordinates.</returns>
        internal LineSeriesCoordinateSolveResult SolveYCoordAtXCoord_Internal(float x, int axisIndex, int line_segment_to_use = -1)
#pragma warning restore 618
        {
            #region Check validity of input and create container
            // In this method "owner" is the series itself, not the view, and the type tests below
            // branch on its concrete subclass.
            ProgressiveSingleLineSeriesBase owner = this;
            LineSeriesCoordinateSolveResult notFoundResult = new LineSeriesCoordinateSolveResult();
            notFoundResult.CoordTop = 0;
            notFoundResult.CoordBottom = 0;
            notFoundResult.NearestX = 0;
            notFoundResult.SolveStatus = LineSeriesSolveStatus.NoPointsFound;

            // With no segments there is nothing to search, and the lock is never taken.
            if (m_lfSegmentCount < 1)
            {
                return notFoundResult;
            }//End if (m_lfSegmentCount < 1)

            lock (m_lockCursorResolverData)
            {
                #endregion

                List<LineSeriesLineSegment<LineSeriesAxisPoint>> segments = null;

                if (axisIndex == 1)
                {
                    segments = m_lineSegments_XSecondary;
                }//End if (axisIndex == 1)
                else
                {
                    segments = m_lineSegments_XPrimary;
                }//End if (axisIndex == 1) else

                if (segments != null)
                {
                    LineSeriesCoordinateSolveResult bestResult;
                    bestResult = new LineSeriesCoordinateSolveResult();
                    // Int32.MaxValue is used as a "nothing found yet" sentinel. The check before
                    // returning relies on any real distance being smaller than this value.
                    float bestDistance = Int32.MaxValue;

                    if (line_segment_to_use < 0)
                    {
                        //
                        // Normal.
                        //

                        PointLineSeries pointLineSeries = owner as PointLineSeries;
                        SampleDataSeries sampleDataSeries = null;
                        if (pointLineSeries == null)
                        {
                            sampleDataSeries = owner as SampleDataSeries;
                        }

                        foreach (LineSeriesLineSegment<LineSeriesAxisPoint> segment in segments)
                        {
                            // Only segments whose page range contains x take part in the search,
                            // so a cursor in a gap between segments finds nothing on this path.
                            if (x < segment.m_lfPageMin || segment.m_lfPageMax < x)
                            {
                                continue;
                            }//End if (x < segment.m_lfPageMin || segment.m_lfPageMax < x)

                            LineSeriesCoordinateSolveResult result = SolveNearestPoint(x, segment.m_axisPoints);
                            if (result.SolveStatus == LineSeriesSolveStatus.OK && Math.Abs(x - result.NearestX) < bestDistance)
                            {
                                // During scrolling a segment can still reach into a scale-break
                                // range. A nearest point whose data X lies strictly inside a break
                                // is dropped, so the next candidate segment can win instead.
                                if (m_axisX.m_bScrolled)
                                {
                                    // double.MinValue lies below any break start, so a series that
                                    // is neither a PointLineSeries nor a SampleDataSeries is never
                                    // treated as inside a break.
                                    double value = double.MinValue;
                                    if (pointLineSeries != null)
                                    {
                                        if (pointLineSeries.m_pointsType == PointsType.Points)
                                        {
                                            value = pointLineSeries.m_points[result.MinIndex].X;
                                        }
                                        else
                                        {
                                            value = pointLineSeries.m_pointsWithErrors[result.MinIndex].X;
                                        }
                                    }
                                    else if (sampleDataSeries != null)
                                    {
                                        // First-time time stamp + sample index / sampling frequency.
                                        value = sampleDataSeries.m_dFirstSampleTimeStamp + result.MinIndex / sampleDataSeries.m_dSamplingFrequency;
                                    }

                                    bool inside_scale_break = false;
                                    if (owner is PointLineSeries || owner is SampleDataSeries)
                                    {
                                        foreach (ScaleBreak sb in m_axisX.m_listScaleBreaks)
                                        {
                                            // Both bounds are strict, so a point exactly on a
                                            // break edge is kept.
                                            if (sb.m_dBegin < value && value < sb.m_dEnd)
                                            {
                                                inside_scale_break = true;
                                                break;
                                            }
                                        }
                                    }

                                    if (inside_scale_break)
                                    {
                                        continue;
                                    }
                                }

                                bestResult = result;
                                bestDistance = Math.Abs(x - result.NearestX);
                            }
                        }
                    }
                    else
                    {
                        // A chosen segment index skips the page-range filter and the scale-break
                        // filter, because the caller has already picked this segment.
                        LineSeriesCoordinateSolveResult result = SolveNearestPoint(x, segments[line_segment_to_use].m_axisPoints);
                        if (result.SolveStatus == LineSeriesSolveStatus.OK && Math.Abs(x - result.NearestX) < bestDistance)
                        {
                            bestResult = result;
                            bestDistance = Math.Abs(x - result.NearestX);
                        }//End if (result.SolveStatus == LineSeriesSolveStatus.OK && Math.Abs(x - result.NearestX) < bestDistance)
                    }//End if (line_segment_to_use < 0) else

                    //
                    // If something was found, return data now.
                    //
                    if (bestDistance < Int32.MaxValue)
                    {
                        return bestResult;
                    }//End if (bestDistance < Int32.MaxValue)
                }//End if (segments != null)
            }//End lock (m_lockCursorResolverData)

            //
            // No points found.
            //
            return notFoundResult;
        }//End LineSeriesCoordinateSolveResult SolveYCoordAtXCoord_Internal(float x, int axisIndex, int line_segment_to_use)

        /// <summary>
        /// Resolves nearest line-point in the given line segment points, by using the X-screen-coordinate given.
        /// </summary>
        /// <param name="x">X coordinate in pixels.</param>
        /// <param name="points">Points of the line segment.</param>
        /// <returns>Solved nearest point.</returns>
        private LineSeriesCoordinateSolveResult SolveNearestPoint(float x, LineSeriesAxisPoint[] points)
        {
            LineSeriesCoordinateSolveResult result;
            result = new LineSeriesCoordinateSolveResult();
            result.SolveStatus = LineSeriesSolveStatus.NoPointsFound;

            //
            // Check validity of input.
            //
            if (points == null || points.Length < 1 || OwnerView == null)
            {
                return result;
            }//End if (points == null || points.Length < 1 || OwnerView == null)


            // One or two points are answered directly. The bisection below needs low and high to
            // differ so that its middle can move.
            if (points.Length == 1)
            {
                LineSeriesAxisPoint current = points[0];
                result.NearestX = current.m_axisPoint;
                result.CoordTop = current.m_axisTop;
                result.CoordBottom = current.m_axisBottom;
                result.MinIndex = current.m_sampleIndex;
                result.PointCount = current.m_dataPointCount;
                result.SolveStatus = LineSeriesSolveStatus.OK;

                return result;
            }//End if (points.Length == 1)

            if (points.Length == 2)
            {
                LineSeriesAxisPoint current0 = points[0];
                LineSeriesAxisPoint current1 = points[1];

                // On equal distances the first point wins.
                if (Math.Abs(current0.m_axisPoint - x) <= Math.Abs(current1.m_axisPoint - x))
                {
                    result.NearestX = current0.m_axisPoint;
                    result.CoordTop = current0.m_axisTop;
                    result.CoordBottom = current0.m_axisBottom;
                    result.MinIndex = current0.m_sampleIndex;
                    result.PointCount = current0.m_dataPointCount;
                }//End if (Math.Abs(current0.m_axisPoint - x) <= Math.Abs(current1.m_axisPoint - x))
                else
                {
                    result.NearestX = current1.m_axisPoint;
                    result.CoordTop = current1.m_axisTop;
                    result.CoordBottom = current1.m_axisBottom;
                    result.MinIndex = current1.m_sampleIndex;
                    result.PointCount = current1.m_dataPointCount;
                }//End if (Math.Abs(current0.m_axisPoint - x) <= Math.Abs(current1.m_axisPoint - x)) else

                result.SolveStatus = LineSeriesSolveStatus.OK;

                return result;
            }//End if (points.Length == 2)

            // The bisection keeps the point with the smallest distance seen so far. The ends low
            // and high are compared once more when the range shrinks to two points.
            float distance = Int32.MaxValue;
            float minDistance = Int32.MaxValue;
            int low = 0;
            int high = points.Length - 1;

#pragma warning disable
            for (; ; )
            {
                // Both indexes are valid array positions, so their sum cannot overflow int.
                int middle = (low + high) / 2;

                LineSeriesAxisPoint current = points[middle];

                // NaN or Inf X values break the ordering that bisection depends on. The range is
                // therefore moved past them before any comparison is made.
                if (ChartTools.IsNanOrInf(current.m_axisPoint))
                {
                    //
                    // Look for NaN or Inf X-values: find the nearest valid one and continue!
                    //
                    if (SkipInvalidPoints(x, points, ref low, ref high, m_axisX.m_bReversed))
                    {
                        continue;
                    }//End if (SkipInvalidPoints(x, points, ref low, ref high, m_axisX.m_bReversed))
                    else
                    {
                        // If no limit could be moved, the search falls back to the low end so that
                        // the final two-point comparison can still run.
                        if (middle != low)
                        {
                            middle = low;
                            current = points[middle];
                        }//End if (middle != low)
                    }//End if (SkipInvalidPoints(x, points, ref low, ref high, m_axisX.m_bReversed)) else
                }//End if (ChartTools.IsNanOrInf(current.m_axisPoint))

                // middle equals low only once high is at most low + 1. Both remaining candidates
                // are then checked against the best so far.
                if (middle == low)
                {
                    // The first time this is reached, result.NearestX is still the default value.
                    // A candidate therefore replaces it only when it is closer to x than that
                    // default.
                    if (Math.Abs(current.m_axisPoint - x) < Math.Abs(result.NearestX - x))
                    {
                        result.NearestX = current.m_axisPoint;
                        result.CoordTop = current.m_axisTop;
                        result.CoordBottom = current.m_axisBottom;
                        result.MinIndex = current.m_sampleIndex;
                        result.PointCount = current.m_dataPointCount;
                    }//End if (Math.Abs(current.m_axisPoint - x) < Math.Abs(result.NearestX - x))

                    if (Math.Abs(points[high].m_axisPoint - x) < Math.Abs(result.NearestX - x))
                    {
                        current = points[high];
                        result.NearestX = current.m_axisPoint;
                        result.CoordTop = current.m_axisTop;
                        result.CoordBottom = current.m_axisBottom;
                        result.MinIndex = current.m_sampleIndex;
                        result.PointCount = current.m_dataPointCount;
                    }//End if (Math.Abs(points[high].m_axisPoint - x) < Math.Abs(result.NearestX - x))

                    result.SolveStatus = LineSeriesSolveStatus.OK;
                    return result;
                }//End if (middle == low)

                // Points that stand for no data are not compared. Instead the limits are moved
                // past them, and the loop ends if nothing can be moved.
                if (current.m_dataPointCount > 0)
                {
                    if (current.m_axisPoint < x)
                    {
                        distance = x - current.m_axisPoint;
                        // With a reversed axis, pixel X falls as the index rises, so each half of
                        // the range is swapped.
                        if (m_axisX.m_bReversed)
                        {
                            high = middle;
                        }//End if (m_axisX.m_bReversed)
                        else
                        {
                            low = middle;
                        }//End if (m_axisX.m_bReversed) else
                    }//End if (current.m_axisPoint < x)
                    else if (x < current.m_axisPoint)
                    {
                        distance = current.m_axisPoint - x;
                        if (m_axisX.m_bReversed)
                        {
                            low = middle;
                        }//End if (m_axisX.m_bReversed)
                        else
                        {
                            high = middle;
                        }//End if (m_axisX.m_bReversed) else
                    }//End if (x < current.m_axisPoint)
                    else
                    {
                        result.NearestX = current.m_axisPoint;
                        result.CoordTop = current.m_axisTop;
                        result.CoordBottom = current.m_axisBottom;
                        result.MinIndex = current.m_sampleIndex;
                        result.PointCount = current.m_dataPointCount;
                        result.SolveStatus = LineSeriesSolveStatus.OK;

                        return result;
                    }//End if (x < current.m_axisPoint) else

                    if (distance < minDistance)
                    {
                        minDistance = distance;
                        result.NearestX = current.m_axisPoint;
                        result.CoordTop = current.m_axisTop;
                        result.CoordBottom = current.m_axisBottom;
                        result.MinIndex = current.m_sampleIndex;
                        result.PointCount = current.m_dataPointCount;
                    }//End if (distance < minDistance)
                }//End if (current.m_dataPointCount > 0)
                else
                {
                    if (!SkipInvalidPoints(x, points, ref low, ref high, m_axisX.m_bReversed))
                    {
                        break;
                    }//End if (!SkipInvalidPoints(x, points, ref low, ref high, m_axisX.m_bReversed))
                }//End if (...) else
            }//End for (;;)
#pragma warning restore

            return result;
        }//End LineSeriesCoordinateSolveResult SolveNearestPoint(float x, LineSeriesAxisPoint[] points)


        /// <summary>
        /// Moves the search range limits past points that are empty or have NaN or Inf X-values.
        /// </summary>
        /// <param name="x">X coordinate in pixels.</param>
        /// <param name="points">Points of the line segment.</param>
        /// <param name="low">Lower limit of the search range.</param>
        /// <param name="high">Upper limit of the search range.</param>
        /// <param name="reversed">True if the X axis is reversed.</param>
        /// <returns>True if either limit was moved.</returns>
        private static bool SkipInvalidPoints(float x, LineSeriesAxisPoint[] points, ref int low, ref int high, bool reversed)
        {
            int originalLow = low;

            //
            // Look for NaN or Inf X-values: find the nearest valid one.
            //
            while (low < high)
            {
                // Moving low forward skips points that are empty or non-finite. A valid point is
                // stepped over only when it is the first one examined; after that, the first valid
                // point stops the scan.
                if (points[low].m_dataPointCount == 0 || ChartTools.IsNanOrInf(points[low].m_axisPoint))
                {
                    low++;
                }//End if (points[low].m_dataPointCount == 0 || ChartTools.IsNanOrInf(points[low].m_axisPoint))
                else
                {
                    if (low != originalLow)
                    {
                        break;
                    }//End if (low != originalLow)

                    low++;
                }//End if (points[low].m_dataPointCount == 0 || ChartTools.IsNanOrInf(points[low].m_axisPoint)) else
            }//End while (low < high)


            // The new low is kept only if it is finite and still on the near side of x for the
            // axis direction. Otherwise the move is undone, so x is never cut out of the range.
            if (ChartTools.IsNanOrInf(points[low].m_axisPoint) || (points[low].m_axisPoint < x && reversed) || (x < points[low].m_axisPoint && !reversed))
            {
                low = originalLow;
            }//End if (ChartTools.IsNanOrInf(points[low].m_axisPoint) || (points[low].m_axisPoint < x && reversed) || (x < points[low].m_axisPoint && !reversed))

            // A single successful move is enough for the caller to retry the bisection, so high is
            // adjusted only when low stayed where it was.
            if (low != originalLow)
            {
                return true;
            }//End if (low != originalLow)

            int originalHigh = high;

            while (low < high)
            {
                if (points[high].m_dataPointCount == 0 || ChartTools.IsNanOrInf(points[high].m_axisPoint))
                {
                    high--;
                }//End if (points[high].m_dataPointCount == 0 || ChartTools.IsNanOrInf(points[high].m_axisPoint))
                else
                {
                    if (high != originalHigh)
                    {
                        break;
                    }//End if (high != originalHigh)

                    high--;
                }//End if (points[high].m_dataPointCount == 0 || ChartTools.IsNanOrInf(points[high].m_axisPoint)) else
            }//End while (low < high)

            // This is the same rule applied to high: the move is undone if it would leave x
            // outside the range.
            if (ChartTools.IsNanOrInf(points[high].m_axisPoint) || (x < points[high].m_axisPoint && reversed) || (points[high].m_axisPoint < x && !reversed))
            {
                high = originalHigh;
            }//End if (ChartTools.IsNanOrInf(points[high].m_axisPoint) || (x < points[high].m_axisPoint && reversed) || (points[high].m_axisPoint < x && !reversed))

            return !(low == originalLow && high == originalHigh);
        }//End bool SkipInvalidPoints(float x, LineSeriesAxisPoint[] points, ref int low, ref int high, bool reversed)

        /// <summary>
        /// Used to help performing hit test for the cursor position.
        /// </summary>
        /// <param name="mouse_in_pixels">Mouse position in pixels: cursor coords already adjusted to chart canvas.</param>
        /// <param name="hittedCursor">Data cursor being hit tested.</param>
        /// <param name="result_y_axis">Solved point in pixels.</param>
        /// <param name="resultantDistance">Distance of the solved point.</param>
        /// <returns>Solved nearest valid point.</returns>
        PointDouble2D IDataCursor<PointDouble2D>.rbrkj(PointFloat mouse_in_pixels, DataCursor.DataCursor hittedCursor, out PointFloat result_y_axis, out float resultantDistance)
        {
            // The distance is never set below MaxValue on any path here. m_iRealtimeMouseHitIndex
            // is cleared so that a failed hit leaves no index from an earlier hit.
            resultantDistance = Single.MaxValue;
            m_iRealtimeMouseHitIndex = -1;

            result_y_axis = new PointFloat(float.NaN, float.NaN);
            if (!m_bEnableCursorTracking || !m_bVisible || m_lfSegmentCount < 1)
            {
                return new PointDouble2D(double.NaN, double.NaN);
            }//End if (!m_bEnableCursorTracking || !m_bVisible || m_lfSegmentCount < 1)

            // Snapping works in device-independent units, so the pixel position is converted down
            // and truncated to whole units first.
            if (hittedCursor.m_bSnapToNearestDataPoint)
            {
                int mouse_in_pixels_x_scaled = (int)DpiHelper.PxToDip(mouse_in_pixels.X, true);
                int mouse_in_pixels_y_scaled = (int)DpiHelper.PxToDip(mouse_in_pixels.Y, false);

                return this.GetNearestDataPoint(mouse_in_pixels_x_scaled, mouse_in_pixels_y_scaled, out result_y_axis);
            }
            else
            {
                // Series drawn in several clip areas are handled by their own resolver.
                if (this.m_aClipAreas != null)
                {
                    return this.SolveIntersectingPoint(mouse_in_pixels, hittedCursor, out result_y_axis);
                }
                else
                {

                    // The mouse X is already in pixels, so no DIP conversion is requested.
                    LineSeriesCoordinateSolveResult resolveResult = SolveYCoordAtXCoord(mouse_in_pixels.X, false);
                    if (resolveResult.SolveStatus == LineSeriesSolveStatus.OK)
                    {
                        float pixel_location_x = mouse_in_pixels.X;
                        // The Y-axis lookup result is used as the index that selects the X axis.
                        int resultType = m_axisX.GetRangeIndexAt(pixel_location_x);
                        AxisRange xAxis = m_axisX.FindSegment((int)pixel_location_x, (int)mouse_in_pixels.Y, resultType, true);
                        if (xAxis != null)
                        {
                            // Memorize the point index here.
                            this.m_iRealtimeMouseHitIndex = resolveResult.MinIndex;

                            if (this.m_bLineVisible)
                            {
                                // Line series is visible: hit testing is done from the line between two consecutive points!
                                int valueAt_atCursorLoc = this.GetDownBelowMouseX(ref pixel_location_x,
                                    false, resolveResult,
                                    default(DigitalLineSeriesCoordinateSolveResult),
                                    true, xAxis.Minimum, xAxis.Maximum, xAxis);

                                // The solved line point counts as a hit only if its X lies within
                                // 2 px of the mouse and the Y value is not one of the int
                                // sentinels.
                                if (Math.Abs(pixel_location_x - mouse_in_pixels.X) <= 2f && Int32.MinValue < valueAt_atCursorLoc && valueAt_atCursorLoc < Int32.MaxValue)
                                {
                                    result_y_axis = new PointFloat(pixel_location_x, valueAt_atCursorLoc);

                                    // The pixel X is truncated to an int before conversion, so the
                                    // X value is that of the whole pixel.
                                    m_axisX.CoordToValuePx((int)pixel_location_x, out double result_x_axis, false);
                                    this.m_axisY.CoordToValue(valueAt_atCursorLoc, out var result_y_axis_val);
                                    // Create result.
                                    PointDouble2D result_of_2dimensions = new PointDouble2D(result_x_axis, result_y_axis_val);
                                    this.m_lfLastCursorY_InAxisDataCoordinates = result_of_2dimensions.Y;
                                    return result_of_2dimensions;
                                }//End if (Math.Abs(pixel_location_x - mouse_in_pixels.X) <= 2f && Int32.MinValue < valueAt_atCursorLoc && valueAt_atCursorLoc < Int32.MaxValue)
                            }//End if (this.m_bLineVisible)
                            else
                            {
                                // A point can cover a vertical range of pixels, from top to
                                // bottom. The end nearer the mouse's Y is used.
                                PointFloat cursorHitPoint = new PointFloat(resolveResult.NearestX, Math.Abs(mouse_in_pixels.Y - resolveResult.CoordTop) < Math.Abs(mouse_in_pixels.Y - resolveResult.CoordBottom) ? resolveResult.CoordTop : resolveResult.CoordBottom);

                                //
                                // Line series is not visible: hit testing is done from the closest single data-point.
                                //
                                result_y_axis = new PointFloat(resolveResult.NearestX, cursorHitPoint.Y);

                                m_axisX.CoordToValuePx((int)resolveResult.NearestX, out double result_x_axis, false);
                                this.m_axisY.CoordToValue(cursorHitPoint.Y, out var result_y_axis_val);
                                // Create result.
                                PointDouble2D result_of_2dimensions = new PointDouble2D(result_x_axis, result_y_axis_val);
                                this.m_lfLastCursorY_InAxisDataCoordinates = result_of_2dimensions.Y;
                                return result_of_2dimensions;
                            }//End if (this.m_bLineVisible) else
                        }//End if (xAxis != null)
                    }//End if (resolveResult.SolveStatus == LineSeriesSolveStatus.OK)
                }
            }//End if (hittedCursor.m_bSnapToNearestDataPoint) else

            // NaN in both coordinates signals that there was no hit.
            return new PointDouble2D(double.NaN, double.NaN);
        }//End PointDouble2D IDataCursor<PointDouble2D>.rbrkj(PointFloat mouse_in_pixels, DataCursor.DataCursor hittedCursor, out PointFloat result_y_axis, out float resultantDistance)
        #endregion
    }//End class ProgressiveSingleLineSeriesBase
}//End ElvaRo.WPF.Charting.SeriesXY

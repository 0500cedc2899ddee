/*
 * Draws tracking-cursor marks and high-low or area series fills for an XY chart view, and tests
 * whether a pixel lies within the control. _GetCoordinateYFromSignal takes a solve result already
 * computed for one series and, when snapping is on, moves it onto a single real sample or point.
 * It then either fills a horizontal hair-cross rectangle or appends a point to listTrackPoints.
 * Its ref parameters bSnapped, snappedToXValue and minDistanceToTrackXValue carry the best snap
 * found so far from one series call to the next. The two high-low entry points choose the series
 * bound to an X axis and pass that list to drawing helpers, while _RendHighLowSeries paints one
 * series' fill, limit bands and highlight across the graph rectangle.
 */
namespace ElvaRo.WPF.ChartingMVVM
{
    using System;
    using System.Collections.Generic;
    using ElvaRo.WPF.ChartingMVVM.Axes;
    using ElvaRo.WPF.ChartingMVVM.SeriesXY;
    using System.Windows.Controls;
    using ElvaRo.RenderingEngine;
    using ElvaRo.RenderingDefinitions;
    using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;

    public sealed partial class LanneRen : ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// The caller passes both r and r_digital, and only r_digital is read for a
        /// DigitalLineSeries. xSnapped works as input and output: snapping overwrites it with the
        /// solved NearestX, and it is also passed by reference to GetPointCoordY. Calling this once
        /// per series lets the shared snap state settle on the series whose snapped X value is
        /// closest to xMouse.
        /// </summary>
        private void _GetCoordinateYFromSignal(AxisX xAxis, double axisXMin, double axisXMax, LineSeriesCursor oTrackingCursor, List<PointInt> listTrackPoints, ref bool bSnapped, ref double snappedToXValue, double xMouse, ref double minDistanceToTrackXValue, SeriesBaseXY series, ColorRD colorBase, ref float xSnapped, ref LineSeriesCoordinateSolveResult r, ref DigitalLineSeriesCoordinateSolveResult r_digital, bool bDrawLinesImmediate = true)
        {
            // Worked out once because for the whole method the digital case takes its index,
            // coordinates and point count from r_digital instead of r.
            bool bSeriesTypeIsDigital = series is DigitalLineSeries;

            // If tracking a digital line series, use a different solve result
            if (bSeriesTypeIsDigital)
            {
                // Nothing is drawn or recorded unless the solve that applies to this series type
                // succeeded.
                if (r_digital.SolveStatus != TrackingSeriesSolveStatus.Succeeded)
                    return;
            }
            else
            {
                if (r.SolveStatus != TrackingSeriesSolveStatus.Succeeded)
                    return;
            }

            // Snap to points
            if (oTrackingCursor.m_bSnapToPoints)
            {
                if (series is PointLineSeries)
                {
                    PointLineSeries pointLineSeries = (series as PointLineSeries);

                    // nMinIndex keeps the solver's index so the coordinates below are replaced
                    // only when the forward scan moves to a different point.
                    int nMinIndex = r.MinIndex;
                    int nFinalMinIndex = nMinIndex;
                    // -1 means the solver found no point, so there is nothing to snap to.
                    if (nMinIndex == -1) return;
                    double dist = pointLineSeries.m_pointsType == PointsType.XY ? Math.Abs(pointLineSeries.m_points[nMinIndex].X - oTrackingCursor.m_dXValue) : Math.Abs(pointLineSeries.m_pointsWithErrors[nMinIndex].X - oTrackingCursor.m_dXValue);
                    // An exact hit (distance 0) skips the scan.
                    if (0 < dist)
                    {
                        // Walks forward from the solver's index while the X distance to the cursor
                        // keeps shrinking, and stops at the first point that is not strictly
                        // closer or at an exact hit. Example: cursor X 5 and point X values 3, 4,
                        // 6 starting at MinIndex 0 give distances 2, 1, 1, so the scan ends on
                        // index 1.
                        for (int i = r.MinIndex + 1; i < pointLineSeries.m_nPointCount; i++)
                        {
                            double dist2 = pointLineSeries.m_pointsType == PointsType.XY ? Math.Abs(pointLineSeries.m_points[i].X - oTrackingCursor.m_dXValue) : Math.Abs(pointLineSeries.m_pointsWithErrors[i].X - oTrackingCursor.m_dXValue);
                            if (dist2 < dist)
                            {
                                dist = dist2;
                                nFinalMinIndex = i;
                                if (dist2 == 0) break;
                            }
                            else
                            {
                                break;
                            }
                        }
                    }
                    float startY;
                    float stopY;

                    startY = r.CoordTop;
                    stopY = r.CoordBottom;

                    r.MinIndex = nFinalMinIndex;
                    // m_pointsType selects the storage: m_points for plain XY points,
                    // m_pointsWithErrors otherwise. Both supply X and Y.
                    if (pointLineSeries.m_pointsType == PointsType.XY)
                    {
                        startY = stopY = pointLineSeries.m_axisY.GetCoordinateOfValue(pointLineSeries.m_points[nFinalMinIndex].Y);
                        // NearestX is reset to the pixel of the chosen point even when the index
                        // did not change.
                        r.NearestX = (int)pointLineSeries.m_axisX.GetCoordinateOfValue(pointLineSeries.m_points[nFinalMinIndex].X, false, null);
                    }
                    else
                    {
                        startY = stopY = pointLineSeries.m_axisY.GetCoordinateOfValue(pointLineSeries.m_pointsWithErrors[nFinalMinIndex].Y);
                        r.NearestX = (int)pointLineSeries.m_axisX.GetCoordinateOfValue(pointLineSeries.m_pointsWithErrors[nFinalMinIndex].X, false, null);
                    }

                    // Only when the scan moved are top and bottom collapsed to the chosen point's
                    // Y pixel and PointCount set to 1. Otherwise the solver's range and count
                    // stay.
                    if (nMinIndex != r.MinIndex)
                    {
                        r.CoordTop = startY;
                        r.CoordBottom = stopY;
                        r.PointCount = 1;
                    }

                    double dCurrentXValue = pointLineSeries.m_pointsType == PointsType.XY ? pointLineSeries.m_points[r.MinIndex].X : pointLineSeries.m_pointsWithErrors[r.MinIndex].X;
                    // The first series to snap, or any later one strictly closer to xMouse in X
                    // value, takes over the shared snap state. A tie keeps the earlier series.
                    double dDist = Math.Abs(xMouse - dCurrentXValue);
                    if (!bSnapped || dDist < minDistanceToTrackXValue)
                    {
                        bSnapped = true;
                        snappedToXValue = dCurrentXValue;
                        minDistanceToTrackXValue = dDist;
                    }
                }
                else if (series is SampleDataSeries)
                {
                    SampleDataSeries sampleDataSeries = (series as SampleDataSeries);
                    // Rounds to the nearest sample: (X minus first timestamp) times frequency,
                    // plus 0.5, truncated. Example: first timestamp 2.0, frequency 10 and cursor X
                    // 2.36 give 3.6 + 0.5 = 4.1, so index 4.
                    int nMinIndex = (int)((oTrackingCursor.m_dXValue - sampleDataSeries.m_dFirstSampleTimeStamp) * sampleDataSeries.m_dSamplingFrequency + 0.5);
                    // The result is rewritten only when the rounded index differs from the
                    // solver's and lies from 0 to m_nPointCount - 1. This branch leaves the shared
                    // snap state untouched.
                    if (r.MinIndex != nMinIndex)
                        if (0 <= nMinIndex)
                            if (nMinIndex < sampleDataSeries.m_nPointCount)
                            {
                                // The sample's time (index / frequency + first timestamp) is
                                // converted through the X axis over the visible range, then
                                // rounded to a whole pixel.
                                r.NearestX = (float)Math.Round(xAxis.GetCoordinateOfValue(nMinIndex / sampleDataSeries.m_dSamplingFrequency + sampleDataSeries.m_dFirstSampleTimeStamp, axisXMin, axisXMax));
                                r.MinIndex = nMinIndex;
                                // m_enumSampleFormat decides whether the value comes from the
                                // double or the single array.
                                if (sampleDataSeries.m_enumSampleFormat == SampleFormat.DoubleFloat)
                                    r.CoordTop = r.CoordBottom = sampleDataSeries.m_axisY.ValueToCoord(sampleDataSeries.m_aSamplesDouble[nMinIndex], false);
                                else
                                    r.CoordTop = r.CoordBottom = sampleDataSeries.m_axisY.ValueToCoord(sampleDataSeries.m_aSamplesSingle[nMinIndex], false);
                                r.PointCount = 1;
                            }
                }
                else if (bSeriesTypeIsDigital)
                {
                    DigitalLineSeries dls = (series as DigitalLineSeries);
                    // Truncates instead of rounding, giving the sample at or before the cursor;
                    // the choice between it and the next sample is made in pixels below. Example:
                    // first timestamp 0, frequency 10 and cursor X 0.37 give index 3, so samples 3
                    // and 4 are compared.
                    long nMinIndex = (long)((oTrackingCursor.m_dXValue - dls.m_dFirstSampleTimeStamp) * dls.m_dSamplingFrequency);
                    if (0 <= nMinIndex && nMinIndex < dls.m_lPointCount)
                    {
                        float pixelLowerSample = (float)Math.Round(xAxis.GetCoordinateOfValue(nMinIndex / dls.m_dSamplingFrequency + dls.m_dFirstSampleTimeStamp, axisXMin, axisXMax));
                        float pixelUpperSample = (float)Math.Round(xAxis.GetCoordinateOfValue((nMinIndex + 1) / dls.m_dSamplingFrequency + dls.m_dFirstSampleTimeStamp, axisXMin, axisXMax));

                        // Keeps the lower sample when its pixel is strictly nearer the solver's
                        // NearestX, or when no next sample exists. Otherwise a tie or a nearer
                        // upper pixel selects index + 1.
                        if (Math.Abs(pixelLowerSample - r_digital.NearestX) < Math.Abs(pixelUpperSample - r_digital.NearestX) || nMinIndex + 1 >= dls.m_lPointCount)
                        {
                            r_digital.MinIndex = nMinIndex;
                        }
                        else
                        {
                            r_digital.MinIndex = nMinIndex + 1;
                        }

                        // The chosen sample's X value is what the shared snap comparison uses.
                        double currentXValue = r_digital.MinIndex / dls.m_dSamplingFrequency + dls.m_dFirstSampleTimeStamp;

                        double yValue = dls.GetValueAtIndex(r_digital.MinIndex).m_Y;
                        // m_dOffset is added to the raw value before it is converted to a Y pixel,
                        // and top and bottom collapse to that one pixel.
                        r_digital.CoordTop = r_digital.CoordBottom = dls.m_axisY.ValueToCoord(yValue + dls.m_dOffset, false);
                        r_digital.PointCount = 1;


                        double dDist = Math.Abs(xMouse - currentXValue);
                        if (!bSnapped || dDist < minDistanceToTrackXValue)
                        {
                            bSnapped = true;
                            snappedToXValue = currentXValue;
                            minDistanceToTrackXValue = dDist;
                        }
                    }
                }
                else if (series is SampleDataBlockSeries)
                {
                    SampleDataBlockSeries sampleDataSeries = (series as SampleDataBlockSeries);
                    // Same truncation as the digital branch, and ties in pixel distance again go
                    // to the upper neighbour.
                    int nMinIndex = (int)((oTrackingCursor.m_dXValue - sampleDataSeries.m_dFirstSampleTimeStamp) * sampleDataSeries.m_dSamplingFrequency);
                    if (0 <= nMinIndex)
                        if (nMinIndex < sampleDataSeries.m_nPointCount)
                        {
                            float pixelLowerSample = (float)Math.Round(xAxis.GetCoordinateOfValue(nMinIndex / sampleDataSeries.m_dSamplingFrequency + sampleDataSeries.m_dFirstSampleTimeStamp, axisXMin, axisXMax));
                            float pixelUpperSample = (float)Math.Round(xAxis.GetCoordinateOfValue((nMinIndex + 1) / sampleDataSeries.m_dSamplingFrequency + sampleDataSeries.m_dFirstSampleTimeStamp, axisXMin, axisXMax));
                            if (Math.Abs(pixelLowerSample - r.NearestX) < Math.Abs(pixelUpperSample - r.NearestX))
                            {
                                r.MinIndex = nMinIndex;
                            }
                            else
                            {
                                r.MinIndex = nMinIndex + 1;
                            }
                            double currentXValue = r.MinIndex / sampleDataSeries.m_dSamplingFrequency + sampleDataSeries.m_dFirstSampleTimeStamp;

                            double yValue;
                            // The Y value comes back through the out parameter.
                            sampleDataSeries._GetYValueAtIndex(r.MinIndex, out yValue);
                            r.CoordTop = r.CoordBottom = sampleDataSeries.m_axisY.ValueToCoord(yValue + sampleDataSeries.m_dOffset, false);
                            r.PointCount = 1;

                            double dDist = Math.Abs(xMouse - currentXValue);
                            if (!bSnapped || dDist < minDistanceToTrackXValue)
                            {
                                bSnapped = true;
                                snappedToXValue = currentXValue;
                                minDistanceToTrackXValue = dDist;
                            }
                        }
                }
                else if (series is LiteLineSeries)
                {
                    LiteLineSeries liteLineSeries = (series as LiteLineSeries);

                    int nMinIndex;
                    // Stays NaN until a point is fetched.
                    PointDouble2D point = new PointDouble2D(double.NaN, double.NaN);

                    int iSegArrayI;
                    int iSegArrayBase;

                    // After a successful solve the point is read directly at r.MinIndex. The other
                    // path looks up the index from the cursor X, along with the segment array
                    // position that _GetPointAtIndex needs.
                    if (r.SolveStatus == TrackingSeriesSolveStatus.Succeeded)
                    {
                        iSegArrayI = 0;
                        iSegArrayBase = 0;

                        nMinIndex = r.MinIndex;
                        point = liteLineSeries.GetPointAtIndex(nMinIndex);
                    }
                    else
                    {
                        int nSegIndex;
                        nMinIndex = liteLineSeries._GetIndexAssociatedOfX(oTrackingCursor.m_dXValue, out iSegArrayI, out nSegIndex);
                        iSegArrayBase = liteLineSeries.m_iSegArrayBase[iSegArrayI];
                    }

                    // An index outside 0 to m_nPointCount - 1 leaves r unchanged and does not
                    // snap.
                    if (0 <= nMinIndex)
                        if (nMinIndex < liteLineSeries.m_nPointCount)
                        {
                            if (r.SolveStatus != TrackingSeriesSolveStatus.Succeeded)
                            {
                                liteLineSeries._GetPointAtIndex(nMinIndex, ref iSegArrayI, ref iSegArrayBase, out point);
                            }

                            // The offset is applied before conversion, as in the other sampled
                            // branches.
                            r.CoordTop = r.CoordBottom = liteLineSeries.m_axisY.ValueToCoord(point.m_Y + liteLineSeries.m_dOffset, false);
                            r.PointCount = 1;

                            double currentXValue = point.m_X;

                            double dDist = Math.Abs(xMouse - currentXValue);
                            if (!bSnapped || dDist < minDistanceToTrackXValue)
                            {
                                bSnapped = true;
                                snappedToXValue = currentXValue;
                                minDistanceToTrackXValue = dDist;
                            }
                        }
                }

                // Marks a result reduced to a single point. GetPointCoordY and the hair-cross
                // placement then use that point's Y pixel instead of the middle of the top-bottom
                // range.
                bool bShareVertLine_LineSeriesPoints = false;
                // When snapping, xSnapped takes the solved NearestX from the struct that matches
                // the series type.
                if (oTrackingCursor.m_bSnapToPoints)
                {
                    if (bSeriesTypeIsDigital)
                    {
                        xSnapped = r_digital.NearestX;
                    }
                    else
                    {
                        xSnapped = r.NearestX;
                    }
                }
                else if (bSeriesTypeIsDigital)
                {
                    if (r_digital.PointCount == 1)
                        bShareVertLine_LineSeriesPoints = true;
                }
                else if (r.PointCount == 1)
                    bShareVertLine_LineSeriesPoints = true;

                // Read after the snapping above, so these reflect any collapse to a single point.
                float coordT;
                float coordB;
                if (bSeriesTypeIsDigital)
                {
                    coordT = r_digital.CoordTop;
                    coordB = r_digital.CoordBottom;
                }
                else
                {
                    coordT = r.CoordTop;
                    coordB = r.CoordBottom;
                }
                // GetPointCoordY also receives xSnapped by reference and may change it.
                int yCoord = series.GetPointCoordY(ref xSnapped, bSeriesTypeIsDigital, r, r_digital, bShareVertLine_LineSeriesPoints, axisXMin, axisXMax, null);

                // HairCrossTracking fills a horizontal bar across the plot width. PointTracking
                // adds a point to listTrackPoints. Any other style does nothing here.
                if (oTrackingCursor.m_enumStyle == CursorStyle.HairCrossTracking)
                {
                    float heightOfHairCross = 1;
                    // By default the bar is 1 pixel tall and sits midway between the top and
                    // bottom pixels.
                    float yTopOfHairCross = (coordT + coordB) / 2;

                    if (bShareVertLine_LineSeriesPoints)
                        yTopOfHairCross = yCoord;

                    // Range indication makes the bar span from the top pixel to the bottom pixel,
                    // with a minimum height of 1. Example: coordT 100 and coordB 100.4 give 0.4,
                    // which is raised to 1.
                    if (oTrackingCursor.m_bIndicateTrackYRange)
                    {
                        heightOfHairCross = coordB - coordT;
                        if (bShareVertLine_LineSeriesPoints)
                            yTopOfHairCross = yCoord;
                        else
                            yTopOfHairCross = coordT;
                        if (heightOfHairCross < 1)
                            heightOfHairCross = 1;
                    }
                    else
                    {
                        if (oTrackingCursor.m_bThinHairCross)
                            heightOfHairCross = 1;
                        else
                        {
                            // A thick bar uses the cursor line width and is centred on the Y
                            // pixel. Example: width 3 at yCoord 50 gives a top of 48.5.
                            heightOfHairCross = (float)oTrackingCursor.m_lineStyle.m_dWidth;
                            if (bShareVertLine_LineSeriesPoints)
                                yTopOfHairCross = yCoord - heightOfHairCross / 2;
                            else
                                yTopOfHairCross = coordT - heightOfHairCross / 2;
                        }
                    }
                    // The bar starts at the left margin and is mturc minus both margins wide.
                    RectangleRD rr = new RectangleRD((float)m_viewXY.m_iMarginLeft, yTopOfHairCross, (float)(mturc - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight), heightOfHairCross);

                    ColorRD tempColor;
                    // Colour mixing blends the cursor colour with colorBase.
                    if (oTrackingCursor.m_bHairCrossColorMixing)
                        tempColor = oTrackingCursor.m_lineStyle.m_color.MixColor(colorBase, 40);
                    else
                        tempColor = oTrackingCursor.m_lineStyle.m_color;

                    // bDrawLinesImmediate chooses whether m_rd or mtuzw receives the fill. Either
                    // way the method ends here.
                    if (bDrawLinesImmediate)
                    {
                        m_rd.RendFillRectangle(rr, tempColor);
                        return;
                    }
                    else
                    {
                        mtuzw.RendFillRectangle(rr, tempColor);
                        return;
                    }
                }
                else if (oTrackingCursor.m_enumStyle == CursorStyle.PointTracking)
                {
                    listTrackPoints.Add(new PointInt((int)xSnapped, yCoord));
                    return;
                }
            }
            else
            {
                // Without snapping, the Y pixel comes straight from the unsnapped result, always
                // treated as a single shared point. int.MinValue means no coordinate, and nothing
                // is drawn.
                int yCoord = series.GetPointCoordY(ref xSnapped, bSeriesTypeIsDigital, r, r_digital, true, axisXMin, axisXMax, null);
                if (yCoord == int.MinValue) return;
                if (oTrackingCursor.m_enumStyle == CursorStyle.HairCrossTracking)
                {
                    float heightOfHairCross = 1;
                    // Same sizing rules as the snapping branch, except the default bar top is
                    // yCoord itself.
                    float yTopOfHairCross = yCoord;
                    if (oTrackingCursor.m_bIndicateTrackYRange)
                    {
                        float coordT = bSeriesTypeIsDigital ? r_digital.CoordTop : r.CoordTop;
                        float coordB = bSeriesTypeIsDigital ? r_digital.CoordBottom : r.CoordBottom;
                        heightOfHairCross = coordB - coordT;
                        yTopOfHairCross = coordT;
                        if (heightOfHairCross < 1)
                            heightOfHairCross = 1;
                    }
                    else
                    {
                        if (oTrackingCursor.m_bThinHairCross)
                            heightOfHairCross = 1;
                        else
                        {
                            // Centres the thick bar on yCoord by moving its top up by half the
                            // line width.
                            heightOfHairCross = (float)oTrackingCursor.m_lineStyle.m_dWidth;
                            yTopOfHairCross = yCoord - heightOfHairCross / 2;
                        }
                    }
                    RectangleRD rr = new RectangleRD((float)m_viewXY.m_iMarginLeft, yTopOfHairCross, (float)(mturc - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight), heightOfHairCross);

                    ColorRD tempColor;
                    if (oTrackingCursor.m_bHairCrossColorMixing)
                        tempColor = oTrackingCursor.m_lineStyle.m_color.MixColor(colorBase, 40);
                    else
                        tempColor = oTrackingCursor.m_lineStyle.m_color;

                    if (bDrawLinesImmediate)
                    {
                        m_rd.RendFillRectangle(rr, tempColor);
                        return;
                    }
                    else
                    {
                        mtuzw.RendFillRectangle(rr, tempColor);
                        return;
                    }
                }
                else if (oTrackingCursor.m_enumStyle == CursorStyle.PointTracking)
                {
                    // The point is queued with xSnapped truncated to an integer.
                    listTrackPoints.Add(new PointInt((int)xSnapped, yCoord));
                }
            }
        }

        /// <summary>
        /// Gathers the visible HighLowSeries and then the visible AreaSeries bound to xAxis into
        /// one list, in that order. The list-taking overload receives its arguments in a different
        /// order. Nothing is drawn when m_rd is null, when axisOrientation1small0big is neither 0
        /// nor 1, or when no series match.
        /// </summary>
        private void _DrawHighLowRectangles(AxisX xAxis, double axisXMin, double axisXMax, int axisOrientation1small0big, double axisMaxScale, int tickAndSpotStyle)
        {
            if (m_rd == null) return;
            if (axisOrientation1small0big < 0 || 1 < axisOrientation1small0big) return;

            IList<HighLowSeriesBase> highLowSeriesOfXAxis = new List<HighLowSeriesBase>();

            int nCount, i;
            {
                nCount = m_viewXY.m_listHighLowSeries.Count;
                for (i = 0; i < nCount; i++)
                {
                    HighLowSeries highLowSeries = m_viewXY.m_listHighLowSeries[i];

                    if (highLowSeries.m_axisX == xAxis)
                        if (highLowSeries.m_bVisible)
                            highLowSeriesOfXAxis.Add(highLowSeries);
                }
            }
            {
                nCount = m_viewXY.m_listAreaSeries.Count;
                for (i = 0; i < nCount; i++)
                {
                    AreaSeries areaSeries = m_viewXY.m_listAreaSeries[i];

                    if (areaSeries.m_axisX == xAxis)
                        if (areaSeries.m_bVisible)
                            highLowSeriesOfXAxis.Add(areaSeries);
                }
            }

            if (0 < highLowSeriesOfXAxis.Count)
            {
                _DrawHighLowRectangles(highLowSeriesOfXAxis, tickAndSpotStyle, axisMaxScale, axisOrientation1small0big, axisXMin, axisXMax);
            }
        }

        /// <summary>
        /// Uses the same guards as _DrawHighLowRectangles. The list here comes from
        /// m_viewXY.GetHighLowSeriesOfAxisX and goes to _DrawHighLowSeriesList with false.
        /// </summary>
        private void _DrawHighLowRectanglesOfAxis(AxisX xAxis, double axisXMin, double axisXMax, int axisOrientation1small0big, double axisMaxScale, int tickAndSpotStyle)
        {
            if (m_rd == null) return;
            if (axisOrientation1small0big < 0 || 1 < axisOrientation1small0big) return;

            IList<HighLowSeriesBase> highLowSeriesOfXAxis = m_viewXY.GetHighLowSeriesOfAxisX(xAxis);

            if (0 < highLowSeriesOfXAxis.Count)
            {
                _DrawHighLowSeriesList(highLowSeriesOfXAxis, axisOrientation1small0big, xAxis, axisXMin, axisXMax, false, tickAndSpotStyle);
            }
        }

        /// <summary>
        /// Paints a single series over the full graph rectangle, using pixel coordinates already
        /// stored on the series for its two limits.
        /// </summary>
        private void _RendHighLowSeries(HighLowSeriesBase highLowSeries, bool bXAxisReversed)
        {
            float coordT = highLowSeries.m_coordinateTopAndBottomT1B2;
            float coordB = highLowSeries.m_coordinateTopAndBottomT1B2B;

            int startX;
            int stopX;
            int startY;
            int stopY;
            {
                // The graph rectangle's edges are truncated to whole pixels and bound every fill
                // below.
                startX = (int)m_viewXY.m_rectGraph.Left;
                startY = (int)m_viewXY.m_rectGraph.Top;
                stopX = (int)m_viewXY.m_rectGraph.Right;
                stopY = (int)m_viewXY.m_rectGraph.Bottom;
            }

            ColorRD colorHighlight = highLowSeries.m_colorSeries;
            bool hilghlight = highLowSeries.IsHighlighted();
            // In Blink mode each call increments mtuqz and uses mtuqi as the overlay colour. Other
            // highlight modes use the series colour.
            if (hilghlight)
            {
                if (highLowSeries.m_mouseHighlight == Highlight.Blink)
                {
                    mtuqz++;
                    colorHighlight = mtuqi;
                }
                else
                {
                    colorHighlight = highLowSeries.m_colorSeries;
                }
            }

            // The highlight result is stored back on the series.
            highLowSeries.m_bHighlighted = hilghlight;
            // fTop is the smaller coordinate, and fBottom is really the band height. Example:
            // coordT 120 and coordB 80 give top 80 and height 40.
            float fTop = coordT < coordB ? coordT : coordB;
            float fBottom = Math.Abs(coordT - coordB);

            if (highLowSeries.m_bUseLimits)
            {

                RectangleRD rectangle = new RectangleRD((float)startX, fTop, (float)(stopX - startX), fBottom);
                // The reverse fill is used when exactly one of the Y axis and the X axis is
                // reversed, because XOR makes two reversals cancel out.
                if (highLowSeries.m_axisY.m_bReversed ^ bXAxisReversed)
                {
                    _DrawObjectBackground(rectangle, highLowSeries.m_fillReverse, false, m_viewXY.m_rectGraphClip);
                }
                else
                {
                    _DrawObjectBackground(rectangle, highLowSeries.m_fill, false, m_viewXY.m_rectGraphClip);
                }


                if (hilghlight)
                {
                    // A temporary solid Fill is created for the overlay and disposed right after
                    // use. This first overlay passes an empty clip rectangle.
                    Fill hilighter = new Fill((IChartNode)null);
                    hilighter.m_solidColor = colorHighlight;
                    hilighter.m_enumStyle = RectFillStyle.ColorOnly;
                    hilighter.m_enumGradientFillType = GradientFill.Solid;

                    _DrawObjectBackground(m_viewXY.m_rectGraph, hilighter, false, RectangleRD.Empty);
                    hilighter.Dispose();
                }

                // With a reversed Y axis, the background runs from coordB to the bottom (+1 to
                // cover the last row) and the foreground from the top to coordT. With a normal
                // axis, the background runs from the top to coordB and the foreground from coordT
                // to the bottom.
                if (highLowSeries.m_axisY.m_bReversed)
                {
                    m_rd.RendFillRectangle(new RectangleRD(startX, coordB, stopX - startX, stopY - coordB + 1), highLowSeries.m_background);
                    m_rd.RendFillRectangle(new RectangleRD(startX, startY, stopX - startX, coordT - startY + 0.5f), highLowSeries.m_foreground);

                }
                else
                {
                    m_rd.RendFillRectangle(new RectangleRD(startX, startY, stopX - startX, coordB - startY), highLowSeries.m_background);
                    m_rd.RendFillRectangle(new RectangleRD(startX, coordT, stopX - startX, stopY - coordT + 1), highLowSeries.m_foreground);
                }
            }
            else
            {
                // Without limits, the fill covers the whole graph rectangle.
                RectangleRD rectangle = new RectangleRD(startX, startY, stopX - startX, stopY - startY);
                if (highLowSeries.m_axisY.m_bReversed ^ bXAxisReversed)
                {
                    _DrawObjectBackground(rectangle, highLowSeries.m_fillReverse, false, m_viewXY.m_rectGraphClip);
                }
                else
                {
                    _DrawObjectBackground(rectangle, highLowSeries.m_fill, false, m_viewXY.m_rectGraphClip);
                }
            }

            // The highlight overlay is clipped to m_rectGraphClip here.
            if (hilghlight)
            {
                Fill hilighter = new Fill((IChartNode)null);
                hilighter.m_solidColor = colorHighlight;
                hilighter.m_enumStyle = RectFillStyle.ColorOnly;
                hilighter.m_enumGradientFillType = GradientFill.Solid;

                _DrawObjectBackground(m_viewXY.m_rectGraph, hilighter, false, m_viewXY.m_rectGraphClip);
                hilighter.Dispose();
            }
        }

        /// <summary>
        /// Returns true only when x lies from 0 to mturc and y from 0 to mturb, both ends included.
        /// Any negative coordinate gives false.
        /// </summary>
        public bool IsPositionOver(int x, int y)
        {
            if (!(0 <= x && x <= mturc && 0 <= y && y <= mturb))
                return false;
            else
                return true;
        }
    }
}

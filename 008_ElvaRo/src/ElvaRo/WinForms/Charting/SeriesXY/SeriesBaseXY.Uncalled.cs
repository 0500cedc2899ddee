// SeriesBaseXY: members that nothing in any part calls, on names declared nowhere, moved verbatim from SeriesBaseXY.cs
// (nothing in any part calls them by these names or by a scrambled name in their declaration-order slot; they read names declared nowhere). Kept out of the build; the README lists this file.
// UpdateXAxisIndex/UpdateYAxisIndex: first-commit bodies (they call ViewXY.FindXAxis/FindYAxis, declared nowhere); SeriesBaseXY.cs runs 016 SeriesBaseXY.UpdateAxisIndex in their place.
using MessageSeverity = ElvaRo.WPF.BindableCharting.MessageSeverity;
namespace ElvaRo.WinForms.Charting.SeriesXY
{
abstract public partial class SeriesBaseXY : HighlightingItemBase, ILegendBoxObjectContainer, IVisible, ILegendBoxItem
{
        /// <summary>
        /// Calculates the y pixel coordinate of the series at the x pixel coordinate, using the nearest data points
        /// or the line between them. The x coordinate may be moved onto the nearest data point.
        /// </summary>
        virtual internal int SolveNearestPointYValueY(ref float x, bool opposite, LineSeriesCoordinateSolveResult lineSeriesSolve, DigitalLineSeriesCoordinateSolveResult digitalSolve, bool polyLineSeries, double currentOffsetX, double currentOffsetY, Lcal scaleBreakInfo = null)
        {
            // The result is a y pixel coordinate, and x may be moved onto the nearest data point.
            // opposite selects the digital line path and its solve result and long indexes;
            // otherwise the line series solve result is used.
            int value;

            // When no scale break part is given, the part under the pixel x is used. Its xMin and
            // xMax then replace both offsets, so the passed offsets are kept only when no part is
            // found.
            if (scaleBreakInfo == null)
            {
                int i = xAxis.GetScaleBreakIndexOfPixelCoordinate(x);
                scaleBreakInfo = xAxis.GetScaleBreakPartInfo((int)x, 0, i, true);
            }

            if (scaleBreakInfo != null)
            {
                currentOffsetX = scaleBreakInfo.oqoio;
                currentOffsetY = scaleBreakInfo.oqoip;
            }

            // The point count must match the indexing used below: long for the digital path, int
            // otherwise.
            long xAxisDataPointAmount = opposite ? GetPointCountLongComplementary() : GetPointCount();
            BlockSeriesBase blockSeries = this as BlockSeriesBase;

            // The data X value at the pixel is used only by the digital path to choose between
            // neighbouring points.
            xAxis.GetDataCoordinateY((int)x, out double xAxisDataPointXValue, false);

            value = 0;
            float lineSeriesNearestX;
            float lineSeriesTop;
            float lineSeriesBottom;

            if (opposite)
            {
                lineSeriesNearestX = digitalSolve.NearestX;
                lineSeriesTop = digitalSolve.CoordTop;
                lineSeriesBottom = digitalSolve.CoordBottom;
            }
            else
            {
                lineSeriesNearestX = lineSeriesSolve.NearestX;
                lineSeriesTop = lineSeriesSolve.CoordTop;
                lineSeriesBottom = lineSeriesSolve.CoordBottom;
            }

            // Other series types take the midpoint of the solved top and bottom coordinates, with
            // no interpolation.
            if (polyLineSeries)
            {
                int MAXIMUM_POINT_COMPARISION_DISTANCE = 1;

                // Within one pixel of the nearest solved point, x snaps onto that point and its y
                // is used directly.
                if (MathRoutines.RoundToInt(x) - MAXIMUM_POINT_COMPARISION_DISTANCE <= lineSeriesNearestX && MathRoutines.RoundToInt(x) + MAXIMUM_POINT_COMPARISION_DISTANCE >= lineSeriesNearestX)
                {
                    x = lineSeriesNearestX;

                    if (opposite)
                    {
                        PointDouble2D geta = GetPoint(digitalSolve.MinIndex);
                        // In the opposite branches blockSeries is dereferenced without a null
                        // check, unlike the non-opposite branches.
                        value = (int)yAxis.ValueToCoordPx(geta.Y + blockSeries.m_dOffset);
                    }
                    else
                    {
                        value = MathRoutines.RoundToInt(((lineSeriesTop + lineSeriesBottom) / 2f));
                    }
                }
                else if (lineSeriesNearestX < x && xAxis.m_bReversed || x < lineSeriesNearestX && !xAxis.m_bReversed)
                {
                    long leftSegmentIndex = opposite ? digitalSolve.MinIndex - 1 : lineSeriesSolve.MinIndex - 1;
                    // No earlier segment exists, so x snaps to the first solved point.
                    if (leftSegmentIndex < 0)
                    {
                        x = lineSeriesNearestX;
                        var temp5 = opposite ? GetPoint(digitalSolve.MinIndex) : GetPoint(lineSeriesSolve.MinIndex);
                        if (blockSeries != null)
                        {
                            temp5.m_Y += blockSeries.m_dOffset;
                        }
                        value = (int)yAxis.ValueToCoordPx(temp5.m_Y);
                    }
                    else if (leftSegmentIndex < xAxisDataPointAmount - 1)
                    {
                        var p1 = GetPoint(leftSegmentIndex);
                        var p2 = GetPoint(leftSegmentIndex + 1);
                        if (opposite)
                        {
                            // Digital data is drawn as steps, so the y of whichever endpoint has
                            // the closer X value is taken without interpolation.
                            if (Math.Abs(p1.m_X - xAxisDataPointXValue) <= Math.Abs(p2.m_X - xAxisDataPointXValue))
                            {
                                value = (int)yAxis.ValueToCoordPx(p1.m_Y + blockSeries.m_dOffset);
                            }
                            else
                            {
                                value = (int)yAxis.ValueToCoordPx(p2.m_Y + blockSeries.m_dOffset);
                            }
                        }
                        else
                        {
                            if (blockSeries != null)
                            {
                                p1.m_Y += blockSeries.m_dOffset;
                                p2.m_Y += blockSeries.m_dOffset;
                            }

                            CalculateStepLine(p1, p2, m_bContinuousOverScaleBreak, out float width, out float height, out float rectLeft, out float rectRight, out float rectTop, out float rectBottom, scaleBreakInfo);

                            // A segment less than one pixel wide would make the slope divide
                            // unstable, so the midpoint of its two ends is used.
                            if (-1 < width && width < 1)
                            {
                                value = (int)(((rectTop + rectBottom) / 2));
                            }
                            else
                            {
                                // Linear interpolation along the segment. For example, rectTop =
                                // 100, height = 40, rectLeft = 10, width = 20 and x = 15 give 100
                                // + 5/20 × 40 = 110.
                                value = (int)(rectTop + (x - rectLeft) / width * height);

                                // A top beyond about ±2.147e9 is outside the int range and would
                                // overflow the cast, so the interpolation is done from the bottom
                                // end instead.
                                if (rectTop < -2.14748365e9f || 2.14748365e9f < rectTop)
                                {
                                    value = (int)(rectBottom - (rectRight - x) / width * height);
                                }
                            }
                        }
                    }
                    else
                    {
                        // The left segment index is past the last segment, so x snaps and the last
                        // data point's y is used.
                        x = lineSeriesNearestX;
                        var temp5 = opposite ? GetPoint(xAxisDataPointAmount - 1) : GetPoint((int)xAxisDataPointAmount - 1);
                        if (blockSeries != null)
                        {
                            temp5.m_Y += blockSeries.m_dOffset;
                        }
                        value = (int)yAxis.ValueToCoordPx(temp5.m_Y);
                    }
                }
                else
                {
                    // The cursor lies after the nearest point, so the segment that starts at the
                    // last solved point is used.
                    long pointIndex = opposite ? digitalSolve.MinIndex + digitalSolve.PointCount - 1 : lineSeriesSolve.MinIndex + lineSeriesSolve.PointCount - 1;
                    if (pointIndex < xAxisDataPointAmount - 1)
                    {
                        var p1 = GetPoint(pointIndex);
                        var p2 = GetPoint(pointIndex + 1);
                        if (opposite)
                        {
                            // The step is still at p1's level until the cursor's data X passes p1.
                            if (p1.m_X <= xAxisDataPointXValue)
                            {
                                value = (int)yAxis.ValueToCoordPx(p1.m_Y + blockSeries.m_dOffset);
                            }
                            else
                            {
                                value = (int)yAxis.ValueToCoordPx(p2.m_Y + blockSeries.m_dOffset);
                            }
                        }
                        else
                        {
                            if (blockSeries != null)
                            {
                                p1.m_Y += blockSeries.m_dOffset;
                                p2.m_Y += blockSeries.m_dOffset;
                            }

                            CalculateStepLine(p1, p2, m_bContinuousOverScaleBreak, out float width, out float height, out float rectLeft, out float rectRight, out float rectTop, out float rectBottom, scaleBreakInfo);

                            // Near-vertical segments interpolate from the right end, which differs
                            // from the midpoint rule used for the left segment.
                            if (-1 < width && width < 1)
                            {
                                value = (int)(rectBottom + (rectRight - x) / width * height);
                            }
                            else
                            {
                                value = (int)(rectTop + (x - rectLeft) / width * height);
                            }
                        }
                    }
                    else
                    {
                        x = lineSeriesNearestX;
                        var temp5 = opposite ? GetPoint(xAxisDataPointAmount - 1) : GetPoint((int)xAxisDataPointAmount - 1);
                        if (blockSeries != null)
                        {
                            temp5.m_Y += blockSeries.m_dOffset;
                        }
                        value = (int)yAxis.ValueToCoordPx(temp5.m_Y);
                    }
                }
            }
            else
            {
                value = MathRoutines.RoundToInt(((lineSeriesTop + lineSeriesBottom) / 2f));
            }

            return value;
        }

        /// <summary>
        /// Checks is the x mouse pixel inside scale breaks.
        /// </summary>
        /// <param name="x">Mouse x-pixel coordinates.</param>
        /// <param name="y">Mouse y-pixel coordinates.</param>
        /// <param name="xAxis">X axis.</param>
        /// <returns></returns>
        static internal bool IsXCoordinateInScreenForScaleBreaks(int x, int y, AxisX xAxis)
        {
            // An axis with no visible draw areas counts as unbroken, so every x is in screen.
            if (xAxis != null && 0 < xAxis.visibleDrawAreas.Count)
            {
                foreach (var r in xAxis.visibleDrawAreas)
                {
                    if (r.IsValueBetweenLeftAndRight(x, y))
                    {
                        return true;
                    }
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks whether the pixel point falls inside any of the clip areas.
        /// </summary>
        internal virtual bool IsPointInClipArea(PointFloat point, out ClipArea clipArea)
        {
            xAxis.GetDataCoordinateY((int)point.X, out double valueX, false);
            yAxis.GetDataCoordinateY(point.Y, out double valueY);

            if (m_aClipAreas != null)
            {
                for (int i = 0; i < m_aClipAreas.Count; i++)
                {
                    ClipArea ca = m_aClipAreas[i];

                    // Areas are tested in list order and the first containing one is returned,
                    // with bounds inclusive. Begin must be ≤ End, because no swap is done here.
                    if (ca.m_ClipDirection == ClipDirection.X && ca.m_Begin <= valueX && valueX <= ca.m_End ||
                        ca.m_ClipDirection == ClipDirection.Y && ca.m_Begin <= valueY && valueY <= ca.m_End)
                    {
                        clipArea = ca;
                        return true;
                    }
                }
            }

            // The NaN area with direction None signals no match.
            clipArea = new ClipArea(double.NaN, double.NaN, ClipDirection.None, null);
            return false;
        }

        /// <summary>
        /// Gets the scale break part info of the x pixel coordinate.
        /// </summary>
        internal bool TryGetScaleBreakPartInfo(float x, int scaleBreakIndex, out Lcal scaleBreakInfo)
        {
            scaleBreakInfo = xAxis.GetScaleBreakPartInfo((int)x, 0, scaleBreakIndex, true);
            return scaleBreakInfo != null;
        }

        /// <summary>
        /// Checks is the render call ok to be started.
        /// </summary>
        /// <param name="x">X pixel coordinate.</param>
        /// <param name="dataCount">Amount of data points.</param>
        /// <param name="advise">Warnings to the user about bad values.</param>
        /// <returns>False if rendering has not met the correct conditions.</returns>
        internal bool CheckXAxisRenderingRequirements(float x, int dataCount, DataBreakingOptions advise, bool Disregarding_requirements = false)
        {
            if (chart == null)
            {
                return false;
            }

            if (Disregarding_requirements == false && ChartTools.IsNaN(x))
            {
                chart.CatchReport(MessageSeverity.Warning, MessageType.RequirementsNotMet, this, "", "", false, null);
                return false;
            }

            if (xAxis == null || yAxis == null)
            {
                chart.CatchReport(MessageSeverity.Warning, MessageType.NullReference, this, "Not assigned axis x or y or both.", "", false, null);
                return false;
            }

            if (dataCount < 1)
            {
                chart.CatchReport(MessageSeverity.Information, MessageType.RequirementsNotMet, this, "", "", false, null);
                return false;
            }

            // On a scale break, rendering stops unless the series draws continuously over breaks.
            if (Disregarding_requirements == false && xAxis.HasScaleBreaks())
            {
                double memory1 = xAxis.GetDataCoordinate(MathRoutines.RoundToInt(x));

                // Checks results.
                if (xAxis.GetScaleBreakAt(memory1) != null && m_bContinuousOverScaleBreak == false)
                {
                    return false;
                }
            }

            return true;
        }
// --- moved members end ---
        private bool UpdateXAxisIndex(AxisX axisX, ref int index)
        {
            int temp = index;
            var view = this.ownerViewBase as ViewXY;

            if (view != null)
            {
                // FindXAxis may reassign xAxis, so the index is taken afterwards. An axis no
                // longer in the list gives -1.
                view.FindXAxis(this);
                index = view.m_listXAxes.IndexOf(this.xAxis);
            }

            return temp != index;
        }

        private bool UpdateYAxisIndex(AxisY axisY, ref int index)
        {
            int temp = index;
            var view = this.ownerViewBase as ViewXY;

            if (view != null)
            {
                view.FindYAxis(this);
                index = view.m_listYAxes.IndexOf(this.yAxis);
            }

            return temp != index;
        }

}
}

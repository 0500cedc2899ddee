/*
 * Maps XY chart data values to pixel positions and applies cursor-centred zoom to the view's axes.
 * Every converter builds one affine mapping per axis from the chart width, the margin fields, the
 * segment top and height, and the axis minimum and maximum, and then shares it across a whole
 * point array. Reversed axes move the base point to the opposite edge and negate the ratio.
 * Logarithmic axes go through LogToNormal and the *_Mod bounds. ZoomGraphByCursor writes each
 * axis's m_dPref_Minimum and m_dPref_Maximum, applies them in one step, and brackets that work
 * with the chart's m_i_Locked counter, rendering only once the counter is back at zero.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using RenderPointFloat = ElvaRo.RenderingDefinitions.PointFloat;

namespace ElvaRo.WPF.Charting.Views.ViewXY
{
    public partial class ViewXY
    {
        /// <summary>
        /// Updates XY graph zooming to specified <paramref name="zoom"/> level around the coordinate <paramref name="point"/> (in pixels).
        /// </summary>
        internal void ZoomGraphByCursor(PointInt point, double zoom, bool xAxes, bool yAxes, bool yAxisSegments, bool notifyChange)
        {
            // Zooming has three stages: X axes zoom around the cursor column, Y axes zoom either
            // about their centres or around the cursor row inside one segment, and the preferred
            // ranges are then applied together. Nothing changes when the chart or either axis list
            // is missing.
            if (chart == null || m_listXAxes == null || m_listYAxes == null)
            {
                return;
            }

            // This one-pixel border is subtracted from the right-hand width and from the segment
            // height. Measurements then end on the last pixel inside the area instead of one pixel
            // past it.
            int iBorderTmp = 1;

            // This runs before the margin test, so it also happens when the point lies outside the
            // graph area and nothing gets zoomed.
            UpdateFromUserCoordinatesForAxes(m_listXAxes, m_listYAxes);

            // The bounds are strict, so a point exactly on a margin edge zooms nothing.
            if (point.X > m_iMarginLeft && point.X < chart.ChartWidth - m_iMarginRight && point.Y > m_iMarginTop && point.Y < chart.ChartHeight - m_iMarginBottom)
            {
                //Avoid divide by zero
                if (zoom < 0.001)
                {
                    // Clamping caps 1/zoom at 1000, so one step can widen a span at most a
                    // thousandfold. A zoom of zero or below would otherwise divide by zero or flip
                    // the range.
                    zoom = 0.001;
                }

                // update zoom factors
                bool isLockedBackup = false;
                // The counter goes up here and comes down at the end of the method. Rendering is
                // requested only when it is back at zero, so callers that hold the counter
                // themselves get a single render later.
                lock (chart.m_critLockingOpenGL)
                {
                    chart.m_i_Locked++;
                    // The flag is always true once the lock block has run, so the apply step below
                    // runs whenever the margin test passed.
                    isLockedBackup = true;
                }

                if (xAxes && 0 < m_listXAxes.Count)
                {
                    foreach (AxisX axx in m_listXAxes)
                    {
                        if (!axx.m_bZoomingEnabled)
                        {
                            continue;
                        }

                        // The preferred range starts out as the current range. An axis that is
                        // skipped below, or that gets a NaN result, keeps its range when the
                        // preferred ranges are applied.
                        axx.m_dPref_Minimum = axx.m_dMinimum;
                        axx.m_dPref_Maximum = axx.m_dMaximum;

                        // An axis for which GetDataSegment returns null at the cursor keeps the
                        // range copied above.
                        if (null == axx.GetDataSegment(point.X, point.Y, 0, false))
                        {
                            continue;
                        }

                        if (axx.m_scaleType == ScaleType.Linear)
                        {
                            //Convert mouse location to world coordinates in the graph.
                            double dX = 0;
                            // dX is the value under the cursor, and it stays under the cursor
                            // after the zoom.
                            axx.PixelToValue(point.X, out dX, false);

                            //Do nothing on NaNs.
                            if (!double.IsNaN(dX))
                            {
                                // Calculate mouse coordinate in relation to the graph when origin is in the left.
                                int widthByPixel = chart.ChartWidth - chart.MarginLeft - chart.MarginRight;
                                // Example: ChartWidth 800 with margins 50 and 50 gives
                                // widthByPixel 700. At point.X 400, iMouseX is 350 and iRightWidth
                                // is 800-50-400-1 = 349.
                                int iMouseX = point.X - chart.MarginLeft;   // align with data area
                                int iRightWidth = chart.ChartWidth - chart.MarginRight - point.X - iBorderTmp;

                                // ratio and ratioFromRight are the fractions of the plot width to
                                // the left and right of the cursor, 0.5 and about 0.4986 in the
                                // example above. Each fraction decides how much of the new span
                                // lands on its side.
                                double ratio = ((double)iMouseX / widthByPixel);
                                double ratioFromRight = ((double)iRightWidth / widthByPixel);

                                if (axx.IsSegmented())
                                {
                                    // For a segmented axis the zoomed view is worked out in pixels
                                    // and mapped back through the segments. In the example with
                                    // zoom 2, viewInValue is 350, leftPixel is 400-175 = 225 and
                                    // rightPixel is (int)(400+174.5) = 574.
                                    double viewInValue = 1 / zoom * widthByPixel;
                                    int leftPixel = (int)(point.X - (viewInValue * ratio));
                                    int rightPixel = (int)(point.X + (viewInValue * ratioFromRight));

                                    double left = axx.SegmentPixelToValue(leftPixel);
                                    double right = axx.SegmentPixelToValue(rightPixel);

                                    if (!double.IsNaN(left) && !double.IsNaN(right))
                                    {
                                        // The two ends are sorted because the pixel-to-value
                                        // mapping can give them in either order. If they are
                                        // equal, both preferred bounds get the same value.
                                        if (left < right)
                                        {
                                            axx.m_dPref_Minimum = left;
                                            axx.m_dPref_Maximum = right;
                                        }
                                        else
                                        {
                                            axx.m_dPref_Minimum = right;
                                            axx.m_dPref_Maximum = left;
                                        }
                                    }
                                }
                                else
                                {
                                    double span = axx.m_dMaximum - axx.m_dMinimum;

                                    // Example: with span 100 and zoom 2, newSpan is 50. At dX 60
                                    // and ratio 0.5 the new range is 35 to about 84.93, so 60
                                    // stays at the cursor.
                                    double newSpan = (1 / zoom) * span;

                                    // On a reversed axis the smaller values lie to the right of
                                    // the cursor, so the two fractions swap sides.
                                    if (!axx.m_bReversed)
                                    {
                                        axx.m_dPref_Minimum = dX - (newSpan * ratio);
                                        axx.m_dPref_Maximum = dX + (newSpan * ratioFromRight);
                                    }
                                    else
                                    {
                                        axx.m_dPref_Minimum = dX - (newSpan * ratioFromRight);
                                        axx.m_dPref_Maximum = dX + (newSpan * ratio);
                                    }
                                }
                            }
                        }
                        else
                        {
                            //Logarithmic.
                            int leftWidth = point.X - chart.MarginLeft;
                            int rightWidth = chart.ChartWidth - chart.MarginRight - point.X;

                            //Scale relative to mouse position.
                            double leftSpan = (1 / zoom) * leftWidth;
                            // For a logarithmic X axis the zoom is done in pixels and then
                            // converted back to values, which keeps it even on screen. With 350
                            // pixels on the left and zoom 2, the left end sits 175 pixels left of
                            // the cursor.
                            double rightSpan = (1 / zoom) * rightWidth;

                            double min, max;
                            // The (int) casts drop the fractional pixel before PixelToValue
                            // converts the two ends.
                            axx.PixelToValue(point.X - (int)leftSpan, out min, false);
                            axx.PixelToValue(point.X + (int)rightSpan, out max, false);

                            if (!double.IsNaN(min) && !double.IsNaN(max))
                            {
                                // On a reversed axis the left pixel holds the larger value, so min
                                // and max are stored crosswise.
                                if (!axx.m_bReversed)
                                {
                                    axx.m_dPref_Minimum = min;
                                    axx.m_dPref_Maximum = max;
                                }
                                else
                                {
                                    axx.m_dPref_Minimum = max;
                                    axx.m_dPref_Maximum = min;
                                }
                            }
                        }
                    }
                }

                // Y zoom also needs an axis layout. Without one, only the X axes change.
                if (yAxes && 0 < m_listYAxes.Count && null != m_axisLayout)
                {
                    // Centre zoom of every Y axis is used when Alt is not held (or the Alt option
                    // is off), no per-segment zoom was asked for, there are at least two Y axes,
                    // and the layout is Stacked or Segmented with at least two segments. Because
                    // && binds tighter than ||, the two-segment test applies only to Segmented.
                    // Any other case uses the cursor-anchored zoom of one segment.
                    if ((!m_zoomPanOptions.m_bAltEnabled
                        || (chart.GetModifierKeys() & ModifierKeyFlags.Alt) == 0)
                        && !yAxisSegments
                        && 1 < m_listYAxes.Count
                        && (YAxesLayout.Stacked == m_axisLayout.m_YAxesLayout
                            || YAxesLayout.Segmented == m_axisLayout.m_YAxesLayout
                            && null != m_axisLayout.m_listYAxisSegments
                            && 1 < m_axisLayout.m_listYAxisSegments.Count))
                    {
                        // Go through every y-axis and set zoom ratio on every axis.
                        foreach (AxisY axy in m_listYAxes)
                        {
                            if (!axy.m_bZoomingEnabled)
                            {
                                continue;
                            }

                            if (axy.m_scaleType == ScaleType.Linear)
                            {
                                //Get zoomed span (user coordinate axis).
                                double mid = (axy.m_dMinimum + axy.m_dMaximum) / 2;
                                // A linear Y axis zooms about the centre of its range, not the
                                // cursor. Example: 0..100 at zoom 2 gives mid 50 and half-span 25,
                                // so the new range is 25..75.
                                double span = (axy.m_dMaximum - axy.m_dMinimum) / zoom / 2;
                                axy.m_dPref_Minimum = mid - span;
                                axy.m_dPref_Maximum = mid + span;
                            }
                            else
                            {
                                //Logarithmic.
                                float graphTop = (float)axy.ValueToCoord(axy.m_dMinimum, true);
                                // A logarithmic Y axis zooms about its pixel midpoint. The two new
                                // edge coordinates are converted back to values, so the zoom is
                                // even on screen.
                                float graphBottom = (float)axy.ValueToCoord(axy.m_dMaximum, true);

                                float mid = (graphTop + graphBottom) / 2.0f;
                                // Math.Abs keeps span positive whichever of the two coordinates is
                                // larger.
                                float span = (float)(Math.Abs(graphBottom - graphTop) / 2.0f / zoom);

                                // When not reversed, the larger coordinate mid+span becomes the
                                // preferred minimum. Reversal swaps the two coordinates.
                                float top = mid + span;
                                float bottom = mid - span;
                                if (axy.m_bReversed)
                                {
                                    top = mid - span;
                                    bottom = mid + span;
                                }

                                axy.CoordToValue(top, out double tempTop, true);
                                axy.CoordToValue(bottom, out double tempBottom, true);
                                axy.m_dPref_Minimum = tempTop;
                                axy.m_dPref_Maximum = tempBottom;
                            }
                        }
                    }
                    else
                    {
                        // Zooming the Y axes of the segment under the mouse cursor.
                        GraphSegmentInfo segmentInfo = rblum;
                        // Only a segment whose vertical pixel range contains point.Y has its axes
                        // zoomed. The bounds are inclusive, so a point on a boundary shared by two
                        // segments matches both.
                        for (int i = 0; i < segmentInfo.SegmentCount; i++)
                        {
                            float graphTop = segmentInfo.SegmentTops[i];
                            float graphHeight = segmentInfo.SegmentBottoms[i] - graphTop;

                            if (point.Y >= graphTop && point.Y <= segmentInfo.SegmentBottoms[i])
                            {
                                // A segment with no Y axes (a null list) is passed over.
                                IList<AxisY> tempYAxes = GetYAxesInSegment(i);
                                if (tempYAxes != null)
                                {
                                    foreach (AxisY axy in tempYAxes)
                                    {
                                        if (!axy.m_bZoomingEnabled)
                                        {
                                            continue;
                                        }

                                        if (axy.m_scaleType == ScaleType.Linear)
                                        {
                                            // worldY is the value under the cursor row in this
                                            // segment, and it stays under the cursor.
                                            double worldY = axy.ReverseTransformY(point.Y, graphTop, graphHeight);

                                            double spanPX = axy.m_dMaximum - axy.m_dMinimum;

                                            double newSpan = 1 / zoom * spanPX;

                                            // fromBottom counts pixels from the segment top down
                                            // to the cursor, and fromTop counts pixels from the
                                            // cursor down to the last row. Example: graphTop 100,
                                            // graphHeight 201 and point.Y 150 give 50 and 150.
                                            double fromBottom = point.Y - graphTop;
                                            double fromTop = graphTop + (graphHeight - iBorderTmp) - point.Y;

                                            // Screen Y grows downward, so the rows below the
                                            // cursor hold the smaller values. Continuing the
                                            // example with span 100 and zoom 2, newSpan is 50, min
                                            // is worldY-37.5 and max is worldY+12.5.
                                            if (!axy.m_bReversed)
                                            {
                                                axy.m_dPref_Minimum = worldY - (newSpan * (fromTop / (graphHeight - iBorderTmp)));
                                                axy.m_dPref_Maximum = worldY + (newSpan * (fromBottom / (graphHeight - iBorderTmp)));
                                            }
                                            else
                                            {
                                                axy.m_dPref_Minimum = worldY - (newSpan * (fromBottom / (graphHeight - iBorderTmp)));
                                                axy.m_dPref_Maximum = worldY + (newSpan * (fromTop / (graphHeight - iBorderTmp)));
                                            }
                                        }
                                        else
                                        {
                                            //Logarithmic.
                                            axy.ReverseTransformY(point.Y, graphTop, graphHeight);

                                            // For a logarithmic axis the pixel distances above and
                                            // below the cursor are divided by zoom. In the example
                                            // that gives 25 and 75, so rows 125 and 225 are
                                            // converted back through ReverseTransformY.
                                            double fromBottom = point.Y - graphTop;
                                            double span = graphTop + (graphHeight - 1) - point.Y;
                                            double logSpanTop = 1 / zoom * fromBottom;
                                            double logSpanBottom = 1 / zoom * span;
                                            double top = axy.ReverseTransformY((float)(point.Y - logSpanTop), graphTop, graphHeight);
                                            double bottom = axy.ReverseTransformY((float)(point.Y + logSpanBottom), graphTop, graphHeight);

                                            // The row above the cursor holds the larger value
                                            // unless the axis is reversed, which swaps the two
                                            // assignments.
                                            if (!axy.m_bReversed)
                                            {
                                                axy.m_dPref_Minimum = bottom;
                                                axy.m_dPref_Maximum = top;
                                            }
                                            else
                                            {
                                                axy.m_dPref_Minimum = top;
                                                axy.m_dPref_Maximum = bottom;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                if (isLockedBackup)
                {
                    // The new List copies hand the callee snapshots of the axis lists. The true
                    // argument and notifyChange are passed through with the preferred ranges
                    // written above.
                    UpdateAxesFromPreferredRanges(new List<AxisX>(m_listXAxes), new List<AxisY>(m_listYAxes), true, notifyChange);
                    // When rbluj is false, the zoom state and the user coordinates are also
                    // refreshed from the newly applied ranges.
                    if (!rbluj)
                    {
                        UpdateZoomStateToAxesWithoutLocks(m_listXAxes, m_listYAxes);
                        UpdateUserCoordinatesAfterAxisSetMinMax();
                    }

                    if (null != m_autoLabelLocator)
                    {
                        // The axis ranges changed, so any cached label positions are invalidated.
                        m_autoLabelLocator.AxisLabelPositions_Invalidate();
                    }

                    m_renderNeed = View2D.RenderNeed.Entire;
                }

                // unlock
                lock (chart.m_critLockingOpenGL)
                {
                    // This undoes the increment made before the axis updates and is taken under
                    // the same lock object.
                    chart.m_i_Locked--;
                }

                // A render is requested only when no holder of the counter remains.
                if (chart.m_i_Locked == 0)
                {
                    chart.CallRenderIfNotLockedAndNeeded();
                }
            }
        }

        internal override void InvalidateLayout()
        {
            base.InvalidateLayout();
            // This is a plain assignment, so it replaces whatever render need was set earlier,
            // including Entire.
            m_renderNeed = View2D.RenderNeed.Layout;
        }

        /// <summary>
        /// Converts a value pair to a render position inside a graph segment.
        /// </summary>
        /// <param name="x">X value</param>
        /// <param name="y">Y value</param>
        /// <param name="top">Y axis top</param>
        /// <param name="height">Y axis height</param>
        /// <param name="xAxis">X axis</param>
        /// <param name="yAxis">Y axis</param>
        /// <returns>GraphSegment render position for input value</returns>
        internal RenderPointFloat GraphPointConvert(double x, double y, float top, float height, AxisX xAxis, AxisY yAxis)
        {
            // Without a chart both coordinates come back NaN.
            if (chart == null)
                return new RenderPointFloat(float.NaN, float.NaN);

            RenderPointFloat GraphRenderPointNA_tmp = new RenderPointFloat();

            double TmpYRatio = 0.0D;

            // X comes from the axis's own GraphPointConvert, and only Y is computed here.
            GraphRenderPointNA_tmp.X = xAxis.GraphPointConvert(x, false, null);

            if (ScaleType.Linear == yAxis.m_scaleType)
            {
                // If the Y range is zero the ratio stays 0, so every y lands on the bottom row, or
                // on top when the axis is reversed.
                if (yAxis.m_dMaximum - yAxis.m_dMinimum != 0.0)
                    TmpYRatio = (height - 1) / (yAxis.m_dMaximum - yAxis.m_dMinimum);

                if (yAxis.m_bReversed)
                {
                    // Subtracting the negated ratio adds the offset, so values grow downward from
                    // top. Example: top 100, height 201 and range 0..100 give ratio 2, so y = 25
                    // maps to 150 here and to 300-50 = 250 when not reversed.
                    GraphRenderPointNA_tmp.Y = top - (float)((y - yAxis.m_dMinimum) * -TmpYRatio);
                }
                else
                {
                    GraphRenderPointNA_tmp.Y = top + height - 1 - (float)((y - yAxis.m_dMinimum) * TmpYRatio);
                }
            }
            else
            {
                if (yAxis.m_bReversed)
                {
                    // A logarithmic Y takes LogToNormal(y) as a fraction of the
                    // m_dMinimum_Mod..m_dMaximum_Mod range, scaled to height-1 pixels and measured
                    // down from top.
                    GraphRenderPointNA_tmp.Y = top + (float)((yAxis.LogToNormal(y) - yAxis.m_dMinimum_Mod) * (height - 1) / (yAxis.m_dMaximum_Mod - yAxis.m_dMinimum_Mod));
                }
                else
                {
                    // When not reversed, the same fraction is measured up from the bottom row
                    // top+height-1.
                    GraphRenderPointNA_tmp.Y = top + height - 1 - (float)((yAxis.LogToNormal(y) - yAxis.m_dMinimum_Mod) * (height - 1) / (yAxis.m_dMaximum_Mod - yAxis.m_dMinimum_Mod));
                }
            }
            return GraphRenderPointNA_tmp;
        }

        /// <summary>
        /// Converts X/Y-array to render points on specified graph vertical layer (<see cref="GraphSegmentInfo"/>).
        /// Converts X/Y array by axes location, X/Y scale and reversing.
        /// </summary>
        /// <param name="points">Values array in X/Y</param>
        /// <returns>Array to use in GraphRenderPoints</returns>
        internal RenderPointFloat[] GraphPointConvert(PointFloat[] points, float top, float height, double xMin, double xMax, AxisX xAxis, AxisY yAxis)
        {
            // Null input gives an empty array, not null.
            if (points == null || chart == null)
            {
                return new RenderPointFloat[] { };
            }

            int iPoints = points.Length;
            RenderPointFloat[] GraphRenderPointNA_tmp = new RenderPointFloat[iPoints];
            double TmpXRatio = 0.0D;
            double TmpYRatio = 0.0D;

            // The fast path, with both axes linear, uses one scale-and-offset per point.
            if (ScaleType.Linear == yAxis.m_scaleType && ScaleType.Linear == xAxis.m_scaleType)
            {
                // The full width minus one spans all pixel columns. Example: width 800 with
                // margins 50 and 50 gives 699 pixels, so xMin..xMax of 0..100 yields 6.99 pixels
                // per unit.
                if (xMax - xMin != 0.0)
                    TmpXRatio = (chart.ChartWidth - 1 - m_iMarginLeft - m_iMarginRight) / (xMax - xMin);

                if (yAxis.m_dMaximum - yAxis.m_dMinimum != 0.0)
                    TmpYRatio = (height - 1) / (yAxis.m_dMaximum - yAxis.m_dMinimum);

                // The base point is the left margin and the bottom row. Reversal moves it to the
                // right edge or the top and negates the ratio, so the loop formula serves all four
                // combinations.
                float xx = (float)m_iMarginLeft;
                float yy = top + height - 1;
                if (xAxis.m_bReversed)
                {
                    xx = chart.ChartWidth - m_iMarginRight;
                    TmpXRatio = -TmpXRatio;
                }

                if (yAxis.m_bReversed)
                {
                    yy = top;
                    TmpYRatio = -TmpYRatio;
                }

                // If the Y range is zero, TmpYRatio stays 0 and every point sits on the base row.
                double iMin = yAxis.m_dMinimum;
                for (int iPoint = 0; iPoint < iPoints; iPoint++)
                { // one point position
                    GraphRenderPointNA_tmp[iPoint].X = xx + (float)((points[iPoint].X - xMin) * TmpXRatio);
                    GraphRenderPointNA_tmp[iPoint].Y = yy - (float)((points[iPoint].Y - iMin) * TmpYRatio);
                }
            }
            else
            {
                // X:
                if (ScaleType.Linear == xAxis.m_scaleType)
                {
                    // In mixed scales each axis is converted in its own pass, and a linear axis
                    // still uses the ratio. A zero X range leaves the ratio at 0, which puts every
                    // point on the base column.
                    if (xMax - xMin != 0.0)
                        TmpXRatio = (chart.ChartWidth - 1 - m_iMarginLeft - m_iMarginRight) / (xMax - xMin);

                    if (xAxis.m_bReversed)
                    {
                        for (int iPoint = 0; iPoint < iPoints; iPoint++)
                        {
                            GraphRenderPointNA_tmp[iPoint].X = chart.ChartWidth - m_iMarginRight - (float)((points[iPoint].X - xMin) * TmpXRatio);
                        }
                    }
                    else
                    {
                        for (int iPoint = 0; iPoint < iPoints; iPoint++)
                        {
                            GraphRenderPointNA_tmp[iPoint].X = m_iMarginLeft + (float)((points[iPoint].X - xMin) * TmpXRatio);
                        }
                    }
                }
                else
                {
                    //Logarithmic.
                    double nMin = xAxis.LogToNormal(xMin);
                    // A logarithmic X places each point at its LogToNormal fraction of nMin..nMax
                    // across the plot width. If LogToNormal gives 0, 2 and 1 for xMin, xMax and
                    // the point, the point lands halfway across the 699 pixels.
                    double nMax = xAxis.LogToNormal(xMax);
                    double nominalRange = nMax - nMin;

                    double xx;
                    // A reversed axis measures the same offset leftward from the right margin.
                    if (xAxis.m_bReversed)
                    {
                        for (int iPoint = 0; iPoint < iPoints; iPoint++)
                        {
                            xx = points[iPoint].X;
                            GraphRenderPointNA_tmp[iPoint].X = chart.ChartWidth - m_iMarginRight - (float)((xAxis.LogToNormal(xx) - nMin) * (chart.ChartWidth - 1 - m_iMarginLeft - m_iMarginRight) / nominalRange);
                        }
                    }
                    else
                    {
                        for (int iPoint = 0; iPoint < iPoints; iPoint++)
                        {
                            xx = points[iPoint].X;
                            GraphRenderPointNA_tmp[iPoint].X = m_iMarginLeft + (float)((xAxis.LogToNormal(xx) - nMin) * (chart.ChartWidth - 1 - m_iMarginLeft - m_iMarginRight) / nominalRange);
                        }
                    }
                }

                // Y:
                if (ScaleType.Linear == yAxis.m_scaleType)
                {
                    // The linear Y pass has the same zero-range rule as the fast path: the ratio
                    // stays 0.
                    if (yAxis.m_dMaximum - yAxis.m_dMinimum != 0.0)
                        TmpYRatio = (height - 1) / (yAxis.m_dMaximum - yAxis.m_dMinimum);

                    if (yAxis.m_bReversed)
                    {
                        for (int iPoint = 0; iPoint < iPoints; iPoint++)
                        {
                            GraphRenderPointNA_tmp[iPoint].Y = top - (float)((points[iPoint].Y - yAxis.m_dMinimum) * -TmpYRatio);
                        }
                    }
                    else
                    {
                        for (int iPoint = 0; iPoint < iPoints; iPoint++)
                        {
                            GraphRenderPointNA_tmp[iPoint].Y = top + (float)height - 1 - (float)((points[iPoint].Y - yAxis.m_dMinimum) * TmpYRatio);
                        }
                    }
                }
                else
                {
                    //Logarithmic.
                    double yy;
                    // The logarithmic Y pass uses the axis's stored *_Mod bounds, whereas the X
                    // pass derives its bounds from xMin and xMax.
                    if (yAxis.m_bReversed)
                    {
                        for (int iPoint = 0; iPoint < iPoints; iPoint++)
                        {
                            yy = points[iPoint].Y;
                            GraphRenderPointNA_tmp[iPoint].Y = top + (float)((yAxis.LogToNormal(yy) - yAxis.m_dMinimum_Mod) * (height - 1) / (yAxis.m_dMaximum_Mod - yAxis.m_dMinimum_Mod));
                        }
                    }
                    else
                    {
                        for (int iPoint = 0; iPoint < iPoints; iPoint++)
                        {
                            yy = points[iPoint].Y;
                            GraphRenderPointNA_tmp[iPoint].Y = top + height - 1 - (float)((yAxis.LogToNormal(yy) - yAxis.m_dMinimum_Mod) * (height - 1) / (yAxis.m_dMaximum_Mod - yAxis.m_dMinimum_Mod));
                        }
                    }
                }
            }
            return GraphRenderPointNA_tmp;
        }

        /// <summary>
        /// Converts an intensity grid to render points, reusing the caller's array when its size
        /// fits. The settings go into an IntensityConversion, and the per-column work runs in
        /// parallel, in one linear pass or in separate X and Y passes.
        /// </summary>
        internal void PointIntensityConvert(ref IntensityRenderPoint[][] renderPoints, IntensitySeriesBase series, bool fill, bool wireframe, IntensityGridValuesDataOrder dataOrder, int segmentIndex, IntensityPoint[,] points, float top, float height, double xMin, double xMax, AxisX xAxis, AxisY yAxis, int columns, int rows)
        {
            // The struct gathers every value the per-column routines need, so each Parallel.For
            // body works only from its own copy.
            IntensityConversion conversion = new IntensityConversion();
            conversion.RowCount = rows;
            conversion.Points = points;
            conversion.XMinimum = xMin;
            conversion.ColumnCount = columns;
            conversion.Fill = fill;
            conversion.Series = series;
            conversion.Wireframe = wireframe;
            conversion.XAxis = xAxis;
            conversion.YAxis = yAxis;

            // Missing points or a missing chart clear the caller's array to null.
            if (conversion.Points == null || chart == null)
            {
                renderPoints = null;
                return;
            }

            // The outer array is kept only when its column count and the first column's row count
            // both match. Only the outer array of ColumnCount entries is created here.
            if (renderPoints == null || renderPoints.Length != conversion.ColumnCount || renderPoints[0].Length != conversion.RowCount)
            {
                renderPoints = new IntensityRenderPoint[conversion.ColumnCount][];
            }

            conversion.RenderPoints = renderPoints;
            conversion.XRatio = 0.0;
            conversion.YRatio = 0.0;

            // XRatio is pixels per X unit over the full plot width minus one, and 0 when the X
            // range is empty.
            if (xMax - conversion.XMinimum != 0.0)
                conversion.XRatio = (chart.ChartWidth - 1 - m_iMarginLeft - m_iMarginRight) / (xMax - conversion.XMinimum);
            // YRatio divides by min minus max, so it is negative for an ascending range. Example:
            // height 201 and range 0..100 give -2.
            if (yAxis.m_dMaximum - yAxis.m_dMinimum != 0.0)
                conversion.YRatio = (height - 1) / (yAxis.m_dMinimum - yAxis.m_dMaximum);

            float startingPointX = m_iMarginLeft;
            float endingPointX = chart.ChartWidth - m_iMarginRight;
            // For segment index 0 on a segmented X axis, the current segment's pixel bounds,
            // pixels-per-value and value range replace the margins and xMin/xMax.
            if (segmentIndex == 0 && null != xAxis.m_currentSegment && null != xAxis.m_segmentMapping)
            {
                startingPointX = (int)xAxis.m_currentSegment.Bounds.Left;
                endingPointX = (int)xAxis.m_currentSegment.Bounds.Right;

                conversion.XRatio = xAxis.m_segmentMapping.Range.PixelsPerValue;
                conversion.XMinimum = xAxis.m_currentSegment.Minimum;
                xMax = xAxis.m_currentSegment.Maximum;
            }

            conversion.StartX = startingPointX;
            // StepX starts from the chart-wide intensity pixel step.
            conversion.StepX = LightningChart.IntensityPixelStep;

            // A reversed X axis starts at the right edge, and both the ratio and the step change
            // sign.
            if (xAxis.m_bReversed)
            {
                conversion.StartX = endingPointX;
                conversion.XRatio = -conversion.XRatio;
                conversion.StepX = -conversion.StepX;
            }

            conversion.YReversed = yAxis.m_bReversed;
            // BottomY is the bottom row, or top when the Y axis is reversed, and reversal also
            // flips the sign of YRatio.
            conversion.BottomY = top + (float)height - 1;
            if (yAxis.m_bReversed)
            {
                conversion.BottomY = top;
                conversion.YRatio = -conversion.YRatio;
            }
            conversion.YMinimum = yAxis.m_dMinimum;

            // Binding a delegate to a struct's instance method boxes a copy of the struct. Every
            // field must therefore be set before each Parallel.For line, and later changes would
            // not reach running columns.
            if (ScaleType.Linear == xAxis.m_scaleType && ScaleType.Linear == yAxis.m_scaleType)
            {
                // With both axes linear, one pass per column does the whole conversion.
                System.Threading.Tasks.Parallel.For(0, conversion.ColumnCount, ParallelSettings.Options, new Action<int>(conversion.ConvertLinear));
                return;
            }

            if (xAxis.m_scaleType == ScaleType.Logarithmic)
            {
                // For a logarithmic X axis the X pass goes through IntensityLogXConversion, which
                // carries a copy of the base settings plus normal-space bounds.
                IntensityLogXConversion logX = new IntensityLogXConversion();
                logX.Base = conversion;
                logX.XMinNormal = xAxis.LogToNormal(conversion.XMinimum);
                double xMaxNormal = xAxis.LogToNormal(xMax);
                logX.XNormalRange = xMaxNormal - logX.XMinNormal;
                // PixelWidth is the full plot width minus one and ignores the segment bounds
                // chosen above.
                logX.PixelWidth = chart.ChartWidth - 1 - m_iMarginLeft - m_iMarginRight;

                if (xAxis.m_bReversed)
                {
                    // Reversal is expressed by negating the normal range.
                    logX.XNormalRange = -logX.XNormalRange;
                }

                System.Threading.Tasks.Parallel.For(0, conversion.ColumnCount, ParallelSettings.Options, new Action<int>(logX.ConvertColumn));
            }
            else
            {
                // Otherwise the X pass is linear. In both cases the Y pass follows once the X pass
                // has finished.
                System.Threading.Tasks.Parallel.For(0, conversion.ColumnCount, ParallelSettings.Options, new Action<int>(conversion.ConvertLinearX));
            }

            // A linear Y pass finishes the conversion here.
            if (ScaleType.Linear == yAxis.m_scaleType)
            {
                System.Threading.Tasks.Parallel.For(0, conversion.ColumnCount, ParallelSettings.Options, new Action<int>(conversion.ConvertLinearY));
                return;
            }

            IntensityLogYConversion logY = new IntensityLogYConversion();
            logY.Base = conversion;
            logY.YMinNormal = yAxis.m_dMinimum_Mod;
            double yMaxNormal = yAxis.m_dMaximum_Mod;
            // YNormalRange is m_dMinimum_Mod minus m_dMaximum_Mod, negative for an ascending
            // range, much as YRatio is. Reversal negates it.
            logY.YNormalRange = logY.YMinNormal - yMaxNormal;
            logY.PixelHeight = height - 1;
            if (yAxis.m_bReversed)
                logY.YNormalRange = -logY.YNormalRange;

            // The logarithmic Y pass takes logY by value, including its own copy of conversion.
            System.Threading.Tasks.Parallel.For(0, conversion.ColumnCount, ParallelSettings.Options, new Action<int>(logY.ConvertColumn));
        }

        /// <summary>
        /// Converts double-precision XY points into result, reusing that array when its length
        /// matches. Null points or a null chart set result to null.
        /// </summary>
        internal void PointXYConvert(int AxisSegmentIndex, PointDouble2D[] points, float top, float height, double xMin, double xMax, AxisX xAxis, AxisY yAxis, ref RenderPointFloat[] result)
        {
            if (points == null || chart == null)
            {
                result = null;
                return;
            }

            int count = points.Length;
            if (result == null || result.Length != count)
            {
                result = new RenderPointFloat[count];
            }

            RenderPointFloat[] GraphXYRenderPointsSegment_tmp = result;

            double TmpXRatio = 0.0D;
            double TmpYRatio = 0.0D;
            // The X axis's graph-area mapping, when present, supplies pixels-per-value. Otherwise
            // the ratio comes from the plot width and xMax-xMin, and stays 0 when that range is
            // zero.
            AxisRangeMapping xAxisRange = xAxis.m_rangeGraphArea;
            double xRange = xMax - xMin;
            float xLeft = 0.0f;
            float xRight = 0.0f;

            // The pixel span is the current X segment's bounds when one exists, otherwise the
            // margins. The right edge is the last pixel inside, one less than the bound.
            if (xAxis.m_currentSegment != null)
            {
                xLeft = xAxis.m_currentSegment.Bounds.Left;
                xRight = xAxis.m_currentSegment.Bounds.Right - 1f;
            }
            else
            {
                xLeft = m_iMarginLeft;
                xRight = chart.ChartWidth - m_iMarginRight - 1;
            }

            if (xAxisRange != null)
            {
                TmpXRatio = xAxisRange.PixelsPerValue;
            }
            else if (xRange != 0.0)
            {
                TmpXRatio = (chart.ChartWidth - 1 - m_iMarginLeft - m_iMarginRight) / xRange;
            }

            // Reversal starts at xRight and negates the ratio.
            float xx = xLeft;
            if (xAxis.m_bReversed)
            {
                xx = xRight;
                TmpXRatio = -TmpXRatio;
            }

            // xRange is reused here to hold the Y range.
            xRange = yAxis.m_dMaximum - yAxis.m_dMinimum;
            if (xRange != 0.0)
            {
                TmpYRatio = (height - 1) / xRange;
            }

            // Y starts from the bottom row top+height-1, or from top with a negated ratio when
            // reversed.
            float yy = top + height - 1;
            if (yAxis.m_bReversed)
            {
                yy = top;
                TmpYRatio = -TmpYRatio;
            }
            double iMin = yAxis.m_dMinimum;

            if (xAxis.IsSegmented())
            {
                // Use the value range of the current axis segment.
                xMin = xAxis.m_currentSegment.Minimum;
                // The segment's value range replaces xMin/xMax only after TmpXRatio is fixed. It
                // changes the value subtracted from each point and the logarithmic range used in
                // GraphConvertXY.
                xMax = xAxis.m_currentSegment.Maximum;
            }

            if (ScaleType.Linear == xAxis.m_scaleType && ScaleType.Linear == yAxis.m_scaleType)
            {
                for (int iPoint = 0; iPoint < count; iPoint++)
                { // one point position
                    // Each coordinate passes through MathRoutines.LimitToFloatRange before the
                    // cast to float.
                    GraphXYRenderPointsSegment_tmp[iPoint].X = (float)MathRoutines.LimitToFloatRange(xx + (points[iPoint].m_X - xMin) * TmpXRatio);
                    GraphXYRenderPointsSegment_tmp[iPoint].Y = (float)MathRoutines.LimitToFloatRange(yy - (points[iPoint].m_Y - iMin) * TmpYRatio);
                }
                return;
            }

            // Non-linear scales go through GraphConvertXY with rounding on, so those results are
            // whole pixels, while the linear loop above keeps fractions.
            GraphConvertXY(points, height - 1, xMin, xMax, xAxis, yAxis, GraphXYRenderPointsSegment_tmp, TmpXRatio, TmpYRatio, xx, yy, true);
        }

        /// <summary>
        /// Returns a new array on every call and uses only the margins, not X axis segments. Null
        /// points or a null chart return null.
        /// </summary>
        internal RenderPointFloat[] PointXYConvert(PointDouble2D[] points, float top, float height, double xMin, double xMax, AxisX xAxis, AxisY yAxis)
        {
            if (points == null || chart == null)
            {
                return null;
            }

            int count = points.Length;
            RenderPointFloat[] GraphXYRenderPointsSegment_tmp = new RenderPointFloat[count];

            double TmpXRatio = 0.0D;
            double TmpYRatio = 0.0D;

            // The variable first holds the X range and then, from the next reuse on, the Y range.
            // A zero range leaves its ratio at 0.
            double nVectorLengthX = xMax - xMin;
            if (nVectorLengthX != 0)
            {
                TmpXRatio = (chart.ChartWidth - 1 - m_iMarginLeft - m_iMarginRight) / nVectorLengthX;
            }

            nVectorLengthX = yAxis.m_dMaximum - yAxis.m_dMinimum;
            if (nVectorLengthX != 0)
            {
                TmpYRatio = (height - 1) / nVectorLengthX;
            }
            // Reversed X starts at ChartWidth - m_iMarginRight with a negated ratio, and reversed
            // Y starts at top.
            float xx = m_iMarginLeft;
            float yy = top + height - 1;

            if (xAxis.m_bReversed)
            {
                xx = chart.ChartWidth - m_iMarginRight;
                TmpXRatio = -TmpXRatio;
            }
            if (yAxis.m_bReversed)
            {
                yy = top;
                TmpYRatio = -TmpYRatio;
            }
            double iMin = yAxis.m_dMinimum;

            if (ScaleType.Linear == xAxis.m_scaleType && ScaleType.Linear == yAxis.m_scaleType)
            {
                for (int iPoint = 0; iPoint < count; iPoint++)
                { // one point position
                    GraphXYRenderPointsSegment_tmp[iPoint].X = xx + (float)((points[iPoint].m_X - xMin) * TmpXRatio);
                    GraphXYRenderPointsSegment_tmp[iPoint].Y = yy - (float)((points[iPoint].m_Y - iMin) * TmpYRatio);
                }
            }
            else
            {
                // Mixed or logarithmic scales are handed to GraphConvertXY without rounding.
                GraphConvertXY(points, height - 1, xMin, xMax, xAxis, yAxis, GraphXYRenderPointsSegment_tmp, TmpXRatio, TmpYRatio, xx, yy, false);
            }
            return GraphXYRenderPointsSegment_tmp;
        }

        /// <summary>
        /// Converts each point axis by axis, choosing per axis between the caller's linear ratio
        /// and a logarithmic fraction. startingPointX and startingPointY are the caller's base
        /// coordinates, already moved for reversal.
        /// </summary>
        private void GraphConvertXY(PointDouble2D[] points, float yPixelRange, double xMin, double xMax, AxisX xAxis, AxisY yAxis, RenderPointFloat[] result, double scalingRatioX, double scalingRatioY, float startingPointX, float startingPointY, bool roundToInt = true)
        {
            float rangeXAxisLength = 0f;

            // The logarithmic X width is the current segment's pixel width when there is one,
            // otherwise the plot width minus one.
            if (xAxis.m_currentSegment != null)
            {
                rangeXAxisLength = xAxis.m_currentSegment.Bounds.Width;
            }
            else
            {
                rangeXAxisLength = chart.ChartWidth - 1 - m_iMarginLeft - m_iMarginRight;
            }

            // X normal bounds come from LogToNormal of xMin and xMax, and negating the length on a
            // reversed axis sends positions leftward from the start.
            double xMinNormal = xAxis.LogToNormal(xMin);
            double xNormalVectorLength = xAxis.LogToNormal(xMax) - xMinNormal;

            if (xAxis.m_bReversed)
            {
                xNormalVectorLength = -xNormalVectorLength;
            }

            // Y normal bounds come from the axis's *_Mod fields, and reversal negates the length
            // in the same way as for X.
            double yMinimum = yAxis.m_dMinimum;
            double yMinNormal = yAxis.m_dMinimum_Mod;
            double yNormalVectorLength = yAxis.m_dMaximum_Mod - yMinNormal;

            if (yAxis.m_bReversed)
            {
                yNormalVectorLength = -yNormalVectorLength;
            }

            bool isLinearX = xAxis.m_scaleType == ScaleType.Linear;
            bool isLinearY = yAxis.m_scaleType == ScaleType.Linear;

            int iPoints = points.Length;

            for (int iPoint = 0; iPoint < iPoints; iPoint++)
            { // one point position
                if (isLinearX)
                {
                    result[iPoint].X = startingPointX + (float)((points[iPoint].m_X - xMin) * scalingRatioX);
                }
                else
                {
                    // The logarithmic X position is the point's LogToNormal fraction of the normal
                    // length times the pixel width, added to the start.
                    result[iPoint].X = startingPointX + (float)((xAxis.LogToNormal(points[iPoint].m_X) - xMinNormal) * rangeXAxisLength / xNormalVectorLength);
                }

                if (isLinearY)
                {
                    result[iPoint].Y = startingPointY - (float)((points[iPoint].m_Y - yMinimum) * scalingRatioY);
                }
                else
                {
                    // The logarithmic Y fraction is scaled by yPixelRange, which callers pass as
                    // height-1, and subtracted from the starting row.
                    result[iPoint].Y = startingPointY - (float)((yAxis.LogToNormal(points[iPoint].m_Y) - yMinNormal) * yPixelRange / yNormalVectorLength);
                }

                // With rounding on, both coordinates are snapped to whole pixels through
                // MathRoutines.RoundToInt.
                if (roundToInt)
                {
                    result[iPoint].X = MathRoutines.RoundToInt(result[iPoint].X);
                    result[iPoint].Y = MathRoutines.RoundToInt(result[iPoint].Y);
                }
            }
        }

        /// <summary>
        /// Converts an amount of pixels to a length in user coordinates on <paramref name="axis"/>.
        /// </summary>
        /// <param name="axis">XY axis where conversion will be done.</param>
        /// <param name="pixelsX">Pixel count to convert when the axis is an X axis.</param>
        /// <param name="pixelsY">Pixel count to convert when the axis is a Y axis.</param>
        /// <param name="graphAreaSize">X axis size in pixels, or the graph width when not positive.</param>
        /// <param name="userRange">X axis value range, or the axis range when negative.</param>
        /// <returns>Length in user coordinates, negated on reversed axes.</returns>
        internal double UserCoordToPixelLength(AxisXYBase axis, int pixelsX, int pixelsY, int graphAreaSize = -1, double userRange = -1)
        {
            // An axis that is neither AxisY nor AxisX returns 0.
            double result = 0.0D;
            //Y axis.
            if (axis is AxisY)
            {
                // Pixels on a Y axis are scaled by range/(height-1) of the axis's own graph
                // segment. Example: segment height 201 and range 0..100 give 0.5 per pixel, so 10
                // pixels come to 5.
                double yScalingRatio = 0.0;

                ((axis as AxisY))
                    .GetGraphSegmentTopAndHeight(out float segmentTop, out float segmentHeight);
                double yHeight = segmentHeight - 1;
                // A segment height of 1 makes yHeight zero and the result 0.
                if (yHeight != 0.0)
                    yScalingRatio = (axis.m_dMaximum - axis.m_dMinimum) / yHeight;

                result = pixelsY * yScalingRatio;
                // Reversed axes return the length negated.
                if (axis.m_bReversed)
                {
                    result = -result;
                }
            }
            //X axis.
            else if (axis is AxisX)
            {
                // The X branch needs the chart for the default width and returns 0 without it. The
                // Y branch does not check it.
                if (chart == null)
                {
                    return 0;
                }

                double xScalingRatio = 0.0;
                double xWidth = 0.0;
                // A positive graphAreaSize overrides the plot width minus one, and a userRange of
                // zero or more overrides the axis range. Example: graphAreaSize 700 and userRange
                // 35 give 0.05 per pixel.
                if (0 < graphAreaSize)
                {
                    xWidth = graphAreaSize;
                }
                else
                {
                    xWidth = chart.ChartWidth - 1 - m_iMarginLeft - m_iMarginRight;
                }
                if (xWidth != 0.0)
                {
                    //Custom scaling.
                    if (0.0 <= userRange)
                    {
                        xScalingRatio = userRange / xWidth;
                    }
                    else
                    {
                        //Normal scaling.
                        xScalingRatio = (axis.m_dMaximum - axis.m_dMinimum) / xWidth;
                    }
                }

                // pixelsX is scaled the same way as the Y branch, and the result is negated on a
                // reversed axis.
                result = pixelsX * xScalingRatio;
                if (axis.m_bReversed)
                {
                    result = -result;
                }
            }

            return result;
        }

        /// <summary>
        /// Creates instance of <see cref="GraphSegmentInfo"/> class initialized to the graph layout.
        /// </summary>
        /// <returns>GraphSegmentInfo object with layout initialized.</returns>
        [Description("Gets graph segment info (in PX).")]
        public GraphSegmentInfo GetGraphSegmentInfo()
        {
            GraphSegmentInfo segmentInfo = new GraphSegmentInfo();

            // Without a chart or Y axes the freshly constructed info is returned unfilled.
            if (chart == null || m_listYAxes == null || m_listYAxes.Count < 1)
            {
                return segmentInfo;
            }

            // With no axis layout object, the layout counts as Layered with zero defined segments.
            YAxesLayout yAxesLayout = YAxesLayout.Layered;
            int iSegments = 0;
            if (m_axisLayout != null)
            {
                yAxesLayout = m_axisLayout.m_YAxesLayout;
                if (m_axisLayout.m_listYAxisSegments != null)
                {
                    iSegments = m_axisLayout.m_listYAxisSegments.Count;
                }
            }

            // The segment count depends on the layout: Stacked uses the number of Y axes, Layered
            // uses 1, and Segmented keeps the number of defined segments.
            if (yAxesLayout == YAxesLayout.Stacked)
            {
                iSegments = m_listYAxes.Count;
            }
            else if (yAxesLayout == YAxesLayout.Layered)
            {
                iSegments = 1;
            }

            // Graph area height and first segment top.
            segmentInfo.GraphHeight = chart.ChartHeight - m_iMarginBottom - m_iMarginTop;
            segmentInfo.FirstSegmentTop = m_iMarginTop;

            // The Y axis count, as a float, drives the Layered and Stacked branches below.
            float iSegments3DvAxeSize_B = m_listYAxes.Count;
            segmentInfo.SegmentCount = 1;

            // A first axis with a non-positive graph top or a negative axis position triggers
            // ResetYSegmentLayout before any axis layout fields are read.
            if (m_listYAxes[0].m_fGraphTop <= 0 || m_listYAxes[0].m_fAxisPosition < 0)
            {
                ResetYSegmentLayout();
            }

            // Y-axis segment count is number of Y Axes count.
            if (yAxesLayout == YAxesLayout.Layered)
            {
                // In Layered mode each Y axis gets its own entry, taken from that axis's graph top
                // and height.
                segmentInfo.SegmentCount = (int)iSegments3DvAxeSize_B;
                segmentInfo.SegmentTops = new float[segmentInfo.SegmentCount];
                segmentInfo.SegmentBottoms = new float[segmentInfo.SegmentCount];

                for (int i = 0; i < segmentInfo.SegmentCount; i++)
                {
                    segmentInfo.SegmentTops[i] = m_listYAxes[i].m_fGraphTop;
                    segmentInfo.SegmentBottoms[i] = segmentInfo.SegmentTops[i] + m_listYAxes[i].m_fGraphHeight;
                }
            }
            // Y-axis segment count is 1.
            else if ((yAxesLayout == YAxesLayout.Segmented && iSegments <= 1)
                    || (yAxesLayout == YAxesLayout.Stacked && iSegments3DvAxeSize_B <= 1))
            {
                // In the single-segment case SegmentCount stays 1. The top is the top margin when
                // no segments are defined, otherwise the first axis's graph top, and the bottom is
                // always the top margin plus the first axis's graph height.
                if (iSegments == 0)
                {
                    // No segments defined - just one bigger.
                    segmentInfo.SegmentTops = new float[] { m_iMarginTop };
                }
                else
                {
                    // one segment defined.
                    segmentInfo.SegmentTops = new float[] { m_listYAxes[0].m_fGraphTop };
                }

                segmentInfo.SegmentBottoms = new float[] { segmentInfo.FirstSegmentTop + m_listYAxes[0].m_fGraphHeight };
            }
            // Y-axis segment count is number of Y axes - each Y-axis has its own graph segment area.
            else if (yAxesLayout == YAxesLayout.Stacked)
            {
                // In Stacked mode there is one segment per Y axis, in list order.
                segmentInfo.SegmentCount = (int)iSegments3DvAxeSize_B;
                segmentInfo.SegmentTops = new float[segmentInfo.SegmentCount];
                segmentInfo.SegmentBottoms = new float[segmentInfo.SegmentCount];

                int temp3 = segmentInfo.SegmentCount - 1;
                for (int i = 0; i < temp3 + 1; i++)
                {
                    segmentInfo.SegmentTops[i] = m_listYAxes[i].m_fGraphTop;
                    segmentInfo.SegmentBottoms[i] = segmentInfo.SegmentTops[i] + m_listYAxes[i].m_fGraphHeight;
                }
            }
            // Y-axis layout mode is segmented so every graph segment is unique.
            else if (yAxesLayout == YAxesLayout.Segmented)
            {
                // In Segmented mode the defined segments are copied with their own tops and
                // heights.
                segmentInfo.SegmentCount = iSegments;
                segmentInfo.SegmentTops = new float[iSegments];
                segmentInfo.SegmentBottoms = new float[iSegments];

                for (int i = 0; i < iSegments; i++)
                {
                    segmentInfo.SegmentTops[i] = m_axisLayout.m_listYAxisSegments[i].m_fTop;
                    segmentInfo.SegmentBottoms[i] = segmentInfo.SegmentTops[i] + m_axisLayout.m_listYAxisSegments[i].m_fHeight;
                }

                segmentInfo.FirstSegmentTop = m_axisLayout.m_listYAxisSegments[0].m_fTop;
            }

            // FirstSegmentTop is finally set to the first segment's top, overriding the top margin
            // assigned earlier.
            if (segmentInfo.SegmentTops.Length != 0)
            {
                segmentInfo.FirstSegmentTop = segmentInfo.SegmentTops[0];
            }

            return segmentInfo;
        }

        internal partial struct IntensityConversion
        {
            /// <summary>
            /// Per-call settings shared by the intensity conversion passes. Ratios and steps carry
            /// the reversal sign, so the routines never test direction themselves.
            /// </summary>
            public int RowCount;
            public IntensityPoint[,] Points;
            public double XMinimum;
            public IntensityRenderPoint[][] RenderPoints;
            public int ColumnCount;
            /// <summary>
            /// XRatio is pixels per X unit, negative when the X axis is reversed.
            /// </summary>
            public double XRatio;
            public bool YReversed;
            /// <summary>
            /// YRatio is (height-1)/(min-max) with its sign flipped again when YReversed is set.
            /// </summary>
            public double YRatio;
            public float StartX;
            /// <summary>
            /// StepX is the column pixel step, negated together with XRatio on reversal.
            /// </summary>
            public double StepX;
            /// <summary>
            /// BottomY is the Y base row: the bottom row, or top when reversed.
            /// </summary>
            public float BottomY;
            public double YMinimum;
            public bool Fill;
            public IntensitySeriesBase Series;
            public bool Wireframe;
            public uint ClearColor;
            public AxisX XAxis;
            public AxisY YAxis;
        }

        internal partial struct IntensityLogXConversion
        {
            /// <summary>
            /// Base is a copy of the settings taken when it is assigned, not a reference to the
            /// caller's struct.
            /// </summary>
            public IntensityConversion Base;
            public double XMinNormal;
            public double PixelWidth;
            /// <summary>
            /// XNormalRange is the LogToNormal span of the X range, negated when the X axis is
            /// reversed.
            /// </summary>
            public double XNormalRange;
        }

        internal partial struct IntensityLogYConversion
        {
            public IntensityConversion Base;
            public double YMinNormal;
            public float PixelHeight;
            /// <summary>
            /// YNormalRange is m_dMinimum_Mod minus m_dMaximum_Mod, negated when the Y axis is
            /// reversed. PixelHeight is height minus one.
            /// </summary>
            public double YNormalRange;
        }
    }
}

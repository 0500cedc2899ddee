/*
 * Converts chart values to pixel coordinates for an XY view and applies zoom about a cursor point.
 * DoZoomByFactor works out new pending ranges (m_dBeforeZoomMin/Max) for each zoom-enabled axis
 * under or near the cursor. It then hands those ranges to CheckAndHandleValueChangingByDrag, fires
 * range callbacks and requests a redraw once the chart's shared update counter returns to zero.
 * The conversion methods map value arrays to screen points for linear, logarithmic or mixed axes,
 * and for reversed axes. rjsig fills intensity vertices row by row in parallel through builder
 * objects. PixelRangeToValueRange goes the other way, turning a pixel distance into a value
 * distance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using System.Collections.Concurrent;
using System.Xml.Linq;
using System.Windows.Media.TextFormatting;

namespace ElvaRo.WPF.Charting.Views.ViewXY
{
    public partial class ViewXY : View2D
    {
        #region Further internal methods

        /// <summary>
        /// Zooms and pans middle mouse button coordinates in to: zoomfactor, zoomfactor
        /// </summary>
        /// <param name="zoomOutCoord"></param>
        /// <param name="zoomfactor"></param>
        internal void DoZoomByFactor(PointInt zoomOutCoord, double zoomfactor, bool zoomXAxes, bool zoomYAxes, bool moveOnlyMode, bool alignedIntervals)
        {
            // Subtracted from the far-edge distances (distanceFromRight, distRight) and from the
            // segment height in the linear formulas below; the logarithmic X path does not use it.
            int debugOffset = 1;


            if (m_Chart == null) return;

            // This is called before the bounds test, so it runs even when the cursor is outside
            // the zoomable area and nothing else happens.
            setAxisMinMax(m_listXAxes, m_listYAxes);

            // Zooming happens only when the point is strictly inside the area left by the four
            // margins, with rbixd and rbixc as the far edges; a point exactly on a margin edge is
            // ignored.
            if (zoomOutCoord.X > m_iMarginLeft && zoomOutCoord.X < m_Chart.rbixd - m_iMarginRight && zoomOutCoord.Y > m_iMarginTop && zoomOutCoord.Y < m_Chart.rbixc - m_iMarginBottom)
            {
                // The clamp keeps 1.0 / zoomfactor finite: zero or negative factors become 0.001,
                // which widens a range at most a thousandfold.
                if (zoomfactor < 0.001) zoomfactor = 0.001;

                bool renderingStarted = false;
                lock (m_Chart.m_updateLock)
                {
                    // The counter is raised for the whole zoom and lowered at the end. RequestInvalidate runs
                    // only when it drops back to zero, so nested calls leave it to the outermost
                    // one.
                    m_Chart.m_iUpdateCount++;
                }
                renderingStarted = true;


                // X-aksit
                if (zoomXAxes)
                {
                    // A null X axis list is treated as empty.
                    foreach (AxisX ax in m_listXAxes ?? Enumerable.Empty<AxisX>())
                    {
                        if (ax.m_bZoomingEnabled)
                        {
                            // The pending range is seeded with the current one, so an axis whose
                            // conversions below fail (no segment, NaN) is passed on with its range
                            // unchanged.
                            ax.m_dBeforeZoomMin = ax.m_dMinimum;
                            ax.m_dBeforeZoomMax = ax.m_dMaximum;


                            // Only axes with a segment under the cursor are zoomed; a null result
                            // keeps the seeded range.
                            AxisRange seg = ax.FindSegment(zoomOutCoord.X, zoomOutCoord.Y, 0, false);
                            if (seg != null)
                            {
                                {
                                    double left, right;
                                    if (ax.m_scaleType == ScaleType.Linear)
                                    {
                                        double newCoord = 0;
                                        // newCoord is the value under the cursor; it stays fixed
                                        // on screen while the range shrinks or grows around it.
                                        ax.CoordToValuePx(zoomOutCoord.X, out newCoord);
                                        if (!Double.IsNaN(newCoord))
                                        {
                                            // Example: editorWidth 400 with the cursor 100 px from
                                            // the left gives distanceFromRight 400 - 100 - 1 =
                                            // 299.
                                            int editorWidth = m_Chart.rbixd - m_Chart.rbixo - m_Chart.rbixp;
                                            int distanceFromLeft = zoomOutCoord.X - m_Chart.rbixo;
                                            int distanceFromRight = m_Chart.rbixd - m_Chart.rbixp - zoomOutCoord.X - debugOffset;


                                            // With scale breaks a value range cannot be scaled
                                            // directly, so the new edges are found in pixel space
                                            // and converted back through the breaks.
                                            if (ax.HasEnabledScaleBreaks())
                                            {
                                                // by-segment zooming mode

                                                double startSegment = 1.0 / zoomfactor * editorWidth;

                                                // startSegment is the pixel width after zoom; the
                                                // cursor's share of it on each side keeps the same
                                                // left/right proportion as before.
                                                int fullLeft = (int)(zoomOutCoord.X - startSegment * distanceFromLeft / editorWidth);
                                                int fullRight = (int)(zoomOutCoord.X + startSegment * distanceFromRight / editorWidth);

                                                double newMinimum = ax.CoordToValueWithBreaks(fullLeft);
                                                double newMaximum = ax.CoordToValueWithBreaks(fullRight);

                                                // If either edge converts to NaN, the seeded range
                                                // is kept; otherwise the two values are ordered so
                                                // that min is below max.
                                                if (!Double.IsNaN(newMinimum) && !Double.IsNaN(newMaximum))
                                                {
                                                    if (newMinimum < newMaximum)
                                                    {
                                                        ax.m_dBeforeZoomMin = newMinimum;
                                                        ax.m_dBeforeZoomMax = newMaximum;
                                                    }
                                                    else
                                                    {
                                                        ax.m_dBeforeZoomMin = newMaximum;
                                                        ax.m_dBeforeZoomMax = newMinimum;
                                                    }
                                                }

                                            }
                                            else
                                            {
                                                // Example: range 0..100, zoomfactor 2, cursor value
                                                // 25, editorWidth 400, distances 100 and 299 give
                                                // startSegment 50, min 25 - 50*100/400 = 12.5 and
                                                // max 25 + 50*299/400 = 62.375.
                                                double segmentRange = ax.m_dMaximum - ax.m_dMinimum;
                                                double startSegment = 1.0 / zoomfactor * segmentRange;

                                                // On a reversed axis larger values lie to the left,
                                                // so the two pixel distances swap roles.
                                                if (!ax.m_bReversed)
                                                {
                                                    ax.m_dBeforeZoomMin = newCoord - startSegment * distanceFromLeft / editorWidth;
                                                    ax.m_dBeforeZoomMax = newCoord + startSegment * distanceFromRight / editorWidth;
                                                }
                                                else
                                                {
                                                    ax.m_dBeforeZoomMin = newCoord - startSegment * distanceFromRight / editorWidth;
                                                    ax.m_dBeforeZoomMax = newCoord + startSegment * distanceFromLeft / editorWidth;
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Logarithmic axes: the pixel distances to each edge are
                                        // scaled by 1/zoomfactor and the resulting pixel positions
                                        // are converted to values, so the zoom is even in log
                                        // space.
                                        int distanceFromLeft = zoomOutCoord.X - m_Chart.rbixo;
                                        int distanceFromRight = m_Chart.rbixd - m_Chart.rbixp - zoomOutCoord.X;
                                        double distanceL = 1.0 / zoomfactor * distanceFromLeft;
                                        double distanceR = 1.0 / zoomfactor * distanceFromRight;

                                        ax.CoordToValuePx(zoomOutCoord.X - (int)distanceL, out left);
                                        ax.CoordToValuePx(zoomOutCoord.X + (int)distanceR, out right);

                                        if (!Double.IsNaN(left) && !Double.IsNaN(right))
                                        {
                                            // Pixel-to-value gives left < right only when not
                                            // reversed; on a reversed axis they are swapped so the
                                            // minimum is the smaller value.
                                            if (!ax.m_bReversed)
                                            {
                                                ax.m_dBeforeZoomMin = left;
                                                ax.m_dBeforeZoomMax = right;
                                            }
                                            else
                                            {
                                                ax.m_dBeforeZoomMin = right;
                                                ax.m_dBeforeZoomMax = left;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }


                // Y-aksit
                if (zoomYAxes)
                {
                    // Every zoom-enabled Y axis is zoomed about its own centre when Alt zoom is
                    // not active, the layout is Stacked or Segmented, this is not move-only mode
                    // and there are at least two Y axes; otherwise only the axes in the segment
                    // under the cursor are zoomed about the cursor.
                    if (!(m_zoomPanOptions.m_bAltEnabled && (m_Chart.GetModifierKeys() & ElvaRo.Common.InternalEnums.ModKeys.Alt) != 0) &&
                        (m_axisLayout.m_YAxesLayout == YAxesLayout.Stacked ||
                         m_axisLayout.m_YAxesLayout == YAxesLayout.Segmented) &&
                        !moveOnlyMode &&
                        (m_listYAxes != null ? m_listYAxes.Count : 0) > 1)
                    {
                        foreach (AxisY ay in m_listYAxes)
                        {
                            if (ay.m_bZoomingEnabled)
                            {
                                if (ay.m_scaleType == ScaleType.Linear)
                                {
                                    // Example: range 0..10 with zoomfactor 2 gives center 5 and
                                    // halfrange 2.5, so the new range is 2.5..7.5.
                                    double center = (ay.m_dMinimum + ay.m_dMaximum) / 2;
                                    double halfrange = (ay.m_dMaximum - ay.m_dMinimum) / zoomfactor / 2;
                                    ay.m_dBeforeZoomMin = center - halfrange;
                                    ay.m_dBeforeZoomMax = center + halfrange;
                                }
                                else
                                {
                                    // For non-linear axes the centre zoom is done in pixel space:
                                    // both ends become coordinates, move symmetrically toward
                                    // their midpoint, and are converted back to values.
                                    float newMinCoord = ay.ValueToCoord(ay.m_dMinimum);
                                    float newMaxCoord = ay.ValueToCoord(ay.m_dMaximum);
                                    float center = (newMinCoord + newMaxCoord) / 2;
                                    float halfrange = (float)(Math.Abs((newMaxCoord - newMinCoord) / 2) / zoomfactor);
                                    // Which pixel end becomes the minimum depends on whether
                                    // higher values are drawn upward or downward.
                                    if (ay.m_bReversed)
                                    {
                                        newMinCoord = center - halfrange;
                                        newMaxCoord = center + halfrange;
                                    }
                                    else
                                    {
                                        newMinCoord = center + halfrange;
                                        newMaxCoord = center - halfrange;
                                    }

                                    double newMinimum, newMaximum;
                                    ay.CoordToValue(newMinCoord, out newMinimum);
                                    ay.CoordToValue(newMaxCoord, out newMaximum);
                                    ay.m_dBeforeZoomMin = newMinimum;
                                    ay.m_dBeforeZoomMax = newMaximum;
                                }
                            }
                        }
                    }
                    else
                    {
                        // A cursor exactly on a boundary shared by two segments matches both, and
                        // the axes of both are zoomed.
                        for (int i = 0; i < rblum.SegmentCount; ++i)
                        {
                            float top = rblum.SegmentTops[i];
                            float height = rblum.SegmentBottoms[i] - top;
                            if (zoomOutCoord.Y >= top && zoomOutCoord.Y <= rblum.SegmentBottoms[i])
                            {
                                // A null axis list for the segment is treated as empty.
                                IList<AxisY> yAxes = GetYAxesInSegment(i);
                                foreach (AxisY yAx in yAxes ?? Enumerable.Empty<AxisY>())
                                {
                                    if (yAx.m_bZoomingEnabled)
                                    {
                                        if (yAx.m_scaleType == ScaleType.Linear)
                                        {
                                            // Example: top 0, height 101, cursor at 25 over a
                                            // 0..100 axis (value 75), zoomfactor 2: startSegment
                                            // 50, distLeft 25, distRight 75, so min = 75 -
                                            // 50*75/100 = 37.5 and max = 75 + 50*25/100 = 87.5.
                                            double center = yAx.CoordToValue(zoomOutCoord.Y, top, height);
                                            double range = yAx.m_dMaximum - yAx.m_dMinimum;
                                            double startSegment = 1.0 / zoomfactor * range;
                                            double distLeft = zoomOutCoord.Y - top;
                                            double distRight = top + height - debugOffset - zoomOutCoord.Y;

                                            // Screen Y grows downward, so when not reversed the
                                            // distance to the bottom scales the lower limit and
                                            // the distance to the top scales the upper limit.
                                            if (!yAx.m_bReversed)
                                            {
                                                yAx.m_dBeforeZoomMin = center - startSegment * distRight / ((double)height - debugOffset);
                                                yAx.m_dBeforeZoomMax = center + startSegment * distLeft / ((double)height - debugOffset);
                                            }
                                            else
                                            {
                                                yAx.m_dBeforeZoomMin = center - startSegment * distLeft / ((double)height - debugOffset);
                                                yAx.m_dBeforeZoomMax = center + startSegment * distRight / ((double)height - debugOffset);
                                            }
                                        }
                                        else
                                        {
                                            // Non-linear Y: the pixel distances to the segment
                                            // edges shrink by 1/zoomfactor and those pixels are
                                            // converted back to values.
                                            double center = yAx.CoordToValue(zoomOutCoord.Y, top, height);
                                            double distLeft = zoomOutCoord.Y - top;
                                            double distRight = top + height - debugOffset - zoomOutCoord.Y;
                                            double zoomL = 1.0 / zoomfactor * distLeft;
                                            double zoomR = 1.0 / zoomfactor * distRight;
                                            double min = yAx.CoordToValue((float)(zoomOutCoord.Y - zoomL), top, height);
                                            double max = yAx.CoordToValue((float)(zoomOutCoord.Y + zoomR), top, height);

                                            // The pixel above the cursor gives the larger value on
                                            // a non-reversed axis, so min and max are swapped.
                                            if (!yAx.m_bReversed)
                                            {
                                                yAx.m_dBeforeZoomMin = max;
                                                yAx.m_dBeforeZoomMax = min;
                                            }
                                            else
                                            {
                                                yAx.m_dBeforeZoomMin = min;
                                                yAx.m_dBeforeZoomMax = max;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }


                // renderingStarted is already true at this point, so this block runs on every zoom
                // that passes the bounds test.
                if (renderingStarted == true)
                {
                    // The lists passed on are fresh copies, so CheckAndHandleValueChangingByDrag works on lists that are
                    // separate from m_listXAxes and m_listYAxes.
                    CheckAndHandleValueChangingByDrag(m_listXAxes  != null ? new List<AxisX>(m_listXAxes) : null, m_listYAxes != null ? new List<AxisY>(m_listYAxes) : null, true, alignedIntervals);
                    // Range callbacks and CheckAndHandleValueChanged run only when rjseu is false.
                    if (!rjseu)
                    {
                        fireRangeCallbacks(m_listXAxes, m_listYAxes);
                        CheckAndHandleValueChanged();
                    }

                    // Apu-tekstin uusiminen.
                    if (m_autoLabelLocator != null) m_autoLabelLocator.FullRecalculatePositions();

                    // The zoom ends in the Finishing state; ResetZoomPanState returns it to None.
                    ZoomPanStateInternal = ZoomPanState.Finishing;
                }



                lock (m_Chart.m_updateLock)
                {
                    // The decrement pairs with the increment at the start, so the count is the
                    // same after the zoom as before it.
                    m_Chart.m_iUpdateCount--;
                }

                // Only the call that brings the counter to zero requests the redraw.
                if (m_Chart.m_iUpdateCount == 0)
                {
                    m_Chart.RequestInvalidate();
                }
            }
        }

        /// <summary>
        /// The base state is cleared first, then the view's own zoom/pan state.
        /// </summary>
        internal override void ResetZoomPanState()
        {
            base.ResetZoomPanState();

            // The base reset runs first, then ZoomPanStateInternal is set to rjopa. The zoom sets it to rjryn.
            ZoomPanStateInternal = ZoomPanState.None;
        }

        /// <summary>
        /// rjsie maps one value pair to a screen point. X comes from the axis's own ValueToCoordPx.
        /// Y is computed here against the given segment top and height. If there is no chart, both
        /// coordinates are NaN.
        /// </summary>
        internal PointFloat rjsie(double dX, double dY, float yTop, float yHeight, AxisX xAxis, AxisY yAxis)
        {
            if (m_Chart == null) return new PointFloat(float.NaN, float.NaN);

            PointFloat pointFloat = new PointFloat();

            double blah = 0;

            pointFloat.X = xAxis.ValueToCoordPx(dX, false);
            if (yAxis.m_scaleType == ScaleType.Linear)
            {
                // A zero Y range leaves blah at 0, so every value maps to the baseline. Example:
                // top 10, height 101, range 0..50 gives blah 2, so dY 10 maps to 110 - 20 = 90, or
                // 10 + 20 = 30 when reversed.
                if (yAxis.m_dMaximum - yAxis.m_dMinimum != 0)
                    blah = (yHeight - 1) / (yAxis.m_dMaximum - yAxis.m_dMinimum);

                if (yAxis.m_bReversed)
                    pointFloat.Y = yTop -
                        (float)((dY - yAxis.m_dMinimum) * -blah);
                else
                    pointFloat.Y = yTop + yHeight - 1 -
                        (float)((dY - yAxis.m_dMinimum) * blah);
            }
            else
            {
                // Log Y uses the axis's cached log limits; LogClamp is applied to the value before
                // it is placed proportionally over yHeight - 1 pixels.
                if (yAxis.m_bReversed)
                    pointFloat.Y = yTop + (float)((yAxis.LogClamp(dY) - yAxis.m_dLogMinimum) * (yHeight - 1) /
                        (yAxis.m_dLogMaximum - yAxis.m_dLogMinimum));
                else
                    pointFloat.Y = yTop + yHeight - 1 - (float)((yAxis.LogClamp(dY) - yAxis.m_dLogMinimum) * (yHeight - 1) /
                        (yAxis.m_dLogMaximum - yAxis.m_dLogMinimum));
            }
            return pointFloat;
        }

        /// <summary>
        /// Returns an empty array, not null, when the input or the chart is missing. The pixel span
        /// is rbixd - 1 minus both margins, and results keep fractional pixels.
        /// </summary>
        internal ElvaRo.RenderingDefinitions.PointFloat[] ValuesToCoordsNonDPI(PointFloat[] intArray, float yTop, float yHeight, double xMin, double xMax, AxisX xAxis, AxisY yAxis)
        {
            if (intArray == null || m_Chart == null) return new ElvaRo.RenderingDefinitions.PointFloat[0];

            int count = intArray.Length;
            PointFloat[] pointFloat = new ElvaRo.WPF.Charting.PointFloat[count];
            double xDiff = 0;
            double yDiff = 0;
            // The fast path handles both axes being linear, with one scale per axis. Reversal is
            // folded in by moving the origin to the opposite edge and negating the scale.
            if (yAxis.m_scaleType == ScaleType.Linear && xAxis.m_scaleType == ScaleType.Linear)
            {
                // A zero value span leaves the scale 0 and collapses every point onto the origin
                // edge.
                if (xMax - xMin != 0)
                    xDiff = (m_Chart.rbixd - 1 - m_iMarginLeft - m_iMarginRight) / (xMax - xMin);
                if (yAxis.m_dMaximum - yAxis.m_dMinimum != 0)
                    yDiff = (yHeight - 1) / (yAxis.m_dMaximum - yAxis.m_dMinimum);

                float left = m_iMarginLeft;
                // Despite its name, right is the Y baseline: the bottom pixel normally, yTop when
                // the axis is reversed.
                float right = yTop + yHeight - 1;
                if (xAxis.m_bReversed)
                {
                    left = m_Chart.rbixd - m_iMarginRight;
                    xDiff = -xDiff;
                }
                if (yAxis.m_bReversed)
                {
                    right = yTop;
                    yDiff = -yDiff;
                }
                double min = yAxis.m_dMinimum;

                for (int i = 0; i < count; i++)
                {
                    pointFloat[i].X = left + (float)((intArray[i].X - xMin) * xDiff);
                    pointFloat[i].Y = right - (float)((intArray[i].Y - min) * yDiff);
                }
                return pointFloat.ToRenderingType();
            }

            // Mixed scales are converted one axis at a time: all X values first, then all Y
            // values.
            if (xAxis.m_scaleType == ScaleType.Linear)
            {
                if (xMax - xMin != 0)
                    xDiff = (m_Chart.rbixd - 1 - m_iMarginLeft - m_iMarginRight) / (xMax - xMin);
                if (xAxis.m_bReversed)
                    for (int i = 0; i < count; ++i)
                        pointFloat[i].X = (m_Chart.rbixd) - m_iMarginRight - (float)((intArray[i].X - xMin) * xDiff);
                else
                    for (int i = 0; i < count; ++i)
                        pointFloat[i].X = m_iMarginLeft + (float)((intArray[i].X - xMin) * xDiff);
            }
            else
            {
                // logMax holds the clamped log of xMin, the left reference of the log span;
                // logDiff is the log span up to xMax.
                double logMax = xAxis.LogClamp(xMin);
                double logDiff = xAxis.LogClamp(xMax) - logMax;
                if (xAxis.m_bReversed)
                    for (int i = 0; i < count; ++i)
                    {
                        double xVal = intArray[i].X;
                        pointFloat[i].X = m_Chart.rbixd - m_iMarginRight - (float)((xAxis.LogClamp(xVal) - logMax) * (m_Chart.rbixd - 1 - m_iMarginLeft - m_iMarginRight) / logDiff);
                    }
                else
                    for (int i = 0; i < count; ++i)
                    {
                        double xVal = intArray[i].X;
                        pointFloat[i].X = m_iMarginLeft + (float)((xAxis.LogClamp(xVal) - logMax) * (m_Chart.rbixd - 1 - m_iMarginLeft - m_iMarginRight) / logDiff);
                    }
            }

            if (yAxis.m_scaleType == ScaleType.Linear)
            {
                if (yAxis.m_dMaximum - yAxis.m_dMinimum != 0)
                    yDiff = (yHeight - 1) / (yAxis.m_dMaximum - yAxis.m_dMinimum);
                // Subtracting a product with -yDiff adds it, so reversed values grow downward from
                // yTop.
                if (yAxis.m_bReversed)
                {
                    for (int i = 0; i < count; ++i)
                    {
                        pointFloat[i].Y = (float)yTop - (float)((intArray[i].Y - yAxis.m_dMinimum) * -yDiff);
                    }
                }
                else
                    for (int i = 0; i < count; ++i)
                        pointFloat[i].Y = ((float)yTop + (float)yHeight - 1) - (float)((intArray[i].Y - yAxis.m_dMinimum) * yDiff);
            }
            else
            {
                // Log Y uses m_dLogMinimum/m_dLogMaximum from the axis instead of xMin/xMax-style
                // arguments.
                if (yAxis.m_bReversed)
                {
                    for (int i = 0; i < count; ++i)
                    {
                        double yVal = intArray[i].Y;
                        pointFloat[i].Y = yTop + (float)((yAxis.LogClamp(yVal) - yAxis.m_dLogMinimum) * (yHeight - 1) /
                            (yAxis.m_dLogMaximum - yAxis.m_dLogMinimum));
                    }
                }
                else
                {
                    for (int i = 0; i < count; ++i)
                    {
                        double yVal = intArray[i].Y;
                        pointFloat[i].Y = yTop + yHeight - 1 - (float)((yAxis.LogClamp(yVal) - yAxis.m_dLogMinimum) * (yHeight - 1) /
                            (yAxis.m_dLogMaximum - yAxis.m_dLogMinimum));
                    }
                }
            }
            return pointFloat.ToRenderingType();
        }

        /// <summary>
        /// Filling output array with resulting screen points based ofn values from intensityArray parameter
        /// </summary>
        /// <param name="intensityArray">Source array of intensity data</param>
        /// <param name="serie">Source serie</param>
        /// <param name="yTop">Top coordinate to render</param>
        /// <param name="yHeight">Height of rendering segment</param>
        /// <param name="xMin">Start value at X-AxisX</param>
        /// <param name="xMax">End value at X-AxisX</param>
        /// <param name="xAxis">Assigned X-AxisX</param>
        /// <param name="yAxis">Assigned Y-AxisY</param>
        /// <param name="dataOrder">Order in which data is stored inside source intensityArray</param>
        /// <param name="countAlongX">length of a given row</param>
        /// <param name="xyArray">Output screen coordinate point array to fill</param>
        /// <param name="transparentColor">Whether transparent color is used in the color scheme</param>
        internal void rjsig(ref global::ElvaRo.RenderingDefinitions.IntensityRenderingPoint[][] xyArray, IntensitySeriesBase serie, bool useArgb8888, bool transparentColor, IntensityGridValuesDataOrder dataOrder, int countAlongX, IntensityPoint[,] intensityArray, float yTop, float yHeight, double xMin, double xMax, AxisX xAxis, AxisY yAxis, int countAlongY, int countAlongX_specified)
        {
            // rjsig fills the intensity vertex array. One builder object carries every parameter
            // and scale, and its methods run per row under Parallel.For. The useArgb8888 flag goes
            // to UseDataColors and transparentColor goes to UseFixedColor.
            ViewXY.IntensityVertexBuilder AnonObj = new ViewXY.IntensityVertexBuilder();
            AnonObj.ColumnCount = countAlongX_specified;

            AnonObj.Data = intensityArray;

            AnonObj.MinX = xMin;
            AnonObj.RowCount = countAlongY;

            AnonObj.UseDataColors = useArgb8888;
            AnonObj.Series = serie;

            AnonObj.UseFixedColor = transparentColor;
            AnonObj.AxisX = xAxis;
            AnonObj.AxisY = yAxis;

            // Null data or chart clears the output; the builder settings above are then unused.
            if (AnonObj.Data == null || m_Chart == null)
            {
                xyArray = null;
                return;
            }

            // The output is reallocated when it is null or when its row count or first-row length
            // no longer matches. Only the outer array is created here, and its rows start null.
            if ((xyArray == null) || (xyArray.Length != AnonObj.RowCount)
                                          || (AnonObj.RowCount > 0 && xyArray[0].Length != AnonObj.ColumnCount))
            {
                xyArray = new global::ElvaRo.RenderingDefinitions.IntensityRenderingPoint[AnonObj.RowCount][];
            }

            AnonObj.Vertices = xyArray;

            AnonObj.ScaleX = 0;
            AnonObj.ScaleY = 0;

            // Default X scale: the margin-based pixel span over the X value range, or 0 if that
            // range is empty.
            if (xMax - AnonObj.MinX != 0)
            {
                AnonObj.ScaleX = (m_Chart.rbixd - 1 - m_iMarginLeft - m_iMarginRight) / (xMax - AnonObj.MinX);
            }
            if (AnonObj.AxisY.m_dMaximum - AnonObj.AxisY.m_dMinimum != 0)
            {
                // The divisor is min - max, so ScaleY is negative: with height 101 and range 0..50
                // it is 100 / -50 = -2. Higher values then go upward from the bottom offset.
                AnonObj.ScaleY = (yHeight - 1) / (AnonObj.AxisY.m_dMinimum - AnonObj.AxisY.m_dMaximum);
            }
            ViewXY.IntensityVertexBuilder closure = AnonObj;
            // The fixed colour is white; it is used when UseFixedColor is set.
            ElvaRo.RenderingDefinitions.ColorRD white = ElvaRo.RenderingDefinitions.ColorRD.White;
            closure.FixedColor = white.ToArgb();
            float left = m_iMarginLeft;
            float right = m_Chart.rbixd - m_iMarginRight;
            // With countAlongX zero and both m_activeAxisRange and m_segments present, the pixel span, scale and X
            // limits come from the axis instead of the margins. This must happen before the
            // reversal step, which negates whatever scale is set here.
            if ((countAlongX == 0)
                && (AnonObj.AxisX.m_activeAxisRange != null) && (AnonObj.AxisX.m_segments != null))
            {
                left = ((int)AnonObj.AxisX.m_activeAxisRange.DrawRectangle.Left);
                right = ((int)AnonObj.AxisX.m_activeAxisRange.DrawRectangle.Right);
                AnonObj.ScaleX = AnonObj.AxisX.m_segments.PageSettings0.XFactor;
                AnonObj.MinX = AnonObj.AxisX.m_activeAxisRange.Minimum;
                xMax = AnonObj.AxisX.m_activeAxisRange.Maximum;
            }
            AnonObj.OffsetX = left;
            AnonObj.LastRowShiftX = LightningChart.m_fTriangleEdgeInc;
            // Reversing X starts from the right edge, negates the scale and mirrors the last-row
            // shift.
            if (AnonObj.AxisX.m_bReversed)
            {
                AnonObj.OffsetX = right;
                AnonObj.ScaleX = -AnonObj.ScaleX;
                AnonObj.LastRowShiftX = -AnonObj.LastRowShiftX;
            }
            // Reversing Y starts from yTop and flips the negative scale to positive.
            AnonObj.ReverseY = AnonObj.AxisY.m_bReversed;
            AnonObj.OffsetY = (yTop + yHeight) - 1;
            if (AnonObj.AxisY.m_bReversed)
            {
                AnonObj.OffsetY = yTop;
                AnonObj.ScaleY = -AnonObj.ScaleY;
            }
            AnonObj.MinY = AnonObj.AxisY.m_dMinimum;

            // Both linear: BuildVertices does each whole row in one pass and the method ends.
            if ((AnonObj.AxisX.m_scaleType == ScaleType.Linear) && (AnonObj.AxisY.m_scaleType == ScaleType.Linear))
            {
                Parallel.For(0, AnonObj.RowCount, global::ElvaRo.LCMultiThreading.Options, new Action<int>(AnonObj.BuildVertices));
                return;
            }
            // The X values are built first, by the log builder or the linear one. The Y values
            // follow as a separate parallel pass over the same rows.
            if (AnonObj.AxisX.m_scaleType == ScaleType.Logarithmic)
            {
                ViewXY.ScaledXVertexBuilder AnonObj2 = new ViewXY.ScaledXVertexBuilder
                {
                    Builder = AnonObj
                };
                // Log X: AxisMin is the clamped log of MinX, Range is the log span to xMax and
                // Length is the margin-based pixel span. The span is negated when reversed so
                // values run leftward from OffsetX.
                AnonObj2.AxisMin = AnonObj2.Builder.AxisX.LogClamp(AnonObj2.Builder.MinX);
                double rjmxv = AnonObj2.Builder.AxisX.LogClamp(xMax);
                AnonObj2.Range = rjmxv - AnonObj2.AxisMin;
                AnonObj2.Length = m_Chart.rbixd - 1 - m_iMarginLeft - m_iMarginRight;
                if (AnonObj2.Builder.AxisX.m_bReversed)
                {
                    AnonObj2.Range = -AnonObj2.Range;
                }
                Parallel.For(0, AnonObj2.Builder.RowCount, global::ElvaRo.LCMultiThreading.Options, new Action<int>(AnonObj2.BuildXValues));
            }
            else
            {
                Parallel.For(0, AnonObj.RowCount, global::ElvaRo.LCMultiThreading.Options, new Action<int>(AnonObj.BuildXValues));
            }

            // Linear Y after log X: BuildYValues uses the ScaleY and OffsetY set above.
            if (AnonObj.AxisY.m_scaleType == ScaleType.Linear)
            {
                Parallel.For(0, AnonObj.RowCount, global::ElvaRo.LCMultiThreading.Options, new Action<int>(AnonObj.BuildYValues));
                return;
            }

            ViewXY.ScaledYVertexBuilder AnonObj3 = new ViewXY.ScaledYVertexBuilder
            {
                Builder = AnonObj
            };
            AnonObj3.AxisMin = AnonObj3.Builder.AxisY.m_dLogMinimum;
            double rjmxw = AnonObj3.Builder.AxisY.m_dLogMaximum;
            // The Y span is taken as m_dLogMinimum minus m_dLogMaximum, the opposite sign from the X span, and is
            // negated again when reversed.
            AnonObj3.Range = AnonObj3.AxisMin - rjmxw;
            // Length is one less than the segment height, matching the yHeight - 1 span used by
            // the linear scale.
            AnonObj3.Length = (yHeight - 1);
            if (AnonObj3.Builder.AxisY.m_bReversed)
            {
                AnonObj3.Range = -AnonObj3.Range;
            }
            Parallel.For(0, AnonObj3.Builder.RowCount, global::ElvaRo.LCMultiThreading.Options, new Action<int>(AnonObj3.BuildYValues));
        }


        /// <summary>
        /// rjsih writes rounded screen points into outPoints and reuses the array when its length
        /// already matches. Null points or a missing chart set it to null.
        /// </summary>
        internal void rjsih(int intCount, PointDouble2D[] point, float yTop, float yHeight, double xMin, double xMax, AxisX xAxis, AxisY yAxis, ref ElvaRo.RenderingDefinitions.PointFloat[] outPoints)
        {
            if (point == null || m_Chart == null)
            {
                outPoints = null;
                return;
            }

            int count = point.Length;
            if (outPoints == null || outPoints.Length != count)
                outPoints = new ElvaRo.RenderingDefinitions.PointFloat[count];

            double xDiff = 0;
            double yDiff = 0;
            // When the axis has active page settings, their XFactor is the X scale; otherwise the
            // scale is derived from the margins and xDelta.
            AxisPageSettings xTransform = xAxis.m_activePageSettings;
            double xDelta = xMin - xMax;

            float left = 0;
            float right = 0;
            // The X origin comes from the active range's draw rectangle when there is one, else
            // from the margins; the right edge is taken one pixel inside in both cases.
            if (xAxis.m_activeAxisRange != null)
            {
                left = xAxis.m_activeAxisRange.DrawRectangle.Left;
                right = xAxis.m_activeAxisRange.DrawRectangle.Right - 1;
            }
            else
            {
                left = m_iMarginLeft;
                right = m_Chart.rbixd - m_iMarginRight - 1;
            }

            if (xTransform != null)
            {
                xDiff = xTransform.XFactor;
            }
            else
            {
                if (xDelta != 0)
                    xDiff = (m_Chart.rbixd - 1 - m_iMarginLeft - m_iMarginRight) / xDelta;
            }

            // A reversed X axis starts from the right edge with the scale negated.
            float xStart = left;
            if (xAxis.m_bReversed)
            {
                xStart = right;
                xDiff = -xDiff;
            }
            // Zero Y range leaves yDiff at 0, placing every point on the baseline.
            double yDelta = yAxis.m_dMaximum - yAxis.m_dMinimum;
            if (yDelta != 0)
            {
                yDiff = (yHeight - 1) / yDelta;
            }
            float yStart = yTop + yHeight - 1;
            if (yAxis.m_bReversed)
            {
                yStart = yTop;
                yDiff = -yDiff;
            }
            double yMin = yAxis.m_dMinimum;

            // With scale breaks, xMin and xMax are replaced by the active range limits before the
            // point loop; xDiff has already been set by then.
            if (xAxis.HasEnabledScaleBreaks())
            {
                xMin = xAxis.m_activeAxisRange.Minimum;
                xMax = xAxis.m_activeAxisRange.Maximum;
            }

            if ((xAxis.m_scaleType == ScaleType.Linear) && (yAxis.m_scaleType == ScaleType.Linear))
            {
                for (int n = 0; n < count; n++)
                {
                    // This path rounds to whole pixels. ValuesToCoordsNonDPI keeps fractions.
                    outPoints[n].X = MathRoutines.RoundToInt(xStart + ((float)((point[n].X - xMin) * xDiff)));
                    outPoints[n].Y = MathRoutines.RoundToInt(yStart - ((float)((point[n].Y - yMin) * yDiff)));
                }
            }
            else
            {
                // yHeight - 1 is passed, so ConvertPointsToLogScreenCoords treats its yHeight as the pixel span already.
                PointFloat[] mixedPoints = new PointFloat[count];
                ConvertPointsToLogScreenCoords(point, yHeight - 1, xMin, xMax, xAxis, yAxis, mixedPoints, xDiff, yDiff, xStart, yStart);
                outPoints = mixedPoints.ToRenderingType();
            }
        }

        /// <summary>
        /// Fractional-pixel form for PointDouble2D input. Linear pairs are handled here, and other
        /// scale mixes go through ConvertPointsToLogScreenCoords with rounding turned off.
        /// </summary>
        internal ElvaRo.RenderingDefinitions.PointFloat[] ValuesToCoordsNonDPI(PointDouble2D[] point, float yTop, float yHeight, double xMin, double xMax, AxisX xAxis, AxisY yAxis)
        {
            // Null input gives null here, unlike the PointFloat[] form.
            if (point == null || m_Chart == null) return null;

            int count = point.Length;
            PointFloat[] pointFloat = new ElvaRo.WPF.Charting.PointFloat[count];
            double xDiff = 0;
            double yDiff = 0;

            // Example: an X span of 0..100 with rbixd - 1 minus the margins equal to 400 gives
            // xDiff 4, so x 25 lands 100 px past the left origin.
            double delta = xMax - xMin;
            if (delta != 0)
            {
                xDiff = (m_Chart.rbixd - 1 - m_iMarginLeft - m_iMarginRight) / delta;
            }
            delta = yAxis.m_dMaximum - yAxis.m_dMinimum;
            if (delta != 0)
            {
                yDiff = (yHeight - 1) / delta;
            }
            float left = m_iMarginLeft;
            // right is the Y baseline (segment bottom, or yTop when reversed), passed on as the
            // yTop parameter of the converter.
            float right = yTop + yHeight - 1;
            if (xAxis.m_bReversed)
            {
                left = m_Chart.rbixd - m_iMarginRight;
                xDiff = -xDiff;
            }
            if (yAxis.m_bReversed)
            {
                right = yTop;
                yDiff = -yDiff;
            }
            double yMin = yAxis.m_dMinimum;

            if ((xAxis.m_scaleType == ScaleType.Linear) && (yAxis.m_scaleType == ScaleType.Linear))
            {
                for (int i = 0; i < count; i++)
                {
                    pointFloat[i].X = left + (float)((point[i].X - xMin) * xDiff);
                    pointFloat[i].Y = right - (float)((point[i].Y - yMin) * yDiff);
                }
            }
            else
            {
                ConvertPointsToLogScreenCoords(point, yHeight - 1, xMin, xMax, xAxis, yAxis, pointFloat, xDiff, yDiff, left, right, false);
            }

            return pointFloat.ToRenderingType();
        }


        /// <summary>
        /// Converts each point per axis: linear axes use the given scale and origin, and
        /// logarithmic axes use log-span proportions. Here yTop is the Y baseline supplied by the
        /// caller and yHeight is already the pixel span. Output must be at least as long as point.
        /// </summary>
        private void ConvertPointsToLogScreenCoords(PointDouble2D[] point, float yHeight, double xMin, double xMax, AxisX xAxis, AxisY yAxis, PointFloat[] output, double xDiff, double yDiff, float xLeft, float yTop, bool round = true)
        {
            // The log X pixel span is the active range's draw rectangle width when present, else
            // rbixd - 1 minus the margins.
            float segWidth = 0;
            if (xAxis.m_activeAxisRange != null)
            {
                segWidth = xAxis.m_activeAxisRange.DrawRectangle.Width;
            }
            else
            {
                segWidth = m_Chart.rbixd - 1 - m_iMarginLeft - m_iMarginRight;
            }
            // Negating the log span on a reversed axis makes values run toward lower pixels from
            // xLeft.
            double xLogMin = xAxis.LogClamp(xMin);
            double xLogDiff = xAxis.LogClamp(xMax) - xLogMin;
            if (xAxis.m_bReversed)
            {
                xLogDiff = -xLogDiff;
            }
            double yMin = yAxis.m_dMinimum;
            double yLogMin = yAxis.m_dLogMinimum;
            double yLogDiff = yAxis.m_dLogMaximum - yLogMin;
            if (yAxis.m_bReversed)
            {
                yLogDiff = -yLogDiff;
            }

            bool isLinearX = xAxis.m_scaleType == ScaleType.Linear;
            bool isLinearY = yAxis.m_scaleType == ScaleType.Linear;
            for (int i = 0, pointsCount = point.Length; i < pointsCount; i++)
            {
                if (isLinearX)
                {
                    output[i].X = xLeft + (float)((point[i].X - xMin) * xDiff);
                }
                else
                {
                    // Example: log X from 1 to 1000 (log10 span 3) over 300 px puts 100 at xLeft +
                    // 2*300/3 = xLeft + 200, assuming LogClamp returns the base-10 log.
                    output[i].X = xLeft + (float)((xAxis.LogClamp(point[i].X) - xLogMin) * segWidth / xLogDiff);
                }

                if (isLinearY)
                {
                    output[i].Y = yTop - (float)((point[i].Y - yMin) * yDiff);
                }
                else
                {
                    // The subtraction draws larger values above the baseline; a reversed axis's
                    // negated log span sends them below it.
                    output[i].Y = yTop - (float)((yAxis.LogClamp(point[i].Y) - yLogMin) * yHeight / yLogDiff);
                }

                // Rounding is on by default; ValuesToCoordsNonDPI turns it off to keep fractional
                // pixels.
                if (round)
                {
                    output[i].X = MathRoutines.RoundToInt(output[i].X);
                    output[i].Y = MathRoutines.RoundToInt(output[i].Y);
                }
            }
        }

        /// <summary>
        /// Turns a pixel distance into a value distance on one axis. Y uses editorHeight and the
        /// graph segment height; X uses editorWidth and either branchOriginX or the margin-based
        /// span as the pixel length. The sign is flipped for reversed axes, and any other axis type
        /// returns 0.
        /// </summary>
        internal double PixelRangeToValueRange(AxisXYBase yxAxis, int editorWidth, int editorHeight, int branchOriginX = -1, double range = -1)
        {
            double difference = 0;

            if (yxAxis is AxisY)
            {
                double diff = 0;
                ((AxisY)yxAxis).GetGraphSegmentTopAndHeight(out float top, out float height);
                // Example: segment height 101 and range 0..50 give 0.5 per pixel, so editorHeight
                // 20 becomes a value distance of 10.
                double yAxisHeight = (double)height - 1;
                if (yAxisHeight != 0)
                    diff = (yxAxis.m_dMaximum - yxAxis.m_dMinimum) / yAxisHeight;
                difference = editorHeight * diff;
                if (yxAxis.m_bReversed)
                    difference = -difference;
            }
            else if (yxAxis is AxisX)
            {
                if (m_Chart == null) return 0;

                // X-selvitys
                double right = 0;
                // A positive branchOriginX replaces the computed pixel span; zero or the default
                // -1 uses rbixd - 1 minus the margins.
                if (0 < branchOriginX)
                {
                    right = branchOriginX;
                }
                else
                {
                    right = m_Chart.rbixd - 1 - m_iMarginLeft - m_iMarginRight;
                }
                double blah = 0;
                if (right != 0)
                {
                    // A non-negative range replaces the axis range. Example: span 400, range -1,
                    // axis 0..100 gives 0.25 per pixel, so editorWidth 40 becomes 10.
                    if (0 <= range)
                        blah = range / right;
                    else
                        blah = ((double)(yxAxis.m_dMaximum - yxAxis.m_dMinimum)) / right;
                }
                // If the pixel span is 0, blah stays 0 and the result is 0.
                difference = editorWidth * blah;
                if (yxAxis.m_bReversed)
                    difference = -difference;
            }
            return difference;
        }

        #endregion
    }
}

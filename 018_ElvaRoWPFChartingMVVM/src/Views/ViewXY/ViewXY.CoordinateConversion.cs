/*
 * Converts chart data values to screen pixels and pixel distances back to axis lengths, and zooms
 * the axes by a factor around a point. anapb copies each zoomable axis's current range into
 * m_dBeforeZoomMin/Max and narrows it around the cursor: X axes, then either all Y axes or only
 * those in the segment under the cursor. It then raises the before-zoom events, applies the ranges
 * unless m_bCancelZooming is set, and relocates labels, all inside a begin/end update count held
 * under m_chart.m_renderingStateLock. ValueToCoordNonDPI maps one point, and anapd, anapg and
 * anapf map whole arrays. Linear axes are mapped inline and other scale types go through
 * ConvertPointsToScreen. All of them share the view margins, m_chart.m_iClientSizeW and each
 * axis's minimum, maximum, log limits and m_bReversed.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Threading.Tasks;
using System.Linq;

using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.TypeConverters;
using System.Security;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
{
	/// <summary>
	/// XY View.
	/// </summary>
	public partial class ViewXY : View2D
	{
		#region METHODS

        /// <summary>
        /// Zooms by zoomFactor around point (in pixels), where a factor above 1 narrows each range
        /// to its old span divided by the factor. bHorizontal and bVertical choose which axis
        /// families change. bSegmentOnly blocks the all-Y-axes branch, and bNotify is passed on to
        /// RaiseBeforeZoomingEvents. Axes with m_bZoomingEnabled off keep their range.
        /// </summary>
        internal void anapb(PointInt point, double zoomFactor, bool bHorizontal, bool bVertical, bool bSegmentOnly, bool bNotify)
        {
            // TEMP turns a pixel count into the distance from the first to the last pixel: a
            // segment of height 401 spans 400 pixel steps. It also keeps the right-hand share from
            // counting the cursor pixel itself.
            const int TEMP = 1;
            if (m_chart == null)
            {
                return;
            }
            // Copies of the axis lists are passed rather than the lists themselves, and a null
            // list is passed as null.
            ClearAxisSelections(m_listXAxes != null ? new List<AxisX>(m_listXAxes) : null, m_listYAxes != null ? new List<AxisY>(m_listYAxes) : null);
            // The comparisons are strict, so a point lying exactly on a margin line, or outside
            // the plot area, makes the whole call a no-op with no events and no update count
            // change.
            if (point.X > m_iMarginLeft && point.X < m_chart.m_iClientSizeW - m_iMarginRight &&
                point.Y > m_iMarginTop && point.Y < m_chart.m_iClientSizeH - m_iMarginBottom)
            {
                // A zero or negative factor would divide by zero or turn the range inside out.
                // Clamping to 0.001 limits one zoom-out step to 1000 times the current span.
                if (zoomFactor < 0.001)// Avoid negative start-point
                {
                    zoomFactor = 0.001;
                }
                bool bRecalc = true;
                // Raising m_iBeginEndUpdateCount marks an update in progress. It is paired with
                // the decrement near the end of the method and is kept under the same lock.
                lock (m_chart.m_renderingStateLock)
                {
                    m_chart.m_iBeginEndUpdateCount++;
                }
                if (bHorizontal)
                {// Calculate new Start and End values for ZOOM
                    IList<AxisX> xAxes = m_listXAxes;
                    foreach (AxisX axisX in xAxes ?? Array.Empty<AxisX>())
                    {
                        if (axisX.m_bZoomingEnabled)
                        {
                            // The current range is copied first, so an axis whose mudej result is
                            // null or whose converted values are NaN keeps exactly its present
                            // range in the before-zoom fields.
                            axisX.m_dBeforeZoomMin = axisX.m_dMinimum;
                            axisX.m_dBeforeZoomMax = axisX.m_dMaximum;
                            // Only whether mudej returns null is used here; a null result skips
                            // the axis.
                            tasqq range = axisX.mudej(point.X, point.Y, 0, false);
                            if (range != null)
                            {
                                if (axisX.m_scaleType == ScaleType.Linear)
                                {
                                    double dbMiddleValue = 0.0;
                                    // dbMiddleValue is the axis value under the cursor's X, and
                                    // the new range is placed around it. A NaN result leaves the
                                    // copied range in place.
                                    axisX.muddw(point.X, out dbMiddleValue, false);

                                    if (!double.IsNaN(dbMiddleValue))
                                    {
                                        // The widths are measured against the original margins
                                        // m_iOrigMarginLeft and m_iOrigMarginRight. The cursor's
                                        // share of the width on each side decides how the new span
                                        // is split, which keeps the value under the cursor at the
                                        // same pixel. For example, with totalAllWidth 800 and the
                                        // cursor 200 px from the left, a quarter of the new span
                                        // goes left of dbMiddleValue.
                                        int totalAllWidth = m_chart.m_iClientSizeW - m_chart.m_iOrigMarginLeft - m_chart.m_iOrigMarginRight;
                                        int widthAllLeft = point.X - m_chart.m_iOrigMarginLeft;
                                        int widthAllRight = m_chart.m_iClientSizeW - m_chart.m_iOrigMarginRight - point.X - TEMP;

                                        if (axisX.muddt())
                                        {
                                            // On an axis where muddt() (scale breaks on) is true, the zoom is worked
                                            // out in pixels and then converted back. With factor 2
                                            // and 720 px the new span is 360 px. startr =
                                            // 410-360*360/720 = 230 and endr = 410+360*359/720 ≈
                                            // 589.
                                            double currentRange = 1.0 / zoomFactor * totalAllWidth;

                                            int startr = (int)(point.X - currentRange * widthAllLeft / totalAllWidth);
                                            int endr = (int)(point.X + currentRange * widthAllRight / totalAllWidth);

                                            double ds = axisX.muden(startr);
                                            double de = axisX.muden(endr);

                                            if (!double.IsNaN(ds) && !double.IsNaN(de))
                                            {
                                                // The two converted ends may come back in either
                                                // order, for example on a reversed axis, so they are
                                                // sorted to keep Min below Max.
                                                if (ds < de)
                                                {
                                                    axisX.m_dBeforeZoomMin = ds;
                                                    axisX.m_dBeforeZoomMax = de;
                                                }
                                                else
                                                {
                                                    axisX.m_dBeforeZoomMin = de;
                                                    axisX.m_dBeforeZoomMax = ds;
                                                }
                                            }// END --> if (!Double.IsNaN(ds) && !Double.IsNaN(de))
                                        }
                                        // not a segment axis
                                        else
                                        {
                                            // Worked linear case: range 0..100, factor 2,
                                            // totalAllWidth 800, widthAllLeft 200, widthAllRight
                                            // 599 and dbMiddleValue 25. That gives negCurrentRange
                                            // 50, a minimum of 25 - 50*200/800 = 12.5 and a
                                            // maximum of 25 + 50*599/800 = 62.4375.
                                            double currentRange = axisX.m_dMaximum - axisX.m_dMinimum;
                                            double negCurrentRange = 1.0 / zoomFactor * currentRange;

                                            // On a reversed X axis, larger values lie to the left,
                                            // so the right-hand share goes below the middle value
                                            // and the left-hand share above it.
                                            if (!axisX.m_bReversed)
                                            {
                                                axisX.m_dBeforeZoomMin = dbMiddleValue - negCurrentRange * widthAllLeft / totalAllWidth;
                                                axisX.m_dBeforeZoomMax = dbMiddleValue + negCurrentRange * widthAllRight / totalAllWidth;
                                            }
                                            else
                                            {
                                                axisX.m_dBeforeZoomMin = dbMiddleValue - negCurrentRange * widthAllRight / totalAllWidth;
                                                axisX.m_dBeforeZoomMax = dbMiddleValue + negCurrentRange * widthAllLeft / totalAllWidth;
                                            }
                                        }
                                    }// END --> if (!Double.IsNaN(dbMiddleValue))
                                } // END --> if (axisX.m_scaleType == ScaleType.Linear)
                                else // logarithmic
                                {
                                    // On non-linear X axes the zoom is done in pixels. The
                                    // distances from the cursor to each plot edge are divided by
                                    // the factor, and the two resulting pixels are converted back
                                    // with muddw. For example, 300 px on the left with factor 2
                                    // puts the new left end 150 px left of the cursor. The (int)
                                    // casts truncate those offsets.
                                    int widthAllLeft = point.X - m_chart.m_iOrigMarginLeft;
                                    int widthAllRight = m_chart.m_iClientSizeW - m_chart.m_iOrigMarginRight - point.X;
                                    double currentRangeLeft = 1.0 / zoomFactor * widthAllLeft;
                                    double currentRangeRight = 1.0 / zoomFactor * widthAllRight;

                                    double ds, de;
                                    axisX.muddw(point.X - (int)currentRangeLeft, out ds, false);
                                    axisX.muddw(point.X + (int)currentRangeRight, out de, false);

                                    if (!double.IsNaN(ds) && !double.IsNaN(de))
                                    {
                                        // On a reversed axis the left pixel yields the larger
                                        // value, so ds and de are swapped to keep Min below Max.
                                        if (!axisX.m_bReversed)
                                        {
                                            axisX.m_dBeforeZoomMin = ds;
                                            axisX.m_dBeforeZoomMax = de;
                                        }
                                        else
                                        {
                                            axisX.m_dBeforeZoomMin = de;
                                            axisX.m_dBeforeZoomMax = ds;
                                        }
                                    }
                                } // END --> if (axisX.m_scaleType == ScaleType.Logarithmic)
                            } // if (range != null)
                        } // END --> if (axisX.m_bZoomingEnabled)
                    }// END --> foreach (AxisX axisX in m_listXAxes)
                } // END --> if (bHorizontal)

                if (bVertical)
                {
                    // This becomes true only when the all-axes branch below actually runs.
                    // Otherwise the per-segment zoom further down handles the Y axes.
                    bool bAllAxesZoomed = false;
                    // All Y axes are zoomed together only when the m_bAltEnabled option is off or
                    // the Alt bit of getKeyboardModifiers() is clear. Otherwise, only the segment under
                    // the cursor is zoomed.
                    if ((m_zoomPanOptions.m_bAltEnabled && (m_chart.getKeyboardModifiers() & ElvaRo.Common.InternalEnums.ModKeys.Alt) != 0) == false)
                    {
                        // The all-axes zoom also needs a Stacked or Segmented layout, bSegmentOnly
                        // false and more than one Y axis. A single Y axis always goes through the
                        // per-segment path.
                        if (m_axisLayout.m_YAxesLayout == YAxesLayout.Stacked || m_axisLayout.m_YAxesLayout == YAxesLayout.Segmented)
                        {
                            if (!bSegmentOnly)
                            {
                                if ((m_listYAxes != null ? m_listYAxes.Count : 0) > 1)
                                {
                                    IList<AxisY> yAxes = m_listYAxes;
                                    foreach (AxisY axisY in yAxes ?? Array.Empty<AxisY>())
                                    {
                                        if (axisY.m_bZoomingEnabled)
                                        {
                                            if (axisY.m_scaleType == ScaleType.Linear)
                                            {
                                                // In the all-axes case each linear axis is zoomed
                                                // around its own midpoint rather than the cursor,
                                                // since the cursor lies in only one segment. For
                                                // example, 0..100 with factor 4 gives a midpoint of
                                                // 50 and a half range of 12.5, so the new range is
                                                // 37.5..62.5.
                                                double middle = (axisY.m_dMinimum + axisY.m_dMaximum) / 2.0;
                                                double halfRange = (axisY.m_dMaximum - axisY.m_dMinimum) / zoomFactor / 2.0;
                                                axisY.m_dBeforeZoomMin = middle - halfRange;
                                                axisY.m_dBeforeZoomMax = middle + halfRange;
                                            }
                                            else
                                            {
                                                // Non-linear Y axes are zoomed in pixel space: both
                                                // ends become coordinates, the pixel span is shrunk
                                                // around its middle, and the result is converted
                                                // back. Screen Y grows downward, so on a normal axis
                                                // the minimum end (startpos) takes the larger
                                                // coordinate middle + changing.
                                                float startpos = axisY.ValueToCoord(axisY.m_dMinimum, true);
                                                float endpos = axisY.ValueToCoord(axisY.m_dMaximum, true);
                                                float middle = (startpos + endpos) / 2f;
                                                float changing = (float)(Math.Abs((endpos - startpos) / 2f) / zoomFactor);

                                                if (axisY.m_bReversed)
                                                {
                                                    startpos = middle - changing;
                                                    endpos = middle + changing;
                                                }
                                                else
                                                {
                                                    startpos = middle + changing;
                                                    endpos = middle - changing;
                                                }
                                                axisY.CoordToValue(startpos, out double start, true);
                                                axisY.CoordToValue(endpos, out double end, true);
                                                axisY.m_dBeforeZoomMin = start;
                                                axisY.m_dBeforeZoomMax = end;
                                            }
                                        }// if (axisY.m_bZoomingEnabled)
                                    } // foreach (AxisY axisY in m_listYAxes)

                                    bAllAxesZoomed = true;
                                } // if (m_listYAxes.Count > 1)
                            }
                        }
                    }

                    if (!bAllAxesZoomed)
                    {
                        // The segment geometry comes from m_drawRoundGsdi. A segment matches when
                        // point.Y lies between its top and bottom inclusive, and the axes of every
                        // matching segment are zoomed.
                        GraphSegmentInfo info = m_drawRoundGsdi;
                        for (int nSegment = 0; nSegment < info.SegmentCount; ++nSegment)
                        {
                            float top = info.SegmentTops[nSegment];
                            float height = info.SegmentBottoms[nSegment] - top;
                            if (point.Y >= top && point.Y <= info.SegmentBottoms[nSegment])
                            {
                                IList<AxisY> segmentAxes = GetYAxesInSegment(nSegment);
                                foreach (AxisY axisY in segmentAxes ?? Array.Empty<AxisY>())
                                {
                                    if (axisY.m_bZoomingEnabled)
                                    {
                                        if (axisY.m_scaleType == ScaleType.Linear)
                                        {
                                            // dbMiddleValue is the value under the cursor's Y. The
                                            // new span is split by the pixel distances to the
                                            // segment bottom and top. For example, with top 0,
                                            // height 401, point.Y 100, a range of 0..100, factor 2
                                            // and dbMiddleValue 75: heightToTop is 100,
                                            // heightToBottom is 300, the minimum is 75 -
                                            // 50*300/400 = 37.5 and the maximum is 75 + 50*100/400
                                            // = 87.5.
                                            double dbMiddleValue = axisY.CoordToValueInternal(point.Y, top, height);

                                            double currentRange = axisY.m_dMaximum - axisY.m_dMinimum;
                                            double negCurrentRange = 1.0 / zoomFactor * currentRange;
                                            double heightToTop = point.Y - top;
                                            double heightToBottom = top + height - TEMP - point.Y;

                                            // On a normal Y axis the minimum sits at the bottom,
                                            // so the share below the cursor (heightToBottom) is
                                            // subtracted. A reversed axis swaps the two shares.
                                            if (!axisY.m_bReversed)
                                            {
                                                axisY.m_dBeforeZoomMin = dbMiddleValue - negCurrentRange * heightToBottom / (height - TEMP);
                                                axisY.m_dBeforeZoomMax = dbMiddleValue + negCurrentRange * heightToTop / (height - TEMP);
                                            }
                                            else
                                            {
                                                axisY.m_dBeforeZoomMin = dbMiddleValue - negCurrentRange * heightToTop / (height - TEMP);
                                                axisY.m_dBeforeZoomMax = dbMiddleValue + negCurrentRange * heightToBottom / (height - TEMP);
                                            }
                                        } // END --> if (axisY.m_scaleType == ScaleType.Linear)
                                        else
                                        {
                                            axisY.CoordToValueInternal(point.Y, top, height);
                                            // Non-linear case: the pixel distances to the top and
                                            // bottom are divided by the factor, and the two
                                            // resulting rows are converted back with
                                            // CoordToValueInternal.
                                            double heightToTop = point.Y - top;
                                            double heightToBottom = top + height - TEMP - point.Y;
                                            double negHeightToTop = 1.0 / zoomFactor * heightToTop;
                                            double negheightToBoth = 1.0 / zoomFactor * heightToBottom;

                                            double ds = axisY.CoordToValueInternal((float)(point.Y - negHeightToTop), top, height);
                                            double de = axisY.CoordToValueInternal((float)(point.Y + negheightToBoth), top, height);

                                            // On a normal axis the upper row (ds) carries the
                                            // larger value, so it becomes the maximum. A reversed
                                            // axis keeps ds as the minimum.
                                            if (!axisY.m_bReversed)
                                            {
                                                axisY.m_dBeforeZoomMin = de;
                                                axisY.m_dBeforeZoomMax = ds;
                                            }
                                            else
                                            {
                                                axisY.m_dBeforeZoomMin = ds;
                                                axisY.m_dBeforeZoomMax = de;
                                            }
                                        } // END --> if (axisY.m_scaleType == ScaleType.Logarithmic)
                                    }
                                } // END --> foreach (AxisY axisY in GetYAxesInSegment(nSegment))
                            }
                        } // END --> for (int nSegment = 0; nSegment < info.SegmentCount; ++nSegment)
                    }
                }

                if (bRecalc)
                {
                    // The recalculation turns anexz/aneya into the axis ranges. Afterwards ZoomPanState
                    // is set to ZoomPanState2D.ZoomByFactor, which angme later resets.
                    RaiseBeforeZoomingEvents(m_listXAxes != null ? new List<AxisX>(m_listXAxes) : null, m_listYAxes != null ? new List<AxisY>(m_listYAxes) : null, true, bNotify);

                    if (m_bCancelZooming == false)
                    {
                        ApplyZoomedRanges(m_listXAxes, m_listYAxes);
                        RaiseAfterZoomingEvents();
                    }

                    // FullRecalculatePositions runs only when an auto label locator exists, after
                    // the ranges may have changed.
                    if (m_autoLabelLocator != null)
                    {
                        m_autoLabelLocator.FullRecalculatePositions();
                    }

                    ZoomPanState = ZoomPanState2D.ZoomByFactor;
                }
                lock (m_chart.m_renderingStateLock)
                {
                    m_chart.m_iBeginEndUpdateCount--;
                }

                // _MessageCountDeploymentKeyUpdate is called only once the count is back to zero,
                // so when calls are nested it waits for the outermost update to finish.
                if (m_chart.m_iBeginEndUpdateCount == 0)
                {
                    m_chart._MessageCountDeploymentKeyUpdate();
                }
            }
        }
        /// <summary>
        /// Resets ZoomPanState to ZoomPanState2D.Idle after the base handling.
        /// </summary>
        internal override void ResetInteractedObjectState()
        {
            base.ResetInteractedObjectState();
            ZoomPanState = ZoomPanState2D.Idle;
        }

        /// <summary>
        /// Maps one data point to pixels. X goes through axisX.mtyav, and Y is placed inside the
        /// segment given by top and height, with the bottom row top + height - 1 holding the
        /// minimum on a normal axis. For example, with top 10, height 101, range 0..50 and y 25:
        /// scale is 2 and Y = 10 + 100 - 50 = 60. Returns NaN coordinates when there is no chart.
        /// </summary>
        internal PointFloat ValueToCoordNonDPI(double x, double y, float top, float height, AxisX axisX, AxisY axisY)
        {
            if (m_chart == null)
            {
                return new PointFloat(float.NaN, float.NaN);
            }
            PointFloat locationPoint = new PointFloat();
            double scale = 0;
            locationPoint.X = axisX.mtyav(x, false);
            if (axisY.m_scaleType == ScaleType.Linear) // Linear scale
            {
                // A zero span leaves scale at 0, so every value lands on the minimum row: the
                // bottom row normally, or top when the axis is reversed.
                if (axisY.m_dMaximum - axisY.m_dMinimum != 0)
                {
                    scale = (height - 1) / (axisY.m_dMaximum - axisY.m_dMinimum); //Left To Right
                }

                if (!axisY.m_bReversed)
                {
                    locationPoint.Y = top + height - 1 - (float)((y - axisY.m_dMinimum) * scale); //Left To Right
                }
                else
                {
                    // When reversed, the minimum maps to top and larger values move down.
                    // Subtracting with a negated scale works out to top + (y - minimum) * scale.
                    locationPoint.Y = top - (float)((y - axisY.m_dMinimum) * -scale);
                }
            }
            else // Logarithmic scale
            {
                if (!axisY.m_bReversed)
                {
                    // The logarithmic rows come from where LogClamp(y) falls between m_dLogMinimum
                    // and m_dLogMaximum, spread over height - 1 pixel steps. There is no zero-span
                    // check on this branch.
                    locationPoint.Y = top + height - 1 - (float)((axisY.LogClamp(y) - axisY.m_dLogMinimum) * (height - 1) / (axisY.m_dLogMaximum - axisY.m_dLogMinimum));
                }
                else
                {
                    locationPoint.Y = top + (float)((axisY.LogClamp(y) - axisY.m_dLogMinimum) * (height - 1) / (axisY.m_dLogMaximum - axisY.m_dLogMinimum));
                }
            }
            return locationPoint;
        }

        /// <summary>
        /// Maps an array of PointFloat values to pixels, using the X range given by minX and maxX
        /// rather than the axis range, over the full plot width between the margins. A null array
        /// or a missing chart returns an empty array. When both axes are linear, shared origins and
        /// scales are used; otherwise X and Y are converted separately.
        /// </summary>
        internal PointFloat[] anapd(PointFloat[] points, float top, float height, double minX, double maxX, AxisX axisX, AxisY axisY)
        {
            if (points == null || m_chart == null)
            {
                return new PointFloat[] { };
            }
            int Length = points.Length;
            PointFloat[] pointsConv = new PointFloat[Length];
            double fxScale = 0, fyScale = 0;

            if (axisY.m_scaleType == ScaleType.Linear && axisX.m_scaleType == ScaleType.Linear)
            {
                if (maxX - minX != 0)
                {
                    // For example, with client width 1000, margins 50 and 50, and minX 0, maxX
                    // 899: fxScale is 899/899 = 1, so X 0 maps to 50 and X 899 maps to 949, the
                    // last plot pixel.
                    fxScale = (m_chart.m_iClientSizeW - 1 - m_iMarginLeft - m_iMarginRight) / (maxX - minX); //Left To Right
                }
                if (axisY.m_dMaximum - axisY.m_dMinimum != 0)
                {
                    fyScale = (height - 1) / (axisY.m_dMaximum - axisY.m_dMinimum); //Left To Right
                }
                float startPointX = m_iMarginLeft;
                float startPointY = top + height - 1;
                // On a reversed X axis the origin moves to m_iClientSizeW - m_iMarginRight and the
                // scale is negated, so larger values move left. On a reversed Y axis the origin
                // moves to top and larger values move down.
                if (axisX.m_bReversed)
                {
                    startPointX = m_chart.m_iClientSizeW - (float)m_iMarginRight;
                    fxScale = -fxScale;
                }
                if (axisY.m_bReversed)
                {
                    startPointY = top;
                    fyScale = -fyScale;
                }

                double minY = axisY.m_dMinimum;

                for (int i = 0; i < Length; ++i)
                {
                    pointsConv[i].X = startPointX + (float)((points[i].X - minX) * fxScale);
                    pointsConv[i].Y = startPointY - (float)((points[i].Y - minY) * fyScale);
                }
            }
            else
            {
                if (axisX.m_scaleType == ScaleType.Linear)
                {
                    if (maxX - minX != 0)
                    {
                        fxScale = (m_chart.m_iClientSizeW - 1 - m_iMarginLeft - m_iMarginRight) / (maxX - minX);
                    }

                    if (axisX.m_bReversed)
                    {
                        for (int i = 0; i < Length; ++i)
                        {
                            pointsConv[i].X = m_chart.m_iClientSizeW - (float)m_iMarginRight - (float)((points[i].X - minX) * fxScale);
                        }
                    }
                    else
                    {
                        for (int i = 0; i < Length; ++i)
                        {
                            pointsConv[i].X = m_iMarginLeft + (float)((points[i].X - minX) * fxScale);
                        }
                    }
                }
                else
                {
                    // For a non-linear X axis, each point's LogClamp value is placed relative to
                    // LogClamp(minX), over the LogClamp width between minX and maxX, and spread
                    // across the plot width. On a reversed axis it is measured leftward from the
                    // right margin.
                    double dbX = axisX.LogClamp(minX);
                    double dbWidth = axisX.LogClamp(maxX) - dbX;

                    double val;
                    if (axisX.m_bReversed)
                    {
                        for (int i = 0; i < Length; ++i)
                        {
                            val = points[i].X;
                            pointsConv[i].X = (float)m_chart.m_iClientSizeW - (float)m_iMarginRight - (float)((axisX.LogClamp(val) - dbX) * (float)(m_chart.m_iClientSizeW - 1 - m_iMarginLeft - m_iMarginRight) / dbWidth);
                        }
                    }
                    else
                    {
                        for (int i = 0; i < Length; ++i)
                        {
                            val = points[i].X;
                            pointsConv[i].X = (float)m_iMarginLeft + (float)((axisX.LogClamp(val) - dbX) * (float)(m_chart.m_iClientSizeW - 1 - m_iMarginLeft - m_iMarginRight) / dbWidth);
                        }
                    }
                }

                // The Y conversion here is the same as in ValueToCoordNonDPI, applied to each
                // point.
                if (axisY.m_scaleType == ScaleType.Linear)
                {
                    if (axisY.m_dMaximum - axisY.m_dMinimum != 0)
                    {
                        fyScale = (height - 1) / (axisY.m_dMaximum - axisY.m_dMinimum); //Left To Right
                    }
                    if (axisY.m_bReversed)
                    {
                        for (int i = 0; i < Length; ++i)
                        {
                            pointsConv[i].Y = top - (float)((points[i].Y - axisY.m_dMinimum) * -fyScale);
                        }
                    }
                    else
                    {
                        for (int i = 0; i < Length; ++i)
                        {
                            pointsConv[i].Y = top + (float)height - 1 - (float)((points[i].Y - axisY.m_dMinimum) * fyScale);
                        }
                    }
                }
                else
                {
                    double val;
                    if (axisY.m_bReversed)
                    {
                        for (int i = 0; i < Length; ++i)
                        {
                            val = points[i].Y;
                            pointsConv[i].Y = top + (float)((axisY.LogClamp(val) - axisY.m_dLogMinimum) * (height - 1) / (axisY.m_dLogMaximum - axisY.m_dLogMinimum));
                        }
                    }
                    else
                    {
                        for (int i = 0; i < Length; ++i)
                        {
                            val = points[i].Y;
                            pointsConv[i].Y = top + height - 1 - (float)((axisY.LogClamp(val) - axisY.m_dLogMinimum) * (height - 1) / (axisY.m_dLogMaximum - axisY.m_dLogMinimum));
                        }
                    }
                }
            }
            return pointsConv;
        }


        /// <summary>
        /// Fills the caller-owned buffer pointsConv, which is reallocated only when it is null or
        /// its length differs from points, so repeated calls can reuse one array. A null input or a
        /// missing chart sets the buffer to null. Unlike anapg, every result is rounded to a whole
        /// pixel.
        /// </summary>
        internal void anapf(int index, PointDouble2D[] points, float top, float height, double minX, double maxX, AxisX axisX, AxisY axisY, ref PointFloat[] pointsConv)
        {
            if (points == null || m_chart == null)
            {
                pointsConv = null;
                return;
            }

            int nCount = points.Length;
            if (pointsConv == null || pointsConv.Length != nCount)
            {
                pointsConv = new PointFloat[nCount];
            }

            double dbXScale = 0.0;
            double dbYScale = 0.0;
            // When the axis has active page settings, their XFactor is used directly as the X
            // scale and minX/maxX are not used for scaling.
            AxisPageSettings viewXYDataPart = axisX.m_activePageSettings;

            double value = maxX - minX;
            float startPointX = 0;
            float endPointX = 0;
            if (axisX.m_activeAxisRange != null)
            {
                startPointX = axisX.m_activeAxisRange.DrawRectangle.Left;
                // endPointX is the last drawable pixel, Right - 1, and serves as the origin for a
                // reversed X axis. Without an active axis range, the plot area between the margins
                // is used.
                endPointX = axisX.m_activeAxisRange.DrawRectangle.Right - 1;
            }
            else
            {
                startPointX = m_iMarginLeft;
                endPointX = m_chart.m_iClientSizeW - m_iMarginRight - 1;
            }

            if (viewXYDataPart != null)
            {
                dbXScale = viewXYDataPart.XFactor;
            }
            else if (value != 0)
            {
                dbXScale = (m_chart.m_iClientSizeW - 1 - m_iMarginLeft - m_iMarginRight) / value; //Left To Right
            }

            float fStartPointXX = startPointX;
            if (axisX.m_bReversed)
            {
                fStartPointXX = endPointX;
                dbXScale = -dbXScale;
            }

            value = axisY.m_dMaximum - axisY.m_dMinimum;
            if (value != 0)
            {
                dbYScale = (height - 1) / value; //Left To Right
            }
            float startPointY = top + height - 1;
            if (axisY.m_bReversed)
            {
                startPointY = top;
                dbYScale = -dbYScale;
            }
            double minY = axisY.m_dMinimum;

            // When muddt() is true, the point offsets are measured from the active axis range's
            // own Minimum rather than the minX passed in. This branch reads m_activeAxisRange
            // without a null check, so it must be set in that case.
            if (axisX.muddt())
            {
                minX = axisX.m_activeAxisRange.Minimum;
                maxX = axisX.m_activeAxisRange.Maximum;
            }
            // Both axes linear: offsets from the minimum are scaled and added to the origin chosen
            // above, with the reversal already folded into the scale's sign.
            if (axisX.m_scaleType == ScaleType.Linear && axisY.m_scaleType == ScaleType.Linear)
            {
                for (int i = 0; i < nCount; ++i)
                {
                    pointsConv[i].X = MathRoutines.RoundToInt(fStartPointXX + (float)((points[i].X - minX) * dbXScale));
                    pointsConv[i].Y = MathRoutines.RoundToInt(startPointY - (float)((points[i].Y - minY) * dbYScale));
                }
            }
            else
            {
                // Non-linear axes go through ConvertPointsToScreen, which also rounds.
                ConvertPointsToScreen(points, height - 1, minX, maxX, axisX, axisY, pointsConv, dbXScale, dbYScale, fStartPointXX, startPointY);
            }
        }

        /// <summary>
        /// Same mapping as anapd, but for PointDouble2D input. It returns null for a null input or
        /// missing chart, and its results stay unrounded because false is passed to
        /// ConvertPointsToScreen.
        /// </summary>
        internal PointFloat[] anapg(PointDouble2D[] points, float top, float height, double minX, double maxX, AxisX axisX, AxisY axisY)
        {
            if (points == null || m_chart == null)
            {
                return null;
            }

            int nCount = points.Length;
            PointFloat[] pointsConv = new PointFloat[nCount];

            // Calculate rescaling factors (from data values to pixel)
            double dbXScale = 0.0;
            double dbYScale = 0.0;

            double value = maxX - minX;
            // A zero X span or Y span leaves its scale at 0, which puts every point at the origin
            // on that axis.
            if (value != 0)
            {
                dbXScale = (m_chart.m_iClientSizeW - 1 - m_iMarginLeft - m_iMarginRight) / value; //Left To Right
            }

            value = axisY.m_dMaximum - axisY.m_dMinimum;
            if (value != 0)
            {
                dbYScale = (height - 1) / value; //Left To Right
            }

            float startPointX = m_iMarginLeft;
            float startPointY = top + height - 1;
            if (axisX.m_bReversed)
            {
                startPointX = m_chart.m_iClientSizeW - m_iMarginRight;
                dbXScale = -dbXScale;
            }
            if (axisY.m_bReversed)
            {
                startPointY = top;
                dbYScale = -dbYScale;
            }
            double minY = axisY.m_dMinimum;

            if (axisX.m_scaleType == ScaleType.Linear && axisY.m_scaleType == ScaleType.Linear)
            {
                for (int i = 0; i < nCount; ++i)
                {
                    pointsConv[i].X = startPointX + (float)((points[i].X - minX) * dbXScale);
                    pointsConv[i].Y = startPointY - (float)((points[i].Y - minY) * dbYScale);
                }
            }
            else
            {
                ConvertPointsToScreen(points, height - 1, minX, maxX, axisX, axisY, pointsConv, dbXScale, dbYScale, startPointX, startPointY, false);
            }
            return pointsConv;
        }

        /// <summary>
        /// Converts each point one axis at a time. A linear axis uses the origin and scale passed
        /// in by the caller, which already include reversal. A non-linear axis places LogClamp
        /// values between the log limits. heightPixels is the segment height minus one.
        /// </summary>
        private void ConvertPointsToScreen(PointDouble2D[] points, float heightPixels, double minX, double maxX, AxisX axisX, AxisY axisY, PointFloat[] pointsConv, double xScale, double yScale, float startPointX, float startPointY, bool bRound = true)
        {
            // Calculate rescaling factors (from data values to pixels)
            float dbXLength = 0.0f;
            // The pixel width for a non-linear X axis is the active range's draw rectangle width
            // when one exists, otherwise the plot width between the margins less one.
            if (axisX.m_activeAxisRange != null)
            {
                dbXLength = axisX.m_activeAxisRange.DrawRectangle.Width;
            }
            else
            {
                dbXLength = m_chart.m_iClientSizeW - 1 - m_iMarginLeft - m_iMarginRight;
            }

            double dbx = axisX.LogClamp(minX);
            double dbWidth = axisX.LogClamp(maxX) - dbx;
            // For non-linear axes the width in log units is negated when the axis is reversed,
            // because the caller's origin already sits at the far end. The same applies to
            // dbheightlog for Y.
            if (axisX.m_bReversed)
            {
                dbWidth = -dbWidth;
            }

            double dby = axisY.m_dMinimum;
            double dbylog = axisY.m_dLogMinimum;
            double dbheightlog = axisY.m_dLogMaximum - dbylog;
            if (axisY.m_bReversed)
            {
                dbheightlog = -dbheightlog;
            }

            bool bxIsLin = axisX.m_scaleType == ScaleType.Linear;
            bool byIsLin = axisY.m_scaleType == ScaleType.Linear;
            int nCount = points.Length;
            double x2;
            for (int i = 0; i < nCount; ++i)
            {
                if (bxIsLin)
                {
                    pointsConv[i].X = startPointX + (float)((points[i].X - minX) * xScale);
                }
                else
                {
                    x2 = axisX.LogClamp(points[i].X);
                    pointsConv[i].X = startPointX + (float)((x2 - dbx) * dbXLength / dbWidth);
                }

                if (byIsLin)
                {
                    pointsConv[i].Y = startPointY - (float)((points[i].Y - dby) * yScale);
                }
                else
                {
                    double y = axisY.LogClamp(points[i].Y);
                    // Worked case: heightPixels 400, log limits 0 and 2, and a LogClamp(y) of 1
                    // gives startPointY - 200, halfway up a normal axis.
                    pointsConv[i].Y = startPointY - (float)((y - dbylog) * heightPixels / dbheightlog);
                }
                // Rounding happens after both coordinates are set, so the linear and logarithmic
                // results are both snapped to whole pixels.
                if (bRound)
                {
                    pointsConv[i].X = MathRoutines.RoundToInt(pointsConv[i].X);
                    pointsConv[i].Y = MathRoutines.RoundToInt(pointsConv[i].Y);
                }
            }
        }

        /// <summary>
        /// Converts a pixel distance into an axis length. A Y axis uses its graph segment height
        /// and pixelsY; an X axis uses pixelsX and a pixel width of widthPixels if positive,
        /// otherwise the plot width. A range of zero or more replaces the axis span as the
        /// numerator. Reversed axes give a negated length, and an axis of neither type gives 0.
        /// </summary>
        internal double anapi(AxisXYBase axis, int pixelsX, int pixelsY, int widthPixels = (-1), double range = (-1))
        {
            double dbLengthFromPixels = 0.0;
            if (axis is AxisY)
            {
                // Y axis
                double scale = 0;
                float nTop;
                float nHeight;
                (axis as AxisY).GetGraphSegmentTopAndHeight(out nTop, out nHeight);

                // The span covers nHeight - 1 pixel steps. A height of 1 makes this 0, so scale
                // stays 0 and the length is 0.
                double value = nHeight - 1;
                if (value != 0)
                {
                    scale = (axis.m_dMaximum - axis.m_dMinimum) / value;
                }

                dbLengthFromPixels = pixelsY * scale;
                if (axis.m_bReversed)
                {
                    dbLengthFromPixels = -dbLengthFromPixels;
                }
            }
            else if (axis is AxisX)
            {
                // X axis
                if (m_chart == null)
                {
                    return 0.0;
                }
                // Calculate rescaling factors (from data values to pixels)
                double scale = 0;
                double value = 0.0;
                if (0 < widthPixels)
                {
                    value = widthPixels;
                }
                else
                {
                    value = m_chart.m_iClientSizeW - 1 - m_iMarginLeft - m_iMarginRight;
                }
                if (value != 0)
                {
                    if (0.0 <= range)
                    {
                        // For example, a range of 100 over a widthPixels of 200 gives a scale of
                        // 0.5, so a pixelsX of 50 becomes a length of 25.
                        scale = range / value;
                    }
                    else
                    {
                        scale = (axis.m_dMaximum - axis.m_dMinimum) / value;
                    }
                }
                dbLengthFromPixels = pixelsX * scale;
                if (axis.m_bReversed)
                {
                    dbLengthFromPixels = -dbLengthFromPixels;
                }
            }

            // Calculate length
            return (dbLengthFromPixels);
        }

        #endregion
    }// END --> class ViewXY
}// END --> namespace

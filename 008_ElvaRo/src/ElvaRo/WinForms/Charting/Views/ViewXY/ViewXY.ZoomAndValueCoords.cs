/*
 * Turns a zoom request at a mouse point into new axis ranges, maps data values to pixel
 * coordinates, converts pixel lengths into value lengths, and reports the pixel extent of each Y
 * graph segment. Zoom does not change any axis range directly. For each axis it writes a proposed
 * range into m_dBeforeZoomMin and m_dBeforeZoomMax, then hands copies of both axis lists to
 * EscapedXYZoom to apply. The LocationToValueCoord overloads take values and return pixels. They
 * all use the same span, from the left margin to lmtct minus the right margin, plus the Y area's
 * top and height, and send logarithmic cases to LocationToValueCoordNonLinear. GetGraphSegmentInfo
 * reads the cached segment tops and heights of the Y axes, or the layout's segment list, to build
 * those Y areas.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.RenderingDefinitions;


#pragma warning disable CS1591
#pragma warning disable CS0067


namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
    public partial class ViewXY : View2D
    {
        /// <summary>
        /// Zoom graph
        /// </summary>
        /// <param name="pLocation">location of mouse when mouse wheel rotated</param>
        /// <param name="dZoomFactor">factor to zoom</param>
        /// <param name="bDoXAxes">zoom X axes too</param>
        /// <param name="bDoYAxes">zoom Y axes too</param>
        internal void Zoom(PointInt pLocation, double dZoomFactor, bool bDoXAxes, bool bDoYAxes, bool bDoAllYAxes, bool bRaiseEvents)
        {
            // There is nothing to zoom until the chart and both axis lists exist.
            if (m_Chart == null || m_listXAxes == null || m_listYAxes == null)
            {
                return;
            }

            // A one-pixel constant. It is taken off the right-hand pixel distance in the linear X
            // case and off the segment height in the linear Y fractions, so the last pixel column
            // or row counts as the far end of the axis.
            const int iYAxesLayoutByLayered = 1;

            // This runs on both axis lists before the hit test. It therefore happens even when the
            // point falls outside the plot and the method then does nothing more.
            SetZoomFactorToOne(m_listXAxes, m_listYAxes);

            // Only points strictly inside the margins zoom. The right and bottom bounds are lmtct
            // and lmtcs minus the right and bottom margins, so a point lying exactly on a margin
            // line is ignored.
            if (pLocation.X > m_iMarginLeft && pLocation.X < (m_Chart.lmtct - m_iMarginRight) &&
                pLocation.Y > m_iMarginTop && pLocation.Y < (m_Chart.lmtcs - m_iMarginBottom))
            {
                // The clamp keeps 1/dZoomFactor finite and positive. A zero or negative factor
                // would give an infinite or flipped range. At the 0.001 floor a range can grow at
                // most 1000 times in one call.
                if (dZoomFactor < 0.001)
                    dZoomFactor = 0.001;

                bool bAnyZooming = false;
                // lmtgx is raised under m_renderingStateLock for the whole zoom and lowered in the
                // same lock at the end. The increment and the decrement must stay paired.
                lock (m_Chart.m_renderingStateLock)
                {
                    ++m_Chart.lmtgx;
                }
                // This flag is set unconditionally, so once the point is inside the plot the apply
                // step below always runs, whether or not any axis range changed.
                bAnyZooming = true;
                if (bDoXAxes && m_listXAxes.Count > 0)
                {
                    foreach (AxisX axisX in m_listXAxes)
                    {
                        if (axisX.m_bZoomingEnabled)
                        {
                            // Each zoom-enabled X axis starts from its current range. That range
                            // stays as the proposal when no axis area contains the point or when a
                            // value conversion gives NaN.
                            axisX.m_dBeforeZoomMin = axisX.m_dMinimum;
                            axisX.m_dBeforeZoomMax = axisX.m_dMaximum;

                            // Only an axis with an area under the point is zoomed. A null result
                            // leaves the copied current range in place.
                            Lcal graphSegmentRD = axisX.GetWhichAxisAreaContainThisPoint(pLocation.X, pLocation.Y, 0, false);

                            if (graphSegmentRD != null)
                            {
                                double value1, value2;
                                if (axisX.m_scaleType == ElvaRo.WinForms.Charting.ScaleType.Linear)
                                {
                                    double dAbsMouseLocationLogarithmized = 0.0;
                                    // This gives the data value under the mouse. If it is NaN,
                                    // nothing below runs for this axis and its current range is
                                    // kept.
                                    axisX.CoordToValue(pLocation.X, out dAbsMouseLocationLogarithmized, false);

                                    if (!double.IsNaN(dAbsMouseLocationLogarithmized))
                                    {
                                        // The window around the mouse keeps the same left/right
                                        // split as the plot. Example: lmtct 1000 and margins of 50
                                        // give a width of 900. With the mouse at X 500, the left
                                        // distance is 450 px and the right distance is
                                        // 1000-50-500-1 = 449 px, so the fractions are 0.5 and
                                        // about 0.4989.
                                        int iSegmentWidth = m_Chart.lmtct - m_iMarginLeft - m_iMarginRight;
                                        int iMouseInSegmentLeftWidthPx = pLocation.X - m_iMarginLeft;
                                        int iMouseInSegmentRightWidthPx = (m_Chart.lmtct - m_iMarginRight) - pLocation.X - iYAxesLayoutByLayered;
                                        double fSegmentLeftWidthFactor = (double)iMouseInSegmentLeftWidthPx / iSegmentWidth;
                                        double fSegmentRightWidthFactor = (double)iMouseInSegmentRightWidthPx / iSegmentWidth;

                                        if (axisX.HasScales())
                                        {
                                            // With HasScales true, the new range is found in
                                            // pixels. A window of iSegmentWidth/dZoomFactor pixels
                                            // is placed around the mouse with the same split, and
                                            // its two ends are converted back to values. Example:
                                            // width 900 and factor 2 give 450 px, so the ends are
                                            // at 500-225 = 275 and (int)(500+224.5) = 724.
                                            double fZoomWidth = (1 / dZoomFactor) * iSegmentWidth;

                                            int iMouseLocationValueX1 = (int)(pLocation.X - fZoomWidth * fSegmentLeftWidthFactor);
                                            int iMouseLocationValueX2 = (int)(pLocation.X + fZoomWidth * fSegmentRightWidthFactor);

                                            axisX.CoordToValue(iMouseLocationValueX1, out double dTempValue1, false, false);
                                            axisX.CoordToValue(iMouseLocationValueX2, out double dTempValue2, false, false);

                                            if (!double.IsNaN(dTempValue1) && !double.IsNaN(dTempValue2))
                                            {
                                                // The two converted ends are ordered so that the
                                                // proposal always has min below max, whatever the
                                                // axis direction.
                                                if (dTempValue1 < dTempValue2)
                                                {
                                                    axisX.m_dBeforeZoomMin = dTempValue1;
                                                    axisX.m_dBeforeZoomMax = dTempValue2;
                                                }
                                                else
                                                {
                                                    axisX.m_dBeforeZoomMin = dTempValue2;
                                                    axisX.m_dBeforeZoomMax = dTempValue1;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Without HasScales, the new range is the current
                                            // value span divided by the factor, split around the
                                            // mouse value. Example: range 0..100, mouse value 50
                                            // and factor 2 give a zoom width of 50, so the new
                                            // range is 25 to about 74.9. On a reversed axis the
                                            // fractions swap, because the left pixel distance then
                                            // covers the larger values.
                                            double fCurrentXAxisWith = axisX.m_dMaximum - axisX.m_dMinimum;
                                            double fZoomWidth = (1 / dZoomFactor) * fCurrentXAxisWith;
                                            if (!axisX.m_bReversed)
                                            {
                                                axisX.m_dBeforeZoomMin = dAbsMouseLocationLogarithmized - fZoomWidth * fSegmentLeftWidthFactor;
                                                axisX.m_dBeforeZoomMax = dAbsMouseLocationLogarithmized + fZoomWidth * fSegmentRightWidthFactor;
                                            }
                                            else
                                            {
                                                axisX.m_dBeforeZoomMin = dAbsMouseLocationLogarithmized - fZoomWidth * fSegmentRightWidthFactor;
                                                axisX.m_dBeforeZoomMax = dAbsMouseLocationLogarithmized + fZoomWidth * fSegmentLeftWidthFactor;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // For a logarithmic X axis, the pixel distances on each side
                                    // of the mouse shrink by the factor and the new ends are
                                    // converted back through CoordToValue. The range therefore
                                    // stays proportional on screen. Example: factor 2 and a left
                                    // distance of 450 px put the new left end 225 px left of the
                                    // mouse.
                                    int iMouseLocationInSegmentLeftPx = pLocation.X - m_iMarginLeft;
                                    int iMouseLocationInSegmentRightPx = (m_Chart.lmtct - m_iMarginRight) - pLocation.X;

                                    double fAxisSectionLeftLength = (1 / dZoomFactor) * iMouseLocationInSegmentLeftPx;
                                    double fAxisSectionRightLength = (1 / dZoomFactor) * iMouseLocationInSegmentRightPx;

                                    axisX.CoordToValue(pLocation.X - (int)fAxisSectionLeftLength, out value1, false);
                                    axisX.CoordToValue(pLocation.X + (int)fAxisSectionRightLength, out value2, false);

                                    if (!double.IsNaN(value1) && !double.IsNaN(value2))
                                    {
                                        // CoordToValue gives the larger value at the right end on
                                        // a normal axis and at the left end on a reversed one. The
                                        // assignment order follows that.
                                        if (!axisX.m_bReversed)
                                        {
                                            axisX.m_dBeforeZoomMin = value1;
                                            axisX.m_dBeforeZoomMax = value2;
                                        }
                                        else
                                        {
                                            axisX.m_dBeforeZoomMin = value2;
                                            axisX.m_dBeforeZoomMax = value1;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Y zooming needs an axis layout object as well as at least one Y axis.
                if (bDoYAxes && m_listYAxes.Count > 0 && m_axisLayout != null)
                {
                    // Every zoom-enabled Y axis is zoomed about its own centre when all of these
                    // hold: Alt is not held while the Alt option is enabled, bDoAllYAxes is false,
                    // there is more than one Y axis, and the layout is Stacked or Segmented.
                    // Because && binds tighter than ||, the check for more than one segment
                    // applies only to Segmented. In every other case, only the axes in the segment
                    // under the point are zoomed, anchored at the mouse.
                    if (!(m_zoomPanOptions.m_bAltEnabled && (m_Chart.GetModifierKeys() & ElvaRo.Common.InternalEnums.ModKeys.Alt) != 0) && !bDoAllYAxes
                        && m_listYAxes.Count > 1
                        && (m_axisLayout.m_YAxesLayout == YAxesLayout.Stacked || m_axisLayout.m_YAxesLayout == YAxesLayout.Segmented
                        && m_axisLayout.m_listYAxisSegments != null && 1 < m_axisLayout.m_listYAxisSegments.Count))
                    {
                        foreach (AxisY axisY in m_listYAxes)
                        {
                            if (axisY.m_bZoomingEnabled)
                            {
                                if (axisY.m_scaleType == ElvaRo.WinForms.Charting.ScaleType.Linear)
                                {
                                    // Linear centre zoom example: range 0..100 with factor 2 gives
                                    // centre 50 and half length 25, so the new range is 25..75.
                                    double fAxisCenter = (axisY.m_dMinimum + axisY.m_dMaximum) / 2;
                                    double fAxisLength = ((axisY.m_dMaximum - axisY.m_dMinimum) / dZoomFactor) / 2;
                                    axisY.m_dBeforeZoomMin = fAxisCenter - fAxisLength;
                                    axisY.m_dBeforeZoomMax = fAxisCenter + fAxisLength;
                                }
                                else
                                {
                                    // A logarithmic axis is zoomed about its pixel centre. The
                                    // pixel span between the current minimum and maximum shrinks
                                    // by the factor, and both ends are converted back to values.
                                    // The axis direction decides which pixel end becomes the new
                                    // minimum.
                                    float fOld0 = axisY.ValueToCoord(axisY.m_dMinimum, true);
                                    float fOld1 = axisY.ValueToCoord(axisY.m_dMaximum, true);
                                    float fCenter = (fOld0 + fOld1) / 2;
                                    float fNewHalfLength = (float)(Math.Abs(fOld1 - fOld0) / 2 / dZoomFactor);
                                    if (axisY.m_bReversed)
                                    {
                                        fOld0 = fCenter - fNewHalfLength;
                                        fOld1 = fCenter + fNewHalfLength;
                                    }
                                    else
                                    {
                                        fOld0 = fCenter + fNewHalfLength;
                                        fOld1 = fCenter - fNewHalfLength;
                                    }
                                    double dNewMin, dNewMax;
                                    axisY.CoordToValue(fOld0, out dNewMin, true);
                                    axisY.CoordToValue(fOld1, out dNewMax, true);
                                    axisY.m_dBeforeZoomMin = dNewMin;
                                    axisY.m_dBeforeZoomMax = dNewMax;
                                }
                            }
                        }
                    }
                    else
                    {
                        // natqy is read as the segment layout. The loop picks every segment whose
                        // top-to-bottom pixel span contains the mouse Y, with both ends included.
                        GraphSegmentInfo graphSegmentInfo = natqy;
                        for (int iSegmentIdx = 0; iSegmentIdx < graphSegmentInfo.SegmentCount; ++iSegmentIdx)
                        {
                            float fSegmentTop = graphSegmentInfo.SegmentTops[iSegmentIdx];
                            // Despite its name this holds the segment height (bottom minus top).
                            // GetCoordinatesToValueConversionResult and the fractions below take it as a height,
                            // while the hit test reads the real bottom from SegmentBottoms.
                            float fSegmentBottom = graphSegmentInfo.SegmentBottoms[iSegmentIdx] - fSegmentTop;
                            if (pLocation.Y >= fSegmentTop && pLocation.Y <= graphSegmentInfo.SegmentBottoms[iSegmentIdx])
                            {
                                // Only the Y axes assigned to the matched segment are zoomed. A
                                // null list leaves that segment unchanged.
                                IList<AxisY> segment = GetYAxesInSegment(iSegmentIdx);
                                if (segment != null)
                                {
                                    foreach (AxisY axisY in segment)
                                    {
                                        if (axisY.m_bZoomingEnabled)
                                        {
                                            if (axisY.m_scaleType == ElvaRo.WinForms.Charting.ScaleType.Linear)
                                            {
                                                // The value under the mouse is found from the
                                                // segment top and height. The range is then split by
                                                // the pixel distances above and below the mouse.
                                                // Example: top 100, height 201 and mouse Y 200 give
                                                // a top distance of 100, a bottom distance of
                                                // (100+200)-200 = 100 and a divisor of 200, so both
                                                // fractions are 0.5. A range of 0..100 with factor 2
                                                // then becomes 25..75.
                                                double fMouseLocationValue = axisY.GetCoordinatesToValueConversionResult(pLocation.Y, fSegmentTop, fSegmentBottom);
                                                double fCurrentYAxisWith = axisY.m_dMaximum - axisY.m_dMinimum;
                                                double fZoomWidth = (1 / dZoomFactor) * fCurrentYAxisWith;
                                                double fSegmentTopWidthPx = pLocation.Y - fSegmentTop;
                                                double fSegmentBottomWidthPx = (fSegmentTop + (fSegmentBottom - 1)) - pLocation.Y;
                                                if (!axisY.m_bReversed)
                                                {
                                                    // Pixels grow downward while values grow upward on a
                                                    // normal axis. The distance below the mouse
                                                    // therefore sets how far the minimum lies from the
                                                    // mouse value, and the distance above sets the
                                                    // maximum.
                                                    axisY.m_dBeforeZoomMin = fMouseLocationValue - fZoomWidth * (fSegmentBottomWidthPx / ((double)fSegmentBottom - iYAxesLayoutByLayered));
                                                    axisY.m_dBeforeZoomMax = fMouseLocationValue + fZoomWidth * (fSegmentTopWidthPx / ((double)fSegmentBottom - iYAxesLayoutByLayered));
                                                }
                                                else
                                                {
                                                    axisY.m_dBeforeZoomMin = fMouseLocationValue - fZoomWidth * (fSegmentTopWidthPx / ((double)fSegmentBottom - iYAxesLayoutByLayered));
                                                    axisY.m_dBeforeZoomMax = fMouseLocationValue + fZoomWidth * (fSegmentBottomWidthPx / ((double)fSegmentBottom - iYAxesLayoutByLayered));
                                                }
                                            }
                                            else
                                            {
                                                double fMouseLocationValueMin = axisY.GetCoordinatesToValueConversionResult(pLocation.Y, fSegmentTop, fSegmentBottom);
                                                double fSegmentTopWidthPx = pLocation.Y - fSegmentTop;
                                                double fSegmentBottomWidthPx = (fSegmentTop + (fSegmentBottom - 1)) - pLocation.Y;
                                                // The logarithmic case shrinks the pixel distances
                                                // above and below the mouse by the factor. It then
                                                // converts the two new pixel ends back to values
                                                // through the segment's top and height.
                                                double fAxisSectionTopLength = (1 / dZoomFactor) * fSegmentTopWidthPx;
                                                double fAxisSectionBottomLength = (1 / dZoomFactor) * fSegmentBottomWidthPx;
                                                double value1 = axisY.GetCoordinatesToValueConversionResult((float)(pLocation.Y - fAxisSectionTopLength), fSegmentTop, fSegmentBottom);
                                                double value2 = axisY.GetCoordinatesToValueConversionResult((float)(pLocation.Y + fAxisSectionBottomLength), fSegmentTop, fSegmentBottom);
                                                // On a normal axis the lower pixel (value2) gives
                                                // the smaller value, so it becomes the minimum. A
                                                // reversed axis takes them the other way round.
                                                if (!axisY.m_bReversed)
                                                {
                                                    axisY.m_dBeforeZoomMin = value2;
                                                    axisY.m_dBeforeZoomMax = value1;
                                                }
                                                else
                                                {
                                                    axisY.m_dBeforeZoomMin = value1;
                                                    axisY.m_dBeforeZoomMax = value2;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                if (bAnyZooming)
                {
                    // Copies of both axis lists are passed, so EscapedXYZoom works on its own list
                    // objects while the axes themselves are shared. It applies the proposed ranges
                    // written above.
                    EscapedXYZoom(new List<AxisX>(m_listXAxes), new List<AxisY>(m_listYAxes), true, bRaiseEvents);
                    // The post-zoom step and TriggerZoomedXY run only when natqv is false. The
                    // global series titles are refreshed and anabi is set whenever a zoom was
                    // applied.
                    if (!natqv)
                    {
                        ApplyPostStackZoomOut(m_listXAxes, m_listYAxes);
                        TriggerZoomedXY();
                    }
                    if (m_autoLabelLocator != null)
                    {
                        m_autoLabelLocator.AddGlobalSeriesTitles();
                    }
                    anabi = View2D.trkou.anabl;
                }
                // This matches the increment at the start of the zoom and takes the same lock.
                lock (m_Chart.m_renderingStateLock)
                {
                    --m_Chart.lmtgx;
                }
            }
        }

        /// <summary>
        /// Transform axis values to screen coordinates
        /// </summary>
        /// <returns>(float)pValue.X, (float)pValue.Y</returns>
        internal ElvaRo.RenderingDefinitions.PointFloat LocationToValueCoord(double x, double y, 
            float xCoord, float height, AxisX axisX, AxisY axisY)
        {
            // Without a chart, the result is a NaN point instead of a coordinate.
            if (m_Chart == null)
            {
                return new ElvaRo.RenderingDefinitions.PointFloat(float.NaN, float.NaN);
            }

            ElvaRo.RenderingDefinitions.PointFloat pValueCoord = new ElvaRo.RenderingDefinitions.PointFloat();
            double m = 0;
            // X goes through the axis's own ValueToCoordF. Y is computed here, and the xCoord
            // parameter serves as the top pixel of the Y area.
            pValueCoord.X = axisX.ValueToCoordF(x, false, null);
            if (axisY.m_scaleType == ElvaRo.WinForms.Charting.ScaleType.Linear)
            {
                // m is pixels per value unit over height-1 pixels. A zero range leaves m at 0, so
                // every y lands on the base line. Example: height 201 and range 0..100 give m = 2.
                // On a normal axis y = 25 maps to xCoord+200-50 = xCoord+150.
                if (axisY.m_dMaximum - axisY.m_dMinimum != 0.0)
                    m = (height - 1) / (axisY.m_dMaximum - axisY.m_dMinimum);

                if (axisY.m_bReversed)
                {
                    // On a reversed axis the minimum sits at the top pixel and values grow
                    // downward.
                    pValueCoord.Y = xCoord - (float)((y - axisY.m_dMinimum) * (- m));
                }
                else
                {
                    pValueCoord.Y = xCoord + (float)height - 1 - (float)((y - axisY.m_dMinimum) * (m));
                }
            }
            else
            {
                if (axisY.m_bReversed)
                {
                    // Logarithmic Y is linear in LogClamp(y) between m_dLogMinimum and
                    // m_dLogMaximum, spread over height-1 pixels. Reversed measures from the top
                    // and normal from the bottom.
                    pValueCoord.Y = xCoord + (float)((axisY.LogClamp(y) - axisY.m_dLogMinimum) * (height - 1f) / (axisY.m_dLogMaximum - axisY.m_dLogMinimum));
                }
                else
                {
                    pValueCoord.Y = xCoord + height - 1f - (float)((axisY.LogClamp(y) - axisY.m_dLogMinimum) * (height - 1f) / (axisY.m_dLogMaximum - axisY.m_dLogMinimum));
                }
            }
            return pValueCoord;
        }

        // transformations for several points at once -> fast
        internal ElvaRo.RenderingDefinitions.PointFloat[] LocationToValueCoord(ElvaRo.RenderingDefinitions.PointFloat[] pLoc, float y, float h, double xMin, double xMax, AxisX axisX, AxisY axisY)
        {
            // Null input or a missing chart gives an empty array, not null.
            if (pLoc == null || m_Chart == null)
            {
                return new ElvaRo.RenderingDefinitions.PointFloat[0];
            }

            int length = pLoc.Length;
            ElvaRo.RenderingDefinitions.PointFloat[] p = new ElvaRo.RenderingDefinitions.PointFloat[length];
            double fXScale = 0.0;
            double fYScale = 0.0;

            // When both axes are linear, a single loop computes both coordinates with an origin
            // and a signed scale.
            if (axisY.m_scaleType == ElvaRo.WinForms.Charting.ScaleType.Linear && axisX.m_scaleType == ElvaRo.WinForms.Charting.ScaleType.Linear)
            {
                if (xMax - xMin != 0.0)
                {
                    // The X scale spreads xMin..xMax, as passed in rather than the axis limits,
                    // over lmtct-1 minus the margins. Example: lmtct 1000, margins of 50 and xMin
                    // 0, xMax 899 give 1 pixel per unit. A zero span leaves the scale at 0.
                    fXScale = (m_Chart.lmtct - 1 - this.m_iMarginLeft - this.m_iMarginRight) / (xMax - xMin);
                }

                if (axisY.m_dMaximum - axisY.m_dMinimum != 0.0)
                {
                    fYScale = (h - 1) / (axisY.m_dMaximum - axisY.m_dMinimum);
                }

                float fXMin = this.m_iMarginLeft;
                float fYMin = y + h - 1;

                // A reversed axis starts at its right bound, lmtct minus the right margin, and
                // runs leftwards through a negated scale. Reversed Y starts at the area top y.
                if (axisX.m_bReversed)
                {
                    fXMin = m_Chart.lmtct - this.m_iMarginRight;
                    fXScale = -fXScale;
                }
                if (axisY.m_bReversed)
                {
                    fYMin = y;
                    fYScale = -fYScale;
                }

                // Y is measured from the axis minimum, not from a passed-in value.
                double fYMin_s = axisY.m_dMinimum;
                for (int i = 0; i < length; i++)
                {
                    p[i].X = fXMin + (float)((pLoc[i].X - xMin) * fXScale);
                    p[i].Y = fYMin - (float)((pLoc[i].Y - fYMin_s) * fYScale);
                }
                return p;
            }

            // In the mixed cases each coordinate is filled by its own loop, so a linear axis
            // paired with a logarithmic one still uses the linear formula.
            if (axisX.m_scaleType == ElvaRo.WinForms.Charting.ScaleType.Linear)
            {
                if (xMax - xMin != 0.0)
                {
                    fXScale = (m_Chart.lmtct - 1 - this.m_iMarginLeft - this.m_iMarginRight) / (xMax - xMin);
                }
                if (axisX.m_bReversed)
                {
                    for (int i = 0; i < length; ++i)
                    {
                        p[i].X = m_Chart.lmtct - (float)this.m_iMarginRight - (float)((pLoc[i].X - xMin) * fXScale);
                    }
                }
                else
                {
                    for (int i = 0; i < length; ++i)
                    {
                        p[i].X = this.m_iMarginLeft + (float)((pLoc[i].X - xMin) * fXScale);
                    }
                }
            }
            else
            {
                // Logarithmic X positions are linear in the log values between LogClamp(xMin) and
                // LogClamp(xMax).
                double min = axisX.LogClamp(xMin);
                // If xMin and xMax clamp to the same log value, range is zero and the division
                // below gives non-finite coordinates.
                double range = axisX.LogClamp(xMax) - min;
                double x;
                if (axisX.m_bReversed)
                {
                    for (int j = 0; j < length; ++j)
                    {
                        x = pLoc[j].X;
                        p[j].X = (float)m_Chart.lmtct - (float)this.m_iMarginRight - (float)((axisX.LogClamp(x) - min) * (float)(m_Chart.lmtct - 1 - this.m_iMarginLeft - this.m_iMarginRight) / range);
                    }
                }
                else
                {
                    for (int j = 0; j < length; ++j)
                    {
                        x = pLoc[j].X;
                        p[j].X = this.m_iMarginLeft + (float)((axisX.LogClamp(x) - min) * (float)(m_Chart.lmtct - 1 - this.m_iMarginLeft - this.m_iMarginRight) / range);
                    }
                }
            }
            // Y uses the same formulas as the single-point overload, with y as the area top and h
            // as its height.
            if (axisY.m_scaleType == ElvaRo.WinForms.Charting.ScaleType.Linear)
            {
                if (axisY.m_dMaximum - axisY.m_dMinimum != 0.0)
                {
                    fYScale = (h - 1) / (axisY.m_dMaximum - axisY.m_dMinimum);
                }
                if (axisY.m_bReversed)
                {
                    for (int i = 0; i < length; i++)
                    {
                        p[i].Y = y - (float)((pLoc[i].Y - axisY.m_dMinimum) * -fYScale);
                    }
                }
                else
                {
                    for (int i = 0; i < length; i++)
                    {
                        p[i].Y = y + (float)h - 1f - (float)((pLoc[i].Y - axisY.m_dMinimum) * fYScale);
                    }
                }
            }
            else
            {
                double y2;
                if (axisY.m_bReversed)
                {
                    for (int i = 0; i < length; ++i)
                    {
                        y2 = pLoc[i].Y;
                        p[i].Y = y + (float)((axisY.LogClamp(y2) - axisY.m_dLogMinimum) * (h - 1f) / (axisY.m_dLogMaximum - axisY.m_dLogMinimum));
                    }
                }
                else
                {
                    for (int i = 0; i < length; ++i)
                    {
                        y2 = pLoc[i].Y;
                        p[i].Y = y + h - 1f - (float)((axisY.LogClamp(y2) - axisY.m_dLogMinimum) * (h - 1f) / (axisY.m_dLogMaximum - axisY.m_dLogMinimum));
                    }
                }
            }
            return p;
        }

        // transformations for several points at once, rounded to whole pixels
        internal void LocationToValueCoord(int iIndex, PointDouble2D[] pLoc, float y, float height, double fVisibleMin, double fVisibleMax, AxisX axisX, AxisY axisY, ref ElvaRo.RenderingDefinitions.PointFloat[] pCoords)
        {
            // With null input or no chart, the caller's buffer is set to null.
            if (pLoc == null || m_Chart == null)
            {
                pCoords = null;
                return;
            }
            int length = pLoc.Length;
            // The caller's array is reused when its length matches. Otherwise a new one replaces
            // it through the ref parameter.
            if (pCoords == null || pCoords.Length != length)
            {
                pCoords = new ElvaRo.RenderingDefinitions.PointFloat[length];
            }
            double fXScale = 0.0;
            double fYScale = 0.0;
            var horSc = axisX.m_activeFormatInfo;
            double fRange = fVisibleMax - fVisibleMin;
            float fXMin = 0.0f;
            float fXRMax = 0.0f;
            // The axis area in use (scale breaks) sets the pixel span; otherwise the plot area between the
            // margins does.
            if (axisX.m_currentSegment != null)
            {
                fXMin = axisX.m_currentSegment.oqoit.Left;
                fXRMax = axisX.m_currentSegment.oqoit.Right - 1;
            }
            else
            {
                fXMin = this.m_iMarginLeft;
                fXRMax = m_Chart.lmtct - this.m_iMarginRight - 1;
            }
            // The active axis page's pixels per unit override the scale computed from the
            // visible range.
            if (horSc != null)
            {
                // Example for the fallback: lmtct 1000, margins of 50 and a visible range of
                // 0..450 give 899/450, about 2 pixels per unit. When horSc is set, its wpasf is
                // used as it stands.
                fXScale = horSc.wpasf;
            }
            else if (fRange != 0.0)
            {
                fXScale = (m_Chart.lmtct - 1 - this.m_iMarginLeft - this.m_iMarginRight) / fRange;
            }

            // A reversed X axis starts at fXRMax, the last pixel of its span, and runs leftwards.
            if (axisX.m_bReversed)
            {
                fXMin = fXRMax;
                fXScale = -fXScale;
            }
            // fRange is reused here for the Y span. A zero Y span leaves fYScale at 0, so all
            // points land on the area's base line.
            fRange = axisY.m_dMaximum - axisY.m_dMinimum;
            if (fRange != 0.0)
            {
                fYScale = (height - 1) / fRange;
            }
            float fYMin = y + height - 1;
            if (axisY.m_bReversed)
            {
                fYMin = y;
                fYScale = -fYScale;
            }
            double fYMin_s = axisY.m_dMinimum;
            // With scale breaks the origin value becomes the area's minimum. The scale above
            // was already fixed from the visible range or the scrollbar.
            if (axisX.HasScales())
            {
                // From here on, the area's own values oqoio and oqoip replace the passed visible
                // range as the X origin and end values.
                fVisibleMin = axisX.m_currentSegment.oqoio;
                fVisibleMax = axisX.m_currentSegment.oqoip;
            }
            if (axisX.m_scaleType == ElvaRo.WinForms.Charting.ScaleType.Linear && axisY.m_scaleType == ElvaRo.WinForms.Charting.ScaleType.Linear)
            {
                // Every point is handled on its own, so the backward loop order does not affect
                // the result.
                for (int i = length - 1; i >= 0; --i)
                {
                    // Coordinates are rounded to whole pixels in this overload.
                    pCoords[i].X = MathRoutines.RoundToInt(fXMin + (pLoc[i].m_X - fVisibleMin) * fXScale);
                    pCoords[i].Y = MathRoutines.RoundToInt(fYMin - (pLoc[i].m_Y - fYMin_s) * fYScale);
                }
                return;
            }
            // The non-linear path gets the origins and scales prepared above and rounds its
            // results too.
            LocationToValueCoordNonLinear(pLoc, height - 1f, fVisibleMin, fVisibleMax, axisX, axisY, pCoords, fXScale, fYScale, fXMin, fYMin, true);
        }

        internal ElvaRo.RenderingDefinitions.PointFloat[] LocationToValueCoord(PointDouble2D[] pLoc, float y, float height, double xMin, double xMax, AxisX axisX, AxisY axisY)
        {
            if (pLoc == null || m_Chart == null)
            {
                // Unlike the PointFloat overload, this one returns null, not an empty array, for
                // null input or a missing chart.
                return null;
            }
            int pointCount = pLoc.Length;
            var pointsTemp = new ElvaRo.RenderingDefinitions.PointFloat[pointCount];

            double xScale = 0f;
            double yScale = 0f;

            // The X scale always comes from xMin..xMax over the plot width. Axis areas and active
            // page scales are not used here.
            double range = xMax - xMin;
            if (range != 0.0)
            {
                xScale = (m_Chart.lmtct - 1 - m_iMarginLeft - m_iMarginRight) / range;
            }

            range = axisY.m_dMaximum - axisY.m_dMinimum;
            if (range != 0.0)
            {
                yScale = (height - 1f) / range;
            }

            float fXMin = m_iMarginLeft;
            float fYMin = y + height - 1;

            if (axisX.m_bReversed)
            {
                // The reversed X origin is lmtct minus the right margin, one pixel further right
                // than in the rounding overload.
                fXMin = m_Chart.lmtct - m_iMarginRight;
                xScale = -xScale;
            }
            if (axisY.m_bReversed)
            {
                fYMin = y;
                yScale = -yScale;
            }

            double yMin = axisY.m_dMinimum;

            if (axisX.m_scaleType == ElvaRo.WinForms.Charting.ScaleType.Linear && axisY.m_scaleType == ElvaRo.WinForms.Charting.ScaleType.Linear)
            {
                for (int i = 0; i < pointCount; ++i)
                {
                    pointsTemp[i].X = fXMin + (float)((pLoc[i].m_X - xMin) * xScale);
                    pointsTemp[i].Y = fYMin - (float)((pLoc[i].m_Y - yMin) * yScale);
                }
            }
            else
            {
                // Logarithmic or mixed axes go to the shared routine without rounding, so the
                // coordinates stay fractional.
                LocationToValueCoordNonLinear(pLoc, height - 1f, xMin, xMax, axisX, axisY, pointsTemp, xScale, yScale, fXMin, fYMin, false);
            }
            return pointsTemp;
        }

        private void LocationToValueCoordNonLinear(PointDouble2D[] pLocIn, float fYRange, double fXMinValue, double fXMaxValue, AxisX axisX, AxisY axisY, ElvaRo.RenderingDefinitions.PointFloat[] pCoords, double fXScale, double fYScale, float fXStart, float fYStart, bool bRound = true)
        {
            // Logarithmic X is spread over the axis area's Width when one is set. Otherwise it
            // uses the plot width minus one.
            float fAxisWidth = 0.0f;
            // The axis area's width replaces the plot width as the pixel span for
            // logarithmic X.
            if (axisX.m_currentSegment != null)
            {
                fAxisWidth = axisX.m_currentSegment.oqoit.Width;
            }
            else
            {
                fAxisWidth = m_Chart.lmtct - 1 - m_iMarginLeft - m_iMarginRight;
            }

            double fConvertXMin = axisX.LogClamp(fXMinValue);
            double fConvertXRange = axisX.LogClamp(fXMaxValue) - fConvertXMin;
            // Negating the log span makes reversed positions run leftwards from fXStart. Callers
            // have already moved fXStart to the right edge.
            if (axisX.m_bReversed)
            {
                fConvertXRange = -fConvertXRange;
            }

            double yMinValue = axisY.m_dMinimum;
            double yConvertMin = axisY.m_dLogMinimum;
            double yConvertRange = axisY.m_dLogMaximum - yConvertMin;
            // Negating the Y log span makes reversed values move down from fYStart. Callers set
            // fYStart to the area top for a reversed axis.
            if (axisY.m_bReversed)
            {
                yConvertRange = -yConvertRange;
            }

            bool bLinearX = axisX.m_scaleType == ElvaRo.WinForms.Charting.ScaleType.Linear;
            bool bLinearY = axisY.m_scaleType == ElvaRo.WinForms.Charting.ScaleType.Linear;

            for (int i = pLocIn.Length, x = 0; x < i; x++)
            {
                // Each axis independently uses either its linear scale or its log mapping, so a
                // linear X can be combined with a logarithmic Y.
                if (bLinearX)
                {
                    pCoords[x].X = fXStart + (float)((pLocIn[x].m_X - fXMinValue) * fXScale);
                }
                else
                {
                    pCoords[x].X = fXStart + (float)((axisX.LogClamp(pLocIn[x].m_X) - fConvertXMin) * fAxisWidth / fConvertXRange);
                }
                if (bLinearY)
                {
                    pCoords[x].Y = fYStart - (float)((pLocIn[x].m_Y - yMinValue) * fYScale);
                }
                else
                {
                    // Example: when LogClamp(y) lies 1 above yConvertMin, the log span is 2 and
                    // fYRange is 200, the point sits 100 px above fYStart on a normal axis.
                    pCoords[x].Y = fYStart - (float)((axisY.LogClamp(pLocIn[x].m_Y) - yConvertMin) * fYRange / yConvertRange);
                }
                if (bRound)
                {
                    pCoords[x].X = MathRoutines.RoundToInt(pCoords[x].X);
                    pCoords[x].Y = MathRoutines.RoundToInt(pCoords[x].Y);
                }
            }
        }

        /// <summary>
        /// Compute ValueX:n cm from point
        /// </summary>
        /// <param name="pAxis">axis (X or Y)</param>
        /// <param name="iCoordLength">length (width or height)</param>
        /// <param name="dValueLength">how long (width or height)</param>
        /// <returns>Compute ValueX:n cm from point</returns>
        internal double ValueCoordTransformationByLength(ElvaRo.WinForms.Charting.Axes.AxisXYBase pAxis, int iCoordLength, int dValueLength, int multiColumnValue = -1, double singleSegmentValueWidth = -1)
        {
            double dRet = 0.0;
            // For a Y axis, a pixel count (dValueLength) becomes a value length using the segment
            // height. Example: range 0..100 and a segment height of 201 give 0.5 per pixel, so 10
            // px is 5, or -5 on a reversed axis.
            if (pAxis is AxisY)
            {
                double fYScale = 0.0;
                (pAxis as AxisY).GetGraphSegmentTopAndHeight(out var fSegmentTop, out var fSegmentHeight);
                // A segment height of exactly one pixel leaves the scale at 0 and the result at 0.
                if (fSegmentHeight - 1 != 0.0)
                {
                    fYScale = (pAxis.m_dMaximum - pAxis.m_dMinimum) / (fSegmentHeight - 1);
                }
                dRet = dValueLength * fYScale;
                if (pAxis.m_bReversed)
                {
                    dRet = -dRet;
                }
            }
            else if (pAxis is AxisX)
            {
                // Only the X branch needs the chart. An axis that is neither X nor Y returns 0.
                if (m_Chart == null)
                {
                    return 0;
                }

                double fXScale = 0.0;
                double resultX = 0;
                // A positive multiColumnValue replaces the plot width as the pixel span. The -1
                // default means it is not used.
                if (0 < multiColumnValue)
                {
                    resultX = multiColumnValue;
                }
                else
                {
                    resultX = m_Chart.lmtct - 1 - m_iMarginLeft - m_iMarginRight;
                }


                if (resultX != 0.0)
                {
                    // A singleSegmentValueWidth of zero or more replaces the axis value span. The
                    // -1 default falls back to maximum minus minimum.
                    if (0.0 <= singleSegmentValueWidth)
                    {
                        fXScale = singleSegmentValueWidth / resultX;
                    }
                    else
                    {
                        fXScale = (pAxis.m_dMaximum - pAxis.m_dMinimum) / resultX;
                    }
                }


                // Example: plot width 900 and range 0..450 give 0.5 per pixel, so iCoordLength 20
                // returns 10, negated on a reversed axis.
                dRet = iCoordLength * fXScale;
                if (pAxis.m_bReversed)
                {
                    dRet = -dRet;
                }
            }
            return dRet;
        }

        /// <summary>
        /// Get's the information about top,heith and bottom coordinates of grahp segments.
        /// </summary>
        /// <returns></returns>
        [Description("Gets graph segment info (in PX).")]
        public GraphSegmentInfo GetGraphSegmentInfo()
        {
            // Without a chart or any Y axis, the default info is returned.
            GraphSegmentInfo gsi = new GraphSegmentInfo();
            // Without the chart or any Y axis the default info is returned.
            if (m_Chart == null || m_listYAxes == null || m_listYAxes.Count < 1)
            {
                return gsi;
            }

            // These defaults (Layered, with no segments) apply when no layout object exists.
            int dAxisLayoutGap = 20;
            YAxesLayout dAxisLayoutLayout = YAxesLayout.Layered;
            int dAxisLayoutSegments = 0;
            if (m_axisLayout != null)
            {
                dAxisLayoutGap = m_axisLayout.m_iSegmentsGap;
                dAxisLayoutLayout = m_axisLayout.m_YAxesLayout;
                if (m_axisLayout.m_listYAxisSegments != null)
                {
                    dAxisLayoutSegments = m_axisLayout.m_listYAxisSegments.Count;
                }
            }

            // Stacked counts one segment per Y axis. Layered counts a single one.
            if (dAxisLayoutLayout == YAxesLayout.Stacked)
            {
                dAxisLayoutSegments = m_listYAxes.Count;
            }
            else if (dAxisLayoutLayout == YAxesLayout.Layered)
            {
                dAxisLayoutSegments = 1;
            }

            gsi.GraphHeight = m_Chart.lmtcs - m_iMarginBottom - m_iMarginTop;
            gsi.FirstSegmentTop = m_iMarginTop;
            float useCount = m_listYAxes.Count;

            gsi.SegmentCount = 1;
            // If the first Y axis has a cached top of zero or less, or a negative cached height,
            // PreUpdateMargins runs before any cached value is read.
            if (m_listYAxes[0].GraphSegmentTopCached <= 0 || m_listYAxes[0].GraphSegmentHeightCached < 0)
            {
                PreUpdateMargins();
            }

            if (dAxisLayoutLayout == YAxesLayout.Layered)
            {
                // Layered still produces one entry per Y axis, each from that axis's own cached
                // top and height, whatever count was set above.
                gsi.SegmentCount = (int)useCount;
                gsi.SegmentTops = new float[gsi.SegmentCount];
                gsi.SegmentBottoms = new float[gsi.SegmentCount];
                for (int i = 0; i < gsi.SegmentCount; i++)
                {
                    gsi.SegmentTops[i] = m_listYAxes[i].GraphSegmentTopCached;
                    gsi.SegmentBottoms[i] = gsi.SegmentTops[i] + m_listYAxes[i].GraphSegmentHeightCached;
                }
            }
            else if ((dAxisLayoutLayout == YAxesLayout.Segmented && dAxisLayoutSegments <= 1)
                || (dAxisLayoutLayout == YAxesLayout.Stacked && useCount <= 1))
            {
                // This covers a single segment: Segmented with at most one listed segment, or
                // Stacked with one axis. The top is the top margin when no segments are listed.
                // The bottom is measured from FirstSegmentTop, which is still m_iMarginTop here,
                // plus the first axis's cached height.
                if (dAxisLayoutSegments == 0)
                {
                    gsi.SegmentTops = new float[1] { m_iMarginTop };
                }
                else
                {
                    gsi.SegmentTops = new float[1] { m_listYAxes[0].GraphSegmentTopCached };
                }
                gsi.SegmentBottoms = new float[1] { gsi.FirstSegmentTop + m_listYAxes[0].GraphSegmentHeightCached };
            }
            else if (dAxisLayoutLayout == YAxesLayout.Stacked)
            {
                gsi.SegmentCount = (int)useCount;
                gsi.SegmentTops = new float[gsi.SegmentCount];
                gsi.SegmentBottoms = new float[gsi.SegmentCount];
                // Stacked takes each axis's cached top and height. Filling from the last index to
                // the first gives the same arrays as a forward loop.
                for (int i = gsi.SegmentCount - 1,
                    i_last = 0; i >= i_last; --i)
                {
                    gsi.SegmentTops[i] = m_listYAxes[i].GraphSegmentTopCached;
                    gsi.SegmentBottoms[i] = gsi.SegmentTops[i] + m_listYAxes[i].GraphSegmentHeightCached;
                }
            }
            else if (dAxisLayoutLayout == YAxesLayout.Segmented)
            {
                gsi.SegmentCount = dAxisLayoutSegments;
                gsi.SegmentTops = new float[dAxisLayoutSegments];
                gsi.SegmentBottoms = new float[dAxisLayoutSegments];
                for (int i = 0; i < dAxisLayoutSegments; ++i)
                {
                    // Segmented takes tops from each segment's natmz and bottoms from natmz plus
                    // natsb.
                    gsi.SegmentTops[i] = (m_axisLayout.m_listYAxisSegments[i]).natmz;
                    gsi.SegmentBottoms[i] = (m_axisLayout.m_listYAxisSegments[i]).natsb + gsi.SegmentTops[i];
                }
                gsi.FirstSegmentTop = m_axisLayout.m_listYAxisSegments[0].natmz;
            }
            if (gsi.SegmentTops.Length > 0)
            {
                // FirstSegmentTop ends up as the first entry's top, overriding the values assigned
                // earlier.
                gsi.FirstSegmentTop = gsi.SegmentTops[0];
            }

            return gsi;
        }
    }
}
#pragma warning restore CS1591, CS0067

// Out of the build: DoAxisDrawingX of UserControl_ChartXY.xaml.cs, a repeat of the X-axis drawing
// that the chart calls as fnDrawAxisX (LanneRen.XAxisDrawing); nothing calls this copy, and its body needs TextDisplayable /
// ScaleBreakBins, declared nowhere. Moved here verbatim.

namespace ElvaRo.WPF.ChartingMVVM
{
    public sealed partial class LightningChart
    {
        /// <summary>
        /// Draws one X axis, or one scale-break segment of it when bin is set: ticks, labels,
        /// end-point labels, strips, grids, body, break borders, title and units. Labels are
        /// appended to the ref lists.
        /// </summary>
        private void DoAxisDrawingX(AxisX axis, int axisPosType, int nbStripCount, float cursortButtonX, float baseLength, int iId,
             double axisMinimum, double axisMaximum, bool bForceDrawLabels, bool bMasterAxis, bool bDrawAxisX, bool bDrawGridX, bool bDoPaint,
            ref List<TextDisplayable> majorLabels, ref List<TextDisplayable> minorLabels,
            ref List<TextDisplayable> endpointLabels, ScaleBreakBins bin = null)
        {
            // An invisible axis draws nothing and leaves the label lists untouched.
            if (!axis.m_bVisible) return;
            AxisLayout axisLayout = m_viewXY.m_axisLayout;
            XAxisAutoPlacement axisAutoPlacement = XAxisAutoPlacement.Off;
            if (axisLayout != null)
            {
                axisAutoPlacement = axisLayout.m_XAxisAutoPlacement;
            }

            // Calculate position            
            float axisPos = (int)(axisAutoPlacement == XAxisAutoPlacement.Off ?
                (cursortButtonX + ((axis.m_dPositionInPercents / 100) * baseLength)) : cursortButtonX - 1);

            double majorDivMagnitude = axis.m_dMajorDivMagnitude;
            double start;
            if (axisMinimum >= 0)
            {
                start = axisMinimum + majorDivMagnitude - ((axisMinimum + majorDivMagnitude) % majorDivMagnitude);
            }
            else
            {
                start = axisMinimum + majorDivMagnitude - ((axisMinimum - majorDivMagnitude) % majorDivMagnitude);
            }

            if (axisMinimum < 0)
            {
                start -= majorDivMagnitude;
            }

            if (axisMinimum == 0)
            {
                start = 0;
            }

            int majorTicksLineLength = 0;
            int minorTicksLineLength = 0;
            int labelTickGap = (int)axis.m_dLabelTickGap;
            double[] allDivLineLabelValues = null;
            bool[] customAxisIsMajor = null;
            double[] customAxisGridPositions = null;
            int[] customAxisWidths = null;
            double customMajorTickLength = 0;

            // Custom ticks supply the tick values, major flags, grid positions, widths and the
            // major tick length in one call.
            if (axis.m_bCustomTicksEnabled)
                allDivLineLabelValues = axis.GetTickCoordinatesFromValues(axisMinimum, axisMaximum, ref customAxisIsMajor, ref customAxisGridPositions, ref customAxisWidths, bDrawGridX, bDrawAxisX, ref customMajorTickLength);

            if (axis.m_majorTickStyle != null)
            {
                if (axis.m_bCustomTicksEnabled)
                    majorTicksLineLength = (int)customMajorTickLength;
                else
                    majorTicksLineLength = axis.m_majorTickStyle.m_iLineLength;
            }

            if (axis.m_minorTickStyle != null)
            {
                minorTicksLineLength = axis.m_minorTickStyle.m_iLineLength;
            }


            // Curve line offset correction based on the alignment.
            int correction = 0;
            // axisPos + correction is the body's top edge for every alignment. Top puts the body
            // fully above axisPos, and Center puts it half above, truncated. Example: thickness 3
            // gives a Center correction of −1.
            if (axis.m_enumAlignment == AlignmentVertical.Top)
            {
                correction = (int)(-axis.m_dAxisThickness);

            }
            else if (axis.m_enumAlignment == AlignmentVertical.Center)
            {
                correction = (-(int)(axis.m_dAxisThickness / 2.0d));

            }

            // Axis body coordinates:

            axis.m_rectAxisArea.X = m_iMarginLeft;
            axis.m_rectAxisArea.Width = m_iWidth - m_iMarginLeft - m_iMarginRight;


            if (axis.m_bLabelsVisible)
            {
                // Thickness plus a gap on both sides of the labels plus label height. Example:
                // thickness 2, gap 3, labels 12 gives 20.
                axis.m_rectAxisArea.Height = (int)(axis.m_dAxisThickness + (2 * axis.m_dLabelTickGap) + axis.m_labelsHeight);

            }
            else
            {
                axis.m_rectAxisArea.Height = (int)(axis.m_dAxisThickness + (axis.m_dLabelTickGap * 1));

            }

            // The area is at least as tall as the longest tick, even when labels and gap are
            // smaller.
            axis.m_rectAxisArea.Height = Math.Max(axis.m_rectAxisArea.Height, majorTicksLineLength);
            axis.m_rectAxisArea.Height = Math.Max(axis.m_rectAxisArea.Height, minorTicksLineLength);


            // Major ticks coordinates
            float majorTicksStart = axisPos + correction;
            // add or subtract half of the ticks width if the major tick alignment isn't near.

            if (axis.m_majorTickStyle != null)
            {

                // check major ticks alignment
                if (axis.m_majorTickStyle.m_enumAlignment == Alignment.Center)
                {
                    // Center: the tick straddles the middle of the axis body. Example: axisPos
                    // 100, length 8, thickness 3, bottom alignment: 100 − 4 + 0 + 1 = 97, then
                    // 97.5 after the half-pixel shift, ending at 105.5.
                    majorTicksStart = (axisPos - ((majorTicksLineLength) / 2)) + (correction) + ((int)((axis.m_dAxisThickness) / 2));

                }
                else if (axis.m_majorTickStyle.m_enumAlignment == Alignment.Near)
                {
                    // Near: the tick ends at the body's lower edge (axisPos + correction +
                    // thickness) and extends upward.
                    majorTicksStart = (axisPos - ((majorTicksLineLength)) + (correction)) + (int)(axis.m_dAxisThickness);
                }
            }
            else
            {
                // With no major tick style the length is 0, so start and end both sit at the
                // body's top edge.
                majorTicksStart = axisPos - ((majorTicksLineLength)) + correction;

            }

            // Half-pixel shift. The end point is derived from this start, so it moves with it.
            majorTicksStart += 0.5f;

            float majorTicksEnd = majorTicksStart + majorTicksLineLength;


            // Axis labels Y coordinate

            float labelsY = axisPos;
            // Near puts labels one gap above the tick start, Far one gap below the tick end. Any
            // other value leaves them at axisPos.
            if (axis.m_enumLabelsPos == Alignment.Near)
            {
                labelsY = (majorTicksStart) - (labelTickGap);
            }
            if (axis.m_enumLabelsPos == Alignment.Far)
            {
                labelsY = (majorTicksEnd) + (labelTickGap);
            }


            // Minor ticks coordinates

            // add or subtract half of the ticks width if the minor tick alignment isn't near.
            float minorTicksStart = axisPos + correction;
            if (axis.m_minorTickStyle != null)
            {

                if (axis.m_minorTickStyle.m_enumAlignment == Alignment.Center)
                {
                    minorTicksStart = axisPos - ((int)((minorTicksLineLength) / 2)) + (correction) + ((int)((axis.m_dAxisThickness) / 2));

                }
                else if (axis.m_minorTickStyle.m_enumAlignment == Alignment.Near)
                {
                    minorTicksStart = (axisPos - ((minorTicksLineLength)) + (correction)) + (int)(axis.m_dAxisThickness);
                }

            }


            float minotTicksEnd = minorTicksStart + minorTicksLineLength;


            // Get the labels
            int tickIndex = 0;
            string labelFormat;
            ScaleInfo si;
            // Type 0 uses the primary scale. Any other value uses the secondary scale, which may
            // have no levels. The values then stay null, customAxisTicksNr is 0 and no ticks or
            // labels are produced.
            if (axisPosType == 0)
            {
                si = axis.m_divisions.PrimaryScale;
                // Use the automatic division values unless custom ticks are enabled
                if (!axis.m_bCustomTicksEnabled)
                    allDivLineLabelValues = axis.m_divisions.PrimaryLevels[axis.m_iPrimaryLevel].Values;

            }
            else
            {
                si = axis.m_divisions.SecondaryScale;
                // Use the automatic division values unless custom ticks are enabled
                if (!axis.m_bCustomTicksEnabled && axis.m_divisions.SecondaryLevels.Count > 0)
                    allDivLineLabelValues = axis.m_divisions.SecondaryLevels[axis.m_iSecondaryLevel].Values;

            }
            labelFormat = si.FormatString;
            var labelDecimals = si.Decimals;
            // Must be measured before the initial overlap end point below, which uses it.
            axis.m_iLabelWidth = axis.MeasureLabelWidth(false);

            bool axisIsLogarithmic = axis.m_scaleType == ScaleType.Logarithmic;
            int axisLength = m_iWidth - m_iMarginLeft - m_iMarginRight;
            float axisLeft = m_iMarginLeft;
            float axisRight = m_iWidth - m_iMarginRight;

            if (bin != null)
            {

                axisLeft = (int)bin.m_coordsRD.Left;
                // The right edge is the smaller of the plot right edge and the segment right edge.
                // Only the segment value gets +0.5 before truncation. Example: plot right 500,
                // segment right 320.4 gives (int)320.9 = 320.
                axisRight = (int)(axisRight < bin.m_coordsRD.Right ? axisRight : bin.m_coordsRD.Right + 0.5f);

                axisLength = (int)(axisRight - axisLeft);
            }
            int customAxisTicksNr = 0;

            if (allDivLineLabelValues != null)
                customAxisTicksNr = allDivLineLabelValues.Length;

            // Major ticks line coordinates
            PointFloat[] tickCoords = new PointFloat[customAxisTicksNr * 2];

            PointFloat tickLabelPosition = new PointFloat();

            // Labels are drawn at 90 % of the font size. The title and units below use the same
            // factor.
            TextStyle labelTextStyle = new TextStyle(axis.m_labelsFont, axis.m_labelsFont.m_fSize * .9f);
            PointFloat axisLabelsOffset = axis.m_labelsOffset;
            RectangleRD labelsBoundingRect = RectangleRD.Empty;

            int sampleLabelCharCount = 0;
            int sampleLabelWidth = 0;

            int labelCount = 0;

            if (labelFormat != si.FormatString)
            {
                labelFormat = si.FormatString;
            }

            if (labelDecimals != si.Decimals)
            {
                labelDecimals = si.Decimals;
            }



            int interval = GetLabelDisplayInterval(axis, axisMinimum, axisMaximum, labelFormat, labelDecimals, allDivLineLabelValues, customAxisTicksNr, labelTextStyle,
                m_txtMeasurer, ref sampleLabelCharCount, ref sampleLabelWidth);

            // Start half a label width outside the left edge, so a first label centred at x ≥
            // padding passes the overlap test. Reversed axes place labels right to left, so they
            // start past the right edge instead.
            int lastLabelEndPoint = -axis.m_iLabelWidth / 2;

            if (axis.m_bReversed)
            {
                if (bin != null)
                {
                    lastLabelEndPoint = (int)(bin.m_coordsRD.Right + axis.m_iLabelWidth / 2);
                }
                else
                {
                    lastLabelEndPoint = m_iWidth + (axis.m_iLabelWidth / 2);
                }

            }

            // No label filtering takes place when custom ticks are used without division reduction.
            bool bSkipLabelFiltering = axis.m_bCustomTicksEnabled && !axis.m_bDivisionReduction;
            // Minimum gap between two adjacent labels
            int labelPadding = 4;
            var scaleOffset = si.Offset;


            double logMin = 0;
            double logMax = 0;
            // Logs are computed only for logarithmic scales. Linear scales pass zeros.
            if (axis.m_scaleType == ScaleType.Logarithmic)
            {
                logMin = axis.GetLog(axisMinimum);
                logMax = axis.GetLog(axisMaximum);

            }

            for (int labelIndex = 0; labelIndex < customAxisTicksNr; labelIndex++)
            {
                double value = allDivLineLabelValues[labelIndex];
                float tickPosition = (float)axis.GetPositionRelativeToAxisInPixels(axisMinimum, logMin, logMax, value, scaleOffset, axisLength, axisLeft, axisRight);
                // Tick X is rounded so ticks, labels and grid lines share whole-pixel positions.
                int tickX = MathRoutines.RoundToInt(tickPosition);
                tickCoords[tickIndex].X = tickX;
                tickCoords[tickIndex].Y = majorTicksStart;
                tickCoords[tickIndex + 1].X = tickX;
                // A custom grid position shortens the tick to start + position. Example: start
                // 100.5, length 10, position 6 gives an end of 106.5.
                if (axis.m_bCustomTicksEnabled && customAxisGridPositions.Length != 0)
                {
                    tickCoords[tickIndex + 1].Y = majorTicksEnd - (majorTicksLineLength - (float)customAxisGridPositions[labelIndex]);
                }
                else
                {
                    tickCoords[tickIndex + 1].Y = majorTicksEnd;
                }

                // Only values inside [axisMinimum, axisMaximum] become labels. labelCount counts
                // these candidates, including ones later hidden by overlap, and it feeds the
                // end-point threshold below.
                if (bDrawAxisX && axis.m_bLabelsVisible && axisMinimum <= value && value <= axisMaximum)
                {
                    labelCount++;
                    string labelText = axis.GetCustomLabelText(value);
                    if (string.IsNullOrEmpty(labelText))
                    {
                        labelText = axis.FormatAxisValue(value, labelDecimals, labelFormat, true);
                    }

                    if (!string.IsNullOrEmpty(labelText))
                    {
                        // Estimate the label width from the measured sample label
                        int labelLength = 0;
                        if (sampleLabelCharCount > 0)
                        {
                            // Label width is scaled from the measured sample instead of measuring
                            // each label. Example: sample of 5 chars at 40 px, label of 7 chars
                            // gives 56 px. With no sample (zero chars) the width is 0 and the
                            // label is skipped.
                            labelLength = (int)((float)labelText.Length * sampleLabelWidth / sampleLabelCharCount);
                        }

                        if (labelLength > 0)
                        {
                            int halfLabelLength = labelLength / 2;
                            bool bShowLabel = false;
                            // Custom ticks ignore the display interval. The first tick, or every
                            // tick when filtering is skipped, is always shown. Any other label
                            // needs its near edge plus padding to clear the last shown label's far
                            // edge, with one pixel of tolerance. Example: last end 120, tick 150,
                            // half width 20, padding 4: 150 − 20 − 4 = 126 > 119, so it is shown
                            // and the last end becomes 170.
                            if (axis.m_bCustomTicksEnabled)
                            {
                                if (bSkipLabelFiltering || labelIndex == 0)
                                {
                                    bShowLabel = true;
                                }
                                else if (axis.m_bReversed)
                                {
                                    if (tickX + halfLabelLength + labelPadding < lastLabelEndPoint + 1)
                                    {
                                        bShowLabel = true;
                                    }
                                }
                                else if (lastLabelEndPoint - 1 < tickX - halfLabelLength - labelPadding)
                                {
                                    bShowLabel = true;
                                }

                                if (bShowLabel)
                                {
                                    if (axis.m_bReversed)
                                    {
                                        lastLabelEndPoint = tickX - halfLabelLength;
                                    }
                                    else
                                    {
                                        lastLabelEndPoint = tickX + halfLabelLength;
                                    }
                                }
                            }
                            else if (bSkipLabelFiltering || labelIndex % interval == 0 || (labelIndex == customAxisTicksNr - 1 && interval == 1))
                            {
                                if (bSkipLabelFiltering)
                                {
                                    bShowLabel = true;
                                    if (axis.m_bReversed)
                                    {
                                        lastLabelEndPoint = tickX - halfLabelLength;
                                    }
                                    else
                                    {
                                        lastLabelEndPoint = tickX + halfLabelLength;
                                    }
                                }
                                else if (axis.m_bReversed)
                                {
                                    if (tickX + halfLabelLength + labelPadding < lastLabelEndPoint)
                                    {
                                        bShowLabel = true;
                                        lastLabelEndPoint = tickX - halfLabelLength;
                                    }
                                }
                                else if (lastLabelEndPoint < tickX - halfLabelLength - labelPadding)
                                {
                                    bShowLabel = true;
                                    lastLabelEndPoint = tickX + halfLabelLength;
                                }
                            }

                            // The overlap end point has already been advanced above, so a label
                            // dropped here for lying outside the span still blocks its neighbours.
                            // One pixel of tolerance on each side keeps ticks sitting exactly on
                            // the edges.
                            if (bShowLabel && axisLeft <= tickX + 1 && tickX - 1 <= axisRight)
                            {
                                tickLabelPosition.X = tickX;
                                tickLabelPosition.Y = MathRoutines.RoundToInt(labelsY);
                                if (axis.m_bLabelsVisible)
                                {
                                    majorLabels.Add(new TextDisplayable(axis.m_majorTickStyle, axis.m_title, labelText, tickLabelPosition, labelTextStyle, axisLabelsOffset,
                                        TextAlignmentHorizontal.Center, (TextAlignmentHorizontal)axis.m_enumLabelsPos, axis.m_dLabelsAngle, ref labelsBoundingRect));
                                }
                            }
                        }
                    }
                }

                // Advances for every tick, labelled or not, so tickCoords holds a start/end pair
                // for each value.
                tickIndex += 2;
            }

            // A threshold of −1 or less always allows end-point labels. Otherwise they are allowed
            // only while fewer than threshold in-range labels exist. Example: threshold 3 with 2
            // labels allows them.
            bool bEndPointLabelsAllowed = axis.m_iEndPointMajorTickThreshold > -1 ? labelCount < axis.m_iEndPointMajorTickThreshold : true;
            if (bDrawAxisX && axis.m_bLabelsVisible && axis.m_bEndPointLabelsVisible && bEndPointLabelsAllowed)
            {
                // labelCount == 0 is tested first. With no tick values labelCount stays zero, so
                // the value array is only indexed when it is non-empty.
                if (labelCount == 0 || axisMinimum < allDivLineLabelValues[0])
                {
                    // With an empty label list the neighbour is null and its index is −1.
                    int firstIndex = majorLabels.Count > 0 ? 0 : -1;
                    TextDisplayable firstLabel = firstIndex >= 0 ? majorLabels[firstIndex] : null;
                    AddEndPointLabel(axisMinimum, firstLabel, firstIndex, IsBeforeFirstLabel, ref majorLabels);
                }

                if (labelCount == 0 || axisMaximum > allDivLineLabelValues[allDivLineLabelValues.Length - 1])
                {
                    int lastIndex = majorLabels.Count - 1;
                    TextDisplayable lastLabel = lastIndex >= 0 ? majorLabels[lastIndex] : null;
                    AddEndPointLabel(axisMaximum, lastLabel, lastIndex, IsAfterLastLabel, ref majorLabels);
                }
            }

            PointFloat[] minorTickCoords = null;
            double[] minorTickValues = null;
            // Minor ticks are computed only when a minor grid or minor ticks are visible and at
            // least one major tick exists. minorTickValues is filled only on the logarithmic path.
            if ((axis.m_minorGrid != null && axis.m_minorGrid.m_bVisible) ||
                (axis.m_minorTickStyle != null && axis.m_minorTickStyle.m_bVisible))
            {

                if (customAxisTicksNr > 0)
                {
                    if (axisIsLogarithmic)
                    {
                        // number of logarithmic minor tick lines varies. 

                        minorTickCoords = GetLogMinorTickCoords(tickCoords, allDivLineLabelValues, true, axis.m_iMinorDivCount,
                            minorTicksStart, minotTicksEnd, axisLeft, axisRight, axis.m_bReversed, axis.m_dLogBase, axis, out minorTickValues);
                    }
                    else
                    {
                        minorTickCoords = GetMinorTickCoords(allDivLineLabelValues, axis, axisMinimum, axisMaximum, scaleOffset, axisLength, minorTicksStart, minotTicksEnd, axisLeft, axisRight);
                    }

                }
            }
            if (bDrawAxisX && axisIsLogarithmic)
            {
                if (minorTickCoords != null && minorTickCoords.Length > 0)
                {
                    // On logarithmic axes extra end-point labels are added when the shown labels
                    // number at most the threshold (inclusive here). A negative threshold never
                    // passes this test.
                    if (majorLabels.Count <= axis.m_iEndPointMajorTickThreshold &&
                           axis.m_bEndPointLabelsVisible)
                    {
                        // Draw endpoint (min and max) labels close to tick above X axis
                        tickLabelPosition.Y = labelsY;

                        drawEndPointLabels(labelDecimals, tickLabelPosition, labelTextStyle, axisLabelsOffset, labelsBoundingRect, 2, tickCoords, minorTickCoords, minorTickValues, majorLabels, axis, axis.m_title, TextAlignmentHorizontal.Center, (TextAlignmentHorizontal)axis.m_enumLabelsPos);

                    }
                }
            }



            int tickCount = tickCoords.Length;

            // Only the axis whose id matches the layout's grid axis index paints strips, so
            // several X axes don't stack them.
            if (axisLayout != null && iId == axisLayout.m_iXGridAxisIndex && bDrawGridX)
            {
                if (axisLayout.m_axisGridStrips == XYAxisGridStrips.Both ||
                    axisLayout.m_axisGridStrips == XYAxisGridStrips.X)
                {
                    if (axis.m_bCustomTicksEnabled)
                    {
                        // Calculate strips between each custom axis tickmark measure
                        // Only works if we have 2 or more tickmarks
                        int axisTicksCount = axis.m_customAxisTicks.Count;
                        // Custom ticks are paired in list order (0–1, 2–3, …) because i is
                        // incremented twice per pass. An odd trailing tick gets no strip.
                        if (axisTicksCount > 1)
                        {
                            majorGridStripCoordinatesList.Clear();

                            for (int i = 0; i < axisTicksCount; i++)
                            {
                                CustomAxisTick c = axis.m_customAxisTicks[i];
                                float t1 = MathRoutines.RoundToInt((float)axis.GetPositionRelativeToAxisInPixels(axisMinimum, axis.GetLog(axisMinimum), axis.GetLog(axisMaximum), c.m_dValue, scaleOffset, axisLength, axisLeft, axisRight));
                                i++;
                                if (i < axisTicksCount)
                                {
                                    CustomAxisTick c2 = axis.m_customAxisTicks[i];
                                    float t2 = MathRoutines.RoundToInt((float)axis.GetPositionRelativeToAxisInPixels(axisMinimum, axis.GetLog(axisMinimum), axis.GetLog(axisMaximum), c2.m_dValue, scaleOffset, axisLength, axisLeft, axisRight));
                                    float leftClippingPos = 0;
                                    float rightClippingPos = 0;
                                    bool bDrawGrid = false;

                                    // Both ends among the tick values: the strip spans them. Only
                                    // one end present: the strip runs to the axis m_dMaximum or
                                    // m_dMinimum instead. Neither present: no strip.
                                    if (ArrayUtils.Contains<double>(allDivLineLabelValues, c.m_dValue) &&
                                        ArrayUtils.Contains<double>(allDivLineLabelValues, c2.m_dValue))
                                    {
                                        leftClippingPos = t1;
                                        rightClippingPos = t2;
                                        bDrawGrid = true;
                                    }
                                    else if (ArrayUtils.Contains<double>(allDivLineLabelValues, c.m_dValue) &&
                                        !ArrayUtils.Contains<double>(allDivLineLabelValues, c2.m_dValue))
                                    {
                                        leftClippingPos = t1;
                                        rightClippingPos = MathRoutines.RoundToInt((float)axis.GetPositionRelativeToAxisInPixels(axisMinimum, axis.GetLog(axisMinimum), axis.GetLog(axisMaximum), axis.m_dMaximum, scaleOffset, axisLength, axisLeft, axisRight));
                                        bDrawGrid = true;
                                    }
                                    else if (!ArrayUtils.Contains<double>(allDivLineLabelValues, c.m_dValue) &&
                                        ArrayUtils.Contains<double>(allDivLineLabelValues, c2.m_dValue))
                                    {
                                        leftClippingPos = MathRoutines.RoundToInt((float)axis.GetPositionRelativeToAxisInPixels(axisMinimum, axis.GetLog(axisMinimum), axis.GetLog(axisMaximum), axis.m_dMinimum, scaleOffset, axisLength, axisLeft, axisRight));
                                        rightClippingPos = t2;
                                        bDrawGrid = true;
                                    }

                                    if (bDrawGrid)
                                    {
                                        RectangleRD stripRect;

                                        stripRect = new RectangleRD();
                                        stripRect.Y = m_iMarginTop;
                                        stripRect.Height = m_iHeight - m_iMarginBottom - m_iMarginTop;
                                        stripRect.Width = Math.Abs(leftClippingPos - rightClippingPos);
                                        stripRect.X = Math.Min(leftClippingPos, rightClippingPos);

                                        majorGridStripCoordinatesList.Add(stripRect);
                                    }


                                }

                            }
                        }
                    }
                    else if (2 < tickCount)
                    {
                        int lIndex = 0;
                        int lValuesCount = allDivLineLabelValues.Length;
                        // An unset reference (invalid or exactly zero) takes tick values in order
                        // until one is neither. Example: values 0,10,20 yield 10. The value is
                        // stored on the axis, so the next draw keeps the same strips filled when
                        // the visible ticks shift.
                        while ((ChartTools.IsInvalid(axis.m_dStripReferenceValue) || axis.m_dStripReferenceValue == 0.0) && (lIndex < lValuesCount))
                        {
                            axis.m_dStripReferenceValue = allDivLineLabelValues[lIndex++];
                        }
                        double ld = (allDivLineLabelValues[1] - allDivLineLabelValues[0]) * 2;
                        int itmp = 0;
                        // Strip phase test. ld is two division steps, which is one filled strip
                        // plus one empty gap. If the first tick's remainder differs from the
                        // stored reference's remainder by more than ld/8, the filled strips start
                        // one tick later. Example: values 0,10,20, reference 10 gives ld 20; |0 %
                        // 20| = 0 and |10 % 20| = 10; the difference 10 is more than 2.5, so itmp
                        // becomes 2 and the reference becomes 10.
                        if (ld / 8 < Math.Abs((Math.Abs(allDivLineLabelValues[0] % ld) - Math.Abs(axis.m_dStripReferenceValue % ld))))
                        {
                            axis.m_dStripReferenceValue = allDivLineLabelValues[1];
                            itmp = 2;
                        }
                        else
                        {
                            axis.m_dStripReferenceValue = allDivLineLabelValues[0];
                        }
                        RectangleRD lRect;
                        lRect = new RectangleRD();
                        lRect.Y = m_iMarginTop;
                        lRect.Height = m_iHeight - m_iMarginBottom - m_iMarginTop;
                        int ii0 = itmp;
                        majorGridStripCoordinatesList.Clear();
                        float x = (int)axisLeft;
                        float x2 = (int)axisRight;
                        int l2 = tickCoords.Length;
                        lRect.X = tickCoords[2].X;
                        // Pixel spacing of the first two ticks, used only to extend strips past
                        // the first or last tick.
                        float dist = Math.Abs(tickCoords[0].X - tickCoords[2].X);
                        float indexMultiplier = (axis.m_bReversed) ? -1 : 1; // Considering the case when the axis is reversed
                        // The loop runs while the strip still overlaps [axisLeft, axisRight]. ii0
                        // grows by 4, so every second interval is filled, and the bound l2 + 2
                        // allows at most one extrapolated strip past the last tick.
                        while (x <= lRect.X + lRect.Width && x2 >= lRect.X && ii0 <= l2 + 2)
                        {
                            float x1 = 0;
                            float xOffset = 0;

                            // Index ii0 counts points, two per tick. Below index 2 the strip
                            // starts one tick spacing before the first tick. Past the end of
                            // tickCoords the strip is extrapolated by 2*dist from the previous
                            // strip, so both cases assume even spacing.
                            xOffset = ii0 < l2 ? tickCoords[ii0].X : lRect.X + ((lRect.Width + 2 * dist) * indexMultiplier);
                            x1 = ((ii0 < 2) || (ii0 > l2)) ? (xOffset - dist * indexMultiplier) : tickCoords[ii0 - 2].X;

                            lRect.Width = Math.Abs(xOffset - x1);
                            lRect.X = Math.Min(x1, xOffset);
                            majorGridStripCoordinatesList.Add(lRect);
                            ii0 += 4;
                        }
                    }
                    if (0 < majorGridStripCoordinatesList.Count)
                    {
                        PointLineShape majorGridStripsShape;
                        // The current clip is saved and restored after the strips. Strips are
                        // clipped to the segment, or to the plot area of width axisLength.
                        RectangleRD pathShape = m_pathShape.GetClipRectangle();
                        if (bin != null)
                        {
                            m_pathShape.SetClipRectangle(bin.m_coordsRD);
                        }
                        else
                        {
                            m_pathShape.SetClipRectangle(new RectangleRD(m_iMarginLeft, m_iMarginTop, axisLength, m_iHeight - m_iMarginTop - m_iMarginBottom));
                        }
                        majorGridStripsShape = m_pathShape.CreateStripsShape(
                          majorGridStripCoordinatesList.ToArray(), axis.m_gridStripColor,
                        axis.m_gridStripColor, BlendState.Alpha, 0f, axis.m_gridStripColor);
                        m_pathShape.DrawShape(majorGridStripsShape, true);
                        m_pathShape.SetClipRectangle(pathShape);
                        DisposeUtils.SafeDispose(majorGridStripsShape);
                    }
                }
            }



            if (bDrawGridX)  // Grid X drawing
            {

                // minor grid
                if (axis.m_minorGrid != null && axis.m_minorGrid.m_bVisible && !axis.m_bCustomTicksEnabled)
                {

                    // Avoid anti aliasing the line.
                    LineStyle pen = new LineStyle(null);
                    pen.m_enumAntiAliasing = LineAntialias.None;
                    pen.m_color = axis.m_minorGrid.m_color;
                    pen.m_enumPattern = axis.m_minorGrid.m_enumPattern;
                    pen.m_iPatternScale = axis.m_minorGrid.m_iPatternScale;
                    pen.m_dWidth = 1;

                    PointFloat[] minorTicks = checkGridValidity(minorTickCoords, axisLeft, axisRight);
                    PointLineShape minorShape = m_pathShape.CreateLineShape(DrawGridLines(minorTicks, true, axis.m_minorGrid), true,
                        1f, LineTriplet.LineListTriplet, 1, LineBlendMode.Alpha, axis.m_minorGrid.m_color.ToArgb(), LineDrawDataType.Undefined, true, false);

                    // Stencil to the segment rectangle so the minor grid paints only inside it. It
                    // stays active until EndStencil after the draw.
                    if (bin != null)
                    {
                        PointLineShape tmpMegaShapeStep222 = m_pathShape.CreateRectangleShape(bin.m_coordsRD, 0d, ColorRD.White, ColorRD.White, 0d);
                        m_pathShape.DrawStencil(tmpMegaShapeStep222);
                        m_pathShape.BeginStencil();

                        tmpMegaShapeStep222.Dispose();

                    }
                    m_pathShape.DrawShape(minorShape, true);

                    minorShape.Dispose();
                    pen.Dispose();

                    if (bin != null)
                    {
                        m_pathShape.EndStencil();
                    }

                }


                // major grid
                if (axis.m_majorGrid != null && axis.m_majorGrid.m_bVisible)
                {

                    // Bounds widened by half a pixel so grid lines on rounded edge positions are
                    // kept.
                    PointFloat[] majorGrid = checkGridValidity(tickCoords, axisLeft - 0.5f, axisRight + 0.5f);

                    // Avoid anti aliasing the line.
                    LineStyle pen = new LineStyle(null);
                    pen.m_enumAntiAliasing = LineAntialias.None;
                    pen.m_color = axis.m_majorGrid.m_color;
                    pen.m_enumPattern = axis.m_majorGrid.m_enumPattern;
                    pen.m_iPatternScale = axis.m_majorGrid.m_iPatternScale;
                    pen.m_dWidth = 1;

                    PointLineShape majorShape;

                    // Custom ticks draw dashed grid lines, with dash patterns derived from
                    // per-tick widths and major flags.
                    if (axis.m_bCustomTicksEnabled)
                    {
                        int[] dashes = axis.GetCustomMajorGridDashStyle(tickCoords, customAxisWidths, customAxisIsMajor, m_viewXY, m_iHeight, m_iWidth, axis.m_majorGrid);
                        majorShape = m_pathShape.CreateDashedLineShape(checkGridValidityCulling(majorGrid, true),
                            true, pen, false, dashes);
                    }
                    else
                    {
                        majorShape = m_pathShape.CreateLineShape(checkGridValidityCulling(majorGrid, true),
                        true, pen, false);
                    }

                    if (bin != null)
                    {
                        // Change the mask so we can only paint the required area.
                        PointLineShape tmpMegaShapeStep2221 = m_pathShape.CreateRectangleShape(bin.m_coordsRD, 0d, ColorRD.White, ColorRD.White, 0d);
                        // The previous mask is cleared before the segment rectangle is drawn into
                        // the stencil.
                        m_pathShape.ClearStencil();
                        m_pathShape.DrawStencil(tmpMegaShapeStep2221);
                        m_pathShape.BeginStencil();
                        tmpMegaShapeStep2221.Dispose();
                    }

                    m_pathShape.DrawShape(majorShape, true);

                    if (bin != null)
                    {
                        m_pathShape.EndStencil();
                    }


                    pen.Dispose();
                }
            }

            if (bDrawAxisX)
            {
                // Draw the axis itself

                RectangleRD axisRect = new RectangleRD();

                // Bottom puts the body below axisPos, Center centres it on axisPos, Top puts it
                // above.
                if (axis.m_enumAlignment == AlignmentVertical.Bottom)
                {
                    axisRect.Y = axisPos;
                }
                else if (axis.m_enumAlignment == AlignmentVertical.Center)
                {
                    axisRect.Y = axisPos - (float)axis.m_dAxisThickness / 2;
                }
                else if (axis.m_enumAlignment == AlignmentVertical.Top)
                {
                    axisRect.Y = axisPos - (float)axis.m_dAxisThickness;
                }


                axisRect.Width = axisLength;
                axisRect.Height = (float)axis.m_dAxisThickness;

                // in the case of x-axis split <= update axis shape 

                if (bin != null)
                {

                    // In a segment the body starts at the segment's left edge and is trimmed to
                    // axisRight. The stencil covers the segment's full height, so only horizontal
                    // clipping applies until EndStencil after the major ticks.
                    axisRect.X = bin.m_coordsRD.Left;
                    if (axisRight < axisRect.Right)
                    {
                        axisRect.Width = axisRight - axisRect.Left;
                    }
                    RectangleRD tempBin = bin.m_coordsRD;
                    tempBin.Y = 0;
                    tempBin.Height = m_iHeight;
                    PointLineShape tmpMegaShapeStep222 = m_pathShape.CreateRectangleShape(tempBin, 0d, ColorRD.White, ColorRD.White, 0d);
                    m_pathShape.DrawStencil(tmpMegaShapeStep222);
                    m_pathShape.BeginStencil();
                    tmpMegaShapeStep222.Dispose();

                }
                else
                {
                    axisRect.X = m_iMarginLeft;
                }
                axis.m_rectAxis = axisRect;


                // Draw axis base rectangle.
                m_pathShape.FillRectangle(axisRect, axis.m_axisColor);
                // Minor ticks are skipped with custom ticks. They are bounded by the plot margins,
                // and the stencil handles segments.
                if (minorTickCoords != null && minorTickCoords.Length > 0 && axis.m_minorTickStyle != null && axis.m_minorTickStyle.m_bVisible && !axis.m_bCustomTicksEnabled)
                {
                    PointFloat[] minorStep2 = checkGridValidity(minorTickCoords, m_iMarginLeft, m_iWidth - m_iMarginRight);

                    PointLineShape minorShape = m_pathShape.CreateLineShape(minorStep2, true,
                        1f, LineTriplet.LineListTriplet, 1, LineBlendMode.Alpha, axis.m_minorTickStyle.m_color.ToArgb(), LineDrawDataType.Undefined, true, false);

                    m_pathShape.DrawShape(minorShape, true);
                    minorShape.Dispose();
                }

                if (tickCoords != null && tickCoords.Length > 0 && axis.m_majorTickStyle != null && axis.m_majorTickStyle.m_bVisible)
                {
                    LineStyle tickTextStyle = new LineStyle(null);
                    tickTextStyle.m_enumAntiAliasing = LineAntialias.None;
                    tickTextStyle.m_color = axis.m_majorTickStyle.m_color;
                    tickTextStyle.m_enumPattern = LinePattern.Solid;
                    tickTextStyle.m_iPatternScale = 1;
                    tickTextStyle.m_dWidth = 1;

                    PointLineShape majorShape = null;

                    PointFloat[] checkedMajorStep2 = checkGridValidity(tickCoords, m_iMarginLeft, m_iWidth - m_iMarginRight);

                    if (axis.m_bCustomTicksEnabled)
                    {
                        // Custom ticks pass per-tick widths and receive the shape through ref. It
                        // can stay null, hence the check before Dispose.
                        m_pathShape.CreateLineShape(checkedMajorStep2, true, 1f, LineTriplet.LineListTriplet, 1, LineBlendMode.Alpha, 0, LineDrawDataType.Undefined, true, false, customAxisWidths, ref majorShape);
                    }
                    else
                    {
                        majorShape = m_pathShape.CreateLineShape(checkedMajorStep2, true, 1f, LineTriplet.LineListTriplet, 1, LineBlendMode.Alpha, axis.m_majorTickStyle.m_color.ToArgb(), LineDrawDataType.Undefined, true, false);
                    }



                    m_pathShape.DrawShape(majorShape, true);
                    tickTextStyle.Dispose();
                    if (majorShape != null)
                    {
                        majorShape.Dispose();
                    }
                }

                if (bin != null)
                {
                    m_pathShape.EndStencil();
                }

                // Break borders are drawn only for a segment with a valid break index and a
                // non-default break style.
                if (axis.HasScaleBreaks(axisPosType) && bin != null && 0 <= bin.m_iScaleBreakIndex)
                {
                    ScaleBreak scaleBreak = axis.m_scaleBreaks[bin.m_iScaleBreakIndex];
                    if (scaleBreak.m_style != default)
                    {
                        DrawBreakBorders(axis, bin, scaleBreak);
                    }
                }
            }



            if (bDoPaint)
            {
                // if title exists, get the maximum offset from axis
                float yValueForTitle = axisPos;

                bool isTitleAutoplacementEnabled = false;
                if (axisLayout != null)
                {
                    isTitleAutoplacementEnabled = axisLayout.m_bXAxisTitleAutoplacement;
                }
                // Max distance from the X-Axis.
                int tickDrawingHeight = 0;
                int tickOffsetWhenMajorAlignIsFar = 0;
                int tickOffsetWhenMinorAlignIsFar = 0;

                // Tick reach past the axis: Far counts the full length, Center half, Near none.
                // Example: major Far 8, minor Center 6 gives max(8, 3) = 8.
                if (axis.m_majorTickStyle != null && axis.m_majorTickStyle.m_bVisible)
                {
                    if (axis.m_majorTickStyle.Alignment == Alignment.Far)
                    {
                        tickOffsetWhenMajorAlignIsFar = axis.m_majorTickStyle.m_iLineLength;
                    }
                    else if (axis.m_majorTickStyle.Alignment == Alignment.Center)
                    {
                        tickOffsetWhenMajorAlignIsFar = axis.m_majorTickStyle.m_iLineLength / 2;
                    }
                    else
                    {
                        tickOffsetWhenMajorAlignIsFar = 0;
                    }
                }
                if (axis.m_minorTickStyle != null && axis.m_minorTickStyle.m_bVisible)
                {
                    if (axis.m_minorTickStyle.Alignment == Alignment.Far)
                    {
                        tickOffsetWhenMinorAlignIsFar = axis.m_minorTickStyle.m_iLineLength;
                    }
                    else if (axis.m_minorTickStyle.Alignment == Alignment.Center)
                    {
                        tickOffsetWhenMinorAlignIsFar = axis.m_minorTickStyle.m_iLineLength / 2;
                    }
                    else
                    {
                        tickOffsetWhenMinorAlignIsFar = 0;
                    }
                }

                tickDrawingHeight = Math.Max(tickOffsetWhenMajorAlignIsFar, tickOffsetWhenMinorAlignIsFar);

                if (axis.m_title != null && axis.m_title.m_bVisible)
                {
                    // The configured distance is zeroed during autoplacement so only the computed
                    // Y applies. It is restored after the title is created.
                    int oldDistance = axis.m_title.m_iDistanceFromAxis;

                    if (isTitleAutoplacementEnabled)
                    {
                        // Example: thickness 2, tick reach 8, gap 3, title size 14, labels 12
                        // gives space 37. Top moves the title to axisPos + 37 − text height,
                        // Bottom to axisPos − 37.
                        int space = (int)(Math.Max(axis.m_dAxisThickness, tickDrawingHeight) + (axis.m_dLabelTickGap) + (axis.m_iTitleSize));

                        if (axis.m_bLabelsVisible)
                        {
                            space = space + (int)axis.m_labelsHeight;

                        }

                        if (axis.m_title.m_enumVertAlign == XAxisTitleAlignmentVertical.Top)
                        {
                            yValueForTitle = yValueForTitle + (space - axis.m_title.m_iTextHeight);
                        }
                        else if (axis.m_title.m_enumVertAlign == XAxisTitleAlignmentVertical.Bottom)
                        {
                            yValueForTitle = yValueForTitle - (space);
                        }
                        axis.m_title.m_iDistanceFromAxis = 0;
                    }

                    TextDisplayable text = CreateXAxisTitle(axis, axis.m_title, yValueForTitle, ref minorLabels, false);
                    axis.m_title.m_iDistanceFromAxis = oldDistance;

                    // font
                    TextStyle font = new TextStyle(axis.m_title.m_font, axis.m_title.m_font.m_fSize * .9f);
                    text.m_rectTextBounds = m_txtMeasurer.Invoke(axis.m_title.m_strTitleText, font);



                    PointFloat offset = GetTextPosition(text, m_txtMeasurer);
                    // The stored bounds are swapped for the measured ones only to size the
                    // background centred on the text, then restored.
                    RectangleRD orig = axis.m_title.m_rectBounds;
                    axis.m_title.m_rectBounds = m_txtMeasurer.Invoke(axis.m_title.m_strTitleText, font);

                    RectangleRD out_rect = new RectangleRD(offset.X - axis.m_title.m_rectBounds.Width / 2, offset.Y - axis.m_title.m_rectBounds.Height / 2, axis.m_title.m_rectBounds.Width, axis.m_title.m_rectBounds.Height);
                    DrawBackground(out_rect, new PointFloat(0.5f, 0.5f), axis.m_title.m_fill, false, RectangleRD.Empty, axis.m_title.m_dAngle, axis.m_title.m_border.m_style, (float)axis.m_title.m_border.m_dWidth, axis.m_title.m_border.m_color1, axis.m_title.m_border.m_color2);
                    axis.m_title.m_rectBounds = orig;
                }

                if (axis.m_units != null && axis.m_units.m_bVisible)
                {
                    // Units are placed from axisPos again, independent of the title. Top adds the
                    // full space without subtracting text height.
                    yValueForTitle = axisPos;
                    int offset = axis.m_units.m_iDistanceFromAxis;

                    if (isTitleAutoplacementEnabled)
                    {
                        int space = (int)(Math.Max(axis.m_dAxisThickness, tickDrawingHeight) + (axis.m_dLabelTickGap) + (axis.m_iUnitsSize));
                        if (axis.m_bLabelsVisible)
                        {
                            // append label height
                            space = space + (int)axis.m_labelsHeight;

                        }

                        if (axis.m_units.m_enumVertAlign == XAxisTitleAlignmentVertical.Top)
                        {
                            yValueForTitle = yValueForTitle + space;
                        }
                        else if (axis.m_units.m_enumVertAlign == XAxisTitleAlignmentVertical.Bottom)
                        {
                            yValueForTitle = yValueForTitle - space;
                        }
                        axis.m_units.m_iDistanceFromAxis = 0;
                    }
                    TextDisplayable text = CreateXAxisTitle(axis, axis.m_units, yValueForTitle, ref minorLabels, true);
                    axis.m_units.m_iDistanceFromAxis = offset;

                    // font
                    TextStyle font = new TextStyle(axis.m_units.m_font, axis.m_units.m_font.m_fSize * .9f);
                    text.m_rectTextBounds = m_txtMeasurer.Invoke(axis.m_units.m_strTitleText, font);
                    PointFloat pos = GetTextPosition(text, m_txtMeasurer);

                    // The same temporary swap of bounds as for the title.
                    RectangleRD orig = axis.m_units.m_rectBounds;
                    axis.m_units.m_rectBounds = m_txtMeasurer.Invoke(axis.m_units.m_strTitleText, font);

                    RectangleRD outRect = new RectangleRD(pos.X - axis.m_units.m_rectBounds.Width / 2, pos.Y - axis.m_units.m_rectBounds.Height / 2, axis.m_units.m_rectBounds.Width, axis.m_units.m_rectBounds.Height);
                    DrawBackground(outRect, new PointFloat(0.5f, 0.5f), axis.m_units.m_fill, false, RectangleRD.Empty, axis.m_units.m_dAngle, axis.m_units.m_border.m_style, (float)axis.m_units.m_border.m_dWidth, axis.m_units.m_border.m_color1, axis.m_units.m_border.m_color2);
                    axis.m_units.m_rectBounds = orig;               
                }
            }
        }

    }
}

/*
 * Builds line geometry for chart axes and grids. The two minor tick builders return flat
 * PointFloat arrays in which each consecutive pair of points is one tick line from edge1 to edge2.
 * The linear builder works from major tick values; the log builder also fills a parallel array
 * holding the value of each tick it keeps. The grid builder takes an array in that same pair
 * layout and turns each pair into a solid or patterned line across the plot area. The plot area
 * comes from the shared view margins (m_viewXY) and the client size fields, which the X bounds
 * test also reads.
 */
using System;
using System.Linq;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.BindableCharting
{
    public sealed partial class LightningChart
    {
        /// <summary>
        /// Returns tick lines for the minor divisions inside each major interval, plus those below
        /// the first major tick and above the last. Returns null when there are no major ticks.
        /// When m_iMinorDivCount is 0 or 1, no loop adds a point and the result is an empty array.
        /// </summary>
        private PointFloat[] MakeMinorTicksFromMajorTickValuesLinear(double[] majorTickValues, Axes.AxisXYBase axis, double axisMin, double axisMax, double xFactor, double width, float edge1, float edge2, float segmentLimit1, float segmentLimit2)
        {
            Axes.AxisX x_axis = axis as Axes.AxisX;
            Axes.AxisY y_axis = axis as Axes.AxisY;

            bool bReversed = axis.m_bReversed;

            float currentSegmentLimit1 = segmentLimit1;
            float currentSegmentLimit2 = segmentLimit2;

            // Only the edge filters below use the swapped limits, so they test the correct side
            // when the axis runs backwards. The coordinate conversion still receives the unswapped
            // copies saved above.
            if (bReversed)
            {
                float swap = segmentLimit1;
                segmentLimit1 = segmentLimit2;
                segmentLimit2 = swap;
            }

            int divCount = axis.m_iMinorDivCount;

            int iMajorTicks = majorTickValues.Length;
            if (iMajorTicks == 0)
                return null;

            // Sets capacity for every interior division plus a full division count at each end.
            // Example: 3 majors and divCount 5 give 2*5 + 10 = 20 lines, which is 40 points. The
            // code adds at most 4 lines per interval and at each end, so the array never
            // overflows.
            int iMinorTicksMax = (iMajorTicks - 1) * divCount + 2 * divCount;
            PointFloat[] points = new PointFloat[2 * iMinorTicksMax]; //2 points per line

            int index = 0;

            // With a single major tick, the spacing falls back to the axis major division
            // magnitude. The loop recomputes tickDiff for each interval, and it is computed again
            // before the lower edge loop.
            double tickValue1 = majorTickValues[0];
            double tickValue2 = tickValue1 + axis.m_dMajorDivMagnitude;
            if (1 < iMajorTicks)
                tickValue2 = majorTickValues[1];

            double tickDiff = (tickValue2 - tickValue1) / divCount;

            // major tick case
            for (int i = 0; i < iMajorTicks - 1; i++)
            {
                tickValue1 = majorTickValues[i];
                tickValue2 = majorTickValues[i + 1];

                // Each interval uses its own spacing, and k starts at 1 so majors are not
                // repeated. Example: majors 0 and 10 with divCount 5 give a spacing of 2 and ticks
                // at 2, 4, 6 and 8. These interior ticks are not checked against the segment
                // limits.
                tickDiff = (tickValue2 - tickValue1) / divCount;

                for (int k = 1; k < divCount; k++)
                {
                    double value = tickValue1 + (tickDiff * k);

                    if (null != x_axis)
                    {
                        // The X axis converts with the axis minimum, scale factor, width and
                        // segment limits. The result is rounded to a whole pixel and stored as a
                        // float.
                        float coord = MathRoutines.RoundToInt((float)x_axis.ValueToCoordNonDPId(axisMin, 0.0, 0.0, value, xFactor, width, currentSegmentLimit1, currentSegmentLimit2));
                        points[index].X = coord;
                        points[index].Y = edge1;
                        points[index + 1].X = coord;
                        points[index + 1].Y = edge2;
                    }
                    else
                    {
                        // The Y axis converts from the value alone and is rounded the same way as
                        // X.
                        float coord = MathRoutines.RoundToInt((float)y_axis.ValueToCoordNonDPI(value));
                        points[index].X = edge1;
                        points[index].Y = coord;
                        points[index + 1].X = edge2;
                        points[index + 1].Y = coord;
                    }

                    index += 2;
                }
            }

            //lower case
            tickValue1 = majorTickValues[0];
            tickValue2 = tickValue1 + axis.m_dMajorDivMagnitude;
            if (1 < iMajorTicks)
                tickValue2 = majorTickValues[1];

            tickDiff = (tickValue2 - tickValue1) / divCount;

            for (int k = 1; k < divCount; k++)
            {
                // Steps downward from the first major tick by the first interval's spacing.
                // Example: first major 0 with spacing 2 gives 2 below it: -2, -4, -6, -8. Each
                // tick is kept only if it falls on the plot side of the limit.
                double value = tickValue1 - (tickDiff * k);

                if (null != x_axis)
                {
                    float coord = MathRoutines.RoundToInt((float)x_axis.ValueToCoordNonDPId(axisMin, 0.0, 0.0, value, xFactor, width, currentSegmentLimit1, currentSegmentLimit2));

                    // On X, lower values must lie at or beyond segmentLimit1 in the axis
                    // direction.
                    if ((coord >= segmentLimit1 && !bReversed)
                        || (coord <= segmentLimit1 && bReversed))
                    {
                        points[index].X = coord;
                        points[index].Y = edge1;
                        points[index + 1].X = coord;
                        points[index + 1].Y = edge2;

                        index += 2;
                    }
                }
                else
                {
                    float coord = MathRoutines.RoundToInt((float)y_axis.ValueToCoordNonDPI(value));

                    // The Y branch tests lower values against segmentLimit2, mirroring the X
                    // branch. The upper loop below likewise tests Y against segmentLimit1.
                    if ((coord <= segmentLimit2 && !bReversed)
                        || (coord >= segmentLimit2 && bReversed))
                    {
                        points[index].X = edge1;
                        points[index].Y = coord;
                        points[index + 1].X = edge2;
                        points[index + 1].Y = coord;

                        index += 2;
                    }
                }
            }

            //upper case
            tickValue1 = majorTickValues[iMajorTicks - 1];

            // The upper end reuses tickDiff from the first interval, not the last. Example: majors
            // 0, 10, 30 with divCount 5 give 32, 34, 36, 38 above 30.
            for (int k = 1; k < divCount; k++)
            {
                double value = tickValue1 + (tickDiff * k);

                if (null != x_axis)
                {
                    float coord = MathRoutines.RoundToInt((float)x_axis.ValueToCoordNonDPId(axisMin, 0.0, 0.0, value, xFactor, width, currentSegmentLimit1, currentSegmentLimit2));

                    if ((coord <= segmentLimit2 && !bReversed)
                        || (coord >= segmentLimit2 && bReversed))
                    {
                        points[index].X = coord;
                        points[index].Y = edge1;
                        points[index + 1].X = coord;
                        points[index + 1].Y = edge2;

                        index += 2;
                    }
                }
                else
                {
                    float coord = MathRoutines.RoundToInt((float)y_axis.ValueToCoordNonDPI(value));

                    if ((coord >= segmentLimit1 && !bReversed)
                        || (coord <= segmentLimit1 && bReversed))
                    {
                        points[index].X = edge1;
                        points[index].Y = coord;
                        points[index + 1].X = edge2;
                        points[index + 1].Y = coord;

                        index += 2;
                    }
                }
            }

            // index counts points, not lines, so the array is trimmed to exactly the points
            // written.
            if (index < iMinorTicksMax * 2)
                Array.Resize<PointFloat>(ref points, index);

            return points;
        }

        /// <summary>
        /// Builds log axis minor tick lines and returns their values through minorTickValues. Every
        /// stage keeps only ticks whose coordinate lies within [segmentLimit1, segmentLimit2]. Both
        /// outputs are null when no major tick coordinates are given.
        /// </summary>
        private PointFloat[] MakeMinorTicksFromMajorTickCoordsLog(PointFloat[] majorTickCoords, double[] majorTickValues, bool isXAxis, int minorDivCount,
            float edge1, float edge2, float segmentLimit1, float segmentLimit2, bool axisReversed, double logBase, Axes.AxisBase axis,
            out double[] minorTickValues)
        {
            // Major coordinates hold two points per tick, so the count is half the length.
            // majorTickValues must have at least that many entries.
            int majorTickCount = majorTickCoords.Length / 2;
            if (majorTickCount == 0)
            {
                minorTickValues = null;
                return null;
            }

            // Same capacity rule as the linear builder. Each of the three stages adds at most
            // minorDivCount lines per interval or end, so both arrays fit.
            int minorTicksMax = (majorTickCount - 1) * minorDivCount + 2 * minorDivCount;
            PointFloat[] points = new PointFloat[2 * minorTicksMax]; //2 points per line
            minorTickValues = new double[minorTicksMax];
            int index = 0;

            float tickCoord;
            double tickDiff, tickValue;

            Axes.AxisX x_axis = null; Axes.AxisY y_axis = null;
            if(isXAxis)
                x_axis = axis as Axes.AxisX;
            else
                y_axis = axis as Axes.AxisY;

            //minor tick maker
            for (int i = 0; i < majorTickCount - 1; i++)
            {
                // Steps linearly in value space, starting at k = 0, so the major value itself is
                // included. Example: majors 1 and 10 with minorDivCount 9 give a step of 1 and
                // values 1, 2, … 9.
                tickDiff = (majorTickValues[i + 1] - majorTickValues[i]) / minorDivCount;
                tickValue = majorTickValues[i];

                if (isXAxis)
                {
                    for (int k = 0; k < minorDivCount; k++)
                    {
                        // X converts through ValueToCoordNonDPI. Y, below, converts through
                        // ValueToCoord with the segment start and length.
                        tickCoord = x_axis.ValueToCoordNonDPI(tickValue, false, null);

                        if (segmentLimit1 <= tickCoord && tickCoord <= segmentLimit2)
                        {
                            points[index].X = tickCoord;
                            points[index].Y = edge1;
                            points[index + 1].X = tickCoord;
                            points[index + 1].Y = edge2;

                            // index / 2 is the line number, which keeps minorTickValues aligned
                            // with the point pairs.
                            minorTickValues[index / 2] = tickValue;

                            index += 2;
                        }

                        tickValue += tickDiff;
                    }
                }
                else //Y axis
                {
                    for (int k = 0; k < minorDivCount; k++)
                    {
                        tickCoord = y_axis.ValueToCoord(tickValue, segmentLimit1, segmentLimit2 - segmentLimit1);

                        if (segmentLimit1 <= tickCoord && tickCoord <= segmentLimit2)
                        {
                            points[index].X = edge1;
                            points[index].Y = tickCoord;
                            points[index + 1].X = edge2;
                            points[index + 1].Y = tickCoord;

                            minorTickValues[index / 2] = tickValue;

                            index += 2;
                        }

                        tickValue += tickDiff;
                    }
                }
            }

            //low end case
            tickValue = majorTickValues[0];
            // The spacing below the first major is one log step down, split evenly. Example: first
            // major 10, base 10, 9 divisions give (10 - 1) / 9 = 1 and values 10, 9, … 2.
            tickDiff = (majorTickValues[0] - majorTickValues[0] / logBase) / minorDivCount;

            for (int k = 0; k < minorDivCount; k++)
            {
                if (isXAxis)
                {
                    tickCoord = x_axis.ValueToCoordNonDPI(tickValue, false, null);
                    if (segmentLimit1 <= tickCoord && tickCoord <= segmentLimit2)
                    {
                        points[index].X = tickCoord;
                        points[index].Y = edge1;
                        points[index + 1].X = tickCoord;
                        points[index + 1].Y = edge2;
                        minorTickValues[index / 2] = tickValue;

                        index += 2;
                    }
                }
                else //Y axis
                {
                    tickCoord = y_axis.ValueToCoord(tickValue, segmentLimit1, segmentLimit2 - segmentLimit1);
                    if (segmentLimit1 <= tickCoord && tickCoord <= segmentLimit2)
                    {
                        points[index].X = edge1;
                        points[index].Y = tickCoord;
                        points[index + 1].X = edge2;
                        points[index + 1].Y = tickCoord;
                        minorTickValues[index / 2] = tickValue;

                        index += 2;
                    }
                }

                tickValue -= tickDiff;
            }

            //high end case
            int last_major = majorTickCount - 1;
            tickValue = majorTickValues[last_major];
            // The spacing above the last major is one log step up, split evenly. Example: last
            // major 100, base 10, 9 divisions give (1000 - 100) / 9 = 100 and values 100, 200, …
            // 900.
            tickDiff = (majorTickValues[last_major] * logBase - majorTickValues[last_major]) / minorDivCount;

            for (int k = 0; k < minorDivCount; k++)
            {
                if (isXAxis)
                {
                    tickCoord = x_axis.ValueToCoordNonDPI(tickValue, false, null);
                    if (segmentLimit1 <= tickCoord && tickCoord <= segmentLimit2)
                    {
                        points[index].X = tickCoord;
                        points[index].Y = edge1;
                        points[index + 1].X = tickCoord;
                        points[index + 1].Y = edge2;
                        minorTickValues[index / 2] = tickValue;

                        index += 2;
                    }
                }
                else //Y axis
                {
                    tickCoord = y_axis.ValueToCoord(tickValue, segmentLimit1, segmentLimit2 - segmentLimit1);
                    if (segmentLimit1 <= tickCoord && tickCoord <= segmentLimit2)
                    {
                        points[index].X = edge1;
                        points[index].Y = tickCoord;
                        points[index + 1].X = edge2;
                        points[index + 1].Y = tickCoord;
                        minorTickValues[index / 2] = tickValue;

                        index += 2;
                    }
                }

                tickValue += tickDiff;
            }

            // Both arrays are trimmed together so they stay parallel: one value per kept line.
            if (index < minorTicksMax * 2)
            {
                Array.Resize<PointFloat>(ref points, index);
                Array.Resize<double>(ref minorTickValues, index / 2);
            }

            return points;
        }

        /// <summary>
        /// Expands each tick line into a grid line across the plot area, split into short segments
        /// by the pattern in gridOptions. The result holds two points per segment.
        /// </summary>
        private PointFloat[] MakeGridLinesFromTickCoords(PointFloat[] tickPoints, bool isXAxis, GridOptions gridOptions)
        {
            // Returns null with no tick points or a client area without positive width and height.
            if (tickPoints == null || m_iClientSizeW <= 0 || m_iClientSizeH <= 0)
                return null;

            int tickPointsCount = tickPoints.Length;

            // values
            float start = 0;
            float end = 0;

            // X axis ticks give lines running from the top margin to the bottom margin. Y axis
            // ticks give lines running from the left margin to the right margin.
            if (isXAxis)
            {
                start = m_viewXY.m_iMarginTop;
                end = m_iClientSizeH - m_viewXY.m_iMarginBottom;
            }
            else
            {
                start = m_viewXY.m_iMarginLeft;
                end = m_iClientSizeW - m_viewXY.m_iMarginRight;
            }

            // The pattern array holds start and end offsets of solid segments within one period of
            // spaceLength. The period repeats repeatCount times along the line.
            int lineCount = 1;
            int spaceLength = 5;
            int repeatCount = 1;
            float[] pattern;

            // Example: pattern scale 2 over a 400 pixel span gives a period of 10 and 40 repeats,
            // each a dash from 0 to 5.
            if (gridOptions.m_enumPattern == LinePattern.Dash)
            {
                lineCount = 1;
                spaceLength *= gridOptions.m_iPatternScale;
                repeatCount = (int)(System.Math.Ceiling((end - start) / spaceLength));

                pattern = new float[lineCount * 2];

                //Solid
                pattern[0] = 0;
                pattern[1] = spaceLength * 0.5f;
            }
            else if (gridOptions.m_enumPattern == LinePattern.Dot)
            {
                // Dots use a base period of 4, drawn solid for the first 20 percent.
                lineCount = 1;
                spaceLength = 4;
                spaceLength *= gridOptions.m_iPatternScale;
                repeatCount = (int)(System.Math.Ceiling((end - start) / spaceLength));

                pattern = new float[lineCount * 2];

                //Solid
                pattern[0] = 0;
                pattern[1] = spaceLength * 0.2f;
            }
            else if (gridOptions.m_enumPattern == LinePattern.DashDot)
            {
                // Dash-dot has two segments per period, at 0–40 percent and 65–75 percent.
                lineCount = 2;
                spaceLength *= gridOptions.m_iPatternScale;
                repeatCount = (int)(System.Math.Ceiling((end - start) / spaceLength));

                pattern = new float[lineCount * 2];

                //Solid 1
                pattern[0] = 0;
                pattern[1] = spaceLength * 0.40f;

                //Solid 2
                pattern[2] = spaceLength * (0.65f);
                pattern[3] = spaceLength * (0.75f);
            }
            else if (gridOptions.m_enumPattern == LinePattern.SmallDot)
            {
                // Small dots use a base period of 2, drawn solid for the first half.
                lineCount = 1;
                spaceLength = 2;
                spaceLength *= gridOptions.m_iPatternScale;
                repeatCount = (int)(System.Math.Ceiling((end - start) / spaceLength));

                pattern = new float[lineCount * 2];

                //Solid
                pattern[0] = 0;
                pattern[1] = spaceLength * 0.5f;
            }
            else
            {
                // Any other pattern is drawn as one segment over the whole span.
                lineCount = 1;
                repeatCount = 1;

                pattern = new float[lineCount * 2];

                //Solid
                pattern[0] = 0;
                pattern[1] = (end - start);
            }

            // count is the number of segments per grid line.
            int count = repeatCount * lineCount;
            int majorPointIterationCount = tickPointsCount / 2;

            PointFloat[] gridPoints = null;

            // Gives null when there is no tick pair, or when a patterned style has a span of zero
            // or less, because the ceiling then makes repeatCount zero or negative.
            if (majorPointIterationCount != 0 && majorPointIterationCount * count * 2 > 0)
            {
                gridPoints = new PointFloat[majorPointIterationCount * count * 2];

                int iAddrGridPoints = 0;
                // Create linestyle from pattern.
                for (int ma = 0; ma < tickPointsCount; ma += 2)
                {
                    for (int repeat = 0; repeat < repeatCount; repeat++)
                    {
                        for (int i = 0; i < lineCount * 2; i += 2)
                        {
                            if (isXAxis)
                            {
                                gridPoints[iAddrGridPoints].X = tickPoints[ma].X;
                                gridPoints[iAddrGridPoints++].Y = start + repeat * spaceLength + (float)ChartTools.RoundToNearestInterval(pattern[i], 1);

                                gridPoints[iAddrGridPoints].X = tickPoints[ma].X;
                                gridPoints[iAddrGridPoints++].Y = start + repeat * spaceLength + (float)ChartTools.RoundToNearestInterval(pattern[i + 1], 1);
                            }
                            else
                            {
                                gridPoints[iAddrGridPoints].X = start + repeat * spaceLength + (float)ChartTools.RoundToNearestInterval(pattern[i], 1);
                                gridPoints[iAddrGridPoints++].Y = tickPoints[ma].Y;

                                gridPoints[iAddrGridPoints].X = start + repeat * spaceLength + (float)ChartTools.RoundToNearestInterval(pattern[i + 1], 1);
                                gridPoints[iAddrGridPoints++].Y = tickPoints[ma].Y;
                            }
                        }
                    }
                }
            }

            return gridPoints;
        }

        /// <summary>
        /// True when x lies left of the left margin or right of the client width minus the right
        /// margin. Points exactly on either edge count as inside.
        /// </summary>
        private bool IsXOutsideViewBounds(float xValue)
        {
            return xValue < m_viewXY.m_iMarginLeft ||
                xValue > m_iClientSizeW - m_viewXY.m_iMarginRight;
        }
    }
}

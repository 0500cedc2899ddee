/*
 * Builds pixel point arrays for the chart's axis minor ticks, its division lines and the patterned
 * pieces of its grid lines. In each array, consecutive pairs of points are the two ends of one
 * straight segment, and the array is trimmed to the pairs actually emitted. CreateTicks and
 * CreateDivisionLines turn tick values into coordinates through the axis conversion methods and
 * keep only those inside the given start/end range. CreateLines takes a segment array, reads only
 * the first point of each pair, and cuts each segment into pattern pieces spanning the plot area.
 * That plot area, like the bounds used by IsOutSideXMargins, comes from the m_viewXY margins and
 * m_iClientSizeW/H.
 */
using System;
using System.Windows;
using ElvaRo.WPF.ChartingMVVM.Axes;
using System.Windows.Ink;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using System.Windows.Media.TextFormatting;

namespace ElvaRo.WPF.ChartingMVVM
{
    // This partial class implements tick and grid line helper methods of LightningChart control.
    public sealed partial class LightningChart : System.Windows.Controls.ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Emits minor tick segments between the major ticks, plus minor ticks before the first and
        /// after the last major tick. For an AxisX each segment is vertical at the mapped x, from
        /// lvlStart to lvlEnd; otherwise it is horizontal at the mapped y. Coordinates are rounded
        /// to whole pixels, and null is returned when ticks is empty.
        /// </summary>
        private PointFloat[] CreateTicks(double[] ticks, AxisXYBase axis, double xAxis, double yAxis, double startXAxis, double startYAxis, float lvlStart, float lvlEnd, float start, float end)
        {
            AxisX axisX = axis as AxisX;
            AxisY axisY = axis as AxisY;
            // startx/endx keep the caller's order for muddv, while start/end are swapped on
            // reversed axes so the clip tests below compare against the right edge.
            bool bReversed = axis.m_bReversed;
            float startx = start;
            float endx = end;
            if (bReversed)
            {
                float temp = start;
                start = end;
                end = temp;
            }
            
            int minorDivCount = axis.m_iMinorDivCount;
            int ticksLength = ticks.Length;
            if (ticksLength == 0)
            {
                return null;
            }
            // Room for (n+1)*m segments. For example, 3 ticks with minorDivCount 5 gives 20
            // segments, or 40 points; the inner loop fills only 2*4 of them and the edge loops
            // fill up to 4 each.
            int totalLength = (ticksLength - 1) * minorDivCount + 2 * minorDivCount;
            
            PointFloat[] tickPoints = new PointFloat[2 * totalLength];
            int count = 0;
            double tick1 = ticks[0];
            // With a single tick there is no second value, so the major division magnitude sets
            // the spacing of the edge groups.
            double nextTick = tick1 + axis.m_dMajorDivMagnitude;
            if (1 < ticksLength)
            {
                nextTick = ticks[1];
            }
            double diffTicks = (nextTick - tick1) / minorDivCount;
            for (int i = 0; i < ticksLength - 1; i++)
            {
                tick1 = ticks[i];
                nextTick = ticks[i + 1];
                diffTicks = (nextTick - tick1) / minorDivCount;
                // j starts at 1, so the major tick itself is skipped and each interval gets
                // minorDivCount-1 ticks. With ticks 0 and 10 and a count of 5, the values are 2,
                // 4, 6 and 8.
                for (int j = 1; j < minorDivCount; j++)
                {
                    double valueTick = tick1 + diffTicks * j;
                    if (axisX != null)
                    {
                        float helpTick = MathRoutines.RoundToInt((float)axisX.muddv(xAxis, 0, 0, valueTick, startXAxis, startYAxis, startx, endx));
                        tickPoints[count].X = helpTick;
                        tickPoints[count].Y = lvlStart;
                        tickPoints[count + 1].X = helpTick;
                        tickPoints[count + 1].Y = lvlEnd;
                    }
                    else
                    {
                        float helpTick = MathRoutines.RoundToInt(axisY.ValueToCoordNonDPI(valueTick));
                        tickPoints[count].X = lvlStart;
                        tickPoints[count].Y = helpTick;
                        tickPoints[count + 1].X = lvlEnd;
                        tickPoints[count + 1].Y = helpTick;
                    }
                    count += 2;
                }
            }
            // first group between the first tick and minimum
            tick1 = ticks[0];
            nextTick = tick1 + axis.m_dMajorDivMagnitude;
            if (1 < ticksLength)
            {
                nextTick = ticks[1];
            }
            diffTicks = (nextTick - tick1) / minorDivCount;
            for (int i = 1; i < minorDivCount; i++)
            {
                // Steps below the first tick. With ticks 0 and 10 and a count of 5, the candidates
                // are -2, -4, -6 and -8, and each is kept only while it lies on the plot side of
                // the start edge.
                double valueTick = tick1 - diffTicks * i;
                if (axisX != null)
                {
                    float helpTick = MathRoutines.RoundToInt((float)axisX.muddv(xAxis, 0, 0, valueTick, startXAxis, startYAxis, startx, endx));
                    if (!bReversed && helpTick >= start || bReversed && helpTick <= start)
                    {
                        tickPoints[count].X = helpTick;
                        tickPoints[count].Y = lvlStart;
                        tickPoints[count + 1].X = helpTick;
                        tickPoints[count + 1].Y = lvlEnd;
                        count += 2;
                    }
                }
                else
                {
                    float helpTick = MathRoutines.RoundToInt(axisY.ValueToCoordNonDPI(valueTick));
                    // For the Y axis the lower values are tested against end rather than start, so
                    // these comparisons mirror the X case.
                    if (!bReversed && helpTick <= end || bReversed && helpTick >= end)
                    {
                        tickPoints[count].X = lvlStart;
                        tickPoints[count].Y = helpTick;
                        tickPoints[count + 1].X = lvlEnd;
                        tickPoints[count + 1].Y = helpTick;
                        count += 2;
                    }
                }
            }
            // second group between the last tick and maximum
            double lastTick = ticks[ticksLength - 1];
            // The trailing group steps upward from the last tick by the same diffTicks used for
            // the leading group. It is clipped at end for X and at start for Y.
            for (int i = 1; i < minorDivCount; i++)
            {
                double valueTick = lastTick + diffTicks * i;
                if (axisX != null)
                {
                    float helpTick = MathRoutines.RoundToInt((float)axisX.muddv(xAxis, 0, 0, valueTick, startXAxis, startYAxis, startx, endx));
                    if (!bReversed && helpTick <= end || bReversed && end <= helpTick)
                    {
                        tickPoints[count].X = helpTick;
                        tickPoints[count].Y = lvlStart;
                        tickPoints[count + 1].X = helpTick;
                        tickPoints[count + 1].Y = lvlEnd;
                        count += 2;
                    }
                }
                else
                {
                    float helpTick = MathRoutines.RoundToInt(axisY.ValueToCoordNonDPI(valueTick));
                    if (helpTick >= start && !bReversed || helpTick <= start &bReversed)
                    {
                        tickPoints[count].X = lvlStart;
                        tickPoints[count].Y = helpTick;
                        tickPoints[count + 1].X = lvlEnd;
                        tickPoints[count + 1].Y = helpTick;
                        count += 2;
                    }
                }

            }
            
            // Clipped edge ticks leave unused slots, so the array is cut to the points written.
            if (count < totalLength*2)
            {
                Array.Resize(ref tickPoints, count);
            }
            return tickPoints;
        }

        /// <summary>
        /// Emits one segment per subdivision value, starting at each tick itself. Values continue
        /// past the first tick down to ticks[0]/DivMagnitude and past the last tick up to
        /// last*DivMagnitude. Segments outside start..end are dropped and the coordinates are not
        /// rounded. ticks2 returns the value of each kept segment in the same order.
        /// </summary>
        private PointFloat[] CreateDivisionLines(PointFloat[] lineDrawpoints, double[] ticks, bool isX, int subdivCount, 
            float lvlStart, float lvlEnd, float start, float end, bool isScrolled, double DivMagnitude, AxisBase axis, out double[] ticks2)
        {
            
            // The count comes from the point pairs, not from ticks.Length, so ticks must hold at
            // least lineDrawpoints.Length/2 values.
            int ticksLength = lineDrawpoints.Length / 2;
            if (ticksLength == 0)
            {
                ticks2 = null;
                return null;
            }
            int totalLength = (ticksLength - 1) * subdivCount + 2 * subdivCount;
            PointFloat[] tickPoints = new PointFloat[2 * totalLength];
            // ticks2 has one slot per segment and is written at count/2, so it stays aligned with
            // the segment pairs.
            ticks2 = new double[totalLength];

            int count = 0;

            float helpCoord;

            AxisX helpAxisX = null;
            AxisY helpAxisY = null;
            if (!isX)
            {
                helpAxisY = axis as AxisY;
            }
            else
            {
                helpAxisX = axis as AxisX;
            }

            double diffTicks;

            for (int i = 0; i < ticksLength-1; i++)
            {
                diffTicks = (ticks[i + 1] - ticks[i]) / subdivCount;
                double tickStep = ticks[i];

                // Linear steps between neighbours: ticks 1 and 10 with subdivCount 9 give 1, 2, …,
                // 9.
                for (int j = 0; j < subdivCount; j++)
                {
                    if (!isX)
                    {
                        // The Y value is mapped with start as origin and end - start as length,
                        // and the result is compared with the same range.
                        helpCoord = (float)(helpAxisY.ValueToCoordInternal(tickStep, start, end - start));
                        if (start <= helpCoord && helpCoord <= end)
                        {
                            tickPoints[count].X = lvlStart;
                            tickPoints[count].Y = helpCoord;
                            tickPoints[count + 1].X = lvlEnd;
                            tickPoints[count + 1].Y = helpCoord;
                            ticks2[count / 2] = tickStep;
                            count += 2;
                        }
                    }
                    else
                    {
                        helpCoord = (float)(helpAxisX.mtyav(tickStep, false));
                        if (start <= helpCoord && helpCoord <= end)
                        {
                            tickPoints[count].X = helpCoord;
                            tickPoints[count].Y = lvlStart;
                            tickPoints[count + 1].X = helpCoord;
                            tickPoints[count + 1].Y = lvlEnd;
                            ticks2[count / 2] = tickStep;
                            count += 2;
                        }
                    }
                    tickStep += diffTicks;
                }
            }

            double tick1 = ticks[0];
            // The leading group spans from ticks[0]/DivMagnitude up to ticks[0]. With ticks[0]=1,
            // DivMagnitude 10 and subdivCount 9, diffTicks is 0.1 and the values are 1, 0.9, …,
            // 0.2.
            diffTicks = (ticks[0] - ticks[0]/DivMagnitude)/subdivCount;
            for (int i = 0; i < subdivCount; i++)
            {
                if (!isX)
                {
                    helpCoord = (float)(helpAxisY.ValueToCoordInternal(tick1, start, end - start));
                    if (start <= helpCoord && helpCoord <= end)
                    {
                        tickPoints[count].X = lvlStart;
                        tickPoints[count].Y = helpCoord;
                        tickPoints[count + 1].X = lvlEnd;
                        tickPoints[count + 1].Y = helpCoord;
                        ticks2[count / 2] = tick1;
                        count += 2;
                    }
                }
                else
                {
                    helpCoord = (float)(helpAxisX.mtyav(tick1, false));
                    if (start <= helpCoord && helpCoord <= end)
                    {
                        tickPoints[count].X = helpCoord;
                        tickPoints[count].Y = lvlStart;
                        tickPoints[count + 1].X = helpCoord;
                        tickPoints[count + 1].Y = lvlEnd;
                        ticks2[count / 2] = tick1;
                        count += 2;
                    }
                }
                tick1 -= diffTicks;
            }

            tick1 = ticks[ticksLength - 1];
            // The trailing group spans from the last tick up to last*DivMagnitude. With a last
            // tick of 100, DivMagnitude 10 and subdivCount 9, diffTicks is 100 and the values are
            // 100, 200, …, 900.
            diffTicks = (ticks[ticksLength-1]* DivMagnitude - ticks[ticksLength-1]) / subdivCount;
            for (int i = 0; i < subdivCount; i++)
            {
                if (!isX)
                {
                    helpCoord = (float)(helpAxisY.ValueToCoordInternal(tick1, start, end - start));
                    if (start <= helpCoord && helpCoord <= end)
                    {
                        tickPoints[count].X = lvlStart;
                        tickPoints[count].Y = helpCoord;
                        tickPoints[count + 1].X = lvlEnd;
                        tickPoints[count + 1].Y = helpCoord;
                        ticks2[count / 2] = tick1;
                        count += 2;
                    }
                }
                else
                {
                    helpCoord = (float)(helpAxisX.mtyav(tick1, false));
                    if (start <= helpCoord && helpCoord <= end)
                    {
                        tickPoints[count].X = helpCoord;
                        tickPoints[count].Y = lvlStart;
                        tickPoints[count + 1].X = helpCoord;
                        tickPoints[count + 1].Y = lvlEnd;
                        ticks2[count / 2] = tick1;
                        count += 2;
                    }
                }
                tick1 += diffTicks;
            }

            // Both outputs are trimmed together, so ticks2 ends up with exactly one value per
            // emitted segment.
            if (count < totalLength * 2)
            {
                Array.Resize(ref tickPoints, count);
                Array.Resize(ref ticks2, count/2);
            }

            return tickPoints;
        }


        #region TickAndFont

        /// <summary>
        /// Returns an array of line segments for drawing grid lines with the pattern of the grid options.
        /// </summary>
        private PointFloat[] CreateLines(PointFloat[] lineDrawpoints, bool isY, GridOptions gridOptions)
        {
            // Nothing is produced without input or with a collapsed client area.
            if (lineDrawpoints == null || m_iClientSizeW <= 0 || m_iClientSizeH <= 0)
            {
                return null;
            }

            int length = lineDrawpoints.Length;
            float startPos = 0f;
            float endPos = 0f;

            // The pieces always cover the plot area between the margins, whatever the input
            // segment's own length. When isY is set the span is vertical and each piece keeps the
            // input point's X; otherwise the span is horizontal and each piece keeps its Y.
            if (isY)
            {
                startPos = m_viewXY.m_iMarginTop;
                endPos = m_iClientSizeH - m_viewXY.m_iMarginBottom;
            }
            else
            {
                startPos = m_viewXY.m_iMarginLeft;
                endPos = m_iClientSizeW - m_viewXY.m_iMarginRight;
            }

            // pos is the pattern period in pixels and count is the number of periods needed to
            // cover the span.
            int ticksOnTheLine = 1;
            int pos = 5;
            int count = 1;

            float[] patternPoints;

            // Dash has a period of 5*scale with one piece over its first half. At scale 2 and a
            // span of 400, that gives 40 periods with pieces 0–5, 10–15 and so on.
            if (gridOptions.m_enumPattern == LinePattern.Dash)
            {
                ticksOnTheLine = 1;
                pos *= gridOptions.m_iPatternScale;
                count = (int)Math.Ceiling((endPos - startPos) / pos);
                patternPoints = new float[ticksOnTheLine * 2];
                patternPoints[0] = 0f;
                patternPoints[1] = 0.5f * pos;
            }
            else if (gridOptions.m_enumPattern == LinePattern.Dot)
            {
                // Dot has a period of 4*scale with one short piece over its first fifth.
                ticksOnTheLine = 1;
                pos = 4;
                pos *= gridOptions.m_iPatternScale;
                count = (int)Math.Ceiling((endPos - startPos) / pos);
                patternPoints = new float[ticksOnTheLine * 2];
                patternPoints[0] = 0f;
                patternPoints[1] = 0.2f * pos;
            }
            else if (gridOptions.m_enumPattern == LinePattern.DashDot)
            {
                // DashDot has a period of 5*scale with two pieces: a long one from 0 to 0.4 and a
                // short one from 0.65 to 0.75. At scale 4 these are 0–8 and 13–15 within each
                // 20-pixel period.
                ticksOnTheLine = 2;
                pos *= gridOptions.m_iPatternScale;
                count = (int)Math.Ceiling((endPos - startPos) / pos);
                patternPoints = new float[ticksOnTheLine * 2];
                patternPoints[0] = 0f;
                patternPoints[1] = 0.4f * pos;
                patternPoints[2] = 0.65f * pos;
                patternPoints[3] = 0.75f * pos;
            }
            else if (gridOptions.m_enumPattern == LinePattern.SmallDot)
            {
                // SmallDot has a period of 2*scale with one piece over half of it.
                ticksOnTheLine = 1;
                pos = 2;
                pos *= gridOptions.m_iPatternScale;
                count = (int)Math.Ceiling((endPos - startPos) / pos);
                patternPoints = new float[ticksOnTheLine * 2];
                patternPoints[0] = 0f;
                patternPoints[1] = 0.5f * pos;
            }
            else
            {
                // Any other pattern gives one solid piece across the whole span. pos keeps its
                // value of 5 but is multiplied only by j = 0.
                ticksOnTheLine = 1;
                count = 1;
                patternPoints = new float[ticksOnTheLine * 2];
                patternPoints[0] = 0f;
                patternPoints[1] = endPos - startPos;
            }

            // Points per input segment are count*ticksOnTheLine*2. Because count is rounded up,
            // the last period can run past endPos.
            int totalLength = count * ticksOnTheLine;

            int lineCount = length / 2;
            PointFloat[] divLines = null;

            // A span of zero or less makes count non-positive, so no array is built and null is
            // returned.
            if (lineCount != 0 && lineCount * totalLength * 2 > 0)
            {
                divLines = new PointFloat[lineCount * totalLength * 2];
                int d = 0;
                for (int i = 0; i < length; i += 2)
                {
                    for (int j = 0; j < count; j++)
                    {
                        for (int k = 0; k < ticksOnTheLine * 2; k++)
                        {
                            if (isY)
                            {
                                divLines[d].X = lineDrawpoints[i].X;
                                // Each pattern offset is rounded to a whole pixel before it is
                                // added to the period start.
                                divLines[d++].Y = startPos + j * pos + (float)ChartTools.RoundToNearestInterval(patternPoints[k], 1d);
                            }
                            else
                            {
                                divLines[d].X = startPos + j * pos + (float)ChartTools.RoundToNearestInterval(patternPoints[k], 1d);
                                divLines[d++].Y = lineDrawpoints[i].Y;
                            }
                        }
                    }
                }
            }
            return divLines;
        }

        /// <summary>
        /// Reports whether an x pixel lies left of the left margin or right of the client width
        /// minus the right margin. Points exactly on either margin edge count as inside.
        /// </summary>
        private bool IsOutSideXMargins(float xPos)
        {
            return xPos < m_viewXY.m_iMarginLeft || xPos > m_iClientSizeW - m_viewXY.m_iMarginRight;
        }
        #endregion
    }
}

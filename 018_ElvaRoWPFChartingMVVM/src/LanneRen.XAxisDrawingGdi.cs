// DrawAxisX: the GDI pass of one X axis that DrawGraphics (LanneRen.GraphicsAndCursors.cs) calls five times. It uses the members that
// the Direct3D pass fnDrawAxisX (LanneRen.XAxisDrawing) uses at the same statements, and draws through GdiRenderer.
using System;
using System.Collections.Generic;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.Common.InternalExtensions;
using TextFont = ElvaRo.RenderingDefinitions.SharedFont; // AxisBase.m_labelsFont's type
using ScaleBreakStyle = ElvaRo.WPF.ChartingMVVM.AxisRangeGapStyle;
using AxisRange = global::tasqq;

namespace ElvaRo.WPF.ChartingMVVM
{
    public sealed partial class LightningChart
    {
        private void DrawAxisX(AxisX axisX,
            int sweepPageIndex,
            int pageCount,
            float segmentTop,
            float segmentHeight,
            int axisIndex,
            double xAxisMin,
            double xAxisMax,
            bool allowMouseDrag,
            bool allowMouseScale,
            bool drawTicksAndAxis,
            bool drawGrid,
            bool drawTitleAndUnits,
            ref System.Collections.Generic.List<RenderingDefinitions.BatchTextDrawItem> listBatchLabels,
            ref System.Collections.Generic.List<RenderingDefinitions.BatchTextDrawItem> listBatchTitlesAndUnits,
            ref System.Collections.Generic.List<RenderingDefinitions.BatchTextDrawItem> listBatchMousedAxisTitlesAndUnits,
            AxisRange axisRange = null)
        {
            if (!axisX.m_bVisible)
            {
                return;
            }

            Views.ViewXY.AxisLayout axisLayout = m_viewXY.m_axisLayout;
            XAxisAutoPlacement autoPlacement = XAxisAutoPlacement.Off;
            if (axisLayout != null)
            {
                autoPlacement = axisLayout.m_XAxisAutoPlacement;
            }

            // The baseline is cut to a whole pixel so the axis bar, ticks and labels all start
            // from the same integer row. With auto placement off, the axis sits at its percentage
            // of the segment height; for example, 100 % on a 400 px segment starting at 20 puts it
            // at 420. With auto placement on, it sits one pixel above the segment top.
            float fBaseY = (int)((autoPlacement == XAxisAutoPlacement.Off) ? (segmentTop + (float)((axisX.m_dPositionInPercents / 100.0) * segmentHeight)) : (segmentTop - 1.0f));
            
            double div_mag = axisX.m_dMajorDivMagnitude;

            double xn;
            if (xAxisMin >= 0)
            {
                xn = xAxisMin + div_mag - (((xAxisMin + div_mag)) % div_mag);
            }
            else
            {
                xn = (xAxisMin + div_mag) - ((xAxisMin - div_mag) % div_mag);
            }

            if (xAxisMin < 0)
            {
                xn -= div_mag;
            }

            if (xAxisMin == 0)
            {
                xn = 0;
            }

            int major_tick_length = 0;
            int minor_tick_length = 0;
            // The label gap is cast to int here, so fractional gaps are lost. It separates the
            // labels from the tick ends further down.
            int labels_gap = (int)(axisX.m_dLabelTickGap);
            
            double[] tickMajor = null;
            bool[] hasLabel = null;
            double[] axisTicksPosition = null;
            int[] tickColorIndexes = null;
            double lineLengthModTick = 0;

            // Custom ticks give the major values, the label flags, each tick's own length and a
            // color index per tick. Without custom ticks, tickMajor stays null until the page's
            // visible range supplies it below.
            if (axisX.m_bCustomTicksEnabled)
            {
                tickMajor = axisX.mudea(xAxisMin, xAxisMax, ref hasLabel, ref axisTicksPosition, ref tickColorIndexes, drawGrid, drawTicksAndAxis, ref lineLengthModTick);
            }

            if (axisX.m_majorTickStyle != null)
            {
                if (axisX.m_bCustomTicksEnabled)
                {
                    // With custom ticks the major length comes from the custom tick calculation,
                    // not from the tick style. Each tick's own length is applied later, measured
                    // from this value.
                    major_tick_length = (int)lineLengthModTick;
                }
                else
                {
                    major_tick_length = axisX.m_majorTickStyle.m_iLineLength;
                }
            }

            if (axisX.m_minorTickStyle != null)
            {
                minor_tick_length = axisX.m_minorTickStyle.m_iLineLength;
            }

            int yOffset = 0;

            // Top alignment lifts the axis by its whole thickness and Center by half of it, so the
            // tick and label rows move together with the bar.
            if (axisX.m_enumAlignment == AlignmentVertical.Top)
            {
                yOffset = (int)(-axisX.m_dAxisThickness);
            }
            else if (axisX.m_enumAlignment == AlignmentVertical.Center)
            {
                yOffset = (int)(-axisX.m_dAxisThickness / 2.0);
            }
            
            // The active area is the mouse-sensitive band of the axis. It spans the plot width
            // between the margins.
            axisX.m_rectAxisActiveArea.X = m_iMarginLeft;
            axisX.m_rectAxisActiveArea.Width = m_iClientSizeW - m_iMarginLeft - m_iMarginRight;

            if (axisX.m_bLabelsVisible)
            {
                // With labels shown, the band covers the axis, a gap on both sides of the labels,
                // and the tallest label. Without labels it covers only the axis and one gap.
                axisX.m_rectAxisActiveArea.Height = (int)(axisX.m_dAxisThickness + (2.0 * axisX.m_dLabelTickGap) + axisX.m_fValueLabelMaxSize);
            }
            else
            {
                axisX.m_rectAxisActiveArea.Height = (int)(axisX.m_dAxisThickness + axisX.m_dLabelTickGap);
            }
            // The band is never shorter than the longer tick, so a tick that sticks out past the
            // labels can still be grabbed.
            axisX.m_rectAxisActiveArea.Height = System.Math.Max(axisX.m_rectAxisActiveArea.Height, major_tick_length);
            axisX.m_rectAxisActiveArea.Height = System.Math.Max(axisX.m_rectAxisActiveArea.Height, minor_tick_length);
            

            float fLineYMajorTop = fBaseY + yOffset;

            if (axisX.m_majorTickStyle != null)
            {
                if (axisX.m_majorTickStyle.m_enumAlignment == Alignment.Center)
                {
                    // Center puts the middle of the tick on the middle of the axis bar. Near makes
                    // the tick end on the far edge of the bar. For example, a 10 px tick on a 4 px
                    // bar at baseline 100 with Near gives a top of 100 - 10 + 4 = 94.
                    fLineYMajorTop = fBaseY - major_tick_length / 2 + yOffset + (int)(axisX.m_dAxisThickness / 2.0);
                }
                else if (axisX.m_majorTickStyle.m_enumAlignment == Alignment.Near)
                {
                    fLineYMajorTop = fBaseY - major_tick_length + yOffset + (int)(axisX.m_dAxisThickness);
                }
            }
            else
            {
                // With no major tick style the length is 0, so the top falls on the baseline plus
                // the offset.
                fLineYMajorTop = fBaseY - major_tick_length + yOffset;
            }
            
            // If we would draw ticks with 1 px width, align them with real pixel boundaries
            fLineYMajorTop += 0.5f;
            
            float fLineYMajorBottom = fLineYMajorTop + major_tick_length;

            float fLabelBaseY = fBaseY;

            // Near labels go above the tick tops and Far labels go below the tick bottoms, each
            // one gap away. Any other alignment keeps the labels on the baseline.
            if (axisX.m_enumLabelsPos == Alignment.Near)
            {
                fLabelBaseY = fLineYMajorTop - labels_gap;
            }
            if (axisX.m_enumLabelsPos == Alignment.Far)
            {
                fLabelBaseY = fLineYMajorBottom + labels_gap;
            }

            float fLineYMinorTop = fBaseY + yOffset;

            if (axisX.m_minorTickStyle != null)
            {
                if (axisX.m_minorTickStyle.m_enumAlignment == Alignment.Center)
                {
                    fLineYMinorTop = fBaseY - minor_tick_length / 2 + yOffset + (int)(axisX.m_dAxisThickness / 2.0);
                }
                else if (axisX.m_minorTickStyle.m_enumAlignment == Alignment.Near)
                {
                    fLineYMinorTop = fBaseY - minor_tick_length + yOffset + (int)(axisX.m_dAxisThickness);
                }
            }

            float fLineYMinorBottom = fLineYMinorTop + minor_tick_length;

            string timeFormat = String.Empty;

            int tickPointIndex = 0;

            AxisPageSettings pageSettings;

            // Page 0 and page 1 keep separate settings and tick lists; sweeping uses the two
            // pages. Page 1 is read only when its range list has entries. Otherwise tickMajor
            // stays null and the loop below draws nothing.
            if (sweepPageIndex == 0)
            {
                pageSettings = axisX.m_drawingSettings.PageSettings0;
                if (!axisX.m_bCustomTicksEnabled)
                {
                    tickMajor = axisX.m_drawingSettings.ListVisibleRangePage0[axisX.mudcr].mtwyq;
                }
            }
            else
            {
                pageSettings = axisX.m_drawingSettings.PageSettings1;
                if (!axisX.m_bCustomTicksEnabled && axisX.m_drawingSettings.ListVisibleRangePage1.Count > 0)
                {
                    tickMajor = axisX.m_drawingSettings.ListVisibleRangePage1[axisX.mudcs].mtwyq;
                }
            }
         
            string labelValueFormat = pageSettings.TickTextFormat;
            timeFormat = pageSettings.TimeFormat;
            // The label width at the axis maximum is measured before the overlap bound is seeded
            // from it.
            axisX.m_iLabelsDimensionsOnAxis = axisX.CalculateLabelWidthAtAxisMax(false);

            bool isLogAxis = axisX.m_scaleType == ScaleType.Logarithmic;

            int graphWidth = m_iClientSizeW - m_iMarginLeft - m_iMarginRight;
            float left_edge = m_iMarginLeft;
            float right_edge = (float)(m_iClientSizeW - m_iMarginRight);

            // A range with its own draw rectangle, as with scale breaks, replaces the plot edges.
            // Its right side is cut to the plot's right edge, with half a pixel added so the last
            // tick on the boundary survives the rounding.
            if (axisRange != null)
            {
                left_edge = (int)axisRange.DrawRectangle.Left;
                right_edge = (int)((right_edge < axisRange.DrawRectangle.Right) ? right_edge : (axisRange.DrawRectangle.Right + 0.5f));
                graphWidth = (int)(right_edge - left_edge);
            }
            int numMajorTicks = 0;
            if (tickMajor != null)
            {
                numMajorTicks = tickMajor.Length;
            }
            // Each major tick takes two points, top and bottom. Tick i uses entries 2i and 2i+1,
            // which is why later steps move through the array in steps of 2 or 4.
            RenderingDefinitions.PointFloat[] majorTickLocationsBeforeFilter = new RenderingDefinitions.PointFloat[numMajorTicks * 2];

            RenderingDefinitions.PointFloat labelLocation = new RenderingDefinitions.PointFloat();

            // Labels are drawn at 90 % of the font size. The same factor is used for the title and
            // units below, so measurements and drawing agree.
            RenderingDefinitions.SharedFont font = new RenderingDefinitions.SharedFont(axisX.m_labelsFont, (0.9f * axisX.m_labelsFont.Size));
            RenderingDefinitions.ColorRD colorLabels = axisX.m_labelsFontColor;
            RenderingDefinitions.RectangleRD rectUnknownDim = RenderingDefinitions.RectangleRD.Empty;

            int iLenOfLastLabelInChars = 0;
            int iLenOfLastLabelInPixels = 0;
            int labelCounter = 0;
            if (labelValueFormat != pageSettings.TickTextFormat)
            {
                labelValueFormat = pageSettings.TickTextFormat;
            }
            if (timeFormat != pageSettings.TimeFormat)
            {
                timeFormat = pageSettings.TimeFormat;
            }
            // This returns the label stride, where every n-th major tick may carry a label. It
            // also returns the character and pixel length of a sample label, used to estimate each
            // label's width without measuring it.
            int xLabelSkipFrac = GetXAxisLabelInterval(axisX, xAxisMin, xAxisMax, labelValueFormat, timeFormat, tickMajor, numMajorTicks,
                        font, amxcp, ref iLenOfLastLabelInChars, ref iLenOfLastLabelInPixels);

            // The overlap bound starts half a label width before the left edge, so the first label
            // is never blocked. On a reversed axis the labels run right to left, and the bound
            // starts half a label width past the right end.
            int xLabelDrawBound = -axisX.m_iLabelsDimensionsOnAxis / 2;
            
            if (axisX.m_bReversed)
            {
                if (axisRange != null)
                {
                    xLabelDrawBound = (int)(axisRange.DrawRectangle.Right + (axisX.m_iLabelsDimensionsOnAxis / 2));
                }
                else
                {
                    xLabelDrawBound = m_iClientSizeW + (axisX.m_iLabelsDimensionsOnAxis / 2);
                }
            }

            // With custom ticks and no division reduction, every custom tick label is drawn and
            // the overlap test is skipped.
            bool useCustomTicks = axisX.m_bCustomTicksEnabled && !axisX.m_bDivisionReduction;
            // iGap is the minimum number of pixels kept free between neighbouring labels.
            int iGap = 4;

            double dXFactor = pageSettings.XFactor;
          

            double logMin = 0;
            double logMax = 0;
            // Logarithmic scaling needs the clamped log values of both ends, so that values at or
            // below zero cannot reach the coordinate mapping.
            if (axisX.m_scaleType == ScaleType.Logarithmic)
            {
                logMin = axisX.LogClamp(xAxisMin);
                logMax = axisX.LogClamp(xAxisMax);
            }

            float fX;
            int iX;
            string strValue;
            int iTextW;

            for (int i = 0; i < numMajorTicks; i++)
            {
                double tickValue = tickMajor[i];

                fX = (float)axisX.muddv(xAxisMin, logMin, logMax, tickValue, dXFactor, graphWidth, left_edge, right_edge);
                iX = MathRoutines.RoundToInt(fX);

                majorTickLocationsBeforeFilter[tickPointIndex].X = iX;
                majorTickLocationsBeforeFilter[tickPointIndex].Y = fLineYMajorTop;
                majorTickLocationsBeforeFilter[tickPointIndex + 1].X = iX;

                //handle custom ticks' individual length
                if (axisX.m_bCustomTicksEnabled && axisTicksPosition.Length > 0)
                {
                    majorTickLocationsBeforeFilter[tickPointIndex + 1].Y = fLineYMajorBottom - (major_tick_length - (float)axisTicksPosition[i]);
                }
                else
                {
                    majorTickLocationsBeforeFilter[tickPointIndex + 1].Y = fLineYMajorBottom;
                }

                if (drawTicksAndAxis)
                {
                    if (axisX.m_bLabelsVisible)
                    {
                        // Ticks outside the value range still have their coordinates stored for
                        // the grid, but they never get a label or count toward labelCounter.
                        if (xAxisMin <= tickValue && tickValue <= xAxisMax)
                        {
                            labelCounter += 1;
                            // A label from the user's formatter is used first. When it is empty,
                            // the axis's own formatting is used instead.
                            strValue = axisX.DoFormatLabelValue(tickValue);
                            if (string.IsNullOrEmpty(strValue))
                            {
                                strValue = axisX.FormatAxisValue(tickValue, timeFormat, labelValueFormat, true);
                            }
                            if (!string.IsNullOrEmpty(strValue))
                            {
                                if (0 < iLenOfLastLabelInChars)
                                {
                                    // The width is estimated from the sample label in proportion
                                    // to the character count. For example, if a 6-character sample
                                    // took 42 px, a 4-character label counts as 28 px. When there
                                    // is no sample, the width is 0 and the label is skipped.
                                    iTextW = (int)(strValue.Length * (float)iLenOfLastLabelInPixels / iLenOfLastLabelInChars);
                                }
                                else
                                {
                                    iTextW = 0;
                                }

                                if (iTextW > 0)
                                {
                                    int halfWidth = iTextW / 2;
                                    bool draw = false;

                                    if (axisX.m_bCustomTicksEnabled)
                                    {
                                        // With custom ticks but division reduction on, the first
                                        // tick is always labelled. Each later label must clear the
                                        // previous one by iGap, with one pixel of tolerance.
                                        if (useCustomTicks || i == 0)
                                        {
                                            draw = true;
                                        }
                                        else
                                        {
                                            if (axisX.m_bReversed)
                                            {
                                                if (iX + halfWidth + iGap < xLabelDrawBound + 1)
                                                {
                                                    draw = true;
                                                }
                                            }
                                            else if (xLabelDrawBound - 1 < iX - halfWidth - iGap)
                                            {
                                                draw = true;
                                            }
                                        }
                                        // After a label is drawn, the bound moves to its far edge,
                                        // so the next label is tested against it.
                                        if (draw)
                                        {
                                            if (axisX.m_bReversed)
                                            {
                                                xLabelDrawBound = iX - halfWidth;
                                            }
                                            else
                                            {
                                                xLabelDrawBound = iX + halfWidth;
                                            }
                                        }
                                    }
                                    else if (useCustomTicks || i % xLabelSkipFrac == 0 || (i == (numMajorTicks - 1) && xLabelSkipFrac == 1))
                                    {
                                        if (useCustomTicks)
                                        {
                                            draw = true;
                                            if (axisX.m_bReversed)
                                            {
                                                xLabelDrawBound = iX - halfWidth;
                                            }
                                            else
                                            {
                                                xLabelDrawBound = iX + halfWidth;
                                            }
                                        }
                                        else if (axisX.m_bReversed)
                                        {
                                            if (iX + halfWidth + iGap < xLabelDrawBound)
                                            {
                                                draw = true;
                                                xLabelDrawBound = iX - halfWidth;
                                            }
                                        }
                                        else if (xLabelDrawBound < iX - halfWidth - iGap)
                                        {
                                            draw = true;
                                            xLabelDrawBound = iX + halfWidth;
                                        }
                                    }

                                    if (draw)
                                    {
                                        // A label is queued only when its tick lies within the
                                        // drawing edges, allowing 1 px, so ticks mapped just
                                        // outside the range get no label.
                                        if (left_edge <= iX + 1 && iX - 1 <= right_edge)
                                        {
                                            labelLocation.X = iX;
                                            labelLocation.Y = MathRoutines.RoundToInt(fLabelBaseY);
                                            listBatchLabels.Add(new RenderingDefinitions.BatchTextDrawItem(axisX.m_majorTickStyle, axisX.m_title,
                                            strValue, labelLocation, font, colorLabels, RenderingDefinitions.Alignment.Center, (RenderingDefinitions.Alignment)axisX.m_enumLabelsPos,
                                            axisX.m_dLabelsAngle, ref rectUnknownDim));
                                        }
                                    }
                                }

                            }
                        }
                    }
                }

                tickPointIndex += 2;
            }

            // A threshold of -1 turns the limit off. Otherwise, end-point labels appear only while
            // fewer tick labels than the threshold were placed.
            bool allowEndPointLabels = (axisX.m_iEndPointMajorTickThreshold > -1) ? labelCounter < axisX.m_iEndPointMajorTickThreshold : true;

            // The end-point label step and its two overlap tests are this pass's local functions, as in the Direct3D twin DrawXAxis
            // (LightningChart.LegendBoxContent: ApplyMinMaxTickValues with the tests "v > v0" for the minimum and "v < v0" for the maximum); the
            // step's body stands compiled in LightningChart.fn.cs (fn.AddEndPointLabel) and runs on this method's locals.
            bool DeltaFirst(double v, double v0, double v1, double v2) { return v > v0; }
            bool DeltaLast(double v, double v0, double v1, double v2) { return v < v0; }
            void ApplyMinMaxTickValues(double endPointValue, RenderingDefinitions.BatchTextDrawItem nearestVisibleMajorTick, int iNearestVisibleMajorTickIndex,
                Func<double, double, double, double, bool> doValuesOverlap, ref List<RenderingDefinitions.BatchTextDrawItem> listBatchAxisLabels)
            {
                fn state = new fn
                {
                    axisX = axisX, xAxisMin = xAxisMin, xAxisMax = xAxisMax, dXFactor = dXFactor, iGraphWidth = graphWidth,
                    fLeftEdge = left_edge, fRightEdge = right_edge, drawTicksAndAxis = drawTicksAndAxis, strTimeFormat = timeFormat,
                    iLenOfLastLabelInChars = iLenOfLastLabelInChars, iLenOfLastLabelInPixels = iLenOfLastLabelInPixels, fLabelBaseY = fLabelBaseY,
                    labelLocation = labelLocation, font = font, colorLabels = colorLabels, rectUnknownDim = rectUnknownDim
                };
                state.AddEndPointLabel(endPointValue, nearestVisibleMajorTick, iNearestVisibleMajorTickIndex, doValuesOverlap, ref listBatchAxisLabels);
                fX = state.fX;
                iX = state.iX;
                strValue = state.strValue;
                iTextW = state.iTextW;
                labelLocation = state.labelLocation;
                rectUnknownDim = state.rectUnknownDim;
            }
            if (drawTicksAndAxis && axisX.m_bLabelsVisible && axisX.m_bEndPointLabelsVisible && allowEndPointLabels)
            {
                // The minimum gets an end label when no tick label exists or when the range starts
                // before the first tick. It is compared against the first queued label, at index
                // 0.
                if (labelCounter == 0 || xAxisMin < tickMajor[0])
                {
                    int lastIndex = listBatchLabels.Count > 0 ? 0 : -1;
                    RenderingDefinitions.BatchTextDrawItem batchItem = (lastIndex >= 0) ? listBatchLabels[lastIndex] : null;
                    ApplyMinMaxTickValues(xAxisMin, batchItem, lastIndex, DeltaFirst, ref listBatchLabels);
                }

                // The maximum is handled the same way and compared against the last queued label
                // in the list.
                if (labelCounter == 0 || xAxisMax > tickMajor[tickMajor.Length - 1])
                {
                    int lastIndex = listBatchLabels.Count - 1;
                    RenderingDefinitions.BatchTextDrawItem batchItem = (lastIndex >= 0) ? listBatchLabels[lastIndex] : null;
                    ApplyMinMaxTickValues(xAxisMax, batchItem, lastIndex, DeltaLast, ref listBatchLabels);
                }
            }

            RenderingDefinitions.PointFloat[] majorAndMinorCoords = null;
            double[] tickMinor = null;

            // Minor positions are built only when a minor grid or minor ticks are visible. They
            // are derived from the major ticks, so with no majors there are no minors either.
            if ((axisX.m_minorGrid != null && axisX.m_minorGrid.m_bVisible) ||
                (axisX.m_minorTickStyle != null && axisX.m_minorTickStyle.m_bVisible))
            {
                if (numMajorTicks > 0)
                {
                    // A log axis spaces the minor ticks by the log base between major tick
                    // coordinates. A linear axis splits the value span between majors evenly.
                    if (isLogAxis)
                    {
                        majorAndMinorCoords = CreateDivisionLines(majorTickLocationsBeforeFilter.ToChartType(),
                            tickMajor, isLogAxis, axisX.m_iMinorDivCount, fLineYMinorTop, fLineYMinorBottom,
                            left_edge, right_edge, axisX.m_bReversed,
                            axisX.m_dLogBase,
                            axisX, out tickMinor).ToRenderingType();
                    }
                    else
                    {
                        majorAndMinorCoords = CreateTicks(tickMajor, axisX,
                            xAxisMin, xAxisMax, dXFactor, graphWidth, fLineYMinorTop, fLineYMinorBottom, left_edge, right_edge).ToRenderingType();
                    }
                }
            }


            // On a log axis with few labels, which is compared against the same end-point
            // threshold, minor ticks are labelled too, so a sparse axis still shows values.
            if (drawTicksAndAxis && isLogAxis && majorAndMinorCoords != null && majorAndMinorCoords.Length != 0 &&
                  (listBatchLabels.Count <= axisX.m_iEndPointMajorTickThreshold) && axisX.m_bEndPointLabelsVisible)
            {
                labelLocation.Y = fLabelBaseY;
                AddEndPointLabel(timeFormat, labelLocation, font, colorLabels, rectUnknownDim, 2,
                     majorTickLocationsBeforeFilter.ToChartType(), majorAndMinorCoords.ToChartType(), tickMinor,
                     listBatchLabels, axisX, axisX.m_title,
                     RenderingDefinitions.Alignment.Center,
                     (RenderingDefinitions.Alignment)axisX.m_enumLabelsPos);
            }

            // c is twice the number of major ticks. The alternating strips need more than one
            // tick, meaning c > 2.
            int c = majorTickLocationsBeforeFilter.Length;

            // Only the axis chosen as the grid axis for the layout draws the X strips. This stops
            // several X axes from painting over one another.
            if (axisLayout != null && axisIndex == axisLayout.m_iXGridAxisIndex && drawGrid)
            {
                if (axisLayout.m_axisGridStrips == XYAxisGridStrips.Both || axisLayout.m_axisGridStrips == XYAxisGridStrips.X)
                {
                    if (axisX.m_bCustomTicksEnabled)
                    {
                        int customTickCount = axisX.m_listSortedCustomAxisTicks.Count;
                        if (customTickCount > 1)
                        {
                            m_listGridFillRectsX.Clear();
                            // Custom ticks are taken in pairs, 0-1, 2-3 and so on. The second
                            // increment of i steps to the pair's other tick, so one strip is drawn
                            // per pair and every other gap stays empty. An odd last tick has no
                            // partner and adds nothing.
                            for (int i = 0; i < customTickCount; ++i)
                            {
                                CustomAxisTick tickOne = axisX.m_listSortedCustomAxisTicks[i];
                                float x1 = MathRoutines.RoundToInt((float)axisX.muddv(xAxisMin, axisX.LogClamp(xAxisMin), axisX.LogClamp(xAxisMax), tickOne.m_dValue, dXFactor, graphWidth, left_edge, right_edge));
                                i += 1;
                                if (i < customTickCount)
                                {
                                    CustomAxisTick tickTwo = axisX.m_listSortedCustomAxisTicks[i];
                                    float x2 = MathRoutines.RoundToInt((float)axisX.muddv(xAxisMin, axisX.LogClamp(xAxisMin), axisX.LogClamp(xAxisMax), tickTwo.m_dValue, dXFactor, graphWidth, left_edge, right_edge));
                                    float xLeft = 0;
                                    float xRight = 0;
                                    bool needToAdd = false;
                                    // When both ticks of a pair are among the current major
                                    // values, the strip spans the two. If only one of them is, the
                                    // strip runs to the axis maximum or minimum instead. If
                                    // neither is, no strip is added.
                                    if (tickMajor.Contains(tickOne.m_dValue) && tickMajor.Contains(tickTwo.m_dValue))
                                    {
                                        xLeft = x1;
                                        xRight = x2;
                                        needToAdd = true;
                                    }
                                    else if (tickMajor.Contains(tickOne.m_dValue) && !tickMajor.Contains(tickTwo.m_dValue))
                                    {
                                        xLeft = x1;
                                        xRight = MathRoutines.RoundToInt((float)axisX.muddv(xAxisMin, axisX.LogClamp(xAxisMin), axisX.LogClamp(xAxisMax), axisX.m_dMaximum, dXFactor, graphWidth, left_edge, right_edge));
                                        needToAdd = true;
                                    }
                                    else if (!tickMajor.Contains(tickOne.m_dValue) && tickMajor.Contains(tickTwo.m_dValue))
                                    {
                                        xLeft = MathRoutines.RoundToInt((float)axisX.muddv(xAxisMin, axisX.LogClamp(xAxisMin), axisX.LogClamp(xAxisMax), axisX.m_dMinimum, dXFactor, graphWidth, left_edge, right_edge));
                                        xRight = x2;
                                        needToAdd = true;
                                    }
                                    if (needToAdd)
                                    {
                                        RenderingDefinitions.RectangleRD newRect = new RenderingDefinitions.RectangleRD();
                                        newRect.Y = m_iMarginTop;
                                        newRect.Height = m_iClientSizeH - m_iMarginBottom - m_iMarginTop;
                                        newRect.Width = System.Math.Abs(xLeft - xRight);
                                        newRect.X = System.Math.Min(xLeft, xRight);
                                        m_listGridFillRectsX.Add(newRect);
                                    }
                                }
                            }
                        }
                    }
                    else if (2 < c)
                    {
                        int firstMajorTickIndex = 0;
                        int valueCount = tickMajor.Length;
                        // The stored start value is seeded from the first major value that is
                        // neither NaN nor zero. Because it persists on the axis, the strips stay
                        // in phase between frames.
                        while ((ChartTools.IsNaN(axisX.m_dGridFillStartValue) || axisX.m_dGridFillStartValue == 0) && firstMajorTickIndex < valueCount)
                        {
                            axisX.m_dGridFillStartValue = tickMajor[firstMajorTickIndex++];
                        }

                        // Strips repeat every two major intervals. For example, ticks 0, 10, 20
                        // give div = 20. If the first tick's phase within div is more than div/8 =
                        // 2.5 away from the stored start's phase, the pattern starts one tick
                        // later, so the filled strips do not swap places as the view scrolls.
                        double div = (tickMajor[1] - tickMajor[0]) * 2;
                        int numToSkip = 0;
                        if (div / 8 < System.Math.Abs(System.Math.Abs(tickMajor[0] % div) - System.Math.Abs(axisX.m_dGridFillStartValue % div)))
                        {
                            axisX.m_dGridFillStartValue = tickMajor[1];
                            numToSkip = 2;
                        }
                        else
                        {
                            axisX.m_dGridFillStartValue = tickMajor[0];
                        }

                        RenderingDefinitions.RectangleRD mutableGridFillRect = new RenderingDefinitions.RectangleRD();

                        mutableGridFillRect.Y = m_iMarginTop;
                        mutableGridFillRect.Height = m_iClientSizeH - m_iMarginBottom - m_iMarginTop;
                        int iteratorCounter = numToSkip;
                        m_listGridFillRectsX.Clear();
                        float leftEdge = (float)(int)left_edge;
                        float rightEdge = (float)(int)right_edge;
                        int size = majorTickLocationsBeforeFilter.Length;
                        // The loop steps 4 entries, which is two ticks, and fills the strip
                        // between every other pair of ticks. Past the end of the array, the right
                        // side is extrapolated by the spacing of the first two ticks and, before
                        // the start, the left side by one spacing, so partial strips at the edges
                        // are still filled. The loop stops once a strip leaves the edges or two
                        // entries past the end.
                        mutableGridFillRect.X = majorTickLocationsBeforeFilter[2].X;
                        float tickDifference = System.Math.Abs(majorTickLocationsBeforeFilter[0].X - majorTickLocationsBeforeFilter[2].X);
                        float dir = axisX.m_bReversed ? -1.0f : 1.0f;

                        while (leftEdge <= (mutableGridFillRect.X + mutableGridFillRect.Width) && rightEdge >= mutableGridFillRect.X && iteratorCounter <= (size + 2))
                        {
                            float leftX = 0f;
                            float rightX = 0f;

                            if (iteratorCounter < size)
                            {
                                rightX = majorTickLocationsBeforeFilter[iteratorCounter].X;
                            }
                            else
                            {
                                rightX = mutableGridFillRect.X + (mutableGridFillRect.Width + 2 * tickDifference) * dir;
                            }
                            if (iteratorCounter < 2 || iteratorCounter > size)
                            {
                                leftX = (rightX - tickDifference * dir);
                            }
                            else
                            {
                                leftX = majorTickLocationsBeforeFilter[iteratorCounter - 2].X;
                            }
                            mutableGridFillRect.Width = System.Math.Abs(rightX - leftX);
                            mutableGridFillRect.X = System.Math.Min(leftX, rightX);
                            m_listGridFillRectsX.Add(mutableGridFillRect);
                            iteratorCounter += 4;
                        }
                    }
                    if (0 < m_listGridFillRectsX.Count)
                    {
                        // The strips are clipped to the range rectangle or the plot area, and the
                        // previous clip is restored, so later drawing is not cut off.
                        RenderingDefinitions.RectangleRD originalClip = m_rdGDI.GetClipRect();
                        if (axisRange != null)
                        {
                            m_rdGDI.SetClipRect(axisRange.DrawRectangle);
                        }
                        else
                        {
                            m_rdGDI.SetClipRect(new RenderingDefinitions.RectangleRD(m_iMarginLeft, m_iMarginTop, graphWidth, (m_iClientSizeH - m_iMarginTop - m_iMarginBottom)));
                        }
                        RenderPrimitive fillDrawData = m_rdGDI.CreateRectangles(m_listGridFillRectsX.ToArray(), axisX.m_colorGrid, axisX.m_colorGrid, RenderingDefinitions.Direction.None, 0.0f, axisX.m_colorGrid);
                        m_rdGDI.DrawPrimitive(fillDrawData, true);
                        m_rdGDI.SetClipRect(originalClip);
                        RenderingEngine.DrawData.Dispose(fillDrawData);
                    }
                }
            }

            if (drawGrid)
            {
                // Minor grid lines are not drawn with custom ticks. majorAndMinorCoords holds both
                // major and minor tick positions here.
                if (axisX.m_minorGrid != null && axisX.m_minorGrid.m_bVisible && !axisX.m_bCustomTicksEnabled)
                {
                    LineStyle styleMinorGrid = new LineStyle(null);

                    styleMinorGrid.m_enumAntiAliasing = LineAntialias.None;
                    styleMinorGrid.m_color = axisX.m_minorGrid.m_color;
                    styleMinorGrid.m_enumPattern = axisX.m_minorGrid.m_enumPattern;
                    styleMinorGrid.m_iPatternScale = axisX.m_minorGrid.m_iPatternScale;
                    styleMinorGrid.m_dWidth = 1.0d;

                    RenderingDefinitions.PointFloat[] ticksWithin = FilterPointsByX(majorAndMinorCoords.ToChartType(), left_edge, right_edge).ToRenderingType();

                    RenderPrimitive dd = m_rdGDI.CreateLine(CreateLines(ticksWithin.ToChartType(), true, axisX.m_minorGrid).ToRenderingType(), true, 1, RenderingDefinitions.LinePattern.Solid, 1, RenderingDefinitions.LineAntialias.None, axisX.m_minorGrid.m_color.ToArgb(),
                        RenderingDefinitions.LineJointMitering.Rounded, true, false);

                    // For a range with its own rectangle, the grid lines are masked by a stencil
                    // of that rectangle. The stencil must be disabled afterwards, or every later
                    // draw would be masked too.
                    if (axisRange != null)
                    {
                        RenderPrimitive xStencil = m_rdGDI.CreateRectangle(axisRange.DrawRectangle, 0, RenderingDefinitions.ColorRD.White, RenderingDefinitions.ColorRD.White, 0);
                        m_rdGDI.SetClipRegion(xStencil);
                        m_rdGDI.ApplyClipPaths();
                        xStencil.Dispose();
                    }

                    m_rdGDI.DrawPrimitive(dd, true);

                    dd.Dispose();
                    styleMinorGrid.Dispose();
                    if (axisRange != null)
                    {
                        m_rdGDI.RestoreClipRect();
                    }
                }

                if (axisX.m_majorGrid != null && axisX.m_majorGrid.m_bVisible)
                {
                    RenderingDefinitions.PointFloat[] ticksWithin = FilterPointsByX(
                        majorTickLocationsBeforeFilter.ToChartType(), left_edge - 0.5f, right_edge + 0.5f).ToRenderingType();//The gridline fudge factor is to ensure that we don't have major gridlines floaty off by 1 px before the last tick.
                    LineStyle styleMajorGrid = new LineStyle(null);
                    styleMajorGrid.m_enumAntiAliasing = LineAntialias.None;
                    styleMajorGrid.m_color = axisX.m_majorGrid.m_color;
                    styleMajorGrid.m_enumPattern = axisX.m_majorGrid.m_enumPattern;
                    styleMajorGrid.m_iPatternScale = axisX.m_majorGrid.m_iPatternScale;
                    styleMajorGrid.m_dWidth = 1.0d;

                    RenderPrimitive dd;
                    if (axisX.m_bCustomTicksEnabled)
                    {
                        // With custom ticks, each major grid line takes its color from its tick's
                        // color index and label flag.
                        int[] pixelColors = axisX.calculateGridColors(majorTickLocationsBeforeFilter.ToChartType(), tickColorIndexes,
                                                                     hasLabel, m_viewXY, m_iClientSizeH, m_iClientSizeW, axisX.m_majorGrid);

                        dd = m_rdGDI.CreateColoredLine(CreateFullSpanLinePoints(ticksWithin.ToChartType(), true).ToRenderingType(), true,
                                                               styleMajorGrid, false, pixelColors);
                    }
                    else
                    {
                        dd = m_rdGDI.CreateLine(CreateFullSpanLinePoints(ticksWithin.ToChartType(), true).ToRenderingType(), true, styleMajorGrid, false);
                    }


                    if (axisRange != null)
                    {
                        RenderPrimitive xStencil = m_rdGDI.CreateRectangle(axisRange.DrawRectangle, 0, RenderingDefinitions.ColorRD.White, RenderingDefinitions.ColorRD.White, 0);
                        // The stencil is cleared first, so the mask left from the minor grid does
                        // not combine with this one.
                        m_rdGDI.ResetClipPaths();
                        m_rdGDI.SetClipRegion(xStencil);
                        m_rdGDI.ApplyClipPaths();
                        xStencil.Dispose();
                    }

                    m_rdGDI.DrawPrimitive(dd, true);
                    if (axisRange != null)
                    {
                        m_rdGDI.RestoreClipRect();
                    }

                    dd.Dispose();
                    styleMajorGrid.Dispose();
                }
            }
            // From here on, iX is not used for tick positions.
            iX = (int)left_edge;

            //x axis drawing
            if (drawTicksAndAxis)
            {
                RenderingDefinitions.RectangleRD axisRect = new RenderingDefinitions.RectangleRD();
                if (axisX.m_enumAlignment == AlignmentVertical.Bottom)
                {
                    axisRect.Y = fBaseY;
                }
                else if (axisX.m_enumAlignment == AlignmentVertical.Center)
                {
                    axisRect.Y = (float)fBaseY - (float)axisX.m_dAxisThickness / 2.0f;
                }
                else if (axisX.m_enumAlignment == AlignmentVertical.Top)
                {
                    axisRect.Y = (float)fBaseY - (float)axisX.m_dAxisThickness;
                }
                axisRect.Width = graphWidth;
                axisRect.Height = (float)axisX.m_dAxisThickness;
                // Inside a range, the axis bar starts at the range's left edge and is cut back at
                // the right edge. A full-height stencil of the range then masks the bar and the
                // ticks drawn after it.
                if (axisRange != null)
                {
                    axisRect.X = axisRange.DrawRectangle.Left;
                    if (right_edge < axisRect.Right)
                    {
                        axisRect.Width = right_edge - axisRect.Left;
                    }
                    RenderingDefinitions.RectangleRD stencilRect = axisRange.DrawRectangle;
                    stencilRect.Y = 0.0f;
                    stencilRect.Height = m_iClientSizeH;
                    RenderPrimitive xStencil = m_rdGDI.CreateRectangle(stencilRect, 0, RenderingDefinitions.ColorRD.White, RenderingDefinitions.ColorRD.White, 0);
                    m_rdGDI.SetClipRegion(xStencil);
                    m_rdGDI.ApplyClipPaths();
                    xStencil.Dispose();
                }
                else
                {
                    axisRect.X = m_iMarginLeft;
                }
                // The axis bar rectangle is stored on the axis, where it is available outside this
                // method.
                axisX.m_rectAxisLine = axisRect;
                m_rdGDI.FillRectangle(axisRect, axisX.m_axisColor);

                if (majorAndMinorCoords != null && majorAndMinorCoords.Length != 0 && axisX.m_minorTickStyle != null && axisX.m_minorTickStyle.m_bVisible && !axisX.m_bCustomTicksEnabled)
                {
                    // Ticks are filtered by the plot margins, not by the range edges. Within a
                    // range, the stencil does the final clipping.
                    RenderingDefinitions.PointFloat[] ticksWithin = FilterPointsByX(majorAndMinorCoords.ToChartType(), m_iMarginLeft, m_iClientSizeW - m_iMarginRight).ToRenderingType();
                    RenderPrimitive dd = m_rdGDI.CreateLine(ticksWithin, true, 1, RenderingDefinitions.LinePattern.Solid, 1, RenderingDefinitions.LineAntialias.None, axisX.m_minorTickStyle.m_colorRD.ToArgb(),
                        RenderingDefinitions.LineJointMitering.Rounded, true, false);
                    m_rdGDI.DrawPrimitive(dd, true);
                    dd.Dispose();
                }

                if (majorTickLocationsBeforeFilter != null && majorTickLocationsBeforeFilter.Length != 0 && axisX.m_majorTickStyle != null && axisX.m_majorTickStyle.m_bVisible)
                {
                    LineStyle styleMajorTick = new LineStyle(null);
                    styleMajorTick.m_enumAntiAliasing = LineAntialias.None;
                    styleMajorTick.m_color = axisX.m_majorTickStyle.m_colorRD;
                    styleMajorTick.m_enumPattern = LinePattern.Solid;
                    styleMajorTick.m_iPatternScale = 1;
                    styleMajorTick.m_dWidth = 1.0d;

                    RenderPrimitive dd = null;

                    RenderingDefinitions.PointFloat[] ticksWithin = FilterPointsByX(
                        majorTickLocationsBeforeFilter.ToChartType(), m_iMarginLeft, m_iClientSizeW - m_iMarginRight).ToRenderingType();

                    if (axisX.m_bCustomTicksEnabled)
                    {
                        // Custom major ticks are colored one by one from their color indexes. This
                        // overload creates dd through the ref parameter, so it can stay null,
                        // which is why it is checked before disposal.
                        m_rdGDI.CreateLine(ticksWithin, true, 1, RenderingDefinitions.LinePattern.Solid, 1, RenderingDefinitions.LineAntialias.None, 0, RenderingDefinitions.LineJointMitering.Rounded, true, false, tickColorIndexes, ref dd);
                    }
                    else
                    {
                        dd = m_rdGDI.CreateLine(ticksWithin, true, 1, RenderingDefinitions.LinePattern.Solid, 1, RenderingDefinitions.LineAntialias.None, axisX.m_majorTickStyle.m_colorRD.ToArgb(),
                        RenderingDefinitions.LineJointMitering.Rounded, true, false);
                    }
                    m_rdGDI.DrawPrimitive(dd, true);

                    styleMajorTick.Dispose();
                    if (dd != null)
                    {
                        dd.Dispose();
                    }
                }

                // This ends the stencil set up for the axis bar within a range. The gap is drawn
                // afterwards without it.
                if (axisRange != null)
                {
                    m_rdGDI.RestoreClipRect();
                }

                // The break gap is drawn only for a range tied to a scale break, and only when
                // that break has a visible style.
                if (axisX.mudds(sweepPageIndex) && axisRange != null && 0 <= axisRange.ScaleBreakIndex)
                {
                    ScaleBreak scaleBreak = axisX.muddg[axisRange.ScaleBreakIndex];
                    if (scaleBreak.m_style != ScaleBreakStyle.None)
                    {
                        Draw2DBreaks(axisX, axisRange, scaleBreak);
                    }
                }
            }

            //xaxis title & units
            if (drawTitleAndUnits)
            {
                float titleY = fBaseY;
                bool fAutoTitlePlacement = false;
                if (axisLayout != null)
                {
                    fAutoTitlePlacement = axisLayout.m_bXAxisTitleAutoplacement;
                }

                // Only the part of a tick that sticks out past the axis pushes the title away: the
                // full length for Far, half for Center, nothing for Near. The longer of the major
                // and minor parts is used.
                int temp_tick_length = 0;
                int temp_maj_tick_length = 0;
                int temp_min_tick_length = 0;

                if (axisX.m_majorTickStyle != null && axisX.m_majorTickStyle.m_bVisible)
                {
                    if (axisX.m_majorTickStyle.Alignment == Alignment.Far)
                    {
                        temp_maj_tick_length = axisX.m_majorTickStyle.m_iLineLength;
                    }
                    else if (axisX.m_majorTickStyle.Alignment == Alignment.Center)
                    {
                        temp_maj_tick_length = axisX.m_majorTickStyle.m_iLineLength / 2;
                    }
                    else
                    {
                        temp_maj_tick_length = 0;
                    }
                }
                if (axisX.m_minorTickStyle != null && axisX.m_minorTickStyle.m_bVisible)
                {
                    if (axisX.m_minorTickStyle.Alignment == Alignment.Far)
                    {
                        temp_min_tick_length = axisX.m_minorTickStyle.m_iLineLength;
                    }
                    else if (axisX.m_minorTickStyle.Alignment == Alignment.Center)
                    {
                        temp_min_tick_length = axisX.m_minorTickStyle.m_iLineLength / 2;
                    }
                    else
                    {
                        temp_min_tick_length = 0;
                    }
                }
                temp_tick_length = System.Math.Max(temp_maj_tick_length, temp_min_tick_length);

                if (axisX.m_title != null && axisX.m_title.m_bVisible)
                {
                    // With auto placement, the title's own distance is zeroed during the draw so
                    // the computed offset is not added on top of it. It is restored right after,
                    // so the user setting is kept.
                    int originalDistance = axisX.m_title.m_iDistanceFromAxis;

                    if (fAutoTitlePlacement)
                    {
                        // The auto offset is the larger of the axis thickness and the tick part,
                        // plus the gap, the title height, and the label height when labels are
                        // shown.
                        int axisDist = (int)(System.Math.Max(axisX.m_dAxisThickness, temp_tick_length) +
                            axisX.m_dLabelTickGap + axisX.muddb);

                        if (axisX.m_bLabelsVisible)
                        {
                            axisDist += (int)axisX.m_fValueLabelMaxSize;
                        }

                        if (axisX.m_title.m_enumVertAlign == XAxisTitleAlignmentVertical.Top)
                        {
                            // For Top alignment, the title's size increment is also subtracted.
                            titleY = titleY + axisDist - axisX.m_title.m_fAxisTitleSizeInc;
                        }
                        else if (axisX.m_title.m_enumVertAlign == XAxisTitleAlignmentVertical.Bottom)
                        {
                            titleY = titleY - axisDist;
                        }
                        axisX.m_title.m_iDistanceFromAxis = 0;
                    }

                    RenderingDefinitions.BatchTextDrawItem titleBatchTextItem = Draw2DAxixTitle(axisX, axisX.m_title, titleY, ref listBatchTitlesAndUnits, false);
                    axisX.m_title.m_iDistanceFromAxis = originalDistance;
                    RenderingDefinitions.SharedFont axisFont = new RenderingDefinitions.SharedFont(axisX.m_title.m_font, 0.9f * axisX.m_title.m_font.Size);
                    // The measured size is stored on the batch item before its center is computed,
                    // since the background box is centered on that point.
                    var strSize = amxcp.Invoke(axisX.m_title.m_strTitleText, axisFont);
                    titleBatchTextItem.m_rectFTextMeasured = strSize;

                    var titleBatchItemCenterPoint = GetLabelPosition(titleBatchTextItem, amxcp);

                    // The title's stored measurement is replaced only for the duration of the
                    // background draw, then restored, so other code still sees its earlier value.
                    var tempRect = axisX.m_title.m_rectTextMeasured;
                    axisX.m_title.m_rectTextMeasured = amxcp(axisX.m_title.m_strTitleText, axisFont);

                    var axisRectMod = new RenderingDefinitions.RectangleRD(titleBatchItemCenterPoint.X - axisX.m_title.m_rectTextMeasured.Width / 2,
                        titleBatchItemCenterPoint.Y - axisX.m_title.m_rectTextMeasured.Height / 2,
                        axisX.m_title.m_rectTextMeasured.Width, axisX.m_title.m_rectTextMeasured.Height);

                    // The background box is rotated by the title's angle about its center (0.5,
                    // 0.5), so it matches the rotated text.
                    DrawRectangle(axisRectMod, new PointFloat(0.5f, 0.5f), axisX.m_title.m_fill, false,
                          RenderingDefinitions.RectangleRD.Empty,
                          axisX.m_title.m_dAngle,
                          axisX.m_title.m_border.m_style,
                          (float)axisX.m_title.m_border.m_dWidth,
                          axisX.m_title.m_border.m_color1,
                          axisX.m_title.m_border.m_color2);
                    axisX.m_title.m_rectTextMeasured = tempRect;
                }

                if (axisX.m_units != null && axisX.m_units.m_bVisible)
                {
                    // Units start again from the baseline, not from the title's position. Their
                    // auto offset uses the units height, and Top has no size increment here.
                    titleY = fBaseY;
                    int originalDistance = axisX.m_units.m_iDistanceFromAxis;
                    if (fAutoTitlePlacement)
                    {
                        int axisDist = (int)(System.Math.Max(axisX.m_dAxisThickness, temp_tick_length) +
                            axisX.m_dLabelTickGap + axisX.muddc);
                        if (axisX.m_bLabelsVisible)
                        {
                            axisDist += (int)axisX.m_fValueLabelMaxSize;
                        }

                        if (axisX.m_units.m_enumVertAlign == XAxisTitleAlignmentVertical.Top)
                        {
                            titleY += axisDist;
                        }
                        else if (axisX.m_units.m_enumVertAlign == XAxisTitleAlignmentVertical.Bottom)
                        {
                            titleY -= axisDist;
                        }
                        // As with the title, the units distance is zeroed only for the draw and
                        // restored afterwards.
                        axisX.m_units.m_iDistanceFromAxis = 0;
                    }

                    RenderingDefinitions.BatchTextDrawItem titleBatchTextItem = Draw2DAxixTitle(axisX, axisX.m_units, titleY, ref listBatchTitlesAndUnits, true);
                    axisX.m_units.m_iDistanceFromAxis = originalDistance;
                    RenderingDefinitions.SharedFont axisFont = new RenderingDefinitions.SharedFont(axisX.m_units.m_font, 0.9f * axisX.m_units.m_font.Size);
                    var strSize = amxcp(axisX.m_units.m_strTitleText, axisFont);
                    titleBatchTextItem.m_rectFTextMeasured = strSize;


                    var titleBatchItemCenterPoint = GetLabelPosition(titleBatchTextItem, amxcp);

                    // The units' stored measurement is swapped in only while the background draws,
                    // then restored.
                    var tempRect = axisX.m_units.m_rectTextMeasured;
                    axisX.m_units.m_rectTextMeasured = amxcp(axisX.m_units.m_strTitleText, axisFont);

                    var axisRectMod = new RenderingDefinitions.RectangleRD(titleBatchItemCenterPoint.X - axisX.m_units.m_rectTextMeasured.Width / 2,
                        titleBatchItemCenterPoint.Y - axisX.m_units.m_rectTextMeasured.Height / 2,
                        axisX.m_units.m_rectTextMeasured.Width, axisX.m_units.m_rectTextMeasured.Height);

                    DrawRectangle(axisRectMod, new PointFloat(0.5f, 0.5f), axisX.m_units.m_fill, false,
                        RenderingDefinitions.RectangleRD.Empty,
                        axisX.m_units.m_dAngle,
                        axisX.m_units.m_border.m_style,
                        (float)axisX.m_units.m_border.m_dWidth,
                        axisX.m_units.m_border.m_color1,
                        axisX.m_units.m_border.m_color2);
                    axisX.m_units.m_rectTextMeasured = tempRect;
                }
            }
        }
    }
}

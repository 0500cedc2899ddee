/*
 * Draws one X axis of an XY view for one sweep page. It works out where the axis line and its
 * ticks sit vertically, records the axis hit area, and turns the visible major tick values into
 * pixel tick segments. It queues value labels with overlap culling, then end-point labels and
 * logarithmic minor labels, and computes the minor ticks. It then fills alternating grid strips
 * and draws minor and major grid lines, the axis bar, ticks, scale nibs and any scale-break gap,
 * and finally queues the title and units. Text is only appended to the caller's batch lists. Grid
 * and minor-tick geometry is cached on the axis per page and reused while those fields are
 * non-null.
 */
using TextFont = ElvaRo.RenderingDefinitions.SharedFont; // AxisBase.m_labelsFont's type
using ScaleBreakStyle = ElvaRo.WPF.BindableCharting.AxisRangeGapStyle;
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using System.Windows;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.Views;
using ElvaRo.Common;
using ElvaRo.WPF.BindableCharting.Series3D;
using ElvaRo.Common.InternalExtensions;

namespace ElvaRo.WPF.BindableCharting
{
    public sealed partial class LightningChart : ContentControl, IChartNode, System.Windows.IWeakEventListener
    {
        
        /// <summary>
        /// sweepPageIndex 0 selects the page-0 settings and caches, and any other value selects the
        /// page-1 ones. xAxisMin and xAxisMax are the visible value range mapped across the drawing
        /// edges. The three ref lists are only appended to, so text from several axes can pile up
        /// in them before they are drawn. A non-null axisRange narrows the horizontal edges to its
        /// DrawRectangle and turns on stencil or clip limits, and its ScaleBreakIndex ties the call
        /// to one scale break.
        /// </summary>
        private void DrawXAxis(AxisX axisX, int sweepPageIndex, int pageCount, float segmentTop, float segmentHeight, int axisIndex, double xAxisMin, double xAxisMax, bool allowMouseDrag, bool allowMouseScale, bool drawTicksAndAxis, bool drawGrid, bool drawTitleAndUnits, ref List<BatchTextDrawItem> listBatchLabels, ref List<BatchTextDrawItem> listBatchTitlesAndUnits, ref List<BatchTextDrawItem> listMousedTitles, AxisRange axisRange = null)
        {
            // The return comes before any render state or hit rectangle is touched, so a hidden
            // axis keeps the active area, line and nib rectangles from its last visible draw.
            if (axisX.m_bVisible == false)
                return;

            m_rd.SetRenderState(RenderState.CullMode, Cull.CounterClockwise);

            Views.ViewXY.AxisLayout axisLayout = m_viewXY.m_axisLayout;
            // With no axis layout the auto placement stays Off, so the axis position percentage
            // decides the line's Y.
            XAxisAutoPlacement xAxisAutoPlacement = XAxisAutoPlacement.Off;
            if (axisLayout != null)
                xAxisAutoPlacement = axisLayout.m_XAxisAutoPlacement;

            // With auto placement off, the axis sits at a percentage of the segment height. For
            // example, segmentTop 100, segmentHeight 400 and 50 % give 100 + 0.5 * 400 = 300. Any
            // auto placement pins the axis to segmentTop and ignores the percentage. The result is
            // truncated to whole pixels so the tick and bar edges land on pixel rows.
            float axisPosY = (int)(xAxisAutoPlacement == XAxisAutoPlacement.Off ? (float)segmentTop + (float)((axisX.m_dPositionInPercents / 100) * segmentHeight) : segmentTop);

            int nMajorDivLen = 0;
            int nMinorDivLen = 0;
            int labelTickGap = (int)axisX.m_dLabelTickGap;

            double[] majorDivTicks = null;
            bool[] drawTicksAndLabelsMask = null;
            double[] reducedMask = null;
            int[] gridColors = null;
            // CalculateTickMajor fills these four values by ref only when custom ticks are
            // enabled. Otherwise the mask, reducedMask and gridColors stay null and the tick
            // values come from the page's visible range list further down.
            double divisionLengthsGlobal = 0;

            if (axisX.m_bCustomTicksEnabled)
            {
                // The sorted custom tick list is refreshed lazily here, before CalculateTickMajor
                // reads it. The grid strip code further down also walks
                // m_listSortedCustomAxisTicks by index and relies on that order.
                if (axisX.m_bCustomTicksSortPending)
                {
                    axisX.UpdateSortedCustomAxisTickList();
                }
            }

            if (axisX.m_bCustomTicksEnabled)
                majorDivTicks = axisX.CalculateTickMajor(xAxisMin, xAxisMax, ref drawTicksAndLabelsMask, ref reducedMask, ref gridColors, drawGrid, drawTicksAndAxis, ref divisionLengthsGlobal);

            // The major tick length is 0 when there is no major tick style or it is hidden. The
            // tick segments are still built, but they collapse to single points and do not widen
            // the active area.
            if (axisX.m_majorTickStyle != null)
            {
                if (axisX.m_bCustomTicksEnabled)
                {
                    // For custom ticks the length comes from the global division length that
                    // CalculateTickMajor returned, not from the style's line length.
                    nMajorDivLen = (int)divisionLengthsGlobal;
                }
                else
                {
                    nMajorDivLen = axisX.m_majorTickStyle.m_iLineLength;
                }

                if (!axisX.m_majorTickStyle.m_bVisible)
                    nMajorDivLen = 0;
            }

            if ((axisX.m_minorTickStyle != null) && (axisX.m_minorTickStyle.m_bVisible))
                nMinorDivLen = axisX.m_minorTickStyle.m_iLineLength;

            int axisYPosDiff = 0;

            // axisYPosDiff lifts the tick origin so the ticks line up with the axis bar drawn
            // further down. Top shifts it up by the full thickness, Center by half, and Bottom
            // leaves it at 0. With a thickness of 6, Top gives -6 and Center gives -3.
            if (axisX.m_enumAlignment == AlignmentVertical.Top)
                axisYPosDiff = (int)(-axisX.m_dAxisThickness);
            else if (axisX.m_enumAlignment == AlignmentVertical.Center)
                axisYPosDiff = (int)(-axisX.m_dAxisThickness / 2);

            // The active area spans the whole plot width between the margins, whatever axisRange
            // is. Mouse code reads it as the axis hit rectangle.
            axisX.m_rectAxisActiveArea.X = m_iMarginLeft;
            axisX.m_rectAxisActiveArea.Width = m_iClientSizeW - m_iMarginLeft - m_iMarginRight;

            // The height makes room for the bar and labels. For example, thickness 3, gap 4 and
            // label size 12 give 3 + 2 * 4 + 12 = 23 when labels are shown, and 3 + 4 = 7 when
            // they are hidden.
            if (axisX.m_bLabelsVisible)
                axisX.m_rectAxisActiveArea.Height = (int)(axisX.m_dAxisThickness + 2 * axisX.m_dLabelTickGap + axisX.m_fValueLabelMaxSize);
            else
                axisX.m_rectAxisActiveArea.Height = (int)(axisX.m_dAxisThickness + axisX.m_dLabelTickGap);

            // Any tick longer than the computed height widens the area. A 30-pixel major tick
            // turns the 23 above into 30.
            axisX.m_rectAxisActiveArea.Height = Math.Max(axisX.m_rectAxisActiveArea.Height, nMajorDivLen);
            axisX.m_rectAxisActiveArea.Height = Math.Max(axisX.m_rectAxisActiveArea.Height, nMinorDivLen);

            float majorLineStartY = axisPosY + axisYPosDiff;

            if (axisX.m_majorTickStyle != null)
            {
                // Center places the tick's middle on the bar's middle. For example, axisPosY 300,
                // length 10, thickness 4 and Bottom alignment (diff 0) give a start of 300 - 5 + 0
                // + 2 = 297 and an end of 307, centred on the bar from 300 to 304.
                if (axisX.m_majorTickStyle.m_enumAlignment == Alignment.Center)
                {
                    majorLineStartY = (axisPosY - nMajorDivLen / 2) + axisYPosDiff + (int)(axisX.m_dAxisThickness / 2);
                    axisX.m_rectAxisActiveArea.Y = (int)majorLineStartY;
                }
                else if (axisX.m_majorTickStyle.m_enumAlignment == Alignment.Near)
                {
                    // Near makes the tick end on the bar's far edge and stick out upward. With the
                    // same numbers the start is 300 - 10 + 0 + 4 = 294 and the end is 304. The
                    // area's top is then placed one area height above axisPosY.
                    majorLineStartY = (axisPosY - nMajorDivLen) + axisYPosDiff + (int)axisX.m_dAxisThickness;
                    axisX.m_rectAxisActiveArea.Y = (int)(axisPosY) - axisX.m_rectAxisActiveArea.Height;
                }
                else
                {
                    // Far alignment, or any other value, keeps the tick starting at the bar origin
                    // and running downward by its length.
                    axisX.m_rectAxisActiveArea.Y = (int)majorLineStartY;
                }
            }
            else
            {
                // The active area top is taken before majorLineStartY is recomputed. With no major
                // style the length is 0, so the tick origin stays at axisPosY + axisYPosDiff.
                axisX.m_rectAxisActiveArea.Y = (int)majorLineStartY;
                majorLineStartY = (axisPosY - nMajorDivLen) + axisYPosDiff;
            }

            float majorLineEndY = majorLineStartY + nMajorDivLen;

            float labelBaseY = axisPosY;

            // Screen Y grows downward. Near labels sit above the tick start by the label gap, for
            // example 294 - 4 = 290. Far labels sit below the tick end plus the gap. Any other
            // position keeps the label base on axisPosY.
            if (axisX.m_enumLabelsPos == Alignment.Near)
                labelBaseY = majorLineStartY - labelTickGap;
            if (axisX.m_enumLabelsPos == Alignment.Far)
                labelBaseY = majorLineEndY + labelTickGap;

            float minorLineStartY = axisPosY + axisYPosDiff;

            // Minor ticks follow the same Center and Near rules as the major ones but do not move
            // the active area. A null style or Far alignment leaves them starting at the bar
            // origin.
            if (axisX.m_minorTickStyle != null)
            {
                if (axisX.m_minorTickStyle.m_enumAlignment == Alignment.Center)
                    minorLineStartY = (axisPosY - nMinorDivLen / 2) + axisYPosDiff + (int)(axisX.m_dAxisThickness / 2);
                else if (axisX.m_minorTickStyle.m_enumAlignment == Alignment.Near)
                    minorLineStartY = (axisPosY - nMinorDivLen) + axisYPosDiff + (int)axisX.m_dAxisThickness;
            }

            float minorLineEndY = minorLineStartY + nMinorDivLen;

            int iCount = 0;

            string strTickTextFormat;
            AxisPageSettings pageSettings;

            // Page 0 indexes its visible range list without checking that it is empty. Page 1
            // skips the lookup when its list is empty, which leaves majorDivTicks null, so there
            // are no ticks or labels.
            if (sweepPageIndex == 0)
            {
                pageSettings = axisX.m_drawingSettings.PageSettings0;
                if (!axisX.m_bCustomTicksEnabled)
                    majorDivTicks = axisX.m_drawingSettings.ListVisibleRangePage0[axisX.m_iVisibleRangeIndex0].MajorTicks;
            }
            else
            {
                pageSettings = axisX.m_drawingSettings.PageSettings1;
                if (!axisX.m_bCustomTicksEnabled && axisX.m_drawingSettings.ListVisibleRangePage1.Count > 0)
                    majorDivTicks = axisX.m_drawingSettings.ListVisibleRangePage1[axisX.m_iVisibleRangeIndex1].MajorTicks;
            }

            strTickTextFormat = pageSettings.TickTextFormat;
            var strTimeFormat = pageSettings.TimeFormat;

            // The label width at the axis maximum is stored on the axis and also seeds the label
            // overlap cursor below.
            axisX.m_iLabelsDimensionsOnAxis = axisX.CalculateLabelWidthAtAxisMax(true);

            bool bAxisLogarithmic = (axisX.m_scaleType == ScaleType.Logarithmic);

            var iGraphWidth = m_iClientSizeW - m_iMarginLeft - m_iMarginRight;
            var fLeftEdge = (float)m_iMarginLeft;
            var fRightEdge = (float)(m_iClientSizeW - m_iMarginRight);

            // With an axis range, the left edge is its rectangle's left edge, truncated. The right
            // edge is the plot edge when that is smaller, otherwise the range's right edge plus
            // 0.5 before truncation. For example, plot right 800 and range right 620.3 give
            // (int)620.8 = 620. The width passed to the value mapping is then right minus left.
            if (axisRange != null)
            {
                fLeftEdge = (int)axisRange.DrawRectangle.Left;
                fRightEdge = (int)(fRightEdge < axisRange.DrawRectangle.Right ? fRightEdge : axisRange.DrawRectangle.Right + 0.5f);

                iGraphWidth = (int)(fRightEdge - fLeftEdge);
            }

            int nDivCount = 0;

            if (majorDivTicks != null)
                nDivCount = majorDivTicks.Length;

            // Each major tick takes two consecutive points, [2k] for the start and [2k+1] for the
            // end. The minor tick builders, the grid strip loop (which steps by point index) and
            // the tick draw data all depend on that layout.
            PointFloat[] points = new PointFloat[nDivCount * 2];

            PointFloat labelLocation = new PointFloat();
            TextFont font = axisX.m_labelsFont;
            ColorRD colorLabels = axisX.m_labelsFontColor;
            RectangleRD rectUnknownDim = RectangleRD.Empty;

            int iLenOfLastLabelInChars = 0;
            int iLenOfLastLabelInPixels = 0;
            int iLabelIndex = 0;
            int iLabelMaxLength = -1;

            if (strTickTextFormat != pageSettings.TickTextFormat)
                strTickTextFormat = pageSettings.TickTextFormat;
            if (strTimeFormat != pageSettings.TimeFormat)
                strTimeFormat = pageSettings.TimeFormat;

            // The returned factor means only every n-th tick index may carry a label in the
            // non-custom path. The ref outputs give the character count and pixel width of a
            // measured label, and the loop scales these to estimate each label's width without
            // measuring it.
            int iLabelDrawFactor = CalculateXAxisLabelDrawProperties(axisX, xAxisMin, xAxisMax, strTickTextFormat, strTimeFormat, majorDivTicks, nDivCount, font, m_measureString, ref iLenOfLastLabelInChars, ref iLenOfLastLabelInPixels);
            // overlapedLabel holds the pixel edge of the last label accepted. It starts half a
            // label width left of 0, so the first label normally passes. A reversed axis fills
            // labels right to left, so the cursor starts half a label width beyond the range's
            // right edge or the client width.
            int overlapedLabel = -axisX.m_iLabelsDimensionsOnAxis / 2;
            if (axisX.m_bReversed)
            {
                if (axisRange != null)
                    overlapedLabel = (int)(axisRange.DrawRectangle.Right + axisX.m_iLabelsDimensionsOnAxis / 2);
                else
                    overlapedLabel = m_iClientSizeW + axisX.m_iLabelsDimensionsOnAxis / 2;
            }
            // Boolean indicating if label limit is used for this axis
            bool noLimit = (axisX.m_bCustomTicksEnabled && !axisX.m_bDivisionReduction);

            // The minimum pixel gap that must separate two accepted labels.
            int iGap = 4;
            double dXFactor = pageSettings.XFactor;

            float fX;
            int iX;
            string strValue;
            int iTextW;

            for (int n1 = 0; n1 < nDivCount; n1++)
            {
                double dVal = majorDivTicks[n1];

                // The tick value is mapped to a pixel X between the drawing edges, with the page's
                // XFactor applied. Rounding keeps ticks and labels on whole pixels.
                fX = (float)axisX.ValueToCoordNonDPId(xAxisMin, axisX.LogClamp(xAxisMin), axisX.LogClamp(xAxisMax), dVal, dXFactor, iGraphWidth, fLeftEdge, fRightEdge);
                iX = MathRoutines.RoundToInt(fX);

                points[iCount].X = iX;
                points[iCount].Y = majorLineStartY;

                points[iCount + 1].X = iX;

                // For custom ticks the end is pulled back so the tick length equals the reduced
                // mask value. For example, length 10 and reducedMask 6 give an end of start + 10 -
                // (10 - 6) = start + 6.
                if (axisX.m_bCustomTicksEnabled && reducedMask.Length > 0)
                    points[iCount + 1].Y = majorLineEndY - (nMajorDivLen - (float)reducedMask[n1]);
                else
                    points[iCount + 1].Y = majorLineEndY;

                // Only ticks inside the visible value range can get labels. iLabelIndex counts
                // those candidates whether or not they end up drawn, and the end-point threshold
                // and min/max checks further down read that count.
                if (drawTicksAndAxis && axisX.m_bLabelsVisible && xAxisMin <= dVal && dVal <= xAxisMax)
                {
                    iLabelIndex = iLabelIndex + 1;

                    // A user formatter result takes priority, and the standard tick and time
                    // formats are used only when it yields null or an empty string.
                    strValue = axisX.DoFormatLabelValue(dVal);

                    if (String.IsNullOrEmpty(strValue))
                        strValue = axisX.FormatAxisValue(dVal, strTimeFormat, strTickTextFormat, true);

                    if (!String.IsNullOrEmpty(strValue))
                    {
                        // The width is estimated from a measured label's pixels per character. For
                        // example, a 5-character label measured at 40 px gives "12.5" an estimated
                        // width of 4 * 40 / 5 = 32 px. With no measurement the width is 0 and the
                        // label is skipped.
                        if (iLenOfLastLabelInChars > 0)
                            iTextW = (int)(((float)strValue.Length) * (float)iLenOfLastLabelInPixels / (float)iLenOfLastLabelInChars);
                        else
                            iTextW = 0;

                        if (iTextW > 0)
                        {
                            iLabelMaxLength = Math.Max(iLabelMaxLength, strValue.Length);

                            int iXDimMiddle = iTextW / 2;

                            bool doDraw = false;

                            // For custom ticks the first tick, or every tick when no limit
                            // applies, is accepted. Any other tick needs a 1-pixel tolerance plus
                            // the gap. For example, going forward with the cursor at 120, iX 140
                            // and half width 12: 140 - 12 - 4 = 124 > 119, so the label is drawn
                            // and the cursor moves to 152.
                            if (axisX.m_bCustomTicksEnabled)
                            {
                                if (noLimit || n1 == 0)
                                {
                                    doDraw = true;
                                }
                                else
                                {
                                    if (axisX.m_bReversed)
                                    {
                                        if (iX + iXDimMiddle + iGap < overlapedLabel + 1)
                                        {
                                            doDraw = true;
                                        }
                                    }
                                    else
                                    {
                                        if (overlapedLabel - 1 < iX - iXDimMiddle - iGap)
                                        {
                                            doDraw = true;
                                        }
                                    }
                                }
                                // An accepted label moves the cursor to its trailing edge, the
                                // left edge when reversed and the right edge otherwise. The next
                                // label is tested against that edge.
                                if (doDraw)
                                {
                                    if (axisX.m_bReversed)
                                    {
                                        overlapedLabel = iX - iXDimMiddle;
                                    }
                                    else
                                    {
                                        overlapedLabel = iX + iXDimMiddle;
                                    }
                                }
                            }
                            else
                            {
                                // In the automatic path only ticks whose index is a multiple of
                                // the draw factor are considered. A factor of 3 tries ticks 0, 3,
                                // 6 and so on. Each of these must still clear the previous label
                                // by the gap, with no extra pixel of tolerance.
                                if (noLimit || (n1) % iLabelDrawFactor == 0 || (n1 == nDivCount - 1 && iLabelDrawFactor == 1))
                                {
                                    if (noLimit)
                                    {
                                        doDraw = true;
                                        if (axisX.m_bReversed)
                                        {
                                            overlapedLabel = iX - iXDimMiddle;
                                        }
                                        else
                                        {
                                            overlapedLabel = iX + iXDimMiddle;
                                        }
                                    }
                                    else
                                    {
                                        if (axisX.m_bReversed)
                                        {
                                            if (iX + iXDimMiddle + iGap < overlapedLabel)
                                            {
                                                doDraw = true;
                                                overlapedLabel = iX - iXDimMiddle;
                                            }
                                        }
                                        else
                                        {
                                            if (overlapedLabel < iX - iXDimMiddle - iGap)
                                            {
                                                doDraw = true;
                                                overlapedLabel = iX + iXDimMiddle;
                                            }
                                        }
                                    }
                                }
                            }
                            if (doDraw)
                            {
                                // Let's still guard against label drawing to the limits
                                if (fLeftEdge <= (iX + 1) && (iX - 1) <= fRightEdge)
                                {
                                    labelLocation.X = iX;
                                    labelLocation.Y = MathRoutines.RoundToInt(labelBaseY);
                                    if (axisX.m_bLabelsVisible)
                                    {
                                        // The label is anchored at the tick X, centred
                                        // horizontally, with its vertical alignment taken from the
                                        // labels position. It is only queued here and drawn later
                                        // with the batch.
                                        listBatchLabels.Add(new BatchTextDrawItem(axisX.m_majorTickStyle,
                                            axisX.m_title, strValue, labelLocation.ToRenderingType(), font, colorLabels, Alignment.Center.ToRenderingType(),
                                            ((Alignment)axisX.m_enumLabelsPos).ToRenderingType(), axisX.m_dLabelsAngle, ref rectUnknownDim));
                                    }
                                }
                            }

                        }
                    }
                }

                iCount += 2;
            }

            // A threshold of -1 always allows end-point labels. Otherwise they are added only
            // while fewer candidate labels than the threshold were found. With a threshold of 3
            // and two candidates they are drawn, and with three they are not.
            bool draw_end_point_tick = axisX.m_iEndPointMajorTickThreshold > -1 ? iLabelIndex < axisX.m_iEndPointMajorTickThreshold : true;

            // The end-point label step is this pass's local function; its body stands compiled in LightningChart.DelegatesAndEnums (fn.AddEndPointLabel,
            // state in LightningChart.fn.cs: this method's locals, labelBaseY as fLabelBaseY). It runs on them and hands back what it wrote.
            void ApplyMinMaxTickValues(double endPointValue, BatchTextDrawItem nearestVisibleMajorTick, int iNearestVisibleMajorTickIndex,
                Func<double, double, double, double, bool> doValuesOverlap, ref List<BatchTextDrawItem> listBatchAxisLabels)
            {
                // The enclosing method's current locals are copied into the state object, with the
                // label base Y as fLabelBaseY, so AddEndPointLabel can position and format the
                // end-point label.
                fn state = new fn
                {
                    axisX = axisX, xAxisMin = xAxisMin, xAxisMax = xAxisMax, dXFactor = dXFactor, iGraphWidth = iGraphWidth,
                    fLeftEdge = fLeftEdge, fRightEdge = fRightEdge, drawTicksAndAxis = drawTicksAndAxis, strTimeFormat = strTimeFormat,
                    iLenOfLastLabelInChars = iLenOfLastLabelInChars, iLenOfLastLabelInPixels = iLenOfLastLabelInPixels, fLabelBaseY = labelBaseY,
                    labelLocation = labelLocation.ToRenderingType(), font = font, colorLabels = colorLabels, rectUnknownDim = rectUnknownDim
                };
                state.AddEndPointLabel(endPointValue, nearestVisibleMajorTick, iNearestVisibleMajorTickIndex, doValuesOverlap, ref listBatchAxisLabels);
                // The position, text, width and location AddEndPointLabel wrote are copied back
                // into the locals, so steps that run later, such as the minor tick text, start
                // from those values.
                fX = state.fX;
                iX = state.iX;
                strValue = state.strValue;
                iTextW = state.iTextW;
                labelLocation = state.labelLocation.ToChartType();
                rectUnknownDim = state.rectUnknownDim;
            }

            if (drawTicksAndAxis && axisX.m_bLabelsVisible && axisX.m_bEndPointLabelsVisible && draw_end_point_tick)
            {
                
                // The minimum gets its own label when no candidate label was found or the visible
                // minimum lies before the first tick. The iLabelIndex == 0 test comes first, so a
                // null or empty tick array is never indexed. The first queued label is passed as
                // its neighbour, together with a predicate that compares the first two arguments
                // with >.
                if (iLabelIndex == 0 || xAxisMin < majorDivTicks[0])
                {
                    int index0 = listBatchLabels.Count > 0 ? 0 : -1;
                    BatchTextDrawItem item0 = index0 >= 0 ? listBatchLabels[index0] : null;
                    ApplyMinMaxTickValues(xAxisMin, item0, index0, (v, v0, v1, v2) => { return v > v0; }, ref listBatchLabels);
                }
                // The maximum mirrors the minimum: it is tested against the last tick and passed
                // the last queued label with a < comparison. Because the list is shared, that
                // neighbour is simply whatever item sits at the list's end.
                if (iLabelIndex == 0 || xAxisMax > majorDivTicks[majorDivTicks.Length - 1])
                {
                    int index0 = listBatchLabels.Count - 1;
                    BatchTextDrawItem item0 = index0 >= 0 ? listBatchLabels[index0] : null;
                    ApplyMinMaxTickValues(xAxisMax, item0, index0, (v, v0, v1, v2) => { return v < v0; }, ref listBatchLabels);
                }
            }
            // Calculate minor ticks
            PointFloat[] minorDivTicks = null;
            double[] logMinorTickValueList = null; // only for logarithmic scale

            // Minor ticks are computed when either the minor grid or the minor tick style is
            // visible, and only when major ticks exist. Logarithmic scales derive them from the
            // major tick coordinates and also return their values for labelling. Linear scales
            // recompute them from the major tick values.
            if (axisX.m_minorGrid != null && axisX.m_minorGrid.m_bVisible
                    || axisX.m_minorTickStyle != null && axisX.m_minorTickStyle.m_bVisible)
            {
                if (nDivCount > 0)
                {

                    if (bAxisLogarithmic)
                    {
                        minorDivTicks = MakeMinorTicksFromMajorTickCoordsLog(points, majorDivTicks, true, axisX.m_iMinorDivCount, minorLineStartY, minorLineEndY, fLeftEdge, fRightEdge, axisX.m_bReversed, axisX.m_dLogBase, axisX, out logMinorTickValueList);
                    }
                    else
                    {
                        minorDivTicks = MakeMinorTicksFromMajorTickValuesLinear(majorDivTicks, axisX, xAxisMin, xAxisMax, dXFactor, iGraphWidth, minorLineStartY, minorLineEndY, fLeftEdge, fRightEdge);
                    }
                }
            }

            // Add minor tick texts, if needed:
            if (drawTicksAndAxis && bAxisLogarithmic && minorDivTicks != null && minorDivTicks.Length != 0 && listBatchLabels.Count <= axisX.m_iEndPointMajorTickThreshold && axisX.m_bEndPointLabelsVisible)
            {
                labelLocation.Y = labelBaseY;
                AddMinorTickText(strTimeFormat, labelLocation.ToRenderingType(), font, colorLabels, rectUnknownDim, 2, points.ToRenderingType(), minorDivTicks.ToRenderingType(), logMinorTickValueList, listBatchLabels, axisX, axisX.m_title, Alignment.Center.ToRenderingType(), ((Alignment)axisX.m_enumLabelsPos).ToRenderingType());
            }

            // arrayLen is twice the tick count, so the test 2 < arrayLen further down needs at
            // least two major ticks for strip spacing.
            int arrayLen = points.Length;

            // Grid strips are filled for only one axis, the one whose index matches the layout's
            // grid axis index, so several X axes do not stack fills.
            if (axisLayout != null
                && axisIndex == axisLayout.m_iXGridAxisIndex && drawGrid)
            {
                if (axisLayout.m_axisGridStrips == XYAxisGridStrips.Both
                        || axisLayout.m_axisGridStrips == XYAxisGridStrips.X)
                {
                    //if custom ticks
                    if (axisX.m_bCustomTicksEnabled)
                    {
                        // Custom ticks are taken in pairs (0,1), (2,3) and so on by the extra i++
                        // inside the loop, and each pair may become one filled strip. With 5
                        // ticks, tick 4 has no partner and gets no strip.
                        int count = axisX.m_listSortedCustomAxisTicks.Count;
                        if (count > 1)
                        {
                            m_listGridFillRectsX.Clear();
                            for (int i = 0; i < count; i++)
                            {

                                float x1, x2, left, right;
                                CustomAxisTick tick = axisX.m_listSortedCustomAxisTicks[i];
                                x1 = MathRoutines.RoundToInt((float)axisX.ValueToCoordNonDPId(xAxisMin, axisX.LogClamp(xAxisMin), axisX.LogClamp(xAxisMax), tick.m_dValue, dXFactor, iGraphWidth, fLeftEdge, fRightEdge));
                                i++;
                                if (i < count)
                                {
                                    CustomAxisTick tickN = axisX.m_listSortedCustomAxisTicks[i];

                                    x2 = MathRoutines.RoundToInt((float)axisX.ValueToCoordNonDPId(xAxisMin, axisX.LogClamp(xAxisMin), axisX.LogClamp(xAxisMax), tickN.m_dValue, dXFactor, iGraphWidth, fLeftEdge, fRightEdge));
                                    bool addrect = false;
                                    left = 0;
                                    right = 0;
                                    // A strip is made only when at least one tick of the pair is
                                    // among the visible major ticks. A missing end is stretched to
                                    // the pixel of the axis maximum or minimum, and a pair with
                                    // neither tick visible is skipped.
                                    if (InternalExtensions.Contains<double>(majorDivTicks, tick.m_dValue) && InternalExtensions.Contains<double>(majorDivTicks, tickN.m_dValue))
                                    {
                                        // both on grid
                                        left = x1;
                                        right = x2;
                                        addrect = true;
                                    }
                                    else if (InternalExtensions.Contains<double>(majorDivTicks, tick.m_dValue) && !InternalExtensions.Contains<double>(majorDivTicks, tickN.m_dValue))
                                    {
                                        left = x1;
                                        right = MathRoutines.RoundToInt((float)axisX.ValueToCoordNonDPId(xAxisMin, axisX.LogClamp(xAxisMin), axisX.LogClamp(xAxisMax), axisX.m_dMaximum, dXFactor, iGraphWidth, fLeftEdge, fRightEdge));
                                        addrect = true;
                                    }
                                    else if (!InternalExtensions.Contains<double>(majorDivTicks, tick.m_dValue) && InternalExtensions.Contains<double>(majorDivTicks, tickN.m_dValue))
                                    {
                                        left = MathRoutines.RoundToInt((float)axisX.ValueToCoordNonDPId(xAxisMin, axisX.LogClamp(xAxisMin), axisX.LogClamp(xAxisMax), axisX.m_dMinimum, dXFactor, iGraphWidth, fLeftEdge, fRightEdge));
                                        right = x2;
                                        addrect = true;
                                    }
                                    if (addrect)
                                    {
                                        RectangleRD rect = new RectangleRD();

                                        // Each strip spans the full plot height between the
                                        // margins. Min and Abs keep the rectangle valid when a
                                        // reversed axis maps the pair right to left.
                                        rect.Y = m_iMarginTop;
                                        rect.Height = m_iClientSizeH - m_iMarginBottom - m_iMarginTop;
                                        rect.Width = Math.Abs(left - right);
                                        rect.X = Math.Min(left, right);
                                        m_listGridFillRectsX.Add(rect);
                                    }
                                }
                            }
                        }
                    }
                    else if (2 < arrayLen) // default grid
                    {
                        // Find first non-zero value of the axis tick list.
                        int start = 0;
                        int end = majorDivTicks.Length;
                        // A start value of NaN or 0 is replaced by successive ticks until a
                        // non-zero one is found. For ticks 0, 10, 20 it becomes 10. The value is
                        // stored on the axis, so the filled and empty phase stays the same between
                        // draws.
                        while ((ChartTools.IsNaN(axisX.m_dGridFillStartValue) || axisX.m_dGridFillStartValue == 0) &&
                                start < end)
                        {
                            axisX.m_dGridFillStartValue = majorDivTicks[start++];
                        }
                        // then check which grid alternation pattern to use by finding out which one of the two previous ratio
                        // is less on the value closest to 0. Grid alternation is started at tick closer to 0.
                        double delta = (majorDivTicks[1] - majorDivTicks[0]) * 2;
                        int offset = 0;
                        if (delta / 8 < Math.Abs(Math.Abs(majorDivTicks[0] % delta) - Math.Abs(axisX.m_dGridFillStartValue % delta)))
                        {
                            axisX.m_dGridFillStartValue = majorDivTicks[1];
                            offset = 2;
                        }
                        else
                            axisX.m_dGridFillStartValue = majorDivTicks[0];

                        // Create list of RectangleRD draw blocks that are exactly these "tick" intervals and can be drawn
                        RectangleRD rect1;
                        rect1 = default(RectangleRD);
                        rect1.Y = m_iMarginTop;
                        rect1.Height = m_iClientSizeH - m_iMarginBottom - m_iMarginTop;
                        // The loop steps four points, which is two ticks, so every other interval
                        // is filled. width assumes even spacing taken from the first two ticks.
                        // Before the first tick and past the last, strip edges are extrapolated by
                        // that width in the axis direction.
                        int i0 = offset;
                        m_listGridFillRectsX.Clear();
                        float gridLeftEdge = (int)fLeftEdge;
                        float gridRightEdge = (int)fRightEdge;
                        int largeValue = points.Length;
                        rect1.X = points[2].X;
                        float width = Math.Abs(points[0].X - points[2].X);
                        float dir = axisX.m_bReversed ? -1 : 1;
                        // Worked case: ticks at X 100, 150, 200 and 250 (8 points), offset 0, not
                        // reversed. i0 = 0 gives the strip 50–100, i0 = 4 gives 150–200, and i0 =
                        // 8 extrapolates 250–300. At i0 = 12 the loop stops because 12 exceeds 8 +
                        // 2. The loop also stops once a strip moves fully beyond the grid edges.
                        for (; gridLeftEdge <= rect1.X + rect1.Width && (gridRightEdge >= rect1.X && i0 <= largeValue + 2); i0 += 4)
                        {
                            float rectX1 = 0;
                            float rectX2 = 0;
                            // X-axis points
                            rectX2 = i0 < largeValue ? points[i0].X : (rect1.X + (rect1.Width + 2 * width) * dir);
                            rectX1 = i0 < 2 || i0 > largeValue ? rectX2 - width * dir : points[i0 - 2].X;
                            rect1.Width = Math.Abs(rectX2 - rectX1);
                            rect1.X = Math.Min(rectX1, rectX2);
                            m_listGridFillRectsX.Add(rect1);
                        }
                    }
                    if (0 < m_listGridFillRectsX.Count)
                    {
                        // Render system clips virtual areas to the previous view, we need to extend that to the entire axis virtual area.
                        RectangleRD rect = m_rd.GetClipRect();
                        if (axisRange != null)
                            m_rd.SetClipRect(axisRange.DrawRectangle);
                        else
                            m_rd.SetClipRect(new RectangleRD(m_iMarginLeft, m_iMarginTop, iGraphWidth, m_iClientSizeH - m_iMarginTop - m_iMarginBottom));
                        DrawData chartGridDD = m_rd.MakeRectListDrawData(m_listGridFillRectsX.ToArray(), axisX.m_colorGrid, axisX.m_colorGrid, ElvaRo.RenderingDefinitions.Direction.None, 0, axisX.m_colorGrid);
                        m_rd.DrawWithDrawData(chartGridDD);
                        m_rd.SetClipRect(rect);
                        DrawData.Dispose(chartGridDD);
                    }
                }
            }

            if (drawGrid)
            {
                // Draw minor grid ------------------------------------------
                if (axisX.m_minorGrid != null && axisX.m_minorGrid.m_bVisible
                    && !axisX.m_bCustomTicksEnabled)
                {
                    // Minor grid lines are drawn only for automatic ticks. They are first trimmed
                    // to ticks inside the drawing edges.
                    PointFloat[] divTicks = RemoveTicksOutOfAxisRangeByX(minorDivTicks.ToRenderingType(), fLeftEdge, fRightEdge).ToChartType();

                    // Minor div grid

                    if (sweepPageIndex == 0)
                    {
                        // When enabled scale breaks overlap, the page-0 minor grid cache is thrown
                        // away on each call, because each range needs its own lines. Otherwise the
                        // cached lines are reused until the field is cleared.
                        bool hasOverlappingScaleBreaks = axisX.HasOverlappingEnabledScaleBreaks(sweepPageIndex);
                        if (hasOverlappingScaleBreaks)
                        {
                            // scale break ranges overlap so recreate needed cache each time
                            DrawData.DisposeAndNull(ref axisX.m_ddMinorGrid0);
                        }
                        
                        // MakeLineDrawData fills the cache field by ref, so the cache is built
                        // only when the field is null. Changed ticks do not appear until the field
                        // is disposed and set to null.
                        if (axisX.m_ddMinorGrid0 == null)
                            m_rd.MakeLineDrawData(LineDrawDataType.Undefined, ref axisX.m_ddMinorGrid0, MakeGridLinesFromTickCoords(divTicks, true, axisX.m_minorGrid).ToRenderingType(), true, 1.0f, LinePattern.Solid.ToRenderingType(), 1, LineAntialias.None.ToRenderingType(), axisX.m_minorGrid.m_color.ToArgb(), LineJointMitering.Rounded, true);
                    }
                    else if (sweepPageIndex == 1)
                    {
                        if (axisX.m_ddMinorGrid1 == null)
                            m_rd.MakeLineDrawData(LineDrawDataType.Undefined, ref axisX.m_ddMinorGrid1, MakeGridLinesFromTickCoords(divTicks, true, axisX.m_minorGrid).ToRenderingType(), true, 1.0f, LinePattern.Solid.ToRenderingType(), 1, LineAntialias.None.ToRenderingType(), axisX.m_minorGrid.m_color.ToArgb(), LineJointMitering.Rounded, true);
                    }

                    // On page 0 with an axis range, the range rectangle is written as a stencil so
                    // the cached full-width lines show only inside that range.
                    if (sweepPageIndex == 0)
                    {
                        if (axisRange != null)
                        {
                            DrawData ddClip = m_rd.MakeRectangleRotatedDrawData(axisRange.DrawRectangle, 0, ColorRD.White);
                            m_rd.DrawDataAsStencil(ddClip);
                            DrawData.DisposeAndNull(ref ddClip);
                        }

                        m_rd.DrawWithDrawData(axisX.m_ddMinorGrid0);
                    }
                    else
                    {
                        m_rd.DrawWithDrawData(axisX.m_ddMinorGrid1);
                    }

                    if (axisRange != null)
                        m_rd.DisableStencil();
                }

                // Draw Major grid------------------------------------------
                if (axisX.m_majorGrid != null && axisX.m_majorGrid.m_bVisible)
                {
                    // Major grid lines keep ticks up to half a pixel beyond the edges, so a line
                    // that lands exactly on a plot edge after rounding is still drawn.
                    PointFloat[] divTicks = RemoveTicksOutOfAxisRangeByX(points.ToRenderingType(), fLeftEdge - 0.5f, fRightEdge + 0.5f).ToChartType();

                    if (sweepPageIndex == 0 && axisX.m_ddMajorGrid0 == null)
                    {
                        // Custom ticks take per-line colours from calculateGridColors, using the
                        // range width or the client width. The line colour argument is then 0 and
                        // the sample colours apply.
                        if (axisX.m_bCustomTicksEnabled)
                        {
                            int[] sampleColors = null;

                            if (axisRange != null)
                            {
                                sampleColors = axisX.calculateGridColors(divTicks, gridColors, drawTicksAndLabelsMask, m_viewXY, m_iClientSizeH, (int)axisRange.DrawRectangle.Width, axisX.m_majorGrid);
                            }
                            else
                            {
                                sampleColors = axisX.calculateGridColors(divTicks, gridColors, drawTicksAndLabelsMask, m_viewXY, m_iClientSizeH, m_iClientSizeW, axisX.m_majorGrid);
                            }
                            m_rd.MakeLineDrawData(LineDrawDataType.Undefined, ref axisX.m_ddMajorGrid0, MakeGridLinesFromTickCoords(divTicks, true, axisX.m_majorGrid).ToRenderingType(), true, 1.0f, LinePattern.Solid.ToRenderingType(), 1, LineAntialias.None.ToRenderingType(), 0, LineJointMitering.Rounded, true, false, sampleColors);

                        }
                        else
                        {
                            m_rd.MakeLineDrawData(LineDrawDataType.Undefined, ref axisX.m_ddMajorGrid0, MakeGridLinesFromTickCoords(divTicks, true, axisX.m_majorGrid).ToRenderingType(), true, 1.0f, LinePattern.Solid.ToRenderingType(), 1, LineAntialias.None.ToRenderingType(), axisX.m_majorGrid.m_color.ToArgb(), LineJointMitering.Rounded, true);
                        }
                    }
                    else if (sweepPageIndex == 1 && axisX.m_ddMajorGrid1 == null)
                    {
                        m_rd.MakeLineDrawData(LineDrawDataType.Undefined, ref axisX.m_ddMajorGrid1, MakeGridLinesFromTickCoords(divTicks, true, axisX.m_majorGrid).ToRenderingType(), true, 1.0f, LinePattern.Solid.ToRenderingType(), 1, LineAntialias.None.ToRenderingType(), axisX.m_majorGrid.m_color.ToArgb(), LineJointMitering.Rounded, true);
                    }

                    // Each page draws its own cached major grid, wrapped in the same stencil clip
                    // when an axis range is given, and the stencil is turned off again afterward.
                    if (sweepPageIndex == 0)
                    {
                        if (axisRange != null)
                        {
                            DrawData ddClip = m_rd.MakeRectangleRotatedDrawData(axisRange.DrawRectangle, 0, ColorRD.White);
                            m_rd.DrawDataAsStencil(ddClip);
                            DrawData.DisposeAndNull(ref ddClip);
                        }
                        m_rd.DrawWithDrawData(axisX.m_ddMajorGrid0);

                        if (axisRange != null)
                            m_rd.DisableStencil();
                    }
                    else
                    {
                        if (axisRange != null)
                        {
                            DrawData ddClip = m_rd.MakeRectangleRotatedDrawData(axisRange.DrawRectangle, 0, ColorRD.White);
                            m_rd.DrawDataAsStencil(ddClip);
                            DrawData.DisposeAndNull(ref ddClip);
                        }
                        m_rd.DrawWithDrawData(axisX.m_ddMajorGrid1);

                        if (axisRange != null)
                            m_rd.DisableStencil();
                    }
                }
            }

            // Axis itself
            iX = (int)fLeftEdge;

            if (drawTicksAndAxis)
            {
                RectangleRD axisRect;
                axisRect = default(RectangleRD);

                float nibY = 0;

                // The bar's Y and the nib Y follow the axis alignment. For example, with thickness
                // 6 at axisPosY 300, Bottom starts the bar at 300, Center at 297 and Top at 294.
                // The nibs are centred or raised by their own height in the same way.
                if (axisX.m_enumAlignment == AlignmentVertical.Bottom)
                {
                    axisRect.Y = axisPosY;
                    nibY = axisRect.Y;
                }
                else if (axisX.m_enumAlignment == AlignmentVertical.Center)
                {
                    axisRect.Y = (float)axisPosY - (float)axisX.m_dAxisThickness / 2.0f;
                    nibY = (float)axisPosY - (float)axisX.m_scaleNib.m_size.Height / 2.0f;
                }
                else if (axisX.m_enumAlignment == AlignmentVertical.Top)
                {
                    axisRect.Y = (float)axisPosY - (float)axisX.m_dAxisThickness;
                    nibY = (float)axisPosY - (float)axisX.m_scaleNib.m_size.Height;
                }

                // range is the full axis span from the axis minimum to its maximum. The nib checks
                // further down use it to recognise a range shifted by exactly one span.
                double range = axisX.m_dMaximum - axisX.m_dMinimum;

                axisRect.Width = iGraphWidth;
                axisRect.Height = (float)axisX.m_dAxisThickness;
                // With an axis range, the bar starts at the range's left edge and is cut at the
                // right drawing edge. A full-height stencil over the range's columns then limits
                // the ticks and the bar until the stencil is turned off after the major ticks.
                if (axisRange != null)
                {
                    axisRect.X = axisRange.DrawRectangle.Left;
                    if (fRightEdge < axisRect.Right)
                        axisRect.Width = fRightEdge - axisRect.Left;

                    RectangleRD r = axisRange.DrawRectangle;
                    r.Y = 0;
                    r.Height = m_iClientSizeH;
                    DrawData ddClip = m_rd.MakeRectangleRotatedDrawData(r, 0, ColorRD.White);
                    m_rd.DrawDataAsStencil(ddClip);
                    DrawData.DisposeAndNull(ref ddClip);
                }
                else
                {
                    axisRect.X = m_iMarginLeft;
                }
                // The bar rectangle is stored before drawing so mouse hit testing uses the same
                // geometry that was drawn.
                axisX.m_rectAxisLine = axisRect; //store for mouse intelligence
                m_rd.DrawRect(axisRect, axisX.m_axisColor);
                // The highlight is drawn only while the bar is being dragged or hovered, scrolling
                // is allowed on the axis and the caller allows dragging. It fills the bar inset by
                // one pixel on each side. Blink also increments the active effect count.
                if ((axisX.m_enumMouseActionState == AxisXYBase.AxisAction.DraggingAxis
                        || axisX.m_eOverlapState == AxisXYBase.OverlapState.RectLine)
                        && axisX.m_bAllowMouseScrolling && allowMouseDrag)
                {

                    if (axisX.m_mouseHighlight == Highlight.Simple)
                    {
                        m_rd.DrawRect(new RectangleRD(axisRect.X + 1, axisRect.Y + 1, axisRect.Width - 2, axisRect.Height - 2),
                                axisX.m_axisColor.CalculateGradient(ColorRD.White, 50));
                    }
                    else if (axisX.m_mouseHighlight == Highlight.Blink)
                    {
                        m_iActiveEffectCount++;
                        m_rd.DrawRect(new RectangleRD(axisRect.X + 1, axisRect.Y + 1, axisRect.Width - 2, axisRect.Height - 2),
                                axisX.m_axisColor.CalculateGradient(m_colorBlinkGradient, 50));
                    }
                }

                if (minorDivTicks != null && minorDivTicks.Length != 0
                        && axisX.m_minorTickStyle != null && axisX.m_minorTickStyle.m_bVisible
                        && !axisX.m_bCustomTicksEnabled)
                {

                    List<DrawData> d2;

                    if (sweepPageIndex == 0)
                        d2 = axisX.m_ddMinorTicksList0;
                    else
                        d2 = axisX.m_ddMinorTicksList1;

                    // The per-page minor tick cache is indexed by axis index, so the list is
                    // padded with nulls up to that index before it is read.
                    while ((d2.Count - 1) < axisIndex)
                        d2.Add(null);

                    // An axis range forces the minor ticks to be rebuilt on every call, because
                    // each range has different edges. The old draw data is disposed before it is
                    // replaced.
                    if (d2[axisIndex] == null || axisRange != null)
                    {
                        // add tips of border lines
                        PointFloat[] divTicks = RemoveTicksOutOfAxisRangeByX(minorDivTicks.ToRenderingType(), fLeftEdge, fRightEdge).ToChartType();

                        if (d2[axisIndex] != null)
                            DrawData.Dispose(d2[axisIndex]);

                        d2[axisIndex] = m_rd.MakeLineDrawData(divTicks.ToRenderingType(), true, 1f, LinePattern.Solid.ToRenderingType(),
                                1, LineAntialias.None.ToRenderingType(), axisX.m_minorTickStyle.m_color.ToArgb(), LineJointMitering.Rounded, true);
                    }
                    m_rd.DrawWithDrawData(d2[axisIndex]);
                }

                if (points != null && points.Length != 0
                        && axisX.m_majorTickStyle != null && axisX.m_majorTickStyle.m_bVisible)
                {
                    List<DrawData> d1;
                    DrawData ddCustomTicks = null;

                    if (sweepPageIndex == 0)
                        d1 = axisX.m_ddMajorTicksList0;
                    else
                        d1 = axisX.m_ddMajorTicksList1;

                    // The major tick list is padded the same way. Custom ticks are rebuilt each
                    // call with per-tick colours from gridColors and disposed right after drawing.
                    // Automatic ticks use the single colour of the major tick style.
                    while ((d1.Count - 1) < axisIndex)
                        d1.Add(null);

                    if (d1[axisIndex] == null)
                    {
                        PointFloat[] divTicks = RemoveTicksOutOfAxisRangeByX(points.ToRenderingType(), fLeftEdge, fRightEdge).ToChartType();

                        if (axisX.m_bCustomTicksEnabled)
                            m_rd.MakeLineDrawData(LineDrawDataType.Undefined, ref ddCustomTicks, divTicks.ToRenderingType(), true, 1f, LinePattern.Solid.ToRenderingType(),
                                    1, LineAntialias.None.ToRenderingType(), 0, LineJointMitering.Rounded, true, false, gridColors);
                        else
                            d1[axisIndex] = m_rd.MakeLineDrawData(divTicks.ToRenderingType(), true, 1f, LinePattern.Solid.ToRenderingType(),
                                    1, LineAntialias.None.ToRenderingType(), axisX.m_majorTickStyle.m_color.ToArgb(), LineJointMitering.Rounded, true);
                    }

                    if (axisX.m_bCustomTicksEnabled)
                    {
                        m_rd.DrawWithDrawData(ddCustomTicks);
                        InternalExtensions.NullSafeDispose(ddCustomTicks);
                    }
                    else
                    {
                        m_rd.DrawWithDrawData(d1[axisIndex]);
                        DrawData.Dispose(d1);
                    }
                }

                if (axisRange != null)
                    m_rd.DisableStencil();

                // Each end counts as reached when it equals the axis limit or the limit shifted by
                // one full span. For example, with minimum 0 and maximum 10, a visible minimum of
                // 10 also counts, which covers a second sweep page shifted by one span.
                bool atMinimum = xAxisMin == axisX.m_dMinimum || xAxisMin == axisX.m_dMinimum + range;
                bool atMaximum = xAxisMax == axisX.m_dMaximum || xAxisMax == axisX.m_dMaximum + range;

                // Scale nibs are drawn only where the visible range touches an axis limit and
                // mouse scaling is allowed. Each nib is anchored at the matching end of the bar.
                if (allowMouseScale && (atMinimum || atMaximum))
                {
                    RectangleRD rectNibLeft = new RectangleRD(axisRect.X, nibY, (float)axisX.m_scaleNib.m_size.Width, (float)axisX.m_scaleNib.m_size.Height);
                    RectangleRD rectNibRight = new RectangleRD(axisRect.X + axisRect.Width - (float)axisX.m_scaleNib.m_size.Width, nibY, (float)axisX.m_scaleNib.m_size.Width, (float)axisX.m_scaleNib.m_size.Height);

                    // A reversed axis places the maximum on the left, so the left nib rectangle
                    // becomes the max nib and the right one the min nib. These stored rectangles
                    // are what mouse hit tests use.
                    if (axisX.m_bReversed)
                    {
                        if (atMaximum)
                            axisX.m_rectScaleNibMax = rectNibLeft;
                        if (atMinimum)
                            axisX.m_rectScaleNibMin = rectNibRight;
                    }
                    else
                    {
                        if (atMaximum)
                            axisX.m_rectScaleNibMax = rectNibRight;
                        if (atMinimum)
                            axisX.m_rectScaleNibMin = rectNibLeft;
                    }

                    // The inner fill defaults to the nib colour darkened halfway toward black.
                    // Dragging or hovering lightens it toward white, or for Blink moves it toward
                    // the blink colour.
                    ColorRD nibInnerColor = axisX.m_scaleNib.m_color.CalculateGradient(ColorRD.Black, 50);

                    if (atMaximum)
                    {
                        m_rd.DrawRect(axisX.m_rectScaleNibMax, axisX.m_scaleNib.m_color);
                        if (axisX.m_enumMouseActionState == AxisXYBase.AxisAction.DraggingMaxNib
                                || axisX.m_eOverlapState == AxisXYBase.OverlapState.NibMax)
                        {
                            if (axisX.m_mouseHighlight == Highlight.Simple)
                            {
                                nibInnerColor = axisX.m_scaleNib.m_color.CalculateGradient(ColorRD.White, 50);
                            }
                            else if (axisX.m_mouseHighlight == Highlight.Blink)
                            {
                                m_iActiveEffectCount++;
                                nibInnerColor = axisX.m_scaleNib.m_color.CalculateGradient(m_colorBlinkGradient, 50);
                            }
                        }
                        m_rd.DrawRect(new RectangleRD(axisX.m_rectScaleNibMax.X + 1, axisX.m_rectScaleNibMax.Y + 1, axisX.m_rectScaleNibMax.Width - 2, axisX.m_rectScaleNibMax.Height - 2), nibInnerColor);
                    }

                    if (atMinimum)
                    {
                        m_rd.DrawRect(axisX.m_rectScaleNibMin, axisX.m_scaleNib.m_color);
                        if (axisX.m_enumMouseActionState == AxisXYBase.AxisAction.DraggingMinNib
                                || axisX.m_eOverlapState == AxisXYBase.OverlapState.NibMin)
                        {
                            if (axisX.m_mouseHighlight == Highlight.Simple)
                            {
                                nibInnerColor = axisX.m_scaleNib.m_color.CalculateGradient(ColorRD.White, 50);
                            }
                            else if (axisX.m_mouseHighlight == Highlight.Blink)
                            {
                                m_iActiveEffectCount++;
                                nibInnerColor = axisX.m_scaleNib.m_color.CalculateGradient(m_colorBlinkGradient, 50);
                            }
                        }
                        m_rd.DrawRect(new RectangleRD(axisX.m_rectScaleNibMin.X + 1, axisX.m_rectScaleNibMin.Y + 1, axisX.m_rectScaleNibMin.Width - 2, axisX.m_rectScaleNibMin.Height - 2), nibInnerColor);
                    }
                }

                // The scale-break gap is drawn only for a range tied to a scale break, when
                // enabled breaks overlap, and when that break's style is not Empty.
                if (axisX.HasOverlappingEnabledScaleBreaks(sweepPageIndex) && axisRange != null && 0 <= axisRange.ScaleBreakIndex)
                {
                    ScaleBreak scaleBreak = axisX.m_listScaleBreaks[axisRange.ScaleBreakIndex];
                    if (scaleBreak.m_style != ScaleBreakStyle.Empty)
                        DrawXAxisGap(axisX, axisRange, scaleBreak);
                }
            }

            if (drawTitleAndUnits)
            {
                float titlePosY = axisPosY;
                bool titleAutoPlacement = false;
                if (axisLayout != null)
                    titleAutoPlacement = axisLayout.m_bXAxisTitleAutoplacement;

                // Only the part of a tick that sticks out past the axis counts toward the title
                // offset: Far counts its full length, Center half of it, and Near none of it.
                int tickLength = 0;
                int majorTickLength = 0;
                int minorTickLength = 0;

                if (axisX.m_majorTickStyle != null && axisX.m_majorTickStyle.m_bVisible)
                {
                    if (axisX.m_majorTickStyle.Alignment == Alignment.Far)
                        majorTickLength = axisX.m_majorTickStyle.m_iLineLength;
                    else if (axisX.m_majorTickStyle.Alignment == Alignment.Center)
                        majorTickLength = axisX.m_majorTickStyle.m_iLineLength / 2;
                    else
                        majorTickLength = 0;
                }

                if (axisX.m_minorTickStyle != null && axisX.m_minorTickStyle.m_bVisible)
                {
                    if (axisX.m_minorTickStyle.Alignment == Alignment.Far)
                        minorTickLength = axisX.m_minorTickStyle.m_iLineLength;
                    else if (axisX.m_minorTickStyle.Alignment == Alignment.Center)
                        minorTickLength = axisX.m_minorTickStyle.m_iLineLength / 2;
                    else
                        minorTickLength = 0;
                }

                tickLength = Math.Max(majorTickLength, minorTickLength);

                if (axisX.m_title != null && axisX.m_title.m_bVisible)
                {
                    axisX.m_title.m_rectDraw = RectangleRD.Empty;

                    int DistanceFromAxis = axisX.m_title.m_iDistanceFromAxis;

                    // Auto placement pushes the title past the bar, ticks, gap and labels. For
                    // example, thickness 2, tick 8, gap 4, title height 14 and labels 12 give 8 +
                    // 4 + 14 + 12 = 38. Top alignment moves the title down by that amount less the
                    // title size increment. Bottom moves it up by the full amount.
                    if (titleAutoPlacement)
                    {

                        // Calc fix of axis-title-to-axis distance values labels are visible
                        int titleDiffOffset = (int)(Math.Max(axisX.m_dAxisThickness, tickLength) + axisX.m_dLabelTickGap + axisX.m_fTitleHeight);
                        if (axisX.m_bLabelsVisible)
                            titleDiffOffset += (int)axisX.m_fValueLabelMaxSize;
                        // adjust title distance
                        // Y-axis 0 is at the top.
                        if (axisX.m_title.m_enumVertAlign == XAxisTitleAlignmentVertical.Top)
                            titlePosY += titleDiffOffset - axisX.m_title.m_fAxisTitleSizeInc;


                        else if (axisX.m_title.m_enumVertAlign == XAxisTitleAlignmentVertical.Bottom)
                            titlePosY -= titleDiffOffset;

                        // The user distance is set to 0 only while DrawXAxisTitle runs, so the
                        // computed offset is not added twice. It is restored right after the call.
                        axisX.m_title.m_iDistanceFromAxis = 0;
                    }

                    // The title text is measured once and kept until the measured rectangle is
                    // reset to Empty.
                    if (axisX.m_title.m_rectTextMeasured == RectangleRD.Empty)
                        axisX.m_title.m_rectTextMeasured = m_measureString(axisX.m_title.m_strTitleText, axisX.m_title.m_font);

                    BatchTextDrawItem itTitle = DrawXAxisTitle(axisX, axisX.m_title, titlePosY, ref listBatchTitlesAndUnits, false);
                    listMousedTitles.Add(itTitle);
                    axisX.m_title.m_iDistanceFromAxis = DistanceFromAxis;

                    // The moused-title highlight colour replaces the queued item's colour. This
                    // works because the item was added to the batch by reference.
                    if (m_viewXY.m_mousedObject.Item == axisX.m_title && axisX.m_title.m_mouseHighlight != Highlight.None)
                    {
                        itTitle.m_color = MouseTitleHighlightColor(axisX.m_title);
                    }

                    // use drawarea width instead of chart area width
                    PointFloat p = CalcCenterPointOfBatchTextDrawItem(itTitle, m_measureString).ToChartType();
                    RectangleRD r = new RectangleRD(p.X - axisX.m_title.m_rectTextMeasured.Width / 2f, p.Y - axisX.m_title.m_rectTextMeasured.Height / 2f, axisX.m_title.m_rectTextMeasured.Width, axisX.m_title.m_rectTextMeasured.Height);
                    // mouse highlight rect
                    axisX.m_title.m_rectDraw = new RectangleRD((int)r.Left, (int)r.Top, (int)r.Width, (int)r.Height);

                    axisX.m_title.UpdateDrawRectWPF();


                    // The fill and border are drawn now, rotated by the title angle about the
                    // rectangle's centre (0.5, 0.5). The title text itself is only queued.
                    DrawRectFillRotatedBordered(r, (new PointFloat(0.5f, 0.5f)).ToRenderingType(), axisX.m_title.m_fill, false, RectangleRD.Empty, axisX.m_title.m_dAngle, axisX.m_title.m_border.m_style, (float)axisX.m_title.m_border.m_dWidth, axisX.m_title.m_border.m_color1, axisX.m_title.m_border.m_color2, false);
                }

                if (axisX.m_units != null && axisX.m_units.m_bVisible)
                {
                    axisX.m_units.m_rectDraw = RectangleRD.Empty;
                    // The units start again from axisPosY, so any shift applied to the title does
                    // not carry over to them.
                    titlePosY = axisPosY;

                    int DistanceFromAxis = axisX.m_units.m_iDistanceFromAxis;

                    if (titleAutoPlacement)
                    {
                        // Calc fix of axis-title-to-axis distance values labels are visible
                        int titleDiffOffset = (int)(Math.Max((int)axisX.m_dAxisThickness, tickLength) + axisX.m_dLabelTickGap + axisX.m_fUnitsHeight);
                        if (axisX.m_bLabelsVisible)
                            titleDiffOffset += (int)axisX.m_fValueLabelMaxSize;
                        // adjust title distance
                        // Y-axis 0 is at the top.
                        if (axisX.m_units.m_enumVertAlign == XAxisTitleAlignmentVertical.Top)
                            titlePosY += titleDiffOffset;
                        else if (axisX.m_units.m_enumVertAlign == XAxisTitleAlignmentVertical.Bottom)
                            titlePosY -= titleDiffOffset;

                        axisX.m_units.m_iDistanceFromAxis = 0;
                    }

                    if (axisX.m_units.m_rectTextMeasured == RectangleRD.Empty)
                        axisX.m_units.m_rectTextMeasured = m_measureString(axisX.m_units.m_strTitleText, axisX.m_units.m_font);

                    BatchTextDrawItem itUnits = DrawXAxisTitle(axisX, axisX.m_units, titlePosY, ref listBatchTitlesAndUnits, true);
                    listMousedTitles.Add(itUnits);
                    axisX.m_units.m_iDistanceFromAxis = DistanceFromAxis;

                    // The units item gets the same moused-highlight colour override and the same
                    // background and hit rectangle handling as the title.
                    if (m_viewXY.m_mousedObject.Item == axisX.m_units && axisX.m_units.m_mouseHighlight != Highlight.None)
                    {
                        itUnits.m_color = MouseTitleHighlightColor(axisX.m_units);
                    }

                    // use drawarea width instead of chart area width
                    PointFloat p = CalcCenterPointOfBatchTextDrawItem(itUnits, m_measureString).ToChartType();
                    RectangleRD r = new RectangleRD(p.X - axisX.m_units.m_rectTextMeasured.Width / 2f, p.Y - axisX.m_units.m_rectTextMeasured.Height / 2f, axisX.m_units.m_rectTextMeasured.Width, axisX.m_units.m_rectTextMeasured.Height);
                    // mouse highlight rect
                    axisX.m_units.m_rectDraw = new RectangleRD((int)r.Left, (int)r.Top, (int)r.Width, (int)r.Height);

                    axisX.m_units.UpdateDrawRectWPF();

                    DrawRectFillRotatedBordered(r, (new PointFloat(0.5f, 0.5f)).ToRenderingType(), axisX.m_units.m_fill, false, RectangleRD.Empty, axisX.m_units.m_dAngle, axisX.m_units.m_border.m_style, (float)axisX.m_units.m_border.m_dWidth, axisX.m_units.m_border.m_color1, axisX.m_units.m_border.m_color2, false);
                }
            }
        }

    }
}

/*
 * Draws one X axis of the XY view for one layout segment. Tick values come from custom ticks or
 * the cached visible range and become pixel point pairs. Those pairs then drive, in order, label
 * placement with overlap skipping, end-point labels, minor ticks, grid strips, grid lines and tick
 * marks. Labels and titles are not rendered here; they are appended to the caller's batch lists.
 * Line geometry is cached on the axis per print mode, and tick geometry also per layout index,
 * mostly rebuilt only when missing. A non-null clip_params narrows the horizontal extent and masks
 * grid and axis drawing with a stencil.
 */
using System;
using System.Collections.Generic;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.Common.InternalExtensions;
using TextFont = ElvaRo.RenderingDefinitions.SharedFont; // AxisBase.m_labelsFont's type
using ScaleBreakStyle = ElvaRo.WPF.ChartingMVVM.AxisRangeGapStyle;
using DrawData = ElvaRo.RenderingEngine.DrawData;

namespace ElvaRo.WPF.ChartingMVVM
{
	public sealed partial class LightningChart
	{
		#region PRIVATE METHODS

		/// <summary>
		/// iPrintMode 0 selects page 0 settings and the page 0 caches, and any other value selects
		/// page 1. iLayoutIndex indexes the per-axis tick caches and is compared with the layout's
		/// grid axis index. dMin and dMax bound which tick values get labels. bDrawLabel also gates
		/// the axis bar, tick marks, nibs and break markers. The three ref lists are only appended
		/// to here, never cleared.
		/// </summary>
		private void DrawXAxis(
			AxisX xAxis, int iPrintMode, int iLayoutCount, float fAxisYPosition,
			float fAxisThicknessInPixels, int iLayoutIndex,
			double dMin, double dMax, bool bAllowHighlight,
			bool bDrawScaleNibs, bool bDrawLabel, bool bDrawGrids, bool bDrawTitles,
			ref List<BatchTextDrawItem> oLabelList,
			ref List<BatchTextDrawItem> oOtherLabelList,
			ref List<BatchTextDrawItem> oTitleList,
			tasqq clip_params = null
			)
        {
            // An invisible axis returns before any state is touched, so m_rectAxisActiveArea,
            // m_rectAxisLine and the nib rectangles keep whatever an earlier pass stored.
            if (xAxis.m_bVisible == false)
                return;

            m_rd.SetRenderState(RenderState.CullMode, Cull.CounterClockwise);

            // The layout can be null. In that case auto placement stays Off and, further down,
            // grid strips are skipped and title auto placement stays false.
            Views.ViewXY.AxisLayout axisLayout = m_viewXY.m_axisLayout;
            XAxisAutoPlacement xAxisAutoPlacement = XAxisAutoPlacement.Off;
            if (axisLayout != null)
                xAxisAutoPlacement = axisLayout.m_XAxisAutoPlacement;

            // Pixel row of the axis line, cut to whole pixels. With auto placement off it is a
            // percentage of the segment height below fAxisYPosition: top 100, height 400 and 25 % give
            // 200. With auto placement on, the axis sits at fAxisYPosition.
            float axisPosY = (int)(xAxisAutoPlacement == XAxisAutoPlacement.Off ? (float)fAxisYPosition + (float)((xAxis.m_dPositionInPercents / 100) * fAxisThicknessInPixels) : fAxisYPosition);

            // Both tick lengths stay 0 when their style is missing or hidden. Tick point pairs are
            // still built below, but with zero height.
            int nMajorDivLen = 0;
            int nMinorDivLen = 0;
            // The label gap is truncated to whole pixels here. Other uses below read
            // m_dLabelTickGap directly as a double.
            int labelTickGap = (int)xAxis.m_dLabelTickGap;

            // These arrays are filled only on the custom-tick path by mudea. Without custom ticks,
            // majorDivTicks is taken from the page's visible range list further down, and
            // reducedMask, gridColors and drawTicksAndLabelsMask stay null.
            double[] majorDivTicks = null;
            bool[] drawTicksAndLabelsMask = null;
            double[] reducedMask = null;
            int[] gridColors = null;
            double divisionLengthsGlobal = 0;

            if (xAxis.m_bCustomTicksEnabled)
            {
                // The sorted custom tick list is refreshed before mudea runs and before the grid
                // strip loop below reads m_listSortedCustomAxisTicks.
                if (xAxis.m_bCustomTicksSortPending)
                {
                    xAxis.UpdateSortedCustomAxisTickList();
                }
            }

            // Besides the tick values, mudea fills the mask and colour arrays and
            // divisionLengthsGlobal by ref. divisionLengthsGlobal becomes the major tick length on
            // this path.
            if (xAxis.m_bCustomTicksEnabled)
                majorDivTicks = xAxis.mudea(dMin, dMax, ref drawTicksAndLabelsMask, ref reducedMask, ref gridColors, bDrawGrids, bDrawLabel, ref divisionLengthsGlobal);

            if (xAxis.m_majorTickStyle != null)
            {
                // With custom ticks the major length is divisionLengthsGlobal truncated to int, so
                // a value of 7.9 gives 7. Otherwise the style's own line length is used.
                if (xAxis.m_bCustomTicksEnabled)
                {
                    nMajorDivLen = (int)divisionLengthsGlobal;
                }
                else
                {
                    nMajorDivLen = xAxis.m_majorTickStyle.m_iLineLength;
                }

                // A hidden major style forces length 0 whichever source supplied it.
                if (!xAxis.m_majorTickStyle.m_bVisible)
                    nMajorDivLen = 0;
            }

            if ((xAxis.m_minorTickStyle != null) && (xAxis.m_minorTickStyle.m_bVisible))
                nMinorDivLen = xAxis.m_minorTickStyle.m_iLineLength;

            // Shifts the bar relative to axisPosY. Top moves it up by the full thickness, Center
            // by half with int truncation (thickness 5 gives -2), and Bottom leaves it at 0.
            int axisYPosDiff = 0;

            if (xAxis.m_enumAlignment == AlignmentVertical.Top)
                axisYPosDiff = (int)(-xAxis.m_dAxisThickness);
            else if (xAxis.m_enumAlignment == AlignmentVertical.Center)
                axisYPosDiff = (int)(-xAxis.m_dAxisThickness / 2);

            // The active area always spans the full width between the left and right margins. It
            // ignores clip_params.
            xAxis.m_rectAxisActiveArea.X = m_iMarginLeft;
            xAxis.m_rectAxisActiveArea.Width = m_iClientSizeW - m_iMarginLeft - m_iMarginRight;

            // Height covers the bar, the gap on both sides and the tallest label. For example,
            // thickness 3, gap 4 and label size 12 give 3 + 8 + 12 = 23. With labels hidden the
            // same axis gives 3 + 4 = 7.
            if (xAxis.m_bLabelsVisible)
                xAxis.m_rectAxisActiveArea.Height = (int)(xAxis.m_dAxisThickness + 2 * xAxis.m_dLabelTickGap + xAxis.m_fValueLabelMaxSize);
            else
                xAxis.m_rectAxisActiveArea.Height = (int)(xAxis.m_dAxisThickness + xAxis.m_dLabelTickGap);

            // The area is then raised to at least the longest visible tick, so a 30 px major tick
            // makes it 30 tall even in the hidden-label case above.
            xAxis.m_rectAxisActiveArea.Height = Math.Max(xAxis.m_rectAxisActiveArea.Height, nMajorDivLen);
            xAxis.m_rectAxisActiveArea.Height = Math.Max(xAxis.m_rectAxisActiveArea.Height, nMinorDivLen);

            // The default start is the top of the bar, so with Far or any other alignment the
            // major ticks hang downward from there.
            float majorLineStartY = axisPosY + axisYPosDiff;

            if (xAxis.m_majorTickStyle != null)
            {
                if (xAxis.m_majorTickStyle.m_enumAlignment == Alignment.Center)
                {
                    // Center alignment puts the tick midpoint at the bar's middle. With axisPosY
                    // 200, length 10, shift 0 and thickness 4, the result is 200 - 5 + 0 + 2 =
                    // 197, and the tick ends at 207.
                    majorLineStartY = (axisPosY - nMajorDivLen / 2) + axisYPosDiff + (int)(xAxis.m_dAxisThickness / 2);
                    xAxis.m_rectAxisActiveArea.Y = (int)majorLineStartY;
                }
                else if (xAxis.m_majorTickStyle.m_enumAlignment == Alignment.Near)
                {
                    // Near alignment makes the tick end at the bar's bottom edge, so it rises
                    // above the bar. The same numbers give 200 - 10 + 4 = 194, ending at 204. The
                    // active area is moved to end at axisPosY.
                    majorLineStartY = (axisPosY - nMajorDivLen) + axisYPosDiff + (int)xAxis.m_dAxisThickness;
                    xAxis.m_rectAxisActiveArea.Y = (int)(axisPosY) - xAxis.m_rectAxisActiveArea.Height;
                }
                else
                {
                    xAxis.m_rectAxisActiveArea.Y = (int)majorLineStartY;
                }
            }
            else
            {
                // With no major style nMajorDivLen is 0, so both assignments give axisPosY +
                // axisYPosDiff and their order does not change the result.
                xAxis.m_rectAxisActiveArea.Y = (int)majorLineStartY;
                majorLineStartY = (axisPosY - nMajorDivLen) + axisYPosDiff;
            }

            // Every major tick spans majorLineStartY to majorLineEndY, apart from custom ticks
            // shortened by reducedMask in the loop.
            float majorLineEndY = majorLineStartY + nMajorDivLen;

            // Near puts the label baseline labelTickGap above the tick start, for example 194 - 4
            // = 190. Far puts it the same gap below the tick end. Any other value leaves it at
            // axisPosY.
            float labelBaseY = axisPosY;

            if (xAxis.m_enumLabelsPos == Alignment.Near)
                labelBaseY = majorLineStartY - labelTickGap;
            if (xAxis.m_enumLabelsPos == Alignment.Far)
                labelBaseY = majorLineEndY + labelTickGap;

            // Minor ticks follow the same rules as major ticks. Far alignment or a missing style
            // leaves them starting at the top of the bar.
            float minorLineStartY = axisPosY + axisYPosDiff;

            if (xAxis.m_minorTickStyle != null)
            {
                if (xAxis.m_minorTickStyle.m_enumAlignment == Alignment.Center)
                    minorLineStartY = (axisPosY - nMinorDivLen / 2) + axisYPosDiff + (int)(xAxis.m_dAxisThickness / 2);
                else if (xAxis.m_minorTickStyle.m_enumAlignment == Alignment.Near)
                    minorLineStartY = (axisPosY - nMinorDivLen) + axisYPosDiff + (int)xAxis.m_dAxisThickness;
            }

            float minorLineEndY = minorLineStartY + nMinorDivLen;

            // iCount walks points two entries per major tick, the start then the end, so it always
            // equals 2 * n1 inside the loop.
            int iCount = 0;

            string strTickTextFormat;
            AxisPageSettings pageSettings;

            // The page 1 lookup is skipped when its range list is empty. That leaves majorDivTicks
            // null and nDivCount 0, so no major ticks, labels or default strips are produced.
            if (iPrintMode == 0)
            {
                pageSettings = xAxis.m_drawingSettings.PageSettings0;
                if (!xAxis.m_bCustomTicksEnabled)
                    majorDivTicks = xAxis.m_drawingSettings.ListVisibleRangePage0[xAxis.mudcr].mtwyq;
            }
            else
            {
                pageSettings = xAxis.m_drawingSettings.PageSettings1;
                if (!xAxis.m_bCustomTicksEnabled && xAxis.m_drawingSettings.ListVisibleRangePage1.Count > 0)
                    majorDivTicks = xAxis.m_drawingSettings.ListVisibleRangePage1[xAxis.mudcs].mtwyq;
            }

            // Both formats come from the selected page and are passed to GetXAxisLabelInterval and
            // to label formatting.
            strTickTextFormat = pageSettings.TickTextFormat;
            var strTimeFormat = pageSettings.TimeFormat;

            // The stored label width seeds overlapedLabel below, which decides where the first
            // label may start.
            xAxis.m_iLabelsDimensionsOnAxis = xAxis.CalculateLabelWidthAtAxisMax(true);

            bool bAxisLogarithmic = (xAxis.m_scaleType == ScaleType.Logarithmic);

            // By default the horizontal extent is the plot area between margins. iGraphWidth,
            // fLeftEdge and fRightEdge are the values every value-to-pixel call in this method
            // uses.
            var iGraphWidth = m_iClientSizeW - m_iMarginLeft - m_iMarginRight;
            var fLeftEdge = (float)m_iMarginLeft;
            var fRightEdge = (float)(m_iClientSizeW - m_iMarginRight);

            // With a clip rectangle the left edge is its left side truncated. The right edge is
            // the smaller of the plot's right edge and the clip's right side plus 0.5, truncated.
            // For example, a plot right of 900 and a clip right of 600.2 give 600.7, then 600.
            if (clip_params != null)
            {
                fLeftEdge = (int)clip_params.DrawRectangle.Left;
                fRightEdge = (int)(fRightEdge < clip_params.DrawRectangle.Right ? fRightEdge : clip_params.DrawRectangle.Right + 0.5f);

                iGraphWidth = (int)(fRightEdge - fLeftEdge);
            }

            // With no tick values the points array is empty. The label loop, minor ticks and
            // default grid strips then do nothing.
            int nDivCount = 0;

            if (majorDivTicks != null)
                nDivCount = majorDivTicks.Length;

            PointFloat[] points = new PointFloat[nDivCount * 2];

            PointFloat labelLocation = new PointFloat();
            TextFont font = xAxis.m_labelsFont;
            ColorRD colorLabels = xAxis.m_labelsFontColor;
            // rectUnknownDim is passed by ref into each BatchTextDrawItem and into the end-point
            // label steps.
            RectangleRD rectUnknownDim = RectangleRD.Empty;

            // The two sample lengths are filled by GetXAxisLabelInterval. Labels are sized by
            // scaling that sample rather than by measuring each string. iLabelIndex counts ticks
            // inside [dMin, dMax] that reach formatting, and iLabelMaxLength the longest label
            // string in characters.
            int iLenOfLastLabelInChars = 0;
            int iLenOfLastLabelInPixels = 0;
            int iLabelIndex = 0;
            int iLabelMaxLength = -1;

            if (strTickTextFormat != pageSettings.TickTextFormat)
                strTickTextFormat = pageSettings.TickTextFormat;
            if (strTimeFormat != pageSettings.TimeFormat)
                strTimeFormat = pageSettings.TimeFormat;

            // On the automatic path only ticks whose index is a multiple of iLabelDrawFactor are
            // label candidates. With a factor of 3, ticks 0, 3 and 6 are tried.
            int iLabelDrawFactor = GetXAxisLabelInterval(xAxis, dMin, dMax, strTickTextFormat, strTimeFormat, majorDivTicks, nDivCount, font, amxcp, ref iLenOfLastLabelInChars, ref iLenOfLastLabelInPixels);
            // overlapedLabel holds the pixel edge of the last accepted label: its right edge on a
            // normal axis, its left edge when reversed. It starts half a label width before 0, or
            // half a label width past the right side when reversed, so the first label nearly
            // always passes.
            int overlapedLabel = -xAxis.m_iLabelsDimensionsOnAxis / 2;
            if (xAxis.m_bReversed)
            {
                if (clip_params != null)
                    overlapedLabel = (int)(clip_params.DrawRectangle.Right + xAxis.m_iLabelsDimensionsOnAxis / 2);
                else
                    overlapedLabel = m_iClientSizeW + xAxis.m_iLabelsDimensionsOnAxis / 2;
            }
            // Boolean indicating if label limit is used for this axis
            bool noLimit = (xAxis.m_bCustomTicksEnabled && !xAxis.m_bDivisionReduction);

            // Minimum pixel space required between neighbouring labels in the overlap tests below.
            int iGap = 4;
            double dXFactor = pageSettings.XFactor;

            float fX;
            int iX;
            string strValue;
            int iTextW;

            for (int n1 = 0; n1 < nDivCount; n1++)
            {
                double dVal = majorDivTicks[n1];

                // muddv yields the float pixel X for dVal using the visible range and the edges
                // above. It is rounded so tick lines and labels land on whole pixels.
                fX = (float)xAxis.muddv(dMin, xAxis.LogClamp(dMin), xAxis.LogClamp(dMax), dVal, dXFactor, iGraphWidth, fLeftEdge, fRightEdge);
                iX = MathRoutines.RoundToInt(fX);

                // Tick pairs are built for every value, including those outside [dMin, dMax]. Only
                // labels are limited to the visible range.
                points[iCount].X = iX;
                points[iCount].Y = majorLineStartY;

                points[iCount + 1].X = iX;

                // The end becomes majorLineStartY + reducedMask[n1], so the tick is shortened. For
                // example, start 194, length 10 and reduced value 6 give an end at 200 instead of
                // 204.
                if (xAxis.m_bCustomTicksEnabled && reducedMask.Length > 0)
                    points[iCount + 1].Y = majorLineEndY - (nMajorDivLen - (float)reducedMask[n1]);
                else
                    points[iCount + 1].Y = majorLineEndY;

                if (bDrawLabel && xAxis.m_bLabelsVisible && dMin <= dVal && dVal <= dMax)
                {
                    iLabelIndex = iLabelIndex + 1;

                    // DoFormatLabelValue gets the first try. Only a null or empty result falls
                    // back to the axis value format with the page's time and tick formats.
                    strValue = xAxis.DoFormatLabelValue(dVal);

                    if (String.IsNullOrEmpty(strValue))
                        strValue = xAxis.FormatAxisValue(dVal, strTimeFormat, strTickTextFormat, true);

                    if (!String.IsNullOrEmpty(strValue))
                    {
                        // Estimated width is the character count times the sample's pixels per
                        // character. A 5-char label with a 40 px, 8-char sample gives 25 px. An
                        // empty sample gives 0, and the label is then skipped entirely.
                        if (iLenOfLastLabelInChars > 0)
                            iTextW = (int)(((float)strValue.Length) * (float)iLenOfLastLabelInPixels / (float)iLenOfLastLabelInChars);
                        else
                            iTextW = 0;

                        if (iTextW > 0)
                        {
                            iLabelMaxLength = Math.Max(iLabelMaxLength, strValue.Length);

                            // Half the estimated width is compared with the gap and the previous
                            // label edge to decide whether this label fits.
                            int iXDimMiddle = iTextW / 2;

                            bool doDraw = false;

                            // On custom ticks the first tick, or every tick when noLimit, is
                            // always accepted. Otherwise the left side minus the gap must clear
                            // the previous right edge with one pixel of slack. Previous edge 130,
                            // iX 150, half 12 and gap 4 give 134 > 129, so the label is drawn and
                            // the edge moves to 162.
                            if (xAxis.m_bCustomTicksEnabled)
                            {
                                if (noLimit || n1 == 0)
                                {
                                    doDraw = true;
                                }
                                else
                                {
                                    if (xAxis.m_bReversed)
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
                                // Only an accepted label advances the edge, so a skipped label
                                // never blocks the next one.
                                if (doDraw)
                                {
                                    if (xAxis.m_bReversed)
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
                                // On the automatic path a tick must first be a multiple of the
                                // draw factor, and then pass the same overlap test as custom ticks
                                // but without the one-pixel slack.
                                if (noLimit || (n1) % iLabelDrawFactor == 0 || (n1 == nDivCount - 1 && iLabelDrawFactor == 1))
                                {
                                    if (noLimit)
                                    {
                                        doDraw = true;
                                        if (xAxis.m_bReversed)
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
                                        if (xAxis.m_bReversed)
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
                                    // The edge has already advanced even if this check rejects the
                                    // label. A label just outside the edges therefore still pushes
                                    // the next one along. The label is centred horizontally on the
                                    // tick, and its vertical alignment comes from m_enumLabelsPos.
                                    labelLocation.X = iX;
                                    labelLocation.Y = MathRoutines.RoundToInt(labelBaseY);
                                    if (xAxis.m_bLabelsVisible)
                                    {
                                        oLabelList.Add(new BatchTextDrawItem(xAxis.m_majorTickStyle,
                                            xAxis.m_title, strValue, labelLocation.RDConv(), font, colorLabels, ElvaRo.RenderingDefinitions.Alignment.Center,
                                            ((ElvaRo.RenderingDefinitions.Alignment)xAxis.m_enumLabelsPos), xAxis.m_dLabelsAngle, ref rectUnknownDim));
                                    }
                                }
                            }

                        }
                    }
                }

                // Advances for every tick, labelled or not, keeping point pairs aligned with n1.
                iCount += 2;
            }

            // A threshold of -1 always allows end-point labels. Otherwise fewer in-range labels
            // than the threshold are required: threshold 3 with 2 labels allows them, and 3 labels
            // does not.
            bool draw_end_point_tick = xAxis.m_iEndPointMajorTickThreshold > -1 ? iLabelIndex < xAxis.m_iEndPointMajorTickThreshold : true;

            // The end-point label step is this pass's local function; its body stands compiled in LightningChart.fn.cs (fn.AddEndPointLabel,
            // state in LightningChart.fn.cs: this method's locals, labelBaseY as fLabelBaseY). It runs on them and hands back what it wrote.
            void ApplyMinMaxTickValues(double endPointValue, BatchTextDrawItem nearestVisibleMajorTick, int iNearestVisibleMajorTickIndex,
                Func<double, double, double, double, bool> doValuesOverlap, ref List<BatchTextDrawItem> listBatchAxisLabels)
            {
                // The end-point step works on a copy of this method's current locals, including
                // labelBaseY, the label sample lengths and the edges.
                fn state = new fn
                {
                    axisX = xAxis, xAxisMin = dMin, xAxisMax = dMax, dXFactor = dXFactor, iGraphWidth = iGraphWidth,
                    fLeftEdge = fLeftEdge, fRightEdge = fRightEdge, drawTicksAndAxis = bDrawLabel, strTimeFormat = strTimeFormat,
                    iLenOfLastLabelInChars = iLenOfLastLabelInChars, iLenOfLastLabelInPixels = iLenOfLastLabelInPixels, fLabelBaseY = labelBaseY,
                    labelLocation = labelLocation.RDConv(), font = font, colorLabels = colorLabels, rectUnknownDim = rectUnknownDim
                };
                state.AddEndPointLabel(endPointValue, nearestVisibleMajorTick, iNearestVisibleMajorTickIndex, doValuesOverlap, ref listBatchAxisLabels);
                // The values written back overwrite the loop's last fX, iX, strValue, iTextW and
                // labelLocation. labelLocation keeps the X set by the step until its Y is reset
                // below.
                fX = state.fX;
                iX = state.iX;
                strValue = state.strValue;
                iTextW = state.iTextW;
                labelLocation = state.labelLocation.ToChartType();
                rectUnknownDim = state.rectUnknownDim;
            }

            if (bDrawLabel && xAxis.m_bLabelsVisible && xAxis.m_bEndPointLabelsVisible && draw_end_point_tick)
            {
                
                // The minimum side runs when no label was placed, or when the visible minimum lies
                // before the first tick. Its nearest item is the first list entry, or null with
                // index -1 on an empty list, and its predicate is v > v0.
                if (iLabelIndex == 0 || dMin < majorDivTicks[0])
                {
                    int index0 = oLabelList.Count > 0 ? 0 : -1;
                    BatchTextDrawItem item0 = index0 >= 0 ? oLabelList[index0] : null;
                    ApplyMinMaxTickValues(dMin, item0, index0, (v, v0, v1, v2) => { return v > v0; }, ref oLabelList);
                }
                // The maximum side mirrors the minimum side. It uses the last list entry and the
                // predicate v < v0, and runs when dMax lies beyond the last tick.
                if (iLabelIndex == 0 || dMax > majorDivTicks[majorDivTicks.Length - 1])
                {
                    int index0 = oLabelList.Count - 1;
                    BatchTextDrawItem item0 = index0 >= 0 ? oLabelList[index0] : null;
                    ApplyMinMaxTickValues(dMax, item0, index0, (v, v0, v1, v2) => { return v < v0; }, ref oLabelList);
                }
            }
            // Calculate minor ticks
            PointFloat[] minorDivTicks = null;
            // Filled only on the logarithmic path, where it carries the values that the minor-tick
            // labels use below.
            double[] logMinorTickValueList = null; // only for logarithmic scale

            // Minor ticks are built once when either the minor grid or the minor tick marks are
            // visible, and both consumers reuse the same array. At least one major tick is needed.
            if (xAxis.m_minorGrid != null && xAxis.m_minorGrid.m_bVisible
                    || xAxis.m_minorTickStyle != null && xAxis.m_minorTickStyle.m_bVisible)
            {
                if (nDivCount > 0)
                {

                    if (bAxisLogarithmic)
                    {
                        // On a log scale the minor ticks are derived from the major point pairs
                        // and the log base. The linear path derives them from the major values and
                        // the visible range instead.
                        minorDivTicks = CreateDivisionLines(points, majorDivTicks, true, xAxis.m_iMinorDivCount, minorLineStartY, minorLineEndY, fLeftEdge, fRightEdge, xAxis.m_bReversed, xAxis.m_dLogBase, xAxis, out logMinorTickValueList);
                    }
                    else
                    {
                        minorDivTicks = CreateTicks(majorDivTicks, xAxis, dMin, dMax, dXFactor, iGraphWidth, minorLineStartY, minorLineEndY, fLeftEdge, fRightEdge);
                    }
                }
            }

            // Add minor tick texts, if needed:
            if (bDrawLabel && bAxisLogarithmic && minorDivTicks != null && minorDivTicks.Length != 0 && oLabelList.Count <= xAxis.m_iEndPointMajorTickThreshold && xAxis.m_bEndPointLabelsVisible)
            {
                // Runs only on a log scale with minor ticks, end-point labels visible and at most
                // m_iEndPointMajorTickThreshold labels queued. A threshold of -1 can never be met,
                // so minor labels are then never added. The Y is reset to the label baseline
                // because the end-point step may have moved it.
                labelLocation.Y = labelBaseY;
                AddEndPointLabel(strTimeFormat, labelLocation.RDConv(), font, colorLabels, rectUnknownDim, 2, points, minorDivTicks, logMinorTickValueList, oLabelList, xAxis, xAxis.m_title, ElvaRo.RenderingDefinitions.Alignment.Center, ((ElvaRo.RenderingDefinitions.Alignment)xAxis.m_enumLabelsPos));
            }

            // Twice the number of major ticks. A value above 2 means at least two ticks, so the
            // default strips below can read majorDivTicks[1].
            int arrayLen = points.Length;

            // Strips are drawn only for the layout index the layout marks as the grid axis, and
            // only when strip mode is Both or X.
            if (axisLayout != null
                && iLayoutIndex == axisLayout.m_iXGridAxisIndex && bDrawGrids)
            {
                if (axisLayout.m_axisGridStrips == XYAxisGridStrips.Both
                        || axisLayout.m_axisGridStrips == XYAxisGridStrips.X)
                {
                    //if custom ticks
                    if (xAxis.m_bCustomTicksEnabled)
                    {
                        // Custom ticks are taken in consecutive pairs (0-1, 2-3, …). The i++
                        // inside the loop consumes the second tick of each pair, and an odd last
                        // tick is left unpaired. The strip list is cleared only when at least two
                        // ticks exist.
                        int count = xAxis.m_listSortedCustomAxisTicks.Count;
                        if (count > 1)
                        {
                            m_listGridFillRectsX.Clear();
                            for (int i = 0; i < count; i++)
                            {

                                float x1, x2, left, right;
                                CustomAxisTick tick = xAxis.m_listSortedCustomAxisTicks[i];
                                x1 = MathRoutines.RoundToInt((float)xAxis.muddv(dMin, xAxis.LogClamp(dMin), xAxis.LogClamp(dMax), tick.m_dValue, dXFactor, iGraphWidth, fLeftEdge, fRightEdge));
                                i++;
                                if (i < count)
                                {
                                    CustomAxisTick tickN = xAxis.m_listSortedCustomAxisTicks[i];

                                    x2 = MathRoutines.RoundToInt((float)xAxis.muddv(dMin, xAxis.LogClamp(dMin), xAxis.LogClamp(dMax), tickN.m_dValue, dXFactor, iGraphWidth, fLeftEdge, fRightEdge));
                                    bool addrect = false;
                                    left = 0;
                                    right = 0;
                                    // Membership uses exact value equality against majorDivTicks.
                                    // A pair with both ticks present spans between them. With only
                                    // the first present the strip runs to the axis maximum, with
                                    // only the second it starts at the axis minimum, and with
                                    // neither there is no strip.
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
                                        right = MathRoutines.RoundToInt((float)xAxis.muddv(dMin, xAxis.LogClamp(dMin), xAxis.LogClamp(dMax), xAxis.m_dMaximum, dXFactor, iGraphWidth, fLeftEdge, fRightEdge));
                                        addrect = true;
                                    }
                                    else if (!InternalExtensions.Contains<double>(majorDivTicks, tick.m_dValue) && InternalExtensions.Contains<double>(majorDivTicks, tickN.m_dValue))
                                    {
                                        left = MathRoutines.RoundToInt((float)xAxis.muddv(dMin, xAxis.LogClamp(dMin), xAxis.LogClamp(dMax), xAxis.m_dMinimum, dXFactor, iGraphWidth, fLeftEdge, fRightEdge));
                                        right = x2;
                                        addrect = true;
                                    }
                                    if (addrect)
                                    {
                                        RectangleRD rect = new RectangleRD();

                                        // Strips span the full plot height between the top and
                                        // bottom margins. Using Min and Abs keeps the width
                                        // positive on a reversed axis.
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
                        // m_dGridFillStartValue persists on the axis. While it is NaN or 0 the
                        // loop assigns successive ticks, so ticks 0, 10, 20 assign 0, then 10, and
                        // stop.
                        int end = majorDivTicks.Length;
                        while ((ChartTools.IsNaN(xAxis.m_dGridFillStartValue) || xAxis.m_dGridFillStartValue == 0) &&
                                start < end)
                        {
                            xAxis.m_dGridFillStartValue = majorDivTicks[start++];
                        }
                        // then check which grid alternation pattern to use by finding out which one of the two previous ratio
                        // is less on the value closest to 0. Grid alternation is started at tick closer to 0.
                        double delta = (majorDivTicks[1] - majorDivTicks[0]) * 2;
                        // delta is one stripe period, two tick steps. When the first tick's phase
                        // differs from the stored start value's phase by more than delta/8,
                        // alternation starts one tick later. For example, step 10, ticks 10, 20, …
                        // and start value 20 give |10 - 0| = 10 > 2.5, so offset is 2.
                        int offset = 0;
                        // In both branches the stored start value is replaced by the chosen first
                        // tick, so the next pass compares against it.
                        if (delta / 8 < Math.Abs(Math.Abs(majorDivTicks[0] % delta) - Math.Abs(xAxis.m_dGridFillStartValue % delta)))
                        {
                            xAxis.m_dGridFillStartValue = majorDivTicks[1];
                            offset = 2;
                        }
                        else
                            xAxis.m_dGridFillStartValue = majorDivTicks[0];

                        // Create list of RectangleRD draw blocks that are exactly these "tick" intervals and can be drawn
                        RectangleRD rect1;
                        // Strips are rebuilt from scratch on every pass, covering the plot height
                        // like the custom strips.
                        rect1 = default(RectangleRD);
                        rect1.Y = m_iMarginTop;
                        rect1.Height = m_iClientSizeH - m_iMarginBottom - m_iMarginTop;
                        int i0 = offset;
                        m_listGridFillRectsX.Clear();
                        float gridLeftEdge = (int)fLeftEdge;
                        float gridRightEdge = (int)fRightEdge;
                        int largeValue = points.Length;
                        // rect1 starts at the second tick with width 0, only so the loop condition
                        // can run its first test.
                        rect1.X = points[2].X;
                        float width = Math.Abs(points[0].X - points[2].X);
                        float dir = xAxis.m_bReversed ? -1 : 1;
                        // i0 steps by 4 point entries, which is two ticks, so every other interval
                        // is filled. The loop stops once a strip lies wholly outside the edges or
                        // i0 passes the array end by more than 2.
                        for (; gridLeftEdge <= rect1.X + rect1.Width && (gridRightEdge >= rect1.X && i0 <= largeValue + 2); i0 += 4)
                        {
                            float rectX1 = 0;
                            float rectX2 = 0;
                            // X-axis points
                            rectX2 = i0 < largeValue ? points[i0].X : (rect1.X + (rect1.Width + 2 * width) * dir);
                            // Each strip runs from tick i0/2 - 1 to tick i0/2. Before the first
                            // tick or past the last, the missing side is extrapolated using the
                            // first tick spacing and the reverse direction. With offset 0, the
                            // first strip ends at points[0].X and starts one spacing earlier.
                            rectX1 = i0 < 2 || i0 > largeValue ? rectX2 - width * dir : points[i0 - 2].X;
                            rect1.Width = Math.Abs(rectX2 - rectX1);
                            rect1.X = Math.Min(rectX1, rectX2);
                            m_listGridFillRectsX.Add(rect1);
                        }
                    }
                    // The current clip is saved, replaced by the clip rectangle or the plot area,
                    // and restored after drawing. The strip draw data is disposed at once and not
                    // cached.
                    if (0 < m_listGridFillRectsX.Count)
                    {
                        // Render system clips virtual areas to the previous view, we need to extend that to the entire axis virtual area.
                        RectangleRD rect = m_rd.GetClipRect();
                        if (clip_params != null)
                            m_rd.SetClipRect(clip_params.DrawRectangle);
                        else
                            m_rd.SetClipRect(new RectangleRD(m_iMarginLeft, m_iMarginTop, iGraphWidth, m_iClientSizeH - m_iMarginTop - m_iMarginBottom));
                        // m_colorGrid is passed in all three colour positions, so strips are a
                        // single flat fill colour.
                        DrawData chartGridDD = m_rd.MakeRectListDrawData(m_listGridFillRectsX.ToArray(), xAxis.m_colorGrid, xAxis.m_colorGrid, ElvaRo.RenderingDefinitions.Direction.None, 0, xAxis.m_colorGrid);
                        m_rd.DrawWithDrawData(chartGridDD);
                        m_rd.SetClipRect(rect);
                        DrawData.Dispose(chartGridDD);
                    }
                }
            }

            if (bDrawGrids)
            {
                // Draw minor grid ------------------------------------------
                if (xAxis.m_minorGrid != null && xAxis.m_minorGrid.m_bVisible
                    && !xAxis.m_bCustomTicksEnabled)
                {
                    // The minor grid is skipped for custom ticks. Its lines are kept strictly
                    // within the edges, unlike the half-pixel tolerance used for the major grid.
                    PointFloat[] divTicks = FilterPointsByX(minorDivTicks, fLeftEdge, fRightEdge);

                    // Minor div grid

                    if (iPrintMode == 0)
                    {
                        // Only the page 0 cache is reset this way. The page 1 minor grid cache is
                        // reused whenever it exists.
                        bool hasOverlappingScaleBreaks = xAxis.mudds(iPrintMode);
                        if (hasOverlappingScaleBreaks)
                        {
                            // scale break ranges overlap so recreate needed cache each time
                            DrawData.DisposeAndNull(ref xAxis.m_ddMinorGrid0);
                        }
                        
                        // Built only when the cache is empty, so later passes reuse the same lines
                        // until something disposes them.
                        if (xAxis.m_ddMinorGrid0 == null)
                            m_rd.MakeLineDrawData(LineDrawDataType.Undefined, ref xAxis.m_ddMinorGrid0, CreateLines(divTicks, true, xAxis.m_minorGrid)?.RDConv(), true, 1.0f, ElvaRo.RenderingDefinitions.LinePattern.Solid, 1, ElvaRo.RenderingDefinitions.LineAntialias.None, xAxis.m_minorGrid.m_color.ToArgb(), LineJointMitering.Rounded, true);
                    }
                    else if (iPrintMode == 1)
                    {
                        if (xAxis.m_ddMinorGrid1 == null)
                            m_rd.MakeLineDrawData(LineDrawDataType.Undefined, ref xAxis.m_ddMinorGrid1, CreateLines(divTicks, true, xAxis.m_minorGrid)?.RDConv(), true, 1.0f, ElvaRo.RenderingDefinitions.LinePattern.Solid, 1, ElvaRo.RenderingDefinitions.LineAntialias.None, xAxis.m_minorGrid.m_color.ToArgb(), LineJointMitering.Rounded, true);
                    }

                    // In print mode 0 with a clip rectangle, the rectangle is first drawn into the
                    // stencil so the cached lines are masked to it. The temporary draw data is
                    // disposed right away.
                    if (iPrintMode == 0)
                    {
                        if (clip_params != null)
                        {
                            DrawData ddClip = m_rd.MakeRectangleRotatedDrawData(clip_params.DrawRectangle, 0, ColorRD.White);
                            m_rd.DrawDataAsStencil(ddClip);
                            DrawData.DisposeAndNull(ref ddClip);
                        }

                        m_rd.DrawWithDrawData(xAxis.m_ddMinorGrid0);
                    }
                    else
                    {
                        m_rd.DrawWithDrawData(xAxis.m_ddMinorGrid1);
                    }

                    if (clip_params != null)
                        m_rd.DisableStencil();
                }

                // Draw Major grid------------------------------------------
                if (xAxis.m_majorGrid != null && xAxis.m_majorGrid.m_bVisible)
                {
                    // Major grid lines are kept within the edges plus half a pixel each side. This
                    // keeps lines that rounding put exactly on an edge.
                    PointFloat[] divTicks = FilterPointsByX(points, fLeftEdge - 0.5f, fRightEdge + 0.5f);

                    if (iPrintMode == 0 && xAxis.m_ddMajorGrid0 == null)
                    {
                        // For custom ticks each line gets its own colour from calculateGridColors,
                        // fed by mudea's colours and mask. The width passed is the clip
                        // rectangle's width, or the full client width without one. The base colour
                        // argument is then 0.
                        if (xAxis.m_bCustomTicksEnabled)
                        {
                            int[] sampleColors = null;

                            if (clip_params != null)
                            {
                                sampleColors = xAxis.calculateGridColors(divTicks, gridColors, drawTicksAndLabelsMask, m_viewXY, m_iClientSizeH, (int)clip_params.DrawRectangle.Width, xAxis.m_majorGrid);
                            }
                            else
                            {
                                sampleColors = xAxis.calculateGridColors(divTicks, gridColors, drawTicksAndLabelsMask, m_viewXY, m_iClientSizeH, m_iClientSizeW, xAxis.m_majorGrid);
                            }
                            m_rd.MakeLineDrawData(LineDrawDataType.Undefined, ref xAxis.m_ddMajorGrid0, CreateLines(divTicks, true, xAxis.m_majorGrid)?.RDConv(), true, 1.0f, ElvaRo.RenderingDefinitions.LinePattern.Solid, 1, ElvaRo.RenderingDefinitions.LineAntialias.None, 0, LineJointMitering.Rounded, true, false, sampleColors);

                        }
                        else
                        {
                            m_rd.MakeLineDrawData(LineDrawDataType.Undefined, ref xAxis.m_ddMajorGrid0, CreateLines(divTicks, true, xAxis.m_majorGrid)?.RDConv(), true, 1.0f, ElvaRo.RenderingDefinitions.LinePattern.Solid, 1, ElvaRo.RenderingDefinitions.LineAntialias.None, xAxis.m_majorGrid.m_color.ToArgb(), LineJointMitering.Rounded, true);
                        }
                    }
                    else if (iPrintMode == 1 && xAxis.m_ddMajorGrid1 == null)
                    {
                        m_rd.MakeLineDrawData(LineDrawDataType.Undefined, ref xAxis.m_ddMajorGrid1, CreateLines(divTicks, true, xAxis.m_majorGrid)?.RDConv(), true, 1.0f, ElvaRo.RenderingDefinitions.LinePattern.Solid, 1, ElvaRo.RenderingDefinitions.LineAntialias.None, xAxis.m_majorGrid.m_color.ToArgb(), LineJointMitering.Rounded, true);
                    }

                    // Both print modes wrap the major grid in the same stencil mask when
                    // clip_params is given, and disable it afterwards.
                    if (iPrintMode == 0)
                    {
                        if (clip_params != null)
                        {
                            DrawData ddClip = m_rd.MakeRectangleRotatedDrawData(clip_params.DrawRectangle, 0, ColorRD.White);
                            m_rd.DrawDataAsStencil(ddClip);
                            DrawData.DisposeAndNull(ref ddClip);
                        }
                        m_rd.DrawWithDrawData(xAxis.m_ddMajorGrid0);

                        if (clip_params != null)
                            m_rd.DisableStencil();
                    }
                    else
                    {
                        if (clip_params != null)
                        {
                            DrawData ddClip = m_rd.MakeRectangleRotatedDrawData(clip_params.DrawRectangle, 0, ColorRD.White);
                            m_rd.DrawDataAsStencil(ddClip);
                            DrawData.DisposeAndNull(ref ddClip);
                        }
                        m_rd.DrawWithDrawData(xAxis.m_ddMajorGrid1);

                        if (clip_params != null)
                            m_rd.DisableStencil();
                    }
                }
            }

            // Axis itself
            iX = (int)fLeftEdge;

            // The bar, tick marks, nibs and break markers are all drawn only when bDrawLabel is
            // set.
            if (bDrawLabel)
            {
                RectangleRD axisRect;
                axisRect = default(RectangleRD);

                float nibY = 0;

                // Bottom places the bar's top at axisPosY. Center centres both bar and nib on it,
                // and Top places both above it. With Center, axisPosY 200, thickness 4 and nib
                // height 10, the bar starts at 198 and the nib at 195.
                if (xAxis.m_enumAlignment == AlignmentVertical.Bottom)
                {
                    axisRect.Y = axisPosY;
                    nibY = axisRect.Y;
                }
                else if (xAxis.m_enumAlignment == AlignmentVertical.Center)
                {
                    axisRect.Y = (float)axisPosY - (float)xAxis.m_dAxisThickness / 2.0f;
                    nibY = (float)axisPosY - (float)xAxis.m_scaleNib.m_size.Height / 2.0f;
                }
                else if (xAxis.m_enumAlignment == AlignmentVertical.Top)
                {
                    axisRect.Y = (float)axisPosY - (float)xAxis.m_dAxisThickness;
                    nibY = (float)axisPosY - (float)xAxis.m_scaleNib.m_size.Height;
                }

                // The full axis range, used below to test whether the visible ends sit at the axis
                // limits.
                double range = xAxis.m_dMaximum - xAxis.m_dMinimum;

                axisRect.Width = iGraphWidth;
                axisRect.Height = (float)xAxis.m_dAxisThickness;
                // Under a clip rectangle the bar starts at its left side and is trimmed at
                // fRightEdge. A full-height column of that rectangle goes into the stencil and
                // stays active through the tick drawing.
                if (clip_params != null)
                {
                    axisRect.X = clip_params.DrawRectangle.Left;
                    if (fRightEdge < axisRect.Right)
                        axisRect.Width = fRightEdge - axisRect.Left;

                    RectangleRD r = clip_params.DrawRectangle;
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
                xAxis.m_rectAxisLine = axisRect; //store for mouse intelligence
                m_rd.DrawRect(axisRect, xAxis.m_axisColor);
                // Highlighting needs the axis to be dragged or hovered on its line, mouse
                // scrolling allowed, and the caller's bAllowHighlight. The inner rectangle is
                // inset by one pixel on each side.
                if ((xAxis.m_enumMouseActionState == AxisXYBase.AxisAction.DraggingAxis
                        || xAxis.m_eOverlapState == AxisXYBase.OverlapState.RectLine)
                        && xAxis.m_bAllowMouseScrolling && bAllowHighlight)
                {

                    if (xAxis.m_mouseHighlight == Highlight.Simple)
                    {
                        m_rd.DrawRect(new RectangleRD(axisRect.X + 1, axisRect.Y + 1, axisRect.Width - 2, axisRect.Height - 2),
                                xAxis.m_axisColor.CalculateGradient(ColorRD.White, 50));
                    }
                    else if (xAxis.m_mouseHighlight == Highlight.Blink)
                    {
                        // Each blink highlight drawn adds one to m_iActiveEffectCount.
                        m_iActiveEffectCount++;
                        m_rd.DrawRect(new RectangleRD(axisRect.X + 1, axisRect.Y + 1, axisRect.Width - 2, axisRect.Height - 2),
                                xAxis.m_axisColor.CalculateGradient(m_colorBlinkGradient, 50));
                    }
                }

                // Minor tick marks are skipped for custom ticks, matching the minor grid.
                if (minorDivTicks != null && minorDivTicks.Length != 0
                        && xAxis.m_minorTickStyle != null && xAxis.m_minorTickStyle.m_bVisible
                        && !xAxis.m_bCustomTicksEnabled)
                {

                    List<DrawData> d2;

                    // One cache list per print mode, holding one entry per layout index.
                    if (iPrintMode == 0)
                        d2 = xAxis.mudch;
                    else
                        d2 = xAxis.mudci;

                    // The per-axis cache lists are padded with nulls so iLayoutIndex can be used as
                    // an index.
                    while ((d2.Count - 1) < iLayoutIndex)
                        d2.Add(null);

                    // With clip_params the entry is rebuilt on every pass because the edges can
                    // differ, and the previous entry is disposed first.
                    if (d2[iLayoutIndex] == null || clip_params != null)
                    {
                        // add tips of border lines
                        PointFloat[] divTicks = FilterPointsByX(minorDivTicks, fLeftEdge, fRightEdge);

                        if (d2[iLayoutIndex] != null)
                            DrawData.Dispose(d2[iLayoutIndex]);

                        // Tick marks use only the points inside the edges and the minor tick
                        // style's colour.
                        d2[iLayoutIndex] = m_rd.MakeLineDrawData(divTicks.RDConv(), true, 1f, ElvaRo.RenderingDefinitions.LinePattern.Solid,
                                1, ElvaRo.RenderingDefinitions.LineAntialias.None, xAxis.m_minorTickStyle.m_colorRD.ToArgb(), LineJointMitering.Rounded, true);
                    }
                    m_rd.DrawWithDrawData(d2[iLayoutIndex]);
                }

                if (points != null && points.Length != 0
                        && xAxis.m_majorTickStyle != null && xAxis.m_majorTickStyle.m_bVisible)
                {
                    List<DrawData> d1;
                    DrawData ddCustomTicks = null;

                    if (iPrintMode == 0)
                        d1 = xAxis.mudcf;
                    else
                        d1 = xAxis.mudcg;

                    while ((d1.Count - 1) < iLayoutIndex)
                        d1.Add(null);

                    // Non-custom major ticks are cached in the per-layout slot. Custom ticks go
                    // into a local draw data coloured per tick by gridColors, which is disposed
                    // right after it is drawn.
                    if (d1[iLayoutIndex] == null)
                    {
                        PointFloat[] divTicks = FilterPointsByX(points, fLeftEdge, fRightEdge);

                        if (xAxis.m_bCustomTicksEnabled)
                            m_rd.MakeLineDrawData(LineDrawDataType.Undefined, ref ddCustomTicks, divTicks.RDConv(), true, 1f, ElvaRo.RenderingDefinitions.LinePattern.Solid,
                                    1, ElvaRo.RenderingDefinitions.LineAntialias.None, 0, LineJointMitering.Rounded, true, false, gridColors);
                        else
                            d1[iLayoutIndex] = m_rd.MakeLineDrawData(divTicks.RDConv(), true, 1f, ElvaRo.RenderingDefinitions.LinePattern.Solid,
                                    1, ElvaRo.RenderingDefinitions.LineAntialias.None, xAxis.m_majorTickStyle.m_colorRD.ToArgb(), LineJointMitering.Rounded, true);
                    }

                    if (xAxis.m_bCustomTicksEnabled)
                    {
                        m_rd.DrawWithDrawData(ddCustomTicks);
                        InternalExtensions.NullSafeDispose(ddCustomTicks);
                    }
                    else
                    {
                        m_rd.DrawWithDrawData(d1[iLayoutIndex]);
                        DrawData.Dispose(d1);
                    }
                }

                // Ends the stencil column set up for the bar when clip_params is given.
                if (clip_params != null)
                    m_rd.DisableStencil();

                // A visible end counts as at the limit when it equals the axis minimum or minimum
                // + range, which is the maximum. With minimum 0 and maximum 10, dMin 10 also sets
                // atMinimum.
                bool atMinimum = dMin == xAxis.m_dMinimum || dMin == xAxis.m_dMinimum + range;
                bool atMaximum = dMax == xAxis.m_dMaximum || dMax == xAxis.m_dMaximum + range;

                if (bDrawScaleNibs && (atMinimum || atMaximum))
                {
                    // The left nib starts at the bar's left end, and the right nib sits flush with
                    // its right end.
                    RectangleRD rectNibLeft = new RectangleRD(axisRect.X, nibY, (float)xAxis.m_scaleNib.m_size.Width, (float)xAxis.m_scaleNib.m_size.Height);
                    RectangleRD rectNibRight = new RectangleRD(axisRect.X + axisRect.Width - (float)xAxis.m_scaleNib.m_size.Width, nibY, (float)xAxis.m_scaleNib.m_size.Width, (float)xAxis.m_scaleNib.m_size.Height);

                    // On a reversed axis the maximum nib is on the left and the minimum nib on the
                    // right. The stored rectangles are read below to draw the nibs.
                    if (xAxis.m_bReversed)
                    {
                        if (atMaximum)
                            xAxis.m_rectScaleNibMax = rectNibLeft;
                        if (atMinimum)
                            xAxis.m_rectScaleNibMin = rectNibRight;
                    }
                    else
                    {
                        if (atMaximum)
                            xAxis.m_rectScaleNibMax = rectNibRight;
                        if (atMinimum)
                            xAxis.m_rectScaleNibMin = rectNibLeft;
                    }

                    // The nib's inner colour defaults to 50 toward black. Hovering or dragging
                    // switches it to 50 toward white, or toward the blink colour. The inner
                    // rectangle is inset by one pixel.
                    ColorRD nibInnerColor = xAxis.m_scaleNib.m_colorRD.CalculateGradient(ColorRD.Black, 50);

                    if (atMaximum)
                    {
                        m_rd.DrawRect(xAxis.m_rectScaleNibMax, xAxis.m_scaleNib.m_colorRD);
                        if (xAxis.m_enumMouseActionState == AxisXYBase.AxisAction.DraggingMaxNib
                                || xAxis.m_eOverlapState == AxisXYBase.OverlapState.NibMax)
                        {
                            if (xAxis.m_mouseHighlight == Highlight.Simple)
                            {
                                nibInnerColor = xAxis.m_scaleNib.m_colorRD.CalculateGradient(ColorRD.White, 50);
                            }
                            else if (xAxis.m_mouseHighlight == Highlight.Blink)
                            {
                                m_iActiveEffectCount++;
                                nibInnerColor = xAxis.m_scaleNib.m_colorRD.CalculateGradient(m_colorBlinkGradient, 50);
                            }
                        }
                        m_rd.DrawRect(new RectangleRD(xAxis.m_rectScaleNibMax.X + 1, xAxis.m_rectScaleNibMax.Y + 1, xAxis.m_rectScaleNibMax.Width - 2, xAxis.m_rectScaleNibMax.Height - 2), nibInnerColor);
                    }

                    if (atMinimum)
                    {
                        m_rd.DrawRect(xAxis.m_rectScaleNibMin, xAxis.m_scaleNib.m_colorRD);
                        if (xAxis.m_enumMouseActionState == AxisXYBase.AxisAction.DraggingMinNib
                                || xAxis.m_eOverlapState == AxisXYBase.OverlapState.NibMin)
                        {
                            if (xAxis.m_mouseHighlight == Highlight.Simple)
                            {
                                nibInnerColor = xAxis.m_scaleNib.m_colorRD.CalculateGradient(ColorRD.White, 50);
                            }
                            else if (xAxis.m_mouseHighlight == Highlight.Blink)
                            {
                                m_iActiveEffectCount++;
                                nibInnerColor = xAxis.m_scaleNib.m_colorRD.CalculateGradient(m_colorBlinkGradient, 50);
                            }
                        }
                        m_rd.DrawRect(new RectangleRD(xAxis.m_rectScaleNibMin.X + 1, xAxis.m_rectScaleNibMin.Y + 1, xAxis.m_rectScaleNibMin.Width - 2, xAxis.m_rectScaleNibMin.Height - 2), nibInnerColor);
                    }
                }

                // Break markers are drawn only when mudds reports true for this print mode, a clip
                // rectangle is given, and its break index is non-negative. A break with style None
                // draws nothing.
                if (xAxis.mudds(iPrintMode) && clip_params != null && 0 <= clip_params.ScaleBreakIndex)
                {
                    ScaleBreak scaleBreak = xAxis.muddg[clip_params.ScaleBreakIndex];
                    if (scaleBreak.m_style != ScaleBreakStyle.None)
                        Draw2DBreaks(xAxis, clip_params, scaleBreak);
                }
            }

            if (bDrawTitles)
            {
                // Title and units both start from the axis line and are only offset when title
                // auto placement is on.
                float titlePosY = axisPosY;
                bool titleAutoPlacement = false;
                if (axisLayout != null)
                    titleAutoPlacement = axisLayout.m_bXAxisTitleAutoplacement;

                // Only the part of a tick that reaches past the bar counts: the full length for
                // Far, half for Center and none for Near. Major Far 10 and minor Center 6 give
                // max(10, 3) = 10.
                int tickLength = 0;
                int majorTickLength = 0;
                int minorTickLength = 0;

                if (xAxis.m_majorTickStyle != null && xAxis.m_majorTickStyle.m_bVisible)
                {
                    if (xAxis.m_majorTickStyle.Alignment == Alignment.Far)
                        majorTickLength = xAxis.m_majorTickStyle.m_iLineLength;
                    else if (xAxis.m_majorTickStyle.Alignment == Alignment.Center)
                        majorTickLength = xAxis.m_majorTickStyle.m_iLineLength / 2;
                    else
                        majorTickLength = 0;
                }

                if (xAxis.m_minorTickStyle != null && xAxis.m_minorTickStyle.m_bVisible)
                {
                    if (xAxis.m_minorTickStyle.Alignment == Alignment.Far)
                        minorTickLength = xAxis.m_minorTickStyle.m_iLineLength;
                    else if (xAxis.m_minorTickStyle.Alignment == Alignment.Center)
                        minorTickLength = xAxis.m_minorTickStyle.m_iLineLength / 2;
                    else
                        minorTickLength = 0;
                }

                tickLength = Math.Max(majorTickLength, minorTickLength);

                if (xAxis.m_title != null && xAxis.m_title.m_bVisible)
                {
                    xAxis.m_title.m_rectDraw = RectangleRD.Empty;

                    // The configured distance is saved because auto placement zeroes it while the
                    // title item is built. It is restored afterwards.
                    int DistanceFromAxis = xAxis.m_title.m_iDistanceFromAxis;

                    if (titleAutoPlacement)
                    {

                        // Calc fix of axis-title-to-axis distance values labels are visible
                        int titleDiffOffset = (int)(Math.Max(xAxis.m_dAxisThickness, tickLength) + xAxis.m_dLabelTickGap + xAxis.muddb);
                        // The offset is max(thickness, tick length) + gap + muddb, plus the label
                        // size when labels show. Thickness 3, tick 10, gap 4, muddb 0 and labels
                        // 12 give 26. A Top title then moves down by 26 - m_fAxisTitleSizeInc, and
                        // a Bottom title moves up by 26.
                        if (xAxis.m_bLabelsVisible)
                            titleDiffOffset += (int)xAxis.m_fValueLabelMaxSize;
                        // adjust title distance
                        // Y-axis 0 is at the top.
                        if (xAxis.m_title.m_enumVertAlign == XAxisTitleAlignmentVertical.Top)
                            titlePosY += titleDiffOffset - xAxis.m_title.m_fAxisTitleSizeInc;


                        else if (xAxis.m_title.m_enumVertAlign == XAxisTitleAlignmentVertical.Bottom)
                            titlePosY -= titleDiffOffset;

                        xAxis.m_title.m_iDistanceFromAxis = 0;
                    }

                    // The title text is measured with amxcp only while its stored size is Empty,
                    // so later passes reuse that measurement.
                    if (xAxis.m_title.m_rectTextMeasured == RectangleRD.Empty)
                        xAxis.m_title.m_rectTextMeasured = amxcp(xAxis.m_title.m_strTitleText, xAxis.m_title.m_font);

                    // Draw2DAxixTitle also receives oOtherLabelList by ref. The returned item is
                    // queued in oTitleList, and its colour may still be changed below before the
                    // batch is drawn.
                    BatchTextDrawItem itTitle = Draw2DAxixTitle(xAxis, xAxis.m_title, titlePosY, ref oOtherLabelList, false);
                    oTitleList.Add(itTitle);
                    xAxis.m_title.m_iDistanceFromAxis = DistanceFromAxis;

                    // A hovered title with highlighting enabled gets the highlight colour in place
                    // of its own.
                    if (m_viewXY.m_mousedObject.Item == xAxis.m_title && xAxis.m_title.m_mouseHighlight != Highlight.None)
                    {
                        itTitle.m_color = GetHighlightColor(xAxis.m_title);
                    }

                    // use drawarea width instead of chart area width
                    PointFloat p = GetLabelPosition(itTitle, amxcp).ToChartType();
                    // The background rectangle is centred on the computed label position using the
                    // measured text size. Truncated to ints, it is stored as the title's draw
                    // rectangle.
                    RectangleRD r = new RectangleRD(p.X - xAxis.m_title.m_rectTextMeasured.Width / 2f, p.Y - xAxis.m_title.m_rectTextMeasured.Height / 2f, xAxis.m_title.m_rectTextMeasured.Width, xAxis.m_title.m_rectTextMeasured.Height);
                    // mouse highlight rect
                    xAxis.m_title.m_rectDraw = new RectangleRD((int)r.Left, (int)r.Top, (int)r.Width, (int)r.Height);

                    xAxis.m_title.UpdateDrawRectWPF();


                    // Paints the title's fill and border under the text, rotated by the title
                    // angle about its centre point (0.5, 0.5).
                    m_PaintRectangle(r, (new PointFloat(0.5f, 0.5f)), xAxis.m_title.m_fill, false, RectangleRD.Empty, xAxis.m_title.m_dAngle, xAxis.m_title.m_border.m_style, (float)xAxis.m_title.m_border.m_dWidth, xAxis.m_title.m_border.m_color1, xAxis.m_title.m_border.m_color2, false);
                }

                if (xAxis.m_units != null && xAxis.m_units.m_bVisible)
                {
                    xAxis.m_units.m_rectDraw = RectangleRD.Empty;
                    // Reset to the axis line because the title block may have moved titlePosY.
                    titlePosY = axisPosY;

                    int DistanceFromAxis = xAxis.m_units.m_iDistanceFromAxis;

                    if (titleAutoPlacement)
                    {
                        // Calc fix of axis-title-to-axis distance values labels are visible
                        int titleDiffOffset = (int)(Math.Max((int)xAxis.m_dAxisThickness, tickLength) + xAxis.m_dLabelTickGap + xAxis.muddc);
                        // Units use muddc and the bar thickness truncated before the comparison.
                        // Unlike the title, a Top units label does not subtract
                        // m_fAxisTitleSizeInc.
                        if (xAxis.m_bLabelsVisible)
                            titleDiffOffset += (int)xAxis.m_fValueLabelMaxSize;
                        // adjust title distance
                        // Y-axis 0 is at the top.
                        if (xAxis.m_units.m_enumVertAlign == XAxisTitleAlignmentVertical.Top)
                            titlePosY += titleDiffOffset;
                        else if (xAxis.m_units.m_enumVertAlign == XAxisTitleAlignmentVertical.Bottom)
                            titlePosY -= titleDiffOffset;

                        xAxis.m_units.m_iDistanceFromAxis = 0;
                    }

                    // Units text is measured with amxcp once and cached, as the title is.
                    if (xAxis.m_units.m_rectTextMeasured == RectangleRD.Empty)
                        xAxis.m_units.m_rectTextMeasured = amxcp(xAxis.m_units.m_strTitleText, xAxis.m_units.m_font);

                    // The final true argument is the only difference from the title call. The
                    // units item is queued in oTitleList the same way.
                    BatchTextDrawItem itUnits = Draw2DAxixTitle(xAxis, xAxis.m_units, titlePosY, ref oOtherLabelList, true);
                    oTitleList.Add(itUnits);
                    xAxis.m_units.m_iDistanceFromAxis = DistanceFromAxis;

                    if (m_viewXY.m_mousedObject.Item == xAxis.m_units && xAxis.m_units.m_mouseHighlight != Highlight.None)
                    {
                        itUnits.m_color = GetHighlightColor(xAxis.m_units);
                    }

                    // use drawarea width instead of chart area width
                    PointFloat p = GetLabelPosition(itUnits, amxcp).ToChartType();
                    // The same centred rectangle scheme as the title is used for the units' mouse
                    // highlight area and background.
                    RectangleRD r = new RectangleRD(p.X - xAxis.m_units.m_rectTextMeasured.Width / 2f, p.Y - xAxis.m_units.m_rectTextMeasured.Height / 2f, xAxis.m_units.m_rectTextMeasured.Width, xAxis.m_units.m_rectTextMeasured.Height);
                    // mouse highlight rect
                    xAxis.m_units.m_rectDraw = new RectangleRD((int)r.Left, (int)r.Top, (int)r.Width, (int)r.Height);

                    xAxis.m_units.UpdateDrawRectWPF();

                    m_PaintRectangle(r, (new PointFloat(0.5f, 0.5f)), xAxis.m_units.m_fill, false, RectangleRD.Empty, xAxis.m_units.m_dAngle, xAxis.m_units.m_border.m_style, (float)xAxis.m_units.m_border.m_dWidth, xAxis.m_units.m_border.m_color1, xAxis.m_units.m_border.m_color2, false);
                }
            }
        }

		#endregion
	}
}

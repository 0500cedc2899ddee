/*
 * Renders one X axis of the chart control in a single pass. It first derives the axis's vertical
 * position and tick geometry, then walks the major tick values once to build a two-points-per-tick
 * vertex array and to queue the labels that do not overlap. That vertex array then drives the
 * minor ticks, the alternating grid strips, the grid lines and the drawn ticks. Labels, titles and
 * units are appended to the caller's lists, while strips, grid lines, the axis line and the ticks
 * are drawn at once through m_renderer. The method also writes layout results back onto the axis
 * and refills the shared m_listGridStripRegions.
 */
using System;
using System.Collections.Generic;

using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting
{
	public sealed partial class LightningChart : System.Windows.Forms.UserControl, IChartNode, IChartNodeInt
	{
		#region Axis and ticks rendering

		/// <summary>
		/// Renders the X axis.
		/// </summary>
		/// <param name="r_axisX">[in] Axis to be drawn.</param>
		/// <param name="n_iIndex">[in] Axis index; selects the primary or secondary tick data.</param>
		/// <param name="iDisplaySequence">[in] Display sequence index.</param>
		/// <param name="fYPos">[in] Y coordinate.</param>
		/// <param name="fHeight">[in] Height of the renderable area.</param>
		/// <param name="iAxisIndex">[in] Axis index compared with the grid strip axis index.</param>
		/// <param name="dMin">[in] Axis minimum value.</param>
		/// <param name="dMax">[in] Axis maximum value.</param>
		/// <param name="bReservedA">[in] Not used.</param>
		/// <param name="bReservedB">[in] Not used.</param>
		/// <param name="bLabels">[in] True if axis labels and ticks should be drawn; otherwise false.</param>
		/// <param name="bGrids">[in] True if axis grid should be drawn; otherwise false.</param>
		/// <param name="bTitle">[in] True if axis title should be drawn;
		/// otherwise false.</param>
		/// <param name="r_listAxisLabels">[in,out] Axis labels.</param>
		/// <param name="r_listTitleRenderable">[in,out] Axis title and units.</param>
		/// <param name="r_listTickRenderable">[in, out] Not used.</param>
		/// <param name="r_scaleBreak">[in] Active scale break.</param>
		private void RenderAxisX(
			AxisX r_axisX,
			int n_iIndex,
			int iDisplaySequence,
			float fYPos,
			float fHeight,
			int iAxisIndex,
			double dMin,
			double dMax,
			bool bReservedA,
			bool bReservedB,
			bool bLabels,
			bool bGrids,
			bool bTitle,
			ref List<RenderableAxisTick> r_listAxisLabels,
			ref List<RenderableAxisTick> r_listTitleRenderable,
			ref List<RenderableAxisTick> r_listTickRenderable,
			ScaleBreakSegment r_scaleBreak = null)
		{
			// A hidden axis returns before anything is computed, so its area rectangle and length
			// keep their old values and no labels are added.
			if (r_axisX.m_bVisible == false)
				return;

			AxisLayout r_axisLayout = m_viewXY.m_axisLayout;
			XAxisAutoPlacement eAxisAutoPlacement = XAxisAutoPlacement.Off;
			if (r_axisLayout != null)
				eAxisAutoPlacement = r_axisLayout.m_XAxisAutoPlacement;

			// With auto placement off, the axis sits at a percentage of the area height below
			// fYPos; for example, fYPos 50, 100 percent and height 400 give 450. With auto
			// placement on, it sits one pixel above fYPos. The int cast truncates to a whole
			// pixel.
			float fY = (int)(eAxisAutoPlacement == XAxisAutoPlacement.Off
					 ? fYPos + (float)(r_axisX.m_dPositionInPercents / 100.0 * fHeight)
					 : fYPos - 1f);

			// Tick lengths from major and minor axis ticks
			int iMajorTickLength = 0;
			int iMinorTickLength = 0;
			int iLabelsTickGap = (int)r_axisX.m_dLabelTickGap;
			double[] p_dMajorTicks = null;
			bool[] p_bMajorLabelVisible = null;
			double[] customMajorTickLengths = null;
			int[] customMajorTickRotations = null;
			double dMaxCustomTickLength = 0;

			// With custom ticks, GetCustomTickValues returns the tick values and, through its ref
			// arguments, fills the per-tick label visibility, lengths and rotations, plus the
			// longest custom length.
			if (r_axisX.m_bCustomTicksEnabled)
			{
				p_dMajorTicks = r_axisX.GetCustomTickValues(
					dMin,
					dMax,
					ref p_bMajorLabelVisible,
					ref customMajorTickLengths,
					ref customMajorTickRotations, bGrids, bLabels, ref dMaxCustomTickLength);
			}

			// Custom ticks use the longest custom length so the layout below fits the tallest
			// tick. Without a major tick style the length stays 0.
			if (r_axisX.m_majorTickStyle != null)
			{
				if (r_axisX.m_bCustomTicksEnabled)
				{
					iMajorTickLength = (int)dMaxCustomTickLength;
				}
				else
				{
					iMajorTickLength = r_axisX.m_majorTickStyle.m_iLineLength;
				}
			}
			if (r_axisX.m_minorTickStyle != null)
				iMinorTickLength = r_axisX.m_minorTickStyle.m_iLineLength;
			// Axis position counter
			int iMainAxisPosCounter = 0;
			// Offset of the axis line's top edge from fY: Top puts the whole thickness above fY,
			// Center half of it, Bottom none. Thickness 3 with Center gives (int)-1.5 = -1.
			if (r_axisX.m_enumAlignment == AlignmentVertical.Top)
				iMainAxisPosCounter = (int)(-r_axisX.m_dAxisThickness);
			else if (r_axisX.m_enumAlignment == AlignmentVertical.Center)
				iMainAxisPosCounter = (int)(-r_axisX.m_dAxisThickness / 2);

			// The axis area spans the plot width between the margins. With labels it is thickness
			// + 2 × gap + label height tall; for example, 3 + 2×2 + 12 = 19.
			r_axisX.m_rectAxisArea.X = m_iMarginLeft;
			r_axisX.m_rectAxisArea.Width = m_iChartWidth - m_iMarginLeft - m_iMarginRight;
			if (r_axisX.m_bLabelsVisible == true)
			{
				r_axisX.m_rectAxisArea.Height = (int)(r_axisX.m_dAxisThickness + 2 * r_axisX.m_dLabelTickGap + r_axisX.m_fLabelsHeight);
			}
			else
			{
				r_axisX.m_rectAxisArea.Height = (int)(r_axisX.m_dAxisThickness + r_axisX.m_dLabelTickGap);
			}
			// The area is never shorter than the longest major or minor tick.
			r_axisX.m_rectAxisArea.Height = Math.Max(r_axisX.m_rectAxisArea.Height, (float)iMajorTickLength);
			r_axisX.m_rectAxisArea.Height = Math.Max(r_axisX.m_rectAxisArea.Height, (float)iMinorTickLength);

			// Top Y of the major ticks. Center centres the tick on the axis line. Near makes the
			// tick end at the line's lower edge (fY + offset + thickness), so it points upward.
			// Far starts it at the line's top edge and points downward.
			float fMajorTickY = fY + iMainAxisPosCounter;
			if (r_axisX.m_majorTickStyle != null)
			{
				if (r_axisX.m_majorTickStyle.m_enumAlignment == Alignment.Center)
					fMajorTickY = fY - iMajorTickLength / 2 + iMainAxisPosCounter + (int)(r_axisX.m_dAxisThickness / 2);
				else if (r_axisX.m_majorTickStyle.m_enumAlignment == Alignment.Near)
					fMajorTickY = fY - iMajorTickLength + iMainAxisPosCounter + (int)r_axisX.m_dAxisThickness;
			}
			else
			{
				fMajorTickY = fY - iMajorTickLength + iMainAxisPosCounter;
			}
			// Moves the tick onto the pixel centre; the tick bottom follows from the shifted top.
			fMajorTickY += 0.5f;
			float fMajorTickYBottom = fMajorTickY + iMajorTickLength;

			// The label row sits above the tick top (Near) or below the tick bottom (Far),
			// separated by the label gap. Any other value keeps the row on fY.
			float fLabelsFixedPosY = fY;
			if (r_axisX.m_enumLabelsPos == Alignment.Near)
				fLabelsFixedPosY = fMajorTickY - iLabelsTickGap;
			if (r_axisX.m_enumLabelsPos == Alignment.Far)
				fLabelsFixedPosY = fMajorTickYBottom + iLabelsTickGap;
			// Y coordinate of the minor ticks
			float fMinorTickY = fY + iMainAxisPosCounter;
			// Minor ticks follow the same alignment rules as major ticks but get no half-pixel
			// shift.
			if (r_axisX.m_minorTickStyle != null)
			{
				if (r_axisX.m_minorTickStyle.m_enumAlignment == Alignment.Center)
					fMinorTickY = fY - iMinorTickLength / 2 + iMainAxisPosCounter + (int)(r_axisX.m_dAxisThickness / 2);
				else if (r_axisX.m_minorTickStyle.m_enumAlignment == Alignment.Near)
					fMinorTickY = fY - iMinorTickLength + iMainAxisPosCounter + (int)r_axisX.m_dAxisThickness;
			}
			float fMinorTickYBottom = fMinorTickY + iMinorTickLength;

			int iVertexIndex = 0;

			string strTickFormat;
			RenderableFontStyle drawFontStyle;

			// Index 0 takes the primary font style and division set, any other index takes the
			// secondary ones. If there is no secondary division and no custom ticks, p_dMajorTicks
			// stays null and no ticks, labels or grids are produced.
			if (n_iIndex == 0)
			{
				drawFontStyle = r_axisX.m_tickData.PrimaryFontStyle;
				if (r_axisX.m_bCustomTicksEnabled == false)
					p_dMajorTicks = r_axisX.m_tickData.PrimaryDivisions[r_axisX.m_iPrimaryDivisionIndex].Values;
			}
			else
			{
				drawFontStyle = r_axisX.m_tickData.SecondaryFontStyle;
				if (r_axisX.m_bCustomTicksEnabled == false)
				{
					if (r_axisX.m_tickData.SecondaryDivisions.Count > 0)
						p_dMajorTicks = r_axisX.m_tickData.SecondaryDivisions[r_axisX.m_iSecondaryDivisionIndex].Values;
				}
			}
			strTickFormat = drawFontStyle.FormatString;
			var fmtAxisLabels = drawFontStyle.ValueFormat;

			// The stored axis length also seeds the label overlap counter below.
			r_axisX.m_iAxisLength = r_axisX.CalculateAxisLength(false);

			bool bLogScale = r_axisX.m_scaleType == ScaleType.Logarithmic;

			int iLineLength = m_iChartWidth - m_iMarginLeft - m_iMarginRight;
			float fGridLinesStart = m_iMarginLeft;
			float fGridLinesEnd = m_iChartWidth - m_iMarginRight;

			// Inside a scale break, the grid range shrinks to the break's clip rectangle: the
			// start is its left edge, and the end is the smaller of the plot's right edge and the
			// clip's right edge + 0.5. The line length follows from both.
			if (r_scaleBreak != null)
			{
				fGridLinesStart = (int)r_scaleBreak.ClipRect.Left;
				fGridLinesEnd = (int)(fGridLinesEnd < r_scaleBreak.ClipRect.Right ? fGridLinesEnd : r_scaleBreak.ClipRect.Right + 0.5f);

				iLineLength = (int)(fGridLinesEnd - fGridLinesStart);
			}

			int iMajorVertexCount = 0;
			if (p_dMajorTicks != null)
				iMajorVertexCount = p_dMajorTicks.Length;
			// Two vertices per major tick (top, bottom), so tick i uses indices 2i and 2i+1. Later
			// code relies on this layout when it steps through the array.
			PointFloat[] vertices = new PointFloat[iMajorVertexCount * 2];

			PointFloat vFrom = new PointFloat();

			// Tick labels use the axis label font at 90 percent of its size.
			RenderableFont renderableTickFont =
				new RenderableFont(
					r_axisX.m_labelsFont,
					r_axisX.m_labelsFont.FontSize * 0.9f);
			var labelsColor = r_axisX.m_labelsColor;
			RectangleRD r_sizeF = RectangleRD.Empty;
			float fLabelGap = 0;
			int iLabelGapID = 0;

			int iTickCount = 0;

			if (strTickFormat != drawFontStyle.FormatString)
				strTickFormat = drawFontStyle.FormatString;
			if (fmtAxisLabels != drawFontStyle.ValueFormat)
				fmtAxisLabels = drawFontStyle.ValueFormat;

			// Besides returning the labelling stride, this fills fLabelGap and iLabelGapID, which
			// the loop uses to estimate each label's pixel width.
			int iLabelEveryNthTick = CalculateLabelScaling(
				r_axisX,
				dMin,
				dMax,
				strTickFormat,
				fmtAxisLabels,
				p_dMajorTicks,
				iMajorVertexCount,
				renderableTickFont,
				MeasureDrawStringWidthAndHeightF,
				ref fLabelGap,
				ref iLabelGapID);

			// Holds the edge of the last placed label: its right edge normally, its left edge when
			// reversed. It starts half an axis length outside the plot so the first candidate
			// always passes the overlap test.
			int iLabelPosCounter = -r_axisX.m_iAxisLength / 2;

			if (r_axisX.m_bReversed == true)
			{
				if (r_scaleBreak != null)
				{
					iLabelPosCounter = (int)(r_scaleBreak.ClipRect.Right + r_axisX.m_iAxisLength / 2);
				}
				else
				{
					iLabelPosCounter = m_iChartWidth + r_axisX.m_iAxisLength / 2;
				}
			}

			// Custom ticks without division reduction get a label on every in-range tick, with no
			// overlap check.
			bool bForceDisplayOnce = r_axisX.m_bCustomTicksEnabled && !r_axisX.m_bDivisionReduction;

			// Minimum pixel gap required between neighbouring labels.
			int iLabelPaddingWidth = 4;
			var iPixelOffset = drawFontStyle.PixelOffset;

			double fromViewPort = 0;
			double toViewPort = 0;

			// Only the log scale needs the view bounds converted. For a linear scale both stay 0
			// when passed to ValueToCoord.
			if (bLogScale)
			{
				fromViewPort = r_axisX.ToLogValue(dMin);
				toViewPort = r_axisX.ToLogValue(dMax);
			}

			bool bLabelsEndPoint;

			for (int i = 0; i < iMajorVertexCount; i++)
			{
				double dMajorTickValue = p_dMajorTicks[i];
				// Pixel X of the tick inside the grid range, rounded to a whole pixel for both the
				// vertices and the overlap tests.
				float fEndPointLabel = (float)r_axisX.ValueToCoord(
					dMin,
					fromViewPort,
					toViewPort,
					dMajorTickValue,
					iPixelOffset,
					iLineLength,
					fGridLinesStart,
					fGridLinesEnd);
				int iPointViewEndPointLabel = MathRoutines.RoundToInt(fEndPointLabel);
				vertices[iVertexIndex].X = iPointViewEndPointLabel;
				vertices[iVertexIndex].Y = fMajorTickY;
				vertices[iVertexIndex + 1].X = iPointViewEndPointLabel;
				// A custom tick is shortened from its bottom end to its own length. With a longest
				// length of 10 and this tick's 6, the bottom becomes top + 10 − 4 = top + 6.
				if (r_axisX.m_bCustomTicksEnabled &&
					customMajorTickLengths.Length > 0)
				{
					vertices[iVertexIndex + 1].Y = fMajorTickYBottom - (iMajorTickLength - (float)customMajorTickLengths[i]);
				}
				else
				{
					vertices[iVertexIndex + 1].Y = fMajorTickYBottom;
				}

				// Create a label for each tick containing axis string
				if (bLabels && r_axisX.m_bLabelsVisible &&
					dMin <= dMajorTickValue &&
					dMajorTickValue <= dMax)
				{
					// Counts every labelled in-range tick, even those later dropped for overlap.
					// The end point threshold below compares against this count.
					iTickCount++;

					// Custom label text wins over the formatted value; an empty result yields no
					// label for this tick.
					string strLabelTemp = r_axisX.GetCustomLabelText(dMajorTickValue);
					if (string.IsNullOrEmpty(strLabelTemp))
						strLabelTemp = r_axisX.FormatAxisValue(dMajorTickValue,
							fmtAxisLabels, strTickFormat, true);
					if (!string.IsNullOrEmpty(strLabelTemp))
					{
						int iLabelTextWidth;
						// Estimated label width = characters × iLabelGapID / fLabelGap. For
						// example, 5 characters with 30 and 5 give 30 px, half width 15. A zero
						// gap gives width 0, which suppresses the label.
						if (fLabelGap > 0)
						{
							iLabelTextWidth = (int)((float)strLabelTemp.Length * (float)iLabelGapID / fLabelGap);
						}
						else
						{
							iLabelTextWidth = 0;
						}
						if (iLabelTextWidth > 0)
						{
							int iLabelWidth = iLabelTextWidth / 2;
							bool bLabel = false;
							// For custom ticks, the first tick is always labelled. Later ticks
							// must clear the previous label's edge plus the padding, with one
							// extra pixel of tolerance compared with the regular path.
							if (r_axisX.m_bCustomTicksEnabled == true)
							{
								if (bForceDisplayOnce)
								{
									bLabel = true;
								}
								else if (i == 0)
								{
									bLabel = true;
								}
								else if (r_axisX.m_bReversed == true)
								{
									if (iPointViewEndPointLabel + iLabelWidth + iLabelPaddingWidth < iLabelPosCounter + 1)
									{
										bLabel = true;
									}
								}
								else
								{
									if (iLabelPosCounter - 1 < iPointViewEndPointLabel - iLabelWidth - iLabelPaddingWidth)
									{
										bLabel = true;
									}
								}
								// A placed label moves the counter to its far edge: its left edge
								// when reversed, its right edge otherwise.
								if (bLabel == true)
								{
									if (r_axisX.m_bReversed == true)
									{
										iLabelPosCounter = iPointViewEndPointLabel - iLabelWidth;
									}
									else
									{
										iLabelPosCounter = iPointViewEndPointLabel + iLabelWidth;
									}
								}
							}
							else if (bForceDisplayOnce || (i % iLabelEveryNthTick == 0) ||
								(i == iMajorVertexCount - 1 && iLabelEveryNthTick == 1))
							{
								// Regular ticks are candidates only on every nth index, plus the
								// last tick when every tick is labelled. Candidates are then
								// subject to the same overlap test.
								if (bForceDisplayOnce)
								{
									bLabel = true;
									if (r_axisX.m_bReversed == true)
									{
										iLabelPosCounter = iPointViewEndPointLabel - iLabelWidth;
									}
									else
									{
										iLabelPosCounter = iPointViewEndPointLabel + iLabelWidth;
									}
								}
								else if (r_axisX.m_bReversed == true)
								{
									if (iPointViewEndPointLabel + iLabelWidth + iLabelPaddingWidth < iLabelPosCounter)
									{
										bLabel = true;
										iLabelPosCounter = iPointViewEndPointLabel - iLabelWidth;
									}
								}
								else
								{
									// Example: previous right edge 100, tick at 130 with half
									// width 15 gives a left edge of 115; minus padding 4 is 111,
									// which is greater than 100, so the label is shown and the
									// counter becomes 145.
									if (iLabelPosCounter < iPointViewEndPointLabel - iLabelWidth - iLabelPaddingWidth)
									{
										bLabel = true;
										iLabelPosCounter = iPointViewEndPointLabel + iLabelWidth;
									}
								}
							}
							// The label is queued only if its tick lies within the grid range,
							// allowing one pixel of tolerance on either side.
							if (bLabel == true &&
								fGridLinesStart <= iPointViewEndPointLabel + 1 &&
								iPointViewEndPointLabel - 1 <= fGridLinesEnd)
							{
								vFrom.X = iPointViewEndPointLabel;
								vFrom.Y = MathRoutines.RoundToInt(fLabelsFixedPosY);
								if (r_axisX.m_bLabelsVisible)
								{
									// Text is centred horizontally on the tick. The vertical
									// alignment reuses the label position value cast to
									// LabelTextAlignment. r_sizeF is passed by ref and later
									// reused for the log minor labels.
									r_listAxisLabels.Add(
										new RenderableAxisTick(
											r_axisX.m_majorTickStyle,
											r_axisX.m_title, strLabelTemp, vFrom,
											renderableTickFont, labelsColor,
											LabelTextAlignment.Center,
											(LabelTextAlignment)r_axisX.m_enumLabelsPos,
											r_axisX.m_dLabelsAngle,
											ref r_sizeF));
								}
							}
						}
					}
				}
				iVertexIndex += 2;
			}

			// End point labels are allowed while fewer labelled ticks than the threshold exist; a
			// threshold below 0 always allows them. Threshold 3 with 2 ticks allows them.
			bLabelsEndPoint = r_axisX.m_iEndPointMajorTickThreshold > -1
				? iTickCount < r_axisX.m_iEndPointMajorTickThreshold
				: true;

			#region End point labels
			if (bLabels == true && r_axisX.m_bLabelsVisible == true
				&& r_axisX.m_bEndPointLabelsVisible == true && bLabelsEndPoint)
			{
				//Draw minimum auxiliary label
				if (iTickCount == 0 ||
					dMin < p_dMajorTicks[0])
				{
					// Reached when no tick was labelled or dMin lies before the first tick.
					// p_dMajorTicks[0] is read only when the count is non-zero, which implies a
					// non-empty array. The first queued label, or index −1 with null, goes to
					// DrawEdgeLabel.
					int iListIndex = r_listAxisLabels.Count > 0 ? 0 : -1;
					RenderableAxisTick newtick = iListIndex >= 0
						? r_listAxisLabels[iListIndex]
						: null;

					DrawEdgeLabel(
						dMin,
						newtick, iListIndex,
						(d1, d2, d3, d4) =>
						{
							// True when d1 and d2 differ by less than d3. Otherwise false when d3
							// differs from d4. Otherwise true only if d2's fraction is at least
							// 0.5; for example, 7.6 yields true.
							if (Math.Abs(d1 - d2) < d3)
								return true;

							if (0 < Math.Abs(d3 - d4))
								return false;
							if ((d2 - (int)d2) * 100 >= 50)
								return true;
							return false;
						},
						ref r_listAxisLabels);
				}

				//Draw maximum auxiliary label
				if (iTickCount == 0 ||
					dMax > p_dMajorTicks[p_dMajorTicks.Length - 1])
				{
					// The maximum label is checked against the last queued label, or −1 when the
					// list is empty.
					int iListIndex = r_listAxisLabels.Count - 1;
					RenderableAxisTick newtick = iListIndex >= 0
							? r_listAxisLabels[iListIndex]
							: null;

					DrawEdgeLabel(
						dMax,
						newtick, iListIndex,
						(d1, d2, d3, d4) =>
						{
							// Mirror of the minimum test: closeness is measured between d1 and d4,
							// d3 is compared with d2, and d1's fraction must be at most 0.5.
							if (Math.Abs(d1 - d4) < d3)
								return true;

							if (0 < Math.Abs(d3 - d2))
								return false;
							if ((d1 - (int)d1) * 100 <= 50)
								return true;
							return false;
						},
						ref r_listAxisLabels);
				}
			}
			#endregion

			#region Minor grid & ticks
			PointFloat[] verticesMinor = null;
			double[] customMinorTickRotations = null;

			// Minor vertices are built only when a minor grid or minor ticks are visible and major
			// ticks exist. The log path derives them from the major vertices and also returns
			// rotations; the linear path derives them from the tick values.
			if ((r_axisX.m_minorGrid != null && r_axisX.m_minorGrid.m_bVisible == true)
				|| (r_axisX.m_minorTickStyle != null && r_axisX.m_minorTickStyle.m_bVisible == true))
			{
				if (iMajorVertexCount > 0)
				{
					if (bLogScale)
					{
						verticesMinor = CreateLogMinorTickVertices(vertices,
							p_dMajorTicks, true, r_axisX.m_iMinorDivCount, (float)fMinorTickY, (float)fMinorTickYBottom,
							fGridLinesStart, fGridLinesEnd, r_axisX.m_bReversed, r_axisX.m_dLogBase, r_axisX, out customMinorTickRotations);
					}
					else
					{
						verticesMinor = CreateMinorTickVertices(p_dMajorTicks, r_axisX,
							dMin, dMax, iPixelOffset, iLineLength,
							(float)fMinorTickY, (float)fMinorTickYBottom,
							fGridLinesStart, fGridLinesEnd);
					}
				}
			}
			// Extra log-scale labels at minor ticks are added only when few labels are queued
			// (count at most the threshold) and end point labels are shown. They use the same
			// label row.
			if (bLabels && bLogScale && verticesMinor != null && verticesMinor.Length > 0 &&
				r_listAxisLabels.Count <= r_axisX.m_iEndPointMajorTickThreshold && r_axisX.m_bEndPointLabelsVisible)
			{
				vFrom.Y = fLabelsFixedPosY;
				AddLogMinorTickLabels(fmtAxisLabels, vFrom, renderableTickFont, labelsColor, r_sizeF,
					2, vertices, verticesMinor,
					customMinorTickRotations,
					r_listAxisLabels, r_axisX, r_axisX.m_title,
					LabelTextAlignment.Center, (LabelTextAlignment)r_axisX.m_enumLabelsPos);
			}

			// Twice the major tick count, because of the two-vertices-per-tick layout.
			int iMajorVerticesCount = vertices.Length;

			#endregion

			#region Grids
			// Strips are built only for the axis chosen by the layout's grid axis index, when
			// grids are requested and the strip mode includes X.
			if (r_axisLayout != null
				&& iAxisIndex == r_axisLayout.m_iXGridAxisIndex
				&& bGrids == true)
			{
				if (r_axisLayout.m_axisGridStrips == XYAxisGridStrips.Both
					|| r_axisLayout.m_axisGridStrips == XYAxisGridStrips.X)
				{
					if (r_axisX.m_bCustomTicksEnabled == true)
					{
						// Custom ticks are taken in pairs (0–1, 2–3, …), because the body's i++
						// plus the loop's i++ advance by two. With an odd count the last tick is
						// unpaired and produces no strip.
						int iCount = r_axisX.m_customTicks.Count;

						if (iCount > 1)
						{
							m_listGridStripRegions.Clear();

							for (int i = 0; i < iCount; i++)
							{
								CustomAxisTick ta = r_axisX.m_customTicks[i];
								// Unlike the label loop, these conversions always pass
								// log-converted bounds, whatever the scale type.
								float fpixel = MathRoutines.RoundToInt((float)r_axisX.ValueToCoord(
									dMin,
									r_axisX.ToLogValue(dMin),
									r_axisX.ToLogValue(dMax),
									ta.m_dValue,
									iPixelOffset,
									iLineLength,
									fGridLinesStart,
									fGridLinesEnd));

								i++;
								if (i < iCount)
								{
									CustomAxisTick tan = r_axisX.m_customTicks[i];
									float fpixeln = MathRoutines.RoundToInt((float)r_axisX.ValueToCoord(
										dMin,
										r_axisX.ToLogValue(dMin),
										r_axisX.ToLogValue(dMax),
										tan.m_dValue,
										iPixelOffset,
										iLineLength,
										fGridLinesStart,
										fGridLinesEnd));

									float fMinPixel = 0;
									float fMaxPixel = 0;
									bool bDraw = false;
									// A strip is drawn only if at least one pair member is a
									// current major tick. A missing end is replaced by the axis
									// minimum or maximum.
									if (ArrayTools.Contains(p_dMajorTicks, ta.m_dValue) &&
										ArrayTools.Contains(p_dMajorTicks, tan.m_dValue))
									{
										fMinPixel = fpixel;
										fMaxPixel = fpixeln;
										bDraw = true;
									}
									else if (ArrayTools.Contains(p_dMajorTicks, ta.m_dValue) &&
										!ArrayTools.Contains(p_dMajorTicks, tan.m_dValue))
									{
										fMinPixel = fpixel;
										fMaxPixel = MathRoutines.RoundToInt((float)r_axisX.ValueToCoord(
											dMin,
											r_axisX.ToLogValue(dMin),
											r_axisX.ToLogValue(dMax),
											r_axisX.m_dMaximum,
											iPixelOffset, iLineLength,
											fGridLinesStart, fGridLinesEnd));
										bDraw = true;
									}
									else if (!ArrayTools.Contains(p_dMajorTicks, ta.m_dValue) &&
										ArrayTools.Contains(p_dMajorTicks, tan.m_dValue))
									{
										fMinPixel = MathRoutines.RoundToInt((float)r_axisX.ValueToCoord(
											dMin,
											r_axisX.ToLogValue(dMin),
											r_axisX.ToLogValue(dMax),
											r_axisX.m_dMinimum,
											iPixelOffset, iLineLength,
											fGridLinesStart, fGridLinesEnd));
										fMaxPixel = fpixeln;
										bDraw = true;
									}

									if (bDraw == true)
									{
										RectangleRD r_region;
										r_region = new RectangleRD();
										// Strips span the full plot height between the top and
										// bottom margins.
										r_region.Y = m_iMarginTop;
										r_region.Height = m_iChartHeight - m_iMarginBottom - m_iMarginTop;
										r_region.Width = Math.Abs(fMinPixel - fMaxPixel);
										r_region.X = Math.Min(fMinPixel, fMaxPixel);
										m_listGridStripRegions.Add(r_region);
									}
								}
							}
						}
					}
					else
					{
						// Needs at least two ticks. A NaN or zero reference is replaced by the
						// first non-zero tick value, if any.
						if (iMajorVerticesCount > 2)
						{
							int iPercent = 0;
							int iTickValueCount = p_dMajorTicks.Length;
							while ((ChartTools.IsNaN(r_axisX.m_dGridStripReference)
									|| r_axisX.m_dGridStripReference == 0)
								   && iPercent < iTickValueCount)
								r_axisX.m_dGridStripReference = p_dMajorTicks[iPercent++];

							// The strip period is two tick spacings. If tick 0's phase within the
							// period differs from the reference's by more than 1/8 period, strips
							// start at tick 1 (vertex 2). For example, ticks 10, 20, … with
							// reference 0: |10 − 0| = 10 > 2.5, so strips start at 20. The
							// reference is then set to the starting tick, which keeps the phase
							// across redraws.
							double dGridStrips = (p_dMajorTicks[1] - p_dMajorTicks[0]) * 2;
							int iIdx = 0;
							if (dGridStrips / 8 < Math.Abs(Math.Abs(p_dMajorTicks[0]
								% dGridStrips) - Math.Abs(r_axisX.m_dGridStripReference % dGridStrips)))
							{
								r_axisX.m_dGridStripReference = p_dMajorTicks[1];
								iIdx = 2;
							}
							else
							{
								r_axisX.m_dGridStripReference = p_dMajorTicks[0];
							}
							RectangleRD r_region;
							r_region = new RectangleRD();
							r_region.Y = m_iMarginTop;
							r_region.Height = m_iChartHeight - m_iMarginBottom - m_iMarginTop;
							int iGridStripOffset = iIdx;

							m_listGridStripRegions.Clear();
							float fPositionMin = (int)fGridLinesStart;
							float fPositionMax = (int)fGridLinesEnd;

							int iVertexCount = vertices.Length;

							// The region starts at tick 1 with width 0, only to satisfy the loop's
							// first bounds test. fStripWidth1 is one tick spacing in pixels.
							r_region.X = vertices[2].X;
							float fStripWidth1 = Math.Abs(vertices[0].X - vertices[2].X);
							float fDirection = r_axisX.m_bReversed ? -1 : 1;

							// Each pass advances 4 vertices (two ticks) and fills one spacing,
							// leaving every other spacing empty. Past the array end, the right
							// edge is extrapolated from the last strip and one spacing (times the
							// direction when reversed).
							for (; fPositionMin <= r_region.X + r_region.Width && fPositionMax >= r_region.X
									&& iGridStripOffset <= iVertexCount + 2; iGridStripOffset += 4)
							{
								float fMinPixel = 0;
								float fMaxPixel = 0;

								fMaxPixel = (iGridStripOffset < iVertexCount
												? vertices[iGridStripOffset].X
													: r_region.X + (r_region.Width + (2 * fStripWidth1)) * fDirection);

								fMinPixel = (iGridStripOffset < 2 || iGridStripOffset > iVertexCount
												? fMaxPixel - fStripWidth1 * fDirection
												: vertices[iGridStripOffset - 2].X);

								r_region.Width = Math.Abs(fMaxPixel - fMinPixel);
								r_region.X = Math.Min(fMinPixel, fMaxPixel);

								m_listGridStripRegions.Add(r_region);
							}
						}
					}

					if (0 < m_listGridStripRegions.Count)
					{
						// The current clip is saved, replaced by the scale break rectangle or the
						// plot rectangle while all strips are filled in the strip colour, then
						// restored.
						RectangleRD rectRegionNew = m_renderer.GetClip();
						if (r_scaleBreak != null)
						{
							m_renderer.SetClip(r_scaleBreak.ClipRect);
						}
						else
						{
							m_renderer.SetClip(
								new RectangleRD(
									(float)m_iMarginLeft,
									(float)m_iMarginTop,
									(float)iLineLength,
									(float)(m_iChartHeight - m_iMarginTop - m_iMarginBottom)));
						}
						RenderGeometry pathgeom = m_renderer.CreateRectanglesGeometry(
							m_listGridStripRegions.ToArray(),
							r_axisX.m_gridStripColor,
							r_axisX.m_gridStripColor,
							ColorConstants.None,
							0f,
							r_axisX.m_gridStripColor);
						m_renderer.DrawGeometry(pathgeom, true);
						m_renderer.SetClip(rectRegionNew);
						ResourceTools.SafeDispose(pathgeom);
					}
				}
			}

			if (bGrids)
			{
				#region Minor grid
				// The minor grid is drawn only for regular ticks, from the minor vertices clipped
				// to the grid range.
				if (r_axisX.m_minorGrid != null && r_axisX.m_minorGrid.m_bVisible == true && r_axisX.m_bCustomTicksEnabled == false)
				{
					LineStyle dashStyle = new LineStyle((IChartNode)null);
					dashStyle.m_enumAntiAliasing = LineAntialias.None;
					dashStyle.m_color = r_axisX.m_minorGrid.m_color;
					dashStyle.m_enumPattern = r_axisX.m_minorGrid.m_enumPattern;
					dashStyle.m_iPatternScale = r_axisX.m_minorGrid.m_iPatternScale;
					dashStyle.m_dWidth = 1;

					PointFloat[] lineMinor =
						ClipVertices(verticesMinor, fGridLinesStart, fGridLinesEnd);
					RenderGeometry gpathMinor =
						m_renderer.CreateLineGeometry(
							PrepareGridVertices(lineMinor, true, r_axisX.m_minorGrid),
							true, 1f,
							LineColorDefaults.Standard,
							1, HatchStyles.Min,
							r_axisX.m_minorGrid.m_color.ToArgb(),
							MaterialLightingMode.Diffuse,
							true, false);

					// Inside a scale break, a stencil from the break's clip rectangle limits the
					// grid to it; the stencil is released after drawing.
					if (r_scaleBreak != null)
					{
						RenderGeometry gradientBg =
							m_renderer.CreateGradientRectangle(
								r_scaleBreak.ClipRect,
								0,
								ColorRD.White,
								ColorRD.White,
								0);
						m_renderer.WriteStencil(gradientBg);
						m_renderer.ApplyStencil();
						gradientBg.Dispose();
					}

					m_renderer.DrawGeometry(gpathMinor, true);

					gpathMinor.Dispose();
					dashStyle.Dispose();

					if (r_scaleBreak != null)
					{
						m_renderer.ReleaseStencil();
					}
				}
				#endregion
				#region Major grid
				if (r_axisX.m_majorGrid != null && r_axisX.m_majorGrid.m_bVisible == true)
				{
					// The clip range is half a pixel wider on each side than the one used for the
					// minor grid.
					PointFloat[] lineMajor = ClipVertices(
					  vertices,
					  fGridLinesStart - 0.5f,
					  fGridLinesEnd + 0.5f);

					LineStyle dashStyle = new LineStyle((IChartNode)null);
					dashStyle.m_enumAntiAliasing = LineAntialias.None;
					dashStyle.m_color = r_axisX.m_majorGrid.m_color;
					dashStyle.m_enumPattern = r_axisX.m_majorGrid.m_enumPattern;
					dashStyle.m_iPatternScale = r_axisX.m_majorGrid.m_iPatternScale;
					dashStyle.m_dWidth = 1;

					RenderGeometry gpathMajor;
					// Custom ticks get per-line rotations from GetCustomGridRotations; regular
					// ticks use plain styled lines.
					if (r_axisX.m_bCustomTicksEnabled == true)
					{
						int[] iRotationList = r_axisX.GetCustomGridRotations(
							vertices,
							customMajorTickRotations,
							p_bMajorLabelVisible, m_viewXY,
							m_iChartHeight, m_iChartWidth, r_axisX.m_majorGrid);

						gpathMajor = m_renderer.CreateRotatedLineGeometry(
							PrepareLineVertices(lineMajor, true),
							true,
							dashStyle,
							false,
							iRotationList);
					}
					else
					{
						gpathMajor = m_renderer.CreateStyledLineGeometry(
						  PrepareLineVertices(lineMajor, true),
						  true,
						  dashStyle,
						  false);
					}

					if (r_scaleBreak != null)
					{
						RenderGeometry gradientBg =
							m_renderer.CreateGradientRectangle(
								r_scaleBreak.ClipRect,
								0,
								ColorRD.White,
								ColorRD.White,
								0);
						// The stencil is cleared before it is written here, which the minor grid
						// path does not do.
						m_renderer.ClearStencil();
						m_renderer.WriteStencil(gradientBg);
						m_renderer.ApplyStencil();
						gradientBg.Dispose();
					}

					m_renderer.DrawGeometry(gpathMajor, true);
					ResourceTools.SafeDispose(gpathMajor);
					if (r_scaleBreak != null)
					{
						m_renderer.ReleaseStencil();
					}

					dashStyle.Dispose();
				}
				#endregion
			}
			#endregion

			#region Ticks
			if (bLabels)
			{
				RectangleRD rectAxisLine = new RectangleRD();
				// Bottom puts the line's top edge at fY, Center straddles fY, and Top places the
				// line fully above it, matching the offset used for the ticks.
				if (r_axisX.m_enumAlignment == AlignmentVertical.Bottom)
					rectAxisLine.Y = fY;
				else if (r_axisX.m_enumAlignment == AlignmentVertical.Center)
					rectAxisLine.Y = (float)fY - (float)r_axisX.m_dAxisThickness / 2;
				else if (r_axisX.m_enumAlignment == AlignmentVertical.Top)
					rectAxisLine.Y = (float)fY - (float)r_axisX.m_dAxisThickness;

				rectAxisLine.Width = iLineLength;
				rectAxisLine.Height = (float)r_axisX.m_dAxisThickness;

				// Inside a scale break, the axis line starts at the break's left edge and is
				// trimmed to the grid end. The stencil covers the break's horizontal range over
				// the full chart height, and it stays active until after the ticks.
				if (r_scaleBreak != null)
				{
					rectAxisLine.X = r_scaleBreak.ClipRect.Left;
					if (fGridLinesEnd < rectAxisLine.Right)
					{
						rectAxisLine.Width = fGridLinesEnd - rectAxisLine.Left;
					}

					RectangleRD rClip = r_scaleBreak.ClipRect;
					rClip.Y = 0;
					rClip.Height = m_iChartHeight;

					RenderGeometry gradientBg =
						m_renderer.CreateGradientRectangle(
							rClip,
							0,
							ColorRD.White,
							ColorRD.White,
							0);

					m_renderer.WriteStencil(gradientBg);
					m_renderer.ApplyStencil();
					gradientBg.Dispose();
				}
				else
				{
					rectAxisLine.X = m_iMarginLeft;
				}
				// The drawn axis line rectangle is stored on the axis.
				r_axisX.m_rectAxisLine = rectAxisLine;
				m_renderer.FillRectangle(rectAxisLine, r_axisX.m_axisColor);

				// Minor ticks are drawn only for regular ticks and are clipped to the plot
				// margins; inside a break, the stencil limits them further.
				if (verticesMinor != null && verticesMinor.Length > 0 &&
					r_axisX.m_minorTickStyle != null && r_axisX.m_minorTickStyle.m_bVisible
					== true && r_axisX.m_bCustomTicksEnabled == false)
				{
					PointFloat[] lineTickMinor = ClipVertices(verticesMinor, m_iMarginLeft,
						m_iChartWidth - m_iMarginRight);

					RenderGeometry gpathMinor = m_renderer.CreateLineGeometry(
						lineTickMinor,
						true, 1f, LineColorDefaults.Standard, 1,
						HatchStyles.Min, r_axisX.m_minorTickStyle.m_color.ToArgb(), MaterialLightingMode.Diffuse, true, false);

					m_renderer.DrawGeometry(gpathMinor, true);
					gpathMinor.Dispose();
				}
				if (vertices != null && vertices.Length > 0 &&
					r_axisX.m_majorTickStyle != null && r_axisX.m_majorTickStyle.m_bVisible
					== true)
				{
					LineStyle dashStyle = new LineStyle((IChartNode)null);
					dashStyle.m_enumAntiAliasing = LineAntialias.None;
					dashStyle.m_color = r_axisX.m_majorTickStyle.m_color;
					dashStyle.m_enumPattern = LinePattern.Solid;
					dashStyle.m_iPatternScale = 1;
					dashStyle.m_dWidth = 1;
					RenderGeometry gpath = null;

					PointFloat[] lineTickMajor = ClipVertices(vertices, m_iMarginLeft,
						m_iChartWidth - m_iMarginRight);
					// Custom ticks are built by CreateRotatedTickGeometry, which fills gpath
					// through ref using the per-tick rotations. Regular ticks use a line geometry
					// in the tick style colour.
					if (r_axisX.m_bCustomTicksEnabled == true)
					{
						m_renderer.CreateRotatedTickGeometry(
							lineTickMajor,
							true, 1f,
							LineColorDefaults.Standard, 1,
							HatchStyles.Min, 0,
							MaterialLightingMode.Diffuse,
							true,
							false,
							customMajorTickRotations,
							ref gpath);
					}
					else
					{
						gpath = m_renderer.CreateLineGeometry(
							lineTickMajor,
							true, 1f, LineColorDefaults.Standard, 1,
							HatchStyles.Min, r_axisX.m_majorTickStyle.m_color.ToArgb(), MaterialLightingMode.Diffuse, true, false);
					}
					m_renderer.DrawGeometry(gpath, true);

					dashStyle.Dispose();
					if (gpath != null)
					{
						gpath.Dispose();
					}
				}

				if (r_scaleBreak != null)
				{
					m_renderer.ReleaseStencil();
				}

				// The break marker is drawn only when the axis has breaks for this index, a break
				// is active with a valid entry index, and its style is not None.
				if (r_axisX.HasScaleBreaks(n_iIndex) == true && r_scaleBreak != null && r_scaleBreak.EntryIndex >= 0)
				{
					ScaleBreak r_breakStyle = r_axisX.m_scaleBreaks[r_scaleBreak.EntryIndex];

					if (r_breakStyle.m_style != ScaleBreakStyle.None)
					{
						DrawAxisScaleBreak(
							r_axisX,
							r_scaleBreak,
							r_breakStyle);
					}
				}
			}
			#endregion
			#region Axis titles and units
			if (bTitle == true)
			{
				// With title auto placement on, the title and units are shifted by the space taken
				// by the axis, ticks and labels, and their distance from the axis is zeroed only
				// while the renderable is built.
				float fAxisTitleUnitsYPosition = fY;
				bool bGrayout = false;

				if (r_axisLayout != null)
					bGrayout = r_axisLayout.m_bXAxisTitleAutoplacement;
				int iTemp2 = 0;
				int iTemp3 = 0;
				int iTemp4 = 0;
				// Part of each tick that hangs below the axis line: the full length for Far, half
				// for Center, none for Near. Major 8 Far and minor 4 Center give 8 and 2, so
				// iTemp2 is 8.
				if (r_axisX.m_majorTickStyle != null && r_axisX.m_majorTickStyle.m_bVisible == true)
				{
					if (r_axisX.m_majorTickStyle.Alignment == Alignment.Far)
						iTemp3 = r_axisX.m_majorTickStyle.m_iLineLength;
					else if (r_axisX.m_majorTickStyle.Alignment == Alignment.Center)
						iTemp3 = r_axisX.m_majorTickStyle.m_iLineLength / 2;
					else
						iTemp3 = 0;
				}
				if (r_axisX.m_minorTickStyle != null && r_axisX.m_minorTickStyle.m_bVisible == true)
				{
					if (r_axisX.m_minorTickStyle.Alignment == Alignment.Far)
						iTemp4 = r_axisX.m_minorTickStyle.m_iLineLength;
					else if (r_axisX.m_minorTickStyle.Alignment == Alignment.Center)
						iTemp4 = r_axisX.m_minorTickStyle.m_iLineLength / 2;
					else
						iTemp4 = 0;
				}
				iTemp2 = Math.Max(iTemp3, iTemp4);
				if (r_axisX.m_title != null && r_axisX.m_title.m_bVisible == true)
				{
					int iOldTitleDistance = r_axisX.m_title.m_iDistanceFromAxis;
					if (bGrayout == true)
					{
						// Example: thickness 2, overhang 8, gap 3 and title spacing 5 give 16,
						// plus label height 12 gives 28. Top then moves the title to fY + 28 −
						// text height, and Bottom to fY − 28.
						int iAxisSpace = (int)(Math.Max(r_axisX.m_dAxisThickness, iTemp2) + r_axisX.m_dLabelTickGap + r_axisX.m_iTitleSpacing);
						if (r_axisX.m_bLabelsVisible == true)
							iAxisSpace += (int)r_axisX.m_fLabelsHeight;

						if (r_axisX.m_title.m_enumVertAlign == XAxisTitleAlignmentVertical.Top)
						{
							fAxisTitleUnitsYPosition = fAxisTitleUnitsYPosition + iAxisSpace
								- r_axisX.m_title.m_iTextHeight;
						}
						else if (r_axisX.m_title.m_enumVertAlign == XAxisTitleAlignmentVertical.Bottom)
						{
							fAxisTitleUnitsYPosition = fAxisTitleUnitsYPosition - iAxisSpace;
						}
						r_axisX.m_title.m_iDistanceFromAxis = 0;
					}
					RenderableAxisTick renderableTitle =
						ToRenderableAxisTitle(
							r_axisX, r_axisX.m_title,
							fAxisTitleUnitsYPosition,
							ref r_listTitleRenderable, false);

					r_axisX.m_title.m_iDistanceFromAxis = iOldTitleDistance;

					// The title background is sized with the title font at 90 percent, the same
					// scaling used for the tick labels.
					RenderableFont r_titleFont = new RenderableFont(
						r_axisX.m_title.m_font,
						r_axisX.m_title.m_font.FontSize * 0.9f);

					renderableTitle.TextBounds =
						MeasureDrawStringWidthAndHeightF(
							r_axisX.m_title.m_strTitleText, r_titleFont);

					// The centre point returned here places the background rectangle symmetrically
					// around the text.
					PointFloat titleVFrom = CalculateTextPosition(
						renderableTitle,
						MeasureDrawStringWidthAndHeightF);

					// m_rectTitle holds the measured size only while the background is drawn, and
					// is restored afterwards.
					RectangleRD titleOldRect = r_axisX.m_title.m_rectTitle;
					r_axisX.m_title.m_rectTitle = MeasureDrawStringWidthAndHeightF(
						r_axisX.m_title.m_strTitleText, r_titleFont);
					RectangleRD titleRect = new RectangleRD(
						titleVFrom.X - r_axisX.m_title.m_rectTitle.Width / 2,
						titleVFrom.Y - r_axisX.m_title.m_rectTitle.Height / 2,
						r_axisX.m_title.m_rectTitle.Width,
						r_axisX.m_title.m_rectTitle.Height);

					DrawTitleBackground(
						titleRect,
						new PointFloat(0.5f, 0.5f),
						r_axisX.m_title.m_fill,
						false,
						RectangleRD.Empty,
						r_axisX.m_title.m_dAngle,
						r_axisX.m_title.m_border.m_style,
						(float)r_axisX.m_title.m_border.m_dWidth,
						r_axisX.m_title.m_border.m_color,
						r_axisX.m_title.m_border.m_colorSecondary);

					r_axisX.m_title.m_rectTitle = titleOldRect;
				}

				if (r_axisX.m_units != null && r_axisX.m_units.m_bVisible == true)
				{
					// Units restart from fY, independent of any title shift. For Top they add the
					// space without subtracting the text height, unlike the title.
					fAxisTitleUnitsYPosition = fY;
					int iOldDistanceFromAxis = r_axisX.m_units.m_iDistanceFromAxis;
					if (bGrayout == true)
					{
						int iAxisSpace = (int)(Math.Max(r_axisX.m_dAxisThickness, iTemp2) + r_axisX.m_dLabelTickGap + r_axisX.m_iUnitsSpacing);
						if (r_axisX.m_bLabelsVisible == true)
							iAxisSpace += (int)r_axisX.m_fLabelsHeight;

						if (r_axisX.m_units.m_enumVertAlign == XAxisTitleAlignmentVertical.Top)
						{
							fAxisTitleUnitsYPosition = fAxisTitleUnitsYPosition + iAxisSpace;
						}
						else if (r_axisX.m_units.m_enumVertAlign == XAxisTitleAlignmentVertical.Bottom)
						{
							fAxisTitleUnitsYPosition = fAxisTitleUnitsYPosition - iAxisSpace;
						}
						r_axisX.m_units.m_iDistanceFromAxis = 0;
					}
					RenderableAxisTick renderableUnits =
						ToRenderableAxisTitle(
							r_axisX, r_axisX.m_units,
							fAxisTitleUnitsYPosition,
							ref r_listTitleRenderable, true);

					r_axisX.m_units.m_iDistanceFromAxis = iOldDistanceFromAxis;

					RenderableFont r_unitFont = new RenderableFont(
						r_axisX.m_units.m_font,
						r_axisX.m_units.m_font.FontSize * 0.9f);

					// Units are measured, positioned and backed exactly like the title, with
					// m_rectTitle swapped temporarily in the same way.
					renderableUnits.TextBounds =
						MeasureDrawStringWidthAndHeightF(
						r_axisX.m_units.m_strTitleText, r_unitFont);
					PointFloat titleVFrom = CalculateTextPosition(
						renderableUnits,
						MeasureDrawStringWidthAndHeightF);

					RectangleRD titleOldRect = r_axisX.m_units.m_rectTitle;
					r_axisX.m_units.m_rectTitle = MeasureDrawStringWidthAndHeightF(
					  r_axisX.m_units.m_strTitleText, r_unitFont);
					RectangleRD titleRect = new RectangleRD(
						titleVFrom.X - r_axisX.m_units.m_rectTitle.Width / 2,
						titleVFrom.Y - r_axisX.m_units.m_rectTitle.Height / 2,
						r_axisX.m_units.m_rectTitle.Width,
						r_axisX.m_units.m_rectTitle.Height);

					DrawTitleBackground(
						titleRect,
						new PointFloat(0.5f, 0.5f),
						r_axisX.m_units.m_fill,
						false,
						RectangleRD.Empty,
						r_axisX.m_units.m_dAngle,
						r_axisX.m_units.m_border.m_style,
						(float)r_axisX.m_units.m_border.m_dWidth,
						r_axisX.m_units.m_border.m_color,
						r_axisX.m_units.m_border.m_colorSecondary);

					r_axisX.m_units.m_rectTitle = titleOldRect;
				}
			}
			#endregion
		}
		#endregion
	}
}

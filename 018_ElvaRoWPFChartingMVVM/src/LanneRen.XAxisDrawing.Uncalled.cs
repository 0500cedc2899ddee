// Out of the build: the first-commit body of fnDrawAxisX (LanneRen.XAxisDrawing.cs), kept verbatim. It is a rewrite on
// members declared nowhere (AxisX.m_scaleNib/AxisArea/ScaleValue, RenderObject, IRenderingEngine.CreateLines ...);
// the built fnDrawAxisX takes 016's DrawXAxis body (same parameters).
using System;
using System.Collections.Generic;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Axes;

namespace ElvaRo.WPF.ChartingMVVM
{
	public sealed partial class LightningChart
	{
		/// <summary>
		/// Draws one layout of an X axis. Tick labels are appended to oLabelList and title and
		/// units to oTitleList. oOtherLabelList goes to title placement. The lists are only added
		/// to. An invisible axis draws nothing.
		/// </summary>
		private void fnDrawAxisX(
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
			if (xAxis.m_bVisible == false)
				return;

			m_rd.SetRenderState(RenderStateType.CullMode, Cull.CounterClockwise);

			ElvaRo.WPF.ChartingMVVM.Views.ViewXY.AxisLayout oMainViewAxisLayout = m_viewXY.m_axisLayout;
			// With no axis layout, auto placement counts as off.
			XAxisAutoPlacement enumAxisAutoplacement = XAxisAutoPlacement.Off;
			if (oMainViewAxisLayout != null)
			{
				enumAxisAutoplacement = oMainViewAxisLayout.m_XAxisAutoPlacement;
			}

			double dPositionInPercents = xAxis.m_dPositionInPercents;
			// Without auto placement, the axis is offset by a percentage of the given thickness.
			// Example: 100 + 50% of 20 = 110. Truncated to whole pixels.
			float fYAxisPos = (int)(enumAxisAutoplacement == XAxisAutoPlacement.Off ? fAxisYPosition + (float)(dPositionInPercents / 100.0 * fAxisThicknessInPixels) : fAxisYPosition);

			int iMajorTickLength = 0;
			int iMinorTickLength = 0;
			int iLabelTickGap = (int)xAxis.m_dLabelTickGap;

			//initialize Custom tick variables
			double[] majorTickCoordinates = null;
			bool[] applyCustomTickVisibilityWhenReduced = null;
			double[] finalCustomTickValues = null;
			int[] reducedTicksPerLayoutIndex = null;
			double customTickLengthWhenReducing = 0;

			// Rebuilt before GetCustomTickValues so the values come from the current tick list.
			if (xAxis.m_bCustomTicksEnabled && xAxis.CustomTicksDirty)
			{
				xAxis.RebuildCustomTicks();
			}

			if (xAxis.m_bCustomTicksEnabled)
			{
				majorTickCoordinates = xAxis.GetCustomTickValues(dMin, dMax, ref applyCustomTickVisibilityWhenReduced, ref finalCustomTickValues,
					ref reducedTicksPerLayoutIndex, bDrawGrids, bDrawLabel, ref customTickLengthWhenReducing);
			}

			if (xAxis.m_majorTickStyle != null)
			{
				if (xAxis.m_bCustomTicksEnabled)
				{
					// Custom ticks use the length returned by GetCustomTickValues, not the style
					// length. A hidden style still forces 0.
					iMajorTickLength = (int)customTickLengthWhenReducing;
				}
				else
				{
					iMajorTickLength = xAxis.m_majorTickStyle.m_iLineLength;
				}

				if (!xAxis.m_majorTickStyle.m_bVisible)
				{
					iMajorTickLength = 0;
				}
			}
			if (xAxis.m_minorTickStyle != null && xAxis.m_minorTickStyle.m_bVisible)
			{
				iMinorTickLength = xAxis.m_minorTickStyle.m_iLineLength;
			}

			int iExtraPixelForCenter = 0;
			// Shifts tick anchors so they follow the axis line. Top moves up a full thickness,
			// Center half. Example: thickness 6 gives -6 or -3.
			if (xAxis.m_enumAlignment == AlignmentVertical.Top)
				iExtraPixelForCenter = (int)-xAxis.m_dAxisThickness;
			else if (xAxis.m_enumAlignment == AlignmentVertical.Center)
				iExtraPixelForCenter = (int)(-xAxis.m_dAxisThickness / 2);

			xAxis.AxisArea.X = iMarginLeft;
			xAxis.AxisArea.Width = iViewWidth - iMarginLeft - iZoomingWidthToRightSide;

			if (xAxis.m_bLabelsVisible)
			{
				// Labels get the tick gap on both sides.
				xAxis.AxisArea.Height = (int)(xAxis.m_dAxisThickness + 2 * xAxis.m_dLabelTickGap + xAxis.LabelsHeight);
			}
			else
			{
				xAxis.AxisArea.Height = (int)(xAxis.m_dAxisThickness + xAxis.m_dLabelTickGap);
			}

			// The area is at least as tall as the longest tick.
			xAxis.AxisArea.Height = Math.Max(xAxis.AxisArea.Height, (float)iMajorTickLength);
			xAxis.AxisArea.Height = Math.Max(xAxis.AxisArea.Height, (float)iMinorTickLength);

			float fTickY = fYAxisPos + iExtraPixelForCenter;
			if (xAxis.m_majorTickStyle != null)
			{
				if (xAxis.m_majorTickStyle.m_enumAlignment == Alignment.Center)
				{
					// Centres the tick on the axis line. Example: axis at 200, tick 10, thickness
					// 6, Bottom: 200-5+3 = 198, so the tick spans 198..208 around the line's
					// middle 203.
					fTickY = fYAxisPos - iMajorTickLength / 2 + iExtraPixelForCenter + (int)(xAxis.m_dAxisThickness / 2);
					xAxis.AxisArea.Y = (int)fTickY;
				}
				else if (xAxis.m_majorTickStyle.m_enumAlignment == Alignment.Near)
				{
					// The tick ends at the far edge of the line. Example: 200-10+6 = 196, spanning
					// 196..206. The area sits above fYAxisPos.
					fTickY = fYAxisPos - iMajorTickLength + iExtraPixelForCenter + (int)xAxis.m_dAxisThickness;
					xAxis.AxisArea.Y = (int)fYAxisPos - xAxis.AxisArea.Height;
				}
				else
				{
					xAxis.AxisArea.Y = (int)fTickY;
				}
			}
			else
			{
				// With no major style the tick length is 0, so the area Y matches fTickY before
				// and after.
				xAxis.AxisArea.Y = (int)fTickY;
				fTickY = fYAxisPos - iMajorTickLength + iExtraPixelForCenter;
			}

			float fTickStart;
			// Major ticks span fTickY..fTickStart.
			fTickStart = fTickY + iMajorTickLength;

			// Near labels sit a gap before the tick start, Far labels a gap after the tick end.
			// Otherwise they sit at the axis position.
			float fLabelY = fYAxisPos;
			if (xAxis.m_enumLabelsPos == Alignment.Near)
				fLabelY = fTickY - iLabelTickGap;
			if (xAxis.m_enumLabelsPos == Alignment.Far)
				fLabelY = fTickStart + iLabelTickGap;

			float fMinorStart = fYAxisPos + iExtraPixelForCenter;
			if (xAxis.m_minorTickStyle != null)
			{
				if (xAxis.m_minorTickStyle.m_enumAlignment == Alignment.Center)
				{
					fMinorStart = fYAxisPos - iMinorTickLength / 2 + iExtraPixelForCenter + (int)(xAxis.m_dAxisThickness / 2);
				}
				else if (xAxis.m_minorTickStyle.m_enumAlignment == Alignment.Near)
				{
					fMinorStart = fYAxisPos - iMinorTickLength + iExtraPixelForCenter + (int)xAxis.m_dAxisThickness;
				}
			}
			float fMinorEnd = fMinorStart + iMinorTickLength;

			int i = 0;
			AxisLabelSet oLabels;

			if (iPrintMode == 0)
			{
				oLabels = xAxis.LabelSets.Regular;
				if (!xAxis.m_bCustomTicksEnabled)
				{
					majorTickCoordinates = xAxis.LabelSets.RegularLevels[xAxis.RegularLevelIndex].Positions;
				}
			}
			else
			{
				oLabels = xAxis.LabelSets.Print;
				// An empty print level list leaves majorTickCoordinates null, so no regular ticks
				// are drawn in print mode.
				if (!xAxis.m_bCustomTicksEnabled && 0 < xAxis.LabelSets.PrintLevels.Count)
				{
					majorTickCoordinates = xAxis.LabelSets.PrintLevels[xAxis.PrintLevelIndex].Positions;
				}
			}

			string strScale = oLabels.ScaleText;
			var strFormat = oLabels.FormatText;
			xAxis.MaxLabelWidth = xAxis.GetMaxLabelWidth(true);
			bool bLog = xAxis.m_scaleType == ScaleType.Logarithmic;

			int iWidth = iViewWidth - iMarginLeft - iZoomingWidthToRightSide;
			float fStart = iMarginLeft;
			float fEnd = iViewWidth - iZoomingWidthToRightSide;

			if (clip_params != null)
			{
				fStart = (int)clip_params.ClipRect.Left;
				// The clip can only shrink the end. Clip values are truncated, with 0.5 added to
				// the clip's right edge before truncation.
				fEnd = (int)(fEnd < clip_params.ClipRect.Right ? fEnd : clip_params.ClipRect.Right + 0.5f);
				iWidth = (int)(fEnd - fStart);
			}

			int iCountCT = 0;
			if (majorTickCoordinates != null)
			{
				iCountCT = majorTickCoordinates.Length;
			}

			// Two points per major tick, start and end, for a line list.
			PointFloat[] majorTickPoints = new PointFloat[iCountCT * 2];

			PointFloat pfTempPos = new PointFloat();
			var oLabelFont = xAxis.m_labelsFont;
			var newFont = xAxis.RenderLabelsFont;
			RectangleRD rcFinalDrawingRect = RectangleRD.Empty;
			int iTextWidthReDef = 0;
			int iTextHeightReDef = 0;

			int iCounter = 0;

			if (strScale != oLabels.ScaleText)
			{
				strScale = oLabels.ScaleText;
			}

			if (strFormat != oLabels.FormatText)
			{
				strFormat = oLabels.FormatText;
			}

			// The returned step is used as a modulus below, so only every iNumLabel-th regular
			// tick is tried for a label.
			int iNumLabel = MeasureTextInformationScaleX(xAxis, dMin, dMax,
				strScale, strFormat, majorTickCoordinates, iCountCT, oLabelFont,
				getFormattedText, ref iTextWidthReDef, ref iTextHeightReDef);

			// The last-label edge starts half a label width outside the drawing side, so the first
			// candidate label passes the overlap test. For a reversed axis it starts past the
			// right edge.
			int iLastLabelEdgeX = -xAxis.MaxLabelWidth / 2;
			if (xAxis.m_bReversed)
			{
				if (clip_params != null)
				{
					iLastLabelEdgeX = (int)(clip_params.ClipRect.Right + xAxis.MaxLabelWidth / 2);
				}
				else
				{
					iLastLabelEdgeX = iViewWidth + xAxis.MaxLabelWidth / 2;
				}
			}
			// Custom ticks without division reduction draw every label with no overlap test.
			bool byCustomTicksEnabled = xAxis.m_bCustomTicksEnabled && !xAxis.m_bDivisionReduction;
			int iMinLabelSpacing = 4;
			var scaleMode = oLabels.ScaleMode;

			for (int iTickCounter = 0; iTickCounter < iCountCT; iTickCounter++)
			{
				double dLabelValue = majorTickCoordinates[iTickCounter];
				float fTickPos = (float)xAxis.ValueToCoord(dMin, xAxis.ScaleValue(dMin), xAxis.ScaleValue(dMax),
					dLabelValue, scaleMode, iWidth, fStart, fEnd);
				int iTickX = MathRoutines.RoundToInt(fTickPos);

				majorTickPoints[i].X = iTickX;
				majorTickPoints[i].Y = fTickY;
				majorTickPoints[i + 1].X = iTickX;

				if (xAxis.m_bCustomTicksEnabled
					&& finalCustomTickValues.Length > 0)//if divisions are reduced then we change the tick size to show custom tick
				{
					// When divisions are reduced, finalCustomTickValues holds a per-tick length,
					// so the tick end is pulled back by the difference. Example: major 10, custom
					// 6 ends the tick 4 px short. The array is indexed by tick, so it must have at
					// least iCountCT entries.
					majorTickPoints[i + 1].Y = fTickStart - (iMajorTickLength - (float)finalCustomTickValues[iTickCounter]);
				}
				else
					majorTickPoints[i + 1].Y = fTickStart;

				// Only in-range values get labels. Out-of-range ticks still get line points.
				if (bDrawLabel && xAxis.m_bLabelsVisible && dMin <= dLabelValue && dLabelValue <= dMax)
				{
					iCounter++;

					string strWorkValue = xAxis.GetLabelText(dLabelValue);

					if (String.IsNullOrEmpty(strWorkValue))
					{
						strWorkValue = xAxis.FormatAxisValue(dLabelValue, strFormat, strScale, true);
					}

					if (String.IsNullOrEmpty(strWorkValue) == false)
					{
						int iWorkWith;
						if (0 < iTextWidthReDef)
						{
							// Estimated label width: text length times the measured height over
							// the measured width. Example: 5 chars, 12 and 10 give 6. A
							// non-positive measured width gives 0, which drops the label.
							iWorkWith = (int)((float)strWorkValue.Length * (float)iTextHeightReDef / iTextWidthReDef);
						}
						else
						{
							iWorkWith = 0;
						}

						if (iWorkWith > 0)
						{
							int position2 = iWorkWith / 2;
							bool bDrawLabelFree = false;

							if (xAxis.m_bCustomTicksEnabled)
							{
								// Always draw label
								if (byCustomTicksEnabled || iTickCounter == 0)
								{
									bDrawLabelFree = true;
								}
								// Not enough space?
								else if (xAxis.m_bReversed)
								{
									if (iTickX + position2 + iMinLabelSpacing < iLastLabelEdgeX + 1)
									{
										bDrawLabelFree = true;
									}
								}
								else if (iLastLabelEdgeX - 1 < iTickX - position2 - iMinLabelSpacing)
								{
									bDrawLabelFree = true;
								}

								if (bDrawLabelFree)
								{
									// consider the new position
									if (xAxis.m_bReversed)
										iLastLabelEdgeX = iTickX - position2;
									else
										iLastLabelEdgeX = iTickX + position2;
								}
							}
							else if (byCustomTicksEnabled
									|| iTickCounter % iNumLabel == 0
									|| iTickCounter == iCountCT - 1 && iNumLabel == 1 // ensure Max label for equalsize axis
									)
							{
								if (byCustomTicksEnabled)
								{
									bDrawLabelFree = true;

									// consider the new position
									if (xAxis.m_bReversed)
										iLastLabelEdgeX = iTickX - position2;
									else
										iLastLabelEdgeX = iTickX + position2;
								}
								else if (xAxis.m_bReversed)
								{
									// Reversed axis: this label's right edge must clear the
									// previous label's left edge.
									if (iTickX + position2 + iMinLabelSpacing < iLastLabelEdgeX)
									{
										bDrawLabelFree = true;

										// consider the new position
										iLastLabelEdgeX = iTickX - position2;
									}
								}
								else if (iLastLabelEdgeX < iTickX - position2 - iMinLabelSpacing)
								{
									bDrawLabelFree = true;

									// consider the new position
									iLastLabelEdgeX = iTickX + position2;
								}
							}

							// 1 px slack so labels on ticks rounded onto the edge are still drawn.
							if (bDrawLabelFree
								&& fStart <= iTickX + 1
								&& iTickX - 1 <= fEnd)
							{
								pfTempPos.X = iTickX;
								pfTempPos.Y = MathRoutines.RoundToInt(fLabelY);

								if (xAxis.m_bLabelsVisible)
								{
									oLabelList.Add(new BatchTextDrawItem(xAxis.m_majorTickStyle, xAxis.m_title, strWorkValue, pfTempPos,
										oLabelFont, newFont, TextAnchor.Center, (TextAnchor)xAxis.m_enumLabelsPos,
										xAxis.m_dLabelsAngle, ref rcFinalDrawingRect));
								}
							}
						}
					}
				}

				// i indexes majorTickPoints at two per tick and advances for every tick, labelled
				// or not.
				i += 2;
			}

			// A threshold of -1 removes the limit. Otherwise end-point labels are added only while
			// fewer tick labels than the threshold were drawn. Example: threshold 5 and 4 labels
			// allows them.
			bool bIsLastLabelWithinBounds = xAxis.m_iEndPointMajorTickThreshold > -1
				? iCounter < xAxis.m_iEndPointMajorTickThreshold
				: true;

			if (bDrawLabel
				&& xAxis.m_bLabelsVisible
				&& xAxis.m_bEndPointLabelsVisible && bIsLastLabelWithinBounds)
			{
				// iCounter is checked first. A non-zero count means at least one tick exists, so
				// index 0 is valid.
				if (iCounter == 0 || dMin < majorTickCoordinates[0])
				{
					int iIndex = (oLabelList.Count > 0 ? 0 : -1);
					BatchTextDrawItem labelFirst = (iIndex >= 0) ? oLabelList[iIndex] : null;
					AddEndPointLabel(dMin, labelFirst, iIndex, (double dValue, double dOther, double dLow, double dHigh) => { return dValue != dHigh; }, ref oLabelList);
				}

				if (iCounter == 0 || dMax > majorTickCoordinates[majorTickCoordinates.Length - 1])
				{
					int iIndex = (oLabelList.Count - 1);
					BatchTextDrawItem labelLast = (iIndex >= 0) ? oLabelList[iIndex] : null;
					AddEndPointLabel(dMax, labelLast, iIndex, (double dValue, double dOther, double dLow, double dHigh) => { return dValue != dLow; }, ref oLabelList);
				}
			}

			PointFloat[] minorTickPoints = null;
			double[] minorLog = null;
			// Minor points are needed for either the minor grid or the minor ticks, and need at
			// least one major tick.
			if (xAxis.m_minorGrid != null && xAxis.m_minorGrid.m_bVisible
				|| (xAxis.m_minorTickStyle != null && xAxis.m_minorTickStyle.m_bVisible))
			{
				if (iCountCT > 0)
				{
					if (bLog)
					{
						minorTickPoints = GetMinorTickPointsXLog(majorTickPoints, majorTickCoordinates, true,
							xAxis.m_iMinorDivCount, fMinorStart, fMinorEnd, fStart, fEnd, xAxis.m_bReversed,
							xAxis.m_dLogBase, xAxis, out minorLog);
					}
					else
					{
						minorTickPoints = GetMinorTickPointsX(majorTickCoordinates, xAxis, dMin, dMax,
							scaleMode, iWidth, fMinorStart, fMinorEnd, fStart, fEnd);
					}
				}
			}

			#region Draw tick and label when scale is logarithmic

			// Minor-tick labels on a log axis. With the threshold at -1 this never holds, because
			// Count is never negative.
			if (bDrawLabel && bLog && minorTickPoints != null && minorTickPoints.Length > 0
				&& oLabelList.Count <= xAxis.m_iEndPointMajorTickThreshold
				&& xAxis.m_bEndPointLabelsVisible
				)
			{
				pfTempPos.Y = fLabelY;
				PrintLabels(
					strFormat,
					pfTempPos,
					oLabelFont,
					newFont,
					rcFinalDrawingRect,
					2,
					majorTickPoints,
					minorTickPoints,
					minorLog,
					oLabelList,
					xAxis,
					xAxis.m_title,
					TextAnchor.Center,
					(TextAnchor)xAxis.m_enumLabelsPos);
			}

			int iCountPoint = majorTickPoints.Length;
			#endregion

			#region Grid strips

			// Only the layout whose index matches the grid axis index draws strips, so they are
			// not painted once per layout.
			if (oMainViewAxisLayout != null
				&& iLayoutIndex == oMainViewAxisLayout.m_iXGridAxisIndex
				&& bDrawGrids)
			{
				//This is the layout that draws the grid strips.
				if (oMainViewAxisLayout.m_axisGridStrips == XYAxisGridStrips.Both
					|| oMainViewAxisLayout.m_axisGridStrips == XYAxisGridStrips.X)
				{
					if (xAxis.m_bCustomTicksEnabled)
					{
						int xAxisTicksCount = xAxis.m_alistCustomAxisTicks.Count;
						if (xAxisTicksCount > 1)
						{
							m_gridStripRects.Clear();
							// Custom ticks are taken in pairs (0,1), (2,3)... because the counter
							// is also advanced inside the loop. A trailing odd tick makes no
							// strip.
							for (int customTickCount = 0; customTickCount < xAxisTicksCount; customTickCount++)
							{
								ElvaRo.WPF.ChartingMVVM.Axes.CustomAxisTick oOriginalCustomAxisTick = xAxis.m_alistCustomAxisTicks[customTickCount];

								float iX = MathRoutines.RoundToInt((float)xAxis.ValueToCoord(dMin, xAxis.ScaleValue(dMin), xAxis.ScaleValue(dMax), oOriginalCustomAxisTick.m_dValue, scaleMode, iWidth, fStart, fEnd));

								customTickCount++;

								if (customTickCount < xAxisTicksCount)
								{
									ElvaRo.WPF.ChartingMVVM.Axes.CustomAxisTick oOriginalCustomAxisTickEnd = xAxis.m_alistCustomAxisTicks[customTickCount];

									float iXEnd = MathRoutines.RoundToInt((float)xAxis.ValueToCoord(dMin, xAxis.ScaleValue(dMin), xAxis.ScaleValue(dMax), oOriginalCustomAxisTickEnd.m_dValue, scaleMode, iWidth, fStart, fEnd));

									float iMajorTickStartX = 0, iMajorTickEndX = 0;
									bool bFoundStartEndPair = false;

									// A pair makes a strip if at least one end is a current major
									// tick. A missing end is replaced by the axis maximum or
									// minimum. Pairs with neither end present are skipped.
									if (GeneralTools.Contains(majorTickCoordinates, oOriginalCustomAxisTick.m_dValue)
										&& GeneralTools.Contains(majorTickCoordinates, oOriginalCustomAxisTickEnd.m_dValue))
									{
										iMajorTickStartX = iX;
										iMajorTickEndX = iXEnd;
										bFoundStartEndPair = true;
									}
									else if (GeneralTools.Contains(majorTickCoordinates, oOriginalCustomAxisTick.m_dValue)
										&& !GeneralTools.Contains(majorTickCoordinates, oOriginalCustomAxisTickEnd.m_dValue))
									{
										iMajorTickStartX = iX;
										iMajorTickEndX = MathRoutines.RoundToInt((float)xAxis.ValueToCoord(dMin, xAxis.ScaleValue(dMin), xAxis.ScaleValue(dMax), xAxis.m_dMaximum, scaleMode, iWidth, fStart, fEnd));
										bFoundStartEndPair = true;
									}
									else if (!GeneralTools.Contains(majorTickCoordinates, oOriginalCustomAxisTick.m_dValue)
										&& GeneralTools.Contains(majorTickCoordinates, oOriginalCustomAxisTickEnd.m_dValue))
									{
										iMajorTickStartX = MathRoutines.RoundToInt((float)xAxis.ValueToCoord(dMin, xAxis.ScaleValue(dMin), xAxis.ScaleValue(dMax), xAxis.m_dMinimum, scaleMode, iWidth, fStart, fEnd));
										iMajorTickEndX = iXEnd;
										bFoundStartEndPair = true;
									}

									if (bFoundStartEndPair)
									{
										RectangleRD rdMajorGridRectangle;
										rdMajorGridRectangle = new RectangleRD();
										// Strips span from fAxisNewYFrom down to iViewHeight -
										// fAxisNewYTo.
										rdMajorGridRectangle.Y = fAxisNewYFrom;
										rdMajorGridRectangle.Height = iViewHeight - fAxisNewYTo - fAxisNewYFrom;
										rdMajorGridRectangle.Width = Math.Abs(iMajorTickStartX - iMajorTickEndX);
										rdMajorGridRectangle.X = Math.Min(iMajorTickStartX, iMajorTickEndX);
										m_gridStripRects.Add(rdMajorGridRectangle);
									}
								}
							}
						}
					}
					else if (iCountPoint > 2)
					{
						int iXAxisLogMarker = 0;
						int iXAxisCount = majorTickCoordinates.Length;
						// Takes successive tick values until the anchor is a valid non-zero
						// number. If every tick is zero or invalid, the anchor stays as it was.
						while ((ChartTools.IsInvalidNumber(xAxis.GridStripAnchorValue) || xAxis.GridStripAnchorValue == 0.0d) && iXAxisLogMarker < iXAxisCount)
						{
							xAxis.GridStripAnchorValue = majorTickCoordinates[iXAxisLogMarker++];
						}

						// Example: ticks 0, 10, 20 give dSkip 20. This reads tick 1, which the
						// iCountPoint > 2 guard (two or more ticks) makes valid.
						double dSkip = (majorTickCoordinates[1] - majorTickCoordinates[0]) * 2;
						int iMajorIndex = 0;

						// Phase test for the alternating strips. dSkip is one strip plus one gap.
						// If the first tick's phase within dSkip differs from the stored anchor's
						// phase by more than dSkip/8, strips start one tick later. Example: ticks
						// 20, 30, 40 give dSkip 20; with an anchor of 10 the difference is |0 -
						// 10| = 10 > 2.5, so strips start at 30. Writing the chosen tick back into
						// the anchor keeps the same intervals filled from draw to draw.
						if (dSkip / 8.0 < Math.Abs(Math.Abs(majorTickCoordinates[0] % dSkip) - Math.Abs(xAxis.GridStripAnchorValue % dSkip)))
						{
							xAxis.GridStripAnchorValue = majorTickCoordinates[1];
							iMajorIndex = 2;
						}
						else
						{
							xAxis.GridStripAnchorValue = majorTickCoordinates[0];
						}

						RectangleRD rdMajorGridRectangle;

						rdMajorGridRectangle = new RectangleRD();
						rdMajorGridRectangle.Y = fAxisNewYFrom;
						rdMajorGridRectangle.Height = iViewHeight - fAxisNewYTo - fAxisNewYFrom;

						int iIndex = iMajorIndex;

						m_gridStripRects.Clear();

						float start = (int)fStart;
						float end = (int)fEnd;

						int iTotalTick = majorTickPoints.Length;

						// Strip width is the pixel distance between the first two ticks. It is
						// reused when extrapolating past the last tick, which assumes even
						// spacing.
						rdMajorGridRectangle.X = majorTickPoints[2].X;
						float width = Math.Abs(majorTickPoints[0].X - majorTickPoints[2].X);

						// On a reversed axis, pixels fall as values rise, so extrapolated strips
						// step the other way.
						float sign = (xAxis.m_bReversed == true ? -1 : 1);

						// The bounds test uses the strip from the previous pass, so the loop stops
						// once a strip lies fully outside start..end, or once the index passes two
						// points beyond the end.
						while (start <= rdMajorGridRectangle.X + rdMajorGridRectangle.Width && end >= rdMajorGridRectangle.X
							&& iIndex <= iTotalTick + 2)
						{
							float iX1 = 0.0f, iX2 = 0.0f;

							// Each strip runs from point iIndex-2 to point iIndex. Stepping by 4
							// points (two ticks) fills every other interval. With index 0, the
							// strip lies before the first tick. Past the last point, the strip is
							// extrapolated by width. Example: tick X at 100 and 150 with width 50
							// gives strips 50..100, then 150..200.
							iX2 = iIndex < iTotalTick ? majorTickPoints[iIndex].X : rdMajorGridRectangle.X + ((rdMajorGridRectangle.Width + 2 * width) * sign);
							iX1 = iIndex < 2 || iIndex > iTotalTick ? iX2 - width * sign : majorTickPoints[iIndex - 2].X;

							rdMajorGridRectangle.Width = Math.Abs(iX2 - iX1);
							rdMajorGridRectangle.X = Math.Min(iX1, iX2);

							m_gridStripRects.Add(rdMajorGridRectangle);

							iIndex += 4;
						}
					}

					// The previous clip rect is saved and restored after the strips, so later
					// drawing is not limited to the grid area.
					if (0 < m_gridStripRects.Count)
					{
						RectangleRD rdCuttingBound = m_rd.GetClipRect();

						if (clip_params != null)
						{
							m_rd.SetClipRect(clip_params.ClipRect);
						}
						else// outer cutting bound is important, otherwise it draws over the axis line
						{
							m_rd.SetClipRect(new RectangleRD((float)iMarginLeft, (float)fAxisNewYFrom, (float)iWidth, (float)(iViewHeight - fAxisNewYFrom - fAxisNewYTo)));
						}

						RenderObject oRectanglesToDraw = m_rd.CreateRectangles(m_gridStripRects.ToArray(), xAxis.GridStripColor, xAxis.GridStripColor, RectangleBorder.None, 0f, xAxis.GridStripColor);
						m_rd.DrawWithDrawData(oRectanglesToDraw);
						m_rd.SetClipRect(rdCuttingBound);
						RenderObject.Release(oRectanglesToDraw);
					}
				}
			}
			#endregion

			#region VERTICAL MINOR & MAJOR GRID

			if (bDrawGrids)
			{
				// The minor grid is not drawn for custom ticks.
				if (xAxis.m_minorGrid != null && xAxis.m_minorGrid.m_bVisible && !xAxis.m_bCustomTicksEnabled)
				{
					PointFloat[] minorGridPoints = ClipTickPointsX(minorTickPoints, fStart, fEnd);
					// The screen minor grid is rebuilt when the cache is dirty. The print lines
					// are built only while null, with no dirty check here.
					if (iPrintMode == 0)
					{
						if (xAxis.IsCacheDirty(iPrintMode))
						{
							RenderObject.ReleaseAndClear(ref xAxis.m_minorGridLines);
						}
						if (xAxis.m_minorGridLines == null)
						{
							m_rd.CreateLines(PrimitiveType.LineList, ref xAxis.m_minorGridLines, GetGridLinePoints(minorGridPoints, true, xAxis.m_minorGrid),
								true, 1f, LinePattern.Solid, 1, LineEndStyle.None, xAxis.m_minorGrid.Color.ToArgb(), LineAntialias.Normal, true, false);
						}
					}
					else if (iPrintMode == 1 && xAxis.m_minorGridLinesPrint == null)
					{
						m_rd.CreateLines(PrimitiveType.LineList, ref xAxis.m_minorGridLinesPrint, GetGridLinePoints(minorGridPoints, true, xAxis.m_minorGrid),
							true, 1f, LinePattern.Solid, 1, LineEndStyle.None, xAxis.m_minorGrid.Color.ToArgb(), LineAntialias.Normal, true, false);
					}

					if (iPrintMode == 0)
					{
						if (clip_params != null)
						{
							RenderObject oClipShape = m_rd.CreateRectangle(clip_params.ClipRect, 0d, ColorRD.White);
							m_rd.BeginStencil(oClipShape);
							RenderObject.ReleaseAndClear(ref oClipShape);
						}
						m_rd.DrawWithDrawData(xAxis.m_minorGridLines);
					}
					else
					{
						m_rd.DrawWithDrawData(xAxis.m_minorGridLinesPrint);
					}

					if (clip_params != null)
					{
						m_rd.EndStencil();
					}
				}

				if (xAxis.m_majorGrid != null && xAxis.m_majorGrid.m_bVisible)
				{
					// Half a pixel of slack keeps grid lines on rounded edge ticks.
					PointFloat[] majorGridPoints = ClipTickPointsX(majorTickPoints, fStart - 0.5f, fEnd + 0.5f);
					// The screen major grid is built only while null, with no dirty check here.
					if (iPrintMode == 0 && xAxis.m_majorGridLines == null)
					{
						if (xAxis.m_bCustomTicksEnabled)
						{
							int[] iaLineFlags = null;
							if (clip_params != null)
							{
								iaLineFlags = xAxis.GetCustomGridLineFlags(majorGridPoints, reducedTicksPerLayoutIndex, applyCustomTickVisibilityWhenReduced,
									m_viewXY, iViewHeight, (int)clip_params.ClipRect.Width, xAxis.m_majorGrid);
							}
							else
							{
								iaLineFlags = xAxis.GetCustomGridLineFlags(majorGridPoints, reducedTicksPerLayoutIndex, applyCustomTickVisibilityWhenReduced,
									m_viewXY, iViewHeight, iViewWidth, xAxis.m_majorGrid);
							}
							m_rd.CreateLines(PrimitiveType.LineList, ref xAxis.m_majorGridLines, GetGridLinePoints(majorGridPoints, true, xAxis.m_majorGrid),
								true, 1f, LinePattern.Solid, 1, LineEndStyle.None, 0, LineAntialias.Normal, true, false, iaLineFlags);
						}
						else
						{
							m_rd.CreateLines(PrimitiveType.LineList, ref xAxis.m_majorGridLines, GetGridLinePoints(majorGridPoints, true, xAxis.m_majorGrid),
								true, 1f, LinePattern.Solid, 1, LineEndStyle.None, xAxis.m_majorGrid.Color.ToArgb(), LineAntialias.Normal, true, false);
						}
					}
					else if (iPrintMode == 1 && xAxis.m_majorGridLinesPrint == null)
					{
						m_rd.CreateLines(PrimitiveType.LineList, ref xAxis.m_majorGridLinesPrint, GetGridLinePoints(majorGridPoints, true, xAxis.m_majorGrid),
							true, 1f, LinePattern.Solid, 1, LineEndStyle.None, xAxis.m_majorGrid.Color.ToArgb(), LineAntialias.Normal, true, false);
					}

					if (iPrintMode == 0)
					{
						if (clip_params != null)
						{
							RenderObject oClipShape = m_rd.CreateRectangle(clip_params.ClipRect, 0d, ColorRD.White);
							m_rd.BeginStencil(oClipShape);
							RenderObject.ReleaseAndClear(ref oClipShape);
						}
						m_rd.DrawWithDrawData(xAxis.m_majorGridLines);
						if (clip_params != null)
						{
							m_rd.EndStencil();
						}
					}
					else
					{
						if (clip_params != null)
						{
							RenderObject oClipShape = m_rd.CreateRectangle(clip_params.ClipRect, 0d, ColorRD.White);
							m_rd.BeginStencil(oClipShape);
							RenderObject.ReleaseAndClear(ref oClipShape);
						}
						m_rd.DrawWithDrawData(xAxis.m_majorGridLinesPrint);
						if (clip_params != null)
						{
							m_rd.EndStencil();
						}
					}
				}
			}
			#endregion

			#region Draw AxisX, Ticks, ScaleNibs

			if (bDrawLabel)
			{
				RectangleRD rcAxisLine = new RectangleRD();
				float fNibY = 0f;
				if (xAxis.m_enumAlignment == AlignmentVertical.Bottom)
				{
					rcAxisLine.Y = fYAxisPos;
					fNibY = rcAxisLine.Y;
				}
				else if (xAxis.m_enumAlignment == AlignmentVertical.Center)
				{
					rcAxisLine.Y = fYAxisPos - (float)xAxis.m_dAxisThickness / 2f;
					fNibY = fYAxisPos - (float)xAxis.m_scaleNib.m_size.Height / 2f;
				}
				else if (xAxis.m_enumAlignment == AlignmentVertical.Top)
				{
					rcAxisLine.Y = fYAxisPos - (float)xAxis.m_dAxisThickness;
					fNibY = fYAxisPos - (float)xAxis.m_scaleNib.m_size.Height;
				}
				rcAxisLine.Width = iWidth;
				rcAxisLine.Height = (float)xAxis.m_dAxisThickness;

				// The stencil keeps the clip's horizontal range but the full view height, so ticks
				// above or below the line are not cut. It ends after the major ticks, before the
				// nibs.
				if (clip_params != null)
				{
					rcAxisLine.X = clip_params.ClipRect.Left;
					if (fEnd < rcAxisLine.Right)
					{
						rcAxisLine.Width = fEnd - rcAxisLine.Left;
					}
					RectangleRD rcStencil = clip_params.ClipRect;
					rcStencil.Y = 0f;
					rcStencil.Height = iViewHeight;
					RenderObject oClipShape = m_rd.CreateRectangle(rcStencil, 0d, ColorRD.White);
					m_rd.BeginStencil(oClipShape);
					RenderObject.ReleaseAndClear(ref oClipShape);
				}
				else
				{
					rcAxisLine.X = iMarginLeft;
				}

				xAxis.AxisLineRect = rcAxisLine;
				m_rd.DrawRect(rcAxisLine, xAxis.AxisColor);

				// mouse highlight
				if ((xAxis.HoveredPart == AxisXYBase.HoverPart.Axis || xAxis.DraggedPart == AxisXYBase.DragPart.Axis)
					&& xAxis.m_bAllowMouseScrolling
					&& bAllowHighlight)
				{
					if (xAxis.m_mouseHighlight == Highlight.Simple)
					{
						// Inset by 1 px so the base axis colour stays as a border around the
						// highlight.
						m_rd.DrawRect(new RectangleRD(rcAxisLine.X + 1f, rcAxisLine.Y + 1f, rcAxisLine.Width - 2f, rcAxisLine.Height - 2f),
							xAxis.AxisColor.CalculateGradient(ColorRD.White, 50d));
					}
					else if (xAxis.m_mouseHighlight == Highlight.Blink)
					{
						m_iBlinkCounter++;
						m_rd.DrawRect(new RectangleRD(rcAxisLine.X + 1f, rcAxisLine.Y + 1f, rcAxisLine.Width - 2f, rcAxisLine.Height - 2f),
							xAxis.AxisColor.CalculateGradient(m_blinkColor, 50d));
					}
				}

				if (minorTickPoints != null && minorTickPoints.Length != 0
					&& xAxis.m_minorTickStyle != null && xAxis.m_minorTickStyle.m_bVisible
					&& !xAxis.m_bCustomTicksEnabled)
				{
					List<RenderObject> minorTickCache = iPrintMode == 0 ? xAxis.m_minorTickLines : xAxis.m_minorTickLinesPrint;
					// Pads the per-layout cache with nulls so iLayoutIndex is a valid slot.
					while (minorTickCache.Count - 1 < iLayoutIndex)
					{
						minorTickCache.Add(null);
					}

					// With a clip, the cached lines are rebuilt every draw, because the points
					// depend on the clip range.
					if (minorTickCache[iLayoutIndex] == null || clip_params != null)
					{
						PointFloat[] minorPoints = ClipTickPointsX(minorTickPoints, fStart, fEnd);
						if (minorTickCache[iLayoutIndex] != null)
						{
							RenderObject.Release(minorTickCache[iLayoutIndex]);
						}
						minorTickCache[iLayoutIndex] = m_rd.CreateLines(minorPoints, true, 1f, LinePattern.Solid, 1, LineEndStyle.None,
							xAxis.m_minorTickStyle.Color.ToArgb(), LineAntialias.Normal, true, false);
					}
					m_rd.DrawWithDrawData(minorTickCache[iLayoutIndex]);
				}

				if (majorTickPoints != null && majorTickPoints.Length != 0
					&& xAxis.m_majorTickStyle != null && xAxis.m_majorTickStyle.m_bVisible)
				{
					List<RenderObject> majorTickCache = iPrintMode == 0 ? xAxis.m_majorTickLines : xAxis.m_majorTickLinesPrint;
					RenderObject oCustomTickLines = null;
					while (majorTickCache.Count - 1 < iLayoutIndex)
					{
						majorTickCache.Add(null);
					}

					if (majorTickCache[iLayoutIndex] == null)
					{
						PointFloat[] majorPoints = ClipTickPointsX(majorTickPoints, fStart, fEnd);
						// For custom ticks the cache slot is not filled here. The lines are made
						// anew each draw and released after drawing.
						if (xAxis.m_bCustomTicksEnabled)
						{
							m_rd.CreateLines(PrimitiveType.LineList, ref oCustomTickLines, majorPoints, true, 1f, LinePattern.Solid, 1, LineEndStyle.None,
								0, LineAntialias.Normal, true, false, reducedTicksPerLayoutIndex);
						}
						else
						{
							majorTickCache[iLayoutIndex] = m_rd.CreateLines(majorPoints, true, 1f, LinePattern.Solid, 1, LineEndStyle.None,
								xAxis.m_majorTickStyle.Color.ToArgb(), LineAntialias.Normal, true, false);
						}
					}

					if (xAxis.m_bCustomTicksEnabled)
					{
						m_rd.DrawWithDrawData(oCustomTickLines);
						GeneralTools.Release(oCustomTickLines);
					}
					else
					{
						m_rd.DrawWithDrawData(majorTickCache[iLayoutIndex]);
						RenderObject.Release(majorTickCache);
					}
				}

				if (clip_params != null)
				{
					m_rd.EndStencil();
				}

				// Nibs show only when the visible range reaches an axis end. One range beyond also
				// counts. Example: min 0, max 10 accepts dMin 0 or 10 and dMax 10 or 20.
				double dRange = xAxis.m_dMaximum - xAxis.m_dMinimum;
				bool bAtMinimum = dMin == xAxis.m_dMinimum || dMin == xAxis.m_dMinimum + dRange;
				bool bAtMaximum = dMax == xAxis.m_dMaximum || dMax == xAxis.m_dMaximum + dRange;

				if (bDrawScaleNibs && (bAtMinimum || bAtMaximum))
				{
					RectangleRD rcNearNib = new RectangleRD(rcAxisLine.X, fNibY,
						(float)xAxis.m_scaleNib.m_size.Width, (float)xAxis.m_scaleNib.m_size.Height);
					RectangleRD rcFarNib = new RectangleRD(rcAxisLine.X + rcAxisLine.Width - (float)xAxis.m_scaleNib.m_size.Width, fNibY,
						(float)xAxis.m_scaleNib.m_size.Width, (float)xAxis.m_scaleNib.m_size.Height);

					// On a reversed axis the maximum nib sits at the near (left) end and the
					// minimum nib at the far end.
					if (xAxis.m_bReversed)
					{
						if (bAtMaximum)
							xAxis.MaxNibRect = rcNearNib;
						if (bAtMinimum)
							xAxis.MinNibRect = rcFarNib;
					}
					else
					{
						if (bAtMaximum)
							xAxis.MaxNibRect = rcFarNib;
						if (bAtMinimum)
							xAxis.MinNibRect = rcNearNib;
					}

					// Each nib is drawn as a full rectangle in the nib colour, then a 1 px inset
					// fill. The default fill is darkened, and hover or drag replaces it.
					ColorRD nibFillColor = xAxis.m_scaleNib.Color.Blend(ColorRD.Black, 50d);

					if (bAtMaximum)
					{
						m_rd.DrawRect(xAxis.MaxNibRect, xAxis.m_scaleNib.Color);
						if (xAxis.HoveredPart == AxisXYBase.HoverPart.MaximumNib || xAxis.DraggedPart == AxisXYBase.DragPart.MaximumNib)
						{
							if (xAxis.m_mouseHighlight == Highlight.Simple)
							{
								nibFillColor = xAxis.m_scaleNib.Color.Blend(ColorRD.White, 50d);
							}
							else if (xAxis.m_mouseHighlight == Highlight.Blink)
							{
								m_iBlinkCounter++;
								nibFillColor = xAxis.m_scaleNib.Color.Blend(m_blinkColor, 50d);
							}
						}
						m_rd.DrawRect(new RectangleRD(xAxis.MaxNibRect.X + 1f, xAxis.MaxNibRect.Y + 1f,
							xAxis.MaxNibRect.Width - 2f, xAxis.MaxNibRect.Height - 2f), nibFillColor);
					}

					if (bAtMinimum)
					{
						m_rd.DrawRect(xAxis.MinNibRect, xAxis.m_scaleNib.Color);
						if (xAxis.HoveredPart == AxisXYBase.HoverPart.MinimumNib || xAxis.DraggedPart == AxisXYBase.DragPart.MinimumNib)
						{
							if (xAxis.m_mouseHighlight == Highlight.Simple)
							{
								nibFillColor = xAxis.m_scaleNib.Color.Blend(ColorRD.White, 50d);
							}
							else if (xAxis.m_mouseHighlight == Highlight.Blink)
							{
								m_iBlinkCounter++;
								nibFillColor = xAxis.m_scaleNib.Color.Blend(m_blinkColor, 50d);
							}
						}
						m_rd.DrawRect(new RectangleRD(xAxis.MinNibRect.X + 1f, xAxis.MinNibRect.Y + 1f,
							xAxis.MinNibRect.Width - 2f, xAxis.MinNibRect.Height - 2f), nibFillColor);
					}
				}

				// A scale break is drawn only for a clipped segment with a break index, and only
				// while the cache is dirty.
				if (xAxis.IsCacheDirty(iPrintMode) && clip_params != null && 0 <= clip_params.ScaleBreakIndex)
				{
					ElvaRo.WPF.ChartingMVVM.Axes.ScaleBreak oScaleBreak = xAxis.ScaleBreakList[clip_params.ScaleBreakIndex];
					if (oScaleBreak.m_style != ScaleBreakStyle.None)
					{
						DrawScaleBreak(xAxis, clip_params, oScaleBreak);
					}
				}
			}
			#endregion

			#region Draw AxisTitles

			if (bDrawTitles)
			{
				float fAxisYPos = fYAxisPos;
				bool bTitleAutoPlacement = false;
				if (oMainViewAxisLayout != null)
				{
					bTitleAutoPlacement = oMainViewAxisLayout.m_bXAxisTitleAutoplacement;
				}
				int iTickSize = 0;
				int iMajorTickSize = 0;
				int iMinorTickSize = 0;

				// Only the part of a tick reaching past the axis counts. Far uses the full length,
				// Center half, Near none.
				if (xAxis.m_majorTickStyle != null && xAxis.m_majorTickStyle.m_bVisible)
				{
					if (xAxis.m_majorTickStyle.Alignment == Alignment.Far)
						iMajorTickSize = xAxis.m_majorTickStyle.m_iLineLength;
					else if (xAxis.m_majorTickStyle.Alignment == Alignment.Center)
						iMajorTickSize = xAxis.m_majorTickStyle.m_iLineLength / 2;
					else
						iMajorTickSize = 0;
				}
				if (xAxis.m_minorTickStyle != null
					&& xAxis.m_minorTickStyle.m_bVisible)
				{
					if (xAxis.m_minorTickStyle.Alignment == Alignment.Far)
						iMinorTickSize = xAxis.m_minorTickStyle.m_iLineLength;
					else if (xAxis.m_minorTickStyle.Alignment == Alignment.Center)
						iMinorTickSize = xAxis.m_minorTickStyle.m_iLineLength / 2;
					else
						iMinorTickSize = 0;
				}
				iTickSize = Math.Max(iMajorTickSize, iMinorTickSize);

				if (xAxis.m_title != null && xAxis.m_title.m_bVisible)
				{
					xAxis.m_title.BoundsRect = RectangleRD.Empty;
					int nDistanceFromAxis = xAxis.m_title.m_iDistanceFromAxis;

					if (bTitleAutoPlacement)
					{
						// Example: thickness 2, tick 8, gap 3, spacing 5, labels 12 give 8+3+5+12
						// = 28 px offset.
						int nAxisSizeIncTicksIncGaps = (int)(Math.Max(xAxis.m_dAxisThickness, (double)iTickSize) +
							xAxis.m_dLabelTickGap + xAxis.TitleSpacing);
						if (xAxis.m_bLabelsVisible)
							nAxisSizeIncTicksIncGaps += (int)xAxis.LabelsHeight;
						if (xAxis.m_title.m_enumVertAlign == XAxisTitleAlignmentVertical.Top)
							fAxisYPos += nAxisSizeIncTicksIncGaps - xAxis.m_title.TextOffset;
						else if (xAxis.m_title.m_enumVertAlign == XAxisTitleAlignmentVertical.Bottom)
							fAxisYPos -= nAxisSizeIncTicksIncGaps;
						// Auto placement zeroes the user distance only while the position is
						// computed. It is restored right after InitializeAxisTitlePosition, so the
						// setting survives.
						xAxis.m_title.m_iDistanceFromAxis = 0;
					}

					// Text size is measured once and kept until it is reset to Empty.
					if (xAxis.m_title.TextSize == RectangleRD.Empty)
					{
						xAxis.m_title.TextSize = getFormattedText(xAxis.m_title.m_strTitleText, xAxis.m_title.SharedFont);
					}

					BatchTextDrawItem oTitleInfo = InitializeAxisTitlePosition(
						xAxis, xAxis.m_title, fAxisYPos, ref oOtherLabelList, false);

					oTitleList.Add(oTitleInfo);
					xAxis.m_title.m_iDistanceFromAxis = nDistanceFromAxis;

					// mouse highlight
					if (m_viewXY.m_oHit.m_oCursorPosition == (object)xAxis.m_title
						&& xAxis.m_title.m_mouseHighlight != Highlight.None)
					{
						oTitleInfo.Color = fnAssignAxisTextMouseStrokeColor(xAxis.m_title);
					}

					PointFloat pfOGTempPos = fnCalculateTextPosition(oTitleInfo, getFormattedText);

					RectangleRD position = new RectangleRD(
						pfOGTempPos.X - (xAxis.m_title.TextSize.Width / 2f),
						pfOGTempPos.Y - (xAxis.m_title.TextSize.Height / 2f),
						xAxis.m_title.TextSize.Width, xAxis.m_title.TextSize.Height);

					// Bounds are truncated to whole pixels around the centred text position.
					xAxis.m_title.BoundsRect = new RectangleRD(
						(int)position.Left, (int)position.Top,
						(int)position.Width, (int)position.Height);

					xAxis.m_title.UpdateBounds();

					fnDrawOGText(
						position, new PointFloat(0.5f, 0.5f), xAxis.m_title.m_fill,
						false, RectangleRD.Empty, xAxis.m_title.m_dAngle,
						xAxis.m_title.m_border.m_style,
						(float)xAxis.m_title.m_border.m_dWidth,
						xAxis.m_title.m_border.m_colorBorder,
						xAxis.m_title.m_border.m_dropShadow, false);
				}

				#region UNITS
				if (xAxis.m_units != null && xAxis.m_units.m_bVisible)
				{
					xAxis.m_units.BoundsRect = RectangleRD.Empty;
					// Reset, because the title block may have moved fAxisYPos.
					fAxisYPos = fYAxisPos;

					int nDistanceFromAxis = xAxis.m_units.m_iDistanceFromAxis;
					if (bTitleAutoPlacement)
					{
						// Same offset as the title, but the thickness is truncated before the max
						// and no TextOffset is subtracted.
						int nAxisSizeIncTicksIncGaps = (int)(Math.Max((int)xAxis.m_dAxisThickness,
							iTickSize) + xAxis.m_dLabelTickGap +
							xAxis.UnitsSpacing);
						if (xAxis.m_bLabelsVisible)
							nAxisSizeIncTicksIncGaps += (int)xAxis.LabelsHeight;
						if (xAxis.m_units.m_enumVertAlign == XAxisTitleAlignmentVertical.Top)
							fAxisYPos += nAxisSizeIncTicksIncGaps;
						else if (xAxis.m_units.m_enumVertAlign == XAxisTitleAlignmentVertical.Bottom)
							fAxisYPos -= nAxisSizeIncTicksIncGaps;
						xAxis.m_units.m_iDistanceFromAxis = 0;
					}

					if (xAxis.m_units.TextSize == RectangleRD.Empty)
					{
						xAxis.m_units.TextSize = getFormattedText(xAxis.m_units.m_strTitleText,
						xAxis.m_units.SharedFont);
					}
					BatchTextDrawItem oTitleInfo = InitializeAxisTitlePosition(
						xAxis, xAxis.m_units, fAxisYPos, ref oOtherLabelList, true);
					oTitleList.Add(oTitleInfo);
					xAxis.m_units.m_iDistanceFromAxis = nDistanceFromAxis;

					// mouse highlight
					if (m_viewXY.m_oHit.m_oCursorPosition == (object)xAxis.m_units
						&& xAxis.m_units.m_mouseHighlight != Highlight.None)
					{
						oTitleInfo.Color = fnAssignAxisTextMouseStrokeColor(xAxis.m_units);
					}

					PointFloat pfOGTempPos = fnCalculateTextPosition(oTitleInfo, getFormattedText);

					RectangleRD position = new RectangleRD(
						pfOGTempPos.X - (xAxis.m_units.TextSize.Width / 2f),
						pfOGTempPos.Y - (xAxis.m_units.TextSize.Height / 2f),
						xAxis.m_units.TextSize.Width, xAxis.m_units.TextSize.Height);

					xAxis.m_units.BoundsRect = new RectangleRD(
						(int)position.Left, (int)position.Top,
						(int)position.Width, (int)position.Height);

					xAxis.m_units.UpdateBounds();

					fnDrawOGText(
						position, new PointFloat(0.5f, 0.5f), xAxis.m_units.m_fill,
						false, RectangleRD.Empty, xAxis.m_units.m_dAngle,
						xAxis.m_units.m_border.m_style,
						(float)xAxis.m_units.m_border.m_dWidth,
						xAxis.m_units.m_border.m_colorBorder,
						xAxis.m_units.m_border.m_dropShadow, false);
				}
				#endregion
			}

			#endregion
		}
	}
}

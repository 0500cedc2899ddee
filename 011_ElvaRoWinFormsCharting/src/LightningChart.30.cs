/*
 * Computes grid line geometry and draws line series cursors for the XY view of the chart control.
 * Both minor grid methods return flat point arrays holding two points per line: one for linear
 * axes and one for logarithmic axes, which also fills a parallel array of data values.
 * CreatePatternedGridLinePoints turns such point pairs into short dash segments that run between
 * the view margins. RenderLineSeriesCursors goes through the cursors, maps each X value to a
 * screen coordinate, and can snap it to tracked series data. It then draws the line and markers
 * and stores the marker bounds for each cursor. The code shares the m_viewXY margins, oapci and
 * oapch as the horizontal and vertical extents, and the m_rd clip and antialias state, which the
 * code saves before its own drawing and then restores.
 */
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Views.ViewXY;

using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

using System.Windows.Forms;
using ElvaRo.WinForms.Charting.SeriesXY;

using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Views;

namespace ElvaRo.WinForms.Charting
{
	public sealed partial class LightningChart : 
		System.Windows.Forms.UserControl, 
		IChartNode, IChartNodeInt
	{
		/// <summary>
		/// Places arrCount-1 minor lines inside each gap between consecutive major values, then
		/// extends the pattern below the first major and above the last, keeping only lines inside
		/// the area. Returns null when majorValues is empty. If arrCount is zero, every loop is
		/// skipped and an empty array comes back.
		/// </summary>
		private PointFloat[] CalculateMinorGridLines(double[] majorValues, AxisXYBase axis, double dScaleArg1, double dUnusedArg,
			double dScaleArg2, double dScaleArg3, float fLineStart, float fLineEnd, float fAreaMin, float fAreaMax)
		{
			// Any axis that is not an AxisX takes the AxisY branch, so axis must be one of the two
			// types.
			var axisX = axis as AxisX;
			var axisY = axis as AxisY;
			// A reversed axis swaps the area bounds so the range checks below can use one pair of
			// limits with the inv flag; fOrgMin and fOrgMax keep the unswapped bounds that ctlmk
			// needs.
			var inv = axis.m_bReversed;
			var fOrgMin = fAreaMin;
			var fOrgMax = fAreaMax;
			if (inv)
			{
				// Switch
				float tmp = fAreaMin;
				fAreaMin = fAreaMax;
				fAreaMax = tmp;
			}
			int arrCount = axis.m_iMinorDivCount;
			int Axis2Length = majorValues.Length;
			if (Axis2Length == 0)
				return null;
			// The capacity is generous, because each gap only yields arrCount-1 lines. Example: 5
			// majors and arrCount 4 give 4*4+2*4 = 24 lines, or 48 points.
			int iArrayMax = (Axis2Length - 1) * arrCount + 2 * arrCount;
			PointFloat[] arrGridLines = new PointFloat[2 * iArrayMax];
			int ip = 0;
			double dPrev;
			double dAfter;
			// Calculate the interval
			dPrev = majorValues[0];
			// With a single major value there is no second major, so the major division magnitude
			// stands in as the gap width.
			dAfter = dPrev + axis.m_dMajorDivMagnitude;
			if (1 < Axis2Length)
				dAfter = majorValues[1];
			double dInterval = (dAfter - dPrev) / arrCount;
			// Grid between major div lines
			for (int j = 0; j < Axis2Length - 1; j++)
			{
				dPrev = majorValues[j];
				dAfter = majorValues[j + 1];
				dInterval = (dAfter - dPrev) / arrCount;
				// k starts at 1 and stops before arrCount, so no minor line lands on a major
				// position. Example: gap 0..10 with arrCount 5 gives lines at 2, 4, 6 and 8.
				for (int k = 1; k < arrCount; k++)
				{
					double dDivCoord = dPrev + dInterval * k;
					if (axisX != null)
					{
						// The coordinate is rounded to a whole pixel so the grid lines fall on
						// pixel boundaries.
						float fX = MathRoutines.RoundToInt((float)axisX.ctlmk(dScaleArg1, 0, 0, dDivCoord, dScaleArg2, dScaleArg3, fOrgMin, fOrgMax));
						arrGridLines[ip].X = fX;
						arrGridLines[ip].Y = fLineStart;
						arrGridLines[ip + 1].X = fX;
						arrGridLines[ip + 1].Y = fLineEnd;
					}
					else
					{
						float fY = MathRoutines.RoundToInt(axisY.umqef(dDivCoord));
						arrGridLines[ip].X = fLineStart;
						arrGridLines[ip].Y = fY;
						arrGridLines[ip + 1].X = fLineEnd;
						arrGridLines[ip + 1].Y = fY;
					}
					ip += 2;
				}
			}
			// Before first major line
			dPrev = majorValues[0];
			// Lines below the first major step downward using the first gap's spacing; the loop
			// after the last major reuses this same dInterval.
			dAfter = dPrev + axis.m_dMajorDivMagnitude;
			if (1 < Axis2Length)
				dAfter = majorValues[1];
			dInterval = (dAfter - dPrev) / arrCount;
			for (int k = 1; k < arrCount; k++)
			{
				double dDivCoord = dPrev - dInterval * k;
				if (axisX != null)
				{
					float fX = MathRoutines.RoundToInt((float)axisX.ctlmk(dScaleArg1, 0, 0, dDivCoord, dScaleArg2, dScaleArg3, fOrgMin, fOrgMax));
					// On a normal X axis the line is kept when it is not left of fAreaMin. When
					// the axis is reversed, fAreaMin holds the swapped bound and the comparison
					// flips.
					if ((fAreaMin <= fX && !inv) || (fX <= fAreaMin && inv))
					{
						arrGridLines[ip].X = fX;
						arrGridLines[ip].Y = fLineStart;
						arrGridLines[ip + 1].X = fX;
						arrGridLines[ip + 1].Y = fLineEnd;
						ip += 2;
					}
				}
				else
				{
					float fY = MathRoutines.RoundToInt(axisY.umqef(dDivCoord));
					// For Y, the lines below the first major are checked against fAreaMax, which
					// is the opposite end from X. The comparison flips again when the axis is
					// reversed.
					if ((fY <= fAreaMax && !inv) || (fY >= fAreaMax && inv))
					{
						arrGridLines[ip].X = fLineStart;
						arrGridLines[ip].Y = fY;
						arrGridLines[ip + 1].X = fLineEnd;
						arrGridLines[ip + 1].Y = fY;
						ip += 2;
					}
				}
			}
			// After the last major line
			dAfter = majorValues[Axis2Length - 1];
			for (int k = 1; k < arrCount; k++)
			{
				double dDivCoord = dAfter + dInterval * k;
				if (axisX != null)
				{
					float fX = MathRoutines.RoundToInt((float)axisX.ctlmk(dScaleArg1, 0, 0, dDivCoord, dScaleArg2, dScaleArg3, fOrgMin, fOrgMax));
					// The lines past the last major are checked against fAreaMax for X and against
					// fAreaMin for Y, the mirror of the checks before the first major.
					if ((fX <= fAreaMax && !inv) || (fAreaMax <= fX && inv))
					{
						arrGridLines[ip].X = fX;
						arrGridLines[ip].Y = fLineStart;
						arrGridLines[ip + 1].X = fX;
						arrGridLines[ip + 1].Y = fLineEnd;
						ip += 2;
					}
				}
				else
				{
					float fY = MathRoutines.RoundToInt(axisY.umqef(dDivCoord));
					if ((fAreaMin <= fY && !inv) || (fAreaMin >= fY && inv))
					{
						arrGridLines[ip].X = fLineStart;
						arrGridLines[ip].Y = fY;
						arrGridLines[ip + 1].X = fLineEnd;
						arrGridLines[ip + 1].Y = fY;
						ip += 2;
					}
				}
			}
			// Trims the array to the points actually written, two for each line that was kept.
			if (ip < iArrayMax * 2)
				System.Array.Resize(ref arrGridLines, ip);
			return arrGridLines;
		}

		/// <summary>
		/// Calculates minor grid lines between and outside major divisions, scaled by logarithm base.
		/// </summary>
		/// <returns>Null if point collection is empty.</returns>
		private PointFloat[] CalculateLogMinorGridLines(PointFloat[] majorLinePoints, double[] majorValues,
			bool bIsXAxis, int iMinorCount, float fLineStart, float fLineEnd, float fAreaMin, float fAreaMax,
			bool bOption, double dLogBase, AxisBase axis, out double[] minorValues)
		{
			// majorValues must hold at least arrayLen entries, one for each major line.
			var arrayLen = majorLinePoints.Length / 2;  // 2 points per line
			if (arrayLen == 0)
			{
				minorValues = null;
				return null;
			}
			int iArrayMax = (arrayLen - 1) * iMinorCount + 2 * iMinorCount;
			PointFloat[] arrGridLines = new PointFloat[2 * iArrayMax];
			// minorValues runs parallel to the lines: line n, which uses points 2n and 2n+1,
			// stores its data value at index n, hence count / 2.
			minorValues = new double[iArrayMax];
			int count = 0;
			float fXY;
			double dPrev, dInterval;
			AxisX axisX = null;
			AxisY axisY = null;

			if (bIsXAxis)
				axisX = axis as AxisX;
			else
				axisY = axis as AxisY;

			// Steps evenly in data space between majors, and j = 0 starts on the major value
			// itself. Example: majors 10 and 100 with iMinorCount 9 give an interval of 10 and
			// values 10, 20, ... 90.
			for (int i = 0; i < arrayLen - 1; i++)
			{
				dInterval = (majorValues[i + 1] - majorValues[i]) / iMinorCount;
				dPrev = majorValues[i];

				if (bIsXAxis)
				{
					for (int j = 0; j < iMinorCount; j++)
					{
						fXY = axisX.ctlmj(dPrev, false);
						if (fAreaMin <= fXY && fXY <= fAreaMax)
						{
							arrGridLines[count].X = fXY;
							arrGridLines[count].Y = fLineStart;
							arrGridLines[count + 1].X = fXY;
							arrGridLines[count + 1].Y = fLineEnd;
							minorValues[count / 2] = dPrev;
							count += 2;
						}
						dPrev += dInterval;
					}
				}
				else
				{
					for (int j = 0; j < iMinorCount; j++)
					{
						// Y coordinates are mapped against the area start and length, and only
						// lines that land inside the area are kept.
						fXY = axisY.umqea(dPrev, fAreaMin, fAreaMax - fAreaMin);
						if (fAreaMin <= fXY && fXY <= fAreaMax)
						{
							arrGridLines[count].X = fLineStart;
							arrGridLines[count].Y = fXY;
							arrGridLines[count + 1].X = fLineEnd;
							arrGridLines[count + 1].Y = fXY;
							minorValues[count / 2] = dPrev;
							count += 2;

						}
						dPrev += dInterval;
					}
				}
			}
			dPrev = majorValues[0]; // Before first major line
			// Below the first major, the step is one iMinorCount-th of the distance down to
			// major/base. Example: major 10, base 10 and count 9 give an interval of 1 and values
			// 10, 9, ... 2. The j = 0 value repeats the first major.
			dInterval = (majorValues[0] - majorValues[0] / dLogBase) / iMinorCount;
			for (int j = 0; j < iMinorCount; j++)
			{
				if (bIsXAxis)
				{
					fXY = axisX.ctlmj(dPrev, false);

					if (fAreaMin <= fXY && fXY <= fAreaMax)
					{
						arrGridLines[count].X = fXY;
						arrGridLines[count].Y = fLineStart;
						arrGridLines[count + 1].X = fXY;
						arrGridLines[count + 1].Y = fLineEnd;
						minorValues[count / 2] = dPrev;
						count += 2;
					}
				}
				else
				{
					float fYX = axisY.umqea(dPrev, fAreaMin, fAreaMax - fAreaMin);
					if (fAreaMin <= fYX && fYX <= fAreaMax)
					{
						arrGridLines[count].X = fLineStart;
						arrGridLines[count].Y = fYX;
						arrGridLines[count + 1].X = fLineEnd;
						arrGridLines[count + 1].Y = fYX;
						minorValues[count / 2] = dPrev;
						count += 2;
					}
				}
				dPrev -= dInterval;
			}
			dPrev = majorValues[arrayLen - 1]; // After the last major line
			// Above the last major, the step is one iMinorCount-th of the distance up to
			// major*base. Example: major 100, base 10 and count 9 give an interval of 100 and
			// values 100, 200, ... 900. The gap loop stops before the last major, so it first
			// appears here.
			dInterval = (majorValues[arrayLen - 1] * dLogBase - majorValues[arrayLen - 1]) / iMinorCount;
			for (int j = 0; j < iMinorCount; j++)
			{
				if (bIsXAxis)
				{
					fXY = axisX.ctlmj(dPrev, false);
					if (fAreaMin <= fXY && fXY <= fAreaMax)
					{
						arrGridLines[count].X = fXY;
						arrGridLines[count].Y = fLineStart;
						arrGridLines[count + 1].X = fXY;
						arrGridLines[count + 1].Y = fLineEnd;
						minorValues[count / 2] = dPrev;
						count += 2;
					}
				}
				else
				{
					float fYX = axisY.umqea(dPrev, fAreaMin, fAreaMax - fAreaMin);
					if (fAreaMin <= fYX && fYX <= fAreaMax)
					{
						arrGridLines[count].X = fLineStart;
						arrGridLines[count].Y = fYX;
						arrGridLines[count + 1].X = fLineEnd;
						arrGridLines[count + 1].Y = fYX;
						minorValues[count / 2] = dPrev;
						count += 2;
					}
				}
				dPrev += dInterval;
			}
			// Both arrays shrink together so that minorValues keeps exactly one entry per kept
			// line.
			if (count < iArrayMax * 2)
			{
				System.Array.Resize(ref arrGridLines, count);
				System.Array.Resize(ref minorValues, count / 2);
			}
			return arrGridLines;
		}

		/// <summary>
		/// Returns null for null input or when either extent is not positive. Each input pair only
		/// supplies the fixed coordinate from its first point; every output line spans margin to
		/// margin. The span is cut into squareScale cells of splitLineLength pixels, and each cell
		/// holds lineSegments dashes whose start and end offsets are stored in linePartitions.
		/// </summary>
		private PointFloat[] CreatePatternedGridLinePoints(PointFloat[] linePoints, bool bVertical, GridOptions gridOptions)
		{
			if (linePoints == null || oapci <= 0 || oapch <= 0)
				return null;

			int inputLen = linePoints.Length;

			float minLine = 0f, maxLine = 0f; 
			if (bVertical) { // vertical lines
				// Vertical lines run from the top margin to oapch minus the bottom margin;
				// horizontal lines run from the left margin to oapci minus the right margin.
				minLine = m_viewXY.m_iMarginTop; 
				maxLine = oapch - m_viewXY.m_iMarginBottom; 
			} else
            { // horizontal lines
				minLine = m_viewXY.m_iMarginLeft; 
				maxLine = oapci - m_viewXY.m_iMarginRight; 
			}

			int lineSegments = 1, splitLineLength = 5, squareScale = 1; 
			float[] linePartitions; 
			if (gridOptions.m_enumPattern == LinePattern.Dash)
			{
				lineSegments = 1; 
				// Size each dash by the pattern scale
				splitLineLength = splitLineLength * gridOptions.m_iPatternScale; 
				// Dash example: a span of 400 px with pattern scale 2 gives cells of 10 px and
				// ceil(400/10) = 40 cells, each holding one dash from offset 0 to 5. The span
				// divided by an int stays a float, so Ceiling counts the partial last cell.
				squareScale = (int)System.Math.Ceiling((double)((maxLine - minLine) / splitLineLength)); 
				linePartitions = new float[lineSegments * 2]; 
				linePartitions[0] = 0; 
				linePartitions[1] = 0.5f * splitLineLength; 
			} else if (gridOptions.m_enumPattern == LinePattern.Dot)
			{
				lineSegments = 1; 
				splitLineLength = 4;
				splitLineLength = splitLineLength * gridOptions.m_iPatternScale; 
				squareScale = (int)System.Math.Ceiling((double)((maxLine - minLine) / splitLineLength)); 
				linePartitions = new float[lineSegments * 2]; 
				linePartitions[0] = 0; 
				// Dot uses a 4 px base cell with a dash covering the first fifth of it.
				linePartitions[1] = 0.2f * splitLineLength; 
			} else if (gridOptions.m_enumPattern == LinePattern.DashDot)
			{
				lineSegments = 2; 
				splitLineLength = splitLineLength * gridOptions.m_iPatternScale; 
				squareScale = (int)System.Math.Ceiling((double)((maxLine - minLine) / splitLineLength)); 
				linePartitions = new float[lineSegments * 2]; 
				linePartitions[0] = 0; 
				// DashDot has two segments per cell. With scale 4 the cell is 20 px, so the dash
				// covers 0 to 8 and the dot covers 13 to 15.
				linePartitions[1] = 0.4f * splitLineLength; 
				linePartitions[2] = 0.65f * splitLineLength; 
				linePartitions[3] = 0.75f * splitLineLength; 
			} else if (gridOptions.m_enumPattern == LinePattern.SmallDot)
			{
				lineSegments = 1; 
				splitLineLength = 2;
				splitLineLength = splitLineLength * gridOptions.m_iPatternScale; 
				squareScale = (int)System.Math.Ceiling((double)((maxLine - minLine) / splitLineLength)); 
				linePartitions = new float[lineSegments * 2]; 
				linePartitions[0] = 0; 
				linePartitions[1] = 0.5f * splitLineLength; 
			} else
            { 
				// Solid line
				lineSegments = 1; 
				// A solid line is a single segment covering the whole span, so splitLineLength is
				// never used because j only takes the value 0.
				squareScale = 1;
				linePartitions = new float[lineSegments * 2]; 
				linePartitions[0] = 0; linePartitions[1] = maxLine - minLine; 
			}

			int countOfChunks = squareScale * lineSegments; 
			int chunkItemsPerFiber = inputLen / 2;  // 2 points per line
			PointFloat[] stemData = null; 
			// Point count = lines × cells × segments × 2. Example: 3 lines, 40 cells and 1 segment
			// give 240 points. The > 0 test also skips a product that is zero or negative, such as
			// one from a negative span.
			if (chunkItemsPerFiber != 0 && (chunkItemsPerFiber * countOfChunks * 2) > 0)
			{
				stemData = new PointFloat[chunkItemsPerFiber * countOfChunks * 2]; 
				int count = 0; 
				for (int i = 0; i < inputLen; i += 2)
				{
					for (int j = 0; j < squareScale; j++)
					{
						for (int k = 0; k < lineSegments * 2; k++)
						{
							if (bVertical)
							{
								stemData[count].X = linePoints[i].X;
								// Each offset is rounded to the nearest whole pixel before it is
								// added to the start of its cell.
								stemData[count++].Y = minLine + j * splitLineLength + (float)ChartTools.RoundToNearestInterval(linePartitions[k], 1.0);
							}
							else
							{
								stemData[count].X = minLine + j * splitLineLength + (float)ChartTools.RoundToNearestInterval(linePartitions[k], 1.0);
								stemData[count++].Y = linePoints[i].Y;
							}
						}
					}
				}
			}
			return stemData;
		}

		/// <summary>
		/// True only when fX lies strictly left of the left margin or strictly right of oapci minus
		/// the right margin; the boundaries themselves count as inside.
		/// </summary>
		private bool IsOutsideHorizontalMargins(float fX)
		{
			return fX < m_viewXY.m_iMarginLeft || fX > oapci - m_viewXY.m_iMarginRight;
		}
		/// <summary>
		/// Renders line series cursors
		/// </summary>
		/// <param name="xAxis"></param>
		private void RenderLineSeriesCursors(
			AxisX xAxis, double dMin, double dMax,
			bool bBehind, int iBreakCheckArg)
		{
			// A null cursor list is treated the same as an empty one.
			int iCursorCount = m_viewXY.m_listCursors != null ? m_viewXY.m_listCursors.Count : 0;
			if (iCursorCount < 1)
				return;
			// Turns the renderer's antialias setting off; this is the same setter the point
			// tracking code later uses to restore the setting it saved.
			m_rd.mcrjl(false);
			// Draw cursors in backwards direction, since the latest drawn will be shown
			for (int i = iCursorCount - 1; i >= 0; --i)
			{
				LineSeriesCursor cursor = m_viewXY.m_listCursors[i];
				// Only cursors inside [dMin, dMax] whose m_bBehind matches bBehind are handled in
				// this pass.
				if (cursor.m_dXValue < dMin
					|| cursor.m_dXValue > dMax
					|| cursor.m_bBehind != bBehind)
				{
					continue;
				}
				if (cursor != null)
                    cursor.ysrit(m_viewXY);
				// Binds the cursor lazily to the X axis at m_iAssignXAxisIndex. When the axis list
				// is null, ?.Count gives null, the comparison is false, and the cursor stays
				// unbound.
				if (cursor.nvjfz == null && cursor.m_iAssignXAxisIndex >= 0)
				{
					if (cursor.m_iAssignXAxisIndex < m_viewXY.m_listXAxes?.Count)
						cursor.nvjfz = m_viewXY.m_listXAxes[cursor.m_iAssignXAxisIndex];
				}
				// Collects the screen positions of tracked data. These drive the point markers and
				// the bounds stored at the end; for cursors that are hidden or on another axis,
				// the list stays empty.
				List<PointInt> trackingPoints = new List<PointInt>();
				if (cursor.Visible && cursor.nvjfz == xAxis)
				{
					//Step 1: Search the coordinate value for the cursor's x value

					float fMidUIValue = 0;
					float fCursorValue = 0;
					// At this point nvjfz equals xAxis, so both branches map the value on the same
					// axis.
					if (cursor.nvjfy)
						fCursorValue = cursor.nvjfz.ctlml(cursor.m_dXValue, dMin, dMax);
					else
						fCursorValue = xAxis.ctlml(cursor.m_dXValue, dMin, dMax);

					// fMidUIValue keeps the coordinate from before the scale break adjustment, and
					// the series solvers use it.
					fMidUIValue = fCursorValue;
					// When the coordinate is flagged and the axis reports breaks, the cursor moves
					// to the nearer edge of the break. Example: break 10..20 with X at 12 gives
					// |10-12| = 2 < |20-12| = 8, so it uses the begin edge. If the value is still
					// flagged, the cursor is skipped.
					if (ChartTools.cyjek(fCursorValue) && cursor.nvjfz.ctlmg(iBreakCheckArg))
					{
						ScaleBreak itemDip = cursor.nvjfz.ctlnh(cursor.m_dXValue);
						if (itemDip != null)
						{
							if (Math.Abs(itemDip.m_dBegin - cursor.m_dXValue) < Math.Abs(itemDip.m_dEnd - cursor.m_dXValue))
								fCursorValue = cursor.nvjfz.ctlmj(itemDip.m_dBegin, false);
							else
								fCursorValue = cursor.nvjfz.ctlmj(itemDip.m_dEnd, false);
						}
					}
					if (ChartTools.cyjek(fCursorValue))
						continue;

					//Step 2: If hair cross, then query hair cross UI y's with snap

					if (cursor.m_enumStyle == CursorStyle.HairCrossTracking
						|| cursor.m_enumStyle == CursorStyle.PointTracking
						|| cursor.m_bSnapToPoints)
					{
						IList<PointLineSeriesBase> listLines = m_viewXY.GetAllLineSeries();
						RectangleRD rdArea = m_rd.mcrjw();
						// Use UI clipping for cursors
						m_rd.mcroc(m_viewXY.nvjly);
						bool bDataFound = false;
						double dNearestXFound = 0;
						double dXConstraint = cursor.m_dXValue;
						double dNearestXDynamic = 0;
						bool bActiveDataFound = false;
						foreach (var line in listLines)
						{
							if (line.m_bVisible == false
								|| line.m_bEnableCursorTracking == false
								|| line.nvjfz != xAxis)
								continue;
							// The TrackLineSeries delegate can exclude a series; when no delegate
							// is set, every eligible series is tracked.
							if (cursor.TrackLineSeries?.Invoke(line as ITrackable) ?? true)
							{
								float fXCoord = fCursorValue;
								var yCoordRes = new LineSeriesCoordinateSolveResult() { SolveStatus = LineSeriesSolveStatus.NoPointsFound };
								// Should custom search be performed?
								var getValFunc = cursor.SolveYValue?.Invoke(line as ITrackable);
								if (getValFunc.HasValue)
								{
									var tmp1 = getValFunc.GetValueOrDefault();
									yCoordRes = tmp1;
									if (yCoordRes.SolveStatus == LineSeriesSolveStatus.ValidCoordinatesFound)
										fXCoord = (float)yCoordRes.NearestX;
								}
								else if (!(line is FreeformPointLineSeries))
								{
									if (line is HighLowSeriesBase)
										yCoordRes = ((ISingleLineSeriesSolveResultReturningSeries)line).SolveYCoordAtXCoord(fMidUIValue, false);
									else if (line is ProgressiveSingleLineSeriesBase)
										yCoordRes = ((ISingleLineSeriesSolveResultReturningSeries)line).SolveYCoordAtXCoord(fMidUIValue, false);
								}
								// A series whose X falls outside the plot margins is skipped and
								// does not count as active data.
								if (IsOutsideHorizontalMargins(fXCoord))
									continue;
								bActiveDataFound = true;
								var solveRes = new DigitalLineSeriesCoordinateSolveResult()
								{
									SolveStatus = LineSeriesSolveStatus.NoPointsFound
								};
								// The found flag and the nearest-X values are passed by ref to
								// every series in turn, so the check after the block series sees
								// their combined result.
								qbuhx(xAxis, dMin, dMax,
									cursor, trackingPoints,
									ref bDataFound, ref dNearestXFound, dXConstraint, ref dNearestXDynamic,
									line, line.m_lineStyle.nvjes, ref fXCoord, ref yCoordRes, ref solveRes,
									true);
							}
						}
						// Search into block series as well
						var seriesList = new tcwyx((IList)m_viewXY.m_listSampleDataBlockSeries);
						seriesList.topsn(m_viewXY.m_listLiteLineSeries);
						seriesList.topsn(m_viewXY.m_listDigitalLineSeries);
						foreach (BlockSeriesBase srs in seriesList)
						{
							qbuhw(
								xAxis, dMin, dMax,
								cursor, trackingPoints,
								fCursorValue, ref bDataFound, ref dNearestXFound, dXConstraint, ref dNearestXDynamic,
								srs, true);
						}
						// When the search found data at an X other than the cursor value, the
						// cursor is moved there. pibjl runs while oapcu is locked, and only when
						// oapcu is not null.
						if (bDataFound && dNearestXFound != dXConstraint)
						{
							cursor.pibjj(dNearestXFound); // Change value
							if (this.oapcu != null)
							{
								lock (this.oapcu)
								{
									cursor.pibjl(this.oapcu, dNearestXFound);
								}
							}
						}
						// High-low series draw their own crosshair lines here instead of going
						// through qbuhx.
						foreach (HighLowSeriesBase highLowSeries in m_viewXY.GetAllHighLowSeries())
						{
							if (highLowSeries.m_bVisible == false
								|| highLowSeries.m_bEnableCursorTracking == false
								|| highLowSeries.nvjfz != xAxis)
								continue;
							float fXCoord = fCursorValue;
							ISingleLineSeriesSolveResultReturningSeries ascResPtr = highLowSeries;
							LineSeriesCoordinateSolveResult yCoordRes = new LineSeriesCoordinateSolveResult()
							{
								SolveStatus = LineSeriesSolveStatus.NoPointsFound
							};
							var getValFunc = cursor.SolveYValue?.Invoke(highLowSeries);
							if (getValFunc.HasValue)
							{
								var tmp1 = getValFunc.GetValueOrDefault();
								yCoordRes = tmp1;
								if (yCoordRes.SolveStatus == LineSeriesSolveStatus.ValidCoordinatesFound)
									fXCoord = (float)yCoordRes.NearestX;
							}
							else
							{
								yCoordRes = ascResPtr.SolveYCoordAtXCoord(fMidUIValue, false);
							}
							if (yCoordRes.SolveStatus == LineSeriesSolveStatus.ValidCoordinatesFound)
							{
								// With snapping the X moves to NearestX; without snapping, a
								// single-point result switches to candle mode, which uses fTopMin
								// and fBotMax from bdpkt.
								bool bCandleMode = false;
								if (cursor.m_bSnapToPoints)
									fXCoord = (float)yCoordRes.NearestX;
								else if (yCoordRes.PointCount == 1)
									bCandleMode = true;
								if (IsOutsideHorizontalMargins(fXCoord))
									continue;
								bActiveDataFound = true;
								float fTopMin = 0.0f, fBotMax = 0.0f;
								highLowSeries.bdpkt(ref fXCoord, yCoordRes, bCandleMode, ref fTopMin, ref fBotMax, dMin, dMax);
								if (cursor.m_enumStyle == CursorStyle.HairCrossTracking)
								{
									// A thin crosshair is 1 px and uses the Y as given. Otherwise
									// half the width is subtracted to centre the band. Example:
									// width 3 and CoordTop 100 give a rectangle from 98.5 to
									// 101.5.
									float fLineWidth = 1.0f;
									float fYTop = 0;
									if (cursor.m_bThinHairCross)
										fLineWidth = 1.0f;
									else
										fLineWidth = (float)cursor.m_lineStyle.m_dWidth;
									ColorRD crossColor;
									if (cursor.m_bHairCrossColorMixing)
										crossColor = cursor.m_lineStyle.nvjes.vhurk((highLowSeries.m_lineStyle.nvjes), 40);
									else
										crossColor = cursor.m_lineStyle.nvjes;
									// An area series gets one horizontal line at its top edge;
									// other high-low series get a second line at the bottom edge,
									// which is fTopMin in candle mode and CoordBottom otherwise.
									if (highLowSeries is AreaSeries)
									{
										if (bCandleMode)
										{
											if (cursor.m_bThinHairCross)
												fYTop = (float)fBotMax;
											else
												fYTop = (float)fBotMax - fLineWidth / 2;
										}
										else
										{
											if (cursor.m_bThinHairCross)
												fYTop = (float)yCoordRes.CoordTop;
											else
												fYTop = (float)yCoordRes.CoordTop - fLineWidth / 2;
										}
										// The crosshair rectangle spans the plot width between the
										// left and right margins.
										RectangleRD lineRect = new RectangleRD(
											m_viewXY.m_iMarginLeft, fYTop,
											oapci - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight, fLineWidth);
										m_rd.mcriq(lineRect, crossColor);
									}
									else
									{
										if (bCandleMode)
										{
											if (cursor.m_bThinHairCross)
												fYTop = fBotMax;
											else
												fYTop = fBotMax - fLineWidth / 2;
										}
										else
										{
											if (cursor.m_bThinHairCross)
												fYTop = (float)yCoordRes.CoordTop;
											else
												fYTop = (float)yCoordRes.CoordTop - fLineWidth / 2;
										}
										RectangleRD lineRect = new RectangleRD(
													m_viewXY.m_iMarginLeft, fYTop,
													oapci - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight, fLineWidth);
										m_rd.mcriq(lineRect, crossColor);
										if (bCandleMode)
										{
											if (cursor.m_bThinHairCross)
												fYTop = fTopMin;
											else
												fYTop = fTopMin - fLineWidth / 2;
										}
										else
										{
											if (cursor.m_bThinHairCross)
												fYTop = (float)yCoordRes.CoordBottom;
											else
												fYTop = (float)yCoordRes.CoordBottom - fLineWidth / 2;
										}
										lineRect.Y = fYTop;
										m_rd.mcriq(lineRect, crossColor);
									}
								}
								else if (cursor.m_enumStyle == CursorStyle.PointTracking)
								{
									// Only a HighLowSeries adds a lower point, which is
									// CoordBottom or fTopMin in candle mode. Every high-low series
									// adds the upper point, which is CoordTop or fBotMax in candle
									// mode.
									float fYPoint = (float)yCoordRes.CoordBottom;
									if (highLowSeries is HighLowSeries)
									{
										if (bCandleMode)
										{
											fYPoint = fTopMin;
										}
										trackingPoints.Add(new PointInt((int)fXCoord, (int)fYPoint));
									}
									if (bCandleMode)
										fYPoint = fBotMax;
									else
										fYPoint = (float)yCoordRes.CoordTop;
									trackingPoints.Add(new PointInt((int)fXCoord, (int)fYPoint));
								}
							}
						}
						// When no series contributed and the cursor lies outside the margins, the
						// cursor is not drawn.
						if (!bActiveDataFound && IsOutsideHorizontalMargins(fCursorValue))
							continue;
						// Wipe drawing clip
						m_rd.mcroc(rdArea);
					}

					//Step 3: Get minYCoord and maxYCoord of line.

					int iMinYCoord = 0;
					// A full-height cursor starts at 0 with height oapch; otherwise it starts at
					// the top margin and takes the nvjly height.
					int iMaxYCoord = oapch;
					if (cursor.m_bFullHeight == false)
					{
						iMinYCoord = m_viewXY.m_iMarginTop;
						iMaxYCoord = ((int)this.m_viewXY.nvjly.Height);
					}
					// Rounds the left edge of the line to a pixel. Example: width 3 and coordinate
					// 100.2 give 100.2 - 1.5 + 0.5 = 99.2, which becomes 99, so the centre used at
					// draw time is 100.5.
					float fCursorXCoord = MathRoutines.RoundToInt(fCursorValue - cursor.m_lineStyle.m_dWidth / 2.0 + 0.5);  // nearest pixel
					cursor.nvjkf = new RectangleRD(
						fCursorXCoord, iMinYCoord,
						(float)cursor.m_lineStyle.m_dWidth, iMaxYCoord);

					//Step 4: If the bitmap point marker is given in style and bitmap hasn't been created for it yet
					//		  then create it.
					if (cursor.m_pointStyle.m_enumShape == Shape.Bitmap)
					{
						// The bitmap is built again when its handle is negative or when mcrla
						// reports it, and the new handle is stored in nvjej.
						if (cursor.m_pointStyle.nvjej < 0 || this.m_rd.mcrla(cursor.m_pointStyle.nvjej))
						{
							cursor.m_pointStyle.nvjej =
								m_rd.mcrhi(cursor.m_pointStyle.nvjek, cursor.m_pointStyle.m_iBitmapAlphaLevel);
						}
					}
					//	Mouse highlighting effect
					if (cursor.IsHighlighted())
					{
						ColorRD shadowColor = cursor.m_lineStyle.nvjes;
						if (cursor.m_mouseHighlight == Highlight.Simple)
						{
							shadowColor =
								cursor.m_lineStyle.nvjes.vhurk(ColorRD.FromArgb((int)cursor.m_lineStyle.nvjes.A, ColorRD.White), 50);
						}
						else if (cursor.m_mouseHighlight == Highlight.Blink)
						{
							this.oapcf++;
							shadowColor = cursor.m_lineStyle.nvjes.vhurk(oapbn, 50);
						}
						float fX = (float)(cursor.nvjkf.Left + cursor.m_lineStyle.m_dWidth / 2);
						// mcrmc fills cursor.nvjke by ref, and that object is then passed to
						// mcrje; the other branch does the same with the plain color.
						m_rd.mcrmc(
							tcwts.apumd,
							ref cursor.nvjke,
							new PointFloat[]{
							new PointFloat(fX, cursor.nvjkf.Top),
							new PointFloat(fX, cursor.nvjkf.Bottom) },
							true,
							(float)cursor.m_lineStyle.m_dWidth,
							(tcwte)(cursor.m_lineStyle.m_enumPattern),
							cursor.m_lineStyle.m_iPatternScale,
							(tcwtf)(cursor.m_lineStyle.m_enumAntiAliasing),
							shadowColor.vhurj(),
							cursor.m_lineStyle.nvjfe,
							false, false);
						m_rd.mcrje(cursor.nvjke);
						//	Highlight the points
						if (cursor.m_enumStyle == CursorStyle.PointTracking)
						{
							// Saves the clip, antialias setting and point colors, lightens the
							// colors and sets the border to gray for drawing, then restores them
							// all, so the cursor's own style is not changed for good.
							RectangleRD orgClipRect = m_rd.mcrjw();
							m_rd.mcroc(m_viewXY.nvjly);
							ColorRD orgFillColor = cursor.m_pointStyle.nvjel;
							ColorRD orgTriggColor = cursor.m_pointStyle.nvjem;
							ColorRD orgOpqColor = cursor.m_pointStyle.nvjgf;
							ColorRD orgElemColor = cursor.m_pointStyle.nvjge;
							ColorRD orgBordColor = cursor.m_pointStyle.nvjgg;
							cursor.m_pointStyle.nvjel =
								cursor.m_pointStyle.nvjel.vhurk(ColorRD.FromArgb((int)(cursor.m_pointStyle.nvjel.A), ColorRD.White), 50);
							cursor.m_pointStyle.nvjem =
								cursor.m_pointStyle.nvjem.vhurk(ColorRD.FromArgb((int)(cursor.m_pointStyle.nvjem.A), ColorRD.White), 50);
							cursor.m_pointStyle.nvjgf =
								cursor.m_pointStyle.nvjem.vhurk(ColorRD.FromArgb((int)(cursor.m_pointStyle.nvjgf.A), ColorRD.White), 50);
							cursor.m_pointStyle.nvjge =
								cursor.m_pointStyle.nvjge.vhurk(ColorRD.FromArgb((int)(cursor.m_pointStyle.nvjge.A), ColorRD.White), 50);
							cursor.m_pointStyle.nvjgg = ColorRD.Gray;
							bool bOrgAntialiasSetting = m_rd.mcrfy();
							if (bOrgAntialiasSetting != cursor.m_pointStyle.m_bAntialiasing)
								m_rd.mcrjl(cursor.m_pointStyle.m_bAntialiasing);
							tcwpc orgPt = null;
							tcwus ptStyle = tcwxo.hqdrq(cursor.m_pointStyle);
							// A single orgPt is reused for every point. After each draw, ptStyle
							// records that point in nqmdd and sets nqmdl, and orgPt goes to
							// tcwpc.fdmrp after the loop.
							foreach (PointInt pt in trackingPoints)
							{
								m_rd.mcrko(ref orgPt, pt.X, pt.Y, ptStyle);
								m_rd.mcrje(orgPt);
								ptStyle.nqmdl = true;
								ptStyle.nqmdd.X = pt.X;
								ptStyle.nqmdd.Y = pt.Y;
							}
							tcwpc.fdmrp(orgPt);

							if (bOrgAntialiasSetting != cursor.m_pointStyle.m_bAntialiasing)
								m_rd.mcrjl(bOrgAntialiasSetting);
							// Restore original colors
							cursor.m_pointStyle.nvjel = orgFillColor;
							cursor.m_pointStyle.nvjem = orgTriggColor;
							cursor.m_pointStyle.nvjgf = orgOpqColor;
							cursor.m_pointStyle.nvjge = orgElemColor;
							cursor.m_pointStyle.nvjgg = orgBordColor;
							m_rd.mcroc(orgClipRect);
						}
					}
					else
					{
						///	Render cursor line
						float fX = (float)(cursor.nvjkf.Left + cursor.m_lineStyle.m_dWidth / 2);
						m_rd.mcrmc(
							tcwts.apumd,
							ref cursor.nvjke,
							new PointFloat[]{
							new PointFloat(fX, cursor.nvjkf.Top),
							new PointFloat(fX, cursor.nvjkf.Bottom) },
							true,
							(float)cursor.m_lineStyle.m_dWidth,
							(tcwte)(cursor.m_lineStyle.m_enumPattern),
							cursor.m_lineStyle.m_iPatternScale,
							(tcwtf)(cursor.m_lineStyle.m_enumAntiAliasing),
							cursor.m_lineStyle.nvjes.vhurj(),
							cursor.m_lineStyle.nvjfe,
							false, false);
						m_rd.mcrje(cursor.nvjke);
						//	Highlight the points
						if (cursor.m_enumStyle == CursorStyle.PointTracking)
						{
							// Without highlighting, the points are drawn with the style's own
							// colors, but the clip and antialias setting are still saved and
							// restored.
							RectangleRD orgClipRect = m_rd.mcrjw();
							m_rd.mcroc(m_viewXY.nvjly);
							bool bOrgAntialiasSetting = m_rd.mcrfy();
							if (bOrgAntialiasSetting != cursor.m_pointStyle.m_bAntialiasing)
								m_rd.mcrjl(cursor.m_pointStyle.m_bAntialiasing);
							tcwpc orgPt = null;
							tcwus ptStyle = tcwxo.hqdrq(cursor.m_pointStyle);
							foreach (PointInt pt in trackingPoints)
							{
								m_rd.mcrko(ref orgPt, pt.X, pt.Y, ptStyle);
								m_rd.mcrje(orgPt);
								ptStyle.nqmdl = true;
								ptStyle.nqmdd.X = pt.X;
								ptStyle.nqmdd.Y = pt.Y;
							}
							tcwpc.fdmrp(orgPt);

							if (bOrgAntialiasSetting != cursor.m_pointStyle.m_bAntialiasing)
								m_rd.mcrjl(bOrgAntialiasSetting);
							m_rd.mcroc(orgClipRect);
						}
					}
				}
				// nvjkg is rebuilt with one bounding rectangle per tracking point, widened by the
				// border width on every side.
				cursor.nvjkg.Clear();
				float fCursorBorderWidth = (float)cursor.m_pointStyle.m_dBorderWidth;
				foreach (PointInt pt in trackingPoints)
				{
					RectangleRD boundRect;
					if (cursor.m_pointStyle.m_enumShape == Shape.Flag ||
							cursor.m_pointStyle.m_enumShape == Shape.FlagLightning)
					{
						// Flag shapes are offset. Example: width 10, height 8, body 2, border 1
						// and point (50,40) give fy = 6 and fx = -4, so the rectangle is (50, 31,
						// 12, 10).
						float fx = (float)(-cursor.m_pointStyle.m_dHeight / 2.0);
						float fy = (float)(cursor.m_pointStyle.m_dWidth / 2.0 + cursor.m_pointStyle.m_dBodyThickness / 2.0);
						boundRect = new RectangleRD(
							(float)(pt.X - cursor.m_pointStyle.m_dWidth / 2.0 - fCursorBorderWidth + fy),
							(float)(pt.Y - cursor.m_pointStyle.m_dHeight / 2.0 - fCursorBorderWidth + fx),
							(float)(cursor.m_pointStyle.m_dWidth + 2.0 * fCursorBorderWidth),               // W
							(float)(cursor.m_pointStyle.m_dHeight + 2.0 * fCursorBorderWidth));             // H
					}
					else
					{
						// Other shapes are centred on the point. Example: width 10, height 8,
						// border 1 and point (50,40) give (44, 35, 12, 10).
						boundRect = new RectangleRD(
							(float)(pt.X - cursor.m_pointStyle.m_dWidth / 2.0 - fCursorBorderWidth),
							(float)(pt.Y - cursor.m_pointStyle.m_dHeight / 2.0 - fCursorBorderWidth),
							(float)(cursor.m_pointStyle.m_dWidth + 2.0 * fCursorBorderWidth),
							(float)(cursor.m_pointStyle.m_dHeight + 2.0 * fCursorBorderWidth));
					}
					cursor.nvjkg.Add(boundRect);
				}
			}
		}
	}
}

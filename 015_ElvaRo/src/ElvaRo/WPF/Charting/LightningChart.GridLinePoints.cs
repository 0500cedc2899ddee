/*
 * Builds the point arrays that draw XY chart minor ticks and grid lines, where each consecutive
 * pair of PointFloat entries is one straight segment: vertical for an X axis and horizontal for a
 * Y axis. Minor tick positions come from the major tick values. Linear axes use even spacing, and
 * logarithmic axes step relative to the log base. Ticks that fall outside the plot bounds are
 * dropped, and the arrays are then trimmed to what was written. The two grid-line builders take
 * such a segment list and stretch each segment across the plot area between the m_viewXY margins,
 * either as one solid span or cut into a repeating dash, dot or dash-dot pattern. Plot extents for
 * the builders and for the X-range test are derived from those margins together with rbixd and
 * rbixc.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Linq;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Views;
using ElvaRo.WPF.Charting.Views.ViewXY;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.Charting
{
	public sealed partial class LightningChart:System.Windows.Controls.ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, System.IDisposable
	{
		#region private methods

		/// <summary>
		/// Returns minor tick segments for a linear axis, one point pair per tick, placed at the
		/// converted x (X axis) or y (Y axis) and running from lineStart to lineEnd. Ticks are
		/// placed between consecutive majors, then below the first major and above the last, with
		/// the outer ones clipped to the plot; returns null when majorValues is empty.
		/// </summary>
		private ElvaRo.RenderingDefinitions.PointFloat[] MakeMinorTicksFromMajorTickValuesLinear(System.Double[] majorValues, ElvaRo.WPF.Charting.Axes.AxisXYBase axis, System.Double conversionArg, System.Double unusedArg, System.Double rangeArg1, System.Double rangeArg2, System.Single lineStart, System.Single lineEnd, System.Single plotMin, System.Single plotMax)
		{
			ElvaRo.WPF.Charting.Axes.AxisX axisX = (axis as ElvaRo.WPF.Charting.Axes.AxisX);
			ElvaRo.WPF.Charting.Axes.AxisY axisY = (axis as ElvaRo.WPF.Charting.Axes.AxisY);
			System.Boolean reversed = axis.m_bReversed;

			// On a reversed axis the clipping bounds are swapped so the tests below still compare
			// against the low and high ends, while every coordinate conversion keeps receiving the
			// unswapped originalPlotMin and originalPlotMax.
			System.Single originalPlotMin = plotMin;
			System.Single originalPlotMax = plotMax;
			if (reversed)
			{
				var swap = plotMin;
				plotMin = plotMax;
				plotMax = swap;
			}
			System.Int32 minorDivCount = axis.m_iMinorDivCount; // Number of minor divisions.

			System.Int32 majorCount = (majorValues).Length; // Number of major divisions.
			if (majorCount == 0)
			{
				return null;
			}
			else
			{
				// Capacity is (majorCount + 1) * minorDivCount ticks, above the at most
				// (majorCount + 1) * (minorDivCount - 1) ever written, so writes never overrun: 3
				// majors and 5 divisions reserve 20 ticks (40 points) for at most 16.
				System.Int32 totalMinorDivs = ((majorCount - 1) * minorDivCount + 2 * minorDivCount); // Total number of minor divisions including outer grids.

				ElvaRo.RenderingDefinitions.PointFloat[] points = new ElvaRo.RenderingDefinitions.PointFloat[2 * totalMinorDivs]; // Minor grid points...
				System.Int32 i = 0;

				System.Double divStart = majorValues[0];
				System.Double divEnd = divStart + axis.m_dMajorDivMagnitude; // If there is only one major grid, the first one is extended.
				if (1 < majorCount)
				{
					divEnd = majorValues[1];
				}
				System.Double minorStep = (divEnd - divStart) / minorDivCount; // Magnitude of each minor grid...

				System.Double lastMajor;
				for (System.Int32 majorIndex = (0); majorIndex < majorCount - 1; majorIndex++)
				{
					divStart = majorValues[majorIndex];
					divEnd = majorValues[majorIndex + 1];
					minorStep = (divEnd - divStart) / minorDivCount;

					// Indices 1 to minorDivCount - 1 skip both majors, so 5 divisions between
					// values 0 and 10 give ticks at 2, 4, 6 and 8.
					for (System.Int32 minorIndex = (1); minorIndex < minorDivCount; minorIndex++)
					{
						System.Double value = divStart + minorStep * minorIndex; // plot position

						if (axisX != null)
						{
							System.Single x = MathRoutines.RoundToInt((System.Single)(axisX.ValueToCoordInSegment(conversionArg, 0, 0, value, rangeArg1, rangeArg2, originalPlotMin, originalPlotMax)));
							points[i].X = x;
							points[i].Y = lineStart;
							points[i + 1].X = x;
							points[i + 1].Y = lineEnd;
						}
						else
						{
							System.Single y = MathRoutines.RoundToInt(axisY.ValueToCoordNonDPI(value));
							points[i].X = lineStart;
							points[i].Y = y;
							points[i + 1].X = lineEnd;
							points[i + 1].Y = y;
						}
						i += 2;
					}
				}

				// The step of the first division, or one major magnitude when only one major
				// exists, is used both for the ticks below the first major and for those above the
				// last major.
				divStart = majorValues[0];
				divEnd = divStart + axis.m_dMajorDivMagnitude; // If there is only one major grid, the first one is extended.
				if (1 < majorCount)
				{
					divEnd = majorValues[1];
				}
				minorStep = (divEnd - divStart) / minorDivCount;

				for (System.Int32 minorIndex = (1); minorIndex < minorDivCount; minorIndex++)
				{
					System.Double value = divStart - minorStep * minorIndex; // plot position...
					if (axisX != null)
					{
						System.Single x = MathRoutines.RoundToInt(
							(System.Single)(axisX.ValueToCoordInSegment(conversionArg, 0, 0, value, rangeArg1, rangeArg2, originalPlotMin, originalPlotMax)));
						// Ticks below the first major may fall before the plot start, so only
						// those on the plot side of plotMin (the swapped bound when reversed) are
						// stored and counted.
						if ((plotMin <= x && !reversed)
						  || (x <= plotMin && reversed))
						{
							points[i].X = x;
							points[i].Y = lineStart;
							points[i + 1].X = x;
							points[i + 1].Y = lineEnd;
							i += 2;
						}
					}
					else
					{
						System.Single y = MathRoutines.RoundToInt(axisY.ValueToCoordNonDPI(value));
						// For the Y axis the test is against plotMax, so values below the first
						// major are treated as lying toward plotMax unless the axis is reversed.
						if ((y <= plotMax && !reversed)
						  || (y >= plotMax && reversed))
						{
							points[i].X = lineStart;
							points[i].Y = y;
							points[i + 1].X = lineEnd;
							points[i + 1].Y = y;
							i += 2;
						}
					}
				}

				lastMajor = majorValues[majorCount - 1];

				for (System.Int32 minorIndex = (1); minorIndex < minorDivCount; minorIndex++)
				{
					// Counting up from the last major with that first-division step: last major 50
					// and step 2 with 5 divisions try 52, 54, 56 and 58, each kept only inside the
					// bound.
					System.Double value = lastMajor + minorStep * minorIndex;
					if (axisX != null)
					{
						System.Single x = MathRoutines.RoundToInt(
							(System.Single)(axisX.ValueToCoordInSegment(conversionArg, 0, 0, value, rangeArg1, rangeArg2, originalPlotMin, originalPlotMax)));
						if ((x <= plotMax && !reversed)
						  || (plotMax <= x && reversed))
						{
							points[i].X = x;
							points[i].Y = lineStart;
							points[i + 1].X = x;
							points[i + 1].Y = lineEnd;
							i += 2;
						}
					}
					else
					{
						System.Single y = MathRoutines.RoundToInt(axisY.ValueToCoordNonDPI(value));
						if ((y >= plotMin && !reversed)
						  || (y <= plotMin && reversed))
						{
							points[i].X = lineStart;
							points[i].Y = y;
							points[i + 1].X = lineEnd;
							points[i + 1].Y = y;
							i += 2;
						}
					}
				}
				// Trims to the points actually written, so the returned length is twice the number
				// of kept ticks.
				if (i < totalMinorDivs * 2)
				{
					System.Array.Resize(ref points, i);
				}
				return points;
			}
		}

		/// <summary>
		/// Builds minor tick segments for a logarithmic axis and fills minorValues with each kept
		/// tick's value, where value n belongs to points 2n and 2n+1. The tick count comes from
		/// majorPoints but the positions come from majorValues, so majorValues needs at least that
		/// many entries; ticks outside plotStart..plotEnd are dropped.
		/// </summary>
		private ElvaRo.RenderingDefinitions.PointFloat[] MakeMinorTicksFromMajorTickCoordsLog(ElvaRo.RenderingDefinitions.PointFloat[] majorPoints, System.Double[] majorValues, System.Boolean isXAxis, System.Int32 minorDivCount, System.Single lineStart, System.Single lineEnd, System.Single plotStart, System.Single plotEnd, System.Boolean unusedFlag, System.Double logBase, ElvaRo.WPF.Charting.Axes.AxisBase axis, out System.Double[] minorValues)
		{
			// Supplements the major ticks of the axis with minor ticks.
			System.Int32 tickCount = (majorPoints.Length) / 2; // Number of ticks.

			if (tickCount == 0)
			{
				minorValues = null;
				return null;
			}

			// Exactly (tickCount + 1) * minorDivCount candidates exist (interior plus both outer
			// runs), so both arrays shrink only when some tick is clipped.
			System.Int32 totalMinorDivs = ((tickCount - 1) * minorDivCount + 2 * minorDivCount); // Total number of minor divisions including outer grids.

			ElvaRo.RenderingDefinitions.PointFloat[] points = new ElvaRo.RenderingDefinitions.PointFloat[2 * totalMinorDivs]; // Minor grid points...
			minorValues = new System.Double[totalMinorDivs];

			System.Int32 j = 0;

			System.Single coordinate;
			System.Single y;
			System.Double k;
			System.Double h;

			AxisX axisX = null;
			AxisY axisY = null;
			if (isXAxis)
			{
				axisX = axis as AxisX;
			}
			else
			{
				axisY = axis as AxisY;
			}

			// Each interval starts at its major itself (n = 0) and steps linearly, so 10 to 100
			// with 9 divisions tries 10, 20, ..., 90.
			for (System.Int32 i = 0; i < tickCount - 1; i++)
			{
				k = (majorValues[i + 1] - majorValues[i]) / minorDivCount; // Magnitude of each minor grid...
				h = majorValues[i];
				if (isXAxis)
				{
					for (System.Int32 n = 0; n < minorDivCount; n++)
					{
						coordinate =
						  axisX.ValueToCoordPx(h, false, null);
						if (plotStart <= coordinate && coordinate <= plotEnd)
						{
							// Add new tick to it...
							points[j].X = coordinate;
							points[j].Y = lineStart;

							points[j + 1].X = coordinate;
							points[j + 1].Y = lineEnd;

							minorValues[j / 2] = h;

							j += 2;
						}
						h += k;
					}
				}
				else
				{
					for (System.Int32 n = 0; n < minorDivCount; n++)
					{
						y = axisY.ValueToCoord(h, plotStart, plotEnd - plotStart);
						if (plotStart <= y && y <= plotEnd)
						{
							// Add new tick to it...
							points[j].X = lineStart;
							points[j].Y = y;

							points[j + 1].X = lineEnd;
							points[j + 1].Y = y;

							minorValues[j / 2] = h;

							j += 2;
						}
						h += k;
					}
				}
			}

			System.Double value = majorValues[0];
			// Below the first major the step is one minorDivCount-th of the gap down to value /
			// logBase, counting from the major itself: base 10, first major 100 and 9 divisions
			// try 100, 90, ..., 20.
			System.Double step = (value - value / logBase) / minorDivCount; // Magnitude of each minor grid...
			for (System.Int32 n = 0; n < minorDivCount; n++)
			{
				if (isXAxis)
				{
					coordinate = axisX.ValueToCoordPx(value, false, null);
					if (plotStart <= coordinate && coordinate <= plotEnd)
					{
						points[j].X = coordinate;
						points[j].Y = lineStart;

						points[j + 1].X = coordinate;
						points[j + 1].Y = lineEnd;

						minorValues[j / 2] = value;
						j += 2;
					}
				}
				else
				{
					y = axisY.ValueToCoord(value, plotStart, plotEnd - plotStart);
					if (plotStart <= y && y <= plotEnd)
					{
						points[j].X = lineStart;
						points[j].Y = y;

						points[j + 1].X = lineEnd;
						points[j + 1].Y = y;

						minorValues[j / 2] = value;
						j += 2;
					}
				}
				value -= step;
			}

			value = majorValues[tickCount - 1];
			// Above the last major the step spans the gap up to value * logBase: base 10, last
			// major 1000 and 9 divisions try 1000, 2000, ..., 9000.
			step = (value * logBase - value) / minorDivCount;

			for (System.Int32 n = 0; n < minorDivCount; n++)
			{
				if (isXAxis)
				{
					coordinate = axisX.ValueToCoordPx(value, false, null);
					if (plotStart <= coordinate && coordinate <= plotEnd)
					{
						points[j].X = coordinate;
						points[j].Y = lineStart;

						points[j + 1].X = coordinate;
						points[j + 1].Y = lineEnd;

						minorValues[j / 2] = value;
						j += 2;
					}
				}
				else
				{
					y = axisY.ValueToCoord(value, plotStart, plotEnd - plotStart);
					if (plotStart <= y && y <= plotEnd)
					{
						points[j].X = lineStart;
						points[j].Y = y;

						points[j + 1].X = lineEnd;
						points[j + 1].Y = y;

						minorValues[j / 2] = value;
						j += 2;
					}
				}
				value += step;
			}

			// Both arrays are trimmed together so minorValues keeps one entry per kept point pair.
			if (j < totalMinorDivs * 2)
			{
				System.Array.Resize(ref points, j);
				System.Array.Resize(ref minorValues, j / 2);
			}
			return points;
		}

		/// <summary>
		/// Cuts every grid line into pattern pieces along the full plot span, taking each line's
		/// position from the first point of its pair and ignoring that pair's own extent. Returns
		/// null when linePoints is null, when rbixd or rbixc is not positive, or when there are no
		/// lines.
		/// </summary>
		private ElvaRo.RenderingDefinitions.PointFloat[] GenerateDashedGridLinesData(ElvaRo.RenderingDefinitions.PointFloat[] linePoints, System.Boolean isXAxis, GridOptions gridOptions)
		{
			if (linePoints == null || rbixd <= 0 || rbixc <= 0)
			{
				return null;
			}
			System.Int32 pointCount = linePoints.Length; // Number of points, twice the number of lines.
			System.Single plotStart = 0;
			System.Single plotEnd = 0;
			// X-axis lines are vertical, so the span runs from the top margin to rbixc less the
			// bottom margin; for the Y axis it runs from the left margin to rbixd less the right
			// margin.
			if (isXAxis)
			{ // Horizontal axis
				plotStart = m_viewXY.m_iMarginTop;
				plotEnd = rbixc - m_viewXY.m_iMarginBottom;
			}
			else
			{
				plotStart = m_viewXY.m_iMarginLeft;
				plotEnd = rbixd - m_viewXY.m_iMarginRight;
			}

			System.Int32 peek = 1;
			System.Int32 patternLength = 5;
			System.Int32 amount = 1;
			// conf holds peek pairs of start and end offsets within one pattern repetition, and
			// each pair becomes one drawn segment.
			float[] conf;// Config for the pattern checking...
			if (gridOptions.m_enumPattern == LinePattern.Dash)
			{
				peek = 1;
				patternLength = 5;
				patternLength *= gridOptions.m_iPatternScale;
				// Repetitions are rounded up to cover the span: scale 2 gives a pattern length of
				// 10, and a span of 95 needs Ceiling(9.5) = 10 repetitions, each drawing offsets 0
				// to 5.
				amount = (System.Int32)System.Math.Ceiling((plotEnd - plotStart) / patternLength);
				// Only one point needed...
				conf = new System.Single[peek * 2];
				conf[0] = 0;
				conf[1] = 0.5f * patternLength;
			}
			else if (gridOptions.m_enumPattern == LinePattern.Dot)
			{
				peek = 1;
				patternLength = 4;
				patternLength *= gridOptions.m_iPatternScale;
				amount = (System.Int32)System.Math.Ceiling((plotEnd - plotStart) / patternLength);
				// Only one point needed...
				conf = new System.Single[peek * 2];
				conf[0] = 0;
				conf[1] = 0.2f * patternLength;
			}
			else if (gridOptions.m_enumPattern == LinePattern.DashDot)
			{
				peek = 2;
				// Dash-dot keeps the initial length of 5 before scaling, so scale 2 gives a dash
				// over 0 to 4 and a dot over 6.5 to 7.5 before rounding.
				patternLength *= gridOptions.m_iPatternScale;
				amount = (System.Int32)System.Math.Ceiling((plotEnd - plotStart) / patternLength);
				// Two points needed: dash from 0 to 0.4, dot from 0.65 to 0.75 of the pattern.
				conf = new System.Single[peek * 2];
				conf[0] = 0;
				conf[1] = 0.4f * patternLength;
				conf[2] = 0.65f * patternLength;
				conf[3] = 0.75f * patternLength;
			}
			else if (gridOptions.m_enumPattern == LinePattern.SmallDot)
			{
				peek = 1;
				patternLength = 2;
				patternLength *= gridOptions.m_iPatternScale;
				amount = (System.Int32)System.Math.Ceiling((plotEnd - plotStart) / patternLength);
				// Only one point needed...
				conf = new System.Single[peek * 2];
				conf[0] = 0;
				conf[1] = 0.5f * patternLength;
			}
			else
			{
				// Solid has one go and no stops...
				peek = 1;
				// Solid uses a single repetition whose one segment covers the whole span; because
				// am stays 0, patternLength never shifts its offsets.
				amount = 1;
				conf = new System.Single[peek * 2]; // Go to plot length, don't stop...
				conf[0] = 0;
				conf[1] = (plotEnd - plotStart);
			}


			// Each line yields amount * peek segments of two points each, so a dash line with 10
			// repetitions produces 20 points.
			int perType = (amount) * peek;
			int linesCount = pointCount / 2;

			ElvaRo.RenderingDefinitions.PointFloat[] parts = null;
			if ((linesCount != 0) && linesCount * perType * 2 > 0)
			{
				parts = new ElvaRo.RenderingDefinitions.PointFloat[linesCount * perType * 2];

				int parti = 0;
				for (int i = 0; i < pointCount; i += 2)
				{
					for (int am = 0; am < amount; am++)
					{
						for (int p = 0; p < peek * 2; p++)
						{
							if (isXAxis)
							{
								parts[parti].X = linePoints[i].X;
								// The offset is passed through RoundToNearestInterval with
								// interval 1 and added to the repetition start; the line's own x
								// is copied unchanged.
								parts[parti++].Y = plotStart + am * patternLength + (System.Single)ChartTools.RoundToNearestInterval(conf[p], 1);
							}
							else
							{
								parts[parti].X = plotStart + am * patternLength + (System.Single)ChartTools.RoundToNearestInterval(conf[p], 1);
								parts[parti++].Y = linePoints[i].Y;
							}
						}
					}
				}
			}
			return parts;
		}

		/// <summary>
		/// Returns one full-span segment per input pair, keeping the pair's position (x for an X
		/// axis, y otherwise) from its first point and replacing both ends with the same plot start
		/// and end the dashed builder uses. Returns null on null or empty input, or when rbixd or
		/// rbixc is not positive.
		/// </summary>
		private ElvaRo.RenderingDefinitions.PointFloat[] GenerateSolidGridLinesData(ElvaRo.RenderingDefinitions.PointFloat[] linePoints, bool isXAxis, GridOptions gridOptions)
		{
			// Fills two points.. each...
			if (linePoints == null || rbixd <= 0 || rbixc <= 0)
			{
				return null;
			}
			if (linePoints.Length < 1)
			{
				return null;
			}
			float start = 0;
			float end = 0;
			if (isXAxis)
			{ // Horizontal axis
				start = m_viewXY.m_iMarginTop;
				end = rbixc - m_viewXY.m_iMarginBottom;
			}
			else
			{
				start = m_viewXY.m_iMarginLeft;
				end = rbixd - m_viewXY.m_iMarginRight;
			}
			ElvaRo.RenderingDefinitions.PointFloat[] newPoints = new ElvaRo.RenderingDefinitions.PointFloat[linePoints.Length];
			for (int i = 0; i < linePoints.Length; i += 2)
			{
				if (isXAxis)
				{
					newPoints[i].X = linePoints[i].X;
					newPoints[i].Y = start;

					newPoints[i + 1].X = linePoints[i].X;
					newPoints[i + 1].Y = end;
				}
				else
				{
					newPoints[i].X = start;
					newPoints[i].Y = linePoints[i].Y;

					newPoints[i + 1].X = end;
					newPoints[i + 1].Y = linePoints[i].Y;
				}
			}
			return newPoints;
		}

		/// <summary>
		/// True when the x coordinate lies left of the left margin or right of rbixd less the right
		/// margin; coordinates exactly on either edge count as inside.
		/// </summary>
		private System.Boolean IsOutsideGraphX(System.Single coordinate)
		{
			return coordinate < m_viewXY.m_iMarginLeft || coordinate > rbixd - m_viewXY.m_iMarginRight;
		}
		#endregion

	} // LightningChart
}

/*
 * Builds the line-segment point arrays for the minor ticks and grid lines of an XY chart axis,
 * with every consecutive pair of PointFloat entries forming one segment. The tick builders turn
 * major tick values into short segments running from tickStart to tickEnd across the axis,
 * converting values to pixels through the axis objects. The grid builders take such segment arrays
 * and stretch each one across the plot area between the m_viewXY margins, either as one solid
 * segment or cut into a dash pattern. Tick arrays are allocated for the worst case and trimmed
 * with Array.Resize.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.ChartingMVVM {
	public sealed partial class LightningChart
		: ContentControl,
		IWeakEventListener,
		IChartNode,
		IChartNodeInt,
		IDisposable
	{
		// Minor tick line segments of one axis
		private PointFloat[] GetMinorTickSegments(
			double[] majorValues,
			AxisXYBase axis,
			double dimension,
			double offset,
			double minimum,
			double maximum,
			float tickStart,
			float tickEnd,
			float pixelMin,
			float pixelMax
			)
		{
			AxisX axisX = axis as AxisX;
			AxisY axisY = axis as AxisY;
			bool reversed = axis.m_bReversed;
			// The unswapped bounds go to muddv, while the swapped pair drives the edge tests
			// below. With a reversed axis, pixelMin holds the caller's pixelMax.
			float origPixelMin = pixelMin, origPixelMax = pixelMax;
			if (reversed) {
				float swap = pixelMin;
				pixelMin = pixelMax;
				pixelMax = swap;
			}
			int minorDivCount = axis.m_iMinorDivCount;
			int majorCount = majorValues.Length;
			// Without any major value the result is null, not an empty array.
			if (majorCount == 0) { return null; }
			int capacity;
			// Worst-case tick count, two points each. For example, majors {0,10,20} with 5
			// divisions give 2*5+2*5 = 20 ticks, so 40 points.
			capacity = (majorCount - 1) * minorDivCount + 2 * minorDivCount;
			PointFloat[] points = new PointFloat[2 * capacity];
			int count = 0;
			double start = majorValues[0];
			// With a single major value, the division width comes from m_dMajorDivMagnitude
			// instead of the next major.
			double end = start + axis.m_dMajorDivMagnitude;
			if (1 < majorCount) {
				end = majorValues[1];
			}
			double step = (end - start) / minorDivCount;
			for (int major = 0; major < majorCount - 1; major++) {
				start = majorValues[major];
				end = majorValues[major + 1];
				step = (end - start) / minorDivCount;
				// Minor starts at 1, so the major positions themselves are not emitted; each
				// interval yields minorDivCount-1 ticks. For {0,10,20} with 5 divisions that is
				// 2,4,6,8,12,14,16,18.
				for (int minor = 1; minor < minorDivCount; minor++) {
					double value = start + step * minor;
					if (axisX != null) {
						// The X pixel is rounded to a whole pixel, and the segment runs vertically
						// from tickStart to tickEnd.
						float x = MathRoutines.RoundToInt((float)axisX.muddv(dimension, 0, 0, value, minimum, maximum, origPixelMin, origPixelMax));
						points[count].X = x; points[count].Y = tickStart;
						points[count+1].X = x; points[count+1].Y = tickEnd;
					} else {
						float y = MathRoutines.RoundToInt(axisY.mtyav(value));
						points[count].X = tickStart; points[count].Y = y;
						points[count+1].X = tickEnd; points[count+1].Y = y;
					}
					count += 2;
				}
			}
			start = majorValues[0];
			end = start + axis.m_dMajorDivMagnitude;
			if (1 < majorCount) { end = majorValues[1]; }
			step = (end - start) / minorDivCount;
			// one extra division before the first major division
			for (int minor = 1; minor < minorDivCount; minor++) {
				double value = start - step * minor;
				if (axisX != null) {
					float x = MathRoutines.RoundToInt((float)axisX.muddv(
							dimension, 0, 0, value, minimum, maximum, origPixelMin, origPixelMax));
					// Only positions on the plot side of pixelMin are kept. The comparison flips
					// for a reversed axis because pixelMin was swapped.
					if ((pixelMin <= x && !reversed) || (x <= pixelMin && reversed)) {
						points[count].X = x; points[count].Y = tickStart;
						points[count+1].X = x; points[count+1].Y = tickEnd;
						count += 2;
					}
				} else {
					float y = MathRoutines.RoundToInt(axisY.mtyav(value));
					if ((y <= pixelMax && !reversed) || (y >= pixelMax && reversed)) {
						points[count].X = tickStart; points[count].Y = y;
						points[count+1].X = tickEnd; points[count+1].Y = y;
						count += 2;
					}
				}
			}
			double last = majorValues[majorCount - 1];
			// one extra division after the last division
			for (int minor = 1; minor < minorDivCount; minor++) {
				double value = last + step * minor;
				if (axisX != null) {
					float x = MathRoutines.RoundToInt((float)axisX.muddv(
							dimension, 0, 0, value, minimum, maximum, origPixelMin, origPixelMax));
					if ((x <= pixelMax && !reversed) || (pixelMax <= x && reversed)) {
						points[count].X = x; points[count].Y = tickStart;
						points[count+1].X = x; points[count+1].Y = tickEnd;
						count += 2;
					}
				} else {
					float y = MathRoutines.RoundToInt(axisY.mtyav(value));
					if ((y >= pixelMin && !reversed) || (y <= pixelMin && reversed)) {
						points[count].X = tickStart; points[count].Y = y;
						points[count+1].X = tickEnd; points[count+1].Y = y;
						count += 2;
					}
				}
			}
			// This trims the array to the segments actually written.
			if (count < capacity * 2) {
				Array.Resize(ref points, count);
			}
			return points;
		}

		// Minor tick line segments of a logarithmic axis
		private PointFloat[] GetLogMinorTickSegments(PointFloat[] majorPoints, double[] majorValues,
			bool horizontal, int minorCount, float tickStart, float tickEnd,
			float pixelMin, float pixelMax, bool option, double logBase,
			AxisBase axis, out double[] tickValues)
		{
			// majorPoints holds two points per major tick, so the major count is half its length.
			// majorValues is read in parallel with it.
			int majorCount = majorPoints.Length / 2;
			if (majorCount == 0) { tickValues = null; return null; }
			int capacity;
			// The capacity is exact, since every loop below runs minorCount times.
			capacity = (majorCount - 1) * minorCount + 2 * minorCount;
			PointFloat[] points = new PointFloat[2 * capacity];
			tickValues = new double[capacity];
			int count = 0;
			float x, y;
			double step, value;
			AxisX axisX = null;
			AxisY axisY = null;
			if (horizontal) {
				axisX = axis as AxisX;
			} else {
				axisY = axis as AxisY;
			}
			for (int major = 0; major < majorCount - 1; major++) {
				step = (majorValues[major + 1] - majorValues[major]) / minorCount;
				value = majorValues[major];
				if (horizontal) {
					// Minor starts at 0, so the major value itself is emitted too. Steps are
					// linear within each log interval; majors {1,10,100} with minorCount 9 give
					// 1..9 and 10,20..90.
					for (int minor = 0; minor < minorCount; minor++) {
						x = axisX.mtyav(value, false, null);
						// Only on-screen positions are kept. tickValues[count/2] records the value
						// for each kept segment, so index i of tickValues matches segment i.
						if (pixelMin <= x && x <= pixelMax) {
							points[count].X = x; points[count].Y = tickStart;
							points[count+1].X = x; points[count+1].Y = tickEnd;
							tickValues[count/2] = value;
							count += 2;
						}
						value += step;
					}
				} else {
					for (int minor = 0; minor < minorCount; minor++) {
						y = axisY.mucxg(value, pixelMin, pixelMax - pixelMin);
						if (pixelMin <= y && y <= pixelMax) {
							points[count].X = tickStart; points[count].Y = y;
							points[count+1].X = tickEnd; points[count+1].Y = y;
							tickValues[count/2] = value;
							count += 2;
						}
						value += step;
					}
				}
			}
			// one extra tick before the first division:
			value = majorValues[0];
			// Values go downward from the first major in steps of (v0 - v0/logBase)/minorCount.
			// For 1 with base 10 and count 9, the step is 0.1, giving 1, 0.9 … 0.2. The first
			// value repeats majorValues[0], so that tick can appear twice.
			step = (majorValues[0] - majorValues[0] / logBase) / minorCount;
			for (int minor = 0; minor < minorCount; minor++) {
				if (horizontal) {
					x = axisX.mtyav(value, false, null);
					if (pixelMin <= x && x <= pixelMax) {
						points[count].X = x; points[count].Y = tickStart;
						points[count+1].X = x; points[count+1].Y = tickEnd;
						tickValues[count/2] = value;
						count += 2;
					}
				} else {
					y = axisY.mucxg(value, pixelMin, pixelMax - pixelMin);
					if (pixelMin <= y && y <= pixelMax) {
						points[count].X = tickStart; points[count].Y = y;
						points[count+1].X = tickEnd; points[count+1].Y = y;
						tickValues[count/2] = value;
						count += 2;
					}
				}
				value -= step;
			}
			// one extra tick after the last division:
			value = majorValues[majorCount - 1];
			// Values go upward from the last major in steps of (v*logBase - v)/minorCount. For 100
			// with base 10 and count 9, that gives 100, 200 … 900, which starts again at the last
			// major.
			step = (majorValues[majorCount - 1] * logBase - majorValues[majorCount - 1]) / minorCount;
			for (int minor = 0; minor < minorCount; minor++) {
				if (horizontal) {
					x = axisX.mtyav(value, false, null);
					if (pixelMin <= x && x <= pixelMax) {
						points[count].X = x; points[count].Y = tickStart;
						points[count+1].X = x; points[count+1].Y = tickEnd;
						tickValues[count/2] = value;
						count += 2;
					}
				} else {
					y = axisY.mucxg(value, pixelMin, pixelMax - pixelMin);
					if (pixelMin <= y && y <= pixelMax) {
						points[count].X = tickStart; points[count].Y = y;
						points[count+1].X = tickEnd; points[count+1].Y = y;
						tickValues[count/2] = value;
						count += 2;
					}
				}
				value += step;
			}
			// Both arrays are trimmed together so they stay parallel.
			if (count < capacity * 2) {
				Array.Resize(ref points, count);
				Array.Resize(ref tickValues, count / 2);
			}
			return points;
		}
		
		// Patterned grid line segments of an axis
		private PointFloat[] GetPatternedGridSegments(PointFloat[] tickPoints, bool vertical,
				GridOptions options)
		{
			// The result is null when there are no tick points or when mturc or mturb is not
			// positive.
			if (tickPoints == null || mturc <= 0 || mturb <= 0) { return null; }
			int length = tickPoints.Length;
			float start = 0, end = 0;
			// Vertical lines span from the top margin to mturb minus the bottom margin. Horizontal
			// lines span from the left margin to mturc minus the right margin.
			if (vertical) {
				start = m_viewXY.m_iMarginTop;
				end = mturb - m_viewXY.m_iMarginBottom;
			} else {
				start = m_viewXY.m_iMarginLeft;
				end = mturc - m_viewXY.m_iMarginRight;
			}
			// pattern holds begin/end offset pairs within one period, and each pair is one dash.
			int dashesPerPeriod = 1;
			int period = 5;
			int periodCount = 1;
			float[] pattern;
			if (options.m_enumPattern == LinePattern.Dash) {
				dashesPerPeriod = 1;
				period *= options.m_iPatternScale;
				// For example, Dash with scale 2 gives period 10 and a dash covering 0..5. A span
				// of 95 then needs Ceiling(9.5) = 10 periods.
				periodCount = (int)Math.Ceiling((end - start) / (float)period);
				pattern = new float[dashesPerPeriod * 2];
				pattern[0] = 0; pattern[1] = 0.5f * period;
			} else if (options.m_enumPattern == LinePattern.Dot) {
				dashesPerPeriod = 1;
				period = 4;
				period *= options.m_iPatternScale;
				periodCount = (int)Math.Ceiling((end - start) / (float)period);
				pattern = new float[dashesPerPeriod * 2];
				pattern[0] = 0; pattern[1] = 0.2f * period;
			} else if (options.m_enumPattern == LinePattern.DashDot) {
				// DashDot has two dashes per period: 0 to 0.4 and 0.65 to 0.75 of the period.
				dashesPerPeriod = 2;
				period *= options.m_iPatternScale;
				periodCount = (int)Math.Ceiling((end - start) / (float)period);
				pattern = new float[dashesPerPeriod * 2];
				pattern[0] = 0; pattern[1] = 0.4f * period;
				pattern[2] = 0.65f*period; pattern[3] = 0.75f*period;
			} else if (options.m_enumPattern == LinePattern.SmallDot) {
				dashesPerPeriod = 1;
				period = 2;
				period *= options.m_iPatternScale;
				periodCount = (int)Math.Ceiling((end - start) / (float)period);
				pattern = new float[dashesPerPeriod*2];
				pattern[0] = 0; pattern[1] = 0.5f * period;
			} else {
				// Any other pattern becomes one dash covering the whole span.
				dashesPerPeriod = 1;
				periodCount = 1;
				pattern = new float[dashesPerPeriod * 2];
				pattern[0] = 0; pattern[1] = end - start;
			}
			int segmentsPerLine = periodCount * dashesPerPeriod;
			int lineCount = length / 2;
			PointFloat[] result = null;
			// This skips allocation when there are no lines or periodCount is not positive, as
			// happens when end is not beyond start.
			if (lineCount != 0 && lineCount * segmentsPerLine * 2 > 0) {
				result = new PointFloat[lineCount * segmentsPerLine * 2];
				int index = 0;
				// Each line takes its coordinate from the first point of a tick pair. Dash offsets
				// pass through RoundToNearestInterval with interval 1. The final period is not cut
				// at end, so its dash can reach past it.
				for (int tick = 0; tick < length; tick += 2) {
					for (int p = 0; p < periodCount; p++) {
						for (int k = 0; k < dashesPerPeriod * 2; k++) {
							if (vertical) {
								result[index].X = tickPoints[tick].X;
								result[index++].Y = start + p * period + (float)ChartTools.RoundToNearestInterval(pattern[k], 1);
							} else {
								result[index].X = start + p * period + (float)ChartTools.RoundToNearestInterval(pattern[k], 1);
								result[index++].Y = tickPoints[tick].Y;
							}
						}
					}
				}
			}
			return result;
		}

		// Solid grid line segments of an axis
		private PointFloat[] GetSolidGridSegments(PointFloat[] tickPoints, bool vertical,
				GridOptions options)
		{
			if (tickPoints == null || mturc <= 0 || mturb <= 0 || tickPoints.Length < 1) {
				return null;
			}
			float start = 0, end = 0;
			if (vertical) {
				start = m_viewXY.m_iMarginTop;
				end = mturb - m_viewXY.m_iMarginBottom;
			} else {
				start = m_viewXY.m_iMarginLeft;
				end = mturc - m_viewXY.m_iMarginRight;
			}
			// One full-span segment is produced per tick pair, so the output has the same length
			// as the input. Only the first point of each pair supplies the coordinate.
			PointFloat[] result = new PointFloat[tickPoints.Length];
			for (int index = 0; index < tickPoints.Length; index += 2) {
				if (vertical) {
					result[index].X = tickPoints[index].X; result[index].Y = start;
					result[index + 1].X = tickPoints[index].X; result[index + 1].Y = end;
				} else {
					result[index].X = start; result[index].Y = tickPoints[index].Y;
					result[index + 1].X = end; result[index + 1].Y = tickPoints[index].Y;
				}
			}
			return result;
		}

		// is out of horizontal axis view region?
		private bool IsOutsideHorizontalRange(float x) {
			// Both margin bounds count as inside, so only strictly smaller or larger x returns
			// true.
			return x < m_viewXY.m_iMarginLeft ||
				x > (mturc - m_viewXY.m_iMarginRight);
		}
	}
}

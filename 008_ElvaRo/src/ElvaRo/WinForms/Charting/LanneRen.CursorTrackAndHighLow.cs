/*
 * Draws cursor-tracking marks for a line-series cursor, collects high-low and area series for
 * drawing on one X axis, paints the band of a high-low series, checks whether a point lies in the
 * chart area, and rescales view margins for DPI. TrackSeriesCursor solves where the cursor's X
 * value meets one series, first from the X value and then from the screen coordinate if that
 * fails. It passes both solve results to DrawSeriesCursorTrack. When snapping is on, that method
 * moves the index to the nearest point or sample and updates the caller's nearest-X state through
 * ref parameters. It then draws a hair-cross band or adds a tracking point. ScaleMarginsForDpi
 * returns the original margins through out parameters and may overwrite them, so callers keep
 * those values for RestoreMargins.
 */
using System;
using System.Collections.Generic;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;

namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// Chart control.
	/// </summary>
	public sealed partial class LightningChart : System.Windows.Forms.UserControl, IChartNode, IChartNodeInt
	{
		#region Private methods

		/// <summary>
		/// Works on one series and only when it is visible, has cursor tracking enabled, and its
		/// natkp is this very axisX instance. nearestFound, nearestX and nearestDistance carry the
		/// best match across calls for several series; they change only on the first hit or a
		/// smaller distance, so a new pass starts with nearestFound false.
		/// </summary>
		private void TrackSeriesCursor(AxisX axisX, double minimum, double maximum, LineSeriesCursor cursor, List<RenderingDefinitions.PointInt> trackPoints, float cursorCoordX, ref bool nearestFound, ref double nearestX,
			double cursorX, ref double nearestDistance, BlockSeriesBase series, bool useRenderer = true)
		{
			// Reference equality is used, so an axis that merely equals axisX does not match.
			if (series.m_bVisible && series.m_bEnableCursorTracking &&
				 object.ReferenceEquals(series.natkp, axisX))
			{
				float coordX = cursorCoordX;
				PointDouble2D point;
				// Both results start as NoPointsFound, so if the value-based solve below is
				// skipped or fails, the coordinate-based fallback after it runs.
				LineSeriesCoordinateSolveResult solveResult = new LineSeriesCoordinateSolveResult() { SolveStatus = LineSeriesSolveStatus.NoPointsFound };
				DigitalLineSeriesCoordinateSolveResult digitalSolveResult = new DigitalLineSeriesCoordinateSolveResult() { SolveStatus = LineSeriesSolveStatus.NoPointsFound };
				// The value-based solve runs when naucr is negative or snapping is off; with
				// snapping on and naucr not negative, only the coordinate fallback runs.
				if ((series.naucr < 0 || cursor.m_bSnapToPoints == false))
				{
					DigitalLineSeries digitalSeries = series as DigitalLineSeries;
					if (digitalSeries != null)
					{
						SeriesXY.DigitalLineSeriesValueSolveResult digitalValue = digitalSeries.SolveYValueAtXValue(cursor.m_dXValue);
						if (digitalValue.SolveStatus == LineSeriesSolveStatus.OK)
						{
							// The nearest index is kept on the series in m_lLastBitOut.
							digitalSeries.m_lLastBitOut = digitalValue.NearestDataPointIndex;
							if (cursor.m_bSnapToPoints)
							{
								digitalSolveResult.MinIndex = digitalValue.NearestDataPointIndex;
							}
							else
							{
								// Without snapping, a cursor left of the nearest point uses the
								// previous index as the segment start. Example: nearest index 5 at
								// X 2.5 and cursor X 2.3 give MinIndex 4; Math.Max keeps index 0
								// from going to -1.
								if (cursor.m_dXValue < digitalValue.NearestX)
								{
									digitalSolveResult.MinIndex = Math.Max(0, digitalValue.NearestDataPointIndex - 1);
								}
								else
								{
									digitalSolveResult.MinIndex = digitalValue.NearestDataPointIndex;
								}
							}
							digitalSolveResult.PointCount = 1;
							// TryGetPoint takes the segment and in-segment index by ref, starting
							// from nauar and naucj for that segment.
							int segmentIndex = digitalSeries.nauar;
							int pointIndex = digitalSeries.naucj[segmentIndex];
							// Y limiting applies if either the segment limit is not None or the
							// stack-segment limit flag is set.
							bool limits = digitalSeries.m_eLimitYToSegment != LimitYToSegment.None || digitalSeries.m_bLimitYToStackSegment;
							// If MinIndex is the nearest point, Y comes from the solved YMin;
							// otherwise Y comes from the previous point. In both cases the
							// coordinates are set only when TryGetPoint returns true, while the
							// status below is set to OK either way.
							if (digitalSolveResult.MinIndex == digitalValue.NearestDataPointIndex)
							{
								bool isNotInSingleSeg = digitalSeries.TryGetPoint(digitalSolveResult.MinIndex, ref segmentIndex, ref pointIndex, out point, limits);
								if (isNotInSingleSeg)
								{
									// Top and bottom are the same value, which gives a zero-height
									// Y range.
									digitalSolveResult.CoordTop = digitalSolveResult.CoordBottom = digitalSeries.natkq.faozf(digitalValue.YMin + digitalSeries.m_dOffset);
									digitalSolveResult.NearestX = axisX.xqrng(point.m_X, minimum, maximum);
								}
							}
							else
							{
								PointDouble2D previousPoint;
								bool isNotInSingleSeg = digitalSeries.TryGetPoint(digitalSolveResult.MinIndex, ref segmentIndex, ref pointIndex, out previousPoint, limits);
								if (isNotInSingleSeg)
								{
									digitalSolveResult.CoordTop = digitalSolveResult.CoordBottom = digitalSeries.natkq.faozf(previousPoint.m_Y + digitalSeries.m_dOffset);
									digitalSolveResult.NearestX = axisX.xqrng(previousPoint.m_X, minimum, maximum);
								}
							}
							digitalSolveResult.SolveStatus = LineSeriesSolveStatus.OK;
						}
					}
					else
					{
						// Storing the nearest index in naucr means a later call with snapping on
						// skips this block once naucr is not negative.
						LineSeriesValueSolveResult valueResult = series.SolveYValueAtXValue(cursor.m_dXValue);
						if (valueResult.SolveStatus == LineSeriesSolveStatus.OK)
						{
							series.naucr = valueResult.NearestDataPointIndex;
							// This ternary clamps at 0 in the same way as the Math.Max in the
							// digital branch.
							if (cursor.m_dXValue < valueResult.NearestX)
								solveResult.MinIndex = 0 < valueResult.NearestDataPointIndex ? valueResult.NearestDataPointIndex - 1 : 0;
							else
								solveResult.MinIndex = valueResult.NearestDataPointIndex;
							solveResult.PointCount = 1;
							if (solveResult.MinIndex == valueResult.NearestDataPointIndex)
							{
								series.uwnvk(solveResult.MinIndex, out point);
								solveResult.CoordTop = solveResult.CoordBottom = series.natkq.faozf(valueResult.YMin + series.m_dOffset);
								solveResult.NearestX = axisX.xqrng(point.m_X, minimum, maximum);
							}
							else
							{
								PointDouble2D previousPoint;
								series.uwnvk(solveResult.MinIndex, out previousPoint);
								solveResult.CoordTop = solveResult.CoordBottom = series.natkq.faozf(previousPoint.m_Y + series.m_dOffset);
								solveResult.NearestX = axisX.xqrng(previousPoint.m_X, minimum, maximum);
							}
							solveResult.SolveStatus = LineSeriesSolveStatus.OK;
						}
					}
				}

				// The status checked is the one that matches the series type; the other result
				// stays NoPointsFound.
				if (series is DigitalLineSeries ?
					(digitalSolveResult.SolveStatus != LineSeriesSolveStatus.OK) :
					(solveResult.SolveStatus != LineSeriesSolveStatus.OK))
				{
					if (series is DigitalLineSeries)
					{
						digitalSolveResult = (series as DigitalLineSeries).SolveNearestCoordinate(cursorCoordX, false);
					}
					else
					{
						// The fallback solves from the cursor's screen coordinate, passing -1 and
						// false to inhwv.
						solveResult = series.inhwv(cursorCoordX, -1, false);
					}
				}

				// coordX starts as cursorCoordX and is passed by ref, so the drawing step may move
				// it. series.natja becomes seriesColor for hair-cross colour mixing.
				DrawSeriesCursorTrack(axisX, minimum, maximum, cursor, trackPoints, ref nearestFound, ref nearestX, cursorX, ref nearestDistance, series, series.natja, ref coordX, ref solveResult, ref digitalSolveResult, useRenderer);
			}
		}

		/// <summary>
		/// Returns without drawing when the result for the series type is not OK. With snapping on,
		/// it refines the index by series type, then draws. Without snapping, it draws at the
		/// coordinate from SolveNearestPointYValueY and skips the mark when that returns
		/// Int32.MinValue.
		/// </summary>
		private void DrawSeriesCursorTrack(AxisX axisX, double minimum, double maximum, LineSeriesCursor cursor, List<RenderingDefinitions.PointInt> trackPoints, ref bool nearestFound, ref double nearestX, double cursorX,
			ref double nearestDistance, SeriesBaseXY series, ColorRD seriesColor, ref float coordX, ref LineSeriesCoordinateSolveResult solveResult, ref DigitalLineSeriesCoordinateSolveResult digitalSolveResult, bool useRenderer = true)
		{
			bool isDigital = series is DigitalLineSeries;
			if (isDigital && digitalSolveResult.SolveStatus != LineSeriesSolveStatus.OK)
				return;
			if (!isDigital && solveResult.SolveStatus != LineSeriesSolveStatus.OK)
				return;

			if (cursor.m_bSnapToPoints)
			{
				bool useTrackedCoord;
				float coordTop;
				float coordBottom;
				int trackedCoord;
				if (series is PointLineSeries)
				{
					PointLineSeries pointLineSeries = series as PointLineSeries;

					int startIndex = solveResult.MinIndex;
					int nearestIndex = startIndex;
					// An index of -1 leaves nothing to snap to, so no mark is drawn and the
					// nearest state is left unchanged.
					if (startIndex == -1)
						return;
					double minDistance = pointLineSeries.m_pointsType == PointsType.Points ?
						Math.Abs(pointLineSeries.m_points[startIndex].X - cursor.m_dXValue) :
						Math.Abs(pointLineSeries.m_pointsWithErrors[startIndex].X - cursor.m_dXValue);

					// Scans forward from MinIndex while the X distance strictly shrinks and stops
					// at the first non-decrease or an exact hit. Example: X values 1, 2, 3, 4,
					// cursor 2.8 and start index 0 give distances 1.8, 0.8, 0.2, 1.2, so the scan
					// stops at index 2. Points before the start index are not examined.
					if (0 < minDistance)
					{
						for (int index = solveResult.MinIndex + 1; index < pointLineSeries.natwq; index++)
						{
							double distance = pointLineSeries.m_pointsType == PointsType.Points ?
								Math.Abs(pointLineSeries.m_points[index].X - cursor.m_dXValue) :
								Math.Abs(pointLineSeries.m_pointsWithErrors[index].X - cursor.m_dXValue);
							if (!(distance < minDistance))
								break;
							else
							{
								minDistance = distance;
								nearestIndex = index;
								if (distance == 0)
									break;
							}
						}
					}

					coordTop = solveResult.CoordTop;
					coordBottom = solveResult.CoordBottom;
					solveResult.MinIndex = nearestIndex;

					if (pointLineSeries.m_pointsType == PointsType.Points)
					{
						coordTop = coordBottom = pointLineSeries.natkq.faozf(pointLineSeries.m_points[nearestIndex].Y);
						// NearestX is set from xqrne of the point's X and truncated to an int.
						solveResult.NearestX = (int)pointLineSeries.natkp.xqrne(pointLineSeries.m_points[nearestIndex].X, false, null);
					}
					else
					{
						coordTop = coordBottom = pointLineSeries.natkq.faozf(pointLineSeries.m_pointsWithErrors[nearestIndex].Y);
						solveResult.NearestX = (int)pointLineSeries.natkp.xqrne(pointLineSeries.m_pointsWithErrors[nearestIndex].X, false, null);
					}
					// Top and bottom are written back only when the scan moved the index;
					// otherwise the result keeps the coordinates from the solve. NearestX was
					// updated in both cases.
					if (startIndex != solveResult.MinIndex)
					{
						solveResult.CoordTop = coordTop;
						solveResult.CoordBottom = coordBottom;
						solveResult.PointCount = 1;
					}

					double pointX = pointLineSeries.m_pointsType == PointsType.Points ?
						pointLineSeries.m_points[solveResult.MinIndex].X :
						pointLineSeries.m_pointsWithErrors[solveResult.MinIndex].X;

					// The nearest-X comparison uses data units against cursorX, not pixels.
					double pointDistance = Math.Abs(cursorX - pointX);

					if (!nearestFound || pointDistance < nearestDistance)
					{
						nearestFound = true;
						nearestX = pointX;
						nearestDistance = pointDistance;
					}
				}
				else if (series is SampleDataSeries)
				{
					SampleDataSeries sampleSeries = series as SampleDataSeries;

					// Adding 0.5 before the int cast rounds to the nearest sample. Example: first
					// timestamp 0, 100 Hz, X 0.034 gives 3.9, so sample 3; X 0.036 gives 4.1, so
					// sample 4. A slightly negative result such as -0.7 truncates to 0.
					int sampleIndex = (int)((cursor.m_dXValue - sampleSeries.m_dFirstSampleTimeStamp) * sampleSeries.m_dSamplingFrequency + 0.5f);
					// The result is replaced only when the rounded index differs and lies within 0
					// to natwq - 1.
					if (solveResult.MinIndex != sampleIndex && 0 <= sampleIndex && sampleIndex < sampleSeries.natwq)
					{
						// NearestX is rounded to whole pixels.
						solveResult.NearestX = (float)Math.Round(axisX.xqrng(sampleIndex / sampleSeries.m_dSamplingFrequency + sampleSeries.m_dFirstSampleTimeStamp, minimum, maximum));
						solveResult.MinIndex = sampleIndex;

						if (sampleSeries.m_enumSampleFormat == SampleFormat.DoubleFloat)
							solveResult.CoordTop = solveResult.CoordBottom = sampleSeries.natkq.ValueToCoord(sampleSeries.m_aSamplesDouble[sampleIndex], false);
						else
							solveResult.CoordTop = solveResult.CoordBottom = sampleSeries.natkq.ValueToCoord(((double)sampleSeries.m_aSamplesSingle[sampleIndex]), false);

						solveResult.PointCount = 1;
					}
					// The nearest state is updated from MinIndex even when it was not replaced
					// above, as long as it is in range.
					if (0 <= solveResult.MinIndex && solveResult.MinIndex < sampleSeries.natwq)
					{
						double sampleX = solveResult.MinIndex / sampleSeries.m_dSamplingFrequency + sampleSeries.m_dFirstSampleTimeStamp;
						double sampleDistance = Math.Abs(cursorX - sampleX);
						if (!nearestFound || sampleDistance < nearestDistance)
						{
							nearestFound = true;
							nearestX = sampleX;
							nearestDistance = sampleDistance;
						}
					}
				}
				else if (isDigital)
				{
					DigitalLineSeries digitalSeries = series as DigitalLineSeries;
					// The cast truncates instead of rounding, so this is the sample at or before
					// the cursor. The choice between it and the next sample is made below.
					// Example: 10 Hz, first timestamp 0, X 0.37 gives 3.7, so index 3.
					long sampleIndex = (long)((cursor.m_dXValue - digitalSeries.m_dFirstSampleTimeStamp) * digitalSeries.m_dSamplingFrequency);
					if (0 <= sampleIndex && sampleIndex < digitalSeries.m_lBitCount)
					{
						float coordCurrent = (float)Math.Round(axisX.xqrng(sampleIndex / digitalSeries.m_dSamplingFrequency + digitalSeries.m_dFirstSampleTimeStamp, minimum, maximum));
						float coordNext = (float)Math.Round(axisX.xqrng((sampleIndex + 1) / digitalSeries.m_dSamplingFrequency + digitalSeries.m_dFirstSampleTimeStamp, minimum, maximum));
						// The pick is made in screen pixels against the solved nearest X, not in
						// data units. On a tie the later sample wins. If sampleIndex is the last
						// sample, it is kept, since sampleIndex + 1 would equal m_lBitCount, one past
						// the bound checked above.
						if (sampleIndex + 1 >= digitalSeries.m_lBitCount || Math.Abs(coordCurrent - digitalSolveResult.NearestX) < Math.Abs(coordNext - digitalSolveResult.NearestX))
						{
							digitalSolveResult.MinIndex = sampleIndex;
						}
						else
						{
							digitalSolveResult.MinIndex = sampleIndex + 1;
						}

						double sampleX = digitalSolveResult.MinIndex / digitalSeries.m_dSamplingFrequency + digitalSeries.m_dFirstSampleTimeStamp;
						// The Y used for the band is the sample's Y plus the series offset.
						double sampleY = digitalSeries.GetPoint(digitalSolveResult.MinIndex).m_Y;
						digitalSolveResult.CoordTop = digitalSolveResult.CoordBottom = digitalSeries.natkq.ValueToCoord(sampleY + digitalSeries.m_dOffset, false);
						digitalSolveResult.PointCount = 1;
						double sampleDistance = Math.Abs(cursorX - sampleX);
						if (!nearestFound || sampleDistance < nearestDistance)
						{
							nearestFound = true;
							nearestX = sampleX;
							nearestDistance = sampleDistance;
						}
					}
				}
				else if (series is SampleDataBlockSeries)
				{
					SampleDataBlockSeries blockSeries = series as SampleDataBlockSeries;
					// Block series use the same truncate-then-choose rule as digital series, with
					// natwq as the bound and inhwe as the Y source.
					int sampleIndex = (int)((cursor.m_dXValue - blockSeries.m_dFirstSampleTimeStamp) * blockSeries.m_dSamplingFrequency);
					if (0 <= sampleIndex && sampleIndex < blockSeries.natwq)
					{
						float coordCurrent = (float)Math.Round(axisX.xqrng(sampleIndex / blockSeries.m_dSamplingFrequency + blockSeries.m_dFirstSampleTimeStamp, minimum, maximum));
						float coordNext = (float)Math.Round(axisX.xqrng((sampleIndex + 1) / blockSeries.m_dSamplingFrequency + blockSeries.m_dFirstSampleTimeStamp, minimum, maximum));
						if (sampleIndex + 1 >= blockSeries.natwq || Math.Abs(coordCurrent - solveResult.NearestX) < Math.Abs(coordNext - solveResult.NearestX))
						{
							solveResult.MinIndex = sampleIndex;
						}
						else
						{
							solveResult.MinIndex = sampleIndex + 1;
						}

						double sampleX = solveResult.MinIndex / blockSeries.m_dSamplingFrequency + blockSeries.m_dFirstSampleTimeStamp;

						double sampleY;
						blockSeries.inhwe(solveResult.MinIndex, out sampleY);

						solveResult.CoordTop = solveResult.CoordBottom = blockSeries.natkq.ValueToCoord(sampleY + blockSeries.m_dOffset, false);
						solveResult.PointCount = 1;
						double sampleDistance = Math.Abs(cursorX - sampleX);

						if (!nearestFound || sampleDistance < nearestDistance)
						{
							nearestFound = true;
							nearestX = sampleX;
							nearestDistance = sampleDistance;
						}
					}
				}
				else if (series is LiteLineSeries)
				{
					LiteLineSeries liteSeries = series as LiteLineSeries;
					int pointIndex;
					// The point starts as NaN. It is read from the solved index when the result is
					// OK; otherwise uwnvu locates it by X value, and uwnvk fetches it below.
					PointDouble2D point = new PointDouble2D(double.NaN, double.NaN);
					int segmentIndex;
					int segmentPointIndex;

					if (solveResult.SolveStatus == LineSeriesSolveStatus.OK)
					{
						segmentIndex = 0;
						segmentPointIndex = 0;
						pointIndex = solveResult.MinIndex;
						point = liteSeries.GetPointAtIndex(pointIndex);
					}
					else
					{
						int endIndex;
						pointIndex = liteSeries.uwnvu(cursor.m_dXValue, out segmentIndex, out endIndex);
						segmentPointIndex = liteSeries.naucj[segmentIndex];
					}

					// An index outside 0 to natwq - 1 leaves the result and the nearest state
					// unchanged.
					if (0 <= pointIndex && pointIndex < liteSeries.natwq)
					{
						if (solveResult.SolveStatus != LineSeriesSolveStatus.OK)
							liteSeries.uwnvk(pointIndex, ref segmentIndex, ref segmentPointIndex, out point);
						solveResult.CoordTop = solveResult.CoordBottom = liteSeries.natkq.ValueToCoord(point.m_Y + liteSeries.m_dOffset, false);
						solveResult.PointCount = 1;
						double pointX = point.m_X;
						double pointDistance = Math.Abs(cursorX - pointX);

						if (!nearestFound || pointDistance < nearestDistance)
						{
							nearestFound = true;
							nearestX = pointX;
							nearestDistance = pointDistance;
						}
					}
				}

				// With snapping, coordX is replaced by the NearestX of the result for this series
				// type, and the tracked coordinate is not used for placement.
				if (cursor.m_bSnapToPoints)
				{
					useTrackedCoord = false;
					if (isDigital)
					{
						coordX = digitalSolveResult.NearestX;
					}
					else
					{
						coordX = solveResult.NearestX;
					}
				}
				else
				{
					if (isDigital)
					{
						if (digitalSolveResult.PointCount == 1)
						{
							useTrackedCoord = true;
						}
						else
						{
							useTrackedCoord = false;
						}
					}
					else
					{
						if (solveResult.PointCount == 1)
						{
							useTrackedCoord = true;
						}
						else
						{
							useTrackedCoord = false;
						}
					}
				}

				// These coordinates come from whichever branch above last wrote the result, or
				// from the solve if no branch changed them.
				if (isDigital)
				{
					coordTop = digitalSolveResult.CoordTop;
					coordBottom = digitalSolveResult.CoordBottom;
				}
				else
				{
					coordTop = solveResult.CoordTop;
					coordBottom = solveResult.CoordBottom;
				}

				// SolveNearestPointYValueY may move coordX, so coordX is passed by reference and must be read only
				// after this call.
				trackedCoord = series.SolveNearestPointYValueY(ref coordX, isDigital, solveResult, digitalSolveResult, useTrackedCoord, minimum, maximum);

				// The band defaults to 1 pixel high at the middle of top and bottom. A Y range
				// spans top to bottom and is clamped to at least 1. A thin hair-cross stays 1.
				// Otherwise the band is the line width, centred on the Y. Example: width 3 and
				// coordTop 100 give top 98.5.
				if (cursor.m_enumStyle == CursorStyle.HairCrossTracking)
				{
					float height = 1;
					float top = (coordTop + coordBottom) / 2;
					if (useTrackedCoord == true)
						top = trackedCoord;

					if (cursor.m_bIndicateTrackYRange)
					{
						height = coordBottom - coordTop;
						if (useTrackedCoord == true)
							top = trackedCoord;
						else
							top = coordTop;
						if (height < 1)
							height = 1;
					}
					else if (cursor.m_bThinHairCross)
					{
						height = 1;
					}
					else
					{
						height = (float)cursor.m_lineStyle.m_dWidth;
						if (useTrackedCoord == true)
							top = trackedCoord - height / 2;
						else
							top = coordTop - height / 2;
					}
					// The band starts at the left margin and its width is lmtct less the left and
					// right margins.
					RectangleRD hairRect = new RectangleRD(m_viewXY.m_iMarginLeft, top, lmtct - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight, height);
					ColorRD hairColor;
					if (cursor.m_bHairCrossColorMixing)
					{
						// With colour mixing on, the colour comes from CalculateGradient on the
						// cursor colour with the series colour and 40.
						hairColor = cursor.m_lineStyle.natja.CalculateGradient(seriesColor, 40);
					}
					else
					{
						hairColor = cursor.m_lineStyle.natja;
					}
					// useRenderer picks between m_rd.DrawRect and lmtlq.dyclb for the same
					// rectangle and colour.
					if (useRenderer)
						m_rd.DrawRect(hairRect, hairColor);
					else
						lmtlq.dyclb(hairRect, hairColor);
				}
				else if (cursor.m_enumStyle == CursorStyle.PointTracking)
				{
					// Point tracking draws nothing here; it appends the mark to the caller's list,
					// which gathers marks from every series that is tracked.
					trackPoints.Add(new RenderingDefinitions.PointInt((int)coordX, trackedCoord));
				}
			}
			else
			{
				// Without snapping, the tracked coordinate is always requested, and Int32.MinValue
				// from the solve means there is no point to mark.
				int trackedCoord = series.SolveNearestPointYValueY(ref coordX, isDigital, solveResult, digitalSolveResult, true, minimum, maximum);
				if (trackedCoord == Int32.MinValue)
				{
					return;
				}

				if (cursor.m_enumStyle == CursorStyle.HairCrossTracking)
				{
					float height = 1;
					float top = trackedCoord;
					if (cursor.m_bIndicateTrackYRange)
					{
						// On the non-snapping path the Y range comes from the result that matches
						// the series type.
						height = isDigital ? digitalSolveResult.CoordBottom - digitalSolveResult.CoordTop : solveResult.CoordBottom - solveResult.CoordTop;
						top = isDigital ? digitalSolveResult.CoordTop : solveResult.CoordTop;
						if (height < 1)
							height = 1;
					}
					else if (cursor.m_bThinHairCross)
					{
						height = 1;
					}
					else
					{
						height = (float)cursor.m_lineStyle.m_dWidth;
						// A thick band is centred on the tracked Y by moving up half the line
						// width.
						top = trackedCoord - height / 2;
					}
					RectangleRD hairRect = new RectangleRD(m_viewXY.m_iMarginLeft, top, lmtct - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight, height);
					ColorRD hairColor;
					if (cursor.m_bHairCrossColorMixing)
					{
						hairColor = cursor.m_lineStyle.natja.CalculateGradient(seriesColor, 40);
					}
					else
					{
						hairColor = cursor.m_lineStyle.natja;
					}
					if (useRenderer)
						m_rd.DrawRect(hairRect, hairColor);
					else
						lmtlq.dyclb(hairRect, hairColor);
				}
				else if (cursor.m_enumStyle == CursorStyle.PointTracking)
				{
					trackPoints.Add(new RenderingDefinitions.PointInt((int)coordX, trackedCoord));
				}
			}
		}

		/// <summary>
		/// Does nothing without a renderer or for a pass other than 0 or 1. Only visible series
		/// whose natkp is this axisX are gathered, and an empty list skips ProcessHighLowSeries.
		/// </summary>
		private void RenderHighLowAndAreaSeries(AxisX axisX, double minimum, double maximum, int renderPass, double ratio,
			 int drawIndex)
		{
			if (m_rd == null)
				return;
			if (renderPass < 0 || renderPass > 1)
				return;

			// High-low series are added before area series, which fixes the order in which they
			// reach ProcessHighLowSeries.
			IList<HighLowSeriesBase> seriesList = new List<HighLowSeriesBase>();
			for (int index = 0, count = m_viewXY.m_listHighLowSeries.Count; index < count; index++)
			{
				HighLowSeries highLowSeries = m_viewXY.m_listHighLowSeries[index];
				if (object.ReferenceEquals(highLowSeries.natkp, axisX) && highLowSeries.m_bVisible)
				{
					seriesList.Add(highLowSeries);
				}
			}

			for (int index = 0, count = m_viewXY.m_listAreaSeries.Count; index < count; index++)
			{
				AreaSeries areaSeries = m_viewXY.m_listAreaSeries[index];
				if (object.ReferenceEquals(areaSeries.natkp, axisX) && areaSeries.m_bVisible)
				{
					seriesList.Add(areaSeries);
				}
			}

			if (0 < seriesList.Count)
				ProcessHighLowSeries(seriesList, drawIndex, ratio, renderPass, minimum, maximum);
		}

		/// <summary>
		/// Uses the view's own lookup of high-low series for the axis and passes false to
		/// RenderHighLowSeriesPass; the same renderer and pass checks as above apply.
		/// </summary>
		private void RenderHighLowSeriesOfAxis(AxisX axisX, double minimum, double maximum, int renderPass, double ratio,
			 int drawIndex)
		{
			if (m_rd == null)
				return;
			if (renderPass < 0 || renderPass > 1)
				return;

			IList<HighLowSeriesBase> seriesList = m_viewXY.GetHighLowSeriesOfAxisX(axisX);

			if (0 < seriesList.Count)
				RenderHighLowSeriesPass(seriesList, renderPass, axisX, minimum, maximum, false, drawIndex);
		}

		/// <summary>
		/// naues and nauer supply the low and high coordinates. A blinking highlight increments
		/// lmtcq and takes lmtbz as its colour. The highlight state is stored in natjj before
		/// drawing.
		/// </summary>
		private void RenderHighLowSeriesFill(HighLowSeriesBase series, bool reversed)
		{
			float lowCoord = series.naues;
			float highCoord = series.nauer;
			int left = (int)m_viewXY.natrb.Left;
			int top = (int)m_viewXY.natrb.Top;
			int right = (int)m_viewXY.natrb.Right;
			int bottom = (int)m_viewXY.natrb.Bottom;
			ColorRD highlightColor = series.m_colorSimpleHighlight;
			bool highlighted = series.IsHighlighted();
			if (highlighted)
			{
				if (series.m_mouseHighlight == Highlight.Blink)
				{
					lmtcq++;
					highlightColor = lmtbz;
				}
				else
					highlightColor = series.m_colorSimpleHighlight;
			}

			series.natjj = highlighted;

			// The band runs from the smaller coordinate for the absolute difference. Example: low
			// 300 and high 120 give top 120 and height 180.
			float fillTop = lowCoord < highCoord ? lowCoord : highCoord;

			float fillHeight = Math.Abs(lowCoord - highCoord);

			if (series.m_bUseLimits)
			{
				RectangleRD fillRect = new RectangleRD(left, fillTop, right - left, fillHeight);
				// The XOR picks m_fillReverse when exactly one of the axis's m_bReversed and the
				// reversed argument is true; when both or neither are true, m_fill is used.
				if (Convert.ToBoolean(Convert.ToInt32(series.natkq.m_bReversed) ^ Convert.ToInt32(reversed)))
					ibivn(fillRect, series.m_fillReverse, false, m_viewXY.natrc, false, false);
				else
					ibivn(fillRect, series.m_fill, false, m_viewXY.natrc, false, false);
				// With limits on, a highlighted series gets a solid fill over natrb here, with
				// RectangleRD.Empty where the other calls pass natrc; the highlight block after
				// the if/else then fills natrb again with natrc.
				if (highlighted)
				{
					Fill highlightFill = new Fill(null);
					highlightFill.m_color = highlightColor;
					highlightFill.m_enumStyle = RectFillStyle.ColorOnly;
					highlightFill.m_enumGradientFillType = GradientFill.Solid;
					ibivn(m_viewXY.natrb, highlightFill, false, RectangleRD.Empty, false, false);
					highlightFill.Dispose();
				}

				// Two rectangles outside the band are drawn with naudv and naudw. On a reversed
				// axis, naudv covers from highCoord down to bottom and naudw covers from top to
				// lowCoord; otherwise naudv covers top to highCoord and naudw covers lowCoord to
				// bottom.
				if (series.natkq.m_bReversed)
				{
					m_rd.DrawRect(new RectangleRD(left, highCoord, right - left, bottom - highCoord + 1), series.naudv);
					m_rd.DrawRect(new RectangleRD(left, top, right - left, lowCoord - top + 0.5f), series.naudw);
				}
				else
				{
					m_rd.DrawRect(new RectangleRD(left, top, right - left, highCoord - top), series.naudv);
					m_rd.DrawRect(new RectangleRD(left, lowCoord, right - left, bottom - lowCoord + 1), series.naudw);
				}
			}
			else
			{
				// Without limits, the fill covers the whole natrb rectangle.
				RectangleRD fillRect = new RectangleRD(left, top, right - left, bottom - top);
				if (Convert.ToBoolean(Convert.ToInt32(series.natkq.m_bReversed) ^ Convert.ToInt32(reversed)))
					ibivn(fillRect, series.m_fillReverse, false, m_viewXY.natrc, false, false);
				else
					ibivn(fillRect, series.m_fill, false, m_viewXY.natrc, false, false);
			}

			if (highlighted)
			{
				Fill highlightFill = new Fill(null);
				highlightFill.m_color = highlightColor;
				highlightFill.m_enumStyle = RectFillStyle.ColorOnly;
				highlightFill.m_enumGradientFillType = GradientFill.Solid;
				ibivn(m_viewXY.natrb, highlightFill, false, m_viewXY.natrc, false, false);
				highlightFill.Dispose();
			}
		}

		/// <summary>
		/// Returns true if the cursor is over chart field.
		/// </summary>
		public bool IsPositionOver(int x, int y)
		{
			// Both edges count as inside: x from 0 to lmtct and y from 0 to lmtcs, inclusive.
			if (x < 0 || x > lmtct || y < 0 || y > lmtcs)
				return false;
			return true;
		}

		/// <summary>
		/// The out values always hold the original margins, even when nothing changes. Only
		/// master-slave views with a DPI factor other than 1 are rescaled, by dividing and
		/// rounding. Example: margin 60 with factor 1.5 gives 40.5, cast to 40. The int fields and
		/// m_margins are written together so they agree.
		/// </summary>
		private void ScaleMarginsForDpi(Views.ViewXY.ViewXY view, out int marginLeft, out int marginTop, out int marginRight, out int marginBottom)
		{
			marginLeft = view.m_iMarginLeft;
			marginTop = view.m_iMarginTop;
			marginRight = view.m_iMarginRight;
			marginBottom = view.m_iMarginBottom;
			if (view.IsChartMasterSlave())
			{
				float dpiFactor = DpiHelper.DpiXFactor;
				if (dpiFactor != 1)
				{
					view.m_iMarginLeft = (int)(marginLeft / dpiFactor + 0.5f);
					view.m_iMarginTop = (int)(marginTop / dpiFactor + 0.5f);
					view.m_iMarginRight = (int)(marginRight / dpiFactor + 0.5f);
					view.m_iMarginBottom = (int)(marginBottom / dpiFactor + 0.5f);
					view.m_margins.Left = view.m_iMarginLeft;
					view.m_margins.Top = view.m_iMarginTop;
					view.m_margins.Right = view.m_iMarginRight;
					view.m_margins.Bottom = view.m_iMarginBottom;
				}
			}
		}

		/// <summary>
		/// Writes the values saved by ScaleMarginsForDpi back to both the int fields and m_margins.
		/// </summary>
		private void RestoreMargins(Views.ViewXY.ViewXY view, int marginLeft, int marginTop, int marginRight, int marginBottom)
		{
			view.m_iMarginLeft = marginLeft;
			view.m_iMarginTop = marginTop;
			view.m_iMarginRight = marginRight;
			view.m_iMarginBottom = marginBottom;
			view.m_margins.Left = marginLeft;
			view.m_margins.Top = marginTop;
			view.m_margins.Right = marginRight;
			view.m_margins.Bottom = marginBottom;
		}
		#endregion
	}
}

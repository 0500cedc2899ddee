// Out of the build: first-commit method bodies of LightningChart.CursorLines.cs replaced by 016's (method-level join), kept verbatim.
// Each is a rewrite on members declared nowhere; the built method of the same name takes 016's body.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Threading;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM;
using ElvaRo.WPF.ChartingMVVM.DirectX;

namespace ElvaRo.WPF.ChartingMVVM
{
	public sealed partial class LightningChart
	{
			// DrawCursorLine (first commit)
		/// <summary>
		/// Draws every cursor whose X lies in [viewStart, viewEnd] and whose behind flag matches
		/// isBehindSeries, so each cursor is drawn in only one of the two passes. It also rebuilds
		/// each drawn cursor's marker hit rectangles.
		/// </summary>
		private void DrawCursorLine(Axes.AxisX axisX, double viewStart, double viewEnd, bool isBehindSeries, int barRub)
		{
			int cursorCount = m_viewXY.m_listCursors != null ? m_viewXY.m_listCursors.Count : 0;
			if (cursorCount < 1) return;

			m_rd.EnableAntiAlias(false);
			// Cursors are walked from last to first, so lower-index cursors are drawn later and
			// end up on top.
			for (int iCur = cursorCount - 1; iCur >= 0; iCur--)
			{
				Views.ViewXY.LineSeriesCursor cur = m_viewXY.m_listCursors[iCur];
				if (cur.m_dXValue < viewStart || cur.m_dXValue > viewEnd || cur.m_bBehind != isBehindSeries) continue;

				if (cur != null)
				{
					cur.Validate(m_viewXY);
				}
				// The X axis is resolved from its index on first use. A negative or out-of-range
				// index leaves it null, so the axis match below fails for any non-null axisX and
				// the cursor is not drawn.
				if (cur.m_axisX == null)
				{
					if (cur.m_iAssignXAxisIndex >= 0)
					{
						if (cur.m_iAssignXAxisIndex < (m_viewXY.m_listXAxes != null ? m_viewXY.m_listXAxes.Count : 0))
						{
							cur.m_axisX = m_viewXY.m_listXAxes[cur.m_iAssignXAxisIndex];
						}
					}
				}

				// This collects marker positions from every tracked series. The list is also the
				// source for the hit rectangles at the end, so an invisible cursor ends up with
				// none.
				List<PointInt> listPoints = new List<PointInt>();

				if (cur.Visible && cur.m_axisX == axisX)
				{
					float originalCoordX = 0f;
					float nCoordX = 0f;

					if (cur.m_bScreenCoord)
					{
						nCoordX = cur.AssignedXAxis.GetScreenAngle(cur.m_dXValue, viewStart, viewEnd);
					}
					else
					{
						nCoordX = axisX.GetScreenAngle(cur.m_dXValue, viewStart, viewEnd);
					}
					// This keeps the unadjusted coordinate. The series solves below use it, not
					// the scale-break-adjusted nCoordX.
					originalCoordX = nCoordX;

					// A value inside a scale break has no screen position, so the line moves to
					// the nearer break edge. For a break 10..20, X=13 goes to 10. X=15 ties and
					// goes to 20 because the comparison is strict.
					if (ChartTools.IsWrongFloat(nCoordX) && cur.AssignedXAxis.isBroken(barRub))
					{
						Axes.ScaleBreak scaleBreak = cur.AssignedXAxis.GetScaleBreakContainingCoordinate(cur.m_dXValue);
						if (scaleBreak != null)
						{
							if (Math.Abs(scaleBreak.m_dBegin - cur.m_dXValue) < Math.Abs(scaleBreak.m_dEnd - cur.m_dXValue))
							{
								nCoordX = cur.AssignedXAxis.GetScreenAngle(scaleBreak.m_dBegin, false, null);
							}
							else
							{
								nCoordX = cur.AssignedXAxis.GetScreenAngle(scaleBreak.m_dEnd, false, null);
							}
						}
					}

					// A cursor that still has no valid coordinate is skipped entirely, including
					// the hit-rectangle rebuild, so its previous m_rectSeriesPoints stay as they
					// were.
					if (ChartTools.IsWrongFloat(nCoordX)) continue;

					if (cur.m_enumStyle == CursorStyle.HairCrossTracking || cur.m_enumStyle == CursorStyle.PointTracking || cur.m_bSnapToPoints)
					{
						System.Collections.Generic.IList<SeriesXY.PointLineSeriesBase> series = m_viewXY.GetAllLineSeries();

						RectangleRD oldClip = m_rd.GetClipRect();
						// Tracking lines and markers are clipped to the plot area. The old clip is
						// restored once all series are handled.
						m_rd.SetClipRect(m_viewXY.m_drawRoundGraphRect);

						bool valueUpdated = false;
						double lastUpdatedValue = 0;
						double originalValue = cur.m_dXValue;
						double oldestValue = 0;
						bool success = false;
						foreach (SeriesXY.PointLineSeriesBase srsxy in series)
						{
							if (srsxy.Visible == false || srsxy.m_bEnableCursorTracking == false) continue;
							if (srsxy.m_axisX != axisX) continue;
							// A null TrackLineSeries tracks every series. A delegate returning
							// false excludes that series.
							if (!(cur.TrackLineSeries?.Invoke(srsxy as SeriesXY.ITrackable) ?? true)) continue;
							float nCoordXTemp = nCoordX;
							LineSeriesCoordinateSolveResult coordinateResult = new LineSeriesCoordinateSolveResult { SolveStatus = LineSeriesSolveStatus.NoPointsFound };
							// A non-null SolveYValue result replaces the built-in solve. Its
							// NearestX moves the cursor only when the status is OK.
							LineSeriesCoordinateSolveResult? overridenSolvedResult = cur.SolveYValue?.Invoke(srsxy as SeriesXY.ITrackable);
							if (overridenSolvedResult != null)
							{
								coordinateResult = (LineSeriesCoordinateSolveResult)overridenSolvedResult;
								if (coordinateResult.SolveStatus == LineSeriesSolveStatus.OK) nCoordXTemp = coordinateResult.NearestX;
							}
							else
							{
								// Freeform series have no built-in solve here, so they keep
								// NoPointsFound unless the delegate supplies a result.
								if (srsxy is SeriesXY.FreeformPointLineSeries){
									// do nothing;
								}
								else if (srsxy is SeriesXY.HighLowSeriesBase)
								{
									coordinateResult = (srsxy as SeriesXY.HighLowSeriesBase).SolveYCoordAtXCoord(originalCoordX);
								}
								else if (srsxy is SeriesXY.ProgressiveSingleLineSeriesBase)
								{
									coordinateResult = (srsxy as SeriesXY.ProgressiveSingleLineSeriesBase).SolveYCoordAtXCoord(originalCoordX);
								}
							}
							// success is set for any series with a valid coordinate, whatever its
							// solve status.
							if (ChartTools.IsWrongFloat(nCoordXTemp)) continue;

							success = true;

							// Single-line series never produce a digital result, so an empty one
							// is passed to satisfy the shared helper.
							DigitalLineSeriesCoordinateSolveResult digitalCoordinateResult = new DigitalLineSeriesCoordinateSolveResult { SolveStatus = LineSeriesSolveStatus.NoPointsFound };
							amyac(
								axisX,
								viewStart, viewEnd,
								cur,
								listPoints,
								ref valueUpdated,
								ref lastUpdatedValue, originalValue, ref oldestValue,
								srsxy, srsxy.m_lineStyle.m_color, ref nCoordXTemp, ref coordinateResult, ref digitalCoordinateResult, true
								);
						}

						// Sample-data, lite and digital series are handled together through the
						// block-series path.
						Helpers.ListOfBlockSeries blockSeries = new Helpers.ListOfBlockSeries(m_viewXY.m_listSampleDataBlockSeries);
						blockSeries.AddRange(m_viewXY.m_listLiteLineSeries);
						blockSeries.AddRange(m_viewXY.m_listDigitalLineSeries);

						foreach (SeriesXY.BlockSeriesBase bs in blockSeries)
						{
							DrawCursorHighlightPointFromBlockSeries(
									axisX, viewStart, viewEnd,
									cur,
									listPoints, nCoordX,
									ref valueUpdated,
								 ref lastUpdatedValue, originalValue, ref oldestValue,
									bs,
									true
							);
						}

						// The reported value changes only when a helper updated it and it differs
						// from the cursor's own X.
						if (valueUpdated && oldestValue != originalValue)
						{
							cur.UpdateUserVisibleValue(oldestValue);
							if (m_qDelegateEventsAfterDraw != null)
							{
								lock (m_qDelegateEventsAfterDraw)
								{
									cur.SetGpuDrawOperation(m_qDelegateEventsAfterDraw, oldestValue);
								}
							}
						}

						// High-low series are drawn directly here. Only OK results produce lines
						// or markers.
						foreach (SeriesXY.HighLowSeriesBase bs in m_viewXY.GetAllHighLowSeries())
						{
							if (bs.Visible == false || bs.m_bEnableCursorTracking == false) continue;
							if (bs.m_axisX != axisX) continue;
							float nCoordXTemp = nCoordX;
							// This cast throws if a high-low series does not implement the
							// interface.
							SeriesXY.ISingleLineSeriesSolveResultReturningSeries singleLineSeries = (SeriesXY.ISingleLineSeriesSolveResultReturningSeries)bs;
							LineSeriesCoordinateSolveResult coordinateResult = new LineSeriesCoordinateSolveResult { SolveStatus = LineSeriesSolveStatus.NoPointsFound };
							LineSeriesCoordinateSolveResult? overridenSolvedResult = cur.SolveYValue?.Invoke(bs as SeriesXY.ITrackable);
							if (overridenSolvedResult != null)
							{
								coordinateResult = (LineSeriesCoordinateSolveResult)overridenSolvedResult;
								if (coordinateResult.SolveStatus == LineSeriesSolveStatus.OK) nCoordXTemp = coordinateResult.NearestX;
							}
							else
							{
								coordinateResult = singleLineSeries.SolveYCoordAtXCoord(originalCoordX);
							}
							if (coordinateResult.SolveStatus == LineSeriesSolveStatus.OK)
							{
								bool preciseFound = false;
								// With snapping, the cursor moves to the nearest data X. Without
								// it, a one-point result is an exact hit, and the series' own
								// low/high coordinates are used instead of the solved top/bottom.
								if (cur.m_bSnapToPoints)
								{
									nCoordXTemp = (float)coordinateResult.NearestX;
								}
								else if (coordinateResult.PointCount == 1)
								{
									preciseFound = true;
								}
								if (ChartTools.IsWrongDouble(nCoordXTemp)) continue;

								success = true;

								float nSeriesCoordLow = 0f;
								float nSeriesCoordHigh = 0f;
								bs.ConvertCursorPoint(ref nCoordXTemp, coordinateResult, preciseFound, ref nSeriesCoordLow, ref nSeriesCoordHigh, viewStart, viewEnd);

								if (cur.m_enumStyle == CursorStyle.HairCrossTracking)
								{
									// A thin hair-cross is always 1 px wide, whatever the line
									// width.
									Single fWidth = 1.0f;
									Single fCoordYMin = 0.0f;
									if (cur.m_bThinHairCross)
									{
										fWidth = 1.0f;
									}
									else
									{
										fWidth = (Single)cur.m_lineStyle.m_dWidth;
									}
									ColorRD colr;
									if (cur.m_bHairCrossColorMixing)
									{
										colr = cur.m_lineStyle.m_color.CalculateGradient(bs.m_lineStyle.m_color, 40.0);
									}
									else
									{
										colr = cur.m_lineStyle.m_color;
									}

									// Area series get only the top line. Other high-low series get
									// both top and bottom lines.
									if (bs is SeriesXY.AreaSeries)
									{
										if (preciseFound)
										{
											if (cur.m_bThinHairCross)
											{
												fCoordYMin = nSeriesCoordHigh;
											}
											else
											{
												// A thick line is centred on the value. With width 3
												// at Y=100, the band covers 98.5..101.5.
												fCoordYMin = nSeriesCoordHigh - fWidth / 2;
											}
										}
										else
										{
											if (cur.m_bThinHairCross)
											{
												fCoordYMin = coordinateResult.CoordTop;
											}
											else
											{
												fCoordYMin = coordinateResult.CoordTop - fWidth / 2;
											}
										}

										// The horizontal line spans the plot width between the
										// left and right margins.
										RectangleRD m_cursorRect = new RectangleRD(m_viewXY.m_iMarginLeft, fCoordYMin, (Single)(m_iClientSizeW - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight), fWidth);

										m_rd.DrawRect(m_cursorRect, colr);
									}
									else
									{
										if (preciseFound)
										{
											if (cur.m_bThinHairCross)
											{
												fCoordYMin = nSeriesCoordHigh;
											}
											else
											{
												fCoordYMin = nSeriesCoordHigh - fWidth / 2;
											}
										}
										else
										{
											if (cur.m_bThinHairCross)
											{
												//top
												fCoordYMin = coordinateResult.CoordTop;
											}
											else
											{
												fCoordYMin = coordinateResult.CoordTop - fWidth / 2;
											}
										}
										RectangleRD m_cursorRect = new RectangleRD(m_viewXY.m_iMarginLeft, fCoordYMin, (Single)(m_iClientSizeW - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight), fWidth);

										m_rd.DrawRect(m_cursorRect, colr);

										if (preciseFound)
										{
											if (cur.m_bThinHairCross)
											{
												fCoordYMin = nSeriesCoordLow;
											}
											else
											{
												fCoordYMin = nSeriesCoordLow - fWidth / 2;
											}
										}
										else
										{
											if (cur.m_bThinHairCross)
											{
												//bottom
												fCoordYMin = coordinateResult.CoordBottom;
											}
											else
											{
												fCoordYMin = coordinateResult.CoordBottom - fWidth / 2;
											}
										}
										// The same rectangle is reused and only its Y changes for
										// the bottom line.
										m_cursorRect.Y = fCoordYMin;

										m_rd.DrawRect(m_cursorRect, colr);
									}
								}
								else if (cur.m_enumStyle == CursorStyle.PointTracking)
								{

									float nSeriesCoordY = coordinateResult.CoordBottom;


									// Only HighLowSeries gets a low marker, added before the high
									// one. Other types get only the top marker.
									if (bs is SeriesXY.HighLowSeries)
									{
										if (preciseFound)
										{
											nSeriesCoordY = nSeriesCoordLow;
										}

										listPoints.Add(new PointInt((int)nCoordXTemp, (int)nSeriesCoordY));
									}

									if (preciseFound)
									{
										nSeriesCoordY = nSeriesCoordHigh;
									}
									else
									{
										nSeriesCoordY = coordinateResult.CoordTop;
									}

									listPoints.Add(new PointInt((int)nCoordXTemp, (int)nSeriesCoordY));
								}
							}
						}

						if (!success && ChartTools.IsWrongFloat(nCoordX)) continue;

						m_rd.SetClipRect(oldClip);
					}


					// A full-height cursor starts at 0 with height amwyz. Otherwise it covers the
					// plot area from the top margin.
					int nY = 0;
					int nH = m_iClientSizeH;
					if (cur.m_bFullHeight == false)
					{
						nY = m_viewXY.m_iMarginTop;
						nH = (Int32)m_viewXY.m_drawRoundGraphRect.Height;
					}

					// The left edge is rounded to a whole pixel. With X=100 and width 3,
					// 100-1.5+0.5=99, so the line covers 99..102 and its centre at 380 is 100.5.
					float fRubber = (Single)MathRoutines.RoundToInt(nCoordX - cur.m_lineStyle.m_dWidth / 2.0 + 0.5);
					cur.m_rectVerticalLine = new RectangleRD(fRubber, nY, (Single)cur.m_lineStyle.m_dWidth, nH);

					if (cur.m_pointStyle.m_enumShape == Shape.Bitmap)
					{
						// A negative bitmap ID means none has been loaded yet.
						if (cur.m_pointStyle.m_iCursorBmpID < 0 || m_rd.GetBitmapValidity(cur.m_pointStyle.m_iCursorBmpID))
						{
							cur.m_pointStyle.m_iCursorBmpID = m_rd.LoadBitmapFromResource(cur.m_pointStyle.m_btmiCursorID, cur.m_pointStyle.m_iBitmapAlphaLevel);
						}
					}

					if (cur.IsHighlighted())
					{
						ColorRD chooseColor = cur.m_lineStyle.LineColor;

						if (cur.m_mouseHighlight == Highlight.Simple)
						{
							chooseColor = cur.m_lineStyle.m_color.CalculateGradient(ColorRD.FromArgb((int)cur.m_lineStyle.m_color.A, ColorRD.White), 50);
						}
						else if (cur.m_mouseHighlight == Highlight.Blink)
						{
							m_iActiveEffectCount++;
							chooseColor = cur.m_lineStyle.m_color.CalculateGradient(m_colorBlinkGradient, 50);
						}

						const float HALF = 0.5f;
						const int ELEMENT_NUM = 2;
						float cursorLineStextXCoord = (float)(cur.m_rectVerticalLine.Left + cur.m_lineStyle.m_dWidth * HALF);
						// The path is cached in cur.m_pathHighlight and rebuilt into that same
						// slot on every draw.
						m_rd.AddPath2DToCache(PathType.PATH_OPEN, ref cur.m_dd, new PointFloat[ELEMENT_NUM] {
							new PointFloat(cursorLineStextXCoord, cur.m_rectVerticalLine.Top),
							new PointFloat(cursorLineStextXCoord, cur.m_rectVerticalLine.Bottom),
						},
							true,
							(float)cur.m_lineStyle.m_dWidth,
							(PenStyle)cur.m_lineStyle.m_enumPattern,
							cur.m_lineStyle.m_iPatternScale,
							(AntialiasingMode)cur.m_lineStyle.m_enumAntiAliasing,
							chooseColor.ToArgb(),
							cur.m_lineStyle.m_lineState
						);

						m_rd.DrawWithDrawData(cur.m_dd);

						if (cur.m_enumStyle == CursorStyle.PointTracking)
						{
							RectangleRD oldClip = m_rd.GetClipRect();
							m_rd.SetClipRect(m_viewXY.m_drawRoundGraphRect);
							// The point-style colours are brightened only for this draw.
							// GetColoredPointShape reads them, so they must change before it runs
							// and be restored afterwards, or the highlight would persist into
							// later frames.
							ColorRD clrOrg = cur.m_pointStyle.m_color1RD;
							ColorRD fillClrNeg = cur.m_pointStyle.m_color2RD;
							ColorRD lineClrNeg = cur.m_pointStyle.m_color3RD;
							ColorRD shpClrNeg = cur.m_pointStyle.m_colorBorderRD;
							ColorRD shpLineClrNeg = cur.m_pointStyle.m_colorBitmapImageTintRD;

							cur.m_pointStyle.m_color1RD = cur.m_pointStyle.m_color1RD.CalculateGradient(ColorRD.FromArgb((int)cur.m_pointStyle.m_color1RD.A, ColorRD.White), 50);
							cur.m_pointStyle.m_color2RD = cur.m_pointStyle.m_color2RD.CalculateGradient(ColorRD.FromArgb((int)cur.m_pointStyle.m_color2RD.A, ColorRD.White), 50);
							cur.m_pointStyle.m_color3RD = cur.m_pointStyle.m_color3RD.CalculateGradient(ColorRD.FromArgb((int)cur.m_pointStyle.m_color3RD.A, ColorRD.White), 50);
							cur.m_pointStyle.m_colorBorderRD = cur.m_pointStyle.m_colorBorderRD.CalculateGradient(ColorRD.FromArgb((int)cur.m_pointStyle.m_colorBorderRD.A, ColorRD.White), 50);
							cur.m_pointStyle.m_colorBitmapImageTintRD = ColorRD.Gray;


							// Antialiasing is switched only when it differs from the point style,
							// then put back to the captured value.
							bool antialiasing = m_rd.AntiAliasActive();
							if (antialiasing != cur.m_pointStyle.m_bAntialiasing)
							{
								m_rd.EnableAntiAlias(cur.m_pointStyle.m_bAntialiasing);
							}
							RectReal cachePoint = null;
							PointShape colPointShp = HelpSupport.GetColoredPointShape(cur.m_pointStyle);

							foreach (PointInt pt in listPoints)
							{
								m_rd.AddPointShapeOutOfChartToCache(ref cachePoint, pt.X, pt.Y, colPointShp);
								m_rd.DrawWithDrawData(cachePoint);
								colPointShp.m_bIsListString = true;
								colPointShp.m_PointCoord.X = pt.X;
								colPointShp.m_PointCoord.Y = pt.Y;
							}
							// One cache slot is reused for all markers and freed once after the
							// loop.
							RectReal.FreeCacheResource(cachePoint);

							if (antialiasing != cur.m_pointStyle.m_bAntialiasing)
							{
								m_rd.EnableAntiAlias(antialiasing);
							}


							cur.m_pointStyle.m_color1RD = clrOrg;
							cur.m_pointStyle.m_color2RD = fillClrNeg;
							cur.m_pointStyle.m_color3RD = lineClrNeg;
							cur.m_pointStyle.m_colorBorderRD = shpClrNeg;
							cur.m_pointStyle.m_colorBitmapImageTintRD = shpLineClrNeg;
							m_rd.SetClipRect(oldClip);
						}

					}
					else
					{
						const float HALF = 0.5f;
						const int ELEMENT_NUM = 2;
						float cursorLineStextXCoord = (float)(cur.m_rectVerticalLine.Left + cur.m_lineStyle.m_dWidth * HALF);
						m_rd.AddPath2DToCache(PathType.PATH_OPEN, ref cur.m_dd, new PointFloat[ELEMENT_NUM] {
							new PointFloat(cursorLineStextXCoord, cur.m_rectVerticalLine.Top),
							new PointFloat(cursorLineStextXCoord, cur.m_rectVerticalLine.Bottom),
						},
							true,
							(float)cur.m_lineStyle.m_dWidth,
							(PenStyle)cur.m_lineStyle.m_enumPattern,
							cur.m_lineStyle.m_iPatternScale,
							(AntialiasingMode)cur.m_lineStyle.m_enumAntiAliasing,
							cur.m_lineStyle.LineColor.amvqd(),
							cur.m_lineStyle.m_lineState
						);

						m_rd.DrawWithDrawData(cur.m_dd);

						if (cur.m_enumStyle == CursorStyle.PointTracking)
						{
							RectangleRD oldClip = m_rd.GetClipRect();
							m_rd.SetClipRect(m_viewXY.m_drawRoundGraphRect);
							bool antialiasing = m_rd.AntiAliasActive();
							if (antialiasing != cur.m_pointStyle.m_bAntialiasing)
							{
								m_rd.EnableAntiAlias(cur.m_pointStyle.m_bAntialiasing);
							}
							RectReal rectCacheHighlight = null;
							PointShape colPointShp = HelpSupport.GetColoredPointShape(cur.m_pointStyle);

							foreach (PointInt pt in listPoints)
							{
								m_rd.AddPointShapeOutOfChartToCache(ref rectCacheHighlight, pt.X, pt.Y, colPointShp);
								m_rd.DrawWithDrawData(rectCacheHighlight);
								colPointShp.m_bIsListString = true;
								colPointShp.m_PointCoord.X = pt.X;
								colPointShp.m_PointCoord.Y = pt.Y;
							}
							RectReal.FreeCacheResource(rectCacheHighlight);

							if (antialiasing != cur.m_pointStyle.m_bAntialiasing)
							{
								m_rd.EnableAntiAlias(antialiasing);
							}

							m_rd.SetClipRect(oldClip);
						}
					}
				}

				// Hit rectangles are the marker size plus the border on each side. A 10x10 marker
				// with border 1 at (50,50) gives (44,44,12,12).
				float fPointBorderWidth = (Single)cur.m_pointStyle.m_dBorderWidth;
				cur.m_rectSeriesPoints.Clear();

				foreach (PointInt ptLocal in listPoints)
				{
					RectangleRD rect;
					if (cur.m_pointStyle.m_enumShape == Shape.Flag || cur.m_pointStyle.m_enumShape == Shape.FlagLightning)
					{
						// Flags are offset right by half the width plus half the body and up by
						// half the height. With width 10, body 2 and height 10, the same point
						// gives (50,39,12,12).
						float fFlagHeight = (Single)(-1.0 * (cur.m_pointStyle.m_dHeight / 2.0));
						float fFlagWidth = (Single)(cur.m_pointStyle.m_dWidth / 2.0 + cur.m_pointStyle.m_dBodyThickness / 2.0);
						rect = new RectangleRD(
							(Single)(ptLocal.X - cur.m_pointStyle.m_dWidth / 2.0 - fPointBorderWidth + fFlagWidth),
							(Single)(ptLocal.Y - cur.m_pointStyle.m_dHeight / 2.0 - fPointBorderWidth + fFlagHeight),
							(Single)(cur.m_pointStyle.m_dWidth + 2.0 * fPointBorderWidth),
							(Single)(cur.m_pointStyle.m_dHeight + 2.0 * fPointBorderWidth)
						);
					}
					else
					{
						rect = new RectangleRD(
							(Single)(ptLocal.X - cur.m_pointStyle.m_dWidth / 2.0 - fPointBorderWidth),
							(Single)(ptLocal.Y - cur.m_pointStyle.m_dHeight / 2.0 - fPointBorderWidth),
							(Single)(cur.m_pointStyle.m_dWidth + 2.0 * fPointBorderWidth),
							(Single)(cur.m_pointStyle.m_dHeight + 2.0 * fPointBorderWidth)
						);
					}
					cur.m_rectSeriesPoints.Add(rect);
				}
			}
		}
		// DrawCursorHighlightPointFromBlockSeries (first commit)
		/// <summary>
		/// Solves the series Y from the cursor's X value in data units first. It falls back to a
		/// screen-coordinate solve when that fails or is skipped.
		/// </summary>
		private void DrawCursorHighlightPointFromBlockSeries(
			Axes.AxisX axisX, double viewStart, double viewEnd,
			Views.ViewXY.LineSeriesCursor cur,
			List<PointInt> listPoints,
			float nCoordX,
			ref bool valueUpdated, ref double lastUpdatedValue, double originalValue,
			ref double oldestValue,
			SeriesXY.BlockSeriesBase srsxy, bool validateCursor = true
		)
		{
			if (srsxy.Visible == false || srsxy.m_bEnableCursorTracking == false) return;
			if (srsxy.m_axisX != axisX) return;
			float nCoordXTemp = nCoordX;
			LineSeriesCoordinateSolveResult coordinateResult = new LineSeriesCoordinateSolveResult { SolveStatus = LineSeriesSolveStatus.NoPointsFound };
			DigitalLineSeriesCoordinateSolveResult digitalCoordinateResult = new DigitalLineSeriesCoordinateSolveResult { SolveStatus = LineSeriesSolveStatus.NoPointsFound };

			// For non-digital series, m_iSnapSeriesIndex is set at 598. Once it is set and the
			// cursor snaps, later draws skip the value solve and use the coordinate solve.
			if (srsxy.m_iSnapSeriesIndex < 0 || !cur.m_bSnapToPoints)
			{
				if (srsxy is SeriesXY.DigitalLineSeries)
				{
					SeriesXY.DigitalLineSeries dligsr = srsxy as SeriesXY.DigitalLineSeries;
					DigitalLineSeriesValueSolveResult valueResult = dligsr.SolveYValueAtXValue(cur.m_dXValue);
					if (valueResult.SolveStatus == LineSeriesSolveStatus.OK)
					{
						dligsr.m_iNearestPointIndex = valueResult.NearestDataPointIndex;
						if (cur.m_bSnapToPoints)
						{
							digitalCoordinateResult.MinIndex = valueResult.NearestDataPointIndex;
						}
						else if (cur.m_dXValue < valueResult.NearestX)
						{
							// When the cursor is left of the nearest point, the previous point is
							// used, clamped at index 0. If the nearest index is 5 at X=10 and the
							// cursor is at 9.6, MinIndex becomes 4.
							digitalCoordinateResult.MinIndex = 0 < valueResult.NearestDataPointIndex ? valueResult.NearestDataPointIndex - 1 : 0;
						}
						else
						{
							digitalCoordinateResult.MinIndex = valueResult.NearestDataPointIndex;
						}

						digitalCoordinateResult.PointCount = 1;

						int chunkID = dligsr.m_iMinChunkID;
						// chunkID and queriedCount are passed by ref so GetPointByIndex can move
						// them between chunks.
						int queriedCount = dligsr.m_arrQueryReturnSize[chunkID];

						bool limitYToSpecificSegment = (dligsr.m_eLimitYToSegment != DigitalLineSeriesLimitYToSegment.Disabled) || dligsr.m_bLimitYToStackSegment;

						// When MinIndex is the nearest point, Y comes from the solved YMin.
						// Otherwise it comes from the stored point. The series Offset is added
						// before conversion in both cases.
						if (digitalCoordinateResult.MinIndex == valueResult.NearestDataPointIndex)
						{
							if (dligsr.GetPointByIndex(digitalCoordinateResult.MinIndex, ref chunkID, ref queriedCount, out PointDouble2D rPt, limitYToSpecificSegment))
							{
								digitalCoordinateResult.CoordTop = digitalCoordinateResult.CoordBottom = dligsr.AssignedYAxis.GetScreenAngle(valueResult.YMin + dligsr.Offset);
								digitalCoordinateResult.NearestX = axisX.GetScreenAngle(rPt.X, viewStart, viewEnd);
							}
						}
						else
						{
							if (dligsr.GetPointByIndex(digitalCoordinateResult.MinIndex, ref chunkID, ref queriedCount, out PointDouble2D ptDbg, limitYToSpecificSegment))
							{
								digitalCoordinateResult.CoordTop = digitalCoordinateResult.CoordBottom = dligsr.AssignedYAxis.GetScreenAngle(ptDbg.Y + dligsr.Offset);
								digitalCoordinateResult.NearestX = axisX.GetScreenAngle(ptDbg.X, viewStart, viewEnd);
							}
						}
						digitalCoordinateResult.SolveStatus = LineSeriesSolveStatus.OK;
					}
				}
				else
				{
					LineSeriesValueSolveResult valueResult = srsxy.SolveYValueAtXValue(cur.m_dXValue);
					if (valueResult.SolveStatus == LineSeriesSolveStatus.OK)
					{
						srsxy.m_iSnapSeriesIndex = valueResult.NearestDataPointIndex;
						if (cur.m_dXValue < valueResult.NearestX)
						{
							coordinateResult.MinIndex = 0 < valueResult.NearestDataPointIndex ? valueResult.NearestDataPointIndex - 1 : 0;
						}
						else
						{
							coordinateResult.MinIndex = valueResult.NearestDataPointIndex;
						}


						coordinateResult.PointCount = 1;
						if (coordinateResult.MinIndex == valueResult.NearestDataPointIndex)
						{
							srsxy.GetPointByIndex(coordinateResult.MinIndex, out var rPt);
							coordinateResult.CoordTop = coordinateResult.CoordBottom = srsxy.AssignedYAxis.GetScreenAngle(valueResult.YMin + srsxy.Offset);
							coordinateResult.NearestX = axisX.GetScreenAngle(rPt.X, viewStart, viewEnd);
						}
						else
						{
							srsxy.GetPointByIndex(coordinateResult.MinIndex, out var ptDbg);
							coordinateResult.CoordTop = coordinateResult.CoordBottom = srsxy.AssignedYAxis.GetScreenAngle(ptDbg.Y + srsxy.Offset);
							coordinateResult.NearestX = axisX.GetScreenAngle(ptDbg.X, viewStart, viewEnd);
						}
						coordinateResult.SolveStatus = LineSeriesSolveStatus.OK;
					}
				}
			}

			// The coordinate solve runs only when the value solve did not give OK, including when
			// it was skipped.
			if (srsxy is SeriesXY.DigitalLineSeries ? digitalCoordinateResult.SolveStatus != LineSeriesSolveStatus.OK : coordinateResult.SolveStatus != LineSeriesSolveStatus.OK)
			{
				if (srsxy is SeriesXY.DigitalLineSeries)
				{
					digitalCoordinateResult = (srsxy as SeriesXY.DigitalLineSeries).solveYCoordAtXCoord(nCoordX, false);
				}
				else
				{
					coordinateResult = srsxy.solveYCoordAtXCoord(nCoordX, -1, false);
				}
			}


			// nCoordXTemp is a local copy, so changes the helper makes never reach the caller's
			// nCoordX.
			amyac(
				axisX,
				viewStart, viewEnd,
				cur,
				listPoints,
				ref valueUpdated,
				ref lastUpdatedValue, originalValue, ref oldestValue,
				srsxy, srsxy.m_color, ref nCoordXTemp, ref coordinateResult, ref digitalCoordinateResult, validateCursor
				);
		}
}
}

/*
 * Draws the vertical line-series cursors and the chart event markers of the XY view for one X
 * axis, including tracking points, highlight colours and marker labels. DrawLineSeriesCursors
 * walks the cursor list for one behind flag and resolves each cursor's coordinate on the axis. For
 * tracking or snapping cursors it then collects points from line, block and high-low series, draws
 * the line and points, and stores hit rectangles on the cursor. DrawChartEventMarkers positions
 * each marker from its vertical position, data point, offsets and axis binding, then passes it to
 * DrawEventMarker under one of three viewports. Label text is gathered into three lists that are
 * drawn after all markers. Every step that changes the viewport of mtuzw first saves it with
 * ResetCurrentViewport and sets it back after drawing.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Common;
using ElvaRo.WPF.Common.CommandsUndoRedo;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.EventMarkers;
using ElvaRo.WPF;
using ElvaRo.WPF.ChartingMVVM.MouseEvents;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.Views.ViewMap;
using ElvaRo.WPF.ChartingMVVM.Views.ViewPie;
using ElvaRo.WPF.ChartingMVVM.Views.ViewPolar;
using ElvaRo.WPF.ChartingMVVM.Views.ViewsCommon;
using ElvaRo.WPF.ChartingMVVM.Views.ViewsCommon.Legend;
using ElvaRo.WPF.ChartingMVVM.Views.ViewSmith;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY.EventHandlers;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY.LineAnnotations;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXYZ;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXYZ.EventHandlers;
using ElvaRo.WPF.ChartingMVVM.Utilities;
using ElvaRo.WPF.PropertyEditing;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace ElvaRo.WPF.ChartingMVVM
{
	/// <summary>
	/// Chart control.
	/// </summary>
	public sealed partial class LanneRen : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
	{
		/// <summary>
		/// Draws only the cursors whose m_bBehind equals behind, walking the list from last to
		/// first. minValue and maxValue are passed to mtyav for every coordinate on xAxis, and
		/// index is passed to mudds for the scale-break check. For each visible cursor on xAxis, it
		/// sets mtxtu to the line rectangle and rebuilds mtxtv from the collected tracking points.
		/// </summary>
		private void DrawLineSeriesCursors(AxisX xAxis, double minValue, double maxValue, Boolean behind, Int32 index)
		{

			// A null cursor list counts as empty, so the method returns before touching any
			// cursor.
			int cursorCount = m_viewXY.m_listCursors != null ? m_viewXY.m_listCursors.Count : 0;
			if (cursorCount < 1)
				return;

			for (int i = cursorCount - 1; i >= 0; i--)
			{
				LineSeriesCursor cursor = m_viewXY.m_listCursors[i];

				//Only do those with certain behindness.
				if (cursor.m_bBehind != behind)
				{
					continue;
				}

				//Cursor is bound to an axis but axis list of cursor does not currently have reference. -> Fill it before drawing.
				if (cursor != null)
				{
					cursor.muegn(m_viewXY);
				}

				//Cursor has been bound to a specific x axis.
				if (cursor.mtwmv == null && cursor.m_iAssignXAxisIndex >= 0)
				{
					// The assigned index is used only when it is below the X axis count. An
					// out-of-range index leaves mtwmv null, so for a non-null xAxis the visibility
					// and axis check below skips drawing this cursor.
					if (cursor.m_iAssignXAxisIndex < ((m_viewXY.m_listXAxes != null) ? m_viewXY.m_listXAxes.Count : 0))
					{
						cursor.mtwmv = m_viewXY.m_listXAxes[cursor.m_iAssignXAxisIndex];
					}
				}

				// A fresh list is made for each cursor and is used again at the end of the loop. A
				// cursor that is not drawn therefore ends with an empty mtxtv.
				List<PointInt> listCursorPoints = new List<PointInt>();
				if (cursor.Visible && cursor.mtwmv == xAxis)
				{
					float x = 0f;
					float cursorCoord = 0f;
					// With mtwmu set, the coordinate comes from the cursor's own axis mtwmv;
					// otherwise it comes from xAxis.
					if (cursor.mtwmu)
					{
						cursorCoord = cursor.mtwmv.mtyav(cursor.m_dXValue, minValue, maxValue);
					}
					else
					{
						cursorCoord = xAxis.mtyav(cursor.m_dXValue, minValue, maxValue);
					}
					x = cursorCoord;
					//In case of break, use exact border values... 
					if (ChartTools.CalcIsNaNOrInfinity(cursorCoord) && cursor.mtwmv.mudds(index))
					{
						ScaleBreak scaleBreak = cursor.mtwmv.mudek(cursor.m_dXValue);
						if (scaleBreak != null)
						{
							if (Math.Abs(scaleBreak.m_dBegin - cursor.m_dXValue) < Math.Abs(scaleBreak.m_dEnd - cursor.m_dXValue))
								cursorCoord = cursor.mtwmv.mtyav(scaleBreak.m_dBegin);
							else
								cursorCoord = cursor.mtwmv.mtyav(scaleBreak.m_dEnd);
						}
					}
					// A coordinate that is still not finite skips the rest of this cursor's work,
					// including the mtxtv rebuild at the end of the loop, so mtxtv keeps its
					// earlier rectangles.
					if (ChartTools.CalcIsNaNOrInfinity(cursorCoord))
					{
						continue;
					}

					// Only tracking styles or snapping cursors query the series. The viewport is
					// saved in rectOld and switched to m_viewXY.mtxxm for the whole query, then
					// restored on both exits below.
					if (cursor.m_enumStyle == CursorStyle.HairCrossTracking ||
						cursor.m_enumStyle == CursorStyle.PointTracking || cursor.m_bSnapToPoints)
					{
						IList<PointLineSeriesBase> listAllSeries = m_viewXY.GetAllLineSeries();
						RectangleRD rectOld = mtuzw.ResetCurrentViewport();
						mtuzw.MultiViewSetViewport(m_viewXY.mtxxm);
						bool bMarkersAdded = false;
						double dMarkerSize = 0;

						// Despite its name, loc_iXPixel holds the cursor's X value in axis units,
						// and it goes to mtvtl and mtvtk as is. loc_range, bMarkersAdded and
						// dMarkerSize are passed by ref to every series call, so they carry state
						// across all series of this cursor.
						double loc_iXPixel = cursor.m_dXValue;
						double loc_range = 0;
						Boolean bHasPoints = false;
						foreach (PointLineSeriesBase ptSeries in listAllSeries)
						{
							if (ptSeries.m_bVisible && ptSeries.m_bEnableCursorTracking &&
								ptSeries.mtwmv == xAxis)
							{
								// When TrackLineSeries is set, it filters which line series are
								// tracked; with no delegate, every series that passes the checks
								// above is tracked.
								bool ycheck = cursor.TrackLineSeries?.Invoke(ptSeries as ITrackable) ?? true;
								if (ycheck)
								{
									// loc_YPixel starts at the cursor coordinate and is replaced
									// by NearestX only when a SolveYValue result reports Success.
									// It is the value tested by mtvti and passed by ref to mtvtl.
									float loc_YPixel = cursorCoord;

									LineSeriesCoordinateSolveResult res = new LineSeriesCoordinateSolveResult
									{
										SolveStatus = LineSeriesSolveStatus.NoPointsFound
									};
									// A SolveYValue result takes priority. Without one, freeform
									// series keep the NoPointsFound result, while high-low and
									// progressive series solve at x themselves.
									LineSeriesCoordinateSolveResult? ycres = cursor.SolveYValue?.Invoke(ptSeries as ITrackable);
									if (ycres != null)
									{
										res = ycres.Value;
										if (res.SolveStatus == LineSeriesSolveStatus.Success)
											loc_YPixel = res.NearestX;
									}
									else if (ptSeries is FreeformPointLineSeries)
									{
									}
									else if (ptSeries is HighLowSeriesBase)
									{
										res = ((ISingleLineSeriesSolveResultReturningSeries)(ptSeries as HighLowSeriesBase)).SolveYCoordAtXCoord(x, false);
									}
									else if (ptSeries is ProgressiveSingleLineSeriesBase)
									{
										res = ((ISingleLineSeriesSolveResultReturningSeries)(ptSeries as ProgressiveSingleLineSeriesBase)).SolveYCoordAtXCoord(x, false);
									}

									// bHasPoints is set here and in the high-low loop; it decides
									// whether the cursor is dropped at the check after these
									// loops.
									if (!mtvti(loc_YPixel))
									{
										bHasPoints = true;
										DigitalLineSeriesCoordinateSolveResult scres = new DigitalLineSeriesCoordinateSolveResult
										{
											SolveStatus = LineSeriesSolveStatus.NoPointsFound
										};
										mtvtl(xAxis, minValue, maxValue, cursor, listCursorPoints, ref bMarkersAdded, ref dMarkerSize, loc_iXPixel,
											ref loc_range, ptSeries, ptSeries.m_lineStyle.mtsnw, ref loc_YPixel, ref res, ref scres, true);
									}
								}
							}
						}

						// The block-series list holds sample data block, lite line and digital
						// line series, in that order. Each one goes to mtvtk with cursorCoord and
						// the shared point list and ref state.
						ListBlockSeriesBase listOfDigitalSeries = new ListBlockSeriesBase(m_viewXY.m_listSampleDataBlockSeries);
						listOfDigitalSeries.AddRange(m_viewXY.m_listLiteLineSeries);
						listOfDigitalSeries.AddRange(m_viewXY.m_listDigitalLineSeries);
						foreach (BlockSeriesBase digSeries in listOfDigitalSeries)
						{
							mtvtk(xAxis, minValue, maxValue, cursor, listCursorPoints, cursorCoord, ref bMarkersAdded, ref dMarkerSize, loc_iXPixel,
								ref loc_range, digSeries, false);
						}

						//Process highlow series
						foreach (HighLowSeriesBase hlSeries in m_viewXY.GetAllHighLowSeries())
						{
							// High-low series pass the same visibility, tracking and axis filter
							// as line series, but TrackLineSeries is not consulted for them.
							if (hlSeries.m_bVisible && hlSeries.m_bEnableCursorTracking &&
								hlSeries.mtwmv == xAxis)
							{
								float xCoord = cursorCoord;

								ISingleLineSeriesSolveResultReturningSeries strSeries = hlSeries as ISingleLineSeriesSolveResultReturningSeries;
								LineSeriesCoordinateSolveResult res = new LineSeriesCoordinateSolveResult
								{
									SolveStatus = LineSeriesSolveStatus.NoPointsFound
								};
								LineSeriesCoordinateSolveResult? ycres = cursor.SolveYValue?.Invoke(hlSeries as ITrackable);
								if (ycres != null)
								{
									res = ycres.Value;
									if (res.SolveStatus == LineSeriesSolveStatus.Success)
										xCoord = res.NearestX;
								}
								else
								{
									res = strSeries.SolveYCoordAtXCoord(x, false);
								}

								// Only a successful solve draws anything for this series. With
								// m_bSnapToPoints, xCoord moves to NearestX. Otherwise a result
								// with exactly one point sets isPoint, which switches the Y
								// positions below to bodyOpenCoord and bodyCloseCoord.
								if (res.SolveStatus == LineSeriesSolveStatus.Success)
								{
									bool isPoint = false;

									if (cursor.m_bSnapToPoints)
										xCoord = (float)res.NearestX;
									else if (res.PointCount == 1)
										isPoint = true;

									if (!mtvti(xCoord))
									{
										bHasPoints = true;
										float bodyOpenCoord = 0f;
										float bodyCloseCoord = 0f;
										// mtzzm takes xCoord by ref and fills the two body
										// coordinates that are used when isPoint holds.
										hlSeries.mtzzm(ref xCoord, res, isPoint, ref bodyOpenCoord, ref bodyCloseCoord, minValue, maxValue);

										// Hair-cross tracking fills horizontal bars spanning from
										// m_iMarginLeft to mturc minus the right margin.
										if (cursor.m_enumStyle == CursorStyle.HairCrossTracking)
										{
											// A thin hair cross uses 1 pixel; otherwise the bar
											// uses the cursor line width and is shifted up by half
											// of it. Example: width 3 at CoordTop 100 starts the
											// bar at 98.5.
											float thickness = 1f;
											float yCoord = 0f;

											if (cursor.m_bThinHairCross)
											{
												thickness = 1;
											}
											else
											{
												thickness = (float)cursor.m_lineStyle.m_dWidth;
											}

											ColorRD clr;
											// With colour mixing, the cursor colour is combined
											// with the series line colour through mtssg with 40;
											// without it, the cursor colour is used unchanged.
											if (cursor.m_bHairCrossColorMixing)
											{
												clr = cursor.m_lineStyle.mtsnw.mtssg(hlSeries.m_lineStyle.mtsnw, 40);
											}
											else
											{
												clr = cursor.m_lineStyle.mtsnw;
											}

											// Area series get one bar at CoordTop less 0.5, or at
											// bodyOpenCoord less 0.5 for a single point. Other
											// high-low series get two bars: the first at CoordTop
											// or bodyCloseCoord, the second at CoordBottom or
											// bodyOpenCoord.
											if (hlSeries is AreaSeries)
											{
												if (cursor.m_bThinHairCross)
												{
													yCoord = (float)res.CoordTop - 0.5f;
												}
												else
												{
													yCoord = (float)res.CoordTop - 0.5f - thickness / 2.0f;
												}

												if (isPoint)
													yCoord = bodyOpenCoord - 0.5f;

												RectangleRD rect = new RectangleRD(m_viewXY.m_iMarginLeft, yCoord, mturc - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight, thickness);
												mtuzw.FillRectangle(rect, clr);
											}
											else
											{
												if (isPoint)
												{
													if (cursor.m_bThinHairCross)
														yCoord = bodyCloseCoord;
													else
														yCoord = bodyCloseCoord - thickness / 2f;
												}
												else if (cursor.m_bThinHairCross)
													yCoord = (float)res.CoordTop;
												else
													yCoord = (float)res.CoordTop - thickness / 2.0f;

												RectangleRD rect = new RectangleRD(m_viewXY.m_iMarginLeft, yCoord, mturc - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight, thickness);
												mtuzw.FillRectangle(rect, clr);

												if (isPoint)
												{
													if (cursor.m_bThinHairCross)
														yCoord = bodyOpenCoord;
													else
														yCoord = bodyOpenCoord - thickness / 2f;
												}
												else if (cursor.m_bThinHairCross)
													yCoord = (float)res.CoordBottom;
												else
													yCoord = (float)res.CoordBottom - thickness / 2.0f;

												// The second bar reuses the same rectangle with only
												// Y moved.
												rect.Y = yCoord;
												mtuzw.FillRectangle(rect, clr);
											}
										}
										else if (cursor.m_enumStyle == CursorStyle.PointTracking)
										{
											// HighLowSeries adds a bottom (or open) point first,
											// and every high-low series then adds a top (or close)
											// point. A HighLowSeries therefore gets two markers,
											// and coordinates are truncated to int.
											float yCoord = res.CoordBottom;
											if (hlSeries is HighLowSeries)
											{
												if (isPoint)
													yCoord = bodyOpenCoord;

												listCursorPoints.Add(new PointInt((int)xCoord, (int)yCoord));
											}

											if (isPoint)
												yCoord = bodyCloseCoord;
											else
												yCoord = res.CoordTop;

											listCursorPoints.Add(new PointInt((int)xCoord, (int)yCoord));
										}
									}
								}
							}
						}


						// The viewport is restored before this continue, so the graph viewport
						// does not stay active for the cursors that follow.
						if (!bHasPoints && mtvti(cursorCoord))
						{
							mtuzw.MultiViewSetViewport(rectOld);
							continue;
						}


						// Restores on the normal path as well, so the cursor line below is drawn
						// in the earlier viewport.
						mtuzw.MultiViewSetViewport(rectOld);
					}

					// A full-height cursor spans 0 to mturb. Otherwise it starts at m_iMarginTop,
					// and the height of mtxxm becomes the rectangle height passed below.
					int yy = 0;
					int yEnd = mturb;

					if (!cursor.m_bFullHeight)
					{
						yy = m_viewXY.m_iMarginTop;
						yEnd = (int)m_viewXY.mtxxm.Height;
					}

					// The left edge is the coordinate minus half the line width plus 0.5, then
					// rounded. Example: coordinate 100.4 with width 3 gives 99.4 before
					// RoundToInt.
					float new_x = MathRoutines.RoundToInt((cursorCoord) - (cursor.m_lineStyle.m_dWidth / 2.0) + 0.5);

					//Define cursor internal area.
					cursor.mtxtu = new RectangleRD(new_x, yy, (float)cursor.m_lineStyle.m_dWidth,
						yEnd);

					// A highlighted cursor is drawn with a temporary LineStyle that copies the
					// cursor's line settings. For Simple, its colour is mtssg with white at 50;
					// for Blink, it is mixed with mtuqh at 50 and mtuqz is incremented on each
					// draw. Other highlight values keep the cursor colour.
					if (cursor.IsHighlighted())
					{
						ColorRD markerNewColor = cursor.m_lineStyle.mtsnw;

						if (cursor.m_mouseHighlight == Highlight.Simple)
						{
							markerNewColor = cursor.m_lineStyle.mtsnw.mtssg(ColorRD.FromArgb(cursor.m_lineStyle.mtsnw.A, ColorRD.White), 50);
						}
						else if (cursor.m_mouseHighlight == Highlight.Blink)
						{
							mtuqz++;
							markerNewColor = cursor.m_lineStyle.mtsnw.mtssg(this.mtuqh, 50);
						}

						LineStyle cursorLine = new LineStyle(null);
						cursorLine.mtsnw = markerNewColor;
						cursorLine.m_enumAntiAliasing = cursor.m_lineStyle.m_enumAntiAliasing;
						cursorLine.mtwja = cursor.m_lineStyle.mtwja;
						cursorLine.m_enumPattern = cursor.m_lineStyle.m_enumPattern;
						cursorLine.m_dWidth = cursor.m_lineStyle.m_dWidth;
						cursorLine.m_iPatternScale = cursor.m_lineStyle.m_iPatternScale;

						// The line runs down the middle of mtxtu, from its Top to its Bottom.
						var loc_x_coord = (float)(cursor.mtxtu.Left + cursor.m_lineStyle.m_dWidth / 2.0);

						DXPath path = mtuzw.CallForPath(new PointFloat[] { new PointFloat(loc_x_coord, cursor.mtxtu.Top), new PointFloat(loc_x_coord, cursor.mtxtu.Bottom) },
							true, cursorLine, false);

						mtuzw.DisplayPath(path, true);
						// Only the temporary style is disposed; the cursor's own m_lineStyle is
						// left intact.
						cursorLine.Dispose();

						if (cursor.m_enumStyle == CursorStyle.PointTracking)
						{
							// Point markers are drawn inside mtxxm. The four fill colours are
							// mixed with white at 50 and the outline is set to gray, then all five
							// are put back, so the highlight does not persist in the cursor's
							// point style.
							RectangleRD viewport = mtuzw.ResetCurrentViewport();
							mtuzw.MultiViewSetViewport(m_viewXY.mtxxm);

							ColorRD clrFirstColorTop = cursor.m_pointStyle.mtubx;
							ColorRD clrFirstColorBottom = cursor.m_pointStyle.mtuby;
							ColorRD clrSecondColorTop = cursor.m_pointStyle.mtwnz;
							ColorRD clrSecondColorBottom = cursor.m_pointStyle.mtwny;
							ColorRD clrOutline = cursor.m_pointStyle.mtwoa;

							cursor.m_pointStyle.mtubx = cursor.m_pointStyle.mtubx.mtssg(ColorRD.FromArgb(cursor.m_pointStyle.mtubx.A, ColorRD.White), 50);
							cursor.m_pointStyle.mtuby = cursor.m_pointStyle.mtuby.mtssg(ColorRD.FromArgb(cursor.m_pointStyle.mtuby.A, ColorRD.White), 50);
							cursor.m_pointStyle.mtwnz = cursor.m_pointStyle.mtwnz.mtssg(ColorRD.FromArgb(cursor.m_pointStyle.mtwnz.A, ColorRD.White), 50);
							cursor.m_pointStyle.mtwny = cursor.m_pointStyle.mtwny.mtssg(ColorRD.FromArgb(cursor.m_pointStyle.mtwny.A, ColorRD.White), 50);
							cursor.m_pointStyle.mtwoa = ColorRD.Gray;

							foreach (PointInt pt in listCursorPoints)
							{
								mtuzw.DrawPoint(PointShapeRenderer.mttlk(cursor.m_pointStyle), pt.X, pt.Y);
							}

							cursor.m_pointStyle.mtubx = clrFirstColorTop;
							cursor.m_pointStyle.mtuby = clrFirstColorBottom;
							cursor.m_pointStyle.mtwnz = clrSecondColorTop;
							cursor.m_pointStyle.mtwny = clrSecondColorBottom;
							cursor.m_pointStyle.mtwoa = clrOutline;

							mtuzw.MultiViewSetViewport(viewport);

						}
					}
					else
					{
						//Draw cursor line.
						var loc_x_coord = (float)(cursor.mtxtu.Left + cursor.m_lineStyle.m_dWidth / 2.0);

						// The plain line uses the cursor's own m_lineStyle directly.
						DXPath path = mtuzw.CallForPath(new PointFloat[] { new PointFloat(loc_x_coord, cursor.mtxtu.Top), new PointFloat(loc_x_coord, cursor.mtxtu.Bottom) },
							true, cursor.m_lineStyle, false);

						mtuzw.DisplayPath(path, true);

						if (cursor.m_enumStyle == CursorStyle.PointTracking)
						{
							RectangleRD viewport = mtuzw.ResetCurrentViewport();
							mtuzw.MultiViewSetViewport(m_viewXY.mtxxm);
							foreach (PointInt pt in listCursorPoints)
							{
								mtuzw.DrawPoint(PointShapeRenderer.mttlk(cursor.m_pointStyle), pt.X, pt.Y);
							}
							mtuzw.MultiViewSetViewport(viewport);
						}
					}
				}

				// mtxtv is rebuilt with one rectangle per tracking point, sized to the point style
				// plus its border on each side. Example: width 8 and border 1 at X 50 give left 45
				// and width 10.
				cursor.mtxtv.Clear();

				float border = (float)cursor.m_pointStyle.m_dBorderWidth;
				foreach (PointInt pt in listCursorPoints)
				{
					RectangleRD rectRD;
					// Flag shapes shift the rectangle up by half the height and right by half the
					// width plus half the body thickness.
					if (cursor.m_pointStyle.m_enumShape == Shape.Flag || cursor.m_pointStyle.m_enumShape == Shape.FlagLightning)
					{
						float shiftY = (float)(-(cursor.m_pointStyle.m_dHeight / 2));
						float shiftX = (float)(((cursor.m_pointStyle.m_dWidth / 2.0) + (cursor.m_pointStyle.m_dBodyThickness / 2.0)));


						rectRD = new RectangleRD((float)(pt.X - cursor.m_pointStyle.m_dWidth / 2.0 - border + shiftX),
							(float)(pt.Y - cursor.m_pointStyle.m_dHeight / 2.0 - border + shiftY),
							(float)(cursor.m_pointStyle.m_dWidth + 2.0 * border),
							(float)(cursor.m_pointStyle.m_dHeight + 2.0 * border));
					}
					else
					{
						rectRD = new RectangleRD((float)(pt.X - cursor.m_pointStyle.m_dWidth / 2.0 - border),
							(float)(pt.Y - cursor.m_pointStyle.m_dHeight / 2.0 - border),
							(float)(cursor.m_pointStyle.m_dWidth + 2.0 * border),
							(float)(cursor.m_pointStyle.m_dHeight + 2.0 * border));
					}
					cursor.mtxtv.Add(rectRD);
				}
			}
		}

		/// <summary>
		/// Markers bound to the X axis are drawn only when they sit on xAxis and AxisX.mudeq
		/// accepts their value; unbound markers start at x 0. Y comes from m_enumVertPosition
		/// unless a data point position overrides both coordinates.
		/// </summary>
		private void DrawChartEventMarkers(AxisX xAxis, Double minValue, Double maxValue, Int32 index)
		{

			if (m_viewXY.m_listChartEventMarkers == null || m_viewXY.m_listChartEventMarkers.Count < 1)
				return;

			float y;
			float x;

			// listNormal1 holds labels of unclipped markers, listMarkersVisibleAll holds those
			// clipped only to the X range, and listNormal2 holds graph-clipped ones. Each list is
			// drawn after all markers under the same viewport its markers used.
			var listNormal1 = new List<AxisTickMarkText>();
			var listMarkersVisibleAll = new List<AxisTickMarkText>(9);
			var listNormal2 = new List<AxisTickMarkText>();
			RectangleRD viewRectOld = mtuzw.ResetCurrentViewport();
			// Graph-clipped markers use mtxxn intersected with the saved viewport, so they never
			// draw outside the area that was active on entry.
			RectangleRD viewRectChartDefault = RectangleRD.Intersect(m_viewXY.mtxxn, viewRectOld);

			if (m_viewXY.m_listChartEventMarkers != null)
			{
				foreach (ChartEventMarker marker in m_viewXY.m_listChartEventMarkers)
				{
					if (marker.mtwmv == null && marker.m_bBindToXAxis)
					{
						// Bound markers with no axis reference fill it through muegn before the
						// axis comparison below.
						marker.muegn(m_viewXY);
					}

					if (!marker.m_bVisible)
						continue;

					if (marker.m_bBindToXAxis)
					{
						if (marker.mtwmv != xAxis || !AxisX.mudeq(xAxis, 0, marker.m_dXValue, marker.m_bClipInsideXRange))
						{
							continue;
						}

						x = xAxis.mtyav(marker.m_dXValue, minValue, maxValue);
					}
					else
					{
						x = 0;
					}

					// Example for GraphCenter: with mturb 400, bottom margin 40 and top margin 20,
					// y = (400-40+20)/2 = 190. An unlisted position uses the same formula.
					switch (marker.m_enumVertPosition)
					{
						case ChartEventMarkerVerticalPosition.Top:
							y = 0;
							break;
						case ChartEventMarkerVerticalPosition.GraphTop:
							y = this.m_viewXY.m_iMarginTop;
							break;
						case ChartEventMarkerVerticalPosition.GraphCenter:
							y = (mturb - m_viewXY.m_iMarginBottom + m_viewXY.m_iMarginTop) / 2.0f;
							break;
						case ChartEventMarkerVerticalPosition.GraphBottom:
							y = (float)(mturb - m_viewXY.m_iMarginBottom);
							break;
						case ChartEventMarkerVerticalPosition.Bottom:
							y = mturb;
							break;
						default:
							y = (mturb - m_viewXY.m_iMarginBottom + this.m_viewXY.m_iMarginTop) / 2.0f;
							break;
					}

					// With mtwmu set, the position comes from the data point mtwmt. In Screen
					// mode, both coordinates are converted, and a null Y axis falls back to the
					// first Y axis. In other modes, an unbound X or a missing Y axis uses the
					// stored sums minus m_offset, which the additions below cancel out.
					if (marker.mtwmu)
					{
						if (mtuqp == PointOffsetMode.Screen)
						{
							AxisY yAxis = marker.mtwmw;
							if (yAxis == null)
								yAxis = m_viewXY.m_listYAxes[0];

							x = xAxis.ValueToCoord(marker.mtwmt.m_X, true);
							y = yAxis.mtyav(marker.mtwmt.m_Y);
						}
						else
						{
							if (marker.m_bBindToXAxis)
							{
								x = xAxis.ValueToCoord(marker.mtwmt.m_X, true);
							}
							else
							{
								x = marker.mtwmd + marker.mtwmf - marker.m_offset.m_iX + marker.mtzna;
							}

							AxisY yAxis = marker.mtwmw;
							if (yAxis != null)
							{
								y = yAxis.mtyav(marker.mtwmt.m_Y);
							}
							else
							{
								y = marker.mtwme + marker.mtwmg - marker.m_offset.m_iY + marker.mtznb;
							}
						}
					}

					// The offset is applied on every path.
					x += marker.m_offset.m_iX;
					y += marker.m_offset.m_iY;

					// m_bClipInsideGraph takes priority. With neither flag set, the empty viewport
					// removes any restriction; with only the X range flag, the saved viewport
					// stays active.
					if (marker.m_bClipInsideGraph)
					{
						mtuzw.MultiViewSetViewport(viewRectChartDefault);
						DrawEventMarker<PointShapeStyle>(x, y, marker, 0, ref listNormal2, marker.m_bClipInsideXRange || marker.m_bClipInsideGraph);
						mtuzw.MultiViewSetViewport(viewRectOld);
					}
					else if (!marker.m_bClipInsideXRange)
					{
						//Do not restrict.
						mtuzw.MultiViewSetViewport(RectangleRD.Empty);
						DrawEventMarker<PointShapeStyle>(x, y, marker, 0, ref listNormal1, marker.m_bClipInsideXRange || marker.m_bClipInsideGraph);
						mtuzw.MultiViewSetViewport(viewRectOld);
					}
					else
					{
						mtuzw.MultiViewSetViewport(viewRectOld);
						DrawEventMarker<PointShapeStyle>(x, y, marker, 0, ref listMarkersVisibleAll, marker.m_bClipInsideXRange || marker.m_bClipInsideGraph);
					}

				}
			}

			//Draw label parts that are not allowed to be cut off during ChartEventMarker label rotation after graph has been drawn..
			if (0 < listNormal1.Count)
			{
				mtuzw.MultiViewSetViewport(RectangleRD.Empty);
				mtuzw.DisplayTextMarks(listNormal1);
				mtuzw.MultiViewSetViewport(viewRectOld);
			}

			if (0 < listMarkersVisibleAll.Count)
			{
				mtuzw.MultiViewSetViewport(viewRectOld);
				mtuzw.DisplayTextMarks(listMarkersVisibleAll);
			}

			if (0 < listNormal2.Count)
			{
				mtuzw.MultiViewSetViewport(viewRectChartDefault);
				mtuzw.DisplayTextMarks(listNormal2);
				mtuzw.MultiViewSetViewport(viewRectOld);
			}
		}

		/// <summary>
		/// Returns at once when either coordinate is not finite. With clip set, the marker shape is
		/// skipped when it lies outside the graph margins, but the bounds and label below are still
		/// produced.
		/// </summary>
		private void DrawEventMarker<TStyle>(float xCoord, float yCoord, EventMarkerCommonBase<TStyle> marker, int boundsIndex, ref List<AxisTickMarkText> textMarks, Boolean clip) where TStyle : ChartNode
		{
			if (ChartTools.CalcIsNaNOrInfinity(xCoord) || ChartTools.CalcIsNaNOrInfinity(yCoord))
				return;

			var markerStyle = marker.muemu;

			float th = (float)markerStyle.mtwzr;
			int halfMarkerHeight, halfOverHeightDivided;
			float distance;
			RectangleRD rectBoundsMarkerText;

			// Example: width mtwzc 10 at xCoord 55 with left margin 60 gives 55+5 = 60 >= 60, so
			// the marker is still drawn.
			if (!clip || (xCoord + markerStyle.mtwzc / 2.0 >= m_viewXY.m_iMarginLeft && xCoord - markerStyle.mtwzc / 2.0 <= mturc - m_viewXY.m_iMarginRight))
			{
				var xRounded = MathRoutines.RoundToInt(xCoord);

				// A bitmap marker is stretched to mtwzc by mtwzd around the anchor point 0.5,0.5;
				// the temporary fill is disposed after use.
				if (markerStyle.mtwzl == Shape.Bitmap && markerStyle.mtwzm != null)
				{
					var bitmapFill = new BitmapFill(null);
					bitmapFill.mtubm = markerStyle.mtwzm;
					bitmapFill.m_enumLayout = BitmapFillLayout.Stretch;
					bitmapFill.mtubi = ColorRD.White;
					mtuzw.FillPartialBitmap(new PointFloat(0.5f, 0.5f), new PointFloat(xCoord, yCoord), new SizeFloat((float)markerStyle.mtwzc, (float)markerStyle.mtwzd), bitmapFill, (float)markerStyle.mtsnz, 0f);

					bitmapFill.Dispose();
				}
				else if (marker.mtwlw != PointMarkerType.None)
				{
					// The five style colours are saved and mixed at 50 with the colour from mttis,
					// or with mtuqh for Blink, before drawing. They are restored afterwards, so
					// the shared style keeps its own colours.
					ColorRD oldStartTop = markerStyle.mtubx;
					ColorRD oldStartStop = markerStyle.mtuby;
					ColorRD oldFinalTop = markerStyle.mtwnz;
					ColorRD oldFinalStop = markerStyle.mtwny;
					ColorRD oldFinalLine = markerStyle.mtwoa;

					ColorRD cursorColor = PointShapeRenderer.mttis(DefaultColors.mtujj);
					if (marker.m_mouseHighlight == Highlight.Blink)
					{
						mtuqz++;
						cursorColor = mtuqh;
					}

					markerStyle.mtubx = markerStyle.mtubx.mtssg(cursorColor, 50);
					markerStyle.mtuby = markerStyle.mtuby.mtssg(cursorColor, 50);
					markerStyle.mtwnz = markerStyle.mtwnz.mtssg(cursorColor, 50);
					markerStyle.mtwny = markerStyle.mtwny.mtssg(cursorColor, 50);
					markerStyle.mtwoa = markerStyle.mtwoa.mtssg(cursorColor, 50);

					mtuzw.DrawPoint(markerStyle, xRounded, MathRoutines.RoundToInt(yCoord));

					if (marker is SeriesEventMarker)
					{
						// Series event markers also go to mtvul with their Y axis and the rounded
						// X.
						mtvul(marker as SeriesEventMarker, markerStyle, marker.mtwmw, xRounded);
					}

					markerStyle.mtubx = oldStartTop;
					markerStyle.mtuby = oldStartStop;
					markerStyle.mtwnz = oldFinalTop;
					markerStyle.mtwny = oldFinalStop;
					markerStyle.mtwoa = oldFinalLine;
				}
				else
				{
					mtuzw.DrawPoint(markerStyle, xRounded, MathRoutines.RoundToInt(yCoord));
					if (marker is SeriesEventMarker)
					{
						mtvul(marker as SeriesEventMarker, markerStyle, marker.mtwmw, xRounded);
					}
				}
			}

			// The bounds are the marker size plus mtwzj on each side. Flag shapes shift them right
			// by half the width plus half of th and up by half the height. Example: mtwzc 10 with
			// th 2 gives (int)(5+1) = 6.
			halfMarkerHeight = -(int)(markerStyle.mtwzd / 2.0);
			halfOverHeightDivided = (int)(markerStyle.mtwzc / 2.0 + th / 2.0);
			distance = (float)markerStyle.mtwzj;
			if (markerStyle.mtwzl == Shape.Flag || markerStyle.mtwzl == Shape.FlagLightning)
			{
				rectBoundsMarkerText = new RectangleRD((float)(xCoord + halfOverHeightDivided - markerStyle.mtwzc / 2.0 - distance),
					(float)(yCoord + halfMarkerHeight - markerStyle.mtwzd / 2.0 - distance),
					(float)(markerStyle.mtwzc + 2.0 * distance),
					(float)(markerStyle.mtwzd + 2.0 * distance));
			}
			else
			{
				rectBoundsMarkerText = new RectangleRD((float)(xCoord - markerStyle.mtwzc / 2.0 - distance),
					(float)(yCoord - markerStyle.mtwzd / 2.0 - distance),
					(float)(markerStyle.mtwzc + 2.0 * distance),
					(float)(markerStyle.mtwzd + 2.0 * distance));
			}

			// The bounds go to muccz for boundsIndex 1 and to muccy otherwise; every call in this
			// class passes 0.
			if (boundsIndex == 1)
				marker.muccz = rectBoundsMarkerText;
			else
				marker.muccy = rectBoundsMarkerText;

			if (marker.m_label != null && marker.m_label.m_bVisible)
			{
				var f1 = Alignment.Center;
				var f2 = Alignment.Near;
				float x = xCoord;
				float y = yCoord;
				float i = marker.m_label.m_iDistance;

				// Bottom, Top, Left and Right move the anchor by half the marker size plus
				// m_iDistance, truncated to int, and pick the far or near text alignment. Center
				// keeps the marker coordinate.
				if (marker.m_label.m_enumVertAlign == AlignmentVertical.Bottom)
				{
					f1 = Alignment.Far;
					y = (int)(yCoord + markerStyle.mtwzd / 2.0 + i);
				}
				else if (marker.m_label.m_enumVertAlign == AlignmentVertical.Center)
				{
					f1 = Alignment.Center;
				}
				else if (marker.m_label.m_enumVertAlign == AlignmentVertical.Top)
				{
					f1 = Alignment.Near;
					y = (int)(yCoord - markerStyle.mtwzd / 2.0 - i);
				}

				if (marker.m_label.m_enumHorizAlign == AlignmentHorizontal.Left)
				{
					f2 = Alignment.Near;
					x = (int)(xCoord - markerStyle.mtwzc / 2.0 - i);
				}
				else if (marker.m_label.m_enumHorizAlign == AlignmentHorizontal.Center)
				{
					f2 = Alignment.Center;
				}
				else if (marker.m_label.m_enumHorizAlign == AlignmentHorizontal.Right)
				{
					f2 = Alignment.Far;
					x = (int)(xCoord + markerStyle.mtwzc / 2.0 + i);
				}

				// Flag labels get the same shift as the flag bounds above.
				if (markerStyle.mtwzl == Shape.Flag || markerStyle.mtwzl == Shape.FlagLightning)
				{
					halfMarkerHeight = -(int)(markerStyle.mtwzd / 2.0);
					halfOverHeightDivided = (int)(markerStyle.mtwzc / 2.0 + th / 2.0);
					y += halfMarkerHeight;
					x += halfOverHeightDivided;
				}

				// mtsnr is passed by ref and is overwritten a few lines further down with the size
				// of the reduced text style.
				var textMark = new AxisTickMarkText(marker, null, marker.m_label.m_strTitleText, new PointFloat(x, y),
					marker.m_label.mtsaa, marker.m_label.mtsnw, (MarkAlignment)f2, (MarkAlignment)f1, marker.m_label.m_dAngle,
					ref marker.m_label.mtsnr);

				//Calc bounds
				textMark.mtsoa = mtuvd(marker.m_label.m_strTitleText, marker.m_label.mtsaa);

				if (marker.m_label.m_shadow != null)
				{
					// Shadow marks go into the list ahead of the label text itself.
					textMarks.AddRange(marker.m_label.m_shadow.mtxcn(textMark));
				}

				textMarks.Add(textMark);

				// The background rectangle uses text measured at 0.9 of mtpwr and is centred on
				// the point given by mtvij. mtvvq draws it with the label fill, angle and border.
				var textStyle = new TextStyle(marker.m_label.mtsaa, marker.m_label.mtsaa.mtpwr * 0.9f);
				marker.m_label.mtsnr = mtuvd(marker.m_label.m_strTitleText, textStyle);

				PointFloat labelCenter = mtvij(textMark, mtuvd);

				var labelRect = new RectangleRD(labelCenter.X - marker.m_label.mtsnr.Width / 2,
					labelCenter.Y - marker.m_label.mtsnr.Height / 2, marker.m_label.mtsnr.Width,
					marker.m_label.mtsnr.Height);
				mtvvq(labelRect, new PointFloat(0.5f, 0.5f), marker.m_label.m_fill, false, RectangleRD.Empty,
							marker.m_label.m_dAngle, marker.m_label.m_border.m_style, (float)marker.m_label.m_border.m_dWidth, marker.m_label.m_border.mtubx, marker.m_label.m_border.mtuby);
			}
		}
	}
}

/*
 * Draws line-series cursors and chart event markers through the GDI renderer m_rdGDI for one X
 * axis at a time, and stores hit rectangles on the cursors and markers it draws. DrawCursorsGDI
 * turns each cursor's X value into a pixel column. It can track visible series to collect track
 * points and hair-cross lines, and then draws the vertical line and point shapes.
 * DrawChartEventMarkersGDI places each event marker and passes it to DrawEventMarkerGDI, which
 * draws the symbol and queues its label into one of three batches chosen by clip mode. Both
 * drawing methods change the renderer clip rectangle many times and put the earlier clip back
 * after their clipped steps.
 */
using System;
using System.Collections.Generic;

using System.Drawing;


using System.Windows;
using System.Windows.Controls;

using System.Windows.Media;

using System.Security.Permissions;
using System.Windows.Threading;

namespace ElvaRo.WPF.Charting
{
	public sealed partial class LightningChart : System.Windows.Controls.ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, System.IDisposable
	{
		/// <summary>
		/// Draws each cursor whose m_bBehind equals behind and whose X axis is xAxis. coordArgA and
		/// coordArgB go unchanged to ValueToCoordPx and to the tracking helpers, and segment is
		/// used only to ask whether scale breaks lie in range. The loop runs from the last cursor
		/// to the first, so the cursor at index 0 is painted last. Hit rectangles of a matching
		/// cursor are also reset when it is hidden or on another axis; its track point list then
		/// stays empty.
		/// </summary>
		private void DrawCursorsGDI(ElvaRo.WPF.Charting.Axes.AxisX xAxis, double coordArgA, double coordArgB, bool behind, int segment)
		{
			// A null cursor list counts as zero cursors, so the method returns before it touches
			// the renderer.
			int cursorCount = ((this.m_viewXY.m_listCursors == null) ? 0 : this.m_viewXY.m_listCursors.Count);
			if (cursorCount < 1)
			{
				return;
			}
			for (int cursorIndex = cursorCount - 1; cursorIndex >= 0; cursorIndex--)
			{
				ElvaRo.WPF.Charting.Views.ViewXY.LineSeriesCursor lineSeriesCursor = this.m_viewXY.m_listCursors[cursorIndex];
				if (lineSeriesCursor.m_bBehind == behind)
				{
					lineSeriesCursor?.SetNewParent(this.m_viewXY);
					// A cursor that has no axis object yet is bound from its stored index. An
					// index that is negative, or not below the X axis count, leaves m_axisX unset.
					if (lineSeriesCursor.m_axisX == null && lineSeriesCursor.m_iAssignXAxisIndex >= 0 && lineSeriesCursor.m_iAssignXAxisIndex < ((this.m_viewXY.m_listXAxes != null) ? this.m_viewXY.m_listXAxes.Count : 0))
					{
						lineSeriesCursor.m_axisX = this.m_viewXY.m_listXAxes[lineSeriesCursor.m_iAssignXAxisIndex];
					}
					// Filled during tracking and read twice further down: once to draw point
					// shapes and once to rebuild the hit rectangles at the end.
					List<ElvaRo.RenderingDefinitions.PointInt> trackPoints = new List<ElvaRo.RenderingDefinitions.PointInt>();
					if (lineSeriesCursor.Visible && lineSeriesCursor.m_axisX == xAxis)
					{
						float cursorCoord = 0f;
						float xCoord;
						// Both branches give the same value here, because the enclosing test
						// already requires m_axisX to be xAxis.
						if (lineSeriesCursor.m_bDraggedByUser)
						{
							xCoord = lineSeriesCursor.m_axisX.ValueToCoordPx(lineSeriesCursor.m_dXValue, coordArgA, coordArgB);
						}
						else
						{
							xCoord = xAxis.ValueToCoordPx(lineSeriesCursor.m_dXValue, coordArgA, coordArgB);
						}
						// cursorCoord keeps the raw coordinate. The scale-break adjustment below
						// changes only xCoord, and the built-in series solvers are given
						// cursorCoord.
						cursorCoord = xCoord;
						// A NaN coordinate with scale breaks in range is treated as a value inside
						// a break, and the cursor moves to the nearer edge of that break. Example:
						// a break from 10 to 20 and a value of 12 give |10-12| = 2 < |20-12| = 8,
						// so the edge at 10 is used. On a tie the end edge is chosen.
						if (ChartTools.IsNaN(xCoord) && lineSeriesCursor.m_axisX.HasScaleBreaksInRange(segment))
						{
							ElvaRo.WPF.Charting.Axes.ScaleBreak scaleBreak = lineSeriesCursor.m_axisX.FindScaleBreakAt(lineSeriesCursor.m_dXValue);
							if (scaleBreak != null)
							{
								if (System.Math.Abs(scaleBreak.m_dBegin - lineSeriesCursor.m_dXValue) < System.Math.Abs(scaleBreak.m_dEnd - lineSeriesCursor.m_dXValue))
								{
									xCoord = lineSeriesCursor.m_axisX.ValueToCoordPx(scaleBreak.m_dBegin, false, null);
								}
								else
								{
									xCoord = lineSeriesCursor.m_axisX.ValueToCoordPx(scaleBreak.m_dEnd, false, null);
								}
							}
						}
						// If the coordinate is still NaN, because no break was found or none were
						// in range, nothing is drawn for this cursor and only its hit rectangles
						// are reset.
						if (!ChartTools.IsNaN(xCoord))
						{
							// Series tracking runs for the two tracking styles and also whenever
							// snapping is on, so a snapping cursor of any other style still goes
							// through the tracking helpers.
							if (lineSeriesCursor.m_enumStyle == CursorStyle.HairCrossTracking || lineSeriesCursor.m_enumStyle == CursorStyle.PointTracking || lineSeriesCursor.m_bSnapToPoints)
							{
								IList<ElvaRo.WPF.Charting.SeriesXY.PointLineSeriesBase> allLineSeries = this.m_viewXY.GetAllLineSeries();
								// Tracking output is clipped to rbluo. The clip that was active
								// before is saved and restored once every series has been
								// processed.
								ElvaRo.RenderingDefinitions.RectangleRD previousClip = this.m_rdGDI.GetClipRect();
								this.m_rdGDI.SetClipRect(this.m_viewXY.rbluo);
								bool pointFound = false;
								// pointFound, nearestDistance and nearestValue are passed by
								// reference to every DrawCursorTrackingForSeries and
								// TrackSeriesCursor call for this cursor, so those helpers can
								// carry state from one series to the next.
								double nearestDistance = 0d;
								double dXValue = lineSeriesCursor.m_dXValue;
								double nearestValue = 0d;
								// Set only by the line-series and high-low passes when a series
								// gives a coordinate inside the graph. The block-series pass does
								// not set it here.
								bool anyTracked = false;
								foreach (ElvaRo.WPF.Charting.SeriesXY.PointLineSeriesBase pointLineSeriesBase in allLineSeries)
								{
									// A series takes part only if it is visible, has tracking
									// enabled, is on the same X axis and passes the cursor's
									// TrackLineSeries filter; a null filter accepts every series.
									// The filter receives the series cast with as, so it gets null
									// for a series that does not implement ITrackable.
									if (pointLineSeriesBase.m_bVisible && pointLineSeriesBase.m_bEnableCursorTracking && pointLineSeriesBase.m_axisX == xAxis && ((lineSeriesCursor.TrackLineSeries != null) ? lineSeriesCursor.TrackLineSeries(pointLineSeriesBase as ElvaRo.WPF.Charting.SeriesXY.ITrackable) : true))
									{
										float seriesCoord = xCoord;
										LineSeriesCoordinateSolveResult lineSeriesCoordinateSolveResult = new LineSeriesCoordinateSolveResult
										{
											SolveStatus = LineSeriesSolveStatus.NoPointsFound
										};
										// A SolveYValue callback overrides the built-in solving.
										// If it returns a value, that result is used, and when its
										// status is OK its NearestX replaces the drawing
										// coordinate. A null return falls back to the built-in
										// solvers.
										LineSeriesCoordinateSolveResult? customSolveResult = ((lineSeriesCursor.SolveYValue != null) ? lineSeriesCursor.SolveYValue(pointLineSeriesBase as ElvaRo.WPF.Charting.SeriesXY.ITrackable) : null);
										if (customSolveResult != null)
										{
											lineSeriesCoordinateSolveResult = customSolveResult.GetValueOrDefault();
											if (lineSeriesCoordinateSolveResult.SolveStatus == LineSeriesSolveStatus.OK)
											{
												seriesCoord = lineSeriesCoordinateSolveResult.NearestX;
											}
										}
										else if (!(pointLineSeriesBase is ElvaRo.WPF.Charting.SeriesXY.FreeformPointLineSeries))
										{
											// Without a callback, only high-low and progressive
											// single-line series are solved here, at the raw
											// cursorCoord. Freeform and other series keep the
											// NoPointsFound result and the unchanged coordinate.
											if (pointLineSeriesBase is ElvaRo.WPF.Charting.SeriesXY.HighLowSeriesBase)
											{
												lineSeriesCoordinateSolveResult = ((ElvaRo.WPF.Charting.SeriesXY.ISingleLineSeriesSolveResultReturningSeries)((pointLineSeriesBase as ElvaRo.WPF.Charting.SeriesXY.HighLowSeriesBase) as object)).SolveYCoordAtXCoord(cursorCoord, false);
											}
											else if (pointLineSeriesBase is ElvaRo.WPF.Charting.SeriesXY.ProgressiveSingleLineSeriesBase)
											{
												lineSeriesCoordinateSolveResult = ((ElvaRo.WPF.Charting.SeriesXY.ISingleLineSeriesSolveResultReturningSeries)((pointLineSeriesBase as ElvaRo.WPF.Charting.SeriesXY.ProgressiveSingleLineSeriesBase) as object)).SolveYCoordAtXCoord(cursorCoord, false);
											}
										}
										// seriesCoord equals xCoord unless a custom solve moved
										// it. A series whose custom NearestX lies outside the
										// graph is therefore skipped entirely and does not set
										// anyTracked.
										if (!this.IsOutsideGraphX(seriesCoord))
										{
											anyTracked = true;
											DigitalLineSeriesCoordinateSolveResult digitalLineSeriesCoordinateSolveResult = new DigitalLineSeriesCoordinateSolveResult
											{
												SolveStatus = LineSeriesSolveStatus.NoPointsFound
											};
											// The series' own line colour is passed in.
											// seriesCoord and both solve results go by reference
											// so the helper can update them, and the digital
											// result starts as NoPointsFound.
											this.DrawCursorTrackingForSeries(xAxis, coordArgA, coordArgB, lineSeriesCursor, trackPoints, ref pointFound, ref nearestDistance, dXValue, ref nearestValue, pointLineSeriesBase, pointLineSeriesBase.m_lineStyle.m_color, ref seriesCoord, ref lineSeriesCoordinateSolveResult, ref digitalLineSeriesCoordinateSolveResult, true);
										}
									}
								}
								// Sample-data block, lite line and digital line series are walked
								// as one sequence. Each goes through TrackSeriesCursor with the
								// break-adjusted xCoord and the same shared nearest-point state.
								MultiList blockSeriesList = new MultiList(this.m_viewXY.m_listSampleDataBlockSeries);
								blockSeriesList.Add(this.m_viewXY.m_listLiteLineSeries);
								blockSeriesList.Add(this.m_viewXY.m_listDigitalLineSeries);
								foreach (ElvaRo.WPF.Charting.SeriesXY.BlockSeriesBase blockSeriesBase in blockSeriesList)
								{
									this.TrackSeriesCursor(xAxis, coordArgA, coordArgB, lineSeriesCursor, trackPoints, xCoord, ref pointFound, ref nearestDistance, dXValue, ref nearestValue, blockSeriesBase, false);
								}
								// High-low series get their own pass, which draws hair-cross lines
								// or queues track points directly. It uses the same visibility,
								// tracking and axis checks as above but no TrackLineSeries filter.
								foreach (ElvaRo.WPF.Charting.SeriesXY.HighLowSeriesBase highLowSeriesBase in this.m_viewXY.GetAllHighLowSeries())
								{
									if (highLowSeriesBase.m_bVisible && highLowSeriesBase.m_bEnableCursorTracking && highLowSeriesBase.m_axisX == xAxis)
									{
										float seriesX = xCoord;
										ElvaRo.WPF.Charting.SeriesXY.ISingleLineSeriesSolveResultReturningSeries singleLineSeriesSolveResultReturningSeries = highLowSeriesBase;
										LineSeriesCoordinateSolveResult lineSeriesCoordinateSolveResult = new LineSeriesCoordinateSolveResult
										{
											SolveStatus = LineSeriesSolveStatus.NoPointsFound
										};
										LineSeriesCoordinateSolveResult? customSolveResult = ((lineSeriesCursor.SolveYValue != null) ? lineSeriesCursor.SolveYValue(highLowSeriesBase) : null);
										if (customSolveResult != null)
										{
											lineSeriesCoordinateSolveResult = customSolveResult.GetValueOrDefault();
											if (lineSeriesCoordinateSolveResult.SolveStatus == LineSeriesSolveStatus.OK)
											{
												seriesX = lineSeriesCoordinateSolveResult.NearestX;
											}
										}
										else
										{
											// Built-in solving here also uses the raw cursorCoord,
											// as the line-series pass does.
											lineSeriesCoordinateSolveResult = singleLineSeriesSolveResultReturningSeries.SolveYCoordAtXCoord(cursorCoord, false);
										}
										// Only an OK solve leads to any drawing. With snapping,
										// the column jumps to the solved NearestX. Without
										// snapping, a result with one point sets singlePoint, and
										// the line ends then come from bottomCoord and topCoord as
										// filled by rbnle instead of CoordTop and CoordBottom.
										if (lineSeriesCoordinateSolveResult.SolveStatus == LineSeriesSolveStatus.OK)
										{
											bool singlePoint = false;
											if (lineSeriesCursor.m_bSnapToPoints)
											{
												seriesX = lineSeriesCoordinateSolveResult.NearestX;
											}
											else if (lineSeriesCoordinateSolveResult.PointCount == 1)
											{
												singlePoint = true;
											}
											if (!this.IsOutsideGraphX(seriesX))
											{
												anyTracked = true;
												_ = highLowSeriesBase.m_axisY;
												float bottomCoord = 0f;
												float topCoord = 0f;
												// seriesX is passed by reference, so rbnle may move
												// the column before it is used for track points.
												highLowSeriesBase.rbnle(ref seriesX, lineSeriesCoordinateSolveResult, singlePoint, ref bottomCoord, ref topCoord, coordArgA, coordArgB);
												if (lineSeriesCursor.m_enumStyle == CursorStyle.HairCrossTracking)
												{
													// A thin hair cross is one pixel high; otherwise the
													// cursor's line width is used.
													float lineWidth = 1f;
													float lineY = 0f;
													if (lineSeriesCursor.m_bThinHairCross)
													{
														lineWidth = 1f;
													}
													else
													{
														lineWidth = (float)lineSeriesCursor.m_lineStyle.m_dWidth;
													}
													ElvaRo.RenderingDefinitions.ColorRD color;
													// Colour mixing blends the cursor colour toward the
													// series colour with a CalculateGradient argument of
													// 40; without mixing the plain cursor colour is
													// used.
													if (lineSeriesCursor.m_bHairCrossColorMixing)
													{
														color = lineSeriesCursor.m_lineStyle.m_color.CalculateGradient(highLowSeriesBase.m_lineStyle.m_color, 40d);
													}
													else
													{
														color = lineSeriesCursor.m_lineStyle.m_color;
													}
													// Area series get one horizontal line, at the top of
													// the solved range or at bottomCoord for a single
													// point. Other high-low series get two lines, one at
													// the top and one at the bottom. Each line starts at
													// the left margin and is rbixd minus both margins
													// long.
													if (highLowSeriesBase is ElvaRo.WPF.Charting.SeriesXY.AreaSeries)
													{
														if (lineSeriesCursor.m_bThinHairCross)
														{
															lineY = lineSeriesCoordinateSolveResult.CoordTop - 0.5f;
														}
														else
														{
															// A thick line is moved up by half its width so that
															// it sits centred on the coordinate. For example,
															// width 3 and CoordTop 100 give y = 100 - 0.5 - 1.5
															// = 98.
															lineY = lineSeriesCoordinateSolveResult.CoordTop - 0.5f - lineWidth / 2f;
														}
														if (singlePoint)
														{
															lineY = bottomCoord - 0.5f;
														}
														ElvaRo.RenderingDefinitions.RectangleRD horizontalLine = new ElvaRo.RenderingDefinitions.RectangleRD((float)this.m_viewXY.m_iMarginLeft, lineY, (float)(this.rbixd - this.m_viewXY.m_iMarginLeft - this.m_viewXY.m_iMarginRight), lineWidth);
														this.m_rdGDI.DrawRect(horizontalLine, color);
													}
													else
													{
														if (singlePoint)
														{
															if (lineSeriesCursor.m_bThinHairCross)
															{
																lineY = topCoord;
															}
															else
															{
																lineY = topCoord - lineWidth / 2f;
															}
														}
														else if (lineSeriesCursor.m_bThinHairCross)
														{
															lineY = lineSeriesCoordinateSolveResult.CoordTop;
														}
														else
														{
															lineY = lineSeriesCoordinateSolveResult.CoordTop - lineWidth / 2f;
														}
														ElvaRo.RenderingDefinitions.RectangleRD horizontalLine2 = new ElvaRo.RenderingDefinitions.RectangleRD((float)this.m_viewXY.m_iMarginLeft, lineY, (float)(this.rbixd - this.m_viewXY.m_iMarginLeft - this.m_viewXY.m_iMarginRight), lineWidth);
														this.m_rdGDI.DrawRect(horizontalLine2, color);
														if (singlePoint)
														{
															if (lineSeriesCursor.m_bThinHairCross)
															{
																lineY = bottomCoord;
															}
															else
															{
																lineY = bottomCoord - lineWidth / 2f;
															}
														}
														else if (lineSeriesCursor.m_bThinHairCross)
														{
															lineY = lineSeriesCoordinateSolveResult.CoordBottom;
														}
														else
														{
															lineY = lineSeriesCoordinateSolveResult.CoordBottom - lineWidth / 2f;
														}
														// The same rectangle is reused for the bottom line
														// with only Y changed, so X, width and height match
														// the top line.
														horizontalLine2.Y = lineY;
														this.m_rdGDI.DrawRect(horizontalLine2, color);
													}
												}
												else if (lineSeriesCursor.m_enumStyle == CursorStyle.PointTracking)
												{
													// A HighLowSeries adds a point at both ends, bottom
													// first; other high-low series add only the top
													// point. Coordinates are cast to int, so 12.7
													// becomes 12.
													float pointY = lineSeriesCoordinateSolveResult.CoordBottom;
													if (highLowSeriesBase is ElvaRo.WPF.Charting.SeriesXY.HighLowSeries)
													{
														if (singlePoint)
														{
															pointY = bottomCoord;
														}
														trackPoints.Add(new ElvaRo.RenderingDefinitions.PointInt((int)seriesX, (int)pointY));
													}
													if (singlePoint)
													{
														pointY = topCoord;
													}
													else
													{
														pointY = lineSeriesCoordinateSolveResult.CoordTop;
													}
													trackPoints.Add(new ElvaRo.RenderingDefinitions.PointInt((int)seriesX, (int)pointY));
												}
											}
										}
									}
								}
								// The clip is put back; when nothing was tracked and the
								// coordinate fails the check, the cursor is then skipped.
								this.m_rdGDI.SetClipRect(previousClip);
								if (!anyTracked && this.IsOutsideGraphX(xCoord))
								{
									continue;
								}
							}
							// By default the vertical line starts at 0 and is rbixc tall. Without
							// m_bFullHeight it starts at the top margin and takes the height of
							// rbluo.
							int cursorTop = 0;
							int cursorHeight = this.rbixc;
							if (!lineSeriesCursor.m_bFullHeight)
							{
								cursorTop = this.m_viewXY.m_iMarginTop;
								cursorHeight = (int)this.m_viewXY.rbluo.Height;
							}
							// The left edge is placed so a line of width w is centred on xCoord.
							// xCoord 100.3 and width 3 give RoundToInt(100.3 - 1.5 + 0.5) =
							// RoundToInt(99.3) = 99. The rectangle is stored in
							// m_rectVerticalLine, and the drawing below reads it.
							float cursorLeft = MathRoutines.RoundToInt((double)xCoord - lineSeriesCursor.m_lineStyle.m_dWidth / 2.0 + 0.5);
							lineSeriesCursor.m_rectVerticalLine = new ElvaRo.RenderingDefinitions.RectangleRD(cursorLeft, cursorTop, (float)lineSeriesCursor.m_lineStyle.m_dWidth, cursorHeight);
							// A highlighted cursor draws with a temporary copy of its line style.
							// The colour is blended 50 toward white for Simple or toward rbiwi for
							// Blink, and any other highlight value keeps the original colour. The
							// cursor's own style is left unchanged, and the copy is disposed after
							// drawing.
							if (lineSeriesCursor.IsHighlighted())
							{
								ElvaRo.RenderingDefinitions.ColorRD.FromArgb(255, lineSeriesCursor.m_lineStyle.m_color.R, lineSeriesCursor.m_lineStyle.m_color.G, lineSeriesCursor.m_lineStyle.m_color.B);
								ElvaRo.RenderingDefinitions.ColorRD lineColor = lineSeriesCursor.m_lineStyle.m_color;
								if (lineSeriesCursor.m_mouseHighlight == Highlight.Simple)
								{
									lineColor = lineSeriesCursor.m_lineStyle.m_color.CalculateGradient(ElvaRo.RenderingDefinitions.ColorRD.FromArgb(lineSeriesCursor.m_lineStyle.m_color.A, ElvaRo.RenderingDefinitions.ColorRD.White), 50.0);
								}
								else if (lineSeriesCursor.m_mouseHighlight == Highlight.Blink)
								{
									// rbixa is incremented each time a blink highlight is drawn,
									// here and in DrawEventMarkerGDI.
									this.rbixa++;
									lineColor = lineSeriesCursor.m_lineStyle.m_color.CalculateGradient(this.rbiwi, 50.0);
								}
								LineStyle lineStyle = new LineStyle(null);
								lineStyle.m_color = lineColor;
								lineStyle.m_enumAntiAliasing= lineSeriesCursor.m_lineStyle.m_enumAntiAliasing;
								lineStyle.m_dashStyle = lineSeriesCursor.m_lineStyle.m_dashStyle;
								lineStyle.m_enumPattern = lineSeriesCursor.m_lineStyle.m_enumPattern;
								lineStyle.m_dWidth = lineSeriesCursor.m_lineStyle.m_dWidth;
								lineStyle.m_iPatternScale = lineSeriesCursor.m_lineStyle.m_iPatternScale;
								// The line runs down the centre of m_rectVerticalLine from its Top
								// to its Bottom. For example, Left 99 and width 3 give x = 100.5.
								float lineX = (float)(lineSeriesCursor.m_rectVerticalLine.Left + lineSeriesCursor.m_lineStyle.m_dWidth / 2.0);
								global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi lineGeometry = this.m_rdGDI.MakeLineDrawData(new ElvaRo.RenderingDefinitions.PointFloat[]
								{
									new ElvaRo.RenderingDefinitions.PointFloat(lineX, lineSeriesCursor.m_rectVerticalLine.Top),
									new ElvaRo.RenderingDefinitions.PointFloat(lineX, lineSeriesCursor.m_rectVerticalLine.Bottom)
								}, true, lineStyle, false);
								this.m_rdGDI.DrawWithDrawData(lineGeometry, true);
								lineStyle.Dispose();
								// Point shapes of a highlighted cursor are lightened by writing
								// blended colours, and gray for rbkqz, into m_pointStyle. Every
								// track point is then drawn under the rbluo clip, and afterwards
								// the saved colours and clip are written back.
								if (lineSeriesCursor.m_enumStyle == CursorStyle.PointTracking)
								{
									ElvaRo.RenderingDefinitions.RectangleRD savedClip = this.m_rdGDI.GetClipRect();
									this.m_rdGDI.SetClipRect(this.m_viewXY.rbluo);
									ElvaRo.RenderingDefinitions.ColorRD savedColor1 = lineSeriesCursor.m_pointStyle.m_color1RD;
									ElvaRo.RenderingDefinitions.ColorRD savedColor2 = lineSeriesCursor.m_pointStyle.m_color2RD;
									ElvaRo.RenderingDefinitions.ColorRD savedColor3 = lineSeriesCursor.m_pointStyle.m_color3RD;
									ElvaRo.RenderingDefinitions.ColorRD savedColor4 = lineSeriesCursor.m_pointStyle.m_colorBorderRD;
									ElvaRo.RenderingDefinitions.ColorRD savedColor5 = lineSeriesCursor.m_pointStyle.rbkqz;
									lineSeriesCursor.m_pointStyle.m_color1RD = lineSeriesCursor.m_pointStyle.m_color1RD.CalculateGradient(ElvaRo.RenderingDefinitions.ColorRD.FromArgb(lineSeriesCursor.m_pointStyle.m_color1RD.A, ElvaRo.RenderingDefinitions.ColorRD.White), 50.0);
									lineSeriesCursor.m_pointStyle.m_color2RD = lineSeriesCursor.m_pointStyle.m_color2RD.CalculateGradient(ElvaRo.RenderingDefinitions.ColorRD.FromArgb(lineSeriesCursor.m_pointStyle.m_color2RD.A, ElvaRo.RenderingDefinitions.ColorRD.White), 50.0);
									lineSeriesCursor.m_pointStyle.m_color3RD = lineSeriesCursor.m_pointStyle.m_color3RD.CalculateGradient(ElvaRo.RenderingDefinitions.ColorRD.FromArgb(lineSeriesCursor.m_pointStyle.m_color3RD.A, ElvaRo.RenderingDefinitions.ColorRD.White), 50.0);
									lineSeriesCursor.m_pointStyle.m_colorBorderRD = lineSeriesCursor.m_pointStyle.m_colorBorderRD.CalculateGradient(ElvaRo.RenderingDefinitions.ColorRD.FromArgb(lineSeriesCursor.m_pointStyle.m_colorBorderRD.A, ElvaRo.RenderingDefinitions.ColorRD.White), 50.0);
									lineSeriesCursor.m_pointStyle.rbkqz = ElvaRo.RenderingDefinitions.ColorRD.Gray;
									foreach (ElvaRo.RenderingDefinitions.PointInt point in trackPoints)
									{
										this.m_rdGDI.DrawPointShape(ElvaRo.Common.InternalExtensions.InternalExtensions.ToMarkerSymbolData(lineSeriesCursor.m_pointStyle), point.X, point.Y);
									}
									lineSeriesCursor.m_pointStyle.m_color1RD = savedColor1;
									lineSeriesCursor.m_pointStyle.m_color2RD = savedColor2;
									lineSeriesCursor.m_pointStyle.m_color3RD = savedColor3;
									lineSeriesCursor.m_pointStyle.m_colorBorderRD = savedColor4;
									lineSeriesCursor.m_pointStyle.rbkqz = savedColor5;
									this.m_rdGDI.SetClipRect(savedClip);
								}
							}
							else
							{
								// A cursor that is not highlighted draws with its own line style
								// and point style directly, using the same centred geometry.
								float lineX2 = (float)(lineSeriesCursor.m_rectVerticalLine.Left + lineSeriesCursor.m_lineStyle.m_dWidth / 2.0);
								global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi lineGeometry2 = this.m_rdGDI.MakeLineDrawData(new ElvaRo.RenderingDefinitions.PointFloat[]
								{
									new ElvaRo.RenderingDefinitions.PointFloat(lineX2, lineSeriesCursor.m_rectVerticalLine.Top),
									new ElvaRo.RenderingDefinitions.PointFloat(lineX2, lineSeriesCursor.m_rectVerticalLine.Bottom)
								}, true, lineSeriesCursor.m_lineStyle, false);
								this.m_rdGDI.DrawWithDrawData(lineGeometry2, true);
								if (lineSeriesCursor.m_enumStyle == CursorStyle.PointTracking)
								{
									ElvaRo.RenderingDefinitions.RectangleRD savedClip2 = this.m_rdGDI.GetClipRect();
									this.m_rdGDI.SetClipRect(this.m_viewXY.rbluo);
									foreach (ElvaRo.RenderingDefinitions.PointInt point2 in trackPoints)
									{
										this.m_rdGDI.DrawPointShape(ElvaRo.Common.InternalExtensions.InternalExtensions.ToMarkerSymbolData(lineSeriesCursor.m_pointStyle), point2.X, point2.Y);
									}
									this.m_rdGDI.SetClipRect(savedClip2);
								}
							}
						}
					}
					// Hit rectangles are rebuilt from scratch from this pass's track points. Each
					// one covers the marker size plus the border width on every side. Example:
					// width 8, height 8 and border 1 at (50, 40) give a 10 by 10 rectangle
					// starting at (45, 35).
					lineSeriesCursor.m_listTrackPointRectangles.Clear();
					float borderWidth = (float)lineSeriesCursor.m_pointStyle.m_dBorderWidth;
					foreach (ElvaRo.RenderingDefinitions.PointInt point3 in trackPoints)
					{
						ElvaRo.RenderingDefinitions.RectangleRD hitRect;
						// For flag shapes the rectangle is shifted right by half the width plus
						// half the body thickness and up by half the height. These are the same
						// offsets DrawEventMarkerGDI uses for flags.
						if (lineSeriesCursor.m_pointStyle.m_enumShape == Shape.Flag || lineSeriesCursor.m_pointStyle.m_enumShape == Shape.FlagLightning)
						{
							float offsetY = (float)(-(float)(lineSeriesCursor.m_pointStyle.m_dHeight / 2.0));
							float offsetX = (float)(lineSeriesCursor.m_pointStyle.m_dWidth / 2.0 + lineSeriesCursor.m_pointStyle.m_dBodyThickness / 2.0);
							hitRect = new ElvaRo.RenderingDefinitions.RectangleRD((float)(point3.X - lineSeriesCursor.m_pointStyle.m_dWidth / 2.0 - (double)borderWidth + (double)offsetX), (float)(point3.Y - lineSeriesCursor.m_pointStyle.m_dHeight / 2.0 - (double)borderWidth + (double)offsetY), (float)(lineSeriesCursor.m_pointStyle.m_dWidth + 2.0 * (double)borderWidth), (float)(lineSeriesCursor.m_pointStyle.m_dHeight + 2.0 * (double)borderWidth));
						}
						else
						{
							hitRect = new ElvaRo.RenderingDefinitions.RectangleRD((float)(point3.X - lineSeriesCursor.m_pointStyle.m_dWidth / 2.0 - (double)borderWidth), (float)(point3.Y - lineSeriesCursor.m_pointStyle.m_dHeight / 2.0 - (double)borderWidth), (float)(lineSeriesCursor.m_pointStyle.m_dWidth + 2.0 * (double)borderWidth), (float)(lineSeriesCursor.m_pointStyle.m_dHeight + 2.0 * (double)borderWidth));
						}
						lineSeriesCursor.m_listTrackPointRectangles.Add(hitRect);
					}
				}
			}
		}

		/// <summary>
		/// Draws each visible event marker bound to xAxis whose X value passes the segment test.
		/// Markers not bound to an X axis skip both the axis test and the segment test. The queued
		/// labels are then drawn in three batches. DrawEventMarkerGDI is called with pass 0 here.
		/// </summary>
		private void DrawChartEventMarkersGDI(ElvaRo.WPF.Charting.Axes.AxisX xAxis, double coordArgA, double coordArgB, int drawPass)
		{
			if (this.m_viewXY.m_listChartEventMarkers == null || this.m_viewXY.m_listChartEventMarkers.Count < 1)
			{
				return;
			}
			// Labels are grouped by the clip that applies to their marker. Each batch can then be
			// drawn under one clip after all symbols, so every label is painted over every symbol.
			List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> unclippedLabels = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
			List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> rangeClippedLabels = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>(9);
			List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> graphClippedLabels = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
			ElvaRo.RenderingDefinitions.RectangleRD previousClip = this.m_rdGDI.GetClipRect();
			// graphClip is rblup cut down to the clip that was active on entry, so graph-clipped
			// markers stay inside both.
			ElvaRo.RenderingDefinitions.RectangleRD graphClip = ElvaRo.RenderingDefinitions.RectangleRD.Intersect(this.m_viewXY.rblup, previousClip);
			if (this.m_viewXY.m_listChartEventMarkers != null)
			{
				foreach (ElvaRo.WPF.Charting.EventMarkers.ChartEventMarker chartEventMarker in this.m_viewXY.m_listChartEventMarkers)
				{
					// A marker without an axis object that should bind to an X axis is reparented
					// first, which may give it its axis before the test below.
					if (chartEventMarker.m_axisX == null && chartEventMarker.m_bBindToXAxis)
					{
						chartEventMarker.SetNewParent(this.m_viewXY);
					}
					if (chartEventMarker.m_bVisible)
					{
						float markerX;
						if (chartEventMarker.m_bBindToXAxis)
						{
							// A bound marker is skipped when it is on another axis or when
							// IsValueInPrimarySegment rejects its X value; m_bClipInsideXRange is
							// passed to that test.
							if (chartEventMarker.m_axisX != xAxis || !ElvaRo.WPF.Charting.Axes.AxisX.IsValueInPrimarySegment(xAxis, 0, chartEventMarker.m_dXValue, chartEventMarker.m_bClipInsideXRange))
							{
								continue;
							}
							markerX = xAxis.ValueToCoordPx(chartEventMarker.m_dXValue, coordArgA, coordArgB);
						}
						else
						{
							// An unbound marker starts at x = 0 and is placed only by its offset
							// or by dragging.
							markerX = 0f;
						}
						float markerY;
						// The vertical position is measured from rbixc and the margins.
						// GraphCenter and any value not listed use the middle of the graph band.
						// Example: rbixc 400, top margin 30 and bottom margin 50 give (400 - 50 +
						// 30) / 2 = 190.
						switch (chartEventMarker.m_enumVertPosition)
						{
						case ChartEventMarkerVerticalPosition.Top:
							markerY = 0f;
							break;
						case ChartEventMarkerVerticalPosition.GraphTop:
							markerY = (float)this.m_viewXY.m_iMarginTop;
							break;
						case ChartEventMarkerVerticalPosition.GraphCenter:
							markerY = (float)(this.rbixc - this.m_viewXY.m_iMarginBottom + this.m_viewXY.m_iMarginTop) / 2f;
							break;
						case ChartEventMarkerVerticalPosition.GraphBottom:
							markerY = (float)(this.rbixc - this.m_viewXY.m_iMarginBottom);
							break;
						case ChartEventMarkerVerticalPosition.Bottom:
							markerY = (float)this.rbixc;
							break;
						default:
							markerY = (float)(this.rbixc - this.m_viewXY.m_iMarginBottom + this.m_viewXY.m_iMarginTop) / 2f;
							break;
						}
						// While the marker is being dragged it follows the mouse value position.
						// When rbiwq is Print, both coordinates are recomputed through the axes,
						// and the first Y axis is used if none is set. Otherwise, an unbound X or
						// a missing Y axis is built from the drag start, drag offset and start
						// offset in pixels. m_offset is subtracted there because it is added back
						// just below.
						if (chartEventMarker.m_bDraggedByUser)
						{
							if (this.rbiwq == global::ElvaRo.Common.InternalEnums.Destination.Print)
							{
								ElvaRo.WPF.Charting.Axes.AxisY axisY = chartEventMarker.m_axisY;
								if (axisY == null)
								{
									axisY = this.m_viewXY.m_listYAxes[0];
								}
								markerX = xAxis.ValueToCoord(chartEventMarker.m_pointMouseMoveValuePosition.m_X, true);
								markerY = axisY.ValueToCoordNonDPI(chartEventMarker.m_pointMouseMoveValuePosition.m_Y);
							}
							else
							{
								if (chartEventMarker.m_bBindToXAxis)
								{
									markerX = xAxis.ValueToCoord(chartEventMarker.m_pointMouseMoveValuePosition.m_X, true);
								}
								else
								{
									markerX = (float)(chartEventMarker.m_itemDragStartX + chartEventMarker.m_itemDragOffsetX - chartEventMarker.m_offset.m_iX + chartEventMarker.m_iDraggedOffsetStartX);
								}
								ElvaRo.WPF.Charting.Axes.AxisY axisY2 = chartEventMarker.m_axisY;
								if (axisY2 != null)
								{
									markerY = axisY2.ValueToCoordNonDPI(chartEventMarker.m_pointMouseMoveValuePosition.m_Y);
								}
								else
								{
									markerY = (float)(chartEventMarker.m_itemDragStartY + chartEventMarker.m_itemDragOffsetY - chartEventMarker.m_offset.m_iY + chartEventMarker.m_iDraggedOffsetStartY);
								}
							}
						}
						// The marker's pixel offset is applied last, whichever way the position
						// was found.
						markerX += chartEventMarker.m_offset.m_iX;
						markerY += chartEventMarker.m_offset.m_iY;
						// m_bClipInsideGraph clips to graphClip. With neither flag set, the clip
						// is set to RectangleRD.Empty. With only m_bClipInsideXRange set, the clip
						// from entry stays. The same choice picks the label list and, later, the
						// clip for that batch. The last argument is false only when both flags are
						// off.
						if (chartEventMarker.m_bClipInsideGraph)
						{
							this.m_rdGDI.SetClipRect(graphClip);
							this.DrawEventMarkerGDI<PointShapeStyle>(markerX, markerY, chartEventMarker, 0, ref graphClippedLabels, chartEventMarker.m_bClipInsideXRange || chartEventMarker.m_bClipInsideGraph);
							this.m_rdGDI.SetClipRect(previousClip);
						}
						else if (!chartEventMarker.m_bClipInsideXRange)
						{
							this.m_rdGDI.SetClipRect(ElvaRo.RenderingDefinitions.RectangleRD.Empty);
							this.DrawEventMarkerGDI<PointShapeStyle>(markerX, markerY, chartEventMarker, 0, ref unclippedLabels, chartEventMarker.m_bClipInsideXRange || chartEventMarker.m_bClipInsideGraph);
							this.m_rdGDI.SetClipRect(previousClip);
						}
						else
						{
							this.m_rdGDI.SetClipRect(previousClip);
							this.DrawEventMarkerGDI<PointShapeStyle>(markerX, markerY, chartEventMarker, 0, ref rangeClippedLabels, chartEventMarker.m_bClipInsideXRange || chartEventMarker.m_bClipInsideGraph);
						}
					}
				}
			}
			// Each batch is drawn under the clip its markers used, and the clip from entry is
			// active again when the method returns.
			if (0 < unclippedLabels.Count)
			{
				this.m_rdGDI.SetClipRect(ElvaRo.RenderingDefinitions.RectangleRD.Empty);
				this.m_rdGDI.DrawRotatedStringBatch(unclippedLabels);
				this.m_rdGDI.SetClipRect(previousClip);
			}
			if (0 < rangeClippedLabels.Count)
			{
				this.m_rdGDI.SetClipRect(previousClip);
				this.m_rdGDI.DrawRotatedStringBatch(rangeClippedLabels);
			}
			if (0 < graphClippedLabels.Count)
			{
				this.m_rdGDI.SetClipRect(graphClip);
				this.m_rdGDI.DrawRotatedStringBatch(graphClippedLabels);
				this.m_rdGDI.SetClipRect(previousClip);
			}
		}
		
		/// <summary>
		/// Draws one marker symbol at (x, y), appends its label and any shadow copies to labels for
		/// later batch drawing, and records the symbol's hit rectangle for the given pass. A NaN in
		/// either coordinate returns before anything is stored, so the earlier rectangle stays.
		/// </summary>
		private void DrawEventMarkerGDI<TStyle>(float x, float y, ElvaRo.WPF.Charting.EventMarkers.EventMarkerCommonBase<TStyle> marker, int pass, ref List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> labels, bool clipToRange) where TStyle : ChartNode
		{
			if (ChartTools.IsNaN(x) || ChartTools.IsNaN(y))
			{
				return;
			}
			MarkerSymbolData shapeStyle = marker.SymbolData;
			float bodyThickness = (float)shapeStyle.m_dBodyThickness;
			// With clipToRange, the symbol is drawn only if its horizontal extent overlaps the
			// span from the left margin to rbixd minus the right margin. The hit rectangle and the
			// label below are still produced when the symbol is not drawn. Example: width 10 and
			// left margin 40 accept x values down to 35.
			if (!clipToRange || (double)x + (double)shapeStyle.m_dWidth / 2.0 >= (double)this.m_viewXY.m_iMarginLeft && (double)x - (double)shapeStyle.m_dWidth / 2.0 <= (double)(this.rbixd - this.m_viewXY.m_iMarginRight))
			{
				int xPixel = MathRoutines.RoundToInt((double)x);
				// A Bitmap symbol that has an image is drawn as a stretched texture with anchor
				// (0.5, 0.5), rotated by m_dAngle, and gets no highlight or Y axis ticks. A Bitmap
				// shape without an image falls through to the branches below.
				if (shapeStyle.m_enumShape == Shape.Bitmap && shapeStyle.m_bitmapImage != null)
				{
					BitmapFill bitmapFill = new BitmapFill(null);
					bitmapFill.m_bitmapData = shapeStyle.m_bitmapImage;
					bitmapFill.m_enumLayout = BitmapFillLayout.Stretch;
					bitmapFill.m_imageTintColor = ElvaRo.RenderingDefinitions.ColorRD.White;
					this.m_rdGDI.DrawRotatedTexturedRect(new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f), new ElvaRo.RenderingDefinitions.PointFloat(x, y), new ElvaRo.RenderingDefinitions.SizeFloat((float)shapeStyle.m_dWidth, (float)shapeStyle.m_dHeight), bitmapFill, (float)shapeStyle.m_dAngle, 0f);
					bitmapFill.Dispose();
				}
				else if (marker.IsHighlighted())
				{
					// For a highlight, each colour is blended 50 toward the simple-highlight
					// colour, or toward rbiwi when blinking, and written into shapeStyle for the
					// draw. The saved colours are put back afterwards.
					ElvaRo.RenderingDefinitions.ColorRD savedColor1 = shapeStyle.m_color1;
					ElvaRo.RenderingDefinitions.ColorRD savedColor2 = shapeStyle.m_color2;
					ElvaRo.RenderingDefinitions.ColorRD savedColor3 = shapeStyle.m_color3;
					ElvaRo.RenderingDefinitions.ColorRD savedColor4 = shapeStyle.m_colorBorder;
					ElvaRo.RenderingDefinitions.ColorRD savedColor5 = shapeStyle.m_colorBitmapImageTint;
					ElvaRo.RenderingDefinitions.ColorRD white = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.SimpleHighlightGradient);
					if (marker.m_mouseHighlight == Highlight.Blink)
					{
						this.rbixa++;
						white = this.rbiwi;
					}
					shapeStyle.m_color1 = shapeStyle.m_color1.CalculateGradient(white, 50.0);
					shapeStyle.m_color2 = shapeStyle.m_color2.CalculateGradient(white, 50.0);
					shapeStyle.m_color3 = shapeStyle.m_color3.CalculateGradient(white, 50.0);
					shapeStyle.m_colorBorder = shapeStyle.m_colorBorder.CalculateGradient(white, 50.0);
					shapeStyle.m_colorBitmapImageTint = shapeStyle.m_colorBitmapImageTint.CalculateGradient(white, 50.0);
					this.m_rdGDI.DrawPointShape(shapeStyle, xPixel, MathRoutines.RoundToInt((double)y));
					// Series event markers also get DrawYAxisTicksOnMarkerGDI at the rounded x
					// pixel, drawn with the same colours as the symbol.
					if (marker is ElvaRo.WPF.Charting.EventMarkers.SeriesEventMarker)
					{
						this.DrawYAxisTicksOnMarkerGDI(marker as ElvaRo.WPF.Charting.EventMarkers.SeriesEventMarker, shapeStyle, marker.m_axisY, xPixel);
					}
					shapeStyle.m_color1 = savedColor1;
					shapeStyle.m_color2 = savedColor2;
					shapeStyle.m_color3 = savedColor3;
					shapeStyle.m_colorBorder = savedColor4;
					shapeStyle.m_colorBitmapImageTint = savedColor5;
				}
				else
				{
					this.m_rdGDI.DrawPointShape(shapeStyle, xPixel, MathRoutines.RoundToInt((double)y));
					if (marker is ElvaRo.WPF.Charting.EventMarkers.SeriesEventMarker)
					{
						this.DrawYAxisTicksOnMarkerGDI(marker as ElvaRo.WPF.Charting.EventMarkers.SeriesEventMarker, shapeStyle, marker.m_axisY, xPixel);
					}
				}
			}
			// Flag offsets move the rectangle right by half the width plus half the body thickness
			// and up by half the height, truncated to int. Example: width 10, height 12 and
			// thickness 2 give offsets (6, -6).
			int flagOffsetY = -(int)(shapeStyle.m_dHeight / 2.0);
			int flagOffsetX = (int)(shapeStyle.m_dWidth / 2.0 + (double)bodyThickness / 2.0);
			float borderWidth = (float)shapeStyle.m_dBorderWidth;
			ElvaRo.RenderingDefinitions.RectangleRD markerRect;
			if (shapeStyle.m_enumShape == Shape.Flag || shapeStyle.m_enumShape == Shape.FlagLightning)
			{
				markerRect = new ElvaRo.RenderingDefinitions.RectangleRD((float)((double)x + flagOffsetX - shapeStyle.m_dWidth / 2.0 - (double)borderWidth), (float)((double)y + flagOffsetY - shapeStyle.m_dHeight / 2.0 - (double)borderWidth), (float)(shapeStyle.m_dWidth + 2.0 * (double)borderWidth), (float)(shapeStyle.m_dHeight + 2.0 * (double)borderWidth));
			}
			else
			{
				markerRect = new ElvaRo.RenderingDefinitions.RectangleRD((float)((double)x - shapeStyle.m_dWidth / 2.0 - (double)borderWidth), (float)((double)y - shapeStyle.m_dHeight / 2.0 - (double)borderWidth), (float)(shapeStyle.m_dWidth + 2.0 * (double)borderWidth), (float)(shapeStyle.m_dHeight + 2.0 * (double)borderWidth));
			}
			// Pass 1 writes m_rectSymbolPage1; any other pass value writes m_rectSymbolPage0.
			if (pass == 1)
			{
				marker.m_rectSymbolPage1 = markerRect;
			}
			else
			{
				marker.m_rectSymbolPage0 = markerRect;
			}
			// By default the label is centred vertically and near-aligned horizontally at the
			// marker point. Top, Bottom, Left and Right move the anchor past the symbol edge by
			// m_iDistance and truncate it. Example: y 100, height 12, distance 5 and Bottom give
			// labelY = 111 with far alignment.
			if (marker.m_label != null && marker.m_label.m_bVisible)
			{
				Alignment enumVerticalAlignment = Alignment.Center;
				Alignment enumHorizontalAlignment = Alignment.Near;
				float labelX = x;
				float labelY = y;
				float labelDistance = marker.m_label.m_iDistance;
				if (marker.m_label.m_enumVertAlign == AlignmentVertical.Bottom)
				{
					enumVerticalAlignment = Alignment.Far;
					labelY = (float)(int)((double)y + (double)shapeStyle.m_dHeight / 2.0 + (double)labelDistance);
				}
				else if (marker.m_label.m_enumVertAlign == AlignmentVertical.Center)
				{
					enumVerticalAlignment = Alignment.Center;
				}
				else if (marker.m_label.m_enumVertAlign == AlignmentVertical.Top)
				{
					enumVerticalAlignment = Alignment.Near;
					labelY = (float)(int)((double)y - (double)shapeStyle.m_dHeight / 2.0 - (double)labelDistance);
				}
				if (marker.m_label.m_enumHorizAlign == AlignmentHorizontal.Left)
				{
					enumHorizontalAlignment = Alignment.Near;
					labelX = (float)(int)((double)x - (double)shapeStyle.m_dWidth / 2.0 - (double)labelDistance);
				}
				else if (marker.m_label.m_enumHorizAlign == AlignmentHorizontal.Center)
				{
					enumHorizontalAlignment = Alignment.Center;
				}
				else if (marker.m_label.m_enumHorizAlign == AlignmentHorizontal.Right)
				{
					enumHorizontalAlignment = Alignment.Far;
					labelX = (float)(int)((double)x + (double)shapeStyle.m_dWidth / 2.0 + (double)labelDistance);
				}
				// Flag labels shift by the same offsets as the flag rectangle, so they keep their
				// place relative to it.
				if (shapeStyle.m_enumShape == Shape.Flag || shapeStyle.m_enumShape == Shape.FlagLightning)
				{
					flagOffsetY = -(int)(shapeStyle.m_dHeight / 2.0);
					flagOffsetX = (int)(shapeStyle.m_dWidth / 2.0 + (double)bodyThickness / 2.0);
					labelY += flagOffsetY;
					labelX += flagOffsetX;
				}
				global::ElvaRo.RenderingDefinitions.BatchTextDrawItem labelItem = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(marker, null, marker.m_label.m_strTitleText, new ElvaRo.RenderingDefinitions.PointFloat(labelX, labelY), marker.m_label.m_font, marker.m_label.m_color, (global::ElvaRo.RenderingDefinitions.Alignment)enumHorizontalAlignment, (global::ElvaRo.RenderingDefinitions.Alignment)enumVerticalAlignment, marker.m_label.m_dAngle, ref marker.m_label.m_rectTextMeasured);
				// The batch item's measured rectangle uses the full font size. m_rectTextMeasured
				// is then measured again with a font scaled by 0.9, and that smaller size sets the
				// size of the background fill.
				labelItem.m_rectFTextMeasured = this.rbjbe(marker.m_label.m_strTitleText, marker.m_label.m_font);
				if (marker.m_label.m_shadow != null)
				{
					// Shadow items are queued ahead of the label item in the same batch.
					labels.AddRange(marker.m_label.m_shadow.MakeShadowBatchTextDrawItems(labelItem));
				}
				labels.Add(labelItem);
				global::ElvaRo.RenderingDefinitions.SharedFont labelFont = new global::ElvaRo.RenderingDefinitions.SharedFont(marker.m_label.m_font, marker.m_label.m_font.Size * 0.9f);
				marker.m_label.m_rectTextMeasured = this.rbjbe(marker.m_label.m_strTitleText, labelFont);
				// The point returned by rbjol is used as the centre of the fill rectangle, which
				// takes the 0.9-scaled size.
				ElvaRo.RenderingDefinitions.PointFloat labelCenter = this.rbjol(labelItem, this.rbjbe);
				ElvaRo.RenderingDefinitions.RectangleRD labelRect = new ElvaRo.RenderingDefinitions.RectangleRD((float)(labelCenter.X - (double)marker.m_label.m_rectTextMeasured.Width / 2.0), (float)(labelCenter.Y - (double)marker.m_label.m_rectTextMeasured.Height / 2.0), marker.m_label.m_rectTextMeasured.Width, marker.m_label.m_rectTextMeasured.Height);
				// The label background and border are drawn right away, while the text is drawn
				// later in the batch, so the text is painted over its fill.
				this.RenderBorderedFill(labelRect, new ElvaRo.WPF.Charting.PointFloat(0.5f, 0.5f), marker.m_label.m_fill, false, ElvaRo.RenderingDefinitions.RectangleRD.Empty, marker.m_label.m_dAngle, marker.m_label.m_border.m_style, (float)marker.m_label.m_border.m_dWidth, marker.m_label.m_border.m_color1, marker.m_label.m_border.m_color2);
			}
		}
    }
}

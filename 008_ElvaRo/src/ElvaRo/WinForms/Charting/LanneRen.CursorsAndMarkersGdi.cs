/*
 * Draws the XY view's line-series cursors and chart event markers for one X axis, one X range and
 * one segment, through calls on lmtlq. DrawCursorsGdi filters cursors by layer and axis and finds
 * each cursor's coordinate, pulling it to a scale-break edge when needed. It then gathers tracking
 * points from line, block and high-low series and draws the vertical line, highlight variants and
 * points, then rebuilds the cursor's mouse grab rectangles. DrawChartEventMarkersGdi positions
 * each visible marker and picks one of three clip modes. It hands the marker to
 * DrawMarkerShapeGdi, which draws the symbol, stores a hover rectangle and queues label text.
 * Queued text is drawn in one batch per clip mode after every symbol, and both methods put back
 * the dyckz clip and any style colors they change.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting
{
	public sealed partial class LightningChart
	{
		#region Event marker rendering
		/// <summary>
		/// Only cursors whose m_bBehind equals behind are handled, so a caller can render the
		/// behind and front layers in separate passes with the same arguments. segmentIndex is used
		/// only for the broken-scale test.
		/// </summary>
		private void DrawCursorsGdi(ElvaRo.WinForms.Charting.Axes.AxisX axisX, double rangeMin, double rangeMax, bool behind, int segmentIndex)
		{
			// A null cursor list counts as empty, so the method returns before touching the clip.
			var cursorCount = (this.m_viewXY.m_listCursors != null) ? this.m_viewXY.m_listCursors.Count : 0;
			if (cursorCount < 1)
				return;

			// The list is walked from last to first, so the cursor at index 0 is processed last
			// and its drawing lands over the others.
			for (int cursorIndex = cursorCount - 1; cursorIndex >= 0; cursorIndex--)
			{
				ElvaRo.WinForms.Charting.Views.ViewXY.LineSeriesCursor cursor = this.m_viewXY.m_listCursors[cursorIndex];

				if (cursor.m_bBehind != behind)
					continue;

				if (cursor != null)
				{
					// The cursor is re-attached to this view on every pass, before its axis
					// binding is resolved.
					cursor.ChangeParentChartNode(this.m_viewXY);
				}

				// An unbound cursor takes its axis from m_iAssignXAxisIndex, but only when that
				// index is inside the axis list. Otherwise m_axisX stays null and the visibility
				// test below does not match it to a non-null axisX.
				if (cursor.m_axisX == null && cursor.m_iAssignXAxisIndex >= 0)
				{

					if (cursor.m_iAssignXAxisIndex < ((this.m_viewXY.m_listXAxes != null) ? this.m_viewXY.m_listXAxes.Count : 0))
					{ 
						cursor.m_axisX = this.m_viewXY.m_listXAxes[cursor.m_iAssignXAxisIndex];
					}
				}

				// The tracking branches and the series helpers that receive this list fill it with
				// tracking points. It stays empty for invisible cursors or cursors on another
				// axis, so their grab areas are cleared below.
				var trackPoints = new List<ElvaRo.RenderingDefinitions.PointInt>();
				float borderWidth;
				ElvaRo.RenderingDefinitions.RectangleRD hoverRect;

				if (cursor.Visible == true && cursor.m_axisX == axisX)
				{
					float solveCoord = 0.0f;
					float cursorCoord = 0.0f;

					if (cursor.m_bDraggedByUser == true)
						cursorCoord = cursor.m_axisX.xqrng(cursor.m_dXValue, rangeMin, rangeMax);
					else
						cursorCoord = axisX.xqrng(cursor.m_dXValue, rangeMin, rangeMax);

					// solveCoord keeps the coordinate before any scale-break adjustment, and the
					// built-in series solvers use it. cursorCoord may still be moved to a break
					// edge and is the value that draws the line.
					solveCoord = cursorCoord;

					/// A cursor inside a scale break is moved to the nearer edge of the break
					if (ChartTools.IsNaN(cursorCoord) == true
						&& cursor.m_axisX.IsBrokenScale(segmentIndex) == true)
					{ 
						// The cursor snaps to the nearer break edge. For a break from 10 to 20 and
						// a cursor value of 13, the distances are 3 and 7, so the begin edge is
						// used. At 15 the distances are equal and the else branch takes the end
						// edge.
						var scaleBreak = cursor.m_axisX.GetScaleBreakByAxisValue(cursor.m_dXValue);
						if (scaleBreak != null)
						{
							if (Math.Abs(scaleBreak.m_dBegin - cursor.m_dXValue) < Math.Abs(scaleBreak.m_dEnd - cursor.m_dXValue))
								cursorCoord = cursor.m_axisX.xqrne(scaleBreak.m_dBegin, false, null);
							else
								cursorCoord = cursor.m_axisX.xqrne(scaleBreak.m_dEnd, false, null);
						}
					}

					// When the coordinate is still NaN (no broken scale, or no break holding the
					// value), the cursor is skipped entirely. Its grab areas from an earlier pass
					// are left unchanged.
					if (ChartTools.IsNaN(cursorCoord))
						continue;

					// Series tracking runs only for the two tracking styles or when snapping is
					// on. A plain cursor goes straight to line drawing with no track points.
					if (cursor.m_enumStyle == CursorStyle.HairCrossTracking || cursor.m_enumStyle == CursorStyle.PointTracking || cursor.m_bSnapToPoints == true)
					{
						var lineSeriesList = this.m_viewXY.GetAllLineSeries();

						// The clip is set to natrb while tracking. The value saved from dyckz is
						// restored on both exits below, including the early continue.
						var savedClip = this.lmtlq.dyckz();
						this.lmtlq.dycla(this.m_viewXY.natrb);

						// These four values are passed by ref through every series helper, so the
						// nearest-point search covers both the line-series loop and the
						// block-series loop. pointFound is used only by the final skip test.
						var nearestFound = false;
						double nearestValue = 0.0;
						double cursorValue = cursor.m_dXValue;
						double nearestDistance = 0.0;
						bool pointFound = false; // true if a point was found

						foreach (var lineSeries in lineSeriesList)
						{
							// A series takes part only when it is visible, has cursor tracking
							// enabled and uses the same X axis.
							if (!lineSeries.m_bVisible || lineSeries.m_bEnableCursorTracking == false || lineSeries.natkp != axisX)
								continue;

							// When TrackLineSeries is null the series is accepted. A series that
							// is not ITrackable reaches the delegate as null.
							if (!(cursor.TrackLineSeries?.Invoke(lineSeries as ElvaRo.WinForms.Charting.SeriesXY.ITrackable) ?? true))
								continue;

							float trackCoord = cursorCoord;

							// The result starts as NoPointsFound. Freeform series, and any type
							// not matched below, keep this status but still go on to
							// DrawSeriesCursorTrack.
							LineSeriesCoordinateSolveResult solveResult = new LineSeriesCoordinateSolveResult() { SolveStatus = LineSeriesSolveStatus.NoPointsFound };

							// A SolveYValue delegate that returns a value replaces the built-in
							// solving. Its NearestX moves the track coordinate only when the
							// status is Success.
							var customResult = cursor.SolveYValue?.Invoke(lineSeries as ElvaRo.WinForms.Charting.SeriesXY.ITrackable);
							if (customResult.HasValue)
							{
								var customValue = customResult.GetValueOrDefault();

								solveResult = customValue;

								if (solveResult.SolveStatus == LineSeriesSolveStatus.Success)
									trackCoord = solveResult.NearestX;
							}
							else if (lineSeries is ElvaRo.WinForms.Charting.SeriesXY.FreeformPointLineSeries)
							{
								// Freeform lines = not a X value trackable series
							}
							else if (lineSeries is ElvaRo.WinForms.Charting.SeriesXY.HighLowSeriesBase)
							{
								var highLowSeries = ((ElvaRo.WinForms.Charting.SeriesXY.ISingleLineSeriesSolveResultReturningSeries)lineSeries);

								solveResult = highLowSeries.SolveYCoordAtXCoord(solveCoord, false);
							}
							else if (lineSeries is ElvaRo.WinForms.Charting.SeriesXY.ProgressiveSingleLineSeriesBase)
							{
								var progressiveSeries = ((ElvaRo.WinForms.Charting.SeriesXY.ISingleLineSeriesSolveResultReturningSeries)lineSeries);

								solveResult = progressiveSeries.SolveYCoordAtXCoord(solveCoord, false);
							}

							/// Hide cursor if on top of a fake break
							if (CursorOutsideDrawingArea(trackCoord) == true)
								continue;

							// pointFound is set for every series that reaches this line, whatever
							// its solve status.
							pointFound = true;

							var digitalResult = new DigitalLineSeriesCoordinateSolveResult() { SolveStatus = LineSeriesSolveStatus.NoPointsFound };
							this.DrawSeriesCursorTrack(axisX, rangeMin, rangeMax, cursor, trackPoints, ref nearestFound, ref nearestValue, cursorValue, ref nearestDistance, lineSeries, lineSeries.m_lineStyle.natja, ref trackCoord, ref solveResult, ref digitalResult, true);
						} // each ViewXY LineSeries

						#region Render sample data series point tracking
						// The combined list starts with the sample data block series, and bwlsj is
						// called with the lite and digital line series lists. The foreach casts
						// every element to BlockSeriesBase, so an element of another type would
						// throw.
						var blockSeriesList = new gtaxu((System.Collections.IList)this.m_viewXY.m_listSampleDataBlockSeries);
						blockSeriesList.bwlsj(this.m_viewXY.m_listLiteLineSeries);
						blockSeriesList.bwlsj(this.m_viewXY.m_listDigitalLineSeries);
						foreach (ElvaRo.WinForms.Charting.SeriesXY.BlockSeriesBase blockSeries in blockSeriesList)
						{
							// Block series are tracked at cursorCoord, which includes any
							// break-edge adjustment, not at solveCoord.
							this.TrackSeriesCursor(axisX, rangeMin, rangeMax, cursor, trackPoints, cursorCoord, ref nearestFound, ref nearestValue, cursorValue, ref nearestDistance, blockSeries, false);
						}

						foreach (var highLowSeries in this.m_viewXY.GetAllHighLowSeries())
						{
							if (!highLowSeries.m_bVisible || highLowSeries.m_bEnableCursorTracking == false || highLowSeries.natkp != axisX)
								continue;

							float trackCoord = cursorCoord;

							// This cast throws if a high-low series does not implement the solving
							// interface.
							var solvingSeries = (ElvaRo.WinForms.Charting.SeriesXY.ISingleLineSeriesSolveResultReturningSeries)highLowSeries;
							
							var solveResult = new LineSeriesCoordinateSolveResult() { SolveStatus = LineSeriesSolveStatus.NoPointsFound };
							var customResult = cursor.SolveYValue?.Invoke(highLowSeries as ElvaRo.WinForms.Charting.SeriesXY.ITrackable);
							if (customResult.HasValue)
							{
								var customValue = customResult.GetValueOrDefault();

								solveResult = customValue;

								if (solveResult.SolveStatus == LineSeriesSolveStatus.Success)
									trackCoord = solveResult.NearestX;
							}
							else
							{
								solveResult = solvingSeries.SolveYCoordAtXCoord(solveCoord, false);
							}
							
							// Unlike the line-series loop, a high-low series whose solve fails is
							// skipped without drawing or setting pointFound.
							if (solveResult.SolveStatus != LineSeriesSolveStatus.Success)
								continue;

							bool singlePoint = false;

							// Snapping moves the track to the solved nearest X. Without snapping,
							// a result built from a single point is flagged so the single top and
							// bottom values are used instead of CoordTop and CoordBottom.
							if (cursor.m_bSnapToPoints == true)
								trackCoord = solveResult.NearestX;
							else
							{
								if (solveResult.PointCount == 1)
									singlePoint = true;
							}

							/// Hide cursor if on top of a fake break
							if (CursorOutsideDrawingArea(trackCoord) == true)
								continue;

							pointFound = true;

							float singleBottom = 0.0f;
							float singleTop = 0.0f;

							// SetUpSensibleCoordsForTransition may change trackCoord and fills singleBottom and singleTop.
							highLowSeries.SetUpSensibleCoordsForTransition(ref trackCoord, solveResult, singlePoint, ref singleBottom, ref singleTop, rangeMin, rangeMax);

							if (cursor.m_enumStyle == CursorStyle.HairCrossTracking)
							{
								// A thin hair cross is always 1 pixel high. Otherwise the cursor
								// line width is used, and the line is centred on its Y by
								// subtracting half the width.
								float hairWidth = 1.0f;
								float hairY = 0.0f;

								if (cursor.m_bThinHairCross == true)
									hairWidth = 1.0f;
								else
									hairWidth = (float)cursor.m_lineStyle.m_dWidth;

								RenderingDefinitions.ColorRD hairColor;

								// With color mixing on, the hair color is a 40 gradient step from
								// the cursor color toward the series color.
								if (cursor.m_bHairCrossColorMixing == true)
									hairColor = cursor.m_lineStyle.natja.CalculateGradient(highLowSeries.m_lineStyle.natja, 40);
								else
									hairColor = cursor.m_lineStyle.natja;

								// Area series get one horizontal line at the top, or at
								// singleBottom for a single point. Other high-low series get two
								// lines, top and bottom. For width 3 at CoordTop 100, hairY is 98
								// for an area series and 98.5 for the others.
								if (highLowSeries is SeriesXY.AreaSeries)
								{
									if (cursor.m_bThinHairCross == true)
										hairY = solveResult.CoordTop - 0.5f;
									else
										hairY = solveResult.CoordTop - 0.5f - hairWidth / 2.0f;

									if (singlePoint == true)
										hairY = singleBottom - 0.5f;

									// The line spans from the left margin to lmtct minus the right
									// margin.
									var areaHairRect = new RenderingDefinitions.RectangleRD(this.m_viewXY.m_iMarginLeft, hairY, (float)(this.lmtct - this.m_viewXY.m_iMarginLeft - this.m_viewXY.m_iMarginRight), hairWidth);
									this.lmtlq.dyclb(areaHairRect, hairColor);
								}
								else
								{
									if (singlePoint == true)
									{
										if (cursor.m_bThinHairCross == true)
											hairY = singleTop;
										else
											hairY = singleTop - hairWidth / 2.0f;
									}
									else
									{
										if (cursor.m_bThinHairCross == true)
											hairY = solveResult.CoordTop;
										else
											hairY = solveResult.CoordTop - hairWidth / 2.0f;
									}

									var hairRect = new RenderingDefinitions.RectangleRD(this.m_viewXY.m_iMarginLeft, hairY, (float)(this.lmtct - this.m_viewXY.m_iMarginLeft - this.m_viewXY.m_iMarginRight), hairWidth);
									this.lmtlq.dyclb(hairRect, hairColor);

									if (singlePoint == true)
									{
										if (cursor.m_bThinHairCross == true)
											hairY = singleBottom;
										else
											hairY = singleBottom - hairWidth / 2.0f;
									}
									else
									{
										if (cursor.m_bThinHairCross == true)
											hairY = solveResult.CoordBottom;
										else
											hairY = solveResult.CoordBottom - hairWidth / 2.0f;
									}

									// The same rectangle is reused for the bottom line, with only
									// its Y changed.
									hairRect.Y = hairY;

									this.lmtlq.dyclb(hairRect, hairColor);
								}
							}
							else
								if (cursor.m_enumStyle == CursorStyle.PointTracking)
							{
								// Only HighLowSeries (and its subclasses) add a bottom point.
								// Every high-low series adds a top point, and coordinates are
								// truncated to int.
								var pointY = solveResult.CoordBottom;
								if (highLowSeries is SeriesXY.HighLowSeries)
								{
									if (singlePoint == true)
										pointY = singleBottom;
									trackPoints.Add(new RenderingDefinitions.PointInt((int)trackCoord, (int)pointY));
								}
								if (singlePoint == true)
									pointY = singleTop;
								else
									pointY = solveResult.CoordTop;

								trackPoints.Add(new RenderingDefinitions.PointInt((int)trackCoord, (int)pointY));
							}
						}

						/// Skip the cursor if it is on top of a fake break and no point was tracked
						if (pointFound == false && CursorOutsideDrawingArea(cursorCoord) == true)
						{
							this.lmtlq.dycla(savedClip);
							continue;
						}


						this.lmtlq.dycla(savedClip);
						#endregion
					} // end of cursortype

					// A full-height cursor spans from 0 to lmtcs. Otherwise it spans the natrb
					// height starting at the top margin.
					var cursorTop = 0;
					var cursorHeight = this.lmtcs;

					if (cursor.m_bFullHeight == false)
					{
						cursorTop = this.m_viewXY.m_iMarginTop;
						cursorHeight = (int)this.m_viewXY.natrb.Height;
					}

					// The left edge is rounded so the line width sits on whole pixels. For
					// coordinate 100.3 and width 3, 100.3 - 1.5 + 0.5 = 99.3 rounds to 99, and the
					// line is drawn at x = 99 + 1.5 = 100.5.
					float cursorLeft = MathRoutines.RoundToInt(cursorCoord - cursor.m_lineStyle.m_dWidth / 2.0 + 0.5);
					cursor.m_recLinePath = new RenderingDefinitions.RectangleRD(cursorLeft, cursorTop, (float)cursor.m_lineStyle.m_dWidth, cursorHeight);

					#region Cursor rendering
					// A highlighted cursor is drawn with a temporary copy of its line style, which
					// is disposed right after drawing. Simple highlight blends the color 50 toward
					// white while keeping alpha. Blink increments lmtcq and blends 50 toward
					// lmtby.
					if (cursor.IsHighlighted() == true)
					{
						var highlightColor = cursor.m_lineStyle.natja;
						if (cursor.m_mouseHighlight == ElvaRo.WinForms.Charting.Highlight.Simple)
						{
							highlightColor = cursor.m_lineStyle.natja.CalculateGradient(RenderingDefinitions.ColorRD.FromArgb(cursor.m_lineStyle.natja.A, RenderingDefinitions.ColorRD.White), 50);
						}
						else if (cursor.m_mouseHighlight == ElvaRo.WinForms.Charting.Highlight.Blink)
						{
							this.lmtcq++;
							highlightColor = cursor.m_lineStyle.natja.CalculateGradient(this.lmtby, 50);
						}

						var highlightStyle = new ElvaRo.WinForms.Charting.LineStyle(null);
						highlightStyle.natja = highlightColor;
						highlightStyle.m_enumAntiAliasing = cursor.m_lineStyle.m_enumAntiAliasing;
						highlightStyle.natjn = cursor.m_lineStyle.natjn;
						highlightStyle.m_enumPattern = cursor.m_lineStyle.m_enumPattern;
						highlightStyle.m_dWidth = cursor.m_lineStyle.m_dWidth;
						highlightStyle.m_iPatternScale = cursor.m_lineStyle.m_iPatternScale;

						float lineX = (float)(cursor.m_recLinePath.Left + cursor.m_lineStyle.m_dWidth / 2.0);
						var lineTop = new ElvaRo.RenderingDefinitions.PointFloat(lineX, cursor.m_recLinePath.Top);
						var lineBottom = new ElvaRo.RenderingDefinitions.PointFloat(lineX, cursor.m_recLinePath.Bottom);
						ElvaRo.RenderingDefinitions.PointFloat[] linePoints = { lineTop, lineBottom };

						var lineMesh = this.lmtlq.dyckn(linePoints, true, highlightStyle, false);
						this.lmtlq.dyckj(lineMesh, true);
						highlightStyle.Dispose();

						//draw point if needed
						if (cursor.m_enumStyle == CursorStyle.PointTracking)
						{
							// Highlighted tracking points are drawn with the point style's colors
							// blended 50 toward white and a gray bitmap tint. The original colors
							// are written back after drawing, so the cursor's style is unchanged
							// for later frames.
							var pointClip = this.lmtlq.dyckz();
							this.lmtlq.dycla(this.m_viewXY.natrb);

							var savedFillColor = cursor.m_pointStyle.m_color1;
							var savedGradientColor = cursor.m_pointStyle.m_color2;
							var savedColor3 = cursor.m_pointStyle.m_color3;
							var savedColor4 = cursor.m_pointStyle.m_colorBorder;
							var savedBorderColor = cursor.m_pointStyle.m_colorBitmapImageTint;

							cursor.m_pointStyle.m_color1 = cursor.m_pointStyle.m_color1.CalculateGradient(ElvaRo.RenderingDefinitions.ColorRD.FromArgb(cursor.m_pointStyle.m_color1.A, RenderingDefinitions.ColorRD.White), 50);
							cursor.m_pointStyle.m_color2 = cursor.m_pointStyle.m_color2.CalculateGradient(ElvaRo.RenderingDefinitions.ColorRD.FromArgb(cursor.m_pointStyle.m_color2.A, RenderingDefinitions.ColorRD.White), 50);
							cursor.m_pointStyle.m_color3 = cursor.m_pointStyle.m_color3.CalculateGradient(ElvaRo.RenderingDefinitions.ColorRD.FromArgb(cursor.m_pointStyle.m_color3.A, RenderingDefinitions.ColorRD.White), 50);
							cursor.m_pointStyle.m_colorBorder = cursor.m_pointStyle.m_colorBorder.CalculateGradient(ElvaRo.RenderingDefinitions.ColorRD.FromArgb(cursor.m_pointStyle.m_colorBorder.A, RenderingDefinitions.ColorRD.White), 50);
							cursor.m_pointStyle.m_colorBitmapImageTint = RenderingDefinitions.ColorRD.Gray;

							foreach (var trackPoint in trackPoints)
							{
								this.lmtlq.dyclr(ChartExtensions.ToShapeStyleData(cursor.m_pointStyle), trackPoint.X, trackPoint.Y);
							}

							cursor.m_pointStyle.m_color1 = savedFillColor;
							cursor.m_pointStyle.m_color2 = savedGradientColor;
							cursor.m_pointStyle.m_color3 = savedColor3;
							cursor.m_pointStyle.m_colorBorder = savedColor4;
							cursor.m_pointStyle.m_colorBitmapImageTint = savedBorderColor;

							this.lmtlq.dycla(pointClip);
						}

					}
					else
					{
						float lineX = (float)(cursor.m_recLinePath.Left + cursor.m_lineStyle.m_dWidth / 2.0);
						var lineTop = new RenderingDefinitions.PointFloat(lineX, cursor.m_recLinePath.Top);
						var lineBottom = new RenderingDefinitions.PointFloat(lineX, cursor.m_recLinePath.Bottom);
						RenderingDefinitions.PointFloat[] linePoints = { lineTop, lineBottom };

						var lineMesh = this.lmtlq.dyckn(linePoints, true, cursor.m_lineStyle, false);
						this.lmtlq.dyckj(lineMesh, true);

						if (cursor.m_enumStyle == CursorStyle.PointTracking)
						{
							var pointClip = this.lmtlq.dyckz();
							this.lmtlq.dycla(this.m_viewXY.natrb);
							
							foreach (var trackPoint in trackPoints)
							{
								this.lmtlq.dyclr(ChartExtensions.ToShapeStyleData(cursor.m_pointStyle), trackPoint.X, trackPoint.Y);
							}

							this.lmtlq.dycla(pointClip);
						}
					}

					#endregion
				}

				// Grab areas are rebuilt from this pass's track points, one rectangle per point. A
				// cursor that drew no points ends with an empty list.
				cursor.m_recMouseGrabAreas.Clear();
				borderWidth = (float)cursor.m_pointStyle.m_dBorderWidth;

				foreach (var trackPoint in trackPoints)
				{
					// Flag shapes shift the rectangle right by half the width plus half the body
					// thickness, and up by half the height. For width 10, height 8, border 1 and
					// body 2 at (50,40), the rectangle is (50,31) with size 12 by 10.
					switch (cursor.m_pointStyle.m_enumShape)
					{
						case Shape.Flag:
						case Shape.FlagLightning:
							var flagOffsetY = (float)( -(cursor.m_pointStyle.m_dHeight / 2.0) );
							var flagOffsetX = (float)((cursor.m_pointStyle.m_dWidth / 2.0) + (cursor.m_pointStyle.m_dBodyThickness / 2.0));
							hoverRect = new ElvaRo.RenderingDefinitions.RectangleRD((float)(trackPoint.X - cursor.m_pointStyle.m_dWidth / 2.0 - borderWidth + flagOffsetX),
								(float)(trackPoint.Y - cursor.m_pointStyle.m_dHeight / 2.0 - borderWidth + flagOffsetY),
								(float)(cursor.m_pointStyle.m_dWidth + 2.0 * borderWidth),
								(float)(cursor.m_pointStyle.m_dHeight + 2.0 * borderWidth));
							break;
						case Shape.Bitmap:
						default:
							hoverRect = new ElvaRo.RenderingDefinitions.RectangleRD((float)(trackPoint.X - cursor.m_pointStyle.m_dWidth / 2.0 - borderWidth),
								(float)(trackPoint.Y - cursor.m_pointStyle.m_dHeight / 2.0 - borderWidth),
								(float)(cursor.m_pointStyle.m_dWidth + 2.0 * borderWidth),
								(float)(cursor.m_pointStyle.m_dHeight + 2.0 * borderWidth));
							break;
					}

					cursor.m_recMouseGrabAreas.Add(hoverRect); // Clip area for hover detection
				}
			}
		}

		/// <summary>
		/// Draws every visible event marker for this axis. The symbols are drawn first, and their
		/// label text is drawn afterwards in one batch per clip mode.
		/// </summary>
		private void DrawChartEventMarkersGdi(ElvaRo.WinForms.Charting.Axes.AxisX axisX, double rangeMin, double rangeMax, int segmentIndex)
		{
			if (this.m_viewXY.m_listChartEventMarkers == null || this.m_viewXY.m_listChartEventMarkers.Count < 1)
				return;

			float markerX, markerY;
			var unclippedLabels = new System.Collections.Generic.List<BatchTextDrawItem>();
			var rangeClippedLabels = new System.Collections.Generic.List<BatchTextDrawItem>(9);
			var graphClippedLabels = new System.Collections.Generic.List<BatchTextDrawItem>();
			var savedClip = this.lmtlq.dyckz();
			// graphClip is natrc cut down to the current clip, so clipping a marker to the graph
			// never widens the clip.
			var graphClip = ElvaRo.RenderingDefinitions.RectangleRD.Intersect(this.m_viewXY.natrc, savedClip);

			///
			/// Event markers
			///

			if (this.m_viewXY.m_listChartEventMarkers != null)
			{
				foreach (var marker in this.m_viewXY.m_listChartEventMarkers)
				{
					// An unbound marker that should follow an X axis is re-attached to the view so
					// its axis can be resolved.
					if (marker.m_axisX == null && marker.m_bBindToXAxis == true)
					{
						marker.ChangeParentChartNode(this.m_viewXY);
					}

					if (marker.m_bVisible)
					{
						if (marker.m_bBindToXAxis == true)
						{
							// Bound markers on another axis, or whose value fails
							// IsValueInMainArea under their X-range clip setting, are skipped.
							// Unbound markers start from X = 0.
							if (marker.m_axisX != axisX || ElvaRo.WinForms.Charting.Axes.AxisX.IsValueInMainArea(axisX, 0, marker.m_dXValue, marker.m_bClipInsideXRange) == false)
								continue;

							markerX = axisX.xqrng(marker.m_dXValue, rangeMin, rangeMax);
						}
						else
						{
							markerX = 0.0f;
						}

						switch (marker.m_enumVertPosition)
						{
							case ChartEventMarkerVerticalPosition.Top:
								markerY = 0.0f;
								break;
							case ChartEventMarkerVerticalPosition.GraphTop:
								markerY = this.m_viewXY.m_iMarginTop;
								break;
							case ChartEventMarkerVerticalPosition.GraphCenter:
								// The value is the midpoint between the top margin and lmtcs minus
								// the bottom margin. For lmtcs 400, bottom margin 50 and top
								// margin 30, that is (400 - 50 + 30) / 2 = 190. Unknown values
								// fall back to this same centre.
								markerY = (this.lmtcs - this.m_viewXY.m_iMarginBottom + this.m_viewXY.m_iMarginTop) / 2.0f;
								break;
							case ChartEventMarkerVerticalPosition.GraphBottom:
								markerY = (this.lmtcs - this.m_viewXY.m_iMarginBottom);
								break;
							case ChartEventMarkerVerticalPosition.Bottom:
								markerY = this.lmtcs;
								break;
							default:
								markerY = (this.lmtcs - this.m_viewXY.m_iMarginBottom + this.m_viewXY.m_iMarginTop) / 2.0f;
								break;
						}

						// When printing, a dragged marker is placed from its drag value, using the
						// first Y axis if it has none. On screen, the pixel-based positions
						// subtract m_offset, which cancels the offset added below, so the dragged
						// position is used as it is.
						if (marker.m_bDraggedByUser == true)
						{
							if (this.lmtcg == global::ElvaRo.Common.InternalEnums.Destination.Print)
							{
								var yAxis = marker.m_axisY;
								if (yAxis == null)
									yAxis = this.m_viewXY.m_listYAxes[0];

								markerX = axisX.ValueToCoord(marker.m_dragValue.m_X, true);
								markerY = yAxis.faozf(marker.m_dragValue.m_Y);
							}
							else
							{
								if (marker.m_bBindToXAxis == true)
								{
									markerX = axisX.ValueToCoord(marker.m_dragValue.m_X, true);
								}
								else
								{
									markerX = marker.m_iStartItemPaddleXPos + marker.m_iMouseXDiffer - marker.m_offset.m_iX + marker.m_iDraggedOffsetStartX;
								}
								var yAxis = marker.m_axisY;
								if (yAxis != null)
								{
									markerY = yAxis.faozf(marker.m_dragValue.m_Y);
								}
								else
								{
									markerY = marker.m_iStartItemPaddleYPos + marker.m_iMouseYDiffer - marker.m_offset.m_iY + marker.m_iDraggedOffsetStartY;
								}
							}
						}

						// The offset applies to every marker, whether dragged or not.
						markerX += marker.m_offset.m_iX;
						markerY += marker.m_offset.m_iY;

						// Each clip mode draws its symbol under its own clip and queues its label
						// in the matching list. clipToXRange is true for both clipped modes.
						if (marker.m_bClipInsideGraph == true)
						{
							this.lmtlq.dycla(graphClip);
							this.DrawMarkerShapeGdi(markerX, markerY, marker, 0, ref graphClippedLabels, marker.m_bClipInsideXRange || marker.m_bClipInsideGraph);
							this.lmtlq.dycla(savedClip);
						}
						else
						{
							if (marker.m_bClipInsideXRange == false)
							{
								this.lmtlq.dycla(RenderingDefinitions.RectangleRD.Empty);
								this.DrawMarkerShapeGdi(markerX, markerY, marker, 0, ref unclippedLabels, marker.m_bClipInsideXRange || marker.m_bClipInsideGraph);
								this.lmtlq.dycla(savedClip);
							}
							else
							{
								this.lmtlq.dycla(savedClip);
								this.DrawMarkerShapeGdi(markerX, markerY, marker, 0, ref rangeClippedLabels, marker.m_bClipInsideXRange || marker.m_bClipInsideGraph);
							}
						}
					}
				}
			}

			// Labels are drawn only after every symbol, so the text sits over all symbols. Each
			// batch uses the same clip as its symbols, and the saved clip is restored afterwards.
			if (0 < unclippedLabels.Count)
			{
				this.lmtlq.dycla(RenderingDefinitions.RectangleRD.Empty);
				this.lmtlq.dyckv(unclippedLabels);
				this.lmtlq.dycla(savedClip);
			}

			if (0 < rangeClippedLabels.Count)
			{
				this.lmtlq.dycla(savedClip);
				this.lmtlq.dyckv(rangeClippedLabels);
			}

			if (0 < graphClippedLabels.Count)
			{
				this.lmtlq.dycla(graphClip);
				this.lmtlq.dyckv(graphClippedLabels);
				this.lmtlq.dycla(savedClip);
			}
		}

		/// <summary>
		/// Draws one marker symbol, stores its hover rectangle and queues its label. A NaN position
		/// returns before any of this, so the marker's previous hover rectangle stays in place.
		/// </summary>
		private void DrawMarkerShapeGdi<T>(float x, float y, ElvaRo.WinForms.Charting.EventMarkers.EventMarkerCommonBase<T> marker,
			int layer, ref System.Collections.Generic.List<BatchTextDrawItem> labels, bool clipToXRange) where T : ElvaRo.WinForms.Charting.ChartNode
		{
			if (ChartTools.IsNaN(x) || ChartTools.IsNaN(y))
				return;

			var symbol = marker.UniformData;
			var bodyThickness = (float)symbol.m_dBodyThickness;

			// With X clipping on, the symbol is drawn only if its half-width overlaps the plot
			// between the margins. With a left margin of 40 and width 10, x = 36 is drawn (36 + 5
			// >= 40) and x = 34 is not. The hover rectangle and label are still computed either
			// way.
			if (clipToXRange == false || (x + symbol.m_dWidth / 2.0 >= this.m_viewXY.m_iMarginLeft && x - symbol.m_dWidth / 2.0 <= this.lmtct - this.m_viewXY.m_iMarginRight))
			{
				int symbolX = MathRoutines.RoundToInt(x);
				// A bitmap shape with an image is drawn through dyclt with a temporary BitmapFill.
				// A bitmap shape without an image falls through to the symbol branches.
				if (symbol.m_enumShape == ElvaRo.WinForms.Charting.Shape.Bitmap && symbol.m_bitmapImage != null)
				{
					var bitmapFill = new BitmapFill(null);
					bitmapFill.m_IImageFileRef = symbol.m_bitmapImage;
					bitmapFill.m_enumLayout = BitmapFillLayout.Stretch;
					bitmapFill.m_imageTintColor = RenderingDefinitions.ColorRD.White;
					this.lmtlq.dyclt(new RenderingDefinitions.PointFloat(0.5f, 0.5f),
						new RenderingDefinitions.PointFloat(x, y),
						new RenderingDefinitions.SizeFloat((float)symbol.m_dWidth, (float)symbol.m_dHeight),
						bitmapFill, (float)symbol.m_dAngle, 0f);
					bitmapFill.Dispose();
				}
				else if (marker.m_eInteraction != ElvaRo.WinForms.Charting.UserInteractiveObject.InteractionState.Idle)
				{
					// While the marker is not Idle, the shared UniformData colors are blended 50
					// toward the default highlight color, or toward lmtby when blinking. They are
					// written back after drawing.
					var savedColor1 = symbol.m_color1;
					var savedColor2 = symbol.m_color2;
					var savedColor3 = symbol.m_color3;
					var savedColor4 = symbol.m_colorBorder;
					var savedColor5 = symbol.m_colorBitmapImageTint;

					var highlightColor = ChartExtensions.ColorToRD(DefaultColors.SimpleHighlightGradient);
					if (marker.m_mouseHighlight == Highlight.Blink)
					{
						this.lmtcq++;
						highlightColor = this.lmtby;
					}
					symbol.m_color1 = symbol.m_color1.CalculateGradient(highlightColor, 50);
					symbol.m_color2 = symbol.m_color2.CalculateGradient(highlightColor, 50);
					symbol.m_color3 = symbol.m_color3.CalculateGradient(highlightColor, 50);
					symbol.m_colorBorder = symbol.m_colorBorder.CalculateGradient(highlightColor, 50);
					symbol.m_colorBitmapImageTint = symbol.m_colorBitmapImageTint.CalculateGradient(highlightColor, 50);

					this.lmtlq.dyclr(symbol, symbolX, MathRoutines.RoundToInt(y));

					// Casting through object allows the generic marker to be tested against
					// SeriesEventMarker. Series markers get extra drawing through
					// DrawSeriesEventMarker.
					var seriesMarker = (object)marker as ElvaRo.WinForms.Charting.EventMarkers.SeriesEventMarker;
					if (seriesMarker != null)
					{
						this.DrawSeriesEventMarker(seriesMarker, symbol, marker.m_axisY, symbolX);
					}

					symbol.m_color1 = savedColor1;
					symbol.m_color2 = savedColor2;
					symbol.m_color3 = savedColor3;
					symbol.m_colorBorder = savedColor4;
					symbol.m_colorBitmapImageTint = savedColor5;
				}
				else
				{
					this.lmtlq.dyclr(symbol, symbolX, MathRoutines.RoundToInt(y));

					var seriesMarker = (object)marker as ElvaRo.WinForms.Charting.EventMarkers.SeriesEventMarker;
					if (seriesMarker != null)
					{
						this.DrawSeriesEventMarker(seriesMarker, symbol, marker.m_axisY, symbolX);
					}
				}
			}

			// These offsets are truncated to int, unlike the float offsets in the cursor code. For
			// height 9, width 10 and body 3, the offsets are -4 and 6.
			var flagOffsetY = -(int)(symbol.m_dHeight / 2.0);
			var flagOffsetX = (int)((symbol.m_dWidth / 2.0) + (bodyThickness / 2.0));

			float borderWidth = (float)symbol.m_dBorderWidth;
			ElvaRo.RenderingDefinitions.RectangleRD hoverRect;
			switch (symbol.m_enumShape)
			{
				case Shape.Flag:
				case Shape.FlagLightning:
					hoverRect = new RenderingDefinitions.RectangleRD((float)(x + flagOffsetX - symbol.m_dWidth / 2.0 - borderWidth),
						(float)(y + flagOffsetY - symbol.m_dHeight / 2.0 - borderWidth),
						(float)(symbol.m_dWidth + 2.0 * borderWidth),
						(float)(symbol.m_dHeight + 2.0 * borderWidth));
					break;
				case Shape.Bitmap:
				default:
					hoverRect = new RenderingDefinitions.RectangleRD((float)(x - symbol.m_dWidth / 2.0 - borderWidth),
						(float)(y - symbol.m_dHeight / 2.0 - borderWidth),
						(float)(symbol.m_dWidth + 2.0 * borderWidth),
						(float)(symbol.m_dHeight + 2.0 * borderWidth));
					break;
			}
			
			// DrawChartEventMarkersGdi always passes layer 0, so nauto is the rectangle it updates.
			if (layer == 1)
				marker.m_amplitudeRect = hoverRect;
			else
				marker.m_valueRect = hoverRect;

			// By default the label is centred vertically on the marker point and left-aligned. Top
			// and bottom alignment move it past the symbol by the label distance. For y = 100,
			// height 10 and distance 5, Bottom gives 110 and Top gives 90.
			if (marker.m_label != null && marker.m_label.m_bVisible == true)
			{
				Alignment vertAlign = Alignment.Center;
				Alignment horizAlign = Alignment.Near;
				float labelX = x;
				float labelY = y;
				float distance = marker.m_label.m_iDistance;
				if (marker.m_label.m_enumVertAlign == ElvaRo.WinForms.Charting.AlignmentVertical.Bottom)
				{
					vertAlign = Alignment.Far;
					labelY = (int)(y + symbol.m_dHeight / 2.0 + distance);
				}
				else if (marker.m_label.m_enumVertAlign == ElvaRo.WinForms.Charting.AlignmentVertical.Center)
				{
					vertAlign = Alignment.Center;
				}
				else if (marker.m_label.m_enumVertAlign == ElvaRo.WinForms.Charting.AlignmentVertical.Top)
				{
					vertAlign = Alignment.Near;
					labelY = (int)(y - symbol.m_dHeight / 2.0 - distance);
				}

				if (marker.m_label.m_enumHorizAlign == ElvaRo.WinForms.Charting.AlignmentHorizontal.Left)
				{
					horizAlign = Alignment.Near;
					labelX = (int)(x - symbol.m_dWidth / 2.0 - distance);
				}
				else if (marker.m_label.m_enumHorizAlign == ElvaRo.WinForms.Charting.AlignmentHorizontal.Center)
				{
					horizAlign = Alignment.Center;
				}
				else if (marker.m_label.m_enumHorizAlign == ElvaRo.WinForms.Charting.AlignmentHorizontal.Right)
				{
					horizAlign = Alignment.Far;
					labelX = (int)(x + symbol.m_dWidth / 2.0 + distance);
				}

				// Flag labels move by the same offset as the flag's hover rectangle.
				if (symbol.m_enumShape == ElvaRo.WinForms.Charting.Shape.Flag || symbol.m_enumShape == ElvaRo.WinForms.Charting.Shape.FlagLightning)
				{
					flagOffsetY = -(int)(symbol.m_dHeight / 2.0);
					flagOffsetX = (int)((symbol.m_dWidth / 2.0) + (bodyThickness / 2.0));
					labelY += flagOffsetY;
					labelX += flagOffsetX;
				}

				var labelRender = new BatchTextDrawItem(marker, null, marker.m_label.m_strTitleText,
					new ElvaRo.RenderingDefinitions.PointFloat(labelX, labelY),
					marker.m_label.m_font,
					marker.m_label.m_color,
					(ElvaRo.RenderingDefinitions.Alignment)horizAlign,
					(ElvaRo.RenderingDefinitions.Alignment)vertAlign,
					marker.m_label.m_dAngle,
					ref marker.m_label.m_rectText);
				// The text is measured with the full font for the batch item.
				labelRender.m_rectFTextMeasured = this.lmtgt(marker.m_label.m_strTitleText, marker.m_label.m_font);

				if (marker.m_label.m_shadow != null)
				{
					// Shadow items are added before the label, so they come earlier in the batch
					// list.
					labels.AddRange(marker.m_label.m_shadow.CreateShadowStackItems(labelRender));
				}

				labels.Add(labelRender);

				// The background box is measured with the font scaled to 90 percent, so a size 10
				// font is measured at 9. The box is centred on the point ibimb returns for the
				// label.
				var measureFont = new SharedFont(marker.m_label.m_font, marker.m_label.m_font.Size * 0.9f);
				marker.m_label.m_rectText = this.lmtgt(marker.m_label.m_strTitleText, measureFont);

				var labelCenter = ibimb(labelRender, this.lmtgt);

				var labelRect = new ElvaRo.RenderingDefinitions.RectangleRD(labelCenter.X - marker.m_label.m_rectText.Width / 2.0f, labelCenter.Y - marker.m_label.m_rectText.Height / 2.0f, marker.m_label.m_rectText.Width, marker.m_label.m_rectText.Height);

				// The box is filled now, while the text is drawn later from the batch, so the box
				// lies under its text.
				this.DrawRectFillRotatedBorderedGDI(labelRect, 
					new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f), 
					marker.m_label.m_fill, 
					false,
					ElvaRo.RenderingDefinitions.RectangleRD.Empty, 
					marker.m_label.m_dAngle, 
					ChartExtensions.ToBorderKind(marker.m_label.m_border.m_style),
					(float)marker.m_label.m_border.m_dWidth,
					marker.m_label.m_border.m_color1,
					marker.m_label.m_border.m_color2);
			}
		}
		#endregion
	}
}

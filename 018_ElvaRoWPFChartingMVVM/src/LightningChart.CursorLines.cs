/*
 * Draws the cursor lines of an XY view for one X axis and one depth pass, along with the tracking
 * markers where cursors meet series, and rebuilds each cursor's marker hit rectangles.
 * DrawCursorLine walks the cursors and works out each line's screen X, moving a line that falls in
 * a scale break onto the nearest break edge. For tracking or snapping cursors it solves every
 * eligible series at that X. Block series go through DrawCursorHighlightPointFromBlockSeries, and
 * point line and block series both end in TrackCursorOnSeries. The solvers share a marker list and
 * by-ref change state, which can move the cursor and queue a position-changed callback before the
 * line and markers are drawn.
 */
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
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;

namespace ElvaRo.WPF.ChartingMVVM
{
	public sealed partial class LightningChart
	{
		/// <summary>
		/// Draws every cursor whose X lies in [viewStart, viewEnd] and whose behind flag matches
		/// isBehindSeries, so each cursor is drawn in only one of the two passes. It also rebuilds
		/// each drawn cursor's marker hit rectangles.
		/// </summary>
		// DigitalLineSeries members used here: muahh is the last cursored data index, TryGetPoint gets the point at an index,
		// muahw solves the Y coordinate at an X coordinate; BlockSeriesBase.naucr is its last cursored data index.
		private void DrawCursorLine(Axes.AxisX axisX, double viewStart, double viewEnd, bool isBehindSeries, int barRub)
		{
			// The cursor count is read once here, and the loop below indexes the list with it.
			int iCursorCount = m_viewXY.m_listCursors != null ? m_viewXY.m_listCursors.Count : 0;

            if (iCursorCount < 1)
            {
                return;
            }

			// Anti-aliasing is turned off for all cursor drawing in this call; only the point
			// markers switch it back on temporarily, following their own style setting.
			m_rd.EnableAntiAlias ( false );

            // This shared "no points" result is the default for each series; a series that is
            // never solved keeps this status.
            LineSeriesCoordinateSolveResult ssrtNoResults = new LineSeriesCoordinateSolveResult
            {
                SolveStatus = LineSeriesSolveStatus.NoPointsFound
            };

            // The loop runs from the end of the list to the start, so cursors near index 0 are
            // drawn after later ones and end up on top of them.
            for ( int i = iCursorCount - 1; 0 <= i; i-- )
            {
                LineSeriesCursor cursor = m_viewXY.m_listCursors[ i ];
				// The X range test is inclusive at both ends. Matching m_bBehind against
				// isBehindSeries gives each cursor only one of the two passes.
				if ( !( cursor.m_dXValue < viewStart ) && !( viewEnd < cursor.m_dXValue ) && (cursor.m_bBehind == isBehindSeries) )
				{
					if ( cursor != null )
						cursor.SetSubNodeOwners( m_viewXY );

					// A cursor with no axis object but a valid m_iAssignXAxisIndex is bound to
					// that X axis here. An index of 0 or more that is past the end of the axis
					// list leaves the axis null, and the cursor is then skipped by the axis check
					// below.
					if ( cursor.m_axisX == null && 0 <= cursor.m_iAssignXAxisIndex )
						if ( cursor.m_iAssignXAxisIndex < ( m_viewXY.m_listXAxes != null ? m_viewXY.m_listXAxes.Count : 0 ) )
							cursor.m_axisX = ( m_viewXY.m_listXAxes [ cursor.m_iAssignXAxisIndex ] );

					// Holds the screen points of the tracking markers. It is filled by the series
					// solvers, drawn for point tracking and turned into hit rectangles at the end.
					// A cursor that is hidden or on another axis leaves it empty, which clears its
					// rectangles.
					List<PointInt> listPointShapes = new List<PointInt> ();

					if ( cursor.Visible && cursor.m_axisX == axisX )
					{
						float xCoord = 0.0f;
						float xCoordForCursorLine = 0.0f;
						if ( cursor.m_bDraggedByUser )
							xCoordForCursorLine = cursor.m_axisX.mtyav( cursor.m_dXValue, viewStart, viewEnd );
						else
							xCoordForCursorLine = axisX.mtyav( cursor.m_dXValue, viewStart, viewEnd );
						// xCoord keeps the unadjusted coordinate, and the high-low solvers below
						// use it. xCoordForCursorLine may be moved onto a scale-break edge.
						xCoord = xCoordForCursorLine;

						if ( ChartTools.IsNaN( xCoordForCursorLine ) &&
							// We are in a scale break, place the cursor into the edge of the scale break nearest us.
							cursor.m_axisX.mudds( barRub ) )
						{
							ScaleBreak scb = cursor.m_axisX.mudek( cursor.m_dXValue );
							if ( scb != null )
							{
								// The nearer break edge wins, and ties go to the end. For example,
								// with a break from 10 to 20 and a cursor at 12, |10-12| = 2 is
								// less than |20-12| = 8, so the line is placed at the begin edge.
								if ( Math.Abs( scb.m_dBegin - cursor.m_dXValue ) < Math.Abs( scb.m_dEnd - cursor.m_dXValue ) )
								{
									xCoordForCursorLine = cursor.m_axisX.mtyav( scb.m_dBegin, false, null );
								}
								else
								{
									xCoordForCursorLine = cursor.m_axisX.mtyav( scb.m_dEnd, false, null );

								}
							}
						}
						// If the coordinate is still NaN, the else branch continues to the next
						// cursor. That skips the hit-rectangle rebuild, so the cursor keeps its
						// previous rectangles.
						if ( !ChartTools.IsNaN( xCoordForCursorLine ) )
						{

							// Series solving runs only for the two tracking styles or when
							// snapping is on. A plain cursor goes straight to line drawing.
							if (cursor.m_enumStyle == CursorStyle.HairCrossTracking || cursor.m_enumStyle == CursorStyle.PointTracking || 
								( cursor.m_bSnapToPoints )
								)
							{
								// Find the point new points positions:
								IList<PointLineSeriesBase> listPLS = m_viewXY.GetAllLineSeries();
								RectangleRD rectTemp = m_rd.GetClipRect();
								// The clip is narrowed to the graph area while markers are solved
								// and bars drawn. It is restored on both exits at the end of this
								// block.
								m_rd.SetClipRect( m_viewXY.m_drawRoundGraphRect );

								// These four values are passed by ref through every series solver,
								// so all series of this cursor share one record of whether the
								// cursor X should change and to what value.
								bool bSendCursorPosChangeEvent = false;

								double dCursorPositionXNew = 0.0;
								double dCursorPositionXOld = cursor.m_dXValue;
								double dCursorPositionXDiff = 0.0;

								// Set whenever some series gives an X inside the margins. If it
								// stays false and the line itself is outside the margins, the
								// cursor is skipped.
								bool bSnappedToSomething = false;


								foreach ( PointLineSeriesBase pls in listPLS )
								{
									if ( pls.m_bVisible && pls.m_bEnableCursorTracking && pls.m_axisX == axisX )
									{
										// A null TrackLineSeries predicate tracks every eligible
										// series; otherwise the predicate picks them one by one.
										if ( cursor.TrackLineSeries == null || cursor.TrackLineSeries( pls as ITrackable ) )
										{
											// Starts at the cursor line's coordinate. A successful
											// SolveYValue override replaces it with that result's
											// nearest X.
											float xc = xCoordForCursorLine;
											LineSeriesCoordinateSolveResult ssr = ssrtNoResults;

											//override for specialized line series
											if ( ( cursor?.SolveYValue?.Invoke( pls as ITrackable ) ) is LineSeriesCoordinateSolveResult result )
											{
												ssr = result;
												if ( ssr.SolveStatus == LineSeriesSolveStatus.OK )
													xc = ssr.NearestX;
											}
											else
											{
												//If freeform, there is NO ssr.
												if ( !(pls is FreeformPointLineSeries) )
												{
													if ( pls is HighLowSeriesBase )
													{
														// High-low and progressive single-line series are
														// solved at xCoord. Freeform and any other series
														// keep the "no points" result.
														ssr = ( pls as ISingleLineSeriesSolveResultReturningSeries ).SolveYCoordAtXCoord( xCoord, false );
													}
													else if ( pls is ProgressiveSingleLineSeriesBase )
													{
														ssr = ( pls as ISingleLineSeriesSolveResultReturningSeries ).SolveYCoordAtXCoord( xCoord, false );
													}
												}

											}

											// bSnappedToSomething is set whenever xc lies inside
											// the margins, whatever the solve status of ssr.
											if ( !IsOutSideXMargins( xc ) )
											{
												bSnappedToSomething = true;
												// A fresh digital result is passed because these
												// series are not digital; TrackCursorOnSeries
												// receives both result kinds.
												DigitalLineSeriesCoordinateSolveResult ssrDigital = new DigitalLineSeriesCoordinateSolveResult { SolveStatus = LineSeriesSolveStatus.NoPointsFound };
												TrackCursorOnSeries( axisX, viewStart, viewEnd, cursor, listPointShapes, ref bSendCursorPosChangeEvent, ref dCursorPositionXNew, dCursorPositionXOld, ref dCursorPositionXDiff, pls, pls.m_lineStyle.m_color, ref xc, ref ssr, ref ssrDigital, true );
											}
										}

									}
								}

								// The collection initializer adds the lite line and digital line
								// lists to the sample-data-block list. Every entry is then handled
								// as a BlockSeriesBase.
								MultiList multilist = new MultiList( m_viewXY.m_listSampleDataBlockSeries )
								{
									m_viewXY.m_listLiteLineSeries,
									m_viewXY.m_listDigitalLineSeries
								};

								foreach ( BlockSeriesBase bs in multilist )
								{
									DrawCursorHighlightPointFromBlockSeries( axisX, viewStart, viewEnd, cursor, listPointShapes, xCoordForCursorLine, ref bSendCursorPosChangeEvent, ref dCursorPositionXNew, dCursorPositionXOld, ref dCursorPositionXDiff, bs, true );
								}

								// The cursor moves only if a solver asked for a change and the new
								// X differs from the value before solving.
								if ( bSendCursorPosChangeEvent && dCursorPositionXNew != dCursorPositionXOld )
								{
									cursor.DMXValue( dCursorPositionXNew );
									if ( m_qDelegateEventsAfterDraw != null )
									{
										// The after-draw queue is locked while the cursor adds its
										// position-changed callback with the new X.
										lock ( m_qDelegateEventsAfterDraw )
										{
											cursor.AddPositionChangedCallback( m_qDelegateEventsAfterDraw, dCursorPositionXNew );
										}
									}
								}

								// High-low series are solved again here. This pass draws
								// hair-cross bars directly and adds marker points itself instead
								// of going through TrackCursorOnSeries.
								IList<HighLowSeriesBase> hls = m_viewXY.GetAllHighLowSeries();
								foreach ( HighLowSeriesBase hl in hls )
								{
									if ( hl.m_bVisible && hl.m_bEnableCursorTracking && hl.m_axisX == axisX )
									{
										float cp = xCoordForCursorLine;
										var sshl = hl as ISingleLineSeriesSolveResultReturningSeries;
										LineSeriesCoordinateSolveResult ssrhl = ssrtNoResults;

										if ( ( cursor?.SolveYValue?.Invoke( hl ) ) is LineSeriesCoordinateSolveResult result )
										{
											ssrhl = result;
											if ( ssrhl.SolveStatus == LineSeriesSolveStatus.OK )
												cp = ssrhl.NearestX;
										}
										else
											ssrhl = sshl.SolveYCoordAtXCoord( xCoord, false );


										if ( ssrhl.SolveStatus == LineSeriesSolveStatus.OK )
										{
											// With snapping, the marker moves to the nearest
											// sample X. Without snapping, a result with exactly
											// one point sets the flag, and CalculateYCoordinate
											// then fills yCenter and yTop, which replace the
											// solved top and bottom below.
											bool bSnapToAdjacentValueIFLessOrEqualHalfDistanceFromPoint = false;
											if ( cursor.m_bSnapToPoints )
											{
												cp = ssrhl.NearestX;
											}
											else if ( ssrhl.PointCount == 1 )
											{
												bSnapToAdjacentValueIFLessOrEqualHalfDistanceFromPoint = true;
											}
											if ( !IsOutSideXMargins( cp ) )
											{
												bSnappedToSomething = true;
												float yCenter = 0.0f;
												float yTop = 0.0f;
												// cp is passed by ref, so CalculateYCoordinate may
												// change the X used for the markers.
												hl.CalculateYCoordinate( ref cp, ssrhl, bSnapToAdjacentValueIFLessOrEqualHalfDistanceFromPoint, ref yCenter, ref yTop, viewStart, viewEnd );

												// Cursor style: Hair cross tracking:
												if ( cursor.m_enumStyle == CursorStyle.HairCrossTracking )
												{
													// Cursor position
													float fLineWidth = 1.0f;
													// A thin hair cross is always 1 pixel wide.
													// Otherwise it uses the cursor's line width, and the
													// bar is centred on the Y by subtracting half the
													// width.
													float yCoord = 0.0f;
													if ( cursor.m_bThinHairCross )
														fLineWidth = 1.0f;
													else
														fLineWidth = ( float ) cursor.m_lineStyle.m_dWidth;

													ColorRD cHairColor;
													if ( cursor.m_bHairCrossColorMixing )
													{
														// Mixes the cursor color with the series color at
														// weight 40.0 so each series gets its own bar tint.
														cHairColor = cursor.m_lineStyle.m_color.CalculateGradient( hl.m_lineStyle.m_color, 40.0 );
													}
													else
													{
														cHairColor = cursor.m_lineStyle.m_color;
													}

													// Area series mode:
													if ( hl is AreaSeries )
													{
														// An area series gets only a top bar. For example,
														// with width 3 and yTop 100, the bar covers 98.5 to
														// 101.5.
														if ( bSnapToAdjacentValueIFLessOrEqualHalfDistanceFromPoint )
														{
															if ( cursor.m_bThinHairCross )
																yCoord = yTop;
															else
																yCoord = yTop - fLineWidth / 2.0f;
														}
														else
														{
															if ( cursor.m_bThinHairCross )
																yCoord = ssrhl.CoordTop;
															else
																yCoord = ssrhl.CoordTop - fLineWidth / 2.0f;
														}

														// The bar spans the plot width from the left margin
														// to the client width minus the right margin.
														RectangleRD rectTo = new RectangleRD( m_viewXY.m_iMarginLeft,
														   yCoord,
														   m_iClientSizeW - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight,
														   fLineWidth );

														m_rd.DrawRect( rectTo, cHairColor );
													}
													else
													{
														// Render top bar
														if ( bSnapToAdjacentValueIFLessOrEqualHalfDistanceFromPoint )
														{
															// Other high-low series get a top bar here and a
															// bottom bar below. The bottom bar reuses the same
															// rectangle with only Y changed.
															if ( cursor.m_bThinHairCross )
																yCoord = yTop;
															else
																yCoord = yTop - fLineWidth / 2.0f;
														}
														else
														{
															if ( cursor.m_bThinHairCross )
																yCoord = ssrhl.CoordTop;
															else
																yCoord = ssrhl.CoordTop - fLineWidth / 2.0f;
														}

														RectangleRD rectTo = new RectangleRD( m_viewXY.m_iMarginLeft,
														   yCoord,
														   m_iClientSizeW - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight,
														   fLineWidth );


														m_rd.DrawRect( rectTo, cHairColor );
														// Render bottom bar
														if ( bSnapToAdjacentValueIFLessOrEqualHalfDistanceFromPoint )
														{
															// In the one-point case the bottom bar sits at
															// yCenter from CalculateYCoordinate; otherwise it
															// sits at the solved bottom coordinate.
															if ( cursor.m_bThinHairCross )
																yCoord = yCenter;
															else
																yCoord = yCenter - fLineWidth / 2.0f;
														}
														else
														{
															if ( cursor.m_bThinHairCross )
																yCoord = ssrhl.CoordBottom;
															else
																yCoord = ssrhl.CoordBottom - fLineWidth / 2.0f;
														}

														rectTo.Y = yCoord;

														m_rd.DrawRect( rectTo, cHairColor );
													}
												}
												else if ( cursor.m_enumStyle == CursorStyle.PointTracking )
												{
													// A HighLowSeries adds a lower marker first, at
													// yCenter or the solved bottom. Every high-low
													// series then adds a top marker.
													float yPointTrack = ssrhl.CoordBottom;
													// HighLow series: Add a point up so that the high low series point and the other point are both visible.
													if ( hl is HighLowSeries )
													{
														if ( bSnapToAdjacentValueIFLessOrEqualHalfDistanceFromPoint )
															yPointTrack = yCenter;
														listPointShapes.Add( new PointInt( ( int ) ( cp ), ( int ) yPointTrack ) );
													}
													if ( bSnapToAdjacentValueIFLessOrEqualHalfDistanceFromPoint )
														yPointTrack = yTop;
													else
														yPointTrack = ssrhl.CoordTop;

													listPointShapes.Add( new PointInt( ( int ) ( cp ), ( int ) yPointTrack ) );

												}

											}
										}

									}
								}
								// The clip is restored on both paths. Only a cursor with no
								// snapped series and a line outside the margins is skipped, and
								// that skip leaves its hit rectangles unchanged.
								if ( bSnappedToSomething || !IsOutSideXMargins( xCoordForCursorLine ) )
								{
									m_rd.SetClipRect( rectTemp );
								}
								else
								{
									m_rd.SetClipRect( rectTemp );
									continue;
								}
							}

							// Calculate cursor line rectangle.
							int iTop, iHeight;
							// A full-height cursor spans the whole client height; otherwise it
							// spans from the top margin over the graph area's height.
							iTop = 0;
							iHeight = m_iClientSizeH;
							if ( !cursor.m_bFullHeight )
							{
								iTop = m_viewXY.m_iMarginTop;
								iHeight = ( int ) ( m_viewXY.m_drawRoundGraphRect.Height );
							}

							// Gives the line rectangle's left edge, so the line is centred on the
							// coordinate. For example, x 100.2 with width 3 gives 99.2 before
							// rounding, and the centre line is drawn at x0 + 1.5.
							float x0 = MathRoutines.RoundToInt( xCoordForCursorLine - cursor.m_lineStyle.m_dWidth / 2.0 + 0.5 );
							cursor.m_rectArea = new RectangleRD ( x0, iTop, ( float ) cursor.m_lineStyle.m_dWidth, iHeight );

							if ( cursor.m_pointStyle.m_enumShape == Shape.Bitmap )
							{
								// A bitmap marker's texture is created when it has no index yet or
								// when the renderer reports it disposed.
								if ( cursor.m_pointStyle.m_iBitmapResourceIndex < 0 || m_rd.IsTextureDisposed( cursor.m_pointStyle.m_iBitmapResourceIndex ) )
								{
									cursor.m_pointStyle.m_iBitmapResourceIndex = m_rd.CreateTexture( cursor.m_pointStyle.m_renderingBitmap, cursor.m_pointStyle.m_iBitmapAlphaLevel );
								}
							}


							// Draw cursor line
							if ( cursor.IsHighlighted() )
							{
								ColorRD color = cursor.m_lineStyle.m_color;
								if ( cursor.m_mouseHighlight == Highlight.Simple )
								{
									color = cursor.m_lineStyle.m_color.CalculateGradient( ColorRD.FromArgb( cursor.m_lineStyle.m_color.A, ColorRD.White ), 50 );
								}
								else if ( cursor.m_mouseHighlight == Highlight.Blink )
								{
									m_iActiveEffectCount++;
									color = cursor.m_lineStyle.m_color.CalculateGradient( m_colorBlinkGradient, 50 );
								}

								float xCenterForCursorLine = ( float ) ( cursor.m_rectArea.Left + ( cursor.m_lineStyle.m_dWidth / 2d ) );
								// Builds a vertical segment at the line centre from the top to the
								// bottom of m_rectArea. cursor.m_dd is passed by ref, so each
								// cursor keeps and updates its own draw data across frames.
								m_rd.MakeLineDrawData( LineDrawDataType.Undefined, ref cursor.m_dd, (new PointFloat [] { new PointFloat ( xCenterForCursorLine, cursor.m_rectArea.Top ), new PointFloat ( xCenterForCursorLine, cursor.m_rectArea.Bottom ) }).ToRenderingType(),
													   true, ( float ) cursor.m_lineStyle.m_dWidth, (( LinePattern ) cursor.m_lineStyle.m_enumPattern).ToRenderingType(), cursor.m_lineStyle.m_iPatternScale, (( LineAntialias ) cursor.m_lineStyle.m_enumAntiAliasing).ToRenderingType(), color.ToArgb(), cursor.m_lineStyle.m_enumJointMitering );
								m_rd.DrawWithDrawData( cursor.m_dd );
								// Mouse hovering highlight

								if ( cursor.m_enumStyle == CursorStyle.PointTracking )
								{
									RectangleRD rectTempClip = m_rd.GetClipRect();
									m_rd.SetClipRect( m_viewXY.m_drawRoundGraphRect );
									// The marker colors are saved, lightened for the highlight,
									// and restored after drawing. The lightening must happen
									// before ToPointShapeData reads the style, and the restore
									// keeps the highlight out of the cursor's stored style.
									ColorRD cTempC1 = cursor.m_pointStyle.m_color1RD;
									ColorRD cTempC2 = cursor.m_pointStyle.m_color2RD;
									ColorRD cTempC3 = cursor.m_pointStyle.m_color3RD;
									ColorRD cTempB = cursor.m_pointStyle.m_colorBorderRD;
									ColorRD cTempN = cursor.m_pointStyle.m_colorBitmapImageTintRD;

									cursor.m_pointStyle.m_color1RD = cursor.m_pointStyle.m_color1RD.CalculateGradient( ColorRD.FromArgb( cursor.m_pointStyle.m_color1RD.A, ColorRD.White ), 50 );
									cursor.m_pointStyle.m_color2RD = cursor.m_pointStyle.m_color2RD.CalculateGradient( ColorRD.FromArgb( cursor.m_pointStyle.m_color2RD.A, ColorRD.White ), 50 );
									cursor.m_pointStyle.m_color3RD = cursor.m_pointStyle.m_color3RD.CalculateGradient( ColorRD.FromArgb( cursor.m_pointStyle.m_color3RD.A, ColorRD.White ), 50 );
									cursor.m_pointStyle.m_colorBorderRD = cursor.m_pointStyle.m_colorBorderRD.CalculateGradient( ColorRD.FromArgb( cursor.m_pointStyle.m_colorBorderRD.A, ColorRD.White ), 50 );
									cursor.m_pointStyle.m_colorBitmapImageTintRD = ColorRD.Gray;

									// Anti-aliasing is switched to the marker style's setting only
									// if it differs from the current state, and it is switched
									// back afterwards.
									bool bWasAA = m_rd.AntiAliasActive();
									if ( bWasAA != cursor.m_pointStyle.m_bAntialiasing )
										m_rd.EnableAntiAlias( cursor.m_pointStyle.m_bAntialiasing );

									DrawData dd = null;

									PointShapeData pointShapeData = ElvaRo.Common.InternalExtensions.InternalExtensions.ToPointShapeData(cursor.m_pointStyle);

									// One DrawData is reused for every marker. The first update
									// builds it, and later updates are flagged as position-only
									// changes. It is disposed once after the loop.
									foreach ( PointInt pi in listPointShapes )
									{
										m_rd.UpdatePointShapeDrawData( ref dd, pi.X, pi.Y, pointShapeData );
										m_rd.DrawWithDrawData( dd );
										pointShapeData.OnlyPositionChanged = true;
										pointShapeData.position2D.X = pi.X;
										pointShapeData.position2D.Y = pi.Y;
									}
									DrawData.Dispose( dd );

									if ( bWasAA != cursor.m_pointStyle.m_bAntialiasing )
										m_rd.EnableAntiAlias( bWasAA );

									cursor.m_pointStyle.m_color1RD = ( cTempC1 ); ;
									cursor.m_pointStyle.m_color2RD = ( cTempC2 ); ;
									cursor.m_pointStyle.m_color3RD = ( cTempC3 ); ;
									cursor.m_pointStyle.m_colorBorderRD = ( cTempB ); ;
									cursor.m_pointStyle.m_colorBitmapImageTintRD = ( cTempN ); ;

									m_rd.SetClipRect( rectTempClip );
								}

							}
							else
							{
								// No mouse hover
								float xCenterForCursorLine = ( float ) ( cursor.m_rectArea.Left + ( cursor.m_lineStyle.m_dWidth / 2d ) );
								// Without a highlight, the line uses its own color and the markers
								// keep their style colors unchanged.
								m_rd.MakeLineDrawData( LineDrawDataType.Undefined, ref cursor.m_dd, (new PointFloat [] { new PointFloat ( xCenterForCursorLine, cursor.m_rectArea.Top ), new PointFloat ( xCenterForCursorLine, cursor.m_rectArea.Bottom ) }).ToRenderingType(),
													   true, ( float ) cursor.m_lineStyle.m_dWidth, (( LinePattern ) cursor.m_lineStyle.m_enumPattern).ToRenderingType(), cursor.m_lineStyle.m_iPatternScale, (( LineAntialias ) cursor.m_lineStyle.m_enumAntiAliasing).ToRenderingType(), cursor.m_lineStyle.m_color.ToArgb(), cursor.m_lineStyle.m_enumJointMitering );
								m_rd.DrawWithDrawData( cursor.m_dd );

								if ( cursor.m_enumStyle == CursorStyle.PointTracking )
								{
									RectangleRD rectTempClip = m_rd.GetClipRect();
									m_rd.SetClipRect( m_viewXY.m_drawRoundGraphRect );


									bool bWasAA = m_rd.AntiAliasActive();
									if ( bWasAA != cursor.m_pointStyle.m_bAntialiasing )
										m_rd.EnableAntiAlias( cursor.m_pointStyle.m_bAntialiasing );

									DrawData dd = null;

									PointShapeData pointShapeData = ElvaRo.Common.InternalExtensions.InternalExtensions.ToPointShapeData(cursor.m_pointStyle);

									foreach ( PointInt pi in listPointShapes )
									{
										m_rd.UpdatePointShapeDrawData( ref dd, pi.X, pi.Y, pointShapeData );
										m_rd.DrawWithDrawData( dd );
										pointShapeData.OnlyPositionChanged = true;
										pointShapeData.position2D.X = pi.X;
										pointShapeData.position2D.Y = pi.Y;
									}

									DrawData.Dispose( dd );

									if ( bWasAA != cursor.m_pointStyle.m_bAntialiasing )
										m_rd.EnableAntiAlias( bWasAA );

									m_rd.SetClipRect( rectTempClip );
								}
							}

						}
						else
						{
							// Reached when the coordinate is NaN even after any scale-break
							// adjustment.
							continue;
						}
					}

					// Update point shape rectangles:
					cursor.m_listTrackPointRectangles.Clear();

					// Each rectangle is the marker size grown by the border on every side, centred
					// on the point. For example, width 10, height 8 and border 1 at (50,40) give x
					// 44, y 35, w 12, h 10.
					float fBorderThickness = ( float ) ( cursor.m_pointStyle.m_dBorderWidth );
					foreach ( PointInt p in listPointShapes )
					{
						RectangleRD rect;
						if ( cursor.m_pointStyle.m_enumShape == Shape.Flag || cursor.m_pointStyle.m_enumShape == Shape.FlagLightning )
						{
							// Allow for TOTAL height of trailing flag to be 1/2 specified height.
							float vertFlagTailCoord = ( float ) ( -( cursor.m_pointStyle.m_dHeight / 2 ) );
							// A flag's box is shifted right by half the width plus half the body
							// thickness and up by half the height. With body 2 and the values
							// above, this gives x 50 and y 31.
							float flagTailWidthAndXCoordAdjust = ( float ) ( ( cursor.m_pointStyle.m_dWidth / 2 ) + ( cursor.m_pointStyle.m_dBodyThickness / 2 ) );
							rect = new RectangleRD( ( float ) ( p.X - cursor.m_pointStyle.m_dWidth / 2 - fBorderThickness + flagTailWidthAndXCoordAdjust ), ( float ) ( p.Y - cursor.m_pointStyle.m_dHeight / 2 - fBorderThickness + vertFlagTailCoord ), ( float ) ( cursor.m_pointStyle.m_dWidth + 2 * fBorderThickness ), ( float ) ( cursor.m_pointStyle.m_dHeight + 2 * fBorderThickness ) );
						}
						else
						{
							rect = new RectangleRD( ( float ) ( p.X - cursor.m_pointStyle.m_dWidth / 2 - fBorderThickness ), ( float ) ( p.Y - cursor.m_pointStyle.m_dHeight / 2 - fBorderThickness ), ( float ) ( cursor.m_pointStyle.m_dWidth + 2 * fBorderThickness ), ( float ) ( cursor.m_pointStyle.m_dHeight + 2 * fBorderThickness ) );
						}
						cursor.m_listTrackPointRectangles.Add( rect );
					}
				}
			}
		}

		/// <summary>
		/// Solves one block series at the cursor's X value, picks a sample, then hands both result
		/// kinds to TrackCursorOnSeries. The by-ref values are the caller's shared change state,
		/// passed in as new X, old X and difference.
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
			// A series that is hidden, not tracking, or on another X axis is ignored entirely.
			if ( srsxy.m_bVisible && srsxy.m_bEnableCursorTracking && srsxy.m_axisX == axisX )
			{
				float xc = nCoordX;
				LineSeriesCoordinateSolveResult ssr = new LineSeriesCoordinateSolveResult {
					SolveStatus = LineSeriesSolveStatus.NoPointsFound
				};
				DigitalLineSeriesCoordinateSolveResult ssrDigital = new DigitalLineSeriesCoordinateSolveResult {
					SolveStatus = LineSeriesSolveStatus.NoPointsFound
				};

				// Receives the point read back from the series at the chosen index.
				PointDouble2D PointDouble2D;

				// When a last cursored index exists and snapping is on, value solving is skipped.
				// Both results stay "no points", so the coordinate solve below is used.
				if ( srsxy.naucr >= 0 && cur.m_bSnapToPoints )
				{
					// Cursor must move from a sample to another.
				}
				else
				{
					if ( srsxy is DigitalLineSeries )
					{
						var dls = srsxy as DigitalLineSeries;
						// The series is solved by the cur's X value, not by its screen
						// coordinate.
						DigitalLineSeriesValueSolveResult curveSSR = dls.SolveYValueAtXValue( cur.m_dXValue );
						if ( curveSSR.SolveStatus == LineSeriesSolveStatus.OK )
						{
							dls.muahh = curveSSR.NearestDataPointIndex;

							// Solve snap to end
							if ( cur.m_bSnapToPoints )
							{
								// With snapping, the nearest sample itself is the target.
								ssrDigital.MinIndex = curveSSR.NearestDataPointIndex;
							}
							else
							{
								// Solve snap to closest
								if ( cur.m_dXValue < curveSSR.NearestX )
								{
									// A cur left of the nearest sample targets the previous
									// sample, clamped at index 0.
									ssrDigital.MinIndex = ( 0 < curveSSR.NearestDataPointIndex ? curveSSR.NearestDataPointIndex - 1 : 0 );
								}
								else
								{
									// A cursor at or right of the nearest sample targets that
									// sample. For example, with nearest index 5 at X 3.0, a cursor
									// at 2.8 targets index 4 and a cursor at 3.2 targets index 5.
									ssrDigital.MinIndex = curveSSR.NearestDataPointIndex;
								}
							}

							// Marks the result as covering exactly one sample.
							ssrDigital.PointCount = 1;

							// Finally solve y and x coords.
							int iBlockIndex = dls.m_iStartBlockIndexForAllData;
							// The block index and sample index are read-position state that
							// TryGetPoint takes by ref, starting from the first block for all
							// data.
							int iIndex0 = dls.m_aSampleIndex [ iBlockIndex ];
							// Points are read with limiting whenever segment or stack-segment Y
							// limiting is enabled.
							bool bLimit = ( ( dls.m_eLimitYToSegment != LimitYToSegment.None ) || dls.m_bLimitYToStackSegment );
							if ( ssrDigital.MinIndex == curveSSR.NearestDataPointIndex )
							{
								// Snap to this point
								if ( dls.TryGetPoint( ssrDigital.MinIndex, ref iBlockIndex, ref iIndex0, out PointDouble2D, bLimit, false ) )
								{
									// For the nearest sample, Y comes from the solved YMin; for
									// the previous sample, it comes from that point's own Y. In
									// both cases the series offset is added before converting to a
									// coordinate.
									ssrDigital.CoordTop = ssrDigital.CoordBottom = dls.m_axisY.ValueToCoordNonDPI( curveSSR.YMin + dls.m_dOffset );
									ssrDigital.NearestX = axisX.mtyav( PointDouble2D.m_X, viewStart, viewEnd );
								}
							}
							else
							{
								// Snap to the end point
								PointDouble2D pointEnd;
								if ( dls.TryGetPoint( ssrDigital.MinIndex, ref iBlockIndex, ref iIndex0, out pointEnd, bLimit, false ) )
								{
									ssrDigital.CoordTop = ssrDigital.CoordBottom = dls.m_axisY.ValueToCoordNonDPI( pointEnd.m_Y + dls.m_dOffset );
									ssrDigital.NearestX = axisX.mtyav( pointEnd.m_X, viewStart, viewEnd );
								}
							}

							// Status OK
							ssrDigital.SolveStatus = LineSeriesSolveStatus.OK;
						}
					}
					else
					{
						// Non-digital block series have no snap-to-end branch and always choose
						// the nearest or the previous sample.
						LineSeriesValueSolveResult curveSSR = srsxy.SolveYValueAtXValue ( cur.m_dXValue );
						if ( curveSSR.SolveStatus == LineSeriesSolveStatus.OK )
						{
							srsxy.naucr = curveSSR.NearestDataPointIndex;

							// Solve snap to closest
							if ( cur.m_dXValue < curveSSR.NearestX )
							{
								ssr.MinIndex = (0 < curveSSR.NearestDataPointIndex ? curveSSR.NearestDataPointIndex - 1 : 0);
							}
							else
							{
								ssr.MinIndex = curveSSR.NearestDataPointIndex;
							}

							ssr.PointCount = 1;

							// Finally solve y and x coords.
							if ( ssr.MinIndex == curveSSR.NearestDataPointIndex )
							{
								// Snap to this point
								srsxy.TryGetPoint ( ssr.MinIndex, out PointDouble2D );
								// Top and bottom are set to the same value, so the result
								// describes a single point.
								ssr.CoordTop = ssr.CoordBottom = srsxy.m_axisY.ValueToCoordNonDPI( curveSSR.YMin + srsxy.m_dOffset );
								ssr.NearestX = axisX.mtyav( PointDouble2D.m_X, viewStart, viewEnd );
							}
							else
							{
								// Snap to the end point
								PointDouble2D pointEnd;
								srsxy.TryGetPoint ( ssr.MinIndex, out pointEnd );
								ssr.CoordTop = ssr.CoordBottom = srsxy.m_axisY.ValueToCoordNonDPI( pointEnd.m_Y + srsxy.m_dOffset );
								ssr.NearestX = axisX.mtyav( pointEnd.m_X, viewStart, viewEnd );
							}

							// Status OK
							ssr.SolveStatus = LineSeriesSolveStatus.OK;
						}
					}
				}
				// The coordinate solve at nCoordX is used only when the value solve did not
				// succeed for this series' kind, or was skipped.
				if ( !(srsxy is DigitalLineSeries ? ssrDigital.SolveStatus == LineSeriesSolveStatus.OK : ssr.SolveStatus == LineSeriesSolveStatus.OK) )
				{
					// Get what is in the cursorposition or mere
					if ( srsxy is DigitalLineSeries )
						ssrDigital = ( srsxy as DigitalLineSeries ).muahw ( nCoordX, false );
					else
						ssr = srsxy.muahw ( nCoordX, -1 , false );

				}
				// Only the result matching the series kind carries data; the other one stays "no
				// points". xc is the cursor line's coordinate passed in.
				TrackCursorOnSeries( axisX, viewStart, viewEnd, cur, listPoints, ref valueUpdated, ref lastUpdatedValue, originalValue, ref oldestValue, srsxy, srsxy.m_color, ref xc, ref ssr, ref ssrDigital, validateCursor );

			}


		}
	}
}

// Out of the build: first-commit method bodies of LanneRen.LineSeriesDrawData.cs replaced by 016's (method-level join), kept verbatim.
// Each is a rewrite on members declared nowhere; the built method of the same name takes 016's body.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.TextFormatting;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Drawing;
using System.Windows.Shell;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Views;

namespace ElvaRo.WPF.ChartingMVVM
{
	public sealed partial class LightningChart
	{
			// amxye (first commit)
        private void amxye( PointLineSeriesBase series, int dataIndex, double xMin, double xMax, double position, int sweepPageCount, bool forceRefresh )
		{
            // Builds or shifts the line, point and error-bar geometry of a point-line series for
            // one data index. ancsv is reset before ancxa so a value left from a previous call
            // cannot skip this draw.
            series.m_bCancelRendering = false;
            series.ancxa(ref series.m_bCancelRendering);
			if ( series.m_bCancelRendering )
			{
				return;
			}
			if ( m_rd == null )
			{
				return;
			}

			// A negative assigned axis index means unassigned; return quietly before the axis
			// checks that would throw.
			if ( series.m_iAssignXAxisIndex < 0 || series.m_iAssignYAxisIndex < 0 )
			{
				return;
			}

			if ( !series.ancws( m_viewXY ) )
			{
				series.SetSubNodeOwners( m_viewXY );
			}

			// A failed axis check throws instead of returning, unlike the null-axis cases below.
			if ( !m_viewXY.CheckAndUpdateSeriesXAxis( series ) )
			{
				throw new ChartException( this, MessageType.InvalidAxisIndexForSeries, tastd.anfys(77614), false );
			}

			AxisX axisX = series.m_axisX;

			if ( axisX == null || series.m_iAssignXAxisIndex < 0 )
			{
				return;
			}

			if ( !m_viewXY.CheckAndUpdateSeriesYAxis( series ) )
			{
				throw new ChartException( this, MessageType.InvalidAxisIndexForSeries, tastd.anfys(77676), false );
			}

			if ( series.m_axisY == null || series.m_iAssignYAxisIndex < 0 )
			{
				return;
			}
			// amyna is only set further down, when a line object comes back with a different
			// render type than the objects already stored; clearing it here makes the free happen
			// once.
			if(series.amyna)
			{
				series.amyna = false;
				series.FreeDrawData( false );
			}

			bool updateMain = false;
			bool updateSecondary = false;
			bool shiftRequired = false;
			PointLineSeries pointLineSeries = null;
            FreeformPointLineSeries freeformSeries = null;
            bool errorBarsVisible = false;
			if ( series is PointLineSeries )
			{
				pointLineSeries = series as PointLineSeries;
				errorBarsVisible = pointLineSeries.m_errorBarSettings.m_bShowXError || pointLineSeries.m_errorBarSettings.m_bShowYError;
			}
            else if (series is FreeformPointLineSeries)
            {
                freeformSeries = series as FreeformPointLineSeries;
                errorBarsVisible = freeformSeries.m_errorBarSettings.m_bShowXError || freeformSeries.m_errorBarSettings.m_bShowYError;

            }

            // A forced refresh only marks the primary data as changed, and only when anfhz is not
            // negative.
            if ( forceRefresh && dataIndex == 0 && axisX.mudcr >= 0 )
			{
				series.m_aHasPointsChangedSinceLastDrawdataUpdate[ dataIndex ] = true;
			}
			if ( series.m_aHasPointsChangedSinceLastDrawdataUpdate[ dataIndex ] )
			{
				if ( dataIndex == 0 )
				{
					updateMain = true;
				}
				else
				{
					updateSecondary = true;
				}

				// The changed flag is consumed here, so the next call rebuilds only if points
				// change again.
				series.m_aHasPointsChangedSinceLastDrawdataUpdate[ dataIndex ] = false;
			}

			// Captures updateMain before the empty-geometry and xMax checks can set it, so the
			// scroll branch below can tell real data changes from a plain shift.
			bool dataChanged = updateMain;
            if(axisX.m_enumScrollMode == XAxisScrollMode.Scrolling)
            {
                if(axisX.ScrollPosition != 0)
                {
                    m_rd.ChangeGeometryShader();
                }
            }
            int lineIndex = series.anckg();

			// && binds tighter than ||: a rebuild is forced when the line is visible with no line
			// objects, or the points are visible with no point objects.
			if ( series.m_bLineVisible && series.m_ddLineList0 != null && series.m_ddLineList0[ lineIndex ].amzoq.Count == 0
				|| series.m_bPointsVisible && series.m_ddPointsList0 != null && series.m_ddPointsList0[ lineIndex ].amzoq.Count == 0 )
			{
				updateMain = true;
			}

            // Fires when xMax has moved since the last draw for the line, the points or, for
            // PointLineSeries only, the error bars; the first term is line-visible AND xMax
            // changed.
            if (series.m_bLineVisible && xMax != series.ancsm || ((series.m_bPointsVisible && xMax != series.ancsn) || (errorBarsVisible && pointLineSeries != null && xMax != pointLineSeries.ancrn && (series.m_iLinePreviousUpdateLastSampleIndex < series.m_iPointCount - 1) && axisX.mudct)))
            {
                if (axisX.m_enumScrollMode == XAxisScrollMode.Scrolling)
                {
                    if (series.ancdi)
                    {
                        shiftRequired = true;
                        updateMain = true;
                        series.ancdi = false;
                    }
                    else
                    {
                        if ((series.m_iLinePreviousUpdateLastSampleIndex < series.m_iPointCount - 1 && series.m_bLineVisible)
                            || (series.m_iPointsPreviousUpdateLastSampleIndex < series.m_iPointCount - 1 && series.m_bPointsVisible))
                        {
                            // Remove old points
                            if (!dataChanged)
                            {
                                shiftRequired = true;
                                updateMain = true;
                            }
                        }
                    }
                }
            }


            // The Y axis must be in the view's list in every layout; the layered layout then draws
            // every series into slot 0.
            int yAxisIndex = m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes.IndexOf( series.m_axisY ) : -1;

			if ( yAxisIndex < 0 )
			{
				return;
			}
			YAxesLayout yAxesLayout = YAxesLayout.Layered;
			if ( m_viewXY.m_axisLayout != null )
			{
				yAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
			}
			if ( yAxesLayout == YAxesLayout.Layered )
			{
				yAxisIndex = 0;
			}

			float pixelOffset = 0;
			double xValue = 0.0d;
			// Saved before VisibleXMin is overwritten at the end of this method; the shift from
			// the visible range below needs the old minimum.
			double previousXMin = series.m_stat.VisibleXMin;

			if ( errorBarsVisible )
			{
                // 0 keeps existing bars, 1 means the primary list is empty, 2 the secondary list.
                int clearMode = 0;

				pointLineSeries = series as PointLineSeries;
                freeformSeries = series as FreeformPointLineSeries;

				if ( ( dataIndex == 0 && updateMain ) || ( dataIndex == 1 && updateSecondary ) )
				{
					if ( pointLineSeries != null )
					{
                        xValue = pointLineSeries.ancrl;
                        if (dataIndex == 0)
                        {
                            if(pointLineSeries.ancgf.Count == 0)
                            {
                                clearMode = 1;
                            }
                        }
                        else if (pointLineSeries.m_ddLineList1.Count == 0)
                        {
                            clearMode = 2;
                        }
					}
                    else if(freeformSeries != null)
                    {
                        // Zero keeps the double.MinValue guard below from blocking freeform
                        // series.
                        xValue = 0;
                        if (dataIndex == 0)
                        {
                            if (freeformSeries.ancgf.Count == 0)
                            {
                                clearMode = 1;
                            }
                        }
                        else if (freeformSeries.m_ddLineList1.Count == 0)
                        {
                            clearMode = 2;
                        }
                    }
					// Recompute pixel positions
					if ( axisX.mudct && xValue != double.MinValue )
					{
                        if (pointLineSeries != null)
                        {
                            // Pixel distance between the last stored xMax and the new one, e.g.
                            // 320 and 300 give 20; the existing bars are moved by it before new
                            // ones are added.
                            float xOffset = axisX.mtyav(pointLineSeries.ancrn, false) - axisX.mtyav(xMax, false);
                            // The list is copied before Clear so angdb still gets every piece;
                            // afterwards the list holds only the single object it returns.
                            global::ElvaRo.RenderingEngine.DrawData errorBars = m_rd.ShiftDataX(new List<global::ElvaRo.RenderingEngine.DrawData>(pointLineSeries.ancgf), xOffset);
                            pointLineSeries.ancgf.Clear();
                            pointLineSeries.ancgf.Add(errorBars);

                            global::ElvaRo.RenderingEngine.DrawData errorBarsHi = m_rd.ShiftDataX(new List<global::ElvaRo.RenderingEngine.DrawData>(pointLineSeries.ancgh), xOffset);
                            pointLineSeries.ancgh.Clear();
                            pointLineSeries.ancgh.Add(errorBarsHi);
                        }
                        else if (freeformSeries != null)
                        {
                            // Freeform series move error bars with a zero offset, and never store
                            // ancrn, so they are not shifted with the scroll.
                            global::ElvaRo.RenderingEngine.DrawData errorBars = m_rd.ShiftDataX(new List<global::ElvaRo.RenderingEngine.DrawData>(freeformSeries.ancgf), 0);
                            freeformSeries.ancgf.Clear();
                            freeformSeries.ancgf.Add(errorBars);

                            global::ElvaRo.RenderingEngine.DrawData errorBarsHi = m_rd.ShiftDataX(new List<global::ElvaRo.RenderingEngine.DrawData>(freeformSeries.ancgh), 0);
                            freeformSeries.ancgh.Clear();
                            freeformSeries.ancgh.Add(errorBarsHi);
                        }
					}
					amxys( series, xMin, xMax, dataIndex, position, yAxisIndex, clearMode );
				}
				else
				{
					float errorBarOffset;

					if ( series.m_bLineVisible )
					{
						// Without a data update the bars follow the line's last xMax when the line
						// is shown, otherwise the points' last xMax.
						xValue = series.ancte;
						errorBarOffset = axisX.mtyav(series.ancsm, false) - axisX.mtyav(xMax, false);
					}
					else
					{
						xValue = series.m_dPointsPreviousUpdateLastPointX;
						errorBarOffset = axisX.mtyav(series.ancsn, false) - axisX.mtyav(xMax, false);
					}

					if ( axisX.mudct && xValue != double.MinValue )
					{
                        if (pointLineSeries != null)
                        {
                            global::ElvaRo.RenderingEngine.DrawData errorBars = m_rd.ShiftDataX(new List<global::ElvaRo.RenderingEngine.DrawData>(pointLineSeries.ancgf), errorBarOffset);
                            pointLineSeries.ancgf.Clear();
                            pointLineSeries.ancgf.Add(errorBars);

                            global::ElvaRo.RenderingEngine.DrawData errorBarsHi = m_rd.ShiftDataX(new List<global::ElvaRo.RenderingEngine.DrawData>(pointLineSeries.ancgh), errorBarOffset);
                            pointLineSeries.ancgh.Clear();
                            pointLineSeries.ancgh.Add(errorBarsHi);
                        }
                        else if (freeformSeries != null)
                        {
                            global::ElvaRo.RenderingEngine.DrawData errorBars = m_rd.ShiftDataX(new List<global::ElvaRo.RenderingEngine.DrawData>(freeformSeries.ancgf), errorBarOffset);
                            freeformSeries.ancgf.Clear();
                            freeformSeries.ancgf.Add(errorBars);

                            global::ElvaRo.RenderingEngine.DrawData errorBarsHi = m_rd.ShiftDataX(new List<global::ElvaRo.RenderingEngine.DrawData>(freeformSeries.ancgh), errorBarOffset);
                            freeformSeries.ancgh.Clear();
                            freeformSeries.ancgh.Add(errorBarsHi);
                        }
					}
				}

                if(pointLineSeries != null)
                {
                    // Stored after the bars are built so the next call measures its offset from
                    // this xMax.
                    pointLineSeries.ancrn = xMax;
                }
			}
			// Snapshot of anctg taken before any amxyr call here; it is written back before the
			// later roundings so each starts from the same carried remainder.
			float shiftRemainder = series.m_fScrollModeShiftError;

			if ( series.m_bLineVisible )
			{
				global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref series.ancsy);
				bool shiftFromVisibleRange = false;

				xValue = series.ancte;
				float lastPixelX = series.ancdj;
				int lastSegmentCount = series.m_iLinePreviousUpdateLastSampleIndex;

				bool segmentsChanged = false;

				// First point is the point to continue from when calling GetLineDataPoints
				bool continueFromFirst = ( lastSegmentCount > 0 || series.m_iLinePreviousUpdateLastSampleIndex == -2 );

				bool appendMode = series.IsDataBreakingEnabled();
				bool trackIndices = series.HasUserDefinedColorShapingHandler() && series is FreeformPointLineSeries;

				List<int[]> pointIndices = null;

				if ( ( dataIndex == 0 && updateMain ) || ( dataIndex == 1 && updateSecondary ) )
				{
					int clearMode = 0;
					if ( dataIndex == 0 )
					{
						if ( series.m_ddLineList0[ lineIndex ].amzoq.Count == 0 )
						{
							clearMode = 1;
						}
					}
					else if ( series.m_ddLineList1.Count == 0 )
					{
						clearMode = 2;
					}
					List<PointFloat[]> lineSegments = series.GetLineCoordinates( xMin, xMax, m_iClientSizeW, m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginRight, dataIndex, position, clearMode, shiftRemainder, trackIndices, out pointIndices, true );

					// Update all
					segmentsChanged = ( lastSegmentCount != series.m_iLinePreviousUpdateLastSampleIndex || series is FreeformPointLineSeries );
					if ( segmentsChanged || ( appendMode && series.ancts ) )
					{
						if ( axisX.mudct && xValue != double.MinValue &&
							axisX.m_enumScrollMode == XAxisScrollMode.Scrolling )
						{
							pixelOffset = axisX.mtyav(xValue, false) - lastPixelX;

							if ( series.m_bScrollModeShiftPixelRounding )
							{
								pixelOffset = amxyr( series, pixelOffset );
							}
						}

					}
					// Read before the loop because the last segment overwrites anctd below; the
					// join needs the end of the previous draw.
					float lastLineX = series.anctd;
					if ( lineSegments != null && 0 < lineSegments.Count )
					{
						bool rebuildShortSegments = axisX.anfiy(dataIndex);
						bool lineAdded = false;

						for ( int i = 0; i < lineSegments.Count; i++ )
						{
							PointFloat[] points = lineSegments[ i ];

							// A two-point segment is also rebuilt when anfiy is true for this data
							// index, even with an unchanged segment count.
							if ( ( segmentsChanged || ( rebuildShortSegments && points.Length == 2 ) ) )
							{
								// Delete old line
								if ( dataIndex == 0 )
								{
									if ( series.m_ddLineList0 != null && 0 < series.m_ddLineList0.Count && 0 < series.m_ddLineList0[ lineIndex ].amzoq.Count )
									{
										global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref series.ancsy);
									}
								}
								else
								{
									if ( series.m_ddLineList1 != null && 0 < series.m_ddLineList1.Count )
									{
										global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref series.ancsy);
									}
								}

								if ( points != null && 1 < points.Length )
								{
									lineAdded = true;

									// Join the first point to the end of the previous line
									if ( i == 0 )
									{
										if ( dataIndex == 0 && series.m_ddLineList0 != null && 0 < series.m_ddLineList0.Count && 0 < series.m_ddLineList0[ lineIndex ].amzoq.Count
											|| dataIndex == 1 && series.m_ddLineList1 != null && 0 < series.m_ddLineList1.Count )
										{
											float joinOffset = 0;
											if ( axisX.mudct && axisX.m_enumScrollMode == XAxisScrollMode.Scrolling && xValue != double.MinValue )
											{
												joinOffset = axisX.mtyav(series.ancsm, false) - axisX.mtyav(xMax, false);
												if ( series.m_bScrollModeShiftPixelRounding )
												{
													float unrounded = joinOffset + shiftRemainder;
													// Rounds half away from zero, since the int cast
													// truncates toward zero: 2.5 gives 3, -2.5 gives -3,
													// 2.4 gives 2.
													if ( unrounded >= 0 )
													{
														joinOffset = (int)( unrounded + 0.5f );
													}
													else
													{
														joinOffset = (int)( unrounded - 0.5f );
													}
												}
											}
											// Snaps the first point onto the end of the previous
											// line when they are less than one pixel apart, so no
											// gap appears between old and new geometry; skipped on
											// forced refresh or when ancts is set.
											if ( !series.ancts && !forceRefresh && Math.Abs( points[ 0 ].X - ( lastLineX + joinOffset ) ) < 1 )
											{
												points[ 0 ].X = lastLineX + joinOffset;
											}
										}
									}
									if ( i == lineSegments.Count - 1 )
									{
										// The end x of the last segment is kept so the next call
										// can join its first point to it.
										series.anctd = points[ points.Length - 1 ].X;
									}

                                    bool shiftedLinear = true;
                                    bool xOffsetable = true;
                                    int[] segmentIndices = null;
                                    // pointIndices may hold fewer entries than there are segments;
                                    // missing ones leave segmentIndices null.
                                    if ( pointIndices != null && pointIndices.Count >= ( i + 1 ) )
                                    {
                                        segmentIndices = pointIndices[ i ];
                                    }
                                    int[] segmentMap = series.NotifyCustomColoringAndShaping( ref points, dataIndex, shiftedLinear, xOffsetable, ref segmentIndices );

                                    bool simpleLine = true;
                                    // A segment map from anctz switches lines wider than 1 to the
                                    // non-simple path, where points and map go through the tasra
                                    // conversions.
                                    if ( segmentMap != null )
                                    {
                                        if ( series.m_lineStyle.m_dWidth > 1 )
                                            simpleLine = false;
                                        
                                        series.anctq = segmentMap;
                                        series.anctr = segmentIndices;
                                    }

                                    float lineWidth = (float)series.m_lineStyle.m_dWidth;
                                    int lineColor = series.m_lineStyle.amyyw;
                                    if ( series.IsHighlighted() )
                                    {
                                        if ( series.m_mouseHighlight == Highlight.Blink )
                                        {
                                            // m_iActiveEffectCount counts blink draws and grows on every
                                            // highlighted redraw.
                                            m_iActiveEffectCount++;
                                            lineColor = series.m_lineStyle.m_color.CalculateGradient( m_colorBlinkGradient, 50 ).ToArgb();
                                            // Highlight widens the line by 2, e.g. width 1 draws
                                            // as 3, and mixes the colour at 50 with the highlight
                                            // colour.
                                            lineWidth = ( (float)series.m_lineStyle.m_dWidth + 2.0f );
                                            series.amyys = true;
                                        }
                                        else if ( series.m_mouseHighlight == Highlight.Simple )
                                        {
                                            lineColor = series.m_lineStyle.m_color.CalculateGradient( ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD( DefaultColors.SimpleHighlightGradient ), 50 ).ToArgb();
                                            lineWidth = ( (float)series.m_lineStyle.m_dWidth + 2.0f );
                                            series.amyys = true;
                                        }
                                        else
                                        {
                                            series.amyys = false;
                                        }
                                    }
                                    else
                                    {
                                        series.amyys = false;
                                    }

                                    tasjg renderType = tasjg.amvjg;

                                    if ( dataIndex == 0 )
                                    {
                                        // Render type of the first stored primary object, or 0
                                        // when there is none.
                                        renderType = ( 0 < series.m_ddLineList0[ lineIndex ].amzoq.Count ? (tasjg)m_rd.GetDDType( series.m_ddLineList0[ lineIndex ].amzoq[ 0 ] ) : 0 );
                                    }
                                    else
                                    {
                                        if ( series.m_ddLineList1 != null && 0 < series.m_ddLineList1.Count )
                                        {
                                            renderType = m_rd.GetDDType( series.m_ddLineList1[ 0 ] );
                                        }
                                    }
                                    // A non-zero existing render type that differs from the one
                                    // angbd returns sets amyna, so the next call frees the draw
                                    // data before rebuilding and one list never mixes render
                                    // types.
                                    if ( (int)m_rd.MakeLineDrawData( renderType, ref series.ancsy, simpleLine ? points : tasra.amzsf( points ), appendMode, lineWidth, (global::ElvaRo.RenderingDefinitions.LinePattern)series.m_lineStyle.m_enumPattern, (int)series.m_lineStyle.m_iPatternScale, (global::ElvaRo.RenderingDefinitions.LineAntialias)series.m_lineStyle.m_enumAntiAliasing, lineColor, series.m_lineStyle.m_lineState, !simpleLine, continueFromFirst, simpleLine ? segmentMap : tasra.amzsi( segmentMap ) ) != (int)renderType && (int)renderType != 0 )
                                    {
                                        series.amyna = true;
                                    }
                                    if ( dataIndex == 0 )
                                    {
                                        series.m_ddLineList0[ lineIndex ].amzoo( series.ancsy );
                                    }
                                    else
                                    {
                                        series.m_ddLineList1.Add( series.ancsy );
                                    }
                                    // The slot is cleared once the object is stored, so the next
                                    // segment starts empty.
                                    series.ancsy = null;

                                }
							}
							else
							{
								// Preserve old
								if ( axisX.mudct )
								{
									// Keeps the counters and last x at their values from entry,
									// undoing what angof wrote, so an unchanged segment is shifted
									// next time from the same reference.
									series.ancdj = lastPixelX;
									series.m_iLinePreviousUpdateLastSampleIndex = lastSegmentCount;
									series.ancte = xValue;
								}
							}
						}
						// Nothing was drawn, so the state from entry is put back and
						// segmentsChanged cleared; the shift block below then runs only if a shift
						// was already required.
						if ( !lineAdded && !series.ancts )
						{
							series.m_iLinePreviousUpdateLastSampleIndex = lastSegmentCount;
							series.ancte = xValue;
							series.ancdj = lastPixelX;
							segmentsChanged = false;
						}
					}
					else
					{
						if ( !series.ancts )
						{
							series.m_iLinePreviousUpdateLastSampleIndex = lastSegmentCount;
							series.ancte = xValue;
							series.ancdj = lastPixelX;
							segmentsChanged = false;
						}
					}
				}
				else
				{
					if ( axisX.mudct )
					{
						// Compute offset based on internal Visible range
						if ( axisX.m_enumScrollMode == XAxisScrollMode.Scrolling )
						{
							pixelOffset = axisX.mtyav(previousXMin, false) - axisX.mtyav(xMin, false);

							if ( series.m_bScrollModeShiftPixelRounding )
							{
								pixelOffset = amxyr( series, pixelOffset );
							}
						}
						shiftRequired = true;
						shiftFromVisibleRange = true;
					}
				}

				if ( shiftRequired && axisX.mudct &&
					axisX.m_enumScrollMode == XAxisScrollMode.Scrolling && xValue != double.MinValue )
				{
					// Replaces any earlier offset: the shift is measured between the xMax of the
					// last line draw and the new xMax, e.g. pixels 320 and 300 give 20.
					pixelOffset = axisX.mtyav(series.ancsm, false) - axisX.mtyav(xMax, false);
					series.m_fScrollModeShiftError = shiftRemainder;

					if ( series.m_bScrollModeShiftPixelRounding )
					{
						pixelOffset = amxyr( series, pixelOffset );
					}

					series.ancdj += pixelOffset;
					// With a single stored line object, its end x moves by the same offset so the
					// next join still matches.
					if ( series.m_ddLineList0[ lineIndex ].amzoq.Count == 1 )
					{
						series.anctd += pixelOffset;
					}
				}
				if ( segmentsChanged || shiftRequired || ( appendMode && series.ancts ) )
				{
					if ( dataIndex == 0 )
					{
						global::ElvaRo.RenderingEngine.DrawData shiftedLine = null;
						if ( axisX.m_enumScrollMode == XAxisScrollMode.Scrolling )
						{
							if ( shiftFromVisibleRange )
							{
								shiftedLine = m_rd.ShiftDataX(series.m_ddLineList0[lineIndex].amzoq, pixelOffset);

								series.PutRightByDelta( lineIndex, pixelOffset );
							}
							else
							{
								// Thick lines of style amvim pass the data-breaking state on;
								// every other line passes true.
								if (series.m_lineStyle.m_lineState == global::ElvaRo.RenderingDefinitions.LineJointMitering.Mitered && series.m_lineStyle.m_dWidth > 1)
								{
									shiftedLine = m_rd.CombineDrawData(series.m_ddLineList0[lineIndex].amzoq, pixelOffset, !series.m_dataBreaking.m_bEnabled);
								}
								else
								{		
									shiftedLine = m_rd.CombineDrawData(series.m_ddLineList0[lineIndex].amzoq,
									pixelOffset, true );
								}

								series.PutRightByDelta( lineIndex, pixelOffset );
							}
							if ( shiftedLine != null )
							{
								series.m_ddLineList0[ lineIndex ].amzoo( shiftedLine );
								shiftedLine = null;
							}
						}
						else
						{

							// Colour is updated only for solid lines while sweeping over more than
							// one page.
							bool updateLineColor = ( series.m_lineStyle.m_enumPattern == LinePattern.Solid && ( axisX.m_enumScrollMode == XAxisScrollMode.Sweeping && sweepPageCount > 1 ) );

							global::ElvaRo.RenderingEngine.DrawData firstLine = null;
							if ( series.m_ddLineList0[ lineIndex ].amzoq.Count > 1 )
							{
								shiftedLine = m_rd.CombineDrawData(series.m_ddLineList0[lineIndex].amzoq, false, true);
								series.m_ddLineList0[ lineIndex ].amzoq.Clear();
								if ( shiftedLine != null )
								{
									series.m_ddLineList0[ lineIndex ].amzoo( shiftedLine );
								}
							}
							if ( series.m_ddLineList0[ lineIndex ].amzoq.Count > 0 )
							{
								firstLine = series.m_ddLineList0[ lineIndex ].amzoq[ 0 ];
							}

							// Don't change color if terminal point
							if ( updateLineColor && m_rd.IsDrawDataTooBigForVertexBuffer( firstLine ) )
							{
								updateLineColor = false;
								if ( series.anctj != null )
								{
									m_rd.DisposeVertexBuffer(ref series.anctj);
									series.anctj = null;
								}
							}
							if ( updateLineColor && series.m_ddLineList0[ lineIndex ].amzoq.Count > 0 )
							{
								series.anctj = m_rd.StoreVertexBufferDataFromVertices(series.anctj, firstLine, true, out series.ancnf);
							}
						}
					}
					else
					{
						global::ElvaRo.RenderingEngine.DrawData shiftedSecondary = null;

						if ( axisX.m_enumScrollMode == XAxisScrollMode.Scrolling )
						{
							shiftedSecondary = m_rd.CombineDrawData(series.m_ddLineList1, pixelOffset, true);


						}
						else
						{
							shiftedSecondary = m_rd.CombineDrawData(series.m_ddLineList1, false, true);
						}
						if ( shiftedSecondary != null )
						{
							series.m_ddLineList1.Add( shiftedSecondary );
						}
					}
				}

				series.ancsy = null;
				// Stored for the change test and offset computation on the next call.
				series.ancsm = xMax;

			}

			if ( series.m_bPointsVisible )
			{
				bool lotsOfPixels = false;
				bool shiftPointsFromVisibleRange = false;
				int lastPointCount = series.m_iPointsPreviousUpdateLastSampleIndex;
				xValue = series.m_dPointsPreviousUpdateLastPointX;
				float lastPointsX = series.anctf;

				bool rebuildPoints = false;
				bool pointsShifted = false;

				if ( ( dataIndex == 0 && updateMain ) || ( dataIndex == 1 && updateSecondary ) )
				{
					int clearMode = 0;
					if ( dataIndex == 0 )
					{
						if ( series.m_ddPointsList0.Count == 0 )
						{
							clearMode = 1;
						}
					}
					else if ( series.m_ddPointsList1.Count == 0 )
					{
						// Secondary points use clear mode 3, where lines and error bars use 2.
						clearMode = 3;
					}
					PointFloat[] points = series.GetPointCoordinates( xMin, xMax, m_iClientSizeW, m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginRight, dataIndex, position, clearMode, shiftRemainder, out var pointColors );

					// Re-read after ancka, which may change it.
					lineIndex = series.anckg();

					rebuildPoints = !( series.m_iPointsPreviousUpdateLastSampleIndex == lastPointCount );
					if ( series is FreeformPointLineSeries )
						rebuildPoints = true;

					// LotsOfPixels gets its own bitmap path only without scrolling; while
					// scrolling it is drawn as pixel points.
					if ( axisX.m_enumScrollMode == XAxisScrollMode.None )
						lotsOfPixels = series.m_pointsOptimization == PointsRenderOptimization.LotsOfPixels;

					// Update all
					if ( rebuildPoints )
					{
						// Points compute their own offset only when the line is hidden, since
						// otherwise the line path already moved xValue.
						if ( axisX.mudct && xValue != double.MinValue && !series.m_bLineVisible &&
							axisX.m_enumScrollMode == XAxisScrollMode.Scrolling )
						{
							pixelOffset = axisX.mtyav(xValue, false) - lastPointsX;

							if ( series.m_bScrollModeShiftPixelRounding )
							{
								pixelOffset = amxyr( series, pixelOffset );
							}
						}

						PointColoringTarget colorizeArg = PointColoringTarget.Off;

						if ( series is IPerPointColoredSeries)
						{
							colorizeArg = (series as IPerPointColoredSeries).PointColoringTaget;
						}

						if ( points != null )
						{
							if ( series.m_pointStyle.m_enumShape == Shape.Bitmap )
							{
								// Update bitmap brush if changed
								if ( series.m_pointStyle.m_iBitmapResourceIndex < 0 ||
									m_rd.IsTextureDisposed( series.m_pointStyle.m_iBitmapResourceIndex ) )
								{
									series.m_pointStyle.m_iBitmapResourceIndex = m_rd.CreateTexture( series.m_pointStyle.m_renderingBitmap,
										series.m_pointStyle.m_iBitmapAlphaLevel );
								}
							}

							global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref series.ancsz);

							bool pixelPoints = ( series.m_pointsOptimization == PointsRenderOptimization.Pixels ||
								( series.m_pointsOptimization == PointsRenderOptimization.LotsOfPixels && axisX.m_enumScrollMode != XAxisScrollMode.None ) );

							if ( series.IsHighlighted() )
							{
								ColorRD color = series.m_pointStyle.m_color1RD;
								ColorRD gradientColor = series.m_pointStyle.m_color2RD;
								ColorRD borderColor = series.m_pointStyle.m_color3RD;
								series.amyys = true;
								ColorRD highlightColor;
								if ( series.m_mouseHighlight == Highlight.Blink )
								{
									m_iActiveEffectCount++;
									highlightColor = m_colorBlinkGradient;
								}
								else
								{
									highlightColor = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD( DefaultColors.SimpleHighlightGradient );
								}
								color = series.m_pointStyle.m_color1RD.CalculateGradient( highlightColor, 50 );
								gradientColor = series.m_pointStyle.m_color2RD.CalculateGradient( highlightColor, 50 );
								borderColor = series.m_pointStyle.m_color3RD.CalculateGradient( highlightColor, 50 );

								if ( colorizeArg != PointColoringTarget.Off )
								{
									int highlightArgb = highlightColor.ToArgb();
									// Above 100000 colours the blend runs in parallel; each index
									// is written only by its own iteration.
									if ( 100000 < pointColors.Length )
									{
										System.Threading.Tasks.Parallel.For( 0, pointColors.Length, tasei.amsvv, index => pointColors[ index ] = ElvaRo.Common.InternalExtensions.InternalExtensions.CalculateGradientColor( pointColors[ index ], highlightArgb, 50 ) );
									}
									else
									{
										for ( int i = 0; i < pointColors.Length; i++ )
										{
											pointColors[ i ] = ElvaRo.Common.InternalExtensions.InternalExtensions.CalculateGradientColor( pointColors[ i ], highlightArgb, 50 );
										}
									}
								}

								taskg pointStyle = ElvaRo.Common.InternalExtensions.InternalExtensions.ToPointShapeData( series.m_pointStyle );
								pointStyle.amvpk = color.ToArgb();
								pointStyle.amvpl = gradientColor.ToArgb();
								pointStyle.amvpm = borderColor.ToArgb();

								m_rd.MakeShapeListDrawData(ref series.ancsz, points, pointStyle, !series.m_bUserInteraction, pixelPoints, pointColors, colorizeArg);

							}
							else
							{
								series.amyys = false;
								if ( lotsOfPixels )
								{
									RectangleRD bounds;
									if ( dataIndex == 0 )
									{
										bounds = RectangleRD.Intersect( axisX.mudcp, m_viewXY.m_drawRoundGraphRectInside );
									}
									else
									{
										bounds = RectangleRD.Intersect( axisX.mudcq, m_viewXY.m_drawRoundGraphRectInside );
									}
									// Grows the area by one pixel each way, e.g. 400x300 becomes
									// 401x301.
									bounds.Width += 1;
									bounds.Height += 1;
									series.anctn = m_rd.CoordsToOnOffPixels( points, dataIndex, bounds );

									ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture( this, ref series.ancth );
									series.ancth = m_rd.CreateTexture( series.anctn, series.m_pointStyle.m_color1RD, bounds );
									// Bitmap width kept alongside the bitmap in ancth.
									series.ancto = (int)bounds.Width;
								}
								else
								{
									m_rd.MakeShapeListDrawData(ref series.ancsz, points, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPointShapeData(series.m_pointStyle), !series.m_bUserInteraction, pixelPoints, pointColors, colorizeArg);
								}
							}
						}
					}
					else
					{
						if ( axisX.mudct )
						{
							series.anctf = lastPointsX;
						}
					}
				}
				else
				{
					if ( axisX.mudct )
					{
						// Compute offset based on internal Visible range
						if ( !series.m_bLineVisible && axisX.m_enumScrollMode == XAxisScrollMode.Scrolling )
						{
							pixelOffset = axisX.mtyav(series.m_stat.VisibleXMin, false) - axisX.mtyav(xMin, false);
							// anctf moves by the unrounded offset; rounding is applied to
							// pixelOffset only afterwards.
							series.anctf += pixelOffset;

							if ( series.m_bScrollModeShiftPixelRounding )
							{
								pixelOffset = amxyr( series, pixelOffset );
							}
							pointsShifted = true;
						}
						shiftPointsFromVisibleRange = true;
						shiftRequired = true;
					}
				}

				if ( shiftRequired && axisX.mudct && !series.m_bLineVisible &&
					axisX.m_enumScrollMode == XAxisScrollMode.Scrolling )
				{
					pixelOffset = axisX.mtyav(series.ancsn, false) - axisX.mtyav(xMax, false);
					if ( pointsShifted )
					{
						series.m_fScrollModeShiftError = shiftRemainder;
					}

					// This offset is rounded whatever m_bScrollModeShiftPixelRounding holds.
					pixelOffset = amxyr( series, pixelOffset );
				}
				// Point geometry is shifted only while ancth is negative; after the lots-of-pixels
				// path stores a value there, this block is skipped.
				if ( ( rebuildPoints || shiftRequired ) && 0 > series.ancth )
				{
					if ( dataIndex == 0 )
					{
						global::ElvaRo.RenderingEngine.DrawData shiftedPoints = null;
						if ( series.ancsz != null )
						{
							// The newly built points object joins the list before the list is
							// shifted, so it moves with the rest.
							series.m_ddPointsList0[ lineIndex ].amzoo( series.ancsz );
						}
						if ( axisX.m_enumScrollMode == XAxisScrollMode.Scrolling )
						{
							if ( shiftPointsFromVisibleRange )
							{
								shiftedPoints = m_rd.ShiftDataX(series.m_ddPointsList0[lineIndex].amzoq, pixelOffset);
							}
							else
							{
								shiftedPoints = m_rd.CombineDrawData(series.m_ddPointsList0[lineIndex].amzoq, pixelOffset, true);
							}
						}
						else
						{
							shiftedPoints = m_rd.CombineDrawData(series.m_ddPointsList0[lineIndex].amzoq, false, true);
						}
						if ( shiftedPoints != null )
						{
							series.m_ddPointsList0[ lineIndex ].amzoo( shiftedPoints );
						}
					}
					else
					{
						if ( series.ancsz != null )
						{
							series.m_ddPointsList1.Add(series.ancsz);
						}
						global::ElvaRo.RenderingEngine.DrawData shiftedSecondaryPoints = null;
						if ( axisX.m_enumScrollMode == XAxisScrollMode.Scrolling )
						{
							shiftedSecondaryPoints = m_rd.CombineDrawData(series.m_ddPointsList1, pixelOffset, true);
						}
						else
						{
							shiftedSecondaryPoints = m_rd.CombineDrawData(series.m_ddPointsList1, false, true);
						}
						if ( shiftedSecondaryPoints != null )
						{
							series.m_ddPointsList1.Add( shiftedSecondaryPoints );
						}
					}
					series.ancsz = null;
				}
				series.ancsn = xMax;
			}
			// Updated last; any early return above leaves the previous minimum for the next
			// offset.
			series.m_stat.VisibleXMin = xMin;
		}
}
}

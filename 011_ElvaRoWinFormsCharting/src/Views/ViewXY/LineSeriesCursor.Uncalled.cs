// LineSeriesCursor: members that nothing in any part calls, on names declared nowhere, moved verbatim from LineSeriesCursor.cs
// (nothing calls it (it overrides no declared member: its base call _UI_MakeMouseInteraction is declared nowhere; 016's LineSeriesCursor has no such handler and is dragged through the view); it reads hit-index fields no series declares). Kept out of the build; the README lists this file.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
public partial class LineSeriesCursor : DraggableObject, IDisposable
{
		/// <summary>
		///		User interaction proxy.
		/// </summary>
		internal
		bool _UI_MakeMouseInteraction( UserInteractiveDeviceEventArgs e, UserInteractiveDeviceEventType eventType, UserInteractiveObjectEventArgs objectEventArgs,
			bool bWasOver, bool bAllowObjectInteraction, bool bAllowOtherHoveringToObject )
		{
			if( ( m_Chart == null ) || ( (LightningChart)m_Chart ).m_viewXY == null )
			{
				return false;
			}

			// Hidden cursors or cursors with user interaction turned off never react to the mouse.
			if( !m_bUserInteraction || !m_bVisible )
			{
				return false;
			}

			bool bInteraction = false;

			// The base call is passed true for bWasOver, whatever the caller passed.
			bInteraction = base._UI_MakeMouseInteraction( e, eventType, objectEventArgs, true, bAllowObjectInteraction, bAllowOtherHoveringToObject );

			if( m_eInteraction == UserInteractiveObject.InteractionState.Drag )
            {
                bool bChangedPosition = false;

				m_iNewMouseX = this.m_iMouseX;

				// A button release outside the cursor ends the drag and requests a layout, without
				// moving the cursor.
				if( !m_bWasMouseOver )
				{
					if( ( eventType == UserInteractiveDeviceEventType.ButtonClicked )
						|| ( eventType == UserInteractiveDeviceEventType.ButtonDoubleClicked )
						|| ( eventType == UserInteractiveDeviceEventType.ButtonUp ) )
					{
						m_eInteraction = UserInteractiveObject.InteractionState.Idle;
						m_bObjectNeedsLayout = true;
						return true;
					}
				}

				bInteraction = true;

				// Kept so that the layout flag can be set after snapping compares the old and new
				// X values.
				double dValueBefore = m_dXValue;

				try
				{
					double dNewValue;

					m_axisX.CoordToValue( this.m_iMouseX, out dNewValue, false );

					// Starts from the current position so that a failed snap leaves the cursor
					// where it is.
					double dNewValueFromSnapping = m_dXValue;

					if (m_bSnapToPoints)
					{
						bool hitFound = false;
						// Starts far above any real pixel distance so the first successful hit
						// always wins.
						float nearestHitXDist = int.MaxValue;
						SeriesBaseXY hitSeries = null;
						// Placeholder result; it is replaced by the first hit and read only when
						// hitFound is true.
						LineSeriesCoordinateSolveResult solveResult = new LineSeriesCoordinateSolveResult
						{
							MinIndex = 0,
							PointCount = int.MinValue,
						};
						// High-low series are appended to the list returned by GetAllLineSeries,
						// so one loop covers both kinds.
						IList<PointLineSeriesBase> liSeries = m_Chart.m_viewXY.GetAllLineSeries();
						foreach (var iHighLowSeries in m_Chart.m_viewXY.GetAllHighLowSeries())
						{
							liSeries.Add(iHighLowSeries);
						}

						foreach (PointLineSeriesBase lineSeries in liSeries)
						{
							// Only series that are trackable, have cursor tracking on and share
							// this cursor's X axis take part in snapping.
							if ( (lineSeries is ITrackable) && lineSeries.m_bEnableCursorTracking && lineSeries.m_axisX == this.m_axisX)
							{
								// Series that cannot return a solve result keep this default
								// value, so the status check below depends on that default's
								// SolveStatus.
								var tmpRes = new LineSeriesCoordinateSolveResult();
								if( lineSeries is ISingleLineSeriesSolveResultReturningSeries)
								{
									tmpRes = ((ISingleLineSeriesSolveResultReturningSeries)lineSeries).SolveYCoordAtXCoord(m_iMouseX, false);
								}

								if (tmpRes.SolveStatus == LineSeriesSolveStatus.OK)
								{
									hitFound = true;
									// A changed hit index marks the position as changed even if
									// the snapped X value stays the same.
									if (lineSeries.m_iCursorPointIndex != tmpRes.MinIndex)
									{
										bChangedPosition = true;
										lineSeries.m_iCursorPointIndex = tmpRes.MinIndex;
									}

									// Distance in pixels between the mouse and the nearest data
									// point; the smallest distance across all series picks the
									// snap target.
									float curHitXDist = Math.Abs(m_iMouseX - tmpRes.NearestX);

									if (curHitXDist < nearestHitXDist)
									{
										nearestHitXDist = curHitXDist;
										hitSeries = lineSeries;
										solveResult = tmpRes;
									}
								}
							}
						}

						// Support for solving Sample data series cursor tracking position.
						// Check if there is any sample data series available for solving
						if (m_Chart.m_viewXY.m_listSampleDataBlockSeries != null &&
							0 < m_Chart.m_viewXY.m_listSampleDataBlockSeries.Count)
						{
							// Got the any.
							// Itereate sample data series for solving CursorPos, if no sample data series is available
							// then this is skipped without errors.
							foreach (SampleDataBlockSeries sampleDataSeriesToSolvePos in m_Chart.m_viewXY.m_listSampleDataBlockSeries)
							{
								// Filter out the non tracking and series set to track cursor that don't contain this cursor.
								if (sampleDataSeriesToSolvePos.m_bEnableCursorTracking &&
									sampleDataSeriesToSolvePos.m_axisX == this.m_axisX)
								{
									// Solve the nearest index.
									LineSeriesCoordinateSolveResult result = sampleDataSeriesToSolvePos.SolveYCoordAtXCoord(m_iMouseX, false);
									// Check that we got nearest index. This could fail because of many reasons.
									// This is mainly useful when we support more than one sample series so we can track the nearest if any.
									if (result.SolveStatus == LineSeriesSolveStatus.OK)
                    {
										hitFound = true;
										// Update the series member if hit index has changed.
										if (sampleDataSeriesToSolvePos.m_iHitResultCacheDataIndex != result.MinIndex)
										{
											bChangedPosition = true;
											// Series nearest solve index, so it's known what value point to darw when requested.
											sampleDataSeriesToSolvePos.m_iHitResultCacheDataIndex = result.MinIndex;
										}

										float curHitXDist = Math.Abs(m_iMouseX - result.NearestX);

										if (curHitXDist < nearestHitXDist)
										{
											nearestHitXDist = curHitXDist;
											hitSeries = sampleDataSeriesToSolvePos;
											solveResult = result;
										}
									}
									else
									{
										// Sample data series, clear hit index pos, if we did not hit.
										sampleDataSeriesToSolvePos.m_iHitResultCacheDataIndex = -1;
									}
								}
							}
						}

						if (m_Chart.m_viewXY.m_listLiteLineSeries != null &&
							0 < m_Chart.m_viewXY!.m_listLiteLineSeries.Count)
						{
							foreach (LiteLineSeries litesample in m_Chart.m_viewXY.m_listLiteLineSeries)
							{
								if (litesample.m_bEnableCursorTracking &&
								  litesample.m_axisX == this.m_axisX)
								{
									// Solve the nearest index.
									LineSeriesCoordinateSolveResult result = litesample.SolveYCoordAtXCoord(m_iMouseX, false);
									// Check that we got nearest index. This could fail because of many reasons.
									// This is mainly useful when we support more than one sample series so we can track the nearest if any.
									if (result.SolveStatus ==
										LineSeriesSolveStatus.OK)
									{
										hitFound = true;
										// Update the series member if hit index has changed.
										if (litesample.m_iHitResultCacheDataIndex != result.MinIndex)
										{
											bChangedPosition = true;
											// Series nearest solve index, so it's known what value point to darw when requested.
											litesample.m_iHitResultCacheDataIndex = result.MinIndex;
										}

										float curHitXDist = Math.Abs(m_iMouseX - result.NearestX);

										if (curHitXDist < nearestHitXDist)
										{
											nearestHitXDist = curHitXDist;
											hitSeries = litesample;
											solveResult = result;
										}
									}
									else
									{
										// Sample data series, clear hit index pos, if we did not hit.
										litesample.m_iHitResultCacheDataIndex = -1;
									}
								}
							}
						}

						// Digital series return their own result type, so their best hit is kept
						// apart from solveResult.
						DigitalLineSeriesCoordinateSolveResult digitalSolveResult = new DigitalLineSeriesCoordinateSolveResult();
						digitalSolveResult.MinIndex = -1;

						if (m_Chart.m_viewXY.m_listDigitalLineSeries != null &&
							0 < m_Chart.m_viewXY.m_listDigitalLineSeries.Count)
						{
							foreach (DigitalLineSeries litesample in m_Chart.m_viewXY.m_listDigitalLineSeries)
							{
								// Filter out the non tracking and series set to track cursor that don't contain this cursor.
								if (litesample.m_bEnableCursorTracking &&
								  litesample.m_axisX == this.m_axisX)
								{
									// Solve the nearest index.
									DigitalLineSeriesCoordinateSolveResult result = litesample.SolveYCoordAtXCoordInternal(m_iMouseX, false);
									// Check that we got nearest index. This could fail because of many reasons.
									// This is mainly useful when we support more than one sample series so we can track the nearest if any.
									if (result.SolveStatus ==
										LineSeriesSolveStatus.OK)
									{
										hitFound = true;
										// Update the series member if hit index has changed.
										if (litesample.m_lHitResultCacheDataIndex != result.MinIndex)
										{
											bChangedPosition = true;
											// Series nearest solve index, so it's known what value point to darw when requested.
											litesample.m_lHitResultCacheDataIndex = result.MinIndex;
										}

										float curHitXDist = Math.Abs(m_iMouseX - result.NearestX);

										if (curHitXDist < nearestHitXDist)
										{
											// Found better.
											nearestHitXDist = curHitXDist;
											hitSeries = litesample;
											digitalSolveResult = result;
										}
									}
									else
									{
										// Sample data series, clear hit index pos, if we did not hit.
										litesample.m_iHitResultCacheDataIndex = -1;
									}
								}
							}
						}

						if (hitFound)
						{
							if (hitSeries is HighLowSeriesBase)
							{
								var tmp = hitSeries as HighLowSeriesBase;
								dNewValueFromSnapping = tmp.m_points[solveResult.MinIndex].X;
							}
							else if (hitSeries is FreeformPointLineSeries)
							{
								var tmp = hitSeries as FreeformPointLineSeries;
								dNewValueFromSnapping = tmp.m_aPoints[solveResult.MinIndex].X;
							}
							else if (hitSeries is PointLineSeries)
							{
								PointLineSeries tmp = (PointLineSeries)(hitSeries);
								if (tmp.m_pointsType == PointsType.ErrorPoints)
								{
									dNewValueFromSnapping = tmp.m_pointsWithErrors[solveResult.MinIndex].X;
								}
								else
								{
									dNewValueFromSnapping = tmp.m_points[solveResult.MinIndex].X;
								}
							}
							else if (hitSeries is SampleDataSeries)
							{
								// Solve nearest sample form the datablock.
								SampleDataSeries datablock = (SampleDataSeries)(hitSeries);
								// Sample index to time, e.g. first stamp 2.0, index 50, 100 Hz
								// gives 2.0 + 50/100 = 2.5.
								dNewValueFromSnapping = datablock.m_dFirstSampleTimeStamp + (double)solveResult.MinIndex / datablock.m_dSamplingFrequency;
							}
							else if (hitSeries is DigitalLineSeries)
							{
								// Solve nearest sample form the datablock.
								DigitalLineSeries series = (DigitalLineSeries)(hitSeries);

								PointDouble2D pos;
								// Get the X Coordinate from crosspoint index.
								int segmentIndex = series.m_iGetDataWithXCoord_CacheSegIndex;
								int segmentDataIndex = series.m_iGetDataWithXCoord_cacheSegDataIndex[segmentIndex];
								// Solve if YLimited to link.
								bool solveYLimitedToLink = (series.m_eLimitYToSegment != LimitYSegmentMode.Flat ||
									series.m_bLimitYToStackSegment);
								// Solve using dataSegmentIndexAndPos.
								if (series.TryGetPointWithIndex(
									digitalSolveResult.MinIndex, ref segmentIndex, ref segmentDataIndex, out pos, solveYLimitedToLink, false))
								{
									dNewValueFromSnapping = pos.X;
								}
							}
							else if (hitSeries is BlockSeriesBase)
							{
								// Solve nearest sample form the datablock.
								BlockSeriesBase series = (BlockSeriesBase)(hitSeries);

								PointDouble2D pos;

								if (series.TryGetPointWithIndex(
									solveResult.MinIndex, out pos ))
								{
									dNewValueFromSnapping = pos.X;
								}
							}
						}
						else
						{
							// With nothing to snap to, the cursor follows the mouse position on
							// the axis.
							dNewValueFromSnapping = dNewValue;
						}
						// The setter below resets this flag at once, so it stays true only while
						// that call runs.
						m_bNewPositionFiresObjectUpdate = true;
						__dXValueBeforeLayout(dNewValueFromSnapping);
					}
					else
					{
						m_bNewPositionFiresObjectUpdate = true;
						__dXValueBeforeLayout(dNewValue);
						// Compared after the setter ran, so dNewValue equals m_dXValue by now and
						// this is false unless the value is NaN.
						bChangedPosition = dNewValue != m_dXValue;
					}
				}
				catch { }				

				// A layout is needed when the value or mouse state changed, or when a hit index
				// moved while the X value stayed the same.
				m_bObjectNeedsLayout = dValueBefore != m_dXValue || m_eInteractionPrev != m_eInteraction || bChangedPosition && dValueBefore == m_dXValue;
			}

			// Hover-type states are reset to Idle once the mouse is neither over the cursor nor
			// dragging or selecting it.
			if( !bWasOver && !m_bWasMouseOver &&
				( m_eInteraction != UserInteractiveObject.InteractionState.Drag ) &&
				( m_eInteraction != UserInteractiveObject.InteractionState.Selecting ) &&
				( m_eInteraction != UserInteractiveObject.InteractionState.Idle ) )
			{
				m_eInteraction = UserInteractiveObject.InteractionState.Idle;
			}

			return bInteraction;
		}
// --- moved members end ---
}
}

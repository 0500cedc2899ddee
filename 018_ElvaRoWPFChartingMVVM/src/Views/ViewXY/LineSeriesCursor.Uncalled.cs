// Out of the build: first-commit members of LineSeriesCursor.cs, kept verbatim. Uncalled (no caller in 015-018 under this or any name found); written on members declared nowhere.
using ElvaRo.RenderingDefinitions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using ec = ElvaRo.ErrorCheck.ErrorChecking;
using gi = ElvaRo.Debugging;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
{
	public partial class LineSeriesCursor
	{
        internal override bool ProcessMouseEvents(UserInteractiveDeviceEventArgs eventArgs, UserInteractiveDeviceEventType eventType, GraphicsCore graphicsCore, bool isIdleMove, bool isDeviceOver, bool mouseButtonsPressed)
        {
            // A hidden or non-interactive cursor, or one without a view, does not take mouse
            // events and lets them pass on.
            if ((m_owner == null) || (m_chart.m_viewXY == null) || (!m_bUserInteraction) || (!m_bVisible))
            {
                return false;
            }

            // The base handler is always called with isIdleMove set to true. The caller's flag is
            // used only for the reset to idle at the end of this method.
            bool retVal = base.ProcessMouseEvents(eventArgs, eventType, graphicsCore, true, isDeviceOver, mouseButtonsPressed);

            if (m_interactionState == InteractionState.Drag)
            {
                bool forceRepaint = false;
                //Dragging
                m_iLastMouseX = m_iMouseX; // Lock X-coordinate
                // When the drag did not start from the centre, a click or a button release ends
                // it. The method returns before the value is changed.
                if (!DragFromCenter)
                {
                    if (eventType == UserInteractiveDeviceEventType.ButtonClicked || eventType == UserInteractiveDeviceEventType.ButtonDoubleClicked || eventType == UserInteractiveDeviceEventType.ButtonUp)
                    {
                        m_interactionState = InteractionState.Idle; // Lost focus
                        ForceRepaint = true;
                        return true;
                    }
                }
                retVal = true;
                double oldXValue = this.m_dXValue;
                double mouseXinUnits;

                try
                {
                    m_axisX.PixelsToUnits(m_iMouseX, out mouseXinUnits, false); // Calculate value at mouse x position.
                    double newValue = this.m_dXValue;
                    if (m_bSnapToPoints)
                    {
                        bool foundNearSeriesPoint = false;
                        // This starts at Int32.MaxValue, so the first series solved at the mouse
                        // position replaces it.
                        float minPixelDistance = 2147483647;
                        ElvaRo.WPF.ChartingMVVM.SeriesXY.SeriesBaseXY minDistanceSeries = null;
                        LineSeriesCoordinateSolveResult minDistanceSeriesPointStatus = new LineSeriesCoordinateSolveResult();
                        minDistanceSeriesPointStatus.MinIndex = 0; // CS0165
                        minDistanceSeriesPointStatus.PointCount = Int32.MinValue; // CS0165

                        // High-low series are appended here so that they are searched in the same
                        // loop as the line series.
                        IList<ElvaRo.WPF.ChartingMVVM.SeriesXY.PointLineSeriesBase> allLineSeries = m_chart.m_viewXY.GetAllLineSeries();
                        foreach (ElvaRo.WPF.ChartingMVVM.SeriesXY.HighLowSeriesBase series in m_chart.m_viewXY.GetAllHighLowSeries())
                        {
                            allLineSeries.Add(series);
                        }

                        foreach (ElvaRo.WPF.ChartingMVVM.SeriesXY.PointLineSeriesBase series in allLineSeries)
                        {
                            // A series is considered only if it is trackable, has cursor tracking
                            // enabled, and uses the same X axis as this cursor.
                            if (series is ElvaRo.WPF.ChartingMVVM.SeriesXY.ITrackable && series.m_bEnableCursorTracking && series.m_axisX == m_axisX)
                            {
                                LineSeriesCoordinateSolveResult solveResult;
                                solveResult = default(LineSeriesCoordinateSolveResult);
                                if (series is ElvaRo.WPF.ChartingMVVM.SeriesXY.ISingleLineSeriesSolveResultReturningSeries)
                                {
                                    solveResult = (series as ElvaRo.WPF.ChartingMVVM.SeriesXY.ISingleLineSeriesSolveResultReturningSeries).SolveYCoordAtXCoord(m_iMouseX, false);
                                }
                                if (solveResult.SolveStatus == ISolveResult.ESolveStatus.OK)
                                {
                                    foundNearSeriesPoint = true;
                                    // Each series keeps the index of its solved point. A change of
                                    // that index forces a repaint even when the cursor value stays
                                    // the same, so the tracking markers move.
                                    if (series.m_lSolvedPointIndex != solveResult.MinIndex)
                                    {
                                        forceRepaint = true;
                                        series.m_lSolvedPointIndex = solveResult.MinIndex;
                                    }
                                    // This is a distance in pixels along X. With the mouse at 120
                                    // and the nearest point at 117, the distance is 3.
                                    float distance = Math.Abs(m_iMouseX - solveResult.NearestX);
                                    // The comparison is strict, so on equal distances the series
                                    // found first wins. The search order is line and high-low
                                    // series, then sample data block, lite line and digital
                                    // series.
                                    if (distance < minPixelDistance)
                                    {
                                        minPixelDistance = distance;
                                        minDistanceSeries = series;
                                        minDistanceSeriesPointStatus = solveResult;
                                    } // end if
                                }
                            }
                        }


                        if (m_chart.m_viewXY.m_listSampleDataBlockSeries != null && 0 < m_chart.m_viewXY.m_listSampleDataBlockSeries.Count)
                        {
                            foreach (ElvaRo.WPF.ChartingMVVM.SeriesXY.SampleDataBlockSeries series in m_chart.m_viewXY.m_listSampleDataBlockSeries)
                            {
                                if (series.m_bEnableCursorTracking && series.m_axisX == m_axisX)
                                {
                                    LineSeriesCoordinateSolveResult solveResult = series.SolveYCoordAtXCoord(m_iMouseX, false);
                                    if (solveResult.SolveStatus == ISolveResult.ESolveStatus.OK)
                                    {
                                        foundNearSeriesPoint = true;
                                        if (series.m_lSolvedPointIndex != solveResult.MinIndex)
                                        {
                                            forceRepaint = true;
                                            series.m_lSolvedPointIndex = solveResult.MinIndex;
                                        }
                                        float distance = Math.Abs(m_iMouseX - solveResult.NearestX);
                                        if (distance < minPixelDistance)
                                        {
                                            minPixelDistance = distance;
                                            minDistanceSeries = series;
                                            minDistanceSeriesPointStatus = solveResult;
                                        } // end if
                                    }
                                    else
                                    {
                                        // A failed solve clears the series' solved index to -1, so
                                        // no stale point stays marked.
                                        series.m_lSolvedPointIndex = -1;
                                    }
                                }
                            }
                        }

                        if (m_chart.m_viewXY.m_listLiteLineSeries != null && 0 < m_chart.m_viewXY.m_listLiteLineSeries.Count)
                        {
                            foreach (ElvaRo.WPF.ChartingMVVM.SeriesXY.LiteLineSeries series in m_chart.m_viewXY.m_listLiteLineSeries)
                            {
                                if (series.m_bEnableCursorTracking && series.m_axisX == m_axisX)
                                {
                                    LineSeriesCoordinateSolveResult solveResult = series.SolveYCoordAtXCoord(m_iMouseX, false);
                                    if (solveResult.SolveStatus == ISolveResult.ESolveStatus.OK)
                                    {
                                        foundNearSeriesPoint = true;
                                        if (series.m_lSolvedPointIndex != solveResult.MinIndex)
                                        {
                                            forceRepaint = true;
                                            series.m_lSolvedPointIndex = solveResult.MinIndex;
                                        }
                                        float distance = Math.Abs(m_iMouseX - solveResult.NearestX);
                                        if (distance < minPixelDistance)
                                        {
                                            minPixelDistance = distance;
                                            minDistanceSeries = series;
                                            minDistanceSeriesPointStatus = solveResult;
                                        } // end if
                                    }
                                    else
                                    {
                                        series.m_lSolvedPointIndex = -1;
                                    }
                                }
                            }
                        }

                        // Digital series return a different result type, so their winning result
                        // is kept in its own variable. If a digital series wins,
                        // minDistanceSeriesPointStatus still holds the result of an earlier series
                        // and is not used.
                        DigitalLineSeriesCoordinateSolveResult digialSeriesSolveResult = default(DigitalLineSeriesCoordinateSolveResult);
                        digialSeriesSolveResult.MinIndex = -1; // CS0165
                        if (m_chart.m_viewXY.m_listDigitalLineSeries != null && 0 < m_chart.m_viewXY.m_listDigitalLineSeries.Count)
                        {
                            foreach (ElvaRo.WPF.ChartingMVVM.SeriesXY.DigitalLineSeries series in m_chart.m_viewXY.m_listDigitalLineSeries)
                            {
                                if (series.m_bEnableCursorTracking && series.m_axisX == m_axisX)
                                {
                                    DigitalLineSeriesCoordinateSolveResult solveResult = series.SolveYCoordAtXCoord(m_iMouseX, false);
                                    if (solveResult.SolveStatus == ISolveResult.ESolveStatus.OK)
                                    {
                                        foundNearSeriesPoint = true;
                                        if (series.m_lSolvedDigitalPointIndex != solveResult.MinIndex)
                                        {
                                            forceRepaint = true;
                                            series.m_lSolvedDigitalPointIndex = solveResult.MinIndex;
                                        }
                                        float distance = Math.Abs(m_iMouseX - solveResult.NearestX);
                                        if (distance < minPixelDistance)
                                        {
                                            minPixelDistance = distance;
                                            minDistanceSeries = series;
                                            digialSeriesSolveResult = solveResult;
                                        } // end if
                                    }
                                    else
                                    {
                                        series.m_lSolvedPointIndex = -1;
                                    }
                                }
                            }
                        }

                        // The cursor snaps to the X of the nearest point, with the lookup
                        // depending on the series type. If no branch matches, or a near-point
                        // lookup fails, newValue keeps the current position and the cursor does
                        // not move.
                        if (foundNearSeriesPoint)
                        {
                            if (minDistanceSeries is ElvaRo.WPF.ChartingMVVM.SeriesXY.HighLowSeriesBase)
                            {
                                newValue = (minDistanceSeries as ElvaRo.WPF.ChartingMVVM.SeriesXY.HighLowSeriesBase).m_points[minDistanceSeriesPointStatus.MinIndex].X;
                            }
                            else if (minDistanceSeries is ElvaRo.WPF.ChartingMVVM.SeriesXY.FreeformPointLineSeries)
                            {
                                newValue = (minDistanceSeries as ElvaRo.WPF.ChartingMVVM.SeriesXY.FreeformPointLineSeries).m_aPoints[minDistanceSeriesPointStatus.MinIndex].X;
                            }
                            else if (minDistanceSeries is ElvaRo.WPF.ChartingMVVM.SeriesXY.PointLineSeries)
                            {
                                ElvaRo.WPF.ChartingMVVM.SeriesXY.PointLineSeries series = minDistanceSeries as ElvaRo.WPF.ChartingMVVM.SeriesXY.PointLineSeries;
                                if (series.m_pointsType == PointsType.ErrorPoints)
                                {
                                    newValue = series.m_pointsWithErrors[minDistanceSeriesPointStatus.MinIndex].X;
                                }
                                else
                                {
                                    newValue = series.m_points[minDistanceSeriesPointStatus.MinIndex].X;
                                }
                            }
                            else if (minDistanceSeries is ElvaRo.WPF.ChartingMVVM.SeriesXY.SampleDataSeries)
                            {
                                ElvaRo.WPF.ChartingMVVM.SeriesXY.SampleDataSeries series = minDistanceSeries as ElvaRo.WPF.ChartingMVVM.SeriesXY.SampleDataSeries;
                                // The X of a sample is its time: the first timestamp plus the
                                // index divided by the sampling frequency. For example, a first
                                // timestamp of 10, index 250 and 100 Hz give 12.5.
                                newValue = series.m_dFirstSampleTimeStamp + minDistanceSeriesPointStatus.MinIndex / series.m_dSamplingFrequency;
                            }
                            else if (minDistanceSeries is ElvaRo.WPF.ChartingMVVM.SeriesXY.DigitalLineSeries)
                            {
                                ElvaRo.WPF.ChartingMVVM.SeriesXY.DigitalLineSeries series = minDistanceSeries as ElvaRo.WPF.ChartingMVVM.SeriesXY.DigitalLineSeries;
                                PointDouble2D p;
                                int stackRowIndex = series.m_lStackRowIndexToCheck;
                                int segmentIndex = series.m_lSegmentAmountsPerStackRow[stackRowIndex];
                                bool limitYToSegment = series.m_eLimitYToSegment != DigitalLineSeriesLimitYToSegment.No || series.m_bLimitYToStackSegment;
                                // stackRowIndex and segmentIndex are passed by reference and may
                                // be changed by the lookup. The point's X is used only when the
                                // lookup succeeds.
                                if (series.GetNearPointWithSegmentConstraining(digialSeriesSolveResult.MinIndex, ref stackRowIndex, ref segmentIndex, out p, limitYToSegment, false))
                                {
                                    newValue = p.X;
                                }
                            }
                            else if (minDistanceSeries is ElvaRo.WPF.ChartingMVVM.SeriesXY.BlockSeriesBase)
                            {
                                PointDouble2D p;
                                if ((minDistanceSeries as ElvaRo.WPF.ChartingMVVM.SeriesXY.BlockSeriesBase).GetNearPoint(minDistanceSeriesPointStatus.MinIndex, out p))
                                {
                                    newValue = p.X;
                                }
                            }
                        }
                        else
                        {
                            // If no series could be solved at the mouse position, the cursor
                            // follows the mouse freely.
                            newValue = mouseXinUnits;
                        }
                        m_bPositionSetByDrag = true;
                        SetValueAtXAxisProxy(newValue);
                    } // end if
                    else
                    {
                        m_bPositionSetByDrag = true;
                        SetValueAtXAxisProxy(mouseXinUnits);
                        forceRepaint = !(mouseXinUnits == this.m_dXValue);
                    }
                }
                catch
                {
                }
                // A repaint is needed when the value moved, when the interaction state changed, or
                // when a series' solved point changed while the value stayed the same.
                ForceRepaint = ((oldXValue != this.m_dXValue) || (m_interactionState != ePreviousState) || (forceRepaint && oldXValue == this.m_dXValue));
            } // end if

            // Reset back to idle from selected state.
            if (!isIdleMove && !DragFromCenter && this.m_interactionState != InteractionState.Drag && this.m_interactionState != InteractionState.Selecting && this.m_interactionState != InteractionState.Idle)
            {
                m_interactionState = InteractionState.Idle;
            } // end if

            return retVal;
        }
}
}

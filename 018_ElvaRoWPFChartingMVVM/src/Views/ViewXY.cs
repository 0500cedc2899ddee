/*
 * Implements two-finger touch zooming for an XY view, along with restoring pre-pan ranges and
 * zooming by a factor. During a gesture, OnPointSelected is called over and over. On the first
 * call it picks the axes under both touch points, or every zoom-enabled axis when none match, and
 * anchors them through SetAnchoringPointsX/Y. On every call it passes the current points to those
 * axes, raises BeforeZooming and, unless a handler cancels, applies the ranges and raises Zoomed.
 * The chosen axes and anchors stay in fields until ResetSelection clears the initialized flags;
 * without that call, a new gesture reuses the old ones. Zoom event handlers talk back through
 * m_bCancelZooming and m_bAllowRenderingAfterZoomEvent, and the second flag decides how
 * UnlockChartIfLockedByThisView releases the chart's update lock.
 */
using System;
using ElvaRo.Common.InternalExtensions;
using System.Collections.Generic;
using System.ComponentModel;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.ChartingMVVM.Maps;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;

namespace ElvaRo.WPF.ChartingMVVM.Views
{
    namespace ViewXY
    {
        using ElvaRo.WPF.ChartingMVVM.Axes;

        public partial class ViewXY : View2D
        {
            internal MapItem[][] m_aaDrawMapAreas;
            /// <summary>
            /// Defaults to true. RaiseAfterZoomingEvents sets it to the inverse of the Zoomed
            /// handler's CancelRendering, and UnlockChartIfLockedByThisView reads it to choose
            /// between EndUpdateChange and decrementing the update counter by hand.
            /// </summary>
            internal bool m_bAllowRenderingAfterZoomEvent = true;
            internal bool m_bCancelPanning;
            /// <summary>
            /// Copied back from BeforeZoomingXYEventArgs.Cancel after the BeforeZooming handler
            /// runs. When true, OnPointSelected skips ApplyZoomedRanges and the Zoomed event.
            /// </summary>
            internal bool m_bCancelZooming;
            internal bool m_bPanThresholdExceeded;
            internal DrawData m_ddLiteDigitalLineSeries;
            internal DrawData m_ddMultiSeriesFreeformLiteLineSeries;
            internal DrawData m_ddMultiSeriesLiteLineSeries;
            internal DrawData m_ddMultiSeriesSampleDataBlockSeries;
            internal float m_fTotalXAxisHeight;
            internal int m_iChartEventMarkerCount;
            internal int m_iCursorCount;
            internal int m_iLastXAxisLabelHeight;
            /// <summary>
            /// Starts at int.MinValue, below any real label height.
            /// </summary>
            internal int m_iLastXAxisLabelHeightMax = int.MinValue;
            internal int m_iLastYAxisLabelWidth;
            /// <summary>
            /// Starts at int.MinValue, below any real label width.
            /// </summary>
            internal int m_iLastYAxisLabelWidthMax = int.MinValue;
            internal int m_iPreviousAnnotationCount;
            internal int m_iPreviousSeriesCount;
            internal int m_iSegmentCount;
            internal List<BatchTextDrawItem> m_listBandTitles = new List<BatchTextDrawItem>(50);
            internal List<BatchTextDrawItem> m_listMousedXAxisTitles = new List<BatchTextDrawItem>(50);
            internal List<BatchTextDrawItem> m_listMousedYAxisTitles = new List<BatchTextDrawItem>(50);
            internal List<PersistentSeriesRenderingLayerBase> m_listPersistentRenderingLayers = new List<PersistentSeriesRenderingLayerBase>();
            internal List<BatchTextDrawItem> m_listPolygonSeriesTitles = new List<BatchTextDrawItem>(50);
            SeriesBaseXY m_seriesDragged;
            /// <summary>
            /// Each entry holds the range changes of one zoom. RaiseBeforeZoomingEvents pushes an
            /// entry only when the right-to-left action is PopFromZoomStack and the call is a zoom
            /// request. The 10 is only the initial capacity.
            /// </summary>
            Stack<List<RangeChangeInfo>> m_stackOfZoomAxisRanges = new Stack<List<RangeChangeInfo>>(10);
            /// <summary>
            /// Touch points saved when each dimension was anchored. Every later OnPointSelected
            /// call in the same gesture zooms relative to these points, not to the points of the
            /// previous call.
            /// </summary>
            PointFloat m_pnTouchStart1AxisX, m_pnTouchStart2AxisX, m_pnTouchStart1AxisY, m_pnTouchStart2AxisY;
            /// <summary>
            /// Set by SetAnchoringPointsX/Y and cleared only by ResetSelection. While either flag
            /// is true, OnPointSelected does not re-pick the target axes, and it does not re-anchor
            /// any dimension whose flag is set.
            /// </summary>
            bool m_bXAxisZoomInitialized, m_bYAxisZoomInitialized;
            /// <summary>
            /// Axis picked by GetAxesFromScreenCoordinates at the start of a gesture; null means no
            /// single axis contained both touch points.
            /// </summary>
            internal AxisX m_zoomedXAxis;
            internal AxisY m_zoomedYAxis;

            /// <summary>
            /// Walks every X axis and then every Y axis of the view, treating a null list as empty,
            /// and returns each panning-enabled axis to the range it had before panning.
            /// </summary>
            private void RestoreDefaultRanges()
            {
                IList<AxisX> xAxes = this.m_listXAxes;
                foreach (AxisX xAxis in xAxes ?? Array.Empty<AxisX>())
                {
                    RestoreDefaultRanges(xAxis);
                }
                {
                    IList<AxisY> yAxes = this.m_listYAxes;
                    foreach (AxisY yAxis in yAxes ?? Array.Empty<AxisY>())
                    {
                        RestoreDefaultRanges(yAxis);
                    }
                }
            }

            /// <summary>
            /// Works like the parameterless overload but over lists the caller supplies. A null Y
            /// list counts as empty, while the X list is enumerated directly.
            /// </summary>
            private void RestoreDefaultRanges(List<AxisX> XAxes, List<AxisY> YAxes)
            {
                foreach (AxisX xAxis in XAxes)
                {
                    RestoreDefaultRanges(xAxis);
                }
                {
                    IList<AxisY> yAxes = YAxes;
                    foreach (AxisY yAxis in yAxes ?? Array.Empty<AxisY>())
                    {
                        RestoreDefaultRanges(yAxis);
                    }
                }
            }

            /// <summary>
            /// Axes with panning disabled are left as they are. When the current range already
            /// equals the stored pre-pan range, the early return skips the SetRange call.
            /// </summary>
            private void RestoreDefaultRanges(AxisXYBase axis)
            {
                if (axis.m_bPanningEnabled)
                {
                    if (axis.m_dMinimum == axis.m_dBeforePanMin && axis.m_dMaximum == axis.m_dBeforePanMax)
                    {
                        return;
                    }
                    axis.SetRange(axis.m_dBeforePanMin, axis.m_dBeforePanMax);
                }
            }

            /// <summary>
            /// Releases the update lock taken by BeginUpdateChange in ZoomByFactor. If the Zoomed
            /// handler did not cancel rendering, EndUpdateChange(true) ends the update. Otherwise
            /// the nesting counter is decremented by hand, and a DrawingDisabled state is switched
            /// back to DrawingEnabled without going through EndUpdateChange. Nothing happens when
            /// the chart reference is invalid, the same condition under which ZoomByFactor takes no
            /// lock.
            /// </summary>
            private void UnlockChartIfLockedByThisView()
            {
                if (m_chart.IsValidRef(false))
                {
                    if (m_bAllowRenderingAfterZoomEvent)
                    {
                        m_chart.EndUpdateChange(true);
                        return;
                    }
                    this.m_chart.m_iBeginEndUpdateCount--;
                    if (this.m_chart.m_renderingState == LightningChart.RenderingState.DrawingDisabled)
                    {
                        this.m_chart.m_renderingState = LightningChart.RenderingState.DrawingEnabled;
                    }
                }
            }

            /// <summary>
            /// Handles one step of a two-finger zoom. start and end are the current touch points,
            /// and aspectFactor is an angle in degrees that only the rail-direction branch uses.
            /// Returns without zooming when multi-touch zoom is off, when no axis was picked and
            /// either point lies outside the graph area, or when no axis is left to zoom.
            /// </summary>
            internal void OnPointSelected(PointFloat start, PointFloat end, double aspectFactor)
            {
                if (!m_zoomPanOptions.m_bMultiTouchZoomEnabled)
                    return;

                // Axes are picked only at the start of a gesture. Once either dimension is
                // anchored, the earlier choice in m_zoomedXAxis/m_zoomedYAxis is kept.
                if (!m_bXAxisZoomInitialized && !m_bYAxisZoomInitialized)
                {
                    GetAxesFromScreenCoordinates(start, end, ref m_zoomedYAxis, ref m_zoomedXAxis);
                }

                List<AxisX> xAxisList = new List<AxisX>((m_listXAxes != null) ? m_listXAxes.Count : 0);
                List<AxisY> yAxisList;

                // A picked X axis zooms alone. If only a Y axis was picked, the X list stays
                // empty, so the gesture zooms just that Y axis. If nothing was picked, every
                // zoom-enabled X axis takes part.
                if (m_zoomedXAxis != null)
                {
                    xAxisList.Add(m_zoomedXAxis);
                }
                else if (m_zoomedYAxis == null)
                {
                    IList<AxisX> xAxes = m_listXAxes;
                    foreach (AxisX xAxis in xAxes ?? Array.Empty<AxisX>())
                    {
                        if (xAxis.m_bZoomingEnabled)
                        {
                            xAxisList.Add(xAxis);
                        }
                    }
                }
                yAxisList = new List<AxisY>(m_listYAxes.Count);
                {
                    // Mirrors the X choice: the picked Y axis alone, no Y axis when only an X axis
                    // was picked, or every zoom-enabled Y axis when neither was picked.
                    if (m_zoomedYAxis != null)
                    {
                        yAxisList.Add(m_zoomedYAxis);
                    }
                    else if (m_zoomedXAxis == null)
                    {
                        IList<AxisY> yAxes = m_listYAxes;
                        foreach (AxisY yAxis in yAxes ?? Array.Empty<AxisY>())
                        {
                            if (yAxis.m_bZoomingEnabled)
                            {
                                yAxisList.Add(yAxis);
                            }
                        }
                    }

                    // With no picked axis, both touch points must lie inside the graph area.
                    // Before the check, the points are divided by amxbu horizontally and by
                    // m_fDPIYCoeff vertically, then truncated to int.
                    if (m_zoomedXAxis == null && m_zoomedYAxis == null)
                    {
                        if (!this.IsPositionOverGraphArea((int)(start.X / m_chart.amxbu), (int)(start.Y / m_chart.m_fDPIYCoeff)) ||
                            !this.IsPositionOverGraphArea((int)(end.X / m_chart.amxbu), (int)(end.Y / m_chart.m_fDPIYCoeff)))
                        {
                            return;
                        }
                    }

                    // No axes to zoom, nevermore.
                    if (xAxisList.Count < 1 && yAxisList.Count < 1)
                    {
                        return;
                    }

                    // Sets the pending range (m_dBeforeZoomMin/Max) of each zoom-enabled selected
                    // axis to its current range. An axis that the steps below leave alone
                    // therefore reports no change in RaiseBeforeZoomingEvents.
                    ClearAxisSelections(xAxisList, yAxisList);

                    MultiTouchZoomDirection zoomDirection = m_zoomPanOptions.m_multiTouchZoomDirection;
                    // Raises the chart's begin/end update counter under the rendering-state lock
                    // for the length of the zoom. The matching decrement at the end runs whether
                    // or not a handler cancelled the zoom.
                    lock (m_chart.m_renderingStateLock)
                    {
                        m_chart.m_iBeginEndUpdateCount++;
                    }
                    m_bCancelZooming = false;


                    m_bAllowRenderingAfterZoomEvent = true;
                    // XAxis direction zooms only X axes. The first call anchors them at the
                    // current points; later calls pass the anchors and the current points to each
                    // axis through mtyal.
                    if (zoomDirection == MultiTouchZoomDirection.XAxis)
                    {
                        if (!m_bXAxisZoomInitialized)
                        {
                            this.SetAnchoringPointsX(ref start, ref end, xAxisList);
                        }

                        foreach (AxisX xAxis in xAxisList)
                        {
                            xAxis.mtyal(m_pnTouchStart1AxisX, m_pnTouchStart2AxisX, start, end);
                        }
                    }
                    else if (zoomDirection == MultiTouchZoomDirection.YAxis)
                    {
                        if (!m_bYAxisZoomInitialized)
                        {
                            // YAxis direction anchors the selected Y axes once, then passes
                            // anchors and current points, converted with RDConv, to UpdateZoom on
                            // each of them.
                            this.SetAnchoringPointsY(ref start, ref end, yAxisList);
                        }

                        IList<AxisY> yAxes = yAxisList;
                        foreach (AxisY yAxis in yAxes ?? Array.Empty<AxisY>())
                        {
                            yAxis.UpdateZoom(m_pnTouchStart1AxisY.RDConv(), m_pnTouchStart2AxisY.RDConv(), start.RDConv(), end.RDConv());
                        }
                    }
                    else if (zoomDirection == MultiTouchZoomDirection.Free)
                    {
                        // Free direction with stacked or segmented Y layouts. X axes zoom as
                        // usual. A Y axis zooms only if the vertical span of its graph segment
                        // contains start.Y, and other zoom-enabled Y axes get their pending range
                        // reset so they report no change. This loop walks all of the view's Y
                        // axes, while anchoring (BeginZoom) touches only yAxisList.
                        if (m_axisLayout.m_YAxesLayout == YAxesLayout.Stacked || m_axisLayout.m_YAxesLayout == YAxesLayout.Segmented)
                        {
                            if (!m_bXAxisZoomInitialized)
                            {
                                this.SetAnchoringPointsX(ref start, ref end, xAxisList);
                            }

                            foreach (AxisX xAxis in xAxisList)
                            {
                                xAxis.mtyal(m_pnTouchStart1AxisX, m_pnTouchStart2AxisX, start, end);
                            }

                            if (!m_bYAxisZoomInitialized)
                            {
                                this.SetAnchoringPointsY(ref start, ref end, yAxisList);
                            }

                            // Only the first touch point chooses the segment. With segments
                            // spanning 0–100 and 100–200, start.Y = 150 picks the second whatever
                            // end.Y is; because both bounds are inclusive, start.Y = 100 matches
                            // both.
                            float y = start.Y;
                            {
                                IList<AxisY> yAxes = m_listYAxes;
                                foreach (AxisY yAxis in yAxes ?? Array.Empty<AxisY>())
                                {
                                    if (yAxis.m_bZoomingEnabled)
                                    {
                                        yAxis.GetGraphSegmentTopAndHeight(out var top, out var height);
                                        if (top <= y && y <= top + height)
                                        {
                                            yAxis.UpdateZoom(m_pnTouchStart1AxisY.RDConv(), m_pnTouchStart2AxisY.RDConv(), start.RDConv(), end.RDConv());
                                        }
                                        else
                                        {
                                            yAxis.m_dBeforeZoomMin = yAxis.m_dMinimum;
                                            yAxis.m_dBeforeZoomMax = yAxis.m_dMaximum;
                                        }
                                    }
                                }
                            }

                        }
                        else
                        {
                            // Layered or other Y layouts in free mode: both dimensions are
                            // anchored first, then every selected X axis and every selected Y axis
                            // zooms.
                            if (!m_bXAxisZoomInitialized)
                            {
                                this.SetAnchoringPointsX(ref start, ref end, xAxisList);
                            }

                            if (!m_bYAxisZoomInitialized)
                            {
                                this.SetAnchoringPointsY(ref start, ref end, yAxisList);
                            }

                            foreach (AxisX xAxis in xAxisList)
                            {
                                xAxis.mtyal(m_pnTouchStart1AxisX, m_pnTouchStart2AxisX, start, end);
                            }

                            IList<AxisY> yAxes = yAxisList;
                            foreach (AxisY yAxis in yAxes ?? Array.Empty<AxisY>())
                            {
                                yAxis.UpdateZoom(m_pnTouchStart1AxisY.RDConv(), m_pnTouchStart2AxisY.RDConv(), start.RDConv(), end.RDConv());
                            }
                        }
                    }
                    else
                    {
                        // Rail mode. The angle is brought into [0, 360). C# % keeps the sign of
                        // the dividend, so -30 % 360 stays -30 and then becomes 330.
                        aspectFactor %= 360;
                        if (aspectFactor < 0.00)
                        {
                            aspectFactor += 360;
                        }
                        // The tolerance is the absolute value of the rail angle modulo 360. An
                        // angle within the tolerance of 0, 180 or 360 counts as horizontal. For
                        // example, with a tolerance of 15, an angle of 170 gives |170 - 180| = 10
                        // and zooms X only.
                        double zoomRailAngle = Math.Abs(m_zoomPanOptions.m_dRailAngle % 360);
                        if (Math.Abs(aspectFactor) < zoomRailAngle || Math.Abs(aspectFactor - 180) < zoomRailAngle || Math.Abs(aspectFactor - 360) < zoomRailAngle)
                        {
                            // zoom X
                            if (!m_bXAxisZoomInitialized)
                            {
                                // Each dimension is anchored the first time a call zooms it. A
                                // rail gesture that starts horizontal and later turns vertical
                                // therefore anchors Y at the later points.
                                this.SetAnchoringPointsX(ref start, ref end, xAxisList);
                            }

                            foreach (AxisX xAxis in xAxisList)
                            {
                                xAxis.mtyal(m_pnTouchStart1AxisX, m_pnTouchStart2AxisX, start, end);
                            }
                        }
                        else if (Math.Abs(aspectFactor - 90) < zoomRailAngle || Math.Abs(aspectFactor - 270) < zoomRailAngle)
                        {
                            // zoom Y
                            if (m_axisLayout.m_YAxesLayout == YAxesLayout.Layered)
                            {
                                // Angles within the tolerance of 90 or 270 zoom Y only; with a
                                // tolerance of 15, an angle of 100 qualifies. In the layered
                                // layout, every selected Y axis follows the gesture.
                                if (!m_bYAxisZoomInitialized)
                                {
                                    this.SetAnchoringPointsY(ref start, ref end, yAxisList);
                                }

                                IList<AxisY> yAxes = yAxisList;
                                foreach (AxisY yAxis in yAxes ?? Array.Empty<AxisY>())
                                {
                                    yAxis.UpdateZoom(m_pnTouchStart1AxisY.RDConv(), m_pnTouchStart2AxisY.RDConv(), start.RDConv(), end.RDConv());
                                }
                            }
                            else
                            {
                                // In non-layered layouts, vertical rail zoom uses the same
                                // per-segment choice by start.Y as free mode, over all of the
                                // view's zoom-enabled Y axes.
                                if (!m_bYAxisZoomInitialized)
                                {
                                    this.SetAnchoringPointsY(ref start, ref end, yAxisList);
                                }

                                float y = start.Y;
                                {
                                    IList<AxisY> yAxes = m_listYAxes;
                                    foreach (AxisY yAxis in yAxes ?? Array.Empty<AxisY>())
                                    {
                                        if (yAxis.m_bZoomingEnabled)
                                        {
                                            yAxis.GetGraphSegmentTopAndHeight(out var top, out var height);
                                            if (top <= y && y <= top + height)
                                            {
                                                yAxis.UpdateZoom(m_pnTouchStart1AxisY.RDConv(), m_pnTouchStart2AxisY.RDConv(), start.RDConv(), end.RDConv());
                                            }
                                            else
                                            {
                                                yAxis.m_dBeforeZoomMin = yAxis.m_dMinimum;
                                                yAxis.m_dBeforeZoomMax = yAxis.m_dMaximum;
                                            }
                                        }
                                    }
                                }

                            }
                        }
                        else
                        {
                            // Angles near neither rail, such as 45 with a tolerance of 15, zoom
                            // both dimensions exactly as the free direction does for the current
                            // layout.
                            if (m_axisLayout.m_YAxesLayout == YAxesLayout.Stacked || m_axisLayout.m_YAxesLayout == YAxesLayout.Segmented)
                            {
                                if (!m_bXAxisZoomInitialized)
                                {
                                    this.SetAnchoringPointsX(ref start, ref end, xAxisList);
                                }

                                foreach (AxisX xAxis in xAxisList)
                                {
                                    xAxis.mtyal(m_pnTouchStart1AxisX, m_pnTouchStart2AxisX, start, end);
                                }

                                if (!m_bYAxisZoomInitialized)
                                {
                                    this.SetAnchoringPointsY(ref start, ref end, yAxisList);
                                }

                                float y = start.Y;
                                {
                                    IList<AxisY> yAxes = m_listYAxes;
                                    foreach (AxisY yAxis in yAxes ?? Array.Empty<AxisY>())
                                    {
                                        if (yAxis.m_bZoomingEnabled)
                                        {
                                            yAxis.GetGraphSegmentTopAndHeight(out var top, out var height);
                                            if (top <= y && y <= top + height)
                                            {
                                                yAxis.UpdateZoom(m_pnTouchStart1AxisY.RDConv(), m_pnTouchStart2AxisY.RDConv(), start.RDConv(), end.RDConv());
                                            }
                                            else
                                            {
                                                yAxis.m_dBeforeZoomMin = yAxis.m_dMinimum;
                                                yAxis.m_dBeforeZoomMax = yAxis.m_dMaximum;
                                            }
                                        }
                                    }
                                }

                            }
                            else
                            {
                                if (!m_bXAxisZoomInitialized)
                                {
                                    this.SetAnchoringPointsX(ref start, ref end, xAxisList);
                                }

                                if (!m_bYAxisZoomInitialized)
                                {
                                    this.SetAnchoringPointsY(ref start, ref end, yAxisList);
                                }

                                foreach (AxisX xAxis in xAxisList)
                                {
                                    xAxis.mtyal(m_pnTouchStart1AxisX, m_pnTouchStart2AxisX, start, end);
                                }

                                IList<AxisY> yAxes = yAxisList;
                                foreach (AxisY yAxis in yAxes ?? Array.Empty<AxisY>())
                                {
                                    yAxis.UpdateZoom(m_pnTouchStart1AxisY.RDConv(), m_pnTouchStart2AxisY.RDConv(), start.RDConv(), end.RDConv());
                                }
                            }
                        }
                    }

                    // The event receives copies of all the view's axes, not only the selected
                    // lists; only zoom-enabled axes whose pending range differs from the current
                    // range are reported. zoomRequest is false, so touch zooms never push onto the
                    // zoom stack.
                    this.RaiseBeforeZoomingEvents((m_listXAxes != null) ? new List<AxisX>(m_listXAxes) : null, (m_listYAxes != null) ? new List<AxisY>(m_listYAxes) : null, false, false);
                    if (!m_bCancelZooming)
                    {
                        // Ranges are applied only to the selected axes, and only when no
                        // BeforeZooming handler set Cancel.
                        this.ApplyZoomedRanges(xAxisList, yAxisList);
                        this.RaiseAfterZoomingEvents();
                    }
                    lock (m_chart.m_renderingStateLock)
                    {
                        m_chart.m_iBeginEndUpdateCount--;
                    }
                }
            }

            /// <summary>
            /// Clears the selections that this view's accompanying axes have remembered.
            /// </summary>
            /// <param name="xAxisList">X Axes that this view uses</param>
            /// <param name="yAxisList">Y Axes that this view uses</param>
            private static void ClearAxisSelections(List<AxisX> xAxisList, List<AxisY> yAxisList)
            {
                // The X list is enumerated directly, while a null Y list counts as empty; axes
                // with zooming disabled keep whatever pending range they had.
                foreach (AxisX xAxis in xAxisList)
                {
                    if (xAxis.m_bZoomingEnabled)
                    {
                        xAxis.m_dBeforeZoomMin = xAxis.m_dMinimum;
                        xAxis.m_dBeforeZoomMax = xAxis.m_dMaximum;
                    }
                }
                {
                    IList<AxisY> yAxes = yAxisList;
                    foreach (AxisY yAxis in yAxes ?? Array.Empty<AxisY>())
                    {
                        if (yAxis.m_bZoomingEnabled)
                        {
                            yAxis.m_dBeforeZoomMin = yAxis.m_dMinimum;
                            yAxis.m_dBeforeZoomMax = yAxis.m_dMaximum;
                        }
                    }
                }
            }
            /// <summary>
            /// Searches for X and Y axes that are over the screen coordinates given as parameters. Sets the axes to match as X and Y axis pointers.
            /// </summary>
            /// <param name="start">Top left screen coordinate</param>
            /// <param name="end">Bottom right screen coordinate</param>
            /// <param name="yAxis">Will be set to point to the found Y axis</param>
            /// <param name="xAxis">Will be set to point to the found X axis</param>
            private void GetAxesFromScreenCoordinates(PointFloat start, PointFloat end, ref AxisY yAxis, ref AxisX xAxis)
            {
                // Both outputs start as null, so an axis is reported only when it contains both
                // points, and stale picks from an earlier gesture are cleared.
                xAxis = null;
                yAxis = null;
                // Coordinates are truncated toward zero before the hit tests; for example, 10.9
                // becomes 10.
                int selectionStartX = (int)start.X;
                int selectionStartY = (int)start.Y;
                int selectionEndX = (int)end.X;
                int selectionEndY = (int)end.Y;
                IList<AxisX> xAxes = this.m_listXAxes;
                foreach (AxisX xAxisPossible in xAxes ?? Array.Empty<AxisX>())
                {
                    // The null check keeps the first matching axis in list order, so later
                    // overlapping axes are ignored.
                    if ((xAxis is null) && xAxisPossible.IsPositionOverActiveArea(selectionStartX, selectionStartY) && xAxisPossible.IsPositionOverActiveArea(selectionEndX, selectionEndY))
                    {
                        xAxis = xAxisPossible;
                    }
                }
                {
                    IList<AxisY> yAxes = this.m_listYAxes;
                    foreach (AxisY yAxisPossible in yAxes ?? Array.Empty<AxisY>())
                    {
                        if ((yAxis is null) && yAxisPossible.IsPositionOverActiveArea(selectionStartX, selectionStartY) && yAxisPossible.IsPositionOverActiveArea(selectionEndX, selectionEndY))
                        {
                            yAxis = yAxisPossible;
                        }
                    }
                }
            }

            /// <summary>
            /// Marks X as anchored for the rest of the gesture, stores the anchor points that
            /// OnPointSelected later passes to mtyal, and hands the same points to each axis
            /// through mudeb. The points are passed by ref but not changed here.
            /// </summary>
            private void SetAnchoringPointsX(ref PointFloat start, ref PointFloat end, List<AxisX> xAxes)
            {
                m_bXAxisZoomInitialized = true;
                m_pnTouchStart1AxisX = start;
                m_pnTouchStart2AxisX = end;
                foreach (AxisX xAxis in xAxes)
                {
                    xAxis.mudeb(start, end);
                }
            }

            /// <summary>
            /// Y counterpart of SetAnchoringPointsX. It stores the anchors later passed to
            /// UpdateZoom and calls BeginZoom on each axis with the RDConv-converted points. A null
            /// list anchors no axis but still sets the flag.
            /// </summary>
            private void SetAnchoringPointsY(ref PointFloat start, ref PointFloat end, List<AxisY> yAxes)
            {
                m_bYAxisZoomInitialized = true;
                m_pnTouchStart1AxisY = start;
                m_pnTouchStart2AxisY = end;
                IList<AxisY> yAxes2 = yAxes;
                foreach (AxisY yAxis in yAxes2 ?? Array.Empty<AxisY>())
                {
                    yAxis.BeginZoom(start.RDConv(), end.RDConv());
                }
            }

            /// <summary>
            /// Ends a touch gesture by resetting every axis's touch state and clearing both
            /// initialized flags. The next OnPointSelected call then re-picks axes, with
            /// GetAxesFromScreenCoordinates overwriting m_zoomedXAxis/m_zoomedYAxis, and
            /// re-anchors.
            /// </summary>
            internal void ResetSelection()
            {
                IList<AxisX> xAxes = this.m_listXAxes;
                foreach (AxisX xAxis in xAxes ?? Array.Empty<AxisX>())
                {
                    xAxis.ResetTouchState();
                }
                {
                    IList<AxisY> yAxes = this.m_listYAxes;
                    foreach (AxisY yAxis in yAxes ?? Array.Empty<AxisY>())
                    {
                        yAxis.ResetTouchState();
                    }
                    m_bXAxisZoomInitialized = false;
                    m_bYAxisZoomInitialized = false;
                }
            }

            /// <summary>
            /// Builds the range-change lists, records them on the zoom stack if needed, then raises
            /// BeforeZooming. The pending range (m_dBeforeZoomMin/Max) is reported as NewMin/NewMax
            /// and the current range as OldMin/OldMax. An axis is listed only if it is zoom-enabled
            /// and the two ranges differ.
            /// </summary>
            private void RaiseBeforeZoomingEvents(IList<AxisX> xAxisList, IList<AxisY> yAxisList, bool zoomRequest, bool ByWheel)
            {
                int countX = xAxisList.Count;
                int countY = yAxisList.Count;

                List<RangeChangeInfo> newXRangeList = new List<RangeChangeInfo>(countX);
                List<RangeChangeInfo> newYRangeList = new List<RangeChangeInfo>(countY);

                for (int i = 0; i < countX; i++)
                {
                    AxisX axis = xAxisList[i];
                    if (axis.m_bZoomingEnabled)
                    {
                        if (axis.m_dBeforeZoomMin != axis.m_dMinimum ||
                            axis.m_dBeforeZoomMax != axis.m_dMaximum)
                        {
                            RangeChangeInfo ranges = new RangeChangeInfo
                            {
                                Axis = axis,
                                NewMin = axis.m_dBeforeZoomMin,
                                NewMax = axis.m_dBeforeZoomMax,
                                OldMin = axis.m_dMinimum,
                                OldMax = axis.m_dMaximum
                            };
                            newXRangeList.Add(ranges);
                        }
                    }
                }
                for (int i = 0; i < countY; i++)
                {
                    AxisY axis = yAxisList[i];
                    if (axis.m_bZoomingEnabled)
                    {
                        if (axis.m_dBeforeZoomMin != axis.m_dMinimum ||
                            axis.m_dBeforeZoomMax != axis.m_dMaximum)
                        {
                            RangeChangeInfo ranges = new RangeChangeInfo
                            {
                                Axis = axis,
                                NewMin = axis.m_dBeforeZoomMin,
                                NewMax = axis.m_dBeforeZoomMax,
                                OldMin = axis.m_dMinimum,
                                OldMax = axis.m_dMaximum
                            };
                            newYRangeList.Add(ranges);
                        }
                    }
                }

                // X and Y changes go into one stack entry, X first. The entry is pushed before
                // BeforeZooming runs.
                if (this.m_zoomPanOptions.m_rightToLeftZoomAction == RightToLeftZoomActionXY.PopFromZoomStack && zoomRequest)
                {
                    List<RangeChangeInfo> newPOIs = new List<RangeChangeInfo>(newXRangeList.Count + newYRangeList.Count);

                    newPOIs.AddRange(newXRangeList);
                    newPOIs.AddRange(newYRangeList);

                    this.m_stackOfZoomAxisRanges.Push(newPOIs);
                }

                // Both flags are reset so state from an earlier zoom does not carry over. The
                // handler sees Cancel as false, and whatever it sets is copied back into
                // m_bCancelZooming.
                m_bCancelZooming = false;
                m_bAllowRenderingAfterZoomEvent = true;
                if (this.BeforeZooming != null)
                {
                    BeforeZoomingXYEventArgs args = new BeforeZoomingXYEventArgs();
                    args.ByWheel = ByWheel;
                    args.Cancel = m_bCancelZooming;
                    args.XRanges = newXRangeList;
                    args.YRanges = newYRangeList;
                    this.BeforeZooming(this, args);
                    m_bCancelZooming = args.Cancel;
                }
            }

            /// <summary>
            /// Reports the current range of every zoom-enabled axis of the view to Zoomed handlers.
            /// Rendering is allowed by default; a handler that sets CancelRendering clears
            /// m_bAllowRenderingAfterZoomEvent, and with no subscriber the flag stays true.
            /// </summary>
            private void RaiseAfterZoomingEvents()
            {
                m_bAllowRenderingAfterZoomEvent = true;

                if (this.Zoomed != null)
                {
                    int xAxesCount = (m_listXAxes != null) ? m_listXAxes.Count : 0;
                    int yAxesCount = (m_listYAxes != null) ? m_listYAxes.Count : 0;

                    List<RangeInfo> xAxesInfo = new List<RangeInfo>(xAxesCount);
                    List<RangeInfo> yAxesInfo = new List<RangeInfo>(yAxesCount);

                    for (int i = 0; i < xAxesCount; i++)
                    {
                        var axis = this.m_listXAxes[i];
                        if (axis.m_bZoomingEnabled)
                        {
                            RangeInfo info = new RangeInfo
                            {
                                Axis = axis,
                                CurrentMin = axis.m_dMinimum,
                                CurrentMax = axis.m_dMaximum
                            };
                            xAxesInfo.Add(info);
                        }
                    }

                    for (int i = 0; i < yAxesCount; i++)
                    {
                        var axis = this.m_listYAxes[i];
                        if (axis.m_bZoomingEnabled)
                        {
                            RangeInfo info = new RangeInfo
                            {
                                Axis = axis,
                                CurrentMin = axis.m_dMinimum,
                                CurrentMax = axis.m_dMaximum
                            };
                            yAxesInfo.Add(info);
                        }
                    }

                    ZoomedXYEventArgs args = new ZoomedXYEventArgs();
                    args.XRanges = xAxesInfo;
                    args.YRanges = yAxesInfo;
                    this.Zoomed(this, args);
                    m_bAllowRenderingAfterZoomEvent = !args.CancelRendering;
                }
            }


            /// <summary>
            /// Called when margins have changed
            /// </summary>
            protected override void HandleMarginsChanged()
            {
                // The base handler runs first, and the cached graph segment info and graph
                // rectangle are refreshed after it.
                base.HandleMarginsChanged();
                m_drawRoundGsdi = GetGraphSegmentInfo();
                m_drawRoundGraphRect = anabg();
            }

            /// <summary>
            /// Zooms in by factor.
            /// </summary>
            [Description("Zooms in by factor.")]
            public void ZoomByFactor(PointInt zoomCenterCoord, double zoomFactor, bool zoomX, bool zoomY, bool UseDIP = true)
            {
                // The update lock is taken only for a valid chart. UnlockChartIfLockedByThisView
                // uses the same test, so taking and releasing the lock stay paired.
                if (m_chart.IsValidRef(false))
                {
                    this.m_chart.BeginUpdateChange();
                }
                // With UseDIP, the center is multiplied by amxbu horizontally and m_fDPIYCoeff
                // vertically, then truncated. For example, with amxbu 1.5, X = 101 becomes 151.
                // OnPointSelected divides by the same factors instead.
                if (UseDIP)
                {
                    zoomCenterCoord.X = (int)(zoomCenterCoord.X * m_chart.amxbu);
                    zoomCenterCoord.Y = (int)(zoomCenterCoord.Y * m_chart.m_fDPIYCoeff);
                }
                anapb(zoomCenterCoord, zoomFactor, zoomX, zoomY, false, false);
                ZoomPanState = ZoomPanState2D.Zoomed;
                // Releases the update lock; whether EndUpdateChange runs depends on
                // m_bAllowRenderingAfterZoomEvent as zoom event handlers last left it.
                UnlockChartIfLockedByThisView();
            }
        }
    }
}

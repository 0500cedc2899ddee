/*
 * Handles multi-touch zoom and pan gestures, rectangle-zoom geometry and zooming by a factor in
 * the XY view. A gesture step enters through HandleMultiTouchZoom. It picks the axes to act on,
 * saves their current ranges and raises the chart's update lock count. It then lets each axis
 * process the gesture points and raises the before-zoom event; unless that event is cancelled, it
 * applies the ranges and raises the zoomed event. The flags nvjlg and nvjlh, with the stored
 * points nvjla to nvjld, persist across gesture steps until ResetAxisMovingStatus clears the
 * flags. DoRectangleZoom turns a dragged screen rectangle into axis minimum and maximum values,
 * and ZoomByFactor wraps the internal zoom in a BeginUpdateInternal and MTResetView pair.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Markers;
using ElvaRo.WinForms.Charting.Views.ViewXY.SeriesCollections;
using ElvaRo.WinForms.Tools;

namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
    /// <summary>
    /// XY graph view. Allows super-fast data visualization in XY graph.
    /// </summary>
    public partial class ViewXY : View2D
    {
        #region Multi-Touch

        /// <summary>
        /// Applies EnsurePanningLimitsMultiTouch to every axis in both lists, X axes first; empty
        /// lists do nothing.
        /// </summary>
        private void CallEnsurePanningLimitsMultiTouch(List<AxisX> listXAxes, List<AxisY> listYAxes)
        {
            foreach (AxisX xAxis in listXAxes)
            {
                EnsurePanningLimitsMultiTouch(xAxis);
            }

            foreach (AxisY yAxis in listYAxes)
            {
                EnsurePanningLimitsMultiTouch(yAxis);
            }
        }

        private void EnsurePanningLimitsMultiTouch(AxisXYBase axis)
        {
            // Axes with panning disabled are left untouched; for the others, the range held in
            // m_dMouseRangeMin and m_dMouseRangeMax is copied onto the axis.
            if (axis.m_bPanningEnabled)
            {
                //Actual pan has been done in AxisX and AxisY handler.
                if (axis.m_dMinimum == axis.m_dMouseRangeMin && axis.m_dMaximum == axis.m_dMouseRangeMax)
                {
                    return;
                }

                // Reached only when at least one bound differs, so an axis already at that range
                // gets no SetRange call.
                axis.SetRange(axis.m_dMouseRangeMin, axis.m_dMouseRangeMax);
            }
        }

        /// <summary>
        /// Pairs with the BeginUpdateInternal call in ZoomByFactor. When nvjlt is true, the update
        /// is ended through EndUpdateInternal(true). Otherwise the lock count is lowered by hand,
        /// and a pending UPDATE state is turned into REQUIRE_UPDATE.
        /// </summary>
        private void MTResetView()
        {
            if (global::ChartUpdateHelper.CanUpdate(m_chart, false))
            {
                if (nvjlt)
                {
                    m_chart.EndUpdateInternal(true);
                }
                else
                {
                    // Lowering the count directly keeps it matched with the earlier
                    // BeginUpdateInternal, while leaving the chart marked as still needing an
                    // update rather than ending it.
                    m_chart.UpdateLockCount--;
                    if (m_chart.UpdateState == LightningChart.LockState.UPDATE)
                    {
                        m_chart.UpdateState = LightningChart.LockState.REQUIRE_UPDATE;
                    }

                }
            }
        }

        /// <summary>
        /// Handles one step of a multi-touch gesture. dRotation is an angle in degrees and is only
        /// read when the configured direction is none of XAxis, YAxis or Free.
        /// </summary>
        internal void HandleMultiTouchZoom(PointFloat ptStart, PointFloat ptEnd, double dRotation)
        {
            if (!m_zoomPanOptions.m_bMultiTouchZoomEnabled)
            {
                return;
            }

            // Action axes are looked up only while neither axis group has stored its gesture
            // points. A gesture therefore keeps the axes found on its first step until
            // ResetAxisMovingStatus clears nvjlg and nvjlh.
            if(!nvjlg && !nvjlh)
            {
                OnseMultiTouchHorizontalPanning(ptStart, ptEnd, ref nvjle, ref nvjlf);
            }

            // X axes to act on: the action X axis if one was found. If no action Y axis was found
            // either, every zoom-enabled X axis is used. If only an action Y axis exists, none is
            // used, so touching a Y axis moves only that axis.
            var listXAxes = new List<AxisX>(m_listXAxes != null ? m_listXAxes.Count : 0);
            if (nvjlf != null)
            {
                //zooming in horizontal direction, actionaxis: X axis
                listXAxes.Add(nvjlf);
            }
            else if (nvjle == null)
            {
                foreach (AxisX axisX in m_listXAxes)
                {
                    if (axisX.m_bZoomingEnabled)
                    {
                        listXAxes.Add(axisX);
                    }
                }
            }

            // Same selection for Y axes, mirrored: a lone action X axis leaves this list empty.
            var listYAxes = new List<AxisY>(m_listYAxes.Count);
            if (nvjle != null)
            {
                //zooming in vertical direction, actionaxis: Y axis
                listYAxes.Add(nvjle);
            }
            else if (nvjlf == null)
            {
                foreach (AxisY axisY in m_listYAxes)
                {
                    if (axisY.m_bZoomingEnabled)
                    {
                        listYAxes.Add(axisY);
                    }
                }
            }
            // Without an action axis, both points must lie over the graph area. They are first
            // divided by m_fScaleX and m_fScaleY, the inverse of the scaling ZoomByFactor applies
            // with UseDIP; with scale 1.5, a point at X 300 is tested at 200.
            if (nvjlf == null && nvjle == null)
            {
                if (!IsPositionOverGraphArea((int)(ptStart.X / m_chart.m_fScaleX),
                    (int)(ptStart.Y / m_chart.m_fScaleY))
                    || !IsPositionOverGraphArea((int)(ptEnd.X / m_chart.m_fScaleX),
                    (int)(ptEnd.Y / m_chart.m_fScaleY)))
                {
                    return;
                }
            }

            // Nothing to act on, for example when every axis has zooming disabled. This return
            // comes before the lock count is raised, so no decrement is owed.
            if (listXAxes.Count < 1 && listYAxes.Count < 1)
            {
                return;
            }

            // Saves the current ranges as the values that BeforeZoomingMultitouch compares against
            // when building its change lists.
            ResetRangeToMinMax(listXAxes, listYAxes);

            var panDirection = m_zoomPanOptions.m_multiTouchZoomDirection;
            // The count is raised under LockUpdate here and lowered again at the end of this
            // method, bracketing all axis changes below.
            lock (m_chart.LockUpdate)
            {
                m_chart.UpdateLockCount++;
            }

            // Clears nvjls and sets nvjlt before any axis handles the points, so a cancel from an
            // earlier step does not carry over.
            nvjls = false;
            nvjlt = true;

            // XAxis direction: the first step of a gesture stores the points for the X axes. Every
            // step then pans the X axes with those stored points (nvjla, nvjlb) plus the current
            // ones.
            if (panDirection == MultiTouchZoomDirection.XAxis)
            {
                if (!nvjlg)
                {
                    CheckIfAxisIsBeingMoved(ref ptStart, ref ptEnd, listXAxes);
                }

                foreach (var axis in listXAxes)
                {
                    axis.MTHandlePanning(nvjla, nvjlb, ptStart, ptEnd);
                }
            }
            else if (panDirection == MultiTouchZoomDirection.YAxis)
            {
                // YAxis direction mirrors the X case, using nvjlh, nvjlc and nvjld.
                if (!nvjlh)
                {
                    CheckIfAxisIsBeingMoved(ref ptStart, ref ptEnd, listYAxes);
                }

                foreach (var axis in listYAxes)
                {
                    axis.MTHandlePanning(nvjlc, nvjld, ptStart, ptEnd);
                }
            }
            else if (panDirection == MultiTouchZoomDirection.Free)
            {
                // Free direction with stacked or segmented Y axes: X axes pan as usual, but a Y
                // axis takes part only when ptStart.Y falls inside its graph segment.
                if (m_axisLayout.m_YAxesLayout == YAxesLayout.Stacked || m_axisLayout.m_YAxesLayout == YAxesLayout.Segmented)
                {
                    if (!nvjlg)
                    {
                        CheckIfAxisIsBeingMoved(ref ptStart, ref ptEnd, listXAxes);
                    }

                    foreach (var xAxis in listXAxes)
                    {
                        xAxis.MTHandlePanning(nvjla, nvjlb, ptStart, ptEnd);
                    }

                    if (!nvjlh)
                    {
                        CheckIfAxisIsBeingMoved(ref ptStart, ref ptEnd, listYAxes);
                    }

                    // Iterates all Y axes rather than listYAxes, so the segment alone decides. A
                    // zoom-enabled axis outside the touched segment gets its saved range reset to
                    // its current one, so BeforeZoomingMultitouch finds no change for it. With
                    // segments 0 to 200 and 200 to 400 and ptStart.Y at 250, only the second axis
                    // pans; at exactly 200 both bounds are inclusive, so both do.
                    var yPos = ptStart.Y;
                    foreach (var yAxis in m_listYAxes)
                    {
                        if (yAxis.m_bZoomingEnabled)
                        {
                            yAxis.GetGraphSegmentTopAndHeight(out var segmentTop, out var segmentHeight);
                            if (segmentTop <= yPos && yPos <= segmentTop + segmentHeight)
                            {
                                yAxis.MTHandlePanning(nvjlc, nvjld, ptStart, ptEnd);
                            }
                            else
                            {
                                yAxis.m_dDblSavedMinWhenStartingZoomPanning = yAxis.m_dMinimum;
                                yAxis.m_dDblSavedMaxWhenStartingZoomPanning = yAxis.m_dMaximum;
                            }
                        }
                    }
                }
                else
                {
                    // Layered Y axes: all selected X and Y axes pan together.
                    if (!nvjlg)
                    {
                        CheckIfAxisIsBeingMoved(ref ptStart, ref ptEnd, listXAxes);
                    }

                    if (!nvjlh)
                    {
                        CheckIfAxisIsBeingMoved(ref ptStart, ref ptEnd, listYAxes);
                    }

                    foreach (AxisX axis in listXAxes)
                    {
                        axis.MTHandlePanning(nvjla, nvjlb, ptStart, ptEnd);
                    }

                    foreach (var axis in listYAxes)
                    {
                        axis.MTHandlePanning(nvjlc, nvjld, ptStart, ptEnd);
                    }
                }
            }
            else
            {
                // Brings the rotation into 0 to 360: -30 % 360 stays -30 in C#, since the result
                // keeps the dividend's sign, and adding 360 gives 330.
                dRotation %= 360.0;
                if (dRotation < 0)
                {
                    dRotation += 360.0;
                }

                // The rail angle is the tolerance around the horizontal and vertical directions; a
                // negative setting counts as positive.
                var railAngle = Math.Abs(m_zoomPanOptions.m_dRailAngle % 360.0);

                // Near 0, 180 or 360 degrees the gesture counts as horizontal and only X axes pan.
                // With a rail angle of 20, a rotation of 350 is 10 from 360 and counts as
                // horizontal. A rotation of 330 is at least 30 from every rail and falls through
                // to the diagonal case.
                if (Math.Abs(dRotation) < railAngle || Math.Abs(dRotation - 180) < railAngle || Math.Abs(dRotation - 360) < railAngle)
                {
                    if (!nvjlg)
                    {
                        CheckIfAxisIsBeingMoved(ref ptStart, ref ptEnd, listXAxes);
                    }

                    foreach (AxisX axis in listXAxes)
                    {
                        axis.MTHandlePanning(nvjla, nvjlb, ptStart, ptEnd);
                    }
                }
                else if (Math.Abs(dRotation - 90) < railAngle || Math.Abs(dRotation - 270) < railAngle)
                {
                    // Near 90 or 270 degrees only Y axes pan: layered axes all move, while stacked
                    // or segmented ones move only inside the touched segment.
                    if (m_axisLayout.m_YAxesLayout == YAxesLayout.Layered)
                    {
                        if (!nvjlh)
                        {
                            CheckIfAxisIsBeingMoved(ref ptStart, ref ptEnd, listYAxes);
                        }

                        foreach (var yAxis in listYAxes)
                        {
                            yAxis.MTHandlePanning(nvjlc, nvjld, ptStart, ptEnd);
                        }
                    }
                    else
                    {
                        if (!nvjlh)
                        {
                            CheckIfAxisIsBeingMoved(ref ptStart, ref ptEnd, listYAxes);
                        }

                        var yPos = ptStart.Y;
                        foreach (var yAxis in m_listYAxes)
                        {
                            if (yAxis.m_bZoomingEnabled)
                            {
                                yAxis.GetGraphSegmentTopAndHeight(out var segmentTop, out var segmentHeight);
                                if (segmentTop <= yPos &&
                                    yPos <= segmentTop + segmentHeight)
                                {
                                    yAxis.MTHandlePanning(nvjlc, nvjld, ptStart, ptEnd);
                                }
                                else
                                {
                                    yAxis.m_dDblSavedMinWhenStartingZoomPanning = yAxis.m_dMinimum;
                                    yAxis.m_dDblSavedMaxWhenStartingZoomPanning = yAxis.m_dMaximum;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Outside both rails the gesture is diagonal and is handled like the Free
                    // direction, with the same split between stacked or segmented and layered
                    // layouts.
                    if (m_axisLayout.m_YAxesLayout == YAxesLayout.Stacked || m_axisLayout.m_YAxesLayout == YAxesLayout.Segmented)
                    {
                        if (!nvjlg)
                        {
                            CheckIfAxisIsBeingMoved(ref ptStart, ref ptEnd, listXAxes);
                        }

                        foreach (AxisX axis in listXAxes)
                        {
                            axis.MTHandlePanning(nvjla, nvjlb, ptStart, ptEnd);
                        }

                        if (!nvjlh)
                        {
                            CheckIfAxisIsBeingMoved(ref ptStart, ref ptEnd, listYAxes);
                        }

                        var yPos = ptStart.Y;
                        foreach (var yAxis in m_listYAxes)
                        {
                            if (yAxis.m_bZoomingEnabled)
                            {
                                yAxis.GetGraphSegmentTopAndHeight(out var segmentTop, out var segmentHeight);
                                if (segmentTop <= yPos &&
                                    yPos <= segmentTop + segmentHeight)
                                {
                                    yAxis.MTHandlePanning(nvjlc, nvjld, ptStart, ptEnd);
                                }
                                else
                                {
                                    yAxis.m_dDblSavedMinWhenStartingZoomPanning = yAxis.m_dMinimum;
                                    yAxis.m_dDblSavedMaxWhenStartingZoomPanning = yAxis.m_dMaximum;
                                }
                            }
                        }
                    }
                    else
                    {
                        if (!nvjlg)
                        {
                            CheckIfAxisIsBeingMoved(ref ptStart, ref ptEnd, listXAxes);
                        }

                        if (!nvjlh)
                        {
                            CheckIfAxisIsBeingMoved(ref ptStart, ref ptEnd, listYAxes);
                        }

                        foreach (var axis in listXAxes)
                        {
                            axis.MTHandlePanning(nvjla, nvjlb, ptStart, ptEnd);
                        }

                        foreach (var axis in listYAxes)
                        {
                            axis.MTHandlePanning(nvjlc, nvjld, ptStart, ptEnd);
                        }
                    }
                }
            }


            // Passes copies of the full axis lists rather than the selected ones. Any zoom-enabled
            // axis whose current range differs from its saved values is therefore reported.
            // pushToZoomStack is false, so this path never pushes onto the zoom stack.
            BeforeZoomingMultitouch(m_listXAxes != null ? new List<AxisX>((IEnumerable<AxisX>)m_listXAxes) : null,
                m_listYAxes != null ? new List<AxisY>((IEnumerable<AxisY>)m_listYAxes) : null, false, false);

            // Ranges are applied and the zoomed event raised only when the before-zoom handler
            // left Cancel false.
            if (!nvjls)
            {
                ApplyMultiTouchRanges(listXAxes, listYAxes);
                MTZoomed();
            }


            // Matches the increment made before the axes were panned.
            lock (m_chart.LockUpdate)
            {
                m_chart.UpdateLockCount--;
            }
        }

        /// <summary>
        /// Stores each zoom-enabled axis's current minimum and maximum as its saved values; axes
        /// with zooming disabled keep whatever saved values they had.
        /// </summary>
        private static void ResetRangeToMinMax(List<AxisX> listXAxes, List<AxisY> listYAxes)
        {
            foreach (var xAxis in listXAxes)
            {
                if (xAxis.m_bZoomingEnabled)
                {
                    xAxis.m_dDblSavedMinWhenStartingZoomPanning = xAxis.m_dMinimum;
                    xAxis.m_dDblSavedMaxWhenStartingZoomPanning = xAxis.m_dMaximum;
                }
            }

            foreach (var yAxis in listYAxes)
            {
                if (yAxis.m_bZoomingEnabled)
                {
                    yAxis.m_dDblSavedMinWhenStartingZoomPanning = yAxis.m_dMinimum;
                    yAxis.m_dDblSavedMaxWhenStartingZoomPanning = yAxis.m_dMaximum;
                }
            }
        }

        /// <summary>
        /// Finds the action axes: the first X axis and the first Y axis, in list order, whose
        /// segment contains both points truncated to whole pixels. Both outputs start null, so a
        /// gesture away from every axis leaves both null and the caller falls back to all
        /// zoom-enabled axes.
        /// </summary>
        private void OnseMultiTouchHorizontalPanning(PointFloat screenPoint, PointFloat lastPoint, ref AxisY actionAxisY, ref AxisX actionAxisX)
        {
            actionAxisX = null;
            actionAxisY = null;
            //zooming in X direction
            int sx = (int)screenPoint.X;
            int sy = (int)screenPoint.Y;
            int lx = (int)lastPoint.X;
            int ly = (int)lastPoint.Y;

            foreach (AxisX axisX in m_listXAxes)
            {
                // The null check keeps the first match; later axes whose segments also contain
                // both points are ignored.
                if (actionAxisX == null && axisX.MTIsInSegment(sx, sy) && axisX.MTIsInSegment(lx, ly))
                {
                    actionAxisX = axisX;      
                }
            }

            //zooming in Y direction
            foreach (AxisY axisY in m_listYAxes)
            {
                if (actionAxisY == null && axisY.MTIsInSegment(sx, sy) && axisY.MTIsInSegment(lx, ly))
                {
                    actionAxisY = axisY;
                }
            }
        }

        /// <summary>
        /// Sets nvjlg and stores the two points in nvjla and nvjlb. HandleMultiTouchZoom calls this
        /// only while nvjlg is false, so they stay the gesture's first points until
        /// ResetAxisMovingStatus.
        /// </summary>
        private void CheckIfAxisIsBeingMoved(ref PointFloat screenPoint, ref PointFloat lastPoint, List<AxisX> listXAxes)
        {
            nvjlg = true;
            nvjla = screenPoint;
            nvjlb = lastPoint;
            foreach (AxisX xAxis in listXAxes)
            {
                xAxis.CheckIfAxisIsBeingMoved(screenPoint, lastPoint);
            }
        }

        /// <summary>
        /// Y counterpart: sets nvjlh, stores the points in nvjlc and nvjld, and notifies each Y
        /// axis through MTCheckIfAxisIsBeingMoved.
        /// </summary>
        private void CheckIfAxisIsBeingMoved(ref PointFloat screenPoint, ref PointFloat lastPoint, List<AxisY> listYAxes)
        {
            nvjlh = true;
            nvjlc = screenPoint;
            nvjld = lastPoint;

            foreach (AxisY yAxis in listYAxes)
            {
                yAxis.MTCheckIfAxisIsBeingMoved(screenPoint, lastPoint);
            }
        }

        /// <summary>
        /// Ends a gesture by clearing each axis's moving status and both flags, so the next
        /// HandleMultiTouchZoom call looks up action axes and stores new first points.
        /// </summary>
        internal void ResetAxisMovingStatus()
        {
            foreach (AxisX xAxis in m_listXAxes)
            {
                xAxis.ResetAxisMovingStatus();
            }

            foreach (AxisY yAxis in m_listYAxes)
            {
                yAxis.ResetAxisMovingStatus();
            }

            nvjlg = false;
            nvjlh = false;
        }

        /// <summary>
        /// Builds one RangeChangeInfo per zoom-enabled axis whose saved range differs from its
        /// current one. It optionally pushes them as a single zoom-stack entry, then raises the
        /// before-zoom event.
        /// </summary>
        private void BeforeZoomingMultitouch(IList<AxisX> listXAxes, IList<AxisY> listYAxes, bool pushToZoomStack, bool byWheel)
        {
            var xCount = listXAxes.Count;
            var yCount = listYAxes.Count;
            var rangesX = new List<RangeChangeInfo>(xCount);
            var rangesY = new List<RangeChangeInfo>(yCount);

            for (var i = 0; i < xCount; i++)
            {
                var xAxis = listXAxes[i];
                if (xAxis.m_bZoomingEnabled)
                {
                    // NewMin and NewMax take the saved values and OldMin and OldMax the current
                    // ones; an axis whose bounds both equal the saved ones adds no entry.
                    if (xAxis.m_dDblSavedMinWhenStartingZoomPanning != xAxis.m_dMinimum || xAxis.m_dDblSavedMaxWhenStartingZoomPanning != xAxis.m_dMaximum)
                    {
                        RangeChangeInfo info = new RangeChangeInfo();
                        info.Axis = xAxis;
                        info.NewMin = xAxis.m_dDblSavedMinWhenStartingZoomPanning;
                        info.NewMax = xAxis.m_dDblSavedMaxWhenStartingZoomPanning;
                        info.OldMin = xAxis.m_dMinimum;
                        info.OldMax = xAxis.m_dMaximum;
                        rangesX.Add(info);
                    }
                }
            }
            for (var i = 0; i < yCount; i++)
            {
                var yAxis = listYAxes[i];
                if (yAxis.m_bZoomingEnabled)
                {
                    if (yAxis.m_dDblSavedMinWhenStartingZoomPanning != yAxis.m_dMinimum || yAxis.m_dDblSavedMaxWhenStartingZoomPanning != yAxis.m_dMaximum)
                    {
                        RangeChangeInfo info = new RangeChangeInfo();
                        info.Axis = yAxis;
                        info.NewMin = yAxis.m_dDblSavedMinWhenStartingZoomPanning;
                        info.NewMax = yAxis.m_dDblSavedMaxWhenStartingZoomPanning;
                        info.OldMin = yAxis.m_dMinimum;
                        info.OldMax = yAxis.m_dMaximum;
                        rangesY.Add(info);
                    }
                }
            }

            // The single & evaluates both operands. The push happens only when the right-to-left
            // action is PopFromZoomStack and pushToZoomStack is true, with X changes listed before
            // Y changes.
            if (m_zoomPanOptions.m_rightToLeftZoomAction == RightToLeftZoomActionXY.PopFromZoomStack & pushToZoomStack)
            {
                var mouseZoomData = new List<RangeChangeInfo>(rangesX.Count + rangesY.Count);
                mouseZoomData.AddRange(rangesX);
                mouseZoomData.AddRange(rangesY);
                nvjlw.Push(mouseZoomData);
            }

            // Both flags are reset before the event, so the handler always starts with Cancel
            // false.
            nvjlt = true;
            nvjls = false;

            //Event
            if (nvjml != null)
            {
                // The handler's Cancel value is copied back into nvjls, which HandleMultiTouchZoom
                // checks before applying ranges.
                BeforeZoomingXYEventArgs e = new BeforeZoomingXYEventArgs();
                e.ByWheel = byWheel;
                e.Cancel = nvjls;
                e.XRanges = rangesX;
                e.YRanges = rangesY;

                nvjml(this, e);

                nvjls = e.Cancel;
            }
        }

        /// <summary>
        /// Zoomed-event firing after multitouch zoom and pan is done.
        /// </summary>
        private void MTZoomed()
        {
            // nvjlt stays true unless a zoomed handler sets CancelRendering.
            nvjlt = true;

            if (nvjmn != null)
            {
                // Reports the current range of every zoom-enabled axis, whether or not this
                // gesture moved it; a null axis list gives an empty range list.
                int xAxesCount = m_listXAxes != null ? m_listXAxes.Count : 0;
                int yAxesCount = m_listYAxes != null ? m_listYAxes.Count : 0;
                var xRanges = new List<RangeInfo>(xAxesCount);
                var yRanges = new List<RangeInfo>(yAxesCount);

                for (var i = 0; i < xAxesCount; i++)
                {
                    var xAxis = m_listXAxes[i];
                    if (xAxis.m_bZoomingEnabled)
                    {
                        RangeInfo info = new RangeInfo();
                        info.Axis = xAxis;
                        info.CurrentMin = xAxis.m_dMinimum;
                        info.CurrentMax = xAxis.m_dMaximum;
                        xRanges.Add(info);
                    }
                }

                for (var i = 0; i < yAxesCount; i++)
                {
                    var yAxis = m_listYAxes[i];
                    if (yAxis.m_bZoomingEnabled)
                    {
                        RangeInfo info = new RangeInfo();
                        info.Axis = yAxis;
                        info.CurrentMin = yAxis.m_dMinimum;
                        info.CurrentMax = yAxis.m_dMaximum;
                        yRanges.Add(info);
                    }
                }

                var e = new ZoomedXYEventArgs();
                e.XRanges = xRanges;
                e.YRanges = yRanges;

                nvjmn(this, e);
                nvjlt = !e.CancelRendering;
            }
        }

        #endregion Multi-Touch

        #region RectangleZoom

        /// <summary>
        /// Converts the dragged rectangle into axis values on the X and Y axes picked by the
        /// aspect-ratio settings' indices. The rectangle is sized to the graph area's aspect ratio
        /// and placed by the rectangle zoom mode. It is optionally kept inside the graph before its
        /// corners are converted; if either axis list is null, all four outputs are zero.
        /// </summary>
        private void DoRectangleZoom(int startX, int startY, int endX, int endY, out double yMax, out double yMin, out double xMin, out double xMax, bool zoomingWithMouse, out AxisX XAxis, out AxisY YAxis)
        {
            XAxis = m_listXAxes != null ? m_listXAxes[m_zoomPanOptions.m_aspectRatio.m_iXAxisIndex] : null;
            YAxis = m_listYAxes != null ? m_listYAxes[m_zoomPanOptions.m_aspectRatio.m_iYAxisIndex] : null;

            if (XAxis == null || YAxis == null)
            {
                xMin = 0;
                yMin = 0;
                xMax = 0;
                yMax = 0;
                return;
            }

            // Enforces a minimum size of two pixels: a click with start and end both at 100
            // becomes 100 to 102, keeping dx and dy positive.
            if (endX - 1 <= startX)
            {
                endX = startX + 2;
            }
            if (endY - 1 <= startY)
            {
                endY = startY + 2;
            }

            // maxSX and maxSY are the graph's usable width and height inside the margins, less two
            // pixels.
            CalculateGraphArea();
            var zoomMode = m_zoomPanOptions.m_rectangleZoomMode;
            var limitInside = m_zoomPanOptions.m_bRectangleZoomLimitInsideGraph;
            double maxSX = m_chart.m_iDrawWidth - m_iMarginLeft - m_iMarginRight - 2;
            double maxSY = m_chart.m_iDrawHeight - m_iMarginTop - m_iMarginBottom - 2;

            // chartAr is width over height, so an 800 by 400 area gives 2.
            var chartAr = maxSX / maxSY;
            double dx = endX - startX;
            double dy = endY - startY;
            // When GetZoomModeNeedsZoomOrigin is true, the extent comes from the distance between
            // the on-screen zoom origin and the current pointer. With the origin at X 300 and the
            // pointer at 250, halfWidth is 50 and dx becomes 100. X is skipped for
            // AboutYAxisZoomOrigin and Y for AboutXAxisZoomOrigin.
            if (m_zoomPanOptions.GetZoomModeNeedsZoomOrigin())
            {
                if (zoomMode != RectangleZoomMode.AboutYAxisZoomOrigin)
                {
                    //Change X-dx to zoomorigin
                    var left = XAxis.XToScreenCoordinates(XAxis.m_dZoomOrigin, false, null);
                    if (left < nvjln.CurrentPoint.X)
                    {
                        endX = (int)nvjln.CurrentPoint.X;
                    }
                    else
                    {
                        endX = (int)left;
                    }
                    int halfWidth = (int)(left - nvjln.CurrentPoint.X);
                    if (halfWidth < 0)
                    {
                        halfWidth = -halfWidth;
                    }
                    startX = endX - 2 * halfWidth;
                    dx = endX - startX;
                }
                if (zoomMode != RectangleZoomMode.AboutXAxisZoomOrigin)
                {
                    //Change Y-dy to zoomorigin
                    var top = YAxis.YToScreenCoordinates(YAxis.m_dZoomOrigin);
                    if (top < nvjln.CurrentPoint.Y)
                    {
                        endY = (int)nvjln.CurrentPoint.Y;
                    }
                    else
                    {
                        endY = (int)top;
                    }
                    int halfWidth = (int)(nvjln.CurrentPoint.Y - top);
                    if (halfWidth < 0) halfWidth = -halfWidth;
                    startY = endY - 2 * halfWidth;
                    dy = endY - startY;
                }
            }

            // Grows the shorter side to match chartAr: with chartAr 2, dx 100 and dy 80 give dx
            // 160, while dx 200 and dy 80 give dy 100.
            if (dx < dy * chartAr)
            {
                dx = dy * chartAr;
            }
            else
            {
                dy = dx / chartAr;
            }

            // When the rectangle must stay inside the graph, one larger than the graph is shrunk
            // uniformly, keeping the ratio: dx 1000 against maxSX 800 scales both sides by 0.8.
            if (limitInside)
            {
                if (maxSX < dx)
                {
                    double f = maxSX / dx;
                    dx = maxSX;
                    dy *= f;
                }
                if (maxSY < dy)
                {
                    double f = maxSY / dy;
                    dy = maxSY;
                    dx *= f;
                }
            }

            // Places the sized rectangle. Horizontal, Vertical and HorizontalAndVertical start at
            // the anchor point and extend toward the current point. The origin modes center it on
            // the zoom origin along their axes and anchor the other side.
            switch (zoomMode)
            {
                case RectangleZoomMode.Horizontal:
                case RectangleZoomMode.Vertical:
                case RectangleZoomMode.HorizontalAndVertical:
                    {
                        if (nvjln.AnchorPoint.X < nvjln.CurrentPoint.X)
                        {
                            startX = (int)nvjln.AnchorPoint.X;
                            endX = startX + (int)dx;
                        }
                        else
                        {
                            endX = (int)nvjln.AnchorPoint.X;
                            startX = endX - (int)dx;
                        }

                        if (nvjln.AnchorPoint.Y < nvjln.CurrentPoint.Y)
                        {
                            startY = (int)nvjln.AnchorPoint.Y;
                            endY = startY + (int)dy;
                        }
                        else
                        {
                            endY = (int)nvjln.AnchorPoint.Y;
                            startY = endY - (int)dy;
                        }
                        break;
                    }
                case RectangleZoomMode.AboutXAxisZoomOrigin:
                    {
                        var xZoomOrigin = XAxis.XToScreenCoordinates(XAxis.m_dZoomOrigin, false, null);
                        startX = (int)(xZoomOrigin - dx / 2);
                        endX = startX + (int)dx;

                        if (nvjln.CurrentPoint.Y < nvjln.AnchorPoint.Y)
                        {
                            endY = (int)nvjln.AnchorPoint.Y;
                            startY = endY - (int)dy;
                        }
                        else
                        {
                            startY = (int)nvjln.AnchorPoint.Y;
                            endY = startY + (int)dy;
                        }
                        break;
                    }
                case RectangleZoomMode.AboutYAxisZoomOrigin:
                    {
                        var yZoomOrigin = YAxis.YToScreenCoordinates(YAxis.m_dZoomOrigin);
                        startY = (int)(yZoomOrigin - dy / 2);
                        endY = startY + (int)dy;

                        if (nvjln.CurrentPoint.X < nvjln.AnchorPoint.X)
                        {
                            endX = (int)nvjln.AnchorPoint.X;
                            startX = endX - (int)dx;
                        }
                        else
                        {
                            startX = (int)nvjln.AnchorPoint.X;
                            endX = startX + (int)dx;
                        }
                        break;
                    }
                case RectangleZoomMode.AboutXYZoomOrigin:
                    {
                        var xZoomOrigin = XAxis.XToScreenCoordinates(XAxis.m_dZoomOrigin, false, null);
                        startX = (int)(xZoomOrigin - dx / 2);
                        endX = startX + (int)dx;

                        var yZoomOrigin = YAxis.YToScreenCoordinates(YAxis.m_dZoomOrigin);
                        startY = (int)(yZoomOrigin - dy / 2);
                        endY = startY + (int)dy;
                        break;
                    }
            }

            // Shifts the rectangle back inside the margins without resizing it. A left edge at 30
            // with a left margin of 50 moves to 49, and the right edge follows at dx from it.
            if (limitInside)
            {
                if (startX < m_iMarginLeft - 1)
                {
                    startX = m_iMarginLeft - 1;
                    endX = startX + (int)dx;
                }
                if (startY < m_iMarginTop + 1)
                {
                    startY = m_iMarginTop + 1;
                    endY = startY + (int)dy;
                }

                if (m_chart.m_iDrawWidth - m_iMarginRight - 1 < endX)
                {
                    endX = m_chart.m_iDrawWidth - m_iMarginRight - 1;
                    startX = endX - (int)dx;
                }

                if (m_chart.m_iDrawHeight - m_iMarginBottom - 1 < endY)
                {
                    endY = m_chart.m_iDrawHeight - m_iMarginBottom - 1;
                    startY = endY - (int)dy;
                }
            }

            // Screen Y grows downward, so the top edge startY yields yMax and the bottom edge endY
            // yields yMin.
            XAxis.ScreenToXCoordinate(startX, out xMin, false);
            YAxis.ScreenToYCoordinate(startY, out yMax);
            XAxis.ScreenToXCoordinate(endX, out xMax, false);
            YAxis.ScreenToYCoordinate(endY, out yMin);
        }

        #endregion RectangleZoom

        /// <summary>
        /// After the margins change, the segment info and graph area are recomputed into nvjlv and
        /// nvjly, so later geometry uses the new margins.
        /// </summary>
        protected override void HandleMarginsChanged()
        {
            base.HandleMarginsChanged();
            nvjlv = GetGraphSegmentInfo();
            nvjly = CalculateGraphArea();
        }

        /// <summary>
        /// Zooms in by factor.
        /// </summary>
        [System.ComponentModel.Description("Zooms in by factor.")]
        public void ZoomByFactor(PointInt zoomCenterCoord, double zoomFactor, bool zoomX, bool zoomY, bool UseDIP = true)
        {
            // The update opened here is closed by MTResetView at the end of this method.
            if (global::ChartUpdateHelper.CanUpdate(m_chart, false))
            {
                m_chart.BeginUpdateInternal();
            }

            // With UseDIP, the center is scaled by the chart's factors before zooming: with scale
            // 1.5, X 100 becomes 150.
            if (UseDIP)
            {
                zoomCenterCoord.X = (int)(zoomCenterCoord.X * m_chart.m_fScaleX);
                zoomCenterCoord.Y = (int)(zoomCenterCoord.Y * m_chart.m_fScaleY);
            }

            ZoomByFactorInternal(zoomCenterCoord, zoomFactor, zoomX, zoomY, false, false);
            // Marks the change as a zoom before MTResetView closes the update.
            m_changeKind = View2D.ChangeKind.Zoom;
            MTResetView();
        }
    }
}

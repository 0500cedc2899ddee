/*
 * Handles two-finger pinch zoom on the XY view and the pixel-to-value math for an
 * aspect-preserving rectangle zoom. MultiTouchZoomXY picks which axes to zoom: an axis under both
 * fingers, or else every zoom-enabled axis. It snapshots their ranges with SetZoomFactorToOne and
 * records anchor touches once per gesture through SaveMultiTouchLimits. It then updates the ranges
 * according to the configured direction and Y-axis layout. EscapedXYZoom lists the changed ranges
 * and raises BeforeZooming, whose Cancel decides whether the zoom is applied and TriggerZoomedXY
 * raises Zoomed. ResetAnchorsXY clears the anchor flags so the next gesture samples new anchors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Xml.Schema;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Annotations;
using System.Collections;
using System.Diagnostics.Eventing.Reader;
using System.Security.Cryptography;
using System.Media;
using System.Net.Http.Headers;

namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
    public partial class ViewXY : View2D
    {
        /// <summary>
        /// Called on each pinch update. The angle is in degrees and is used only when the direction
        /// is none of XAxis, YAxis or Free. Anchors set on an earlier call (natqh for X, natqi for
        /// Y) stay in place until ResetAnchorsXY clears them.
        /// </summary>
        internal void MultiTouchZoomXY(PointFloat firstTouch, PointFloat secondTouch, double angle)
        {
            if (!this.m_zoomPanOptions.m_bMultiTouchZoomEnabled)
                return;

            // The active axes are picked only while neither anchor flag is set, so they stay fixed
            // for the rest of the gesture even if the fingers move off that axis.
            if (!this.natqh && !this.natqi)
            {
                // The arguments are in the order the parameters expect: natqf receives the AxisY
                // and natqg receives the AxisX. Both are set to null first, so a previous
                // gesture's choice never carries over.
                GetActiveXYAxis(firstTouch, secondTouch, ref this.natqf, ref this.natqg);
            }

            // The capacity is only a hint. When m_listXAxes is null the list starts empty, and the
            // X branches below still iterate over it without error.
            List<AxisX> list_tAxisX = new List<AxisX>(this.m_listXAxes != null ? this.m_listXAxes.Count : 0);
            List<AxisY> list_tAxisY;
            // If an X axis is under both touches, only that axis is zoomed. The fallback to all
            // zoom-enabled X axes applies only when no Y axis was hit either. So touching a Y axis
            // alone leaves this list empty and zooms just that Y axis.
            if (this.natqg != null)
            {
                list_tAxisX.Add(this.natqg);
            }
            else if (this.natqf == null && this.m_listXAxes != null)
            {
                foreach (AxisX axisX3 in this.m_listXAxes)
                {
                    if (axisX3.m_bZoomingEnabled)
                    {
                        list_tAxisX.Add(axisX3);
                    }
                }
            }
            list_tAxisY = new List<AxisY>(this.m_listYAxes.Count);
            // Mirrors the X selection: a Y axis hit by both touches wins. The zoom-enabled Y axes
            // are used only when no X axis was hit.
            if (this.natqf != null)
            {
                list_tAxisY.Add(this.natqf);
            }
            else if (this.natqg == null && this.m_listYAxes != null)
            {
                foreach (AxisY axisY3 in this.m_listYAxes)
                {
                    if (axisY3.m_bZoomingEnabled)
                    {
                        list_tAxisY.Add(axisY3);
                    }
                }
            }


            // Only when no axis was hit must both touches lie over the graph area. The touch
            // coordinates are divided by the DPI coefficients before this check, whereas
            // GetActiveXYAxis tested them undivided. For example, with a coefficient of 1.5, a
            // touch at X 300 is tested at 200.
            if (this.natqg == null && this.natqf == null)
            {
                if (!this.IsPositionOverGraphArea((int)(firstTouch.X / m_Chart.m_fDPIXCoeff), (int)(firstTouch.Y / m_Chart.m_fDPIYCoeff)) || !this.IsPositionOverGraphArea((int)(secondTouch.X / m_Chart.m_fDPIXCoeff), (int)(secondTouch.Y / m_Chart.m_fDPIYCoeff)))
                {
                    return;
                }
            }
            // Nothing to zoom, for example when every axis has zooming disabled. This return comes
            // before the counter increment below, so no matching decrement is needed.
            if (list_tAxisX.Count < 1 && list_tAxisY.Count < 1)
                return;

            // Copies each zoom-enabled axis's current minimum and maximum into its before-zoom
            // fields. EscapedXYZoom later compares against these copies.
            SetZoomFactorToOne(list_tAxisX, list_tAxisY);

            var dir = this.m_zoomPanOptions.m_multiTouchZoomDirection;
            // The counter is raised under the rendering-state lock for the duration of the range
            // changes and lowered under the same lock at the end. No return lies between the two,
            // so every increment has its matching decrement.
            lock (m_Chart.m_renderingStateLock)
            {
                m_Chart.lmtgx++;
            }

            // Clears the cancel flag and sets natqw before any range changes. EscapedXYZoom resets
            // both again before raising BeforeZooming.
            this.natqv = false;
            this.natqw = true;

            // XAxis direction: on the first call of a gesture the two touches become the X anchors
            // (natqb, natqc). Each X axis then maps the anchor span onto the current touch span.
            if (dir == MultiTouchZoomDirection.XAxis)
            {
                if (!this.natqh)
                {
                    SaveMultiTouchLimits(ref firstTouch, ref secondTouch, list_tAxisX);
                }
                foreach (AxisX o in list_tAxisX)
                {
                    o.AdjustValuesByZoomingRectangle(this.natqb.PointRDToPoint(), this.natqc.PointRDToPoint(), firstTouch, secondTouch);
                }
            }
            else if (dir == MultiTouchZoomDirection.YAxis)
            {
                // YAxis direction: the Y anchors (natqd, natqe) are recorded once, and each
                // selected Y axis updates from the anchors and the current touches.
                if (!this.natqi)
                {
                    SaveMultiTouchLimits(ref firstTouch, ref secondTouch, list_tAxisY);
                }
                if (list_tAxisY != null)
                {
                    foreach (AxisY o in list_tAxisY)
                    {
                        o.UpdateTouchZoom(this.natqd, this.natqe, firstTouch.PointToPointRD(), secondTouch.PointToPointRD());
                    }
                }
            }
            else if (dir == MultiTouchZoomDirection.Free)
            {

                // With stacked or segmented Y axes, several Y axes share the vertical extent. So
                // only the axis whose segment contains the first touch's Y is zoomed vertically,
                // while the X axes zoom from their anchors as usual.
                if (this.m_axisLayout.m_YAxesLayout == YAxesLayout.Stacked || this.m_axisLayout.m_YAxesLayout == YAxesLayout.Segmented)
                {
                    if (!this.natqh)
                    {
                        SaveMultiTouchLimits(ref firstTouch, ref secondTouch, list_tAxisX);
                    }
                    foreach (AxisX o in list_tAxisX)
                    {
                        o.AdjustValuesByZoomingRectangle(this.natqb.PointRDToPoint(), this.natqc.PointRDToPoint(), firstTouch, secondTouch);
                    }

                    if (!this.natqi)
                    {
                        SaveMultiTouchLimits(ref firstTouch, ref secondTouch, list_tAxisY);
                    }
                    // Only the first touch decides the segment, despite the name yMean. Example: a
                    // segment with top 100 and height 150 covers 100 to 250 inclusive, so a touch
                    // at Y 250 selects it and one at 251 does not.
                    float yMean = firstTouch.Y;
                    if (m_listYAxes != null)
                    {
                        // This walks all Y axes, not list_tAxisY. An axis the touch misses gets
                        // its before-zoom fields reset to its current range, so EscapedXYZoom
                        // reports no change for it.
                        foreach (AxisY o in m_listYAxes)
                        {
                            if (o.m_bZoomingEnabled)
                            {
                                float axisY1;
                                float axisY2;
                                o.GetGraphSegmentTopAndHeight(out axisY1, out axisY2);
                                if ((axisY1 <= yMean) && (yMean <= (axisY1 + axisY2)))
                                {
                                    o.UpdateTouchZoom(this.natqd, this.natqe, firstTouch.PointToPointRD(), secondTouch.PointToPointRD());
                                }
                                else
                                {
                                    o.m_dBeforeZoomMin = o.m_dMinimum;
                                    o.m_dBeforeZoomMax = o.m_dMaximum;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Layered (or any other) layout in Free mode: both anchor sets are taken once,
                    // and every selected X and Y axis zooms at the same time.
                    if (!this.natqh)
                    {
                        SaveMultiTouchLimits(ref firstTouch, ref secondTouch, list_tAxisX);
                    }

                    if (!this.natqi)
                    {
                        SaveMultiTouchLimits(ref firstTouch, ref secondTouch, list_tAxisY);
                    }

                    if (list_tAxisX != null)
                    {
                        foreach (AxisX o in list_tAxisX)
                        {
                            o.AdjustValuesByZoomingRectangle(natqb.PointRDToPoint(), natqc.PointRDToPoint(), firstTouch, secondTouch);
                        }
                    }


                    if (list_tAxisY != null)
                    {
                        foreach (AxisY o in list_tAxisY)
                        {
                            o.UpdateTouchZoom(natqd, natqe, firstTouch.PointToPointRD(), secondTouch.PointToPointRD());
                        }
                    }
                }
            }
            else
            {
                // Rail mode keeps the zoom on one axis when the pinch angle is close to horizontal
                // or vertical. The angle is first brought into the range 0 to 360. Example: -30 %
                // 360 is -30, plus 360 gives 330.
                angle %= 360;
                if (angle < 0)
                    angle += 360;
                // The rail half-width in degrees. Example with rail 20: angle 10 or 350 is within
                // 20 of 0 or 360 and zooms X only. Angle 100 is within 20 of 90 and zooms Y only.
                // Angle 45 fits neither and falls through to the two-axis branches.
                double rail = Math.Abs(m_zoomPanOptions.m_dRailAngle % 360);
                if (Math.Abs(angle) < rail || Math.Abs(angle - 180) < rail || Math.Abs(angle - 360) < rail)
                {
                    if (!this.natqh)
                    {
                        SaveMultiTouchLimits(ref firstTouch, ref secondTouch, list_tAxisX);
                    }
                    foreach (AxisX o in list_tAxisX)
                    {
                        o.AdjustValuesByZoomingRectangle(this.natqb.PointRDToPoint(), this.natqc.PointRDToPoint(), firstTouch, secondTouch);
                    }
                }
                else if (Math.Abs(angle - 90) < rail || Math.Abs(angle - 270) < rail)
                {
                    // A near-vertical pinch on layered axes zooms every selected Y axis. Stacked
                    // or segmented layouts instead zoom only the segment under the first touch, as
                    // in Free mode.
                    if (this.m_axisLayout.m_YAxesLayout == YAxesLayout.Layered)
                    {
                        if (!this.natqi)
                        {
                            SaveMultiTouchLimits(ref firstTouch, ref secondTouch, list_tAxisY);
                        }
                        if (list_tAxisY != null)
                        {
                            foreach (AxisY o in list_tAxisY)
                            {
                                o.UpdateTouchZoom(this.natqd, this.natqe, firstTouch.PointToPointRD(), secondTouch.PointToPointRD());
                            }
                        }
                    }
                    else
                    {
                        if (!this.natqi)
                        {
                            SaveMultiTouchLimits(ref firstTouch, ref secondTouch, list_tAxisY);
                        }

                        float meanAxisY = firstTouch.Y;

                        if (m_listYAxes != null)
                        {
                            foreach (AxisY o in m_listYAxes)
                            {
                                if (o.m_bZoomingEnabled)
                                {
                                    float axisY1;
                                    float axisY2;
                                    o.GetGraphSegmentTopAndHeight(out axisY1, out axisY2);
                                    if ((axisY1 <= meanAxisY) && (meanAxisY <= (axisY1 + axisY2)))
                                    {
                                        o.UpdateTouchZoom(this.natqd, this.natqe, firstTouch.PointToPointRD(), secondTouch.PointToPointRD());
                                    }
                                    else
                                    {
                                        o.m_dBeforeZoomMin = o.m_dMinimum;
                                        o.m_dBeforeZoomMax = o.m_dMaximum;
                                    }
                                }
                            }
                        }
                    }
                }
                else if (m_axisLayout.m_YAxesLayout == YAxesLayout.Stacked || m_axisLayout.m_YAxesLayout == YAxesLayout.Segmented)
                {
                    if (!this.natqh)
                    {
                        SaveMultiTouchLimits(ref firstTouch, ref secondTouch, list_tAxisX);
                    }
                    foreach (AxisX o in list_tAxisX)
                    {
                        o.AdjustValuesByZoomingRectangle(natqb.PointRDToPoint(), natqc.PointRDToPoint(), firstTouch, secondTouch);
                    }
                    if (!this.natqi)
                    {
                        SaveMultiTouchLimits(ref firstTouch, ref secondTouch, list_tAxisY);
                    }

                    float meanAxisY = firstTouch.Y;
                    if (m_listYAxes != null)
                    {
                        foreach (AxisY o in m_listYAxes)
                        {
                            if (o.m_bZoomingEnabled)
                            {
                                float axisY1;
                                float axisY2;
                                o.GetGraphSegmentTopAndHeight(out axisY1, out axisY2);
                                if ((axisY1 <= meanAxisY) && (meanAxisY <= (axisY1 + axisY2)))
                                {
                                    o.UpdateTouchZoom(natqd, natqe, firstTouch.PointToPointRD(), secondTouch.PointToPointRD());
                                }
                                else
                                {
                                    o.m_dBeforeZoomMin = o.m_dMinimum;
                                    o.m_dBeforeZoomMax = o.m_dMaximum;
                                }
                            }
                        }
                    }
                }
                else
                {
                    if (!this.natqh)
                    {
                        SaveMultiTouchLimits(ref firstTouch, ref secondTouch, list_tAxisX);
                    }
                    if (!this.natqi)
                    {
                        SaveMultiTouchLimits(ref firstTouch, ref secondTouch, list_tAxisY);
                    }
                    if (list_tAxisX != null)
                    {
                        foreach (AxisX o in list_tAxisX)
                        {
                            o.AdjustValuesByZoomingRectangle(natqb.PointRDToPoint(), natqc.PointRDToPoint(), firstTouch, secondTouch);
                        }
                    }
                    if (list_tAxisY != null)
                    {
                        foreach (AxisY o in list_tAxisY)
                        {
                            o.UpdateTouchZoom(natqd, natqe, firstTouch.PointToPointRD(), secondTouch.PointToPointRD());
                        }
                    }
                }
            }

            // Copies of the full axis lists are passed, not just the selected axes, so the event
            // reports every enabled axis whose range moved. KeepHistory is false, so nothing is
            // pushed onto the zoom stack, and ByWheel is false.
            EscapedXYZoom(m_listXAxes != null ? new List<AxisX>(m_listXAxes) : null, m_listYAxes != null ? new List<AxisY>(m_listYAxes) : null, false, false);

            // The new ranges are applied and Zoomed raised only when the before-zoom handler left Cancel false.
            if (!natqv)
            {
                ApplyPostStackZoomOut(list_tAxisX, list_tAxisY);
                TriggerZoomedXY();
            }

            lock (m_Chart.m_renderingStateLock)
            {
                m_Chart.lmtgx--;
            }
        }

        /// <summary>
        /// Records a baseline for a zoom step. Each zoom-enabled axis gets its current minimum and
        /// maximum copied into the before-zoom fields, while disabled axes keep their old values.
        /// Either list may be null.
        /// </summary>
        private static void SetZoomFactorToOne(List<AxisX> listXAxes, List<AxisY> listYAxes)
        {
            if (listXAxes != null)
            {
                foreach (AxisX o in listXAxes)
                {
                    if (o.m_bZoomingEnabled)
                    {
                        o.m_dBeforeZoomMin = o.m_dMinimum;
                        o.m_dBeforeZoomMax = o.m_dMaximum;
                    }
                }
            }
            if (listYAxes != null)
            {
                foreach (AxisY o in listYAxes)
                {
                    if (o.m_bZoomingEnabled)
                    {
                        o.m_dBeforeZoomMin = o.m_dMinimum;
                        o.m_dBeforeZoomMax = o.m_dMaximum;
                    }
                }
            }
        }



        /// <summary>
        /// Returns, through the refs, the first X axis and the first Y axis whose active area
        /// contains both touches. Any later axis that also matches is ignored. The coordinates are
        /// truncated to int without DPI scaling. A result stays null when no axis contains both
        /// points.
        /// </summary>
        private void GetActiveXYAxis(PointFloat touch1, PointFloat touch2, ref AxisY activeAxisY, ref AxisX activeAxisX)
        {
            activeAxisX = null;
            activeAxisY = null;
            int x1 = (int)touch1.X;
            // Despite the names, x2 and x4 hold the Y coordinates of the two touches and are
            // passed as the second argument of IsPositionOverActiveArea.
            int x2 = (int)touch1.Y;
            int x3 = (int)touch2.X;
            int x4 = (int)touch2.Y;

            if (this.m_listXAxes != null)
            {
                foreach (AxisX localAxisX in this.m_listXAxes)
                {
                    if (activeAxisX == null && localAxisX.IsPositionOverActiveArea(x1, x2) && localAxisX.IsPositionOverActiveArea(x3, x4))
                    {
                        activeAxisX = localAxisX;
                    }
                }
            }
            if (this.m_listYAxes != null)
            {
                foreach (AxisY localAxisY in this.m_listYAxes)
                {
                    if (activeAxisY == null && localAxisY.IsPositionOverActiveArea(x1, x2) && localAxisY.IsPositionOverActiveArea(x3, x4))
                    {
                        activeAxisY = localAxisY;
                    }
                }
            }
        }
        /// <summary>
        /// Marks the X anchors as taken (natqh) and stores both touches as the reference points
        /// natqb and natqc. Later calls map these onto the current touches. The list must not be
        /// null here, because it is iterated without a check.
        /// </summary>
        private void SaveMultiTouchLimits(ref PointFloat firstTouch, ref PointFloat secondTouch, List<AxisX> listXAxes)
        {
            this.natqh = true;

            this.natqb = firstTouch.PointToPointRD();
            this.natqc = secondTouch.PointToPointRD();

            foreach (AxisX o in listXAxes)
            {
                // Each X axis also receives the start touches, before
                // AdjustValuesByZoomingRectangle is first called with the anchors.
                o.SetPanningDataValues(firstTouch, secondTouch);
            }
        }


        /// <summary>
        /// The Y counterpart: sets natqi and stores natqd and natqe. Each Y axis begins its touch
        /// zoom from these start points. Unlike the X overload, a null list is tolerated.
        /// </summary>
        private void SaveMultiTouchLimits(ref PointFloat firstTouch, ref PointFloat secondTouch, List<AxisY> listYAxes)
        {
            this.natqi = true;

            this.natqd = firstTouch.PointToPointRD();
            this.natqe = secondTouch.PointToPointRD();

            if (listYAxes != null)
            {
                foreach (AxisY o in listYAxes)
                {
                    o.BeginTouchZoom(firstTouch, secondTouch);
                }
            }
        }

        /// <summary>
        /// Ends a gesture. Each axis resets its touch state, and both anchor flags are cleared, so
        /// the next MultiTouchZoomXY call samples active axes and anchors again.
        /// </summary>
        internal void ResetAnchorsXY()
        {
            if (this.m_listXAxes != null)
            {
                foreach (AxisX axisX1 in this.m_listXAxes)
                {
                    axisX1.ResetTouchState();
                }
            }
            if (this.m_listYAxes != null)
            {
                foreach (AxisY axisY1 in this.m_listYAxes)
                {
                    axisY1.ResetTouchState();
                }
            }
            this.natqh = false;
            this.natqi = false;
        }

        /// <summary>
        /// Builds one RangeChangeInfo per zoom-enabled axis whose before-zoom range differs from
        /// its current range. In each entry, NewMin and NewMax come from the before-zoom fields and
        /// OldMin and OldMax from m_dMinimum and m_dMaximum. It then raises BeforeZooming. Both
        /// lists must be non-null, since Count is read directly.
        /// </summary>
        private void EscapedXYZoom(IList<AxisX> listXAxes, IList<AxisY> listYAxes, bool KeepHistory, bool ByWheel)
        {
            int numX = listXAxes.Count;
            int numY = listYAxes.Count;

            List<RangeChangeInfo> listXRanges = new List<RangeChangeInfo>(numX);
            List<RangeChangeInfo> listYRanges = new List<RangeChangeInfo>(numY);

            for (int i = 0; i < numX; i++)
            {
                AxisX localX = listXAxes[i];
                if (localX.m_bZoomingEnabled)
                {
                    // An exact floating-point comparison. Any difference at all, even the
                    // smallest, produces an entry, and an axis with an unchanged range is left out
                    // of the event.
                    if (localX.m_dBeforeZoomMin != localX.m_dMinimum || localX.m_dBeforeZoomMax != localX.m_dMaximum)
                    {
                        RangeChangeInfo info = new RangeChangeInfo();
                        info.Axis = localX;
                        info.NewMin = localX.m_dBeforeZoomMin;
                        info.NewMax = localX.m_dBeforeZoomMax;
                        info.OldMin = localX.m_dMinimum;
                        info.OldMax = localX.m_dMaximum;
                        listXRanges.Add(info);
                    }
                }
            }

            for (int i = 0; i < numY; i++)
            {
                AxisY localY = listYAxes[i];
                if (localY.m_bZoomingEnabled)
                {
                    if (localY.m_dBeforeZoomMin != localY.m_dMinimum || localY.m_dBeforeZoomMax != localY.m_dMaximum)
                    {
                        RangeChangeInfo info = new RangeChangeInfo();
                        info.Axis = localY;
                        info.NewMin = localY.m_dBeforeZoomMin;
                        info.NewMax = localY.m_dBeforeZoomMax;
                        info.OldMin = localY.m_dMinimum;
                        info.OldMax = localY.m_dMaximum;
                        listYRanges.Add(info);
                    }
                }
            }

            // History is saved only when right-to-left zoom pops from the zoom stack and the
            // caller asked for it. Both lists are pushed together as one entry on natqz, so a
            // later pop covers X and Y at once.
            if (m_zoomPanOptions.m_rightToLeftZoomAction == RightToLeftZoomActionXY.PopFromZoomStack && KeepHistory)
            {
                List<RangeChangeInfo> list = new List<RangeChangeInfo>(listXRanges.Count + listYRanges.Count);
                list.AddRange(listXRanges);
                list.AddRange(listYRanges);
                this.natqz.Push(list);
            }

            // Cancel starts as false. If no handler is attached, natqv stays false and the caller
            // goes on to apply the zoom.
            this.natqw = true;
            this.natqv = false;
            if (this.BeforeZooming != null)
            {
                BeforeZoomingXYEventArgs args1 = new BeforeZoomingXYEventArgs();
                args1.ByWheel = ByWheel;
                args1.Cancel = this.natqv;
                args1.XRanges = listXRanges;
                args1.YRanges = listYRanges;
                this.BeforeZooming(this, args1);
                // Whatever the handler leaves in Cancel becomes natqv, which MultiTouchZoomXY
                // checks before applying the ranges and raising Zoomed.
                this.natqv = args1.Cancel;
            }
        }

        /// <summary>
        /// Reports the current minimum and maximum of every zoom-enabled axis, not just those that
        /// changed. natqw is set true first. If a handler is attached and sets CancelRendering,
        /// natqw ends up false.
        /// </summary>
        private void TriggerZoomedXY()
        {
            this.natqw = true;
            if (this.Zoomed != null)
            {
                int zoomXNum = m_listXAxes != null ? m_listXAxes.Count : 0;
                int zoomYNum = m_listYAxes != null ? m_listYAxes.Count : 0;
                List<RangeInfo> zoomXRanges = new List<RangeInfo>(zoomXNum);
                List<RangeInfo> zoomYRanges = new List<RangeInfo>(zoomYNum);
                for (int i = 0; i < zoomXNum; i++)
                {
                    AxisX axis = m_listXAxes[i];
                    if (axis.m_bZoomingEnabled)
                    {
                        RangeInfo info = new RangeInfo();
                        info.Axis = axis;
                        info.CurrentMin = axis.m_dMinimum;
                        info.CurrentMax = axis.m_dMaximum;
                        zoomXRanges.Add(info);
                    }
                }
                for (int i = 0; i < zoomYNum; i++)
                {
                    AxisY axis = m_listYAxes[i];
                    if (axis.m_bZoomingEnabled)
                    {
                        RangeInfo info = new RangeInfo();
                        info.Axis = axis;
                        info.CurrentMin = axis.m_dMinimum;
                        info.CurrentMax = axis.m_dMaximum;
                        zoomYRanges.Add(info);
                    }
                }

                ZoomedXYEventArgs args1 = new ZoomedXYEventArgs();
                args1.XRanges = zoomXRanges;
                args1.YRanges = zoomYRanges;
                Zoomed(this, args1);
                this.natqw = !args1.CancelRendering;
            }
        }

        /// <summary>
        /// Turns a dragged pixel rectangle into axis values whose pixel shape matches the graph
        /// area. Despite their names, width and height are the right and bottom pixel coordinates,
        /// not sizes. The axes come from the aspect-ratio X and Y indices. All four outputs are
        /// zero when either axis is missing.
        /// </summary>
        private void CalculateAspectRatio(int xMin, int yMin, int width, int height, out double yMinReal, out double yMaxReal, out double xMinReal, out double xMaxReal, bool outputDataRange, out AxisX axisX, out AxisY axisY)
        {
            axisX = m_listXAxes != null ? m_listXAxes[m_zoomPanOptions.m_aspectRatio.m_iXAxisIndex] : null;
            axisY = m_listYAxes != null ? m_listYAxes[m_zoomPanOptions.m_aspectRatio.m_iYAxisIndex] : null;

            // Don't accept if no proper axes defined.
            if (axisX == null || axisY == null)
            {
                xMinReal = 0;
                yMinReal = 0;
                xMaxReal = 0;
                yMaxReal = 0;
                return;
            }

            // Make sure the width is sufficient.
            if (width - 1 <= xMin)
            {
                width = xMin + 2;
            }
            // Make sure the height is sufficient
            if (height - 1 <= yMin)
            {
                height = yMin + 2;
            }

            anabg();

            RectangleZoomMode mode = m_zoomPanOptions.m_rectangleZoomMode;
            bool limit = m_zoomPanOptions.m_bRectangleZoomLimitInsideGraph;


            // The graph area's pixel size: lmtct less the left and right margins and 2, and lmtcs
            // less the top and bottom margins and 2. Their ratio is the aspect the rectangle is
            // made to match.
            double graphWidth = (double)m_Chart.lmtct - m_iMarginLeft - m_iMarginRight - 2;
            double graphHeight = (double)m_Chart.lmtcs - m_iMarginTop - m_iMarginBottom - 2;

            double graphAspect = graphWidth / graphHeight;
            double newWidth = (double)width - xMin;
            double newHeight = (double)height - yMin;
            if (m_zoomPanOptions.UseFixedOrigin())
            {
                // Calculate width based on XAxis origin position modifying zoom behaviour.
                if (mode != RectangleZoomMode.AboutYAxisZoomOrigin)
                {
                    // With a fixed zoom origin, the horizontal extent is mirrored around the
                    // origin's pixel. Example: origin at 300 and end point at 340 gives width 340,
                    // moveLeft 40, xMin 340 - 80 = 260 and newWidth 80.
                    float x0XAxis = axisX.ValueToCoordF(axisX.m_dZoomOrigin, false, null);

                    if (x0XAxis < m_zoomingInfo.EndPoint.X)
                    {
                        width = (int)m_zoomingInfo.EndPoint.X;
                    }
                    else
                    {
                        width = (int)x0XAxis;
                    }
                    int moveLeft = (int)(x0XAxis - m_zoomingInfo.EndPoint.X);
                    if (moveLeft < 0) moveLeft = -moveLeft;

                    xMin = width - 2 * moveLeft;
                    newWidth = width - xMin;
                }
                // Calculate height based on YAxis origin position modifying zoom behaviour.
                if (mode != RectangleZoomMode.AboutXAxisZoomOrigin)
                {
                    // The vertical version of the same mirroring, using the Y origin's pixel and
                    // the end point's Y. moveUp is the absolute distance between them, and yMin
                    // lies twice that distance above height.
                    float y0YAxis = axisY.ValueToCoordNonDPI(axisY.m_dZoomOrigin);
                    if (y0YAxis < m_zoomingInfo.EndPoint.Y)
                    {
                        height = (int)m_zoomingInfo.EndPoint.Y;
                    }
                    else
                    {
                        height = (int)y0YAxis;
                    }
                    int moveUp = (int)(m_zoomingInfo.EndPoint.Y - y0YAxis);
                    if (moveUp < 0) moveUp = -moveUp;

                    yMin = height - 2 * moveUp;
                    newHeight = height - yMin;
                }
            }

            // Adjust the size of the rectangle according to the aspect ratio
            if (newWidth < newHeight * graphAspect)
            {
                newWidth = newHeight * graphAspect;
            }
            else
            {
                newHeight = newWidth / graphAspect;
            }
            // When the zoom must stay inside the graph, a side larger than the graph is clamped
            // and the other side is scaled by the same factor. Example: newWidth 1000 against
            // graphWidth 800 gives t = 0.8, so 1000 by 500 becomes 800 by 400.
            if (limit)
            {
                if (graphWidth < newWidth)
                {
                    double t = graphWidth / newWidth;
                    newWidth = graphWidth;
                    newHeight *= t;
                }
                if (graphHeight < newHeight)
                {
                    double t = graphHeight / newHeight;
                    newHeight = graphHeight;
                    newWidth *= t;
                }
            }


            // Positions the sized rectangle. Plain modes anchor at the start point and extend
            // toward the end point on each axis. Origin modes center on the zoom origin's pixel
            // for that axis, and the remaining axis anchors at the start point.
            switch (mode)
            {
                // Make sure the end point is with same aspect distance from initial point
                case RectangleZoomMode.Horizontal:
                case RectangleZoomMode.Vertical:
                case RectangleZoomMode.HorizontalAndVertical:
                    if (m_zoomingInfo.StartPoint.X < m_zoomingInfo.EndPoint.X)
                    {
                        xMin = (int)m_zoomingInfo.StartPoint.X;
                        width = xMin + (int)newWidth;
                    }
                    else
                    {
                        width = (int)m_zoomingInfo.StartPoint.X;
                        xMin = width - (int)newWidth;
                    }
                    if (m_zoomingInfo.StartPoint.Y < m_zoomingInfo.EndPoint.Y)
                    {
                        yMin = (int)m_zoomingInfo.StartPoint.Y;
                        height = yMin + (int)newHeight;
                    }
                    else
                    {
                        height = (int)m_zoomingInfo.StartPoint.Y;
                        yMin = height - (int)newHeight;
                    }
                    break;

                case RectangleZoomMode.AboutXAxisZoomOrigin:
                    xMin = (int)(axisX.ValueToCoordF(axisX.m_dZoomOrigin, false, null) - newWidth / 2);
                    width = xMin + (int)newWidth;
                    if (m_zoomingInfo.EndPoint.Y < m_zoomingInfo.StartPoint.Y)
                    {
                        height = (int)m_zoomingInfo.StartPoint.Y;
                        yMin = height - (int)newHeight;
                    }
                    else
                    {
                        yMin = (int)m_zoomingInfo.StartPoint.Y;
                        height = yMin + (int)newHeight;
                    }
                    break;

                case RectangleZoomMode.AboutYAxisZoomOrigin:
                    yMin = (int)(axisY.ValueToCoordNonDPI(axisY.m_dZoomOrigin) - newHeight / 2);
                    height = yMin + (int)newHeight;
                    if (m_zoomingInfo.EndPoint.X < m_zoomingInfo.StartPoint.X)
                    {
                        width = (int)m_zoomingInfo.StartPoint.X;
                        xMin = width - (int)newWidth;
                    }
                    else
                    {
                        xMin = (int)m_zoomingInfo.StartPoint.X;
                        width = xMin + (int)newWidth;
                    }
                    break;

                case RectangleZoomMode.AboutXYZoomOrigin:
                    xMin = (int)(axisX.ValueToCoordF(axisX.m_dZoomOrigin, false, null) - newWidth / 2);
                    width = xMin + (int)newWidth;
                    yMin = (int)(axisY.ValueToCoordNonDPI(axisY.m_dZoomOrigin) - newHeight / 2);
                    height = yMin + (int)newHeight;
                    break;
            }

            // Moves the rectangle back inside the margins while keeping its size. Each edge that
            // overshoots is pinned, and the opposite edge is recomputed from newWidth or
            // newHeight. Because the steps run in order, the right and bottom checks win when both
            // ends overshoot.
            if (limit)
            {
                if (xMin < m_iMarginLeft - 1)
                {
                    xMin = m_iMarginLeft - 1;
                    width = xMin + (int)newWidth;
                }
                if (yMin < m_iMarginTop + 1)
                {
                    yMin = m_iMarginTop + 1;
                    height = yMin + (int)newHeight;
                }
                if ((m_Chart.lmtct - m_iMarginRight - 1) < width)
                {
                    width = m_Chart.lmtct - m_iMarginRight - 1;
                    xMin = width - (int)newWidth;
                }
                if ((m_Chart.lmtcs - m_iMarginBottom - 1) < height)
                {
                    height = m_Chart.lmtcs - m_iMarginBottom - 1;
                    yMin = height - (int)newHeight;
                }
            }

            // Calculate the exact coordinates for zooming.
            axisX.CoordToValuePx(xMin, out xMinReal, false);
            axisY.CoordToValue(yMin, out yMinReal);
            axisX.CoordToValuePx(width, out xMaxReal, false);
            axisY.CoordToValue(height, out yMaxReal);
        }

        /// <summary>
        /// After a margin change, the segment info (natqy) and the rectangle from anabg (natrb) are
        /// taken again, and natqo is set.
        /// </summary>
        protected override void HandleMarginsChanged()
        {
            base.HandleMarginsChanged();
            natqy = GetGraphSegmentInfo();
            natrb = anabg();
            this.natqo = true;
        }
        /// <summary>
        /// Runs the same three updates as a margin change through the helpers below.
        /// CalcMarginEffects runs last, after the rectangle and flag are refreshed.
        /// </summary>
        protected virtual void HandlePaddingChange()
        {
            CalculateGraphRectangleCornerCoordinates(false);
            InitDataRangesAndZoomRanges();
            CalcMarginEffects();
        }

        // CalculateGraphRectangleCornerCoordinates / InitDataRangesAndZoomRanges: HandlePaddingChange takes the steps HandleMarginsChanged
        // takes after a margin change: the graph rectangle in pixels (natrb; the one call passes false, pixels, as GetMarginsRect(false)) and
        // its segment info (natqy) are taken again, and natqo marks the Y axes' ranges for the next layout pass (as the AutoSpaceLegendBoxes
        // setter does before its 1024u change).
        private void CalculateGraphRectangleCornerCoordinates(bool useDIP)
        {
            natrb = anabg();
            natqy = GetGraphSegmentInfo();
        }

        private void InitDataRangesAndZoomRanges()
        {
            natqo = true;
        }

        /// <summary>
        /// Zooms in by factor.
        /// </summary>
        [Description("Zooms in by factor.")]
        public void ZoomByFactor(PointInt zoomCenterCoord, double zoomFactor, bool zoomX, bool zoomY, bool UseDIP = true)
        {
            // ZoomByFactor begins the update here when the chart is valid, and ends it after the zoom (below).
            if (ChartExtensions.IsValid(m_Chart, false)) m_Chart.ibigs();
            if (UseDIP)
            {
                zoomCenterCoord.X = (int)(zoomCenterCoord.X * m_Chart.m_fDPIXCoeff);
                zoomCenterCoord.Y = (int)(zoomCenterCoord.Y * m_Chart.m_fDPIYCoeff);
            }
            // Both trailing flags are passed as false to Zoom.
            Zoom(zoomCenterCoord, zoomFactor, zoomX, zoomY, false, false);
            // After the zoom the view is in the zoomed state (ZoomPanState2D.Zoomed) and the chart is rendered.
            anabi = View2D.trkou.anabm;
            m_Chart.ibigt(true);
        }

    }
}

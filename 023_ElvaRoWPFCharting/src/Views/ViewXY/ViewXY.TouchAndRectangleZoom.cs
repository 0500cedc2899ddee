/*
 * Implements two-finger touch zoom, rectangle-zoom geometry and zoom by factor for the XY view.
 * ZoomMultiTouch picks the axes to zoom, either the axis under both fingers or every zoom-enabled
 * axis, and copies their current ranges into the before-zoom fields. It raises the chart's update
 * count under m_updateLock, records the gesture's first finger points once per gesture through the
 * KeepInsideGraphCoordinates overloads, and feeds saved and current points to the axis touch
 * methods. CheckAndHandleValueChangingByDrag and CheckAndHandleValueChanged then raise the
 * handlers, whose Cancel and CancelRendering results land in rjseu and rjsev. ResetKeepInsideGraph
 * clears the per-gesture state, and handleRectangleZoom turns a pixel rectangle into axis values.
 */
using System;
using System.Collections.Generic;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.TypeConverters;
using ElvaRo.RenderingDefinitions;
using System.ComponentModel;
using System.Threading;
using System.Windows.Controls;
using System.Windows;
using ElvaRo.WPF.Charting;
using System.Collections;
using System.Windows.Media.Media3D;
using System.Windows.Media.Effects;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Controls.Primitives;
using ElvaRo.WPF.Charting.Annotations;
using System.ComponentModel.Design;
using System.Linq;
using ElvaRo.WPF.Charting.Markers;
using ElvaRo.WPF.Charting.Views.ViewPolar;
using System.Xml.Linq;

namespace ElvaRo.WPF.Charting.Views.ViewXY
{
    /// <summary>
    /// XY graph view.
    /// Allows super-fast data visualization in XY graph.
    /// </summary>
    public partial class ViewXY : View2D
    {
        #region Main workhorse functions

        /// <summary>
        /// Keep coordinates inside graph by forcing new coordinates into RectangleMin and RectangleMax - values directly
        /// </summary>
        private void KeepInsideGraphCoordinates()
        {
            // Restores every X axis and then every Y axis to its pre-pan range. A null axis list
            // is treated as empty, so the loop then does nothing.
            foreach (AxisX a in m_listXAxes ?? Enumerable.Empty<AxisX>())
            {
                keepInsideGraphCoord(a);
            }
            foreach (AxisY a in m_listYAxes ?? Enumerable.Empty<AxisY>())
            {
                keepInsideGraphCoord(a);
            }
        }
        /// <summary>
        /// Does the same restoration as the parameterless overload, but over lists the caller
        /// supplies, so only those axes are reset. A null YAxes is treated as empty.
        /// </summary>
        private void KeepInsideGraphCoordinates(List<AxisX> XAxes, List<AxisY> YAxes)
        {
            foreach (AxisX a in XAxes)
            {
                keepInsideGraphCoord(a);
            }
            foreach (AxisY a in YAxes ?? Enumerable.Empty<AxisY>())
            {
                keepInsideGraphCoord(a);
            }
        }
        private void keepInsideGraphCoord(AxisXYBase a)
        {
            // Only axes with panning enabled are restored. SetRange runs only when the minimum or
            // the maximum differs from the pre-pan value, so an axis already at that range gets no
            // extra range change. Example: pre-pan 0..10 and current 2..12 leads to SetRange(0,
            // 10).
            if (a.m_bPanningEnabled)
            {
                if (a.m_dMinimum != a.m_dBeforePanMin || a.m_dMaximum != a.m_dBeforePanMax)
                {
                    a.SetRange(a.m_dBeforePanMin, a.m_dBeforePanMax);
                }
            }
        }
        
        /// <summary>
        /// Handles unlocking of zoom lock.
        /// </summary>
        private void handleFreeZoomLock()
        {
            // Nothing is released when the chart reference is not valid. This mirrors
            // ZoomByFactor, which begins the update only under the same check.
            if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false))
            {
                // rjsev is left false when a zoomed handler set CancelRendering in
                // CheckAndHandleValueChanged. In that case the update count is lowered directly
                // instead of through EndUpdateInternal.
                if (rjsev)
                {
                    ElvaRo.Common.InternalExtensions.InternalExtensions.EndUpdateInternal(m_Chart, true);
                }
                else
                {
                    m_Chart.m_iUpdateCount--;

                    // Without this switch back, a chart left in DrawingDisabled would stay unable
                    // to draw after the update count was lowered by hand.
                    if (m_Chart.rbizv == LightningChart.RenderingState.DrawingDisabled)
                    {
                        m_Chart.rbizv = LightningChart.RenderingState.DrawingEnabled;
                    }
                }
            }                
        }

        /// <summary>
        /// Called for each step of a two-finger gesture with the current finger points. Start
        /// points captured on the first step are kept in rjsec..rjsef and reused until
        /// ResetKeepInsideGraph clears rjsei and rjsej, so every step scales relative to where the
        /// gesture began.
        /// </summary>
        internal void ZoomMultiTouch(PointFloat startPoint1, PointFloat endPoint1, double AngleBetweenFingers)
        {
            // Returns at once, with no state changed, when multi-touch zoom is disabled.
            if (!m_zoomPanOptions.m_bMultiTouchZoomEnabled)
            {
                return;
            }

            // If zoom operation is triggered by fingers, try to get zoom originating axes.
            if (!rjsei && !rjsej)
            {
                // The originating axes are searched only while no start points are recorded, so
                // the axis chosen at the gesture's start stays fixed for the whole gesture. The
                // search also nulls both fields when no axis lies under both points.
                getZoomOriginatingAxes(startPoint1, endPoint1, ref m_zoomedYAxis, ref m_zoomedXAxis);
            }
            // Zooming areas.
            List<AxisX> zoomXAxes = new List<AxisX>((m_listXAxes != null) ? m_listXAxes.Count : 0);
            List<AxisY> zoomYAxes = new List<AxisY>(m_listYAxes.Count);
            // An axis found under both fingers limits zooming to that axis alone. When only a Y
            // axis was found, zoomXAxes stays empty, and the reverse also holds. When neither was
            // found, every zoom-enabled axis of both lists is collected.
            if (m_zoomedXAxis != null)
            {
                zoomXAxes.Add(m_zoomedXAxis);
            }
            else if (m_zoomedYAxis == null)
            {
                foreach (AxisX a in m_listXAxes ?? Enumerable.Empty<AxisX>())
                {
                    if (a.m_bZoomingEnabled)
                    {
                        zoomXAxes.Add(a);
                    }
                }
            }
            if (m_zoomedYAxis != null)
            {
                zoomYAxes.Add(m_zoomedYAxis);
            }
            else if (m_zoomedXAxis == null)
            {
                foreach (AxisY a in m_listYAxes ?? Enumerable.Empty<AxisY>())
                {
                    if (a.m_bZoomingEnabled)
                    {
                        zoomYAxes.Add(a);
                    }
                }
            }

            // If multi axis not detected, fail
            if (m_zoomedXAxis == null && m_zoomedYAxis == null)
            {
                // Without an originating axis, both points, divided by rbjaj and rbjak, must lie
                // over the graph area; otherwise the step is ignored before any range or count
                // changes.
                if (!IsPositionOverGraphArea((int)(startPoint1.X / m_Chart.rbjaj), (int)(startPoint1.Y / m_Chart.rbjak)) ||
                    !IsPositionOverGraphArea((int)(endPoint1.X / m_Chart.rbjaj), (int)(endPoint1.Y / m_Chart.rbjak)))
                    return;
            }

            // If no axes found to zoom (or no x or y axes in current axis layout), return
            if (zoomXAxes.Count < 1 && zoomYAxes.Count < 1)
                return;

            // set y and x range maximum
            setAxisMinMax(zoomXAxes, zoomYAxes);
            // The direction picks the branch: XAxis, YAxis, Free, or any other value, which takes
            // the rail branch that decides by the angle between the fingers.
            MultiTouchZoomDirection direction = m_zoomPanOptions.m_multiTouchZoomDirection;

            // The count is raised here and lowered under the same lock at the end of the method,
            // so every path after this point keeps the two changes balanced.
            lock (m_Chart.m_updateLock)
            {
                m_Chart.m_iUpdateCount++;
            }

            // Each step starts with rjseu false and rjsev true. The before-zooming handler may
            // then set rjseu, which suppresses the range callbacks and the zoomed event below.
            rjseu = false;
            rjsev = true;                
            // Normal zoomed two finger operation
            if (direction == MultiTouchZoomDirection.XAxis)
            {
                // Start points are recorded and the X touch zoom is started only on the first step
                // of the gesture. Later steps pass the saved rjsec and rjsed together with the
                // current points to UpdateTouchZoom.
                if (!rjsei)
                {
                    KeepInsideGraphCoordinates(ref startPoint1, ref endPoint1, zoomXAxes);
                }
                foreach (AxisX a in zoomXAxes)
                {
                    a.UpdateTouchZoom(rjsec, rjsed, startPoint1, endPoint1);
                }
            }
            else if (direction == MultiTouchZoomDirection.YAxis)
            {
                // This branch is the Y counterpart. rjsej guards a single TouchZoomInitialize per
                // gesture, and the saved rjsee and rjsef are reused afterwards.
                if (!rjsej)
                {
                    KeepInsideGraphCoordinates(ref startPoint1, ref endPoint1, zoomYAxes);
                }
                foreach (AxisY a in zoomYAxes)
                {
                    a.TouchZoom(rjsee, rjsef, startPoint1, endPoint1);
                }
            }
            else if (direction == MultiTouchZoomDirection.Free)
            {
                // handle autozoom direction by y coordinates
                if (m_axisLayout.m_YAxesLayout == YAxesLayout.Stacked ||
                    m_axisLayout.m_YAxesLayout == YAxesLayout.Segmented)
                {
                    // segmented axes - zoom x axes and segmented y axis
                    if (!rjsei)
                    {
                        KeepInsideGraphCoordinates(ref startPoint1, ref endPoint1, zoomXAxes);
                    }
                    foreach (AxisX a in zoomXAxes)
                    {
                        a.UpdateTouchZoom(rjsec, rjsed, startPoint1, endPoint1);
                    }

                    // Choose correct y axes to zoom from the detected ones.
                    if (!rjsej)
                    {
                        KeepInsideGraphCoordinates(ref startPoint1, ref endPoint1, zoomYAxes);
                    }
                    float tempTop;
                    float tempHeight;
                    // Stacked and segmented layouts give each Y axis its own vertical segment, so
                    // only a zoom-enabled axis whose segment contains the first finger's Y is
                    // zoomed. Every other zoom-enabled axis gets its before-zoom values set to its
                    // current range, so the change check reports nothing for it. Example: segments
                    // at top 0 and top 100, each 100 high, with the finger at 150, zoom only the
                    // second segment. A Y of exactly 100 matches both segments because both bounds
                    // are inclusive.
                    float fingersYPos = startPoint1.Y;
                    foreach (AxisY a in m_listYAxes ?? Enumerable.Empty<AxisY>())
                    {
                        if (a.m_bZoomingEnabled)
                        {
                            a.GetGraphSegmentTopAndHeight(out tempTop, out tempHeight);
                            if (tempTop <= fingersYPos && fingersYPos <= tempTop + tempHeight)
                            {
                                a.TouchZoom(rjsee, rjsef, startPoint1, endPoint1);
                            }
                            else
                            {
                                a.m_dBeforeZoomMin = a.m_dMinimum;
                                a.m_dBeforeZoomMax = a.m_dMaximum;
                            }
                        }
                    }
                }
                else
                {
                    // shared axes, parallel axes etc I.E all axis-structures except segmented or layered.
                    if (!rjsei)
                    {
                        // For shared and parallel layouts, every selected X and Y axis zooms on
                        // each step, each direction with its own saved start points.
                        KeepInsideGraphCoordinates(ref startPoint1, ref endPoint1, zoomXAxes);
                    }
                    if (!rjsej)
                    {
                        KeepInsideGraphCoordinates(ref startPoint1, ref endPoint1, zoomYAxes);
                    }

                    foreach (AxisX a in zoomXAxes)
                    {
                        a.UpdateTouchZoom(rjsec, rjsed, startPoint1, endPoint1);
                    }
                    foreach (AxisY a in zoomYAxes)
                    {
                        a.TouchZoom(rjsee, rjsef, startPoint1, endPoint1);
                    }
                }
            }
            else
            {
                // The % operator keeps the sign of the dividend, so a negative angle lands in
                // (-360, 0), and adding 360 moves it into [0, 360). Example: -30 % 360 is -30,
                // which becomes 330.
                AngleBetweenFingers = AngleBetweenFingers % 360.0;
                if (AngleBetweenFingers < 0)
                {
                    AngleBetweenFingers += 360.0;
                }
                // m_dRailAngle serves as the tolerance on each side of the rail directions, with
                // its remainder made non-negative. Example: with a rail of 20, an angle of 170 is
                // 10 away from 180 and counts as horizontal.
                double halfUncertaintyRange = Math.Abs(m_zoomPanOptions.m_dRailAngle % 360.0);

                // Channels are "flat" and parallel to each other
                if (Math.Abs(AngleBetweenFingers) < halfUncertaintyRange || Math.Abs(AngleBetweenFingers - 180.0) < halfUncertaintyRange || Math.Abs(AngleBetweenFingers - 360.0) < halfUncertaintyRange)
                {
                    // In this branch only the X axes are zoomed, and the Y ranges are left
                    // untouched. The horizontal test runs first, so with a tolerance of 45 or more
                    // an angle such as 45 passes both tests and is handled here.
                    if (!rjsei)
                    {
                        KeepInsideGraphCoordinates(ref startPoint1, ref endPoint1, zoomXAxes);
                    }

                    foreach (AxisX a in zoomXAxes)
                    {
                        a.UpdateTouchZoom(rjsec, rjsed, startPoint1, endPoint1);
                    }
                }
                // Channels are "one on top of the other"
                else if (Math.Abs(AngleBetweenFingers - 90.0) < halfUncertaintyRange || Math.Abs(AngleBetweenFingers - 270.0) < halfUncertaintyRange)
                {
                    // In a layered layout every axis in zoomYAxes is zoomed. Other layouts pick
                    // the Y axis whose segment contains the first finger's Y, as in the Free
                    // branch. No X axis is zoomed on this rail.
                    if (m_axisLayout.m_YAxesLayout == YAxesLayout.Layered)
                    {
                        if (!rjsej)
                        {
                            KeepInsideGraphCoordinates(ref startPoint1, ref endPoint1, zoomYAxes);
                        }
                        foreach (AxisY a in zoomYAxes)
                        {
                            a.TouchZoom(rjsee, rjsef, startPoint1, endPoint1);
                        }
                    }
                    else
                    {
                        if (!rjsej)
                        {
                            KeepInsideGraphCoordinates(ref startPoint1, ref endPoint1, zoomYAxes);
                        }
                        // Zoom-enabled Y axes outside the finger's segment get their before-zoom
                        // fields set to their current range, so they are not reported as changed.
                        // Example: a finger at Y 150 with segments 0..100 and 100..200 zooms only
                        // the second axis.
                        float fingerPos = startPoint1.Y;
                        foreach (AxisY a in m_listYAxes ?? Enumerable.Empty<AxisY>())
                        {
                            if (a.m_bZoomingEnabled)
                            {
                                float tempTop;
                                float tempHeight;
                                a.GetGraphSegmentTopAndHeight(out tempTop, out tempHeight);
                                if (tempTop <= fingerPos && fingerPos <= tempTop + tempHeight)
                                {
                                    a.TouchZoom(rjsee, rjsef, startPoint1, endPoint1);
                                }
                                else
                                {
                                    a.m_dBeforeZoomMin = a.m_dMinimum;
                                    a.m_dBeforeZoomMax = a.m_dMaximum;
                                }
                            }
                        }
                    }
                }
                // Channels are not "flat" nor "one on top of other", let's use same logic as for Free direction
                else
                {
                    // This branch repeats the Free-direction logic for angles near neither rail,
                    // so the layout again decides between segment-based and shared Y zooming.
                    if (m_axisLayout.m_YAxesLayout == YAxesLayout.Stacked ||
                        m_axisLayout.m_YAxesLayout == YAxesLayout.Segmented)
                    {
                        // segmented axes - zoom x axes and segmented y axis
                        if (!rjsei)
                        {
                            KeepInsideGraphCoordinates(ref startPoint1, ref endPoint1, zoomXAxes);
                        }
                        foreach (AxisX a in zoomXAxes)
                        {
                            a.UpdateTouchZoom(rjsec, rjsed, startPoint1, endPoint1);
                        }

                        // Choose correct y axes to zoom from the detected ones.
                        if (!rjsej)
                        {
                            KeepInsideGraphCoordinates(ref startPoint1, ref endPoint1, zoomYAxes);
                        }
                        float tempTop;
                        float tempHeight;
                        float fingersYPos = startPoint1.Y;
                        foreach (AxisY a in m_listYAxes ?? Enumerable.Empty<AxisY>())
                        {
                            if (a.m_bZoomingEnabled)
                            {
                                a.GetGraphSegmentTopAndHeight(out tempTop, out tempHeight);
                                if (tempTop <= fingersYPos && fingersYPos <= tempTop + tempHeight)
                                {
                                    a.TouchZoom(rjsee, rjsef, startPoint1, endPoint1);
                                }
                                else
                                {
                                    a.m_dBeforeZoomMin = a.m_dMinimum;
                                    a.m_dBeforeZoomMax = a.m_dMaximum;
                                }
                            }
                        }
                    }
                    else
                    {
                        // shared axes, parallel axes etc I.E all axis-structures except segmented or layered.
                        if (!rjsei)
                        {
                            KeepInsideGraphCoordinates(ref startPoint1, ref endPoint1, zoomXAxes);
                        }
                        if (!rjsej)
                        {
                            KeepInsideGraphCoordinates(ref startPoint1, ref endPoint1, zoomYAxes);
                        }

                        foreach (AxisX a in zoomXAxes)
                        {
                            a.UpdateTouchZoom(rjsec, rjsed, startPoint1, endPoint1);
                        }
                        foreach (AxisY a in zoomYAxes)
                        {
                            a.TouchZoom(rjsee, rjsef, startPoint1, endPoint1);
                        }
                    }
                }
            }

            // Every axis of the view is checked, not only the zoomed lists, and an axis is
            // reported only when its before-zoom and current ranges differ. The two false flags
            // mean nothing is pushed to the zoom stack and the event is marked as not caused by
            // the wheel.
            CheckAndHandleValueChangingByDrag(
                m_listXAxes != null ? new List<AxisX>(m_listXAxes) : null,
                m_listYAxes != null ? new List<AxisY>(m_listYAxes) : null,
                false, false);

            // rjseu holds the before-zooming handler's Cancel. When it is set, neither the range
            // callbacks nor the zoomed event run for this step.
            if (!rjseu)
            {                   
                fireRangeCallbacks(zoomXAxes, zoomYAxes);
                CheckAndHandleValueChanged();
            }
            // Lowers the count raised at the start of the gesture step, under the same lock.
            lock (m_Chart.m_updateLock)
            {
                m_Chart.m_iUpdateCount--;
            }
        }

        /// <summary>
        /// Copies each zoom-enabled axis's current range into its before-zoom fields before the
        /// touch methods run, so the later change check compares against the range this step
        /// started from. Axes with zooming disabled keep their old values, and a null Y list is
        /// treated as empty.
        /// </summary>
        private static void setAxisMinMax(List<AxisX> zoomXAxes, List<AxisY> zoomYAxes)
        {
            foreach (AxisX a in zoomXAxes)
            {
                if (a.m_bZoomingEnabled)
                {
                    a.m_dBeforeZoomMin = a.m_dMinimum;
                    a.m_dBeforeZoomMax = a.m_dMaximum;
                }
            }

            foreach (AxisY a in zoomYAxes ?? Enumerable.Empty<AxisY>())
            {
                if (a.m_bZoomingEnabled)
                {
                    a.m_dBeforeZoomMin = a.m_dMinimum;
                    a.m_dBeforeZoomMax = a.m_dMaximum;
                }
            }
        }

        /// <summary>
        /// Get YAxis / XAxis (Which axis is under both points)
        /// </summary>
        /// <param name="yMode"></param>
        /// <param name="xMode"></param>
        private void getZoomOriginatingAxes(PointFloat startPoint1, PointFloat endPoint1, ref AxisY yMode, ref AxisX xMode)
        {
            // Both outputs start as null, so a failed search also clears any earlier choice.
            xMode = null;
            yMode = null;
            
            // The float points are truncated to int for the hit tests, so 10.9 becomes 10.
            var x1 = (int)startPoint1.X;
            var y1 = (int)startPoint1.Y;
            var x2 = (int)endPoint1.X;
            var y2 = (int)endPoint1.Y;
            foreach (AxisX a in m_listXAxes ?? Enumerable.Empty<AxisX>())
            {
                // The first X axis in list order whose active area holds both points is kept, and
                // the null check skips later matches. The Y loop below picks its axis the same
                // way.
                if (xMode == null && a.IsPositionOverActiveArea(x1, y1) && a.IsPositionOverActiveArea(x2, y2))
                {
                    xMode = a;
                }
            }
            foreach (AxisY a in m_listYAxes ?? Enumerable.Empty<AxisY>())
            {
                if (yMode == null && a.IsPositionOverActiveArea(x1, y1) && a.IsPositionOverActiveArea(x2, y2))
                {
                    yMode = a;
                }
            }
        }

        /// <summary>
        /// Handle case left mouse button is down, we are dragging and due moving coordinates graph area has changed and some mouse coordinates are not anymore over graph area.
        /// 
        /// So in this case we need to make sure that we use first coordinates that are over graph area in start of dragging and are able to panning / zooming always on same location inside graph segment
        /// until user moves mouse back that given axis or segment is visible. So no suddenly changes in zooming or panning scaling while dragging with mouse button pressed.
        /// </summary>
        private void KeepInsideGraphCoordinates(ref PointFloat startPoint1, ref PointFloat endPoint1, List<AxisX> zoomXAxes)
        {
            // Setting rjsei makes ZoomMultiTouch skip this method for the rest of the gesture. The
            // points saved in rjsec and rjsed are later passed to UpdateTouchZoom, and each given
            // X axis starts its touch zoom from them. The ref parameters are read but not changed.
            rjsei = true;
            rjsec = startPoint1;
            rjsed = endPoint1;

            foreach (AxisX a in zoomXAxes)
            {
                a.StartTouchZoom(startPoint1, endPoint1);
            }
        }
        private void KeepInsideGraphCoordinates(ref PointFloat startPoint1, ref PointFloat endPoint1, List<AxisY> zoomYAxes)
        {
            // This overload is the Y counterpart: it sets rjsej, saves the points in rjsee and
            // rjsef, and initializes touch zoom on each listed Y axis. A null list is treated as
            // empty.
            rjsej = true;
            rjsee = startPoint1;
            rjsef = endPoint1;

            foreach (AxisY a in zoomYAxes ?? Enumerable.Empty<AxisY>())
            {
                a.TouchZoomInitialize(startPoint1, endPoint1);
            }
        }       

        internal override void ResetUserInteraction()
        {
            base.ResetUserInteraction();
            ZoomPanStateInternal = ZoomPanState.None;
        }

        /// <summary>
        /// Resets the keep-inside-graph state of all axes.
        /// </summary>
        internal void ResetKeepInsideGraph()
        {
            // Clears the touch state on every axis along with both flags. The next ZoomMultiTouch
            // call then searches for originating axes again and records new start points. Without
            // this call, a new gesture would reuse the previous gesture's start points and axis
            // choice.
            foreach (AxisX a in m_listXAxes ?? Enumerable.Empty<AxisX>())
            {
                a.ResetTouchState();
            }
            foreach (AxisY a in m_listYAxes ?? Enumerable.Empty<AxisY>())
            {
                a.ResetTouchState();
            }
            rjsei = false;
            rjsej = false;
        }
        /// <summary>
        /// Collects the pending range changes, optionally pushes them to the zoom stack and fires the before zooming event, which may cancel rendering.
        /// </summary>
        private void CheckAndHandleValueChangingByDrag(IList<AxisX> XAxes, IList<AxisY> YAxes, bool PushToZoomStack, bool ByWheel)
        {
            // Both lists must be non-null, because their Count is read at once. Capacities match
            // the list sizes, since each axis adds at most one entry.
            int xCount = XAxes.Count;
            int yCount = YAxes.Count;
            List<RangeChangeInfo> xList = new List<RangeChangeInfo>(xCount);
            List<RangeChangeInfo> yList = new List<RangeChangeInfo>(yCount);

            for (int i = 0; i < xCount; i++)
            {
                AxisX xa = XAxes[i];
                // Axes with zooming disabled are never reported, even when their range changed.
                if (!xa.m_bZoomingEnabled)
                    continue;
                // Exact double comparison is used, so any nonzero difference in either end lists
                // the axis. NewMin and NewMax take the before-zoom fields, while OldMin and OldMax
                // take the current range. Example: before-zoom 0..10 and current 2..8 yields one
                // entry.
                if (xa.m_dBeforeZoomMin != xa.m_dMinimum || xa.m_dBeforeZoomMax != xa.m_dMaximum)
                {
                    RangeChangeInfo newRange = new RangeChangeInfo
                    {
                        Axis = xa,
                        NewMin = xa.m_dBeforeZoomMin,
                        NewMax = xa.m_dBeforeZoomMax,
                        OldMin = xa.m_dMinimum,
                        OldMax = xa.m_dMaximum,
                    };
                    xList.Add(newRange);
                }
            }

            for (int i = 0; i < yCount; i++)
            {
                AxisY ya = YAxes[i];
                
                if (!ya.m_bZoomingEnabled)
                    continue;

                if (ya.m_dBeforeZoomMin != ya.m_dMinimum || ya.m_dBeforeZoomMax != ya.m_dMaximum)
                {
                    RangeChangeInfo newRange = new RangeChangeInfo
                    {
                        Axis = ya,
                        NewMin = ya.m_dBeforeZoomMin,
                        NewMax = ya.m_dBeforeZoomMax,
                        OldMin = ya.m_dMinimum,
                        OldMax = ya.m_dMaximum,
                    };
                    yList.Add(newRange);
                }
            }

            // Ranges are pushed as one combined list, X entries first and then Y, only when the
            // right-to-left action is PopFromZoomStack and the caller asks for it. ZoomMultiTouch
            // passes false, so touch zooming never pushes.
            if (m_zoomPanOptions.m_rightToLeftZoomAction == RightToLeftZoomActionXY.PopFromZoomStack && PushToZoomStack)
            {
                List<RangeChangeInfo> ranges = new List<RangeChangeInfo>(xList.Count + yList.Count);
                ranges.AddRange(xList);
                ranges.AddRange(yList);
                rjsey.Push(ranges);
            }

            // Both flags are reset here, so a cancel from an earlier step does not carry over.
            // With no handler attached, rjseu stays false.
            rjsev = true;
            rjseu = false;            
            if (rjsfm != null)
            {
                BeforeZoomingXYEventArgs e = new BeforeZoomingXYEventArgs();
                e.ByWheel = ByWheel;              
                e.Cancel = rjseu;
                e.XRanges = xList;
                e.YRanges = yList;

                rjsfm(this, e);
                // The handler's Cancel is copied back into rjseu, which ZoomMultiTouch reads to
                // decide whether the range callbacks and the zoomed event run.
                rjseu = e.Cancel;
            }
        }
        private void CheckAndHandleValueChanged()
        {
            // rjsev is set true first, so rendering is not cancelled when no zoomed handler is
            // attached. With a handler, rjsev becomes the inverse of CancelRendering, and
            // handleFreeZoomLock reads it later.
            rjsev = true;            
            if (rjryo != null)
            {
                int xCount = m_listXAxes == null ? 0 : m_listXAxes.Count;
                int yCount = m_listYAxes == null ? 0 : m_listYAxes.Count;

                List<RangeInfo> xList = new List<RangeInfo>(xCount);
                List<RangeInfo> yList = new List<RangeInfo>(yCount);

                // Unlike the changing check, this reports every zoom-enabled axis with its current
                // range, whether it changed or not. A null axis list gives a count of zero and an
                // empty list.
                for (int i = 0; i < xCount; i++)
                {
                    AxisX xa = m_listXAxes[i];
                    if (!xa.m_bZoomingEnabled)
                        continue;
                    RangeInfo newRange = new RangeInfo
                    {
                        Axis = xa,
                        CurrentMin = xa.m_dMinimum,
                        CurrentMax = xa.m_dMaximum,
                    };
                    xList.Add(newRange);
                }

                for (int i = 0; i < yCount; i++)
                {
                    AxisY ya = m_listYAxes[i];

                    if (!ya.m_bZoomingEnabled)
                        continue;
                    RangeInfo newRange = new RangeInfo
                    {
                        Axis = ya,
                        CurrentMin = ya.m_dMinimum,
                        CurrentMax = ya.m_dMaximum,
                    };
                    yList.Add(newRange);
                }

                ZoomedXYEventArgs e = new ZoomedXYEventArgs();               
                e.XRanges = xList;
                e.YRanges = yList;

                rjryo(this, e);
                rjsev = !e.CancelRendering;
            }

        }

        /// <summary>
        /// Converts a zoom rectangle, adjusted to the graph aspect ratio and rectangle zoom mode, to axis values.
        /// </summary>
        private void handleRectangleZoom(int rectLeft, int rectTop, int rectRight, int rectBottom, 
             out double yAtTop, out double yAtBottom, out double xAtLeft, out double xAtRight, bool ZoomWithWheel,
             out AxisX xAxis, out AxisY yAxis)
        {
            // The axes are chosen by the aspect-ratio X and Y indices. A null list yields a null
            // axis, and then all four outputs are zero.
            xAxis = m_listXAxes == null ? null : m_listXAxes[m_zoomPanOptions.m_aspectRatio.m_iXAxisIndex];
            yAxis = m_listYAxes == null ? null : m_listYAxes[m_zoomPanOptions.m_aspectRatio.m_iYAxisIndex];

            // If either x or y axis is missing, make return
            if (xAxis == null || yAxis == null)
            {
                yAtTop = 0;
                yAtBottom = 0;
                xAtLeft = 0;
                xAtRight = 0;

                return;
            }

            // If rectangle area is zero or less, set area to two
            if (rectRight - 1 <= rectLeft) rectRight = rectLeft + 2;
            // Example: with rectTop 40 and rectBottom 41, 40 <= 40 holds, so rectBottom becomes
            // 42. A bottom above the top is reset the same way.
            if (rectBottom - 1 <= rectTop) rectBottom = rectTop + 2;

            GetMarginsRectangle();

            RectangleZoomMode mode = m_zoomPanOptions.m_rectangleZoomMode;

            // If option limit inside graph is true
            bool limitInsideGraph = m_zoomPanOptions.m_bRectangleZoomLimitInsideGraph;

            // The usable graph size is rbixd less the left and right margins, and rbixc less the
            // top and bottom margins, each minus 2 more pixels. Example: 1000 by 600 with margins
            // left 50, right 50, top 40 and bottom 60 gives 898 by 498, a ratio of about 1.803.
            double actualGraphWidth = m_Chart.rbixd - m_iMarginLeft - m_iMarginRight - 2;
            double actualGraphHeight = m_Chart.rbixc - m_iMarginTop - m_iMarginBottom - 2;
            double xyGraphAspectRatio = actualGraphWidth / actualGraphHeight;

            double rectWidth = rectRight - rectLeft;
            double rectHeight = rectBottom - rectTop;

            // In about-origin modes the rectangle is rebuilt from the zoom origin's pixel position
            // and the current pointer. The far edge is the larger of the two, and the size becomes
            // twice their distance. Example: origin X 300 and pointer 250 give right 300,
            // difference 50, left 200 and width 100. AboutYAxisZoomOrigin skips the X part and
            // AboutXAxisZoomOrigin skips the Y part.
            if (m_zoomPanOptions.IsRectangleZoomAboutOrigin())
            {
                if (mode != RectangleZoomMode.AboutYAxisZoomOrigin)
                {
                    float rectCenterX = xAxis.ValueToCoordPx(xAxis.m_dZoomOrigin, false);

                    if (rectCenterX < m_zoomingInfo.ZoomCurrent.X)
                        rectRight = (int)m_zoomingInfo.ZoomCurrent.X;
                    else
                        rectRight = (int)rectCenterX;

                    int centerDifX = (int)(rectCenterX - m_zoomingInfo.ZoomCurrent.X);
                    if (centerDifX < 0) // Only positives and zero
                        centerDifX = -centerDifX;
                    rectLeft = rectRight - 2 * centerDifX;
                    rectWidth = rectRight - rectLeft;
                }

                if (mode != RectangleZoomMode.AboutXAxisZoomOrigin)
                {
                    float rectCenterY = yAxis.ValueToCoordNonDPI(yAxis.m_dZoomOrigin);

                    if (rectCenterY < m_zoomingInfo.ZoomCurrent.Y)
                        rectBottom = (int)m_zoomingInfo.ZoomCurrent.Y;
                    else
                        rectBottom = (int)rectCenterY;

                    int centerDifY = (int)(m_zoomingInfo.ZoomCurrent.Y - rectCenterY);
                    if (centerDifY < 0) // Only positives and zero
                        centerDifY = -centerDifY;

                    rectTop = rectBottom - 2 * centerDifY;
                    rectHeight = rectBottom - rectTop;
                }

            }

            // Adjust zoom to match graph area aspect ratio
            if (rectWidth < rectHeight * xyGraphAspectRatio)
            { 
                // Only the short side grows, so the rectangle is never shrunk here, and its width
                // divided by its height equals the graph ratio. Example: ratio 2 with a 100 by 80
                // rectangle gives 100 < 160, so the width becomes 160.
                rectWidth = rectHeight * xyGraphAspectRatio;
            }
            else
            {
                rectHeight = rectWidth / xyGraphAspectRatio;
            }

            // If limit inside graph is true. Block zoom if area goes beyond graph surface area.
            if (limitInsideGraph)
            {
                // Both sides are scaled by one ratio, so the aspect ratio survives the fit, with
                // width checked first and then height. Example: a graph 898 wide with a rectangle
                // of 1000 by 400 gives ratio 0.898, producing 898 by about 359.
                if (actualGraphWidth < rectWidth)
                { 
                    // Scale
                    double ratio = actualGraphWidth / rectWidth;
                    rectWidth = actualGraphWidth;
                    rectHeight *= ratio;
                }
                if(actualGraphHeight < rectHeight)
                { 
                    // Scale
                    double ratio = actualGraphHeight / rectHeight;
                    rectHeight = actualGraphHeight;
                    rectWidth *= ratio;
                }
            }
            
            // All three drag modes compute both directions the same way here. The rectangle is
            // anchored at the drag start and extended toward the current pointer by the adjusted
            // size, truncated to int. Example: start X 400, current 350 and width 160 give right
            // 400 and left 240.
            switch (mode)
            {
                case RectangleZoomMode.Horizontal:
                case RectangleZoomMode.Vertical:
                case RectangleZoomMode.HorizontalAndVertical:
                    // If user drags to direction right, expand area to right 
                    if (m_zoomingInfo.ZoomStart.X < m_zoomingInfo.ZoomCurrent.X)
                    {
                        rectLeft = (int)m_zoomingInfo.ZoomStart.X;
                        rectRight = rectLeft + (int)rectWidth;
                    }
                    else // User drags to left, expand area to left
                    {
                        rectRight = (int)m_zoomingInfo.ZoomStart.X;
                        rectLeft = rectRight - (int)rectWidth;
                    }

                    if (m_zoomingInfo.ZoomStart.Y < m_zoomingInfo.ZoomCurrent.Y)
                    {
                        rectTop = (int)m_zoomingInfo.ZoomStart.Y;
                        rectBottom = rectTop + (int)rectHeight;
                    }
                    else
                    {
                        rectBottom = (int)m_zoomingInfo.ZoomStart.Y;
                        rectTop = rectBottom - (int)rectHeight;
                    }
                    break;

                case RectangleZoomMode.AboutXAxisZoomOrigin:
                    // The X range is centred on the X axis zoom origin's pixel. The Y range is
                    // anchored at the drag start and extended toward the pointer.
                    rectLeft = (int)(xAxis.ValueToCoordPx(xAxis.m_dZoomOrigin, false) - rectWidth / 2);
                    rectRight = rectLeft + (int)rectWidth;

                    if (m_zoomingInfo.ZoomCurrent.Y < m_zoomingInfo.ZoomStart.Y)
                    {
                        rectBottom = (int)m_zoomingInfo.ZoomStart.Y;
                        rectTop = rectBottom - (int)rectHeight;
                    }
                    else
                    {
                        rectTop = (int)m_zoomingInfo.ZoomStart.Y;
                        rectBottom = rectTop + (int)rectHeight;
                    }
                    break;

                case RectangleZoomMode.AboutYAxisZoomOrigin:
                    // The Y range is centred on the Y axis zoom origin's pixel. The X range is
                    // anchored at the drag start and extended toward the pointer.
                    rectTop = (int)(yAxis.ValueToCoordNonDPI(yAxis.m_dZoomOrigin) - rectHeight / 2);
                    rectBottom = rectTop + (int)rectHeight;                    

                    if (m_zoomingInfo.ZoomCurrent.X < m_zoomingInfo.ZoomStart.X)
                    {
                        rectRight = (int)m_zoomingInfo.ZoomStart.X;
                        rectLeft = rectRight - (int)rectWidth;
                    }
                    else
                    {
                        rectLeft = (int)m_zoomingInfo.ZoomStart.X;
                        rectRight = rectLeft + (int)rectWidth;
                    }
                    break;
                case RectangleZoomMode.AboutXYZoomOrigin:
                    // Both ranges are centred on the zoom origins, so the pointer position affects
                    // only the size computed earlier.
                    rectLeft = (int)(xAxis.ValueToCoordPx(xAxis.m_dZoomOrigin, false) - rectWidth / 2);
                    rectRight = rectLeft + (int)rectWidth;

                    rectTop = (int)(yAxis.ValueToCoordNonDPI(yAxis.m_dZoomOrigin) - rectHeight / 2);
                    rectBottom = rectTop + (int)rectHeight;
                    break;
            }
            if (limitInsideGraph)
            {
                // Edges are pushed back inside the margins while keeping the size. Left and top
                // are checked first and right and bottom last, so right and bottom win if the
                // rectangle is still larger than the area. Example: marginLeft 50, left 30 and
                // width 160 give left 49 and right 209.
                if (rectLeft < m_iMarginLeft - 1)
                {
                    rectLeft = m_iMarginLeft - 1;
                    rectRight = rectLeft + (int)rectWidth;
                }

                if (rectTop < m_iMarginTop + 1)
                {
                    rectTop = m_iMarginTop + 1;
                    rectBottom = rectTop + (int)rectHeight;
                }

                if ((m_Chart.rbixd - m_iMarginRight - 1) < rectRight)
                {
                    rectRight = m_Chart.rbixd - m_iMarginRight - 1;
                    rectLeft = rectRight - (int)rectWidth;
                }

                if ((m_Chart.rbixc - m_iMarginBottom - 1) < rectBottom)
                {
                    rectBottom = m_Chart.rbixc - m_iMarginBottom - 1;
                    rectTop = rectBottom - (int)rectHeight;
                }
            }
            // Each edge is converted with the same axis conversions used for the zoom origins
            // above, so the outputs are values of the chosen axis pair.
            xAxis.CoordToValuePx(rectLeft, out xAtLeft, false);
            yAxis.CoordToValueNonDPI(rectTop, out yAtTop);
            xAxis.CoordToValuePx(rectRight, out xAtRight, false);
            yAxis.CoordToValueNonDPI(rectBottom, out yAtBottom);
        }

        protected override void HandleMarginsChanged()
        {
            // After the base handling, the segment info and the margin rectangle are recomputed
            // and kept in rblum and rbluo.
            base.HandleMarginsChanged();
            rblum = GetGraphSegmentInfo();
            rbluo = GetMarginsRectangle();
        }

        #endregion

        #region "UI State Change Functions - Called from outside, updated state regarding mouse + keyboard"

        /// <summary>
        /// Zoom in/out by a factor. zoomCenterCoord is in graph area. 
        /// This function can be used by the end-user to zoom by predefined factor. Use with time axis probably opposite to min and max jumps..
        /// <para>
        /// @OverloadGroupID = ZoomByFactor
        /// </para>
        /// </summary>
        [Description("Zooms in by factor.")]
        public void ZoomByFactor(PointInt zoomCenterCoord, double zoomFactor, bool zoomX, bool zoomY, bool UseDIP = true)
        {
            // BeginUpdateInternal runs only for a valid chart reference, which matches the
            // validity check in handleFreeZoomLock.
            if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false))
            {
                ElvaRo.Common.InternalExtensions.InternalExtensions.BeginUpdateInternal(m_Chart);
            }
            if (UseDIP)
            {
                // With UseDIP, the centre is multiplied by rbjaj and rbjak and then truncated, the
                // inverse of the division ZoomMultiTouch applies. Example: X 100 with a factor of
                // 1.5 becomes 150.
                zoomCenterCoord.X = (int)(zoomCenterCoord.X * m_Chart.rbjaj);
                zoomCenterCoord.Y = (int)(zoomCenterCoord.Y * m_Chart.rbjak);
            }
            DoZoomByFactor(zoomCenterCoord, zoomFactor, zoomX, zoomY, false, false);

            // The zoom is marked finished before the zoom lock is released.
            ZoomPanStateInternal = ZoomPanState.Finishing;
            // handleFreeZoomLock balances the begin above. It reads rjsev as left by the last
            // range-change check, and it lowers the count directly when rendering was cancelled.
            handleFreeZoomLock();
        }

        #endregion
    }
}

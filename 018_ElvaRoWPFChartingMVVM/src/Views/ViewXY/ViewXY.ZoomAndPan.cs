/*
 * Pans and rectangle-zooms the axes of an XY view. PanAxesByPixels turns a pixel drag into
 * candidate ranges that it stores in each axis's m_dBeforePanMin/Max. FireBeforePanning pairs
 * those candidates with the current ranges for the cancellable BeforePanning event, and FirePanned
 * reports the ranges the axes hold. ZoomByMouse and Zoom both go through ZoomRectangle, which
 * writes candidate ranges into m_dBeforeZoomMin/Max, raises the before-zoom events and, unless
 * they cancel, commits the ranges through ApplyZoomedRanges and ApplyZoomedRange. PanAxesByPixels
 * and ZoomByMouse wrap their work in an increment and decrement of the chart's
 * m_iBeginEndUpdateCount, each step taken under m_renderingStateLock.
 */
using System;
using ElvaRo.Common.InternalExtensions;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Axes;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
{
    public partial class ViewXY : View2D
    {
        #region Zooming and Panning
        #region Pan
        // ViewXY.WheelAndPan Pan/PanByTouch and ViewXY_Events_5 call this as anaoh. The chart lock amxbh is m_renderingStateLock.
        /// <summary>
        /// Pan the view.
        /// </summary>
        [Description("Pan the view.")]
        internal void PanAxesByPixels(int panX, int panY, List<AxisX> xAxes, List<AxisY> yAxes, bool useDirectAdjust = false) {
            // Returning here, before the counter is raised, keeps the increment and decrement of
            // m_iBeginEndUpdateCount paired; with no chart attached, nothing is panned.
            if (this.m_chart == null) {
                return;
            }
			// The matching decrement, under the same lock, is the last step of the method, so
			// every step in between runs with the count one higher.
			lock(this.m_chart.m_renderingStateLock) {
                this.m_chart.m_iBeginEndUpdateCount += 1;
            }
                // horizontalAndVertical is true for PanDirection.Both or Horizontal and gates the
                // X branch. If it is false while panX is nonzero, neither X branch runs and the X
                // axes keep their earlier pan snapshots.
                bool horizontalAndVertical = m_zoomPanOptions.m_panDirection == PanDirection.Both || m_zoomPanOptions.m_panDirection == PanDirection.Horizontal;
            bool panVertical = this.m_zoomPanOptions.m_panDirection == PanDirection.Both || this.m_zoomPanOptions.m_panDirection == PanDirection.Vertical;
            if(horizontalAndVertical && panX != 0) 
            {
                // -------- X-axis ---------
                foreach(AxisX x_axis in xAxes)
                {
                    // Axes with panning disabled are skipped entirely, so their
                    // m_dBeforePanMin/Max keep the values they held.
                    if(x_axis.m_bPanningEnabled)
                    {
                        // The flag is cleared on every pan step. The non-linear branch below may
                        // set it again when the axis already sits at its log clamp.
                        x_axis.m_bDontUpdateOnPan = false;
                        //Minimum and Maximum values to be displayed...
                        Double min = x_axis.m_dMinimum;
                        Double max = x_axis.m_dMaximum;
                        //Get the axis' displayed range...
                        Double range_dXAxis = max - min;
                        // Only the linear scale is panned through PanLinear. Every other scale
                        // type goes through the pixel-shift path in the else branch.
                        if( x_axis.m_scaleType == ScaleType.Linear)
                        {
                            // With useDirectAdjust, the chart's amxdc acts as the running pixel
                            // adjustment. PanLinear updates it through ref and it is written back,
                            // so the next call continues from the new value. m_fTouchMoveX is
                            // passed for both coordinate arguments.
                            if (useDirectAdjust)
                            {
                                int widthadjust = (int)this.m_chart.amxdc;
                                x_axis.PanLinear(this, panX, ref widthadjust, (int)this.m_chart.m_fTouchMoveX, (int)this.m_chart.m_fTouchMoveX, ref min, ref max, range_dXAxis);
                                this.m_chart.amxdc = widthadjust;
                            }
                            else
                            {
                                // On the pointer path, the X of the down-event coordinate is the
                                // running pixel adjustment. The current event coordinate supplies
                                // the other two pixel arguments. After PanLinear, the adjusted X
                                // is stored back with the original Y, so later moves build on it.
                                Double2 panAdjust = this.m_chart.m_d2UserInteractiveDeviceDownEventCoord;
                                // Pan adjust is in pixel.
                                int widthadjust = (int)panAdjust.X;
                                Double2 centerapt = this.m_chart.m_d2UserInteractiveDeviceEventCoord;
                                int graphinnerrightpixel = (int)centerapt.X;
                                int topapt = (int)centerapt.Y;
                                x_axis.PanLinear(this, panX, ref widthadjust, graphinnerrightpixel, topapt, ref min, ref max, range_dXAxis);
                                this.m_chart.m_d2UserInteractiveDeviceDownEventCoord = new Double2(widthadjust, panAdjust.Y);
                            }
                        }
                        else
                        {
                            // The pan-start range is mapped to pixels, both ends are shifted by
                            // panX, and the results are mapped back. The span therefore stays the
                            // same in pixels. For example, start edges at pixels 100 and 700 with
                            // panX -50 become 50 and 650 before conversion.
                            float leftclamp = x_axis.ValueToCoord(x_axis.m_dPanStartMin, true);
                            float rightclamp = x_axis.ValueToCoord(x_axis.m_dPanStartMax, true);
                            min = 0;
                            max = 0;
                            x_axis.CoordToValue((int)leftclamp + panX, out min, false, true);
                            x_axis.CoordToValue((int)rightclamp + panX, out max, false, true);
                            // If either shifted edge converts to an infinite value, the last
                            // offset that worked is tried instead. If that also gives infinity,
                            // the axis falls back to its previous before-pan range, so it does not
                            // move this step.
                            if(double.IsInfinity(max) || double.IsInfinity(min))
                            {
                                x_axis.CoordToValue((int)leftclamp + x_axis.m_iLastValidDiff, out min, false, true);
                                x_axis.CoordToValue((int)rightclamp + x_axis.m_iLastValidDiff, out max, false, true);
                                if(double.IsInfinity(min) || double.IsInfinity(max))
                                {
                                    min = x_axis.m_dBeforePanMin;
                                    max = x_axis.m_dBeforePanMax;
                                }
                            }
                            else
                            {
                                // A shift that gave finite values on both edges is remembered as
                                // the last valid offset for the retry above.
                                x_axis.m_iLastValidDiff = panX;
                            }
                            // When the new minimum falls below m_dZeroLogClamp, the minimum is
                            // pinned to the clamp. The maximum is then recomputed one full graph
                            // width to the right of the clamp's pixel.
                            if (min < x_axis.m_dZeroLogClamp)
                            {
                                min = x_axis.m_dZeroLogClamp;
                                float coordzero = x_axis.ValueToCoord(min, true);
                                // The graph width is the client width less the left and right
                                // margins. For example, 800 pixels with margins of 60 and 20 gives
                                // 720.
                                int graphWidth = this.m_chart.m_iClientSizeW - this.m_iMarginRight - this.m_iMarginLeft;
                                x_axis.CoordToValue((int)(coordzero + graphWidth), out max, false, true);
                                // This flag is set only when the current minimum is already at or
                                // below the clamp. Unlike the Y branch, the X branch still stores
                                // min and max below regardless of the flag.
                                if (x_axis.m_dMinimum <= x_axis.m_dZeroLogClamp)
                                    x_axis.m_bDontUpdateOnPan = true;

                            }
                        }
                        // Both scale types end here. These snapshots are what FireBeforePanning
                        // reports as the new range.
                        x_axis.m_dBeforePanMin = min;
                        x_axis.m_dBeforePanMax = max;
                    }
                }
            }
            else if (panX == 0)
            {
                // With no horizontal movement, every X axis (panning-enabled or not) gets its
                // current range as the snapshot. A following BeforePanning then reports no change
                // for X.
                foreach (AxisX x_axis in xAxes)
                {
                    x_axis.m_dBeforePanMin = x_axis.m_dMinimum;
                    x_axis.m_dBeforePanMax = x_axis.m_dMaximum;
                }
            }
            if (panVertical && panY != 0)
            {
                // yAxes may be null and is treated as empty. xAxes has no such guard, so callers
                // must pass a list whenever the X branches run.
                foreach (AxisY y_axis in yAxes ?? new List<AxisY>())
                {
                    if (y_axis.m_bPanningEnabled)
                    {
                        // The value label size is reset only for Y axes that are actually panned;
                        // X axes have no matching step.
                        y_axis.m_fValueLabelMaxSize = 0;
                        //-------- Y-axis ---------
                        y_axis.m_bDontUpdateOnPan = false;
                        if (y_axis.m_scaleType == ScaleType.Linear)
                        {
                            // For a linear Y axis, the offset from anapi is added to the pan-start
                            // minimum, and the maximum keeps the current span. For example, a
                            // pan-start min of 10, a current range of 0 to 50 and an adjust of 5
                            // give 15 to 65.
                            Double adjust = this.anapi(y_axis, 0, panY, -1, -1d);
                            Double min = y_axis.m_dPanStartMin;
                            Double dif = y_axis.m_dMaximum - y_axis.m_dMinimum;
                            y_axis.m_dBeforePanMin = min + adjust;
                            y_axis.m_dBeforePanMax = min + adjust + dif;
                        }
                        else
                        {
                            //The graph (=screen) size of the y_axis...
                            float graphtopcoord, graphsize;
                            // The Internal conversions below take the segment's top and height, so
                            // each Y axis is converted within its own graph segment rather than
                            // the whole plot.
                            y_axis.GetGraphSegmentTopAndHeight(out graphtopcoord, out graphsize);
                            //The displayed logminimum and max (screen coordinates) may not be the same value as the appropriate zero lines so the clamp is calculated separately...
                            //Logarithmic scales are very different from linear scales and special actions are needed...
                            //Note1!. The pixels are not handled as infinitesimally small units and there can be rounding problems. To alleviate these problems all the logminimum pixel values
                            //are floored in the CoordWindowToValueWindow code (= there are known issues with the value range proportions and view location)...
                            //Note 2! the 'view location' issues are resolved by using the stored previous pixel diff between the original
                            //recorded coord and the current pixel coord, see rounding below...
                            float mincoord = y_axis.ValueToCoordInternal(y_axis.m_dPanStartMin, graphtopcoord, graphsize);
                            float maxcoord = y_axis.ValueToCoordInternal(y_axis.m_dPanStartMax, graphtopcoord, graphsize);
                            //...first move upwards...
                            Double min = y_axis.CoordToValueInternal(mincoord - panY, graphtopcoord, graphsize);
                            Double max = y_axis.CoordToValueInternal(maxcoord - panY, graphtopcoord, graphsize);
                            // On infinity, the edges are recomputed from the last valid offset.
                            // Unlike the X branch, there is no second fallback to the previous
                            // snapshot.
                            if (double.IsInfinity(max) || double.IsInfinity(min))
                            {
                                //...don't return the value to its original position in case the difference between this pixel value and the original is known...
                                min = y_axis.CoordToValueInternal((int)mincoord - y_axis.m_iLastValidDiff, graphtopcoord, graphsize);
                                max = y_axis.CoordToValueInternal((int)maxcoord - y_axis.m_iLastValidDiff, graphtopcoord, graphsize);
                            }
                            else
                            {
                                // The current offset is saved only when both edges stayed finite.
                                y_axis.m_iLastValidDiff = panY;
                            }
                            //If the min value is now out of boundary...
                            if (min < y_axis.m_dZeroLogClamp)
                            {
                                min = y_axis.m_dZeroLogClamp;
                                // The maximum is placed a full graph height from the clamp's
                                // pixel: below it on a reversed axis, above it otherwise. The
                                // height is the client height less the top and bottom margins; for
                                // example, 600 minus 30 and 50 gives 520.
                                float yy = y_axis.ValueToCoordNonDPI(min);
                                int graphHeight = this.m_chart.m_iClientSizeH - this.m_iMarginBottom - this.m_iMarginTop;
                                if (y_axis.m_bReversed)
                                {
                                    max = y_axis.CoordToValueInternal(yy + graphHeight, graphtopcoord, graphsize);
                                }
                                else
                                {
                                    max = y_axis.CoordToValueInternal(yy - graphHeight, graphtopcoord, graphsize);
                                }
                                //Fix for rounding...
                                if (y_axis.m_dMinimum <= y_axis.m_dZeroLogClamp)
                                    y_axis.m_bDontUpdateOnPan = true;
                            }
                            // When the flag is set, the snapshot is left as it was, so the axis
                            // does not creep further past the clamp on this step.
                            if (!y_axis.m_bDontUpdateOnPan)
                            {
                                y_axis.m_dBeforePanMin = min;
                                y_axis.m_dBeforePanMax = max;
                            }
                        }
                    }
                }
            }
            else if (panY == 0)
            {
                // With no vertical movement, every Y axis takes its current range as the snapshot,
                // the same as the X reset above.
                foreach (AxisY y_axis in yAxes ?? new List<AxisY>())
                {
                    y_axis.m_dBeforePanMin = y_axis.m_dMinimum;
                    y_axis.m_dBeforePanMax = y_axis.m_dMaximum;
                }
            }
            // Series draw data is dropped so that it is rebuilt against the new ranges.
            FreeAllSeriesDrawData(false);
            // smart resolution
            if (m_autoLabelLocator != null)
            {
                // The title-location setting is switched off only for the full recalculation and
                // then restored, so the caller's setting survives the pan.
                bool useseriestitlelocation = m_autoLabelLocator.m_bUseSeriesTitleLocationsFromForm;
                m_autoLabelLocator.m_bUseSeriesTitleLocationsFromForm = false;
                m_autoLabelLocator.FullRecalculatePositions();
                m_autoLabelLocator.m_bUseSeriesTitleLocationsFromForm = useseriestitlelocation;
            }
                // Completes the increment/decrement pair begun at the top, under the same lock.
                lock(this.m_chart.m_renderingStateLock) {
                this.m_chart.m_iBeginEndUpdateCount -= 1;
            }
        }

        /// <summary>
        /// Updates the saved ranges.
        /// </summary>
        /// <remarks>
        /// These will be used in pan event calls.
        /// </remarks>
        private void FireBeforePanning() {
            //Save the current ranges in case the user wants to cancel the pan...
            int xNum = m_listXAxes != null ? m_listXAxes.Count : 0, yNum = m_listYAxes != null ? m_listYAxes.Count : 0;
            List<RangeChangeInfo> list_ranges_x = new List<RangeChangeInfo>(xNum), list_ranges_y = new List<RangeChangeInfo>(yNum);
            for (int i = 0; i < xNum; i++)
            {
                AxisX x_axis = m_listXAxes[i];
                if (x_axis.m_bPanningEnabled)
                {
                    // Old values are the live axis range. New values are the snapshot
                    // PanAxesByPixels left in m_dBeforePanMin/Max. Axes with panning disabled are
                    // left out of the event.
                    RangeChangeInfo rangeDef = new RangeChangeInfo();
                    rangeDef.Axis = x_axis;
                    rangeDef.OldMin = x_axis.m_dMinimum;
                    rangeDef.OldMax = x_axis.m_dMaximum;
                    rangeDef.NewMin = x_axis.m_dBeforePanMin;
                    rangeDef.NewMax = x_axis.m_dBeforePanMax;
                    list_ranges_x.Add(rangeDef);
                }
            }
            for (int i = 0; i < yNum; i++)
            {
                AxisY y_axis = m_listYAxes[i];
                if (y_axis.m_bPanningEnabled)
                {
                    RangeChangeInfo rangeDef = new RangeChangeInfo();
                    rangeDef.Axis = y_axis;
                    rangeDef.OldMin = y_axis.m_dMinimum;
                    rangeDef.OldMax = y_axis.m_dMaximum;
                    rangeDef.NewMin = y_axis.m_dBeforePanMin;
                    rangeDef.NewMax = y_axis.m_dBeforePanMax;
                    list_ranges_y.Add(rangeDef);
                }
            }
            // The cancel flag is reset before every event. With no subscribers it stays false;
            // otherwise it takes whatever a handler set on args.Cancel.
            this.m_bCancelPanning = false;

            if (this.BeforePanning != null)
            {
                BeforePanningXYEventArgs args = new BeforePanningXYEventArgs();
                args.Cancel = this.m_bCancelPanning;
                args.XRanges = list_ranges_x;
                args.YRanges = list_ranges_y;
                this.BeforePanning(this, args);
                this.m_bCancelPanning = args.Cancel;

            }
        }

        /// <summary>
        /// Fires the panned event.
        /// </summary>
        private void FirePanned() {
            //Fire the even if there are event handlers...
            if (this.Panned != null)
            {
                // The lists are built only when a handler is attached. They report the axes'
                // current ranges, again only for panning-enabled axes.
                int xNum = m_listXAxes != null ? m_listXAxes.Count : 0, yNum = m_listYAxes != null ? m_listYAxes.Count : 0;
                List<RangeInfo> list_ranges_x = new List<RangeInfo>(xNum), list_ranges_y = new List<RangeInfo>(yNum);
                for(int i = 0; i < xNum; i++)
                {
                    AxisX x_axis = m_listXAxes[i];
                    if (x_axis.m_bPanningEnabled)
                    {
                        RangeInfo rangeDef = new RangeInfo();
                        rangeDef.Axis = x_axis;
                        rangeDef.CurrentMin = x_axis.m_dMinimum;
                        rangeDef.CurrentMax = x_axis.m_dMaximum;
                        list_ranges_x.Add(rangeDef);
                    }
                }
                for (int i = 0; i < yNum; i++)
                {
                    AxisY y_axis = m_listYAxes[i];
                    if (y_axis.m_bPanningEnabled)
                    {
                        RangeInfo rangeDef = new RangeInfo();
                        rangeDef.Axis = y_axis;
                        rangeDef.CurrentMin = y_axis.m_dMinimum;
                        rangeDef.CurrentMax = y_axis.m_dMaximum;
                        list_ranges_y.Add(rangeDef);
                    }
                }

                this.Panned(this, new PannedXYEventArgs() { XRanges = list_ranges_x, YRanges = list_ranges_y });
            }
        }
        #endregion
        #region Zoom
        // ViewXY.ButtonUp's rectangle-zoom release calls this as HandleDeviceButtonUpActionZoom. The chart's lock amxbh is
        // m_renderingStateLock (the lock every other counter step takes).
        internal void ZoomByMouse(int startX, int startY, int stopX, int stopY, bool clippedLeft, bool clippedRight, bool clippedTop, bool clippedBottom) {
			// Unlike PanAxesByPixels, this method does not check m_chart for null, so a chart must
			// be attached when it is called.
			lock(this.m_chart.m_renderingStateLock) {
                this.m_chart.m_iBeginEndUpdateCount += 1;
            }
            // Holding Escape when the button is released skips the zoom, while the counter is
            // still raised and lowered as a pair.
            if(Keyboard.IsKeyDown(Key.Escape) == false) {
                ZoomRectangle(startX, startY, stopX, stopY, clippedLeft, clippedRight, clippedTop, clippedBottom);
            }
                lock(this.m_chart.m_renderingStateLock) {
                this.m_chart.m_iBeginEndUpdateCount -= 1;
            }
        }

        /// <summary>
        /// Zoom the chart in or out. The input parameters in screen coordinates (pixels).
        /// </summary>
        [Description("Zoom the chart in or out. The input parameters in screen coordinates (pixels).")]
        public void Zoom(int startX, int startY, int stopX, int stopY) {
            // This public entry passes no clipped edges, so all four rectangle sides are converted
            // to values. It also does not touch the update counter.
            this.ZoomRectangle(startX, startY, stopX, stopY, false, false, false, false);
        }

        /// <summary>
        /// Clear zoom stack
        /// </summary>
        [Description("Clear zoom stack.")]
        public void ClearZoomStack()
        {
            // A missing stack is ignored rather than created.
            if (this.m_stackOfZoomAxisRanges != null)
            {
                this.m_stackOfZoomAxisRanges.Clear();
            }
        }

        internal void ZoomRectangle(int startX, int startY, int stopX, int stopY, bool clippedLeft, bool clippedRight, bool clippedTop, bool clippedBottom) {
            // Zoom draw data is freed before any early return, so the drawn rectangle goes away
            // even when no zoom follows.
            FreeZoomDrawData();
            // Without a chart, zoom options or a rectangle threshold, the method stops and no axis
            // is changed.
            if(this.m_chart == null || m_zoomPanOptions == null || m_zoomPanOptions.m_rectangleZoomingThreshold == null)
                return;
            // This runs before analn's rectangle fields and mode are read below.
            this.CalculateZoomRectangle(startX, startY, stopX, stopY);
            IList<AxisX> xAxisList;
            IList<AxisY> yAxisList;
            //------------------------------------------
            // Right to Left Zoom action
            //------------------------------------------
            if (analn.anarx == luxvq.anarr && m_zoomPanOptions.m_rightToLeftZoomAction != RightToLeftZoomActionXY.Off)
            {
                //----- Pop from zoom stack -----
                if (m_zoomPanOptions.m_rightToLeftZoomAction == RightToLeftZoomActionXY.PopFromZoomStack)
                {
                    // Both this action and ZoomToFit end the method here, without the threshold
                    // test or the zoom events below.
                    ZoomOutPopFromStack();
                    return;
                }
                //----- Zoom to fit -----
                else if (m_zoomPanOptions.m_rightToLeftZoomAction == RightToLeftZoomActionXY.ZoomToFit)
                {
                    ZoomToFit();
                    return;
                }
                //----- Rectangle zoom in -----
                else if (m_zoomPanOptions.m_rightToLeftZoomAction == RightToLeftZoomActionXY.RectangleZoomIn)
                {
                    // Changing analn.anarx to luxvq.anarq lets the check at the end of this block
                    // pass and sends control into the standard rectangle zoom below.
                    analn.anarx = luxvq.anarq;
                }
                //----- Zoom out -----
                else if (m_zoomPanOptions.m_rightToLeftZoomAction == RightToLeftZoomActionXY.ZoomOut)
                {
                    bool left = false;
                    bool bottom = false;
                    // A modifier counts only if it is enabled in the options. With neither key
                    // down, both left and bottom are set; Shift alone sets left, Ctrl alone sets
                    // bottom, and both keys set both.
                    bool shiftDown = m_zoomPanOptions.m_bShiftEnabled && (this.m_chart.getKeyboardModifiers() & ElvaRo.Common.InternalEnums.ModKeys.Shift) != 0;
                    bool ctrlDown = m_zoomPanOptions.m_bCtrlEnabled && (this.m_chart.getKeyboardModifiers() & ElvaRo.Common.InternalEnums.ModKeys.Control) != 0;
                    if (!shiftDown && !ctrlDown)
                    {
                        left = true;
                        bottom = true;
                    }
                    if (shiftDown)
                    {
                        left = true;
                    }
                    if (ctrlDown)
                    {
                        bottom = true;
                    }
                    this.m_chart.BeginUpdateChange();
                    // The reciprocal of the zoom factor is passed, so a factor of 2 becomes 0.5.
                    // The mouse-down coordinate is passed along with it.
                    this.anapb(m_pnMouseDownCoord, 1 / m_zoomPanOptions.m_dZoomFactor, left, bottom, false, false);
                    //---------- Fire zoom event -------
                    this.ZoomPanState = View2D.ZoomPanState2D.Zoomed;
                    this.UnlockChartIfLockedByThisView();
                }
                //--------- Revert Axis Ranges --------
                else if (m_zoomPanOptions.m_rightToLeftZoomAction == RightToLeftZoomActionXY.RevertAxisRanges)
                {
                    // Only axes with both zooming and revert enabled are collected. Their revert
                    // limits are ordered, so a revert min of 100 and max of 0 gives a target of 0
                    // to 100. Equal limits match neither branch and leave the old before-zoom
                    // values in place.
                    List<AxisX> ListRevertedXAxes = new List<AxisX>();
                    List<AxisY> ListRevertedYAxes = new List<AxisY>();
                    xAxisList = this.m_listXAxes;
                    foreach (AxisX axis in xAxisList ?? Array.Empty<AxisX>())
                    {
                        if (axis.m_bZoomingEnabled && axis.m_bRevertEnabled)
                        {
                            ListRevertedXAxes.Add(axis);
                            if (axis.m_dRangeRevertMinimum > axis.m_dRangeRevertMaximum)
                            {
                                axis.m_dBeforeZoomMin = axis.m_dRangeRevertMaximum;
                                axis.m_dBeforeZoomMax = axis.m_dRangeRevertMinimum;
                            }
                            else if (axis.m_dRangeRevertMaximum > axis.m_dRangeRevertMinimum)
                            {
                                axis.m_dBeforeZoomMin = axis.m_dRangeRevertMinimum;
                                axis.m_dBeforeZoomMax = axis.m_dRangeRevertMaximum;
                            }
                        }
                    }
                    yAxisList = this.m_listYAxes;
                    foreach (AxisY axis in yAxisList ?? Array.Empty<AxisY>())
                    {
                        if (axis.m_bZoomingEnabled && axis.m_bRevertEnabled)
                        {
                            ListRevertedYAxes.Add(axis);
                            if (axis.m_dRangeRevertMinimum > axis.m_dRangeRevertMaximum)
                            {
                                axis.m_dBeforeZoomMin = axis.m_dRangeRevertMaximum;
                                axis.m_dBeforeZoomMax = axis.m_dRangeRevertMinimum;
                            }
                            else if (axis.m_dRangeRevertMaximum > axis.m_dRangeRevertMinimum)
                            {
                                axis.m_dBeforeZoomMin = axis.m_dRangeRevertMinimum;
                                axis.m_dBeforeZoomMax = axis.m_dRangeRevertMaximum;
                            }
                        }
                    }
                    // The before-zoom events get only the reverted axes. When a handler cancels,
                    // nothing is applied and no after-zoom events are raised.
                    this.m_chart.BeginUpdateChange();
                    this.RaiseBeforeZoomingEvents(ListRevertedXAxes, ListRevertedYAxes, true, false);
                    //Do not proceed if fire ZoomedEvent returns true
                    if (m_bCancelZooming == false)
                    {
                        ApplyZoomedRanges(ListRevertedXAxes, ListRevertedYAxes);
                        RaiseAfterZoomingEvents();
                    }
                    this.UnlockChartIfLockedByThisView();
                }
                // Every action except RectangleZoomIn ends here. RectangleZoomIn changed
                // analn.anarx above, so it continues into the rectangle path.
                if (analn.anarx != luxvq.anarq)
                    return;
            }
            //------------------------------------------
            // Standard rectangle zoom.
            //------------------------------------------
            if(analn.anarx == luxvq.anarq) {
                // Quick zoom.
                RectangleZoomMode zoomMode = m_zoomPanOptions.m_rectangleZoomMode;
                // These four analn fields hold the rectangle corners in pixels. All later
                // conversions read only these fields, not the method's own start and stop
                // arguments.
                int rectX1 = analn.amzjq;
                int rectY1 = analn.anars;
                int rectX2 = analn.amzjr;
                int rectY2 = analn.anart;
                // Threshold test.
                if (Math.Abs(rectX1 - rectX2) < m_zoomPanOptions.m_rectangleZoomingThreshold.m_iX
                    || Math.Abs(rectY1 - rectY2) < m_zoomPanOptions.m_rectangleZoomingThreshold.m_iY)
                    return;
                YAxesLayout y_axes_layout = m_axisLayout.m_YAxesLayout;
                        // With the aspect ratio off, each axis list is handled by the zoom mode.
                        // Otherwise only the two axes chosen in the aspect-ratio options take the
                        // rectangle.
                        if (this.m_zoomPanOptions.m_aspectRatio.m_aspectRatio == ViewAspectRatio.Off)
                        {
                            bool axisXZoomed = false, axisYZoomed = false;
                            // X axes are zoomed in Horizontal, HorizontalAndVertical and all three
                            // About modes; Vertical leaves them alone.
                            if (zoomMode == RectangleZoomMode.Horizontal
                                || zoomMode == RectangleZoomMode.HorizontalAndVertical
                                || zoomMode == RectangleZoomMode.AboutXYZoomOrigin
                                || zoomMode == RectangleZoomMode.AboutXAxisZoomOrigin
                                || zoomMode == RectangleZoomMode.AboutYAxisZoomOrigin)
                            {
                                    xAxisList = this.m_listXAxes;
                                    foreach (AxisX x_axis in xAxisList ?? Array.Empty<AxisX>())
                                    {
                                        // Starting from the current range means that an edge left
                                        // unconverted because the rectangle was clipped there
                                        // keeps its present value.
                                        Double currentMin = x_axis.m_dMinimum;
                                        Double currentMax = x_axis.m_dMaximum;
                                        if (x_axis.m_bZoomingEnabled)
                                        {
                                            //-------------------
                                            //------------------- Mouse down selection position is zoom new max. and mouse up is min ---- In other words: Reversed. Same as with the vertical axes. -----
                                            bool leftBoundOfView = clippedLeft && !x_axis.m_bReversed || clippedRight && x_axis.m_bReversed;
                                            bool rightBoundOfView = clippedRight && !x_axis.m_bReversed || clippedLeft && x_axis.m_bReversed;
                                            //-------------------

                                            axisXZoomed = true;
                                            // QuickZoomting, real new bounds

                                            //Fix the y_axis zoom, whether it could go reverse (mouse down selection position is zoom new max. and mouse up is min).
                                            if (x_axis.m_bReversed)
                                            {
                                                // On a reversed axis, the larger pixel gives the
                                                // minimum and the smaller pixel gives the maximum.
                                                if (!leftBoundOfView)
                                                    x_axis.muddw(Math.Max(rectX1, rectX2), out currentMin, false);
                                                if (!rightBoundOfView)
                                                    x_axis.muddw(Math.Min(rectX1, rectX2), out currentMax, false);
                                            }
                                            else
                                            {
                                                if (!leftBoundOfView)
                                                    x_axis.muddw(Math.Min(rectX1, rectX2), out currentMin, false);
                                                if (!rightBoundOfView)
                                                x_axis.muddw(Math.Max(rectX1, rectX2), out currentMax, false);
                                            }


                                            // A NaN edge skips the SortPair below, so this axis's
                                            // m_dBeforeZoomMin/Max keep whatever they held before.
                                            if (Double.IsNaN(currentMin) || Double.IsNaN(currentMax))
                                            {
                                                continue;
                                            }
                                        }
                                        //crossed over each other...
                                        ChartTools.SortPair<Double>(currentMin, currentMax, out x_axis.m_dBeforeZoomMin, out x_axis.m_dBeforeZoomMax);
                                    }
                            }
                                    // Y-axes.
                                    if (y_axes_layout == YAxesLayout.Layered)
                                    {
                                        // In Layered layout, every zoom-enabled Y axis takes its
                                        // range straight from the rectangle's Y coordinates.
                                        if (zoomMode == RectangleZoomMode.Vertical
                                            || zoomMode == RectangleZoomMode.HorizontalAndVertical
                                            || zoomMode == RectangleZoomMode.AboutXYZoomOrigin
                                            || zoomMode == RectangleZoomMode.AboutXAxisZoomOrigin
                                            || zoomMode == RectangleZoomMode.AboutYAxisZoomOrigin)
                                        {
                                            yAxisList = this.m_listYAxes;
                                            foreach (AxisY y_axis in yAxisList ?? Array.Empty<AxisY>())
                                            {
                                                Double currentMin = y_axis.m_dMinimum;
                                                Double currentMax = y_axis.m_dMaximum;
                                                //-------------------
                                                if (y_axis.m_bZoomingEnabled)
                                                {
                                                    axisYZoomed = true;
                                                    // Quickzooming Real new bounds.
                                                    //------------------- Mouse down selection position is zoom new max. and mouse up is min ---- In other words: Reversed. ----- 
                                                    bool bottomBoundOfView = clippedBottom && !y_axis.m_bReversed || clippedTop && y_axis.m_bReversed;
                                                    bool topBoundOfView = clippedTop && !y_axis.m_bReversed || clippedBottom && y_axis.m_bReversed;
                                                    //-------------------

                                                    //Fix the y_axis zoom, whether it could go reverse (mouse down selection position is zoom new max. and mouse up is min).
                                                    if (y_axis.m_bReversed)
                                                    {
                                                        if (!bottomBoundOfView)
                                                            y_axis.CoordToValue(Math.Min(rectY1, rectY2), out currentMin);
                                                        if (!topBoundOfView)
                                                            y_axis.CoordToValue(Math.Max(rectY1, rectY2), out currentMax);
                                                    }
                                                    else
                                                    {
                                                        // On a non-reversed Y axis, the larger pixel Y, the
                                                        // lower edge of the rectangle, gives the minimum.
                                                        if (!bottomBoundOfView)
                                                            y_axis.CoordToValue(Math.Max(rectY1, rectY2), out currentMin);
                                                        if (!topBoundOfView)
                                                            y_axis.CoordToValue(Math.Min(rectY1, rectY2), out currentMax);
                                                    }
                                                    //-------------------
                                                 
                                                }
                                                // As with X, zoom-disabled Y axes get their current
                                                // range, ordered, as the snapshot.
                                                ChartTools.SortPair<Double>(currentMin, currentMax, out y_axis.m_dBeforeZoomMin, out y_axis.m_dBeforeZoomMax);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Y-axis graph. Y-axes side by side...
                                        if (zoomMode == RectangleZoomMode.Vertical
                                            || zoomMode == RectangleZoomMode.HorizontalAndVertical
                                            || zoomMode == RectangleZoomMode.AboutXYZoomOrigin
                                            || zoomMode == RectangleZoomMode.AboutXAxisZoomOrigin
                                            || zoomMode == RectangleZoomMode.AboutYAxisZoomOrigin)
                                        {
                                            // With any other layout, analn.anarw is the main axis.
                                            // If it is null, min and max stay NaN and the segment
                                            // index stays 0.
                                            Double min = Double.NaN, max = Double.NaN;
                                            String units = null;
                                            int yTopIndexIndex = 0;
                                            AxisY mainAxis = analn.anarw;
                                            if (mainAxis != null)
                                            {
                                                // The main axis's segment index is later passed to
                                                // quickZoomYAxesSeparate, which zooms only axes in
                                                // this same segment.
                                                yTopIndexIndex = mainAxis.m_iSegmentIndex;
                                                //-------------------
                                                min = mainAxis.m_dMinimum;
                                                max = mainAxis.m_dMaximum;
                                                //Quick zoomed with real range....
                                                //------------------- Mouse down selection position is zoom new max. and mouse up is min ---- In other words: Reversed. ----- 
                                                bool bottomBoundOfView = clippedBottom && !mainAxis.m_bReversed || clippedTop && mainAxis.m_bReversed;
                                                bool topBoundOfView = clippedTop && !mainAxis.m_bReversed || clippedBottom && mainAxis.m_bReversed;
                                                //-------------------

                                                //Fix the y_axis zoom, whether it could go reverse (mouse down selection position is zoom new max. and mouse up is min).
                                                if (mainAxis.m_bReversed)
                                                {
                                                    if (!bottomBoundOfView)
                                                        mainAxis.CoordToValue(Math.Min(rectY1, rectY2), out min, false);
                                                    if (!topBoundOfView)
                                                        mainAxis.CoordToValue(Math.Max(rectY1, rectY2), out max, false);
                                                }
                                                else
                                                {
                                                    if (!bottomBoundOfView)
                                                        mainAxis.CoordToValue(Math.Max(rectY1, rectY2), out min, false);
                                                    if (!topBoundOfView)
                                                        mainAxis.CoordToValue(Math.Min(rectY1, rectY2), out max, false);
                                                }


                                                //if y_axis got negative height due to wrong mouse movement, make it positive
                                                if (max < min)
                                                {
                                                    Double phelper = max;
                                                    max = min;
                                                    min = phelper;
                                                }
                                                //Linkak hogy az units alapjan hozza a legkozelebbi erteket
                                                if (m_zoomPanOptions.m_bRectangleZoomUnitsLinkYAxes)
                                                {
                                                    // The main axis's units title is the key for
                                                    // linking: other axes whose title text matches get
                                                    // the same range.
                                                    units = mainAxis.m_units.m_strTitleText;
                                                }
                                                // The main axis is not checked for m_bZoomingEnabled
                                                // here. ApplyZoomedRange skips it later if zooming
                                                // is disabled.
                                                mainAxis.m_dBeforeZoomMin = min;
                                                mainAxis.m_dBeforeZoomMax = max;
                                                axisYZoomed = true;
                                            }
                                            // When linking is on, or the mode is
                                            // HorizontalAndVertical, zoom-enabled axes other than
                                            // the main one either copy the main range (with link
                                            // on and matching units) or are zoomed by segment.
                                            // Zoom-disabled axes are not touched in this branch.
                                            if (m_zoomPanOptions.m_bRectangleZoomUnitsLinkYAxes || zoomMode == RectangleZoomMode.HorizontalAndVertical)
                                            {
                                                yAxisList = this.m_listYAxes;
                                                foreach (AxisY y_axis in yAxisList ?? Array.Empty<AxisY>())
                                                {
                                                    if (mainAxis != y_axis && y_axis.m_bZoomingEnabled)
                                                    {
                                                        if (m_zoomPanOptions.m_bRectangleZoomUnitsLinkYAxes && y_axis.m_units.m_strTitleText == units)
                                                        {
                                                            axisYZoomed = true;
                                                            y_axis.m_dBeforeZoomMin = min;
                                                            y_axis.m_dBeforeZoomMax = max;
                                                        }
                                                        else
                                                        {
                                                            quickZoomYAxesSeparate(y_axes_layout, clippedTop, clippedBottom, rectY1, rectY2, yTopIndexIndex, y_axis);
                                                        } 
                                                    }  
                                                }
                                            }
                                            else
                                            {
                                                // In the remaining modes, every other axis,
                                                // zoom-enabled or not, goes through the
                                                // segment-based helper.
                                                yAxisList = this.m_listYAxes;
                                                foreach (AxisY y_axis in yAxisList ?? Array.Empty<AxisY>())
                                                {
                                                    if (y_axis != mainAxis)
                                                    {
                                                        quickZoomYAxesSeparate(y_axes_layout, clippedTop, clippedBottom, rectY1, rectY2, yTopIndexIndex, y_axis);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    //quick zoom the grid at last
                                    if (axisXZoomed || axisYZoomed)
                                    {

                                        //Quick zoom axis stuff
                                        //Cached attributes should get new ranges, like Grid
                                        this.m_chart.BeginUpdateChange();
                                        this.RaiseBeforeZoomingEvents(this.m_listXAxes, this.m_listYAxes, true, false);
                                        //Do not proceed if fire ZoomedEvent returns true
                                        if (m_bCancelZooming == false)
                                        {
                                            if (axisXZoomed && axisYZoomed)
                                            {
                                                // Copies of the axis lists are handed to
                                                // ApplyZoomedRanges, so changes to the view's own
                                                // lists do not affect the loop. A side that was not
                                                // zoomed is passed as null and skipped.
                                                ApplyZoomedRanges(this.m_listXAxes != null ? new List<AxisX>(this.m_listXAxes) : null, this.m_listYAxes != null ? new List<AxisY>(this.m_listYAxes) : null);
                                            }
                                            else if (axisXZoomed && !axisYZoomed)
                                            {
                                                ApplyZoomedRanges(this.m_listXAxes != null ? new List<AxisX>(this.m_listXAxes) : null, null);
                                            }
                                            else if (!axisXZoomed && axisYZoomed)
                                            {
                                                ApplyZoomedRanges(null, this.m_listYAxes != null ? new List<AxisY>(this.m_listYAxes) : null);
                                            }
                                            // Series and axis draw data are freed and label
                                            // positions recalculated before the after-zoom events,
                                            // so handlers see rebuilt state.
                                            FreeAllSeriesDrawData(false);
                                            FreeAxesDrawData();
                                            if (m_autoLabelLocator != null)
                                                m_autoLabelLocator.FullRecalculatePositions();
                                            RaiseAfterZoomingEvents();
                                        }
                                        this.m_chart.EndUpdateChange(true);
                                        return;
                                    }
                        }
                        else
                        {
                            // Fixed aspect ratio is on.
                            Double xMin, xMax, yMin, yMax;
                            // The axis indices come from the aspect-ratio options and must be
                            // valid positions in the axis lists.
                            AxisX zoomXAxis = this.m_listXAxes[this.m_zoomPanOptions.m_aspectRatio.m_iXAxisIndex];
                            AxisY zoomYAxis = this.m_listYAxes[this.m_zoomPanOptions.m_aspectRatio.m_iYAxisIndex];
                            if (zoomXAxis.m_bZoomingEnabled)
                            {
                                // The first corner becomes xMax and the second xMin. The ordering
                                // directly below is replaced by the origin choice that follows.
                                zoomXAxis.muddw(rectX1, out xMax, false);
                                zoomXAxis.muddw(rectX2, out xMin, false);
                                if (xMax < xMin)
                                {
                                    zoomXAxis.m_dBeforeZoomMin = xMax;
                                    zoomXAxis.m_dBeforeZoomMax = xMin;
                                }
                                else
                                {
                                    zoomXAxis.m_dBeforeZoomMin = xMin;
                                    zoomXAxis.m_dBeforeZoomMax = xMax;
                                }
                                // When zooming about the origin, the range runs from the first
                                // corner's value to its mirror across the zoom origin. For
                                // example, an origin of 5 and a value of 2 give 2 to 8. Otherwise
                                // the two corner values are simply ordered.
                                if (this.m_zoomPanOptions.m_bRectangleZoomAboutOrigin)
                                {
                                    zoomXAxis.m_dBeforeZoomMin = xMax;
                                    zoomXAxis.m_dBeforeZoomMax = zoomXAxis.m_dZoomOrigin + (zoomXAxis.m_dZoomOrigin - xMax);
                                }
                                else
                                {
                                    zoomXAxis.m_dBeforeZoomMin = Math.Min(xMax, xMin);
                                    zoomXAxis.m_dBeforeZoomMax = Math.Max(xMax, xMin);
                                }
                            }
                            else
                            {
                                // If this axis cannot zoom, its snapshot equals its current range,
                                // so applying it changes nothing.
                                zoomXAxis.m_dBeforeZoomMin = zoomXAxis.m_dMinimum;
                                zoomXAxis.m_dBeforeZoomMax = zoomXAxis.m_dMaximum;
                            }
                            if (zoomYAxis.m_bZoomingEnabled)
                            {
                                // The Y axis follows the same pattern as X: the first corner gives
                                // yMax, the second yMin, and the origin setting decides the final
                                // pair.
                                zoomYAxis.CoordToValue(rectY1, out yMax);
                                zoomYAxis.CoordToValue(rectY2, out yMin);
                                if (yMax < yMin)
                                {
                                    zoomYAxis.m_dBeforeZoomMin = yMax;
                                    zoomYAxis.m_dBeforeZoomMax = yMin;
                                }
                                else
                                {
                                    zoomYAxis.m_dBeforeZoomMin = yMin;
                                    zoomYAxis.m_dBeforeZoomMax = yMax;
                                }
                                if (this.m_zoomPanOptions.m_bRectangleZoomAboutOrigin)
                                {
                                    zoomYAxis.m_dBeforeZoomMin = yMax;
                                    zoomYAxis.m_dBeforeZoomMax = zoomYAxis.m_dZoomOrigin + (zoomYAxis.m_dZoomOrigin - yMax);
                                }
                                else
                                {
                                    zoomYAxis.m_dBeforeZoomMin = Math.Min(yMax, yMin);
                                    zoomYAxis.m_dBeforeZoomMax = Math.Max(yMax, yMin);
                                }
                            }
                            else
                            {
                                zoomYAxis.m_dBeforeZoomMin = zoomYAxis.m_dMinimum;
                                zoomYAxis.m_dBeforeZoomMax = zoomYAxis.m_dMaximum;
                            }

                            xAxisList = this.m_listXAxes;
                            foreach (AxisX x_axis in xAxisList ?? Array.Empty<AxisX>())
                            {
                                // Every other zoom-enabled axis keeps its current range.
                                // ApplyZoomedRange then finds the range unchanged and returns
                                // without freeing anything.
                                if (x_axis != zoomXAxis && x_axis.m_bZoomingEnabled)
                                {
                                    x_axis.m_dBeforeZoomMin = x_axis.m_dMinimum;
                                    x_axis.m_dBeforeZoomMax = x_axis.m_dMaximum;
                                }
                            }
                                    yAxisList = this.m_listYAxes;
                                    foreach (AxisY y_axis in yAxisList ?? Array.Empty<AxisY>())
                                    {
                                        if (y_axis != zoomYAxis && y_axis.m_bZoomingEnabled)
                                        {
                                            y_axis.m_dBeforeZoomMin = y_axis.m_dMinimum;
                                            y_axis.m_dBeforeZoomMax = y_axis.m_dMaximum;
                                        }
                                    }

                            this.m_chart.BeginUpdateChange();
                            this.RaiseBeforeZoomingEvents(this.m_listXAxes, this.m_listYAxes, true, false);
                            //Do not proceed if fire ZoomedEvent returns true
                            if (m_bCancelZooming == false)
                            {
                                // Here the view's own lists are passed directly, not copies.
                                ApplyZoomedRanges(this.m_listXAxes, this.m_listYAxes);
                                FreeAllSeriesDrawData(false);
                                FreeAxesDrawData();
                                if (this.m_autoLabelLocator != null)
                                    m_autoLabelLocator.FullRecalculatePositions();
                                this.RaiseAfterZoomingEvents();
                            }
                            //Refresh view/viewport only
                            this.m_chart.EndUpdateChange(true);
                        }
            }
        }

        /// <summary>
        /// Non-main Y axes keep their current range in Stacked layout or when they sit in a
        /// different segment. An axis in the main axis's segment is converted from the rectangle
        /// using the same clip and reversal rules as the main axis.
        /// </summary>
        private static void quickZoomYAxesSeparate(YAxesLayout layout, bool clippedTop, bool clippedBottom, int coord1, int coord2, int segmentIndex, AxisY axis) {
            if (layout == YAxesLayout.Stacked) {
                axis.m_dBeforeZoomMin = axis.m_dMinimum;
                axis.m_dBeforeZoomMax = axis.m_dMaximum;
            } else if (axis.m_iSegmentIndex != segmentIndex) {
                axis.m_dBeforeZoomMin = axis.m_dMinimum;
                axis.m_dBeforeZoomMax = axis.m_dMaximum;
            } else if (axis.m_iSegmentIndex == segmentIndex) {
                Double min = axis.m_dMinimum;
                Double max = axis.m_dMaximum;
                bool bottomBoundOfView = clippedBottom && !axis.m_bReversed || clippedTop && axis.m_bReversed;
                bool topBoundOfView = clippedTop && !axis.m_bReversed || clippedBottom && axis.m_bReversed;
                if (axis.m_bReversed) {
                    if (!bottomBoundOfView)
                        axis.CoordToValue(Math.Min(coord1, coord2), out min, false);
                    if (!topBoundOfView)
                        axis.CoordToValue(Math.Max(coord1, coord2), out max, false);
                } else {
                    if (!bottomBoundOfView)
                        axis.CoordToValue(Math.Max(coord1, coord2), out min, false);
                    if (!topBoundOfView)
                        axis.CoordToValue(Math.Min(coord1, coord2), out max, false);
                }
                // Reversed results are swapped, so min is never above max in the snapshot.
                if (max < min) {
                    Double phelper = max;
                    max = min;
                    min = phelper;
                }
                axis.m_dBeforeZoomMin = min;
                axis.m_dBeforeZoomMax = max;
            }
        }

        private void ApplyZoomedRanges(IList<AxisX> xAxes, IList<AxisY> yAxes) {
            // A null list means that side was not zoomed and is skipped.
            if (xAxes != null) {
                foreach (AxisX zoomedAxis in xAxes) {
                    ApplyZoomedRange(zoomedAxis);
                }
            }
            if(yAxes != null) {
                foreach(AxisY zoomedAxis in yAxes ?? Array.Empty<AxisY>()) {
                    ApplyZoomedRange(zoomedAxis);
                }
            }
        }

        /// <summary>
        /// Axes with zooming disabled are left alone. An exact match between the current range and
        /// the snapshot also returns early, so no draw data is freed for an unchanged axis.
        /// </summary>
        private void ApplyZoomedRange(AxisXYBase axis) {
            if (axis.m_bZoomingEnabled) {
                if (axis.m_dMinimum == axis.m_dBeforeZoomMin && axis.m_dMaximum == axis.m_dBeforeZoomMax) {
                    return;
                }
                // The axis's own draw data and the view's draw data for it are freed before the
                // new range is set.
                axis.FreeDrawData();
                if (axis is AxisY) {
                    FreeAxisDrawData(axis as AxisY);
                } else if (axis is AxisX) {
                    FreeAxisDrawData(axis as AxisX, false);
                }
                //If the zoomed axis is Map visible axis, set the Map for redraw process.
                if (this.m_map != null) {
                    // A map tied to either axis is flagged to rebuild its draw data.
                    if (this.m_map.m_axisX == axis || this.m_map.m_axisY == axis) {
                        this.m_map.m_bRefreshDrawData = true;
                    }
                }
                // The range is set last, from the snapshot left by ZoomRectangle or the revert
                // branch.
                axis.SetRange(axis.m_dBeforeZoomMin, axis.m_dBeforeZoomMax);
            }
        }
        #endregion
        #endregion//---------- Zooming and panning --------

    }
}
